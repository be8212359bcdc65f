namespace Braverio.SeoManager.Logic.Core.Routing
{
    public static class RoutingConstants
    {
        /// <summary>
        /// The route value under which SeoToolboxRoute hands its recommendation to the route handler.
        /// </summary>
        public const string SEOManagerRecommendedAction = "SEOManagerRecommendedAction";

        /// <summary>
        /// The keys under which the routing rules of each stage are registered (keyed IRoutingRule
        /// services, tried in the order of registration; the Commerce part adds its rules to them).
        /// </summary>
        public const string LastRouteRules = "SEOManager:LastRouteRules";
        public const string RoutedEventRules = "SEOManager:RoutedEventRules";
        public const string VirtualPathCreatedRules = "SEOManager:VirtualPathCreatedRules";
    }
}
