/*
 * Response carrying a single legendaryPlace integer.
 */
using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class UpdateLegendaryPlaceResponse : AbstractResponse
  {
    [Data(code = 0)]
    public int legendaryPlace;

    public UpdateLegendaryPlaceResponse() : base(OperationCodes.UpdateLegendaryPlace)
    {
    }
  }
}
