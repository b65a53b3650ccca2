namespace SelroVan.GameData
{
    /// <summary>
    /// Row of the "units" table: a hero armour, mate or enemy. Health grows with level by the two
    /// coefficients (see OperationsCalculator.GetUnitHealth).
    /// </summary>
    public class UnitData : AbstractData
    {
        [Data(code = 1, name = "name_key")] public string nameKey;
        [Data(code = 2, name = "health")] public int health;
        [Data(code = 3, name = "max_health_coeff1")] public int maxHealthCoeff1;
        [Data(code = 4, name = "max_health_coeff2")] public int maxHealthCoeff2;
        [Data(code = 5, name = "portrait_path")] public string portraitPath;
        [Data(code = 6, name = "class_icon_id")] public string classIconId;
    }

    public class UnitsDB : AbstractDB<UnitsDB, UnitData>
    {
        public override string GetTableName()
        {
            return "units";
        }
    }
}
