// Stand-in for the Unity engine, which is not rebuilt: 3D colliders and overlap/ray queries by plain geometry (no rotation)
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Every collider here is a unit box.
    public class Collider : Component
    {
        internal Vector3 HalfExtents { get { var s = transform.lossyScale; return new Vector3(Math.Abs(s.x) / 2, Math.Abs(s.y) / 2, Math.Abs(s.z) / 2); } }
    }

    public class BoxCollider : Collider { }

    /// <summary>
    /// Only collider is set; Unity's RaycastHit also carries point, normal and distance, which this
    /// stub lacks.
    /// </summary>
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        /// <summary>
        /// Unity also skips disabled colliders; this Collider has no enabled flag, so only the
        /// object's active state filters here.
        /// </summary>
        static IEnumerable<Collider> Active()
        {
            foreach (var g in EngineLoop.objects.ToArray())
                if (g.activeInHierarchy)
                    foreach (var c in g.components)
                        if (c is Collider col) yield return col;
        }

        static float[] A(Vector3 v) => new[] { v.x, v.y, v.z };

        static float BoxDist2(Vector3 p, Vector3 c, Vector3 h)
        {
            float[] pa = A(p), ca = A(c), ha = A(h);
            float d2 = 0;
            for (int i = 0; i < 3; i++)
            {
                float d = Math.Max(Math.Abs(pa[i] - ca[i]) - ha[i], 0);
                d2 += d * d;
            }
            return d2;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            var list = new List<Collider>();
            foreach (var c in Active())
                if (BoxDist2(position, c.transform.position, c.HalfExtents) <= radius * radius) list.Add(c);
            return list.ToArray();
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents)
        {
            var list = new List<Collider>();
            foreach (var c in Active())
            {
                float[] a = A(center), h = A(halfExtents), b = A(c.transform.position), k = A(c.HalfExtents);
                bool hit = true;
                for (int i = 0; i < 3; i++) hit &= Math.Abs(a[i] - b[i]) < h[i] + k[i];
                if (hit) list.Add(c);
            }
            return list.ToArray();
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            var list = new List<RaycastHit>();
            float len = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y + direction.z * direction.z);
            if (len == 0) return list.ToArray();
            float[] o = A(origin), d = { direction.x / len, direction.y / len, direction.z / len };
            foreach (var c in Active())
            {
                // slab test; a ray starting inside the collider does not hit it (as in Unity)
                float[] ce = A(c.transform.position), h = A(c.HalfExtents);
                float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
                for (int i = 0; i < 3; i++)
                {
                    float lo = ce[i] - h[i] - o[i], hi = ce[i] + h[i] - o[i];
                    if (d[i] == 0) { if (lo > 0 || hi < 0) { tMin = float.PositiveInfinity; break; } continue; }
                    float t1 = lo / d[i], t2 = hi / d[i];
                    tMin = Math.Max(tMin, Math.Min(t1, t2));
                    tMax = Math.Min(tMax, Math.Max(t1, t2));
                }
                if (tMin <= tMax && tMin >= 0 && tMin <= maxDistance) list.Add(new RaycastHit { collider = c });
            }
            return list.ToArray();
        }
    }
}
