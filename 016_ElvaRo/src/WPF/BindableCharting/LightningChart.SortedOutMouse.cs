// The pass-throughs to the base control's mouse handlers (CallBaseOnMouseMove/Down/Up/DoubleClick) that
// OnMouseMove/Down/Up/DoubleClick (LanneRen.MouseAndDispose) call once the chart has sorted out its own handling of the event.
namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// The debugger does not step into these pass-through calls to the base mouse handlers.
        /// </summary>
        [System.Diagnostics.DebuggerHidden()]
        private void SortedOutMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseMove(e);
        }
        [System.Diagnostics.DebuggerHidden()]
        private void SortedOutMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
        }
        [System.Diagnostics.DebuggerHidden()]
        private void SortedOutMouseUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
        }
        [System.Diagnostics.DebuggerHidden()]
        private void SortedOutMouseDoubleClick(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
        }
    }
}
