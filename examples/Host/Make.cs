// Small helpers that build objects as a scene file would hold them.
using System;
using System.Reflection;
using UnityEngine;

namespace GameHost
{
    /// <summary>
    /// Static helpers that build engine objects and components; the prefab and scene builders use
    /// them for every child they make.
    /// </summary>
    public static class Make
    {
        public static GameObject Obj(string name, Transform parent)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                // Passing false keeps the child's local position, rotation and scale. A new object
                // therefore sits at its parent's origin until a caller sets localPosition.
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        public static GameObject Obj(string name, GameObject parent)
        {
            // A null GameObject becomes a null Transform, so the new object is left at the root.
            return Obj(name, parent == null ? null : parent.transform);
        }

        public static T Add<T>(string name, GameObject parent) where T : Component
        {
            // Each call makes a fresh child object, so two Add calls give two siblings rather than
            // two components on one object.
            return Obj(name, parent).AddComponent<T>();
        }

        // An object named after the script, holding it.
        public static T Script<T>(GameObject parent) where T : Component
        {
            return Add<T>(typeof(T).Name, parent);
        }

        public static UnityEngine.UI.Text Label(string name, GameObject parent, string text)
        {
            UnityEngine.UI.Text label = Add<UnityEngine.UI.Text>(name, parent);
            label.text = text;
            return label;
        }

        public static GameObject Hidden(GameObject go)
        {
            // Returning the same object lets callers wrap Obj in Hidden and keep the reference, as
            // Make.Hidden(Make.Obj(...)).
            go.SetActive(false);
            return go;
        }

        // Gives each empty field that names an object of the engine a child of that name under the
        // given object (or a blank asset): what a scene file's references would hold. References to the
        // game's own scripts are left to the scene.
        public static T Fill<T>(T target, GameObject under)
        {
            // Walks from the runtime type up through its bases and stops at the first type from
            // UnityEngine's assembly, such as MonoBehaviour, or at object. DeclaredOnly visits
            // each field once, at the class that declares it.
            for (Type t = target.GetType(); t != null && t.Assembly != typeof(UnityEngine.Object).Assembly && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    // Fields marked NonSerialized are skipped, as are fields already holding an
                    // engine object. Because the comparison uses UnityEngine.Object's equality, a
                    // destroyed object counts as empty and is replaced.
                    if (f.IsNotSerialized || (f.GetValue(target) as UnityEngine.Object) != null)
                    {
                        continue;
                    }
                    object value = Create(f.FieldType, f.Name, under);
                    // Create returns null for types it does not handle, such as game scripts,
                    // value types and lists, and when Shader.Find finds nothing; such fields keep
                    // their current value.
                    if (value != null)
                    {
                        f.SetValue(target, value);
                    }
                }
            }
            return target;
        }

        private static object Create(Type type, string name, GameObject under)
        {
            if (type == typeof(GameObject))
            {
                return Obj(name, under);
            }
            // This test has to come before the general component case, because every object
            // already has a Transform and cannot be given a second one.
            if (type == typeof(Transform) || type == typeof(RectTransform))
            {
                return Obj(name, under).transform;
            }
            if (typeof(Component).IsAssignableFrom(type) && type.Assembly == typeof(UnityEngine.Object).Assembly)
            {
                return Obj(name, under).AddComponent(type);
            }
            if (type == typeof(Material))
            {
                // A material with no shader, carrying the field's name so it can be told apart.
                return new Material((Shader)null) { name = name };
            }
            if (type == typeof(Texture) || type == typeof(Texture2D))
            {
                return new Texture2D(4, 4) { name = name };
            }
            if (type == typeof(Sprite) || type == typeof(AudioClip) || type == typeof(Mesh))
            {
                // These three asset types are built through their public parameterless
                // constructors.
                UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(type);
                asset.name = name;
                return asset;
            }
            if (type == typeof(Shader))
            {
                // Looks the shader up by the field's name, so a field named "Body" would receive
                // the shader named "Body".
                return Shader.Find(name);
            }
            return null;
        }
    }
}
