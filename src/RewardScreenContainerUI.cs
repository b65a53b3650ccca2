/*
 * Wraps RewardsScreenUI as a switchable screen. Setup stores a reward and a close callback;
 * activation shows the reward once and drops it. Deactivation runs the callback once, and back
 * closes the inner screen before the base back handling.
 */
using UnityEngine;

public class RewardScreenContainerUI : SwitchableScreen {
	public RewardsScreenUI rewardScreen;
	
	private GameUtils.CashAndCardsReward _reward;
	private System.Action _onCloseCallback;
	
	protected override void Prepare() {
		windowFrame.SetLeftButtonListener(gameObject, BACK_FUNCTION_NAME);
	}
	
	protected override void OnActivated() {
		base.OnActivated();
		if (_reward != null && rewardScreen != null) {
			rewardScreen.Show(_reward);
		}
		_reward = null;
	}
	
	protected override void OnDeactivated() {
		if (_onCloseCallback != null) {
			_onCloseCallback();
			_onCloseCallback = null;
		}
	}
	
	public void Setup(GameUtils.CashAndCardsReward reward, System.Action onCloseCallback) {
		_reward = reward;
		_onCloseCallback = onCloseCallback;
	}
	
	public override void OnBackClick() {
		if (rewardScreen != null) {
			rewardScreen.Close();
		}
		base.OnBackClick();
	}
}
