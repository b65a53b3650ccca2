/*
 * Fills the mission info panel: name and description labels, a screenshot, and one ObjectiveUI row
 * for each quest event with a challenge. Setup reads the mission's quest data, lets Utils pick the
 * events for this account, and fills rows in order, cloning extra rows as needed and hiding
 * leftover ones. OnActivated only resets the objectives scroll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SelroVan.GameData;
using SelroVan.QuestEvents;

public class MissionInfoUI : MonoBehaviour
{
    public UILabel labelMissionName;
    public UILabel labelDescription;
    public UITexture screenShot;
    /// <summary>
    /// Objective rows; Setup may grow the array with cloned rows, and these stay for later calls.
    /// </summary>
    public ObjectiveUI[] challenges;
    /// <summary>
    /// Local-position offset from one row to the next cloned row.
    /// </summary>
    public Vector3 challengesDelta;
    public UnityEngine.GameObject optionalObjectivesTitle;
    [HideInInspector] 
    public int missionId;
    public UnityEngine.Texture[] screenshots;
    public UIScrollView objectivesScrollView;

    public void OnActivated()
    {
        if (objectivesScrollView != null)
        {
            objectivesScrollView.ResetPosition();
        }
    }

    public virtual void Setup(int missionId)
    {
        this.missionId = missionId;
        AccountData account = SingletonOneScene<LobbyLogic>.Instance().GetUserAccount();
        MissionData mission = AbstractDB<MissionsDB, MissionData>.Get(missionId);

        string sceneName = mission.sceneName;

        LocalizationUtils.LocalizeLabel(labelMissionName, missionId);
        LocalizationUtils.LocalizeLabel(labelDescription, missionId);
        // The label is localized first, then hidden unless missionId is 3127, so only that mission
        // shows a description.
        if (labelDescription != null && missionId != 3127)
        {
            labelDescription.gameObject.SetActive(false);
        }

        // Picks the screenshot whose texture name equals the mission's scene name; with no match
        // the previous texture stays in place.
        if (Array.Exists(screenshots, delegate(UnityEngine.Texture t)
        {
            return t.name == AbstractDB<MissionsDB, MissionData>.Get(missionId).sceneName;
        }))
        {
            screenShot.mainTexture = screenshots.First(delegate(UnityEngine.Texture t)
            {
                return t.name == AbstractDB<MissionsDB, MissionData>.Get(missionId).sceneName;
            });
        }

        QuestEventManager questEventManager = new QuestEventManager();
        System.IO.Stream questStream = Utils.GetMissionQuestData(sceneName);
        // Without quest data, only an error is logged and the objective rows are left as an
        // earlier Setup set them.
        if (questStream != null)
        {
            questEventManager.Load(questStream);
            questStream.Close();
        }
        else
        {
            questEventManager = null;
            Log.Error("Missing questEvents for mission: " + sceneName);
        }
        if (questEventManager != null)
        {
            List<QuestEvent> questEvents = Utils.GrabQuestEventsWithChallenges(questEventManager, account);

            int i = 0;
            ObjectiveUI objectivePrefab = null;
            Transform challengesParent = null;
            foreach (QuestEvent questEvent in questEvents)
            {
                string textId = questEvent.GetTextId();

                // The victory row uses generated objective text when Utils returns some, otherwise
                // the event's own text id.
                if (questEvent.IsVictoryQuest())
                {
                    string victoryText = Utils.CreateMissionObjectiveForMissionInfo(questEventManager);
                    if (!string.IsNullOrEmpty(victoryText)) 
                        textId = victoryText; 
                }

                // Reusable challenges always show as not completed, even when the account has
                // completed them.
                bool isChallengeCompleted = account.IsChallengeCompleted(questEvent.challengeId) && !questEvent.isReusable;

                // Empty slots after the first are filled by cloning the earlier row and offsetting
                // it by challengesDelta; slot 0 must be set, and the array grows by an empty slot
                // for each quest event past its end.
                if (i == challenges.Length)
                    Array.Resize(ref challenges, i + 1);
                if (challenges[i] == null && i > 0)
                {
                    // The row just before the first gap becomes the template, and its parent
                    // receives every clone. For example, row 1 at local (0,-40,0) with
                    // challengesDelta (0,-40,0) puts the clone for row 2 at (0,-80,0).
                    if (objectivePrefab == null)
                    {
                        objectivePrefab = challenges[i - 1];
                        Transform originalParent = challenges[i - 1].transform;
                        challengesParent = challenges[i - 1].transform.parent;
                    }

                    ObjectiveUI obj = (ObjectiveUI)Instantiate(objectivePrefab);

                    Utils.ParentTo(obj.gameObject, challengesParent);

                    obj.transform.localPosition = challenges[i - 1].transform.localPosition + challengesDelta;
                    
                    challenges[i] = obj;
                }

                challenges[i].Setup(textId, mission.isMainMission, isChallengeCompleted, true);
                challenges[i].SetupRewards(questEvent, isChallengeCompleted);
                challenges[i].SetVisible(true);

                i++;
            }
            // The optional objectives title appears only when more than one row was filled.
            UIUtils.SetActive(optionalObjectivesTitle, i > 1);

            // Rows past the filled count are hidden rather than destroyed, so the next Setup can
            // reuse them.
            for (; i < challenges.Length; i++)
            {
                if (challenges[i] != null)
                {
                    challenges[i].SetVisible(false);
                }
            }

            // challengesParent is set only when a row was cloned during this call, so the grid is
            // laid out again only then.
            if (challengesParent != null)
            {
                UIGrid grid = challengesParent.GetComponent<UIGrid>();
                if (grid != null)
                {
                    grid.Reposition();
                    grid.repositionNow = true;
                }
            }
        }
    }
}
