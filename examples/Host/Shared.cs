// Parts that both scenes hold: the canvas, the popup, the settings screen and the loading overlay.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GameHost
{
    /// <summary>
    /// Builds the UI pieces that both scenes place on their canvas. Each piece is a script on a
    /// child named after the script, with its parts built beneath it.
    /// </summary>
    public static class Shared
    {
        public static GameObject Canvas()
        {
            GameObject canvas = new GameObject("Canvas");
            canvas.AddComponent<Canvas>();
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            return canvas;
        }

        public static PopupController Popup(GameObject canvas)
        {
            // Script names the child object "PopupController", after the type.
            PopupController popup = Make.Script<PopupController>(canvas);
            GameObject container = Make.Hidden(Make.Obj("container", popup.gameObject));
            popup.container = container.transform;
            popup.titleLabel = Make.Label("titleLabel", container, string.Empty);
            popup.messageLabel = Make.Label("messageLabel", container, string.Empty);
            // Three hidden buttons. Each holds a Button, an Image kept as its sprite and a child
            // label, and is added to usableButtons in order 0 to 2.
            for (int i = 0; i < 3; i++)
            {
                GameObject button = Make.Hidden(Make.Obj("popupButton" + i, container));
                button.AddComponent<Button>();
                popup.usableButtons.Add(new PopupButton { gameObject = button, buttonSprite = button.AddComponent<Image>(), buttonLabel = Make.Label("label", button, string.Empty) });
            }
            // Fill runs last, so it only fills engine-typed fields that the lines above left
            // empty, and places their children inside the hidden container.
            return Make.Fill(popup, container);
        }

        public static SettingsController Settings(GameObject canvas)
        {
            SettingsController settings = Make.Script<SettingsController>(canvas);
            settings.container = Make.Hidden(Make.Obj("container", settings.gameObject));
            // Each control reports changes to the matching handler on the settings script.
            settings.sfxToggle = Toggle("sfxToggle", settings.container, settings.sfxChanged);
            settings.musicToggle = Toggle("musicToggle", settings.container, settings.musicChanged);
            settings.controlList = List("controlList", settings.container, settings.controlChanged, "GYRO", "BUTTONS", "STEERING WHEEL", "joystick");
            settings.cameraList = List("cameraList", settings.container, settings.cameraChanged, "TOP", "HOOD", "BACK");
            settings.accelerationList = List("accelerationList", settings.container, settings.accelerationChanged, "MANUAL", "AUTO");
            settings.sensitivitySlider = Make.Add<Slider>("sensitivitySlider", settings.container);
            // The sensitivity slider runs from 1 to 10, and its changes go to sensitivityChanged.
            settings.sensitivitySlider.minValue = 1f;
            settings.sensitivitySlider.maxValue = 10f;
            settings.sensitivitySlider.onValueChanged.AddListener(settings.sensitivityChanged);
            return Make.Fill(settings, settings.container);
        }

        private static Checkbox Toggle(string name, GameObject parent, UnityAction<bool> handler)
        {
            Checkbox toggle = Make.Add<Checkbox>(name, parent);
            // The toggle's moving part is a child whose transform is used as a RectTransform.
            toggle.toggleTransform = (RectTransform)Make.Obj("toggle", toggle.gameObject).transform;
            toggle.eventListener.AddListener(handler);
            return toggle;
        }

        private static SelectBox List(string name, GameObject parent, UnityAction<string> handler, params string[] options)
        {
            SelectBox box = Make.Add<SelectBox>(name, parent);
            // Copies the options into a new list, so the box does not hold the params array
            // itself.
            box.options = new List<string>(options);
            box.maxHeight = 400f;
            Make.Label("label", box.gameObject, string.Empty);
            Make.Hidden(Make.Obj("bg", box.gameObject));
            // Builds the nesting list → contents → item; the item holds a Text and a
            // SelectBoxOption.
            GameObject item = Make.Obj("item", Make.Obj("contents", Make.Obj("list", box.gameObject)));
            item.AddComponent<Text>();
            item.AddComponent<SelectBoxOption>();
            box.eventListener.AddListener(handler);
            return box;
        }

        public static LoadingController Loading(GameObject canvas, bool visible)
        {
            LoadingController loading = Make.Script<LoadingController>(canvas);
            loading.container = Make.Obj("container", loading.gameObject);
            Make.Label("label", loading.container, "LOADING");
            // The visible argument decides whether the overlay starts shown.
            loading.container.SetActive(visible);
            return loading;
        }
    }
}
