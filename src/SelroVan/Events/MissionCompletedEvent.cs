/*
 * Mission-end results: an optional reward plus legendary and original ladder places, which default
 * to 0.
 */
using System.Text;

namespace SelroVan.Events {
	public class MissionCompletedEvent : AbstractEvent {
		/// <summary>
		/// The reward holds xp, cash deltas, card ids, completed challenges, unlocked missions and
		/// a rating change, where only xp is mandatory.
		/// </summary>
		[SendableClass]
		public class Reward {
			[Data(code = 0)]
			public int xp;

			[Data(code = 1, isOptional = true)]
			public int[] cash;

			[Data(code = 2, isOptional = true)]
			public int[] cards;

			[Data(code = 3, isOptional = true)]
			public int[] completedChallenges;

			[Data(code = 4, isOptional = true)]
			public int[] unlockedMissions;

			[Data(code = 5, isOptional = true)]
			public int ratingChange;

			/// <summary>
			/// Builds a one-line log string. Cash goes through GetCashArrayForLogging and the id
			/// arrays through ArrayUtils.ToString.
			/// </summary>
			public override string ToString()
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("Reward(");
				sb.Append("xp: ").Append(xp).Append("; ");
				sb.Append(GetCashArrayForLogging()).Append("; ");
				sb.Append("cards").Append(ArrayUtils.ToString(cards)).Append("; ");
				sb.Append("completedChallenges").Append(ArrayUtils.ToString(completedChallenges)).Append("; ");
				sb.Append("unlockedMissions").Append(ArrayUtils.ToString(unlockedMissions)).Append("; ");
				sb.Append("ratingChange: ").Append(ratingChange).Append(";");
				sb.Append(")");
				return sb.ToString();
			}

			public string GetCashArrayForLogging()
			{
				StringBuilder sb = new StringBuilder();
				sb.Append("cash(");
				// Always prints five slots, filling missing or null entries with 0 and ignoring
				// any beyond five. For example, cash {10,20} gives "cash(delta_cash0: 10;
				// delta_cash1: 20; delta_cash2: 0; delta_cash3: 0; delta_cash4: 0;)".
				for (int i = 0; i < 5; i++)
				{
					if (i > 0)
					{
						sb.Append(" ");
					}
					sb.Append("delta_cash").Append(i).Append(": ").Append((cash == null || i >= cash.Length ? 0 : cash[i])).Append(";");
				}
				sb.Append(")");
				return sb.ToString();
			}
		}

		[Data(code = 0, isOptional = true)]
		public readonly Reward reward;

		[Data(code = 1, isOptional = true)]
		public readonly int legendaryLadderPlace;

		[Data(code = 2, isOptional = true)]
		public readonly int originalLadderPlace;

		public MissionCompletedEvent(Reward reward, int legendaryLadderPlace = 0, int originalLadderPlace = 0) : base(EventId.MissionCompleted) {
			this.reward = reward;
			this.legendaryLadderPlace = legendaryLadderPlace;
			this.originalLadderPlace = originalLadderPlace;
		}

		public MissionCompletedEvent() : base(EventId.MissionCompleted) { }
	}
}
