/*
 * Downloads images from a URL or reads them from disk, caches them as textures and hands each
 * result to a caller's callback along with the caller's integer key. downloadImage names the disk
 * file after the MD5 hex of the URL. If that file already exists it reads the file, otherwise it
 * fetches the URL and writes the bytes there. Both coroutines first check the levelpic memory
 * cache. Instance must be read before the disk path is set, and callers reach the component
 * through it. The same object also shows a delayed ad and forwards the Android back key to an exit
 * hook.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.UI;




/// <summary>
/// Singleton component that owns the coroutines for image loading, so they keep running across
/// scene loads.
/// </summary>
public class AsyncImageDownload : MonoBehaviour
{
    private const string IMG_SD_PATH = "/storage/emulated/0/.android/.imgcache/.img/";
    /// <summary>
    /// Holds "/" until Instance first creates the object; from then on it is the cache folder that
    /// all saved file names are joined to.
    /// </summary>
    static string defImgPath = "/";
    /// <summary>
    /// In-memory texture cache keyed by the hashed name for downloads, or by the full path for
    /// loadLocalImage; nothing shown removes entries.
    /// </summary>
    Dictionary<string , Texture> levelpic = new Dictionary<string , Texture> ();

    public float barMaxSpeedLimit = 300f;
    public float barMaxAccelerationLimit = 250f;
    public float barMaxHandlingLimit = 200f;
    public float barMaxBrakingLimit = 200f;

    static AsyncImageDownload _instance;
    public static AsyncImageDownload Instance
    {
        get
        {
            // Lazily creates a hidden GameObject that survives scene changes. It also points
            // defImgPath at the cache folder and makes sure that folder exists before any load
            // uses it.
            if (_instance == null)
            {
                GameObject singleObj = new GameObject("AsyncImageDownload");
                DontDestroyOnLoad(singleObj);
                _instance = singleObj.AddComponent<AsyncImageDownload>();

                defImgPath = IMG_SD_PATH;

                if (!Directory.Exists(defImgPath))
                {
                    Directory.CreateDirectory(defImgPath);
                }
            }
            return _instance;
        }
    }

    /// 下载并保存图片
    public void downloadImage(string url, int key, Action<string, Texture, int> completeEvent, int width = 128, int height = 128)
    {
        // A null or empty URL fails at once: the callback gets an empty path and a null texture,
        // and no coroutine starts.
        if (url == null || url.Length < 1)
        {
            if (completeEvent != null)
            {
                completeEvent(string.Empty, null, key);
            }
            return;
        }

        // Hashing gives a fixed 32-character file name, so any URL maps to a valid, repeatable
        // cache file.
        string saveName = calculateMD5Hash(url);
        if (!File.Exists(defImgPath + saveName))
        {   // 文件不存在则下载图片
            print("DownloadImage");
            StartCoroutine(DownloadImage(url, key, saveName, completeEvent, width, height));
        }
        else
        {
            print("LoadLocalImage");
            // Passing a null filePath with the hash as saveName makes LoadLocalImage read
            // defImgPath plus the hash and use the hash as its memory-cache key.
            StartCoroutine(LoadLocalImage(null, key, saveName, completeEvent, width, height));
        }
    }
    /// 读取本地图片
    public void loadLocalImage(string filePath, int key, Action<string, Texture, int> completeEvent, int width = 128, int height = 128)
    {
        // Unlike downloadImage, this echoes the given path back to the callback on failure,
        // including when the file does not exist.
        if (string.IsNullOrEmpty(filePath))
        {
            if (completeEvent != null)
            {
                completeEvent(filePath, null, key);
            }
            return;
        }

        if (File.Exists(filePath))
        {
            print("loadLocalImage");
            // Passing a null saveName makes LoadLocalImage treat the whole path as both file name
            // and memory-cache key.
            StartCoroutine(LoadLocalImage(filePath, key, null, completeEvent, width, height));
        }
        else
        {
            if (completeEvent != null)
            {
                completeEvent(filePath, null, key);
            }
        }
    }
    /// 下载图片
    IEnumerator DownloadImage(string url, int key, string saveName, Action<string, Texture, int> completeEvent, int width = 128, int height = 128)
    {
        Debug.Log("downloading new image, SaveName: " + saveName + ", SavePath: " + defImgPath + ", url: " + url);
        WWW www = new WWW(url);
        // Suspends until the request finishes; error and bytes are read only after this point.
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            // Payloads of 100 bytes or fewer are treated as failures, and the callback gets a null
            // texture.
            if (www.bytes != null && www.bytes.Length > 100)
            {
                // The width and height only size the initial texture; LoadImage replaces them with
                // the decoded image's own size.
                Texture2D texture = new Texture2D(width, height, TextureFormat.ARGB32, false);
                byte[] pngData = www.bytes;
                // Writes the raw bytes before decoding, so a later call for the same URL finds the
                // file and goes through LoadLocalImage instead.
                File.WriteAllBytes(defImgPath + saveName, pngData);
                texture.LoadImage(pngData);
                AddTexturLevel (saveName , texture);

                if (completeEvent != null)
                {
                    completeEvent(defImgPath + saveName, texture, key);
                }
            }
            else
            {
                if (completeEvent != null)
                {
                    completeEvent(defImgPath + saveName, null, key);
                }
            }
        }
        else
        {
            if (completeEvent != null)
            {
                completeEvent(defImgPath + saveName, null, key);
                // The error is logged only when a callback was supplied.
                Debug.Log("DownloadImage, url: " + url + ", saveName: " + saveName + ", www.error: " + www.error);             
            }
        }
        www.Dispose();
    }
    /// 读取本地图片
    IEnumerator LoadLocalImage(string filePath, int key, string saveName, Action<string, Texture, int> completeEvent, int width = 128, int height = 128)
    {
        if (string.IsNullOrEmpty(filePath))
        {
            filePath = defImgPath;
        }

        if (saveName == null)
        {
            saveName = filePath;
            filePath = string.Empty;
        }

        filePath = "file:///" + filePath + saveName;
        // On a memory-cache hit this branch has no yield, so the callback runs before
        // StartCoroutine returns to the caller.
        if (GetTexturLivel (saveName) == null)
        {
            WWW www = new WWW(filePath);
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                if (www.bytes != null && www.bytes.Length > 100)
                {
                    Texture2D texture = new Texture2D(width , height , TextureFormat.ARGB32 , false);
                    texture.LoadImage(www.bytes);
                    // Checks the cache again because another load of the same name may have
                    // finished while this one was waiting.
                    if (!levelpic.ContainsKey (saveName)) {
                        AddTexturLevel (saveName , texture);
                    }

                    if (completeEvent != null) {
                        completeEvent (filePath , texture , key);
                    }
                }
                else
                {
                    if (completeEvent != null)
                    {
                        completeEvent(filePath, null, key);
                    }
                }
            }
            else
            {
                if (completeEvent != null)
                {
                    completeEvent(filePath, null, key);
                    Debug.Log("LoadLocalImage, filePath: " + filePath + ", saveName: " + saveName + ", www.error: " + www.error);
                }
            }
            www.Dispose();
        }
        else
        {
            if (completeEvent != null)
            {
                completeEvent(filePath, GetTexturLivel (saveName), key);
            }
        }

    }

    /// 取MD5
    public static string calculateMD5Hash(string input)
    {
        // Returns the digest as 32 uppercase hex characters. For any exception it logs and returns
        // whatever was appended so far, possibly an empty string.
        StringBuilder sb = new StringBuilder();
        try
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            // Encoding.Default depends on the platform, so non-ASCII URLs can hash differently on
            // different devices.
            byte[] bData = Encoding.Default.GetBytes(input);
            bData = md5.ComputeHash(bData);
            for (int i = 0; i < bData.Length; i++)
            {
                sb.Append(bData[i].ToString("X2"));
            }
        }
        catch (Exception e)
        {
            Debug.Log("calculateMD5Hash error: " + e.StackTrace);
        }
        finally
        {
        }
        return sb.ToString();
    }


    void Awake()
    {
    }
    void AddTexturLevel(string saveName , Texture tex) {
        levelpic [saveName] = tex;
    }
    Texture GetTexturLivel(string key) {
        if (levelpic.ContainsKey (key)) {
            return levelpic [key];
        }

        return null;
    }
    public void DelayShowAD () {
        // Starting by name lets the coroutine be stopped by the same string; the ad shows one
        // second after the call.
        StartCoroutine ("DelayShowADs");
    }

    public IEnumerator DelayShowADs () {
        yield return new WaitForSeconds (1f);
        RiseSdk.Instance.ShowAd ("custom2");
    }

    void Update() {
        // On Android the back button arrives as Escape and triggers the SDK's exit hook every
        // frame it is pressed.
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape)) {
            RiseSdk.Instance.OnExit();
        }
    }
}
