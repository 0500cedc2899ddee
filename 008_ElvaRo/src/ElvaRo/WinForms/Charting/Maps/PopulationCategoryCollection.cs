// PopulationCategoryCollection: the city options' population categories (used in CityOptions.cs): an observable list of
// PopulationCategory that holds its city options weakly (m_cityOptions, set and cleared when the collection is assigned to or
// taken off the options); RemoveAllChildren detaches the categories from the options, and
// AddToPopulationCategoryList makes categories added later join the options too.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace ElvaRo.WinForms.Charting.Maps
{
	public class PopulationCategoryCollection : ObservableCollection<PopulationCategory>
	{
		internal WeakReference m_cityOptions = new WeakReference(null);

		private bool m_bTracking;

		/// <summary>Detaches every category from the options.</summary>
		internal void RemoveAllChildren()
		{
			foreach (PopulationCategory pc in this)
			{
				if (pc != null)
					pc.ChangeParentChartNode(null);
			}
		}

		/// <summary>Makes categories added from now on join the options that own the collection.</summary>
		internal void AddToPopulationCategoryList()
		{
			if (m_bTracking)
				return;
			m_bTracking = true;
			CollectionChanged += OnCategoriesChanged;
		}

		private void OnCategoriesChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			CityOptions options = m_cityOptions.Target as CityOptions;
			if (options == null || e.NewItems == null)
				return;
			foreach (PopulationCategory pc in e.NewItems)
			{
				if (pc != null)
					pc.ChangeParentChartNode(options);
			}
		}
	}
}
