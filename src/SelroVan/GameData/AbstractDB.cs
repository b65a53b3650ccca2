using System.Collections.Generic;
using System.IO;

namespace SelroVan.GameData
{
    /// <summary>
    /// A table of TData rows keyed by id, one per TDb class; rows keep the order they were added in.
    /// </summary>
    public abstract class AbstractDB<TDb, TData> : IDatabase
        where TDb : AbstractDB<TDb, TData>, new()
        where TData : AbstractData, new()
    {
        private static readonly Dictionary<int, TData> _items = new Dictionary<int, TData>();
        private static readonly List<TData> _order = new List<TData>();

        public virtual string GetTableName()
        {
            return typeof(TDb).Name;
        }

        public virtual int GetVersion()
        {
            return 1;
        }

        protected virtual void OnClear()
        {
        }

        /// <summary>
        /// Logs and returns null for an unknown id.
        /// </summary>
        public static TData Get(int id)
        {
            TData item;
            if (!_items.TryGetValue(id, out item))
                Log.Error("Requested " + typeof(TData).Name + " not found: " + id);
            return item;
        }

        public static IEnumerable<TData> Iterator()
        {
            return _order;
        }

        private static void Add(TData item)
        {
            if (_items.ContainsKey(item.id))
                _order.Remove(_items[item.id]);
            _items[item.id] = item;
            _order.Add(item);
        }

        public void Clear()
        {
            _items.Clear();
            _order.Clear();
            OnClear();
        }

        public void AddItem(ValuesMap map)
        {
            var item = new TData();
            item.SetData(map);
            Add(item);
        }

        /// <summary>
        /// Layout: version, row count, then each row as AbstractData.Save writes it.
        /// </summary>
        public void Save(Stream stream)
        {
            var writer = new BinaryWriter(stream);
            writer.Write(GetVersion());
            writer.Write(_order.Count);
            foreach (TData item in _order)
                item.Save(writer);
            writer.Flush();
        }

        /// <summary>
        /// Nothing is loaded when the stored version is not this table's version.
        /// </summary>
        public void Load(Stream stream)
        {
            var reader = new BinaryReader(stream);
            int version = reader.ReadInt32();
            if (version != GetVersion())
            {
                Log.Error(GetTableName() + " data has wrong version: " + version + ", expected: " + GetVersion());
                return;
            }
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                var item = new TData();
                item.Load(reader);
                Add(item);
            }
        }

        public string GetFileName()
        {
            return typeof(TDb).Name;
        }
    }
}
