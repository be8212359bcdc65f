/*
 * Renders the page header: up to two message panels, a logo link to the shell module's Start
 * resource, and a menu with one link per page provider. Each menu link sets only the pn query
 * parameter, the value the list page reads and carries into its own links. The selected provider's
 * item gets a selected class. Output is written strictly in statement order from HeaderViewModel.
 */
#pragma warning disable 1591

namespace AspNetCore
{
    #line hidden
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    #line 1 "/Braverio.Seo.Manager.Package/Views/Shared/Header.cshtml"
    using EPiServer.Shell;
    
    #line default
    #line hidden
    #line 4 "/Braverio.Seo.Manager.Package/Views/Shared/Header.cshtml"
    using Braverio.SeoManager.modules.BraverioSeoUrl.UserControls;
    
    #line default
    #line hidden
    #line 5 "/Braverio.Seo.Manager.Package/Views/Shared/Header.cshtml"
    
    #line default
    #line hidden
    #line 6 "/Braverio.Seo.Manager.Package/Views/Shared/Header.cshtml"
    using Braverio.SeoManager.Logic.Common;
    
    #line default
    #line hidden
    /// <summary>
    /// Records a checksum and the source path, so the Razor hosting layer can tell whether this
    /// class matches the header view source.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"0fd5bfc6fbf3f40e2e9965b2e662ca5aafb0bd67", @"/Braverio.Seo.Manager.Package.Views/Views/Shared/Header.cshtml")]
    public class Braverio_Seo_Manager_Package_Views_Views_Shared_Header : Microsoft.AspNetCore.Mvc.Razor.RazorPage<Braverio.SeoManager.modules.BraverioSeoUrl.UserControls.HeaderViewModel>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Runs synchronously despite being async, since there is no await. Every fragment is
        /// written in sequence.
        /// </summary>
        public override async Task ExecuteAsync()
        {
            WriteLiteral("\r\n");
            WriteLiteral("\r\n<div id=\"header-container\">\r\n\t<header class=\"page-width\">\r\n");
#line 12 "/Braverio.Seo.Manager.Package/Views/Shared/Header.cshtml"
         // A null, empty or whitespace-only ErrorMessage suppresses the panel entirely. Otherwise
         // the text is HTML-encoded.
         if (!string.IsNullOrWhiteSpace(Model.ErrorMessage))
        {

#line default
#line hidden
            WriteLiteral("            <div id=\"pnlLicense\" class=\"licenseMessage\">");
#line 14 "/Braverio.Seo.Manager.Package/Views/Shared/Header.cshtml"
                                                          Write(Model.ErrorMessage);

#line default
#line hidden
            WriteLiteral("</div>\r\n");
#line 15 "/Braverio.Seo.Manager.Package/Views/Shared/Header.cshtml"
        }

#line default
#line hidden
#line 16 "/Braverio.Seo.Manager.Package/Views/Shared/Header.cshtml"
         // Checked independently of the first panel, so both messages can appear, with the error
         // panel first.
         if (!string.IsNullOrWhiteSpace(Model.SiteTreeNotGeneratedErrorMessage))
        {

#line default
#line hidden
            WriteLiteral("            <div id=\"pnlUrlsNotGenerated\" class=\"treeNotGeneratedMessage\">");
#line 18 "/Braverio.Seo.Manager.Package/Views/Shared/Header.cshtml"
                                                                       Write(Model.SiteTreeNotGeneratedErrorMessage);

#line default
#line hidden
            WriteLiteral("</div>\r\n");
#line 19 "/Braverio.Seo.Manager.Package/Views/Shared/Header.cshtml"
        }

#line default
#line hidden
            WriteLiteral("\t\t<h1 class=\"logo\">\r\n\t\t\t<a");
            BeginWriteAttribute("href", " href=\"", 599, "\"", 661, 1);
#line 21 "/Braverio.Seo.Manager.Package/Views/Shared/Header.cshtml"
// EPiServer.Shell.Paths.ToResource resolves the logo's link target as a shell resource path for
// the Start resource, and the result is HTML-encoded into href.
WriteAttributeValue("", 606, EPiServer.Shell.Paths.ToResource("Braverio.Seo.Manager.Package", "Start"), 606, 55, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(" title=\"Telsavex SEO Toolbox\">\r\n\t\t\t\t<span>Telsavex</span>\r\n\t\t\t</a>\r\n\t\t</h1>\r\n");
#line 24 "/Braverio.Seo.Manager.Package/Views/Shared/Header.cshtml"
         // A null MenuItems omits the whole menu div. A non-null empty collection still writes an
         // empty ul.
         if (Model.MenuItems != null)
        {

#line default
#line hidden
            WriteLiteral("    \t\t<div id=\"piMenu\">\r\n    \t\t\t<ul>\r\n");
#line 27 "/Braverio.Seo.Manager.Package/Views/Shared/Header.cshtml"
                 foreach (PageProviderMenuItem mI in Model.MenuItems)
                {

#line default
#line hidden
            WriteLiteral("        \t\t\t<li ");
#line 29 "/Braverio.Seo.Manager.Package/Views/Shared/Header.cshtml"
                       // Html.Raw is needed because the class text contains quotes that Write
                       // would encode. Only the two fixed strings can be written here.
                       Write(Html.Raw(mI.Selected ? "class='selected'" : ""));

#line default
#line hidden
            WriteLiteral("><a");
            // The relative href "?pn=" plus ProviderName keeps the current path but replaces the
            // whole query string. For ProviderName "abc", the link is "?pn=abc", and parameters
            // such as pg are dropped.
            BeginWriteAttribute("href", " href=\"", 947, "\"", 974, 2);
            WriteAttributeValue("", 954, "?pn=", 954, 4, true);
#line 29 "/Braverio.Seo.Manager.Package/Views/Shared/Header.cshtml"
WriteAttributeValue("", 958, mI.ProviderName, 958, 16, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 29 "/Braverio.Seo.Manager.Package/Views/Shared/Header.cshtml"
                                                                                                        Write(mI.DisplayName);

#line default
#line hidden
            WriteLiteral("</a></li>\r\n");
#line 30 "/Braverio.Seo.Manager.Package/Views/Shared/Header.cshtml"
                }

#line default
#line hidden
            WriteLiteral("    \t\t\t</ul>\r\n    \t\t</div>\r\n");
#line 33 "/Braverio.Seo.Manager.Package/Views/Shared/Header.cshtml"
        }

#line default
#line hidden
            WriteLiteral("\t</header>\r\n</div>\r\n");
        }
        #pragma warning restore 1998
        /// <summary>
        /// These are assigned by the view engine before rendering; only Html is used by this view.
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
        public IHtmlHelper<Braverio.SeoManager.modules.BraverioSeoUrl.UserControls.HeaderViewModel> Html { get; private set; }
    }
}
#pragma warning restore 1591
