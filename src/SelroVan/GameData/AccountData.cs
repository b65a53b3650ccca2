using System;
using System.Collections.Generic;
using System.IO;

namespace SelroVan.GameData
{
	/// <summary>
	/// The player's account: cash, owned cards, decks, squad, mates, upgrades and progress.
	/// </summary>
	public class AccountData
	{
		public enum ArmorType { PowerArmor, Terminator, Scout }

		public const int ARMORS_COUNT = 3;
	}
}
