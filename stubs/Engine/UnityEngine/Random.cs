// Stand-in for the engine's UnityEngine.Random: a seeded xorshift128 generator, so runs are repeatable.
// It starts from a fixed seed; InitState(seed) restarts it.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static uint s0, s1, s2, s3;
        private static bool initialized;

        public static void InitState(int seed)
        {
            // Spread the seed over the four words (each word a step of a linear congruential sequence).
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
            if ((s0 | s1 | s2 | s3) == 0u) s3 = 1u;
            initialized = true;
        }

        private static uint nextUInt()
        {
            if (!initialized) InitState(0);
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        /// <summary>A float in [0, 1], both ends included.</summary>
        public static float value => (float)(nextUInt() / (double)uint.MaxValue);

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float min, float max) => min + (max - min) * value;

        /// <summary>An int in [min, max) (max excluded); min when they are equal; in (max, min] when max is below min.</summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max) return (int)(min + (long)(nextUInt() % (ulong)((long)max - min)));
            return (int)(min - (long)(nextUInt() % (ulong)((long)min - max)));
        }

        /// <summary>A point inside (or on) the circle of radius 1.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = value * 2f * Mathf.PI;
                float r = (float)Math.Sqrt(value);
                return new Vector2(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle));
            }
        }

        /// <summary>A point on the sphere of radius 1.</summary>
        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = value * 2f * Mathf.PI;
                float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
                return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z);
            }
        }
    }
}
