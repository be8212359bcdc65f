/*
 * Resolves a request whose address is a catalog item's simple address into a 200 response that
 * serves that content directly. The response also carries a canonical link and, optionally,
 * alternate language links. Records from another provider are skipped. The simple-address lookup
 * then finds the content, and only catalog content leads to a resolved response.
 * GetAlternateLanguageUrls builds one entry per catalog language version, using the content's
 * master URL in each language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer;
using EPiServer.Core;
using EPiServer.Commerce.Catalog.ContentTypes;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Core.Routing;
using Braverio.SeoManager.Logic.Core.Routing.RoutingRules;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Models.Domain;

namespace Braverio.SeoManager.Commerce.Logic.Core.Routing.RoutingRules
{
    public class HandleCommerceSimpleAddressRule : BaseRoutingRule
    {
        private readonly IUrlFormatter _urlFormatter;
        private readonly IContentService _contentService;

        public HandleCommerceSimpleAddressRule(IUrlFormatter urlFormatter, IUrlProvider urlProvider, IContentService contentService)
            : base(urlProvider)
        {
            _urlFormatter = urlFormatter;
            _contentService = contentService;
        }

        public override UrlRecommendedResponse GetRecommendedActionForRequest(UrlRequest request)
        {
            UrlRecommendedResponse recommendedResponse = new UrlRecommendedResponse();

            // Unlike the 301 rule, a null FoundUrl does not stop here. The lookup below still runs
            // and receives null.
            if (request.FoundUrl != null && request.FoundUrl.PageProvider != CommerceConstants.PageProvider)
            {
                return recommendedResponse;
            }

            var page = _urlProvider.GetSimpleAddressTargetContent(request.Site.Name, CommerceConstants.PageProvider, request.FoundUrl);

            // Any non-catalog content, or no match at all, returns the empty response and leaves
            // the request unresolved.
            if (page == null || !(page is CatalogContentBase)) return recommendedResponse;
            var simpleAddressPage = page as CatalogContentBase;
            recommendedResponse.ActionIsNeeded = true;
            // A 200 status with Target.Page set means the content is served under the requested
            // address rather than redirected.
            recommendedResponse.Target.HttpStatus = HttpStatus.Status200;
            recommendedResponse.Target.Page = simpleAddressPage.ContentLink;
            recommendedResponse.Target.Language = simpleAddressPage.Language.Name;
            recommendedResponse.RequestHasBeenResolved = true;

            // Canonical Link ---------------
            string canonicalUrl = _urlProvider.GetContentCanonicalLink(request.BaseUrl, simpleAddressPage.ContentLink,
                recommendedResponse.Target.Language);
            // The canonical link is only added when it differs from the full request URL, compared
            // case-insensitively.
            if (!string.IsNullOrWhiteSpace(canonicalUrl) && !request.Url.ToString().Equals(canonicalUrl, StringComparison.InvariantCultureIgnoreCase))
            {
                recommendedResponse.Target.CanonicalLink = new UrlBuilder(canonicalUrl);
            }

            // Alternate Language Links ------------

            if (GlobalSettings.UseAlternateLanguageUrls)
            {
                // This list is built only when the global alternate-language setting is on.
                // Otherwise the property is left untouched.
                recommendedResponse.Target.AlternateLanguageLinks = GetAlternateLanguageUrls(simpleAddressPage.ContentLink);
            }

            return recommendedResponse;
        }

        public List<UrlData> GetAlternateLanguageUrls(ContentReference contentReference)
        {
            var languageVersions =
                _contentService.GetContentLanguageVersions(contentReference).OfType<CatalogContentBase>().ToList();

            return languageVersions.Select(v =>
            {
                return new UrlData
                {
                    RequestUrl = _contentService.GetContentMasterUrl(contentReference, v.Language.Name),
                    Language = v.Language.Name
                };
            }).ToList();

        }
    }
}
