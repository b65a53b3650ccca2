/*
 * Event identifiers are numbered implicitly from 0, so Deauthorized is both the first member and
 * the default value, and inserting a member shifts every later number wherever those numbers are
 * stored or sent.
 */
namespace SelroVan.Events
{
    public enum EventId
    {
        Deauthorized,
        GameReady,
        GameInterrupted,
        MessageFromServer,

        //Main Menu
        UserLoggedIn,

        //Combat
        SpawnedUnit,
        Spawn,
        UnitTurn,
        UnitChangedDirection,
        CardUsed,
        CardsDropped,
        UnitPassedTurn,
        MissionCompleted,
        UnitDied,
        RemoveStatus,
        OverwatchUsed,
        GameEnded,
        HeroRevived,
        KillUnits,
        TurnTimeEnded,
        TurnTimerStarted,
        PlayerReservedQteTime,
        AchievementEvent,
        Disconnect
    }
}
