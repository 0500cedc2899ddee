// PopulationCategoryCollection: declared in no part (008 has a WinForms list of other members). Written from its caller
// CityOptions (PopulationCategories dependency property: m_ownerWeakReference, Subscribe/UnsubscribeFromCollectionChanged,
// Add, Clear, indexer, Count), as this flavour's other child collections (StencilAreaCollection).
namespace ElvaRo.WPF.BindableCharting.Maps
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
