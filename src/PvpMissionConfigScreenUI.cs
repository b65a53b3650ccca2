/*
 * Adapts the mission config screen for PvP matches. On activation it resets the squad config and
 * runs the base setup. It then fills in the rating avatar, the victory reward for the player's
 * rating group and a help table covering all groups. Starting a game opens the PvP search screen
 * instead of a mission, and OnRatingClick opens the player's rating page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SelroVan.GameData;

public class PvpMissionConfigScreenUI : MissionConfigScreenUI
{
	private const string disableName = "Disable";

	public PvpRatingAvatar ratingAvatar;

	public UILabel rewardLabel;

	[SerializeField]
	private PvpRatingAvatar[] helpShields;

	[SerializeField]
	private UILabel[] helpRewards;

	[SerializeField]
	private GameObject[] helpFrames;

	public string defaultRatingURL = "http://www.pc.game.example/#/rating/";

	public override void Setup(int missionId, bool showGoBackButton = true)
	{
	}

	protected override void OnActivated()
	{
		if (this.squadConfig != null)
		{
			this.squadConfig.Setup(-1);
		}
		base.OnActivated();
		this.ratingAvatar.Setup(this._account);
		PvpGroupData pvpGroup = AccountData.GetPvpGroup(this._account.pvpRating);
		if (this.rewardLabel != null)
		{
			this.rewardLabel.text = Utils.CashToString(pvpGroup.victoryCreditsReward, 1);
		}
		this.SetupHelp(pvpGroup);
	}

	protected override void OnStartGame(int missionId, List<AccountData.PlayerUnits> selectedMates, AccountData.ArmorType selectedArmor, int difficulty = 0)
	{
		PvpSearchScreenUI screenPvpSearch = SingletonOneScene<LobbyUI>.Instance().screenPvpSearch;
		// Only the chosen mates and armor go to the search screen; missionId and difficulty are
		// not passed on.
		screenPvpSearch.Setup(selectedMates, selectedArmor);
		this.ActivateScreen(screenPvpSearch);
	}

	private void SetupHelp(PvpGroupData ratingGroup)
	{
		Array.ForEach<PvpRatingAvatar>(this.helpShields, delegate(PvpRatingAvatar shield)
		{
			shield.showGems = false;
			shield.SetNameVisible(false);
		});
		foreach (PvpGroupData group in AbstractDB<PvpGroupsDB, PvpGroupData>.Iterator())
		{
			// Only subgroup 0 of each group fills the help table, at the slot given by groupIndex.
			// An index outside an array's range is skipped for that array. Only the frame of the
			// player's own group is shown.
			if (group.subgroupIndex == 0)
			{
				if (group.groupIndex >= 0 && group.groupIndex < this.helpShields.Length)
				{
					this.helpShields[group.groupIndex].Setup(string.Empty, group.requiredRating, 1);
				}
				if (group.groupIndex >= 0 && group.groupIndex < this.helpRewards.Length)
				{
					this.helpRewards[group.groupIndex].text = Utils.CashToString(group.victoryCreditsReward, 1);
				}
				if (group.groupIndex >= 0 && group.groupIndex < this.helpFrames.Length)
				{
					UIUtils.SetActive(this.helpFrames[group.groupIndex], group.groupIndex == ratingGroup.groupIndex, false);
				}
			}
		}
		// Records that the PvP screen has been opened at least once.
		if (PlayerPrefs.GetInt("first_pvp_open", 0) == 0)
		{
			PlayerPrefs.SetInt("first_pvp_open", 1);
			PlayerPrefs.Save();
		}
	}

	public void OnRatingClick()
	{
		string url = LocalizationUtils.LocalizeText("player_rating_url", new object[0]);
		// Falls back to defaultRatingURL when the localized text holds no http address. The
		// account id is appended in either case.
		if (!url.Contains("http"))
		{
			url = this.defaultRatingURL;
		}
		url += ServerRequest.account.id;
		Application.OpenURL(url);
		SingletonCrossScene<AnalyticsHelper>.Instance().OnOpenSocialNetwork(AnalyticsHelper.SocialNetworks.RatingPage);
	}
}
