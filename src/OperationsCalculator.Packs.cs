/*
 * Turns a cash conversion pack into its size, its price in parts and one combined charge, each
 * read from GameParameters by the pack's enum value.
 */
using SelroVan.Operations;

/// <summary>
/// The cash conversion packs (kept apart: they need the ConvertCashRequest operation).
/// </summary>
public static partial class OperationsCalculator
{
	public static int GetCashConversionPackSize(ConvertCashRequest.CashConversionPack pack)
	{
		// The array is indexed by the pack's enum value, so its entries must keep the enum's
		// order; a value outside the eleven entries throws IndexOutOfRangeException.
		return new[]
		{
			GameParameters.boostersPack1Count, GameParameters.boostersPack2Count, GameParameters.boostersPack3Count,
			GameParameters.boostersPack4Count, GameParameters.boostersPack5Count, GameParameters.craftRunesPack1Size,
			GameParameters.craftRunesPack2Size, GameParameters.craftRunesPack3Size, GameParameters.reviveRunesPack1Size,
			GameParameters.reviveRunesPack2Size, GameParameters.reviveRunesPack3Size
		}[(int) pack];
	}

	/// <summary>A pack is paid in parts.</summary>
	public static int[] GetCashConversionPackCost(ConvertCashRequest.CashConversionPack pack)
	{
		int price = new[]
		{
			GameParameters.boostersPack1Price, GameParameters.boostersPack2Price, GameParameters.boostersPack3Price,
			GameParameters.boostersPack4Price, GameParameters.boostersPack5Price, GameParameters.craftRunesPack1Price,
			GameParameters.craftRunesPack2Price, GameParameters.craftRunesPack3Price, GameParameters.reviveRunesPack1Price,
			GameParameters.reviveRunesPack2Price, GameParameters.reviveRunesPack3Price
		}[(int) pack];
		return CreateCashArray(0, price, 0, 0);
	}

	/// <summary>The whole exchange as one charge: the cost positive, what the pack gives negative.</summary>
	public static int[] GetCashConversionPack(ConvertCashRequest.CashConversionPack pack)
	{
		int[] result = GetCashConversionPackCost(pack);
		// The enum order picks the slot the pack fills: packs before CraftRunesPack1 give boosters
		// (4), packs before ReviveRunesPack1 give craft runes (3), and the rest give revive runes
		// (2).
		int index = pack < ConvertCashRequest.CashConversionPack.CraftRunesPack1 ? 4
			: pack < ConvertCashRequest.CashConversionPack.ReviveRunesPack1 ? 3 : 2;
		// For example, a booster pack priced 10 with size 3 gives {0, 10, 0, 0, -3}.
		result[index] -= GetCashConversionPackSize(pack);
		return result;
	}
}
