/*
 * Store identifiers, where Undefined is 0 and so is the default value.
 */
namespace SelroVan
{
    public enum Store
    {
        Undefined,
        GooglePlay,
        AppStore,
        Amazon,
        SamsungApps,
        PC
    }
}
