using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Threading;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo.RenderingDefinitions;
using SharpDX.Direct3D;
using DXMatrix = SharpDX.Matrix;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using ElvaRo.WPF.Charting.Views.ViewXY;
using Vector = SharpDX.Vector3;
using Vector4 = SharpDX.Vector4;
using Rectangle = SharpDX.Rectangle;

namespace ElvaRo.WPF.Charting.Views.View3D
{
    /// <summary>
    /// 3D view class.
    /// </summary>
    public partial class View3D : View3DBase
    {
        /// <summary>
        ///  Delegate for DimensionsChanged event
        /// </summary>
        [Description("Delegate for DimensionsChanged event")]
        public delegate void DimensionsChangedHandler(double newWidth, double newHeight, double newDepth, View3D view, LightningChart chart);

        /// <summary>
        /// Delegate for CameraViewChanged event.
        /// </summary>
        [Description("Delegate for CameraViewChanged event.")]
        public delegate void CameraViewChangedHandler(Camera3D newCameraViewPoint, View3D view, LightningChart chart);

    }
}
