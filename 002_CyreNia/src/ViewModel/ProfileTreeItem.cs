/*
 * Tree node for one profile, placed beneath its show node in the shows tree, starting with one
 * DisplayTreeItem child for the same profile. Selecting it first selects the parent show node when
 * the data service's current show differs. It then records the profile as both the view model's
 * selected item and the data service's selected profile.
 */
using log4net;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Command;
using System.Collections.ObjectModel;
using Microsoft.Win32;
using CyreNia.Services;
using CyreNia.Model;
using System.Windows;
using Xceed.Wpf.DataGrid.Export;

namespace CyreNia.ViewModel
{
	public class ProfileTreeItem : ObservableObject
	{
		private ShowsViewModel parent;
		private ShowTreeItem treeParent;
		private Profile profile;
		private bool isSelected;
		private bool isExpanded;
		private ObservableCollection<DisplayTreeItem> dti;

		public ProfileTreeItem(Profile profile, ShowTreeItem treeParent, ShowsViewModel parent)
		{
			this.parent = parent;
			this.treeParent = treeParent;
			this.profile = profile;
			isSelected = false;
			isExpanded = false;
			dti = new ObservableCollection<DisplayTreeItem>();
			dti.Add(new DisplayTreeItem(profile));
		}

		public ObservableCollection<DisplayTreeItem> DisplayTreeItems
		{
			get
			{
				return dti;
			}
			set
			{
				Set(ref dti, value);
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
				// Selecting a node that is already selected returns early, so the selection isn't
				// pushed a second time.
				if (value && IsSelected)
				{
					return;
				}
				if (value && !Equals(parent.DataService.SelectedShow, treeParent.Show))
				{
					treeParent.IsSelected = value;
				}
				Set(ref isSelected, value);
				if (value)
				{
					parent.SelectedItem = profile;
					parent.DataService.SelectedProfile = profile;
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

		public Profile Profile
		{
			get
			{
				return profile;
			}
		}
	}
}
