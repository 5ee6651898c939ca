// Stand-in for the Unity engine: colliders. 3D colliders only answer a ray test against their box; 2D box
// colliders raise OnTriggerEnter2D and OnTriggerExit2D where their world boxes start or stop overlapping.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;

        protected virtual Bounds LocalBounds
        {
            get { return new Bounds(Vector3.zero, Vector3.one); }
        }

        // Hits the collider's box, axis-aligned in world space.
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            Vector3 scale = transform.lossyScale;
            Vector3 center = transform.TransformPoint(LocalBounds.center);
            Vector3 half = Vector3.Scale(LocalBounds.extents, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
            float near = 0f, far = maxDistance;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float origin = ray.origin[i], direction = ray.direction[i];
                float min = center[i] - half[i], max = center[i] + half[i];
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
            get { return sharedMesh != null ? sharedMesh.bounds : base.LocalBounds; }
        }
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

    internal static class Physics2D
    {
        private static readonly HashSet<KeyValuePair<Collider2D, Collider2D>> touching = new HashSet<KeyValuePair<Collider2D, Collider2D>>();

        internal static void Reset()
        {
            touching.Clear();
        }

        internal static void Step()
        {
            Collider2D[] all = Object.FindObjectsOfType<Collider2D>();
            HashSet<KeyValuePair<Collider2D, Collider2D>> now = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
            for (int i = 0; i < all.Length; i++)
            {
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    if (!a.enabled || !b.enabled || !(a.isTrigger || b.isTrigger))
                    {
                        continue;
                    }
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra == null && rb == null) || ra == rb)
                    {
                        continue;
                    }
                    if (a.WorldRect.Overlaps(b.WorldRect))
                    {
                        now.Add(new KeyValuePair<Collider2D, Collider2D>(a, b));
                    }
                }
            }
            foreach (KeyValuePair<Collider2D, Collider2D> pair in now)
            {
                if (!touching.Contains(pair))
                {
                    Notify(pair, "OnTriggerEnter2D");
                }
            }
            foreach (KeyValuePair<Collider2D, Collider2D> pair in touching)
            {
                if (!now.Contains(pair) && pair.Key && pair.Value)
                {
                    Notify(pair, "OnTriggerExit2D");
                }
            }
            touching.Clear();
            touching.UnionWith(now);
        }

        private static void Notify(KeyValuePair<Collider2D, Collider2D> pair, string message)
        {
            Engine.SendMessage(pair.Key.gameObject, message, pair.Value, true, SendMessageOptions.DontRequireReceiver);
            Engine.SendMessage(pair.Value.gameObject, message, pair.Key, true, SendMessageOptions.DontRequireReceiver);
        }
    }
}
