// Stand-in of the Unity engine: Random (seedable, deterministic).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Rng = new System.Random(0);

		internal static void ResetSeed(int newSeed)
		{
			s_Rng = new System.Random(newSeed);
		}

		// Both ends inclusive, as Unity's float Range.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min inclusive, max exclusive; returns min when they are equal; with max < min, in (max, min].
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (max > min) return min + (int)(s_Rng.NextDouble() * ((long)max - min));
			return min - (int)(s_Rng.NextDouble() * ((long)min - max));
		}

		public static float value { get { return (float)(s_Rng.Next(0, 16777217) / 16777216.0); } }

		public static Vector2 insideUnitCircle
		{
			get
			{
				float a = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r);
			}
		}
	}
}
