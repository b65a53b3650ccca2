/*
 * Help screen showing sample cards, localized glossary entries and a set of pages stepped through
 * with previous and next buttons. Each activation reloads the cards and texts and returns to the
 * first page.
 */
using UnityEngine;
using SelroVan.GameData;

public class HelpCardsScreen : SwitchableScreen {
    [SerializeField]
    HelpCard[] cards;
    [SerializeField]
    HelpLabel[] glossaryTexts;

    public GameObject[] pages;
    public UILabel currentPageLabel;
    public GameButtonUI prevPageBtn;
    public GameButtonUI nextPageBtn;

    int _currentPage;

    protected override void Prepare() {
        base.Prepare();
    }

    protected override void OnActivated() {
        base.OnActivated();

        for(int i = 0, length = cards.Length; i < length; i++) {
            CardData cardData = CardsDB.Get(cards[i].cardId);
            // Ids missing from CardsDB are skipped, leaving that card UI unchanged.
            if(cardData != null) {
                cards[i].cardUI.SetCard(cardData);
                cards[i].cardUI.SetCanRotate(false);
            }
        }

        for(int i = 0; i < glossaryTexts.Length; i++){
            glossaryTexts[i].label.text = LocalizationUtils.LocalizeText(glossaryTexts[i].localizationKey);

            // do split
            string[] splitted = glossaryTexts[i].label.text.Split('|');
            // Example: "Name|Type|Text" becomes "Name Type", a new line, then "Text". Parts after
            // the third are dropped, and texts with fewer than three parts stay as localized.
            if(splitted.Length > 2){
                glossaryTexts[i].label.text = string.Format("{0} {1}\n{2}", splitted[0], splitted[1], splitted[2]);
            }
        }

        SetPage(0);
    }

    public void PrevPage() {
        SetPage(_currentPage - 1);
    }

    public void NextPage() {
        SetPage(_currentPage + 1);
    }

    private void SetPage(int index) {
        var count = pages.Length;
        // Out-of-range pages are ignored, so PrevPage on the first page does nothing. With three
        // pages, index 1 shows "2/3".
        if(index < 0 || index >= count) {
            return;
        }
        _currentPage = index;
        for(int i = 0; i < count; i++) {
            UIUtils.SetActive(pages[i], _currentPage == i);
        }

        prevPageBtn.SetEnabled(_currentPage > 0);
        nextPageBtn.SetEnabled(_currentPage < count - 1);
        currentPageLabel.text = (_currentPage + 1).ToString() + "/" + count.ToString();
    }

    [System.Serializable]
    private class HelpCard {
        public CardUI cardUI;
        public int cardId;
    }

    [System.Serializable]
    private class HelpLabel{
        public UILabel label;
        public string localizationKey;
    }
}
