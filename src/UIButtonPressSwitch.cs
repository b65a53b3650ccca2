/*
 * Sets target to state while pressed and to the opposite on release.
 */
using UnityEngine;

public class UIButtonPressSwitch : MonoBehaviour
{
    public GameObject target;

    public bool state = true;

    public void OnPress(bool isPressed)
    {
        UIUtils.SetActive(target, isPressed ? state : !state);
    }
}
