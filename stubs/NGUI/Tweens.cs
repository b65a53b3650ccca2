// Stand-in for NGUI (Tasharen Entertainment): UITweener, the Tween* classes, UIPlayTween and SpringPosition. Not
// NGUI itself. Tweens advance in Update with the frame loop's time and run their finish handlers at the end.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
    public enum Style { Once, Loop, PingPong }

    /// <summary>The tween whose finish handlers are running.</summary>
    public static UITweener current;

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public bool ignoreTimeScale = true;
    public float delay;
    public float duration = 1f;
    public int tweenGroup;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    /// <summary>Run at the end of a forward (or reverse) play only, after onFinished.</summary>
    public List<EventDelegate> onFinishedForward = new List<EventDelegate>();
    public List<EventDelegate> onFinishedReverse = new List<EventDelegate>();

    bool mStarted;
    float mStartTime;
    float mFactor;
    bool mReverse;

    float amountPerDelta { get { return (duration > 0f ? 1f / duration : 1000f) * (mReverse ? -1f : 1f); } }

    protected virtual void Update()
    {
        float time = ignoreTimeScale ? RealTime.time : Time.time;
        if (!mStarted) { mStarted = true; mStartTime = time + delay; }
        if (time < mStartTime) return;
        mFactor += amountPerDelta * (ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime);
        if (style == Style.Loop) { if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor); }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f) { mFactor = 1f - (mFactor - 1f); mReverse = true; }
            else if (mFactor < 0f) { mFactor = -mFactor; mReverse = false; }
        }
        if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
            Finish();
        }
        else Sample(mFactor, false);
    }

    void Finish()
    {
        UITweener was = current;
        current = this;
        try
        {
            EventDelegate.Execute(onFinished);
            EventDelegate.Execute(mReverse ? onFinishedReverse : onFinishedForward);
        }
        finally { current = was; }
    }

    /// <summary>Shows the tween at a factor from 0 (start) to 1 (end), eased by the method.</summary>
    public void Sample(float factor, bool isFinished)
    {
        float v = Mathf.Clamp01(factor);
        // NGUI also passes the eased value through the tweener's animationCurve and has BounceIn
        // and BounceOut methods. This stub has neither.
        switch (method)
        {
            case Method.EaseIn: v = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - v)); break;
            case Method.EaseOut: v = Mathf.Sin(0.5f * Mathf.PI * v); break;
            case Method.EaseInOut: v = v - Mathf.Sin(v * 2f * Mathf.PI) / (2f * Mathf.PI); break;
        }
        OnUpdate(v, isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    public void AddOnFinished(EventDelegate del) { EventDelegate.Add(onFinished, del); }

    /// <summary>
    /// Play here only sets the direction and enables the tween. NGUI's Play also restarts the delay
    /// of a tween that was disabled and calls Update at once, sampling a frame in the same call.
    /// </summary>
    public void Play(bool forward)
    {
        mReverse = !forward;
        enabled = true;
    }
    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }

    /// <summary>Back to the start of the current direction, waiting for the delay again.</summary>
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mReverse ? 1f : 0f;
        Sample(mFactor, false);
    }

    public virtual void SetEndToCurrentValue() { }

    /// <summary>Starts a tween of that type on the object (added if missing), from the start, once.</summary>
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>() ?? go.AddComponent<T>();
        comp.style = Style.Once;
        comp.duration = duration;
        comp.mStarted = false;
        comp.mReverse = false;
        comp.mFactor = 0f;
        comp.enabled = true;
        return comp;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }
    protected override void OnUpdate(float f, bool isFinished) { value = from * (1f - f) + to * f; }
    public override void SetEndToCurrentValue() { to = value; }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.from = comp.value;
        comp.to = pos;
        if (duration <= 0f) { comp.Sample(1f, true); comp.enabled = false; }
        return comp;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }
    protected override void OnUpdate(float f, bool isFinished) { value = from * (1f - f) + to * f; }
    public override void SetEndToCurrentValue() { to = value; }
}

/// <summary>Rotates between two sets of Euler angles.</summary>
public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float f, bool isFinished) { transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, f)); }
    public override void SetEndToCurrentValue() { to = transform.localEulerAngles; }
}

/// <summary>Fades the widget or panel on its object.</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    public float value
    {
        get { UIWidget w = GetComponent<UIWidget>(); if (w != null) return w.alpha; UIPanel p = GetComponent<UIPanel>(); return p != null ? p.alpha : 1f; }
        set { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.alpha = value; else { UIPanel p = GetComponent<UIPanel>(); if (p != null) p.alpha = value; } }
    }
    protected override void OnUpdate(float f, bool isFinished) { value = Mathf.Lerp(from, to, f); }
    public override void SetEndToCurrentValue() { to = value; }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void OnUpdate(float f, bool isFinished) { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.color = Color.Lerp(from, to, f); }
    public override void SetEndToCurrentValue() { UIWidget w = GetComponent<UIWidget>(); if (w != null) to = w.color; }
}

/// <summary>Plays the tweens of a group on a target object (and its children) forward or back.</summary>
public class UIPlayTween : MonoBehaviour
{
    public GameObject tweenTarget;
    public int tweenGroup;
    public bool includeChildren;
    public bool resetOnPlay;

    public void Play(bool forward)
    {
        GameObject go = tweenTarget != null ? tweenTarget : gameObject;
        if (!go.activeSelf) go.SetActive(true);
        UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();
        foreach (UITweener tw in tweens)
        {
            if (tw.tweenGroup != tweenGroup) continue;
            tw.Play(forward);
            if (resetOnPlay) tw.ResetToBeginning();
        }
    }
}

/// <summary>Springs its object's position towards a target and calls onFinished when it gets there.</summary>
public class SpringPosition : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target;
    public float strength = 10f;
    public bool worldSpace;
    public bool ignoreTimeScale;
    public OnFinished onFinished;

    void Update()
    {
        float dt = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
        Vector3 pos = worldSpace ? transform.position : transform.localPosition;
        pos = Vector3.Lerp(pos, target, 1f - Mathf.Exp(-strength * dt));
        bool done = (pos - target).sqrMagnitude < 0.01f;
        if (done) pos = target;
        if (worldSpace) transform.position = pos; else transform.localPosition = pos;
        if (!done) return;
        enabled = false;
        onFinished?.Invoke();
    }
}
