// Stand-in for the Unity engine: Random.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static int s_Seed = Environment.TickCount;
        private static System.Random s_Random = new System.Random(s_Seed);

        public static int seed
        {
            get { return s_Seed; }
            set { s_Seed = value; s_Random = new System.Random(value); }
        }

        // In [0, 1).
        public static float value
        {
            get { return (float)s_Random.NextDouble(); }
        }

        // From min up to max.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // max excluded; min when the range is empty.
        public static int Range(int min, int max)
        {
            return max > min ? s_Random.Next(min, max) : min;
        }
    }
}
