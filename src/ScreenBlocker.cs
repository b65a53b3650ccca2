/*
 * Keeps a static reference to a ScreenBlocker that SetInstance sets; IsExists reports whether it
 * is set. Any ScreenBlocker being destroyed clears the reference, whichever instance was stored.
 */
using UnityEngine;

public class ScreenBlocker : MonoBehaviour {
	private static ScreenBlocker _instance = null;
	
	public static void SetInstance(ScreenBlocker instance) {
		_instance = instance;
	}

	public void OnDestroy() {
		_instance = null;
	}
	
	public static bool IsExists() {
		return _instance != null;
	}
}
