using System.ComponentModel;

/// <summary>
///   Point with additional Tag and Color values.
/// </summary>
internal struct ColorPointF {
    [Description("X value.")]
    public float X;
    [Description("Y value.")]
    public float Y;
    /// <summary>
    /// Single-precision variant of ColorPoint. Color is still a packed int.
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
    public ColorPointF(float x, float y, int color) {
        // Tag is set explicitly because a struct constructor must assign every field.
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
    public ColorPointF(float x, float y, int color, object tag) {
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
