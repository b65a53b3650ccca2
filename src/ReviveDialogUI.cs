/*
 * Fills and opens the revive dialog: the button shows the revive cost, the rune count comes from
 * the account's cash, and the hint text depends on singleUse. On show it subscribes itself to
 * HardwareButtonController, and Close only hides it.
 */
using UnityEngine;

public class ReviveDialogUI : MonoBehaviour {
    public UILabel runesCountLabel;
    public UILabel reviveOfferLabel;
    public UILabel reviveHintLabel;
    public GameButtonUI leftButton;

    public void Show(bool singleUse) {
        int[] reviveCost = OperationsCalculator.GetReviveCost();
        if (this.leftButton) {
            this.leftButton.SetText(Utils.CashToString(reviveCost), true);
        }
        if (this.runesCountLabel) { 
            this.runesCountLabel.text = OperationsCalculator.GetReviveRunes(ServerRequest.account.cash).ToString();
        }
        if (this.reviveHintLabel) {
            // singleUse picks the campaign hint key; otherwise the challenges key is used.
            LocalizationUtils.SetLabelText(this.reviveHintLabel, singleUse ? "dialog_text_revive_hint_campaign" : "dialog_text_revive_hint_challenges");
        }
        UIUtils.SetActive(base.gameObject, true, false);
        SingletonCrossScene<HardwareButtonController>.Instance().Subscribe(base.gameObject);
    }

    public void Close() {
        UIUtils.SetActive(base.gameObject, false, false);
    }
}
