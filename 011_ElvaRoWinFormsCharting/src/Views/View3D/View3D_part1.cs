/*
 * Adds category settings to the 3D legend box: a categorization mode, a category font, a category
 * color and a surface-scales child object. Each setting that needs one is kept as a pair. One half
 * is a System.Drawing value that gets serialized. The other is a render-side value marked
 * NonSerialized, which is rebuilt at construction, in the setters and after deserialization.
 * Property setters reset the rendering cache after changing state. The internal hover method sends
 * mouse-over changes on a series title to one of two public events.
 */
namespace ElvaRo.WinForms.Charting.Views.View3D
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Runtime.Serialization;

    using ElvaRo.RenderingDefinitions;
    using ElvaRo.MathTools;
    using ElvaRo.WinForms.Charting.Series2D;
    using ElvaRo.WinForms.Charting.Series3D;

    using RenderingAPI;
    using Collections;
    using RenderingEngine;
    using TypeConverters;

    /// <summary>
    /// Legend box shows the series names and draw styles in a box.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ElvaRo.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("Legend box shows the series names and draw styles in a box.")]
    public class LegendBox3D : LegendBox3DBase
    { 
        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        public LegendBox3D() : this(null)
        {
        }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="owner">Owner of the legend box.</param>
        public LegendBox3D(IChartNode owner) : base(owner)
        {
            // Runs after the base constructor, so the category font pair, the surface scales and
            // the UI color all exist before any property is read.
            Construct();
        } 
        #endregion

        #region Construct, Dispose, ReConstruct
        private void Construct()
        {
            ConstructCategory();
            ConstructSubCategories();
            // Here m_colorCategoryInt still holds its field-initializer default, so the UI color
            // is derived from it; SetCategoryColor converts in the opposite direction.
            m_colorCategoryUI = m_colorCategoryInt.ToDrawingColor();
        }
        private void ConstructSubCategories()
        {
            // This is also the fallback in SetLegendBoxSurfaces when null is assigned, so
            // SurfaceScales is rebuilt rather than left null.
            m_legendBoxSurfaceScale = new LegendBoxSurfaces(this);
        }
        private void ConstructCategory()
        {
            // ConstructCategory is also reached from the CategoryFont setter on a live object, so
            // the existing System.Drawing font is disposed before being replaced.
            if(m_fontCategoryRef != null) m_fontCategoryRef.Dispose();
            // The render font is built from the default preset first, and the System.Drawing font
            // is derived from it, so the two start in step.
            m_fontCategoryRender = DrsFontFactory.CreateFont(DrsFontPresets.Default);
            m_fontCategoryRef = m_fontCategoryRender.ToDrawingFont(this);
        }
        /// <summary>
        /// LegendBoxBase.CanCategorize implementation.
        /// </summary>
        /// <returns>Is categorized</returns>
        internal override bool CanCategorize()
        {
            // Every mode other than None counts as categorized.
            return m_enumCategorization != LegendBox3DCategorization.None;
        }
        /// <summary>
        /// LegendBoxBase.Dispose implementation.
        /// </summary>
        /// <param name="disposing">Dispose resources.</param>
        protected override void Dispose( bool disposing )
        {
            // Only the disposing path disposes the owned font and surfaces; the fields are cleared
            // on both paths before the base class disposes.
            if(disposing)
            {
                if(m_fontCategoryRef != null) m_fontCategoryRef.Dispose();
                if(m_legendBoxSurfaceScale != null) m_legendBoxSurfaceScale.Dispose();
            }
            m_legendBoxSurfaceScale = null;
            m_fontCategoryRef = null;
            m_fontCategoryRender = null;
            base.Dispose(disposing); 
        }
        #endregion
        #region SetOrTryToSetMethods
        private void SetLegendBoxSurfaces(LegendBoxSurfaces value)
        {
            m_legendBoxSurfaceScale = value;
            if(m_legendBoxSurfaceScale != null)
            {
                // Re-parents the assigned surfaces under this legend box.
                m_legendBoxSurfaceScale.IAttachToParentAndCollections(this);
            }
            else
            {
                // Assigning null falls back to fresh default surfaces instead of storing null.
                ConstructSubCategories();
            }
        }
        private void SetCategoryColor(Color value)
        {
            m_colorCategoryUI = value;
            // Keeps the render-side color in step with the UI color after every assignment.
            m_colorCategoryInt = m_colorCategoryUI.ToNormalColor();
        }
        #endregion
        #region InternalMethods
        internal void OnSeriesTitleMouseMoveOverEvent( bool bMouseMovedOverInside, SeriesBase3D oSeriesBase3D )
        {
            // True picks the On event, false the Off event; event args are only created when a
            // handler is attached.
            if(bMouseMovedOverInside)
            {
               if(SeriesTitleMouseMoveOverOn != null)
               {
                  SeriesTitleUserInteractiveDeviceMovedEventArgs oSeriesTitleUserInteractiveDeviceMovedEventArgs = new SeriesTitleUserInteractiveDeviceMovedEventArgs();
                  oSeriesTitleUserInteractiveDeviceMovedEventArgs.Series = oSeriesBase3D;
                  SeriesTitleMouseMoveOverOn(this,  oSeriesTitleUserInteractiveDeviceMovedEventArgs);
               }
            }
            else
            {
               if(SeriesTitleMouseMoveOverOff != null)
               {
                  SeriesTitleUserInteractiveDeviceMovedEventArgs oSeriesTitleUserInteractiveDeviceMovedEventArgs = new SeriesTitleUserInteractiveDeviceMovedEventArgs();
                  oSeriesTitleUserInteractiveDeviceMovedEventArgs.Series = oSeriesBase3D;
                  SeriesTitleMouseMoveOverOff(this,  oSeriesTitleUserInteractiveDeviceMovedEventArgs);
               }
            }
        }
        #endregion
        #region Events
        #region Delegates
        /// <summary>
        /// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.")]
        public delegate void SeriesTitleMouseMoveOverOnEventHandler(object sender, SeriesTitleUserInteractiveDeviceMovedEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.")]
        public delegate void SeriesTitleMouseMoveOverOffEventHandler(object sender, SeriesTitleUserInteractiveDeviceMovedEventArgs e);
        #endregion
        #region ChartListener_SerieTitle_MouseMoveOverEvent_Start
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
        #endregion
        #endregion
        #region XmlDeserializationMethods
        [OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Field initializers do not run for NonSerialized fields during deserialization, so
            // the render color, the five category names and the render font are rebuilt here from
            // the serialized values.
            m_colorCategoryInt = m_colorCategoryUI.ToNormalColor();
            m_strCategoryName1 = "";
            m_strCategoryName2 = "";
            m_strCategoryName3 = "";
            m_strCategoryName4 = "";
            m_strCategoryName5 = "";
            // The render font is derived from the deserialized System.Drawing font, which reverses
            // the direction used in ConstructCategory.
            m_fontCategoryRender = m_fontCategoryRef.ToDrsFont();
        }
        #endregion
        #region PublicApiInternal
        /// <summary>
        /// Return the String that represents the current object.
        /// </summary>
        /// <returns>String that represents the current object.</returns>
        public override string ToString()
        {
            return "";
        }
        #endregion
        #region Variables
        /// <summary>
        /// Fields without NonSerialized are the ones persisted; each NonSerialized field below is
        /// rebuilt from them in OnDeserialized.
        /// </summary>
        internal LegendBox3DCategorization m_enumCategorization;
        internal Color m_colorCategoryUI;
        internal LegendBoxSurfaces m_legendBoxSurfaceScale;
        [NonSerialized]
        internal DrsFont m_fontCategoryRender;
        internal Font m_fontCategoryRef;
        [NonSerialized]
        internal ColorRD m_colorCategoryInt = DefaultColors.LegendBoxCategory.ToNormalColor();
        /// <summary>
        /// Five category name slots, all reset to empty strings after deserialization.
        /// </summary>
        [NonSerialized]
        internal string m_strCategoryName1 = "";
        [NonSerialized]
        internal string m_strCategoryName2 = "";
        [NonSerialized]
        internal string m_strCategoryName3 = "";
        [NonSerialized]
        internal string m_strCategoryName4 = "";
        [NonSerialized]
        internal string m_strCategoryName5 = "";
        #endregion

        #region DefaultValues
        /// <summary>
        /// Categorization.
        /// </summary>
        [Description("Categorization.")]
        [DefaultValue(LegendBox3DCategorization.None)]
        public LegendBox3DCategorization Categorization
        {
            get 
            { 
                return m_enumCategorization; 
            }
            set
            {
                m_enumCategorization = value;
                // Categorization and CategoryFont reset the cache with RenderStyles.ALL, while
                // CategoryColor and SurfaceScales pass NONE.
                ResetRenderingCache(this, this, Files.RenderStyles.ALL, "");
            }
        }
        /// <summary>
        /// Category font.
        /// </summary>
        [Description("Category font.")] 
        public Font CategoryFont
        {
            get 
            { 
                return m_fontCategoryRef;
            }
            set
            {
                SetNonNullNEM(value, ref m_fontCategoryRef, ref m_fontCategoryRender);
                // If the render font is still null after SetNonNullNEM, ConstructCategory restores
                // the default font pair and disposes the current System.Drawing font first.
                if(m_fontCategoryRender == null)
                {
                    ConstructCategory();
                }
                ResetRenderingCache(this, this, Files.RenderStyles.ALL, "");
            }
        }
        /// <summary>
        /// Category title color.
        /// </summary>
        [Description("Category title color.")] 
        [DefaultValue(typeof(Color), "White")]
        public Color CategoryColor
        {
            get 
            { 
                return m_colorCategoryUI;
            }
            set
            {
                SetCategoryColor(value);
                ResetRenderingCache(this, this, Files.RenderStyles.NONE);
            }
        }
        /// <summary>
        /// Surface scales.
        /// </summary>
        [Description("Surface scales.")] 
        public LegendBoxSurfaces SurfaceScales
        {
            get 
            { 
                return m_legendBoxSurfaceScale;
            }
            set
            {
                SetLegendBoxSurfaces(value);
                ResetRenderingCache(this, this, Files.RenderStyles.NONE);
            }
        }
        #endregion DefaultValues
    }

    #region SeriesTitleUserInteractiveDeviceMovedEventArgs
    /// <summary>
    /// Specifies the EventArgs for events SeriesTitleMouseMoveOverOn and SeriesTitleMouseMoveOverOff.
    /// </summary>
    public class SeriesTitleUserInteractiveDeviceMovedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Series.
        /// </summary>
        public SeriesBase3D Series;
    }
    #endregion
}
