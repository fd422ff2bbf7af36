// Stand-in for the Unity engine: UnityEngine.Random, seeded (12345) so that runs repeat, kept plain.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _rng = new System.Random(12345);

        // Re-seeds the generator (Host.Reset calls InitState(12345)).
        public static void InitState(int seed) { _rng = new System.Random(seed); }

        // 0..1, both ends included.
        public static float value { get { return (float)(_rng.Next() / (double)(int.MaxValue - 1)); } }

        // min..max, max included.
        public static float Range(float min, float max)
        {
            float result = min + (max - min) * value;
            return min <= max ? Mathf.Clamp(result, min, max) : Mathf.Clamp(result, max, min);
        }

        // min..max-1, max excluded; min when max <= min.
        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            return _rng.Next(min, max);
        }
    }
}
