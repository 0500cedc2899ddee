/*
 * Holds the settings of a 3D legend box's category caption (categorization mode, font and color)
 * and its surface-scale block, and raises events when the pointer moves on or off a series title.
 * Each public dependency property has a change callback. The callback copies the new value into an
 * internal field, often also into a rendering-side twin such as a ColorRD color or a SharedFont,
 * and then invalidates the chart. Construction seeds those fields first and then pushes them into
 * the properties with SetCurrentValue. Rendering twins are not serialized and are rebuilt from
 * their WPF counterparts after deserialization.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    /// <summary>
    /// Legend box shows the series names and draw styles in a box.
    /// </summary>
    [Serializable()]
    [Description("Legend box shows the series names and draw styles in a box.")]
    public class LegendBox3D : LegendBox3DBase
    {
        #region Members

        /// <summary>
        /// Copy of the Categorization property, kept by its change callback; muegx reads this field
        /// rather than the dependency property.
        /// </summary>
        internal LegendBox3DCategorization m_enumCategorization;
        /// <summary>
        /// WPF color of the category caption. Unlike m_colorCategory this field is serialized, so
        /// it is the source the rendering color is rebuilt from after deserialization.
        /// </summary>
        internal Color m_colorCategoryUI;
        /// <summary>
        /// Surface-scale block owned by this legend box and disposed here; a null value set through
        /// SurfaceScales is replaced by a new default block.
        /// </summary>
        internal LegendBoxSurfaces m_legendBoxSurfaceScale;

        /// <summary>
        /// WPF font object behind CategoryFont; this class disposes it in Dispose and before
        /// _initFonts replaces it.
        /// </summary>
        internal WpfFont m_fontCategoryRef;
        /// <summary>
        /// Rendering font derived from m_fontCategoryRef whenever the font changes and again after
        /// deserialization.
        /// </summary>
        internal ElvaRo.RenderingDefinitions.SharedFont m_fontCategory;

        /// <summary>
        /// Rendering-side copy of m_colorCategoryUI. It is skipped by serialization and its
        /// initializer does not run on deserialization, so onDeserialized recomputes it.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorCategory = DefaultColors.LegendBoxCategory.ToColorRD();

        /// <summary>
        /// Category caption texts. Being non-serialized they come back as null after
        /// deserialization, which is why onDeserialized assigns them again.
        /// </summary>
        [NonSerialized]
        internal string m_categoryText1 = "";
        [NonSerialized]
        internal string m_categoryText2 = "";
        [NonSerialized]
        internal string m_categoryText3 = "";
        [NonSerialized]
        internal string m_categoryText4 = "";
        [NonSerialized]
        internal string m_categoryText5 = "";

        #endregion

        #region Construction & Destruction

        /// <summary>
        /// Constructor.
        /// </summary>
        public LegendBox3D()
            : this(null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public LegendBox3D(IChartNode owner)
            : base(owner)
        {
            // Both constructors end here, since the parameterless one chains to this one with a
            // null owner.
            _initialize();
        }

        /// <summary>
        /// Order is font, then surface scales, then color. Each step sets its field before calling
        /// SetCurrentValue, so the matching change callback finds an equal value and returns
        /// without invalidating the chart.
        /// </summary>
        private void _initialize()
        {
            _initFonts();
            _initSurfaceAppearance();

            // m_colorCategory already holds the default from its initializer; converting it gives
            // the UI color CategoryColor starts with. SetCurrentValue leaves the property's value
            // source alone, so a later binding or style still applies.
            m_colorCategoryUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_colorCategory);
            SetCurrentValue(LegendBox3D.CategoryColorProperty, m_colorCategoryUI);

        }
        /// <summary>
        /// Creates a fresh surface-scale block with this legend box as owner and stores it both in
        /// the field and in SurfaceScales.
        /// </summary>
        private void _initSurfaceAppearance()
        {
            m_legendBoxSurfaceScale = new LegendBoxSurfaces(this);
            this.SetCurrentValue(LegendBox3D.SurfaceScalesProperty, m_legendBoxSurfaceScale);
        }

        #endregion

        #region Support

        /// <summary>
        /// True for any categorization other than None.
        /// </summary>
        internal override bool muegx()
        {
            return m_enumCategorization != LegendBox3DCategorization.None;
        }

        /// <summary>
        /// Rebuilds what serialization skipped: the rendering color from the saved UI color, the
        /// caption texts, and the rendering font from the saved WPF font reference.
        /// </summary>
        [OnDeserialized]
        private void onDeserialized(StreamingContext context)
        {
            m_colorCategory = m_colorCategoryUI.ToColorRD();
            m_categoryText1 = "";
            m_categoryText2 = "";
            m_categoryText3 = "";
            m_categoryText4 = "";
            m_categoryText5 = "";
            m_fontCategory = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(m_fontCategoryRef);
        }

        /// <summary>
        /// Gets string representation of the object.
        /// </summary>
        /// <returns>String representation of the object.</returns>
        public override string ToString()
        {
            return "";
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Releases resources.
        /// </summary>
        /// <param name="disposing">True when called from Dispose.</param>
        protected override void Dispose(bool disposing)
        {
            // Owned objects are disposed only on an explicit Dispose; on the finalizer path they
            // are just dropped, but the references are cleared in both cases.
            if (disposing)
            {
                if (m_fontCategoryRef != null)
                {
                    m_fontCategoryRef.Dispose();
                }

                if (m_legendBoxSurfaceScale != null)
                {
                    m_legendBoxSurfaceScale.Dispose();
                }
            }
            m_legendBoxSurfaceScale = null;
            m_fontCategoryRef = null;
            m_fontCategory = null;

            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets categorization. This is a dependency property.")]
        public LegendBox3DCategorization Categorization
        {
            get { return (LegendBox3DCategorization)GetValue(CategorizationProperty); }
            set { SetValue(CategorizationProperty, value); }
        }

        /// <summary>
        /// Stores the new mode and invalidates the chart; a mode equal to the one already in the
        /// field returns early.
        /// </summary>
        internal static void CategorizationPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBox3D source = (LegendBox3D)d;
            LegendBox3DCategorization newValue = (LegendBox3DCategorization)e.NewValue;
            if (source.m_enumCategorization == newValue)
                return;

            source.m_enumCategorization = newValue;
            source.InvalidateChart(16u, null);
        }

        /// <summary>
        /// This is a dependency property.
        /// </summary>        
        [Description("Gets or sets category font. This is a dependency property.")]
        public WpfFont CategoryFont
        {
            get { return (WpfFont)GetValue(CategoryFontProperty); }
            set { SetValue(CategoryFontProperty, value); }
        }

        /// <summary>
        /// Takes the new font, makes this legend box the owner of its sub nodes, rebuilds the
        /// rendering font and invalidates the chart. The early return applies only to the same
        /// non-null instance; a null font always goes through to the rebuild and the invalidation.
        /// </summary>
        internal static void CategoryFontPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBox3D source = (LegendBox3D)d;
            WpfFont newValue = (WpfFont)e.NewValue;

            if ((newValue != null && newValue == source.m_fontCategoryRef))
                return;

            source.m_fontCategoryRef = newValue;
            if (newValue != null)
            {
                newValue.SetSubNodeOwners(source);
            }

            source.m_fontCategory = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(source.m_fontCategoryRef);
            source.InvalidateChart(16u, null);
        }

        /// <summary>
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets category title color. This is a dependency property.")]
        public Color CategoryColor
        {
            get { return (Color)GetValue(CategoryColorProperty); }
            set { SetValue(CategoryColorProperty, value); }
        }

        /// <summary>
        /// Keeps the UI color and its rendering copy in step through handleCategroyColor, then
        /// invalidates the chart. A color equal to m_colorCategoryUI, as set during construction,
        /// returns early.
        /// </summary>
        internal static void CategoryColorPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBox3D source = (LegendBox3D)d;
            Color newValue = (Color)e.NewValue;
            if (source.m_colorCategoryUI == newValue)
                return;

            source.handleCategroyColor(newValue);
            source.InvalidateChart(0u, null);
        }

        /// <summary>
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets surface scales. This is a dependency property.")]
        public LegendBoxSurfaces SurfaceScales
        {
            get { return (LegendBoxSurfaces)GetValue(SurfaceScalesProperty); }
            set { SetValue(SurfaceScalesProperty, value); }
        }

        /// <summary>
        /// Adopts the new block through handleSurfaceScaleColors and invalidates the chart; the
        /// same instance returns early.
        /// </summary>
        internal static void SurfaceScalesPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LegendBox3D source = (LegendBox3D)d;
            LegendBoxSurfaces newValue = (LegendBoxSurfaces)e.NewValue;
            if (source.m_legendBoxSurfaceScale == newValue)
                return;

            source.handleSurfaceScaleColors(newValue);
            source.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Builds the default category font, wraps it as a WPF font owned by this object, and
        /// publishes it through CategoryFont. Any previous WPF font is disposed first. Because the
        /// field is set before SetCurrentValue, the font callback sees the same instance and skips
        /// its work when that font is not null.
        /// </summary>
        private void _initFonts()
        {
            m_fontCategory = DefaultFonts.Create(FontUsage.LegendBox3DCategory);
            if (m_fontCategoryRef != null)
                m_fontCategoryRef.Dispose();
            m_fontCategoryRef = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_fontCategory, this);
            SetCurrentValue(LegendBox3D.CategoryFontProperty, m_fontCategoryRef);
        }

        /// <summary>
        /// A non-null block gets this legend box as owner of its sub nodes. A null block is not
        /// kept; a new default block is created instead, so a property change never leaves the
        /// field null.
        /// </summary>
        private void handleSurfaceScaleColors(LegendBoxSurfaces pSurfaceScaleColors)
        {
            m_legendBoxSurfaceScale = pSurfaceScaleColors;

            if (m_legendBoxSurfaceScale != null)
            {
                m_legendBoxSurfaceScale.SetSubNodeOwners(this);
            }
            else
            {
                // SetCurrentValue inside this call re-enters SurfaceScalesPropertyChangedCallback,
                // which finds the new block already in the field and returns at once.
                _initSurfaceAppearance();
            }
        }

        #region parent support


        /// <summary>
        /// Stores the WPF color and converts it to the rendering color, so the two fields agree
        /// after every CategoryColor change.
        /// </summary>
        private void handleCategroyColor(Color color3D)
        {
            m_colorCategoryUI = color3D;
            m_colorCategory = m_colorCategoryUI.ToColorRD();
        }

        #endregion

        #region series title events

        /// <summary>
        /// The <see cref="SeriesTitleMouseMoveOverOff"/> event happens when the mouse pointer moves out over the series title.
        /// </summary>
        [Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOff event.")]
        public delegate void SeriesTitleMouseMoveOverOffEventHandler(object sender, SeriesTitleUserInteractiveDeviceMovedEventArgs e);

        /// <summary>
        /// The <see cref="SeriesTitleMouseMoveOverOn"/> event happens when the mouse pointer moves over the series title.
        /// </summary>
        [Description("The delegate to use for handlers that receive the SeriesTitleMouseMoveOverOn event.")]
        public delegate void SeriesTitleMouseMoveOverOnEventHandler(object sender, SeriesTitleUserInteractiveDeviceMovedEventArgs e);

        /// <summary>
        /// Backing delegate for SeriesTitleMouseMoveOverOn; marked non-serialized, so handlers are
        /// not saved with the object.
        /// </summary>
        [field: NonSerialized]
        private event SeriesTitleMouseMoveOverOnEventHandler m_SeriesTitleMouseMoveOverOn;

        /// <summary>
        /// Occurs when the mouse pointer moves in over the series title.
        /// </summary>
        [Category("Chart")]
        [Description("Occurs when the mouse pointer moves in over the series title.")]
        public event SeriesTitleMouseMoveOverOnEventHandler SeriesTitleMouseMoveOverOn
        {
            // Adds the handler without a lock. It reads the current delegate, builds the combined
            // one, and swaps it in only if the field still holds what was read. If another thread
            // changed the field in between, CompareExchange returns that newer delegate and the
            // loop retries with it.
            add
            {
                SeriesTitleMouseMoveOverOnEventHandler seriesTitleMouseMoveOverOn = m_SeriesTitleMouseMoveOverOn;
                SeriesTitleMouseMoveOverOnEventHandler oldValue;
                SeriesTitleMouseMoveOverOnEventHandler dest;
                do
                {
                    oldValue = seriesTitleMouseMoveOverOn;
                    dest = oldValue + value;
                    seriesTitleMouseMoveOverOn = System.Threading.Interlocked.CompareExchange(ref m_SeriesTitleMouseMoveOverOn, dest, oldValue);

                } while (!ReferenceEquals(seriesTitleMouseMoveOverOn, oldValue));
            }
            // Same retry loop as add, removing the handler instead; removing a handler that was
            // never added leaves the delegate unchanged.
            remove
            {
                SeriesTitleMouseMoveOverOnEventHandler seriesTitleMouseMoveOverOn = m_SeriesTitleMouseMoveOverOn;
                SeriesTitleMouseMoveOverOnEventHandler oldValue;
                SeriesTitleMouseMoveOverOnEventHandler dest;
                do
                {
                    oldValue = seriesTitleMouseMoveOverOn;
                    dest = oldValue - value;
                    seriesTitleMouseMoveOverOn = System.Threading.Interlocked.CompareExchange(ref m_SeriesTitleMouseMoveOverOn, dest, oldValue);

                } while (!ReferenceEquals(seriesTitleMouseMoveOverOn, oldValue));
            }
        }

        /// <summary>
        /// Backing delegate for SeriesTitleMouseMoveOverOff, also excluded from serialization.
        /// </summary>
        [field: NonSerialized]
        private event SeriesTitleMouseMoveOverOffEventHandler m_SeriesTitleMouseMoveOverOff;

        /// <summary>
        /// Occurs when the mouse pointer moves out over the series title.
        /// </summary>
        [Category("Chart")]
        [Description("Occurs when the mouse pointer moves out over the series title.")]
        public event SeriesTitleMouseMoveOverOffEventHandler SeriesTitleMouseMoveOverOff
        {
            // Same compare-and-swap loops as the SeriesTitleMouseMoveOverOn accessors.
            add
            {
                SeriesTitleMouseMoveOverOffEventHandler seriesTitleMouseMoveOverOff = m_SeriesTitleMouseMoveOverOff;
                SeriesTitleMouseMoveOverOffEventHandler oldValue;
                SeriesTitleMouseMoveOverOffEventHandler dest;
                do
                {
                    oldValue = seriesTitleMouseMoveOverOff;
                    dest = oldValue + value;
                    seriesTitleMouseMoveOverOff = System.Threading.Interlocked.CompareExchange(ref m_SeriesTitleMouseMoveOverOff, dest, oldValue);

                } while (!ReferenceEquals(seriesTitleMouseMoveOverOff, oldValue));

            }
            remove
            {
                SeriesTitleMouseMoveOverOffEventHandler seriesTitleMouseMoveOverOff = m_SeriesTitleMouseMoveOverOff;
                SeriesTitleMouseMoveOverOffEventHandler oldValue;
                SeriesTitleMouseMoveOverOffEventHandler dest;
                do
                {
                    oldValue = seriesTitleMouseMoveOverOff;
                    dest = oldValue - value;
                    seriesTitleMouseMoveOverOff = System.Threading.Interlocked.CompareExchange(ref m_SeriesTitleMouseMoveOverOff, dest, oldValue);

                } while (!ReferenceEquals(seriesTitleMouseMoveOverOff, oldValue));

            }
        }

        /// <summary>
        /// Raises the on event when on is true and the off event otherwise, passing the given
        /// series in a new argument object. No argument object is created when the chosen event has
        /// no handlers.
        /// </summary>
        internal void invokeSeriesTitle(bool on, ElvaRo.WPF.ChartingMVVM.Series3D.SeriesBase3D _series)
        {
            if (on)
            {
                if (m_SeriesTitleMouseMoveOverOn != null)
                {
                    SeriesTitleUserInteractiveDeviceMovedEventArgs args = new SeriesTitleUserInteractiveDeviceMovedEventArgs();
                    args.Series = _series;
                    m_SeriesTitleMouseMoveOverOn.Invoke(this, args);
                }
            }
            else
            {
                if (m_SeriesTitleMouseMoveOverOff != null)
                {
                    SeriesTitleUserInteractiveDeviceMovedEventArgs args = new SeriesTitleUserInteractiveDeviceMovedEventArgs();
                    args.Series = _series;
                    m_SeriesTitleMouseMoveOverOff.Invoke(this, args);
                }
            }
        }

        #endregion

        #region dependency properties

        #region property categorization

        /// <summary>
        /// This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty CategorizationProperty =
            DependencyProperty.Register("Categorization", typeof(LegendBox3DCategorization), typeof(LegendBox3D), new PropertyMetadata(LegendBox3DCategorization.None, CategorizationPropertyChangedCallback));

        #endregion

        #region property categoryFont

        /// <summary>
        /// This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty CategoryFontProperty =
            DependencyProperty.Register("CategoryFont", typeof(WpfFont), typeof(LegendBox3D), new PropertyMetadata(null, CategoryFontPropertyChangedCallback));

        #endregion

        #region property categoryColorProp

        /// <summary>
        /// This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty CategoryColorProperty =
            DependencyProperty.Register("CategoryColor", typeof(Color), typeof(LegendBox3D), new PropertyMetadata(DefaultColors.LegendBoxCategory, CategoryColorPropertyChangedCallback));

        #endregion

        #region property surfaceScales

        /// <summary>
        /// This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty SurfaceScalesProperty =
            DependencyProperty.Register("SurfaceScales", typeof(LegendBoxSurfaces), typeof(LegendBox3D), new PropertyMetadata(null, SurfaceScalesPropertyChangedCallback));

        #endregion

        #endregion

        #region Overridden virtual methods

        /// <summary>
        /// Returns a fresh LegendBox3D from the parameterless constructor, with a null owner and
        /// default font, color and surface scales; Freezable cloning then copies property values
        /// onto it.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new LegendBox3D();
        }

        #endregion Overridden virtual methods
    }
}
