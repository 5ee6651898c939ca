/*
 * Drives a settings panel by translating between the labels its widgets use and the values
 * DataController stores. Awake fills label-to-value maps for control, acceleration, camera and
 * quality, inverts each into a value-to-label map, and seeds the widgets from DataController.
 * Widget callbacks go the other way: they look up the chosen label and write the value back to
 * DataController. display activates the object and, at the end of the frame, refreshes the reset
 * button and shows the container. OnEnable and OnDisable tie that refresh to googleProfileChanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SettingsController : MonoBehaviour {
    public Dictionary<string, string> stringToLanguageCodes = new Dictionary<string, string>();
    public Dictionary<string, int> stringToQuality = new Dictionary<string, int>();

    /// <summary>
    /// Callbacks match labels exactly and case-sensitively against these keys; "joystick" is the
    /// one key stored in lowercase.
    /// </summary>
    public Dictionary<string, ControlMode> stringToControlModes = new Dictionary<string, ControlMode>();
    public Dictionary<ControlMode, string> controlModesToString = new Dictionary<ControlMode, string>();

    public Dictionary<string, AccelerationMode> stringToAccelerationModes = new Dictionary<string, AccelerationMode>();
    public Dictionary<AccelerationMode, string> accelerationModesToString = new Dictionary<AccelerationMode, string>();

    public Dictionary<string, CameraMode> stringToCameraModes = new Dictionary<string, CameraMode>();
    public Dictionary<CameraMode, string> cameraModesToString = new Dictionary<CameraMode, string>();

    public Dictionary<string, string> languageCodesToString = new Dictionary<string, string>();
    public Dictionary<int, string> qualityToString = new Dictionary<int, string>();

    public void accelerationChanged(string newAcceleration) {
        // An unknown label throws KeyNotFoundException and leaves DataController unchanged.
        DataController.instance.accelerationMode = stringToAccelerationModes[newAcceleration];
    }

    public void InitInstance() {
        // Pins the singleton explicitly; otherwise instance falls back to FindObjectOfType on
        // first access.
        _instance = this;
    }

    private void Awake() {
        Debug.Log("Awake");
        stringToControlModes.Add("GYRO", ControlMode.GYRO);
        stringToControlModes.Add("BUTTONS", ControlMode.BUTTONS);
        stringToControlModes.Add("STEERING WHEEL", ControlMode.STEERING_WHEEL);
        stringToControlModes.Add("joystick", ControlMode.JOYSTICK);

        // The "MANUAL" label maps to the MANUEL enum member, and the reverse map turns it back
        // into "MANUAL" for the select box.
        stringToAccelerationModes.Add("MANUAL", AccelerationMode.MANUEL);
        stringToAccelerationModes.Add("AUTO", AccelerationMode.AUTO);

        stringToCameraModes.Add("TOP", CameraMode.TOP);
        stringToCameraModes.Add("HOOD", CameraMode.HOOD);
        stringToCameraModes.Add("BACK", CameraMode.BACK);

        stringToQuality.Add("LOW", 0);
        stringToQuality.Add("MEDIUM", 1);
        stringToQuality.Add("HIGH", 2);


        // Each reverse map swaps key and value with Add, which throws ArgumentException if two
        // labels share a value, so every forward value must be unique.
        foreach (KeyValuePair<string, ControlMode> entry in stringToControlModes) {
            controlModesToString.Add(entry.Value, entry.Key);
        }

        foreach (KeyValuePair<string, AccelerationMode> entry in stringToAccelerationModes) {
            accelerationModesToString.Add(entry.Value, entry.Key);
        }

        foreach (KeyValuePair<string, CameraMode> entry in stringToCameraModes) {
            cameraModesToString.Add(entry.Value, entry.Key);
        }

        // Only entries present in stringToLanguageCodes at this moment are inverted; later
        // additions are not reflected in languageCodesToString.
        foreach (KeyValuePair<string, string> entry in stringToLanguageCodes) {
            languageCodesToString.Add(entry.Value, entry.Key);
        }

        foreach (KeyValuePair<string, int> entry in stringToQuality) {
            qualityToString.Add(entry.Value, entry.Key);
        }


        // Initial values
        sfxToggle.isChecked = DataController.instance.sfxVolume > 0.0f;
        musicToggle.isChecked = DataController.instance.musicVolume > 0.0f;
        sensitivitySlider.value = DataController.instance.sensitivity;

        // The reverse maps are built above, so these lookups must stay after the loops.
        // DataController's current mode needs a label in the map, or KeyNotFoundException is
        // thrown here.
        controlList.setValue(controlModesToString[DataController.instance.controlMode]);
        cameraList.setValue(cameraModesToString[DataController.instance.cameraMode]);
        accelerationList.setValue(accelerationModesToString[DataController.instance.accelerationMode]);
    }

    public void buttonCloseClicked() {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        hide();
    }
    public void LogOut() {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
    }

    public void Logoutsuccess(string _playerId) {
        // Setting this PlayerPrefs flag to 0 records the logged-out state before the panel closes
        // and the login object is shown.
        PlayerPrefs.SetInt("_LoginSuccess", 0);
        hide();
        LoginOBJ.SetActive(true);
    }
    public void Logoutfailure(string _playerId) {

    }

    public void buttonCloudClicked() {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

    }

    public void buttonResetGameClicked() {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);
        

        // The reset runs only from the yellow button's callback; the gray cancel button passes
        // null as its action.
        PopupController.display(ScriptLocalization.warning, "All your coins, items and game settings will be reset. Are you sure?");
        PopupController.addButton(ScriptLocalization.cancel, null, PopupButtonColor.GRAY);
        PopupController.addButton(ScriptLocalization.reset, () => {
            // Stored data is wiped first, then the currently loaded scene is reloaded so every
            // object starts again from the cleared state.
            DataController.instance.clearAll();
            Application.LoadLevel(Application.loadedLevel);
        }, PopupButtonColor.YELLOW);
    }

    public void buttonSignoutClicked() {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

        // signal to application controller that user has signed out
        ApplicationController.instance.userSignedOut();

        hide();
    }

    public void cameraChanged(string newCamera) {
        DataController.instance.cameraMode = stringToCameraModes[newCamera];
    }

    public void controlChanged(string newControl) {
        DataController.instance.controlMode = stringToControlModes[newControl];
    }

    public static void display() {
        // The object is activated first because Unity cannot start a coroutine on an inactive
        // GameObject.
        if(!instance.gameObject.activeSelf) {
            instance.gameObject.SetActive(true);
        }
        instance.StartCoroutine(instance.displayDelayed());
    }

    public IEnumerator displayDelayed() {
        // Defers the refresh and the showing of the container to the end of the current frame,
        // after this frame's updates have run.
        yield return new WaitForEndOfFrame();

        updateButtons();

        // The widgets are refilled from DataController each time the panel opens, so values
        // changed elsewhere since Awake appear.
        container.SetActive(true);
        
        // Initial values
        sfxToggle.isChecked = DataController.instance.sfxVolume > 0.0f;
        musicToggle.isChecked = DataController.instance.musicVolume > 0.0f;
        sensitivitySlider.value = DataController.instance.sensitivity;

        controlList.setValue(controlModesToString[DataController.instance.controlMode]);
        cameraList.setValue(cameraModesToString[DataController.instance.cameraMode]);
        accelerationList.setValue(accelerationModesToString[DataController.instance.accelerationMode]);
    }

    public void hide() {
        container.SetActive(false);
    }

    public void languageChanged(string newLanguage) {
    }


    void loadSnapshotFailed(string error) {
        LoadingController.hide();
        PopupController.display("ERROR", error);
        PopupController.addButton("OK", null, PopupButtonColor.YELLOW);
    }

    public void musicChanged(bool isChecked) {
        // Unchecked maps to 0.0 and checked to 1.0, so an intermediate volume becomes 1.0 once
        // toggled; the toggle itself shows any volume above 0 as checked.
        DataController.instance.musicVolume = !isChecked ? 0.0f : 1.0f;
    }

    void OnDisable() {
        // Paired with OnEnable so an inactive panel receives no profile updates.
        ApplicationController.googleProfileChanged -= updateButtons;
    }

    void OnEnable() {
        ApplicationController.googleProfileChanged += updateButtons;
    }

    public void qualityChanged(string newQuality) {
        // The label gives index 0, 1 or 2 (LOW, MEDIUM, HIGH). The index is both stored and
        // applied to Unity's quality settings at once.
        DataController.instance.qualityLevel = stringToQuality[newQuality];
        QualitySettings.SetQualityLevel(stringToQuality[newQuality]);
    }

    public void sensitivityChanged(float newSensitivity) {
        DataController.instance.sensitivity = newSensitivity;
    }

    public void sfxChanged(bool isChecked) {
        DataController.instance.sfxVolume = !isChecked ? 0.0f : 1.0f;
    }

    void snapshotListUserRequestedNewSnapshot() {

        // create the cloud save file
        CloudSaveData cloudSave = CloudSaveData.create();

        PopupController.display(ScriptLocalization.success, ScriptLocalization.cloudsaved);
        PopupController.addButton(ScriptLocalization.ok, null, PopupButtonColor.YELLOW);
    }

    void Start() {
        updateButtons();
    }

    void updateButtons() {
        // The reset button is hidden while in game and shown in every other menu state.
        if (MenuController.menuState == MenuState.INGAME) {
            resetButton.SetActive(false);
        } else {
            resetButton.SetActive(true);
        }
    }

    private static SettingsController _instance;
    /// <summary>
    /// Lazy lookup: the first access searches the scene and returns null if no SettingsController
    /// exists.
    /// </summary>
    public static SettingsController instance { get { if (_instance == null) _instance = FindObjectOfType<SettingsController>(); return _instance; } }

    public GameObject container;
    public GameObject resetButton;
    public GameObject LoginOBJ;
    public Checkbox sfxToggle;
    public Checkbox musicToggle;
    public SelectBox controlList;
    public SelectBox cameraList;
    public SelectBox accelerationList;
    public Slider sensitivitySlider;
}
