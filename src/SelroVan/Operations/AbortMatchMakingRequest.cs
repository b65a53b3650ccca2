/*
 * Request that cancels matchmaking; it carries only the playWithBot flag and adds no local
 * execution of its own.
 */
using SelroVan.Utils;

namespace SelroVan.Operations
{
  class AbortMatchMakingRequest : AbstractOperation
  {
    [Data(code = 0)]
    public bool playWithBot;

    public AbortMatchMakingRequest() : base(OperationCodes.AbortMatchMaking)
    {
    }
  }
}
