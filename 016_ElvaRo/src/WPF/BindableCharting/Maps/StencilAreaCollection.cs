using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Legacy;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using WelveLio.Common.EqCompare;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using System.ComponentModel.Design.Serialization;
using ElvaRoLegacy.MultiTreeChartBase.ChartNodes;


namespace ElvaRo.WPF.BindableCharting.Maps
{
	/// <summary>
	/// Stencil collection, just a collection of Stencil objects.
	/// </summary>
	public class StencilAreaCollection : ChildObjectCollection  <StencilArea>
	{
		#region General Serializable implementation variables
		#endregion

		#region Dependency properties
		#endregion

		#region Dependency collections
		#endregion

		#region Other

		#endregion

		#region Construction and destruction
		/// <summary>
		/// Initializes a new instance of the <see cref="StencilAreaCollection" /> class.
		/// </summary>
		public StencilAreaCollection()
		{
		}
		#endregion

		#region Methods
		#endregion
	}
}
