/*
 * Static logging gate: a call is printed only when enabled is true, the user filter matches, and
 * DebugMaster.LOGS_LEVEL reaches the method's threshold (3 for logs, 2 for warnings, 1 for
 * errors). CurrentUser is filled lazily from GetUserName, which returns "all", so by default
 * messages for every user pass.
 */
using UnityEngine;

public static class Utils {
	private static string _currentUser ;
	public static string CurrentUser {
		get {
			// An empty string also triggers the refill, so setting CurrentUser to empty restores
			// the default on the next read.
			if ( _currentUser == null || _currentUser == System.String.Empty)
				_currentUser = GetUserName() ;
			return _currentUser ;
		}
		set {
			_currentUser = value ;
		}
	}
	public static bool enabled = true ;
	public static void Log(object o, UtilsLogUser user = UtilsLogUser.all){
		if (!enabled) return ;
		if (user == UtilsLogUser.all || CurrentUser == "all" || CurrentUser == user.ToString()){
			// UnityEngine.Object arguments are also passed as log context, so clicking the console
			// entry selects that object.
			if (o is Object){
                if (DebugMaster.LOGS_LEVEL >= 3)
				    Debug.Log(GetPrefix() + o.ToString(), (Object)o) ;
			} else {
                if (DebugMaster.LOGS_LEVEL >= 3)
                    Debug.Log(GetPrefix() + o.ToString()) ;
			}
		}
	}

	public static void LogWarning(object o, UtilsLogUser user = UtilsLogUser.all){
		if (!enabled) return ;
		if (user == UtilsLogUser.all || CurrentUser == "all" || CurrentUser == user.ToString()){
			if (o is Object){
                if (DebugMaster.LOGS_LEVEL >= 2)
				    Debug.LogWarning(GetPrefix() + o.ToString(), (Object)o) ;
			} else {
                if (DebugMaster.LOGS_LEVEL >= 2)
                    Debug.LogWarning(GetPrefix() + o.ToString()) ;
			}
		}
	}
	
	public static void LogError(object o, UtilsLogUser user = UtilsLogUser.all) {
		if (!enabled) return ;
		if (user == UtilsLogUser.all || CurrentUser == "all" || CurrentUser == user.ToString()) {
			if (o is Object){
                if (DebugMaster.LOGS_LEVEL >= 1)
				    Debug.LogError(GetPrefix() + o.ToString(), (Object)o) ;
			} else {
                if (DebugMaster.LOGS_LEVEL >= 1)
                    Debug.LogError(GetPrefix() + o.ToString()) ;
			}
		}
	}

	public static string GetUserName() {
		string userName = "all";
		return userName.ToLower();
	}
	
	private static string GetPrefix() {
		// Uses GetUserName rather than CurrentUser, so the prefix stays "[all] " even after
		// CurrentUser is set.
		return "[" + GetUserName() + "] ";
	}
}
