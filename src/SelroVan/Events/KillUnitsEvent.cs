/*
 * Lists the ids of killed units, with a flag that marks kills made for a game event.
 */
namespace SelroVan.Events {
	public class KillUnitsEvent : AbstractGameEvent {

		[Data(code = 0)]
		public readonly int[] unitIds;

		[Data(code = 1)]
		public readonly bool forGameEvent;

		/// <summary>
		/// A single id is wrapped into a one-element array, so receivers always read an array.
		/// </summary>
		public KillUnitsEvent(int unitId, bool forGameEvent = false) : base(EventId.KillUnits) {
			unitIds = new[] {
				unitId
			};
			this.forGameEvent = forGameEvent;
		}

		public KillUnitsEvent(int[] unitIds, bool forGameEvent = false) : base(EventId.KillUnits) {
			this.unitIds = unitIds;
			this.forGameEvent = forGameEvent;
		}

		public KillUnitsEvent() : base(EventId.KillUnits) { }
	}
}
