// LanneRen_PreviewKeyDown / LanneRen_PreviewKeyUp / LanneRen_PreviewLostKeyboardFocus (the ctor in LanneRen.cs subscribes
// them, LightningChart.DisposeAndResize Dispose unhooks the first). One flag: a key-up of a key other than Tab or Alt
// keeps the next focus loss from happening (the focus change is marked handled); any key-down clears it.
using System.Windows.Input;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// Set by a key-up other than Tab or Alt; the next focus loss is then marked handled.
        /// </summary>
        private bool m_bKeepFocusAfterKeyUp;

        private void LanneRen_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Affects at most one focus change: the flag is cleared here.
            e.Handled = m_bKeepFocusAfterKeyUp;
            m_bKeepFocusAfterKeyUp = false;
        }

        private void LanneRen_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            m_bKeepFocusAfterKeyUp = false;
        }

        private void LanneRen_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Alt combinations arrive as Key.System; with Tab they leave focus changes unhandled.
            m_bKeepFocusAfterKeyUp = !(e.Key == Key.Tab || e.Key == Key.System);
        }
    }
}
