/*
 * Shows a reward popup. SetupRewards pushes the same reward list into every RewardUI slot and
 * re-lays out the grid, and Proceed clears those slots before closing the popup.
 */
using System.Collections.Generic;
using SelroVan.GameData;

public class PopupRewardMessageUI : PopupMessageUI {
    public UIGridCentered rewardsContainer;
    public VictoryChallengeUI.RewardUI[] rewardsUI;
    public void SetupRewards(RewardItemData[] rewards, bool isReusable = false, List<RewardItemData> precalculatedRewards = null) {
        foreach (VictoryChallengeUI.RewardUI rewardUI in this.rewardsUI) {
            // isReusable is passed as both the second and the third argument.
            rewardUI.SetRewards(rewards, isReusable, isReusable, precalculatedRewards);
        }
        this.rewardsContainer.Reposition();
        this.rewardsContainer.repositionNow = true;
    }

    public void Proceed() {
        foreach (VictoryChallengeUI.RewardUI rewardUI in this.rewardsUI) {
            rewardUI.ClearCardUI();
        }
        this.Close();
    }

}
