using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.WinForms.Charting.SeriesSmith;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewPie3D;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using Xunit;

namespace ElvaRo.WinForms.Charting.Tests
{
	// One test a job, through the chart as examples/WinFormsChartExample puts it on a form: a new
	// LightningChart, the view picked with ActiveView, series added, then the public member.
	public class ChartJobTests
	{
		internal static LightningChart NewChart(ActiveView view)
		{
			LightningChart chart = new LightningChart();
			chart.Size = new Size(600, 400);
			chart.ActiveView = view;
			return chart;
		}

		[Fact]
		public void XY_ZoomToFit_CoversTheSeriesData()
		{
			using (LightningChart chart = NewChart(ActiveView.ViewXY))
			{
				ViewXY view = chart.ViewXY;
				PointLineSeries line = new PointLineSeries(view, view.XAxes[0], view.YAxes[0]);
				line.Points = new[] { new SeriesPoint(-20, 5), new SeriesPoint(10, -40), new SeriesPoint(250, 70) };
				view.PointLineSeries.Add(line);

				view.ZoomToFit();

				Assert.Equal(-20, view.XAxes[0].Minimum, 6);
				Assert.Equal(250, view.XAxes[0].Maximum, 6);
				Assert.True(view.YAxes[0].Minimum <= -40 && view.YAxes[0].Maximum >= 70);
			}
		}

		[Fact]
		public void XY_SaveToStream_StopsAtTheMissingDevice()
		{
			// Direct3D is not on this machine: the chart's own check reports the missing device
			// and the save gives false with nothing written.
			using (Form form = new Form { ClientSize = new Size(600, 400) })
			using (LightningChart chart = NewChart(ActiveView.ViewXY))
			{
				chart.Dock = DockStyle.Fill;
				form.Controls.Add(chart);
				ViewXY view = chart.ViewXY;
				view.PointLineSeries.Add(new PointLineSeries(view, view.XAxes[0], view.YAxes[0]) { Points = new[] { new SeriesPoint(0, 0), new SeriesPoint(10, 10) } });
				List<MessageType> messages = new List<MessageType>();
				chart.ChartMessage += info => messages.Add(info.MessageType);
				form.Show();
				Application.DoEvents();

				using (MemoryStream stream = new MemoryStream())
				{
					Assert.False(chart.SaveToStream(stream, TargetImageFormat.Png));
					Assert.Equal(0, stream.Length);
				}
				Assert.Contains(MessageType.MissingRenderDevice, messages);
			}
		}

		[Fact]
		public void Print_And_PrintPreview_StopAtTheMissingDevice()
		{
			// Direct3D is not on this machine: the chart's print members run its own device check,
			// which reports the missing device once a call, and return without a dialog or a page.
			using (Form form = new Form { ClientSize = new Size(600, 400) })
			using (LightningChart chart = NewChart(ActiveView.ViewXY))
			{
				chart.Dock = DockStyle.Fill;
				form.Controls.Add(chart);
				List<MessageType> messages = new List<MessageType>();
				chart.ChartMessage += info => messages.Add(info.MessageType);
				form.Show();
				Application.DoEvents();
				messages.Clear();

				chart.PrintPreview();
				chart.Print();

				Assert.Equal(2, messages.FindAll(type => type == MessageType.MissingRenderDevice).Count);
			}
		}

		[Fact]
		public void Theme_Dark_GivesTheLineSeriesThePaletteForABlackBackground()
		{
			using (LightningChart chart = NewChart(ActiveView.ViewXY))
			{
				ViewXY view = chart.ViewXY;
				PointLineSeries first = new PointLineSeries(view, view.XAxes[0], view.YAxes[0]);
				PointLineSeries second = new PointLineSeries(view, view.XAxes[0], view.YAxes[0]);
				view.PointLineSeries.Add(first);
				view.PointLineSeries.Add(second);

				chart.ColorTheme = ColorTheme.LightGray;
				chart.ColorTheme = ColorTheme.Dark;

				// One palette entry a series, in the order the series stand.
				Assert.Equal(DefaultColors.SeriesForBlackBackground[0].ToArgb(), first.LineStyle.Color.ToArgb());
				Assert.Equal(DefaultColors.SeriesForBlackBackground[1].ToArgb(), second.LineStyle.Color.ToArgb());
			}
		}

		[Fact]
		public void View3D_SeriesBounds_FollowAddedPoints()
		{
			using (LightningChart chart = NewChart(ActiveView.View3D))
			{
				var view = chart.View3D;
				PointLineSeries3D series = new PointLineSeries3D(view, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary);
				series.Points = new[] { new SeriesPoint3D(-5, 2, 300), new SeriesPoint3D(40, 8, 310) };
				view.PointLineSeries3D.Add(series);

				Assert.True(series.GetMinMaxValues(out PointDouble3D min, out PointDouble3D max));
				Assert.Equal(new[] { -5.0, 2, 300 }, new[] { min.X, min.Y, min.Z });
				Assert.Equal(new[] { 40.0, 8, 310 }, new[] { max.X, max.Y, max.Z });
				// The cached range is dropped when points are added.
				series.AddPoints(new[] { new SeriesPoint3D(100, -1, 305) }, false);
				Assert.True(series.GetMinMaxValues(out min, out max));
				Assert.Equal(-1, min.Y);
				Assert.Equal(100, max.X);
			}
		}

		[Fact]
		public void Polar_AmplitudeBounds_InAnAngleRange()
		{
			using (LightningChart chart = NewChart(ActiveView.ViewPolar))
			{
				var view = chart.ViewPolar;
				PointLineSeriesPolar series = new PointLineSeriesPolar(view, view.Axes[0]);
				series.Points = new[] { new PolarSeriesPoint(0, 10), new PolarSeriesPoint(90, 20), new PolarSeriesPoint(180, 30), new PolarSeriesPoint(270, 5) };
				view.PointLineSeries.Add(series);

				Assert.True(series.GetMinMaxFromAngleRange(out double min, out double max, 45, 200));
				Assert.Equal(20, min);
				Assert.Equal(30, max);
				Assert.False(series.GetMinMaxFromAngleRange(out min, out max, 300, 359));
			}
		}

		[Fact]
		public void Smith_PointsMapOntoTheUnitCircle()
		{
			using (LightningChart chart = NewChart(ActiveView.ViewSmith))
			{
				var view = chart.ViewSmith;
				view.Axis.ReferenceValue = 50;
				PointLineSeriesSmith series = new PointLineSeriesSmith(view, view.Axis);
				series.Points = new[] { new SmithSeriesPoint(50, 0), new SmithSeriesPoint(0, 0), new SmithSeriesPoint(50, 50) };
				view.PointLineSeries.Add(series);

				// Normalised z = 1 is the centre, a short circuit the left edge, z = 1 + 1j the
				// reflection coefficient (1 + 2j) / 5.
				float[][] expected = { new[] { 0f, 0f }, new[] { -1f, 0f }, new[] { 0.2f, 0.4f } };
				for (int i = 0; i < expected.Length; i++)
				{
					PointFloat p = view.Axis.ValueToUCValue(series.Points[i]);
					Assert.Equal(expected[i][0], p.X, 4);
					Assert.Equal(expected[i][1], p.Y, 4);
				}
			}
		}

		[Fact]
		public void Pie3D_ValuesSum_CountsMagnitudesAndSkipsNaN()
		{
			using (LightningChart chart = NewChart(ActiveView.ViewPie3D))
			{
				ViewPie3D view = chart.ViewPie3D;
				view.Values = new PieSliceList
				{
					new PieSlice("a", Color.Red, 3, view, false),
					new PieSlice("b", Color.Blue, -2, view, false),
					new PieSlice("c", Color.Green, double.NaN, view, false),
				};
				Assert.Equal(5, view.m_dValuesSum);
				// addToOwner puts the slice into the view's values.
				new PieSlice("d", Color.Gray, 1, view, true);
				Assert.Equal(4, view.Values.Count);
			}
		}
	}
}
