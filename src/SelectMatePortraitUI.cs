/*
 * Switches between the portrait with its icon and the no-portrait placeholder; the level label and
 * panel are not touched here.
 */
using UnityEngine;

public class SelectMatePortraitUI : MonoBehaviour {
    public UITexture portrait;
    public UILabel levelLabel;
    public UISprite icon;
	public GameObject levelPanel;
	public GameObject noPortraitVisual;
	
    public void SetNoPortrait(bool isNoPortrait) {
        UIUtils.SetActive(portrait.gameObject, !isNoPortrait);
        UIUtils.SetActive(icon.gameObject, !isNoPortrait);
		UIUtils.SetActive(noPortraitVisual, isNoPortrait);
    }
}
