/*
 * Base class for unit AI that picks one game operation per call from a set of weighted candidate
 * decisions. A subclass builds its list in CalculateDecisions, usually by calling the protected
 * helpers here (attack, move toward an enemy or power-up, discard, defend, buff, equip, reload,
 * skip effort), and Think returns the operation of the heaviest decision. The helpers share the
 * bound unit and its level, set through SetUnit, and a list of dangerous areas that
 * BuildDangerousAreas fills and CalculateCellSafety reads. Card positions are keyed with hand
 * cards counting up from 0 and equipment slots from 6. That same index is what the created
 * UseCardRequest carries as cardIndex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelroVan.Areas;
using SelroVan.GameData;
using SelroVan.GameOperations;
using SelroVan.PathFind;

namespace SelroVan.AI.New
{
    public abstract class AbstractBehavior
    {
        /// <summary>
        /// Same value as the literal factor GetFatalWoundPercent applies to damage against a
        /// defended target.
        /// </summary>
        public const float DEFENCE_DECREASE_COEFF = 0.7f;

        /// <summary>
        /// Same value as the literal maxDistance used by CanSkipTurn and CanSkipTurnByUseEffortCard
        /// to ignore far enemies for human-controlled teams.
        /// </summary>
        public const int EFFORT_SKIP_DISTANCE = 7;

        /// <summary>
        /// Same value as the literal multiplier EquipSomething applies to a melee weapon's damage
        /// score.
        /// </summary>
        public const float EQUIP_MELEE_WEAPON_WEIGHT_DECREASE_COEFF = 0.75f;

        /// <summary>
        /// Same value as the literal multiplier applied to the wound percent against a main hero in
        /// a PvP level.
        /// </summary>
        public const float MAIN_HERO_PVP_WEIGHT_INCREASE_COEFF = 1.5f;

        /// <summary>
        /// Same value as the literal per-turn penalty CalculateWeightForRunToEnemy subtracts for
        /// each turn needed to reach a target.
        /// </summary>
        public const float CARD_TO_MOVE_PENALTY = 2f;

        /// <summary>
        /// Unit this behavior decides for; most helpers throw through UnitAndLevelNullCheck while
        /// it is null.
        /// </summary>
        protected ServerUnit _unit;

        /// <summary>
        /// Level of the bound unit, taken from it in SetUnit; supplies the unit list, the map and
        /// the PvP flag.
        /// </summary>
        protected LevelData _level;

        /// <summary>
        /// Threat areas from the last BuildDangerousAreas call; CalculateCellSafety scores cells
        /// against whatever is in it, so it stays stale until rebuilt.
        /// </summary>
        protected List<Area> _dangerousAreas = new List<Area>();

        /// <summary>
        /// Must be called before Think. Passing null clears the unit but leaves _level as it was.
        /// </summary>
        public void SetUnit(ServerUnit unit)
        {
            _unit = unit;
            if (_unit != null)
            {
                _level = _unit.GetLevelData();
            }
        }

        /// <summary>
        /// Each subclass supplies its candidate decisions here; Think only chooses among them.
        /// </summary>
        protected abstract List<Decision> CalculateDecisions();

        /// <summary>
        /// Virtual default that subclasses may override to name a different behavior type.
        /// </summary>
        public virtual Brain.BehaviorType GetAggredBehaviorType()
        {
            return Brain.BehaviorType.Agressive;
        }

        /// <summary>
        /// The first decision is always accepted, even with zero or negative weight, and a later
        /// one replaces it only with a strictly greater weight, so ties keep the earlier decision.
        /// Returns null when the unit has no actions left or the list is empty.
        /// </summary>
        public AbstractGameOperation Think()
        {
            UnitAndLevelNullCheck();
            if (_unit.GetActionsCount() == 0)
            {
                return null;
            }
            List<Decision> decisions = CalculateDecisions();
            float bestWeight = 0f;
            AbstractGameOperation result = null;
            foreach (Decision decision in decisions)
            {
                if (result == null || decision.weight > bestWeight)
                {
                    bestWeight = decision.weight;
                    result = decision.operation;
                }
            }
            return result;
        }

        //
        // AI stuff.
        //

        protected List<Decision> AttackSomeone(float woundWeightCoeff = 1f, float cellSafetyWeightCoeff = 1f, float keepDistanceToEnemyWeightCoeff = 1f, float enemiesInUseAreaWeightCoeff = 1f)
        {
            // One use decision per weapon card, scored from the unit's current cell and facing;
            // the target is the cell of the enemy the scoring picked, and cards that hit no one
            // add nothing.
            List<Decision> decisions = new List<Decision>();
            Dictionary<int, CardData> cardsForImmediateAttack = GetCardsForImmediateAttack(_unit);
            foreach (KeyValuePair<int, CardData> item in cardsForImmediateAttack)
            {
                CardData card = item.Value;
                ServerUnit bestEnemy;
                float weight = CalculateCellWeightForAttack(card, out bestEnemy, woundWeightCoeff, cellSafetyWeightCoeff, keepDistanceToEnemyWeightCoeff, enemiesInUseAreaWeightCoeff);
                if (bestEnemy != null)
                {
                    decisions.Add(CreateUseDecision(weight, item.Key, item.Value.id, bestEnemy.GetCell()));
                }
            }
            return decisions;
        }

        /// <summary>
        /// For each group of equivalent move cards, finds the reachable cell and facing from which
        /// the unit's attack cards score best, and proposes moving there. Reachable cells include
        /// the current cell, so a pure rotation is possible; staying put with the same facing
        /// yields nothing. Only cells with a weight above zero can win.
        /// </summary>
        protected List<Decision> RunSomewhereToAttack(float woundWeightCoeff = 1f, float cellSafetyWeightCoeff = 1f, float keepDistanceToEnemyWeightCoeff = 1f, float enemiesInUseAreaWeightCoeff = 1f)
        {
            List<Decision> decisions = new List<Decision>();
            Dictionary<int, CardData> cardsForMove = GetCardsForMoveDictionary();
            List<CardsToMove> moveCardGroups = SplitMoveCardsByCat(cardsForMove);
            if (moveCardGroups.Count == 0)
            {
                return decisions;
            }
            Dictionary<int, CardData> attackCards = GetCardsForImmediateAttack(_unit);
            if (attackCards.Count == 0)
            {
                return decisions;
            }
            foreach (CardsToMove group in moveCardGroups)
            {
                // Every card in a group has the same move points and jump flag, so the first card
                // stands for the whole group when listing cells.
                List<CellData> reachableCells = GetReachableCells(group.cards[0]);
                float cellWeight = 0f;
                float bestWeight = 0f;
                CellData bestCell = null;
                ServerUnit.Direction cellDirection;
                ServerUnit.Direction bestDirection = _unit.direction;
                foreach (CellData cell in reachableCells)
                {
                    CalculateCellWeightForAttack(cell, attackCards, out cellWeight, out cellDirection, woundWeightCoeff, cellSafetyWeightCoeff, keepDistanceToEnemyWeightCoeff, enemiesInUseAreaWeightCoeff);
                    if (cellWeight > bestWeight)
                    {
                        bestWeight = cellWeight;
                        bestDirection = cellDirection;
                        bestCell = cell;
                    }
                }
                if (bestCell != null && (bestCell != _unit.GetCell() || bestDirection != _unit.direction))
                {
                    CardData moveCard = ChooseBestCardForMove(group.cards);
                    int bestMoveCardIndex = GetBestMoveCardIndex(moveCard, cardsForMove);
                    if (bestMoveCardIndex >= 0)
                    {
                        decisions.Add(CreateMoveToDecision(bestWeight, bestMoveCardIndex, bestCell, bestDirection, moveCard));
                    }
                }
            }
            return decisions;
        }

        /// <summary>
        /// Matches by reference, not id. An active-equip card is accepted only under an equipment
        /// key (6 or more), so it is only offered as a move when it sits in a slot. Returns the
        /// first match in dictionary order, or -1.
        /// </summary>
        protected int GetBestMoveCardIndex(CardData bestMoveCard, Dictionary<int, CardData> cardsForMoveDictionary)
        {
            foreach (KeyValuePair<int, CardData> item in cardsForMoveDictionary)
            {
                if (item.Value == bestMoveCard && (!bestMoveCard.IsActiveEquip() || (bestMoveCard.IsActiveEquip() && item.Key >= 6)))
                {
                    return item.Key;
                }
            }
            return -1;
        }

        /// <summary>
        /// Proposes moving toward an enemy so it ends up within a ranged-line distance of
        /// minAttackDist to maxAttackDist. If an enemy is already in range from the current cell,
        /// it either does nothing (already facing it) or proposes a turn in place weighted by cell
        /// safety.
        /// </summary>
        protected List<Decision> RunToEnemy(int minAttackDist, int maxAttackDist)
        {
            List<Decision> decisions = new List<Decision>();
            Dictionary<int, CardData> cardsForMove = GetCardsForMoveDictionary();
            CardData moveCard = ChooseBestCardForMove(cardsForMove);
            if (moveCard == null)
            {
                return decisions;
            }

            // If max attack > 0, then try to check if some unit is already in use area
            // without moving.
            if (maxAttackDist > 0)
            {
                List<ServerUnit> enemiesInUseArea = new List<ServerUnit>();
                // Walks the direction enum from Up through Left; the first direction holding any
                // enemy decides, and later directions are not tried.
                for (ServerUnit.Direction d = ServerUnit.Direction.Up; d <= ServerUnit.Direction.Left; d++)
                {
                    GetUnitsInUseArea(CardData.AreaType.RangedLine, minAttackDist, maxAttackDist, _unit.GetCell(), d, enemiesInUseArea, null);
                    if (enemiesInUseArea.Count > 0)
                    {
                        if (d == _unit.direction)
                        {
                            return decisions;
                        }
                        // Rotate.
                        int bestMoveCardIndex = GetBestMoveCardIndex(moveCard, cardsForMove);
                        if (bestMoveCardIndex >= 0)
                        {
                            decisions.Add(CreateMoveToDecision(CalculateCellSafety(_unit.GetCell()), bestMoveCardIndex, _unit.GetCell(), d, moveCard));
                        }
                        return decisions;
                    }
                }
            }

            // Find some cell to move and attack.
            foreach (ServerUnit enemy in GetEnemies())
            {
                float weight;
                ServerUnit.Direction direction;
                bool reachAttackDistance;
                CellData targetCell = CalculateWeightForRunToEnemy(enemy, moveCard, minAttackDist, maxAttackDist, out weight, out direction, out reachAttackDistance);
                // An enemy already within attack distance along its path yields no target cell, so
                // clearing the list and breaking leaves the result empty: no run is proposed once
                // any enemy is that close.
                if(reachAttackDistance)
                {
                    decisions.Clear();
                }
                if (targetCell != null)
                {
                    int bestMoveCardIndex = GetBestMoveCardIndex(moveCard, cardsForMove);
                    if (bestMoveCardIndex >= 0)
                    {
                        decisions.Add(CreateMoveToDecision(weight, bestMoveCardIndex, targetCell, direction, moveCard));
                    }
                }
                if (reachAttackDistance)
                {
                    break;
                }
            }
            return decisions;
        }

        //
        // Other micro tasks.
        //

        protected List<Decision> RunToPowerUp(float weightCoeff, bool needToReachInOneTurn)
        {
            UnitAndLevelNullCheck();
            List<Decision> decisions = new List<Decision>();
            Dictionary<int, CardData> cardsForMove = GetCardsForMoveDictionary();
            CardData moveCard = ChooseBestCardForMove(cardsForMove);
            if (moveCard == null)
            {
                return decisions;
            }

            // Find some cell to take powerup.
            List<ServerUnit> powerUps = _level.units.FindAll((ServerUnit unit) => unit.IsPowerUp());
            foreach (ServerUnit powerUp in powerUps)
            {
                float weight;
                ServerUnit.Direction direction;
                bool reachAttackDistance;
                CellData targetCell = CalculateWeightForRunToEnemy(powerUp, moveCard, 0, 0, out weight, out direction, out reachAttackDistance, needToReachInOneTurn);
                weight *= weightCoeff;
                if (targetCell != null)
                {
                    // Looking at nearest enemy.
                    ServerUnit enemyUnit = null;
                    int minDist = int.MaxValue;
                    // Defaults to the direction from the run scoring, then turns toward the
                    // nearest enemy from the target cell; with equal distances the later enemy
                    // wins because of the <= test.
                    ServerUnit.Direction facing = direction;
                    foreach (var enemy in GetEnemies())
                    {
                        int dist = AIUtils.Distance(targetCell, enemy.GetCell());
                        if (dist <= minDist)
                        {
                            minDist = dist;
                            enemyUnit = enemy;
                        }
                    }
                    if (enemyUnit != null)
                    {
                        facing = GameUtils.GetDirection(targetCell, enemyUnit.GetCell());
                    }

                    int bestMoveCardIndex = GetBestMoveCardIndex(moveCard, cardsForMove);
                    if (bestMoveCardIndex >= 0)
                    {
                        decisions.Add(CreateMoveToDecision(weight, bestMoveCardIndex, targetCell, facing, moveCard));
                    }
                }
            }
            return decisions;
        }

        /// <summary>
        /// Picks the two hand positions with the highest positive discard weight and asks to drop
        /// them with weight 100 × weightCoeff. Positions weighted 0 are never chosen, so fewer than
        /// two positive weights gives null.
        /// </summary>
        protected Decision DiscardSomeCards(float weightCoeff)
        {
            UnitAndLevelNullCheck();
            if (!_unit.CanDropCards() || _unit.GetHand().Count < 2)
            {
                return null;
            }
            List<float> discardWeights = CalculateCardsDiscardWeight(_unit.GetHand());
            List<int> selectedIndices = new List<int>();
            for (int i = 0; i < 2; i++)
            {
                float maxWeight = 0f;
                int maxIndex = -1;
                for (int j = 0; j < discardWeights.Count; j++)
                {
                    if (discardWeights[j] > maxWeight)
                    {
                        maxWeight = discardWeights[j];
                        maxIndex = j;
                    }
                }
                if (maxIndex != -1)
                {
                    selectedIndices.Add(maxIndex);
                    // Zeroing the chosen weight keeps the second pass from picking the same
                    // position again.
                    discardWeights[maxIndex] = 0f;
                }
            }
            if (selectedIndices.Count != 2)
            {
                return null;
            }
            return new Decision(100f * weightCoeff, new DropCardsRequest
            {
                cardsToDrop = selectedIndices.ToArray()
            });
        }

        /// <summary>
        /// True only when the unit has already used cards this turn and no considered enemy has
        /// effort less than or equal to the unit's own. For human teams enemies farther than 7
        /// cells are ignored; with no enemies considered, the answer is true.
        /// </summary>
        protected bool CanSkipTurn()
        {
            if (!_unit.HasUsedCards())
            {
                return false;
            }
            bool canSkip = true;
            int maxDistance = 7;
            bool isHuman = IsHuman();
            foreach (ServerUnit enemy in GetEnemies())
            {
                if (isHuman && AIUtils.Distance(_unit.GetCell(), enemy.GetCell()) > maxDistance)
                {
                    continue;
                }
                if (enemy.GetEffort() <= _unit.GetEffort())
                {
                    canSkip = false;
                    break;
                }
            }
            return canSkip;
        }

        /// <summary>
        /// Looks for a zero-effort use card that decreases effort and would keep the unit's effort
        /// below every considered enemy's. Example: own effort 3, card gives 2 points, lowest enemy
        /// effort 6; 5 &lt; 6, so that card is used on the unit's own cell at weight 100 ×
        /// weightCoeff.
        /// </summary>
        protected Decision CanSkipTurnByUseEffortCard(float weightCoeff)
        {
            if (!_unit.HasUsedCards())
            {
                return null;
            }
            List<CardData> effortCards = new List<CardData>(_unit.GetHand().Where((CardData card) => card.IsUse() && card.IsDecreaseEffort() && card.effort == 0));
            if (effortCards.Count == 0)
            {
                return null;
            }
            // With no enemies considered, the minimum stays float.MaxValue and the first effort
            // card in hand passes the test.
            float minEnemyEffort = float.MaxValue;
            int maxDistance = 7;
            bool isHuman = IsHuman();
            foreach (ServerUnit enemy in GetEnemies())
            {
                if (isHuman && AIUtils.Distance(_unit.GetCell(), enemy.GetCell()) > maxDistance)
                {
                    continue;
                }
                float effort = enemy.GetEffort();
                if (effort <= minEnemyEffort)
                {
                    minEnemyEffort = effort;
                }
            }
            int ownEffort = _unit.GetEffort();
            CardData cardToUse = null;
            foreach (CardData effortCard in effortCards)
            {
                if (ownEffort + effortCard.GetEffortPoints() < minEnemyEffort)
                {
                    cardToUse = effortCard;
                    break;
                }
            }
            if (cardToUse == null)
            {
                return null;
            }
            return CreateUseDecision(100f * weightCoeff, _unit.GetHand().IndexOf(cardToUse), cardToUse.id, _unit.GetCell());
        }

        /// <summary>
        /// Acts only when the unit has no defence points. The first defence card found is kept and
        /// is replaced only by a later card that is both cheaper and gives more defence. Example: a
        /// card with effort 2 and defence 3 is replaced by one with effort 1 and defence 4, but not
        /// by one with effort 1 and defence 2.
        /// </summary>
        protected Decision UseDefence(float weightCoeff)
        {
            if (_unit.defencePoints != 0)
            {
                return null;
            }
            CardData bestCard = null;
            IEnumerable<CardData> defenceCards = from card in _unit.GetHand()
                                                 where card.IsUse() && card.IsGiveDefence()
                                                 select card;
            foreach (CardData defenceCard in defenceCards)
            {
                if (bestCard == null || (defenceCard.effort < bestCard.effort && defenceCard.GetDefencePoints() > bestCard.GetDefencePoints()))
                {
                    bestCard = defenceCard;
                }
            }
            if (bestCard == null)
            {
                return null;
            }
            float weight = 100f * weightCoeff;
            int cardIndex = _unit.GetHand().IndexOf(bestCard);
            return CreateUseDecision(weight, cardIndex, bestCard.id, _unit.GetCell());
        }

        /// <summary>
        /// Scores self-cast cards that affect all targets, deal no damage and carry an action, by
        /// how many units in their area (enemies, allies and the unit itself) are valid and useful
        /// targets. Example: 3 such targets at weightPerTarget 20 gives 60.
        /// </summary>
        protected List<Decision> UseAoeBuffsDebuffs(float weightPerTarget)
        {
            List<Decision> decisions = new List<Decision>();
            // The int cast means any weightPerTarget with magnitude below 1, such as 0.5, also
            // produces no decisions.
            if ((int)weightPerTarget == 0)
            {
                return decisions;
            }
            List<CardData> buffCards = new List<CardData>(_unit.GetHand().Where(delegate (CardData card)
            {
                if (!card.IsUse() || card.HasDamage() || !card.AffectAllTargets() || !card.IsUseOnSelf())
                {
                    return false;
                }
                return card.HasAction() ? true : false;
            }));
            List<ServerUnit> enemies = new List<ServerUnit>();
            List<ServerUnit> allies = new List<ServerUnit>();
            foreach (CardData buffCard in buffCards)
            {
                CardData targetCard = buffCard;
                // The same two lists are reused for every card; GetUnitsInUseArea clears them
                // first. Because these cards deal no damage, no line-of-fire trace is done.
                GetUnitsInCardUseArea(targetCard, enemies, allies);
                int targetCount = enemies.Count((ServerUnit unit) => targetCard.IsValidTarget(_unit, unit) && targetCard.IsUsefulForTarget(_unit, unit)) + allies.Count((ServerUnit unit) => targetCard.IsValidTarget(_unit, unit) && targetCard.IsUsefulForTarget(_unit, unit)) + ((!targetCard.IsValidTarget(_unit, _unit) || !targetCard.IsUsefulForTarget(_unit, _unit)) ? 0 : 1);
                if (targetCount == 0)
                {
                    continue;
                }
                float weight = targetCount * weightPerTarget;
                int cardIndex = _unit.GetHand().IndexOf(targetCard);
                decisions.Add(CreateUseDecision(weight, cardIndex, targetCard.id, _unit.GetCell()));
            }
            return decisions;
        }

        /// <summary>
        /// Human teams only. Does nothing while any equipment slot holds a card with ammo;
        /// otherwise equips the best-scoring active-equip weapon from hand into the first empty
        /// slot, or returns null when every slot is taken.
        /// </summary>
        protected Decision EquipSomething(float weightCoeff)
        {
            if (!IsHuman())
            {
                return null;
            }
            bool hasLoadedWeapon = false;
            ServerUnit.EquipmentSlot[] equipment = _unit.GetEquipment();
            foreach (ServerUnit.EquipmentSlot slot in equipment)
            {
                // The flag is overwritten on each slot and the loop stops at the first loaded one,
                // so it ends true if any slot is loaded.
                hasLoadedWeapon = slot.HasCard() && slot.HasAmmo();
                if (hasLoadedWeapon)
                {
                    break;
                }
            }
            if (hasLoadedWeapon)
            {
                return null;
            }
            List<CardData> weaponCards = new List<CardData>(_unit.GetHand().Where((CardData card) => card.IsActiveEquip() && card.IsWeapon()));
            CardData bestWeapon = null;
            float bestScore = float.MinValue;
            foreach (CardData weaponCard in weaponCards)
            {
                if (weaponCard.weapon == null)
                {
                    continue;
                }
                // Score is damage (×0.75 for melee) plus overwatch percent, max range and ammo
                // capacity. Example: melee damage 10 gives 7.5, plus overwatch 20, range 1 and
                // capacity 3, for 31.5.
                float score = weaponCard.GetDamage();
                if (weaponCard.weapon.attackRange == WeaponData.AttackRange.Melee)
                {
                    score *= 0.75f;
                }
                score += weaponCard.GetOverwatchPercent();
                score += weaponCard.MaxRange();
                score += weaponCard.ammoCapacity;
                if (score > bestScore)
                {
                    bestWeapon = weaponCard;
                    bestScore = score;
                }
            }
            if (bestWeapon == null)
            {
                return null;
            }
            float weight = 100f * weightCoeff;
            int freeSlot = 0;
            ServerUnit.EquipmentSlot[] slots = _unit.GetEquipment();
            // Empty loop body: the header alone advances freeSlot to the first slot without a
            // card.
            for (freeSlot = 0; freeSlot < slots.Length && slots[freeSlot].HasCard(); freeSlot++)
            {
            }
            if (freeSlot >= slots.Length)
            {
                return null;
            }
            // Action code 3 is the equip request; equipSlot names the target slot.
            Decision decision = new Decision(weight, new UseCardRequest
            {
                action = 3,
                cardIndex = _unit.GetHand().IndexOf(bestWeapon),
                cardId = bestWeapon.id,
                equipSlot = freeSlot,
                unitId = _unit.id,
                cardsInHand = _unit.GetCardsIdsFromHand()
            });
            return decision;
        }

        /// <summary>
        /// Human teams only. Finds the first equipment slot with a weapon card and no ammo, and
        /// proposes loading it from a hand card whose weapon has the same ammo type; later empty
        /// slots are not examined once one produces a decision.
        /// </summary>
        protected Decision ReloadSomething(float weightCoeff)
        {
            if (!IsHuman())
            {
                return null;
            }
            ServerUnit.EquipmentSlot[] equipment = _unit.GetEquipment();
            int slotIndex = 0;
            Decision result = null;
            for (slotIndex = 0; slotIndex < equipment.Length; slotIndex++)
            {
                if (!equipment[slotIndex].HasCard() || equipment[slotIndex].HasAmmo() || equipment[slotIndex].card.weapon == null)
                {
                    continue;
                }
                CardData equippedCard = equipment[slotIndex].card;
                CardData bestAmmoCard = null;
                float bestScore = 0f;
                foreach (CardData ammoCard in _unit.GetHand().Where((CardData c) => c.weapon != null && c.weapon.ammoType == equippedCard.weapon.ammoType))
                {
                    // Score is the equipped damage over the ammo card's damage, plus 1 for an
                    // active-equip ammo card, plus the equipped effort over the ammo card's
                    // effort. Example: 10/5 = 2, +1, +2/1 = 2, total 5. Only scores above 0 can be
                    // chosen.
                    float score = (float)equippedCard.GetDamage() / (float)ammoCard.GetDamage();
                    score += (ammoCard.IsActiveEquip() ? 1f : 0f);
                    score += (float)equippedCard.effort / (float)ammoCard.effort;
                    if (score > bestScore)
                    {
                        bestAmmoCard = ammoCard;
                        bestScore = score;
                    }
                }
                if (bestAmmoCard == null)
                {
                    continue;
                }
                float weight = 100f * weightCoeff;
                // Action code 4 is the reload request for the slot at slotIndex.
                result = new Decision(weight, new UseCardRequest
                {
                    action = 4,
                    cardIndex = _unit.GetHand().IndexOf(bestAmmoCard),
                    cardId = bestAmmoCard.id,
                    equipSlot = slotIndex,
                    unitId = _unit.id,
                    cardsInHand = _unit.GetCardsIdsFromHand()
                });
                break;
            }
            return result;
        }

        //
        // Data getters.
        //

        protected void GetUnitsInCardUseArea(CardData card, List<ServerUnit> enemies, List<ServerUnit> allies)
        {
            // Uses the unit's own cell and facing.
            GetUnitsInCardUseArea(card, _unit.GetCell(), _unit.direction, enemies, allies);
        }

        protected void GetUnitsInCardUseArea(CardData card, CellData cell, ServerUnit.Direction direction, List<ServerUnit> enemies, List<ServerUnit> allies)
        {
            // Line of fire is checked only for damaging cards.
            GetUnitsInUseArea(card.areaType, card.MinRange(), card.MaxRange(), cell, direction, enemies, allies, card.HasDamage());
        }

        protected void GetUnitsInUseArea(CardData.AreaType areaType, int minRange, int maxRange, List<ServerUnit> enemies, List<ServerUnit> allies, bool checkShootable = true)
        {
            // Uses the unit's own cell and facing.
            GetUnitsInUseArea(areaType, minRange, maxRange, _unit.GetCell(), _unit.direction, enemies, allies, checkShootable);
        }

        /// <summary>
        /// Collects units inside an area of the given type launched from each front cell of the
        /// unit placed at cell. Either list may be null to skip that side; both are cleared first.
        /// Self, untargetable, dead and units outside AI interaction are skipped, and with
        /// checkShootable a bullet trace from cell (not the front cell) must pass map.IsShootable.
        /// </summary>
        protected void GetUnitsInUseArea(CardData.AreaType areaType, int minRange, int maxRange, CellData cell, ServerUnit.Direction direction, List<ServerUnit> enemies, List<ServerUnit> allies, bool checkShootable = true)
        {
            UnitAndLevelNullCheck();
            CellMapData map = _level.map;
            if (enemies != null)
            {
                enemies.Clear();
            }
            if (allies != null)
            {
                allies.Clear();
            }
            Area area = AreaFactory.Create(areaType);
            foreach (CellData frontCell in _unit.GetFrontCells(cell))
            {
                // The same area object is re-initialised for each front cell, so a unit seen from
                // several front cells is only added once thanks to the Contains checks below.
                area.Init(frontCell.i, frontCell.j, direction, minRange, maxRange, false);
                area.PrepareForIterate();
                int i;
                int j;
                while (area.GetNextCell(out i, out j))
                {
                    CellData targetCell = map.GetCellData(i, j);
                    if (targetCell == null)
                    {
                        continue;
                    }
                    ServerUnit occupant = targetCell.occupant;
                    if (occupant == null || occupant == _unit || !occupant.IsTargetable() || occupant.IsDead() || !occupant.CanInteractWithAI())
                    {
                        continue;
                    }

                    if (checkShootable)
                    {
                        if (!BulletTracer.Trace(cell.i, cell.j, targetCell.i, targetCell.j, map.IsShootable))
                        {
                            continue;
                        }
                    }

                    if (enemies != null)
                    {
                        if (occupant.team != _unit.team && !enemies.Contains(occupant))
                        {
                            enemies.Add(occupant);
                        }
                    }
                    if (allies != null)
                    {
                        if (occupant.team == _unit.team && !allies.Contains(occupant))
                        {
                            allies.Add(occupant);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Expected damage as a percentage of the target's current health. Example: damage 20 at
        /// accuracy 80 is 16; a defended target without defence ignore gives 11.2; over health 40
        /// that is 28. Returns 0 for non-damaging cards, invalid targets and dead targets.
        /// </summary>
        protected float GetFatalWoundPercent(CardData card, ServerUnit target)
        {
            UnitAndLevelNullCheck();
            if (!card.HasDamage() || !card.IsValidTarget(_unit, target))
            {
                return 0f;
            }
            if (target.IsDead())
            {
                return 0f;
            }
            int damage = card.GetDamage();
            int health = target.health;
            float wound = (float)damage * (card.accuracy / 100f);
            if (target.HasDefence() && !card.IsIgnoreDefence())
            {
                wound *= 0.70f;
            }
            wound /= (float)health;
            return wound * 100f;
        }

        protected IEnumerable<ServerUnit> GetEnemies()
        {
            UnitAndLevelNullCheck();
            // Lazily filtered, so each enumeration reads the level's unit list as it is at that
            // moment.
            return _level.units.Where((ServerUnit u) => u.CanInteractWithAI() && u.team != _unit.team);
        }

        /// <summary>
        /// Rebuilds the threat map: the widest attack area of each enemy at its cell and facing,
        /// plus the death-card areas of grenades from other teams and of mines from the unit's own
        /// team. Must run before CalculateCellSafety for current results.
        /// </summary>
        protected void BuildDangerousAreas()
        {
            UnitAndLevelNullCheck();
            _dangerousAreas.Clear();
            foreach (ServerUnit enemy in GetEnemies())
            {
                CardData cardWithLargestAttackArea = GetCardWithLargestAttackArea(enemy);
                if (cardWithLargestAttackArea == null)
                {
                    continue;
                }
                Area area = AreaFactory.Create(cardWithLargestAttackArea.areaType);
                area.Init(enemy.GetCell().i, enemy.GetCell().j, enemy.direction, cardWithLargestAttackArea.MinRange(), cardWithLargestAttackArea.MaxRange());
                _dangerousAreas.Add(area);
            }
            foreach (ServerUnit grenade in _level.units.Where((ServerUnit obj) => obj.IsGrenade() && obj.team != _unit.team))
            {
                if (grenade.deathCard == null || !grenade.deathCard.IsWeapon())
                {
                    continue;
                }
                Area grenadeArea = AreaFactory.Create(grenade.deathCard.areaType);
                grenadeArea.Init(grenade.GetCell().i, grenade.GetCell().j, grenade.direction, grenade.deathCard.MinRange(), grenade.deathCard.MaxRange());
                _dangerousAreas.Add(grenadeArea);
            }
            foreach (ServerUnit mine in _level.units.Where((ServerUnit obj) => obj.IsMine() && obj.team == _unit.team))
            {
                if (mine.deathCard == null || !mine.deathCard.IsWeapon())
                {
                    continue;
                }
                Area mineArea = AreaFactory.Create(mine.deathCard.areaType);
                mineArea.Init(mine.GetCell().i, mine.GetCell().j, mine.direction, mine.deathCard.MinRange(), mine.deathCard.MaxRange());
                _dangerousAreas.Add(mineArea);
            }
        }

        /// <summary>
        /// Among the unit's ready weapon cards that are also use cards, prefers the one with the
        /// widest range span (max minus min). A wider card replaces the current best only if it has
        /// the same area type or is a ranged line, and a ranged line always replaces a flamer.
        /// </summary>
        protected CardData GetCardWithLargestAttackArea(ServerUnit unit)
        {
            Dictionary<int, CardData> cardsForImmediateAttack = GetCardsForImmediateAttack(unit);
            CardData bestCard = null;
            foreach (KeyValuePair<int, CardData> item in cardsForImmediateAttack)
            {
                CardData card = item.Value;
                if (!card.IsUse() || !card.IsWeapon())
                {
                    continue;
                }
                bool isBetter = bestCard == null;
                if (bestCard != null)
                {
                    isBetter |= (card.MaxRange() - card.MinRange() > bestCard.MaxRange() - bestCard.MinRange() && (card.areaType == bestCard.areaType || card.areaType == CardData.AreaType.RangedLine));
                    isBetter |= (bestCard.areaType == CardData.AreaType.Flamer && card.areaType == CardData.AreaType.RangedLine);
                }
                if (isBetter)
                {
                    bestCard = card;
                }
            }
            return bestCard;
        }

        /// <summary>
        /// Collects weapons usable right now: hand use-cards keyed by hand position, and loaded
        /// active-equip weapons in equipment keyed from 6 by slot number. The keys are the
        /// cardIndex values sent in requests.
        /// </summary>
        protected Dictionary<int, CardData> GetCardsForImmediateAttack(ServerUnit unit)
        {
            Dictionary<int, CardData> cards = new Dictionary<int, CardData>();
            int index = 0;
            unit.GetHand().ForEach(delegate (CardData card)
            {
                if (card.IsUse() && card.IsWeapon())
                {
                    cards[index] = card;
                }
                index++;
            });
            index = 6;
            Array.ForEach(unit.GetEquipment(), delegate (ServerUnit.EquipmentSlot slot)
            {
                if (slot.HasCard() && slot.HasAmmo() && slot.card.IsActiveEquip() && slot.card.IsWeapon())
                {
                    cards[index] = slot.card;
                }
                index++;
            });
            return cards;
        }

        /// <summary>
        /// Same keying as GetCardsForImmediateAttack, but collects cards that can serve as a move
        /// or jump; equipped ones need a card, ammo and active equip.
        /// </summary>
        protected Dictionary<int, CardData> GetCardsForMoveDictionary()
        {
            Dictionary<int, CardData> cards = new Dictionary<int, CardData>();
            int index = 0;
            _unit.GetHand().ForEach(delegate (CardData card)
            {
                if (card.CanBeUsedAsMove() || card.IsJump())
                {
                    cards[index] = card;
                }
                index++;
            });
            index = 6;
            Array.ForEach(_unit.GetEquipment(), delegate (ServerUnit.EquipmentSlot slot)
            {
                if (slot.HasCard() && slot.HasAmmo() && slot.card.IsActiveEquip())
                {
                    if (slot.card.CanBeUsedAsMove() || slot.card.IsJump())
                    {
                        cards[index] = slot.card;
                    }
                }
                index++;
            });
            return cards;
        }

        /// <summary>
        /// Starts at 100 and subtracts 100/N for each of the N dangerous areas containing the cell.
        /// Example: 4 areas, cell inside 2, gives 50. With no areas the loop does not run and the
        /// result is 100.
        /// </summary>
        protected float CalculateCellSafety(CellData cell)
        {
            float safety = 100f;
            float areaPenalty = 100f / (float)_dangerousAreas.Count;
            foreach (Area area in _dangerousAreas)
            {
                if (area.IsInside(cell.i, cell.j))
                {
                    safety -= areaPenalty;
                }
            }
            return GameUtils.Clamp(safety, 0f, 100f);
        }

        /// <summary>
        /// Tries every card in every direction from Up through Left at this cell and keeps the best
        /// weight and its direction. When nothing scores above 0 the outputs stay weight 0 and
        /// direction Down.
        /// </summary>
        protected void CalculateCellWeightForAttack(CellData cell, Dictionary<int, CardData> cards, out float weight, out ServerUnit.Direction direction, float woundWeightCoeff = 1f, float cellSafetyWeightCoeff = 1f, float keepDistanceToEnemyWeightCoeff = 1f, float enemiesInUseAreaWeightCoeff = 1f)
        {
            weight = 0f;
            direction = ServerUnit.Direction.Down;
            foreach (KeyValuePair<int, CardData> item in cards)
            {
                CardData card = item.Value;
                for (ServerUnit.Direction d = ServerUnit.Direction.Up; d <= ServerUnit.Direction.Left; d++)
                {
                    ServerUnit bestEnemy;
                    float cellWeight = CalculateCellWeightForAttack(card, cell, d, out bestEnemy, woundWeightCoeff, cellSafetyWeightCoeff, keepDistanceToEnemyWeightCoeff, enemiesInUseAreaWeightCoeff);
                    if (cellWeight > weight)
                    {
                        weight = cellWeight;
                        direction = d;
                    }
                }
            }
        }

        /// <summary>
        /// Scores the card from the unit's current cell and facing.
        /// </summary>
        protected float CalculateCellWeightForAttack(CardData card, out ServerUnit bestEnemy, float woundWeightCoeff = 1f, float cellSafetyWeightCoeff = 1f, float keepDistanceToEnemyWeightCoeff = 1f, float enemiesInUseAreaWeightCoeff = 1f)
        {
            UnitAndLevelNullCheck();
            return CalculateCellWeightForAttack(card, _unit.GetCell(), _unit.direction, out bestEnemy, woundWeightCoeff, cellSafetyWeightCoeff, keepDistanceToEnemyWeightCoeff, enemiesInUseAreaWeightCoeff);
        }

        /// <summary>
        /// Weight of attacking with this card from cell facing direction. Zero when allies in the
        /// area outnumber enemies or no wound is expected. Otherwise wound weight (summed over
        /// enemies for all-target cards, else the largest), plus cell safety, plus the nearest
        /// enemy's distance as a percent of max range clamped to 100, plus the enemy count, plus 1
        /// for an active-equip card, each term scaled by its coefficient.
        /// </summary>
        protected float CalculateCellWeightForAttack(CardData card, CellData cell, ServerUnit.Direction direction, out ServerUnit bestEnemy, float woundWeightCoeff = 1f, float cellSafetyWeightCoeff = 1f, float keepDistanceToEnemyWeightCoeff = 1f, float enemiesInUseAreaWeightCoeff = 1f)
        {
            bestEnemy = null;
            if (!card.IsWeapon())
            {
                throw new Exception("Card " + card + " not for attack!");
            }
            float weight = 0f;
            List<ServerUnit> enemies = new List<ServerUnit>();
            List<ServerUnit> allies = new List<ServerUnit>();
            GetUnitsInCardUseArea(card, cell, direction, enemies, allies);
            if (allies.Count > enemies.Count)
            {
                return 0f;
            }
            float woundWeight = 0f;
            foreach (ServerUnit enemy in enemies)
            {
                float fatalWoundPercent = GetFatalWoundPercent(card, enemy);
                if (_level.IsPvp() && enemy.IsMainHero())
                {
                    fatalWoundPercent *= 1.5f;
                }
                if (card.AffectAllTargets())
                {
                    woundWeight += fatalWoundPercent;
                    bestEnemy = enemy;
                }
                else if (fatalWoundPercent > woundWeight)
                {
                    woundWeight = fatalWoundPercent;
                    bestEnemy = enemy;
                }
            }
            weight += woundWeight * woundWeightCoeff;
            // A woundWeightCoeff of 0 therefore makes every attack score 0, whatever the other
            // coefficients.
            if (weight == 0f)
            {
                bestEnemy = null;
                return weight;
            }
            weight += CalculateCellSafety(cell) * cellSafetyWeightCoeff;
            int minDistance = int.MaxValue;
            foreach (ServerUnit target in enemies)
            {
                int distance = AIUtils.Distance(cell, target.GetCell());
                if (distance < minDistance)
                {
                    minDistance = distance;
                }
            }
            // Example: wound 28, safety 50, nearest enemy 2 cells with max range 4 gives 50, one
            // enemy and an equipped weapon: 28 + 50 + 50 + 1 + 1 = 130 with all coefficients 1.
            float distancePercent = (float)minDistance / (float)card.MaxRange() * 100f;
            weight += GameUtils.Clamp(distancePercent, 0f, 100f) * keepDistanceToEnemyWeightCoeff;
            weight += (float)enemies.Count * enemiesInUseAreaWeightCoeff;
            weight += (card.IsActiveEquip() ? 1f : 0f);
            return weight;
        }

        /// <summary>
        /// Plans a move toward enemy with moveCard and returns the cell to stop at, or null. The
        /// weight is the chosen cell's safety plus the best wound any hand card could deal (×1.5
        /// for a PvP main hero) minus 2 per turn needed. reachAttackDistance reports that the path
        /// length already falls within the attack range, in which case no cell is returned.
        /// </summary>
        protected CellData CalculateWeightForRunToEnemy(ServerUnit enemy, CardData moveCard, int minAttackRange, int maxAttackRange, out float weight, out ServerUnit.Direction direction, out bool reachAttackDistance, bool needToReachInOneTurn = false)
        {
            weight = 0f;
            direction = ServerUnit.Direction.Down;
            reachAttackDistance = false;
            CellData targetCell = AIUtils.GetNearestFreeCell(_unit, enemy);
            if (targetCell == null)
            {
                targetCell = enemy.GetCell();
            }
            bool pathWasAltered = false;
            CellPath cellPath = PathFinder.FindPath(_level, _unit, _unit.GetCell(), targetCell);
            if (cellPath == null)
            {
                pathWasAltered = true;
                // Retry with extra path-finder options; a path found this way may pass cells the
                // unit cannot stand on, which the walking branch below trims.
                cellPath = PathFinder.FindPath(_level, _unit, _unit.GetCell(), targetCell, moveCard.IsJump(), -1, true);
            }
            if (cellPath == null)
            {
                return null;
            }
            int movePoints = moveCard.GetMovePointsOrJumpRange(_unit);
            // Turns to reach: the path cost left after this card's points, divided by the unit's
            // move points and rounded up, plus one turn for the card itself when it gives points.
            // Example: cost 10, card 4, unit move points 3: ceil(6/3) = 2, plus 1, is 3.
            float turnsToReach = (float)Math.Ceiling((float)(cellPath.TotalCost - movePoints) / (float)_unit.movePoints) + ((movePoints <= 0) ? 0f : 1f);
            if (needToReachInOneTurn)
            {
                if (turnsToReach > _unit.GetActionsCount() || pathWasAltered)
                {
                    weight = 0f;
                    return null;
                }
            }
            List<CellData> pathCells = new List<CellData>();
            List<CellData> fullPath = new List<CellData>();
            foreach (CellData pathCell in cellPath)
            {
                pathCells.Add(pathCell);
                fullPath.Add(pathCell);
            }
            // Drops the unit's own cell so the count is the number of steps; fullPath keeps it for
            // the facing lookups below.
            pathCells.RemoveAt(0);
            if (pathCells.Count >= minAttackRange && pathCells.Count <= maxAttackRange)
            {
                reachAttackDistance = true;
                return null;
            }
            // For a walk on an altered path, cut the path at the first cell the unit cannot
            // occupy.
            if (!moveCard.IsJump() && pathWasAltered)
            {
                int index = 0;
                foreach (CellData stepCell in pathCells)
                {
                    if (!GameUtils.CanUnitOccupyCell(stepCell, _unit))
                    {
                        pathCells.RemoveRange(index, pathCells.Count - index);
                        break;
                    }
                    index++;
                }
            }
            // Only the first movePoints steps can be taken with this card.
            if (pathCells.Count > movePoints)
            {
                pathCells.RemoveRange(movePoints, pathCells.Count - movePoints);
            }
            CellData bestCell = null;
            List<ServerUnit> unitsInArea = new List<ServerUnit>();
            foreach (CellData candidate in pathCells)
            {
                // After the decrement, movePoints is the count of points left on reaching this
                // candidate.
                movePoints--;
                if (moveCard.IsJump() && (!GameUtils.CanUnitOccupyCell(candidate, _unit) || !BulletTracer.TraceNullAndJumpOver(_unit.GetCell().i, _unit.GetCell().j, candidate.i, candidate.j, _level.map.IsExistAndCanJumpOver)))
                {
                    continue;
                }
                float safety = CalculateCellSafety(candidate);
                // The >= makes the later of equally safe cells win, keeping the unit moving
                // forward.
                if (movePoints >= 0 && safety >= weight)
                {
                    bestCell = candidate;
                    weight = safety;
                }
                ServerUnit.Direction attackDirection = ServerUnit.Direction.Up;
                int maxUnitsInArea = 0;
                // With maxAttackRange 0 (as for power-ups) no direction is scanned and the loop
                // only stops on exhausted move points.
                for (ServerUnit.Direction d = ServerUnit.Direction.Up; (d <= ServerUnit.Direction.Left && maxAttackRange > 0); d++)
                {
                    GetUnitsInUseArea(CardData.AreaType.RangedLine, minAttackRange, maxAttackRange, candidate, d, unitsInArea, null);
                    if (unitsInArea.Count > maxUnitsInArea)
                    {
                        maxUnitsInArea = unitsInArea.Count;
                        attackDirection = d;
                    }
                }
                // Stop at the first candidate from which an enemy is in range, or where the card's
                // points run out.
                if (movePoints == 0 || maxUnitsInArea > 0)
                {
                    if (bestCell != null)
                    {
                        direction = attackDirection;
                        if (maxUnitsInArea == 0)
                        {
                            // With actions to spare, face along the path into bestCell, from the
                            // previous path cell or from the unit's cell.
                            if (_unit.GetActionsCount() > 1)
                            {
                                CellData cell = _unit.GetCell();
                                if (pathCells.Count > 1)
                                {
                                    int bestIndex = pathCells.IndexOf(bestCell);
                                    if (bestIndex > 0)
                                    {
                                        cell = pathCells[bestIndex - 1];
                                    }
                                }
                                if (cell != null)
                                {
                                    direction = GameUtils.GetDirection(cell, bestCell);
                                }
                            }
                            else
                            {
                                int bestPathIndex = fullPath.FindIndex((CellData obj) => obj == bestCell);
                                // If the rest of the path from bestCell is short enough for the
                                // enemy or the unit to cover, face the target; otherwise face the
                                // path cell unit.movePoints ahead, an index the failed test keeps
                                // inside fullPath.
                                if (fullPath.Count - bestPathIndex <= enemy.movePoints || fullPath.Count - bestPathIndex <= _unit.movePoints)
                                {
                                    direction = GameUtils.GetDirection(bestCell, targetCell);
                                }
                                else
                                {
                                    direction = GameUtils.GetDirection(bestCell, fullPath[bestPathIndex + _unit.movePoints]);
                                }
                            }
                        }
                    }
                    break;
                }
            }
            if (bestCell == null)
            {
                return null;
            }
            float bestWound = 0f;
            foreach (CardData handCard in _unit.GetHand())
            {
                float fatalWoundPercent = GetFatalWoundPercent(handCard, enemy);
                if (fatalWoundPercent > bestWound)
                {
                    bestWound = fatalWoundPercent;
                }
            }
            if (_level.IsPvp() && enemy.IsMainHero())
            {
                bestWound *= 1.5f;
            }
            weight += bestWound;
            weight -= turnsToReach * 2f;
            return bestCell;
        }

        /// <summary>
        /// Weights the first six hand cards for discarding: 100 for move or jump cards, 80 for
        /// cards that cannot act as a move, and a random value from GameUtils.Random(70f) for the
        /// rest. Higher weights are dropped first.
        /// </summary>
        protected virtual List<float> CalculateCardsDiscardWeight(List<CardData> cards)
        {
            List<float> weights = new List<float>();
            foreach (CardData card in cards)
            {
                float weight = 0f;
                if (card.IsMove() || card.IsJump())
                {
                    weight = 100f;
                }
                else if (!card.CanBeUsedAsMove() && !card.IsJump())
                {
                    weight = 80f;
                }
                else
                {
                    weight = GameUtils.Random(70f);
                }
                weights.Add(weight);
                if (weights.Count >= 6)
                {
                    break;
                }
            }
            return weights;
        }

        /// <summary>
        /// Groups move cards by move points (or jump range) and jump flag, so cards reaching the
        /// same cells are evaluated once; within a group a card id is kept only once.
        /// </summary>
        protected List<CardsToMove> SplitMoveCardsByCat(Dictionary<int, CardData> cardsForMoveDictionary)
        {
            UnitAndLevelNullCheck();
            List<CardsToMove> groups = new List<CardsToMove>();
            foreach (KeyValuePair<int, CardData> item in cardsForMoveDictionary)
            {
                CardData card = item.Value;
                if (!card.CanBeUsedAsMove() && !card.IsJump())
                {
                    continue;
                }
                CardsToMove cardsToMove = groups.Find(delegate (CardsToMove o)
                {
                    bool result = false;
                    if (o.movePoints == card.GetMovePointsOrJumpRange(_unit) && o.isJump == card.IsJump())
                    {
                        result = true;
                    }
                    return result;
                });
                if (cardsToMove != null)
                {
                    if (!cardsToMove.cards.Exists((CardData o) => o.id == card.id))
                    {
                        cardsToMove.cards.Add(card);
                    }
                    continue;
                }
                cardsToMove = new CardsToMove();
                cardsToMove.movePoints = card.GetMovePointsOrJumpRange(_unit);
                cardsToMove.isJump = card.IsJump();
                cardsToMove.cards.Add(card);
                groups.Add(cardsToMove);
            }
            return groups;
        }

        /// <summary>
        /// Prefers pure move or jump cards: the cheapest by effort, except that any jump card
        /// always replaces the current best, so the last jump card listed wins. Only if none exist
        /// does it take the cheapest card usable as a move; equal effort keeps the earlier card.
        /// </summary>
        protected virtual CardData ChooseBestCardForMove(List<CardData> cards)
        {
            CardData bestCard = null;
            foreach (CardData card in cards)
            {
                if ((card.IsMove() || card.IsJump()) && (bestCard == null || card.effort < bestCard.effort || card.IsJump()))
                {
                    bestCard = card;
                }
            }
            if (bestCard == null)
            {
                foreach (CardData card2 in cards)
                {
                    if (card2.CanBeUsedAsMove() && (bestCard == null || card2.effort < bestCard.effort))
                    {
                        bestCard = card2;
                    }
                }
            }
            return bestCard;
        }

        /// <summary>
        /// Same rules as the list overload, applied in the dictionary's enumeration order.
        /// </summary>
        protected virtual CardData ChooseBestCardForMove(Dictionary<int, CardData> cards)
        {
            CardData bestCard = null;
            foreach (KeyValuePair<int, CardData> card in cards)
            {
                if ((card.Value.IsMove() || card.Value.IsJump()) && (bestCard == null || card.Value.effort < bestCard.effort || card.Value.IsJump()))
                {
                    bestCard = card.Value;
                }
            }
            if (bestCard == null)
            {
                foreach (KeyValuePair<int, CardData> card2 in cards)
                {
                    if (card2.Value.CanBeUsedAsMove() && (bestCard == null || card2.Value.effort < bestCard.effort))
                    {
                        bestCard = card2.Value;
                    }
                }
            }
            return bestCard;
        }

        /// <summary>
        /// Cells the unit could end on with this card; the start cell is always included. Jumps use
        /// the card's area from the unit's facing and keep cells that exist, can be occupied and
        /// pass the jump-over trace.
        /// </summary>
        protected List<CellData> GetReachableCells(CardData card)
        {
            UnitAndLevelNullCheck();
            List<CellData> cells = new List<CellData>();
            int range = card.GetMovePointsOrJumpRange(_unit);
            CellMapData map = _level.map;
            CellData startCell = _unit.GetCell();
            cells.Add(startCell);
            if (card.IsJump())
            {
                Area area = AreaFactory.Create(card.areaType);
                area.Init(startCell.i, startCell.j, _unit.direction, 0, range);
                area.PrepareForIterate();
                int i;
                int j;
                while (area.GetNextCell(out i, out j))
                {
                    CellData targetCell = map.GetCellData(i, j);
                    if (targetCell == null || !GameUtils.CanUnitOccupyCell(targetCell, _unit) || !BulletTracer.TraceNullAndJumpOver(startCell.i, startCell.j, targetCell.i, targetCell.j, map.IsExistAndCanJumpOver))
                    {
                        continue;
                    }
                    cells.Add(targetCell);
                }
            }
            else
            {
                // Breadth-first walk over the four grid neighbours. cellsLeftInLayer counts cells
                // left in the current distance layer; when it runs out, range drops by one, so
                // each cell is reached at its step distance. Example: range 1 adds the occupiable
                // neighbours but does not expand them.
                List<CellData> visited = new List<CellData>();
                List<CellData> queue = new List<CellData>();
                bool isStart = true;
                int cellsLeftInLayer = 1;
                queue.Add(startCell);
                visited.Add(startCell);
                while (queue.Count > 0)
                {
                    CellData current = queue[0];
                    queue.RemoveAt(0);
                    if (cellsLeftInLayer-- == 0)
                    {
                        range--;
                        cellsLeftInLayer = queue.Count;
                    }
                    // Blocked cells are neither added nor expanded, but this check comes after the
                    // layer counter update so the layer counts stay right.
                    if (!isStart && !GameUtils.CanUnitOccupyCell(current, _unit))
                    {
                        continue;
                    }
                    if (!isStart)
                    {
                        cells.Add(current);
                    }
                    if (range == 0)
                    {
                        continue;
                    }
                    isStart = false;
                    CellData neighbour = map.GetCellData(current.i + 1, current.j);
                    if (neighbour != null && !visited.Contains(neighbour))
                    {
                        queue.Add(neighbour);
                        visited.Add(neighbour);
                    }
                    neighbour = map.GetCellData(current.i - 1, current.j);
                    if (neighbour != null && !visited.Contains(neighbour))
                    {
                        queue.Add(neighbour);
                        visited.Add(neighbour);
                    }
                    neighbour = map.GetCellData(current.i, current.j + 1);
                    if (neighbour != null && !visited.Contains(neighbour))
                    {
                        queue.Add(neighbour);
                        visited.Add(neighbour);
                    }
                    neighbour = map.GetCellData(current.i, current.j - 1);
                    if (neighbour != null && !visited.Contains(neighbour))
                    {
                        queue.Add(neighbour);
                        visited.Add(neighbour);
                    }
                }
            }
            return cells;
        }

        /// <summary>
        /// Max range is the widest among the unit's immediate attack cards; min range starts at 0
        /// and only falls for a negative card minimum. Both stay 0 with no attack cards.
        /// </summary>
        protected void GetCurrentAttackRage(ServerUnit unit, out int minAttackRange, out int maxAttackRange)
        {
            Dictionary<int, CardData> cardsForImmediateAttack = GetCardsForImmediateAttack(unit);
            minAttackRange = 0;
            maxAttackRange = 0;
            foreach (KeyValuePair<int, CardData> item in cardsForImmediateAttack)
            {
                CardData card = item.Value;
                if (card.MinRange() < minAttackRange)
                {
                    minAttackRange = card.MinRange();
                }
                if (card.MaxRange() > maxAttackRange)
                {
                    maxAttackRange = card.MaxRange();
                }
            }
        }

        //
        // Operation creation stuff.
        //

        protected Decision CreateMoveToDecision(float weight, int cardIndex, CellData targetCell, ServerUnit.Direction direction, CardData card)
        {
            // Action code 1 is the move request, carrying the destination cell and the facing as
            // its int value.
            Decision result = new Decision(weight, new UseCardRequest
            {
                action = 1,
                cardIndex = cardIndex,
                cardId = card.id,
                targetCellI = targetCell.i,
                targetCellJ = targetCell.j,
                moveDirection = (int)direction,
                unitId = _unit.id,
                cardsInHand = _unit.GetCardsIdsFromHand()
            });
            return result;
        }

        protected Decision CreateUseDecision(float weight, int cardIndex, int cardId, CellData targetCell)
        {
            // -1 unless a weapon is used by a unit that can use rage; then the value is the random
            // rage level times 25, e.g. level 2 gives 50.
            int qtePercent = -1;
            CardData card = _unit.GetCard(cardIndex);
            if (card != null && card.IsWeapon() && _unit.CanUseRage())
            {
                int rageLevel = GameUtils.RandomRange(1, 4);
                qtePercent = rageLevel * 25;
            }
            // Action code 2 is the use request, aimed at targetCell.
            Decision result = new Decision(weight, new UseCardRequest
            {
                action = 2,
                cardIndex = cardIndex,
                cardId = cardId,
                targetCellI = targetCell.i,
                targetCellJ = targetCell.j,
                qtePercent = qtePercent,
                unitId = _unit.id,
                cardsInHand = _unit.GetCardsIdsFromHand()
            });
            return result;
        }

        /// <summary>
        /// Finds the card by id as a use card in hand, or else as an active-equip card in equipment
        /// with the slot offset by 6, and proposes using it on the unit's own cell at weight 100.
        /// Null when not found.
        /// </summary>
        protected Decision UseSpecialCard(int cardId)
        {
            UnitAndLevelNullCheck();
            int cardIndex = _unit.GetHand().FindIndex((CardData card) => card.id == cardId && card.IsUse());
            if (cardIndex == -1)
            {
                cardIndex = Array.FindIndex(_unit.GetEquipment(), (ServerUnit.EquipmentSlot slot) => slot.HasCard() && slot.card.id == cardId && slot.card.IsActiveEquip());
                if (cardIndex != -1)
                {
                    cardIndex += 6;
                }
            }
            Decision result = null;
            if (cardIndex != -1)
            {
                result = CreateUseDecision(100f, cardIndex, cardId, _unit.GetCell());
            }
            return result;
        }

        //
        // Bool stuff
        // 

        protected bool IsHuman()
        {
            // Returns false rather than throwing when the unit or level is not set.
            return _level != null && _unit != null && _level.IsHuman(_unit.team);
        }

        //
        // Misc
        //

        protected class Decision
        {
            public readonly AbstractGameOperation operation;

            public readonly float weight;

            public Decision(float weight, AbstractGameOperation operation)
            {
                this.operation = operation;
                this.weight = weight;
            }
        }

        /// <summary>
        /// A group built by SplitMoveCardsByCat: cards sharing the same move points or jump range
        /// and the same jump flag.
        /// </summary>
        protected class CardsToMove
        {
            public int movePoints;

            public bool isJump;

            public List<CardData> cards = new List<CardData>();
        }

        /// <summary>
        /// Guard used by the helpers that read _unit or _level; throws when SetUnit has not
        /// supplied both.
        /// </summary>
        private void UnitAndLevelNullCheck()
        {
            if (_unit == null)
            {
                throw new Exception("AbstractBehavior : Unit is null");
            }
            if (_level == null)
            {
                throw new Exception("AbstractBehavior : Level is null");
            }
        }
    }
}
