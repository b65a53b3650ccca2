/*
 * Drives the shop screen. On each activation it labels the cash-conversion buttons with pack size
 * and cost, and a click buys the pack that matches the button's position. It also runs the
 * promo-code flow: a code is checked locally, then sent to the server while a progress dialog
 * shows. A valid response grants and saves the reward before the rewards screen opens.
 * _isPromoRewardsShown makes the next back press close that rewards screen; otherwise back closes
 * the promo dialog, then the screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SelroVan.GameData;
using SelroVan.Operations;

public class ShopScreenUI : SwitchableScreen
{
	public GameButtonUI shopButtonInLobby;
	public GameObject billingInitializingPanel;

	public UILabel billingNotAvailableLabel;

	public GameObject creditsTable;

	public GameObject[] conversionButtons;

	public GameObject promoCodePanel;
	public UIInput promoCodeInput;
	public GameObject promoCodeDialog;

	public RewardsScreenUI rewardsScreen;
	bool _isPromoRewardsShown = false;

	public ShopSaleLeftTime saleLeftTime;

	protected override void Prepare()
	{
		windowFrame.SetLeftButtonListener(gameObject, BACK_FUNCTION_NAME);
		windowFrame.AttachToCorner(UIWindowFrame.LocationCorner.TopRight, promoCodePanel);
	}

	protected override void OnActivated()
	{
		for (int i = 0; i < conversionButtons.Length; i++)
		{
			ShopScreenItem item = conversionButtons[i].GetComponent<ShopScreenItem>();
			// The order of conversionButtons must match the CashConversionPack order, since the
			// array index is cast straight to the pack.
			ConvertCashRequest.CashConversionPack pack = (ConvertCashRequest.CashConversionPack)i;
			LocalizationUtils.LocalizeLabelText(item.nameLabel, OperationsCalculator.GetCashConversionPackSize(pack));
			item.priceLabel.text = Utils.CashToString(OperationsCalculator.GetCashConversionPackCost(pack));
		}
	}

	public void OnConversionPackClick(GameObject button)
	{
		// Same mapping as in OnActivated, in reverse: the button's position in the array picks the
		// pack.
		ConvertCashRequest.CashConversionPack pack = (ConvertCashRequest.CashConversionPack)Array.IndexOf(conversionButtons, button);

		CreditsUtil.PurchaseCash(pack);
	}

	public void OnPromoCodeClick()
	{
		UIUtils.SetActive(promoCodeDialog, true);
		promoCodeInput.isSelected = true;
		SingletonCrossScene<HardwareButtonController>.Instance().Subscribe(promoCodeDialog);
		SingletonCrossScene<AnalyticsHelper>.Instance().OnGuiClick("PromoCode");
	}

	public void OnRewardedVideoAvailable(bool available = true)
	{
	}

	public void OnCancelPromoCodeClick()
	{
		UIUtils.SetActive(promoCodeDialog, false);
	}

	public void OnPromoCodeSubmitClick()
	{
		// Upper-casing makes the entered code case-insensitive on the client side.
		string code = promoCodeInput.label.text.ToUpperInvariant();
		string defaultText = promoCodeInput.GetComponent<UILocalize>().key;
		// Rejects empty input, codes shorter than 8 characters, and a label still showing the
		// localized placeholder text.
		if (string.IsNullOrEmpty(code) || code.Length < 8 || code.Equals(Localization.Get(defaultText)))
		{
			MessageBox.ShowMessage("dialog_text_invalid_promo_code");
			return;
		}
		
		UIUtils.SetActive(promoCodeDialog, false);
		
		ProgressDialogUI.ShowProgress("label_status_connecting", true);
		
		Debug.Log("PromoCode=" + code);
		ServerRequest.RedeemPromoCode(code, OnRedeemPromoCodeResponse);
		// The input is cleared right after sending; the result arrives later in
		// OnRedeemPromoCodeResponse.
		promoCodeInput.value = string.Empty;
	}

	public void OnRedeemPromoCodeResponse(AbstractResponse response)
	{
		// The progress dialog is hidden on every response, valid or not.
		ProgressDialogUI.Hide();
		RedeemPromoCodeResponse r = (RedeemPromoCodeResponse)response;
		if (!r.isValid)
		{
			// Only an already-used code gets its own message; every other failure shows the
			// generic invalid-code message.
			if (r.redeemError == RedeemPromoCodeResponse.RedeemError.CodeAlreadyUsed)
			{
				MessageBox.ShowMessage("dialog_text_promo_code_used");
			} else
			{
				MessageBox.ShowMessage("dialog_text_invalid_promo_code");
			}
			return;
		}
		
		// The reward is applied to the local account and saved before it is shown.
		AccountUtils.GrantReward(ServerRequest.account, r.reward);
		Utils.SaveAccount();
		SingletonCrossScene<AnalyticsHelper>.Instance().OnCashAndCardsReward(r.reward, AccountUtils.CashOperationType.PromoCode);
		rewardsScreen.Show(r.reward);
		// Makes the next back press close the rewards screen and not the shop.
		_isPromoRewardsShown = true;

		Debug.Log("promo");
	}

	public override void OnBackClick()
	{
		if (_isPromoRewardsShown)
		{
			_isPromoRewardsShown = false;
			rewardsScreen.Close();
		} else
		{
			if (promoCodeDialog.activeSelf)
			{
				UIUtils.SetActive(promoCodeDialog, false);
			}
			base.OnBackClick();
		}
	}

	public void OnUpdateDiscountsResponse()
	{
	}

	public void ShowAlertInLobby(bool show = true)
	{
		if (shopButtonInLobby)
		{
			shopButtonInLobby.SetMarkerVisible(show);
		}
	}

	public void OnUpdateSuggestionState(List<SuggestionState> suggestionStates)
	{
	}

	public void OnSpecialOfferScreenClick(GameObject gameObject)
	{
	}

	class TimerMemo
	{
		public long startTime;
		public int timeLeft;
	}

	void Update()
	{

	}

	public void OnReceiveShowedSuggestionResponse(AbstractResponse response)
	{
		Debug.Log("Suggestion showed: server response recieved.");
	}
}
