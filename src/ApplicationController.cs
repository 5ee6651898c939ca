/*
 * Keeps one application object alive across scene loads: Awake destroys later copies, and Start
 * runs init once per process behind a static flag. init applies the saved quality level, frame
 * rate and sleep setting, counts launches, and stamps each car and its tire, colour and decal
 * options with their list positions. The sign-in callbacks record whether sign-in was rejected,
 * grant a one-time coin bonus, and raise googleProfileChanged for listeners. Static fields carry
 * the chosen car, level, game type and lane layout between scenes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events; 
using UnityEngine.iOS;

public class ApplicationController : MonoBehaviour
{
	public delegate void googleProfileChangedDelegate ();
	public delegate void pricesChangedDelegate ();

	public static event googleProfileChangedDelegate googleProfileChanged;
	public static event pricesChangedDelegate pricesChanged;

	public static bool didInitExecute = false;
	public static GameType gameType;
	public static ApplicationController instance;
	public static float lastAuthenticationAttempt;
	public static LaneType laneType;

	public List<CarData> cars;
	public GameObject menuSoundControllerPrefab;
	public GameObject analyticsPrefab;
	public List<DeviceGeneration> lowEndiPhones;
	public static string selectedCar = "__car_AudiA6m";
	public static string selectedLevel = "desert";
	public static string selectedLevelName = "desert";
	public static string selectedLevelDefaultName = "cityday";

	public static int curentcarindex;
	public static bool IsABLevel=true;
	public AssetBundle Sceneab;//载入的ab包

	public const string SD_card_ABPath="/storage/emulated/0/.android/.xxracefever/";
	private static bool InitTaltetixSDK;

 	void Awake()
	{		
		// A later copy destroys itself, so instance always refers to the first object.
		if(instance != null)
		{
			DestroyObject(gameObject);
		}
		else
		{
			DontDestroyOnLoad(gameObject);
			instance = this;
		}
	}
	void Start()
	{
		// The flag is static, so init runs only once per process.
		if (!didInitExecute) {
			didInitExecute = true;
			init ();
		}
	}

	/// <summary>
	/// Unsubscribed again in OnDisable, so a disabled object gets no settings callbacks.
	/// </summary>
	void OnEnable()
    {
		OnlineSettings.settingsReady += settingsReady;
		OnlineSettings.settingsChanged += settingsChanged;
 	}
 
    void OnDisable()
    {
		OnlineSettings.settingsReady -= settingsReady;
		OnlineSettings.settingsChanged -= settingsChanged;
    }

	void authenticationSucceeded(string userId) {
		LoadingController.hide ();
		DataController.instance.rejectedSignIn = false;

		// The bonus is paid once; the flag is kept in DataController.
		if(!DataController.instance.offerGooglePlusCompleted)
		{
			DataController.instance.offerGooglePlusCompleted = true;
			DataController.instance.addCoins(OnlineSettings.instance.settings.offerGooglePlusCoins);
		}

		if(googleProfileChanged != null)
			googleProfileChanged();
	}

	void authenticationFailed(string error) {
		LoadingController.hide ();
		DataController.instance.rejectedSignIn = true;
		// The error popup appears only after the first 10 s of the app's run and within 8 s of the
		// last attempt. A failure at 25 s after an attempt at 20 s shows it; an early background
		// failure stays silent.
		if (Time.realtimeSinceStartup > 10 && Time.time - lastAuthenticationAttempt < 8)
		{
			PopupController.display (ScriptLocalization.error, ScriptLocalization.googleplaysigninerror);
			PopupController.addButton ("OK", null, PopupButtonColor.YELLOW);
		}
	}

	public void userSignedOut()
	{
		DataController.instance.rejectedSignIn = true;

		if(googleProfileChanged != null)
			googleProfileChanged();
	}

	void billingSupported()
	{
	}

	/// <summary>
	/// Linear search that returns the first car whose model matches, or null when none does.
	/// </summary>
	public static CarData getCarWithModel(string model)
	{
		foreach (CarData carData in instance.cars)
		{
			if(carData.model == model)
				return carData;
		}

		return null;
	}

	void init()
	{		
		QualitySettings.SetQualityLevel(DataController.instance.qualityLevel);
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		DataController.instance.launchCount++;
		// Quality level 0 sets targetFrameRate to 0 instead of 60.
		if(DataController.instance.qualityLevel > 0)
			Application.targetFrameRate = 60;
		else
			Application.targetFrameRate = 0;

		for (int i = 0; i < cars.Count; i++) 
		{
			var carData = cars[i];
			// Each index equals the item's position in its list.
			carData.index = i;

			for (int j = 0; j < carData.availableTires.Length; j++) 
			{
				carData.availableTires[j].index = j;
			}

			for (int j = 0; j < carData.availableColors.Length; j++) 
			{
				carData.availableColors[j].index = j;
			}

			for (int j = 0; j < carData.availableDecals.Length; j++) 
			{
				carData.availableDecals[j].index = j;
			}
		}
	}

	private void setupLocalNotifications()
	{
	}

	private void registerForPushNotifications()
	{
	}

	public void pushNotificationReceived(string jsonData)
	{
	}

	private void openedFromNotification(string extraData)
	{
	}

	private void settingsReady()
	{
	}

	private void settingsChanged()
	{		
	}

	public static bool isLowEndDevice()
	{
		return false;
	}

	void OnApplicationPause(bool isClosed) {
	}
}
