using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.SeriesXY;
using System.Collections.Generic;
using System.Windows.Media.Media3D;

/// <summary>
/// Values starts empty; Location, Width and Depth start at 0.
/// </summary>
internal class BarGroup3D
{
	// Fields that this class reads and writes and that none of its files declared.
	internal double m_dSumValue;
	internal double m_dWidth;

	internal double Location;
	internal double Width;
	internal double Depth;
	internal List<BarSeriesValue3D> Values = new List<BarSeriesValue3D>();
}
