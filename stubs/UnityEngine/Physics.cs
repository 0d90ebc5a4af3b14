// Stands in for Unity's physics, kept plain: moving bodies, box colliders, raycasts and trigger enters; no collision response.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotation = 112 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;
    }

    public abstract class Collider : Component
    {
        public bool isTrigger, enabled = true;
        public abstract Bounds bounds { get; }
        internal bool On => enabled && !destroyed && go.Live;
    }

    public class BoxCollider : Collider
    {
        Vector3 c, s = Vector3.one;
        [NonSerialized] int v = -1;
        [NonSerialized] Bounds b;
        public Vector3 center { get => c; set { c = value; EngineLoop.transformVersion++; } }
        public Vector3 size { get => s; set { s = value; EngineLoop.transformVersion++; } }

        /// <summary>World AABB of the transformed box (cached until any transform changes).</summary>
        public override Bounds bounds
        {
            get
            {
                if (v == EngineLoop.transformVersion) return b;
                var e = s / 2;
                Vector3 mn = transform.TransformPoint(c - e), mx = mn;
                for (int i = 1; i < 8; i++)
                {
                    var p = transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z));
                    mn = Vector3.Min(mn, p);
                    mx = Vector3.Max(mx, p);
                }
                v = EngineLoop.transformVersion;
                return b = new Bounds((mn + mx) / 2, mx - mn);
            }
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static HashSet<long> pairs = new HashSet<long>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default;
            foreach (var h in RaycastAll(ray, maxDistance))
                if (hitInfo.collider is null || h.distance < hitInfo.distance) hitInfo = h;
            return hitInfo.collider is not null;
        }

        /// <summary>Enabled colliders (triggers too) of live objects; one whose bounds hold the origin is not hit.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity)
        {
            var l = new List<RaycastHit>();
            foreach (var c in EngineLoop.Each<Collider>())
            {
                var b = c.bounds;
                if (c.enabled && !b.Contains(ray.origin) && b.IntersectRay(ray, out var d) && d <= maxDistance)
                    l.Add(new RaycastHit { collider = c, point = ray.GetPoint(d), distance = d });
            }
            return l.ToArray();
        }

        /// <summary>One fixed step: gravity, motion with frozen axes held, then trigger enters.</summary>
        internal static void Step(float dt)
        {
            var cols = new List<Collider>(EngineLoop.Each<Collider>());
            var bodies = new List<Rigidbody>(EngineLoop.Each<Rigidbody>());
            foreach (var r in bodies)
            {
                if (r.useGravity) r.velocity += gravity * dt;
                if ((r.constraints & RigidbodyConstraints.FreezePositionX) != 0) r.velocity.x = 0;
                if ((r.constraints & RigidbodyConstraints.FreezePositionY) != 0) r.velocity.y = 0;
                if ((r.constraints & RigidbodyConstraints.FreezePositionZ) != 0) r.velocity.z = 0;
                if (r.velocity.sqrMagnitude > 0) r.transform.position += r.velocity * dt;
            }
            var now = new HashSet<long>();
            foreach (var r in bodies)
                foreach (var a in r.go.comps.ToArray())
                    if (a is Collider ca)
                        foreach (var cb in cols)
                        {
                            // Only enters are raised, and a pair already overlapping last step is
                            // skipped. This stub never sends OnTriggerStay or OnTriggerExit,
                            // unlike Unity, which sends them while a pair overlaps and when it
                            // parts.
                            if (cb.go == ca.go || !(ca.isTrigger || cb.isTrigger) || !ca.On || !cb.On || !ca.bounds.Intersects(cb.bounds)) continue;
                            long key = ca.id < cb.id ? (long)ca.id << 32 | (uint)cb.id : (long)cb.id << 32 | (uint)ca.id;
                            if (now.Add(key) && !pairs.Contains(key))
                            {
                                ca.go.SendMessage("OnTriggerEnter", cb);
                                cb.go.SendMessage("OnTriggerEnter", ca);
                            }
                        }
            pairs = now;
        }
    }
}
