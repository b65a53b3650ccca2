/*
 * Wraps the card use that caused a unit's death.
 */
namespace SelroVan.Events {

	public class UnitDiedEvent : AbstractGameEvent {

		[Data(code = 0)]
		public CardUsedEvent cardUsedEvent;

		public UnitDiedEvent(CardUsedEvent cardUsedEvent) : base(EventId.UnitDied) {
			this.cardUsedEvent = cardUsedEvent;
		}

		public UnitDiedEvent() : base(EventId.UnitDied) { }
	}
}
