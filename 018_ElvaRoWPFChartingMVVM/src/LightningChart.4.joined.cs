// Chart members that LightningChart.4 reads and no part of this flavour declares.
// amyfh: the action RecreateRenderDeviceWithTimer's twin (FreeUnmanagedResources' device-recovery tail) queues on the dispatcher;
// written from 016 LanneRen.4 :452-458, the lambda 016 queues at the same statement (starts the device-recreation timer if one exists).
// amxee: 016 LightningChart.Fields.cs m_bDebugHelpReq, which 016 LanneRen.4 DrawDebugData :747 tests at the same statement (help text or
// status line); 016 sets it nowhere either, so the status line is drawn.
namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart
    {
        private void amyfh()
        {
            if (m_timerRenderDeviceRecreater != null)
            {
                m_timerRenderDeviceRecreater.Start();
            }
        }

        internal bool amxee;
    }
}
