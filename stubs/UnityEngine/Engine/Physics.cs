// Stand-in for UnityEngine's colliders, Rigidbody, Physics, RaycastHit and LayerMask (Unity engine): rays tested against collider bounds, no simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        private static readonly List<Collider> s_All = new List<Collider>();

        public Collider()
        {
            lock (s_All)
            {
                s_All.Add(this);
            }
        }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get { return gameObject != null ? gameObject.GetComponentInParent<Rigidbody>() : null; }
        }

        public Bounds bounds
        {
            get
            {
                Bounds local;
                if (!TryGetLocalBounds(out local) || transform == null)
                {
                    return new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero);
                }
                Vector3 min = local.min;
                Vector3 max = local.max;
                Bounds world = new Bounds(transform.TransformPoint(min), Vector3.zero);
                for (int i = 1; i < 8; i++)
                {
                    Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
                    world.Encapsulate(transform.TransformPoint(corner));
                }
                return world;
            }
        }

        internal virtual bool TryGetLocalBounds(out Bounds local)
        {
            local = new Bounds();
            return false;
        }

        internal static List<Collider> Live()
        {
            List<Collider> result = new List<Collider>();
            lock (s_All)
            {
                s_All.RemoveAll(c => c == null);
                result.AddRange(s_All);
            }
            return result;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool TryGetLocalBounds(out Bounds local)
        {
            local = new Bounds(center, size);
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        internal override bool TryGetLocalBounds(out Bounds local)
        {
            if (sharedMesh == null)
            {
                local = new Bounds();
                return false;
            }
            sharedMesh.RecalculateBounds();
            local = sharedMesh.bounds;
            return true;
        }
    }

    public class Rigidbody : Component
    {
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal Vector3 m_Point;
        internal Vector3 m_Normal;
        internal float m_Distance;

        public Collider collider { get { return m_Collider; } }
        public Vector3 point { get { return m_Point; } set { m_Point = value; } }
        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }
        public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool autoSyncTransforms { get; set; }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero)
            {
                return false;
            }
            bool found = false;
            foreach (Collider c in Collider.Live())
            {
                if (!c.enabled || c.isTrigger || c.gameObject == null || !c.gameObject.activeInHierarchy)
                {
                    continue;
                }
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                Bounds local;
                if (!c.TryGetLocalBounds(out local))
                {
                    continue;
                }
                float distance;
                Vector3 normal;
                if (IntersectBounds(c.bounds, origin, dir, out distance, out normal) && distance <= maxDistance && (!found || distance < hitInfo.m_Distance))
                {
                    found = true;
                    hitInfo.m_Collider = c;
                    hitInfo.m_Distance = distance;
                    hitInfo.m_Point = origin + dir * distance;
                    hitInfo.m_Normal = normal;
                }
            }
            return found;
        }

        private static bool IntersectBounds(Bounds b, Vector3 origin, Vector3 dir, out float distance, out Vector3 normal)
        {
            float tMin = 0f;
            float tMax = float.PositiveInfinity;
            int axisHit = -1;
            float sign = 0f;
            Vector3 min = b.min;
            Vector3 max = b.max;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = origin[axis];
                float d = dir[axis];
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < min[axis] || o > max[axis])
                    {
                        distance = 0f;
                        normal = Vector3.zero;
                        return false;
                    }
                    continue;
                }
                float t1 = (min[axis] - o) / d;
                float t2 = (max[axis] - o) / d;
                float near = Math.Min(t1, t2);
                float far = Math.Max(t1, t2);
                if (near > tMin)
                {
                    tMin = near;
                    axisHit = axis;
                    sign = d > 0f ? -1f : 1f;
                }
                tMax = Math.Min(tMax, far);
                if (tMin > tMax)
                {
                    distance = 0f;
                    normal = Vector3.zero;
                    return false;
                }
            }
            distance = tMin;
            normal = Vector3.zero;
            if (axisHit >= 0)
            {
                normal[axisHit] = sign;
            }
            return true;
        }
    }

    [Serializable]
    public struct LayerMask
    {
        private static readonly string[] s_Names = BuildNames();

        [SerializeField] private int m_Mask;

        private static string[] BuildNames()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            names[10] = "Terrain";
            names[11] = "RaycastHelper";
            names[12] = "ChallengeMap";
            return names;
        }

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask = new LayerMask();
            mask.m_Mask = intVal;
            return mask;
        }

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++)
            {
                if (s_Names[i] != null && s_Names[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames ?? new string[0])
            {
                int layer = NameToLayer(name);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
