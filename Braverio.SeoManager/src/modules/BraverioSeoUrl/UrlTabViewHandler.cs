using EPiServer;
using EPiServer.Core;
using EPiServer.Data;
using EPiServer.Security;
using EPiServer.ServiceLocation;
using EPiServer.Web;
using Microsoft.AspNetCore.Http;
using Braverio.SeoManager.Logic.Common;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Data;
using Braverio.SeoManager.Logic.Presentation;
using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;

namespace Braverio.SeoManager.modules.BraverioSeoUrl
{
    [ServiceConfiguration(typeof(IUrlTabViewHandler))]
    public class UrlTabViewHandler : BaseAdminPageViewHandler, IUrlTabViewHandler
    {
        // Private fields
        private readonly IContentLoader _contentLoader;

        public UrlTabViewHandler(IAdminManager adminManager, ISiteProvider siteProvider, IContentLoader contentLoader, IUrlProvider urlProvider, IUrlFormatter urlFormatter, IContentService contentService)
            : base(adminManager, urlProvider, urlFormatter, siteProvider, contentService)
        {
            this._contentLoader = contentLoader;
            BaseTranslationPath = "/pages/urltab/";
        }

        public string Name { get => ""; }
        /// <summary>
        /// Return either the languge id from the language id argument, or an empty string if the argument is the same as the language in the host url.
        /// </summary>
        /// <param name="languageId">The language id.</param>
        /// <returns>The language id as a string, possible with an trailing slash or an empty string.</returns>
        private static string GetLangPrefix(string languageId)
        {
            string langInHost = LanguageSelection.GetLanguageFromHost();

            // The comparison ignores case, so "EN" matches "en".
            if (String.Compare(languageId, langInHost, true) == 0) return "";
            else return languageId + "/";
        }

        /// <summary>
        /// Returns a view model for the URL Tab view.
        /// </summary>
        /// <param name="contentReference">Reference to the current content item for which to display URLs.</param>
        /// <returns>View model for URL Tab view.</returns>
        public UrlTabViewModel GetDefaultView(ContentReference contentReference)
        {
            string nodeId = contentReference.ID.ToString(CultureInfo.InvariantCulture);
            IContent content = _contentLoader.Get<IContent>(contentReference);
            PageData page = content as PageData; // If content is a PageData then cast to PageData else set to null
            // Content with no template, the root page and the waste basket get an "unsupported"
            // model instead of URL data.
            if (content == null || (page != null && !page.HasTemplate() || content.ContentLink == ContentReference.RootPage) || content.ContentLink == ContentReference.WasteBasket)
            {
                return new UrlTabViewModel { UnsupportedContentType = true, UnsupportedContentTypeMessage = Translate("unsupportedcontenttype") };
            }

            SiteDefinition siteDefinition = _SiteProvider.GetSiteDefinition(contentReference);
            // URLs are resolved per site, so content outside any site definition cannot be shown.
            if (siteDefinition == null)
            {
                return new UrlTabViewModel { UnsupportedContentType = true, UnsupportedContentTypeMessage = Translate("defaultsitemissing") };
            }

            // One entry per language version drives both the master URL list and the canonical URL
            // loop below.
            List<IContent> langVersions = this._contentService.GetContentLanguageVersions(contentReference).OfType<IContent>().ToList();
            string siteId = _SiteProvider.GetSiteDefinition(contentReference).Name;

            var masterUrls = langVersions.Select(p => new UrlData
            {
                RequestUrl = _contentService.GetContentMasterUrl(p.ContentLink, (p is PageData ? (p as PageData).Language.Name : "")),
                Language = p is PageData ? (p as PageData).Language.Name : "",
                ExcludeFromSitemap = p is PageData ? (p as PageData).ShouldBeExcludedFromSitemap() : true,
                SiteId = siteId,
                NodeId = p.ContentLink.ID.ToString()
            }).ToList();

            // Previous URLs are the node's 301 entries, with hosts added for display.
            List<UrlData> previousUrls = this.AdminManager.AddHostToURLs(this.UrlProvider.GetUrlData(new SearchUrlRequest()
            {
                NodeId = nodeId,
                HttpStatus = Constants.PERMANENT_REDIRECT_301,
            }).ToList()).ToList();

            var totalCanUrls = new List<UrlData>();

            foreach (var langVersion in langVersions)
            {
                PageData pd = langVersion as PageData;
                var canUrls = UrlProvider.GetMasterUrlData(langVersion.ContentLink, (pd != null ? pd.Language.Name : ""), new UrlDataLoadOptions()
                {
                    LoadSimpleUrls = true,
                    ForJustOneLanguage = true
                }, null);

                // Canonical URLs whose master id and language match a master entry link back to
                // that entry through PreviousUrls, so the view can pair them.
                if (canUrls != null && canUrls.CanonicalUrls != null && canUrls.CanonicalUrls.Any())
                {
                    canUrls.CanonicalUrls = this.AdminManager.AddHostToURLs(canUrls.CanonicalUrls).ToList();
                    foreach (var canonicalUrl in canUrls.CanonicalUrls)
                    {
                        var pUrl = masterUrls.FirstOrDefault(x => x.ObjectId == canonicalUrl.MasterId && x.Language == canonicalUrl.Language);
                        if (pUrl != null) canonicalUrl.PreviousUrls = new List<UrlData>() { pUrl };
                    }
                }
                // An external URL on a page version is shown as an extra canonical entry, with the
                // language prefix unless the host already implies it; e.g. "/sv/contact".
                if (pd != null && !string.IsNullOrWhiteSpace(pd.ExternalURL))
                {
                    UrlData url = new UrlData()
                    {
                        RequestUrl = "/" + GetLangPrefix(pd.Language.Name) + pd.ExternalURL,
                        Language = pd.Language.Name,
                        CustomSetting = false
                    };
                    var pUrl = masterUrls.FirstOrDefault(x => x.NodeId == langVersion.ContentLink.ID.ToString() && x.Language == pd.Language.Name);
                    if (pUrl != null) url.PreviousUrls = new List<UrlData>() { pUrl };
                    // The list may be null when the provider found no canonical URLs, so it is
                    // created before the external entry is added.
                    if (canUrls.CanonicalUrls == null)
                    {
                        canUrls.CanonicalUrls = new List<UrlData>();
                    }
                    canUrls.CanonicalUrls.Add(url);
                }

                // This runs for every language version; a version with no canonical URLs and no
                // external URL may leave the list null, and adds nothing.
                if (canUrls.CanonicalUrls != null)
                    totalCanUrls.AddRange(canUrls.CanonicalUrls);
            }
            
            var model = new UrlTabViewModel
            {
                Headline = string.Format("{0} <!--[Pagename:{1}] [Id:{2}]-->", Translate("page"), (page != null ? page.PageName : content.Name), contentReference.ID),
                LanguageText = Translate("language"),
                MasterUrlText = Translate("masterurl"),
                SitemapIncludeText = Translate("sitemapinclude"),
                CanonicalUrlText = Translate("currenturl"),
                CanonicalAddressText = Translate("currentaddress"),
                PreviousUrlText = Translate("previousurl"),
                RedirectToText = Translate("redirectto"),
                StatusText = Translate("status"),
                NoPreviousUrlText = Translate("nopreviousurls"),
                CanonicalUrls = totalCanUrls,
                MasterUrls = masterUrls,
                PreviousUrls = previousUrls,
                NodeId = nodeId,
                Languages = _contentService.GetLanguages(contentReference).ToList(),
                SaveText = Translate("save"),
                ModalDesc = Translate("modaldesc"),
                ModalHeadline = Translate("modalheadline"),
                AddUrlText = Translate("addurl"),
                UrlAlreadyExistsErrorMessage = Translate("errormsg"),
                DeleteText = Translate("deletetext"),
                LanguageTranslations = GetLanguageTranslations(),
                SiteTreeNotGeneratedErrorMessage = Translate("sitetreenotgenerated", Global),
                PatternLinkWarning = Translate("patternlinkwarning"),
                UrlPatternValidationError = string.Format("{0}{1}. (< 255)", Translate("urlpatternvalidationerror"), Constants.UrlAllowedCharactersFriendly),
                RequiredFieldError = Translate("requiredfielderror"),
                DisableCanonicalUrl = ((page != null) && (page.IsPendingPublish || !page.QueryDistinctAccess(AccessLevel.Edit))),
                AreYouSure = Translate("areyousure"),
            };

            return model;
        }

        /// <summary>
        /// Try to create a new canonical Url for the selected node.
        /// </summary>
        /// <param name="requestUrl">The Url to add.</param>
        /// <param name="nodeId">The Id of the node to add the Url for.</param>
        /// <param name="language">The language of the Url.</param>
        /// <param name="siteId">The site id of the Url</param>
        public void AddCanonicalUrl(string requestUrl, string nodeId, string language, string siteId)
        {
            // Custom entries are stored with status 200, which marks them as live addresses rather
            // than redirects.
            UrlData urlData = new UrlData()
            {
                RequestUrl = requestUrl,
                CustomSetting = true,
                HttpStatus = Constants.OK_200,
                NodeId = nodeId,
                SiteId = siteId,
                Language = language
            };

            // Saved through the collision check, so an address that is already taken is handled by
            // the provider rather than stored twice.
            this.UrlProvider.SaveUrlDataWithCollideCheck(urlData, true, true);
        }

        /// <summary>
        /// Set a previous url to a active redirect to the current site canonical url if saving fails just ignore error
        /// bacus this might be spammed alot, ex when a move was done and a simple not exist error and the end result is the same old url data
        /// </summary>
        /// <param name="urlId">Id of the url to update.</param>
        public void UpdateUrlToPrevious(int urlId)
        {
            UrlData urldata = this.UrlProvider.GetUrlData(urlId);

            if (urldata == null) return;

            try
            {
                // The redirect target is the master entry when one is set, otherwise the node's own
                // address in the URL's language.
                UrlData canurlData = urldata.MasterId > 0 ? UrlProvider.GetUrlData(urldata.MasterId) : UrlProvider.GetMasterUrlData(new ContentReference(Convert.ToInt32(urldata.NodeId)), urldata.Language, new UrlDataLoadOptions(), urldata.PageProvider);

                // If no target is found, the status still becomes 301 and any existing redirect
                // URL is kept.
                if (canurlData != null) urldata.RedirectUrl = canurlData.RequestUrl;

                urldata.HttpStatus = Constants.PERMANENT_REDIRECT_301;

                this.UrlProvider.SaveUrlData(urldata);

                //Regex pattern 
                if (urldata.RequestUrl != null && urldata.RequestUrl.StartsWith("^"))
                {
                    UrlProvider.ClearCacheForUrlProvider();
                }
            }
            catch
            {
                //If exist just ignore.
            }
        }

        /// <summary>
        /// Asks the provider if a url already exists, calls the UrlProvider to check this
        /// </summary>
        /// <param name="url">The url</param>
        /// <param name="siteId">The siteId</param>
        /// <param name="language">The language</param>
        /// <param name="ignoreExpired">Should he check expired urls´?</param>
        /// <returns>True or false</returns>
        public bool UrlExist(string url, string siteId, string language, bool ignoreExpired = false)
        {
            // The ignoreExpired argument is never passed on; the provider is always called with
            // false.
            return UrlProvider.UrlExist(url, siteId, language, false);
        }


    }
}
