using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;
using SelroVan.GameData;

/// <summary>
/// Loads every data table once from its text file under Resources/GameData (named by the table:
/// a tab-separated header row of column names, then one row per line) and keeps each file's hash.
/// The tables are all IDatabase classes of the game; decks_view loads last, as its rows name cards.
/// </summary>
public static partial class GameDataManager
{
    public const string DATA_FOLDER = "GameData/";

    private static readonly string[] _loadLast = {"decks_view"};

    private static Dictionary<string, byte[]> _hashes;

    public static void CheckDataIsLoaded()
    {
        if (_hashes != null)
            return;

        var hashes = new Dictionary<string, byte[]>();
        IEnumerable<IDatabase> tables = typeof(GameDataManager).Assembly.GetTypes()
            .Where(t => typeof(IDatabase).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface)
            .Select(t => (IDatabase) Activator.CreateInstance(t))
            .OrderBy(t => Array.IndexOf(_loadLast, t.GetTableName()));
        foreach (IDatabase table in tables)
        {
            var file = Resources.Load<TextAsset>(DATA_FOLDER + table.GetTableName());
            if (file == null)
            {
                Log.Error("No data file for table " + table.GetTableName());
                continue;
            }
            table.Clear();
            foreach (ValuesMap row in ParseTable(file.text))
                table.AddItem(row);
            using (MD5 md5 = MD5.Create())
                hashes[table.GetTableName()] = md5.ComputeHash(file.bytes);
        }
        _hashes = hashes;
        OnDataLoaded();
    }

    static partial void OnDataLoaded();

    /// <summary>
    /// Table file name to the MD5 of its contents, for the tables loaded.
    /// </summary>
    public static Dictionary<string, byte[]> GetDataHashes()
    {
        return _hashes;
    }

    public static IEnumerable<ValuesMap> ParseTable(string text)
    {
        string[] lines = text.Replace("\r", "").Split('\n');
        string[] header = lines[0].Split('\t');
        for (int i = 1; i < lines.Length; i++)
        {
            if (lines[i].Length == 0)
                continue;
            string[] cells = lines[i].Split('\t');
            var row = new ValuesMap();
            for (int j = 0; j < header.Length; j++)
                row[header[j]] = j < cells.Length ? ValuesMap.ParseCell(cells[j]) : null;
            yield return row;
        }
    }
}
