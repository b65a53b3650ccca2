/*
 * Declares the buffs table's columns as BuffData fields tagged with their code and column name.
 * BuffsDB ties these rows to the table name buffs through AbstractDB.
 */
using SelroVan.Buffs;

namespace SelroVan.GameData
{
    /// <summary>
    /// Row of the "buffs" table: the settings of a Buff (see SelroVan.Buffs.Buff.Setup).
    /// </summary>
    public class BuffData : AbstractData
    {
        [Data(code = 1, name = "condition_type")] public Buff.ConditionType conditionType;
        [Data(code = 2, name = "event_type")] public Buff.EventType eventType;
        [Data(code = 3, name = "use_type")] public Buff.UseType useType;
        [Data(code = 4, name = "special_type")] public Buff.SpecialType specialType;
        [Data(code = 5, name = "card_id")] public int cardId;
        [Data(code = 6, name = "use_count")] public int useCount;
        [Data(code = 7, name = "value")] public int value;
    }

    public class BuffsDB : AbstractDB<BuffsDB, BuffData>
    {
        public override string GetTableName()
        {
            // BuffsDB adds only this table name to what AbstractDB provides.
            return "buffs";
        }
    }
}
