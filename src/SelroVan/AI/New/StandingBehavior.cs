/*
 * Gives a unit that never moves or attacks. Each turn it offers only defence, equipment, reload
 * and discard decisions, each added when available with its own weight, and the list may come back
 * empty.
 */
using System.Collections.Generic;
using SelroVan.GameData;

namespace SelroVan.AI.New
{
    public class StandingBehavior : AbstractBehavior
    {
        protected override List<Decision> CalculateDecisions()
        {
            BuildDangerousAreas();

            List<Decision> decisions = new List<Decision>();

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

            // Reload is weighted slightly higher than defence and equipment.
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

            return decisions;
        }
    }
}
