// Stand-in for the CMS shell (EPiServer.Shell.*): protected modules, resource paths, the admin menu,
// the IFrame component attribute and the JSON result the add-on's controllers return.
using System;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;

namespace EPiServer.Shell
{
    /// <summary>Marker module: the shell's own start-up.</summary>
    public class ShellInitialization { }

    public static class Paths
    {
        /// <summary>
        /// The protected root is fixed here. In the CMS it comes from
        /// ProtectedModuleOptions.RootPath, which defaults to this path.
        /// </summary>
        public const string ProtectedRoot = "/EPiServer/";

        public static string ToResource(string moduleName, string moduleRelativeResourcePath) =>
            ProtectedRoot + moduleName + "/" + (moduleRelativeResourcePath ?? "").TrimStart('/');

        public static string ToResource(Type typeInModuleAssembly, string moduleRelativeResourcePath)
        {
            var assembly = typeInModuleAssembly.Assembly.GetName().Name;
            var options = ServiceLocation.ServiceLocator.Current.GetInstance<IOptions<Modules.ProtectedModuleOptions>>().Value;
            var module = options.Items.FirstOrDefault(m => m.Assemblies.Contains(assembly));
            return ToResource(module?.Name ?? assembly, moduleRelativeResourcePath);
        }
    }
}

namespace EPiServer.Shell.Modules
{
    public class ModuleDetails
    {
        public string Name { get; set; }
        public ICollection<string> Assemblies { get; } = new List<string>();
    }

    public class ProtectedModuleOptions
    {
        public ICollection<ModuleDetails> Items { get; } = new List<ModuleDetails>();
    }
}

namespace EPiServer.Shell.Navigation
{
    /// <summary>Registers the class as one of the shell's menu providers.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MenuProviderAttribute : ServiceLocation.ServiceConfigurationAttribute
    {
        public MenuProviderAttribute() : base(typeof(IMenuProvider)) { }
    }

    /// <summary>The shell's page at /EPiServer/: the menu items of all providers that the signed-in user may see, as links.</summary>
    internal static class ShellMenu
    {
        public static void Map(IEndpointRouteBuilder endpoints) =>
            endpoints.MapGet("EPiServer", (HttpContext context) => Results.Content("<!DOCTYPE html><html><body><ul>"
                + string.Concat(context.RequestServices.GetServices<IMenuProvider>().SelectMany(p => p.GetMenuItems())
                    .Where(i => i.Url != null && i.IsAvailable(context)).OrderBy(i => i.SortIndex)
                    .Select(i => $"<li><a href=\"{HtmlEncoder.Default.Encode(i.Url)}\">{HtmlEncoder.Default.Encode(i.Text)}</a></li>"))
                + "</ul></body></html>", "text/html")).RequireAuthorization();
    }

    public interface IMenuProvider
    {
        IEnumerable<MenuItem> GetMenuItems();
    }

    public class MenuItem
    {
        public MenuItem(string text, string path) { Text = text; Path = path; }
        public string Text { get; set; }
        public string Path { get; set; }
        public string Url { get; protected set; }
        public int SortIndex { get; set; }
        public Func<HttpContext, bool> IsAvailable { get; set; } = _ => true;
        public virtual bool IsSelected(HttpContext requestContext) => false;
    }

    public class UrlMenuItem : MenuItem
    {
        public UrlMenuItem(string text, string path, string url) : base(text, path) { Url = url; }
    }
}

namespace EPiServer.Shell.ViewComposition
{
    [AttributeUsage(AttributeTargets.Class)]
    public class IFrameComponentAttribute : Attribute
    {
        public string Url { get; set; }
        public bool ReloadOnContextChange { get; set; }
        public string PlugInAreas { get; set; }
        public string Categories { get; set; }
        public int MinHeight { get; set; }
        public int MaxHeight { get; set; }
        public int SortOrder { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public bool IsAvailableForUserSelection { get; set; }
    }
}

namespace EPiServer.Shell.Web.Mvc
{
    public class JsonDataResult : JsonResult
    {
        public JsonDataResult(object data) : base(data) { }
    }
}

namespace EPiServer.Web
{
    /// <summary>Marker module: the CMS web start-up.</summary>
    public class InitializationModule { }
}
