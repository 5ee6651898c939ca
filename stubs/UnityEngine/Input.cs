// Stand-in for the Unity engine: input that the host sets (keys, axes, mouse, touches, tilt) and the
// on-screen keyboard that the host finishes.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        Escape,
        Space,
        C,
        RightArrow
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> keysThisFrame = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static Touch[] touches = new Touch[0];
        private static bool mouseHeld, mouseDown, mouseUp;

        public static Vector3 mousePosition { get; private set; }
        public static Vector3 acceleration { get; private set; }

        public static int touchCount
        {
            get { return touches.Length; }
        }

        internal static void Reset()
        {
            keysThisFrame.Clear();
            axes.Clear();
            touches = new Touch[0];
            mouseHeld = mouseDown = mouseUp = false;
            mousePosition = Vector3.zero;
            acceleration = Vector3.zero;
        }

        internal static void EndFrame()
        {
            keysThisFrame.Clear();
            mouseDown = mouseUp = false;
        }

        // Host API: the key goes down and up within the next frame.
        public static void PressKey(KeyCode key)
        {
            keysThisFrame.Add(key);
        }

        // Host API: sets an axis such as "Horizontal" or "Vertical".
        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        // Host API: the first mouse button goes down, drags or goes up at a screen position.
        public static void SetMouse(Vector3 position, TouchPhase phase)
        {
            mousePosition = position;
            if (phase == TouchPhase.Began)
            {
                mouseDown = mouseHeld = true;
            }
            else if (phase == TouchPhase.Ended)
            {
                mouseUp = true;
                mouseHeld = false;
            }
        }

        // Host API: the touches on the screen, none by default.
        public static void SetTouches(params Touch[] current)
        {
            touches = current;
        }

        // Host API: the device's tilt.
        public static void SetAcceleration(Vector3 value)
        {
            acceleration = value;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysThisFrame.Contains(key);
        }

        public static bool GetKey(KeyCode key)
        {
            return keysThisFrame.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return keysThisFrame.Contains(key);
        }

        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseDown;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && (mouseHeld || mouseDown);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && mouseUp;
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }
    }

    public enum TouchScreenKeyboardType
    {
        Default
    }

    public class TouchScreenKeyboard
    {
        internal static TouchScreenKeyboard current;

        public string text { get; set; }
        public bool done { get; private set; }
        public bool active { get; set; }

        public static TouchScreenKeyboard Open(string text)
        {
            return Open(text, TouchScreenKeyboardType.Default);
        }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
        {
            current = new TouchScreenKeyboard { text = text, active = true };
            return current;
        }

        // Host API: the open keyboard, or null.
        public static TouchScreenKeyboard Current
        {
            get { return current; }
        }

        // Host API: the player types text and closes the open keyboard.
        public static void Finish(string text)
        {
            if (current != null)
            {
                current.text = text;
                current.done = true;
                current.active = false;
                current = null;
            }
        }
    }
}
