using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using CyreNia.Model;

namespace CyreNia.ViewModel
{
	/// <summary>
	/// Show node in the shows tree, with one child per profile of the show kept in step with it.
	/// Selecting it makes its show the selected item and the selected show.
	/// </summary>
	public class ShowTreeItem : ObservableObject, IDisposable
	{
		private readonly ShowsViewModel parent;
		private readonly Show show;
		private bool isSelected;
		private bool isExpanded;
		private ObservableCollection<ProfileTreeItem> pti;

		public ShowTreeItem(Show show, ShowsViewModel parent)
		{
			this.show = show;
			this.parent = parent;
			pti = new ObservableCollection<ProfileTreeItem>(show.Profiles.Select(p => new ProfileTreeItem(p, this, parent)));
			show.Profiles.CollectionChanged += Profiles_CollectionChanged;
		}

		public Show Show
		{
			get
			{
				return show;
			}
		}

		public ObservableCollection<ProfileTreeItem> ProfileTreeItems
		{
			get
			{
				return pti;
			}
			set
			{
				Set(ref pti, value);
			}
		}

		public bool IsSelected
		{
			get
			{
				return isSelected;
			}
			set
			{
				Set(ref isSelected, value);
				// Only a selection is pushed to the view model and data service.
				if (value)
				{
					parent.SelectedItem = show;
					parent.DataService.SelectedShow = show;
				}
			}
		}

		public bool IsExpanded
		{
			get
			{
				return isExpanded;
			}
			set
			{
				Set(ref isExpanded, value);
			}
		}

		/// <summary>
		/// Profiles come and go with the axes of the project.
		/// </summary>
		private void Profiles_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					int index = e.NewStartingIndex;
					foreach (Profile profile in e.NewItems)
					{
						var item = new ProfileTreeItem(profile, this, parent);
						if (index >= 0 && index <= pti.Count)
							pti.Insert(index++, item);
						else
							pti.Add(item);
					}
					break;
				case NotifyCollectionChangedAction.Remove:
					foreach (Profile profile in e.OldItems)
					{
						foreach (ProfileTreeItem item in pti.Where(x => x.Profile.Id.Equals(profile.Id)).ToList())
							pti.Remove(item);
					}
					break;
				case NotifyCollectionChangedAction.Reset:
					pti.Clear();
					break;
			}
		}

		public void Dispose()
		{
			if (show.Profiles != null)
				show.Profiles.CollectionChanged -= Profiles_CollectionChanged;
			pti.Clear();
		}
	}
}
