/*
 * A diamond of cells whose Manhattan distance from the origin lies between the minimum and maximum
 * range. IsInside tests the distance directly, so Build stores nothing. Iteration walks columns
 * from _startJ + _maxRange down to _startJ - _maxRange, and rows from left to right within each
 * column, skipping cells closer than the minimum range.
 */
using System;

namespace SelroVan.Areas
{
    public class AreaRound : Area
    {
        private int _iterateI;

        private int _iterateJ;

        /// <summary>
        /// Runs from -_maxRange to _maxRange and fixes the current column as _startJ -
        /// _iterateRange.
        /// </summary>
        private int _iterateRange;

        private int _iterator;

        public AreaRound ()
            : base()
        {

        }

        public override bool IsInside(int i, int j)
        {
            // Manhattan distance: from (5, 5), cell (6, 7) is at range 3 and is inside only when
            // _minRange <= 3 <= _maxRange.
            int range = Math.Abs(i - _startI) + Math.Abs(j - _startJ);

            return !(range < _minRange) && !(range > _maxRange);
        }

        public override void PrepareForIterate()
        {
            _preparedForIterate = true;
            
            _iterateRange = -_maxRange;
            _iterateJ = _startJ - _iterateRange;
            _iterateI = _startI;

            _iterator = 0;
        }

        /// <summary>
        /// Example with _maxRange 1 and _minRange 0 around (5, 5): the calls yield (5, 6), (4, 5),
        /// (5, 5), (6, 5), (5, 4), then false.
        /// </summary>
        public override bool GetNextCell(out int i, out int j)
        {
            if (!_preparedForIterate)
            {
                Log.Error("AreaRound: Call GetNextCell without prepare.");
                i = -1;
                j = -1;
                return false;
            }

            bool allOver = false;

            // The first call returns the prepared top cell unchanged; later calls step along the
            // current column.
            if (_iterator != 0)
            {
                _iterateI++;

                // The half-width shrinks toward the ends: with _maxRange 2 and _iterateRange -1,
                // cells run from _startI - 1 to _startI + 1.
                int maxI = _startI + (_maxRange - Math.Abs(_iterateRange));

                // Skips cells inside the minimum range, such as the origin when _minRange is 1.
                while (!IsInside(_iterateI, _iterateJ) && _iterateI <= maxI)
                {
                    _iterateI++;
                }

                if (_iterateI > maxI)
                {
                    if (_iterateRange != _maxRange)
                    {
                        _iterateRange++;

                        _iterateJ = _startJ - _iterateRange;
                        _iterateI = _startI - (_maxRange - Math.Abs(_iterateRange));
                    }
                    else
                    {
                        // After the last column, the out values point back at the last cell and
                        // false ends the walk.
                        _iterateI--;
                        allOver = true;
                    }
                }
            }

            i = _iterateI;
            j = _iterateJ;
            _iterator++;

            return !allOver;
        }

        protected override void Build(bool additional = false)
        {
            // array of tiles is not needed.
        }
    }
}
