using System;
using System.Collections.Generic;
using SelroVan.GameData;
using UnityEngine;

/// <summary>
/// The deck editor's cards table: the collection's shown entries laid out numCol x numRow a page, turned by
/// dragging; a clicked entry opens its levels in the selected-cards grid.
/// </summary>
public class CardsCollection2UI : MonoBehaviour
{
    public enum Mode { Normal, Evolve, Disassemble }

    public CardLevelsContainer2 containerPrefab;
    public CardContainer selectedCardPrefab;
    public UICardScroll selectedCardsGrid;
    public int numCol = 4;
    public int numRow = 2;
    public float cellWidth = 200f;
    public float cellHeight = 280f;
    public float cardLevelContainerScale = 1f;
    /// <summary>Lays the table out again on the next update.</summary>
    public bool repositionNow;

    private readonly CardsCollectionData2 _collection = new CardsCollectionData2();
    private readonly List<CardLevelsContainer2> _containers = new List<CardLevelsContainer2>();
    private Action<CardLevelsContainerData2> _onContainerClick;
    private Action<CardLevelsContainerData2, CardContainer> _onCardClick;
    private CardLevelsContainer2 _selected;
    private Mode _mode;
    private AccountData.ArmorType _armorType;
    private int _page;
    private float _drag;

    public CardsCollectionData2 GetCollection()
    {
        return _collection;
    }

    public IEnumerable<CardLevelsContainer2> GetCardLevelContainers()
    {
        return _containers.FindAll(c => c.gameObject.activeSelf);
    }

    public void SetContainerClickCallback(Action<CardLevelsContainerData2> callback)
    {
        _onContainerClick = callback;
    }

    public void SetCardClickCallback(Action<CardLevelsContainerData2, CardContainer> callback)
    {
        _onCardClick = callback;
    }

    /// <summary>The armour class the open deck is for; entries of cards it cannot use are dimmed.</summary>
    public void SetCurrentArmorType(AccountData.ArmorType armorType)
    {
        _armorType = armorType;
        repositionNow = true;
    }

    private void Update()
    {
        if (repositionNow || _collection.changed)
        {
            Reposition();
        }
    }

    /// <summary>Shows the page of the collection's current entry (or the page turned to).</summary>
    public void Reposition()
    {
        repositionNow = false;
        _collection.changed = false;
        List<CardLevelsContainerData2> shown = _collection.GetShown();
        int perPage = Math.Max(1, numCol * numRow);
        int pages = Math.Max(1, (shown.Count + perPage - 1) / perPage);
        if (_collection.currentIndex >= 0)
        {
            _page = _collection.currentIndex / perPage;
            _collection.currentIndex = -1;
        }
        _page = Mathf.Clamp(_page, 0, pages - 1);
        int first = _page * perPage, count = Math.Min(perPage, shown.Count - first);
        while (_containers.Count < count)
        {
            var made = (CardLevelsContainer2)Instantiate(containerPrefab);
            made.transform.parent = transform;
            _containers.Add(made);
        }
        for (int i = 0; i < _containers.Count; i++)
        {
            CardLevelsContainer2 container = _containers[i];
            bool used = i < count;
            container.gameObject.SetActive(used);
            if (!used)
            {
                container.Clear();
                continue;
            }
            container.SetData(shown[first + i]);
            container.transform.localPosition = new Vector3(cellWidth * (i % numCol), -cellHeight * (i / numCol), 0f);
            container.transform.localScale = Vector3.one * cardLevelContainerScale;
            if (container.cardContainer != null)
            {
                bool fits = container.GetInitialCard().armorCompatibility[(int)_armorType];
                container.cardContainer.SetDimmed(!fits);
            }
        }
        if (_selected != null && !_selected.gameObject.activeSelf)
        {
            CloseSelectedCard();
        }
    }

    public void OnPress(bool pressed)
    {
        if (pressed)
        {
            _drag = 0f;
            return;
        }
        if (Mathf.Abs(_drag) < cellWidth * 0.5f)
        {
            return;
        }
        _page += _drag < 0f ? 1 : -1;
        Reposition();
    }

    public void OnDrag(Vector2 delta)
    {
        _drag += delta.x;
    }

    /// <summary>Opens an entry: one card per level of its chain (held or not) goes into the selected-cards grid.</summary>
    public void OnContainerClickCallback(CardLevelsContainer2 container)
    {
        CloseCards();
        _selected = container;
        CardLevelsContainerData2 data = container.data;
        for (CardData card = data.GetInitialCard(); card != null; card = card.greaterCardId != 0 ? CardsDB.Get(card.greaterCardId) : null)
        {
            var shown = (CardContainer)Instantiate(selectedCardPrefab);
            shown.transform.parent = selectedCardsGrid.transform;
            shown.SetCard(card, data.GetCardsNum(card.id));
            shown.SetListener(c => { if (_onCardClick != null && _selected != null) _onCardClick(_selected.data, c); });
        }
        selectedCardsGrid.gameObject.SetActive(true);
        selectedCardsGrid.ReInit();
        UpdateModeVisual2();
        if (_onContainerClick != null)
        {
            _onContainerClick(data);
        }
    }

    /// <summary>Closes the open entry; false when none was open.</summary>
    public bool CloseSelectedCard()
    {
        if (_selected == null)
        {
            return false;
        }
        CloseCards();
        if (_onContainerClick != null)
        {
            _onContainerClick(null);
        }
        return true;
    }

    private void CloseCards()
    {
        _selected = null;
        if (selectedCardsGrid == null)
        {
            return;
        }
        foreach (Transform child in selectedCardsGrid.transform)
        {
            Destroy(child.gameObject);
        }
        selectedCardsGrid.transform.DetachChildren();
        selectedCardsGrid.cards = new List<CardContainer>();
        selectedCardsGrid.gameObject.SetActive(false);
    }

    public void SetMode(Mode mode)
    {
        _mode = mode;
        UpdateModeVisual2();
    }

    /// <summary>In the normal mode the opened cards offer disassembling, and a level offers evolving into it when the
    /// level before it has two copies (DeckCardsEditor2UI.UpgradeCard merges the card before the chosen one); while
    /// evolving or disassembling they offer neither. The cells and the opened cards first take the counts the
    /// collection holds now (the deck editor changes them in place, as a disassembly does).</summary>
    public void UpdateModeVisual2()
    {
        foreach (CardLevelsContainer2 container in _containers)
        {
            container.UpdateView();
        }
        if (selectedCardsGrid == null || selectedCardsGrid.cards == null)
        {
            return;
        }
        List<CardContainer> cards = selectedCardsGrid.cards;
        for (int i = 0; i < cards.Count; i++)
        {
            if (_selected != null && _selected.data != null)
            {
                cards[i].SetCardsNum(_selected.data.GetCardsNum(cards[i].GetCard().id));
            }
            CardContainer below = i > 0 ? cards[i - 1] : null;
            cards[i].SetUpgradable(_mode == Mode.Normal && below != null && below.GetCard().IsUpgradable() && below.cardsNum >= 2);
            cards[i].SetDisassemblable(_mode == Mode.Normal && cards[i].cardsNum > 0);
        }
    }

    /// <summary>The table, or the open entry's cards alone while evolving or disassembling.</summary>
    public void SetVisible(bool visible)
    {
        foreach (CardLevelsContainer2 container in _containers)
        {
            container.gameObject.SetActive(visible && container.data != null);
        }
    }

    /// <summary>Refreshes the counts after cards went into or out of the deck.</summary>
    public void UpdateCardsInDeck()
    {
        foreach (CardLevelsContainer2 container in _containers)
        {
            container.UpdateView();
        }
        if (_selected != null && _selected.data != null)
        {
            OnContainerClickCallback(_selected);
        }
    }

    /// <summary>Lets the cells' card images go (the table is being left).</summary>
    public void HideCardsImages()
    {
        foreach (CardLevelsContainer2 container in _containers)
            if (container.cardContainer != null && container.cardContainer.card != null)
            {
                container.cardContainer.card.HideCardImage();
            }
    }

    public void Clear()
    {
        CloseSelectedCard();
        _collection.Clear();
        foreach (CardLevelsContainer2 container in _containers)
        {
            container.Clear();
            container.gameObject.SetActive(false);
        }
    }
}
