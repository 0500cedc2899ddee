// LightningChart: a member that nothing calls: moved verbatim from LightningChart.YAxesAndMapFooter.cs
// (UpdateYAxisFormatByRange). Private, no override/handler/event use; no file in 015/023 (nor XAML) calls it (008's twin
// LanneRen.VerticalBars ibiug has no caller either), and AxisY.m_strFormatLabels*/CalculateTickDistanceInDataUnits/
// ApplyVariableAutoFormatter are declared in no part. Kept out of the build (exclude.txt); the README names them as
// uncalled members on names no part declares.
using System;
using System.Collections.Generic;

namespace ElvaRo.WPF.Charting
{
	public sealed partial class LightningChart : System.Windows.Controls.ContentControl
	{
		private void UpdateYAxisFormatByRange( ElvaRo.WPF.Charting.Axes.AxisY axis )
		{
			// An explicit label format takes priority, so nothing is changed.
			if( !string.IsNullOrEmpty( axis.m_strFormatLabels ) )
			{
				return;
			} 
			if( axis.m_bAutoFormatLabels )
			{
				string str = global::tawgm.rbqwg(75389);
				double Min = 0.0;
				axis.GetGraphSegmentTopAndHeight(out float top, out float height );
				double percentageOfCanvasVisible = axis.CalculateTickDistanceInDataUnits(
					height, out int nPixelsTall,
						this.rbjbe );
				axis.ApplyVariableAutoFormatter( percentageOfCanvasVisible,
						ref str, ref Min, double.NaN );
				// The auto formatter fills the unformatted string, which then becomes the active
				// format.
				axis.m_strFormatLabels = axis.m_strFormatLabelsNotAutoFormatted;
			}
			else
			{
				axis.m_strFormatLabelsNumber = axis.m_strLabelsNumberFormat;
				axis.m_strFormatLabelsTime = axis.m_strLabelsTimeFormat;
				switch( axis.m_valueType )
				{
					case AxisValueType.Time:
					case AxisValueType.DateTime:
					{
						axis.m_strFormatLabels = axis.m_strLabelsTimeFormat;
						break;
					} 
					// Map coordinate types keep their current format string.
					case AxisValueType.MapCoordsDegrees:
					case AxisValueType.MapCoordsDegNESW:
					case AxisValueType.MapCoordsDegMinSecNESW:
					case AxisValueType.MapCoordsDegPadMinSecNESW:
					{
						break;
					}
					case AxisValueType.Number:
					default:
					{
						axis.m_strFormatLabels = axis.m_strLabelsNumberFormat;
						break;
					} 
				} 
			} 
		}
	}
}
