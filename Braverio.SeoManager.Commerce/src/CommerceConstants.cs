/*
 * Holds the provider name shared by the catalog tree handlers.
 */
namespace Braverio.SeoManager.Commerce
{
    public static class CommerceConstants
    {
        public const string PageProvider = "CatalogContent";
    }
}
