/*
 * Defines a character record with name, description, portrait and a default unit prefab id, and
 * CharactersDB, which reports version 1 and the table name characters_view for those records.
 */
namespace SelroVan.GameData
{
    public class CharacterData : AbstractData
    {
        [DataAttribute(code = 1, name = "name")] public string name;

        [DataAttribute(code = 2, name = "description")]
        public string description;

        [DataAttribute(code = 3, name = "portrait")]
        public string portrait;

        /// <summary>
        /// Holds an integer prefab id, not a loaded object.
        /// </summary>
        [DataAttribute(code = 4, name = "default_unit_prefab_id")]
        public int defaultUnitPrefabId;
    }

    public class CharactersDB : AbstractDB<CharactersDB, CharacterData>
    {
        public override int GetVersion()
        {
            return 1;
        }

        public override string GetTableName()
        {
            return "characters_view";
        }
    }
}
