using System.Collections.Generic;
using System.Globalization;

namespace SelroVan.GameData
{
    /// <summary>
    /// One table row: column name to value. Cells are typed when parsed: whole numbers become int,
    /// true/false become bool, anything else stays a string; an empty cell is null.
    /// </summary>
    public class ValuesMap : Dictionary<string, object>
    {
        public static object ParseCell(string cell)
        {
            if (string.IsNullOrEmpty(cell))
                return null;
            int number;
            if (int.TryParse(cell, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out number)
                && number.ToString(CultureInfo.InvariantCulture) == cell)
                return number;
            if (cell == "true" || cell == "false")
                return cell == "true";
            return cell;
        }
    }
}
