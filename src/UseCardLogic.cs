/*
 * Drives one card use as a state machine polled through Update. A local use goes through
 * SelectTarget, then QuickTimeEvent when the rage is full, then WaitingConfirm,
 * WaitUsedCardsAnimation and finally Attack. Each step advances once its wait is over. The
 * server's answer arrives through OnServerResponse and the attack's hit frames arrive through
 * OnEvent. The logic ends by setting _isEnd, either after a refusal or once the attack and camera
 * have stopped.
 */
using System.Collections.Generic;
using UnityEngine;
using SelroVan;
using SelroVan.Events;
using SelroVan.GameData;
using SelroVan.Operations;

/// <summary>
/// Using a card (from the hand or an equipment slot) on a target: choose among the valid units
/// (self cards skip this), play the tap challenge when the rage is full, send the card, show it in
/// the used-cards row, then play the attack and the hits. A card replayed from a server event
/// starts at the used-cards row.
/// </summary>
public class UseCardLogic : AbstractLogic
{
    public enum State
    {
        None,
        SelectTarget,
        QuickTimeEvent,
        WaitingConfirm,
        WaitUsedCardsAnimation,
        Attack
    }

    /// <summary>Holds the logic after the used-cards animation (tutorials explain it meanwhile).</summary>
    public bool pauseAfterUsedCardsAnimation;

    private State _state = State.None;
    private readonly UnitSelectLogic _selectLogic = new UnitSelectLogic();
    private Unit _target;
    /// <summary>
    /// A value of -1 means there is no tap challenge result yet. Send starts the challenge only
    /// while this is negative, so a stored or server-given result skips it.
    /// </summary>
    private int _qtePercent = -1;
    private bool _confirmed;
    private bool _refused;

    public State GetCurrentState()
    {
        return _state;
    }

    public UnitSelectLogic GetSelectLogic()
    {
        return _selectLogic;
    }

    public Unit GetTarget()
    {
        return _target;
    }

    /// <summary>Uses the active card in an equipment slot (card index MAX_HAND + slot) instead of a hand card.</summary>
    public void PrepareEquip(Unit unit, int slot, bool isMainLogic)
    {
        // Equipment cards are indexed after the hand, so slot 0 becomes MAX_HAND and slot 2
        // becomes MAX_HAND + 2.
        Prepare(unit, unit.GetCardFromEquipment(slot), ServerUnit.MAX_HAND + slot, isMainLogic);
    }

    public override void Prepare(Unit unit, CardData card, int cardIndex, bool isMainLogic)
    {
        base.Prepare(unit, card, cardIndex, isMainLogic);
        if (IsEnd())
        {
            return;
        }

        // These fields are reset so that a reused instance does not carry a target, result or
        // confirmation over from its previous card.
        _confirmed = false;
        _target = null;
        _qtePercent = -1;
        if (card.IsUseOnSelf())
        {
            _target = unit;
            Send();
            return;
        }
        // Only units passing IsInReach are offered. If the list is empty, nothing can be picked
        // and the logic stays in SelectTarget, the only state where CanBeCanceled is true.
        List<Unit> targets = GameLogic.Instance().GetUnits().FindAll(u => u != null && IsInReach(u));
        _selectLogic.Prepare(targets.ToArray(), GameLogic.Instance().gameUi);
        _state = State.SelectTarget;
    }

    public override void Prepare(CardUsedEvent e, bool isMainLogic)
    {
        Unit unit = GameLogic.Instance().FindUnit(e.unitId);
        _prepareFromServerEvent = true;
        base.Prepare(unit, CardsDB.Get(e.cardId), e.cardIndex, isMainLogic);
        if (IsEnd())
        {
            return;
        }
        Cell cell = GameLogic.Instance().GetCellMap().GetCell(e.targetI, e.targetJ);
        // The target is the unit standing on the event's cell. When no unit stands there, the user
        // is taken instead, which matches what Send sends for a target without a cell.
        _target = GameLogic.Instance().GetUnits().Find(u => u != null && u.GetCell() == cell) ?? unit;
        _qtePercent = e.qtePercent;
        // No request is sent for a replay, so it is marked confirmed and goes straight to the
        // used-cards row.
        _confirmed = true;
        ShowUsedCard();
    }

    public override void Update()
    {
        if (IsEnd())
        {
            return;
        }

        switch (_state)
        {
            case State.SelectTarget:
                Cell clicked = GameLogic.Instance().GetClickedCell();
                if (clicked != null)
                {
                    // A click on a cell holding no valid target is ignored. Clicking the already
                    // selected unit again makes the selection logic report confirmed.
                    Unit unit = System.Array.Find(_selectLogic.GetTargets(), u => u.GetCell() == clicked);
                    if (unit != null)
                    {
                        _selectLogic.SelectUnit(unit);
                    }
                }
                if (!_selectLogic.IsConfirmed())
                {
                    break;
                }
                _target = _selectLogic.GetTarget();
                // Clear restores the target cells' materials and empties the UI icons before the
                // request goes out.
                _selectLogic.Clear();
                Send();
                break;

            case State.QuickTimeEvent:
                if (QuickTimeEventManager.Instance().IsRunning())
                {
                    break;
                }
                // Send runs again with the stored result. A result of 0 or more skips the
                // challenge and sends the card.
                _qtePercent = QuickTimeEventManager.Instance().GetResult();
                Send();
                break;

            case State.WaitingConfirm:
                if (!_confirmed)
                {
                    break;
                }
                // A refused card unlocks the input that Send locked and ends without showing the
                // card or attacking.
                if (_refused)
                {
                    SetLockInput(false);
                    _isEnd = true;
                }
                else
                {
                    ShowUsedCard();
                }
                break;

            case State.WaitUsedCardsAnimation:
                GameUI ui = GameLogic.Instance().gameUi;
                // Waits for the tutorial hold to be released and for the GameUI's used-cards
                // animation to finish. The animation wait is skipped when there is no GameUI.
                if (pauseAfterUsedCardsAnimation || (ui != null && !ui.IsUsedCardsAnimationEnd()))
                {
                    break;
                }
                StartAttack();
                break;

            case State.Attack:
                UnitAnimation animation = _unit.GetAnimation();
                CameraMovement camera = GameLogic.Instance().GetCameraMovement();
                // The logic ends only when the attacker's attack animation and any camera move are
                // both over. The units' HUD is refreshed then.
                if ((animation != null && animation.IsAttack()) || (camera != null && camera.IsMove()))
                {
                    break;
                }
                GameLogic.Instance().UpdateUnitsHUD();
                _isEnd = true;
                break;
        }
    }

    public override void Clear()
    {
        base.Clear();
        _selectLogic.Clear();
        GameLogic.Instance().GetCellMap().ClearHighlight();
    }

    public override void OnEvent(GameLogic.Events eventId, object args)
    {
        // The attack animation's hit frame makes the target take the hit.
        if ((eventId == GameLogic.Events.Hit || eventId == GameLogic.Events.HitCollider) && args == _unit
            && _target != null && _target != _unit && _target.GetAnimation() != null)
        {
            // Before the hit reaction plays, the target turns its damage side toward the attacker
            // and takes the attacker's weapon.
            _target.GetAnimation().SetDamageSide(_unit);
            _target.GetAnimation().SetDamageWeapon(_unit.GetWeapon());
            _target.GetAnimation().TakeDamage();
        }
    }

    public override bool CanBeCanceled()
    {
        return _state == State.SelectTarget;
    }

    public override bool CanBeStopped()
    {
        return false;
    }

    /// <summary>An accepted card answers with a UseCardResponse, a refused one with a bare response.</summary>
    public override void OnServerResponse(AbstractResponse response)
    {
        if (response.code != OperationCodes.UseCard)
        {
            return;
        }
        _confirmed = true;
        _refused = !(response is UseCardResponse);
    }

    public override void OnServerEvent(AbstractEvent e)
    {
    }

    /// <summary>A target the card may hit: of the card's side and inside its area, as the server checks it.</summary>
    private bool IsInReach(Unit target)
    {
        ServerUnit user = _unit.GetServerUnit();
        CellData to = target.GetServerUnit().GetCell();
        return user.GetCell() != null && to != null && _card.IsValidTarget(user, target.GetServerUnit()) && _card.IsInArea(user, to);
    }

    /// <summary>With a full rage the tap challenge decides the bonus first.</summary>
    private void Send()
    {
        // Without a QuickTimeEventManager in the scene, the card is sent with -1 even when the
        // rage is full.
        if (_qtePercent < 0 && _unit.IsRageFull() && QuickTimeEventManager.IsExists())
        {
            QuickTimeEventManager.Instance().StartQuickTimeEvent();
            ServerRequest.ReserveQteTime();
            _state = State.QuickTimeEvent;
            return;
        }
        // A target without a cell falls back to the user's cell, so the request always carries a
        // position.
        Cell cell = _target.GetCell() ?? _unit.GetCell();
        ServerRequest.UseCard(_cardIndex, _card.id, cell.i, cell.j, false, _qtePercent, _unit.id);
        // Input stays locked until the server answers. A refusal unlocks it in WaitingConfirm, and
        // an accepted use unlocks it in StartAttack.
        SetLockInput(true);
        GameLogic.Instance().SetUnitControlsVisible(false, false);
        _state = State.WaitingConfirm;
    }

    private void ShowUsedCard()
    {
        AddUsedCard(_card, false, _unit.IsEnemy(), true);
        _state = State.WaitUsedCardsAnimation;
    }

    private void StartAttack()
    {
        SetLockInput(false);
        _state = State.Attack;
        // A self target or a user without animation plays no attack. The state is still Attack,
        // and the logic ends on a later Update once no camera is moving.
        if (_target == null || _target == _unit || _unit.GetAnimation() == null)
        {
            return;
        }

        Quaternion rotation = Quaternion.LookRotation(_target.GetTransform().position - _unit.GetTransform().position);
        _unit.GetTransform().rotation = rotation;
        _unit.GetAnimation().SetAttackAngle(Utils.NormalizeAttackAngleForAnimation(Utils.GetAttackAngle(_unit, _target)));
        _unit.GetAnimation().Attack();
        CameraMovement camera = GameLogic.Instance().GetCameraMovement();
        if (camera != null && SettingsUI.IsCombatCameraZoom())
        {
            // The combat camera follows attacker and target only when the setting allows it. It is
            // told whether the target is already dead, whether a tap challenge result exists, and
            // the attacker's facing angle in degrees.
            camera.StartTrackMove(new[] { _unit, _target }, _target.IsDead(), _qtePercent >= 0, rotation.eulerAngles.y);
        }
    }
}
