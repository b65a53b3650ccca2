/*
 * Base state and helpers for card-use logic objects. Prepare stores the unit, card, hand index and
 * main flag, and captures the camera's starting position. It marks the logic ended at once if the
 * unit or card is null. Subclasses drive their own Update and react to game events and server
 * messages. The helpers here show used cards, toggle unit stats, lock camera input and start a
 * camera move whose completion is polled. Clear removes the used-card display only if AddUsedCard
 * actually added a card.
 */
using UnityEngine;
using SelroVan;
using SelroVan.Events;
using SelroVan.GameData;
using SelroVan.Operations;

public abstract class AbstractLogic
{
    protected Unit _unit;
    protected CardData _card;
    protected int _cardIndex;
    /// <summary>
    /// Set by subclasses when the logic replays a server event; SetUnitsStatsVisible then leaves
    /// stats alone unless forced.
    /// </summary>
    protected bool _prepareFromServerEvent = false;

    protected bool _isEnd = false;

    private bool _usedCardsAdded;
    protected bool _isMainLogic = false;
    protected CameraMovement _cameraMovement = null;
    
    protected bool _receivedGameEndedEvent = false;
    
    /// <summary>
    /// Camera root position captured in Prepare, used by RevertCameraToStartPosition.
    /// </summary>
    private Vector3 _startCameraPosition;
    /// <summary>
    /// True from MoveCameraToPosition until IsCameraMoveToPosition sees the camera stop.
    /// </summary>
    private bool _cameraGoToPosition = false;
    private bool _cameraLockPrevState;

    public abstract void Prepare(CardUsedEvent e, bool isMainLogic);

    public abstract void Update();

    public abstract void OnEvent(GameLogic.Events eventId, object args);

    public abstract bool CanBeCanceled();

    public abstract bool CanBeStopped();

    public abstract void OnServerResponse(AbstractResponse response);

    public abstract void OnServerEvent(AbstractEvent e);

    public virtual void Prepare(Unit unit, CardData card, int cardIndex, bool isMainLogic)
    {
        _unit = unit;
        _card = card;
        _cardIndex = cardIndex;
        _isMainLogic = isMainLogic;

        _cameraMovement = SingletonOneScene<GameLogic>.Instance().GetCameraMovement();
        if (_cameraMovement != null)
        {
            _startCameraPosition = _cameraMovement.rootTransform.transform.position;
        }

        // A logic missing its unit or card reports IsEnd immediately, so subclass Update methods
        // that check IsEnd do nothing.
        _isEnd = (_unit == null) || (_card == null);
    }

    public virtual void SetSlotIndex(int slotIndex, bool reaload)
    {
    }

    public virtual void Clear()
    {
        // The shared used-cards display is cleared only if this logic added to it.
        if (_usedCardsAdded)
        {
            SingletonOneScene<GameLogic>.Instance().gameUi.ClearUsedCards();
            _usedCardsAdded = false;
        }
        
        _receivedGameEndedEvent = false;
    }

    public virtual void Stop()
    {
    }

    public bool IsEnd()
    {
        return _isEnd;
    }

    public void ForceEnd()
    {
        _isEnd = true;
    }

    public bool IsMainLogic()
    {
        return _isMainLogic;
    }

    public CardData GetCard()
    {
        return _card;
    }

    public void SetReceivedGameEndedEvent(bool received)
    {
        _receivedGameEndedEvent = received;
    }

    protected void AddUsedCard(CardData card, bool isTriggered, bool isEnemyCard, bool startAnimation = false)
    {
        // With a null card or no game UI nothing is shown and _usedCardsAdded keeps its old value.
        if (card != null && SingletonOneScene<GameLogic>.Instance().gameUi != null)
        {
            SingletonOneScene<GameLogic>.Instance().gameUi.AddUsedCard(card, isTriggered, isEnemyCard);
            _usedCardsAdded = true;
            if (startAnimation)
            {
                SingletonOneScene<GameLogic>.Instance().gameUi.StartUsedCardsAnimation(false);
            }
        }
    }

    protected void SetUnitsStatsVisible(bool visible, bool force = false)
    {
        if (!_prepareFromServerEvent || force)
        {
            SingletonOneScene<GameLogic>.Instance().SetUnitsStatsVisible(visible);
        }
    }

    protected void MoveCameraToPosition(Vector3 position)
    {
        if (_cameraMovement != null)
        {
            _cameraMovement.MoveTo(position, false, true);
            _cameraGoToPosition = true;
        }
    }

    protected bool IsCameraMoveToPosition()
    {
        if (_cameraMovement != null)
        {
            // Polling: once the camera stops the flag drops to false and stays false until the
            // next MoveCameraToPosition.
            if (_cameraGoToPosition)
            {
                _cameraGoToPosition = _cameraMovement.IsMove();
            }
        }

        // Without a CameraMovement the flag is never set, so this returns false and callers
        // continue at once.
        return _cameraGoToPosition;
    }

    protected void RevertCameraToStartPosition()
    {
        if (_cameraMovement != null)
        {
            _cameraMovement.MoveTo(_startCameraPosition, false, true);
        }
    }

    protected void SetLockInput(bool val)
    {
        var processor = SingletonOneScene<GameLogic>.Instance().GetLogicProcessor();
        if (processor != null)
        {
            // This logic is passed along with the value; with no logic processor the request is
            // dropped.
            processor.SetCameraInputLock(this, val);
        }
    }
}
