/*
 * Serves as the X axis of an XY chart view. It converts between axis values and horizontal pixel
 * coordinates, picks tick spacing and label formats, measures the vertical space the axis needs,
 * and splits the visible range into segments around scale breaks. mudec rebuilds the segment lists
 * and page settings in m_drawingSettings that mtyav, mtyay, CoordToValue and muden later read, so
 * after a range or size change it must run before those lookups are current.
 * OnScrollPositionChanged moves the range as real-time data advances and calls muddx to drop
 * series data and markers left behind. Fit collects every series' X extent in parallel and sets
 * the range to cover them, and the dependency property callbacks copy WPF values into the m_
 * fields and invalidate the chart.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using ElvaRo.WPF.ChartingMVVM.Extensions;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM.Axes
{
	/// <summary>
	/// Serializable, but every drawing cache is marked NonSerialized and is rebuilt in
	/// OnDeserialized, so only configuration values survive a round trip.
	/// </summary>
	[global::System.Serializable]
	[Description("X axis class.")]
	public class AxisX : AxisXYBase
	{
		// Fields this class reads and writes: the estimated label width and the label formats last used.
		internal int mucri;
		internal string mucrp;
		internal string mucsm;
		internal string mucsn;
		internal string mudgg;
		internal string mudgh;
		/// <summary>
		/// Value units per pixel, set in PanLinear from view.anapi measured over 100 pixels and
		/// divided by 100. mudel and mudem use it to place a value one step past a break edge.
		/// </summary>
		internal double m_dValuePerPixel;
		/// <summary>
		/// Set to true only when Scrolling mode shifts the range in OnScrollPositionChanged. Every
		/// other scroll mode clears it on the next position change.
		/// </summary>
		[NonSerialized]
		internal bool mudct;

		/// <summary>
		/// mudcj, mudck, mudcl and mudcm each hold one draw item. FreeDrawData disposes them and
		/// sets them to null, so any code that reads them must allow null.
		/// </summary>
		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData mudcj;

		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData mudck;

		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData mudcl;

		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData mudcm;

		/// <summary>
		/// mudcn and mudco are not serialized and are not touched by any method in this class.
		/// </summary>
		[NonSerialized]
		internal BarGroupData mudcn;

		[NonSerialized]
		internal BarGroupData mudco;

		/// <summary>
		/// Pixel span of sweep page 0. muddp, muddq and CoordToValue return page 0 when a
		/// coordinate falls between X and Right.
		/// </summary>
		[NonSerialized]
		internal RectangleRD mudcp;

		/// <summary>
		/// Pixel span of sweep page 1. It is tested only when it is not empty, so an axis with one
		/// page never reports page 1.
		/// </summary>
		[NonSerialized]
		internal RectangleRD mudcq;

		/// <summary>
		/// mudec sets this to -1 and then to 0 once the range is valid, so -1 marks a layout that
		/// was abandoned because of an empty or inverted range.
		/// </summary>
		[NonSerialized]
		internal int mudcr = -1;

		[NonSerialized]
		internal int mudcs = -1;

		internal ColorRD m_colorGrid; // colour of the grid-strip rectangles DrawXAxis draws
		internal System.Windows.Input.Cursor m_cursorNibScaleDrag; // set by Construct

		/// <summary>
		/// mudcf to mudci are lists of draw items that FreeDrawData disposes. OnDeserialized
		/// recreates them because field initializers do not run for non-serialized fields.
		/// </summary>
		[NonSerialized]
		internal List<global::ElvaRo.RenderingEngine.DrawData> mudcf = new List<global::ElvaRo.RenderingEngine.DrawData>();

		[NonSerialized]
		internal List<global::ElvaRo.RenderingEngine.DrawData> mudcg = new List<global::ElvaRo.RenderingEngine.DrawData>();

		[NonSerialized]
		internal List<global::ElvaRo.RenderingEngine.DrawData> mudch = new List<global::ElvaRo.RenderingEngine.DrawData>();

		[NonSerialized]
		internal List<global::ElvaRo.RenderingEngine.DrawData> mudci = new List<global::ElvaRo.RenderingEngine.DrawData>();

		/// <summary>
		/// Holds the page 0 and page 1 segment lists and the per-page tick settings (formats,
		/// MinStep, XFactor). mudec rebuilds it for each layout, and the conversion methods read
		/// it.
		/// </summary>
		[NonSerialized]
		internal XAxisDrawingSettings m_drawingSettings = new XAxisDrawingSettings();

		/// <summary>
		/// One rectangle for each laid-out segment of both pages, cleared and refilled by mudec.
		/// </summary>
		[NonSerialized]
		internal List<RectangleRD> mudcv = new List<RectangleRD>();

		[NonSerialized]
		internal XAxisDrawingSettings mudcw = new XAxisDrawingSettings();

		/// <summary>
		/// Points at PageSettings0 after a layout without breaks. The break layout path does not
		/// update it.
		/// </summary>
		[NonSerialized]
		internal AxisPageSettings mudcx;

		/// <summary>
		/// The single full-range segment built by mudec when no breaks apply. mudeq compares
		/// segments against it and reads its bounds.
		/// </summary>
		[NonSerialized]
		internal global::tasqq m_activeAxisRange;

		/// <summary>
		/// mudcz and mudda store the value offset reached when panning first moved the minimum or
		/// maximum edge into a break. Later moves inside that gap add to this offset.
		/// </summary>
		[NonSerialized]
		internal double mudcz;

		[NonSerialized]
		internal double mudda;

		/// <summary>
		/// Heights of the title and the units text that muddz measured last. They are 0 when the
		/// text is hidden.
		/// </summary>
		[NonSerialized]
		internal float muddb;

		[NonSerialized]
		internal float muddc;

		[NonSerialized]
		internal float muddd;

		/// <summary>
		/// The break list that the conversions consult. The ScaleBreakIndex of each segment and the
		/// m_iGapRenderingIndex of each break index into this list.
		/// </summary>
		[NonSerialized]
		internal ScaleBreakList muddg;

		[NonSerialized]
		internal int muddh;

		/// <summary>
		/// Label widths measured along the axis by muddz or muder, one per tick label plus optional
		/// end-point labels.
		/// </summary>
		[NonSerialized]
		internal List<float> mudde = new List<float>();

		/// <summary>
		/// Cached axis thickness from muddz. A value of -1 forces a full recalculation, which is
		/// why FreeDrawData, OnDeserialized and mudec reset it.
		/// </summary>
		[NonSerialized]
		internal float muddf = -1f;

		[NonSerialized]
		internal float muddi;

		internal Triggering m_triggering;

		internal XAxisScrollMode m_enumScrollMode;

		internal double m_dScrollPos;

		internal double m_dScrollingGapPercents;

		internal AxisXTitle m_title;

		internal AxisXTitle m_units;

		internal double m_dSteppingInterval = 1.0;

		internal double m_dSweepingGapPercents = 5.0;

		internal double m_dPositionInPercents = 100.0;

		internal AlignmentVertical m_enumAlignment = AlignmentVertical.Bottom;

		internal Alignment m_enumLabelsPos = Alignment.Far;

		/// <summary>
		/// The default -1 matches the GridSegmentIndex property default. SetGridSegmentIndex never
		/// stores anything lower.
		/// </summary>
		internal int m_iGridSegmentIndex = -1;

		/// <summary>
		/// The user's own break collection, which stays separate from muddg. mudeh builds filtered
		/// and merged copies from it.
		/// </summary>
		internal ScaleBreaksCollection m_listScaleBreaksFromUser = new ScaleBreaksCollection();

		internal XAxisExplicitAutoPlacementSide m_eExplicitAutoPlacementSide = XAxisExplicitAutoPlacementSide.Bottom;

		/// <summary>
		/// Major tick values that muddz computes while measuring. mudec reuses them in the no-break
		/// layout instead of computing them again, and FreeDrawData clears them.
		/// </summary>
		private double[] m_aMajorGrid;

		/// <summary>
		/// m_iLastGraphWidth and m_fLastLabelMaxWidth form the hysteresis memory of
		/// CalculateAutoDivSpacing. Both start at -1, so the first call always stores fresh values.
		/// </summary>
		private int m_iLastGraphWidth = -1;

		private float m_fLastLabelMaxWidth = -1f;

		public AxisX(ViewXY owner)
			: base(owner)
		{
			// Adding an axis with an owner marks every X axis already in that owner as not created
			// internally, even though this axis is not in the list yet.
			if (owner != null && owner.m_listXAxes != null)
			{
				foreach (AxisX xAxis in owner.m_listXAxes)
				{
					xAxis.m_bCreatedInternally = false;
				}
			}

			// Construct creates the title, units, triggering and break lists first.
			// InitializeLabelFormats then copies the label formats into the caches and the page
			// settings.
			Construct();
			InitializeLabelFormats();
		}

		public AxisX()
		{
			Construct();
			InitializeLabelFormats();
		}

		/// <summary>
		/// Runs when a node is removed. Only an axis its owner has marked as disposed takes itself
		/// out of the chart's X axis list, and a null owner or chart skips the removal.
		/// </summary>
		internal override void muegk(ChartNode node)
		{
			if (m_bIsDisposedByOwner && m_owner != null && m_owner.Chart != null && m_owner.Chart.m_viewXY.m_listXAxes != null)
			{
				m_owner.Chart.m_viewXY.m_listXAxes.Remove((AxisX)node);
			}
		}

		/// <summary>
		/// Sets the format caches mucsn, mucsm and mucrp to the configured formats. An empty number
		/// format becomes "0.###" in the page settings and an empty time format becomes "", so the
		/// label code always has a non-null format.
		/// </summary>
		private void InitializeLabelFormats()
		{
			mucsn = m_strLabelsTimeFormat;
			mucsm = m_strLabelsNumberFormat;
			mucrp = m_strLabelsTimeFormat;
			if (!string.IsNullOrEmpty(m_strLabelsNumberFormat))
			{
				m_drawingSettings.PageSettings0.TickTextFormat = m_strLabelsNumberFormat;
			}
			else
			{
				m_drawingSettings.PageSettings0.TickTextFormat = "0.###";
			}

			if (!string.IsNullOrEmpty(m_strLabelsTimeFormat))
			{
				m_drawingSettings.PageSettings0.TimeFormat = m_strLabelsTimeFormat;
			}
			else
			{
				m_drawingSettings.PageSettings0.TimeFormat = "";
			}
		}

		/// <summary>
		/// On disposing, the draw data, title, triggering, units and break copies are released. The
		/// three child references are set to null in both cases so that later calls skip them.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				FreeDrawData();

				if (m_title != null) m_title.Dispose();
				if (m_triggering != null) m_triggering.Dispose();
				if (m_units != null) m_units.Dispose();
				if (muddg != null)
				{
					muddg.DisposeAllAndClear();
				}
			}

			m_title = null;
			m_triggering = null;
			m_units = null;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Any previous title is disposed before it is replaced. SetCurrentValue then raises
		/// OnTitleChanged, which sees m_title already equal to the new value and returns without
		/// invalidating.
		/// </summary>
		protected virtual void CreateTitle()
		{
			if (m_title != null)
			{
				m_title.Dispose();
			}

			m_title = new AxisXTitle(this);
			SetCurrentValue(AxisX.TitleProperty, m_title);
		}

		/// <summary>
		/// Builds a hidden "Units" caption with default color, no shadow, bottom-right alignment
		/// and a distance of 25. Each field is set first and then pushed to its dependency
		/// property, so the property getters report the same values as the fields.
		/// </summary>
		protected virtual void CreateUnits()
		{
			m_units = new AxisXTitle(this, FontUsage.Default);
			m_units.m_strTitleText = "Units";
			m_units.m_dAngle = 0.0;
			m_units.m_bVisible = false;
			ChartTools.SetColorAndUpdateColorRD(ref m_units.m_colorUI, DefaultColors.AxisUnits, ref m_units.m_color);
			m_units.m_shadow.m_style = TextShadowStyle.Off;
			m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
			m_units.m_enumHorizAlign = XAxisTitleAlignmentHorizontal.Right;
			m_units.m_iDistanceFromAxis = 25;
			m_units.SetCurrentValue(TitleBase.TextProperty, m_units.m_strTitleText);
			m_units.SetCurrentValue(TitleBase.AngleProperty, m_units.m_dAngle);
			m_units.SetCurrentValue(TitleBase.VisibleProperty, m_units.m_bVisible);
			m_units.SetCurrentValue(TitleBase.ColorProperty, m_units.m_colorUI);
			m_units.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_units.m_shadow.m_style);
			m_units.SetCurrentValue(AxisXTitle.VerticalAlignProperty, m_units.m_enumVertAlign);
			m_units.SetCurrentValue(AxisXTitle.HorizontalAlignProperty, m_units.m_enumHorizAlign);
			m_units.SetCurrentValue(AxisTitle.DistanceToAxisProperty, m_units.m_iDistanceFromAxis);
			SetCurrentValue(AxisX.UnitsProperty, m_units);
		}

		/// <summary>
		/// The X axis nib is 8 wide and 3 high. RaiseDependenciesInternally publishes the changed
		/// size fields.
		/// </summary>
		protected override void CreateScaleNib()
		{
			base.CreateScaleNib();
			m_scaleNib.m_size.m_dHeight = 3.0;
			m_scaleNib.m_size.m_dWidth = 8.0;
			m_scaleNib.m_size.RaiseDependenciesInternally();
		}

		/// <summary>
		/// The SetCurrentValue call runs OnTriggeringChanged, which finds m_triggering already
		/// equal to the new value and does nothing more.
		/// </summary>
		private void CreateTriggering()
		{
			m_triggering = new Triggering(this);
			SetCurrentValue(AxisX.TriggeringProperty, m_triggering);
		}

		/// <summary>
		/// Major and minor ticks default to the Far alignment. muddz counts the full tick length
		/// for this alignment and half of it for Center.
		/// </summary>
		protected override void CreateMajorTickStyle()
		{
			base.CreateMajorTickStyle();
			m_majorTickStyle.m_enumAlignment = Alignment.Far;
			m_majorTickStyle.SetCurrentValue(AxisTickStyle.AlignmentProperty, m_majorTickStyle.m_enumAlignment);
		}

		protected override void CreateMinorTickStyle()
		{
			base.CreateMinorTickStyle();
			m_minorTickStyle.m_enumAlignment = Alignment.Far;
			m_minorTickStyle.SetCurrentValue(AxisTickStyle.AlignmentProperty, m_minorTickStyle.m_enumAlignment);
		}

		/// <summary>
		/// Binary deserialization does not run field initializers, so every NonSerialized list and
		/// settings object would be null. The -1 sentinels also come back as 0, which would make
		/// muddz trust a cached thickness of 0.
		/// </summary>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			mudcf = new List<global::ElvaRo.RenderingEngine.DrawData>();
			mudcg = new List<global::ElvaRo.RenderingEngine.DrawData>();
			mudch = new List<global::ElvaRo.RenderingEngine.DrawData>();
			mudci = new List<global::ElvaRo.RenderingEngine.DrawData>();
			mudde = new List<float>();
			m_drawingSettings = new XAxisDrawingSettings();
			mudcv = new List<RectangleRD>();
			mudcp = default(RectangleRD);
			mudcq = default(RectangleRD);
			mudcr = -1;
			mudcs = -1;
			muddf = -1f;
			mudcw = new XAxisDrawingSettings();
		}

		/// <summary>
		/// A replaced triggering object is disposed, but the same instance is kept. A null value is
		/// replaced by a fresh default through CreateTriggering, so m_triggering is never left null
		/// here.
		/// </summary>
		private void SetTriggering(Triggering triggering)
		{
			if (m_triggering != null && m_triggering != triggering)
			{
				m_triggering.Dispose();
			}

			m_triggering = triggering;
			if (m_triggering != null)
			{
				m_triggering.SetSubNodeOwners(this);
			}
			else
			{
				CreateTriggering();
			}
		}

		/// <summary>
		/// Unlike triggering, a null title is stored as given. Code that reads m_title must check
		/// for null, as muddz does before it measures.
		/// </summary>
		private void SetTitle(AxisXTitle title)
		{
			if (m_title != null && m_title != title)
			{
				m_title.Dispose();
			}

			m_title = title;
			if (m_title != null)
			{
				m_title.SetSubNodeOwners(this);
			}
		}

		private void SetUnits(AxisXTitle units)
		{
			if (m_units != null && m_units != units)
			{
				m_units.Dispose();
			}

			m_units = units;
			if (m_units != null)
			{
				m_units.SetSubNodeOwners(this);
			}
		}

		/// <summary>
		/// Values below -1 are clamped, so -5 is stored as -1.
		/// </summary>
		private void SetGridSegmentIndex(int index)
		{
			if (index < -1)
			{
				m_iGridSegmentIndex = -1;
			}
			else
			{
				m_iGridSegmentIndex = index;
			}
		}

		/// <summary>
		/// Computes the major tick values for one page. MinStep comes from CalculateAutoDivSpacing
		/// when auto spacing is on and from CalculateTickSpace otherwise. CalculateTicksFromMinStep
		/// then places the ticks and returns the label format, which is also stored as
		/// AutoLabelsFormat.
		/// </summary>
		internal double[] mucqi(int graphWidth, out string format, double minimum, double maximum)
		{
			AxisPageSettings labelInfo = m_drawingSettings.PageSettings0;
			if (m_bAutoDivSpacing)
			{
				labelInfo.MinStep = CalculateAutoDivSpacing(graphWidth, minimum, maximum);
			}
			else
			{
				int labelWidth;
				labelInfo.MinStep = CalculateTickSpace(minimum, maximum, graphWidth, out labelWidth);
			}

			double[] result = CalculateTicksFromMinStep(labelInfo.MinStep, minimum, maximum, out format);
			labelInfo.AutoLabelsFormat = format;
			return result;
		}

		/// <summary>
		/// Estimates the step from digit counts. Each end contributes its decimal magnitude plus 1,
		/// with one more for a fractional minimum or a negative maximum. A string of zeros three
		/// digits longer than the larger count is measured and 8 is added. For min 0 and max 1000
		/// the counts are 2 and 4, so "0000000" is measured; if that gives 58 px, a 580 px graph
		/// with 0% spacing fits 10 labels and the step is 100.
		/// </summary>
		private double CalculateDivSpacingByDigits(int graphWidth, double minimum, double maximum)
		{
			mucri = (int)Math.Log10(Math.Abs((minimum != 0.0) ? minimum : 1.0));
			if (mucri < 0)
			{
				mucri = -mucri;
			}

			mucri++;
			if (minimum < 1.0)
			{
				mucri++;
			}

			int num = (int)Math.Log10(Math.Abs((maximum != 0.0) ? maximum : 1.0));
			if (num < 0)
			{
				num = -num;
			}

			num++;
			if (maximum < 0.0)
			{
				num++;
			}

			// num2 is the digit count of the widest end value. Its measured width, plus 8, becomes
			// mucri, the estimated label width.
			int num2 = Math.Max(mucri, num);
			mucri = (int)AxisBase.CalculateSizeOfString(new string('0', num2 + 3), m_labelsFont, m_dLabelsAngle, m_chart.amxcp).Width + 8;
			// Label count = graph width / (label width × (100 + spacing percent) / 100). For
			// example, 58 px labels with 20% spacing on 580 px give (int)(580 / 69.6) = 8 labels.
			int num3 = (int)(graphWidth / (mucri * (100.0 + m_dAutoDivSpacePercent) / 100.0));
			double num4;
			// With one label or none, the step is the whole range.
			if (num3 <= 1)
			{
				num4 = maximum - minimum;
			}
			else
			{
				num4 = (maximum - minimum) / num3;
			}

			// The step is made positive and floored at m_cdDIT, so an inverted or empty range
			// cannot produce a zero or negative step.
			num4 = Math.Max(Math.Abs(num4), m_cdDIT);
			int num5 = (int)(Math.Abs(Math.Log10(num4)) + 1.0);
			// When the step itself needs more digits than the end values, as with small fractional
			// steps, the sample label is widened to that digit count (one more below 1) and the
			// count and step are computed again with the wider label.
			if (num2 < num5)
			{
				if (num4 < 1.0)
				{
					num5++;
				}

				mucri = (int)AxisBase.CalculateSizeOfString(new string('0', num5 + 3), m_labelsFont, m_dLabelsAngle, m_chart.amxcp).Width + 8;
				num3 = (int)(graphWidth / (mucri * (100.0 + m_dAutoDivSpacePercent) / 100.0));
				if (num3 <= 1)
				{
					num4 = maximum - minimum;
				}
				else
				{
					num4 = (maximum - minimum) / num3;
				}

				num4 = Math.Max(Math.Abs(num4), m_cdDIT);
			}

			return num4;
		}

		// The chart's measure delegate is amxcp.
		/// <summary>
		/// Measures a sample label built from the axis maximum and returns its extent along the
		/// horizontal direction at the label angle, rounded up.
		/// </summary>
		internal int CalculateLabelWidthAtAxisMax(bool useDip)
		{
			// The sample text follows the value type: time and date values are formatted for the
			// visible range, numbers use a string-table format, and other types go through
			// FormatAxisValue. If the conversion throws, the sample stays at DateTime.MaxValue.
			// Negative times get a string-table prefix.
			string text;
			if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
			{
				string format = AxisBase.GetTimeFormatByVisibleRange(m_dMaximum - m_dMinimum);
				if (m_dMaximum >= 0.0)
				{
					DateTime dateTime = DateTime.MaxValue;
					try
					{
						if (m_dMaximum <= DateTime.MaxValue.Second)
						{
							TimeSpan timeSpan = TimeSpan.FromSeconds(m_dMaximum);
							dateTime = new DateTime(timeSpan.Ticks);
						}
					}
					catch
					{
					}
					text = dateTime.ToString(format);
				}
				else
				{
					DateTime dateTime = DateTime.MaxValue;
					try
					{
						if (-m_dMaximum <= DateTime.MaxValue.Second)
						{
							dateTime = new DateTime(TimeSpan.FromSeconds(-m_dMaximum).Ticks);
						}
					}
					catch
					{
					}
					text = StringTable.Get(50885) + dateTime.ToString(format);
				}
			}
			else if (m_valueType == AxisValueType.Number)
			{
				text = m_dMaximum.ToString(StringTable.Get(50956));
			}
			else
			{
				text = FormatAxisValue(m_dMaximum, "", StringTable.Get(50945), true);
			}
			// Without a chart or renderer there is nothing to measure with, so a fixed estimate of
			// 20 px is returned.
			if (m_chart == null)
			{
				return 20;
			}
			if (m_chart.m_rd == null)
			{
				return 20;
			}
			SharpDX.Vector2 direction = new SharpDX.Vector2(1f, 0f);
			RectangleRD bounds = RectangleRD.Empty;
			if (useDip)
			{
				bounds = m_chart.amxcp.Invoke(text, m_labelsFont);
			}
			else
			{
				bounds = m_chart.amxcp.Invoke(text, m_labelsFont);
			}
			// The measured rectangle is projected onto the horizontal unit vector at the label
			// angle and rounded up, which gives the label's width along the axis.
			return (int)Math.Ceiling((double)Tools3D.CalculateRectProjectionOnVector(bounds, m_dLabelsAngle, direction));
		}

		/// <summary>
		/// Chooses the value step for auto tick spacing. It measures the wider of the formatted end
		/// values and works out how many labels fit. The raw step is snapped to a 1-2-5 value by
		/// muctt, and for numbers decimals are added until neighbouring labels differ. It then
		/// measures again with the final format and returns the snapped step. mucri is set to the
		/// label width, including the spacing allowance.
		/// </summary>
		private double CalculateAutoDivSpacing(int graphWidth, double minimum, double maximum)
		{
			double num = maximum - minimum;
			string text = IsLabelTimeFormat() ? AxisBase.GetTimeFormatByVisibleRange(num) : GetDefaultLabelFormat();
			bool isValid;
			string val = FormatAxisValue(minimum, text, text, out isValid);
			string val2 = FormatAxisValue(maximum, text, text, out isValid);
			int length = val.Length;
			int length2 = val2.Length;
			// Labels longer than 20 characters are replaced by 20 zeros for measuring, which
			// limits the width estimate for extreme values.
			if (20 < length || 20 < length2)
			{
				length = length2 = 20;
				val = val2 = new string('0', length);
			}

			float width = AxisBase.CalculateSizeOfString((length < length2) ? val2 : val, m_labelsFont, m_dLabelsAngle, m_chart.amxcp).Width;
			int num2 = (int)(graphWidth / ((double)width * (100.0 + m_dAutoDivSpacePercent) / 100.0));
			// An upper step limit of 1e12. Above it, and when widening fails,
			// CalculateAutolabelsFormat picks the format instead.
			double num3 = 1E+12;
			double num4;
			if (num2 <= 1)
			{
				num4 = maximum - minimum;
			}
			else
			{
				double num5 = (maximum - minimum) / num2;
				// The decade is the rounded log10 of the raw step. For example, raw step 37 gives
				// log10 1.57, so the decade is 2, and muctt turns the step into 50.
				int num6 = (int)Math.Round(Math.Log10(num5));
				num4 = muctt(num5, num6);
				// The remainder of minimum against the step. The first candidate tick and the
				// final end labels are shifted by it.
				double num7 = minimum % num4;
				if (!IsLabelTimeFormat())
				{
					double num8 = minimum - num7;
					double num9 = num8 + num4;
					double num10 = num9 + num4;
					// A step below 1 needs decimals, so one place is added before three
					// consecutive ticks are compared.
					if (Math.Log10(num4) < 0.0)
					{
						text = mucuf(text, num);
					}

					string text2 = FormatAxisValue(num8, text, text, out isValid);
					string text3 = FormatAxisValue(num9, text, text, out isValid);
					string text4 = FormatAxisValue(num10, text, text, out isValid);
					// The format gains one decimal at a time, up to 13 times, until three
					// consecutive ticks format to different strings. Each pass moves the sample
					// one step forward, so the loop stops once the labels can be told apart.
					int num11 = 13;
					while ((text2 == text3 || text3 == text4) && 0 < num11--)
					{
						text = mucuf(text, num);
						num8 = num9;
						num9 = num8 + num4;
						num10 = num9 + num4;
						text2 = FormatAxisValue(num8, text, text, out isValid);
						text3 = FormatAxisValue(num9, text, text, out isValid);
						text4 = FormatAxisValue(num10, text, text, out isValid);
					}

					if (num11 <= 0 || num3 < num5)
					{
						double x = num5;
						CalculateAutolabelsFormat(num5, ref text, ref x, double.NaN);
					}
				}

				val = FormatAxisValue(minimum + num7, text, text, out isValid);
				val2 = FormatAxisValue(maximum - num7, text, text, out isValid);
			}

			// Both end labels are measured again with the final format and with the spacing
			// percent added. The wider of the two decides the label count.
			width = (float)((double)AxisBase.CalculateSizeOfString(val, m_labelsFont, m_dLabelsAngle, m_chart.amxcp).Width * (100.0 + m_dAutoDivSpacePercent) / 100.0);
			float num14 = (float)((double)AxisBase.CalculateSizeOfString(val2, m_labelsFont, m_dLabelsAngle, m_chart.amxcp).Width * (100.0 + m_dAutoDivSpacePercent) / 100.0);
			width = Math.Max(width, num14);
			float num15 = Math.Abs(m_iLastGraphWidth - graphWidth);
			float num16 = Math.Abs(m_fLastLabelMaxWidth - width);
			// Hysteresis: if the graph width and the label width are both within 5 px of the last
			// call, the stored pair is reused. This stops the tick count from switching back and
			// forth when either value changes by a pixel.
			if (num15 <= 5f && num16 <= 5f)
			{
				graphWidth = m_iLastGraphWidth;
				width = m_fLastLabelMaxWidth;
			}
			else
			{
				m_iLastGraphWidth = graphWidth;
				m_fLastLabelMaxWidth = width;
			}

			// Unlike the first estimate, this count is rounded rather than truncated. For example,
			// 600 / 70 = 8.57 becomes 9 labels.
			num2 = MathRoutines.RoundToInt(graphWidth / width);
			if (num2 <= 1)
			{
				num4 = maximum - minimum;
			}
			else
			{
				num4 = (maximum - minimum) / num2;
				int num17 = (int)Math.Round(Math.Log10(num4));
				num4 = muctt(num4, num17);
				// For plain numeric axes with a step from 1 to 1e12, no decimals are needed, so
				// the default format is restored.
				if (1.0 <= num4 && num4 <= num3 && !IsLabelTimeFormat() && !muctj())
				{
					text = GetDefaultLabelFormat();
				}
			}

			mucri = (int)width;
			if (Math.Log10(num4) < 0.0 && !text.Contains("0"))
			{
				text = mucuf(text, num);
			}

			return num4;
		}

		/// <summary>
		/// Releases all cached draw items, including those of the title and units, and calls
		/// Dispose on the triggering object. It also clears the cached major tick values, auto
		/// formats and thickness, so the next muddz and mudec compute them from scratch.
		/// </summary>
		internal override void FreeDrawData()
		{
			base.FreeDrawData();
			global::ElvaRo.RenderingEngine.DrawData.Dispose(mudcg);
			global::ElvaRo.RenderingEngine.DrawData.Dispose(mudci);
			ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(mudck);
			ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(mudcm);
			ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(mudcj);
			ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(mudcl);
			global::ElvaRo.RenderingEngine.DrawData.Dispose(mudcf);
			global::ElvaRo.RenderingEngine.DrawData.Dispose(mudch);
			if (m_title != null)
			{
				m_title.FreeDrawData();
			}

			if (m_triggering != null)
			{
				m_triggering.Dispose();
			}

			if (m_units != null)
			{
				m_units.FreeDrawData();
			}

			global::ElvaRo.RenderingEngine.DrawData.Dispose(mudck);
			global::ElvaRo.RenderingEngine.DrawData.Dispose(mudcm);
			global::ElvaRo.RenderingEngine.DrawData.Dispose(mudcj);
			global::ElvaRo.RenderingEngine.DrawData.Dispose(mudcl);
			m_aMajorGrid = null;
			mudck = null;
			mudcm = null;
			mudcj = null;
			mudcl = null;
			muddf = -1f;
			mudgh = null;
			mudgg = null;
		}

		/// <summary>
		/// Returns the pixel width and height of the label for one value at the current label
		/// angle. Time, date and number values use the cached formats mucsn and mucsm, and other
		/// value types use the map-coordinate formatter. Empty text gives (0, 0), and a missing
		/// chart or renderer gives (20, 20).
		/// </summary>
		internal (int width, int height) muddo(double value)
		{
			string text;
			if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime || m_valueType == AxisValueType.Number)
			{
				text = FormatAxisValue(value, mucsn, mucsm, out var _);
			}
			else
			{
				text = AxisBase.FormatValueToMapCoordinate(value, mucsm, AxisDimension.X, m_cdDIT, m_valueType);
			}

			if (m_chart == null)
			{
				return (width: 20, height: 20);
			}

			if (m_chart.m_rd == null)
			{
				return (width: 20, height: 20);
			}

			if (!string.IsNullOrEmpty(text))
			{
				RectangleRD rectangleRD = m_chart.amxcp(text, m_labelsFont);
				float num = RenderUtility3D.RectMaxExtent(rectangleRD, m_dLabelsAngle, new SharpDX.Vector2(1f, 0f));
				float num2 = RenderUtility3D.RectMaxExtent(rectangleRD, m_dLabelsAngle, new SharpDX.Vector2(0f, 1f));
				return (width: (int)Math.Ceiling(num), height: (int)Math.Ceiling(num2));
			}

			return (width: 0, height: 0);
		}

		/// <summary>
		/// Returns which sweep page a pixel column belongs to: 0 or 1, or -1 when it lies outside
		/// the plot margins or outside both page rectangles.
		/// </summary>
		internal int muddp(int coord)
		{
			if (m_chart == null || m_chart.m_viewXY == null)
			{
				return -1;
			}

			if (coord < m_chart.m_viewXY.m_iMarginLeft || coord > m_chart.m_iClientSizeW - m_chart.m_viewXY.m_iMarginRight)
			{
				return -1;
			}

			if (coord >= mudcp.X && coord <= mudcp.Right)
			{
				return 0;
			}

			if (coord >= mudcq.X && coord <= mudcq.Right && !mudcq.IsEmpty)
			{
				return 1;
			}

			return -1;
		}

		/// <summary>
		/// Same page test as muddp but for a float coordinate and without the margin check.
		/// </summary>
		internal int muddq(float coord)
		{
			if (coord >= mudcp.X && coord <= mudcp.Right)
			{
				return 0;
			}

			if (coord >= mudcq.X && coord <= mudcq.Right && !mudcq.IsEmpty)
			{
				return 1;
			}

			return -1;
		}

		/// <summary>
		/// Converts a horizontal pixel position to an axis value. When UseDIP is set, the input is
		/// first scaled by amxbu. With rangeValidation, positions left or right of the plot return
		/// false and report the nearer end value, which is the minimum on the left unless the axis
		/// is reversed. Positions on page 1 are offset by one full range. When breaks apply, the
		/// segment found by muddr supplies its own bounds and pixel span.
		/// </summary>
		public bool CoordToValue(int xCoord, out double xValue, bool rangeValidation, bool UseDIP = true)
		{
			xValue = 0.0;
			if (m_chart == null || m_chart.m_viewXY == null)
			{
				return false;
			}

			if (UseDIP)
			{
				xCoord = (int)(xCoord * m_chart.amxbu);
			}

			int num = m_chart.m_viewXY.m_iMarginLeft;
			int num2 = m_chart.m_iClientSizeW - m_chart.m_viewXY.m_iMarginRight;
			if (rangeValidation)
			{
				if (xCoord < num)
				{
					xValue = ((!m_bReversed) ? m_dMinimum : m_dMaximum);
					return false;
				}

				if (xCoord >= num2)
				{
					xValue = ((!m_bReversed) ? m_dMaximum : m_dMinimum);
					return false;
				}
			}

			double maxValue = m_dMaximum;
			double minValue = m_dMinimum;
			// Pixels between the first and last pixel of the plot. For example, left margin 50,
			// client width 650 and right margin 0 give 599.
			double num3 = num2 - 1 - num;
			int num4 = 0;
			if (xCoord >= mudcp.X && xCoord <= mudcp.Right)
			{
				num4 = 0;
			}
			else if (xCoord >= mudcq.X && xCoord <= mudcq.Right && !mudcq.IsEmpty)
			{
				// Page 1 shows the next range, so with an axis of 0..100 a position there maps
				// into 100..200.
				double num5 = m_dMaximum - m_dMinimum;
				maxValue = m_dMaximum + num5;
				minValue = m_dMinimum + num5;
				num4 = 1;
			}
			else if (rangeValidation)
			{
				return false;
			}

			global::tasqq segment = null;
			// muddr returns true with a null segment when breaks overlap the page but no segment
			// contains the coordinate. That means the position is inside a break gap, so the value
			// is NaN.
			if (muddr(xCoord, num4, out segment))
			{
				if (segment != null)
				{
					minValue = segment.Minimum;
					maxValue = segment.Maximum;
					num3 = segment.DrawRectangle.Width - 1f;
					num = (int)segment.DrawRectangle.Left;
					num2 = (int)segment.DrawRectangle.Right + 1;
				}
				else
				{
					xValue = double.NaN;
					return false;
				}
			}

			// Linear mapping. With range 0..599 over 599 pixels starting at 50, coordinate 150
			// gives 100, or 599 - 100 = 499 when the axis is reversed.
			if (m_scaleType == ScaleType.Linear)
			{
				double num6 = 0.0;
				if (num3 != 0.0)
				{
					num6 = (maxValue - minValue) / num3;
				}

				if (m_bReversed)
				{
					xValue = maxValue - (xCoord - (double)num) * num6;
				}
				else
				{
					xValue = minValue + (xCoord - (double)num) * num6;
				}
			}
			else
			{
				// Logarithmic mapping interpolates between the clamped logarithms of the ends and
				// raises the log base to the result. It always uses the full plot width, even when
				// a segment was found.
				double num7 = LogClamp(minValue);
				double num8 = LogClamp(maxValue);
				double num9 = num2 - 1 - num;
				if (m_bReversed)
				{
					double num10 = num8 - (xCoord - (double)num) * (num8 - num7) / num9;
					xValue = Math.Pow(m_dLogBase, num10);
				}
				else
				{
					double num11 = num7 + (xCoord - (double)num) * (num8 - num7) / num9;
					xValue = Math.Pow(m_dLogBase, num11);
				}
			}

			// Inside a break segment the result is clamped to that segment's bounds, so rounding
			// at the segment edges cannot produce a value inside the neighbouring gap.
			if (segment != null && rangeValidation)
			{
				if (xValue < minValue)
				{
					xValue = minValue;
				}
				else if (maxValue < xValue)
				{
					xValue = maxValue;
				}
			}

			return true;
		}

		/// <summary>
		/// Finds the page segment under a pixel column when breaks apply. A coordinate before the
		/// first segment or after the last snaps to that end segment, with the ends swapped on a
		/// reversed axis. Otherwise segments are matched with half a pixel of tolerance. If nothing
		/// matches, the result is whether any break overlaps the page.
		/// </summary>
		internal bool muddr(int coord, int sweepIndex, out global::tasqq segment)
		{
			bool result = false;
			segment = null;
			if (muddg != null && muddg.Count > 0)
			{
				result = mudds(sweepIndex);
				List<global::tasqq> list = null;
				if (sweepIndex == 0)
				{
					list = m_drawingSettings.ListVisibleRangePage0;
				}
				else
				{
					list = m_drawingSettings.ListVisibleRangePage1;
				}

				if (list != null && 0 < list.Count)
				{
					if (m_bReversed)
					{
						if (coord < list[list.Count - 1].DrawRectangle.X)
						{
							segment = list[list.Count - 1];
							return true;
						}

						if (list[0].DrawRectangle.Right < coord)
						{
							segment = list[0];
							return true;
						}
					}
					else
					{
						if (coord < list[0].DrawRectangle.X)
						{
							segment = list[0];
							return true;
						}

						if (list[list.Count - 1].DrawRectangle.Right < coord)
						{
							segment = list[list.Count - 1];
							return true;
						}
					}

					for (int i = 0; i < list.Count; i++)
					{
						global::tasqq current = list[i];
						if ((int)(current.DrawRectangle.Left - 0.5f) <= coord && coord <= (int)(current.DrawRectangle.Right + 0.5f))
						{
							segment = current;
							return true;
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Reports whether any enabled break overlaps the value range of a sweep page. Page 1 is
		/// the page 0 range shifted by its own width, so min 0 and max 100 are tested as 100..200.
		/// </summary>
		internal bool mudds(int sweepIndex)
		{
			if (muddg != null && muddg.Count > 0)
			{
				double minimum = m_dMinimum;
				double maximum = m_dMaximum;
				if (sweepIndex == 1)
				{
					double num = m_dMaximum - m_dMinimum;
					minimum += num;
					maximum = minimum + num;
				}

				foreach (ScaleBreak scaleBreak in muddg)
				{
					if (scaleBreak.m_bEnabled && scaleBreak.m_dBegin <= maximum && !(scaleBreak.m_dEnd < minimum))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Reports whether any enabled break exists, whatever the range. Touch zooming and the
		/// scroll mode check use this.
		/// </summary>
		internal bool muddt()
		{
			if (muddg != null && muddg.Count > 0)
			{
				foreach (ScaleBreak scaleBreak in muddg)
				{
					if (scaleBreak.m_bEnabled)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Batch version of CoordToValue that considers only page 0 and does no range validation.
		/// When amxbu is not 1 and UseDIP is set, each coordinate is scaled and rounded half away
		/// from zero. With scale 1.25, 3 becomes 4 and -3 becomes -4. The scaled values are written
		/// back into the array the caller passed in.
		/// </summary>
		public bool CoordsToValues(int[] xCoords, out double[] xValues, bool UseDIP = true)
		{
			int[] coords = xCoords;
			xValues = null;
			if (m_chart == null || m_chart.m_viewXY == null || coords == null)
			{
				return false;
			}

			if (m_chart.amxbu != 1f && UseDIP)
			{
				int num = coords.Length;
				float scale = m_chart.amxbu;
				Parallel.For(0, num, global::ElvaRo.SM.DefaultParallelOptions, delegate (int index)
				{
					float num2 = scale * coords[index];
					if (num2 < 0f)
					{
						coords[index] = (int)(num2 - 0.5f);
					}
					else
					{
						coords[index] = (int)(num2 + 0.5f);
					}
				});
			}

			int num3 = coords.Length;
			xValues = new double[num3];
			double maxValue = m_dMaximum;
			double minValue = m_dMinimum;
			// Worked out once for page 0. When no break overlaps, each conversion below uses one
			// shared scale for the whole plot.
			bool num4 = mudds(0);
			int num5 = 0;
			int num6 = m_chart.m_viewXY.m_iMarginLeft;
			if (m_scaleType == ScaleType.Linear)
			{
				double num7 = 0.0;
				double num8 = m_chart.m_iClientSizeW - 1 - m_chart.m_viewXY.m_iMarginLeft - m_chart.m_viewXY.m_iMarginRight;
				if (num8 != 0.0)
				{
					num7 = (maxValue - minValue) / num8;
				}

				double num9 = num7;
				if (num4)
				{
					for (int num10 = 0; num10 < num3; num10++)
					{
						global::tasqq segment = null;
						// Coordinates inside a segment use that segment's bounds and are clamped
						// to them. Gap positions become NaN. Coordinates muddr does not resolve
						// fall back to the whole-axis scale from the left margin.
						if (muddr(coords[num10], num5, out segment))
						{
							if (segment != null)
							{
								minValue = segment.Minimum;
								maxValue = segment.Maximum;
								num8 = segment.DrawRectangle.Width;
								num6 = (int)segment.DrawRectangle.Left;
								if (num8 != 0.0)
								{
									num7 = (maxValue - minValue) / num8;
								}

								if (m_bReversed)
								{
									xValues[num10] = maxValue - (double)(coords[num10] - num6) * num7;
								}
								else
								{
									xValues[num10] = minValue + (double)(coords[num10] - num6) * num7;
								}

								if (xValues[num10] < minValue)
								{
									xValues[num10] = minValue;
								}
								else if (maxValue < xValues[num10])
								{
									xValues[num10] = maxValue;
								}
							}
							else
							{
								xValues[num10] = double.NaN;
							}
						}
						else if (m_bReversed)
						{
							xValues[num10] = m_dMaximum - (double)(coords[num10] - m_chart.m_viewXY.m_iMarginLeft) * num9;
						}
						else
						{
							xValues[num10] = m_dMinimum + (double)(coords[num10] - m_chart.m_viewXY.m_iMarginLeft) * num9;
						}
					}
				}
				else if (m_bReversed)
				{
					for (int num10 = 0; num10 < num3; num10++)
					{
						xValues[num10] = maxValue - (double)(coords[num10] - num6) * num7;
					}
				}
				else
				{
					for (int num10 = 0; num10 < num3; num10++)
					{
						xValues[num10] = minValue + (double)(coords[num10] - num6) * num7;
					}
				}
			}
			else
			{
				// In log space, the clamped log ends are replaced by the segment's own ends
				// whenever a segment is found, so a later coordinate outside any segment uses the
				// last segment's log bounds.
				double num12 = LogClamp(minValue);
				double num13 = LogClamp(maxValue);
				if (num4)
				{
					for (int num10 = 0; num10 < num3; num10++)
					{
						global::tasqq segment = null;
						double num14 = m_chart.m_iClientSizeW - 1 - m_chart.m_viewXY.m_iMarginLeft - m_chart.m_viewXY.m_iMarginRight;
						if (muddr(coords[num10], num5, out segment))
						{
							if (segment != null)
							{
								minValue = segment.Minimum;
								maxValue = segment.Maximum;
								num12 = LogClamp(minValue);
								num13 = LogClamp(maxValue);
								num6 = (int)segment.DrawRectangle.Left;
								num14 = segment.DrawRectangle.Width - 1f;
								if (m_bReversed)
								{
									double num15 = num13 - (coords[num10] - (double)num6) * (num13 - num12) / num14;
									xValues[num10] = Math.Pow(m_dLogBase, num15);
								}
								else
								{
									double num16 = num12 + (coords[num10] - (double)num6) * (num13 - num12) / num14;
									xValues[num10] = Math.Pow(m_dLogBase, num16);
								}

								if (xValues[num10] < minValue)
								{
									xValues[num10] = minValue;
								}
								else if (maxValue < xValues[num10])
								{
									xValues[num10] = maxValue;
								}
							}
							else
							{
								xValues[num10] = double.NaN;
							}
						}
						else if (m_bReversed)
						{
							double num17 = num13 - (coords[num10] - (double)num6) * (num13 - num12) / num14;
							xValues[num10] = Math.Pow(m_dLogBase, num17);
						}
						else
						{
							double num18 = num12 + (coords[num10] - (double)num6) * (num13 - num12) / num14;
							xValues[num10] = Math.Pow(m_dLogBase, num18);
						}
					}
				}
				else
				{
					double num14 = m_chart.m_iClientSizeW - 1 - m_chart.m_viewXY.m_iMarginLeft - m_chart.m_viewXY.m_iMarginRight;
					if (m_bReversed)
					{
						for (int num10 = 0; num10 < num3; num10++)
						{
							double num19 = num13 - (coords[num10] - (double)m_chart.m_viewXY.m_iMarginLeft) * (num13 - num12) / num14;
							xValues[num10] = Math.Pow(m_dLogBase, num19);
						}

						return true;
					}

					for (int num10 = 0; num10 < num3; num10++)
					{
						double num20 = num12 + (coords[num10] - (double)m_chart.m_viewXY.m_iMarginLeft) * (num13 - num12) / num14;
						xValues[num10] = Math.Pow(m_dLogBase, num20);
					}
				}
			}

			return true;
		}

		public float ValueToCoord(double xValue, bool UseDIP = true)
		{
			return (float)ValueToCoordD(xValue, UseDIP);
		}

		/// <summary>
		/// Rounds mtyav to a whole pixel. A reversed axis subtracts one more pixel, in line with
		/// the -1 that muddv applies when measuring from the right edge.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal int muddu(double value, bool allowInBreak = false, global::tasqq segment = null)
		{
			if (!m_bReversed)
			{
				return (int)(mtyav(value, allowInBreak, segment) + 0.5);
			}

			return (int)(mtyav(value, allowInBreak, segment) + 0.5) - 1;
		}

		/// <summary>
		/// Converts an axis value to a float pixel position. When breaks overlap page 0, the given
		/// segment or the one containing the value decides the mapping. A value inside a break
		/// returns NaN unless allowInBreak is set. Otherwise the whole plot width is used, with a
		/// linear pixels-per-unit factor; for a log scale that factor stays 0 and muddv takes its
		/// log path.
		/// </summary>
		internal float mtyav(double value, bool allowInBreak = false, global::tasqq segment = null)
		{
			if (m_chart == null || m_chart.m_viewXY == null)
			{
				return 0f;
			}

			double num = 0.0;
			double num2 = m_chart.m_iClientSizeW - 1 - m_chart.m_viewXY.m_iMarginLeft - m_chart.m_viewXY.m_iMarginRight;
			if (mudds(0))
			{
				if (segment != null)
				{
					num = m_drawingSettings.PageSettings0.XFactor;
					num2 = segment.DrawRectangle.Width;
					return (float)muddv(segment.Minimum, segment.LogMinimum, segment.LogMaximum, value, num, num2, segment.DrawRectangle.Left, segment.DrawRectangle.Right);
				}

				foreach (global::tasqq current in m_drawingSettings.ListVisibleRangePage0)
				{
					if (current.Minimum <= value && value <= current.Maximum)
					{
						num = m_drawingSettings.PageSettings0.XFactor;
						num2 = current.DrawRectangle.Width;
						return (float)muddv(current.Minimum, current.LogMinimum, current.LogMaximum, value, num, num2, current.DrawRectangle.Left, current.DrawRectangle.Right);
					}
				}

				// A value that no segment contains is looked up among the breaks. The first break
				// that contains it, including its ends, is used.
				ScaleBreak scaleBreak = null;
				if (muddg != null && muddg.Count > 0)
				{
					foreach (ScaleBreak candidate in muddg)
					{
						if (candidate.m_dBegin <= value && value <= candidate.m_dEnd)
						{
							scaleBreak = candidate;
							break;
						}
					}
				}

				if (scaleBreak != null)
				{
					if (allowInBreak)
					{
						// The break's position is found by locating the segment whose
						// ScaleBreakIndex equals the break's rendering index. The offset into the
						// gap is measured from the segment before it as (value - previous.Minimum)
						// × gap pixels / break length.
						int num3 = -1;
						for (int i = 0; i < m_drawingSettings.ListVisibleRangePage0.Count; i++)
						{
							global::tasqq current2 = m_drawingSettings.ListVisibleRangePage0[i];
							if (0 <= current2.ScaleBreakIndex && current2.ScaleBreakIndex == scaleBreak.m_iGapRenderingIndex)
							{
								num3 = i - 1;
								break;
							}
						}

						if (0 <= num3)
						{
							global::tasqq previous = m_drawingSettings.ListVisibleRangePage0[num3];
							ScaleBreak scaleBreak2 = muddg[previous.ScaleBreakIndex];
							float num4 = (float)((value - previous.Minimum) * scaleBreak2.m_dGap / (scaleBreak2.m_dEnd - scaleBreak2.m_dBegin));
							if (m_bReversed)
							{
								return (float)((double)previous.DrawRectangle.Left - (double)num4);
							}

							return (float)((double)previous.DrawRectangle.Right + (double)num4);
						}

						// When no earlier segment exists, the break lies before the first segment,
						// and the offset is measured outward from its edge. For example, with the
						// first segment starting at 20 and a break of 10..20 with 30 px of gap,
						// value 15 maps 5 × 30 / 10 = 15 px outside that edge.
						global::tasqq first = m_drawingSettings.ListVisibleRangePage0[0];
						if (m_bReversed)
						{
							float num5 = (float)((first.Maximum - value) * scaleBreak.m_dGap / (scaleBreak.m_dEnd - scaleBreak.m_dBegin));
							return (float)((double)first.DrawRectangle.Right + (double)num5);
						}

						float num6 = (float)((first.Minimum - value) * scaleBreak.m_dGap / (scaleBreak.m_dEnd - scaleBreak.m_dBegin));
						return (float)((double)first.DrawRectangle.Left - (double)num6);
					}

					return float.NaN;
				}
			}

			if (m_scaleType == ScaleType.Linear)
			{
				if (segment != null)
				{
					num = m_drawingSettings.PageSettings0.XFactor;
					num2 = segment.DrawRectangle.Width;
					return (float)muddv(segment.Minimum, segment.LogMinimum, segment.LogMaximum, value, num, num2, segment.DrawRectangle.Left, segment.DrawRectangle.Right);
				}

				// Pixels per unit over the full plot. A zero range leaves the factor at 0, which
				// puts every value at the left edge.
				double num7 = m_dMaximum - m_dMinimum;
				if (0.0 != num7)
				{
					num = num2 / num7;
				}
			}

			return (float)muddv(m_dMinimum, m_dLogMinimum, m_dLogMaximum, value, num, num2, m_chart.m_viewXY.m_iMarginLeft, m_chart.m_iClientSizeW - m_chart.m_viewXY.m_iMarginRight);
		}

		/// <summary>
		/// Maps a value into a pixel span. Log scale: the fraction of the log range times the
		/// width. Linear: (value - minimum) × pixels per unit. Both are measured from the left, or
		/// back from the right less one pixel when reversed. For example, left 50, 2 px per unit,
		/// minimum 10 and value 25 give 80; reversed with right 650 it gives 619.
		/// </summary>
		internal double muddv(double minimum, double logMinimum, double logMaximum, double value, double pixelsPerUnit, double width, double left, double right)
		{
			double num;
			if (m_scaleType == ScaleType.Logarithmic)
			{
				num = (LogClamp(value) - logMinimum) * width / (logMaximum - logMinimum);
				if (m_bReversed)
				{
					return right - num - 1.0;
				}

				return left + num;
			}

			double num2 = value * pixelsPerUnit - minimum * pixelsPerUnit;
			if (m_bReversed)
			{
				return right - num2 - 1.0;
			}

			return left + num2;
		}

		/// <summary>
		/// Uses the current axis range. Results are in DIPs unless UseDIP is false.
		/// </summary>
		public float[] ValuesToCoords(double[] xValues, bool UseDIP = true)
		{
			return mtyay(xValues, m_dMinimum, m_dMaximum, UseDIP);
		}

		/// <summary>
		/// Computes the pixel position with mtyav, without segment hints, and converts it to DIPs
		/// only when UseDIP is set.
		/// </summary>
		public double ValueToCoordD(double xValue, bool UseDIP = true)
		{
			double num = mtyav(xValue);
			if (!UseDIP)
			{
				return num;
			}

			return num.PxToDip(true);
		}

		/// <summary>
		/// Maps a value using an explicit minimum and maximum over the full plot width and ignores
		/// breaks. Unlike the other overload, it does not check whether the chart or view is null.
		/// </summary>
		internal float mtyav(double value, double minimum, double maximum)
		{
			if (m_scaleType == ScaleType.Linear)
			{
				double num = 0.0;
				double num2 = maximum - minimum;
				if (num2 != 0.0)
				{
					num = (double)(m_chart.m_iClientSizeW - 1 - m_chart.m_viewXY.m_iMarginLeft - m_chart.m_viewXY.m_iMarginRight) / num2;
				}

				float num3 = (float)((value - minimum) * num);
				if (m_bReversed)
				{
					return m_chart.m_iClientSizeW - (float)m_chart.m_viewXY.m_iMarginRight - num3 - 1f;
				}

				return m_chart.m_viewXY.m_iMarginLeft + num3;
			}

			double num4 = LogClamp(minimum);
			double num5 = LogClamp(maximum);
			float num6 = (float)((LogClamp(value) - num4) * (float)(m_chart.m_iClientSizeW - 1 - m_chart.m_viewXY.m_iMarginLeft - m_chart.m_viewXY.m_iMarginRight) / (num5 - num4));
			if (m_bReversed)
			{
				return m_chart.m_iClientSizeW - (float)m_chart.m_viewXY.m_iMarginRight - num6 - 1f;
			}

			return m_chart.m_viewXY.m_iMarginLeft + num6;
		}

		/// <summary>
		/// CoordToValue for coordinates already in pixels, with no DIP scaling.
		/// </summary>
		internal bool muddw(int coord, out double value, bool rangeValidation = false)
		{
			return CoordToValue(coord, out value, rangeValidation, UseDIP: false);
		}

		internal float[] mtyaw(double[] values, double minimum, double maximum)
		{
			return mtyay(values, minimum, maximum, false);
		}

		/// <summary>
		/// Batch value-to-pixel conversion that considers only page 0 and reads the minimum and
		/// maximum arguments only when no break overlaps. With breaks, each value is searched
		/// across the segments, and one that lies in no segment stays NaN. When useDip is set,
		/// results are divided by amxbu.
		/// </summary>
		internal float[] mtyay(double[] values, double minimum, double maximum, bool useDip)
		{
			if (m_chart == null || values == null)
			{
				return null;
			}

			int num = values.Length;
			float[] array = new float[num];
			bool flag = mudds(0);
			if (m_scaleType == ScaleType.Linear)
			{
				double segmentWidth;
				double num3;
				if (flag)
				{
					double pixelsPerUnit = m_drawingSettings.PageSettings0.XFactor;
					for (int i = 0; i < num; i++)
					{
						double value = values[i];
						foreach (global::tasqq segment in m_drawingSettings.ListVisibleRangePage0)
						{
							if (segment.Minimum <= value && value <= segment.Maximum)
							{
								segmentWidth = segment.DrawRectangle.Width;
								array[i] = (float)muddv(segment.Minimum, segment.LogMinimum, segment.LogMaximum, value, pixelsPerUnit, segmentWidth, segment.DrawRectangle.Left, segment.DrawRectangle.Right);
								if (!useDip)
								{
									break;
								}

								array[i] /= m_chart.amxbu;
								break;
							}

							// Each segment that does not match writes NaN. A later match
							// overwrites it and breaks out, so only values outside every segment
							// stay NaN.
							array[i] = float.NaN;
						}
					}
				}
				else
				{
					double num2 = 0.0;
					num3 = maximum - minimum;
					if (num3 != 0.0)
					{
						num2 = (double)(m_chart.m_iClientSizeW - 1 - m_chart.m_viewXY.m_iMarginLeft - m_chart.m_viewXY.m_iMarginRight) / num3;
					}

					for (int j = 0; j < num; j++)
					{
						float num4 = (float)((values[j] - minimum) * num2);
						if (m_bReversed)
						{
							array[j] = m_chart.m_iClientSizeW - (float)m_chart.m_viewXY.m_iMarginRight - num4 - 1f;
						}
						else
						{
							array[j] = m_chart.m_viewXY.m_iMarginLeft + num4;
						}

						if (useDip)
						{
							array[j] /= m_chart.amxbu;
						}
					}
				}

				return array;
			}

			if (flag)
			{
				double pixelsPerUnit2 = m_drawingSettings.PageSettings0.XFactor;
				for (int k = 0; k < num; k++)
				{
					double value2 = values[k];
					foreach (global::tasqq segment2 in m_drawingSettings.ListVisibleRangePage0)
					{
						if (segment2.Minimum <= value2 && value2 <= segment2.Maximum)
						{
							double segmentWidth2 = segment2.DrawRectangle.Width;
							array[k] = (float)muddv(segment2.Minimum, segment2.LogMinimum, segment2.LogMaximum, value2, pixelsPerUnit2, segmentWidth2, segment2.DrawRectangle.Left, segment2.DrawRectangle.Right);
							if (!useDip)
							{
								break;
							}

							array[k] /= m_chart.amxbu;
							break;
						}

						array[k] = float.NaN;
					}
				}
			}
			else
			{
				double logMinimum = LogClamp(minimum);
				double logMaximum = LogClamp(maximum);
				for (int l = 0; l < num; l++)
				{
					float num5 = (float)((LogClamp(values[l]) - logMinimum) * (float)(m_chart.m_iClientSizeW - 1 - m_chart.m_viewXY.m_iMarginLeft - m_chart.m_viewXY.m_iMarginRight) / (logMaximum - logMinimum));
					if (m_bReversed)
					{
						array[l] = m_chart.m_iClientSizeW - (float)m_chart.m_viewXY.m_iMarginRight - num5 - 1f;
					}
					else
					{
						array[l] = m_chart.m_viewXY.m_iMarginLeft + num5;
					}

					if (useDip)
					{
						array[l] /= m_chart.amxbu;
					}
				}
			}

			return array;
		}

		/// <summary>
		/// Sets the axis range to cover the X extent of every visible series included in auto fit.
		/// Each series fills only its own slot in ranges, so the parallel loop needs no lock for
		/// those. Bar extremes are shared and are updated under rangeLock. With thorough set,
		/// extents are recomputed instead of read from cached statistics. scaleChanged reports
		/// whether either end moved by at least m_cdDIT.
		/// </summary>
		public void Fit(out bool scaleChanged, bool thorough)
		{
			scaleChanged = false;
			double maximum = m_dMaximum;
			double minimum = m_dMinimum;
			IList<SeriesBaseXY> seriesList = m_chart.m_viewXY.GetSeriesOfAxisX(this);
			int count = seriesList.Count;
			SeriesXRange[] ranges = new SeriesXRange[count];
			double barMinimum = double.MaxValue;
			double barMaximum = double.MinValue;
			bool hasBars = false;
			ConcurrentBag<BarSeries> valueBars = new ConcurrentBag<BarSeries>();
			object rangeLock = new object();
			Parallel.For(0, count, global::ElvaRo.SM.DefaultParallelOptions, delegate (int index)
			{
				SeriesBaseXY series = seriesList[index];
				if (!series.m_bVisible || !series.m_bIncludeInAutoFit)
				{
					return;
				}

				if (series is PointLineSeriesBase)
				{
					PointLineSeriesBase pointLineSeries = series as PointLineSeriesBase;
					// Cached statistics are used only when they are valid and a thorough fit was
					// not requested. Otherwise GetXMinMax rescans the data, and a series without
					// data leaves its slot invalid.
					if (thorough || !pointLineSeries.m_stat.StatDataValid)
					{
						double xMin;
						double xMax;
						if (pointLineSeries.GetXMinMax(out xMin, out xMax))
						{
							ranges[index].Maximum = xMax;
							ranges[index].Minimum = xMin;
							ranges[index].IsValid = true;
						}
					}
					else
					{
						ranges[index].Maximum = pointLineSeries.m_stat.XMax;
						ranges[index].Minimum = pointLineSeries.m_stat.XMin;
						ranges[index].IsValid = true;
					}
				}
				else if (series is BlockSeriesBase)
				{
					BlockSeriesBase blockSeries = series as BlockSeriesBase;
					if (thorough || !blockSeries.m_stat.StatDataValid)
					{
						double xMin;
						double xMax;
						if (blockSeries.GetXMinMax(out xMin, out xMax))
						{
							ranges[index].Maximum = xMax;
							ranges[index].Minimum = xMin;
							ranges[index].IsValid = true;
						}
					}
					else
					{
						ranges[index].Maximum = blockSeries.m_stat.XMax;
						ranges[index].Minimum = blockSeries.m_stat.XMin;
						ranges[index].IsValid = true;
					}
				}
				else if (series is BarSeries)
				{
					BarSeries barSeries = series as BarSeries;
					int valueCount = barSeries.m_aValues.Length;
					// Vertical bars sit at X locations, so their extent is the set of locations
					// offset by the base level. Horizontal bars spread along X by value, so those
					// series go into valueBars to be stacked once the loop is done.
					if (m_chart.m_viewXY.m_barViewOptions.m_orientation == BarsOrientation.Vertical)
					{
						for (int i = 0; i < valueCount; i++)
						{
							ranges[index].Maximum = barSeries.m_dBaseLevel + barSeries.m_aValues[i].Location;
							ranges[index].Minimum = barSeries.m_dBaseLevel + barSeries.m_aValues[i].Location;
							ranges[index].IsValid = true;
							lock (rangeLock)
							{
								hasBars = true;
								if (ranges[index].Maximum > barMaximum)
								{
									barMaximum = ranges[index].Maximum;
								}

								if (ranges[index].Minimum < barMinimum)
								{
									barMinimum = ranges[index].Minimum;
								}
							}
						}
					}
					else
					{
						barMinimum = 0.0;
						for (int j = 0; j < valueCount; j++)
						{
							ranges[index].Maximum = barSeries.m_dBaseLevel + barSeries.m_aValues[j].Value;
							ranges[index].Minimum = barSeries.m_dBaseLevel + barSeries.m_aValues[j].Value;
							ranges[index].IsValid = true;
							lock (rangeLock)
							{
								hasBars = true;
							}
						}

						valueBars.Add(barSeries);
					}
				}
				else if (series is StockSeries)
				{
					StockSeries stockSeries = series as StockSeries;
					if (thorough || !stockSeries.m_stat.StatDataValid)
					{
						double xMin;
						double xMax;
						if (stockSeries.GetXMinMax(out xMin, out xMax))
						{
							ranges[index].Maximum = xMax;
							ranges[index].Minimum = xMin;
							ranges[index].IsValid = true;
						}
					}
					else
					{
						ranges[index].Maximum = stockSeries.m_stat.XMax;
						ranges[index].Minimum = stockSeries.m_stat.XMin;
						ranges[index].IsValid = true;
					}
				}
				else if (series is HighLowSeriesBase)
				{
					HighLowSeriesBase highLowSeries = series as HighLowSeriesBase;
					if (thorough || !highLowSeries.m_stat.StatDataValid)
					{
						double xMin;
						double xMax;
						if (highLowSeries.GetXMinMax(out xMin, out xMax))
						{
							ranges[index].Maximum = xMax;
							ranges[index].Minimum = xMin;
							ranges[index].IsValid = true;
						}
					}
					else
					{
						ranges[index].Maximum = highLowSeries.m_stat.XMax;
						ranges[index].Minimum = highLowSeries.m_stat.XMin;
						ranges[index].IsValid = true;
					}
				}
				else if (series is IntensityGridSeries)
				{
					IntensityGridSeries intensityGridSeries = (IntensityGridSeries)series;
					ranges[index].Maximum = intensityGridSeries.m_dXMax;
					ranges[index].Minimum = intensityGridSeries.m_dXMin;
					ranges[index].IsValid = true;
				}
				else if (series is IntensityMeshSeries)
				{
					double xMin;
					double xMax;
					double yMin;
					double yMax;
					double valueMin;
					double valueMax;
					if ((series as IntensityMeshSeries).GetMinimumsAndMaximums(out xMin, out xMax, out yMin, out yMax, out valueMin, out valueMax))
					{
						ranges[index].Maximum = xMax;
						ranges[index].Minimum = xMin;
						ranges[index].IsValid = true;
					}
				}
				else if (series is PolygonSeries)
				{
					PolygonSeries polygonSeries = series as PolygonSeries;
					if (thorough || !polygonSeries.m_stat.StatDataValid)
					{
						double xMin;
						double xMax;
						double yMin;
						double yMax;
						if (polygonSeries.GetMinMaxValues(out xMin, out xMax, out yMin, out yMax))
						{
							ranges[index].Maximum = xMax;
							ranges[index].Minimum = xMin;
							ranges[index].IsValid = true;
						}
					}
					else
					{
						ranges[index].Maximum = polygonSeries.m_stat.XMax;
						ranges[index].Minimum = polygonSeries.m_stat.XMin;
						ranges[index].IsValid = true;
					}
				}
				else if (series is LineCollection)
				{
					LineCollection lineCollection = series as LineCollection;
					if (!lineCollection.m_stat.StatDataValid)
					{
						// A line collection whose statistics are invalid rebuilds them first and
						// is then always counted as valid.
						lineCollection.InitializeStat();
					}

					ranges[index].Maximum = lineCollection.m_stat.XMax;
					ranges[index].Minimum = lineCollection.m_stat.XMin;
					ranges[index].IsValid = true;
				}
				else if (series is ImageLayer)
				{
					double xMin;
					double xMax;
					double yMin;
					double yMax;
					(series as ImageLayer).GetMinMaxValues(out xMin, out xMax, out yMin, out yMax);
					ranges[index].Maximum = xMax;
					ranges[index].Minimum = xMin;
					ranges[index].IsValid = true;
				}
			});
			if (hasBars)
			{
				BarViewOptions barViewOptions = m_chart.m_viewXY.m_barViewOptions;
				// When vertical bars are grouped by location, the bar range is widened by the
				// pixel width of the widest edge bar group on every Y axis that has visible bars.
				// Without stacking, that width includes the spacing between bars. view.anapi needs
				// an axis that carries the bar range, so a temporary AxisX without an owner
				// supplies it and is disposed straight afterwards.
				if (m_chart.m_viewXY.m_barViewOptions.m_enumGrouping == BarsGrouping.ByLocation && barViewOptions.m_orientation == BarsOrientation.Vertical)
				{
					int num = 0;
					int num2 = 0;
					if (m_chart.m_viewXY.m_listYAxes != null)
					{
						foreach (AxisY yAxis in m_chart.m_viewXY.m_listYAxes)
						{
							bool flag = false;
							foreach (SeriesBaseXY item in m_chart.m_viewXY.GetSeriesOfAxisY(yAxis))
							{
								if (item is BarSeries && item.m_bVisible)
								{
									flag = true;
									break;
								}
							}

							if (!flag)
							{
								continue;
							}

							if (yAxis.m_minEdgeBarGroup != null)
							{
								int num3 = 0;
								num3 = ((barViewOptions.m_enumStacking != BarsStacking.None) ? yAxis.m_minEdgeBarGroup.m_iBarsThicknessSum : (yAxis.m_minEdgeBarGroup.m_iBarsThicknessSum + (yAxis.m_minEdgeBarGroup.m_listValues.Count - 1) * barViewOptions.m_iBarSpacing));
								if (num3 > num)
								{
									num = num3;
								}
							}

							if (yAxis.m_maxEdgeBarGroup != null)
							{
								int num4 = 0;
								num4 = ((barViewOptions.m_enumStacking != BarsStacking.None) ? yAxis.m_maxEdgeBarGroup.m_iBarsThicknessSum : (yAxis.m_maxEdgeBarGroup.m_iBarsThicknessSum + (yAxis.m_maxEdgeBarGroup.m_listValues.Count - 1) * barViewOptions.m_iBarSpacing));
								if (num4 > num2)
								{
									num2 = num4;
								}
							}

							AxisX axisX = new AxisX(null);
							axisX.m_dMinimum = barMinimum;
							axisX.m_dMaximum = barMaximum;
							barMinimum -= m_chart.m_viewXY.anapi(axisX, num, 0, -1, -1.0);
							barMaximum += m_chart.m_viewXY.anapi(axisX, num2, 0, -1, -1.0);
							axisX.Dispose();
						}
					}
				}
				else if (barViewOptions.m_orientation == BarsOrientation.Horizontal)
				{
					barMinimum = double.MaxValue;
					// Stacked horizontal bars add the positive and negative parts of each index
					// separately. For example, series [3, -1] and [2, -4] on base 0 give positive
					// sums [5, 0] and negative sums [0, -5], so the range is -5..5.
					if (barViewOptions.m_enumStacking == BarsStacking.Stack)
					{
						int num5 = 0;
						foreach (BarSeries item2 in valueBars)
						{
							int num6 = item2.m_aValues.Length;
							if (num6 > num5)
							{
								num5 = num6;
							}
						}

						double[] array2 = new double[num5];
						double[] array3 = new double[num5];
						foreach (BarSeries item3 in valueBars)
						{
							int num7 = item3.m_aValues.Length;
							for (int k = 0; k < num7; k++)
							{
								double num8 = item3.m_aValues[k].Value - item3.m_dBaseLevel;
								if (0.0 <= num8)
								{
									array2[k] += num8;
								}
								else
								{
									array3[k] += num8;
								}
							}
						}

						barMaximum = double.MinValue;
						for (int l = 0; l < num5; l++)
						{
							if (array2[l] > barMaximum)
							{
								barMaximum = array2[l];
							}

							if (array3[l] < barMinimum)
							{
								barMinimum = array3[l];
							}
						}
					}
					else if (barViewOptions.m_enumStacking == BarsStacking.StackStretchToSum)
					{
						// Stacks stretched to a fixed sum span up to that configured sum.
						barMaximum = barViewOptions.m_dStackSum;
					}
					else
					{
						// Unstacked horizontal bars cover every base + value and every base level,
						// so the bars keep their origin in view.
						barMaximum = 0.0;
						int num9 = 0;
						foreach (BarSeries item4 in valueBars)
						{
							int num10 = item4.m_aValues.Length;
							if (num10 > num9)
							{
								num9 = num10;
							}
						}

						foreach (BarSeries item5 in valueBars)
						{
							int num11 = item5.m_aValues.Length;
							for (int m = 0; m < num11; m++)
							{
								double num12 = item5.m_dBaseLevel + item5.m_aValues[m].Value;
								if (num12 > barMaximum)
								{
									barMaximum = num12;
								}

								if (num12 < barMinimum)
								{
									barMinimum = num12;
								}

								if (item5.m_dBaseLevel < barMinimum)
								{
									barMinimum = item5.m_dBaseLevel;
								}
							}
						}
					}
				}
			}

			double num13 = double.MaxValue;
			double num14 = double.MinValue;
			bool flag2 = false;
			// Merges the valid per-series extents into one overall minimum and maximum.
			for (int n = 0; n < count; n++)
			{
				if (ranges[n].IsValid)
				{
					if (ranges[n].Maximum > num14)
					{
						num14 = ranges[n].Maximum;
					}

					if (ranges[n].Minimum < num13)
					{
						num13 = ranges[n].Minimum;
					}

					flag2 = true;
				}
			}

			if (hasBars)
			{
				if (barMaximum > num14)
				{
					num14 = barMaximum;
				}

				if (barMinimum < num13)
				{
					num13 = barMinimum;
				}
			}

			if (hasBars || flag2)
			{
				// A degenerate fit is widened by the previous span. If every point is at 10 and
				// the old range was 0..100, the new range becomes -40..60.
				if (num13 == num14)
				{
					double num15 = Math.Abs(maximum - minimum);
					num13 -= num15 / 2.0;
					num14 += num15 / 2.0;
				}

				// When only bars contributed and a sentinel end was not replaced, that end keeps
				// its current axis value.
				if (double.MaxValue == num13)
				{
					num13 = m_dMinimum;
				}

				if (double.MinValue == num14)
				{
					num14 = m_dMaximum;
				}

				SetRange(num13, num14);
			}

			if (maximum - m_cdDIT >= m_dMaximum || m_dMaximum >= maximum + m_cdDIT || minimum - m_cdDIT >= m_dMinimum || m_dMinimum >= minimum + m_cdDIT)
			{
				scaleChanged = true;
			}
		}

		/// <summary>
		/// Removes data that has fallen out of view on the left after the range moved. Series data
		/// goes first, then this axis's chart event markers below the minimum when marker dropping
		/// is on, and then bar values when grouping is by location. Markers are removed from the
		/// end backwards so that RemoveAt does not shift the indices still to be visited.
		/// </summary>
		internal void muddx()
		{
			if (m_chart == null)
			{
				return;
			}

			IList<SeriesBaseXY> seriesOfAxisX = m_chart.m_viewXY.GetSeriesOfAxisX(this);
			double minimum = m_dMinimum;
			DropOldSeriesData(seriesOfAxisX, minimum);
			if (m_chart.m_viewXY.m_bDropOldEventMarkers)
			{
				for (int num = ((m_chart.m_viewXY.m_listChartEventMarkers == null) ? 0 : m_chart.m_viewXY.m_listChartEventMarkers.Count) - 1; num >= 0; num--)
				{
					ChartEventMarker chartEventMarker = m_chart.m_viewXY.m_listChartEventMarkers[num];
					if (chartEventMarker.m_axisX == this && chartEventMarker.m_dXValue < minimum)
					{
						m_chart.m_viewXY.m_listChartEventMarkers[num].Dispose();
						m_chart.m_viewXY.m_listChartEventMarkers.RemoveAt(num);
					}
				}
			}

			if (m_chart.m_viewXY.m_listBarSeries == null)
			{
				return;
			}

			foreach (BarSeries barSeries in m_chart.m_viewXY.m_listBarSeries)
			{
				if (!m_chart.m_viewXY.m_bDropOldSeriesData || m_chart.m_viewXY.m_barViewOptions.m_enumGrouping != BarsGrouping.ByLocation)
				{
					continue;
				}

				bool result = true;
				// In Scrolling mode, bars are trimmed only once the first bar is more than a third
				// of a range behind. For range 100..200 that means a location below 66.7. Other
				// modes trim on every call.
				if (m_enumScrollMode == XAxisScrollMode.Scrolling)
				{
					result = false;
					if (barSeries.m_aValues.Length != 0 && barSeries.m_aValues[0].Location < m_dMinimum - (m_dMaximum - m_dMinimum) / 3.0)
					{
						result = true;
					}
				}

				if (result)
				{
					double firstLocation = 0.0;
					if (barSeries.m_aValues.Length != 0)
					{
						firstLocation = barSeries.m_aValues[0].Location;
					}

					barSeries.DeleteValuesBeforeX(minimum);
					barSeries.mtzpp(firstLocation, minimum);
				}
			}
		}

		/// <summary>
		/// Applies DropOldDataOfSeries to each series with a pixel limit half the client width to
		/// the left of the plot, or 1.5 client widths when reversed. UpdateDPValuesOfData runs only
		/// after every series has been trimmed.
		/// </summary>
		private void DropOldSeriesData(IList<SeriesBaseXY> seriesList, double minimum)
		{
			if (seriesList == null)
			{
				return;
			}

			int num = seriesList.Count;
			if (num <= 0)
			{
				return;
			}

			float num2 = (float)(-m_chart.m_iClientSizeW) / 2f;
			if (m_bReversed)
			{
				num2 = 1.5f * m_chart.m_iClientSizeW;
			}

			for (int i = 0; i < num; i++)
			{
				DropOldDataOfSeries(seriesList[i], minimum, num2);
			}

			for (int j = 0; j < num; j++)
			{
				seriesList[j].UpdateDPValuesOfData();
			}
		}

		/// <summary>
		/// Decides whether to trim one series, and where. In Scrolling mode, data is deleted only
		/// once the first point is older than minimum - range × keepLevel / 10. For example, range
		/// 1000..1100 with keep level 5 gives 950. Triggering keeps three ranges of history, and
		/// any other mode trims at the minimum. Event markers below the final cut are then removed.
		/// </summary>
		private void DropOldDataOfSeries(SeriesBaseXY series, double minimum, float limitCoord)
		{
			bool flag = false;
			bool flag2 = false;
			if (m_enumScrollMode == XAxisScrollMode.Scrolling)
			{
				flag = false;
				flag2 = false;
				if (m_chart.m_viewXY.m_bDropOldSeriesData)
				{
					if (series is PointLineSeries)
					{
						PointLineSeries pointLineSeries = series as PointLineSeries;
						if (pointLineSeries.m_iPointCount > 0)
						{
							if (pointLineSeries.m_pointsType == PointsType.Points)
							{
								if (pointLineSeries.m_points[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * (pointLineSeries.m_iScrollModePointsKeepLevel / 10.0))
								{
									flag = true;
									flag2 = true;
								}
							}
							else if (pointLineSeries.m_pointsWithErrors[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * (pointLineSeries.m_iScrollModePointsKeepLevel / 10.0))
							{
								flag = true;
								flag2 = true;
							}
						}
					}
					else if (series is SampleDataSeries)
					{
						SampleDataSeries sampleDataSeries = series as SampleDataSeries;
						if (sampleDataSeries.m_dFirstSampleTimeStamp < m_dMinimum - (m_dMaximum - m_dMinimum) * (sampleDataSeries.m_iScrollModePointsKeepLevel / 10.0))
						{
							flag = true;
							flag2 = true;
						}
					}
					else if (series is BlockSeriesBase)
					{
						BlockSeriesBase blockSeriesBase = series as BlockSeriesBase;
						PointDouble2D value;
						if (blockSeriesBase.TryGetPoint(0, out value) && m_chart.m_viewXY.m_bDropOldSeriesData && value.m_X < m_dMinimum - (m_dMaximum - m_dMinimum) * (blockSeriesBase.m_iScrollModePointsKeepLevel / 10.0))
						{
							flag = true;
							flag2 = true;
						}
					}
					else if (series is HighLowSeriesBase)
					{
						HighLowSeriesBase highLowSeriesBase = series as HighLowSeriesBase;
						if (highLowSeriesBase.m_iPointCount > 0 && highLowSeriesBase.m_points[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * (highLowSeriesBase.m_iScrollModePointsKeepLevel / 10.0))
						{
							flag = true;
							flag2 = true;
						}
					}
					else if (series is StockSeries)
					{
						StockSeries stockSeries = series as StockSeries;
						if (0 < stockSeries.m_iActualDataCount && DateTimeToAxisValue(stockSeries.m_aDataPoints[0].Date) < m_dMinimum - (m_dMaximum - m_dMinimum) * stockSeries.m_iScrollModePointsKeepLevel / 10.0)
						{
							flag = true;
							flag2 = true;
						}
					}
				}

				// When dropping is off, nothing is deleted. A series whose first drawn point lies
				// beyond the limit coordinate still has its geometry clipped, because only flag2
				// is set and flag stays false.
				if (!flag2 && !m_chart.m_viewXY.m_bDropOldSeriesData)
				{
					float lastCoord = 0f;
					bool flag3 = false;
					if (series is PointLineSeries)
					{
						flag3 = ((PointLineSeries)series).GetCursorSnapYPos(this, out lastCoord);
					}
					else if (series is SampleDataSeries)
					{
						flag3 = ((SampleDataSeries)series).GetDrawDataFirstXCoord(this, out lastCoord);
					}
					else if (series is BlockSeriesBase)
					{
						flag3 = false;
					}
					else if (series is HighLowSeriesBase)
					{
						flag3 = ((HighLowSeriesBase)series).mtzzs(this, out lastCoord);
					}

					if (flag3)
					{
						if (m_bReversed && lastCoord > limitCoord)
						{
							flag2 = true;
						}
						else if (!m_bReversed && lastCoord < limitCoord)
						{
							flag2 = true;
						}
					}
				}

				if (flag2)
				{
					if (series is PointLineSeries)
					{
						((PointLineSeries)series).ClipGeometriesAtX(this, minimum);
					}
					else if (series is SampleDataSeries)
					{
						((SampleDataSeries)series).FreeDrawDataBeforeX(this, minimum);
					}
					else if (series is HighLowSeriesBase)
					{
						((HighLowSeriesBase)series).mtzss(this, minimum);
					}
				}
			}
			else if (m_enumScrollMode == XAxisScrollMode.Triggering)
			{
				// Triggering mode trims only when the first point is more than three ranges old.
				// The cut is then moved to min - 3 × range, so that much history stays for trigger
				// searches.
				flag = false;
				if (series is PointLineSeries)
				{
					PointLineSeries pointLineSeries2 = series as PointLineSeries;
					if (pointLineSeries2.m_iPointCount > 0)
					{
						if (pointLineSeries2.m_pointsType == PointsType.Points)
						{
							if (pointLineSeries2.m_points[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * 3.0)
							{
								flag = true;
							}
						}
						else if (pointLineSeries2.m_pointsWithErrors[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * 3.0)
						{
							flag = true;
						}
					}
				}
				else if (series is SampleDataSeries)
				{
					SampleDataSeries sampleDataSeries2 = series as SampleDataSeries;
					if (sampleDataSeries2.m_dFirstSampleTimeStamp < m_dMinimum - (m_dMaximum - m_dMinimum) * 3.0)
					{
						flag = true;
					}
				}
				else if (series is BlockSeriesBase)
				{
					BlockSeriesBase blockSeriesBase2 = series as BlockSeriesBase;
					if (blockSeriesBase2.mueio() < m_dMinimum - (m_dMaximum - m_dMinimum) * 3.0)
					{
						flag = true;
					}
				}
				else if (series is HighLowSeriesBase)
				{
					HighLowSeriesBase highLowSeriesBase2 = series as HighLowSeriesBase;
					if (highLowSeriesBase2.m_iPointCount > 0 && highLowSeriesBase2.m_points[0].X < m_dMinimum - (m_dMaximum - m_dMinimum) * 3.0)
					{
						flag = true;
					}
				}

				if (flag)
				{
					minimum = m_dMinimum - (m_dMaximum - m_dMinimum) * 3.0;
				}
			}
			else
			{
				// For None, Stepping and Sweeping, everything before the minimum is always
				// eligible for deletion.
				flag = true;
			}

			if (!flag)
			{
				return;
			}

			if (m_chart.m_viewXY.m_bDropOldSeriesData)
			{
				if (series is PointLineSeries)
				{
					PointLineSeries pointLineSeries3 = (PointLineSeries)series;
					// Each branch records the first X before it deletes, so the old-data event can
					// report the span that was removed.
					double num = 0.0;
					if (pointLineSeries3.m_points.Length != 0)
					{
						num = pointLineSeries3.m_points[0].X;
					}

					pointLineSeries3.DeletePointsBeforeX(minimum);
					pointLineSeries3.RaiseOldDataDropped(num, minimum);
				}
				else if (series is SampleDataSeries)
				{
					SampleDataSeries sampleDataSeries3 = series as SampleDataSeries;
					double num2 = sampleDataSeries3.m_dFirstSampleTimeStamp;
					sampleDataSeries3.DeleteSamplesBeforeX(minimum, false);
					sampleDataSeries3.RaiseOldDataDroppedEvent(num2, minimum);
				}
				else if (series is SampleDataBlockSeries)
				{
					SampleDataBlockSeries sampleDataBlockSeries = series as SampleDataBlockSeries;
					double num3 = sampleDataBlockSeries.m_dFirstSampleTimeStamp;
					sampleDataBlockSeries.DeleteSamplesBeforeX(minimum, false);
					sampleDataBlockSeries.RaiseOldDataDroppedEvent(num3, minimum);
				}
				else if (series is LiteLineSeries)
				{
					LiteLineSeries liteLineSeries = series as LiteLineSeries;
					double num4 = liteLineSeries.GetSeriesXFromIndex(0);
					liteLineSeries.DeletePointsBeforeX(minimum, false);
					liteLineSeries.mtzpp(num4, minimum);
				}
				else if (series is HighLowSeriesBase)
				{
					HighLowSeriesBase highLowSeriesBase = series as HighLowSeriesBase;
					double num5 = 0.0;
					if (highLowSeriesBase.m_points.Length != 0)
					{
						num5 = highLowSeriesBase.m_points[0].X;
					}

					highLowSeriesBase.DeletePointsBeforeX(minimum);
					highLowSeriesBase.mtzpp(num5, minimum);
				}
				else if (series is StockSeries)
				{
					StockSeries stockSeries = series as StockSeries;
					double num6 = 0.0;
					if (stockSeries.m_aDataPoints != null && stockSeries.m_aDataPoints.Length != 0)
					{
						num6 = DateTimeToAxisValue(stockSeries.m_aDataPoints[0].Date);
					}

					stockSeries.DeletePointsBeforeX(minimum, this, true);
					stockSeries.RaiseOldDataDroppedEvent(num6, minimum);
				}
			}

			if (!m_chart.m_viewXY.m_bDropOldEventMarkers)
			{
				return;
			}

			IList<SeriesEventMarker> list = null;
			// Bands, constant lines, intensity, line collection and polygon series carry no
			// per-series marker list here. The check order matters because SampleDataBlockSeries
			// and StockSeries are tested before the more general PointLineSeriesBase.
			if (series is Band)
			{
				list = null;
			}
			else if (series is ConstantLine)
			{
				list = null;
			}
			else if (series is IntensityGridSeries)
			{
				list = null;
			}
			else if (series is IntensityMeshSeries)
			{
				list = null;
			}
			else if (series is LineCollection)
			{
				list = null;
			}
			else if (series is PolygonSeries)
			{
				list = null;
			}
			else if (series is SampleDataBlockSeries)
			{
				list = (series as SampleDataBlockSeries).m_listSeriesEventMarkers;
			}
			else if (series is StockSeries)
			{
				list = (series as StockSeries).m_listSeriesEventMarkers;
			}
			else if (series is PointLineSeriesBase)
			{
				list = (series as PointLineSeriesBase).m_listSeriesEventMarkers;
			}

			for (int num7 = ((list != null) ? list.Count : 0) - 1; num7 >= 0; num7--)
			{
				if (list[num7].m_dXValue < minimum)
				{
					SeriesEventMarker obj = list[num7];
					list.RemoveAt(num7);
					((IDisposable)obj).Dispose();
				}
			}
		}

		/// <summary>
		/// Returns the axis thickness in pixels: the larger of axis thickness and nib height, plus
		/// ticks, label gap, label height and title space. The result is cached in muddf, and that
		/// value is returned while it is not negative and the labels are hidden or their height is
		/// already known. Measuring also fills mudde and sets mucri and m_fValueLabelMaxSize as
		/// side effects.
		/// </summary>
		internal float muddz(AxisLayout layout, int axisIndex, double minimum, double maximum, LightningChart.TextMeasureHandler measureText, int graphWidth)
		{
			if (0f <= muddf && (!m_bLabelsVisible || (m_bLabelsVisible && 0f < m_fValueLabelMaxSize)))
			{
				return muddf;
			}

			if (m_labelsFontRef.m_owner == null)
			{
				m_labelsFontRef.SetSubNodeOwners(this);
			}

			global::ElvaRo.RenderingDefinitions.SharedFont labelsFont = m_labelsFont;
			float val = 0f;
			if (m_bLabelsVisible)
			{
				if (m_fValueLabelMaxSize <= 0f || mudde.Count < 1)
				{
					m_aMajorGrid = null;
					// With auto format, the step is computed here so that
					// CalculateAutolabelsFormat can pick a time or number format, which is stored
					// in the page settings and in mudgh or mudgg. Without auto format, the
					// configured formats are copied as they are.
					if (m_bAutoFormatLabels)
					{
						double num = 1.0;
						if (m_bAutoDivSpacing)
						{
							num = CalculateAutoDivSpacing(graphWidth, minimum, maximum);
						}
						else
						{
							int labelWidth;
							num = CalculateTickSpace(minimum, maximum, graphWidth, out labelWidth);
						}

						double x = num;
						string format = "0.000";
						CalculateAutolabelsFormat(num, ref format, ref x, double.NaN);
						if (m_valueType == AxisValueType.Time || m_valueType == AxisValueType.DateTime)
						{
							m_drawingSettings.PageSettings0.TimeFormat = format;
							mudgh = format;
						}
						else
						{
							m_drawingSettings.PageSettings0.TickTextFormat = format;
							mudgg = format;
						}

						m_drawingSettings.PageSettings0.MinStep = num;
					}
					else
					{
						m_drawingSettings.PageSettings0.TimeFormat = m_strLabelsTimeFormat;
						m_drawingSettings.PageSettings0.TickTextFormat = m_strLabelsNumberFormat;
						mudgh = m_strLabelsTimeFormat;
						mudgg = m_strLabelsNumberFormat;
					}

					m_aMajorGrid = mudea(minimum, maximum, graphWidth);
					if (m_aMajorGrid != null)
					{
						int num2 = m_aMajorGrid.Length;
						mudde.Clear();
						for (int i = 0; i < num2; i++)
						{
							double gridValue = m_aMajorGrid[i];
							string text = FormatAxisValue(gridValue, m_drawingSettings.PageSettings0.TimeFormat, m_drawingSettings.PageSettings0.TickTextFormat, out var _);
							if (!string.IsNullOrEmpty(text))
							{
								// MeasureLabel returns each width and raises m_fValueLabelMaxSize
								// to the tallest label, which later becomes the label term of the
								// thickness. Empty labels are skipped.
								mudde.Add(MeasureLabel(text, measureText, labelsFont));
							}
						}

						if (m_bEndPointLabelsVisible)
						{
							string text2 = FormatAxisValue(minimum, m_drawingSettings.PageSettings0.TimeFormat, GetAxisEndPointLabelFormat(minimum), out var _);
							if (!string.IsNullOrEmpty(text2))
							{
								mudde.Insert(0, MeasureLabel(text2, measureText, labelsFont));
							}

							text2 = FormatAxisValue(maximum, m_drawingSettings.PageSettings0.TimeFormat, GetAxisEndPointLabelFormat(minimum), out var _);
							if (!string.IsNullOrEmpty(text2))
							{
								mudde.Add(MeasureLabel(text2, measureText, labelsFont));
							}
						}

						// mucri becomes a value that MathRoutines.mtwlf derives from the measured
						// widths.
						mucri = (int)MathRoutines.mtwlf(mudde);
					}
					else
					{
						// No ticks means no labels, so the label height term becomes 0.
						m_fValueLabelMaxSize = 0f;
					}
				}

				val = m_fValueLabelMaxSize;
			}

			if (m_title != null && m_title.m_bVisible)
			{
				// A negative cached width means the title has not been measured yet, so it is
				// measured once and kept in mtznu.
				if (m_title.mtznu.Width < 0f)
				{
					m_title.mtznu = AxisBase.CalculateSizeOfString(m_title.m_strTitleText, m_title.m_font, m_title.m_dAngle, measureText).ToRenderingType();
				}

				muddb = m_title.mtznu.Height;
			}
			else
			{
				muddb = 0f;
			}

			if (m_units != null && m_units.m_bVisible)
			{
				if (m_units.mtznu.Width < 0f)
				{
					m_units.mtznu = AxisBase.CalculateSizeOfString(m_units.m_strTitleText, m_units.m_font, m_units.m_dAngle, measureText).ToRenderingType();
				}

				muddc = m_units.mtznu.Height;
			}
			else
			{
				muddc = 0f;
			}

			int num3 = 0;
			if (m_majorTickStyle != null && m_majorTickStyle.m_bVisible)
			{
				// A centered major tick reaches only half its length outward. With custom ticks
				// enabled, the longest custom tick wins if it is longer.
				if (m_majorTickStyle.Alignment == Alignment.Center)
				{
					num3 = m_majorTickStyle.m_iLineLength / 2;
				}
				else
				{
					num3 = m_majorTickStyle.m_iLineLength;
				}
			}

			if (m_bCustomTicksEnabled)
			{
				num3 = Math.Max(num3, GetCustomAxisMaxTickLength());
			}

			int num4 = 0;
			if (m_minorTickStyle != null && m_minorTickStyle.m_bVisible)
			{
				if (m_minorTickStyle.Alignment == Alignment.Center)
				{
					num4 = m_minorTickStyle.m_iLineLength / 2;
				}
				else if (layout != null)
				{
					num4 = m_minorTickStyle.m_iLineLength;
				}
			}

			double lineSpacing = num3 + m_dLabelTickGap;
			if (0f < val)
			{
				lineSpacing += (double)val;
			}

			// Minor ticks must fit too, so the spacing is at least the minor length plus 2.
			if (lineSpacing < num4 + 2.0)
			{
				lineSpacing = num4 + 2.0;
			}

			// With title autoplacement off, the taller of title and units is added on top. The
			// worked case below uses no layout: axis thickness 2, nib 3, major tick 6 (Far), gap
			// 3, label 12, title 15 gives 3 + 6 + 3 + 12 + 15 = 39.
			if (layout != null && !layout.m_bXAxisTitleAutoplacement)
			{
				float num5 = Math.Max(muddb, muddc);
				if (layout.m_XAxisAutoPlacement == XAxisAutoPlacement.Off)
				{
					lineSpacing += num5;
				}
				else
				{
					// flag marks an axis placed on the top side: all axes for AllTop, even indices
					// for TopThenBottom, odd indices for BottomThenTop. flag2 then marks index 0
					// for AllTop and TopThenBottom and index 1 for BottomThenTop, which is the
					// first axis on that side. In these branches the title only raises lineSpacing
					// to what its alignment needs.
					bool flag = layout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllTop || (layout.m_XAxisAutoPlacement == XAxisAutoPlacement.TopThenBottom && axisIndex % 2 == 0) || (layout.m_XAxisAutoPlacement == XAxisAutoPlacement.BottomThenTop && axisIndex % 2 == 1);
					if (flag)
					{
						bool flag2 = ((layout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllTop || layout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllBottom) && axisIndex == 0) || (layout.m_XAxisAutoPlacement == XAxisAutoPlacement.TopThenBottom && axisIndex == 0) || (layout.m_XAxisAutoPlacement == XAxisAutoPlacement.BottomThenTop && axisIndex == 1);
						if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
						{
							lineSpacing = Math.Max(lineSpacing, m_title.m_iDistanceFromAxis + m_title.mtznu.Height);
						}
						else if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Center)
						{
							if (flag2)
							{
								lineSpacing = Math.Max(lineSpacing, num3 + m_dLabelTickGap + m_title.mtznu.Height / 2.0);
							}
							else
							{
								lineSpacing = Math.Max(lineSpacing, num3 + m_dLabelTickGap + m_title.mtznu.Height);
							}
						}
						else if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom && !flag2)
						{
							lineSpacing = Math.Max(lineSpacing, m_title.m_iDistanceFromAxis + m_title.mtznu.Height);
						}
					}
					else
					{
						// Mirror of the top-side rules for axes on the bottom side. flag3 marks
						// the first bottom axis: index 0 for AllTop, AllBottom and BottomThenTop,
						// index 1 for TopThenBottom.
						bool flag3 = ((layout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllTop || layout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllBottom) && axisIndex == 0) || (layout.m_XAxisAutoPlacement == XAxisAutoPlacement.BottomThenTop && axisIndex == 0) || (layout.m_XAxisAutoPlacement == XAxisAutoPlacement.TopThenBottom && axisIndex == 1);
						if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
						{
							if (!flag3)
							{
								lineSpacing = Math.Max(lineSpacing, m_title.m_iDistanceFromAxis + m_title.mtznu.Height);
							}
						}
						else if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Center)
						{
							if (flag3)
							{
								lineSpacing = Math.Max(lineSpacing, num3 + m_dLabelTickGap + m_title.mtznu.Height / 2.0);
							}
							else
							{
								lineSpacing = Math.Max(lineSpacing, num3 + m_dLabelTickGap + m_title.mtznu.Height);
							}
						}
						else if (m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
						{
							lineSpacing = Math.Max(lineSpacing, m_title.m_iDistanceFromAxis + m_title.mtznu.Height);
						}
					}
				}
			}
			else
			{
				lineSpacing += Math.Max(muddb, muddc);
			}

			// The axis line or the nib, whichever is thicker, is added below the tick and label
			// spacing to give the cached total.
			double num6 = (float)m_dAxisThickness;
			num6 = Math.Max(num6, m_scaleNib.m_size.m_dHeight);
			num6 += lineSpacing;
			muddf = (float)num6;
			return muddf;
		}

		/// <summary>
		/// Returns the major tick values for a range. Auto spacing on a linear axis without custom
		/// ticks uses mucqi. Custom ticks give only those inside the range, or null when none fall
		/// inside. A log scale uses the log tick generator, and everything else uses
		/// CalculateMajorTicks.
		/// </summary>
		internal double[] mudea(double minimum, double maximum, int graphWidth, bool unused = false)
		{
			bool flag = m_scaleType == ScaleType.Logarithmic;
			double[] array = null;
			AxisPageSettings labelInfo = m_drawingSettings.PageSettings0;
			if (m_bAutoDivSpacing && !flag && !m_bCustomTicksEnabled)
			{
				array = mucqi(graphWidth, out labelInfo.AutoLabelsFormat, minimum, maximum);
			}
			else if (m_bCustomTicksEnabled && 0 < m_listSortedCustomAxisTicks.Count)
			{
				CustomAxisTickCollection customTicks = m_listSortedCustomTicks;
				int count = customTicks.Count;
				double[] array2 = new double[count];
				int num = 0;
				for (int i = 0; i < count; i++)
				{
					double dValue = customTicks[i].m_dValue;
					if (minimum <= dValue && dValue <= maximum)
					{
						array2[num++] = dValue;
					}
				}

				if (0 < num)
				{
					if (num != count)
					{
						// Trims the array to the ticks actually in range, so callers can use
						// Length as the tick count.
						Array.Resize(ref array2, num);
					}

					array = array2;
				}
			}
			else if (flag)
			{
				array = CalculateMajorTicksLog();
			}
			else
			{
				array = CalculateMajorTicks(minimum, maximum, graphWidth);
			}

			return array;
		}

		/// <summary>
		/// Starts a two-finger zoom by storing the axis values under both touch points.
		/// m_bReverseTouchMinMax is set when the end point lies nearer the stored minimum's pixel
		/// than the start point. With breaks, values come from the break-aware muden, otherwise
		/// from muddw.
		/// </summary>
		internal void mudeb(PointFloat start, PointFloat end)
		{
			if (m_bZoomingEnabled)
			{
				TouchZoomStart();
				float num;
				if (muddt())
				{
					num = mtyav(m_dStoredMin, true);
					m_bReverseTouchMinMax = Math.Abs(num - end.X) < Math.Abs(num - start.X);
					m_dTouchV1 = muden((int)start.X);
					m_dTouchV2 = muden((int)end.X);
				}
				else
				{
					num = mtyav(m_dStoredMin);
					m_bReverseTouchMinMax = Math.Abs(num - end.X) < Math.Abs(num - start.X);
					muddw((int)start.X, out m_dTouchV1, false);
					muddw((int)end.X, out m_dTouchV2, false);
				}
			}
		}

		/// <summary>
		/// Updates the zoom range while pinching. The new span is the stored span × start finger
		/// distance / current finger distance; for example 0..100 with fingers going from 100 px to
		/// 200 px apart gives a span of 50. Distances below 1 px count as 1, so touching fingers
		/// cannot divide by zero. The minimum is then placed so that the anchor finger's stored
		/// value stays under that finger.
		/// </summary>
		internal void mtyal(PointFloat startA, PointFloat startB, PointFloat currentA, PointFloat currentB)
		{
			if (!m_bZoomingEnabled)
			{
				return;
			}

			ViewXY viewXY = m_owner as ViewXY;
			double num;
			if (m_scaleType == ScaleType.Linear)
			{
				num = m_dStoredMax - m_dStoredMin;
			}
			else
			{
				// For a log scale the span is measured in log units, and the anchor calculation
				// below is done in log space before converting back with Pow.
				num = Math.Log(m_dStoredMax, m_dLogBase) - Math.Log(m_dStoredMin, m_dLogBase);
			}

			double num2 = Math.Abs(startA.X - startB.X);
			double num3 = Math.Abs(currentA.X - currentB.X);
			if (num2 < 1.0)
			{
				num2 = 1.0;
			}

			if (num3 < 1.0)
			{
				num3 = 1.0;
			}

			double num4 = num * (num2 / num3);
			double num5 = m_chart.m_iClientSizeW - viewXY.m_iMarginRight - viewXY.m_iMarginLeft - 2;
			if (m_scaleType == ScaleType.Linear)
			{
				double num8 = num5 / num4;
				if (m_bReversed)
				{
					double num9 = m_chart.m_iClientSizeW - (double)viewXY.m_iMarginRight - 1.0;
					m_dBeforeZoomMin = ((!m_bReverseTouchMinMax) ? ((currentA.X - num9 + num8 * m_dTouchV1) / num8) : ((currentB.X - num9 + num8 * m_dTouchV2) / num8));
				}
				else
				{
					double num10 = viewXY.m_iMarginLeft + 1.0;
					double num11 = (m_bReverseTouchMinMax ? (num10 + num8 * m_dTouchV2) : (num10 + num8 * m_dTouchV1));
					m_dBeforeZoomMin = (m_bReverseTouchMinMax ? ((num11 - currentB.X) / num8) : ((num11 - currentA.X) / num8));
				}

				m_dBeforeZoomMax = m_dBeforeZoomMin + num4;
			}
			else
			{
				double num13;
				if (m_bReversed)
				{
					double num12 = m_chart.m_iClientSizeW - (double)viewXY.m_iMarginRight - 1.0;
					num13 = (m_bReverseTouchMinMax ? (num4 * ((currentB.X - num12 + num5 * Math.Log(m_dTouchV2, m_dLogBase) / num4) / num5)) : (num4 * ((currentA.X - num12 + num5 * Math.Log(m_dTouchV1, m_dLogBase) / num4) / num5)));
				}
				else
				{
					double num14 = viewXY.m_iMarginLeft + 1.0;
					num13 = (m_bReverseTouchMinMax ? (num4 * ((currentB.X - num14 - num5 * Math.Log(m_dTouchV2, m_dLogBase) / num4) / (0.0 - num5))) : (num4 * ((currentA.X - num14 - num5 * Math.Log(m_dTouchV1, m_dLogBase) / num4) / (0.0 - num5))));
				}

				m_dBeforeZoomMin = Math.Pow(m_dLogBase, num13);
				m_dBeforeZoomMax = Math.Pow(m_dLogBase, num13 + num4);
			}

			// An inverted or empty result gets the smallest allowed range. If min + cdMinRange
			// rounds back to min for very large values, FixMinMaxValues separates them.
			if (m_dBeforeZoomMax <= m_dBeforeZoomMin)
			{
				m_dBeforeZoomMax = m_dBeforeZoomMin + AxisBase.cdMinRange;
			}

			if (m_dBeforeZoomMax == m_dBeforeZoomMin)
			{
				AxisBase.FixMinMaxValues(ref m_dBeforeZoomMin, ref m_dBeforeZoomMax, true);
			}
		}

		public override string ToString()
		{
			return "AxisX";
		}

		/// <summary>
		/// Gives ownership to the title, units, triggering and every break copy, and returns true
		/// if any of them reported a change.
		/// </summary>
		internal override bool SetSubNodeOwners(IChartNodeInt owner)
		{
			bool flag = base.SetSubNodeOwners(owner);
			if (m_title != null)
			{
				flag |= m_title.SetSubNodeOwners(this);
			}

			if (m_units != null)
			{
				flag |= m_units.SetSubNodeOwners(this);
			}

			if (m_triggering != null)
			{
				flag |= m_triggering.SetSubNodeOwners(this);
			}

			if (muddg != null && muddg.Count > 0)
			{
				foreach (ScaleBreak scaleBreak in muddg)
				{
					if (scaleBreak != null)
					{
						flag |= scaleBreak.SetSubNodeOwners(this);
					}
				}
			}

			return flag;
		}

		/// <summary>
		/// Returns custom tick or grid values inside the range, or null when custom ticks are off.
		/// visibleFlags has one entry per custom item. Values, lengths and colors are compacted to
		/// the items drawn, with two identical color entries per tick. maxLength grows with every
		/// visible tick, including those outside the range.
		/// </summary>
		internal double[] mudea(double minimum, double maximum, ref bool[] visibleFlags, ref double[] lengths, ref int[] colors, bool unused, bool ticks, ref double maxLength)
		{
			double[] result = null;
			if (m_bCustomTicksEnabled)
			{
				colors = null;
				if (ticks)
				{
					CustomAxisTickCollection customTicks = m_listSortedCustomTicks;
					int count = customTicks.Count;
					double[] array = new double[count];
					visibleFlags = new bool[count];
					lengths = new double[count];
					colors = new int[count * 2];
					int num = 0;
					int num2 = 0;
					for (int i = 0; i < count; i++)
					{
						visibleFlags[i] = customTicks[i].m_bVisible;
						if (!visibleFlags[i])
						{
							continue;
						}

						if (customTicks[i].m_style == CustomTickStyle.TickAndGrid || customTicks[i].m_style == CustomTickStyle.Tick)
						{
							lengths[num] = customTicks[i].m_iLength;
							maxLength = Math.Max(lengths[num], maxLength);
							double dValue = customTicks[i].m_dValue;
							if (minimum <= dValue && dValue <= maximum)
							{
								array[num++] = dValue;
								colors[num2] = customTicks[i].m_colorTextGL.ToArgb();
								colors[num2 + 1] = colors[num2];
								num2 += 2;
							}
						}
					}

					// The arrays are trimmed only when some items were skipped, so a full set is
					// returned without copying.
					if (num != count)
					{
						Array.Resize(ref array, num);
						Array.Resize(ref lengths, num);
						Array.Resize(ref colors, num * 2);
					}

					result = array;
				}
				else
				{
					CustomAxisTickCollection customGrids = m_listSortedCustomGrids;
					int count2 = customGrids.Count;
					lengths = new double[count2];
					double[] array2 = new double[count2];
					visibleFlags = new bool[count2];
					colors = new int[count2];
					int num3 = 0;
					for (int j = 0; j < count2; j++)
					{
						visibleFlags[j] = customGrids[j].m_bVisible;
						if (!visibleFlags[j])
						{
							continue;
						}

						if (customGrids[j].m_style == CustomTickStyle.TickAndGrid || customGrids[j].m_style == CustomTickStyle.Grid)
						{
							colors[num3] = customGrids[j].m_colorTextGL.ToArgb();
							double dValue2 = customGrids[j].m_dValue;
							if (minimum <= dValue2 && dValue2 <= maximum)
							{
								array2[num3++] = dValue2;
							}
						}
					}

					if (num3 != count2)
					{
						Array.Resize(ref array2, num3);
						Array.Resize(ref colors, num3);
					}

					result = array2;
				}
			}

			return result;
		}

		/// <summary>
		/// Lays out the axis for the given client size and margins and fills the segment lists,
		/// rectangles, XFactor and tick arrays that drawing and conversion use. An empty or
		/// inverted range returns with everything cleared. Without breaks, or with any scroll mode,
		/// one segment covers the plot, plus a second page when sweeping. With breaks, segments are
		/// created between breaks, placed with their gaps, and given ticks and label sizes of their
		/// own.
		/// </summary>
		internal void mudec(ViewXY view, int width, int height, int marginLeft, int marginTop, int marginRight, int marginBottom)
		{
			if (m_drawingSettings == null)
			{
				m_drawingSettings = new XAxisDrawingSettings();
			}
			else
			{
				m_drawingSettings.Clear();
			}

			mudcv.Clear();
			mudcr = -1;
			double num = m_dMaximum - m_dMinimum;
			if (num <= 0.0)
			{
				return;
			}

			int num2 = 1;
			mudcr = 0;
			int num3 = width - marginLeft - marginRight;
			int num4 = height - marginTop - marginBottom;
			if (muddg == null || muddg.Count < 1 || m_enumScrollMode != XAxisScrollMode.None)
			{
				// Sweeping shows the next page once the scroll position is within the sweeping gap
				// of the maximum. For example, range 0..100 with a 5% gap adds page 1 (100..200,
				// drawn in the same rectangle) once the position passes 95.
				if (m_enumScrollMode == XAxisScrollMode.Sweeping)
				{
					double num5 = m_dSweepingGapPercents * num / 100.0;
					if (m_dScrollPos > m_dMaximum - num5)
					{
						num2 = 2;
					}
				}

				m_drawingSettings.ListVisibleRangePage0.Clear();
				global::tasqq item = new global::tasqq();
				item.Minimum = m_dMinimum;
				item.Maximum = m_dMaximum;
				item.DrawRectangle = new RectangleRD(marginLeft, marginTop, num3, num4);
				item.LogMinimum = LogClamp(item.Minimum);
				item.LogMaximum = LogClamp(item.Maximum);
				m_drawingSettings.ListVisibleRangePage0.Add(item);
				mudcv.Add(item.DrawRectangle);
				m_drawingSettings.PageSettings0.TickTextFormat = mucsm;
				m_drawingSettings.PageSettings0.TimeFormat = mucsn;
				if (m_bAutoFormatLabels)
				{
					if (IsLabelTimeFormat())
					{
						m_drawingSettings.PageSettings0.AutoLabelsFormat = mucsn;
					}
					else
					{
						m_drawingSettings.PageSettings0.AutoLabelsFormat = mucsm;
					}
				}

				// Reuses the tick values muddz cached while measuring, so ticks and the space
				// reserved for labels match.
				if (m_aMajorGrid != null)
				{
					item.mtwyq = m_aMajorGrid;
				}
				else
				{
					item.mtwyq = mudea(m_dMinimum, m_dMaximum, (int)item.DrawRectangle.Width);
				}

				mucsm = m_drawingSettings.PageSettings0.TickTextFormat;
				mucsn = m_drawingSettings.PageSettings0.TimeFormat;
				// Pixels per value unit over the plot width. For example, width 700, margins 50
				// and 50, and range 0..599 give 1.
				m_drawingSettings.PageSettings0.XFactor = (double)(width - 1 - marginLeft - marginRight) / num;
				if (num2 == 2)
				{
					global::tasqq sweepSegment = new global::tasqq();
					sweepSegment.Minimum = m_dMinimum + num;
					sweepSegment.Maximum = m_dMaximum + num;
					sweepSegment.DrawRectangle = item.DrawRectangle;
					sweepSegment.LogMinimum = LogClamp(sweepSegment.Minimum);
					sweepSegment.LogMaximum = LogClamp(sweepSegment.Maximum);
					sweepSegment.mtwyp = true;
					m_drawingSettings.ListVisibleRangePage1.Add(sweepSegment);
					mudcv.Add(sweepSegment.DrawRectangle);
					sweepSegment.mtwyq = mudea(sweepSegment.Minimum, sweepSegment.Maximum, (int)sweepSegment.DrawRectangle.Width);
				}
				else
				{
					item.mtwyp = true;
				}

				mudcx = m_drawingSettings.PageSettings0;
				m_activeAxisRange = item;
				return;
			}

			if (muddg != null && muddg.Count > 0)
			{
				foreach (ScaleBreak scaleBreak in muddg)
				{
					scaleBreak?.SetSubNodeOwners(this);
				}
			}

			List<ScaleBreak> breaks = null;
			double valueRange = num;
			double gapSum = 0.0;
			// CreateSegments returns copies of the breaks clipped to the range together with the
			// value span and the gap pixels. The copies are disposed on every return path below.
			m_drawingSettings.ListVisibleRangePage0 = CreateSegments(m_dMinimum, m_dMaximum, out breaks, out valueRange, out gapSum);
			if (m_drawingSettings.ListVisibleRangePage0 == null || m_drawingSettings.ListVisibleRangePage0.Count < 1)
			{
				if (breaks != null)
				{
					breaks.DisposeAllAndClear();
				}

				return;
			}

			// Gap pixels are taken out of the width before the per-unit scale is found, so the
			// segments and gaps together fill the plot.
			if (valueRange != 0.0)
			{
				m_drawingSettings.PageSettings0.XFactor = (width - 1 - gapSum - marginLeft - marginRight) / valueRange;
			}
			else
			{
				valueRange = m_dMaximum - m_dMinimum;
				if (valueRange != 0.0)
				{
					m_drawingSettings.PageSettings0.XFactor = (double)(width - 1 - marginLeft - marginRight) / valueRange;
				}

				if (breaks != null)
				{
					breaks.DisposeAllAndClear();
				}

				return;
			}

			if (breaks != null && m_drawingSettings.ListVisibleRangePage0 != null)
			{
				float startGap = 0f;
				float endGap = 0f;
				// The gap total from CalculateBreakGaps, with partial start and end gaps, replaces
				// the first estimate before layout.
				float totalGap = CalculateBreakGaps(m_dMinimum, m_dMaximum, breaks, out startGap, out endGap);
				m_drawingSettings.PageSettings0.MinStep = double.MinValue;
				m_drawingSettings.PageSettings0.XFactor = 0.0;
				if (valueRange != 0.0)
				{
					m_drawingSettings.PageSettings0.XFactor = (double)(width - 1 - totalGap - marginLeft - marginRight) / valueRange;
				}

				float left = startGap + marginLeft;
				float right = width - endGap - marginRight;
				float segmentHeight = height;
				float segmentTop = 0f;
				double segmentStart = m_dMinimum;
				double logStart = (m_dLogMinimum = LogClamp(m_dMinimum));
				double logEnd = (m_dLogMaximum = LogClamp(m_dMaximum));
				int firstIndex = 0;
				// LayoutFirstSegment handles a minimum that falls inside a break and may move
				// left, right and firstIndex. LayoutSegments then places the remaining segments
				// and their gaps.
				LayoutFirstSegment(width, ref left, ref right, segmentHeight, segmentTop, ref segmentStart, ref logStart, logEnd, ref firstIndex, m_drawingSettings.PageSettings0.XFactor, m_drawingSettings.ListVisibleRangePage0);
				width = (int)(right - left);
				LayoutSegments(ref width, ref left, ref right, segmentHeight, segmentTop, ref segmentStart, logStart, logEnd, firstIndex, m_drawingSettings.PageSettings0.XFactor, m_drawingSettings.ListVisibleRangePage0);
				global::tasqq widestSegment = null;
				// Ticks are computed first for the widest segment, and muddz measures label space
				// against it. The thickness cache and the label height are reset before each muddz
				// call so that it measures again instead of returning the cached value.
				if (!m_bCustomTicksEnabled)
				{
					m_drawingSettings.PageSettings0.MinStep = double.MinValue;
					foreach (global::tasqq item2 in m_drawingSettings.ListVisibleRangePage0)
					{
						if (widestSegment == null || widestSegment.DrawRectangle.Width <= item2.DrawRectangle.Width)
						{
							widestSegment = item2;
						}
					}

					mucri = -1;
					widestSegment.mtwyq = mudea(widestSegment.Minimum, widestSegment.Maximum, (int)widestSegment.DrawRectangle.Width);
					muddf = -1f;
					m_fValueLabelMaxSize = -1f;
					muddz(m_chart.m_viewXY.m_axisLayout, m_chart.m_viewXY.m_listXAxes.IndexOf(this), widestSegment.Minimum, widestSegment.Maximum, m_chart.amxcp, (int)widestSegment.DrawRectangle.Width);
				}

				foreach (global::tasqq item3 in m_drawingSettings.ListVisibleRangePage0)
				{
					mudcv.Add(item3.DrawRectangle);
					// Every other segment is measured the same way. Its own ticks are computed
					// unless custom ticks are on, in which case its tick array stays null.
					if (!(item3 == widestSegment))
					{
						muddf = -1f;
						m_fValueLabelMaxSize = -1f;
						muddz(m_chart.m_viewXY.m_axisLayout, m_chart.m_viewXY.m_listXAxes.IndexOf(this), item3.Minimum, item3.Maximum, m_chart.amxcp, (int)item3.DrawRectangle.Width);
						if (!m_bCustomTicksEnabled)
						{
							mucri = -1;
							item3.mtwyq = mudea(item3.Minimum, item3.Maximum, (int)item3.DrawRectangle.Width);
						}
						else
						{
							item3.mtwyq = null;
						}
					}
				}
			}
			else
			{
				m_drawingSettings.ListVisibleRangePage0.Clear();
				global::tasqq singleSegment = new global::tasqq();
				singleSegment.Minimum = m_dMinimum;
				singleSegment.Maximum = m_dMaximum;
				singleSegment.LogMinimum = LogClamp(singleSegment.Minimum);
				singleSegment.LogMaximum = LogClamp(singleSegment.Maximum);
				singleSegment.DrawRectangle = new RectangleRD(marginLeft, marginTop, num3, num4);
				mudcv.Add(singleSegment.DrawRectangle);
				mucri = -1;
				double[] array = mudea(m_dMinimum, m_dMaximum, num3);
				if (array != null && array.Length != 0)
				{
					singleSegment.mtwyq = array;
				}
				else
				{
					singleSegment.mtwyq = null;
				}

				muddf = -1f;
				m_fValueLabelMaxSize = -1f;
				// muddz is called while the number and time format caches are kept aside and put
				// back afterwards, so they hold the same values after the call.
				string numberFormat = mucsm;
				string timeFormat = mucsn;
				muddz(m_chart.m_viewXY.m_axisLayout, m_chart.m_viewXY.m_listXAxes.IndexOf(this), m_dMinimum, m_dMaximum, m_chart.amxcp, (int)singleSegment.DrawRectangle.Width);
				mucsm = numberFormat;
				mucsn = timeFormat;
				m_drawingSettings.ListVisibleRangePage0.Add(singleSegment);
			}

			if (breaks != null)
			{
				breaks.DisposeAllAndClear();
			}
		}

		/// <summary>
		/// Places segments from firstIndex onward. Each width is round((segment max - running
		/// start) × pixels per unit). Forward layouts advance left by the width plus the following
		/// gap; for example, 2 px per unit over 0..40 gives 80 px, and a 20 px gap puts the next
		/// segment 100 px further right. On a forward axis the last segment stretches to the right
		/// edge to absorb rounding.
		/// </summary>
		private void LayoutSegments(ref int width, ref float left, ref float right, float height, float top, ref double segmentStart, double logStart, double logEnd, int firstIndex, double pixelsPerUnit, List<global::tasqq> segments)
		{
			for (int i = firstIndex; i < segments.Count; i++)
			{
				RectangleRD rectangleRD = default(RectangleRD);
				rectangleRD.Y = top;
				rectangleRD.Height = height;
				rectangleRD.Width = (float)Math.Floor((segments[i].Maximum - segmentStart) * pixelsPerUnit + 0.5);
				if (m_bReversed)
				{
					rectangleRD.X = right - rectangleRD.Width;
					right = rectangleRD.X;
				}
				else
				{
					rectangleRD.X = left;
					if (i == segments.Count - 1)
					{
						rectangleRD.Width = right - rectangleRD.X;
					}
				}

				segments[i].DrawRectangle = rectangleRD;
				// A segment with no following break (ScaleBreakIndex < 0) ends the layout, since no gap
				// comes after it.
				if (0 > segments[i].ScaleBreakIndex)
				{
					break;
				}

				// A reversed layout fills from the right, so the gap is subtracted from right,
				// which each rectangle has already moved.
				if (m_bReversed)
				{
					right -= (float)muddg[segments[i].ScaleBreakIndex].m_dGap;
				}
				else
				{
					left += (float)muddg[segments[i].ScaleBreakIndex].m_dGap + rectangleRD.Width;
				}

				// The next segment starts where this break ends in value terms, which keeps the
				// values inside the break out of every segment.
				segmentStart = muddg[segments[i].ScaleBreakIndex].m_dEnd;
				width = (int)(right - left);
			}
		}

		/// <summary>
		/// Runs only when the axis minimum lies before the first segment, meaning it sits inside a
		/// break. The first segment is then placed with an unrounded width and the break's gap is
		/// skipped. If no break contains either value, nothing changes and LayoutSegments starts at
		/// index 0.
		/// </summary>
		private void LayoutFirstSegment(int width, ref float left, ref float right, float height, float top, ref double segmentStart, ref double logStart, double logEnd, ref int firstIndex, double pixelsPerUnit, List<global::tasqq> segments)
		{
			if (segmentStart < segments[0].Minimum)
			{
				ScaleBreak scaleBreak = mudek(segments[0].Minimum);
				if (scaleBreak == null)
				{
					scaleBreak = mudek(segmentStart);
				}

				if (scaleBreak == null)
				{
					return;
				}

				firstIndex = 1;
				RectangleRD rectangleRD = default(RectangleRD);
				rectangleRD.Y = top;
				rectangleRD.Height = height;
				rectangleRD.Width = (float)((segments[0].Maximum - segments[0].Minimum) * pixelsPerUnit);
				if (m_bReversed)
				{
					rectangleRD.X = right - rectangleRD.Width;
					right = rectangleRD.X;
				}
				else
				{
					rectangleRD.X = left;
					left = rectangleRD.Right;
				}

				segments[0].DrawRectangle = rectangleRD;
				if (0 <= segments[0].ScaleBreakIndex)
				{
					if (m_bReversed)
					{
						right -= (float)muddg[segments[0].ScaleBreakIndex].m_dGap;
					}
					else
					{
						left += (float)muddg[segments[0].ScaleBreakIndex].m_dGap;
					}

					segmentStart = muddg[segments[0].ScaleBreakIndex].m_dEnd;
					logStart = LogClamp(segmentStart);
				}
				else
				{
					segmentStart = m_dMaximum;
					logEnd = LogClamp(segmentStart);
				}
			}
		}

		/// <summary>
		/// Sums the gap pixels the range shows. Breaks wholly inside and not clipped count in full.
		/// Each partial gap at the start or end counts once, taking the largest found, with the two
		/// sides swapped on a reversed axis.
		/// </summary>
		private float CalculateBreakGaps(double minimum, double maximum, List<ScaleBreak> breaks, out float startGap, out float endGap)
		{
			float num = 0f;
			startGap = 0f;
			endGap = 0f;
			for (int i = 0; i < breaks.Count; i++)
			{
				bool clippedAtStart = false;
				bool clippedAtEnd = false;
				float num2 = breaks[i].GetRemainingGap(minimum, out clippedAtStart);
				float num3 = breaks[i].GetPassedGap(maximum, out clippedAtEnd);
				if (m_bReversed)
				{
					if (endGap < num2)
					{
						endGap = num2;
					}

					if (startGap < num3)
					{
						startGap = num3;
					}
				}
				else
				{
					if (startGap < num2)
					{
						startGap = num2;
					}

					if (endGap < num3)
					{
						endGap = num3;
					}
				}

				if (breaks[i].IsWithin(minimum, maximum) && !clippedAtStart && !clippedAtEnd)
				{
					num += (float)breaks[i].m_dGap;
				}
			}

			return num + startGap + endGap;
		}

		/// <summary>
		/// Splits the range into segments between the filtered breaks and returns the value span
		/// they cover along with the gap pixels. When the range lies entirely within the covered
		/// span, or there are no breaks, a single segment covers it. The last segment gets mtwyp
		/// set, as the single-segment paths do.
		/// </summary>
		private List<global::tasqq> CreateSegments(double minimum, double maximum, out List<ScaleBreak> breaks, out double valueRange, out double gapSum)
		{
			double coveredMin;
			double coveredMax;
			breaks = mudeh(minimum, maximum, out coveredMin, out coveredMax);
			valueRange = 0.0;
			gapSum = 0.0;
			List<global::tasqq> list = new List<global::tasqq>();
			if (coveredMin <= minimum && maximum <= coveredMax)
			{
				valueRange = maximum - minimum;
				global::tasqq item = new global::tasqq();
				item.Minimum = minimum;
				item.Maximum = maximum;
				item.LogMinimum = LogClamp(item.Minimum);
				item.LogMaximum = LogClamp(item.Maximum);
				item.mtwyp = true;
				list.Add(item);
				return list;
			}

			if (breaks != null)
			{
				// Segments lie between consecutive breaks. A segment stores the index of the break
				// that follows it in ScaleBreakIndex, and the trailing segment after the last break keeps
				// the default.
				double num = minimum;
				ScaleBreak scaleBreak = breaks[0];
				double num2 = scaleBreak.m_dBegin;
				global::tasqq segment = new global::tasqq();
				if (num < num2)
				{
					segment.ScaleBreakIndex = scaleBreak.m_iGapRenderingIndex;
					segment.Minimum = num;
					segment.Maximum = num2;
					segment.LogMinimum = LogClamp(segment.Minimum);
					segment.LogMaximum = LogClamp(segment.Maximum);
					valueRange += num2 - num;
					// A first break that runs past the maximum contributes only the visible part
					// of its gap. For break 10..20 with 30 px of gap and maximum 15, that is (15 -
					// 10) / 10 × 30 = 15 px.
					gapSum = ((!(scaleBreak.m_dEnd < maximum)) ? (gapSum + (maximum - scaleBreak.m_dBegin) / scaleBreak.m_dRange * scaleBreak.m_dGap) : (gapSum + scaleBreak.m_dGap));
					list.Add(segment);
				}
				else
				{
					// When the minimum falls inside the first break, only its remaining gap
					// counts. For the same break and minimum 12, that is (20 - 12) / 10 × 30 = 24
					// px, and no segment is added before it.
					gapSum += (scaleBreak.m_dEnd - minimum) / scaleBreak.m_dRange * scaleBreak.m_dGap;
				}

				num = scaleBreak.m_dEnd;
				for (int i = 1; i < breaks.Count; i++)
				{
					scaleBreak = breaks[i];
					num2 = scaleBreak.m_dBegin;
					double breakEnd = scaleBreak.m_dEnd;
					segment = new global::tasqq();
					segment.ScaleBreakIndex = scaleBreak.m_iGapRenderingIndex;
					segment.Minimum = num;
					segment.LogMinimum = LogClamp(segment.Minimum);
					// A break that ends by the maximum adds its full gap from muddg. A later break
					// cut off by the maximum adds a proportional gap and ends the loop.
					if (breakEnd <= maximum)
					{
						segment.Maximum = num2;
						segment.LogMaximum = LogClamp(segment.Maximum);
						valueRange += num2 - num;
						gapSum = gapSum + muddg[scaleBreak.m_iGapRenderingIndex].m_dGap;
					}
					else
					{
						segment.Maximum = num2;
						segment.LogMaximum = LogClamp(segment.Maximum);
						valueRange += num2 - num;
						gapSum = gapSum + (maximum - num2) / (breakEnd - num2) * scaleBreak.m_dGap;
						list.Add(segment);
						num = scaleBreak.m_dEnd;
						break;
					}

					list.Add(segment);
					num = scaleBreak.m_dEnd;
				}

				// Adds the trailing segment from the last break end up to the maximum. It keeps
				// the default ScaleBreakIndex.
				if (num < maximum)
				{
					segment = new global::tasqq();
					segment.Minimum = num;
					segment.Maximum = maximum;
					segment.LogMinimum = LogClamp(segment.Minimum);
					segment.LogMaximum = LogClamp(segment.Maximum);
					valueRange += maximum - num;
					list.Add(segment);
				}
			}
			else
			{
				valueRange = maximum - minimum;
				global::tasqq item2 = new global::tasqq();
				item2.Minimum = minimum;
				item2.Maximum = maximum;
				item2.LogMinimum = LogClamp(item2.Minimum);
				item2.LogMaximum = LogClamp(item2.Maximum);
				list.Add(item2);
			}

			if (list != null && 0 < list.Count)
			{
				list[list.Count - 1].mtwyp = true;
			}

			return list;
		}

		/// <summary>
		/// Builds a sorted, merged copy list of the user breaks that are enabled, have begin &lt;
		/// end and a positive gap, and overlap the range. It returns null when none remain. With
		/// assignIndices, each merged break is numbered by its position and the number is copied
		/// back to matching user breaks; otherwise the user's numbers are copied onto the copies.
		/// </summary>
		internal ScaleBreakList mudeh(double minimum, double maximum, out double coveredMin, out double coveredMax, bool assignIndices = false)
		{
			coveredMin = double.MaxValue;
			coveredMax = double.MinValue;
			if (m_listScaleBreaksFromUser != null && 0 < m_listScaleBreaksFromUser.Count)
			{
				ScaleBreakList scaleBreakList = new ScaleBreakList();
				for (int i = 0; i < m_listScaleBreaksFromUser.Count; i++)
				{
					ScaleBreak obj = m_listScaleBreaksFromUser[i];
					if (obj != null)
					{
						obj.SetSubNodeOwners(this);
					}

					if (!obj.m_bEnabled || !(obj.m_dBegin < obj.m_dEnd) || !(0.0 < obj.m_dGap) || obj.m_dEnd <= minimum || maximum <= obj.m_dBegin)
					{
						continue;
					}

					if (double.MinValue != minimum && double.MaxValue != maximum && coveredMin <= minimum && maximum <= coveredMax)
					{
						if (obj.m_dBegin < coveredMin)
						{
							coveredMin = obj.m_dBegin;
						}

						if (coveredMax < obj.m_dEnd)
						{
							coveredMax = obj.m_dEnd;
						}
					}

					// Copies are stored so that the merging below can change begin and end without
					// altering the user's break objects.
					scaleBreakList.Add(obj.CreateCopy());
				}

				if (0 < scaleBreakList.Count)
				{
					scaleBreakList.Sort();
					for (int j = 0; j < scaleBreakList.Count; j++)
					{
						// Overlapping neighbours merge into one span that keeps the larger gap.
						// For example, 10..20 with gap 30 and 15..25 with gap 40 become 10..25
						// with gap 40. Stepping j back makes the merged break get compared with
						// its new neighbour.
						if (j < scaleBreakList.Count - 1 && scaleBreakList[j].Overlap(scaleBreakList[j + 1]))
						{
							if (scaleBreakList[j].m_dGap < scaleBreakList[j + 1].m_dGap)
							{
								scaleBreakList[j + 1].m_dBegin = Math.Min(scaleBreakList[j].m_dBegin, scaleBreakList[j + 1].m_dBegin);
								scaleBreakList[j + 1].m_dEnd = Math.Max(scaleBreakList[j].m_dEnd, scaleBreakList[j + 1].m_dEnd);
								scaleBreakList.RemoveAt(j);
							}
							else
							{
								scaleBreakList[j].m_dBegin = Math.Min(scaleBreakList[j].m_dBegin, scaleBreakList[j + 1].m_dBegin);
								scaleBreakList[j].m_dEnd = Math.Max(scaleBreakList[j].m_dEnd, scaleBreakList[j + 1].m_dEnd);
								scaleBreakList.RemoveAt(j + 1);
							}

							if (0 < j)
							{
								j--;
							}
						}

						if (assignIndices)
						{
							scaleBreakList[j].m_iGapRenderingIndex = j;
							foreach (ScaleBreak item in m_listScaleBreaksFromUser)
							{
								if (item.IsSameRange(scaleBreakList[j]))
								{
									item.m_iGapRenderingIndex = scaleBreakList[j].m_iGapRenderingIndex;
								}
							}
						}
						else
						{
							foreach (ScaleBreak item2 in m_listScaleBreaksFromUser)
							{
								if (item2.IsSameRange(scaleBreakList[j]))
								{
									scaleBreakList[j].m_iGapRenderingIndex = item2.m_iGapRenderingIndex;
								}
							}
						}
					}

					return scaleBreakList;
				}
			}

			return null;
		}

		/// <summary>
		/// Sums the gap pixels shown for the current range using muddg. Breaks with a non-positive
		/// gap, an empty span or disabled are skipped. startBreak and endBreak receive the last
		/// break with a partial gap at each end, and the ref gaps keep their incoming values when
		/// no such break exists.
		/// </summary>
		internal float mudei(ref ScaleBreak startBreak, ref ScaleBreak endBreak, ref float startGap, ref float endGap)
		{
			if (muddg == null || muddg.Count == 0)
			{
				return 0f;
			}

			float num = 0f;
			for (int i = 0; i < muddg.Count; i++)
			{
				ScaleBreak scaleBreak = muddg[i];
				if (scaleBreak.m_dGap <= 0.0 || scaleBreak.m_dEnd <= scaleBreak.m_dBegin || !scaleBreak.m_bEnabled)
				{
					continue;
				}

				bool clipped = false;
				float num2 = scaleBreak.GetRemainingGap(m_dMinimum, out clipped);
				if (0f < num2)
				{
					startBreak = scaleBreak;
					startGap = num2;
				}

				num2 = scaleBreak.GetPassedGap(m_dMaximum, out clipped);
				if (0f < num2)
				{
					endBreak = scaleBreak;
					endGap = num2;
				}

				if (m_dMinimum <= scaleBreak.m_dBegin && scaleBreak.m_dEnd <= m_dMaximum)
				{
					num += (float)scaleBreak.m_dGap;
				}
			}

			return num + startGap + endGap;
		}

		/// <summary>
		/// Returns the segment of a sweep page under a point, or only under its x when xOnly is
		/// set. Segments are tested in list order and the first match wins.
		/// </summary>
		internal global::tasqq mudej(int x, int y, int sweepIndex = 0, bool xOnly = false)
		{
			if (m_drawingSettings != null)
			{
				List<global::tasqq> list = ((sweepIndex == 0) ? m_drawingSettings.ListVisibleRangePage0 : m_drawingSettings.ListVisibleRangePage1);
				if (list != null)
				{
					foreach (global::tasqq item in list)
					{
						if (xOnly)
						{
							if (x >= item.DrawRectangle.X && x <= item.DrawRectangle.Right)
							{
								return item;
							}
						}
						else if (item.DrawRectangle.Contains(x, y))
						{
							return item;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the first break in muddg whose span contains the value, including its ends, or
		/// null.
		/// </summary>
		internal ScaleBreak mudek(double value)
		{
			if (muddg != null && muddg.Count > 0)
			{
				foreach (ScaleBreak scaleBreak in muddg)
				{
					if (scaleBreak.m_dBegin <= value && value <= scaleBreak.m_dEnd)
					{
						return scaleBreak;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Clears the gap-crossing flags, so the first move of a new drag records fresh anchors in
		/// PanLinear.
		/// </summary>
		internal override void StartPanning(ViewXY view, int coordX, int coordY)
		{
			base.StartPanning(view, coordX, coordY);
			m_drawingSettings.PanningOverMinGap = false;
			m_drawingSettings.PanningOverMaxGap = false;
		}

		/// <summary>
		/// Adjusts the base pan result for breaks. While the minimum or maximum edge lies in a
		/// break, the mouse moves through that gap at break length / gap pixels of value per pixel.
		/// For a 10-unit break drawn 50 px wide that is 0.2. When an edge leaves its break, the pan
		/// start is reset to the current range and position, so later motion continues from there.
		/// With no edge in a break, the range simply shifts by delta × value per pixel.
		/// </summary>
		internal override void PanLinear(ViewXY view, int delta, ref int panStart, int coord, int unused, ref double newMinimum, ref double newMaximum, double range)
		{
			base.PanLinear(view, delta, ref panStart, coord, unused, ref newMinimum, ref newMaximum, range);
			int num = delta;
			double num2 = 0.0;
			ScaleBreak scaleBreak = null;
			ScaleBreak scaleBreak2 = null;
			float gapSum = 0f;
			if (muddg != null && muddg.Count > 0)
			{
				float startGap = 0f;
				float endGap = 0f;
				gapSum = mudei(ref scaleBreak, ref scaleBreak2, ref startGap, ref endGap);
				List<ScaleBreak> breaks;
				double valueRange;
				double segmentGaps;
				CreateSegments(m_dMinimum, m_dMaximum, out breaks, out valueRange, out segmentGaps);
				breaks.DisposeAllAndClear();
				// Value per pixel is measured over 100 pixels with the gap pixels taken out of the
				// width, and the segment value span is used instead of the raw range.
				m_dValuePerPixel = (double)view.anapi(this, 100, 100, (int)(m_chart.m_iClientSizeW - gapSum), valueRange) / 100.0;
				num2 = m_dValuePerPixel * num;
				bool flag = false;
				if (scaleBreak != null)
				{
					// The first move that finds the minimum inside a break records the mouse
					// position and offset and shifts the range normally. Later moves are measured
					// from that anchor.
					if (!m_drawingSettings.PanningOverMinGap)
					{
						m_drawingSettings.PanningOverMinGap = true;
						newMinimum = m_dPanStartMin + num2;
						if (m_bMouseDragSnapToDiv)
						{
							newMinimum = ChartTools.RoundToNearestInterval(newMinimum, m_dMajorDivMagnitude);
						}

						newMaximum = newMinimum + (m_dMaximum - m_dMinimum);
						m_drawingSettings.MouseXOnMinForPanStart = coord;
						mudcz = num2;
						if (scaleBreak2 != null)
						{
							m_drawingSettings.PanningOverMaxGap = true;
							m_drawingSettings.MouseXOnMaxForPanStart = coord;
							mudda = num2;
						}

						return;
					}

					// Mouse travel since entering the gap, with the sign flipped on a reversed
					// axis so that dragging right still moves the same way through the values.
					float num3 = m_drawingSettings.MouseXOnMinForPanStart - coord;
					if (m_bReversed)
					{
						num3 = 0f - num3;
					}

					double num4 = mudcz + scaleBreak.m_dRange / scaleBreak.m_dGap * (double)num3;
					newMinimum = m_dPanStartMin + num4;
					newMinimum = mudel(newMinimum, scaleBreak, startGap);
					if (m_bMouseDragSnapToDiv)
					{
						newMinimum = ChartTools.RoundToNearestInterval(newMinimum, m_dMajorDivMagnitude);
					}

					flag = true;
					if (scaleBreak2 == null)
					{
						newMaximum = m_dPanStartMax + num2;
						// Once the new range is clear of the break on both sides, the pan restarts
						// from here at the normal rate.
						if (scaleBreak.m_dEnd < newMinimum || newMaximum < scaleBreak.m_dBegin)
						{
							m_dPanStartMin = newMinimum;
							m_dPanStartMax = newMaximum;
							mudcz = num2;
							view.m_pointPanStart.X = (panStart = coord);
							m_drawingSettings.PanningOverMinGap = false;
						}

						return;
					}
				}
				else if (m_drawingSettings.PanningOverMinGap)
				{
					newMinimum = m_dMinimum;
					newMaximum = m_dMaximum;
					m_dPanStartMin = newMinimum;
					m_dPanStartMax = newMaximum;
					mudcz = num2;
					view.m_pointPanStart.X = (panStart = coord);
					m_drawingSettings.PanningOverMinGap = false;
					if (scaleBreak2 == null)
					{
						return;
					}
				}

				if (scaleBreak2 != null)
				{
					if (!m_drawingSettings.PanningOverMaxGap)
					{
						m_drawingSettings.PanningOverMaxGap = true;
						if (!flag)
						{
							newMinimum = m_dPanStartMin + num2;
						}

						newMaximum = newMinimum + (m_dMaximum - m_dMinimum);
						if (m_bMouseDragSnapToDiv)
						{
							newMaximum = ChartTools.RoundToNearestInterval(newMaximum, m_dMajorDivMagnitude);
						}

						m_drawingSettings.MouseXOnMaxForPanStart = coord;
						mudda = num2;
						return;
					}

					float num5 = m_drawingSettings.MouseXOnMaxForPanStart - coord;
					if (m_bReversed)
					{
						num5 = 0f - num5;
					}

					double num6 = mudda + scaleBreak2.m_dRange / scaleBreak2.m_dGap * (double)num5;
					newMaximum = m_dPanStartMax + num6;
					newMaximum = mudem(newMaximum, scaleBreak2, endGap);
					if (m_bMouseDragSnapToDiv)
					{
						newMaximum = ChartTools.RoundToNearestInterval(newMaximum, m_dMajorDivMagnitude);
					}

					if (scaleBreak == null)
					{
						if (!flag)
						{
							newMinimum = m_dPanStartMin + num2;
						}

						if (m_bMouseDragSnapToDiv)
						{
							newMinimum = ChartTools.RoundToNearestInterval(newMinimum, m_dMajorDivMagnitude);
						}

						if (scaleBreak2.m_dEnd < newMaximum || newMaximum < scaleBreak2.m_dBegin)
						{
							m_dPanStartMin = newMinimum;
							m_dPanStartMax = newMaximum;
							mudda = num2;
							view.m_pointPanStart.X = (panStart = coord);
							m_drawingSettings.PanningOverMaxGap = false;
						}

						return;
					}
				}
				else if (m_drawingSettings.PanningOverMaxGap)
				{
					m_dPanStartMin = m_dMinimum;
					m_dPanStartMax = m_dMaximum;
					panStart = coord;
					view.m_pointPanStart.X = coord;
					m_drawingSettings.PanningOverMaxGap = false;
					if (scaleBreak == null)
					{
						return;
					}
				}
			}
			else
			{
				m_dValuePerPixel = (double)view.anapi(this, 100, 100, m_chart.m_iClientSizeW - 1 - m_chart.m_iMarginLeft - m_chart.m_iMarginRight, -1.0) / 100.0;
				num2 = m_dValuePerPixel * num;
			}

			if (scaleBreak == null && scaleBreak2 == null)
			{
				m_drawingSettings.PanningOverMinGap = false;
				m_drawingSettings.PanningOverMaxGap = false;
				newMinimum = m_dPanStartMin + num2;
				if (m_bMouseDragSnapToDiv)
				{
					newMinimum = ChartTools.RoundToNearestInterval(newMinimum, m_dMajorDivMagnitude);
				}

				newMaximum = newMinimum + range;
			}
		}

		/// <summary>
		/// Keeps a pan edge from leaving the break it is crossing. A value past either end is put
		/// back one step beyond that end, where the step is value per pixel × (gap - shown gap) /
		/// gap. For example, gap 50, shown 10 and 0.5 per pixel give 0.4 past the end. On a
		/// reversed axis the offsets run the other way.
		/// </summary>
		internal double mudel(double value, ScaleBreak scaleBreak, float gap)
		{
			if (m_bReversed)
			{
				if (scaleBreak.m_dEnd < value)
				{
					value = scaleBreak.m_dEnd - (double)(scaleBreak.m_dGap - gap) / scaleBreak.m_dGap * m_dValuePerPixel;
				}
				else if (value < scaleBreak.m_dBegin)
				{
					value = scaleBreak.m_dBegin + (double)(scaleBreak.m_dGap - gap) / scaleBreak.m_dGap * m_dValuePerPixel;
				}
			}
			else if (scaleBreak.m_dEnd < value)
			{
				value = scaleBreak.m_dEnd + (double)(scaleBreak.m_dGap - gap) / scaleBreak.m_dGap * m_dValuePerPixel;
			}
			else if (value < scaleBreak.m_dBegin)
			{
				value = scaleBreak.m_dBegin - (double)(scaleBreak.m_dGap - gap) / scaleBreak.m_dGap * m_dValuePerPixel;
			}

			return value;
		}

		/// <summary>
		/// Same clamping as mudel, applied to the maximum edge with the end-side gap.
		/// </summary>
		internal double mudem(double value, ScaleBreak scaleBreak, float gap)
		{
			if (m_bReversed)
			{
				if (scaleBreak.m_dEnd < value)
				{
					value = scaleBreak.m_dEnd - (double)(scaleBreak.m_dGap - gap) / scaleBreak.m_dGap * m_dValuePerPixel;
				}
				else if (value < scaleBreak.m_dBegin)
				{
					value = scaleBreak.m_dBegin + (double)(scaleBreak.m_dGap - gap) / scaleBreak.m_dGap * m_dValuePerPixel;
				}
			}
			else if (scaleBreak.m_dEnd < value)
			{
				value = scaleBreak.m_dEnd + (double)(scaleBreak.m_dGap - gap) / scaleBreak.m_dGap * m_dValuePerPixel;
			}
			else if (value < scaleBreak.m_dBegin)
			{
				value = scaleBreak.m_dBegin - (double)(scaleBreak.m_dGap - gap) / scaleBreak.m_dGap * m_dValuePerPixel;
			}

			return value;
		}

		/// <summary>
		/// Break-aware pixel-to-value conversion, split by axis direction. Unlike CoordToValue, it
		/// also maps positions inside gaps and beyond the plot by walking through breaks.
		/// </summary>
		internal double muden(int coord)
		{
			if (m_bReversed)
			{
				return mudep(coord);
			}

			return mudeo(coord);
		}

		/// <summary>
		/// Forward-axis conversion. Inside a segment the value is minimum + offset / XFactor. In a
		/// gap it is break begin + offset × break length / gap. For example, at 2 px per unit with
		/// segment 0..40 spanning x 50..130 and break 40..60 drawn 20 px wide, coordinate 140 gives
		/// 40 + 10 × 20 / 20 = 50. Off-plot positions walk the breaks before the first segment or
		/// after the last.
		/// </summary>
		internal double mudeo(int coord)
		{
			int num = m_chart.m_iMarginLeft + 1;
			int num2 = m_chart.m_iClientSizeW - m_chart.m_iMarginRight - 1;
			double num3 = m_drawingSettings.PageSettings0.XFactor;
			int num4 = -1;
			global::tasqq segment;
			if (num <= coord && coord <= num2)
			{
				segment = null;
				for (int i = 0; i < m_drawingSettings.ListVisibleRangePage0.Count; i++)
				{
					global::tasqq current = m_drawingSettings.ListVisibleRangePage0[i];
					if (coord < current.DrawRectangle.X)
					{
						// A coordinate left of this segment lies in the gap of the break before
						// it, which is why the segment's break index minus one is used.
						num4 = current.ScaleBreakIndex - 1;
						break;
					}

					if (current.DrawRectangle.X <= coord && coord <= current.DrawRectangle.Right)
					{
						return current.Minimum + (coord - (double)current.DrawRectangle.X) / num3;
					}

					if (current.DrawRectangle.Right < coord && (i == m_drawingSettings.ListVisibleRangePage0.Count - 1 || (i < m_drawingSettings.ListVisibleRangePage0.Count - 1 && coord < m_drawingSettings.ListVisibleRangePage0[i + 1].DrawRectangle.X)))
					{
						num4 = current.ScaleBreakIndex;
						segment = current;
						break;
					}
				}

				// No break was found for a coordinate between segments, so no value applies.
				if (num4 < 0)
				{
					return double.NaN;
				}

				ScaleBreak scaleBreak = muddg[num4];
				if (segment != null)
				{
					return scaleBreak.m_dBegin + (coord - (double)segment.DrawRectangle.Right) * scaleBreak.m_dRange / scaleBreak.m_dGap;
				}

				return m_drawingSettings.ListVisibleRangePage0[0].Minimum - (double)(m_drawingSettings.ListVisibleRangePage0[0].DrawRectangle.X - coord) * scaleBreak.m_dRange / scaleBreak.m_dGap;
			}

			// Left of the plot: start at the first segment's left edge and step back alternately
			// over value stretches at XFactor and break gaps at their own rate until the
			// coordinate is reached. If no earlier break exists, the segment's scale simply
			// continues.
			if (coord < num)
			{
				segment = m_drawingSettings.ListVisibleRangePage0[0];
				num4 = segment.ScaleBreakIndex - 1;
				if (num4 < 0)
				{
					for (int num5 = muddg.Count - 1; 0 <= num5; num5--)
					{
						if (muddg[num5].m_dEnd <= segment.Minimum)
						{
							num4 = num5;
							break;
						}
					}

					if (num4 < 0)
					{
						return segment.Minimum - ((double)segment.DrawRectangle.X - coord) / num3;
					}
				}

				ScaleBreak scaleBreak = muddg[num4];
				double num6 = segment.DrawRectangle.X;
				num6 -= (segment.Minimum - scaleBreak.m_dEnd) * num3;
				if (num6 <= coord)
				{
					return scaleBreak.m_dEnd + (coord - num6) / num3;
				}

				while (coord < num6 && 0 < num4)
				{
					num6 -= scaleBreak.m_dGap;
					if (num6 <= coord)
					{
						return scaleBreak.m_dBegin + (coord - num6) * scaleBreak.m_dRange / scaleBreak.m_dGap;
					}

					num4--;
					num6 -= (scaleBreak.m_dBegin - muddg[num4].m_dEnd) * num3;
					if (num6 <= coord)
					{
						return muddg[num4].m_dEnd + (coord - num6) / num3;
					}

					scaleBreak = muddg[num4];
				}

				num6 -= scaleBreak.m_dGap;
				if (num6 <= coord)
				{
					return scaleBreak.m_dBegin + (coord - num6) * scaleBreak.m_dRange / scaleBreak.m_dGap;
				}

				return scaleBreak.m_dBegin - (num6 - coord) / num3;
			}

			// Right of the plot: the mirror walk forward from the last segment through later
			// breaks. With no later break, the last segment's scale continues.
			segment = m_drawingSettings.ListVisibleRangePage0[m_drawingSettings.ListVisibleRangePage0.Count - 1];
			num4 = segment.ScaleBreakIndex;
			if (num4 < 0)
			{
				for (int j = 0; j < muddg.Count; j++)
				{
					if (segment.Maximum <= muddg[j].m_dBegin)
					{
						num4 = j;
						break;
					}
				}
			}

			if (num4 < 0)
			{
				return segment.Maximum + (coord - (double)segment.DrawRectangle.Right) / num3;
			}

			ScaleBreak nextBreak = muddg[num4];
			double num7 = segment.DrawRectangle.Right;
			num7 += (nextBreak.m_dBegin - segment.Maximum) * num3;
			if (coord < num7)
			{
				return segment.Maximum + (coord - (double)segment.DrawRectangle.Right) / num3;
			}

			while (num7 < coord && num4 < muddg.Count - 1)
			{
				if (coord <= num7 + nextBreak.m_dGap)
				{
					return nextBreak.m_dBegin + (coord - num7) * nextBreak.m_dRange / nextBreak.m_dGap;
				}

				num7 += nextBreak.m_dGap;
				num4++;
				num7 += (muddg[num4].m_dBegin - nextBreak.m_dEnd) * num3;
				if (coord < num7)
				{
					return muddg[num4].m_dBegin - (num7 - coord) / num3;
				}

				nextBreak = muddg[num4];
			}

			if (coord < num7 + nextBreak.m_dGap)
			{
				return nextBreak.m_dBegin + (coord - num7) * nextBreak.m_dRange / nextBreak.m_dGap;
			}

			num7 += nextBreak.m_dGap;
			return nextBreak.m_dEnd + (coord - num7) / num3;
		}

		/// <summary>
		/// Reversed-axis counterpart of mudeo. Values grow leftwards, so offsets are measured from
		/// each segment's right edge, and the walks beyond the plot run through breaks in the
		/// opposite order.
		/// </summary>
		internal double mudep(int coord)
		{
			int num = m_chart.m_iMarginLeft + 1;
			int num2 = m_chart.m_iClientSizeW - m_chart.m_iMarginRight - 1;
			double num3 = m_drawingSettings.PageSettings0.XFactor;
			int num4 = -1;
			global::tasqq segment;
			if (num <= coord && coord <= num2)
			{
				for (int i = 0; i < m_drawingSettings.ListVisibleRangePage0.Count; i++)
				{
					global::tasqq current = m_drawingSettings.ListVisibleRangePage0[i];
					if (current.DrawRectangle.X <= coord && coord <= current.DrawRectangle.Right)
					{
						return current.Minimum + ((double)current.DrawRectangle.Right - coord) / num3;
					}

					if (current.DrawRectangle.Right < coord)
					{
						num4 = current.ScaleBreakIndex - 1;
						if (num4 < 0)
						{
							for (int num5 = muddg.Count - 1; 0 <= num5; num5--)
							{
								if (muddg[num5].m_dEnd <= current.Minimum)
								{
									num4 = num5;
									break;
								}
							}
						}

						ScaleBreak scaleBreak = muddg[num4];
						return scaleBreak.m_dEnd - ((double)coord - current.DrawRectangle.Right) * scaleBreak.m_dRange / scaleBreak.m_dGap;
					}
				}

				segment = m_drawingSettings.ListVisibleRangePage0[m_drawingSettings.ListVisibleRangePage0.Count - 1];
				num4 = segment.ScaleBreakIndex;
				if (num4 < 0)
				{
					return segment.Maximum + (coord - (double)segment.DrawRectangle.X) / num3;
				}

				ScaleBreak lastBreak = muddg[num4];
				return lastBreak.m_dBegin + ((double)segment.DrawRectangle.Left - coord) * lastBreak.m_dRange / lastBreak.m_dGap;
			}

			if (coord < num)
			{
				segment = m_drawingSettings.ListVisibleRangePage0[m_drawingSettings.ListVisibleRangePage0.Count - 1];
				num4 = segment.ScaleBreakIndex;
				double num6 = segment.DrawRectangle.X;
				if (num4 < 0)
				{
					for (int j = 0; j < muddg.Count; j++)
					{
						if (segment.Maximum <= muddg[j].m_dBegin)
						{
							num4 = j;
							break;
						}
					}
				}

				if (num4 < 0)
				{
					return segment.Maximum + ((double)segment.DrawRectangle.X - coord) / num3;
				}

				ScaleBreak scaleBreak2 = muddg[num4];
				num6 -= (scaleBreak2.m_dBegin - segment.Maximum) * num3;
				if (num6 <= coord)
				{
					return segment.Maximum + ((double)segment.DrawRectangle.X - coord) / num3;
				}

				while (coord < num6 && num4 < muddg.Count - 1)
				{
					num6 -= scaleBreak2.m_dGap;
					if (num6 <= coord)
					{
						return scaleBreak2.m_dEnd - (coord - num6) * scaleBreak2.m_dRange / scaleBreak2.m_dGap;
					}

					num4++;
					num6 -= (muddg[num4].m_dBegin - scaleBreak2.m_dEnd) * num3;
					scaleBreak2 = muddg[num4];
					if (num6 <= coord)
					{
						return scaleBreak2.m_dBegin - (coord - num6) / num3;
					}
				}

				num6 -= scaleBreak2.m_dGap;
				if (num6 <= coord)
				{
					return scaleBreak2.m_dEnd - (coord - num6) * scaleBreak2.m_dRange / scaleBreak2.m_dGap;
				}

				return scaleBreak2.m_dEnd + (num6 - coord) / num3;
			}

			segment = m_drawingSettings.ListVisibleRangePage0[0];
			num4 = -1;
			if (0 <= segment.ScaleBreakIndex)
			{
				num4 = segment.ScaleBreakIndex - 1;
			}

			if (num4 < 0)
			{
				for (int k = muddg.Count - 1; 0 <= k; k--)
				{
					if (muddg[k].m_dEnd <= segment.Minimum)
					{
						num4 = k;
						break;
					}
				}
			}

			if (num4 < 0)
			{
				return segment.Minimum - (coord - (double)segment.DrawRectangle.Right) / num3;
			}

			ScaleBreak prevBreak = muddg[num4];
			double num8 = segment.DrawRectangle.Right;
			num8 += (segment.Minimum - prevBreak.m_dEnd) * num3;
			if (coord < num8)
			{
				return segment.Minimum - (coord - (double)segment.DrawRectangle.Right) / num3;
			}

			while (num8 < coord && 0 < num4)
			{
				num8 += prevBreak.m_dGap;
				if (coord <= num8)
				{
					return prevBreak.m_dBegin + (num8 - coord) * prevBreak.m_dRange / prevBreak.m_dGap;
				}

				num4--;
				num8 += (prevBreak.m_dBegin - muddg[num4].m_dEnd) * num3;
				prevBreak = muddg[num4];
				if (coord < num8)
				{
					return prevBreak.m_dEnd + (num8 - coord) / num3;
				}
			}

			num8 += prevBreak.m_dGap;
			if (coord < num8)
			{
				return prevBreak.m_dBegin + (num8 - coord) * prevBreak.m_dRange / prevBreak.m_dGap;
			}

			return prevBreak.m_dBegin - (coord - num8) / num3;
		}

		/// <summary>
		/// Reports whether a value may be drawn on the active range. When breaks overlap the page,
		/// a value inside any other page 0 segment is rejected. With mustBeInMainSegment, the value
		/// must also lie within the active range's bounds.
		/// </summary>
		internal static bool mudeq(AxisX axis, int sweepIndex, double value, bool mustBeInMainSegment = false)
		{
			if (axis.mudds(sweepIndex))
			{
				foreach (global::tasqq segment in axis.m_drawingSettings.ListVisibleRangePage0)
				{
					if (segment != axis.m_activeAxisRange && segment.Minimum <= value && value <= segment.Maximum)
					{
						return false;
					}
				}
			}

			if (mustBeInMainSegment)
			{
				if (axis.m_activeAxisRange.Minimum <= value)
				{
					return value <= axis.m_activeAxisRange.Maximum;
				}

				return false;
			}

			return true;
		}

		/// <summary>
		/// Refills mudde with the label widths for the given tick values. Custom ticks are matched
		/// by exact value equality and measured by their own text, and values without a matching
		/// custom tick add no width. Hidden labels or empty input leave mudde empty.
		/// </summary>
		internal void muder(double[] values, AxisPageSettings labelInfo)
		{
			mudde.Clear();
			if (!m_bLabelsVisible || values == null || values.Length == 0)
			{
				return;
			}

			if (m_bCustomTicksEnabled && 0 < m_listSortedCustomAxisTicks.Count)
			{
				for (int i = 0; i < values.Length; i++)
				{
					for (int j = 0; j < m_listSortedCustomTicks.Count; j++)
					{
						if (m_listSortedCustomTicks[j].AxisValue == values[i])
						{
							mudde.Add(m_chart.amxcp(m_listSortedCustomTicks[j].m_strText, m_labelsFont).Width);
							break;
						}
					}
				}
			}
			else
			{
				for (int k = 0; k < values.Length; k++)
				{
					string text = FormatAxisValue(values[k], labelInfo.TimeFormat, labelInfo.TickTextFormat, out var _);
					mudde.Add(m_chart.amxcp(text, m_labelsFont).Width);
				}
			}
		}

		internal void mudes(string text)
		{
		}

		/// <summary>
		/// Calls Construct, but unlike the public constructors it does not run
		/// InitializeLabelFormats.
		/// </summary>
		internal AxisX(ViewXY owner, bool flag)
			: base(owner, flag)
		{
			Construct();
		}

		/// <summary>
		/// Each callback below reads the sender as an AxisX, copies the new value into its field
		/// only when it differs, and then invalidates the chart so that the next layout picks it
		/// up.
		/// </summary>
		internal static void OnGridSegmentIndexChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AxisX axisX = sender as AxisX;
			int num = (int)e.NewValue;
			if (axisX.m_iGridSegmentIndex != num)
			{
				axisX.SetGridSegmentIndex(num);
				axisX.InvalidateChart(0u, null);
			}
		}

		internal static void OnTriggeringChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AxisX axisX = sender as AxisX;
			Triggering triggering = (Triggering)e.NewValue;
			if (axisX.m_triggering != triggering)
			{
				axisX.SetTriggering(triggering);
				axisX.InvalidateChart(0u, null);
			}
		}

		/// <summary>
		/// Any scroll mode other than None is rejected on a log scale or when enabled breaks exist.
		/// The checks come before the field is written, so the field keeps the previous mode when
		/// they throw. ScrollPosition is re-applied so that the new mode positions the range at
		/// once.
		/// </summary>
		internal static void OnScrollModeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AxisX axisX = sender as AxisX;
			XAxisScrollMode xAxisScrollMode = (XAxisScrollMode)e.NewValue;
			if (axisX.m_enumScrollMode == xAxisScrollMode)
			{
				return;
			}

			uint num = 128u;
			num |= 0x20000u;
			if (axisX.m_enumScrollMode == XAxisScrollMode.Sweeping)
			{
				num |= 4u;
			}

			if (xAxisScrollMode != XAxisScrollMode.None && axisX.m_scaleType == ScaleType.Logarithmic)
			{
				throw new Exception("ScrollMode can be used only when ScaleType is Linear");
			}

			if (axisX.muddt() && xAxisScrollMode != XAxisScrollMode.None)
			{
				throw new Exception("In current release ScrollMode can not be used with breaks");
			}

			axisX.m_enumScrollMode = xAxisScrollMode;
			axisX.SetCurrentValue(ScrollPositionProperty, axisX.m_dScrollPos);
			axisX.InvalidateChart(num, null);
		}

		/// <summary>
		/// Sweeping mode always keeps mouse scaling off. Enabling it there throws after the field
		/// has been forced to false.
		/// </summary>
		internal static void OnAllowScalingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AxisX axisX = sender as AxisX;
			bool mouseScaling = (bool)e.NewValue;
			if (axisX.m_bAllowMouseScaling == mouseScaling)
			{
				return;
			}

			if (axisX.m_enumScrollMode == XAxisScrollMode.Sweeping)
			{
				axisX.m_bAllowMouseScaling = false;
				if (mouseScaling)
				{
					throw new Exception("AllowScaling can not be activated when ScrollMode is Sweeping");
				}
			}
			else
			{
				axisX.m_bAllowMouseScaling = mouseScaling;
			}

			axisX.InvalidateChart(0u, null);
		}

		/// <summary>
		/// Moves the range to follow the scroll position according to the mode. None only clears
		/// mudct. The event flag returned by RaiseRangeChangedEvent is added to the invalidation
		/// flags.
		/// </summary>
		internal static void OnScrollPositionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AxisX axisX = sender as AxisX;
			double num = (double)e.NewValue;
			if (axisX.m_dScrollPos == num)
			{
				return;
			}

			axisX.m_dScrollPos = num;
			switch (axisX.m_enumScrollMode)
			{
				case XAxisScrollMode.None:
					axisX.mudct = false;
					return;
				// Scrolling keeps the position at least the scrolling gap inside the range. With
				// range 0..100 and a 10% gap, position 95 passes 90, so the range becomes 5..105.
				// Moving left of min + gap shifts the range back without dropping data.
				case XAxisScrollMode.Scrolling:
					{
						uint num2 = 131072u;
						double num3 = axisX.m_dMaximum - axisX.m_dMinimum;
						double num4 = axisX.m_dScrollingGapPercents * num3 / 100.0;
						if (axisX.m_dScrollPos > axisX.m_dMaximum - num4)
						{
							axisX.m_dMaximum = axisX.m_dScrollPos + num4;
							axisX.m_dMinimum = axisX.m_dMaximum - num3;
							axisX.UpdateMinAndMaxProperties();
							axisX.muddx();
							bool aggregatedEventData12 = false;
							axisX.RaiseRangeChangedEvent(ref aggregatedEventData12);
							if (aggregatedEventData12)
							{
								num2 |= 0x8000u;
							}

							axisX.mudct = true;
							axisX.InvalidateChart(num2, null);
						}
						else if (axisX.m_dScrollPos < axisX.m_dMinimum + num4)
						{
							axisX.m_dMinimum = axisX.m_dScrollPos - num4;
							axisX.m_dMaximum = axisX.m_dMinimum + num3;
							axisX.UpdateMinAndMaxProperties();
							bool aggregatedEventData13 = false;
							axisX.RaiseRangeChangedEvent(ref aggregatedEventData13);
							if (aggregatedEventData13)
							{
								num2 |= 0x8000u;
							}

							axisX.mudct = true;
							axisX.InvalidateChart(num2, null);
						}

						return;
					}
				// Stepping advances by the stepping interval, or jumps straight to the position
				// when it is more than one interval past the maximum. With range 0..100 and
				// interval 10, position 105 gives 10..110 and position 130 gives 30..130. Going
				// below the minimum steps back one interval.
				case XAxisScrollMode.Stepping:
					{
						axisX.mudct = false;
						uint num5 = 131072u;
						double num6 = axisX.m_dMaximum - axisX.m_dMinimum;
						if (axisX.m_dScrollPos > axisX.m_dMaximum)
						{
							if (axisX.m_dScrollPos > axisX.m_dMaximum + axisX.m_dSteppingInterval)
							{
								axisX.m_dMaximum = axisX.m_dScrollPos;
							}
							else
							{
								axisX.m_dMaximum += axisX.m_dSteppingInterval;
							}

							axisX.m_dMinimum = axisX.m_dMaximum - num6;
							axisX.UpdateMinAndMaxProperties();
							axisX.muddx();
							bool aggregatedEventData10 = false;
							axisX.RaiseRangeChangedEvent(ref aggregatedEventData10);
							if (aggregatedEventData10)
							{
								num5 |= 0x8000u;
							}

							num5 |= 0x80u;
							axisX.InvalidateChart(num5, null);
						}
						else if (axisX.m_dScrollPos < axisX.m_dMinimum)
						{
							axisX.m_dMinimum -= axisX.m_dSteppingInterval;
							axisX.m_dMaximum = axisX.m_dMinimum + num6;
							axisX.UpdateMinAndMaxProperties();
							bool aggregatedEventData11 = false;
							axisX.RaiseRangeChangedEvent(ref aggregatedEventData11);
							if (aggregatedEventData11)
							{
								num5 |= 0x8000u;
							}

							num5 |= 0x80u;
							axisX.InvalidateChart(num5, null);
						}

						return;
					}
				// Sweeping advances by whole ranges once the position passes min + 2 × range. For
				// range 0..100, position 250 gives (250 - 100) / 100 = 1 step, so the range
				// becomes 100..200.
				case XAxisScrollMode.Sweeping:
					{
						axisX.mudct = false;
						uint num7 = 131072u;
						double num8 = axisX.m_dMaximum - axisX.m_dMinimum;
						if (axisX.m_dScrollPos > axisX.m_dMinimum + num8 * 2.0)
						{
							int num9 = (int)((axisX.m_dScrollPos - axisX.m_dMaximum) / num8);
							axisX.m_dMaximum += num8 * num9;
							axisX.m_dMinimum += num8 * num9;
							axisX.UpdateMinAndMaxProperties();
							axisX.muddx();
							bool aggregatedEventData9 = false;
							axisX.RaiseRangeChangedEvent(ref aggregatedEventData9);
							if (aggregatedEventData9)
							{
								num7 |= 0x8000u;
							}

							num7 |= 0x80u;
							axisX.InvalidateChart(num7, null);
						}

						return;
					}
				// Triggering first lets the triggering object seek a trigger, and on success only
				// old data is dropped. Otherwise the position becomes the new maximum and the span
				// is kept.
				case XAxisScrollMode.Triggering:
					{
						axisX.mudct = false;
						uint num10 = 131072u;
						if (axisX.m_triggering.SeekToTrigger(out var _))
						{
							axisX.muddx();
							return;
						}

						double num11 = axisX.m_dMaximum - axisX.m_dMinimum;
						axisX.m_dMaximum = axisX.m_dScrollPos;
						axisX.m_dMinimum = axisX.m_dMaximum - num11;
						axisX.UpdateMinAndMaxProperties();
						axisX.muddx();
						num10 |= 0x80u;
						bool aggregatedEventData = false;
						axisX.RaiseRangeChangedEvent(ref aggregatedEventData);
						if (aggregatedEventData)
						{
							num10 |= 0x8000u;
						}

						axisX.InvalidateChart(num10, null);
						break;
					}
			}
		}

		/// <summary>
		/// Widening the scrolling gap while the position already lies inside the new gap shifts the
		/// range so that the position sits exactly that far from the maximum. For example, range
		/// 0..100, position 85 and a 20% gap give 5..105. That branch returns without
		/// InvalidateChart, and every other change invalidates.
		/// </summary>
		internal static void OnScrollingGapChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AxisX axisX = sender as AxisX;
			double num = (double)e.NewValue;
			double oldGap = axisX.m_dScrollingGapPercents;
			if (num == oldGap)
			{
				return;
			}

			axisX.m_dScrollingGapPercents = num;
			if (axisX.m_dScrollingGapPercents > oldGap)
			{
				double num2 = axisX.m_dMaximum - axisX.m_dMinimum;
				if (axisX.m_dScrollPos > axisX.m_dMinimum + num2 * (100.0 - axisX.m_dScrollingGapPercents) / 100.0)
				{
					axisX.m_dMaximum = axisX.m_dScrollPos + num2 * axisX.m_dScrollingGapPercents / 100.0;
					axisX.m_dMinimum = axisX.m_dMaximum - num2;
					axisX.UpdateMinAndMaxProperties();
					return;
				}
			}

			axisX.InvalidateChart(131200u, null);
		}

		internal static void OnSteppingIntervalChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AxisX axisX = sender as AxisX;
			double num = (double)e.NewValue;
			if (axisX.m_dSteppingInterval != num)
			{
				axisX.m_dSteppingInterval = num;
				axisX.InvalidateChart(131200u, null);
			}
		}

		/// <summary>
		/// Only the field is updated. The change takes effect at the next layout, when mudec reads
		/// it.
		/// </summary>
		internal static void OnSweepingGapChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			((AxisX)sender).m_dSweepingGapPercents = (double)e.NewValue;
		}

		/// <summary>
		/// Position and vertical alignment move the axis, so the cached draw data is freed before
		/// invalidating.
		/// </summary>
		internal static void OnPositionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AxisX axisX = sender as AxisX;
			double num = (double)e.NewValue;
			if (axisX.m_dPositionInPercents != num)
			{
				axisX.m_dPositionInPercents = num;
				axisX.FreeDrawData();
				axisX.InvalidateChart(0u, null);
			}
		}

		internal static void OnVerticalAlignChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AxisX axisX = sender as AxisX;
			AlignmentVertical alignmentVertical = (AlignmentVertical)e.NewValue;
			if (axisX.m_enumAlignment != alignmentVertical)
			{
				axisX.m_enumAlignment = alignmentVertical;
				axisX.FreeDrawData();
				axisX.InvalidateChart(0u, null);
			}
		}

		internal static void OnLabelsPositionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AxisX axisX = sender as AxisX;
			Alignment labelsPosition = (Alignment)e.NewValue;
			if (axisX.m_enumLabelsPos != labelsPosition)
			{
				axisX.m_enumLabelsPos = labelsPosition;
				axisX.InvalidateChart(2u, null);
			}
		}

		/// <summary>
		/// Assigning the same non-null title only re-establishes ownership and skips invalidation.
		/// </summary>
		internal static void OnTitleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AxisX axisX = sender as AxisX;
			AxisXTitle axisXTitle = (AxisXTitle)e.NewValue;
			if (axisX.m_title == axisXTitle && axisXTitle != null)
			{
				axisX.m_title.SetSubNodeOwners(axisX.m_title);
				return;
			}

			axisX.SetTitle(axisXTitle);
			axisX.InvalidateChart(0u, null);
		}

		internal static void OnUnitsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AxisX axisX = sender as AxisX;
			AxisXTitle axisXTitle = (AxisXTitle)e.NewValue;
			if (axisX.m_units == axisXTitle && axisXTitle != null)
			{
				axisX.m_units.SetSubNodeOwners(axisX.m_units);
				return;
			}

			axisX.SetUnits(axisXTitle);
			axisX.InvalidateChart(0u, null);
		}

		/// <summary>
		/// A non-empty break collection is rejected while any scroll mode is active or the scale is
		/// not linear, and the check runs before anything is stored. The old collection is detached
		/// and unhooked, and the new one is hooked and given ownership of each break.
		/// </summary>
		internal static void OnScaleBreaksChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AxisX axisX = sender as AxisX;
			ScaleBreaksCollection scaleBreaksCollection = e.NewValue as ScaleBreaksCollection;
			ScaleBreaksCollection scaleBreaksCollection2 = e.OldValue as ScaleBreaksCollection;
			if (scaleBreaksCollection != null && 0 < scaleBreaksCollection.Count)
			{
				if (axisX.m_enumScrollMode != XAxisScrollMode.None)
				{
					throw new Exception("ScrollMode can not be used with ScaleBreaks");
				}
				if (axisX.m_scaleType != ScaleType.Linear)
				{
					throw new Exception("Current release can not show ScaleBreaks in logarithmical axis");
				}
			}

			if (scaleBreaksCollection2 == scaleBreaksCollection)
			{
				return;
			}

			axisX.m_listScaleBreaksFromUser = scaleBreaksCollection;
			if (scaleBreaksCollection2 != null)
			{
				scaleBreaksCollection2.Owner.Target = null;
				scaleBreaksCollection2.UnHookCollectionChangedHandler();
			}

			if (scaleBreaksCollection != null)
			{
				scaleBreaksCollection.Owner.Target = axisX;
				scaleBreaksCollection.HookCollectionChangedHandler();
				foreach (ScaleBreak item in scaleBreaksCollection)
				{
					item.SetSubNodeOwners(axisX);
				}
			}

			axisX.InvalidateChart(0u, null);
		}

		internal static void OnExplicitAutoPlacementSideChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			AxisX axisX = sender as AxisX;
			XAxisExplicitAutoPlacementSide xAxisExplicitAutoPlacementSide = (XAxisExplicitAutoPlacementSide)e.NewValue;
			if (axisX.m_eExplicitAutoPlacementSide != xAxisExplicitAutoPlacementSide)
			{
				axisX.m_eExplicitAutoPlacementSide = xAxisExplicitAutoPlacementSide;
				axisX.InvalidateChart(1024u, null);
			}
		}

		/// <summary>
		/// ScrollingGap accepts only a double from 0 to 90, and SweepingGap only 0 to 50. The
		/// coerce callbacks clamp to the same limits.
		/// </summary>
		private static bool IsValidScrollingGap(object value)
		{
			if (value is double)
			{
				double num = (double)value;
				if (0.0 <= num)
				{
					return num <= 90.0;
				}

				return false;
			}

			return false;
		}

		private static bool IsValidSweepingGap(object value)
		{
			if (value is double)
			{
				double num = (double)value;
				if (0.0 <= num)
				{
					return num <= 50.0;
				}

				return false;
			}

			return false;
		}

		internal static object CoerceScrollingGap(DependencyObject sender, object value)
		{
			double num = (double)value;
			if (num < 0.0)
			{
				num = 0.0;
			}
			else if (num > 90.0)
			{
				num = 90.0;
			}

			return num;
		}

		internal static object CoerceSweepingGap(DependencyObject sender, object value)
		{
			double num = (double)value;
			if (num < 0.0)
			{
				num = 0.0;
			}
			else if (num > 50.0)
			{
				num = 50.0;
			}

			return num;
		}

		/// <summary>
		/// Sets X axis defaults: axis color, the Number value type, a horizontal resize cursor, and
		/// no kept division count. It then creates empty break lists and the triggering, title and
		/// units children. The values are pushed to their dependency properties last, so the
		/// getters match the fields.
		/// </summary>
		protected override void Construct()
		{
			base.Construct();
			ChartTools.SetColorAndUpdateColorRD(ref m_axisColorUI, DefaultColors.XAxis, ref m_axisColor);
			m_valueType = AxisValueType.Number;
			m_cursorNibScaleDrag = MouseCursors.SizeWE;
			m_bKeepDivCount = false;
			if (m_enumScrollMode == XAxisScrollMode.Sweeping)
			{
				m_bAllowMouseScaling = false;
			}

			muddg = new ScaleBreakList();
			m_listScaleBreaksFromUser = new ScaleBreaksCollection();
			CreateTriggering();
			CreateTitle();
			CreateUnits();
			SetCurrentValue(AxisBase.AxisColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_axisColor));
			SetCurrentValue(AxisX.ValueTypeProperty, m_valueType);
			SetCurrentValue(AxisX.KeepDivCountOnRangeChangeProperty, m_bKeepDivCount);
			SetCurrentValue(AxisX.AllowScalingProperty, m_bAllowMouseScaling);
			SetCurrentValue(AxisX.ScaleBreaksProperty, m_listScaleBreaksFromUser);
		}

		/// <summary>
		/// Gets or sets triggering options. Used when ScrollMode is 'Triggered'. This is a dependency property.
		/// </summary>
		[Description("Gets or sets triggering options. Used when ScrollMode is 'Triggered'. This is a dependency property.")]
		public Triggering Triggering
		{
			get
			{
				return (Triggering)GetValue(TriggeringProperty);
			}
			set
			{
				SetValue(TriggeringProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets the index of a segment to clip the grid dependency property. This is a dependency property.
		/// </summary>
		[Description("Gets or sets the index of a segment to clip the grid dependency property. This is a dependency property.")]
		public int GridSegmentIndex
		{
			get
			{
				return (int)GetValue(GridSegmentIndexProperty);
			}
			set
			{
				SetValue(GridSegmentIndexProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets Scroll mode. This is a dependency property.
		/// </summary>
		[Description("Gets or sets Scroll mode. This is a dependency property.")]
		public XAxisScrollMode ScrollMode
		{
			get
			{
				return (XAxisScrollMode)GetValue(ScrollModeProperty);
			}
			set
			{
				SetValue(ScrollModeProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets if axis min and max values can be adjusted by user. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if axis min and max values can be adjusted by user. This is a dependency property.")]
		public bool AllowScaling
		{
			get
			{
				return (bool)GetValue(AllowScalingProperty);
			}
			set
			{
				SetValue(AllowScalingProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets current real-time scrolling position, in X axis values. This is a dependency property.
		/// </summary>
		[Description("Gets or sets current real-time scrolling position, in X axis values. This is a dependency property.")]
		public double ScrollPosition
		{
			get
			{
				return (double)GetValue(ScrollPositionProperty);
			}
			set
			{
				SetValue(ScrollPositionProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets scrolling gap, percents of graph width. This is a dependency property.
		/// </summary>
		[Description("Gets or sets scrolling gap, percents of graph width. This is a dependency property.")]
		public double ScrollingGap
		{
			get
			{
				return (double)GetValue(ScrollingGapProperty);
			}
			set
			{
				SetValue(ScrollingGapProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets stepping interval. This is a dependency property.
		/// </summary>
		[Description("Gets or sets stepping interval. This is a dependency property.")]
		public double SteppingInterval
		{
			get
			{
				return (double)GetValue(SteppingIntervalProperty);
			}
			set
			{
				SetValue(SteppingIntervalProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets sweeping gap, percents of graph width. This is a dependency property.
		/// </summary>
		[Description("Gets or sets sweeping gap, percents of graph width. This is a dependency property.")]
		public double SweepingGap
		{
			get
			{
				return (double)GetValue(SweepingGapProperty);
			}
			set
			{
				SetValue(SweepingGapProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets axis placement as percents of the graph height. This is a dependency property.
		/// </summary>
		[Description("Gets or sets axis placement as percents of the graph height. This is a dependency property.")]
		public double Position
		{
			get
			{
				return (double)GetValue(PositionProperty);
			}
			set
			{
				SetValue(PositionProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets axis alignment from its calculated position. This is a dependency property.
		/// </summary>
		[Description("Gets or sets axis alignment from its calculated position. This is a dependency property.")]
		public AlignmentVertical VerticalAlign
		{
			get
			{
				return (AlignmentVertical)GetValue(VerticalAlignProperty);
			}
			set
			{
				SetValue(VerticalAlignProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets labels position. This is a dependency property.
		/// </summary>
		[Description("Gets or sets labels position. This is a dependency property.")]
		public Alignment LabelsPosition
		{
			get
			{
				return (Alignment)GetValue(LabelsPositionProperty);
			}
			set
			{
				SetValue(LabelsPositionProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets axis title. This is a dependency property.
		/// </summary>
		[Description("Gets or sets axis title. This is a dependency property.")]
		public AxisXTitle Title
		{
			get
			{
				return (AxisXTitle)GetValue(TitleProperty);
			}
			set
			{
				SetValue(TitleProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets axis units. This is a dependency property.
		/// </summary>
		[Description("Gets or sets axis units. This is a dependency property.")]
		public AxisXTitle Units
		{
			get
			{
				return (AxisXTitle)GetValue(UnitsProperty);
			}
			set
			{
				SetValue(UnitsProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets ScaleBreaks. This is a dependency property.
		/// </summary>
		[Description("Gets or sets ScaleBreaks. This is a dependency property.")]
		public ScaleBreaksCollection ScaleBreaks
		{
			get
			{
				return (ScaleBreaksCollection)GetValue(ScaleBreaksProperty);
			}
			set
			{
				SetValue(ScaleBreaksProperty, value);
			}
		}

		/// <summary>
		/// Axis automatic location, when XAxisAutoPlacement is Explicit. This is a dependency property.
		/// </summary>
		[Description("Axis automatic location, when XAxisAutoPlacement is Explicit. This is a dependency property.")]
		public XAxisExplicitAutoPlacementSide ExplicitAutoPlacementSide
		{
			get
			{
				return (XAxisExplicitAutoPlacementSide)GetValue(XAxisExplicitAutoPlacementSideProperty);
			}
			set
			{
				SetValue(XAxisExplicitAutoPlacementSideProperty, value);
			}
		}

		/// <summary>
		/// Freezable cloning creates instances through the parameterless constructor, which builds
		/// the same default children.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new AxisX();
		}

		/// <summary>
		/// Property defaults match the field initializers, so an axis where nothing has been set
		/// reads the same through the fields and the properties.
		/// </summary>
		public static readonly DependencyProperty TriggeringProperty = DependencyProperty.Register("Triggering", typeof(Triggering), typeof(AxisX), new PropertyMetadata(null, OnTriggeringChanged));

		public static readonly DependencyProperty ScrollModeProperty = DependencyProperty.Register("ScrollMode", typeof(XAxisScrollMode), typeof(AxisX), new PropertyMetadata(XAxisScrollMode.None, OnScrollModeChanged));

		public static readonly DependencyProperty AllowScalingProperty = DependencyProperty.Register("AllowScaling", typeof(bool), typeof(AxisX), new PropertyMetadata(true, OnAllowScalingChanged));

		public static readonly DependencyProperty ScrollPositionProperty = DependencyProperty.Register("ScrollPosition", typeof(double), typeof(AxisX), new PropertyMetadata(0.0, OnScrollPositionChanged));

		public static readonly DependencyProperty ScrollingGapProperty = ChartNode.RegisterDependencyProperty<double, AxisX>("ScrollingGapPercents", 0.0, OnScrollingGapChanged, CoerceScrollingGap, IsValidScrollingGap);

		public static readonly DependencyProperty SteppingIntervalProperty = DependencyProperty.Register("SteppingInterval", typeof(double), typeof(AxisX), new PropertyMetadata(1.0, OnSteppingIntervalChanged));

		public static readonly DependencyProperty SweepingGapProperty = ChartNode.RegisterDependencyProperty<double, AxisX>("SweepingGapPercents", 5.0, OnSweepingGapChanged, CoerceSweepingGap, IsValidSweepingGap);

		public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position", typeof(double), typeof(AxisX), new PropertyMetadata(100.0, OnPositionChanged));

		public static readonly DependencyProperty VerticalAlignProperty = DependencyProperty.Register("VerticalAlign", typeof(AlignmentVertical), typeof(AxisX), new PropertyMetadata(AlignmentVertical.Bottom, OnVerticalAlignChanged));

		public static readonly DependencyProperty LabelsPositionProperty = DependencyProperty.Register("LabelsPosition", typeof(Alignment), typeof(AxisX), new PropertyMetadata(Alignment.Far, OnLabelsPositionChanged));

		public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(AxisXTitle), typeof(AxisX), new PropertyMetadata(null, OnTitleChanged));

		public static readonly DependencyProperty UnitsProperty = DependencyProperty.Register("Units", typeof(AxisXTitle), typeof(AxisX), new PropertyMetadata(null, OnUnitsChanged));

		public static readonly DependencyProperty GridSegmentIndexProperty = DependencyProperty.Register("GridSegmentIndex", typeof(int), typeof(AxisX), new PropertyMetadata(-1, OnGridSegmentIndexChanged));

		public static readonly DependencyProperty ScaleBreaksProperty = DependencyProperty.Register("ScaleBreaks", typeof(ScaleBreaksCollection), typeof(AxisX), new PropertyMetadata(null, OnScaleBreaksChanged));

		public static readonly DependencyProperty XAxisExplicitAutoPlacementSideProperty = DependencyProperty.Register("ExplicitAutoPlacementSide", typeof(XAxisExplicitAutoPlacementSide), typeof(AxisX), new PropertyMetadata(XAxisExplicitAutoPlacementSide.Bottom, OnExplicitAutoPlacementSideChanged));

		/// <summary>
		/// Returns a label's extent along the axis and raises m_fValueLabelMaxSize to its extent
		/// across the axis. At 0 and ±180 degrees those are width and height. At 90, 270 and -90
		/// they swap. Other angles use the rotated bounding size.
		/// </summary>
		private float MeasureLabel(string text, LightningChart.TextMeasureHandler measureText, global::ElvaRo.RenderingDefinitions.SharedFont font)
		{
			if (m_dLabelsAngle == 0.0 || m_dLabelsAngle == 180.0 || m_dLabelsAngle == -180.0)
			{
				RectangleRD empty = RectangleRD.Empty;
				if (measureText != null)
				{
					empty = measureText(text, font);
				}

				if (m_fValueLabelMaxSize < empty.Height)
				{
					m_fValueLabelMaxSize = empty.Height;
				}

				return empty.Width;
			}

			if (m_dLabelsAngle == 90.0 || m_dLabelsAngle == 270.0 || m_dLabelsAngle == -90.0)
			{
				RectangleRD empty2 = RectangleRD.Empty;
				if (measureText != null)
				{
					empty2 = measureText(text, font);
				}

				if (m_fValueLabelMaxSize < empty2.Width)
				{
					m_fValueLabelMaxSize = empty2.Width;
				}

				return empty2.Height;
			}

			SizeFloat sizeFloat = AxisBase.CalculateSizeOfString(text, font, m_dLabelsAngle, measureText);
			m_fValueLabelMaxSize = Math.Max(m_fValueLabelMaxSize, sizeFloat.Height);
			return sizeFloat.Width;
		}

		/// <summary>
		/// Builds one color per vertex for the grid lines: each line (two points) gets its color
		/// repeated 2 × segment count. The segment count is the number of pattern repeats needed to
		/// span the plot height. For example, a Dash pattern at scale 2 is 10 px long, so 300 px
		/// takes 30 repeats and 60 entries per line. Lines beyond the end of lineColors keep the
		/// value 0.
		/// </summary>
		internal int[] calculateGridColors(PointFloat[] points, int[] lineColors, bool[] visible, ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY view, int height, int width, GridOptions gridOptions)
		{
			int[] result = null;
			if (points == null || width <= 0 || height <= 0)
			{
				return null;
			}
			int pointCount = points.Length;
			int index = 0;
			float top = 0f;
			float bottom = 0f;
			top = view.m_iMarginTop;
			bottom = height - view.m_iMarginBottom;
			int segmentsPerPattern = 1;
			int patternLength = 5;
			int patternCount = 1;
			if (gridOptions.m_enumPattern == LinePattern.Dash)
			{
				segmentsPerPattern = 1;
				patternLength *= gridOptions.m_iPatternScale;
				patternCount = (int)Math.Ceiling((double)((bottom - top) / patternLength));
			}
			else if (gridOptions.m_enumPattern == LinePattern.Dot)
			{
				segmentsPerPattern = 1;
				patternLength = 4;
				patternLength *= gridOptions.m_iPatternScale;
				patternCount = (int)Math.Ceiling((double)((bottom - top) / patternLength));
			}
			else if (gridOptions.m_enumPattern == LinePattern.DashDot)
			{
				segmentsPerPattern = 2;
				patternLength *= gridOptions.m_iPatternScale;
				patternCount = (int)Math.Ceiling((double)((bottom - top) / patternLength));
			}
			else if (gridOptions.m_enumPattern == LinePattern.SmallDot)
			{
				segmentsPerPattern = 1;
				patternLength = 2;
				patternLength *= gridOptions.m_iPatternScale;
				patternCount = (int)Math.Ceiling((double)((bottom - top) / patternLength));
			}
			else
			{
				segmentsPerPattern = 1;
				patternCount = 1;
			}
			int segmentCount = patternCount * segmentsPerPattern;
			int lineCount = pointCount / 2;
			// Returns null when there are fewer than two points, or when the product is not
			// positive, as with a pattern count that is not positive.
			if (lineCount != 0 && lineCount * segmentCount * 2 > 0)
			{
				result = new int[lineCount * segmentCount * 2];
				int color = 0;
				for (int line = 0; line < lineCount && line < lineColors.Length; line++)
				{
					color = lineColors[line];
					for (int j = 0; j < segmentCount * 2; j++)
					{
						result[index] = color;
						index++;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// One series' X extent from Fit. IsValid stays false for series that are skipped or have
		/// no data, so their defaults are ignored when the results are merged.
		/// </summary>
		internal struct SeriesXRange
		{
			internal double Minimum;

			internal double Maximum;

			internal bool IsValid;
		}

		/// <summary>
		/// True for value types other than Number whose labels are not in time format.
		/// CalculateAutoDivSpacing keeps the computed format for these instead of restoring the
		/// default.
		/// </summary>
		internal bool muctj()
		{
			return this.m_valueType != AxisValueType.Number && !IsLabelTimeFormat();
		}

		/// <summary>
		/// Snaps a step up to the next 1-2-5 multiple of the given decade, from 0.1 to 10 times it.
		/// For example, step 0.23 with magnitude -1 gives 0.5, and a step above 10 decades is
		/// returned unchanged.
		/// </summary>
		internal double muctt(double step, int magnitude)
		{
			double decade = Math.Pow(10.0, magnitude);
			double[] multiples = { 0.1, 0.2, 0.5, 1.0, 2.0, 5.0, 10.0 };
			foreach (double multiple in multiples)
			{
				if (step <= multiple * decade)
				{
					return multiple * decade;
				}
			}
			return step;
		}

		/// <summary>
		/// Adds one decimal place to a label format. Time formats gain an "f" fraction-of-second
		/// specifier, and when no "f" is present the format starts from the range-based time format
		/// plus the culture's decimal separator. Number formats get "0" inserted after the last
		/// digit placeholder: "0.0" becomes "0.00", "0" becomes "0.0" and "#,##0" becomes
		/// "#,##0.0". An empty format becomes "0.0".
		/// </summary>
		internal string mucuf(string format, double range)
		{
			if (IsLabelTimeFormat())
			{
				if (string.IsNullOrEmpty(format) || !format.Contains("f"))
				{
					return GetTimeFormatByVisibleRange(range) + System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + "f";
				}
				return format + "f";
			}
			if (string.IsNullOrEmpty(format))
			{
				return "0.0";
			}
			int lastDigit = format.LastIndexOfAny(new char[] { '0', '#' });
			if (lastDigit < 0)
			{
				return format;
			}
			return format.Insert(lastDigit + 1, format.Contains(".") ? "0" : ".0");
		}
	}
}
