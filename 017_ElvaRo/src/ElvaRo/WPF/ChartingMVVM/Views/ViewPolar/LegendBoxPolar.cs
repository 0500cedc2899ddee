/*
 * Extends a round legend box with four polar-specific dependency properties: categorization,
 * category font, category color and scale. Each property's static change callback compares the new
 * value with a backing field, brings that field in step, and then calls mtvhe. Both constructors
 * install a default category font and a default LegendBoxSurfaces scale. The legend owns these and
 * disposes them when they are replaced or when the legend itself is disposed. After formatter
 * deserialization, the working font and the name strings are rebuilt from the serialized state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using S = System.Drawing;
using System.Windows.Media;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY.Painting;
using ElvaRo.WPF.ChartingMVVM.Containers;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Windows.Media.Animation;
using ElvaRo.WPF.ChartingMVVM.Canvases;
using System.Windows.Threading;
using System.Drawing.Imaging;
using Microsoft.Win32;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using uint32 = System.UInt32;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPolar
{
	/// <summary>
	///	LegendBox shows the series names and line/point styles in a box.
	/// </summary>
	[Serializable]
	[Description("LegendBox shows the series names and line/point styles in a box.")]
	public class LegendBoxPolar : LegendBoxRound
	{
        /// <summary>
        /// The legend's scale object. It is disposed when replaced or when the legend is disposed.
        /// It is recreated when set to null, so it stays non-null after construction.
        /// </summary>
        internal LegendBoxSurfaces m_scale;
        /// <summary>
        /// Working font, excluded from serialization. ChartTools.mttmd rebuilds it from
        /// m_fontCategoryRef after deserialization and on every CategoryFont change.
        /// </summary>
        [NonSerialized]
        internal jjkol _fontCategory;
        internal WpfFont m_fontCategoryRef;
        /// <summary>
        /// These name strings are excluded from serialization, and formatter deserialization runs
        /// no field initializers, so _onDeserialized assigns them again.
        /// </summary>
        [NonSerialized]
        internal string m_categorizationName = "Categorization";
        [NonSerialized]
        internal string m_categoryFontName = "CategoryFont";
        [NonSerialized]
        internal string m_categoryColorName = "CategoryColor";
        [NonSerialized]
        internal string m_scaleName = "Scale";
        
		#region Constructors
        public LegendBoxPolar(IChartNode owner)
            : base(owner)
        {
            _initialize();
        }

        /// <summary>
        /// Runs after formatter deserialization. It rebuilds the non-serialized font from the
        /// serialized font reference and restores the name fields.
        /// </summary>
        [OnDeserialized]
        void _onDeserialized(StreamingContext xhamp)
        {
            _fontCategory = ChartTools.mttmd(m_fontCategoryRef);
            m_categorizationName = "Categorization";
            m_categoryFontName = "CategoryFont";
            m_categoryColorName = "CategoryColor";
            m_scaleName = "Scale";
        }

        public LegendBoxPolar()
		{
            _initialize();
		}
        /// <summary>
        /// Each helper sets its backing field before calling SetCurrentValue, so the change
        /// callback that follows finds the field already equal and returns early.
        /// </summary>
        void _initialize()
        {
            _setDefaultFontCategory();
            _setDefaultScale();
        }
        void _setDefaultScale()
        {
            m_scale = new LegendBoxSurfaces(this);
            SetCurrentValue( ScaleProperty, m_scale);
        }

        void _setDefaultFontCategory()
        {
            _fontCategory = jjktk.mttta(jjktj.mtunj);
            m_fontCategoryRef = ChartTools.mtqrg(_fontCategory, this);
            // m_fontCategoryRef already holds this non-null font, so the callback returns before
            // its dispose step and the new font survives.
            SetCurrentValue( CategoryFontProperty, m_fontCategoryRef);
        }

        /// <summary>
        /// True for any categorization other than None.
        /// </summary>
        internal override bool muegx()
        {
            return m_enumCategorization != PolarLegendBoxCategorization.None;
        }

		/// <summary>
		/// The owned font and scale are disposed only on an explicit Dispose. Their references are
		/// cleared in both paths before the base runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(m_fontCategoryRef != null)
					m_fontCategoryRef.Dispose();
				if(m_scale != null)
					m_scale.Dispose();
			}
			m_fontCategoryRef = null;
			_fontCategory = null;
			m_scale = null;
			base.Dispose (disposing);
		}
		#endregion

		/// <summary>
		/// Replacing the scale disposes the previous one unless it is the same instance. A null
		/// value is replaced by a new default scale, which re-enters the Scale callback through
		/// SetCurrentValue and stops there because m_scale already matches.
		/// </summary>
		void _attachScale(LegendBoxSurfaces xhamp)
		{
			if(m_scale != xhamp
                && m_scale != null)
				m_scale.Dispose();
			m_scale = xhamp;

			if(m_scale != null)
				m_scale.muegn ( this);		// Our own long live/die management
            else // if we happen to attempt to set m_scale to null        
                _setDefaultScale();
		}

		public override string ToString()
		{
			// Returns an empty string regardless of state.
			return "";
		}

		#region Public properties
		#region Categorization
		/// <summary>Gets or sets categorization. This is a dependency property.</summary>
		[Description("Gets or sets categorization. This is a dependency property.")]
		public PolarLegendBoxCategorization Categorization
		{
			get {return (PolarLegendBoxCategorization)this.GetValue(CategorizationProperty); }
			set {this.SetValue(CategorizationProperty, value);}
		}
		/// <summary>Dependency property Categorization getter.</summary>
		public static readonly DependencyProperty CategorizationProperty = DependencyProperty.Register(
			"Categorization",
			typeof(PolarLegendBoxCategorization),
			typeof(LegendBoxPolar),
			new System.Windows.PropertyMetadata(
			PolarLegendBoxCategorization.None,
			new PropertyChangedCallback( s_DependencyProperty_CategorizationChanged)));
		/// <summary>
		/// Does nothing when m_enumCategorization already holds the new value. Otherwise it stores
		/// the value and calls mtvhe with 16, where the color and scale callbacks pass 0.
		/// </summary>
		static void s_DependencyProperty_CategorizationChanged(DependencyObject xhamp, DependencyPropertyChangedEventArgs xhamq)
		{
			LegendBoxPolar p_Owner = (LegendBoxPolar)xhamp;
			PolarLegendBoxCategorization newValue = (PolarLegendBoxCategorization)xhamq.NewValue;
			if(p_Owner.m_enumCategorization == newValue)
				return;
			p_Owner.m_enumCategorization = newValue;
			p_Owner.mtvhe ( 16, null);
		}
		#endregion Categorization
		#region CategoryFont
		/// <summary>Gets or sets category font. This is a dependency property.</summary>
		[Description("Gets or sets category font. This is a dependency property.")]
		public WpfFont CategoryFont
		{
			get {return (WpfFont)this.GetValue(CategoryFontProperty); }
			set {this.SetValue(CategoryFontProperty, value);}
		}
		/// <summary>Dependency property CategoryFont getter.</summary>
		public static readonly DependencyProperty CategoryFontProperty = DependencyProperty.Register(
			"CategoryFont",
			typeof(WpfFont),
			typeof(LegendBoxPolar),
			new System.Windows.PropertyMetadata(
			(WpfFont)null,
			new PropertyChangedCallback( s_DependencyProperty_CategoryFontChanged)));
		static void s_DependencyProperty_CategoryFontChanged(DependencyObject xhamp, DependencyPropertyChangedEventArgs xhamq)
		{
			LegendBoxPolar p_Owner = (LegendBoxPolar)xhamp;
			WpfFont p_ValueNew = (WpfFont)xhamq.NewValue;
			// Re-assigning the same non-null font is ignored, so the font in use is not disposed.
			// Any other value, null included, disposes the old font, takes the new one and
			// rebuilds _fontCategory.
			if(p_Owner.m_fontCategoryRef == p_ValueNew
				&& p_ValueNew != null)
				return;
			if(p_Owner.m_fontCategoryRef != null)
				p_Owner.m_fontCategoryRef.Dispose();
			p_Owner.m_fontCategoryRef = p_ValueNew;

            p_Owner._fontCategory = ChartTools.mttmd(p_Owner.m_fontCategoryRef);
			p_Owner.mtvhe ( 16, null);
		}
		#endregion CategoryFont
		#region CategoryColor
		/// <summary>Gets or sets category title color. This is a dependency property.</summary>
		[Description("Gets or sets category title color. This is a dependency property.")]
		public System.Windows.Media.Color CategoryColor
		{
			get {return (System.Windows.Media.Color)this.GetValue(CategoryColorProperty); }
			set {this.SetValue(CategoryColorProperty, value);}
		}
		/// <summary>Dependency property CategoryColor getter.</summary>
		public static readonly DependencyProperty CategoryColorProperty = DependencyProperty.Register(
			"CategoryColor",
			typeof(System.Windows.Media.Color),
			typeof(LegendBoxPolar),
			new System.Windows.PropertyMetadata(
			System.Windows.Media.Colors.White,
			new PropertyChangedCallback( s_DependencyProperty_CategoryColorChanged)));
		static void s_DependencyProperty_CategoryColorChanged(DependencyObject xhamp, DependencyPropertyChangedEventArgs xhamq)
		{
			LegendBoxPolar p_Owner = (LegendBoxPolar)xhamp;
			System.Windows.Media.Color newValue = (System.Windows.Media.Color)xhamq.NewValue;
			// Equal colors return early. Otherwise ChartTools.mtufp receives m_colorCategoryUI and
			// mtxtd by reference along with the new color.
			if(p_Owner.m_colorCategoryUI == newValue)
				return;
			ChartTools.mtufp(ref p_Owner.m_colorCategoryUI, newValue, ref p_Owner.mtxtd);
			p_Owner.mtvhe ( 0, null);
		}
		#endregion CategoryColor

		#region Scale
		/// <summary>Gets or sets scale. This is a dependency property.</summary>
		[Description("Gets or sets scale. This is a dependency property.")]
		public LegendBoxSurfaces Scale
		{
			get {return (LegendBoxSurfaces)this.GetValue(ScaleProperty); }
			set {this.SetValue(ScaleProperty, value);}
		}
		/// <summary>Dependency property Scale getter.</summary>
		public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register(
            "Scale",
			typeof(LegendBoxSurfaces),
			typeof(LegendBoxPolar),
			new System.Windows.PropertyMetadata(
			(LegendBoxSurfaces)null,
			new PropertyChangedCallback( s_DependencyProperty_ScaleChanged)));
		static void s_DependencyProperty_ScaleChanged(DependencyObject xhamp, DependencyPropertyChangedEventArgs xhamq)
		{
			LegendBoxPolar p_Owner = (LegendBoxPolar)xhamp;
			LegendBoxSurfaces p_ValueNew = (LegendBoxSurfaces)xhamq.NewValue;
			// Reference comparison, so assigning the current scale again neither disposes nor
			// reattaches it.
			if(p_Owner.m_scale == p_ValueNew)
				return;
            p_Owner._attachScale(p_ValueNew);
			p_Owner.mtvhe ( 0, null);
		}
		#endregion
		#endregion
		#region None dependency overrides

        /// <summary>
        /// Freezable cloning starts from this instance, which comes from the parameterless
        /// constructor and so already owns a default font and scale before property values are
        /// copied onto it.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new LegendBoxPolar();
        }
		#endregion None dependency overrides

	}
}
