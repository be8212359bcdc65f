using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Braverio.SeoManager.Logic.Common.Configuration.Global;
using Braverio.SeoManager.Logic.Core;
using Braverio.SeoManager.Logic.Core.Routing;
using Braverio.SeoManager.Logic.Data;
using EPiServer;
using EPiServer.Core;
using EPiServer.Web;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Braverio.SeoManager.Tests
{
    /// <summary>
    /// Content events begin behind the check (add-on active and licensed, handlers enabled, its own
    /// URL format chosen): an editor's action goes through the CMS's IContentRepository, and a
    /// subscriber of the event does what PageEventsModule or UrlSegmentHandlingInitialization does
    /// after its check.
    /// </summary>
    [Collection("Site")]
    public class EventsAndSitemapTests
    {
        private static readonly CultureInfo English = CultureInfo.GetCultureInfo("en");
        private readonly SiteFactory _site;
        public EventsAndSitemapTests(SiteFactory site) { _site = site; _site.Client(); }

        private T Get<T>() => _site.Services.GetRequiredService<T>();
        private IContentRepository Repo => Get<IContentRepository>();
        private IContentEvents Events => Get<IContentEvents>();
        private IUrlProvider Urls => Get<IUrlProvider>();

        private PageData NewPage(string name, ContentReference parent = null)
        {
            var page = Repo.GetDefault<PageData>(parent ?? ContentReference.StartPage, English);
            page.Name = name;
            Repo.Save(page, SaveAction.Publish);
            return page;
        }

        /// <summary>What the page handlers do after the check: the contents' current addresses stored with the status.</summary>
        private void StoreAddresses(IEnumerable<IContent> contents, int status)
        {
            var urls = Urls.CreateUrlDatasForPages(contents, status).ToList();
            // Stored addresses are paths without scheme and host, as Stored compares them:
            // "/en/...".
            foreach (var url in urls) Get<IUrlFormatter>().RemoveProtocolAndHost(url);
            Urls.SaveUrlDatas(urls, false, true);
        }

        /// <summary>PageEventsModule.Instance_MovingPage after its check.</summary>
        private void MovingPage(object sender, ContentEventArgs e)
        {
            var move = e as MoveContentEventArgs;
            // Only pages, and only moves to a new parent. Reordering under the same parent stores
            // nothing.
            if (!(e.Content is PageData) || move == null || e.TargetLink.ID == move.OriginalParent.ID) return;
            var status = 301;
            // A move into the wastebasket is a delete: the page is archived and its addresses
            // become 410s.
            if (e.TargetLink == ContentReference.WasteBasket)
            {
                status = 410;
                Urls.ArchivePage(e.ContentLink.ID);
            }
            // A move out of the wastebasket stores nothing here. The restore handler deals with
            // its 410s.
            if (move.OriginalParent.ID != ContentReference.WasteBasket.ID)
                StoreAddresses(Get<IContentService>().GetDescendents(e.ContentLink, true), status);
        }

        private List<(string, int)> Stored(PageData page) =>
            Urls.GetUrlData(page.ContentLink.ID.ToString()).Select(u => (u.RequestUrl, u.HttpStatus)).ToList();

        [Fact]
        public void Publishing_a_new_url_segment_stores_a_301_from_the_old_url()
        {
            var page = NewPage("Events rename");
            // PageEventsModule.InstancePublishingPage after its check.
            EventHandler<ContentEventArgs> publishing = (s, e) =>
            {
                // PublishingContent runs before the save, so this reads the still-published
                // version and compares its segment with the incoming one.
                var selector = new LanguageSelector(((PageData)e.Content).Language.Name);
                var published = Repo.Get<PageData>(new ContentReference(e.ContentLink.ID), selector);
                if (published.URLSegment != ((PageData)e.Content).URLSegment)
                    StoreAddresses(Get<IContentService>().GetDescendents(published.PageLink, true, selector), 301);
            };
            Events.PublishingContent += publishing;
            try
            {
                var clone = (PageData)Repo.Get<PageData>(page.ContentLink, English).CreateWritableClone();
                clone.URLSegment = "events-renamed";
                Repo.Save(clone, SaveAction.Publish);
            }
            finally { Events.PublishingContent -= publishing; Repo.Delete(page.ContentLink, true); }
            // The old address keeps the case of the page name: "Events rename" gives
            // "/en/Events-rename/".
            Assert.Equal(new[] { ("/en/Events-rename/", 301) }, Stored(page));
        }

        [Fact]
        public void Moving_a_page_stores_301s_for_it_and_its_children()
        {
            var parent = NewPage("Events moved");
            var child = NewPage("Events child", parent.ContentLink);
            var target = NewPage("Events target");
            Events.MovingContent += MovingPage;
            try { Repo.Move(parent.ContentLink, target.ContentLink); }
            finally { Events.MovingContent -= MovingPage; Repo.Delete(target.ContentLink, true); }
            Assert.Equal(new[] { ("/en/Events-moved/", 301) }, Stored(parent));
            Assert.Equal(new[] { ("/en/Events-moved/Events-child/", 301) }, Stored(child));
        }

        [Fact]
        public void Deleting_a_page_stores_a_410()
        {
            var page = NewPage("Events gone");
            Events.MovingContent += MovingPage;
            // MoveToWastebasket raises MovingContent with the wastebasket as target, giving the
            // 410.
            try { Repo.MoveToWastebasket(page.ContentLink); }
            finally { Events.MovingContent -= MovingPage; Repo.Delete(page.ContentLink, true); }
            Assert.Equal(new[] { ("/en/Events-gone/", 410) }, Stored(page));
        }

        [Fact]
        public void Restoring_a_deleted_page_removes_its_410s_and_stores_no_301_to_itself()
        {
            var page = NewPage("Events restored");
            // PageEventsModule.Instance_MovedPage after its check, on a restore from the wastebasket.
            EventHandler<ContentEventArgs> moved = (s, e) =>
            {
                var move = e as MovePageEventArgs;
                // Acts only on moves from the wastebasket to a live parent.
                if (e.TargetLink == ContentReference.WasteBasket || move == null || move.OriginalParent.ID != ContentReference.WasteBasket.ID) return;
                foreach (var url in Urls.CreateSegmentedUrlDatasForPages(Get<IContentService>().GetDescendents(e.ContentLink, true), 301))
                    foreach (var data in Urls.GetUrlData(new SearchUrlRequest { NodeId = url.NodeId, PageProvider = null, SpecifyPageProvider = true, LanguageId = url.Language })
                                 .Where(d => d.HttpStatus == 410).ToList())
                    {
                        // A 410 whose URL, with the trailing slash dropped and case ignored,
                        // equals the page's address, with or without the language prefix, is
                        // deleted, since the page answers there again. Any other 410 becomes a
                        // 301. "/en/Events-restored/" matches "/" + "en" + "/Events-restored".
                        if (string.Compare(data.RequestUrl.TrimEnd('/'), url.RequestUrl, true) != 0 &&
                            string.Compare(data.RequestUrl.TrimEnd('/'), "/" + url.Language + url.RequestUrl, true) != 0)
                        {
                            data.HttpStatus = 301;
                            Urls.SaveUrlData(data);
                        }
                        else Urls.DeleteUrlData(data.ObjectId);
                    }
            };
            Events.MovingContent += MovingPage;
            Events.MovedContent += moved;
            try
            {
                Repo.MoveToWastebasket(page.ContentLink);
                Repo.Restore(page.ContentLink);
            }
            finally { Events.MovingContent -= MovingPage; Events.MovedContent -= moved; Repo.Delete(page.ContentLink, true); }
            // Restored to its old place, the page keeps no rows at all: no 410 and no 301 to
            // itself.
            Assert.Empty(Stored(page));
        }

        [Fact]
        public void Renaming_the_site_moves_the_stored_rows_to_the_new_name()
        {
            var sites = Get<ISiteDefinitionRepository>();
            var site = sites.List().Single();
            // Stored under the site's current name, which the rename must carry over.
            Urls.SaveUrlData(new UrlData { SiteId = site.Name, Language = "en", RequestUrl = "/events-site-rename", HttpStatus = 410 });
            var renamed = site.CreateWritableClone();
            renamed.Name = "Events renamed";
            sites.Save(renamed);
            try
            {
                var row = Assert.Single(Urls.GetUrlData(new SearchUrlRequest { RequestUrl = "/events-site-rename" }));
                Assert.Equal("Events renamed", row.SiteId);
            }
            finally { sites.Save(site.CreateWritableClone()); }
        }

        [Fact]
        public void A_new_pages_segment_with_invalid_characters_comes_out_cleaned()
        {
            // The add-on's own URL format, not the CMS's (as seeded).
            var settings = GlobalSettings.GlobalSettingsFromDds;
            // Saved so the handler's own GlobalSettings check sees the add-on's format.
            settings.UseEPiServerDefaultUrlFormat = false;
            GlobalSettings.Save(settings);
            // UrlSegmentHandlingInitialization.UrlSegmentOnCreatedUrlSegment after its check.
            EventHandler<UrlSegmentEventArgs> created = (s, e) =>
            {
                var segment = e.RoutingSegment.RouteSegment;
                if (GlobalSettings.UseEPiServerDefaultUrlFormat == false && !RequestContextExtensions.UrlMatchesIgnoreFilters(new UrlBuilder(segment)))
                    e.RoutingSegment.RouteSegment = Get<IUrlFormatter>().BeautifyUrlSegment(segment);
            };
            Get<IUrlSegmentCreator>().Created += created;
            PageData page;
            try { page = NewPage("Widgets & Co. $5 Deal"); }
            finally
            {
                Get<IUrlSegmentCreator>().Created -= created;
                // Set back in finally, so later tests always get the CMS format.
                settings.UseEPiServerDefaultUrlFormat = true;
                GlobalSettings.Save(settings);
            }
            Repo.Delete(page.ContentLink, true);
            // Lower case, "&", "." and "$" dropped, and spaces between words turned into single
            // hyphens: "Widgets & Co. $5 Deal" becomes "widgets-co-5-deal".
            Assert.Equal("widgets-co-5-deal", page.URLSegment);
        }

        [Fact]
        public async Task Both_sitemaps_list_the_pages_in_both_languages_without_excluded_ones()
        {
            var client = _site.Client();
            foreach (var path in new[] { "/BraverioSeoManagerSitemap", "/BraverioSeoManagerMobileSitemap" })
            {
                var response = await client.GetAsync(path);
                Assert.Equal("text/xml", response.Content.Headers.ContentType.MediaType);
                var xml = XDocument.Parse(await response.Content.ReadAsStringAsync());
                // Elements are matched by local name, so the sitemap namespace does not matter.
                var urls = xml.Root.Elements().Where(e => e.Name.LocalName == "url").ToList();
                var locs = urls.Select(u => u.Elements().First(e => e.Name.LocalName == "loc").Value).ToList();
                Assert.Contains("http://localhost/en/about-us/", locs);
                Assert.Contains("http://localhost/sv/om-oss/", locs);
                // Excluded pages must be missing in both languages.
                Assert.DoesNotContain(locs, l => l.Contains("internal-notes") || l.Contains("interna-anteckningar"));
                // Only the main sitemap is checked for the alternate-language link. It must carry
                // exactly one, the Swedish page in the XHTML namespace.
                if (path == "/BraverioSeoManagerSitemap")
                {
                    var about = urls[locs.IndexOf("http://localhost/en/about-us/")];
                    var alternate = Assert.Single(about.Elements(), e => e.Name.LocalName == "link");
                    Assert.Equal("http://www.w3.org/1999/xhtml", alternate.Name.NamespaceName);
                    Assert.Equal(("sv", "http://localhost/sv/om-oss/"), ((string)alternate.Attribute("hreflang"), (string)alternate.Attribute("href")));
                }
            }
        }
    }
}
