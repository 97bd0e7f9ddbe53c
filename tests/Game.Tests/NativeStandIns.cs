// Test setup: loads the native plug-ins' stand-ins (stubs/Gigya: Gigya, analytics, QR download) so the engine's Java bridge finds them.
using System.Runtime.CompilerServices;

namespace Game.Tests
{
	static class NativeStandIns
	{
		// runs when the test assembly loads, before any test
		[ModuleInitializer]
		internal static void Load()
		{
			RuntimeHelpers.RunClassConstructor(typeof(GigyaStandIn.GigyaNative).TypeHandle);
		}
	}
}
