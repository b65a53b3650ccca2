/*
 * Deals damage to a unit only when a percentage roll succeeds, and can scale the card's damage to
 * the target's maximum health. OnCalculate rolls, works out the damage and a will-die flag, and
 * stores them in the _parameters slots after the common ones. OnUse later reads those slots,
 * applies the hit, fires take-damage buffs and the UnitTakeDamage event, and plays the effect.
 */
using System;

using SelroVan.GameData;
using SelroVan.Buffs;
using SelroVan.GameEvents;
using SelroVan.Unity;

namespace SelroVan.Actions
{
    public class ChanceDamageAction : Action
    {
        /// <summary>
        /// Indices into the card's own parameter list, read through GetParameter; a nonzero
        /// DamageInPercents turns Damage into a percentage of maximum health.
        /// </summary>
        public enum CardActionParam
        {
            Damage,
            Chance,
            DamageInPercents
        }

        /// <summary>
        /// Slots in _parameters, numbered from MaxCommonParamsCount so they follow the common
        /// slots; MaxParam is the size returned by GetMaxParameter.
        /// </summary>
        private enum DamageParam
        {
            TargetWillDie = MaxCommonParamsCount,
            Damage,

            MaxParam
        }

        public ChanceDamageAction()
            : base()
        {

        }

        public override bool TargetWillDie()
        {
            return _parameters != null && _parameters[(int)DamageParam.TargetWillDie] == 1;
        }

        protected override void OnUse()
        {
            ServerUnit targetUnit = _level.FindUnit(_target);

            if (targetUnit == null || targetUnit.IsDead() || !targetUnit.IsTargetable())
                return;

            int damage = _parameters[(int)DamageParam.Damage];

            // A zero damage slot means there is nothing to apply, so the effect is not played
            // either.
            if (damage == 0)
                return;

            targetUnit.Damage(damage, _user, _card);

            // Buffs and the event fire only for a hit that left the target alive.
            if (!targetUnit.IsDead() && IsDealAtLeastOneDamage())
            {
                targetUnit.CheckAndApplyBuffs(Buff.EventType.TakeDamage);

                _level.SendGameEvent(new GameUnitEvent(GameEventType.UnitTakeDamage, targetUnit));
            }

            PlayEffectOn(targetUnit);
        }

        public override bool IsDealAtLeastOneDamage()
        {
            int damage = _parameters[(int)DamageParam.Damage];

            // int.MinValue is the miss marker that DamageAction writes, so it counts as no damage
            // here too.
            return damage != 0 && damage != int.MinValue;
        }

        protected override void OnSetData()
        {

        }

        protected override void OnCalculate()
        {
            int damage = GetParameter((int)CardActionParam.Damage);

            int chance = GetParameter((int)CardActionParam.Chance);

            bool targetWillDie = false;

            ServerUnit targetUnit = _level.FindUnit(_target);

            // The roll passes when GameUtils.Random(100) returns less than chance. A missing or
            // dead target skips the roll and leaves the damage slot unwritten.
            if (targetUnit != null && !targetUnit.IsDead() && GameUtils.Random(100) < chance)
            {
                if (GetParameter((int)CardActionParam.DamageInPercents) != 0)
                {
                    // In percent mode, maxHealth 80 and damage 25 give 80 * 25 / 100 = 20, with
                    // integer division dropping any fraction.
                    damage = targetUnit.maxHealth * damage / 100;
                }

                _parameters[(int)DamageParam.Damage] = damage;

                // Example: health 15 against damage 20 gives -5, so the flag is set.
                targetWillDie = targetUnit.health - damage <= 0;
            }

            _parameters[(int)DamageParam.TargetWillDie] = targetWillDie ? 1 : 0;
        }

        protected override int GetMaxParameter()
        {
            return (int)DamageParam.MaxParam;
        }

        protected override int GetParameterIndexForModifyByStatusPower()
        {
            return 0;
        }
    }
}
