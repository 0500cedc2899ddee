/*
 * Places an event marker on an XY series and computes where it is drawn, both from stored X/Y
 * values and from mouse drags. During a drag, SetItemDragPosition turns the pointer position into
 * axis values and keeps them in m_markerLastDragCoordinates. After the drag, HandleUserInteraction
 * turns the marker's pixel position back into values. SolveMarkerXYValuesByUserMovement then snaps
 * those values to the nearest series point for TrackSeries modes, and PositionChanged is raised.
 * At render time Solve turns the values into pixel coordinates and clears m_UIPendingChanges. The
 * axis references are copied from the owner series whenever one of these paths runs, so each path
 * works with the owner's current axes.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views.ViewXY;
using Shape = ElvaRo.RenderingDefinitions.RenderingDefsViewXY.Shape;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WPF.Charting.EventMarkers
{
	/// <summary>
	/// Event marker that can be attached to a series.
	/// </summary>
    [Serializable]
    [Description("Event marker that can be attached to a series.")]
    public class SeriesEventMarker : EventMarkerCommonBase<SeriesMarkerPointShapeStyle>
	{
        // Fields that this class reads and writes and that none of its files declared.
        internal int rbpij;

        // Fields that this class reads and writes and that none of its files declared.
        internal int m_PositionDragXOffset;
        /// <summary>
        /// Vertical drag offset added to the drag start in GetMarkerPosition and
        /// SetItemDragPosition; reset to zero when a HollowYAxis drag ends.
        /// </summary>
        internal int m_PositionDragYOffset;
        /// <summary>
        /// Set by HandleUserInteraction when a drag or state change needs a redraw, and cleared at
        /// the end of each successful Solve.
        /// </summary>
        internal bool m_UIPendingChanges;
        /// <summary>
        /// Last drag position in axis values, not pixels; kept in sync by the XValue/YValue setters
        /// while dragging and rewritten by Solve when not dragging.
        /// </summary>
        internal global::ElvaRo.WPF.Charting.PointDouble2D m_markerLastDragCoordinates;

		#region delegates for events

		/// <summary>
		/// The delegate to use for handlers that receive the PositionChanged event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the PositionChanged event.")]
		public delegate void PositionChangedEventHandler(object sender, PositionChangedSeriesEventMarkerEventArgs e);

		#endregion

		/// <summary>
		/// Event marker X or Y value has been changed.
		/// </summary>
		[Description("Event marker X or Y value has been changed.")]
		public event PositionChangedEventHandler PositionChanged;


		/// <summary>
		/// Null-argument constructor.
		/// </summary>
		public SeriesEventMarker() : base()
		{
			// Field initializers have already run, so m_enumVertPosition is AtYValue here and Init
			// picks the SizeAll drag cursor.
			Init();
		}

		/// <summary>
		/// User interface constructor.
		/// </summary>
		/// <param name="owner">Owner of this event marker.</param>
		public SeriesEventMarker(SeriesBaseXY owner) : base(owner)
		{
			// A null owner is accepted; the marker then has no axes until a later call copies them
			// from the parent series.
			if (owner != null)
			{ 
				m_axisX = owner.m_axisX;
				m_axisY = owner.m_axisY;
			}
			Init();
		}

		/// <summary>
		/// Creates a new instance of SeriesEventMarker with custom settings.
		/// </summary>
		public SeriesEventMarker(SeriesBaseXY owner, 
								 SeriesMarkerPointShapeStyle symbol, 
								 SeriesEventMarkerVerticalPosition verticalPos, 
								 double xValue, 
								 double yValue, 
								 Titles.EventMarkerTitle label) : base(owner)
		{
			if (owner != null)
			{ 
				m_axisX = owner.m_axisX;
				m_axisY = owner.m_axisY;
			}
			// Stored before Init so that Init chooses the drag cursor from the requested vertical
			// mode rather than the AtYValue default.
			m_enumVertPosition = verticalPos;
			Init();
			// The values are assigned after Init, so Init cannot overwrite them; they are plain
			// field writes that raise no PositionChanged event.
			m_dXValue = xValue;
			m_dYValue = yValue;

			// A label already held that differs from the argument is disposed before being
			// replaced. Passing the same instance keeps it alive, and a null argument leaves the
			// marker without a label.
			if (m_label != null && m_label != label)
			{
				m_label.Dispose();
			}
			this.m_label = label; 
			if (m_label != null)
			{
				// Reparenting ties the supplied label to this marker so that its changes reach
				// this owner.
				m_label.SetNewParent(this);
			}
			// Same replacement rule as for the label: a different existing symbol is disposed, the
			// new one is adopted and reparented.
			if (m_symbol != null && m_symbol != symbol)
			{
				m_symbol.Dispose();
			}
			this.m_symbol = symbol;
			if (m_symbol != null)
			{
				this.m_symbol.SetNewParent(this);
			}
		}

		/// <summary>
		/// Releases the drawing buffers.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			// The two coordinate buffers are released only on explicit disposal; finalizer-style
			// calls pass straight through to the base.
			if (disposing)
			{
				ArrayOpenGL.DisposeAOGL(m_axyCoordTop);
				ArrayOpenGL.DisposeAOGL(m_axyCoordBottom);
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Initialization.
		/// </summary>
		private void Init()
		{
			m_bVisible = true;

			// AtYValue markers can move both ways, so they get a four-way cursor; every other
			// vertical mode moves only horizontally, so it gets the east-west cursor.
			if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue)
			{
				m_cursorDragging = MouseCursors.SizeAll;
			}
			else
			{
				m_cursorDragging = MouseCursors.SizeWE;
			}
		}

		#region Methods

		/// <summary>
		/// Removes the given marker from the marker list of the owner series.
		/// </summary>
		internal override void rbriy(ChartNode sender)
		{
			// Removal happens only when dragging is enabled and the parent belongs to a chart. A
			// sender that is not a SeriesEventMarker makes the cast throw an InvalidCastException.
			if (this.m_enableDragMarker == true && this.m_Parent != null && this.m_Parent.Chart != null)
			{
				// PointLineSeriesBase is tested before BlockSeriesBase. Parents of any other type
				// keep their lists unchanged.
				if (this.m_Parent is PointLineSeriesBase && ((PointLineSeriesBase)this.m_Parent).m_listSeriesEventMarkers != null)
				{
					((PointLineSeriesBase)this.m_Parent).m_listSeriesEventMarkers.Remove((SeriesEventMarker)sender);
				}
				else if (this.m_Parent is BlockSeriesBase && ((BlockSeriesBase)this.m_Parent).m_listSeriesEventMarkers != null)
				{
					((BlockSeriesBase)this.m_Parent).m_listSeriesEventMarkers.Remove((SeriesEventMarker)sender);
				}
			}
		}

		/// <summary>
		/// A single PointShape is created lazily and reused. Each get copies the current symbol
		/// style onto it, so later style edits appear without rebuilding it. The getter reads
		/// m_symbol without a null check.
		/// </summary>
		internal override Views.ViewXY.PointShape ShapeInfo
		{
			get
			{
				if (m_shape == null)
				{
					m_shape = new Views.ViewXY.PointShape();
				}
				m_shape.m_bAntialiasing = m_symbol.m_bAntialiasing;
				m_shape.m_BitmapImage = m_symbol.m_bitmapImage;
				m_shape.m_iBitmapAlphaLevel = m_symbol.m_iBitmapAlphaLevel;
				m_shape.m_bUseImageSize = m_symbol.m_bUseImageSize;
				m_shape.m_color1 = m_symbol.m_color1RD;
				m_shape.m_color1UI = m_symbol.m_color1UI;
				m_shape.m_color2 = m_symbol.m_color2RD;
				m_shape.m_color2UI = m_symbol.m_color2UI;
				m_shape.m_color3 = m_symbol.m_color3RD;
				m_shape.m_color3UI = m_symbol.m_color3UI;
				m_shape.m_colorBitmapImageFallbackShape = m_symbol.m_colorBitmapImageFallbackShape;
				m_shape.m_colorBitmapImageTintUI = m_symbol.m_colorBitmapImageTintUI;
				m_shape.m_colorBorder = m_symbol.m_colorBorderRD;
				m_shape.m_colorBorderUI = m_symbol.m_colorBorderUI;
				m_shape.m_enumGradientFill = m_symbol.m_enumGradientFill;
				m_shape.m_enumLinearGradientDirection = m_symbol.m_enumLinearGradientDirection;
				m_shape.m_dAngle = m_symbol.m_dAngle;
				m_shape.m_dBodyThickness = m_symbol.m_dBodyThickness;
				m_shape.m_dBorderWidth = m_symbol.m_dBorderWidth;
				m_shape.m_dHeight = m_symbol.m_dHeight;
				m_shape.m_dWidth = m_symbol.m_dWidth;
				m_shape.m_fallbackShapeImage = m_symbol.m_fallbackShapeImage;
				m_shape.m_fallbackShapeImageBitmapSource = m_symbol.m_fallbackShapeImageBitmapSource;
				// The shape kind comes from GetShape rather than from a direct copy of
				// m_symbol.m_enumShape.
				m_shape.m_enumShape = GetShape();
				return m_shape;
			}
		}

		internal override Shape rbrms()
		{
			// Maps the symbol shape to the rendering shape enum. The HollowYAxis variants draw as
			// HollowBasic and HollowBasicActive, whose special hit test is in IsPositionOver, and
			// any unlisted value falls back to Rectangle. m_symbol must be non-null here.
			switch (m_symbol.m_enumShape)
			{
				case SeriesMarkerPointShape.Bitmap:
					return Shape.Bitmap;
				case SeriesMarkerPointShape.Circle:
					return Shape.Circle;
				case SeriesMarkerPointShape.Cross:
					return Shape.Cross;
				case SeriesMarkerPointShape.CrossAim:
					return Shape.CrossAim;
				case SeriesMarkerPointShape.Flag:
					return Shape.Flag;
				case SeriesMarkerPointShape.FlagLightning:
					return Shape.FlagLightning;
				case SeriesMarkerPointShape.HollowActiveSideband:
					return Shape.HollowActiveSideband;
				case SeriesMarkerPointShape.HollowBasic:
					return Shape.HollowBasic;
				case SeriesMarkerPointShape.HollowBasicActive:
					return Shape.HollowBasicActive;
				case SeriesMarkerPointShape.HollowHarmonic:
					return Shape.HollowHarmonic;
				case SeriesMarkerPointShape.HollowSideband:
					return Shape.HollowSideband;
				case SeriesMarkerPointShape.HollowTailed:
					return Shape.HollowTailed;
				case SeriesMarkerPointShape.HollowTailedActive:
					return Shape.HollowTailedActive;
				case SeriesMarkerPointShape.HollowYAxis:
					return Shape.HollowBasic;
				case SeriesMarkerPointShape.HollowYAxisActive:
					return Shape.HollowBasicActive;
				case SeriesMarkerPointShape.Rectangle:
					return Shape.Rectangle;
				case SeriesMarkerPointShape.Triangle:
					return Shape.Triangle;
				case SeriesMarkerPointShape.Hexagon:
					return Shape.Hexagon;
				default:
					return Shape.Rectangle;
			}
		}

		/// <summary>
		/// Solve if this Event Marker is forming a flag shape.
		/// </summary>
		/// <returns>True if flag shape, false otherwise.</returns>
		internal override bool IsFlag()
		{
			if (m_symbol != null)
			{
				// Both Flag and FlagLightning count as flags; with no symbol the marker is never a
				// flag.
				return (m_symbol.m_enumShape == SeriesMarkerPointShape.Flag || m_symbol.m_enumShape == SeriesMarkerPointShape.FlagLightning);
			}
			return false;
		}

		/// <summary>
		/// Solve if this Event Marker is rendered with HollowYAxis shape.
		/// </summary>
		/// <returns>True if shape is HollowYAxis or HollowYAxisActive, false otherwise.</returns>
		internal bool IsNonFlag_HollowYAxis()
		{
			if (m_symbol != null)
			{
				// Used by Solve to decide whether a point-line marker needs the precise Y
				// refinement for the HollowYAxis pick line.
				return (m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis || 
						m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive);
			}
			return false;
		}

		/// <summary>
		/// This Event Marker's rendering width.
		/// </summary>
		internal override float GetShapeWidth()
		{
			if (m_symbol != null)
			{
				// The width is taken from the symbol's double width, narrowed to float; with no
				// symbol the size reads as zero.
				return (float)(m_symbol.m_dWidth);
			}
			return 0;
		}

		/// <summary>
		/// This Event Marker's rendering height.
		/// </summary>
		internal override float GetShapeHeight()
		{
			if (m_symbol != null)
			{
				return (float)(m_symbol.m_dHeight);	
			}
			return 0;
		}

		/// <summary>
		/// Index of marker's main colors table.
		/// </summary>
		internal override int ThemeColorIndex
		{
			get
			{
				if (m_symbol != null)
				{
					// The index is stored on the symbol, so a missing symbol reads as -1 and
					// ignores writes.
					return m_symbol.themeColorIndex;
				}
				return -1;
			}
			set
			{
				if (m_symbol != null)
				{
					m_symbol.themeColorIndex = value;
				}
			}
		}

		/// <summary>
		/// Creates the symbol style object.
		/// </summary>
		protected override void CreateSymbol()
		{
			// The base runs first, then the symbol is replaced by a default style: red, black and
			// yellow colours, a rightward linear gradient direction, and a 10 by 10 rectangle.
			base.CreateSymbol();
			this.m_symbol = new SeriesMarkerPointShapeStyle(this);
			// Each helper call sets the UI colour and refreshes the matching rendering colour, so
			// the pair stays consistent.
			ChartTools.SetColorAndUpdateColorRD(ref m_symbol.m_color1UI, Colors.Red, ref m_symbol.m_color1RD);
			ChartTools.SetColorAndUpdateColorRD(ref m_symbol.m_color2UI, Colors.Black, ref m_symbol.m_color2RD);
			ChartTools.SetColorAndUpdateColorRD(ref m_symbol.m_color3UI, Colors.Yellow, ref m_symbol.m_color3RD);
			m_symbol.m_enumLinearGradientDirection = Direction.Right;
			m_symbol.m_enumShape = SeriesMarkerPointShape.Rectangle;
			m_symbol.m_dHeight = 10;
			m_symbol.m_dWidth = 10;
		}

		/// <summary>
		/// Releases drawing data.
		/// </summary>
		internal override void FreeDrawData(bool removeSubRefsOnly = false)
		{
			// Only a sub-reference cleanup empties the two buffers here; a full free is left to
			// the base, and Dispose releases the buffers themselves.
			if (removeSubRefsOnly)
			{
				ArrayOpenGL.CleanAOGL(ref m_axyCoordBottom);
				ArrayOpenGL.CleanAOGL(ref m_axyCoordTop);
			}
			base.FreeDrawData(removeSubRefsOnly);
		}

		/// <summary>
		/// Checks cursor position and returns a value indicating 
		/// whether cursor is inside of the area of the attached series.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			// On a left-button press m_bFirstTime is raised before the base hit test and lowered
			// again only if that test misses, so it stays true exactly when the press lands on the
			// marker shape.
			if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.MouseLeftButtonDown)
			{
				m_bFirstTime = true;
			}
			if (base.IsPositionOver(x, y, useDIP))
			{
				return true;
			}
			if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.MouseLeftButtonDown)
			{
				m_bFirstTime = false;
			}

			// HollowYAxis shapes can also be hit near the Y axis tick line or over the parent
			// series, even when the marker shape itself missed.
			if (m_symbol != null && (m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis ||
			   m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive)) // HollowYAxis has special hit test
			{
				int maximumHitTestDisplacement = 0;
				if (m_axisY != null && m_axisY.m_majorTickStyle != null)
				{
					// The tolerance is half the major tick length, with a floor of two DPI-scaled
					// pixels. For example, a tick length of 6 gives 3. A tick length of 2 gives 1,
					// which a DPI factor of 1.5 raises to 3.
					maximumHitTestDisplacement = m_axisY.m_majorTickStyle.m_iLineLength / 2;
				}
				if (maximumHitTestDisplacement < 2 * (float)DpiHelper.DpiXFactor)
				{
					maximumHitTestDisplacement = (int)(2 * (float)DpiHelper.DpiXFactor);
				}

				// Both x and y are converted from DIP to pixels.
				if (useDIP)
				{
					// The tolerance and axis bounds are in pixels, so DIP input is converted
					// first; X and Y use separate DPI factors.
					x = (int)DpiHelper.DipToPx((float)x, true);
					y = (int)DpiHelper.DipToPx((float)y, false);
				}

				// The horizontal distance between x and m_iSolveRequests must lie within plus or
				// minus the tolerance. With m_iSolveRequests = 100 and a tolerance of 3, x from 97
				// to 103 passes on to the vertical test.
				if (-maximumHitTestDisplacement <= (m_iSolveRequests - x) && 
					(m_iSolveRequests - x) <= maximumHitTestDisplacement)
				{
					ElvaRo.RenderingDefinitions.RectangleRD yaxisBounds = m_axisY.m_rdBounds;
					// The vertical test uses the Y axis's full rendered bounds, so any point along
					// the axis height counts.
					if (yaxisBounds.Top <= y && y <= yaxisBounds.Bottom)
					{
						return true;
					}
				}

				// Check if hit test is over parent series
				if (this.m_view != null && this.m_view.m_rd != null)
				{
					// As a last resort, the hit is tested against the parent series, using the
					// m_axyCoordTop buffer.
					return m_view.m_rd.SolveHitTestOverParentSeries(m_axyCoordTop, x, y);
				}
			}
			return false;
		}

		/// <summary>
		/// Handle user interactions.
		/// </summary>
		/// <param name="sourceEventArgs"></param>
		/// <param name="UIEventType"></param>
		/// <returns></returns>
		internal override bool HandleUserInteraction(UserInteractiveDeviceEventArgs sourceEventArgs, 
													 UserInteractiveDeviceEventType UIEventType, 
													 MarkerViewPort viewPortOfMarker, 
													 bool prohibitMouseMove, 
													 bool prohibitMouseLeftButtonDown, 
													 bool prohibitMouseLeftButtonUp)
		{	
			double _oldMarkerXValue = 0;
			double _oldMarkerYValue = 0;

			_oldMarkerXValue = m_dXValue;
			_oldMarkerYValue = m_dYValue;

			// Without a parent the base handler is not called at all and the event is reported as
			// not handled.
			if (this.m_Parent == null)
			{
				return false;
			}
			bool executed = base.HandleUserInteraction(sourceEventArgs, UIEventType, viewPortOfMarker, prohibitMouseMove, prohibitMouseLeftButtonDown, prohibitMouseLeftButtonUp);

			// The parent is cast to SeriesBaseXY, so it must be an XY series. Missing axes end the
			// handling after the base has already run.
			SeriesBaseXY __owner = (SeriesBaseXY)this.m_Parent;
			if (__owner.m_axisX == null || __owner.m_axisY == null)
			{
				return false;
			}
			m_axisX = __owner.m_axisX;
			m_axisY = __owner.m_axisY;

			// When a drag finishes (Drag, then Selecting) on a HollowYAxis marker, the offsets are
			// zeroed. The X offset is zeroed only for AtXValue markers, so the next drag starts
			// from the marker's own position.
			if (this.m_UIActive == UserInteractiveObject.InteractionState.Selecting && this.m_previousUIActive == UserInteractiveObject.InteractionState.Drag &&
			    this.m_symbol != null && (m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis || m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive))
			   
			{
				if (this.m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue)
				{
					m_PositionDragXOffset = 0;
				}
				m_PositionDragYOffset = 0;
			}
			
			// Value solving runs only when the previous state was Drag, which covers the drag
			// itself and the step right after it ends.
			if (this.m_previousUIActive == UserInteractiveObject.InteractionState.Drag)
			{
				int markerX, markerY;
				GetMarkerPosition(out markerX, out markerY);

				double interactionX;
				// Pixel X becomes a value with optional clipping to the graph. Y goes through the
				// non-DPI conversion because the marker position is already in device pixels.
				m_axisX.CoordToValuePx(markerX, out interactionX, m_bClipInsideGraph);
				double interactionY;
				m_axisY.CoordToValueNonDPI((float)markerY, out interactionY);
				
				m_markerLastDragCoordinates.m_X = interactionX;
				m_markerLastDragCoordinates.m_Y = interactionY;
				
				// In sweeping scroll mode the pixel X decides which sweep data area (the code then
				// handles 0 or 1) the marker is in; in every other mode area 0 is used.
				int horizontalScrollingMode = m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping ? m_axisX.GetCurrentScrollXDataArea(markerX) : 0;
				Views.ViewXY.ViewXY.ChartSeriesInfo markerOwnerSeriesInfo;
				// If no series info covers the marker's pixel X, the first entry of the list for
				// the current area is used. If that list is empty too, the info stays null.
				if (!m_axisX.FindChartSeriesInfoByCoord(markerX, horizontalScrollingMode, out markerOwnerSeriesInfo))
				{
					if (horizontalScrollingMode == 0 && 0 < m_axisX.m_Parent.chartSerieses2XAxisScroll0.Count)
					{
						markerOwnerSeriesInfo = m_axisX.m_Parent.chartSerieses2XAxisScroll0[0];
					}
					else if (horizontalScrollingMode == 1 && 0 < m_axisX.m_Parent.chartSerieses2XAxisScroll1.Count)
					{
						markerOwnerSeriesInfo = m_axisX.m_Parent.chartSerieses2XAxisScroll1[0];
					}
				}
				
				if (markerOwnerSeriesInfo == null)
				{
					// With no axis range to solve against, the values stay as they are and a
					// redraw is requested only if the interaction state changed.
					m_UIPendingChanges |= (this.m_UIActive != this.m_previousUIActive);
					return executed;
				}
				
				// The solved series info supplies the X axis range, so the TrackSeries lookups
				// convert between values and pixels in the correct sweep area.
				SolveMarkerXYValuesByUserMovement(markerOwnerSeriesInfo.m_dAxisXMin, markerOwnerSeriesInfo.m_dAxisXMax);

				if (!this.m_dXValue.Equals(_oldMarkerXValue) || !this.m_dYValue.Equals(_oldMarkerYValue))
				{
					// PositionChanged fires only for a visible marker whose X or Y actually
					// changed. A handler may set CancelRendering, which sets the 0x8000 bit in the
					// local value.
					if (this.m_bVisible == true)
					{
						bool bCancelRendering = false;
						uint mouseDragRectangle = 0;

						if (this.PositionChanged != null)
						{
							PositionChangedSeriesEventMarkerEventArgs event_args = new PositionChangedSeriesEventMarkerEventArgs();
							event_args.CancelRendering = bCancelRendering;
							event_args.Marker = this;
							event_args.X = m_dXValue;
							event_args.Y = m_dYValue;
							PositionChanged(this, event_args);
							bCancelRendering = event_args.CancelRendering;
						}
						if (bCancelRendering)
						{
							mouseDragRectangle |= 0x8000;
						}
						m_UIPendingChanges |= (!bCancelRendering);

						// While this branch runs after a drag, the pending flag is forced true
						// even when a handler cancelled rendering.
						if (m_previousUIActive == UserInteractiveObject.InteractionState.Drag)
						{
							m_UIPendingChanges = true;
						}
					}
					else
					{
						// A hidden or unmoved marker raises no event; a redraw is requested only
						// when the interaction state changed.
						m_UIPendingChanges |= (this.m_UIActive != this.m_previousUIActive);
					}
				}
				else
				{
					m_UIPendingChanges |= (this.m_UIActive != this.m_previousUIActive);
				}
			}
			
			return executed;
		}

		private void SolveMarkerXYValuesByUserMovement(double axisXMin, double axisXMax)
		{
			// Free-moving axes take the dragged values directly. A TrackSeries axis keeps its old
			// value until the snapping below replaces it.
			if (this.m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue)
			{
				m_dXValue = m_markerLastDragCoordinates.m_X;
			}
			if (this.m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue)
			{
				m_dYValue = m_markerLastDragCoordinates.m_Y;
			}

			// Possible solving of TrackSeries-marker that's additionally set to follow series
			if (this.m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.TrackSeries ||
				this.m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
			{
				// FreeformPointLineSeries searches by nearest pixel. horizDimension is true only
				// for AtXValue markers, so in that case the search favours the horizontal
				// distance.
				if(this.m_Parent is FreeformPointLineSeries)
				{
					FreeformPointLineSeries owner = this.m_Parent as FreeformPointLineSeries;
					LineSeriesCoordinateSolveResult findResults = SolvePointIndexOfFreeformLine(
						axisXMin,
						axisXMax, 
						owner, 
						this.m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue);

					if (findResults.SolveStatus == LineSeriesSolveStatus.OK)
					{
						// The owner's point type decides which array holds the points: plain XY
						// values or points with error data; the matched index reads from that
						// array.
						if (owner.m_pointsType == PointsType.XYValues)
						{
							if (this.m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.TrackSeries)
							{
								m_dXValue = owner.m_aPoints[findResults.MinIndex].X;
							}
							if (this.m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
							{
								m_dYValue = owner.m_aPoints[findResults.MinIndex].Y;
							}
						}
						else
						{
							if (this.m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.TrackSeries)
							{
								m_dXValue = owner.m_aPointsWithErrors[findResults.MinIndex].X;
							}
							if (this.m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
							{
								m_dYValue = owner.m_aPointsWithErrors[findResults.MinIndex].Y;
							}
						}
					}
				}
				else if (this.m_Parent is LiteFreeformLineSeries)
				{
					LiteFreeformLineSeries owner = this.m_Parent as LiteFreeformLineSeries;
					LineSeriesCoordinateSolveResult findResults = SolvePointIndexOfLiteFreeformLine(
						axisXMin,
						axisXMax,
						owner,
						this.m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue);

					if (findResults.SolveStatus == LineSeriesSolveStatus.OK)
					{
						if (this.m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.TrackSeries)
						{
							m_dXValue = owner[findResults.MinIndex].X;
						}
						if (this.m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
						{
							m_dYValue = owner[findResults.MinIndex].Y;
						}
					}
				}
				else if (this.m_Parent is IDataReader)
				{
					// For other IDataReader parents, Series2Data supplies the X values and
					// Series3Data the Y values at a sample index.
					int minIndex = -1;
					var load = this.m_Parent as IDataReader;
					if (this.m_Parent is SampleDataSeries)
					{
						SampleDataSeries sampleDataSeries = this.m_Parent as SampleDataSeries;
						minIndex = sampleDataSeries.GetSampleIndex(m_markerLastDragCoordinates.m_X);
						// The sample index is rounded to the nearer neighbour. With samples at X =
						// 2 and X = 3 and a drag to 2.7, |2.7 - 3| = 0.3 is less than |2.7 - 2| =
						// 0.7, so the next index is chosen. The last sample has no right neighbour
						// to compare.
						if (minIndex + 1 < sampleDataSeries.m_iSampleCount)
						{
							double x2 = load.Series2Data(minIndex + 1);
							if (Math.Abs(m_markerLastDragCoordinates.m_X - x2) < Math.Abs(m_markerLastDragCoordinates.m_X - load.Series2Data(minIndex)))
							{
								minIndex++;
							}
						}
					}
					else
					{
						// Non-sample readers are searched by value, with a tolerance taken from
						// the reader's standard deviation.
						minIndex = SeriesBaseXY.FindSeriesXYPointIndex(load, m_markerLastDragCoordinates.m_X, load.Series2StandardDeviation());
					}

					// A negative index means no point matched, so X and Y keep the values set
					// above.
					if (0 <= minIndex)
					{
						if (this.m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.TrackSeries)
						{
							m_dXValue = load.Series2Data(minIndex);
						}
						if (this.m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
						{
							m_dYValue = load.Series3Data(minIndex);
						}
					}
				}
			}
		}

		private LineSeriesCoordinateSolveResult SolvePointIndexOfFreeformLine(double aAxisXMin, double aAxisXMax, FreeformPointLineSeries load, bool horizDimension)
		{
			LineSeriesCoordinateSolveResult result;
			result = new LineSeriesCoordinateSolveResult();
			// The result starts as NoPointsFound with MinIndex -1 and coordinates at
			// float.MinValue, which is what callers receive when the nearest-point search fails.
			result.CoordBottom = result.CoordTop = float.MinValue;
			result.MinIndex = -1;
			result.NearestX = float.MinValue;
			result.PointCount = 0;
			result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;

			double struct1PointX = double.MinValue, struct1PointY = double.MinValue;
			int findResult = -1;
			int x, y;
			// While dragging, the search starts from the last dragged value position. If either of
			// those coordinates is NaN, it falls back to the drag start plus margins, without the
			// drag offsets.
			if (this.m_bDragMarker)
			{
				if (!ChartTools.IsNaN(m_markerLastDragCoordinates.m_X) && !ChartTools.IsNaN(m_markerLastDragCoordinates.m_Y))
				{
					x = (int)load.m_axisX.ValueToCoordPx(m_markerLastDragCoordinates.m_X, aAxisXMin, aAxisXMax);
					// Y is converted with the series' own Y axis, and the false argument is passed
					// as in every other coordinate conversion in this search.
					y = (int)load.m_axisY.ValueToCoord(m_markerLastDragCoordinates.m_Y, false);
				}
				else
				{
					x = m_PositionDragStartX + m_PositionDragMarginLeft;
					y = m_PositionDragStartY + m_PositionDragMarginTop;
				}
			}
			else
			{
				x = (int)load.m_axisX.ValueToCoordPx(m_dXValue, aAxisXMin, aAxisXMax);
				y = (int)load.m_axisY.ValueToCoord(m_dYValue, false);
			}

			// On success exactly one point is reported. CoordTop and CoordBottom both hold that
			// point's Y pixel, and NearestX holds its X pixel within the given axis range.
			if (load.SolveNearestByCoord(x, y, out struct1PointX, out struct1PointY, out findResult, false, horizDimension))
			{
				result.CoordBottom = result.CoordTop = load.m_axisY.ValueToCoord(struct1PointY, false);
				result.MinIndex = findResult;
				result.NearestX = load.m_axisX.ValueToCoordPx(struct1PointX, aAxisXMin, aAxisXMax);
				result.PointCount = 1;
				result.SolveStatus = LineSeriesSolveStatus.OK;
			}
			return result;
		}

		/// <summary>
		/// Mirrors SolvePointIndexOfFreeformLine for LiteFreeformLineSeries. The difference is
		/// SolveNearestSampleByCoord, which takes no horizontal-preference flag, so horizDimension
		/// has no effect here.
		/// </summary>
		private LineSeriesCoordinateSolveResult SolvePointIndexOfLiteFreeformLine(double aAxisXMin, double aAxisXMax, 
														 LiteFreeformLineSeries load, bool horizDimension)
		{
			LineSeriesCoordinateSolveResult result;
			result = new LineSeriesCoordinateSolveResult();
			result.CoordBottom = result.CoordTop = float.MinValue;
			result.MinIndex = -1;
			result.NearestX = float.MinValue;
			result.PointCount = 0;
			result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;

			double struct1PointX = double.MinValue, struct1PointY = double.MinValue;
			int findResult = -1;

			int x, y;
			if (this.m_bDragMarker)
			{
				if (!ChartTools.IsNaN(m_markerLastDragCoordinates.m_X) && !ChartTools.IsNaN(m_markerLastDragCoordinates.m_Y))
				{
					x = (int)load.m_axisX.ValueToCoordPx(m_markerLastDragCoordinates.m_X, aAxisXMin, aAxisXMax);
					y = (int)load.m_axisY.ValueToCoord(m_markerLastDragCoordinates.m_Y, false);
				}
				else
				{
					x = m_PositionDragStartX + m_PositionDragMarginLeft;
					y = m_PositionDragStartY + m_PositionDragMarginTop;
				}
			}
			else
			{
				x = (int)load.m_axisX.ValueToCoordPx(m_dXValue, aAxisXMin, aAxisXMax);
				y = (int)load.m_axisY.ValueToCoord(m_dYValue, false);
			}

			// A failed search returns the NoPointsFound defaults set above.
			if (load.SolveNearestSampleByCoord(x, y, out struct1PointX, out struct1PointY, out findResult))
			{
				result.CoordBottom = result.CoordTop = load.m_axisY.ValueToCoord(struct1PointY, false);
				result.MinIndex = findResult;
				result.NearestX = load.m_axisX.ValueToCoordPx(struct1PointX, aAxisXMin, aAxisXMax);
				result.PointCount = 1;
				result.SolveStatus = LineSeriesSolveStatus.OK;
			}
			return result;
		}

		/// <summary>
		/// Gives the marker's pixel position. While dragging it is drag start + offset + margin,
		/// for example 120 + 5 + 40 = 165 for X. Otherwise the current X and Y values are converted
		/// through the axes.
		/// </summary>
		internal void GetMarkerPosition(out int x, out int y)
		{
			if (this.m_bDragMarker)
			{
				x = this.m_PositionDragStartX + this.m_PositionDragXOffset + this.m_PositionDragMarginLeft;
				y = this.m_PositionDragStartY + this.m_PositionDragYOffset + this.m_PositionDragMarginTop;
			}
			else
			{
				x = (int)this.m_axisX.ValueToCoordInternal(m_dXValue, false, null);
				y = (int)this.m_axisY.ValueToCoord(m_dYValue);
			}
		}

		/// <summary>
		/// Executed on item drag method.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="FinalPosition"></param>
		protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
		{
			// Does nothing without a view. Axes missing on the marker are copied from an
			// SeriesBaseXY parent, and the method returns if they are still null.
			if (this.m_view != null && this.m_view.m_viewXY != null)
			{
				AxisX axisX = m_axisX;
				AxisY axisY = m_axisY;

				if (m_axisX == null || m_axisY == null)
				{
					if (this.m_Parent is SeriesBaseXY)
					{
						SeriesBaseXY series = this.m_Parent as SeriesBaseXY;
						axisX = m_axisX = series.m_axisX;
						axisY = m_axisY = series.m_axisY;
						if (axisX == null)
						{
							return;
						}
						if (axisY == null)
						{
							return;
						}
					}
				}

				if (axisX != null && axisY != null)
				{
					double valueX;
					// The offset is added before converting, so the stored value follows the
					// grabbed point of the marker rather than the raw pointer.
					axisX.CoordToValuePx(x + m_PositionDragXOffset, out valueX, m_bClipInsideGraph);
					double valueY;
					int markerPositionY = y + m_PositionDragYOffset;
					// With clipping on, Y is kept inside the graph margins. For margin top 20,
					// drawing height 400 and margin bottom 30, Y is held to [20, 370], so 10
					// becomes 20 and 390 becomes 370.
					if (m_bClipInsideGraph == true)
					{
						if (markerPositionY < m_view.m_viewXY.m_iMarginTop)
						{
							markerPositionY = (int)m_view.m_viewXY.m_iMarginTop;
						}
						else if ((int)((float)m_view.DrawingHeight - m_view.m_viewXY.m_iMarginBottom) < markerPositionY)
						{
							markerPositionY = (int)((float)m_view.DrawingHeight - m_view.m_viewXY.m_iMarginBottom);
						}
					}
					axisY.CoordToValueNonDPI((float)markerPositionY, out valueY);
					// Only the drag coordinates change here. m_dXValue and m_dYValue are updated
					// later from these values in HandleUserInteraction.
					m_markerLastDragCoordinates = new PointDouble2D(valueX, valueY);
				}
			}
		}

		/// <summary>
		/// Returns the owner series of this marker.
		/// </summary>
		/// <returns></returns>
		public SeriesBaseXY GetOwnerSeries()
		{
			// A parent that is not an SeriesBaseXY makes this cast throw.
			return (SeriesBaseXY)this.m_Parent;
		}

		/// <summary>
		/// Computes the marker's pixel X and its top and bottom Y for one data area. It returns
		/// false when the marker should not be drawn there. findSolveResultHandler is used for
		/// trackable series to look up the series coordinate at a pixel X.
		/// </summary>
		internal bool Solve(LightningChart.FindSolveResultDelegate findSolveResultHandler,
							Views.ViewXY.ViewXY viewXY,
							SeriesBaseXY load,
							AxisX axisX,
							double aAxisXMin, double aAxisXMax, 
							int aDataAreaIndex, int aDrawingAreaIndex, int aMarginLeft, 
							float als2Left, float als2Width, float als2Top, float als2Height, 
							double aAxisXSpan, double aAxisYMin, double aAxisYSpan,
							bool aCheckForBounds, 
							ref bool aS2Bounds, ref bool aCoordinateSolveError,
							out bool aUseYValueRange, out float aXCoord, out float aCoordTop, out float aCoordBottom)
		{
			aUseYValueRange = false;
			aXCoord = aCoordTop = aCoordBottom = float.MinValue;
			// Hidden markers, markers of series on another X axis, and markers with NaN X are
			// skipped. AtYValue markers are also skipped when Y is NaN. Markers whose X is outside
			// the drawing area are skipped as well.
			if (!m_bVisible)
			{
				return false;
			}
			if (load.m_axisX != axisX)
			{
				return false;
			}
			if (ChartTools.IsNaN(m_dXValue) || this.m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue && ChartTools.IsNaN(m_dYValue))
			{
				return false;
			}
			if (!AxisX.IsValueInDrawingArea(axisX, aDataAreaIndex, m_dXValue, m_bClipInsideGraph))
			{
				return false;
			}

			// The axes are refreshed from the series being drawn, so later Y conversions use that
			// series' Y axis.
			this.m_axisX = load.m_axisX;
			this.m_axisY = load.m_axisY;
			LineSeriesCoordinateSolveResult findSolveResult;
			findSolveResult = new LineSeriesCoordinateSolveResult();
			findSolveResult.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
			findSolveResult.CoordTop = float.MinValue;
			findSolveResult.CoordBottom = float.MinValue;
			findSolveResult.NearestX = float.MinValue;

			bool coordinateSolveError = false;
			// First possible solving of TrackSeries-marker that's additionally set to follow series
			if (this.m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.TrackSeries)
			{
				double series2Value = 0;
				if(this.m_Parent is FreeformPointLineSeries)
				{
					// The false argument means these TrackSeries X searches use no horizontal
					// preference.
					findSolveResult = SolvePointIndexOfFreeformLine(aAxisXMin, aAxisXMax, this.m_Parent as FreeformPointLineSeries, false);
				}
				else if (this.m_Parent is LiteFreeformLineSeries)
				{
					findSolveResult = SolvePointIndexOfLiteFreeformLine(aAxisXMin, aAxisXMax, this.m_Parent as LiteFreeformLineSeries, false);
				}
				else
				{
					int series2Index = 0;
					findSolveResult = new LineSeriesCoordinateSolveResult();
					// Only IDataReader parents are searched here. For any other parent
					// series2Index stays 0, so the result reports index 0 with an X coordinate
					// from series2Value = 0.
					if (this.m_Parent is IDataReader)
					{
						var pointLineSeries = this.m_Parent as IDataReader;
						if(pointLineSeries is SampleDataSeries)
						{
							var sampleDataSeries = pointLineSeries as SampleDataSeries;
							series2Index = sampleDataSeries.GetSampleIndex(m_dXValue);
							if (series2Index + 1 < sampleDataSeries.m_iSampleCount)
							{
								double x2 = pointLineSeries.Series2Data(series2Index + 1);
								if (Math.Abs(m_dXValue - x2) < Math.Abs(m_dXValue - pointLineSeries.Series2Data(series2Index)))
								{
									series2Index++;
								}
							}
						}
						else
						{
							series2Index = SeriesBaseXY.FindSeriesXYPointIndex(pointLineSeries, m_dXValue, pointLineSeries.Series2StandardDeviation());
						}

						if (0 <= series2Index)
						{
							series2Value = pointLineSeries.Series2Data(series2Index);
							// Both top and bottom take the Y pixel of the matched sample's
							// Series3Data value.
							findSolveResult.CoordTop = findSolveResult.CoordBottom = this.m_axisY.ValueToCoord(pointLineSeries.Series3Data(series2Index));
						}
						else
						{
							findSolveResult.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
						}
					}

					if (0 <= series2Index)
					{
						findSolveResult.MinIndex = series2Index;
						findSolveResult.NearestX = axisX.ValueToCoordPx(series2Value, aAxisXMin, aAxisXMax);
						findSolveResult.PointCount = 1;
						findSolveResult.SolveStatus = LineSeriesSolveStatus.OK;
					}
					else
					{
						return false;
					}
				}

				// The snapped X is used only for data area 0 with drawing area 1; other area
				// combinations convert m_dXValue directly.
				if (findSolveResult.SolveStatus == LineSeriesSolveStatus.OK && aDataAreaIndex == 0 && aDrawingAreaIndex == 1)
				{
					aXCoord = findSolveResult.NearestX;
					// The OR is evaluated as: not clipped, or (regular scroll and left <= X <
					// width), or the shape overlaps the range by half its width. With left 50,
					// width 500 and a 10-pixel shape, X = 503 fails the second test but passes the
					// third, because 503 - 5 = 498 <= 500.
					if (!m_bClipInsideGraph || (axisX.m_enumScrollMode == XAxisScrollMode.Regular && (als2Left <= aXCoord && aXCoord < als2Width) ||
												((als2Left <= aXCoord + ShapeInfo.m_dWidth / 2d) && (aXCoord - ShapeInfo.m_dWidth / 2d <= als2Width))))
					{
						// While dragging, the drag X snaps to the found point's X, so the next
						// drag step starts from the tracked point and not from the pointer.
						if (this.m_bDragMarker)
						{
							if (this.m_Parent is FreeformPointLineSeries)
							{
								var freeformLine = this.m_Parent as FreeformPointLineSeries;
								if (freeformLine.m_pointsType == PointsType.XYValues)
								{
									m_markerLastDragCoordinates.m_X = freeformLine.m_aPoints[findSolveResult.MinIndex].X;
								}
								else
								{
									m_markerLastDragCoordinates.m_X = freeformLine.m_aPointsWithErrors[findSolveResult.MinIndex].X;
								}
							}
							else
							{
								m_markerLastDragCoordinates.m_X = series2Value;
							}
							
						}
					}
					else
					{
						return false;
					}
				}
				else
				{
					aXCoord = (float)axisX.ValueToCoordInArea(aAxisXMin, aAxisYMin, aAxisYSpan, m_dXValue, aAxisXSpan, aMarginLeft, als2Left, als2Width);
				}
			}
			else
			{
				aXCoord = (float)axisX.ValueToCoordInArea(aAxisXMin, aAxisYMin, aAxisYSpan, m_dXValue, aAxisXSpan, aMarginLeft, als2Left, als2Width);
			}

			// Then solve marker's Y position
			var isTrackable = (load as ITrackable) != null;
			var isHighLow = load is HighLowSeriesBase;
			switch (this.m_enumVertPosition)
			{
				case SeriesEventMarkerVerticalPosition.TrackSeries:
					if (load is FreeformPointLineSeries)
					{
						FreeformPointLineSeries owner = load as FreeformPointLineSeries;
						// The horizontal-preference search is requested only for AtXValue markers
						// with a HollowYAxis shape on a visible line; the search runs only if the
						// X step found no point.
						var surpassNonFlagHollowYAxisPickline = m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue && owner.m_bLineVisible && (this.m_symbol != null && (m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis || m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive));
						if (findSolveResult.SolveStatus != LineSeriesSolveStatus.OK)
						{
							findSolveResult = SolvePointIndexOfFreeformLine(aAxisXMin, aAxisXMax, owner, surpassNonFlagHollowYAxisPickline);
						}
						if (findSolveResult.SolveStatus == LineSeriesSolveStatus.OK)
						{
							if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.TrackSeries)
							{
								aXCoord = findSolveResult.NearestX;
							}
							aCoordTop = findSolveResult.CoordTop;
						}
					}
					else if (load is LiteFreeformLineSeries)
					{
						LiteFreeformLineSeries owner = load as LiteFreeformLineSeries;
						var surpassNonFlagHollowYAxisPickline = m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue && owner.m_bVisible && (this.m_symbol != null && (m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis || m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive));
						if (findSolveResult.SolveStatus != LineSeriesSolveStatus.OK)
						{
							findSolveResult = SolvePointIndexOfLiteFreeformLine(aAxisXMin, aAxisXMax, owner, surpassNonFlagHollowYAxisPickline);
						}
						if (findSolveResult.SolveStatus == LineSeriesSolveStatus.OK)
						{
							if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.TrackSeries)
							{
								aXCoord = findSolveResult.NearestX;
							}
							aCoordTop = findSolveResult.CoordTop;
						}
					}
					else if (isTrackable)
					{
						// The trackable series is queried only when X lies within [min, max] or
						// clipping is off. Otherwise the last solved top coordinate is reused, so
						// the marker keeps its height when it is outside the range.
						if (m_bClipInsideGraph == false || (m_dXValue >= aAxisXMin && m_dXValue <= aAxisXMax))
						{
							if (coordinateSolveError == false)
							{
								findSolveResult = findSolveResultHandler(aXCoord, aDataAreaIndex, -1);
							}
							if (findSolveResult.SolveStatus == LineSeriesSolveStatus.OK)
							{
								// High-low series use the top coordinate; others use the midpoint.
								// Top 100 and bottom 140 give 120.
								aCoordTop = isHighLow ? findSolveResult.CoordTop : (findSolveResult.CoordTop + findSolveResult.CoordBottom) / 2;
								this._solvedCoordTopStatus = aCoordTop;
							}
						}
						else
						{
							aCoordTop = this._solvedCoordTopStatus;
						}
						if (aCheckForBounds == true)
						{
							aS2Bounds = true;
						}
					}
					else
					{
						// A series that cannot be tracked yields zero coordinates and raises
						// aCoordinateSolveError for the caller.
						aCoordTop = 0;
						aCoordBottom = 0;
						aXCoord = 0;
						aCoordinateSolveError = true;
					}

					// A HollowYAxis marker on a point-line series gets its Y refined at the
					// precise marker X. For high-low series, aUseYValueRange becomes true when the
					// solved top and bottom differ.
					if (load is PointLineSeriesBase && this.IsNonFlag_HollowYAxis())
					{
						if (findSolveResult.SolveStatus != LineSeriesSolveStatus.OK && !(load is FreeformPointLineSeries))
						{
							findSolveResult = findSolveResultHandler(aXCoord, aDataAreaIndex, -1);
						}
						if (findSolveResult.SolveStatus == LineSeriesSolveStatus.OK)
						{
							float markerX = (this.m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.TrackSeries) ? findSolveResult.NearestX : aXCoord;
							aXCoord = markerX;

							var sampleCoordX = markerX;
							if (load is HighLowSeriesBase)
							{
								var owner = load as HighLowSeriesBase;
								owner.SolveCoordinatesOfSampleClosestToMarkerx(ref sampleCoordX, findSolveResult, true, ref aCoordTop, ref aCoordBottom, aAxisXMin, aAxisXMax);
								aUseYValueRange = aCoordBottom != aCoordTop;
							}
							else if (load is FreeformPointLineSeries)
							{
								// For freeform lines the bottom coordinate of the search result is
								// used as the top Y.
								aCoordTop = findSolveResult.CoordBottom;
							}
							else
							{
								aCoordTop = load.SolvePrecisePointYCoordinate(ref sampleCoordX, false, findSolveResult,
									new Series2D.DigitalLineSeriesCoordinateSolveResult(), this.m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries, aAxisXMin, aAxisXMax, null);
							}
						}
					}
					break;
				case SeriesEventMarkerVerticalPosition.AtYValue:
					// The fixed modes use the Y axis or the area bounds. ZeroLevel converts the
					// value 0, the YAxis modes use the area top, centre or bottom, and unknown
					// modes default to the centre.
					aCoordTop = this.m_axisY.ValueToCoord(m_dYValue);
					break;
				case SeriesEventMarkerVerticalPosition.ZeroLevel:
					aCoordTop = this.m_axisY.ValueToCoord(0);
					break;
				case SeriesEventMarkerVerticalPosition.YAxisTop:
					aCoordTop = als2Top;
					break;
				case SeriesEventMarkerVerticalPosition.YAxisCenter:
					aCoordTop = als2Top + als2Height / 2;
					break;
				case SeriesEventMarkerVerticalPosition.YAxisBottom:
					aCoordTop = als2Top + als2Height;
					break;
				default:
					aCoordTop = als2Top + als2Height / 2;
					break;
			}


			// While dragging, markers that are AtYValue or cannot track the series take their Y
			// from the dragged value.
			if (this.m_bDragMarker)
			{
				if (((isTrackable == false && !(load is FreeformPointLineSeries)) || this.m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue))
				{
					aCoordTop = this.m_axisY.ValueToCoord(m_markerLastDragCoordinates.m_Y);
				}
			}
			else
			{
				// When not dragging, the solved pixel position is written back as values, so a
				// drag that starts next begins from where the marker was drawn.
				double _x;
				axisX.CoordToValuePx((int)aXCoord, out _x, m_bClipInsideGraph);
				double _y;
				this.m_axisY.CoordToValueNonDPI(aCoordTop, out _y);
				m_markerLastDragCoordinates = new PointDouble2D(_x, _y);
			}

			// The pixel offset is applied after all solving, so it shifts the drawn marker but
			// never the stored values or drag coordinates.
			if (this.m_offset != null)
			{
				aXCoord = aXCoord + this.m_offset.m_iX;
				aCoordTop = aCoordTop + this.m_offset.m_iY;
				aCoordBottom = aCoordBottom + this.m_offset.m_iY;
			}
			m_UIPendingChanges = false;
			return true;
		}

		/// <summary>
		/// Returns string representation of this object.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return "";
		}
		#endregion

		#region Properties

		/// <summary>
		/// Vertical position.
		/// </summary>
		[Description("Vertical position.")]
		public SeriesEventMarkerVerticalPosition VerticalPosition
		{
			get
			{
				return m_enumVertPosition;
			}
			set
			{
				// TrackSeries is refused for parents that are neither ITrackable nor
				// FreeformPointLineSeries. The value is then not stored, whether or not a view
				// exists to report the message; markers without a parent accept any mode.
				if (m_Parent != null && !(this.m_Parent is ITrackable) && !(this.m_Parent is FreeformPointLineSeries) && value == SeriesEventMarkerVerticalPosition.TrackSeries)
				{
					if (this.m_view != null)
					{
						this.m_view.ReportRuntimeError(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, MessagesXY.Rerr56666, "", false, null);
						return;
					}
				}
				else
				{
					m_enumVertPosition = value;
					if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue)
					{
						if (this.m_bDragMarker)
						{
							// Switching to AtYValue while dragging resyncs the drag coordinates
							// with the stored values, so the next drag does not jump.
							m_markerLastDragCoordinates = new PointDouble2D(m_dXValue, m_dYValue);
						}
						m_cursorDragging = Cursors.SizeAll;
					}
					else
					{
						m_cursorDragging = MouseCursors.SizeWE;
					}
					// The zero flags and empty text request a plain redraw.
					Invalidate(this, this, (uint)0, "");
				}
			}
		}

		/// <summary>
		/// Horizontal position.
		/// </summary>
		[Description("Horizontal position.")]
		public SeriesEventMarkerHorizontalPosition HorizontalPosition
		{
			get
			{
				return m_enumHorizPosition;
			}
			set
			{
				// The horizontal mode is stored unconditionally, with no parent type check.
				// AtXValue gets the four-way cursor, and other modes get east-west.
				m_enumHorizPosition = value;
				if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue)
				{
					if (this.m_bDragMarker)
					{
						m_markerLastDragCoordinates = new PointDouble2D(m_dXValue, m_dYValue);
					}
					m_cursorDragging = Cursors.SizeAll;
				}
				else
				{
					m_cursorDragging = MouseCursors.SizeWE;
				}
				Invalidate(this, this, (uint)0, "");
			}
		}
		/// <summary>
		/// X value of marker.
		/// </summary>
		[Description("X value of marker.")]
		public double XValue
		{
			get 
			{
				return m_dXValue; 
			}
			set 
			{
				bool positionChanged = false;
				// Equals is used rather than ==, so assigning NaN over NaN counts as unchanged and
				// raises no event, while 1.0 over 2.0 does.
				if (!this.m_dXValue.Equals(value))
				{
					positionChanged = true;
				}

				m_dXValue = value;
				// While dragging, the drag coordinates follow the new value so the next drag step
				// does not overwrite it.
				if (this.m_bDragMarker)
				{
					m_markerLastDragCoordinates.m_X = m_dXValue;
				}
				if (positionChanged == true)
				{
					uint mouseDragRectangle = 0;
					bool bCancelRendering = false;
					// PositionChanged reports both current values even though only X changed. A
					// handler that sets CancelRendering adds 0x8000 to the flags passed to
					// Invalidate.
					if (this.PositionChanged != null)
					{
						PositionChangedSeriesEventMarkerEventArgs event_args = new PositionChangedSeriesEventMarkerEventArgs();
						event_args.CancelRendering = bCancelRendering;
						event_args.Marker = this;
						event_args.X = m_dXValue;
						event_args.Y = m_dYValue;
						PositionChanged(this, event_args);
						bCancelRendering = event_args.CancelRendering;
					}
					if (bCancelRendering)
					{
						mouseDragRectangle |= 0x8000;
					}
					Invalidate(this, this, mouseDragRectangle, "");
				}
			}
		}
		/// <summary>
		/// Y value of marker.
		/// </summary>
		[Description("Y value of marker.")]
		public double YValue
		{
			get { return m_dYValue; }
			set 
			{
				bool positionChanged = false;
				// Same change detection as XValue: NaN replacing NaN is treated as no change.
				if (!this.m_dYValue.Equals(value))
				{
					positionChanged = true;
				}

				m_dYValue = value;
				if (this.m_bDragMarker)
				{
					m_markerLastDragCoordinates.m_Y = m_dYValue;
				}
				if (positionChanged == true)
				{
					uint mouseDragRectangle = 0;
					bool bCancelRendering = false;
					if (this.PositionChanged != null)
					{
						// Handlers receive both current values, as in XValue, and cancelling sets
						// the same 0x8000 bit.
						PositionChangedSeriesEventMarkerEventArgs event_args = new PositionChangedSeriesEventMarkerEventArgs();
						event_args.CancelRendering = bCancelRendering;
						event_args.Marker = this;
						event_args.X = m_dXValue;
						event_args.Y = m_dYValue;
						PositionChanged(this, event_args);
						bCancelRendering = event_args.CancelRendering;
					}
					if (bCancelRendering)
					{
						mouseDragRectangle |= 0x8000;
					}
					Invalidate(this, this, mouseDragRectangle, "");
				}
			}
		}

		#endregion

		#region Member variables

		#region m_enumVertPosition = SeriesEventMarkerVerticalPosition.AtYValue
		/// <summary />
		internal SeriesEventMarkerVerticalPosition m_enumVertPosition = SeriesEventMarkerVerticalPosition.AtYValue;
		#endregion 

		#region m_enumHorizPosition 
		/// <summary />
		internal SeriesEventMarkerHorizontalPosition m_enumHorizPosition;
		#endregion 

		#region m_dXValue 
		/// <summary />
		internal double m_dXValue;
		#endregion

		#region m_dYValue 
		/// <summary />
		internal double m_dYValue;
		#endregion

		#region _solvedCoordTopStatus
		/// <summary />
		[NonSerialized]
		internal float _solvedCoordTopStatus;
		#endregion

		#region m_iSolveRequests
		/// <summary>
		/// Compared against the hit-test X in IsPositionOver for HollowYAxis shapes; not
		/// serialized, so -1 after deserialization.
		/// </summary>
		[NonSerialized]
		internal int m_iSolveRequests = -1;
		#endregion

		#region m_bFirstTime = true 
		/// <summary />
		[NonSerialized]
		internal bool m_bFirstTime = true;
		#endregion
		#region m_axyCoordTop 
		/// <summary>
		/// Coordinate buffer passed to the parent-series hit test, emptied by FreeDrawData and
		/// released in Dispose.
		/// </summary>
		[NonSerialized]
		internal ArrayOpenGL m_axyCoordTop;
		#endregion
		#region m_axyCoordBottom 
		/// <summary>
		/// Second coordinate buffer, emptied and released together with m_axyCoordTop.
		/// </summary>
		[NonSerialized]
		internal ArrayOpenGL m_axyCoordBottom;
		#endregion

		#endregion
	}
}
