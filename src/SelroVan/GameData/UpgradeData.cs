using System.Linq;

namespace SelroVan.GameData
{
    /// <summary>
    /// Row of the "upgrades" table. Each upgrade slot of a target holds two upgrades to choose from;
    /// value is the card id (AddCards, with value2 cards) or the buff id (AddBuff,
    /// AddHeroBuffOnMates); visualBonus is a UnitAccessories.Type, or -1 for none.
    /// </summary>
    public partial class UpgradeData : AbstractData
    {
        /// <summary>The hero armours come first, in the order of the armour types.</summary>
        public enum TargetType { HeroPowerArmor, HeroTerminator, HeroScout, HeroGenetic }

        public enum BonusTypes { AddCards, AddBuff, AddHeroBuffOnMates }

        [Data(code = 1, name = "target_type")] public TargetType targetType;
        [Data(code = 2, name = "slot_index")] public int slotIndex;
        [Data(code = 3, name = "bonus_type")] public BonusTypes bonusType;
        [Data(code = 4, name = "value")] public int value;
        [Data(code = 5, name = "value2", isOptional = true)] public int value2;
        [Data(code = 6, name = "visual_bonus", isOptional = true)] public int visualBonus = -1;
        [Data(code = 7, name = "image_name")] public string imageName;
    }

    public class UpgradesDB : AbstractDB<UpgradesDB, UpgradeData>
    {
        public override string GetTableName()
        {
            return "upgrades";
        }

        /// <summary>
        /// The first upgrade of the target in the slot that opens at the given level, or null.
        /// </summary>
        public static UpgradeData Get(UpgradeData.TargetType targetType, int level)
        {
            return Iterator().FirstOrDefault(u => u.targetType == targetType && UpgradeSlotsDB.Get(u) != null && UpgradeSlotsDB.Get(u).level == level);
        }

        /// <summary>
        /// The other upgrade of the same slot, or 0 when the slot holds only this one.
        /// </summary>
        public static int GetPairedUpgrade(int upgradeId)
        {
            UpgradeData upgrade = Get(upgradeId);
            UpgradeData paired = Iterator().FirstOrDefault(u => u.id != upgradeId && u.targetType == upgrade.targetType && u.slotIndex == upgrade.slotIndex);
            return paired != null ? paired.id : 0;
        }
    }

    /// <summary>
    /// Row of the "upgrade_slots" table: the hero or mate level a slot opens at.
    /// </summary>
    public class UpgradeSlotData : AbstractData
    {
        [Data(code = 1, name = "target_type")] public UpgradeData.TargetType targetType;
        [Data(code = 2, name = "slot_index")] public int slotIndex;
        [Data(code = 3, name = "level")] public int level;
    }

    public class UpgradeSlotsDB : AbstractDB<UpgradeSlotsDB, UpgradeSlotData>
    {
        public override string GetTableName()
        {
            return "upgrade_slots";
        }

        /// <summary>
        /// The slot the upgrade sits in, or null.
        /// </summary>
        public static UpgradeSlotData Get(UpgradeData upgrade)
        {
            return Iterator().FirstOrDefault(s => s.targetType == upgrade.targetType && s.slotIndex == upgrade.slotIndex);
        }
    }
}
