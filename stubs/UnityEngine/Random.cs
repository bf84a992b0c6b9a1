// Stand-in for the Unity engine (UnityEngine.Random): real random numbers (System.Random behind it).
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random s_kRandom = new System.Random();
		private static int s_nSeed;

		public static int seed
		{
			get { return s_nSeed; }
			set { s_nSeed = value; s_kRandom = new System.Random(value); }
		}

		public static float value { get { return (float)s_kRandom.NextDouble(); } }

		// min inclusive, max exclusive
		public static int Range(int min, int max)
		{
			return min < max ? s_kRandom.Next(min, max) : min;
		}

		// min and max inclusive
		public static float Range(float min, float max)
		{
			// max is never returned here, unlike Unity
			return min + (max - min) * (float)s_kRandom.NextDouble();
		}
	}
}
