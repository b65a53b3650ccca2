using System;
using System.Collections.Generic;
using System.Linq;
using SelroVan;
using SelroVan.GameData;

/// <summary>
/// The lobby rules as they change an account: cards, decks, evolving, mates, armours, upgrades.
/// The screens apply them to the local account; the server repeats them on its copy.
/// A rule the account cannot pay for, or that breaks a deck, throws an Exception.
/// </summary>
public static partial class AccountUtils
{
	/// <summary>What a cash change was for (analytics label).</summary>
	public enum CashOperationType { None, Booster, CompleteMission, ConvertCash, CraftCard, DisassembleCard, FinishMateRest, PromoCode }

	/// <summary>The craft_chances row and craft cost index; level 1 draws with the booster chances.</summary>
	public enum CraftLevel { Booster, Level2, Level3, Level4 }

	private static void Pay(AccountData account, int[] price)
	{
		if (!account.HasEnoughCash(price))
			throw new Exception("Not enough cash");
		account.ChargeCash(price);
	}

	public static void AddAccountCard(AccountData account, int cardId, int count)
	{
		AccountData.AccountCard card;
		if (!account.cardsOwned.TryGetValue(cardId, out card))
			account.cardsOwned[cardId] = card = new AccountData.AccountCard {cardId = cardId};
		card.count += count;
	}

	public static void AddAccountCards(AccountData account, Dictionary<int, int> cards)
	{
		foreach (var pair in cards)
			AddAccountCard(account, pair.Key, pair.Value);
	}

	public static void RemoveAccountCards(AccountData account, int cardId, int count)
	{
		if (account.GetOwnedCount(cardId) < count)
			throw new Exception("Not enough cards " + cardId);
		AddAccountCard(account, cardId, -count);
		if (account.cardsOwned[cardId].count == 0)
			account.cardsOwned.Remove(cardId);
	}

	/// <summary>True when one more copy can go after count copies, every deck keeping its copies.</summary>
	public static bool CanDisassembleCard(AccountData account, int cardId, int count)
	{
		return account.GetOwnedCount(cardId) - count > account.HowManyCardsUsed(cardId);
	}

	public static bool CanUpgradeCard(AccountData account, int cardId, int count)
	{
		return CardsDB.Get(cardId).IsUpgradable() && account.GetOwnedCount(cardId) >= 2 * count;
	}

	/// <summary>
	/// Evolves 2 * count copies into count copies of the greater card. A deck left holding more
	/// copies than remain gives up the excess and takes greater copies in their place. Returns per
	/// armour the deck changes: the source card with a negative count, the greater card positive.
	/// </summary>
	public static AccountData.AccountDeck[] UpgradeCard2(AccountData account, int cardId, int count)
	{
		if (!CanUpgradeCard(account, cardId, count))
			throw new Exception("Can't evolve card " + cardId);
		int greater = CardsDB.Get(cardId).greaterCardId;
		RemoveAccountCards(account, cardId, 2 * count);
		AddAccountCard(account, greater, count);

		var changes = new AccountData.AccountDeck[AccountData.ARMORS_COUNT];
		for (int i = 0; i < changes.Length; i++)
		{
			changes[i] = new AccountData.AccountDeck();
			AccountData.AccountDeck deck = account.decks[i];
			int removed = deck == null ? 0 : deck.GetCount(cardId) - account.GetOwnedCount(cardId);
			if (removed <= 0)
				continue;
			deck.Change(cardId, -removed);
			changes[i].cards.Add(new AccountData.DeckCard {cardId = cardId, count = -removed});
			int added = Math.Min(removed, account.GetOwnedCount(greater) - deck.GetCount(greater));
			if (added <= 0)
				continue;
			deck.Change(greater, added);
			changes[i].cards.Add(new AccountData.DeckCard {cardId = greater, count = added});
		}
		return changes;
	}

	/// <summary>
	/// Draws a rarity by the craft level's chances (at least uncommon when notCommon) and then a
	/// first-level card of it; a rarity without cards falls to the next lower one.
	/// </summary>
	public static int CreateCard(CraftLevel craftLevel, AccountData account, bool notCommon)
	{
		int[] thresholds = CraftChancesDB.Get(craftLevel).ToCalculatedArray();
		int roll = UnityEngine.Random.Range(0, CraftChanceData.MAX_CHANCE);
		int rarity = 0;
		while (rarity < thresholds.Length && roll >= thresholds[rarity])
			rarity++;
		if (notCommon && rarity == (int) CardData.Rarity.Common)
			rarity = (int) CardData.Rarity.UnCommon;
		for (; rarity >= 0; rarity--)
		{
			CardData[] cards = CardsDB.Iterator().Where(c => (int) c.rarity == rarity && c.level == 0).ToArray();
			if (cards.Length > 0)
				return cards[UnityEngine.Random.Range(0, cards.Length)].id;
		}
		return 0;
	}

	/// <summary>Stores the armour's deck; refused when it holds cards the account lacks or is too big.</summary>
	public static void ModifyDeck(AccountData account, AccountData.ArmorType armorType, Dictionary<int, int> deckCards)
	{
		if (deckCards.Any(c => c.Value > account.GetOwnedCount(c.Key)) || deckCards.Values.Sum() > GameParameters.maxDeckSize)
			throw new Exception("Invalid deck for " + armorType);
		account.decks[(int) armorType] = new AccountData.AccountDeck
		{
			cards = deckCards.Where(c => c.Value > 0).Select(c => new AccountData.DeckCard {cardId = c.Key, count = c.Value}).ToList()
		};
	}

	public static void UnlockArmor(AccountData account, AccountData.ArmorType armorType)
	{
		Pay(account, OperationsCalculator.GetArmorUnlockPrice(armorType));
		account.unlockedArmors[(int) armorType] = true;
		// the unlocked armour comes with its free deck, whose cards the account gets
		Dictionary<int, int> deck = DecksDB.GetAsAccountDeck(GameParameters.GetArmorFreeDeckId(armorType));
		AddAccountCards(account, deck);
		ModifyDeck(account, armorType, deck);
	}

	/// <summary>Pays for the level and raises it; a nonzero upgradeId (the level's upgrade) is unlocked and selected.</summary>
	public static void LevelUpMate(AccountData account, AccountData.Mate mate, int upgradeId)
	{
		Pay(account, OperationsCalculator.GetMateLevelUpPrice(account, mate));
		account.GetMateData(mate).level++;
		if (upgradeId != 0)
		{
			account.unlockedUpgrades.Add(upgradeId);
			ApplyUpgrades(account, new[] {upgradeId});
		}
	}

	/// <summary>After a campaign mission the mates who went send to rest.</summary>
	public static void RetireMates(AccountData account)
	{
		foreach (AccountData.PlayerUnits unit in account.selectedMates)
		{
			AccountData.MateData mate = account.GetMateData(unit);
			mate.timeWhenRested = DateTimeUtils.CurrentTimeInMillisUTC() + OperationsCalculator.GetMateRestTime(mate.level);
		}
	}

	/// <summary>Pays for the upgrade's slot, unlocks it and selects the upgrade.</summary>
	public static void UnlockUpgradeSlot(AccountData account, UpgradeData.TargetType targetType, int slotIndex, int upgradeId)
	{
		UpgradeSlotData slot = UpgradeSlotsDB.Get(UpgradesDB.Get(upgradeId));
		if (account.IsUpgradeSlotUnlocked(upgradeId) || !account.IsSuitable(slot, targetType))
			throw new Exception("Can't unlock slot " + slotIndex + " of " + targetType);
		Pay(account, OperationsCalculator.GetUpgradeSlotCost(slot));
		account.unlockedUpgrades.Add(upgradeId);
		ApplyUpgrades(account, new[] {upgradeId});
	}

	/// <summary>Selects each upgrade of an unlocked slot in place of its pair.</summary>
	public static void ApplyUpgrades(AccountData account, int[] upgradesIds)
	{
		foreach (int id in upgradesIds.Where(account.IsUpgradeSlotUnlocked))
		{
			account.upgrades.Remove(UpgradesDB.GetPairedUpgrade(id));
			if (!account.upgrades.Contains(id))
				account.upgrades.Add(id);
		}
	}
}
