/*
 * Lock overlay for one armor type that plays an unlock animation once the account unlocks that
 * armor, and remembers in PlayerPrefs that the unlock was seen. Setup either hides the lock at
 * once or leaves it visible. Update then polls the account and launches the animation.
 * LockAnimationEnded, when called, stores the seen flag, hides the lock and releases input
 * capture.
 */
using System;
using UnityEngine;
using static SelroVan.GameData.AccountData;

public class ArmorLockUI : MonoBehaviour {
	public Action animStartCallback;
	public Action animEndCallback;
	public bool dontStartAnimation;

	private ArmorType _type;
	private bool _unlockWatchEnabled = true;

	public void Setup(ArmorType type, Action callback = null) {
		_type = type;
		animStartCallback = callback;

		// The default armor type is treated as having no lock, so the overlay is hidden and the
		// start callback fires immediately.
		if (type == default(ArmorType)) {
			gameObject.SetActive(false);
			SendCallback(animStartCallback);
			return;
		}
		
		// A still-locked armor keeps the overlay shown, and the seen flag is not consulted.
		if (!ServerRequest.account.IsArmorUnlocked(type)) {
			return;
		}
		
		// Lock was seen. No animation needed.
		string key = "lobby_unlock_seen_" + NGUITools.GetHierarchy(gameObject) + _type.ToString();
		if (PlayerPrefs.GetInt(key, 0) != 0) {
			gameObject.SetActive(false);
			SendCallback(animStartCallback);
		}
	}
	
	public void Update() {
		// Once Setup deactivates the object, Update no longer runs, so an already seen lock never
		// replays.
		if(!_unlockWatchEnabled || dontStartAnimation) {
			return;
		}
		
		if(ServerRequest.account.IsArmorUnlocked(_type)) {
			_unlockWatchEnabled = false;
			LaunchAnimation();
		}
	}
	
	public void LockAnimationEnded() {
		// Lock was seen. No animation needed in the future.
		string key = "lobby_unlock_seen_" + NGUITools.GetHierarchy(gameObject) + _type.ToString();
		PlayerPrefs.SetInt(key, 1);
		PlayerPrefs.Save();
		
		gameObject.SetActive(false);
		SendCallback(animEndCallback);

		if (UICamera.fixedInputHandler == gameObject) {
			UICamera.fixedInputHandler = null;
		}
	}
	
	public void LaunchAnimation() {
		SendCallback(animStartCallback);
		transform.GetChild (0).gameObject.SetActive (true);
		GetComponent<UISprite> ().enabled = false;
		// While animating, this object captures all UI input; LockAnimationEnded clears the
		// capture only if it still points here.
		UICamera.fixedInputHandler = gameObject;
	}
	
	private void SendCallback(Action callback) {
		if(callback != null) {
			callback();
		}
	}
}
