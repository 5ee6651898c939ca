// Stand-in for the Unity engine: application services (Application, Time, Screen, SystemInfo, Debug,
// Resources, PlayerPrefs, LayerMask, QualitySettings).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android,
        IPhonePlayer
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        public static RuntimePlatform platform
        {
            // Always LinuxPlayer in this stub, unlike Unity, which reports the platform the player
            // runs on, so branches for Android or IPhonePlayer never run here.
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static NetworkReachability internetReachability
        {
            // Always reachable over a local network, unlike Unity, which reports the device's real
            // connection, so offline paths never run here.
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        // GAME_DATA_PATH names the folder; without it, PersistentData in the working directory.
        public static string persistentDataPath
        {
            get
            {
                // Unlike Unity, which picks a per-platform folder, this stub creates the folder on
                // each read, so callers can write into it at once.
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static int loadedLevel
        {
            get { return Engine.loadedSceneIndex; }
        }

        public static void LoadLevel(string name)
        {
            Engine.RequestLoad(name);
        }

        public static void LoadLevel(int index)
        {
            Engine.RequestLoad(Engine.SceneName(index) ?? index.ToString());
        }

        public static bool CanStreamedLevelBeLoaded(string levelName)
        {
            return Engine.HasScene(levelName);
        }

        public static void OpenURL(string url)
        {
            Engine.AddLog("OpenURL " + url, false);
        }

        public static void Quit()
        {
            // Only logs and sets a flag here, whereas Unity closes the running player.
            Engine.AddLog("Application.Quit", false);
            Engine.QuitRequested = true;
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            unscaledTime += step;
            // Advances by the host's step rather than by the wall clock as in Unity, so anything
            // timed with realtimeSinceStartup follows the steps.
            realtimeSinceStartup += step;
            deltaTime = step * timeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = timeSinceLevelLoad = 0f;
            frameCount = 0;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 unless the host changes them, whereas Unity reports the real
        /// display.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    // Values of a mid-range device; the host may change them.
    public static class SystemInfo
    {
        public static int processorCount = 4;
        public static int graphicsShaderLevel = 30;
        public static int graphicsMemorySize = 512;
        public static int systemMemorySize = 2048;
    }

    public static class QualitySettings
    {
        private static int level;

        public static void SetQualityLevel(int index)
        {
            level = index;
        }

        public static int GetQualityLevel()
        {
            return level;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.AddLog(Convert.ToString(message, CultureInfo.InvariantCulture), false);
        }

        public static void LogWarning(object message)
        {
            Engine.AddLog("Warning: " + message, false);
        }

        public static void LogError(object message)
        {
            Engine.AddLog("Error: " + message, true);
        }

        public static void LogException(Exception exception)
        {
            Engine.AddLog("Exception: " + exception, true);
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            return Engine.FindAsset(path);
        }

        public static T Load<T>(string path) where T : Object
        {
            return Engine.FindAsset(path) as T;
        }
    }

    public static class LayerMask
    {
        private static readonly List<string> names = new List<string>();

        internal static void Reset()
        {
            names.Clear();
            names.AddRange(new[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" });
        }

        // Adds a user layer, as the project's layer settings would; returns its index.
        public static int AddLayer(string layerName)
        {
            if (!names.Contains(layerName))
            {
                // Pads with unnamed layers so the first added name gets index 8, where Unity's
                // user layers start, and the next gets 9; Unity itself has no AddLayer.
                while (names.Count < 8)
                {
                    names.Add(string.Empty);
                }
                names.Add(layerName);
            }
            return names.IndexOf(layerName);
        }

        public static int NameToLayer(string layerName)
        {
            if (names.Count == 0)
            {
                Reset();
            }
            return string.IsNullOrEmpty(layerName) ? -1 : names.IndexOf(layerName);
        }
    }

    // Ints, floats and strings, written through to a file in Application.persistentDataPath.
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;

        internal static void Reset()
        {
            values = null;
        }

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string line in File.ReadAllLines(FilePath))
                        {
                            string[] parts = line.Split('\t');
                            if (parts.Length != 3)
                            {
                                continue;
                            }
                            string key = Uri.UnescapeDataString(parts[1]);
                            string text = Uri.UnescapeDataString(parts[2]);
                            if (parts[0] == "i")
                            {
                                values[key] = int.Parse(text, CultureInfo.InvariantCulture);
                            }
                            else if (parts[0] == "f")
                            {
                                values[key] = float.Parse(text, CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                values[key] = text;
                            }
                        }
                    }
                }
                return values;
            }
        }

        private static void Save()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, object> entry in Values)
            {
                string type = entry.Value is int ? "i" : entry.Value is float ? "f" : "s";
                string text = Convert.ToString(entry.Value, CultureInfo.InvariantCulture);
                sb.Append(type).Append('\t').Append(Uri.EscapeDataString(entry.Key)).Append('\t').Append(Uri.EscapeDataString(text)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString());
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            // Written to the file on every change, whereas Unity keeps changes in memory until
            // PlayerPrefs.Save or quit.
            Save();
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? string.Empty);
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is int ? (int)value : defaultValue;
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is float ? (float)value : defaultValue;
        }

        public static string GetString(string key)
        {
            return GetString(key, string.Empty);
        }

        public static string GetString(string key, string defaultValue)
        {
            object value;
            return Values.TryGetValue(key, out value) && value is string ? (string)value : defaultValue;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                Save();
            }
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }
}
