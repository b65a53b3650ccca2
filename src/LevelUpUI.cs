/*
 * Level-up banner that shows the new level, plays an effect, and runs the caller's callback when
 * OnEnd is invoked. Awake replaces effectPrefab with a hidden instance parented under the panel,
 * so later calls toggle that instance rather than the asset.
 */
using UnityEngine;

public class LevelUpUI : MonoBehaviour {
	public UILabel levelLabel;
	public UIPanel panel;
	public GameObject effectPrefab;

	private System.Action _onAnimationEnd;
	private bool _init;
	
	void Awake() {
		effectPrefab = GameObject.Instantiate(effectPrefab) as GameObject;
		Utils.ParentTo(effectPrefab, panel.transform);
		effectPrefab.SetActive(false);
	}

	public void Show (int level, System.Action onAnimationEnd) {
		// _init stays true while Show runs, so an OnEnd triggered during activation returns
		// without running the callback or hiding the banner.
		_init = true;
		_onAnimationEnd = onAnimationEnd;
		levelLabel.text = LocalizationUtils.LocalizeText("label_levelup_level", level);
		UIUtils.SetActive(gameObject, true);
		effectPrefab.SetActive (true);
		_init = false;
	}

	public void OnEnd() {
		if(_init) {
			return;
		}

		// The callback runs before the banner and effect are hidden.
		if (_onAnimationEnd != null) {
			_onAnimationEnd ();
		}

		UIUtils.SetActive(gameObject, false);
		effectPrefab.SetActive (false);
	}
}
