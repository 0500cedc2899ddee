// PopulationCategoryCollection: joined from 016_ElvaRo/src/WPF/BindableCharting/Maps/PopulationCategoryCollection.cs (017 and 018 hold none),
// with this flavour's namespace; its callers here are CityOptions (T.CWAttachment.cs).
// PopulationCategoryCollection: declared in no part (008 has a WinForms list of other members). Written from its caller
// CityOptions (PopulationCategories dependency property: m_ownerWeakReference, Subscribe/UnsubscribeFromCollectionChanged,
// Add, Clear, indexer, Count), as this flavour's other child collections (StencilAreaCollection).
namespace ElvaRo.WPF.ChartingMVVM.Maps
{
	/// <summary>
	/// Population category collection.
	/// </summary>
	public class PopulationCategoryCollection : ChildObjectCollection<PopulationCategory>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PopulationCategoryCollection" /> class.
		/// </summary>
		public PopulationCategoryCollection()
		{
		}
	}
}
