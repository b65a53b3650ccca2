/*
 * Request for ratings by counter columns, with optional topCount and neighbourRadius. A local run
 * answers with an empty rating whose list and dictionary are non-null.
 */
using System.Collections.Generic;
using SelroVan.Rating;
using SelroVan.Utils;


namespace SelroVan.Operations
{
  public class GetRatingByCounterRequest : AbstractOperation
  {
    /// <summary>
    /// These defaults stay in place when the optional fields are absent from a deserialized
    /// request.
    /// </summary>
    private static readonly int DEFAULT_TOP_COUNT = 100;
    private static readonly int DEFAULT_NEIGHBOUR_RADIUS = 10;

    [Data(code = 0)]
    public List<RatingColumn> columns;
    [Data(code = 1, isOptional = true)]
    public int topCount = DEFAULT_TOP_COUNT;
    [Data(code = 2, isOptional = true)]
    public int neighbourRadius = DEFAULT_NEIGHBOUR_RADIUS;

    public GetRatingByCounterRequest() : base(OperationCodes.GetRatingByCounter)
    {
    }

    /// <summary>Offline play keeps no rating table: the rating is empty.</summary>
    protected override void ExecuteImpl()
    {
      response = new GetRatingByCounterResponse(new Rating.Rating { top = new List<RatingItem>(), globalCounters = new Dictionary<int, long>() });
    }
  }
}
