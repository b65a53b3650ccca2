using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SelroVan.GameData;
using SelroVan.Operations;
using UnityEngine;

/// <summary>
/// The lobby's screen switcher: one screen shown at a time (its frame, control tabs and screen tabs with it),
/// back returns to the screen before, the default (main) screen is the bottom of the history. Also the lobby's
/// popup line and online status, and once it is set up the server's offers and info events.
/// </summary>
public partial class LobbyUI : SingletonOneScene<LobbyUI>
{
    public SwitchableScreen defaultScreen;
    public PvpSearchScreenUI screenPvpSearch;
    public UILabel statusLabel;
    public PopupMessageUI popup;
    public GameObject controlTabs;
    /// <summary>Tab panels by SwitchableScreen.TabsPanelType (Armory, CardsAndDecks, Help).</summary>
    public GameObject[] screenTabs = new GameObject[0];
    public MessageBox messageBox;
    public ProgressDialogUI progressDialog;
    public EventMessageBox eventMessageBox;

    private const string STARTER_PACK_ID = "suggestion.starter.pack";

    private SwitchableScreen _current;
    private readonly Stack<SwitchableScreen> _history = new Stack<SwitchableScreen>();
    private bool _initialized;

    /// <summary>Leaves the screen shown while loading (none allowed) for the default screen.</summary>
    public void Init(SwitchableScreen loadingScreen)
    {
        MessageBox.SetInstance(messageBox);
        ProgressDialogUI.SetInstance(progressDialog);
        _current = loadingScreen;
        _history.Clear();
        ActivateScreen(defaultScreen);
        _history.Clear();
        // every screen is prepared: some are set up before they show (a mate's upgrades from the squad screen)
        foreach (SwitchableScreen screen in GetComponentsInChildren<SwitchableScreen>(true))
        {
            screen.CheckPrepared();
        }
        _initialized = true;
        RequestOffersAndInfoEvents();
    }

    /// <summary>The server's offers, the starter pack on its screen and any other on the special offer's (each shows its
    /// time left in the lobby; the first that may, opens itself), then its info events (a veteran's only when due).</summary>
    private void RequestOffersAndInfoEvents()
    {
        ServerRequest.RequestSuggestions(response =>
        {
            bool canShowNow = true;
            foreach (SuggestionState suggestion in ((ReceiveSuggestionResponse)response).suggestions)
            {
                StarterPackScreenUI screen = GetComponentsInChildren<StarterPackScreenUI>(true).FirstOrDefault(s => s is SpecialOfferScreenUI != (suggestion.strId == STARTER_PACK_ID));
                if (screen != null && screen.OnDataResponse(suggestion, canShowNow))
                {
                    canShowNow = false;
                    ServerRequest.ReportShowedSuggestion(suggestion.strId, GetComponentInChildren<ShopScreenUI>(true).OnReceiveShowedSuggestionResponse);
                }
            }
        });
        ServerRequest.RequestInfoEvents(response =>
        {
            foreach (InfoEventsResponse.InfoEvent e in ((InfoEventsResponse)response).infoEvents)
            {
                if (!VeteranInfoEventsManager.IsVeteranInfoEvent(e.titleTextId) || VeteranInfoEventsManager.NeedToShowVeteranInfoEvent(e.titleTextId))
                {
                    eventMessageBox.Show(true, e.titleTextId, e.contentTextId, e.imageUrl, e.linkUrl, e.linkTextId, false);
                }
            }
        });
    }

    public void SetStatusText(string text)
    {
        if (statusLabel != null)
        {
            statusLabel.text = text;
        }
    }

    public string GetCurrentScreenName()
    {
        return _current != null ? _current.name : "";
    }

    /// <summary>Shows a screen in place of the current one, which is remembered for back; the current screen
    /// itself only when force. A screen may refuse in PreActivateScreen.</summary>
    public void ActivateScreen(SwitchableScreen screen, bool force = false)
    {
        if (screen == null || (screen == _current && !force) || !screen.PreActivateScreen())
        {
            return;
        }
        SwitchableScreen previous = _current;
        _current = screen;
        if (previous != null && previous != screen)
        {
            previous.Deactivate();
            if (screen == defaultScreen)
            {
                _history.Clear();
            }
            else
            {
                _history.Push(previous);
            }
        }
        screen.BeginActivation();
        screen.Activate();
    }

    /// <summary>Shows the screen once the lobby is set up (screens that open themselves at start).</summary>
    public IEnumerator ActivateScreenCoroutine(SwitchableScreen screen)
    {
        while (!_initialized)
        {
            yield return null;
        }
        ActivateScreen(screen);
    }

    /// <summary>Back: the screen before the current one, else the default screen.</summary>
    public void CloseCurrentScreen()
    {
        SwitchableScreen back = _history.Count > 0 ? _history.Pop() : defaultScreen;
        int depth = _history.Count;
        ActivateScreen(back);
        while (_history.Count > depth)
        {
            _history.Pop();
        }
    }

    public void ShowControlTabs(bool visible)
    {
        UIUtils.SetActive(controlTabs, visible);
    }

    public void ShowSwitchableScreenTabs(SwitchableScreen.TabsPanelType type)
    {
        for (int i = 0; i < screenTabs.Length; i++)
        {
            UIUtils.SetActive(screenTabs[i], i == (int)type);
        }
    }

    /// <summary>A short message over the lobby (text id).</summary>
    public static void ShowPopup(string textId)
    {
        LobbyUI lobby = Instance();
        if (lobby != null && lobby.popup != null)
        {
            lobby.popup.ShowDialog(true, textId);
        }
    }

    /// <summary>The current screen is told the rewards were seen (its counts may have changed).</summary>
    public void OnRewardsDialogClose()
    {
        if (_current == null)
        {
            return;
        }
        _current.SendMessage("OnRewardsDialogClose", SendMessageOptions.DontRequireReceiver);
        Frame frame = _current.GetFrameInstance();
        if (frame != null)
        {
            frame.UpdateCash(true);
        }
    }

    /// <summary>Back on the main screen: asks whether to leave the game.</summary>
    public void OnQuitGameClick()
    {
        MessageBox.ShowMessage("exit_game_text", null, null, "button_ok", Application.Quit, "button_cancel");
    }
}
