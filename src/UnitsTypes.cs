/// <summary>
/// Declares DataType, a single enum of numbered identifiers nested in an otherwise empty class. A
/// member with no explicit value takes the previous member's value plus one. The explicit
/// assignments therefore split the enum into numbered blocks with gaps between them.
/// </summary>
public class UnitsTypes {
	public enum DataType {
		/// <summary>
		/// None is 0, which is also the default value of any DataType field that is never assigned.
		/// </summary>
		None,

		PowerArmor,
		Barrel_01_red,
		ChaosMarine,
		Terminator,
		Scout,
		ChaosMarine_02,
		ChaosMarine_tutorial,
		Mate4_Scout,
		Mate2_Flamer,
		Mate3_Grenade,
		Mate1_Bolter,
		Mate5_Terminator,
		TutorialPowerArmor,
		Video_Scout,
		Video_PowerArmor,
		Video_Terminator,
		ChaosDreadnought,
		Chest,
		Grenade_Stun,
		Mine,
		Grenade,
		Grenade_Burn,
		CultistStorm,
		Preview_Hero,
		Preview_Terminator,
		Bloodletter,
		ChaosTerminator,
		Sorcerror_Victim_Light_0_01,
		Chaos_Sorcerror_0_01,
		ChaosRaptor,
		CultistHeavy,
		OrbitalBeacon,
		Sorcerror_Victim_Heavy_0_01,
		CSMHeavy,
		RunePriest_1,
		IronPriest_1,
		WolfPriest_3_07_AI,
		WolfPriest_4_01_normal,
		Wolf_01,
		Rhino_Guard_01,
		DreadnoughtVictim,
		Black_CyberWolf_01,
		Black_CyberWolf_02,
		Black_CyberWolf_03,
		Black_CyberWolf_04,
		Black_CyberWolf_05,
		Black_CyberWolf_06,
		Rhino_01,
		ChaosKeeperOfSecrets_No_obelisks,
		PyramidObelisk,
		PowerUp_Marker,
		ChaosKeeperOfSecrets_1_obelisk,
		ChaosKeeperOfSecrets_2_obelisks,
		ChaosKeeperOfSecrets_3_obelisks,
		ChaosKeeperOfSecrets_4_obelisks,

		/// <summary>
		/// The implicit run above counts from PowerArmor at 1 to ChaosKeeperOfSecrets_4_obelisks at
		/// 55, so 56 to 59 are unused and this block takes 60 to 64. If five more members were
		/// inserted above, the run would reach 60 and repeat values here; C# accepts duplicate enum
		/// values silently.
		/// </summary>
		Scenario_Mate_Scout = 60,
		Scenario_Mate_Flamer,
		Scenario_Mate_Grenade,
		Scenario_Mate_Bolter,
		Scenario_Mate_Terminator,

		//PowerUp
			PU_CHAOS_PlasmaGun = 70,
			/// <summary>
			/// The block that starts at 70 ends with PU_CHAOS_ChainAxe at 78, so the explicit 79
			/// below continues it with no gap.
			/// </summary>
			PU_CHAOS_PowerAxe,
			PU_CHAOS_HeavyBolter,
			PU_CHAOS_PowerSWord,
			PU_CHAOS_LigthingClaws,
			PU_CHAOS_Flamer,
			PU_CHAOS_Melta,
			PU_CHAOS_LasCannon,
			PU_CHAOS_ChainAxe,

		//=================================================

		
		Kanak_grunt = 79,

		/// <summary>
		/// This member is 80, and the implicit run ends with Black_Maned_Wolf_06 at 93, leaving 94
		/// to 99 free before 100. Inserting a member anywhere in an implicit run shifts every later
		/// member of that run.
		/// </summary>
		ChaosBerserk_Skull_Collector,
		Kanak_medic,
		Kanakl_commander,
		Kanakl_Fighter,
		Kanak_shooter,
		PU_CHAOS_effort,
		PU_CHAOS_health,
		PU_CHAOS_armor,
		Black_Maned_Wolf_01,
		Black_Maned_Wolf_02,
		Black_Maned_Wolf_03,
		Black_Maned_Wolf_04,
		Black_Maned_Wolf_05,
		Black_Maned_Wolf_06,

		//=================================================
		//Necron
			Necron_Warrior_01 = 100, //Common
			/// <summary>
			/// This member is 101; each group below starts on its own multiple of ten.
			/// </summary>
			Necron_Warrior_02,

			Necron_Warrior_Elite_01 = 110, //Elite
			Necron_Warrior_Elite_02,

			Necron_DeathMark_01 = 120, //Specials options
			
			Necron_DeathMark_Elite_01 = 130, //Specials full set

			Necron_LychGuard_01 = 140,

			/// <summary>
			/// 149 is the last value of the block that starts at 140, just below the Elite block at
			/// 150.
			/// </summary>
			Necron_LychGuard_Boss = 149,

			Necron_LychGuard_Elite_01 = 150,

			Necron_CanoptekScarab_01 = 160,

			Necron_CanoptekWraith_01 = 170,

			Necron_CanoptekWraith_Elite_01 = 180,
			
			Necron_Cryptek_Boss_4_07 = 190,
			/// <summary>
			/// This member is 191.
			/// </summary>
			Necron_Cryptek_Add_4_10,

			Necron_Lord = 200,
			Necron_Destroyer = 210,

		Arena_Cultist_Berserk = 300,
		Arena_Cultist_Commander = 310,
		Arena_Cultist_Shooter = 320,
		Arena_Cultist_Hulk = 330,
		Arena_Cultist_Storm = 340,
		Arena_Cultist_Support = 350,
		
		//=================================================

		//For level UnitTypes start with 1000

		Gunnar_1 = 1040,
		/// <summary>
		/// From here every member has an explicit value, so reordering these lines does not change
		/// any value. Skipped numbers such as 1041, 1043 and 1045 are unused.
		/// </summary>
		Zymeltros_1_01 = 1042,
		Door_true = 1044,
		Door_false = 1046,
		Oriax_3_07 = 1047,
		CSMtutorial = 1048,
		ChestGolden = 1049,
		RunePriest_2 = 1050,
		Wolf_02 = 1052,
		Wolf_03 = 1053,
		Wolf_04 = 1054,
		Wolf_05 = 1055,
		Gunnar_final = 1057, 
		Gunnar_squadmember = 1058,
		Zymeltros_2_03 = 1059,
		Powerup_effort = 1061,
		Powerup_health = 1062,
		Powerup_armor = 1064,
		Puzzle_01_hero = 1065,		
		Puzzle_02_hero = 1067,
		Puzzle_02_terminator = 1068,
		Puzzle_03_hero = 1069,
		Puzzle_03_terminator = 1070,
		Puzzle_04_hero = 1072,
		Puzzle_05_hero = 1073,
		Puzzle_05_raptor = 1074,
		Puzzle_06_hero = 1075,
		Puzzle_07_hero = 1076,
		Puzzle_08_hero = 1077,
		Puzzle_09_hero = 1080,
		White_Wolf_01 = 1081,
		White_Wolf_02 = 1082,
		White_Wolf_03 = 1083,
		White_Wolf_04 = 1084,
		/// <summary>
		/// Values follow line order, not the number in the name: Heal_500 is 1085 while Heal_50 is
		/// 1086.
		/// </summary>
		PowerUp_OneTime_Heal_500 = 1085,
		PowerUp_OneTime_Heal_50 = 1086,
		PowerUp_OneTime_Heal_100 = 1087,
		PowerUp_OneTime_Heal_150 = 1088,
		PowerUp_OneTime_Heal_200 = 1089,
		PowerUp_OneTime_Heal_250 = 1090,
		PowerUp_OneTime_Heal_300 = 1091,
		PowerUp_OneTime_Heal_350 = 1092,
		PowerUp_OneTime_Heal_400 = 1093,
		PowerUp_OneTime_Heal_450 = 1094,
		White_Wolf_05 = 1095,
		White_Wolf_06 = 1096,

		//=================================================
		//Vs Chaos Wave
		Chaos_SM_Basic_01 = 1100,
		Chaos_SM_Basic_02 	= 1101,
		/// <summary>
		/// In most groups here the Basic members start the block and the Elite member sits at the
		/// block start plus ten.
		/// </summary>
		Chaos_SM_Elite_01 	= 1110,

		Chaos_SMH_Basic_01	= 1120,
		Chaos_SMH_Basic_02	= 1121,
		Chaos_SMH_Elite_01	= 1130,
		

		/// <summary>
		/// 1131 directly follows Chaos_SMH_Elite_01 at 1130, inside the gap before 1140.
		/// </summary>
		Chaos_Captain_1_02 = 1131,
		Chaos_Raptor_Basic_01 = 1140,
		Chaos_Raptor_Basic_02 = 1141,
		Chaos_Raptor_Elite_01 = 1150,

		Chaos_SM_Flamer_01	= 1160,
		Chaos_SM_Melta_01	= 1170,

		Chaos_Termi_Basic_01= 1180,
		Chaos_Termi_Basic_02= 1181,
		Chaos_Termi_Elite_01= 1190,

		Chaos_BL_Basic_01 	= 1200,
		Chaos_BL_Elite_01 	= 1210,

		Chaos_Cult_Berserk	= 1220,
		Chaos_Cult_Commander = 1230,
		Chaos_Cult_Shooter	= 1240,
		Chaos_Cult_Hulk 	= 1250,
		Chaos_Cult_Storm	= 1260,
		Chaos_Cult_Support	= 1270,
		//=================================================

		Thunderhawk = 2084,

		//FANTASY 3000
		Ooze = 3000,
	}
}
