// Stand-in for NGUI (Tasharen Entertainment): NGUITools, NGUIMath, NGUIText, RealTime. Not NGUI itself.
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
    public static T FindInParents<T>(GameObject go) where T : Component { return go == null ? null : go.GetComponentInParent<T>(); }
    public static T FindInParents<T>(Transform trans) where T : Component { return trans == null ? null : trans.gameObject.GetComponentInParent<T>(); }

    public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }
    public static bool GetActive(Behaviour mb) { return mb != null && mb.enabled && mb.gameObject.activeInHierarchy; }

    /// <summary>The path of names from the root down to the object, separated by '/'.</summary>
    public static string GetHierarchy(GameObject obj)
    {
        if (obj == null) return "";
        string path = obj.name;
        for (Transform t = obj.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
        return path;
    }

    /// <summary>Tells the widgets below that their parents changed. The stand-in caches no parent panel, so there is nothing to refresh.</summary>
    public static void MarkParentAsChanged(GameObject go) { }
}

public static class NGUIMath
{
    /// <summary>The box around the active widgets under <paramref name="content"/>, in the space of <paramref name="relativeTo"/>.</summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
    {
        WidgetBounds(relativeTo, content, out Vector3 min, out Vector3 max);
        var b = new Bounds(min, Vector3.zero);
        b.Encapsulate(max);
        return b;
    }

    /// <summary>Corners of the active widgets under <paramref name="content"/>, in the space of <paramref name="relativeTo"/>.</summary>
    internal static bool WidgetBounds(Transform relativeTo, Transform content, out Vector3 min, out Vector3 max)
    {
        min = new Vector3(float.MaxValue, float.MaxValue, 0f);
        max = new Vector3(float.MinValue, float.MinValue, 0f);
        bool any = false;
        foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
        {
            Vector2 o = w.Offset();
            foreach (Vector3 c in new[] { new Vector3(o.x, o.y, 0f), new Vector3(o.x + w.width, o.y + w.height, 0f) })
            {
                Vector3 p = relativeTo.InverseTransformPoint(w.transform.TransformPoint(c));
                min = Vector3.Min(min, p); max = Vector3.Max(max, p);
            }
            any = true;
        }
        if (!any) min = max = Vector3.zero;
        return any;
    }
}

public static class NGUIText
{
    /// <summary>The colour as the six hex digits of the [rrggbb] markup.</summary>
    public static string EncodeColor(Color c)
    {
        Color32 c32 = c;
        return c32.r.ToString("X2") + c32.g.ToString("X2") + c32.b.ToString("X2");
    }
}

/// <summary>Time of the frame loop that ignores Time.timeScale.</summary>
public static class RealTime
{
    public static float time { get { return Time.unscaledTime; } }
    public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
