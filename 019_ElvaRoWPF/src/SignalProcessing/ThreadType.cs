using System.ComponentModel;

namespace ElvaRo.WPF.SignalProcessing
{
    /// <summary>
    /// Threading type.
    /// </summary>
    [Description("Threading type.")]
    public enum ThreadType
    {
        /// <summary>
        /// Single thread.
        /// </summary>
        Thread = 0,

        /// <summary>
        /// Timer thread.
        /// </summary>
        Timer = 1
    }
}
