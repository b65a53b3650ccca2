/*
 * Models a square of cells around a start cell, not counting the start itself. IsInside tests
 * whether a cell belongs to it. PrepareForIterate must run before GetNextCell, which then walks
 * the cells row by row.
 */
using System;

namespace SelroVan.Areas {
	public class AreaSquare : Area {

		private int _iterateI;
		private int _iterateJ;
		private int _iterateRange;
		private int _iterator;

		public override bool IsInside(int i, int j) {
			int distanceI = Math.Abs(i - _startI);
			int distanceJ = Math.Abs(j - _startJ);
			return distanceI <= _maxRange
				&& distanceJ <= _maxRange
				&& (distanceI > 0 || distanceJ > 0);
		}

		public override void PrepareForIterate() {
			_preparedForIterate = true;
			_iterateJ = _startJ - _maxRange;
			_iterateI = _startI - _maxRange;
			_iterator = 0;
		}

		/// <summary>
		/// The first call returns the corner (startI - range, startJ - range). Later calls step i,
		/// jump over the start cell and wrap to the next j. For example, range 1 at (5,5) yields 8
		/// cells and then returns false.
		/// </summary>
		public override bool GetNextCell(out int i, out int j) {
			if (!_preparedForIterate) {
				Log.Error("AreaRound: Call GetNextCell without prepare.");
				i = -1;
				j = -1;
				return false;
			}

			bool ret = false;
			if(_iterator != 0)
			{
				_iterateI++;
				if(_iterateI == _startI && _iterateJ == _startJ)
				{
					_iterateI++;
				}
				if(_iterateI > _startI + _maxRange)
				{
					_iterateJ++;
					if(_iterateJ > _startJ + _maxRange) {
						_iterateI--;
						ret = true;
					} else {
						_iterateI = _startI - _maxRange;
					}
				}
			}

			i = _iterateI;
			j = _iterateJ;
			_iterator++;
			return !ret;
		}

		protected override void Build(bool additional = false)
		{
		}
	}
}
