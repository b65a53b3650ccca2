/*
 * A mission-config screen for a fixed mission that shows two skull counters from the server
 * rating: a global total and the player's own. Each counter is driven by a SmoothValue that
 * animates toward a target and calls back with intermediate values. Each callback updates the
 * label and switches on a number of skull child objects under a background container found by
 * name. The rating is requested on each activation until a response has set _isInited, and the
 * per-skull thresholds are computed once both containers are found.
 */
using UnityEngine;
using System.Collections.Generic;
using SelroVan.Rating;
using System;
using SelroVan.GameData;
using SelroVan.Operations;

public class SkullsScreen : MissionConfigScreenUI
{
	[SerializeField]
	GameObject defaultLogo;
	[SerializeField]
	GameObject skullsLogo;

	[SerializeField]
	UITweener leftPanelTweener;

	public float valueChangeDuration = 2f;
	public string totalSkullsObjectName;
	public string playerSkullsObjectName;

	public UILabel playerSkullsCounter;
	public UILabel totalSkullsCounter;

	private SmoothValue _playerSkullsSmoothValue;
	private SmoothValue _totalSkullsSmoothValue;

	private Transform _totalSkulls;
	private Transform _playerSkulls;

	private float _totalSkullsDelta;
	private float _playerSkullsDelta;

	private bool _isInited = false;

	protected override void Prepare()
	{
		_account = SingletonOneScene<LobbyLogic>.Instance().GetUserAccount();
		// The mission id is fixed here; OnPlayClick starts this mission.
		_missionId = 4133;

		_playerSkullsSmoothValue = playerSkullsCounter.gameObject.AddComponent<SmoothValue>();
		_playerSkullsSmoothValue.Init(OnPlayerSkullsValueChange);

		_totalSkullsSmoothValue = totalSkullsCounter.gameObject.AddComponent<SmoothValue>();
		_totalSkullsSmoothValue.Init(OnTotalSkullsValueChange);

		_isInited = false;
	}
		
	protected override void OnActivated()
	{
		if (!_isInited)
		{
			Debug.LogWarning("SkullsScreen: Lazy rating request!");
			ServerRequest.RequestPlayerRatingByRatingId(0, delegate(AbstractResponse response)
			{
				OnSkullsRatingResponse((response as GetRatingByCounterResponse).rating);
			});
		}
		
		base.OnActivated();
		UIUtils.SetActive(defaultLogo, false);
		UIUtils.SetActive(skullsLogo, true);

		if (leftPanelTweener != null)
		{
			leftPanelTweener.PlayForward();
		}

		// Once both containers have been found, later activations skip the lookup and the
		// threshold calculation.
		if ((_totalSkulls != null) &&
			(_playerSkulls != null))
			return;

		// Both containers are searched for by name under the background's first child.
		var totalSkulls = screenBackground.transform.GetChild(0).Find(totalSkullsObjectName);
		if (totalSkulls != null)
		{
			_totalSkulls = totalSkulls.transform;
		} else
		{
			Debug.LogError(totalSkullsObjectName + " not found in Lobby_0!");
		}

		var playerSkulls = screenBackground.transform.GetChild(0).Find(playerSkullsObjectName);
		if (playerSkulls != null)
		{
			_playerSkulls = playerSkulls.transform;
		} else
		{
			Debug.LogError(playerSkullsObjectName + " not found in Lobby_0!");
		}

		if (_playerSkulls != null && _totalSkulls != null)
		{
			// Value per skull step is the target divided by the child count minus one, with at
			// least 1 as divisor; for example, a target of 1000 and 11 children gives 100 per
			// step.
			_playerSkullsDelta = (float)GameParameters.playerSkullsTarget / (Mathf.Max(_playerSkulls.childCount - 1, 1));
			_totalSkullsDelta = (float)GameParameters.totalSkullsTarget / (Mathf.Max(_totalSkulls.childCount - 1, 1));
		}
	}

	protected override void OnDeactivated()
	{
		if (leftPanelTweener != null)
		{
			leftPanelTweener.PlayReverse();
		}

		UIUtils.SetActive(defaultLogo, true);
		UIUtils.SetActive(skullsLogo, false);

		base.OnDeactivated();
	}

	public override void OnPlayClick()
	{
		List<AccountData.PlayerUnits> allMates = new List<AccountData.PlayerUnits>();
		
		// The mission starts with no mates and with power armor.
		var armorType = AccountData.ArmorType.PowerArmor;
		OnStartGame(_missionId, allMates, armorType);
	}

	public void OnSkullsRatingResponse(Rating rating)
	{
		// Counter 0 is read both from the global counters and from the player's own values.
		int counterIndex = 0;
		long totalSkullsRatingValue = 0;
		if (rating.globalCounters.ContainsKey(counterIndex))
		{
			totalSkullsRatingValue = rating.globalCounters[counterIndex];
		}
		_totalSkullsSmoothValue.SetTargetValue(totalSkullsRatingValue);

		long playerSkullsRatingValue = 0;
		// The player is looked up only among the top entries; if absent, the player counter
		// animates to 0.
		var player = rating.top.Find(delegate(RatingItem item) {
			return item.accountId == ServerRequest.account.id;
		});

		if (player != null)
		{
			if (player.values.ContainsKey(counterIndex))
			{
				playerSkullsRatingValue = player.values[counterIndex];
			} else
			{
				Debug.LogError("SkullsScreen: player skulls rating not found in player.values!");
			}
		}
		_playerSkullsSmoothValue.SetTargetValue(playerSkullsRatingValue);
		_isInited = true;
	}

	private void OnTotalSkullsValueChange(float val)
	{
		OnSkullsValueChange(val, totalSkullsCounter, _totalSkulls, _totalSkullsDelta);
	}

	private void OnPlayerSkullsValueChange(float val)
	{
		OnSkullsValueChange(val, playerSkullsCounter, _playerSkulls, _playerSkullsDelta);
	}

	private void OnSkullsValueChange(float val, UILabel skullsLabel, Transform skullsParent, float skullsDelta)
	{
		skullsLabel.text = ((int)val).ToString();
		if (skullsParent == null)
			return;

		int max = 0;
		// Finds the highest skull to light: the first max with val < delta * (max + 1), capped at
		// childCount - 1; for example, delta 100 and val 250 stops at max 2.
		for (max = 0; max < skullsParent.childCount - 1; max++)
		{
			if (val < skullsDelta * (max + 1))
				break;
		}

		for (int i = 0; i < skullsParent.childCount; i++)
		{
			// Children 0 to max are active, so the first skull is always shown, even at zero.
			skullsParent.GetChild(i).gameObject.SetActive(i <= max);
		}
	}

	public void OnPlayerSkullsClick()
	{
		// Each click raises the player target by 100; the total counter click below adds 1000.
		_playerSkullsSmoothValue.SetTargetValue(_playerSkullsSmoothValue.GetTargetValue() + 100);
	}

	public void OnTotalSkullsClick()
	{
		_totalSkullsSmoothValue.SetTargetValue(_totalSkullsSmoothValue.GetTargetValue() + 1000);
	}
}
