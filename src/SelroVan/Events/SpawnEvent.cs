/*
 * Requests a unit spawn, with ids, level, deck, spawner, cell and unit indexes, and optional
 * coordinates.
 */
namespace SelroVan.Events {

	public class SpawnEvent : AbstractGameEvent {

		[Data(code = 0)]
		public readonly int unitId;

		[Data(code = 1)]
		public readonly int unitLevel;

		[Data(code = 2)]
		public readonly int deckId;

		[Data(code = 3)]
		public readonly int spawnerId;

		[Data(code = 4)]
		public readonly int cellIndex;

		[Data(code = 5)]
		public readonly int unitIndex;

		[Data(code = 6)]
		public readonly int cellI;

		[Data(code = 7)]
		public readonly int cellJ;

		/// <summary>
		/// The constructor takes deckId before unitLevel, unlike the field codes. cellI and cellJ
		/// default to -1 when coordinates are not given.
		/// </summary>
		public SpawnEvent(int unitId, int deckId, int unitLevel, int spawnerId, int cellIndex, int unitIndex, int cellI = -1, int cellJ = -1) : base(EventId.Spawn) {
			this.unitId = unitId;
			this.deckId = deckId;
			this.unitLevel = unitLevel;
			this.spawnerId = spawnerId;
			this.cellIndex = cellIndex;
			this.unitIndex = unitIndex;
			this.cellI = cellI;
			this.cellJ = cellJ;
		}

		public SpawnEvent() : base(EventId.Spawn) { }
	}
}
