/*
 * Exposes the abort function of the native ZenmetorDiagnostics library to managed code through
 * P/Invoke.
 */
using System.Runtime.InteropServices;

namespace Zenmetor.Diagnostics.Internal
{
	public static class NativeAPI
	{
		private const string __importName = "ZenmetorDiagnostics";

		[DllImport(__importName,EntryPoint="Zenmetor_Diagnostics_Abort")] public static extern void Zenmetor_Diagnostics_Abort();
	}
}
