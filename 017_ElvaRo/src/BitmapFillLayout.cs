/// <summary>
/// How an image fills an area, numbered 0 to 3; Center is 0, so a zeroed setting selects Center.
/// </summary>
[System.ComponentModel.Description("Bitmap fill layout.")]
internal enum BitmapFillLayout
{
    [System.ComponentModel.Description("Center the image.")]
    Center = 0,
    [System.ComponentModel.Description("Stretch to fit width and height.")]
    Stretch = 1,
    [System.ComponentModel.Description("Tile images.")]
    Tile = 2,
    [System.ComponentModel.Description("Fit image to fill area and keep original image aspect ratio.")]
    Fit = 3,
}
