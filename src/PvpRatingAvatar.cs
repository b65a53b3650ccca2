/*
 * Shows a player's PvP rating on a shield. It renders the name, the current group's coloured
 * widgets, and either a subgroup label or, for group index 0, the legendary place, plus an
 * optional row of gems for progress inside the group. All Setup overloads end in SetCurrentRating
 * without animation. SetRatingWithAnimation, once a rating has been shown, runs RatingAnim: it
 * animates the gems from the old rating, turns on the strips effect, then calls SetCurrentRating
 * with animation so change effects play. _currentPvpRating and _currentLegendaryPlace hold the
 * last shown values. InitEffects pools the gem effects and replaces the other effect fields with
 * scene instances that the animated path switches on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class PvpRatingAvatar : MonoBehaviour {
	public UILabel playerName;
	public GameObject playerNameBackground;
	public GameObject shieldRoot;
	public RatingGroupVisual[] ratingGroups;
	public List<UILabel> subgroupLabels;
	public List<GameObject> ratingVisualTurnOffList;
	public UILabel sGroupRating;
	public GameObject sGroupHighlight;

	/// <summary>
	/// Gates the gem row both in SetCurrentRating and in RatingAnim.
	/// </summary>
	public bool showGems;
	public GameObject ratingScoresGemsRoot;
	/// <summary>
	/// Each entry is a row with a fixed number of gems; the row whose count equals the rating
	/// scores count for the group is the one used.
	/// </summary>
	public Gems[] ratingScoresGems;

	public GameObject ratingGemEffectPrefab;
	public GameObject ratingRemoveGemEffectPrefab;
	public GameObject ratingGroupEffectPrefab;
	public GameObject ratingGroupDownEffectPrefab;
	public GameObject ratingSubgroupEffectPrefab;
	public GameObject ratingSubgroupDownEffectPrefab;
	public GameObject legendRatingUpEffectPrefab;
	public GameObject legendRatingDownEffectPrefab;
	public GameObject stripsEffectPrefab;

	/// <summary>
	/// Both delays pass through Mathf.Abs, so a negative value waits as long as its positive.
	/// </summary>
	public float animDelayBetweenStartAndGems = 1f;
	public float animDelayBetweenGemAndGroup = 1f;
	
	/// <summary>
	/// -1 means no rating has been shown yet; animation is skipped while it holds.
	/// </summary>
	private int _currentPvpRating = -1;
	/// <summary>
	/// -1 keeps the legendary place change effect from playing until a place has been recorded.
	/// </summary>
	private int _currentLegendaryPlace = -1;
	private bool _effectsInited = false;
	/// <summary>
	/// Created from sGroupHighlight the first time a valid subgroup is shown, then reused.
	/// </summary>
	private GameObject _sGroupHighlightInstance;
	
	public void Setup(SelroVan.Events.GameReadyEvent.OpponentData opponentData) {
		Setup(opponentData.name, opponentData.pvpRating, opponentData.legendaryPlace);
	}
	
	/// <summary>
	/// A null account leaves the avatar unchanged.
	/// </summary>
	public void Setup(SelroVan.GameData.AccountData account) {
		if (account == null) {
			return;
		}
		Setup(account.name, account.pvpRating, account.legendaryLadderPlace);
	}
	
	/// <summary>
	/// Always applies the rating without animation, so no change effects play here.
	/// </summary>
	public void Setup(string accountName, int pvpRating, int legendaryPlace) {
		if (playerName != null) {
			playerName.text = accountName;
		}
		SetCurrentRating(pvpRating, false, legendaryPlace);
	}
	
	/// <summary>
	/// The background is toggled only inside the playerName check, together with the name.
	/// </summary>
	public void SetNameVisible(bool visible) {
		if (playerName != null) {
			playerName.gameObject.SetActive(visible);
			playerNameBackground.SetActive(visible);
		}
	}
	
	/// <summary>
	/// With nothing shown yet there is nothing to animate from, so the rating is set and the
	/// callback runs at once; otherwise the callback runs when the coroutine ends, after both
	/// delays plus one second.
	/// </summary>
	public void SetRatingWithAnimation(int pvpRating, int legendaryPlace, Action onEndRatingAnim) {
		if (_currentPvpRating != -1) {
			StartCoroutine(RatingAnim(pvpRating, legendaryPlace, onEndRatingAnim));
		}
		else {
			SetCurrentRating(pvpRating, false, legendaryPlace);
			if (onEndRatingAnim != null) {
				onEndRatingAnim();
			}
		}
	}
	
	public void InitEffects() {
		// Runs at most once; if the gem or group effect prefab is missing it returns before any
		// effect is set up.
		if (_effectsInited
			|| ratingGemEffectPrefab == null || ratingGroupEffectPrefab == null) {
			return;
		}
		// Gem effects are pooled five each because Gems.Setup spawns one for every gem whose state
		// changes.
		SingletonOneScene<SpawnObjectManager>.Instance().CreateObjectsPool(ratingGemEffectPrefab, 5);
		SingletonOneScene<SpawnObjectManager>.Instance().CreateObjectsPool(ratingRemoveGemEffectPrefab, 5);
		// From here each effect field is overwritten with its own instance under the shield, so
		// later SetActive(true) calls enable these instances; _effectsInited stops a second call
		// from instancing them again.
		ratingGroupEffectPrefab = Utils.InstatiateAndParentGO(ratingGroupEffectPrefab, shieldRoot.transform);
		ratingGroupDownEffectPrefab = Utils.InstatiateAndParentGO(ratingGroupDownEffectPrefab, shieldRoot.transform);
		ratingSubgroupEffectPrefab = Utils.InstatiateAndParentGO(ratingSubgroupEffectPrefab, shieldRoot.transform);
		ratingSubgroupDownEffectPrefab = Utils.InstatiateAndParentGO(ratingSubgroupDownEffectPrefab, shieldRoot.transform);
		legendRatingUpEffectPrefab = Utils.InstatiateAndParentGO(legendRatingUpEffectPrefab, shieldRoot.transform);
		legendRatingDownEffectPrefab = Utils.InstatiateAndParentGO(legendRatingDownEffectPrefab, shieldRoot.transform);
		// The strips effect goes under the avatar's parent rather than the shield.
		stripsEffectPrefab = Utils.InstatiateAndParentGO(stripsEffectPrefab, transform.parent);
		_effectsInited = true;
	}
	
	public void SetEffectsVisible(bool visible) {
		if (_effectsInited && stripsEffectPrefab != null) {
			stripsEffectPrefab.gameObject.SetActive(visible);
		}
		if (_sGroupHighlightInstance != null) {
			UIUtils.SetActive(_sGroupHighlightInstance, visible);
		}
	}
	
	/// <summary>
	/// The previous group is looked up only when animating from a known rating; otherwise it stays
	/// null and every comparison against it is skipped.
	/// </summary>
	private void SetCurrentRating(int pvpRating, bool withAnim, int legendaryPlace) {
		SelroVan.GameData.PvpGroupData prevPvpGroup = null;
		bool bWithAnim = _currentPvpRating != -1 && withAnim;
		if (bWithAnim) {
			prevPvpGroup = SelroVan.GameData.AccountData.GetPvpGroup(_currentPvpRating);
		}
		SelroVan.GameData.PvpGroupData pvpGroup = SelroVan.GameData.AccountData.GetPvpGroup(pvpRating);
		bool isSgroup = pvpGroup.groupIndex == 0;
		// The turn-off list is cleared on every non-animated call and whenever the group changes;
		// within the same group during animation these widgets are left as they are.
		if (prevPvpGroup == null || prevPvpGroup.groupIndex != pvpGroup.groupIndex) {
			ratingVisualTurnOffList.ForEach(obj => UIUtils.SetActive(obj, false));
		}
		// A group index outside ratingGroups leaves no group visual enabled.
		if (pvpGroup.groupIndex >= 0 && pvpGroup.groupIndex < ratingGroups.Length) {
			ratingGroups[pvpGroup.groupIndex].ColorizeAndEnable();
		}
		//	Turn off all s group labels, turn on only the one that needed
		bool groupUp = bWithAnim && prevPvpGroup != null && prevPvpGroup.groupIndex != pvpGroup.groupIndex;
		// All subgroup labels and the S rating are hidden first, so at most one of them ends up
		// visible.
		subgroupLabels.ForEach(label => UIUtils.SetActive(label.gameObject, false));
		UIUtils.SetActive(sGroupRating.gameObject, false);
		// With an out-of-range subgroup index neither label is shown and the highlight keeps its
		// previous state.
		if (pvpGroup.subgroupIndex >= 0 && pvpGroup.subgroupIndex < subgroupLabels.Count) {
			if (_sGroupHighlightInstance == null) {
				_sGroupHighlightInstance = Utils.InstatiateAndParentGO(sGroupHighlight, transform);
			}
			
			UIUtils.SetActive(_sGroupHighlightInstance, isSgroup);
			
			//	Subgroup
			if (!isSgroup) {
				UIUtils.SetActive(subgroupLabels[pvpGroup.subgroupIndex].gameObject, true);
			}
			//	S group
			else {
				UIUtils.SetActive(sGroupRating.gameObject, true);
				// In group 0 the legendary place number takes the place of a subgroup label.
				sGroupRating.text = legendaryPlace.ToString();
			}
		}
		// True on any group or subgroup change while animating, for drops as well as rises; the
		// direction is picked further down.
		groupUp = groupUp || (bWithAnim && prevPvpGroup != null
		 && (prevPvpGroup.subgroupIndex != pvpGroup.subgroupIndex || prevPvpGroup.groupIndex != pvpGroup.groupIndex));

		//	Init gems visual
		int gemsCount = SelroVan.GameData.AccountData.GetPvpGroupRatingScoresCount(pvpRating);
		bool showGemsRoot = gemsCount != 0 && gemsCount != -1 && showGems;
		UIUtils.SetActive(ratingScoresGemsRoot, showGemsRoot);
		if (showGemsRoot) {
			Array.ForEach(ratingScoresGems, g => g.SetVisible(false));
			// The first row whose gem count matches is used; with no match every row stays hidden
			// while the root is shown.
			Gems gemsGroup = Array.Find(ratingScoresGems, g => g.GetCount() == gemsCount);
			if (gemsGroup != null) {
				gemsGroup.SetVisible(true);
				// Active gems are pvpRating minus requiredRating: required 1200 and rating 1203
				// turns on the first three gems.
				gemsGroup.Setup(pvpGroup.requiredRating, pvpRating, false, null, null);
			}
		}
		
		//	Init effect visual
		if (groupUp) {
			// A group change wins over a subgroup change: moving from group 2 subgroup 1 to group
			// 1 subgroup 0 uses the group effects.
			bool isGroupEffect = prevPvpGroup.groupIndex != pvpGroup.groupIndex;
			GameObject upEffect = isGroupEffect ? ratingGroupEffectPrefab : ratingSubgroupEffectPrefab;
			GameObject downEffect = isGroupEffect ? ratingGroupDownEffectPrefab : ratingSubgroupDownEffectPrefab;
			// _currentPvpRating still holds the old rating here because it is updated at the end,
			// so a higher new rating picks the up effect.
			var effect = pvpRating > _currentPvpRating ? upEffect : downEffect;
			effect.SetActive(true);
			var ef = effect.GetComponent<UIPlaySound>();
			if(ef != null) ef.Play();
		}
		// Plays only in group 0, when no group or subgroup effect played and the place changed
		// from a known one; a smaller place counts as up, so 12 to 5 plays the up effect.
		if (isSgroup && !groupUp && _currentLegendaryPlace != -1 && _currentLegendaryPlace != legendaryPlace) {
			var effect = legendaryPlace < _currentLegendaryPlace ? legendRatingUpEffectPrefab : legendRatingDownEffectPrefab;
			effect.SetActive(true);
		}

		// Stored last so every comparison above sees the previous values.
		_currentPvpRating = pvpRating;
		_currentLegendaryPlace = legendaryPlace;
	}
	
	private IEnumerator RatingAnim(int pvpRating, int legendaryPlace, Action onEndAnim) {
		yield return new WaitForSeconds(Mathf.Abs(animDelayBetweenStartAndGems));
		
		SelroVan.GameData.PvpGroupData pvpGroup = SelroVan.GameData.AccountData.GetPvpGroup(pvpRating);
		SelroVan.GameData.PvpGroupData currentPvpGroup = SelroVan.GameData.AccountData.GetPvpGroup(_currentPvpRating);
		// The gem row is chosen by the old rating's count and filled from the old group's
		// requiredRating against the new rating, so gems animate inside the old group: required
		// 1200 and new rating 1198 gives -2, turning every gem off with remove effects.
		int gemsCount = SelroVan.GameData.AccountData.GetPvpGroupRatingScoresCount(_currentPvpRating);
		if (gemsCount != 0 && gemsCount != -1 && showGems) {
			Gems gemsGroup = Array.Find(ratingScoresGems, g => g.GetCount() == gemsCount);
			if (gemsGroup != null) {
				gemsGroup.Setup(currentPvpGroup.requiredRating, pvpRating, true, ratingGemEffectPrefab, ratingRemoveGemEffectPrefab);
			}
		}
		// The strips effect is switched on with no check on whether InitEffects ran.
		stripsEffectPrefab.gameObject.SetActive(true);
		yield return new WaitForSeconds(Mathf.Abs(animDelayBetweenGemAndGroup));
		// Passing true makes the group, subgroup and legendary effects fire and rebuilds the gem
		// row for the new group without animation.
		SetCurrentRating(pvpRating, true, legendaryPlace);
		// A fixed one-second wait lets the effects play before the callback.
		yield return new WaitForSeconds(1f);
		
		if (onEndAnim != null) {
			onEndAnim();
		}
	}
	
	[Serializable]
	public class Colorizer {
		public UIWidget[] widgets;
		public Color color = Color.white;
		
		public void ColorizeAndEnable() {
			if (widgets == null) {
				return;
			}
			foreach (UIWidget widget in widgets) {
				widget.color = color;
				widget.gameObject.SetActive(true);
			}
		}
	}
	
	[Serializable]
	public class RatingGroupVisual
	{
		/// <summary>
		/// The groupIndex field is not read by ColorizeAndEnable; SetCurrentRating picks entries by
		/// their position in ratingGroups.
		/// </summary>
		public enum Group
		{
			S,
			A,
			B,
			C,
			D,
			E
		}
		
		public Group groupIndex;
		public Colorizer[] widgets;
		
		public void ColorizeAndEnable() {
			if (widgets == null)
				return;
			foreach (Colorizer widget in widgets) {
				widget.ColorizeAndEnable();
			}
		}	
	}
	
	[Serializable]
	public class Gems {
		/// <summary>
		/// Spawned effects are renamed to this so ClearEffects can find them under each gem's
		/// parent.
		/// </summary>
		private const string EFFECT_NAME = "__effect_gem";
		public GameObject root;
		public GameObject[] gems;
		
		public void SetVisible(bool visible) {
			// Returns early when already in the requested state, leaving current effects in place.
			if (root.activeSelf == visible) {
				return;
			}
			
			ClearEffects();
			UIUtils.SetActive(root, visible);
		}
		
		public void Setup(int requiredGroupRating, int currentGroupRating, bool withAnim, GameObject gemEffect, GameObject removeGemEffect) {
			// May be negative or larger than gems.Length; the loop comparison turns these into no
			// active gems or all of them.
			int activeGemsCount = currentGroupRating - requiredGroupRating;
			ClearEffects();
			for (int i = 0; i < gems.Length; ++i) {
				// Effects need the animation flag and both prefabs; without them the gems just
				// switch state.
				if (withAnim && gemEffect != null && removeGemEffect != null) {
					bool oldActiveState = gems[i].gameObject.activeSelf;
					bool newActiveState = i < activeGemsCount;
					if (oldActiveState != newActiveState) {
						var effect = SingletonOneScene<SpawnObjectManager>.Instance().Spawn(newActiveState ? gemEffect : removeGemEffect);
						effect.name = EFFECT_NAME;
						// Parented beside the gem, where ClearEffects searches.
						effect.ParentTo(gems[i].transform.parent);
						UIPlaySound ef = effect.GetComponent<UIPlaySound>();
						if(ef != null) ef.Play();
					}
				}
				gems[i].gameObject.SetActive(i < activeGemsCount);
			}
		}
		
		/// <summary>
		/// Looks under each gem's parent for a child named EFFECT_NAME and hands it back to the
		/// spawn manager.
		/// </summary>
		private void ClearEffects() {
			for (int i = 0; i < gems.Length; ++i) {
				Transform effect = gems[i].transform.parent.FindChild(EFFECT_NAME);
				if (effect != null) {
					SingletonOneScene<SpawnObjectManager>.Instance().DestroyObject(effect.gameObject);
				}
			}
		}
		
		public int GetCount() {
			return gems.Length;
		}
	}
}
