/*
 * Picks turn decisions for a unit that plays to attack, trying options in a fixed priority and
 * returning as soon as a stage yields something. Easy mode is set for two named levels or for Easy
 * difficulty. It disables turn skipping, passes 0 instead of 1 as the second attack argument, and
 * stops after the first set of attack options. Outside easy mode, a strong attack is taken at
 * once. Weaker attacks are pooled with movement, defence, area buffs and power-ups. Only an empty
 * pool leads on to equipping, reloading, approaching enemies and, last, discarding.
 */
using System.Collections.Generic;
using SelroVan.GameData;

namespace SelroVan.AI.New
{
    public class AgressiveBehavior : AbstractBehavior
    {
        protected override List<Decision> CalculateDecisions()
        {
            BuildDangerousAreas();

            List<Decision> decisions = new List<Decision>();

            bool easyMode = false;
            if (ApplicationWrapper.loadedLevelName.Equals("0_01_jungle") ||
                ApplicationWrapper.loadedLevelName.Equals("1_01_jungle") ||
                _level != null && _level.GetDifficultyLevel() == LevelData.Difficulty.Easy)
            {
                easyMode = true;
            }

            if (!easyMode)
            {
                if (CanSkipTurn())
                {
                    return decisions;
                }

                // An effort-card skip is taken only on a random roll below 10, or always when
                // IsHuman reports the unit's team as human.
                Decision skipTurnDecision = CanSkipTurnByUseEffortCard(1f);
                bool skip = GameUtils.Random(100) < 10;
                skip |= _level.IsHuman(_unit.team);
                if (skipTurnDecision != null && skip)
                {
                    decisions.Add(skipTurnDecision);
                    return decisions;
                }
            }

            // Units with more than one action scale attack weights by the class coefficient;
            // others use 1.
            float attackWeight = _unit.GetActionsCount() > 1 ? MAIN_HERO_PVP_WEIGHT_INCREASE_COEFF : 1f;

            //check for additional cards
            decisions.AddRange(AttackSomeone(attackWeight, 0, 0, 0));
            // Any attack weighted above 80 ends the choice here; otherwise these options are
            // cleared and attacks are recomputed with different arguments.
            bool hasGoodAttackOption = false;
            foreach (Decision decision in decisions)
            {
                if (decision.weight > 80f)
                {
                    hasGoodAttackOption = true;
                    break;
                }
            }

            //or - try attack with main card
            if (hasGoodAttackOption)
            {
                return decisions;
            }

            decisions.Clear();

            // For a unit that IsHuman does not report, a roll below 50 sets this chance to 0
            // instead of 0.1.
            float skip_attack_chance = 0.1f;
            if (!IsHuman() && GameUtils.Random(100) < 50)
            {
                skip_attack_chance = 0;
            }
            decisions.AddRange(AttackSomeone(attackWeight, easyMode ? 0 : 1f, skip_attack_chance, 1f));

            if (easyMode && decisions.Count > 0)
            {
                return decisions;
            }

            // Running into attack position is only considered with two or more actions, or when no
            // attack was found.
            if (_unit.GetActionsCount() >= 2 || decisions.Count == 0)
            {
                decisions.AddRange(RunSomewhereToAttack(1f, easyMode ? 0 : 1f, skip_attack_chance, 1f));
            }

            Decision defenceDecision = UseDefence(1.4f);
            if (defenceDecision != null)
            {
                decisions.Add(defenceDecision);
            }

            decisions.AddRange(UseAoeBuffsDebuffs(75f));

            bool allowBadMove = true;
            decisions.AddRange(RunToPowerUp(2f, allowBadMove));

            if (decisions.Count > 0)
            {
                return decisions;
            }

            Decision equipDecision = EquipSomething(2f);
            if (equipDecision != null)
            {
                decisions.Add(equipDecision);
            }

            Decision reloadDecision = ReloadSomething(2.1f);
            if (reloadDecision != null)
            {
                decisions.Add(reloadDecision);
            }

            int fromRange;
            int toRange;
            GetCurrentAttackRage(_unit, out fromRange, out toRange);
            decisions.AddRange(RunToEnemy(fromRange, toRange));

            if (decisions.Count > 0)
            {
                return decisions;
            }

            Decision discardDecision = DiscardSomeCards(1f);
            if (discardDecision != null)
            {
                decisions.Add(discardDecision);
            }

            return decisions;
        }
    }
}
