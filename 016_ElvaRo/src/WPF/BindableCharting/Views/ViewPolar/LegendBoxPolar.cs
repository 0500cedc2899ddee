/*
 * Holds the polar chart's legend-box settings as WPF dependency properties and mirrors each change
 * into internal fields, then calls InvalidateChart. Construction first builds a default category
 * font and then a LegendBoxSurfaces scale, and writes each back with SetCurrentValue. The change
 * callbacks return early when the incoming value already equals the field, which keeps those
 * write-backs from recursing or invalidating. The category font is held twice, as a WpfFont and as
 * a SharedFont built from it. The WpfFont and the scale are disposed when replaced or when the
 * object is disposed. Serialization keeps only the WpfFont, so deserialization rebuilds the
 * SharedFont and the category titles.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;

using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.BindableCharting.Views.ViewPolar
{
    /// <summary>
    /// LegendBox shows the series names and line/point styles in a box.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
    [Description("LegendBox shows the series names and line/point styles in a box.")]
    public class LegendBoxPolar : ViewRound.LegendBoxRound
    {
        #region Dependency properties

        /// <summary>
        /// Categorization.
        /// </summary>
        public static readonly DependencyProperty CategorizationProperty =
            DependencyProperty.Register("Categorization",
            typeof(PolarLegendBoxCategorization), typeof(LegendBoxPolar),
            new PropertyMetadata(PolarLegendBoxCategorization.None, new PropertyChangedCallback(CategorizationChanged)));

        /// <summary>
        /// Category font.
        /// </summary>
        public static readonly DependencyProperty CategoryFontProperty =
            DependencyProperty.Register("CategoryFont", typeof(WpfFont), typeof(LegendBoxPolar),
            new PropertyMetadata(null, new PropertyChangedCallback(CategoryFontChanged)));

        /// <summary>
        /// Category color.
        /// </summary>
        public static readonly DependencyProperty CategoryColorProperty =
          DependencyProperty.Register("CategoryColor", typeof(System.Windows.Media.Color), typeof(LegendBoxPolar),
          new PropertyMetadata(System.Windows.Media.Colors.White, new PropertyChangedCallback(CategoryColorChanged)));

        /// <summary>
        /// Scales.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty =
            DependencyProperty.Register("Scales", typeof(LegendBoxSurfaces), typeof(LegendBoxPolar),
            new PropertyMetadata(null, new PropertyChangedCallback(ScaleChanged)));
        #endregion

        #region Fields

        /// <summary>
        /// Current scale object. ScaleChanged compares against this field rather than the property,
        /// so it must be assigned before the property is set, as CreateScale does.
        /// </summary>
        internal LegendBoxSurfaces m_scale;

        /// <summary>
        /// SharedFont form of the category font, derived from m_fontCategoryRef. It is not
        /// serialized, so OnDeserialized rebuilds it.
        /// </summary>
        [NonSerialized]
        internal SharedFont m_fontCategory;
        /// <summary>
        /// WpfFont form of the category font. It is disposed when another font replaces it and in
        /// Dispose.
        /// </summary>
        internal WpfFont m_fontCategoryRef;

        /// <summary>
        /// The category titles are not serialized and field initializers do not run on
        /// deserialization, so OnDeserialized assigns the same texts again.
        /// </summary>
        [NonSerialized]
        internal string m_strAreaSeriesCategoryTitle = "Area series";

        [NonSerialized]
        internal string m_strLineSeriesCategoryTitle = "Line lines";

        [NonSerialized]
        internal string m_strSectorsCategoryTitle = "Sectors";

        [NonSerialized]
        internal string m_strIntensitySeriesCategoryTitle = "Intensity series";

        #endregion                

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public LegendBoxPolar(IChartNode owner) :
            base(owner)
        {
            // Builds the default category font and scale, as the parameterless constructor does.
            this.Construct();
        }

        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            // Only the WpfFont survives serialization, so the SharedFont is regenerated from it
            // here.
            this.m_fontCategory = this.m_fontCategoryRef.ToSharedFont();
            this.m_strAreaSeriesCategoryTitle = "Area series";
            this.m_strLineSeriesCategoryTitle = "Line lines";
            this.m_strSectorsCategoryTitle = "Sectors";
            this.m_strIntensitySeriesCategoryTitle = "Intensity series";
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public LegendBoxPolar()
        {
            // CreateInstanceCore also goes through this constructor, so an instance made that way
            // starts with its own default font and scale.
            this.Construct();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        private void Construct()
        {
            // Each step writes its new object to its property. The matching callback returns early
            // because the field already holds that same object.
            this.CreateFontCategory();
            this.CreateScale();
        }
       
        /// <summary>
        /// Creates scale object.
        /// </summary>
        private void CreateScale()
        {
            // m_scale is set before SetCurrentValue so ScaleChanged finds it equal to the new
            // value and returns without calling SetScale or invalidating. SetCurrentValue changes
            // the effective value while leaving any existing binding in place.
            this.m_scale = new LegendBoxSurfaces(this);
            this.SetCurrentValue(LegendBoxPolar.ScaleProperty, m_scale);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets categorization.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets categorization. This is a dependency property.")]
        public PolarLegendBoxCategorization Categorization
        {
            get
            {
                return (PolarLegendBoxCategorization)GetValue(CategorizationProperty);
            }
            set
            {
                SetValue(CategorizationProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets category font.
        /// </summary>
        [Description("Gets or sets category font. This is a dependency property.")]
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

        /// <summary>
        /// Gets or sets category title color.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets category title color. This is a dependency property.")]
        public System.Windows.Media.Color CategoryColor
        {
            get
            {
                return (System.Windows.Media.Color)GetValue(CategoryColorProperty);
            }
            set
            {
                SetValue(CategoryColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets scale.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets scale. This is a dependency property.")]
        public LegendBoxSurfaces Scale
        {
            get
            {
                return (LegendBoxSurfaces)GetValue(ScaleProperty);
            }
            set
            {
                SetValue(ScaleProperty, value);
            }

        }

        #endregion

        #region Methods

        /// <summary>
        /// Always returns an empty string instead of the type name.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
        
        /// <summary>
        /// Returns if categorization is enabled.
        /// </summary>
        internal override bool IsCategorized()
        {
            // m_enumCategorization is a base-class field that CategorizationChanged keeps in step
            // with the Categorization property. Any value other than the enum's zero value counts
            // as categorized.
            return m_enumCategorization != 0;
        }

        #region Change callback functions

        /// <summary>
        /// Called when Categorization property value is changed.
        /// </summary>
        internal static void CategorizationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxPolar legendBoxPolar = (LegendBoxPolar)d;
            PolarLegendBoxCategorization newCategorization = (PolarLegendBoxCategorization)e.NewValue;

            // The check runs against the mirrored field, so setting the same value again does
            // nothing. Only a real change updates the field and invalidates with flag 16.
            if (legendBoxPolar.m_enumCategorization != newCategorization)
            {
                legendBoxPolar.m_enumCategorization = newCategorization;
                legendBoxPolar.InvalidateChart(16u, null);
            }
        }

        /// <summary>
        /// Called when the font property of category changes.
        /// </summary>
        internal static void CategoryFontChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxPolar legend = (LegendBoxPolar)d;
            WpfFont newValue = (WpfFont)e.NewValue;
            // Returning only when the same non-null font is set again means a null value still
            // falls through, so the old font is disposed and a default font replaces it.
            if (legend.m_fontCategoryRef == newValue && newValue != null)
            {
                return;
            }

            // The outgoing font is disposed before it is replaced, including when the new value is
            // null.
            if (legend.m_fontCategoryRef != null)
            {
                legend.m_fontCategoryRef.Dispose();
            }
            legend.m_fontCategoryRef = newValue;
            if (newValue == null)
            {
                // A null font is never kept: a fresh default one is created and written back to
                // the CategoryFont property, which re-enters CategoryFontChanged with the new object.
                legend.CreateFontCategory();
            }
            else
            {
                // A non-null font is kept as given, and its SharedFont form is rebuilt from it.
                legend.m_fontCategory = legend.m_fontCategoryRef.ToSharedFont();
            }
            // Reached once per real change: the nested call caused by CreateFontCategory stops at
            // the first check, because the field already holds the new default font.
            legend.InvalidateChart(16u, null);
        }

        /// <summary>
        /// Called when category color is changed.
        /// </summary>
        internal static void CategoryColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxPolar legendBoxPolar = (LegendBoxPolar)d;
            System.Windows.Media.Color newCategoryColor = (System.Windows.Media.Color)e.NewValue;
            // m_colorCategoryUI is a base-class field holding the last color applied here. An
            // equal color returns without invalidating.
            if (legendBoxPolar.m_colorCategoryUI == newCategoryColor)
            {
                return;
            }
            // SetColor receives m_colorCategoryUI and m_colorCategory by reference, letting it
            // write both fields in one call.
            ChartTools.SetColor(ref legendBoxPolar.m_colorCategoryUI, newCategoryColor, ref legendBoxPolar.m_colorCategory);
            // Color and scale changes pass flag 0 to InvalidateChart, while categorization and
            // font changes pass 16.
            legendBoxPolar.InvalidateChart(0u, null);
        }
        
        /// <summary>
        /// Called when scale is changed.
        /// </summary>
        internal static void ScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxPolar legendBoxPolar = (LegendBoxPolar)d;
            LegendBoxSurfaces newValue = (LegendBoxSurfaces)e.NewValue;
            // Comparing with m_scale stops the write-back from CreateScale here, because
            // CreateScale assigns m_scale first.
            if (legendBoxPolar.m_scale == newValue)
            {
                return;
            }
            // SetScale disposes the old scale, adopts the new one, or creates a default when the
            // new value is null.
            legendBoxPolar.SetScale(newValue);
            legendBoxPolar.InvalidateChart(0u, null);
        }

        #endregion

        #region Instance functions

        /// <summary>
        /// Creates the default legend box category font.
        /// </summary>
        private void CreateFontCategory()
        {
            // DefaultFonts supplies the default for this usage. ToPlatFont(this) then makes the
            // WpfFont form, so both fields describe the same font.
            this.m_fontCategory = DefaultFonts.Create(FontUsage.LegendBoxPolarCategory);
            this.m_fontCategoryRef = this.m_fontCategory.ToPlatFont(this);
            // The field is already set, so CategoryFontChanged sees an equal non-null value and
            // returns at once.
            this.SetCurrentValue(LegendBoxPolar.CategoryFontProperty, this.m_fontCategoryRef);
        }

        #endregion

        #endregion

        #region Methods override

        /// <summary>
        /// Freezable calls this to create the new instance when the object is cloned. It returns a
        /// fresh object through the parameterless constructor.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new LegendBoxPolar();
        }

        #endregion

        #region Lifetime support

        /// <summary>
        /// Frees resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Owned objects are disposed only when disposing is true, but the fields are cleared
            // in both cases before the base class runs.
            if (disposing)
            {
                if(this.m_fontCategoryRef != null)
                {
                    this.m_fontCategoryRef.Dispose();
                }
                if (this.m_scale != null)
                {
                    this.m_scale.Dispose();
                }
            }
            this.m_fontCategoryRef = null;
            this.m_fontCategory = null;
            this.m_scale = null;
            base.Dispose(disposing);            
        }

        private void SetScale(LegendBoxSurfaces value)
        {
            // The old scale is disposed only when a different object replaces it, so setting the
            // same instance again leaves the scale in use intact.
            if(this.m_scale != value && this.m_scale != null)
            {
                this.m_scale.Dispose();
            }
            this.m_scale = value;
            if(this.m_scale != null)
            {
                // The incoming scale takes this legend box as the owner of its sub-nodes.
                this.m_scale.SetSubNodeOwners(this);
            }
            else
            {
                // A null scale is never kept: CreateScale makes a default one and writes it to the
                // Scale property, and that nested ScaleChanged returns early because m_scale
                // already matches.
                this.CreateScale();
            }
        }

        #endregion      
    }
}
