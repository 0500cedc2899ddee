/*
 * Collection type for Sector items; everything comes from ChildObjectCollection, and it adds only
 * a parameterless constructor.
 */
using System.Windows;
using System.Windows.Controls;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using S = System.Drawing;
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPolar
{
	/// <summary>
	/// A collection of sectors.
	/// </summary>
	public class SectorCollection : ChildObjectCollection<Sector>
	{
		public SectorCollection() : base()
		{
		}
	}
}
