// Stand-in for the Android launcher's Java side: registers the static Java methods that
// CGlucnIAPInterface reaches through UnityEngine.AndroidJNI, so the calls land in BillingStandIn.
using System.Runtime.CompilerServices;
using UnityEngine;

public static class BillingJni
{
	private const string LauncherClass = "com.zenmetor.plugins.AUnityInstaller.UnityLauncher";

	[ModuleInitializer]
	public static void Register()
	{
		EngineHost.RegisterJavaStaticMethod(LauncherClass, "InCommand", args =>
			BillingStandIn.InCommand(AndroidJNI.GetStringUTFChars(args[0].l), AndroidJNI.GetStringUTFChars(args[1].l)));
		EngineHost.RegisterJavaStaticMethod(LauncherClass, "BuyDynamicProduct", args =>
			BillingStandIn.BuyDynamicProduct(AndroidJNI.GetStringUTFChars(args[0].l), AndroidJNI.GetStringUTFChars(args[1].l), AndroidJNI.GetStringUTFChars(args[2].l)));
	}
}
