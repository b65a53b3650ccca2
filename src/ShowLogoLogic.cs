/*
 * Runs the startup splash. On Start it clears persistent files if the stored build version
 * differs, checks game data and starts an internet check. OnFadeFinished runs at the end of each
 * fade, switching between showing a logo and stepping to the next one. After the last logo it
 * shows a one-time warning. The next call, through OnApologizeSkip, shows the loading screen and
 * loads the connection scene, or in offline builds the tutorial mission or the lobby.
 */
using UnityEngine;
using System.Collections;
using SelroVan.GameData;
using SelroVan.Operations;
using System;

public class ShowLogoLogic : MonoBehaviour
{
	public UIPanel panel;

	public GameObject screen;

	public UITexture texture;

	public Texture[] texturesToShow;

	public GameObject loadingScreen;
	public GameObject loadingScreenAnimation;

	public GameObject warning;

	private int _index = 0;
	private bool _isVisible = false;

	private float _apologizeTimer = 0.0f;
	private bool _needToWarn = true;

	public void Start()
	{
		// A missing or different saved version wipes persistent files and reports the old value to
		// analytics.
		string savedVersion = PlayerPrefs.GetString("build_version", null);
		if (!"1.0.0".Equals(savedVersion))
		{
			PlayerPrefs.SetString("build_version", "1.0.0");
			PlayerPrefs.Save();

			Utils.DeleteAllPersistentFiles();

			SingletonCrossScene<AnalyticsHelper>.Instance().OnGameVersionUpdate(savedVersion);
		}

		GameDataManager.CheckDataIsLoaded();

		StartCoroutine(CheckInternetConnection());

		SingletonCrossScene<Notifications>.Instance();

		_isVisible = false;
		UIUtils.SetActive(screen, false);

		SingletonCrossScene<AnalyticsHelper>.Instance().OnAppLaunch();
			
		Utils.UpdateTargetFPS();
	}

	IEnumerator CheckInternetConnection()
	{
		return DeviceInfo.CheckInternetConnection();
	}

	public void OnFadeFinished()
	{
		if (_isVisible)
		{
			// A shown logo just finished; step to the next texture, and the toggle below hides the
			// screen.
			_index++;
		}
		else
		{
			// All logos done: with two textures this branch is reached on the fifth call.
			if (_index >= texturesToShow.Length)
			{
				panel.alpha = 1;
					
				// The first arrival shows the warning and stops; the flag is then cleared, so the
				// call made from OnApologizeSkip goes on to loading.
				if (NeedToWarnUser())
				{
					return;
				}

				UIUtils.SetActive(loadingScreen, true);
				UIUtils.SetActive(loadingScreenAnimation, true);

				if (!Constants.IS_OFFLINE_BUILD)
				{
					ApplicationWrapper.LoadLevel("ConnectionScene");
				} else
				{
					// Until the tutorial is passed, the offline build loads a local account and
					// starts the tutorial mission; afterwards it goes straight to the lobby.
					if (!ConnectionLogic.IsTutorialPassed()) //pass this once
					{
						GameDataManager.CheckDataIsLoaded();
						ServerRequest.isOfflinePlay = true;
						ServerRequest.isTutorial = true;
						ServerRequest.account = Utils.LoadAccount();
						SceneLoaderLogic.LoadScene(MissionsDB.Get(GameParameters.tutorialMissionId).sceneName);
					} else
					{
						SceneLoaderLogic.LoadScene("Lobby");
					}
				}

				return;
			}
			
			UIUtils.SetActive(loadingScreen, false);
			UIUtils.SetActive(texture.gameObject, true);
			texture.mainTexture = texturesToShow[_index];
		}

		_isVisible = !_isVisible;
		UIUtils.SetActive(screen, _isVisible);
	}

	bool NeedToWarnUser()
	{
		bool needToWarn = _needToWarn;
		if (needToWarn)
		{
			UIUtils.SetActive(texture.gameObject, false);
			UIUtils.SetActive(warning, true);
			_needToWarn = false;
			// Resets the timer so it measures how long the warning stayed on screen, which is
			// reported on the first skip.
			_apologizeTimer = 0.0f;
		}

		return needToWarn;
	}

	public void OnApologizeSkip()
	{
		if (PlayerPrefs.GetInt("early_access_shown", 0) == 0)
		{
			PlayerPrefs.SetInt("early_access_shown", 1);
			SingletonCrossScene<AnalyticsHelper>.Instance().OnEarlyAccessShownFirstTime(_apologizeTimer);
		}

		OnFadeFinished();
	}

	void Update()
	{
		_apologizeTimer += Time.deltaTime;
	}
}
