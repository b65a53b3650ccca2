/*
 * Deals a card's damage as one or more hits on a target, after an optional QTE bonus and defence
 * halving. OnCalculate takes the hit count from the weapon, splits the damage evenly with any
 * remainder going to one random hit, asks MissHit about each hit, decides how much defence to
 * strip, and forecasts death into _parameters. OnUse strips the defence and applies each stored
 * hit. If the target survives a landed hit, OnUse also fires take-damage buffs and the
 * UnitTakeDamage event.
 */
using System;

using SelroVan.Statuses;
using SelroVan.GameData;
using SelroVan.GameEvents;
using SelroVan.Unity;
using SelroVan.Buffs;

namespace SelroVan.Actions
{
    public class DamageAction : Action
    {
        /// <summary>
        /// A DefenceInteraction of 1 ignores the target's defence, 2 strips all of its points, and
        /// any other value strips one point. Damage is halved whenever defence is not ignored.
        /// </summary>
        public enum CardActionParam
        {
            Damage,
            Overwatch,
            DefenceInteraction
        }

        /// <summary>
        /// Fixed slots come after the common ones; per-hit damage values run on from Damage, one
        /// per attack, so Damage + i holds hit i.
        /// </summary>
        private enum DamageParam
        {
            DamagePerTarget = MaxCommonParamsCount,

            TargetWillDie,

            RemovedDefencePoints,

            Damage,

            MaxParam
        }

        public DamageAction()
            : base()
        {

        }

        public override bool TargetWillDie()
        {
            return _parameters != null && _parameters[(int)DamageParam.TargetWillDie] == 1;
        }

        public override bool IsDealAtLeastOneDamage()
        {
            bool dealed = false;

            int damagePerTarget = _parameters[(int)DamageParam.DamagePerTarget];

            for (int i = 0; i < damagePerTarget; i++)
            {
                // A landed hit counts even when its value is zero; only the int.MinValue miss
                // marker is excluded.
                dealed |= _parameters[(int)DamageParam.Damage + i] != int.MinValue;
            }

            return dealed;
        }

        protected override void OnUse()
        {
            ServerUnit targetUnit = _level.FindUnit(_target);

            if (targetUnit == null || targetUnit.IsDead() || !targetUnit.IsTargetable())
                return;

            int removedDefencePoints = _parameters[(int) DamageParam.RemovedDefencePoints];

            // Defence is stripped before any hit lands, using the count that OnCalculate chose.
            if (removedDefencePoints > 0)
            {
                targetUnit.DecreaseDefence(removedDefencePoints, true);
            }

            int damagePerTarget = _parameters[(int)DamageParam.DamagePerTarget];

            // Missed hits are passed on too, carrying the int.MinValue marker set in OnCalculate.
            for (int i = 0; i < damagePerTarget; i++)
            {
                targetUnit.Damage(_parameters[(int)DamageParam.Damage + i], _user, _card);
            }

            if (!targetUnit.IsDead() && IsDealAtLeastOneDamage())
            {
                targetUnit.CheckAndApplyBuffs(Buff.EventType.TakeDamage);

                _level.SendGameEvent(new GameUnitEvent(GameEventType.UnitTakeDamage, targetUnit));
            }

            PlayEffectOn(targetUnit);
        }

        protected override void OnSetData()
        {
            
        }

        protected override void OnCalculate()
        {
            int damagePerTarget = GetDamagePerTarget();

            int damage = GetParameter((int) CardActionParam.Damage);

            _parameters[(int)DamageParam.DamagePerTarget] = damagePerTarget;

            if (HasQtePercent())
            {
                // QTE bonus: damage 10 with _qtePercent 50 becomes 10 + (int)(10 * 0.5) = 15.
                damage += (int)(damage * (_qtePercent / 100f));
            }

            ServerUnit targetUnit = _level.FindUnit(_target);

            int defenceInteraction = GetParameter((int)CardActionParam.DefenceInteraction);

            if (targetUnit != null)
            {
                int removedDefencePoints = 0;
                // Defence halves the whole damage before it is split across hits, so 15 becomes 7.
                if (targetUnit.HasDefence() && defenceInteraction != 1)
                {
                    removedDefencePoints = 1;

                    if (defenceInteraction == 2)
                    {
                        removedDefencePoints = targetUnit.defencePoints;
                    }

                    damage /= 2;
                }

                _parameters[(int)DamageParam.RemovedDefencePoints] = removedDefencePoints;
            }

            // Example: damage 17 over 3 attacks gives 5 per hit and a remainder of 2, which is
            // added to one hit picked by GameUtils.Random(3).
            int remainedDamage = damage % damagePerTarget;
            int randomRemaind = 0;

            if (remainedDamage > 0)
            {
                randomRemaind = GameUtils.Random(damagePerTarget);
            }

            damage /= damagePerTarget;

            // Negative totals are floored to zero per hit.
            if (damage < 0)
                damage = 0;

            bool targetWillDie = false;

            bool allDmgAreZero = true;

            if (targetUnit != null && !targetUnit.IsDead())
            {
                int health = targetUnit.health;

                for (int i = 0; i < damagePerTarget; i++)
                {
                    int curDamage = damage;

                    if (!MissHit(targetUnit, i))
                    {
                        // If the hit picked for the remainder misses, the remainder is dropped
                        // rather than moved to another hit.
                        if (remainedDamage != 0 && i == randomRemaind)
                        {
                            curDamage += remainedDamage;
                            remainedDamage = 0;
                        }

                        // The running health copy is only a forecast; the unit itself is not
                        // touched until OnUse.
                        health -= curDamage;

                        allDmgAreZero = false;
                    }
                    else
                    {
                        curDamage = int.MinValue;
                    }

                    _parameters[(int)DamageParam.Damage + i] = curDamage;

                }

                targetWillDie = health <= 0;
            }

            // When no hit lands, because every hit missed or there is no living target, no defence
            // points are stripped either.
            if (allDmgAreZero)
            {
                _parameters[(int)DamageParam.RemovedDefencePoints] = 0;
            }

            _parameters[(int)DamageParam.TargetWillDie] = targetWillDie ? 1 : 0;
        }

        protected override int GetMaxParameter()
        {
            // Leaves room for one damage slot per attack on top of the fixed slots.
            return (int)DamageParam.MaxParam + GetDamagePerTarget();
        }

        protected override int GetParameterIndexForModifyByStatusPower()
        {
            return 0;
        }

        private int GetDamagePerTarget()
        {
            // Additional actions and weaponless cards hit once; otherwise the weapon's attack
            // count sets the number of hits.
            return _card.weapon != null && !IsAdditionalAction() ? _card.weapon.attacks : 1;
        }
    }
}
