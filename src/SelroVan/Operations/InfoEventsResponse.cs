/*
 * Response listing info events, each a sendable class with an id and text ids, an image link and a
 * link target. The parameterless constructor leaves the list null.
 */
using System.Collections.Generic;
using SelroVan.GameData;
using SelroVan.Utils;


namespace SelroVan.Operations
{
  public class InfoEventsResponse : AbstractResponse
  {
    [Data(code = 0)]
    public List<InfoEvent> infoEvents;

    public InfoEventsResponse()
        : base(OperationCodes.InfoEvents)
    {
    }

    public InfoEventsResponse(List<InfoEvent> infoEvents)
        : base(OperationCodes.InfoEvents)
    {
      this.infoEvents = infoEvents;
    }

    [SendableClass]
    public class InfoEvent
    {
      [Data(code = 0)]
      public long id;
      [Data(code = 1)]
      public string titleTextId;
      [Data(code = 2)]
      public string contentTextId;
      [Data(code = 3)]
      public string imageUrl;
      [Data(code = 4)]
      public string linkUrl;
      [Data(code = 5)]
      public string linkTextId;

      /// <summary>
      /// Unlike the fields above, store has no Data attribute and so has no serialized code.
      /// </summary>
      public Store store;
    }
  }
}
