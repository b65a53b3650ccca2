/*
 * Removes one status, given by id, from the unit with the given id.
 */
namespace SelroVan.Events
{

	public class RemoveStatusEvent : AbstractGameEvent
	{
		[Data(code = 0)]
		public readonly int unitId;

		[Data(code = 1)]
		public readonly int statusId;

		public RemoveStatusEvent(int unitId, int statusId) : base(EventId.RemoveStatus)
		{
			this.unitId = unitId;
			this.statusId = statusId;
		}

		public RemoveStatusEvent() : base(EventId.RemoveStatus) { }
	}
}
