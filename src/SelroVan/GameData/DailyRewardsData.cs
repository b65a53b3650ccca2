/*
 * Defines a daily reward record: amounts of five currencies, the days required, days until expiry
 * and a chance multiplier. DailyRewardsDB serves it from the daily_rewards table at VERSION 1. The
 * record can pack its amounts into a cash array built by OperationsCalculator.
 */
namespace SelroVan.GameData
{
    public class DailyRewardData : AbstractData
    {
        [DataAttribute(code = 1, name = "credits")]
        public int credits;

        [DataAttribute(code = 2, name = "parts")]
        public int parts;

        [DataAttribute(code = 3, name = "revive_runes")]
        public int reviveRunes;

        [DataAttribute(code = 4, name = "craft_runes")]
        public int craftRunes;

        [DataAttribute(code = 5, name = "boosters")]
        public int boosters;

        [DataAttribute(code = 6, name = "required_days")]
        public int requiredDays;

        [DataAttribute(code = 7, name = "expiration_days")]
        public int expirationDays;

        [DataAttribute(code = 8, name = "chance_multiplier")]
        public int chanceMultiplier;

        /// <summary>
        /// Filled on the first ToCashArray call and reused after that.
        /// </summary>
        private int[] _cashArray;

        public int[] ToCashArray()
        {
            if (_cashArray == null)
            {
                // Amounts go in this fixed order: credits, parts, revive runes, craft runes,
                // boosters.
                _cashArray = OperationsCalculator.CreateCashArray(credits, parts, reviveRunes, craftRunes, boosters);
            }
            return _cashArray;
        }
    }

    public class DailyRewardsDB : AbstractDB<DailyRewardsDB, DailyRewardData>
    {
        public const byte VERSION = 1;

        public override int GetVersion()
        {
            return VERSION;
        }

        public override string GetTableName()
        {
            return "daily_rewards";
        }

        /// <summary>
        /// Empty override: clearing this database runs no extra cleanup step.
        /// </summary>
        protected override void OnClear() {}
    }
}
