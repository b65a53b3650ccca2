/*
 * Displays the hero dialog window with a portrait, a name and text. On a first message it hides
 * the labels and plays a background alpha tween; the labels come back through
 * OnEndAnimateBackground, which EndAnimation calls after jumping the tween to its end. Awake
 * scales the window on high-DPI devices.
 */
using UnityEngine;
using SelroVan.GameData;

public class GameMessageUI : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel textLabel;
    public UITexture portrait;
    public UISprite portraitFrame;
    public UISprite background;

    public GameObject windowRoot;
    public float windowScaleForHighDPI = 1.0f;

    void Awake()
    {
        if (windowRoot != null)
        {
            // For example, a windowScaleForHighDPI of 1.5 gives a uniform scale of 1.5 on such
            // devices, and other devices use 1.
            float s = DeviceInfo.IsHighDPI() ? windowScaleForHighDPI : 1.0f;
            windowRoot.transform.localScale = new Vector3(s, s, s);
        }
    }

    public void SetPortrait(string portraitName)
    {
        if (portrait == null)
        {
            return;
        }

        Texture t = GetPortrait(portraitName);

        // A missing texture keeps the previous portrait.
        if (t != null)
        {
            portrait.mainTexture = t;
        }
    }

    public void SetNameAndText(string nameStr, string textStr)
    {
        LocalizationUtils.SetLabelText(nameLabel, nameStr);
        LocalizationUtils.SetLabelText(textLabel, textStr);
    }

    public void SetEnabled(bool val, bool isFirstMessage = false)
    {
        gameObject.SetActive(val);
        // Later messages leave the labels as they are.
        if (val && isFirstMessage)
        {
            nameLabel.gameObject.SetActive(false);
            textLabel.gameObject.SetActive(false);
            StartAnimateBackground();
        }
    }

    public bool IsEnabled()
    {
        return gameObject.activeSelf;
    }

    public bool IsAnimate()
    {
        TweenAlpha tween = background.GetComponent<TweenAlpha>();
        return tween != null && tween.enabled;
    }

    public void EndAnimation()
    {
        TweenAlpha tween = background.GetComponent<TweenAlpha>();
        if (tween)
        {
            // Jumps to the tween's end value before stopping it.
            tween.Sample(1f, true);
            tween.enabled = false;
        }
        OnEndAnimateBackground();
    }

    public void OnEndAnimateBackground()
    {
        nameLabel.gameObject.SetActive(true);
        textLabel.gameObject.SetActive(true);
    }

    private void StartAnimateBackground()
    {
        TweenAlpha tween = background.GetComponent<TweenAlpha>();
        if (tween == null)
        {
            return;
        }

        // Rewinds the tween so the fade plays from the start each time.
        tween.ResetToBeginning();
        tween.enabled = true;
    }

    public static Texture GetPortrait(string _name)
    {
        return Resources.Load<Texture>("Textures/Message window/" + _name);
    }
}
