namespace Braverio.SeoManager.Logic.Core.Routing
{
    public static class RoutingConstants
    {
        /// <summary>
        /// The route value under which SeoToolboxRoute hands its recommendation to the route handler.
        /// </summary>
        public const string SEOManagerRecommendedAction = "SEOManagerRecommendedAction";
    }
}
