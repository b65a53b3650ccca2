/*
 * Sort order, with ascending as 0, the default, and descending as 1.
 */
namespace SelroVan.Rating
{
    public enum Sorting
    {
        ASC,
        DESC,
    }
}
