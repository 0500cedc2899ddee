using System.ComponentModel;

/// <summary>
///   Bitmap anti-aliasing options.
/// </summary>
[Description("Bitmap anti-aliasing options.")]
internal class BitmapAntiAliasingOptions {
    /// <summary>
    ///   Use blurQuality 1 to get high blur effect
    /// </summary>
    [Description("Use 1 to get high blur effect")]
    public int BlurQuality = 1;
    /// <summary>
    ///   Use resolutionDivider to divide the output bitmap size.
    /// </summary>
    [Description("Use resolutionDivider to divide the output bitmap size.")]
    public int ResolutionDivider = 1;
    /// <summary>
    ///   Use blurRadius greater or equal to 1. With radius 1, blur takes current pixel and one pixel from all directions.
    /// </summary>
    [Description("Use blur radius >= 1. With 1, blur takes current pixel and one pixel from all directions.")]
    public int BlurRadius = 1;
    /// <summary>
    /// Defaults are 1 for blur quality, resolution divider and blur radius. A divider of 1 keeps
    /// the output size unchanged.
    /// </summary>
    public BitmapAntiAliasingOptions() {
    }
    /// <summary>
    /// Always returns an empty string.
    /// </summary>
    public override string ToString() {
        string Result = "";

        return Result;
    }
}
