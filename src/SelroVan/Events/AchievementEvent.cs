/*
 * An event carrying a list of achievement states, tagged with the AchievementEvent id and sent as
 * data field 0.
 */
using System.Collections.Generic;
using SelroVan.GameData;

namespace SelroVan.Events {

	public class AchievementEvent : AbstractEvent {

		[Data(code = 0)]
		public List<AchievementState> achievements;

		public AchievementEvent() : base(EventId.AchievementEvent) {
		}

		public AchievementEvent(List<AchievementState> achievements) : base(EventId.AchievementEvent) {
			this.achievements = achievements;
		}
	}
}
