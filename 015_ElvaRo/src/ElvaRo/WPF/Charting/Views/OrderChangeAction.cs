// OrderChangeAction: ViewBase and AnnotationBase use it.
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
        ToTop = BringToFront // alias: bring the picked item to the top of the order
    }
}
