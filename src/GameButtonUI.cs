using UnityEngine;

/// <summary>
/// The lobby's button: a text label, a highlight (selected tab, toggle on), a marker (something new) and an
/// enabled state that lets clicks through or not.
/// </summary>
public class GameButtonUI : MonoBehaviour
{
    public UILabel label;
    public GameObject highlight;
    public GameObject marker;
    /// <summary>Shown instead of the normal look while the button is disabled.</summary>
    public GameObject disabledLook;
    /// <summary>The collider that takes the button's clicks when it is not on the button object itself.</summary>
    public Collider colliderToResize;

    private bool _enabled = true;
    private bool _highlight;

    public bool IsEnabled()
    {
        return _enabled;
    }

    /// <summary>A disabled button's click handlers (UIButton, UIButtonMessage) and colliders ignore clicks.</summary>
    public void SetEnabled(bool value)
    {
        _enabled = value;
        foreach (UIButton button in GetComponents<UIButton>())
        {
            button.isEnabled = value;
        }
        foreach (UIButtonMessage message in GetComponents<UIButtonMessage>())
        {
            message.enabled = value;
        }
        foreach (Collider c in GetComponents<Collider>())
        {
            c.enabled = value;
        }
        if (colliderToResize != null)
        {
            colliderToResize.enabled = value;
        }
        UIUtils.SetActive(disabledLook, !value);
    }

    public bool IsHighlight()
    {
        return _highlight;
    }

    public void SetHighlight(bool value)
    {
        _highlight = value;
        UIUtils.SetActive(highlight, value);
    }

    public void SetMarkerVisible(bool value)
    {
        UIUtils.SetActive(marker, value);
    }

    public void SetVisible(bool value)
    {
        UIUtils.SetActive(gameObject, value, false);
    }

    /// <summary>A text id is shown in the current language; raw text (prices) and unknown ids as they are.</summary>
    public void SetText(string text, bool raw = false)
    {
        if (label != null)
        {
            label.text = raw ? text : Localization.Get(text);
        }
    }
}
