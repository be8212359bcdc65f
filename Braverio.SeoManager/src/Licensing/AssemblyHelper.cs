namespace Braverio.SeoManager.Licensing
{
    /// <summary>
    /// Versions of the CMS and of the add-on, compared with the versions a licence names.
    /// </summary>
    public static class AssemblyHelper
    {
        public static string GetEPiServerVersion()
        {
            return typeof(EPiServer.ServiceLocation.ServiceLocator).Assembly.GetName().Version.ToString();
        }

        public static string GetSEOManagerVersion()
        {
            return typeof(AssemblyHelper).Assembly.GetName().Version.ToString();
        }
    }
}
