/*
 * Base for a card action's effect. SetData binds the user, card, target and data type. Use runs
 * Calculate, then wraps the subclass's OnUse between StartUse and EndUse on the unit at the target
 * cell. Calculate fills an int array whose first four slots hold the user id, card id and target
 * coordinates, with later slots written by the subclass's OnCalculate. SetDataFromParameters
 * rebuilds the references from that array against a level. Card parameters come from the normal,
 * additional or trigger set chosen by data type, or from mutable data when present.
 */
using System;
using System.Text;
using SelroVan.GameData;
using SelroVan.GameEvents;

namespace SelroVan.Actions
{
    [SendableClass]
    public abstract class Action
    {
        /// <summary>
        /// Assigned by ActionFactory after construction.
        /// </summary>
        [Data(code = 0)]
        public CardData.ActionType actionType;

        protected CardData _card;
        protected CardActionMutableData _cardMutableData;
        protected ServerUnit _user;
        protected CellData _target;
        [Data(code = 1)]
        protected int[] _parameters;
        protected LevelData _level;
        [Data(code = 2)]
        protected bool _paramsCalculated = false;
        [Data(code = 3)]
        protected DataType _dataType = DataType.Normal;
        /// <summary>
        /// -1 means no QTE percent is set.
        /// </summary>
        protected int _qtePercent = -1;
        /// <summary>
        /// Multiplier that subclasses may apply; SetPower keeps it at 1 or more.
        /// </summary>
        protected int _power = 1;

        /// <summary>
        /// Raw card parameters for the current data type; GetParameter reads them when mutable data
        /// does not apply.
        /// </summary>
        private int[] _cardActionParameters = null;

        protected Action()
        {
        }

        public CellData GetTarget()
        {
            return _target;
        }

        /// <summary>
        /// Clears the array and the calculated flag so the next Use recomputes them;
        /// GrabParametersFromCard runs before OnSetData so subclasses see the right parameter set.
        /// </summary>
        public void SetData(ServerUnit user, CardData card, DataType dataType, CellData target, int qtePercent = -1)
        {
            _card = card;
            _user = user;
            _target = target;
            _qtePercent = qtePercent;
            _dataType = dataType;
            _parameters = null;
            _paramsCalculated = false;
            GrabParametersFromCard();
            OnSetData();
        }

        /// <summary>
        /// Requires a calculated array. A card id of -1 maps back to no card, and the existing data
        /// type is kept because GrabParametersFromCard depends on it.
        /// </summary>
        public void SetDataFromParameters(LevelData level)
        {
            if (_parameters == null)
            {
                Log.Error("Params not calculated!");
                return;
            }
            int num = _parameters[(int)Param.UserId];
            _user = level.FindUnit(num);
            num = _parameters[(int)Param.CardId];
            _card = num != -1 ? CardsDB.Get(num) : null;
            _target = level.map.GetCellData(_parameters[(int)Param.TargetCellI], _parameters[(int)Param.TargetCellJ]);
            GrabParametersFromCard();
        }

        /// <summary>
        /// Trigger actions keep no mutable data unless they are ModifyParam actions.
        /// </summary>
        public void SetCardActionMutableData(CardActionMutableData mutableData)
        {
            if (IsTriggerAction() && !IsChangeMutableData())
                return;
            _cardMutableData = mutableData;
        }

        public void SetCardActionParameters(int[] cardActionParameters)
        {
            _cardActionParameters = cardActionParameters;
        }

        public void SetPower(int power)
        {
            if (power < 1)
            {
                throw new ArgumentException("Power should be >= 1");
            }
            _power = power;
        }

        /// <summary>
        /// Parameters are fixed before the target unit is told a change starts, and EndUse closes
        /// that change after OnUse.
        /// </summary>
        public void Use(LevelData level)
        {
            _level = level;
            Calculate();
            StartUse();
            OnUse();
            EndUse();
        }

        /// <summary>
        /// ModifyParam actions change mutable data and are not sent.
        /// </summary>
        public bool NeedSend()
        {
            return !IsChangeMutableData();
        }

        public virtual bool TargetWillDie()
        {
            return false;
        }

        public virtual bool IsDealAtLeastOneDamage()
        {
            return false;
        }

        /// <summary>
        /// The additional effect takes precedence over the trigger effect, which takes precedence
        /// over the normal one; without a card the id is -1.
        /// </summary>
        public int GetEffectId()
        {
            if (_card == null)
            {
                return -1;
            }
            return IsAdditionalAction() ? _card.additionalActionVisualEffect : (IsTriggerAction() ? _card.triggerActionVisualEffect : _card.actionVisualEffect);
        }

        public CardActionMutableData GetCardMutableData()
        {
            return _cardMutableData;
        }

        public bool IsChangeMutableData()
        {
            return actionType == CardData.ActionType.ModifyParam;
        }

        public int GetParameterIndexForStatusPower()
        {
            return GetParameterIndexForModifyByStatusPower();
        }

        public bool IsCalculated()
        {
            return _paramsCalculated;
        }

        /// <summary>
        /// Slots shared by every action; subclasses number their own slots from MaxParam (4)
        /// onward.
        /// </summary>
        protected enum Param
        {
            UserId,
            CardId,
            TargetCellI,
            TargetCellJ,
            MaxParam
        }

        protected const int MaxCommonParamsCount = (int)Param.MaxParam;

        /// <summary>
        /// Runs once: a calculated action keeps its array until SetData resets it. The subclass
        /// chooses the array length, which must be at least 4 to hold the common slots.
        /// </summary>
        protected void Calculate()
        {
            if (_paramsCalculated)
            {
                return;
            }
            _parameters = new int[GetMaxParameter()];
            _parameters[(int)Param.UserId] = _user != null ? _user.id : -1;
            _parameters[(int)Param.CardId] = _card != null ? _card.id : -1;
            _parameters[(int)Param.TargetCellI] = _target != null ? _target.i : -1;
            _parameters[(int)Param.TargetCellJ] = _target != null ? _target.j : -1;
            OnCalculate();
            _paramsCalculated = true;
        }

        protected bool HasQtePercent()
        {
            return _qtePercent != -1 && !IsAdditionalAction();
        }

        /// <summary>
        /// Additional or trigger actions, non-movable targets and a set QTE percent never miss.
        /// Otherwise a roll of GameUtils.Random(100) + 1 misses when it exceeds accuracy, e.g.
        /// accuracy 75 misses on a roll of 76 or more.
        /// </summary>
        protected bool MissHit(ServerUnit target, int shotIndex = 0)
        {
            if (IsAdditionalAction() || IsTriggerAction())
            {
                return false;
            }
            if (!target.IsMovable())
            {
                return false;
            }
            if (HasQtePercent())
            {
                return false;
            }
            int random = GameUtils.Random(100) + 1;
            int acc = GetAccuracy();

            //attack easy map units always! eg rats, slingers
            if (ApplicationWrapper.loadedLevelName.Equals("0_01_jungle") && !SingletonOneScene<GameLogic>.Instance().IsOurTeam(target.team))
                acc = 99;

            return random > acc;
        }

        /// <summary>
        /// Mutable accuracy overrides the card's; with no card the accuracy is 0.
        /// </summary>
        protected int GetAccuracy()
        {
            if (_card == null)
            {
                return 0;
            }
            return _cardMutableData != null ? _cardMutableData.accuracy : _card.accuracy;
        }

        /// <summary>
        /// Returns 0 when no card parameters are set. ModifyParam actions, and any action without
        /// mutable data, read the card's own parameters; the rest read the mutable copy at the same
        /// index.
        /// </summary>
        protected int GetParameter(int index)
        {
            if (_cardActionParameters == null)
            {
                return 0;
            }
            if (IsChangeMutableData() || _cardMutableData == null)
            {
                return _cardActionParameters[index];
            }
            return _cardMutableData.parameters[index];
        }

        protected bool IsAdditionalAction()
        {
            return _dataType == DataType.Additional;
        }

        protected bool IsTriggerAction()
        {
            return _dataType == DataType.Trigger;
        }

        /// <summary>
        /// An effect event is sent only when there is a unit, a level set by Use, and an effect id.
        /// </summary>
        protected void PlayEffectOn(ServerUnit unit)
        {
            if (unit == null || _level == null || GetEffectId() == -1)
            {
                return;
            }
            _level.SendGameEvent(new PlayActionEffectOnUnitEvent(unit, this));
        }

        protected abstract void OnSetData();
        protected abstract void OnCalculate();
        protected abstract void OnUse();
        protected abstract int GetMaxParameter();
        protected abstract int GetParameterIndexForModifyByStatusPower();

        /// <summary>
        /// Trigger parameters override the normal or additional choice; with no card the previous
        /// array is left as it was.
        /// </summary>
        private void GrabParametersFromCard()
        {
            if (_card != null)
            {
                _cardActionParameters = IsAdditionalAction() ? _card.additionalActionParameters : _card.actionParameters;
                if (IsTriggerAction())
                {
                    _cardActionParameters = _card.triggerActionParameters;
                }
            }
        }

        /// <summary>
        /// Paired with EndUse to bracket OnUse for whatever unit stands on the target cell; both do
        /// nothing without a target or a level.
        /// </summary>
        private void StartUse()
        {
            if (_target == null || _level == null)
            {
                return;
            }
            ServerUnit unit = _level.FindUnit(_target);
            if (unit != null)
            {
                unit.StartChangeFromAction();
            }
        }

        private void EndUse()
        {
            if (_target == null || _level == null)
            {
                return;
            }
            ServerUnit unit = _level.FindUnit(_target);
            if (unit != null)
            {
                unit.EndChangeFromAction();
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("(");
            sb.Append("type: ").Append(actionType).Append(";");
            sb.Append(" data_type: ").Append(_dataType).Append(";");
            sb.Append(" params: ").Append(ArrayUtils.ToString(_parameters)).Append(";");
            sb.Append(" p_calculated: ").Append(_paramsCalculated).Append(";");
            sb.Append(")");
            return sb.ToString();
        }

        public enum DataType
        {
            Normal,
            Additional,
            Trigger
        }
    }
}
