using System;
using EPiServer;
using EPiServer.ServiceLocation;
using EPiServer.Web.Routing;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Braverio.SeoManager.Models.Domain;
using Constants = Braverio.SeoManager.Logic.Common.Constants;

namespace Braverio.SeoManager.Logic.Core.Routing
{
    public static class SeoToolboxRouteHandler
    {
        /// <summary>
        /// Acts on the recommendation SeoToolboxRoute or RoutedContent put in the route data. Redirects answer at
        /// once; a page to serve (200 with a page or URL) and the 404 and 410 targets rewrite the
        /// request to that address and record the original in Items["SEO:OldURL"] and
        /// Items["SEO:OldQS"], so SEOToolboxMiddleware runs the pipeline again to render it under
        /// the original URL. Failures leave the response as it was.
        /// </summary>
        public static void HandleRequest(HttpContext context)
        {
            try
            {
                var recommendedAction = context.GetRouteData().DataTokens[RoutingConstants.SEOManagerRecommendedAction] as UrlRecommendedResponse;

                if (recommendedAction != null && recommendedAction.ActionIsNeeded && !context.Response.HasStarted)
                {
                    // The first pass through the pipeline ended in 404; what it set is dropped.
                    context.Response.Clear();
                    switch (recommendedAction.Target.HttpStatus)
                    {
                        case HttpStatus.Status301:
                            // No caching, so a browser or proxy won't keep serving an old redirect
                            // after the rule is changed.
                            NoCache(context.Response);
                            context.Response.Redirect(recommendedAction.Target.Url.ToString(), true);
                            break;
                        case HttpStatus.Status302:
                            NoCache(context.Response);
                            context.Response.Redirect(recommendedAction.Target.Url.ToString(), false);
                            break;
                        case HttpStatus.Status200:
                            // Plain-text mode applies only when there is neither a page nor a URL;
                            // otherwise the page is rendered with canonical and alternate links
                            // added.
                            if (recommendedAction.Target.Page == null &&
                                recommendedAction.Target.Url == null &&
                                !String.IsNullOrWhiteSpace(recommendedAction.Target.FreeText))
                            {
                                // Content is in FreeText
                                NoCache(context.Response);
                                context.Response.ContentType = "text/plain";
                                context.Response.WriteAsync(recommendedAction.Target.FreeText).GetAwaiter().GetResult();
                                break;
                            }
                            else
                            {
                                AddItemsToContext(context, recommendedAction);
                                var pageUrl = recommendedAction.Target.Url?.ToString()
                                              ?? UrlResolver.Current.GetUrl(recommendedAction.Target.Page, recommendedAction.Target.Language);
                                var query = context.Request.QueryString;
                                TransferTo(context, pageUrl);
                                // The page keeps the request's query string unless its address has one.
                                if (!context.Request.QueryString.HasValue)
                                    context.Request.QueryString = query;
                            }

                            break;
                        case HttpStatus.Status410:
                            NoCache(context.Response);
                            context.Response.StatusCode = StatusCodes.Status410Gone;
                            TransferTo(context, recommendedAction.Target.Url?.ToString());
                            break;
                        case HttpStatus.Status404:
                            NoCache(context.Response);
                            context.Response.StatusCode = StatusCodes.Status404NotFound;
                            TransferTo(context, recommendedAction.Target.Url?.ToString());
                            break;
                    }
                }
            }
            catch {}
        }

        private static void NoCache(HttpResponse response)
        {
            response.Headers.CacheControl = "no-cache";
            response.Headers.Expires = "-1";
        }

        /// <summary>
        /// Rewrites the request's path and query to the target (its path when absolute), keeping
        /// the original for SEOToolboxMiddleware to run the pipeline again and then restore. An
        /// empty target leaves the request as it is.
        /// </summary>
        private static void TransferTo(HttpContext context, string target)
        {
            if (String.IsNullOrWhiteSpace(target))
            {
                return;
            }

            var url = new UrlBuilder(target);
            context.Items["SEO:OldURL"] = context.Request.Path.ToString();
            context.Items["SEO:OldQS"] = context.Request.QueryString;
            context.Request.Path = new PathString(UrlFormatter.AddStartingSlash(url.Path ?? ""));
            context.Request.QueryString = new QueryString(url.Query);
        }

        private static void AddItemsToContext(HttpContext context, UrlRecommendedResponse recommendedAction)
        {
            // Also look for additional things in Items, like canonical tags etc
            if (recommendedAction.Target.CanonicalLink != null ||
                (recommendedAction.Target.AlternateLanguageLinks != null && recommendedAction.Target.AlternateLanguageLinks.Count > 0)
                ||
                (context.Items[Constants.Routing.CanonicalLinksKey] != null))
            {
                var req = context.Request;
                string baseString = req.Scheme + "://" + req.Host.Value;
                var configuration = ServiceLocator.Current.GetInstance<IConfiguration>();
                bool useHttps = req.Scheme.Equals("https", StringComparison.InvariantCultureIgnoreCase) || configuration["HrefLangHttps"] == "1" || string.Equals(req.Headers["X-Forwarded-Proto"], "https", StringComparison.OrdinalIgnoreCase) || string.Equals(req.Headers["Cluster-Https"], "on", StringComparison.OrdinalIgnoreCase);

                if (useHttps)
                    baseString = baseString.Replace("http:/", "https:/");

                if (recommendedAction.Target.CanonicalLink != null)
                {
                    string canonicalLink = recommendedAction.Target.CanonicalLink.ToString();

                    if (canonicalLink.IndexOf(":/") > 0)
                    {
                        // Absolute URL
                        context.Items[Constants.Routing.CanonicalLinksKey] = canonicalLink;
                    }
                    else
                    {
                        context.Items[Constants.Routing.CanonicalLinksKey] =
                            $"{baseString}{canonicalLink}";
                    }
                }
                else if (context.Items[Constants.Routing.CanonicalLinksKey] != null)
                {
                    string canonicalLink = context.Items[Constants.Routing.CanonicalLinksKey].ToString();

                    if (canonicalLink.IndexOf(":/") > 0)
                    {
                        // Absolute URL
                        context.Items[Constants.Routing.CanonicalLinksKey] = canonicalLink;
                    }
                    else
                    {
                        context.Items[Constants.Routing.CanonicalLinksKey] =
                            $"{baseString}{canonicalLink}";
                    }
                }

                if (recommendedAction.Target.AlternateLanguageLinks != null &&
                    recommendedAction.Target.AlternateLanguageLinks.Count > 0)
                {
                    foreach (var alternateLangLink in recommendedAction.Target.AlternateLanguageLinks)
                    {
                        if (alternateLangLink.RequestUrl.IndexOf(":/") > 0)
                        {
                            // Absolute URL
                            // For HttpContext, HrefLangTag is rewritten or added
                            context.Items[$"seomanageralternateurl{alternateLangLink.Language}"] =
                                alternateLangLink.RequestUrl;
                        }
                        else
                        {
                            context.Items[$"seomanageralternateurl{alternateLangLink.Language}"] =
                                $"{baseString}{alternateLangLink.RequestUrl}";
                        }
                    }
                }
            }
        }

    }

}
