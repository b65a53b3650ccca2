/*
 * Request to convert cash into one of the packs listed below; it adds no local execution.
 */
using SelroVan.GameData;
using SelroVan.Utils;

namespace SelroVan.Operations
{
  public class ConvertCashRequest : AbstractOperation
  {
    /// <summary>
    /// The member order fixes the serialized numbers: BoosterPack1 is 0 and ReviveRunesPack3 is 10.
    /// </summary>
    public enum CashConversionPack
    {
      BoosterPack1 = 0,
      BoosterPack2, 
      BoosterPack3,
      BoosterPack4,
      BoosterPack5,
      CraftRunesPack1,
      CraftRunesPack2,
      CraftRunesPack3,
      ReviveRunesPack1,
      ReviveRunesPack2,
      ReviveRunesPack3,
    };

    [Data(code = 0)] 
    public CashConversionPack conversionPack;

    public ConvertCashRequest() : base(OperationCodes.ConvertCash)
    {
    }
  }
}
