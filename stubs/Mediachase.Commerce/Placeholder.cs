// Stand-in for EPiServer Commerce (assembly Mediachase.Commerce); the catalogue types come with the Commerce issue.
namespace Mediachase.Commerce
{
}
