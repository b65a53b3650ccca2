/*
 * Response holding suggestion states; the parameterless constructor leaves the list null, and the
 * other stores the given list.
 */
using System.Collections.Generic;
using SelroVan.GameData;
using SelroVan.Utils;


namespace SelroVan.Operations
{
  public class ReceiveSuggestionResponse : AbstractResponse
  {
    [Data(code = 0)]
    public List<SuggestionState> suggestions;

    public ReceiveSuggestionResponse() : base(OperationCodes.ReceiveSuggestion)
    {
    }

    public ReceiveSuggestionResponse(List<SuggestionState> suggestions) : base(OperationCodes.ReceiveSuggestion)
    {
      this.suggestions = suggestions;
    }
  }
}
