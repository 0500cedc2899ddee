/*
 * Implements an XY chart legend box whose WPF dependency properties are mirrored into internal
 * fields. Most property-changed callbacks cast the sender, return early when the field already
 * holds the new value, store it, and invalidate the chart with a property-specific flag.
 * Construction creates a default category font and an intensity-scale sub-object and pushes the
 * defaults into the dependency properties with SetCurrentValue. Disposal releases those owned
 * objects, and deserialization rebuilds the non-serialized rendering color and shared font from
 * the serialized UI values. A small collection type for LineCollection items sits alongside.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

using LightningChart = ElvaRo.WPF.BindableCharting;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;


namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
	/// <summary>
	/// LegendBox shows the series names and line/point styles in a box.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Legend box shows the series names and line/point styles in a box.")]
	public class LegendBoxXY: LegendBoxBase 
	{
		/// <summary>
		/// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.")]
		public delegate void SeriesTitleMouseMoveOverOffEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);

		/// <summary>
		/// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.")]
		public delegate void SeriesTitleMouseMoveOverOnEventHandler(object sender, SeriesTitleDeviceMovedEventArgs e);

		#region Fields (10) 

		/// <summary>
		/// Defaults to None; the callback copies the value into m_enumCategorization, which
		/// IsCategorized reads.
		/// </summary>
		public static readonly DependencyProperty CategorizationProperty = DependencyProperty.Register(
			"Categorization", 
			typeof(LegendBoxCategorization), 
			typeof(LegendBoxXY), 
			new PropertyMetadata(
		LegendBoxCategorization.None, 
		new PropertyChangedCallback(CategorizationChanged)));

		/// <summary>
		/// Registered with a null default; Construct replaces it through CreateFontCategory, so a
		/// live instance starts with a real font.
		/// </summary>
		public static readonly DependencyProperty CategoryFontProperty = DependencyProperty.Register(
			"CategoryFont", 
			typeof(WpfFont), 
			typeof(LegendBoxXY), 
			new PropertyMetadata(null, 
			new PropertyChangedCallback(CategoryFontChanged)));

		/// <summary>
		/// The default matches the initializer of m_colorCategory, so the UI color and the
		/// rendering color start out equal.
		/// </summary>
		public static readonly DependencyProperty CategoryColorProperty = DependencyProperty.Register(
			"CategoryColor", 
			typeof(Color), 
			typeof(LegendBoxXY), 
			new PropertyMetadata(
		DefaultColors.LegendBoxCategory, 
		new PropertyChangedCallback(CategoryColorChanged)));

		/// <summary>
		/// Registered with a null default; Construct fills it with a new LegendBoxSurfaces owned by
		/// this legend box.
		/// </summary>
		public static readonly DependencyProperty IntensityScalesProperty = DependencyProperty.Register(
			"IntensityScales", 
			typeof(LegendBoxSurfaces), 
			typeof(LegendBoxXY), 
			new PropertyMetadata(null, 
			new PropertyChangedCallback(IntensityScalesChanged)));

		/// <summary>
		/// Changes invalidate with flag 1048576u, the same flag AlignmentInVerticalMargin uses; the
		/// callback performs no range check on the index.
		/// </summary>
		public static readonly DependencyProperty SegmentIndexProperty = DependencyProperty.Register(
			"SegmentIndex", 
			typeof(int), typeof(LegendBoxXY), 
			new PropertyMetadata(
		0, 
		new PropertyChangedCallback(SegmentIndexChanged)));

		/// <summary>
		/// The BottomRight default matches the m_position value that Construct assigns.
		/// </summary>
		public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
			"Position", 
			typeof(LegendBoxPositionXY), 
			typeof(LegendBoxXY), 
			new PropertyMetadata(
		LegendBoxPositionXY.BottomRight, 
		new PropertyChangedCallback(PositionChanged)));

		public static readonly DependencyProperty AlignmentInSegmentGapProperty = DependencyProperty.Register(
			"AlignmentInSegmentGap", 
			typeof(AlignmentInSegmentGap), 
			typeof(LegendBoxXY), 
			new PropertyMetadata(
		AlignmentInSegmentGap.Near, 
		new PropertyChangedCallback(AlignmentInSegmentGapChanged)));

		/// <summary>
		/// The Center default matches the initializer of m_alignmentInVerticalMargin, so the field
		/// and the property agree before any change.
		/// </summary>
		public static readonly DependencyProperty AlignmentInVerticalMarginProperty = DependencyProperty.Register(
			"AlignmentInVerticalMargin", 
			typeof(AlignmentInVerticalMargin), 
			typeof(LegendBoxXY), 
			new PropertyMetadata(
		AlignmentInVerticalMargin.Center, 
		new PropertyChangedCallback(AlignmentInVerticalMarginChanged)));

		/// <summary>
		/// These fields hold copies of the dependency property values; the changed callbacks keep
		/// them in step.
		/// </summary>
		internal LegendBoxCategorization m_enumCategorization;
		internal Color m_colorCategoryUI;
		internal LegendBoxSurfaces m_legendBoxIntensityScale;
		internal int m_iSegmentIndex;

		internal AlignmentInVerticalMargin m_alignmentInVerticalMargin = AlignmentInVerticalMargin.Center;
		internal AlignmentInSegmentGap m_alignmentInSegmentGap;

		[NonSerialized]
		internal LegendBoxXYRenderingSpecs m_renderingSpecs;
		/// <summary>
		/// The platform font and its shared counterpart are always replaced as a pair:
		/// CreateFontCategory, CategoryFontChanged and OnDeserialized each set both.
		/// </summary>
		internal WpfFont m_fontCategoryRef;
		internal SharedFont m_fontCategory;
		/// <summary>
		/// Not serialized; OnDeserialized rebuilds it from m_colorCategoryUI.
		/// </summary>
		[NonSerialized]
		internal ElvaRo.RenderingDefinitions.ColorRD m_colorCategory = DefaultColors.LegendBoxCategory.ToColorRD();
		#endregion Fields 

		#region Constructors (1) 

		/// <summary>
		/// Constructor.
		/// </summary>
		public LegendBoxXY() : this(null) { }

		/// <summary>
		/// Constructor.
		/// </summary>
		public LegendBoxXY(IChartNode owner) : base(owner)
		{
			// Runs after the base constructor, so base fields such as m_bVisible and m_position
			// already exist when Construct overwrites them.
			Construct();
		}

		#endregion Constructors 

		#region Methods (21) 

		/// <summary>
		/// Occurs when the mouse pointer moves in over the series title.
		/// </summary>
		[Category("Chart")]
		[Description("Occurs when the mouse pointer moves in over the series title.")]
		[field: NonSerialized]
		public event SeriesTitleMouseMoveOverOnEventHandler SeriesTitleMouseMoveOverOn;

		/// <summary>
		/// Occurs when the mouse pointer moves out over the series title.
		/// </summary>
		[Category("Chart")]
		[Description("Occurs when the mouse pointer moves out over the series title.")]
		[field: NonSerialized]
		public event SeriesTitleMouseMoveOverOffEventHandler SeriesTitleMouseMoveOverOff;

		/// <summary>
		/// Freezable cloning needs a fresh instance; it starts with the constructor defaults rather
		/// than copies of this object's values.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new LegendBoxXY();
		}

		public override string ToString()
		{
			return "";
		}

		private void Construct()
		{
			// SetCurrentValue changes the effective value without replacing a local value or
			// binding.
			CreateFontCategory();

			CreateLegendBoxIntensityScale();

			m_bVisible = true;
			m_position = LegendBoxPosition.BottomRight;

			// The UI color is derived before it is pushed, so CategoryColorChanged finds the field
			// already equal and returns without invalidating.
			m_colorCategoryUI = m_colorCategory.ToPlatColor();

			this.SetCurrentValue(VisibleProperty, m_bVisible);
			this.SetCurrentValue(PositionProperty, (LegendBoxPositionXY)m_position);
			this.SetCurrentValue(CategoryColorProperty, m_colorCategoryUI);
		}

		private void CreateFontCategory()
		{
			// Creates the shared font first and then replaces the platform font. Pushing it to the
			// property re-enters CategoryFontChanged, which returns early because the field
			// already holds that same non-null font.
			m_fontCategory = DefaultFonts.Create(FontUsage.LegendBoxXYCategory);

			if(m_fontCategoryRef != null)
			m_fontCategoryRef.Dispose();

			m_fontCategoryRef = m_fontCategory.ToPlatFont(this);

			this.SetCurrentValue(CategoryFontProperty, m_fontCategoryRef);
		}

		private void CreateLegendBoxIntensityScale()
		{
			// Pushing the new object re-enters IntensityScalesChanged, which returns early because
			// the field already equals it.
			m_legendBoxIntensityScale = new LegendBoxSurfaces(this);
			this.SetCurrentValue(IntensityScalesProperty, m_legendBoxIntensityScale);
		}

		/// <summary>
		/// After the base creates the offset, its X and Y field values are copied into its
		/// dependency properties so both views agree.
		/// </summary>
		protected override void CreateOffset()
		{
			base.CreateOffset();
			
			m_offset.SetCurrentValue(PointIntXY.XProperty, m_offset.m_iX);
			m_offset.SetCurrentValue(PointIntXY.YProperty, m_offset.m_iY);
		}

		internal override bool IsCategorized()
		{
			return m_enumCategorization != LegendBoxCategorization.None;
		}

		/// <summary>
		/// Owned objects are disposed only when disposing is true, but the references are cleared
		/// in either case before the base runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(m_fontCategoryRef != null)
					m_fontCategoryRef.Dispose();

				if(m_legendBoxIntensityScale != null)
					m_legendBoxIntensityScale.Dispose();
			}
			m_fontCategoryRef = null;
			m_fontCategory = null;

			m_legendBoxIntensityScale = null;

			base.Dispose(disposing);
		}

		/// <summary>
		/// The old object is disposed only if it differs from the new one. A null value is replaced
		/// by a fresh default, so the field is not left null after this call.
		/// </summary>
		private void SetIntensityScales(LegendBoxSurfaces value)
		{
			if(m_legendBoxIntensityScale != null && m_legendBoxIntensityScale != value)
				m_legendBoxIntensityScale.Dispose();

			m_legendBoxIntensityScale = value;

			if(m_legendBoxIntensityScale != null)
				m_legendBoxIntensityScale.SetSubNodeOwners(this);
			else
				CreateLegendBoxIntensityScale();
		}

		/// <summary>
		/// A true flag raises SeriesTitleMouseMoveOverOn and false raises
		/// SeriesTitleMouseMoveOverOff. Each raise creates new event args carrying the series, and
		/// nothing is raised when there are no handlers.
		/// </summary>
		internal void RaiseSeriesTitleDeviceMoveOverOnOff(bool currentMoveOverTitle, SeriesBaseXY series)
		{
			if(currentMoveOverTitle)
			{
				if(SeriesTitleMouseMoveOverOn != null)
				{
					SeriesTitleDeviceMovedEventArgs ev = new SeriesTitleDeviceMovedEventArgs();
					ev.Series = series;
					SeriesTitleMouseMoveOverOn(this, ev);
				}
			}
			else
			{
				if(SeriesTitleMouseMoveOverOff != null)
				{
					SeriesTitleDeviceMovedEventArgs ev = new SeriesTitleDeviceMovedEventArgs();
					ev.Series = series;
					SeriesTitleMouseMoveOverOff(this, ev);
				}
			}
		}

		internal static void CategorizationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxXY c = (LegendBoxXY)d;
			LegendBoxCategorization v = (LegendBoxCategorization)e.NewValue;

			if(c.m_enumCategorization == v) return;
			c.m_enumCategorization = v;

			// Flag 16u is also used when the category font changes.
			c.InvalidateChart(16u);
		}

		internal static void CategoryFontChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxXY c = (LegendBoxXY)d;
			var v = (WpfFont)e.NewValue;
			
			// The early return needs both equality and a non-null value, so a null new value
			// always goes on to rebuild.
			if(c.m_fontCategoryRef == v && v != null) return;
			
			c.m_fontCategoryRef = v;
			c.m_fontCategory = c.m_fontCategoryRef.ToSharedFont();
			// If no shared font can be derived, a default font is created. Otherwise the platform
			// font is re-attached to this legend box as its owner.
			if(c.m_fontCategory == null)
				c.CreateFontCategory();
			else
				c.m_fontCategoryRef.SetSubNodeOwners(c);
			
			c.InvalidateChart(16u);
		}

		/// <summary>
		/// Declared new so it hides a base member of the same name. ChartTools.SetColor updates
		/// both the UI color and the rendering color through their refs.
		/// </summary>
		internal new static void CategoryColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxXY c = (LegendBoxXY)d;
			Color v = (Color)e.NewValue;

			if(c.m_colorCategoryUI == v) return;
			ChartTools.SetColor(ref c.m_colorCategoryUI, v, ref c.m_colorCategory);

			c.InvalidateChart(InvalidateFlags.None);
		}

		internal static void IntensityScalesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxXY c = (LegendBoxXY)d;
			LegendBoxSurfaces v = (LegendBoxSurfaces)e.NewValue;

			if(c.m_legendBoxIntensityScale == v) return;
			// SetIntensityScales disposes the replaced object and re-parents or recreates as
			// needed before the chart is invalidated.
			c.SetIntensityScales(v);

			c.InvalidateChart(InvalidateFlags.None);
		}

		internal static void SegmentIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var c = (LegendBoxXY)d;
			var v = (int)e.NewValue;

			if (c.m_iSegmentIndex == v) return;
			c.m_iSegmentIndex = v;

			c.InvalidateChart(1048576u);
		}

		internal static void AlignmentInSegmentGapChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var c = (LegendBoxXY)d;
			var v = (AlignmentInSegmentGap)e.NewValue;

			if (c.m_alignmentInSegmentGap == v) return;
			c.m_alignmentInSegmentGap = v;

			c.InvalidateChart(InvalidateFlags.None);
		}

		internal static void AlignmentInVerticalMarginChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxXY c = (LegendBoxXY)d;
			var v = (AlignmentInVerticalMargin)e.NewValue;

			if (c.m_alignmentInVerticalMargin == v) return;
			c.m_alignmentInVerticalMargin = v;

			c.InvalidateChart(1048576u);
		}

		/// <summary>
		/// These CLR wrappers only call GetValue and SetValue. All side effects live in the static
		/// callbacks, because WPF bindings and SetCurrentValue bypass the wrappers.
		/// </summary>
		[Description("Items categorization.")]
		public LegendBoxCategorization Categorization
		{
			get
			{
				return (LegendBoxCategorization)GetValue(CategorizationProperty);
			}
			set
			{
				SetValue(CategorizationProperty, value);
			}
		}

		[Description("Category font.")]
		public WpfFont CategoryFont
		{
			get
			{
				return (WpfFont)GetValue(CategoryFontProperty);
			}
			set
			{
				SetValue(CategoryFontProperty, value);
			}
		}

		[Description("Category title color.")]
		public Color CategoryColor
		{
			get
			{
				return (Color)GetValue(CategoryColorProperty);
			}
			set
			{
				SetValue(CategoryColorProperty, value);
			}
		}

		[Description("Intensity scales.")]
		public LegendBoxSurfaces IntensityScales
		{
			get
			{
				return (LegendBoxSurfaces)GetValue(IntensityScalesProperty);
			}
			set
			{
				SetValue(IntensityScalesProperty, value);
			}
		}

		[Description("Gets or sets LegendBox Segment index. Tells in which Segment the LegendBox should be drawn. This is a dependency property.")]
		public int SegmentIndex
		{
			get
			{
				return (int)GetValue(SegmentIndexProperty);
			}
			set
			{
				SetValue(SegmentIndexProperty, value);
			}
		}

		[Description("Gets or sets position. This is a dependency property.")]
		public LegendBoxPositionXY Position
		{
			get
			{
				return (LegendBoxPositionXY)GetValue(PositionProperty);
			}
			set
			{
				SetValue(PositionProperty, value);
			}
		}

		/// <summary>
		/// LegendBox alignment between Segments.
		/// </summary>
		[Description("LegendBox alignment between Segments.")]
		public AlignmentInSegmentGap AlignmentInSegmentGap
		{
			get
			{
				return (AlignmentInSegmentGap)GetValue(AlignmentInSegmentGapProperty);
			}
			set
			{
				SetValue(AlignmentInSegmentGapProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets vertical Alignment specifying how content is distributed 
		/// when LegendBox is attached to the top or bottom of chart. This is a 
		/// dependency property.
		/// </summary>
		[Description("LegendBox vertical alignment. Align LegendBoxes rendered on top by given edge. This is a dependency property.")]
		public AlignmentInVerticalMargin AlignmentInVerticalMargin
		{
			get
			{
				return (AlignmentInVerticalMargin)GetValue(AlignmentInVerticalMarginProperty);
			}
			set
			{
				SetValue(AlignmentInVerticalMarginProperty, value);
			}
		}

		#endregion Methods 

		/// <summary>
		/// After the base stores the position, the dependency property is synced.
		/// m_bSkipDependencyPropertyChangedCallback is raised around the sync, so callbacks that
		/// check it can tell this internal update from a user change.
		/// </summary>
		internal override void SetPosition(LegendBoxPosition legendBoxPosition)
		{
			base.SetPosition(legendBoxPosition);

			m_bSkipDependencyPropertyChangedCallback = true;
			this.SetCurrentValue(PositionProperty, legendBoxPosition.ToLegendBoxPositionXY());
			m_bSkipDependencyPropertyChangedCallback = false;
		}

		#region Serialization
		/// <summary>
		/// Runs after deserialization to rebuild m_colorCategory and m_fontCategory, which are not
		/// serialized, from the serialized UI color and platform font.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			m_colorCategory = m_colorCategoryUI.ToColorRD();
			m_fontCategory = m_fontCategoryRef.ToSharedFont();
		}
		#endregion

	}

	/// <summary>
	/// A typed collection of LineCollection items; all of its behavior comes from
	/// ChildObjectCollection.
	/// </summary>
	public class LineCollectionCollection : ChildObjectCollection<LineCollection>
	{
		#region Constructors (1) 

		public LineCollectionCollection()
			: base()
		{
		}
		#endregion Constructors 

	}
}
