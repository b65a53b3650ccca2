/*
 * Steers a unit to one fixed map cell and, once there, plays one fixed special card. Each turn,
 * CalculateDecisions first asks RunToTargetCell for a move. Only when no move comes back does it
 * try the special card, and discarding is the last resort. RunToTargetCell picks the best movement
 * card, finds a path and trims it to the cells that card can reach. It then returns a single move
 * decision of weight 100 to the furthest usable cell, with a facing chosen for the situation.
 */
using System;
using System.Collections.Generic;
using SelroVan.GameData;
using SelroVan.PathFind;
using SelroVan.Utils;

namespace SelroVan.AI.New
{
    public class IronPriestRhinoBehavior : AbstractBehavior
    {
        /// <summary>
        /// Target coordinates, arrival facing and special card id are fixed for this class;
        /// IsInTargetCell and RunToTargetCell both read them.
        /// </summary>
        private int _targetCellI = 11;
        private int _targetCellJ = 46;
        private ServerUnit.Direction _targetDirection = ServerUnit.Direction.Left;
        private int _specialCardId = 250;

        protected override List<Decision> CalculateDecisions()
        {
            BuildDangerousAreas();

            List<Decision> decisions = new List<Decision>();

            decisions.AddRange(RunToTargetCell());
            if (decisions.Count > 0)
            {
                return decisions;
            }

            //if we are on target cell - use card! else look for best way to get target cell
            if (IsInTargetCell() && !_unit.HasUsedCards())
            {
                // The card is tried only on the target cell and only if the unit has used no cards
                // yet; otherwise the turn falls through to discarding.
                Decision useSpecialCardDecision = UseSpecialCard(_specialCardId);
                if (useSpecialCardDecision != null)
                {
                    decisions.Add(useSpecialCardDecision);
                    return decisions;
                }
            }

            Decision discardDecision = DiscardSomeCards(1f);
            if (discardDecision != null)
            {
                decisions.Add(discardDecision);
            }

            return decisions;
        }

        /// <summary>
        /// Returns an empty list when already on target, when no move card is chosen, or when no
        /// path is found; throws if the map has no target cell.
        /// </summary>
        private List<Decision> RunToTargetCell()
        {
            List<Decision> addedDecisions = new List<Decision>();

            if (IsInTargetCell())
            {
                return addedDecisions;
            }

            CellData targetCell = _level.map.GetCellData(_targetCellI, _targetCellJ);
            if (targetCell == null)
            {
                throw new Exception("Target cell " + _targetCellI + " " + _targetCellJ + " is null!");
            }

            Dictionary<int, CardData> cardsForMove = GetCardsForMoveDictionary();
            CardData card = ChooseBestCardForMove(cardsForMove);
            if (card == null)
            {
                return addedDecisions;
            }

            int maxMove = card.GetMovePointsOrJumpRange(_unit);
            // If the plain search finds no path, a second search with the extra arguments -1 and
            // true is tried before giving up.
            CellPath path = PathFinder.FindPath(_level, _unit, _unit.GetCell(), targetCell, false);
            if (path == null)
            {
                path = PathFinder.FindPath(_level, _unit, _unit.GetCell(), targetCell, false, -1, true);
            }
            if (path == null)
            {
                return addedDecisions;
            }

            List<CellData> movePoints = new List<CellData>();
            foreach (CellData cell in path)
            {
                movePoints.Add(cell);
            }
            // Drops the first path entry so only the cells after it remain as stops.
            movePoints.RemoveAt(0);

            //remove ALL unpassable cells! (enemy units etc)
            if (!card.IsJump())
            {
                // For a walking card the path is cut at the first cell the unit cannot occupy, so
                // no stop lies beyond a blocked cell; jump cards keep all cells and filter
                // landings in the loop below.
                int index = 0;
                foreach (CellData movePoint in movePoints)
                {
                    if (!GameUtils.CanUnitOccupyCell(movePoint, _unit))
                    {
                        movePoints.RemoveRange(index, movePoints.Count - index);
                        break;
                    }
                    index++;
                }
            }

            // Caps the stops at the card's range, e.g. range 3 on a 5-cell list keeps the first 3.
            if (movePoints.Count > maxMove)
            {
                movePoints.RemoveRange(maxMove, movePoints.Count - maxMove);
            }

            CellData resultCell = null;
            ServerUnit.Direction moveDirection = _targetDirection;

            // maxMove counts down once per stop, so it reaches 0 only on the last stop when the
            // list is exactly as long as the range. With a shorter list, e.g. range 4 and 2 stops,
            // the loop ends on the last usable stop and the facing stays the fixed target
            // direction.
            foreach (CellData movePoint in movePoints)
            {
                maxMove--;

                //for jump-move - ignore cells we can't land on or jump to!
                if (card.IsJump() && (!GameUtils.CanUnitOccupyCell(movePoint, _unit) ||
                                      !BulletTracer.TraceNullAndJumpOver(_unit.GetCell().i, _unit.GetCell().j, movePoint.i, movePoint.j, _level.map.IsExistAndCanJumpOver)))
                {
                    // A jump skips stops it cannot land on or trace a jump to, so resultCell stays
                    // at the latest valid one.
                    continue;
                }

                if (maxMove >= 0)
                {
                    resultCell = movePoint;
                }
                if (maxMove == 0)
                {
                    if (resultCell != null)
                    {
                        // By default the unit faces from its stop toward the target.
                        moveDirection = GameUtils.GetDirection(resultCell, targetCell);
                        //move direction vs pvp action - should face attack direction while running!
                        if (_unit.GetActionsCount() > 1 && !ReferenceEquals(resultCell, targetCell))
                        {
                            // With more than one action and short of the target, it faces along
                            // its last step instead, from the previous stop, or from its own cell
                            // when the stop is the first one.
                            CellData fromCell = _unit.GetCell();
                            if (movePoints.Count > 1)
                            {
                                int index = movePoints.IndexOf(resultCell);
                                if (index > 0)
                                {
                                    fromCell = movePoints[index - 1];
                                }
                            }
                            if (fromCell != null)
                            {
                                moveDirection = GameUtils.GetDirection(fromCell, resultCell);
                            }
                        }

                        // Arriving on the target always uses the fixed facing.
                        if (resultCell.Equals(targetCell))
                        {
                            moveDirection = _targetDirection;
                        }
                    }
                    break;
                }
            }
            if (resultCell != null)
            {
                // The decision needs the chosen card's index among the move cards; a negative
                // index produces no decision.
                int bestMoveCardIndex = GetBestMoveCardIndex(card, cardsForMove);
                if (bestMoveCardIndex >= 0)
                {
                    addedDecisions.Add(CreateMoveToDecision(100f, bestMoveCardIndex, resultCell, moveDirection, card));
                }
            }

            return addedDecisions;
        }

        /// <summary>
        /// Compares coordinates, not cell references.
        /// </summary>
        private bool IsInTargetCell()
        {
            CellData currentCell = _unit.GetCell();
            return currentCell.i == _targetCellI && currentCell.j == _targetCellJ;
        }
    }
}
