using UnityEngine;
using static SelroVan.ServerUnit;
using SelroVan.GameData;
using System.Collections.Generic;

/*
 * ChooseCardTutorial
 * 
 * Карты находятся в выделении, куда можно тыкнуть
 * Указывает на нужную карту указателем.
 */
public class ChooseCardTutorial : AbstractTutorial {
	public enum CardType {
		Any,
		Use,
		Move,
		Equip,
		BestMoveCard,
		UseOnSelf,
		Jump
	}
	
	public int cardIndex;
	public CardType cardType = CardType.Any;
	public bool calculateOffsetDynamically = false;
	
	/// <summary>
	/// -1 picks from the hand by cardIndex; 0 or more picks that equipment slot instead.
	/// </summary>
	public int equipIndex = -1;
	
	protected override bool NeedStartTutorial() {
		if (!base.NeedStartTutorial()) {
			return false;
		}
		
		Unit unit = GetCurrentUnit();
		
		// A unit with no actions left cannot play a card, so the tutorial waits.
		if (unit == null || unit.GetActionsLeft() == 0) {
			return false;
		}
		
		CardData card = null;
		
		if (cardType != CardType.BestMoveCard) {
			if (equipIndex == -1) {
				List<CardData> hand = unit.GetHand();
				if (hand != null && cardIndex < hand.Count && cardIndex >= 0)
				{
					card = hand[cardIndex];
				}
			} else {
				EquipmentSlot[] equipSlots = unit.GetEquipment();
				
				if (equipSlots != null && equipIndex < equipSlots.Length && equipIndex >= 0)
				{
					card = equipSlots[equipIndex].card;
					// Equipment without ammo cannot be used, so that slot does not qualify.
					if (!equipSlots[equipIndex].HasAmmo()) {
						card = null;
					}
				}
			}
		} else {
			// for BestMoveCard
			calculateOffsetDynamically = true;
			
			// search card with minimal effort
			List<CardData> hand = unit.GetHand();
			for(int i = 0; i<hand.Count; i++) {
				CardData current = hand[i];
				if (current.CanBeUsedAsMove()) {
					// Strict less-than keeps the first card on ties; for efforts 3, 1, 1 index 1
					// is chosen.
					if (card == null || current.effort < card.effort) {
						card = current;
						cardIndex = i;
					}
				}
			}
			Log.Debug("Find best move card " + (card != null));
		}
		
		if (card == null) {
			return false;
		}
		
		// Each card type adds its own check on top of the card having been found; Any accepts
		// every card.
		if (cardType == CardType.Use && !card.IsUse() || 
				(cardType == CardType.Move && !card.IsMove()) ||
				(cardType == CardType.Equip && !card.IsEquip()) ||
				(cardType == CardType.BestMoveCard && !card.CanBeUsedAsMove()) ||
				(cardType == CardType.UseOnSelf && (!card.IsUse() || card.selectionType != CardData.SelectionType.Self)) ||
				(cardType == CardType.Jump && !card.IsJump())
		) {
			return false;
		}

		return true;
	}
	
	protected override void OnPrepare()
	{
		SmallCardContainer[] cards = _gameUI.GetCardsUI();
		
		if (equipIndex == -1) {
			// cardIndex and equipIndex were bounds-checked in NeedStartTutorial, which must run
			// first.
			UICamera.fixedInputHandler = cards[cardIndex].gameObject;
		} else {
			UICamera.fixedInputHandler = _gameUI.equipSlots[equipIndex].normalSlot.root;
		}
		
		System.Array.ForEach(cards, card => card.card.SetDimmed(true));
		
		if (equipIndex == -1) {
			cards[cardIndex].card.SetDimmed(false);
		} else {
			_gameUI.equipSlots[equipIndex].SetHighlight(true);
		}
		
		ShowMessage(0);
		
		if (calculateOffsetDynamically && cardIndex != 0 && equipIndex == -1) {
			// moves text arrow to the first card
			
			Vector3 firstPos = cards[0].transform.localPosition;
			Vector3 currentPos = cards[cardIndex].transform.localPosition;
			Vector2 additionalOffset = Vector2.zero;
			// With 6 cards, indexes 0 to 2 count as the first half and the arrow is shifted by the
			// card's offset from the first card.
			if (cardIndex + 1 <= cards.Length/2) {
				// card is in first half of the cards, we can show hint arrow for all cards
				currentPos -= firstPos;
				additionalOffset = new Vector2(currentPos.x, currentPos.y);
			} else {
				// special case
				// we move hint window with arrow to show tooltip when user move his pointer to first card
				// hint window and arrow moves with the same offset as card that we should mark
				
				// hintWindow transform position in big card container coordinates (arrow tip location = window arrow position)
				
				Vector3 markedCardPosition = GetMessagePosition(0);
				
				// transform big card container positions to screen coordinates
				Vector2 screenSize = UIUtils.GetScreenSize();
				markedCardPosition = markedCardPosition + new Vector3(screenSize.x * 0.5f, screenSize.y * 0.5f, 0);
				
				// calculate offsets
				Vector3 deltaOffsetFirstPos = markedCardPosition - firstPos;
				Vector3 dest = currentPos - deltaOffsetFirstPos;
				Vector3 offset = dest - markedCardPosition;
				// Only the horizontal offset is applied, so the hint stays on the card row.
				offset.y = 0;
				
				additionalOffset = new Vector2(offset.x, offset.y);
				
				
				if (messages.Count > 0) {
					// The arrow direction is changed and the message reshown so the new arrow
					// takes effect.
					messages[0].arrow = HintUI.Arrow.RightDown;
					HideMessage(0);
					ShowMessage(0);
				}
			}
			
			AddMessageOffset(0, additionalOffset);
		}
		
		if (equipIndex == -1) {
			SetHighlightPosition(cards[cardIndex].transform.position);
		}
	}
	
	protected override void OnProcess()
	{
	}
	
	protected override bool NeedEndTutorial() {
		// Opening the big card means a card was picked.
		return _gameUI.bigCardContainer.activeSelf;
	}
	
	protected override void OnEnd() {
		UICamera.fixedInputHandler = null;
		System.Array.ForEach(_gameUI.GetCardsUI(), card => card.card.SetDimmed(false));
	}
}
