/*
 * Builds the admin URL tab for a catalog node or entry and applies the edits made there.
 * GetDefaultView loads the content and rejects any other type. For each language version it
 * gathers the master URL, the stored 301 rows (filling in a missing redirect target from the
 * master URL of the same language) and the canonical URLs, both from the item's SEO URI and from
 * stored rows. It then adds the translated labels and the edit permission. AddCanonicalUrl,
 * UpdateUrlToPrevious and UrlExist write or query rows through UrlProvider, and every row they
 * create or search for is tagged with the catalog page provider.
 */
using EPiServer;
using EPiServer.Commerce.Catalog.ContentTypes;
using EPiServer.Core;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Web.Routing;
using Braverio.SeoManager.Commerce.Models;
using Braverio.SeoManager.Licensing;
using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Logic.Presentation;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;

namespace Braverio.SeoManager.Commerce
{
    public class CatalogContentUrlTabViewHandler : BaseAdminPageViewHandler, modules.BraverioSeoUrl.IUrlTabViewHandler
    {
        private readonly IContentLoader _contentLoader;
        private readonly IUrlRepository _urlRepository;

        /// <summary>
        /// Every row this handler reads or writes carries this provider value, which keeps catalog
        /// rows apart from rows of other providers; Name exposes the same value.
        /// </summary>
        private readonly string PageProvider = CommerceConstants.PageProvider;
        public string Name => CommerceConstants.PageProvider;

        public CatalogContentUrlTabViewHandler(IAdminManager adminManager,
            ISiteProvider siteProvider,
            IContentLoader contentLoader,
            IUrlProvider urlProvider,
            IUrlFormatter urlFormatter,
            IContentService contentService,
            IUrlRepository urlRepository)
            : base(adminManager, urlProvider, urlFormatter, siteProvider, contentService)
        {
            _contentLoader = contentLoader;
            _urlRepository = urlRepository;

            // Sets the translation path under which the short keys passed to Translate in
            // GetDefaultView are used.
            BaseTranslationPath = "/pages/urltab/";
        }

        public modules.BraverioSeoUrl.UrlTabViewModel GetDefaultView(ContentReference contentReference)
        {
            // The invariant culture keeps the id a plain digit string whatever the thread culture;
            // the same string is used as the NodeId in the 301 search and in the view model.
            var id = contentReference.ID.ToString(CultureInfo.InvariantCulture);
            var content = _contentLoader.Get<IContent>(contentReference);

            var ccb = content as CatalogContentBase;

            // The cast gives null for non-catalog content, and IsSupported rejects catalog types
            // other than nodes and entries; both cases get a view that only carries the
            // unsupported flag and its message.
            if (ccb == null || !ccb.IsSupported())
            {
                return new modules.BraverioSeoUrl.UrlTabViewModel
                {
                    UnsupportedContentType = true,
                    UnsupportedContentTypeMessage = Translate("unsupportedcontenttype")
                };
            }

            // Holds one item per language version; OfType drops any version that is not catalog
            // content.
            var langVerCollection = _contentService.GetContentLanguageVersions(contentReference).OfType<CatalogContentBase>().ToList();
            var siteId = _SiteProvider.GetSiteDefinition(contentReference).Name;

            // masterUrls has one entry per language version, and later steps pair other rows with
            // it by language name.
            var masterUrls = langVerCollection.Select(p => new UrlData
            {
                RequestUrl = _contentService.GetContentMasterUrl(p.ContentLink, p.Language.Name),
                Language = p.Language.Name,
                SiteId = siteId
            }).ToList();

            var prevUrls = Get301UrlData(new SearchUrlRequest
            {
                NodeId = id,
                HttpStatus = Constants.PERMANENT_REDIRECT_301,
                SiteId = siteId,
                PageProvider = PageProvider,
                SpecifyPageProvider = true
            }).ToList();

            var urlResolver = ServiceLocator.Current.GetInstance<UrlResolver>();
            foreach (var prevUrl in prevUrls)
            {
                // A 301 row with no target gets the master URL of its own language, so a "sv" row
                // gets the "sv" master URL; if there is no master URL for that language, First
                // throws and the row keeps its empty target.
                if (string.IsNullOrEmpty(prevUrl.RedirectUrl))
                {
                    try
                    {
                        prevUrl.RedirectUrl = masterUrls.Where(p => p.Language == prevUrl.Language).First().RequestUrl;
                    }
                    catch { }
                }
            }

            // GET CANONICAL URLS
            var canonicalUrls = new List<UrlData>();
            foreach (var langVersion in langVerCollection)
            {
                // An empty SEO URI adds no canonical entry from the item itself, but the stored
                // canonical rows below are still read.
                var originalUri = langVersion.GetSeoUri();

                if (!string.IsNullOrEmpty(originalUri))
                {
                    // The master-language version gets "/" plus the URI, and other languages are
                    // prefixed with their name: SeoUri "shoes" in "sv" with master "en" gives
                    // "/sv/shoes". PreviousUrls holds the same-language master URL, or null if
                    // there is none.
                    canonicalUrls.Add(new UrlData
                    {
                        RequestUrl = langVersion.Language == langVersion.MasterLanguage ? "/" + originalUri : "/" + langVersion.Language.Name + "/" + originalUri,
                        Language = langVersion.Language.Name,
                        SiteId = siteId,
                        PreviousUrls = new List<UrlData> {
                            masterUrls.FirstOrDefault(x => x.Language == langVersion.Language.Name)
                        }
                    });
                }

                // GET CANONICAL URLS OF RELATED PAGES
                var masterUrlData = UrlProvider.GetMasterUrlData(langVersion.ContentLink, langVersion.Language.Name, new UrlDataLoadOptions { LoadSimpleUrls = true }, PageProvider);

                // Stored canonical rows are used only when at least one of them matches this
                // provider and language. The list is then cut down to those rows, so rows of other
                // languages are not added again for each language version.
                if (masterUrlData != null
                    && masterUrlData.CanonicalUrls != null 
                    && masterUrlData.CanonicalUrls.Any(p => p.PageProvider == PageProvider && p.Language == langVersion.Language.Name))
                {
                    masterUrlData.CanonicalUrls = masterUrlData.CanonicalUrls.Where(p => p.PageProvider == PageProvider && p.Language == langVersion.Language.Name).ToList();
                    foreach (var canonicalUrl in masterUrlData.CanonicalUrls)
                    {
                        // The master URL whose ObjectId equals the row's MasterId, in the same
                        // language, becomes the row's previous URL; without a match the row keeps
                        // the PreviousUrls it was loaded with.
                        var prevUrlData = masterUrls.FirstOrDefault(x => x.ObjectId == canonicalUrl.MasterId && x.Language == canonicalUrl.Language);

                        if (prevUrlData != null)
                            canonicalUrl.PreviousUrls = new List<UrlData> { prevUrlData };
                    }

                    canonicalUrls.AddRange(masterUrlData.CanonicalUrls);
                }
            }

            // The headline puts the display name and id inside an HTML comment, so they are in the
            // markup but not shown.
            var viewModel = new modules.BraverioSeoUrl.UrlTabViewModel
            {
                Headline = $"{Translate("page")} <!--[Name:{ccb.GetDisplayName()}] [Id:{contentReference.ID}]-->",
                LanguageText = Translate("language"),
                MasterUrlText = Translate("masterurl"),
                SitemapIncludeText = Translate("sitemapinclude"),
                CanonicalUrlText = Translate("currenturl"),
                CanonicalAddressText = Translate("currentaddress"),
                PreviousUrlText = Translate("previousurl"),
                RedirectToText = Translate("redirectto"),
                StatusText = Translate("status"),
                NoPreviousUrlText = Translate("nopreviousurls"),

                CanonicalUrls = canonicalUrls,
                MasterUrls = masterUrls,
                PreviousUrls = prevUrls,
                NodeId = id,
                Languages = ccb.GetLanguages(_contentService),
                SaveText = Translate("save"),
                ModalDesc = Translate("modaldesc"),
                ModalHeadline = Translate("modalheadline"),
                AddUrlText = Translate("addurl"),
                UrlAlreadyExistsErrorMessage = Translate("errormsg"),
                DeleteText = Translate("deletetext")
            };

            viewModel.LanguageTranslations = GetLanguageTranslations();
            viewModel.SiteTreeNotGeneratedErrorMessage = Translate("sitetreenotgenerated", Global);
            viewModel.PatternLinkWarning = Translate("patternlinkwarning");
            // The message ends with the allowed characters and length hint, giving "…A-Z, a-z, -,
            // _. (< 255)".
            viewModel.UrlPatternValidationError = $"{Translate("urlpatternvalidationerror")}{"A-Z, a-z, -, _"}. (< 255)";
            viewModel.RequiredFieldError = Translate("requiredfielderror");

            // Canonical editing is switched off while the item waits to be published, or when the
            // current user lacks Edit access to it.
            viewModel.DisableCanonicalUrl = ccb.IsPendingPublish || !ccb.QueryDistinctAccess(AccessLevel.Edit);
            return viewModel;
        }

        public void AddCanonicalUrl(string requestUrl, string nodeId, string language, string siteId)
        {
            // Stores a custom row with status 200 for the given node, language and site under the
            // catalog provider, which makes it a current URL.
            UrlProvider.SaveUrlDataWithCollideCheck(new UrlData
            {
                RequestUrl = requestUrl,
                CustomSetting = true,
                HttpStatus = (int)HttpStatusCode.OK,
                NodeId = nodeId,
                SiteId = siteId,
                Language = language,
                PageProvider = PageProvider
            }, true, true);
        }

        public void UpdateUrlToPrevious(int urlId)
        {
            var urlData = UrlProvider.GetUrlData(urlId);

            // An unknown id leaves everything unchanged.
            if (urlData == null)
                return;

            var refContent = new ContentReference(Convert.ToInt32(urlData.NodeId), PageProvider);
            // Only the status changes, to 301, so the current URL becomes a previous URL and the
            // rest of the row is saved as it was.
            urlData.HttpStatus = Constants.PERMANENT_REDIRECT_301;

            UrlProvider.SaveUrlData(urlData);
        }

        public bool UrlExist(string url, string siteId, string language, bool ignoreExpired = false)
        {
            return UrlProvider.UrlExist(url, siteId, language, ignoreExpired);
        }

        public IEnumerable<UrlData> Get301UrlData(SearchUrlRequest request)
        {
            // ToList gives a fixed list; GetDefaultView then sets RedirectUrl on these objects
            // before handing them to the view.
            return _urlRepository.GetUrlDatas(request).ToList();
        }
    }
}
