/*
 * Responses that carry little beyond their operation code. DropCardsResponse may also carry the
 * cards drawn after a drop.
 */
namespace SelroVan.Operations
{
    public class DropCardsResponse : AbstractResponse
    {
        [Data(code = 0, isOptional = true)]
        public int[] cardsDrawed;

        public DropCardsResponse() : base(OperationCodes.DropCards)
        {
        }
    }

    public class ClientIsAFKResponse : AbstractResponse
    {
        public ClientIsAFKResponse() : base(OperationCodes.ClientIsAFK)
        {
        }
    }
}
