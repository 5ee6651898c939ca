// Stand-in for the Unity engine: colliders. 3D colliders answer a ray test against their box. Where two colliders'
// world boxes start or stop overlapping, one of them a trigger and one of them under a rigidbody that the other is not
// under, OnTriggerEnter and OnTriggerExit (OnTriggerEnter2D and OnTriggerExit2D for 2D boxes) go to both objects:
// the 3D ones after the frame's Starts, as a physics step, the 2D ones after LateUpdate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }

        protected virtual Bounds LocalBounds
        {
            get { return new Bounds(Vector3.zero, Vector3.one); }
        }

        // The collider's box, axis-aligned in world space.
        internal Bounds WorldBounds
        {
            get
            {
                Bounds local = LocalBounds;
                Vector3 scale = transform.lossyScale;
                Vector3 size = Vector3.Scale(local.size, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
                return new Bounds(transform.TransformPoint(local.center), size);
            }
        }

        // Hits the collider's box.
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            Bounds box = WorldBounds;
            float near = 0f, far = maxDistance;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float origin = ray.origin[i], direction = ray.direction[i];
                float min = box.min[i], max = box.max[i];
                if (Mathf.Abs(direction) < 1e-6f)
                {
                    if (origin < min || origin > max)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min - origin) / direction, t2 = (max - origin) / direction;
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                }
                if (t1 > near)
                {
                    near = t1;
                    axis = i;
                }
                far = Mathf.Min(far, t2);
                if (near > far)
                {
                    return false;
                }
            }
            Vector3 normal = Vector3.zero;
            if (axis >= 0)
            {
                normal[axis] = ray.direction[axis] > 0f ? -1f : 1f;
            }
            hitInfo.point = ray.GetPoint(near);
            hitInfo.normal = normal;
            hitInfo.distance = near;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        protected override Bounds LocalBounds
        {
            get { return new Bounds(center, size); }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;

        protected override Bounds LocalBounds
        {
            // Without a mesh this stub falls back to a unit box, unlike Unity, where a
            // MeshCollider with no sharedMesh has no shape and hits nothing.
            get { return sharedMesh != null ? sharedMesh.bounds : base.LocalBounds; }
        }
    }

    public class Rigidbody : Component
    {
    }

    public class Rigidbody2D : Component
    {
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        public Rigidbody2D attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody2D>(); }
        }

        internal virtual Rect WorldRect
        {
            get { return new Rect(transform.position.x, transform.position.y, 0f, 0f); }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Rect WorldRect
        {
            get
            {
                Vector3 center = transform.TransformPoint(offset);
                Vector3 scale = transform.lossyScale;
                float w = size.x * Mathf.Abs(scale.x), h = size.y * Mathf.Abs(scale.y);
                return new Rect(center.x - w / 2f, center.y - h / 2f, w, h);
            }
        }
    }

    // Raises the enter and exit messages on both objects where two colliders start or stop overlapping.
    internal class Triggers<T> where T : Component
    {
        private readonly HashSet<KeyValuePair<T, T>> touching = new HashSet<KeyValuePair<T, T>>();
        private readonly Func<T, T, bool> overlapping;
        private readonly string enterMessage;
        private readonly string exitMessage;

        internal Triggers(Func<T, T, bool> overlapping, string enterMessage, string exitMessage)
        {
            this.overlapping = overlapping;
            this.enterMessage = enterMessage;
            this.exitMessage = exitMessage;
        }

        internal void Reset()
        {
            touching.Clear();
        }

        /// <summary>
        /// Only enter and exit messages are raised, unlike Unity, which also sends OnTriggerStay
        /// (or OnTriggerStay2D) each physics step while a pair keeps overlapping.
        /// </summary>
        internal void Step()
        {
            T[] all = Object.FindObjectsOfType<T>();
            HashSet<KeyValuePair<T, T>> now = new HashSet<KeyValuePair<T, T>>();
            for (int i = 0; i < all.Length; i++)
            {
                for (int j = i + 1; j < all.Length; j++)
                {
                    if (overlapping(all[i], all[j]))
                    {
                        now.Add(new KeyValuePair<T, T>(all[i], all[j]));
                    }
                }
            }
            foreach (KeyValuePair<T, T> pair in now)
            {
                if (!touching.Contains(pair))
                {
                    Notify(pair, enterMessage);
                }
            }
            foreach (KeyValuePair<T, T> pair in touching)
            {
                if (!now.Contains(pair) && pair.Key && pair.Value)
                {
                    Notify(pair, exitMessage);
                }
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        private static void Notify(KeyValuePair<T, T> pair, string message)
        {
            Engine.SendMessage(pair.Key.gameObject, message, pair.Value, true, SendMessageOptions.DontRequireReceiver);
            Engine.SendMessage(pair.Value.gameObject, message, pair.Key, true, SendMessageOptions.DontRequireReceiver);
        }
    }

    internal static class Physics
    {
        internal static readonly Triggers<Collider> Triggers = new Triggers<Collider>(Overlapping, "OnTriggerEnter", "OnTriggerExit");

        private static bool Overlapping(Collider a, Collider b)
        {
            return a.enabled && b.enabled && (a.isTrigger || b.isTrigger) && a.WorldBounds.Intersects(b.WorldBounds) && a.attachedRigidbody != b.attachedRigidbody;
        }
    }

    internal static class Physics2D
    {
        internal static readonly Triggers<Collider2D> Triggers = new Triggers<Collider2D>(Overlapping, "OnTriggerEnter2D", "OnTriggerExit2D");

        private static bool Overlapping(Collider2D a, Collider2D b)
        {
            return a.enabled && b.enabled && (a.isTrigger || b.isTrigger) && a.attachedRigidbody != b.attachedRigidbody && a.WorldRect.Overlaps(b.WorldRect);
        }
    }
}
