using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using Xunit;

namespace ElvaRo.WinForms.Charting.Tests
{
	// The rules the jobs rest on: axis scaling and value-to-pixel conversion, series data and
	// bounds, legend layout, and the licence's unlicensed path. (The export format choice is not
	// reachable here: SaveToFile takes the format from the extension only after the device check,
	// and matches it against hidden strings (LanneRen.5 ibijf); zoom and pan ranges need the graph
	// area and axis widths that only a drawn frame lays out.)
	public class ChartRuleTests
	{
		// An XY chart 600 px wide with fixed margins 50/20/50/30: the graph spans x 50..549.
		private static LightningChart NewXYChart()
		{
			LightningChart chart = ChartJobTests.NewChart(ActiveView.ViewXY);
			chart.ViewXY.AxisLayout.AutoAdjustMargins = false;
			chart.ViewXY.Margins = new Padding(50, 20, 50, 30);
			// The frame's first step stores the client size (LanneRen.3: when none is stored yet);
			// a chart on no form runs no frame, so the test takes that step itself.
			chart.SetClientSize(600, 400);
			return chart;
		}

		[Theory]
		// Linear, logarithmic (the geometric mean sits mid-graph) and reversed scales.
		[InlineData(ScaleType.Linear, false, 0, 100, 50, 299.5)]
		[InlineData(ScaleType.Logarithmic, false, 1, 10000, 100, 299.5)]
		[InlineData(ScaleType.Linear, true, 0, 100, 0, 549)]
		public void XAxis_ValueToCoord_AcrossTheGraph(ScaleType scale, bool reversed, double min, double max, double value, double coord)
		{
			using (LightningChart chart = NewXYChart())
			{
				AxisX x = chart.ViewXY.XAxes[0];
				x.ScaleType = scale;
				x.Reversed = reversed;
				x.SetRange(min, max);

				Assert.Equal(coord, x.ValueToCoordD(value, false), 3);
				// Back from the pixel: within one pixel of the value's coordinate (no range check: the
				// graph's area rectangles are laid out by a frame, which needs a shown, licensed chart).
				Assert.True(x.CoordToValue((int)coord, out double back, false, false));
				Assert.InRange(x.ValueToCoordD(back, false), coord - 1, coord + 1);
			}
		}

		[Fact]
		public void Axis_SetRange_OrdersSwappedEnds()
		{
			using (LightningChart chart = NewXYChart())
			{
				AxisY y = chart.ViewXY.YAxes[0];
				y.SetRange(40, -10);
				Assert.Equal(-10, y.Minimum);
				Assert.Equal(40, y.Maximum);
			}
		}

		[Fact]
		public void SampleDataSeries_XBounds_FromTimeStampAndFrequency()
		{
			using (LightningChart chart = NewXYChart())
			{
				ViewXY view = chart.ViewXY;
				SampleDataSeries series = new SampleDataSeries(view, view.XAxes[0], view.YAxes[0]) { FirstSampleTimeStamp = 2, SamplingFrequency = 4 };
				series.AddSamples(new double[] { 1, 7, -3, 2, 0, 0, 0, 0, 5 }, false);

				Assert.True(series.GetXMinMax(out double xMin, out double xMax));
				Assert.Equal(2, xMin);
				Assert.Equal(4, xMax);
				// Samples at x 2.25 .. 2.75 are 7, -3, 2.
				Assert.True(series.GetMinMaxFromXRange(out double yMin, out double yMax, 2.2, 2.8, false));
				Assert.Equal(-3, yMin);
				Assert.Equal(7, yMax);
			}
		}

		[Fact]
		public void PointLineSeries_AddPoints_AppendsAndBoundsFollow()
		{
			using (LightningChart chart = NewXYChart())
			{
				ViewXY view = chart.ViewXY;
				PointLineSeries series = new PointLineSeries(view, view.XAxes[0], view.YAxes[0]);
				series.Points = new[] { new SeriesPoint(0, 1), new SeriesPoint(1, 5) };
				series.AddPoints(new[] { 2.0, 3.0 }, new[] { -4.0, 2.0 }, false);

				Assert.Equal(new[] { 0.0, 1, 2, 3 }, series.GetXValues());
				Assert.True(series.GetXMinMax(out double xMin, out double xMax));
				Assert.Equal(0, xMin);
				Assert.Equal(3, xMax);
				Assert.True(series.GetMinMaxFromXRange(out double yMin, out double yMax, 0.5, 3, false));
				Assert.Equal(-4, yMin);
				Assert.Equal(5, yMax);
			}
		}

		[Fact]
		public void HighLowSeries_MinMaxFromXRange_NothingRightOfTheData()
		{
			using (LightningChart chart = NewXYChart())
			{
				ViewXY view = chart.ViewXY;
				HighLowSeries series = new HighLowSeries(view, view.XAxes[0], view.YAxes[0]);
				series.Points = new[] { new HighLowSeriesPoint(0, 5, 1), new HighLowSeriesPoint(1, 8, -2) };

				Assert.True(series.GetMinMaxFromXRange(out double yMin, out double yMax, 0, 1, false));
				Assert.Equal(-2, yMin);
				Assert.Equal(8, yMax);
				// A range right of every point holds none of them.
				Assert.False(series.GetMinMaxFromXRange(out yMin, out yMax, 2, 3, false));
			}
		}

		// Legend layout as the chart's GDI frame runs it (DrawXYChartGDI → CalculateLegendBoxesLayoutsGDI):
		// the chart's GDI device measures the texts (gtawf.dyclq, the measurer ibigr hands on), the box
		// gets its layout record as LanneRen.13 ibiqo makes it, and the calculator sizes the box, places
		// it and collects the view's legend margins. The frame runs only for a licensed chart (LanneRen.3
		// tests lmthp.Status), so the test takes its steps behind that gate: what is under test is
		// LegendBoxLayoutCalculator, not ibiqo's scaling or the frame's own calls. Four series; a checkbox of
		// checkBoxSize px sets the row height, so the grid does not hang on the fonts installed.
		private const int LegendGap = 4; // GetScaledPadding() at a DPI factor of 1

		private static LegendBoxXY MeasureLegend(LightningChart chart, LegendBoxLayout layout, int checkBoxSize)
		{
			ViewXY view = chart.ViewXY;
			for (int i = 0; i < 4; i++)
				view.PointLineSeries.Add(new PointLineSeries(view, view.XAxes[0], view.YAxes[0]));
			LegendBoxXY box = view.LegendBoxes[0];
			box.Layout = layout;
			box.ShowIcons = false;
			box.CheckBoxSize = checkBoxSize;
			box.Shadow.Visible = false;

			var device = new gtawf(new global::gtawb(chart, default, null), chart);
			var measure = (LightningChart.dgjsu)Delegate.CreateDelegate(typeof(LightningChart.dgjsu), device, "dyclq");
			box.natnk = new global::LegendBoxLayout(box, LegendGap, measure, -1);
			Assert.True(chart.m_legendBoxLayoutCalculator.MeasureLegendBox(measure, chart.lmtct, chart.lmtcs, LegendGap, view, box, 0));
			return box;
		}

		[Theory]
		// 200 px rows, each column wider than a quarter of the 600 x 400 chart: the span layouts wrap
		// into a 2 x 2 grid, the plain ones keep one row or one column.
		[InlineData(LegendBoxLayout.Vertical, 1, 4)]
		[InlineData(LegendBoxLayout.Horizontal, 4, 1)]
		[InlineData(LegendBoxLayout.HorizontalRowSpan, 2, 2)]
		[InlineData(LegendBoxLayout.VerticalColumnSpan, 2, 2)]
		public void Legend_Measure_GridFollowsTheLayout(LegendBoxLayout layout, int columns, int rows)
		{
			using (LightningChart chart = NewXYChart())
			{
				LegendBoxXY box = MeasureLegend(chart, layout, 200);

				Assert.Equal(columns, box.natnk.ColumnSpacing);
				Assert.Equal(rows, box.natnk.ItemSpacing);
				// The cells, a gap between cells and on the outer sides, the border on both sides.
				int border = 2 * box.BorderWidth;
				Assert.Equal(2 * LegendGap + rows * 200 + border, box.Height);
				Assert.InRange(box.Width - (2 * LegendGap + columns * box.natnk.TitleSpacing + (columns - 1) * LegendGap + border), -columns, columns);
			}
		}

		[Theory]
		[InlineData(LegendBoxPositionXY.TopRight)]
		[InlineData(LegendBoxPositionXY.BottomLeft)]
		[InlineData(LegendBoxPositionXY.RightCenter)]
		[InlineData(LegendBoxPositionXY.Manual)]
		public void Legend_DockedBox_SitsAtItsSideAndReservesItsMargin(LegendBoxPositionXY position)
		{
			using (LightningChart chart = NewXYChart())
			{
				chart.ViewXY.AutoSpaceLegendBoxes = true;
				LegendBoxXY box = MeasureLegend(chart, LegendBoxLayout.Vertical, 40);
				box.Position = position;
				var calculator = chart.m_legendBoxLayoutCalculator;
				calculator.UpdatePosition(chart, box, LegendGap);
				calculator.UpdateLegendMargins(chart.ViewXY);

				// Position x, y, then the margins top, right, bottom, left; a manual box reserves none.
				int w = box.Width, h = box.Height, b = box.BorderWidth;
				int[] expected =
					position == LegendBoxPositionXY.TopRight ? new[] { 600 - w, 0, h + 2 * b, 0, 0, 0 } :
					position == LegendBoxPositionXY.BottomLeft ? new[] { 0, 400 - h, 0, 0, h + 2 * b, 0 } :
					position == LegendBoxPositionXY.RightCenter ? new[] { 600 - w, 200 - h / 2, 0, w, 0, 0 } :
					new[] { 0, 0, 0, 0, 0, 0 };
				Assert.Equal(expected, new[] { box.natnk.MarginLeft, box.natnk.MarginTop, (int)calculator.LegendMarginTop, (int)calculator.LegendMarginRight, (int)calculator.LegendMarginBottom, (int)calculator.LegendMarginLeft });
			}
		}

		[Fact]
		public void Legend_SegmentDockedBox_IndexPastTheSegments_ReservesTheFirstSegmentsMargin()
		{
			// Segmented Y axes, the default segment and one more, a box docked over segment index
			// 2: like the Stacked layout, the index falls back to the first segment's graph margin.
			using (LightningChart chart = NewXYChart())
			{
				ViewXY view = chart.ViewXY;
				view.AutoSpaceLegendBoxes = true;
				view.AxisLayout.YAxesLayout = YAxesLayout.Segmented;
				view.AxisLayout.Segments.Add(new YAxisSegment(view.AxisLayout));
				LegendBoxXY box = MeasureLegend(chart, LegendBoxLayout.Vertical, 40);
				box.Position = LegendBoxPositionXY.SegmentTopLeft;
				box.SegmentIndex = 2;
				var calculator = chart.m_legendBoxLayoutCalculator;
				calculator.UpdateLegendMargins(view);

				Assert.Equal(new float[] { box.Height + 2 * box.BorderWidth, 0 }, calculator.GraphTopMargins);
			}
		}

		[Fact]
		public void Licence_NoDeploymentKeyPasses()
		{
			// No key is made: any non-empty key is refused and the chart stays unlicensed.
			Assert.Throws<ArgumentException>(() => LightningChart.SetDeploymentKey("ANY-KEY"));
			Assert.False(LightningChart.HasDeploymentKeyBeenSet());
		}

		[Fact]
		public void XY_OptimizePolygon_KeepsARepeatedPointInsideTheGraphOnce()
		{
			// The graph spans x 50..549, y 20..369. The polygon's last point only closes it and is
			// not visited, so (100,100) (100,100) (200,100) (200,200) leave three distinct corners.
			using (LightningChart chart = NewXYChart())
			{
				MethodInfo optimize = typeof(LightningChart).GetMethod("OptimizePolygon", BindingFlags.Instance | BindingFlags.NonPublic);
				Type pointType = optimize.GetParameters()[0].ParameterType.GetElementType();
				float[,] xy = { { 100, 100 }, { 100, 100 }, { 200, 100 }, { 200, 200 }, { 100, 100 } };
				Array points = Array.CreateInstance(pointType, xy.GetLength(0));
				for (int i = 0; i < points.Length; i++)
					points.SetValue(Activator.CreateInstance(pointType, xy[i, 0], xy[i, 1]), i);

				Array kept = (Array)optimize.Invoke(chart, new object[] { points });

				Assert.Equal(3, kept.Length);
				FieldInfo x = pointType.GetField("X");
				FieldInfo y = pointType.GetField("Y");
				Assert.Equal(new[] { 100f, 200f, 200f }, new[] { (float)x.GetValue(kept.GetValue(0)), (float)x.GetValue(kept.GetValue(1)), (float)x.GetValue(kept.GetValue(2)) });
				Assert.Equal(new[] { 100f, 100f, 200f }, new[] { (float)y.GetValue(kept.GetValue(0)), (float)y.GetValue(kept.GetValue(1)), (float)y.GetValue(kept.GetValue(2)) });
			}
		}

		[Fact]
		public void AreaSeries_LoadFromCSV_LineWithThreeFields_ReportsFailure()
		{
			string file = Path.GetTempFileName();
			try
			{
				File.WriteAllText(file, "X Value,Y Value\n1,2,3\n");
				using (LightningChart chart = NewXYChart())
				{
					ViewXY view = chart.ViewXY;
					AreaSeries area = new AreaSeries(view, view.XAxes[0], view.YAxes[0]);
					Assert.False(area.LoadFromCSV(file, SeparatorCSV.Comma));
				}
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void Triggering_SeriesTypeChangedWhileASeriesIsHeld_TakesTheSameIndexInTheNewList()
		{
			using (LightningChart chart = NewXYChart())
			{
				ViewXY view = chart.ViewXY;
				AxisX x = view.XAxes[0];
				view.PointLineSeries.Add(new PointLineSeries(view, x, view.YAxes[0]));
				view.SampleDataSeries.Add(new SampleDataSeries(view, x, view.YAxes[0]));
				x.Triggering.TriggerSeriesType = TriggeringSeriesType.PointLineSeries;
				x.Triggering.TriggerLineSeriesIndex = 0;

				x.Triggering.TriggerSeriesType = TriggeringSeriesType.SampleDataSeries;

				Assert.Equal(0, x.Triggering.TriggerLineSeriesIndex);
			}
		}

		[Fact]
		public void ValueRangePalette_StepsAssignedTheirOwnList_KeepsTheSteps()
		{
			ValueRangePalette palette = new ValueRangePalette();
			int count = palette.Steps.Count;
			Assert.Equal(4, count);

			palette.Steps = palette.Steps;

			Assert.Equal(count, palette.Steps.Count);
		}

		[Fact]
		public void RegionOptions_LabelStyleAssignedItself_StaysUndisposed()
		{
			// Assigning the style a region options object already holds (as a binding or a property
			// grid does) must not dispose it and then keep it in use.
			using (ElvaRo.WinForms.Charting.Maps.RegionOptions options = new ElvaRo.WinForms.Charting.Maps.RegionOptions())
			{
				ElvaRo.WinForms.Charting.Maps.MapItemTitle style = options.LabelStyle;
				options.LabelStyle = style;

				Assert.Same(style, options.LabelStyle);
				Assert.False(style.m_bIsDisposed);
			}
		}

		[Fact]
		public void LineCollection_Cleared_GetSegmentsAtPointFindsNone()
		{
			using (LightningChart chart = NewXYChart())
			{
				ViewXY view = chart.ViewXY;
				LineCollection lines = new LineCollection(view, view.XAxes[0], view.YAxes[0]);
				view.LineCollections.Add(lines);
				lines.Lines = new[] { new SegmentLine(0, 0, 10, 10) };
				lines.Clear();

				Assert.Empty(lines.GetSegmentsAtPoint(300, 200, false));
			}
		}

		private sealed class SelfRemoving : IDisposable
		{
			public List<IDisposable> Owner;
			public void Dispose() { Owner.Remove(this); }
		}

		private sealed class Counting : IDisposable
		{
			public int Disposals;
			// A second Dispose means the loop stepped back onto this item again; throwing ends
			// what would otherwise loop forever.
			public void Dispose() { if (++Disposals > 1) throw new InvalidOperationException("disposed twice"); }
		}

		[Fact]
		public void DisposeAllAndClear_AnItemThatRemovesItself_DisposesEveryOtherItemOnce()
		{
			var list = new List<IDisposable>();
			var first = new SelfRemoving { Owner = list };
			var second = new Counting();
			var third = new Counting();
			list.Add(first);
			list.Add(second);
			list.Add(third);

			ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear(list);

			Assert.Equal(1, second.Disposals);
			Assert.Equal(1, third.Disposals);
			Assert.Empty(list);
		}
	

		[Fact]
		public void PolarSeries_LoadFromCSV_LineWithThreeFields_ReportsFailure()
		{
			string file = Path.GetTempFileName();
			try
			{
				File.WriteAllText(file, "Angle,Amplitude\n1,2,3\n");
				using (LightningChart chart = ChartJobTests.NewChart(ActiveView.ViewPolar))
				{
					var view = chart.ViewPolar;
					var series = new ElvaRo.WinForms.Charting.SeriesPolar.PointLineSeriesPolar(view, view.Axes[0]);
					Assert.False(series.LoadFromCSV(file, SeparatorCSV.Comma));
				}
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void PointLineSeries_ErrorPoints_LoadFromCSV_ReadsWhatSaveToCSVWrote()
		{
			string file = Path.Combine(Path.GetTempPath(), "pointline-errorpoints.csv");
			using (LightningChart chart = NewXYChart())
			{
				ViewXY view = chart.ViewXY;
				PointLineSeries saved = new PointLineSeries(view, view.XAxes[0], view.YAxes[0]) { PointsType = PointsType.ErrorPoints };
				saved.PointsWithErrors = new[] { new SeriesErrorPoint(1, 2, 0.5, 0.25, 1, 2), new SeriesErrorPoint(3, 4, 1, 1, 0.5, 0.5) };
				Assert.True(saved.SaveToCSV(file, SeparatorCSV.Comma));

				PointLineSeries loaded = new PointLineSeries(view, view.XAxes[0], view.YAxes[0]) { PointsType = PointsType.ErrorPoints };
				Assert.True(loaded.LoadFromCSV(file, SeparatorCSV.Comma));
				SeriesErrorPoint[] points = loaded.PointsWithErrors;
				Assert.Equal(2, points.Length);
				Assert.Equal(3, points[1].X);
				Assert.Equal(4, points[1].Y);
				Assert.Equal(0.5, points[0].ErrorXMinus);
				Assert.Equal(0.25, points[0].ErrorXPlus);
				Assert.Equal(1, points[0].ErrorYMinus);
				Assert.Equal(2, points[0].ErrorYPlus);
			}
		}

		[Fact]
		public void SampleDataBlockSeries_SaveToCSV_AfterOldSamplesDeleted_WritesTheLiveSamples()
		{
			string file = Path.Combine(Path.GetTempPath(), "sampledatablock-live.csv");
			using (LightningChart chart = NewXYChart())
			{
				ViewXY view = chart.ViewXY;
				SampleDataBlockSeries series = new SampleDataBlockSeries(view, view.XAxes[0], view.YAxes[0]) { SamplingFrequency = 1 };
				series.AddSamples(new float[] { 1, 2 }, false);
				series.AddSamples(new float[] { 3, 4 }, false);
				series.AddSamples(new float[] { 5, 6 }, false);
				// The first block goes; without compacting, the live data starts at ring block 1.
				series.DeleteSamplesBeforeX(2, false);
				Assert.True(series.SaveToCSV(file, SeparatorCSV.Comma));

				string[] lines = File.ReadAllLines(file);
				Assert.Equal(5, lines.Length);
				double[] expected = { 3, 4, 5, 6 };
				for (int i = 0; i < expected.Length; i++)
					Assert.Equal(expected[i], double.Parse(lines[i + 1].Split(',')[1], System.Globalization.CultureInfo.InvariantCulture));
			}
		}

		[Fact]
		public void ThinBorder_CreatedHidden_ShowsWhenMadeVisible()
		{
			// View3DBase and ViewRoundBase build their margin border as new ThinBorder(this, false).
			ElvaRo.WinForms.Charting.Views.ThinBorder border = new ElvaRo.WinForms.Charting.Views.ThinBorder(null, false);
			Assert.False(border.Visible);
			border.Visible = true;
			Assert.True(border.anglw());
		}

		[Fact]
		public void MeshModel_ClearingModelFile_KeepsTheModel()
		{
			ElvaRo.WinForms.Charting.Views.View3D.MeshModel model = new ElvaRo.WinForms.Charting.Views.View3D.MeshModel();
			model.ModelFile = null;
			Assert.Null(model.ModelFile);
		}

		[Fact]
		public void VolumeModel_FromMissingFolderWithoutChart_ReportsNoNullReference()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			ElvaRo.WinForms.Charting.Views.View3D.VolumeModel model = new ElvaRo.WinForms.Charting.Views.View3D.VolumeModel(folder);
			Assert.NotNull(model);
		}

		[Fact]
		public void RoundToNearestInterval_NegativeValueGoesToTheNearestMultiple()
		{
			// Axis fitting rounds a negative minimum to the major division (AxisXYBase.cs:557).
			Assert.Equal(-10.0, ChartTools.RoundToNearestInterval(-8.0, 5.0));
			Assert.Equal(-5.0, ChartTools.RoundToNearestInterval(-6.0, 5.0));
			Assert.Equal(5.0, ChartTools.RoundToNearestInterval(7.0, 5.0));
		}

		[Fact]
		public void TextToDoubleNumber_BadText_FailsWithNaN()
		{
			// Series import reads cells through this (SeriesBase3D.cs:789) and expects NaN for bad text.
			double d;
			Assert.False(ChartTools.TextToDoubleNumber("abc", '.', out d));
			Assert.True(double.IsNaN(d));
		}

		[Fact]
		public void View3D_PredefinedCamera_HorizontalDragTurnsAboutTheNewViewsUpAxis()
		{
			// Top view, then the default angled view (pitch 20), then a horizontal drag of 0.1 as
			// View3D's mouse handler hands it to the camera: the turn is about the vertical axis, so
			// the pitch stays.
			using (LightningChart chart = ChartJobTests.NewChart(ActiveView.View3D))
			{
				Camera3D camera = chart.View3D.Camera;
				camera.SetPredefinedCamera(PredefinedCamera.TopPerspectiveXZ);
				camera.SetPredefinedCamera(PredefinedCamera.Default);
				var flags = BindingFlags.NonPublic | BindingFlags.Instance;
				MethodInfo begin = typeof(Camera3D).GetMethod("SetHoriz_TargetCoordinate", flags);
				Type double2 = begin.GetParameters()[0].ParameterType;
				begin.Invoke(camera, new[] { Activator.CreateInstance(double2, 0.0, 0.0), (object)1u });
				typeof(Camera3D).GetMethod("SetHoriz_TargetCoordinateAfterDrag", flags).Invoke(camera, new[] { Activator.CreateInstance(double2, 0.1, 0.0), (object)1u });
				Assert.Equal(20, camera.RotationX, 3);
			}
		}

		[Fact]
		public void PointLineSeries3D_MinMaxValues_SkipGapPoints()
		{
			using (LightningChart chart = ChartJobTests.NewChart(ActiveView.View3D))
			{
				var view = chart.View3D;
				PointLineSeries3D series = new PointLineSeries3D(view, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary);
				// The middle point is a gap (X, Y and Z all double.MinValue): it is never drawn and
				// must not pull the minimums down.
				series.Points = new[] { new SeriesPoint3D(-5, 2, 300), new SeriesPoint3D(double.MinValue, double.MinValue, double.MinValue), new SeriesPoint3D(40, 8, 310) };
				view.PointLineSeries3D.Add(series);

				Assert.True(series.GetMinMaxValues(out PointDouble3D min, out PointDouble3D max));
				Assert.Equal(new[] { -5.0, 2, 300 }, new[] { min.X, min.Y, min.Z });
				Assert.Equal(new[] { 40.0, 8, 310 }, new[] { max.X, max.Y, max.Z });
			}
		}

		[Fact]
		public void FreeformPointLineSeries_LoadFromCSV_ReadsWhatSaveToCSVWrote()
		{
			string file = Path.Combine(Path.GetTempPath(), "freeform-points.csv");
			using (LightningChart chart = NewXYChart())
			{
				ViewXY view = chart.ViewXY;
				FreeformPointLineSeries saved = new FreeformPointLineSeries(view, view.XAxes[0], view.YAxes[0]);
				saved.Points = new[] { new SeriesPoint(1, 2), new SeriesPoint(3, 4) };
				Assert.True(saved.SaveToCSV(file, SeparatorCSV.Comma));

				FreeformPointLineSeries loaded = new FreeformPointLineSeries(view, view.XAxes[0], view.YAxes[0]);
				Assert.True(loaded.LoadFromCSV(file, SeparatorCSV.Comma));
				Assert.Equal(2, loaded.m_iPointCount);
				Assert.Equal(3, loaded.Points[1].X);
				Assert.Equal(4, loaded.Points[1].Y);
			}
		}

		[Fact]
		public void SettingsAssignedBackToThemselves_KeepTheirContent()
		{
			// A property grid or a caller that edits the value it read writes the same object back.
			using (LightningChart chart = NewXYChart())
			{
				AxisX axis = chart.ViewXY.XAxes[0];
				List<ScaleBreak> breaks = axis.ScaleBreaks;
				breaks.Add(new ScaleBreak(axis, 20, 30, 5));
				axis.ScaleBreaks = breaks;
				Assert.Single(axis.ScaleBreaks);
				Assert.False(axis.ScaleBreaks[0].m_bIsDisposed);

				var textStyle = new ElvaRo.WinForms.Charting.Annotations.AnnotationTextStyle();
				Font font = new Font(FontFamily.GenericSansSerif, 12f);
				textStyle.Font = font;
				textStyle.Font = textStyle.Font;
				Assert.Same(font, textStyle.Font);
				// A disposed font throws here.
				Assert.True(textStyle.Font.GetHeight() > 0);
			}
		}

		[Fact]
		public void Polar_CursorTitleColour_ForAnIntensityGridSeries_IsItsTitleColour()
		{
			using (LightningChart chart = ChartJobTests.NewChart(ActiveView.ViewPolar))
			{
				var view = chart.ViewPolar;
				var grid = new ElvaRo.WinForms.Charting.SeriesPolar.IntensityGridSeriesPolar(view, view.Axes[0]);
				grid.Title.Color = Color.Orange;
				// The result table's title colour (DataCursor.cs), asked of the polar cursor, which
				// the table takes by default (UseSeriesTitleColor's declared default).
				MethodInfo foreColor = view.DataCursor.GetType().GetMethod("ForeColorDefinition", BindingFlags.NonPublic | BindingFlags.Instance);
				Assert.Equal(grid.Title.m_color, foreColor.Invoke(view.DataCursor, new object[] { grid }));
				Assert.True(view.DataCursor.Results.UseSeriesTitleColor);
			}
		}

		[Fact]
		public void SmithAxis_DragToEnlarge_GrowsAReferenceBelowOne()
		{
			// A reference of 0.5, then a drag over the axis line a tenth of the circle's diameter
			// the enlarging way, as the axis's mouse handler measures it from the press point.
			using (LightningChart chart = ChartJobTests.NewChart(ActiveView.ViewSmith))
			{
				AxisSmith axis = chart.ViewSmith.Axis;
				axis.ReferenceValue = 0.5;
				chart.ViewSmith.m_dCircleDiameter = 200;
				var flags = BindingFlags.NonPublic | BindingFlags.Instance;
				typeof(AxisSmithBase).GetField("m_dRefValueAtDragStart", flags).SetValue(axis, 0.5);
				axis.m_cursorState = AxisRoundBase.CursorState.OverAxis;
				axis.m_eInteraction = UserInteractiveObject.InteractionState.Drag;
				axis.m_iMouseXClick = 100;
				FieldInfo pointer = typeof(LightningChart).GetField("lmtfd", flags);
				pointer.SetValue(chart, Activator.CreateInstance(pointer.FieldType, 80.0, 0.0));
				MethodInfo process = typeof(AxisSmithBase).GetMethod("ProcessUserInteraction", flags);
				var moved = new UserInteractiveDeviceEventArgs(UserInteractiveDeviceButton.Primary, UserInteractiveDeviceButtonState.Pressed, new CoordXY(80, 0), 0, UserInteractiveDeviceEventType.Moved);
				object notOver = Enum.Parse(process.GetParameters()[2].ParameterType, "NotOver");
				process.Invoke(axis, new object[] { moved, UserInteractiveDeviceEventType.Moved, notOver, true, true, false });
				Assert.Equal(0.55, axis.ReferenceValue, 6);
			}
		}

		[Fact]
		public void View3D_HighlightedModel_BlendsFromItsOwnColour()
		{
			using (LightningChart chart = ChartJobTests.NewChart(ActiveView.View3D))
			{
				var model = new ElvaRo.WinForms.Charting.Views.View3D.MeshModel(chart.View3D);
				chart.View3D.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = model;
				// The material the 3D pass draws a model with under the mouse (simple highlighting).
				MethodInfo highlight = typeof(LightningChart).GetMethod("GetHighlightedMaterial", BindingFlags.NonPublic | BindingFlags.Instance);
				Type materialType = highlight.GetParameters()[0].ParameterType;
				FieldInfo emissive = materialType.GetField("m_emissiveColor", BindingFlags.NonPublic | BindingFlags.Instance);
				object plain = Activator.CreateInstance(materialType);
				object red = Activator.CreateInstance(materialType);
				emissive.SetValue(red, emissive.FieldType.GetMethod("FromArgb", new[] { typeof(int), typeof(int), typeof(int), typeof(int) }).Invoke(null, new object[] { 255, 200, 0, 0 }));

				Assert.NotEqual(emissive.GetValue(highlight.Invoke(chart, new[] { plain, model })), emissive.GetValue(highlight.Invoke(chart, new[] { red, model })));
			}
		}

		[Fact]
		public void SmithGrid_NewOwner_MarksTheGridlinesForRebuild()
		{
			using (LightningChart chart = ChartJobTests.NewChart(ActiveView.ViewSmith))
			{
				var grid = new GridOptionsSmith(null);
				grid.m_bIsGridlineSettingsDirty = false;
				Assert.True(grid.ChangeParentChartNode(chart.ViewSmith));
				Assert.True(grid.m_bIsGridlineSettingsDirty);
			}
		}

		[Fact]
		public void Map_FilesWithTheMapExtension_AreMapFiles()
		{
			string file = Path.Combine(Path.GetTempPath(), "world.mcmf");
			File.WriteAllBytes(file, new byte[4]);
			try
			{
				MethodInfo isMapFile = typeof(ElvaRo.WinForms.Charting.Maps.Map).GetMethod("IsMapFile", BindingFlags.NonPublic | BindingFlags.Instance);
				Assert.True((bool)isMapFile.Invoke(new ElvaRo.WinForms.Charting.Maps.Map(), new object[] { file }));
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
