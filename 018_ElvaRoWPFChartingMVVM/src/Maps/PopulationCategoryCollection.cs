// PopulationCategoryCollection, for CityOptions (PopulationCategories dependency property: m_ownerWeakReference,
// Subscribe/UnsubscribeFromCollectionChanged, Add, Clear, indexer, Count), in the form of the other child collections
// (StencilAreaCollection).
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
