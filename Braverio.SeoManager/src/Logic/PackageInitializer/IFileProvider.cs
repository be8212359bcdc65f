/*
 * Declares two parameterless operations returning bool and a read-write string path property.
 */
namespace Braverio.SeoManager.Logic.PackageInitializer
{
	public interface IFileProvider
	{
		bool CopyProtectedFilesToSiteRoot();
		bool DeleteProtectedFilesFromRoot();
		string SeoManagerPath { get; set; }
	}
}
