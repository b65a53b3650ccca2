using System;
using SelroVan;
using SelroVan.GameData;

/// <summary>
/// Prices, rewards and amounts of the lobby operations, from GameParameters and the data tables.
/// Every amount is a cash array (see AccountData): 0 credits, 1 parts, 2 revive runes, 3 craft
/// runes, 4 boosters.
/// </summary>
public static partial class OperationsCalculator
{
	public const long MILLISECONDS_IN_A_DAY = 86400000L;

	/// <summary>Credits per required level of an upgrade slot (the slots table has no price).</summary>
	private const int UPGRADE_SLOT_PRICE_PER_LEVEL = 50;

	public static int[] CreateCashArray(int credits, int parts, int reviveRunes, int craftRunes, int boosters = 0)
	{
		return new[] {credits, parts, reviveRunes, craftRunes, boosters};
	}

	public static int GetCredits(int[] cash)
	{
		return cash[0];
	}

	public static int GetParts(int[] cash)
	{
		return cash[1];
	}

	public static int GetReviveRunes(int[] cash)
	{
		return cash[2];
	}

	public static int GetCraftRunes(int[] cash)
	{
		return cash[3];
	}

	public static int GetBoosters(int[] cash)
	{
		return cash[4];
	}

	/// <summary>Parts by craft level; an enhanced craft also takes one craft rune.</summary>
	public static int[] GetCraftCost(AccountUtils.CraftLevel craftLevel, bool useCraftEnhancer)
	{
		int[] costs = {GameParameters.craft1Cost, GameParameters.craft2Cost, GameParameters.craft3Cost, GameParameters.craft4Cost};
		return CreateCashArray(0, costs[(int) craftLevel], 0, useCraftEnhancer ? 1 : 0);
	}

	public static int[] GetOpenBoosterPrice()
	{
		return CreateCashArray(0, 0, 0, 0, 1);
	}

	public static bool IsBoosterPurchaseAllowed()
	{
		return GameParameters.boostersPack1Price > 0;
	}

	public static int[] GetReviveCost()
	{
		return CreateCashArray(0, 0, 1, 0);
	}

	/// <summary>Parts for each copy: the rarity's amount, or disassemble_card_coeff per rarity step when unset.</summary>
	public static int[] GetDisassembleReward(int cardId, int count)
	{
		CardData card = CardsDB.Get(cardId);
		int[] byRarity = {GameParameters.commonCardParts, GameParameters.uncommonCardParts, GameParameters.rareCardParts,
			GameParameters.epicCardParts, GameParameters.legendaryCardParts};
		int parts = byRarity[(int) card.rarity];
		if (parts == 0)
			parts = GameParameters.disassembleCardCoeff * ((int) card.rarity + 1);
		return CreateCashArray(0, parts * count, 0, 0);
	}

	public static int[] GetCashPack(InappData.Product product)
	{
		return CreateCashArray(InappsDB.Get(product).ammount, 0, 0, 0);
	}

	public static int[] GetArmorUnlockPrice(AccountData.ArmorType armorType)
	{
		return CreateCashArray(GameParameters.armorUnlockPrice, 0, 0, 0);
	}

	public static int[] GetUpgradeSlotCost(UpgradeSlotData slot)
	{
		return CreateCashArray(UPGRADE_SLOT_PRICE_PER_LEVEL * Math.Max(1, slot.level), 0, 0, 0);
	}

	public static int[] GetMateLevelUpPrice(AccountData account, AccountData.Mate mate)
	{
		return CreateCashArray(GameParameters.mateLevelUpPriceCoeff * Math.Max(1, account.GetMateData(mate).level), 0, 0, 0);
	}

	/// <summary>How long a mate rests after a mission, in milliseconds.</summary>
	public static long GetMateRestTime(int mateLevel)
	{
		return (GameParameters.mateRestTimeCoeff1 + (long) GameParameters.mateRestTimeLevelCoeff1 * mateLevel) * 1000;
	}

	/// <summary>instant_rest_price_coeff credits for every started instant_rest_price_step seconds of rest left.</summary>
	public static int[] GetInstantRestPrice(int mateLevel, long timeWhenRested)
	{
		long left = Math.Max(0, timeWhenRested - DateTimeUtils.CurrentTimeInMillisUTC());
		long step = Math.Max(1, GameParameters.instantRestPricesStep) * 1000L;
		return CreateCashArray((int) ((left + step - 1) / step) * GameParameters.instantRestPricesCoeff, 0, 0, 0);
	}

	/// <summary>Experience from a hero level to the next: 100 per level reached.</summary>
	public static int GetHeroXpToNextLevel(int level)
	{
		return 100 * Math.Max(1, level);
	}

	/// <summary>Base health grows by coeff1 per level past the first, plus coeff2 per two levels.</summary>
	public static int GetUnitHealth(int health, int level, int coeff1, int coeff2)
	{
		int steps = Math.Max(0, level - 1);
		return health + coeff1 * steps + coeff2 * (steps / 2);
	}
}
