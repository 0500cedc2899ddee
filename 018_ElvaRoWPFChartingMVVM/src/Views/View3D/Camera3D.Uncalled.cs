// Out of the build: first-commit members of Camera3D.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using Microsoft.Win32;
using SharpDX;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using static ElvaRo.WPF.ChartingMVVM.Extensions.Extensions;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
	public partial class Camera3D
	{
	}
}
