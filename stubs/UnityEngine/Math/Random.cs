// Stand-in for the Unity engine (Random): written from the project's callers.

namespace UnityEngine
{
    public sealed class Random
    {
        /// <summary>
        /// Backed by System.Random, so a given seed yields a different sequence than Unity's own
        /// generator.
        /// </summary>
        static int s_Seed = System.Environment.TickCount;
        static System.Random s_Rng = new System.Random(s_Seed);

        public static int seed { get { return s_Seed; } set { s_Seed = value; s_Rng = new System.Random(value); } }
        public static float value { get { return (float)(s_Rng.Next(0, 16777217) / 16777216.0); } }

        public static float Range(float min, float max) { return min + (max - min) * value; }
        public static int Range(int min, int max)
        {
            if (min < max) return s_Rng.Next(min, max);
            return min == max ? min : min - s_Rng.Next(0, min - max);
        }

        public static Vector3 insideUnitSphere
        {
            get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; }
        }
        public static Vector3 onUnitSphere
        {
            get { Vector3 v; do v = insideUnitSphere; while (v.sqrMagnitude < 1E-04f); return v.normalized; }
        }
    }
}
