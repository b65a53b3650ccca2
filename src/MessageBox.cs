/*
 * Modal message box with up to three buttons, reached through one static instance registered by
 * SetInstance. Show fills the text, shows only the buttons given a label, stores their callbacks,
 * activates the box and subscribes it with HardwareButtonController. OnButtonClick closes the box,
 * then runs the callback of the button the clicked object belongs to. The static helpers do
 * nothing when no instance is registered, so callers can use them before a box exists.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class MessageBox : MonoBehaviour
{
    public UILabel textLabel;
    public ButtonReference leftButton;
    public ButtonReference middleButton;
    public ButtonReference rightButton;
    public GameObject alertIcon;

    /// <summary>
    /// Callbacks of the three buttons; each is replaced only when Show gets a label for that
    /// button, so a hidden button keeps the callback from an earlier call.
    /// </summary>
    protected Action _leftAction;
    protected Action _rightAction;
    protected Action _middleAction;

    /// <summary>
    /// The box the static helpers act on; set only by SetInstance.
    /// </summary>
    private static MessageBox _instance;

    public static void SetInstance(MessageBox instance)
    {
        _instance = instance;
    }

    public void OnDestroy()
    {
        // Clears the registration when this object is destroyed, whether or not it is the
        // registered instance.
        _instance = null;
    }

    public static bool IsExists()
    {
        return _instance != null;
    }

    public static bool IsShowing()
    {
        return _instance != null && _instance.gameObject.activeSelf;
    }

    public static bool IsShowingWithAction(Action action)
    {
        // Delegate equality compares target and method, so a caller can check whether its own
        // handler is attached to the visible box.
        return IsShowing() && (_instance._leftAction == action || _instance._rightAction == action || _instance._middleAction == action);
    }

    public void Show(string text, string middleButtonText = null, Action middleAction = null, string leftButtonText = null, Action leftAction = null, string rightButtonText = null, Action rightAction = null)
    {
        // Goes through the static helper with localization on, so the text appears on the
        // registered instance, which may not be this one, and nothing is shown if none is
        // registered.
        ShowMessage(true, text, middleButtonText, middleAction, leftButtonText, leftAction, rightButtonText, rightAction);
        
        SingletonCrossScene<HardwareButtonController>.Instance().Subscribe(gameObject);
    }

    public void Show(bool doLocalize, string text, string middleButtonText = null, Action middleAction = null, string leftButtonText = null, Action leftAction = null, string rightButtonText = null, Action rightAction = null)
    {
        if (textLabel != null)
        {
            // With doLocalize the text is treated as a localization key; otherwise it is shown as
            // given.
            if (doLocalize)
            {
                LocalizationUtils.SetLabelText(textLabel, text);
            }
            else
            {
                textLabel.text = text;
            }
        }
        if (middleButton != null)
        {
            // A null label hides the button and leaves its stored callback as it was; all three
            // buttons follow this rule.
            middleButton.instance.SetVisible(middleButtonText != null);
            if (middleButtonText != null)
            {
                middleButton.instance.SetText(middleButtonText);
                _middleAction = middleAction;
            }
        }
        if (leftButton != null)
        {
            leftButton.instance.SetVisible(leftButtonText != null);
            if (leftButtonText != null)
            {
                leftButton.instance.SetText(leftButtonText);
                _leftAction = leftAction;
            }
        }
        if (rightButton != null)
        {
            rightButton.instance.SetVisible(rightButtonText != null);
            if (rightButtonText != null)
            {
                rightButton.instance.SetText(rightButtonText);
                _rightAction = rightAction;
            }
        }
        if (alertIcon != null)
        {
            // The alert icon is hidden on every show; SetAlertIconVisible turns it on afterwards.
            alertIcon.SetActive(false);
        }
        UIUtils.SetActive(gameObject, true);

        SingletonCrossScene<HardwareButtonController>.Instance().Subscribe(gameObject);
    }

    public void Close()
    {
        UIUtils.SetActive(gameObject, false);
    }

    public void OnButtonClick(GameObject button)
    {
        // Closing before the callback runs lets a callback open a new message without that message
        // being hidden straight away.
        Close();

        // IsChildOf is also true for the button's own transform, so the button and its children
        // both match. Middle is tested first, then left, then right, and the first match wins; a
        // click from outside all three only closes the box.
        if (middleButton != null && button.transform.IsChildOf(middleButton.transform))
        {
            if (_middleAction != null)
            {
                _middleAction();
            }
            return;
        }

        if (leftButton != null && button.transform.IsChildOf(leftButton.transform))
        {
            if (_leftAction != null)
            {
                _leftAction();
            }
            return;
        }

        if (rightButton != null && button.transform.IsChildOf(rightButton.transform))
        {
            if (_rightAction != null)
            {
                _rightAction();
            }
            return;
        }
    }

    /// <summary>
    /// Drops the message silently when no box is registered.
    /// </summary>
    public static void ShowMessage(string text, string middleButtonText = null, Action middleAction = null, string leftButtonText = null, Action leftAction = null, string rightButtonText = null, Action rightAction = null)
    {
        if (_instance == null)
        {
            return;
        }
        _instance.Show(text, middleButtonText, middleAction, leftButtonText, leftAction, rightButtonText, rightAction);
    }

    public static void ShowMessage(bool doLocalize, string text, string middleButtonText = null, Action middleAction = null, string leftButtonText = null, Action leftAction = null, string rightButtonText = null, Action rightAction = null)
    {
        if (_instance == null)
        {
            return;
        }
        _instance.Show(doLocalize, text, middleButtonText, middleAction, leftButtonText, leftAction, rightButtonText, rightAction);
    }

    public static void SetAlertIconVisible(bool visible)
    {
        if (_instance != null && _instance.alertIcon != null)
        {
            _instance.alertIcon.SetActive(visible);
        }
    }

    public static void HideMessage()
    {
        if (_instance == null)
        {
            return;
        }
        _instance.Close();
    }
}
