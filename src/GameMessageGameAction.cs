/*
 * Passable action that queues game messages and runs until the UI shows none. On the first update
 * with a game UI it hands all stored messages over and empties its list. Each update after that
 * advances the UI's messages and keeps running while a message or reward popup is visible.
 */
using System.Collections.Generic;
using UnityEngine;
using SelroVan.GameEvents;

public class GameMessageGameAction : AbstractGameAction
{
    private bool _prepared;
    private readonly List<GameEvent> _gameMessages = new List<GameEvent>();

    public GameMessageGameAction(GameEvent message)
    {
        AddMessage(message);
        SetPassable(true);
    }

    public void AddMessage(GameEvent message)
    {
        if (message == null)
        {
            throw new System.ArgumentNullException();
        }

        _gameMessages.Add(message);
    }

    protected override bool OnUpdate()
    {
        var gameUi = SingletonOneScene<GameLogic>.Instance().gameUi;

        if (gameUi == null)
        {
            // With no game UI the action ends and queued messages are never shown.
            return false;
        }

        if (!_prepared)
        {
            foreach (var message in _gameMessages)
            {
                gameUi.AddGameMessage(message);
            }

            _gameMessages.Clear();
            _prepared = true;
        }

        gameUi.UpdateGameMessages();

        return gameUi.IsShowsGameMessage() || gameUi.IsRewardPopupMessageVisible();
    }
}
