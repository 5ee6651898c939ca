/*
 * Capture tool for tire models. It loads Tires/<name>/model from Resources under the scene object
 * carPos, and Right Arrow steps through the names with wraparound. Space renders the main camera
 * at double screen size and saves the result as icon.png beside that tire's model.
 */
using UnityEngine;
using System.IO;

public class TireStudio : MonoBehaviour {

    public string[] cars;
    public int current = 0;

    private GameObject carGO;
    private bool takeScreen;

    private void OnPostRender() {
        if (takeScreen) {
            takeScreen = false;
            takeScreenShot();
        }
    }

    private void show() {
        if (carGO != null) {
            Destroy(carGO);
        }

        carGO = Instantiate(Resources.Load("Tires/" + cars[current] + "/model") as GameObject);
        carGO.transform.parent = GameObject.Find("carPos").transform;
        carGO.transform.localPosition = Vector3.zero;
        carGO.transform.localEulerAngles = Vector3.zero;
    }

    private void Start() {
        show();
    }

    private void takeScreenShot() {
        RenderTexture rt = new RenderTexture(Screen.width * 2, Screen.height * 2, 32);
        rt.antiAliasing = 8;

        Camera.main.targetTexture = rt;

        // The render texture is made active before rendering, and ReadPixels copies from it.
        RenderTexture.active = rt;
        Camera.main.Render();
        Texture2D screenShot = new Texture2D(Screen.width * 2, Screen.height * 2, TextureFormat.ARGB32, false);
        screenShot.ReadPixels(new Rect(0, 0, Screen.width * 2, Screen.height * 2), 0, 0);

        RenderTexture.active = null;
        Camera.main.targetTexture = null;
        Destroy(rt);

        byte[] bytes = screenShot.EncodeToPNG();
        Destroy(screenShot);
        // The path is relative to the working directory, so this tire's folder must already exist
        // there. Any earlier icon is overwritten.
        File.WriteAllBytes("Assets/Resources/Tires/" + cars[current] + "/icon.png", bytes);
    }

    private void Update() {
        if (Input.GetKeyUp(KeyCode.Space)) {
            takeScreenShot();
        }

        if (Input.GetKeyUp(KeyCode.RightArrow)) {
            current = (current + 1) % cars.Length;
            show();
        }
    }
}
