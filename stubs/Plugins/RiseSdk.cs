// Stand-in for RiseSdk, the ad and configuration SDK: ads and banners only log, no other app is
// installed, the configuration is empty, and the server's extra data is read from the file that the
// environment variable RISESDK_EXTRA_DATA names.
using System;
using System.IO;
using UnityEngine;

public enum RiseBannerPosition
{
    Banner_MidBottom = 4
}

public static class RiseSdkListener
{
    public static event Action<string> OnReceiveServerExtra;
}

public class RiseSdk
{
    private static RiseSdk instance;

    public static RiseSdk Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new RiseSdk();
            }
            return instance;
        }
    }

    public void Init()
    {
        Debug.Log("RiseSdk.Init");
    }

    public void ShowAd(string tag)
    {
        Debug.Log("RiseSdk.ShowAd " + tag);
    }

    public void ShowBanner(RiseBannerPosition position)
    {
        ShowBanner((int)position);
    }

    public void ShowBanner(int position)
    {
        Debug.Log("RiseSdk.ShowBanner " + position);
    }

    public void CloseBanner()
    {
        Debug.Log("RiseSdk.CloseBanner");
    }

    public void OnExit()
    {
        Debug.Log("RiseSdk.OnExit");
    }

    public bool HasApp(string packageName)
    {
        return false;
    }

    public string GetConfig(int key)
    {
        return string.Empty;
    }

    public string GetConfig(string packageName, int key)
    {
        return string.Empty;
    }

    public void GetApp(string packageName)
    {
        Debug.Log("RiseSdk.GetApp " + packageName);
    }

    public void LaunchApp(string packageName)
    {
        Debug.Log("RiseSdk.LaunchApp " + packageName);
    }

    public string GetExtraData()
    {
        string path = Environment.GetEnvironmentVariable("RISESDK_EXTRA_DATA");
        return string.IsNullOrEmpty(path) ? string.Empty : File.ReadAllText(path);
    }
}
