/*
 * Request sending a list of rating counter increments; it adds no local execution.
 */
using System.Collections.Generic;
using SelroVan.Rating;
using SelroVan.Utils;


namespace SelroVan.Operations
{
  public class IncrementRatingCounterRequest : AbstractOperation
  {
    [Data(code = 0)]
    public List<RatingCounterIncrement> increments;

    public IncrementRatingCounterRequest() : base(OperationCodes.IncrementRatingCounter)
    {
    }
  }
}
