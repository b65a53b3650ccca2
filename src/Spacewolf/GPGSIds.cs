/*
 * String constants holding identifiers for achievements, one field per achievement, plus a single
 * package_name entry that is not an achievement. The fields are plain constants in no particular
 * order, so code reaches a value through its field name. Because const values are compiled into
 * each caller, a changed value only reaches callers once they are rebuilt.
 */
namespace Spacewolf
{
	public static class GPGSIds
	{
		public const string achievement_hunting_birds = "YOUR_ACHIEVEMENT_ID_HUNTING_BIRDS";
		public const string achievement_judges_claw = "YOUR_ACHIEVEMENT_ID_JUDGES_CLAW";
		public const string achievement_hiden_4 = "YOUR_ACHIEVEMENT_ID_HIDEN_4";
		/// <summary>
		/// The only field here without the achievement_ prefix.
		/// </summary>
		public const string package_name = "YOUR_PACKAGE_NAME";
		public const string achievement_wulfen = "YOUR_ACHIEVEMENT_ID_WULFEN";
		public const string achievement_more_mjod = "YOUR_ACHIEVEMENT_ID_MORE_MJOD";
		public const string achievement_the_gate_of_morkai = "YOUR_ACHIEVEMENT_ID_THE_GATE_OF_MORKAI";
		public const string achievement_first_blood = "YOUR_ACHIEVEMENT_ID_FIRST_BLOOD";
		public const string achievement_piercers_claw = "YOUR_ACHIEVEMENT_ID_PIERCERS_CLAW";
		public const string achievement_judges_fang = "YOUR_ACHIEVEMENT_ID_JUDGES_FANG";
		public const string achievement_hiden_3 = "YOUR_ACHIEVEMENT_ID_HIDEN_3";
		public const string achievement_secured_by_the_allfather = "YOUR_ACHIEVEMENT_ID_SECURED_BY_THE_ALLFATHER";
		public const string achievement_hiden_5 = "YOUR_ACHIEVEMENT_ID_HIDEN_5";
		public const string achievement_hiden_6 = "YOUR_ACHIEVEMENT_ID_HIDEN_6";
		public const string achievement_dragongazes_follower = "YOUR_ACHIEVEMENT_ID_DRAGONGAZES_FOLLOWER";
		public const string achievement_judges_fury = "YOUR_ACHIEVEMENT_ID_JUDGES_FURY";
		public const string achievement_piercers_fang = "YOUR_ACHIEVEMENT_ID_PIERCERS_FANG";
		public const string achievement_canis_helix = "YOUR_ACHIEVEMENT_ID_CANIS_HELIX";
		/// <summary>
		/// The hiden_ entries are numbered 1 to 6 but declared out of order, and their names are
		/// kept as spelled.
		/// </summary>
		public const string achievement_hiden_1 = "YOUR_ACHIEVEMENT_ID_HIDEN_1";
		public const string achievement_hiden_2 = "YOUR_ACHIEVEMENT_ID_HIDEN_2";
		public const string achievement_for_russ_and_the_allfather = "YOUR_ACHIEVEMENT_ID_FOR_RUSS_AND_THE_ALLFATHER";
		public const string achievement_piercers_fury = "YOUR_ACHIEVEMENT_ID_PIERCERS_FURY";
	}
}
