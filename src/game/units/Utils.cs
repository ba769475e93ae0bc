/*
 * Static helpers used across the game code: debug crosses, line and rectangle geometry, a simple
 * ballistic launch, random ranges seeded once from the clock, gathering a Transform's children,
 * and one-byte-per-character string conversion. The geometry methods build on each other.
 * AreLineSegmentsCrossing gets the closest points of the two infinite lines from
 * ClosestPointsOnTwoLines, then checks each point against its segment with
 * PointOnWhichSideOfLineSegment. The integer RandomRange goes through the float one, which calls
 * FirstSeed before drawing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace Calretro.Game
{
    public class Utils
    {
        /// <summary>
        /// Set by FirstSeed so that the generator is reseeded only once per run, not on every call.
        /// </summary>
        static bool firstRandomSeed = false;

        /// <summary>
        /// Both rays are centred on position and each spans size; for size 2 the horizontal one
        /// runs from x-1 to x+1. They stay visible for wait seconds.
        /// </summary>
        public static void DrawCrossWait(Vector3 position, Color color, float size, float wait)
        {
            Debug.DrawRay(position + Vector3.left * size * 0.5f, Vector3.right * size, color, wait);
            Debug.DrawRay(position + Vector3.up * size * 0.5f, Vector3.down * size, color, wait);
        }

        public static void DrawCross(Vector3 position, Color color, float size)
        {
            Debug.DrawRay(position + Vector3.left * size * 0.5f, Vector3.right * size, color);
            Debug.DrawRay(position + Vector3.up * size * 0.5f, Vector3.down * size, color);
        }

        /// <summary>
        /// This is the orthogonal projection only when lineDirectionMagnitude has unit length;
        /// otherwise the offset is scaled by its squared length. Example: linePoint (0,0,0),
        /// direction (1,0,0), point (3,4,0) gives dot 3 and result (3,0,0).
        /// </summary>
        public static Vector3 ProjectPointOnLine(Vector3 linePoint, Vector3 lineDirectionMagnitude, Vector3 point)
        {
            var reference = point - linePoint;
            float dot = Vector3.Dot(reference, lineDirectionMagnitude);

            return linePoint + lineDirectionMagnitude * dot;
        }

        public static bool ClosestPointsOnTwoLines(out Vector3 closestPointLine1, out Vector3 closestPointLine2, Vector3 linePoint1, Vector3 lineVec1, Vector3 linePoint2, Vector3 lineVec2)
        {
            closestPointLine1 = Vector3.zero;
            closestPointLine2 = Vector3.zero;

            float a = Vector3.Dot(lineVec1, lineVec1);
            float b = Vector3.Dot(lineVec1, lineVec2);
            float e = Vector3.Dot(lineVec2, lineVec2);

            // d is zero when the directions are parallel or one is zero, and both outputs then
            // stay at Vector3.zero. The exact comparison means nearly parallel lines give very
            // large s and t.
            float d = a * e - b * b;

            //lines are not parallel
            if (d != 0.0f)
            {
                Vector3 r = linePoint1 - linePoint2;
                float c = Vector3.Dot(lineVec1, r);
                float f = Vector3.Dot(lineVec2, r);

                float s = (b * f - c * e) / d;
                float t = (a * f - c * b) / d;

                closestPointLine1 = linePoint1 + lineVec1 * s;
                closestPointLine2 = linePoint2 + lineVec2 * t;

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The point is assumed to lie on the line; only the sign of the dot product and the
        /// distances are checked. A point exactly at linePoint1 gives dot 0 and so returns 1, not
        /// 0.
        /// </summary>
        public static int PointOnWhichSideOfLineSegment(Vector3 linePoint1, Vector3 linePoint2, Vector3 point)
        {
            Vector3 lineVec = linePoint2 - linePoint1;
            Vector3 pointVec = point - linePoint1;

            float dot = Vector3.Dot(pointVec, lineVec);

            //point is on side of linePoint2, compared to linePoint1
            if (dot > 0)
            {
                //point is on the line segment
                if (pointVec.magnitude <= lineVec.magnitude)
                {
                    return 0;
                }
                //point is not on the line segment and it is on the side of linePoint2
                else
                {
                    return 2;
                }
            }
            //Point is not on side of linePoint2, compared to linePoint1.
            //Point is not on the line segment and it is on the side of linePoint1.
            else
            {
                return 1;
            }
        }

        public static bool IsPointInRectangle(Vector3 point, Vector3 rectA, Vector3 rectB, Vector3 rectC, Vector3 rectD)
        {
            // Bounds are inclusive, with rectA giving the left x and top y, rectB the right x and
            // rectD the bottom y; z is ignored.
            if (point.x >= rectA.x && point.x <= rectB.x)
                if (point.y <= rectA.y && point.y >= rectD.y)
                    return true;

            return false;
        }

        public static bool IsPointInRectangle(Vector2 boxStart, Vector2 boxEnd, Vector2 point)
        {
            // Component-wise Min and Max let the corners be given in any order: (4,0) and (0,2)
            // become (0,0) to (4,2).
            var xStart = Vector2.Min(boxStart, boxEnd);
            var xEnd = Vector2.Max(boxStart, boxEnd);

            if (point.x >= xStart.x && point.x <= xEnd.x)
            {
                if (point.y >= xStart.y && point.y <= xEnd.y)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool AreLineSegmentsCrossing(Vector3 pointA1, Vector3 pointA2, Vector3 pointB1, Vector3 pointB2)
        {
            var lineVec1 = pointA2 - pointA1;
            var lineVec2 = pointB2 - pointB1;

            Vector3 closestPointLine1;
            Vector3 closestPointLine2;

            // Directions are normalized, so a zero-length segment makes d zero and returns false,
            // as do parallel or collinear segments.
            var areCrossing = ClosestPointsOnTwoLines(out closestPointLine1, out closestPointLine2, pointA1, lineVec1.normalized, pointB1, lineVec2.normalized);

            if (areCrossing)
            {
                int pointA1OnWhichSide = Utils.PointOnWhichSideOfLineSegment(pointA1, pointA2, closestPointLine1);
                int pointB1OnWhichSide = Utils.PointOnWhichSideOfLineSegment(pointB1, pointB2, closestPointLine2);

                // The two closest points are not compared with each other. For segments in one
                // plane they coincide at the intersection, so this tests whether that intersection
                // lies on both segments.
                return pointA1OnWhichSide == 0 && pointB1OnWhichSide == 0;
            }

            return false;
        }

        public static bool IsPointOnLine(Vector2 point, Vector2 a, Vector2 b, float errorDistance)
        {
            float dx = b.x - a.x;     // Calculate dx and dy
            float dy = b.y - a.y;
            float length = Mathf.Sqrt(dx * dx + dy * dy);

            // This is a signed distance to the infinite line through a and b, not to the segment.
            // For a=(0,0), b=(2,0), point (1,0.1) it gives (2*0.1-0)/2 = 0.1. When a equals b the
            // division gives infinity or NaN, and the test returns false.
            float distanceFromLine = ((dx * (point.y - a.y)) - (dy * (point.x - a.x))) / length;

            return distanceFromLine < errorDistance && distanceFromLine > -errorDistance;
        }

        public static float BallisticAngle(Vector2 origin, Vector2 target)
        {
           
            var dir = target - origin;
            var dirInX = new Vector2(dir.x, 0);
            
            // Vector2.Angle is unsigned, so the sign of dir.y decides the sign: (3,3) gives 45 and
            // (3,-3) gives -45 degrees.
            float angle = Vector2.Angle( dir , dirInX  );
            
            if( dir.y < 0)
            {
                angle = -angle;
            }

            return angle;
        }

        public static Vector2 BallisticVel(Vector2 origin, Vector2 target, float angle, float gravityScale )
        {
           
            var dir = target - origin;
            float x = dir.x;
            float y = dir.y;

            // Flight time is 1, 2 or 3 seconds, rising per 30 units of horizontal distance; x=45
            // gives 1.5, rounded up to 2.
            float time = Mathf.CeilToInt ( Mathf.Clamp(Mathf.Abs(x) / 30.0f, 1, 3) );
            time = Mathf.Abs( time );
            // Solves y = vy·t − ½·g·t² for vy, using the 3D physics gravity scaled by
            // gravityScale. For x=45, y=0, g=9.81 this gives velY 9.81 and velX 22.5.
            float velY = (y / time) + 0.5f * time * Physics.gravity.magnitude * gravityScale;
            float velX = x / time;
            Vector2 velocity = new Vector2(x, 0).normalized;
            velocity *= (velX);
            velocity.y = velY;

            if (x < 0)
            {
                // For x<0 the normalized direction and velX are both negative, so their product is
                // positive and is flipped back. x=-45 ends with velocity.x -22.5.
                velocity.x = -velocity.x;
            }

            return velocity;
        }

        public static float RandomRange(float from, float to)
        {
            FirstSeed();

            // Doubling and then halving cancel out, so the result is from +
            // (to-from)·Random.value: for 2 to 6 with value 0.25 it returns 3.
            float dif = (to - from) * 2.0f;
            float num = dif * Random.value;
            return from + (num) * 0.5f;
        }

        public static int RandomRange(int from, int to)
        {
            // Rounding makes both ends reachable but gives them half-width intervals. For 0 to 2,
            // values under 0.5 give 0, up to 1.5 give 1 and the rest give 2.
            return Mathf.RoundToInt(RandomRange((float)from, (float)to));
        }

        private static void FirstSeed()
        {
            if (!firstRandomSeed)
            {
                firstRandomSeed = true;
                // The long tick count is truncated to int, then offset by a small amount from the
                // generator's current state.
                Random.seed = (int)System.DateTime.Now.Ticks + (int)(Random.value * 100);
            }
        }

        public static List<GameObject> ToList(Transform units)
        {
            var list = new List<GameObject>();

            // Enumerating a Transform yields only its direct children, in order; grandchildren are
            // not included.
            foreach (Transform t in units)
            {
                list.Add(t.gameObject);
            }
            return list;
        }

        public static List<T> ToList<T>(Transform units) where T : UnityEngine.Component
        {
            var list = new List<T>();

            T component = null;

            foreach (Transform trans in units)
            {
                // Children without a T component are skipped, so the list can be shorter than the
                // child count.
                component = trans.GetComponent<T>();

                if (component != null)
                {
                    list.Add(component);
                }
            }
            return list;
        }

        public static string streamAssets
        {
            get
            {
                // Builds the jar URL form used to read streaming assets from inside an Android
                // package.
                return "jar:file://" + Application.dataPath + "!/assets";
            }
        }

        public static byte[] GetBytesArray(string val)
        {
            char[] characters = val.ToCharArray();
            byte[] bytes = new byte[characters.Length];

            for (int i = 0; i < characters.Length; i++)
            {
                // Each char keeps only its low 8 bits, so GetStringFromBytes restores only strings
                // whose characters are all below 256.
                bytes[i] = (byte)characters[i];
            }

            return bytes;
        }

        public static string GetStringFromBytes(byte[] val)
        {
            var stringBuilder = new StringBuilder();
            for (int i = 0; i < val.Length; i++)
            {
                stringBuilder.Append((char)val[i]);
            }

            return stringBuilder.ToString();
        }
    }

}
