/*
 * Reports a discard and redraw: the hand indexes that were dropped and the card values drawn in
 * their place, as two arrays.
 */
namespace SelroVan.Events {
	public class CardsDroppedEvent : AbstractGameEvent {
		[Data(code = 0)]
		public readonly int[] cardsDroppedIndexes;
		[Data(code = 1)]
		public readonly int[] cardsDrawed;

		public CardsDroppedEvent(int[] cardsDroppedIndexes, int[] cardsDrawed) : base(EventId.CardsDropped) {
			this.cardsDroppedIndexes = cardsDroppedIndexes;
			this.cardsDrawed = cardsDrawed;
		}

		public CardsDroppedEvent() : base(EventId.CardsDropped) { }
	}
}
