/*
 * Draws an Ichimoku Cloud indicator on a trading chart as five point-line series, a filled
 * high-low cloud between the two leading spans, and one value label per line. Construction only
 * stores settings. AttachToChart takes the owner's axes and builds every series and label. After
 * that, property setters push their changes through ApplyIfConstructed and request appearance or
 * data updates. CalculateValues picks the input (another indicator's output, an OHLC field or the
 * passed values) and hands it to TechnicalAnalysisRoutines. SetValues then places the results at
 * bar-shifted X positions, builds the cloud and notifies every indicator of the owner;
 * RemoveIndicator detaches and disposes everything CreateSeries made.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Trader.Routines;

namespace ElvaRo.WinForms.Trader.TechnicalIndicators
{
	/// <summary>
	/// Class that represents a basic Ichimoku Cloud indicator.
	/// </summary>
	public class IchimokuCloud : Indicator
	{
		#region Charting variables
		/// <summary>
		/// High-low area between the two leading spans; its edge lines are hidden, and the Senkou
		/// Span A and B series draw those edges instead.
		/// </summary>
		internal HighLowSeries _cloudSeries;
		internal PointLineSeries _tenkanSenSeries;
		internal PointLineSeries _kijunSenSeries;
		internal PointLineSeries _chikouSpanSeries;
		internal PointLineSeries _senkouSpanASeries;
		internal PointLineSeries _senkouSpanBSeries;

		/// <summary>
		/// One label per line, added to the owner's indicator panes, each showing its line's last
		/// value after SetValues.
		/// </summary>
		internal ValueLabel _tenkanSenLabel;
		internal ValueLabel _kijunSenLabel;
		internal ValueLabel _chikouSpanLabel;
		internal ValueLabel _senkouSpanALabel;
		internal ValueLabel _senkouSpanBLabel;

		/// <summary>
		/// Taken from the owner in AttachToChart; every series and label is created against these
		/// two axes.
		/// </summary>
		protected AxisX _xAxis;
		protected AxisY _yAxis;
		#endregion

		#region Indicator variables
		internal bool _limitYToStackSegment = false;
		internal bool _showTenkanSen = true;
		internal bool _showKijunSen = true;
		internal bool _showChikouSpan = true;
		internal int _tenkanSenPeriodCount = 9;
		internal int _kijunSenPeriodCount = 26;
		/// <summary>
		/// Negative so the lagging line is shifted back; SetValues adds it as a signed bar shift,
		/// and its setter does not clamp it.
		/// </summary>
		internal int _chikouSpanPeriodCount = -26;
		internal int _senkouSpanBPeriodCount = 52;
		internal Color _tenkanSenColor = Definitions.AppearanceSettings.MovingAverageBlue;
		internal Color _kijunSenColor = Definitions.AppearanceSettings.IndicatorOrange;
		internal Color _chikouSpanColor = Definitions.AppearanceSettings.MovingAveragePink;
		internal Color _senkouSpanAColor = Definitions.AppearanceSettings.IndicatorRed;
		internal Color _senkouSpanBColor = Definitions.AppearanceSettings.IndicatorGreen;
		internal double _lineWidth = DefaultLineWidth;
		internal bool _trackIndicator = true;
		private const double DefaultLineWidth = 1.5;
		/// <summary>
		/// Set by CalculateValues as reference length minus input length and added to every bar
		/// index in SetValues, so lines from a shorter input still end on the chart's last bar.
		/// </summary>
		private int _dataLengthDifference;

		#endregion

		/// <summary>
		/// Creates a new Ichimoku Cloud class instance with no owner.
		/// </summary>
		public IchimokuCloud() : base(null, null)
		{
			// No series exist yet, so each setter only stores its color and skips the series work
			// on its null check; CreateSeries reads these values later.
			TenkanSenColor = Definitions.AppearanceSettings.MovingAverageBlue;
			KijunSenColor = Definitions.AppearanceSettings.IndicatorOrange;
			ChikouSpanColor = Definitions.AppearanceSettings.MovingAveragePink;
			SenkouSpanAColor = Definitions.AppearanceSettings.IndicatorRed;
			SenkouSpanBColor = Definitions.AppearanceSettings.IndicatorGreen;
			Title = Localization.Strings.IchimokuCloudTitle;
		}

		/// <summary>
		/// Runs the base attachment first, then reads the owner's X axis and the Y axis the owner
		/// assigns to this indicator. Only then does it build the series, because CreateSeries
		/// passes both axes to every series and label.
		/// </summary>
		internal override void AttachToChart(TradingChart chart)
		{
			base.AttachToChart(chart);

			_xAxis = _owner._xAxis;
			_yAxis = _owner.GetIndicatorOwner(this);

			CreateSeries();
		}

		/// <summary>
		/// Builds the cloud, the five lines and their labels from the current property values and
		/// registers them with the view and the owner; _objectsConstructed is set only after all of
		/// them exist.
		/// </summary>
		void CreateSeries()
		{
			//Cloud area
			_cloudSeries = new HighLowSeries(_view, _xAxis, _yAxis);
			_cloudSeries.Tag = this;
			_cloudSeries.AllowUserInteraction = true;
			_cloudSeries.Highlight = Highlight.Off;
			_cloudSeries.MouseDown += SeriesMouseDown;
			// Translucent fill at alpha 35 of 255 built from the Senkou Span A color; ReverseFill
			// uses the Senkou Span B color the same way. The fills read these colors only here,
			// since the color setters below change lines and labels but not the cloud.
			_cloudSeries.Fill.Color = Color.FromArgb(35, SenkouSpanAColor.R, SenkouSpanAColor.G, SenkouSpanAColor.B);
			_cloudSeries.Fill.GradientFill = GradientFill.Solid;
			_cloudSeries.Fill.Style = RectFillStyle.ColorOnly;
			_cloudSeries.ReverseFill.Color = Color.FromArgb(35, SenkouSpanBColor.R, SenkouSpanBColor.G, SenkouSpanBColor.B);
			_cloudSeries.ReverseFill.GradientFill = GradientFill.Solid;
			_cloudSeries.ReverseFill.Style = RectFillStyle.ColorOnly;
			// Both cloud edges coincide with the Senkou Span A and B lines, whose values SetValues
			// copies into YHigh and YLow, so the cloud draws only its fill.
			_cloudSeries.LineVisibleHigh = false;
			_cloudSeries.LineVisibleLow = false;
			_cloudSeries.CursorTrackEnabled = TrackIndicator;
			_cloudSeries.LimitYToStackSegment = LimitYToStackSegment;
			_view.HighLowSeries.Add(_cloudSeries);

			//Tenkan-Sen
			_tenkanSenSeries = new PointLineSeries(_view, _xAxis, _yAxis);
			_tenkanSenSeries.Tag = this;
			_tenkanSenSeries.AllowUserInteraction = true;
			_tenkanSenSeries.Highlight = Highlight.Off;
			_tenkanSenSeries.MouseDown += SeriesMouseDown;
			_tenkanSenSeries.LineStyle.Color = TenkanSenColor;
			_tenkanSenSeries.LineStyle.Width = (float)LineWidth;
			_tenkanSenSeries.CursorTrackEnabled = TrackIndicator;
			_tenkanSenSeries.LimitYToStackSegment = LimitYToStackSegment;
			// Only the Tenkan-Sen, Kijun-Sen and Chikou Span take a visibility flag; the two
			// leading spans and the cloud keep the series' own default visibility.
			_tenkanSenSeries.Visible = _showTenkanSen;
			_view.PointLineSeries.Add(_tenkanSenSeries);

			//Kijun-Sen
			_kijunSenSeries = new PointLineSeries(_view, _xAxis, _yAxis);
			_kijunSenSeries.Tag = this;
			_kijunSenSeries.AllowUserInteraction = true;
			_kijunSenSeries.MouseDown += SeriesMouseDown;
			_kijunSenSeries.Highlight = Highlight.Off;
			_kijunSenSeries.LineStyle.Color = KijunSenColor;
			_kijunSenSeries.LineStyle.Width = (float)LineWidth;
			_kijunSenSeries.CursorTrackEnabled = TrackIndicator;
			_kijunSenSeries.LimitYToStackSegment = LimitYToStackSegment;
			_kijunSenSeries.Visible = _showKijunSen;
			_view.PointLineSeries.Add(_kijunSenSeries);

			//Chikou Span
			_chikouSpanSeries = new PointLineSeries(_view, _xAxis, _yAxis);
			_chikouSpanSeries.Tag = this;
			_chikouSpanSeries.AllowUserInteraction = true;
			_chikouSpanSeries.MouseDown += SeriesMouseDown;
			_chikouSpanSeries.Highlight = Highlight.Off;
			// The only series here that sets IncludeInAutoFit, and it sets it to false, so the
			// back-shifted lagging line does not widen the fitted Y range.
			_chikouSpanSeries.IncludeInAutoFit = false;
			_chikouSpanSeries.LineStyle.Color = ChikouSpanColor;
			_chikouSpanSeries.LineStyle.Width = (float)LineWidth;
			_chikouSpanSeries.CursorTrackEnabled = TrackIndicator;
			_chikouSpanSeries.LimitYToStackSegment = LimitYToStackSegment;
			_chikouSpanSeries.Visible = _showChikouSpan;
			_view.PointLineSeries.Add(_chikouSpanSeries);

			//Senkou Span A
			_senkouSpanASeries = new PointLineSeries(_view, _xAxis, _yAxis);
			_senkouSpanASeries.Tag = this;
			_senkouSpanASeries.AllowUserInteraction = true;
			_senkouSpanASeries.Highlight = Highlight.Off;
			_senkouSpanASeries.MouseDown += SeriesMouseDown;
			_senkouSpanASeries.LineStyle.Color = SenkouSpanAColor;
			_senkouSpanASeries.LineStyle.Width = (float)LineWidth;
			_senkouSpanASeries.CursorTrackEnabled = TrackIndicator;
			_senkouSpanASeries.LimitYToStackSegment = LimitYToStackSegment;
			_view.PointLineSeries.Add(_senkouSpanASeries);

			//Senkou Span B
			_senkouSpanBSeries = new PointLineSeries(_view, _xAxis, _yAxis);
			_senkouSpanBSeries.Tag = this;
			_senkouSpanBSeries.AllowUserInteraction = true;
			_senkouSpanBSeries.MouseDown += SeriesMouseDown;
			_senkouSpanBSeries.Highlight = Highlight.Off;
			_senkouSpanBSeries.LineStyle.Color = SenkouSpanBColor;
			_senkouSpanBSeries.LineStyle.Width = (float)LineWidth;
			_senkouSpanBSeries.CursorTrackEnabled = TrackIndicator;
			_senkouSpanBSeries.LimitYToStackSegment = LimitYToStackSegment;
			_view.PointLineSeries.Add(_senkouSpanBSeries);

			// Each label uses the same axes as the lines, and SetVisibilityOfYOutofBoundsValue
			// receives the same clip setting the series get, so labels follow the series' Y
			// limiting.
			_tenkanSenLabel = new ValueLabel(_owner, _xAxis, _yAxis);
			_tenkanSenLabel.SetValueLabelColor(TenkanSenColor);
			_tenkanSenLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
			_tenkanSenLabel.SetVisibility(_showTenkanSen);
			_owner._indicatorPanes.Add(_tenkanSenLabel);

			_kijunSenLabel = new ValueLabel(_owner, _xAxis, _yAxis);
			_kijunSenLabel.SetValueLabelColor(KijunSenColor);
			_kijunSenLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
			_kijunSenLabel.SetVisibility(_showKijunSen);
			_owner._indicatorPanes.Add(_kijunSenLabel);

			_chikouSpanLabel = new ValueLabel(_owner, _xAxis, _yAxis);
			_chikouSpanLabel.SetValueLabelColor(ChikouSpanColor);
			_chikouSpanLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
			_chikouSpanLabel.SetVisibility(_showChikouSpan);
			_owner._indicatorPanes.Add(_chikouSpanLabel);

			_senkouSpanALabel = new ValueLabel(_owner, _xAxis, _yAxis);
			_senkouSpanALabel.SetValueLabelColor(SenkouSpanAColor);
			_senkouSpanALabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
			_owner._indicatorPanes.Add(_senkouSpanALabel);

			_senkouSpanBLabel = new ValueLabel(_owner, _xAxis, _yAxis);
			_senkouSpanBLabel.SetValueLabelColor(SenkouSpanBColor);
			_senkouSpanBLabel.SetVisibilityOfYOutofBoundsValue(LimitYToStackSegment);
			_owner._indicatorPanes.Add(_senkouSpanBLabel);
			_objectsConstructed = true;
		}

		/// <summary>
		/// A right click on any of the six series asks for confirmation with the title placed
		/// between the two localized message parts. Only a Yes answer removes the indicator; other
		/// buttons and a No are ignored.
		/// </summary>
		private void SeriesMouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				if (MessageBox.Show(Localization.Strings.RemoveIndicatorConfirm1 + Title + Localization.Strings.RemoveIndicatorConfirm2,
					Title, MessageBoxButtons.YesNo) == DialogResult.Yes)
					RemoveIndicator();
			}
		}

		/// <summary>
		/// Returns the position of this indicator's Y axis in the view's axis list, matched by
		/// reference through IsOwnYAxis.
		/// </summary>
		internal override int GetYAxisIndex() => _view.YAxes.FindIndex(IsOwnYAxis);

		/// <summary>
		/// Matches a tracked series by reference to its line name; the cloud series and any series
		/// not created here fall through to the indicator's overall name.
		/// </summary>
		internal override String GetCursorTitle(SeriesBaseXY series)
		{
			if (series == _tenkanSenSeries) return Localization.Strings.TenkanSenName;
			else if (series == _kijunSenSeries) return Localization.Strings.KijunSenName;
			else if (series == _chikouSpanSeries) return Localization.Strings.ChikouSpanName;
			else if (series == _senkouSpanASeries) return Localization.Strings.SenkouSpanAName;
			else if (series == _senkouSpanBSeries) return Localization.Strings.SenkouSpanBName;

			return Localization.Strings.IchimokuCloudName;
		}

		/// <summary>
		/// Returns how many bars come before a line's first value. With the defaults: Tenkan-Sen 9
		/// - 1 = 8, Kijun-Sen 25, Chikou Span -26 + 1 = -25, Senkou Span A 26 - 1 + 25 = 50, Senkou
		/// Span B 52 - 1 + 25 = 76. The constant 25 is the same forward shift SetValues adds to
		/// both leading spans. The cloud, a null argument and any other series give 0.
		/// </summary>
		internal override int GetBufferSize(SeriesBaseXY series = null)
		{
			if (series == _tenkanSenSeries) return TenkanSenPeriodCount - 1;
			else if (series == _kijunSenSeries) return KijunSenPeriodCount - 1;
			else if (series == _chikouSpanSeries) return ChikouSpanPeriodCount + 1;
			else if (series == _senkouSpanASeries) return KijunSenPeriodCount - 1 + 25;
			else if (series == _senkouSpanBSeries) return SenkouSpanBPeriodCount - 1 + 25;

			return 0;
		}

		/// <summary>
		/// Gets all five of the CloudLine lists, with Tenkan-Sen at (0:0), Kijun-Sen at (1:0), 
		/// Chikou Span at (2:0), Senkou Span A at (3:0) and Senkou Span B at (4:0).
		/// </summary>
		/// <returns>An array containing the indicator's data's Y-value arrays.</returns>
		public override double[][] GetIndicatorValues() => new double[][]
			{ _tenkanSenSeries.GetYValues(), _kijunSenSeries.GetYValues(), _chikouSpanSeries.GetYValues(), _senkouSpanASeries.GetYValues(), _senkouSpanBSeries.GetYValues() };

		/// <summary>
		/// Removes each series from the view's collection before disposing it, disposes the five
		/// labels, and leaves the base class to finish last. In this method the labels are disposed
		/// but not taken out of the owner's pane list.
		/// </summary>
		internal override void RemoveIndicator()
		{
			_view.HighLowSeries.Remove(_cloudSeries);
			_cloudSeries.Dispose();
			_view.PointLineSeries.Remove(_tenkanSenSeries);
			_tenkanSenSeries.Dispose();
			_view.PointLineSeries.Remove(_kijunSenSeries);
			_kijunSenSeries.Dispose();
			_view.PointLineSeries.Remove(_chikouSpanSeries);
			_chikouSpanSeries.Dispose();
			_view.PointLineSeries.Remove(_senkouSpanASeries);
			_senkouSpanASeries.Dispose();
			_view.PointLineSeries.Remove(_senkouSpanBSeries);
			_senkouSpanBSeries.Dispose();
			_tenkanSenLabel.Dispose();
			_kijunSenLabel.Dispose();
			_chikouSpanLabel.Dispose();
			_senkouSpanALabel.Dispose();
			_senkouSpanBLabel.Dispose();
			base.RemoveIndicator();
		}

		/// <summary>
		/// Chooses the input, moves every series and label to the right Y axis and offset, and runs
		/// the Ichimoku calculation into the four out arrays; sourceValues carries the chosen input
		/// only when it came from another indicator.
		/// </summary>
		internal void CalculateValues(double[] values, double[] referenceValues, out double[] lineA, out double[] lineB,
			out double[] lineC, out double[] lineD, out double[] sourceValues)
		{
			double[] yvalues = values;
			var datasetcount = yvalues.Length;

			// Every call starts from axis index 0 and offset 0, so the axis and offset of an
			// earlier source do not linger when the source changes or is cleared.
			_tenkanSenSeries.AssignYAxisIndex = 0;
			_kijunSenSeries.AssignYAxisIndex = 0;
			_chikouSpanSeries.AssignYAxisIndex = 0;
			_senkouSpanASeries.AssignYAxisIndex = 0;
			_senkouSpanBSeries.AssignYAxisIndex = 0;
			_cloudSeries.AssignYAxisIndex = 0;

			_tenkanSenLabel.SetAxis(0);
			_kijunSenLabel.SetAxis(0);
			_chikouSpanLabel.SetAxis(0);
			_senkouSpanALabel.SetAxis(0);
			_senkouSpanBLabel.SetAxis(0);
			_offset = 0;
			// Input priority: another indicator's output first, else one OHLC field of the owner's
			// current data, else the values passed in.
			if (_sourceIndicator != null)
			{
				var indValues = _sourceIndicator.GetIndicatorValues();
				// An out-of-range index falls back to the first array: with a source returning
				// five arrays, an index of 5 or -1 becomes 0.
				if (_sourceIndex < 0 || _sourceIndex + 1 > indValues.Length) _sourceIndex = 0;
				yvalues = indValues[_sourceIndex];

				// Only a segment indicator moves this indicator's series and labels onto the
				// source's Y axis; any other source leaves them on axis 0.
				if (_sourceIndicator is SegmentIndicator)
				{
					_tenkanSenSeries.AssignYAxisIndex = _sourceIndicator.GetYAxisIndex();
					_kijunSenSeries.AssignYAxisIndex = _sourceIndicator.GetYAxisIndex();
					_chikouSpanSeries.AssignYAxisIndex = _sourceIndicator.GetYAxisIndex();
					_senkouSpanASeries.AssignYAxisIndex = _sourceIndicator.GetYAxisIndex();
					_senkouSpanBSeries.AssignYAxisIndex = _sourceIndicator.GetYAxisIndex();
					_cloudSeries.AssignYAxisIndex = _sourceIndicator.GetYAxisIndex();

					_tenkanSenLabel.SetAxis(_sourceIndicator.GetYAxisIndex());
					_kijunSenLabel.SetAxis(_sourceIndicator.GetYAxisIndex());
					_chikouSpanLabel.SetAxis(_sourceIndicator.GetYAxisIndex());
					_senkouSpanALabel.SetAxis(_sourceIndicator.GetYAxisIndex());
					_senkouSpanBLabel.SetAxis(_sourceIndicator.GetYAxisIndex());
				}
				// The source's offset is inherited, so SetValues shifts these lines by the same
				// number of bars as the source.
				_offset = _sourceIndicator._offset;
			}
			else if (_sourceField != null)
			{
				OhlcData[] data = _owner.GetCurrentData();
				// There is no default case, so a field value outside these six leaves yvalues as
				// the passed values.
				switch (_sourceField)
				{
					case OhlcField.Open: yvalues = OhlcDataRoutines.GetOpenValuesFromOhlcData(data); break;
					case OhlcField.High: yvalues = OhlcDataRoutines.GetHighValuesFromOhlcData(data); break;
					case OhlcField.Low: yvalues = OhlcDataRoutines.GetLowValuesFromOhlcData(data); break;
					case OhlcField.Close: yvalues = OhlcDataRoutines.GetCloseValuesFromOhlcData(data); break;
					case OhlcField.Volume: yvalues = OhlcDataRoutines.GetVolumeValuesFromOhlcData(data); break;
					case OhlcField.OpenInterest: yvalues = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData(data); break;
				}
			}
			lineA = null;
			lineB = null;
			lineC = null;
			lineD = null;
			sourceValues = _sourceIndicator == null ? null :  yvalues;

			TechnicalAnalysisRoutines.CalculateIchimokuCloud(yvalues, referenceValues, TenkanSenPeriodCount, KijunSenPeriodCount,
				SenkouSpanBPeriodCount, out lineA, out lineB, out lineC, out lineD);

			// For example, 200 reference values and a 174-value input give 26, and the last input
			// value lands on bar 173 + 26 = 199, the last reference bar. referenceValues must not
			// be null, since its length is read here.
			_dataLengthDifference = referenceValues.Length - yvalues.Length;
		}

		/// <summary>
		/// Rebuilds every series from freshly computed arrays. Each line's point i goes to bar i +
		/// that line's first-bar offset + _dataLengthDifference + _offset. The cloud is built on
		/// Senkou Span B's X positions, each label shows its line's last value, and finally every
		/// indicator of the owner is told this one changed.
		/// </summary>
		internal void SetValues(double[] tenkanSen, double[] kijunSen,
			double[] senkouSpanA, double[] senkouSpanB, double[] chikouSpan, double[] additionalValues)
		{
			// Clearing first keeps a repeated call from appending to the previous points.
			_cloudSeries.Clear();
			_tenkanSenSeries.Clear();
			_kijunSenSeries.Clear();
			_chikouSpanSeries.Clear();
			_senkouSpanASeries.Clear();
			_senkouSpanBSeries.Clear();

			var xvalues = new double[tenkanSen.Length];
			// With the defaults, no length difference and no offset, Tenkan-Sen point 0 sits at
			// bar 8, the first bar with nine bars of history (0 through 8).
			for (int i = 0; i < tenkanSen.Length; i++)
				xvalues[i] = _owner.BarIndexToXValue(i + TenkanSenPeriodCount - 1 + _dataLengthDifference + _offset);
			_tenkanSenSeries.AddPoints(xvalues, tenkanSen, false);

			xvalues = new double[kijunSen.Length];
			for (int i = 0; i < kijunSen.Length; i++)
				xvalues[i] = _owner.BarIndexToXValue(i + KijunSenPeriodCount - 1 + _dataLengthDifference + _offset);
			_kijunSenSeries.AddPoints(xvalues, kijunSen, false);

			xvalues = new double[senkouSpanA.Length];
			// The extra 25 bars push Senkou Span A forward, so its point 0 sits at bar 26 - 1 + 25
			// = 50 with the defaults.
			for (int i = 0; i < senkouSpanA.Length; i++)
				xvalues[i] = _owner.BarIndexToXValue(i + KijunSenPeriodCount - 1 + 25 + _dataLengthDifference + _offset);
			_senkouSpanASeries.AddPoints(xvalues, senkouSpanA, false);

			xvalues = new double[senkouSpanB.Length];
			for (int i = 0; i < senkouSpanB.Length; i++)
				xvalues[i] = _owner.BarIndexToXValue(i + SenkouSpanBPeriodCount - 1 + 25 + _dataLengthDifference + _offset);
			_senkouSpanBSeries.AddPoints(xvalues, senkouSpanB, false);
			// B's X positions are kept because the cloud reuses them, so the cloud has exactly as
			// many points as Senkou Span B.
			var senkouSpanBXValues = xvalues;

			xvalues = new double[chikouSpan.Length];
			// No minus one is added here: the period is a signed shift, so with -26 point 0 maps
			// to bar index -26 and point 26 to bar 0.
			for (int i = 0; i < chikouSpan.Length; i++)
				xvalues[i] = _owner.BarIndexToXValue(i + ChikouSpanPeriodCount + _dataLengthDifference + _offset);
			_chikouSpanSeries.AddPoints(xvalues, chikouSpan, false);

			var highLowPoints = new HighLowSeriesPoint[senkouSpanBXValues.Length];
			for (int i = 0; i < senkouSpanBXValues.Length; i++)
			{
				highLowPoints[i].X = senkouSpanBXValues[i];
				// YHigh is read from Senkou Span A at a shifted index so both edges of the cloud
				// share an X. With the defaults, B's first bar is 52 - 1 + 25 = 76 and A's first bar
				// is 26 - 1 + 25 = 50, so A's point 26 (52 - 26) also sits at bar 76. A must hold at
				// least the length of B plus (SenkouSpanBPeriodCount - KijunSenPeriodCount)
				// values, or this index runs past its end.
				highLowPoints[i].YHigh = senkouSpanA[i + SenkouSpanBPeriodCount - KijunSenPeriodCount];
				highLowPoints[i].YLow = senkouSpanB[i];
			}
			_cloudSeries.Points = highLowPoints;

			// Each label takes the last element of its array, so every array must hold at least
			// one value or the index -1 throws.
			_tenkanSenLabel.SetValueLabelPositionAndText(tenkanSen[tenkanSen.Length - 1]);
			_kijunSenLabel.SetValueLabelPositionAndText(kijunSen[kijunSen.Length - 1]);
			_chikouSpanLabel.SetValueLabelPositionAndText(chikouSpan[chikouSpan.Length - 1]);
			_senkouSpanALabel.SetValueLabelPositionAndText(senkouSpanA[senkouSpanA.Length - 1]);
			_senkouSpanBLabel.SetValueLabelPositionAndText(senkouSpanB[senkouSpanB.Length - 1]);

			//Update other dependent indicators
			foreach (Indicator indicator in _owner.Indicators)
				indicator.OnSourceUpdated(this);
		}

		/// <summary>
		/// Applies one label style to all five labels, including the labels of hidden lines.
		/// </summary>
		internal override void ApplyValueLabelStyle(ValueLabelType labelType)
		{
			_tenkanSenLabel.SetValueLabelType(labelType);
			_kijunSenLabel.SetValueLabelType(labelType);
			_chikouSpanLabel.SetValueLabelType(labelType);
			_senkouSpanALabel.SetValueLabelType(labelType);
			_senkouSpanBLabel.SetValueLabelType(labelType);
		}

		/// <summary>
		/// Gets or sets whether Tenkan-Sen (Conversion Line) is visible on the chart or not. Enabled by default.
		/// </summary>
		[Description("Show Tenkan-Sen (Conversion Line). Enabled by default."), DefaultValue(true)]
		public bool ShowTenkanSen
		{
			get => _showTenkanSen;
			set
			{
				// The flag is stored even before the series exist so that CreateSeries can read
				// it. After attachment, a delegate passed to ApplyIfConstructed updates the
				// series, then the label, then requests an appearance update.
				_showTenkanSen = value;
				if (_tenkanSenSeries != null)
					ApplyIfConstructed(new Action(delegate ()
					{
						_tenkanSenSeries.Visible = value;
						_tenkanSenLabel.SetVisibility(value);
						Update(IndicatorUpdateFlags.Appearance);
					}));
			}
		}

		/// <summary>
		/// Gets or sets whether Kijun-Sen (Base Line) is visible on the chart or not. Enabled by default.
		/// </summary>
		[Description("Show Kijun-Sen (Base Line). Enabled by default."), DefaultValue(true)]
		public bool ShowKijunSen
		{
			get => _showKijunSen;
			set
			{
				// Hiding the line also hides its label; only an appearance update follows, because
				// the values do not change.
				_showKijunSen = value;
				if (_kijunSenSeries != null)
					ApplyIfConstructed(new Action(delegate ()
					{
						_kijunSenSeries.Visible = value;
						_kijunSenLabel.SetVisibility(value);
						Update(IndicatorUpdateFlags.Appearance);
					}));
			}
		}

		/// <summary>
		/// Gets or sets if Chikou Span (Lagging Span) is visible on the chart or not. Enabled by default.
		/// </summary>
		[Description("Show Chikou Span (Lagging Span). Enabled by default."), DefaultValue(true)]
		public bool ShowChikouSpan
		{
			get => _showChikouSpan;
			set
			{
				// Hiding only toggles visibility and the label; nothing is recalculated.
				_showChikouSpan = value;
				if (_chikouSpanSeries != null)
					ApplyIfConstructed(new Action(delegate ()
					{
						_chikouSpanSeries.Visible = value;
						_chikouSpanLabel.SetVisibility(value);
						Update(IndicatorUpdateFlags.Appearance);
					}));
			}
		}

		/// <summary>
		/// Gets or sets the number of time periods in Tenkan-Sen (Conversion Line) calculation.
		/// 9 periods by default.
		/// </summary>
		[Description("The number of time periods in Tenkan-Sen (Conversion Line) calculation, set to 9 periods by default."),
			DefaultValue(typeof(int), "9")]
		public int TenkanSenPeriodCount
		{
			get => _tenkanSenPeriodCount;
			set
			{
				// Periods below 1 are raised to 1, so 0 or -5 becomes 1. A change requests a data
				// update because the computed values and X positions depend on the period.
				if (value < 1) value = 1;
				_tenkanSenPeriodCount = value;
				if (_tenkanSenSeries != null)
					Update(IndicatorUpdateFlags.Data);
			}
		}

		/// <summary>
		/// Gets or sets the number of time periods in Kijun-Sen (Base Line) calculation.
		/// 26 periods by default.
		/// </summary>
		[Description("The number of time periods in Kijun-Sen (Base Line) calculation, set to 26 periods by default."),
			DefaultValue(typeof(int), "26")]
		public int KijunSenPeriodCount
		{
			get => _kijunSenPeriodCount;
			set
			{
				// Clamped the same way. Besides the Kijun-Sen itself, this period sets Senkou Span
				// A's first bar in SetValues and its buffer size.
				if (value < 1) value = 1;
				_kijunSenPeriodCount = value;
				if (_kijunSenSeries != null)
					Update(IndicatorUpdateFlags.Data);
			}
		}

		/// <summary>
		/// Gets or sets the number of time periods in Chikou Span (Lagging Span) calculation.
		/// 26 periods in the past by default.
		/// </summary>
		[Description("The number of time periods in Chikou Span (Lagging Span) calculation, set to 26 periods in the past by default."),
			DefaultValue(typeof(int), "-26")]
		public int ChikouSpanPeriodCount
		{
			get => _chikouSpanPeriodCount;
			set
			{
				// Not clamped: a negative value shifts the lagging line back by that many bars, a
				// positive one forward, and 0 places point i at bar i before the difference and
				// offset are added.
				_chikouSpanPeriodCount = value;
				if (_chikouSpanSeries != null)
					Update(IndicatorUpdateFlags.Data);
			}
		}

		/// <summary>
		/// Gets or sets the number of time periods in Senkou Span B (Leading Span B) calculation.
		/// 52 periods by default.
		/// </summary>
		[Description("The number of time periods in Senkou Span B (Leading Span B) calculation, set to 52 periods by default."),
			DefaultValue(typeof(int), "52")]
		public int SenkouSpanBPeriodCount
		{
			get => _senkouSpanBPeriodCount;
			set
			{
				// Clamped to at least 1 like the other periods; with the default 52, Senkou Span
				// B's first bar is 76.
				if (value < 1) value = 1;
				_senkouSpanBPeriodCount = value;
				if (_senkouSpanBSeries != null)
					Update(IndicatorUpdateFlags.Data);
			}
		}

		/// <summary>
		/// Gets or sets the color of the Tenkan-Sen (Conversion Line).
		/// </summary>
		[Description("The color of the Tenkan-Sen (Conversion Line).")]
		public Color TenkanSenColor
		{
			get => _tenkanSenColor;
			set
			{
				// Stored first so CreateSeries uses it if no series exists yet; otherwise the line
				// and its label are recolored together before an appearance update.
				_tenkanSenColor = value;
				if (_tenkanSenSeries != null)
					ApplyIfConstructed(new Action(delegate ()
					{
						_tenkanSenSeries.LineStyle.Color = value;
						_tenkanSenLabel.SetValueLabelColor(value);
						Update(IndicatorUpdateFlags.Appearance);
					}));
			}
		}

		/// <summary>
		/// Gets or sets the color of the Kijun-Sen (Base Line).
		/// </summary>
		[Description("The color of the Kijun-Sen (Base Line).")]
		public Color KijunSenColor
		{
			get => _kijunSenColor;
			set
			{
				// Like the other line colors, this recolors only its own line and label.
				_kijunSenColor = value;
				if (_kijunSenSeries != null)
					ApplyIfConstructed(new Action(delegate ()
					{
						_kijunSenSeries.LineStyle.Color = value;
						_kijunSenLabel.SetValueLabelColor(value);
						Update(IndicatorUpdateFlags.Appearance);
					}));
			}
		}

		/// <summary>
		/// Gets or sets the color of the Chikou Span (Lagging Span).
		/// </summary>
		[Description("The color of the Chikou Span (Lagging Span).")]
		public Color ChikouSpanColor
		{
			get => _chikouSpanColor;
			set
			{
				_chikouSpanColor = value;
				if (_chikouSpanSeries != null)
					ApplyIfConstructed(new Action(delegate ()
					{
						_chikouSpanSeries.LineStyle.Color = value;
						_chikouSpanLabel.SetValueLabelColor(value);
						Update(IndicatorUpdateFlags.Appearance);
					}));
			}
		}

		/// <summary>
		/// Gets or sets the color of the Senkou Span A (Leading Span A).
		/// </summary>
		[Description("The color of the Senkou Span A (Leading Span A).")]
		public Color SenkouSpanAColor
		{
			get => _senkouSpanAColor;
			set
			{
				_senkouSpanAColor = value;
				if (_senkouSpanASeries != null)
					ApplyIfConstructed(new Action(delegate ()
					{
						_senkouSpanASeries.LineStyle.Color = value;
						_senkouSpanALabel.SetValueLabelColor(value);
						Update(IndicatorUpdateFlags.Appearance);
					}));
			}
		}

		/// <summary>
		/// Gets or sets the color of the Senkou Span B (Leading Span B).
		/// </summary>
		[Description("The color of the Senkou Span B (Leading Span B).")]
		public Color SenkouSpanBColor
		{
			get => _senkouSpanBColor;
			set
			{
				_senkouSpanBColor = value;
				if (_senkouSpanBSeries != null)
					ApplyIfConstructed(new Action(delegate ()
					{
						_senkouSpanBSeries.LineStyle.Color = value;
						_senkouSpanBLabel.SetValueLabelColor(value);
						Update(IndicatorUpdateFlags.Appearance);
					}));
			}
		}

		/// <summary>
		/// Gets or sets the width of the Ichimoku Cloud lines.
		/// </summary>
		[Description("Gets or sets the width of the Ichimoku Cloud lines."), DefaultValue(1.5)]
		public double LineWidth
		{
			get => _lineWidth;
			set
			{
				// No range check is made; the double is narrowed to float for each of the five
				// lines, and the cloud series is not touched.
				_lineWidth = value;
				if (_tenkanSenSeries != null && _kijunSenSeries != null && _chikouSpanSeries != null && _senkouSpanASeries != null && _senkouSpanBSeries != null)
					ApplyIfConstructed(new Action(delegate ()
					{
						_tenkanSenSeries.LineStyle.Width = (float)value;
						_kijunSenSeries.LineStyle.Width = (float)value;
						_chikouSpanSeries.LineStyle.Width = (float)value;
						_senkouSpanASeries.LineStyle.Width = (float)value;
						_senkouSpanBSeries.LineStyle.Width = (float)value;
						Update(IndicatorUpdateFlags.Appearance);
					}));
			}
		}

		/// <summary>
		/// Gets or sets if Data Cursor is allowed to track this indicator.
		/// </summary>
		[Description("Allow Data Cursor to track this indicator."), DefaultValue(true)]
		public bool TrackIndicator
		{
			get => _trackIndicator;
			set
			{
				// Switches cursor tracking on all six series at once; unlike the other setters, it
				// requests no Update afterwards.
				_trackIndicator = value;
				if (_cloudSeries != null && _tenkanSenSeries != null && _kijunSenSeries != null && _chikouSpanSeries != null && _senkouSpanASeries != null && _senkouSpanBSeries != null)
					ApplyIfConstructed(new Action(delegate ()
					{
						_cloudSeries.CursorTrackEnabled = _tenkanSenSeries.CursorTrackEnabled = _kijunSenSeries.CursorTrackEnabled = _chikouSpanSeries.CursorTrackEnabled
						= _senkouSpanASeries.CursorTrackEnabled = _senkouSpanBSeries.CursorTrackEnabled = value;
					}));
			}
		}

		/// <summary>
		/// Gets or sets whether this indicator gets clipped outside its own Segment.
		/// </summary>
		[Description("Ichimoku Cloud is clipped outside the main segment, and not shown on segment indicators."),
			DefaultValue(typeof(bool), "True")]
		public bool LimitYToStackSegment
		{
			get => _limitYToStackSegment;
			set
			{
				// Changes clipping on all six series and the five labels' out-of-bounds handling
				// together, then requests an appearance update.
				_limitYToStackSegment = value;
				if (_cloudSeries != null && _tenkanSenSeries != null && _kijunSenSeries != null && _chikouSpanSeries != null && _senkouSpanASeries != null && _senkouSpanBSeries != null)
					ApplyIfConstructed(new Action(delegate ()
					{
						_cloudSeries.LimitYToStackSegment = _tenkanSenSeries.LimitYToStackSegment = _kijunSenSeries.LimitYToStackSegment = _chikouSpanSeries.LimitYToStackSegment
						= _senkouSpanASeries.LimitYToStackSegment = _senkouSpanBSeries.LimitYToStackSegment = value;
						_tenkanSenLabel.SetVisibilityOfYOutofBoundsValue(value);
						_kijunSenLabel.SetVisibilityOfYOutofBoundsValue(value);
						_chikouSpanLabel.SetVisibilityOfYOutofBoundsValue(value);
						_senkouSpanALabel.SetVisibilityOfYOutofBoundsValue(value);
						_senkouSpanBLabel.SetVisibilityOfYOutofBoundsValue(value);
						Update(IndicatorUpdateFlags.Appearance);
					}));
			}
		}

		/// <summary>
		/// Reference comparison used as the FindIndex predicate in GetYAxisIndex.
		/// </summary>
		private bool IsOwnYAxis(AxisY axis) => axis == _yAxis;
	}
}
