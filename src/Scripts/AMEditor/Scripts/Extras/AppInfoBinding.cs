/*
 * Calls the native _getAppVersion through DllImport, only when running as an iOS player; elsewhere
 * nothing happens.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class AppInfoBinding {

    [DllImport ("__Internal")]
    private static extern void _getAppVersion();

    public static void getAppVersion() {
        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            _getAppVersion();
        }
    }
}
