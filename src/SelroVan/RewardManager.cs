/*
 * Turns configured reward items into concrete ones for an account. Every item without a
 * probability is kept, and at most one probabilistic item is picked by weight. Each chosen item is
 * cloned and resolved: cash ranges are drawn and rounded up to a multiple of 5, and cards are
 * replaced by the specific card chosen for the account. QuestEventManager calls the array overload
 * to precalculate challenge rewards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelroVan.GameData;
using SelroVan.Utils;

namespace SelroVan
{
    //! Класс с логикой работы с наградами
    //! 1) Будет вычислять точное кол-в кеша из рандомных диапазонов
    //! 2) Будет ответственен за подсчет случайных наград
    public class RewardManager
    {
        //! Шаг выбора кеша из диапазона для пересчета
        private const int CASH_RANGE_STEP = 5;

        public static List<RewardItemData> ResolveRandomFactors(List<RewardItemData> items, AccountData account)
        {
            // The output lists the fixed rewards first, in input order, followed by at most one
            // random reward.
            var resolvedItems = new List<RewardItemData>(items.Count);

            // Первым шагом обрабатывем фиксированные награды
            resolvedItems.AddRange(ResolveFixedRewards(items, account));

            // Затем вычисляем случайные награды
            resolvedItems.AddRange(ResolveRandomRewards(items, account));

            return resolvedItems;
        }

        public static RewardItemData[] ResolveRandomFactors(RewardItemData[] items, AccountData account)
        {
            // Null or empty input is returned as it is rather than copied.
            if (items == null || items.Length == 0)
                return items;

            return ResolveRandomFactors(items.ToList(), account).ToArray();
        }

        private static List<RewardItemData> ResolveFixedRewards(List<RewardItemData> items, AccountData account)
        {
            var fixedRewards = new List<RewardItemData>(items.Count);
            foreach (var item in items)
            {
                bool isProbabilistic = item.IsHaveProbabity();
                if (isProbabilistic)
                    continue;

                fixedRewards.Add(ResolveReward(item, account));
            }
            return fixedRewards;
        }

        private static List<RewardItemData> ResolveRandomRewards(List<RewardItemData> items, AccountData account)
        {
            var rewards = new List<RewardItemData>(items.Count);

            var probabilisticRewards = new List<RewardItemData>();
            {
                foreach (var item in items)
                {
                    bool isProbabilistic = item.IsHaveProbabity();
                    if (isProbabilistic)
                        probabilisticRewards.Add(item);
                }
            }

            if (probabilisticRewards.Count > 0)
            {
                // Weights are keyed by position in probabilisticRewards, so the returned key
                // indexes that list directly.
                var weights = new Dictionary<int, int>(probabilisticRewards.Count);

                int k = 0;
                foreach (var item in probabilisticRewards)
                {
                    weights.Add(k, item.GetProbabilityWeight());
                    ++k;
                }

                //! Получить случайную с терминацией на елементе с нулевым весом
                int probabilisticIndex = Utils.ProbabilityUtils.GetRandomObjectAccordingProbability(weights, -1);

                if (probabilisticIndex >= 0)
                    rewards.Add(ResolveReward(probabilisticRewards[probabilisticIndex], account));
                else
                    Log.Error("REWARD_MANAGER: Failed to determine random reward from list: " + probabilisticRewards);
            }
            return rewards;
        }

        private static RewardItemData ResolveReward(RewardItemData item, AccountData account)
        {
            var rewardItem = item.Clone();
            if (item.IsCashFromRange())
            {
                // The upper bound is valueMax + 1, so valueMax itself can be drawn if RandomRange
                // excludes its upper bound.
                rewardItem.value = GameUtils.RandomRange(rewardItem.value, rewardItem.valueMax + 1);

                //! Перевести к числу кратному 5
                rewardItem.value = ((rewardItem.value + CASH_RANGE_STEP - 1) / CASH_RANGE_STEP) * CASH_RANGE_STEP;

                rewardItem.valueMax = -2;
            }
            else
            if (item.IsCard())
            {
                // Card items become SpecificCard with the id chosen by GetCard for this account,
                // so a precalculated reward names one card.
                rewardItem.type = RewardType.SpecificCard;
                rewardItem.value = item.GetCard(account);
            }

            if (rewardItem.IsHaveProbabity())
                rewardItem.probabilityWeight = -2;

            return rewardItem;
        }
    }
}
