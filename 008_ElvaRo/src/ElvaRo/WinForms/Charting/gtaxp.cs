/// <summary>
/// Font presets: which default font a chart element takes (TitleBase and its subclasses take one in
/// their constructors; gtaxq.uwaha turns it into a font).
/// </summary>
internal enum gtaxp
{
    /// <summary>Chart title (ChartTitle).</summary>
    mytmm,
    /// <summary>Licence text drawn over the chart (LanneRen.AnnotationsAndExport).</summary>
    mytmn,
    /// <summary>Rendering debug info (LanneRen.AnnotationsAndExport).</summary>
    mytmo,
    /// <summary>Event marker title.</summary>
    mytmt,
    /// <summary>Annotation text.</summary>
    mytmw,
    /// <summary>Y axis title.</summary>
    mytng,
    /// <summary>Y axis units.</summary>
    mytnh,
    /// <summary>Bar series labels.</summary>
    mytni,
    /// <summary>Bordered filled title default.</summary>
    mytnx
}
