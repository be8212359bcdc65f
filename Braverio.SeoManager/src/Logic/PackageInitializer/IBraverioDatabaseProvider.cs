/*
 * Creates, drops and remaps the database tables and stores; create and drop return a string.
 */
using EPiServer.Data;

namespace Braverio.SeoManager.Logic.PackageInitializer
{
	public interface IBraverioDatabaseProvider
	{
		string CreateDatabaseTables();

		void RemapStores();

		string DropDatabaseTables();
	}
}
