/*
 * Shows a time-limited starter pack and counts down to its expiry. display waits until the end of
 * the frame, fills the labels from the pack in online settings, then shows the container. hide
 * deactivates the container and disables the component. While enabled, the component refreshes its
 * labels on settings changes, and Update refreshes the countdown at most once a second.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class StarterPackController : MonoBehaviour {

    public GameObject container;

    public Text coinLabel;
    public Text ticketLabel;
    public Text oldPriceLabel;
    public Text priceLabel;
    public Text timeLeftLabel;
    public static bool isTimerActive;
    /// <summary>
    /// This is static, and it starts at -5 so the first updateTimer check passes at once, because
    /// Time.time - 1 is at least -1.
    /// </summary>
    public static float lastTimerUpdate = -5f;

    private static StarterPackController _instance;

    /// <summary>
    /// The instance is found with FindObjectOfType on first access and cached after that.
    /// </summary>
    public static StarterPackController instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<StarterPackController>();
            }

            return _instance;
        }
    }

    public static bool isOpen {
        get {
            return instance.container.activeSelf;
        }
    }

    public void buttonBuyClicked() {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

        LoadingController.display();
    }

    public void buttonCloseClicked() {
        MenuSoundController.instance.playFromPool(AudioType.UI_CLICK);

        hide();
    }

    /// <summary>
    /// Enabling the component subscribes it to settings changes and starts Update. The panel itself
    /// appears only once displayDelayed has run.
    /// </summary>
    public static void display() {
        instance.StartCoroutine(instance.displayDelayed());
        instance.enabled = true;
    }

    public IEnumerator displayDelayed() {
        yield return new WaitForEndOfFrame();
        updateValues();
        container.SetActive(true);
    }

    public void hide() {
        container.SetActive(false);
        instance.enabled = false;
    }

    private void OnDisable() {
        OnlineSettings.settingsChanged -= updateValues;
    }

    private void OnEnable() {
        OnlineSettings.settingsChanged += updateValues;
    }

    private void Start() {
        updateValues();
    }

    private void Update() {
        updateTimer();
    }

    private void updateTimer() {
        if (lastTimerUpdate < Time.time - 1f) {
            if (OnlineSettings.instance.settings.starterPack != null) {
                lastTimerUpdate = Time.time;

                // Whole seconds since the Unix epoch, taken from UTC.
                int currentTimeStamp = (int) (DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds);
                // Remaining time is install time plus pack duration minus now. For example,
                // install 1000, duration 86400 and now 4600 leave 82800 seconds.
                TimeSpan timeSpan = TimeSpan.FromSeconds(DataController.instance.installTimeStamp + OnlineSettings.instance.settings.starterPack.duration - currentTimeStamp);
                // Hours come from TotalHours and are not wrapped at 24, so 82800 s prints 23:00:00
                // and 172800 s prints 48:00:00.
                timeLeftLabel.text = string.Format("{0:D2}:{1:D2}:{2:D2}", Mathf.FloorToInt((float)timeSpan.TotalHours), timeSpan.Minutes, timeSpan.Seconds);

                // Less than one second left counts as expired, and hiding the panel stops these
                // updates.
                if (timeSpan.TotalSeconds < 1) {
                    hide();
                    MenuController.instance.displayStarterPackIcon();
                }
            }
        }
    }

    private void updateValues() {
        if (OnlineSettings.instance.settings.starterPack != null) {
            coinLabel.text = string.Format(ScriptLocalization.bonus_coin, OnlineSettings.instance.settings.starterPack.coins.ToString("N0"));
            ticketLabel.text = string.Format(ScriptLocalization.bonus_ticket, OnlineSettings.instance.settings.starterPack.tickets);
            // The struck-out price is double the real price, rounded. For example, currency "$"
            // and price 4.99 give "$10" here and "$5" below, because N0 drops the decimals.
            oldPriceLabel.text = OnlineSettings.instance.settings.starterPack.currency + Mathf.RoundToInt((float)OnlineSettings.instance.settings.starterPack.price * 2f).ToString("N0");
            priceLabel.text = OnlineSettings.instance.settings.starterPack.currency + OnlineSettings.instance.settings.starterPack.price.ToString("N0");

            updateTimer();
        }
    }
}

/// <summary>
/// Starter pack values from online settings. updateTimer adds duration to the install timestamp as
/// seconds.
/// </summary>
[Serializable]
public class StarterPackData {
    public string currency;
    public int duration;
    public int coins;
    public int tickets;
    public string carModel;
    public double price;
}
