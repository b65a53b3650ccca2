/*
 * Defines cooldown records that pair a string id with a timeout in seconds and a price. CooDownDB
 * maps them to the cooldown table and adds a lookup by that string id.
 */
using System;

namespace SelroVan.GameData
{
    public class CoolDownData : AbstractData
    {
        [DataAttribute(code = 1, name = "str_id")] public readonly string strId;

        [DataAttribute(code = 2, name = "timeout_sec")]
        public readonly int timeoutSeconds;

        [DataAttribute(code = 3, name = "price")] public readonly int price;
    }

    public class CoolDownDB : AbstractDB<CoolDownDB, CoolDownData>
    {
        public override int GetVersion()
        {
            return 1;
        }

        public override string GetTableName()
        {
            return "cooldown";
        }

        /// <summary>
        /// Walks every record and returns the first whose strId matches, ignoring case, so "Revive"
        /// finds "revive". Returns null when nothing matches.
        /// </summary>
        public static CoolDownData TryGetByStrId(string strId)
        {
            foreach (CoolDownData cooldown in Iterator())
            {
                if (cooldown.strId.Equals(strId, StringComparison.OrdinalIgnoreCase))
                    return cooldown;
            }
            return null;
        }
    }
}
