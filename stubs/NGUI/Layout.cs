// Stand-in for NGUI (Tasharen Entertainment): UIGrid, UIScrollView, UIDragScrollView, UIAnchor. Not NGUI itself.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Places its active children in cells, row by row (or column by column), in sort order.</summary>
public class UIGrid : UIWidgetContainer
{
    public enum Arrangement { Horizontal, Vertical }
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

    public Arrangement arrangement = Arrangement.Horizontal;
    public Sorting sorting = Sorting.None;
    /// <summary>Cells per row (or column); 0 puts all in one line.</summary>
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;
    public bool keepWithinPanel;
    protected UIPanel mPanel;
    protected bool mReposition;

    /// <summary>Asks for a Reposition on the next update.</summary>
    public bool repositionNow { set { if (value) { mReposition = true; enabled = true; } } }

    protected virtual void Start()
    {
        mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
        Reposition();
    }

    protected virtual void Update() { if (mReposition) Reposition(); }

    public List<Transform> GetChildList()
    {
        var list = new List<Transform>();
        foreach (Transform t in transform)
            if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        if (sorting != Sorting.None) Sort(list);
        return list;
    }

    /// <summary>Orders the children by the sorting setting; subclasses order them their own way.</summary>
    protected virtual void Sort(List<Transform> list)
    {
        if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        else if (sorting == Sorting.Horizontal) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        else if (sorting == Sorting.Vertical) list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
    }

    public virtual void Reposition()
    {
        mReposition = false;
        List<Transform> list = GetChildList();
        for (int i = 0; i < list.Count; i++)
        {
            int line = maxPerLine > 0 ? i / maxPerLine : 0, cell = maxPerLine > 0 ? i % maxPerLine : i;
            Vector3 pos = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * cell, -cellHeight * line, 0f)
                : new Vector3(cellWidth * line, -cellHeight * cell, 0f);
            pos.z = list[i].localPosition.z;
            list[i].localPosition = pos;
        }
        if (keepWithinPanel && mPanel != null) mPanel.ConstrainTargetToBounds(transform, true);
    }
}

/// <summary>Content moved inside a clipped panel. Moving the content shifts the panel's clip offset the other way,
/// so the visible area stays put on screen.</summary>
public class UIScrollView : MonoBehaviour
{
    public enum Movement { Horizontal, Vertical, Unrestricted, Custom }

    public Movement movement = Movement.Horizontal;
    public Vector2 customMovement = new Vector2(1f, 0f);
    public UIProgressBar horizontalScrollBar;
    public UIProgressBar verticalScrollBar;
    Vector3 mMoveLeft;
    float mMoveTime;

    public bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || movement == Movement.Custom && customMovement.x != 0f; } }
    public bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted || movement == Movement.Custom && customMovement.y != 0f; } }

    UIPanel panel { get { return GetComponent<UIPanel>(); } }

    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        UIPanel p = panel;
        if (p != null) p.clipOffset -= new Vector2(relative.x, relative.y);
    }

    /// <summary>Moves by the amount over the given seconds (at once when zero).</summary>
    public void MoveRelative(Vector3 relative, float time)
    {
        if (time <= 0f) { MoveRelative(relative); return; }
        mMoveLeft += relative;
        mMoveTime = time;
    }

    void Update()
    {
        if (mMoveTime <= 0f) return;
        float part = Mathf.Min(1f, Time.deltaTime / mMoveTime);
        Vector3 step = mMoveLeft * part;
        mMoveLeft -= step;
        mMoveTime -= Time.deltaTime;
        if (mMoveTime <= 0f) { step += mMoveLeft; mMoveLeft = Vector3.zero; }
        MoveRelative(step);
    }

    /// <summary>Scrolls so that the given share (0 = start, 1 = end) of the content's overflow is hidden before the view.</summary>
    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        UIPanel p = panel;
        if (p == null || !NGUIMath.WidgetBounds(transform, transform, out Vector3 min, out Vector3 max)) return;
        Vector4 clip = p.finalClipRegion;
        float hw = clip.z * 0.5f, hh = clip.w * 0.5f;
        float left = Mathf.Lerp(min.x, max.x - clip.z, x), top = Mathf.Lerp(max.y, min.y + clip.w, y);
        Vector3 move = new Vector3(canMoveHorizontally ? clip.x - hw - left : 0f, canMoveVertically ? clip.y + hh - top : 0f, 0f);
        MoveRelative(move);
        if (updateScrollbars) UpdateScrollbars(false);
    }

    /// <summary>Back to the start of the content.</summary>
    public void ResetPosition()
    {
        mMoveLeft = Vector3.zero;
        mMoveTime = 0f;
        SetDragAmount(0f, 0f, false);
        UpdateScrollbars(false);
    }

    /// <summary>Sets the scroll bars to how far the view has scrolled through the content.</summary>
    public void UpdateScrollbars(bool recalculateBounds)
    {
        UIPanel p = panel;
        if (p == null || !NGUIMath.WidgetBounds(transform, transform, out Vector3 min, out Vector3 max)) return;
        Vector4 clip = p.finalClipRegion;
        if (horizontalScrollBar != null && max.x - min.x > clip.z)
            horizontalScrollBar.value = (clip.x - clip.z * 0.5f - min.x) / (max.x - min.x - clip.z);
        if (verticalScrollBar != null && max.y - min.y > clip.w)
            verticalScrollBar.value = (max.y - clip.y - clip.w * 0.5f) / (max.y - min.y - clip.w);
    }
}

/// <summary>Marks an object whose drags scroll the scroll view above it.</summary>
public class UIDragScrollView : MonoBehaviour
{
}

/// <summary>Keeps its object at a side of a container widget, each Update.</summary>
public class UIAnchor : MonoBehaviour
{
    public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

    public GameObject container;
    public Side side = Side.Center;
    public Vector2 relativeOffset;
    public Vector2 pixelOffset;

    void Update()
    {
        UIWidget w = container != null ? container.GetComponent<UIWidget>() : null;
        if (w == null) return;
        Vector2 o = w.Offset();
        float fx = side <= Side.TopLeft ? 0f : side == Side.Top || side == Side.Bottom || side == Side.Center ? 0.5f : 1f;
        float fy = side == Side.BottomLeft || side == Side.BottomRight || side == Side.Bottom ? 0f : side == Side.TopLeft || side == Side.Top || side == Side.TopRight ? 1f : 0.5f;
        Vector3 local = new Vector3(o.x + w.width * (fx + relativeOffset.x) + pixelOffset.x, o.y + w.height * (fy + relativeOffset.y) + pixelOffset.y, 0f);
        Vector3 pos = w.transform.TransformPoint(local);
        pos.z = transform.position.z;
        transform.position = pos;
    }
}
