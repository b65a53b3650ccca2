using UnityEngine;

/// <summary>
/// A place in a screen for a shared button prefab: the button is made as a child on first use and gets the
/// reference's text and click target.
/// </summary>
public class ButtonReference : MonoBehaviour
{
    public GameButtonUI prefab;
    /// <summary>Text id (or raw text) put on the button.</summary>
    public string text;

    private GameButtonUI _instance;

    /// <summary>The button under this reference (made from the prefab, or the one already among the children).</summary>
    public GameButtonUI instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GetComponentInChildren<GameButtonUI>(true);
                if (_instance == null && prefab != null)
                {
                    _instance = (GameButtonUI)Instantiate(prefab);
                    _instance.transform.parent = transform;
                    _instance.transform.localPosition = Vector3.zero;
                    _instance.transform.localScale = Vector3.one;
                }
                if (_instance != null && !string.IsNullOrEmpty(text))
                {
                    _instance.SetText(text);
                }
            }
            return _instance;
        }
    }

    public void SetText(string value)
    {
        text = value;
        instance.SetText(value);
    }

    /// <summary>Object that gets the click message (with the button as argument).</summary>
    public GameObject target
    {
        get
        {
            return Message().target;
        }
        set
        {
            Message().target = value;
        }
    }

    public string targetFunction
    {
        get
        {
            return Message().functionName;
        }
        set
        {
            Message().functionName = value;
        }
    }

    private UIButtonMessage Message()
    {
        GameObject button = instance.gameObject;
        UIButtonMessage message = button.GetComponent<UIButtonMessage>();
        return message != null ? message : button.AddComponent<UIButtonMessage>();
    }

    private void Awake()
    {
        GameButtonUI made = instance;
    }
}
