/*
 * Shows one quest challenge as a plate with its text, a main or additional set of completion icons
 * and a row of reward slots. Init must run first: it picks the icon set, sets the text, decides
 * whether the challenge completes now, fills every RewardUI slot and, when completing, creates the
 * completion effects. StartCompleteAnimation then turns the plate gold and plays its animation.
 * OnEndCompleteAnimation and OnEnableCompleteIcon are not called from this class; they run the
 * stored callback once and reveal the completion icon.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using SelroVan.GameData;
using SelroVan.QuestEvents;

public class VictoryChallengeUI : MonoBehaviour
{
	/// <summary>
	/// One reward slot that totals only the rewards matching its own type and hides itself when
	/// that total is zero.
	/// </summary>
	[Serializable]
	public class RewardUI
	{
		public enum RewardType
		{
			Credits = 0,
			Parts = 1,
			Cards = 2,
			ReviveRunes = 3,
			CraftRunes = 4,
			Boosters = 5,
			Bonus = 6
		}

		public RewardType type;
		public GameObject root;
		public UILabel valueLabel;
		public UISprite cardRarity;
		public UISprite cardRarityBack;
		public string[] rarityBackSpriteNames;
		public string raritySpritePrefix;

		public CardUI cardUIPrefab;

		private CardUI _cardUI;
		
		/// <summary>
		/// Creates the card view once, only when a prefab is set; later calls reuse the existing
		/// instance.
		/// </summary>
		public void CreateCardUI()
		{
			if (this.cardUIPrefab != null && this._cardUI == null)
				{
				this._cardUI = GameObject.Instantiate<CardUI>(this.cardUIPrefab);
				this._cardUI.transform.parent = root.transform;
				this._cardUI.transform.localPosition = Vector3.zero;
				this._cardUI.transform.localScale = Vector3.one;
				this._cardUI.SetCanRotate(true);
				if (this.type == RewardType.Bonus)
					this._cardUI.SetRageFireVisible(true);
			}
		}
		
		/// <summary>
		/// Hides the card image but keeps the instance, so CreateCardUI will not make a new one.
		/// </summary>
		public void ClearCardUI()
		{
			if (this._cardUI != null)
				this._cardUI.HideCardImage();
		}
		
		/// <summary>
		/// Precalculated rewards replace rewardsDB only when isComplete is true and the list is
		/// non-null. The Cards and Bonus slots count one per shown entry; the other slots add up
		/// reward.value.
		/// </summary>
		public void SetRewards(RewardItemData[] rewardsDB, bool isComplete = false, bool isReusable = false, List<RewardItemData> precalcRewards = null)
		{
			this.CreateCardUI();
			
			RewardItemData[] rewardsArray = isComplete && precalcRewards != null ? precalcRewards.ToArray() : rewardsDB;

			if (rewardsArray == null)
			{
				this.root.gameObject.SetActive(false);
				return;
			}
				
			int value = 0;
			// Starting minimum for the rarity index; it is lowered by any card or craft chance
			// with a lower index and stays 4 if none is found.
			int lowestRarity = 4;
			bool isMinigameReward = false;
			bool cash = false;

			CardData customCard = null;

			foreach (var reward in rewardsArray)
			{
				// Stays true once any questId contains "chest", and is checked before the skip
				// below, so skipped entries still set it.
				isMinigameReward = isMinigameReward || reward.questId.ToLower().Contains("chest");

				// Rewards that carry a probability are left out until the challenge is complete.
				if (reward.IsHaveProbabity() && !isComplete)
					continue;

				bool is_craft_rewards = false;
				if (reward.IsCard())
				{
					CardData data = CardsDB.Get(reward.value);
					// Cards whose craftGroup is 6 are handled apart: only the Bonus slot counts
					// them and shows that card.
					is_craft_rewards = data.craftGroup == 6;
				}

				if (is_craft_rewards)
				{
					if (this.type == RewardType.Bonus && reward.value > 0)
					{
						value++;
						customCard = CardsDB.Get(reward.value);
					}
				}
				else if (this.type == RewardType.Cards)
				{
					// After completion, cards are shown only for chest rewards or reusable
					// challenges.
					bool showCard = !isComplete || isMinigameReward || isReusable;

					if (reward.type == SelroVan.GameData.RewardType.CraftChance && showCard)
					{
						value++;
				
						CraftChanceData craftChance = CraftChancesDB.Get((AccountUtils.CraftLevel)reward.value);
						int[] fullArray = craftChance.ToSimpleArray();
						// Takes the first index with a positive chance. For example, {0, 0, 5, 3}
						// gives 2, provided 2 is below the current minimum.
						for (int i = 0; i < fullArray.Length; i++)
						{
							if (fullArray[i] > 0 && i < lowestRarity)
							{
								lowestRarity = i;
								break;
							}
						}
					}
					else if (reward.type == SelroVan.GameData.RewardType.SpecificCard && showCard)
					{
						value++;
						customCard = CardsDB.Get(reward.value);
						if ((int)customCard.rarity < lowestRarity)
							lowestRarity = (int)customCard.rarity;
					}
				}
				else
				{
					// Once complete, credits and parts count only for reusable challenges. The
					// other types always count.
					bool not_complete_or_reusable = isComplete ? isReusable : true;
					
					bool countReward = (this.type == RewardType.Credits 
					                    && reward.IsCredits() 
					                    && not_complete_or_reusable)
					                   || (this.type == RewardType.Parts
					                       && reward.IsParts()
					                       && not_complete_or_reusable)
					                   || (this.type == RewardType.ReviveRunes
					                       && reward.IsReviveRunes())
					                   || (this.type == RewardType.CraftRunes
					                       && reward.IsCraftRunes())
					                   || (this.type == RewardType.Boosters
					                       && reward.IsBoosters());

					if (countReward)
					{
						value += reward.value;
						// One ranged cash reward adds a "+" after the total, for example "150+".
						if (reward.IsCashFromRange())
							cash = true;
					}
				}
			}
			
			this.root.gameObject.SetActive(value == 0 ? false : true);
			if (this.valueLabel != null)
				this.valueLabel.text = string.Format("{0}{1}", value, cash ? "+" : string.Empty);
			
			// A specific card wins over the rarity sprites. When several match, the last one in
			// the array is shown.
			if (this._cardUI != null && customCard != null)
			{
				this._cardUI.SetCard(customCard);
			}
			else
			{
				if (this.type == RewardType.Cards && value != 0)
				{
					// A completed chest reward shows the first back and the "random" sprite
					// instead of a rarity.
					if (isComplete && isMinigameReward)
					{
						this.cardRarityBack.spriteName = this.rarityBackSpriteNames[0];

						this.cardRarity.spriteName = this.raritySpritePrefix + "random";
					}
					else
					{
						// Legendary uses back index 2, Epic index 1, and every other rarity index
						// 0.
						switch (lowestRarity)
						{
							case (int)CardData.Rarity.Legendary:
								this.cardRarityBack.spriteName = this.rarityBackSpriteNames[2];
								break;
							case (int)CardData.Rarity.Epic:
								this.cardRarityBack.spriteName = this.rarityBackSpriteNames[1];
								break;
							default:
								this.cardRarityBack.spriteName = this.rarityBackSpriteNames[0];
								break;
						}
				
						this.cardRarity.spriteName = this.raritySpritePrefix + lowestRarity;
					}
				}
			}
		}
	}

	[Serializable]
	public class CompleteIconUI
	{
		public GameObject completeIcon;
		public GameObject completeIconBack;
		public GameObject incompleteIconBack;

		/// <summary>
		/// Shows exactly one of the two backs.
		/// </summary>
		public void SetCompleteBackVisible(bool complete)
		{
			this.completeIconBack.SetActive(complete);
			this.incompleteIconBack.SetActive(!complete);
		}
		
		/// <summary>
		/// Sets all three objects alike.
		/// </summary>
		public void SetVisible(bool visible)
		{
			this.completeIcon.SetActive(visible);
			this.completeIconBack.SetActive(visible);
			this.incompleteIconBack.SetActive(visible);
		}
	}

	public UILabel text;
	
	public CompleteIconUI mainMissionIcons;
	public CompleteIconUI additionalMissionIcons;
	
	public UIGrid rewardsContainer;
	public RewardUI[] rewardsUI;
	public UISprite background;
	public GameObject completeEffectPrefab;
	public GameObject completeIconEffectPrefab;

	public string goldPlateSpriteName;
	public string steelPlateSpriteName;

	public UIPlaySound appearSound;
	public UIPlaySound steelToGoldChangeSound;
	public UIPlaySound skullAppearSound;

	/// <summary>
	/// Set by StartCompleteAnimation, then invoked and cleared by OnEndCompleteAnimation, so it
	/// runs at most once.
	/// </summary>
	private System.Action _onEndAnimation;

	/// <summary>
	/// Assigned only in Init for challenges; the methods below need it.
	/// </summary>
	private CompleteIconUI _completeIcons;


	public QuestEvent questEvent { get; private set; }
	public bool isCompleteNow {get; private set;}

	public void Init(QuestEventManager eventManager, QuestEvent e, bool isMainMission, bool playAppearSound)
	{
		this.questEvent = e;

		if (!this.questEvent.IsChallenge())
			return;

		if (isMainMission)
		{
			_completeIcons = mainMissionIcons;
			mainMissionIcons.SetVisible(true);
			additionalMissionIcons.SetVisible(false);
		}
		else
		{
			_completeIcons = additionalMissionIcons;
			mainMissionIcons.SetVisible(false);
			additionalMissionIcons.SetVisible(true);
		}

		// Get challenge text
		string textToSet = Localization.Get(this.questEvent.GetTextId());
		// Cuts the text at the first '&' and trims the trailing spaces, so "Win fast & more"
		// becomes "Win fast". An '&' at index 0 leaves the text unchanged.
		int sharpPosition = textToSet.IndexOf('&');
		if (sharpPosition > 0)
		{
			textToSet = textToSet.Remove(sharpPosition);
			textToSet = textToSet.TrimEnd(' ');
		}
		this.text.text = textToSet;

		// check victory
		if (this.questEvent.IsVictoryQuest())
		{
			this.text.text = LocalizationUtils.LocalizeText("label_mission_complete");
		}

		// Check challenge complete
		bool wasComplete = ServerRequest.account.IsChallengeCompleted(this.questEvent.challengeId);
		
		// Requires both the account record and the event's own state to agree.
		bool complete = wasComplete && this.questEvent.IsComplete();
		
		// For a non-reusable victory quest, the challenge is not treated as completing now if the
		// manager reports it was already completed on init, so the completion does not replay.
		if (eventManager != null && 
		    this.questEvent.IsVictoryQuest() && !this.questEvent.IsReusable())
			complete = complete ? 
				!eventManager.isVictoryChallengeCompletedOnInit
				: complete;
		
		this.isCompleteNow = complete;
		bool reusable = this.questEvent.IsReusable();

		// True when the account records completion but it is not completing now and not reusable;
		// the plate then starts gold with the icon shown.
		bool silverJustCompleted = wasComplete && !this.isCompleteNow && !reusable;
		this.background.spriteName = silverJustCompleted ? goldPlateSpriteName : steelPlateSpriteName;
		_completeIcons.SetCompleteBackVisible(silverJustCompleted);
		
		_completeIcons.completeIcon.SetActive(silverJustCompleted);

		RewardItemData[] rewards = this.questEvent.GetRewards();

		foreach (var rewardUI in this.rewardsUI)
		{
			// Fetched again for each slot with the same arguments.
			List<RewardItemData> precalcRewards = eventManager != null
				? eventManager.GetPrecalculatedChallengeRewarsdForUserAndChallenge(ServerRequest.account.id, questEvent.challengeId)
				: null;
			// The reusable flag is passed as both isComplete and isReusable.
			rewardUI.SetRewards(rewards, this.questEvent.isReusable, this.questEvent.isReusable, precalcRewards);
		}
		
		this.rewardsContainer.Reposition();
		this.rewardsContainer.repositionNow = true;

		// Show completed challenge
		if (this.isCompleteNow)
		{
			// The prefab field is replaced by its instance, keeping the prefab's name;
			// StartCompleteAnimation later activates that instance.
			string name = this.completeEffectPrefab.name;
			this.completeEffectPrefab = Utils.InstatiateAndParentGO(this.completeEffectPrefab, this.background.transform, false);
			this.completeEffectPrefab.name = name;

			this.completeIconEffectPrefab = Utils.InstatiateAndParentGO(this.completeIconEffectPrefab, _completeIcons.completeIcon.transform, true);

			// The icon stays hidden until OnEnableCompleteIcon shows it.
			_completeIcons.completeIcon.SetActive(false);
		}
		else
		{
			// Rewards are shown only for a challenge that is completing now.
			this.rewardsContainer.gameObject.SetActive(false);
		}
		
		if (playAppearSound)
			if (this.appearSound != null)
				this.appearSound.Play();
	}

	public void StartCompleteAnimation(System.Action onEndAnimation)
	{
		// Does nothing unless Init found the challenge completing now, because only then were the
		// effect instances created.
		if (!this.isCompleteNow)
			return;

		this._onEndAnimation = onEndAnimation;
		
		this.completeEffectPrefab.SetActive(true);
		
		this.background.spriteName = this.goldPlateSpriteName;

		this.background.GetComponent<Animation>().Play();
		if (this.steelToGoldChangeSound != null)
			this.steelToGoldChangeSound.Play();

		_completeIcons.SetCompleteBackVisible(true);
	}

	private void OnEndCompleteAnimation()
	{
		if (this._onEndAnimation != null)
		{
			this._onEndAnimation();
			this._onEndAnimation = null;
		}
	}
	
	private void OnEnableCompleteIcon()
	{
		_completeIcons.completeIcon.SetActive(true);
		if (this.skullAppearSound != null)
		this.skullAppearSound.Play();
	}
}
