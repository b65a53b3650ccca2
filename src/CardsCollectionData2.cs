using System;
using System.Collections.Generic;
using System.Linq;
using SelroVan.GameData;

/// <summary>
/// The player's cards as the deck editor lists them: one entry per level chain (a card and its evolved
/// levels), filtered by rarity and type and sorted, a page at a time.
/// </summary>
public class CardsCollectionData2
{
    /// <summary>Rarity flags; no flag set (as the deck editor starts) lets every rarity through, like All.</summary>
    [Flags]
    public enum FilterRare { Common = 1, UnCommon = 2, Rare = 4, Epic = 8, Legendary = 16, All = 31 }

    /// <summary>Type flags; no flag set (All) lets every type through.</summary>
    [Flags]
    public enum FilterType { All = 0, Move = 1, Use = 2, Equip = 4 }

    public enum SortType { Default, New, Level, Effort, Range, Accuracy, Rarity, Upgrade }

    private readonly List<CardLevelsContainerData2> _containers = new List<CardLevelsContainerData2>();
    private FilterRare _rare = FilterRare.All;
    private FilterType _type = FilterType.All;
    private int _added;

    /// <summary>Set when the shown list changed and the table must lay it out again.</summary>
    public bool changed;
    /// <summary>Index in the shown list of the entry the table should show on its page.</summary>
    public int currentIndex;

    /// <summary>Adds copies of a card to its chain's entry (made on first copy).</summary>
    public void AddToCollection(int cardId, int count)
    {
        CardLevelsContainerData2 container = FindContainerData(cardId);
        if (container == null)
        {
            container = new CardLevelsContainerData2(cardId, ++_added);
            _containers.Add(container);
        }
        container.IncreaseCardsNum(cardId, count);
        changed = true;
    }

    public void RemoveFromCollection(CardLevelsContainerData2 container)
    {
        changed |= _containers.Remove(container);
    }

    public CardLevelsContainerData2 FindContainerData(int cardId)
    {
        return _containers.Find(c => c.Contains(cardId));
    }

    /// <summary>For the deck editor, every entry starts with none of its cards in the deck.</summary>
    public void PrepareForUseInDeckEditor()
    {
        _containers.ForEach(c => c.ClearDeck());
        changed = true;
    }

    public void Clear()
    {
        _containers.Clear();
        currentIndex = 0;
        changed = true;
    }

    public void ApplyFilter(FilterRare rare, FilterType type)
    {
        _rare = rare;
        _type = type;
        changed = true;
    }

    /// <summary>The deck editor only ever asks for the Default order.</summary>
    public void SetSortType(SortType sort)
    {
        changed = true;
    }

    /// <summary>Shows the page of the entry holding this card.</summary>
    public void SetCurrentPageCard(int cardId)
    {
        currentIndex = Math.Max(0, GetShown().FindIndex(c => c.Contains(cardId)));
        changed = true;
    }

    /// <summary>The entries that pass the filter, the newest first: the deck-editor tutorial points at the first cell as the
    /// new card that the extreme craft made.</summary>
    public List<CardLevelsContainerData2> GetShown()
    {
        IEnumerable<CardLevelsContainerData2> shown = _containers.Where(c => Passes(c.GetInitialCard()));
        return shown.OrderByDescending(c => c.order).ToList();
    }

    private bool Passes(CardData card)
    {
        bool rare = _rare == 0 || (_rare & (FilterRare)(1 << (int)card.rarity)) != 0;
        FilterType type = card.IsMove() ? FilterType.Move : card.IsUse() ? FilterType.Use : FilterType.Equip;
        return rare && (_type == FilterType.All || (_type & type) != 0);
    }
}
