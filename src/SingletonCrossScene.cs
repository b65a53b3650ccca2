using UnityEngine;

/// <summary>
/// One object of T for the whole run: Instance() finds it, or creates it on a new object, and keeps it across
/// scene loads.
/// </summary>
public class SingletonCrossScene<T> : MonoBehaviour
where T : MonoBehaviour {

    public static T Instance() {
        if (_instance == null) {
            _instance = (T)FindObjectOfType(typeof(T));
            if (_instance == null) {
                _instance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            DontDestroyOnLoad(_instance.gameObject);
        }
        return _instance;
    }

    private static T _instance;
}
