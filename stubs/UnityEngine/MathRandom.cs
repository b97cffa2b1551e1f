// Stand-in for Unity's Random: the Unity engine is not on this machine. A seedable System.Random behind it.
namespace UnityEngine
{
	public static class Random
	{
		static int currentSeed = 12345;
		static System.Random rng = new System.Random(currentSeed);

		public static int seed
		{
			get { return currentSeed; }
			set { currentSeed = value; rng = new System.Random(value); }
		}
		// 0..1, both ends possible
		public static float value { get { return (float)(rng.Next(0, 16777217) / 16777216.0); } }
		// min..max, both ends possible
		public static float Range(float min, float max) { return min + (max - min) * value; }
		// min..max-1; min when the range is empty
		public static int Range(int min, int max) { return max > min ? rng.Next(min, max) : min; }
	}
}
