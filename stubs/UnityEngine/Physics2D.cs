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
        public Vector2 center, extents, a, b;
        public float radius;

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

        // Enabled colliders of active objects on the layers of the mask, in creation order.
        private static List<Collider2D> Colliders(int layerMask)
        {
            return Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0).ToList();
        }

        private static List<Shape2D> Shapes(Collider2D collider)
        {
            List<Shape2D> shapes = new List<Shape2D>();
            collider.GetShapes(shapes);
            return shapes;
        }

        // Sorted by z, as Unity does.
        private static Collider2D[] Overlap(Shape2D query, int layerMask)
        {
            return Colliders(layerMask).Where(c => Shapes(c).Any(s => Overlaps(query, s))).OrderBy(c => c.transform.position.z).ToArray();
        }

        // Sweeps a box of half size `extents` rounded by `radius` (a point for a ray); hits sorted by distance.
        private static RaycastHit2D[] Cast(Vector2 origin, Vector2 direction, float distance, Vector2 extents, float radius, int layerMask)
        {
            Vector2 d = direction.normalized;
            Shape2D start = Shape2D.Box(origin, extents, radius);
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            foreach (Collider2D collider in Colliders(layerMask))
            {
                float best = float.PositiveInfinity;
                Vector2 normal = Vector2.zero, point = Vector2.zero;
                foreach (Shape2D s in Shapes(collider))
                {
                    float t = float.PositiveInfinity;
                    Vector2 n = -d;
                    if (Overlaps(start, s))
                    {
                        t = 0f;
                    }
                    else
                    {
                        Sweep(origin, d, extents, radius, s, ref t, ref n);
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
                    float fraction = distance > 0f && !float.IsInfinity(distance) ? best / distance : 0f;
                    hits.Add(new RaycastHit2D(collider, point, normal, best, fraction));
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        private static int Fill<T>(T[] found, T[] results)
        {
            int count = Mathf.Min(found.Length, results.Length);
            System.Array.Copy(found, results, count);
            return count;
        }
        #endregion

        #region Simulation
        /// <summary>
        /// Bodies here never rotate, and no mass, drag, friction or bounce applies, unlike Unity's
        /// Box2D simulation. Only trigger enter and exit messages are sent. OnTriggerStay2D and the
        /// OnCollision…2D messages, which Unity sends, never go out here.
        /// </summary>
        internal static void Step(float dt)
        {
            List<Collider2D> colliders = Colliders(-1);
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (body == null || body.sleeping)
                {
                    continue;
                }
                if (!body.isKinematic)
                {
                    body.velocity += gravity * (body.gravityScale * dt);
                }
                for (int i = 0, moves = body.isKinematic ? 1 : Moves(body, colliders, dt); i < moves; i++)
                {
                    body.position += body.velocity * (dt / moves);
                    if (!body.isKinematic)
                    {
                        Resolve(body, colliders);
                    }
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

        // A step in shorter moves, none longer than the half size of the body's smallest solid shape, so that a fast
        // body stops at a thin collider or in a corner instead of passing through (Box2D stops it at the contact).
        private static int Moves(Rigidbody2D body, List<Collider2D> colliders, float dt)
        {
            float size = float.PositiveInfinity;
            foreach (Collider2D collider in colliders.Where(c => !c.isTrigger && ReferenceEquals(c.attachedRigidbody, body)))
            {
                foreach (Shape2D s in Shapes(collider).Where(s => !s.isSegment))
                {
                    size = Mathf.Min(size, Mathf.Min(s.extents.x, s.extents.y) + s.radius);
                }
            }
            float distance = (body.velocity * dt).magnitude;
            return size > 0f && !float.IsInfinity(size) && distance > size ? Mathf.CeilToInt(distance / size) : 1;
        }

        // Pushes the body out of the solid colliders of other bodies and of static objects, the deepest
        // contact first (so that a body walking over the seam of two boxes does not catch on it).
        private static void Resolve(Rigidbody2D body, List<Collider2D> colliders)
        {
            List<Shape2D> mine = new List<Shape2D>(), others = new List<Shape2D>();
            foreach (Collider2D collider in colliders.Where(c => !c.isTrigger))
            {
                collider.GetShapes(ReferenceEquals(collider.attachedRigidbody, body) ? mine : others);
            }
            Vector2 velocity = body.velocity;
            for (int pass = 0; pass < 8 && mine.Count > 0; pass++)
            {
                Vector2 deepest = Vector2.zero, push;
                foreach (Shape2D own in mine)
                {
                    foreach (Shape2D obstacle in others)
                    {
                        if (Penetration(own, obstacle, out push) && push.sqrMagnitude > deepest.sqrMagnitude)
                        {
                            deepest = push;
                        }
                    }
                }
                if (deepest.sqrMagnitude == 0f)
                {
                    break;
                }
                // Only this body is moved and slowed. The other body, even a dynamic one, keeps
                // its position and velocity, whereas Unity's solver shares the response between
                // the two by mass.
                body.position += deepest;
                for (int k = 0; k < mine.Count; k++)
                {
                    mine[k] = mine[k].Moved(deepest);
                }
                velocity.x = velocity.x * deepest.x < 0f ? 0f : velocity.x;
                velocity.y = velocity.y * deepest.y < 0f ? 0f : velocity.y;
            }
            body.velocity = velocity;
        }

        // The move along one axis (the shallower) that takes shape s out of shape t, if they overlap deeper than Eps.
        private static bool Penetration(Shape2D s, Shape2D t, out Vector2 push)
        {
            push = Vector2.zero;
            if (!Overlaps(s, t))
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
                Vector2 n = new Vector2(t.a.y - t.b.y, t.b.x - t.a.x).normalized;
                float side = Vector2.Dot(s.center - t.a, n);
                n = side < 0f || side == 0f && n.y < 0f ? -n : n;
                float depth = Vector2.Dot(t.a - s.center, n) + s.extents.x * Mathf.Abs(n.x) + s.extents.y * Mathf.Abs(n.y) + s.radius;
                push = Mathf.Abs(n.y) >= Mathf.Abs(n.x) ? new Vector2(0f, depth / n.y) : new Vector2(depth / n.x, 0f);
                return depth > Eps && n.sqrMagnitude > 0f;
            }
            Vector2 d = s.center - t.center;
            float ox = s.extents.x + s.radius + t.extents.x + t.radius - Mathf.Abs(d.x);
            float oy = s.extents.y + s.radius + t.extents.y + t.radius - Mathf.Abs(d.y);
            push = ox < oy ? new Vector2(Mathf.Sign(d.x) * ox, 0f) : new Vector2(0f, Mathf.Sign(d.y) * oy);
            return ox > Eps && oy > Eps && (s.radius + t.radius == 0f || BoxDistance(s, t) < s.radius + t.radius - Eps);
        }

        // A pair needs a trigger on one side and a Rigidbody2D on at least one side (not the same one).
        private static void UpdateTriggers(List<Collider2D> colliders)
        {
            List<Shape2D>[] shapes = colliders.Select(Shapes).ToArray();
            Rigidbody2D[] bodies = colliders.Select(c => c.attachedRigidbody).ToArray();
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
                    long key = Key(pair[0].PhysicsId, pair[1].PhysicsId);
                    now[key] = pair;
                    if (!triggerPairs.ContainsKey(key))
                    {
                        entered.Add(pair);
                    }
                }
            }
            List<Collider2D[]> exited = triggerPairs.Where(p => !now.ContainsKey(p.Key)).Select(p => p.Value).ToList();
            triggerPairs = now;
            // A pair with a destroyed collider gets no exit message on either side. Unity, with
            // Physics2D.callbacksOnDisable on by default, sends OnTriggerExit2D when a collider is
            // destroyed.
            foreach (Collider2D[] pair in exited.Where(p => p[0] != null && p[1] != null))
            {
                Send(pair[0], "OnTriggerExit2D", pair[1]);
                Send(pair[1], "OnTriggerExit2D", pair[0]);
            }
            foreach (Collider2D[] pair in entered)
            {
                Send(pair[0], "OnTriggerEnter2D", pair[1]);
                Send(pair[1], "OnTriggerEnter2D", pair[0]);
            }
        }

        private static long Key(long a, long b)
        {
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

        // Distance between the boxes of s and t, without their rounding.
        private static float BoxDistance(Shape2D s, Shape2D t)
        {
            float dx = Mathf.Max(0f, Mathf.Abs(s.center.x - t.center.x) - s.extents.x - t.extents.x);
            float dy = Mathf.Max(0f, Mathf.Abs(s.center.y - t.center.y) - s.extents.y - t.extents.y);
            return Mathf.Sqrt(dx * dx + dy * dy);
        }

        private static float SegmentBoxDistance(Vector2 a, Vector2 b, Vector2 c, Vector2 e)
        {
            float t = float.PositiveInfinity;
            Vector2 n = Vector2.zero;
            RayBox(a, b - a, c, e, ref t, ref n);
            if (t <= 1f)
            {
                return 0f;
            }
            Shape2D box = Shape2D.Box(c, e, 0f);
            float best = Mathf.Min(BoxDistance(Shape2D.Box(a, Vector2.zero, 0f), box), BoxDistance(Shape2D.Box(b, Vector2.zero, 0f), box));
            for (int i = 0; i < 4; i++)
            {
                best = Mathf.Min(best, (ClosestOnSegment(a, b, Corner(c, e, i)) - Corner(c, e, i)).magnitude);
            }
            return best;
        }

        private static Vector2 Corner(Vector2 c, Vector2 e, int i)
        {
            return c + new Vector2(i % 2 == 0 ? e.x : -e.x, i < 2 ? e.y : -e.y);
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

        // Ray from origin along d against the Minkowski sum of the moving shape (extents, radius) and s;
        // keeps the nearest hit in t and n.
        private static void Sweep(Vector2 o, Vector2 d, Vector2 extents, float radius, Shape2D s, ref float t, ref Vector2 n)
        {
            if (!s.isSegment)
            {
                RayRoundedBox(o, d, s.center, s.extents + extents, s.radius + radius, ref t, ref n);
                return;
            }
            RayRoundedBox(o, d, s.a, extents, radius, ref t, ref n);
            RayRoundedBox(o, d, s.b, extents, radius, ref t, ref n);
            Vector2 side = new Vector2(s.a.y - s.b.y, s.b.x - s.a.x).normalized * radius;
            for (int i = 0; i < 4; i++)
            {
                Vector2 k = Corner(Vector2.zero, extents, i);
                RaySegment(o, d, s.a + k + side, s.b + k + side, ref t, ref n);
                RaySegment(o, d, s.a + k - side, s.b + k - side, ref t, ref n);
            }
        }

        private static void RayRoundedBox(Vector2 o, Vector2 d, Vector2 c, Vector2 e, float r, ref float t, ref Vector2 n)
        {
            RayBox(o, d, c, e + new Vector2(r, 0f), ref t, ref n);
            RayBox(o, d, c, e + new Vector2(0f, r), ref t, ref n);
            for (int i = 0; i < 4 && r > 0f; i++)
            {
                Vector2 m = o - Corner(c, e, i);
                float b = Vector2.Dot(m, d), disc = b * b - Vector2.Dot(m, m) + r * r;
                float hit = disc < 0f || -b + Mathf.Sqrt(disc) < 0f ? float.PositiveInfinity : Mathf.Max(-b - Mathf.Sqrt(disc), 0f);
                if (hit < t)
                {
                    t = hit;
                    n = (m + d * hit).normalized;
                }
            }
        }

        private static void RayBox(Vector2 o, Vector2 d, Vector2 c, Vector2 e, ref float t, ref Vector2 n)
        {
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            Vector2 face = Vector2.zero;
            if (Slab(o.x, d.x, c.x, e.x, Vector2.right, ref tMin, ref tMax, ref face) && Slab(o.y, d.y, c.y, e.y, Vector2.up, ref tMin, ref tMax, ref face)
                && Mathf.Max(tMin, 0f) < t)
            {
                t = Mathf.Max(tMin, 0f);
                n = face;
            }
        }

        private static bool Slab(float o, float d, float c, float e, Vector2 axis, ref float tMin, ref float tMax, ref Vector2 face)
        {
            if (Mathf.Abs(d) < 1e-9f)
            {
                return Mathf.Abs(o - c) <= e;
            }
            float near = (c - e * Mathf.Sign(d) - o) / d, far = (c + e * Mathf.Sign(d) - o) / d;
            if (near > tMin)
            {
                tMin = near;
                face = axis * -Mathf.Sign(d);
            }
            tMax = Mathf.Min(tMax, far);
            return tMin <= tMax && tMax >= 0f;
        }

        private static void RaySegment(Vector2 o, Vector2 d, Vector2 p, Vector2 q, ref float t, ref Vector2 n)
        {
            Vector2 s = q - p, w = p - o;
            float den = d.x * s.y - d.y * s.x;
            float hit = (w.x * s.y - w.y * s.x) / den, u = (w.x * d.y - w.y * d.x) / den;
            if (Mathf.Abs(den) < 1e-9f || hit < 0f || u < 0f || u > 1f || hit >= t)
            {
                return;
            }
            t = hit;
            n = new Vector2(-s.y, s.x).normalized;
            n = Vector2.Dot(n, d) > 0f ? -n : n;
        }
        #endregion
    }
}
