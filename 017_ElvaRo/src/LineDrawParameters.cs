/// <summary>
/// Bundles the settings for drawing one line: style, width and smoothness, an index window with
/// stride and repeat, scale, shift and opacity, end and join styles, fill and render modes, pixel
/// and data offsets, and a 3D size. The short constructor forwards to the long one with zeros for
/// the index window and repeat, and 1, 0 and 1 for scale, shift and opacity. IsSameAs compares two
/// sets field by field.
/// </summary>
internal struct LineDrawParameters {
    public oevtm Style;
    public int Index;
    public bool Visible;
    public float Smoothness;
    public float LineWidth;
    public int FirstIndex;
    public int LastIndex;
    public int Stride;
    public oevtl EndStyle;
    public oevti JoinStyle;
    public float Scale;
    public int Repeat;
    public float Shift;
    public int Mode;
    public float Opacity;
    public ElvaRo.RenderingDefinitions.PointInt PixelOffset;
    public oevtn FillMode;
    public oevtg RenderMode;
    public ElvaRo.RenderingDefinitions.SizeFloat3D Size3D;
    public int YOptimization;
    public double OffsetX;
    public double OffsetY;
    public double SimulatedMovement;
    public bool WasSimulating;
    public LineDrawParameters(oevtm style, float smoothness, float lineWidth) : this(style, smoothness, lineWidth, 0, 0, 0, 0, 1f, 0f, 1f) {
    }
    /// <summary>
    /// Assigns every field of the struct. Index starts at -1, Visible at true and YOptimization at
    /// 1; offsets, movement and Mode start at zero, and the enum fields get fixed members.
    /// </summary>
    public LineDrawParameters(oevtm style, float smoothness, float lineWidth, int firstIndex, int lastIndex, int stride, int repeat, float scale, float shift, float opacity = 1f) {
        Style = style;
        Smoothness = smoothness;
        LineWidth = lineWidth;
        FirstIndex = firstIndex;
        LastIndex = lastIndex;
        Stride = stride;
        Repeat = repeat;
        Scale = scale;
        Shift = shift;
        Opacity = opacity;
        Index = -1;
        Visible = true;
        EndStyle = oevtl.egroy;
        JoinStyle = oevti.egrop;
        Mode = 0;
        RenderMode = oevtg.egrob;
        FillMode = oevtn.egrpn;
        Size3D = new ElvaRo.RenderingDefinitions.SizeFloat3D();
        YOptimization = 1;
        OffsetX = 0;
        OffsetY = 0;
        SimulatedMovement = 0;
        PixelOffset = new ElvaRo.RenderingDefinitions.PointInt();
        WasSimulating = false;
    }
    /// <summary>
    /// Uses exact equality with no tolerance on every field except WasSimulating, so two sets that
    /// differ only in that flag count as the same.
    /// </summary>
    public bool IsSameAs(LineDrawParameters other) {
        LineDrawParameters Item = other;
        return Item.Shift == Shift && Item.PixelOffset.X == PixelOffset.X && Item.PixelOffset.Y == PixelOffset.Y && Item.Visible == Visible && Item.Opacity == Opacity && Item.Scale == Scale && Item.FirstIndex == FirstIndex && Item.LastIndex == LastIndex && Item.Stride == Stride && Item.Mode == Mode && Item.Repeat == Repeat && Item.YOptimization == YOptimization && Item.JoinStyle == JoinStyle && Item.EndStyle == EndStyle && Item.LineWidth == LineWidth && Item.OffsetX == OffsetX && Item.OffsetY == OffsetY && Item.SimulatedMovement == SimulatedMovement && Item.Style == Style && Item.RenderMode == RenderMode && Item.FillMode == FillMode && Item.Size3D.Width == Size3D.Width && Item.Size3D.Height == Size3D.Height && Item.Size3D.Depth == Size3D.Depth && Item.Index == Index && Item.Smoothness == Smoothness;
    }
}
