/*
 * Game event kinds with every number written out, from Empty at -1 through ChangeAccountRating at
 * 38, so reordering lines leaves the values unchanged while editing a number changes what existing
 * data means.
 */
namespace SelroVan.GameEvents
{
    public enum GameEventType
    {
        /// <summary>
        /// default(GameEventType) is 0, which is UnitDied and not Empty, so an unset field reads as
        /// a death event.
        /// </summary>
        Empty = -1,
        UnitDied = 0,
        MissionStart = 1,
        UnitPreparedForTurn = 2,
        ActivateQuestObject = 3,
        DeactivateQuestObject = 4,
        GameMessage = 5,
        EnterTriggerZone = 6,
        MissionWon = 7,
        MissionLose = 8,
        PlayActionEffectOnUnit = 9,
        SpawnUnits = 10,
        SpawnedUnit = 11,
        MissionEnded = 12,
        NewTurn = 13,
        QuestGlobalParamChanged = 14,
        ChangeQuestGlobalParam = 15,
        RewardCollected = 16,
        ChallengeComplete = 17,
        KillUnitsInTriggerZone = 18, 
        KillUnitsWithQuestObjectId = 19,
        KillUnitsWithQuestObjectIdNoRevive = 20,
        KillUnitsInTriggerZoneNoRevive = 21,
        KillUnitsInTriggerZoneInstantly = 22, 
        UnitCreated = 23,
        UnitTakeDamage = 24,
        UnitUseCard = 25,
        DamageUnitsWithQuestObjectId = 26,
        DamageUnitsInTriggerZone = 27,
        PlayerReadyForTurn = 28,
        UnitActionPointsAdded = 29,
        PlayerReserverQteTime = 30,


        /// <summary>
        /// The blank lines leave no gap in the numbering; 30 is followed directly by 31.
        /// </summary>
        GamePopupMessage = 31,
        GameRewardMessage = 32,
        GameCurrentWaveMessage = 33,
        InsertCardInDeckInTriggerZone = 34, 
        UnitHealed = 35,
        KillUnitsWithQuestObjectIdInstantly = 36,
        InsertCardInDeckWithObjectId = 37,
        ChangeAccountRating = 38,
    }
}
