// Stand-in for HUD Text (Tasharen Entertainment): HUDText and UIFollowTarget. Not that kit itself.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Floating texts: each added entry is a label that stays, then rises and fades out and is removed.</summary>
public class HUDText : MonoBehaviour
{
    class Entry { public float time; public float stay; public UILabel label; }

    /// <summary>Seconds an entry takes to fade out after its stay.</summary>
    public float fadeTime = 1f;
    /// <summary>Units an entry rises while it fades.</summary>
    public float rise = 40f;
    /// <summary>Units between stacked entries.</summary>
    public float spacing = 20f;
    readonly List<Entry> mList = new List<Entry>();

    /// <summary>Shows the value (any object, as text) in a colour, fully visible for stayDuration seconds.</summary>
    public void Add(object obj, Color c, float stayDuration)
    {
        if (!enabled || obj == null) return;
        var go = new GameObject("HUDText " + mList.Count);
        go.transform.SetParent(transform, false);
        UILabel label = go.AddComponent<UILabel>();
        label.text = obj.ToString();
        label.color = c;
        foreach (Entry e in mList) e.label.transform.localPosition += new Vector3(0f, spacing, 0f);
        mList.Add(new Entry { time = RealTime.time, stay = stayDuration, label = label });
    }

    void Update()
    {
        float now = RealTime.time;
        foreach (Entry e in mList.ToArray())
        {
            float age = now - e.time - e.stay;
            if (age <= 0f) continue;
            float t = fadeTime > 0f ? age / fadeTime : 1f;
            if (t >= 1f)
            {
                mList.Remove(e);
                Destroy(e.label.gameObject);
                continue;
            }
            e.label.alpha = 1f - t;
            e.label.transform.localPosition += new Vector3(0f, rise * RealTime.deltaTime / fadeTime, 0f);
        }
    }
}

/// <summary>Keeps its object at the position of a target. The stand-in has no cameras to project through, so it
/// takes the target's world position as is.</summary>
public class UIFollowTarget : MonoBehaviour
{
    public Transform target;

    void LateUpdate() { if (target != null) transform.position = target.position; }
}
