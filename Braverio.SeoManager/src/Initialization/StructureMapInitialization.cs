/*
 * Passes the service collection to IoC.Configure while the container is being configured, after
 * the web and service container modules.
 */
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using EPiServer.ServiceLocation;

namespace Braverio.SeoManager.Initialization
{
    [ModuleDependency(typeof(EPiServer.Web.InitializationModule), typeof(ServiceContainerInitialization))]
    public class StructureMapInitialization : IConfigurableModule
    {
        public void ConfigureContainer(ServiceConfigurationContext context)
        {
            // The engine runs ConfigureContainer before any module's Initialize, so these
            // registrations are available to LicenseInitialization.
            IoC.Configure(context.Services);
        }

        void Context_ConfigurationComplete(object sender, ServiceConfigurationEventArgs e)
        {
        }

        public void Initialize(InitializationEngine context)
        {
        }
        public void Preload(string[] parameters)
        {
        }
        public void Uninitialize(InitializationEngine context)
        {
        }
    }
}
