// Stand-in for the game engine: colliders, rigidbodies and physics queries. There is no physics
// engine here. A collider is its axis-aligned world bounds, taken from its transform and size;
// OverlapSphere and Raycast test those bounds, and Physics.Step sends the trigger messages when
// the bounds of a trigger meet another collider. Nothing moves, falls or collides.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        /// <summary>The world-space box around the collider.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        /// <summary>The world box around a box given in the transform's local space.</summary>
        protected Bounds LocalBoxToWorld(Vector3 center, Vector3 size)
        {
            Vector3 h = size * 0.5f;
            Vector3 min = Vector3.zero, max = Vector3.zero;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
                min = i == 0 ? corner : Vector3.Min(min, corner);
                max = i == 0 ? corner : Vector3.Max(max, corner);
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        public override Bounds bounds { get { return LocalBoxToWorld(center, size); } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r));
            }
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;
        /// <summary>The axis of the capsule: 0 x, 1 y, 2 z.</summary>
        public int direction = 1;
        public override Bounds bounds
        {
            get
            {
                float d = 2f * radius, l = Mathf.Max(height, d);
                Vector3 size = direction == 0 ? new Vector3(l, d, d) : direction == 2 ? new Vector3(d, d, l) : new Vector3(d, l, d);
                return LocalBoxToWorld(center, size);
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public override Bounds bounds
        {
            get
            {
                if (sharedMesh == null) return base.bounds;
                return LocalBoxToWorld(sharedMesh.bounds.center, sharedMesh.bounds.size);
            }
        }
    }

    /// <summary>Marks an object as a moving body for the trigger messages; nothing is simulated.</summary>
    public class Rigidbody : Component { }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        /// <summary>
        /// In this stub this is always the collider's own transform; in Unity it is the transform
        /// of the Rigidbody the collider is attached to, if there is one.
        /// </summary>
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        static IEnumerable<Collider> Active(int layerMask)
        {
            return EngineLoop.Live<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0);
        }

        static float Axis(Vector3 v, int a) { return a == 0 ? v.x : a == 1 ? v.y : v.z; }

        public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, AllLayers); }

        /// <summary>The enabled colliders of active objects whose bounds meet the sphere.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in Active(layerMask))
            {
                Bounds b = c.bounds;
                Vector3 min = b.min, max = b.max;
                float dx = Mathf.Max(Mathf.Max(min.x - position.x, 0f), position.x - max.x);
                float dy = Mathf.Max(Mathf.Max(min.y - position.y, 0f), position.y - max.y);
                float dz = Mathf.Max(Mathf.Max(min.z - position.z, 0f), position.z - max.z);
                if (dx * dx + dy * dy + dz * dz <= radius * radius) found.Add(c);
            }
            return found.ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray.origin, ray.direction, out hitInfo, distance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask); }

        /// <summary>
        /// The nearest collider whose bounds the ray enters within distance. As in the engine, a
        /// collider that the ray starts inside is not hit.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            bool hit = false;
            foreach (Collider c in Active(layerMask))
            {
                Bounds b = c.bounds;
                Vector3 min = b.min, max = b.max;
                float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
                int axis = 0;
                bool miss = false;
                for (int a = 0; a < 3 && !miss; a++)
                {
                    float o = Axis(origin, a), d = Axis(dir, a), lo = Axis(min, a), hi = Axis(max, a);
                    if (d == 0f)
                    {
                        if (o < lo || o > hi) miss = true;
                        continue;
                    }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                    if (t1 > tNear) { tNear = t1; axis = a; }
                    if (t2 < tFar) tFar = t2;
                    if (tNear > tFar) miss = true;
                }
                if (miss || tNear < 0f || tNear > distance || (hit && tNear >= hitInfo.distance)) continue;
                float side = Axis(dir, axis) > 0f ? -1f : 1f;
                Vector3 normal = axis == 0 ? new Vector3(side, 0f, 0f) : axis == 1 ? new Vector3(0f, side, 0f) : new Vector3(0f, 0f, side);
                hitInfo = new RaycastHit { point = origin + dir * tNear, normal = normal, distance = tNear, collider = c };
                hit = true;
            }
            return hit;
        }

        /// <summary>Compares collider pairs by identity, in either order.</summary>
        class PairComparer : IEqualityComparer<KeyValuePair<Collider, Collider>>
        {
            public bool Equals(KeyValuePair<Collider, Collider> p, KeyValuePair<Collider, Collider> q)
            {
                return (ReferenceEquals(p.Key, q.Key) && ReferenceEquals(p.Value, q.Value))
                    || (ReferenceEquals(p.Key, q.Value) && ReferenceEquals(p.Value, q.Key));
            }
            public int GetHashCode(KeyValuePair<Collider, Collider> p)
            {
                return RuntimeHelpers.GetHashCode(p.Key) ^ RuntimeHelpers.GetHashCode(p.Value);
            }
        }

        static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>(new PairComparer());

        static bool Meet(Bounds a, Bounds b)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;
        }

        static void SendBoth(KeyValuePair<Collider, Collider> p, string message)
        {
            if (p.Key != null && p.Value != null) EngineLoop.Send(p.Key.gameObject, message, p.Value);
            if (p.Key != null && p.Value != null) EngineLoop.Send(p.Value.gameObject, message, p.Key);
        }

        /// <summary>
        /// Called by the loop once a frame. A trigger collider whose bounds meet another collider,
        /// where one of the two objects has a Rigidbody, sends OnTriggerEnter to both objects once,
        /// OnTriggerStay every frame while they meet, and OnTriggerExit when they part.
        /// </summary>
        internal static void Step()
        {
            List<Collider> all = Active(AllLayers).ToList();
            Dictionary<Collider, Bounds> bounds = new Dictionary<Collider, Bounds>(ReferenceEqualityComparer.Instance);
            List<Collider> withBody = new List<Collider>();
            foreach (Collider c in all)
            {
                bounds[c] = c.bounds;
                if (c.GetComponent<Rigidbody>() != null) withBody.Add(c);
            }
            HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>(new PairComparer());
            foreach (Collider t in all)
            {
                if (!t.isTrigger) continue;
                foreach (Collider c in withBody.Contains(t) ? all : withBody)
                {
                    if (ReferenceEquals(c, t) || ReferenceEquals(c.gameObject, t.gameObject)) continue;
                    if (Meet(bounds[t], bounds[c])) now.Add(new KeyValuePair<Collider, Collider>(t, c));
                }
            }
            HashSet<KeyValuePair<Collider, Collider>> before = touching;
            touching = now;
            foreach (var p in now)
                if (!before.Contains(p)) SendBoth(p, "OnTriggerEnter");
            foreach (var p in now) SendBoth(p, "OnTriggerStay");
            foreach (var p in before)
                if (!now.Contains(p) && bounds.ContainsKey(p.Key) && bounds.ContainsKey(p.Value)) SendBoth(p, "OnTriggerExit");
        }
    }
}
