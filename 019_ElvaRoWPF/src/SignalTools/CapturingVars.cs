/*
 * Carries _Initialize's result from the dispatcher thread back to the recording thread in _record.
 */
namespace ElvaRo.WPF.SignalTools
{
    internal sealed class CapturingVars
    {
        internal bool m_bInitialized = false;
        internal AudioInput m_rt;
        internal void _tryInit()
        {
            m_bInitialized = m_rt._Initialize();
        }
    }
}
