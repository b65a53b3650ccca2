/*
 * Maps a card's area type to a new, uninitialised area object; Init must be called on the result
 * before use.
 */
using SelroVan.GameData;

namespace SelroVan.Areas
{
    public class AreaFactory
    {
        public AreaFactory()
        {
            
        }

        public static Area Create(CardData.AreaType type)
        {
            Area area = null;

            switch (type)
            {
                case CardData.AreaType.Round:
                    area = new AreaRound();
                    break;
                case CardData.AreaType.Sector:
                    area = new AreaSector();
                    break;
                // Flamer is a sector whose lines start two cells further out per line from the
                // centre.
                case CardData.AreaType.Flamer:
                    area = new AreaFlamer();
                    break;
                case CardData.AreaType.Line:
                    area = new AreaLine();
                    break;
                case CardData.AreaType.RangedLine:
                    area = new AreaRangedLine();
                    break;
                case CardData.AreaType.Square:
                    area = new AreaSquare();
                    break;

                // Unknown types are logged and return null, so callers must check the result
                // before calling Init.
                default:
                    Log.Error("AreaFactory: Unknown area type : " + type);
                    break;
            }

            return area;
        }
    }
}
