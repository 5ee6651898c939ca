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

        public static void SetSeed(int seed)
        {
            InitState(seed);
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

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    Vector2 p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f)
                    {
                        return p;
                    }
                }
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f)
                    {
                        return p;
                    }
                }
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = insideUnitSphere;
                    float sq = p.sqrMagnitude;
                    if (sq > 1e-6f)
                    {
                        return p / MathF.Sqrt(sq);
                    }
                }
            }
        }

        // Uniformly distributed rotation (Shoemake's method).
        public static Quaternion rotation
        {
            get
            {
                float u1 = value, u2 = value, u3 = value;
                float a = MathF.Sqrt(1f - u1), b = MathF.Sqrt(u1);
                float t2 = 2f * MathF.PI * u2, t3 = 2f * MathF.PI * u3;
                return new Quaternion(a * MathF.Sin(t2), a * MathF.Cos(t2), b * MathF.Sin(t3), b * MathF.Cos(t3)).normalized;
            }
        }
    }
}
