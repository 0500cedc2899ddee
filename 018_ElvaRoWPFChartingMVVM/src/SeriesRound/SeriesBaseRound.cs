/*
 * Abstract base for series shown in round views. It owns a line style, point style, value-range
 * palette, title and legend box entry, and keeps each one matched to a WPF dependency property.
 * Derived classes call Construct after the owner constructor to build the default sub-objects.
 * Each construct helper fills the style's fields and then pushes them through SetCurrentValue, so
 * the property and its mirror field agree. Property-changed callbacks return early when the new
 * value equals the mirror field; otherwise they update the field and invalidate the chart. Cached
 * draw buffers are freed in two tiers, persistent and volatile, while Dispose releases the owned
 * sub-objects.
 */
namespace ElvaRo.WPF.ChartingMVVM.SeriesRound
{
	using System;
	using ElvaRo.Common.InternalExtensions;
	using System.ComponentModel;
	using System.Windows.Media;
	using System.Windows;

	using ElvaRo.WPF.ChartingMVVM.Titles;
	using ElvaRo.WPF.ChartingMVVM.Views;
	using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
	using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
	using ElvaRo.RenderingDefinitions;
	using DrawData = ElvaRo.RenderingEngine.DrawData;


	/// <summary>
	/// PolarSeries base class.
	/// </summary>
	[Serializable]
	[Description("PolarSeries base class.")]
	public abstract class SeriesBaseRound : RoundItemBase, IDisposable, IDDContainer, ILegendBoxObjectContainer
	{
		internal global::ElvaRo.RenderingEngine.DrawData m_ddLegendIconArea;
		internal global::ElvaRo.RenderingEngine.DrawData m_ddLegendIconLine;
		internal global::ElvaRo.RenderingEngine.DrawData m_ddLegendIconPoint;
		/// <summary>
		/// Only declared here; nothing in this class reads or writes it.
		/// </summary>
		internal bool m_bPointsPrecalculated;
		#region fields
		/// <summary>
		/// The buffers and flags marked NonSerialized come back as default values after
		/// deserialization. Only the lock object, the legend box object and the legend update flag
		/// are restored in OnDeserialized.
		/// </summary>
		[NonSerialized]
		internal DrawData m_pxBufferAreaSeriesArea;
		[NonSerialized]
		internal DrawData m_pxBufferLines;
		[NonSerialized]
		internal DrawData m_pxBufferPoints;
		[NonSerialized]
		internal DrawData m_drawingBuffer;
		[NonSerialized]
		internal DrawData m_drawingBufferSwap;
		[NonSerialized]
		internal DrawData m_drawingBufferShadow;
		[NonSerialized]
		internal LegendBoxObject m_legendBoxObject;
		[NonSerialized]
		internal bool m_bCachedDrawingDataValid;
		[NonSerialized]
		protected ViewRoundBase m_View;
		protected const int ciPointInitialSize = 0;
		internal LineStyle m_lineStyle;
		/// <summary>
		/// This field and m_bLineVisible below mirror the PointsVisible and LineVisible properties.
		/// IsPositionOver reads the fields directly to skip hidden parts.
		/// </summary>
		internal bool m_bPointsVisible;
		internal PointShapeStyle m_pointStyle;
		[NonSerialized]
		internal int m_iPointCount;
		internal PolarColorStyle m_ColorStyle;
		[NonSerialized]
		internal PointFloat m_lastPointFloat;
		private bool m_bAllowMarkerSnapping = true;
		[NonSerialized]
		internal bool m_bLegendBoxUpdateNeeded = true;
		internal bool m_bLineVisible = true;
		#endregion

		public abstract bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax);

		internal abstract void updateValue(double value);

		/// <summary>
		/// Lets a series be passed wherever a LegendBoxObject is expected. The result is null
		/// before Construct runs and after Dispose.
		/// </summary>
		public static implicit operator LegendBoxObject(SeriesBaseRound s)
		{
			return s.m_legendBoxObject;
		}

		LegendBoxObject ILegendBoxObjectContainer.getLegendBoxObject()
		{
			return this.m_legendBoxObject;
		}

		#region protected
		/// <summary>
		/// Recreated in the owner constructor and in OnDeserialized, because a NonSerialized field
		/// is not restored by deserialization.
		/// </summary>
		[NonSerialized]
		protected object m_lockDataPoints = new object();

		// Protected constructors
		protected SeriesBaseRound() : base() { }
		/// <summary>
		/// Sets the behaviour defaults but builds no styles or title; a derived class must call
		/// Construct for those. The legend format "y1: {Y1:F4}" shows Y1 with four decimals, for
		/// example 0.12345 as 0.1235.
		/// </summary>
		protected SeriesBaseRound(ViewRoundBase owner) : base(owner)
		{
			this.m_bAllowMarkerSnapping = true;
			this.m_bIncludeInAutoFit = true;
			this.m_bShowInLegendBox = true;
			this.m_bLegendBoxUpdateNeeded = true;
			this.m_bLineVisible = true;
			this.m_strLegendBoxValuesFormat = "y1: {Y1:F4}";
			this.m_lockDataPoints = new object();
			this.m_View = owner;
		}

		/// <summary>
		/// Disposes the owned sub-objects only when disposing is true. The references are nulled in
		/// either case, and base.Dispose runs last so the base class still sees a consistent
		/// object.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.m_pointStyle != null)
					this.m_pointStyle.Dispose();
				if (this.m_legendBoxObject != null)
					this.m_legendBoxObject.Dispose();
				if (this.m_lineStyle != null)
					this.m_lineStyle.Dispose();
				if (this.m_title != null)
					this.m_title.Dispose();
				if (this.m_palette != null)
					this.m_palette.Dispose();
			}
			this.m_legendBoxObject = null;
			this.m_lineStyle = null;
			this.m_title = null;
			this.m_pointStyle = null;
			this.m_palette = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Runs after deserialization. It rebuilds the lock and a fresh legend box object bound to
		/// this series, and flags the legend for update because the NonSerialized flag came back
		/// false.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			this.m_lockDataPoints = new Object();
			this.m_legendBoxObject = new LegendBoxObject(this);
			this.m_bLegendBoxUpdateNeeded = true;
		}

		/// <summary>
		/// The legend box object is created last, after line style, point style, palette and title
		/// exist. The protected constructor does not call this method, so derived classes call it
		/// themselves.
		/// </summary>
		protected virtual void Construct()
		{
			this.constructLineStyle();
			this.constructPointStyles();
			this.constructPalette();
			this.constructTitle();
			this.m_legendBoxObject = new LegendBoxObject(this);
		}
		#endregion

		#region private
		// Private construct functions
		private void constructLineStyle()
		{
			this.m_lineStyle = new LineStyle(this);
			this.m_lineStyle.m_dWidth = 2;
			this.m_lineStyle.m_enumAntiAliasing = ElvaRo.WPF.ChartingMVVM.LineAntialias.Normal;

			// SetCurrentValue updates the dependency property without replacing any binding or
			// local value source, which keeps the property matched to the field just set.
			this.m_lineStyle.SetCurrentValue(LineStyle.WidthProperty, this.m_lineStyle.m_dWidth);
			this.m_lineStyle.SetCurrentValue(LineStyle.AntiAliasingProperty, this.m_lineStyle.m_enumAntiAliasing);

			// This raises OnLineStylePropertyChanged, but that callback finds m_lineStyle equal to
			// the new value and returns at once, so no invalidation or recursion follows.
			this.SetCurrentValue(LineStyleProperty, m_lineStyle);
		}

		private void constructPointStyles()
		{
			this.m_pointStyle = new PointShapeStyle(this);
			// Each color is held twice, as a rendering color and as a WPF color. The helper sets
			// the rendering color and derives the WPF copy, so the pair stays consistent.
			ChartTools.SetColorAndUpdateColorWPF(ref this.m_pointStyle.m_color1RD, ColorRD.Red, ref this.m_pointStyle.m_color1UI);
			ChartTools.SetColorAndUpdateColorWPF(ref this.m_pointStyle.m_color2RD, ColorRD.Black, ref this.m_pointStyle.m_color2UI);

			this.m_pointStyle.m_enumLinearGradientDirection = ElvaRo.WPF.ChartingMVVM.Direction.None;
			this.m_pointStyle.m_enumShape = ElvaRo.WPF.ChartingMVVM.Shape.Circle;

			this.m_pointStyle.m_dHeight = 10;
			this.m_pointStyle.m_dWidth = 10;

			this.m_pointStyle.SetCurrentValue(PointShapeStyle.Color1Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(this.m_pointStyle.m_color1RD));
			this.m_pointStyle.SetCurrentValue(PointShapeStyle.Color2Property, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(this.m_pointStyle.m_color2RD));
			this.m_pointStyle.SetCurrentValue(PointShapeStyle.LinearGradientDirectionProperty, this.m_pointStyle.m_enumLinearGradientDirection);
			this.m_pointStyle.SetCurrentValue(PointShapeStyle.ShapeProperty, this.m_pointStyle.m_enumShape);

			this.m_pointStyle.SetCurrentValue(PointShapeStyle.HeightProperty, this.m_pointStyle.m_dHeight);
			this.m_pointStyle.SetCurrentValue(PointShapeStyle.WidthProperty, this.m_pointStyle.m_dWidth);
			// As with the line style, the PointStyle callback sees the value already stored in
			// m_pointStyle and returns early.
			this.SetCurrentValue(PointStyleProperty, m_pointStyle);
		}


		private void constructPalette()
		{
			this.m_palette = new ValueRangePalette();
			this.SetCurrentValue(SeriesRound.SeriesBaseRound.ValueRangePaletteProperty, this.m_palette);
		}

		private void constructTitle()
		{
			// The default title is hidden, reads "Series name", is drawn unrotated in red, and has
			// a drop shadow offset one unit right and one down.
			this.m_title = new RoundSeriesTitle(this, FontUsage.SeriesBaseRoundTitle);
			this.m_title.m_bVisible = false;
			this.m_title.m_strTitleText = "Series name";
			this.m_title.m_dAngle = 0;
			ChartTools.SetColorAndUpdateColorRD(ref m_title.m_colorUI, System.Windows.Media.Colors.Red, ref m_title.m_color);
			// The shadow color is black with alpha 200 out of 255, so it is partly transparent.
			ChartTools.SetColorAndUpdateColorWPF(ref m_title.m_shadow.m_color, ColorRD.FromArgb(200, ColorRD.Black), ref m_title.m_shadow.m_colorUI);
			m_title.m_shadow.m_style = TextShadowStyle.DropShadow;
			m_title.m_shadow.m_offset.m_iX = 1;
			m_title.m_shadow.m_offset.m_iY = 1;

			this.m_title.SetCurrentValue(TitleBase.VisibleProperty, this.m_title.m_bVisible);
			this.m_title.SetCurrentValue(TitleBase.TextProperty, this.m_title.m_strTitleText);
			this.m_title.SetCurrentValue(TitleBase.AngleProperty, this.m_title.m_dAngle);
			this.m_title.SetCurrentValue(TitleBase.ColorProperty, this.m_title.m_colorUI);
			this.m_title.m_shadow.SetCurrentValue(TextShadow.DropColorProperty, this.m_title.m_shadow.m_colorUI);
			this.m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, this.m_title.m_shadow.m_style);
			this.m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.XProperty, this.m_title.m_shadow.m_offset.m_iX);
			this.m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.YProperty, this.m_title.m_shadow.m_offset.m_iY);

			// The title fields are set before this call, so the Title callback finds m_title equal
			// to the new value and only the dependency property changes.
			this.SetCurrentValue(TitleProperty, this.m_title);
		}
		#endregion

		/// <summary>
		/// A null value is replaced by a fresh default style. Trace: setting LineStyle to null
		/// enters the callback, stores null, calls constructLineStyle, and that call's nested
		/// callback returns early. The outer callback then invalidates once with the new default in
		/// place.
		/// </summary>
		private void setLineStyle(LineStyle value)
		{
			this.m_lineStyle = value;
			if (this.m_lineStyle != null)
				this.m_lineStyle.SetSubNodeOwners(this);
			else
				this.constructLineStyle();
		}

		private void setColorStyleInternal(PolarColorStyle value)
		{
			this.m_ColorStyle = value;
		}

		private void setPalette(ValueRangePalette value)
		{
			this.m_palette = value;
			if (this.m_palette != null)
			{		
				m_palette = value;
			}
		}

		/// <summary>
		/// Same pattern as setLineStyle: a non-null style is re-parented to this series, and null
		/// rebuilds the default point style.
		/// </summary>
		private void setPointStyle(PointShapeStyle value)
		{
			this.m_pointStyle = value;
			if (this.m_pointStyle != null)
				this.m_pointStyle.SetSubNodeOwners(this);
			else
				this.constructPointStyles();
		}

		/// <summary>
		/// A non-null title is re-parented to this series; null rebuilds the default hidden title.
		/// </summary>
		private void SetSeriesTitle(RoundSeriesTitle value)
		{
			this.m_title = value;
			if (this.m_title != null)
				this.m_title.SetSubNodeOwners(this);
			else
				this.constructTitle();
		}

		/// <summary>
		/// Returns true only when the stored flag actually changes. The property callback ignores
		/// the result.
		/// </summary>
		private bool enableMarkerSnappingInt(bool value)
		{
			bool bChanged = false;
			if (this.m_bAllowMarkerSnapping != value)
			{
				this.m_bAllowMarkerSnapping = value;
				bChanged = true;
			}

			return bChanged;
		}

		/// <summary>
		/// Marks the cached drawing invalid first, then notifies this series with flag 32u. The
		/// notification then passes through ChildPropertyChanged and on to the base class.
		/// </summary>
		public virtual void InvalidateData()
		{
			this.invalidateDrawData();
			this.ChildPropertyChanged(this, this, 32u, "");
		}


		internal void invalidateDrawData()
		{
			this.m_bCachedDrawingDataValid = false;
		}

		/// <summary>
		/// Returns false and resets to Idle when interaction is off, when there is no chart or
		/// renderer, or when the series clips inside the graph and only itself is queried.
		/// Otherwise the base class updates the state first, and the checks below read that updated
		/// state.
		/// </summary>
		internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType deviceEventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus overStatus, bool enabledOnly, bool onlySelf, bool interactivityCheck)
		{
			if ((!this.m_bUserInteraction) || (this.m_chart == null) || (this.m_chart.m_rd == null) || (this.ClipInsideGraph && onlySelf))
			{
				this.m_interactionState = UserInteractiveObject.InteractionState.Idle;
				return false;
			}

			base.InteractiveDeviceStateChanged(args, deviceEventType, overStatus, enabledOnly, onlySelf, interactivityCheck);

			// A drag whose pointer is no longer over the series ends on a click, double click or
			// button-up. The state returns to Idle, a redraw is flagged, and the event is handled.
			if ((this.m_interactionState == UserInteractiveObject.InteractionState.Drag) && (!this.m_bMouseIsOver))
			{
				if (deviceEventType == UserInteractiveDeviceEventType.ButtonClicked || deviceEventType == UserInteractiveDeviceEventType.ButtonDoubleClicked
                    || deviceEventType == UserInteractiveDeviceEventType.ButtonUp)
				{
					this.m_interactionState = UserInteractiveObject.InteractionState.Idle;
					this.m_bRefreshDraw = true;
					return true;
				}
			}

			// Once set, m_bRefreshDraw stays set here; it is only ORed with the current drag state.
			this.m_bRefreshDraw = this.m_bRefreshDraw || (this.m_interactionState == UserInteractiveObject.InteractionState.Drag);

			// Reports handled when the state differs from the previous one, or while a drag
			// continues. Each drag move therefore keeps being reported even when the state stays
			// the same.
			return ((this.m_interactionState != this.m_enumPrevState) || (this.m_interactionState == UserInteractiveObject.InteractionState.Drag));
		}

		/// <summary>
		/// The explicit interface version forwards to the internal overload with its default
		/// argument.
		/// </summary>
		void IDDContainer.FreeDrawData()
		{
			FreeDrawData();
		}

		/// <summary>
		/// Frees draw data and the volatile buffers.
		/// </summary>
		/// <param name="bFreeVolatileBuffers">Not used.</param>
		internal override void FreeDrawData(bool bFreeVolatileBuffers = false)
		{
			// The legend is flagged first because its layout rectangles are cleared by
			// FreeVolatileData below.
			this.m_bLegendBoxUpdateNeeded = true;

			DrawData.DisposeAndNull(ref this.m_pxBufferAreaSeriesArea);
			DrawData.DisposeAndNull(ref this.m_pxBufferLines);
			DrawData.DisposeAndNull(ref this.m_pxBufferPoints);
			FreeVolatileData();
		}

		/// <summary>
		/// Releases only the volatile buffers and empties the legend title and checkbox rectangles.
		/// The legend's positions are then recomputed on the next layout rather than reused from a
		/// freed drawing.
		/// </summary>
		internal virtual void FreeVolatileData()
		{
			DrawData.DisposeAndNull(ref this.m_drawingBuffer);
			DrawData.DisposeAndNull(ref this.m_drawingBufferSwap);
			DrawData.DisposeAndNull(ref this.m_drawingBufferShadow);
			this.m_drawingBuffer = null;
			this.m_drawingBufferSwap = null;
			this.m_drawingBufferShadow = null;

			if (this.m_legendBoxObject != null)
			{
				this.m_legendBoxObject.m_rectLegendBoxTitleText = RectangleRD.Empty;
				this.m_legendBoxObject.m_rectLegendCheckBox = RectangleRD.Empty;
			}
		}

		/// <summary>
		/// Performs mouse 'hit' test. 
		/// Returns true if the 'hit' point is located near the object. False otherwise.
		/// </summary>
		/// <param name="x">'Hit' point abscissa.</param>
		/// <param name="y">'Hit' point ordinate.</param>
		/// <returns>The return value.</returns>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			// Without a chart or renderer there are no buffers to test, so nothing is ever hit.
			if ((this.m_chart == null) || (this.m_chart.m_rd == null))
				return false;
			if (useDIP)
			{
				UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);
			}

			// With inner-circle center clipping, a position that maps inside the minimum amplitude
			// counts as a miss. When amplitude is reversed, one that maps beyond the maximum
			// counts as a miss. Both checks convert the pixel to a value on the polar axis.
			if ((this as SeriesBasePolar) != null && (this as SeriesBasePolar).CenterClipping == CenterClipping.InnerCircle)
			{
				if (!this.m_axisPolar.m_bAmplitudeReversed && this.m_axisPolar.CoordToValue(new PointFloat(x,y).RDConv(),true).Amplitude < this.m_axisPolar.m_dMinAmplitude)
					return false;
				if (this.m_axisPolar.m_bAmplitudeReversed && this.m_axisPolar.CoordToValue(new PointFloat(x, y).RDConv(), true).Amplitude > this.m_axisPolar.m_dMaxAmplitude)
					return false;
			}
			// The buffers are tested in order: points, then line, then area. Hidden points or
			// lines are skipped, and the area buffer is tested only for area series.
			if (this.m_bPointsVisible && this.m_chart.m_rd.IsMouseOverDrawData(this.m_pxBufferPoints, x, y))
				return true;
			if (this.m_bLineVisible && this.m_chart.m_rd.IsMouseOverDrawData(this.m_pxBufferLines, x, y))
				return true;
			if (((this as AreaSeriesPolar) != null) && this.m_chart.m_rd.IsMouseOverDrawData(this.m_pxBufferAreaSeriesArea, x, y))
				return true;
			return false;
		}

		/// <summary>
		/// Style, color-style and palette changes from a child add 32u and 64u. For example, a
		/// PointShapeStyle change arriving with 0u leaves as 96u. A round axis title adds 2u, and
		/// any other sub-sender passes its flags unchanged. With no owner, no flags are added. This
		/// series is always forwarded as the sender.
		/// </summary>
		internal override void ChildPropertyChanged(object sender, object subSender, uint invalidateFlags, string strDescription)
		{
			if (this.m_owner != null)
			{
				if (subSender is PointShapeStyle)
				{
					invalidateFlags |= 32u;
					invalidateFlags |= 64u;
				}
				else if (subSender is LineStyle)
				{
					invalidateFlags |= 32u;
					invalidateFlags |= 64u;
				}
				else if (subSender is PolarColorStyle)
				{
					invalidateFlags |= 32u;
					invalidateFlags |= 64u;
				}
				else if (subSender is ValueRangePalette)
				{
					invalidateFlags |= 32u;
					invalidateFlags |= 64u;
				}
				else if (subSender is RoundAxisTitle)
				{
					invalidateFlags |= 2u;
				}
			}
			base.ChildPropertyChanged(this, subSender, invalidateFlags, strDescription);
		}


		#region IInteractiveObjectOwner Members

		/// <summary>
		/// Children are re-parented to this series, not to the passed owner. If the base call or
		/// any child reports a change, the legend is flagged for update, and the combined result is
		/// returned.
		/// </summary>
		internal override bool SetSubNodeOwners(IChartNodeInt value)
		{
			bool bChanged = base.SetSubNodeOwners(value);

			if (this.m_lineStyle != null)
				bChanged |= this.m_lineStyle.SetSubNodeOwners(this);
			if (this.m_pointStyle != null)
				bChanged |= this.m_pointStyle.SetSubNodeOwners(this);
			if (this.m_title != null)
				bChanged |= this.m_title.SetSubNodeOwners(this);

			this.m_bLegendBoxUpdateNeeded |= bChanged;

			return bChanged;
		}
		#endregion

		/// <summary>
		/// Commas are turned into dots and the text is parsed with the invariant culture, so "1,5"
		/// gives 1.5. Any failure, including null input or text such as "1,234.5" that becomes
		/// "1.234.5", returns NaN instead of throwing.
		/// </summary>
		protected double ParseDouble(string value)
		{
			double result = double.NaN;

			try
			{
				value = value.Replace(',', '.');
				result = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch { }

			return result;
		}

		/// <summary>
		/// Writes m_bDrawOutside and flags the legend only on a real change, returning whether the
		/// value changed.
		/// </summary>
		private bool setClipInsideGraph(bool value)
		{
			if (this.m_bDrawOutside != value)
			{
				this.m_bDrawOutside = value;
				this.m_bLegendBoxUpdateNeeded = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// On a change this notifies with flag 32u so the new setting reaches the owner; it returns
		/// false when the value is the same.
		/// </summary>
		private bool setIncludeInAutoFit(bool value)
		{
			if (this.m_bIncludeInAutoFit != value)
			{
				this.m_bIncludeInAutoFit = value;
				this.ChildPropertyChanged(this, this, 32u, "");
				return true;
			}
			return false;
		}

		#region DependencyProperty

	
		#region LineVisible
		/// <summary>
		/// Gets or sets is line visible or not. This is a dependency property.
		/// </summary>
		[Description("Gets or sets is line visible or not. This is a dependency property.")]
		[DefaultValue(true)]
		public bool LineVisible
		{
			get
			{
				return (bool)this.GetValue(SeriesBaseRound.LineVisibleProperty);
			}
			set
			{
				this.SetValue(SeriesBaseRound.LineVisibleProperty, value);
			}
		}

		public static readonly DependencyProperty LineVisibleProperty = 
			DependencyProperty.Register("LineVisible", typeof(bool), typeof(SeriesBaseRound), 
			new PropertyMetadata(true, new PropertyChangedCallback(OnLineVisiblePropertyChanged)));

		/// <summary>
		/// LineVisible property change callback.
		/// </summary>
		/// <param name="d">Dependency object.</param>
		/// <param name="e">Event arguments.</param>
		internal static void OnLineVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound s = (SeriesBaseRound)d;
			bool value = (bool)e.NewValue;

			if (s.m_bLineVisible == value)
				return;

			s.m_bLineVisible = value;
			s.InvalidateChart(48u, null);
		}
		#endregion

		#region LineStyle

		/// <summary>
		/// Gets or sets line style. This is a dependency property.
		/// </summary>
		[Description("Gets or sets line style. This is a dependency property.")]
		public LineStyle LineStyle
		{
			get
			{
				return (LineStyle)this.GetValue(SeriesBaseRound.LineStyleProperty);
			}
			set
			{
				this.SetValue(SeriesBaseRound.LineStyleProperty, value);
			}
		}

		// Using a DependencyProperty as the backing store for LineStyle.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty LineStyleProperty =
			DependencyProperty.Register("LineStyle", typeof(LineStyle), typeof(SeriesBaseRound),
			new PropertyMetadata(null, new PropertyChangedCallback(OnLineStylePropertyChanged)));

		/// <summary>
		/// LineStyle property change callback.
		/// </summary>
		/// <param name="d">Dependency object.</param>
		/// <param name="e">Event arguments.</param>
		internal static void OnLineStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound s = (SeriesBaseRound)d;
			LineStyle value = (LineStyle)e.NewValue;

			if (s.m_lineStyle == value)
				return;
			
			s.setLineStyle(value);
			s.InvalidateChart(48u, null);
		}
		#endregion

        #region Property ColorStyle

        /// <summary>
        /// Turn on coloring by Value.
        /// </summary>
        [Description("Turn on coloring by Value.")]
        public PolarColorStyle ColorStyle
        {
            get
            {
                return (PolarColorStyle)this.GetValue(SeriesBaseRound.ColorStyleProperty);
            }
            set
            {
                this.SetValue(SeriesBaseRound.ColorStyleProperty, value);
            }
        }

        // Using a DependencyProperty as the backing store for ColorStyle.
        public static readonly DependencyProperty ColorStyleProperty =
            DependencyProperty.Register("ColorStyle", typeof(PolarColorStyle), typeof(SeriesBaseRound),
            new PropertyMetadata(PolarColorStyle.LineStyle, new PropertyChangedCallback(OnColorStylePropertyChanged)));

        /// <summary>
        /// ColorStyle property change callback.
        /// </summary>
        /// <param name="d">Dependency object.</param>
        /// <param name="e">Event arguments.</param>
        internal static void OnColorStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesBaseRound s = (SeriesBaseRound)d;
            PolarColorStyle value = (PolarColorStyle)e.NewValue;

            if (s.m_ColorStyle == value)
                return;

            s.setColorStyleInternal(value);
            s.InvalidateChart(48u, null);
        }
        #endregion


		#region PointsVisible
		/// <summary>
		/// Gets or sets if points are visible or not. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if points are visible or not. This is a dependency property.")]
		[DefaultValue(false)]
		public bool PointsVisible
		{
			get
			{
				return (bool)this.GetValue(SeriesBaseRound.PointsVisibleProperty);
			}
			set
			{
				this.SetValue(SeriesBaseRound.PointsVisibleProperty, value);
			}
		}

		// Using a DependencyProperty as the backing store for PointsVisible.
		public static readonly DependencyProperty PointsVisibleProperty =
			DependencyProperty.Register("PointsVisible", typeof(bool), typeof(SeriesBaseRound), 
			new PropertyMetadata(false, new PropertyChangedCallback(OnPointsVisiblePropertyChanged)));

		/// <summary>
		/// PointsVisible property change callback.
		/// </summary>
		/// <param name="d">Dependency object.</param>
		/// <param name="e">Event arguments.</param>
		internal static void OnPointsVisiblePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound s = (SeriesBaseRound)d;
			bool value = (bool)e.NewValue;

			if (s.m_bPointsVisible == value)
				return;

			s.m_bPointsVisible = value;
			s.InvalidateChart(48u, null);
		}
		#endregion

		#region PointStyle
	
		/// <summary>
		/// Gets or sets point style. This is a dependency property.
		/// </summary>
		[Description("Gets or sets point style. This is a dependency property.")]
		public PointShapeStyle PointStyle
		{
			get
			{
				return (PointShapeStyle)this.GetValue(SeriesBaseRound.PointStyleProperty);
			}
			set
			{
				this.SetValue(SeriesBaseRound.PointStyleProperty, value);
			}
		}

		// Using a DependencyProperty as the backing store for PointStyle.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty PointStyleProperty =
			DependencyProperty.Register("PointStyle", typeof(PointShapeStyle), typeof(SeriesBaseRound), 
			new PropertyMetadata(null, new PropertyChangedCallback(OnPointStylePropertyChanged)));

		/// <summary>
		/// PointStyle property change callback.
		/// </summary>
		/// <param name="d">Dependency object.</param>
		/// <param name="e">Event arguments.</param>
		internal static void OnPointStylePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound s = (SeriesBaseRound)d;
			PointShapeStyle value = (PointShapeStyle)e.NewValue;

			if (s.m_pointStyle == value)
				return;
			
			s.setPointStyle(value);
			s.InvalidateChart(48u, null);
		}
		#endregion

		#region ShowInLegendBox
		/// <summary>
		/// Gets or sets if enlists the series title text in Legend box of the chart. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if enlists the series title text in Legend box of the chart. This is a dependency property.")]
		[DefaultValue(true)]
		public bool ShowInLegendBox
		{
			get
			{
				return (bool)this.GetValue(SeriesBaseRound.ShowInLegendBoxProperty);
			}
			set
			{
				this.SetValue(SeriesBaseRound.ShowInLegendBoxProperty, value);
			}
		}

		// Using a DependencyProperty as the backing store for ShowInLegendBox.
		public static readonly DependencyProperty ShowInLegendBoxProperty =
			DependencyProperty.Register("ShowInLegendBox", typeof(bool), typeof(SeriesBaseRound), 
			new PropertyMetadata(true, new PropertyChangedCallback(OnShowInLegendBoxPropertyChanged)));

		/// <summary>
		/// ShowInLegendBox property change callback.
		/// </summary>
		/// <param name="d">Dependency object.</param>
		/// <param name="e">Event arguments.</param>
		internal static void OnShowInLegendBoxPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound s = (SeriesBaseRound)d;
			bool value = (bool)e.NewValue;

			if (s.m_bShowInLegendBox == value)
				return;

			s.m_bShowInLegendBox = value;
			s.InvalidateChart(16u, null);
		}
		#endregion

		#region Title

		/// <summary>
		/// Gets or sets series title. This is a dependency property.
		/// </summary>
		[Description("Gets or sets series title. This is a dependency property.")]
		public RoundSeriesTitle Title
		{
			get
			{
				return (RoundSeriesTitle)this.GetValue(SeriesBaseRound.TitleProperty);
			}
			set
			{
				this.SetValue(SeriesBaseRound.TitleProperty, value);
			}
		}

		// Using a DependencyProperty as the backing store for Title.
		public static readonly DependencyProperty TitleProperty =
			DependencyProperty.Register("Title", typeof(RoundSeriesTitle), typeof(SeriesBaseRound), 
			new PropertyMetadata(null, new PropertyChangedCallback(OnTitlePropertyChanged)));

		/// <summary>
		/// Title property change callback.
		/// </summary>
		/// <param name="d">Dependency object.</param>
		/// <param name="e">Event arguments.</param>
		internal static void OnTitlePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound s = (SeriesBaseRound)d;
			RoundSeriesTitle value = (RoundSeriesTitle)e.NewValue;

			if (s.m_title == value)
				return;
			
			s.SetSeriesTitle(value);
			s.InvalidateChart(0u, null);
		}
		#endregion

		#region OwnerView
		/// <summary>
		/// Gets owner view.
		/// </summary>
		[Description("Gets owner view.")]
		[Browsable(false)]
		public ViewRoundBase OwnerView
		{
			// Reads m_owner directly rather than the read-only dependency property, so it reflects
			// the owner even when that property was never set.
			get
			{
				return this.m_owner as ViewRoundBase;
			}
		}

		// Using a DependencyProperty as the backing store for OnwerView.
		private static readonly DependencyPropertyKey OwnerViewProperty =
			DependencyProperty.RegisterReadOnly("OwnerView", typeof(ViewRoundBase), typeof(SeriesBaseRound), 
			new PropertyMetadata(null, new PropertyChangedCallback(OnOwnerViewPropertyChanged)));

		/// <summary>
		/// OwnerView property change callback.
		/// </summary>
		/// <param name="d">Dependency object.</param>
		/// <param name="e">Event arguments.</param>
		internal static void OnOwnerViewPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound s = (SeriesBaseRound)d;
			ViewRoundBase value = (ViewRoundBase)e.NewValue;

			if ((s.m_owner == value) && (value != null))
			{
				s.SetSubNodeOwners(value);
			}
			else
			{
				s.InvalidateChart(0u, null);
			}
		}
		#endregion



		#region IncludeInAutoFit
		/// <summary>
		/// Defines if the series affects ZoomToFit operations.
		/// </summary>
		[Description("Defines if the series affects ZoomToFit operations.")]
		[DefaultValue(true)]
		public bool IncludeInAutoFit
		{
			// The getter reads the field, not the dependency property. It changes only after the
			// callback below runs setIncludeInAutoFit.
			get
			{
				return this.m_bIncludeInAutoFit;
			}
			set
			{
				this.SetValue(SeriesBaseRound.IncludeInAutoFitProperty, value);
			}
		}

		// Using a DependencyProperty as the backing store for IncludeInAutoFit.
		public static readonly DependencyProperty IncludeInAutoFitProperty =
			DependencyProperty.Register("IncludeInAutoFit", typeof(bool), typeof(SeriesBaseRound), 
			new PropertyMetadata(true, new PropertyChangedCallback(OnIncludeInAutoFitPropertyChanged)));

		/// <summary>
		/// IncludeInAutoFit property change callback.
		/// </summary>
		/// <param name="d">Dependency object.</param>
		/// <param name="e">Event arguments.</param>
		private static void OnIncludeInAutoFitPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound s = d as SeriesBaseRound;

			s.setIncludeInAutoFit((bool)e.NewValue);
		}
		#endregion

		#region AllowMarkerSnapping
		/// <summary>
		/// Defines if the series can be snapped to by markers. 
		/// </summary>
		[Description("Defines if the series can be snapped to by markers. ")]
		public bool AllowMarkerSnapping
		{
			// Like IncludeInAutoFit, the getter reads the field that the callback below updates.
			get
			{
				return m_bAllowMarkerSnapping;
			}
			set
			{
				this.SetValue(SeriesBaseRound.AllowMarkerSnappingProperty, value);
			}
		}

		// Using a DependencyProperty as the backing store for AllowMarkerSnapping.
		public static readonly DependencyProperty AllowMarkerSnappingProperty =
			DependencyProperty.Register("AllowMarkerSnapping", typeof(bool), typeof(SeriesBaseRound), 
			new PropertyMetadata(true, new PropertyChangedCallback(OnAllowMarkerSnappingPropertyChanged)));

		/// <summary>
		/// AllowMarkerSnapping property change callback.
		/// </summary>
		/// <param name="d">Dependency object.</param>
		/// <param name="e">Event arguments.</param>
		private static void OnAllowMarkerSnappingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound s = d as SeriesBaseRound;

			s.enableMarkerSnappingInt((bool)e.NewValue);
		}
		#endregion

		#region CursorTrackEnabled

		/// <summary>
		/// Gets or sets if cursor tracking is enabled. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if cursor tracking is enabled. This is a dependency property.")]
		[DefaultValue(true)]
		public bool CursorTrackEnabled
		{
			get
			{
				return (bool)this.GetValue(SeriesBaseRound.CursorTrackEnabledProperty);
			}
			set
			{
				this.SetValue(SeriesBaseRound.CursorTrackEnabledProperty, value);
			}
		}

		// Using a DependencyProperty as the backing store for CursorTrackEnabled.
		public static readonly DependencyProperty CursorTrackEnabledProperty =
			DependencyProperty.Register("CursorTrackEnabled", typeof(bool), typeof(SeriesBaseRound), 
			new PropertyMetadata(true, new PropertyChangedCallback(OnCursorTrackEnabledPropertyChanged)));

		/// <summary>
		/// CursorTrackEnabled property change callback.
		/// </summary>
		/// <param name="d">Dependency object.</param>
		/// <param name="e">Event arguments.</param>
		internal static void OnCursorTrackEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBaseRound s = (SeriesBaseRound)d;
			bool value = (bool)e.NewValue;

			if (s.m_bEnableCursorTracking == value)
				return;

			s.m_bEnableCursorTracking = value;
			s.InvalidateChart(0u, null);
		}
		#endregion
		#endregion
	}
}
