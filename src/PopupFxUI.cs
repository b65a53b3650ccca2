using System;
using UnityEngine;

/// <summary>
/// A popup effect (your turn, victory, wave text): shown with its tweens, it hides itself after its duration
/// and then calls back.
/// </summary>
public class PopupFxUI : MonoBehaviour
{
    public float duration = 1.5f;
    public UILabel label;

    private Action _onEnd;

    /// <summary>Text (a text id when localize) goes on the label; the callback runs when the popup hides.</summary>
    public void Show(Action onEnd, string text = null, bool localize = false)
    {
        _onEnd = onEnd;
        if (label != null && text != null)
        {
            label.text = localize ? Localization.Get(text) : text;
        }
        if (gameObject.activeSelf)
        {
            OnEnable();
        }
        else
        {
            gameObject.SetActive(true);
        }
    }

    private void OnEnable()
    {
        UIUtils.PlayTweens(gameObject);
        CancelInvoke("OnEndAnimation");
        Invoke("OnEndAnimation", duration);
    }

    public void OnEndAnimation()
    {
        CancelInvoke("OnEndAnimation");
        gameObject.SetActive(false);
        Action onEnd = _onEnd;
        _onEnd = null;
        if (onEnd != null)
        {
            onEnd();
        }
    }
}
