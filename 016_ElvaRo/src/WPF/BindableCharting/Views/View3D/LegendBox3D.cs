/*
 * Defines the bindable settings of a 3D chart's legend box: categorization, category title font
 * and color, surface scales, and, through its base class, position. The change callbacks in
 * LegendBox3D return early on values equal to what is already stored; otherwise they update
 * internal fields and invalidate the chart. Construct creates a default category font and surface
 * scales and pushes them, along with the default category color, into the properties via
 * SetCurrentValue. OnDeserialized rebuilds the non-serialized fields.
 * RaiseSeriesTitleMouseMoveOverOnOff turns hover changes over a series title into On or Off
 * events.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Series3D;
using ElvaRo.WPF.BindableCharting.TypeConverters;

namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
	#region LegendBox3D
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Legend box shows the series names and draw styles in a box.")]
	public class LegendBox3D : LegendBox3DBase
	{
		internal LegendBox3DCategorization m_enumCategorization;
		/// <summary>
		/// m_colorCategory is the engine-side copy of m_colorCategoryUI. SetColorCategory and
		/// OnDeserialized keep the two in step, since only the UI color is serialized.
		/// </summary>
		[NonSerialized]
		internal ColorRD m_colorCategory = DefaultColors.LegendBoxCategory.ToColorRD();
		internal Color m_colorCategoryUI;
		internal LegendBoxSurfaces m_legendBoxSurfaceScale;
		/// <summary>
		/// m_fontCategoryRef is the bindable WPF font, and m_fontCategory is the shared font
		/// derived from it; each accepted change of the former recomputes the latter.
		/// </summary>
		internal WpfFont m_fontCategoryRef;
		internal SharedFont m_fontCategory;

		/// <summary>
		/// The category titles are not serialized and are reset to these same texts in
		/// OnDeserialized.
		/// </summary>
		[NonSerialized]
		internal string m_strWaterfallSeriesCategoryTitle = "Waterfall series";
		[NonSerialized]
		internal string m_strBarSeriesCategoryTitle = "Bar series";
		[NonSerialized]
		internal string m_strPointLineSeriesCategoryTitle = "Point line series";
		[NonSerialized]
		internal string m_strSurfaceGridSeriesCategoryTitle = "Surface grid series";
		[NonSerialized]
		internal string m_strSurfaceMeshSeriesCategoryTitle = "Surface mesh series";

		#region class construction and destruction

		public LegendBox3D()
			: this(null)
		{
		}

		public LegendBox3D(IChartNode owner)
			: base(owner)
		{
			Construct();
		}

		private void Construct()
		{
			// Each helper assigns its field before calling SetCurrentValue, so the change callback
			// finds the same object already stored and returns without invalidating.
			// SetCurrentValue also leaves any binding on the property in place.
			CreateFontCategory();
			CreateLegendBoxSurfaceScale();
            m_colorCategoryUI = m_colorCategory.ToPlatColor();
            // If this color equals the property's registered default, no change callback runs at
            // all; otherwise CategoryColorChanged finds it already stored and returns.
            this.SetCurrentValue(CategoryColorProperty, m_colorCategoryUI);
		}

		private void CreateFontCategory()
		{
			m_fontCategory = DefaultFonts.Create(FontUsage.LegendBox3DCategory);
			// A font left from an earlier call is disposed before the new one replaces it.
			if (m_fontCategoryRef != null)
				m_fontCategoryRef.Dispose();
			m_fontCategoryRef = m_fontCategory.ToPlatFont(this);
			this.SetCurrentValue(CategoryFontProperty, m_fontCategoryRef);
		}
		
		private void CreateLegendBoxSurfaceScale()
		{
			m_legendBoxSurfaceScale = new LegendBoxSurfaces(this);
            this.SetCurrentValue(SurfaceScalesProperty, m_legendBoxSurfaceScale);
		}

		internal override bool IsCategorized()
		{
			return m_enumCategorization != LegendBox3DCategorization.None;
		}

		protected override void Dispose(bool disposing)
		{
			// The owned font and surface scales are disposed only on explicit disposal; the
			// references are cleared in both cases.
			if (disposing)
			{
				if (m_fontCategoryRef != null)
					m_fontCategoryRef.Dispose();
				if (m_legendBoxSurfaceScale != null)
					m_legendBoxSurfaceScale.Dispose();
			}
			m_legendBoxSurfaceScale = null;
			m_fontCategoryRef = null;
			m_fontCategory = null;
			base.Dispose(disposing);
		}
		#endregion
		#region private methods

		private void SetSurfaceScales(LegendBoxSurfaces value)
		{
			this.m_legendBoxSurfaceScale = value;
			// A non-null value is adopted by making this legend box its sub-node owner. Null is
			// replaced by a fresh default, whose SetCurrentValue re-enters SurfaceScalesChanged
			// but stops at the equality check, because the field already holds it.
			if (this.m_legendBoxSurfaceScale != null)
				this.m_legendBoxSurfaceScale.SetSubNodeOwners(this);
			else
				CreateLegendBoxSurfaceScale();
		}
		
		private void SetColorCategory(Color color)
		{
			m_colorCategoryUI = color;
			m_colorCategory = m_colorCategoryUI.ToColorRD();
		}
		#endregion

		[Category("Chart"), Description("Occurs when the mouse pointer moves in over the series title.")]
		[field: NonSerialized]
		public event SeriesTitleMouseMoveOverOnEventHandler SeriesTitleMouseMoveOverOn;

		[Category("Chart"), Description("Occurs when the mouse pointer moves out over the series title.")]
		[field: NonSerialized]
		public event SeriesTitleMouseMoveOverOffEventHandler SeriesTitleMouseMoveOverOff;

		[Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.")]
		public delegate void SeriesTitleMouseMoveOverOnEventHandler(object sender, SeriesTitleUserInteractiveDeviceMovedEventArgs e);

		[Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.")]
		public delegate void SeriesTitleMouseMoveOverOffEventHandler(object sender, SeriesTitleUserInteractiveDeviceMovedEventArgs e);

		/// <summary>
		/// True raises SeriesTitleMouseMoveOverOn and false raises SeriesTitleMouseMoveOverOff,
		/// each with new event args carrying the series. Nothing is created when the matching event
		/// has no handlers.
		/// </summary>
		internal void RaiseSeriesTitleMouseMoveOverOnOff(bool currentMoveOverTitle, SeriesBase3D series)
		{
			if (currentMoveOverTitle)
			{
				if (this.SeriesTitleMouseMoveOverOn != null)
				{
					SeriesTitleUserInteractiveDeviceMovedEventArgs e = new SeriesTitleUserInteractiveDeviceMovedEventArgs();
					e.Series = series;
					this.SeriesTitleMouseMoveOverOn(this, e);
				}
			}
			else
				if (this.SeriesTitleMouseMoveOverOff != null)
				{
					SeriesTitleUserInteractiveDeviceMovedEventArgs e = new SeriesTitleUserInteractiveDeviceMovedEventArgs();
					e.Series = series;
					this.SeriesTitleMouseMoveOverOff(this, e);
				}
		}

		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// Rebuilds what serialization skipped: the engine color from the serialized UI color,
			// the fixed category titles, and the shared font from the WPF font.
			this.m_colorCategory = m_colorCategoryUI.ToColorRD();
			this.m_strWaterfallSeriesCategoryTitle = "Waterfall series";
			this.m_strBarSeriesCategoryTitle = "Bar series";
			this.m_strPointLineSeriesCategoryTitle = "Point line series";
			this.m_strSurfaceGridSeriesCategoryTitle = "Surface grid series";
			this.m_strSurfaceMeshSeriesCategoryTitle = "Surface mesh series";
			this.m_fontCategory = m_fontCategoryRef.ToSharedFont();
		}

        public override string ToString()
        {
            return "";
        }

		protected override Freezable CreateInstanceCore()
		{
			// Freezable cloning starts from a plain new instance, which runs Construct and so gets
			// its own default font and surface scales.
			return new LegendBox3D();
		}


        #region dependency property callbacks

        internal static void CategorizationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LegendBox3D t = (LegendBox3D)d;
			LegendBox3DCategorization eNew = (LegendBox3DCategorization)e.NewValue;
			// An unchanged value returns without invalidating the chart.
			if (t.m_enumCategorization == eNew)
				return;
			t.m_enumCategorization = eNew;
			t.InvalidateChart(16);
		}

		internal static void CategoryFontChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LegendBox3D t = (LegendBox3D)d;
			WpfFont font = (WpfFont)e.NewValue;
			if (font != null)
			{
				// Setting the same font object again is ignored; a new one is taken over as a
				// sub-node of this legend box.
				if (t.m_fontCategoryRef == font)
					return;
				t.m_fontCategoryRef = font;
				font.SetSubNodeOwners(t);
			}
			else
				t.m_fontCategoryRef = font;

            // The shared font is recomputed from the WPF font on every change that is not ignored
            // above.
            t.m_fontCategory = t.m_fontCategoryRef.ToSharedFont();
            t.InvalidateChart(16);
		}

		internal static void CategoryColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LegendBox3D t = (LegendBox3D)d;
			Color color = (Color)e.NewValue;
			// The same color is ignored; otherwise the UI and engine color fields are updated
			// together before the redraw.
			if (t.m_colorCategoryUI == color)
				return;
			t.SetColorCategory(color);
			t.InvalidateChart(0);
		}

		internal static void SurfaceScalesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			LegendBox3D t = (LegendBox3D)d;
			LegendBoxSurfaces surfaceScales = (LegendBoxSurfaces)e.NewValue;
			if (t.m_legendBoxSurfaceScale == surfaceScales)
				return;
			t.SetSurfaceScales(surfaceScales);
			t.InvalidateChart(0);
		}
		#endregion
		#region Categorization
		public static readonly DependencyProperty CategorizationProperty = DependencyProperty.Register("Categorization",
		   typeof(LegendBox3DCategorization), typeof(LegendBox3D),
		   new PropertyMetadata(LegendBox3DCategorization.None, CategorizationChanged));

		[Description("Gets or sets categorization. This is a dependency property.")]
		public LegendBox3DCategorization Categorization
		{
			// Unlike FrameBox, these getters read the dependency property store, so they return
			// the bound or set value.
			get { return (LegendBox3DCategorization)GetValue(CategorizationProperty); }
			set { SetValue(CategorizationProperty, value); }
		}
		#endregion

		#region CategoryFont
		/// <summary>
		/// The registered default is null; Construct replaces it with the default category font via
		/// SetCurrentValue.
		/// </summary>
		public static readonly DependencyProperty CategoryFontProperty = DependencyProperty.Register("CategoryFont",
		   typeof(WpfFont), typeof(LegendBox3D),
		   new PropertyMetadata(null, CategoryFontChanged));

		[Description("Gets or sets category font. This is a dependency property.")]
		public WpfFont CategoryFont
		{
			get { return (WpfFont)GetValue(CategoryFontProperty); }
			set { SetValue(CategoryFontProperty, value); }
		}
		#endregion
		#region CategoryColor
		public static readonly DependencyProperty CategoryColorProperty = DependencyProperty.Register("CategoryColor",
		   typeof(Color), typeof(LegendBox3D),
		   new PropertyMetadata(DefaultColors.LegendBoxCategory, CategoryColorChanged));

		[Description("Gets or sets category title color. This is a dependency property.")]
		public Color CategoryColor
		{
			get { return (Color)GetValue(CategoryColorProperty); }
			set { SetValue(CategoryColorProperty, value); }
		}
		#endregion
		#region SurfaceScales

		/// <summary>
		/// The registered default is null; Construct replaces it with a LegendBoxSurfaces owned by
		/// this legend box.
		/// </summary>
		public static readonly DependencyProperty SurfaceScalesProperty = DependencyProperty.Register("SurfaceScales",
		   typeof(LegendBoxSurfaces), typeof(LegendBox3D),
		   new PropertyMetadata(null, SurfaceScalesChanged));

		[Description("Gets or sets surface scales. This is a dependency property.")]
		public LegendBoxSurfaces SurfaceScales
		{
			get
			{
				return (LegendBoxSurfaces)GetValue(SurfaceScalesProperty);
			}
			set
			{
				SetValue(SurfaceScalesProperty, value);
			}
		}
		#endregion
	}
	#endregion
	
	#region LegendBox3DBase
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("LegendBox shows the series names and draw styles in a box.")]
	public class LegendBox3DBase : LegendBoxBase
	{
		#region class construction and destruction
		public LegendBox3DBase()
		{
			Construct();
		}
		public LegendBox3DBase(IChartNode owner) : base(owner)
		{
			Construct();
		}
		private void Construct()
		{
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		#endregion

		#region internal methods
		internal override void SetPosition(LegendBoxPosition legendBoxPosition)
		{
			base.SetPosition(legendBoxPosition);
			// The base class applies the position first, then it is mirrored into
			// PositionProperty. m_bSkipDependencyPropertyChangedCallback is true only around that
			// one call, so PositionChanged runs with the flag raised.
			m_bSkipDependencyPropertyChangedCallback = true;
			this.SetCurrentValue(PositionProperty, legendBoxPosition);
			m_bSkipDependencyPropertyChangedCallback = false;
		}
		#endregion

		#region Position
		public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position", 
		   typeof(LegendBoxPosition), typeof(LegendBox3DBase),
		   new PropertyMetadata(LegendBoxPosition.BottomRight, PositionChanged));

		[Description("Gets or sets position. This is a dependency property.")]
		public LegendBoxPosition Position
		{
			get { return (LegendBoxPosition)GetValue(PositionProperty); }
			set { SetValue(PositionProperty, value); }
		}
		#endregion
	}
	#endregion
}
