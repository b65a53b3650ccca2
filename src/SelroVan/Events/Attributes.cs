namespace SelroVan.Events {

	/// <summary>
	/// Data codes of the events' fields. The base event's codes are at the top of the byte range, so that
	/// the codes of a derived event's own fields, counted from 0, never meet them.
	/// </summary>
	public static class Attributes {

		public enum Event : byte {
			ID = 255,
			TriggeredEvents = 254
		}

		public enum GameReady : byte {
			MissionId,
			Team,
			TeamsHumanity,
			OpponentData,
			RandomNumber,
			precalculatedChallengeRewards,
			Difficulty
		}

		public enum MessageFromServer : byte {
			Type,
			Data,
			SystemMessage
		}
	}
}
