/*
 * Renders the administration page of the SEO URL module: a tab strip, then one multipart form
 * holding up to six sections. These are a read-only settings list with a hidden edit table, export
 * and import with per-status URL counts, an optional bulk delete, regex rewrite rules, optional
 * access rights per admin page, and a robots.txt editor. The jQuery handlers at the foot of the
 * page turn most action anchors into a post of the whole form to ModulesPath plus a controller
 * path, so each of those actions receives every field of every section. Row actions share one
 * hidden field, hidObjectId, filled from the clicked link's eca attribute just before the submit.
 * The access-rights section works differently: it talks to the server through JSON requests and
 * updates its list in place. retAYS, whose body comes from the model, gates every confirmed post.
 */
#pragma warning disable 1591

namespace AspNetCore
{
    #line hidden
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Html;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Razor;
    using Microsoft.AspNetCore.Razor.Runtime.TagHelpers;
    using EPiServer;
    using EPiServer.Shell;
    using EPiServer.Shell.UI;
    using Braverio.SeoManager.modules.BraverioSeoUrl;
    #line 1 "Braverio.Seo.Manager.Package.Views/Views/_ViewImports.cshtml"
    
    #line default
    #line hidden
    #line 2 "Braverio.Seo.Manager.Package.Views/Views/_ViewImports.cshtml"
    
    #line default
    #line hidden
    #line 3 "Braverio.Seo.Manager.Package.Views/Views/_ViewImports.cshtml"
    
    #line default
    #line hidden
    #line 6 "Braverio.Seo.Manager.Package.Views/Views/_ViewImports.cshtml"
    using EPiServer.Core;
    
    #line default
    #line hidden
    #line 7 "Braverio.Seo.Manager.Package.Views/Views/_ViewImports.cshtml"
    using EPiServer.Forms.Core;
    
    #line default
    #line hidden
    #line 8 "Braverio.Seo.Manager.Package.Views/Views/_ViewImports.cshtml"
    using EPiServer.Forms.Core.Models;
    
    #line default
    #line hidden
    #line 9 "Braverio.Seo.Manager.Package.Views/Views/_ViewImports.cshtml"
    using EPiServer.Forms.Implementation.Elements;
    
    #line default
    #line hidden
    #line 10 "Braverio.Seo.Manager.Package.Views/Views/_ViewImports.cshtml"
    using EPiServer.Framework.DataAnnotations;
    
    #line default
    #line hidden
    /// <summary>
    /// The checksum and path name the Index.cshtml that this class renders. With Razor runtime
    /// compilation switched on, a view source whose SHA1 no longer matches can be compiled afresh
    /// instead of this class being used. Deriving from RazorPage of LicenseAndSettingsViewModel
    /// types Model, so every Model.X below is checked when the project builds, and a property
    /// renamed on the view model stops the build instead of failing at render time.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorSourceChecksumAttribute(@"SHA1", @"f01465393729c4db1223b69a62255e1de2c6b4c6", @"/Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml")]
    public class Braverio_Seo_Manager_Package_Views_Views_LicenseAndSettings_Index : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<Braverio.SeoManager.modules.BraverioSeoUrl.LicenseAndSettingsViewModel>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Renders the settings page as one form holding six tab sections. Two of the sections
        /// appear only when the model allows them. Every action link in the form posts the whole
        /// form to its own href through the handlers at the end of the page.
        /// </summary>
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
            // The inline script further down calls $(document).ready as soon as it is parsed,
            // before the "scripts" section is written. jQuery therefore has to be loaded by
            // _Layout ahead of the page body.
            Layout = "_Layout";
            // Each tab's fragment after "#/" is the id of a section below: tableview, expview,
            // delview, rewview, rigview and robview. Renaming a section means renaming its tab
            // href too.
            WriteLiteral("\r\n<ul id=\"tabs\" class=\"clearfix\">\r\n    <li class=\"selected\"><a href=\"#/tableview\"");
            // When a title attribute has a single value and that value is null, the whole
            // attribute is dropped. A null SettingsTabText therefore gives a tab with no title at
            // all, not an empty one. The li is already marked selected in the markup, so the
            // settings tab carries the selected class on every render, whichever section the
            // address fragment names.
            BeginWriteAttribute("title", " title=\"", 366, "\"", 396, 1);
#line 46 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
// A value that is not a literal is HTML-encoded inside the attribute, so quotes in the tab text
// cannot end the title early.
WriteAttributeValue("", 374, Model.SettingsTabText, 374, 22, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 46 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                                                            // Write HTML-encodes plain strings, so the tab text
                                                                                            // appears literally. A text of "A & B" is sent as "A
                                                                                            // &amp; B" and shown as A & B. The same holds for
                                                                                            // every model text written with Write on this page.
                                                                                            // Only values wrapped in Html.Raw keep their markup.
                                                                                            Write(Model.SettingsTabText);

#line default
#line hidden
            // The export tab is written on every render. Only the delete and access-rights tabs
            // depend on flags. The settings, export, rules and robots.txt tabs always appear, just
            // as their sections below are always written.
            WriteLiteral("</a></li>\r\n    <li><a href=\"#/expview\"");
            BeginWriteAttribute("title", " title=\"", 458, "\"", 483, 1);
#line 47 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 466, Model.ExpTabText, 466, 17, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 47 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                                                   Write(Model.ExpTabText);

#line default
#line hidden
            WriteLiteral("</a></li>\r\n");
#line 48 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
     // This tab and the delview section further down are both gated on CanSeeDeleteAll. They must
     // use the same condition, or a tab would point at a section that was never rendered.
     if (Model.CanSeeDeleteAll)
    {

#line default
#line hidden
            // When CanSeeDeleteAll is false, the strip goes from export straight to rules. Nothing
            // else in the list moves or is renumbered, because tabs are tied to sections only
            // through their fragment. The missing whitespace around this item has no effect on
            // which tab points where.
            WriteLiteral("<li><a href=\"#/delview\"");
            BeginWriteAttribute("title", " title=\"", 570, "\"", 595, 1);
#line 49 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 578, Model.DeleteText, 578, 17, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 49 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                                                      Write(Model.DeleteText);

#line default
#line hidden
            WriteLiteral("</a></li>");
#line 49 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                                                                                 }

#line default
#line hidden
            // The rules tab takes its tooltip from RulesTitle and its visible text from RulesText,
            // which are two separate model strings. The section heading further down uses
            // RulesTitle as well, so changing RulesText alters only the link text in the strip.
            WriteLiteral("    <li><a href=\"#/rewview\"");
            BeginWriteAttribute("title", " title=\"", 653, "\"", 678, 1);
#line 50 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 661, Model.RulesTitle, 661, 17, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 50 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                                                      Write(Model.RulesText);

#line default
#line hidden
            WriteLiteral("</a></li>\r\n");
#line 51 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
     // This tab and the rigview section further down are both gated on CanSeeAccessRights. When it
     // is false, neither the tab nor the section with lbPages and lbGroupsUsers is written, and
     // the access-rights script finds no elements to work on.
     if (Model.CanSeeAccessRights)
    {

#line default
#line hidden
            // AccessTitle feeds both this tooltip and the heading of the access-rights section.
            // AccessText is used only as the link text, so the two can differ without affecting
            // each other.
            WriteLiteral("<li><a href=\"#/rigview\"");
            BeginWriteAttribute("title", " title=\"", 767, "\"", 793, 1);
#line 52 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 775, Model.AccessTitle, 775, 18, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 52 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                                                     Write(Model.AccessText);

#line default
#line hidden
            WriteLiteral("</a></li>");
#line 52 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                                                                                }

#line default
#line hidden
            // The multipart encoding is needed so that the fileUpload input is sent with the
            // import posts. Every section, including robots.txt, lives inside this single form, so
            // any posting action receives the fields of all of them.
            WriteLiteral(@"    <li><a href=""#/robview"" title=""Robots.txt"">Robots.txt</a></li>
</ul>
<form method=""post"" name=""aspnetForm"" id=""aspnetForm"" enctype=""multipart/form-data"">
    <div id=""content"" class=""bord"">
        <section id=""tableview"">
            <h2>");
#line 57 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
           // The settings section is the first one in the form, and its tab is the one marked
           // selected. Its heading comes from SettingsHeading, which is separate from the tab
           // text, so renaming the tab does not rename the heading.
           Write(Model.SettingsHeading);

#line default
#line hidden
            WriteLiteral("</h2>\r\n            <span id=\"SaveResultLabel\" class=\"successMessage\">");
#line 58 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                         // SaveResultLabelText is written through Html.Raw,
                                                         // so any tags it holds become part of the page
                                                         // instead of being shown as text, and whatever sets
                                                         // it decides the markup. An empty value leaves the
                                                         // span empty. The span keeps its successMessage
                                                         // class whether or not a save has just happened.
                                                         Write(Html.Raw(Model.SaveResultLabelText));

#line default
#line hidden
            // Each setting in this read-only block is an h3 caption followed by an h4 value, with
            // no wrapper element per row. The pairing therefore rests only on the order of the
            // writes. Moving one Write without its partner attaches the value to the wrong
            // caption.
            WriteLiteral(@"</span>
            <div id=""tblSettingsView"">
                <h3>");
#line 60 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
               Write(Model.UseAlternateLanguageUrls);

#line default
#line hidden
            WriteLiteral("</h3><h4>");
#line 60 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                   // Values are written with Write, which prints the
                                                   // string form of whatever type the property has and
                                                   // encodes it. A boolean setting therefore reads True
                                                   // or False here, which are the same words the radio
                                                   // labels in the edit table show.
                                                   Write(Model.UseAlternateLanguageUrlsValue);

#line default
#line hidden
            WriteLiteral(@"</h4>
                <h3>");
#line 61 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
               Write(Model.FileNotFound);

#line default
#line hidden
            WriteLiteral("</h3><h4>");
#line 61 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                           Write(Model.FileNotFoundValue);

#line default
#line hidden
            WriteLiteral(@"</h4>
                <h3>");
#line 62 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
               Write(Model.FileGone);

#line default
#line hidden
            WriteLiteral("</h3><h4>");
#line 62 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                     Write(Model.FileGoneValue);

#line default
#line hidden
            WriteLiteral(@"</h4>
                <h3>");
#line 63 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
               Write(Model.RegExUrlPatternCacheTimeout);

#line default
#line hidden
            WriteLiteral("</h3><h4>");
#line 63 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                               // The timeout is printed exactly as the model holds
                                                               // it. The view adds no unit, so any unit a reader
                                                               // needs has to be part of the caption text or the
                                                               // value string itself.
                                                               Write(Model.RegExUrlPatternCacheTimeoutValue);

#line default
#line hidden
            WriteLiteral(@"</h4>
                <h3>");
#line 64 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
               Write(Model.IgnoredUrls);

#line default
#line hidden
            WriteLiteral(@"</h3>
                <h4>");
#line 65 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                          
                    // Read-only view of the ignored URLs, each followed by a line break. An empty
                    // source leaves the heading with no entries under it.
                    foreach (var url in Model.rptIgnoredUrlsDataSource)
                    {
                        

#line default
#line hidden
#line 68 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                   // Each ignored URL is HTML-encoded on output, so a URL containing & or < is
                   // displayed as typed rather than being read as markup. Entries are written in
                   // the order the data source enumerates them.
                   Write(url);

#line default
#line hidden
            // Every entry, the last one included, is followed by a break and a space. A list of
            // three URLs therefore ends with a break before the closing h4, and an empty list
            // writes nothing between the tags.
            WriteLiteral("<br/> ");
#line 68 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                 
                    }
                

#line default
#line hidden
            WriteLiteral("</h4>\r\n                <h3>");
#line 70 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
               Write(Model.IgnoredPatterns);

#line default
#line hidden
            WriteLiteral(@"</h3>
                <h4>");
#line 71 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                          
                    // The pattern list shows each entry as it is written by Write, which renders
                    // the entry's text form. The editable table below splits each pair into
                    // separate name and value fields.
                    foreach (var url in Model.rptIgnoredPatternsDataSource)
                    {
                        

#line default
#line hidden
#line 74 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                   Write(url);

#line default
#line hidden
            WriteLiteral("<br/> ");
#line 74 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                 
                    }
                

#line default
#line hidden
            WriteLiteral("</h4>\r\n                <h3>");
#line 76 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
               Write(Model.InvalidCharsRegexPattern);

#line default
#line hidden
            WriteLiteral("</h3><h4>");
#line 76 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                       // Regex patterns are encoded like any other text, so
                                                       // characters such as < and & inside a pattern are
                                                       // shown rather than parsed as markup. Only the
                                                       // display is affected; the pattern string itself is
                                                       // not changed by being written here.
                                                       Write(Model.InvalidCharsRegexPatternValue);

#line default
#line hidden
            WriteLiteral(@"</h4>
                <h3>");
#line 77 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
               Write(Model.InvalidCharsToRemoveRegexPattern);

#line default
#line hidden
            WriteLiteral("</h3><h4>");
#line 77 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                              Write(Model.InvalidCharsToRemoveRegexPatternValue);

#line default
#line hidden
            WriteLiteral(@"</h4>
                <h3>");
#line 78 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
               Write(Model.ReplacementChar);

#line default
#line hidden
            WriteLiteral("</h3><h4>");
#line 78 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                        // The replacement character is printed bare inside the h4.
                                        // If it is a single space, the heading shows nothing
                                        // visible, because a lone space in HTML content does not
                                        // render as a mark.
                                        Write(Model.ReplacementCharValue);

#line default
#line hidden
            WriteLiteral(@"</h4>
                <h3>");
#line 79 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
               Write(Model.HrefLangReplacementsLabel);

#line default
#line hidden
            WriteLiteral("</h3><h4>");
#line 79 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                       // HrefLangReplacementsValue is shown as one string.
                                                       // The view does not split it into items, so any list
                                                       // structure a reader sees comes only from the
                                                       // separators inside the string itself.
                                                       Write(Model.HrefLangReplacementsValue);

#line default
#line hidden
            WriteLiteral(@"</h4>
                <h3>");
#line 80 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
               Write(Model.XDefaultLanguageLabel);

#line default
#line hidden
            WriteLiteral("</h3><h4>");
#line 80 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                  Write(Model.XDefaultLanguageValue);

#line default
#line hidden
            WriteLiteral(@"</h4>
                <h3>");
#line 81 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
               Write(Model.UseEPiServerDefaultUrlFormatLabel);

#line default
#line hidden
            WriteLiteral("</h3><h4>");
#line 81 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                             // From this row on, the naming of the pair flips.
                                                             // The caption property ends in Label, and the value
                                                             // is the property without a suffix, here
                                                             // UseEPiServerDefaultUrlFormat. The same pattern
                                                             // holds down to AllowAbsoluteURLs, so the suffix
                                                             // alone does not tell caption from value across the
                                                             // whole list.
                                                             Write(Model.UseEPiServerDefaultUrlFormat);

#line default
#line hidden
            WriteLiteral(@"</h4>
                <h3>");
#line 82 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
               Write(Model.EnableCanonicalLinkInMVCLabel);

#line default
#line hidden
            WriteLiteral("</h3><h4>");
#line 82 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                         Write(Model.EnableCanonicalLinkInMVC);

#line default
#line hidden
            WriteLiteral(@"</h4>
                <h3>");
#line 83 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
               Write(Model.AllowOverridingLabel);

#line default
#line hidden
            WriteLiteral("</h3><h4>");
#line 83 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                               Write(Model.AllowOverriding);

#line default
#line hidden
            WriteLiteral(@"</h4>
                <h3>");
#line 84 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
               Write(Model.UseEpiSimpleURLAsMasterURLLabel);

#line default
#line hidden
            WriteLiteral("</h3><h4>");
#line 84 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                           Write(Model.UseEpiSimpleURLAsMasterURL);

#line default
#line hidden
            WriteLiteral(@"</h4>
                <h3>");
#line 85 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
               Write(Model.EnableFallbackRedirectionsLabel);

#line default
#line hidden
            WriteLiteral("</h3><h4>");
#line 85 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                           Write(Model.EnableFallbackRedirections);

#line default
#line hidden
            WriteLiteral(@"</h4>
                <h3>");
#line 86 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
               Write(Model.DisableEventsHandlersLabel);

#line default
#line hidden
            WriteLiteral("</h3><h4>");
#line 86 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                      Write(Model.DisableEventsHandlers);

#line default
#line hidden
            WriteLiteral(@"</h4>
                <h3>");
#line 87 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
               Write(Model.DisableDefaultRedirectionLabel);

#line default
#line hidden
            WriteLiteral("</h3><h4>");
#line 87 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                         Write(Model.DisableDefaultRedirection);

#line default
#line hidden
            WriteLiteral(@"</h4>
                <h3>");
#line 88 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
               Write(Model.AllowAbsoluteURLsLabel);

#line default
#line hidden
            WriteLiteral("</h3><h4>");
#line 88 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                 Write(Model.AllowAbsoluteURLs);

#line default
#line hidden
            // A break separates the last setting from the restart note. The same RequiresRestart
            // text is repeated at the foot of the edit table, so the note is visible whichever of
            // the two blocks is shown.
            WriteLiteral("</h4><br />\r\n                <h4><i>");
#line 89 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                  Write(Model.RequiresRestart);

#line default
#line hidden
            WriteLiteral(@"</i></h4>
        	    <div class=""filter"">
                    <a href=""#"" class=""button"" id=""edit-settings"">");
#line 91 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                                // The edit-settings anchor points at "#" and carries
                                                                // no sendForm class, so none of the submit handlers
                                                                // on this page catch it. On its own, clicking it
                                                                // posts nothing and only adds an empty fragment to
                                                                // the address.
                                                                Write(Model.EditSettings);

#line default
#line hidden
            // The edit table sits inside the hidden block but still inside the form. Hiding a
            // block by class does not disable its inputs, so every text box and radio here is
            // posted with each form submission, including posts made from other sections.
            WriteLiteral(@"</a>
			    </div>
            </div>
            <div id=""tblSettingsEdit"" class=""hidden"">                    
                <table cellpadding=""0"" cellspacing=""0"" class=""tblSettings"">
                    <tr>
                        <td class=""tdLeft"">");
#line 96 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                      // The edit table repeats the settings of the display list
                                      // above in the same order. A new setting needs a row in both
                                      // places, plus a property the save action reads.
                                      Write(Model.UseAlternateLanguageUrls);

#line default
#line hidden
            WriteLiteral(@"</td>
                        <td class=""rad"">
                            ");
#line 98 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       // Both radios take the property's name, so the post carries only the
                       // checked one's value, False or True. The radio whose value equals the
                       // model's current value is the one rendered as checked.
                       Write(Html.RadioButtonFor(m => m.useAlternateLangUrlsRadioButtonListSelectedValue, false));

#line default
#line hidden
            WriteLiteral("\r\n                            ");
#line 99 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       // No model property is named False, so Html.Label falls back to the
                       // expression text, and the label reads False. It is written after the radio
                       // it describes, so the visual order is radio, then its word.
                       Write(Html.Label("False"));

#line default
#line hidden
            WriteLiteral("\r\n                            ");
#line 100 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       // The true radio is written second, so each pair always reads False, then
                       // True. Its value attribute is the string form of the bool, True, and that
                       // string is what the post carries for this property when it is the chosen
                       // radio.
                       Write(Html.RadioButtonFor(m => m.useAlternateLangUrlsRadioButtonListSelectedValue, true));

#line default
#line hidden
            WriteLiteral("\r\n                            ");
#line 101 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.Label("True"));

#line default
#line hidden
            WriteLiteral(@"
                        </td>
                    </tr>
                    <tr>
                        <td class=""tdLeft"">");
#line 105 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                      Write(Model.FileNotFound);

#line default
#line hidden
            WriteLiteral(@"</td>
                        <td>
                            ");
#line 107 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       // TextBoxFor names the input after the property, so the post binds straight
                       // back to it. After a post that redisplays this view, the box shows the
                       // value from ModelState rather than the model, even if the action changed
                       // the property.
                       Write(Html.TextBoxFor(m => m.fileNotFoundTextBoxText, new { @class = "episize240" }));

#line default
#line hidden
            WriteLiteral(@"
                            <!--<asp:TextBox runat=""server"" ID=""fileNotFoundTextBox"" ValidationGroup=""Save""></asp:TextBox>
                            <asp:RequiredFieldValidator runat=""server"" ControlToValidate=""fileNotFoundTextBox"" ID=""fileNotFoundReqVal"" ValidationGroup=""Save""/>-->
                        </td>
                    </tr>
                    <tr>
                        <td class=""tdLeft"">");
#line 113 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                      Write(Model.FileGone);

#line default
#line hidden
            WriteLiteral(@"</td>
                        <td>
                            ");
#line 115 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       // fileGoneTextBoxText follows the same pattern as the 404 box: the name and
                       // id come from the property, and the class is episize240. Nothing in this
                       // page checks the box before posting, so an empty box posts an empty string
                       // under that name.
                       Write(Html.TextBoxFor(m => m.fileGoneTextBoxText, new { @class = "episize240" }));

#line default
#line hidden
            WriteLiteral(@"
                            <!--<asp:TextBox runat=""server"" ID=""fileGoneTextBox""  ValidationGroup=""Save""></asp:TextBox>
                            <asp:RequiredFieldValidator runat=""server"" ControlToValidate=""fileGoneTextBox"" ID=""fileGoneReqVal""  ValidationGroup=""Save""/>-->
                        </td>
                    </tr>
                    <tr>
                        <td class=""tdLeft"">");
#line 121 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                      Write(Model.RegExUrlPatternCacheTimeout);

#line default
#line hidden
            WriteLiteral(@"</td>
                        <td>
                            ");
#line 123 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       // This is a plain text input, and nothing in this page limits it to digits.
                       // Whatever text is typed is posted as
                       // regExUrlPatternCacheTimeoutTextBoxText, and the receiving action is the
                       // only place that can interpret it.
                       Write(Html.TextBoxFor(m => m.regExUrlPatternCacheTimeoutTextBoxText, new { @class = "episize240" }));

#line default
#line hidden
            WriteLiteral(@"
                            <!--<asp:TextBox runat=""server"" ID=""regExUrlPatternCacheTimeoutTextBox""  ValidationGroup=""Save""></asp:TextBox>
                            <asp:RequiredFieldValidator runat=""server"" ControlToValidate=""regExUrlPatternCacheTimeoutTextBox"" ID=""regExUrlPatternCacheTimeoutReqVal"" ValidationGroup=""Save""/>-->
                        </td>
                    </tr>
                    <tr>
                        <td class=""tdLeft"">");
#line 129 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                      Write(Model.IgnoredUrls);

#line default
#line hidden
            // The add box is a raw input with value set to empty, not a bound helper. It is
            // therefore empty after every render, including one that follows a post, and whatever
            // was typed in it is not shown again.
            WriteLiteral(@"</td>
                        <td class=""tdRight"">
                            <table>
                                <tr>
                                    <td><input name=""AddIgnoredUrlsTextBox"" type=""text"" value="""" class=""episize240"" /></td>
                                    <td><a");
            BeginWriteAttribute("href", " href=\"", 6297, "\"", 6371, 2);
#line 133 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
// ModulesPath is prefixed directly to the action path with nothing in between, so it must end with
// a slash. A ModulesPath of "/mod/" gives "/mod/LicenseAndSettings/AddIgnoredLinkButton_OnClick".
// Without the trailing slash the segments run together. The same rule holds for every href, script
// and image source built from it below.
WriteAttributeValue("", 6304, Model.ModulesPath, 6304, 20, false);

#line default
#line hidden
            WriteAttributeValue("", 6324, "LicenseAndSettings/AddIgnoredLinkButton_OnClick", 6324, 47, true);
            EndWriteAttribute();
            // The add link posts at once, with no confirmation, and leaves hidObjectId as it was
            // rendered. Because the whole form goes along, any edits typed into the existing
            // IgnoredUrls rows also reach the add action in the same request.
            WriteLiteral(@" 
                                        id=""AddIgnoredUrlLinkButton"" class=""aX sendForm"">.</a></td>
                                </tr>
");
#line 136 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                     // Ignored URLs are addressed by 1-based position, not by any
                                     // key. Row n posts as IgnoredUrls{n} and its delete link
                                     // carries eca n. The receiving action has to enumerate
                                     // rptEditIgnoredUrlsDataSource in the same order as this
                                     // loop, or an edit or delete lands on a different entry.
                                     int count = 0; 
                                    // The explicit string element type makes foreach cast each
                                    // item as it is enumerated. With an empty source no numbered
                                    // rows are written, count stays 0, and only the add row
                                    // appears.
                                    foreach (string url in Model.rptEditIgnoredUrlsDataSource)
                                    {
                                        // count is raised before any markup for the row is
                                        // written. The input name and the delete link's eca in the
                                        // same pass therefore always see the same number.
                                        count++;

#line default
#line hidden
            WriteLiteral("                                        <tr>\r\n                                            <td><input type=\"text\"");
            BeginWriteAttribute("name", " name=\"", 6889, "\"", 6911, 2);
            WriteAttributeValue("", 6896, "IgnoredUrls", 6896, 11, true);
#line 140 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
// Prefix and index are joined with no separator, so the second row's input is named IgnoredUrls2.
WriteAttributeValue("", 6907, count, 6907, 4, false);

#line default
#line hidden
            EndWriteAttribute();
            BeginWriteAttribute("value", " value=\"", 6912, "\"", 6924, 1);
#line 140 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
// The current entry fills the box, encoded inside the attribute. A URL that holds a double quote
// or an ampersand is decoded again by the browser, so it posts back exactly as stored.
WriteAttributeValue("", 6920, url, 6920, 4, false);

#line default
#line hidden
            EndWriteAttribute();
            // Deleting one ignored URL posts the whole form, so the current text of every other
            // row travels with it. The delete action receives both the index and all of the
            // IgnoredUrls values as they stand in the browser.
            WriteLiteral(" class=\"episize240\"/></td>\r\n                                            <td><a class=\"dX sendFormAYS\"");
            BeginWriteAttribute("href", " href=\"", 7026, "\"", 7089, 2);
#line 141 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 7033, Model.ModulesPath, 7033, 20, false);

#line default
#line hidden
            WriteAttributeValue("", 7053, "LicenseAndSettings/DeleteIgnoredUrls", 7053, 36, true);
            EndWriteAttribute();
            BeginWriteAttribute("eca", " eca=\"", 7090, "\"", 7098, 1);
#line 141 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
// eca holds the same index as the input name. The sendFormAYS handler moves it into hidObjectId,
// so deleting the second row posts hidObjectId 2.
WriteAttributeValue("", 7096, count, 7096, 2, false);

#line default
#line hidden
            EndWriteAttribute();
            BeginWriteAttribute("title", " title=\"", 7099, "\"", 7127, 1);
#line 141 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 7107, Model.DeleteToolTip, 7107, 20, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">.</a></td>\r\n                                        </tr>\r\n");
#line 142 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                    }

#line default
#line hidden
            WriteLiteral("                            </table>\r\n                        </td>\r\n                    </tr>\r\n                    <tr>\r\n                        <td class=\"tdLeft\">");
#line 146 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                      Write(Model.IgnoredPatterns);

#line default
#line hidden
            // The two add inputs for a new pattern have fixed names and are always rendered empty,
            // like the URL add box. After any post that renders the page again, they start blank
            // and earlier input is not kept.
            WriteLiteral(@"</td>
                        <td class=""tdRight"">
                            <table>
                                <tr>
                                    <td><input name=""AddIgnoredPatternNameTextBox"" type=""text"" value="""" class=""episize240""/></td>
                                    <td><input name=""AddIgnoredPatternValueTextBox"" type=""text"" value="""" class=""episize240 mrg""/></td>
                                    <td><a id=""AddIgnoredPatternLinkButton""");
            BeginWriteAttribute("href", " href=\"", 7919, "\"", 8000, 2);
#line 151 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 7926, Model.ModulesPath, 7926, 20, false);

#line default
#line hidden
            WriteAttributeValue("", 7946, "LicenseAndSettings/AddIgnoredPatternLinkButton_OnClick", 7946, 54, true);
            EndWriteAttribute();
            // A new pattern is added through an immediate post with no confirmation. The name and
            // value boxes above travel in the same post, together with every existing
            // IgnoredPatternName and IgnoredPatternValue pair.
            WriteLiteral(" class=\"aX sendForm\">.</a></td>\r\n                                </tr>\r\n");
#line 153 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                    // The counter must restart here. Pattern rows are numbered
                                    // from 1 independently of the URL rows, and the delete handler
                                    // reads the index back from hidObjectId. Without the reset,
                                    // three ignored URLs would make the first pattern
                                    // IgnoredPatternName4 with eca 4.
                                    count = 0; 
                                    // The explicit KeyValuePair<string, string> element type makes
                                    // foreach cast each item, so the source has to yield exactly
                                    // that pair type. Any other element type fails at render time
                                    // rather than when the project builds.
                                    foreach (KeyValuePair<string, string> url in Model.rptEditIgnoredPatternsDataSource)
                                    {
                                        count++;

#line default
#line hidden
            WriteLiteral("                                        <tr>\r\n                                            <td><input type=\"text\"");
            BeginWriteAttribute("name", " name=\"", 8451, "\"", 8480, 2);
            WriteAttributeValue("", 8458, "IgnoredPatternName", 8458, 18, true);
#line 157 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
// The name and value inputs of one pattern share the same index, which is the only thing pairing
// them on the server. The third pattern posts IgnoredPatternName3 and IgnoredPatternValue3.
WriteAttributeValue("", 8476, count, 8476, 4, false);

#line default
#line hidden
            EndWriteAttribute();
            BeginWriteAttribute("value", " value=\"", 8481, "\"", 8497, 1);
#line 157 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
// Key and value of each pair fill the two inputs of the row. The add row above posts its new pair
// under separate fixed names, so it never collides with these indexed names.
WriteAttributeValue("", 8489, url.Key, 8489, 8, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(" class=\"episize240\"/></td>\r\n                                            <td><input type=\"text\"");
            BeginWriteAttribute("name", " name=\"", 8592, "\"", 8622, 2);
            WriteAttributeValue("", 8599, "IgnoredPatternValue", 8599, 19, true);
#line 158 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 8618, count, 8618, 4, false);

#line default
#line hidden
            EndWriteAttribute();
            BeginWriteAttribute("value", " value=\"", 8623, "\"", 8641, 1);
#line 158 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
// The pattern value goes into the second box, the one with the extra mrg class. It is encoded in
// the attribute just like the key, so quotes and ampersands come back unchanged in the post.
WriteAttributeValue("", 8631, url.Value, 8631, 10, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(" class=\"episize240 mrg\"/></td>\r\n                                            <td><a class=\"dX sendFormAYS\"");
            BeginWriteAttribute("href", " href=\"", 8747, "\"", 8814, 2);
#line 159 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 8754, Model.ModulesPath, 8754, 20, false);

#line default
#line hidden
            WriteAttributeValue("", 8774, "LicenseAndSettings/DeleteIgnoredPatterns", 8774, 40, true);
            EndWriteAttribute();
            BeginWriteAttribute("eca", " eca=\"", 8815, "\"", 8823, 1);
#line 159 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
// The pattern delete link carries the same count. Deleting the first pattern posts hidObjectId 1
// to DeleteIgnoredPatterns, which is the same number a first ignored URL posts to
// DeleteIgnoredUrls. Only the action path tells the two requests apart.
WriteAttributeValue("", 8821, count, 8821, 2, false);

#line default
#line hidden
            EndWriteAttribute();
            BeginWriteAttribute("title", " title=\"", 8824, "\"", 8852, 1);
#line 159 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 8832, Model.DeleteToolTip, 8832, 20, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">.</a></td>\r\n                                        </tr>\r\n");
#line 160 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                    }

#line default
#line hidden
            WriteLiteral("                            </table>\r\n                        </td>\r\n                    </tr>\r\n                    <tr>\r\n                        <td class=\"tdLeft\">");
#line 164 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                      Write(Model.InvalidCharsRegexPattern);

#line default
#line hidden
            WriteLiteral(@"</td>
                        <td>
                            ");
#line 166 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       // The regex text is placed in a value attribute, which encodes it.
                       // Backslashes and brackets are not touched by HTML encoding, so the posted
                       // text is the pattern exactly as it was typed.
                       Write(Html.TextBoxFor(m => m.tbInvalidCharsRegexPatternText, new { @class = "episize240" }));

#line default
#line hidden
            WriteLiteral(@"
                            <!--<asp:TextBox runat=""server"" ID=""tbInvalidCharsRegexPattern"" ValidationGroup=""Save""></asp:TextBox>
                            <asp:RequiredFieldValidator runat=""server"" ControlToValidate=""tbInvalidCharsRegexPattern"" ID=""rfvInvalidCharsRegexPattern"" ValidationGroup=""Save""/>-->
                        </td>
                    </tr>
                    <tr>
                        <td class=""tdLeft"">");
#line 172 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                      Write(Model.InvalidCharsToRemoveRegexPattern);

#line default
#line hidden
            WriteLiteral(@"</td>
                        <td>
                            ");
#line 174 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.TextBoxFor(m => m.tbInvalidCharsToRemoveRegexPatternText, new { @class = "episize240" }));

#line default
#line hidden
            WriteLiteral(@"
                            <!--<asp:TextBox runat=""server"" ID=""tbInvalidCharsToRemoveRegexPattern"" ValidationGroup=""Save""></asp:TextBox>
                            <asp:RequiredFieldValidator runat=""server"" ControlToValidate=""tbInvalidCharsToRemoveRegexPattern"" ID=""rfvInvalidCharsToRemoveRegexPattern"" ValidationGroup=""Save""/>-->
                        </td>
                    </tr>
                    <tr>
                        <td class=""tdLeft"">");
#line 180 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                      Write(Model.HrefLangReplacementsLabel);

#line default
#line hidden
            WriteLiteral(@"</td>
                        <td>
                            ");
#line 182 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       // HrefLangReplacementsText is edited as one single-line string. The view
                       // gives no separate input per item, so any structure inside the value is
                       // entered by hand in this one box.
                       Write(Html.TextBoxFor(m => m.tbHrefLangReplacementsText, new { @class = "episize240" }));

#line default
#line hidden
            WriteLiteral(@"
                        </td>
                    </tr>
                    <tr>
                        <td class=""tdLeft"">");
#line 185 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                      Write(Model.XDefaultLanguageLabel);

#line default
#line hidden
            WriteLiteral(@"</td>
                        <td>
                            ");
#line 187 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       // The x-default language is free text here, not a list of known languages.
                       // Any string can be typed and posted under tbXDefaultLanguageText.
                       Write(Html.TextBoxFor(m => m.tbXDefaultLanguageText, new { @class = "episize240" }));

#line default
#line hidden
            WriteLiteral(@"
                        </td>
                    </tr>
                    <tr>
                        <td class=""tdLeft"">");
#line 190 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                      Write(Model.UseEPiServerDefaultUrlFormatLabel);

#line default
#line hidden
            WriteLiteral(@"</td>
                        <td class=""rad"">
                            ");
#line 192 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       // Every boolean setting from here down to AllowAbsoluteURLs uses the same
                       // False/True radio pair. In each case the property name is the posted field
                       // name, so the save action can bind rblUseDefaultUrlFormatSelectedValue and
                       // its siblings directly.
                       Write(Html.RadioButtonFor(m => m.rblUseDefaultUrlFormatSelectedValue, false));

#line default
#line hidden
            WriteLiteral("\r\n                            ");
#line 193 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.Label("False"));

#line default
#line hidden
            WriteLiteral("\r\n                            ");
#line 194 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.RadioButtonFor(m => m.rblUseDefaultUrlFormatSelectedValue, true));

#line default
#line hidden
            WriteLiteral("\r\n                            ");
#line 195 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.Label("True"));

#line default
#line hidden
            WriteLiteral(@"
                        </td>
                    </tr>
                    <tr>
                        <td class=""tdLeft"">");
#line 198 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                      Write(Model.EnableCanonicalLinkInMVCLabel);

#line default
#line hidden
            WriteLiteral(@"</td>
                        <td class=""rad"">
                            ");
#line 200 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       // A radio starts checked only when its value matches the model value as
                       // text. If the model value matches neither, neither radio is checked, and
                       // an untouched pair then posts no field at all for that setting.
                       Write(Html.RadioButtonFor(m => m.rblEnableCanonicalLinkInMVCSelectedValue, false));

#line default
#line hidden
            WriteLiteral("\r\n                            ");
#line 201 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.Label("False"));

#line default
#line hidden
            WriteLiteral("\r\n                            ");
#line 202 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.RadioButtonFor(m => m.rblEnableCanonicalLinkInMVCSelectedValue, true));

#line default
#line hidden
            WriteLiteral("\r\n                            ");
#line 203 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.Label("True"));

#line default
#line hidden
            WriteLiteral(@"
                        </td>
                    </tr>
                    <tr>
                        <td class=""tdLeft"">");
#line 206 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                      Write(Model.AllowOverridingLabel);

#line default
#line hidden
            WriteLiteral(@"</td>
                        <td class=""rad"">
                            ");
#line 208 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.RadioButtonFor(m => m.rblAllowOverridingSelectedValue, false));

#line default
#line hidden
            WriteLiteral("\r\n                            ");
#line 209 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.Label("False"));

#line default
#line hidden
            WriteLiteral("\r\n                            ");
#line 210 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.RadioButtonFor(m => m.rblAllowOverridingSelectedValue, true));

#line default
#line hidden
            WriteLiteral("\r\n                            ");
#line 211 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.Label("True"));

#line default
#line hidden
            WriteLiteral(@"
                        </td>
                    </tr>
                    <tr>
                        <td class=""tdLeft"">");
#line 214 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                      Write(Model.UseEpiSimpleURLAsMasterURLLabel);

#line default
#line hidden
            WriteLiteral(@"</td>
                        <td class=""rad"">
                            ");
#line 216 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.RadioButtonFor(m => m.rblUseEpiSimpleURLAsMasterURLSelectedValue, false));

#line default
#line hidden
            WriteLiteral("\r\n                            ");
#line 217 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.Label("False"));

#line default
#line hidden
            WriteLiteral("\r\n                            ");
#line 218 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.RadioButtonFor(m => m.rblUseEpiSimpleURLAsMasterURLSelectedValue, true));

#line default
#line hidden
            WriteLiteral("\r\n                            ");
#line 219 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.Label("True"));

#line default
#line hidden
            WriteLiteral(@"
                        </td>
                    </tr>
                    <tr>
                        <td class=""tdLeft"">");
#line 222 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                      Write(Model.EnableFallbackRedirectionsLabel);

#line default
#line hidden
            WriteLiteral(@"</td>
                        <td class=""rad"">
                            ");
#line 224 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.RadioButtonFor(m => m.rblEnableFallbackRedirectionsSelectedValue, false));

#line default
#line hidden
            WriteLiteral("\r\n                            ");
#line 225 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.Label("False"));

#line default
#line hidden
            WriteLiteral("\r\n                            ");
#line 226 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.RadioButtonFor(m => m.rblEnableFallbackRedirectionsSelectedValue, true));

#line default
#line hidden
            WriteLiteral("\r\n                            ");
#line 227 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.Label("True"));

#line default
#line hidden
            WriteLiteral(@"
                        </td>
                    </tr>
                    <tr>
                        <td class=""tdLeft"">");
#line 230 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                      Write(Model.DisableEventsHandlersLabel);

#line default
#line hidden
            WriteLiteral(@"</td>
                        <td class=""rad"">
                            ");
#line 232 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.RadioButtonFor(m => m.rblDisableEventsHandlersSelectedValue, false));

#line default
#line hidden
            WriteLiteral("\r\n                            ");
#line 233 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.Label("False"));

#line default
#line hidden
            WriteLiteral("\r\n                            ");
#line 234 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.RadioButtonFor(m => m.rblDisableEventsHandlersSelectedValue, true));

#line default
#line hidden
            WriteLiteral("\r\n                            ");
#line 235 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.Label("True"));

#line default
#line hidden
            WriteLiteral(@"
                        </td>
                    </tr>
                    <tr>
                        <td class=""tdLeft"">");
#line 238 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                      Write(Model.DisableDefaultRedirectionLabel);

#line default
#line hidden
            WriteLiteral(@"</td>
                        <td class=""rad"">
                            ");
#line 240 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.RadioButtonFor(m => m.rblDisableDefaultRedirectionSelectedValue, false));

#line default
#line hidden
            WriteLiteral("\r\n                            ");
#line 241 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.Label("False"));

#line default
#line hidden
            WriteLiteral("\r\n                            ");
#line 242 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.RadioButtonFor(m => m.rblDisableDefaultRedirectionSelectedValue, true));

#line default
#line hidden
            WriteLiteral("\r\n                            ");
#line 243 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.Label("True"));

#line default
#line hidden
            WriteLiteral(@"
                        </td>
                    </tr>
                    <tr>
                        <td class=""tdLeft"">");
#line 246 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                      Write(Model.AllowAbsoluteURLsLabel);

#line default
#line hidden
            WriteLiteral(@"</td>
                        <td class=""rad"">
                            ");
#line 248 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.RadioButtonFor(m => m.rblAllowAbsoluteURLsSelectedValue, false));

#line default
#line hidden
            WriteLiteral("\r\n                            ");
#line 249 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.Label("False"));

#line default
#line hidden
            WriteLiteral("\r\n                            ");
#line 250 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.RadioButtonFor(m => m.rblAllowAbsoluteURLsSelectedValue, true));

#line default
#line hidden
            WriteLiteral("\r\n                            ");
#line 251 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                       Write(Html.Label("True"));

#line default
#line hidden
            WriteLiteral(@"
                        </td>
                    </tr>
                    <tr>
                        <td colspan=""2""><i>");
#line 254 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                       // The restart note closes the edit table and spans both of
                                       // its columns, so it sits directly above the save link.
                                       Write(Model.RequiresRestart);

#line default
#line hidden
            WriteLiteral(@"</i></td>
                    </tr>
                </table>
                <div class=""filter""><a id=""SaveSettings"" class=""button sendForm""");
            BeginWriteAttribute("href", " href=\"", 15352, "\"", 15418, 2);
#line 256 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 15359, Model.ModulesPath, 15359, 20, false);

#line default
#line hidden
            WriteAttributeValue("", 15379, "LicenseAndSettings/SaveSettings_OnClick", 15379, 39, true);
            EndWriteAttribute();
            // The save link posts the whole form, so both the radio and text settings and the
            // ignored-URL and pattern fields reach SaveSettings_OnClick together.
            WriteLiteral(" ValidationGroup=\"Save\">");
#line 256 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                                                                                      Write(Model.SaveSettingsText);

#line default
#line hidden
            // The export and import section is always written, whatever the permission flags say,
            // and it is the second section in the form, matching the second tab.
            WriteLiteral("</a></div>\r\n            </div>\r\n        </section>\r\n        <section id=\"expview\">\r\n\t        <div class=\"filter\">\r\n                <h2>");
#line 260 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
               Write(Model.ExportHeading);

#line default
#line hidden
            WriteLiteral("</h2>\r\n                <h5>");
#line 261 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
               Write(Model.ExportDesc);

#line default
#line hidden
            // The export links carry no sendForm class, so no handler intercepts them. They are
            // followed as ordinary links, and none of the form fields, hidObjectId included, reach
            // the export actions.
            WriteLiteral("</h5>\r\n\t\t\t    <a id=\"btnExport\" class=\"button\"");
            // Because no handler intercepts these two export links, the browser requests them with
            // GET, so the export actions have to accept GET requests. btnExport and btnExportQuick
            // differ only in the action path after ModulesPath.
            BeginWriteAttribute("href", " href=\"", 15711, "\"", 15774, 2);
#line 262 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 15718, Model.ModulesPath, 15718, 20, false);

#line default
#line hidden
            WriteAttributeValue("", 15738, "LicenseAndSettings/btnExport_OnClick", 15738, 36, true);
            EndWriteAttribute();
            WriteLiteral(">");
#line 262 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                                                                                       Write(Model.btnExportText);

#line default
#line hidden
            WriteLiteral("</a>\r\n                <a id=\"btnExportQuick\" class=\"button\"");
            BeginWriteAttribute("href", " href=\"", 15855, "\"", 15923, 2);
#line 263 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 15862, Model.ModulesPath, 15862, 20, false);

#line default
#line hidden
            WriteAttributeValue("", 15882, "LicenseAndSettings/btnExportQuick_OnClick", 15882, 41, true);
            EndWriteAttribute();
            WriteLiteral(">");
#line 263 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                                                                                             Write(Model.btnExportQuickText);

#line default
#line hidden
            WriteLiteral("</a><hr />\r\n\t        </div>\r\n\t        <div class=\"filter\">\r\n                <h2>");
#line 265 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
               Write(Model.ImportHeading);

#line default
#line hidden
            WriteLiteral("</h2>\r\n                <h5>");
#line 266 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
               Write(Model.ImportDesc);

#line default
#line hidden
            WriteLiteral("<br/>");
#line 266 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                          // ImportDesc and UseIt are joined by a break inside one
                                          // h5. Both are encoded, so neither can add markup to the
                                          // description.
                                          Write(Model.UseIt);

#line default
#line hidden
            // The file input is not bound through a helper. fileUpload is the name its file part
            // is posted under, and the multipart form sends it with every post, not only with the
            // import posts.
            WriteLiteral(@"</h5>
                <input type=""file"" name=""fileUpload"" id=""fileUpload"" /><br/>
                <a id=""btnImport"" class=""button sendForm""");
            // This post carries whatever file is chosen in fileUpload. If none is chosen, the form
            // still submits, with an empty file part.
            BeginWriteAttribute("href", " href=\"", 16253, "\"", 16316, 2);
#line 268 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 16260, Model.ModulesPath, 16260, 20, false);

#line default
#line hidden
            WriteAttributeValue("", 16280, "LicenseAndSettings/btnImport_OnClick", 16280, 36, true);
            EndWriteAttribute();
            // The inline onclick runs before the jQuery handler bound to sendForm. It reveals the
            // spinner, and the jQuery handler then submits and cancels navigation. The selector
            // img.ajax matches every spinner on the page, so the one in the access-rights section
            // is revealed too whenever that section is rendered.
            WriteLiteral(" onclick=\"$(\'img.ajax\').css(\'visibility\',\'visible\');return true;\">");
#line 268 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                                                                                                       Write(Model.btnImportText);

#line default
#line hidden
            WriteLiteral("</a>\r\n                <a id=\"btnImportQuick\" class=\"button sendForm\"");
            BeginWriteAttribute("href", " href=\"", 16471, "\"", 16539, 2);
#line 269 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 16478, Model.ModulesPath, 16478, 20, false);

#line default
#line hidden
            WriteAttributeValue("", 16498, "LicenseAndSettings/btnImportQuick_OnClick", 16498, 41, true);
            EndWriteAttribute();
            WriteLiteral(" onclick=\"$(\'img.ajax\').css(\'visibility\',\'visible\');return true;\">");
#line 269 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                                                                                                             Write(Model.btnImportQuickText);

#line default
#line hidden
            WriteLiteral(@"</a>
                <div>
                    <span id=""lblMessage""");
            // The style has two parts, the literal color: and the model value. With more than one
            // part, the attribute is written even when the value is null, so this span always
            // carries a style attribute.
            BeginWriteAttribute("style", " style=\"", 16701, "\"", 16741, 2);
            WriteAttributeValue("", 16709, "color:", 16709, 6, true);
#line 271 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
// This value is written straight after "color:" inside the style attribute, so it must be a CSS
// colour value on its own. An empty value leaves the label in its default colour.
WriteAttributeValue("", 16715, Model.lblMessageForeColor, 16715, 26, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 271 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                              // lblMessageText is encoded, unlike the success
                                                              // messages written through Html.Raw elsewhere on the
                                                              // page. Import messages therefore always appear as
                                                              // plain text.
                                                              Write(Model.lblMessageText);

#line default
#line hidden
            WriteLiteral("</span>\r\n                    <br/><img class=\"ajax\"");
            // This spinner sits below the import message and has no id. The import links reach it
            // only through the shared img.ajax selector.
            BeginWriteAttribute("src", " src=\"", 16815, "\"", 16881, 2);
#line 272 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 16821, Model.ModulesPath, 16821, 20, false);

#line default
#line hidden
            WriteAttributeValue("", 16841, "modules/BraverioSeoUrl/img/ajax-loader2.gif", 16841, 40, true);
            EndWriteAttribute();
            WriteLiteral(" />\r\n                </div>\r\n                ");
#line 274 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
           // Written as plain text ahead of the status table. The counts in the table come from
           // HSC, not from this value.
           Write(Model.NumOfURLs);

#line default
#line hidden
            // The five status headers are fixed text. Adding a status would need a header here and
            // one more HSC cell in the row below, in matching positions.
            WriteLiteral(@"
                <table>
                    <tbody>
                        <tr><th>200</th><th>301</th><th>302</th><th>404</th><th>410</th></tr>
                        <tr><td>");
#line 277 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                    // The header row is fixed, so HSC is read by position. Entry 0 fills the 200
                    // column, 1 the 301 column, 2 the 302, 3 the 404 and 4 the 410. HSC must hold
                    // at least five entries in that order, and anything past the fifth is not
                    // shown.
                    Write(Model.HSC[0].Count);

#line default
#line hidden
            WriteLiteral("</td><td>");
#line 277 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                           Write(Model.HSC[1].Count);

#line default
#line hidden
            WriteLiteral("</td><td>");
#line 277 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                                  Write(Model.HSC[2].Count);

#line default
#line hidden
            WriteLiteral("</td><td>");
#line 277 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                                                         Write(Model.HSC[3].Count);

#line default
#line hidden
            WriteLiteral("</td><td>");
#line 277 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                                                                                Write(Model.HSC[4].Count);

#line default
#line hidden
            WriteLiteral("</td></tr>\r\n                    </tbody>\r\n                </table>\r\n\t        </div>\r\n        </section>\r\n");
#line 281 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
         if (Model.CanSeeDeleteAll)
        {

#line default
#line hidden
            WriteLiteral("        <section id=\"delview\">\r\n            <h2>");
#line 283 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
           Write(Model.DeleteText);

#line default
#line hidden
            WriteLiteral("</h2>\r\n            <p>");
#line 284 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
          // DelMessage and DeleteIt are joined by a break inside one paragraph, and both are
          // encoded.
          Write(Model.DelMessage);

#line default
#line hidden
            WriteLiteral("<br/>");
#line 284 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                               Write(Model.DeleteIt);

#line default
#line hidden
            // lbDel uses sendFormAY. On a truthy retAYS answer it posts the whole form to
            // DeleteSiteUrls. On a falsy answer nothing is sent and the page stays as it is.
            WriteLiteral("</p>\r\n            <a id=\"lbDel\" class=\"button sendFormAY\"");
            BeginWriteAttribute("href", " href=\"", 17579, "\"", 17639, 2);
#line 285 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
// Deleting all site URLs asks for confirmation but sends no row id. hidObjectId keeps its rendered
// empty value on this post.
WriteAttributeValue("", 17586, Model.ModulesPath, 17586, 20, false);

#line default
#line hidden
            WriteAttributeValue("", 17606, "LicenseAndSettings/DeleteSiteUrls", 17606, 33, true);
            EndWriteAttribute();
            WriteLiteral(">");
#line 285 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                                                                                          Write(Model.lbDelText);

#line default
#line hidden
            WriteLiteral("</a><br />\r\n            <span id=\"UserMessage\" class=\"successMessage\">");
#line 286 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                       // UserMessageText is written raw, like
                                                       // SaveResultLabelText, so it can carry markup.
                                                       // Because it lives inside the delete section, it is
                                                       // not written at all when CanSeeDeleteAll is false,
                                                       // whatever the model holds.
                                                       Write(Html.Raw(Model.UserMessageText));

#line default
#line hidden
            WriteLiteral("</span>\r\n        </section>\r\n");
#line 288 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
        }

#line default
#line hidden
            // The rewrite-rules section is written on every render and holds the add row followed
            // by one row per existing rule.
            WriteLiteral("        <section id=\"rewview\">\r\n            <h2>");
#line 290 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
           Write(Model.RulesTitle);

#line default
#line hidden
            WriteLiteral("</h2>\r\n            <p>");
#line 291 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
          // RulesInfo is written raw, so the explanatory paragraph can contain links or formatting
          // supplied by the model.
          Write(Html.Raw(Model.RulesInfo));

#line default
#line hidden
            WriteLiteral(@"</p>
            <table class=""tblRR"">
                <tr><td>");
#line 293 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                   Write(Model.InputPattern);

#line default
#line hidden
            WriteLiteral(":</td><td>");
#line 293 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                               // A colon is added after each caption in the markup.
                                               // A caption that already ends in a colon is
                                               // therefore shown with two.
                                               Write(Model.Output);

#line default
#line hidden
            WriteLiteral(":</td><td>");
#line 293 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                             Write(Model.Status);

#line default
#line hidden
            WriteLiteral(@":</td><td>&nbsp;</td></tr>
                <tr>
                    <td>");
#line 295 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                   // The add row posts tbInputText, tbOutputText and ddlStatusSelectedValue under
                   // fixed names. The existing rules use tbReq, tbRed and ddlSta with an ObjectId
                   // suffix, so the two sets never clash in one post.
                   Write(Html.TextBoxFor(m => m.tbInputText, new { @class = "episize240" }));

#line default
#line hidden
            WriteLiteral("</td>\r\n                    <td>");
#line 296 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                   // Unlike the ignored-URL add box, these add-row inputs are bound helpers, so
                   // their text can come back filled after a post that renders the page again.
                   Write(Html.TextBoxFor(m => m.tbOutputText, new { @class = "episize240" }));

#line default
#line hidden
            // The label and the submitted value differ: choosing 200 posts 1200, and 301 posts
            // 1301. With no option marked, the first one (1200) is what gets sent. The per-row
            // selects below compare HttpStatus against these same five values, so the two lists
            // must stay in step.
            WriteLiteral(@"</td>
                    <td>
                        <select name=""ddlStatusSelectedValue"" class=""episize240"">
                            <option value=""1200"">200</option>
                            <option value=""1301"">301</option>
                            <option value=""1302"">302</option>
                            <option value=""1404"">404</option>
                            <option value=""1410"">410</option>
                        </select>
                     </td>
                    <td><a id=""lbAdd"" Text="".""");
            BeginWriteAttribute("title", " title=\"", 18815, "\"", 18840, 1);
#line 305 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 18823, Model.AddToolTip, 18823, 17, false);

#line default
#line hidden
            EndWriteAttribute();
            // lbAdd posts at once. The add action receives the three add-row fields and also every
            // existing tbReq, tbRed and ddlSta field, because all of the rows sit in the same
            // form.
            WriteLiteral(" class=\"aX sendForm\"");
            BeginWriteAttribute("href", " href=\"", 18861, "\"", 18917, 2);
#line 305 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 18868, Model.ModulesPath, 18868, 20, false);

#line default
#line hidden
            WriteAttributeValue("", 18888, "LicenseAndSettings/lbAddClick", 18888, 29, true);
            EndWriteAttribute();
            WriteLiteral(">.</a></td>\r\n                </tr>\r\n");
#line 307 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                 // Each UrlData supplies the input pattern, the output and the status of one rule.
                 // ObjectId has to be unique across rows, because it is the only thing telling
                 // their fields apart.
                 foreach (Braverio.SeoManager.Logic.Data.UrlData regUrl in Model.rptRegexURLsDataSource)
                {

#line default
#line hidden
            WriteLiteral("                    <tr>\r\n                        <td><input type=\"text\" class=\"episize240\"");
            BeginWriteAttribute("name", " name=\"", 19135, "\"", 19165, 2);
            WriteAttributeValue("", 19142, "tbReq", 19142, 5, true);
#line 311 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
// Rewrite rows are keyed by ObjectId, not by position. If ObjectId were 42, this row would post
// tbReq42, tbRed42 and ddlSta42. Both the update and the remove links put 42 into hidObjectId, and
// the action must rebuild the same three names from it.
WriteAttributeValue("", 19147, regUrl.ObjectId, 19147, 18, false);

#line default
#line hidden
            EndWriteAttribute();
            BeginWriteAttribute("value", " value=\"", 19166, "\"", 19192, 1);
#line 311 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
// In this table RequestUrl is shown as the input pattern and RedirectUrl as the output. Both are
// encoded in their attributes and post back unchanged.
WriteAttributeValue("", 19174, regUrl.RequestUrl, 19174, 18, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(" /></td>\r\n                        <td><input type=\"text\" class=\"episize240\"");
            BeginWriteAttribute("name", " name=\"", 19268, "\"", 19298, 2);
            WriteAttributeValue("", 19275, "tbRed", 19275, 5, true);
#line 312 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 19280, regUrl.ObjectId, 19280, 18, false);

#line default
#line hidden
            EndWriteAttribute();
            BeginWriteAttribute("value", " value=\"", 19299, "\"", 19326, 1);
#line 312 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 19307, regUrl.RedirectUrl, 19307, 19, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(@" /></td>
                        <td>
                            <select");
            // Only the select's name carries the ObjectId. The options are the same five in every
            // row, and their order matches the add-row select.
            BeginWriteAttribute("name", " name=\"", 19402, "\"", 19433, 2);
            WriteAttributeValue("", 19409, "ddlSta", 19409, 6, true);
#line 314 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 19415, regUrl.ObjectId, 19415, 18, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(" class=\"episize240\">\r\n                                <option value=\"1200\"");
            BeginWriteAttribute("selected", " selected=\"", 19508, "\"", 19567, 1);
#line 315 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
// A selected value of null drops the attribute entirely, so only the option whose code equals
// HttpStatus is marked. The five codes here must match the add-row select above and the values
// stored in HttpStatus. If HttpStatus matches none of them, no option is marked and the browser
// shows the first one. An update from that row then posts 1200.
WriteAttributeValue("", 19519, regUrl.HttpStatus == 1200 ? "selected" : null, 19519, 48, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">200</option>\r\n                                <option value=\"1301\"");
            // Each option compares HttpStatus with its own code. The five codes differ, so at most
            // one option per row can be marked.
            BeginWriteAttribute("selected", " selected=\"", 19635, "\"", 19694, 1);
#line 316 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 19646, regUrl.HttpStatus == 1301 ? "selected" : null, 19646, 48, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">301</option>\r\n                                <option value=\"1302\"");
            BeginWriteAttribute("selected", " selected=\"", 19762, "\"", 19821, 1);
#line 317 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 19773, regUrl.HttpStatus == 1302 ? "selected" : null, 19773, 48, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">302</option>\r\n                                <option value=\"1404\"");
            BeginWriteAttribute("selected", " selected=\"", 19889, "\"", 19948, 1);
#line 318 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 19900, regUrl.HttpStatus == 1404 ? "selected" : null, 19900, 48, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">404</option>\r\n                                <option value=\"1410\"");
            BeginWriteAttribute("selected", " selected=\"", 20016, "\"", 20075, 1);
#line 319 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 20027, regUrl.HttpStatus == 1410 ? "selected" : null, 20027, 48, false);

#line default
#line hidden
            EndWriteAttribute();
            // The update link posts to btnUpdateClick. Since every rule row posts its fields under
            // ObjectId-suffixed names, clicking update in one row sends the current text of all
            // rows in the same request.
            WriteLiteral(">410</option>\r\n                            </select>\r\n                        </td>\r\n                        <td><a");
            BeginWriteAttribute("href", " href=\"", 20191, "\"", 20251, 2);
#line 322 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 20198, Model.ModulesPath, 20198, 20, false);

#line default
#line hidden
            WriteAttributeValue("", 20218, "LicenseAndSettings/btnUpdateClick", 20218, 33, true);
            EndWriteAttribute();
            // sendFormWO posts without asking, so an update takes a single click. The remove link
            // beside it uses sendFormAYS and asks first.
            WriteLiteral(" class=\"eX sendFormWO\"");
            BeginWriteAttribute("eca", " eca=\"", 20274, "\"", 20296, 1);
#line 322 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
// The update link skips the confirmation but still identifies the row through hidObjectId. The
// fields of every other rule row are posted alongside, so the action must read only the names
// carrying this ObjectId.
WriteAttributeValue("", 20280, regUrl.ObjectId, 20280, 16, false);

#line default
#line hidden
            EndWriteAttribute();
            BeginWriteAttribute("title", " title=\"", 20297, "\"", 20318, 1);
#line 322 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 20305, Model.Update, 20305, 13, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">.</a></td>\r\n                        <td><a");
            BeginWriteAttribute("href", " href=\"", 20362, "\"", 20422, 2);
#line 323 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 20369, Model.ModulesPath, 20369, 20, false);

#line default
#line hidden
            WriteAttributeValue("", 20389, "LicenseAndSettings/btnRemoveClick", 20389, 33, true);
            EndWriteAttribute();
            WriteLiteral(" class=\"dX sendFormAYS\"");
            BeginWriteAttribute("eca", " eca=\"", 20446, "\"", 20468, 1);
#line 323 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
// The remove link carries the same ObjectId as the update link in its row, so both actions receive
// the same hidObjectId. Only the path, btnRemoveClick or btnUpdateClick, tells them apart.
WriteAttributeValue("", 20452, regUrl.ObjectId, 20452, 16, false);

#line default
#line hidden
            EndWriteAttribute();
            BeginWriteAttribute("title", " title=\"", 20469, "\"", 20497, 1);
#line 323 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 20477, Model.DeleteToolTip, 20477, 20, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">.</a></td>\r\n                    </tr>\r\n");
#line 325 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                }

#line default
#line hidden
            WriteLiteral("            </table>\r\n        </section>\r\n");
#line 328 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
         // The same flag gates the tab above. Both checks read the same Model during one render,
         // so the tab and this section always appear or disappear together.
         if (Model.CanSeeAccessRights)
        {

#line default
#line hidden
            WriteLiteral("        <section id=\"rigview\">\r\n            <h2>");
#line 330 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
           Write(Model.AccessTitle);

#line default
#line hidden
            WriteLiteral("</h2>\r\n            <p>");
#line 331 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
          // AccessInfo is written raw, so the help paragraph for access rights can contain markup
          // from the model.
          Write(Html.Raw(Model.AccessInfo));

#line default
#line hidden
            WriteLiteral("</p>\r\n            <img class=\"ajax\"");
            // This spinner is the one that loadUG and RemoveGUs show and hide through the #rigview
            // img.ajax selector. The import spinner sits outside rigview and is not touched by
            // those two functions.
            BeginWriteAttribute("src", " src=\"", 20788, "\"", 20854, 2);
#line 332 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 20794, Model.ModulesPath, 20794, 20, false);

#line default
#line hidden
            WriteAttributeValue("", 20814, "modules/BraverioSeoUrl/img/ajax-loader2.gif", 20814, 40, true);
            EndWriteAttribute();
            WriteLiteral(@" />
            <div id=""divRights"">
                <div>
                    <label for=""lbPages"">");
#line 335 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                     Write(Model.PagesText);

#line default
#line hidden
            // lbPages is a single-selection list showing seven rows, so val() gives one key, or
            // null when nothing is chosen. Its change event passes the select itself to loadUG.
            WriteLiteral(@"</label><br />
                    <select id=""lbPages"" onchange=""loadUG(this)"" size=""7"">
                        <option");
            BeginWriteAttribute("value", " value=\"", 21097, "\"", 21125, 1);
#line 337 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
// These option values are fixed keys sent to LoadUsersAndGroups and AddAccessRights. Only the
// visible text comes from the model, so translating a label never changes the key the server
// receives.
WriteAttributeValue("", 21105, "Start", 21105, 20, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 337 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                       Write(Model.Start);

#line default
#line hidden
            WriteLiteral("</option>\r\n                        <option");
            BeginWriteAttribute("value", " value=\"", 21181, "\"", 21208, 1);
#line 338 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 21189, "View", 21189, 19, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 338 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                      Write(Model.View);

#line default
#line hidden
            WriteLiteral("</option>\r\n\t\t\t\t\t    <option");
            BeginWriteAttribute("value", " value=\"", 21248, "\"", 21278, 1);
#line 339 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
// The keys come in pairs: View and ViewDel, 301 and 301D, and so on down to Sett and SettD, while
// Start and AccRig stand alone. Each pair's second label comes from a model property ending in
// Del.
WriteAttributeValue("", 21256, "ViewDel", 21256, 22, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 339 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                        Write(Model.ViewDel);

#line default
#line hidden
            WriteLiteral("</option>\r\n                        <option");
            BeginWriteAttribute("value", " value=\"", 21336, "\"", 21363, 1);
#line 340 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 21344, "301", 21344, 19, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 340 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                    Write(Model.Custom301);

#line default
#line hidden
            WriteLiteral("</option>\r\n                        <option");
            BeginWriteAttribute("value", " value=\"", 21423, "\"", 21453, 1);
#line 341 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 21431, "301D", 21431, 22, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 341 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                         Write(Model.Custom301Del);

#line default
#line hidden
            WriteLiteral("</option>\r\n                        <option");
            BeginWriteAttribute("value", " value=\"", 21516, "\"", 21543, 1);
#line 342 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 21524, "302", 21524, 19, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 342 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                    Write(Model.Custom302);

#line default
#line hidden
            WriteLiteral("</option>\r\n                        <option");
            BeginWriteAttribute("value", " value=\"", 21603, "\"", 21633, 1);
#line 343 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 21611, "302D", 21611, 22, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 343 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                         Write(Model.Custom302Del);

#line default
#line hidden
            WriteLiteral("</option>\r\n                        <option");
            BeginWriteAttribute("value", " value=\"", 21696, "\"", 21723, 1);
#line 344 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 21704, "404", 21704, 19, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 344 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                    Write(Model.Pages404);

#line default
#line hidden
            WriteLiteral("</option>\r\n                        <option");
            BeginWriteAttribute("value", " value=\"", 21782, "\"", 21812, 1);
#line 345 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 21790, "404D", 21790, 22, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 345 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                         Write(Model.Pages404Del);

#line default
#line hidden
            WriteLiteral("</option>\r\n                        <option");
            BeginWriteAttribute("value", " value=\"", 21874, "\"", 21901, 1);
#line 346 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 21882, "410", 21882, 19, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 346 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                    Write(Model.Pages410);

#line default
#line hidden
            WriteLiteral("</option>\r\n                        <option");
            BeginWriteAttribute("value", " value=\"", 21960, "\"", 21990, 1);
#line 347 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 21968, "410D", 21968, 22, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 347 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                         Write(Model.Pages410Del);

#line default
#line hidden
            WriteLiteral("</option>\r\n                        <option");
            BeginWriteAttribute("value", " value=\"", 22052, "\"", 22083, 1);
#line 348 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
// Sett is the key for the settings entry. Its visible text comes from Model.Settings, not from
// SettingsTabText, which the tab strip uses.
WriteAttributeValue("", 22060, "Sett", 22060, 23, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 348 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                     Write(Model.Settings);

#line default
#line hidden
            WriteLiteral("</option>\r\n                        <option");
            BeginWriteAttribute("value", " value=\"", 22142, "\"", 22176, 1);
#line 349 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 22150, "SettD", 22150, 26, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 349 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                         Write(Model.SettingsDel);

#line default
#line hidden
            WriteLiteral("</option>\r\n\t\t\t\t\t    <option");
            BeginWriteAttribute("value", " value=\"", 22223, "\"", 22255, 1);
#line 350 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 22231, "AccRig", 22231, 24, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 350 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                       Write(Model.AccRights);

#line default
#line hidden
            WriteLiteral(@"</option>
                    </select>
                </div>
                <div>
                    <label for=""lbGroupsUsers"">");
#line 353 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                           // lbGroupsUsers is filled only by script. Each option's
                                           // value is the id the server sends back, and its text
                                           // is the user or group name.
                                           Write(Model.LimitedGU);

#line default
#line hidden
            // The list starts empty and is filled only by loadUG after a page is chosen. It allows
            // multiple selection, which is why RemoveGUs receives an array.
            WriteLiteral(@"</label><br />
                    <select id=""lbGroupsUsers"" size=""7"" multiple></select>
                </div>
                <div id=""divButtons"">
                    <a class=""button"" onclick=""OpenGUBrowser()"">");
#line 356 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                            Write(Model.AddForbidden);

#line default
#line hidden
            // Both buttons are anchors without href that run only through their onclick handlers.
            // They sit outside any sendForm class, so clicking them never posts the form; their
            // work goes through the dialog and JSON calls below.
            WriteLiteral(@"</a><br />
                    <a class=""button"" onclick=""RemoveGUs()"">");
#line 357 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                         Write(Model.RemoveSelected);

#line default
#line hidden
            WriteLiteral("</a>\r\n                </div>\r\n            </div>\r\n        </section>\r\n");
#line 360 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
        }

#line default
#line hidden
            // The robots.txt section is always written, and its heading is fixed text, not taken
            // from the model.
            WriteLiteral("        <section id=\"robview\">\r\n            <h2>Robots.txt</h2>\r\n            <p>");
#line 362 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
          // RobotsP is written raw, so the description above the text area can carry markup.
          Write(Html.Raw(Model.RobotsP));

#line default
#line hidden
            WriteLiteral("</p>\r\n            ");
#line 363 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
       // The text area is named after tbRobotsText, so the post binds back to that property. As
       // with the other helpers, a value already in ModelState takes precedence over the model
       // when the page is shown again.
       Write(Html.TextAreaFor(m => m.tbRobotsText));

#line default
#line hidden
            WriteLiteral("\r\n            <div>\r\n                <a");
            BeginWriteAttribute("href", " href=\"", 23033, "\"", 23094, 2);
#line 365 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 23040, Model.ModulesPath, 23040, 20, false);

#line default
#line hidden
            WriteAttributeValue("", 23060, "LicenseAndSettings/CreateRobotsTxt", 23060, 34, true);
            EndWriteAttribute();
            // The robots.txt action receives the text area through the same form post. The text
            // that is sent is the current content of tbRobotsText, not the model value it was
            // rendered with.
            WriteLiteral(" class=\"button sendForm\" id=\"btnCreateRobots\">");
#line 365 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                                                                                                   // The create link posts at once with no
                                                                                                                                   // confirmation, and the whole form goes with it.
                                                                                                                                   Write(Model.btnCreateRobotsText);

#line default
#line hidden
            WriteLiteral("</a>\r\n            </div>\r\n            <span id=\"lblRobMessage\"");
            BeginWriteAttribute("style", " style=\"", 23229, "\"", 23273, 2);
            WriteAttributeValue("", 23237, "color:", 23237, 6, true);
#line 367 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
// The leading space in the prefix makes the style read "color: " followed by the value. When the
// value is empty, the style is just "color:" and the browser keeps the inherited colour.
WriteAttributeValue(" ", 23243, Model.lblRobMessageForeColor, 23244, 29, false);

#line default
#line hidden
            EndWriteAttribute();
            WriteLiteral(">");
#line 367 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
                                                                  // lblRobMessageText is encoded, like the import
                                                                  // message, so it always shows as plain text.
                                                                  Write(Model.lblRobMessageText);

#line default
#line hidden
            // hidObjectId is the only field that tells a row action which row was clicked, and it
            // is shared by all rows. It is set just before submitting and only by the sendFormAYS
            // and sendFormWO handlers. On posts from sendForm and sendFormAY it keeps the empty
            // value it was rendered with.
            WriteLiteral("</span>\r\n        </section>\r\n    </div>\r\n    <input type=\"hidden\" name=\"hidObjectId\" id=\"hidObjectId\" />\r\n</form>\r\n<script type=\"text/javascript\">\r\n    function BrowserDialogCompleted(returnValue, notUsed) {\r\n        if (returnValue && returnValue.length > 0) {\r\n            saveAccessRights(returnValue, $(\'#lbPages\').val());\r\n        }\r\n    }\r\n\r\n    function OpenDialogUserAndGroupBrowser(securityType, search, allowMultiple, \r\n        callbackMethod, callbackMethodArguments, dialogArguments) {\r\n        var search = (search == \'\' ? \'\' : \'&search=\' + encodeURIComponent(search));\r\n        var url = \'");
#line 381 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
             // ModulesPath is written with Write into a single-quoted script string, which
             // HTML-encodes it. A path made only of letters, digits and slashes comes out
             // unchanged.
             Write(Model.ModulesPath);

#line default
#line hidden
            // The dialog address is ModulesPath followed by MembershipBrowser with a query string.
            // With an empty search and the arguments OpenGUBrowser passes, this gives
            // "MembershipBrowser?type=0&AllowMultiple=true". A search of "a b" adds
            // "&search=a%20b". The dialog opens at 580 by 600 pixels.
            WriteLiteral("MembershipBrowser?type=\' + securityType + search + \r\n            \'&AllowMultiple=\' + allowMultiple;\r\n        var dialogHeight = 600;\r\n        var dialogWidth = 580;\r\n\r\n        //try {\r\n            EPi.CreateDialog(url, callbackMethod, callbackMethodArguments, dialogArguments, \r\n                { width: dialogWidth, height: dialogHeight }, window);\r\n        /*}\r\n        catch (ex) {\r\n            ShowPopupBlockedInfo();\r\n        }*/\r\n\r\n        return false;\r\n    }\r\n\r\n    function ShowPopupBlockedInfo() {\r\n        alert(\"Popups are blocked!\");\r\n    }\r\n\r\n    function OpenGUBrowser() {\r\n        if (!($(\'#lbPages\').val())) {\r\n            alert(\"");
#line 405 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
             // The alert text comes from MustSelectPage. The guard returns before any dialog
             // opens, so no access-rights request is sent without a page key.
             Write(Model.MustSelectPage);

#line default
#line hidden
            // The guard stops the dialog from opening until a page is chosen, because the result
            // is saved against that page. BrowserDialogCompleted reads lbPages again when the
            // dialog closes, so it saves against whatever page is selected at that moment. An
            // empty or cancelled result saves nothing.
            WriteLiteral("\");\r\n    \t\treturn;\r\n    \t}\r\n        OpenDialogUserAndGroupBrowser(0, \'\', true, BrowserDialogCompleted, null, null);\r\n    }\r\n\r\n    function saveAccessRights(returnValue, pageName) {\r\n    \t$.ajax({\r\n    \t    cache: false,\r\n    \t    type: \"POST\",\r\n    \t    url: \"");
#line 413 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
             // AddAccessRights receives the joined names together with the page key selected when
             // the dialog closed. The reply is expected as an array of objects with id and
             // userOrGroupName, and each one becomes an option. An empty or null reply adds
             // nothing.
             Write(Model.ModulesPath);

#line default
#line hidden
            // The picked users and groups are joined with the literal separator |_| into one
            // string. Picking two entries, a and b, sends arrRet "a|_|b", and the server must
            // split on exactly that sequence. The JSON body is built by JSON.stringify, so a quote
            // or backslash in a name is escaped. Returned entries are appended without
            // clearing the list, because the list already holds the entries of the page that is
            // selected.
            WriteLiteral(@"LicenseAndSettings/AddAccessRights"",
    	    data: JSON.stringify({ ""arrRet"": returnValue.join(""|_|""), ""pageName"": pageName }),
    	    contentType: ""application/json; charset=utf-8"",
    	    dataType: ""json"",
    	    success: function (msg) {
    	        if (msg != null && msg.length > 0) {
    	            for (var i = 0; i < msg.length; i++) {
    	                $('#lbGroupsUsers').append($('<option>', {
    	                    value: msg[i].id,
    	                    text: msg[i].userOrGroupName
    	                }));
    	            }
    	        }
    	    }
    	})
    }

    function loadUG(lbPages) {
    	$(""#rigview img.ajax"").css('visibility', 'visible');
    	$('#lbGroupsUsers').empty();
    	$.ajax({
    	    cache: false,
    	    type: ""POST"",
    	    url: """);
#line 439 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
             // The body for LoadUsersAndGroups is built by joining strings, not by JSON.stringify.
             // With "301D" selected it reads { "selectedPage": "301D"}. The spinner is shown
             // before the request and hidden in the success callback.
             Write(Model.ModulesPath);

#line default
#line hidden
            // The list is emptied before the request goes out, so entries from the previously
            // selected page never mix with the new page's. selectedPage is one of the fixed keys
            // in lbPages, for example "Start" or "301D", so the server has to recognise exactly
            // those strings.
            WriteLiteral(@"LicenseAndSettings/LoadUsersAndGroups"",
    	    data: '{ ""selectedPage"": ""' + $(lbPages).val() + '""}',
    	    contentType: ""application/json; charset=utf-8"",
    	    dataType: ""json"",
    	    success: function (msg) {
    	        $(""#rigview img.ajax"").css('visibility', 'hidden');
    	        if (msg != null && msg.length > 0) {
    	            for (var i = 0; i < msg.length; i++) {
    	                $('#lbGroupsUsers').append($('<option>', {
    	                    value: msg[i].id,
    	                    text: msg[i].userOrGroupName
    	                }));
    	            }
    	        }
    	    }
    	})
    }

    function RemoveGUs(lbPages) {
    	if (!$('#lbGroupsUsers').val())
    	    return;
    	$(""#rigview img.ajax"").css('visibility', 'visible');
    	$.ajax({
    	    cache: false,
    	    type: ""POST"",
    	    url: """);
#line 470 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
             // lbGroupsUsers is a multiple select, so val() is an array, and concatenating it into
             // the string joins the items with commas. Selecting ids 5 and 9 sends selectedGUs
             // "5,9". The response is expected to be an array of the ids actually removed, and
             // only options with those values leave the list.
             Write(Model.ModulesPath);

#line default
#line hidden
            // Every action link posts the one form rather than being followed. Each handler points
            // the form's action at the link's href, submits, and returns false so the browser does
            // not also navigate. sendForm posts at once. sendFormAYS asks retAYS first, then
            // copies the link's eca into hidObjectId. sendFormWO copies eca without asking.
            // sendFormAY asks but leaves hidObjectId alone. Because the whole form goes each time,
            // every input from every section reaches each action.
            WriteLiteral(@"LicenseAndSettings/RemoveUsersAndGroups"",
    	    data: '{ ""selectedGUs"": ""' + $('#lbGroupsUsers').val() + '""}',
    	    contentType: ""application/json; charset=utf-8"",
    	    dataType: ""json"",
    	    success: function (msg) {
    	        if (msg != null && msg.length > 0) {
    	            for (var i = 0; i < msg.length; i++) {
    	                $(""#lbGroupsUsers option[value='"" + msg[i] + ""']"").remove();
    	            }
    	        }
    	        $(""#rigview img.ajax"").css('visibility', 'hidden');
    	    }
    	})
    }

    $(document).ready(function () {
        $('.sendForm').on('click', function (e) {
            document.forms[""aspnetForm""].action = this.href;
            document.forms[""aspnetForm""].submit();
            return false;
        });
        $('.sendFormAYS').on('click', function (e) {
            var rays = retAYS();
            if (rays) {
                document.forms[""aspnetForm""].action = this.href;
                $('#hidObjectId').val($(");
            // jQuery's val treats an undefined value as an empty string. A sendFormAYS or
            // sendFormWO link without eca would therefore post hidObjectId empty, but every such
            // link on this page carries one. The handlers are bound once on ready, so they reach
            // only links present at that moment.
            WriteLiteral(@"this).attr(""eca""));
                document.forms[""aspnetForm""].submit();
            }
            return false;
        });
        $('.sendFormWO').on('click', function (e) {
            document.forms[""aspnetForm""].action = this.href;
            $('#hidObjectId').val($(this).attr(""eca""));
            document.forms[""aspnetForm""].submit();
            return false;
        });
        $('.sendFormAY').on('click', function (e) {
            var rays = retAYS();
            if (rays) {
                document.forms[""aspnetForm""].action = this.href;
                document.forms[""aspnetForm""].submit();
            }
            return false;
        });
    });
    function retAYS() {
        ");
#line 522 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
   // The body of retAYS is whatever AreYouSure holds, written into the script as it stands. It
   // must therefore be a complete script statement that returns a value. The sendFormAYS and
   // sendFormAY handlers submit only when that value is truthy, so a body that returns nothing
   // makes every confirmed action do nothing.
   Write(Html.Raw(Model.AreYouSure));

#line default
#line hidden
            // retAYS is a function declaration, so it exists as soon as the script runs and the
            // click handlers can call it. Its closing brace follows directly after the AreYouSure
            // text.
            WriteLiteral("\r\n    }\r\n</script>\r\n");
            // The dialog script is emitted wherever the layout renders the "scripts" section. A
            // layout that does not render a section this page defines makes Razor throw at render
            // time, so _Layout must keep rendering "scripts". EPi.CreateDialog is only called from
            // click handlers, so it is not needed before this section loads.
            DefineSection("scripts", async() => {
                // DefineSection stores this delegate rather than writing it here. The delegate
                // runs when _Layout renders the scripts section, and it then writes a script tag
                // for dialog.js under ModulesPath.
                WriteLiteral("\r\n    <script");
                BeginWriteAttribute("src", " src=\'", 28451, "\'", 28509, 2);
#line 526 "Braverio.Seo.Manager.Package.Views/Views/LicenseAndSettings/Index.cshtml"
WriteAttributeValue("", 28457, Model.ModulesPath, 28457, 20, false);

#line default
#line hidden
                WriteAttributeValue("", 28477, "modules/BraverioSeoUrl/js/dialog.js", 28477, 32, true);
                EndWriteAttribute();
                WriteLiteral("></script>\r\n");
            }
            );
        }
        #pragma warning restore 1998
        /// <summary>
        /// Properties marked RazorInject are filled from dependency injection by the page activator
        /// before ExecuteAsync runs. Their private setters leave that activator as the only thing
        /// that assigns them.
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
        /// Typed to the view model, so the m =&gt; m.x expressions above resolve against its
        /// properties. Those property names are the field names the form posts back.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<Braverio.SeoManager.modules.BraverioSeoUrl.LicenseAndSettingsViewModel> Html { get; private set; }
    }
}
#pragma warning restore 1591
