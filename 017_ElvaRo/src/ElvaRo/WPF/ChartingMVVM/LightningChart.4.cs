/*
 * Gathers rendering-side helpers of the WPF chart control. Static probes report whether hardware
 * rendering is possible, and render parameters are built from the render options. XY annotations
 * are sorted into behind-axes and front lists and then filtered for visibility, and a Y axis line
 * with its major and minor ticks is turned into a flat point list. The file also declares the
 * public events with lock-free add and remove accessors, the static deployment key, and colour and
 * palette helpers that blend, invert and spread hues. The 3D overlay pass draws through the shared
 * render device m_rd and ends with the 3D view's data cursor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views;
using MediaColor = System.Windows.Media.Color;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// Checks for Hardware rendering support on client machine. 
		/// Does not actually initialize LightningChart for rendering.
		/// </summary>
		public static bool IsHardwareRenderingSupported(out bool isHardwareEnabledByRegistryFlag, out bool isSufficientLevelHardwareAvailableByTierTest, out DeviceTypeFlags isHardwareAvailableByAdapterInfo)
		{
			// The first flag is the negation of mtvjf(), so true means that check did not switch
			// hardware rendering off.
			isHardwareEnabledByRegistryFlag = !mtvjf();
			// RenderCapability.Tier keeps the WPF rendering tier in its high word, so shifting by
			// 16 yields 0, 1 or 2, and only tier 2 passes.
			isSufficientLevelHardwareAvailableByTierTest = (System.Windows.Media.RenderCapability.Tier >> 16) >= 2;
			// Starts with no device types; each adapter probe below adds its own flag, so both
			// DX11 and DX9 can end up set.
			isHardwareAvailableByAdapterInfo = DeviceTypeFlags.None;

			if (jjklj.mtqim(true))
				isHardwareAvailableByAdapterInfo |= DeviceTypeFlags.DX11;

			if (jjkjr.mtqim(true))
				isHardwareAvailableByAdapterInfo |= DeviceTypeFlags.DX9;

			// All three checks must pass: at least one adapter flag, tier 2 and the mtvjf check.
			// The out values are filled either way, so a caller can report which one failed.
			return ((uint) isHardwareAvailableByAdapterInfo) != 0 &&
				   isSufficientLevelHardwareAvailableByTierTest &&
				   isHardwareEnabledByRegistryFlag;
		}

		/// <summary>
		/// Checks for Hardware rendering support on client machine. 
		/// Does not actually initialize LightningChart for rendering.
		/// </summary>
		public static bool IsHardwareRenderingSupported()
		{
			bool isHardwareEnabledByRegistryFlag, isSufficientLevelHardwareAvailableByTierTest;
			DeviceTypeFlags isHardwareAvailableByAdapterInfo;
			// Runs the full check and throws away the diagnostic out values.
			return IsHardwareRenderingSupported(out isHardwareEnabledByRegistryFlag, out isSufficientLevelHardwareAvailableByTierTest, out isHardwareAvailableByAdapterInfo);
		}

		private void SetOutputStream(Stream stream)
		{
			// The comparison is by reference, so assigning the same stream again does not call
			// mtvje. Any change, including to or from null, does call it.
			if (m_streamOutput != stream)
			{
				m_streamOutput = stream;
				mtvje();
			}
		}

		internal static void DebugCheckpoint(int level = 1, bool enabled = true)
		{
		}

		public List<EngineInitResult> GetLastEngineInitResults()
		{
			// Copies mtuvx into a new list, so callers can add or remove entries without touching
			// the chart's stored results. The result objects themselves are shared.
			return new List<EngineInitResult>(mtuvx);
		}

		public static string EngineInitResultsToString(List<EngineInitResult> results)
		{
			// Joins each result's ToString with no separator. An empty list gives an empty string.
			StringBuilder builder = new StringBuilder();
			foreach (EngineInitResult result in results)
			{
				builder.Append(result.ToString());
			}
			return builder.ToString();
		}

		private jjknr CreateRenderingParameters()
		{
			// Render options are required; without them an ArgumentException is thrown before any
			// parameter object is built.
			if (m_renderOptions == null)
			{
				throw new ArgumentException(jjkxj.mudtt(59984));
			}
			
			// The parameters start from what jjkrh.mttkx derives from the options, then four
			// fields are overwritten from chart state, one of them the current DPI scale factors.
			jjknr parameters = jjkrh.mttkx(m_renderOptions);
			parameters.mtsmd = mtuug;
			parameters.mtsmb = mtuux;
			parameters.mtsmc = new SizeFloat(DpiHelper.DpiXFactor, DpiHelper.DpiYFactor);
			parameters.mtsma = mtvia();

			return parameters;
		}

		private void PrepareAnnotations()
		{
			// All three lists are rebuilt from scratch on every call, so annotations removed from
			// the view disappear here too.
			mtuyk.Clear();
			mtuyp.Clear();
			mtuyr.Clear();
			if (m_viewXY.m_listAnnotations != null)
			{
				foreach (AnnotationXY annotation in m_viewXY.m_listAnnotations)
				{
					// A missing X or Y axis is resolved from the stored index first, because
					// IsAnnotationVisible reads mtwmv right afterwards.
					if (annotation.mtwmv == null)
					{
						annotation.muanv(annotation.m_iAssignXAxisIndex);
					}
					if (annotation.mtwmw == null)
					{
						annotation.muanu(annotation.m_iAssignYAxisIndex);
					}
					if (annotation.m_bVisible)
					{
						// An annotation needs both flags to land in the behind list; m_bBehind
						// alone still puts it in the front list, and hidden annotations go in
						// neither.
						if (annotation.m_bBehind && annotation.m_bRenderBehindAxes)
						{
							mtuyp.Add(annotation);
						}
						else
						{
							mtuyr.Add(annotation);
						}
					}
				}
			}
			// mtuyk receives the visible behind annotations first and the visible front ones after
			// them, so its order follows the two layers.
			if (mtuyp != null && mtuyp.Count > 0)
			{
				foreach (AnnotationXY behindAnnotation in mtuyp)
				{
					if (IsAnnotationVisible(behindAnnotation))
					{
						mtuyk.Add(behindAnnotation);
					}
				}
			}
			if (mtuyp != null && mtuyr.Count > 0)
			{
				foreach (AnnotationXY frontAnnotation in mtuyr)
				{
					if (IsAnnotationVisible(frontAnnotation))
					{
						mtuyk.Add(frontAnnotation);
					}
				}
			}
		}

		private bool IsAnnotationVisible(AnnotationXY annotation)
		{
			// Only an X axis in sweeping mode gets the per-page test; an annotation without an X
			// axis, or one on any other scroll mode, takes the single call at the end.
			if (annotation.mtwmv != null && annotation.mtwmv.m_enumScrollMode == XAxisScrollMode.Sweeping)
			{
				AxisX axisX = annotation.mtwmv;
				double range = axisX.m_dMaximum - axisX.m_dMinimum;
				// The gap is a percentage of the axis span; for example, a minimum of 0, a maximum
				// of 100 and 10 percent give a gap of 10.
				double gap = axisX.m_dSweepingGapPercents * range / 100.0;
				int pageCount = 1;
				// With that gap, a scroll position of 95 is past 100 - 10 = 90, so two pages are
				// tested; at 80 only the first page is.
				if (axisX.m_dScrollPos > axisX.m_dMaximum - gap)
				{
					pageCount = 2;
				}
				int index;
				// Each segment in mtwxz is tested as page 0, and the first match returns true.
				for (index = 0; index < axisX.mudcu.mtwxz.Count; index++)
				{
					jjkut segment = axisX.mudcu.mtwxz[index];
					if (annotation.mudsk(0, pageCount, segment))
					{
						return true;
					}
				}
				index = 0;
				// Segments in mtwya are tested as page 1, and only when two pages are in play.
				while (1 < pageCount && index < axisX.mudcu.mtwya.Count)
				{
					jjkut nextSegment = axisX.mudcu.mtwya[index];
					if (annotation.mudsk(1, pageCount, nextSegment))
					{
						return true;
					}
					index++;
				}
			}
			else
			{
				// With no sweeping axis, mudsk gets -1 for both page values and no segment.
				if (annotation.mudsk(-1, -1, null))
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Produces point pairs for a line list. The first pair is the vertical axis line at x,
		/// then one horizontal pair per major tick, then minor tick pairs. pointColors holds either
		/// one axis colour for the whole list or, with custom ticks, one colour per point.
		/// </summary>
		private PointFloat[] CreateYAxisTickPoints(jjkuw context, AxisY axis, int x, out float segmentTop, out float segmentHeight, out int[] pointColors)
		{
			// The segment top and height are set before anything else, so the out values are valid
			// even when there are no ticks.
			axis.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
			int axisColor = context.mtubx.mtssf();
			pointColors = null;
			double[] tickValues = null;
			bool[] customTickFlags = null;
			double[] customTickValues = null;
			int[] customTickColors = null;
			double customTickResult = 0.0;
			if (axis.m_bCustomTicksEnabled)
			{
				// Custom ticks come with their own values and colours. Otherwise values are
				// computed from the segment height, and the three label strings filled here are
				// not used afterwards.
				tickValues = axis.mudea(ref customTickFlags, ref customTickValues, ref customTickColors, false, true, ref customTickResult);
			}
			else
			{
				string firstText = "";
				string secondText = "";
				string thirdText = "";
				tickValues = axis.mudix(segmentHeight, ref firstText, ref secondText, ref thirdText, mtuvd);
			}
			// Minor ticks need a visible minor grid or minor tick style, custom ticks switched
			// off, and precomputed minor positions in mudim.
			bool drawMinorTicks = ((axis.m_minorGrid != null && axis.m_minorGrid.m_bVisible) || (axis.m_minorTickStyle != null && axis.m_minorTickStyle.m_bVisible)) && !axis.m_bCustomTicksEnabled && axis.mudim != null;
			PointFloat[] points = null;
			bool axisLineAdded = false;
			int index = 0;
			if (tickValues != null && tickValues.Length != 0)
			{
				// There is room for two points per tick, two for the axis line and every mudim
				// entry; for example, 5 ticks and 8 mudim points give 10 + 2 + 8 = 20 points.
				points = new PointFloat[tickValues.Length * 2 + 2 + ((axis.mudim != null) ? axis.mudim.Length : 0)];
				// Integer halving of the tick length with a floor of 1: a length of 7 draws from x
				// - 3 to x + 3, and a length of 0 or 1 still spans x - 1 to x + 1.
				int halfTickLength = axis.m_majorTickStyle.m_iLineLength / 2;
				if (halfTickLength < 1)
				{
					halfTickLength = 1;
				}
				if (axis.m_bCustomTicksEnabled)
				{
					pointColors = new int[points.Length];
				}
				else
				{
					// A one-element colour array tells the consumer that every point uses the axis
					// colour.
					pointColors = new int[]
					{
						axisColor
					};
				}
				if (axis.m_bCustomTicksEnabled)
				{
					pointColors[index] = axisColor;
				}
				points[index].X = x;
				points[index++].Y = segmentTop;
				if (axis.m_bCustomTicksEnabled)
				{
					pointColors[index] = axisColor;
				}
				points[index].X = x;
				points[index++].Y = segmentTop + segmentHeight;
				axisLineAdded = true;
				for (int tick = 0; tick < tickValues.Length; tick++)
				{
					points[index].X = x - halfTickLength;
					// The tick value is mapped into the segment by mucxg and rounded to a whole
					// pixel. The partner point copies that Y, so the tick stays exactly
					// horizontal.
					points[index++].Y = MathRoutines.RoundToInt(axis.mucxg(tickValues[tick], segmentTop, segmentHeight));
					points[index].X = x + halfTickLength;
					points[index].Y = points[index - 1].Y;
					index++;
					// Custom colours are copied only when exactly two are supplied per tick. The
					// offset of 2 skips the axis line pair, so tick 1 writes entries 4 and 5.
					if (axis.m_bCustomTicksEnabled && customTickColors != null && tickValues.Length * 2 == customTickColors.Length)
					{
						pointColors[2 + tick * 2] = customTickColors[tick * 2];
						pointColors[2 + tick * 2 + 1] = customTickColors[tick * 2 + 1];
					}
				}
			}
			else
			{
				// With no tick values, the array holds only the axis line and any minor positions.
				points = new PointFloat[2 + ((axis.mudim != null) ? axis.mudim.Length : 0)];
				if (axis.m_bCustomTicksEnabled)
				{
					pointColors = new int[points.Length];
				}
				else
				{
					pointColors = new int[]
					{
						axisColor
					};
				}
			}
			if (drawMinorTicks)
			{
				// When no major ticks were written, the axis line is placed here, so it still
				// comes first in the array.
				if (!axisLineAdded)
				{
					if (axis.m_bCustomTicksEnabled)
					{
						pointColors[index] = axisColor;
					}
					points[index].X = x;
					points[index++].Y = segmentTop;
					if (axis.m_bCustomTicksEnabled)
					{
						pointColors[index] = axisColor;
					}
					points[index].X = x;
					points[index++].Y = segmentTop + segmentHeight;
					axisLineAdded = true;
				}
				// Minor ticks use their own style length, halved with integer division and with no
				// minimum, while their Y values come straight from the mudim pairs.
				int minorLeft = x - axis.m_minorTickStyle.m_iLineLength / 2;
				int minorRight = x + axis.m_minorTickStyle.m_iLineLength / 2;
				for (int minor = 0; minor < axis.mudim.Length / 2; minor++)
				{
					points[index].X = minorLeft;
					points[index].Y = axis.mudim[minor * 2].Y;
					if (axis.m_bCustomTicksEnabled)
					{
						pointColors[2 + index] = axisColor;
					}
					index++;
					points[index].X = minorRight;
					points[index].Y = axis.mudim[minor * 2 + 1].Y;
					if (axis.m_bCustomTicksEnabled)
					{
						pointColors[2 + index] = axisColor;
					}
					index++;
				}
			}
			// This final fallback means the axis line pair is present in every returned array.
			if (!axisLineAdded)
			{
				if (axis.m_bCustomTicksEnabled)
				{
					pointColors[index] = axisColor;
				}
				points[index].X = x;
				points[index++].Y = segmentTop;
				if (axis.m_bCustomTicksEnabled)
				{
					pointColors[index] = axisColor;
				}
				points[index].X = x;
				points[index++].Y = segmentTop + segmentHeight;
				axisLineAdded = true;
			}
			return points;
		}

		private ViewBase[] GetViews()
		{
			// A new array on each call, always in the order XY, Smith, Polar, Pie3D, 3D.
			return new ViewBase[]
			{
				m_viewXY,
				m_viewSmith,
				m_viewPolar,
				m_viewPie3D,
				m_view3D
			};
		}

		internal static void GetSeriesXRange(SeriesBaseXY series, double xMin, double xMax, int graphWidth, ref int pixelWidth, ref float left, ref float right, out AxisX axisX, ref double scaledMin, ref double scaledMax, out double sweepValue)
		{
			axisX = series.mtwmv;
			// Only logarithmic axes replace the caller's scaled bounds with values mapped through
			// muctq; any other scale leaves scaledMin and scaledMax as passed.
			if (axisX.m_scaleType == ScaleType.Logarithmic)
			{
				scaledMin = axisX.muctq(xMin);
				scaledMax = axisX.muctq(xMax);
			}
			if (axisX.mudcy != null)
			{
				// When mudcy is set, left takes its rectangle's left edge, truncated to whole
				// pixels, and the width is recomputed from the clamped edges.
				left = (int) axisX.mudcy.mtwyo.Left;
				// right is kept if it is smaller than the rectangle's right; otherwise it becomes
				// that edge plus 0.5, truncated. For example, with an edge of 400 and right 500,
				// 400.5 truncates to 400, and a right of 300.7 becomes 300.
				right = (int) (right < axisX.mudcy.mtwyo.Right ? right : axisX.mudcy.mtwyo.Right + 0.5f);
				pixelWidth = (int) (right - left);
			}
			// The sweep value is read from the axis even when no log mapping or clamping took
			// place.
			sweepValue = axisX.mudcu.mtwyb.mtwyk;
		}
		
		internal float ContentWidth
		{
			get
			{
				// mturc minus mtuyw and mtuyy; the result goes negative if those two exceed mturc.
				return (float) (this.mturc - this.mtuyw - this.mtuyy);
			}
		}
		
		internal float ContentHeight
		{
			get
			{
				return (float) (this.mturb - this.mtuyx - this.mtuyz);
			}
		}

		private void RenderDataCursor(DataCursor.DataCursor cursor, PointFloat position, bool clampZoom = false)
		{
			// The clamp runs before the cursor check, so it raises mtxyf to at least mtxyd and
			// mtxyg to at least mtxye even when no cursor is drawn.
			if (clampZoom)
			{
				if (this.m_viewXY.mtxyf < this.m_viewXY.mtxyd)
				{
					this.m_viewXY.mtxyf = this.m_viewXY.mtxyd;
				}
				if (this.m_viewXY.mtxyg < this.m_viewXY.mtxye)
				{
					this.m_viewXY.mtxyg = this.m_viewXY.mtxye;
				}
			}
			if (cursor == null || !cursor.mucgo())
			{
				return;
			}
			// A cursor with no owner is attached to this chart before the three calls that prepare
			// it and draw it on m_rd.
			if (cursor.mtucu == null)
			{
				cursor.mtucu = this;
			}
			cursor.muegn(cursor.mtucu);
			cursor.mueiz(this.m_rd, position);
			cursor.mtztt(this.m_rd);
		}

        /// <summary>
        /// Returns the size of the last rendered output stream.
        /// </summary>
        public System.Windows.Size GetLastOutputStreamSize()
		{
			// Converts the stored size of the last output into a WPF Size.
			return m_lastOutputStreamSize.ToPlatSize();
		}

		/// <summary>
		/// Returns PixelFormat of last rendered output stream.
		/// </summary>
		public PixelFormat GetLastOutputStreamFormat()
		{
			return m_lastOutputStreamFormat;
		}

		/// <summary>
        /// Can be used for easy version reporting to support cases.
        /// </summary>
		public void GetVersion(out string version, out string revision)
		{
			string edition;
			// The edition returned by ChartTools is discarded, and revision is always an empty
			// string.
			ChartTools.mtuez(this, out edition, out version);
			revision = "";
		}

		#region "EVENTS"

		/// <summary>
		/// Occurs when total count of opened charts has changed.
		/// </summary>
		public static event TotalChartCountChangedEventHandler TotalChartCountChanged;

		/// <summary>
		/// Occurs right after the chart has been rendered.
		/// </summary>
		[Category("Chart"), Description("Occurs right after the chart has been rendered.")]
		public event AfterRenderingEventHandler AfterRendering
		{
			add
			{
				// The field is read, the handler is combined into a new delegate, and
				// CompareExchange stores it only if the field still holds what was read; otherwise
				// the loop retries with the newer value. Subscriptions from several threads are
				// therefore not lost.
				AfterRenderingEventHandler AfterRenderingEventHandler;
				AfterRenderingEventHandler AfterRenderingEventHandler2 = this.mtuxk;
				do
				{
					AfterRenderingEventHandler = AfterRenderingEventHandler2;
					AfterRenderingEventHandler AfterRenderingEventHandler3 = (AfterRenderingEventHandler)System.Delegate.Combine(AfterRenderingEventHandler, value);
					AfterRenderingEventHandler2 = System.Threading.Interlocked.CompareExchange<AfterRenderingEventHandler>(ref this.mtuxk, AfterRenderingEventHandler3, AfterRenderingEventHandler);
				}
				while (AfterRenderingEventHandler2 != AfterRenderingEventHandler);
			}
			remove
			{
				// Delegate.Remove drops the last matching handler; removing one that was never
				// added leaves the delegate as it was.
				AfterRenderingEventHandler AfterRenderingEventHandler;
				AfterRenderingEventHandler AfterRenderingEventHandler2 = this.mtuxk;
				do
				{
					AfterRenderingEventHandler = AfterRenderingEventHandler2;
					AfterRenderingEventHandler AfterRenderingEventHandler3 = (AfterRenderingEventHandler)System.Delegate.Remove(AfterRenderingEventHandler, value);
					AfterRenderingEventHandler2 = System.Threading.Interlocked.CompareExchange<AfterRenderingEventHandler>(ref this.mtuxk, AfterRenderingEventHandler3, AfterRenderingEventHandler);
				}
				while (AfterRenderingEventHandler2 != AfterRenderingEventHandler);
			}
		}

		/// <summary>
		/// Occurs just before the chart is going to get rendered. This is the place where you can create custom graphics objects etc.
		/// </summary>
		[Category("Chart"), Description("Occurs just before the chart is going to get rendered. This is the place where you can create custom graphics objects etc.")]
		public event BeforeRenderingEventHandler BeforeRendering
		{
			add
			{
				// Uses the same compare-and-retry subscription loop as AfterRendering.
				BeforeRenderingEventHandler BeforeRenderingEventHandler;
				BeforeRenderingEventHandler BeforeRenderingEventHandler2 = this.mtuxl;
				do
				{
					BeforeRenderingEventHandler = BeforeRenderingEventHandler2;
					BeforeRenderingEventHandler BeforeRenderingEventHandler3 = (BeforeRenderingEventHandler)System.Delegate.Combine(BeforeRenderingEventHandler, value);
					BeforeRenderingEventHandler2 = System.Threading.Interlocked.CompareExchange<BeforeRenderingEventHandler>(ref this.mtuxl, BeforeRenderingEventHandler3, BeforeRenderingEventHandler);
				}
				while (BeforeRenderingEventHandler2 != BeforeRenderingEventHandler);
			}
			remove
			{
				BeforeRenderingEventHandler BeforeRenderingEventHandler;
				BeforeRenderingEventHandler BeforeRenderingEventHandler2 = this.mtuxl;
				do
				{
					BeforeRenderingEventHandler = BeforeRenderingEventHandler2;
					BeforeRenderingEventHandler BeforeRenderingEventHandler3 = (BeforeRenderingEventHandler)System.Delegate.Remove(BeforeRenderingEventHandler, value);
					BeforeRenderingEventHandler2 = System.Threading.Interlocked.CompareExchange<BeforeRenderingEventHandler>(ref this.mtuxl, BeforeRenderingEventHandler3, BeforeRenderingEventHandler);
				}
				while (BeforeRenderingEventHandler2 != BeforeRenderingEventHandler);
			}
		}

		/// <summary>
		/// Raises before new Size is drawn
		/// </summary>
		[Category("Chart"), Description("Raises before new Size is drawn")]
		public event EventHandler ChartSizeChanging
		{
			add
			{
				// Uses the same compare-and-retry loop, this time on the mtuxm field.
				EventHandler EventHandler;
				EventHandler EventHandler2 = this.mtuxm;
				do
				{
					EventHandler = EventHandler2;
					EventHandler EventHandler3 = (EventHandler)System.Delegate.Combine(EventHandler, value);
					EventHandler2 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.mtuxm, EventHandler3, EventHandler);
				}
				while (EventHandler2 != EventHandler);
			}
			remove
			{
				EventHandler EventHandler;
				EventHandler EventHandler2 = this.mtuxm;
				do
				{
					EventHandler = EventHandler2;
					EventHandler EventHandler3 = (EventHandler)System.Delegate.Remove(EventHandler, value);
					EventHandler2 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.mtuxm, EventHandler3, EventHandler);
				}
				while (EventHandler2 != EventHandler);
			}
		}

		/// <summary>
		/// Occurs when mouse released.
		/// </summary>
		[Category("Chart"), Description("Occurs when mouse released.")]
		public event System.Windows.Input.MouseButtonEventHandler MouseClick
		{
			add
			{
				// Uses the same compare-and-retry loop on mtuxn for mouse button handlers.
				System.Windows.Input.MouseButtonEventHandler MouseButtonEventHandler;
				System.Windows.Input.MouseButtonEventHandler MouseButtonEventHandler2 = this.mtuxn;
				do
				{
					MouseButtonEventHandler = MouseButtonEventHandler2;
					System.Windows.Input.MouseButtonEventHandler MouseButtonEventHandler3 = (System.Windows.Input.MouseButtonEventHandler)System.Delegate.Combine(MouseButtonEventHandler, value);
					MouseButtonEventHandler2 = System.Threading.Interlocked.CompareExchange<System.Windows.Input.MouseButtonEventHandler>(ref this.mtuxn, MouseButtonEventHandler3, MouseButtonEventHandler);
				}
				while (MouseButtonEventHandler2 != MouseButtonEventHandler);
			}
			remove
			{
				System.Windows.Input.MouseButtonEventHandler MouseButtonEventHandler;
				System.Windows.Input.MouseButtonEventHandler MouseButtonEventHandler2 = this.mtuxn;
				do
				{
					MouseButtonEventHandler = MouseButtonEventHandler2;
					System.Windows.Input.MouseButtonEventHandler MouseButtonEventHandler3 = (System.Windows.Input.MouseButtonEventHandler)System.Delegate.Remove(MouseButtonEventHandler, value);
					MouseButtonEventHandler2 = System.Threading.Interlocked.CompareExchange<System.Windows.Input.MouseButtonEventHandler>(ref this.mtuxn, MouseButtonEventHandler3, MouseButtonEventHandler);
				}
				while (MouseButtonEventHandler2 != MouseButtonEventHandler);
			}
		}


		/// <summary>
		/// Occurs right after the chart has been captured.
		/// </summary>
		[Category("Chart"), Description("Occurs right after the chart has been captured.")]
		public event CaptureEventHandler Captured
		{
			add
			{
				// Uses the same compare-and-retry loop on mtuxo for capture handlers.
				CaptureEventHandler CaptureEventHandler;
				CaptureEventHandler CaptureEventHandler2 = this.mtuxo;
				do
				{
					CaptureEventHandler = CaptureEventHandler2;
					CaptureEventHandler CaptureEventHandler3 = (CaptureEventHandler)System.Delegate.Combine(CaptureEventHandler, value);
					CaptureEventHandler2 = System.Threading.Interlocked.CompareExchange<CaptureEventHandler>(ref this.mtuxo, CaptureEventHandler3, CaptureEventHandler);
				}
				while (CaptureEventHandler2 != CaptureEventHandler);
			}
			remove
			{
				CaptureEventHandler CaptureEventHandler;
				CaptureEventHandler CaptureEventHandler2 = this.mtuxo;
				do
				{
					CaptureEventHandler = CaptureEventHandler2;
					CaptureEventHandler CaptureEventHandler3 = (CaptureEventHandler)System.Delegate.Remove(CaptureEventHandler, value);
					CaptureEventHandler2 = System.Threading.Interlocked.CompareExchange<CaptureEventHandler>(ref this.mtuxo, CaptureEventHandler3, CaptureEventHandler);
				}
				while (CaptureEventHandler2 != CaptureEventHandler);
			}
		}

		#endregion

		#region "METHODS"

		public static void SetDeploymentKey(string deploymentKey)
		{
			// A null or empty key skips validation and is accepted. A non-empty key must pass
			// IsDeployable, and otherwise an exception is thrown before any state changes.
			if (!String.IsNullOrEmpty(deploymentKey) && !ElvaRo.Licensing.LicenseChecker.IsDeployable(deploymentKey))
			{
				throw new ArgumentException(jjkxj.mudtt(60102));
			}
			// The lock keeps the comparison, the counter and both assignments together.
			// HasDeploymentKeyChanged is set even when the key is unchanged.
			lock (DeploymentKeyLock)
			{
				if (DeploymentKey != deploymentKey) // Count only changes
				{
					// Increment deployment key change count
					Interlocked.Increment(ref mtuvo);
				}
				DeploymentKey = deploymentKey;
				HasDeploymentKeyChanged = true;
			}
		}

		internal static bool HasDeploymentKeyBeenSet()
		{
			// True once any call has stored a key different from the current one; setting the same
			// key again does not count.
			return mtuvo > 0;
		}

		internal int GetCustomLicenseStatus()
		{
			// Returns 0 when no mtuvy object exists; otherwise it returns that object's status.
			if (mtuvy == null)
			{
				return 0;
			}
			else
			{
				return mtuvy.Status;
			}
		}

		internal string GetInfoTexts()
		{
			// Up to five texts are joined in a fixed order with no separator; null holders are
			// skipped, so the result is empty when all are null.
			string text = String.Empty;
			if (mtusg != null)
				text = string.Concat(text, mtusg.mubdm.m_strText.ToString());
			if (mtush != null)
				text = string.Concat(text, mtush.mubdm.m_strText.ToString());
			if (mtusi != null)
				text = string.Concat(text, mtusi.mubdm.m_strText.ToString());
			if (mtusj != null)
				text = string.Concat(text, mtusj.mubdm.m_strText.ToString());
			if (mtuss != null)
				text = string.Concat(text, mtuss.mubdm.m_strText.ToString());
			return text;
		}

		internal MediaColor SetAlpha(MediaColor color, int alpha)
		{
			// The cast to byte keeps only the low eight bits, so in an unchecked context an alpha
			// of 300 becomes 44.
			return MediaColor.FromArgb((byte) alpha, color.R, color.G, color.B);
		}

		internal ColorRD SetAlpha(ColorRD color, int alpha)
		{
			return new ColorRD((byte) alpha, color.R, color.G, color.B);
		}

		internal static ColorRD InvertWithAlpha(ColorRD color, int alpha)
		{
			// Each channel is mirrored around 255 (R 200 becomes 55), and alpha is replaced by the
			// given value rather than kept.
			return new ColorRD((byte) alpha, (byte) (255 - color.R), (byte) (255 - color.G), (byte) (255 - color.B));
		}

		public static MediaColor Invert(MediaColor color)
		{
			// Like InvertWithAlpha, but the original alpha is kept.
			return MediaColor.FromArgb(color.A, (byte) (255 - color.R), (byte) (255 - color.G), (byte) (255 - color.B));
		}

		internal static MediaColor ColorFromRgb(byte red, byte green, byte blue, double opacity = 1.0)
		{
			// Opacity is scaled to 0..255 and truncated, so 0.5 gives 127.
			return MediaColor.FromArgb((byte) (opacity * 255.0), red, green, blue);
		}

		internal MediaColor[] CreateGradientPalette(ThemeBasics theme, int count, ColorRD gradientColor)
		{
			MediaColor[] array = new MediaColor[count];
			for (int i = 0; i < count; i++)
			{
				// Hues step by SliceHueStep from the theme's master hue, and each colour is passed
				// through CalcGradient toward gradientColor with 30 as the amount.
				array[i] = ChartTools.CalcGradient(ChartTools.ColorHSVA(theme.MasterHueDeg + theme.SliceHueStep * i, theme.ColorSaturation, theme.ColorStrength, 1.0), (MediaColor)gradientColor, 30.0);
			}

			return array;
		}

		internal MediaColor[] CreateCustomPalette(ThemeBasics theme, int count)
		{
			MediaColor[] array = new MediaColor[count];
			for (int i = 0; i < count; i++)
			{
				array[i] = GetCustomPaletteColor(i, 0, theme);
			}

			return array;
		}

		internal MediaColor GetCustomPaletteColor(int index, double hueOffset, ThemeBasics theme)
		{
			// The base hue is the index times the theme's step plus the offset, before wrapping
			// into 0..360.
			double hue = index * theme.SliceHueStep + hueOffset;
			// Negative hues are shifted up by whole turns; for example, -30 gives 360 * (1 + 1) -
			// 30 = 690, and the modulo below turns that into 330.
			if (hue < 0)
				hue = 360 * (1 + Math.Abs(Math.Floor(hue / 360))) + hue;
			hue %= 360;
			int stepCount = theme.customPaletteSteps.Count;
			// The circle is split evenly among the palette steps. With 6 steps each covers 60
			// degrees, so a hue of 330 gives fromIndex 5, toIndex wraps to 0, and the fraction is
			// 30 / 60 = 0.5.
			double stepWidth = 360.0 / stepCount;
			int fromIndex = (int)Math.Floor(hue % 360 / stepWidth);
			// Guards against floating point rounding that would push fromIndex past the last step.
			if (fromIndex >= stepCount)
				fromIndex = stepCount - 1;
			int toIndex = fromIndex + 1;
			if (toIndex >= stepCount)
				toIndex = 0;
			double fraction = (hue % stepWidth / stepWidth);
			MediaColor color = BlendColors(theme.customPaletteSteps[fromIndex], theme.customPaletteSteps[toIndex], fraction);
			// The interpolated step colour is then pulled toward a base colour: the master colour
			// moved 20 percent toward darkLightBlendColor, with the result lying 60 percent of the
			// way from that base to the step colour.
			return BlendColors(BlendColors(theme.masterColor, theme.darkLightBlendColor, 0.2), color, 0.6);
		}

		internal MediaColor[] CreateHsvPalette(ThemeBasics theme, int count)
		{
			MediaColor[] array = new MediaColor[count];
			for (int i = 0; i < count; i++)
			{
				// Same hue stepping as the gradient palette, but shifted by 20 degrees and with no
				// gradient blend.
				array[i] = ChartTools.ColorHSVA(theme.MasterHueDeg + theme.SliceHueStep * i + 20.0, theme.ColorSaturation, theme.ColorStrength, 1.0);
			}

			return array;
		}

		internal static MediaColor BlendColors(MediaColor from, MediaColor to, double amount)
		{
			// Amounts outside 0..1 clamp to an endpoint. Inside that range each channel is
			// interpolated linearly and truncated, so R 100 toward 200 at 0.25 gives 125.
			if (amount < 0)
				return from;
			else if (amount > 1)
				return to;

			return MediaColor.FromArgb((byte)(from.A + amount * (to.A - from.A)),
										  (byte)(from.R + amount * (to.R - from.R)),
										  (byte)(from.G + amount * (to.G - from.G)),
										  (byte)(from.B + amount * (to.B - from.B)));
		}

		/// <summary>
		/// Occurs when color theme of chart is changed.
		/// </summary>
		public event EventHandler<ColorThemeChangedEvent> ThemeColorChanged;
		
		internal ColorTheme CurrentColorTheme
		{
			get
			{
				return _ThemeChanged;
			}
			set
			{
				// Every assignment raises ThemeColorChanged, even when the same theme is set
				// again.
				_ThemeChanged = value;
				OnRaiseThemeChangedEvent(new ColorThemeChangedEvent(_ThemeChanged));
			}
		}

        protected void OnRaiseThemeChangedEvent(ColorThemeChangedEvent e)
		{
			// The handler is copied to a local, so an unsubscribe between the null check and the
			// call cannot leave a null delegate. Handlers receive null as the sender.
			EventHandler<ColorThemeChangedEvent> handler = ThemeColorChanged;
			// Event will be null if there are no subscribers 
			if (handler != null)
			{
				// Use the () operator to raise the event
				handler(null, e);
			}
		}

		private void EmptyHook()
		{
		}

		private void Render3DOverlays()
		{
			// The order matters: the clip rectangle is set to mtuxq while the mtuxs and mtuxt
			// lists are drawn, then reset to Empty before mtvkm. The mtxpi calls sit between these
			// stages.
			m_view3D.mtxnq(m_rd, false);
			m_view3D.mtxpi();
			m_rd.mttdv(mtuxq);
			if (mtuxs != null)
			{
				m_rd.mttdr(mtuxs, false);
			}
			m_rd.mttdr(mtuxt, false);
			// The items in mtuxs are disposed and the list emptied right after drawing, so they
			// have to be created again before the next overlay pass.
			mtuxs.DisposeAllAndClear<jjkoa>();
			m_view3D.mtxpi();
			m_rd.mttdv(RectangleRD.Empty);
			mtvkm(mtuxr);
			m_view3D.mtxpi();
			// mtvks runs only when entry 10 of _featureNumbers is positive.
			if (_featureNumbers[10] > 0)
			{
				mtvks(mtuxu);
			}
			// The 3D data cursor is drawn only when m_rd is present and reports true from muduv,
			// the 3D view exists and mtuxi is set.
			if (this.m_rd != null && this.m_rd.muduv() && this.m_view3D != null && this.mtuxi)
			{
				// The stored point mtutn is converted to floats, and clampZoom stays false, so the
				// XY view's zoom values are left untouched.
				PointFloat position = new PointFloat((float) this.mtutn.X, (float) this.mtutn.Y);
				this.RenderDataCursor(this.m_view3D.m_dataCursor, position, false);
			}
		}

		#endregion
	}
}
