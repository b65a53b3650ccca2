/*
 * Request naming an event with optional string parameters. Its local run sets no response, so
 * Execute returns the base response holding the requestUID.
 */
using System.Collections.Generic;
using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class LogEventRequest : AbstractOperation
  {
    [Data(code = 0)]
    public string eventName;

    [Data(code = 1, isOptional = true)]
    public Dictionary<string, string> parameters;

    public LogEventRequest() : base(OperationCodes.LogEvent)
    {
    }

    protected override void ExecuteImpl()
    {

    }
  }
}
