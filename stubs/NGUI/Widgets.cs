// Stand-in for NGUI (Tasharen Entertainment): widgets, panels, root and atlas. Not NGUI itself; nothing is drawn,
// the widgets keep the state the game sets and reads back.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;

    public Color color { get { return mColor; } set { mColor = value; } }
    public float alpha { get { return mColor.a; } set { mColor.a = value; } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public int width { get { return mWidth; } set { mWidth = Math.Max(0, value); } }
    public int height { get { return mHeight; } set { mHeight = Math.Max(0, value); } }
    public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

    /// <summary>Lower-left corner of the widget in its own space (the widget is centred on its object).</summary>
    internal Vector2 Offset()
    {
        return new Vector2(-0.5f * mWidth, -0.5f * mHeight);
    }
}

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";

    public string text { get { return mText; } set { mText = value ?? ""; } }
}

public class UISprite : UIWidget
{
    [SerializeField] UIAtlas mAtlas;
    [SerializeField] string mSpriteName = "";
    [SerializeField] float mFillAmount = 1f;

    public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
    public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? ""; } }
    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UITexture : UIWidget
{
    /// <summary>The texture shown (typed as Object until the engine core has Texture).</summary>
    [SerializeField] UnityEngine.Object mTexture;
    public UnityEngine.Object mainTexture { get { return mTexture; } set { mTexture = value; } }
}

public class UISpriteData
{
    public string name = "";
}

/// <summary>A set of named sprites.</summary>
public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();
    public UISpriteData GetSprite(string name) { return spriteList.Find(s => s.name == name); }
}

public class UIPanel : MonoBehaviour
{
    public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }

    public Clipping clipping = Clipping.None;
    [SerializeField] float mAlpha = 1f;
    [SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    [SerializeField] Vector2 mClipOffset;
    [SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);

    public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
    /// <summary>Clip area: centre x, y and size z, w in the panel's space, before the offset.</summary>
    public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
    public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }
    public Vector2 clipSoftness { get { return mClipSoftness; } set { mClipSoftness = value; } }
    public Vector4 finalClipRegion { get { return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w); } }

    /// <summary>How far the target's widgets must move to lie inside the clip area (zero if they fit or there is no clipping).</summary>
    public Vector3 CalculateConstrainOffset(Transform target)
    {
        if (clipping == Clipping.None || !NGUIMath.WidgetBounds(transform, target, out Vector3 min, out Vector3 max)) return Vector3.zero;
        Vector4 r = finalClipRegion;
        return new Vector3(Fit(min.x, max.x, r.x - r.z * 0.5f, r.x + r.z * 0.5f), Fit(min.y, max.y, r.y - r.w * 0.5f, r.y + r.w * 0.5f), 0f);
    }

    static float Fit(float min, float max, float lo, float hi)
    {
        if (max - min > hi - lo) return lo - min;      // larger than the area: align the start
        if (min < lo) return lo - min;
        return max > hi ? hi - max : 0f;
    }

    /// <summary>Moves the target so that its widgets lie inside the clip area.</summary>
    public bool ConstrainTargetToBounds(Transform target, bool immediate)
    {
        Vector3 offset = CalculateConstrainOffset(target);
        if (offset.sqrMagnitude < 1e-6f) return false;
        Vector3 world = transform.TransformVector(offset);
        target.localPosition += target.parent == null ? world : target.parent.InverseTransformVector(world);
        return true;
    }
}

/// <summary>Top of the user interface: the virtual screen height the layout is made for.</summary>
public class UIRoot : MonoBehaviour
{
    public enum Scaling { Flexible, Constrained, ConstrainedOnMobiles }

    public Scaling scalingStyle = Scaling.Constrained;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;
    /// <summary>Height of the window in pixels; the host sets it (the engine core has no Screen yet).</summary>
    public static int screenHeight = 720;

    public int activeHeight
    {
        get { return scalingStyle == Scaling.Flexible ? Mathf.Clamp(screenHeight, minimumHeight, maximumHeight) : manualHeight; }
    }
    /// <summary>Virtual units per screen pixel.</summary>
    public float pixelSizeAdjustment { get { return screenHeight > 0 ? (float)activeHeight / screenHeight : 1f; } }
}

/// <summary>Base of the widgets that take input.</summary>
public class UIWidgetContainer : MonoBehaviour { }
