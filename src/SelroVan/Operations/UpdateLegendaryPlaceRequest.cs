namespace SelroVan.Operations
{
  public class UpdateLegendaryPlaceRequest : AbstractOperation
  {
    public UpdateLegendaryPlaceRequest() : base(OperationCodes.UpdateLegendaryPlace)
    {
    }

    /// <summary>With no ladder of other players the account keeps the place it has.</summary>
    protected override void ExecuteImpl()
    {
      response = new UpdateLegendaryPlaceResponse {legendaryPlace = account.legendaryLadderPlace};
    }
  }
}
