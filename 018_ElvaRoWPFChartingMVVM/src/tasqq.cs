// tasqq: one horizontal segment of an X axis (the axis range). The X axis splits its range at scale breaks and,
// when sweeping, into pages; each piece is one of these. The chart reads it (LightningChart.LineAndBlockSeries/24/26/27,
// AnnotationXY) and AxisX builds it (also under the name jjkut): Maximum (also Max), the scale-break index
// (ScaleBreakIndex, also mtwyn), LogMinimum/LogMaximum (also mtwyl/mtwym), Minimum (amvfh) and DrawRectangle (amzod).
// The sweep flag (mtwyp) and the major-grid values (mtwyq) are used only by AxisX.
using ElvaRo.RenderingDefinitions;

/// <summary>
/// One segment of an X axis: a value range and the screen rectangle it is drawn in.
/// </summary>
internal class tasqq
{
    /// <summary>Minimum value of the segment.</summary>
    internal double Minimum;

    /// <summary>Maximum value of the segment.</summary>
    internal double Maximum;

    /// <summary>Logarithms of Minimum and Maximum, for logarithmic axes.</summary>
    internal double LogMinimum, LogMaximum;

    /// <summary>Screen rectangle of the segment.</summary>
    internal RectangleRD DrawRectangle;

    /// <summary>Index of the scale break that ends this segment; -1 when none.</summary>
    internal int ScaleBreakIndex = -1;

    /// <summary>True for the sweep page segment that overdraws the previous pass.</summary>
    internal bool mtwyp;

    /// <summary>Major grid values of the segment; null when none are computed.</summary>
    internal double[] mtwyq;
}
