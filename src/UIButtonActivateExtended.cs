/*
 * On click, sets target's active state to state when a target is assigned.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Extension/Button Activate Extended")]
public class UIButtonActivateExtended : MonoBehaviour
{
	public GameObject target;
    public bool state = true;
	
    void OnClick ()
	{
		if (target != null)
            UIUtils.SetActive(target, state);
	}
}
