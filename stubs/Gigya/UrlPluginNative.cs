// Stand-in for the Java class com.you.UnityUrlPlugin (the app's native plug-in that lists the apps on the device, for the GPS spoof check): answers from the device stand-in (UnityEngine.AndroidDevice).
using UnityEngine;

namespace GigyaStandIn
{
	[AndroidJavaStandIn("com.you.UnityUrlPlugin")]
	public static class UrlPluginNative
	{
		/// <summary>The packages installed on the device, one a line, as the package manager lists them to the activity.</summary>
		public static string getActivities(AndroidJavaObject activity)
		{
			string apps = string.Join("\n", AndroidDevice.InstalledPackages);
			Debug.Log("[UnityUrlPlugin stand-in] getActivities() -> " + apps.Replace('\n', ' '));
			return apps;
		}
	}
}
