using System;

/// <summary>
/// Text label with its layout data. Fields marked NonSerialized are left out of serialization,
/// while Text, Angle, Owner, Tag and AngleRadians are kept.
/// </summary>
internal class TextLabel : IDisposable {
    public string Text;
    [NonSerialized]
    public ElvaRo.RenderingDefinitions.PointFloat Position;
    [NonSerialized]
    public global::ElvaRo.RenderingDefinitions.SharedFont Font;
    [NonSerialized]
    public ElvaRo.RenderingDefinitions.ColorRD Color;
    [NonSerialized]
    public ElvaRo.RenderingDefinitions.Alignment HorizontalAlignment;
    [NonSerialized]
    public ElvaRo.RenderingDefinitions.Alignment VerticalAlignment;
    public double Angle;
    [NonSerialized]
    public ElvaRo.RenderingDefinitions.RectangleRD Bounds;
    public object Owner;
    public object Tag;
    [NonSerialized]
    public ElvaRo.RenderingDefinitions.PointFloat RotationOrigin;
    public double AngleRadians;
    /// <summary>
    /// The bounds are passed by ref but only copied. The caller's rectangle is not written back.
    /// </summary>
    public TextLabel(object owner, object tag, string text, ElvaRo.RenderingDefinitions.PointFloat position, global::ElvaRo.RenderingDefinitions.SharedFont font, ElvaRo.RenderingDefinitions.ColorRD color, ElvaRo.RenderingDefinitions.Alignment horizontalAlignment, ElvaRo.RenderingDefinitions.Alignment verticalAlignment, double angle, ref ElvaRo.RenderingDefinitions.RectangleRD bounds) {
        Owner = owner;
        Tag = tag;
        Text = text;
        Position = position;
        Font = font;
        Color = color;
        HorizontalAlignment = horizontalAlignment;
        VerticalAlignment = verticalAlignment;
        Angle = angle;
        Bounds = bounds;
        // The rotation origin defaults to (0.5, 0.5), the label's centre in relative units.
        // AngleRadians starts at 0 and is not derived from angle here.
        RotationOrigin = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
        AngleRadians = 0;
    }
    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    /// <summary>
    /// Releases nothing. Dispose only suppresses finalization.
    /// </summary>
    private void Dispose(bool disposing) {
    }
}
