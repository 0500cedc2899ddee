/*
 * Legend box for polar charts that holds a categorization mode, a category font and color, and a
 * set of palette scales. Both constructors build a default category font and default scales, and
 * deserialization rebuilds the non-serialized font from the serialized one. The property setters
 * store the new value and then raise a change notification. Dispose releases the font and scales
 * and clears their references.
 */
using System;
using System.ComponentModel;
using ElvaRo.WPF.Charting.Views.ViewRound;
namespace ElvaRo.WPF.Charting.Views.ViewPolar
{
    /// <summary>
    /// Polar Legend Box object.
    /// </summary>
    [Description("LegendBox shows the series names and line/point styles in a box.")]
    [Serializable()]
    public class LegendBoxPolar : ElvaRo.WPF.Charting.Views.ViewRound.LegendBoxRound
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal int m_iLegendBoxCheckBoxSize;

        /// <summary>
        /// Palette scales owned by this legend box; they are replaced and disposed only through
        /// SetPaletteScales.
        /// </summary>
        internal LegendBoxSurfaces m_scale;
        /// <summary>
        /// Shared-font counterpart of m_fontCategoryRef; it is not serialized and is rebuilt from
        /// that field after deserialization.
        /// </summary>
        [NonSerialized()] internal global::ElvaRo.RenderingDefinitions.SharedFont rblru;
        internal WpfFont m_fontCategoryRef;
        [NonSerialized()] internal string rbmiq = tawgm.rbqwg(44399);
        [NonSerialized()] internal string rbmir = tawgm.rbqwg(44292);
        [NonSerialized()] internal string rbmis = tawgm.rbqwg(44303);
        [NonSerialized()] internal string rbmit = tawgm.rbqwg(44343);

        /// <summary>
        /// Creates a new Legend Box object.
        /// </summary>
        /// <param name="owner">Owner</param>
        public LegendBoxPolar(IChartNode owner) : base(owner)
        {
            // The string fields keep the values from their field initializers, because only the
            // parameterless constructor overwrites them.
            InitializeDefaults();
        }

        [System.Runtime.Serialization.OnDeserialized()]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Fields marked NonSerialized come back empty after deserialization, so the shared
            // font and the strings are recomputed here.
            rblru = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(m_fontCategoryRef);
            rbmiq = tawgm.rbqwg(44320);
            rbmir = tawgm.rbqwg(44113);
            rbmis = tawgm.rbqwg(44100);
            rbmit = tawgm.rbqwg(44108);
        }

        /// <summary>
        /// Creates a new Legend Box object.
        /// </summary>
        public LegendBoxPolar()
        {
            rbmiq = tawgm.rbqwg(44157);
            rbmir = tawgm.rbqwg(44084);
            rbmis = tawgm.rbqwg(44095);
            rbmit = tawgm.rbqwg(44071);
            // Runs after the field initializers and string assignments, so the default font and
            // scales replace anything set earlier.
            InitializeDefaults();
        }

        private void InitializeDefaults()
        {
            CreateDefaultCategoryFont();
            CreateDefaultPaletteScales();
        }

        private void CreateDefaultPaletteScales()
        {
            m_scale = new LegendBoxSurfaces((LegendBoxBase)this);
        }

        internal override bool IsCategorized()
        {
            // Any categorization other than the enum's zero value counts as categorized.
            return m_enumCategorization != default(PolarLegendBoxCategorization);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Owned objects are disposed only on explicit disposal, but their references are
                // cleared on both paths.
                if (m_fontCategoryRef != null) m_fontCategoryRef.Dispose();
                if (m_scale != null) m_scale.Dispose();
            }
            m_fontCategoryRef = null;
            rblru = null;
            m_scale = null;
            base.Dispose(disposing);
        }

        private void SetPaletteScales(LegendBoxSurfaces scales)
        {
            // Skips disposal when the same instance is assigned again, so the scales being kept
            // are not disposed.
            if (!ReferenceEquals(m_scale, scales))
            {
                if (m_scale != null) m_scale.Dispose();
            }
            m_scale = scales;
            if (m_scale != null)
            {
                // Re-parents the incoming scales so they refer to this legend box.
                m_scale.SetNewParent(this);
            }
            else
            {
                // A null assignment falls back to fresh default scales instead of leaving the
                // field null.
                CreateDefaultPaletteScales();
            }
        }

        public override string ToString()
        {
            return "";
        }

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
                OnPropertyChanged(this, this, (uint)16, tawgm.rbqwg(44205)); 
            }
        }
 
        [Description("Category font.")]
        public WpfFont CategoryFont
        {
            get
            {
                return m_fontCategoryRef;
            }
            set
            {
                SetFont(value, ref m_fontCategoryRef, ref rblru);
                // If SetFont leaves the shared font null, for example after a null assignment, a
                // default category font is created in its place.
                if (rblru == null) CreateDefaultCategoryFont();

                OnPropertyChanged(this, this, (uint)16, tawgm.rbqwg(44205)); 
            }
        }
 
        [Description("Category title color.")]
        public System.Windows.Media.Color CategoryColor
        {
            get
            {
                return m_colorCategoryUI;
            }
            set
            {
                // Updates both the UI color that the getter returns and the companion
                // m_colorCategory value in one call.
                ChartTools.SetColorAndUpdateColorRD(ref m_colorCategoryUI, value, ref m_colorCategory); 
                OnPropertyChanged(this, this, (uint)0, tawgm.rbqwg(44205)); 
            }
        }
 
        [Description("Palatte scales.")]
        public LegendBoxSurfaces PaletteScales
        {
            get
            {
                return m_scale;
            }
            set
            {
                SetPaletteScales(value);
                OnPropertyChanged(this, this, (uint)0, tawgm.rbqwg(44205)); 
            }
        }

        private void CreateDefaultCategoryFont()
        {
            // Builds the shared font first and then derives the platform font from it with this
            // object as owner, so the two fields stay paired.
            rblru = DefaultFonts.Create(FontUsage.LegendBoxPolarCategory);
            m_fontCategoryRef = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(rblru, this);
        }
    }
}
