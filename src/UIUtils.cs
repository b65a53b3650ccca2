using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers the screens share: showing and hiding objects, their tweens, widget depths, scroll views, cash and
/// time labels.
/// </summary>
public static class UIUtils
{
    /// <summary>Shows or hides an object (none is ignored); a shown object's own tweens start again from the beginning.</summary>
    public static void SetActive(GameObject obj, bool active = true, bool resetTweens = true)
    {
        if (obj == null || obj.activeSelf == active)
        {
            return;
        }
        obj.SetActive(active);
        if (active && resetTweens)
        {
            foreach (UITweener tween in obj.GetComponents<UITweener>())
            {
                tween.ResetToBeginning();
            }
        }
    }

    /// <summary>Plays the tweens of an object and its children (of one tween group, or all for -1).</summary>
    public static void PlayTweens(GameObject obj, bool forward = true, bool resetToBeginning = true, bool isActiveCheck = false, int tweenGroup = -1)
    {
        if (obj == null || (isActiveCheck && !obj.activeInHierarchy))
        {
            return;
        }
        foreach (UITweener tween in obj.GetComponentsInChildren<UITweener>(true))
        {
            if (tweenGroup < 0 || tween.tweenGroup == tweenGroup)
            {
                PlayTweener(tween, forward, resetToBeginning);
            }
        }
    }

    /// <summary>Puts the tweens of an object (and its children) back at their start and stops them.</summary>
    public static void ResetTweens(GameObject obj, bool includeChildren = true, bool addActiveCheck = true)
    {
        if (obj == null || (addActiveCheck && !obj.activeInHierarchy))
        {
            return;
        }
        UITweener[] tweens = includeChildren ? obj.GetComponentsInChildren<UITweener>(true) : obj.GetComponents<UITweener>();
        foreach (UITweener tween in tweens)
        {
            tween.ResetToBeginning();
            tween.enabled = false;
        }
    }

    public static void PlayTweener(GameObject obj, bool forward, bool resetToBeginning = false)
    {
        if (obj != null)
        {
            PlayTweener(obj.GetComponent<UITweener>(), forward, resetToBeginning);
        }
    }

    public static void PlayTweener(UITweener tween, bool forward, bool resetToBeginning = false)
    {
        if (tween == null)
        {
            return;
        }
        if (resetToBeginning)
        {
            tween.Play(forward);
            tween.ResetToBeginning();
        }
        tween.Play(forward);
    }

    /// <summary>How many depth steps the widgets of an object span.</summary>
    public static int GetDepthSize(GameObject obj)
    {
        UIWidget[] widgets = obj.GetComponentsInChildren<UIWidget>(true);
        if (widgets.Length == 0)
        {
            return 0;
        }
        int min = int.MaxValue, max = int.MinValue;
        foreach (UIWidget widget in widgets)
        {
            min = Math.Min(min, widget.depth);
            max = Math.Max(max, widget.depth);
        }
        return max - min;
    }

    public static void IncreaseWidgetDepth(GameObject obj, int delta)
    {
        foreach (UIWidget widget in obj.GetComponentsInChildren<UIWidget>(true))
        {
            widget.depth += delta;
        }
    }

    public static void ForceGridReposition(UIGrid grid)
    {
        grid.Reposition();
    }

    /// <summary>The size of the interface's virtual screen, in its own units.</summary>
    public static Vector2 GetScreenSize()
    {
        UIRoot root = UnityEngine.Object.FindObjectOfType<UIRoot>();
        float adjustment = root != null ? root.pixelSizeAdjustment : 1f;
        return new Vector2(Screen.width * adjustment, Screen.height * adjustment);
    }

    /// <summary>Scrolls the view so that the object lies inside it, with some room around it.</summary>
    public static void MakeObjectVisibleInScrollView(UIScrollView scrollView, GameObject obj, float padding)
    {
        MakeObjectsVisibleInScrollView(scrollView, new List<GameObject> { obj }, padding);
    }

    public static void MakeObjectsVisibleInScrollView(UIScrollView scrollView, List<GameObject> objects, float padding)
    {
        UIPanel panel = scrollView.GetComponent<UIPanel>();
        if (panel == null)
        {
            return;
        }
        foreach (GameObject obj in objects)
        {
            Vector3 move = panel.CalculateConstrainOffset(obj.transform);
            if (move != Vector3.zero)
            {
                scrollView.MoveRelative(move + new Vector3(Math.Sign(move.x), Math.Sign(move.y), 0f) * padding);
            }
        }
    }

    /// <summary>Writes an amount of one kind of cash; with the effect, the label's tweens play.</summary>
    public static void UpdateCashLabel(UILabel label, int value, bool withEffect, int cashType = 0)
    {
        if (label == null)
        {
            return;
        }
        string text = value.ToString();
        if (withEffect && label.text != text)
        {
            PlayTweens(label.gameObject);
        }
        label.text = text;
    }

    /// <summary>A time in milliseconds as h:mm:ss, or mm:ss under an hour.</summary>
    public static string CreateTimeLabel(long milliseconds)
    {
        long seconds = Math.Max(0, milliseconds) / 1000;
        long hours = seconds / 3600;
        return hours > 0
            ? string.Format("{0}:{1:00}:{2:00}", hours, seconds % 3600 / 60, seconds % 60)
            : string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
    }

    public static void UpdateTimeLabel(UILabel label, UISprite icon, long milliseconds, bool showIcon)
    {
        label.text = CreateTimeLabel(milliseconds);
        if (icon != null)
        {
            SetActive(icon.gameObject, showIcon, false);
        }
    }

    /// <summary>Lets go of the card pictures shown under an object.</summary>
    public static void ClearCardsTextures(GameObject obj)
    {
        foreach (UITexture texture in obj.GetComponentsInChildren<UITexture>(true))
        {
            texture.mainTexture = null;
        }
    }

    /// <summary>Keeps the labels under an object at their own size whatever the scale of their parents.</summary>
    public static void SetFixedFontScaleRecursively(GameObject obj)
    {
        foreach (UILabel label in obj.GetComponentsInChildren<UILabel>(true))
        {
            Vector3 parentScale = label.transform.parent != null ? label.transform.parent.lossyScale : Vector3.one;
            label.transform.localScale = new Vector3(1f / parentScale.x, 1f / parentScale.y, 1f / parentScale.z);
        }
    }
}
