/*
 * A straight run of cells leading away from the origin in the facing direction. Build writes (row,
 * column) pairs into a flat array padded with -1, and can append further lines after earlier ones
 * when additional is set. IsInside scans those pairs, and iteration after PrepareForIterate walks
 * them while skipping the padding.
 */
using System;

namespace SelroVan.Areas
{
    public class AreaLine : Area
    {
        /// <summary>
        /// Flat list of (i, j) pairs: entry c is a row and entry c + 1 its column; unused pairs
        /// hold -1.
        /// </summary>
        protected int[] _cells;

        /// <summary>
        /// Index of the next row entry, advanced by 2 per cell.
        /// </summary>
        protected int _iterator;

        public AreaLine()
            : base()
        {

        }

        public override bool IsInside(int i, int j)
        {
            if (_cells == null)
                return false;

            bool inside = false;

            // A linear scan over the pairs, so the cost grows with the number of built lines.
            for (int c = 0; c < _cells.Length; c = c+2)
            {
                if (_cells[c] == i && _cells[c + 1] == j)
                {
                    inside = true;
                    break;
                }
            }

            return inside;
        }

        public override void PrepareForIterate()
        {
            _preparedForIterate = true;
            _iterator = 0;
        }

        public override bool GetNextCell(out int i, out int j)
        {
            // Iterating before PrepareForIterate is logged and yields (-1, -1) with false.
            if (!_preparedForIterate)
            {
                Log.Error("AreaLine: Call GetNextCell without prepare.");
                i = -1;
                j = -1;
                return false;
            }

            // Padding entries of -1 left by a larger minimum range are skipped.
            while (_iterator < _cells.Length && _cells[_iterator] == -1 && _cells[_iterator + 1] == -1)
                _iterator += 2;

            if (_iterator >= _cells.Length)
            {
                i = j = -1;

                return false;
            }


            i = _cells[_iterator];
            j = _cells[_iterator + 1];
            _iterator += 2;

            return true;
        }

        protected virtual int GetMinRange()
        {
            // A minimum range of 0 or less becomes 1, so the origin cell is never part of a line.
            return _minRange > 0 ? _minRange : 1;
        }

        protected override void Build(bool additional = false)
        {
            int prevCellCount = additional && _cells != null ? _cells.Length : 0;
            // Two entries per range step from 1 to _maxRange, so _maxRange 3 reserves 6 ints.
            int cellPerUnitCount = _maxRange * 2;

            // An additional build keeps the earlier pairs and appends a fresh block of the same
            // size, with every entry set to -1 before the copy.
            if (additional && prevCellCount > 0)
            {
                int[] cells = new int[cellPerUnitCount + prevCellCount];

                for (int i = 0, c = cells.Length; i < c; i++)
                {
                    cells[i] = -1;
                }

                Array.Copy(_cells, cells, prevCellCount);

                _cells = cells;
            }
            else
            {
                // A first or non-additional build reuses the array when its size already fits,
                // then resets every entry to -1.
                if (_cells == null || _cells.Length != cellPerUnitCount)
                    _cells = new int[cellPerUnitCount];

                for (int i = 0, c = _cells.Length; i < c; i++)
                {
                    _cells[i] = -1;
                }
            }

            int iToCheck = 0;
            int jToCheck = 0;

            // Up raises the column index, Right raises the row, Down lowers the column, and any
            // other direction lowers the row.
            if (_direction == ServerUnit.Direction.Up)
            {
                jToCheck = 1;
            }
            else if (_direction == ServerUnit.Direction.Right)
            {
                iToCheck = 1;
            }
            else if (_direction == ServerUnit.Direction.Down)
            {
                jToCheck = -1;
            }
            else
            {
                iToCheck = -1;
            }

            // Writing starts after the old pairs. With a minimum range above 1, the last pairs of
            // the block stay -1. Example: start (5, 5) facing Up with ranges 2 to 3 writes (5, 7),
            // (5, 8), then one padding pair.
            int iterator = prevCellCount;

            for (int r = GetMinRange(); r <= _maxRange; r++)
            {
                // row
                _cells[iterator++] = _startI + r * iToCheck;

                // column
                _cells[iterator++] = _startJ + r * jToCheck;
            }
        }
    }
}
