/*
 * Event-data classes for chart events: a series check box toggled, a user action on a series
 * title, and a change of margins. Each one exposes plain public fields with no validation.
 */
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Layouting;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.ImageExportOptions;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

namespace ElvaRo.WPF.ChartingMVVM.Views
{
    /// <summary>
    /// Event data for check box state changed event.
    /// </summary>
    public class CheckBoxStateChangedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// The new check box state of the object given in Series.
        /// </summary>
        public bool IsChecked;
        public UserInteractiveObject Series;
    }

    /// <summary>
    /// Event data for SeriesTitleUserAction event.
    /// </summary>
    public class SeriesTitleUserActionEventArgs : ChartEventArgs
    {
        public UserInteractiveObject Series;
        /// <summary>
        /// The input-device event data from the user's action on the title.
        /// </summary>
        public UserInteractiveDeviceEventArgs UserEventArguments;
    }
    /// <summary>
    /// Holds the old and new value of each of the four margins, so a handler can compare them side
    /// by side.
    /// </summary>
    public class MarginsChangedEventArgs : ChartEventArgs
    {
        public int NewMarginLeft;
        public int OldMarginLeft;

        public int NewMarginTop;
        public int OldMarginTop;

        public int NewMarginBottom;
        public int OldMarginBottom;

        public int NewMarginRight;
        public int OldMarginRight;
    }
}
