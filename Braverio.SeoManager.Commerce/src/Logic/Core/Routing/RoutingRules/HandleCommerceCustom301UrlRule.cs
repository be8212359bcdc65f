/*
 * Turns a matched commerce URL record that is marked 301 or 410 into a recommended redirect or
 * gone response. Records that are missing or belong to another provider give back an empty
 * response. For a 301, an explicit redirect URL is normalized into an absolute or root-relative
 * target. Without one, the record's node id is resolved to that catalog content's master URL in
 * the record's language. A 410 record points the response at the configured gone file.
 */
using EPiServer;
using EPiServer.Core;
using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Core.Routing;
using Braverio.SeoManager.Logic.Core.Routing.RoutingRules;
using Braverio.SeoManager.Models.Domain;
using System;

namespace Braverio.SeoManager.Commerce.Logic.Core.Routing.RoutingRules
{
  public class HandleCommerceCustom301UrlRule : IRoutingRule
  {
    private readonly IUrlProvider _urlProvider;
    private readonly IContentService _contentService;

    public HandleCommerceCustom301UrlRule(IUrlProvider urlProvider, IContentService contentService)
    {
      _urlProvider = urlProvider;
      _contentService = contentService;
    }

    public UrlRecommendedResponse GetRecommendedActionForRequest(UrlRequest request)
    {
      var recommendedResponse = new UrlRecommendedResponse();

      var foundUrl = request.FoundUrl;

      // An empty response means no action is taken. This early return also ensures that foundUrl
      // is non-null for the 410 check further down.
      if (foundUrl == null || foundUrl.PageProvider != CommerceConstants.PageProvider) return recommendedResponse;

      if (foundUrl.HttpStatus == Constants.PERMANENT_REDIRECT_301)
      {
        // The 301 status is set before any target is known, so if neither branch below finds a
        // usable target, ActionIsNeeded stays false and the status is left unused.
        recommendedResponse.Target.HttpStatus = HttpStatus.Status301;
        // A redirect whose target equals the requested path, compared case-insensitively, is
        // skipped because it would point back to itself.
        if (!string.IsNullOrEmpty(foundUrl.RedirectUrl) &&
            !foundUrl.RedirectUrl.Equals(request.Url.Path, StringComparison.InvariantCultureIgnoreCase))
        {
          if (foundUrl.RedirectUrl.StartsWith("/http:", StringComparison.InvariantCultureIgnoreCase) || foundUrl.RedirectUrl.StartsWith("/https:", StringComparison.InvariantCultureIgnoreCase))
          {
            recommendedResponse.Target.Url = new UrlBuilder(foundUrl.RedirectUrl.Substring(1));
          }
          else if (!(foundUrl.RedirectUrl.StartsWith("http:", StringComparison.InvariantCultureIgnoreCase) || foundUrl.RedirectUrl.StartsWith("https:", StringComparison.InvariantCultureIgnoreCase) || foundUrl.RedirectUrl.StartsWith("/")))
          {
            // A relative value without a leading slash is made root-relative, so "shoes/red"
            // becomes "/shoes/red".
            recommendedResponse.Target.Url = new UrlBuilder("/" + foundUrl.RedirectUrl);
          }
          else
          {
            recommendedResponse.Target.Url = new UrlBuilder(foundUrl.RedirectUrl);
          }
          recommendedResponse.ActionIsNeeded = true;
          recommendedResponse.RequestHasBeenResolved = true;
        }
        else if (!string.IsNullOrWhiteSpace(foundUrl.NodeId))
        {
          // NodeId goes through Convert.ToInt32, so a non-numeric id throws instead of being
          // skipped.
          var redirectDestinationUrl = _contentService.GetContentMasterUrl(new ContentReference(Convert.ToInt32(foundUrl.NodeId), CommerceConstants.PageProvider), foundUrl.Language);
          if (!string.IsNullOrEmpty(redirectDestinationUrl) &&
              !redirectDestinationUrl.Equals(request.Url.Path, StringComparison.InvariantCultureIgnoreCase))
          {
            recommendedResponse.Target.Url = new UrlBuilder(redirectDestinationUrl);
            recommendedResponse.ActionIsNeeded = true;
            recommendedResponse.RequestHasBeenResolved = true;
          }
        }
      }

      //410 Content gone
      if (foundUrl.HttpStatus == Constants.GONE_410)
      {
        recommendedResponse.Target.HttpStatus = HttpStatus.Status410;
        // The target is whatever GlobalSettings.FileGone holds. No redirect URL from the record is
        // used here.
        recommendedResponse.Target.Url = new UrlBuilder(GlobalSettings.FileGone);
        recommendedResponse.ActionIsNeeded = true;
        recommendedResponse.RequestHasBeenResolved = true;
      }

      return recommendedResponse;
    }
  }
}
