using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows;
using System;
using ElvaRo.WinForms.Charting.TypeConverters;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// WPF font. Converts WPF font to Winforms font.
    /// </summary>
    [Description("WPF font. Converts WPF font to Winforms font.")]
    [TypeConverter(typeof(WpfFontTypeConverter))]
    [Serializable]
    public class WpfFont : ChartNode
    {
        #region Constructing

        /// <summary>
        /// Default constructor
        /// </summary>
        public WpfFont()
        {
            // Construct falls back to the default family; size stays at 12 and the size descriptor
            // stays null, so ToString prints the plain number.
            Construct();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="size">Font size in inch/96 units (DIP)</param>
        public WpfFont(double size)
        {
            // InternalSize stores the field before setting the property, so OnSizeChanged sees no
            // change and returns. A size equal to the current 12 returns early and leaves the
            // descriptor null.
            InternalSize = size;
            // Sets the property even when InternalSize returned early because the size already
            // matched the field.
            SetCurrentValue(SizeProperty, size);
            Construct();
        }

        /// <summary>
        /// Constructs WpfFont object
        /// </summary>
        /// <param name="family">Font family name</param>
        /// <param name="size">Font size in inch/96 units (DIP)</param>
        public WpfFont(string family, double size)
        {
            // The family must be set before Construct, which reads the line spacing from it.
            m_ffWpfFontFamily = new FontFamily(family);
            SetCurrentValue(FamilyProperty, m_ffWpfFontFamily);

            InternalSize = size;

            Construct();
        }

        /// <summary>
        /// Constructs WpfFont object
        /// </summary>
        /// <param name="family">Font family name</param>
        /// <param name="size">Font size in inch/96 units (DIP)</param>
        /// <param name="strSize">Font size in string</param>
        public WpfFont(string family, double size, string strSize, bool bold, bool italics)
        {
            m_ffWpfFontFamily = new FontFamily(family);
            SetCurrentValue(FamilyProperty, m_ffWpfFontFamily);

            InternalSize = size;

            // The caller's text replaces the F2 string and is what ToString shows until the next
            // size change rewrites it.
            m_strSizeDescriptor = strSize;

            m_bBold = bold;
            m_bItalic = italics;

            // The fields already hold these values, so the callbacks return early and no parent
            // refresh runs during construction.
            SetCurrentValue(BoldProperty, m_bBold);
            SetCurrentValue(ItalicProperty, m_bItalic);

            Construct();
            SetCurrentValue(FamilyProperty, m_ffWpfFontFamily);
        }

        /// <summary>
        /// Constructs WpfFont object
        /// </summary>
        /// <param name="family">Font family name</param>
        /// <param name="size">Font size in inch/96 units (DIP)</param>
        public WpfFont(string family, double size, bool bold, bool italics)
        {
            m_ffWpfFontFamily = new FontFamily(family);
            SetCurrentValue(FamilyProperty, m_ffWpfFontFamily);

            InternalSize = size;

            // Set here as well because InternalSize returns before writing the descriptor when
            // size equals the current 12; 12 gives "12.00".
            m_strSizeDescriptor = size.ToString("F2");

            m_bBold = bold;
            m_bItalic = italics;

            SetCurrentValue(BoldProperty, m_bBold);
            SetCurrentValue(ItalicProperty, m_bItalic);

            Construct();
            SetCurrentValue(FamilyProperty, m_ffWpfFontFamily);
        }

        public WpfFont(string fontFamily)
        {
            m_ffWpfFontFamily = new FontFamily(fontFamily);
            SetCurrentValue(FamilyProperty, m_ffWpfFontFamily);

            Construct();
        }

        /// <summary>
        /// Constructs WpfFont object
        /// </summary>
        /// <param name="family">Winforms font family</param>
        /// <param name="emSize">Size of font in points</param>
        /// <param name="fontStyle">Font style flags</param>
        public WpfFont(System.Drawing.FontFamily family, double emSize, System.Drawing.FontStyle fontStyle)
        {
            m_ffWpfFontFamily = new FontFamily(family.Name);
            SetCurrentValue(FamilyProperty, m_ffWpfFontFamily);

            // Points to DIP by 96/72, so 9 pt gives 12 DIP.
            InternalSize = emSize * PointToDip;

            // Only the Bold and Italic flags are kept; Underline and Strikeout are ignored.
            m_bBold = fontStyle.HasFlag(System.Drawing.FontStyle.Bold);
            m_bItalic = fontStyle.HasFlag(System.Drawing.FontStyle.Italic);

            // m_fontStyle carries only the italic state; bold does not affect it.
            m_fontStyle = m_bItalic ? FontStyles.Italic : FontStyles.Normal;

            SetCurrentValue(BoldProperty, m_bBold);
            SetCurrentValue(ItalicProperty, m_bItalic);

            Construct();
        }

        /// <summary>
        /// Constructs WpfFont object
        /// </summary>
        /// <param name="font">Winforms font</param>
        public WpfFont(System.Drawing.Font font)
        {
            m_ffWpfFontFamily = new FontFamily(font.FontFamily.Name);
            SetCurrentValue(FamilyProperty, m_ffWpfFontFamily);

            // Font.Size is in the font's own unit; the factor treats it as points, the
            // System.Drawing default.
            InternalSize = font.Size * PointToDip;
            m_bBold = font.Bold;
            m_bItalic = font.Italic;

            SetCurrentValue(BoldProperty, m_bBold);
            SetCurrentValue(ItalicProperty, m_bItalic);

            Construct();
        }

        /// <summary>
        /// Constructor used by derived classes if they would like Owner properties do not to be overwritten in PropertyChanged().
        /// </summary>
        /// <param name="owner">Owner / parent class</param>
        public WpfFont(IChartNode owner) : base(owner)
        {
            Construct();
        }

        /// <summary>
        /// Disposes data
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Ensures that font family is specified
        /// </summary>
        private void EnsureFontFamily()
        {
            // Fallback used when no family was given or a null family is assigned.
            if (m_ffWpfFontFamily == null)
            {
                m_ffWpfFontFamily = new FontFamily( "Microsoft Sans Serif");
                SetCurrentValue(FamilyProperty, m_ffWpfFontFamily);
            }
        }

        /// <summary>
        /// Constructor code shared between constructors
        /// </summary>
        protected virtual void Construct()
        {
            EnsureFontFamily();
            // The ratio is read here from the current family; a later family change reads it
            // again in OnFamilyChanged.
            m_fLinespacingRatio = (float)m_ffWpfFontFamily.LineSpacing;
            UpdateHeight();
        }

        /// <summary>
        /// Sets correct height for this font. Height is set as property Height in WPF.
        /// </summary>
        internal void UpdateHeight()
        {
            float size = (float)m_dFontSize;

            var height = CalculateHeight(size);

            // Stores the unscaled value; OnHeightChanged then replaces it with the DPI-scaled
            // FontHeight.
            SetCurrentValue(HeightProperty, (double)height);
        }

        private float CalculateHeight(float fontSize)
        {
            // Rounds to the nearest whole unit for non-negative sizes, e.g. 12 × 1.15 = 13.8, plus
            // 0.5 gives 14.
            return (Int32)((fontSize) * m_fLinespacingRatio + 0.5f);
        }

        /// <summary>
        /// Returns font family and size as text.
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            // The descriptor is null until a size is assigned through a path that writes it; then
            // the plain double is printed, e.g. "12".
            if (m_strSizeDescriptor != null)
            {
                return m_ffWpfFontFamily.ToString() + " " + m_strSizeDescriptor;
            }
            else
            {
                return m_ffWpfFontFamily.ToString() + " " + m_dFontSize.ToString();
            }
        }

        // Necessary to implement Freezable pattern

        #endregion Construction and disposal

        #region Trigered events

        /// <summary>
        /// Callback for FamilyProperty changes from any source (e.g., data binding, animation, or just local value)
        /// </summary>
        /// <param name="d">Dependency object whose property value was changed</param>
        /// <param name="e">The property changed event parameters</param>
        static internal void OnFamilyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WpfFont font = (WpfFont)d;
            FontFamily fmNewValue = (FontFamily)e.NewValue;
            // Reference comparison. A null value always passes so that it can be replaced by the
            // fallback family.
            if (font.m_ffWpfFontFamily != fmNewValue || fmNewValue == null)
            {
                font.m_ffWpfFontFamily = (FontFamily)e.NewValue;

                if (font.m_ffWpfFontFamily == null)
                    font.EnsureFontFamily();

                font.m_fLinespacingRatio = (float)font.m_ffWpfFontFamily.LineSpacing;

                font.UpdateHeight();

                UpdateParentFonts(font);
                font.ExecPropertyChanged(font, font, 0u, null);
            }
        }

        /// <summary>
        /// Callback for SizeProperty changes from any source (e.g., data binding, animation, or just local value)
        /// </summary>
        /// <param name="d">Dependency object whose property value was changed</param>
        /// <param name="e">The property changed event parameters</param>
        static internal void OnSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WpfFont x = (WpfFont)d;
            double newsize = (Double)e.NewValue;

            // This also ends the re-entry from InternalSize, which has already stored the value.
            if (x.m_dFontSize == newsize)
                return;

            x.m_dFontSize = newsize;

            x.UpdateHeight();

            // The descriptor follows the numeric size, e.g. 10.5 gives "10.50", and replaces any
            // caller-supplied text.
            x.m_strSizeDescriptor = newsize.ToString("F2");

            UpdateParentFonts(x);
            x.ExecPropertyChanged(x, x, 0u, null);
        }

        /// <summary>
        /// Rebuilds the cached render font on the parent that owns this font and has it measured and
        /// drawn again (UpdateParentFonts). Only the axes hold a WpfFont (titles, legends, annotation text,
        /// data cursors and result tables keep a System.Drawing.Font). Parents of other types,
        /// or no parent, are left untouched.
        /// </summary>
        static private void UpdateParentFonts(WpfFont x)
        {
            if (x.m_Parent is Axes.AxisBase)
            {
                Axes.AxisBase axis = x.m_Parent as ElvaRo.WinForms.Charting.Axes.AxisBase;
                axis.m_labelsFont = ChartExtensions.ToFontInfo(axis.m_labelsFontRef);
                // The axis is measured and drawn again with the new labels font.
                axis.InvalidateChart(0u);
            }
        }

        /// <summary>
        /// Assign callback to BoldProperty changes from any source (e.g., data binding, animation, or just local value)
        /// </summary>
        /// <param name="d">Dependency object whose property value was changed</param>
        /// <param name="e">The property changed event parameters</param>
        static internal void OnBoldChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WpfFont x = (WpfFont)d;
            bool newvalue = (Boolean)e.NewValue;

            if (x.m_bBold == newvalue)
                return;

            x.m_bBold = newvalue;

            x.UpdateHeight();

            UpdateParentFonts(x);
            x.ExecPropertyChanged(x, x, 0u, null);
        }

        /// <summary>
        /// Assign callback to ItalicProperty changes from any source (e.g., data binding, animation, or just local value)
        /// </summary>
        /// <param name="d">Dependency object whose property value was changed</param>
        /// <param name="e">The property changed event parameters</param>
        static internal void OnItalicChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WpfFont x = (WpfFont)d;
            bool newvalue = (Boolean)e.NewValue;

            if (x.m_bItalic == newvalue)
                return;

            x.m_bItalic = newvalue;

            x.UpdateHeight();

            UpdateParentFonts(x);
            x.ExecPropertyChanged(x, x, 0u, null);
        }

        /// <summary>
        /// Assign callback to HeightProperty changes from any source (e.g., data binding, animation, or just local value)
        /// </summary>
        /// <param name="d">Dependency object whose property value was changed</param>
        /// <param name="e">The property changed event parameters</param>
        static internal void OnHeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WpfFont font = d as WpfFont;
            // Height is held equal to the DPI-scaled FontHeight, and any other value from binding
            // or XML loading is replaced. The reset re-enters this callback with an equal value,
            // which ends it.
            if (e.Property == HeightProperty && (double)e.NewValue != font.FontHeight)
            {
                font.SetCurrentValue(HeightProperty, (double)font.FontHeight);
            }
        }

        #endregion #region events

        #region Interface

        /// <summary>
        /// Font family name as string.
        /// </summary>
        [Description("Gets or sets font family. This is a dependency property."), TypeConverter(typeof(System.Windows.Media.FontFamilyConverter))]
        public FontFamily Family
        {
            get
            {
                return (FontFamily)GetValue(FamilyProperty);
            }
            set
            {
                SetValue(FamilyProperty, value);
            }
        }

        /// <summary>
        /// Font size in inch/96 units (DIP)
        /// </summary>
        [Description("Gets or sets font size in inch/96 units (DIP). This is a dependency property."), DefaultValue(typeof(double), "12")]
        public double Size
        {
            get
            {
                return (Double)GetValue(SizeProperty);
            }
            set
            {
                bool changed = value != m_dFontSize;
                //set directly to Size property
                InternalSize = value;
                // InternalSize has already stored the value, so OnSizeChanged returns early for
                // this call.
                SetValue(SizeProperty, value);
                if (changed)
                {
                    UpdateHeight();
                    ExecPropertyChanged(this, this, 0u, null);
                }
            }
        }

        internal double InternalSize	// property Size
        {
            get
            {
                return m_dFontSize;
            }
            set
            {
                // An equal size returns before the descriptor is written, so a new font set to 12
                // keeps a null descriptor.
                if (value == m_dFontSize)
                    return;
                // The field is written before SetCurrentValue so that the OnSizeChanged callback
                // sees no change.
                m_dFontSize = value;
                m_strSizeDescriptor = m_dFontSize.ToString("F2");
                SetCurrentValue(SizeProperty, value);
                UpdateParentFonts(this);

            }
        }

        /// <summary>
        /// Bold flag
        /// </summary>
        [Description("Gets or sets bold. This is a dependency property."), DefaultValue(false)]
        public bool Bold
        {
            get
            {
                return (bool)GetValue(BoldProperty);
            }
            set
            {
                SetValue(BoldProperty, value);
            }
        }

        /// <summary>
        /// Italic flag
        /// </summary>
        [Description("Gets or sets italic. This is a dependency property."), DefaultValue(false)]
        public bool Italic
        {
            get
            {
                return (bool)GetValue(ItalicProperty);
            }
            set
            {
                SetValue(ItalicProperty, value);
            }
        }

        internal Int32 FontHeight	// Line height of the font scaled with the DPI factor
        {
            get
            {
                // Truncates after scaling, e.g. 14 at a DPI factor of 1.25 gives 17.5, stored as
                // 17.
                return (Int32)(CalculateHeight((float)m_dFontSize) * DpiHelper.DpiYFactor);
            }
        }

        /// <summary>
        /// Must match SizeProperty's default of 12.0, or the field and the property disagree until
        /// the first size is set.
        /// </summary>
        double m_dFontSize = 12.0;	// field Size
        internal FontStyle m_fontStyle = FontStyles.Normal;
        /// <summary>
        /// Stays 1 until Construct reads the family's line spacing; it is not serialized, so
        /// construction sets it again.
        /// </summary>
        [NonSerialized] private float m_fLinespacingRatio = 1f;

        #endregion Interface

        #region Implementation

        // Conversion factor from points to DIP
        private const double PointToDip = 96f / 72f;

        private static Dictionary<string, System.Drawing.Font> m_fontCache = new Dictionary<string, System.Drawing.Font>();

        /// <summary>
        /// The values match the GDI GetDeviceCaps index constants.
        /// </summary>
        public enum DeviceCap
        {
            /// <summary>
            /// Device driver version
            /// </summary>
            DRIVERVERSION = 0,
            /// <summary>
            /// Device classification
            /// </summary>
            TECHNOLOGY = 2,
            /// <summary>
            /// Horizontal size in millimeters
            /// </summary>
            HORZSIZE = 4,
            /// <summary>
            /// Vertical size in millimeters
            /// </summary>
            VERTSIZE = 6,
            /// <summary>
            /// Horizontal width in pixels
            /// </summary>
            HORZRES = 8,
            /// <summary>
            /// Vertical height in pixels
            /// </summary>
            VERTRES = 10,
            /// <summary>
            /// Number of bits per pixel
            /// </summary>
            BITSPIXEL = 12,
            /// <summary>
            /// Number of color planes
            /// </summary>
            PLANES = 14,
            /// <summary>
            /// Number of brushes the device has
            /// </summary>
            NUMBRUSHES = 16,
            /// <summary>
            /// Number of pens the device has
            /// </summary>
            NUMPENS = 18,
            /// <summary>
            /// Number of markers the device has
            /// </summary>
            NUMMARKERS = 20,
            /// <summary>
            /// Number of fonts the device has
            /// </summary>
            NUMFONTS = 22,
            /// <summary>
            /// Number of colors the device supports
            /// </summary>
            NUMCOLORS = 24,
            /// <summary>
            /// Size required for device descriptor
            /// </summary>
            PDEVICESIZE = 26,
            /// <summary>
            /// Curve capabilities
            /// </summary>
            CURVECAPS = 28,
            /// <summary>
            /// Line capabilities
            /// </summary>
            LINECAPS = 30,
            /// <summary>
            /// Polygonal capabilities
            /// </summary>
            POLYGONALCAPS = 32,
            /// <summary>
            /// Text capabilities
            /// </summary>
            TEXTCAPS = 34,
            /// <summary>
            /// Clipping capabilities
            /// </summary>
            CLIPCAPS = 36,
            /// <summary>
            /// Bitblt capabilities
            /// </summary>
            RASTERCAPS = 38,
            /// <summary>
            /// Length of the X leg
            /// </summary>
            ASPECTX = 40,
            /// <summary>
            /// Length of the Y leg
            /// </summary>
            ASPECTY = 42,
            /// <summary>
            /// Length of the hypotenuse
            /// </summary>
            ASPECTXY = 44,
            /// <summary>
            /// Shading and Blending caps
            /// </summary>
            SHADEBLENDCAPS = 45,

            /// <summary>
            /// Logical pixels/inch in X
            /// </summary>
            LOGPIXELSX = 88,
            /// <summary>
            /// Logical pixels/inch in Y
            /// </summary>
            LOGPIXELSY = 90,

            /// <summary>
            /// Number of entries in physical palette
            /// </summary>
            SIZEPALETTE = 104,
            /// <summary>
            /// Number of reserved entries in palette
            /// </summary>
            NUMRESERVED = 106,
            /// <summary>
            /// Actual color resolution
            /// </summary>
            COLORRES = 108,

            // Printing related DeviceCaps. These replace the appropriate Escapes

            /// <summary>
            /// Physical Width in device units
            /// </summary>
            PHYSICALWIDTH = 110,
            /// <summary>
            /// Physical Height in device units
            /// </summary>
            PHYSICALHEIGHT = 111,
            /// <summary>
            /// Physical Printable Area x margin
            /// </summary>
            PHYSICALOFFSETX = 112,
            /// <summary>
            /// Physical Printable Area y margin
            /// </summary>
            PHYSICALOFFSETY = 113,
            /// <summary>
            /// Scaling factor x
            /// </summary>
            SCALINGFACTORX = 114,
            /// <summary>
            /// Scaling factor y
            /// </summary>
            SCALINGFACTORY = 115,

            /// <summary>
            /// Current vertical refresh rate of the display device (for displays only) in Hz
            /// </summary>
            VREFRESH = 116,
            /// <summary>
            /// Horizontal width of entire desktop in pixels
            /// </summary>
            DESKTOPVERTRES = 117,
            /// <summary>
            /// Vertical height of entire desktop in pixels
            /// </summary>
            DESKTOPHORZRES = 118,
            /// <summary>
            /// Preferred blt alignment
            /// </summary>
            BLTALIGNMENT = 119
        }

        // property FamilyProperty
        public static readonly DependencyProperty FamilyProperty =
            DependencyProperty.Register("Family", typeof(FontFamily), typeof(WpfFont), new PropertyMetadata(null, new PropertyChangedCallback(OnFamilyChanged)));

        // property SizeProperty
        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register("Size", typeof(double), typeof(WpfFont), new PropertyMetadata(12.0, new PropertyChangedCallback(OnSizeChanged)));

        // property BoldProperty
        public static readonly DependencyProperty BoldProperty =
            DependencyProperty.Register("Bold", typeof(bool), typeof(WpfFont), new PropertyMetadata(false, new PropertyChangedCallback(OnBoldChanged)));

        // property ItalicProperty
        public static readonly DependencyProperty ItalicProperty =
            DependencyProperty.Register("Italic", typeof(bool), typeof(WpfFont), new PropertyMetadata(false, new PropertyChangedCallback(OnItalicChanged)));

        // Required to set get correct value for Height.
        // Required property for working reading XML settings.
        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register("Height", typeof(double), typeof(WpfFont), new PropertyMetadata(24.0, new PropertyChangedCallback(OnHeightChanged)));

        // Font family. For internal use.
        private FontFamily m_ffWpfFontFamily;
        /// <summary>
        /// Mirrors BoldProperty; the callback compares against it to skip unchanged values.
        /// </summary>
        internal bool m_bBold;
        internal bool m_bItalic; // false
        /// <summary>
        /// Null until set; ToString then falls back to the numeric size.
        /// </summary>
        private string m_strSizeDescriptor; // size string for font

        #endregion Implementation
    }
}
