/*
 * Crafts a card locally: the result id is 0 on failure, and it is returned in a CraftCardResponse.
 */
using SelroVan.Utils;
using SelroVan.GameData;


namespace SelroVan.Operations
{
  public class CraftCardRequest : AbstractOperation
  {
    [Data(code = 0)]
    public AccountUtils.CraftLevel craftLevel;

    [Data(code = 1)]
    public bool useCraftEnhancer;

    [Data(code = 2)]
    public int requestedCardId;

    public CraftCardRequest() : base(OperationCodes.CraftCards)
    {
    }

    protected override void ExecuteImpl()
    {
      CraftChanceData cd = CraftChancesDB.Get(craftLevel);
      int cardId = 0;
      // A requested id is granted only if its craft group is among the account's craft groups,
      // otherwise 0. This path ignores failChance and the enhancer.
      if (requestedCardId > 0)
      {
        CardData requestedCard = CardsDB.Get(requestedCardId);
        if (ServerRequest.account.craftGroups.Contains(requestedCard.craftGroup))
        {
          cardId = requestedCardId;
        }
      }
      else if (useCraftEnhancer || GameUtils.Random(1000) >= cd.failChance)
      {
        cardId = GetCard(ServerRequest.account, craftLevel);
      }
      response = new CraftCardResponse(cardId);
      Log.Debug("Crafted card " + cardId + CardsDB.Get(cardId));
    }

    /// <summary>
    /// Tutorial 3 is checked before tutorial 4, so an account that has finished neither gets the
    /// first fixed id.
    /// </summary>
    private static int GetCard(AccountData account, AccountUtils.CraftLevel craftLevel)
    {
      if (!GameUtils.IsTutorialCompleted(account, 3))
      {
        return 5030;
      }

      if (!GameUtils.IsTutorialCompleted(account, 4))
      {
        return 191200;
      }

      return AccountUtils.CreateCard(craftLevel, account, false);
    }

  }
}
