// tasqq: one horizontal segment of an X axis, declared by no file. The X axis splits its range at
// scale breaks and, when sweeping, into pages; each piece is one of these. 018's chart reads it under
// these names (LightningChart.23/24/26/27, AnnotationXY); 017's AxisX, whose copy is built, builds
// it under 017's name jjkut (renamed here). It is 016's AxisRange: maximum (018 Maximum, 017 Max), the
// scale-break index (018 ScaleBreakIndex, 017 mtwyn) and LogMinimum/LogMaximum carry AxisRange's names, as do
// Minimum and DrawRectangle (018 amvfh, amzod; 017 reads LogMinimum/LogMaximum as mtwyl/mtwym, pointed here).
// Fields only 017's AxisX uses keep 017's names: the sweep flag (mtwyp) and the major-grid values (mtwyq).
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

    /// <summary>Logarithms of Minimum and Maximum, for logarithmic axes (016 AxisRange's names).</summary>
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
