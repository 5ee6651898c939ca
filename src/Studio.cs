/*
 * Screenshot tool for car models. It spawns one car from Resources under the scene object carPos.
 * Space renders the main camera at double screen size and saves a PNG named after the car, and
 * Right Arrow moves to the next name in cars, wrapping around.
 */
using UnityEngine;
using System.IO;

public class Studio : MonoBehaviour {

    public string[] cars;
    public int current = 0;

    private GameObject carGO;
    private bool takeScreen;

    private void LateUpdate() {
        if (Input.GetKeyUp(KeyCode.Space)) {
            takeScreenShot();
        }

        if (Input.GetKeyUp(KeyCode.RightArrow)) {
            // cars must not be empty. With three names, for example, index 2 wraps back to 0.
            current = (current + 1) % cars.Length;
            show();
        }
    }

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

        carGO = Instantiate(Resources.Load("Cars/" + cars[current]) as GameObject);

        CarController carController = carGO.GetComponent<CarController>();

        // The car is shown with decal folder "0", tires from the folder named after the car, and
        // its first available color.
        CarDecal carDecal = new CarDecal();
        carDecal.folder = "0";

        CarTire carTire = new CarTire();
        carTire.folder = cars[current];

        carController.setColor(carController.carData.availableColors[0]);
        carController.setDecal(carDecal);
        carController.setTires(carTire);
        carController.setPlate(carController.plate);

        carController.shadowGameTransform.gameObject.SetActive(false);
        carController.shadowGarageTransform.gameObject.SetActive(false);

        // Needs a scene object named carPos. The car is set to that object's local origin and
        // rotation.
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
        Camera.main.Render();

        // ReadPixels copies from the active render texture, so the active texture and the camera
        // target are cleared afterwards.
        RenderTexture.active = rt;
        Texture2D screenShot = new Texture2D(Screen.width * 2, Screen.height * 2, TextureFormat.ARGB32, false);
        screenShot.ReadPixels(new Rect(0, 0, Screen.width * 2, Screen.height * 2), 0, 0);
        screenShot.Apply();

        RenderTexture.active = null;
        Camera.main.targetTexture = null;
        Destroy(rt);

        byte[] bytes = screenShot.EncodeToPNG();
        Destroy(screenShot);
        // The path is relative, so the file goes to the working directory and replaces any earlier
        // capture of the same car.
        File.WriteAllBytes(cars[current] + ".png", bytes);
    }
}
