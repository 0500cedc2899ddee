using System.Xml.Serialization;
using System;

namespace ElvaRo.WinForms.Charting
{
	/// <summary> Defines custom result table content format in ViewPolar, when DataCursor pointed to specific Polar series. </summary>
	public class ViewPolarDataCursorResultTableFormatEventArgs : ChartEventArgs
	{
		/// <summary> Pointed cursor's angle value. </summary>
		public double Angle;
		/// <summary> Pointed cursor's amplitude value. </summary>
		public double Amplitude;
		/// <summary> Pointed cursor's value. </summary>
		public double Value;
		/// <summary> Pointed cursor's index in primary data array. </summary>
		public int PrimaryDataIndex;
		/// <summary> Pointed cursor's index in secondary data array. </summary>
		public int SecondaryDataIndex;
		/// <summary> Related series. </summary>
		public ChartNode Series;
		/// <summary> Content shown in result table. Assign custom string as it's value </summary>
		public string ResultContent;
	}
}
