using System;
using UnityEngine;

/// <summary>
/// Abstract screen on MainScreen GUI.
/// Contain WindowFrame prefab instance like parent for screen.
/// </summary>
public class SwitchableScreen : MonoBehaviour
{
    /// <summary>
    /// Name of the back handler, kept as a string for callers that invoke it by name.
    /// </summary>
    protected const string BACK_FUNCTION_NAME = "OnBackClick";
    public Frame windowFramePrefab;
    public GameObject screenTitle;
    public GameObject screenBackground;
    public GameObject screenInfoOverlay;//overlay of curent screen background by info
    public GameObject[] infoButtonMarkers;
    public bool hideControlPanel;
    public TabsPanelType tabsType = TabsPanelType.None;
    protected Frame windowFrame;
    private bool _isPrepaired = false;

    /// <summary>
    /// Runs on every enable: prepare once, run the activation callback, then register the back
    /// button under the current lobby screen name. The back button is subscribed only while a
    /// LobbyUI exists in the scene.
    /// </summary>
    public void OnEnable()
    {
        CheckPrepared();
        OnActivated();
        if (SingletonOneScene<LobbyUI>.IsExists())
        {
            SingletonCrossScene<HardwareButtonController>.Instance().Subscribe(
                SingletonOneScene<LobbyUI>.Instance().GetCurrentScreenName(),
                OnBackClick);
        }
    }

    /// <summary>
    /// Screen activation callback.
    /// </summary>
    protected virtual void OnActivated()
    {
        // The hint key is per screen object name, so renaming the GameObject shows the hint again.
        var key = GetPrefsStr();
        // The info overlay opens only on the first visit; the flag is written right after, so it
        // shows once per device.
        if (screenInfoOverlay != null && PlayerPrefs.GetInt(key, 0) == 0)
        {
            ShowInfoScreen();
        }
        PlayerPrefs.SetInt(key, 1);
        // Runs after the flag is set, so the markers hide from the first visit on.
        CheckHintButtonMarker();
    }

    /// <summary>
    /// Idempotent: the flag is set before the work, so a nested call during Prepare returns at
    /// once.
    /// </summary>
    public void CheckPrepared()
    {
        if (_isPrepaired)
        {
            return;
        }
        _isPrepaired = true;
        // Runs before the frame is created; on a first visit the markers are still visible here.
        CheckHintButtonMarker();
        CreateWindowFrame();
        Prepare();
    }

    private string GetPrefsStr()
    {
        return "screen_info_shown_" + name;
    }

    /// <summary>
    /// Изменить состояние маркера на видимый/невидимый.
    /// </summary>
    private void CheckHintButtonMarker()
    {
        string key = GetPrefsStr();
        bool markerActive = PlayerPrefs.GetInt(key, 0) == 0;
        // Throws if infoButtonMarkers is null; an empty array is fine.
        for (int i = 0; i < infoButtonMarkers.Length; i++)
        {
            if (infoButtonMarkers[i] == null)
            {
                continue;
            }
            GameButtonUI button = infoButtonMarkers[i].GetComponent<GameButtonUI>();
            if (button != null)
            {
                button.SetMarkerVisible(markerActive);
            }
        }
    }

    /// <summary>
    /// Makes a per-screen copy of the frame under LobbyUI, starting hidden. With no prefab,
    /// windowFrame stays null and every frame call below is skipped.
    /// </summary>
    private void CreateWindowFrame()
    {
        if (null == windowFramePrefab)
        {
            return;
        }
        windowFrame = Instantiate(windowFramePrefab);
        windowFrame.name += " - " + name;
        Utils.ParentTo(windowFrame.gameObject, SingletonOneScene<LobbyUI>.Instance().transform);
        if (ApplicationWrapper.IsSmallScreen)
        {
            windowFrame.transform.localScale = ApplicationWrapper.SmallScreenScale;
        }

        if (screenTitle != null)
        {
            windowFrame.AttachToCenter(screenTitle);
        }

        windowFrame.ShowCashPanel();
        // The listener is added once per screen, because CheckPrepared runs this only once.
        SingletonOneScene<LobbyLogic>.Instance().AddCashChangeListener(delegate { windowFrame.UpdateCash(true); });

        windowFrame.gameObject.SetActive(false);

        // Called by name through the frame's finish event; FrameTweenEnded must keep this name.
        windowFrame.AddOnFinishedListener(this, "FrameTweenEnded");
    }

    /// <summary>
    /// Subscene preparation method.
    /// Metod use when app know aviability of subscene.
    /// </summary>
    protected virtual void Prepare()
    {}

    /// <summary>
    /// Подготовка и запуск твина скрина. на предыдущем скрине.
    /// </summary>
    public void BeginActivation()
    {
        // Makes sure the frame exists before the screen object is shown.
        CheckPrepared();
        UIUtils.SetActive(gameObject, true);
        if (SingletonOneScene<LobbyUI>.Instance() != null)
        {
            SingletonOneScene<LobbyUI>.Instance().ShowControlTabs(!hideControlPanel);
            SingletonOneScene<LobbyUI>.Instance().ShowSwitchableScreenTabs(tabsType);
        }
    }

    public void Activate()
    {
        if (windowFrame != null)
        {
            UIUtils.SetActive(windowFrame.gameObject, true);
        }
    }

    /// <summary>
    /// Lock animations are held back until the frame tween ends, then allowed to start.
    /// </summary>
    private void FrameTweenEnded()
    {
        var armorLockUIs = Utils.GetComponentsInChildren<ArmorLockUI>(transform);
        foreach (ArmorLockUI armorLockUi in armorLockUIs)
        {
            armorLockUi.dontStartAnimation = false;
        }
    }

    /// <summary>
    /// Подготовка и запуск твина скрина. на следующем скрине.
    /// </summary>
    public void BeginDeactivation()
    {
        if (windowFrame != null)
        {
            UIUtils.SetActive(windowFrame.gameObject, false);
        }
    }

    /// <summary>
    /// Hides the frame first if it is visible, then the screen, then runs the callback.
    /// </summary>
    public void Deactivate()
    {
        if (windowFrame != null)
        {
            bool active = windowFrame.gameObject.activeSelf;
            if (active)
            {
                BeginDeactivation();
            }
        }
        UIUtils.SetActive(gameObject, false);
        OnDeactivated();
    }

    /// <summary>
    /// Screen desactivation callback.
    /// </summary>
    protected virtual void OnDeactivated()
    {
    }

    /// <summary>
    /// Activate screen by object inctance of switchable screen subtype.
    /// </summary>
    /// <param name="screen">An instance of screen subtype.</param>
    protected void ActivateScreen(SwitchableScreen screen)
    {
        // Always opens the screen with a false second flag.
        SingletonOneScene<LobbyUI>.Instance().ActivateScreen(screen, false);
    }

    /// <summary>
    /// Callback of Back button.
    /// </summary>
    public virtual void OnBackClick()
    {
        CloseScreen();
    }

    /// <summary>
    /// Метод, выполняемый перед запуском твина экрана при выполнении ActivateScreen.
    /// Возвращает false, если текущий экран активировать не нужно.
    /// </summary>
    /// <returns></returns>
    public virtual bool PreActivateScreen()
    {
        return true;
    }

    /// <summary>
    /// Close screen.
    /// By default call CloseCurrentScreen callback.
    /// </summary>
    protected virtual void CloseScreen()
    {
        SingletonOneScene<LobbyUI>.Instance().CloseCurrentScreen();
    }

    public void ShowInfoScreen()
    {
        UIUtils.SetActive(screenInfoOverlay, true);
    }

    public void CloseInfoScreen()
    {
        UIUtils.SetActive(screenInfoOverlay, false);
    }

    public Frame GetFrameInstance()
    {
        return windowFrame;
    }

    /// <summary>
    /// None hides every screen tab panel in ShowSwitchableScreenTabs.
    /// </summary>
    public enum TabsPanelType
    {
        Armory,
        CardsAndDecks,
        Help,
        None
    }
}
