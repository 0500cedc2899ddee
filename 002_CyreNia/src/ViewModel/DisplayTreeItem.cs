/*
 * Leaf tree node that carries a profile and never becomes selected.
 */
using log4net;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using CyreNia.Services;
using CyreNia.Model;

namespace CyreNia.ViewModel
{
	public class DisplayTreeItem : ObservableObject
	{
		private Profile profile;

		public DisplayTreeItem(Profile profile)
		{
			this.profile = profile;
		}

		public bool IsSelected // false for all
		{
			get
			{
				return false;
			}
			// Writes are discarded without a change notification, so the view can't mark this node
			// selected.
			set
			{				
			}
		}

		public bool IsExpanded
		{
			get;
			set;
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
