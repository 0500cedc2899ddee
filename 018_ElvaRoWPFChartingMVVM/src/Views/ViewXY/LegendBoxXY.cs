/*
 * Implements the XY chart's legend box: it keeps each public dependency property mirrored in an
 * internal field that layout and rendering read, and updates that field only from the
 * property-changed callbacks. Each callback compares the new value with the mirror field, stores
 * it and then calls InvalidateChart. The category font and intensity scales are owned here: they
 * are created in Init, replaced through their callbacks and disposed in Dispose. Internal helpers
 * push values back with SetCurrentValue after assigning the field first, so the resulting callback
 * finds nothing changed. Serialization keeps the WPF-side values and rebuilds the rendering-side
 * ones in OnDeserialized.
 */
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	/// <remarks>
	/// Inherits <see cref="LegendBoxBase"/>.
	/// </remarks>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Legend box shows the series names and line/point styles in a box.")]
	public class LegendBoxXY : LegendBoxBase
	{
		/// <summary>
		/// Mirror of Categorization, written only by CategorizationChanged; muegx reports whether
		/// it is anything other than None.
		/// </summary>
		internal LegendBoxCategorization m_enumCategorization;

		/// <summary>
		/// WPF color that CategoryColor reports; it is kept paired with m_colorCategory, which is
		/// the copy rendering uses.
		/// </summary>
		internal Color m_colorCategoryUI;

		/// <summary>
		/// Not serialized, so OnDeserialized rebuilds it from m_colorCategoryUI; the field
		/// initializer also seeds m_colorCategoryUI in Init.
		/// </summary>
		[NonSerialized]
		internal RenderingDefinitions.ColorRD m_colorCategory = ChartTools.CalcColor(DefaultColors.LegendBoxCategory);

		/// <summary>
		/// Owned by this box: SetIntensityScales disposes it when a different instance replaces it,
		/// and Dispose releases it.
		/// </summary>
		internal LegendBoxSurfaces m_legendBoxIntensityScale;

		/// <summary>
		/// Mirror of SegmentIndex, changed only by SegmentIndexChanged.
		/// </summary>
		internal int m_iSegmentIndex;

		// Where a dragged box sits relative to the graph (LegendBoxLayoutCalculator stores them while the box is dragged).
		[NonSerialized] internal float m_fDockingPosXRel;
		[NonSerialized] internal float m_fDockingPosYRel;
		[NonSerialized] internal bool m_bDockingOnLeftBorder;
		[NonSerialized] internal bool m_bDockingOnRightBorder;
		[NonSerialized] internal bool m_bDockingInsideVerticalMargins;

		internal AlignmentInSegmentGap m_alignmentInSegmentGap;

		/// <summary>
		/// Starts at Center so the field already matches the AlignmentInVerticalMargin default
		/// before any callback runs.
		/// </summary>
		internal AlignmentInVerticalMargin m_alignmentInVerticalMargin = ElvaRo.WPF.ChartingMVVM.AlignmentInVerticalMargin.Center;

		[NonSerialized]
		internal LegendBoxXYLayoutResult m_layoutResult;

		/// <summary>
		/// Subscriber lists are marked NonSerialized, so handlers attached before serialization are
		/// not restored afterwards.
		/// </summary>
		[NonSerialized]
		private SeriesTitleMouseMoveOverOnEventHandler m_eventSeriesTitleMouseMoveOverOn;

		[NonSerialized]
		private SeriesTitleMouseMoveOverOffEventHandler m_eventSeriesTitleMouseMoveOverOff;

		/// <summary>
		/// WPF-facing wrapper of m_fontCategory; the two are kept together by InitFontCategory,
		/// CategoryFontChanged and OnDeserialized.
		/// </summary>
		internal WpfFont m_fontCategoryRef;

		internal ElvaRo.RenderingDefinitions.SharedFont m_fontCategory;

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

		/// <summary>
		/// Occurs when the mouse pointer moves in over the series title.
		/// </summary>
		[Description("Occurs when the mouse pointer moves in over the series title.")]
		[Category("Chart")]
		public event SeriesTitleMouseMoveOverOnEventHandler SeriesTitleMouseMoveOverOn
		{
			add
			{
				// Lock-free subscribe: the accessor combines the handler into a snapshot of the
				// list and publishes it with CompareExchange, retrying if another thread replaced
				// the field in between, so concurrent adds are not lost.
				SeriesTitleMouseMoveOverOnEventHandler seriesTitleMouseMoveOverOnEventHandler = this.m_eventSeriesTitleMouseMoveOverOn;
				SeriesTitleMouseMoveOverOnEventHandler seriesTitleMouseMoveOverOnEventHandler2;
				do
				{
					seriesTitleMouseMoveOverOnEventHandler2 = seriesTitleMouseMoveOverOnEventHandler;
					SeriesTitleMouseMoveOverOnEventHandler value2 = (SeriesTitleMouseMoveOverOnEventHandler)Delegate.Combine(seriesTitleMouseMoveOverOnEventHandler2, value);
					seriesTitleMouseMoveOverOnEventHandler = System.Threading.Interlocked.CompareExchange(ref this.m_eventSeriesTitleMouseMoveOverOn, value2, seriesTitleMouseMoveOverOnEventHandler2);
				}
				while ((object)seriesTitleMouseMoveOverOnEventHandler != seriesTitleMouseMoveOverOnEventHandler2);
			}
			remove
			{
				// Same compare-and-swap retry as the add accessor, using Delegate.Remove; removing
				// a handler that was never added leaves the list as it is.
				SeriesTitleMouseMoveOverOnEventHandler seriesTitleMouseMoveOverOnEventHandler = this.m_eventSeriesTitleMouseMoveOverOn;
				SeriesTitleMouseMoveOverOnEventHandler seriesTitleMouseMoveOverOnEventHandler2;
				do
				{
					seriesTitleMouseMoveOverOnEventHandler2 = seriesTitleMouseMoveOverOnEventHandler;
					SeriesTitleMouseMoveOverOnEventHandler value2 = (SeriesTitleMouseMoveOverOnEventHandler)Delegate.Remove(seriesTitleMouseMoveOverOnEventHandler2, value);
					seriesTitleMouseMoveOverOnEventHandler = System.Threading.Interlocked.CompareExchange(ref this.m_eventSeriesTitleMouseMoveOverOn, value2, seriesTitleMouseMoveOverOnEventHandler2);
				}
				while ((object)seriesTitleMouseMoveOverOnEventHandler != seriesTitleMouseMoveOverOnEventHandler2);
			}
		}

		/// <summary>
		/// Occurs when the mouse pointer moves out over the series title.
		/// </summary>
		[Description("Occurs when the mouse pointer moves out over the series title.")]
		[Category("Chart")]
		public event SeriesTitleMouseMoveOverOffEventHandler SeriesTitleMouseMoveOverOff
		{
			add
			{
				// Identical retry loop to SeriesTitleMouseMoveOverOn's add accessor, applied to
				// the move-off handler list.
				SeriesTitleMouseMoveOverOffEventHandler seriesTitleMouseMoveOverOffEventHandler = this.m_eventSeriesTitleMouseMoveOverOff;
				SeriesTitleMouseMoveOverOffEventHandler seriesTitleMouseMoveOverOffEventHandler2;
				do
				{
					seriesTitleMouseMoveOverOffEventHandler2 = seriesTitleMouseMoveOverOffEventHandler;
					SeriesTitleMouseMoveOverOffEventHandler value2 = (SeriesTitleMouseMoveOverOffEventHandler)Delegate.Combine(seriesTitleMouseMoveOverOffEventHandler2, value);
					seriesTitleMouseMoveOverOffEventHandler = System.Threading.Interlocked.CompareExchange(ref this.m_eventSeriesTitleMouseMoveOverOff, value2, seriesTitleMouseMoveOverOffEventHandler2);
				}
				while ((object)seriesTitleMouseMoveOverOffEventHandler != seriesTitleMouseMoveOverOffEventHandler2);
			}
			remove
			{
				// Compare-and-swap removal for the move-off handler list, matching the other
				// remove accessor.
				SeriesTitleMouseMoveOverOffEventHandler seriesTitleMouseMoveOverOffEventHandler = this.m_eventSeriesTitleMouseMoveOverOff;
				SeriesTitleMouseMoveOverOffEventHandler seriesTitleMouseMoveOverOffEventHandler2;
				do
				{
					seriesTitleMouseMoveOverOffEventHandler2 = seriesTitleMouseMoveOverOffEventHandler;
					SeriesTitleMouseMoveOverOffEventHandler value2 = (SeriesTitleMouseMoveOverOffEventHandler)Delegate.Remove(seriesTitleMouseMoveOverOffEventHandler2, value);
					seriesTitleMouseMoveOverOffEventHandler = System.Threading.Interlocked.CompareExchange(ref this.m_eventSeriesTitleMouseMoveOverOff, value2, seriesTitleMouseMoveOverOffEventHandler2);
				}
				while ((object)seriesTitleMouseMoveOverOffEventHandler != seriesTitleMouseMoveOverOffEventHandler2);
			}
		}

		/// <summary>
		/// Gets or sets the value determining what information to display for each legend box entry. This is a dependency property.
		/// </summary>
		[Description("Items categorization.")]
		[DefaultValue(LegendBoxCategorization.None)]
		public LegendBoxCategorization Categorization
		{
			// The CLR wrappers below only read and write the dependency properties; the mirror
			// fields change in the registered callbacks, not here.
			get { return (LegendBoxCategorization)GetValue(CategorizationProperty); }
			set { SetValue(CategorizationProperty, value); }
		}

		/// <summary>
		/// Gets or sets category font. This is a dependency property.
		/// </summary>
		[Description("Category font.")]
		public WpfFont CategoryFont
		{
			get { return (WpfFont)GetValue(CategoryFontProperty); }
			set { SetValue(CategoryFontProperty, value); }
		}

		/// <summary>
		/// Gets or sets the category color. This is a dependency property.
		/// </summary>
		[Description("Category title color.")]
		[DefaultValue(typeof(Color), "White")]
		public Color CategoryColor
		{
			get { return (Color)GetValue(CategoryColorProperty); }
			set { SetValue(CategoryColorProperty, value); }
		}

		/// <summary>
		/// Gets of sets intensity scales. This is a dependency property.
		/// </summary>
		[Description("Intensity scales.")]
		public LegendBoxSurfaces IntensityScales
		{
			get { return (LegendBoxSurfaces)GetValue(IntensityScalesProperty); }
			set { SetValue(IntensityScalesProperty, value); }
		}

		/// <summary>
		/// Gets or sets LegendBox Segment index. Tells in which Segment the LegendBox should be drawn. This is a dependency property.
		/// </summary>
		[Description("Gets or sets LegendBox Segment index. Tells in which Segment the LegendBox should be drawn. This is a dependency property.")]
		[DefaultValue(0)]
		public int SegmentIndex
		{
			get { return (int)GetValue(SegmentIndexProperty); }
			set { SetValue(SegmentIndexProperty, value); }
		}

		/// <summary>
		/// Gets or sets position. This is a dependency property.
		/// </summary>
		[Description("Gets or sets position. This is a dependency property.")]
		[DefaultValue(LegendBoxPosition.BottomRight)]
		public LegendBoxPositionXY Position
		{
			get { return (LegendBoxPositionXY)GetValue(PositionProperty); }
			set { SetValue(PositionProperty, value); }
		}

		/// <summary>
		/// Gets or sets LegendBox alignment between Segments. This is a dependency property.
		/// </summary>
		[Description("LegendBox alignment between Segments.")]
		[DefaultValue(AlignmentInSegmentGap.Near)]
		public AlignmentInSegmentGap AlignmentInSegmentGap
		{
			get { return (AlignmentInSegmentGap)GetValue(AlignmentInSegmentGapProperty); }
			set { SetValue(AlignmentInSegmentGapProperty, value); }
		}

		/// <summary>
		/// Gets or sets LegendBox vertical alignment. This is a dependency property.
		/// </summary>
		[Description("LegendBox vertical alignment. Align LegendBoxes rendered on top by given edge. This is a dependency property.")]
		[DefaultValue(AlignmentInVerticalMargin.Center)]
		public AlignmentInVerticalMargin AlignmentInVerticalMargin
		{
			get { return (AlignmentInVerticalMargin)GetValue(AlignmentInVerticalMarginProperty); }
			set { SetValue(AlignmentInVerticalMarginProperty, value); }
		}

		/// <summary>
		/// Each registration pairs a default with a callback that copies the value into its
		/// internal field; Position is the only one using a callback from LegendBoxBase.
		/// </summary>
		public static readonly DependencyProperty CategorizationProperty = DependencyProperty.Register("Categorization", typeof(LegendBoxCategorization), typeof(LegendBoxXY), new PropertyMetadata(LegendBoxCategorization.None, LegendBoxXY.CategorizationChanged));

		public static readonly DependencyProperty CategoryFontProperty = DependencyProperty.Register("CategoryFont", typeof(WpfFont), typeof(LegendBoxXY), new PropertyMetadata(null, LegendBoxXY.CategoryFontChanged));

		public static readonly DependencyProperty CategoryColorProperty = DependencyProperty.Register("CategoryColor", typeof(Color), typeof(LegendBoxXY), new PropertyMetadata(DefaultColors.LegendBoxCategory, LegendBoxXY.CategoryColorChanged));

		public static readonly DependencyProperty IntensityScalesProperty = DependencyProperty.Register("IntensityScales", typeof(LegendBoxSurfaces), typeof(LegendBoxXY), new PropertyMetadata(null, LegendBoxXY.IntensityScalesChanged));

		public static readonly DependencyProperty SegmentIndexProperty = DependencyProperty.Register("SegmentIndex", typeof(int), typeof(LegendBoxXY), new PropertyMetadata(0, LegendBoxXY.SegmentIndexChanged));

		public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position", typeof(LegendBoxPositionXY), typeof(LegendBoxXY), new PropertyMetadata(LegendBoxPositionXY.BottomRight, LegendBoxBase.mtxhi));

		public static readonly DependencyProperty AlignmentInSegmentGapProperty = DependencyProperty.Register("AlignmentInSegmentGap", typeof(AlignmentInSegmentGap), typeof(LegendBoxXY), new PropertyMetadata(ElvaRo.WPF.ChartingMVVM.AlignmentInSegmentGap.Near, LegendBoxXY.AlignmentInSegmentGapChanged));

		public static readonly DependencyProperty AlignmentInVerticalMarginProperty = DependencyProperty.Register("AlignmentInVerticalMargin", typeof(AlignmentInVerticalMargin), typeof(LegendBoxXY), new PropertyMetadata(ElvaRo.WPF.ChartingMVVM.AlignmentInVerticalMargin.Center, LegendBoxXY.AlignmentInVerticalMarginChanged));

		/// <summary>
		/// Chains to the owner constructor with null, which is the form CreateInstanceCore uses.
		/// </summary>
		public LegendBoxXY()
			: this(null)
		{
		}

		public LegendBoxXY(IChartNode owner)
			: base(owner)
		{
			Init();
		}

		/// <summary>
		/// Font and intensity scales are created first; then the base visibility and position
		/// fields are set and all the values are pushed into their dependency properties.
		/// </summary>
		private void Init()
		{
			InitFontCategory();
			InitIntensityScales();
			m_bVisible = true;
			m_position = LegendBoxPosition.BottomRight;
			// Derived from the rendering color set by the field initializer so both color fields
			// agree; the CategoryColor callback triggered below then sees an equal value and skips
			// its update.
			m_colorCategoryUI = ChartTools.CalcColor(m_colorCategory);
			// SetCurrentValue changes the effective value without replacing the property's value
			// source, so later bindings or local values still take effect.
			SetCurrentValue(LegendBoxBase.VisibleProperty, m_bVisible);
			SetCurrentValue(PositionProperty, (LegendBoxPositionXY)m_position);
			SetCurrentValue(CategoryColorProperty, m_colorCategoryUI);
		}

		/// <summary>
		/// Builds the default category font and disposes any previous wrapper before replacing it.
		/// m_fontCategoryRef is assigned before SetCurrentValue, so CategoryFontChanged finds the
		/// same non-null instance and does nothing.
		/// </summary>
		private void InitFontCategory()
		{
			m_fontCategory = DefaultFonts.Create(FontUsage.LegendBoxXYCategory);
			if (m_fontCategoryRef != null)
			{
				m_fontCategoryRef.Dispose();
			}
			m_fontCategoryRef = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_fontCategory, this);
			SetCurrentValue(CategoryFontProperty, m_fontCategoryRef);
		}

		/// <summary>
		/// Assigning the field before SetCurrentValue makes IntensityScalesChanged see an equal
		/// reference and skip SetIntensityScales, so there is no recursion.
		/// </summary>
		private void InitIntensityScales()
		{
			m_legendBoxIntensityScale = new LegendBoxSurfaces(this);
			SetCurrentValue(IntensityScalesProperty, m_legendBoxIntensityScale);
		}

		/// <summary>
		/// After the base creates m_offset, its stored integer X and Y are copied into the offset's
		/// dependency properties so the two stay consistent.
		/// </summary>
		protected override void CreateOffset()
		{
			base.CreateOffset();
			m_offset.SetCurrentValue(PointIntXY.XProperty, m_offset.m_iX);
			m_offset.SetCurrentValue(PointIntXY.YProperty, m_offset.m_iY);
		}

		internal override bool muegx()
		{
			// True for any categorization except None.
			return m_enumCategorization != LegendBoxCategorization.None;
		}

		/// <summary>
		/// Owned objects are disposed only when disposing is true, but the references are cleared
		/// in both cases; the base runs last.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_fontCategoryRef != null)
				{
					m_fontCategoryRef.Dispose();
				}
				if (m_legendBoxIntensityScale != null)
				{
					m_legendBoxIntensityScale.Dispose();
				}
			}
			m_fontCategoryRef = null;
			m_fontCategory = null;
			m_legendBoxIntensityScale = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Disposes the old scales unless the same instance is set again, then adopts the new one
		/// and makes this box its owner. A null value is replaced by a fresh default, so the field
		/// does not stay null afterwards.
		/// </summary>
		private void SetIntensityScales(LegendBoxSurfaces obj)
		{
			if (m_legendBoxIntensityScale != null && m_legendBoxIntensityScale != obj)
			{
				m_legendBoxIntensityScale.Dispose();
			}
			m_legendBoxIntensityScale = obj;
			if (m_legendBoxIntensityScale != null)
			{
				m_legendBoxIntensityScale.SetSubNodeOwners(this);
			}
			else
			{
				InitIntensityScales();
			}
		}

		/// <summary>
		/// bOn selects the move-on or move-off event. Event args are only built when that event has
		/// subscribers, and they carry the series the pointer moved over.
		/// </summary>
		internal void HandleSeriesTitleMouseMoveOver(bool bOn, SeriesBaseXY series)
		{
			if (bOn)
			{
				if (m_eventSeriesTitleMouseMoveOverOn != null)
				{
					SeriesTitleDeviceMovedEventArgs e = new SeriesTitleDeviceMovedEventArgs();
					e.Series = series;
					m_eventSeriesTitleMouseMoveOverOn(this, e);
				}
			}
			else if (m_eventSeriesTitleMouseMoveOverOff != null)
			{
				SeriesTitleDeviceMovedEventArgs e2 = new SeriesTitleDeviceMovedEventArgs();
				e2.Series = series;
				m_eventSeriesTitleMouseMoveOverOff(this, e2);
			}
		}

		/// <summary>
		/// After the base handles the position, it is converted to LegendBoxPositionXY and written
		/// into Position. m_bSkipDependencyPropertyChangedCallback is set only around that write
		/// and cleared right after it.
		/// </summary>
		internal override void mtyxj(LegendBoxPosition position)
		{
			base.mtyxj(position);
			m_bSkipDependencyPropertyChangedCallback = true;
			SetCurrentValue(PositionProperty, ElvaRo.WPF.ChartingMVVM.Extensions.ConversionExtensions.ToLegendBoxPositionXY(position));
			m_bSkipDependencyPropertyChangedCallback = false;
		}

		internal static void CategorizationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// The cast assumes the callback is only registered on LegendBoxXY, which holds for the
			// registrations above.
			LegendBoxXY legendBoxXY = (LegendBoxXY)d;
			LegendBoxCategorization legendBoxCategorization = (LegendBoxCategorization)e.NewValue;
			// Comparing with the mirror filters out re-entrant or repeated notifications, so only
			// real changes reach InvalidateChart.
			if (legendBoxXY.m_enumCategorization != legendBoxCategorization)
			{
				legendBoxXY.m_enumCategorization = legendBoxCategorization;
				legendBoxXY.InvalidateChart(16u, null);
			}
		}

		internal static void CategoryFontChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxXY legendBoxXY = (LegendBoxXY)d;
			WpfFont wpfFont = (WpfFont)e.NewValue;
			// A null value passes even when it equals the current reference, so clearing
			// CategoryFont always reaches the fallback below.
			if (legendBoxXY.m_fontCategoryRef != wpfFont || wpfFont == null)
			{
				legendBoxXY.m_fontCategoryRef = wpfFont;
				legendBoxXY.m_fontCategory = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(legendBoxXY.m_fontCategoryRef);
				// With no usable shared font, InitFontCategory creates a default and writes it
				// back into CategoryFont; that nested callback finds its own instance already
				// stored and returns without doing anything.
				if (legendBoxXY.m_fontCategory == null)
				{
					legendBoxXY.InitFontCategory();
				}
				else
				{
					// A font supplied by the caller is attached to this box as owner.
					legendBoxXY.m_fontCategoryRef.SetSubNodeOwners(legendBoxXY);
				}
				legendBoxXY.InvalidateChart(16u, null);
			}
		}

		internal static void CategoryColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxXY legendBoxXY = (LegendBoxXY)d;
			Color color = (Color)e.NewValue;
			if (legendBoxXY.m_colorCategoryUI != color)
			{
				// Updates the WPF color and the rendering color together through their refs, so
				// the pair cannot drift apart.
				ChartTools.SetColorAndUpdateColorRD(ref legendBoxXY.m_colorCategoryUI, color, ref legendBoxXY.m_colorCategory);
				legendBoxXY.InvalidateChart(0u, null);
			}
		}

		internal static void IntensityScalesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxXY legendBoxXY = (LegendBoxXY)d;
			LegendBoxSurfaces intensityScales = (LegendBoxSurfaces)e.NewValue;
			// Compared by reference: setting the same scales object again does nothing, while
			// setting another one disposes the current one in SetIntensityScales.
			if (legendBoxXY.m_legendBoxIntensityScale != intensityScales)
			{
				legendBoxXY.SetIntensityScales(intensityScales);
				legendBoxXY.InvalidateChart(0u, null);
			}
		}

		internal static void SegmentIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxXY legendBoxXY = (LegendBoxXY)d;
			int num = (int)e.NewValue;
			// Segment index and vertical alignment invalidate with the same argument, which is
			// different from the one the color and gap-alignment callbacks pass.
			if (legendBoxXY.m_iSegmentIndex != num)
			{
				legendBoxXY.m_iSegmentIndex = num;
				legendBoxXY.InvalidateChart(1048576u, null);
			}
		}

		internal static void AlignmentInSegmentGapChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxXY legendBoxXY = (LegendBoxXY)d;
			AlignmentInSegmentGap alignmentInSegmentGap = (AlignmentInSegmentGap)e.NewValue;
			if (legendBoxXY.m_alignmentInSegmentGap != alignmentInSegmentGap)
			{
				legendBoxXY.m_alignmentInSegmentGap = alignmentInSegmentGap;
				legendBoxXY.InvalidateChart(0u, null);
			}
		}

		internal static void AlignmentInVerticalMarginChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LegendBoxXY legendBoxXY = (LegendBoxXY)d;
			AlignmentInVerticalMargin alignmentInVerticalMargin = (AlignmentInVerticalMargin)e.NewValue;
			if (legendBoxXY.m_alignmentInVerticalMargin != alignmentInVerticalMargin)
			{
				legendBoxXY.m_alignmentInVerticalMargin = alignmentInVerticalMargin;
				legendBoxXY.InvalidateChart(1048576u, null);
			}
		}

		/// <summary>
		/// Restores the fields that are not serialized: the rendering color from the serialized UI
		/// color, and the shared font from the serialized font wrapper.
		/// </summary>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			m_colorCategory = ChartTools.CalcColor(m_colorCategoryUI);
			m_fontCategory = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(m_fontCategoryRef);
		}

		/// <summary>
		/// Freezable needs this to create a blank instance when it copies or clones; the new box
		/// goes through the same Init as any other.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new LegendBoxXY();
		}

		public override string ToString()
		{
			return "";
		}
	}
}
