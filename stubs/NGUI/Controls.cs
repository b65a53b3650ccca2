// Stand-in for NGUI (Tasharen Entertainment): buttons, toggles, inputs, sliders, sounds. Not NGUI itself.
// They react to the messages UICamera sends (OnClick, OnPress, OnHover, OnSelect).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIWidgetContainer
{
    /// <summary>The button whose onClick list is running.</summary>
    public static UIButton current;
    public List<EventDelegate> onClick = new List<EventDelegate>();

    public bool isEnabled { get { return enabled; } set { enabled = value; } }

    void OnClick()
    {
        if (current != null || !isEnabled) return;
        current = this;
        try { EventDelegate.Execute(onClick); } finally { current = null; }
    }
}

/// <summary>Sends a message by name to a target object when the trigger happens.</summary>
public class UIButtonMessage : MonoBehaviour
{
    public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

    public GameObject target;
    public string functionName = "";
    public Trigger trigger = Trigger.OnClick;
    public bool includeChildren;

    void OnClick() { if (trigger == Trigger.OnClick) Send(); }
    void OnHover(bool isOver) { if (isOver ? trigger == Trigger.OnMouseOver : trigger == Trigger.OnMouseOut) Send(); }
    void OnPress(bool isPressed) { if (isPressed ? trigger == Trigger.OnPress : trigger == Trigger.OnRelease) Send(); }

    void Send()
    {
        if (!enabled || string.IsNullOrEmpty(functionName)) return;
        GameObject go = target != null ? target : gameObject;
        if (includeChildren) go.BroadcastMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
        else go.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

/// <summary>Moves the target by an offset while pressed and back on release.</summary>
public class UIButtonOffset : MonoBehaviour
{
    public Transform tweenTarget;
    public Vector3 pressed = new Vector3(2f, -2f, 0f);
    public float duration = 0.2f;
    Vector3 mPos;
    bool mStarted;

    void Start() { if (!mStarted) SetStartPosition((tweenTarget != null ? tweenTarget : transform).localPosition); }

    /// <summary>The resting position the target returns to.</summary>
    public void SetStartPosition(Vector3 pos) { mStarted = true; mPos = pos; }

    void OnPress(bool isPressed)
    {
        if (!enabled) return;
        Start();
        TweenPosition.Begin((tweenTarget != null ? tweenTarget : transform).gameObject, duration, isPressed ? mPos + pressed : mPos);
    }
}

/// <summary>A check box or, with a group number, one of a set of radio buttons. Start shows startsActive without
/// running onChange; later changes (a click, or setting value) run it.</summary>
public class UIToggle : UIWidgetContainer
{
    static readonly List<UIToggle> s_List = new List<UIToggle>();
    /// <summary>The toggle whose onChange list is running.</summary>
    public static UIToggle current;

    public int group;
    public UIWidget activeSprite;
    public bool startsActive;
    public bool optionCanBeNone;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    bool mIsActive;
    bool mStarted;

    void OnEnable() { s_List.Add(this); }
    void OnDisable() { s_List.Remove(this); }
    void Start()
    {
        if (mStarted) return;
        mStarted = true;
        mIsActive = startsActive;
        if (activeSprite != null) activeSprite.alpha = mIsActive ? 1f : 0f;
    }

    /// <summary>Before the toggle starts, setting the value sets startsActive; afterwards it switches and runs onChange.</summary>
    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        set
        {
            if (!mStarted) startsActive = value;
            else if (group == 0 || value || optionCanBeNone) Set(value);
        }
    }

    void OnClick() { if (enabled) value = !value; }

    void Set(bool state)
    {
        if (mIsActive == state) return;
        if (state && group != 0)
            foreach (UIToggle t in s_List.ToArray())
                if (t != this && t.group == group && t.mIsActive) t.Set(false);
        mIsActive = state;
        if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
        UIToggle was = current;
        current = this;
        try { EventDelegate.Execute(onChange); } finally { current = was; }
    }
}

/// <summary>A text field: its value is shown on its label (the default text when empty).</summary>
public class UIInput : UIWidgetContainer
{
    public static UIInput current;
    public UILabel label;
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] string mValue = "";
    string mDefaultText;

    public string value
    {
        get { return mValue; }
        set
        {
            value = value ?? "";
            if (mValue == value) return;
            if (mDefaultText == null) mDefaultText = label != null ? label.text : "";
            mValue = value;
            UpdateLabel();
            Run(onChange);
        }
    }

    /// <summary>Whether the field has the keyboard focus (UICamera's selected object).</summary>
    public bool isSelected
    {
        get { return UICamera.selectedObject == gameObject; }
        set { if (value) UICamera.selectedObject = gameObject; else if (isSelected) UICamera.selectedObject = null; }
    }

    /// <summary>Enter pressed: runs onSubmit.</summary>
    public void Submit() { Run(onSubmit); }

    void UpdateLabel() { if (label != null) label.text = mValue == "" ? mDefaultText ?? "" : mValue; }

    void Run(List<EventDelegate> list)
    {
        UIInput was = current;
        current = this;
        try { EventDelegate.Execute(list); } finally { current = was; }
    }
}

/// <summary>A bar filled from 0 to 1; the foreground sprite's fill follows the value.</summary>
public class UIProgressBar : UIWidgetContainer
{
    public static UIProgressBar current;
    public UIWidget foregroundWidget;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] protected float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (mValue == v) return;
            mValue = v;
            if (foregroundWidget is UISprite s) s.fillAmount = v;
            UIProgressBar was = current;
            current = this;
            try { EventDelegate.Execute(onChange); } finally { current = was; }
        }
    }
}

public class UISlider : UIProgressBar { }

/// <summary>Plays a sound on a trigger. The sound goes to <see cref="player"/> (set by the audio stand-in); without it nothing is heard.</summary>
public class UIPlaySound : MonoBehaviour
{
    public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, Custom }

    public UnityEngine.Object audioClip;
    public Trigger trigger = Trigger.OnClick;
    public float volume = 1f;
    public float pitch = 1f;
    /// <summary>Plays a clip at a volume and pitch.</summary>
    public static Action<UnityEngine.Object, float, float> player;

    void OnClick() { if (trigger == Trigger.OnClick) Play(); }

    public void Play() { if (enabled && audioClip != null) player?.Invoke(audioClip, volume, pitch); }
}
