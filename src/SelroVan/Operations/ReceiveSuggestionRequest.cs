/*
 * A local run answers with one fixed suggestion: the strId, reward id, expiration and impression
 * delay set below, with expiration in seconds. It ignores the account.
 */
using System.Collections.Generic;
using SelroVan.GameData;
using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class ReceiveSuggestionRequest : AbstractOperation
  {
    public ReceiveSuggestionRequest() : base(OperationCodes.ReceiveSuggestion)
    {
    }

    protected override void ExecuteImpl()
    {
      List<SuggestionState> suggestions = new List<SuggestionState>
      {
        new SuggestionState()
        {
          expirationTimeSec = 60,
          rewardId = 2000,
          strId = "suggestion.starter.pack",
          impressDelaySec = 1000,
        }
      };
      response = new ReceiveSuggestionResponse(suggestions);
    }
  }
}
