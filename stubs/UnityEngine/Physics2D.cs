// Part of the stand-in for the Unity engine: 2D physics queries (overlap, ray, line and shape casts
// against the colliders of active objects, filtered by layer mask, triggers included) and the fixed step
// (bodies move by their velocity and gravity, are pushed out of solid colliders, trigger messages go out).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // A world-space shape: a box of half size `extents` rounded by `radius` (a box, a circle or a point),
    // or the segment a-b.
    internal struct Shape2D
    {
        public bool isSegment;
        public Vector2 center;
        public Vector2 extents;
        public float radius;
        public Vector2 a;
        public Vector2 b;

        public static Shape2D Box(Vector2 center, Vector2 extents, float radius)
        {
            return new Shape2D { center = center, extents = extents, radius = radius };
        }

        public static Shape2D Segment(Vector2 a, Vector2 b)
        {
            return new Shape2D { isSegment = true, a = a, b = b };
        }

        public Shape2D Moved(Vector2 by)
        {
            return new Shape2D { isSegment = isSegment, center = center + by, extents = extents, radius = radius, a = a + by, b = b + by };
        }
    }

    public static class Physics2D
    {
        private const int DefaultRaycastLayers = ~(1 << 2);
        private const float Eps = 1e-4f;
        private static readonly Vector2 defaultGravity = new Vector2(0f, -9.81f);
        private static Dictionary<long, Collider2D[]> triggerPairs = new Dictionary<long, Collider2D[]>();

        public static Vector2 gravity { get; set; } = defaultGravity;

        #region Queries
        public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
        {
            return OverlapAreaAll(pointA, pointB, layerMask).FirstOrDefault();
        }

        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
        {
            Vector2 min = Vector2.Min(pointA, pointB), max = Vector2.Max(pointA, pointB);
            return Overlap(Shape2D.Box((min + max) * 0.5f, (max - min) * 0.5f, 0f), layerMask);
        }

        public static int OverlapAreaNonAlloc(Vector2 pointA, Vector2 pointB, Collider2D[] results, int layerMask = DefaultRaycastLayers)
        {
            return Fill(OverlapAreaAll(pointA, pointB, layerMask), results);
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            return OverlapCircleAll(point, radius, layerMask).FirstOrDefault();
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            return Overlap(Shape2D.Box(point, Vector2.zero, radius), layerMask);
        }

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            return Overlap(Shape2D.Box(point, Vector2.zero, 0f), layerMask);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, distance, Vector2.zero, 0f, layerMask).FirstOrDefault();
        }

        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Fill(Cast(origin, direction, distance, Vector2.zero, 0f, layerMask), results);
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(start, end - start, (end - start).magnitude, layerMask);
        }

        // The box does not turn: `angle` is ignored.
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector2 extents = new Vector2(Mathf.Abs(size.x), Mathf.Abs(size.y)) * 0.5f;
            return Cast(origin, direction, distance, extents, 0f, layerMask).FirstOrDefault();
        }

        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, direction, distance, Vector2.zero, radius, layerMask);
        }
        #endregion

        #region Simulation
        internal static void Step(float dt)
        {
            List<Collider2D> colliders = Colliders(-1);
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (body == null || body.sleeping)
                {
                    continue;
                }
                Vector2 velocity = body.velocity;
                if (!body.isKinematic)
                {
                    velocity += gravity * (body.gravityScale * dt);
                    body.velocity = velocity;
                }
                body.position = body.position + velocity * dt;
                if (!body.isKinematic)
                {
                    Resolve(body, colliders);
                }
            }
            UpdateTriggers(colliders);
        }

        internal static void Clear()
        {
            triggerPairs.Clear();
            gravity = defaultGravity;
            Physics.gravity = new Vector3(0f, -9.81f, 0f);
        }

        // Pushes the body out of the solid colliders of other bodies and of static objects.
        private static void Resolve(Rigidbody2D body, List<Collider2D> colliders)
        {
            Vector2 velocity = body.velocity;
            List<Shape2D> mine = new List<Shape2D>(), other = new List<Shape2D>();
            foreach (Collider2D own in colliders.Where(c => !c.isTrigger && ReferenceEquals(c.attachedRigidbody, body)))
            {
                mine.Clear();
                own.GetShapes(mine);
                foreach (Collider2D obstacle in colliders.Where(c => !c.isTrigger && !ReferenceEquals(c.attachedRigidbody, body)))
                {
                    other.Clear();
                    obstacle.GetShapes(other);
                    for (int i = 0; i < mine.Count; i++)
                    {
                        for (int j = 0; j < other.Count; j++)
                        {
                            Vector2 push;
                            if (!Penetration(mine[i], other[j], out push))
                            {
                                continue;
                            }
                            body.position = body.position + push;
                            for (int k = 0; k < mine.Count; k++)
                            {
                                mine[k] = mine[k].Moved(push);
                            }
                            if (velocity.x * push.x < 0f)
                            {
                                velocity.x = 0f;
                            }
                            if (velocity.y * push.y < 0f)
                            {
                                velocity.y = 0f;
                            }
                        }
                    }
                }
            }
            body.velocity = velocity;
        }

        // The move along one axis that takes shape s out of shape t, if they overlap deeper than Eps.
        private static bool Penetration(Shape2D s, Shape2D t, out Vector2 push)
        {
            push = Vector2.zero;
            if (s.isSegment && t.isSegment || !Overlaps(s, t))
            {
                return false;
            }
            if (s.isSegment)
            {
                bool found = Penetration(t, s, out push);
                push = -push;
                return found;
            }
            if (t.isSegment)
            {
                Vector2 along = t.b - t.a;
                Vector2 n = new Vector2(-along.y, along.x).normalized;
                float side = Vector2.Dot(s.center - t.a, n);
                if (side < 0f || side == 0f && n.y < 0f)
                {
                    n = -n;
                }
                float depth = Vector2.Dot(t.a - s.center, n) + s.extents.x * Mathf.Abs(n.x) + s.extents.y * Mathf.Abs(n.y) + s.radius;
                if (depth <= Eps)
                {
                    return false;
                }
                push = Mathf.Abs(n.y) >= Mathf.Abs(n.x) ? new Vector2(0f, depth / n.y) : new Vector2(depth / n.x, 0f);
                return true;
            }
            Vector2 d = s.center - t.center;
            float ox = s.extents.x + s.radius + t.extents.x + t.radius - Mathf.Abs(d.x);
            float oy = s.extents.y + s.radius + t.extents.y + t.radius - Mathf.Abs(d.y);
            if (ox <= Eps || oy <= Eps || s.radius + t.radius > 0f && BoxDistance(s, t) > s.radius + t.radius - Eps)
            {
                return false;
            }
            push = ox < oy ? new Vector2(Mathf.Sign(d.x) * ox, 0f) : new Vector2(0f, Mathf.Sign(d.y) * oy);
            return true;
        }

        // Trigger pairs need a trigger on one side and a Rigidbody2D on at least one side (not the same one).
        private static void UpdateTriggers(List<Collider2D> colliders)
        {
            List<Shape2D>[] shapes = new List<Shape2D>[colliders.Count];
            Rigidbody2D[] bodies = new Rigidbody2D[colliders.Count];
            for (int i = 0; i < colliders.Count; i++)
            {
                shapes[i] = new List<Shape2D>();
                colliders[i].GetShapes(shapes[i]);
                bodies[i] = colliders[i].attachedRigidbody;
            }
            Dictionary<long, Collider2D[]> now = new Dictionary<long, Collider2D[]>();
            List<Collider2D[]> entered = new List<Collider2D[]>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if (!colliders[i].isTrigger && !colliders[j].isTrigger || bodies[i] == null && bodies[j] == null
                        || ReferenceEquals(bodies[i], bodies[j]) || !shapes[i].Any(a => shapes[j].Any(b => Overlaps(a, b))))
                    {
                        continue;
                    }
                    Collider2D[] pair = { colliders[i], colliders[j] };
                    long key = Key(pair[0], pair[1]);
                    now[key] = pair;
                    if (!triggerPairs.ContainsKey(key))
                    {
                        entered.Add(pair);
                    }
                }
            }
            List<Collider2D[]> exited = triggerPairs.Where(p => !now.ContainsKey(p.Key)).Select(p => p.Value).ToList();
            triggerPairs = now;
            foreach (Collider2D[] pair in exited)
            {
                if (pair[0] != null && pair[1] != null)
                {
                    Send(pair[0], "OnTriggerExit2D", pair[1]);
                    Send(pair[1], "OnTriggerExit2D", pair[0]);
                }
            }
            foreach (Collider2D[] pair in entered)
            {
                Send(pair[0], "OnTriggerEnter2D", pair[1]);
                Send(pair[1], "OnTriggerEnter2D", pair[0]);
            }
        }

        private static long Key(Collider2D x, Collider2D y)
        {
            long a = x.PhysicsId, b = y.PhysicsId;
            return a < b ? (a << 32) | b : (b << 32) | a;
        }

        private static void Send(Collider2D to, string message, Collider2D other)
        {
            if (to != null && to.gameObject.activeInHierarchy)
            {
                to.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            }
        }
        #endregion

        #region Geometry
        // Enabled colliders of active objects on the layers of the mask, in creation order.
        private static List<Collider2D> Colliders(int layerMask)
        {
            return Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0).ToList();
        }

        private static Collider2D[] Overlap(Shape2D query, int layerMask)
        {
            List<Shape2D> shapes = new List<Shape2D>();
            List<Collider2D> found = new List<Collider2D>();
            foreach (Collider2D collider in Colliders(layerMask))
            {
                shapes.Clear();
                collider.GetShapes(shapes);
                if (shapes.Any(s => Overlaps(query, s)))
                {
                    found.Add(collider);
                }
            }
            return found.OrderBy(c => c.transform.position.z).ToArray();
        }

        // Sweeps a box of half size `extents` rounded by `radius` (a point for a ray) from origin along direction.
        private static RaycastHit2D[] Cast(Vector2 origin, Vector2 direction, float distance, Vector2 extents, float radius, int layerMask)
        {
            Vector2 d = direction.normalized;
            Shape2D start = Shape2D.Box(origin, extents, radius);
            List<Shape2D> shapes = new List<Shape2D>();
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D collider in Colliders(layerMask))
            {
                shapes.Clear();
                collider.GetShapes(shapes);
                float best = float.PositiveInfinity;
                Vector2 normal = Vector2.zero, point = Vector2.zero;
                foreach (Shape2D s in shapes)
                {
                    float t;
                    Vector2 n;
                    if (Overlaps(start, s))
                    {
                        t = 0f;
                        n = -d;
                    }
                    else if (!SweepHit(origin, d, extents, radius, s, out t, out n))
                    {
                        continue;
                    }
                    if (t < best)
                    {
                        best = t;
                        normal = n;
                        point = ClosestPoint(s, origin + d * t);
                    }
                }
                if (best <= distance)
                {
                    float fraction = float.IsInfinity(distance) ? 0f : distance > 0f ? best / distance : 0f;
                    hits.Add(new RaycastHit2D(collider, point, normal, best, fraction));
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        // Ray from origin along d against the Minkowski sum of the moving shape and s.
        private static bool SweepHit(Vector2 origin, Vector2 d, Vector2 extents, float radius, Shape2D s, out float t, out Vector2 n)
        {
            t = float.PositiveInfinity;
            n = Vector2.zero;
            if (!s.isSegment)
            {
                RayRoundedBox(origin, d, s.center, s.extents + extents, s.radius + radius, ref t, ref n);
                return !float.IsPositiveInfinity(t);
            }
            if (extents == Vector2.zero && radius == 0f)
            {
                RaySegment(origin, d, s.a, s.b, ref t, ref n);
                return !float.IsPositiveInfinity(t);
            }
            RayRoundedBox(origin, d, s.a, extents, radius, ref t, ref n);
            RayRoundedBox(origin, d, s.b, extents, radius, ref t, ref n);
            Vector2 along = s.b - s.a;
            Vector2 side = new Vector2(-along.y, along.x).normalized * radius;
            for (int corner = 0; corner < 4; corner++)
            {
                Vector2 k = new Vector2(corner % 2 == 0 ? extents.x : -extents.x, corner < 2 ? extents.y : -extents.y);
                RaySegment(origin, d, s.a + k + side, s.b + k + side, ref t, ref n);
                RaySegment(origin, d, s.a + k - side, s.b + k - side, ref t, ref n);
            }
            return !float.IsPositiveInfinity(t);
        }

        private static void RayRoundedBox(Vector2 o, Vector2 d, Vector2 c, Vector2 e, float r, ref float best, ref Vector2 normal)
        {
            if (r <= 0f)
            {
                RayBox(o, d, c, e, ref best, ref normal);
                return;
            }
            RayBox(o, d, c, e + new Vector2(r, 0f), ref best, ref normal);
            RayBox(o, d, c, e + new Vector2(0f, r), ref best, ref normal);
            for (int corner = 0; corner < 4; corner++)
            {
                RayCircle(o, d, c + new Vector2(corner % 2 == 0 ? e.x : -e.x, corner < 2 ? e.y : -e.y), r, ref best, ref normal);
            }
        }

        private static void RayBox(Vector2 o, Vector2 d, Vector2 c, Vector2 e, ref float best, ref Vector2 normal)
        {
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            Vector2 n = Vector2.zero;
            if (Slab(o.x, d.x, c.x, e.x, Vector2.right, ref tMin, ref tMax, ref n) && Slab(o.y, d.y, c.y, e.y, Vector2.up, ref tMin, ref tMax, ref n)
                && Mathf.Max(tMin, 0f) < best)
            {
                best = Mathf.Max(tMin, 0f);
                normal = n;
            }
        }

        private static bool Slab(float o, float d, float c, float e, Vector2 axis, ref float tMin, ref float tMax, ref Vector2 n)
        {
            if (Mathf.Abs(d) < 1e-9f)
            {
                return Mathf.Abs(o - c) <= e;
            }
            float t1 = (c - e - o) / d, t2 = (c + e - o) / d;
            Vector2 face = -axis;
            if (t1 > t2)
            {
                float swap = t1;
                t1 = t2;
                t2 = swap;
                face = axis;
            }
            if (t1 > tMin)
            {
                tMin = t1;
                n = face;
            }
            tMax = Mathf.Min(tMax, t2);
            return tMin <= tMax && tMax >= 0f;
        }

        private static void RayCircle(Vector2 o, Vector2 d, Vector2 c, float r, ref float best, ref Vector2 normal)
        {
            Vector2 m = o - c;
            float b = Vector2.Dot(m, d), q = Vector2.Dot(m, m) - r * r, disc = b * b - q;
            if (disc < 0f || -b + Mathf.Sqrt(disc) < 0f)
            {
                return;
            }
            float t = Mathf.Max(-b - Mathf.Sqrt(disc), 0f);
            if (t < best)
            {
                best = t;
                normal = (o + d * t - c).normalized;
            }
        }

        private static void RaySegment(Vector2 o, Vector2 d, Vector2 p, Vector2 q, ref float best, ref Vector2 normal)
        {
            Vector2 s = q - p, w = p - o;
            float den = Cross(d, s);
            if (Mathf.Abs(den) < 1e-9f)
            {
                return;
            }
            float t = Cross(w, s) / den, u = Cross(w, d) / den;
            if (t < 0f || u < 0f || u > 1f || t >= best)
            {
                return;
            }
            best = t;
            normal = new Vector2(-s.y, s.x).normalized;
            if (Vector2.Dot(normal, d) > 0f)
            {
                normal = -normal;
            }
        }

        private static float Cross(Vector2 a, Vector2 b)
        {
            return a.x * b.y - a.y * b.x;
        }

        internal static bool Overlaps(Shape2D s, Shape2D t)
        {
            if (s.isSegment && t.isSegment)
            {
                return false;
            }
            if (s.isSegment || t.isSegment)
            {
                Shape2D box = s.isSegment ? t : s, segment = s.isSegment ? s : t;
                return SegmentBoxDistance(segment.a, segment.b, box.center, box.extents) <= box.radius + Eps;
            }
            return BoxDistance(s, t) <= s.radius + t.radius + Eps;
        }

        // Distance between the (unrounded) boxes of s and t.
        private static float BoxDistance(Shape2D s, Shape2D t)
        {
            float dx = Mathf.Max(0f, Mathf.Abs(s.center.x - t.center.x) - s.extents.x - t.extents.x);
            float dy = Mathf.Max(0f, Mathf.Abs(s.center.y - t.center.y) - s.extents.y - t.extents.y);
            return Mathf.Sqrt(dx * dx + dy * dy);
        }

        private static float SegmentBoxDistance(Vector2 a, Vector2 b, Vector2 c, Vector2 e)
        {
            float t = 1f;
            Vector2 n = Vector2.zero;
            RayBox(a, b - a, c, e, ref t, ref n);
            if (t < 1f || PointBoxDistance(b, c, e) == 0f)
            {
                return 0f;
            }
            float best = Mathf.Min(PointBoxDistance(a, c, e), PointBoxDistance(b, c, e));
            for (int corner = 0; corner < 4; corner++)
            {
                Vector2 k = c + new Vector2(corner % 2 == 0 ? e.x : -e.x, corner < 2 ? e.y : -e.y);
                best = Mathf.Min(best, (ClosestOnSegment(a, b, k) - k).magnitude);
            }
            return best;
        }

        private static float PointBoxDistance(Vector2 p, Vector2 c, Vector2 e)
        {
            return BoxDistance(Shape2D.Box(p, Vector2.zero, 0f), Shape2D.Box(c, e, 0f));
        }

        private static Vector2 ClosestOnSegment(Vector2 a, Vector2 b, Vector2 p)
        {
            Vector2 ab = b - a;
            float length = Vector2.Dot(ab, ab);
            return length == 0f ? a : a + ab * Mathf.Clamp01(Vector2.Dot(p - a, ab) / length);
        }

        private static Vector2 ClosestPoint(Shape2D s, Vector2 p)
        {
            if (s.isSegment)
            {
                return ClosestOnSegment(s.a, s.b, p);
            }
            Vector2 q = new Vector2(Mathf.Clamp(p.x, s.center.x - s.extents.x, s.center.x + s.extents.x), Mathf.Clamp(p.y, s.center.y - s.extents.y, s.center.y + s.extents.y));
            Vector2 v = p - q;
            return v.magnitude > 1e-6f ? q + v.normalized * Mathf.Min(s.radius, v.magnitude) : q;
        }

        private static int Fill<T>(T[] found, T[] results)
        {
            int count = Mathf.Min(found.Length, results.Length);
            System.Array.Copy(found, results, count);
            return count;
        }
        #endregion
    }
}
