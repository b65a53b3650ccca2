/*
 * Holds per-mille chances for five craft rarities plus a fail chance, one record per craft level.
 * The record turns them into either a plain array or a running-total array. Building the
 * running-total array checks that the five rarities add up to 1000.
 */
using System;

namespace SelroVan.GameData
{
    public class CraftChanceData : AbstractData
    {
        /// <summary>
        /// Chances are in thousandths; only the five rarity fields count toward this total, and
        /// failChance is left out.
        /// </summary>
        public const int MAX_CHANCE = 1000;

        [DataAttribute(code = 1, name = "rarity0_chance")]
        public int rarity0;

        [DataAttribute(code = 2, name = "rarity1_chance")]
        public int rarity1;

        [DataAttribute(code = 3, name = "rarity2_chance")]
        public int rarity2;

        [DataAttribute(code = 4, name = "rarity3_chance")]
        public int rarity3;

        [DataAttribute(code = 5, name = "rarity4_chance")]
        public int rarity4;

        [DataAttribute(code = 6, name = "fail_chance")]
        public int failChance;

        private int[] _simpleArray;
        private int[] _calculatedArray;

        /// <summary>
        /// Built on first call and cached. Later field changes are not seen, and every caller
        /// shares the same array instance.
        /// </summary>
        public int[] ToSimpleArray()
        {
            if (_simpleArray == null)
            {
                _simpleArray = new[] {rarity0, rarity1, rarity2, rarity3, rarity4};
            }
            return _simpleArray;
        }

        /// <summary>
        /// Builds running totals over rarity0..rarity3 only, so rarity4 is the remainder up to
        /// 1000. For example, 500, 300, 150, 40 with rarity4 10 gives {500, 800, 950, 990}, and 990
        /// + 10 = 1000 passes.
        /// </summary>
        public int[] ToCalculatedArray()
        {
            if (_calculatedArray == null)
            {
                _calculatedArray = new[] {rarity0, rarity1, rarity2, rarity3};
                for (int i = 1; i < _calculatedArray.Length; i++)
                    _calculatedArray[i] += _calculatedArray[i - 1];
                if (_calculatedArray[_calculatedArray.Length - 1] + rarity4 != MAX_CHANCE)
                    throw new Exception("Craft chances summ is not 100%, id=" + id);
            }
            return _calculatedArray;
        }
    }

    public class CraftChancesDB : AbstractDB<CraftChancesDB, CraftChanceData>
    {
        public override int GetVersion()
        {
            return 1;
        }

        public override string GetTableName()
        {
            return "craft_chances";
        }

        /// <summary>
        /// The craft level's integer value serves as the record id.
        /// </summary>
        public static CraftChanceData Get(AccountUtils.CraftLevel craftLevel)
        {
            return Get((int) craftLevel);
        }
    }
}
