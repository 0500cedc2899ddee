/*
 * Groups several helpers of the chart control. Static checks decide whether hardware rendering can
 * be used by combining a current-user registry flag, the WPF render tier and DX11/DX9 engine
 * probes. For the XY view, visible annotations are collected (behind-axes ones first) and kept
 * only when they fall in the axis's visible segments. The point list for a Y axis line with its
 * major and minor tick marks is also built here. Custom events use lock-free add and remove loops,
 * deployment keys are validated and counted under a lock, and theme palettes are built from hue
 * steps or blended palette stops, with each ActiveColorTheme assignment raising ThemeColorChanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Ink;
using System.Windows.Automation.Peers;
using System.Windows.Markup;
using System.Windows.Documents;
using System.Windows.Input;
using System.Threading;
using Microsoft.Win32;
using System.Text;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.View3D;
using ElvaRo.WPF.Charting.Views.ViewXY;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using ElvaRo.WPF.Charting.Views.ViewSmith;
using ElvaRo.WPF.Charting.Views.ViewPie3D;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo;
using ElvaRo.Licensing;
using ElvaRo.WPF.Charting.Annotations;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;


#pragma warning disable SA1300

namespace ElvaRo.WPF.Charting
{
	public sealed partial class LightningChart : System.Windows.Controls.ContentControl
#pragma warning restore SA1300
    {
		#region Builders
		/// <summary>
		/// Opens a subkey of the current user hive for reading and returns true only when a named
		/// value there reads as the integer 1. A missing key, or a missing value (which defaults to
		/// 0), leaves the result false. Any exception thrown while reading, for example when the
		/// stored value is not an int, is swallowed and also leaves it false.
		/// </summary>
		internal static bool IsHardwareAccelerationDisabledInRegistry()
		{
			bool disabled = false;
			RegistryKey rootKey = Registry.CurrentUser;
			RegistryKey subKey = null;
			try
			{
				if (rootKey != null)
				{
					subKey = rootKey.OpenSubKey(StringTable.rbqwg(59882), false);
					if (subKey != null && (int)subKey.GetValue(StringTable.rbqwg(59829), 0) == 1)
					{
						disabled = true;
					}
				}
			}
			catch
			{
			}
			finally
			{
				// Both keys are disposed here whether reading succeeded or threw.
				if (subKey != null)
				{
					subKey.Dispose();
				}

				if (rootKey != null)
				{
					rootKey.Dispose();
				}
			}

			return disabled;
		}

		/// <summary>Used for initializing chart.</summary>
		public static bool IsHardwareRenderingSupported(out bool isHardwareEnabledByRegistryFlag, out bool isSufficientLevelHardwareAvailableByTierTest, out DeviceTypeFlags isHardwareAvailableByAdapterInfo)
		{
			// Each of the three checks is reported separately through the out parameters, so
			// callers can tell which one failed.
			isHardwareEnabledByRegistryFlag = !IsHardwareAccelerationDisabledInRegistry();
			// RenderCapability.Tier keeps the rendering tier in its high word, so shifting right
			// by 16 yields 0, 1 or 2, and only tier 2 passes.
			isSufficientLevelHardwareAvailableByTierTest = RenderCapability.Tier >> 16 >= 2;
			isHardwareAvailableByAdapterInfo = DeviceTypeFlags.None;
			// The DX11 and DX9 probes are independent, so both flags can end up set together.
			if (ElvaRo.RenderingEngine11.RenderingEngine11.IsHardwareRenderingSupported(true))
			{
				isHardwareAvailableByAdapterInfo |= DeviceTypeFlags.DX11;
			}

			if (ElvaRo.RenderingEngine9.RenderingEngine9.IsHardwareRenderingSupported(true))
			{
				isHardwareAvailableByAdapterInfo |= DeviceTypeFlags.DX9;
			}

			// True only when at least one adapter flag is set, the tier is 2 and the registry does
			// not disable acceleration. For example, DX9 only with tier 2 gives true, while tier 1
			// gives false whatever the adapters report.
			return (uint)isHardwareAvailableByAdapterInfo != 0 & isSufficientLevelHardwareAvailableByTierTest & isHardwareEnabledByRegistryFlag;
		}

		/// <summary>Used for initializing chart.</summary>
		public static bool IsHardwareRenderingSupported()
		{
			bool isHardwareEnabledByRegistryFlag;
			bool isSufficientLevelHardwareAvailableByTierTest;
			DeviceTypeFlags isHardwareAvailableByAdapterInfo;
			// Convenience overload that runs the same three checks and discards the individual
			// results.
			return IsHardwareRenderingSupported(out isHardwareEnabledByRegistryFlag, out isSufficientLevelHardwareAvailableByTierTest, out isHardwareAvailableByAdapterInfo);
		}

		/// <summary>Sets the stream where output will be inserted when using Png and Bitmap output types.</summary>
		/// <param name="stream"></param>
		private void SetOutputStream(Stream stream)
		{
			// Assigning the stream already in use does nothing. A different stream gets the
			// current frame written to it at once.
			if (m_streamOutput != stream)
			{
				m_streamOutput = stream;
				WriteFrameToOutputStream();
			}
		}
		#endregion

		#region Internal methods
		internal static void WaitForRelease(int secondsToSleep = 1, bool cleanUpGc = true)
		{
		}

		public List<EngineInitResult> GetLastEngineInitResults()
		{
			// Returns a new list, so callers can add or remove entries without changing rbjby. The
			// result objects themselves are shared.
			return new List<EngineInitResult>(rbjby);
		}

		public static string EngineInitResultsToString(List<EngineInitResult> results)
		{
			var retStr = new StringBuilder();
			// Results are appended with no separator, and an empty list gives an empty string.
			foreach (var res in results)
			{
				retStr.Append(res.ToString());
			}

			return retStr.ToString();
		}

		#endregion Internal methods

		#region Annotations
		/// <summary>
		/// Rebuilds m_listDrawedAnnotations from scratch on each call. The first pass resolves
		/// missing axes and splits visible annotations into rbjeq and rbjes. The later passes keep
		/// only those that IsAnnotationInVisibleRange accepts, in that group order.
		/// </summary>
		private void CollectVisibleAnnotations()
		{
			m_listDrawedAnnotations.Clear();
			rbjeq.Clear();
			rbjes.Clear();

			if (m_viewXY.m_listAnnotations != null)
			{
				foreach (AnnotationXY annotation in m_viewXY.m_listAnnotations)
				{
					// Axes are resolved from the stored indexes before any visibility test, even
					// for hidden annotations, because IsAnnotationInVisibleRange reads m_axisX.
					if (annotation.m_axisX == null)
					{
						annotation.rbnxs(annotation.m_iAssignXAxisIndex);
					}

					if (annotation.m_axisY == null)
					{
						annotation.rbnxr(annotation.m_iAssignYAxisIndex);
					}

					if (annotation.m_bVisible)
					{
						// Annotations drawn behind the axes are collected first, so they come
						// before all other visible annotations in m_listDrawedAnnotations.
						if (annotation.m_bBehind && annotation.m_bRenderBehindAxes)
						{
							rbjeq.Add(annotation);
						}
						else
						{
							rbjes.Add(annotation);
						}
					}
				}
			}

			// Filtering happens after classification, so the order inside each group follows
			// m_listAnnotations.
			if (rbjeq != null && rbjeq.Count > 0)
			{
				foreach (AnnotationXY annotation in rbjeq)
				{
					if (IsAnnotationInVisibleRange(annotation))
					{
						m_listDrawedAnnotations.Add(annotation);
					}
				}
			}

			if (rbjeq != null && rbjes.Count > 0)
			{
				foreach (AnnotationXY annotation in rbjes)
				{
					if (IsAnnotationInVisibleRange(annotation))
					{
						m_listDrawedAnnotations.Add(annotation);
					}
				}
			}
		}

		/// <summary>
		/// For a sweeping X axis, the annotation is tested against each visible segment of page 0,
		/// and against page 1 only when the sweep is near the end of the range. Every other case
		/// uses one rbqvg call with -1, -1 and null. The first match returns true.
		/// </summary>
		private bool IsAnnotationInVisibleRange(AnnotationXY annotation)
		{
			if (annotation.m_axisX != null && annotation.m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping)
			{
				AxisX axisX = annotation.m_axisX;
				double range = axisX.m_dMaximum - axisX.m_dMinimum;
				// The gap is a percentage of the axis span. For example, with a range of 0 to 10
				// and 5 percent, the gap is 0.5, so a scroll position of 9.7 exceeds 9.5 and two
				// pages are checked.
				double gap = axisX.m_dSweepingGapPercents * range / 100d;
				int pageCount = 1;
				if (axisX.m_dScrollPos > axisX.m_dMaximum - gap)
				{
					pageCount = 2;
				}

				for (int i = 0; i < axisX.m_segments.ListVisibleRangePage0.Count; i++)
				{
					var segment = axisX.m_segments.ListVisibleRangePage0[i];
					if (annotation.rbqvg(0, pageCount, segment))
					{
						return true;
					}
				}

				// The condition 1 < pageCount makes this loop run zero times when only one page is
				// active.
				for (int i = 0; 1 < pageCount && i < axisX.m_segments.ListVisibleRangePage1.Count; i++)
				{
					var segment = axisX.m_segments.ListVisibleRangePage1[i];
					if (annotation.rbqvg(1, pageCount, segment))
					{
						return true;
					}
				}
			}
			else if (annotation.rbqvg(-1, -1, null))
			{
				return true;
			}

			return false;
		}
		#endregion Annotations

		#region Drawing
		/// <summary>
		/// Builds point pairs for a vertical axis at column x: first the full-height axis line,
		/// then a horizontal segment per major tick, then the minor tick segments. pointColors is a
		/// single shared color unless custom ticks are enabled, in which case it holds one color
		/// per point.
		/// </summary>
		private PointFloat[] CreateAxisYLinePoints(MarkerSymbolData areaArrays, AxisY axisY, int x, out float graphTop, out float graphHeight, out int[] pointColors)
		{
			axisY.GetGraphSegmentTopAndHeight(out graphTop, out graphHeight);

			int value = areaArrays.m_color1.ToArgb();
			pointColors = null;

			double[] yTicks = null;
			bool[] isMajor = null;
			double[] optionalValues = null;
			int[] elementIds = null;
			double customMin = 0;

			// Custom ticks come from CalculateTickMajor, which also fills elementIds for use as
			// per-point colors. The standard path computes the grid values and ignores the three
			// format strings.
			if (axisY.m_bCustomTicksEnabled)
			{
				yTicks = axisY.CalculateTickMajor(ref isMajor, ref optionalValues, ref elementIds, false, true, ref customMin);
			}
			else
			{
				string dummy0 = "", dummy1 = "", dummy2 = "";
				yTicks = axisY.CalculateLabelTextFormatAndMajorGridValues(graphHeight, ref dummy0, ref dummy1, ref dummy2, this.rbjbe);
			}

			// Minor ticks are added only when the minor grid or minor tick style is visible,
			// custom ticks are off and precomputed minor points exist.
			bool needsGridLines = ((axisY.m_minorGrid != null && axisY.m_minorGrid.m_bVisible) || (axisY.m_minorTickStyle != null && axisY.m_minorTickStyle.m_bVisible)) &&
				!axisY.m_bCustomTicksEnabled && axisY.m_aMinorTickPoints != null;

			PointFloat[] retVal = null;
			var topIsDraw = false;
			int counter = 0;

			if (yTicks != null && yTicks.Length > 0)
			{
				// Two points per major tick, two for the axis line and one per minor tick point.
				// For example, 5 major ticks and 8 minor points give 10 + 2 + 8 = 20 slots.
				retVal = new PointFloat[yTicks.Length * 2 + 2 + (axisY.m_aMinorTickPoints != null ? axisY.m_aMinorTickPoints.Length : 0)];
				// Each major tick reaches half its line length on each side of x, with a minimum
				// of 1 pixel. A length of 7 gives a segment from x-3 to x+3, and a length of 1 is
				// raised from 0 to 1.
				var ticksPts = axisY.m_majorTickStyle.m_iLineLength / 2;
				if (ticksPts < 1)
				{
					ticksPts = 1;
				}

				if (axisY.m_bCustomTicksEnabled)
				{
					pointColors = new int[retVal.Length];
				}
				else
				{
					// A one-element color array means every point uses that color.
					pointColors = new [] { value };
				}

				if (axisY.m_bCustomTicksEnabled)
				{
					pointColors[counter] = value;
				}
				retVal[counter].X = x;
				retVal[counter++].Y = graphTop;

				if (axisY.m_bCustomTicksEnabled)
				{
					pointColors[counter] = value;
				}
				retVal[counter].X = x;
				retVal[counter++].Y = graphTop + graphHeight;
				topIsDraw = true;

				for (int i = 0; i < yTicks.Length; i++)
				{
					retVal[counter].X = x - ticksPts;
					// Y is rounded to a whole pixel, and the second end copies it, so each tick
					// segment is exactly horizontal.
					retVal[counter].Y = MathRoutines.RoundToInt(axisY.ValueToCoord(yTicks[i], graphTop, graphHeight));
					counter++;

					retVal[counter].X = x + ticksPts;
					retVal[counter].Y = retVal[counter - 1].Y;
					counter++;

					// Element ids are used as colors only when there are exactly two per tick.
					// Slots start at 2 because slots 0 and 1 belong to the axis line.
					if (axisY.m_bCustomTicksEnabled && elementIds != null && yTicks.Length * 2 == elementIds.Length)
					{
						pointColors[2 + i * 2] = elementIds[i * 2];
						pointColors[2 + i * 2 + 1] = elementIds[i * 2 + 1];
					}
				}
			}
			else
			{
				// With no major ticks there is room only for the axis line and the minor tick
				// points.
				retVal = new PointFloat[2 + (axisY.m_aMinorTickPoints != null ? axisY.m_aMinorTickPoints.Length : 0)];

				if (axisY.m_bCustomTicksEnabled)
				{
					pointColors = new int[retVal.Length];
				}
				else
				{
					pointColors = new [] { value };
				}
			}

			if (needsGridLines)
			{
				// When the major-tick branch did not add the axis line, it is added here so it
				// still precedes the minor ticks.
				if (!topIsDraw)
				{
					if (axisY.m_bCustomTicksEnabled)
					{
						pointColors[counter] = value;
					}
					retVal[counter].X = x;
					retVal[counter++].Y = graphTop;

					if (axisY.m_bCustomTicksEnabled)
					{
						pointColors[counter] = value;
					}
					retVal[counter].X = x;
					retVal[counter++].Y = graphTop + graphHeight;
					topIsDraw = true;
				}

				// Minor ticks span half the minor line length on each side, with no 1-pixel
				// minimum. Their Y values come from consecutive pairs in m_aMinorTickPoints.
				var gridLevel0s = axisY.m_minorTickStyle.m_iLineLength / 2;

				for (int i = 0; i < axisY.m_aMinorTickPoints.Length / 2; i++)
				{
					int xf = x - gridLevel0s;
					int xt = x + gridLevel0s;

					retVal[counter].X = xf;
					retVal[counter].Y = axisY.m_aMinorTickPoints[i * 2].Y;
					if (axisY.m_bCustomTicksEnabled)
					{
						pointColors[2 + (counter)] = value;
					}
					counter++;

					retVal[counter].X = xt;
					retVal[counter].Y = axisY.m_aMinorTickPoints[i * 2 + 1].Y;
					if (axisY.m_bCustomTicksEnabled)
					{
						pointColors[2 + (counter)] = value;
					}
					counter++;
				}
			}

			// Adds the axis line when neither tick branch has added it.
			if (!topIsDraw)
			{
				if (axisY.m_bCustomTicksEnabled)
				{
					pointColors[counter] = value;
				}
				retVal[counter].X = x;
				retVal[counter++].Y = graphTop;

				if (axisY.m_bCustomTicksEnabled)
				{
					pointColors[counter] = value;
				}
				retVal[counter].X = x;
				retVal[counter++].Y = graphTop + graphHeight;
				topIsDraw = true;
			}

			return retVal;
		}
		#endregion

		#region Views
		/// <summary>
		/// Returns a new array on each call, in a fixed order: XY, Smith, Polar, Pie3D, 3D.
		/// </summary>
		private ElvaRo.WPF.Charting.Views.ViewBase[] GetViews()
		{
			return (new ElvaRo.WPF.Charting.Views.ViewBase[] { m_viewXY, m_viewSmith, m_viewPolar, m_viewPie3D, m_view3D });
		}
		#endregion

		#region Rendering support
		/// <summary>
		/// Reads the series' X axis. For a logarithmic scale, the minimum and maximum are passed
		/// through LogClamp into valueX1 and valueX2; otherwise those values are left as passed.
		/// When an active axis range exists, the pixel range is narrowed to its draw rectangle and
		/// baseColor becomes the pixel width.
		/// </summary>
		internal static void GetSeriesAxisRange(SeriesBaseXY serie, double axisMinValue, double axisMaxValue,
			int nbOfColors, ref int baseColor, ref float valueRangeStart, ref float valueRangeEnd,
			out AxisX axisX, ref double valueX1, ref double valueX2, out double maximumXData)
		{
			axisX = serie.m_axisX;

			if (axisX.m_scaleType == ScaleType.Logarithmic)
			{
				valueX1 = axisX.LogClamp(axisMinValue);
				valueX2 = axisX.LogClamp(axisMaxValue);
			}

			if (null != axisX.m_activeAxisRange)
			{
				valueRangeStart = (int)axisX.m_activeAxisRange.DrawRectangle.Left;
				// valueRangeEnd is kept when it is below the rectangle's right edge; otherwise it
				// becomes right + 0.5 truncated. For example, an end of 800 with Right 640.2 gives
				// 640, Left 40.6 gives 40, and baseColor becomes 600.
				valueRangeEnd = (int)(valueRangeEnd < axisX.m_activeAxisRange.DrawRectangle.Right ? valueRangeEnd : axisX.m_activeAxisRange.DrawRectangle.Right + 0.5f);
				baseColor = (int)(valueRangeEnd - valueRangeStart);
			}

			// maximumXData always comes from the page-0 XFactor, whatever the scale type.
			maximumXData = axisX.m_segments.PageSettings0.XFactor;
		}
		#endregion

		#region AfterRendering event
        /// <summary>Raised when the control has been rendered. Raised only when there has been changes to visual elements.</summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Occurs right after the chart has been rendered.")]
        public event AfterRenderingEventHandler AfterRendering
        {
            // Compare-and-swap loop: it combines the handler with the current delegate and stores
            // the result only if the field is still unchanged. If another thread changed the field
            // meanwhile, it retries with the new value, so concurrent subscriptions are not lost.
            add
            {
                AfterRenderingEventHandler handler = rbjdl;
                AfterRenderingEventHandler compareHandler;
                do
                {
                    compareHandler = handler;
                    AfterRenderingEventHandler resultHandler = (AfterRenderingEventHandler)Delegate.Combine(compareHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref rbjdl, resultHandler, compareHandler);
                } while (handler != (object)compareHandler);
            }
            // Delegate.Remove drops the last occurrence of the handler. Removing one that is not
            // subscribed leaves the list unchanged, and the loop ends after one pass.
            remove
            {
                AfterRenderingEventHandler handler = rbjdl;
                AfterRenderingEventHandler compareHandler;
                do
                {
                    compareHandler = handler;
                    AfterRenderingEventHandler resultHandler = (AfterRenderingEventHandler)Delegate.Remove(compareHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref rbjdl, resultHandler, compareHandler);
                } while (handler != (object)compareHandler);
            }
        }
		#endregion

		#region BeforeRendering event
        /// <summary>Raised before the control is rendered.</summary>
        [System.ComponentModel.Category("Chart")]
        [System.ComponentModel.Description("Occurs just before the chart is going to get rendered. This is the place where you can create custom graphics objects etc.")]
        public event BeforeRenderingEventHandler BeforeRendering
        {
            // Same lock-free combine loop as AfterRendering, applied to rbjdm.
            add
            {
                BeforeRenderingEventHandler handler = rbjdm;
                BeforeRenderingEventHandler compareHandler;
                do
                {
                    compareHandler = handler;
                    BeforeRenderingEventHandler resultHandler = (BeforeRenderingEventHandler)Delegate.Combine(compareHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref rbjdm, resultHandler, compareHandler);
                } while (handler != (object)compareHandler);
            }
            // Same lock-free removal loop, applied to rbjdm.
            remove
            {
                BeforeRenderingEventHandler handler = rbjdm;
                BeforeRenderingEventHandler compareHandler;
                do
                {
                    compareHandler = handler;
                    BeforeRenderingEventHandler resultHandler = (BeforeRenderingEventHandler)Delegate.Remove(compareHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref rbjdm, resultHandler, compareHandler);
                } while (handler != (object)compareHandler);
            }
        }
		#endregion

		#region ChartSizeChanging event
		/// <summary>
		/// Raises before new Size is drawn
		/// </summary>
		[System.ComponentModel.Category("Chart")]
		[System.ComponentModel.Description("Raises before new Size is drawn")]
		public event System.EventHandler ChartSizeChanging
		{
			// Same lock-free combine loop, applied to rbjdn.
			add
			{
				System.EventHandler handler = rbjdn;
				System.EventHandler compareHandler;
				do
				{
					compareHandler = handler;
					System.EventHandler resultHandler = (System.EventHandler)Delegate.Combine(compareHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref rbjdn, resultHandler, compareHandler);
				} while (handler != (object)compareHandler);
			}
			// Same lock-free removal loop, applied to rbjdn.
			remove
			{
				System.EventHandler handler = rbjdn;
				System.EventHandler compareHandler;
				do
				{
					compareHandler = handler;
					System.EventHandler resultHandler = (System.EventHandler)Delegate.Remove(compareHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref rbjdn, resultHandler, compareHandler);
				} while (handler != (object)compareHandler);
			}
		}
		#endregion

		#region MouseClick event
		/// <summary>Occurs when mouse released.</summary>
		[System.ComponentModel.Category("Chart")]
		[System.ComponentModel.Description("Occurs when mouse released.")]
		public event System.Windows.Input.MouseButtonEventHandler MouseClick
		{
			// Same lock-free combine loop, applied to rbjdo.
			add
			{
				System.Windows.Input.MouseButtonEventHandler handler = rbjdo;
				System.Windows.Input.MouseButtonEventHandler compareHandler;
				do
				{
					compareHandler = handler;
					System.Windows.Input.MouseButtonEventHandler resultHandler = (System.Windows.Input.MouseButtonEventHandler)System.Delegate.Combine(compareHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref rbjdo, resultHandler, compareHandler);
				} while (handler != (object)compareHandler);
			}
			// Same lock-free removal loop, applied to rbjdo.
			remove
			{
				System.Windows.Input.MouseButtonEventHandler handler = rbjdo;
				System.Windows.Input.MouseButtonEventHandler compareHandler;
				do
				{
					compareHandler = handler;
					System.Windows.Input.MouseButtonEventHandler resultHandler = (System.Windows.Input.MouseButtonEventHandler)System.Delegate.Remove(compareHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref rbjdo, resultHandler, compareHandler);
				} while ((object)handler != (object)compareHandler);
			}
		}
		#endregion

		#region Captured event
		/// <summary>Raised right after the chart has been captured.</summary>
		[System.ComponentModel.Category("Chart")]
		[System.ComponentModel.Description("Occurs right after the chart has been captured.")]
		public event CaptureEventHandler Captured
		{
			// Same lock-free combine loop, applied to rbjdp.
			add
			{
				CaptureEventHandler handler = rbjdp;
				CaptureEventHandler compareHandler;
				do
				{
					compareHandler = handler;
					CaptureEventHandler resultHandler = (CaptureEventHandler)System.Delegate.Combine(compareHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref this.rbjdp, resultHandler, compareHandler);
				} while ((object)handler != (object)compareHandler);
			}
			// Same lock-free removal loop, applied to rbjdp.
			remove
			{
				CaptureEventHandler handler = rbjdp;
				CaptureEventHandler compareHandler;
				do
				{
					compareHandler = handler;
					CaptureEventHandler resultHandler = (CaptureEventHandler)System.Delegate.Remove(compareHandler, value);
					handler = System.Threading.Interlocked.CompareExchange(ref this.rbjdp, resultHandler, compareHandler);
				} while ((object)handler != (object)compareHandler);
			}
		}
		#endregion

		#region Deployment key
		/// <summary>
		/// Sets the deployment key for chart control for current process.
		/// Note: deployment key can be set only before any LightningChart count is building renderEngine object.
		/// </summary>
		public static void SetDeploymentKey(string deploymentKey)
		{
			// A null or empty key skips validation and clears the stored key. A non-empty key that
			// fails IsDeployable throws before any state changes.
			if (!string.IsNullOrEmpty(deploymentKey) && !ElvaRo.Licensing.LicenseChecker.IsDeployable(deploymentKey))
			{
				throw new System.ArgumentException("Invalid deployment key provided");
			}
			lock (DeploymentKeyLock)
			{
				if (DeploymentKey != deploymentKey)
				{
					// The counter rises only when the key actually differs. It uses Interlocked
					// because HasDeploymentKeyChanges reads it without taking the lock.
					Interlocked.Increment(ref rbjbp);
				}
				DeploymentKey = deploymentKey;
				// The flag is set on every call, even when the same key is assigned again.
				HasDeploymentKeyChanged = true;
			}
		}

		#endregion

		/// <summary>
		/// Returns whether the deployment key has been changed in this process.
		/// </summary>
		/// <returns></returns>
		internal static bool HasDeploymentKeyChanges()
		{
			// True once any call has stored a differing key. The shown code never decrements the
			// counter.
			return rbjbp > 0;
		}

		/// <summary>
		/// Returns the status of the custom license, or 0 when there is none.
		/// </summary>
		internal int GetCustomLicenseStatus()
		{
			if (rbjbz == null)
			{
				return 0;
			}
			else
			{
				return rbjbz.Status;
			}
		}

		/// <summary>
		/// Returns the combined license message texts of the render targets.
		/// </summary>
		/// <returns></returns>
		internal string GetLicenseMessages()
		{
			// Concatenates the label text of each of the five members that is non-null, with no
			// separator. A null member contributes an empty string.
			return ""
				+ (rbiyh != null ? rbiyh._label.m_strText.ToString() : "")
				+ (rbiyi != null ? rbiyi._label.m_strText.ToString() : "")
				+ (rbiyj != null ? rbiyj._label.m_strText.ToString() : "")
				+ (rbiyk != null ? rbiyk._label.m_strText.ToString() : "")
				+ (rbiyt != null ? rbiyt._label.m_strText.ToString() : "");
		}

		#region Color theming
		/// <summary>
		/// Replaces only the alpha. The int is cast to byte in an unchecked context, so values
		/// outside 0 to 255 keep only their low 8 bits, for example 256 becomes 0.
		/// </summary>
		internal System.Windows.Media.Color ColorWithAlpha(System.Windows.Media.Color color, int alpha)
		{
			return System.Windows.Media.Color.FromArgb((byte)alpha, color.R, color.G, color.B);
		}
		internal ElvaRo.RenderingDefinitions.ColorRD ColorRDWithAlpha(ElvaRo.RenderingDefinitions.ColorRD color, int alpha)
		{
			return new ElvaRo.RenderingDefinitions.ColorRD((byte)alpha, color.R, color.G, color.B);
		}

		internal static ElvaRo.RenderingDefinitions.ColorRD InvertWithAlpha(ElvaRo.RenderingDefinitions.ColorRD color, int alpha)
		{
			// Each RGB channel becomes 255 minus itself, for example (10, 200, 255) becomes (245,
			// 55, 0), and the alpha is replaced.
			return new ElvaRo.RenderingDefinitions.ColorRD((byte)alpha, (byte)(255 - color.R), (byte)(255 - color.G), (byte)(255 - color.B));
		}

		/// <summary> Inverts given color to have a new color with the same opacity. </summary>
		/// <param name="color"> Color to invert</param>
		/// <returns> Color which is "inversion" of given color.</returns>
		public static System.Windows.Media.Color Invert(System.Windows.Media.Color color)
		{
			// Same channel inversion, but the original alpha is kept.
			return System.Windows.Media.Color.FromArgb(color.A, (byte)(255 - color.R), (byte)(255 - color.G), (byte)(255 - color.B));
		}
		/// <returns>System.Windows.Media.Color packed from given values.</returns>.
		internal static System.Windows.Media.Color ColorRGBA(byte R, byte G, byte B, double Opacity = 1)
		{
			// Opacity is scaled to 0 to 255 and truncated, so 0.5 gives 127.
			return System.Windows.Media.Color.FromArgb((byte)(Opacity * 255d), R, G, B);
		}

		/// <summary>
		/// Each index shifts the hue by SliceHueStep from MasterHueDeg at full alpha. The color is
		/// then passed to CalcGradient together with gradientColor.
		/// </summary>
		internal System.Windows.Media.Color[] CreateGradientThemeColors(ThemeBasics themeTemp, int colorCount, ElvaRo.RenderingDefinitions.ColorRD gradientColor)
		{
			System.Windows.Media.Color[] themecol = new System.Windows.Media.Color[colorCount];
			for (int i = 0; i < colorCount; i++)
			{
				themecol[i] = ChartTools.CalcGradient(
					ChartTools.ColorHSVA(themeTemp.MasterHueDeg + themeTemp.SliceHueStep * i,
					themeTemp.ColorSaturation,
					themeTemp.ColorStrength, 1),
					(System.Windows.Media.Color)gradientColor, 30);
			}
			return themecol;
		}
		/// <summary>
		/// Every palette color uses an extra angle of 0, so colors differ only by index times
		/// SliceHueStep.
		/// </summary>
		internal System.Windows.Media.Color[] CreatePaletteThemeColors(ThemeBasics themeTemp, int colorCount)
		{
			System.Windows.Media.Color[] themecol = new System.Windows.Media.Color[colorCount];
			for (int i = 0; i < colorCount; i++)
			{
				themecol[i] = GetPaletteColor(i, 0, themeTemp);
			}

			return themecol;
		}

		/// <summary>
		/// Maps the hue onto customPaletteSteps as N equal arcs, interpolates between neighboring
		/// stops with the last stop wrapping to the first, then mixes the result into a base color.
		/// </summary>
		internal System.Windows.Media.Color GetPaletteColor(int i, double Angle, ThemeBasics themeTemp)
		{
			double hue = (i * themeTemp.SliceHueStep) + Angle;
			var steps = 0d;
			// Negative hues are raised by whole turns. For example, -30 gives floor(-30/360) = -1,
			// so steps = 2 and the hue becomes 690, which the modulo below reduces to 330.
			if (hue < 0d)
			{
				//We need positive value to proceed with the calculation
				steps = 1d + Math.Abs(Math.Floor(hue / 360d));
				hue += steps * 360d;
			}

			hue %= 360d;

			// For example, with N = 4 and hue 100, each arc is 90 degrees wide, so idx1 = 1, idx2
			// = 2 and t = 10/90, about 0.11. A hue of 300 gives idx1 = 3, and idx2 wraps to 0.
			int N = themeTemp.customPaletteSteps.Count;
			// Each segment is 360.0 / N degrees wide, so idx1 stays below N.
			int idx1 = (int)(Math.Floor((hue % 360d) / (360.0 / N)));
			int idx2 = idx1 + 1;
			if (idx2 >= N)
			{
				idx2 = 0;
			}

			double t = (hue % (360.0 / N)) / (360.0 / N);
			var pal = BlendColors(themeTemp.customPaletteSteps[idx1], themeTemp.customPaletteSteps[idx2], t);
			// The base is masterColor moved 20 percent toward darkLightBlendColor, and the palette
			// color is then blended 60 percent into that base.
			return BlendColors(BlendColors(themeTemp.masterColor, themeTemp.darkLightBlendColor, 0.2), pal, 0.6);
		}
		internal System.Windows.Media.Color[] CreateHueThemeColors(ThemeBasics themeTemp, int colorCount)
		{
			System.Windows.Media.Color[] themecol = new System.Windows.Media.Color[colorCount];
			for (int i = 0; i < colorCount; i++)
			{
				// Plain HSV colors: like the gradient variant but with no gradient step and an
				// extra 20-degree hue offset.
				themecol[i] = ChartTools.ColorHSVA(themeTemp.MasterHueDeg + themeTemp.SliceHueStep * i + 20,
					themeTemp.ColorSaturation,
					themeTemp.ColorStrength, 1);
			}
			return themecol;
		}

		/// <summary>
		/// Linear interpolation of every channel, alpha included. A t below 0 or above 1 returns
		/// the matching endpoint unchanged.
		/// </summary>
		internal static System.Windows.Media.Color BlendColors(Color A, Color B, double t)
		{
			if (t < 0)
			{
				return A;
			}

			if (t > 1)
			{
				return B;
			}

			// Results are truncated toward zero. For example, R going from 100 to 200 with t =
			// 0.25 gives 125, and from 200 to 100 with t = 0.3 gives 170.
			return Color.FromArgb((byte)(A.A + t * (B.A - A.A)), (byte)(A.R + t * (B.R - A.R)),
				(byte)(A.G + t * (B.G - A.G)), (byte)(A.B + t * (B.B - A.B)));
		}
		#endregion Color theming

        /// <summary>
        /// Event to subscribe that is raised when this chart changed its theme color.
        /// </summary>
        public event EventHandler<ColorThemeChangedEvent> ThemeColorChanged;

		internal ColorTheme ActiveColorTheme
		{
			get
			{
				return _ThemeChanged;
			}
			set
			{
				// Every assignment raises ThemeColorChanged, even when the same theme is assigned
				// again.
				_ThemeChanged = value;
				OnRaiseThemeChangedEvent(new ColorThemeChangedEvent(_ThemeChanged));
			}
		}

		/// <summary>
		/// Method to raise event. The convention to raise event is to use On[EventName], where event name is "ThemeColorChanged" so the method name will be "OnRaiseThemeChangedEvent".
		/// </summary>
		/// <param name="e">ColorThemeChangedEvent args that is raised with the event.</param>
		protected void OnRaiseThemeChangedEvent(ColorThemeChangedEvent e)
		{
			// The handler is copied to a local first, so an unsubscription between the null check
			// and the call cannot cause a null invoke. Handlers receive null as the sender rather
			// than the chart.
			EventHandler<ColorThemeChangedEvent> raiseEvent = ThemeColorChanged;
			raiseEvent?.Invoke(null, e);
		}

		#region Rendering

		//Current control size in Pixels
		internal float RenderAreaWidth { get { return this.rbixd - (float)rbjex - rbjez; } }
		/// <summary>
		/// Height is rbixc minus rbjey and rbjfa, returned as a float.
		/// </summary>
		internal float RenderAreaHeight { get { return this.rbixc - (float)rbjey - rbjfa; } }

		private void MarkUsageTime()
		{
		}

		#endregion Rendering

		#region Data cursor
		/// <summary>
		/// On hover, the stored maximum X label height and Y label width are only ever raised,
		/// never lowered. This happens before the cursor check, so it runs even when no cursor is
		/// active.
		/// </summary>
		private void UpdateDataCursor(ElvaRo.WPF.Charting.DataCursor.DataCursor cursor, PointFloat pMouse, bool mouseHover = false)
		{
			if (mouseHover)
			{
				if (m_viewXY.m_iLastXAxisLabelHeightMax < m_viewXY.m_iLastXAxisLabelHeight)
				{
					m_viewXY.m_iLastXAxisLabelHeightMax = m_viewXY.m_iLastXAxisLabelHeight;
				}

				if (m_viewXY.m_iLastYAxisLabelWidthMax < m_viewXY.m_iLastYAxisLabelWidth)
				{
					m_viewXY.m_iLastYAxisLabelWidthMax = m_viewXY.m_iLastYAxisLabelWidth;
				}
			}

			if (cursor == null || cursor.IsActive() == false)
			{
				// Show cursor only if it is visible.
				return;
			}

			// A cursor without a parent is attached to this chart before it is updated.
			if (cursor.m_Parent == null)
			{
				cursor.m_Parent = this;
			}

			// The parent is reapplied on every update, then tracking is updated from the mouse
			// point before the cursor is rendered into m_rd, so it draws at the new position.
			cursor.SetNewParent(cursor.m_Parent);
			cursor.UpdateTracking(this.m_rd, pMouse.ToRenderingType());
			cursor.Render(this.m_rd);
		}
		#endregion Data cursor

		#region Size property current, and reserved for output stream
		public Size GetLastOutputStreamSize()
		{
			// Converts the stored size to the platform Size type on each call.
			return this.m_lastOutputStreamSize.ToPlatSize();
		}
		public PixelFormat GetLastOutputStreamFormat()
		{
			return this.m_lastOutputStreamFormat;

		}
		#endregion

		#region Versioning
		/// <summary>
		/// Provides the version numbering of though component.
		/// </summary>
		/// <param name="version">The version of .dll</param>
		/// <param name="revision">The revision of .dll</param>
		public void GetVersion(out string version, out string revision)
		{
			string ver;
			// Only the version string is kept from the assembly info. The title is discarded and
			// revision is always empty.
			ChartTools.GetAssemblyInfo(this, out ver, out version);
			revision = "";
		}

		// The debug-info pass reads it (LanneRen_Legacy_WPF_CS.cs:719); no program reads it, so internal.
		/// <summary>Version information about the product.</summary>
		internal string Version
		{
			get
			{
				string title, version;
				// The string is rebuilt from the assembly title and version on every access, with
				// a line break inside the text.
				ChartTools.GetAssemblyInfo(this, out title, out version);
				return string.Format("{0} v.{1} Copyright LanneRen Ltd 2009-2024, \nchartvendor.example", title, version);
			}
		}
		#endregion

		#region Property ChartCountChanged
		/// <summary>Raised whenever chart renderEngine is initialized/disposed.</summary>
		public static event TotalChartCountChangedEventHandler TotalChartCountChanged;
		#endregion
	} // class
} // namespace ElvaRo.WPF.Charting
