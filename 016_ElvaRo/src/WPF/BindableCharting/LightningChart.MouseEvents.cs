// RaiseMouseDownEvent / RaiseMouseUpEvent (LanneRen.MouseAndDispose: OnMouseDown / OnMouseUp raise them with the
// incoming arguments before marking those handled): the chart registers its own bubbling routed events MouseDownEvent and
// MouseUpEvent (GCF.LanneRen.cs, MouseButtonEventHandler, owner LightningChart) and nothing else raises them. A routed event's
// arguments cannot be re-targeted while they are being routed, so each raise copies the mouse arguments.
using System.Windows.Input;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart
    {
        private void RaiseMouseDownEvent(MouseButtonEventArgs eventArgs)
        {
            MouseButtonEventArgs args = new MouseButtonEventArgs(eventArgs.MouseDevice, eventArgs.Timestamp, eventArgs.ChangedButton, eventArgs.StylusDevice);
            args.RoutedEvent = MouseDownEvent;
            args.Source = this;
            RaiseEvent(args);
        }

        private void RaiseMouseUpEvent(MouseButtonEventArgs eventArgs)
        {
            MouseButtonEventArgs args = new MouseButtonEventArgs(eventArgs.MouseDevice, eventArgs.Timestamp, eventArgs.ChangedButton, eventArgs.StylusDevice);
            args.RoutedEvent = MouseUpEvent;
            args.Source = this;
            RaiseEvent(args);
        }
    }
}
