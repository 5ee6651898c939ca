/*
 * Obtains the game's extra-data JSON once, either from RiseSdkListener.OnReceiveServerExtra after
 * AddListener, or from extraData or RiseSdk.Instance.GetExtraData if nothing arrives within the
 * delay given to DelayInvoke. The first non-empty string wins: its version field is compared with
 * the one in PlayerPrefs, newer data is saved, and the single stored callback is invoked.
 */
using System;
using UnityEngine;


public class ReadExtraJson{
	private const string GAME_EXTRA_DATA_VERSION="VerExtDt";
	private const string GAME_EXTRA_DATA="ExtDt";

    public static bool extraDataGetted;
    static Action<string> getExtraDataCallBack;
	public static string extraData=string.Empty;
	public static void initExtraData(Action<string> callBack) {
		if (extraDataGetted) {
			if (callBack != null)
				callBack (extraData);
			return;
		} else {
			// Only one callback is kept; a second call before data arrives replaces the first.
			getExtraDataCallBack = callBack;
			DelayInvoke.delayDo(()=> {
				if (!extraDataGetted) {
					Debug.Log("get extra data time out, use local data");
					initExtraDataServerResult(string.IsNullOrEmpty(extraData)?RiseSdk.Instance.GetExtraData():extraData);
				}
			},8);
		}
	}
	private static void initExtraDataServerResult(string serverData){
		if (extraDataGetted)
			return;
		Debug.Log ("ExtraData == null ? " + (serverData == null));
		if(serverData != null && serverData.Length>0){
			extraDataGetted=true;
            RiseSdkListener.OnReceiveServerExtra -= initExtraDataServerResult;

            var ja = new JSONObject(serverData);
			int serverVersion=(int)ja["version"].n;
			Debug.Log ("new version: " + serverVersion + ", old version: " + getExtraDataVersion ());
			// The stored version defaults to -1, so any version of 0 or more counts as newer on
			// first run; with 3 stored, version 5 is saved while version 3 keeps the cached copy.
			if (serverVersion > getExtraDataVersion ()) {
				extraData = serverData;
				updateExtraDataVersion (serverVersion);
				PlayerPrefs.SetString (GAME_EXTRA_DATA, serverData);
			} else {
				extraData = PlayerPrefs.GetString (GAME_EXTRA_DATA, serverData);
			}
			if (getExtraDataCallBack != null) {
				// Gets serverData even when the cached copy was kept in extraData; cleared so it
				// fires once.
				getExtraDataCallBack (serverData);
                getExtraDataCallBack = null;
                
            }
        }
	}

	public static void AddListener(){
		RiseSdkListener.OnReceiveServerExtra += initExtraDataServerResult;
	}
	
	public static int getExtraDataVersion(){
		return PlayerPrefs.GetInt(GAME_EXTRA_DATA_VERSION,-1);
	}
	public static void updateExtraDataVersion(int version){
		PlayerPrefs.SetInt(GAME_EXTRA_DATA_VERSION,version);
	}
}
