/*
 * Extends the round-view legend box with polar-chart settings: a categorization mode, a font and
 * colour for category titles, a set of palette scales, and caption strings for categories,
 * pointers, lines and the palette scale. Both constructors build a default category font and a
 * palette-scale object that has this box as its owner. Deserialization instead rebuilds the font
 * object from the stored WPF font and assigns the captions again. Property setters store the new
 * value and then call SyncProperties so the change reaches the owner chain, and Dispose releases
 * the font and scale objects this box owns.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.WPF.Charting.GraphicsP;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Views.ViewRound;


namespace ElvaRo.WPF.Charting.Views.ViewPolar
{
    /// <summary>
    /// LegendBox shows the series names and line/point styles in a box.
    /// </summary>
    [Serializable, TypeConverter(typeof(GeneralTypeConverter))]
    [Description("LegendBox shows the series names and line/point styles in a box.")]
    public class LegendBoxPolar : LegendBoxRound
    {

        /// <summary>
        /// Palette scale settings owned by this box; disposed in Dispose, and disposed when a
        /// different scale is assigned through PaletteScales.
        /// </summary>
        internal LegendBoxSurfaces m_scale;

        /// <summary>
        /// Font object used for category text; it is not serialized, so OnDeserialized derives it
        /// again from m_fontCategoryRef.
        /// </summary>
        [NonSerialized]
        internal IFontObjectInt m_ipCategoryRef = null;
        /// <summary>
        /// Serialized WPF description of the category font, kept paired with m_ipCategoryRef by the
        /// constructors, the CategoryFont setter and OnDeserialized.
        /// </summary>
        internal WpfFont m_fontCategoryRef;
        /// <summary>
        /// The caption strings are NonSerialized, and deserialization does not run field
        /// initializers, so OnDeserialized assigns them again.
        /// </summary>
        [NonSerialized]
        internal string m_strCategory = "Categories";
        [NonSerialized]
        internal string m_strPointer = "Pointer";
        [NonSerialized]
        internal string m_strLine = "Line";

        [NonSerialized]
        internal string m_strPaletteScale = "Palette scale";
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner"></param>
        public LegendBoxPolar(IChartNode owner) : base(owner)
        {
            // Field initializers have already set the captions by this point; Initialize adds the
            // default category font and the palette scale object.
            Initialize();
        }

        /// <summary>
        /// OnDeserialized.
        /// </summary>
        /// <param name="context"></param>
        [System.Runtime.Serialization.OnDeserialized]
        protected  void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Rebuilds the non-serialized font object from the deserialized WPF font so that both
            // describe the same font again.
            m_ipCategoryRef = m_fontCategoryRef._ToFontObject();

            m_strCategory = "Categories";
            m_strPointer = "Pointer";
            m_strLine = "Line";
            m_strPaletteScale = "Palette scale";

        }


        /// <summary>
        /// Constructor
        /// </summary>
        public LegendBoxPolar() : base()
        {
            m_strCategory = "Categories";
            m_strPointer = "Pointer";
            m_strLine = "Line";
            m_strPaletteScale = "Palette scale";
            Initialize();
        }

        /// <summary>
        /// Replaces the category font and palette scale with fresh defaults, and is called only
        /// from the two constructors.
        /// </summary>
        private void Initialize()
        {
            ConfigureCategoryFonts();

            ConfigureColorScaleProperties();
        }

        private void ConfigureColorScaleProperties()
        {
            m_scale = new LegendBoxSurfaces(this);
        }
        #endregion

        /// <summary>
        /// Palette colours are needed whenever categorization is anything other than Off;
        /// m_enumCategorization is inherited state.
        /// </summary>
        internal override bool IsPaletteColorNeeded()
        {
            return m_enumCategorization != PolarLegendBoxCategorization.Off;
        }

        /// <summary>
        /// Dispose class.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Owned font and scale are disposed only on explicit disposal, but the references are
            // cleared in both paths, so the box holds neither afterwards.
            if (disposing)
            {
                if (m_fontCategoryRef != null)
                    m_fontCategoryRef.Dispose();

                if (m_scale != null)
                    m_scale.Dispose();
            }

            m_fontCategoryRef = null;
            m_ipCategoryRef = null;
            m_scale = null;
            base.Dispose(disposing);
        }

        #region Sync properties
        /// <summary>
        /// Disposes the old scale only when a different one is given. A non-null scale is reset
        /// with Default(this), and null creates a fresh scale, so the box still has a scale object
        /// after the call.
        /// </summary>
        private void SetScale(LegendBoxSurfaces scale)
        {
            if (m_scale != scale && m_scale != null)
                m_scale.Dispose();
            m_scale = scale;
            if (m_scale != null)
                m_scale.Default(this);
            else
                ConfigureColorScaleProperties();
        }
        #endregion
        #region Overrides
        /// <summary>
        /// String representation
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }
        #endregion

        #region Properties
        /// <summary>
        /// Categorization.
        /// </summary>                
        [Description("Categorization.")]
        public PolarLegendBoxCategorization Categorization
        {
            get
            {
                return m_enumCategorization;
            }

            set
            {
                m_enumCategorization = value;
                SyncProperties(this, this, 16, string.Empty);
            }
        }

        /// <summary>
        /// Category font.
        /// </summary>                        
        [System.ComponentModel.Description("Category font.")]
        public WpfFont CategoryFont
        {
            get
            {
                return m_fontCategoryRef;
            }

            set
            {
               // SetFont updates both the WPF font and the font object; if the font object is null
               // afterwards, a default category font is built in its place.
               SetFont(value, ref m_fontCategoryRef, ref m_ipCategoryRef);
               if (m_ipCategoryRef == null)
                   ConfigureCategoryFonts();

                SyncProperties(this, this, 16, string.Empty);
            }
        }

        /// <summary>
        /// Category title color.
        /// </summary>                
        [System.ComponentModel.Description("Category title color.")]
        public System.Windows.Media.Color CategoryColor
        {
            get
            {                
                return m_colorCategoryUI;
            }

            set
            {
                // ChartTools.SetColor updates both the WPF colour and its m_colorCategoryUint
                // copy, so the two stay in step.
                ChartTools.SetColor(ref m_colorCategoryUI, value,ref m_colorCategoryUint);
                
                SyncProperties(this, this, 0, string.Empty);
            }
        }

        /// <summary>
        /// Palette scales.
        /// </summary>                        
        [System.ComponentModel.Description("Palatte scales.")]
        public LegendBoxSurfaces PaletteScales
        {
            get
            {
                return m_scale;
            }

            set
            {
                SetScale(value);
                SyncProperties(this, this, 0, string.Empty);
            }
        }
        #endregion

        private void ConfigureCategoryFonts()
        {
            // Creates the font object at the renderer's default point size, then derives the WPF
            // font from it with this box as owner.
            m_ipCategoryRef = FontFactory.CreateIFontObject(WpfChartRenderer.DefaultFont_Pt);
            m_fontCategoryRef = m_ipCategoryRef._ToWpfFont(this);
        }
    }

}
