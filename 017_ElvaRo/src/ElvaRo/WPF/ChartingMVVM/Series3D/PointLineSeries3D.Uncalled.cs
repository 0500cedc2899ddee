// Out of the build: first-commit members of PointLineSeries3D.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere (MouseButtons, SeriesBase3D.UserInteractiveUpdate).
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.IO;
using System.ComponentModel;
using System.Windows;

using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

using SharpDX;
using System.Threading.Tasks;

namespace ElvaRo.WPF.ChartingMVVM.Series3D
{
	public partial class PointLineSeries3D
	{
        internal override bool UserInteractiveUpdate(UserInteractiveDeviceEventArgs devArgs, UserInteractiveDeviceEventType eventType, Ray ray, MouseButtons button)
        {
            return base.UserInteractiveUpdate(devArgs, eventType, ray, button);
        }
	}
}
