// DataChangedEvent: the change flags that the property setters of SurfaceGridSeries3D and SurfaceMeshSeries3D
// pass, as WaterfallSeries3D's setters do for the same kinds of change (lighting and geometry 0x20, wireframe and
// contour styles 0x40).
using System;

namespace ElvaRo.WPF.Charting.Series3D
{
    /// <summary>
    /// Kinds of change that a 3D surface setting makes, as flags for OnPropertyChanged.
    /// </summary>
    [Flags]
    internal enum DataChangedEvent : uint
    {
        /// <summary>The surface geometry must be processed again.</summary>
        RequiresDataProcess = 0x20,

        /// <summary>Only the look (wireframe, contours, fill) changes.</summary>
        Appearance = 0x40
    }
}
