/*
 * Holds the settings and drawing resources of a chart cursor that follows a screen point and can
 * show a tracking point, haircross lines, labels and a result table. UpdateTracking clears the
 * result table, checks that the point is inside the chart rectangle, asks the virtual
 * FindTrackedPoint for the tracked point and records whether one was found in m_bHasTrackedPoint.
 * The Prepare methods then build engine draw data and the result table rectangle, and Render draws
 * each enabled part, but only while a point is tracked. For a rotated result table, Render gets a
 * corner anchor and margin from GetResultTablePlacement, rotates every text and line position
 * around one centre and shifts it by that margin. Setters for styles, fonts and the result table
 * dispose the object they replace, and Dispose releases all of them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using System.Windows;
using System.Windows.Media.Imaging;

namespace ElvaRo.WPF.Charting.DataCursor
{
	using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
	/// <summary>
	/// Base cursor whose hooks (FindTrackedPoint, PrepareLabels, DrawLabels, DrawHaircross,
	/// UpdateVisibility and the two colour getters) do nothing or return fixed values here, so
	/// derived cursors supply the series-specific behaviour. Fields marked NonSerialized are
	/// rebuilt at run time rather than stored.
	/// </summary>
	[Description("DataCursor shows information about the closest data value to the mouse cursor."),Serializable()]
	public class DataCursor : ChartNode
	{
		/// <summary>
		/// Passed to FindTrackedPoint on each UpdateTracking call to choose snapping behaviour.
		/// </summary>
		internal bool m_bSnapToNearestDataPoint;
		internal bool m_bTrackSeries = true; //always do this regardless interpretation of the GUI proeprty
		/// <summary>
		/// These six flags and m_bVisible decide IsActive, and each flag gates one part of Render.
		/// </summary>
		internal bool m_bShowLabels;
		internal bool m_bShowTrackingPoint;
		internal bool m_bShowHaircross;
		internal bool m_bShowResultTable;
		internal bool m_bShowColorIndicator;
		internal bool m_bShowTag;
		/// <summary>
		/// Its initial text comes from a lookup in InitializeDefaults and is exposed through
		/// StrTag.
		/// </summary>
		internal string m_strTag;
		
		/// <summary>
		/// Owned by this cursor and replaced through SetTrackingPointStyle, which disposes the old
		/// style. Its bitmap resource index is a texture handle that PrepareTrackingPoint creates
		/// or deletes.
		/// </summary>
		internal PointShapeStyle m_trackingPointStyle;
		internal Border m_labelBorderStyle;
		internal Fill m_labelFill;
		internal WpfFont m_labelFont;
		/// <summary>
		/// Starts false, so IsActive is false until Visible is set. It is changed through
		/// SetVisible so that a change notification is raised.
		/// </summary>
		internal bool m_bVisible;
		internal bool m_bRealtimeTracking;
		internal double m_dPixelToleranceForTracking = 20;
		/// <summary>
		/// Rendering-side copy of m_labelFont. SetLabelFont keeps it in step, and OnDeserialized
		/// rebuilds it because it is not serialized.
		/// </summary>
		[NonSerialized] internal global::ElvaRo.RenderingDefinitions.SharedFont m_labelFontRD;
		/// <summary>
		/// Draw data belongs to the current rendering engine, so FreeDrawData releases it when the
		/// engine changes.
		/// </summary>
		[NonSerialized] internal global::ElvaRo.RenderingEngine.DrawData m_drawData;
		/// <summary>
		/// Built by PrepareTrackingPoint and drawn by DrawTrackingPoint. Null means it must be
		/// rebuilt.
		/// </summary>
		[NonSerialized] internal global::ElvaRo.RenderingEngine.DrawData m_trackingPointDrawData;
		/// <summary>
		/// Written by PrepareResultTable and read by Render, so the prepare step must run first for
		/// the table to appear at the current point.
		/// </summary>
		[NonSerialized] ElvaRo.RenderingDefinitions.RectangleRD m_resultTableRect;
		/// <summary>
		/// Render returns immediately while this is false. It is set only by UpdateTracking and
		/// cleared after deserialization.
		/// </summary>
		[NonSerialized] internal bool m_bHasTrackedPoint;
		/// <summary>
		/// Four placement candidates with four corners each. The array is allocated on the first
		/// placement and overwritten on every later call.
		/// </summary>
		ElvaRo.RenderingDefinitions.PointFloat[][] m_aRotatingCornerCandidates;

		internal ResultTable m_results;

		/// <summary>
		/// Creates a cursor with no owner node.
		/// </summary>
		public DataCursor() : this(null)
		{
		}
		public DataCursor(IChartNode owner) : base(owner)
		{
			InitializeDefaults();
		}

		#region Initialization
		/// <summary>
		/// Every style that keeps both a UI colour and a rendering colour gets both set here so the
		/// two agree from the start. Every display part except the tag is switched on, but
		/// m_bVisible stays false.
		/// </summary>
		private void InitializeDefaults()
		{
			m_trackingPointStyle = new PointShapeStyle(this, Shape.Rectangle, DefaultColors.DataCursorFill1, DefaultColors.DataCursorFill2, DefaultColors.DataCursorFill3, DefaultColors.DataCursorBorder, 10, 10, 1, 45, 1, GradientFillPoint.Solid, Direction.None, null);
			m_labelBorderStyle = new Border(this);
            m_labelBorderStyle.m_color1UI = DefaultColors.DataCursorBorder;
			m_labelBorderStyle.m_color1 = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_labelBorderStyle.m_color1UI);
			m_labelBorderStyle.m_dWidth = 2;
			// The font is created in rendering form first and then converted to the platform font.
			// SetLabelFont converts in the other direction.
			m_labelFontRD = DefaultFonts.Create(FontUsage.DataCursorLabel);
			m_labelFont = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_labelFontRD, this);
			m_labelFill = new Fill(this);
            m_labelFill.m_colorUI = DefaultColors.DataCursorLabelFill1;
			m_labelFill.m_color = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_labelFill.m_colorUI);
			m_bShowHaircross = true;
			m_bShowLabels = true;
            m_bShowResultTable = true;
			m_bShowTrackingPoint = true;
			m_bShowColorIndicator = true;
			m_bShowTag = false;
			m_strTag = tawgm.rbqwg(56034);
			m_results = new ResultTable(this);    // container for the result columns
            InitializeMembers();
		}
		#endregion
		#region Update
		/// <summary>
		/// Re-parents the result table to this cursor along with the cursor itself. The result is
		/// true if either step reported a change.
		/// </summary>
		internal override bool SetNewParent(ElvaRo.WPF.Charting.IChartNodeInt node)
		{
			bool changed = base.SetNewParent(node);
			if (null != m_results)
			{
                changed |= m_results.SetNewParent(this);
            }
            return changed;
        }
		#endregion
		#region Initialize members
		private void InitializeMembers()
		{
        }
		#endregion
		#region Virtual members
		/// <summary>
		/// Raises a property change only when the value actually differs, so assigning the current
		/// value is silent.
		/// </summary>
		internal virtual void SetVisible(bool visible)
		{
			bool wasVisible = m_bVisible;
			m_bVisible = visible;
			if (visible != wasVisible)
				OnPropertyChanged(this, this, 0, tawgm.rbqwg(55136));
		}
		internal virtual void UpdateVisibility(bool visible) { }
		/// <summary>
		/// Base colours are fixed: white for the colour indicator and black for series titles.
		/// Render asks for them per result owner, so overrides can colour each series separately.
		/// </summary>
		internal virtual ElvaRo.RenderingDefinitions.ColorRD GetColorIndicatorColor(ChartNode node)
		{
			return ElvaRo.RenderingDefinitions.ColorRD.White;
		}
		internal virtual ElvaRo.RenderingDefinitions.ColorRD GetSeriesTitleColor(ChartNode node)
		{
			return ElvaRo.RenderingDefinitions.ColorRD.Black;
		}
		internal virtual void DrawLabels(ElvaRo.RenderingEngine.IRenderingEngine engine) { }
		/// <summary>
		/// Draw data is released only when the reason is EngineChanged, because it belongs to the
		/// old engine. Nulling the fields lets the Prepare methods create it again. Every reason is
		/// still forwarded to the result table.
		/// </summary>
		internal virtual void FreeDrawData(global::ElvaRo.Common.InternalEnums.FreeDrawDataReason freeMode)
		{
			if (global::ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged == freeMode)
			{
				ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_drawData);
                ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_trackingPointDrawData);
				m_drawData = null;
				m_trackingPointDrawData = null;
			}
			if (null != m_results)
			{
				m_results.HandleDeviceEvent(freeMode);
            }
        }
		#endregion
		#region Tracking point style
		/// <summary>
		/// The old style is disposed only when it is a different instance, so reassigning the
		/// current style does not dispose the object being kept. SetLabelBorderStyle, SetLabelFill,
		/// SetLabelFont and SetResults follow the same rule.
		/// </summary>
		internal void SetTrackingPointStyle(PointShapeStyle style)
		{
			if (null != m_trackingPointStyle && m_trackingPointStyle != style)
				m_trackingPointStyle.Dispose();
			m_trackingPointStyle = style;
        }

		/// <summary>
		/// Change callback of the derived cursors' TrackingPointStyle dependency properties:
		/// the same instance again is ignored while a style exists.
		/// </summary>
		internal static void TrackingPointStyleChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			DataCursor dataCursor = (DataCursor)d;
			PointShapeStyle newValue = (PointShapeStyle)e.NewValue;
			if (dataCursor.m_trackingPointStyle != null && dataCursor.m_trackingPointStyle == newValue)
				return;
			// Stores the new style without disposing the previous one, unlike
			// SetTrackingPointStyle.
			dataCursor.m_trackingPointStyle = newValue;
			dataCursor.SetProperty(0u, null);
		}
		#endregion

		#region Label border
		private void SetLabelBorderStyle(Border border)
		{
			if (null != m_labelBorderStyle && m_labelBorderStyle != border)
				m_labelBorderStyle.Dispose();
			m_labelBorderStyle = border;
		}
		#endregion

		#region Label fill
		private void SetLabelFill(Fill fill)
		{
			if (null != m_labelFill && m_labelFill != fill)
				m_labelFill.Dispose();
			m_labelFill = fill;
        }
		#endregion

		#region Label font
		/// <summary>
		/// Besides the replace-and-dispose rule, this rebuilds m_labelFontRD from the new font. A
		/// null font leaves both fields null.
		/// </summary>
		private void SetLabelFont(WpfFont font)
		{
			if (null != m_labelFont && m_labelFont != font)
				m_labelFont.Dispose();
			m_labelFont = font;
			if (null != m_labelFont)
				m_labelFontRD = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(m_labelFont);
			else
				m_labelFontRD = null;
		}
		#endregion

		#region Results

		private void SetResults(ResultTable results)
		{
			if (null != m_results && m_results != results)
				m_results.Dispose();
			m_results = results;
		}
		// Notice: can be called by a series that wants to add itself into the data cursor result table (e.g. volume bars)
		internal void AddResult(
			ChartNode node, //the ChartNode adding this result
			string name, //the name of the result (if more than one, separate with commas)
			string unit, //the unit string
			List<string> values //zero to n result values
			)
		{
			// Forwards directly to the result table, which must not be null at this point.
			m_results.SetResult(node, name, unit, values);
		}
		#endregion

		/// <summary>
		/// Example: with Visible true but all six Show flags false, the result is false. With any
		/// one flag true it is true, and nothing counts while m_bVisible is false.
		/// </summary>
		internal bool IsActive()
		{
			return (m_bShowLabels
				|| m_bShowHaircross
				|| m_bShowResultTable
				|| m_bShowTrackingPoint
				|| m_bShowColorIndicator
				|| m_bShowTag) && m_bVisible;
		}

		internal virtual void PrepareLabels(ElvaRo.RenderingEngine.IRenderingEngine engine, ElvaRo.RenderingDefinitions.PointFloat point) { }
		/// <summary>
		/// Hidden, or a bitmap shape with no bitmap image: the draw data is dropped and nothing is
		/// prepared. A bitmap shape needs a texture, which is created when the index is negative or
		/// the engine reports it disposed. Old draw data is dropped in that case because it points
		/// at the previous texture. A non-bitmap shape that still holds a texture index deletes its
		/// bitmaps and draw data.
		/// </summary>
		internal virtual void PrepareTrackingPoint(ElvaRo.RenderingEngine.IRenderingEngine engine, ElvaRo.RenderingDefinitions.PointFloat point)
		{
			if (!m_bShowTrackingPoint || (null == m_trackingPointStyle.BitmapImage && m_trackingPointStyle.m_enumShape == Shape.Bitmap))
			{
				ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_trackingPointDrawData);
				m_trackingPointDrawData = null;
				return;
			}
			if (Shape.Bitmap == m_trackingPointStyle.m_enumShape)
			{
				if (m_trackingPointStyle.m_iBitmapResourceIndex < 0 || engine.IsTextureDisposed(m_trackingPointStyle.m_iBitmapResourceIndex))
				{
					ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_trackingPointDrawData);
					m_trackingPointDrawData = null;
					m_trackingPointStyle.m_iBitmapResourceIndex = engine.CreateTexture(m_trackingPointStyle.m_renderingBitmap, m_trackingPointStyle.m_iBitmapAlphaLevel);
                }
            }
			else
			{
				if (0 <= m_trackingPointStyle.m_iBitmapResourceIndex)
				{
					m_trackingPointStyle.DeleteBitmaps();
					ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_trackingPointDrawData);
					m_trackingPointDrawData = null;
				}
			}

			// The draw data is passed by ref so the engine can reuse or replace it. It holds one
			// shape at the given point with point colouring off.
			var pointStyle = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(m_trackingPointStyle);
			engine.MakeShapeListDrawData(ref m_trackingPointDrawData, new PointFloat[] { point }, pointStyle, false, false, null, PointColoringTarget.Off.ToRenderingType());
		}


		/// <summary>
		/// The table is re-parented and measured on every call so m_size matches the current
		/// results. The rectangle's lower-left corner sits at the point. Example: point (100,200)
		/// with size 80x40 gives the rectangle (100,160,80,40).
		/// </summary>
		internal virtual void PrepareResultTable(ElvaRo.RenderingEngine.IRenderingEngine engine, ElvaRo.RenderingDefinitions.PointFloat point)
		{
			if (!m_bShowResultTable)
				return;

            m_results.SetNewParent(this);
            m_results.Measure(engine, this);

			var resultSize = m_results.m_size;
            m_resultTableRect = new RectangleRD(point.X, point.Y - resultSize.Height, resultSize.Width, resultSize.Height);
		}

		/// <summary>
		/// UpdateTracking treats a returned point whose X is NaN as "nothing tracked"; overrides
		/// use that to report no match.
		/// </summary>
		internal virtual ElvaRo.RenderingDefinitions.PointFloat FindTrackedPoint(ElvaRo.RenderingEngine.IRenderingEngine engine, ElvaRo.RenderingDefinitions.PointFloat point, bool snapToNearest)
        {
            return default(ElvaRo.RenderingDefinitions.PointFloat);
        }
        /// <summary>
        /// With no chart, nothing changes, not even the tracked flag. Results are cleared before
        /// the bounds test, so a point outside the chart rectangle leaves an empty table and no
        /// tracked point. The found point must itself also lie inside that rectangle.
        /// </summary>
        internal virtual void UpdateTracking(ElvaRo.RenderingEngine.IRenderingEngine engine, ElvaRo.RenderingDefinitions.PointFloat point)
		{
			if (null == m_Chart)
				return;
			ElvaRo.RenderingDefinitions.RectangleRD ChartRect = new ElvaRo.RenderingDefinitions.RectangleRD(m_Chart.rbjex, m_Chart.rbjey, m_Chart.RenderAreaWidth, m_Chart.RenderAreaHeight);
			m_results.ClearResults();
			if (!ChartRect.Contains(point))
			{
				m_bHasTrackedPoint = false;
				return;
			}
			ElvaRo.RenderingDefinitions.PointFloat trackedPoint = FindTrackedPoint(engine, point, m_bSnapToNearestDataPoint);
			m_bHasTrackedPoint = !float.IsNaN(trackedPoint.X);
			if (m_bHasTrackedPoint && !ChartRect.Contains(trackedPoint))
			{
				m_bHasTrackedPoint = false;
                return;
			}
		}

		/// <summary>
		/// Searches four placements of rect around p0, the point (rect.X, rect.Y + rect.Height).
		/// Candidate 0 uses rect as is, and candidates 1, 2 and 3 shift its corners by (0,H),
		/// (-W,H) and (-W,0). Each corner is rotated by angle around p0. The first candidate whose
		/// four corners all lie inside the bounds wins; otherwise the candidate with the most
		/// visible pixels wins. The result is the margin offset, while anchor and rotationCenter
		/// come back through out parameters.
		/// </summary>
		ElvaRo.RenderingDefinitions.PointFloat GetResultTablePlacement(double angle, ref ElvaRo.RenderingDefinitions.RectangleRD rect, out ElvaRo.RenderingDefinitions.PointFloat anchor, out ElvaRo.RenderingDefinitions.PointFloat rotationCenter)
		{
			// Right and bottom limits for the corner test. The left and top limits are
			// m_Chart.rbjex - 1 and m_Chart.rbjey - 1.
			var iCornerOffsetX = m_Chart.rbixd - m_Chart.rbjez + 1;
			var iCornerOffsetY = m_Chart.rbixc - m_Chart.rbjfa + 1;
			var dMargin = 4;

			// make sure the frame isn't rotated too much, but search also for a non-rotated view.
			if (null == m_aRotatingCornerCandidates)
			{
				m_aRotatingCornerCandidates = new ElvaRo.RenderingDefinitions.PointFloat[4][];
				m_aRotatingCornerCandidates[0] = new ElvaRo.RenderingDefinitions.PointFloat[4];
				m_aRotatingCornerCandidates[1] = new ElvaRo.RenderingDefinitions.PointFloat[4];
				m_aRotatingCornerCandidates[2] = new ElvaRo.RenderingDefinitions.PointFloat[4];
				m_aRotatingCornerCandidates[3] = new ElvaRo.RenderingDefinitions.PointFloat[4];
			}
			ElvaRo.RenderingDefinitions.PointFloat d;
			ElvaRo.RenderingDefinitions.PointFloat p0 = rect.Location + new ElvaRo.RenderingDefinitions.PointFloat(0, rect.Height);

			m_aRotatingCornerCandidates[0][0] = Axes.AxisRoundBase.RotatePoint(p0, rect.Location, angle);
			m_aRotatingCornerCandidates[0][1] = Axes.AxisRoundBase.RotatePoint(p0, ElvaRo.Common.InternalExtensions.InternalExtensions.RTC(rect), angle);
			m_aRotatingCornerCandidates[0][2] = Axes.AxisRoundBase.RotatePoint(p0, ElvaRo.Common.InternalExtensions.InternalExtensions.RBC(rect), angle);
			m_aRotatingCornerCandidates[0][3] = Axes.AxisRoundBase.RotatePoint(p0, ElvaRo.Common.InternalExtensions.InternalExtensions.LBC(rect), angle);

			m_aRotatingCornerCandidates[1][0] = Axes.AxisRoundBase.RotatePoint(p0, rect.Location + new ElvaRo.RenderingDefinitions.PointFloat(0, rect.Height), angle);
			m_aRotatingCornerCandidates[1][1] = Axes.AxisRoundBase.RotatePoint(p0, ElvaRo.Common.InternalExtensions.InternalExtensions.RTC(rect) + new ElvaRo.RenderingDefinitions.PointFloat(0, rect.Height), angle);
			m_aRotatingCornerCandidates[1][2] = Axes.AxisRoundBase.RotatePoint(p0, ElvaRo.Common.InternalExtensions.InternalExtensions.RBC(rect) + new ElvaRo.RenderingDefinitions.PointFloat(0, rect.Height), angle);
			m_aRotatingCornerCandidates[1][3] = Axes.AxisRoundBase.RotatePoint(p0, ElvaRo.Common.InternalExtensions.InternalExtensions.LBC(rect) + new ElvaRo.RenderingDefinitions.PointFloat(0, rect.Height), angle);

			m_aRotatingCornerCandidates[2][0] = Axes.AxisRoundBase.RotatePoint(p0, rect.Location + new ElvaRo.RenderingDefinitions.PointFloat(-rect.Width, rect.Height), angle);
			m_aRotatingCornerCandidates[2][1] = Axes.AxisRoundBase.RotatePoint(p0, ElvaRo.Common.InternalExtensions.InternalExtensions.RTC(rect) + new ElvaRo.RenderingDefinitions.PointFloat(-rect.Width, rect.Height), angle);
			m_aRotatingCornerCandidates[2][2] = Axes.AxisRoundBase.RotatePoint(p0, ElvaRo.Common.InternalExtensions.InternalExtensions.RBC(rect) + new ElvaRo.RenderingDefinitions.PointFloat(-rect.Width, rect.Height), angle);
			m_aRotatingCornerCandidates[2][3] = Axes.AxisRoundBase.RotatePoint(p0, ElvaRo.Common.InternalExtensions.InternalExtensions.LBC(rect) + new ElvaRo.RenderingDefinitions.PointFloat(-rect.Width, rect.Height), angle);

			m_aRotatingCornerCandidates[3][0] = Axes.AxisRoundBase.RotatePoint(p0, rect.Location + new ElvaRo.RenderingDefinitions.PointFloat(-rect.Width, 0), angle);
			m_aRotatingCornerCandidates[3][1] = Axes.AxisRoundBase.RotatePoint(p0, ElvaRo.Common.InternalExtensions.InternalExtensions.RTC(rect) + new ElvaRo.RenderingDefinitions.PointFloat(-rect.Width, 0), angle);
			m_aRotatingCornerCandidates[3][2] = Axes.AxisRoundBase.RotatePoint(p0, ElvaRo.Common.InternalExtensions.InternalExtensions.RBC(rect) + new ElvaRo.RenderingDefinitions.PointFloat(-rect.Width, 0), angle);
			m_aRotatingCornerCandidates[3][3] = Axes.AxisRoundBase.RotatePoint(p0, ElvaRo.Common.InternalExtensions.InternalExtensions.LBC(rect) + new ElvaRo.RenderingDefinitions.PointFloat(-rect.Width, 0), angle);

			// First pass: the inner loop stops at the first corner outside the bounds, so
			// insideCount reaches 4 only when every corner of the candidate fits.
			for (var candidateIndex = 0; candidateIndex < m_aRotatingCornerCandidates.Length; candidateIndex++)
			{
				var corners = m_aRotatingCornerCandidates[candidateIndex];
				var insideCount = 0;
				for (var cornerIndex = 0; cornerIndex < corners.Length; cornerIndex++)
				{
					if ((m_Chart.rbjex - 1 <= corners[cornerIndex].X) && (corners[cornerIndex].X <= iCornerOffsetX) &&
					    (m_Chart.rbjey - 1 <= corners[cornerIndex].Y) && (corners[cornerIndex].Y <= iCornerOffsetY))
					{
						insideCount++;
					}
					else
					{
						break;
					}
				}
				if (4 == insideCount)
				{
					// Each candidate maps to a fractional anchor and a 4-unit margin that points
					// inward. Example: candidate 2 gives anchor (1,0) and margin (-4,4).
					switch (candidateIndex)
					{
						case 1:
							anchor = new ElvaRo.RenderingDefinitions.PointFloat(0, 0);
							d = new ElvaRo.RenderingDefinitions.PointFloat(dMargin, dMargin);
							break;
						case 2:
							anchor = new ElvaRo.RenderingDefinitions.PointFloat(1, 0);
							d = new ElvaRo.RenderingDefinitions.PointFloat(-dMargin, dMargin);
							break;
						case 3:
							anchor = new ElvaRo.RenderingDefinitions.PointFloat(1, 1);
							d = new ElvaRo.RenderingDefinitions.PointFloat(-dMargin, -dMargin);
							break;
						case 0:
						default:
							anchor = new ElvaRo.RenderingDefinitions.PointFloat(0, 1);
							d = new ElvaRo.RenderingDefinitions.PointFloat(dMargin, -dMargin);
							break;
					}
					// The rotation centre is the LBC of rect whatever candidate is chosen.
					rotationCenter = ElvaRo.Common.InternalExtensions.InternalExtensions.LBC(rect);
					return d;
				}
			}

			// Second pass. min holds the largest visible count so far and starts at 0, so a
			// candidate needs at least one visible pixel to be chosen. On equal counts the earlier
			// candidate is kept.
			int best = -1;
			int min = 0;
			for (var candidateIndex = 0; candidateIndex < m_aRotatingCornerCandidates.Length; candidateIndex++)
			{
				var corners = m_aRotatingCornerCandidates[candidateIndex];
				// Rotating corners 0 and 2 back by -angle gives the candidate's unrotated box.
				// Casting to int truncates its edges to whole pixels.
				var left = (int)Axes.AxisRoundBase.RotatePoint(p0, corners[0], -angle).X;
				var top = (int)Axes.AxisRoundBase.RotatePoint(p0, corners[0], -angle).Y;
				var right = (int)Axes.AxisRoundBase.RotatePoint(p0, corners[2], -angle).X;
				var bottom = (int)Axes.AxisRoundBase.RotatePoint(p0, corners[2], -angle).Y;
				var visibleCount = 0;
				// Tests each integer point of the box after rotating it forward. An 80x40 box
				// costs about 81x41 rotations per candidate.
				for (int x = left; x <= right; x++)
					for (int y = top; y <= bottom; y++)
					{
						var realPoint = Axes.AxisRoundBase.RotatePoint(p0, new ElvaRo.RenderingDefinitions.PointFloat(x, y), angle);
						if (realPoint.X >= m_Chart.rbjex && realPoint.X <= iCornerOffsetX && realPoint.Y >= m_Chart.rbjey && realPoint.Y <= iCornerOffsetY)
							visibleCount++;
					}
				if (visibleCount > min)
				{
					min = visibleCount;
					best = candidateIndex;
                }
			}


			if (-1 != best)
			{
				switch (best)
				{
					case 1:
						anchor = new ElvaRo.RenderingDefinitions.PointFloat(0, 0);
						d = new ElvaRo.RenderingDefinitions.PointFloat(dMargin, dMargin);
						break;
					case 2:
						anchor = new ElvaRo.RenderingDefinitions.PointFloat(1, 0);
						d = new ElvaRo.RenderingDefinitions.PointFloat(-dMargin, dMargin);
						break;
					case 3:
						anchor = new ElvaRo.RenderingDefinitions.PointFloat(1, 1);
						d = new ElvaRo.RenderingDefinitions.PointFloat(-dMargin, -dMargin);
						break;
					case 0:
					default:
						anchor = new ElvaRo.RenderingDefinitions.PointFloat(0, 1);
						d = new ElvaRo.RenderingDefinitions.PointFloat(dMargin, -dMargin);
						break;
				}
				rotationCenter = ElvaRo.Common.InternalExtensions.InternalExtensions.LBC(rect);
				return d;
			}
			else
			{
				// No candidate shows any pixel, so the placement of candidate 0 is used.
				anchor = new ElvaRo.RenderingDefinitions.PointFloat(0, 1);
				rotationCenter = ElvaRo.Common.InternalExtensions.InternalExtensions.LBC(rect);
				return new ElvaRo.RenderingDefinitions.PointFloat(dMargin, -dMargin);
			}
		}


		internal virtual void DrawHaircross(ElvaRo.RenderingEngine.IRenderingEngine engine) { }
		/// <summary>
		/// Draws whatever PrepareTrackingPoint built last, so that method must run first.
		/// </summary>
		internal virtual void DrawTrackingPoint(ElvaRo.RenderingEngine.IRenderingEngine engine)
		{
			engine.DrawWithDrawData(m_trackingPointDrawData);
		}
		/// <summary>
		/// Parts are drawn in this order: haircross, tracking point, labels, result table. The
		/// table is drawn only when it has groups or custom text rows.
		/// </summary>
		internal virtual void Render(ElvaRo.RenderingEngine.IRenderingEngine engine)
		{
			if (!m_bHasTrackedPoint)
				return;

			if (m_bShowHaircross)
				DrawHaircross(engine);
			if (m_bShowTrackingPoint)
				DrawTrackingPoint(engine);
			if (m_bShowLabels)
				DrawLabels(engine);
			if (m_bShowResultTable
				&& (0 < m_results.m_groups.Count || (null != m_results.m_textRows && 0 < m_results.m_textRows.Count)))
			{
				// An Outer border moves the table right and up by its thickness. Inner and None
				// leave the location as it is.
				var brdThick = (float)m_results.m_border.m_dWidth;
				ElvaRo.RenderingDefinitions.RectangleRD loc = m_resultTableRect;
				switch (m_results.m_border.m_style)
				{
					case BorderType.Outer:
						loc.X += brdThick;
						loc.Y -= brdThick;
						break;
					case BorderType.None:
						break;
					case BorderType.Inner:
						break;
				}
				// The placement search works in radians, while the engine draw calls below receive
				// the angle in degrees. loc0 receives the anchor and offset receives the rotation
				// centre.
				var combinedAngle = m_results.m_dRotateAngle;
				var combinedAngleRad = MathRoutines.DegreesAsRadians(combinedAngle);
				ElvaRo.RenderingDefinitions.PointFloat resultPos = GetResultTablePlacement(combinedAngleRad, ref loc, out ElvaRo.RenderingDefinitions.PointFloat loc0, out ElvaRo.RenderingDefinitions.PointFloat offset);

				// The background rectangle is moved left by half its width, down by half its
				// height, and then by the margin. Example: loc (100,160,80,40) with margin (4,-4)
				// gives a position of (64,176).
				var backgroundUnadjustedPosition = loc;
				backgroundUnadjustedPosition.X -= backgroundUnadjustedPosition.Width / 2;
				backgroundUnadjustedPosition.Y += backgroundUnadjustedPosition.Height / 2;
				backgroundUnadjustedPosition.Location += resultPos;
				// The GDI engine draws the background with RenderBorderedFill, and every other
				// engine uses FillShape.
				if (engine is global::ElvaRo.RenderingEngines.Gdi.RenderingEngineGDI) m_Chart.RenderBorderedFill(backgroundUnadjustedPosition, loc0.ToChartType(), m_results.m_backGround, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, combinedAngle, m_results.m_border.m_style, brdThick, m_results.m_border.m_color1, m_results.m_border.m_color2);
				else m_Chart.FillShape(backgroundUnadjustedPosition, loc0.ToChartType(), m_results.m_backGround, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, combinedAngle, m_results.m_border.m_style, brdThick, m_results.m_border.m_color1, m_results.m_border.m_color2, false);

                // Content origin: X moves left by anchor.X times the width, Y moves down by (1 -
                // anchor.Y) times the height, then padding is added. With anchor (0,1) only the
                // padding applies.
                var start = loc.Location;
				start.X -= loc0.X * loc.Width;
				start.Y += (1.0f - loc0.Y) * loc.Height;
                start.X += (float)m_results.m_padding.Left;
                start.Y += (float)m_results.m_padding.Top;

                var pos = start;

                var origin = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
				// The height of a sample string in the data row font is the line step used for
				// custom text rows.
				var buf = engine.MeasureString(tawgm.rbqwg(55958), m_results.m_dataRowRenderFont);
				var singleHeight = buf.Height;

				// Custom text rows replace the group table. The method returns after drawing them,
				// so groups are never drawn in this case.
				if (null != m_results.m_textRows && 0 < m_results.m_textRows.Count)
				{
					ElvaRo.RenderingDefinitions.ColorRD fontColor = m_results.m_textColor;
					// Each indicator bar is as wide as the table and a quarter of a line tall.
					var csSize = new SizeFloat(loc.Width, singleHeight / 4);
					start.Y += 2;
					pos.Y = start.Y;
					foreach (var cs in m_results.m_textRows)
					{
						// Rows with empty text are skipped entirely, including their colour
						// indicator.
						if (!string.IsNullOrEmpty(cs.Item2))
						{

							var clickedNode = cs.Item1;
							if (m_bShowColorIndicator)
							{
								pos.Y = start.Y;
								// Every drawn position goes through the same steps: it is rotated
								// around the rotation centre by the table angle, then shifted by
								// the margin, so the whole table turns as one piece. Padding is
								// subtracted here to cancel the padding already added to start.
								ElvaRo.RenderingDefinitions.PointFloat colPos = new ElvaRo.RenderingDefinitions.PointFloat(start.X + loc.Width / 2 - (float)m_results.m_padding.Left, start.Y - (float)m_results.m_padding.Top);
								Axes.AxisRoundBase.RotatePoint(offset, ref colPos, combinedAngleRad);
								colPos += resultPos;
                                ElvaRo.RenderingDefinitions.ColorRD colorIndicatorColor = GetColorIndicatorColor(clickedNode);
								engine.DrawRotatedRectBordered(origin, colPos, csSize.ToRenderingType(), colorIndicatorColor, colorIndicatorColor, ElvaRo.RenderingDefinitions.Direction.None, combinedAngle, ElvaRo.RenderingDefinitions.BorderType.None, 0, colorIndicatorColor, colorIndicatorColor);
								start.Y += csSize.Height;
							}
							if (m_results.m_bUseSeriesTitleColor)
								fontColor = GetSeriesTitleColor(clickedNode);

							// Splits on the environment newline and three other separators from
							// the lookup. Empty pieces are not drawn, but they still advance one
							// line, so blank lines keep their space.
							foreach (var rb in cs.Item2.Split(new string[] { Environment.NewLine, tawgm.rbqwg(55964), tawgm.rbqwg(55967), tawgm.rbqwg(55961) }, StringSplitOptions.None))
							{
								if (!string.IsNullOrEmpty(rb))
								{
									var size = engine.MeasureString(rb, m_results.m_dataRowRenderFont);
									// Text is centre-aligned, so the position handed to the engine
									// is the centre of the measured text.
									pos = start + new ElvaRo.RenderingDefinitions.PointFloat(size.Width / 2, singleHeight / 2);
									Axes.AxisRoundBase.RotatePoint(offset, ref pos, combinedAngleRad);
									pos += resultPos;
									ElvaRo.RenderingDefinitions.RectangleRD rcBB = new ElvaRo.RenderingDefinitions.RectangleRD();
                                    using (var dd = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(this, null, rb, pos,
										m_results.m_dataRowRenderFont,
										fontColor,
										global::ElvaRo.RenderingDefinitions.Alignment.Center,
                                        global::ElvaRo.RenderingDefinitions.Alignment.Center,
                                        combinedAngle,
										ref rcBB))
                                    {
                                        engine.DrawRotatedString(dd);
                                    }
								}
								start.Y += singleHeight;
							}
							pos.Y = start.Y;
						}
					}
					return;
				}

				// Groups are stacked vertically. Each group starts at the same X, and start.Y
				// grows through titles, gaps and rows.
				float columnX = start.X;
				for (int columnIndex = 0; columnIndex < m_results.m_groups.Count; columnIndex++)
				{
					var column = m_results.m_groups[columnIndex];
					ElvaRo.RenderingDefinitions.RectangleRD colLoc = column.TitleRect;
					colLoc.X = columnX;
					colLoc.Y = start.Y;
					// The title spans the table width minus the left and right padding.
					colLoc.Width = (float)(loc.Width - m_results.m_padding.Left - m_results.m_padding.Right);
					ElvaRo.RenderingDefinitions.ColorRD columnFontColor = ElvaRo.RenderingDefinitions.ColorRD.Transparent;
					if (m_results.m_bUseSeriesTitleColor)
						columnFontColor = GetSeriesTitleColor(column.Owner);
					else
						columnFontColor = m_results.m_textColor;
					pos = colLoc.Location + new ElvaRo.RenderingDefinitions.PointFloat(colLoc.Width / 2, colLoc.Height / 2);
					Axes.AxisRoundBase.RotatePoint(offset, ref pos, combinedAngleRad);
					pos += resultPos;
					var indicatorSize = new SizeFloat(loc.Width, colLoc.Height / 4);
					if (m_bShowColorIndicator)
					{
						ElvaRo.RenderingDefinitions.PointFloat colPos = new ElvaRo.RenderingDefinitions.PointFloat(start.X + loc.Width / 2 - (float)m_results.m_padding.Left, start.Y - (float)m_results.m_padding.Top);
						Axes.AxisRoundBase.RotatePoint(offset, ref colPos, combinedAngleRad);
						colPos += resultPos;
						ElvaRo.RenderingDefinitions.ColorRD colorIndicatorColor = GetColorIndicatorColor(column.Owner);
						engine.DrawRotatedRectBordered(origin, colPos, indicatorSize.ToRenderingType(), colorIndicatorColor, colorIndicatorColor, ElvaRo.RenderingDefinitions.Direction.None, combinedAngle, ElvaRo.RenderingDefinitions.BorderType.None, 0, colorIndicatorColor, colorIndicatorColor);
						// A 2-unit gap separates the indicator from the title.
						start.Y += 2;
					}
					start.X = columnX;
					pos = start + new ElvaRo.RenderingDefinitions.PointFloat(colLoc.Width / 2, colLoc.Height / 2);
					Axes.AxisRoundBase.RotatePoint(offset, ref pos, combinedAngleRad);
					pos += resultPos;
					float titleHeight = colLoc.Height;
					var textData = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(this, null, column.Title, pos, m_results.m_titleRenderFont, columnFontColor, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, combinedAngle, ref colLoc);
					textData.m_rectFTextMeasured = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
					engine.DrawRotatedString(textData);
					// colLoc went by ref into the draw item, so its height is restored before it
					// is used for the bottom edge and for advancing start.Y.
					colLoc.Height = titleHeight;
					float titleBottom = colLoc.Bottom;
					start.Y += colLoc.Height;
					// When IsSameAsNext is true for this group, its rows and separators are not
					// drawn. Only the indicator height is added, and only if indicators are shown.
					if (!m_results.IsSameAsNext(columnIndex))
					{
						float localOffset = columnX;
						float maxVal = column.FirstColumnWidth;
						foreach (var record in column.Rows)
						{
							// Each row starts with a 2-unit gap. Its title is drawn 4 units in
							// from the group X, and its values follow after FirstColumnWidth, each
							// one a further ValueOffset + 4 along. Example: group X 10 and
							// FirstColumnWidth 50 put the title at 14 and the first value at 68 +
							// ValueOffset.
							start.Y += 2;
							localOffset = start.X;
							start.X = localOffset + 4;
							var size = engine.MeasureString(record.Title, m_results.m_dataRowRenderFont);
							pos = start + new ElvaRo.RenderingDefinitions.PointFloat(size.Width / 2, size.Height / 2);
							Axes.AxisRoundBase.RotatePoint(offset, ref pos, combinedAngleRad);
							pos += resultPos;
							textData = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(this, null, record.Title, pos, m_results.m_dataRowRenderFont, columnFontColor, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, combinedAngle, ref size);
							engine.DrawRotatedString(textData);
							start.X += maxVal;
							for (int valueIndex = 0; valueIndex < record.Values.Count; valueIndex++)
							{
								size = engine.MeasureString(record.Values[valueIndex], m_results.m_dataRowRenderFont);
								start.X += ResultTable.ValueOffset + 4;
								pos = start + new ElvaRo.RenderingDefinitions.PointFloat(size.Width / 2, size.Height / 2);
								Axes.AxisRoundBase.RotatePoint(offset, ref pos, combinedAngleRad);
								pos += resultPos;
								textData = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(this, null, record.Values[valueIndex], pos, m_results.m_dataRowRenderFont, columnFontColor, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, combinedAngle, ref size);
								engine.DrawRotatedString(textData);
							}
							start.Y += record.Height;
							// X is reset to the group start so the next row lines up.
							start.X = localOffset;
						}

						// The vertical separator runs from the title bottom to the last row, after
						// the first column and one ValueOffset. It is drawn with half the border
						// width.
						localOffset += maxVal + ResultTable.ValueOffset;
						var lineStart = new ElvaRo.RenderingDefinitions.PointFloat(localOffset, titleBottom);
						var lineEnd = new ElvaRo.RenderingDefinitions.PointFloat(localOffset, start.Y);
						Axes.AxisRoundBase.RotatePoint(offset, ref lineStart, combinedAngleRad);
						Axes.AxisRoundBase.RotatePoint(offset, ref lineEnd, combinedAngleRad);
						lineStart += resultPos;
						lineEnd += resultPos;
						engine.DrawPolyLine(new ElvaRo.RenderingDefinitions.PointFloat[] { lineStart, lineEnd }, (float)(brdThick / 2d), ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, m_results.m_border.m_color1.Color, ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);
						// The horizontal separator is drawn under every group except the last.
						if (1 < m_results.m_groups.Count && columnIndex < m_results.m_groups.Count - 1)
						{
							lineStart = new ElvaRo.RenderingDefinitions.PointFloat(colLoc.X, start.Y);
							lineEnd = new ElvaRo.RenderingDefinitions.PointFloat(colLoc.Right, start.Y);
							Axes.AxisRoundBase.RotatePoint(offset, ref lineStart, combinedAngleRad);
							Axes.AxisRoundBase.RotatePoint(offset, ref lineEnd, combinedAngleRad);
							lineStart += resultPos;
							lineEnd += resultPos;
							engine.DrawPolyLine(new ElvaRo.RenderingDefinitions.PointFloat[] { lineStart, lineEnd }, (float)(brdThick / 2d), ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, m_results.m_border.m_color1.Color, ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);
						}
					}
					else if (m_bShowColorIndicator)
					{
						start.Y += indicatorSize.Height;
					}
				}
			}
		}

		/// <summary>
		/// Creates the list when it is missing, so the custom rows have a target afterwards, and
		/// then empties it.
		/// </summary>
		internal void ClearCustomResults()
		{
			if (null == m_results.m_textRows)
				m_results.m_textRows = new List<Tuple<ChartNode, string>>();
			m_results.m_textRows.Clear();
		}
		#region Dispose
		/// <summary>
		/// With disposing true, every owned object is disposed, and the tracking style deletes its
		/// bitmaps first. The fields are set to null in both cases before the base class runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (null != m_trackingPointStyle)
				{
					m_trackingPointStyle.DeleteBitmaps();
					m_trackingPointStyle.Dispose();
				}
				if (null != m_labelBorderStyle)
					m_labelBorderStyle.Dispose();
				if (null != m_labelFill)
					m_labelFill.Dispose();
				if (null != m_labelFont)
					m_labelFont.Dispose();
				if (null != m_results)
					m_results.Dispose();
				if (null != m_drawData)
					m_drawData.Dispose();
				if (null != m_trackingPointDrawData)
					m_trackingPointDrawData.Dispose();
			}
			m_trackingPointStyle = null;
			m_labelBorderStyle = null;
			m_labelFill = null;
			m_labelFont = null;
			m_results = null;
			m_drawData = null;
			m_trackingPointDrawData = null;
			base.Dispose(disposing);
		}
		#endregion
		#region Deserialization
		/// <summary>
		/// m_labelFontRD is not serialized, so it is rebuilt from the restored font. Nothing is
		/// drawn until the next UpdateTracking.
		/// </summary>
		[OnDeserialized()]
		private void OnDeserialized(StreamingContext context)
		{
			m_labelFontRD = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(m_labelFont);
			m_bHasTrackedPoint = false;
		}
		#endregion
		#region ToString
		/// <summary>
		/// Returns fixed text from the lookup, the same for every instance.
		/// </summary>
		public override string ToString()
		{
			return tawgm.rbqwg(1180);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Unlike the Show properties, this setter and RealTimeTracking store the value without
		/// raising a property change.
		/// </summary>
		[Description("Automatically snaps to the nearest point in any direction.")]
		public bool SnapToNearestDataPoint
		{
			get { return m_bSnapToNearestDataPoint; }
			set { m_bSnapToNearestDataPoint = value; }
		}
		[Description("Increases performance in real-time applications by updating the cursor less frequently.")]
		public bool RealTimeTracking
		{
			get { return m_bRealtimeTracking; }
			set { m_bRealtimeTracking = value; }
		}
		[Description("Shows or hides the axis labels.")]
		public bool ShowLabels
		{
			get { return m_bShowLabels; }
			set { m_bShowLabels = value; OnPropertyChanged(this, this, 0, tawgm.rbqwg(54953)); }
		}
		[Description("Shows or hides the color indicator above the result table.")]
		public bool ShowColorIndicator
		{
			get { return m_bShowColorIndicator; }
			set { m_bShowColorIndicator = value; OnPropertyChanged(this, this, 0, tawgm.rbqwg(54956)); }
		}
		[Description("Shows or hides Tag indicator in the result table.")]
		public bool ShowTag
		{
			get { return m_bShowTag; }
			set { m_bShowTag = value; OnPropertyChanged(this, this, 0, tawgm.rbqwg(54716)); }
		}
		[Description("Tag field name in the result table if ShowTag is enabled.")]
		public string StrTag
		{
			get { return m_strTag; }
			set { m_strTag = value; OnPropertyChanged(this, this, 0, tawgm.rbqwg(54718)); }
		}
		[Description("Shows or hides the tracking point.")]
		public bool ShowTrackingPoint
		{
			get { return m_bShowTrackingPoint; }
			set { m_bShowTrackingPoint = value; OnPropertyChanged(this, this, 0, tawgm.rbqwg(54985)); }
		}
		[Description("Shows or hides the haircross lines.")]
		public bool ShowHaircrossLines
		{
			get { return m_bShowHaircross; }
			set { m_bShowHaircross = value; OnPropertyChanged(this, this, 0, tawgm.rbqwg(54990)); }
		}
		[Description("Shows or hides the result table.")]
		public bool ShowResultTable
		{
			get { return m_bShowResultTable; }
			set { m_bShowResultTable = value; OnPropertyChanged(this, this, 0, tawgm.rbqwg(55014)); }
		}
		[Description("Label font.")]
		public WpfFont LabelFont
		{
			get
			{
				return m_labelFont;
			}
			set
			{
				// Goes through SetLabelFont, so a different previous font is disposed and the
				// rendering font is refreshed before the change is announced.
				SetLabelFont(value);
				OnPropertyChanged(this, this, 0, tawgm.rbqwg(55084));
			}
		}
		[Description("Customization options for the result table.")]
		public ResultTable Results
		{
			get { return m_results; }
			set
			{
				// The previous table is disposed if it is a different object, and the assigned
				// table is used directly.
				SetResults(value);
				OnPropertyChanged(this, this, 0, tawgm.rbqwg(54710)); ;
			}
		}
		[Description("DataCursor Visible state.")]
		public bool Visible
		{

			get
			{
				return m_bVisible;
			}
			set
			{
				// Routed through the virtual SetVisible, so derived cursors can react and a
				// notification is raised only on a real change.
				SetVisible(value);
			}
		}
		#endregion
	}
}
