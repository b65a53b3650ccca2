// Stand-in for NGUI (Tasharen Entertainment): Localization and UILocalize. Not NGUI itself.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts by key for each language. The game's language data is fed in with <see cref="Set"/> (or on demand through
/// <see cref="loader"/>); <see cref="language"/> picks the current one. A missing key reads back as the key.
/// </summary>
public static class Localization
{
    static readonly Dictionary<string, Dictionary<string, string>> s_Languages = new Dictionary<string, Dictionary<string, string>>();
    static string s_Language = "";

    /// <summary>Asked for the texts of a language not yet set (returns null if it has none).</summary>
    public static Func<string, Dictionary<string, string>> loader;

    static Localization() { Engine.ResetHooks += () => { s_Languages.Clear(); s_Language = ""; loader = null; }; }

    /// <summary>Keeps the texts of one language; the first language given becomes the current one.</summary>
    public static void Set(string language, Dictionary<string, string> texts)
    {
        s_Languages[language] = new Dictionary<string, string>(texts);
        if (s_Language == "") s_Language = language;
    }

    /// <summary>The current language; setting it loads its texts if needed and relabels every UILocalize.</summary>
    public static string language
    {
        get { return s_Language; }
        set
        {
            if (value == null || value == s_Language) return;
            if (!s_Languages.ContainsKey(value))
            {
                Dictionary<string, string> texts = loader?.Invoke(value);
                if (texts == null) { Debug.LogWarning("Localization: no texts for language " + value); return; }
                s_Languages[value] = texts;
            }
            s_Language = value;
            foreach (UILocalize loc in UnityEngine.Object.FindObjectsOfType<UILocalize>()) loc.OnLocalize();
        }
    }

    public static bool Exists(string key) { return key != null && s_Languages.TryGetValue(s_Language, out var d) && d.ContainsKey(key); }

    public static string Get(string key)
    {
        if (key != null && s_Languages.TryGetValue(s_Language, out var d) && d.TryGetValue(key, out string text)) return text;
        return key;
    }
}

/// <summary>Puts the text of its key, in the current language, on the label of its object.</summary>
public class UILocalize : MonoBehaviour
{
    public string key = "";
    bool mStarted;

    void Start() { mStarted = true; OnLocalize(); }
    void OnEnable() { if (mStarted) OnLocalize(); }

    internal void OnLocalize()
    {
        UILabel label = GetComponent<UILabel>();
        if (label == null) return;
        if (string.IsNullOrEmpty(key)) key = label.text;
        if (!string.IsNullOrEmpty(key)) label.text = Localization.Get(key);
    }
}
