/*
 * Shows the armor picker and active frame on focus and hides both when focus is lost.
 */
using UnityEngine;

public class SelectArmorUI : MonoBehaviour {
	public GameObject armorPicker;
	public GameObject activeFrame;
	
	public void OnFocus() {
		UIUtils.SetActive(armorPicker, true);
		UIUtils.SetActive(activeFrame, true);
	}
	
	public void OnFocusLost() {
		UIUtils.SetActive(armorPicker, false);
		UIUtils.SetActive(activeFrame, false);
	}
}
