/*
 * Response carrying one Rating; the parameterless constructor leaves rating null, and the other
 * stores the given instance.
 */
using SelroVan.Rating;
using SelroVan.Utils;


namespace SelroVan.Operations
{
  public class GetRatingByCounterResponse : AbstractResponse
  {
    [Data(code = 0)]
    public Rating.Rating rating;

    public GetRatingByCounterResponse()
        : base(OperationCodes.GetRatingByCounter)
    {
    }

    public GetRatingByCounterResponse(Rating.Rating rating)
        : base(OperationCodes.GetRatingByCounter)
    {
      this.rating = rating;
    }
  }
}
