/*
 * Steps the player through the craft screen as a chain of phases. OnPrepare routes UI events to
 * this object and prepares the current phase. Each phase makes one button or the hint close
 * collider the fixed input handler and shows a message. OnClick sets _buttonClicked only for
 * clicks on that handler. OnProcess, through UpdateWaitButtonClick, moves to GetNextPhase once the
 * flag is set and the phase's own condition holds. Part1 runs OpenScreen, ClickCraftButton,
 * AfterCraftMessage, EndTutorial; Part2 adds SelectCraftLevel, CraftChanceMessage and
 * SelectCraftRune before the craft button.
 */
using UnityEngine;

/*
 * 
 * 1. Нажать на кнопку "Крафт"
 * 2. Откроется экран верстака
 * 3. Протиснуть экстремальный уровень (Clickable коробки) и получить руну (hint)
 * 4. Вообще можно выбрать обычный уровень и потратить 1 руну (hint)
 * 5. Нажать на центральную чинить
 * 
 */
public class CraftTutorial : AbstractTutorial {
	
	public enum TutorialPart {
		Part1,
		Part2
	}
	public TutorialPart tutorialPart = TutorialPart.Part1;
	
	// Буфер состояний
	private enum TutorialPhase {
		OpenScreen,
		SelectCraftLevel,
		CraftChanceMessage,
		SelectCraftRune,
		ClickCraftButton,
		AfterCraftMessage,
		ClickBackButton,
		EndTutorial
	}
	
	public GameObject enterCraftScreenButton;
	public CraftScreen craftScreen;
	public GameObject extremeCraftLevel; // кнопка на котору нужно нажать чтобы появился крафт
	
	/// <summary>
	/// Defaults to OpenScreen, the first member, unless NeedStartTutorial finds the craft screen
	/// already open.
	/// </summary>
	private TutorialPhase _currentPhase;
	
	private bool _buttonClicked = false;
	
	
	protected override bool NeedStartTutorial() {
		if (!base.NeedStartTutorial()) {
			return false;
		}
		
		// With the screen already open, the entry step is skipped: Part1 starts at the craft
		// button and Part2 at level selection.
		if (craftScreen.gameObject.activeInHierarchy) {
			if (tutorialPart == TutorialPart.Part1) {
				_currentPhase = TutorialPhase.ClickCraftButton;
			} else {
				_currentPhase = TutorialPhase.SelectCraftLevel;
			}
		}
		
		return enterCraftScreenButton.activeInHierarchy || craftScreen.gameObject.activeInHierarchy;
	}
	
	protected override void OnPrepare()
	{
		UICamera.genericEventHandler = gameObject;
		UICamera.fixedInputHandler = gameObject;
		PrepareCurrentPhase();
	}
	
	protected override void OnProcess()
	{
		switch(_currentPhase) {
			case TutorialPhase.OpenScreen:
				// The click alone does not advance this phase; it also waits until the craft
				// screen is actually shown.
				UpdateWaitButtonClick(craftScreen.gameObject.activeSelf);
				break;
			
			case TutorialPhase.SelectCraftLevel:
			case TutorialPhase.CraftChanceMessage:
			case TutorialPhase.SelectCraftRune:
				UpdateWaitButtonClick(true);
				break;
			
			case TutorialPhase.ClickCraftButton:
				// After the craft click, waits for the controls blocker to go inactive before
				// showing the result message.
				UpdateWaitButtonClick(!craftScreen.controlsBlocker.activeSelf);
				break;
			
			case TutorialPhase.AfterCraftMessage:
			case TutorialPhase.ClickBackButton:
				UpdateWaitButtonClick(true);
				break;
		}
	}
	
	protected void UpdateWaitButtonClick(bool additionalConditionResult) {
		
		if (_buttonClicked && additionalConditionResult) {
			_currentPhase = GetNextPhase();
			PrepareCurrentPhase();
		}
	}
	
	protected override bool NeedEndTutorial() {
		return _currentPhase == TutorialPhase.EndTutorial;
	}
	
	protected override void OnEnd() {
		UICamera.genericEventHandler = null;
		UICamera.fixedInputHandler = null;
	}
	
	private void OnClick() {
		// Only a click on the object the current phase expects counts; any other click is ignored.
		if (UICamera.lastObjectThatReceivedMessage == UICamera.fixedInputHandler) {
			_buttonClicked = true;
			HideCurrentMessage();
		}
	}
	
	// phase menthods
	
	private void PrepareCurrentPhase() {
		bool isFirstPart = tutorialPart == TutorialPart.Part1;
		
		switch(_currentPhase) {
			case TutorialPhase.OpenScreen:
				UICamera.fixedInputHandler = GetButtonGameObject(enterCraftScreenButton);
				ShowMessage(0);
				break;
			
			case TutorialPhase.SelectCraftLevel:
				UICamera.fixedInputHandler = GetButtonGameObject(extremeCraftLevel);
				ShowMessage(1);
				break;
			
			case TutorialPhase.CraftChanceMessage:
				ShowMessage(2);
				EnableMessageCollider(2);
				UICamera.fixedInputHandler = _owner.GetHintWindow().closeCollider.gameObject;
				break;
			
			case TutorialPhase.SelectCraftRune:
				ShowMessage(3);
				break;
			
			case TutorialPhase.ClickCraftButton:
				UICamera.fixedInputHandler = GetButtonGameObject(craftScreen.craftButton.gameObject);
				// Part1 has no level, chance or rune steps, so its messages are numbered lower:
				// the craft button uses 1 and the after-craft note uses 2, against 4 and 5 in
				// Part2.
				ShowMessage(isFirstPart? 1 : 4);
				break;
			
			case TutorialPhase.AfterCraftMessage:
				ShowMessage(isFirstPart? 2 : 5);
				EnableMessageCollider(isFirstPart? 2 : 5);
				UICamera.fixedInputHandler = _owner.GetHintWindow().closeCollider.gameObject;
				break;
			
			case TutorialPhase.ClickBackButton:
				UICamera.fixedInputHandler = GetButtonGameObject(craftScreen.GetFrameInstance().leftButton.gameObject);
				ShowMessage(6);
				break;
			
			case TutorialPhase.EndTutorial:
				UICamera.fixedInputHandler = gameObject;
				break;
		}
		
		// Cleared after every phase switch so that a click from the previous phase cannot advance
		// the new one.
		_buttonClicked = false;
	}
	
	private TutorialPhase GetNextPhase() {
		TutorialPhase nextPhase = _currentPhase;
		bool isFirstPart = tutorialPart == TutorialPart.Part1;
		
		switch(_currentPhase) {
			case TutorialPhase.OpenScreen:
				nextPhase = isFirstPart? TutorialPhase.ClickCraftButton : TutorialPhase.SelectCraftLevel;
				break;
			
			case TutorialPhase.SelectCraftLevel:
				nextPhase = TutorialPhase.CraftChanceMessage;
				break;
			
			case TutorialPhase.CraftChanceMessage:
				// Zero runes means no tutorial rune is available, so the rune and craft steps are
				// skipped and the tutorial ends.
				int craftRunesNum = OperationsCalculator.GetCraftRunes(ServerRequest.account.cash);
				if (craftRunesNum > 0) {
					nextPhase = TutorialPhase.SelectCraftRune;
				} else {
					// tutorial rune not issued (already took one)
					nextPhase = TutorialPhase.EndTutorial;
				}
				break;
			
			case TutorialPhase.SelectCraftRune:
				nextPhase = TutorialPhase.ClickCraftButton;
				break;
			
			case TutorialPhase.ClickCraftButton:
				nextPhase = TutorialPhase.AfterCraftMessage;
				break;
			
			case TutorialPhase.AfterCraftMessage:
				nextPhase = TutorialPhase.EndTutorial;
				break;
			
			case TutorialPhase.ClickBackButton:
				nextPhase = TutorialPhase.EndTutorial;
				break;
		}
		
		return nextPhase;
	}
}
