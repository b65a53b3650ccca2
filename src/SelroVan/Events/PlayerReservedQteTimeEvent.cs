/*
 * A game event with no payload; only its id matters.
 */
namespace SelroVan.Events {

	public class PlayerReservedQteTimeEvent : AbstractGameEvent {

		public PlayerReservedQteTimeEvent() : base(EventId.PlayerReservedQteTime) {
		}
	}
}
