// CustomMessageOptions. Helpers by their plain names (ChartNode.RegisterDependencyProperty, InternalExtensions.ToSharedFont/ToPlatFont, DefaultFonts.Create, SharedFont, FontUsage); colours are System.Drawing.Color.
// Its font is a System.Drawing.Font (as TitleBase's m_fontRef: SharedFont through ChartExtensions.ToFontInfo/ToFont); the WPF font type does not load under Mono.
using ColorConverter = System.Windows.Media.ColorConverter;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;
using System;
using ElvaRo.WPF.BindableCharting;
// The WinForms UI colour (the chart converts it with ChartExtensions.ColorToRD).
using Color = System.Drawing.Color;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    ///     Options for rendering custom messages (colors and font size).
    /// </summary>
    [Serializable]
    [Description("Options for rendering custom messages (colors and font size).")]
    public class CustomMessageOptions : ChartNode
    {
        /// <summary>
        ///     Register ForegroundColor as a dependency property.
        /// </summary>
        public static readonly DependencyProperty ForegroundColorProperty =
            DependencyProperty.Register("ForegroundColor", typeof(Color), typeof(CustomMessageOptions), new PropertyMetadata(Color.Black, new PropertyChangedCallback(OnForegroundColorChanged)));

        /// <summary>
        ///     Register BackgroundColor as a dependency property.
        /// </summary>
        public static readonly DependencyProperty BackgroundColorProperty =
            DependencyProperty.Register("BackgroundColor", typeof(Color), typeof(CustomMessageOptions), new PropertyMetadata(Color.White, new PropertyChangedCallback(OnBackgroundColorChanged)));

        /// <summary>
        ///     Register Font as a dependency property.
        /// </summary>
        public static readonly DependencyProperty FontProperty =
            RegisterDependencyProperty<System.Drawing.Font, CustomMessageOptions>("Font", null, new PropertyChangedCallback(OnFontChanged), null, null);

        /// <summary>
        ///     Register SetChartMessageAsCustomMessage as a dependency property.
        /// </summary>
        public static readonly DependencyProperty SetChartMessageAsCustomMessageProperty =
            DependencyProperty.Register("SetChartMessageAsCustomMessage", typeof(bool), typeof(CustomMessageOptions), new PropertyMetadata(true, new PropertyChangedCallback(OnSetChartMessageAsCustomMessageChanged)));

        /// <summary>
        ///     Register CustomMessageSeverity as a dependency property.
        /// </summary>
        public static readonly DependencyProperty CustomMessageSeverityProperty =
            DependencyProperty.Register("CustomMessageSeverity", typeof(MessageSeverity), typeof(CustomMessageOptions), new PropertyMetadata(MessageSeverity.Information, new PropertyChangedCallback(OnCustomMessageSeverityChanged)));

        /// <summary>
        ///     Register Offset as a dependency property.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty =
            RegisterDependencyProperty<PointDoubleXY, CustomMessageOptions>("Offset", null, new PropertyChangedCallback(OnOffsetChanged), null, null);

        /// <summary>
        ///     The default font size for custom messages.
        /// </summary>
        internal const double DefaultSize = 10d;
        /// <summary>
        ///     The foreground color.
        /// </summary>
        internal Color _foregroundColor;
        /// <summary>
        ///     The background color.
        /// </summary>
        internal Color _backgroundColor;
        /// <summary>
        ///     Fonts
        /// </summary>
        internal System.Drawing.Font m_font;

        /// <summary>
        ///     Gets or sets a value indicating whether set chart message as custom message.
        /// </summary>
        internal bool _SetChartMessageAsCustomMessage;

        /// <summary>
        ///     The custom message severity.
        /// </summary>
        internal MessageSeverity _customMessageSeverity;

        /// <summary>
        ///     Offset from top-left corner of graph area in DIPs.
        /// </summary>
        internal PointDoubleXY m_offset;

        /// <summary>
        ///     Rendering font derived from the font.
        /// </summary>
        [NonSerialized]
        internal SharedFont m_renderFont;

        /// <summary>
        ///     Default font size.
        /// </summary>
        [NonSerialized]
        internal FontUsage m_defaultFontSize = FontUsage.Default;

        /// <summary>
        ///     Initializes a new instance of the <see cref="CustomMessageOptions" /> class.
        /// </summary>
        public CustomMessageOptions()
        {
            this._foregroundColor = Color.FromArgb(
                ((byte)(255)),
                ((byte)(10)),
                ((byte)(255)),
                ((byte)(10)));
            this._backgroundColor = Color.FromArgb(
                ((byte)(20)),
                ((byte)(255)),
                ((byte)(0)),
                ((byte)(0)));
            this._SetChartMessageAsCustomMessage = false;
            this._customMessageSeverity = MessageSeverity.Warning;
            // DefaultSize is reused as the offset, placing the message 10 DIPs along each axis
            // from the graph area's top-left corner.
            this.m_offset = new PointDoubleXY(this, DefaultSize, DefaultSize);
            // This must precede ApplyValues, which pushes m_font into FontProperty.
            this.InitializeFont();
            // This runs after every field is set. The property metadata defaults (Black, White,
            // true) differ from these fields, so each SetCurrentValue fires a changed callback.
            // The field already holds the new value, so the callback returns early and InvalidateChart is
            // not called during construction.
            this.ApplyValues();
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="CustomMessageOptions" /> class.
        /// </summary>
        /// <param name="foregroundColor">
        ///     The foreground color.
        /// </param>
        /// <param name="backgroundColor">
        ///     The background color.
        /// </param>
        /// <param name="font">
        ///     The font.
        /// </param>
        /// <param name="auto">
        ///     Set message as custom message
        /// </param>
        /// <param name="severity">
        ///     Severity of custom message
        /// </param>
        /// <param name="offset">
        ///     Offset from top-left corner in DIPs.
        /// </param>
        public CustomMessageOptions(
            Color foregroundColor,
            Color backgroundColor,
            System.Drawing.Font font,
            bool auto,
            MessageSeverity severity,
            PointDoubleXY offset)
        {
            this._foregroundColor = foregroundColor;
            this._backgroundColor = backgroundColor;
            this.m_font = font;

            // The render font is derived here because the Font callback returns early when
            // ApplyValues sets this same non-null object. That early return means the callback
            // would never derive it.
            this.m_renderFont = ChartExtensions.ToFontInfo(m_font);
            this._SetChartMessageAsCustomMessage = auto;
            this._customMessageSeverity = severity;
            this.m_offset = offset;
            this.ApplyValues();
        }

        /// <summary>
        ///     Initializes the default font.
        /// </summary>
        private void InitializeFont()
        {
            // The render font comes first because m_font is derived from it.
            this.m_renderFont = DefaultFonts.Create(this.m_defaultFontSize);
            this.m_font = ChartExtensions.ToFont(this.m_renderFont, this);
            this.SetCurrentValue(FontProperty, m_font);
        }

        /// <summary>
        ///     Applies the field values to the dependency properties.
        /// </summary>
        private void ApplyValues()
        {
            this.SetCurrentValue(ForegroundColorProperty, this._foregroundColor);
            this.SetCurrentValue(BackgroundColorProperty, this._backgroundColor);
            this.SetCurrentValue(FontProperty, this.m_font);
            this.SetCurrentValue(SetChartMessageAsCustomMessageProperty, this._SetChartMessageAsCustomMessage);
            this.SetCurrentValue(CustomMessageSeverityProperty, this._customMessageSeverity);
            this.SetCurrentValue(OffsetProperty, this.m_offset);
        }

        /// <summary>
        ///     Handle changes in ForegroundColor.
        /// </summary>
        private static void OnForegroundColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Each field mirrors its dependency property. The equal-value return below is what
            // keeps ApplyValues from reaching InvalidateChart.
            var options = (CustomMessageOptions)d;
            var newValue = (Color)e.NewValue;

            // Same value
            if (options._foregroundColor == newValue)
            {
                return;
            }

            options._foregroundColor = newValue;
            options.InvalidateChart(0U, null);
        }

        /// <summary>
        ///     Handle changes in BackgroundColor.
        /// </summary>
        private static void OnBackgroundColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var options = (CustomMessageOptions)d;
            var newValue = (Color)e.NewValue;

            // Same value
            if (options._backgroundColor == newValue)
            {
                return;
            }

            options._backgroundColor = newValue;
            options.InvalidateChart(0U, null);
        }

        /// <summary>
        ///     Handle changes in Font.
        /// </summary>
        private static void OnFontChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var options = (CustomMessageOptions)d;
            var newValue = (System.Drawing.Font)e.NewValue;

            // Same object
            if ((options.m_font != null) && (options.m_font == newValue))
            {
                return;
            }

            options.m_font = newValue;

            // A null font is stored, but m_renderFont keeps the render font derived from the
            // previous font.
            if (options.m_font != null)
            {
                options.m_renderFont = ChartExtensions.ToFontInfo(options.m_font);
            }

            options.InvalidateChart(0U, null);
        }

        /// <summary>
        ///     Handle changes in SetChartMessageAsCustomMessage.
        /// </summary>
        private static void OnSetChartMessageAsCustomMessageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var options = (CustomMessageOptions)d;
            var newValue = (bool)e.NewValue;

            // Same value
            if (options._SetChartMessageAsCustomMessage == newValue)
            {
                return;
            }

            options._SetChartMessageAsCustomMessage = newValue;
            options.InvalidateChart(0U, null);
        }

        /// <summary>
        ///     Handle changes in CustomMessageSeverity.
        /// </summary>
        private static void OnCustomMessageSeverityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var options = (CustomMessageOptions)d;
            var newValue = (MessageSeverity)e.NewValue;

            // Same value
            if (options._customMessageSeverity == newValue)
            {
                return;
            }

            // Unlike the other handlers, no InvalidateChart call follows a severity change.
            options._customMessageSeverity = newValue;
        }

        /// <summary>
        ///     Handle changes in Offset.
        /// </summary>
        private static void OnOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var options = (CustomMessageOptions)d;
            var newValue = (PointDoubleXY)e.NewValue;

            // Same object
            if (options.m_offset == newValue)
            {
                return;
            }

            options.m_offset = newValue;
            options.InvalidateChart(0U, null);
        }

        /// <summary>
        ///     Gets or sets the foreground color.
        /// </summary>
        public Color ForegroundColor
        {
            get
            {
                return (Color)this.GetValue(ForegroundColorProperty);
            }

            set
            {
                this.SetValue(ForegroundColorProperty, value);
            }
        }

        /// <summary>
        ///     Gets or sets the background color.
        /// </summary>
        public Color BackgroundColor
        {
            get
            {
                return (Color)this.GetValue(BackgroundColorProperty);
            }

            set
            {
                this.SetValue(BackgroundColorProperty, value);
            }
        }

        /// <summary>
        ///     Gets or sets font for custom messages.
        /// </summary>
        public System.Drawing.Font Font
        {
            get
            {
                return (System.Drawing.Font)this.GetValue(FontProperty);
            }

            set
            {
                this.SetValue(FontProperty, value);
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether set chart message as custom message.
        /// </summary>
        public bool SetChartMessageAsCustomMessage
        {
            get
            {
                return (bool)this.GetValue(SetChartMessageAsCustomMessageProperty);
            }

            set
            {
                this.SetValue(SetChartMessageAsCustomMessageProperty, value);
            }
        }

        /// <summary>
        ///     Gets or sets custom message severity.
        /// </summary>
        public MessageSeverity CustomMessageSeverity
        {
            get
            {
                return (MessageSeverity)this.GetValue(CustomMessageSeverityProperty);
            }

            set
            {
                this.SetValue(CustomMessageSeverityProperty, value);
            }
        }

        /// <summary>
        ///     Gets or sets offset from top-left corner of graph area in DIPs. This is a dependency property.
        /// </summary>
        [Description("Offset from top-left corner of graph area in DIPs. This is a dependency property.")]
        public PointDoubleXY Offset
        {
            get { return (PointDoubleXY)GetValue(OffsetProperty); }
            // SetCurrentValue changes the effective value without replacing its value source, so a
            // binding on Offset stays in place. The other setters use SetValue.
            set { SetCurrentValue(OffsetProperty, value); }
        }
    }
}
