/*
 * Request replacing the deck of one armor type with a map of integer pairs; it adds no local
 * execution.
 */
using System.Collections.Generic;
using SelroVan.Utils;
using SelroVan.GameData;


namespace SelroVan.Operations
{
  public class ModifyDeckRequest : AbstractOperation
  {
    [Data(code = 0)]
    public AccountData.ArmorType armorType;

    [Data(code = 1)]
    public Dictionary<int, int> deckCards;

    public ModifyDeckRequest() : base(OperationCodes.ModifyDeck)
    {
    }
  }
}
