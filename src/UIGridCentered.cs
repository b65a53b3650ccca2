using System.Collections.Generic;
using UnityEngine;

/// <summary>A grid whose cells are centred on the grid's own position; an inactive grid waits until shown.</summary>
public class UIGridCentered : UIGrid
{
    public override void Reposition()
    {
        if (!gameObject.activeInHierarchy)
        {
            mReposition = true;
            return;
        }
        RepositionForce();
    }

    /// <summary>Places the children now, shown or not.</summary>
    public void RepositionForce()
    {
        base.Reposition();
        List<Transform> list = GetChildList();
        int perLine = maxPerLine > 0 ? Mathf.Min(maxPerLine, list.Count) : list.Count;
        int lines = perLine > 0 ? (list.Count + perLine - 1) / perLine : 0;
        if (arrangement == Arrangement.Vertical)
        {
            int t = perLine;
            perLine = lines;
            lines = t;
        }
        Vector3 shift = new Vector3(-cellWidth * (perLine - 1) * 0.5f, cellHeight * (lines - 1) * 0.5f, 0f);
        foreach (Transform child in list)
        {
            child.localPosition += shift;
        }
    }
}
