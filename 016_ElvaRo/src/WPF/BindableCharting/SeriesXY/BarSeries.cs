using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Markup;
using System.Runtime.InteropServices;
using ElvaRo;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.DataCursor;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Views.ViewPolar;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
    /// <summary>
    /// Bars series present the data as vertical column(s).
    /// </summary>
    [Serializable]
    [Description("Bars series present the data as vertical column(s).")]
    public class BarSeries : SeriesBaseXY, IDataCursor<PointDouble2D>
    {
        #region --- Runtime characteristics ---

        #region --- Executable code ---

        #region Properties

        #region Dependent

        #region public

        /// <summary>
        /// Values count stored in the Values array.
        /// </summary>
        [Description("Values count stored in the Values array.")]
        public int ValuesCount { get { return m_aValues.Length; } }

        #endregion

        #endregion

        #region IDataCursor implementation

        /// <summary>
        /// DataCursor computation
        /// </summary>
        PointDouble2D IDataCursor<PointDouble2D>.GetNearestDataPoint(PointFloat point, DataCursor.DataCursor dataCursor, 
			out PointFloat highlightPoint, out float distSquared)
        {
            // Outputs start as "no hit": NaN highlight and the largest squared distance, so a
            // caller comparing several series never picks this one unless a bar was actually
            // found.
            highlightPoint = new PointFloat(float.NaN, float.NaN);
            distSquared = float.MaxValue;

            // A null value array counts as no values; the check below then returns the NaN point.
            var pointCount = (m_aValues == null) ? 0 : m_aValues.Length;
            var segmentIndex = m_axisX.GetSweepPageIndexFromCoordinate(point.X);
            var pointOut = new PointDouble2D(double.NaN, double.NaN);

            // Early out leaves the NaN result: tracking off, hidden series, no values, or a cursor
            // X outside every X axis graph segment.
            if (!m_bEnableCursorTracking ||
                !m_bVisible ||
                m_aValues == null ||
                pointCount < 1 ||
                segmentIndex < 0) return pointOut;

			// The cursor X is truncated to a whole pixel to find the segment; a null segment also
			// returns the NaN result.
			AxisRange sx = m_axisX.GetAxisRangeOnPoint((int)point.X, 0, segmentIndex, true);
			if (sx == null) return pointOut;

			RectangleRD segmentRect = sx.DrawRectangle;
            // With stacked Y segments, the vertical range is narrowed to this series' own Y
            // segment, so bar edges outside it are clipped before measuring distance.
            if (m_bLimitYToStackSegment)
            {
                float segY, segH;
                m_axisY.GetGraphSegmentTopAndHeight(out segY, out segH);
                segmentRect.Y = segY;
                segmentRect.Height = segH;
            }

			// Stays at float.MaxValue until a bar edge is accepted, so the final test passes
			// whenever any bar contained the cursor.
			float bestDistSq = float.MaxValue;
			var bestHighlightPoint = new PointFloat(Single.NaN, Single.NaN);
			// Both axis values are read once up front; valueX drives the horizontal case and the
			// reported X of vertical bars, valueY drives the vertical case.
			m_axisX.CoordToValueNonDPI((int)point.X, out var valueX, false);
			m_axisY.CoordToValueNonDPI(point.Y, out var valueY);
			var isHorizontal = (m_owner as Views.ViewXY.ViewXY).m_barViewOptions.m_orientation == BarsOrientation.Horizontal;
			double bestValue = double.NaN;
			// Squared pixel distance from the cursor to the nearest bar edge seen so far, shared
			// by all bars so that only the single nearest edge wins.
			float bestRefCoord = float.MaxValue; // reference coordinate in the screen

			// check each bar rectangle
			int rectIndex = -1;
			// Only bars whose cross extent contains the cursor are tested; among them the bar with
			// the closest edge wins, and later bars win ties only if strictly closer.
			for (int i = 0; i < m_barRenderingData.m_rectangles.Count; i++)
			{
				var rect = m_barRenderingData.m_rectangles[i];

				// hit-test the interior of rect
				if (isHorizontal)
				{
					// Horizontal bars: the cursor must lie within the bar's vertical band, then
					// the left and right ends are compared along X.
					if (rect.Top <= point.Y && point.Y <= rect.Bottom)
					{
						// is it closer to left?
						var distLeft = rect.Left - point.X;
						// Squared so the sign drops out: an edge 3 px left of the cursor and one 3
						// px right both score 9.
						distLeft *= distLeft;
						var isClosest = false;
						if (distLeft < bestRefCoord)
						{
							bestRefCoord = distLeft;
							isClosest = true;
						}

						// is it closer to right?
						var distRight = rect.Right - point.X;
						distRight *= distRight;
						if (distRight < bestRefCoord)
						{
							bestRefCoord = distRight;
							isClosest = true;
						}

						// will become the value that will be computed later on
						if (isClosest)
						{
							rectIndex = i;
							// Snaps to whichever end of the bar is nearer in value: the base level
							// or the bar's reference value. Example: base 0, value 10, cursor at 7
							// gives 10; cursor at 2 gives 0.
							if (Math.Abs(valueX - BaseLevel) < Math.Abs(valueX - m_barRenderingData.m_values[i]))
								bestValue = BaseLevel;
							else bestValue = m_barRenderingData.m_values[i];
							// Only X is set here; the highlight Y is taken from the cursor once
							// the winner is known.
							bestHighlightPoint.X = m_axisX.ValueToCoordNonDPI(bestValue);
						}
					}
				}
				else 
				{
					// Vertical bars: the cursor must lie within the bar's horizontal span, then
					// the top and bottom edges are compared along Y.
					if (rect.Left <= point.X && point.X <= rect.Right)
					{
						// visible part
						var rectTop = rect.Top;
						var rectBottom = rect.Bottom;
						// Clip the measured edges to the stack segment so a bar running past its
						// segment is judged by its visible part.
						if (m_bLimitYToStackSegment)
						{
							if (rectTop < segmentRect.Y) rectTop = segmentRect.Y;
							if (segmentRect.Bottom < rectBottom) rectBottom = segmentRect.Bottom;
						}

						// is it closer to top?
						var distTop = rectTop - point.Y;
						distTop *= distTop;
						var isClosest = false;
						if (distTop < bestRefCoord)
						{
							bestRefCoord = distTop;
							isClosest = true;
						}

						// is it closer to bottom?
						var distBottom = rectBottom - point.Y;
						distBottom *= distBottom;
						if (distBottom < bestRefCoord)
						{
							bestRefCoord = distBottom;
							isClosest = true;
						}

						// will become the value that will be computed later on
						if (isClosest)
						{
							rectIndex = i;
							// Same snap as the horizontal case, but on the Y value: base level or
							// bar value, whichever is nearer to the cursor.
							if (Math.Abs(valueY - BaseLevel) < Math.Abs(valueY - m_barRenderingData.m_values[i]))
								bestValue = BaseLevel;
							else bestValue = m_barRenderingData.m_values[i];
							bestHighlightPoint.Y = m_axisY.ValueToCoordNonDPI(bestValue);
						}
					}
				}
			}
            
			// rectIndex is still -1 when no bar contained the cursor; the outputs then stay NaN
			// and distSquared stays float.MaxValue.
			if (0 <= rectIndex && bestRefCoord < bestDistSq)
			{
				bestDistSq = bestRefCoord;
				if (isHorizontal)
				{
					// Horizontal: X is the snapped bar value and Y follows the cursor position.
					pointOut.X = bestValue;
					bestHighlightPoint.Y = point.Y;
					m_axisY.CoordToValueNonDPI(bestHighlightPoint.Y, out var val);
					pointOut.Y = val;
				}
				else
				{
					// Vertical: X follows the cursor and Y is the snapped bar value; the highlight
					// point sits on the chosen edge directly above or below the cursor.
					bestHighlightPoint.X = point.X;
					pointOut.X = valueX;
					pointOut.Y = bestValue;
				}
			}
			// distSquared is never updated from bestDistSq, so it stays float.MaxValue even on a
			// hit.
			highlightPoint = bestHighlightPoint;
            return pointOut;
        }

        #endregion

        #endregion

        #region --- Event management ---

		/// <summary>
		/// Data point collection has changed. 
		/// </summary>
		internal void RaiseOldDataDroppedEvent(double minX, double droppedBeforeX)
		{
			// The event args are built only when a handler is attached, so dropping data costs
			// nothing otherwise.
			if (OldDataDropped != null)
			{
				var args = new OldDataDroppedBarSeriesEventArgs();
				args.DroppedBeforeX = droppedBeforeX;
				args.ExistingDataPointMinX = minX;
				args.Series = this;

				OldDataDropped(this, args);
			}
		}

		/// <summary>
		/// Occurs when old data points have been dropped.
		/// </summary>
		[Description("The delegate to use for handlers that receive the OldDataDropped event.")]
		public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedBarSeriesEventArgs e);

		/// <summary>
		/// Occurs when old data points have been dropped.
		/// </summary>        
		[Description("Occurs when old data points have been dropped.")]
		[field: NonSerialized]
		public event OldDataDroppedEventHandler OldDataDropped;

        #endregion

        #endregion

        #region UserInterface

		#region --- Fields ---

		#region Static

		/// <summary>
		/// Clear resets to an array of this length rather than null, so Length-based code keeps
		/// working after a clear.
		/// </summary>
		const int ciValuesInitialSize = 0;

		#endregion

		#region Dynamic
		Color m_colorBorderUI;
		internal bool m_bValuesCreatedByDesignerRandomizer;
		
		#endregion

		#endregion

		#region --- Properties ---

		#region public

		/// <summary>
		/// Series title.
		/// </summary>
		[Description("Series title.")]
		public SeriesTitle Title 
		{
			get { return m_title; }
			set
			{
				SetTitle(value);
				InvalidateChart(ChartNodePropertyEvent.General);
			}
		}
        /// <summary>
        /// Fill.
        /// </summary>
		[Description("Fill.")]
		public Fill Fill 
		{ 
			get { return m_fill; }
			set
			{
				SetFill(value);
				// A fill change raises a values-count change as well as a color change, so bar
				// draw data is rebuilt, not only recolored.
				InvalidateChart(ChartNodePropertyEvent.ValuesCountChange | ChartNodePropertyEvent.ColorChange);
			}
		}
        /// <summary>
        /// Bar labels style.
        /// </summary>
		[Description("Bar labels style.")]
		public BarLabelsStyle LabelStyle
		{
			get { return m_labelStyle; }
			set
			{
				SetBarValueLabelsStyle(value);
				InvalidateChart(ChartNodePropertyEvent.General);
			}
		}
        /// <summary>
        /// Border width.
        /// </summary>
		[Description("Border width.")]
		public double BorderWidth 
		{ 
			get { return m_dBorderWidth; } 
			set
			{
				// Clamps to 0..10 instead of throwing; for example 25 is stored as 10.
				double BorderWidthMin = 0;
				double BorderWidthMax = 10; 

				if (value < BorderWidthMin) value = BorderWidthMin;
				if (value > BorderWidthMax) value = BorderWidthMax;

				m_dBorderWidth = value;

				InvalidateChart(ChartNodePropertyEvent.ValuesCountChange | ChartNodePropertyEvent.ColorChange);
			}
		}
        /// <summary>
        /// Border color.
        /// </summary>
		[Description("Border color.")]
		public Color BorderColor 
		{ 
			get { return m_colorBorderUI; } 
			set
			{
				SetBorderColor(value);
				InvalidateChart(ChartNodePropertyEvent.ValuesCountChange | ChartNodePropertyEvent.ColorChange);
			}
		}
        /// <summary>
        /// Shadow below the bar.
        /// </summary>
		[Description("Shadow below the bar.")]
		public Shadow Shadow 
		{ 
			get { return m_shadow; }
			set
			{
				SetShadow(value);
				InvalidateChart(ChartNodePropertyEvent.General);
			}
		}
        /// <summary>
        /// Series values.
        /// </summary>
		[Description("Series values.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BarSeriesValue[] Values 
		{ 
			get { return m_aValues; }
			set
			{
				// Only the reference swap is locked; the array passed in is used as given, and
				// null is accepted.
				lock (m_lockValues)
				{
					m_aValues = value;
				}
				// Values set through the property are user data, so the designer-randomizer flag
				// is cleared.
				m_bValuesCreatedByDesignerRandomizer = false;
				InvalidateChart(ChartNodePropertyEvent.ValuesCountChange);
			}
		}
        /// <summary>
        /// Bar thickness in pixels.
        /// </summary>
        [Description("Bar thickness in pixels.")]
		public int BarThickness
		{
			get { return m_iBarThickness; }
			set
			{
				// Values below 1 are raised to 1, so a bar is always at least one pixel thick.
				if (value < 1) value = 1;
				m_iBarThickness = value;
				InvalidateChart(ChartNodePropertyEvent.ValuesCountChange);
			}
		}
        /// <summary>
        /// Base level value.
        /// </summary>
		[Description("Base level value.")]
		public double BaseLevel
		{
			get { return m_dBaseLevel; }
			set
			{
				m_dBaseLevel = value;
				InvalidateChart(ChartNodePropertyEvent.ValuesCountChange);
			}
		}
        /// <summary>
        /// Cursor tracking enabled.
        /// </summary>
		[Description("Cursor tracking enabled.")]
		public bool CursorTrackEnabled
		{
			get { return m_bEnableCursorTracking; }
			set
			{
				m_bEnableCursorTracking = value;
				InvalidateChart(ChartNodePropertyEvent.General);
			}
		}

		#endregion

		#endregion

        #region  ---Construction/destruction/cloning---

        public BarSeries() : base()
        {
            Construct();
        }

        public BarSeries(Views.ViewXY.ViewXY ownerView, AxisX axisX, AxisY axisY) : base(ownerView)
        {
			m_axisY = axisY;
			m_axisX = axisX;
			
			// The axes must be assigned before chart creation and Construct, which may rely on
			// them.
			UpdateAxisIndexes(ownerView);
            Construct();
        }

		internal override void ImplDispose(ChartNode obj)
		{
			if (m_bIsDisposedByOwner && m_owner != null && m_owner.Chart != null && m_owner.Chart.m_viewXY.m_listBarSeries != null)
			{
				m_owner.Chart.m_viewXY.m_listBarSeries.Remove((BarSeries)obj);
			}
        }        

        protected override void Construct()
		{
			base.Construct();
            
			// Draw data is created before the fill, shadow, labels and title, which attach to this
			// series.
			m_barRenderingData = new XYBarRenderingData(this);
			
			m_colorBorderUI = (m_colorBorder).ToPlatColor();

			CreateFill();
			CreateShadow();
			CreateBarValueLabelsStyle();
			CreateTitle();
		}

		private void CreateFill()
		{
			// Each Create method disposes any previous instance, so calling Construct again does
			// not leave the old sub-objects undisposed.
			if (m_fill != null) m_fill.Dispose();
			m_fill = new Fill(this);
			ChartTools.SetColorAndUpdateColorRD(ref m_fill.m_color, (DefaultColors.Bars).ToColorRD(), ref m_fill.m_colorUI);
			ChartTools.SetColorAndUpdateColorRD(ref m_fill.m_colorGradient, (DefaultColors.Bars).ToColorRD(), ref m_fill.m_colorGradientUI);
		}

        private void CreateShadow()
		{
			if (m_shadow != null) m_shadow.Dispose();
			m_shadow = new Shadow(this);
		}

		private void CreateBarValueLabelsStyle()
		{
			if (m_labelStyle != null) m_labelStyle.Dispose();
			m_labelStyle = new BarLabelsStyle(this);
		}

        protected override void CreateTitle()
		{
			base.CreateTitle();
			if (m_title != null) m_title.Dispose();
			m_title = new SeriesTitle(this);
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing == true)
            {
                // Background CSV loading is stopped before draw data is disposed, since the worker
                // could still be using it.
                if (m_barRenderingData != null) m_barRenderingData.Dispose();
				if (m_shadow != null) m_shadow.Dispose();
				if (m_title != null) m_title.Dispose();
				if (m_fill != null) m_fill.Dispose();
				if (m_labelStyle != null) m_labelStyle.Dispose();
                if (m_fillLegendIcon != null) m_fillLegendIcon.Dispose();
            }

            // References are nulled even when disposing is false, so later access fails clearly
            // instead of using released objects.
            m_aValues = null;
            m_barRenderingData = null;
			m_shadow = null;
			m_title = null;
			m_fill = null;
			m_labelStyle = null;
            m_fillLegendIcon = null;

            base.Dispose(disposing);
        }

		/// <summary>
		/// Postprocess deserialized object.
		/// </summary>
		/// <param name="context"></param>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
        {
			// Fields marked NonSerialized come back null after deserialization and must be rebuilt
			// here before any drawing or hit-testing.
			m_barRenderingData = new XYBarRenderingData(this);
			m_rects = new List<RectangleRD>();
			m_bValuesCreatedByDesignerRandomizer = false;

			// The render color is not serialized; it is rebuilt from the serialized WPF border
			// color.
			SetBorderColor(m_colorBorderUI);
        }

        #endregion

        #region  ---Interface implementation---

        internal override bool IsTitleShownInLegendBox(out string text)
		{
			text = m_title.m_strTitleText;
			return m_bShowInLegendBox;
        }
        
        internal override ColorRD GetTitleTextColor()
        {
			return m_title.m_color;
        }
        
        internal override string GetTitleText()
        {
			if (m_title == null) return "";
			return m_title.m_strTitleText;
        }

        internal override SeriesTitle GetTitle()
        {
			return m_title;
        }

        internal override bool SetSubNodeOwners(IChartNodeInt owner)
        {
            bool changed = base.SetSubNodeOwners(owner);
            // A missing shadow is treated as a series that was never constructed, so all
            // sub-objects are built fresh instead of re-attached.
            if (m_shadow == null)
            {
                Construct();
            }
            else
            {
                // Re-attaching reports whether any sub-object's owner changed.
                changed |= m_shadow.SetSubNodeOwners(this);
                if (m_fill != null) changed |= m_fill.SetSubNodeOwners(this);
                if (m_labelStyle != null) changed |= m_labelStyle.SetSubNodeOwners(this);
                if (m_title != null) changed |= m_title.SetSubNodeOwners(this);
            }
            return changed;
        }

        #endregion

        #region --- Member functions ---

        #region Property management functions

        /// <summary>
        /// Set title
        /// </summary>
        /// <param name="title">Title</param>
        private void SetTitle(SeriesTitle title)
		{
			SetTitle(ref m_title, title);
		}

        /// <summary>
        /// Set fill
        /// </summary>
        /// <param name="fill">Barseries fill</param>
		private void SetFill(Fill fill)
		{
			// Assigning the same fill again is a no-op; disposing it first would destroy the
			// object being kept.
			if (m_fill == fill) return;
			if ( m_fill != null) m_fill.Dispose();
			m_fill = fill;
			if (m_fill != null)
				m_fill.SetSubNodeOwners(this);
			else CreateFill();
		}

        /// <summary>
        /// Set barseries value label styles
        /// </summary>
        /// <param name="BarValuelabelstyle">Barseries value label style</param>
		private void SetBarValueLabelsStyle(BarLabelsStyle BarValuelabelstyle)
		{
			// There is no same-instance check here, so assigning the current style disposes it and
			// then re-attaches the disposed object.
			if ( m_labelStyle != null) m_labelStyle.Dispose();
			m_labelStyle = BarValuelabelstyle;
			if (m_labelStyle != null)
				m_labelStyle.SetSubNodeOwners(this);
			else CreateBarValueLabelsStyle();
		}

        /// <summary>
        /// Set shadow
        /// </summary>
        /// <param name="shadow">Shadow</param>
		private void SetShadow(Shadow shadow)
		{
			// The previous shadow is replaced without being disposed.
			m_shadow = shadow;
			if (m_shadow != null)
				m_shadow.SetSubNodeOwners(this);
			else CreateShadow();
        }

        #endregion

        #region Window interface

        #region Public

        #region Object model

        private void SetBorderColor(Color color)
		{
			m_colorBorderUI = color;
			m_colorBorder = (m_colorBorderUI).ToColorRD();
        }

        #region Multiple value management

        #region Method

        /// <summary>
        /// Clear all values
        /// </summary>

        public override void Clear()
        {
            // The new array is created under the lock so readers never see a null array.
            lock (m_lockValues) m_aValues = new BarSeriesValue[ciValuesInitialSize];      
            InvalidateChart(ChartNodePropertyEvent.ValuesCountChange);
        }
		
		/// <summary>
		/// Compare two BarSeriesValues values on the basis of Value.
		/// Used for ascending sort.
		/// </summary>
        /// <param name="val1">First value to compare</param>
        /// <param name="val2">Second value to compare</param>
		/// <returns>Result of comparison</returns>
		internal int CompareBarSeriesValueAsc(BarSeriesValue val1,BarSeriesValue val2)
		{
			// NaN compares neither less nor equal, so it is ranked as greater in ascending order.
			if (val1.Value < val2.Value) return -1;
			else if (val1.Value == val2.Value) return 0;
			else return 1;
		}

		/// <summary>
		/// Compare two BarSeriesValue values on the basis of Value.
		/// Used for descending sort.
		/// </summary>
        /// <param name="val1">First value to compare</param>
        /// <param name="val2">Second value to compare</param>
		/// <returns>Result of comparison</returns>
		internal int CompareBarSeriesValueDesc(BarSeriesValue val1, BarSeriesValue val2)
		{
			if (val1.Value < val2.Value) return 1;
			else if (val1.Value == val2.Value) return 0;
			else return -1;
		}

		/// <summary>
		/// Free series draw data
		/// </summary>
		/// <param name="freeBuffers"></param>
		internal override void FreeDrawData(bool freeBuffers = false)
        {
            base.FreeDrawData(freeBuffers);

			if (m_title != null) m_title.FreeDrawData();

			if (m_barRenderingData != null)
				m_barRenderingData.Clear();
			if (m_rects != null)
				m_rects.Clear();
		}

        /// <summary>
        /// update m_rects pointer/struct with visible rectangles (m_rectangles)
        /// here to reduce complexity of the function IsPositionOver()
        /// </summary>
        internal void CopyRenderingRectsToMouseRectContainer(RectangleRD visibleSegmentRect)
        {
            // The visible rectangles are appended to m_rects without clearing it first; the list
            // is cleared elsewhere, in FreeDrawData.
            if (m_barRenderingData == null || m_barRenderingData.m_rectangles == null) return;

            foreach (RectangleRD rect in m_barRenderingData.m_rectangles)
            {
                // update segmentRect
                if (0 < visibleSegmentRect.Width) rect.GetVisibleXSegment(visibleSegmentRect);

                // Bars clipped down to zero width are left out, so IsPositionOver never matches
                // them.
                if (0 < rect.Width)
                    m_rects.Add(rect);
            }
        }

        /// <summary>
        /// Is mouse position over series
        /// </summary>
        /// <param name="x">X coordinate of the mouse</param>
        /// <param name="y">Y coordinate of the mouse</param>
        /// <param name="useDIP">if true, x and y will be presented in display independed pixels</param>
        /// <returns>True if x and y coordinates are over series, otherwise false.</returns>
        public override Boolean IsPositionOver(int x, int y, bool useDIP = false)
        {
            // The base check runs on the original coordinates, before any DIP conversion.
            if (!base.IsPositionOver(x, y, useDIP))
            {
                return false;
            }
            if (useDIP)
            {
                UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);
            }

            // Hit-testing uses the visible clipped rectangles; edges count as inside.
            if (m_rects != null && 0 < m_rects.Count)
            {
                foreach(RectangleRD rectangle in m_rects)
                {
                    if ((x >= rectangle.X) && (x <= rectangle.Right) && (y >= rectangle.Y) && (y <= rectangle.Bottom))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Check if the mouse is over the series
        /// </summary>
        /// <param name="x">X coordinate of the mouse</param>
        /// <param name="y">Y coordinate of the mouse</param>
        /// <param name="valueIndex">Index of the series value</param>
        /// <param name="useDIP">if true, x and y will be presented in display independed pixels</param>
        /// <returns>True if x and y coordinates are over series, otherwise false.</returns>
        public bool IsPositionOver(int x, int y, out int valueIndex, bool useDIP = false)
        {
            valueIndex = -1;
            if (!base.IsPositionOver(x, y, useDIP))
            {
                return false;
            }

            if (useDIP)
            {
                UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);
            }

            if (m_barRenderingData != null)
            {
                // Unlike the other overload, this one tests the unclipped draw rectangles and maps
                // a hit back through m_dataIndexs to an index in Values, since drawn
                // rectangles need not follow value order one to one.
                for (int j = 0; j < m_barRenderingData.m_rectangles.Count; j++)
                {
                    RectangleRD rectangle = m_barRenderingData.m_rectangles[j];
                    if ((x >= rectangle.X) && (x <= rectangle.Right) && (y>= rectangle.Y) && (y <= rectangle.Bottom))
                    {
                        valueIndex = m_barRenderingData.m_dataIndexs[j];
                        return true;
                    }
                }
            }
            return false;
        }

		/// <summary>
		/// Get bar rectangles
		/// </summary>
		/// <returns></returns>
		public RectangleXY[] GetBarRectangles()
		{
			if (m_barRenderingData != null)
			{
				// Coordinates are truncated to whole pixels. Returns null rather than an empty
				// array when there is no draw data.
				RectangleXY[] arr = new RectangleXY[m_barRenderingData.m_rectangles.Count];
				for (int i = 0; i < arr.Length; i++)
				{
					arr[i] = new RectangleXY((int)m_barRenderingData.m_rectangles[i].X, (int)m_barRenderingData.m_rectangles[i].Y,
						(int)m_barRenderingData.m_rectangles[i].Width, (int)m_barRenderingData.m_rectangles[i].Height);
				}
				return arr;
			}
			return null;
		}

		/// <summary>
		/// Remove rectangles
		/// </summary>
		/// <param name="position">Position of the rectangles</param>
		/// <param name="count">Cout of the rectangles</param>
		internal void RemoveFills(int position, int count)
		{
			int removedCount = count;
			// The count is limited to the list length, but position is not checked; a position
			// near the end can still go past it.
			if (m_barRenderingData.m_fills.Count < count) removedCount = m_barRenderingData.m_fills.Count;

			int removedIndex = position;
			for (int i = 0; i < removedCount; i++)
			{
				// Each removed rectangle is disposed before the range is taken out of the list.
				m_barRenderingData.m_fills[removedIndex++].Dispose();
			}

            m_barRenderingData.m_fills.RemoveRange(position, removedCount);
		}


		/// <summary>
		/// Load values from a CSV file.
		/// </summary>
		/// <param name="file">File path</param>
		/// <param name="separator">Separator</param>
		/// <returns>True if loading succeeded</returns>
		public override Boolean LoadFromCSV(String file, SeparatorCSV separator)
		{
			if (!ChartTools.FileReadyForAccess(file)) return false;

			char separatorValue1;
			char separatorValue2; 
			ChartTools.GetCSVSeparatorChars(separator, out separatorValue1, out separatorValue2);

			List<BarSeriesValue> dataPoints = new List<BarSeriesValue>();

			Boolean bOk = ChartTools.LoadFromCSVHelper(
				file, 
				separator,
				delegate(String line)
				{
					// Only the first separator splits fields, so a text field containing that
					// separator makes the line fail to load.
					String[] split = line.Split(new Char[] { separatorValue1 });
					if (split.Length != 3) return false; // only exact match with 3 parts is regarded a valid input line

					BarSeriesValue dataPoint = new BarSeriesValue();
					dataPoint.Location = ParseDouble(split[0]);
					dataPoint.Value = ParseDouble(split[1]);
					dataPoint.Text = split[2];
					// An empty data cursor rectangle marks the point as not yet placed on screen.
					dataPoint.m_rectDataCursor = RectangleRD.Empty;
					dataPoints.Add(dataPoint);

					return true;
				}
				).Item1;

			if (bOk)
			{
				// Assigning through Values takes the lock and notifies the chart; a failed load
				// leaves the existing values unchanged.
				Values = dataPoints.ToArray();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Delete value according to its index.
		/// </summary>
		/// <param name="valueIndex">Bar value position</param>
		/// <param name="invalidateChart">If true, the chart is notified of the change</param>
		/// <returns>true if removal succeeds</returns>
		public Boolean DeleteValue(int valueIndex, bool invalidateChart)
		{
			bool bOk = false;
			lock (m_lockValues)
			{
				// An out-of-range index leaves the values unchanged, but the chart is still
				// notified if invalidateChart is true.
				if (valueIndex >= 0 && valueIndex < m_aValues.Length)
				{
					Int32 iNewSize = m_aValues.Length - 1;
					BarSeriesValue[] aNewValues = new BarSeriesValue[iNewSize];

					System.Array.Copy(m_aValues, aNewValues, valueIndex);
					// Copies the tail that follows the removed item. Example: length 5, index 1
					// gives new size 4; copy one item, then items 2..4 into slots 1..3.
					System.Array.Copy(m_aValues, valueIndex + 1, aNewValues, valueIndex, iNewSize - valueIndex);

					m_aValues = aNewValues;
					bOk = true;
				}
			}
			if (invalidateChart)
				InvalidateChart(ChartNodePropertyEvent.ValuesCountChange);
			return bOk;
		}

		/// <summary>
		/// Save values to a CSV file.
		/// </summary>
		/// <param name="file">File path</param>
		/// <param name="separator">Separator</param>
		/// <returns>True if saving succeeded</returns>
		public override Boolean SaveToCSV(String file, SeparatorCSV separator)
		{
			Boolean bOk = false;

			// Creates the target folder if needed; an existing file is overwritten.
			ChartTools.SaveFileCreateFolder(file);

			// Write each line in the new file.
			using (StreamWriter textStream = File.CreateText(file))
			{
				// With a null value array the file is still created, empty and without a header,
				// and the result is true.
				if (m_aValues != null)
				{
					char separatorValue1;
					char separatorValue2;
					ChartTools.GetCSVSeparatorChars(separator, out separatorValue1, out separatorValue2);

					// Numbers use the second separator as the decimal mark so they do not clash
					// with the field separator.
					textStream.WriteLine("X" + separatorValue1 + "Y" + separatorValue1 + "Text"); //write header to file

					int count = m_aValues.Length;
					for (int i = 0; i < count; i++)
					{
						BarSeriesValue value = m_aValues[i];
						//Save point to file
						String values = String.Format("{0}{1}{2}{1}{3}", 
							ChartTools.FormatValueForCSV(value.Location, separatorValue2),
							separatorValue1, 
							ChartTools.FormatValueForCSV(value.Value, separatorValue2),
							value.Text);

						textStream.WriteLine(values);
					}
				}
				bOk = true;

				// No need to call textStream.Close() or textStream.Dispose() -- 
				// the using() block is syntactically equivalent to a .Dispose() call in
				// a try/catch block.
			}

			return bOk;
		}

        /// <summary>
        /// Returns an empty string.
        /// </summary>
        public override string ToString()
		{
			return "";
		}

        /// <summary>
        /// Add new value
        /// </summary>
        /// <param name="xValue">X coordinate of new point</param>
        /// <param name="yValue">Y coordinate of new point</param>
        /// <param name="text">Text of new point</param>
        /// <param name="invalidateChart">If true, the chart is notified of the change</param>
        /// <returns>Index of the new point</returns>
		public int AddValue(double xValue, double yValue, String text, bool invalidateChart)
		{
			lock (m_lockValues)
			{
				// A new array one longer is built on every add, so adding n points one at a time
				// copies O(n²) items.
				int iNewSize = m_aValues.Length + 1;
				BarSeriesValue[] aNewValues = new BarSeriesValue[iNewSize];

				System.Array.Copy(m_aValues, aNewValues, m_aValues.Length);
				//Add new data point to values
				aNewValues[iNewSize - 1].Location = xValue;
				aNewValues[iNewSize - 1].Value = yValue;
				aNewValues[iNewSize - 1].Text = text;

				m_aValues = aNewValues;
			}

            if (invalidateChart)
                InvalidateChart(ChartNodePropertyEvent.ValuesCountChange);
			// Read outside the lock, so a concurrent change can make the returned index differ
			// from where this value landed.
			return m_aValues.Length - 1;
        }

        /// <summary>
        /// Set series value
        /// </summary>
        /// <param name="valueIndex">Position of the bar value</param>
        /// <param name="xValue">X coordinate</param>
        /// <param name="yValue">Y coordinate</param>
        /// <param name="text">Text of bar value</param>
        /// <param name="invalidateChart">If true, the chart is notified of the change</param>
        /// <returns>True if the value was set</returns>
		public Boolean SetValue(int valueIndex, double xValue, double yValue, String text, bool invalidateChart)
		{
			Boolean bOk = false;
			lock (m_lockValues)
			{
				if (valueIndex >= 0 && valueIndex < m_aValues.Length)
				{
					m_aValues[valueIndex].Location = xValue;
					m_aValues[valueIndex].Value = yValue;
					m_aValues[valueIndex].Text = text;
					// The cached screen rectangle is reset so data cursor placement is recomputed
					// for the changed point.
					m_aValues[valueIndex].m_rectDataCursor = RectangleRD.Empty;
					bOk = true;
				}
			}
            if (invalidateChart)
                InvalidateChart(ChartNodePropertyEvent.ValuesCountChange);
			return bOk;
		}

		/// <summary>
		/// X value
		/// </summary>
		/// <param name="valueIndex">Index of series value</param>
		/// <returns></returns>
		public double GetXValue(int valueIndex)
		{
			// Out-of-range indexes return 0.0, which cannot be told apart from a stored zero.
			if (valueIndex >= 0 && valueIndex < m_aValues.Length) return m_aValues[valueIndex].Location;
			return 0.0;
		}

		/// <summary>
		/// Y value
		/// </summary>
		/// <param name="valueIndex">Index of series value</param>
		/// <returns></returns>
		public double GetYValue(int valueIndex)
		{
			if (valueIndex >= 0 && valueIndex < m_aValues.Length) return m_aValues[valueIndex].Value;
			return 0.0;
		}

		/// <summary>
		/// Text of series value
		/// </summary>
		/// <param name="valueIndex">Index of series value</param>
		/// <returns></returns>
		public String GetText(int valueIndex)
		{
			if (valueIndex >= 0 && valueIndex < m_aValues.Length) return m_aValues[valueIndex].Text;
			return "";
		}

		/// <summary>
		/// Reset m_rectDataCursor variable, which is used to determine the actual position in screen coordinates
		/// </summary>
		public override void InvalidateData()
        {
			for (int i = 0; i < m_aValues.Length; i++)
			{
				m_aValues[i].m_rectDataCursor = RectangleRD.Empty;
			}
			base.InvalidateData();
		}

        /// <summary>
        /// Sort data points 
        /// </summary>
        /// <param name="ascending">if true, sorting direction is ascending, otherwise sorting direction is descending</param>
        public void SortData(bool ascending)
        {
			// Values are split by sign: non-negative first, then negatives. The lists are sorted
			// with List.Sort, which does not keep equal values in their original order.
			if (m_aValues == null || m_aValues.Length < 1) return;
			int size = m_aValues.Length;
			List<BarSeriesValue> arrPlusValues = new List<BarSeriesValue>(size);
			List<BarSeriesValue> arrMinusValues = new List<BarSeriesValue>(size);

			for (int i = 0; i < size; i++)
			{
				if (m_aValues[i].Value < 0)
				{
					arrMinusValues.Add(m_aValues[i]);
				}
				else
				{
					arrPlusValues.Add(m_aValues[i]);
				}
			}

			if (ascending)
			{
				// Ascending puts the largest positives first and the most negative values last.
				// Example: {3,-1,5,-4} becomes {5,3,-1,-4}.
				arrPlusValues.Sort(CompareBarSeriesValueDesc);
				arrMinusValues.Sort(CompareBarSeriesValueAsc);
			}
			else
			{
				arrPlusValues.Sort(CompareBarSeriesValueAsc);
				arrMinusValues.Sort(CompareBarSeriesValueDesc);
			}

			List<BarSeriesValue> newValues = new List<BarSeriesValue>(size);
			newValues.AddRange(arrPlusValues);
			newValues.AddRange(arrMinusValues);

			// The array is replaced without the lock and without notifying the chart.
			m_aValues = newValues.ToArray();
		}

        /// <summary>
        /// Delete data points before certain point on X axis
        /// </summary>
        /// <param name="xValue">Delete all data points before this point on X axis</param>
        public void DeleteValuesBeforeX(double xValue)
		{
			lock (m_lockValues)
			{
				int size = m_aValues.Length;

				int i = 0;
				int deleteCounter = 0;
				for (i = 0; i < size; i++)
				{
					// Stops at the first point not before xValue, so this assumes Location
					// ascends; points out of order later in the array are kept.
					if(!(m_aValues[i].Location < xValue))
					{ 
						break;
					}
					deleteCounter += 1;
				}
				BarSeriesValue[] newValues = new BarSeriesValue[size - deleteCounter];

				// Example: locations {1,2,5,3}, xValue 4 drops two points and keeps {5,3}.
				System.Array.Copy(m_aValues, deleteCounter, newValues, 0, size - deleteCounter);
				
				m_aValues = newValues;
			}
		}

		#endregion

		#endregion

        #region Internal

        #region Properties

        internal override ColorRD GetDataCursorLabelColor()
        {
            return m_fill.m_color;
        }


        #endregion

        #endregion

        #endregion

		#endregion

		#endregion

		#endregion

		#endregion

		#endregion

		#region --- Data ---
		internal BarSeriesValueList m_aValues = new BarSeriesValue[0];

        /// <summary>
        /// Guards replacement of m_aValues; the element setters and the sort do not all use it.
        /// </summary>
        protected Object m_lockValues = new Object(); // lock object

		internal double m_dBorderWidth = 1.0;
		[NonSerialized]
		internal ColorRD m_colorBorder = ColorRD.FromArgb(128, ColorRD.Black);
		internal SeriesTitle m_title;
		internal Fill m_fill;
		internal BarLabelsStyle m_labelStyle;
		internal Shadow m_shadow;
		internal int m_iBarThickness = 40; // In pixels
		[NonSerialized]
		private List<RectangleRD> m_rects = new List<RectangleRD>();
		internal double m_dBaseLevel;
		[NonSerialized]
		internal XYBarRenderingData m_barRenderingData;
		/// <summary>Shadow rectangles of the bars; built and drawn by the chart (LightningChart.BarSeriesVertical).</summary>
		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData m_ddBarShadows;
		internal Fill m_fillLegendIcon;
		#endregion
	}
}
