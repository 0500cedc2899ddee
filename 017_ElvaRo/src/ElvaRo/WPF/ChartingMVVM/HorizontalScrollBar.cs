/*
 * Horizontal scrollbar node of the chart, built on ScrollBarBase. Every constructor runs
 * InitializeComponent, which replaces the size with 100 by 20 and sets the button symbol angle to
 * 30. It writes both the internal fields and the matching dependency properties. Alignment mirrors
 * its value in m_alignment and invalidates the chart on real changes. When its owner disposes the
 * bar, the bar removes itself from the chart's list of horizontal scrollbars.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.RenderingDefinitions;
using System.Windows.Automation.Peers;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Horizontal scrollbar.
    /// Values use unsigned 64-bit integer value range. 
    /// </summary>
    [Serializable]
    [Description("Horizontal scrollbar. Values use unsigned 64-bit integer value range.")]
    public class HorizontalScrollBar : ScrollBarBase
    {
        #region Data
        /// <summary>
        /// Mirror of Alignment, updated only by AlignmentChanged.
        /// </summary>
        internal HorizontalScrollBarAlignment m_alignment = HorizontalScrollBarAlignment.BelowGraph;
        #endregion
        #region Constructor
        public HorizontalScrollBar(LightningChart owner) : base(owner)
        {
            InitializeComponent();
        }

        public HorizontalScrollBar() : base()
        {
            InitializeComponent();
        }
        internal HorizontalScrollBar(IChartNode xChartObject) : base(xChartObject)
        {
            InitializeComponent();
        }
        #endregion

        #region Desctructor
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion

        #region Translation support

        /// <summary>
        /// Removes the node only when the bar was disposed by its owner and the owner, its chart
        /// and the chart's list all exist; otherwise nothing happens.
        /// </summary>
        internal override void muegk(ChartNode node)
        {
            if (m_bIsDisposedByOwner && m_owner != null &&  m_owner.Chart != null &&  m_owner.Chart.m_listHorizontalScrollBars != null)
                m_owner.Chart.m_listHorizontalScrollBars.Remove(node as HorizontalScrollBar);

        }

        #endregion

        #region Private

        /// <summary>
        /// Any size object already present is disposed before the new one is created. The values
        /// are pushed with SetCurrentValue so the dependency properties match the fields without
        /// becoming local values.
        /// </summary>
        void InitializeComponent()
        {
            if (m_size != null)
                m_size.Dispose();
            m_size = new SizeDoubleXY(100, 20);
            m_buttonOptions.m_symbol.m_dAngle = 30;
            m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyle.AngleProperty, m_buttonOptions.m_symbol.m_dAngle);
            SetCurrentValue(HorizontalScrollBar.SizeProperty, this.m_size);
        } 
        #endregion
        #region Public dependency properties

        #region Alignment property

        public static void AlignmentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HorizontalScrollBar scrollBar = d as HorizontalScrollBar;
            HorizontalScrollBarAlignment enValue = (HorizontalScrollBarAlignment)e.NewValue;
            if (scrollBar.m_alignment == enValue)
                return;

            scrollBar.m_alignment = enValue;
            // This invalidation passes 512u, unlike the 0u that the grid options pass.
            scrollBar.InvalidateChart(512u, null);
        }

        /// <summary>
        /// Alignment.
        /// </summary>
        [Description("Alignment.")]
        public HorizontalScrollBarAlignment Alignment
        {
            get { return (HorizontalScrollBarAlignment)GetValue(HorizontalScrollBar.AlignmentProperty); }
            set { SetValue(HorizontalScrollBar.AlignmentProperty, value); }
        }
        /// <summary>
        /// Alignment dependency property
        /// </summary>
        public static readonly DependencyProperty AlignmentProperty = DependencyProperty.Register(
            "Alignment",
                typeof(HorizontalScrollBarAlignment),
                typeof(HorizontalScrollBar), new PropertyMetadata(HorizontalScrollBarAlignment.BelowGraph, HorizontalScrollBar.AlignmentChanged));
        #endregion
        #endregion
    }

}
