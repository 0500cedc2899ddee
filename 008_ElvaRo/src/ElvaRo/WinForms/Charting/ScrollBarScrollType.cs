// ScrollBarBase sets it on ScrollEventArgs.
using System;
using System.ComponentModel;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Scroll bar scrolling type.
    /// </summary>
    [Description("Scroll bar scrolling type.")]
    public enum ScrollBarScrollType
    {
        /// <summary>
        /// Small decrement.
        /// </summary>
        [Description("Small decrement.")]
        SmallDecrement,

        /// <summary>
        /// Small increment.
        /// </summary>
        [Description("Small increment.")]
        SmallIncrement,

        /// <summary>
        /// Large decrement.
        /// </summary>
        [Description("Large decrement.")]
        LargeDecrement,

        /// <summary>
        /// Large increment.
        /// </summary>
        [Description("Large increment.")]
        LargeIncrement,

        /// <summary>
        /// Scroll box is dragged.
        /// </summary>
        [Description("Scroll box is dragged.")]
        ScrollDrag,

        /// <summary>
        /// Device wheel has been scrolled down.
        /// </summary>
        [Description("Device wheel has been scrolled down.")]
        WheelDecrement,

        /// <summary>
        /// Device wheel has been scrolled up.
        /// </summary>
        [Description("Device wheel has been scrolled up.")]
        WheelIncrement
    }
}
