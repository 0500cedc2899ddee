using System.ComponentModel;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.RenderingDefinitions;
using System.Windows;
using System;

namespace ElvaRo.WPF.Charting.Titles
{
    /// <summary>
    /// Round axis title class.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Round axes title.")]
    public class RoundAxisTitle : BorderedFilledTitle
    {
        //---------------------------------- VARIABLES

        #region --- [public MEMBER VARIABLES] ---

        public static readonly DependencyProperty VerticalAlignProperty = DependencyProperty.Register(
            nameof(VerticalAlign),
            typeof(AlignmentVertical),
            typeof(RoundAxisTitle),
            new PropertyMetadata(AlignmentVertical.Center, new PropertyChangedCallback(OnVerticalAlignChanged)));

        /// <summary>
        /// The default of 40 must match m_iDistanceFromAxis and the DefaultValue attribute. The
        /// callback writes the field only when the value differs from it.
        /// </summary>
        public static readonly DependencyProperty DistanceToAxisProperty = DependencyProperty.Register(
            nameof(DistanceToAxis),
            typeof(int),
            typeof(RoundAxisTitle),
            new PropertyMetadata(40, new PropertyChangedCallback(OnDistanceToAxisChanged)));
        /// <summary>
        /// Defaults come from the constants below so that the metadata and the DefaultValue
        /// attributes stay aligned. The m_iRadialOffsetPercentage initializer of 50 must match as
        /// well. No range check is applied.
        /// </summary>
        public static readonly DependencyProperty RadialOffsetPercentageProperty = DependencyProperty.Register(
            nameof(RadialOffsetPercentage),
            typeof(int),
            typeof(RoundAxisTitle),
            new PropertyMetadata(DefaultRadialOffsetPercentage, new PropertyChangedCallback(OnRadialOffsetPercentageChanged)));
        public static readonly DependencyProperty RadialOffsetPixelsProperty = DependencyProperty.Register(
            nameof(RadialOffsetPixels),
            typeof(int),
            typeof(RoundAxisTitle),
            new PropertyMetadata(DefaultRadialOffsetPixels, new PropertyChangedCallback(OnRadialOffsetPixelsChanged)));

        /// <summary>
        /// Create default Round axis title.
        /// </summary>
        public RoundAxisTitle() { }

        #endregion --- [public MEMBER VARIABLES] ---

        #region --- [internal MEMBER VARIABLES] ---
        /// <summary>
        /// This field has no initializer and starts at 0, which matches DefaultRadialOffsetPixels.
        /// </summary>
        internal int m_iRadialOffsetPixels;
        /// <summary>
        /// Rotation in degrees used by IsPositionOver. A value of 0 skips the rotation step.
        /// </summary>
        internal double m_dDrawAngle;
        internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Center;
        internal int m_iDistanceFromAxis = 40;
        internal int m_iRadialOffsetPercentage = 50;

        #endregion --- [internal MEMBER VARIABLES] ---

        #region --- [private MEMBER VARIABLES] ---
        [NonSerialized]
        private const int DefaultRadialOffsetPercentage = 50;
        [NonSerialized]
        private const int DefaultRadialOffsetPixels = 0;
        #endregion --- [private MEMBER VARIABLES] ---

        #region --- [MISC. FUNCTIONS] ---
        /// <summary>
        /// Create Round axis title with given owner.
        /// </summary>
        /// <param name="owner">Title owner.</param>
        public RoundAxisTitle(IChartNode owner) : base(owner)
        {
        }

        internal RoundAxisTitle(IChartNode owner, FontUsage fiFontInfo) : base(owner, fiFontInfo)
        {
        }

        /// <summary>
        /// Hit test against anbzg, with edges inclusive. When a draw angle is set, the point is
        /// first turned by m_dDrawAngle about the rectangle centre, so the test runs against the
        /// unrotated rectangle.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // With useDIP, the coordinates are converted by UserInteractiveObject.amzci before any
            // other step.
            if(useDIP)
                UserInteractiveObject.ConvertIntPairToPx(ref x, ref y);

            if (m_dDrawAngle != 0)
            {
                // The centre is kept as a float. For example, Left 0 and Right 101 give 50.5.
                float cx = (m_rectDraw.Left + m_rectDraw.Right) / 2f, cy = (m_rectDraw.Top + m_rectDraw.Bottom) / 2f;
                PointFloat p = MathRoutines.Rotate(new PointFloat(x - cx, y - cy), MathRoutines.DegreesAsRadians(m_dDrawAngle));
                // The casts truncate toward zero, so a rotated coordinate of 12.9 is tested as 12.
                x = (int)(p.X + cx);
                y = (int)(p.Y + cy);
            }
            // An empty rectangle never matches, even for a point on its bounds.
            if (m_rectDraw != RectangleRD.Empty && m_rectDraw.Left <= x && x <= m_rectDraw.Right && m_rectDraw.Top <= y && y <= m_rectDraw.Bottom)
                return true;
            
            return false;
        }


        //---------------------------------- EXPORT METHODS
        public override string ToString()
        {
            return "";
        }
        #endregion --- [MISC. FUNCTIONS] ---

        #region --- [Public PROPERTIES] ---
        /// <summary>
        /// Gets or sets vertical alignment.
        /// </summary>
        [Description("Gets or sets vertical alignment. This is a dependency property.")]
        [DefaultValue(AlignmentVertical.Center)]
        public AlignmentVertical VerticalAlign
        {
            get
            {
                return (AlignmentVertical)GetValue(VerticalAlignProperty);
            }
            set
            {
                SetValue(VerticalAlignProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets title distance from axis line.
        /// </summary>
        [Description("Gets or sets title distance from axis line. This is a dependency property.")]
        [DefaultValue(40)]
        public int DistanceToAxis
        {
            get
            {
                return (int)GetValue(DistanceToAxisProperty);
            }
            set
            {
                SetValue(DistanceToAxisProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets radial offset of title as percentage. 0 = axis begin, 100 = axis end.
        /// </summary>
        [Description("Gets or sets radial offset of title as percentage. 0 = axis begin, 100 = axis end. This is a dependency property.")]
        [DefaultValue(50)]
        public int RadialOffsetPercentage
        {
            get
            {
                return (int)GetValue(RadialOffsetPercentageProperty);
            }
            set
            {
                SetValue(RadialOffsetPercentageProperty, value);
            }
        }

        /// <summary>
        /// Radial offset of title as pixels. Offset direction can be changed with VerticalAlignment 'Top' (positve offset is anti-clockwise) and 'Bottom' (positive offset is clockwise)
        /// </summary>
        [Description("Radial offset of title as percentage. 0 = axis begin, 100 = axis end.")]
        [DefaultValue(0)]
        public int RadialOffsetPixels
        {
            get
            {
                return (int)GetValue(RadialOffsetPixelsProperty);
            }
            set
            {
                SetValue(RadialOffsetPixelsProperty, value);
            }
        }
        #endregion --- [Public PROPERTIES] ---

        #region --- [DP Handlers] ---
        internal static void OnVerticalAlignChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var g = (RoundAxisTitle)d;
            var nextValue = (AlignmentVertical)e.NewValue;
            // Returns early when the value is unchanged, so no redundant amxoy call is made.
            if (g.m_enumVertAlign == nextValue)
                return;

            g.m_enumVertAlign = nextValue;
            g.SetProperty(0, null);
        }

        internal static void OnDistanceToAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var g = (RoundAxisTitle)d;
            var nextValue = (int)e.NewValue;
            if (g.m_iDistanceFromAxis == nextValue)
                return;

            g.m_iDistanceFromAxis = nextValue;
            g.SetProperty(0, null);
        }

        internal static void OnRadialOffsetPercentageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var g = (RoundAxisTitle)d;
            var nextValue = (int)e.NewValue;
            if (g.m_iRadialOffsetPercentage == nextValue)
                return;

            g.m_iRadialOffsetPercentage = nextValue;
            g.SetProperty(0, null);
        }

        internal static void OnRadialOffsetPixelsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var g = (RoundAxisTitle)d;
            var nextValue = (int)e.NewValue;
            // Returns early when the value is unchanged. The field is what the rest of the class
            // reads, so it must be written before amxoy.
            if (g.m_iRadialOffsetPixels == nextValue)
                return;

            g.m_iRadialOffsetPixels = nextValue;
            g.SetProperty(0, null);
        }
        #endregion

        #region --- Freezable ---

        protected override Freezable CreateInstanceCore()
        {
            // Freezable clones start from the parameterless constructor, which passes no owner.
            return new RoundAxisTitle();
        }

        #endregion
    }
}
