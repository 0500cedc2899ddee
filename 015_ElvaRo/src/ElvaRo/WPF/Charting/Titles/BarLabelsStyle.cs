using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.TypeConverters;

namespace ElvaRo.WPF.Charting.Titles
{
	/// <summary>
	/// Bar series bars title style.
	/// </summary>
	[Serializable, TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Bar series bars title style.")]
	public class BarLabelsStyle : BorderedFilledTitle
	{
		// Fields that this class reads and writes and that none of its files declared.
		internal global::ElvaRo.RenderingDefinitions.RectangleRD m_jTextLayout;

		/// <summary>
		/// Inherited from base class.
		/// </summary>
        public BarLabelsStyle()
            : this(null)
        {
		}

		/// <summary>
		/// These initialisers match the registered defaults. m_offset starts null until
		/// CreateOffset runs in the constructor.
		/// </summary>
		internal bool m_bOutside = false;
		internal PointIntXY m_offset;
		internal BarsTitleVerticalAlign m_enumVertAlign = BarsTitleVerticalAlign.BarCenter;
		internal BarsTitleHorizontalAlign m_enumHorizAlign = BarsTitleHorizontalAlign.BarCenter;
		internal int m_iDistance = 2;

		/// <summary>
		/// Inherited from base class.
		/// </summary>
		public BarLabelsStyle(IChartNode owner)
			: base(owner)
        {
			InitializeDefaults();
		}
		private void InitializeDefaults()
		{
			// amypq fills amvlw and m_colorUI; the colour property below is pushed from amvlw.
			ChartTools.SetColorAndUpdateColorWPF(ref m_color, ColorRD.White, ref m_colorUI);

			// The default angle is 90, the same as the Y-axis title.
			m_dAngle = 90;

			// CreateOffset must run before any code reads Offset, because the registered default
			// is null.
			CreateOffset();

			base.SetCurrentValue(TitleBase.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_color));
			base.SetCurrentValue(AngleProperty, m_dAngle);
		}

		/// <summary>
		/// The offset is disposed only when disposing, but it is cleared on every path before the
		/// base runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && m_offset != null)
			{
				m_offset.Dispose();
			}
			m_offset = null;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Any previous offset is disposed before it is replaced. The fresh offset starts at (0,
		/// 0).
		/// </summary>
		private void CreateOffset()
		{
			if (m_offset != null)
			{
				m_offset.Dispose();
			}
			m_offset = new PointIntXY(this, 0, 0);

			// This fires OnOffsetChanged, which finds m_offset already equal and returns, so
			// nothing recurses.
			base.SetCurrentValue(OffsetProperty, m_offset);
		}

		/// <summary>
		/// The existing font is disposed before a new one is built from the amyvn defaults.
		/// </summary>
		protected override void CreateFont()
		{
			if (m_fontRef != null)
			{
				m_fontRef.Dispose();
			}

			m_font = DefaultFonts.Create(FontUsage.BarLabel);
			m_fontRef = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_font, this);

			base.SetCurrentValue(TitleBase.FontProperty, m_fontRef);
		}

		/// <summary>
		/// The base shadow is created first, and only its style is overridden to DropShadow.
		/// </summary>
		protected override void CreateShadow()
		{
			base.CreateShadow();
			m_shadow.m_style = TextShadowStyle.DropShadow;
			m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_shadow.m_style);
		}

		/// <summary>
		/// The old offset is disposed only when a different instance replaces it; assigning the
		/// same instance keeps it alive.
		/// </summary>
		private void SetOffset(PointIntXY offset)
		{
			if (m_offset != null && m_offset != offset)
			{
				m_offset.Dispose();
			}
			m_offset = offset;
			// A non-null offset is reattached to this owner through anglb. A null offset is never
			// kept: a fresh (0, 0) offset replaces it.
			if (m_offset != null)
			{
				m_offset.SetNewParent(this);
			}
			else
			{
				CreateOffset();
			}
		}
		
		/// <summary>
		/// Title text.
		/// </summary>
		[Description("Title text."), Browsable(false)]
		public new string Text
		{
			// This returns the cached field, not a dependency property value, and has no setter.
			get
			{
				return m_strTitleText;
			}
		}

		/// <summary>
		/// Inherited from base class.
		/// </summary>
		internal override bool SetNewParent(IChartNodeInt owner)
		{
			// The result is true when either the base or the offset reports true for anglb.
			bool rv = base.SetNewParent(owner);

			if (m_offset != null)
			{
				rv |= m_offset.SetNewParent(this);
			}

			return rv;
		}

		internal static void OnVerticalAlignChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			BarLabelsStyle it = (BarLabelsStyle)d;
			var newValue = (BarsTitleVerticalAlign)e.NewValue;
			if (it.m_enumVertAlign == newValue)
			{
				return;
			}

			it.m_enumVertAlign = newValue;

			it.SetProperty(0);
		}
		internal static void OnHorizAlignChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			BarLabelsStyle it = (BarLabelsStyle)d;
			var newValue = (BarsTitleHorizontalAlign)e.NewValue;
			if (it.m_enumHorizAlign == newValue)
			{
				return;
			}

			it.m_enumHorizAlign = newValue;

			it.SetProperty(0);
		}
		internal static void OnOutsideChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			BarLabelsStyle it = (BarLabelsStyle)d;
			var newValue = (bool)e.NewValue;
			if (it.m_bOutside == newValue)
			{
				return;
			}

			it.m_bOutside = newValue;

			it.SetProperty(0);
		}
		internal static void OnOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			BarLabelsStyle it = (BarLabelsStyle)d;
			var newValue = (PointIntXY)e.NewValue;
			// Reference equality is used here, so an offset with the same X and Y but a different
			// instance still gets through.
			if (it.m_offset == newValue)
			{
				return;
			}

			// SetOffset may dispose the previous instance, so the old reference must not be used
			// after this call.
			it.SetOffset(newValue);

			it.SetProperty(0);
		}
		internal static void OnDistanceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			BarLabelsStyle it = (BarLabelsStyle)d;
			var newValue = (int)e.NewValue;
			if (it.m_iDistance == newValue)
			{
				return;
			}

			it.m_iDistance = newValue;

			it.SetProperty(0);
		}

		/// <summary>
		/// Gets or sets vertical alignment. This is a dependency property.
		/// </summary>
		[Description("Gets or sets vertical alignment. This is a dependency property."), DefaultValue(BarsTitleVerticalAlign.BarCenter)]
		public BarsTitleVerticalAlign VerticalAlign
		{
			get
			{
				return (BarsTitleVerticalAlign)GetValue(VerticalAlignProperty);
			}
			set
			{
				SetValue(VerticalAlignProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets horizontal alignment. This is a dependency property.
		/// </summary>
		[Description("Gets or sets horizontal alignment. This is a dependency property."), DefaultValue(BarsTitleHorizontalAlign.BarCenter)]
		public BarsTitleHorizontalAlign HorizAlign
		{
			get
			{
				return (BarsTitleHorizontalAlign)GetValue(HorizAlignProperty);
			}
			set
			{
				SetValue(HorizAlignProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets if you want to draw text outside the bar / graph segment. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if you want to draw text outside the bar / graph segment. This is a dependency property."), DefaultValue(false)]
		public bool Outside
		{
			get
			{
				return (bool)GetValue(OutsideProperty);
			}
			set
			{
				SetValue(OutsideProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets label shift from it's align origin. This is a dependency property.
		/// </summary>
		[Description("Gets or sets label shift from it's align origin. This is a dependency property.")]
		public PointIntXY Offset
		{
			get
			{
				return (PointIntXY)GetValue(OffsetProperty);
			}
			set
			{
				SetValue(OffsetProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets label distance from bar edge. This is a dependency property.
		/// </summary>
		[Description("Gets or sets label distance from bar edge. This is a dependency property."), DefaultValue(2)]
		public int Distance
		{
			get
			{
				return (int)GetValue(DistanceProperty);
			}
			set
			{
				SetValue(DistanceProperty, value);
			}
		}

		#region Dependency properties

		public static readonly DependencyProperty VerticalAlignProperty = DependencyProperty.Register(global::tawgm.rbqwg(57770), typeof(BarsTitleVerticalAlign), typeof(BarLabelsStyle), new PropertyMetadata(BarsTitleVerticalAlign.BarCenter, OnVerticalAlignChanged));
		public static readonly DependencyProperty HorizAlignProperty = DependencyProperty.Register(global::tawgm.rbqwg(57816), typeof(BarsTitleHorizontalAlign), typeof(BarLabelsStyle), new PropertyMetadata(BarsTitleHorizontalAlign.BarCenter, OnHorizAlignChanged));
		public static readonly DependencyProperty OutsideProperty = DependencyProperty.Register(global::tawgm.rbqwg(57795), typeof(bool), typeof(BarLabelsStyle), new PropertyMetadata(false, OnOutsideChanged));
		/// <summary>
		/// The default is null; every constructor replaces it with a real offset through
		/// CreateOffset.
		/// </summary>
		public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register(global::tawgm.rbqwg(57803), typeof(PointIntXY), typeof(BarLabelsStyle), new PropertyMetadata(null, OnOffsetChanged));
		public static readonly DependencyProperty DistanceProperty = DependencyProperty.Register(global::tawgm.rbqwg(57842), typeof(int), typeof(BarLabelsStyle), new PropertyMetadata(2, OnDistanceChanged));

		#endregion

		/// <summary>
		/// Clones come from the parameterless constructor, which chains to the owner constructor
		/// with a null owner.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new BarLabelsStyle();
		}
	}
}
