/*
 * Opens a booster locally by creating GameParameters.boosterCardsCount cards at Booster craft
 * level for the current account.
 */
using SelroVan.GameData;
using SelroVan.Utils;


namespace SelroVan.Operations
{
  public class OpenBoosterRequest : AbstractOperation
  {
    public OpenBoosterRequest() : base(OperationCodes.OpenBooster)
    {
    }

    protected override void ExecuteImpl()
    {
      int[] cardIds = new int[GameParameters.boosterCardsCount];

      bool allCommon = true;
      bool allCardsIsCommonExCepLast = false;

      for (int i = 0; i < cardIds.Length; i++)
      {
        // The flag reflects only the cards before this one. Example: with 5 cards and cards 0 to 3
        // all common, the fifth is created with true. A single-card booster always gets true.
        if (i == cardIds.Length - 1 && allCommon)
        {
          allCardsIsCommonExCepLast = true;
        }

        cardIds[i] = AccountUtils.CreateCard(AccountUtils.CraftLevel.Booster, ServerRequest.account, allCardsIsCommonExCepLast);

        CardData currentCard = CardsDB.Get(cardIds[i]);
        allCommon &= currentCard.rarity == CardData.Rarity.Common;
      }

      response = new OpenBoosterResponse(cardIds);
    }
  }
}
