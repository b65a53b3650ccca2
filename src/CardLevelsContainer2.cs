using SelroVan.GameData;
using UnityEngine;

/// <summary>A cell of the cards table: one level chain, shown by its first card with the free copies and the
/// copies in the open deck; a click selects it in the table.</summary>
public class CardLevelsContainer2 : MonoBehaviour
{
    public CardContainer cardContainer;
    public UILabel inDeckLabel;

    public CardLevelsContainerData2 data { get; private set; }

    public void SetData(CardLevelsContainerData2 value)
    {
        data = value;
        UpdateView();
    }

    public void UpdateView()
    {
        if (data == null)
        {
            return;
        }
        if (cardContainer != null)
        {
            cardContainer.SetCard(data.GetInitialCard(), data.GetCardsNum());
        }
        if (inDeckLabel != null)
        {
            inDeckLabel.text = data.GetCardsInDeck() > 0 ? data.GetCardsInDeck().ToString() : "";
        }
    }

    public CardData GetInitialCard()
    {
        return data != null ? data.GetInitialCard() : null;
    }

    public void Clear()
    {
        data = null;
        if (inDeckLabel != null)
        {
            inDeckLabel.text = "";
        }
    }

    private void OnClick()
    {
        CardsCollection2UI table = NGUITools.FindInParents<CardsCollection2UI>(gameObject);
        if (table != null && data != null)
        {
            table.OnContainerClickCallback(this);
        }
    }
}
