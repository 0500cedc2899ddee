using System.Windows;
using System.Windows.Controls;

namespace ElvaRo.WPF.BindableCharting.Views
{
    /// <summary>
    /// Contains event data for DashboardViewXYZEventArgs.MarginsChangedEvent that supplies detailed information about
    /// a user (or running programs) change to the chart margins.
    /// </summary>
    public class MarginsChangedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// New left margin value in pixels.
        /// </summary>
        public int NewMarginLeft;

        /// <summary>
        /// Old left margin value in pixels.
        /// </summary>
        public int OldMarginLeft;

        /// <summary>
        /// New top margin value in pixels.
        /// </summary>
        public int NewMarginTop;

        /// <summary>
        /// Old top margin value in pixels.
        /// </summary>
        public int OldMarginTop;

        /// <summary>
        /// New bottom margin value in pixels.
        /// </summary>
        public int NewMarginBottom;

        /// <summary>
        /// Old bottom margin value in pixels.
        /// </summary>
        public int OldMarginBottom;

        /// <summary>
        /// New right margin value in pixels.
        /// </summary>
        public int NewMarginRight;

        /// <summary>
        /// Old right margin value in pixels.
        /// </summary>
        public int OldMarginRight;
    }
}
