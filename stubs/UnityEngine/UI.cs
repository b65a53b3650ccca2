// Stand-in for Unity's engine (uGUI: UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems) and
// UnityEngine.Assertions: not Unity itself. Nothing is drawn; a button's click is its onClick event, which the host invokes.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> m_Listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { m_Listeners.Add(call); }
        public void Invoke() { foreach (UnityAction a in m_Listeners.ToArray()) a(); }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>The game only imports this namespace.</summary>
    public class EventSystem : MonoBehaviour { }
}

namespace UnityEngine.Assertions
{
    /// <summary>The game only imports this namespace.</summary>
    public static class Assert { }
}
