/*
 * Lets the player take and share a garage picture. buttonPictureClicked and
 * buttonPictureCloseClicked swap this container with the garage and shared menus and set the
 * static isOpen flag. Sharing runs shareScreenshot as a coroutine guarded by
 * isProcessingScreenshot. The coroutine swaps the display and hide object sets, captures the
 * screen at frame end and saves it as a PNG under persistentDataPath. It then hands the file to an
 * Android ACTION_SEND intent and restores the object sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class ShareController : MonoBehaviour {
    public void buttonPictureClicked()
    {
        containerGO.SetActive(true);
        GarageController.instance.containerGO.SetActive(false);
        SharedMenusController.instance.hide();

        isOpen = true;
    }

    public void buttonPictureCloseClicked()
    {
        containerGO.SetActive(false);
        GarageController.instance.containerGO.SetActive(true);
        SharedMenusController.instance.display();

        isOpen = false;
    }

    public void buttonPictureShareClicked()
    {
        // The flag stops a second tap from starting another capture while one is running.
        if (!isProcessingScreenshot)
        {
            StartCoroutine(shareScreenshot());
        }
    }

    public IEnumerator shareScreenshot()
    {
        isProcessingScreenshot = true;
        // displayObjects are shown and hideObjects hidden only for the capture; the same sets are
        // flipped back at the end.
        foreach (GameObject go in displayObjects) go.SetActive(true);
        foreach (GameObject go in hideObjects) go.SetActive(false);

        // ReadPixels must run after rendering finishes, so the capture waits for the end of the
        // frame in which the objects were swapped.
        yield return new WaitForEndOfFrame();

        Texture2D screenTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
        screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenTexture.Apply();

        byte[] dataToSave = screenTexture.EncodeToPNG();
        Destroy(screenTexture);
        // The file name is the local time to the second, so two captures in the same second write
        // to the same file.
        string destination = Path.Combine(Application.persistentDataPath, System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss") + ".png");
        File.WriteAllBytes(destination, dataToSave);

        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");

        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND")); // just open intent for sharing
        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "http://share.example/game");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), "http://share.example/game");

        // set the intent type, this will influence what app will open
        intentObject.Call<AndroidJavaObject>("setType", "image/png");

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
        // startActivity returns without waiting for the share to finish, so the objects below are
        // restored in this same frame.
        currentActivity.Call("startActivity", intentObject);


        isProcessingScreenshot = false;
        foreach (GameObject go in displayObjects) go.SetActive(false);
        foreach (GameObject go in hideObjects) go.SetActive(true);
        text.enabled = true;
    }

    public GameObject containerGO;
    public GameObject[] hideObjects;
    public GameObject[] displayObjects;

    public Text text;
    public bool isProcessingScreenshot;

    private static ShareController _instance;
    public static ShareController instance { get { if (_instance == null) _instance = FindObjectOfType<ShareController>(); return _instance; } }

    public static bool isOpen;
}
