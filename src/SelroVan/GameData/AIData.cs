/*
 * Rows of the ai_data table that pair a string id with a data string. The table is version 1, and
 * lookups go by case-insensitive id.
 */
namespace SelroVan.GameData {

	public class AIData : AbstractData {

		[Data(code = 1, name = "str_id")]
		public readonly string strId;

		[Data(code = 2, name = "data")]
		public readonly string data;

		public AIData() {
		}
	}

	public class AIDataDB : AbstractDB<AIDataDB, AIData> {

		public AIDataDB() {
		}

		public override int GetVersion() {
			return 1;
		}

		public override string GetTableName() {
			return "ai_data";
		}

		/// <summary>
		/// Scans every row linearly and returns the first matching data, or null when no row
		/// matches.
		/// </summary>
		public static string TryGetByStrId(string strId) {
			foreach (AIData aiData in Iterator()) {
				if (aiData.strId.Equals(strId, System.StringComparison.OrdinalIgnoreCase)) {
					return aiData.data;
				}
			}
			return null;
		}
	}
}
