// ModifyFlags, ChartNodePropertyEvent, ChartNodeRenderFlag: PointLineSeriesBase, PointLineSeries and BarSeries pass
// them to OnPropertyChanged; the values are the change flags as SeriesBaseXY.OnPropertyChanged reads them: 32
// rebuilds the series' geometry (points, lines), 64 redraws its look (fill, title, colours).
using System;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
    /// <summary>
    /// Change flags of a series setting, cast to uint for OnPropertyChanged.
    /// </summary>
    [Flags]
    internal enum ModifyFlags : uint
    {
        /// <summary>No redraw flag of its own.</summary>
        Misc = 0,
        /// <summary>The geometry must be built again.</summary>
        Rebuild = 32,
        /// <summary>Only the look is drawn again.</summary>
        Draw = 64
    }

    /// <summary>
    /// Change flags that the bar series hands to OnPropertyChanged as they are.
    /// </summary>
    internal static class ChartNodePropertyEvent
    {
        /// <summary>No redraw flag of its own.</summary>
        internal const uint General = 0;
        /// <summary>The values (and so the geometry) changed.</summary>
        internal const uint ValuesCountChange = 32;
        /// <summary>A colour changed.</summary>
        internal const uint ColorChange = 64;
    }

    /// <summary>
    /// What a changed setting of a line series requires: its cached draw data built again, or a redraw.
    /// </summary>
    internal enum ChartNodeRenderFlag : uint
    {
        /// <summary>The cached draw data must be built again.</summary>
        CachedDataMustBeRecalculated = 32,
        /// <summary>Only a redraw.</summary>
        Render = 64
    }
}
