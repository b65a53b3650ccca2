// Stand-in for Unity's engine (uGUI: UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems) and
// UnityEngine.Assertions: not Unity itself. Nothing is drawn; no uGUI button is clicked (the host builds none).
using System;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        public void AddListener(UnityAction call) { }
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
