namespace SelroVan.GameData
{
    /// <summary>
    /// Row of the "weapons_visual" table: one look of the weapon dataId.
    /// </summary>
    public class WeaponVisualData : AbstractData
    {
        [Data(code = 1, name = "data_id")] public int dataId;
    }

    public class WeaponsVisualDB : AbstractDB<WeaponsVisualDB, WeaponVisualData>
    {
        public override string GetTableName()
        {
            return "weapons_visual";
        }
    }
}
