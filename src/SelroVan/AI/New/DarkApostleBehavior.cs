/*
 * Drives a unit that plays its given special card whenever it can. Otherwise it plays like the
 * aggressive behaviour once the level marks it as aggroed, and before that it stays put with only
 * defence, equipment, reload and discard options.
 */
using System.Collections.Generic;

namespace SelroVan.AI.New
{
    public class DarkApostleBehavior : AgressiveBehavior
    {
        /// <summary>
        /// The initial 1 is always replaced by the constructor argument.
        /// </summary>
        private int _specialCardId = 1;

        public DarkApostleBehavior(int specialCardId)
        {
            _specialCardId = specialCardId;
        }

        protected override List<Decision> CalculateDecisions()
        {
            List<Decision> decisions = new List<Decision>();

            //use special card if can
            Decision useSpecialCardDecision = UseSpecialCard(_specialCardId);
            // A usable special card is returned alone, so it beats every other option this turn.
            if (useSpecialCardDecision != null)
            {
                decisions.Add(useSpecialCardDecision);
                return decisions;
            }

            //if level is not started or apostle is not aggred - stay on place, otherwise play like an agressive monster!
            if (_level.IsUnitAggred(_unit))
            {
                decisions.AddRange(base.CalculateDecisions());
            }
            else
            {
                // Without aggro the unit never moves or attacks; these weights match the standing
                // behaviour's.
                Decision defenceDecision = UseDefence(1.1f);
                if (defenceDecision != null)
                {
                    decisions.Add(defenceDecision);
                }

                Decision equipDecision = EquipSomething(1.1f);
                if (equipDecision != null)
                {
                    decisions.Add(equipDecision);
                }

                Decision reloadDecision = ReloadSomething(1.2f);
                if (reloadDecision != null)
                {
                    decisions.Add(reloadDecision);
                }

                Decision discardDecision = DiscardSomeCards(1f);
                if (discardDecision != null)
                {
                    decisions.Add(discardDecision);
                }
            }

            return decisions;
        }
    }
}
