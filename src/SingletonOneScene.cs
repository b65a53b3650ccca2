/*
 * Lazily finds the scene's instance of T with FindObjectOfType and caches it. OnSingletonInit is
 * called when the instance is first found. OnDestroy clears the cache so the next lookup searches
 * again, and Instance returns null when no instance exists.
 */
using UnityEngine;

public class SingletonOneScene<T> : MonoBehaviour
where T : MonoBehaviour {

    public static T Instance() {
        if (!IsExists()) {
        }
        return _instance;
    }

    public static bool IsExists() {
        if (_instance == null) {
            _instance = (T)FindObjectOfType(typeof(T));
            if (_instance != null) {
                var singleton = _instance as SingletonOneScene<T>;
                if (singleton != null) {
                    singleton.OnSingletonInit();
                }
            }
        }
        return _instance != null;
    }

    protected virtual void OnSingletonInit() {
    }

    protected virtual void OnDestroy() {
        _instance = null;
    }

    private static T _instance;

}
