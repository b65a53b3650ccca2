using System.Collections.Generic;
using System.Linq;
using SelroVan.GameData;

/// <summary>
/// One level chain of a card in the collection: the free copies of each level and how many of them are in the
/// open deck.
/// </summary>
public class CardLevelsContainerData2
{
    private readonly CardData _initial;
    private readonly Dictionary<int, int> _cards = new Dictionary<int, int>();
    private readonly Dictionary<int, int> _inDeck = new Dictionary<int, int>();
    /// <summary>When the chain came into the collection (for the "new" sort).</summary>
    public readonly int order;

    public CardLevelsContainerData2(int cardId, int order)
    {
        CardData card = CardsDB.Get(cardId);
        // the first level is the one no other card evolves into
        for (CardData lower = card; lower != null; lower = CardsDB.Iterator().FirstOrDefault(c => c.greaterCardId == lower.id))
        {
            _initial = lower;
        }
        this.order = order;
    }

    public CardData GetInitialCard()
    {
        return _initial;
    }

    public bool Contains(int cardId)
    {
        for (CardData card = _initial; card != null; card = card.greaterCardId != 0 ? CardsDB.Get(card.greaterCardId) : null)
        {
            if (card.id == cardId)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsSpawnCompanion()
    {
        return _initial.IsSpawnCompanion();
    }

    /// <summary>Free copies by card id.</summary>
    public Dictionary<int, int> GetCards()
    {
        return _cards;
    }

    public int GetCardsNum()
    {
        return _cards.Values.Sum();
    }

    public int GetCardsNum(int cardId)
    {
        return _cards.TryGetValue(cardId, out int n) ? n : 0;
    }

    public int GetCardsInDeck()
    {
        return _inDeck.Values.Sum();
    }

    public void IncreaseCardsNum(int cardId, int count)
    {
        _cards[cardId] = GetCardsNum(cardId) + count;
    }

    /// <summary>Takes free copies away; refused when there are not that many.</summary>
    public bool DecreaseCardsNum(int cardId, int count)
    {
        int left = GetCardsNum(cardId) - count;
        if (left < 0)
        {
            return false;
        }
        if (left == 0)
        {
            _cards.Remove(cardId);
        }
        else
        {
            _cards[cardId] = left;
        }
        return true;
    }

    /// <summary>Puts copies into the deck (a negative count takes them out); the deck cannot hold more copies
    /// than are owned, nor fewer than none.</summary>
    public bool AddCardToDeck(int cardId, int count)
    {
        int inDeck = (_inDeck.TryGetValue(cardId, out int n) ? n : 0) + count;
        if (inDeck < 0 || count > GetCardsNum(cardId))
        {
            return false;
        }
        _inDeck[cardId] = inDeck;
        return true;
    }

    public void ClearDeck()
    {
        _inDeck.Clear();
    }
}
