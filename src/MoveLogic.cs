/*
 * Runs a unit's move as a state machine that Update advances each frame. Prepare highlights the
 * cells the card reaches. SelectCell takes a tap to choose a cell and a second tap on it to go,
 * Move or Jump carries the unit there, SelectDirection shows arrow cells, RotateToDirection turns
 * the unit, and WaitingConfirm holds until OnServerResponse marks the reply. A replayed server
 * event starts already confirmed, takes its facing from the server unit and sends nothing. On
 * refusal the unit returns to the server unit's cell.
 */
using System.Collections.Generic;
using UnityEngine;
using SelroVan;
using SelroVan.Events;
using SelroVan.GameData;
using SelroVan.Operations;
using SelroVan.PathFind;

/// <summary>
/// Moving a unit with a card's move points (or jump range): pick a reachable free cell (tap twice),
/// walk or jump there, pick the facing on the arrow cells, then the move is sent to the server.
/// A move replayed from a server event only walks.
/// </summary>
public class MoveLogic : AbstractLogic
{
    public enum State
    {
        None,
        SelectCell,
        Move,
        Jump,
        SelectDirection,
        RotateToDirection,
        WaitingConfirm
    }

    private State _state = State.None;
    /// <summary>
    /// Maps each reachable target cell to the scene cells of its path, without the unit's starting
    /// cell. FindReachableCells fills it.
    /// </summary>
    private readonly Dictionary<Cell, List<Cell>> _reachable = new Dictionary<Cell, List<Cell>>();
    /// <summary>
    /// The cells still to walk, in order; UpdateWalk drops the head as each one is reached.
    /// </summary>
    private readonly List<Cell> _path = new List<Cell>();
    /// <summary>
    /// The target's neighbour cells shown as arrows, each with the facing it picks.
    /// </summary>
    private readonly Dictionary<Cell, ServerUnit.Direction> _arrows = new Dictionary<Cell, ServerUnit.Direction>();
    private Cell _target;
    private Cell _fixedCell;
    private Cell _fixedDirectionCell;
    private ServerUnit.Direction _direction;
    private Quaternion _fromRotation;
    private Quaternion _toRotation;
    private Vector3 _jumpFrom;
    private float _timer;
    /// <summary>
    /// _confirmed is set by OnServerResponse or by a replay; _refused tells whether that reply
    /// refused the card.
    /// </summary>
    private bool _confirmed;
    private bool _refused;

    public State GetCurrentState()
    {
        return _state;
    }

    /// <summary>True once a target cell is picked and the path to it shown.</summary>
    public bool IsPathBuilded()
    {
        return _target != null;
    }

    /// <summary>The facing is picked by this logic too, on the arrow cells round the target.</summary>
    public MoveLogic GetDirectionSelectLogic()
    {
        return this;
    }

    public Cell[] GetDirections()
    {
        return new List<Cell>(_arrows.Keys).ToArray();
    }

    public override void Prepare(Unit unit, CardData card, int cardIndex, bool isMainLogic)
    {
        base.Prepare(unit, card, cardIndex, isMainLogic);
        // When the logic has already ended after base Prepare, no cells are searched or
        // highlighted.
        if (IsEnd())
        {
            return;
        }

        // These are reset for each move. The replay overload sets _confirmed again after this
        // call, because a replay must not wait for a reply.
        _confirmed = false;
        _target = null;
        // For jump cards the jump flag goes to the path finder, and GetMovePointsOrJumpRange gives
        // the budget.
        FindReachableCells(card.GetMovePointsOrJumpRange(unit.GetServerUnit()), card.IsJump());
        foreach (Cell cell in _reachable.Keys)
        {
            cell.SetMaterial(Cell.Materials.MoveNormal);
        }
        _state = State.SelectCell;
    }

    public override void Prepare(CardUsedEvent e, bool isMainLogic)
    {
        Unit unit = GameLogic.Instance().FindUnit(e.unitId);
        // This is set before Prepare runs so that Arrived and the rotation step treat the move as
        // a replay.
        _prepareFromServerEvent = true;
        Prepare(unit, CardsDB.Get(e.cardId), e.cardIndex, isMainLogic);
        if (IsEnd())
        {
            return;
        }
        _confirmed = true;
        // The replay goes straight to the event's target cell, and StartMove clears the highlights
        // Prepare just drew.
        StartMove(GameLogic.Instance().GetCellMap().GetCell(e.targetI, e.targetJ));
    }

    /// <summary>Only this cell may be chosen, and then only this arrow (tutorials).</summary>
    public void SetFixedMoveCellAndDirection(Cell cell, Cell directionCell)
    {
        _fixedCell = cell;
        _fixedDirectionCell = directionCell;
    }

    public override void Update()
    {
        if (IsEnd())
        {
            return;
        }

        switch (_state)
        {
            case State.SelectCell:
                Cell clicked = GameLogic.Instance().GetClickedCell();
                // Taps outside the reachable cells are ignored, and so are taps on any cell but
                // the fixed one when a fixed cell is set.
                if (clicked == null || !_reachable.ContainsKey(clicked) || (_fixedCell != null && clicked != _fixedCell))
                {
                    break;
                }
                if (clicked == _target)
                {
                    // a PvP turn's walk needs its time left to finish
                    GameUI ui = GameLogic.Instance().gameUi;
                    // The walk starts when there is no game UI, no turn timer is shown, or the UI
                    // says the unit can still move. Otherwise the second tap does nothing and the
                    // cell stays selected.
                    if (ui == null || !ui.timerPanel.activeSelf || ui.IsUnitAbleToMove())
                    {
                        StartMove(clicked);
                    }
                }
                else
                {
                    // A first tap, or a tap on another cell, moves the selected look to that cell
                    // and returns the old cell to the plain move look.
                    if (_target != null)
                    {
                        _target.SetMaterial(Cell.Materials.MoveNormal);
                    }
                    _target = clicked;
                    _target.SetMaterial(Cell.Materials.MoveSelected);
                }
                break;

            case State.Move:
                UpdateWalk();
                break;

            case State.Jump:
                _timer += Time.deltaTime;
                float jumpTime = _unit.GetAnimation() != null ? _unit.GetAnimation().jumpTime : 1f;
                float t = Mathf.Clamp01(_timer / jumpTime);
                // The unit follows a straight line plus a Mathf.Sin(t*pi) arc, which is 0 at both
                // ends and 1 unit high at the midpoint. Example: with jumpTime 1 s, after 0.5 s
                // the unit is halfway across and 1 unit up.
                _unit.GetTransform().position = Vector3.Lerp(_jumpFrom, _target.position, t) + Vector3.up * Mathf.Sin(t * Mathf.PI);
                if (t >= 1f)
                {
                    Arrived();
                }
                break;

            case State.SelectDirection:
                Cell arrow = GameLogic.Instance().GetClickedCell();
                if (arrow != null && _arrows.ContainsKey(arrow) && (_fixedDirectionCell == null || arrow == _fixedDirectionCell))
                {
                    StartRotation(_arrows[arrow]);
                }
                break;

            case State.RotateToDirection:
                _timer += Time.deltaTime;
                float rotateTime = _unit.GetAnimation() != null ? _unit.GetAnimation().rotateTime : 0.3f;
                _unit.GetTransform().rotation = Quaternion.Slerp(_fromRotation, _toRotation, Mathf.Clamp01(_timer / rotateTime));
                // The turn lasts rotateTime, or 0.3 s without an animation. Only after it
                // completes is the move sent, with the target cell and _direction.
                if (_timer < rotateTime)
                {
                    break;
                }
                // A replay already happened on the server, so it sends nothing.
                if (!_prepareFromServerEvent)
                {
                    ServerRequest.UseCardAsMove(_cardIndex, _card.id, _target.i, _target.j, _direction, _unit.id);
                }
                _state = State.WaitingConfirm;
                break;

            case State.WaitingConfirm:
                if (!_confirmed)
                {
                    break;
                }
                if (_refused)
                {
                    // The server kept the unit where it was: so does the scene.
                    ServerUnit unit = _unit.GetServerUnit();
                    // The scene cell is looked up by the server cell's coordinates, and only the
                    // facing part of the current rotation changes.
                    _unit.SetCell(GameLogic.Instance().GetCellMap().GetCell(unit.GetCell().i, unit.GetCell().j));
                    Quaternion rotation = _unit.GetTransform().rotation;
                    Utils.SetDirection(ref rotation, unit.direction);
                    _unit.GetTransform().rotation = rotation;
                }
                // The logic ends for both outcomes; until _confirmed is set it stays in
                // WaitingConfirm every frame.
                _isEnd = true;
                break;
        }
    }

    public override void Clear()
    {
        base.Clear();
        // Removes any move or arrow highlight and stops the walk animation, whatever state the
        // logic was in.
        GameLogic.Instance().GetCellMap().ClearHighlight();
        if (_unit != null && _unit.GetAnimation() != null)
        {
            _unit.GetAnimation().Walk(false);
        }
    }

    public override void OnEvent(GameLogic.Events eventId, object args)
    {
    }

    public override bool CanBeCanceled()
    {
        // Cancelling is possible only before anything has moved.
        return _state == State.SelectCell;
    }

    public override bool CanBeStopped()
    {
        return _state == State.SelectDirection;
    }

    /// <summary>The turn's time ran out while the facing waits: the move goes out facing where it walked.</summary>
    public override void Stop()
    {
        // The unit's current facing becomes the choice; after a walk, that is the direction of the
        // last step. The rotation then sends the move as usual.
        StartRotation(Utils.GetDirection(_unit));
    }

    /// <summary>An accepted card answers with a UseCardResponse, a refused one with a bare response.</summary>
    public override void OnServerResponse(AbstractResponse response)
    {
        if (response.code != OperationCodes.UseCard)
        {
            return;
        }
        _confirmed = true;
        // Any reply with the UseCard code that is not a UseCardResponse counts as a refusal.
        _refused = !(response is UseCardResponse);
    }

    public override void OnServerEvent(AbstractEvent e)
    {
    }

    /// <summary>
    /// The free cells the game's path finder reaches within the points; each keeps its path.
    /// </summary>
    private void FindReachableCells(int points, bool jump)
    {
        _reachable.Clear();
        ServerUnit unit = _unit.GetServerUnit();
        CellMap map = GameLogic.Instance().GetCellMap();
        if (unit.GetCell() == null)
        {
            return;
        }
        foreach (CellData cell in unit.GetLevelData().map.cells)
        {
            if (cell == unit.GetCell() || cell.isBusy)
            {
                continue;
            }
            CellPath path = PathFinder.FindPath(unit.GetLevelData(), unit, unit.GetCell(), cell, jump, points);
            // A path is kept only within budget. Example: with 3 points, a cell costing 4 is
            // dropped and one costing 3 is kept; a cell missing from the scene map is skipped too.
            Cell target = path != null && path.TotalCost <= points ? map.GetCell(cell.i, cell.j) : null;
            if (target == null)
            {
                continue;
            }
            var cells = new List<Cell>();
            foreach (CellData step in path)
            {
                Cell c = map.GetCell(step.i, step.j);
                // The starting cell is left out so the walk does not first head for the cell the
                // unit stands on.
                if (c != null && c != _unit.GetCell())
                {
                    cells.Add(c);
                }
            }
            _reachable[target] = cells;
        }
    }

    private void StartMove(Cell target)
    {
        _target = target;
        GameLogic.Instance().GetCellMap().ClearHighlight();
        _path.Clear();
        List<Cell> path;
        // A replayed target may lie outside the reachable set; the unit then goes to it in one
        // straight step.
        if (_reachable.TryGetValue(target, out path))
        {
            _path.AddRange(path);
        }
        else
        {
            _path.Add(target);
        }
        _timer = 0f;
        _jumpFrom = _unit.GetTransform().position;
        // The card alone picks the path: jump cards take the arc in Jump, and all others walk in
        // Move.
        if (_card.IsJump())
        {
            _state = State.Jump;
            if (_unit.GetAnimation() != null)
            {
                _unit.GetAnimation().Jump();
            }
        }
        else
        {
            _state = State.Move;
            if (_unit.GetAnimation() != null)
            {
                _unit.GetAnimation().Walk(true);
            }
        }
    }

    private void UpdateWalk()
    {
        if (_path.Count == 0)
        {
            Arrived();
            return;
        }
        // Speed is in units per second, 4.5 without an animation. At 60 frames per second that is
        // 0.075 units a frame.
        float speed = _unit.GetAnimation() != null ? _unit.GetAnimation().moveSpeed : 4.5f;
        Transform tr = _unit.GetTransform();
        Vector3 to = _path[0].position;
        // The facing changes only while distance is left, since a zero vector gives LookRotation
        // no direction.
        if (to != tr.position)
        {
            tr.rotation = Quaternion.LookRotation(to - tr.position);
        }
        tr.position = Vector3.MoveTowards(tr.position, to, speed * Time.deltaTime);
        // MoveTowards never overshoots, so the unit lands exactly on the cell and the step ends
        // there.
        if (tr.position == to)
        {
            _path.RemoveAt(0);
        }
    }

    private void Arrived()
    {
        _unit.SetCell(_target);
        if (_unit.GetAnimation() != null)
        {
            _unit.GetAnimation().Walk(false);
        }
        // A replay takes the server unit's facing directly and skips the arrows.
        if (_prepareFromServerEvent)
        {
            StartRotation(_unit.GetServerUnit().direction);
            return;
        }
        _arrows.Clear();
        // Every neighbour of the target becomes an arrow cell showing the direction from the
        // target to it.
        foreach (Cell next in _target.GetAllNeighbours())
        {
            ServerUnit.Direction direction = GameUtils.GetDirection(_target.data, next.data);
            _arrows[next] = direction;
            next.SetMaterial(ArrowMaterial(direction), true);
        }
        _state = State.SelectDirection;
    }

    private void StartRotation(ServerUnit.Direction direction)
    {
        GameLogic.Instance().GetCellMap().ClearHighlight();
        _direction = direction;
        _fromRotation = _unit.GetTransform().rotation;
        _toRotation = _fromRotation;
        // Only the facing part of the rotation is replaced, and the timer restarts for the turn.
        Utils.SetDirection(ref _toRotation, direction);
        _timer = 0f;
        _state = State.RotateToDirection;
    }

    private static Cell.Materials ArrowMaterial(ServerUnit.Direction direction)
    {
        switch (direction)
        {
            case ServerUnit.Direction.Up: return Cell.Materials.ArrowUp;
            case ServerUnit.Direction.Right: return Cell.Materials.ArrowRight;
            case ServerUnit.Direction.Down: return Cell.Materials.ArrowDown;
            default: return Cell.Materials.ArrowLeft;
        }
    }
}
