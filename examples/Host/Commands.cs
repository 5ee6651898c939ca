// The typed commands through which a player drives the game: taps, keys, tilt, drags, the mouse, the keyboard.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GameHost
{
    /// <summary>
    /// Parses one text command at a time and acts on the running scene. Most input commands call
    /// Engine.Frame afterwards, so their effect is visible to the next line. The axis, tilt, input
    /// and pause commands only set state and advance nothing.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// The "show" command writes here. It can be replaced, for example with a StringWriter, to
        /// capture the listing instead of printing it to the console.
        /// </summary>
        public static TextWriter Output = Console.Out;

        // Runs one command line; returns false at quit.
        public static bool Execute(string line)
        {
            // Everything from the first '#' on is dropped, so "wait 2 # settle" runs as "wait 2".
            // A '#' can therefore never appear inside an argument.
            int comment = line.IndexOf('#');
            if (comment >= 0)
            {
                line = line.Substring(0, comment);
            }
            // A null separator array splits on any whitespace, and RemoveEmptyEntries collapses
            // runs of it, so "click   Menu" gives exactly two words.
            string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                // Blank lines and comment-only lines do nothing and keep the caller running.
                return true;
            }
            // rest is the text after the command word with its inner spacing kept, which free-text
            // commands need. For example, "keyboard  hello  world" gives rest "hello  world". With
            // a single word, rest is empty.
            string rest = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : string.Empty;
            switch (words[0])
            {
                case "quit":
                    return false;
                case "wait":
                    // The argument is parsed as an invariant-culture float, so "wait 1.5" passes
                    // 1.5 to Engine.Run.
                    Engine.Run(Number(words[1]));
                    break;
                case "click":
                    // Words from the fourth on are joined with single spaces into one argument, so
                    // "click Shop Buy car 2" calls Buy with "car 2". With only two words, the
                    // Button path is taken.
                    Click(words[1], words.Length > 2 ? words[2] : null, words.Length > 3 ? string.Join(" ", words.Skip(3)) : null);
                    Engine.Frame();
                    break;
                case "send":
                    Send(words[1], words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null);
                    Engine.Frame();
                    break;
                case "key":
                    // The key name must match a KeyCode member name, as in "key Escape".
                    // Enum.Parse throws on any other text.
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                    Engine.Frame();
                    break;
                case "axis":
                    // Setting an axis or a tilt does not advance a frame, so the value only acts
                    // once a later command moves time. Tilt sets only the x part of the
                    // acceleration.
                    Input.SetAxis(words[1], Number(words[2]));
                    break;
                case "tilt":
                    Input.SetAcceleration(new Vector3(Number(words[1]), 0f, 0f));
                    break;
                case "drag":
                    // The two numbers travel as one argument, "dx dy". Convert turns that into a
                    // PointerEventData delta when the method takes event data, so "drag Wheel
                    // OnDrag 10 -5" passes a delta of (10, -5).
                    Click(words[1], words[2], words[3] + " " + words[4]);
                    Engine.Frame();
                    break;
                case "mouse":
                    // Any third word other than "down" or "up" counts as a move.
                    TouchPhase phase = words[3] == "down" ? TouchPhase.Began : words[3] == "up" ? TouchPhase.Ended : TouchPhase.Moved;
                    Input.SetMouse(new Vector3(Number(words[1]), Number(words[2]), 0f), phase);
                    Engine.Frame();
                    break;
                case "touch":
                    Touch(words);
                    Engine.Frame();
                    break;
                case "input":
                    // The field receives the text after the object name, with its inner spaces
                    // kept. For example, "input keyInput AB CD" sets "AB CD", and "input keyInput"
                    // clears the field.
                    Target(words[1]).GetComponent<InputField>().text = words.Length > 2 ? rest.Substring(words[1].Length).Trim() : string.Empty;
                    break;
                case "keyboard":
                    // rest may be empty, which finishes the keyboard with empty text.
                    TouchScreenKeyboard.Finish(rest);
                    Engine.Frame();
                    break;
                case "pause":
                    Engine.Pause(Number(words[1]));
                    break;
                case "show":
                    // Newlines inside texts are written as "\n", so each text stays on one output
                    // line after its key.
                    Output.WriteLine("scene: " + Engine.LoadedScene);
                    foreach (var text in Engine.VisibleTexts())
                    {
                        Output.WriteLine(text.Key + ": " + text.Value.Replace("\n", "\\n"));
                    }
                    break;
                default:
                    // An unknown command is only logged; the run continues.
                    Debug.LogError("Unknown command: " + words[0]);
                    break;
            }
            // A command such as a clicked quit button can request quitting itself, which ends the
            // run the same way "quit" does.
            return !Engine.QuitRequested;
        }

        // The fingers on the screen at the positions given (none lifts them all); each moves by the
        // distance from where the same finger was.
        private static void Touch(string[] words)
        {
            // The words after "touch" are read as x y pairs, and integer division ignores an odd
            // trailing word. "touch 10 20 30 40" makes two touches, while "touch" alone makes an
            // empty array.
            Touch[] touches = new Touch[(words.Length - 1) / 2];
            for (int i = 0; i < touches.Length; i++)
            {
                Vector2 position = new Vector2(Number(words[1 + 2 * i]), Number(words[2 + 2 * i]));
                // Finger i is matched by index to touch i of the previous state. With an old touch
                // at (10,20) and a new position of (15,20), the delta is (5,0) and the phase is
                // Moved. A finger beyond the old count starts with phase Began and a zero delta.
                Vector2 delta = i < Input.touchCount ? position - Input.GetTouch(i).position : Vector2.zero;
                touches[i] = new Touch { position = position, deltaPosition = delta, phase = i < Input.touchCount ? TouchPhase.Moved : TouchPhase.Began };
            }
            Input.SetTouches(touches);
        }

        private static float Number(string text)
        {
            // The invariant culture makes "1.5" parse the same under any system locale. Text that
            // is not a number throws FormatException.
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        // The active object with that name, else the active object holding a script of that class.
        public static GameObject Target(string name)
        {
            // A name match wins first. Otherwise only the short type name is compared, and the
            // first script returned by FindObjectsOfType whose class matches is used.
            GameObject go = GameObject.Find(name);
            if (go != null)
            {
                return go;
            }
            foreach (MonoBehaviour b in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (b.GetType().Name == name)
                {
                    return b.gameObject;
                }
            }
            throw new ArgumentException("No active object " + name);
        }

        // What a tap does: the method of the script on the object, or without a method the button's click.
        private static void Click(string objectName, string method, string argument)
        {
            // Without a method, the object must carry a Button. Its onClick listeners are invoked
            // directly, without any pointer events.
            GameObject go = Target(objectName);
            if (method == null)
            {
                go.GetComponent<Button>().onClick.Invoke();
                return;
            }
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
            {
                // The first lookup wants an exact parameter count: one when there is an argument,
                // none otherwise. The fallback accepts any method with at most one parameter, so
                // "click X Buy" can still reach Buy(int), which then gets the default value from
                // Convert. Public, private, instance and static methods all count.
                MethodInfo m = b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (argument == null ? 0 : 1))
                    ?? b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1);
                if (m == null)
                {
                    continue;
                }
                ParameterInfo[] ps = m.GetParameters();
                // A null argument to a one-parameter method becomes the parameter type's default
                // through Convert, for example 0 for an int.
                object[] args = ps.Length == 0 ? null : new[] { Convert(argument, ps[0].ParameterType) };
                try
                {
                    // Static methods are invoked with a null target.
                    m.Invoke(m.IsStatic ? null : b, args);
                }
                catch (TargetInvocationException e)
                {
                    // Invoke wraps the method's own exception, so the inner one is logged and the
                    // run continues. Only the first script with a match is called.
                    Debug.LogException(e.InnerException);
                }
                return;
            }
            // This is reached only when no script on the object has a matching method.
            throw new ArgumentException("No method " + method + " on " + objectName);
        }

        // GameObject.SendMessage, with the argument converted to the receiving method's parameter.
        private static void Send(string objectName, string message, string argument)
        {
            GameObject go = Target(objectName);
            if (argument == null)
            {
                // Without an argument, SendMessage reaches every script on the object that has a
                // method of that name.
                go.SendMessage(message);
                return;
            }
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>())
            {
                // The first script with a one-parameter instance method of that name decides the
                // argument's type for every receiver.
                MethodInfo m = b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == message && x.GetParameters().Length == 1);
                if (m != null)
                {
                    go.SendMessage(message, Convert(argument, m.GetParameters()[0].ParameterType));
                    return;
                }
            }
            // When no one-parameter method is found, the raw string itself is sent.
            go.SendMessage(message, argument);
        }

        private static object Convert(string argument, Type type)
        {
            if (argument == null)
            {
                // The flag true lets Activator use a non-public parameterless constructor for
                // reference types. Value types get their zero value.
                return type.IsValueType ? Activator.CreateInstance(type) : Activator.CreateInstance(type, true);
            }
            if (type == typeof(GameObject))
            {
                return Target(argument);
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                // The argument names the object, and the parameter's type selects the component on
                // it.
                return Target(argument).GetComponent(type);
            }
            if (typeof(BaseEventData).IsAssignableFrom(type))
            {
                // "10 -5" gives a delta of (10, -5). Every BaseEventData-derived parameter
                // receives a PointerEventData.
                string[] delta = argument.Split(' ');
                return new PointerEventData { delta = new Vector2(Number(delta[0]), Number(delta[1])) };
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, argument);
            }
            // Remaining types such as int, float, bool or string go through ChangeType with the
            // invariant culture, so "2.5" becomes 2.5 for a float.
            return System.Convert.ChangeType(argument, type, CultureInfo.InvariantCulture);
        }
    }
}
