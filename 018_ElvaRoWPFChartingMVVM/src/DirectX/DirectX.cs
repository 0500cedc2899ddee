/*
 * Declares the shared vocabulary of the DirectX chart renderer: enums for drawing kinds and
 * layers, series, line, fill, text and export options, and result and message codes. It also
 * declares interfaces for shader sources, image sources, primitive drawers and named items, plus
 * plain data structs. No method bodies run here. The interfaces fix only call shapes, and the
 * structs only hold field data, two of them with a fixed byte layout. Many members carry
 * DescriptionAttribute text, which reflection and TypeDescriptor can read and which has no effect
 * on the values.
 */
using ElvaRo.RenderingDefinitions;
using SharpDX.Direct3D11;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace ElvaRo.WPF.ChartingMVVM.DirectX {
    /// <summary>
    /// Members start at 1, so default(LCDrawDataType) is 0, which names no member; a field left
    /// uninitialized is not Undefined. The numbers also differ from DrawLayer's: casting Dots (2)
    /// to DrawLayer gives Polygons, so a cast between the two does not keep the name.
    /// </summary>
    [Description("Draw data type.")]
    internal enum LCDrawDataType {
        Undefined = 1,
        Dots = 2,
        Lines = 3,
        Strips = 4,
        Faces = 5,
        Polygons = 6,
        Bitmap = 7,
        Graph = 8,
        Background = 9
    }

    /// <summary>
    /// Implementations are IDisposable, so whoever holds one is responsible for calling Dispose.
    /// GetMacros takes an int array of the same type that GetVariantKeys returns and yields SharpDX
    /// ShaderMacro entries for that set of keys.
    /// </summary>
    internal interface IShaderSource : IDisposable {
        int[] GetVariantKeys();
        string GetSourceCode();
        SharpDX.Direct3D.ShaderMacro[] GetMacros(int[] variantKeys);
    }

    /// <summary>
    /// Marked [Flags] with None as 0. Test Enabled with a bitwise AND or HasFlag(Enabled);
    /// HasFlag(None) is true for every value, so it cannot detect the empty case.
    /// </summary>
    [Flags]
    internal enum RenderFlags {
        None = 0,
        Enabled = 1
    }

    /// <summary>
    /// Only the listed numbers have names, and there are gaps, for example 10 to 13. Casting such a
    /// raw code gives an unnamed value: ToString returns just the digits, and Enum.IsDefined
    /// returns false.
    /// </summary>
    internal enum NativeResultCode {
        Code7 = 7,
        Code8 = 8,
        Code9 = 9,
        Code14 = 14,
        Code15 = 15,
        Code16 = 16,
        Code19 = 19,
        Code20 = 20,
        Code22 = 22,
        Code23 = 23,
        Code24 = 24,
        Code25 = 25,
        Code26 = 26,
        Code27 = 27,
        Code28 = 28,
        Code29 = 29,
        Code34 = 34,
        Code35 = 35,
        Code36 = 36,
        Code37 = 37,
        Code38 = 38,
        Code48 = 48,
        Code52 = 52,
        Code53 = 53,
        Code54 = 54,
        Code55 = 55,
        Code56 = 56,
        Code57 = 57,
        Code58 = 58,
        Code59 = 59,
        Code60 = 60,
        Code128 = 128,
        Code129 = 129,
        Code130 = 130,
        Code131 = 131,
        Code132 = 132,
        Code133 = 133,
        Code134 = 134,
        Code135 = 135,
        Code136 = 136,
        Code137 = 137,
        Code139 = 139,
        Code140 = 140,
        Code141 = 141,
        Code142 = 142,
        Code143 = 143,
        Code145 = 145,
        Code146 = 146,
        Code147 = 147,
        Code148 = 148,
        Code151 = 151,
        Code152 = 152,
        Code154 = 154,
        Code155 = 155,
        Code156 = 156,
        Code157 = 157,
        Code158 = 158,
        Code159 = 159,
        Code160 = 160,
        Code161 = 161,
        Code162 = 162,
        Code163 = 163,
        Code165 = 165,
        Code166 = 166,
        Code167 = 167,
        Code168 = 168,
        Code170 = 170,
        Code171 = 171,
        Code172 = 172,
        Code173 = 173,
        Code174 = 174,
        Code175 = 175,
        Code176 = 176,
        Code178 = 178,
        Code179 = 179,
        Code180 = 180,
        Code181 = 181,
        Code182 = 182,
        Code183 = 183,
        Code184 = 184,
        Code185 = 185,
        Code186 = 186,
        Code187 = 187,
        Code188 = 188,
        Code189 = 189,
        Code190 = 190,
        Code191 = 191,
        Code192 = 192,
        Code193 = 193,
        Code194 = 194,
        Code195 = 195,
        Code198 = 198,
        Code199 = 199,
        Code200 = 200,
        Code201 = 201,
        Code202 = 202,
        Code203 = 203,
        Code204 = 204,
        Code205 = 205,
        Code206 = 206,
        Code207 = 207,
        Code208 = 208,
        Code209 = 209
    }

    /// <summary>
    /// Starts at 1, so a zero-initialized RenderPassKind matches none of the three passes.
    /// </summary>
    internal enum RenderPassKind {
        Pass1 = 1,
        Pass2 = 2,
        Pass3 = 3
    }

    /// <summary>
    /// None is 1, not 0, so a default SelectionMode is not None but an unnamed 0.
    /// </summary>
    internal enum SelectionMode {
        None = 1,
        Single = 2,
        Multiple = 3
    }

    /// <summary>
    /// Off is 0, so a default-initialized value reads as Off.
    /// </summary>
    internal enum PixelPerfectMode {
        Off = 0,
        On = 1,
        Auto = 2
    }

    internal enum ResourceKind {
        Kind1 = 1,
        Kind2 = 2,
        Kind3 = 3,
        Kind4 = 4,
        Kind5 = 5
    }

    /// <summary>
    /// Only the listed numbers are named; any other int cast to this type keeps its value but has
    /// no name.
    /// </summary>
    internal enum WindowMessage {
        Message2 = 2,
        Message3 = 3,
        Message16 = 16,
        Message17 = 17,
        Message18 = 18,
        Message19 = 19,
        Message20 = 20,
        Message21 = 21,
        Message22 = 22,
        Message23 = 23,
        Message256 = 256,
        Message257 = 257,
        Message258 = 258,
        Message259 = 259
    }

    /// <summary>
    /// The numbering skips 12 and 13, so a loop from 1 to 19 passes through two unnamed values.
    /// </summary>
    internal enum ChartElementKind {
        Element1 = 1,
        Element2 = 2,
        Element3 = 3,
        Element4 = 4,
        Element5 = 5,
        Element6 = 6,
        Element7 = 7,
        Element8 = 8,
        Element9 = 9,
        Element10 = 10,
        Element11 = 11,
        Element14 = 14,
        Element15 = 15,
        Element16 = 16,
        Element17 = 17,
        Element18 = 18,
        Element19 = 19
    }

    /// <summary>
    /// Horizontal is 0 and is therefore the default; VerticalGridStripStyle stores one of these in
    /// Axis1LabelDirectionStackDirection.
    /// </summary>
    internal enum Orientation {
        Horizontal = 0,
        Vertical = 1
    }

    internal enum UpdateKind {
        Update1 = 1,
        Update2 = 2,
        Update3 = 3,
        Update4 = 4,
        Update5 = 5
    }

    /// <summary>
    /// None is 0, so a default RenderTargetKind is None.
    /// </summary>
    internal enum RenderTargetKind {
        None = 0,
        Target1 = 1,
        Target2 = 2,
        Target3 = 3,
        Target4 = 4,
        Target5 = 5,
        Target6 = 6,
        Target7 = 7
    }

    /// <summary>
    /// The numbers rise with the names, so a comparison such as quality &gt;= QualityLevel.Medium
    /// holds for Medium and High.
    /// </summary>
    internal enum QualityLevel {
        Low = 0,
        Medium = 1,
        High = 2
    }

    [Description("Arrow style")]
    internal enum ArrowStyle {
        [Description("No arrow")]
        None = 0,
        [Description("Square")]
        Square = 1,
        [Description("Arrow")]
        Arrow = 2,
        [Description("Circle")]
        Circle = 3,
        [Description("Caliper")]
        Caliper = 4
    }

    [Description("The contour line type for Intensity/Color map series, 2D")]
    internal enum IntensityContourLineType {
        [Description("No contour line.")]
        None = 0,
        [Description("Performance optimized thin zone at palette step edge.")]
        FastZone = 1,
        [Description("Performance optimized thin zone at palette step edge, various colors set by the palette.")]
        FastPalettedZone = 2,
        [Description("The contour lines are made with actual lines. Single color.")]
        ColorLine = 3,
        [Description("The contour lines are made with actual lines. Various colors set by the palette.")]
        PalettedLine = 4
    }

    [Description("The contour line type for Surface series, 3D")]
    internal enum SurfaceContourLineType {
        [Description("No contour line.")]
        None = 0,
        [Description("Performance optimized thin vertical zones based on Y-field (height). All lines use same color..")]
        FastZone = 1,
        [Description("Performance optimized thin zone at palette step edge based on Y-field (height), various colors set by the palette.")]
        FastPalettedZone = 2,
        [Description("The contour lines is calculated based on Y-field (height in the 3D Surface series data point). Single color.")]
        ColorLineByY = 3,
        [Description("The contour lines is calculated based on Y-field (height in the 3D Surface series data point). Various colors set by the palette.")]
        PalettedLineByY = 4,
        [Description("The contour lines is calculated based on Value-field (in the 3D Surface series data point). Single color.")]
        ColorLineByValue = 5,
        [Description("The contour lines is calculated based on Value-field (in the 3D Surface series data point). Various colors set by the palette.")]
        PalettedLineByValue = 6
    }

    [Description("Surface series wireframe type")]
    internal enum SurfaceWireframeType {
        [Description("No wireframe.")]
        None = 0,
        [Description("Wireframe mesh, solid color.")]
        Wireframe = 1,
        [Description("Wireframe mesh, paletted color by Value.")]
        WireframePalettedByValue = 2,
        [Description("Source data point colored.")]
        WireframeSourcePointColored = 3,
        [Description("Dots.")]
        Dots = 4,
        [Description("Dots, paletted.")]
        DotsPaletted = 5,
        [Description("Dots, source data point colored.")]
        DotsSourcePointColored = 6
    }

    /// <summary>
    /// Uses the same numbers as SurfaceWireframeType, so a cast keeps each member's position. Value
    /// 2 is WireframePaletted here and WireframePalettedByValue there.
    /// </summary>
    [Description("Surface series wireframe type")]
    internal enum MeshWireframeType {
        [Description("No wireframe.")]
        None = 0,
        [Description("Wireframe mesh, solid color.")]
        Wireframe = 1,
        [Description("Wireframe mesh, paletted color.")]
        WireframePaletted = 2,
        [Description("Source data point colored.")]
        WireframeSourcePointColored = 3,
        [Description("Dots.")]
        Dots = 4,
        [Description("Dots, paletted.")]
        DotsPaletted = 5,
        [Description("Dots, source data point colored.")]
        DotsSourcePointColored = 6
    }

    [Description("Intensity series fill style")]
    internal enum IntensityFillStyle {
        [Description("No fill.")]
        None = 0,
        [Description("Coloring is made from surface data point array colors.")]
        FromSurfacePoints = 1,
        [Description("Single color tone applied over base color.")]
        Toned = 2,
        [Description("Paletted, various colors set by the palette, applied over base color.")]
        Paletted = 3
    }

    /// <summary>
    /// MeshShape and BarShape number their shapes differently: Cylinder is 2 here and 1 in
    /// BarShape. A cast between the two therefore changes the shape.
    /// </summary>
    internal enum MeshShape {
        [Description("Box.")]
        Box = 0,
        [Description("Sphere.")]
        Sphere = 1,
        [Description("Cylinder.")]
        Cylinder = 2,
        [Description("Cone.")]
        Cone = 3,
        [Description("Torus.")]
        Torus = 4,
        [Description("Ellipsoid.")]
        Ellipsoid = 5
    }

    internal enum BarShape {
        [Description("Box.")]
        Box = 0,
        [Description("Cylinder.")]
        Cylinder = 1,
        [Description("Rounded cylinder.")]
        RoundedCylinder = 2,
        [Description("Cone.")]
        Cone = 3,
        [Description("Cone reversed.")]
        ConeReversed = 4,
        [Description("Pyramid.")]
        Pyramid = 5,
        [Description("Pyramid reversed.")]
        PyramidReversed = 6,
        [Description("Ellipsoid.")]
        Ellipsoid = 7,
        [Description("Beveled.")]
        Beveled = 8
    }

    /// <summary>
    /// Vertical and Horizontal are their own values, 5 and 6, not combinations of Up, Down, Left or
    /// Right.
    /// </summary>
    [Description("Directions.")]
    internal enum Direction {
        [Description("None.")]
        None = 0,
        [Description("Right.")]
        Right = 1,
        [Description("Up.")]
        Up = 2,
        [Description("Left.")]
        Left = 3,
        [Description("Down.")]
        Down = 4,
        [Description("Vertical (right).")]
        Vertical = 5,
        [Description("Horizontal (down).")]
        Horizontal = 6
    }

    /// <summary>
    /// Starts at 1, so default(Alignment) is 0 and is none of Negative, Center or Positive.
    /// </summary>
    [Description("General alignment.")]
    internal enum Alignment {
        [Description("Towards negative side from the position.")]
        Negative = 1,
        [Description("Center in relation to the position.")]
        Center = 2,
        [Description("Towards positive coordinates from the position.")]
        Positive = 3
    }

    [Description("Gradient fill type.")]
    internal enum GradientFill {
        [Description("Solid fill, no gradient.")]
        Solid = 0,
        [Description("Linear gradient.")]
        Linear = 1,
        [Description("Gradient is shaded towards circle edges.")]
        Radial = 2,
        [Description("Gradient is shaded towards area edges like ellipse.")]
        Elliptic = 3,
        [Description("Gradient is shaded from color1 to color2 and back to color1..")]
        Cylindrical = 4
    }

    /// <summary>
    /// Shares 0 and 1 with GradientFill, but 2 is Edges here and Radial there. A cast from
    /// GradientFill therefore maps Radial to Edges and Elliptic (3) to an unnamed value.
    /// </summary>
    [Description("Gradient fill type.")]
    internal enum AreaGradientFill {
        [Description("Solid fill, no gradient.")]
        Solid = 0,
        [Description("Linear gradient.")]
        Linear = 1,
        [Description("Gradient is shaded towards area edges like ellipse.")]
        Edges = 2
    }

    [Description("Point shape.")]
    internal enum PointShape {
        [Description("Hollow Basic Active.")]
        HollowBasicActive = 0,
        [Description("Hollow Basic.")]
        HollowBasic = 1,
        [Description("Hollow Harmonic.")]
        HollowHarmonic = 2,
        [Description("Hollow Active Sideband.")]
        HollowActiveSideband = 3,
        [Description("Hollow Sideband.")]
        HollowSideband = 4,
        [Description("Hollow tailed Active.")]
        HollowTailedActive = 5,
        [Description("Hollow Tailed.")]
        HollowTailed = 6,
        [Description("Rectangle.")]
        Rectangle = 7,
        [Description("Triangle.")]
        Triangle = 8,
        [Description("Circle.")]
        Circle = 9,
        [Description("Flag.")]
        Flag = 10,
        [Description("Flag with lightning bolt.")]
        FlagWithBolt = 11,
        [Description("Cross.")]
        Cross = 12,
        [Description("Aiming cross.")]
        AimingCross = 13,
        [Description("Bitmap graphics.")]
        Bitmap = 14
    }

    internal enum CoordinateSpace {
        Screen = 0,
        World = 1
    }

    /// <summary>
    /// Numbered 0 to 11 without gaps. Sorting by value puts Bitmap (0) first and Overlay (11) last,
    /// an order unrelated to LCDrawDataType's numbers.
    /// </summary>
    internal enum DrawLayer {
        Bitmap = 0,
        Faces = 1,
        Polygons = 2,
        Graph = 3,
        Undefined = 4,
        Dots = 5,
        Text = 6,
        Lines = 7,
        Strips = 8,
        Background = 9,
        Annotations = 10,
        Overlay = 11
    }

    /// <summary>
    /// Each member is an explicit int, and Solid is negative. Values are stored and compared as
    /// whole ints, so any other int cast to LinePattern has no name.
    /// </summary>
    [Description("Line patterns.")]
    internal enum LinePattern {
        [Description("Solid line.")]
        Solid = -1,
        [Description("Dot line.")]
        Dot = 252645135,
        [Description("Dash line.")]
        Dash = 65535,
        [Description("Dash-dot line.")]
        DashDot = 67092528,
        [Description("Small dot line.")]
        SmallDot = 1431655765
    }

    [Description("Line anti-aliasing.")]
    internal enum LineAntialias {
        [Description("No anti-aliasing.")]
        None = 0,
        [Description("Normal, suitable for most cases. The smoothing quality is determined by chart's AntiAliasLevel.")]
        Normal = 1
    }

    [Description("Line rendering optimization for 3D lines.")]
    internal enum LineOptimization {
        [Description("Line rendering with one pixel wide line.")]
        Hairline = 0,
        [Description("Line rendering as flat with specified width (by world coordinates).")]
        Normal = 1,
        [Description("Line as shaded with specified width.")]
        Shaded = 2
    }

    [Description("Bitmap fill layout.")]
    internal enum BitmapFillLayout {
        [Description("Center the image.")]
        Center = 0,
        [Description("Stretch to fit width and height.")]
        Stretch = 1,
        [Description("Tile images.")]
        Tile = 2,
        [Description("Fit image to fill area and keep original image aspect ratio.")]
        Fit = 3
    }

    [Description("Polyline joints drawing style.")]
    internal enum PolylineJointStyle {
        [Description("Polyline joints are connected with circles")]
        Circles = 0,
        [Description("Polyline joints are connected with simple triangles")]
        Triangles = 1
    }

    [Description("Border type.")]
    internal enum BorderType {
        [Description("No border")]
        None = 0,
        [Description("Border is inside the object")]
        Inner = 1,
        [Description("Border is outside the object")]
        Outer = 2
    }

    [Description("Light type")]
    internal enum LightType {
        [Description("Directional with parallel light beams")]
        Directional = 0,
        [Description("Point of light, like sun")]
        Point = 1
    }

    [Description("Intensity series performance optimization.")]
    internal enum IntensitySeriesOptimization {
        [Description("Optimize series to give better performance with data changing frequently (node positions, colors and intensity values)")]
        DynamicData = 0,
        [Description("Optimize series to give better performance with data changing frequently (intensity values only)")]
        DynamicValuesOnly = 1,
        [Description("Optimize series to give better performance with data that is not changed frequently")]
        StaticData = 2
    }

    /// <summary>
    /// Default is 0 and is a separate choice from Hardware, Software and Reference.
    /// </summary>
    [Description("Rendering device type.")]
    internal enum RenderDeviceType {
        Default = 0,
        Hardware = 1,
        Software = 2,
        Reference = 3
    }

    internal enum AxisTickGridStyle {
        [Description("Style Ticks and Grid.")]
        TicksAndGrid = 0,
        [Description("Style Tick.")]
        Tick = 1,
        [Description("Style Grid.")]
        Grid = 2
    }

    [Description("Waterfall series wireframe type")]
    internal enum WaterfallWireframeType {
        [Description("No wireframe.")]
        None = 0,
        [Description("Wireframe mesh, solid color.")]
        Wireframe = 1,
        [Description("Wireframe, source data point colored.")]
        WireframeSourcePointColored = 2,
        [Description("Wireframe mesh, paletted color.")]
        WireframePaletted = 3
    }

    internal enum ThreadingMode {
        Mode0 = 0,
        Mode1 = 1,
        Mode2 = 2
    }

    /// <summary>
    /// Not marked [Flags], so Read | Write gives 3, which has no name; ToString prints "3" and
    /// HasFlag tests still work on the bits.
    /// </summary>
    internal enum AccessMode {
        None = 0,
        Read = 1,
        Write = 2
    }

    internal enum SamplingMode {
        Default = 0,
        Off = 1,
        Auto = 2,
        Custom = 3
    }

    /// <summary>
    /// Default (0) is its own member, separate from Level1 through Level7.
    /// </summary>
    internal enum MultisampleLevel {
        Default = 0,
        Level1 = 1,
        Level2 = 2,
        Level3 = 3,
        Level4 = 4,
        Level5 = 5,
        Level6 = 6,
        Level7 = 7
    }

    /// <summary>
    /// IImageSource.GetRowOrder returns one of these two values.
    /// </summary>
    internal enum PixelRowOrder {
        TopDown = 0,
        BottomUp = 1
    }

    internal enum ColorOrder {
        Bgra = 0,
        Rgba = 1
    }

    internal enum ImageFileFormat {
        Format0 = 0,
        Format1 = 1,
        Format2 = 2,
        Format3 = 3,
        Format4 = 4,
        Format5 = 5
    }

    /// <summary>
    /// The underlying type is uint because 0x8007000E exceeds int.MaxValue (2147483647). An int
    /// HRESULT with the same bits is negative and equals this member only after an unchecked cast
    /// to uint.
    /// </summary>
    internal enum HResultCode : uint {
        OutOfMemory = 0x8007000E
    }

    /// <summary>
    /// The flipped default of false on GetBytes is bound at the call site from the static type. A
    /// call made through this interface uses false even if an implementing class declares another
    /// default. Both Save overloads report their outcome as a bool, and only the stream overload
    /// takes an ImageFileFormat.
    /// </summary>
    internal interface IImageSource {
        SizeFloat GetSize();
        int GetStride();
        PixelRowOrder GetRowOrder();
        byte[] GetBytes(bool flipped = false);
        bool Save(Stream stream, ImageFileFormat format);
        bool Save(string fileName);
    }

    /// <summary>
    /// Each color is passed as a single int, the same field type as GridVertexData.colorARGB and
    /// IntensityPoint.color. Arcs take a center, a radius and start and end angles, with no
    /// separate bounding box.
    /// </summary>
    internal interface IPrimitiveDrawer {
        void DrawPoint(PointFloat point, int color);
        void DrawLine(PointFloat point1, PointFloat point2, int color);
        void DrawRectangle(PointFloat point1, PointFloat point2, int color);
        void DrawArc(PointFloat center, float radius, float startAngle, float endAngle, int color);
        bool Enabled {
            get;
            set;
        }
    }

    /// <summary>
    /// A mutable struct, so assignment copies every field. This includes the texture IntPtr, so two
    /// copies hold the same handle, and the struct itself does not release it. The four fields
    /// marked [NonSerialized] are the only ones the attribute affects.
    /// </summary>
    internal struct VerticalGridStripStyle {
        public UInt32 FillColor;
        public bool PatternStripes;
        public bool Axis1LabelDirectionInverted;
        [NonSerialized]
        public Orientation Axis1LabelDirectionStackDirection;
        public bool Axis1LabelDirectionAltStackDir;
        public bool Axis1LabelsVisible;
        [NonSerialized]
        public SizeFloat SizeSetByUser;
        public bool SizesForTickAreaUsed;
        [NonSerialized]
        public PixelPerfectMode PixelPerfect;
        [NonSerialized]
        public GPUPreference GpuPreference;
        public bool PrimaryEven;
        public bool SecondaryEven;
        public double RangeStart;
        public double RangeEnd;
        public IntPtr texture;
    }

    /// <summary>
    /// EditorBrowsable(Never) hides the type from IntelliSense for other assemblies. Because value
    /// is a string reference, the struct is not blittable and cannot be copied to native memory as
    /// raw bytes.
    /// </summary>
    [EditorBrowsableAttribute( EditorBrowsableState.Never )]
    internal struct StructurePresentDataPart {
        public long offset;
        public bool valueInUse;
        public string value;
    }

    /// <summary>
    /// Sequential layout with Pack = 1 fixes the byte offsets by field order. Every field is 4
    /// bytes, so there is no padding and the size is 48. Position starts at byte 8, the normal at
    /// 20, the texture coordinates at 32, colorARGB at 40 and flags at 44. Reordering fields shifts
    /// these offsets.
    /// </summary>
    [StructLayout( LayoutKind.Sequential, Pack = 1 )]
    internal struct GridVertexData {
        public int column;
        public int row;
        public float positionX;
        public float positionY;
        public float positionZ;
        public float normalX;
        public float normalY;
        public float normalZ;
        public float textureU;
        public float textureV;
        public int colorARGB;
        public int flags;
    }

    /// <summary>
    /// Eight bytes, with u at offset 0 and v at offset 4, the same order as textureU and textureV
    /// in GridVertexData.
    /// </summary>
    [StructLayout( LayoutKind.Sequential, Pack = 1 )]
    internal struct TextureCoordinate {
        public float u;
        public float v;
    }

    /// <summary>
    /// Four long fields, so with the default sequential layout for C# structs it is 32 bytes.
    /// Offsets and lengths can exceed int's 2147483647 limit.
    /// </summary>
    [EditorBrowsableAttribute( EditorBrowsableState.Never )]
    internal struct StructurePresentDataRange {
        public long offset;
        public long length;
        public long valueOffset;
        public long valueLength;
    }

    internal enum TextFontStyle {
        Normal = 0,
        Oblique = 1,
        Italic = 2
    }

    /// <summary>
    /// Several names share one value: ExtraLight and UltraLight are both 200, and Normal and
    /// Regular are both 400. Enum.ToString on such a value may return either name. A switch cannot
    /// list two aliases as separate case labels, because they are the same constant.
    /// </summary>
    internal enum TextFontWeight {
        Thin = 100,
        ExtraLight = 200,
        UltraLight = 200,
        Light = 300,
        SemiLight = 350,
        Normal = 400,
        Regular = 400,
        Medium = 500,
        DemiBold = 600,
        SemiBold = 600,
        Bold = 700,
        ExtraBold = 800,
        UltraBold = 800,
        Black = 900,
        Heavy = 900,
        ExtraBlack = 950,
        UltraBlack = 950
    }

    internal interface INamedItem {
        string Name {
            get;
            set;
        }
    }

    /// <summary>
    /// Starts at 0, so a default ExportItemKind is Item0.
    /// </summary>
    internal enum ExportItemKind {
        Item0 = 0,
        Item1 = 1,
        Item2 = 2,
        Item3 = 3,
        Item4 = 4,
        Item5 = 5,
        Item6 = 6,
        Item7 = 7,
        Item8 = 8,
        Item9 = 9,
        Item10 = 10
    }

    /// <summary>
    /// Starts at 0, so a default ExportStatus is Status0.
    /// </summary>
    internal enum ExportStatus {
        Status0 = 0,
        Status1 = 1,
        Status2 = 2,
        Status3 = 3,
        Status4 = 4
    }
}
