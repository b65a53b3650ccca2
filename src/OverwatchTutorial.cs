/// <summary>
/// Runs while the overwatch popup effect is active. It holds the used-card display open and shows
/// used card 0 enlarged with message 0. Once the player dismisses that message, it restores the
/// card pause, the display duration and the big card, then ends. Right mouse input stays disabled
/// for the whole run.
/// </summary>
public class OverwatchTutorial : AbstractTutorial
{
	enum State
	{
		None,
		WaitTriggerCardAnimation,
		ShowMessages,
	}
	State _state;

	protected override bool NeedStartTutorial()
	{
		return _gameUI.popupOverwatchFx.isActiveAndEnabled;
	}

	protected override void OnPrepare()
	{
		ShowMessage(0);
		EnableMessageCollider(0);

		GetUseLogic().pauseAfterUsedCardsAnimation = true;
		// Keeps the used cards shown indefinitely until RestoreAfterAnimEndShowDuration runs.
		_gameUI.usedCardsUI.afterAnimEndShowDuration = float.MaxValue;
		_state = State.WaitTriggerCardAnimation;

		InputManager inputManager = SingletonOneScene<InputManager>.Instance();
		inputManager.AllowRightMouseButton(false);
	}

	protected override void OnProcess()
	{
		switch (_state)
		{
			case State.WaitTriggerCardAnimation:
				// Waits until the card animation has ended and the use logic is paused on it.
				if (_gameUI.IsUsedCardsAnimationEnd() &&
					GetUseLogic().GetCurrentState() == UseCardLogic.State.WaitUsedCardsAnimation)
				{
					_gameUI.usedCardsUI.ShowBigCard(0);

					_state = State.ShowMessages;
				}
				break;
			case State.ShowMessages:
				if (!IsMessageVisible(0))
				{
					GetUseLogic().pauseAfterUsedCardsAnimation = false;

					_gameUI.usedCardsUI.RestoreAfterAnimEndShowDuration();
					_gameUI.usedCardsUI.SetBigCardVisible(false);

					_state = State.None;
				}
				break;
		}
	}

	protected override bool NeedEndTutorial()
	{
		return _state == State.None;
	}

	protected override void OnEnd()
	{
		UICamera.fixedInputHandler = null;
		UICamera.genericEventHandler = null;

		InputManager inputManager = SingletonOneScene<InputManager>.Instance();
		inputManager.AllowRightMouseButton(true);
	}
}
