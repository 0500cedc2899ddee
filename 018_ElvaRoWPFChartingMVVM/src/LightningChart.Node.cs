// The chart's own fields that its partial files set and read (m_rd, the views, the title, the render options...),
// and the chart's IChartNodeInt side: the chart is the root node of its tree, so it is its own Chart and Parent, and
// amxpc is the change handler that every node's change reaches last. m_rdGDI is the chart's GDI renderer (GdiRenderer).
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        internal IRenderingEngine m_rd;
        internal IRenderingEngine m_OrgEngine;
        internal GdiRenderer m_rdGDI;
        internal ViewBase m_activeView;
        internal ActiveView m_chartType;
        internal ViewXY m_viewXY;
        internal View3D m_view3D;
        internal ViewPolar m_viewPolar;
        internal ViewSmith m_viewSmith;
        internal ViewPie3D m_viewPie3D;
        internal View3DBase m_activeView3D;
        internal ChartTitle m_title;
        internal Fill m_fillBackground;
        internal RenderOptionsCommon m_renderOptions;
        internal ChartOptions m_chartOptions;
        internal int m_iMarginLeft;
        internal int m_iMarginTop;
        internal int m_iMarginRight;
        internal int m_iMarginBottom;
        internal int m_iClientSizeW;
        internal int m_iClientSizeH;
        internal System.Drawing.Graphics m_destinationGraphicsPrintGDI;
        internal bool m_bAllowBitmapSaveOnSVG;
        internal string m_strDestinationGDIFilename;
        internal bool m_bDisposing;
        internal bool m_bDisposed;
        // Feature numbers that the partial files compare: 11 is the engine's DirectX version that LanneRen.xaml compares,
        // 12 the Smith view's feature slot. FeatureNumberTraderPro is the licence result that the frame loop (LightningChart.RenderFrame)
        // waits 4000 ms on; its value, 21, is the literal that LightningChart.ManipulationAndThemes names with it (254, 231, 21).
        private const int FeatureNumberViewPie3D = 11;
        private const int FeatureNumberViewSmith = 12;
        private const int FeatureNumberTraderPro = 21;

        IChartNodeInt IChartNodeInt.Parent => this;

        LightningChart IChartNodeInt.Chart => this;

        /// <summary>
        /// The chart has no owner to change.
        /// </summary>
        bool IChartNodeInt.IsCallFromChild(IChartNodeInt chartObject)
        {
            return false;
        }

        void IChartNodeInt.OnChartObjectPropertyChanged(object sender, object e, uint eventNumber, string ownerMessageInfo)
        {
            amxpc(sender, e, eventNumber, ownerMessageInfo);
        }

        /// <summary>
        /// A change of the chart or of one of its nodes: a title change lays the title out again, a
        /// background change checks the font quality, bit 1024 releases the draw data (bitmaps and
        /// other non-redrawable assets stay), and the chart repaints unless bit 32768 is set.
        /// </summary>
        internal void amxpc(object sender, object changedItem, uint eventNumber, string ownerMessageInfo)
        {
            if (m_bDisposing || m_bDisposed)
                return;
            if (sender is ChartTitle)
                InvalidateTitleLayout();
            else if (changedItem != null && changedItem == (object)m_fillBackground)
                HighqualityFontConflictCheck();

            if ((eventNumber & 1024u) == 1024u)
                ReleaseAssets(false);

            if ((eventNumber & 32768u) != 32768u)
                requestUpdate();
        }

        /// <summary>
        /// Renders the chart and refreshes the screen; timer callbacks that arrive during or after
        /// disposal are ignored.
        /// </summary>
        internal void InvalidateChart(object state = null)
        {
            if (m_bDisposing || m_bDisposed)
                return;
            requestUpdate();
        }

        // The chart's text measurer: bound to the engine in use, or to the GDI renderer given, after every engine change;
        // null without either.
        internal TextMeasureHandler amxcp;

        // The DPI coefficients, X and Y, set from DpiHelper in the constructor.
        internal float amxbu = 1f;
        internal float m_fDPIYCoeff;

        internal void setFontMeasurer(GdiRenderer devGDI)
        {
            if (devGDI == null && m_rd != null)
                amxcp = new TextMeasureHandler(m_rd.MeasureString);
            else if (devGDI != null)
                amxcp = new TextMeasureHandler(devGDI.MeasureText);
            else
                amxcp = null;
        }
    }
}
