/*
 * Shows a notification that stays for two seconds and then fades out over half a second. The
 * opposite-direction notification starts fading at once. Once the fade ends, the widget asks
 * InGameController to disable it and turns itself off, and Prepare turns it back on.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationWidget : MonoBehaviour {
    public NotificationType notificationType;
    public Text notificationLabel;
    public Image notificationBG;
    public Image widget;

    float dissappearTime;
    bool isDissapearing;
    float activeDuration = 2;
    float dissappearDuration = 0.5f;

    Color transparentColor = new Color(1, 1, 1, 0);

    public void Prepare(NotificationType newType, string text) {
        notificationType = newType;
        notificationLabel.text = text;
        notificationLabel.enabled = true;
        notificationBG.enabled = true;

        if (newType == NotificationType.OPPOSITE_DIRECTION) {
            // Starts fading on the next frame, so this notification shows only for the 0.5 s fade.
            dissappearTime = Time.time;
        }
        else {
            dissappearTime = Time.time + activeDuration;
        }
        isDissapearing = false;

        // Turns Update back on after the previous fade turned this component off.
        enabled = true;
        widget.color = Color.white;
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (dissappearTime < Time.time) {
            isDissapearing = true;
            // Color.Lerp clamps its factor. For example, 0.25 s past dissappearTime gives 0.25 /
            // 0.5 = 0.5, so the widget is half transparent.
            widget.color = Color.Lerp(Color.white, transparentColor, (Time.time - dissappearTime) / dissappearDuration);
        }

        if (isDissapearing && Time.time > dissappearTime + dissappearDuration) {
            InGameController.instance.disableNotification(this);
            isDissapearing = false;
            // Disabling the component stops Update until Prepare is called again.
            enabled = false;
        }
	}
}
