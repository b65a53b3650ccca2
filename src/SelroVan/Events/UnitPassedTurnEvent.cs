/*
 * A game event with no payload; only its id matters.
 */
namespace SelroVan.Events {

	public class UnitPassedTurnEvent : AbstractGameEvent {

		public UnitPassedTurnEvent() : base(EventId.UnitPassedTurn) {
		}
	}
}
