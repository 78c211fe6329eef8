// Stand-in for the Unity engine: Time, moved on by the frames that EngineHost.Step runs.
namespace UnityEngine
{
	public sealed class Time
	{
		static float s_Time;
		static float s_DeltaTime;
		static float s_UnscaledDeltaTime;
		static float s_TimeScale = 1f;
		static float s_Realtime;
		static float s_FixedDeltaTime = 0.02f;
		static float s_MaximumDeltaTime = 0.3333333f;
		static int s_FrameCount;
		static int s_CaptureFramerate;

		public static float time { get { return s_Time; } }
		public static float timeSinceLevelLoad { get { return s_Time; } }
		public static float deltaTime { get { return s_DeltaTime; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
		public static float smoothDeltaTime { get { return s_DeltaTime; } }
		public static float fixedTime { get { return s_Time; } }
		public static float fixedDeltaTime { get { return s_FixedDeltaTime; } set { s_FixedDeltaTime = value; } }
		public static float maximumDeltaTime { get { return s_MaximumDeltaTime; } set { s_MaximumDeltaTime = value; } }
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value; } }
		public static int frameCount { get { return s_FrameCount; } }
		public static float realtimeSinceStartup { get { return s_Realtime; } }
		public static int captureFramerate { get { return s_CaptureFramerate; } set { s_CaptureFramerate = value; } }

		internal static void Advance(float dt)
		{
			if (dt < 0f) dt = 0f;
			s_FrameCount++;
			s_UnscaledDeltaTime = dt;
			s_Realtime += dt;
			s_DeltaTime = dt * s_TimeScale;
			s_Time += s_DeltaTime;
		}

		internal static void Reset()
		{
			s_Time = 0f;
			s_DeltaTime = 0f;
			s_UnscaledDeltaTime = 0f;
			s_TimeScale = 1f;
			s_Realtime = 0f;
			s_FixedDeltaTime = 0.02f;
			s_FrameCount = 0;
		}
	}
}
