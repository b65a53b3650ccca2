/*
 * Runs the armor unlock flow: a confirmation dialog with the price, a cash check, then the unlock
 * itself. PerformUnlock changes and saves the account locally before telling the server. The
 * caller's callback runs either after the lock animation or at once when no lock object is given.
 */
using System;
using UnityEngine;
using SelroVan.GameData;

public static class UnlockArmorUtil
{
    /// <summary>
    /// Asks the player to confirm the unlock at its price; the confirmation unlocks it (OnUnlockConfirm).
    /// </summary>
    public static void Open(Action<AccountData.ArmorType> unlockCallback, AccountData.ArmorType armorType, GameObject armorLock)
    {
        string price = Utils.CashToString(OperationsCalculator.GetArmorUnlockPrice(armorType));
        MessageBox.ShowMessage(false, LocalizationUtils.LocalizeText("dialog_text_unlock_armor"), null, null,
                               price, () => OnUnlockConfirm(unlockCallback, armorType, armorLock),
                               "button_cancel");
    }

    private static void OnUnlockConfirm(Action<AccountData.ArmorType> unlockCallback, AccountData.ArmorType armorType, GameObject armorLock)
    {
        // The price is computed again at confirm time, and PerformUnlock is passed as the callback
        // of CheckEnoughCash.
        CreditsUtil.CheckEnoughCash(OperationsCalculator.GetArmorUnlockPrice(armorType), () =>
        {
            PerformUnlock(unlockCallback, armorType, armorLock);
        });
    }

    public static void PerformUnlock(Action<AccountData.ArmorType> unlockCallback, AccountData.ArmorType armorType, GameObject armorLock)
    {
        AccountUtils.UnlockArmor(ServerRequest.account, armorType);
        Utils.SaveAccount();

        if (armorLock != null)
        {
            ArmorLockUI alock = armorLock.GetComponent<ArmorLockUI>();
            // The lock object must carry ArmorLockUI. When a callback is given, it is attached to
            // the animation's end, so the caller learns of the unlock only after the animation.
            if (unlockCallback != null)
            {
                alock.animEndCallback = () => unlockCallback(armorType);
            }
            alock.LaunchAnimation();
        }
        else if (unlockCallback != null)
        {
            unlockCallback(armorType);
        }
        

        ServerRequest.UnlockArmor(armorType);

        SingletonCrossScene<AnalyticsHelper>.Instance().OnUnlockArmor(armorType);
    }
}
