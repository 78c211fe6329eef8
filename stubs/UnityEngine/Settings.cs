// Stand-in for the Unity engine: QualitySettings and SystemInfo (a mid-range Android phone).
namespace UnityEngine
{
	public sealed class QualitySettings : Object
	{
		static readonly string[] s_Names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int s_Level = 3;
		static int s_PixelLightCount = 1;
		static int s_AntiAliasing;
		static int s_VSyncCount = 1;
		static int s_MasterTextureLimit;
		static float s_ShadowDistance = 40f;
		static float s_LodBias = 1f;
		static int s_MaximumLODLevel;
		static bool s_SoftVegetation;
		static int s_ParticleRaycastBudget = 256;

		public static string[] names { get { return (string[])s_Names.Clone(); } }

		public static int GetQualityLevel() { return s_Level; }

		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }

		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_Level = Mathf.Clamp(index, 0, s_Names.Length - 1); }

		public static void IncreaseLevel() { SetQualityLevel(s_Level + 1); }
		public static void IncreaseLevel(bool applyExpensiveChanges) { SetQualityLevel(s_Level + 1); }
		public static void DecreaseLevel() { SetQualityLevel(s_Level - 1); }
		public static void DecreaseLevel(bool applyExpensiveChanges) { SetQualityLevel(s_Level - 1); }

		public static int pixelLightCount { get { return s_PixelLightCount; } set { s_PixelLightCount = value; } }
		public static int antiAliasing { get { return s_AntiAliasing; } set { s_AntiAliasing = value; } }
		public static int vSyncCount { get { return s_VSyncCount; } set { s_VSyncCount = value; } }
		public static int masterTextureLimit { get { return s_MasterTextureLimit; } set { s_MasterTextureLimit = value; } }
		public static float shadowDistance { get { return s_ShadowDistance; } set { s_ShadowDistance = value; } }
		public static int shadowCascades { get; set; }
		public static float lodBias { get { return s_LodBias; } set { s_LodBias = value; } }
		public static int maximumLODLevel { get { return s_MaximumLODLevel; } set { s_MaximumLODLevel = value; } }
		public static bool softVegetation { get { return s_SoftVegetation; } set { s_SoftVegetation = value; } }
		public static int particleRaycastBudget { get { return s_ParticleRaycastBudget; } set { s_ParticleRaycastBudget = value; } }
	}

	public sealed class SystemInfo
	{
		public static string operatingSystem { get { return "Android OS 4.0.4 / API-15"; } }
		public static string processorType { get { return "ARMv7 VFPv3 NEON"; } }
		public static int processorCount { get { return 2; } }
		public static int systemMemorySize { get { return 1024; } }
		public static int graphicsMemorySize { get { return 256; } }
		public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
		public static string graphicsDeviceVendor { get { return "Stand-in"; } }
		public static int graphicsDeviceID { get { return 0; } }
		public static int graphicsDeviceVendorID { get { return 0; } }
		public static string graphicsDeviceVersion { get { return "OpenGL ES 2.0"; } }
		public static int graphicsShaderLevel { get { return 30; } }
		public static int graphicsPixelFillrate { get { return -1; } }
		public static bool supportsShadows { get { return false; } }
		public static bool supportsRenderTextures { get { return true; } }
		public static bool supportsImageEffects { get { return true; } }
		public static bool supports3DTextures { get { return false; } }
		public static bool supportsComputeShaders { get { return false; } }
		public static bool supportsInstancing { get { return false; } }
		public static int supportedRenderTargetCount { get { return 1; } }
		public static bool supportsVertexPrograms { get { return true; } }
		public static bool supportsAccelerometer { get { return true; } }
		public static bool supportsGyroscope { get { return false; } }
		public static bool supportsLocationService { get { return false; } }
		public static bool supportsVibration { get { return true; } }
		public static int maxTextureSize { get { return 2048; } }
		public static string deviceUniqueIdentifier { get { return "0123456789abcdef0123456789abcdef"; } }
		public static string deviceName { get { return "stand-in"; } }
		public static string deviceModel { get { return "Stand-in Phone"; } }

		public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return format != RenderTextureFormat.DefaultHDR && format != RenderTextureFormat.ARGBHalf; }
	}
}
