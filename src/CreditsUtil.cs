/*
 * Static helpers for spending the player's multi-currency cash arrays, converting cash into packs
 * and running store purchases. A conversion goes PurchaseCash (confirm dialog), then PurchasePack
 * (cash check through CheckEnoughCash), then PurchasePackConfirmed (local charge, save, server
 * request). A store purchase goes from PurchaseCredits, or from the public
 * OnPaymentResult(Purchase), to the private OnPaymentResult, which sends the receipt to the
 * server. PurchaseSuccessfull grants the pack and calls PurchaseProcessEnded.
 * _isPurchaseProcessing and the queue, changed under a lock on the queue, keep one purchase in
 * handling at a time; purchases reported meanwhile wait and are drained one by one.
 */
using System;
using System.Collections.Generic;
using OnePF;
using WarhammerCommon.Constants;
using SelroVan;
using SelroVan.GameData;
using SelroVan.Operations;

static public class CreditsUtil
{
	/// <summary>
	/// Starts true, so purchases reported before InappsInitialized calls PurchaseProcessEnded are
	/// queued rather than handled.
	/// </summary>
	static bool _isPurchaseProcessing = true;
	/// <summary>
	/// Store purchases that arrived while another purchase was being handled; its instance is also
	/// the lock object.
	/// </summary>
	static Queue<Purchase> _successfullPurchases = new Queue<Purchase>();

	static public bool HasEnoughCash(int[] price)
	{
		return ServerRequest.account.HasEnoughCash(price);
	}

	static public void CheckEnoughCash(int[] price, Action callback)
	{
		if (ServerRequest.account.HasEnoughCash(price))
		{
			callback();
			return;
		}

		// Only the first currency the player is short of is reported, and a message is shown only
		// for slots 0 and 1 (the cash conversion packs cost slot 1); in other cases the callback is not run.
		for (int i = 0; i < 5; ++i)
		{
			// Reads five slots, so price must have at least five entries.
			if (price[i] > 0 && ServerRequest.account.cash[i] < price[i])
			{
                ShowInsufficientCredits(i, price[i] - ServerRequest.account.cash[i], callback);
				break;
			}
		}
	}

    static private void ShowInsufficientCredits(int cashIndex, int cashAmmount, Action callback)
    {
        // Shows the shortfall, e.g. a price of 50 in slot 1 with 30 owned gives 20; the callback
        // is never run here.
        if (cashIndex <= 1)
        {
            string cashLeft = Utils.CashToString(cashAmmount, cashIndex);
            string messageText = LocalizationUtils.LocalizeText("dialog_text_insufficient_founds", cashLeft);
            MessageBox.ShowMessage(
                messageText,
                "button_ok");
        }
    }

	static public void PurchaseCash(ConvertCashRequest.CashConversionPack pack)
	{
		PurchaseCash(pack, null);
	}

    static public void PurchaseCash(ConvertCashRequest.CashConversionPack pack, Action callback)
	{
		int packSize = OperationsCalculator.GetCashConversionPackSize(pack);
		string price = Utils.CashToString(OperationsCalculator.GetCashConversionPackCost(pack));
		string packSizeText = LocalizationUtils.LocalizeText(GetCountTextId(pack), packSize);

		string confirmMsg = LocalizationUtils.LocalizeText("dialog_text_confirm_convert_cash", packSizeText, price);
        // The formatted price is the confirm button's label; confirming runs PurchasePack, which
        // checks cash again before charging.
        MessageBox.ShowMessage(false, confirmMsg, null, null,
		                       price, () => PurchasePack(pack, callback),
		                       "button_cancel");

	}

    static public void ShowCashReceivedMessage(int[] cash, string message, string okMessage = null)
    {
        if (okMessage != null)
        {
            okMessage = LocalizationUtils.LocalizeText(okMessage);
        }

        string fullText = LocalizationUtils.LocalizeText(message) + " " + Utils.CashToString(cash);
        MessageBox.ShowMessage(
            false,
            fullText, 
            okMessage,
            () => ServerRequest.account.AddCash(cash));
    }

	private static string GetCountTextId(ConvertCashRequest.CashConversionPack pack)
	{
		if (pack == ConvertCashRequest.CashConversionPack.BoosterPack1)
		{
			return "booster_pack_one";
		}
		// Depends on the enum order: booster packs come before CraftRunesPack1, craft rune packs
		// before ReviveRunesPack1, and revive rune packs after it; each first pack gets the
		// singular text.
		if (pack < ConvertCashRequest.CashConversionPack.CraftRunesPack1)
		{
			return "booster_pack_count";
		}
		if (pack == ConvertCashRequest.CashConversionPack.CraftRunesPack1)
		{
			return "craft_rune_one_pack_name";
		}
		if (pack < ConvertCashRequest.CashConversionPack.ReviveRunesPack1)
		{
			return "craft_runes_pack_name";
		}
		if (pack == ConvertCashRequest.CashConversionPack.ReviveRunesPack1)
		{
			return "revive_rune_one_pack_name";
		}
		return "revive_runes_pack_name";
	}

    static private void PurchasePack(ConvertCashRequest.CashConversionPack pack, Action callback)
	{
		CheckEnoughCash(OperationsCalculator.GetCashConversionPack(pack), () => PurchasePackConfirmed(pack, callback));
	}

    private static void PurchasePackConfirmed(ConvertCashRequest.CashConversionPack pack, Action callback)
	{
		// The charge and save happen locally before the server conversion request is sent.
		ServerRequest.account.ChargeCash(OperationsCalculator.GetCashConversionPack(pack), AccountUtils.CashOperationType.ConvertCash);
		Utils.SaveAccount();

        ServerRequest.ConvertCash(pack);

	    if (callback != null)
	    {
	        callback();
	    }
	    SingletonCrossScene<AnalyticsHelper>.Instance().OnPurchaseCashConversionPack(pack);
	}

	private static InappData.Product FindCreditsPack(int creditsRequired, out string priceText)
	{
		InappData.Product result = InappData.Product.CashPack1;

		// Takes the first product, in enum order, whose pack gives at least the required credits;
		// if none does, CashPack1 stays the answer.
		foreach (InappData.Product product in Enum.GetValues(typeof(InappData.Product)))
		{
			if (OperationsCalculator.GetCredits(OperationsCalculator.GetCashPack(product)) < creditsRequired)
			{
				continue;
			}

			result = product;
			break;
		}

		OnePF.SkuDetails productDetails = InAppsManager.GetProductDetails(result);
		priceText = productDetails.Price;

		return result;
	}
	
	static private InappData.Product FindCreditsPack(Purchase purchase)
	{
		foreach (InappData inappData in InappsDB.Iterator())
		{
			// A purchase's Sku matches either the store product id or the product enum's name.
			if (inappData.productId == purchase.Sku || inappData.product.ToString() == purchase.Sku)
			{
				return (InappData.Product)(inappData.id);
			}
		}
		
		throw new Exception("Cash pack not found for purchase: " + purchase);
	}

	static public void PurchaseCredits(InappData.Product pack)
	{
		PurchaseCredits(pack, null);
	}
	
	static public void PurchaseCredits(InappData.Product pack, Action callback)
	{
		ProgressDialogUI.ShowProgress("dialog_text_processing_inapp", true);

        InappData.Product packToPurchase = pack;

		// Marks a purchase in progress so store results reported during it are queued by
		// OnPaymentResult(Purchase).
		lock (_successfullPurchases)
		{
			_isPurchaseProcessing = true;
		}

        InAppsManager.PurchaseProduct(packToPurchase, (isSuccess, purchase, error) => OnPaymentResult(pack, isSuccess, purchase, error, callback));
	}

	static public void OnPaymentResult(Purchase purchase)
	{
		lock (_successfullPurchases)
		{
			// Another purchase is being handled; this one waits until PurchaseProcessEnded takes
			// it from the queue.
			if (_isPurchaseProcessing)
			{
				_successfullPurchases.Enqueue(purchase);
				return;
			}

			_isPurchaseProcessing = true;

			HandlePurchase(purchase);
		}
	}

	static private void HandlePurchase(Purchase purchase)
	{
		InappData.Product pack = FindCreditsPack(purchase);
		ProgressDialogUI.ShowProgress("dialog_text_processing_inapp", true);
		// A purchase reported by the store counts as paid, so it goes straight to the server with
		// no callback.
		OnPaymentResult(pack, true, purchase, null, null);
	}

	static private void OnPaymentResult(InappData.Product pack, bool isSuccess, Purchase purchase, string error, Action callback)
	{
		if (isSuccess)
		{
		    Action<AbstractResponse> onPurchaseSucceed = response => PurchaseSuccessfull(response, 
			                                                                             pack, 
			                                                                             callback, 
			                                                                             purchase);
			
			SingletonCrossScene<AnalyticsHelper>.Instance().OnProductPurchaseRequest(purchase.Receipt, purchase.Signature);
			ServerRequest.PurchaseCash(pack, purchase.Receipt, purchase.Signature, onPurchaseSucceed);
		}
		else
		{
			ProgressDialogUI.Hide();
            // Errors containing "User canceled" or " 6:Error" get no dialog; other errors show a
            // dialog whose OK button runs PurchaseProcessEnded.
            if (!error.Contains("User canceled") && !error.Contains(" 6:Error"))
			{
                string messageText = LocalizationUtils.LocalizeText("dialog_text_failed_inapp", error);
                MessageBox.ShowMessage(
                    messageText,
                    "button_ok", 
                    PurchaseProcessEnded);
                MessageBox.SetAlertIconVisible(true);
			}
		}
	}

	static private void PurchaseSuccessfull(AbstractResponse response, InappData.Product pack, Action callback, Purchase purchase)
	{
		// Reported to the store before the server's answer is checked, so the same purchase is not
		// handled again.
		InAppsManager.PurchaseProcessed(purchase);
		// When the server says the receipt was already processed, the cash, cards, callback and
		// analytics are skipped, so the pack is not granted twice.
		if (!((PaidOperationResponse)response).alreadyProcessed)
		{	
			TryToAddCash(pack);
            TryToAddCards(pack);
			Utils.SaveAccount();
			if (callback != null)
			{
				callback();
			}

            SingletonCrossScene<AnalyticsHelper>.Instance().OnProductPurchased(pack);
		}
		
		// Runs in both cases, so the next queued purchase is handled or the progress dialog is
		// hidden.
		PurchaseProcessEnded();
	}

    private static void TryToAddCash(InappData.Product pack)
    {
        int[] creditsToAdd = OperationsCalculator.GetCashPack(pack);
        ServerRequest.account.AddCash(creditsToAdd);
    }

    private static void TryToAddCards(InappData.Product pack)
    {
        InappData data = InappsDB.Get(pack);
        foreach (RewardItemData rewardData in RewardsDB.TryGetRewards(data.rewardId))
        {
            // Only rewards of type SpecificCard whose card exists are granted, one copy each.
            if (rewardData.type != RewardType.SpecificCard)
                continue;

            CardData card = CardsDB.Get(rewardData.value);
            if (card == null)
                continue;

            AccountUtils.AddAccountCard(ServerRequest.account, rewardData.value, 1);
        }
    }

    public static void InappsInitialized()
    {
        PurchaseProcessEnded();
    }

    private static void PurchaseProcessEnded()
	{   
		// Read before the lock so the progress dialog is hidden only when a purchase was marked in
		// progress.
		bool needHideProgress = _isPurchaseProcessing;

		lock (_successfullPurchases)
		{
			// A queued purchase is handled next; the flag stays set and the dialog stays up until
			// the queue is empty.
			if (_successfullPurchases.Count > 0)
			{
				HandlePurchase(_successfullPurchases.Dequeue());
				return;
			}

			_isPurchaseProcessing = false;
		}

		if (needHideProgress)
		{
			ProgressDialogUI.Hide();
		}
	}
}
