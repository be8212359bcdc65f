using System;
using System.Configuration;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using EPiServer;
using EPiServer.Core;
using EPiServer.Core.Html.StringParsing;
using EPiServer.Core.Internal;
using EPiServer.Framework.Localization;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using EPiServer.Web.Routing;
using EPiServer.Web.Routing.Internal;
using Braverio.SeoManager.Logic.Common.Constants;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Models.Domain;
using Constants = Braverio.SeoManager.Logic.Common.Constants;

namespace Braverio.SeoManager.Logic.Core.Routing
{
    public class SeoManagerMultiplexingRouteHandler : MultiplexingRouteHandler
    {
        public const string RoutingCancelled = "RoutingCancelled";
        private readonly IContentService _epiService;
        public SeoManagerMultiplexingRouteHandler(IContentLoader contentLoader, IPermanentLinkMapper permanentLinkMapper, TemplateResolver templateResolver, EPiServer.Globalization.Internal.UpdateCurrentLanguage updateCurrentLanguage, IContentService epiService, LocalizationService current, EPiServer.Globalization.LanguageResolver languageResolver) : base(contentLoader, permanentLinkMapper, templateResolver, updateCurrentLanguage, current, languageResolver)
        {
            _epiService = epiService;
        }

        /// <summary>
        /// When SeoManager has cancelled routing, the base redirect is skipped so it can't override
        /// the response SeoManager chose; pages that are external shortcuts still redirect.
        /// </summary>
        protected override void RedirectIfNeeded(RequestContext requestContext, PageData page)
        {
            if (requestContext.RouteData.DataTokens[RoutingCancelled] is bool value && value && page.LinkType != PageShortcutType.External)
            {
                return;
            }

            base.RedirectIfNeeded(requestContext, page);
        }

        protected override PageRouteHandler GetPageRouteHandler(object routedData, string path, string language,
            bool return404)
        {
            var handler = base.GetPageRouteHandler(routedData, path, language, return404);
            return handler;
        }

        /// <summary>
        /// The target path decides the handler: a path containing ".aspx" goes to Web Forms, any
        /// other non-empty path goes to MVC, and an empty one falls back to normal content routing.
        /// </summary>
        public override IRouteHandler GetRouteHandler(RequestContext requestContext)
        {
            if (requestContext.HasBeenRoutedBySeoManager())
            {
                var targetPath = HandleRequest(requestContext);

                if (targetPath.IndexOf(".aspx", StringComparison.InvariantCultureIgnoreCase) > -1)
                {
                    return new PageRouteHandler("~" + targetPath, false);
                }

                if (!String.IsNullOrWhiteSpace(targetPath))
                {
                    // With no controller in the route, the first path segment is taken as the
                    // controller. For example, "/Search?q=1" gives "Search", because the regex
                    // stops at a dot or a question mark.
                    if (requestContext.RouteData.Values["controller"] == null)
                    {
                        var m = reContr.Match(targetPath);
                        if (m.Success)
                        {
                            requestContext.RouteData.Values.Add("controller", m.Groups[1].Value);
                        }
                    }

                    return new MvcRouteHandler();
                }
            }

            return base.GetRouteHandler(requestContext);
        }

        /// <summary>
        /// Matches the text after the first slash up to the first "." or "?".
        /// </summary>
        static Regex reContr = new Regex(@"/([^\.\?]+)");
        /// <summary>
        /// Returns a path only when the 404 or 410 target cannot be mapped to content; every other
        /// case returns an empty string. The catch-all also swallows the ThreadAbortException that
        /// Redirect and Response.End raise.
        /// </summary>
        private string HandleRequest(RequestContext requestContext)
        {
            string targetPath = "";

            try
            {
                var recommendedAction = requestContext.GetSeoManagerRoutingRecommendation();

                if (recommendedAction.ActionIsNeeded)
                {
                    switch (recommendedAction.Target.HttpStatus)
                    {
                        case HttpStatus.Status301:
                            // No caching, so a browser or proxy won't keep serving an old redirect
                            // after the rule is changed.
                            requestContext.HttpContext.Response.CacheControl = "no-cache";
                            requestContext.HttpContext.Response.Expires = -1;
                            requestContext.HttpContext.Response.RedirectPermanent(recommendedAction.Target.Url.ToString(), true);
                            break;
                        case HttpStatus.Status302:
                            requestContext.HttpContext.Response.CacheControl = "no-cache";
                            requestContext.HttpContext.Response.Expires = -1;
                            requestContext.HttpContext.Response.Redirect(recommendedAction.Target.Url.ToString(), true);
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
                                requestContext.HttpContext.Response.CacheControl = "no-cache";
                                requestContext.HttpContext.Response.Expires = -1;
                                requestContext.HttpContext.Response.ContentType = "text/plain";
                                requestContext.HttpContext.Response.Clear();
                                requestContext.HttpContext.Response.Write(recommendedAction.Target.FreeText);
                                requestContext.HttpContext.Response.Flush();
                                requestContext.HttpContext.Response.Close();
                                requestContext.HttpContext.Response.End();
                                break;
                            }
                            else
                            {
                                AddItemsToContext(recommendedAction);
                            }

                            break;
                        case HttpStatus.Status410:
                            requestContext.HttpContext.Response.CacheControl = "no-cache";
                            requestContext.HttpContext.Response.Expires = -1;
                            // Without this, IIS replaces the body with its own error page and the
                            // transferred 410 content is never shown.
                            requestContext.HttpContext.Response.TrySkipIisCustomErrors = true;
                            requestContext.HttpContext.Response.Status = "410 Gone";
                            requestContext.HttpContext.Response.StatusCode = 410;
                            // If the target URL maps to a content item, the route is pointed at
                            // that item's index action; otherwise the raw URL becomes the target
                            // path for handler selection.
                            if (EPiServer.Global.UrlRewriteProvider.ConvertToInternal(new UrlBuilder(recommendedAction.Target.Url.ToString()),
                                out var contentLink))
                            {
                                requestContext.RouteData.DataTokens[RoutingConstants.NodeKey] = (ContentReference)contentLink;
                                requestContext.RouteData.Values[RoutingConstants.ActionKey] = "index";
                            }
                            else
                            {
                                targetPath = recommendedAction.Target.Url.ToString();
                            }
                            requestContext.TransferMindIisVersion(recommendedAction.Target.Url.ToString());
                            break;
                        case HttpStatus.Status404:
                            requestContext.HttpContext.Response.CacheControl = "no-cache";
                            requestContext.HttpContext.Response.Expires = -1;
                            requestContext.HttpContext.Response.TrySkipIisCustomErrors = true;
                            requestContext.HttpContext.Response.Status = "404 Not Found";
                            requestContext.HttpContext.Response.StatusCode = 404;
                            if (EPiServer.Global.UrlRewriteProvider.ConvertToInternal(new UrlBuilder(recommendedAction.Target.Url.ToString()),
                                out var contentLink404))
                            {
                                requestContext.RouteData.DataTokens[RoutingConstants.NodeKey] =
                                    (ContentReference)contentLink404;
                                requestContext.RouteData.Values[RoutingConstants.ActionKey] = "index";
                            }
                            else
                            {
                                targetPath = recommendedAction.Target.Url.ToString();
                            }
                            requestContext.TransferMindIisVersion(recommendedAction.Target.Url.ToString());
                            break;
                    }
                }
            }
            catch {}

            return targetPath;
        }

        private void AddItemsToContext(UrlRecommendedResponse recommendedAction)
        {
            // Also look for additional things in Items, like canonical tags etc
            if (recommendedAction.Target.CanonicalLink != null ||
                (recommendedAction.Target.AlternateLanguageLinks != null && recommendedAction.Target.AlternateLanguageLinks.Count > 0)
                ||
                (HttpContext.Current != null && HttpContext.Current.Items[Constants.Routing.CanonicalLinksKey] != null))
            {
                var req = HttpContext.Current.Request;
                string baseString = req.Url.GetComponents(UriComponents.SchemeAndServer, UriFormat.Unescaped);
                bool useHttps = req.Url.Scheme.Equals("https", StringComparison.InvariantCultureIgnoreCase) || ConfigurationManager.AppSettings["HrefLangHttps"] == "1" || string.Equals(req.Headers["X-Forwarded-Proto"], "https", StringComparison.OrdinalIgnoreCase) || string.Equals(req.ServerVariables["HTTP_X_FORWARDED_PROTO"], "https", StringComparison.OrdinalIgnoreCase) || string.Equals(req.ServerVariables["HTTP_CLUSTER_HTTPS"], "on", StringComparison.OrdinalIgnoreCase);

                if (useHttps)
                    baseString = baseString.Replace("http:/", "https:/");

                if (recommendedAction.Target.CanonicalLink != null)
                {
                    string scl = recommendedAction.Target.CanonicalLink.ToString();

                    if (scl.IndexOf(":/") > 0)
                    {
                        // Absolute URL
                        HttpContext.Current.Items[Constants.Routing.CanonicalLinksKey] = scl;
                    }
                    else
                    {
                        HttpContext.Current.Items[Constants.Routing.CanonicalLinksKey] =
                            $"{baseString}{scl}";
                    }
                }
                else if (HttpContext.Current != null && HttpContext.Current.Items[Constants.Routing.CanonicalLinksKey] != null)
                {
                    string scl = HttpContext.Current.Items[Constants.Routing.CanonicalLinksKey].ToString();

                    if (scl.IndexOf(":/") > 0)
                    {
                        // Absolute URL
                        HttpContext.Current.Items[Constants.Routing.CanonicalLinksKey] = scl;
                    }
                    else
                    {
                        HttpContext.Current.Items[Constants.Routing.CanonicalLinksKey] =
                            $"{baseString}{scl}";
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
                            HttpContext.Current.Items[$"seomanageralternateurl{alternateLangLink.Language}"] =
                                alternateLangLink.RequestUrl;
                        }
                        else
                        {
                            HttpContext.Current.Items[$"seomanageralternateurl{alternateLangLink.Language}"] =
                                $"{baseString}{alternateLangLink.RequestUrl}";
                        }
                    }
                }
            }
        }

    }

}
