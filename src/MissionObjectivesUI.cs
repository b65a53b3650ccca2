/*
 * Fills a fixed array of ObjectiveUI slots from a quest event manager: an optional victory
 * objective first, then one slot per non-victory challenge. Show places the list, activates the
 * panel, hides the main objective container and hooks the hardware back button. The back handler
 * unhooks itself and calls Hide, which brings the container back. UpdateObjectives refreshes only
 * while the panel is active.
 */
using UnityEngine;
using SelroVan.GameData;
using SelroVan.QuestEvents;

public class MissionObjectivesUI : MonoBehaviour
{
    public UIGrid optionalObjectivesGrid;
    public GameObject mainObjectiveContainer;
    
    [SerializeField] private Transform closeButton;
    [SerializeField] private Transform optionalObjectivesScroll;
    [SerializeField] private Transform optionalObjectivesParent;

    [SerializeField] private float optionalObjectivesOffset = -250f;

    /// <summary>
    /// Entries may be null; SetupObjectives fills them at runtime with clones of an earlier slot,
    /// and the array length caps how many objectives appear.
    /// </summary>
    public ObjectiveUI[] _objectives;
    
    private void Awake()
    {

    }

    public void Show(QuestEventManager questEventManager, bool isMainMission)
    {
        if (questEventManager == null)
        {
            return;
        }

        SetupObjectives(questEventManager, isMainMission);

        if (optionalObjectivesParent != null)
        {
            Vector3 localPosition = optionalObjectivesParent.localPosition;
            localPosition.y = optionalObjectivesOffset;
            optionalObjectivesParent.localPosition = localPosition;
        }

        UIUtils.SetActive(gameObject, true);
        SingletonCrossScene<HardwareButtonController>.Instance().Subscribe(OnBackClick);

        if (mainObjectiveContainer != null)
        {
            UIUtils.SetActive(mainObjectiveContainer, false);
        }
    }

    public void UpdateObjectives(SelroVan.QuestEvents.QuestEventManager questEventManager, bool isMainMission)
    {
        if (!gameObject.activeSelf) return;

        SetupObjectives(questEventManager, isMainMission);
    }

    public void Hide()
    {
        UIUtils.SetActive(gameObject, false, true);

        UIUtils.SetActive(mainObjectiveContainer, true, true);
    }

    void SetupObjectives(QuestEventManager questEventManager, bool isMainMission)
    {
        int objectiveIndex = 0;

        // setup PvP objective
        string victoryObjText = Utils.CreateObjectivesText(questEventManager, (questEventManager.IsArena() || questEventManager.IsSkullsArena()), true);

        // When there is text but no victory quest event is found, the index is not advanced, so
        // the first challenge reuses slot 0.
        if (!string.IsNullOrEmpty(victoryObjText))
        {
            _objectives[objectiveIndex].Setup(victoryObjText, isMainMission, false, false);

            var victoryQuest = questEventManager.GetEvents().Find(o => o.IsVictoryQuest());

            if (victoryQuest != null)
            {
                _objectives[objectiveIndex].SetupRewards(victoryQuest, (ServerRequest.account.IsChallengeCompleted(victoryQuest.challengeId) && !victoryQuest.IsReusable()), null);
                _objectives[objectiveIndex].SetVisible(true);

                objectiveIndex++;
            }
        }

        // setup PvE objectives
        ObjectiveUI instantiateObjectivePrototype = null;

		foreach (QuestEvent questEvent in questEventManager.GetEvents())
		{
			if (!questEvent.IsChallenge() || questEvent.IsVictoryQuest()) continue;
			
			bool isChallengeCompleted = ServerRequest.account.IsChallengeCompleted(questEvent);
            
			// if not re-enterable
			bool isComplete = questEvent.IsComplete() || (isChallengeCompleted && !questEvent.IsReusable());
            
			// A reusable challenge counts as reward-complete only when finished in this run; any
			// other challenge uses the account's record.
			bool isReusableComplete = questEvent.IsReusable() ? questEvent.IsComplete() : isChallengeCompleted;

			// The first null slot fixes the prototype as the slot before it, so every clone copies
			// that same object.
			if (_objectives[objectiveIndex] == null && objectiveIndex > 0)
			{
				// instantiate new objective
                if (instantiateObjectivePrototype == null) instantiateObjectivePrototype = _objectives[objectiveIndex - 1];

                _objectives[objectiveIndex] = Utils.InstatiateAndParent<ObjectiveUI>(instantiateObjectivePrototype, optionalObjectivesGrid.transform, false);
			}

			_objectives[objectiveIndex].Setup(Utils.CreateInMissionObjectiveText(questEvent, questEventManager), isMainMission, isComplete, false);
		    var questRewards = questEventManager.GetPrecalculatedChallengeRewarsdForUserAndChallenge(ServerRequest.account.id, questEvent.challengeId);

			_objectives[objectiveIndex].SetupRewards(questEvent, isReusableComplete, questRewards);
			_objectives[objectiveIndex].SetVisible(true);
			objectiveIndex++;

			// Stopping when the last slot is filled keeps the next pass from indexing past the
			// array.
			if (objectiveIndex >= _objectives.Length) break;
		}

        for (int i = objectiveIndex; i < _objectives.Length; i++)
        {
			if (_objectives[i] != null) _objectives[i].SetVisible(false);
        }

        Vector3 pos = closeButton.localPosition;
        // With cellHeight 80 and 4 objectives this gives 240; a scroll y-scale of 200 caps the
        // button's position at -200.
        float scrollHeight = optionalObjectivesGrid.cellHeight * (objectiveIndex - 1);
        pos.y = -Mathf.Min(scrollHeight, optionalObjectivesScroll.localScale.y);
        closeButton.localPosition = pos;

        // Runs last so the grid lays out the final set of rows.
        optionalObjectivesGrid.Reposition();
    }

    void OnBackClick()
    {
        SingletonCrossScene<HardwareButtonController>.Instance().Unsubscribe(OnBackClick);
        
        Hide();
    }
}
