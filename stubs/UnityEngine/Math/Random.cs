// Stand-in for the Unity engine: global random number generator.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_Rng = new System.Random();

        public static int Range(int min, int max) => max <= min ? min : s_Rng.Next(min, max);
        public static float Range(float min, float max) => min + (max - min) * value;
        public static float value => s_Rng.Next(0x1000001) / (float)0x1000000;
    }
}
