/*
 * Base for purchase requests, adding optional receipt, json and signature strings under codes 253
 * to 255. Run locally, it answers with a PaidOperationResponse whose alreadyProcessed is false.
 */
using SelroVan.GameData;
using SelroVan.Utils;

namespace SelroVan.Operations
{
  public abstract class AbstractPaidOperation : AbstractOperation
  {
    [Data(code = 255, isOptional = true)]
    public string receipt;

    [Data(code = 254, isOptional = true)]
    public string json;

    [Data(code = 253, isOptional = true)]
    public string signature;

    protected AbstractPaidOperation(OperationCodes operationCode) : base(operationCode)
    {
    }

    protected override void ExecuteImpl()
    {
      response = new PaidOperationResponse(operationCode);
    }

    private class PurchaseCheckResult
    {
      public string transactionId;
      public string orderDetails;

      /// <summary>
      /// True only when transactionId is neither null nor empty.
      /// </summary>
      public bool IsTransactionIdValid()
      {
        return !string.IsNullOrEmpty(transactionId);
      }
    }
  }
}
