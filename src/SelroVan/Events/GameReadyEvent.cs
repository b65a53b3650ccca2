/*
 * Sent once a game is ready. It carries the mission, the player's team, which teams are human, and
 * optional opponent details, a random number, precalculated challenge rewards per key, and the
 * difficulty.
 */
using System.Collections.Generic;
using SelroVan.GameData;

namespace SelroVan.Events {

	public class GameReadyEvent : AbstractEvent {

		[SendableClass]
		public class OpponentData {

			[Data(code = 0)]
			public string name;

			[Data(code = 1)]
			public int pvpRating;

			[Data(code = 2)]
			public AccountData.ArmorType selectedArmor;

			[Data(code = 3)]
			public int[] upgrades;

			[Data(code = 4)]
			public int[] deck;

			[Data(code = 5)]
			public int legendaryPlace;

			[Data(code = 6)]
			public string registrationDate;
		}

		[Data(code = (byte)Attributes.GameReady.MissionId)]
		public int missionId;

		[Data(code = (byte)Attributes.GameReady.Team)]
		public int team;

		[Data(code = (byte)Attributes.GameReady.TeamsHumanity)]
		public Dictionary<int, bool> teamsHumanity;

		[Data(code = (byte)Attributes.GameReady.OpponentData, isOptional = true)]
		public OpponentData opponentData;

		[Data(code = (byte)Attributes.GameReady.RandomNumber, isOptional = true)]
		public int randomNumber;

		[Data(code = (byte)Attributes.GameReady.precalculatedChallengeRewards, isOptional = true)]
		public Dictionary<int, List<RewardItemData>> precalculatedChallengeRewards;

		[Data(code = (byte)Attributes.GameReady.Difficulty, isOptional = true)]
		public int difficulty;

		public GameReadyEvent() : base(EventId.GameReady) {
		}
	}
}
