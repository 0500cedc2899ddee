using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.Charting.Titles
{
    //Event marker title. Shows text near an event marker.
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(GeneralTypeConverter))]
    [System.ComponentModel.Description("Event marker title. Shows text near an event marker.")]
    public class EventMarkerTitle : BorderedFilledTitle
    {
        #region DP VerticalAlignProperty
        public static readonly DependencyProperty VerticalAlignProperty =
            DependencyProperty.Register("VerticalAlign", typeof(AlignmentVertical), typeof(EventMarkerTitle),
            new PropertyMetadata(AlignmentVertical.Bottom,      
            new PropertyChangedCallback(OnVerticalAlignPropertyChanged)));

        /// <summary>
        /// Kept equal to the registered default Bottom, because the callback compares new values
        /// against this field.
        /// </summary>
        internal AlignmentVertical m_enumVertAlign = AlignmentVertical.Bottom;
        #endregion

        #region DP HorizontalAlignProperty
        public static readonly DependencyProperty HorizontalAlignProperty =
            DependencyProperty.Register("HorizontalAlign", typeof(AlignmentHorizontal), typeof(EventMarkerTitle),
            new PropertyMetadata(AlignmentHorizontal.Center,         
            new PropertyChangedCallback(OnHorizontalAlignPropertyChanged)));

        /// <summary>
        /// Kept equal to the registered default Center for the same equality check.
        /// </summary>
        internal AlignmentHorizontal m_enumHorizAlign = AlignmentHorizontal.Center;
        #endregion

        #region DP DistanceProperty
        public static readonly DependencyProperty DistanceProperty =
            DependencyProperty.Register("Distance", typeof(int), typeof(EventMarkerTitle),
            new PropertyMetadata(2,
            new PropertyChangedCallback(OnDistancePropertyChanged)));

        /// <summary>
        /// Kept equal to the registered default 2 for the same equality check.
        /// </summary>
        internal int m_iDistance = 2;
        #endregion

       #region Serialization
        //EventMarkerTitle is serializable.
        #endregion

        #region Constructors, destructor
        //Constructor. Parameterless version.
        public EventMarkerTitle()
            : this(null, FontUsage.Default)
        {
        }

        //Constructor
        public EventMarkerTitle(IChartNode owner)
            : this(owner, FontUsage.Default)
        {
        }

        //Internal constructor.
        internal EventMarkerTitle(IChartNode _owner, FontUsage _type)
            : base(_owner, _type)
        {
            // Rebuilds the font from m_fontUI and round-trips m_color so that m_colorUI matches
            // it. The public constructor that takes text and styling does not run these steps.
            ChartTools.SetColorRD(ref m_color, m_color, ref m_colorUI);
        }

        //Create shadow
        protected override void CreateShadow()
        {
            // Event marker titles start with no text shadow.
            base.CreateShadow();
            m_shadow.m_style = TextShadowStyle.Off;
            m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_shadow.m_style);
        }

        //Constructor
        public EventMarkerTitle(IChartNode owner, string text, AlignmentHorizontal horizAlign,
            AlignmentVertical vertAlign, WpfFont font, Color color, double angle, int distance, 
            TextShadow shadow)
            : base(owner)
        {
            // This goes through base(owner), so FontUsage.BorderedFilledTitle is passed down
            // and the internal constructor above is skipped.
            m_strTitleText = text;
            m_enumVertAlign = vertAlign;
            m_enumHorizAlign = horizAlign;

            if (m_fontRef != null) m_fontRef.Dispose();
            m_fontRef = font;
            m_font = font.ToSharedFont();
            m_dAngle = angle;
            // The previous shadow is disposed unless it is the one passed in. shadow may be null,
            // which leaves the title without one; otherwise this title becomes its owner after the
            // values are published.
            if (m_shadow != null && m_shadow != shadow)
                m_shadow.Dispose();
            m_shadow = shadow;
            m_iDistance = distance;
            ChartTools.SetColorRD(ref m_color, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(color), ref m_colorUI);

            //Do not remove
            SetCurrentValue(TextProperty, m_strTitleText);
            // The fields were set first, so the VerticalAlign, HorizontalAlign and Distance
            // callbacks see equal values and report no change.
            SetCurrentValue(VerticalAlignProperty, m_enumVertAlign);
            SetCurrentValue(HorizontalAlignProperty, m_enumHorizAlign);

            SetCurrentValue(FontProperty, m_fontRef);
            SetCurrentValue(ColorProperty, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_color));
            SetCurrentValue(AngleProperty, m_dAngle);
            SetCurrentValue(ShadowProperty, m_shadow);

            SetCurrentValue(DistanceProperty, m_iDistance);
            //Do not remove

            if (m_shadow != null)
                m_shadow.SetNewParent(this);
        }
        #endregion

        #region Callbacks

        //OnVerticalAlignPropertyChanged
        //Invoked when VerticalAlign DP has changed
        internal static void OnVerticalAlignPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EventMarkerTitle _this = (EventMarkerTitle)d;
            AlignmentVertical value = (AlignmentVertical)e.NewValue;

            if (_this.m_enumVertAlign == value) return;

            _this.m_enumVertAlign = value;
            // Alignment and distance changes report OK without clearing m_bColorCached.
            _this.SetProperty(0, null);
        }

        //OnHorizontalAlignPropertyChanged
        //Invoked when HorizontalAlign DP has changed
        internal static void OnHorizontalAlignPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EventMarkerTitle _this = (EventMarkerTitle)d;
            AlignmentHorizontal value = (AlignmentHorizontal)e.NewValue;

            if (_this.m_enumHorizAlign == value) return;

            _this.m_enumHorizAlign = value;
            _this.SetProperty(0, null);
        }

        //OnDistancePropertyChanged
        //Invoked when Distance DP has changed
        internal static void OnDistancePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EventMarkerTitle _this = (EventMarkerTitle)d;
            int value = (int)e.NewValue;

            // Distance is stored as given, and the shown code enforces no range.
            if (_this.m_iDistance == value) return;

            _this.m_iDistance = value;
            _this.SetProperty(0, null);
        }
        #endregion

        #region Properties

        //Vertical alignment. This is a dependency property.
        [System.ComponentModel.Description("Gets or sets vertical alignment. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(AlignmentVertical.Bottom)]
        public AlignmentVertical VerticalAlign
        {
            get { return (AlignmentVertical)GetValue(VerticalAlignProperty); }
            set { SetValue(VerticalAlignProperty, value); }
        }

        //Horizontal alignment. This is a dependency property.
        [System.ComponentModel.Description("Gets or sets horizontal alignment. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(AlignmentHorizontal.Center)]
        public AlignmentHorizontal HorizontalAlign
        {
            get { return (AlignmentHorizontal)GetValue(HorizontalAlignProperty); }
            set { SetValue(HorizontalAlignProperty, value); }
        }

        //Distance from symbol. This is a dependency property.
        [System.ComponentModel.Description("Gets or sets text distance from symbol. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(2)]
        public int Distance
        {
            get { return (int)GetValue(DistanceProperty); }
            set { SetValue(DistanceProperty, value); }
        }
        #endregion

        #region CreateInstanceCore
        //From Freezable.
        protected override Freezable CreateInstanceCore()
        {
            return new EventMarkerTitle();
        }
        #endregion
    }
}
