/*
 * A local run answers with an InfoEventsResponse whose event list is empty but not null.
 */
using System.Collections.Generic;
using SelroVan.Utils;


namespace SelroVan.Operations
{
  public class InfoEventsRequest : AbstractOperation
  {
    public InfoEventsRequest() : base(OperationCodes.InfoEvents)
    {
    }

    protected override void ExecuteImpl()
    {
      response = new InfoEventsResponse(new List<InfoEventsResponse.InfoEvent>());
    }
  }
}
