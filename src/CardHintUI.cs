/*
 * Works out which rule hints a card shows and drives one hint line. FindHints tests each rule in
 * HintType order, and each CardHintUI then shows the localized text of one type or hides itself.
 */
using System.Collections.Generic;
using SelroVan.GameData;

/// <summary>One line under a card's description explaining a rule the card has (overwatch, jump, ...).</summary>
public class CardHintUI : UnityEngine.MonoBehaviour
{
    public enum HintType { IgnoreDefence, Overwatch, Status, Jump, Companion, Grenade, Trigger, TwoHanded, AllTargets }

    public UIWidget background;
    public UILabel label;

    /// <summary>The rules the card has, in HintType order.</summary>
    public static HintType[] FindHints(CardData card)
    {
        // Because the checks run in enum order, the array keeps HintType order, and a card with no
        // matching rule gives an empty array. Example: a Damage card with parameters 10, 50, 1
        // gives IgnoreDefence, then Overwatch.
        var hints = new List<HintType>();
        if (card.IsIgnoreDefence())
        {
            hints.Add(HintType.IgnoreDefence);
        }
        if (card.GetOverwatchPercent() > 0)
        {
            hints.Add(HintType.Overwatch);
        }
        if (card.IsApplyStatus())
        {
            hints.Add(HintType.Status);
        }
        if (card.IsJump())
        {
            hints.Add(HintType.Jump);
        }
        if (card.IsSpawnCompanion())
        {
            hints.Add(HintType.Companion);
        }
        if (card.IsThrowGrenade())
        {
            hints.Add(HintType.Grenade);
        }
        if (card.isTrigger)
        {
            hints.Add(HintType.Trigger);
        }
        if (card.handType == CardData.HandType.TwoHanded)
        {
            hints.Add(HintType.TwoHanded);
        }
        if (card.AffectAllTargets())
        {
            hints.Add(HintType.AllTargets);
        }
        return hints.ToArray();
    }

    /// <summary>Shows the hint's text (text id card_hint_&lt;type&gt;).</summary>
    public void ShowHint(HintType type)
    {
        if (label != null)
        {
            // The text id is built from the enum name in lower case, so TwoHanded reads
            // card_hint_twohanded, and renaming a HintType value changes its id.
            label.text = Localization.Get("card_hint_" + type.ToString().ToLowerInvariant());
        }
        UIUtils.SetActive(gameObject, true);
    }

    public void Hide()
    {
        UIUtils.SetActive(gameObject, false);
    }
}
