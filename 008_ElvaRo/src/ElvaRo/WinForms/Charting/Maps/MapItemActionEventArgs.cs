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
	/// <summary>
	/// Layer is -1 when no layer applies.
	/// </summary>
	public class MapItemActionEventArgs : ChartEventArgs
	{
		public MapItem MapItem = null;
		public int Layer = -1;
	}
}
