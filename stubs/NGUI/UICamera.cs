// Stand-in for NGUI (Tasharen Entertainment): UICamera, the event dispatcher. Not NGUI itself. There is no ray
// casting: the host or a test names the object under the pointer and calls Click/Press/Hover/Select, and the
// events go out as NGUI sends them (messages OnPress, OnClick, OnHover, OnSelect to the object's behaviours).
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public GameObject current;
        public GameObject pressed;
    }

    public delegate void OnScreenResize();
    public static OnScreenResize onScreenResize;

    /// <summary>The camera delivering the current event (null when the scene has none).</summary>
    public static UICamera current;
    public static MouseOrTouch currentTouch;
    public static GameObject hoveredObject;
    /// <summary>A copy of every delivered event also goes to this object.</summary>
    public static GameObject genericEventHandler;
    /// <summary>When set, only this object and its children receive input; events for any other object go to it instead.</summary>
    public static GameObject fixedInputHandler;
    public static GameObject lastObjectThatReceivedMessage;
    /// <summary>The collider of the object last under the pointer (its collider is null when it has none).</summary>
    public static RaycastHit lastHit;
    static GameObject s_Selected;
    static readonly List<UICamera> s_List = new List<UICamera>();
    static readonly MouseOrTouch s_Mouse = new MouseOrTouch();

    static UICamera() { Engine.ResetHooks += () => { s_List.Clear(); current = null; currentTouch = null; hoveredObject = s_Selected = genericEventHandler = fixedInputHandler = lastObjectThatReceivedMessage = null; onScreenResize = null; lastHit = default; }; }

    void Awake() { s_List.Add(this); }
    void OnDestroy() { s_List.Remove(this); }

    public static GameObject selectedObject
    {
        get { return s_Selected; }
        set
        {
            if (s_Selected == value) return;
            GameObject old = s_Selected;
            s_Selected = value;
            if (old != null) Notify(old, "OnSelect", false);
            if (value != null) Notify(value, "OnSelect", true);
        }
    }

    /// <summary>Input goes out while the scene has no UICamera or one of its UICameras is enabled.</summary>
    static bool Accepting()
    {
        current = null;
        foreach (UICamera c in s_List) if (NGUITools.GetActive(c)) { current = c; return true; }
        return s_List.Count == 0;
    }

    /// <summary>Sends a message to an active object (and a copy to the generic handler), as NGUI does for its events.</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (!NGUITools.GetActive(go)) return;
        if (fixedInputHandler != null && !go.transform.IsChildOf(fixedInputHandler.transform)) go = fixedInputHandler;
        lastObjectThatReceivedMessage = go;
        go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        if (genericEventHandler == null || genericEventHandler == go) return;
        lastObjectThatReceivedMessage = go;
        genericEventHandler.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>Moves the pointer onto (or off) an object: OnHover(false) to the old one, OnHover(true) to the new.</summary>
    public static void Hover(GameObject go)
    {
        if (!Accepting() || hoveredObject == go) return;
        Touch(go);
        if (hoveredObject != null) Notify(hoveredObject, "OnHover", false);
        hoveredObject = go;
        if (go != null) Notify(go, "OnHover", true);
    }

    /// <summary>Presses or releases the pointer on an object (OnPress(true/false)); a press also selects it.</summary>
    public static void Press(GameObject go, bool pressed)
    {
        if (!Accepting()) return;
        Touch(go);
        if (pressed)
        {
            s_Mouse.pressed = go;
            Notify(go, "OnPress", true);
            selectedObject = go;
        }
        else
        {
            GameObject was = s_Mouse.pressed ?? go;
            s_Mouse.pressed = null;
            Notify(was, "OnPress", false);
        }
    }

    /// <summary>A tap on an object as a player makes it: hover, press (which selects it), release, then OnClick.</summary>
    public static void Click(GameObject go)
    {
        if (!Accepting() || !NGUITools.GetActive(go)) return;
        Hover(go);
        Press(go, true);
        Press(go, false);
        Touch(go);
        Notify(go, "OnClick", null);
    }

    static void Touch(GameObject go)
    {
        s_Mouse.current = go;
        lastHit = new RaycastHit { collider = go != null ? go.GetComponent<Collider>() : null };
        currentTouch = s_Mouse;
    }
}
