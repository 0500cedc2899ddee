using System.Windows.Media;

namespace LightningChart.WPF.ChartingMVVM
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal struct CounterSet
    {
        public long Counter1;
        public long Counter2;
        public long Counter3;
        public long Counter4;
        public long Counter5;
        public long Counter6;
        public object Tag;
        /// <summary>
        /// Every field is already zero or null in new CounterSet(), so the result equals
        /// default(CounterSet). The assignments only state that starting point explicitly.
        /// </summary>
        public static CounterSet Create()
        {
            CounterSet counterSet = new CounterSet();
            counterSet.Counter1 = 0L;
            counterSet.Counter2 = 0L;
            counterSet.Counter6 = 0L;
            counterSet.Counter3 = 0L;
            counterSet.Counter4 = 0L;
            counterSet.Counter5 = 0L;
            counterSet.Tag = null;
            return counterSet;
        }
    }
    /// <summary>
    /// Double-precision counterpart of SampleSingle. Color is a packed integer, not a
    /// System.Windows.Media.Color.
    /// </summary>
    internal struct SampleDouble
    {
        /// <summary>
        /// X value.
        /// </summary>
        [System.ComponentModel.Description("X value.")]
        public double X;
        /// <summary>
        /// Y value.
        /// </summary>
        [System.ComponentModel.Description("Y value.")]
        public double Y;
        /// <summary>
        /// Color value.
        /// </summary>
        [System.ComponentModel.Description("Color value.")]
        public int Color;
        /// <summary>
        /// Tag. Freely assignable object.
        /// </summary>
        [System.ComponentModel.Description("Tag. Freely assignable object.")]
        public object Tag;
        /// <summary>
        /// Initializes a new SampleDouble structure.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="color">Color value. see e.g. System.Windows.Media.Colors</param>
        public SampleDouble(
          double x,
          double y,
          int color)
        {
            X = x;
            Y = y;
            Color = color;
            // A struct constructor must assign every field before it returns, so Tag is cleared
            // here even though no tag is passed in.
            Tag = null;
        }
        /// <summary>
        /// Initializes a new SampleDouble structure.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="color">Color value. see e.g. System.Windows.Media.Colors</param>
        /// <param name="tag">Tag. Freely assignable object.</param>
        public SampleDouble(
          double x,
          double y,
          int color,
          object tag)
        {
            X = x;
            Y = y;
            Color = color;
            Tag = tag;
        }

        /// <summary>
        /// Always returns an empty string, so debugger displays and string formatting show nothing
        /// for this sample.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    }
    /// <summary>
    /// Single-precision sample that the rendering engine can use through the interface it
    /// implements.
    /// </summary>
    internal struct SampleSingle : ElvaRo.RenderingEngine.RenderingEngineBase.xwbzc
    {
        /// <summary>
        /// X value.
        /// </summary>
        [System.ComponentModel.Description("X value.")]
        public float X;
        /// <summary>
        /// Y value.
        /// </summary>
        [System.ComponentModel.Description("Y value.")]
        public float Y;
        /// <summary>
        /// Color value.
        /// </summary>
        [System.ComponentModel.Description("Color value.")]
        public int Color;
        /// <summary>
        /// Tag. Freely assignable object.
        /// </summary>
        [System.ComponentModel.Description("Tag. Freely assignable object.")]
        public object Tag;

        /// <summary>
        /// Explicit implementation maps the rendering engine's accessors straight onto X, Y and
        /// Color, so the engine reads and writes these fields directly. Tag is not exposed through
        /// this interface.
        /// </summary>
        float ElvaRo.RenderingEngine.RenderingEngineBase.xwbzc.muelv { get { return X; } set { X = value; } }
        float ElvaRo.RenderingEngine.RenderingEngineBase.xwbzc.muelw { get { return Y; } set { Y = value; } }
        int ElvaRo.RenderingEngine.RenderingEngineBase.xwbzc.muelx { get { return Color; } set { Color = value; } }
        /// <summary>
        /// Initializes a new SampleSingle structure.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="color">Color value. see e.g. System.Windows.Media.Colors</param>
        public SampleSingle(
          float x,
          float y,
          int color)
        {
            X = x;
            Y = y;
            Color = color;
            // Tag is assigned for the same reason, because all fields must be set before the
            // constructor returns.
            Tag = null;
        }
        /// <summary>
        /// Initializes a new SampleSingle structure.
        /// </summary>
        /// <param name="x">X value.</param>
        /// <param name="y">Y value.</param>
        /// <param name="color">Color value. see e.g. System.Windows.Media.Colors</param>
        /// <param name="tag">Tag. Freely assignable object.</param>
        public SampleSingle(
          float x,
          float y,
          int color,
          object tag)
        {
            X = x;
            Y = y;
            Color = color;
            Tag = tag;
        }

        /// <summary>
        /// Always returns an empty string, as SampleDouble does.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
    }
    /// <summary>
    /// Axis-aligned box described by its center and its full size, not its half size.
    /// </summary>
    internal struct Box3D
    {
        public ElvaRo.RenderingDefinitions.SizeFloat3D Size;
        public ElvaRo.RenderingDefinitions.PointFloat3D Center;
        public Box3D(
          ElvaRo.RenderingDefinitions.PointFloat3D center,
          ElvaRo.RenderingDefinitions.SizeFloat3D size)
        {
            Size = size;
            Center = center;
        }

        /// <summary>
        /// Builds a new array on every read, so callers may modify it freely; cache the result in
        /// tight loops. The first four corners lie on the -Depth face and the last four on the
        /// +Depth face, each face ordered (-W,-H), (-W,+H), (+W,+H), (+W,-H), so corner i and
        /// corner i+4 differ only in depth. Code that draws edges from these indices depends on
        /// this order.
        /// </summary>
        public ElvaRo.RenderingDefinitions.PointFloat3D[] Corners
        {
            get
            {
                // Half extents are measured from Center. For example, Size (4, 2, 6) at Center (1,
                // 1, 1) gives corner 0 at (-1, 0, -2) and corner 6 at (3, 2, 4). A negative size
                // mirrors the corners without raising an error.
                float halfWidth = Size.Width / 2f;
                float halfHeight = Size.Height / 2f;
                float halfDepth = Size.Depth / 2f;
                return new ElvaRo.RenderingDefinitions.PointFloat3D[]
                {
          Center + new ElvaRo.RenderingDefinitions.PointFloat3D(-halfWidth, -halfHeight, -halfDepth),
          Center + new ElvaRo.RenderingDefinitions.PointFloat3D(-halfWidth, halfHeight, -halfDepth),
          Center + new ElvaRo.RenderingDefinitions.PointFloat3D(halfWidth, halfHeight, -halfDepth),
          Center + new ElvaRo.RenderingDefinitions.PointFloat3D(halfWidth, -halfHeight, -halfDepth),
          Center + new ElvaRo.RenderingDefinitions.PointFloat3D(-halfWidth, -halfHeight, halfDepth),
          Center + new ElvaRo.RenderingDefinitions.PointFloat3D(-halfWidth, halfHeight, halfDepth),
          Center + new ElvaRo.RenderingDefinitions.PointFloat3D(halfWidth, halfHeight, halfDepth),
          Center + new ElvaRo.RenderingDefinitions.PointFloat3D(halfWidth, -halfHeight, halfDepth)
                };
            }
        }
    }
}
