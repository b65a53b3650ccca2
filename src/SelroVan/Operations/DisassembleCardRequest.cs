/*
 * Request to disassemble count copies of one card id; it adds no local execution.
 */
using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class DisassembleCardRequest : AbstractOperation
  {
    [Data(code = 0)]
    public int cardId;

    [Data(code = 1)]
    public int count;

    public DisassembleCardRequest() : base(OperationCodes.DisassembleCard)
    {
    }
  }
}
