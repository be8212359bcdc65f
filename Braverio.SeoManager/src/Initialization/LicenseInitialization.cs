/*
 * Runs the license check at startup and then starts watching the license files. Shutdown does
 * nothing.
 */
using EPiServer.Framework;
using EPiServer.Framework.Initialization;
using Braverio.SeoManager.Licensing;
using EPiServer.DataAbstraction;
using EPiServer.Web;
using Braverio.SeoManager.Logic.Core;
using EPiServer.ServiceLocation;
using Constants = Braverio.SeoManager.Logic.Common.Constants;
using Braverio.SeoManager.Logic.Data;

namespace Braverio.SeoManager.Initialization
{
    /// <summary>
    /// Declaring these dependencies makes the engine initialize this module only after the web
    /// module and StructureMapInitialization.
    /// </summary>
    [ModuleDependency(typeof(EPiServer.Web.InitializationModule), typeof(StructureMapInitialization))]
    public class LicenseInitialization : IInitializableModule
    {
        public void Initialize(InitializationEngine context)
        {
            LicensingProvider.IsLicenseValid(true);
            LicensingProvider.WatchLicenseFiles();
        }

        public void Uninitialize(InitializationEngine context)
        {
        }
    }
}
