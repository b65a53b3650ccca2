/*
 * Shows one mission's map marker, keeping it hidden for mission id 0, for missions the account
 * can't access, and for key missions with a completed challenge. Otherwise it picks an icon type,
 * Key before Primary before Optional, and derives completion state from the mission's challenges.
 */
using UnityEngine;
using SelroVan.GameData;

public class MissionButtonUI : MonoBehaviour {
   
	public enum MissionType
	{
		Optional,
		Primary,
		Key
	}
	
	public GameObject imageKey;
	public GameObject imagePrimary;
	public GameObject imageOptional;
	public GameObject imageFinished;
	public GameObject imageFinishedAll;
    public GameObject currentMissionGlow;

    public UILabel missionName;
    
    public void Configure(AccountData account, int missionId, bool isOnMap)
    {
        UIUtils.SetActive(gameObject, false);
        if (missionId == 0) return;

        MissionData missionData = MissionsDB.Get(missionId);

        if (missionName != null)
        {
            LocalizationUtils.LocalizeLabel(missionName, missionId);
        }

        // The name label is set before this check, so hidden buttons still carry a localized name.
        if (!account.IsMissionAvailable(missionData))
        {
            return;
        }
        else
        {
			int[] challIds = ChallengesDB.GetChallenges(missionId);
			bool isCompleted = false;
			bool isAllChallengesCompletedInMission = true;
			
			// One completed challenge marks the mission completed, and any incomplete challenge
			// clears the all-completed flag. With no challenges the mission is not completed but
			// counts as all-completed.
			foreach (int challId in challIds)
			{
				if (account.IsChallengeCompleted(challId))
				{
					isCompleted = true;
				}
				else
				{
					isAllChallengesCompletedInMission = false;
				}
			}
			
			if (isCompleted)
			{
				if (missionData.isKeyMission)
				{
                    return;
				}
			}
			
			UIUtils.SetActive(gameObject, true);
			
			MissionButtonUI.MissionType type = MissionButtonUI.MissionType.Optional;
			if (missionData.isKeyMission)
			{
				type = MissionButtonUI.MissionType.Key;
			}
			else if (missionData.isMainMission)
			{
				type = MissionButtonUI.MissionType.Primary;
			}
			
			Configure(type, isCompleted, isAllChallengesCompletedInMission, isOnMap);
		}
	}


	/// <summary>
	/// Primary missions show their icon only once completed, and show the glow until then.
	/// </summary>
	private void Configure (MissionType type, bool completed, bool allCompleted, bool isOnMap)
	{
		UIUtils.SetActive(imageOptional, type == MissionType.Optional);
		UIUtils.SetActive(imagePrimary, type == MissionType.Primary && completed);
		UIUtils.SetActive(currentMissionGlow, type == MissionType.Primary && !completed);
		UIUtils.SetActive(imageKey, type == MissionType.Key);
		UIUtils.SetActive(imageFinished, completed && !allCompleted);
		UIUtils.SetActive(imageFinishedAll, completed && allCompleted);
	}



}
