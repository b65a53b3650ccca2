/*
 * Request marking the suggestion strId as shown; it adds no local execution.
 */
using SelroVan.GameData;
using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class ShowSuggestionRequest : AbstractOperation
  {
    [Data(code = 0)]
    public string strId;

    public ShowSuggestionRequest() : base(OperationCodes.ShowSuggestion)
    {
    }
  }
}
