/*
 * Walks the player through an attack. OnPrepare shows message 0 and sets _state to
 * WaitTargetSelected, and OnProcess moves _state forward until it is back at None, which
 * NeedEndTutorial reports as done. While UI events are routed to this object, OnPress and OnClick
 * pass hits on target icons to the matching TargetSelectionUI. With triggerCardsExplain set, the
 * use logic pauses after the used-cards animation so the player can click through messages 2
 * onward over a big card. OnEnd clears the event routing and turns the right mouse button back on.
 */
using UnityEngine;
using SelroVan.GameData;

/*
 * AttackTutorial
 * 
 * 
 * 
 */
public class AttackTutorial : AbstractTutorial {
	/// <summary>
	/// When true, the tutorial goes on after the target is confirmed to explain the trigger cards;
	/// when false it ends at the confirmation.
	/// </summary>
	public bool triggerCardsExplain;
	
	bool _targetSelected = false;
	
	
	private enum State {
		None,
		WaitTargetSelected,
		WaitTargetConfirm,
		WaitTriggerCardAnimation,
		ShowMessages
	}
	private State _state = State.None;
	
	private int _currentMessage = 0;
	
	
	
	protected override bool NeedStartTutorial() {
		checkNoGameActions = false;
		return base.NeedStartTutorial() && GetUseLogic() != null;
	}
	
	protected override void OnPrepare()
	{
		UICamera.fixedInputHandler = gameObject;
		UICamera.genericEventHandler = gameObject;
		
		ShowMessage(0);
		
		GetUseLogic().pauseAfterUsedCardsAnimation = triggerCardsExplain;
		
		if (triggerCardsExplain) {
			// Keeps the used cards on screen with no time limit; the ShowMessages state restores
			// the duration after the last message is closed.
			_gameUI.usedCardsUI.afterAnimEndShowDuration = float.MaxValue;
		}
		
		_state = State.WaitTargetSelected;
		SingletonOneScene<InputManager>.Instance().AllowRightMouseButton(false);
	}
	
	private TargetSelectionUI FindTargetIcon() {
		// Compares by GameObject with the collider the UI camera last hit; the result is null when
		// that hit was not a target icon.
		return System.Array.Find(_gameUI.targetsIcons, o => o.gameObject == UICamera.lastHit.collider.gameObject);
	}
	
	private void OnPress(bool isPressed) {
		if (UICamera.lastHit.collider == null) {
			return;
		}
		
		TargetSelectionUI icon = FindTargetIcon();
		if (icon != null) {
			icon.SendMessage("OnPress", isPressed);
		}
	}
	
	private void OnClick() {
		if (UICamera.lastHit.collider == null) {
			return;
		}
		
		TargetSelectionUI icon = FindTargetIcon();
		if (icon != null) {
			icon.SendMessage("OnClick");
		}
	}
	
	protected override void OnProcess()
	{
		UseCardLogic logic = GetUseLogic();
		
		switch(_state) {
			case State.WaitTargetSelected:
				if (logic.GetSelectLogic().GetTarget() != null) {
					ShowMessage(1);
					_state = State.WaitTargetConfirm;
				}
				break;
			
			case State.WaitTargetConfirm:
				// The unit controls becoming inactive is taken as the sign that the target was
				// confirmed.
				if (!_gameUI.unitControls.gameObject.activeSelf)
				{
					if (triggerCardsExplain) {
						HideMessage(1);
						// Clears the event routing set in OnPrepare before waiting on the
						// used-cards animation.
						UICamera.fixedInputHandler = null;
						UICamera.genericEventHandler = null;
						_state = State.WaitTriggerCardAnimation;
					} else {
						_state = State.None;
					}
				}
				break;
			
			case State.WaitTriggerCardAnimation:
				if (_gameUI.IsUsedCardsAnimationEnd() && logic.GetCurrentState() == UseCardLogic.State.WaitUsedCardsAnimation) {
					_gameUI.usedCardsUI.ShowBigCard(0);
					
					_currentMessage = 2;
					ShowMessage(_currentMessage);
					EnableMessageCollider(_currentMessage);
					
					_state = State.ShowMessages;
				}
				break;
			
			case State.ShowMessages:
				
				// Each message stays up until the player closes it. With five messages, 2, 3 and 4
				// are shown in turn; when 4 closes the index becomes 5, which is not below Count,
				// so the pause is lifted and the big card is hidden.
				if (!IsMessageVisible(_currentMessage)) {
					_currentMessage++;
					if (_currentMessage < messages.Count) {
						ShowMessage(_currentMessage);
						EnableMessageCollider(_currentMessage);
					} else {
						// restore after cards animation state in use logic
						GetUseLogic().pauseAfterUsedCardsAnimation = false;
						_gameUI.usedCardsUI.RestoreAfterAnimEndShowDuration();
						_gameUI.usedCardsUI.SetBigCardVisible(false);
						_state = State.None;
					}
				}
				break;
			
			default:
				break;
		}
	}
	
	protected override bool NeedEndTutorial() {
		return _state == State.None;
	}
	
	protected override void OnEnd() {
		UICamera.fixedInputHandler = null;
		UICamera.genericEventHandler = null;
		SingletonOneScene<InputManager>.Instance().AllowRightMouseButton(true);
	}
}
