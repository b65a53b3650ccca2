/*
 * Contract for a named table that can be cleared, take ValuesMap items, and save to or load from a
 * Stream.
 */
using System.IO;

namespace SelroVan.GameData
{
    public interface IDatabase
    {
        string GetTableName();
        void Clear();
        void AddItem(ValuesMap map);
        void Save(Stream stream);
        void Load(Stream stream);
        string GetFileName();
    }
}
