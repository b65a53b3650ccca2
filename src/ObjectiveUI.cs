/*
 * Fills one objective line. Setup writes the text and switches the main, optional and done marks;
 * SetupRewards hands the quest event's rewards to every reward widget on the line.
 */
using System.Collections.Generic;
using SelroVan.GameData;
using SelroVan.QuestEvents;
using UnityEngine;

/// <summary>A line of a mission's objectives: its text, main or optional look, done mark and rewards.</summary>
public class ObjectiveUI : MonoBehaviour
{
    public UILabel textLabel;
    public GameObject mainIcon;
    public GameObject optionalIcon;
    public GameObject completeMark;
    public VictoryChallengeUI.RewardUI[] rewardsUI = new VictoryChallengeUI.RewardUI[0];

    /// <summary>Text is a text id when localize.</summary>
    public void Setup(string text, bool isMainMission, bool isComplete, bool localize)
    {
        if (textLabel != null)
            textLabel.text = localize ? Localization.Get(text) : text;
        UIUtils.SetActive(mainIcon, isMainMission);
        // Exactly one of the two icons is shown, picked by isMainMission.
        UIUtils.SetActive(optionalIcon, !isMainMission);
        UIUtils.SetActive(completeMark, isComplete);
    }

    public void SetupRewards(QuestEvent questEvent, bool isComplete, List<RewardItemData> precalculatedRewards = null)
    {
        // Every reward widget gets the same rewards, completion flag and reuse flag.
        // precalculatedRewards is passed on unchanged and is null by default.
        foreach (VictoryChallengeUI.RewardUI rewardUI in rewardsUI)
            rewardUI.SetRewards(questEvent.GetRewards(), isComplete, questEvent.isReusable, precalculatedRewards);
    }

    public void SetVisible(bool visible)
    {
        UIUtils.SetActive(gameObject, visible);
    }
}
