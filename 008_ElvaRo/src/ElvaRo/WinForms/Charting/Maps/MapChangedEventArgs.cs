using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF;
using ElvaRo.WinForms.Charting;
using ElvaRo;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows.Media;
using System.Windows;
using System;

namespace ElvaRo.WinForms.Charting.Maps
{
	public class MapChangedEventArgs : ChartEventArgs
	{
		public string OldMapName = "";
		public string NewMapName = "";
	}
}
