/*
 * Renders an admin list of request URLs inside one post form named notFoundUrlsForm, with every
 * row and action link tagged urltype=404, and places that output in the _Layout layout. Most
 * action links are ModulesPath followed by a controller action name. A script at the end turns
 * clicks on .sendForm, .sendFormAYS and pager links into submissions of that form to the clicked
 * link's href. As a result the filter text, the language selection, row checkboxes and hidObjectId
 * are posted with each such action. Confirmations go through retAYS, whose body is taken as-is
 * from Model.AreYouSure. The view engine fills the injected properties at the bottom, such as
 * Html, before ExecuteAsync runs.
 */
#pragma warning disable 1591

namespace AspNetCore
{
    #line hidden
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    #line 1 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
    using EPiServer.Shell.Web.Mvc;
    
    #line default
    #line hidden
    #line 5 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
    
    #line default
    #line hidden
    #pragma warning disable 0105
    #line 11 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
    using Braverio.SeoManager.Logic.Common;
    
    #line default
    #line hidden
    #pragma warning restore 0105
    #pragma warning disable 0105
    #line 12 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
    using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;
    
    #line default
    #line hidden
    #pragma warning restore 0105
    #line 13 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
    using Braverio.SeoManager.modules.BraverioSeoUrl;
    
    #line default
    #line hidden
    /// <summary>
    /// Records a SHA1 checksum and the path of the view source, so the Razor hosting layer can tell
    /// whether this class still matches that file.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"7e794e7b760ff4dacb0257062ce85bbff3940515", @"/Braverio.Seo.Manager.Package.Views/Views/NotFoundUrls/Index.cshtml")]
    public class Braverio_Seo_Manager_Package_Views_Views_NotFoundUrls_Index : Microsoft.AspNetCore.Mvc.Razor.RazorPage<Braverio.SeoManager.modules.BraverioSeoUrl.NotFoundUrlsViewModel>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Contains no await (warning 1998 is disabled around it) and writes synchronously. The
        /// HTML comes out in exactly the order of these statements, so moving a Write call moves
        /// its output in the page.
        /// </summary>
        public override async Task ExecuteAsync()
        {
            // Set before any output so the markup written below becomes the body that _Layout
            // renders.
            Layout = "_Layout";
            // The form's name notFoundUrlsForm is what every handler in the closing script looks
            // up. Renaming it here breaks all form-submitting links and buttons.
            WriteLiteral(@"
<div id=""content"">
    <form method=""post"" name=""notFoundUrlsForm"">
        <section id=""urlmanagement"">
            <p>");
            #line 27 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
          // Write HTML-encodes the model text, so markup in HeadingAdd shows as text.
          Write(Model.HeadingAdd);
            
            #line default
            #line hidden
            WriteLiteral("</p>\r\n            <a");
            // The arguments are the attribute name, its prefix and suffix with their positions in
            // the view source, and the count of value parts that follow (6 here).
            // EndWriteAttribute must close it after exactly those parts.
            BeginWriteAttribute("href", " href=\"", 404, "\"", 516, 6);
            // The cast to BaseViewModel reaches ModulesPath, the prefix of every action URL on the
            // page. The false flag means the value is HTML-encoded, while parts flagged true are
            // written verbatim. With ModulesPath "/m/", Language "en" and pn "x", the full href is
            // "/m/EditMetaData?urlid=0&lang=en&pn=x&urltype=404".
            WriteAttributeValue("", 411, ((Braverio.SeoManager.modules.BraverioSeoUrl.BasePage.BaseViewModel)Model).ModulesPath, 411, 20, false);
#line 28 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
WriteAttributeValue("", 431, "EditMetaData?urlid=0&lang=", 431, 26, true);

#line default
#line hidden
#line 28 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
WriteAttributeValue("", 457, Model.Language, 457, 15, false);

#line default
#line hidden
            WriteAttributeValue("", 472, "&pn=", 472, 4, true);
#line 28 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
// Reads pn from the current query string and forwards it, so the add page stays on the same
// provider. If pn was given more than once, StringValues joins the values with commas.
WriteAttributeValue("", 476, Context.Request.Query["pn"], 476, 28, false);

#line default
#line hidden
            WriteAttributeValue("", 504, "&urltype=404", 504, 12, true);
            EndWriteAttribute();
            WriteLiteral(" class=\"button addbutton\"");
            // With a single dynamic part, Razor drops the whole title attribute when AddUrl is
            // null instead of writing title="".
            BeginWriteAttribute("title", " title=\"", 542, "\"", 563, 1);
#line 28 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
WriteAttributeValue("", 550, Model.AddUrl, 550, 13, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 28 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                                                                                                                                                                                                                                                                                    Write(Model.AddUrl);

#line default
#line hidden
            // The add link and the bulk-load link have neither sendForm nor sendFormAYS, so
            // clicking them is a plain GET navigation and nothing in the form is posted.
            WriteLiteral("</a>\r\n            <a");
            // Four parts produce ModulesPath + "BulkLoadNotFoundUrls?pn=" + pn + "&urltype=404".
            // Unlike the add link, no language is passed.
            BeginWriteAttribute("href", " href=\"", 598, "\"", 689, 4);
            WriteAttributeValue("", 605, ((Braverio.SeoManager.modules.BraverioSeoUrl.BasePage.BaseViewModel)Model).ModulesPath, 605, 20, false);
#line 29 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
WriteAttributeValue("", 625, "BulkLoadNotFoundUrls?pn=", 625, 24, true);

#line default
#line hidden
            WriteAttributeValue("", 649, Context.Request.Query["pn"], 649, 28, false);

#line default
#line hidden
            WriteAttributeValue("", 677, "&urltype=404", 677, 12, true);
            EndWriteAttribute();
            WriteLiteral(" id=\"bulkLoadUrlsButton\" class=\"button\"");
            BeginWriteAttribute("title", " title=\"", 729, "\"", 760, 1);
#line 29 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
WriteAttributeValue("", 737, Model.BulkLoadUrlsText, 737, 23, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 29 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                                                                                                                                                                                Write(Model.BulkLoadUrlsText);

#line default
#line hidden
            WriteLiteral("</a>\r\n            <p>");
#line 30 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
          Write(Model.HeadingDelete);

#line default
#line hidden
            WriteLiteral("</p>\r\n");
#line 31 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
             // Each delete button is rendered only when its visibility flag is true. All three
             // carry the sendFormAYS class, so a click asks retAYS first and then posts the whole
             // form to the button's href.
             if (Model.btnDeleteAllVisible)
            { 

#line default
#line hidden
            WriteLiteral("                <a");
            BeginWriteAttribute("href", " href=\"", 897, "\"", 955, 2);
            WriteAttributeValue("", 904, ((Braverio.SeoManager.modules.BraverioSeoUrl.BasePage.BaseViewModel)Model).ModulesPath, 904, 20, false);
#line 32 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
WriteAttributeValue("", 924, "NotFoundUrls/btnDeleteAll_Click", 924, 31, true);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(" id=\"btnDeleteAll\" class=\"button r sendFormAYS\">");
#line 32 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                                                                                                                       Write(Model.btnDeleteAllText);

#line default
#line hidden
            WriteLiteral("</a>\r\n");
#line 33 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
            }

#line default
#line hidden
#line 34 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
             // Same pattern as the delete-all button, but it posts to the
             // btnDeleteAllLanguage_Click action. The dropdown's current SelectedLanguage value is
             // posted with it.
             if (Model.btnDeleteAllLanguageVisible)
            { 

#line default
#line hidden
            WriteLiteral("                <a");
            BeginWriteAttribute("href", " href=\"", 1134, "\"", 1200, 2);
            WriteAttributeValue("", 1141, ((Braverio.SeoManager.modules.BraverioSeoUrl.BasePage.BaseViewModel)Model).ModulesPath, 1141, 20, false);
#line 35 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
WriteAttributeValue("", 1161, "NotFoundUrls/btnDeleteAllLanguage_Click", 1161, 39, true);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(" id=\"btnDeleteAllLanguage\" class=\"button r sendFormAYS\">");
#line 35 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                                                                                                                                       Write(Model.btnDeleteAllLanguageText);

#line default
#line hidden
            WriteLiteral("</a>\r\n");
#line 36 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
            }

#line default
#line hidden
#line 37 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
             // Posting the form to btnDeleteChecked_Click sends one field per ticked row checkbox
             // (named cb plus ObjectId). Unticked checkboxes are not submitted at all.
             if (Model.btnDeleteCheckedVisible)
            { 

#line default
#line hidden
            WriteLiteral("                <a");
            BeginWriteAttribute("href", " href=\"", 1391, "\"", 1453, 2);
            WriteAttributeValue("", 1398, ((Braverio.SeoManager.modules.BraverioSeoUrl.BasePage.BaseViewModel)Model).ModulesPath, 1398, 20, false);
#line 38 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
WriteAttributeValue("", 1418, "NotFoundUrls/btnDeleteChecked_Click", 1418, 35, true);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(" id=\"btnDeleteChecked\" class=\"button r sendFormAYS\">");
#line 38 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                                                                                                                          Write(Model.DeleteAllSelected);

#line default
#line hidden
            WriteLiteral("</a>\r\n");
#line 39 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
            }

#line default
#line hidden
            // The filter block groups the language dropdown, the filter text box and the filter
            // and download links.
            WriteLiteral(@"
            <div class=""filter"">
                <p>");
#line 41 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
              Write(Model.HeadingFilter);

#line default
#line hidden
            WriteLiteral("</p>\r\n                ");
#line 42 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
           // The SelectList uses each Languages item's Culture as the option value and Name as the
           // text, and preselects SelectedLanguage. On change, the script sets form.action to
           // ModulesPath + "NotFoundUrls/ddLanguages_SelectedIndexChanged2" plus the current query
           // string and then posts the form, so pn and other parameters survive. JavaScriptEncoder
           // escapes quote characters, so query text cannot end the single-quoted action string.
           // The helper then HTML-encodes the whole onchange attribute.
           Write(Html.DropDownListFor(model => model.SelectedLanguage, new SelectList(Model.Languages, "Culture", "Name", Model.SelectedLanguage), new { onchange = "form.action='" + ((Braverio.SeoManager.modules.BraverioSeoUrl.BasePage.BaseViewModel)Model).ModulesPath + "NotFoundUrls/ddLanguages_SelectedIndexChanged2" + System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(Context.Request.QueryString.ToString()) + "';form.submit();" }));

#line default
#line hidden
            WriteLiteral("\r\n                <input type=\"text\" id=\"txtFilter\"");
            BeginWriteAttribute("title", " title=\"", 2030, "\"", 2061, 1);
#line 43 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
WriteAttributeValue("", 2038, Model.txtFilterToolTip, 2038, 23, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(" name=\"txtFilter\"");
            // Refills the box from Model.txtFilter, so the filter text persists across every post
            // of the form.
            BeginWriteAttribute("value", " value=\"", 2079, "\"", 2103, 1);
#line 43 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
WriteAttributeValue("", 2087, Model.txtFilter, 2087, 16, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(" class=\"long\" /><br />\r\n                <a");
            // The sendForm class makes a click post the form, including txtFilter, to
            // btnFilter_OnClick. Pressing Enter anywhere in the form triggers this same link
            // through the keypress handler in the script.
            BeginWriteAttribute("href", " href=\"", 2146, "\"", 2203, 2);
            WriteAttributeValue("", 2153, ((Braverio.SeoManager.modules.BraverioSeoUrl.BasePage.BaseViewModel)Model).ModulesPath, 2153, 20, false);
            WriteAttributeValue("", 2173, "NotFoundUrls/btnFilter_OnClick", 2173, 30, true);
            EndWriteAttribute();
            WriteLiteral(" id=\"btnFilter\"");
            BeginWriteAttribute("title", " title=\"", 2219, "\"", 2250, 1);
#line 44 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
WriteAttributeValue("", 2227, Model.ButtonFilterText, 2227, 23, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(" class=\"button bl sendForm\">");
#line 44 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                                                                                                                                                             Write(Model.ButtonFilterText);

#line default
#line hidden
            WriteLiteral("</a>\r\n                <a");
            // This link has no sendForm class, so it is a plain GET. The current filter text box
            // value is not posted with it.
            BeginWriteAttribute("href", " href=\"", 2326, "\"", 2385, 2);
            WriteAttributeValue("", 2333, ((Braverio.SeoManager.modules.BraverioSeoUrl.BasePage.BaseViewModel)Model).ModulesPath, 2333, 20, false);
            WriteAttributeValue("", 2353, "NotFoundUrls/btnDownload_OnClick", 2353, 32, true);
            EndWriteAttribute();
            WriteLiteral(" id=\"btnDownload\"");
            BeginWriteAttribute("title", " title=\"", 2403, "\"", 2435, 1);
#line 45 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
WriteAttributeValue("", 2411, Model.DownloadURLsTitle, 2411, 24, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(" class=\"button\">");
#line 45 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                                                                                                                                                       Write(Model.DownloadURLs);

#line default
#line hidden
            // hidObjectId starts empty and is filled only by btnRemoveClick just before it posts.
            // It tells the remove action which row to delete.
            WriteLiteral("</a>\r\n            </div>\r\n            <input type=\"hidden\" name=\"hidObjectId\" id=\"hidObjectId\" />\r\n            <table class=\"seoTabList editable\" cellspacing=\"0\" cellpadding=\"0\">\r\n                <tr>\r\n                    <th class=\"n1\">");
#line 50 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                             Write(Model.Headline);

#line default
#line hidden
            WriteLiteral("</th>\r\n                    <th class=\"n2\">");
#line 51 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                             Write(Model.Metadata);

#line default
#line hidden
            WriteLiteral("</th>\r\n                    <th class=\"n3\">");
#line 52 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                             Write(Model.HeadingLanguage);

#line default
#line hidden
            WriteLiteral("</th>\r\n                    <th class=\"n4\">");
#line 53 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                             Write(Model.Edit);

#line default
#line hidden
            WriteLiteral("</th>\r\n                    <th class=\"n5\">");
#line 54 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                             Write(Model.Delete);

#line default
#line hidden
            WriteLiteral("</th>\r\n                    <th class=\"n6\">");
#line 55 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                             Write(Model.Select);

#line default
#line hidden
            // The header checkbox's change handler copies its checked state to every td.cB
            // checkbox and swaps its own title between CheckAll and UnCheckAll.
            WriteLiteral(" <input type=\"checkbox\" class=\"allCB\" name=\"allCB\"");
            BeginWriteAttribute("title", " title=\"", 3057, "\"", 3080, 1);
#line 55 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
WriteAttributeValue("", 3065, ((Braverio.SeoManager.modules.BraverioSeoUrl.BasePage.BaseViewModel)Model).CheckAll, 3065, 15, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(@"  /></th>
                </tr> 
");
#line 57 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                 // One table row per entry. An empty sequence leaves only the header row, and a
                 // null NotFoundUrls makes foreach throw a NullReferenceException.
                 foreach (var url in Model.NotFoundUrls)
                {

#line default
#line hidden
            WriteLiteral("                    <tr>\r\n                        <td class=\"n1\"><a");
            BeginWriteAttribute("href", " href=\"", 3243, "\"", 3265, 1);
#line 59 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
// The same RequestUrl serves as both the link target and its visible text, and it opens in a new
// tab. Both uses are HTML-encoded.
WriteAttributeValue("", 3250, url.RequestUrl, 3250, 15, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(" target=\"_blank\">");
#line 59 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                                                                                                                                             Write(url.RequestUrl);

#line default
#line hidden
            WriteLiteral("</a></td>\r\n                        <td class=\"n2\">\r\n");
#line 61 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                             // The null test must come first because Count() would throw on null.
                             // Count() enumerates the sequence, and when it is empty the metadata
                             // cell stays blank.
                             if (url.UrlDataExtensions != null && url.UrlDataExtensions.Count() > 0)
                            {

#line default
#line hidden
            WriteLiteral(@"                                <table class=""metadata"">
                                    <tbody>
                                        <tr><th>");
#line 64 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                                           Write(Model.Name);

#line default
#line hidden
            WriteLiteral("</th><th>");
#line 64 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                                                         Write(Model.Value);

#line default
#line hidden
            WriteLiteral("</th></tr>\r\n");
#line 65 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                                         // Writes one name/value row per extension, under the
                                         // column headings taken from Model.Name and Model.Value.
                                         foreach (var ext in url.UrlDataExtensions)
                                        {

#line default
#line hidden
            WriteLiteral("                                            <tr><td>");
#line 67 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                                               Write(ext.Name);

#line default
#line hidden
            WriteLiteral("</td><td>");
#line 67 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                                                          Write(ext.Value);

#line default
#line hidden
            WriteLiteral("</td></tr>\r\n");
#line 68 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                                        }

#line default
#line hidden
            WriteLiteral("                                    </tbody>\r\n                                </table>\r\n");
#line 71 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                            }

#line default
#line hidden
            WriteLiteral("                        </td>\r\n                        <td class=\"n3\">");
#line 73 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                                  // The language column shows whatever
                                  // LanguageTranslations.GetLang returns for the row's
                                  // url.Language, not the raw value.
                                  Write(((Braverio.SeoManager.modules.BraverioSeoUrl.BasePage.BaseViewModel)Model).LanguageTranslations.GetLang(url.Language));

#line default
#line hidden
            WriteLiteral("</td>\r\n                        <td><a");
            // Five parts build the edit URL. With ObjectId 42 and Language "sv" the href ends in
            // "EditMetaData?urlid=42&urltype=404&lang=sv".
            BeginWriteAttribute("href", " href=\"", 4175, "\"", 4265, 5);
            WriteAttributeValue("", 4182, ((Braverio.SeoManager.modules.BraverioSeoUrl.BasePage.BaseViewModel)Model).ModulesPath, 4182, 20, false);
#line 74 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
WriteAttributeValue("", 4202, "EditMetaData?urlid=", 4202, 19, true);

#line default
#line hidden
#line 74 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
WriteAttributeValue("", 4221, url.ObjectId, 4221, 13, false);

#line default
#line hidden
            WriteAttributeValue("", 4234, "&urltype=404&lang=", 4234, 18, true);
#line 74 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
WriteAttributeValue("", 4252, url.Language, 4252, 13, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(" class=\"editNotFound\"");
            BeginWriteAttribute("title", " title=\"", 4287, "\"", 4306, 1);
#line 74 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
WriteAttributeValue("", 4295, Model.Edit, 4295, 11, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral("><img");
            // The icon path is also resolved under ModulesPath, so the image follows the same base
            // path as the action links.
            BeginWriteAttribute("src", " src=\"", 4312, "\"", 4370, 2);
            WriteAttributeValue("", 4318, ((Braverio.SeoManager.modules.BraverioSeoUrl.BasePage.BaseViewModel)Model).ModulesPath, 4318, 20, false);
            WriteAttributeValue("", 4338, "modules/BraverioSeoUrl/img/edit.png", 4338, 32, true);
            EndWriteAttribute();
            // The row's delete control is a submit input. Its onclick returns btnRemoveClick's
            // result, which is always false, so the browser's own submit never happens and only
            // the script posts the form.
            WriteLiteral(" alt=\"Edit\"/></a></td>\r\n                        <td class=\"custDelete\">\r\n                            <span class=\"epi-cmsButton\"><input \r\n                                class=\"epi-cmsButton-tools epi-cmsButton-Delete btnRemove\" \r\n                                type=\"submit\" value=\" \"");
            BeginWriteAttribute("title", " title=\"", 4657, "\"", 4685, 1);
#line 77 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
WriteAttributeValue("", 4665, Model.HeadingDelete, 4665, 20, false);

#line default
#line hidden
            EndWriteAttribute();
            // The parts join into onclick="return btnRemoveClick(42);" for ObjectId 42; the second
            // part carries a single-space prefix. The id is written bare inside the parentheses,
            // so the call receives the intended value only when ObjectId renders as a JavaScript
            // number.
            BeginWriteAttribute("onclick", " \r\n                                onclick=\"", 4686, "\"", 4767, 4);
            WriteAttributeValue("", 4730, "return", 4730, 6, true);
            WriteAttributeValue(" ", 4736, "btnRemoveClick(", 4737, 16, true);
#line 79 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
WriteAttributeValue("", 4752, url.ObjectId, 4752, 13, false);

#line default
#line hidden
            WriteAttributeValue("", 4765, ");", 4765, 2, true);
            EndWriteAttribute();
            WriteLiteral(" /></span>\r\n                        </td>\r\n                        <td class=\"cB\"><input type=\"checkbox\"");
            // The name is "cb" followed by ObjectId, so a ticked row 42 is posted as a field named
            // cb42.
            BeginWriteAttribute("name", " name=\"", 4872, "\"", 4896, 2);
            WriteAttributeValue("", 4879, "cb", 4879, 2, true);
#line 81 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
WriteAttributeValue("", 4881, url.ObjectId, 4881, 15, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(" /></td>\r\n                    </tr>\r\n");
#line 83 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                }

#line default
#line hidden
            // The pager div is always written, but it stays empty unless rptPagingVisible is true.
            WriteLiteral("            </table>\r\n            <div id=\"pager\">\r\n");
#line 85 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                 // Each page number i becomes a link to NotFoundUrls?pg=i. The script intercepts
                 // these clicks and posts the form to that href, so the filter and language go
                 // along.
                 if (Model.rptPagingVisible)
                {
                    foreach (int i in Model.rptPagingDataSource)
                    {

#line default
#line hidden
            WriteLiteral("                        <a");
            BeginWriteAttribute("href", " href=\"", 5168, "\"", 5213, 3);
            WriteAttributeValue("", 5175, ((Braverio.SeoManager.modules.BraverioSeoUrl.BasePage.BaseViewModel)Model).ModulesPath, 5175, 20, false);
            WriteAttributeValue("", 5195, "NotFoundUrls?pg=", 5195, 16, true);
#line 88 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
WriteAttributeValue("", 5211, i, 5211, 2, false);

#line default
#line hidden
            EndWriteAttribute();
            BeginWriteAttribute("class", " class=\"", 5214, "\"", 5261, 1);
#line 88 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
// Marks the current page. With SelectedPage 3, page 3 gets class="sel" and the others get
// class="", because an empty string still writes the attribute.
WriteAttributeValue("", 5222, (i==Model.SelectedPage)?"sel":"", 5222, 39, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 88 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                                                                       Write(i);

#line default
#line hidden
            WriteLiteral("</a>\r\n");
#line 89 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                    }
                }

#line default
#line hidden
            // The status line below the pager shows Model.HitsText as encoded text.
            WriteLiteral("            </div>\r\n            <div class=\"pgStatus\">\r\n                ");
#line 92 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
           Write(Model.HitsText);

#line default
#line hidden
            // Every handler below cancels the link's own navigation by returning false. The form
            // is posted only through the script. The Enter handler skips textareas and otherwise
            // clicks #btnFilter, which then runs the .sendForm handler.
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
#line 101 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                                    // Write HTML-encodes these titles, so a double quote in them
                                    // arrives as &quot; and cannot close the surrounding
                                    // JavaScript string.
                                    Write(((Braverio.SeoManager.modules.BraverioSeoUrl.BasePage.BaseViewModel)Model).UnCheckAll);

#line default
#line hidden
            WriteLiteral(@""");
            }
            else {
                $(this).prop('title', """);
#line 104 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                                    Write(((Braverio.SeoManager.modules.BraverioSeoUrl.BasePage.BaseViewModel)Model).CheckAll);

#line default
#line hidden
            WriteLiteral(@""");
            }
        });
        $('.sendForm').on('click', function (e) {
            document.forms[""notFoundUrlsForm""].action = this.href;
            document.forms[""notFoundUrlsForm""].submit();
            return false;
        });
        $('#pager a').on('click', function (e) {
            document.forms[""notFoundUrlsForm""].action = this.href;
            document.forms[""notFoundUrlsForm""].submit();
            return false;
        });
        $('.sendFormAYS').on('click', function (e) {
            var rays = retAYS();
            if (rays) {
                document.forms[""notFoundUrlsForm""].action = this.href;
                document.forms[""notFoundUrlsForm""].submit();
            }
            return false;
        });
        var $form = $(document.forms[""notFoundUrlsForm""]);
        $form.keypress(function(e) {
            if (e.which == 13 && e.target.type != 'textarea') {
                $(""#btnFilter"").click();
                return false;
            }
        });
    });
    function retAYS() {
        ");
#line 133 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
   // Html.Raw writes AreYouSure unencoded as the whole body of retAYS, so the model text must be
   // JavaScript that returns a truthy value to continue. If it returns nothing, the result is
   // undefined, which is falsy, and no delete is submitted.
   Write(Html.Raw(Model.AreYouSure));

#line default
#line hidden
            WriteLiteral(@"
    }
    function btnRemoveClick(objectId) {
        var rays = retAYS();
        if (rays) {
            document.forms[""notFoundUrlsForm""].action = """);
#line 137 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                                                  // The action URL is written into a double-quoted
                                                  // JavaScript string: ModulesPath, then the fixed
                                                  // action name, then the encoded query string.
                                                  Write(((Braverio.SeoManager.modules.BraverioSeoUrl.BasePage.BaseViewModel)Model).ModulesPath);

#line default
#line hidden
            WriteLiteral("NotFoundUrls/btnRemoveClick");
#line 137 "/Braverio.Seo.Manager.Package/Views/NotFoundUrls/Index.cshtml"
                                                                                                              // A non-empty QueryString includes its leading "?",
                                                                                                              // so the remove post keeps parameters such as pn. An
                                                                                                              // empty one adds nothing.
                                                                                                              Write(System.Text.Encodings.Web.JavaScriptEncoder.Default.Encode(Context.Request.QueryString.ToString()));

#line default
#line hidden
            // The row id has to be stored in hidObjectId before submit() so it is posted with the
            // form. The method is set to post explicitly on the form before submitting.
            WriteLiteral(@""";
            $('#hidObjectId').val(objectId);
            document.forms[""notFoundUrlsForm""].method = ""post"";
            document.forms[""notFoundUrlsForm""].submit();
        }
        return false;
    }
</script>");
        }
        #pragma warning restore 1998
        /// <summary>
        /// These properties are marked for injection, so the view engine assigns them before
        /// ExecuteAsync runs. Html is the one this view uses, for the dropdown and for Raw output.
        /// </summary>
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; }
        [Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IHtmlHelper<Braverio.SeoManager.modules.BraverioSeoUrl.NotFoundUrlsViewModel> Html { get; private set; }
    }
}
#pragma warning restore 1591
