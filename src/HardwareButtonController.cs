/*
 * Cross-scene handler for the settings and cancel keys that routes each press through three
 * registries: popups, back actions and per-screen listeners. Outside tutorial mode, each press
 * calls HandleEscapeEvent until it returns true. It first pops the newest popup and hides it if
 * still active; otherwise it pops and runs the newest back action. Failing that, it opens the
 * in-game menu for a settings press during gameplay, or applies a lobby rule chosen by the current
 * screen name. Popups and back actions are used as stacks, and Reset empties both but keeps the
 * named listeners.
 */
using UnityEngine;
using System.Collections.Generic;

public class HardwareButtonController : SingletonCrossScene<HardwareButtonController> {
	private Dictionary<string, FuncBack> _listeners = new Dictionary<string, FuncBack>();
	private List<GameObject> _popups = new List<GameObject>();
	private List<FuncBack> _back_actions = new List<FuncBack>();
    private bool _isTutorial;

    public bool isTutorial
    {
        get => _isTutorial;
        set => _isTutorial = value;
    }
	
	public void Subscribe(string name, FuncBack listener) {
		// Assigning through the indexer replaces any listener already stored under the same name.
		_listeners[name] = listener;
	}

    public void Init()
    {
    }
	
	public void Subscribe(GameObject popup) {
		// A popup already listed keeps its old position, so subscribing it again does not move it
		// to the top.
		if (!_popups.Contains(popup)) {
			_popups.Add(popup);
		}
	}
	
	public void Subscribe(FuncBack act) {
		_back_actions.Add(act);
	}
	
	public void Unsubscribe(string name) {
		if (_listeners.ContainsKey(name)) {
			_listeners.Remove(name);
		}
	}
	
	public void Unsubscribe(GameObject popup) {
		_popups.Remove(popup);
	}
	
	public void Unsubscribe(FuncBack act) {
		_back_actions.Remove(act);
	}
	
	void Update() {
		KeyboardManager keyboardManager = SingletonOneScene<KeyboardManager>.Instance();
		if(keyboardManager == null) { return; }
		bool settingsPressed = keyboardManager.IsKeyBindPressed(KeyboardManager.KeyBind.KeySettings);
		bool cancelPressed = keyboardManager.IsKeyBindPressed(KeyboardManager.KeyBind.KeyCancel);
		if(settingsPressed || cancelPressed) {
            if (!_isTutorial)
            {
                // Stale popup entries make HandleEscapeEvent return false and are dropped one per
                // pass; every other path returns true. With [A active, B destroyed], the first
                // pass removes B, and the second hides A and stops.
                while (!HandleEscapeEvent()) { }
            }
		}
	}

	public void OnDialogEvent(CEvent e) {
		// Only Confirm quits the application; every other return value is ignored.
		switch ((InstantiateMessageBoxScreen.ReturnValue)e.data) {
			case InstantiateMessageBoxScreen.ReturnValue.Confirm:
				Application.Quit();
				break;
			default:
				break;
		}
	}

	public void Reset() {
		_popups.Clear();
		_back_actions.Clear();
	}

	private bool HandleEscapeEvent() {
		if (_popups.Count > 0) {
			SingletonOneScene<KeyboardManager>.Instance().IgnoreAltCancelKey(false);
			GameObject popup = _popups[_popups.Count - 1];
			_popups.RemoveAt(_popups.Count - 1);
			if(popup != null && popup.activeSelf) {
				// The popup now on top is left as it is: one destroyed or hidden on purpose is
				// dropped by a later escape.
				popup.SetActive(false);
				return true;
			}
			return false;
		} else if (_back_actions.Count > 0) {
			FuncBack back = _back_actions[_back_actions.Count - 1];
			_back_actions.RemoveAt(_back_actions.Count - 1);
			back();
			return true;
		}

        // This branch reacts only to the settings key, not to cancel.
        if (SingletonOneScene<GameLogic>.IsExists() && SingletonOneScene<KeyboardManager>.Instance().IsKeyBindPressed(KeyboardManager.KeyBind.KeySettings))
        {
            SingletonOneScene<GameLogic>.Instance().gameUi.OnMenuClick();
            return true;
        }

		// Lobby actions
		if (SingletonOneScene<LobbyUI>.IsExists()) {
			string screenName = SingletonOneScene<LobbyUI>.Instance().GetCurrentScreenName();
			// On the lobby's default screen the key starts the quit prompt; on any other screen it
			// calls that screen's listener.
			if (screenName == SingletonOneScene<LobbyUI>.Instance().defaultScreen.name) {
				SingletonOneScene<LobbyUI>.Instance().OnQuitGameClick();
			} else if (_listeners.ContainsKey(screenName)) {
				_listeners[screenName]();
			} else {
				Debug.LogError("Window " + screenName + " is null");
			}
			return true;
		}
		// Returning true when nothing matched ends the retry loop in Update.
		return true;
	}

}
