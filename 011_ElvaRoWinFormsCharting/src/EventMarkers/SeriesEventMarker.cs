/*
 * Implements a chart marker tied to an XY series, placed by an X value and a Y value. Two enums
 * choose how those values become pixels: horizontally at the X value or snapped to the nearest
 * data point, and vertically at the Y value, tracking the series, at zero, or at fixed spots in
 * the graph. While rendering, rspvu works out the pixel coordinates, solving against the owning
 * series when snapping or tracking, and keeps m_dragValue in step. During mouse input,
 * ProcessUserInteraction re-reads the cached axes natkp and nvjga from the owner, turns the
 * pointer pixel from rspvt into axis values, applies them through ApplyDragValues and raises
 * PositionChanged when a value really changed. The XValue and YValue setters raise the same event.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;
using dgjti = ElvaRo.WinForms.Charting.LightningChart.dgjti;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WinForms.Charting.EventMarkers
{
	#region SeriesEventMarker
	/// <summary>
	/// Event marker that can be attached to a series.
	/// </summary>
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Serializable()]
	[Description("Event marker that can be attached to a series.")]
	public class SeriesEventMarker : EventMarkerCommonBase<SeriesMarkerPointShapeStyle>
    {
        // The X and Y axes of the owning series (copied when the marker is made or dragged), and the
        // symbol data that UniformData builds.
        [NonSerialized] internal ElvaRo.WinForms.Charting.Axes.AxisX natkp;
        [NonSerialized] internal ElvaRo.WinForms.Charting.Axes.AxisY nvjga;
        [NonSerialized] internal ElvaRo.WinForms.Charting.MarkerSymbolData nvkmv;
		// Draw state that the chart reads under these names; the comments give the descriptive names.
		[NonSerialized] internal int sqdeb; // m_iDrawCenterCursorX
		#region Fields (19) 

        /// <summary>
        /// Last tracked Y coordinate.
        /// </summary>
        [NonSerialized()]
        internal float luqse = 0f;

        /// <summary>
        /// Has no initializer, so it starts at the enum's zero member. ApplyDragValues and rspvu
        /// branch on AtXValue versus SnapToPoints.
        /// </summary>
        internal SeriesEventMarkerHorizontalPosition m_enumHorizPosition;
		/// <summary>
		/// InitValues reads this to pick the drag cursor, so every constructor must set it before
		/// calling InitValues.
		/// </summary>
		internal SeriesEventMarkerVerticalPosition m_enumVertPosition = SeriesEventMarkerVerticalPosition.AtYValue;

        /// <summary>
        /// Pixel X used by IsPositionOver as the centre of the hit band for the Y-axis hollow
        /// shapes. It starts at -1, and OnDeserialized puts it back to -1 because a NonSerialized
        /// int would otherwise come back as 0.
        /// </summary>
        [NonSerialized()]
        internal int luqsh = -1;
        /// <summary>
        /// IsPositionOver sets this true at the start of a Moved event and false when the base hit
        /// test misses, so it records whether the ordinary marker area was under the pointer.
        /// </summary>
        [NonSerialized()]
        internal bool luqsi = true;

        /// <summary>
        /// Tip icon drawing object to handle label hit test.
        /// </summary>
        [NonSerialized()]
        internal ElvaRo.RenderingEngine.DrawData sqddz;

        /// <summary>
        /// Graphics drawing object.
        /// </summary>
        [NonSerialized()]
        internal ElvaRo.RenderingEngine.DrawData luqsg;

        /// <summary>
        /// Marker X in axis units. The XValue setter raises PositionChanged for it, while drags and
        /// snapping in ApplyDragValues write it directly.
        /// </summary>
        internal double m_dXValue = 0d;

		/// <summary>
		/// Marker Y in axis units. It is used for drawing only when the vertical mode is AtYValue;
		/// other modes derive the Y pixel elsewhere.
		/// </summary>
		internal double m_dYValue = 0d;

		#endregion

		#region Constructors (5)

		/// <summary>
		///  Create SeriesEventMarker.
		/// </summary>
		/// <param name="owner"> Parent is BaseSeriesXY type series.</param>
		public SeriesEventMarker(SeriesBaseXY owner)
			: base(owner)
		{
            // With no owner the axes stay null. SetItemDragPosition and ProcessUserInteraction
            // fetch them from the series later.
            if (owner != null)
            {
                natkp = owner.natkp;
                nvjga = owner.nvjga;
            }
			// Runs after the axes are copied. With the default AtYValue mode it makes the marker
			// visible and gives it the SizeAll drag cursor.
			InitValues();
		}

		/// <summary>
		/// Create SeriesEventMarker.
		/// </summary>
		public SeriesEventMarker():base()
        {
            // This constructor leaves natkp and nvjga null until a series is attached and an
            // interaction or render refreshes them.
            InitValues();
        }

        /// <summary>
        /// Free drawing objects.
        /// </summary>
        /// <param name="disposing">If true, dispose drawing objects.</param>
        protected override void Dispose(bool disposing)
        {
            // The draw objects are released only on the disposing path. The base call then frees
            // the rest of the marker.
            if(disposing)
            {
                ElvaRo.RenderingEngine.DrawData.Dispose(sqddz);
                ElvaRo.RenderingEngine.DrawData.Dispose(luqsg);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Create SeriesEventMarker.
        /// </summary>
        /// <param name="owner">Parent is BaseSeriesXY type series.</param>
        /// <param name="symbol">Symbol of maker.</param>
        /// <param name="verticalPos">Vertical position of marker.</param>
        /// <param name="xValue">X axis value.</param>
        /// <param name="yValue">Y axis value.</param>
        /// <param name="label">Label of marker.</param>
        public SeriesEventMarker(SeriesBaseXY owner, SeriesMarkerPointShapeStyle symbol, SeriesEventMarkerVerticalPosition verticalPos, double xValue, double yValue, EventMarkerTitle label)
        : base(owner)
		{
            if (owner != null)
            {
                natkp = owner.natkp;
                nvjga = owner.nvjga;
            }
            // Set before InitValues so the cursor matches the requested mode, for example
            // TrackSeries gives SizeWE instead of SizeAll.
            m_enumVertPosition = verticalPos;
            InitValues();

			// These are written to the fields rather than through XValue and YValue, so
			// constructing a marker raises no PositionChanged event.
			m_dXValue = xValue;
			m_dYValue = yValue;
            
            // A label the marker already holds is disposed before it is replaced, unless it is the
            // same instance; disposing that instance would leave m_label pointing at a disposed
            // object.
            if(m_label != null && m_label != label)
            {
                m_label.Dispose();
            }

			m_label = label;

            if (m_label != null)
            {
                // Reparenting makes the supplied label belong to this marker rather than to
                // whatever node created it.
                m_label.ChangeParentChartNode(this);
            }

            // Same replace-and-reparent rule as the label: a different existing symbol is
            // disposed, and the new one is attached to this marker.
            if (m_symbol != null && m_symbol != symbol)
            {
                m_symbol.Dispose();
            }
			
            m_symbol = symbol;
            if (m_symbol != null)
            {
                m_symbol.ChangeParentChartNode(this);
            }
		}

		/// <summary>
		/// Makes the marker visible and picks the drag cursor. SizeAll is used when Y follows the
		/// pointer (AtYValue). SizeWE is used otherwise, because ApplyDragValues copies the dragged
		/// Y only in AtYValue mode.
		/// </summary>
		private void InitValues()
        {
            m_bVisible = true;

            if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue)
            {
                m_cursorDragging = MouseCursors.SizeAll;

            }
            else
            {
                m_cursorDragging = MouseCursors.SizeWE;
            }
        }
		#endregion // Constructors



		#region Implementation of EventMarkerCommonBase<SeriesMarkerPointShapeStyle> (8) 

        /// <summary>
        /// Copies the symbol's style fields into one cached MarkerSymbolData on every read, so
        /// edits to the symbol show on the next read. m_symbol must be non-null here because it is
        /// dereferenced without a check. The shape goes through GetShapeShape.
        /// </summary>
        internal override ElvaRo.WinForms.Charting.MarkerSymbolData UniformData
        {
            get
            {
                // Created once and then refilled in place on later reads instead of being
                // reallocated.
                if (nvkmv == null)
                {
                    nvkmv = new ElvaRo.WinForms.Charting.MarkerSymbolData();
                }
                nvkmv.m_bAntialiasing = m_symbol.m_bAntialiasing;
                nvkmv.m_bitmapImage = m_symbol.m_bitmapImageRd;
                nvkmv.m_iBitmapAlphaLevel = m_symbol.m_iBitmapAlphaLevel;
                nvkmv.m_bUseImageSize = m_symbol.m_bUseImageSize;
                nvkmv.m_color1 = m_symbol.m_color1;
                nvkmv.m_color1UI = m_symbol.m_color1UI;
                nvkmv.m_color2 = m_symbol.m_color2;
                nvkmv.m_color2UI = m_symbol.m_color2UI;
                nvkmv.m_color3 = m_symbol.m_color3;
                nvkmv.m_color3UI = m_symbol.m_color3UI;
                nvkmv.m_colorBitmapImageTint = m_symbol.m_colorBitmapImageTint;
                nvkmv.m_colorBitmapImageTintUI = m_symbol.m_colorBitmapImageTintUI;
                nvkmv.m_colorBorder = m_symbol.m_colorBorder;
                nvkmv.m_colorBorderUI = m_symbol.m_colorBorderUI;
                nvkmv.m_enumGradientFill = m_symbol.m_enumGradientFill;
                nvkmv.m_enumLinearGradientDirection = m_symbol.m_enumLinearGradientDirection;
                nvkmv.m_dAngle = m_symbol.m_dAngle;
                nvkmv.m_dBodyThickness = m_symbol.m_dBodyThickness;
                nvkmv.m_dBorderWidth = m_symbol.m_dBorderWidth;
                nvkmv.m_dHeight = m_symbol.m_dHeight;
                nvkmv.m_dWidth = m_symbol.m_dWidth;
                nvkmv.m_iBitmapImageWidth = m_symbol.m_iBitmapImageWidth;
                nvkmv.m_iBitmapImageHeight = m_symbol.m_iBitmapImageHeight;
                nvkmv.m_enumShape = GetShapeShape();
                return nvkmv;
            }
        }
        /// <summary>
        /// Maps the series marker shape to the rendering Shape. HollowYAxis and HollowYAxisActive
        /// reuse HollowBasic and HollowBasicActive; their special behaviour lives in
        /// IsPositionOver, ProcessUserInteraction and rspvu. Any value not listed falls through to
        /// Rectangle.
        /// </summary>
        internal override Shape GetShapeShape()
        {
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
            }

            return Shape.Rectangle;
        }

        /// <summary>
        /// True only for the two flag shapes; false when there is no symbol.
        /// </summary>
        internal override bool ycjuq()
        {
            return (m_symbol != null && ( m_symbol.m_enumShape == SeriesMarkerPointShape.Flag ||  m_symbol.m_enumShape == SeriesMarkerPointShape.FlagLightning ));
        }

        /// <summary>
        /// True only for the two Y-axis hollow shapes. ProcessUserInteraction uses it to zero the
        /// grab offsets, and rspvu uses it to place the marker on the series line.
        /// </summary>
        internal bool rspvp()
        {
            return (m_symbol != null && (m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis || m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive));
        }

        /// <summary>
        /// Width comes from the symbol as a float; 0 when no symbol exists. GetShapeHeight follows
        /// the same rule.
        /// </summary>
        internal override float GetShapeWidth()
        {
			if(m_symbol != null)
			{
                return (float)m_symbol.m_dWidth;
			}
			return 0;
        }

        internal override float GetShapeHeight()
        {
            if (m_symbol != null)
            {
                return (float)m_symbol.m_dHeight;
            }
            return 0;
        }
        #endregion
        #region Properties (5) 
        /// <summary>
        /// Passes through to the symbol's texture resource index. The getter gives -1 without a
        /// symbol, and the setter then does nothing.
        /// </summary>
        internal override int srxsa
        {
            get
            {
                if (m_symbol != null)
                {
                    return m_symbol.m_iTextureResourceImage;
                }
                return -1;
            }
            set
            {
                if (m_symbol != null)
                {
                    m_symbol.m_iTextureResourceImage = value;
                }
            }
        }
        #endregion Properties 
		#region Methods (22) 

		// Public Methods (3) 
		/// <summary>
		/// Create new symbol for event marker.
		/// </summary>
		protected override void CreateSymbol()
		{
			// The base runs first, then the symbol is replaced by a default: red, black and yellow
			// colours, a rightward gradient, and a 10 by 10 rectangle.
			base.CreateSymbol(); //EventMarkerCommonBase

			#region Create symbol
			m_symbol = new SeriesMarkerPointShapeStyle(this);					
			// Each call gets both colour fields by reference, so the UI colour and its paired
			// colour are assigned together.
			ChartTools.AssignColorUI(ref m_symbol.m_color1UI, Color.Red,    ref m_symbol.m_color1);
			ChartTools.AssignColorUI(ref m_symbol.m_color2UI, Color.Black,  ref m_symbol.m_color2);
			ChartTools.AssignColorUI(ref m_symbol.m_color3UI, Color.Yellow, ref m_symbol.m_color3);
			m_symbol.m_enumLinearGradientDirection = Direction.Right;
			m_symbol.m_enumShape = SeriesMarkerPointShape.Rectangle;
			m_symbol.m_dHeight = 10;
			m_symbol.m_dWidth = 10;
			#endregion Create symbol
        }
        /// <summary>
        /// With releaseObjects true, both draw objects are disposed and set to null so they are
        /// rebuilt on the next draw. With false, only the base data is freed.
        /// </summary>
        internal override void FreeDrawData(bool releaseObjects = false)
        {
            if (releaseObjects)
            {
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref luqsg);
                ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref sqddz);
            }
            base.FreeDrawData(releaseObjects);

        }

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Resets the hit band centre so that, after loading, it cannot match pointer column 0
            // before a render sets it again.
            luqsh = -1;
        }

        /// <summary>
        /// Check is position over SeriesEventMarker.
        /// </summary>
        /// <param name="x">X pixels.</param>
        /// <param name="y">Y pixels.</param>
        /// <param name="useDIP">Coordinates are in DIP.</param>
        /// <returns> Returns true if position is over SeriesEventMarker.</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // On move events luqsi goes true here and false below if the base test misses, so
            // callers can tell which area the pointer is over.
            if (m_enumInputWhat == UserInteractiveDeviceEventType.Moved)
            {
                luqsi = true;
            }
            if (base.IsPositionOver(x, y, useDIP))
            {
                return true;
            }
            if (m_enumInputWhat == UserInteractiveDeviceEventType.Moved)
            {
                luqsi = false;
            }

            // Only the Y-axis hollow shapes get extra hit areas: a vertical band centred on pixel
            // luqsh across the Y axis slot, and the tip icon draw data sqddz.
            if (m_symbol != null && (m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis
                || m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive))
            {
                int iOffset = 0;
                if(nvjga != null && nvjga.m_majorTickStyle != null)
                {
                    // The band half-width is half the major tick length, but at least twice
                    // DpiXFactor. For example, a tick length of 6 gives 3; a tick length of 2
                    // gives 1, which at DpiXFactor 1.5 is raised to 3.
                    iOffset = nvjga.m_majorTickStyle.m_iLineLength / 2;
                }
                if (iOffset < DpiHelper.DpiXFactor * 2)
                {
                    iOffset = (int)(DpiHelper.DpiXFactor * 2);
                }
                // With DIP input, y is converted to pixels so it can be compared with the axis
                // slot bounds.
                if (useDIP)
                {
                    y = (int)DpiHelper.DipToPx(y, false); ;
                }

                // Passes when |luqsh - x| <= iOffset. For example, luqsh 200 and offset 3 accept x
                // from 197 to 203.
                if (-iOffset <= luqsh - x && luqsh - x <= iOffset)
                {
                    // The pointer must also lie between the top and bottom of the Y axis slot
                    // nvkur for the band to count as a hit.
                    RectangleRD axisSlot = nvjga.nvkur;
                    if (axisSlot.Top <= y && y <= axisSlot.Bottom)
                    {
                        return true;
                    }
                }
                // If the band misses, the renderer hit tests the tip icon, but only when the chart
                // is valid and has a renderer.
                if (ChartExtensions.IsValid(m_Chart, false) && (m_Chart.m_rd != null))
                {
                    return m_Chart.m_rd.IsMouseOverDrawData(sqddz, x, y);
                }
            }
            return false;
        }

        internal override bool ProcessUserInteraction(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType,
            ElvaRo.Common.InternalEnums.PositionOverStatus state, bool option1, bool option2, bool option3)
        {
            // The values are captured before any handling so that the code further down can tell
            // whether this event moved the marker.
            double initialX = m_dXValue, initialY = m_dYValue;

            // A marker with no owner series takes no part in interaction.
            if (nvjep == null)
            {
                return false;
            }

            // Base handling runs before the checks below, which read m_eInteractionPrev and
            // m_eInteraction.
            bool result = base.ProcessUserInteraction(args, eventType, state, option1, option2, option3);
            
            // The owner is cast to SeriesBaseXY, and its axes are re-read on every event so the
            // marker follows the series if it changes axes. Without both axes the method returns
            // false, and the base result is dropped.
            SeriesBaseXY series = (SeriesBaseXY)nvjep;
            if(series.natkp == null || series.nvjga == null)
            {
                return false;
            }
            natkp = series.natkp;
            nvjga = series.nvjga;

            // On the move from Selecting to Drag for a Y-axis hollow shape, the grab offsets are
            // zeroed, so rspvt puts the marker under the pointer. The X offset is cleared only in
            // AtXValue mode.
            if (m_eInteractionPrev == InteractionState.Selecting && m_eInteraction == InteractionState.Drag
                && rspvp())
            {
                if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue)
                {
                    m_iDragOffsetX = 0;
                }
                m_iDragOffsetY = 0;
            }

            if (m_eInteraction == InteractionState.Drag)
            {
                int x, y;
                // Pixel position of the marker: the mouse click point plus the grab offsets plus
                // the mouse movement while dragging.
                rspvt(out x, out y);

                double xTempValue;
                // X is clipped to the graph according to m_bClipInsideGraph; Y goes through the Y
                // axis conversion anfjc.
                natkp.CoordToValuePx(x, out xTempValue, m_bClipInsideGraph);

                double yTempValue;
                nvjga.anfjc(y, out yTempValue);

                m_dragValue.X = xTempValue;
                m_dragValue.Y = yTempValue;

                // A sweeping axis can show two data pages. GetAreaIndexOfCoord tells which one is under the
                // pointer; otherwise page 0 is used.
                int iDataNo = natkp.m_enumScrollMode == XAxisScrollMode.Sweeping ? natkp.GetAreaIndexOfCoord(x) : 0;

                // If the conversion fails, the first entry of the page's list is used (vumsz for
                // page 0, vumta for page 1). When that list is empty, the value stays null.
                Lcal xAndYAxes;
                if (!natkp.ConvertScreenToAxisValue(x, iDataNo, out xAndYAxes))
                {
                    if (iDataNo == 0 && 0 < natkp.m_measureInfo.vumsz.Count)
                    {
                        xAndYAxes = natkp.m_measureInfo.vumsz[0];
                    }
                    else if (iDataNo == 1 && 0 < natkp.m_measureInfo.vumta.Count)
                    {
                        xAndYAxes = natkp.m_measureInfo.vumta[0];
                    }
                }

                // With no axis range nothing is applied. The user interactive event is requested
                // only when the interaction state changed.
                if (xAndYAxes == null)
                {
                    m_bFireUserInteractiveEvent = m_bFireUserInteractiveEvent || m_eInteractionPrev != m_eInteraction;

                    return result;
                }

                // The two fields of the axis value are passed on as the minimum and maximum used
                // for X pixel conversions during snapping.
                ApplyDragValues(xAndYAxes.oqoio, xAndYAxes.oqoip);
				
                // PositionChanged is raised only when a value really changed and the marker is
                // visible. A handler may set CancelRendering.
                if ((!m_dXValue.Equals(initialX) || !m_dYValue.Equals(initialY)) && m_bVisible)
                {
                    bool bCancelRendering = false;
                    if (this.PositionChanged != null)
                    {
                        PositionChangedSeriesEventMarkerEventArgs eventArgs = new PositionChangedSeriesEventMarkerEventArgs();
                        eventArgs.CancelRendering = bCancelRendering;
                        eventArgs.Marker = this;
                        eventArgs.X = m_dXValue;
                        eventArgs.Y = m_dYValue;
                        this.PositionChanged(this, eventArgs);
                        bCancelRendering = eventArgs.CancelRendering;
                    }

                    // While still in Drag, the next check forces the flag true after any change,
                    // so CancelRendering matters only if the state has left Drag.
                    m_bFireUserInteractiveEvent = m_bFireUserInteractiveEvent || !bCancelRendering;
                    if (m_eInteraction == InteractionState.Drag)
                    {
                        m_bFireUserInteractiveEvent = true;
                    }
                }
                else
                {
                    // With no change, an event is still requested on a state change, for example
                    // from Selecting to Drag.
                    m_bFireUserInteractiveEvent = m_bFireUserInteractiveEvent || m_eInteractionPrev != m_eInteraction;
                }
            }

            return result;
        }

        /// <summary>
        /// Dragged values go straight into the free axes: AtXValue copies the drag X and AtYValue
        /// copies the drag Y. SnapToPoints or TrackSeries then overwrite X or Y from the data point
        /// nearest the drag. When no point is found, the old values stay.
        /// </summary>
        private void ApplyDragValues(double xAxisMin, double xAxisMax)
        {
            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue)
            {
                m_dXValue = m_dragValue.X;
            }
            if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue)
            {
                m_dYValue = m_dragValue.Y;
            }

            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints
                || m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
            {
                // Freeform series are solved in pixel space, by X only when the mode is AtXValue.
                // The point is then read from m_aPoints or m_aPointsWithErrors, depending on
                // m_pointsType.
                if (nvjep is FreeformPointLineSeries)
                {
                    FreeformPointLineSeries series = nvjep as FreeformPointLineSeries;
                    LineSeriesCoordinateSolveResult solveResult = SolveNearestFreeformPoint(xAxisMin, xAxisMax, series, m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue);

                    if (solveResult.SolveStatus == LineSeriesSolveStatus.OK)
                    {
                        if (series.m_pointsType == PointsType.Points)
                        {
                            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                            {
                                m_dXValue = series.m_aPoints[solveResult.MinIndex].X;
                            }
                            if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
                            {
                                m_dYValue = series.m_aPoints[solveResult.MinIndex].Y;
                            }
                        }
                        else
                        {
                            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                            {
                                m_dXValue = series.m_aPointsWithErrors[solveResult.MinIndex].X;
                            }
                            if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
                            {
                                m_dYValue = series.m_aPointsWithErrors[solveResult.MinIndex].Y;
                            }
                        }
                    }
                }
                else if (nvjep is LiteFreeformLineSeries)
                {
                    // Lite freeform series index their points directly with the series indexer,
                    // using the solver's MinIndex.
                    LiteFreeformLineSeries series = nvjep as LiteFreeformLineSeries;
                    LineSeriesCoordinateSolveResult solveResult = SolveNearestLiteFreeformPoint(xAxisMin, xAxisMax, series, m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue);

                    if (solveResult.SolveStatus == LineSeriesSolveStatus.OK)
                    {
                        if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                        {
                            m_dXValue = series[solveResult.MinIndex].X;
                        }
                        if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
                        {
                            m_dYValue = series[solveResult.MinIndex].Y;
                        }
                    }
                }
                else if (nvjep is IDataReader)
                {
                    // A sample series gets GetSampleIndex and is then moved to the next sample if
                    // that one is closer. For example, if index 1 is returned for drag X 1.7 with
                    // samples at 1 and 2, the distances 0.3 < 0.7 move it to 2. The next index is
                    // checked against natwq first.
                    int srcPointIndex = -1;
                    IDataReader dataSeries = nvjep as IDataReader;
                    if (nvjep is SampleDataSeries)
                    {
                        SampleDataSeries sampleDataSeries = nvjep as SampleDataSeries;
                        srcPointIndex = sampleDataSeries.GetSampleIndex(m_dragValue.X);
                        if ((srcPointIndex + 1) < sampleDataSeries.natwq
                            && (Math.Abs(m_dragValue.X - dataSeries.ycjiy(srcPointIndex + 1))
                                < Math.Abs(m_dragValue.X - dataSeries.ycjiy(srcPointIndex))))
                        {
                            srcPointIndex++;
                        }
                    }
                    else
                    {
                        // Other data readers find the nearest index with GetMinimumIndexFast,
                        // passing ycjja() as its bound.
                        srcPointIndex = SeriesBaseXY.GetMinimumIndexFast(dataSeries, m_dragValue.X, dataSeries.ycjja());
                    }

                    // A negative index means no point was found, so the marker values are left
                    // unchanged.
                    if (0 <= srcPointIndex)
                    {
                        if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                        {
                            m_dXValue = dataSeries.ycjiy(srcPointIndex);
                        }
                        if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries)
                        {
                            m_dYValue = dataSeries.ycjiz(srcPointIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The result starts as NoPointsFound with MinValue sentinels and MinIndex -1, so callers
        /// only need to check SolveStatus.
        /// </summary>
        private LineSeriesCoordinateSolveResult SolveNearestFreeformPoint(double xMin, double xMax, FreeformPointLineSeries series, bool nearestByX)
        {
            LineSeriesCoordinateSolveResult result = new LineSeriesCoordinateSolveResult();
            result.CoordBottom = result.CoordTop = float.MinValue;
            result.MinIndex = -1;
            result.NearestX = float.MinValue;
            result.PointCount = 0;
            result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;

            double xResult = double.MinValue;
            double yResult = double.MinValue;
            int index = -1;

			int x, y;

			// During a drag, the pixel comes from the drag value when both parts are numbers;
			// otherwise it comes from the raw mouse click plus movement. When not dragging, it is
			// converted from the stored X and Y values.
			if(m_bDraggedByUser)//interactive
			{
				if (!ChartTools.IsNaN(m_dragValue.X) && !ChartTools.IsNaN(m_dragValue.Y))
				{
					x = (int)series.natkp.xqrng(m_dragValue.X, xMin, xMax);
					y = (int)series.nvjga.ValueToCoord(m_dragValue.Y, false);
				}
				else
				{
					x = m_iMouseXClick + m_iMouseXDiffer;
					y = m_iMouseYClick + m_iMouseYDiffer;
				}
			}
			else
			{
				x = (int)series.natkp.xqrng(m_dXValue, xMin, xMax);
				y = (int)series.nvjga.ValueToCoord(m_dYValue, false);
			}


			// On success, CoordTop and CoordBottom both get the found point's Y pixel, and
			// NearestX gets its X pixel converted with xMin and xMax.
			if (series.p_solveNearestDataPointByCoord(x, y, out xResult, out yResult, out index, false, nearestByX))
            {
                result.CoordBottom = result.CoordTop = series.nvjga.ValueToCoord(yResult, false);
                result.MinIndex = index;
                result.NearestX = series.natkp.xqrng(xResult, xMin, xMax);
                result.PointCount = 1;
                result.SolveStatus = LineSeriesSolveStatus.OK;
            }

            return result;
        }
        /// <summary>
        /// Same pixel selection and result filling as SolveNearestFreeformPoint, but the series
        /// solver is SolveNearestSampleByCoord.
        /// </summary>
        private LineSeriesCoordinateSolveResult SolveNearestLiteFreeformPoint(double xMin, double xMax, LiteFreeformLineSeries series, bool nearestByX)
        {
            LineSeriesCoordinateSolveResult result = new LineSeriesCoordinateSolveResult();
            result.CoordBottom = result.CoordTop = float.MinValue;
            result.MinIndex = -1;
            result.NearestX = float.MinValue;
            result.PointCount = 0;
            result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;

            double xResult = double.MinValue;
            double yResult = double.MinValue;
            int index = -1;

            int x, y;

            if (m_bDraggedByUser)//interactive
            {
                if (!ChartTools.IsNaN(m_dragValue.X) && !ChartTools.IsNaN(m_dragValue.Y))
                {
                    x = (int)series.natkp.xqrng(m_dragValue.X, xMin, xMax);
                    y = (int)series.nvjga.ValueToCoord(m_dragValue.Y, false);
                }
                else
                {
                    x = m_iMouseXClick + m_iMouseXDiffer;
                    y = m_iMouseYClick + m_iMouseYDiffer;
                }
            }
            else
            {
                x = (int)series.natkp.xqrng(m_dXValue, xMin, xMax);
                y = (int)series.nvjga.ValueToCoord(m_dYValue, false);
            }


            if (series.SolveNearestSampleByCoord(x, y, out xResult, out yResult, out index))
            {
                result.CoordBottom = result.CoordTop = series.nvjga.ValueToCoord(yResult, false);
                result.MinIndex = index;
                result.NearestX = series.natkp.xqrng(xResult, xMin, xMax);
                result.PointCount = 1;
                result.SolveStatus = LineSeriesSolveStatus.OK;
            }

            return result;
        }

        /// <summary>
        /// Gives the marker's pixel position. In interactive mode it is taken from stored pixels
        /// plus the grab offsets m_iDragOffsetX and m_iDragOffsetY; otherwise it is converted from XValue and YValue.
        /// </summary>
        internal void  rspvt(out int x, out int y)
        {
            if (m_bDraggedByUser)
            {
                // Example: a click at X 100, a grab offset of -4 and a movement of 25 give pixel
                // 121.
                x = m_iMouseXClick + m_iDragOffsetX + m_iMouseXDiffer;
                y = m_iMouseYClick + m_iDragOffsetY + m_iMouseYDiffer;
            }
            else
            {
                // Outside a drag, xqrne and faozf convert the stored axis values to pixels.
                x = (int)natkp.xqrne(m_dXValue, false);
                y = (int)nvjga.faozf(m_dYValue);
            }
        }

        /// <summary>
        /// Turns a pointer pixel plus the grab offsets into m_dragValue. It does nothing unless the
        /// chart is valid and has an XY view.
        /// </summary>
        protected override void SetItemDragPosition(int x, int y, bool FinalPosition)
        {
            if(ChartExtensions.IsValid(m_Chart, false) && m_Chart.m_viewXY != null)
            {

                //for Y vertical series drag - stay at vertical range
                double xTempValue;

                AxisX xAxis = natkp;
                AxisY yAxis = nvjga;

                // Missing axes are fetched from the owner series; if either is still null, no drag
                // value is produced.
                if (natkp == null || nvjga == null)
                {
                    if (nvjep is SeriesBaseXY)
                    {
                        SeriesBaseXY series = nvjep as SeriesBaseXY;
                        natkp = xAxis = series.natkp;
                        nvjga = yAxis = series.nvjga;
                        if (xAxis == null)
                        {
                            return;
                        }
                        if (yAxis == null)
                        {
                            return;
                        }
                    }
                }
                if (xAxis != null && yAxis != null)
                {
                    xAxis.CoordToValuePx(x + m_iDragOffsetX, out xTempValue, m_bClipInsideGraph);

                    double yTempValue;
                    int yTemp = y + m_iDragOffsetY;

                    // When clipping, Y is clamped between the top margin and lmtcs minus the
                    // bottom margin. For example, a top margin of 30, lmtcs 500 and a bottom
                    // margin of 40 give a range of 30 to 460.
                    if (m_bClipInsideGraph)
                    {
                        if (yTemp < m_Chart.m_viewXY.m_iMarginTop)
                        {
                            yTemp = m_Chart.m_viewXY.m_iMarginTop;
                        }
                        else if (m_Chart.lmtcs - m_Chart.m_viewXY.m_iMarginBottom < yTemp)
                        {
                            yTemp = m_Chart.lmtcs - m_Chart.m_viewXY.m_iMarginBottom;
                        }
                    }
                    // The clamped pixel is converted to a Y value, and both values replace
                    // m_dragValue together.
                    yAxis.anfjc(yTemp, out yTempValue);
                    m_dragValue = new PointDouble2D(xTempValue, yTempValue);
                }
            }
        }

        /// <summary>
        /// Gets event marker's series.
        /// </summary>
        /// <returns>The event marker's series</returns>
        public SeriesBaseXY GetOwnerSeries()
        {
            // The explicit cast gives null for no owner and throws InvalidCastException for an
            // owner of another type.
            return (SeriesBaseXY) nvjep;
        }

        /// <summary>
        /// Works out where to draw the marker for one segment. It returns false when the marker is
        /// hidden here. On true, coordX and coordY (and coordY2 for high-low ranges) hold pixels
        /// with m_offset added. It also refreshes the cached axes and, outside a drag, m_dragValue,
        /// and it uses the ref flags to report tracking and group updates.
        /// </summary>
        internal bool rspvu(dgjti solveByCoord, ViewXY view, SeriesBaseXY xySeries,
            AxisX xAxis, double xMin, double xMax, int segmentIndex, int segmentCount, int sweepPageIndex,
            float graphLeft, float graphRight, float graphTop, float graphHeight, double sweepPosition, double rangeStart, double rangeEnd, bool requestTracking,
            ref bool trackingUpdated, ref bool groupUpdateNeeded, out bool showTooltip, out float coordX, out float coordY, out float coordY2)
        {
            // The outputs are preset so every early return leaves defined values.
            showTooltip = false;
            coordX = coordY = coordY2 = float.MinValue;

            if (!m_bVisible)
            {
                return false;
            }

            // Only the series' own X axis draws this marker.
            if (xySeries.natkp != xAxis)
            {
                return false;
            }

            // A NaN X always hides the marker. A NaN Y hides it only in AtYValue mode, because
            // other modes derive Y.
            if (ChartTools.IsNaN(m_dXValue) || m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue && ChartTools.IsNaN(m_dYValue))
            {
                return false;
            }

            // X must fall inside this segment's main area, subject to clipping.
            if (!AxisX.IsValueInMainArea(xAxis, segmentIndex, m_dXValue, m_bClipInsideGraph))
            {
                return false;
            }

            natkp = xySeries.natkp;
            nvjga = xySeries.nvjga;

            LineSeriesCoordinateSolveResult solveResult = new LineSeriesCoordinateSolveResult();
            solveResult.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
            solveResult.CoordTop = float.MinValue;
            solveResult.CoordBottom = float.MinValue;
            solveResult.NearestX = float.MinValue;
            bool bSolveResultInit = false;

            //snap to points (data points, not visual points)
            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
            {
                // Holds the snapped data X for data-reader series and feeds NearestX below.
                double xValue = 0;
                if (nvjep is FreeformPointLineSeries)
                {
                    // With nearestByX false, freeform points are matched by both pixel
                    // coordinates.
                    solveResult = SolveNearestFreeformPoint(xMin, xMax, nvjep as FreeformPointLineSeries, false);
                }
                else if (nvjep is LiteFreeformLineSeries)
                {
                    solveResult = SolveNearestLiteFreeformPoint(xMin, xMax, nvjep as LiteFreeformLineSeries, false);
                }
                else
                {
                    // Data readers use the same nearest-index search as ApplyDragValues, but start
                    // from m_dXValue instead of the drag X.
                    int srcPointIndex = 0;
                    solveResult = new LineSeriesCoordinateSolveResult();
                    if (nvjep is IDataReader)
                    {
                        IDataReader dataSeries = nvjep as IDataReader;
                        if (nvjep is SampleDataSeries)
                        {
                            SampleDataSeries sampleDataSeries = nvjep as SampleDataSeries;
                            srcPointIndex = sampleDataSeries.GetSampleIndex(m_dXValue);
                            if ((srcPointIndex + 1) < sampleDataSeries.natwq)
                            {
                                double xValueNext = dataSeries.ycjiy(srcPointIndex + 1);
                                if (Math.Abs(m_dXValue - xValueNext)
                                    < Math.Abs(m_dXValue - dataSeries.ycjiy(srcPointIndex)))
                                {
                                    srcPointIndex++;
                                }
                            }
                        }
                        else
                        {
                            srcPointIndex = SeriesBaseXY.GetMinimumIndexFast(dataSeries, m_dXValue, dataSeries.ycjja());
                        }

                        if (0 <= srcPointIndex)
                        {
                            xValue = dataSeries.ycjiy(srcPointIndex);
                            // The found point's Y value becomes the pixel stored in both CoordTop
                            // and CoordBottom.
                            solveResult.CoordTop = solveResult.CoordBottom = nvjga.faozf(dataSeries.ycjiz(srcPointIndex));
                        }
                        else
                        {
                            solveResult.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                        }
                    }

                    // A found index fills the result as OK; a negative one hides the marker.
                    if (0 <= srcPointIndex)
                    {
                        solveResult.MinIndex = srcPointIndex;
                        solveResult.NearestX = xAxis.xqrng(xValue, xMin, xMax);
                        solveResult.PointCount = 1;
                        solveResult.SolveStatus = LineSeriesSolveStatus.OK;
                    }
                    else
                    {
                        return false;
                    }
                }

                // The snapped pixel is used only when the axis has a single segment (index 0 of
                // 1). Otherwise X is converted directly for the sweep page.
                if (solveResult.SolveStatus == LineSeriesSolveStatus.OK
                    && (segmentIndex == 0 && segmentCount == 1) )
                {
                    coordX = solveResult.NearestX;
                    // With clipping on, the marker is hidden when its half-width lies wholly
                    // outside the graph, unless a scrolling axis has coordX inside. For example,
                    // with graphLeft 50 and width 10, coordX 44 gives 49 < 50 and is hidden, while
                    // 46 gives 51 and is shown.
                    if (m_bClipInsideGraph
                        && !(xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling && graphLeft <= coordX && coordX < graphRight)
                        && (graphLeft > coordX + UniformData.m_dWidth / 2.0 || coordX - UniformData.m_dWidth / 2.0 > graphRight))
                    {
                        return false;
                    }
                    
                    // During a drag, the drag X snaps to the found point's X so the pointer-driven
                    // value follows the snapped point.
                    if (m_bDraggedByUser) //interactive
                    {
                        if (nvjep is FreeformPointLineSeries)
                        {
                            FreeformPointLineSeries series = nvjep as FreeformPointLineSeries;
                            if (series.m_pointsType == PointsType.Points)
                            {
                                m_dragValue.X = series.m_aPoints[solveResult.MinIndex].X;
                            }
                            else
                            {
                                m_dragValue.X = series.m_aPointsWithErrors[solveResult.MinIndex].X;
                            }
                        }
                        else
                        {
                            m_dragValue.X = xValue;
                        }
                    }
                }
                else
                {
                    // Multi-segment or unsolved cases convert X with the sweep position and page,
                    // ignoring the data points.
                    coordX = (float)xAxis.ValueToCoordConversion(xMin, rangeStart, rangeEnd, m_dXValue, sweepPosition, sweepPageIndex, graphLeft, graphRight);
                }
            }
            else//not snap to points
            {
                // AtXValue mode places X straight from the value with the same sweep-aware
                // conversion.
                coordX = (float)xAxis.ValueToCoordConversion(xMin, rangeStart, rangeEnd, m_dXValue, sweepPosition, sweepPageIndex, graphLeft, graphRight);
            }

			// Whether the series is trackable decides which TrackSeries branch is used; the
			// high-low check decides how Y is taken from a solve.
			bool isTrackable = xySeries is ITrackable;
			bool isHighLowSeriesBase = xySeries is HighLowSeriesBase;

            #region Track type
            switch (m_enumVertPosition)
            {
                case SeriesEventMarkerVerticalPosition.TrackSeries:
                    if (xySeries is FreeformPointLineSeries)
                    {
                        FreeformPointLineSeries straightLineSeries = xySeries as FreeformPointLineSeries;
                        // Freeform points are matched by X only for an AtXValue Y-axis hollow
                        // marker on a visible line, so the marker follows the line at its own X.
                        bool isYAxisHollow = m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue
                                            && straightLineSeries.m_bLineVisible
                                            && m_symbol != null
                                            && (m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis
                                                || m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive);

                        // A successful solve from the snapping step is reused rather than
                        // repeated.
                        if (solveResult.SolveStatus != LineSeriesSolveStatus.OK)
                        {
                            solveResult = SolveNearestFreeformPoint(xMin, xMax, straightLineSeries, isYAxisHollow);
                        }

                        if (solveResult.SolveStatus == LineSeriesSolveStatus.OK)
                        {
                            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                            {
                                coordX = solveResult.NearestX;
                            }
                            coordY = solveResult.CoordTop;
                        }
                    }
                    else if (xySeries is LiteFreeformLineSeries)
                    {
                        // Lite freeform series follow the same rules as FreeformPointLineSeries,
                        // using the series' m_bVisible in place of a line visibility flag.
                        LiteFreeformLineSeries litefreeFormLineSeries = xySeries as LiteFreeformLineSeries;
                        bool isYAxisHollow = m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue
                                            && litefreeFormLineSeries.m_bVisible
                                            && m_symbol != null
                                            && (m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxis
                                                || m_symbol.m_enumShape == SeriesMarkerPointShape.HollowYAxisActive);

                        if (solveResult.SolveStatus != LineSeriesSolveStatus.OK)
                        {
                            solveResult = SolveNearestLiteFreeformPoint(xMin, xMax, litefreeFormLineSeries, isYAxisHollow);
                        }

                        if (solveResult.SolveStatus == LineSeriesSolveStatus.OK)
                        {
                            if (m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints)
                            {
                                coordX = solveResult.NearestX;
                            }
                            coordY = solveResult.CoordTop;
                        }
                    }
                    else if (isTrackable)
                    {
                        // A trackable series is solved only when clipping is off or X is within
                        // xMin to xMax. Otherwise the last tracked Y pixel luqse is reused, so the
                        // marker keeps its height.
                        if (!m_bClipInsideGraph || (m_dXValue >= xMin && m_dXValue <= xMax))
                        {
                            if (!bSolveResultInit)
                            {
                                // Solves the series at the current X pixel through the supplied
                                // delegate for this segment.
                                solveResult = solveByCoord(coordX, segmentIndex, -1);
                            }

                            if (solveResult.SolveStatus == LineSeriesSolveStatus.OK)
                            {
                                // High-low series take the top; others take the midpoint. For
                                // example, a top of 100 and a bottom of 120 give 110, which is
                                // also saved in luqse.
                                if (isHighLowSeriesBase)
                                {
                                    coordY = solveResult.CoordTop;
                                }
                                else
                                {
                                    coordY = (solveResult.CoordTop + solveResult.CoordBottom) / 2f;
                                }
                                luqse = coordY;
                            }
                        }
                        else
                        {
                            coordY = luqse;
                        }

                        // The ref flag is only ever raised here, never cleared, so several markers
                        // can report into one flag.
                        if (requestTracking)
                        {
                            trackingUpdated = true;
                        }

                    }
                    else //this is signal for group update
                    {
                        // Zero coordinates go back with groupUpdateNeeded set. The method still
                        // returns true after the offset is added.
                        coordY = coordY2 = 0;
                        coordX = 0;
                        groupUpdateNeeded = true;
                    }

                    //point line series and high low series and freeform line series
                    if (xySeries is PointLineSeriesBase && rspvp())
                    {
                        // Y-axis hollow markers on point-line series place Y on the series line.
                        // The delegate is used when no solve succeeded yet, except for freeform
                        // series, which keep their own solver's result.
                        if (solveResult.SolveStatus != LineSeriesSolveStatus.OK
                            && !(xySeries is FreeformPointLineSeries))
                        {
                            solveResult = solveByCoord(coordX, segmentIndex, -1);
                        }
                        if (solveResult.SolveStatus == LineSeriesSolveStatus.OK)
                        {
                            // nearestY holds an X pixel: the snapped NearestX in SnapToPoints
                            // mode, otherwise the current coordX.
                            float nearestY = m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.SnapToPoints
                                ? solveResult.NearestX
                                : coordX;

                            coordX = nearestY;

                            if (xySeries is HighLowSeriesBase)
                            {
                                (xySeries as HighLowSeriesBase).SetUpSensibleCoordsForTransition(ref nearestY, solveResult, true, ref coordY, ref coordY2, xMin, xMax);
                                // The high-low helper fills coordY and coordY2, and a tooltip is
                                // requested only when they differ.
                                showTooltip = coordY2 != coordY;
                            }
                            else if (xySeries is FreeformPointLineSeries)
                            {
                                // The freeform solver put the same Y pixel in CoordTop and
                                // CoordBottom.
                                coordY = solveResult.CoordBottom;
                            }
                            else
                            {
                                // Other point-line series are asked for the Y pixel at nearestY.
                                coordY = xySeries.SolveNearestPointYValueY(ref nearestY, false, solveResult,  new DigitalLineSeriesCoordinateSolveResult(),
                                    m_enumVertPosition == SeriesEventMarkerVerticalPosition.TrackSeries,
                                    xMin, xMax, null);
                            }
                        }
                    }

                    break;


                case SeriesEventMarkerVerticalPosition.AtYValue:
                    // AtYValue converts the stored Y; ZeroLevel converts value 0.
                    coordY = nvjga.faozf(m_dYValue);
                    break;

                case SeriesEventMarkerVerticalPosition.ZeroLevel:
                    coordY = nvjga.faozf(0);
                    break;

                case SeriesEventMarkerVerticalPosition.YAxisTop:
                    // Fixed placements use the graph rectangle. For example, graphTop 40 and
                    // height 300 give 40 at the top, 190 at the centre and 340 at the bottom;
                    // unknown modes use the centre.
                    coordY = graphTop;
                    break;

                case SeriesEventMarkerVerticalPosition.YAxisCenter:
                    coordY = graphTop + graphHeight / 2f;
                    break;

                case SeriesEventMarkerVerticalPosition.YAxisBottom:
                    coordY = graphTop + graphHeight;
                    break;

                default:
                    coordY = graphTop + graphHeight / 2f;
                    break;
            }
            #endregion

            if (m_bDraggedByUser)  //interactive - mouse drag
            {
                // Because && binds tighter than ||, this reads as: (not trackable and not
                // freeform) or AtYValue.
                if (!isTrackable && !(xySeries is FreeformPointLineSeries) || m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue)
                {
                    //if user drags the maker insted of point - drag should keep its y coordinate not jump to track series
                    coordY = nvjga.faozf(m_dragValue.Y);
                }
            }
            else
            {
                // Outside a drag, the drag value is rebuilt from the final pixels, so a drag
                // started later begins from the drawn position.
                double xDragValue;
                xAxis.CoordToValuePx((int)coordX, out xDragValue, m_bClipInsideGraph);

                double yDragValue;
                nvjga.CoordToValue(coordY, out yDragValue);
                m_dragValue = new PointDouble2D(xDragValue, yDragValue);
            }

            // The offset is added after the drag value is taken, so m_dragValue never includes it.
            if(m_offset != null)
            {
                coordX += m_offset.m_iX;
                coordY += m_offset.m_iY;
                coordY2 += m_offset.m_iY;
            }
            // The interactive event request is cleared on every successful render.
            m_bFireUserInteractiveEvent = false;
            return true;
        }

		/// <summary>
		/// Generates a description string for an object. 
		/// </summary>
		/// <returns>Empty string.</returns>
		public override string ToString() 
		{
			// Always returns an empty string, whatever the marker's state.
			return "";
		}

        #endregion // Methods 

        #region Nested classes 

        /// <summary>
        /// The delegate to use for handlers that receive the PositionChanged event.
        /// </summary> 
        [Description("The delegate to use for handlers that receive the PositionChanged event.")]
        public delegate void PositionChangedEventHandler(object sender, PositionChangedSeriesEventMarkerEventArgs e);

        #endregion Nested classes 

        #region Delegates and Events (1) 

        // Events (1) 
        /// <summary>
        /// Event occurs when x or y double value was changed.
        /// </summary> 
        [Description("Event marker X or Y value has been changed.")]
        public event PositionChangedEventHandler PositionChanged;

        #endregion Delegates and Events 



		#region Properties (4)

        #region Vertical position (enum, deafult:SeriesEventMarkerVerticalPosition.AtYValue)

        /// <summary>
        /// Setting TrackSeries is refused when the owner is neither ITrackable nor
        /// FreeformPointLineSeries. An information message is reported if the chart is valid, and
        /// the old mode is kept.
        /// </summary>
        [Description("Vertical position.")]
        [DefaultValue(SeriesEventMarkerVerticalPosition.AtYValue)]
        public SeriesEventMarkerVerticalPosition VerticalPosition
		{
			get
			{
                return m_enumVertPosition;
            }
			set
			{
                if (nvjep != null && !(nvjep is ITrackable) && !(nvjep is FreeformPointLineSeries)
				    && value == SeriesEventMarkerVerticalPosition.TrackSeries)
                {
					if(ChartExtensions.IsValid(m_Chart, false))
					{
                        m_Chart.ReportChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, this,
                            tcxcn.pwimw(53975), "");
					}
                    return;
                }

                // Once accepted, AtYValue mode resyncs the drag value from the stored values
                // during a drag so the marker does not jump, and it sets the SizeAll cursor; other
                // modes set SizeWE.
                m_enumVertPosition = value;

                if (m_enumVertPosition == SeriesEventMarkerVerticalPosition.AtYValue)
                {
                    if(m_bDraggedByUser)//interactive
					{
						m_dragValue = new PointDouble2D(m_dXValue, m_dYValue);
					}
                    m_cursorDragging = Cursors.SizeAll;
                }
                else
                {
                    m_cursorDragging = MouseCursors.SizeWE;
                }
                // A change notice with flag value 0 is sent for every accepted set, even when the
                // value is the same.
                ExecPropertyChanged(this, this, 0, "");//andle change

            }
		}
        #endregion
        #region Horizontal position (enum, deafult:SeriesEventMarkerHorizontalPosition.SnapToPoints)
        /// <summary>
        /// Accepts any value. AtXValue resyncs the drag value during a drag and sets SizeAll; other
        /// values set SizeWE. Both position setters write m_cursorDragging, so the one set last
        /// decides the cursor.
        /// </summary>
        [Description("Horizontal position.")]
        [DefaultValue(SeriesEventMarkerHorizontalPosition.SnapToPoints)]
        public SeriesEventMarkerHorizontalPosition HorizontalPosition
		{
			get
			{
				return m_enumHorizPosition;
			}
			set
			{
				m_enumHorizPosition = value;

				if(m_enumHorizPosition == SeriesEventMarkerHorizontalPosition.AtXValue)
				{
					if(m_bDraggedByUser)//interactive
					{
						m_dragValue = new PointDouble2D(m_dXValue, m_dYValue);
					}
					m_cursorDragging = Cursors.SizeAll;
				}
				else
				{
					m_cursorDragging = MouseCursors.SizeWE;
				}
				ExecPropertyChanged(this, this, 0, "");//andle change

			}
		}
		#endregion
		#region X value

		/// <summary>
		/// The setter always stores the value and, during a drag, copies it into the drag X.
		/// </summary>
		[Description("X value of marker.")]
		[DefaultValue(typeof(double),"0")]
		public double XValue
		{
			get
			{
				return m_dXValue;
			}
			set
			{
				bool valueChanged = false;
				// Change is tested with double.Equals, so setting NaN over NaN counts as unchanged
				// and raises nothing.
				if(!m_dXValue.Equals(value))
				{
					valueChanged = true;
				}
				m_dXValue = value;
				if (m_bDraggedByUser)//interactive
				{
					m_dragValue.X = m_dXValue;
				}
				if(valueChanged)
				{
					uint xAndYAxesMask = 0;
					bool bCancelRendering = false;
					if (this.PositionChanged != null)
					{
						PositionChangedSeriesEventMarkerEventArgs eventArgs = new PositionChangedSeriesEventMarkerEventArgs();
                        eventArgs.CancelRendering = bCancelRendering;
                        eventArgs.Marker = this;
						eventArgs.X = m_dXValue;
						eventArgs.Y = m_dYValue;
						this.PositionChanged(this, eventArgs);
						bCancelRendering = eventArgs.CancelRendering;
					}
					// A handler that sets CancelRendering changes the value passed to
					// ExecPropertyChanged from 0 to 32768u.
					if(bCancelRendering)
					{
						xAndYAxesMask = 32768u;
					}
					ExecPropertyChanged(this, this, xAndYAxesMask, "");//andle change
				}
			}
		}
		#endregion
		#region Y value

		/// <summary>
		/// Same rules as XValue, applied to the Y value and the drag Y.
		/// </summary>
		[Description("Y value of marker.")]
		[DefaultValue(typeof(double),"0")]
		public double YValue
		{
			get
			{
				return m_dYValue;
			}
			set
			{
				bool valueChanged = false;
				// The double.Equals test again treats NaN over NaN as no change, so no
				// PositionChanged and no change notice are sent.
				if(!m_dYValue.Equals(value))
				{
					valueChanged = true;
				}
				m_dYValue = value;
				if (m_bDraggedByUser)//interactive
				{
					m_dragValue.Y = m_dYValue;
				}
				if(valueChanged)
				{
					uint xAndYAxesMask = 0;
					bool bCancelRendering = false;
					if (this.PositionChanged != null)
					{
						PositionChangedSeriesEventMarkerEventArgs eventArgs = new PositionChangedSeriesEventMarkerEventArgs();
                        eventArgs.CancelRendering = bCancelRendering;
                        eventArgs.Marker = this;
						eventArgs.X = m_dXValue;
						eventArgs.Y = m_dYValue;
						this.PositionChanged(this, eventArgs);
						bCancelRendering = eventArgs.CancelRendering;
					}
					if(bCancelRendering)
					{
						xAndYAxesMask = 32768u;
					}
					ExecPropertyChanged(this, this, xAndYAxesMask, "");//andle change
				}
			}
		}
		#endregion


		#endregion // Properties
	}
	#endregion // SeriesEventMarker
}
