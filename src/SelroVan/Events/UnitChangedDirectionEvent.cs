/*
 * Carries a unit's new facing direction as field 0.
 */
namespace SelroVan.Events {

	public class UnitChangedDirectionEvent : AbstractGameEvent {

		[Data(code = 0)]
		public readonly ServerUnit.Direction direction;

		public UnitChangedDirectionEvent(ServerUnit.Direction direction) : base(EventId.UnitChangedDirection) {
			this.direction = direction;
		}

		public UnitChangedDirectionEvent() : base(EventId.UnitChangedDirection) { }
	}
}
