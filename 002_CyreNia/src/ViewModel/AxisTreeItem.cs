/*
 * Wraps one Axis as a tree node. Selecting the node pushes that axis into the owning
 * AxesViewModel's SelectedItem. Deselecting it only clears the node's own flag.
 */
using log4net;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using CyreNia.Services;
using CyreNia.Model;
using System.Windows;

namespace CyreNia.ViewModel
{
	public class AxisTreeItem : ObservableObject
	{
		private Axis axis;
		private bool isSelected;
		private AxesViewModel parent;

		public AxisTreeItem(Axis axis, AxesViewModel parent)
		{
			this.axis = axis;
			this.parent = parent;
			isSelected = false;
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
				if (value)
				{
					parent.SelectedItem = axis;
				}
			}
		}

		public Axis Axis
		{
			get
			{
				return axis;
			}
		}
	}
}
