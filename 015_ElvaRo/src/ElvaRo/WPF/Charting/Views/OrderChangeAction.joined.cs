// OrderChangeAction: joined from 008_ElvaRo/src/ElvaRo/WinForms/Charting/OrderChangeAction.cs (itself 018's Enums.cs copy); 015 and 023 hold none (ViewBase and AnnotationBase use it).
using System.ComponentModel;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Order change action.
    /// </summary>
    [Description("Order change action.")]
    public enum OrderChangeAction
    {
        /// <summary>
        /// Bring object to front.
        /// </summary>
        [Description("Bring object to front.")]
        BringToFront,

        /// <summary>
        /// Send to back.
        /// </summary>
        [Description("Send to back.")]
        SendToBack,

        /// <summary>
        /// Move one step backwards.
        /// </summary>
        [Description("Move one step backwards.")]
        MoveBack,

        /// <summary>
        /// Move one step forward.
        /// </summary>
        [Description("Move one step forward.")]
        MoveFront,
        ToTop = BringToFront // alias for 009 MainWindow.12.xaml.cs:81 (bring the picked item to the top of the order)
    }
}
