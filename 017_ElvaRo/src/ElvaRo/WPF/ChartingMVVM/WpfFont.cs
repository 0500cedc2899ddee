using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.SeriesY;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.Utilities;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// WPF font.
    /// </summary>
    [Serializable]
    [Description("WPF font. Converts WPF font to Winforms font.")]
    [TypeConverter(typeof(WpfFontTypeConverter))]
    public class WpfFont : ChartNode
    {
        #region WinAPI GetDeviceCaps

        /// <summary>
        /// Index values for the Win32 GetDeviceCaps call. The numbers must match the GDI constants,
        /// so entries must not be renumbered or reordered by value.
        /// </summary>
        public enum DeviceCap : int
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
            /// Number of planes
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
            /// Vertical height of entire desktop in pixels
            /// </summary>
            DESKTOPVERTRES = 117,
            /// <summary>
            /// Horizontal width of entire desktop in pixels
            /// </summary>
            DESKTOPHORZRES = 118,
            /// <summary>
            /// Preferred blt alignment
            /// </summary>
            BLTALIGNMENT = 119
        }
        #endregion

        /// <summary>
        /// Cached copy of FamilyProperty. The change callbacks compare against these fields and
        /// return early when nothing differs, so each field must be assigned before its property is
        /// pushed.
        /// </summary>
        internal System.Windows.Media.FontFamily m_ffWpfFontFamily = null;
        /// <summary>
        /// AT WPF it is DIP units (WPF Inch / 96)
        /// </summary>
        double m_dFontSize = 12;
        internal bool m_bBold = false;
        internal bool m_bItalic = false;
        internal System.Windows.FontStyle m_fontStyle = FontStyles.Normal;
        /// <summary>
        /// Text that ToString shows after the family name. Size changes write it with "f1", so
        /// 12.34 becomes "12.3". Some constructors write "f3" or a caller's string instead.
        /// </summary>
        private string m_strSizeDescriptor;

        /// <summary>
        /// Gets or sets font family.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets font family. This is a dependency property.")]  
        [TypeConverter(typeof(FontFamilyConverter))]
        public System.Windows.Media.FontFamily Family 
        {
            get {return (System.Windows.Media.FontFamily)GetValue(FamilyProperty);}
            set
            {
                // SetValue runs OnFontFamilyChanged first. The broadcast below still goes out when
                // the value did not change.
                SetValue(FamilyProperty,value);
                BroadcastPropertyChanged(this, this, (UInt32)PropertyID.PropertyValue);                
            }
        }
        private static void OnFontFamilyChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            WpfFont wf = (WpfFont)depObj;
            System.Windows.Media.FontFamily newFontFamily = (System.Windows.Media.FontFamily)args.NewValue;

            // Returns early only for the same non-null family. A null always falls through so that
            // Construct2 can put in the default family.
            if(wf.m_ffWpfFontFamily == newFontFamily &&  newFontFamily != null) return;

            wf.m_ffWpfFontFamily = newFontFamily;

            // Construct2 stores the default in the field before pushing it to FamilyProperty. The
            // callback it re-enters therefore sees an equal non-null family and returns at once.
            if(wf.m_ffWpfFontFamily == null) wf.Construct2();

            wf.ApplyHeightToWPFHeight();

            WpfFont_ChangeProps(wf);
            wf.AxisTitleNeedRecalculateSize();

        }
        /// <summary>
        /// Gets or sets font size in inch/96 units (DIP). 
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets font size in inch/96 units (DIP). This is a dependency property.")]  
        public double Size
        {
            get {return (double)GetValue(SizeProperty);}
            set 
            {
                // SizeInternal stores the field before it pushes SizeProperty. OnFontSizeChanged
                // then finds the value already stored and returns, so the owner refresh and
                // broadcast here come from SizeInternal.
                SizeInternal = value;
                SetValue(SizeProperty,value);
            }
        }

        /// <summary>
        /// Sets the size without relying on the dependency property callback. An equal value
        /// returns with no refresh and no broadcast. Otherwise the size descriptor is reset to one
        /// decimal.
        /// </summary>
        internal double SizeInternal { get { return m_dFontSize; }
            set {
            if(value == this.m_dFontSize)return;
            this.m_dFontSize = value;
            this.m_strSizeDescriptor = this.m_dFontSize.ToString("f1");
            this.SetCurrentValue(SizeProperty, value);
            this.ApplyHeightToWPFHeight();
            WpfFont_ChangeProps(this);
            this.AxisTitleNeedRecalculateSize();
            BroadcastPropertyChanged(this, this, (UInt32)PropertyID.PropertyValue);
        }
        }
        private static void OnFontSizeChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            WpfFont wf = (WpfFont)depObj;
            double dSize = (double)args.NewValue;

            // Stops the second pass when the change came through SizeInternal, which has already
            // stored the value and refreshed the owner.
            if (wf.m_dFontSize == dSize) return;
            wf.m_dFontSize = dSize;
            wf.ApplyHeightToWPFHeight();
            wf.m_strSizeDescriptor = dSize.ToString("f1");
            WpfFont_ChangeProps(wf);
            wf.AxisTitleNeedRecalculateSize();

        }
        
        /// <summary>
        /// Pushes a font change to the object that owns this font. Only the first matching owner
        /// type is handled, so the order of the type checks matters. With no owner, or an unlisted
        /// one, nothing happens. Each branch re-clones the owner's font copies and clears its
        /// cached measurements so the next layout measures again.
        /// </summary>
        private static void WpfFont_ChangeProps(WpfFont wf)
        {
            if (wf.m_ownerNode is ElvaRo.WPF.ChartingMVVM.Titles.TitleBase)
            {
                TitleBase tb = wf.m_ownerNode as TitleBase;
                // Takes a fresh snapshot of the title's referenced font so later drawing uses the
                // new values.
                tb.WPFFontOld = tb.m_fontRef.CloneFont();
                // A size of -1, -1 marks the title as not yet measured.
                tb.m_szMeasuredSizeMaximum = new ElvaRo.RenderingDefinitions.SizeFloat(-1, -1);
                tb.m_rectLocationAndAppliedFont = ElvaRo.RenderingDefinitions.RectangleRD.Empty;

                // Each value label of a bar series caches its own rectangle and font, so every one
                // of them is cleared.
                if (tb.m_ownerNode is BarSeries)
                {
                    BarSeries bs = tb.m_ownerNode as BarSeries;
                    if (bs.m_aValues != null)
                    {
                        int arrayLength = bs.m_aValues.Length;
                        for (int index = 0; index < arrayLength; index++)
                        {
                            bs.m_aValues[index].m_rectLocationAndAppliedFont = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                        }
                    }
                }
                else if (tb is ChartTitle)
                {
                    ChartTitle ct = tb as ChartTitle;
                    // Clears the cached largest title size so it is measured again with the new
                    // font.
                    if (ct.m_ownerNode is LanneRen)
                    {
                        (ct.m_ownerNode as LanneRen).m_ctMaxMeasuredTitleSize = null;                    
                    }
                }
            }
            else if (wf.m_ownerNode is AxisBase)
            {
                AxisBase axisBase = wf.m_ownerNode as AxisBase;
                axisBase.m_labelsFont = axisBase.m_labelsFontRef.CloneFont();
                // -1 marks the label height as unknown, which forces the labels to be measured
                // again.
                axisBase.m_fLabelsMaximumHeight = -1;
            }
            else if (wf.m_ownerNode is AxisPolarBase)
            {
                AxisPolarBase axisPolarBase = wf.m_ownerNode as AxisPolarBase;
                axisPolarBase.m_labelsFont = axisPolarBase.m_labelsFontRef.CloneFont();
                // A polar view keeps drawing data for axes and the legend. It is freed and the
                // draw status is reset so those parts are rebuilt with the new font.
                if (axisPolarBase.m_ownerNode is ViewPolar)
                {
                    ViewPolar vp = axisPolarBase.m_ownerNode as ViewPolar;
                    vp.FreeDrawDataAxisPolarLogical();
                    vp.FreeDrawDataLegendBox();
                    vp.FreeDrawDataAxisPolarAngularEtc(false);
                    vp.DrawDataStatusAxisPolarEtc = DrawEventNumber.Event0;
                }
            }
            else if (wf.m_ownerNode is Annotations.AnnotationTextStyle)
            {
                Annotations.AnnotationTextStyle part = wf.m_ownerNode as Annotations.AnnotationTextStyle;
                part.WPFFontOld = part.m_fontRef.CloneFont();
                if (part.m_ownerNode is Annotations.AnnotationBase)
                {
                    (part.m_ownerNode as Annotations.AnnotationBase).FreeDrawData(DrawEventNumber.Event0);
                }
            }
            else if (wf.m_ownerNode is LegendBoxBase)
            {
                LegendBoxBase legendBox = wf.m_ownerNode as LegendBoxBase;                
                // A legend holds several separate fonts, and all of them are re-cloned whichever
                // one changed.
                legendBox.m_fontSeriesTitle = legendBox.m_fontSeriesTitleRef.CloneFont();
                legendBox.m_fontUnitsText = legendBox.m_fontUnitsTextRef.CloneFont();
                legendBox.m_fontValueText = legendBox.m_fontValueTextRef.CloneFont();

                if (wf.m_ownerNode is LegendBoxXY)
                {
                    LegendBoxXY lbxy = wf.m_ownerNode as LegendBoxXY;
                    lbxy.m_fontCategory = lbxy.m_fontCategoryRef.CloneFont();
                }
                else if (wf.m_ownerNode is LegendBox3D)
                {
                    LegendBox3D lb3d = wf.m_ownerNode as LegendBox3D;
                    lb3d.m_fontCategory = lb3d.m_fontCategoryRef.CloneFont();
                }
                else if (wf.m_ownerNode is LegendBoxPolar)
                {
                    LegendBoxPolar lbpolar = wf.m_ownerNode as LegendBoxPolar;
                    lbpolar.m_fontCategory = lbpolar.m_fontCategoryRef.CloneFont();
                }
                // Legend draw data in the view is freed so the legend is laid out again.
                if (legendBox.m_ownerNode is ViewBase)
                {
                    (legendBox.m_ownerNode as ViewBase).FreeDrawDataLegendBox();
                }
            }
            else if (wf.m_ownerNode is DataCursor.ResultTable)
            {
                DataCursor.ResultTable rt = wf.m_ownerNode as DataCursor.ResultTable;
                rt.m_titleFontWPF = rt.m_titleFont.CloneFont();
                rt.m_dataRowFontWPF = rt.m_dataRowFont.CloneFont();
            }
            else if (wf.m_ownerNode is DataCursor.DataCursor)
            {
                DataCursor.DataCursor dCursor = wf.m_ownerNode as DataCursor.DataCursor;
                dCursor.m_labelFontWPF = dCursor.m_labelFont.CloneFont();
            }
            else if (wf.m_ownerNode is CustomMessageOptions)
            {
                CustomMessageOptions cmo = wf.m_ownerNode as CustomMessageOptions;
                // This owner takes a clone of this font directly, not of a referenced font.
                cmo.m_fontWPF = wf.CloneFont();
            }
        }

        /// <summary>
        /// Gets or sets bold.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets bold. This is a dependency property.")]  
        public bool Bold
        {
            get {return (bool)GetValue(BoldProperty);}
            set
            {
                SetValue(BoldProperty,value);
                BroadcastPropertyChanged(this, this, (UInt32)PropertyID.PropertyValue);
            }
        }


        private static void OnBoldChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            WpfFont wf = (WpfFont)depObj;
            bool bBold = (bool)args.NewValue;

            // Returns early when the constructors have already stored the field before setting
            // BoldProperty.
            if (wf.m_bBold == bBold) return;
            wf.m_bBold = bBold;           
            wf.ApplyHeightToWPFHeight();

            WpfFont_ChangeProps(wf);
            wf.AxisTitleNeedRecalculateSize();

        }

        /// <summary>
        /// Gets or sets italic.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets italic. This is a dependency property.")]  
        public bool Italic
        {
            get {return (bool)GetValue(ItalicProperty);}
            set
            {
                SetValue(ItalicProperty,value);
                BroadcastPropertyChanged(this, this, (UInt32)PropertyID.PropertyValue);                
            }
        }

        private static void OnItalicChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            WpfFont wf = (WpfFont)depObj;
            bool bItalic = (bool)args.NewValue;

            // Returns early when the constructors have already stored the field before setting
            // ItalicProperty.
            if (wf.m_bItalic == bItalic) return;
            wf.m_bItalic = bItalic;            
            wf.ApplyHeightToWPFHeight();           
            WpfFont_ChangeProps(wf);            
            wf.AxisTitleNeedRecalculateSize();
        }



        public WpfFont()
        {
            this.Construct();
        }
        /// <summary>
        /// With a size of 12, SizeInternal returns early because 12 is the starting value. The
        /// descriptor then stays null and ToString falls back to "f1".
        /// </summary>
        public WpfFont(double size)
        {
            SizeInternal = size;
            this.SetCurrentValue(SizeProperty, size);
            this.Construct();
        }

        /// <summary>
        /// The family field is assigned before FamilyProperty, so the callback returns early.
        /// Construct then reads line spacing from this family.
        /// </summary>
        public WpfFont(string family, double size)
        {
            this.m_ffWpfFontFamily = new System.Windows.Media.FontFamily(family);
            this.SetCurrentValue(FamilyProperty, this.m_ffWpfFontFamily);
            SizeInternal = size;
            Construct();
        }
        /// <summary>
        /// strSize replaces the descriptor that SizeInternal wrote. Bold and italic are stored in
        /// their fields first so that their callbacks return early.
        /// </summary>
        public WpfFont(string family, double size, string strSize, bool bold, bool italics)
        {
            this.m_ffWpfFontFamily = new System.Windows.Media.FontFamily(family);
            this.SetCurrentValue(FamilyProperty, this.m_ffWpfFontFamily);
            SizeInternal = size;
            m_strSizeDescriptor = strSize;
            m_bBold = bold;
            m_bItalic = italics;
            this.SetCurrentValue(BoldProperty, m_bBold);
            this.SetCurrentValue(ItalicProperty, m_bItalic);
            Construct();
            this.SetCurrentValue(FamilyProperty, this.m_ffWpfFontFamily);
        }
        public WpfFont(string family, double size, bool bold, bool italics)
        {
            this.m_ffWpfFontFamily = new System.Windows.Media.FontFamily(family);
            this.SetCurrentValue(FamilyProperty, this.m_ffWpfFontFamily);
            SizeInternal = size;
            // Three decimals, so a size of 10 gives "10.000".
            m_strSizeDescriptor = size.ToString("f3");
            m_bBold = bold;
            m_bItalic = italics;
            this.SetCurrentValue(BoldProperty, m_bBold);
            this.SetCurrentValue(ItalicProperty, m_bItalic);
            Construct();
            this.SetCurrentValue(FamilyProperty, this.m_ffWpfFontFamily);
        }

        public WpfFont(string fontFamily)
        {
            this.m_ffWpfFontFamily = new System.Windows.Media.FontFamily(fontFamily);
            this.SetCurrentValue(FamilyProperty, this.m_ffWpfFontFamily);
            Construct();
        }

        /// <summary>
        /// Treats emSize as points and converts it to DIP with the factor 96/72. For example, 9 pt
        /// gives about 12.0 DIP; the float factor 1.3333334 leaves a tiny excess.
        /// </summary>
        public WpfFont(System.Drawing.FontFamily family, double emSize, System.Drawing.FontStyle fontStyle)
        {
            m_ffWpfFontFamily = new System.Windows.Media.FontFamily(family.Name);
            this.SetCurrentValue(FamilyProperty, m_ffWpfFontFamily);
            SizeInternal = emSize * (double)(1.0f / 0.75f);
            m_bBold = fontStyle.HasFlag(System.Drawing.FontStyle.Bold);
            m_bItalic = fontStyle.HasFlag(System.Drawing.FontStyle.Italic);
            this.SetCurrentValue(BoldProperty, m_bBold);
            this.SetCurrentValue(ItalicProperty, m_bItalic);
            m_fontStyle = m_bItalic ? FontStyles.Italic : FontStyles.Normal;
            Construct();   
        }

        /// <summary>
        /// Size is converted from points to DIP in the same way as in the constructor above.
        /// </summary>
        public WpfFont(System.Drawing.Font font)
        {
            m_ffWpfFontFamily = new System.Windows.Media.FontFamily(font.FontFamily.Name);
            this.SetCurrentValue(FamilyProperty, m_ffWpfFontFamily);
            SizeInternal = font.Size * (double)(1.0f / 0.75f);
            m_bBold = font.Bold;
            m_bItalic = font.Italic;
            this.SetCurrentValue(BoldProperty, m_bBold);
            this.SetCurrentValue(ItalicProperty, m_bItalic);
            Construct();
        }

        public WpfFont(IChartNode owner)
            : base(owner)
        {
            Construct();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }


        /// <summary>
        /// Puts in "Segoe UI" whenever no family is set. After construction the family field is
        /// therefore never null, which ToString relies on.
        /// </summary>
        private void Construct2()
        {
            if (this.m_ffWpfFontFamily == null)
            {
                this.m_ffWpfFontFamily = new System.Windows.Media.FontFamily("Segoe UI");
                this.SetCurrentValue(FamilyProperty, this.m_ffWpfFontFamily);
            }
        }

        /// <summary>
        /// Line spacing is read from the family present at this moment. Constructors therefore
        /// assign the family before calling this.
        /// </summary>
        protected virtual void Construct()
        {
                Construct2();

                float fLineSpacing = (float)(m_ffWpfFontFamily.LineSpacing);
                m_fWpfLineSpacing = fLineSpacing;
                ApplyHeightToWPFHeight();           
        }

        /// <summary>
        /// Square appliance of #!WPF_LS.
        /// </summary>
        internal void ApplyHeightToWPFHeight()
        {
            // Height is the size times the line spacing, rounded. For example, size 12 with line
            // spacing 1.33 gives 16. The callback on HeightProperty then replaces that value with
            // HeightInPixels.
            float fFontGeometrySize = (float)this.m_dFontSize;
            float fCalibratedHeight = ApplyWPF_LS(fFontGeometrySize);
            this.SetCurrentValue(HeightProperty, (double)fCalibratedHeight);
            // WPF is not designed to process fonts in such way. But used, since
            // font geometry must match to an amount of pixels on the screen.
        }

        [NonSerialized]
        private float m_fWpfLineSpacing = 1.0f;

        /// <summary>
        /// Returns --as float-- of the desired height of text for WPF.
        /// </summary>
        private float ApplyWPF_LS(float fGlyphHeight)
        {
            // Adding 0.5 and casting to int rounds to the nearest whole number for positive
            // values, so 15.96 gives 16 and 15.4 gives 15. Negative values are truncated toward
            // zero. The result is a whole number returned as a float.
            return (int)(fGlyphHeight * m_fWpfLineSpacing + 0.5f);
        }

        public override string ToString()
        {
            // Uses the stored descriptor when there is one, and otherwise the size with one
            // decimal, for example "Segoe UI, 12.0".
            if (m_strSizeDescriptor != null) return this.m_ffWpfFontFamily.ToString() + ", " + m_strSizeDescriptor;
            else return this.m_ffWpfFontFamily.ToString() + ", " + m_dFontSize.ToString("f1");
        }

        #region Freezable

        /// <summary>
        /// Freezable interface implementation
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            // Freezable cloning starts from this default instance and then copies the dependency
            // property values into it, which runs the change callbacks above.
            return new WpfFont();
        }

        #endregion

        #region WPF Properties

        public static readonly DependencyProperty FamilyProperty = DependencyProperty.Register("Family",
            typeof(System.Windows.Media.FontFamily), typeof(WpfFont), new PropertyMetadata(null, OnFontFamilyChanged));

        /// <summary>
        /// The default 12 must equal the starting value of m_dFontSize. Otherwise the early-return
        /// comparisons in the callbacks would disagree with the property.
        /// </summary>
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size", typeof(double)
            , typeof(WpfFont), new PropertyMetadata((double)12, OnFontSizeChanged));

        public static readonly DependencyProperty BoldProperty = DependencyProperty.Register("Bold", typeof(bool)
            , typeof(WpfFont), new PropertyMetadata(false, OnBoldChanged));

        public static readonly DependencyProperty ItalicProperty = DependencyProperty.Register("Italic", typeof(bool)
            , typeof(WpfFont), new PropertyMetadata(false, OnItalicChanged));

        /// <summary>
        /// The default 24 never lasts, because construction sets Height through
        /// ApplyHeightToWPFHeight.
        /// </summary>
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double)
            , typeof(WpfFont), new PropertyMetadata((double)24, OnHeightDependencyPropertyChanged));

        /// <summary>
        /// Rounded height times the vertical DPI factor, truncated to int. For example, 16 at
        /// factor 1.5 gives 24, and 15 at factor 1.25 gives 18 (18.75 truncated).
        /// </summary>
        internal int HeightInPixels
        {
            get
            {
                return (int)(ApplyWPF_LS((float)m_dFontSize) * DpiHelper.DpiYFactor);
            }
        }

        /// <summary>
        /// Pins Height to HeightInPixels. Any other value is overwritten, and the re-entrant call
        /// finds the values equal and stops, so this does not loop.
        /// </summary>
        private static void OnHeightDependencyPropertyChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            WpfFont wf = depObj as WpfFont;
            // Next code fixes a HORRIBLE SIDE EFFECT of hot-fix 10.3, which supposedly was to make LegendBoxControl and 
            // its descendants autosize on creation. This hot-fix has caused such a rendering performance bug, that it is
            // not a surprise at all that a person requires performance fix ASAP.
            if (args.Property == HeightProperty && (double)args.NewValue != wf.HeightInPixels)
            {
                // Do not let anyone change HeightInPixels in this manner!
                wf.SetCurrentValue(HeightProperty, (double)wf.HeightInPixels);
            }
            // ^ This is a mediocre fix to fix performance bug introduced with WPF patch 10.3.
        }
        #endregion


        #region Static methods


        private static Dictionary<string, System.Drawing.Font> m_fontCache = new Dictionary<string, System.Drawing.Font>();

        #endregion
    }
}
