/*
 * Operation codes are numbered implicitly, with in-game operations before GAME_OPERATIONS_COUNT
 * and the rest after it, plus an error enum whose default is None.
 */
namespace SelroVan.Operations
{
    public enum OperationCodes
    {
        AbortGame,
        ChangeUnitDirection,
        ClientReady,
        PlayerReadyForTurn,
        DropCards,
        EndTurn,
        ReconnectGame,
        ReserveQteTime,
        RestartGame,
        ReviveMainHero,
        UseCard,
        /// <summary>
        /// It equals UseCard + 1, which is 11 since AbortGame is 0, so the eleven codes above sit
        /// below it; a new in-game code must go before UseCard or the count misses it, and
        /// AbortMatchMaking follows at 12.
        /// </summary>
        GAME_OPERATIONS_COUNT = UseCard + 1,


        AbortMatchMaking,
        Authorize,
        ConvertCash,
        CraftCards,
        DisassembleCard,
        FinishMateRest,
        GetDailyReward,
        Login,
        ModifyDeck,
        OpenBooster,
        PurchaseCash,
        RedeemPromoCode,
        SelectUpgrades,
        StartGame,
        UnlockAddon,
        UnlockArmor,
        UnlockUpgradeSlot,
        UpdateLegendaryPlace,
        UpgradeCards,
        UpgradeMate,
        UpdateDiscounts,
        ReceiveAchievement,
        ReceiveSuggestion,
        ShowSuggestion,
        LogEvent,
        InfoEvents,
        SyncGame,
        ReceiveADV,
        EndArenaGame,
        FinishCoolDown,
        StartCoolDown,
        GetCoolDown,
        RewardedVideo,
        IncrementRatingCounter,
        GetRatingByCounter,
        ClientIsAFK, 
        ResetAccountProgress
    }



    public enum OperationError
    {
        None,
        Failed,
        AnotherResponsePending
    }
}
