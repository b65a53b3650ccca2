using UnityEngine;

/// <summary>A message popup over the battle; it can close by itself after a while.</summary>
public class PopupMessageUI : MonoBehaviour
{
    public UILabel textLabel;
    public float autoHideDelay = 3f;

    /// <summary>Text is a text id when translate; with autohide the popup closes after autoHideDelay.</summary>
    public void ShowDialog(bool translate, string text, bool autohide = true)
    {
        if (textLabel != null)
        {
            textLabel.text = translate ? Localization.Get(text) : text;
        }
        UIUtils.SetActive(gameObject, true);
        CancelInvoke("Close");
        if (autohide)
        {
            Invoke("Close", autoHideDelay);
        }
    }

    public void Close()
    {
        CancelInvoke("Close");
        UIUtils.SetActive(gameObject, false);
    }
}
