/*
 * Registers the package's two assemblies as one protected shell module while the container is
 * configured, after the web and shell initialization modules; Initialize and Uninitialize do
 * nothing.
 */
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;
using EPiServer.Shell;
using EPiServer.Shell.Modules;
using EPiServer.Web;
using Microsoft.Extensions.DependencyInjection;
using System.Linq;

namespace Braverio.SeoManager
{
    [InitializableModule]
    [ModuleDependency(typeof(EPiServer.Web.InitializationModule), typeof(ShellInitialization))]
    public class InitializationModule : IConfigurableModule, IInitializableModule
    {
        public void ConfigureContainer(ServiceConfigurationContext context)
        {
            context.Services.Configure<ProtectedModuleOptions>(o =>
            {
                // Returning early when an entry with this exact name is already listed keeps the
                // package from being registered twice; the name comparison is ordinal and
                // case-sensitive.
                if (o.Items.Any(x => x.Name.Equals("Braverio.Seo.Manager.Package")))
                {
                    return;
                }

                o.Items.Add(new ModuleDetails
                {
                    Name = "Braverio.Seo.Manager.Package",
                    Assemblies =
                    {
                        "Braverio.SeoManager",
                        "Braverio.SeoManager.Commerce"
                    }
                });
            });
        }

        public void Initialize(InitializationEngine context)
        {

        }

        public void Uninitialize(InitializationEngine context)
        {

        }
    }
}
