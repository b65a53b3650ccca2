/*
 * Discards randomly chosen cards of one kind from a target's hand. OnCalculate collects the hand
 * positions of matching cards, shuffles them, keeps at most Num, and stores the count and
 * positions after the common slots. OnUse copies those positions back out and passes them to
 * DropCardsFromHand on a living, movable target. The stored values are positions in the hand as it
 * was during calculation.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SelroVan.GameData;

namespace SelroVan.Actions
{
    public class DropCardsFromHand : Action
    {
        private enum CardActionParam
        {
            Type,
            Num
        }

        /// <summary>
        /// Filter values read from the Type parameter; Any matches every card except the one with
        /// id 1.
        /// </summary>
        private enum CardType
        {
            Any,
            Equip,
            Use,
            Move,
            Weapon
        }

        private enum DropParam
        {
            CardsNum = MaxCommonParamsCount,
            CardIndex,

            MaxParam
        }

        public DropCardsFromHand()
            : base()
        {

        }

        protected override void OnUse()
        {
            ServerUnit targetUnit = _level.FindUnit(_target);

            // If the unit is not movable, neither the drop nor the effect happens.
            if (targetUnit == null || targetUnit.IsDead() || !targetUnit.IsMovable())
                return;

            int cardsNum = _parameters[(int)DropParam.CardsNum];

            if (cardsNum != 0)
            {
                int[] cardsToDrop = new int[cardsNum];
                
                // Copies the stored hand positions out of the slots starting at CardIndex.
                Array.Copy(_parameters, (int)DropParam.CardIndex, cardsToDrop, 0, cardsNum);

                targetUnit.DropCardsFromHand(cardsToDrop);
            }

            PlayEffectOn(targetUnit);
        }

        protected override void OnSetData()
        {

        }

        protected override void OnCalculate()
        {
            ServerUnit targetUnit = _level.FindUnit(_target);

            List<int> cardsToDrop = new List<int>();

            int numCardsToDrop = GetParameter((int)CardActionParam.Num);

            if (targetUnit != null && numCardsToDrop > 0)
            {
                CardType type = (CardType)GetParameter((int)CardActionParam.Type);

                // Shuffling uses a new System.Random rather than GameUtils.Random.
                Random rnd = new System.Random();

                int index = 0;

                // index tracks each card's place in the hand, so the stored values are positions,
                // not card ids.
                targetUnit.GetHand().ForEach(delegate(CardData card)
                {
                    if (NeedDropThisCard(type, card))
                    {
                        cardsToDrop.Add(index);
                    }

                    index++;
                });

                // Random ordering followed by truncation keeps Num of the matches at random: 5
                // matching cards with Num 2 keep 2 random positions.
                cardsToDrop = cardsToDrop.OrderBy(x => rnd.Next()).ToList();

                if (numCardsToDrop < cardsToDrop.Count)
                {
                    cardsToDrop.RemoveRange(numCardsToDrop, cardsToDrop.Count - numCardsToDrop);
                }
            }

            // With no target, or Num of zero or less, the count is stored as 0 and no positions
            // are copied.
            _parameters[(int)DropParam.CardsNum] = cardsToDrop.Count;

            cardsToDrop.CopyTo(_parameters, (int)DropParam.CardIndex);
        }

        protected override int GetMaxParameter()
        {
            // Leaves room for Num positions, the most OnCalculate keeps.
            return (int)DropParam.MaxParam + GetParameter((int)CardActionParam.Num);
        }

        private bool NeedDropThisCard(CardType type, CardData card)
        {
            bool shouldDrop = false;

            switch(type)
            {
                case CardType.Any:
                    shouldDrop = true;
                    break;
                case CardType.Equip:
                    shouldDrop = card.IsEquip();
                    break;
                case CardType.Use:
                    shouldDrop = card.IsUse();
                    break;
                case CardType.Move:
                    shouldDrop = card.IsMove();
                    break;
                case CardType.Weapon:
                    shouldDrop = card.IsWeapon();
                    break;
            }

            // it's hardcode to lay traps when with flag, otherwise player can drop flag and it's gone to deck.
            if (card.id == 1)
            {
                shouldDrop = false;
            }

            return shouldDrop;
        }

        protected override int GetParameterIndexForModifyByStatusPower()
        {
            // Index 1 is Num in CardActionParam.
            return 1;
        }
    }
}
