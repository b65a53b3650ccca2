/*
 * Keeps the twin's active state matching this object's, or the opposite when inverse is set,
 * through UIUtils.SetActive.
 */
using UnityEngine;

public class TwinObject : MonoBehaviour {

    public bool inverse;
    public GameObject twin;

    void OnEnable() {
        UIUtils.SetActive(twin, !inverse, false);
    }

    void OnDisable() {
        UIUtils.SetActive(twin, inverse, false);
    }
}
