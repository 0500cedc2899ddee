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
	public class ConversionStateChangedEventArgs : ChartEventArgs
	{
		/// <summary>
		/// Counter giving information concerning how many objects are being processed.
		/// This can be used together with ProcessStateChanged event to show progress status bar.
		/// </summary>
		public int ConversionCounter = 0;
		/// <summary>
		/// Status text giving information what is being processed.
		/// </summary>
		public String Status;

		/// <summary>
		/// Conversion progress information.
		/// </summary>
		public MapConverter.ConversionProgress Progress = MapConverter.ConversionProgress.Done;
	}
}
