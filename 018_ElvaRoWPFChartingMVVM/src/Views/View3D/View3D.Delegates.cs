using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Media3D;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using SizeF = System.Drawing.SizeF;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.Series3D;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
	/// <summary>3D view class.</summary>
	public partial class View3D : View3DBase
	{
		#region Delegates

		/// <summary>Delegate for DimensionsChanged event</summary>
		[Description("Delegate for DimensionsChanged event")]
		public delegate void DimensionsChangedHandler(double newWidth, double newHeight, double newDepth, View3D view, LightningChart chart);

		/// <summary>Delegate for CameraViewChanged event.</summary>
		[Description("Delegate for CameraViewChanged event.")]
		public delegate void CameraViewChangedHandler(Camera3D newCameraViewPoint, View3D view, LightningChart chart);

		#endregion
	}
}
