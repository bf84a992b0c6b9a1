// Stand-in for the Unity engine (UnityEngine.Time): the clock the frame loop advances.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;

		internal static void Advance(float dt)
		{
			// Unlike Unity, no maximumDeltaTime cap limits deltaTime here.
			deltaTime = dt * timeScale;
			unscaledDeltaTime = dt;
			time += deltaTime;
			realtimeSinceStartup += dt;
			frameCount++;
		}
	}
}
