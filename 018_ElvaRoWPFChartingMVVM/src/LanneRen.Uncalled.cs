// (also moved here verbatim, uncalled, on names declared nowhere: GetActiveUserInteractiveDeviceOverObject)
// Out of the build: first-commit members of LanneRen.cs that nothing reads or writes and that are typed or initialised with
// names declared nowhere (ColorConversion, DefaultColors.ChartBackground, the RenderState enum with Idle; LabelRenderItem,
// TextRenderItem: the label lists m_listLabels, m_listTextItems, m_listLabelsBehind, m_listLabelsAbove), kept verbatim.
using System;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        [NonSerialized]
        private List<LabelRenderItem> m_listLabels = new List<LabelRenderItem>();
        [NonSerialized]
        private List<TextRenderItem> m_listTextItems = new List<TextRenderItem>();
        [NonSerialized]
        private List<LabelRenderItem> m_listLabelsBehind = new List<LabelRenderItem>();
        [NonSerialized]
        private List<LabelRenderItem> m_listLabelsAbove = new List<LabelRenderItem>();
        [NonSerialized]
        internal ColorRD m_colorChartBackground = ColorConversion.ToColorRD(DefaultColors.ChartBackground);
        /// <summary>
        /// volatile makes every read fetch the current value, so a thread polling the state sees
        /// changes made on another thread. Compound updates still need m_lockState.
        /// </summary>
        [NonSerialized]
        internal volatile RenderState m_renderState = RenderState.Idle;

        /// <summary>
        /// Returns null when amwya is null. Otherwise it returns whatever object amwya reports.
        /// </summary>
        public object GetActiveUserInteractiveDeviceOverObject()
        {
            if (m_activeView != null)
                return m_activeView.ActiveDeviceOverObject;
            return null;
        }
}
}
