using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using System.ComponentModel.Design.Serialization;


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
