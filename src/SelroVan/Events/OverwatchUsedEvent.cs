/*
 * Records an overwatch shot. It wraps the CardUsedEvent of that shot with the equip slot used and
 * the ammo capacity left afterwards.
 */
namespace SelroVan.Events {

	public class OverwatchUsedEvent : AbstractGameEvent {

		[Data(code = 0)]
		public CardUsedEvent cardUsedEvent;

		[Data(code = 1)]
		public int equipSlotIndex;

		[Data(code = 2)]
		public int currentAmmoCapacity;

		public OverwatchUsedEvent(CardUsedEvent cardUsedEvent, int equipSlotIndex, int currentAmmoCapacity) : base(EventId.OverwatchUsed) {
			this.cardUsedEvent = cardUsedEvent;
			this.equipSlotIndex = equipSlotIndex;
			this.currentAmmoCapacity = currentAmmoCapacity;
		}

		public OverwatchUsedEvent() : base(EventId.OverwatchUsed) { }
	}
}
