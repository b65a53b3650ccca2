/*
 * Announces the end of a game together with the winning team's id.
 */
namespace SelroVan.Events {

	public class GameEndedEvent : AbstractGameEvent {

		[Data(code = 0)]
		public int winnerTeamId;

		public GameEndedEvent() : base(EventId.GameEnded) {
		}

		public GameEndedEvent(int winnerTeamId) : base(EventId.GameEnded) {
			this.winnerTeamId = winnerTeamId;
		}
	}
}
