/*
 * Discount update response; its optional DiscountsData holds a map of integer pairs, an end day,
 * text ids and an image link, and each field defaults to null or 0.
 */
using System.Collections.Generic;
using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class UpdateDiscountsResponse : AbstractResponse
  {
    [Data(code = 0, isOptional = true)]
    public DiscountsData discountsData;

    public UpdateDiscountsResponse() : base(OperationCodes.UpdateDiscounts)
    {
    }

    /// <summary>
    /// Sendable class, so it can nest inside the response; every field is optional.
    /// </summary>
    [SendableClass]
    public class DiscountsData
    {
      [Data(code = 0, isOptional = true)]
      public Dictionary<int, int> currentDiscounts = null;
      [Data(code = 1, isOptional = true)]
      public int currentDiscountsEndDay = 0;
      [Data(code = 2, isOptional = true)]
      public string titleTextId = null;
      [Data(code = 3, isOptional = true)]
      public string contentTextId = null;
      [Data(code = 4, isOptional = true)]
      public string imageUrl = null;
    }
  }
}
