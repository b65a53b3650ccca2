/*
 * Runs the promo code dialog. OnPromoCodeClick opens and focuses it, and OnPromoCodeSubmitClick
 * checks the typed code locally. SubmitPromoCode closes the dialog and sends the code to the
 * server. OnRedeemPromoCodeResponse then either shows an error or grants the reward. The alternate
 * cancel key is ignored while the dialog is open and restored on submit or cancel.
 */
using System;
using UnityEngine;
using SelroVan.Operations;

public class PromoCodeManager : SingletonOneScene<PromoCodeManager>
{
	[SerializeField]
	private UIInput promoCodeInput;

	[SerializeField]
	private GameObject promoCodeDialog;

	[SerializeField]
	private RewardsScreenUI rewardsScreen;

	public void OnPromoCodeClick()
	{
		UIUtils.SetActive(this.promoCodeDialog, true, false);
		this.promoCodeInput.isSelected = true;
		SingletonCrossScene<HardwareButtonController>.Instance().Subscribe(this.promoCodeDialog);
		SingletonOneScene<KeyboardManager>.Instance().IgnoreAltCancelKey(true);
		SingletonCrossScene<AnalyticsHelper>.Instance().OnGuiClick("PromoCode");
	}

	public void SubmitPromoCode(string promoCode)
	{
		UIUtils.SetActive(this.promoCodeDialog, false, false);
		SingletonOneScene<KeyboardManager>.Instance().IgnoreAltCancelKey(false);
		ProgressDialogUI.ShowProgress("label_status_connecting", true);
		UnityEngine.Debug.Log("PromoCode submitted");
		ServerRequest.RedeemPromoCode(promoCode, new Action<AbstractResponse>(this.OnRedeemPromoCodeResponse));
	}

	public void OnPromoCodeSubmitClick()
	{
		// The code is upper-cased before it is checked and sent, so the case of the input does not
		// matter.
		string promoCode = this.promoCodeInput.label.text.ToUpperInvariant();
		string placeholderKey = this.promoCodeInput.GetComponent<UILocalize>().key;
		// Rejects empty codes, codes shorter than 8 characters, and the localized placeholder text
		// that the label shows when nothing has been typed.
		if (string.IsNullOrEmpty(promoCode) || promoCode.Length < 8 || promoCode.Equals(Localization.Get(placeholderKey)))
		{
			MessageBox.ShowMessage("dialog_text_invalid_promo_code", "button_ok", null, null, null, null, null);
			return;
		}
		this.SubmitPromoCode(promoCode);
		this.promoCodeInput.value = string.Empty;
	}

	public void OnCancelPromoCodeClick()
	{
		UIUtils.SetActive(this.promoCodeDialog, false, false);
		SingletonOneScene<KeyboardManager>.Instance().IgnoreAltCancelKey(false);
	}

	public void OnRedeemPromoCodeResponse(AbstractResponse response)
	{
		// The progress dialog opened by SubmitPromoCode is hidden first, whatever the outcome.
		ProgressDialogUI.Hide();
		RedeemPromoCodeResponse redeemPromoCodeResponse = (RedeemPromoCodeResponse)response;
		if (!redeemPromoCodeResponse.isValid)
		{
			if (redeemPromoCodeResponse.redeemError == RedeemPromoCodeResponse.RedeemError.CodeAlreadyUsed)
			{
				MessageBox.ShowMessage("dialog_text_promo_code_used", "button_ok", null, null, null, null, null);
			}
			else
			{
				MessageBox.ShowMessage("dialog_text_invalid_promo_code", "button_ok", null, null, null, null, null);
			}
			return;
		}
		// The reward is applied to the local account and saved before the rewards screen appears.
		AccountUtils.GrantReward(ServerRequest.account, redeemPromoCodeResponse.reward);
		Utils.SaveAccount();
		SingletonCrossScene<AnalyticsHelper>.Instance().OnCashAndCardsReward(redeemPromoCodeResponse.reward, AccountUtils.CashOperationType.PromoCode);
		this.rewardsScreen.Show(redeemPromoCodeResponse.reward);
	}

	public void CloseRewardsScreen()
	{
		this.rewardsScreen.Close();
	}
}
