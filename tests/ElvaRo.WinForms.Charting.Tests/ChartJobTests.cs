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
		public void ZoomBar_SeriesKindTurnedOnLater_IsCopiedIntoTheBar()
		{
			// The options start with the point-line series off, so the bar copies none of them;
			// turning their line on afterwards copies the main chart's series into the bar.
			LightningChart chart = NewChart(ActiveView.ViewXY);
			using (chart)
			{
				ViewXY view = chart.ViewXY;
				view.PointLineSeries.Add(new PointLineSeries(view, view.XAxes[0], view.YAxes[0]) { Points = new[] { new SeriesPoint(0, 1), new SeriesPoint(10, 5) } });
				CustomControls.ZoomBarOptions options = new CustomControls.ZoomBarOptions();
				options.SeriesToUse.PointlineSeries.LineVisible = false;
				using (CustomControls.ZoomBar bar = new CustomControls.ZoomBar(ref chart, options))
				{
					options.SeriesToUse.PointlineSeries.LineVisible = true;
					LightningChart barChart = (LightningChart)bar.Controls[0];
					Assert.Single(barChart.ViewXY.PointLineSeries);
					Assert.True(barChart.ViewXY.PointLineSeries[0].LineVisible);
				}
			}
		}

		/// <summary>
		/// The chart's licence result as a valid licence gives it (no key: the test sets it itself):
		/// a licence of positive status, every feature number set, error level 0.
		/// </summary>
		public static void SetLicensed(LightningChart chart)
		{
			ElvaRo.Licensing.CustomLicense license = (ElvaRo.Licensing.CustomLicense)Activator.CreateInstance(typeof(ElvaRo.Licensing.CustomLicense), true);
			typeof(ElvaRo.Licensing.CustomLicense).GetProperty("Status").SetValue(license, 1);
			chart.lmthp = license;
			chart._featureNumbers = new byte[255 * 8];
			for (int i = 0; i < chart._featureNumbers.Length; i++)
				chart._featureNumbers[i] = 1;
			chart.lmteb = 0;
		}

		[Fact]
		public void XY_SaveToStream_Svg_DrawsTheLineAtItsPoints()
		{
			// Behind the licence gate the SVG export runs the chart's GDI frame on the Direct3D 9
			// stand-in's device, also after a second frame: the point-line and the sample series are
			// polylines through their points' pixels.
			using (Form form = new Form { ClientSize = new Size(600, 400) })
			using (LightningChart chart = NewChart(ActiveView.ViewXY))
			{
				SetLicensed(chart);
				chart.Dock = DockStyle.Fill;
				form.Controls.Add(chart);
				ViewXY view = chart.ViewXY;
				view.XAxes[0].SetRange(0, 10);
				view.YAxes[0].SetRange(0, 10);
				SeriesPoint[] points = new SeriesPoint[21];
				for (int i = 0; i < points.Length; i++)
					points[i] = new SeriesPoint(i / 2.0, 5 + 4 * Math.Sin(i / 3.0));
				view.PointLineSeries.Add(new PointLineSeries(view, view.XAxes[0], view.YAxes[0]) { Points = points });
				SampleDataSeries sampled = new SampleDataSeries(view, view.XAxes[0], view.YAxes[0]) { SamplingFrequency = 1, FirstSampleTimeStamp = 2 };
				sampled.AddSamples(new double[] { 3, 7, 4, 8 }, false);
				view.SampleDataSeries.Add(sampled);
				SeriesPoint[] samples = { new SeriesPoint(2, 3), new SeriesPoint(3, 7), new SeriesPoint(4, 4), new SeriesPoint(5, 8) };
				form.Show();
				Application.DoEvents();
				// A resize and back: the Direct3D frame draws again before the export.
				form.ClientSize = new Size(640, 400);
				Application.DoEvents();
				form.ClientSize = new Size(600, 400);
				Application.DoEvents();

				string svg;
				using (MemoryStream stream = new MemoryStream())
				{
					Assert.True(chart.SaveToStream(stream, TargetImageFormat.Svg));
					svg = System.Text.Encoding.UTF8.GetString(stream.ToArray());
				}
				System.Xml.Linq.XDocument document = System.Xml.Linq.XDocument.Parse(svg);
				List<PointF[]> polylines = new List<PointF[]>();
				foreach (System.Xml.Linq.XElement polyline in document.Descendants("{http://www.w3.org/2000/svg}polyline"))
				{
					polylines.Add(Array.ConvertAll(((string)polyline.Attribute("points")).Split(' '), pair =>
						new PointF(float.Parse(pair.Split(',')[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(pair.Split(',')[1], System.Globalization.CultureInfo.InvariantCulture))));
				}
				foreach (SeriesPoint[] series in new[] { points, samples })
					Assert.Contains(polylines, line => line.Length == series.Length && Array.TrueForAll(series, p =>
					{
						PointF drawn = line[Array.IndexOf(series, p)];
						return Math.Abs(drawn.X - view.XAxes[0].ValueToCoord(p.X)) <= 1 && Math.Abs(drawn.Y - view.YAxes[0].ValueToCoord(p.Y)) <= 1;
					}));
			}
		}

		[Fact]
		public void XY_LineSeriesCursor_DrawnOnTheDirect3DFrameWithoutAnError()
		{
			// Behind the licence gate the Direct3D frame's page pass runs the cursor pass on the
			// engine: the cursor's line becomes draw data, and the chart reports no error.
			using (Form form = new Form { ClientSize = new Size(600, 400) })
			using (LightningChart chart = NewChart(ActiveView.ViewXY))
			{
				SetLicensed(chart);
				List<ChartMessageInfo> messages = new List<ChartMessageInfo>();
				chart.ChartMessage += messages.Add;
				chart.Dock = DockStyle.Fill;
				form.Controls.Add(chart);
				ViewXY view = chart.ViewXY;
				view.XAxes[0].SetRange(0, 10);
				view.PointLineSeries.Add(new PointLineSeries(view, view.XAxes[0], view.YAxes[0]) { Points = new[] { new SeriesPoint(1, 1), new SeriesPoint(9, 2) } });
				LineSeriesCursor cursor = new LineSeriesCursor(view, view.XAxes[0]) { ValueAtXAxis = 5 };
				view.LineSeriesCursors.Add(cursor);
				form.Show();
				Application.DoEvents();
				chart.Refresh();

				Assert.NotNull(cursor.m_persistentGraphics);
				Assert.DoesNotContain(messages, m => m.MessageSeverity >= ElvaRo.WPF.BindableCharting.MessageSeverity.RecoverableError);
			}
		}

		[Fact]
		public void XY_SaveToStream_Png_CapturesTheChartSize()
		{
			// Without a key the chart draws its licence notice on the stand-in's device, which
			// draws nothing: the capture is blank, at the chart's client size after a resize.
			using (Form form = new Form { ClientSize = new Size(300, 200) })
			using (LightningChart chart = NewChart(ActiveView.ViewXY))
			{
				chart.Dock = DockStyle.Fill;
				form.Controls.Add(chart);
				form.Show();
				Application.DoEvents();
				form.ClientSize = new Size(640, 480);
				Application.DoEvents();

				using (MemoryStream stream = new MemoryStream())
				{
					Assert.True(chart.SaveToStream(stream, TargetImageFormat.Png));
					stream.Position = 0;
					using (Bitmap image = new Bitmap(stream))
						Assert.Equal(new Size(640, 480), image.Size);
				}
			}
		}

		[Fact]
		public void ZoomBar_WithOptions_SelectsTheMainChartsXRange()
		{
			// Both constructors start with the main chart's X range selected: the side bands end
			// at its minimum and begin at its maximum.
			using (Form form = new Form { ClientSize = new Size(600, 500) })
			{
				LightningChart chart = NewChart(ActiveView.ViewXY);
				chart.ViewXY.XAxes[0].SetRange(10, 70);
				form.Controls.Add(chart);
				var zoomBar = new ElvaRo.WinForms.Charting.CustomControls.ZoomBar(ref chart, new ElvaRo.WinForms.Charting.CustomControls.ZoomBarOptions());
				form.Controls.Add(zoomBar);

				Assert.Equal(10, zoomBar.rightBand.ValueEnd);
				Assert.Equal(70, zoomBar.leftBand.ValueBegin);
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
		public void Theme_PaletteColors_OpaqueAndAroundTheWholeHueCircle()
		{
			// The palette blends the master colour with the opaque white blend colour, then with the
			// palette steps; seven steps do not divide the 360° circle into whole degrees.
			ThemeBasics theme = new ThemeBasics { SliceHueStep = 1 };
			Assert.All(theme.CreatePaletteColors(theme, 3), color => Assert.Equal(255, color.A));
			theme.customPaletteSteps = new ColorList { Color.Red, Color.Orange, Color.Yellow, Color.Green, Color.Cyan, Color.Blue, Color.Violet };
			Assert.Equal(360, theme.CreatePaletteColors(theme, 360).Length);
		}

		[Fact]
		public void StockSeries_RenderingCancelledOnce_IsOfferedAgainOnLaterFrames()
		{
			// A BeforeSeriesRendering handler cancels the first frame only; the later frames ask
			// it again and draw the series.
			using (Form form = new Form { ClientSize = new Size(600, 400) })
			using (LightningChart chart = NewChart(ActiveView.ViewXY))
			{
				SetLicensed(chart);
				chart.Dock = DockStyle.Fill;
				form.Controls.Add(chart);
				ViewXY view = chart.ViewXY;
				DateTime day = new DateTime(2020, 1, 1);
				StockSeries stock = new StockSeries(view, view.XAxes[0], view.YAxes[0]);
				stock.DataPoints = new[] { new StockSeriesData(day, 10, 12, 13, 9, 100, 0), new StockSeriesData(day.AddDays(1), 12, 11, 14, 10, 100, 0), new StockSeriesData(day.AddDays(2), 11, 15, 16, 10, 100, 0) };
				view.StockSeries.Add(stock);
				view.XAxes[0].ValueType = AxisValueType.DateTime;
				view.XAxes[0].SetRange(view.XAxes[0].DateTimeToAxisValue(day.AddDays(-1)), view.XAxes[0].DateTimeToAxisValue(day.AddDays(3)));
				int calls = 0;
				stock.BeforeSeriesRendering += (sender, e) => { calls++; if (calls == 1) e.CancelSeriesRendering = true; };
				form.Show();
				for (int i = 0; i < 3; i++)
				{
					view.YAxes[0].SetRange(0, 20 + i);
					chart.Refresh();
					Application.DoEvents();
				}

				Assert.True(calls > 1);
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
		public void Polar_SaveToStream_Svg_AmplitudeLabelsKeepADecimalForStepsBelowOne()
		{
			// Amplitude 0 to 2.4 in steps of 0.6: the automatic label format keeps one decimal, so no
			// two neighbouring labels read the same.
			using (Form form = new Form { ClientSize = new Size(600, 400) })
			using (LightningChart chart = NewChart(ActiveView.ViewXY))
			{
				SetLicensed(chart);
				chart.Dock = DockStyle.Fill;
				form.Controls.Add(chart);
				chart.ActiveView = ActiveView.ViewPolar;
				AxisPolar axis = chart.ViewPolar.Axes[0];
				axis.MinAmplitude = 0;
				axis.MaxAmplitude = 2.4;
				axis.MajorDiv = 0.6;
				form.Show();
				Application.DoEvents();

				List<string> texts = new List<string>();
				using (MemoryStream stream = new MemoryStream())
				{
					Assert.True(chart.SaveToStream(stream, TargetImageFormat.Svg));
					foreach (System.Xml.Linq.XElement text in System.Xml.Linq.XDocument.Parse(System.Text.Encoding.UTF8.GetString(stream.ToArray())).Descendants("{http://www.w3.org/2000/svg}text"))
						texts.Add(text.Value);
				}
				Assert.Contains("0.6", texts);
				Assert.Contains("1.2", texts);
				Assert.Contains("1.8", texts);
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
				// A PointSmith in ohms is normalised against the reference value like the series point.
				PointFloat raw = view.Axis.ValueToUCValue(new PointSmith(50, 50));
				Assert.Equal(0.2f, raw.X, 4);
				Assert.Equal(0.4f, raw.Y, 4);
			}
		}

		[Fact]
		public void Polar_SetRange_MovesTheAmplitudeRangeWhollyAboveTheOldOne()
		{
			using (LightningChart chart = NewChart(ActiveView.ViewPolar))
			{
				var axis = chart.ViewPolar.Axes[0];
				axis.SetRange(0, 10);
				axis.SetRange(20, 30);
				Assert.Equal(20, axis.MinAmplitude);
				Assert.Equal(30, axis.MaxAmplitude);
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

		[Fact]
		public void Polar_HighlightedAreaWithoutHighlightStyle_KeepsItsFillColour()
		{
			// An area series highlighted from code with the highlight style None is tinted for the
			// frame only: after the frames its fill has the colour it was given.
			using (Form form = new Form { ClientSize = new Size(600, 400) })
			using (LightningChart chart = NewChart(ActiveView.ViewXY))
			{
				SetLicensed(chart);
				chart.Dock = DockStyle.Fill;
				form.Controls.Add(chart);
				chart.ActiveView = ActiveView.ViewPolar;
				var view = chart.ViewPolar;
				Color fill = Color.FromArgb(200, 0, 0, 255);
				AreaSeriesPolar area = new AreaSeriesPolar(view, view.Axes[0]) { FillColor = fill, Highlight = Highlight.None };
				area.Points = new[] { new PolarSeriesPoint(0, 5), new PolarSeriesPoint(90, 8), new PolarSeriesPoint(200, 3) };
				view.AreaSeries.Add(area);
				area.SetHighlight();
				form.Show();
				for (int i = 0; i < 3; i++)
				{
					Application.DoEvents();
					chart.Refresh();
				}

				Assert.Equal(fill.ToArgb(), ChartExtensions.ToColor(area.m_fillColorRD).ToArgb());
			}
		}

		[Fact]
		public void Polar_SaveToStream_Svg_DrawsTheSeriesAtItsPoints()
		{
			// As the example's form: the polar view is picked once the chart is on the sized form; the SVG
			// export swaps to the GDI engine, and the series is a polyline through its points' pixels.
			using (Form form = new Form { ClientSize = new Size(600, 400) })
			using (LightningChart chart = NewChart(ActiveView.ViewXY))
			{
				SetLicensed(chart);
				chart.Dock = DockStyle.Fill;
				form.Controls.Add(chart);
				chart.ActiveView = ActiveView.ViewPolar;
				var view = chart.ViewPolar;
				PolarSeriesPoint[] points = { new PolarSeriesPoint(0, 5), new PolarSeriesPoint(90, 8), new PolarSeriesPoint(200, 3) };
				view.PointLineSeries.Add(new PointLineSeriesPolar(view, view.Axes[0]) { Points = points });
				form.Show();
				Application.DoEvents();

				System.Xml.Linq.XDocument document;
				using (MemoryStream stream = new MemoryStream())
				{
					Assert.True(chart.SaveToStream(stream, TargetImageFormat.Svg));
					document = System.Xml.Linq.XDocument.Parse(System.Text.Encoding.UTF8.GetString(stream.ToArray()));
				}
				// The view took the form's size: amplitude 5 at 0° and 8 at 90° lie far apart.
				PointFloat first = view.Axes[0].ValueToCoord(points[0], false), second = view.Axes[0].ValueToCoord(points[1], false);
				Assert.True(first.X - second.X > 50 && first.Y - second.Y > 50);
				Assert.Contains(document.Descendants("{http://www.w3.org/2000/svg}polyline"), polyline =>
				{
					string[] pairs = ((string)polyline.Attribute("points")).Split(' ');
					return pairs.Length == points.Length && Array.TrueForAll(points, p =>
					{
						string[] xy = pairs[Array.IndexOf(points, p)].Split(',');
						PointFloat pixel = view.Axes[0].ValueToCoord(p, false);
						return Math.Abs(float.Parse(xy[0], System.Globalization.CultureInfo.InvariantCulture) - pixel.X) <= 1
							&& Math.Abs(float.Parse(xy[1], System.Globalization.CultureInfo.InvariantCulture) - pixel.Y) <= 1;
					});
				});
			}
		}

		[Fact]
		public void HalfDonut_WithoutSlices_MarkerAndNeedleStartAtTheArcStart()
		{
			// No slice yet, so the visible total is 0: the marker and the needle (value 0) sit at the
			// start of the arc, 0 degrees, the needle 180 degrees on.
			using (CustomControls.HalfDonut donut = new CustomControls.HalfDonut())
			{
				Assert.Equal(0, donut.GetMarker().BeginAngle);
				Assert.Equal(0.5, donut.GetMarker().EndAngle);
				Assert.Equal(180, donut.GetNeedle().TargetAxisValues.Angle);
			}
		}

		[Fact]
		public void HalfDonut_StartAngle_NeedleMovesToTheNewArcStart()
		{
			// Still no slice: moving the arc's start to 20 degrees takes the needle (value 0) along,
			// to 180 + 20 degrees.
			using (CustomControls.HalfDonut donut = new CustomControls.HalfDonut())
			{
				donut.StartAngle = 20;
				Assert.Equal(200, donut.GetNeedle().TargetAxisValues.Angle);
			}
		}

		[Fact]
		public void HalfDonut_Dispose_DisposesTheControl()
		{
			CustomControls.HalfDonut donut = new CustomControls.HalfDonut();
			donut.Dispose();
			Assert.True(donut.IsDisposed);
		}
	}
}
