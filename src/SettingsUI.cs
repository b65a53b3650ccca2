/*
 * Backs a settings screen whose toggles and volume sliders read and write PlayerPrefs flags
 * through static helpers, so other code can query the same settings without an instance. Toggle
 * handlers flip the stored value, save it, mirror the new state on the button highlight, and then
 * notify whichever scene object depends on it. Start pulls every stored value and the current
 * account fields into the widgets. Update keeps the fullscreen/windowed pair in step with
 * Screen.fullScreen every frame. The account-reset flow runs dialog, typed-ID check, server
 * request, then a delayed cleanup of prefs and a reload of the connection scene.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using SelroVan.GameData;
using SelroVan.Operations;

public class SettingsUI : SwitchableScreen
{
    /// <summary>
    /// Channels of volume settings; the numeric values double as indexes into volumeSliders, and
    /// Max is only the count used to size that array.
    /// </summary>
    public enum SoundType
    {
        Master = 0,
        Music,
        SoundEffect,
        AmbientSound,
        Max
    }

    public Transform parentWindow;
    public GameObject creditsDialog;
    public LanguagesUI languagesDialog;
    public UITexture movieTexture;
    public AudioSource movieAudio;
    public GameObject moviePlayer;
    public GameObject uiToHide;
    public GameButtonUI qualityButton;
    public GameButtonUI gridButton;
    public GameButtonUI endTurnDialogButton;
    public GameButtonUI combatCameraZoomButton;
    public UILabel userName;
    public UILabel userId;
    public UILabel pvpRating;
    public GameButtonUI fullscreenToggle;
    public GameButtonUI windowedToggle;
    public GameObject resetAccountDialog;
    public UIInput userIdInput;
    private bool _startPlayIntro = false;
    public float buttonHeight = 120f;
    public float longMenuScale = 0.9f;
    /// <summary>
    /// One slot per SoundType, indexed by its integer value; empty slots are skipped by both the
    /// read and write paths.
    /// </summary>
    public UISlider[] volumeSliders = new UISlider[(int)SoundType.Max];
    
    /// <summary>
    /// Used as the rating page base when the localized rating address does not contain "http"; the
    /// account id is appended to it.
    /// </summary>
    public string defaultRatingURL = "http://www.pc.game.example/#/rating/";
    public string defaultGameURL = "http://www.game.example/";
    public string defaultTalrinixURL = "http://www.studio.example/";
    public string defaultSupportURL = "http://www.studio.example/contacts/";
    public string defaultForumURL = "http://www.studio.example/forum/";

    public static void LoadMuteState()
    {
    }

    public static bool IsMuted(SoundType type)
    {
        return false;
    }

    /// <summary>
    /// Zoom defaults to on: a missing key reads as 1.
    /// </summary>
    public static bool IsCombatCameraZoom()
    {
        return PlayerPrefs.GetInt("combat_camera_zoom", 1) == 1;
    }

    /// <summary>
    /// The grid, HD, and haste flags default to off when their key has never been written.
    /// </summary>
    public static bool IsVisibleGrid()
    {
        return PlayerPrefs.GetInt("visible_grid", 0) == 1;
    }

    public static bool IsHDEnabled()
    {
        return PlayerPrefs.GetInt("is_hd", 0) == 1;
    }

    public static bool IsHasteAI()
    {
        return PlayerPrefs.GetInt("haste_ai", 0) == 1;
    }

    public static bool IsShowEndTurnConfirmation()
    {
        // Confirmation defaults to on, and it counts as shown only when the stored value is
        // exactly 1.
        return PlayerPrefs.GetInt("end_turn_confirm", 1) == 1;
    }

    /// <summary>
    /// Static so the grid toggle can be driven from outside this screen; the highlight is set from
    /// the negated current value before the flip, so it already shows the new state.
    /// </summary>
    public static void OnGridButtonClick(GameButtonUI gameButton)
    {
        if (gameButton != null)
        {
            gameButton.SetHighlight(!IsVisibleGrid());    
        }

        PlayerPrefs.SetInt("visible_grid", IsVisibleGrid() ? 0 : 1);
        PlayerPrefs.Save();

        // The grid is refreshed only if a CellMap exists in the loaded scene, so toggling from a
        // menu scene only changes the stored flag.
        var grid = FindObjectOfType( typeof (CellMap) ) as CellMap;
        if (grid != null) grid.UpdateGrid();
    }

    public static void OnHasteAIButtonClick(GameButtonUI gameButton)
    {
        if (gameButton != null)
        {
            gameButton.SetHighlight(!IsHasteAI());
        }

        PlayerPrefs.SetInt("haste_ai", IsHasteAI() ? 0 : 1);
        PlayerPrefs.Save();
        
        // The manager is only marked dirty, and only when the current scene has one.
        if (SingletonOneScene<AIHasteManager>.Instance() != null)
        {
            SingletonOneScene<AIHasteManager>.Instance().SetDirty();
        }
    }

    /// <summary>
    /// The flag is flipped first, and the button is then highlighted when the confirmation is now
    /// hidden; this is the reverse of OnShowEndTurnDialogClick.
    /// </summary>
    public static void OnDontShowEndTurnDialogClick(GameButtonUI gameButton)
    {
        PlayerPrefs.SetInt("end_turn_confirm", IsShowEndTurnConfirmation() ? 0 : 1);
        PlayerPrefs.Save();

        if (gameButton != null)
        {
            gameButton.SetHighlight(!IsShowEndTurnConfirmation());
        }
    }

    /// <summary>
    /// Highlights when the confirmation is now shown, so the button reads as a "show confirmation"
    /// toggle rather than a "don't show" toggle.
    /// </summary>
    public void OnShowEndTurnDialogClick(GameObject sender)
    {
        PlayerPrefs.SetInt("end_turn_confirm", IsShowEndTurnConfirmation() ? 0 : 1);
        PlayerPrefs.Save();

        GameButtonUI gameButton = sender.GetComponent<GameButtonUI>();
        if (gameButton != null)
            gameButton.SetHighlight(IsShowEndTurnConfirmation());
    }

    public void OnCombatCameraZoomClick(GameObject sender)
    {
        // Same flip-then-highlight order: the button reflects the value just saved.
        PlayerPrefs.SetInt("combat_camera_zoom", IsCombatCameraZoom() ? 0 : 1);
        PlayerPrefs.Save();

        GameButtonUI gameButton = sender.GetComponent<GameButtonUI>();
        if (gameButton != null)
        {
            gameButton.SetHighlight(IsCombatCameraZoom());
        }
    }

    public void OnMasterVolumeChanged()
    {
        OnVolumeChanged(SoundType.Master, "volume_master");
    }

    public void OnSoundVolumeChanged()
    {
        OnVolumeChanged(SoundType.SoundEffect, "volume_sound");
    }

    public void OnMusicVolumeChanged()
    {
        OnVolumeChanged(SoundType.Music, "volume_music");
    }

    public void OnAmbVolumeChanged()
    {
        OnVolumeChanged(SoundType.AmbientSound, "volume_amb");
    }

    /// <summary>
    /// Master is always written to prefs, and other channels are written here only when no
    /// SoundManager exists. When a manager exists, a channel's slider value goes straight to its
    /// matching update call. A master change instead re-pushes all three stored channel volumes
    /// from prefs to the manager.
    /// </summary>
    private void OnVolumeChanged(SoundType soundType, String prefString)
    {
        if (volumeSliders[(int)soundType] != null)
        {
            // Reads the slider rather than any argument; a missing slider makes the whole change a
            // no-op.
            float vol = volumeSliders[(int)soundType].value;
            if (soundType == SoundType.Master || !SingletonOneScene<SoundManager>.IsExists())
            {
                PlayerPrefs.SetFloat(prefString, vol);
                PlayerPrefs.Save();
            }
            if (SingletonOneScene<SoundManager>.IsExists())
            {
                if (soundType == SoundType.AmbientSound)
                    SingletonOneScene<SoundManager>.Instance().UpdateAmbSoundVolume(vol);
                else if (soundType == SoundType.Music)
                    SingletonOneScene<SoundManager>.Instance().UpdateMusicVolume(vol);
                else if (soundType == SoundType.SoundEffect)
                    SingletonOneScene<SoundManager>.Instance().UpdateSoundVolume(vol);
                else
                {
                    SingletonOneScene<SoundManager>.Instance().UpdateAmbSoundVolume(GetVolume(SoundType.AmbientSound));
                    SingletonOneScene<SoundManager>.Instance().UpdateMusicVolume(GetVolume(SoundType.Music));
                    SingletonOneScene<SoundManager>.Instance().UpdateSoundVolume(GetVolume(SoundType.SoundEffect));
                }
            }
        }
    }

    /// <summary>
    /// Casts each index to SoundType, so a longer inspector array would map index 4 (Max) to the
    /// master key through GetPrefStringForSound.
    /// </summary>
    private void UpdateVolumeSlider()
    {
        for (int i = 0; i < volumeSliders.Length; i++)
        {
            if (volumeSliders[i] == null)
            { 
                continue; 
            }
            volumeSliders[i].value = GetVolume((SoundType)i);
        }
    }

    /// <summary>
    /// A missing key returns the -1 sentinel and is replaced by full volume, which is stored at
    /// once. For example, on first run "volume_music" is absent, so 1 is saved and returned. Any
    /// stored negative value is also reset to 1.
    /// </summary>
    public static float GetVolume(SoundType type)
    {
        float volume = -1;
        String prefVolumeString = GetPrefStringForSound(type);
        volume = PlayerPrefs.GetFloat(prefVolumeString, -1.0f);
        if (volume < 0)
        {
            volume = 1;
            PlayerPrefs.SetFloat(prefVolumeString, volume);
            PlayerPrefs.Save();
        }
        return volume;
    }

    public static void SetVolume(SoundType type, float volume)
    {
        String prefString = GetPrefStringForSound(type);
        PlayerPrefs.SetFloat(prefString, volume);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Master and any unlisted value such as Max fall through to the master key.
    /// </summary>
    private static String GetPrefStringForSound(SoundType type)
    {
        String prefStr = "volume_master";
        if (type == SoundType.Music)
        {
            prefStr = "volume_music";
        }
        else if (type == SoundType.SoundEffect)
        {
            prefStr = "volume_sound";
        }
        else if (type == SoundType.AmbientSound)
        {
            prefStr = "volume_amb";
        }
        return prefStr;
    }

    /// <summary>
    /// Null-checked widgets let the same component serve layouts that omit some controls.
    /// </summary>
    public void Start()
    {
        // Sound
        UpdateVolumeSlider();

        // Grid
        if (gridButton != null)
        {
            gridButton.SetHighlight(IsVisibleGrid());
        }

        // End turn dialog
        if (endTurnDialogButton != null)
        {
            endTurnDialogButton.SetHighlight(IsShowEndTurnConfirmation());
        }

        // Camera zoom
        if (combatCameraZoomButton != null)
        {
            combatCameraZoomButton.SetHighlight(IsCombatCameraZoom());
        }

        // Account labels stay unchanged when the account is missing or is not AccountData.
        var account = ServerRequest.account as AccountData;  
        if (account != null && userName != null) userName.text = account.name;
        if (account != null && userId != null) userId.text = String.Format("ID:{0}", account.id);
        if (account != null && pvpRating != null) pvpRating.text = String.Format("PvP:{0}", account.pvpRating);

        // Sets the window-mode toggles once before the first Update runs.
        OnFullscreenChanged();
    }

    public void OnGridClick()
    {
        OnGridButtonClick(gridButton);
    }

    /// <summary>
    /// The new quality and the clean_bundles flag are saved before the dialog appears, so choosing
    /// cancel still leaves them stored for the next launch.
    /// </summary>
    public void OnQualityClick()
    {
        var hdOn = !IsHDEnabled();
        qualityButton.SetHighlight(hdOn);
        PlayerPrefs.SetInt("is_hd", hdOn ? 1 : 0);
        PlayerPrefs.SetInt("clean_bundles", 1);
        PlayerPrefs.Save();
        MessageBox.ShowMessage("dialog_text_restart_game_to_apply", null, null,
            "button_restart", OnRestartGameConfirmed,
            "button_cancel", null);
    }

    /// <summary>
    /// Disconnects and clears cooldown listeners before loading the bundle loading scene, which
    /// then starts from the new graphics settings.
    /// </summary>
    public void OnRestartGameConfirmed()
    {
        ServerRequest.Disconnect();
        ApplicationWrapper.ApplyGraphicsSettings();
        SingletonCrossScene<CooldownManager>.Instance().ResetAllCooldownListeners();
        ApplicationWrapper.LoadLevel("BundlesLoadingScene");
    }

    /// <summary>
    /// The parameters are not read; it only saves prefs and asks any existing SoundManager to
    /// reload its settings.
    /// </summary>
    private void SetMute(SoundType type, bool isMute)
    {
        PlayerPrefs.Save();

        if (SingletonOneScene<SoundManager>.IsExists())
        {
            SingletonOneScene<SoundManager>.Instance().UpdateSoundAndMusicSettings(false);
        }
    }

    public void OnCreditsClick()
    {
        // Subscribing the dialog lets the hardware button controller handle it while it is open.
        UIUtils.SetActive(creditsDialog, true);
        SingletonCrossScene<HardwareButtonController>.Instance().Subscribe(creditsDialog);
    }

    public void OnIntroMovieClick()
    {
        // The flag prevents a second playback coroutine while one is running; the completion
        // callback clears it.
        if (!_startPlayIntro)
        {
            _startPlayIntro = true;
            StartCoroutine(Utils.PlayIntroMovie(true, movieTexture, movieAudio, moviePlayer, uiToHide, () =>
            {
                _startPlayIntro = false;
            }));
        }
    }

    public void OnIntroSkip()
    {
        // Assumes the movie texture currently holds a MovieTexture; stopping it lets the playback
        // coroutine end.
        var mt = movieTexture.mainTexture as MovieTexture;  
        mt.Stop();
    }

    public void OnMoreGamesClick()
    {
        const string URL = "http://licensing.publisher.example";
        Application.OpenURL(URL);
    }

    public void OnWHAppLinkClick()
    {
        string url = "https://play.google.com/store/apps/details?id=com.publisher.newsapp";
        
        Application.OpenURL(url);

        // Records the platform name with the analytics helper after opening the store page.
        SingletonCrossScene< AnalyticsHelper >.Instance().OnWHAppLink(Application.platform.ToString());
    }

    public void OnLanguagesClick()
    {
        // Init runs before activation, and the languages dialog's settings object is then hidden.
        languagesDialog.Init();
        UIUtils.SetActive(languagesDialog.gameObject, true);
        UIUtils.SetActive(languagesDialog.settings, false);
    }

    private void OnApplicationPause()
    {
    }

    public void OnCloseSettingsClick()
    {
        UIUtils.SetActive(gameObject, false);
    }

    public void OnAchievementsListClick()
    {
        Social.ShowAchievementsUI();
    }

    public void OnRatingClick()
    {
        string url = LocalizationUtils.LocalizeText("player_rating_url");
        // Any localized value without "http" (a missing translation, for instance) falls back to
        // defaultRatingURL.
        if(!url.Contains("http"))
        {
            url = defaultRatingURL;
        }
        // The account id is appended directly, so the base must end where the id belongs.
        url += ServerRequest.account.id.ToString();
        Application.OpenURL(url);
        SingletonCrossScene< AnalyticsHelper >.Instance().OnOpenSocialNetwork( AnalyticsHelper.SocialNetworks.RatingPage );
    }

    public void OnGameURLClick()
    {
        Application.OpenURL(defaultGameURL);
    }

    public void OnTalrinixURLClick()
    {
        Application.OpenURL(defaultTalrinixURL);
    }

    public void OnSupportURLClick()
    {
        Application.OpenURL(defaultSupportURL);
    }

    public void OnForumURLClick()
    {
        Application.OpenURL(defaultForumURL);
    }

    public void OnStoreClick() 
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.studio.game");
    }
    
    public void OnFullscreenClick(GameObject sender)
    {
        // Any sender other than the fullscreen toggle, including the windowed one, selects
        // windowed mode.
        bool fs = sender == this.fullscreenToggle.gameObject;
        Screen.fullScreen = fs;
    }

    /// <summary>
    /// Highlights are changed only when they differ from the actual mode, so calling this every
    /// frame does no redundant work.
    /// </summary>
    private void OnFullscreenChanged()
    {
        if (fullscreenToggle != null && windowedToggle != null)
        {
            bool isFS = Screen.fullScreen;
            if (fullscreenToggle.IsHighlight() != isFS) { fullscreenToggle.SetHighlight(isFS); }
            if (windowedToggle.IsHighlight() == isFS) { windowedToggle.SetHighlight(!isFS); }
        }
    }

    /// <summary>
    /// Polling catches mode changes made outside this screen, such as the player using a system
    /// shortcut.
    /// </summary>
    void Update()
    {
        OnFullscreenChanged();
    }

    /// <summary>
    /// Does nothing if the input field is missing. Otherwise it focuses the field, lets the
    /// hardware button controller handle the dialog, and makes the keyboard manager ignore the
    /// alternate cancel key while the dialog is open.
    /// </summary>
    public void ShowDialogReset()
    {
        if (userIdInput != null)
        {
            UIUtils.SetActive(resetAccountDialog, true);
            userIdInput.isSelected = true;
            SingletonCrossScene<HardwareButtonController>.Instance().Subscribe(resetAccountDialog);
            SingletonOneScene<KeyboardManager>.Instance().IgnoreAltCancelKey(true);
        }
    }
    
    /// <summary>
    /// Restores the alternate cancel key that ShowDialogReset suppressed.
    /// </summary>
    public void CloseDialogReset()
    {
        UIUtils.SetActive(resetAccountDialog, false);
        SingletonOneScene<KeyboardManager>.Instance().IgnoreAltCancelKey(false);
    }

    /// <summary>
    /// The reset proceeds only when the typed text parses as an integer equal to the current
    /// account id. Otherwise the dialog stays open with the text unchanged.
    /// </summary>
    public void ResetUserAccount()
    {        
        int id = 0;        
        userIdInput.isSelected = false;
        if (int.TryParse(userIdInput.label.text, out id))
        {
            if (ServerRequest.account.id == id)
            {
                CloseDialogReset();
                userIdInput.label.text = string.Empty;                
                ProgressDialogUI.ShowProgress("label_status_connecting", true);
                ServerRequest.ResetAccountProgress(OnResetAccountProgressResponse);
            }
        }
    }
    
    /// <summary>
    /// A failed reset just hides the progress dialog. On success, cleanup waits in a coroutine.
    /// </summary>
    private void OnResetAccountProgressResponse(AbstractResponse response)
    {
        AccountData account = ServerRequest.account as AccountData;
        var resetResp = (ResetAccountProgressResponse)response;

        if (resetResp.isReset)
        {
            Log.Debug(string.Format("Clear all progress UserID: {0}\n UserName: {1}", account.id,
                                                                                          account.name));
            StartCoroutine(DelayedDisconnect());
        }
        else
        {
            ProgressDialogUI.Hide();
        }
    }
        
    /// <summary>
    /// Waits two seconds before cleanup. It then clears local progress prefs, disconnects, and
    /// flags the connection logic to clear the account before reloading the connection scene.
    /// </summary>
    private IEnumerator DelayedDisconnect()
    {
        yield return new WaitForSeconds(2);
        ProgressDialogUI.Hide();
        ResetPrefs();
        ServerRequest.Disconnect();
        ConnectionLogic.shouldClearAccount = true;
        ApplicationWrapper.LoadLevel("ConnectionScene");

    }

    /// <summary>
    /// Removes per-account keys and marks that a reset happened. The keys are written but not saved
    /// here, so they rely on a later PlayerPrefs.Save or a normal application exit.
    /// </summary>
    static void ResetPrefs()
    {
        PlayerPrefs.DeleteKey("last_current_mission_id");
        PlayerPrefs.DeleteKey("last_deck");
        PlayerPrefs.DeleteKey("last_pvp_mate_");
        PlayerPrefs.DeleteKey("first_app_launch");
        PlayerPrefs.DeleteKey("first_pvp_open");
        PlayerPrefs.SetInt("is_account_reset", 1);
    }

}
