#pragma warning disable 1591

namespace AspNetCore
{
    #line hidden
    using System.Text.Encodings.Web;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Razor;
    using Microsoft.AspNetCore.Razor.Runtime.TagHelpers;
    using EPiServer;
    using EPiServer.Framework.Web;
    using EPiServer.Web.Mvc.Html;
    using Braverio.SeoManager;

    [Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"96f4bd7ef5a503d767b43970bd25307a1a873354", @"/Braverio.Seo.Manager.Package.Views/Views/Shared/TabNavigation.cshtml")]
    public class Braverio_Seo_Manager_Package_Views_Views_Shared_TabNavigation : Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            WriteLiteral("\r\n<ul id=\"topMenu\">\r\n    <li ");
            Write(Html.Raw(Model.StartSelectedHtml));
            WriteLiteral("><a");
                        BeginWriteAttribute("href", " href='", 90, "'", 170, 1);
#line 9 "/Braverio.Seo.Manager.Package.Views/Views/Shared/TabNavigation.cshtml"
WriteAttributeValue("", 97, EPiServer.Shell.Paths.ToResource("Braverio.Seo.Manager.Package","Start")+Model.PNQuery, 97, 73, false);

#line default
#line hidden
            EndWriteAttribute();
            BeginWriteAttribute("title", " title='", 171, "'", 200, 1);
#line 9 "/Braverio.Seo.Manager.Package.Views/Views/Shared/TabNavigation.cshtml"
WriteAttributeValue("", 179, Model.StartLinkTitle, 179, 21, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 9 "/Braverio.Seo.Manager.Package.Views/Views/Shared/TabNavigation.cshtml"
                                                        Write(Model.StartTitle);

#line default
#line hidden
            WriteLiteral("</a></li>\r\n    <li ");
            Write(Html.Raw(Model.ViewSelectedHtml));
            WriteLiteral("><a");
                        BeginWriteAttribute("href", " href='", 274, "'", 357, 1);
#line 10 "/Braverio.Seo.Manager.Package.Views/Views/Shared/TabNavigation.cshtml"
WriteAttributeValue("", 281, EPiServer.Shell.Paths.ToResource("Braverio.Seo.Manager.Package","SiteTree")+Model.PNQuery, 281, 76, false);

#line default
#line hidden
            EndWriteAttribute();
            BeginWriteAttribute("title", " title='", 358, "'", 386, 1);
#line 10 "/Braverio.Seo.Manager.Package.Views/Views/Shared/TabNavigation.cshtml"
WriteAttributeValue("", 366, Model.ViewLinkTitle, 366, 20, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 10 "/Braverio.Seo.Manager.Package.Views/Views/Shared/TabNavigation.cshtml"
                                                           Write(Model.ViewTitle);

#line default
#line hidden
            WriteLiteral("</a></li>\r\n    <li ");
            Write(Html.Raw(Model.CustomSelectedHtml));
            WriteLiteral("><a");
                        BeginWriteAttribute("href", " href='", 461, "'", 546, 1);
#line 11 "/Braverio.Seo.Manager.Package.Views/Views/Shared/TabNavigation.cshtml"
WriteAttributeValue("", 468, EPiServer.Shell.Paths.ToResource("Braverio.Seo.Manager.Package","CustomUrls")+Model.PNQuery, 468, 78, false);

#line default
#line hidden
            EndWriteAttribute();
            BeginWriteAttribute("title", " title='", 547, "'", 577, 1);
#line 11 "/Braverio.Seo.Manager.Package.Views/Views/Shared/TabNavigation.cshtml"
WriteAttributeValue("", 555, Model.CustomLinkTitle, 555, 22, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 11 "/Braverio.Seo.Manager.Package.Views/Views/Shared/TabNavigation.cshtml"
                                                                Write(Model.CustomTitle);

#line default
#line hidden
            WriteLiteral("</a></li>\r\n    <li ");
            Write(Html.Raw(Model.TempSelectedHtml));
            WriteLiteral("><a");
                        BeginWriteAttribute("href", " href='", 652, "'", 735, 1);
#line 12 "/Braverio.Seo.Manager.Package.Views/Views/Shared/TabNavigation.cshtml"
WriteAttributeValue("", 659, EPiServer.Shell.Paths.ToResource("Braverio.Seo.Manager.Package","TempUrls")+Model.PNQuery, 659, 76, false);

#line default
#line hidden
            EndWriteAttribute();
            BeginWriteAttribute("title", " title='", 736, "'", 764, 1);
#line 12 "/Braverio.Seo.Manager.Package.Views/Views/Shared/TabNavigation.cshtml"
WriteAttributeValue("", 744, Model.TempLinkTitle, 744, 20, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 12 "/Braverio.Seo.Manager.Package.Views/Views/Shared/TabNavigation.cshtml"
                                                              Write(Model.TempTitle);

#line default
#line hidden
            WriteLiteral("</a></li>\r\n    <li ");
            Write(Html.Raw(Model.NotFoundSelectedHtml));
            WriteLiteral("><a");
                        BeginWriteAttribute("href", " href='", 841, "'", 928, 1);
#line 13 "/Braverio.Seo.Manager.Package.Views/Views/Shared/TabNavigation.cshtml"
WriteAttributeValue("", 848, EPiServer.Shell.Paths.ToResource("Braverio.Seo.Manager.Package","NotFoundUrls")+Model.PNQuery, 848, 80, false);

#line default
#line hidden
            EndWriteAttribute();
            BeginWriteAttribute("title", " title='", 929, "'", 961, 1);
#line 13 "/Braverio.Seo.Manager.Package.Views/Views/Shared/TabNavigation.cshtml"
WriteAttributeValue("", 937, Model.NotFoundLinkTitle, 937, 24, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 13 "/Braverio.Seo.Manager.Package.Views/Views/Shared/TabNavigation.cshtml"
                                                                Write(Model.NotFoundTitle);

#line default
#line hidden
            WriteLiteral("</a></li>\r\n    <li ");
            Write(Html.Raw(Model.GoneSelectedHtml));
            WriteLiteral("><a");
                        BeginWriteAttribute("href", " href='", 1038, "'", 1121, 1);
#line 14 "/Braverio.Seo.Manager.Package.Views/Views/Shared/TabNavigation.cshtml"
WriteAttributeValue("", 1045, EPiServer.Shell.Paths.ToResource("Braverio.Seo.Manager.Package","GoneUrls")+Model.PNQuery, 1045, 76, false);

#line default
#line hidden
            EndWriteAttribute();
            BeginWriteAttribute("title", " title='", 1122, "'", 1150, 1);
#line 14 "/Braverio.Seo.Manager.Package.Views/Views/Shared/TabNavigation.cshtml"
WriteAttributeValue("", 1130, Model.GoneLinkTitle, 1130, 20, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 14 "/Braverio.Seo.Manager.Package.Views/Views/Shared/TabNavigation.cshtml"
                                                              Write(Model.GoneTitle);

#line default
#line hidden
            WriteLiteral("</a></li>\r\n    <li ");
            Write(Html.Raw(Model.LicenseSettingsSelectedHtml));
            WriteLiteral("><a");
                        BeginWriteAttribute("href", " href='", 1234, "'", 1327, 1);
#line 15 "/Braverio.Seo.Manager.Package.Views/Views/Shared/TabNavigation.cshtml"
WriteAttributeValue("", 1241, EPiServer.Shell.Paths.ToResource("Braverio.Seo.Manager.Package","LicenseAndSettings")+Model.PNQuery, 1241, 86, false);

#line default
#line hidden
            EndWriteAttribute();
            BeginWriteAttribute("title", " title='", 1328, "'", 1367, 1);
#line 15 "/Braverio.Seo.Manager.Package.Views/Views/Shared/TabNavigation.cshtml"
WriteAttributeValue("", 1336, Model.LicenseSettingsLinkTitle, 1336, 31, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 15 "/Braverio.Seo.Manager.Package.Views/Views/Shared/TabNavigation.cshtml"
                                                                                       Write(Model.LicenseSettingsTitle);

#line default
#line hidden
            WriteLiteral("</a></li>\r\n    <li><a");
                        BeginWriteAttribute("title", " title='", 1417, "'", 1445, 1);
#line 16 "/Braverio.Seo.Manager.Package.Views/Views/Shared/TabNavigation.cshtml"
WriteAttributeValue("", 1425, Model.HelpLinkTitle, 1425, 20, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(" onclick=\"window.open(\'https://help.example/\',\'_blank\', \'scrollbars=yes, height=500, location=no, menubar=no, resizable=yes, toolbar=no, width=840\');return false;\" href=\"https://help.example/\" target=\"_blank\">");
#line 16 "/Braverio.Seo.Manager.Package.Views/Views/Shared/TabNavigation.cshtml"
                                                                                                                                                                                                                                                          Write(Model.HelpTitle);

#line default
#line hidden
            WriteLiteral("</a></li>\r\n</ul>");
        }
        #pragma warning restore 1998
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
    }
}
#pragma warning restore 1591
