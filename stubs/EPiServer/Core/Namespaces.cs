// Stand-in for namespaces of the EPiServer CMS/Commerce/Forms packages (and two others) that the add-on
// imports without using a type from them; each holds one internal marker so that `using` finds it.
namespace EPiServer.Globalization { internal static class NamespaceMarker { } }
namespace EPiServer.Editor { internal static class NamespaceMarker { } }
namespace EPiServer.Linking { internal static class NamespaceMarker { } }
namespace EPiServer.Personalization { internal static class NamespaceMarker { } }
namespace EPiServer.SpecializedProperties { internal static class NamespaceMarker { } }
namespace EPiServer.PlugIn { internal static class NamespaceMarker { } }
namespace EPiServer.Framework.DataAnnotations { internal static class NamespaceMarker { } }
namespace EPiServer.Framework.Web.Mvc.Html { internal static class NamespaceMarker { } }
namespace EPiServer.Web.Mvc.Html { internal static class NamespaceMarker { } }
namespace EPiServer.Web.Routing.Segments { internal static class NamespaceMarker { } }
namespace EPiServer.Core.Html.StringParsing { internal static class NamespaceMarker { } }
namespace EPiServer.DataAbstraction.RuntimeModel { internal static class NamespaceMarker { } }
namespace EPiServer.Commerce.Catalog { internal static class NamespaceMarker { } }
namespace EPiServer.Cms.Shell.UI.Rest { internal static class NamespaceMarker { } }
namespace EPiServer.Cms.Shell.UI.Rest.Models { internal static class NamespaceMarker { } }
namespace EPiServer.Shell.Security { internal static class NamespaceMarker { } }
namespace EPiServer.Shell.UI { internal static class NamespaceMarker { } }
namespace EPiServer.Shell.Web.Mvc.Html { internal static class NamespaceMarker { } }
namespace EPiServer.Forms.Core { internal static class NamespaceMarker { } }
namespace EPiServer.Forms.Core.Models { internal static class NamespaceMarker { } }
namespace EPiServer.Forms.Implementation.Elements { internal static class NamespaceMarker { } }
namespace EPiServer.Templates.Blank.Business.Rendering { internal static class NamespaceMarker { } }
namespace Castle.Core { internal static class NamespaceMarker { } }
