/*
 * Tabbed help panel in which each tab shows a localized header and text and loops a movie loaded
 * from Resources. Enabling it opens the first tab. Tab clicks are ignored from the moment a tab is
 * chosen until PlayHelpMovie finishes, because _blockInput stays true for that time. Disabling
 * stops and unloads the current movie.
 */
using UnityEngine;
using System.Collections;

public class HelpMenu : MonoBehaviour {
	[System.Serializable]
	public class HelpMenuItem {
		public string videoPath;

		public string headerId;

		public string textId;
	}

	[SerializeField]
	private UITexture tex;
	
	[SerializeField]
	private UILabel headerText;

	[SerializeField]
	private UILabel helpText;

	[SerializeField]
	private HelpMenuItem[] helpMenuPages;

	[SerializeField]
	private ButtonReference[] tabs;

	private MovieTexture _movieTexture;

	private bool _blockInput;

	public void OnEnable() {
		_blockInput = false;
		OnTabClickByIndex(0);
	}

	public void OnDisable() {
		if (_movieTexture != null) {
			_movieTexture.Stop();
			Resources.UnloadAsset(_movieTexture);
		}
	}
	
	public void OnTabClick (GameObject sender) {
		if(sender != null && !_blockInput) {
			int index = -1;
			// The sender's name must be the tab index. TryParse sets index to 0 when parsing
			// fails, so a button named "Tab" opens the first page.
			int.TryParse (sender.name, out index);
			if(index >= 0 && index < tabs.Length && index < helpMenuPages.Length) {
				OnTabClickByIndex (index);
			}
		}
	}

	public void OnTabClickByIndex(int index) {
		for (int i = 0, length = tabs.Length; i < length; i++) {
			// The selected tab is disabled and every other tab is enabled.
			tabs[i].instance.SetEnabled(i != index);
		}
		
		_blockInput = true;
		
		headerText.text = Localization.Get (helpMenuPages[index].headerId);
		helpText.text = Localization.Get (helpMenuPages[index].textId);
		
		StartCoroutine (PlayHelpMovie(helpMenuPages[index].videoPath));
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	IEnumerator PlayHelpMovie(string path) {
		// Loading waits two frames after the header and text are set.
		yield return null;
		yield return null;
		
		if (_movieTexture != null) {
			// The previous movie is unloaded before the next one is loaded.
			Resources.UnloadAsset(_movieTexture);
		}
		
		_movieTexture = Resources.Load<MovieTexture> (path);
		
		// If nothing loads from the path, the texture keeps its previous content, but input is
		// still unblocked.
		if (_movieTexture != null) {
			tex.mainTexture = _movieTexture;
			_movieTexture.loop = true;
			_movieTexture.Play ();
		}
		
		_blockInput = false;
	}
}
