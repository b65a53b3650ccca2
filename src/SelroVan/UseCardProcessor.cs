/*
 * Setup must run before Use and GetTargetCells, since both read the user, card, target and level
 * it stores. SetActionsPower has to come before Use too, because each action is given the power as
 * it is built. Use builds the actions for all cells first and runs them only afterwards, in list
 * order, so every action is built before any of them acts on the level. For each cell the main
 * action comes before the additional one.
 */
using System.Collections.Generic;
using SelroVan.Actions;
using SelroVan.Areas;
using SelroVan.GameData;

namespace SelroVan
{
    /// <summary>
    /// Plays one card: builds the card's action (and its additional action) for every target cell and
    /// uses them on the level. A card that affects all targets hits every cell of its area laid from the
    /// user's cell and facing; any other card hits the target cell only. The actions, with the values
    /// they computed, are what is sent to clients.
    /// </summary>
    [SendableClass]
    public class UseCardProcessor
    {
        [Data(code = 0, isOptional = true)]
        public Action[] actions;

        private ServerUnit _user;
        private CardData _card;
        private CellData _target;
        private LevelData _level;
        private int _qtePercent;
        /// <summary>
        /// Starts at 1, so actions built without a call to SetActionsPower get power 1.
        /// </summary>
        private int _power = 1;
        private Action.DataType _dataType;

        public void Setup(ServerUnit user, CardData card, int cardIndex, CellData target, LevelData level, int qtePercent, bool isTrigger)
        {
            _user = user;
            _card = card;
            _target = target;
            _level = level;
            _qtePercent = qtePercent;
            // The trigger flag is kept as the data type: it selects the trigger action type and
            // parameters and leaves out the additional action.
            _dataType = isTrigger ? Action.DataType.Trigger : Action.DataType.Normal;
        }

        public void SetActionsPower(int power)
        {
            _power = power;
        }

        public void Use()
        {
            var list = new List<Action>();
            foreach (var cell in GetTargetCells())
            {
                var type = _dataType == Action.DataType.Trigger ? _card.triggerActionType : _card.actionType;
                Add(list, type, _dataType, cell);
                if (_dataType == Action.DataType.Normal && _card.additionalActionType != CardData.ActionType.None)
                    Add(list, _card.additionalActionType, Action.DataType.Additional, cell);
            }
            // Stored before any action is used.
            actions = list.ToArray();
            foreach (var action in actions)
                action.Use(_level);
        }

        public List<CellData> GetTargetCells()
        {
            var cells = new List<CellData>();
            if (!_card.AffectAllTargets())
            {
                cells.Add(_target);
                return cells;
            }
            var origin = _user.GetCell();
            Area area = AreaFactory.Create(_card.areaType);
            // The area starts at the user's cell, facing the user's direction, and spans the
            // card's minimum to maximum range.
            area.Init(origin.i, origin.j, _user.direction, _card.MinRange(), _card.MaxRange());
            area.PrepareForIterate();
            int i, j;
            while (area.GetNextCell(out i, out j))
            {
                var cell = _level.map.GetCellData(i, j);
                // Cells off the map are skipped, and a cell the area yields twice is kept once, so
                // no cell gets its actions twice.
                if (cell != null && !cells.Contains(cell))
                    cells.Add(cell);
            }
            return cells;
        }

        private void Add(List<Action> list, CardData.ActionType type, Action.DataType dataType, CellData cell)
        {
            var action = ActionFactory.Create(type, _level);
            // A type the factory makes no action for is dropped, so a cell may add fewer actions.
            if (action == null)
                return;
            action.SetData(_user, _card, dataType, cell, _qtePercent);
            action.SetPower(_power);
            var parameters = dataType == Action.DataType.Additional ? _card.additionalActionParameters
                : dataType == Action.DataType.Trigger ? _card.triggerActionParameters : _card.actionParameters;
            action.SetCardActionMutableData(new CardActionMutableData(_card, type, parameters));
            list.Add(action);
        }
    }
}
