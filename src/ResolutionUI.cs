/*
 * Builds one button for each distinct screen width and height from Screen.resolutions, capped at
 * maxButtonsCount. It highlights the button matching the current screen size and switches
 * resolution on click. Each button's name holds its index into both _resolutions and _buttons, and
 * OnResolutionClick parses it back.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResolutionUI : MonoBehaviour {
	public int maxButtonsCount = 8;
	public GameButtonUI buttonPrefab;
	public UIGrid buttonsGrid;
	
	private List<GameButtonUI> _buttons = new List<GameButtonUI>();
	private List<Res> _resolutions = new List<Res>();
	
	public void Start() {
		// The prefab is enabled while cloning so the clones start active, then hidden again once
		// the loop ends.
		buttonPrefab.gameObject.SetActive(true);
		InitAvailableResolutions();
		Res current = new Res(Screen.width, Screen.height);
		for (int i = 0; i < _resolutions.Count; ++i) {
			Res res = _resolutions[i];
			GameButtonUI button = GameObject.Instantiate(buttonPrefab) as GameButtonUI;
			button.SetText(res.ToString());
			// OnResolutionClick parses this name with int.Parse, so a sender with a non-numeric
			// name throws.
			button.name = i.ToString();
			button.gameObject.ParentTo(buttonsGrid.transform);
			_buttons.Add(button);
			button.SetHighlight(res.width == current.width && res.height == current.height);
		}
		buttonPrefab.gameObject.SetActive(false);
		buttonsGrid.repositionNow = true;
	}
	
	public void OnResolutionClick(GameObject sender) {
		_buttons.ForEach(b => b.SetHighlight(false));
		int index = int.Parse(sender.name);
		if (index >= 0 && index < _resolutions.Count) {
			_buttons[index].SetHighlight(true);
			// Keeps the current full-screen mode.
			Screen.SetResolution(_resolutions[index].width, _resolutions[index].height, Screen.fullScreen);
		}
	}
	
	private void InitAvailableResolutions() {
		_resolutions.Clear();
		Resolution[] resolutions = Screen.resolutions;
		foreach (Resolution res in resolutions) {
			Res r = new Res(res.width, res.height);
			// Entries of the same size, such as different refresh rates, are added only once.
			if (_resolutions.Exists(o => o.width == r.width && o.height == r.height)) {
				continue;
			}
			_resolutions.Add(r);
		}
		// Removes from the front, keeping the last entries: ten sizes with a cap of 8 drop the
		// first two.
		while (_resolutions.Count > maxButtonsCount) {
			_resolutions.RemoveAt(0);
		}
	}
	
	private class Res {
		public int width = 0;
		public int height = 0;
		
		public Res(int w, int h) {
			width = w;
			height = h;
		}
		
		public override string ToString() {
			return string.Format("{0}X{1}", width.ToString(), height.ToString());
		}
	}
}
