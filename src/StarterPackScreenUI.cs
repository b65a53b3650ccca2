/*
 * Presents a time-limited starter offer. OnDataResponse matches the server's suggestion state to a
 * catalog entry and decides whether to open the screen now, and Show fills the countdown timers,
 * reward labels and price in either case. The price area is rebuilt from the store's product
 * details, initializing billing first if it is not yet available. Buying hands the purchase to
 * CreditsUtil with Hide as the completion callback, which returns the lobby to its default screen.
 */
using UnityEngine;
using SelroVan.GameData;

public class StarterPackScreenUI : SwitchableScreen 
{
	public UITimer Timer;
	public UITimer LobbyTimer;

	public UILabel BoostersLabel;
	public UILabel CreditsLabel;
	public UILabel RunesLabel;

	public UILabel SaleLabel;
	public UILabel ActualPriceLabel;
	public UILabel OriginalPriceLabel;

	public MainLobbyScreen mainLobbyScreen;

	protected SuggestionState _suggestionState = null;
	protected Suggestion _suggestion = null;
	
	protected	override	void	Prepare()
	{
		base.Prepare();
		windowFrame.SetLeftButtonListener(gameObject, BACK_FUNCTION_NAME);
		
		windowFrame.AttachToCorner(FrameInterfaceUI.PosType.RightTop, Timer.transform.parent.gameObject);
	}
	
	protected override void OnActivated()
	{
		base.OnActivated();
		updatePurchaseButton();
	}

	protected override void OnDeactivated()
	{
		base.OnDeactivated();
	}

	public void OnBuyButtonClick()
	{
		CreditsUtil.PurchaseCredits(_suggestion.GetProduct(), Hide);
	}

	/// <summary>
	/// Show runs even when the screen is not opened, so the lobby timer and labels are filled; the
	/// result is true only when the screen was opened.
	/// </summary>
	public bool OnDataResponse(SuggestionState suggestion, bool canShowNow)
	{
		_suggestionState = suggestion;
		_suggestion = SuggestionsDB.TryGetByStrId(_suggestionState.strId);
		if (_suggestion == null)
		{
			Debug.LogWarning(string.Format("Can't find suggestion by strId = {0}", _suggestionState.strId));
			return false;
		}

		bool showScreen = canShowNow && suggestion.canShowImmediately && SingletonCrossScene<FullScreenOffersHelper>.Instance().CanShowFullScreenOffer();
		bool shown = Show(showScreen);
		return showScreen && shown;
	}

	public virtual bool Show(bool showScreen)
	{
		if (showScreen)
		{
			SingletonOneScene<LobbyUI>.Instance().StartCoroutine(SingletonOneScene<LobbyUI>.Instance().ActivateScreenCoroutine(this));
			SingletonCrossScene<FullScreenOffersHelper>.Instance().OnFullScreenOfferShown();
		}


		// CurrentTime is divided by 1000 to match expirationTimeSec, which is in seconds.
		long curTimeSec = GameUtils.CurrentTime() / 1000;
		if (Timer != null)
		{
			Timer.Show(curTimeSec, _suggestionState.expirationTimeSec);
		}
		if (LobbyTimer != null)
		{
			LobbyTimer.Show(curTimeSec, _suggestionState.expirationTimeSec);
		}

		// Each reward fills the label for its type; types without a matching label are skipped.
		foreach (RewardItemData item in SuggestionsDB.TryGetRewards(_suggestion))
		{
			if (item.type == RewardType.Boosters && BoostersLabel != null)
			{
				BoostersLabel.text = item.value.ToString();
			}
			else if (item.type == RewardType.Credits && CreditsLabel != null)
			{
				CreditsLabel.text = item.value.ToString();
			}
			else if (item.type == RewardType.CraftRunes && RunesLabel != null)
			{
				RunesLabel.text = item.value.ToString();
			}
		}
		updatePurchaseButton();
		return true;
	}

	public void Hide()
	{
		if (LobbyTimer != null)
		{
			LobbyTimer.gameObject.SetActive(false);
		}

		// Switches back only while this screen is still current, so finishing a purchase does not
		// pull the player away from another screen.
		if (SingletonOneScene<LobbyUI>.Instance().GetCurrentScreenName() == name)
		{
			SingletonOneScene<LobbyUI>.Instance().ActivateScreen(SingletonOneScene<LobbyUI>.Instance().defaultScreen);
		}
	}

	protected void updatePurchaseButton()
	{
		// The sale badge and the struck-through price start hidden and are shown again only when a
		// discount applies.
		if (SaleLabel != null)
		{
			SaleLabel.gameObject.transform.parent.gameObject.SetActive(false);
		}
		if (OriginalPriceLabel != null)
		{
			OriginalPriceLabel.gameObject.SetActive(false);
		}

		if (_suggestion.discount > 0 && SaleLabel != null)
		{
			SaleLabel.gameObject.transform.parent.gameObject.SetActive(true);
			SaleLabel.text = "-" + _suggestion.discount + "%";
		}

		if (!InAppsManager.IsBillingAvailable())
		{
			// Only a null callback argument re-runs this method to fill in the price.
			InAppsManager.Init(s =>
			{
				// the price shows once the store answers; an error (no store) would only fail again, every frame
				if (s == null)
				{
					updatePurchaseButton();
				}
			});
		}
		else
		{
			var details = InAppsManager.GetProductDetails(_suggestion.GetProduct());
			if (details == null)
			{
				Debug.LogWarning(string.Format("Can't find details for in-app {0}", _suggestion.GetProduct()));
				return;
			}

			if (_suggestion.discount > 0 && OriginalPriceLabel != null)
			{
				OriginalPriceLabel.gameObject.SetActive(true);
				// The [s] tags strike through the undiscounted price, which ShopScreenItem derives
				// from the store price and the discount.
				OriginalPriceLabel.text = "[s]" + ShopScreenItem.GetOriginalPrice(details.Price, _suggestion.discount) + "[/s]";
			}
			if (ActualPriceLabel != null)
			{
				string price = details.Price;
				// The ruble sign in the store's price text is replaced by the currency code before
				// display.
				price = price.Replace("₽", details.CurrencyCode);
				ActualPriceLabel.text = price;
			}
		}
	}
}
