/*
 * A local run resets progress by deleting every persistent file, and then answers with isReset
 * true. The response is built only if the deletion returns without throwing.
 */
using SelroVan.GameData;
using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class ResetAccountProgressRequest : AbstractOperation
  {
    public ResetAccountProgressRequest() : base(OperationCodes.ResetAccountProgress)
    {
    }

    /// <summary>The progress starts again: the local account and the saved games are dropped (the persistent files
    /// hold nothing else), so the next load starts from the shipped account.</summary>
    protected override void ExecuteImpl()
    {
      global::Utils.DeleteAllPersistentFiles();
      response = new ResetAccountProgressResponse(true);
    }
  }
}
