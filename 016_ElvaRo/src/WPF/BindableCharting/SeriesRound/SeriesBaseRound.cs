// Joined from 017_ElvaRo/src/ElvaRo/WPF/ChartingMVVM/SeriesRound/SeriesBaseRound.cs (this flavour holds no copy), adapted to ElvaRo.WPF.BindableCharting.
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.WPF.BindableCharting.SeriesPolar;
using ElvaRo.WPF.BindableCharting.Titles;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.Views.ViewRound;
using DObj = System.Windows.DependencyObject;
using D2D = ElvaRo.WPF.BindableCharting.RenderingDefinitionsExtensionNET2;

namespace ElvaRo.WPF.BindableCharting.SeriesRound
{
	/// <summary>
	///	PolarSeries base class.
	/// </summary>
	[Serializable()]
	[Description("PolarSeries base class.")]
	public abstract class SeriesBaseRound : RoundItemBase, IDisposable, IDDContainer, ILegendBoxObjectContainer
	{
		#region Universal properties
		#region VariablesPrivate
		/// <summary>
		/// These draw-data managers are built from the series state and are not serialized.
		/// FreeDrawData releases the three path managers, and FreeDirectXDrawData releases the
		/// three vertex managers.
		/// </summary>
		[NonSerialized]
		internal DDMan m_drawDataFill;
		[NonSerialized]
		internal DDMan m_drawDataLine;
		[NonSerialized]
		internal DDMan m_drawDataPoint;
		[NonSerialized]
		internal DDMan m_drawVerticesFill;
		[NonSerialized]
		internal DDMan m_drawVerticesLine;
		[NonSerialized]
		internal DDMan m_drawVerticesPoint;
		[NonSerialized]
		internal bool m_bDataChanged;
	    [NonSerialized]
	    protected ViewRoundBase m_View;
		#endregion

		#region constants
		protected const int ciPointInitialSize = 0;
		#endregion
		#region VariablesPublic
		internal LineStyle m_lineStyle;
		internal bool m_bLineVisible = true;
		internal bool m_bPointsVisible = false;
		internal PointShapeStyle m_pointStyle;

		/// <summary>
		/// This bounds the loop in InvalidateData_, which indexes both m_aPoints and
		/// m_PreCalculatedPF, so it must never exceed m_aPoints.Length.
		/// </summary>
		[NonSerialized]
		internal int m_iRenderedPointsCount = 0;
		#endregion
		#endregion
		/// <summary>
		/// This mirrors the ColorStyle property. ColorStyleChanged compares against it to skip
		/// repeated values.
		/// </summary>
		internal PolarColorStyle m_ColorStyle;
        #region to be accessed externally - abstract, virtual

		public abstract bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax);
		#endregion

		[NonSerialized]
		internal int m_iTag = -1;
		private bool m_bAllowMarkerSnapping = true;
		/// <summary>
		/// This lock is not serialized, and field initializers do not run on deserialization, so
		/// LcOnDeserialized recreates it.
		/// </summary>
		[NonSerialized]
		protected object m_lockDataPoints = new object();
		#region Constructor

		/// <summary>
		/// This constructor leaves m_View unset. OwnerView reads OwnerView_ from the base instead.
		/// </summary>
		protected SeriesBaseRound()
		{
		}

		protected SeriesBaseRound(ViewRoundBase owner) : base(owner)
		{
			m_View = owner;
		}


		/// <summary>
		///	Frees resources associated with this series.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Child styles, the title and the palette are disposed only on the managed path. The
			// fields are nulled on both paths, so a repeated call disposes nothing twice.
			if (disposing)
			{
				if (m_pointStyle != null)
					m_pointStyle.Dispose();
				if (m_lineStyle != null)
					m_lineStyle.Dispose();
                if (m_title != null)
                    m_title.Dispose();
			    if (m_palette != null)
			        m_palette.Dispose();
			}
            m_lineStyle = null;
			m_title = null;
			m_pointStyle = null;
		    m_palette = null;

			// The base is disposed last, after the children are released.
			base.Dispose(disposing);
		}
        /// <summary>
        /// This restores what serialization drops. The lock and legend entry are rebuilt, and the
        /// fill flag is set so draw data is rebuilt before the next use.
        /// </summary>
        [OnDeserialized()]
        private void LcOnDeserialized(StreamingContext context)
        {
            m_lockDataPoints = new object();
            m_legendBoxObject = new LegendBoxObject(this);
            m_bFillRequired = true;
        }
		#endregion

		#region Methods, internal creational
		/// <summary>
		///	Initializes this series with all of its default values.
		/// </summary>
		protected virtual void Construct()
		{
			// Each step creates a default child, sets its fields, and then pushes it with
			// SetCurrentValue. Bindings and local values set later can still override these
			// defaults. Derived classes call this after their own base constructor, as
			// AreaSeriesPolar does.
			SetDefaultsForStyles();
			SetDefaultsForPoints();
			SetDefaultsForPalette();
			SetDefaultsForTitle();

			m_legendBoxObject = new LegendBoxObject(this);
            // ColorStyleChanged returns early when the value equals m_ColorStyle.
            SetCurrentValue(ColorStyleProperty, m_ColorStyle);
		}

	    /// <summary>
	    /// The default point is a 10 x 10 circle, red with a black second colour and no gradient.
	    /// Fields are set first and then copied into the style's properties so both agree.
	    /// </summary>
	    private void SetDefaultsForPoints()
	    {
			m_pointStyle = new PointShapeStyle(this);
			ChartTools.ColorToRGBForShader(ref m_pointStyle.m_color1, RenderingDefinitions.ColorRD.Red, ref m_pointStyle.m_color1UI);
			ChartTools.ColorToRGBForShader(ref m_pointStyle.m_color2, RenderingDefinitions.ColorRD.Black, ref m_pointStyle.m_color2UI);
			m_pointStyle.m_enumLinearGradientDirection = Direction.None;
			m_pointStyle.m_enumShape = Shape.Circle;
			m_pointStyle.m_dHeight = 10;
			m_pointStyle.m_dWidth = 10;
            m_pointStyle.SetCurrentValue(PointShapeStyle.Color1Property, m_pointStyle.m_color1.ToColor());
			m_pointStyle.SetCurrentValue(PointShapeStyle.Color2Property, m_pointStyle.m_color2.ToColor());
			m_pointStyle.SetCurrentValue(PointShapeStyle.LinearGradientDirectionProperty, m_pointStyle.m_enumLinearGradientDirection);
			m_pointStyle.SetCurrentValue(PointShapeStyle.ShapeProperty, m_pointStyle.m_enumShape);
			m_pointStyle.SetCurrentValue(PointShapeStyle.HeightProperty, m_pointStyle.m_dHeight);
			m_pointStyle.SetCurrentValue(PointShapeStyle.WidthProperty, m_pointStyle.m_dWidth);
            
			// PointStylePropertyChanged returns early here, because m_pointStyle already equals
			// the new value.
			SetCurrentValue(PointStyleProperty, m_pointStyle);
        }

	    /// <summary>
	    /// The default line is 2 wide with normal antialiasing.
	    /// </summary>
	    private void SetDefaultsForStyles()
		{
			m_lineStyle = new LineStyle(this);
			m_lineStyle.m_dWidth = 2;
			m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;
            m_lineStyle.SetCurrentValue(LineStyle.WidthProperty, m_lineStyle.m_dWidth);
            m_lineStyle.SetCurrentValue(LineStyle.AntiAliasingProperty, m_lineStyle.m_enumAntiAliasing);

            // LineStylePropertyChanged returns early here, because m_lineStyle already holds this
            // object.
            SetCurrentValue(LineStyleProperty, m_lineStyle);
        }

		private void SetDefaultsForPalette()
		{
            // Unlike the styles and title, a palette later replaced by null stays null;
            // ReplacePalette creates no default.
            m_palette = new ValueRangePalette();
            SetCurrentValue(PaletteProperty, m_palette);
		}

		private void SetDefaultsForTitle()
		{
			// The title is hidden by default. Its text comes from the "UntitledSeries"
			// localization key, with a drop shadow offset 1,1 in black at alpha 200.
			m_title = new RoundSeriesTitle(this, DDManType.DDMANTItemObjectTitle);

            m_title.m_bVisible = false;
            m_title.m_strTitleText = LocalizationDictionary.TryGetString("UntitledSeries");
            m_title.m_dAngle = 0;

			ChartTools.ColorToRGBForShader(ref m_title.m_colorUI, System.Windows.Media.Colors.Red, ref m_title.m_colorRD);
			ChartTools.ColorToRGBForShader(ref m_title.m_shadow.m_colorRD, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, RenderingDefinitions.ColorRD.Black), ref m_title.m_shadow.m_colorUI);
			m_title.m_shadow.m_style = TextShadowStyle.DropShadow;
			m_title.m_shadow.m_offset.m_iX = 1;
			m_title.m_shadow.m_offset.m_iY = 1;

            m_title.SetCurrentValue(RoundSeriesTitle.VisibleProperty, m_title.m_bVisible);
            m_title.SetCurrentValue(RoundSeriesTitle.TextProperty, m_title.m_strTitleText);
			m_title.SetCurrentValue(RoundSeriesTitle.AngleProperty, m_title.m_dAngle);
            m_title.SetCurrentValue(RoundSeriesTitle.ColorProperty, m_title.m_colorUI);

            m_title.m_shadow.SetCurrentValue(TextShadow.DropColorProperty, m_title.m_shadow.m_colorUI);
            m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_title.m_shadow.m_style);
            m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.XProperty, m_title.m_shadow.m_offset.m_iX);
            m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.YProperty, m_title.m_shadow.m_offset.m_iY);
			
            // TitlePropertyChanged returns early here, because m_title already holds this object.
            SetCurrentValue(TitleProperty, m_title);
		}

		#endregion

		#region Methods, internal actions

		/// <summary>
		/// A null style is never kept. SetDefaultsForStyles creates a new one and writes it back to
		/// LineStyle. That re-enters LineStylePropertyChanged, which returns at once because the
		/// field already matches, and the outer call then notifies the owner.
		/// </summary>
		private void ReplaceLineStyle(LineStyle lineStyle)
		{
			m_lineStyle = lineStyle;
			if (m_lineStyle != null)
				m_lineStyle.Attach(this);
			else
                SetDefaultsForStyles();
		}

        private void ReplaceColorStyle(PolarColorStyle colorStyle)
        {
            m_ColorStyle = colorStyle;
        }
        /// <summary>
        /// The palette is stored as given, null included; it is neither attached nor replaced by a
        /// default.
        /// </summary>
        private void ReplacePalette(ValueRangePalette palette)
        {
            m_palette = palette;
            if(m_palette != null)
                m_palette = palette;
        }

		/// <summary>
		/// A null point style is replaced by defaults, in the same way as the line style.
		/// </summary>
		private void ReplacePointShapeStyle(PointShapeStyle pointStyle)
		{
			m_pointStyle = pointStyle;
			if (m_pointStyle != null)
				m_pointStyle.Attach(this);
			else
                SetDefaultsForPoints();
		}

		/// <summary>
		/// A null title is replaced by a default hidden title.
		/// </summary>
		private void ReplaceRoundSeriesTitle(RoundSeriesTitle title)
		{
			m_title = title;
			if (m_title != null)
				m_title.Attach(this);
			else
				SetDefaultsForTitle();
		}

	    /// <summary>
	    /// This returns true only when the flag actually changes.
	    /// </summary>
	    private bool ReplaceAllowMarkerSnapping(bool allowMarkerSnapping)
	    {
	        if (m_bAllowMarkerSnapping == allowMarkerSnapping) return false;
            m_bAllowMarkerSnapping = allowMarkerSnapping;
            return true;
        }

        /// <summary>
        /// This recomputes point coordinates, then notifies with flag 32.
        /// </summary>
        public virtual void InvalidateData()
        {
			InvalidateData_();
			Ownership_DDManEventOccurred(this, this, 32u, "");
	    }

        /// <summary>
        /// Sets the fill required flag, calculates PointFloats and asks repaint.
        /// </summary>
        /// <remarks>
        /// Should be used if you are sure that point values AND plot visual properties
        /// have changed
        /// </remarks>
        internal void InvalidateData_()
        {
			// Only SeriesBasePolar series keep precalculated coordinates. For any other series
			// this method does nothing, including the notification.
			if (this is SeriesBasePolar)
			{
				SeriesBasePolar serie = (this as SeriesBasePolar);
				// The buffer only grows, so it can be longer than m_aPoints. Only the first
				// m_iRenderedPointsCount entries are refreshed.
				if (serie.m_PreCalculatedPF.Length < serie.m_aPoints.Length)
					serie.m_PreCalculatedPF = (new PointFloat[serie.m_aPoints.Length]).ToRenderingType();
				
				for (int i = 0; i < m_iRenderedPointsCount; i++)
				{
					// With no transformation, the stored coordinates are left as they were.
					if (m_Transformation != null)
						serie.m_PreCalculatedPF[i] = D2D.ToPointFloat(m_Transformation.ValueToCoord((IPointPolar)serie.m_aPoints[i], true));
				}
				// The fill flag is set and draw data is freed, so the next draw uses the new
				// coordinates.
				m_bFillRequired = true;
				FreeDrawData(false);

				
				Ownership_DDManEventOccurred(this, this, 0u, "");
            }
        }

        

        #endregion

		#region Events

        #region MouseOver
	    /// <summary>
		/// Returns true if the series NEW interactivity state differs from current interactivity state (to motivate script based interactivity refresh).
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override bool Interactivity(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType type, Cursor cursor, bool cursorVisible, bool overCoordsSet, bool coordsOver)
		{
			// Interaction is reset to Idle and reports no change when it is off, when there is no
			// view or renderer, or when clipping applies and the position is already known to be
			// over the coordinates.
			if (!m_bUserInteraction || OwnerView == null || OwnerView.m_rd == null || (ClipInsideGraph && overCoordsSet))
			{
				m_uIState = UserInteractiveObject.InteractionState.Idle;
				return false;
			}

			base.Interactivity(e, type, cursor, cursorVisible, overCoordsSet, coordsOver);

			// Without mouse-over tracking, a drag ends on click, double click or button up, and
			// m_bEventMouseUp records the release.
			if (m_uIState == UserInteractiveObject.InteractionState.Drag && !m_bTrackMouseOver)
			{
				if (type == UserInteractiveDeviceEventType.ButtonClicked || type == UserInteractiveDeviceEventType.ButtonDoubleClicked || type == UserInteractiveDeviceEventType.ButtonUp)
				{
					m_uIState = UserInteractiveObject.InteractionState.Idle;
					m_bEventMouseUp = true;
					return true;
				}
			}
			// Once true, this flag stays true here; this method never clears it.
			m_bEventMouseUp = m_bEventMouseUp || m_uIState == UserInteractiveObject.InteractionState.Drag;
			// While dragging, this reports a change on every event so dragging keeps refreshing.
			return m_uIState != m_uIState_Old || m_uIState == UserInteractiveObject.InteractionState.Drag;
		}

		#endregion

		/// <summary>
		/// The interface call never frees the mother object.
		/// </summary>
		void IDDContainer.FreeDrawData()
		{
			FreeDrawData(false);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void FreeDrawData(bool bFreeMother = false)
		{
			// The fill flag is set before release, so freed data is always rebuilt before the next
			// use.
			m_bFillRequired = true;
			DDMan.FreeAndNull(ref m_drawDataFill);
			DDMan.FreeAndNull(ref m_drawDataLine);
			DDMan.FreeAndNull(ref m_drawDataPoint);
			FreeDirectXDrawData();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override void FreeDirectXDrawData()
		{
			// The vertex managers are freed and then nulled. The legend symbol and text bounds are
			// cleared with them.
			D2D.FreeObject(m_drawVerticesFill);
			D2D.FreeObject(m_drawVerticesLine);
			D2D.FreeObject(m_drawVerticesPoint);
			m_drawVerticesFill = null;
			m_drawVerticesLine = null;
			m_drawVerticesPoint = null;
			if (m_legendBoxObject != null)
			{
                m_legendBoxObject.m_boundsSymbol = RectangleRD.Empty;
                m_legendBoxObject.m_boundsTextCentered = RectangleRD.Empty;
			}
		}

		/// <summary>
		/// Checks whether a certain screen postion is over this Series.
		/// </summary>
		/// <param name="x">X-coordinate on screen</param>
		/// <param name="y">Y-coordinate on screen</param>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			// Hit testing runs in this order: view check, DIP conversion, centre clipping, then
			// points, line and, for area series only, fill.
			if (OwnerView == null || OwnerView.m_rd == null)
				return false;
			if (useDIP)
				UserInteractiveObject.FromDIPs(ref x, ref y);
			// With InnerCircle clipping, positions inside the clipped centre never hit. These are
			// positions with amplitude below the minimum, or above the maximum when the amplitude
			// is reversed and the centre holds the maximum.
			if ((this is SeriesBasePolar) && ((SeriesBasePolar)this).CenterClipping == CenterClipping.InnerCircle)
			{
				if ((!m_Transformation.m_bAmplitudeReversed && m_Transformation.CoordToValue(new PointFloat(x, y), true).Amplitude < m_Transformation.m_dMinAmplitude) ||
					(m_Transformation.m_bAmplitudeReversed && m_Transformation.CoordToValue(new PointFloat(x, y), true).Amplitude > m_Transformation.m_dMaxAmplitude))
					return false;
			}
			// Only visible parts are hit tested.
			if (m_bPointsVisible && OwnerView.m_rd.PathContainsPointer(m_drawDataPoint, x, y))
				return true;
			if (m_bLineVisible && OwnerView.m_rd.PathContainsPointer(m_drawDataLine, x, y))
				return true;


			// Only area series test their fill path.
			if ((this is AreaSeriesPolar) && OwnerView.m_rd.PathContainsPointer(m_drawDataFill, x, y))
				return true;

			return false;
		}

		/// <summary>
		/// Changes to point style, line style, colour style and palette all add flags 32 and 64,
		/// and an axis title adds flag 2. Flags are added only while the series has an owner view.
		/// </summary>
		internal override void Ownership_DDManEventOccurred(object sender, object objectParam, uint askingFlags, string strParam)
		{
			if (OwnerView_ != null)
			{
                if (objectParam is PointShapeStyle)
                {
                    askingFlags |= 32u;
                    askingFlags |= 64u;
                }
                else if (objectParam is LineStyle)
                {
                    askingFlags |= 32u;
                    askingFlags |= 64u;
                }
                else if (objectParam is PolarColorStyle)
                {
                    askingFlags |= 32u;
                    askingFlags |= 64u;
                }
                else if (objectParam is ValueRangePalette)
                {
                    askingFlags |= 32u;
                    askingFlags |= 64u;
                }
                else if (objectParam is RoundAxisTitle)
                    askingFlags |= 2u;
            }
			// The event is always forwarded with this series as sender, whatever the original
			// sender was.
			base.Ownership_DDManEventOccurred(this, objectParam, askingFlags, strParam);

        }

    	#region Validate and Needs repair handling (incoming events + call to Repair)
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal override bool Attach(IChartNodeInt owner)
		{
			// Line style, point style and title are re-attached as well, and the result is true if
			// any part attached.
			bool isAttached = base.Attach(owner);
			if (m_lineStyle != null)
				isAttached |= m_lineStyle.Attach(this);
			if (m_pointStyle != null)
				isAttached |= m_pointStyle.Attach(this);

			if (m_title != null)
				isAttached |= m_title.Attach(this);

			// Here the fill flag can only be set, never cleared.
			m_bFillRequired = m_bFillRequired || isAttached;
			return isAttached;
		}
	    #endregion


	    /// <summary>
	    /// Commas become dots, so "1,5" parses as 1.5, while "1,234.5" becomes "1.234.5" and yields
	    /// NaN. Any failure, null input included, returns NaN.
	    /// </summary>
	    protected double ParseDouble(string value)
        {
            double x = double.NaN;
            try
            {
                value = value.Replace(',', '.');
                x = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch { }
            return x;
        }

        #endregion

        

        #region DependencyProperties

		/// <summary>
		/// Gets or sets is line visible or not. This is a dependency property.
		/// </summary>
		[Description("Gets or sets is line visible or not. This is a dependency property.")]
		public bool LineVisible
		{
			get { return (bool)GetValue(LineVisibleProperty); }
			set { SetValue(LineVisibleProperty, value); }
		}

		/// <summary>
		/// Gets or sets line style. This is a dependency property.
		/// </summary>
		[Description("Gets or sets line style. This is a dependency property.")]
		public LineStyle LineStyle
		{
			get { return (LineStyle)GetValue(LineStyleProperty); }
			set { SetValue(LineStyleProperty, value); }
		}
        /// <summary>
        /// Turn on coloring by Value.
        /// </summary>
        [Description("Turn on coloring by Value.")]
        public PolarColorStyle ColorStyle
        {
            get { return (PolarColorStyle)GetValue(ColorStyleProperty); }
            set { SetValue(ColorStyleProperty, value); }
        }

        /// <summary>
		/// Gets or sets if points are visible or not. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if points are visible or not. This is a dependency property.")]
		public bool PointsVisible
		{
			get { return (bool)GetValue(PointsVisibleProperty); }
			set { SetValue(PointsVisibleProperty, value); }
		}

		/// <summary>
		/// Gets or sets point style. This is a dependency property.
		/// </summary>
		[Description("Gets or sets point style. This is a dependency property.")]
		public PointShapeStyle PointStyle
		{
			get { return (PointShapeStyle)GetValue(PointStyleProperty); }
			set { SetValue(PointStyleProperty, value); }
		}

		/// <summary>
		/// Gets or sets if enlists the series title text in Legend box of the chart. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if enlists the series title text in Legend box of the chart. This is a dependency property.")]
		public bool ShowInLegendBox
		{
			get { return (bool)GetValue(ShowInLegendBoxProperty); }
			set { SetValue(ShowInLegendBoxProperty, value); }
		}

		/// <summary>
		/// Gets or sets series title. This is a dependency property.
		/// </summary>
		[Description("Gets or sets series title. This is a dependency property.")]
		public RoundSeriesTitle Title
		{
			get { return (RoundSeriesTitle)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}

		/// <summary>
		/// Gets owner view.
		/// </summary>
		[Browsable(false)]
		[Description("Gets owner view.")]
		public ViewRoundBase OwnerView
		{
            get { return OwnerView_ as ViewRoundBase; }
		}

        /// <summary>
        ///   Gets or sets if the series is visible. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if the series is visible. This is a dependency property.")]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        /// <summary>
        /// Defines if the series is drawn outside the main chart circle.
        /// </summary>
        [Description("Defines if the series is drawn outside the main chart circle.")]
        public bool ClipInsideGraph
        {
            get { return (bool)GetValue(ClipInsideGraphProperty); }
            set { SetValue(ClipInsideGraphProperty, value); }
        }
        
		/// <summary>
        /// Defines if the series affects ZoomToFit operations.
        /// </summary>
        [Description("Defines if the series affects ZoomToFit operations.")]
        public bool IncludeInAutoFit
        {
            get { return (bool)GetValue(IncludeInAutoFitProperty); }
            set { SetValue(IncludeInAutoFitProperty, value); }
        }

	    /// <summary>
        /// Defines if the series can be snapped to by markers. 
        /// </summary>
        [Description("Defines if the series can be snapped to by markers. ")]
	    public bool AllowMarkerSnapping
	    {
	        get { return (bool)GetValue(AllowMarkerSnappingProperty); }
            set { SetValue(AllowMarkerSnappingProperty, value); }
	    }

		/// <summary>
		/// Gets or sets if cursor tracking is enabled. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if cursor tracking is enabled. This is a dependency property.")]
        public bool CursorTrackEnabled
        {
            get { return (bool)GetValue(CursorTrackEnabledProperty); }
            set { SetValue(CursorTrackEnabledProperty, value); }
        }

		/// <summary>
		/// Identifies LineVisible dependency property.
		/// </summary>
		public static readonly DependencyProperty LineVisibleProperty = DependencyProperty.Register("LineVisible", typeof(bool), typeof(SeriesBaseRound), new PropertyMetadata(true, LineVisiblePropertyChanged));
		/// <summary>
		/// Identifies LineStyle dependency property.
		/// </summary>
		public static readonly DependencyProperty LineStyleProperty = DependencyProperty.Register("LineStyle", typeof(LineStyle), typeof(SeriesBaseRound), new PropertyMetadata(null, LineStylePropertyChanged));
        /// <summary>
        /// Identifies ColorStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorStyleProperty = DependencyProperty.Register("ColorStyle", typeof(PolarColorStyle), typeof(SeriesBaseRound), new PropertyMetadata(PolarColorStyle.LineStyle, ColorStyleChanged));

        /// <summary>
		/// Identifies Palette dependency property.
		/// </summary>
		public static readonly DependencyProperty PaletteProperty = DependencyProperty.Register("Palette", typeof(ValueRangePalette), typeof(SeriesBaseRound), new PropertyMetadata(null, PalettePropertyChanged));
		/// <summary>
		/// Identifies PointsVisible dependency property.
		/// </summary>
		public static readonly DependencyProperty PointsVisibleProperty = DependencyProperty.Register("PointsVisible", typeof(bool), typeof(SeriesBaseRound), new PropertyMetadata(false, PointsVisiblePropertyChanged));
		/// <summary>
		/// Identifies PointStyle dependency property.
		/// </summary>
		public static readonly DependencyProperty PointStyleProperty = DependencyProperty.Register("PointStyle", typeof(PointShapeStyle), typeof(SeriesBaseRound), new PropertyMetadata(null, PointStylePropertyChanged));
		/// <summary>
		/// Identifies Title dependency property.
		/// </summary>
		public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(RoundSeriesTitle), typeof(SeriesBaseRound), new PropertyMetadata(null, TitlePropertyChanged));
		
		/// <summary>
		/// The OwnerView getter reads OwnerView_, not this read-only property.
		/// </summary>
		private static readonly DependencyPropertyKey OwnerViewProperty = DependencyProperty.RegisterReadOnly("OwnerView", typeof(ViewRoundBase), typeof(SeriesBaseRound), new PropertyMetadata(null, OwnerViewPropertyChanged));
		/// <summary>
		/// Identifies ShowInLegendBox dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowInLegendBoxProperty = DependencyProperty.Register("ShowInLegendBox", typeof(bool), typeof(SeriesBaseRound), new PropertyMetadata(true, ShowInLegendBoxPropertyChanged));

		/// <summary>
		/// Identifies property IncludeInAutoFit.
		/// </summary>
		public static readonly DependencyProperty IncludeInAutoFitProperty = DependencyProperty.Register("IncludeInAutoFit", typeof(bool), typeof(SeriesBaseRound), new PropertyMetadata(true, IncludeInAutoFitPropertyChanged));
		/// <summary>
		/// Identifies property AllowMarkerSnapping.
		/// </summary>
		public static readonly DependencyProperty AllowMarkerSnappingProperty = DependencyProperty.Register("AllowMarkerSnapping", typeof(bool), typeof(SeriesBaseRound), new PropertyMetadata(true, AllowMarkerSnappingProperty_));


        /// <summary>
        /// Every callback below follows the same pattern: compare with the mirrored field, return
        /// if unchanged, store it, then notify the owner.
        /// </summary>
        internal static void LineVisiblePropertyChanged(DObj d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            SeriesBaseRound source = (SeriesBaseRound)d;
            bool newValue = (bool)e.NewValue;
            if (source.m_bLineVisible == newValue)
                return;
            source.m_bLineVisible = newValue;
            source.Ownership_Access(48U, null);
        }
        internal static void LineStylePropertyChanged(DObj d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound source = (SeriesBaseRound)d;
			LineStyle newValue = (LineStyle)e.NewValue;
			if (source.m_lineStyle == newValue)
				return;
			source.ReplaceLineStyle(newValue);
			source.Ownership_Access(48u, null);
		}

        internal static void ColorStyleChanged(DObj d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            SeriesBaseRound source = (SeriesBaseRound)d;
            PolarColorStyle newValue = (PolarColorStyle)e.NewValue;
            if (source.m_ColorStyle == newValue)
                return;
            source.ReplaceColorStyle(newValue);
            source.Ownership_Access(48U, null);
        }
        internal static void PalettePropertyChanged(DObj d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            SeriesBaseRound source = (SeriesBaseRound)d;
            ValueRangePalette newValue = (ValueRangePalette)e.NewValue;
            if (source.m_palette == newValue)
                return;
            source.ReplacePalette(newValue);
            source.Ownership_Access(48U, null);
        }

        internal static void ShowInLegendBoxPropertyChanged(DObj d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            SeriesBaseRound source = (SeriesBaseRound)d;
            bool newValue = (bool)e.NewValue;
            if (source.m_bShowInLegendBox == newValue)
                return;
            source.m_bShowInLegendBox = newValue;
            // A legend visibility change raises only flag 16.
            source.Ownership_Access(16U, null);
        }

        internal static void PointsVisiblePropertyChanged(DObj d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound source = (SeriesBaseRound)d;
			bool newValue = (bool)e.NewValue;
			if (source.m_bPointsVisible == newValue)
				return;
			source.m_bPointsVisible = newValue;
			source.Ownership_Access(48U, null);
		}

		internal static void PointStylePropertyChanged(DObj d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound source = (SeriesBaseRound)d;
			PointShapeStyle newValue = (PointShapeStyle)e.NewValue;
			if (source.m_pointStyle == newValue)
				return;
			source.ReplacePointShapeStyle(newValue);
			source.Ownership_Access(48u, null);
		}
			
		internal static void TitlePropertyChanged(DObj d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound source = (SeriesBaseRound)d;
			RoundSeriesTitle newValue = (RoundSeriesTitle)e.NewValue;
			if (source.m_title == newValue)
				return;
			source.ReplaceRoundSeriesTitle(newValue);
			// A title change notifies with no flags.
			source.Ownership_Access(0u, null);
		}
		
		/// <summary>
		/// The series re-attaches only when the new view is non-null and already equals OwnerView_.
		/// Any other value only notifies the owner.
		/// </summary>
		internal static void OwnerViewPropertyChanged(DObj d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound source = (SeriesBaseRound)d;
			ViewRoundBase newOwnerView = (ViewRoundBase)e.NewValue;
			if (source.OwnerView_ == newOwnerView && newOwnerView != null)
				source.Attach(newOwnerView);
			else
				source.Ownership_Access(0u, null);
		}
		private static void IncludeInAutoFitPropertyChanged(DObj d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
            (d as SeriesBaseRound).IncludeInAutoFit_((bool)e.NewValue);
		}

	    private static void AllowMarkerSnappingProperty_(DObj d, System.Windows.DependencyPropertyChangedEventArgs e)
	    {
	        (d as SeriesBaseRound).ReplaceAllowMarkerSnapping((bool) e.NewValue);
        }

	    #endregion

	    #region Private variables
		
		/// <summary>
		/// The owner is notified only when the value changes.
		/// </summary>
		private bool IncludeInAutoFit_(bool autoFit)
	    {
            if (m_bIncludeInAutoFit != autoFit)
            {
				m_bIncludeInAutoFit = autoFit;
				Ownership_DDManEventOccurred(this, this, 32u, "");
                return true;
            }
	        return false;
	    }

	    #endregion

    }
}
