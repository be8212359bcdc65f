/*
 * Defines one contract for checking whether a license is valid.
 */
namespace Braverio.SeoManager.Licensing
{
    public interface ILicensingProvider
    {
        /// <summary>
        /// Through the ref parameter, an implementation can replace the caller's message string.
        /// </summary>
        bool IsLicenseValid(ref string message);
    }
}
