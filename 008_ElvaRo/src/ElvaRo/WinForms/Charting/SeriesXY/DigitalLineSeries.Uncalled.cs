// DigitalLineSeries.cs: a first-commit repeat kept out of the build (the README lists this file), moved verbatim.
// DigitalLineSeriesCoordinateSolveResult stands twice in the first commit: here (properties, namespace .SeriesXY) and in Droplets.cs
// (public fields with descriptions, namespace ElvaRo.WinForms.Charting; the same as 011 TypeDefinitions.cs and 016/015/018 LineSeriesAlgorithms).
// The built copy is Droplets.cs's: the first-commit readers (LanneRen.CursorTrackAndHighLow/.37, 011 LanneRen.29, LightningChart.30, SeriesEventMarker) name it.
using System;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
	[Serializable]
	public struct DigitalLineSeriesCoordinateSolveResult
	{
		public float NearestX { get; set; }
		public float CoordTop { get; set; }
		public float CoordBottom { get; set; }
		public long PointCount { get; set; }
		/// <summary>
		/// Describes the result of solving calculation.
		/// </summary>
		public LineSeriesSolveStatus SolveStatus { get; set; }
		public long MinIndex { get; set; }
	}
}
