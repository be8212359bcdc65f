/*
 * Renders an admin page of URL redirects as one HTML form with a filterable, paged table of
 * request URLs and their redirect targets, and an inline script that turns most links into posts
 * of that form. ExecuteAsync writes the markup top to bottom and reads every value from the
 * TempUrlsViewModel and the current request's query string. The form is named tempUrlsForm, and
 * links marked sendForm or sendFormAYS, the pager links, the row delete buttons and the Enter key
 * are all caught in the browser. Each one copies its href or a built URL into the form's action
 * before submitting, so the checkboxes, filter text, dropdowns and hidden id travel with the
 * chosen command.
 */
#pragma warning disable 1591

namespace AspNetCore
{
    #line hidden
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    #line default
    #line hidden
    using EPiServer;
    using EPiServer.Core;
    using EPiServer.DataAbstraction;
    using EPiServer.Editor;
    using EPiServer.Framework.Web;
    using EPiServer.Globalization;
    using EPiServer.Linking;
    using EPiServer.Personalization;
    using EPiServer.ServiceLocation;
    using EPiServer.SpecializedProperties;
    using EPiServer.Web;
    using EPiServer.Web.Mvc.Html;
    using System.Web;
    using System.Text.Encodings.Web;
    using Castle.Core;
    using Microsoft.AspNetCore.Http;
    using EPiServer.Templates.Blank.Business.Rendering;
    using Braverio.SeoManager;
    using Braverio.SeoManager.Logic.Data;
    using Braverio.SeoManager.modules.BraverioSeoUrl;
    using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;
    using Braverio.SeoManager.Logic.Presentation;
    #line default

    /// <summary>
    /// Razor page typed to TempUrlsViewModel, so Model and the Html helper's model lambdas resolve
    /// against that view model's properties.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"c34703a789f85553484df0f5dae4ac354bd9ecae", @"/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml")]
    public class Braverio_Seo_Manager_Package_Views_Views_TempUrls_Index : Microsoft.AspNetCore.Mvc.Razor.RazorPage<Braverio.SeoManager.modules.BraverioSeoUrl.TempUrlsViewModel>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Builds the whole response with synchronous Write calls and has no awaits. The order of
        /// calls is the order of the HTML, so moving a block moves it in the page.
        /// </summary>
        public override async System.Threading.Tasks.Task ExecuteAsync()
        {
            // The page is rendered inside _Layout. The inline script at the end uses jQuery's $,
            // and nothing in this page loads jQuery, so it must already be defined when that
            // script runs.
            Layout = "_Layout";

            // The form name tempUrlsForm is the key every script handler uses through
            // document.forms, so renaming it here breaks all the posting links.
            WriteLiteral("\r\n<div id=\"content\">\r\n    <form method=\"post\" name=\"tempUrlsForm\">\r\n        <section id=\"urlmanagement\">\r\n            <p>");
            // Write HTML-encodes the string, so markup in the model's text shows as literal text.
            Write(Model.HeadingAdd);
            WriteLiteral("</p>\r\n            <a");
            // Builds the add link from four parts, and the final 4 must match the number of
            // WriteAttributeValue calls before EndWriteAttribute. With ModulesPath "/m/" and pn
            // "7" the href is "/m/EditCustomAddress?urlid=0&pn=7&status=302". ModulesPath must end
            // in a slash, because the literal that follows starts without one.
            BeginWriteAttribute("href", " href=\"", 396, "\"", 491, 4);
            WriteAttributeValue("", 403, Model.ModulesPath, 403, 20, false);
            WriteAttributeValue("", 423, "EditCustomAddress?urlid=0&pn=", 423, 29, true);
            // The current request's pn query value is carried over to the target. It is written as
            // a non-literal value, so it is HTML-encoded inside the attribute.
            WriteAttributeValue("", 452, Context.Request.Query["pn"], 452, 28, false);
            WriteAttributeValue("", 480, "&status=302", 480, 11, true);
            EndWriteAttribute();
            // This anchor has no sendForm class, so a click is an ordinary GET navigation and the
            // form fields are not posted.
            WriteLiteral(" class=\"button addbutton\"");
            BeginWriteAttribute("title", " title=\"", 517, "\"", 549, 1);
            WriteAttributeValue("", 525, Model.ButtonAddUrlsText, 525, 24, false);
            EndWriteAttribute();
            WriteLiteral(">");
            Write(Model.ButtonAddUrlsText);
            WriteLiteral("</a>\r\n            <a");
            // Same pattern as the add link, pointing at BulkLoadNotFoundUrls with the same pn and
            // status values.
            BeginWriteAttribute("href", " href=\"", 595, "\"", 685, 4);
            WriteAttributeValue("", 602, Model.ModulesPath, 602, 20, false);
            WriteAttributeValue("", 622, "BulkLoadNotFoundUrls?pn=", 622, 24, true);
            WriteAttributeValue("", 646, Context.Request.Query["pn"], 646, 28, false);
            WriteAttributeValue("", 674, "&status=302", 674, 11, true);
            EndWriteAttribute();
            WriteLiteral(" id=\"bulkLoadUrlsButton\" class=\"button\"");
            BeginWriteAttribute("title", " title=\"", 725, "\"", 756, 1);
            WriteAttributeValue("", 733, Model.BulkLoadUrlsText, 733, 23, false);
            EndWriteAttribute();
            WriteLiteral(">");
            Write(Model.BulkLoadUrlsText);
            WriteLiteral("</a>\r\n            <a");
            BeginWriteAttribute("href", " href=\"", 801, "\"", 897, 4);
            WriteAttributeValue("", 808, Model.ModulesPath, 808, 20, false);
            WriteAttributeValue("", 828, "LoadNotFoundUrlsFromGoogle?pn=", 828, 30, true);
            WriteAttributeValue("", 858, Context.Request.Query["pn"], 858, 28, false);
            WriteAttributeValue("", 886, "&status=302", 886, 11, true);
            EndWriteAttribute();
            // The Google load link is rendered hidden with display:none, and no script in this
            // page shows it.
            WriteLiteral(" style=\"display:none\" id=\"loadUrlsFromGoogleButton\" class=\"button\"");
            BeginWriteAttribute("title", " title=\"", 964, "\"", 1001, 1);
            WriteAttributeValue("", 972, Model.LoadUrlsFromGoogleText, 972, 29, false);
            EndWriteAttribute();
            WriteLiteral(">");
            Write(Model.LoadUrlsFromGoogleText);
            WriteLiteral("</a>\r\n            <p>");
            Write(Model.HeadingDeleteBig);
            WriteLiteral("</p>\r\n");
#nullable restore
#line 26 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
             // Each delete button is emitted only when its visibility flag on the model is true.
             // When the flag is false the anchor is absent and the button's id is not in the page
             // at all.
             if (Model.btnDeleteAllVisible)
            {

#line default
#line hidden
#nullable disable
            WriteLiteral("                <a");
            BeginWriteAttribute("href", " href=\"", 1147, "\"", 1201, 2);
            WriteAttributeValue("", 1154, Model.ModulesPath, 1154, 20, false);
#nullable restore
#line 28 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
// These delete hrefs carry no query string. Only the posted form fields reach the handler.
WriteAttributeValue("", 1174, "TempUrls/btnDeleteAll_Click", 1174, 27, true);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // The sendFormAYS class makes the click run retAYS first, and the form is posted to
            // this href only if that returns a truthy value.
            WriteLiteral(" id=\"btnDeleteAll\" class=\"button r sendFormAYS\">");
#nullable restore
#line 28 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
                                                                                                        Write(Model.btnDeleteAllText);

#line default
#line hidden
#nullable disable
            WriteLiteral("</a>\r\n");
#nullable restore
#line 29 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
            }

#line default
#line hidden
#nullable disable
#nullable restore
#line 31 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
             if (Model.btnDeleteAllLanguageVisible)
            {

#line default
#line hidden
#nullable disable
            WriteLiteral("                <a");
            BeginWriteAttribute("href", " href=\"", 1380, "\"", 1442, 2);
            WriteAttributeValue("", 1387, Model.ModulesPath, 1387, 20, false);
#nullable restore
#line 33 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
WriteAttributeValue("", 1407, "TempUrls/btnDeleteAllLanguage_Click", 1407, 35, true);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(" id=\"btnDeleteAllLanguage\" class=\"button r sendFormAYS\">");
#nullable restore
#line 33 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
                                                                                                                   Write(Model.btnDeleteAllLanguageText);

#line default
#line hidden
#nullable disable
            WriteLiteral("</a>\r\n");
#nullable restore
#line 34 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
            }

#line default
#line hidden
#nullable disable
#nullable restore
#line 36 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
             // The delete-checked button posts the whole form. That includes the cb-prefixed
             // checkbox of every row the user ticked, since browsers only send checked boxes.
             if (Model.btnDeleteCheckedVisible)
            {

#line default
#line hidden
#nullable disable
            WriteLiteral("                <a");
            BeginWriteAttribute("href", " href=\"", 1633, "\"", 1691, 2);
            WriteAttributeValue("", 1640, Model.ModulesPath, 1640, 20, false);
#nullable restore
#line 38 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
WriteAttributeValue("", 1660, "TempUrls/btnDeleteChecked_Click", 1660, 31, true);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(" id=\"btnDeleteChecked\" class=\"button r sendFormAYS\">");
#nullable restore
#line 38 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
                                                                                                        Write(Model.DeleteAllSelected);

#line default
#line hidden
#nullable disable
            WriteLiteral("</a>\r\n");
#nullable restore
#line 39 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
            }

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n            <p>");
            Write(Model.PreserveQueryStrings);
            // The link runs showPreserve, which only reveals divPreserve. The false it returns
            // stops the "#" navigation.
            WriteLiteral("</p>\r\n            <a href=\"#\" class=\"button\" onclick=\"return showPreserve();\">");
            Write(Model.SetPreserving);
            WriteLiteral("</a>\r\n            <a");
            // The download link has no sendForm class, so it is a plain GET without the form's
            // fields.
            BeginWriteAttribute("href", " href=\"", 1951, "\"", 2006, 2);
            WriteAttributeValue("", 1958, Model.ModulesPath, 1958, 20, false);
#nullable restore
#line 42 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
WriteAttributeValue("", 1978, "TempUrls/btnDownload_OnClick", 1978, 28, true);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(" id=\"btnDownload\"");
            BeginWriteAttribute("title", " title=\"", 2024, "\"", 2056, 1);
            WriteAttributeValue("", 2032, Model.DownloadURLsTitle, 2032, 24, false);
            EndWriteAttribute();
            WriteLiteral(" class=\"button\">");
            Write(Model.DownloadURLs);
            WriteLiteral("</a>\r\n");
#nullable restore
#line 43 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
             // The confirmation label appears only when lblPreserveVisible is set on the model.
             if (Model.lblPreserveVisible)
            {

#line default
#line hidden
#nullable disable
            WriteLiteral("                <span id=\"lblPreserve\" class=\"bl\">");
#nullable restore
#line 45 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
                                              Write(Model.PreservingUpdated);

#line default
#line hidden
#nullable disable
            WriteLiteral("</span>\r\n");
#nullable restore
#line 46 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
            }

#line default
#line hidden
#nullable disable
            WriteLiteral("            <div id=\"divPreserve\">\r\n                ");
#nullable restore
#line 48 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
           // The cast requires ddlPreserveItems to hold SelectListItem values at run time, or
           // rendering throws. The dropdown is named after SelectedPreserve, so its choice posts
           // under that name.
           Write(Html.DropDownListFor(model => model.SelectedPreserve, (IEnumerable<SelectListItem>)Model.ddlPreserveItems));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n                <br />\r\n                <a");
            BeginWriteAttribute("href", " href=\"", 2429, "\"", 2479, 2);
            WriteAttributeValue("", 2436, Model.ModulesPath, 2436, 20, false);
#nullable restore
#line 50 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
WriteAttributeValue("", 2456, "TempUrls/lbUpdate_Click", 2456, 23, true);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // The sendForm class posts the form to lbUpdate_Click, so the SelectedPreserve value
            // chosen above goes with it.
            WriteLiteral(" id=\"lbUpdate\" class=\"up sendForm\">");
#nullable restore
#line 50 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
                                                                                                            Write(Model.lbUpdateText);

#line default
#line hidden
#nullable disable
            // Cancel only hides divPreserve and nothing is posted.
            WriteLiteral("</a>\r\n                <a href=\"#\" onclick=\"return hidePreserve();\">");
#nullable restore
#line 51 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
                                                        Write(Model.Cancel);

#line default
#line hidden
#nullable disable
            WriteLiteral("</a>\r\n            </div>\r\n\r\n            <div class=\"filter\">\r\n                <p>");
#nullable restore
#line 55 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
              Write(Model.HeadingFilter);

#line default
#line hidden
#nullable disable
            WriteLiteral("</p>\r\n                ");
#nullable restore
#line 56 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
           Write(Html.DropDownListFor(model => model.SelectedLanguage, new SelectList(Model.Languages, "Culture", "Name", Model.SelectedLanguage), new
                {
                    onchange = @"form.action='" + Model.ModulesPath + @"TempUrls/ddLanguages_SelectedIndexChanged2" + JavaScriptEncoder.Default.Encode(Context.Request.QueryString.ToString()) + @"';form.submit();"
                }));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n                ");
#nullable restore
#line 60 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
           // Same change-to-post pattern as the language list, posting to
           // ddlCustomURL_OnSelectedIndexChanged with the current query string. The same
           // SelectListItem cast rule applies to ddlCustomURLItems.
           Write(Html.DropDownListFor(model => model.SelectedCustomURL, (IEnumerable<SelectListItem>)Model.ddlCustomURLItems, new
                {
                    onchange = @"form.action='" + Model.ModulesPath + @"TempUrls/ddlCustomURL_OnSelectedIndexChanged" + JavaScriptEncoder.Default.Encode(Context.Request.QueryString.ToString()) + @"';form.submit();"
                }));

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n                <input type=\"text\" id=\"txtFilter\"");
            BeginWriteAttribute("title", " title=\"", 3390, "\"", 3421, 1);
            WriteAttributeValue("", 3398, Model.txtFilterToolTip, 3398, 23, false);
            EndWriteAttribute();
            WriteLiteral(" name=\"txtFilter\"");
            // The filter box is refilled from Model.txtFilter, which is HTML-encoded into the
            // value attribute, so the last filter survives a post and redisplay.
            BeginWriteAttribute("value", " value=\"", 3439, "\"", 3463, 1);
            WriteAttributeValue("", 3447, Model.txtFilter, 3447, 16, false);
            EndWriteAttribute();
            WriteLiteral(" /><br />\r\n                <a");
            BeginWriteAttribute("href", " href=\"", 3493, "\"", 3546, 2);
            WriteAttributeValue("", 3500, Model.ModulesPath, 3500, 20, false);
#nullable restore
#line 64 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
WriteAttributeValue("", 3520, "TempUrls/btnFilter_OnClick", 3520, 26, true);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(" id=\"btnFilter\"");
            BeginWriteAttribute("title", " title=\"", 3562, "\"", 3593, 1);
            WriteAttributeValue("", 3570, Model.ButtonFilterText, 3570, 23, false);
            EndWriteAttribute();
            // btnFilter is also what the Enter key handler clicks, so pressing Enter in any
            // non-textarea field posts the form to btnFilter_OnClick.
            WriteLiteral(" class=\"button bl sendForm\">");
            Write(Model.ButtonFilterText);
            // hidObjectId is empty when the page renders. Only btnRemoveClick fills it, just
            // before that function posts the form.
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
            // The allCB checkbox is wired by the script to tick or untick every row checkbox at
            // once.
            WriteLiteral(" <input type=\"checkbox\" class=\"allCB\" name=\"allCB\"");
            BeginWriteAttribute("title", " title=\"", 4263, "\"", 4286, 1);
            WriteAttributeValue("", 4271, Model.CheckAll, 4271, 15, false);
            EndWriteAttribute();
            WriteLiteral(" /></th>\r\n                </tr> \r\n");
#nullable restore
#line 71 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
                 // One table row per entry in Model.Urls. An empty collection leaves only the
                 // header row.
                 foreach (UrlData url in Model.Urls)
                {

#line default
#line hidden
#nullable disable
            WriteLiteral("                    <tr>\r\n                        <td class=\"c1\">\r\n                            <a");
            BeginWriteAttribute("href", " href=\"", 4470, "\"", 4501, 1);
#nullable restore
#line 75 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
// The row's href, title and onclick values all come from methods on the row's UrlData. GetTitle
// receives the model's PatternLinkWarning text.
WriteAttributeValue("", 4477, url.GetRequestUrlHref(), 4477, 24, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            BeginWriteAttribute("title", " title=\"", 4502, "\"", 4549, 1);
#nullable restore
#line 75 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
WriteAttributeValue("", 4510, url.GetTitle(Model.PatternLinkWarning), 4510, 39, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            BeginWriteAttribute("onclick", " onclick=\"", 4550, "\"", 4579, 1);
#nullable restore
#line 75 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
WriteAttributeValue("", 4560, url.GetOnClickJs(), 4560, 19, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(" target=\"_blank\">\r\n                                ");
#nullable restore
#line 76 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
                           Write(url.RequestUrl);

#line default
#line hidden
#nullable disable
            WriteLiteral("\r\n                            </a>\r\n                        </td>\r\n                        <td class=\"c2\"><a");
            BeginWriteAttribute("href", " href=\"", 4754, "\"", 4777, 1);
#nullable restore
#line 79 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
// The redirect target is used both as the href and as the visible link text, and both are
// HTML-encoded.
WriteAttributeValue("", 4761, url.RedirectUrl, 4761, 16, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(" target=\"_blank\">");
#nullable restore
#line 79 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
                                                                Write(url.RedirectUrl);

#line default
#line hidden
#nullable disable
            WriteLiteral("</a></td>\r\n                        <td class=\"c3\">");
#nullable restore
#line 80 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
                                   // The row's language code is turned into display text through
                                   // the model's LanguageTranslations.
                                   Write(Model.LanguageTranslations.GetLang(url.Language));

#line default
#line hidden
#nullable disable
            WriteLiteral("</td>\r\n                        <td>");
#nullable restore
#line 81 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
                       // The edit cell's content comes entirely from AdminManager, given the row,
                       // the edit heading text and true.
                       Write(AdminManager.GetRelativeEditPopupLink(url, Model.HeadingEdit, true));

#line default
#line hidden
#nullable disable
            WriteLiteral("</td>\r\n                        <td class=\"custDelete\">\r\n                            <span class=\"epi-cmsButton\"><input \r\n                                class=\"epi-cmsButton-tools epi-cmsButton-Delete btnRemove\" \r\n                                type=\"submit\" value=\" \"");
            BeginWriteAttribute("title", " title=\"", 5282, "\"", 5310, 1);
#nullable restore
#line 85 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
WriteAttributeValue("", 5290, Model.HeadingDelete, 5290, 20, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // Combines "return", a space prefix, "btnRemoveClick(", the id and ");". For an
            // ObjectId of 42 the attribute reads onclick="return btnRemoveClick(42);". The return
            // passes on the function's false, which stops this submit input from also submitting
            // the form to its original action.
            BeginWriteAttribute("onclick", " \r\n                                onclick=\"", 5311, "\"", 5392, 4);
            WriteAttributeValue("", 5355, "return", 5355, 6, true);
            WriteAttributeValue(" ", 5361, "btnRemoveClick(", 5362, 16, true);
#nullable restore
#line 86 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
WriteAttributeValue("", 5377, url.ObjectId, 5377, 13, false);

#line default
#line hidden
#nullable disable
            WriteAttributeValue("", 5390, ");", 5390, 2, true);
            EndWriteAttribute();
            WriteLiteral(" /></span>\r\n                        </td>\r\n                        <td class=\"cB\"><input type=\"checkbox\"");
            // Each checkbox is named "cb" followed by the row's ObjectId, for example cb42. This
            // lets a checked row be identified by its field name in the post.
            BeginWriteAttribute("name", " name=\"", 5497, "\"", 5521, 2);
            WriteAttributeValue("", 5504, "cb", 5504, 2, true);
#nullable restore
#line 88 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
WriteAttributeValue("", 5506, url.ObjectId, 5506, 15, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(" /></td>\r\n                    </tr>\r\n");
#nullable restore
#line 90 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
                }

#line default
#line hidden
#nullable disable
            WriteLiteral("            </table>\r\n            <div id=\"pager\">\r\n");
#nullable restore
#line 93 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
                 // Page links are rendered only when rptPagingVisible is true, one per integer in
                 // rptPagingDataSource.
                 if (Model.rptPagingVisible)
                {
                    foreach (int page in Model.rptPagingDataSource)
                    {

#line default
#line hidden
#nullable disable
            WriteLiteral("                        <a");
            // The href carries only pg, for example ModulesPath + "TempUrls?pg=3". The pager click
            // handler posts the form to it, so the filter and selection fields go along with the
            // page change.
            BeginWriteAttribute("href", " href=\"", 5793, "\"", 5834, 3);
            WriteAttributeValue("", 5800, Model.ModulesPath, 5800, 20, false);
            WriteAttributeValue("", 5820, "TempUrls?pg=", 5820, 12, true);
#nullable restore
#line 95 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
WriteAttributeValue("", 5832, page, 5832, 2, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            BeginWriteAttribute("class", " class=\"", 5835, "\"", 5882, 1);
            // The link whose page number equals SelectedPage gets the sel class, and every other
            // link gets an empty class.
            WriteAttributeValue("", 5843, page == Model.SelectedPage ? "sel" : "", 5843, 39, false);
            EndWriteAttribute();
            WriteLiteral(">");
#nullable restore
#line 95 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
                                                                                                                  Write(page);

#line default
#line hidden
#nullable disable
            WriteLiteral("</a>\r\n");
#nullable restore
#line 96 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
                    }
                }

#line default
#line hidden
#nullable disable
            WriteLiteral("            </div>\r\n            <div class=\"pgStatus\">\r\n                ");
#nullable restore
#line 99 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
           // Status text under the pager, taken as is from the model's HitsText.
           Write(Model.HitsText);

#line default
#line hidden
#nullable disable
            // When allCB changes, every checkbox in td.cB cells copies its checked state. The
            // header's title then swaps, to UnCheckAll when ticked and back to CheckAll when
            // cleared.
            WriteLiteral("\r\n            </div>\r\n        </section>\r\n    </form>\r\n</div>\r\n<script type=\"text/javascript\">\r\n    $(document).ready(function () {\r\n        $(\'.allCB\').change(function () {\r\n            $(\"td.cB input\").prop(\'checked\', $(this).prop(\"checked\"));\r\n            if ($(this).prop(\"checked\")) {\r\n                $(this).prop(\'title\', \"");
#nullable restore
#line 110 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
                                 Write(Model.UnCheckAll);

#line default
#line hidden
#nullable disable
            WriteLiteral("\");\r\n            }\r\n            else {\r\n                $(this).prop(\'title\', \"");
#nullable restore
#line 113 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
                                 Write(Model.CheckAll);

#line default
#line hidden
#nullable disable
            // Each handler returns false so the anchor never navigates by GET, and its href serves
            // only as the post target. The Enter handler skips textareas and routes every other
            // Enter press to the filter button.
            WriteLiteral("\");\r\n            }\r\n        });\r\n        $(\'.sendForm\').on(\'click\', function (e) {\r\n            document.forms[\"tempUrlsForm\"].action = this.href;\r\n            document.forms[\"tempUrlsForm\"].submit();\r\n            return false;\r\n        });\r\n        $(\'#pager a\').on(\'click\', function (e) {\r\n            document.forms[\"tempUrlsForm\"].action = this.href;\r\n            document.forms[\"tempUrlsForm\"].submit();\r\n            return false;\r\n        });\r\n        $(\'.sendFormAYS\').on(\'click\', function (e) {\r\n            var rays = retAYS();\r\n            if (rays) {\r\n                document.forms[\"tempUrlsForm\"].action = this.href;\r\n                document.forms[\"tempUrlsForm\"].submit();\r\n            }\r\n            return false;\r\n        });\r\n        var $form = $(document.forms[\"tempUrlsForm\"]);\r\n        $form.keypress(function(e) {\r\n            if (e.which == 13 && e.target.type != \'textarea\') {\r\n                $(\"#btnFilter\").click();\r\n                return false;\r\n            }\r\n        });\r\n    });\r\n    function showPreserve() {\r\n        $(\'#divPreserve\').show();\r\n        return false;\r\n    }\r\n    function hidePreserve() {\r\n        $(\'#divPreserve\').hide();\r\n        return false;\r\n    }\r\n    function retAYS() {\r\n        ");
#nullable restore
#line 149 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
   // The model text is written unencoded as the whole body of retAYS, so it must contain
   // JavaScript that returns a value. Without a return, rays is undefined and no confirmed action
   // is ever submitted.
   Write(Html.Raw(Model.AreYouSure));

#line default
#line hidden
#nullable disable
            // Deletes one row. It asks retAYS, points the form at btnRemoveClick with the current
            // query string, stores the id in hidObjectId and forces method post before submitting.
            // It returns false whatever the answer was.
            WriteLiteral("\r\n    }\r\n    function btnRemoveClick(objectId) {\r\n        var rays = retAYS();\r\n        if (rays) {\r\n            document.forms[\"tempUrlsForm\"].action = \"");
#nullable restore
#line 153 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
                                                 Write(Model.ModulesPath);

#line default
#line hidden
#nullable disable
            WriteLiteral("TempUrls/btnRemoveClick");
#nullable restore
#line 153 "/Braverio.Seo.Manager.Package.Views/Views/TempUrls/Index.cshtml"
                                                                             // The query string is made safe for the JavaScript
                                                                             // string literal in the same way as in the dropdown
                                                                             // handlers. When the request has no query string,
                                                                             // nothing is added after the action name.
                                                                             Write(JavaScriptEncoder.Default.Encode(Context.Request.QueryString.ToString()));

#line default
#line hidden
#nullable disable
            WriteLiteral("\";\r\n            $(\'#hidObjectId\').val(objectId);\r\n            document.forms[\"tempUrlsForm\"].method = \"post\";\r\n            document.forms[\"tempUrlsForm\"].submit();\r\n        }\r\n        return false;\r\n    }\r\n</script>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// These helper properties are filled in when the page is activated, before ExecuteAsync
        /// runs. Html is the one this page relies on, for DropDownListFor and Raw.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        /// <summary>
        /// Html is typed to TempUrlsViewModel, which is what lets expressions like model =&gt;
        /// model.SelectedPreserve compile and name the posted fields.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<Braverio.SeoManager.modules.BraverioSeoUrl.TempUrlsViewModel> Html { get; private set; }
    }
}
#pragma warning restore 1591
