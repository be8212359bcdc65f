/*
 * Renders an admin page from a GoneUrlsViewModel. The page has bulk delete buttons, language and
 * text filter controls, a table of gone URLs with their metadata, per-row edit, redirect and
 * delete actions, a pager, and a jQuery script. Everything sits inside one form named
 * goneUrlsForm. Most links do not navigate on their own: the script posts the whole form to the
 * link's href, so the filter text, selected language, ticked checkboxes and hidden object id reach
 * every handler. Each handler URL is Model.ModulesPath followed by a "GoneUrls/..." action name.
 */
#pragma warning disable 1591

namespace AspNetCore
{
    using System;
    using System.Linq;
    using System.Text.Encodings.Web;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Braverio.SeoManager.modules.BraverioSeoUrl;
    using Braverio.SeoManager.modules.BraverioSeoUrl.BasePage;
    using Braverio.SeoManager.Logic.Presentation;
    using Braverio.SeoManager.Logic.Data;
    using EPiServer.Shell.Navigation;
    using Microsoft.AspNetCore.Mvc.Razor;

    public class Braverio_Seo_Manager_Package_Views_Views_LicenseAndSettings_Index___Copy : RazorPage<GoneUrlsViewModel>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Writes the page top to bottom into the view output in a single pass. Write HTML-encodes
        /// model values, while WriteLiteral emits the markup text unchanged. The method contains no
        /// await, so it finishes synchronously.
        /// </summary>
        public override async Task ExecuteAsync()
        {
            // The content is wrapped in the shared "_Layout" view, so only the inner markup is
            // produced here.
            Layout = "_Layout";
            WriteLiteral(@"
<div id=""content"">
    <form method=""post"" name=""goneUrlsForm"">
        <section id=""urlmanagement"">
            <p>");
            Write(Model.HeadingDeleteBig);
            WriteLiteral("</p>\r\n");
            // Each bulk action button is emitted only when its visibility flag is true. Hiding a
            // flag removes the element from the page entirely rather than just disabling it.
            if (Model.btnDeleteAllVisible)
            {
                WriteLiteral("                <a");
                // Starts an href attribute built from two parts: the module path and the handler
                // name. For example, a ModulesPath of "/seo/" gives
                // "/seo/GoneUrls/btnDeleteAll_Click".
                BeginWriteAttribute("href", " href=\"", 453, "\"", 507, 2);
                WriteAttributeValue("", 460, Model.ModulesPath, 460, 20, false);
                WriteAttributeValue("", 480, "GoneUrls/btnDeleteAll_Click", 480, 27, true);
                EndWriteAttribute();
                // The sendFormAYS class makes the script ask for confirmation before posting the
                // form to this link's href.
                WriteLiteral(" id=\"btnDeleteAll\" class=\"button r sendFormAYS\">");
                Write(Model.btnDeleteAllText);
                WriteLiteral("</a>\r\n");
            }
            if (Model.btnDeleteAllLanguageVisible)
            {
                WriteLiteral("                <a");
                BeginWriteAttribute("href", " href=\"", 686, "\"", 748, 2);
                WriteAttributeValue("", 693, Model.ModulesPath, 693, 20, false);
                WriteAttributeValue("", 713, "GoneUrls/btnDeleteAllLanguage_Click", 713, 35, true);
                EndWriteAttribute();
                WriteLiteral(" id=\"btnDeleteAllLanguage\" class=\"button r sendFormAYS\">");
                Write(Model.btnDeleteAllLanguageText);
                WriteLiteral("</a>\r\n");
            }
            if (Model.btnDeleteCheckedVisible)
            {
                WriteLiteral("                <a");
                BeginWriteAttribute("href", " href=\"", 939, "\"", 997, 2);
                WriteAttributeValue("", 946, Model.ModulesPath, 946, 20, false);
                WriteAttributeValue("", 966, "GoneUrls/btnDeleteChecked_Click", 966, 31, true);
                EndWriteAttribute();
                WriteLiteral(" id=\"btnDeleteChecked\" class=\"button r sendFormAYS\">");
                Write(Model.DeleteAllSelected);
                WriteLiteral("</a>\r\n");
            }
            WriteLiteral("\r\n            <div class=\"filter\">\r\n                <p>");
            Write(Model.HeadingFilter);
            WriteLiteral("</p>\r\n                ");
            // The SelectList uses each language's Culture as the option value and its Name as the
            // text, with SelectedLanguage preselected. On change, the form action becomes the
            // language handler plus the current query string, JavaScript-encoded for the quoted
            // string. A query of "?pg=2" therefore ends the action in
            // "SelectedIndexChanged2?pg=2"; with no query, nothing is appended.
            Write(Html.DropDownListFor(model => model.SelectedLanguage, new SelectList(Model.Languages, "Culture", "Name", Model.SelectedLanguage), new { onchange = "form.action='" + Model.ModulesPath + "GoneUrls/ddLanguages_SelectedIndexChanged2" + JavaScriptEncoder.Default.Encode(Context.Request.QueryString.ToString()) + "';form.submit();" }));
            WriteLiteral("\r\n                <input type=\"text\" id=\"txtFilter\"");
            BeginWriteAttribute("title", " title=\"", 1570, "\"", 1601, 1);
            WriteAttributeValue("", 1578, Model.txtFilterToolTip, 1578, 23, false);
            EndWriteAttribute();
            WriteLiteral(" name=\"txtFilter\"");
            // Writes the current filter text back into the box, so it survives each postback.
            BeginWriteAttribute("value", " value=\"", 1619, "\"", 1643, 1);
            WriteAttributeValue("", 1627, Model.txtFilter, 1627, 16, false);
            EndWriteAttribute();
            WriteLiteral(" class=\"long\" /><br />\r\n                <a");
            // The filter link carries the sendForm class, so the script posts the form to this
            // link's href instead of following it. Pressing Enter in the form also triggers this
            // link.
            BeginWriteAttribute("href", " href=\"", 1686, "\"", 1739, 2);
            WriteAttributeValue("", 1693, Model.ModulesPath, 1693, 20, false);
            WriteAttributeValue("", 1713, "GoneUrls/btnFilter_OnClick", 1713, 26, true);
            EndWriteAttribute();
            WriteLiteral(" id=\"btnFilter\"");
            BeginWriteAttribute("title", " title=\"", 1755, "\"", 1786, 1);
            WriteAttributeValue("", 1763, Model.ButtonFilterText, 1763, 23, false);
            EndWriteAttribute();
            WriteLiteral(" class=\"button bl sendForm\">");
            Write(Model.ButtonFilterText);
            WriteLiteral("</a>\r\n                <a");
            // The download link has only the "button" class, so it is not intercepted by the
            // script and opens its href as an ordinary navigation.
            BeginWriteAttribute("href", " href=\"", 1862, "\"", 1917, 2);
            WriteAttributeValue("", 1869, Model.ModulesPath, 1869, 20, false);
            WriteAttributeValue("", 1889, "GoneUrls/btnDownload_OnClick", 1889, 28, true);
            EndWriteAttribute();
            WriteLiteral(" id=\"btnDownload\"");
            BeginWriteAttribute("title", " title=\"", 1935, "\"", 1967, 1);
            WriteAttributeValue("", 1943, Model.DownloadURLsTitle, 1943, 24, false);
            EndWriteAttribute();
            WriteLiteral(" class=\"button\">");
            Write(Model.DownloadURLs);
            // hidObjectId starts empty. btnRemoveClick fills it with the row's object id just
            // before submitting.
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
            WriteLiteral(" <input type=\"checkbox\" class=\"allCB\" name=\"allCB\"");
            BeginWriteAttribute("title", " title=\"", 2656, "\"", 2679, 1);
            WriteAttributeValue("", 2664, Model.CheckAll, 2664, 15, false);
            EndWriteAttribute();
            WriteLiteral("  /></th>\r\n                </tr> \r\n");
            // One table row per entry in Model.GoneUrls. The collection must not be null, or the
            // foreach throws.
            foreach (UrlData url in Model.GoneUrls)
            {
                WriteLiteral("                    <tr>\r\n                        <td class=\"g1\"><div class=\"url\"><a");
                BeginWriteAttribute("href", " href=\"", 2855, "\"", 2877, 1);
                WriteAttributeValue("", 2862, url.RequestUrl, 2862, 15, false);
                EndWriteAttribute();
                WriteLiteral(" target=\"_blank\">");
                Write(url.RequestUrl);
                WriteLiteral("</a></div></td>\r\n                        <td class=\"g2\">\r\n");
                // The null check comes before Count(), so a missing extension list does not throw.
                // When the list is null or empty, the metadata cell is left blank.
                if (url.UrlDataExtensions != null && url.UrlDataExtensions.Count() > 0)
                {
                    WriteLiteral("                                <table class=\"metadata\">\r\n                                    <tbody>\r\n                                        <tr><th>");
                    Write(Model.NameText);
                    WriteLiteral("</th><th>");
                    Write(Model.ValueText);
                    WriteLiteral("</th></tr>\r\n");
                    foreach (UrlDataExtension ext in url.UrlDataExtensions)
                    {
                        WriteLiteral("                                            <tr><td>");
                        Write(ext.Name);
                        WriteLiteral("</td><td>");
                        Write(ext.Value);
                        WriteLiteral("</td></tr>\r\n");
                    }
                    WriteLiteral("                                    </tbody>\r\n                                </table>\r\n");
                }
                WriteLiteral("                        </td>\r\n                        <td class=\"g3\">");
                // The language column shows the translated name that LanguageTranslations.GetLang
                // returns for the row's language code.
                Write(Model.LanguageTranslations.GetLang(url.Language));
                WriteLiteral("</td>\r\n                        <td><a");
                // Builds the edit link from five parts: path, literal, object id, literal,
                // language. An ObjectId of 42 with language "en" yields
                // "EditMetaData?urlid=42&urltype=410&lang=en" after the module path.
                BeginWriteAttribute("href", " href=\"", 3801, "\"", 3891, 5);
                WriteAttributeValue("", 3808, Model.ModulesPath, 3808, 20, false);
                WriteAttributeValue("", 3828, "EditMetaData?urlid=", 3828, 19, true);
                WriteAttributeValue("", 3847, url.ObjectId, 3847, 13, false);
                WriteAttributeValue("", 3860, "&urltype=410&lang=", 3860, 18, true);
                WriteAttributeValue("", 3878, url.Language, 3878, 13, false);
                EndWriteAttribute();
                WriteLiteral(" class=\"editNotFound\"");
                BeginWriteAttribute("title", " title=\"", 3913, "\"", 3942, 1);
                WriteAttributeValue("", 3921, Model.EditButtonText, 3921, 21, false);
                EndWriteAttribute();
                WriteLiteral("><img");
                BeginWriteAttribute("src", " src=\"", 3948, "\"", 4006, 2);
                WriteAttributeValue("", 3954, Model.ModulesPath, 3954, 20, false);
                WriteAttributeValue("", 3974, "modules/BraverioSeoUrl/img/edit.png", 3974, 32, true);
                EndWriteAttribute();
                WriteLiteral(" alt=\"Edit\"/></a></td>\r\n                        <td>");
                // Fills the redirect column with the link AdminManager.GetRelativeEditPopupLink
                // returns for this URL, passing HeadingEdit and true.
                Write(AdminManager.GetRelativeEditPopupLink(url, Model.HeadingEdit, true));
                WriteLiteral("</td>\r\n                        <td class=\"custDelete\">\r\n                            <span class=\"epi-cmsButton\"><input \r\n                                class=\"epi-cmsButton-tools epi-cmsButton-Delete btnRemove\" \r\n                                type=\"submit\" value=\" \"");
                BeginWriteAttribute("title", " title=\"", 4396, "\"", 4424, 1);
                WriteAttributeValue("", 4404, Model.HeadingDelete, 4404, 20, false);
                EndWriteAttribute();
                // Builds onclick from four parts. The space prefix on the second part separates
                // "return" from the call, so ObjectId 42 gives "return btnRemoveClick(42);".
                // Because the input is a submit button, the returned false stops the browser's own
                // submit; btnRemoveClick submits the form itself once the user confirms.
                BeginWriteAttribute("onclick", " \r\n                                onclick=\"", 4425, "\"", 4506, 4);
                WriteAttributeValue("", 4469, "return", 4469, 6, true);
                WriteAttributeValue(" ", 4475, "btnRemoveClick(", 4476, 16, true);
                WriteAttributeValue("", 4491, url.ObjectId, 4491, 13, false);
                WriteAttributeValue("", 4504, ");", 4504, 2, true);
                EndWriteAttribute();
                WriteLiteral(" /></span>\r\n                        </td>\r\n                        <td class=\"cB\"><input type=\"checkbox\"");
                // The checkbox name is "cb" followed by the object id, e.g. "cb42". Browsers post
                // only ticked boxes, so the form carries exactly the selected rows.
                BeginWriteAttribute("name", " name=\"", 4611, "\"", 4635, 2);
                WriteAttributeValue("", 4618, "cb", 4618, 2, true);
                WriteAttributeValue("", 4620, url.ObjectId, 4620, 15, false);
                EndWriteAttribute();
                WriteLiteral(" /></td>\r\n                    </tr>\r\n");
            }
            WriteLiteral("            </table>\r\n            <div id=\"pager\">\r\n");
            // Page links appear only when rptPagingVisible is true. rptPagingDataSource supplies
            // the page numbers in display order.
            if (Model.rptPagingVisible)
            {
                foreach (int i in Model.rptPagingDataSource)
                {
                    WriteLiteral("                        <a");
                    BeginWriteAttribute("href", " href=\"", 4907, "\"", 4948, 3);
                    WriteAttributeValue("", 4914, Model.ModulesPath, 4914, 20, false);
                    WriteAttributeValue("", 4934, "GoneUrls?pg=", 4934, 12, true);
                    // Produces hrefs such as "GoneUrls?pg=2" after the module path. The script
                    // posts the form to that address rather than doing a plain GET.
                    WriteAttributeValue("", 4946, i, 4946, 2, false);
                    EndWriteAttribute();
                    BeginWriteAttribute("class", " class=\"", 4949, "\"", 4996, 1);
                    // Only the link whose number equals SelectedPage gets class "sel". With
                    // SelectedPage 3, the link for page 3 is marked and every other link gets an
                    // empty class.
                    WriteAttributeValue("", 4957, i == Model.SelectedPage ? "sel" : "", 4957, 39, false);
                    EndWriteAttribute();
                    WriteLiteral(">");
                    Write(i);
                    WriteLiteral("</a>\r\n");
                }
            }
            WriteLiteral("            </div>\r\n            <div class=\"pgStatus\">\r\n                ");
            Write(Model.HitsText);
            // The script's header checkbox copies its checked state to every row checkbox under
            // td.cB. It then swaps its own tooltip between the UnCheckAll and CheckAll texts.
            WriteLiteral("\r\n            </div>\r\n        </section>\r\n    </form>\r\n</div>\r\n<script type=\"text/javascript\">\r\n    $(document).ready(function () {\r\n        $(\'.allCB\').change(function () {\r\n            $(\"td.cB input\").prop(\'checked\', $(this).prop(\"checked\"));\r\n            if ($(this).prop(\"checked\")) {\r\n                $(this).prop(\'title\', \"");
            Write(Model.UnCheckAll);
            WriteLiteral("\");\r\n            }\r\n            else {\r\n                $(this).prop(\'title\', \"");
            Write(Model.CheckAll);
            // sendForm links and pager links both submit goneUrlsForm to their own href and return
            // false to cancel navigation. sendFormAYS links submit only when retAYS returns a
            // truthy value. An Enter keypress outside a textarea clicks btnFilter, so Enter always
            // applies the filter.
            WriteLiteral("\");\r\n            }\r\n        });\r\n        $(\'.sendForm\').on(\'click\', function (e) {\r\n            document.forms[\"goneUrlsForm\"].action = this.href;\r\n            document.forms[\"goneUrlsForm\"].submit();\r\n            return false;\r\n        });\r\n        $(\'#pager a\').on(\'click\', function (e) {\r\n            document.forms[\"goneUrlsForm\"].action = this.href;\r\n            document.forms[\"goneUrlsForm\"].submit();\r\n            return false;\r\n        });\r\n        $(\'.sendFormAYS\').on(\'click\', function (e) {\r\n            var rays = retAYS();\r\n            if (rays) {\r\n                document.forms[\"goneUrlsForm\"].action = this.href;\r\n                document.forms[\"goneUrlsForm\"].submit();\r\n            }\r\n            return false;\r\n        });\r\n        var $form = $(document.forms[\"goneUrlsForm\"]);\r\n        $form.keypress(function(e) {\r\n            if (e.which == 13 && e.target.type != \'textarea\') {\r\n                $(\"#btnFilter\").click();\r\n                return false;\r\n            }\r\n        });\r\n    });\r\n    function retAYS() {\r\n        ");
            // AreYouSure is inserted without encoding as the whole body of retAYS. It must
            // therefore be script that returns a truthy value to continue, or nothing is
            // submitted.
            Write(Html.Raw(Model.AreYouSure));
            WriteLiteral(@"
    }
    function btnRemoveClick(objectId) {
        var rays = retAYS();
        if (rays) {
            document.forms[""goneUrlsForm""].action = """);
            // The remove action is the module path plus "GoneUrls/btnRemoveClick" plus the current
            // query string. The query string is JavaScript-encoded to fit the quoted string, so
            // paging and other query values are kept.
            Write(Model.ModulesPath);
            WriteLiteral("GoneUrls/btnRemoveClick");
            Write(Html.Raw(JavaScriptEncoder.Default.Encode(Context.Request.QueryString.ToString())));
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
        #nullable restore
        /// <summary>
        /// Properties marked RazorInject are assigned by the framework when the page is activated,
        /// before ExecuteAsync runs.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        #nullable disable
        #nullable restore
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        #nullable disable
        #nullable restore
        /// <summary>
        /// This is the model-typed HTML helper. It provides DropDownListFor with its lambda over
        /// the model and provides Raw for unencoded output.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<Braverio.SeoManager.modules.BraverioSeoUrl.GoneUrlsViewModel> Html { get; private set; } = default!;
        #nullable disable
    }
}
#pragma warning restore 1591
