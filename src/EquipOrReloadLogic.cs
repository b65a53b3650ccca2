/*
 * Card logic that equips a card into a unit's slot or reloads the slot. A local use goes Prepare,
 * SetSlotIndex, then Update. Update waits for the camera to reach the unit, sends an equip
 * request, locks input and waits for a UseCard response. It then applies the change, plays a sound
 * and holds for END_DELAY seconds before unlocking input and ending. When built from a
 * CardUsedEvent no request is sent and confirmation is already set, so the same steps replay a
 * server-reported action.
 */
using UnityEngine;
using SelroVan;
using SelroVan.Events;
using SelroVan.GameData;
using SelroVan.Operations;

public class EquipOrReloadLogic : AbstractLogic
{
    /// <summary>
    /// Seconds to hold after applying the change, before input is unlocked and the logic ends.
    /// </summary>
    public const float END_DELAY = 0.7f;

    protected int _slotIndex;
    protected bool _reload;

    private State _state = State.None;
    private bool _confirmed = false;
    private float _timer = 0f;

    public enum State
    {
        None,
        EquipOrReload,
        WaitingConfirm,
        EndDelay
    }

    public override void Prepare(Unit unit, CardData card, int cardIndex, bool isMainLogic)
    {
        base.Prepare(unit, card, cardIndex, isMainLogic);

        // When base Prepare marked the logic ended, the field reset is skipped.
        if (IsEnd()) return;

        _confirmed = false;
        _slotIndex = -1;
        _reload = false;
        _state = State.None;
    }

    public override void Prepare(CardUsedEvent e, bool isMainLogic)
    {
        switch (e.id)
        {
            case EventId.CardUsed:
            {
                var unit = SingletonOneScene<GameLogic>.Instance().FindUnit(e.unitId);
                var card = CardsDB.Get(e.cardId);

                if (unit != null && card != null)
                {
                    // Set before Prepare so the SetUnitsStatsVisible call in SetSlotIndex leaves
                    // stats untouched for replayed events.
                    _prepareFromServerEvent = true;

                    Prepare(unit, card, -1, isMainLogic);
                    // The event's action code is cast to CardAction; any value other than Reload
                    // means equip.
                    SetSlotIndex(e.equipSlotIndex, (GameLogic.CardAction) e.action == GameLogic.CardAction.Reload);
                    AddUsedCard(card, false, true, true);
                    
                    // Replayed events count as confirmed, so Update applies them without waiting
                    // for a response.
                    _confirmed = true;
                }

                break;
            }

            default:
                Debug.LogError("Wrong server event id for prepare : " + e.id);
                break;
        }
    }

    public override void SetSlotIndex(int slotIndex, bool reaload)
    {
        // Requires a successful Prepare; otherwise throws.
        if (_unit == null || _card == null)
            throw new System.Exception("Logic not prepared!");

        _slotIndex = slotIndex;
        _reload = reaload;

        SingletonOneScene<GameLogic>.Instance().SetUnitControlsVisible(false, false);
        SingletonOneScene<GameLogic>.Instance().SetUnitsHighlightVisible(false);
        SetUnitsStatsVisible(false);
        
        MoveCameraToPosition(_unit.GetTransform().position);

        _state = State.EquipOrReload;
    }

    public override void Clear()
    {
        base.Clear();

        SingletonOneScene<GameLogic>.Instance().SetUnitsHighlightVisible(true);
        // Highlights are re-enabled in every case, stats only when not replaying a server event.
        SetUnitsStatsVisible(true);
    }

    public override void Update()
    {
        if (IsEnd()) return;

        // Nothing advances until the camera move started in SetSlotIndex completes.
        if (IsCameraMoveToPosition())
        {
            return;
        }

        switch (_state)
        {
            case State.EquipOrReload:
                // Only locally started uses send the request; replays go straight to waiting,
                // where they are already confirmed.
                if (!_prepareFromServerEvent)
                {
                    ServerRequest.EquipCard(_cardIndex, _card != null ? _card.id : -1, _slotIndex, _reload,
                        _unit.GetServerUnit().id);
                }
                SetLockInput(true);
                _state = State.WaitingConfirm;
                break;

            case State.WaitingConfirm:
                if (_confirmed)
                {
                    // Reload is the default sound; the equip branch switches it and calls Equip
                    // instead of Reload.
                    string soundName = "weapons_reload";
                    if (!_reload)
                    {
                        _unit.Equip(_card, _slotIndex);
                        soundName = "weapons_equip";
                    }
                    else
                    {
                        _unit.Reload(_card, _slotIndex);
                    }

                    SingletonOneScene<SoundManager>.Instance().PlayFxSoundAtPosition(soundName, _unit.GetTransform().position);

                    _timer = 0f;
                    _state = State.EndDelay;
                }

                break;

            case State.EndDelay:
                _timer += Time.deltaTime;
                // At 60 fps (about 0.0167 s per frame) the timer first exceeds 0.7 on roughly the
                // 43rd frame.
                if (_timer > END_DELAY)
                {
                    SetLockInput(false);
                    _isEnd = true;
                }

                break;
        }
    }

    public override void OnEvent(GameLogic.Events eventId, object args)
    {
    }

    public override bool CanBeCanceled()
    {
        return false;
    }

    public override bool CanBeStopped()
    {
        return false;
    }

    public override void OnServerResponse(AbstractResponse response)
    {
        switch (response.code)
        {
            case OperationCodes.UseCard:
                // Any UseCard response confirms; its content is not checked.
                _confirmed = true;

                break;
        }
    }

    public override void OnServerEvent(AbstractEvent e)
    {
    }
}
