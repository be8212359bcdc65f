/*
 * Declares one method building a TableMetaDataViewModel from an integer id.
 */
namespace Braverio.SeoManager.modules.BraverioSeoUrl.UserControls
{
	public interface ITableMetaDataViewHandler
	{
		TableMetaDataViewModel GetDefaultViewModel(int urlDataId);
	}
}
