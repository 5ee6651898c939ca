// Stand-in for the Unity engine: the Android bridge. Calls are written to the log; nothing runs on a device.
namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject
    {
        protected readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Engine.AddLog("Android: new " + className + Describe(args), false);
        }

        protected AndroidJavaObject(string className, bool quiet)
        {
            this.className = className;
        }

        protected static string Describe(object[] args)
        {
            string[] parts = new string[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                AndroidJavaObject javaObject = args[i] as AndroidJavaObject;
                parts[i] = javaObject != null ? javaObject.className : System.Convert.ToString(args[i]);
            }
            return "(" + string.Join(", ", parts) + ")";
        }

        /// <summary>
        /// Every call's return value comes from here, where Unity returns what the Java side gives:
        /// a Java object result is a new object named after the call, a string result is that name,
        /// and anything else is the type's default, such as 0, false or null.
        /// </summary>
        protected static T Result<T>(string name)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(name, true);
            }
            if (typeof(T) == typeof(string))
            {
                return (T)(object)name;
            }
            return default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            Engine.AddLog("Android: " + className + "." + methodName + Describe(args), false);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return Result<T>(className + "." + methodName);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Call(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Call<T>(methodName, args);
        }

        // A static field: an object named after it, or for a string its name.
        public T GetStatic<T>(string fieldName)
        {
            return Result<T>(typeof(T) == typeof(string) ? fieldName : className + "." + fieldName);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true)
        {
        }
    }
}
