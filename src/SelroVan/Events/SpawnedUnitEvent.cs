/*
 * Reports a unit already placed on the board, including its data id, team, direction and cell
 * coordinates. Also defines an empty TurnTimeEndedEvent.
 */
using SelroVan.GameData;

namespace SelroVan.Events {

	public class SpawnedUnitEvent : AbstractGameEvent {

		[Data(code = 0)]
		public readonly int unitId;

		[Data(code = 1)]
		public readonly int unitLevel;

		[Data(code = 2)]
		public readonly int deckId;

		[Data(code = 3)]
		public readonly int unitDataId;

		[Data(code = 4)]
		public readonly int cellI;

		[Data(code = 5)]
		public readonly int cellJ;

		[Data(code = 6)]
		public readonly int team;

		[Data(code = 7)]
		public readonly int direction;

		/// <summary>
		/// The cell's i and j are copied out, so the cell must be non-null.
		/// </summary>
		public SpawnedUnitEvent(int unitId, int deckId, int unitLevel, int unitDataId, CellData cell, int team, int direction) : base(EventId.SpawnedUnit) {
			this.unitId = unitId;
			this.deckId = deckId;
			this.unitLevel = unitLevel;
			this.unitDataId = unitDataId;
			cellI = cell.i;
			cellJ = cell.j;
			this.team = team;
			this.direction = direction;
		}

		public SpawnedUnitEvent() : base(EventId.SpawnedUnit) { }
	}

	public class TurnTimeEndedEvent : AbstractGameEvent {

		public TurnTimeEndedEvent() : base(EventId.TurnTimeEnded) {
		}
	}
}
