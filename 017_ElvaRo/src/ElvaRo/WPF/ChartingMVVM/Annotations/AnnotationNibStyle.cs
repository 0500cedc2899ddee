// AnnotationNibStyle: Color, Alpha and SizeFactor are dependency properties as in Shadow, and a
// change invalidates the chart.
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    /// <summary>
    /// Annotation nib style.
    /// </summary>
    [Serializable]
    [Description("Annotation nib style.")]
    public class AnnotationNibStyle : ChartNode
    {
        System.Windows.Media.Color m_colorUI;
        internal int m_iAlpha = 200;
        internal double m_dSizeFactor = 1.0;

        /// <summary>
        /// The render color is rebuilt from the serialized UI color after deserialization, so it is
        /// not stored itself.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_color = ColorRD.FromArgb(200, ColorRD.White);

        /// <summary>
        /// Default constructor.
        /// </summary>
        public AnnotationNibStyle()
        {
            Init();
        }

        /// <summary>
        /// Constructor given a chart node as a container (owner).
        /// </summary>
        /// <param name="owner"></param>
        public AnnotationNibStyle(IChartNode owner) : base(owner)
        {
            Init();
        }

        void Init()
        {
            // Runs the default color through the shared setter so the UI color, render color and
            // alpha start in agreement; the default alpha is 200.
            SetColor(ref m_colorUI, m_color.ToPlatColor(), ref m_color);
            m_iAlpha = m_color.A;
            SetCurrentValue(ColorProperty, m_colorUI);
            SetCurrentValue(AlphaProperty, m_iAlpha);
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Restores the render color dropped by serialization from the stored UI color and
            // the stored alpha.
            m_color = new ColorRD((byte)m_iAlpha, m_colorUI.R, m_colorUI.G, m_colorUI.B);
        }

        /// <summary>
        /// Keeps the UI color and render color together and takes the alpha from the result, so
        /// Alpha reports the color's own alpha after every color change.
        /// </summary>
        void SetColor(ref System.Windows.Media.Color col, System.Windows.Media.Color value, ref ColorRD clr)
        {
            ChartTools.SetColorAndUpdateColorRD(ref col, value, ref clr);
            m_iAlpha = clr.A;
        }

        protected override Freezable CreateInstanceCore()
        {
            return new AnnotationNibStyle();
        }

        /// <summary>
        /// Returns nothing.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // An empty string keeps this node's text out of property grids and other displays that
            // call ToString.
            return "";
        }

        #region Dependency properties

        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(System.Windows.Media.Color),
            typeof(AnnotationNibStyle), new PropertyMetadata(System.Windows.Media.Color.FromArgb(200, 255, 255, 255), new PropertyChangedCallback(OnColorChanged)));

        /// <summary>
        /// Nib color. This is a dependency property.
        /// </summary>
        [Description("Nib color. This is a dependency property.")]
        public System.Windows.Media.Color Color
        {
            get { return (System.Windows.Media.Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public static readonly DependencyProperty AlphaProperty = DependencyProperty.Register("Alpha", typeof(int),
            typeof(AnnotationNibStyle), new PropertyMetadata(200, new PropertyChangedCallback(OnAlphaChanged)));

        /// <summary>
        /// Nib color alpha. This is a dependency property.
        /// </summary>
        [Description("Nib color alpha. This is a dependency property.")]
        public int Alpha
        {
            get { return (int)GetValue(AlphaProperty); }
            set { SetValue(AlphaProperty, value); }
        }

        public static readonly DependencyProperty SizeFactorProperty = DependencyProperty.Register("SizeFactor", typeof(double),
            typeof(AnnotationNibStyle), new PropertyMetadata(1.0, new PropertyChangedCallback(OnSizeFactorChanged)));

        /// <summary>
        /// Size factor. This is a dependency property.
        /// </summary>
        [Description("Size factor. This is a dependency property.")]
        public double SizeFactor
        {
            get { return (double)GetValue(SizeFactorProperty); }
            set { SetValue(SizeFactorProperty, value); }
        }

        #endregion Dependency properties

        #region Event Callbacks

        private static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationNibStyle style = (AnnotationNibStyle)d;
            // Setting a color replaces any alpha set earlier through Alpha with the new color's own
            // alpha.
            style.SetColor(ref style.m_colorUI, (System.Windows.Media.Color)e.NewValue, ref style.m_color);
            style.SetCurrentValue(AlphaProperty, style.m_iAlpha);
            style.InvalidateChart(0, null);
        }

        private static void OnAlphaChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationNibStyle style = (AnnotationNibStyle)d;
            // Only the render color gets the new alpha; the UI color keeps its old one, so Color
            // reads back unchanged. The cast to byte keeps the low eight bits, so 256 gives an
            // alpha of 0.
            style.m_iAlpha = (int)e.NewValue;
            style.m_color = new ColorRD((byte)style.m_iAlpha, style.m_colorUI.R, style.m_colorUI.G, style.m_colorUI.B);
            style.InvalidateChart(0, null);
        }

        private static void OnSizeFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnnotationNibStyle style = (AnnotationNibStyle)d;
            // Not range-checked; the value is stored as given.
            style.m_dSizeFactor = (double)e.NewValue;
            style.InvalidateChart(0, null);
        }

        #endregion Event Callbacks
    }
}
