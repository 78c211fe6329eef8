// Stand-in for the Unity engine: Time, moved on by the frames that EngineHost.Step runs.
namespace UnityEngine
{
	public sealed class Time
	{
		static float s_Time;
		static float s_DeltaTime;
		static float s_TimeScale = 1f;
		static float s_Realtime;
		static int s_FrameCount;

		public static float time { get { return s_Time; } }
		public static float deltaTime { get { return s_DeltaTime; } }
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value; } }
		public static int frameCount { get { return s_FrameCount; } }
		public static float realtimeSinceStartup { get { return s_Realtime; } }

		internal static void Advance(float dt)
		{
			if (dt < 0f) dt = 0f;
			s_FrameCount++;
			// Real time grows by the stepped dt, not the wall clock as in Unity.
			s_Realtime += dt;
			s_DeltaTime = dt * s_TimeScale;
			s_Time += s_DeltaTime;
		}

		internal static void Reset()
		{
			s_Time = 0f;
			s_DeltaTime = 0f;
			s_TimeScale = 1f;
			s_Realtime = 0f;
			s_FrameCount = 0;
		}
	}
}
