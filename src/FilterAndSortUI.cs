/*
 * Highlights the filter and sort buttons to match the current collection settings. Rarity and type
 * are flag sets, so several of their buttons can be lit at once. Sort buttons are lit only for the
 * matching sort type. Close hides the panel.
 */
using UnityEngine;

public class FilterAndSortUI : MonoBehaviour {

    public GameButtonUI ButtonRareAll;
    public GameButtonUI ButtonRareCommon;
    public GameButtonUI ButtonRareUnCommon;
    public GameButtonUI ButtonRareRare;
    public GameButtonUI ButtonRareEpic;
    public GameButtonUI ButtonRareLegendary;

    public GameButtonUI ButtonTypeAll;
    public GameButtonUI ButtonTypeMove;
    public GameButtonUI ButtonTypeUse;
    public GameButtonUI ButtonTypeEquip;

    public GameButtonUI ButtonSortDefault;
    public GameButtonUI ButtonSortNew;
    public GameButtonUI ButtonSortLevel;
    public GameButtonUI ButtonSortEffort;
    public GameButtonUI ButtonSortRange;
    public GameButtonUI ButtonSortAccuracy;
    public GameButtonUI ButtonSortRarity;
    public GameButtonUI ButtonSortUpgrade;
    
	void Start () {
	
	}

    public void Close() {
        UIUtils.SetActive(gameObject, false);
    }

    public void UpdateFilterButton(CardsCollectionData2.FilterRare rare, CardsCollectionData2.FilterType type) {
        // The All button lights only on an exact match with All. Each other button lights when all
        // of its own flags are set in rare. Example: Common|Rare lights Common and Rare but not
        // All, unless All itself equals that value.
        ButtonRareAll.SetHighlight(rare == CardsCollectionData2.FilterRare.All);
        ButtonRareCommon.SetHighlight((rare & CardsCollectionData2.FilterRare.Common) == CardsCollectionData2.FilterRare.Common);
        ButtonRareUnCommon.SetHighlight((rare & CardsCollectionData2.FilterRare.UnCommon) == CardsCollectionData2.FilterRare.UnCommon);
        ButtonRareRare.SetHighlight((rare & CardsCollectionData2.FilterRare.Rare) == CardsCollectionData2.FilterRare.Rare);
        ButtonRareEpic.SetHighlight((rare & CardsCollectionData2.FilterRare.Epic) == CardsCollectionData2.FilterRare.Epic);
        ButtonRareLegendary.SetHighlight((rare & CardsCollectionData2.FilterRare.Legendary) == CardsCollectionData2.FilterRare.Legendary);

        // Type buttons follow the same rule: All lights by equality, and Move, Use and Equip light
        // by their flags, so Move|Equip lights those two.
        ButtonTypeAll.SetHighlight(type == CardsCollectionData2.FilterType.All);
        ButtonTypeMove.SetHighlight((type & CardsCollectionData2.FilterType.Move) == CardsCollectionData2.FilterType.Move);
        ButtonTypeUse.SetHighlight((type & CardsCollectionData2.FilterType.Use) == CardsCollectionData2.FilterType.Use);
        ButtonTypeEquip.SetHighlight((type & CardsCollectionData2.FilterType.Equip) == CardsCollectionData2.FilterType.Equip);
    }

    public void UpdateSortButton(CardsCollectionData2.SortType sortType) {
        // These are plain equality tests, so a sort type outside these eight lights no button.
        ButtonSortDefault.SetHighlight(sortType == CardsCollectionData2.SortType.Default);
        ButtonSortNew.SetHighlight(sortType == CardsCollectionData2.SortType.New);
        ButtonSortLevel.SetHighlight(sortType == CardsCollectionData2.SortType.Level);
        ButtonSortEffort.SetHighlight(sortType == CardsCollectionData2.SortType.Effort);
        ButtonSortRange.SetHighlight(sortType == CardsCollectionData2.SortType.Range);
        ButtonSortAccuracy.SetHighlight(sortType == CardsCollectionData2.SortType.Accuracy);
        ButtonSortRarity.SetHighlight(sortType == CardsCollectionData2.SortType.Rarity);
        ButtonSortUpgrade.SetHighlight(sortType == CardsCollectionData2.SortType.Upgrade);
    }
}
