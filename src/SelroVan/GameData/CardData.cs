/*
 * Describes a card's data row and reads meaning from it. The fields map the table's columns by
 * code and name. The helpers classify the card by type, action and selection, and read numbered
 * values from actionParameters, with 0 for a missing index. They also build a WeaponData on first
 * request for weapon cards and walk the greaterCardId chain through CardsDB to relate levels.
 * CardsDB ties the rows to the cards table.
 */
namespace SelroVan.GameData
{
    /// <summary>
    /// Row of the "cards" table. A card is played from the hand (Use), put into an equipment slot
    /// (Equip; with an action it can then be used from the slot) or spent for its move points (Move).
    /// actionParameters are read by the action of actionType (see SelroVan.Actions); a card with
    /// weapon_attacks above 0 is a weapon. Levels chain through greaterCardId, the next level's card.
    /// </summary>
    public partial class CardData : AbstractData
    {
        public enum CardType { Use, Equip, Move }

        public enum Rarity { Common, UnCommon, Rare, Epic, Legendary }

        public enum ActionType
        {
            None, Damage, Effort, Jump, Heal, ModifyParam, DropCardsFromHand, DrawCards, DestroyEquipment,
            StatusUnitStartTurn, StatusUnitUseCard, SpawnUnit, ChanceDamage, ChangeRage, AddActionPoints, Defence,
            AddHealthForEffort, EffortForDefence, DecreaseDefenceReceiveHealth, AddDefenceIfLessCards,
            AddDefenceIfMoreCards, AddDefenceIfLessHealthPercent, AddDefenceIfMoreHealthPercent,
            DrawCardsIfLessHealthPercent, DrawCardsIfMoreHealthPercent, DrawCardsIfLessEffort, DrawCardsIfMoreEffort,
            KillPets, Reward
        }

        public enum AreaType { Line, RangedLine, Round, Sector, Square, Flamer }

        public enum SelectionType { Any, Self, Enemy, Ally }

        public enum TargetsNum { One, All }

        public enum HandType { OneHanded, TwoHanded }

        /// <summary>
        /// Equipment screens name "no ammo" NONE; it is the infinite ammo of SelroVan.GameData.AmmoType.
        /// </summary>
        public static class AmmoType
        {
            /// <summary>
            /// Aliases the shared AmmoType enum's Infinity value, so comparing with
            /// CardData.AmmoType.NONE compares with Infinity.
            /// </summary>
            public const GameData.AmmoType NONE = GameData.AmmoType.Infinity;
        }

        [Data(code = 1, name = "type")] public CardType type;
        [Data(code = 2, name = "rarity")] public Rarity rarity;
        [Data(code = 3, name = "effort")] public int effort;
        [Data(code = 4, name = "move_points")] public int movePoints;
        [Data(code = 5, name = "accuracy")] public int accuracy;
        [Data(code = 6, name = "area_type")] public AreaType areaType;
        [Data(code = 7, name = "min_range")] public int minRange;
        [Data(code = 8, name = "max_range")] public int maxRange;
        [Data(code = 9, name = "radius", isOptional = true)] public int radius;
        [Data(code = 10, name = "selection_type")] public SelectionType selectionType;
        [Data(code = 11, name = "targets_num", isOptional = true)] public TargetsNum targetsNum;
        [Data(code = 12, name = "hand_type", isOptional = true)] public HandType handType;
        /// <summary>Indexed by armour type; true where that armour may hold the card.</summary>
        [Data(code = 13, name = "armor_compatibility")] public bool[] armorCompatibility;
        [Data(code = 14, name = "action_type")] public ActionType actionType;
        /// <summary>
        /// The parameter arrays start empty, not null, so every Parameter read on a card without
        /// actionParameters gives 0.
        /// </summary>
        [Data(code = 15, name = "action_parameters", isOptional = true)] public int[] actionParameters = new int[0];
        [Data(code = 16, name = "action_visual_effect", isOptional = true)] public int actionVisualEffect;
        [Data(code = 17, name = "additional_action_type", isOptional = true)] public ActionType additionalActionType;
        [Data(code = 18, name = "additional_action_parameters", isOptional = true)] public int[] additionalActionParameters = new int[0];
        [Data(code = 19, name = "additional_action_visual_effect", isOptional = true)] public int additionalActionVisualEffect;
        [Data(code = 20, name = "is_trigger", isOptional = true)] public bool isTrigger;
        [Data(code = 21, name = "trigger_parameters", isOptional = true)] public int[] triggerParameters = new int[0];
        [Data(code = 22, name = "trigger_action_type", isOptional = true)] public ActionType triggerActionType;
        [Data(code = 23, name = "trigger_action_parameters", isOptional = true)] public int[] triggerActionParameters = new int[0];
        [Data(code = 24, name = "trigger_action_visual_effect", isOptional = true)] public int triggerActionVisualEffect;
        [Data(code = 25, name = "ammo_capacity", isOptional = true)] public int ammoCapacity;
        [Data(code = 26, name = "level")] public int level;
        [Data(code = 27, name = "max_level")] public int maxLevel;
        [Data(code = 28, name = "greater_card_id", isOptional = true)] public int greaterCardId;
        [Data(code = 29, name = "craft_group", isOptional = true)] public int craftGroup;
        [Data(code = 30, name = "image_name")] public string imageName;
        [Data(code = 31, name = "second_name_id", isOptional = true)] public int secondNameId;
        [Data(code = 32, name = "description_template_id", isOptional = true)] public int descriptionTemplateId;
        [Data(code = 33, name = "backside_text_id", isOptional = true)] public int backsideTextId;
        [Data(code = 34, name = "weapon_attacks", isOptional = true)] public int weaponAttacks;
        [Data(code = 35, name = "ammo_type", isOptional = true)] public GameData.AmmoType ammoType;
        [Data(code = 36, name = "attack_range", isOptional = true)] public WeaponData.AttackRange attackRange;
        [Data(code = 37, name = "damage_type", isOptional = true)] public WeaponData.DamageType damageType;
        [Data(code = 38, name = "weapon_tags", isOptional = true)] public WeaponData.Tags weaponTags;

        private WeaponData _weapon;

        /// <summary>
        /// Null unless the card is a weapon.
        /// </summary>
        public WeaponData weapon
        {
            get
            {
                // Built once from the weapon columns as they stand at the first read, then cached.
                // A card with weapon_attacks of 0 or below gets null every time.
                if (_weapon == null && weaponAttacks > 0)
                    _weapon = new WeaponData(weaponAttacks, ammoType, attackRange, damageType, weaponTags);
                return _weapon;
            }
        }

        public bool IsCompatibleArmorType(AccountData.ArmorType armorType)
        {
            // The armour type's numeric value is the index, so the array needs an entry for every
            // armour type passed in; a shorter array throws IndexOutOfRangeException.
            return armorCompatibility[(int)armorType];
        }

        public bool IsUse()
        {
            return type == CardType.Use;
        }

        public bool IsEquip()
        {
            return type == CardType.Equip;
        }

        public bool IsMove()
        {
            return type == CardType.Move;
        }

        /// <summary>
        /// Only the main action counts here; the additional and trigger actions do not.
        /// </summary>
        public bool HasAction()
        {
            return actionType != ActionType.None;
        }

        /// <summary>An equipped card with an action that is used from its slot.</summary>
        public bool IsActiveEquip()
        {
            return IsEquip() && HasAction();
        }

        public bool IsOnlyEquip()
        {
            return IsEquip() && !HasAction();
        }

        public bool IsJump()
        {
            return actionType == ActionType.Jump;
        }

        public bool CanBeUsedAsMove()
        {
            // A jump card is never used as a move, whatever its move points.
            return movePoints > 0 && !IsJump();
        }

        public bool IsWeapon()
        {
            // The first call also builds and caches the WeaponData.
            return weapon != null;
        }

        public bool IsUpgradable()
        {
            // greaterCardId 0 marks the top level of a chain.
            return greaterCardId != 0;
        }

        public bool AffectAllTargets()
        {
            return targetsNum == TargetsNum.All;
        }

        public bool IsUseOnSelf()
        {
            return selectionType == SelectionType.Self;
        }

        public int MinRange()
        {
            return minRange;
        }

        public int MaxRange()
        {
            return maxRange;
        }

        private int Parameter(int index)
        {
            // An index past the end of the array reads 0. Example: actionParameters {12} gives
            // Parameter(0) = 12 and Parameter(1) = 0.
            return index < actionParameters.Length ? actionParameters[index] : 0;
        }

        public bool HasDamage()
        {
            return actionType == ActionType.Damage || actionType == ActionType.ChanceDamage;
        }

        /// <summary>Damage and ChanceDamage both keep the damage first.</summary>
        public int GetDamage()
        {
            // Example: a Damage card with parameters 10, 50, 1 deals 10, has a 50 overwatch
            // percent and ignores defence. Any action besides Damage and ChanceDamage gives 0.
            return HasDamage() ? Parameter(0) : 0;
        }

        /// <summary>Damage keeps its overwatch percent second.</summary>
        public int GetOverwatchPercent()
        {
            return actionType == ActionType.Damage ? Parameter(1) : 0;
        }

        /// <summary>A Damage defence interaction of 1 ignores the target's defence.</summary>
        public bool IsIgnoreDefence()
        {
            return actionType == ActionType.Damage && Parameter(2) == 1;
        }

        public bool IsGiveDefence()
        {
            // The range test relies on the enum order. It covers AddDefenceIfLessCards through
            // AddDefenceIfMoreHealthPercent, the four AddDefenceIf actions declared side by side,
            // so reordering ActionType changes which cards give defence.
            return actionType == ActionType.Defence || (actionType >= ActionType.AddDefenceIfLessCards && actionType <= ActionType.AddDefenceIfMoreHealthPercent);
        }

        /// <summary>Defence and the AddDefenceIf actions keep the defence points second.</summary>
        public int GetDefencePoints()
        {
            // Example: a Defence card whose second parameter is 5 gives 5 points, and a card with
            // any other action gives 0.
            return IsGiveDefence() ? Parameter(1) : 0;
        }

        public int GetEffortPoints()
        {
            // Effort cards keep their effort first, and IsDecreaseEffort reads a negative value as
            // a decrease.
            return actionType == ActionType.Effort ? Parameter(0) : 0;
        }

        public bool IsDecreaseEffort()
        {
            return GetEffortPoints() < 0;
        }

        public bool IsApplyStatus()
        {
            return actionType == ActionType.StatusUnitStartTurn || actionType == ActionType.StatusUnitUseCard;
        }

        /// <summary>Turns the status lasts, or -1 for a card that applies none.</summary>
        public int GetStatusDuration()
        {
            // The duration is the third parameter of either status action; a status card with
            // fewer than three parameters gets 0.
            return IsApplyStatus() ? Parameter(2) : -1;
        }

        /// <summary>A spawned unit with a death card (it explodes) is a grenade; without one, a companion.</summary>
        public bool IsThrowGrenade()
        {
            // Both spawn checks read the second parameter, so a SpawnUnit card is exactly one of
            // grenade or companion, and a card with any other action is neither.
            return actionType == ActionType.SpawnUnit && Parameter(1) != 0;
        }

        public bool IsSpawnCompanion()
        {
            return actionType == ActionType.SpawnUnit && Parameter(1) == 0;
        }

        /// <summary>True when one card is a later level of the other.</summary>
        public bool IsOneOfLevelUpgrade(CardData other)
        {
            // The chain is checked both ways, so the order of the arguments does not matter, and
            // cards on separate chains give false.
            return IsLowerLevelOf(this, other) || IsLowerLevelOf(other, this);
        }

        private static bool IsLowerLevelOf(CardData lower, CardData higher)
        {
            // Follows greaterCardId from lower, loading each next level from CardsDB, and stops at
            // a card with no next level or at a null card. Example: with A→B→C, IsLowerLevelOf(A,
            // C) finds C as B's next level and returns true, while IsLowerLevelOf(C, A) stops at
            // once and returns false.
            for (CardData card = lower; card != null && card.greaterCardId != 0; card = CardsDB.Get(card.greaterCardId))
                if (card.greaterCardId == higher.id)
                    return true;
            return false;
        }
    }

    public class CardsDB : AbstractDB<CardsDB, CardData>
    {
        public override string GetTableName()
        {
            return "cards";
        }
    }
}
