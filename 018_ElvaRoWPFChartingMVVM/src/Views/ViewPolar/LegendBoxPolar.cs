/*
 * Implements the legend box for polar charts on top of the round-chart legend box, adding a
 * categorization mode, a category font and color, and a scale object. Each public setting is a
 * dependency property whose change callback copies the new value into a backing field and then
 * calls InvalidateChart. Both constructors run Construct, which creates a default category font
 * and scale, stores them in their fields, and then pushes them into the properties with
 * SetCurrentValue. The callbacks then find the field already equal and return early. After
 * deserialization, the shared font is rebuilt from the serialized platform font.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewPolar
{
    [Serializable]
    [TypeConverter(typeof(ElvaRo.WPF.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
    [DescriptionAttribute("LegendBox shows the series names and line/point styles in a box.")]
    public class LegendBoxPolar : ElvaRo.WPF.ChartingMVVM.Views.ViewRound.LegendBoxRound
    {
        #region Internal implementation
        /// <summary>
        /// Backing copy of the Scale property. It is disposed when another scale replaces it and
        /// when the box is disposed.
        /// </summary>
        internal LegendBoxSurfaces m_scale;
        /// <summary>
        /// Not serialized. OnDeserialized rebuilds it from m_fontCategoryRef.
        /// </summary>
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.SharedFont m_fontFamilyCategoryRef;
        /// <summary>
        /// Serialized platform font and backing copy of CategoryFont. It is disposed when replaced
        /// or when the box is disposed.
        /// </summary>
        internal WpfFont m_fontCategoryRef;
        /// <summary>
        /// These strings are not serialized, and a formatter that rebuilds the object skips field
        /// initializers, so OnDeserialized and the parameterless constructor assign them again.
        /// </summary>
        [NonSerialized]
        internal string s_namespaceName = "LightningChart.UI.WPF.ChartingMVVM.Views.ViewRect"; 
        [NonSerialized]
        internal string s_className = "LegendBoxPolar";
        [NonSerialized]
        internal string s_dllName = "LightningChart.WPF.ChartingMVVM.dll";
        /// <summary>
        /// Category captions the chart's polar legend pass reads (LightningChart.PolarRendering): empty, as the 3D legend box keeps
        /// its category texts (LegendBox3D m_categoryText1..5).
        /// </summary>
        internal string AreaSeriesHeader = "", LineSeriesHeader = "", SectorsHeader = "", IntensitySeriesHeader = "";

        #endregion
        

        #region Construction

        /// <summary>
        /// Hands the owner to the base constructor before creating the default font and scale.
        /// </summary>
        public LegendBoxPolar(IChartNode owner)
            : base(owner)
        {
            Construct();

        }

        /// <summary>
        /// Runs after a formatter has restored the serialized fields, so m_fontCategoryRef is
        /// available here to recreate the non-serialized shared font.
        /// </summary>
        [OnDeserialized()]
        protected void OnDeserialized(StreamingContext context)
        {
            m_fontFamilyCategoryRef = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(m_fontCategoryRef);
            s_namespaceName = "LightningChart.UI.WPF.ChartingMVVM.Views.ViewRect";
            s_className = "LegendBoxPolar";
            s_dllName = "LightningChart.WPF.ChartingMVVM.dll";
        }

        /// <summary>
        /// Used by CreateInstanceCore when WPF needs a fresh instance of this Freezable.
        /// </summary>
        public LegendBoxPolar()
        {            
            s_namespaceName = "LightningChart.UI.WPF.ChartingMVVM.Views.ViewRect";
            s_className = "LegendBoxPolar";
            s_dllName = "LightningChart.WPF.ChartingMVVM.dll";
            Construct();
        }

        private void Construct()
        {
            InitializeFontCategory();
            InitScale();
        }

        private void InitializeFontCategory()
        {
            m_fontFamilyCategoryRef = DefaultFonts.Create(FontUsage.LegendBoxPolarCategory);
            m_fontCategoryRef = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_fontFamilyCategoryRef, this);
            // SetCurrentValue keeps the property's existing value source, so a binding or style is
            // not displaced. The callback sees the field already equal and returns.
            this.SetCurrentValue(LegendBoxPolar.CategoryFontProperty, m_fontCategoryRef);
        }

        private void InitScale()
        {
            m_scale = new LegendBoxSurfaces(this);
            this.SetCurrentValue(LegendBoxPolar.ScaleProperty, m_scale);
        }

        /// <summary>
        /// True for every categorization except None.
        /// </summary>
        internal override bool muegx()
        {
            return ElvaRo.WPF.ChartingMVVM.PolarLegendBoxCategorization.None != m_enumCategorization;
        }
        #endregion
        #region IDisposable

        /// <summary>
        /// Owned font and scale are disposed only on an explicit dispose. The fields are cleared in
        /// both cases before the base class runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {

                if (m_fontCategoryRef != null)
                {
                    m_fontCategoryRef.Dispose();
                }
                if (this.m_scale != null)
                {
                    this.m_scale.Dispose();
                }
            }

            this.m_fontCategoryRef = null;
            this.m_fontFamilyCategoryRef = null;
            this.m_scale = null;

            base.Dispose(disposing);
        }

        #endregion
        #region
        /// <summary>
        /// Disposes the old scale only when a different object arrives, then makes this box the
        /// owner of the new one. A null value is never kept: InitScale creates a fresh scale, and
        /// its SetCurrentValue re-enters OnScaleChanged, which returns because m_scale already
        /// matches.
        /// </summary>
        private void UpdateScaleCore(LegendBoxSurfaces scale)
        {
            if (m_scale != scale)
            {
                if (this.m_scale != null)
                {
                    m_scale.Dispose();
                }
            }
            
            this.m_scale = scale;
            if (m_scale != null)
            {
                this.m_scale.SetSubNodeOwners(this);
            }
            else
            {

                this.InitScale();
            }
        }
        /// <summary>
        /// Returns an empty string rather than the type name.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
        #endregion
        #region Category
        [System.ComponentModel.DescriptionAttribute("Gets or sets categorization. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(ElvaRo.WPF.ChartingMVVM.PolarLegendBoxCategorization.None)]
        public ElvaRo.WPF.ChartingMVVM.PolarLegendBoxCategorization Categorization
        {
            get { return (PolarLegendBoxCategorization)GetValue(CategorizationProperty); }
            set { SetValue(CategorizationProperty, value); }
        }

        /// <summary>
        /// The default None means muegx reports no categorization until a value is set.
        /// </summary>
        public static readonly DependencyProperty CategorizationProperty = DependencyProperty.Register(StringTable.Get(61300), typeof(ElvaRo.WPF.ChartingMVVM.PolarLegendBoxCategorization),
            typeof(ElvaRo.WPF.ChartingMVVM.Views.ViewPolar.LegendBoxPolar), new PropertyMetadata(ElvaRo.WPF.ChartingMVVM.PolarLegendBoxCategorization.None, OnCategorizationChanged));

        /// <summary>
        /// Ignores values equal to the cached field. Real changes pass 16u to InvalidateChart, as
        /// font changes do; color and scale changes pass 0u.
        /// </summary>
        internal static void OnCategorizationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxPolar legendBoxCore = (LegendBoxPolar)d;
            ElvaRo.WPF.ChartingMVVM.PolarLegendBoxCategorization value = (ElvaRo.WPF.ChartingMVVM.PolarLegendBoxCategorization)e.NewValue;
            if (legendBoxCore.m_enumCategorization == value) return;

            legendBoxCore.m_enumCategorization = value;
            legendBoxCore.InvalidateChart(16u, null);
        }

        [System.ComponentModel.DescriptionAttribute("Gets or sets category font. This is a dependency property.")]
        public WpfFont CategoryFont
        {
            get { return ((WpfFont)GetValue(CategoryFontProperty)); }
            set { SetValue(CategoryFontProperty, value); }
        }

        public static readonly DependencyProperty CategoryFontProperty = DependencyProperty.Register(StringTable.Get(61307), typeof(WpfFont),
            typeof(LegendBoxPolar), new PropertyMetadata(null, OnCategoryFontChanged));

        internal static void OnCategoryFontChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxPolar legendBoxCore = (LegendBoxPolar)d;
            WpfFont value = (WpfFont)e.NewValue;

            // Setting the same non-null font is a no-op. A null value still falls through, so the
            // old font is disposed and a default font replaces it.
            if (legendBoxCore.m_fontCategoryRef == value && value != null)
                return;

            // The previous font is disposed even if a caller supplied it, so a font object should
            // not be shared with another owner.
            if (legendBoxCore.m_fontCategoryRef != null)
            {
                legendBoxCore.m_fontCategoryRef.Dispose();
            }
            
            legendBoxCore.m_fontCategoryRef = value;
            // For null, InitializeFontCategory installs a new default font and sets the property
            // again. The nested callback returns at once because the field already holds that
            // font.
            if (value == null)
                legendBoxCore.InitializeFontCategory();
            else
                legendBoxCore.m_fontFamilyCategoryRef = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(legendBoxCore.m_fontCategoryRef);

            legendBoxCore.InvalidateChart(16u, null);
        }

        [System.ComponentModel.DescriptionAttribute("Gets or sets category title color. This is a dependency property.")]
        [DefaultValue(typeof(Color), "White")]
        public Color CategoryColor
        {
            get { return (Color)GetValue(CategoryColorProperty); }
            set { SetValue(CategoryColorProperty, value); }
        }

        public static readonly DependencyProperty CategoryColorProperty = DependencyProperty.Register(StringTable.Get(61288), typeof(Color),
            typeof(LegendBoxPolar), new PropertyMetadata(System.Windows.Media.Colors.White, OnCategoryColorChanged));

        internal static void OnCategoryColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxPolar legendBoxCore = (LegendBoxPolar)d;
            Color value = (Color)e.NewValue;

            // Unchanged colors cause no redraw.
            if (legendBoxCore.m_colorCategoryUI == value) return;

            // Writes the new value into m_colorCategoryUI and the companion m_colorCategory
            // through ref parameters.
            ChartTools.SetColorAndUpdateColorRD(ref legendBoxCore.m_colorCategoryUI, value, ref legendBoxCore.m_colorCategory);

            legendBoxCore.InvalidateChart(0u, null);
        }
        #endregion
        #region Scale
        [System.ComponentModel.DescriptionAttribute("Gets or sets scale. This is a dependency property.")]
        public LegendBoxSurfaces Scale
        {
            get { return (LegendBoxSurfaces)GetValue(ScaleProperty); }
            set { SetValue(ScaleProperty, value); }
        }
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register(StringTable.Get(60574), typeof(LegendBoxSurfaces),
            typeof(LegendBoxPolar), new PropertyMetadata(null, OnScaleChanged));

        internal static void OnScaleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBoxPolar legendBox = (LegendBoxPolar)d;
            LegendBoxSurfaces value = (LegendBoxSurfaces)e.NewValue;
            // Stops the re-entry that InitScale triggers when it sets ScaleProperty from inside
            // this callback.
            if (legendBox.m_scale == value) return;
            legendBox.UpdateScaleCore(value);
            legendBox.InvalidateChart(0u, null);
        }

        #endregion
        /// <summary>
        /// Freezable cloning starts from this new instance, which already has its own default font
        /// and scale.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new LegendBoxPolar();
        }
    }
}
