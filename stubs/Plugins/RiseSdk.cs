// Stand-in for RiseSdk, the ad and configuration SDK: ads and banners only log, the configuration is empty,
// the installed apps and their versions are those that the environment variable RISESDK_INSTALLED_APPS
// names, and the server's extra data is the file that the environment variable RISESDK_EXTRA_DATA names,
// raised on the frame after Init as when the SDK's server answers.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public enum RiseBannerPosition
{
    Banner_MidBottom = 4
}

public static class RiseSdkListener
{
    public static event Action<string> OnReceiveServerExtra;

    internal static void ReceiveServerExtra(string data)
    {
        if (OnReceiveServerExtra != null)
        {
            OnReceiveServerExtra(data);
        }
    }
}

// The object through which the SDK answers: the server's extra data, on its first frame.
internal class RiseSdkCallbacks : MonoBehaviour
{
    void Update()
    {
        string data = RiseSdk.Instance.GetExtraData();
        if (data.Length > 0)
        {
            RiseSdkListener.ReceiveServerExtra(data);
        }
        Destroy(gameObject);
    }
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
        new GameObject("RiseSdkCallbacks").AddComponent<RiseSdkCallbacks>();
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

    // "package=version" entries, separated by commas.
    private static Dictionary<string, string> InstalledApps()
    {
        Dictionary<string, string> apps = new Dictionary<string, string>();
        string setting = Environment.GetEnvironmentVariable("RISESDK_INSTALLED_APPS") ?? string.Empty;
        foreach (string entry in setting.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] parts = entry.Split('=');
            apps[parts[0].Trim()] = parts.Length > 1 ? parts[1].Trim() : string.Empty;
        }
        return apps;
    }

    public bool HasApp(string packageName)
    {
        return InstalledApps().ContainsKey(packageName);
    }

    public string GetConfig(int key)
    {
        return string.Empty;
    }

    // Key 9 is the installed app's version.
    public string GetConfig(string packageName, int key)
    {
        string version;
        return key == 9 && InstalledApps().TryGetValue(packageName, out version) ? version : string.Empty;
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
