/*
 * Card use response: an optional processor and an integer count of actions.
 */
using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class UseCardResponse : AbstractResponse
  {
    [Data(code = 0, isOptional = true)]
    public UseCardProcessor useCardProcessor;

    [Data(code = 1)]
    public int actions;

    /// <summary>
    /// The parameter action is stored in the field actions.
    /// </summary>
    public UseCardResponse(UseCardProcessor useCardProcessor, int action) : base(OperationCodes.UseCard)
    {
      this.useCardProcessor = useCardProcessor;
      this.actions = action;
    }

    public UseCardResponse() : base(OperationCodes.UseCard)
    {
    }
  }
}
