/*
 * Guides the player through swapping a deck card once the deck editor screen is open. The phases
 * run RemoveOldCard, SelectCardContainer, then EndTutorial. The first phase routes input to the
 * first child of deckGrid; the second routes it to the first child of cardsGrid and moves the
 * message and highlight onto that child. A click delivered to OnClick sets _buttonClicked, and
 * OnProcess then advances the phase. If a grid is unset or empty, PrepareCurrentPhase goes
 * straight to EndTutorial.
 */
using UnityEngine;

/*
 * 
 * 1. Нажать на кнопку "Колода"
 * 2. Откроется экран колоды
 * 3. Выбрать старую карту в колоде
 * 4. Выбрать новую карту
 * 5. Скрыться при нажатии ок под окном с новой картой
 */
public class DeckEditorTutorial : AbstractTutorial {
	
	
	// Буфер состояний
	private enum TutorialPhase {
		SelectDeck,
		RemoveOldCard,
		SelectCardContainer,
		SelectCard,
		EndTutorial
	}
	
	/// <summary>
	/// Starts at RemoveOldCard, which matches NeedStartTutorial's requirement that the editor
	/// screen is already open.
	/// </summary>
	private TutorialPhase _currentPhase = TutorialPhase.RemoveOldCard;
	
	public GameObject deckEditorScreen;
	public GameObject deckButton;
	
	public GameObject deckGrid;
	public GameObject cardsGrid;
	public GameObject cardScreen;
	
	public int cardIndex = 0;
	
	public int cardToAddId = -1;
	public int cardToRemoveId = -1;
	
	private bool _buttonClicked = false;
	
	
	protected override void OnPrepare()
	{
		UICamera.genericEventHandler = gameObject;
		UICamera.fixedInputHandler = gameObject;
		PrepareCurrentPhase();
	}
	
	protected override bool NeedStartTutorial() {
		if (!base.NeedStartTutorial()) {
			return false;
		}
		
		return deckEditorScreen != null && deckEditorScreen.activeInHierarchy;
	}
	
	protected override void OnProcess()
	{
		switch (_currentPhase) {
			case TutorialPhase.RemoveOldCard:
				UpdateWaitButtonClick(true);
				break;

			case TutorialPhase.SelectCardContainer:
				UpdateWaitButtonClick(true);
				break;
			
			case TutorialPhase.SelectCard:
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
		// Unlike the craft and disassemble tutorials, this handler does not check which object got
		// the click; any click routed here counts.
		_buttonClicked = true;
		HideCurrentMessage();
	}
	
	// phase methods
	
	private void PrepareCurrentPhase() {
		
		switch(_currentPhase) {
			case TutorialPhase.RemoveOldCard:
				ShowMessage(0);
				
				// The container is null when deckGrid is unset or has no children, and in that
				// case the tutorial ends.
				Transform firstDeckCardContainer = deckGrid != null && deckGrid.transform.childCount > 0? deckGrid.transform.GetChild(0) : null;
				
				if (firstDeckCardContainer != null) {
					UICamera.fixedInputHandler = firstDeckCardContainer.gameObject;
				} else {
					UICamera.fixedInputHandler = null;
					_currentPhase = TutorialPhase.EndTutorial;
				}
				break;
			
			case TutorialPhase.SelectCardContainer:
				ShowMessage(1);
				
				Transform mostExpensiveCardContainer = cardsGrid != null && cardsGrid.transform.childCount > 0? cardsGrid.transform.GetChild(0) : null;
				
				if (mostExpensiveCardContainer != null) {
					UICamera.fixedInputHandler = mostExpensiveCardContainer.gameObject;
					
					// The message is placed first and the highlight second, both from the same
					// world position of the first cardsGrid child.
					SetMessagePositionWithOffsetFromHighlight(mostExpensiveCardContainer.position);
					SetHighlightPosition(mostExpensiveCardContainer.position);
				} else {
					UICamera.fixedInputHandler = null;
					_currentPhase = TutorialPhase.EndTutorial;
				}
				break;
		}
		// Reset on every prepare, including the fallback to EndTutorial, so a stale click is not
		// carried into the next phase.
		_buttonClicked = false;
	}
	
	private TutorialPhase GetNextPhase() {
		TutorialPhase nextPhase = _currentPhase;
		
		switch(_currentPhase) {
			case TutorialPhase.RemoveOldCard:
				nextPhase = TutorialPhase.SelectCardContainer;
				break;
			
			case TutorialPhase.SelectCardContainer:
				nextPhase = TutorialPhase.EndTutorial;
				break;
			
			case TutorialPhase.SelectCard:
				nextPhase = TutorialPhase.EndTutorial;
				break;
		}
		
		return nextPhase;
	}
}
