// Stand-in for the EPiServer CMS 12 site and URL-segment services (EPiServer.Web): site definitions with
// their hosts and host languages, the URL segment generator/creator, the template resolver and the
// template categories (EPiServer.Framework.Web).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using EPiServer.Core;
using EPiServer.ServiceLocation;
using Microsoft.AspNetCore.Http;

namespace EPiServer.Framework.Web
{
    [Flags]
    public enum TemplateTypeCategories
    {
        None = 0, WebFormsPage = 1, UserControl = 2, WebControl = 4, MvcController = 8, MvcPartialView = 16,
        MvcView = 32, MvcPartialController = 64, HttpHandler = 128, Request = WebFormsPage | MvcController | HttpHandler
    }
}

namespace EPiServer.Web
{
    public enum ContextMode { Undefined, Default, Edit, Preview }

    public class HostDefinition
    {
        public HostDefinition(string name, CultureInfo language = null) { Name = name; Language = language; }
        /// <summary>Host name with optional port ("localhost", "www.example.com:8080"); "*" matches any host.</summary>
        public string Name { get; }
        /// <summary>The language of requests to this host (null when the host has none).</summary>
        public CultureInfo Language { get; }
        public const string WildcardHostName = "*";
    }

    /// <summary>A site: its start page, asset roots and hosts. Stored definitions are read-only; change a writable clone and save it.</summary>
    public class SiteDefinition
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Uri SiteUrl { get; set; }
        public ContentReference StartPage { get; set; } = ContentReference.EmptyReference;
        public ContentReference RootPage => ContentReference.RootPage;
        public ContentReference WasteBasket => ContentReference.WasteBasket;
        public ContentReference SiteAssetsRoot { get; set; } = ContentReference.EmptyReference;
        public ContentReference ContentAssetsRoot { get; set; } = ContentReference.EmptyReference;
        public IList<HostDefinition> Hosts { get; set; } = new List<HostDefinition>();

        public SiteDefinition CreateWritableClone()
        {
            var clone = (SiteDefinition)MemberwiseClone();
            clone.Hosts = Hosts.ToList();
            return clone;
        }

        /// <summary>The site of the current request's host (else the site with the "*" host, else the first site).</summary>
        public static SiteDefinition Current
        {
            get
            {
                var repository = ServiceLocator.Current.GetInstance<ISiteDefinitionRepository>();
                var http = ServiceLocator.Current.GetInstance<IHttpContextAccessor>().HttpContext;
                return repository.ForHost(http?.Request.Host.Value);
            }
        }
    }

    public class SiteDefinitionEventArgs : EventArgs
    {
        public SiteDefinitionEventArgs(SiteDefinition site, SiteDefinition previousSite) { Site = site; PreviousSite = previousSite; }
        public SiteDefinition Site { get; }
        public SiteDefinition PreviousSite { get; }
    }

    public interface ISiteDefinitionRepository
    {
        event EventHandler<SiteDefinitionEventArgs> SiteDefinitionChanged;
        /// <summary>A snapshot of the sites; later saves do not change the returned objects.</summary>
        IEnumerable<SiteDefinition> List();
        SiteDefinition Get(Guid id);
        SiteDefinition Get(string name);
        /// <summary>The site that serves the host ("name" or "name:port"); null or unknown gives the "*" site or the first.</summary>
        SiteDefinition ForHost(string host);
        void Save(SiteDefinition site);
    }

    public class UrlSegmentOptions
    {
        /// <summary>Characters kept in a segment, as the inside of a regex character class.</summary>
        public string ValidCharacters { get; set; } = UrlSegment.DefaultValidCharacters;
        public bool UseLowercase { get; set; }
        public string SpaceReplacement { get; set; } = "-";
    }

    public interface IUrlSegmentGenerator
    {
        string Create(string proposedSegment, UrlSegmentOptions options);
    }

    /// <summary>Static segment rules of older CMS versions.</summary>
    public static class UrlSegment
    {
        public const string DefaultValidCharacters = @"A-Za-z0-9\-_~\.\$";
        public static string InvalidSegmentNames { get; } = "^(app_data|bin|globalassets|siteassets|util|episerver)$";
        public static bool UseLowerCaseSegments { get; } = false;
        /// <summary>Characters replaced before invalid ones are dropped.</summary>
        public static Hashtable URLCharacterMap { get; } = new Hashtable { { '&', '-' }, { '+', '-' } };
    }

    /// <summary>Makes a URL segment: accents dropped ("ö" -> "o"), mapped characters replaced, characters outside ValidCharacters removed, runs of dashes collapsed.</summary>
    [ServiceConfiguration(typeof(IUrlSegmentGenerator), Lifecycle = ServiceInstanceScope.Singleton)]
    public class UrlSegmentGenerator : IUrlSegmentGenerator
    {
        public string Create(string proposedSegment, UrlSegmentOptions options)
        {
            options ??= new UrlSegmentOptions();
            var valid = new Regex("^[" + options.ValidCharacters + "]$");
            var sb = new StringBuilder();
            foreach (var c in (proposedSegment ?? "").Trim().Normalize(NormalizationForm.FormC))
            {
                if (char.IsWhiteSpace(c)) sb.Append(options.SpaceReplacement);
                else if (UrlSegment.URLCharacterMap.ContainsKey(c)) sb.Append(UrlSegment.URLCharacterMap[c]);
                else if (valid.IsMatch(c.ToString())) sb.Append(c);
                else sb.Append(c.ToString().Normalize(NormalizationForm.FormD).Where(d => CharUnicodeInfo.GetUnicodeCategory(d) != UnicodeCategory.NonSpacingMark).ToArray());
            }
            var segment = Regex.Replace(sb.ToString(), "[^" + options.ValidCharacters + "]", "");
            segment = Regex.Replace(segment, "-{2,}", "-");
            if (options.UseLowercase || UrlSegment.UseLowerCaseSegments) segment = segment.ToLowerInvariant();
            return segment;
        }
    }

    public class UrlSegmentEventArgs : EventArgs
    {
        public UrlSegmentEventArgs(IRoutable routingSegment) { RoutingSegment = routingSegment; }
        /// <summary>The content whose segment was made; handlers may change its RouteSegment.</summary>
        public IRoutable RoutingSegment { get; }
    }

    public interface IUrlSegmentCreator
    {
        event EventHandler<UrlSegmentEventArgs> Created;
        /// <summary>Gives the content a segment made from its segment or name (unique among the parent's children) and raises Created.</summary>
        string Create(IRoutable content, ContentReference parentLink);
    }

    [ServiceConfiguration(typeof(IUrlSegmentCreator), Lifecycle = ServiceInstanceScope.Singleton)]
    public class UrlSegmentCreator : IUrlSegmentCreator
    {
        private readonly IUrlSegmentGenerator _generator;
        private readonly IServiceProvider _services;

        public UrlSegmentCreator(IUrlSegmentGenerator generator, IServiceProvider services) { _generator = generator; _services = services; }

        public event EventHandler<UrlSegmentEventArgs> Created;

        public string Create(IRoutable content, ContentReference parentLink)
        {
            var proposed = string.IsNullOrWhiteSpace(content.RouteSegment) ? (content as IContent)?.Name : content.RouteSegment;
            var segment = _generator.Create(proposed, null);
            if (segment.Length == 0) segment = "content";
            var loader = (IContentLoader)_services.GetService(typeof(IContentLoader));
            var self = (content as IContent)?.ContentLink;
            var language = (content as ILocale)?.Language?.Name;
            if (loader != null && !ContentReference.IsNullOrEmpty(parentLink))
            {
                var taken = loader.GetChildren<IContent>(parentLink, LanguageSelector.Fallback(language, true))
                    .Where(c => self == null || c.ContentLink.ID != self.ID).OfType<IRoutable>()
                    .Select(r => r.RouteSegment).Where(s => s != null).ToList();
                var unique = segment;
                for (var i = 1; taken.Contains(unique, StringComparer.OrdinalIgnoreCase); i++) unique = segment + i;
                segment = unique;
            }
            content.RouteSegment = segment;
            Created?.Invoke(this, new UrlSegmentEventArgs(content));
            return content.RouteSegment;
        }
    }

    public interface ITemplateResolver
    {
        bool HasTemplate(IContentData content, EPiServer.Framework.Web.TemplateTypeCategories category);
    }

    /// <summary>
    /// The site's one page template (an MVC view for PageData) renders every page except those of the
    /// system page types ("Sys...") and of the types content.json lists under "pageTypesWithoutTemplate".
    /// </summary>
    [ServiceConfiguration(typeof(ITemplateResolver), Lifecycle = ServiceInstanceScope.Singleton)]
    public class TemplateResolver : ITemplateResolver
    {
        private readonly EPiServer.Core.Internal.ContentFile _file;
        public TemplateResolver(EPiServer.Core.Internal.ContentFile file) { _file = file; }

        public bool HasTemplate(IContentData content, EPiServer.Framework.Web.TemplateTypeCategories category) =>
            content is PageData page
            && (category & (EPiServer.Framework.Web.TemplateTypeCategories.MvcController | EPiServer.Framework.Web.TemplateTypeCategories.MvcView)) != 0
            && !(page.PageTypeName ?? "").StartsWith("Sys", StringComparison.Ordinal)
            && !_file.PageTypesWithoutTemplate.Contains(page.PageTypeName ?? "");
    }
}
