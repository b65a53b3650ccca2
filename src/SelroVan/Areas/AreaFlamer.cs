/*
 * A sector whose lines start two cells further out for each line away from the centre.
 */
namespace SelroVan.Areas
{
    public class AreaFlamer : AreaSector
    {
        public AreaFlamer()
            : base()
        {

        }

        protected override int GetStep() 
        {
            return 2;
        }
    }
}
