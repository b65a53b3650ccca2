/*
 * Routes game events to the message UIs: character dialogs go to the hero dialog, popup and
 * current-wave events go to the popup effect, and reward events go to the challenge-complete popup
 * through GameLogic. Awake swaps the popup prefab references for instances under popupsRoot. Init
 * must supply the QuestEventManager before any reward or wave event arrives, since quest lookups
 * and wave texts read it. The remaining public methods combine the state of all three message UIs.
 */
using SelroVan.GameEvents;
using UnityEngine;
using SelroVan.GameData;
using SelroVan.QuestEvents;

public class GameMessagesManager : MonoBehaviour
{
    public Transform popupsRoot;
    public GameMessageUI heroDialog;
    public PopupFxUI popupMessage;
    public PopupRewardMessageUI popupRewardMessage;

    private QuestEventManager _questManager;

    public void Awake()
    {
        // From here on these fields refer to the created instances, not the prefabs.
        popupMessage = Utils.InstatiateAndParent(popupMessage, popupsRoot);
        popupRewardMessage = Utils.InstatiateAndParent(popupRewardMessage, popupsRoot);
    }

    public void Init(QuestEventManager questManager)
    {
        _questManager = questManager;
    }

    public void Show(GameEvent e, bool isFirstMessage)
    {
        if (e is GameMessageEvent && heroDialog != null)
        {
            var message = (GameMessageEvent)e;

            // The dialog is enabled even when the character is not found, so its previous name and
            // text stay.
            heroDialog.SetEnabled(true, isFirstMessage);

            var charData = CharactersDB.Get(message.characterId);
            if (charData != null)
            {
                heroDialog.SetPortrait(charData.portrait);
                heroDialog.SetNameAndText(charData.name, message.text);
            }
        }
        else if ((e is GamePopupMessageEvent) && popupMessage != null)
        {
            var message = (GamePopupMessageEvent)e;
            popupMessage.Show(null, message.text, true);
        }
        else if (e is GameCurrentWaveMessageEvent && popupMessage != null)
        {
            var message = (GameCurrentWaveMessageEvent)e;
            // A delta of 0 shows the current ArenaWave value.
            var text = GetPvEArenaWaveText(0, false, message.finalWave);
            popupMessage.Show(null, text, false);
        }
        else if (e is GameRewardMessageEvent)
        {
            if (_questManager == null)
            {
                Log.Error("GameMessagesManager:QuestManager==null!");
                return;
            }

            var message = (GameRewardMessageEvent)e;
            // Takes the first quest whose challengeId matches.
            var quest = _questManager.GetEvents().Find(o => o.challengeId == message.challengeId);
            if (quest == null)
            {
                Log.Error($"GameMessagesManager:NotFoundQuestWithChallegeId:{message.challengeId}");
                return;
            }

            PopupRewardMessageUI popup = null;
            // Non-arena quests pass a null popup and a null cost text, with showCost left true.
            var costText = (string)null;
            var showCost = true;

            var isArenaQuest = _questManager.IsArena() || _questManager.IsSkullsArena();
            var isVictoryQuest = quest.IsVictoryQuest();
            // This equals isArenaQuest || !isVictoryQuest, so only victory quests outside an arena
            // show no popup.
            var showReward = isArenaQuest || (!isArenaQuest && !isVictoryQuest);

            if (isArenaQuest)
            {
                showCost = false;
                popup = popupRewardMessage;
                // In a plain arena the delta of -1 reports one less than the counter, so with
                // ArenaWave at 4 the text names wave 3.
                costText = _questManager.IsSkullsArena() ? GetSkullsArenaWaveText() : GetPvEArenaWaveText(-1, true, isVictoryQuest);
            }

            if (showReward)
                SingletonOneScene<GameLogic>.Instance().gameUi.ShowChallengeCompletePopupMessage(quest, popup, costText, showCost, true);
        }
    }

    public bool IsEnabled()
    {
        return (heroDialog != null && heroDialog.IsEnabled()) ||
            (popupMessage != null && popupMessage.isActiveAndEnabled) ||
            (popupRewardMessage != null && popupRewardMessage.isActiveAndEnabled);
    }

    public void SetEnabled(bool value)
    {
        if (heroDialog != null)
        {
            heroDialog.SetEnabled(value);
        }
        // Enabling does not show the popups; only disabling ends or hides them.
        if (popupMessage != null && !value)
        {
            popupMessage.OnEndAnimation();
        }
        if (popupRewardMessage != null && !value)
        {
            popupRewardMessage.gameObject.SetActive(false);                
        }
    }

    public bool IsAnimate()
    {
        // Active popups count as animating for as long as they are shown.
        return (heroDialog != null && heroDialog.IsAnimate()) ||
                (popupMessage != null && popupMessage.isActiveAndEnabled) ||
                (popupRewardMessage != null && popupRewardMessage.isActiveAndEnabled);
    }

    public void EndAnimation()
    {
        // Only the hero dialog has an animation to finish here.
        if (heroDialog)
        {
            heroDialog.EndAnimation();
        }
    }

    private string GetPvEArenaWaveText(int delta, bool isComplete, bool isFinalWave)
    {
        if (isFinalWave)
        {
            return LocalizationUtils.LocalizeText(isComplete ? "label_arena_challenge_complete" : "label_arena_final_wave");
        }

        var waveNumber = _questManager.GetGlobalParameterValueByName("ArenaWave") + delta;
        var waveNumberRoman = Utils.NumeralToRoman(waveNumber);
        // Falls back to decimal digits when the Roman string comes back empty.
        return LocalizationUtils.LocalizeText(isComplete ? "label_arena_wave_complete" : "label_arena_wave_number", waveNumberRoman.Length > 0 ? waveNumberRoman : waveNumber.ToString());
    }

    private string GetSkullsArenaWaveText()
    {
        var victoryToken = _questManager.GetGlobalParameterValueByName("Total_counter");
        // Rounds down to a multiple of 5, so 13 becomes 10.
        victoryToken = victoryToken - (victoryToken % 5);
        return LocalizationUtils.LocalizeText("label_skulls_arena_challenge_complete", victoryToken.ToString());
    }
}
