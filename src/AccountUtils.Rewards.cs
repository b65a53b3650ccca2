using SelroVan.GameData;

/// <summary>
/// Rules that need the battle-side helpers (GameUtils) or the current account (ServerRequest).
/// </summary>
public static partial class AccountUtils
{
	public static void GrantReward(AccountData account, GameUtils.CashAndCardsReward reward)
	{
		if (reward.cash != null)
			account.AddCash(reward.cash);
		if (reward.cards != null)
			foreach (int cardId in reward.cards)
				AddAccountCard(account, cardId, 1);
	}

	/// <summary>The player has spent veteran_days_in_game days in the game (exactly that many when justBecame).</summary>
	public static bool IsVeteran(bool justBecame)
	{
		int days = ServerRequest.account.daysInGame;
		return justBecame ? days == GameParameters.veteranDaysInGame : days >= GameParameters.veteranDaysInGame;
	}

	/// <summary>Veteran news are on when the game sets a veteran day count.</summary>
	public static bool ShouldNotifyAboutVeteran()
	{
		return GameParameters.veteranDaysInGame > 0;
	}
}
