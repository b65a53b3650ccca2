/*
 * Starts a unit's turn, carrying the drawn cards, effort change, AFK flag, turn index, unit queue
 * and hand contents.
 */
namespace SelroVan.Events {

	public class UnitTurnEvent : AbstractGameEvent {

        [Data(code = 0)]
        public int unitId;

        [Data(code = 1)]
        public int[] cardsDrawed;

        [Data(code = 2)]
        public int effortChange;

        [Data(code = 3)]
        public bool isAFK;

        [Data(code = 4)]
        public int unitTurnIndex;

        [Data(code = 5)]
        public int[] unitsQueue;

        [Data(code = 6)]
        public int[] cardsInHand;

        public UnitTurnEvent() : base(EventId.UnitTurn) {
		}
	}
}
