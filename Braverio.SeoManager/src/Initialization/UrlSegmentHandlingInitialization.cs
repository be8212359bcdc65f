/*
 * Rewrites each URL segment as the CMS creates it, passing it through the URL formatter. Segments
 * are left untouched when the module should not handle requests, when the default CMS URL format
 * is chosen, or when the segment matches the ignore filters. Initialize resolves the formatter
 * before subscribing to the Created event, so the formatter is set when the handler first runs.
 */
using EPiServer;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using EPiServer.Web.Routing.Segments;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Core.Routing;
using System;

namespace Braverio.SeoManager.Initialization
{
    [ModuleDependency(typeof(EPiServer.Web.InitializationModule), typeof(StructureMapInitialization))]
    public class UrlSegmentHandlingInitialization : IInitializableModule
    {
        private IUrlFormatter _urlFormatter;
        public void Initialize(InitializationEngine context)
        {
            _urlFormatter = context.Locate.Advanced.GetInstance<IUrlFormatter>();
            context.Locate.Advanced.GetInstance<IUrlSegmentCreator>().Created += new EventHandler<UrlSegmentEventArgs>(UrlSegmentOnCreatedUrlSegment);
        }

        /// <summary>
        /// Forcing all routingsegments to be changed before the are saved or used in SimpleRouting.
        /// </summary>
        private void UrlSegmentOnCreatedUrlSegment(object sender, UrlSegmentEventArgs urlSegmentEventArgs)
        {
            // Both settings are read on every segment, so a change to either takes effect for the
            // next segment created.
            if (GlobalSettings.SeoManagerShouldHandleRequestsShort && GlobalSettings.UseEPiServerDefaultUrlFormat == false)
            {
                var segment = urlSegmentEventArgs.RoutingSegment.RouteSegment;
                // The builder is used only to test the segment against the ignore filters.
                var builder = new UrlBuilder(segment);

                if (RequestContextExtensions.UrlMatchesIgnoreFilters(builder) == false)
                {
                    segment = _urlFormatter.BeautifyUrlSegment(segment);
                    // Writing the segment back into the event args is what makes the beautified
                    // form the one the CMS keeps.
                    urlSegmentEventArgs.RoutingSegment.RouteSegment = segment;
                }
            }
        }

        public void Uninitialize(InitializationEngine context)
        {
            // Detaches the handler added in Initialize; delegate equality matches it by target and
            // method.
            context.Locate.Advanced.GetInstance<IUrlSegmentCreator>().Created -= new EventHandler<UrlSegmentEventArgs>(UrlSegmentOnCreatedUrlSegment);
        }

        public void Preload(string[] parameters)
        {
        }
    }
}
