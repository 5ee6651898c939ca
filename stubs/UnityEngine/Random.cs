// Stand-in for the Unity engine: the Random static helpers over one shared seeded generator.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static global::System.Random s_Generator = new global::System.Random(0);

        public static void InitState(int seed)
        {
            s_Generator = new global::System.Random(seed);
        }

        // Returns a value in [min, max); min when equal; (max, min] when max < min.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive > minInclusive)
            {
                return s_Generator.Next(minInclusive, maxExclusive);
            }
            if (maxExclusive < minInclusive)
            {
                return s_Generator.Next(maxExclusive, minInclusive) + 1;
            }
            return minInclusive;
        }

        // Inclusive of both ends.
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (maxInclusive - minInclusive) * value;

        public static float value => (float)(s_Generator.Next() / (double)(int.MaxValue - 1));
    }
}
