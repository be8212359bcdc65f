/*
 * Renders the admin page for managing custom URL redirects. It offers buttons to add, bulk-load,
 * delete and download URLs, and a panel for the query-string preserving setting. It also shows
 * language, custom-URL and text filters, a table of the model's URLs with edit, delete and select
 * controls per row, and a page-number bar. Everything sits in one form named customUrlsForm, and
 * the closing script makes links marked sendForm, sendFormAYS and the pager post that form to
 * their href instead of navigating. That way the filter text, dropdown choices and checked boxes
 * reach each handler. Labels, flags and lists come from CustomUrlsViewModel; from the request the
 * page reads only the "pn" value and the raw query string.
 */
#pragma warning disable 1591

namespace AspNetCore
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Text.Encodings.Web;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Braverio.SeoManager.Logic.Presentation;
    using Braverio.SeoManager.modules.BraverioSeoUrl;
    using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;


    /// <summary>
    /// Records a SHA1 checksum and the path of the view source this class was built from, which the
    /// Razor runtime can compare to detect a changed view file.
    /// </summary>
    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"d114776cbc80186072a96f918c292ceb3fa92618", @"/Braverio.Seo.Manager.Package.Views/Views/CustomUrls/Index.cshtml")]
    public class Braverio_Seo_Manager_Package_Views_Views_CustomUrls_Index : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<Braverio.SeoManager.modules.BraverioSeoUrl.CustomUrlsViewModel>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Writes the whole page in one pass, top to bottom; literal markup goes out unchanged,
        /// while every Write and every non-literal attribute value is HTML-encoded unless wrapped
        /// in Html.Raw.
        /// </summary>
        public override async Task ExecuteAsync()
        {
            // The page body is placed inside the "_Layout" layout. The script at the end uses $
            // without loading jQuery here, so it depends on the surrounding page for it.
            Layout = "_Layout";

            WriteLiteral(@"
<div id=""content"">
    <form method=""post"" name=""customUrlsForm"">
        <section id=""urlmanagement"">
            <p>");
            Write(Model.HeadingAdd);
            WriteLiteral("</p>\r\n            <a");
            // The href is assembled from three pieces, which is what the final argument 3 counts:
            // ModulesPath, the literal "EditCustomAddress?urlid=0&pn=", and the request's "pn"
            // value. For example, ModulesPath "/m/" with "?pn=5" gives
            // "/m/EditCustomAddress?urlid=0&pn=5". The false flag on the non-literal pieces makes
            // them HTML-encoded.
            BeginWriteAttribute("href", " href=\"", 400, "\"", 484, 3);
            WriteAttributeValue("", 407, Model.ModulesPath, 407, 20, false);
            WriteAttributeValue("", 427, "EditCustomAddress?urlid=0&pn=", 427, 29, true);
            WriteAttributeValue("", 456, Context.Request.Query["pn"], 456, 28, false);
            EndWriteAttribute();
            WriteLiteral(" class=\"button addbutton\"");
            BeginWriteAttribute("title", " title=\"", 510, "\"", 542, 1);
            WriteAttributeValue("", 518, Model.ButtonAddUrlsText, 518, 24, false);
            EndWriteAttribute();
            WriteLiteral(">");
            Write(Model.ButtonAddUrlsText);
            WriteLiteral("</a>\r\n            <a");
            // Same three-part pattern as the add link, carrying "pn" through to the bulk-load
            // handler.
            BeginWriteAttribute("href", " href=\"", 588, "\"", 667, 3);
            WriteAttributeValue("", 595, Model.ModulesPath, 595, 20, false);
            WriteAttributeValue("", 615, "BulkLoadNotFoundUrls?pn=", 615, 24, true);
            WriteAttributeValue("", 639, Context.Request.Query["pn"], 639, 28, false);
            EndWriteAttribute();
            WriteLiteral(" id=\"bulkLoadUrlsButton\" class=\"button\"");
            BeginWriteAttribute("title", " title=\"", 707, "\"", 738, 1);
            WriteAttributeValue("", 715, Model.BulkLoadUrlsText, 715, 23, false);
            EndWriteAttribute();
            WriteLiteral(">");
            Write(Model.BulkLoadUrlsText);
            WriteLiteral("</a>\r\n            <a");
            // This link is written with display:none, and nothing on this page ever shows it.
            BeginWriteAttribute("href", " href=\"", 783, "\"", 868, 3);
            WriteAttributeValue("", 790, Model.ModulesPath, 790, 20, false);
            WriteAttributeValue("", 810, "LoadNotFoundUrlsFromGoogle?pn=", 810, 30, true);
            WriteAttributeValue("", 840, Context.Request.Query["pn"], 840, 28, false);
            EndWriteAttribute();
            WriteLiteral(" style=\"display:none\" id=\"loadUrlsFromGoogleButton\" class=\"button\"");
            BeginWriteAttribute("title", " title=\"", 935, "\"", 972, 1);
            WriteAttributeValue("", 943, Model.LoadUrlsFromGoogleText, 943, 29, false);
            EndWriteAttribute();
            WriteLiteral(">");
            Write(Model.LoadUrlsFromGoogleText);
            WriteLiteral("</a>\r\n            <p>");
            Write(Model.HeadingDeleteBig);
            WriteLiteral("</p>\r\n");
            // The three delete links are each rendered only when their model flag is set. Their
            // sendFormAYS class makes the script ask retAYS first and then post the form to the
            // href, so the href is never followed as a plain GET.
            if (Model.btnDeleteAllVisible)
            {
                WriteLiteral("                <a");
                BeginWriteAttribute("href", " href=\"", 1118, "\"", 1174, 2);
                WriteAttributeValue("", 1125, Model.ModulesPath, 1125, 20, false);
                WriteAttributeValue("", 1145, "CustomUrls/btnDeleteAll_Click", 1145, 29, true);
                EndWriteAttribute();
                WriteLiteral(" id=\"btnDeleteAll\" class=\"button r sendFormAYS\">");
                Write(Model.btnDeleteAllText);
                WriteLiteral("</a>\r\n");
            }
            if (Model.btnDeleteAllLanguageVisible)
            {
                WriteLiteral("                <a");
                BeginWriteAttribute("href", " href=\"", 1353, "\"", 1417, 2);
                WriteAttributeValue("", 1360, Model.ModulesPath, 1360, 20, false);
                WriteAttributeValue("", 1380, "CustomUrls/btnDeleteAllLanguage_Click", 1380, 37, true);
                EndWriteAttribute();
                WriteLiteral(" id=\"btnDeleteAllLanguage\" class=\"button r sendFormAYS\">");
                Write(Model.btnDeleteAllLanguageText);
                WriteLiteral("</a>\r\n");
            }
            // Posting the form here sends the row checkboxes named "cb" plus the object id. Only
            // the checked ones are submitted by the browser, which is what lets a handler tell
            // which rows were selected.
            if (Model.btnDeleteCheckedVisible)
            {
                WriteLiteral("                <a");
                BeginWriteAttribute("href", " href=\"", 1608, "\"", 1668, 2);
                WriteAttributeValue("", 1615, Model.ModulesPath, 1615, 20, false);
                WriteAttributeValue("", 1635, "CustomUrls/btnDeleteChecked_Click", 1635, 33, true);
                EndWriteAttribute();
                WriteLiteral(" id=\"btnDeleteChecked\" class=\"button r sendFormAYS\">");
                Write(Model.DeleteAllSelected);
                WriteLiteral("</a>\r\n");
            }
            WriteLiteral("            <p>");
            Write(Model.PreserveQueryStrings);
            // The href is "#", and onclick returns showPreserve's false, so the click only reveals
            // divPreserve and does not move the page.
            WriteLiteral("</p>\r\n            <a href=\"#\" class=\"button\" onclick=\"return showPreserve();\">");
            Write(Model.SetPreserving);
            WriteLiteral("</a>\r\n            <a");
            // The download link has no sendForm class, so a click is an ordinary GET to the
            // handler and carries no form values.
            BeginWriteAttribute("href", " href=\"", 1926, "\"", 1983, 2);
            WriteAttributeValue("", 1933, Model.ModulesPath, 1933, 20, false);
            WriteAttributeValue("", 1953, "CustomUrls/btnDownload_OnClick", 1953, 30, true);
            EndWriteAttribute();
            WriteLiteral(" id=\"btnDownload\"");
            BeginWriteAttribute("title", " title=\"", 2001, "\"", 2033, 1);
            WriteAttributeValue("", 2009, Model.DownloadURLsTitle, 2009, 24, false);
            EndWriteAttribute();
            WriteLiteral(" class=\"button\">");
            Write(Model.DownloadURLs);
            WriteLiteral("</a>\r\n");
            if (Model.lblPreserveVisible)
            {
                WriteLiteral("                <span id=\"lblPreserve\" class=\"bl\">");
                Write(Model.PreservingUpdated);
                WriteLiteral("</span>\r\n");
            }
            WriteLiteral("            <div id=\"divPreserve\">\r\n                ");
            // The dropdown is bound to SelectedPreserve, so its name and selected option follow
            // that property. The lbUpdate link below posts it through its sendForm class.
            Write(Html.DropDownListFor(model => model.SelectedPreserve, Model.ddlPreserveItems));
            WriteLiteral("\r\n                <br />\r\n                <a");
            BeginWriteAttribute("href", " href=\"", 2406, "\"", 2458, 2);
            WriteAttributeValue("", 2413, Model.ModulesPath, 2413, 20, false);
            WriteAttributeValue("", 2433, "CustomUrls/lbUpdate_Click", 2433, 25, true);
            EndWriteAttribute();
            WriteLiteral(" id=\"lbUpdate\" class=\"up sendForm\">");
            Write(Model.lbUpdateText);
            WriteLiteral("</a>\r\n                <a href=\"#\" onclick=\"return hidePreserve();\">");
            Write(Model.Cancel);
            WriteLiteral("</a>\r\n            </div>\r\n\r\n            <div class=\"filter\">\r\n                <p>");
            Write(Model.HeadingFilter);
            WriteLiteral("</p>\r\n                ");
            // Options take their value from each language's Culture and their text from Name, with
            // SelectedLanguage preselected. On change, the form action becomes the handler path
            // plus the current query string, for example "?pg=2&pn=5". JavaScriptEncoder escapes
            // characters such as ' and & inside that single-quoted script literal, and the browser
            // turns the escapes back before submitting.
            Write(Html.DropDownListFor(model => model.SelectedLanguage, new SelectList(Model.Languages, "Culture", "Name", Model.SelectedLanguage), 
            new { onchange = "form.action='" + Model.ModulesPath + "CustomUrls/ddLanguages_SelectedIndexChanged2" + JavaScriptEncoder.Default.Encode(Context.Request.QueryString.ToString()) +   "';form.submit();" }));
            WriteLiteral("\r\n                ");
            // Works like the language dropdown, but for SelectedCustomURL with ddlCustomURLItems,
            // posting to its own change handler with the same query string.
            Write(Html.DropDownListFor(model => model.SelectedCustomURL, Model.ddlCustomURLItems, 
            new { onchange = "form.action='" + Model.ModulesPath + "CustomUrls/ddlCustomURL_OnSelectedIndexChanged" + JavaScriptEncoder.Default.Encode(Context.Request.QueryString.ToString()) +   "';form.submit();" }));
            WriteLiteral("\r\n                <input type=\"text\" id=\"txtFilter\"");
            BeginWriteAttribute("title", " title=\"", 3373, "\"", 3404, 1);
            WriteAttributeValue("", 3381, Model.txtFilterToolTip, 3381, 23, false);
            EndWriteAttribute();
            WriteLiteral(" name=\"txtFilter\"");
            // The box is prefilled with Model.txtFilter, so the filter text is shown again after
            // each postback.
            BeginWriteAttribute("value", " value=\"", 3422, "\"", 3446, 1);
            WriteAttributeValue("", 3430, Model.txtFilter, 3430, 16, false);
            EndWriteAttribute();
            WriteLiteral(" /><br />\r\n                <a");
            // btnFilter is also what the Enter-key handler in the script clicks, so pressing Enter
            // anywhere in the form except a textarea posts the filter.
            BeginWriteAttribute("href", " href=\"", 3476, "\"", 3531, 2);
            WriteAttributeValue("", 3483, Model.ModulesPath, 3483, 20, false);
            WriteAttributeValue("", 3503, "CustomUrls/btnFilter_OnClick", 3503, 28, true);
            EndWriteAttribute();
            WriteLiteral(" id=\"btnFilter\"");
            BeginWriteAttribute("title", " title=\"", 3547, "\"", 3578, 1);
            WriteAttributeValue("", 3555, Model.ButtonFilterText, 3555, 23, false);
            EndWriteAttribute();
            WriteLiteral(" class=\"button bl sendForm\">");
            Write(Model.ButtonFilterText);
            // hidObjectId stays empty until btnRemoveClick fills it with the row's id just before
            // submitting.
            WriteLiteral("</a>\r\n            </div>\r\n            <input type=\"hidden\" name=\"hidObjectId\" id=\"hidObjectId\" />\r\n            <table class=\"seoTabList editable\" cellspacing=\"0\" cellpadding=\"0\">\r\n                <tr>\r\n                    <th class=\"c1\">");
            Write(Model.HeadingAllUrls);
            WriteLiteral("</th>\r\n                    <th class=\"c2\">");
            Write(Model.HeadingRedirectingTo);
            WriteLiteral("</th>\r\n                    <th class=\"c3\">");
            Write(Model.HeadingLanguage);
            WriteLiteral("</th>\r\n                    <th class=\"c4\">");
            Write(Model.HeadingEdit);
            WriteLiteral("</th>\r\n                    <th class=\"c5\">");
            Write(Model.HeadingDelete);
            WriteLiteral("</th>\r\n                    <th class=\"c6\">");
            Write(Model.Select);
            // The header checkbox toggles every row checkbox in td.cB cells. The script also swaps
            // its title between CheckAll and UnCheckAll.
            WriteLiteral(" <input type=\"checkbox\" class=\"allCB\" name=\"allCB\"");
            BeginWriteAttribute("title", " title=\"", 4248, "\"", 4271, 1);
            WriteAttributeValue("", 4256, Model.CheckAll, 4256, 15, false);
            EndWriteAttribute();
            WriteLiteral(" /></th>\r\n                </tr> \r\n");
                 // One table row is written per entry in Model.Urls; an empty list leaves only the
                 // header row.
                 foreach (var url in Model.Urls)
                {
            WriteLiteral("                    <tr>\r\n                        <td class=\"c1\">\r\n                            <a");
            // href, title and onclick all come from the url object's own methods, with
            // PatternLinkWarning passed into the title builder. Each value is HTML-encoded as an
            // attribute, and the onclick text is then run as script by the browser.
            BeginWriteAttribute("href", " href=\"", 4455, "\"", 4486, 1);
            WriteAttributeValue("", 4462, url.GetRequestUrlHref(), 4462, 24, false);
            EndWriteAttribute();
            BeginWriteAttribute("title", " title=\"", 4487, "\"", 4534, 1);
            WriteAttributeValue("", 4495, url.GetTitle(Model.PatternLinkWarning), 4495, 39, false);
            EndWriteAttribute();
            BeginWriteAttribute("onclick", " onclick=\"", 4535, "\"", 4564, 1);
            WriteAttributeValue("", 4545, url.GetOnClickJs(), 4545, 19, false);
            EndWriteAttribute();
            WriteLiteral(" target=\"_blank\">\r\n                                ");
            Write(url.RequestUrl);
            WriteLiteral("\r\n                            </a>\r\n                        </td>\r\n                        <td class=\"c2\"><a");
            // RedirectUrl serves as both the link target and the visible text of the redirect
            // cell.
            BeginWriteAttribute("href", " href=\"", 4739, "\"", 4762, 1);
            WriteAttributeValue("", 4746, url.RedirectUrl, 4746, 16, false);
            EndWriteAttribute();
            WriteLiteral(" target=\"_blank\">");
            Write(url.RedirectUrl);
            WriteLiteral("</a></td>\r\n                        <td class=\"c3\">");
            // The language code stored on the row is shown through LanguageTranslations.GetLang
            // rather than printed raw.
            Write(Model.LanguageTranslations.GetLang(url.Language));
            WriteLiteral("</td>\r\n                        <td>");
            // The edit cell's content is whatever AdminManager.GetRelativeEditPopupLink returns
            // for this row, HeadingEdit and true.
            Write(AdminManager.GetRelativeEditPopupLink(url, Model.HeadingEdit, true));
            WriteLiteral("</td>\r\n                        <td class=\"custDelete\">\r\n                            <span class=\"epi-cmsButton\"><input \r\n                                class=\"epi-cmsButton-tools epi-cmsButton-Delete btnRemove\" \r\n                                type=\"submit\" value=\" \"");
            BeginWriteAttribute("title", " title=\"", 5267, "\"", 5295, 1);
            WriteAttributeValue("", 5275, Model.HeadingDelete, 5275, 20, false);
            EndWriteAttribute();
            // Four pieces build the handler; the " " prefix on the second piece supplies the space
            // after "return". For example, ObjectId 42 yields onclick="return
            // btnRemoveClick(42);". Because the function always returns false, the submit button's
            // own submit is cancelled, and the posting happens inside the function only after
            // confirmation.
            BeginWriteAttribute("onclick", " \r\n                                onclick=\"", 5296, "\"", 5377, 4);
            WriteAttributeValue("", 5340, "return", 5340, 6, true);
            WriteAttributeValue(" ", 5346, "btnRemoveClick(", 5347, 16, true);
            WriteAttributeValue("", 5362, url.ObjectId, 5362, 13, false);
            WriteAttributeValue("", 5375, ");", 5375, 2, true);
            EndWriteAttribute();
            WriteLiteral(" /></span>\r\n                        </td>\r\n                        <td class=\"cB\"><input type=\"checkbox\"");
            // The name is "cb" followed by the id, for example cb42. With no value attribute, a
            // checked box posts "on".
            BeginWriteAttribute("name", " name=\"", 5482, "\"", 5506, 2);
            WriteAttributeValue("", 5489, "cb", 5489, 2, true);
            WriteAttributeValue("", 5491, url.ObjectId, 5491, 15, false);
            EndWriteAttribute();
            WriteLiteral(" /></td>\r\n                    </tr>\r\n");
                }
            WriteLiteral("            </table>\r\n            <div id=\"pager\">\r\n");
            // Page links are written only when rptPagingVisible is set, one for each number in
            // rptPagingDataSource.
            if (Model.rptPagingVisible)
            {
                 foreach (int i in Model.rptPagingDataSource)
                {
            WriteLiteral("                        <a");
            // For example, i = 3 gives "CustomUrls?pg=3". The script's '#pager a' handler posts
            // the form there, so the current filters travel along with the page change.
            BeginWriteAttribute("href", " href=\"", 5778, "\"", 5821, 3);
            WriteAttributeValue("", 5785, Model.ModulesPath, 5785, 20, false);
            WriteAttributeValue("", 5805, "CustomUrls?pg=", 5805, 14, true);
            WriteAttributeValue("", 5819, i, 5819, 2, false);
            EndWriteAttribute();
            BeginWriteAttribute("class", " class=\"", 5822, "\"", 5869, 1);
            // Only the link whose number equals SelectedPage gets the "sel" class; the others get
            // an empty class.
            WriteAttributeValue("", 5830, i == Model.SelectedPage ? "sel" : "", 5830, 39, false);
            EndWriteAttribute();
            WriteLiteral(">");
            Write(i);
            WriteLiteral("</a>\r\n");
                }
            }
            WriteLiteral("            </div>\r\n            <div class=\"pgStatus\">\r\n                ");
            // HitsText is printed under the pager as the status line.
            Write(Model.HitsText);
            WriteLiteral(@"
            </div>
        </section>
    </form>
</div>
<script type=""text/javascript"">
    $(document).ready(function () {
        $('.allCB').change(function () {
            $(""td.cB input"").prop('checked', $(this).prop(""checked""));
            if ($(this).prop(""checked"")) {
                $(this).prop('title', """);
            // UnCheckAll and CheckAll are HTML-encoded before being placed inside double-quoted
            // script strings.
            Write(Model.UnCheckAll);
            WriteLiteral("\");\r\n            }\r\n            else {\r\n                $(this).prop(\'title\', \"");
            Write(Model.CheckAll);
            WriteLiteral(@""");
            }
        });
        $('.sendForm').on('click', function (e) {
            document.forms[""customUrlsForm""].action = this.href;
            document.forms[""customUrlsForm""].submit();
            return false;
        });
        $('#pager a').on('click', function (e) {
            document.forms[""customUrlsForm""].action = this.href;
            document.forms[""customUrlsForm""].submit();
            return false;
        });
        $('.sendFormAYS').on('click', function (e) {
            var rays = retAYS();
            if (rays) {
                document.forms[""customUrlsForm""].action = this.href;
                document.forms[""customUrlsForm""].submit();
            }
            return false;
        });
        var $form = $(document.forms[""customUrlsForm""]);
        $form.keypress(function(e) {
            if (e.which == 13 && e.target.type != 'textarea') {
                $(""#btnFilter"").click();
                return false;
            }
        });
    })");
            // showPreserve and hidePreserve both return false so that their "#" links do not
            // navigate.
            WriteLiteral(@";
    function showPreserve() {
        $('#divPreserve').show();
        return false;
    }
    function hidePreserve() {
        $('#divPreserve').hide();
        return false;
    }
    function retAYS() {
        ");
            // The body of retAYS is the model's AreYouSure text, written without encoding, so it
            // runs as script. Both sendFormAYS links and btnRemoveClick submit only when what it
            // returns is truthy.
            Write(Html.Raw(Model.AreYouSure));
            // btnRemoveClick points the form at the remove handler, stores the row id in
            // hidObjectId, forces POST and submits. It returns false whether or not the user
            // confirmed.
            WriteLiteral("\r\n    }\r\n    function btnRemoveClick(objectId) {\r\n        var rays = retAYS();\r\n        if (rays) {\r\n            document.forms[\"customUrlsForm\"].action = \"");
            Write(Model.ModulesPath);
            WriteLiteral("CustomUrls/btnRemoveClick");
            // The query string is JavaScript-encoded so it cannot break the double-quoted literal.
            // Html.Raw keeps HTML encoding from being layered on top inside the script block.
            Write(Html.Raw(JavaScriptEncoder.Default.Encode(Context.Request.QueryString.ToString())));
            WriteLiteral("\";\r\n            $(\'#hidObjectId\').val(objectId);\r\n            document.forms[\"customUrlsForm\"].method = \"post\";\r\n            document.forms[\"customUrlsForm\"].submit();\r\n        }\r\n        return false;\r\n    }\r\n</script>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// These helpers are injected by the framework when the page is activated, before
        /// ExecuteAsync runs. Html is the one used above for the dropdowns and Html.Raw.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<Braverio.SeoManager.modules.BraverioSeoUrl.CustomUrlsViewModel> Html { get; private set; }
    }
}
#pragma warning restore 1591
