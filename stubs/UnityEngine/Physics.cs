// Stand-in for the Unity engine, which is not rebuilt: 3D colliders and overlap/ray queries by plain geometry (no rotation)
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        internal virtual bool Box => false;
        internal virtual Vector3 LocalCenter => default;
        internal Vector3 WorldCenter => Transform.Add(transform.position, Transform.Mul(transform.lossyScale, LocalCenter));
        internal Vector3 Scale { get { var s = transform.lossyScale; return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)); } }
        internal virtual Vector3 HalfExtents => default;
        internal virtual float Radius => 0f;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1, 1, 1);
        internal override bool Box => true;
        internal override Vector3 LocalCenter => center;
        internal override Vector3 HalfExtents { get { var s = Transform.Mul(Scale, size); return new Vector3(s.x / 2, s.y / 2, s.z / 2); } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Vector3 LocalCenter => center;
        internal override float Radius { get { var s = Scale; return radius * Math.Max(s.x, Math.Max(s.y, s.z)); } }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        static IEnumerable<Collider> Active()
        {
            foreach (var g in EngineLoop.objects.ToArray())
                if (g.activeInHierarchy)
                    foreach (var c in g.components)
                        if (c is Collider col && col.enabled) yield return col;
        }

        static float[] A(Vector3 v) => new[] { v.x, v.y, v.z };

        // squared distance from point p to the box (c, h)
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
            {
                float d2 = c.Box ? BoxDist2(position, c.WorldCenter, c.HalfExtents) : BoxDist2(position, c.WorldCenter, default);
                float r = radius + (c.Box ? 0 : c.Radius);
                if (d2 <= r * r) list.Add(c);
            }
            return list.ToArray();
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents)
        {
            var list = new List<Collider>();
            foreach (var c in Active())
            {
                bool hit;
                if (c.Box)
                {
                    float[] a = A(center), h = A(halfExtents), b = A(c.WorldCenter), k = A(c.HalfExtents);
                    hit = true;
                    for (int i = 0; i < 3; i++) hit &= Math.Abs(a[i] - b[i]) < h[i] + k[i];
                }
                else hit = BoxDist2(c.WorldCenter, center, halfExtents) <= c.Radius * c.Radius;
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
                float[] ce = A(c.WorldCenter);
                float t;
                if (c.Box)
                {
                    // slab test; a ray starting inside the collider does not hit it (as in Unity)
                    float[] h = A(c.HalfExtents);
                    float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
                    for (int i = 0; i < 3; i++)
                    {
                        float lo = ce[i] - h[i] - o[i], hi = ce[i] + h[i] - o[i];
                        if (d[i] == 0) { if (lo > 0 || hi < 0) { tMin = float.PositiveInfinity; break; } continue; }
                        float t1 = lo / d[i], t2 = hi / d[i];
                        tMin = Math.Max(tMin, Math.Min(t1, t2));
                        tMax = Math.Min(tMax, Math.Max(t1, t2));
                    }
                    if (tMin > tMax || tMin < 0) continue;
                    t = tMin;
                }
                else
                {
                    float[] m = { o[0] - ce[0], o[1] - ce[1], o[2] - ce[2] };
                    float b = m[0] * d[0] + m[1] * d[1] + m[2] * d[2];
                    float cc = m[0] * m[0] + m[1] * m[1] + m[2] * m[2] - c.Radius * c.Radius;
                    float disc = b * b - cc;
                    if (cc < 0 || disc < 0) continue;
                    t = -b - (float)Math.Sqrt(disc);
                    if (t < 0) continue;
                }
                if (t <= maxDistance) list.Add(new RaycastHit { collider = c, distance = t });
            }
            return list.ToArray();
        }
    }
}
