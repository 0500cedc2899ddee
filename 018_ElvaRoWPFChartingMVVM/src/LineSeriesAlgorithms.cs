using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using System.Windows;

/// <summary>
/// Items is null until assigned. Min and Max start at 0.
/// </summary>
internal class CoordinateBucket<T>
{
	internal float Min;
	internal float Max;
	internal T[] Items;
}

namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// Read the coordinates only when SolveStatus is OK; otherwise the fields may hold defaults or
	/// partial values.
	/// </summary>
	[global::System.ComponentModel.Description( "Line series coordinate solver result.")]public struct LineSeriesCoordinateSolveResult
	{
		[global::System.ComponentModel.Description( "Top Y-coordinate at cursor position.")]public float CoordTop;
		[global::System.ComponentModel.Description( "Bottom Y-coordinate at cursor position.")]public float CoordBottom;
		[global::System.ComponentModel.Description( "Nearest X-coordinate.")]public float NearestX;
		[global::System.ComponentModel.Description( "Minimum data point index.")]public int MinIndex;
		[global::System.ComponentModel.Description( "Data point count for column.")]public int PointCount;
		[global::System.ComponentModel.Description( "Solve status. Use result coordinates only if SolveStatus is OK.")]public global::ElvaRo.WPF.ChartingMVVM.LineSeriesSolveStatus SolveStatus;
		public override string ToString( )
		{
			return "";
		}
	}
	/// <summary>
	/// Same layout as LineSeriesCoordinateSolveResult, but MinIndex and PointCount are long, so
	/// indices above int.MaxValue (2,147,483,647) still fit.
	/// </summary>
	[global::System.ComponentModel.Description( "DigitalLineSeries coordinate solver result.")]public struct DigitalLineSeriesCoordinateSolveResult
	{
		[global::System.ComponentModel.Description( "Top Y-coordinate at cursor position.")]public float CoordTop;
		[global::System.ComponentModel.Description( "Bottom Y-coordinate at cursor position.")]public float CoordBottom;
		[global::System.ComponentModel.Description( "Nearest X-coordinate.")]public float NearestX;
		[global::System.ComponentModel.Description( "Minimum data point index.")]public long MinIndex;
		[global::System.ComponentModel.Description( "Data point count for column.")]public long PointCount;
		[global::System.ComponentModel.Description( "Solve status. Use result coordinates only if SolveStatus is OK.")]public global::ElvaRo.WPF.ChartingMVVM.LineSeriesSolveStatus SolveStatus;
		public override string ToString( )
		{
			return "";
		}
	}
	/// <summary>
	/// NearestDataPointIndex is an int here; the digital variant below widens it to long.
	/// </summary>
	[global::System.ComponentModel.Description( "LineSeries value solve result.")]public struct LineSeriesValueSolveResult
	{
		[global::System.ComponentModel.Description( "Nearest X value of the searched X value.")]public double NearestX;
		[global::System.ComponentModel.Description( "Nearest data point index of the searched X value. Note that e.g. in real-time examples this is only valid when there is no data added to series.")]public int NearestDataPointIndex;
		[global::System.ComponentModel.Description( "Min Y value on the searched X value.")]public double YMin;
		[global::System.ComponentModel.Description( "Max Y value on the searched X value.")]public double YMax;
		[global::System.ComponentModel.Description( "Solve status. Use result values only if SolveStatus is OK.")]public global::ElvaRo.WPF.ChartingMVVM.LineSeriesSolveStatus SolveStatus;
		public override string ToString( )
		{
			return "";
		}
	}
	/// <summary>
	/// Mirrors LineSeriesValueSolveResult with a long NearestDataPointIndex, for series that can
	/// exceed the int range.
	/// </summary>
	[global::System.ComponentModel.Description( "DigitalLineSeries value solve result.")]public struct DigitalLineSeriesValueSolveResult
	{
		[global::System.ComponentModel.Description( "Nearest X value of the searched X value.")]public double NearestX;
		[global::System.ComponentModel.Description( "Nearest data point index of the searched X value. Note that e.g. in real-time examples this is only valid when there is no data added to series.")]public long NearestDataPointIndex;
		[global::System.ComponentModel.Description( "Min Y value on the searched X value.")]public double YMin;
		[global::System.ComponentModel.Description( "Max Y value on the searched X value.")]public double YMax;
		[global::System.ComponentModel.Description( "Solve status. Use result values only if SolveStatus is OK.")]public global::ElvaRo.WPF.ChartingMVVM.LineSeriesSolveStatus SolveStatus;
		public override string ToString( )
		{
			return "";
		}
	}
}
