/*
 * Resolves localized strings for NGUI labels and fills in their placeholders. The label helpers
 * rewrite the numeric suffix of a label's UILocalize key and then look that key up. Card and
 * quest-condition texts replace each {name} token with a value read from the CardData or
 * QuestCondition, and keep the token's name when no rule matches. LocalizeText formats with
 * arguments, then expands every <key> block into its localized text.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using SelroVan.GameData;
using SelroVan.QuestEvents;


public static class LocalizationUtils
{
	
	/// <summary>
	/// Public and not readonly, so GetDefaultLanguageName returns whatever value is held here at
	/// call time for any system language it doesn't map.
	/// </summary>
	public static string DEFAULT_LANGUAGE = "English";
    
    /// <summary>
    /// Replaces everything after the key's last underscore with parameter and writes the new key
    /// back onto the component, so later calls still find the same split point: "mission_name_3"
    /// with 7 becomes "mission_name_7". A key missing from the table blanks the label instead of
    /// showing raw text.
    /// </summary>
    public static void LocalizeLabel(UILabel label, int parameter)
    {
        UILocalize localize = label.GetComponent<UILocalize>();
        if (localize == null)
        {
            Debug.LogError("No localize component on label");
            return;
        }

        int lastUnderscoreIndex = localize.key.LastIndexOf("_", StringComparison.Ordinal);
        if (lastUnderscoreIndex == -1)
        {
            Debug.LogError("Localize key does not contain '_' symbol");
            return;
        }

        localize.key = localize.key.Substring(0, lastUnderscoreIndex + 1) + parameter;

        if (!Localization.Exists(localize.key))
        {
            label.text = String.Empty;
        }
        else
        {
            SetLabelText(label, localize.key);
        }
    }
    
    /// <summary>
    /// Treats text as a localization key; null or empty is written to the label unchanged.
    /// </summary>
    public static void SetLabelText(UILabel label, string text) 
    {
        if (!string.IsNullOrEmpty(text))
        {
            text = Localization.Get(text);
        }

        label.text = text;
    }

    /// <summary>
    /// Localizes first and then fills {name} tokens from card, so the tokens come from the
    /// localized text.
    /// </summary>
    public static void LocalizeCardData(UILabel label, CardData card, int parameter)
    {
        LocalizeLabel(label, parameter);

        label.text = ConvertCardStringTemplate(label.text, card);
    }

    /// <summary>
    /// A condition with no text id falls back to its ToString. Otherwise every '&amp;' is stripped,
    /// and each lazily matched {name} token is resolved, so "{a} of {b}" gives two matches rather
    /// than one.
    /// </summary>
    public static string LocalizeQuestCondition(QuestCondition questCondition, QuestEventManager qeManager = null)
    {
        string textId = questCondition.GetTextId();

        if (string.IsNullOrEmpty(textId))
        {
            return questCondition.ToString();
        }

        string text = Localization.Get(textId);

        text = Regex.Replace(text, "&", String.Empty);

        text = Regex.Replace(
            text,
            @"\{(.+?)\}",
            (obj) => GetParamFromQuestCondition(obj.Groups[1].Value, questCondition, qeManager)
        );

        return text;
    }

    private static string ConvertCardStringTemplate(string str, CardData card)
    {
        if (string.IsNullOrEmpty(str))
        {
            return str;
        }

        str = Regex.Replace(
            str,
            @"\{(.+?)\}",
            (obj) => GetParamFromCard(obj.Groups[1].Value, card)
        );

        return str;
    }

    /// <summary>
    /// Unknown names, and indexed names whose index is out of range, return the name unchanged. The
    /// trailing digit is parsed once up front and used only by the indexed branches, so
    /// "action_parameter2" reads actionParameters[2].
    /// </summary>
    private static string GetParamFromCard(string param, CardData card)
    {
        if (string.IsNullOrEmpty(param))
        {
            return param;
        }

        string paramValue = param;
        int paramIndex = ConvertLastCharToInt(param);

        if (param.Equals("attack")) 
        {
            paramValue = card.GetDamage().ToString();
        }
        else if (param.Equals("accuracy"))
        {
            paramValue = card.accuracy.ToString();
        }   
        else if (param.Equals("heal"))
        {
            // With actionParameters {30, 1}, heal gives "*30%"; a zero second entry drops the '%'.
            paramValue = "*" + card.actionParameters[0].ToString();
            bool isPercent = card.actionParameters[1] != 0;
            paramValue = isPercent ? paramValue + "%" : paramValue;
        }
        else if (param.Equals("chance_damage"))
        {
            int chance = card.actionParameters[0];
            bool isPercent = card.actionParameters[2] != 0;
            paramValue = chance.ToString() + (isPercent ? "%" : string.Empty);
        }
        else if (param.Equals("overwatch"))
        {
            paramValue = card.actionParameters[1].ToString();
        }
        else if (param.Equals("effort"))
        {
            paramValue = Mathf.Abs(card.actionParameters[0]).ToString();
        }
        else if (param.Equals("ammo_capacity"))
        {
            paramValue = card.ammoCapacity.ToString();
        }
        else if (param.Equals("move_points_bonus"))
        {
            paramValue = card.movePoints.ToString();
        }
        else if (param.Equals("range"))
        {
            // MinRange 2 and MaxRange 5 give "2-5"; a zero minimum shows only "5".
            paramValue = card.MinRange() > 0 ? (card.MinRange().ToString() + "-" + card.MaxRange().ToString()) : card.MaxRange().ToString();
        }
        else if (param.StartsWith("action_parameter") && IndexInsideRange(paramIndex, card.actionParameters))
        {
            paramValue = card.actionParameters[paramIndex].ToString();
        }
        else if (param.StartsWith("additional_action_parameter") && IndexInsideRange(paramIndex, card.additionalActionParameters))
        {
            paramValue = card.additionalActionParameters[paramIndex].ToString();
        }
        else if (param.StartsWith("trigger_action_parameter") && card.isTrigger)
        {
            // The index is clamped rather than range-checked, so a missing digit (-1) reads entry
            // 0 and a too-large digit reads the last entry.
            int triggerIndex = Mathf.Clamp(paramIndex, 0, card.triggerActionParameters.Length - 1);
            paramValue = card.triggerActionParameters[triggerIndex].ToString();
        }
        else if (param.StartsWith("trigger_condition1_param") && card.isTrigger && IndexInsideRange(paramIndex, card.triggerParameters))
        {
            paramValue = card.triggerParameters[paramIndex].ToString();
        }
        else if (param.StartsWith("trigger_condition2_param") && card.isTrigger && IndexInsideRange(paramIndex + 2, card.triggerParameters))
        {
            paramValue = card.triggerParameters[paramIndex + 2].ToString();
        }

        return paramValue;
    }

    /// <summary>
    /// quest_condition_param tokens use their trailing digit as a key into the condition's
    /// parameters. global_ tokens need a manager, and "global_score" is looked up as "score". Any
    /// other token, or a missing key, stays as its own name.
    /// </summary>
    private static string GetParamFromQuestCondition(string param, QuestCondition condition, QuestEventManager mgr)
    {
        if (string.IsNullOrEmpty(param))
        {
            return param;
        }

        string paramValue = param;

        if (param.StartsWith("quest_condition_param"))
        {
            int questConditionParameterIndex = ConvertLastCharToInt(param);

            if (condition.parameters.ContainsKey(questConditionParameterIndex))
            {
                paramValue = condition.parameters[questConditionParameterIndex].ToString();
            }
        }
        else if (param.StartsWith("global_") && mgr != null)
        {
            // removing "global_" part from string
            param = param.Remove(0, 7);
            paramValue = mgr.GetGlobalParameterValueByName(param).ToString();
        }

        return paramValue;
    }

    /// <summary>
    /// Parses only the final character, so "param12" yields 2 and a non-digit ending yields -1.
    /// </summary>
    private static int ConvertLastCharToInt(string str)
    {
        int id = -1;

        if (!int.TryParse(str.Substring(str.Length - 1, 1), out id))
        {
            id = -1;
        }

        return id;
    }

    private static bool IndexInsideRange(int index, int[] array)
    {
        return array != null && index >= 0 && index < array.Length;
    }
    
    public static void LocalizeLabelText(UILabel label, params object[] args) 
	{
		UILocalize localize = label.GetComponent<UILocalize>();
        if (localize == null)
        {
            Debug.LogError("No localize component on label");
            return;
        }

        label.text = LocalizeText(localize.key, args);
	}
	
	/// <summary>
	/// Formats before expanding, so arguments may carry &lt;key&gt; blocks too. Each pass takes the
	/// first '&gt;' and the nearest '&lt;' before it, then splices in that key's text, which is
	/// scanned again. A '&gt;' at index 0 ends the loop.
	/// </summary>
	public static string LocalizeText(string textId, params object[] args) 
	{
		string text = Localization.Get(textId);

        if (args != null)
        {
            text = string.Format(text, args);
        }

        int cutIndex = 0;

        while ((cutIndex = text.IndexOf('>')) > 0)
        {
            int blockStart = text.LastIndexOf('<', cutIndex);
            if (blockStart == -1)
            {
                Debug.LogError("No matching opening brace in text: " + text);
                break;
            }
        
            string localizationKey = text.Substring(blockStart + 1, cutIndex - blockStart - 1);

            text = text.Substring(0, blockStart) + Localization.Get(localizationKey) + text.Substring(cutIndex + 1, text.Length - cutIndex - 1);
        }

        return text;
	}

    /// <summary>
    /// Probes loading_hint_0, loading_hint_1 and so on until Localization.Get returns the id
    /// unchanged, which the loop treats as a missing entry. With hints 0–4 present it stops at 5
    /// and returns 4; with none it returns -1.
    /// </summary>
    public static int FindMaxLoadingHintId() 
    {
        int hintId = 0;
        string textId = "loading_hint_" + hintId;

        while (!Localization.Get(textId).Equals(textId))
        {
            hintId++;
            textId = "loading_hint_" + hintId;
        }

        return hintId > 0 ? hintId - 1 : -1;
    }

    /// <summary>
    /// Maps eight system languages to names; any other, English included, falls back to
    /// DEFAULT_LANGUAGE.
    /// </summary>
    public static string GetDefaultLanguageName()
    {
        string langName = DEFAULT_LANGUAGE;

        switch (Application.systemLanguage)
        {
            case SystemLanguage.Russian: langName = "Russian"; break;
            case SystemLanguage.German: langName = "German"; break;
            case SystemLanguage.Spanish: langName = "Spanish"; break;
            case SystemLanguage.Italian: langName = "Italian"; break;
            case SystemLanguage.French: langName = "French"; break;
            case SystemLanguage.Chinese: langName = "Chinese"; break;
            case SystemLanguage.Korean: langName = "Korean"; break;
            case SystemLanguage.Japanese: langName = "Japanese"; break;
        }

        return langName;
    }

    /// <summary>
    /// Exact, case-sensitive match against seven names; "English" and "Russian" return false.
    /// </summary>
    public static bool IsNewLang(string langName)
    {
        string[] listLang = {
                                "German",
                                "Spanish",
                                "Italian",
                                "French",
                                "Chinese",
                                "Korean",
                                "Japanese"
                            };
                
        return Array.Exists(listLang, lang => lang.Equals(langName));
    }
}
