// The chart's own MouseDown/MouseUp routed events and their raisers RaiseMouseDownEvent / RaiseMouseUpEvent:
// OnMouseDown/OnMouseUp call them (as rjqhd/rjqhe) with the incoming arguments before marking those handled. A routed
// event's arguments cannot be re-targeted while they are being routed, so each raise copies the mouse arguments.
using System.Windows;
using System.Windows.Input;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        // event
        public static readonly RoutedEvent MouseDownEvent = EventManager.RegisterRoutedEvent(
            "MouseDown", RoutingStrategy.Bubble, typeof(System.Windows.Input.MouseButtonEventHandler), typeof(LightningChart));
        /// <summary>
        /// Both routed events bubble, so handlers on parent elements also receive them unless a
        /// handler marks the event as handled.
        /// </summary>
        public static readonly RoutedEvent MouseUpEvent = EventManager.RegisterRoutedEvent(
            "MouseUp", RoutingStrategy.Bubble, typeof(System.Windows.Input.MouseButtonEventHandler), typeof(LightningChart));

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
