// Stand-in for the EPiServer CMS 12 content routing (EPiServer.Web.Routing): UrlResolver (content -> URL
// and URL -> content), the routing events, the routed-content helper and the content endpoint that
// renders a routed page with the site's page view or answers 404.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using EPiServer.Core;
using EPiServer.Core.Internal;
using EPiServer.DataAbstraction;
using EPiServer.Filters;
using EPiServer.ServiceLocation;
using EPiServer.Web.Internal;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.ViewEngines;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.Routing.Matching;
using Microsoft.Extensions.DependencyInjection;

namespace EPiServer.Web.Routing
{
    public static class RoutingConstants
    {
        public const string ActionKey = "action";
        public const string ControllerKey = "controller";
        public const string NodeKey = "node";
        public const string LanguageRouteKey = "language";
        /// <summary>HttpContext.Items keys of the routed page, its reference and its language.</summary>
        public const string RoutedContentKey = "EPiServer:RoutedContent";
        public const string RoutedContentLinkKey = "EPiServer:RoutedContentLink";
        public const string LanguageKey = "EPiServer:RoutedLanguage";
    }

    /// <summary>The state of routing one request; RoutedContent handlers may change the content and language.</summary>
    public class SegmentContext
    {
        public SegmentContext(HttpContext httpContext, Uri requestUrl, RouteData routeData)
        {
            HttpContext = httpContext; RequestUrl = requestUrl; RouteData = routeData;
        }
        public HttpContext HttpContext { get; }
        public Uri RequestUrl { get; }
        public RouteData RouteData { get; }
        public ContentReference RoutedContentLink { get; set; }
        public string Language { get; set; }
        public ContextMode ContextMode { get; set; } = ContextMode.Default;

        /// <summary>Keeps a value for the rest of the request (route data tokens and HttpContext.Items).</summary>
        public void SetCustomRouteData<T>(string key, T value)
        {
            RouteData.DataTokens[key] = value;
            if (HttpContext != null) HttpContext.Items[key] = value;
        }

        public T GetCustomRouteData<T>(string key) => RouteData.DataTokens.TryGetValue(key, out var v) && v is T t ? t : default;
    }

    public class RoutingEventArgs : EventArgs
    {
        public RoutingEventArgs(SegmentContext routingSegmentContext) { RoutingSegmentContext = routingSegmentContext; }
        public SegmentContext RoutingSegmentContext { get; }
    }

    public class UrlBuilderEventArgs : EventArgs
    {
        public UrlBuilderEventArgs(UrlBuilder urlBuilder, RouteValueDictionary routeValues, HttpContext httpContext, ContextMode contextMode)
        {
            UrlBuilder = urlBuilder; RouteValues = routeValues; HttpContext = httpContext; ContextMode = contextMode;
        }
        /// <summary>The URL being built; handlers may change it.</summary>
        public UrlBuilder UrlBuilder { get; }
        public RouteValueDictionary RouteValues { get; }
        public HttpContext HttpContext { get; }
        public ContextMode ContextMode { get; }
    }

    public interface IContentRouteEvents
    {
        /// <summary>Raised when a request has been routed to content.</summary>
        event EventHandler<RoutingEventArgs> RoutedContent;
        /// <summary>Raised when UrlResolver has built a content URL.</summary>
        event EventHandler<UrlBuilderEventArgs> CreatedVirtualPath;
    }

    [ServiceConfiguration(typeof(IContentRouteEvents), Lifecycle = ServiceInstanceScope.Singleton)]
    public class ContentRouteEvents : IContentRouteEvents
    {
        public event EventHandler<RoutingEventArgs> RoutedContent;
        public event EventHandler<UrlBuilderEventArgs> CreatedVirtualPath;
        public void RaiseRoutedContent(object sender, RoutingEventArgs e) => RoutedContent?.Invoke(sender, e);
        public void RaiseCreatedVirtualPath(object sender, UrlBuilderEventArgs e) => CreatedVirtualPath?.Invoke(sender, e);
    }

    public interface IContentRouteHelper
    {
        /// <summary>The content the current request was routed to (null outside a routed request).</summary>
        ContentReference ContentLink { get; }
        IContent Content { get; }
        string LanguageID { get; }
    }

    [ServiceConfiguration(typeof(IContentRouteHelper), Lifecycle = ServiceInstanceScope.Singleton)]
    public class ContentRouteHelper : IContentRouteHelper
    {
        private readonly IHttpContextAccessor _http;
        public ContentRouteHelper(IHttpContextAccessor http) { _http = http; }
        public ContentReference ContentLink => _http.HttpContext?.Items[RoutingConstants.RoutedContentLinkKey] as ContentReference;
        public IContent Content => _http.HttpContext?.Items[RoutingConstants.RoutedContentKey] as IContent;
        public string LanguageID => _http.HttpContext?.Items[RoutingConstants.LanguageKey] as string;
    }

    /// <summary>
    /// Content URLs: pages below a site's start page are "/{language}/{segment}/.../" (no language segment
    /// for the language of the request's host), assets "/globalassets/..." and "/siteassets/...";
    /// content of another site gets that site's URL in front.
    /// </summary>
    [ServiceConfiguration(typeof(UrlResolver), Lifecycle = ServiceInstanceScope.Singleton)]
    public class UrlResolver
    {
        private const string GlobalAssets = "globalassets", SiteAssets = "siteassets";
        private readonly DefaultContentRepository _content;
        private readonly SiteRepository _sites;
        private readonly ContentRouteEvents _events;
        private readonly IHttpContextAccessor _http;

        public UrlResolver(DefaultContentRepository content, SiteRepository sites, ContentRouteEvents events, IHttpContextAccessor http)
        {
            _content = content; _sites = sites; _events = events; _http = http;
        }

        public static UrlResolver Current => ServiceLocator.Current.GetInstance<UrlResolver>();

        public virtual string GetUrl(ContentReference contentLink) => GetUrl(contentLink, null);

        public virtual string GetUrl(ContentReference contentLink, string language) => GetUrl(contentLink, language, 0);

        private string GetUrl(ContentReference contentLink, string language, int depth)
        {
            if (ContentReference.IsNullOrEmpty(contentLink) || depth > 5) return null;
            var selector = string.IsNullOrEmpty(language) ? LanguageSelector.AutoDetect() : new LanguageSelector(language);
            if (!_content.TryGet<IContent>(contentLink.ToReferenceWithoutVersion(), selector, out var content) || content.IsDeleted) return null;
            if (content is PageData page)
            {
                switch (page.LinkType)
                {
                    case PageShortcutType.External: return page.ExternalURL;
                    case PageShortcutType.Inactive: return null;
                    case PageShortcutType.Shortcut: return GetUrl(page.ShortcutLink, page.Language.Name, depth + 1);
                }
            }
            var lang = (content as ILocale)?.Language?.Name;
            SiteDefinition site = null;
            var path = string.IsNullOrEmpty(content.ContentLink.ProviderName) ? VirtualPath(content, lang, out site) : ProviderPath(content, lang);
            if (path == null) return null;
            var current = CurrentSite();
            var url = new UrlBuilder(site != null && current != null && site.Id != current.Id ? site.SiteUrl.GetLeftPart(UriPartial.Authority) + path : path);
            var values = new RouteValueDictionary { [RoutingConstants.NodeKey] = content.ContentLink, [RoutingConstants.LanguageRouteKey] = lang };
            // Handlers see the virtual path (no leading slash), as routing builds it; the slash comes back after.
            url.Path = url.Path.TrimStart('/');
            _events.RaiseCreatedVirtualPath(this, new UrlBuilderEventArgs(url, values, _http.HttpContext, ContextMode.Default));
            if (!url.Path.StartsWith('/')) url.Path = "/" + url.Path;
            return url.ToString();
        }

        /// <summary>A classic URL ("/?id=5&amp;epslanguage=sv", "/link/...?id=5") as the content's URL (other query values kept).</summary>
        public virtual string GetUrl(string classicUrl)
        {
            var url = new UrlBuilder(classicUrl ?? "");
            if (!int.TryParse(url.QueryCollection["id"], out var id)) return classicUrl;
            var language = url.QueryCollection["epslanguage"];
            var friendly = GetUrl(new ContentReference(id), language);
            if (friendly == null) return classicUrl;
            url.QueryCollection.Remove("id");
            url.QueryCollection.Remove("epslanguage");
            var result = new UrlBuilder(friendly);
            result.MergeQueryCollection(url.QueryCollection);
            return result.ToString();
        }

        private string VirtualPath(IContent content, string language, out SiteDefinition site)
        {
            site = null;
            var chain = new List<int> { content.ContentLink.ID };
            var sites = _sites.List().ToList();
            for (int? id = content.ContentLink.ID; id.HasValue && id.Value != 0; id = _content.ParentOf(id.Value))
            {
                var anchor = id.Value;
                var start = sites.FirstOrDefault(s => s.StartPage?.ID == anchor);
                var assets = sites.FirstOrDefault(s => s.ContentAssetsRoot?.ID == anchor || s.SiteAssetsRoot?.ID == anchor);
                if (start != null || assets != null)
                {
                    site = start ?? assets;
                    var below = chain.TakeWhile(c => c != anchor).Reverse().ToList();
                    var segments = below.Select(c => Segment(c, language)).ToList();
                    if (segments.Any(s => string.IsNullOrEmpty(s))) return null;
                    if (start != null)
                    {
                        var prefix = Equals(HostLanguage(site)?.Name, language) ? "/" : "/" + LanguageSegment(language) + "/";
                        return prefix + string.Concat(segments.Select(s => s + "/"));
                    }
                    var root = site.ContentAssetsRoot?.ID == anchor ? GlobalAssets : SiteAssets;
                    return "/" + root + "/" + string.Join("/", segments) + (content is ContentFolder ? "/" : "");
                }
                if (id.Value != content.ContentLink.ID) chain.Add(id.Value);
            }
            return null;
        }

        /// <summary>Another provider's content: "/{language}/" and the provider's path, as pages of the current site.</summary>
        private string ProviderPath(IContent content, string language)
        {
            var path = _content.Providers().FirstOrDefault(p => string.Equals(p.ProviderKey, content.ContentLink.ProviderName, StringComparison.OrdinalIgnoreCase))
                ?.GetRoutePath(content.ContentLink, language);
            if (path == null) return null;
            var site = CurrentSite();
            return (site != null && Equals(HostLanguage(site)?.Name, language) ? "/" : "/" + LanguageSegment(language) + "/") + path;
        }

        private string Segment(int id, string language) =>
            (_content.TryGet<IContent>(new ContentReference(id), LanguageSelector.Fallback(language, true), out var c) ? c as IRoutable : null)?.RouteSegment;

        private string LanguageSegment(string language) => _sites.Load(language)?.URLSegment ?? language;

        private SiteDefinition CurrentSite() => _sites.ForHost(_http.HttpContext?.Request.Host.Value);

        private CultureInfo HostLanguage(SiteDefinition site) =>
            _http.HttpContext == null ? null : SiteRepository.HostLanguage(site, _http.HttpContext.Request.Host.Value);

        public virtual IContent Route(UrlBuilder urlBuilder) => Route(urlBuilder, ContextMode.Default);

        /// <summary>The content (in the URL's language) that a URL addresses, or null.</summary>
        public virtual IContent Route(UrlBuilder urlBuilder, ContextMode contextMode)
        {
            if (urlBuilder == null) return null;
            var host = urlBuilder.IsAbsolute ? urlBuilder.Host + (urlBuilder.Port > 0 ? ":" + urlBuilder.Port : "") : _http.HttpContext?.Request.Host.Value;
            var site = _sites.ForHost(host);
            if (site == null) return null;
            var segments = (urlBuilder.Path ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries).Select(HttpUtility.UrlDecode).ToList();
            if (segments.Count > 0 && (segments[0].Equals(GlobalAssets, StringComparison.OrdinalIgnoreCase) || segments[0].Equals(SiteAssets, StringComparison.OrdinalIgnoreCase)))
            {
                var assetsRoot = segments[0].Equals(GlobalAssets, StringComparison.OrdinalIgnoreCase) ? site.ContentAssetsRoot : site.SiteAssetsRoot;
                return Walk(assetsRoot, segments.Skip(1), _content.Load(assetsRoot?.ID ?? 0)?.MasterLanguage);
            }
            var language = segments.Count > 0 ? _sites.ListEnabled().FirstOrDefault(l => string.Equals(l.URLSegment, segments[0], StringComparison.OrdinalIgnoreCase))?.LanguageID : null;
            if (language != null) segments.RemoveAt(0);
            else language = SiteRepository.HostLanguage(site, host)?.Name ?? (segments.Count == 0 ? _content.Load(site.StartPage.ID)?.MasterLanguage : null);
            return language == null ? null : Walk(site.StartPage, segments, language) ?? RouteProviders(segments, language);
        }

        /// <summary>The first other provider's content that the path addresses in the language.</summary>
        private IContent RouteProviders(IList<string> segments, string language)
        {
            foreach (var provider in _content.Providers())
            {
                var link = provider.Route(segments, language);
                if (link != null && _content.TryGet<IContent>(link, new LanguageSelector(language), out var content) && !content.IsDeleted) return content;
            }
            return null;
        }

        private IContent Walk(ContentReference from, IEnumerable<string> segments, string language)
        {
            if (ContentReference.IsNullOrEmpty(from) || language == null) return null;
            var id = from.ID;
            foreach (var segment in segments)
            {
                var child = _content.FindChildBySegment(id, language, segment);
                if (child == null) return null;
                id = child.Value;
            }
            return _content.TryGet<IContent>(new ContentReference(id), new LanguageSelector(language), out var content) && !content.IsDeleted ? content : null;
        }

        /// <summary>
        /// Routes the request from its path (never from route values, so a rewritten path routes anew), raises
        /// RoutedContent and records the routed page and language in the request. Null when no published page
        /// with a template answers the path.
        /// </summary>
        public virtual PageData RouteRequest(HttpContext httpContext)
        {
            var request = httpContext.Request;
            var url = new UrlBuilder(request.PathBase.Add(request.Path).Value is { Length: > 0 } p ? p : "/") { Query = request.QueryString.Value };
            var content = Route(url, ContextMode.Default);
            if (content == null) return null;
            var requestUrl = new Uri(request.Scheme + "://" + request.Host.Value + url);
            // The route data is the request's own from here on, so what handlers keep in it stays for the rest of the request.
            httpContext.Features.Set<IRoutingFeature>(new RoutingFeature { RouteData = httpContext.GetRouteData() });
            var context = new SegmentContext(httpContext, requestUrl, httpContext.GetRouteData())
            {
                RoutedContentLink = content.ContentLink, Language = (content as ILocale)?.Language?.Name
            };
            // The routed language is the current content language when RoutedContent is raised.
            httpContext.Items[RoutingConstants.LanguageKey] = context.Language;
            _events.RaiseRoutedContent(this, new RoutingEventArgs(context));
            if (ContentReference.IsNullOrEmpty(context.RoutedContentLink)) return null;
            var selector = context.Language == null ? LanguageSelector.AutoDetect() : new LanguageSelector(context.Language);
            if (!_content.TryGet<PageData>(context.RoutedContentLink, selector, out var page) || new FilterPublished().ShouldFilter(page) || new FilterTemplate().ShouldFilter(page))
                return null;
            httpContext.Items[RoutingConstants.RoutedContentKey] = page;
            httpContext.Items[RoutingConstants.RoutedContentLinkKey] = page.ContentLink;
            httpContext.Items[RoutingConstants.LanguageKey] = page.Language.Name;
            return page;
        }
    }

    /// <summary>
    /// Routes content while UseRouting chooses the endpoint, when the content endpoint is the one chosen, so the
    /// request is routed and RoutedContent raised before the middleware behind UseRouting runs.
    /// </summary>
    internal class ContentMatcherPolicy : MatcherPolicy, IEndpointSelectorPolicy
    {
        public override int Order => int.MaxValue;

        public bool AppliesToEndpoints(IReadOnlyList<Endpoint> endpoints) => endpoints.Any(e => e.DisplayName == ContentEndpoints.DisplayName);

        public Task ApplyAsync(HttpContext httpContext, CandidateSet candidates)
        {
            var chosen = Enumerable.Range(0, candidates.Count).Where(candidates.IsValidCandidate).Select(i => candidates[i].Endpoint).FirstOrDefault();
            if (chosen?.DisplayName == ContentEndpoints.DisplayName)
                httpContext.Items[ContentEndpoints.RoutedKey] = (httpContext.Request.Path, httpContext.RequestServices.GetRequiredService<UrlResolver>().RouteRequest(httpContext));
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// The content endpoint that MapContent() adds: a catch-all of the lowest priority, so every request that
    /// no other endpoint takes comes here. It takes the page routed while the endpoint was chosen, or routes
    /// anew when middleware has rewritten the path and runs the pipeline again, and renders the page with the
    /// view ~/Views/Shared/{PageTypeName}.cshtml or ~/Views/Shared/Page.cshtml; otherwise it ends with 404 and
    /// an empty body.
    /// </summary>
    public static class ContentEndpoints
    {
        public const int Order = 1000000;
        public const string DefaultView = "~/Views/Shared/Page.cshtml";
        internal const string DisplayName = "CMS content", RoutedKey = "EPiServer:RoutedPathAndPage";

        public static void Map(IEndpointRouteBuilder endpoints)
        {
            var builder = endpoints.Map("{**path}", Handle);
            builder.Add(b => ((RouteEndpointBuilder)b).Order = Order);
            builder.WithDisplayName(DisplayName);
        }

        private static async Task Handle(HttpContext context)
        {
            var page = context.Items[RoutedKey] is ValueTuple<PathString, PageData> routed && routed.Item1 == context.Request.Path
                ? routed.Item2 : context.RequestServices.GetRequiredService<UrlResolver>().RouteRequest(context);
            if (page == null)
            {
                context.Response.StatusCode = StatusCodes.Status404NotFound;
                return;
            }
            CultureInfo.CurrentUICulture = page.Language;
            var actionContext = new ActionContext(context, context.GetRouteData(), new ActionDescriptor());
            var engine = context.RequestServices.GetRequiredService<ICompositeViewEngine>();
            var typed = "~/Views/Shared/" + page.PageTypeName + ".cshtml";
            var viewName = !string.IsNullOrEmpty(page.PageTypeName) && engine.GetView(null, typed, true).Success ? typed : DefaultView;
            var metadata = context.RequestServices.GetRequiredService<IModelMetadataProvider>();
            // The status is left as it is: 200, or the error status of a request rewritten to an error page.
            var result = new ViewResult
            {
                ViewName = viewName,
                ViewData = new ViewDataDictionary<PageData>(metadata, new ModelStateDictionary()) { Model = page }
            };
            await result.ExecuteResultAsync(actionContext);
        }
    }
}
