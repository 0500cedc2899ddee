using System.ComponentModel;

/// <summary>
///   Point with additional Tag and Color values.
/// </summary>
internal struct ColorPoint {
    [Description("X value.")]
    public double X;
    [Description("Y value.")]
    public double Y;
    /// <summary>
    /// Color is kept as a packed int, not a ColorRD.
    /// </summary>
    [Description("Color value.")]
    public int Color;
    [Description("Tag. Freely assignable object.")]
    public object Tag;
    /// <summary>
    ///   Constructor without Tag.
    /// </summary>
    /// <param name="x"> X value </param>
    /// <param name="y"> Y value </param>
    /// <param name="color"> Color value </param>
    public ColorPoint(double x, double y, int color) {
        // The struct constructor must assign every field, so Tag is set to null explicitly.
        X = x;
        Y = y;
        Color = color;
        Tag = null;
    }
    /// <summary>
    ///   Constructor with Tag.
    /// </summary>
    /// <param name="x"> X value </param>
    /// <param name="y"> Y value </param>
    /// <param name="color"> Color value </param>
    /// <param name="tag"> Tag </param>
    public ColorPoint(double x, double y, int color, object tag) {
        X = x;
        Y = y;
        Color = color;
        Tag = tag;
    }
    /// <summary>
    /// Always returns an empty string. No field appears in debugger or log output.
    /// </summary>
    public override string ToString() {
        string Result = "";

        return Result;
    }
}
