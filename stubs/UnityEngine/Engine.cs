// Stand-in for the Unity engine: the runtime that the engine itself would be (objects, messages, frames,
// coroutines, scenes, cloning) and the small host API, not Unity's, through which a host drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Acts as a single global engine: static lists hold every scene GameObject, registered scenes
    /// and assets, running coroutines, pending invokes, queued destroys and behaviours waiting for
    /// Start, and Reset clears all of them so that one host run cannot leak into the next. Code
    /// that builds a scene, a clone or a component runs with buildDepth raised, which holds back
    /// Awake and OnEnable until Activate wakes the new root objects. Each Frame advances time and
    /// then, in this order, starts ready behaviours, sends Update, resumes coroutines, runs due
    /// invokes, sends LateUpdate, resumes end-of-frame coroutines, empties the destroy queue and
    /// performs any scene load that was requested during the frame. Messages are found by
    /// reflection, whatever their access level, and the lookups are cached. An exception thrown by
    /// a script is logged and the frame carries on.
    /// </summary>
    public static class Engine
    {
        // Seconds of unscaled time that one frame advances; the host runs 60 frames a second.
        public const float FrameStep = 1f / 60f;

        private const int WaitNextFrame = 0, WaitSeconds = 1, WaitEndOfFrame = 2, WaitCoroutine = 3, WaitWWW = 4;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly List<string> sceneOrder = new List<string>();
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<Invocation> invocations = new List<Invocation>();
        private static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        private static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
        private static readonly List<string> log = new List<string>();
        private static int buildDepth;
        private static string pendingScene;

        internal static string loadedScene;
        internal static int loadedSceneIndex = -1;

        private sealed class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public float time;
        }

        // Lines written through Debug, Application.OpenURL and the Android bridge, oldest first.
        public static IReadOnlyList<string> Log
        {
            get { return log; }
        }

        // Errors and exceptions logged since the last Reset.
        public static int ErrorCount { get; private set; }

        // Set by Application.Quit.
        public static bool QuitRequested { get; internal set; }

        // Whether log lines are also written to standard error.
        public static bool Echo { get; set; }

        public static string LoadedScene
        {
            get { return loadedScene; }
        }

        // Forgets every object, asset, scene, timer, input and cached setting, as a new process would.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                go.isDestroyed = true;
                foreach (Component c in go.components)
                {
                    c.isDestroyed = true;
                }
            }
            objects.Clear();
            scenes.Clear();
            sceneOrder.Clear();
            assets.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            invocations.Clear();
            pendingStart.Clear();
            Physics.Triggers.Reset();
            Physics2D.Triggers.Reset();
            log.Clear();
            ErrorCount = 0;
            QuitRequested = false;
            buildDepth = 0;
            pendingScene = null;
            loadedScene = null;
            loadedSceneIndex = -1;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Screen.width = 1280;
            Screen.height = 720;
            LayerMask.Reset();
            Random.InitState(0);
            TouchScreenKeyboard.current = null;
            RenderTexture.active = null;
            Camera.current = null;
        }

        // Registers a scene: a name and the method that builds its objects, in build-index order.
        public static void RegisterScene(string name, Action build)
        {
            if (!scenes.ContainsKey(name))
            {
                sceneOrder.Add(name);
            }
            scenes[name] = build;
        }

        internal static bool HasScene(string name)
        {
            return scenes.ContainsKey(name);
        }

        internal static string SceneName(int index)
        {
            return index >= 0 && index < sceneOrder.Count ? sceneOrder[index] : null;
        }

        // Registers an asset under a Resources path or an asset-bundle name; a GameObject becomes a prefab.
        public static void RegisterAsset(string path, Object asset)
        {
            GameObject prefab = asset as GameObject;
            if (prefab != null)
            {
                MakeAsset(prefab);
            }
            assets[path] = asset;
        }

        internal static Object FindAsset(string path)
        {
            Object asset;
            return assets.TryGetValue(path, out asset) ? asset : null;
        }

        // Creates a GameObject outside the scene: no messages reach it and nothing finds it.
        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name);
            MakeAsset(go);
            return go;
        }

        private static void MakeAsset(GameObject go)
        {
            go.isAsset = true;
            objects.Remove(go);
            foreach (Transform child in go.transform.children)
            {
                MakeAsset(child.gameObject);
            }
        }

        // Loads a scene at once; scripts use Application.LoadLevel, which loads at the end of the frame.
        public static void LoadScene(string name)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.transform.parent == null && !go.dontDestroyOnLoad && !go.isDestroyed)
                {
                    DestroyNow(go);
                }
            }
            loadedScene = name;
            loadedSceneIndex = sceneOrder.IndexOf(name);
            Time.timeSinceLevelLoad = 0f;
            Build(scenes[name]);
        }

        internal static void RequestLoad(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            pendingScene = name;
        }

        // Runs build with messages held back, then wakes the new objects as a loaded scene is woken.
        public static void Build(Action build)
        {
            HashSet<GameObject> before = new HashSet<GameObject>(objects);
            buildDepth++;
            try
            {
                build();
            }
            finally
            {
                buildDepth--;
            }
            if (buildDepth == 0)
            {
                foreach (GameObject go in objects.Where(o => !before.Contains(o)).ToArray())
                {
                    if (go.transform.parent == null && go.activeInHierarchy)
                    {
                        Activate(go);
                    }
                }
            }
        }

        // Runs one frame of FrameStep unscaled seconds.
        public static void Frame()
        {
            Time.Advance(FrameStep);
            // Scripts that a Start creates start in the same frame.
            Behaviour[] ready;
            while ((ready = pendingStart.Where(b => !b.isDestroyed && !b.started && b.isActiveAndEnabled).ToArray()).Length > 0)
            {
                foreach (Behaviour b in ready)
                {
                    b.started = true;
                    pendingStart.Remove(b);
                    Call(b, "Start");
                }
            }
            Physics.Triggers.Step();
            ForEachBehaviour("Update");
            ResumeCoroutines(false);
            RunInvocations();
            ForEachBehaviour("LateUpdate");
            Physics2D.Triggers.Step();
            ResumeCoroutines(true);
            ProcessDestroyQueue();
            Input.EndFrame();
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                LoadScene(scene);
                ProcessDestroyQueue();
            }
        }

        // Runs frames for the given seconds of unscaled time, or until Application.Quit.
        public static void Run(float seconds)
        {
            int frames = Mathf.RoundToInt(seconds / FrameStep);
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                Frame();
            }
        }

        // The app goes to the background for the given seconds and comes back.
        public static void Pause(float seconds)
        {
            Broadcast("OnApplicationPause", true);
            Time.realtimeSinceStartup += seconds;
            Broadcast("OnApplicationPause", false);
        }

        private static void Broadcast(string message, object value)
        {
            foreach (GameObject go in SceneObjects().ToArray())
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        if (c is MonoBehaviour && !c.isDestroyed)
                        {
                            Call((MonoBehaviour)c, message, value, true);
                        }
                    }
                }
            }
        }

        // The visible texts of the scene, each as the path of its object and its text.
        public static List<KeyValuePair<string, string>> VisibleTexts()
        {
            List<KeyValuePair<string, string>> texts = new List<KeyValuePair<string, string>>();
            foreach (GameObject go in objects)
            {
                if (go.transform.parent == null)
                {
                    CollectTexts(go.transform, texts);
                }
            }
            return texts;
        }

        private static void CollectTexts(Transform t, List<KeyValuePair<string, string>> texts)
        {
            if (!t.gameObject.activeInHierarchy)
            {
                return;
            }
            UI.Text text = t.gameObject.GetComponent<UI.Text>();
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
            {
                texts.Add(new KeyValuePair<string, string>(PathOf(t), text.text));
            }
            foreach (Transform child in t.children.ToArray())
            {
                CollectTexts(child, texts);
            }
        }

        internal static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        internal static void AddLog(string line, bool isError)
        {
            log.Add(line);
            if (isError)
            {
                ErrorCount++;
            }
            if (Echo)
            {
                Console.Error.WriteLine(line);
            }
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return objects.ToArray();
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (go.GetComponent(require.m_Type0) == null)
                {
                    AddComponent(go, require.m_Type0);
                }
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return go.transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            ApplySerializedDefaults(c, c.GetType(), 0);
            go.components.Add(c);
            if (buildDepth == 0 && go.activeInHierarchy)
            {
                Wake(c as Behaviour);
            }
            return c;
        }

        // Fields that the engine serializes are never null: strings are empty, lists and arrays empty,
        // serializable classes created.
        private static void ApplySerializedDefaults(object target, Type type, int depth)
        {
            if (depth > 7)
            {
                return;
            }
            foreach (FieldInfo f in SerializedFields(type))
            {
                if (f.GetValue(target) != null)
                {
                    continue;
                }
                Type ft = f.FieldType;
                if (ft == typeof(string))
                {
                    f.SetValue(target, string.Empty);
                }
                else if (ft.IsArray && IsSerializable(ft.GetElementType()))
                {
                    f.SetValue(target, Array.CreateInstance(ft.GetElementType(), 0));
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(ft.GetGenericArguments()[0]))
                {
                    f.SetValue(target, Activator.CreateInstance(ft));
                }
                else if (IsSerializableClass(ft))
                {
                    object value = NewInstance(ft);
                    ApplySerializedDefaults(value, ft, depth + 1);
                    f.SetValue(target, value);
                }
            }
        }

        private static bool IsSerializable(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsValueType && t.IsSerializable) || IsSerializableClass(t);
        }

        private static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && t.IsSerializable && !t.IsGenericType && !t.IsArray && t.Assembly != typeof(object).Assembly
                && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);
        }

        private static object NewInstance(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        // The fields the engine would serialize on a script or a serializable class.
        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized)
                    {
                        continue;
                    }
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                    {
                        yield return f;
                    }
                }
            }
        }

        private static void Wake(Behaviour b)
        {
            if (b == null || b.isDestroyed)
            {
                return;
            }
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.isDestroyed || !b.go.activeInHierarchy)
            {
                return;
            }
            if (b.enabledValue && !b.enableCalled)
            {
                b.enableCalled = true;
                Call(b, "OnEnable");
            }
            if (!b.started && !pendingStart.Contains(b))
            {
                pendingStart.Add(b);
            }
        }

        private static void Activate(GameObject go)
        {
            if (buildDepth > 0)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                Wake(c as Behaviour);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeInHierarchy)
                {
                    Activate(child.gameObject);
                }
            }
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
            foreach (Component c in go.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null && b.enableCalled)
                {
                    b.enableCalled = false;
                    Call(b, "OnDisable");
                }
                if (c is MonoBehaviour)
                {
                    StopCoroutines((MonoBehaviour)c, co => true);
                }
            }
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool isActive = go.activeInHierarchy;
            if (wasActive && !isActive)
            {
                Deactivate(go);
            }
            else if (!wasActive && isActive)
            {
                Activate(go);
            }
        }

        internal static void ParentChanged(Transform t, bool wasActive)
        {
            Transform parent = t.parent;
            if (parent != null && parent.gameObject.isAsset && !t.gameObject.isAsset)
            {
                MakeAsset(t.gameObject);
                return;
            }
            ActivationChanged(t.gameObject, wasActive);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.go == null || !b.go.activeInHierarchy || buildDepth > 0)
            {
                return;
            }
            if (b.enabledValue)
            {
                Wake(b);
            }
            else if (b.enableCalled)
            {
                b.enableCalled = false;
                Call(b, "OnDisable");
            }
        }

        private static void ForEachBehaviour(string message)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    Behaviour b = c as Behaviour;
                    if (b != null && b.started && b.enabledValue && !b.isDestroyed && go.activeInHierarchy)
                    {
                        Call(b, message);
                    }
                }
            }
        }

        private static MethodInfo FindMethod(Type type, string name, bool withArgument, object value)
        {
            string key = type.FullName + ":" + name + ":" + withArgument + ":" + (value == null ? "" : value.GetType().FullName);
            MethodInfo found;
            if (methodCache.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(object) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && withArgument && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                    {
                        found = m;
                        break;
                    }
                    if (ps.Length == 0 && (found == null || !withArgument))
                    {
                        found = m;
                        if (!withArgument)
                        {
                            break;
                        }
                    }
                }
            }
            methodCache[key] = found;
            return found;
        }

        private static void Call(Behaviour b, string message)
        {
            Call(b, message, null, false);
        }

        // Calls a message on a script, found by name on any access level, with or without its parameter.
        internal static bool Call(Behaviour b, string message, object value, bool withArgument)
        {
            if (!(b is MonoBehaviour))
            {
                return false;
            }
            MethodInfo m = FindMethod(b.GetType(), message, withArgument, value);
            if (m == null)
            {
                return false;
            }
            Run(m, b, value);
            return true;
        }

        // Calls a method by name and returns its result; used for coroutines and invokes started by name.
        internal static object Invoke(MonoBehaviour b, string method)
        {
            MethodInfo m = FindMethod(b.GetType(), method, false, null);
            if (m == null)
            {
                Debug.LogError("Method '" + method + "' not found on " + b.GetType().Name);
                return null;
            }
            return Run(m, b, null);
        }

        // An exception that a script throws is logged, and the frame goes on.
        private static object Run(MethodInfo m, object target, object value)
        {
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 1 ? new object[] { value } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void SendMessage(GameObject go, string method, object value, bool withArgument, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null && !b.isDestroyed)
                {
                    received |= Call(b, method, value, withArgument);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + method + " has no receiver!");
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.owner = owner;
            co.routine = routine;
            co.methodName = methodName;
            coroutines.Add(co);
            Step(co);
            return co;
        }

        private static void Step(Coroutine co)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || co.done)
            {
                co.done = true;
                coroutines.Remove(co);
                return;
            }
            object current = co.routine.Current;
            co.resumeFrame = Time.frameCount + 1;
            co.waitFor = null;
            if (current is WaitForSeconds)
            {
                co.waitKind = WaitSeconds;
                co.resumeTime = Time.time + ((WaitForSeconds)current).seconds;
            }
            else if (current is WaitForEndOfFrame)
            {
                co.waitKind = WaitEndOfFrame;
            }
            else if (current is Coroutine)
            {
                co.waitKind = WaitCoroutine;
                co.waitFor = current;
            }
            else if (current is IEnumerator)
            {
                co.waitKind = WaitCoroutine;
                co.waitFor = StartCoroutine(co.owner, (IEnumerator)current, null);
            }
            else if (current is WWW)
            {
                co.waitKind = WaitWWW;
                co.waitFor = current;
            }
            else
            {
                co.waitKind = WaitNextFrame;
            }
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done)
                {
                    continue;
                }
                if (co.owner.isDestroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    coroutines.Remove(co);
                    continue;
                }
                bool ready;
                switch (co.waitKind)
                {
                    case WaitEndOfFrame:
                        ready = endOfFrame;
                        break;
                    case WaitSeconds:
                        ready = !endOfFrame && Time.frameCount >= co.resumeFrame && Time.time >= co.resumeTime;
                        break;
                    case WaitCoroutine:
                        Coroutine inner = (Coroutine)co.waitFor;
                        ready = !endOfFrame && (inner == null || inner.done);
                        break;
                    case WaitWWW:
                        ready = !endOfFrame && ((WWW)co.waitFor).isDone && Time.frameCount >= co.resumeFrame;
                        break;
                    default:
                        ready = !endOfFrame && Time.frameCount >= co.resumeFrame;
                        break;
                }
                if (ready)
                {
                    Step(co);
                }
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner == (object)owner && match(co))
                {
                    co.done = true;
                    coroutines.Remove(co);
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time)
        {
            invocations.Add(new Invocation { target = target, method = method, time = Time.time + time });
        }

        private static void RunInvocations()
        {
            foreach (Invocation i in invocations.ToArray())
            {
                if (i.time <= Time.time)
                {
                    invocations.Remove(i);
                    if (!i.target.isDestroyed)
                    {
                        Invoke(i.target, i.method);
                    }
                }
            }
        }

        internal static void Destroy(Object obj)
        {
            if (!Object.IsNull(obj) && !destroyQueue.Contains(obj))
            {
                destroyQueue.Add(obj);
            }
        }

        private static void ProcessDestroyQueue()
        {
            foreach (Object obj in destroyQueue.ToArray())
            {
                destroyQueue.Remove(obj);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy)
                {
                    Deactivate(go);
                }
                DestroyTree(go);
                if (go.transform.parent != null)
                {
                    go.transform.parent.children.Remove(go.transform);
                    go.transform.parentTransform = null;
                }
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                // Destroying a Transform does nothing here, and nothing is logged; Unity instead
                // logs an error telling the caller to destroy the GameObject.
                if (c is Transform)
                {
                    return;
                }
                Behaviour b = c as Behaviour;
                if (b != null && b.enableCalled)
                {
                    b.enableCalled = false;
                    Call(b, "OnDisable");
                }
                if (b != null && b.awoken)
                {
                    Call(b, "OnDestroy");
                }
                if (c is MonoBehaviour)
                {
                    StopCoroutines((MonoBehaviour)c, co => true);
                }
                c.go.components.Remove(c);
                c.isDestroyed = true;
                return;
            }
            obj.isDestroyed = true;
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            foreach (Component c in go.components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b != null && b.awoken)
                {
                    Call(b, "OnDestroy");
                }
                if (c is MonoBehaviour)
                {
                    StopCoroutines((MonoBehaviour)c, co => true);
                }
                c.isDestroyed = true;
            }
            go.isDestroyed = true;
            objects.Remove(go);
            pendingStart.RemoveAll(b => b.go == go);
        }

        // Instantiate: a GameObject is cloned with its children and components, serialized fields
        // copied and references inside the clone pointed at the clones.
        internal static Object Clone(Object original)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject go = original as GameObject;
            Component component = original as Component;
            if (go == null && component == null)
            {
                return original.CloneAsset();
            }
            GameObject source = go ?? component.gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
            {
                if (pair.Key is Component)
                {
                    CopyComponent((Component)pair.Key, (Component)pair.Value, map);
                }
            }
            if (buildDepth == 0 && copy.activeInHierarchy)
            {
                Activate(copy);
            }
            return go != null ? (Object)copy : map[component];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            buildDepth++;
            try
            {
                copy.layer = source.layer;
                copy.tag = source.tag;
                copy.activeSelfValue = source.activeSelfValue;
                map[source] = copy;
                map[source.transform] = copy.transform;
                if (parent != null)
                {
                    copy.transform.parentTransform = parent;
                    parent.children.Add(copy.transform);
                }
                foreach (Component c in source.components)
                {
                    if (c is Transform)
                    {
                        continue;
                    }
                    Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    cc.go = copy;
                    copy.components.Add(cc);
                    map[c] = cc;
                }
                foreach (Transform child in source.transform.children)
                {
                    CloneTree(child.gameObject, copy.transform, map);
                }
            }
            finally
            {
                buildDepth--;
            }
            return copy;
        }

        private static void CopyComponent(Component source, Component copy, Dictionary<Object, Object> map)
        {
            if (source is Transform)
            {
                Transform s = (Transform)source, t = (Transform)copy;
                t.localPositionValue = s.localPositionValue;
                t.localRotationValue = s.localRotationValue;
                t.localScaleValue = s.localScaleValue;
                RectTransform rs = source as RectTransform, rt = copy as RectTransform;
                rt.anchorMin = rs.anchorMin;
                rt.anchorMax = rs.anchorMax;
                rt.pivot = rs.pivot;
                rt.sizeDelta = rs.sizeDelta;
                return;
            }
            if (source is Behaviour)
            {
                ((Behaviour)copy).enabledValue = ((Behaviour)source).enabledValue;
            }
            bool builtIn = source.GetType().Assembly == typeof(Object).Assembly;
            for (Type t = source.GetType(); t != typeof(Behaviour) && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                if (!builtIn && t.Assembly == typeof(Object).Assembly)
                {
                    break;
                }
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || (!builtIn && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))))
                    {
                        continue;
                    }
                    object value;
                    if (CopyValue(f.GetValue(source), f.FieldType, map, builtIn, 0, out value))
                    {
                        f.SetValue(copy, value);
                    }
                }
            }
        }

        private static bool CopyValue(object value, Type type, Dictionary<Object, Object> map, bool builtIn, int depth, out object copy)
        {
            copy = value;
            if (value == null)
            {
                return true;
            }
            Object obj = value as Object;
            if (obj != null)
            {
                Object mapped;
                copy = map.TryGetValue(obj, out mapped) ? mapped : obj;
                return true;
            }
            Type vt = value.GetType();
            if (vt.IsPrimitive || vt.IsEnum || vt == typeof(string) || vt.IsValueType)
            {
                return true;
            }
            if (value is Delegate || depth > 7)
            {
                return false;
            }
            if (vt.IsArray)
            {
                Array source = (Array)value;
                Array target = Array.CreateInstance(vt.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    object element;
                    if (CopyValue(source.GetValue(i), vt.GetElementType(), map, builtIn, depth + 1, out element))
                    {
                        target.SetValue(element, i);
                    }
                }
                copy = target;
                return true;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList source = (IList)value;
                IList target = (IList)Activator.CreateInstance(vt);
                foreach (object item in source)
                {
                    object element;
                    CopyValue(item, vt.GetGenericArguments()[0], map, builtIn, depth + 1, out element);
                    target.Add(element);
                }
                copy = target;
                return true;
            }
            if (value is Events.UnityEventBase)
            {
                copy = NewInstance(vt);
                return true;
            }
            if (IsSerializableClass(vt))
            {
                object target = NewInstance(vt);
                for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        {
                            continue;
                        }
                        object fieldCopy;
                        if (CopyValue(f.GetValue(value), f.FieldType, map, builtIn, depth + 1, out fieldCopy))
                        {
                            f.SetValue(target, fieldCopy);
                        }
                    }
                }
                copy = target;
                return true;
            }
            return builtIn;
        }
    }
}
