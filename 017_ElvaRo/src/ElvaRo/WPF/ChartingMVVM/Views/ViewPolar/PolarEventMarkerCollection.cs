/*
 * Collection type holding PolarEventMarker items; all of its behavior comes from
 * ChildObjectCollection, with only a parameterless constructor added.
 */
using System.Windows;
using System.Windows.Controls;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using S = System.Drawing;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPolar
{
	/// <summary>
	/// A collection of markers
	/// </summary>
	public class PolarEventMarkerCollection : ChildObjectCollection<PolarEventMarker>
	{
		public PolarEventMarkerCollection() : base()
		{
		}
	}
}
