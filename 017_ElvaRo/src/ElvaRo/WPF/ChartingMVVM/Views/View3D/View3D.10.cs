using System;
using System.ComponentModel; 
using System.Windows;
using System.Xml.Schema;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Axes; 
namespace ElvaRo.WPF.ChartingMVVM.Views.View3D 
{ 
	#region View3D 
	/// <summary> 
	/// 3D view class. 
	/// </summary>
	[Serializable]
	[Description("3D view class.")] 
	public partial class View3D : View3DBase 
	{
		/// <summary>
		/// Delegate for CameraViewChanged event.
		/// </summary>
		[Description("Delegate for CameraViewChanged event.")]
		public delegate void CameraViewChangedHandler(Camera3D newCameraViewPoint, View3D view, LightningChart chart);
		
		/// <summary>
		/// Delegate for DimensionsChanged event
		/// </summary>
		[Description("Delegate for DimensionsChanged event")]
		public delegate void DimensionsChangedHandler(double newWidth, double newHeight, double newDepth, View3D view, LightningChart chart);
	}
	#endregion 

} 
