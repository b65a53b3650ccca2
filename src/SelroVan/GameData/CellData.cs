/*
 * Holds the board's cell state and lookup. Each CellData combines saved blocker settings with the
 * unit on it and reports changes to one attached listener. CellMapData stores the cells under
 * coordinates packed into one long key and hands out lookups as functions of (i, j). Save and Load
 * cover only the blocker settings; occupants and listeners are not stored.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SelroVan.GameData
{
    /// <summary>
    /// One board cell: a static blocker (wall, crate) and/or the unit standing on it. A cell is busy when
    /// either holds it; a low blocker can be jumped over, and a cell stops shots unless it is shootable.
    /// </summary>
    public class CellData
    {
        public interface IListener
        {
            void SetBusy(bool isBusy);
            void SetCanJumpOver(bool canJumpOver);
            void SetShootable(bool isShootable);
        }

        public readonly int i;
        public readonly int j;
        /// <summary>
        /// Only Load sets this, and together with _occupant it decides isBusy.
        /// </summary>
        private bool _blocked;
        private bool _canJumpOver = true;
        private bool _isShootable = true;
        private ServerUnit _occupant;
        private IListener _listener;

        public CellData(int i, int j)
        {
            this.i = i;
            this.j = j;
        }

        public IListener listener
        {
            set
            {
                // Attaching a listener pushes the current busy, jump-over and shootable state at
                // once, so a view attached after loading starts in sync. Null detaches it.
                _listener = value;
                if (_listener == null)
                {
                    return;
                }
                _listener.SetBusy(isBusy);
                _listener.SetCanJumpOver(_canJumpOver);
                _listener.SetShootable(_isShootable);
            }
        }

        public bool isBusy
        {
            get
            {
                return _blocked || _occupant != null;
            }
        }

        public bool canJumpOver
        {
            get
            {
                return _canJumpOver;
            }
        }

        public bool isShootable
        {
            get
            {
                return _isShootable;
            }
        }

        public ServerUnit occupant
        {
            get
            {
                return _occupant;
            }
        }

        public void SetOccupant(ServerUnit unit)
        {
            // Only the busy flag can change here, so only SetBusy is called. Passing null frees
            // the cell unless a blocker holds it.
            _occupant = unit;
            if (_listener != null)
            {
                _listener.SetBusy(isBusy);
            }
        }

        public void Save(BinaryWriter writer)
        {
            // Save and Load must keep the same field order: i, j, blocked, jump-over, shootable.
            writer.Write(i);
            writer.Write(j);
            writer.Write(_blocked);
            writer.Write(_canJumpOver);
            writer.Write(_isShootable);
        }

        public static CellData Load(BinaryReader reader)
        {
            // C# evaluates arguments left to right, so the first Int32 read is i and the second is
            // j.
            var cell = new CellData(reader.ReadInt32(), reader.ReadInt32());
            cell._blocked = reader.ReadBoolean();
            cell._canJumpOver = reader.ReadBoolean();
            cell._isShootable = reader.ReadBoolean();
            return cell;
        }
    }

    /// <summary>
    /// The board's cells by (i, j); holes in the board have no cell.
    /// </summary>
    public class CellMapData
    {
        private readonly Dictionary<long, CellData> _cells = new Dictionary<long, CellData>();

        public IEnumerable<CellData> cells
        {
            get
            {
                return _cells.Values;
            }
        }

        public void Add(CellData cell)
        {
            // A cell with the same coordinates replaces the earlier one.
            _cells[Key(cell.i, cell.j)] = cell;
        }

        public CellData GetCellData(int i, int j)
        {
            CellData cell;
            return _cells.TryGetValue(Key(i, j), out cell) ? cell : null;
        }

        /// <summary>A jump may pass over a cell that exists and is free or a low blocker.</summary>
        public Func<int, int, bool> IsExistAndCanJumpOver
        {
            get
            {
                // Each read returns a new function, and that function checks the map's current
                // state on every call.
                return (i, j) =>
                {
                    var cell = GetCellData(i, j);
                    // A missing cell always blocks. A busy cell blocks unless canJumpOver is set,
                    // and a free cell passes whatever its canJumpOver.
                    return cell != null && (!cell.isBusy || cell.canJumpOver);
                };
            }
        }

        public Func<int, int, bool> IsShootable
        {
            get
            {
                return (i, j) =>
                {
                    var cell = GetCellData(i, j);
                    return cell != null && cell.isShootable;
                };
            }
        }

        private static long Key(int i, int j)
        {
            // i fills the upper 32 bits and j, as uint, the lower 32, so every pair gets its own
            // key, negative values included. Example: (1, 2) gives 4294967298.
            return ((long)i << 32) ^ (uint)j;
        }
    }
}
