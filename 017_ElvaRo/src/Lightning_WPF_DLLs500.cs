/// <summary>
/// Defines plain data holders for a chart rendering layer. They cover small records that pair a
/// value with its context, option and settings objects, per-series buffers kept as parallel arrays,
/// a device capability record that can format itself as text, and draw counters and styles. Each
/// type only stores what its constructor or its callers put into its public fields, and no type
/// calls into another or shares state with one. Only the device text summary, the counter reset and
/// the draw style comparison hold any logic; the comparison decides equality field by field.
/// </summary>
internal class DelegateInvocation {
    /// <summary>
    /// The constructor stores the argument array reference, not a copy, so later changes the caller
    /// makes to that array are seen through this field.
    /// </summary>
    internal System.Delegate Method;
    internal object[] Arguments;

    internal DelegateInvocation(System.Delegate method, object[] arguments) {
        this.Method = method;
        this.Arguments = arguments;
    }
}
/// <summary>
/// Pairs a string with a rectangle; the constructor checks neither value, so a null text is stored
/// as is.
/// </summary>
internal class NamedRectangle {
    internal string Text;
    internal ElvaRo.RenderingDefinitions.RectangleRD Bounds;

    internal NamedRectangle(string text, ElvaRo.RenderingDefinitions.RectangleRD bounds) {
        this.Text = text;
        this.Bounds = bounds;
    }
}
/// <summary>
/// Groups three integer settings, each starting at 1; nothing here checks their ranges, so the
/// limits given in the descriptions hold only if callers keep them.
/// </summary>
[System.ComponentModel.Description("Bitmap anti-aliasing options.")]
internal class BitmapAntialiasOptions {
    [System.ComponentModel.Description("Use 1 to get high blur effect")]
    public int BlurIntensity = 1;
    [System.ComponentModel.Description("Use resolutionDivider to divide the output bitmap size.")]
    public int ResolutionDivider = 1;
    [System.ComponentModel.Description("Use blur radius >= 1. With 1, blur takes current pixel and one pixel from all directions.")]
    public int BlurRadius = 1;
    public BitmapAntialiasOptions() { }

    /// <summary>
    /// Returns an empty string instead of the default type name, so anything that shows this object
    /// through ToString displays nothing.
    /// </summary>
    public override string ToString() => "";
}
internal class TextLabel : System.IDisposable {
    public string Text;
    /// <summary>
    /// Fields marked NonSerialized are left out by serializers that honor the attribute; of the
    /// label's fields only Text, Angle, Owner, Tag and Offset lack the mark.
    /// </summary>
    [System.NonSerialized]
    public ElvaRo.RenderingDefinitions.PointFloat Position;
    [System.NonSerialized]
    public LabelFont Font;
    [System.NonSerialized]
    public ElvaRo.RenderingDefinitions.ColorRD Color;
    [System.NonSerialized]
    public TextAlignment HorizontalAlignment;
    [System.NonSerialized]
    public TextAlignment VerticalAlignment;
    public double Angle;
    [System.NonSerialized]
    public ElvaRo.RenderingDefinitions.RectangleRD Bounds;
    public object Owner;
    public object Tag;
    [System.NonSerialized]
    public ElvaRo.RenderingDefinitions.PointFloat Pivot;
    public double Offset;

    /// <summary>
    /// bounds is passed by ref but only read; the constructor never writes back to the caller's
    /// variable.
    /// </summary>
    public TextLabel(object owner, object tag, string text, ElvaRo.RenderingDefinitions.PointFloat position, LabelFont font, ElvaRo.RenderingDefinitions.ColorRD color, TextAlignment horizontalAlignment, TextAlignment verticalAlignment, double angle,
     ref ElvaRo.RenderingDefinitions.RectangleRD bounds) {
        this.Owner = owner;
        this.Tag = tag;
        this.Text = text;
        this.Position = position;
        this.Font = font;
        this.Color = color;
        this.HorizontalAlignment = horizontalAlignment;
        this.VerticalAlignment = verticalAlignment;
        this.Angle = angle;
        this.Bounds = bounds;
        // Every new label starts with Pivot at 0.5, 0.5 and Offset at 0 whatever the arguments;
        // callers change them afterwards through the public fields.
        this.Pivot = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
        this.Offset = 0.0;
    }

    /// <summary>
    /// Calls the private overload with true, then tells the garbage collector to skip finalization
    /// for this object.
    /// </summary>
    public void Dispose() {
        this.Dispose(true);
        System.GC.SuppressFinalize((object)this);
    }

    private void Dispose(bool disposing) {}
}
/// <summary>
/// Keeps per-series data as parallel arrays: index i in every array refers to the same series, so
/// all arrays must stay the same length.
/// </summary>
internal class SeriesRenderBuffers {
    public ElvaRo.RenderingDefinitions.ColorRD[] Colors;
    public float[] Widths;
    /// <summary>
    /// The three range arrays have two slots per series, read as [i, 0] and [i, 1].
    /// </summary>
    public double[,] DataRanges;
    public double[,] ValueRanges;
    public double[,] ScreenRanges;
    public int[] StartIndices;
    public int[] EndIndices;
    public int[] PointCounts;
    public int[] VertexCounts;
    public int[] IndexCounts;
    public int[] VertexOffsets;
    public int[] IndexOffsets;
    public int[] LayerIndices;
    public bool[] Visible;
    public bool[] Highlighted;
    public ElvaRo.RenderingDefinitions.RectangleRD[] Bounds;
    public object[] Tags;
    public int[] GroupIds;
    public int[] SortKeys;
    public bool IsDirty;
    public object Owner;
    public ElvaRo.RenderingDefinitions.ColorRD DefaultColor;
    public bool IsLocked;
    public bool[] Selected;

    /// <summary>
    /// Allocates every per-series array with count entries and marks the buffers dirty. A count of
    /// 0 gives empty arrays, and a negative count makes array creation throw an OverflowException.
    /// </summary>
    public SeriesRenderBuffers(int count) {
        this.Colors = new ElvaRo.RenderingDefinitions.ColorRD[count];
        this.Widths = new float[count];
        this.DataRanges = new double[count, 2];
        this.ValueRanges = new double[count, 2];
        this.ScreenRanges = new double[count, 2];
        this.StartIndices = new int[count];
        this.EndIndices = new int[count];
        this.PointCounts = new int[count];
        this.VertexCounts = new int[count];
        this.IndexCounts = new int[count];
        this.VertexOffsets = new int[count];
        this.IndexOffsets = new int[count];
        this.LayerIndices = new int[count];
        this.Visible = new bool[count];
        this.Highlighted = new bool[count];
        this.Bounds = new ElvaRo.RenderingDefinitions.RectangleRD[count];
        this.Tags = new object[count];
        this.GroupIds = new int[count];
        this.SortKeys = new int[count];
        this.IsDirty = true;
        this.IsLocked = false;
        this.Selected = new bool[count];
    }
}
[System.ComponentModel.Description("Render device info structure.")]
internal struct RenderDeviceInfo {
    [System.ComponentModel.Description("Is the device created. If false, the other fields of this structure are not valid.")]
    public bool DeviceCreated;
    [System.ComponentModel.Description("True if optimal pure device mode is supported.")]
    public bool PureDeviceSupported;
    [System.ComponentModel.Description("True if your graphics adapter supports fast vertex format.")]
    public bool FastVertexFormatSupported;
    [System.ComponentModel.Description("True if your graphics adapter supports vertex processing in hardware (GPU).")]
    public bool HardwareVertexProcessing;
    [System.ComponentModel.Description("True if anti-aliasing is supported.")]
    public bool LineAntialiasingSupported;
    [System.ComponentModel.Description("True if anti-aliasing is supported.")]
    public bool TextureAntialiasingSupported;
    [System.ComponentModel.Description("True 32-bit index buffers are supported")]
    public bool Index32BitSupported;
    [System.ComponentModel.Description("Max index buffer size.")]
    public int MaxIndexBufferSize;
    [System.ComponentModel.Description("Adapter Description.")]
    public string AdapterDescription;
    [System.ComponentModel.Description("GPU chip manufacturer ID.")]
    public int VendorId;
    [System.ComponentModel.Description("Limited support for textures which size is not power of two.")]
    public bool LimitedNonPowerOfTwoTextures;
    [System.ComponentModel.Description("Maximum texture width")]
    public int MaxTextureWidth;
    [System.ComponentModel.Description("Maximum texture height")]
    public int MaxTextureHeight;
    [System.ComponentModel.Category("Chart")]
    [System.ComponentModel.Description("DX Feature level of the current device.")]
    public ElvaRo.RenderingDefinitions.DXFeatureLevel FeatureLevel;
    [System.ComponentModel.Description("True if anti-aliasing is supported.")]
    public bool MultisampleSupported;
    [System.ComponentModel.Description("True if D3DImage was used in drawing of the last frame.")]
    public bool D3DImageUsed;
    [System.ComponentModel.Description("Memory in the graphics card (if information is available).")]
    public long GpuMemory;
    public string DriverVersion;
    public string RenderTechnology;

    /// <summary>
    /// Builds a multi-line text summary in which each boolean flag adds exactly one of two fixed
    /// phrases. The flags only change wording and never drop a line; only the GPU memory line is
    /// optional.
    /// </summary>
    public override string ToString() {
        string a = "Adapter: " + AdapterDescription + " Venfor ID: ";
        // The vendor ID is printed as uppercase hexadecimal, so a VendorId of 255 appears as FF.
        a += this.VendorId.ToString("X");
        // The first capability line reads HAL when DeviceCreated is true and REF otherwise.
        if (DeviceCreated) {
            a += "\nHAL";
        } else {
            a += "\nREF";
        }
        if (PureDeviceSupported) {
            a += ", pure device";
        } else {
            a += ", NOT pure device";
        }
        if (FastVertexFormatSupported) {
            a += ", GPU Vertices.";
        } else {
            a += ", software VPU.";
        }
        if (HardwareVertexProcessing) {
            a += ", Hardware lines";
        } else {
            a += ", NOT hardware lines";
        }
        if (LineAntialiasingSupported) {
            a += "\nAA lines";
        } else {
            a += "\nNO AA lines";
        }
        if (TextureAntialiasingSupported) {
            a += "\nAA Texture filtering";
        } else {
            a += "\nNo AA Texture filtering.";
        }
        if (Index32BitSupported) {
            a += "\n32-bit Index Buffer.";
        } else {
            a += "\n16-bit Index Buffer.";
        }
        if (this.LimitedNonPowerOfTwoTextures) {
            a += "\nLimited Tex 2D support.";
        } else {
            a += "\nFull Tex 2D support.";
        }
        a += "\nDX Feature Level = " + FeatureLevel.ToString();
        a += "\nD3D Image was used: " + (D3DImageUsed ? "Yes" : "No");
        a += "\nMax Tex 2D: " + MaxTextureWidth.ToString() + " x " + MaxTextureHeight.ToString();
        // Memory is printed only when positive, so a value of 0 or below leaves the line out
        // entirely.
        if (0L < GpuMemory) {
            a += "\nGPU Memory:" + GpuMemory.ToString();
        }
        // String concatenation turns a null DriverVersion or RenderTechnology into empty text, so
        // the label still appears with nothing after it.
        a += "\nDriver Version: " + DriverVersion;
        a += "\nRender Technology: " + RenderTechnology;
        return a;
    }
}
internal class LightingSettings {
    public ElvaRo.RenderingDefinitions.PointDouble3D Position;
    public bool UseTarget;
    public ElvaRo.RenderingDefinitions.PointDouble3D Target;
    public double ConstantAttenuation;
    public double LinearAttenuation;
    public double QuadraticAttenuation;
    public double Range;
    public double Falloff;
    public bool Enabled = true;
    public LightType Type = LightType.Directional;
    public ElvaRo.RenderingDefinitions.ColorRD AmbientColor = ElvaRo.RenderingDefinitions.ColorRD.Black;
    public ElvaRo.RenderingDefinitions.ColorRD DiffuseColor = ElvaRo.RenderingDefinitions.ColorRD.White;
    public ElvaRo.RenderingDefinitions.ColorRD SpecularColor = ElvaRo.RenderingDefinitions.ColorRD.White;

    /// <summary>
    /// Copies each argument into its matching field without checks; UseTarget and Target are stored
    /// side by side, and nothing here links one to the other.
    /// </summary>
    public LightingSettings(bool enabled, LightType type, ElvaRo.RenderingDefinitions.ColorRD ambientColor, ElvaRo.RenderingDefinitions.ColorRD diffuseColor, ElvaRo.RenderingDefinitions.ColorRD specularColor, ElvaRo.RenderingDefinitions.PointDouble3D position, bool useTarget, ElvaRo.RenderingDefinitions.PointDouble3D target, double constantAttenuation, double linearAttenuation, double quadraticAttenuation, double range, double falloff) {
        this.Enabled = enabled;
        this.Type = type;
        this.AmbientColor = ambientColor;
        this.DiffuseColor = diffuseColor;
        this.SpecularColor = specularColor;
        this.Position = position;
        this.UseTarget = useTarget;
        this.Target = target;
        this.ConstantAttenuation = constantAttenuation;
        this.LinearAttenuation = linearAttenuation;
        this.QuadraticAttenuation = quadraticAttenuation;
        this.Range = range;
        this.Falloff = falloff;
    }
}
/// <summary>
/// A mutable struct of counters. Calling Reset on a copy, such as one returned from a property
/// getter, clears only that copy and not the stored value.
/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal struct RenderStatistics {
    public int DrawCalls;
    public int Vertices;
    public int Primitives;
    public int Lines;
    public int Triangles;
    public int Points;
    public int Textures;
    public int TextureBytes;
    public int BufferBytes;

    /// <summary>
    /// Sets all nine counters back to zero, including both byte totals.
    /// </summary>
    public void Reset() {
        this.DrawCalls = 0;
        this.Vertices = 0;
        this.Primitives = 0;
        this.Lines = 0;
        this.Triangles = 0;
        this.Points = 0;
        this.Textures = 0;
        this.BufferBytes = 0;
        this.TextureBytes = 0;
    }
}
/// <summary>
/// A value type, so assigning a DrawStyle copies every field, and changes to the copy leave the
/// original untouched.
/// </summary>
internal struct DrawStyle {
    public PrimitiveKind Kind;
    public int TextureIndex;
    public bool Visible;
    public float Width;
    public float Size;
    public int PatternLength;
    public int PatternGap;
    public int PatternSteps;
    public LinePattern Pattern;
    public BlendMode Blend;
    public float Opacity;
    public int SegmentCount;
    public float PatternOffset;
    public int LayerIndex;
    public float PatternScale;
    public ElvaRo.RenderingDefinitions.PointInt Offset;
    public FillMode Fill;
    public CapStyle Cap;
    public ElvaRo.RenderingDefinitions.SizeFloat3D Size3D;
    public int Step;
    public double RotationX;
    public double RotationY;
    public double RotationZ;
    public bool UseShading;

    /// <summary>
    /// Chains to the full constructor with no pattern lengths, gaps, steps or segments, an opacity
    /// of 1, a pattern offset of 0 and a pattern scale of 1.
    /// </summary>
    public DrawStyle(PrimitiveKind kind, float width, float size) : this(kind, width, size, 0, 0, 0, 0, 1f, 0f, 1f) { }

    /// <summary>
    /// As a struct constructor, it assigns every field, filling those without a parameter with
    /// fixed starting values.
    /// </summary>
    public DrawStyle(PrimitiveKind kind, float width, float size, int patternLength, int patternGap, int patternSteps, int segmentCount, float opacity, float patternOffset, float patternScale = 1f) {
        this.Kind = kind;
        this.Width = width;
        this.Size = size;
        this.PatternLength = patternLength;
        this.PatternGap = patternGap;
        this.PatternSteps = patternSteps;
        this.SegmentCount = segmentCount;
        this.Opacity = opacity;
        this.PatternOffset = patternOffset;
        this.PatternScale = patternScale;
        // A TextureIndex of -1 is the starting value; the comparison below treats it like any
        // other index.
        this.TextureIndex = -1;
        this.Visible = true;
        this.Pattern = LinePattern.Solid;
        this.Blend = BlendMode.Normal;
        this.LayerIndex = 0;
        this.Cap = CapStyle.Flat;
        this.Fill = FillMode.Solid;
        this.Size3D = default(ElvaRo.RenderingDefinitions.SizeFloat3D);
        // Step starts at 1 rather than the zero a default struct would hold, so a DrawStyle built
        // with default(DrawStyle) differs from one made by this constructor.
        this.Step = 1;
        this.RotationX = 0;
        this.RotationY = 0;
        this.RotationZ = 0;
        this.Offset = default(ElvaRo.RenderingDefinitions.PointInt);
        this.UseShading = false;
    }

    /// <summary>
    /// Compares fields one by one with ==; Offset and UseShading are not among them, so two styles
    /// that differ only there count as equal. Floating-point == makes any NaN field unequal, so a
    /// style whose Width is NaN is not equal even to itself.
    /// </summary>
    public bool IsEqualTo(DrawStyle other) {
        DrawStyle a = other;
        return a.PatternOffset == this.PatternOffset && a.Visible == this.Visible && a.PatternScale == this.PatternScale && a.Opacity == this.Opacity && a.PatternLength == this.PatternLength && a.PatternGap == this.PatternGap && a.PatternSteps == this.PatternSteps && a.LayerIndex == this.LayerIndex && a.SegmentCount == this.SegmentCount && a.Step == this.Step && a.Blend == this.Blend && a.Pattern == this.Pattern && a.Size == this.Size && a.RotationX == this.RotationX && a.RotationY == this.RotationY && a.RotationZ == this.RotationZ && a.Kind == this.Kind && a.Cap == this.Cap && a.Fill == this.Fill && a.Size3D.Width == this.Size3D.Width && a.Size3D.Height == this.Size3D.Height && a.Size3D.Depth == this.Size3D.Depth && a.TextureIndex == this.TextureIndex && a.Width == this.Width;
    }
}
