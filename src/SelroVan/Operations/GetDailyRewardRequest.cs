/*
 * Picks a daily reward locally by weighted random among the rewards the account's daysInGame
 * allows, and returns its id.
 */
using System;
using System.Collections.Generic;
using SelroVan.GameData;
using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class GetDailyRewardRequest : AbstractOperation
  {
    public GetDailyRewardRequest() : base(OperationCodes.GetDailyReward)
    {
    }

    protected override void ExecuteImpl()
    {
      List<DailyRewardData> availableRewards = new List<DailyRewardData>();
      int totalChance = 0;

      foreach (DailyRewardData reward in DailyRewardsDB.Iterator())
      {
        // Example: with daysInGame 5, a reward with requiredDays 3 and expirationDays 5 is
        // skipped, since 5 <= 5. An expirationDays of 0 means it never expires.
        if (reward.requiredDays > account.daysInGame || (reward.expirationDays > 0 && reward.expirationDays <= account.daysInGame))
        {
          continue;
        }

        availableRewards.Add(reward);
        totalChance += reward.chanceMultiplier;
      }

      if (availableRewards.Count == 0)
      {
        throw new Exception("No available daily rewards for account " + account.id + ", name=" + account.name);
      }

      // Example: A has weight 1 and B has weight 3, so the total is 4. A roll of 2 passes A, where
      // the counter is 1, and stops at B, where it is 4. If no break happens, the last reward
      // stays chosen.
      int random = GameUtils.Random(totalChance);
      int chanceCounter = 0;
      DailyRewardData rewardData = null;
      foreach (DailyRewardData reward in availableRewards)
      {
        rewardData = reward;
        chanceCounter += reward.chanceMultiplier;
        if (random < chanceCounter)
        {
          break;
        }
      }

      response = new GetDailyRewardResponse()
      {
        rewardId = rewardData.id
      };
    }
  }
}
