using System;
using System.Xml.Serialization;

namespace ElvaRo.WPF.Charting
{
	/// <summary> Defines custom result table content format in View2D. </summary>
	public class ViewXYDataCursorResultTableFormatEventArgs : ChartEventArgs
	{
		/// <summary> Pointed cursor's X value. </summary>
		public double X;
		/// <summary> Pointed cursor's Y value. </summary>
		public double Y;
		/// <summary> Cursor coordinate X. </summary>
		public double PointerCoordX;
		/// <summary> Cursor coordinate Y. </summary>
		public double PointerCoordY;
		/// <summary> Pointed cursor's index in primary data array. </summary>
		public long PrimaryDataIndex;
		/// <summary> Pointed cursor's index in secondary data array. </summary>
		public long SecondaryDataIndex;
		/// <summary> Pointed cursor's color. </summary>
		public System.Windows.Media.Color Color;
		/// <summary> Pointed cursor's value (Intensity, Z-Value) </summary>
		public double Value;
		/// <summary> Related series. </summary>
		public ChartNode Series;
		/// <summary> Content shown in result table. Assign custom string as it's value </summary>
		public string ResultContent;
	}

	/// <summary> Defines custom result table content format in View3D. </summary>
	public class View3DDataCursorResultTableFormatEventArgs : ChartEventArgs
	{
		/// <summary> Pointed cursor's X value. </summary>
		public double X;
		/// <summary> Pointed cursor's Y value. </summary>
		public double Y;
		/// <summary> Pointed cursor's Z value. </summary>
		public double Z;
		/// <summary> Related series. </summary>
		public ChartNode Series;
		/// <summary> Content shown in result table. Assign custom string as it's value </summary>
		public string ResultContent;
	}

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

	/// <summary> Defines custom result table content format in ViewSmith, when DataCursor pointed to specific Smith series. </summary>
	public class ViewSmithDataCursorResultTableFormatEventArgs : ChartEventArgs
	{
		/// <summary> Pointed cursor's real (resistance) value. </summary>
		public double Re;
		/// <summary> Pointed cursor's imagine (reactance) value. </summary>
		public double Im;
		/// <summary> Pointed cursor's tag value. Used to specifically identity measurements. </summary>
		public Object Tag;
		/// <summary> Pointed cursor's data index. </summary>
		public int Index;
		/// <summary> Related series. </summary>
		public ChartNode Series;
		/// <summary> Content shown in result table. Assign custom string as it's value </summary>
		public string ResultContent;
	}

}
