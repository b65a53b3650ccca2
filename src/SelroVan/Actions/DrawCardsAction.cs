/*
 * Draws cards from the target's deck into its hand. A check on the target's health percent or
 * effort can switch the count. OnCalculate picks Num or AltNum, caps it by free hand space, draws
 * that many cards, and stores the count and card ids after the common slots. OnUse hands those ids
 * to AddCards on the target, or on the user when no unit is at _target, and plays the effect.
 */
using System;

using SelroVan.GameData;

namespace SelroVan.Actions
{
    public class DrawCardsAction : Action
    {
        private enum CardActionParam
        {
            Num,
            AltNum,
            Value
        }

        public enum UnitParam
        {
            None,
            HealthPercent,
            Effort
        }

        public enum Operation
        {
            Less,
            More
        }

        private enum DrawParam
        {
            Num = MaxCommonParamsCount,
            CardId,

            MaxParam
        }

        /// <summary>
        /// Set only by the two-argument constructor, together with _unitParam.
        /// </summary>
        private Operation _operation;

        private UnitParam _unitParam;

        public DrawCardsAction(UnitParam unitParam, Operation operation)
            : base()
        {
            _unitParam = unitParam;
            _operation = operation;
        }

        /// <summary>
        /// Default construction leaves _unitParam at None, so AltNum is never chosen.
        /// </summary>
        public DrawCardsAction()
            : base()
        {
             
        }

        protected override void OnUse()
        {
            ServerUnit targetUnit = _level.FindUnit(_target);

            // Falls back to the user when no unit stands at _target.
            if (targetUnit == null)
                targetUnit = _user;

            if (targetUnit == null || targetUnit.IsDead())
                return;

            int num = _parameters[(int)DrawParam.Num];

            int[] cardIdsToDraw = new int[num];

            for(int i = 0; i < num; i++)
            {
                cardIdsToDraw[i] = _parameters[(int) DrawParam.CardId + i];
            }

            if (cardIdsToDraw.Length > 0)
            {
                targetUnit.AddCards(cardIdsToDraw);

                PlayEffectOn(targetUnit);
            }
        }

        protected override void OnSetData()
        {

        }

        protected override void OnCalculate()
        {
            ServerUnit targetUnit = _level.FindUnit(_target);

            int num = 0;

            if (targetUnit != null && !targetUnit.IsDead())
            {
                num = GetParameter((int)CardActionParam.Num);

                int unitParamVal = 0;
                int cmprVal = GetParameter((int)CardActionParam.Value);

                switch (_unitParam)
                {
                    case UnitParam.HealthPercent:
                        unitParamVal = targetUnit.healthPercent;
                        break;
                    case UnitParam.Effort:
                        unitParamVal = targetUnit.GetEffort();
                        break;
                }


                if (_unitParam != UnitParam.None)
                {
                    // Example: HealthPercent with Less and Value 50 uses AltNum for a target at 40
                    // percent; equal values keep Num.
                    if ((_operation == Operation.Less && unitParamVal < cmprVal) ||
                        (_operation == Operation.More && unitParamVal > cmprVal))
                    {
                        num = GetParameter((int)CardActionParam.AltNum);
                    }
                }

                // Six cards is the hand cap: with 4 cards held at most 2 are drawn, and a negative
                // count becomes 0.
                int leftInHand = 6 - targetUnit.GetHand().Count;
                num = GameUtils.Clamp(num, 0, leftInHand);

                for (int i = 0; i < num; i++)
                {
                    // Drawing happens here, during calculation; OnUse only passes the stored ids
                    // on to AddCards.
                    CardData cardData = targetUnit.DrawNextCardFromDeck();
                    
                    _parameters[(int)DrawParam.CardId + i] = cardData.id;
                }
            }

            // A missing or dead target stores 0, so OnUse adds no cards.
            _parameters[(int)DrawParam.Num] = num;
        }

        protected override int GetMaxParameter()
        {
            // Slots sized from the larger of Num and AltNum, so either count fits.
            return (int) DrawParam.MaxParam + Math.Max(GetParameter((int) CardActionParam.Num),
                GetParameter((int) CardActionParam.AltNum));
        }

        protected override int GetParameterIndexForModifyByStatusPower()
        {
            return 0;
        }
    }
}
