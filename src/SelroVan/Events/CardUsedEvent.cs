/*
 * Describes one card use: the acting unit, the card, the target cell, the equip slot, the action
 * code, the hand index, the QTE percent, and optionally the UseCardProcessor that resolved it.
 */
using SelroVan.Utils;

namespace SelroVan.Events {
	public class CardUsedEvent : AbstractGameEvent {

		[Data(code = 0)]
		public readonly int unitId;

		[Data(code = 1)]
		public readonly int cardId;

		[Data(code = 2)]
		public readonly int targetI;

		[Data(code = 3)]
		public readonly int targetJ;

		[Data(code = 4)]
		public readonly int equipSlotIndex;

		[Data(code = 5, isOptional = true)]
		public UseCardProcessor useCardProcessor;

		[Data(code = 6)]
		public readonly byte action;

		[Data(code = 7)]
		public readonly int cardIndex;

		[Data(code = 8, isOptional = true)]
		public readonly int qtePercent;

		public CardUsedEvent() : base(EventId.CardUsed) { }

		/// <summary>
		/// Defaults mark fields as unset: cardIndex and qtePercent are -1 and equipSlotIndex is 0.
		/// Note the parameter order differs from the field codes.
		/// </summary>
		public CardUsedEvent(int unitId, int cardId, int targetI, int targetJ, UseCardProcessor useCardProcessor, byte action, int cardIndex = -1, int qtePercent = -1, int equipSlotIndex = 0) : base(EventId.CardUsed) {
			this.unitId = unitId;
			this.cardId = cardId;
			this.targetI = targetI;
			this.targetJ = targetJ;
			this.useCardProcessor = useCardProcessor;
			this.action = action;
			this.cardIndex = cardIndex;
			this.qtePercent = qtePercent;
			this.equipSlotIndex = equipSlotIndex;
		}
	}
}
