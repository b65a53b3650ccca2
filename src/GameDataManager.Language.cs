using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts of every language come from Resources/Localization: a tab-separated header "KEY" followed by
/// one column per language name, then one key per line. The language chosen is kept in the player
/// preferences (TextsKeys.PREF_LANGUAGE); until one is chosen the first column's language is used.
/// </summary>
public static partial class GameDataManager
{
    static partial void OnDataLoaded()
    {
        var file = Resources.Load<TextAsset>("Localization");
        if (file == null)
            return;
        var languages = new Dictionary<string, Dictionary<string, string>>();
        foreach (var row in ParseTable(file.text))
        {
            foreach (var cell in row)
            {
                if (cell.Key == "KEY" || cell.Value == null)
                    continue;
                if (!languages.ContainsKey(cell.Key))
                    languages[cell.Key] = new Dictionary<string, string>();
                languages[cell.Key][(string) row["KEY"]] = cell.Value.ToString();
            }
        }
        foreach (var language in languages)
            Localization.Set(language.Key, language.Value);
        Localization.language = PlayerPrefs.GetString(TextsKeys.PREF_LANGUAGE, Localization.language);
    }

    public static void SetCurrentLanguage(string langName)
    {
        Localization.language = langName;
        PlayerPrefs.SetString(TextsKeys.PREF_LANGUAGE, Localization.language);
    }
}
