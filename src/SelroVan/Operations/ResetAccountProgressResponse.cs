/*
 * The bool constructor chains to the parameterless one, so the operation code is set in one place
 * before isReset is stored.
 */
using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class ResetAccountProgressResponse : AbstractResponse
  {
    [Data(code = 0)]
    public bool isReset;

    public ResetAccountProgressResponse() : base(OperationCodes.ResetAccountProgress)
    {
    }

    public ResetAccountProgressResponse(bool isReset) : this()
    {
      this.isReset = isReset;
    }
  }
}
