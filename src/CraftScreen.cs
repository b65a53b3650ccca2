/*
 * Drives the card crafting screen, where the player picks a craft level from buttons named by the
 * level's integer value, sees chance bars and a price, then crafts. Prepare scales the chance bars
 * once, calls SetCraftLevel and subscribes CheckEnoughCash to cash changes. OnCraftClick blocks
 * the controls, charges cash locally and sends the request. OnCraftResponse stores the resulting
 * card and saves the account; if ShowCard asked for the result before the response arrived,
 * OnCraftResponse finishes the reveal itself. ShowCard, ShowFinishedCard, ShowCraftResult and
 * CraftResultAnimationEnded are public steps of the reveal, and the last one unblocks the
 * controls.
 */
using System.Globalization;
using UnityEngine;

public class CraftScreen : SwitchableScreen
{

    public Transform chanceLabels;
	public UILabel priceLabel;
	public UILabel cashLabel;
	public ProgressBarUI failLabel;
	public UILabel enhancersLabel;
	public GameButtonUI enhancedCraftButton; 
	public Transform craftLevelsButtonsContainer;
	public GameButtonUI craftButton; 
	public CardUI craftedCardPreview; 
	public CardUI unfinishedCardPreview; 
	public GameObject craftCardAnimation;
	public GameObject craftSuccessAnimation;
	public GameObject craftFailAnimation;
	public GameObject controlsBlocker;
	public BoostersScreenUI boostersScreenUI;
	public GameObject craftScreenRoot;

	/// <summary>
	/// Starts at the enum's zero value, so Prepare's first SetCraftLevel needs a level button named
	/// "0".
	/// </summary>
	private AccountUtils.CraftLevel _craftLevel;
	private GameButtonUI _craftLevelButton;
	private SelroVan.GameData.CardData _craftedCard;
	private SelroVan.GameData.AccountData _account;
 	private bool _isEnhancedCraft;
	/// <summary>
	/// Factor that turns a raw chance into a bar value; Prepare sets it so the largest chance of
	/// any level maps to 100.
	/// </summary>
	private float _craftChanceMult;
	private bool _isEnoughCash;
	private bool _isCraftSucceeded;
	/// <summary>
	/// Set when ShowCard is called before the server response, so OnCraftResponse knows it must
	/// show the card and result itself.
	/// </summary>
	private bool _isWaitingForResponse;

   	override protected void Prepare() 
   	{
		_account = SingletonOneScene<LobbyLogic>.Instance().GetUserAccount();
		craftedCardPreview.gameObject.SetActive(false);
		
		int maxChance = 0;

		// Scans every level button, not just the current level, so all levels share one bar scale.
		foreach (Transform child in craftLevelsButtonsContainer)
        {
			// Only single-character names are level buttons; longer names are skipped, and a
			// single non-digit name would make int.Parse throw.
			if (child.name.Length > 1) continue;
			
			AccountUtils.CraftLevel craftLevel = (AccountUtils.CraftLevel)int.Parse(child.name);
			int[] chances = SelroVan.GameData.CraftChancesDB.Get(craftLevel).ToSimpleArray();
			
			foreach(int chance in chances)
			{
				if (maxChance < chance)
				{
					maxChance = chance;
				}
			}
        }
		
		// With no positive chance the divisor would be zero, so 1000 is used instead.
		if (maxChance == 0)
		{
			maxChance = 1000;
		}
		
		// Example: if the largest chance is 250, the factor is 0.4, and a chance of 100 fills its
		// bar to 40.
		_craftChanceMult = 100.0f / maxChance;

		SetCraftLevel(_craftLevel);
		
		// From here on, any cash change re-evaluates whether the current level is affordable.
		SingletonOneScene<LobbyLogic>.Instance().AddCashChangeListener(CheckEnoughCash);

        boostersScreenUI.Prepare();
	}

    override protected void OnActivated()
    {
		base.OnActivated();
		CheckEnoughCash();
		UpdateCash();
        // Setting the same card again restores the image that OnDeactivated hid.
        if (_craftedCard != null && craftedCardPreview != null && craftedCardPreview.gameObject.activeSelf && craftedCardPreview.GetCard() != null)
        {
            craftedCardPreview.SetCard(craftedCardPreview.GetCard());
        }
        boostersScreenUI.OnActivated();
    }

	override protected void OnDeactivated()
	{
		if (_craftedCard != null && craftedCardPreview != null && craftedCardPreview.gameObject.activeSelf && craftedCardPreview.GetCard() != null)
		{
			craftedCardPreview.HideCardImage();
		}
	}

	private void SetCraftLevel(AccountUtils.CraftLevel craftLevel)
	{
		_craftLevel = craftLevel;
		
		if (_craftLevelButton != null)
		{
			_craftLevelButton.SetHighlight(false);
		}
		
		string craftLevelAsString = ((int)craftLevel).ToString(CultureInfo.InvariantCulture);
		// Requires a child named with the level's integer value that carries a ButtonReference;
		// otherwise this line throws.
		_craftLevelButton = craftLevelsButtonsContainer.FindChild(craftLevelAsString).GetComponent<ButtonReference>().instance;
		_craftLevelButton.SetHighlight(true);
		
		
		int[] chances = SelroVan.GameData.CraftChancesDB.Get(craftLevel).ToSimpleArray();
		
		foreach (Transform child in chanceLabels)
        {
			// Each single-character label name is an index into the chances array, so a name past
			// its end throws.
			if (child.name.Length > 1) continue;
			int id = int.Parse(child.name);
			child.GetComponent<ProgressBarUI>().SetProgress(chances[id] * _craftChanceMult);
        }
		
		// The label shows the plain (non-enhanced) price.
		int[] price = OperationsCalculator.GetCraftCost(craftLevel, false);
		priceLabel.text = Utils.CashToString(price);
		
		CheckEnoughCash();
	}


	public void ShowCard()
	{
		// The response has not arrived yet: show a progress dialog and let OnCraftResponse call
		// ShowCard and ShowCraftResult later.
		if (_craftedCard == null)
		{
			_isWaitingForResponse = true;
			ProgressDialogUI.ShowProgress("label_status_connecting", true);
			return;
		}
		
		UIUtils.SetActive(unfinishedCardPreview.gameObject, true);
	}

	public void ShowFinishedCard()
	{
		UIUtils.SetActive(unfinishedCardPreview.gameObject, false);
		UIUtils.SetActive(craftedCardPreview.gameObject, true);
	}

    public void HideCard()
    {
		UIUtils.SetActive(craftedCardPreview.gameObject, false);
		UIUtils.SetActive(unfinishedCardPreview.gameObject, false);
    }

	public void ShowCraftResult()
	{
		// Does nothing until the response is in; OnCraftResponse calls it again when it was
		// waiting.
		if (_craftedCard == null)
		{
			return;
		}
		
        craftCardAnimation.SetActive(false);
		
		if (_isCraftSucceeded)
		{
			craftSuccessAnimation.SetActive(true);
		}
		else
		{
			craftFailAnimation.SetActive(true);
		}
	}
	
	public void CraftResultAnimationEnded()
	{
		craftSuccessAnimation.SetActive(false);
		craftFailAnimation.SetActive(false);
		// Undoes the SetControlsEnabled(false) from OnCraftClick, so the controls stay blocked for
		// the whole request and animation.
		SetControlsEnabled(true);
	}

	public void ActivateCraftScreen(bool value)
	{
        if (!value)
        {
            HideCard();
        }
		UIUtils.SetActive(craftScreenRoot, value);
	}
	
	void OnCraftLevelClick(GameObject clickedButton) 
    {
		AccountUtils.CraftLevel craftLevel = (AccountUtils.CraftLevel)int.Parse(clickedButton.name);
		
		// Clicking the already selected level does not redo the lookup and relabel.
		if (craftLevel == _craftLevel)
		{
			return;
		}
		
		SetCraftLevel(craftLevel);
	}

	void OnCraftClick() 
    {
		// _isEnoughCash is kept current by CheckEnoughCash, which checks the non-enhanced price.
		if (!_isEnoughCash) 
        {
			LobbyUI.ShowPopup("popup_no_parts");
			return;
		}
				
		SetControlsEnabled(false);
		
        HideCard();
		
		// Cleared before the request, so ShowCard and ShowCraftResult treat the earlier card as
		// not yet answered.
		_craftedCard = null;
		_isWaitingForResponse = false;
        ServerRequest.CraftCard(_craftLevel, _isEnhancedCraft, OnCraftResponse);
        craftCardAnimation.SetActive(true);
		// The charge uses the price for the current enhanced flag, which can differ from the price
		// shown.
		_account.ChargeCash(OperationsCalculator.GetCraftCost(_craftLevel, _isEnhancedCraft), AccountUtils.CashOperationType.CraftCard);
		UpdateCash(true);
	}

	private void SetControlsEnabled(bool isEnabled) 
    {
		this.controlsBlocker.SetActive(!isEnabled);
	}
	
	private void CheckEnoughCash() 
    {
		// Affordability and the shaking price label follow the non-enhanced cost of the current
		// level.
		int[] price = OperationsCalculator.GetCraftCost(_craftLevel, false);
		_isEnoughCash = _account.HasEnoughCash(price);
		UIUtils.PlayTweener(priceLabel.gameObject, !_isEnoughCash);
	}

	public void OnCraftResponse(SelroVan.Operations.AbstractResponse response)
	{
		var craftResponse = (SelroVan.Operations.CraftCardResponse)response;
        _craftedCard = SelroVan.GameData.CardsDB.Get(craftResponse.cardId);

        if (_craftedCard != null)
        {
            AccountUtils.AddAccountCard(_account, _craftedCard.id, 1);
            _isCraftSucceeded = true;
        }
        else
        {
            // With no known card id the craft counts as failed, and a card from
            // AccountUtils.CreateCard for this level is shown instead.
            _craftedCard = SelroVan.GameData.CardsDB.Get(AccountUtils.CreateCard(_craftLevel, _account, false));
            _isCraftSucceeded = false;
        }

        unfinishedCardPreview.SetCard(_craftedCard);
		craftedCardPreview.SetCard(_craftedCard);

		Utils.SaveAccount();
		
		CheckEnoughCash();
		
        // ShowCard ran first and is waiting, so the reveal continues from here.
        if (_isWaitingForResponse)
        {
            _isWaitingForResponse = false;
            ProgressDialogUI.Hide();
			ShowCard();
            ShowCraftResult();
        }

	    SingletonCrossScene<AnalyticsHelper>.Instance().OnCardCrafted(
		    _craftLevel,
		    _isEnhancedCraft,
		    _isCraftSucceeded,
		    _craftedCard != null ? _craftedCard.rarity : SelroVan.GameData.CardData.Rarity.Common);
    }

	public void UpdateCash(bool withEffect = false)
    {
		int[] cash = ServerRequest.account.cash;
        // Only cash slot 1 is shown on the label.
        UIUtils.UpdateCashLabel(cashLabel, cash[1], withEffect, 1);
        boostersScreenUI.UpdateBoostersCount();
	}

	protected override void CloseScreen()
	{
		LobbyUI lobbyUI = SingletonOneScene<LobbyUI>.Instance();
		lobbyUI.ActivateScreen(lobbyUI.defaultScreen);
	}
}
