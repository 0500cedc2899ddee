using System;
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
		public void XY_SaveToStream_WritesThePng()
		{
			using (Form form = new Form { ClientSize = new Size(600, 400) })
			using (LightningChart chart = NewChart(ActiveView.ViewXY))
			{
				chart.Dock = DockStyle.Fill;
				form.Controls.Add(chart);
				ViewXY view = chart.ViewXY;
				view.PointLineSeries.Add(new PointLineSeries(view, view.XAxes[0], view.YAxes[0]) { Points = new[] { new SeriesPoint(0, 0), new SeriesPoint(10, 10) } });
				form.Show();
				Application.DoEvents();

				using (MemoryStream stream = new MemoryStream())
				{
					Assert.True(chart.SaveToStream(stream, TargetImageFormat.Png));
					byte[] bytes = stream.ToArray();
					Assert.True(bytes.Length > 8);
					Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new[] { bytes[0], bytes[1], bytes[2], bytes[3] });
				}
			}
		}

		[Fact]
		public void View3D_ZoomToFit_TakesTheSeriesBounds()
		{
			using (LightningChart chart = NewChart(ActiveView.View3D))
			{
				var view = chart.View3D;
				PointLineSeries3D series = new PointLineSeries3D(view, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary);
				series.Points = new[] { new SeriesPoint3D(-5, 2, 300), new SeriesPoint3D(40, 8, 310) };
				view.PointLineSeries3D.Add(series);

				view.ZoomToFit();

				Assert.True(view.XAxisPrimary3D.Minimum <= -5 && view.XAxisPrimary3D.Maximum >= 40);
				Assert.True(view.ZAxisPrimary3D.Minimum <= 300 && view.ZAxisPrimary3D.Maximum >= 310);
			}
		}

		[Fact]
		public void Polar_SeriesKeepsItsPointsOnTheAxis()
		{
			using (LightningChart chart = NewChart(ActiveView.ViewPolar))
			{
				var view = chart.ViewPolar;
				PointLineSeriesPolar series = new PointLineSeriesPolar(view, view.Axes[0]);
				series.Points = new[] { new PolarSeriesPoint(0, 10), new PolarSeriesPoint(90, 20), new PolarSeriesPoint(180, 30) };
				view.PointLineSeries.Add(series);

				Assert.Same(series, view.PointLineSeries[0]);
				Assert.Equal(new double[] { 10, 20, 30 }, Array.ConvertAll(series.Points, p => p.Amplitude));
			}
		}

		[Fact]
		public void Smith_SeriesKeepsItsImpedances()
		{
			using (LightningChart chart = NewChart(ActiveView.ViewSmith))
			{
				var view = chart.ViewSmith;
				PointLineSeriesSmith series = new PointLineSeriesSmith(view, view.Axis);
				series.Points = new[] { new SmithSeriesPoint(50, 0), new SmithSeriesPoint(25, -25) };
				view.PointLineSeries.Add(series);

				Assert.Equal(2, view.PointLineSeries[0].Points.Length);
				Assert.Equal(-25, view.PointLineSeries[0].Points[1].ImgValue);
			}
		}

		[Fact]
		public void Pie3D_SlicesJoinTheView()
		{
			using (LightningChart chart = NewChart(ActiveView.ViewPie3D))
			{
				ViewPie3D view = chart.ViewPie3D;
				new PieSlice("a", Color.Red, 30, view, true);
				new PieSlice("b", Color.Blue, 10, view, true);
				new PieSlice("c", Color.Green, 5, view, false);

				Assert.Equal(2, view.Values.Count);
				Assert.Equal(40, view.Values[0].Value + view.Values[1].Value);
			}
		}
	}
}
