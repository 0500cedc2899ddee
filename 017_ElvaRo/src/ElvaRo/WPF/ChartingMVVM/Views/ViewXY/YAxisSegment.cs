/*
 * Represents one segment of a chart Y axis whose relative height is held in the Height dependency
 * property (default 1.0) and mirrored in the m_dHeight field. Both constructors seed the property
 * from that field. When the value changes, the callback updates the field and calls mtvhe(0,
 * null). The muegk override removes a node from the axis layout's Y-segment list, and
 * CreateInstanceCore supplies fresh instances for Freezable copying.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// Class representing a single segment on the chart Y axis.
    /// </summary>
    [Serializable]
    [Description("Y-axis segment.")]
    public class YAxisSegment : ChartNode
    {
        #region dependency properties

        /// <summary>
        /// Gets or sets segment relative space. This is a dependency property.
        /// </summary>
        [Description("Gets or sets segment relative space. This is a dependency property.")]
        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }
        /// <summary>
        /// Height DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register(WPF.MEJJH.mflgk._0("ࢳ8ызƻ{B3"), typeof(double), typeof(YAxisSegment), new PropertyMetadata((double)1.0, OnHeightPropertyChanged));
        internal static void OnHeightPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            YAxisSegment chartYSegment = (YAxisSegment)sender;
            double val = (double)e.NewValue;
            // Returning early on an equal value skips mtvhe, e.g. setting 1.0 when m_dHeight is
            // already 1.0.
            if (chartYSegment.m_dHeight == val)
                return;
            chartYSegment.m_dHeight = val;
            chartYSegment.mtvhe(0, null);
        }

        #endregion

        #region fields/properties

        /// <summary>
        /// These two counters are excluded from serialization, while m_dHeight is serialized with
        /// the segment.
        /// </summary>
        [NonSerialized]
        internal int mtxge;
        [NonSerialized]
        internal int mtyhj;
        internal double m_dHeight = 1.0;
        #endregion

        /// <summary>
        /// Initializes a new instance of YAxisSegment.
        /// </summary>
        public YAxisSegment()
        {
            SetDefaultValues();
        }

        /// <summary>
        /// Initializes a new instance of YAxisSegment with specific owner.
        /// </summary>
        public YAxisSegment(IChartNode owner)
            : base(owner)
        {
            SetDefaultValues();
        }
        private void SetDefaultValues()
        {
            // SetCurrentValue changes the effective value without replacing an existing binding or
            // local value source.
            SetCurrentValue(HeightProperty, m_dHeight);
        }

        #region overrides

        internal override void muegk(ChartNode node)
        {
            // Each link of the chain is null-checked first, and nothing is removed unless mtqxf is
            // true.
            if (mtqxf == true && mtucu != null && mtucu.Chart != null && mtucu.Chart.m_viewXY.m_axisLayout != null && mtucu.Chart.m_viewXY.m_axisLayout.m_listYAxisSegments != null)
                mtucu.Chart.m_viewXY.m_axisLayout.m_listYAxisSegments.Remove((YAxisSegment)node);
        }

        /// <summary>
        /// Freezable cloning calls this to obtain a blank instance of the right type before copying
        /// values.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new YAxisSegment();
        }

        #endregion
    }
}
