/*
 * Round-view tick style that adds a tick mark width to the base style. The width defaults to 2 and
 * is coerced to at least 1. Its getter reads a cached field that only the change callback updates.
 * A width change invalidates the chart with ViewLayoutCalculation rather than the base class's
 * WorldCoordinatesChanged.
 */
using ElvaRo.WPF.BindableCharting.TypeConverters;
using System;
using System.ComponentModel;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting.Axes
{
    /// <summary>
    /// Axis tick style class for round views.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof (GeneralTypeConverter))]
    [Description("Axis tick style class for round views.")]
    public class AxisTickStyleRound : AxisTickStyle
    {
        #region private vars

        private const int m_iTickMarkWidthDefault = 2;
        /// <summary>
        /// Mirrors TickMarkWidthProperty. It starts at the same default as the registration.
        /// </summary>
        private int m_iTickMarkWidth = m_iTickMarkWidthDefault;
        #endregion

        #region main constructors
        /// <summary>
        /// Implicitly calls the base parameterless constructor, which passes a null owner.
        /// </summary>
        public AxisTickStyleRound()
        {
        }

        public AxisTickStyleRound(IChartNode owner)
            : base(owner)
        {
        }
        #endregion

        #region main override methods
        /// <summary>
        /// Returns the derived type so that clones keep the round style and its width.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new AxisTickStyleRound();
        }
        #endregion

        #region dependency properties
        /// <summary>
        /// Gets or sets tick mark width. This is a dependency property.
        /// </summary>
        [Description("Gets or sets tick mark width. This is a dependency property.")]
        public int TickMarkWidth
        {
            // Returns the cached field rather than GetValue, so it shows the coerced width as of
            // the last change callback.
            get { return m_iTickMarkWidth; }
            set { SetValue(TickMarkWidthProperty, value); }
        }
        /// <summary>
        /// No validation callback is registered; out-of-range values are coerced instead.
        /// </summary>
        public static readonly DependencyProperty TickMarkWidthProperty = RegisterDependencyProperty<int, AxisTickStyleRound>("TickMarkWidth",
            m_iTickMarkWidthDefault,
            new PropertyChangedCallback(TickMarkWidthChanged),
            new CoerceValueDelegate(CoerceTickMarkWidth)
            );
        #endregion

        #region dependency property callbacks
        /// <summary>
        /// Invalidates with ViewLayoutCalculation; the base tick properties use
        /// WorldCoordinatesChanged.
        /// </summary>
        internal static void TickMarkWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var axisTickStyleRound = (AxisTickStyleRound) d;
            int value = (int) e.NewValue;
            if (axisTickStyleRound.m_iTickMarkWidth == value)
            {
                return;
            }
            axisTickStyleRound.m_iTickMarkWidth = value;
            axisTickStyleRound.InvalidateChart(UpdateFlags.ViewLayoutCalculation);
        }
        /// <summary>
        /// Raises values below 1 to 1: 0 and -5 both become 1, while 3 stays 3.
        /// </summary>
        internal static object CoerceTickMarkWidth(DependencyObject d, object value)
        {
            int val = (int) value;
            if (val < 1)
            {
                val = 1;
            }
            return val;
        }
        #endregion
    }
}
