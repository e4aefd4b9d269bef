// Stand-in for UnityEngine's Physics queries: rays and sphere casts against enabled box and sphere colliders.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = ~0)
        {
            var l = cast(ray.origin, ray.direction, 0f, maxDistance, layerMask);
            int n = System.Math.Min(l.Count, results.Length);
            l.CopyTo(0, results, 0, n);
            return n;
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = ~0) => cast(origin, direction, radius, maxDistance, layerMask).ToArray();

        /// <summary>
        /// Empty in this stub because every cast reads the transforms directly, whereas Unity uses
        /// this call to push transform changes into the physics scene.
        /// </summary>
        public static void SyncTransforms()
        {
        }

        // Sweeps a sphere of radius r (0 = ray). As Unity: a ray starting inside a collider misses it; a sphere overlapping
        // a collider at the start hits it with distance 0, point zero and normal -direction.
        static List<RaycastHit> cast(Vector3 o, Vector3 dir, float r, float max, int mask)
        {
            var hits = new List<RaycastHit>();
            Vector3 d = dir.normalized;
            if (d == Vector3.zero) return hits;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy || (mask & 1 << c.gameObject.layer) == 0) continue;
                Transform t = c.transform;
                Vector3 s = t.lossyScale, p = t.position, n = -d;
                Quaternion q = t.rotation;
                float dist = -1f, over = -1f;
                if (c is SphereCollider sc)
                {
                    Vector3 oc = o - p - q * Vector3.Scale(sc.center, s);
                    float R = sc.radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))) + r, b = Vector3.Dot(oc, d), k = oc.sqrMagnitude - R * R;
                    over = k;
                    if (k >= 0f && b < 0f && b * b >= k)
                    {
                        dist = -b - Mathf.Sqrt(b * b - k);
                        n = (oc + d * dist).normalized;
                    }
                }
                else if (c is BoxCollider bc)
                {
                    Quaternion iq = Quaternion.Inverse(q);
                    Vector3 lo = iq * (o - p) - Vector3.Scale(bc.center, s), ld = iq * d, e = default;
                    float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity, ex = 0f;
                    int ax = 0;
                    for (int i = 0; i < 3; i++)
                    {
                        float h = Mathf.Abs(bc.size[i] * s[i]) / 2f, v = lo[i], a = Mathf.Max(Mathf.Abs(v) - h, 0f);
                        ex += a * a;
                        h += r;
                        if (Mathf.Abs(ld[i]) < 1E-09f)
                        {
                            if (Mathf.Abs(v) > h) tmax = -1f;
                            continue;
                        }
                        float t1 = (-h - v) / ld[i], t2 = (h - v) / ld[i];
                        if (Mathf.Min(t1, t2) > tmin)
                        {
                            tmin = Mathf.Min(t1, t2);
                            ax = i;
                        }
                        tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
                    }
                    over = ex - r * r;
                    if (tmin >= 0f && tmin <= tmax)
                    {
                        dist = tmin;
                        e[ax] = ld[ax] > 0f ? -1f : 1f;
                        n = q * e;
                    }
                }
                if (r > 0f && over < 0f) hits.Add(new RaycastHit { collider = c, normal = -d });
                else if (dist >= 0f && dist <= max) hits.Add(new RaycastHit { collider = c, distance = dist, normal = n, point = o + d * dist - n * r });
            }
            return hits;
        }
    }
}
