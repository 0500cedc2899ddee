using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;

namespace ElvaRo.WPF.ChartingMVVM.Titles
{
	/// <summary>
	/// 3D axis title.
	/// </summary>
	[Serializable, TypeConverter(typeof(GeneralTypeConverter))]
	[Description("3D axis title.")]
	public class AxisTitle3D : BorderedFilledTitle
	{
		/// <summary>
		/// These field defaults match the registered metadata defaults (false, OutsideCenter, 8),
		/// so the cached fields agree with the properties before any change arrives.
		/// </summary>
		internal bool m_bAllowUpsideDown = false;
		[NonSerialized]
		internal double anbyg = 0;
		internal AxisTitleAlignment3D m_alignment = AxisTitleAlignment3D.OutsideCenter;
		internal double m_dDistanceToAxis = 8;

		/// <summary>
		/// Inherited from base class.
		/// <para>Only constructor is public, rest are internal.</para>
		/// </summary>
        public AxisTitle3D()
            : base()
        {
			InitializeDefaults();
		}
		/// <summary>
		/// Inherited from base class.
		/// <para>Only constructor is public, rest are internal.</para>
		/// </summary>
        public AxisTitle3D(IChartNode owner)
            : base(owner)
        {
			InitializeDefaults();
		}

		/// <summary>
		/// Dependency property constructor.
		/// </summary>
		internal AxisTitle3D(IChartNode owner, FontUsage defaults)
			: base(owner, defaults)
        {
			InitializeDefaults();
		}
		private void InitializeDefaults()
		{
			// Dragging is turned off here, and AllowDragging below has only a getter, so it stays
			// false for this title.
			m_bAllowDragging = false;

			// amypp fills both m_colorUI and amvlw; the property is then pushed from m_colorUI, so
			// that field must be ready first.
			ChartTools.SetColorAndUpdateColorRD(ref m_colorUI, DefaultColors.AxisTitle, ref m_color);

			// SetCurrentValue changes the effective value without replacing a local value or
			// binding the user may set later.
			base.SetCurrentValue(TitleBase.ColorProperty, m_colorUI);
		}

		/// <summary>
		/// The font is disposed only on the disposing path, but both references are cleared on
		/// every path; the base is disposed last.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && m_fontRef != null)
			{
				m_fontRef.Dispose();
			}

			m_fontRef = null;
			m_font = null;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Title allow dragging. Always false.
		/// </summary>
		[Browsable(false)]
		public new bool AllowDragging
		{
			get
			{
				return m_bAllowDragging;
			}
		}

		/// <summary>
		/// Checks if screen location is over this kind of title.
		/// </summary>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			// With user interaction off, no position ever counts as over the title.
			if (!m_bUserInteraction)
			{
				return false;
			}

			// amzci rewrites x and y in place before the rotation and bounds steps, so both of
			// those see the converted values.
			if (useDIP)
			{
				UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);
			}

			// When anbyg is nonzero, the point is rotated by anbyg degrees about the centre of
			// anbzg. The test can then run against the unrotated rectangle. A point 10 units from
			// the centre stays 10 units from it.
			if (anbyg != 0)
			{
				float fX_Middle = (m_rectDraw.Left + m_rectDraw.Right) / 2.0F;
				float fY_Middle = (m_rectDraw.Top + m_rectDraw.Bottom) / 2.0F;
				PointFloat point = MathRoutines.Rotate(new PointFloat(x - fX_Middle, y - fY_Middle), MathRoutines.DegreesAsRadians(anbyg));

				// The casts truncate toward zero, so a rotated coordinate of 12.9 becomes 12.
				x = (int)(point.X + fX_Middle);
				y = (int)(point.Y + fY_Middle);
			}

			// An empty rectangle is never a hit. All four edges are inclusive, so a point on the
			// border counts as over.
			if (m_rectDraw != RectangleRD.Empty
			&&  m_rectDraw.Left <= x && x <= m_rectDraw.Right
			&&  m_rectDraw.Top <= y && y <= m_rectDraw.Bottom)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Inherited from base class.
		/// </summary>
		public override string ToString()
		{
			return "";
		}

		internal static void OnAlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisTitle3D it = (AxisTitle3D)d;
			var newValue = (AxisTitleAlignment3D)e.NewValue;
			// When the value is unchanged, the method returns before setting amzbs or calling
			// amxoy.
			if (it.m_alignment == newValue)
			{
				return;
			}

			it.m_alignment = newValue;

			// amzbs is set before amxoy runs; keep this order in all three callbacks.
			it.m_bRefreshDraw = true;

			it.InvalidateChart();
		}
		internal static void OnDistanceToAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisTitle3D it = (AxisTitle3D)d;
			var newValue = (double)e.NewValue;
			if (it.m_dDistanceToAxis == newValue)
			{
				return;
			}

			it.m_dDistanceToAxis = newValue;

			it.m_bRefreshDraw = true;

			it.InvalidateChart();
		}
		internal static void OnAllowUpsideDownChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AxisTitle3D it = (AxisTitle3D)d;
			var newValue = (bool)e.NewValue;
			if (it.m_bAllowUpsideDown == newValue)
			{
				return;
			}

			it.m_bAllowUpsideDown = newValue;

			it.m_bRefreshDraw = true;

			it.InvalidateChart();
		}

		/// <summary>
		/// Gets or sets vertical alignment. This is a dependency property.
		/// </summary>
		[Description("Gets or sets vertical alignment. This is a dependency property."), DefaultValue(AxisTitleAlignment3D.OutsideCenter)]
		public new AxisTitleAlignment3D Alignment
		{
			get
			{
				return (AxisTitleAlignment3D)GetValue(AlignmentProperty);
			}
			set
			{
				SetValue(AlignmentProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets title distance from axis line, in 3D world space. This is a dependency property.
		/// </summary>
		[Description("Gets or sets title distance from axis line, in 3D world space. This is a dependency property."), DefaultValue(typeof(double), "8")]
		public double DistanceToAxis
		{
			get
			{
				return (double)GetValue(DistanceToAxisProperty);
			}
			set
			{
				SetValue(DistanceToAxisProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets if allow title to be upside down. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if allow title to be upside down. This is a dependency property."), DefaultValue(false)]
		public bool AllowUpsideDown
		{
			get
			{
				return (bool)GetValue(AllowUpsideDownProperty);
			}
			set
			{
				SetValue(AllowUpsideDownProperty, value);
			}
		}

		#region Dependency properties

		/// <summary>
		/// Each default here must match its field initialiser and its DefaultValue attribute.
		/// </summary>
		public static readonly DependencyProperty AlignmentProperty = DependencyProperty.Register(tastd.anfys(57387), typeof(AxisTitleAlignment3D), typeof(AxisTitle3D), new PropertyMetadata(AxisTitleAlignment3D.OutsideCenter, OnAlignmentChanged));
		public static readonly DependencyProperty DistanceToAxisProperty = DependencyProperty.Register(tastd.anfys(57437), typeof(double), typeof(AxisTitle3D), new PropertyMetadata((double)8, OnDistanceToAxisChanged));
		public static readonly DependencyProperty AllowUpsideDownProperty = DependencyProperty.Register(tastd.anfys(57420), typeof(bool), typeof(AxisTitle3D), new PropertyMetadata(false, OnAllowUpsideDownChanged));

		#endregion

		/// <summary>
		/// Freezable clones are created through the parameterless constructor, which runs
		/// InitializeDefaults again.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new AxisTitle3D();
		}
	}
}
