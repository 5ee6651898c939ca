/*
 * Keeps one settings object alive across scenes, answers lookups of coin packs and goods ids from
 * it, and starts the Unity Ads service on Start. Awake keeps the first instance and destroys any
 * later copy, so the static lookups always reach that first object. Start then fires settingsReady
 * for subscribers. Each frame, the object measures how long it has been since the last screen
 * press, and every press restarts that idle timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.Advertisements;

public class OnlineSettings : MonoBehaviour
{
	public delegate void settingsChangedHandler();
	public delegate void settingsReadyHandler();

	public SettingsData settings;
	
	public static OnlineSettings instance;
	public static event settingsChangedHandler settingsChanged;
	public static event settingsReadyHandler settingsReady;

	public static bool isUpdating;
	public static bool onlineUpdate;

    private float init_time;
    private bool is_showAdFree = true;

    public List<string> allgoodsId = new List<string>();

	private void Awake () 
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			// A second copy destroys itself and returns, so DontDestroyOnLoad below runs only for
			// the kept instance.
			DestroyObject(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		
		gameObject.name = "OnlineSettings";
		
		string settingsData = PlayerPrefs.GetString("settings");
		if (settingsData != string.Empty)
		{
		}
	
		int time = 100;

		if (settings.localTimeStamp+10 < time)
		{

		}	
	}

    /// <summary>
    /// Builds the list that IsGoodsIdLegel checks: every coin pack id, followed by the ticket id;
    /// running it twice only adds duplicates, which leave the check's result unchanged.
    /// </summary>
    void InitAllGoodsId()
    {
        foreach (CoinPackData data in settings.coinPacks)
        {
            allgoodsId.Add(data.id);
        }
        allgoodsId.Add(MiniGameController.instance.tickets_id);
    }

    /// <summary>
    /// Linear scan with exact, case-sensitive string equality; an empty list always gives false.
    /// </summary>
    public bool IsGoodsIdLegel(string _id)
    {
        foreach(string id in allgoodsId)
        {
            if (id.Equals(_id))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns null both when no settings are loaded and when no pack has the id, since List.Find
    /// returns the default value on no match.
    /// </summary>
    public static CoinPackData getCoinPackWithID(string id)
    {
        if (instance != null && instance.settings != null && instance.settings.coinPacks != null)
        {
            return instance.settings.coinPacks.Find(i => i.id == id);
        }
        return null;
    }

    // Use this for initialization
    void Start () 
	{
        InitAllGoodsId();

		if (settingsReady != null)
			settingsReady();

        string gameId = "YOUR_UNITY_ADS_GAME_ID";
        Advertisement.Initialize(gameId,true);

        this.init_time = Time.realtimeSinceStartup;
        this.is_showAdFree = true;
    }

    void OnDestroy()
    {
        is_showAdFree = false;
    }
	// Update is called once per frame
	void Update () 
	{
        NoClickAdLogic();		
	}

    void NoClickAdLogic()
    {
        if (Input.GetMouseButtonDown(0))
        {
            this.init_time = Time.realtimeSinceStartup;
            this.is_showAdFree = true;
        }

        // Once free_time seconds pass with no press, the flag drops and the timer restarts, so
        // this branch fires at most once per idle stretch until the next press raises the flag
        // again.
        if (Time.realtimeSinceStartup - this.init_time >= DataController.instance.free_time && this.is_showAdFree)
        {
            this.is_showAdFree = false;
            this.init_time = Time.realtimeSinceStartup;
        }
    }

	IEnumerator updateSettingsFromWeb()
	{
		//if running, then exit
		if (isUpdating)
			yield break;
		
		isUpdating = true;

        isUpdating = false;
    }
}
