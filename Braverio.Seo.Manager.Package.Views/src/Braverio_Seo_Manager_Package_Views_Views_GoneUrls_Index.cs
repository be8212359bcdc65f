/*
 * Renders the admin page that lists gone URLs inside one post form named goneUrlsForm, taking all
 * labels, visibility flags, rows and paging data from a GoneUrlsViewModel. ExecuteAsync writes the
 * markup top to bottom: the optional bulk-delete links, a language dropdown and text filter, a
 * table with one row per UrlData, page links, a hit summary, and then an inline jQuery script. The
 * script turns sendForm, sendFormAYS and pager links into posts of the whole form to the link's
 * href. Those posts send the filter text, selected language, row checkboxes and hidden object id
 * with each action. Delete actions first pass through retAYS, whose body comes from
 * Model.AreYouSure.
 */
#pragma warning disable 1591

namespace AspNetCore
{
    #line 1 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
    using System;
    
    #line default
    #line hidden
    #line 2 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
    
    #line default
    #line hidden
    #line 3 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
    using System.Linq;
    
    #line default
    #line hidden
    #line 4 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
    using System.Threading.Tasks;
    
    #line default
    #line hidden
    #line 5 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
    using Microsoft.AspNetCore.Mvc;
    
    #line default
    #line hidden
    #line 6 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
    using Microsoft.AspNetCore.Mvc.Rendering;
    
    #line default
    #line hidden
    #line 7 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    
    #line default
    #line hidden
    #line 1 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\_ViewImports.cshtml"
    using System.Text.Encodings.Web;
    
    #line default
    #line hidden
    #line 2 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\_ViewImports.cshtml"
    using EPiServer.Framework.Web.Mvc.Html;
    
    #line default
    #line hidden
    #line 3 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\_ViewImports.cshtml"
    using EPiServer.Shell.Web.Mvc.Html;
    
    #line default
    #line hidden
    #line 5 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\_ViewImports.cshtml"
    using Braverio.SeoManager.Logic.Presentation;
    
    #line default
    #line hidden
    #line 6 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\_ViewImports.cshtml"
    using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;
    
    #line default
    #line hidden
    #line 7 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\_ViewImports.cshtml"
    
    #line default
    #line hidden
    #line 8 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\_ViewImports.cshtml"
    
    #line default
    #line hidden
    #line 1 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
    using Braverio.SeoManager.modules.BraverioSeoUrl;
    
    #line default
    #line hidden
    
    /// <summary>
    /// Ties the class to its view path through a SHA1 checksum of the view; the hash string is kept
    /// exactly as it is.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"c7d73498b211f7caec8307b5d8f458b3680c6292", @"/Braverio.Seo.Manager.Package.Views/Views/GoneUrls/Index.cshtml")]
    public class Braverio_Seo_Manager_Package_Views_Views_GoneUrls_Index : Microsoft.AspNetCore.Mvc.Razor.RazorPage<Braverio.SeoManager.modules.BraverioSeoUrl.GoneUrlsViewModel>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Writes all output synchronously and never awaits, which is why warning 1998 (async
        /// method without await) is turned off around it.
        /// </summary>
        public override async Task ExecuteAsync()
        {
            // Setting Layout makes the body written below render inside _Layout rather than stand
            // alone.
            Layout = "_Layout";

            // WriteLiteral emits markup unchanged, while Write HTML-encodes model strings, so
            // headings such as HeadingDeleteBig cannot inject tags.
            WriteLiteral("\r\n<div id=\"content\">\r\n    <form method=\"post\" name=\"goneUrlsForm\">\r\n        <section id=\"urlmanagement\">\r\n            <p>");
            Write(Model.HeadingDeleteBig);
            WriteLiteral("</p>\r\n");
            // Each bulk action link is written only when its visibility flag is true; a hidden
            // link leaves no element behind for the script's click handlers.
            if (Model.btnDeleteAllVisible)
            {
            WriteLiteral("                <a");
            // The href is built from two values, ModulesPath and a literal action path; the
            // position and length arguments do not change the written text. For example, a
            // ModulesPath of "/mod/" yields "/mod/GoneUrls/btnDeleteAll_Click".
            BeginWriteAttribute("href", " href=\"", 453, "\"", 507, 2);
#line 8 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
// The final false marks the value as not literal, so ModulesPath is HTML-encoded inside the
// attribute.
WriteAttributeValue("", 460, Model.ModulesPath, 460, 20, false);

#line default
#line hidden
            // The final true marks this part as literal, so it is written as is.
            WriteAttributeValue("", 480, "GoneUrls/btnDeleteAll_Click", 480, 27, true);
            EndWriteAttribute();
            // The sendFormAYS class means the script asks for confirmation through retAYS and
            // posts the form only if that returns a truthy value.
            WriteLiteral(" id=\"btnDeleteAll\" class=\"button r sendFormAYS\">");
            Write(Model.btnDeleteAllText);
            WriteLiteral("</a>\r\n");
            }
            // Shown only when btnDeleteAllLanguageVisible is set; it posts to its own action but
            // uses the same confirmation path.
            if (Model.btnDeleteAllLanguageVisible)
            {
            WriteLiteral("                <a");
            BeginWriteAttribute("href", " href=\"", 686, "\"", 748, 2);
#line 10 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
WriteAttributeValue("", 693, Model.ModulesPath, 693, 20, false);

#line default
#line hidden
            WriteAttributeValue("", 713, "GoneUrls/btnDeleteAllLanguage_Click", 713, 35, true);
            EndWriteAttribute();
            WriteLiteral(" id=\"btnDeleteAllLanguage\" class=\"button r sendFormAYS\">");
            Write(Model.btnDeleteAllLanguageText);
            WriteLiteral("</a>\r\n");
            }
            // The delete-checked link posts the form, so the row checkboxes named cb plus the
            // object id travel with the request.
            if (Model.btnDeleteCheckedVisible)
            {
            WriteLiteral("                <a");
            BeginWriteAttribute("href", " href=\"", 939, "\"", 997, 2);
#line 12 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
WriteAttributeValue("", 946, Model.ModulesPath, 946, 20, false);

#line default
#line hidden
            WriteAttributeValue("", 966, "GoneUrls/btnDeleteChecked_Click", 966, 31, true);
            EndWriteAttribute();
            WriteLiteral(" id=\"btnDeleteChecked\" class=\"button r sendFormAYS\">");
            Write(Model.DeleteAllSelected);
            WriteLiteral("</a>\r\n");
            }
            WriteLiteral("\r\n            <div class=\"filter\">\r\n                <p>");
            Write(Model.HeadingFilter);
            WriteLiteral("</p>\r\n                ");
            // DropDownListFor binds to SelectedLanguage and uses each language's Culture as option
            // value and Name as text, with SelectedLanguage preselected. On change, the form
            // action becomes ModulesPath + "GoneUrls/ddLanguages_SelectedIndexChanged2" followed
            // by the current query string, JavaScript-encoded, and the form is submitted. A query
            // such as ?pg=3 is therefore carried into the language-change request.
            Write(Html.DropDownListFor(model => model.SelectedLanguage, new SelectList(Model.Languages, "Culture", "Name", Model.SelectedLanguage), new { onchange = "form.action='" + Model.ModulesPath + "GoneUrls/ddLanguages_SelectedIndexChanged2" + JavaScriptEncoder.Default.Encode(Context.Request.QueryString.ToString()) + "';form.submit();" }));
            WriteLiteral("\r\n                <input type=\"text\" id=\"txtFilter\"");
            BeginWriteAttribute("title", " title=\"", 1570, "\"", 1601, 1);
#line 16 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
// The tooltip text is HTML-encoded because the value is not marked literal.
WriteAttributeValue("", 1578, Model.txtFilterToolTip, 1578, 23, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(" name=\"txtFilter\"");
            BeginWriteAttribute("value", " value=\"", 1619, "\"", 1643, 1);
#line 16 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
// Echoing Model.txtFilter back into the box keeps the filter text across posts, since every action
// posts this form again.
WriteAttributeValue("", 1627, Model.txtFilter, 1627, 16, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(" class=\"long\" /><br />\r\n                <a");
            // btnFilter has the sendForm class, so a click posts the whole form to
            // btnFilter_OnClick. The script's Enter-key handler also clicks it.
            BeginWriteAttribute("href", " href=\"", 1686, "\"", 1739, 2);
#line 17 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
WriteAttributeValue("", 1693, Model.ModulesPath, 1693, 20, false);

#line default
#line hidden
            WriteAttributeValue("", 1713, "GoneUrls/btnFilter_OnClick", 1713, 26, true);
            EndWriteAttribute();
            WriteLiteral(" id=\"btnFilter\"");
            BeginWriteAttribute("title", " title=\"", 1755, "\"", 1786, 1);
#line 17 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
WriteAttributeValue("", 1763, Model.ButtonFilterText, 1763, 23, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(" class=\"button bl sendForm\">");
            Write(Model.ButtonFilterText);
            WriteLiteral("</a>\r\n                <a");
            // The download link has neither sendForm nor sendFormAYS, so no script handler is
            // bound to it and a click is plain navigation without the form fields.
            BeginWriteAttribute("href", " href=\"", 1862, "\"", 1917, 2);
#line 18 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
WriteAttributeValue("", 1869, Model.ModulesPath, 1869, 20, false);

#line default
#line hidden
            WriteAttributeValue("", 1889, "GoneUrls/btnDownload_OnClick", 1889, 28, true);
            EndWriteAttribute();
            WriteLiteral(" id=\"btnDownload\"");
            BeginWriteAttribute("title", " title=\"", 1935, "\"", 1967, 1);
#line 18 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
WriteAttributeValue("", 1943, Model.DownloadURLsTitle, 1943, 24, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(" class=\"button\">");
            Write(Model.DownloadURLs);
            // hidObjectId starts empty; btnRemoveClick fills it with the row's object id just
            // before posting.
            WriteLiteral("</a>\r\n            </div>\r\n            <input type=\"hidden\" name=\"hidObjectId\" id=\"hidObjectId\" />\r\n            <table class=\"seoTabList editable\" cellspacing=\"0\" cellpadding=\"0\">\r\n                <tr>\r\n                    <th class=\"g1\">");
            Write(Model.UrlText);
            WriteLiteral("</th>\r\n                    <th class=\"g2\">");
            Write(Model.MetaDataText);
            WriteLiteral("</th> \r\n                    <th class=\"g3\">");
            Write(Model.HeadingLanguage);
            WriteLiteral("</th>\r\n                    <th class=\"g4\">");
            Write(Model.EditButtonText);
            WriteLiteral("</th>\r\n\t\t\t\t\t<th class=\"g5\">");
            Write(Model.RedirectText);
            WriteLiteral("</th>\r\n                    <th class=\"g6\">");
            Write(Model.HeadingDelete);
            WriteLiteral("</th>\r\n                    <th class=\"g7\">");
            Write(Model.Select);
            // The allCB checkbox has no name-based pairing with rows; the script copies its
            // checked state to every checkbox in a td.cB cell.
            WriteLiteral(" <input type=\"checkbox\" class=\"allCB\" name=\"allCB\"");
            BeginWriteAttribute("title", " title=\"", 2656, "\"", 2679, 1);
#line 35 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
WriteAttributeValue("", 2664, Model.CheckAll, 2664, 15, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral("  /></th>\r\n                </tr> \r\n");
#line 37 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
                 // With an empty GoneUrls sequence the table keeps only its header row.
                 foreach (Braverio.SeoManager.Logic.Data.UrlData url in Model.GoneUrls)
                {

#line default
#line hidden
            WriteLiteral("                    <tr>\r\n                        <td class=\"g1\"><div class=\"url\"><a");
            BeginWriteAttribute("href", " href=\"", 2855, "\"", 2877, 1);
#line 39 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
// RequestUrl is used both as link target and link text, and the link opens in a new tab.
WriteAttributeValue("", 2862, url.RequestUrl, 2862, 15, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(" target=\"_blank\">");
            Write(url.RequestUrl);
            WriteLiteral("</a></div></td>\r\n                        <td class=\"g2\">\r\n");
#line 41 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
                             // The metadata table is written only when extensions exist and are
                             // non-empty; Count() walks the whole sequence to test this.
                             if (url.UrlDataExtensions != null && url.UrlDataExtensions.Count() > 0)
                            {

#line default
#line hidden
            WriteLiteral("                                <table class=\"metadata\">\r\n                                    <tbody>\r\n                                        <tr><th>");
#line 44 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
                                           Write(Model.NameText);

#line default
#line hidden
            WriteLiteral("</th><th>");
#line 44 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
                                                                Write(Model.ValueText);

#line default
#line hidden
            WriteLiteral("</th></tr>\r\n");
#line 45 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
                                         // Writes one name/value row per extension in enumeration
                                         // order, each part HTML-encoded.
                                         foreach (var ext in url.UrlDataExtensions)
                                        {

#line default
#line hidden
            WriteLiteral("                                            <tr><td>");
#line 47 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
                                               Write(ext.Name);

#line default
#line hidden
            WriteLiteral("</td><td>");
#line 47 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
                                                              Write(ext.Value);

#line default
#line hidden
            WriteLiteral("</td></tr>\r\n");
#line 48 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
                                        }

#line default
#line hidden
            WriteLiteral("                                    </tbody>\r\n                                </table>\r\n");
#line 51 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
                            }

#line default
#line hidden
            WriteLiteral("                        </td>\r\n                        <td class=\"g3\">");
#line 53 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
                                  // The language cell shows what NVCExtensions.GetLang returns for
                                  // Model.LanguageTranslations and the row's Language.
                                  Write(NVCExtensions.GetLang(Model.LanguageTranslations, url.Language));

#line default
#line hidden
            WriteLiteral("</td>\r\n                        <td><a");
            // The edit href joins five values. For ObjectId 42 and Language "en" it becomes
            // ModulesPath + "EditMetaData?urlid=42&urltype=410&lang=en", which sits beside
            // GoneUrls rather than under it.
            BeginWriteAttribute("href", " href=\"", 3801, "\"", 3891, 5);
#line 54 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
WriteAttributeValue("", 3808, Model.ModulesPath, 3808, 20, false);

#line default
#line hidden
            WriteAttributeValue("", 3828, "EditMetaData?urlid=", 3828, 19, true);
#line 54 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
WriteAttributeValue("", 3847, url.ObjectId, 3847, 13, false);

#line default
#line hidden
            WriteAttributeValue("", 3860, "&urltype=410&lang=", 3860, 18, true);
#line 54 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
WriteAttributeValue("", 3878, url.Language, 3878, 13, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(" class=\"editNotFound\"");
            BeginWriteAttribute("title", " title=\"", 3913, "\"", 3942, 1);
#line 54 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
WriteAttributeValue("", 3921, Model.EditButtonText, 3921, 21, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral("><img");
            BeginWriteAttribute("src", " src=\"", 3948, "\"", 4006, 2);
#line 54 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
WriteAttributeValue("", 3954, Model.ModulesPath, 3954, 20, false);

#line default
#line hidden
            // The edit icon is also resolved against ModulesPath, so the image moves with the
            // module path.
            WriteAttributeValue("", 3974, "modules/BraverioSeoUrl/img/edit.png", 3974, 32, true);
            EndWriteAttribute();
            WriteLiteral(" alt=\"Edit\"/></a></td>\r\n                        <td>");
#line 55 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
                       // The redirect column holds whatever AdminManager.GetRelativeEditPopupLink
                       // returns for this row, with HeadingEdit and true as arguments.
                       Write(AdminManager.GetRelativeEditPopupLink(url, Model.HeadingEdit, true));

#line default
#line hidden
            // The per-row delete is a submit input, but its onclick returns the result of
            // btnRemoveClick. That is always false, so the browser's own submit is cancelled and
            // the script does the post.
            WriteLiteral("</td>\r\n                        <td class=\"custDelete\">\r\n                            <span class=\"epi-cmsButton\"><input \r\n                                class=\"epi-cmsButton-tools epi-cmsButton-Delete btnRemove\" \r\n                                type=\"submit\" value=\" \"");
            BeginWriteAttribute("title", " title=\"", 4396, "\"", 4424, 1);
#line 58 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
WriteAttributeValue("", 4404, Model.HeadingDelete, 4404, 20, false);

#line default
#line hidden
            EndWriteAttribute();
            // The second value carries a space prefix, so the attribute reads, for object id 42,
            // "return btnRemoveClick(42);".
            BeginWriteAttribute("onclick", " \r\n                                onclick=\"", 4425, "\"", 4506, 4);
            WriteAttributeValue("", 4469, "return", 4469, 6, true);
            WriteAttributeValue(" ", 4475, "btnRemoveClick(", 4476, 16, true);
#line 59 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
WriteAttributeValue("", 4491, url.ObjectId, 4491, 13, false);

#line default
#line hidden
            WriteAttributeValue("", 4504, ");", 4504, 2, true);
            EndWriteAttribute();
            WriteLiteral(" /></span>\r\n                        </td>\r\n                        <td class=\"cB\"><input type=\"checkbox\"");
            // Each row checkbox is named "cb" plus the object id, e.g. cb42. Only checked boxes
            // are posted, so the delete-checked action receives just the selected ids.
            BeginWriteAttribute("name", " name=\"", 4611, "\"", 4635, 2);
            WriteAttributeValue("", 4618, "cb", 4618, 2, true);
#line 62 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
WriteAttributeValue("", 4620, url.ObjectId, 4620, 15, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(" /></td>\r\n                    </tr>\r\n");
#line 64 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
                }

#line default
#line hidden
            WriteLiteral("            </table>\r\n            <div id=\"pager\">\r\n");
#line 67 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
                 // Page links are written only when rptPagingVisible is set; each int in
                 // rptPagingDataSource is one page number.
                 if (Model.rptPagingVisible)
                {
                    foreach (int i in Model.rptPagingDataSource)
                    {

#line default
#line hidden
            WriteLiteral("                        <a");
            // A page link points to ModulesPath + "GoneUrls?pg=" + i. The script posts the form
            // there instead of following it, so the filter and language survive paging.
            BeginWriteAttribute("href", " href=\"", 4907, "\"", 4948, 3);
#line 70 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
WriteAttributeValue("", 4914, Model.ModulesPath, 4914, 20, false);

#line default
#line hidden
            WriteAttributeValue("", 4934, "GoneUrls?pg=", 4934, 12, true);
#line 70 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
WriteAttributeValue("", 4946, i, 4946, 2, false);

#line default
#line hidden
            EndWriteAttribute();
            BeginWriteAttribute("class", " class=\"", 4949, "\"", 4996, 1);
#line 70 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
// The current page, where i equals SelectedPage, gets the class "sel"; other links get an empty
// class value.
WriteAttributeValue("", 4957, i == Model.SelectedPage ? "sel" : "", 4957, 39, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 70 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
                                                                                                                   Write(i);

#line default
#line hidden
            WriteLiteral("</a>\r\n");
#line 71 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
                    }
                }

#line default
#line hidden
            WriteLiteral("            </div>\r\n            <div class=\"pgStatus\">\r\n                ");
#line 74 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
           // HitsText is written HTML-encoded below the pager.
           Write(Model.HitsText);

#line default
#line hidden
            // The script binds its handlers on document ready. Toggling allCB copies its state to
            // every row checkbox and swaps its tooltip between UnCheckAll and CheckAll. Those
            // texts are HTML-encoded by Write but are placed inside double-quoted JavaScript
            // strings.
            WriteLiteral("\r\n            </div>\r\n        </section>\r\n    </form>\r\n</div>\r\n<script type=\"text/javascript\">\r\n    $(document).ready(function () {\r\n        $(\'.allCB\').change(function () {\r\n            $(\"td.cB input\").prop(\'checked\', $(this).prop(\"checked\"));\r\n            if ($(this).prop(\"checked\")) {\r\n                $(this).prop(\'title\', \"");
#line 83 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
                                Write(Model.UnCheckAll);

#line default
#line hidden
            WriteLiteral("\");\r\n            }\r\n            else {\r\n                $(this).prop(\'title\', \"");
#line 86 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
                                Write(Model.CheckAll);

#line default
#line hidden
            // The sendForm and pager handlers set the form action to the clicked link's href,
            // submit, and return false so the link itself is not followed. sendFormAYS does the
            // same only when retAYS is truthy. Enter in any field except a textarea is redirected
            // to the filter button.
            WriteLiteral("\");\r\n            }\r\n        });\r\n        $(\'.sendForm\').on(\'click\', function (e) {\r\n            document.forms[\"goneUrlsForm\"].action = this.href;\r\n            document.forms[\"goneUrlsForm\"].submit();\r\n            return false;\r\n        });\r\n        $(\'#pager a\').on(\'click\', function (e) {\r\n            document.forms[\"goneUrlsForm\"].action = this.href;\r\n            document.forms[\"goneUrlsForm\"].submit();\r\n            return false;\r\n        });\r\n        $(\'.sendFormAYS\').on(\'click\', function (e) {\r\n            var rays = retAYS();\r\n            if (rays) {\r\n                document.forms[\"goneUrlsForm\"].action = this.href;\r\n                document.forms[\"goneUrlsForm\"].submit();\r\n            }\r\n            return false;\r\n        });\r\n        var $form = $(document.forms[\"goneUrlsForm\"]);\r\n        $form.keypress(function(e) {\r\n            if (e.which == 13 && e.target.type != \'textarea\') {\r\n                $(\"#btnFilter\").click();\r\n                return false;\r\n            }\r\n        });\r\n    });\r\n    function retAYS() {\r\n        ");
#line 116 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
   // Html.Raw writes AreYouSure unencoded as the whole body of retAYS, so it must be script that
   // returns a value. If it returns nothing, the result is undefined, which is falsy, and no
   // confirmed action posts.
   Write(Html.Raw(Model.AreYouSure));

#line default
#line hidden
            WriteLiteral("\r\n    }\r\n    function btnRemoveClick(objectId) {\r\n        var rays = retAYS();\r\n        if (rays) {\r\n            document.forms[\"goneUrlsForm\"].action = \"");
#line 121 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
                                                // Unlike the dropdown handler, the remove path
                                                // starts from ModulesPath and is written
                                                // HTML-encoded into a JavaScript string.
                                                Write(Model.ModulesPath);

#line default
#line hidden
            WriteLiteral("GoneUrls/btnRemoveClick");
#line 121 "C:\w\a3e7f997\0357a03d\source\Braverio.Seo.Manager.Package.Views\Views\GoneUrls\Index.cshtml"
                                                                               // The current query string is JavaScript-encoded and
                                                                               // then written raw, so characters that could end the
                                                                               // double-quoted action string are escaped rather
                                                                               // than HTML-encoded.
                                                                               Write(Html.Raw(JavaScriptEncoder.Default.Encode(Context.Request.QueryString.ToString())));

#line default
#line hidden
            // The object id is stored in hidObjectId before submitting, so the remove action
            // learns which row to delete from that field. The function returns false in every
            // case.
            WriteLiteral(@""";
            $('#hidObjectId').val(objectId);
            document.forms[""goneUrlsForm""].method = ""post"";
            document.forms[""goneUrlsForm""].submit();
        }
        return false;
    }
</script>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// These properties are marked for injection and are set by the Razor page activator before
        /// ExecuteAsync runs; the private setters keep the page from replacing them.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; }
        /// <summary>
        /// Html is typed to GoneUrlsViewModel so DropDownListFor can bind its lambda to
        /// SelectedLanguage; Html.Raw calls also go through it.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IHtmlHelper<Braverio.SeoManager.modules.BraverioSeoUrl.GoneUrlsViewModel> Html { get; private set; }
    }
}
#pragma warning restore 1591
