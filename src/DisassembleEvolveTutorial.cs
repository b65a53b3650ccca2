/*
 * Leads the player through either disassembling or evolving a card, chosen by tutorialPart. It can
 * start only while enterScreenButton is active. OnPrepare routes UI events here and prepares
 * OpenScreen, which points input at that button. OnClick sets _buttonClicked only for clicks on
 * the current fixed input handler. In the phases that call UpdateWaitButtonClick, OnProcess then
 * takes GetNextPhase and prepares it. Disassemble runs OpenScreen, SelectDisassembleMode,
 * SelectCardContainer, SelectCard, ClickDisassemble, ClickConfirmButton and ClickBackButton;
 * Evolve skips the mode step and uses ClickEvolve in place of ClickDisassemble.
 */
using UnityEngine;

/*
 * 
 * 1.	Нажать на кнопку "Можернизировать карты"
 * 2.	Откроется экран возможных карт для улучшения и апгрейда
 * 3.	Нажать на кнопку ремонта под экраном карты (раздолбить карту или сманить)
 * 		или ремонта (апгрейда)
 * 4.	Выбрать пятизвездочную карту
 * 5.	Нажать на скрытое окно с карточкой чтобы оно скрылось
 * 
 */

public class DisassembleEvolveTutorial : AbstractTutorial {
	
	public enum TutorialPart {
		Disassemble,
		Evolve
	}
	public TutorialPart tutorialPart = TutorialPart.Disassemble;
	
	// Буфер состояний
	private enum TutorialPhase {
		OpenScreen,
		SelectDisassembleMode,
		SelectCardContainer,
		SelectCard,
		ClickDisassemble,
		ClickEvolve,
		ClickConfirmButton,
		ClickBackButton,
		EndTutorial
	}
	
	public GameObject enterScreenButton;
	public GameObject evolveButton;
	
	public int cardIndex = 0;
	public int cardId = -1;
	
	private TutorialPhase _currentPhase;
	
	private bool _buttonClicked = false;
	
	/// <summary>
	/// Starts at -1; the ClickDisassemble case in OnProcess shows how the clamp treats it.
	/// </summary>
	private int _cardsNum = -1;
	
	protected override bool NeedStartTutorial() {
		if (!base.NeedStartTutorial()) {
			return false;
		}
		
		return enterScreenButton.activeInHierarchy;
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
				break;
			
			case TutorialPhase.SelectDisassembleMode:
				UpdateWaitButtonClick(true);
				break;
			
			case TutorialPhase.SelectCardContainer:
				break;
			
			case TutorialPhase.SelectCard:
				UpdateWaitButtonClick(true);
				break;
			
			case TutorialPhase.ClickDisassemble:
				// Each click in this phase uses up one card and prepares the same phase again
				// without advancing. For example, from 3, clicks bring the count to 2 and then 1,
				// showing message 4 again each time; the third click reaches 0 and stops the
				// re-preparing. From the initial -1, the first click gives -2, which is clamped to
				// 0.
				bool cardsHaveOver = _cardsNum == 0;
				
				if (_buttonClicked && !cardsHaveOver) {
					_cardsNum--;
					_cardsNum = Mathf.Clamp(_cardsNum, 0, int.MaxValue);
					cardsHaveOver = _cardsNum == 0; 
					if (!cardsHaveOver) {
						PrepareCurrentPhase();
					}
				}
				break;
			
			case TutorialPhase.ClickEvolve:
				break;
			
			case TutorialPhase.ClickConfirmButton:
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
		if (UICamera.lastObjectThatReceivedMessage == UICamera.fixedInputHandler) {
			_buttonClicked = true;
			HideCurrentMessage();
		}
	}
	
	// phase methods
	
	private void PrepareCurrentPhase() {
		bool isDissassemble = tutorialPart == TutorialPart.Disassemble;
		
		switch(_currentPhase) {
			case TutorialPhase.OpenScreen:
				UICamera.fixedInputHandler = GetButtonGameObject(enterScreenButton);
				ShowMessage(0);
				break;
			
			case TutorialPhase.SelectDisassembleMode:
				ShowMessage(1);
				break;
			
			case TutorialPhase.SelectCardContainer:
				// Evolve has no mode step, so its message indexes from here on run one lower than
				// Disassemble's: 1, 2, 3 for ClickEvolve, then 4 and 5, against 2, 3, 4, 5 and 6.
				ShowMessage(isDissassemble? 2 : 1);
				break;
			
			case TutorialPhase.SelectCard:
				ShowMessage(isDissassemble? 3 : 2);
				break;
			
			case TutorialPhase.ClickDisassemble:
				ShowMessage(4);
				break;
			
			case TutorialPhase.ClickEvolve:
				UICamera.fixedInputHandler = GetButtonGameObject(evolveButton);
				ShowMessage(3);
				break;
			
			case TutorialPhase.ClickConfirmButton:
				ShowMessage(isDissassemble? 5 : 4);
				break;
			
			case TutorialPhase.ClickBackButton:
				ShowMessage(isDissassemble? 6 : 5);
				break;
			
			case TutorialPhase.EndTutorial:
				// Routes input back to this object so that no screen button remains the click
				// target once the tutorial ends.
				UICamera.fixedInputHandler = gameObject;
				break;
		}
		
		// Cleared on every prepare, including the ClickDisassemble re-prepare, so each disassemble
		// needs its own click.
		_buttonClicked = false;
	}
	
	private TutorialPhase GetNextPhase() {
		TutorialPhase nextPhase = _currentPhase;
		bool isDissassemble = tutorialPart == TutorialPart.Disassemble;
		
		switch(_currentPhase) {
			case TutorialPhase.OpenScreen:
				nextPhase = isDissassemble? TutorialPhase.SelectDisassembleMode : TutorialPhase.SelectCardContainer;
				break;
			
			case TutorialPhase.SelectDisassembleMode:
				nextPhase = TutorialPhase.SelectCardContainer;
				break;
			
			case TutorialPhase.SelectCardContainer:
				nextPhase = TutorialPhase.SelectCard;
				break;
			
			case TutorialPhase.SelectCard:
				nextPhase = isDissassemble? TutorialPhase.ClickDisassemble : TutorialPhase.ClickEvolve;
				break;
			
			case TutorialPhase.ClickDisassemble:
				nextPhase = TutorialPhase.ClickConfirmButton;
				break;
			
			case TutorialPhase.ClickEvolve:
				nextPhase = TutorialPhase.ClickConfirmButton;
				break;
			
			case TutorialPhase.ClickConfirmButton:
				nextPhase = TutorialPhase.ClickBackButton;
				break;
			
			case TutorialPhase.ClickBackButton:
				nextPhase = TutorialPhase.EndTutorial;
				break;
		}
		
		return nextPhase;
	}
}
