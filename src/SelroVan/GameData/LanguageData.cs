/*
 * Defines language records holding an internal name and a display name in that language.
 * LanguagesDB maps them to the languages table and finds a record by its internal name.
 */
namespace SelroVan.GameData
{
    public class LanguageData : AbstractData
    {
        [DataAttribute(code = 1, name = "name")]
        public readonly string name;

        [DataAttribute(code = 2, name = "localized_name")]
        public readonly string localizedName;
    }

    public class LanguagesDB : AbstractDB<LanguagesDB, LanguageData>
    {
        public override int GetVersion()
        {
            return 1;
        }

        public override string GetTableName()
        {
            return "languages";
        }

        /// <summary>
        /// Scans records in iteration order and returns the first whose name matches exactly, with
        /// case-sensitive ordinal comparison. Returns null when no name matches.
        /// </summary>
        public static LanguageData GetLanguageData(string langName)
        {
            LanguageData result = null;
            foreach (LanguageData lang in Iterator())
            {
                if (lang.name.Equals(langName))
                {
                    result = lang;
                    break;
                }
            }
            return result;
        }
    }
}
