// The first-commit body of ChartNode.IsChartMasterSlave (ChartNode.Lifetime.cs), moved here verbatim (kept out of the
// build): it reads m_Chart.m_chartAccessor and RenderingEngine.ChartAccessorMode, which no part declares. The
// README lists this file.
namespace ElvaRo.WinForms.Charting
{
    public partial class ChartNode
    {
        internal bool IsChartMasterSlave()
        {
            return m_Chart != null && m_Chart.m_chartAccessor != null && m_Chart.m_chartAccessor.m_chartAccessorMode == RenderingEngine.ChartAccessorMode.MasterSlave;
        }
    }
}
