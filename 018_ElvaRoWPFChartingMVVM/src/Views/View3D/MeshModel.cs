namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.RenderingEngine;
    using ElvaRo.Common.InternalExtensions;
    using ElvaRo.Common.InternalEnums;
    using ElvaRo.WPF.ChartingMVVM.DataCursor;
    using ElvaRo.WPF.ChartingMVVM.TypeConverters;
    using ElvaRo.WPF.ChartingMVVM.Axes;
    using SharpDX;
    using PointFloat = ElvaRo.WPF.ChartingMVVM.PointFloat;
    using PointFloat3D = ElvaRo.WPF.ChartingMVVM.PointFloat3D;
    using PointDouble3D = ElvaRo.WPF.ChartingMVVM.PointDouble3D; // the chart's public point
    using Cull = ElvaRo.WPF.ChartingMVVM.Cull; // public Cull/ShadeMode properties: the chart's public enums
    using ShadeMode = ElvaRo.WPF.ChartingMVVM.ShadeMode;
    using MouseHighlight = ElvaRo.WPF.ChartingMVVM.Highlight; // another name of the item highlight enum

    /// <summary>
    /// Mesh model.
    /// </summary>
    [Serializable]
    [Description("Mesh model.")]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class MeshModel : TransparencyRenderItem, IDataCursor<PointDouble3D>
    {
        /// <summary>
        /// The delegate to use for handlers that receive the GeometryConstructed event.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Information about the event.</param>
        [Description("The delegate to use for handlers that receive the GeometryConstructed event.")]
        public delegate void GeometryConstructedEventHandler(object sender, GeometryConstructedEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the TriangleTraced event.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Information about the event.</param>
        [Description("The delegate to use for handlers that receive the TriangleTraced event.")]
        public delegate void TriangleTracedEventHandler(object sender, MeshModelTriangleTracedEventArgs e);

        /// <summary>
        /// Return value of various Create() methods.
        /// </summary>
        [Description("Return value of various Create() methods.")]
        public enum CreateReturnCode
        {
            /// <summary>
            /// OK.
            /// </summary>
            [Description("OK.")]
            OK,

            /// <summary>
            /// No vertexes.
            /// </summary>
            [Description("No vertexes.")]
            NoVertices,

            /// <summary>
            /// Normal count does not match vertex count.
            /// </summary>
            [Description("Normal count does not match vertex count.")]
            NormalCountMismatchVertexCount,

            /// <summary>
            /// Texture coordinate count does not match vertex count.
            /// </summary>
            [Description("Texture coordinate count does not match vertex count.")]
            TextureCoordinateCountMismatchVertexCount,

            /// <summary>
            /// Color count does not match vertex count.
            /// </summary>
            [Description("Color count does not match vertex count.")]
            ColorCountMismatchVertexCount,

            /// <summary>
            /// No colors.
            /// </summary>
            [Description("No colors.")]
            NoColors,

            /// <summary>
            /// Normal and color count do not match.
            /// </summary>
            [Description("Normal and color count do not match.")]
            NormalCountMismatchColorCount
        }

        /// <summary>
        /// Single paints the whole wireframe with m_colorWireframe. Array uses the per-vertex
        /// colors from UpdateWireframeColors.
        /// </summary>
        internal enum WireframeColoring
        {
            Single,
            Array
        }

        internal string m_strModelFileName = "";
        internal bool m_bRenderFill = true;
        internal bool m_bRenderWireframe;
        [NonSerialized] internal ColorRD m_colorWireframe = ColorRD.Black;
        internal Cull m_cull = Cull.Clockwise;
        internal ShadeMode m_shadeMode = ShadeMode.Gouraud;
        internal System.Windows.Media.Color m_colorWireframeUI;
        /// <summary>
        /// The double.MinValue start values make the first comparison in UpdateGeometry always
        /// differ, so the first rebuild with a handler attached raises GeometryConstructed.
        /// </summary>
        [NonSerialized] private double m_dLastGURotationX = double.MinValue;
        [NonSerialized] private double m_dLastGURotationY = double.MinValue;
        [NonSerialized] private double m_dLastGURotationZ = double.MinValue;
        [NonSerialized] private double m_dLastGUPosX = double.MinValue;
        [NonSerialized] private double m_dLastGUPosY = double.MinValue;
        [NonSerialized] private double m_dLastGUPosZ = double.MinValue;

        [NonSerialized] private double m_dLastSizeW = double.MinValue;
        [NonSerialized] private double m_dLastSizeH = double.MinValue;
        [NonSerialized] private double m_dLastSizeD = double.MinValue;
        [NonSerialized] private bool m_bWireframeRequiresUpdate = true;
        [NonSerialized] private bool m_bFillColorsRequiresUpdate = true;
        [NonSerialized] internal TextureWrapMode m_textureWrapMode = TextureWrapMode.Border;
        [NonSerialized] internal bool m_bIsDrawDataDirty = true;
        [NonSerialized] private WireframeColoring m_wireframeColoring = WireframeColoring.Single;
        /// <summary>
        /// Raw model file bytes. When not null, they take precedence over the vertex arrays in
        /// RebuildDrawData.
        /// </summary>
        [NonSerialized] internal byte[] m_aStreamBytes;
        [NonSerialized] private int[] m_aLastUpdateFillColors;
        [NonSerialized] private int[] m_aLastUpdateWireframeColors;
        [NonSerialized] private SharpDX.Vector3[] m_aPositions;
        [NonSerialized] private SharpDX.Vector3[] m_aNormals;
        [NonSerialized] internal SharpDX.Vector2[] m_aTextureCoordinates;
        [NonSerialized] private int[] m_aIndices;
        [NonSerialized] private int[] m_aColors;
        [NonSerialized] internal IBitmapData m_bitmapData;
        [NonSerialized] private Ray m_pickRay;
        internal SizeDoubleXYZ m_size;
        internal PointDoubleXYZ m_rotation;
        internal PointDoubleXYZ m_position;
        internal Axis3DBinding m_xAxisBinding;
        internal Axis3DBinding m_yAxisBinding;
        internal Axis3DBinding m_zAxisBinding;
        [NonSerialized] internal Axis3DBase m_xAxis;
        [NonSerialized] internal Axis3DBase m_yAxis;
        [NonSerialized] internal Axis3DBase m_zAxis;
        [NonSerialized] internal EngineMesh m_mesh;
        [NonSerialized] internal EngineMesh m_meshWireframe;
        [NonSerialized] internal EngineMesh m_mouseOverMesh;
        [NonSerialized] internal RenderingEngineBase.Material[] m_materials;
        [NonSerialized] internal int[] m_textures;
        [NonSerialized] internal SharpDX.Matrix m_worldTransformMatrice;
        internal bool m_bTrackMouseTriangle;
        internal MeshModelRenderingOrder m_meshModelRenderingOrder;

        /// <summary>
        /// Geometry has been constructed.
        /// </summary>
        [Description("Geometry has been constructed.")]
        [field: NonSerialized]
        public event GeometryConstructedEventHandler GeometryConstructed;

        /// <summary>
        /// User has traced a triangle of mesh with user interactive device.
        /// </summary>
        [Description("User has traced a triangle of mesh with user interactive device.")]
        [field: NonSerialized]
        public event TriangleTracedEventHandler TriangleTraced;

        #region dependency properties

        internal static void SizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeshModel m = (MeshModel)(object)d;
            SizeDoubleXYZ d2 = (SizeDoubleXYZ)e.NewValue;
            if (m.m_size == d2) return;
            m.SetSize(d2);
        }

        internal static void RotationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeshModel m = (MeshModel)(object)d;
            PointDoubleXYZ p = (PointDoubleXYZ)e.NewValue;
            if (m.m_rotation == p) return;
            m.SetRotation(p);
        }

        internal static void PositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeshModel m = (MeshModel)(object)d;
            PointDoubleXYZ p = (PointDoubleXYZ)e.NewValue;
            if (m.m_position == p) return;
            m.SetPosition(p);
        }

        internal static void XAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeshModel m = (MeshModel)(object)d;
            Axis3DBinding c = (Axis3DBinding)e.NewValue;
            if (m.m_xAxisBinding == c) return;
            m.SetXAxisBinding(c);
        }

        internal static void YAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeshModel m = (MeshModel)(object)d;
            Axis3DBinding c = (Axis3DBinding)e.NewValue;
            if (m.m_yAxisBinding == c) return;
            m.SetYAxisBinding(c);
        }

        internal static void ZAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeshModel m = (MeshModel)(object)d;
            Axis3DBinding c = (Axis3DBinding)e.NewValue;
            if (m.m_zAxisBinding == c) return;
            m.SetZAxisBinding(c);
        }

        internal static void ModelFileChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeshModel m = (MeshModel)(object)d;
            string s = (string)e.NewValue;
            if (m.m_strModelFileName == s) return;
            m.SetModelFileName(s);
            // The field is set first, then loaded again through LoadFromFile, which also stores
            // the name.
            m.LoadFromFile(m.m_strModelFileName);
        }

        internal static void VisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeshModel m = (MeshModel)(object)d;
            bool b = (bool)e.NewValue;
            if (m.m_bVisible == b) return;
            m.m_bVisible = b;
            m.InvalidateChart();
        }

        internal static void FillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeshModel m = (MeshModel)(object)d;
            bool b = (bool)e.NewValue;
            if (m.m_bRenderFill == b) return;
            m.m_bRenderFill = b;
            m.InvalidateChart();
        }

        internal static void WireframeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeshModel m = (MeshModel)(object)d;
            bool b = (bool)e.NewValue;
            if (m.m_bRenderWireframe == b) return;
            m.m_bRenderWireframe = b;
            m.InvalidateChart();
        }

        internal static void WireframeLineColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeshModel m = (MeshModel)(object)d;
            System.Windows.Media.Color o = (System.Windows.Media.Color)e.NewValue;
            if (m.m_colorWireframeUI == o) return;
            ChartTools.SetColorAndUpdateColorRD(ref m.m_colorWireframeUI, o, ref m.m_colorWireframe);
            // The flag must be set before the call, because UpdateWireframeWithSingleColor returns
            // early when a clone exists and no update is pending.
            m.m_bWireframeRequiresUpdate = true;
            m.m_wireframeColoring = WireframeColoring.Single;
            m.UpdateWireframeWithSingleColor();
            m.InvalidateChart();
        }

        internal static void CullChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeshModel m = (MeshModel)(object)d;
            Cull c = (Cull)e.NewValue;
            if (m.m_cull == c) return;
            m.m_cull = c;
            m.InvalidateChart();
        }

        /// <summary>
        /// Tracking only changes which events fire, so no redraw is requested.
        /// </summary>
        internal static void TrackMouseTriangleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeshModel m = (MeshModel)(object)d;
            bool t = (bool)e.NewValue;
            if (m.m_bTrackMouseTriangle == t) return;
            m.m_bTrackMouseTriangle = t;
        }

        internal static void MeshModelRenderingOrderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeshModel m = (MeshModel)(object)d;
            MeshModelRenderingOrder mm = (MeshModelRenderingOrder)e.NewValue;
            if (m.m_meshModelRenderingOrder == mm) return;
            m.m_meshModelRenderingOrder = mm;
        }

        internal static void ShadeModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeshModel m = (MeshModel)(object)d;
            ShadeMode s = (ShadeMode)e.NewValue;
            if (m.m_shadeMode == s) return;
            m.m_shadeMode = s;
            m.InvalidateChart();
        }

        /// <summary>
        /// Gets or sets scaling factor. 
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets scaling factor. This is a dependency property.")]
        public SizeDoubleXYZ Size
        {
            get { return (SizeDoubleXYZ)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        /// <summary>
        /// Gets or sets rotating angles, in degrees. 
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets rotating angles, in degrees. This is a dependency property.")]
        public PointDoubleXYZ Rotation
        {
            get { return (PointDoubleXYZ)GetValue(RotationProperty); }
            set { SetValue(RotationProperty, value); }
        }


        /// <summary>
        /// Gets or sets position (offset), in axis values. 
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets position (offset), in axis values. This is a dependency property.")]
        public PointDoubleXYZ Position
        {
            get { return (PointDoubleXYZ)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        /// <summary>
        /// Gets or sets X axis binding. 
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets X axis binding. This is a dependency property.")]
        public Axis3DBinding XAxisBinding
        {
            get { return (Axis3DBinding)GetValue(XAxisBindingProperty); }
            set { SetValue(XAxisBindingProperty, value); }
        }

        /// <summary>
        /// Gets or sets Y axis binding. 
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets Y axis binding. This is a dependency property.")]
        public Axis3DBinding YAxisBinding
        {
            get { return (Axis3DBinding)GetValue(YAxisBindingProperty); }
            set { SetValue(YAxisBindingProperty, value); }
        }

        /// <summary>
        /// Gets or sets Z axis binding. 
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets Z axis binding. This is a dependency property.")]
        public Axis3DBinding ZAxisBinding
        {
            get { return (Axis3DBinding)GetValue(ZAxisBindingProperty); }
            set { SetValue(ZAxisBindingProperty, value); }
        }

        /// <summary>
        /// Gets or sets model file name. 
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets model file name. This is a dependency property.")]
        public string ModelFile
        {
            get { return (string)GetValue(ModelFileProperty); }
            set { SetValue(ModelFileProperty, value); }
        }

        /// <summary>
        /// Gets or sets if model is visible. 
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if model is visible. This is a dependency property.")]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }

        /// <summary>
        /// Render as filled. 
        /// This is a dependency property.
        /// </summary>
        [Description("Render as filled. This is a dependency property.")]
        public bool Fill
        {
            get { return (bool)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        /// <summary>
        /// Render as wireframe. 
        /// This is a dependency property.
        /// </summary>
        [Description("Render as wireframe. This is a dependency property.")]
        public bool Wireframe
        {
            get { return (bool)GetValue(WireframeProperty); }
            set { SetValue(WireframeProperty, value); }
        }

        /// <summary>
        /// Wireframe color. 
        /// This is a dependency property.
        /// </summary>
        [Description("Wireframe color. This is a dependency property.")]
        public System.Windows.Media.Color WireframeLineColor
        {
            get { return (System.Windows.Media.Color)GetValue(WireframeLineColorProperty); }
            set { SetValue(WireframeLineColorProperty, value); }
        }

        /// <summary>
        /// Face culling determines which faces are not rendered based on their winding order. If model show wrong faces, culling may be an issue.
        /// This is a dependency property.
        /// </summary>
        [Description("Face culling determines which faces are not rendered based on their winding order. If model show wrong faces, culling may be an issue. This is a dependency property.")]
        public Cull Cull
        {
            get { return (Cull)GetValue(CullingProperty); }
            set { SetValue(CullingProperty, value); }
        }

        /// <summary>
        /// Enable sending events of model face tracking.
        /// This is a dependency property.
        /// </summary>
        [Description("Enable sending events of model face tracking. This is a dependency property.")]
        public bool TrackTriangle
        {
            get { return (bool)GetValue(TrackTriangleProperty); }
            set { SetValue(TrackTriangleProperty, value); }
        }

        /// <summary>
        /// Sets MeshModel's rendering order in relation to other series.
        /// </summary>
        [Description("Sets MeshModel's rendering order in relation to other series.")]
        public MeshModelRenderingOrder RenderingOrder
        {
            get { return (MeshModelRenderingOrder)GetValue(MeshModelRenderingOrderProperty); }
            set { SetValue(MeshModelRenderingOrderProperty, value); }
        }

        /// <summary>
        /// MeshModel shading mode. 
        /// This is a dependency property.
        /// </summary>
        [Description("MeshModel shading mode. This is a dependency property.")]
        public ShadeMode ShadeMode
        {
            get { return (ShadeMode)GetValue(ShadeModeProperty); }
            set { SetValue(ShadeModeProperty, value); }
        }

        /// <summary>
        /// Cursor tracking enabled. 
        /// This is a dependency property.
        /// </summary>
        [Description("Cursor tracking enabled. This is a dependency property.")]
        public bool CursorTrackEnabled
        {
            get { return (bool)GetValue(CursorTrackEnabledProperty); }
            set { SetValue(CursorTrackEnabledProperty, value); }
        }

        #endregion

        #region Dependency properties to be registered

        /// <summary>
        /// Identifies the SizeProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register(
            "Size",
            typeof(SizeDoubleXYZ),
            typeof(MeshModel),
            new PropertyMetadata(null, new PropertyChangedCallback(SizeChanged)));

        /// <summary>
        /// Identifies the RotationProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty RotationProperty = DependencyProperty.Register(
            "Rotation",
            typeof(PointDoubleXYZ),
            typeof(MeshModel),
            new PropertyMetadata(null, new PropertyChangedCallback(RotationChanged)));

        /// <summary>
        /// Identifies the PositionProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            "Position",
            typeof(PointDoubleXYZ),
            typeof(MeshModel),
            new PropertyMetadata(null, new PropertyChangedCallback(PositionChanged)));

        /// <summary>
        /// Identifies the XAxisBindingProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty XAxisBindingProperty = DependencyProperty.Register(
            "XAxisBinding",
            typeof(Axis3DBinding),
            typeof(MeshModel),
            new PropertyMetadata(Axis3DBinding.Primary, new PropertyChangedCallback(XAxisBindingChanged)));

        /// <summary>
        /// Identifies the YAxisBindingProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty YAxisBindingProperty = DependencyProperty.Register(
            "YAxisBinding",
            typeof(Axis3DBinding),
            typeof(MeshModel),
            new PropertyMetadata(Axis3DBinding.Primary, new PropertyChangedCallback(YAxisBindingChanged)));

        /// <summary>
        /// Identifies the ZAxisBindingProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty ZAxisBindingProperty = DependencyProperty.Register(
            "ZAxisBinding",
            typeof(Axis3DBinding),
            typeof(MeshModel),
            new PropertyMetadata(Axis3DBinding.Primary, new PropertyChangedCallback(ZAxisBindingChanged)));

        /// <summary>
        /// Identifies the ModelFileProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty ModelFileProperty = DependencyProperty.Register(
            "ModelFile",
            typeof(string),
            typeof(MeshModel),
            new PropertyMetadata("", new PropertyChangedCallback(ModelFileChanged)));

        /// <summary>
        /// Identifies the VisibleProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(
            "Visible",
            typeof(bool),
            typeof(MeshModel),
            new PropertyMetadata(true, new PropertyChangedCallback(VisibleChanged)));

        /// <summary>
        /// Identifies the FillProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(
            "Fill",
            typeof(bool),
            typeof(MeshModel),
            new PropertyMetadata(true, new PropertyChangedCallback(FillChanged)));

        /// <summary>
        /// Identifies the WireframeProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty WireframeProperty = DependencyProperty.Register(
            "Wireframe",
            typeof(bool),
            typeof(MeshModel),
            new PropertyMetadata(false, new PropertyChangedCallback(WireframeChanged)));

        /// <summary>
        /// Identifies the WireframeLineColorProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty WireframeLineColorProperty = DependencyProperty.Register(
            "WireframeLineColor",
            typeof(System.Windows.Media.Color),
            typeof(MeshModel),
            new PropertyMetadata(System.Windows.Media.Colors.Black, new PropertyChangedCallback(WireframeLineColorChanged)));

        /// <summary>
        /// Identifies the CullingProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty CullingProperty = DependencyProperty.Register(
            "Cull",
            typeof(Cull),
            typeof(MeshModel),
            new PropertyMetadata(Cull.Clockwise, new PropertyChangedCallback(CullChanged)));

        /// <summary>
        /// Identifies the TrackTriangleProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty TrackTriangleProperty = DependencyProperty.Register(
            "TrackTriangle",
            typeof(bool),
            typeof(MeshModel),
            new PropertyMetadata(false, new PropertyChangedCallback(TrackMouseTriangleChanged)));

        /// <summary>
        /// Identifies the MeshModelRenderingOrderProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty MeshModelRenderingOrderProperty = DependencyProperty.Register(
            "RenderingOrder",
            typeof(MeshModelRenderingOrder),
            typeof(MeshModel),
            new PropertyMetadata(MeshModelRenderingOrder.BeforeSeries, new PropertyChangedCallback(MeshModelRenderingOrderChanged)));

        /// <summary>
        /// Identifies the ShadeModeProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty ShadeModeProperty = ChartNode.RegisterDependencyProperty<ShadeMode, MeshModel>(
            "ShadeMode",
            ShadeMode.Gouraud,
            new PropertyChangedCallback(MeshModel.ShadeModeChanged),
            null,
            null);

        /// <summary>
        /// Identifies the CursorTrackEnabledProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty CursorTrackEnabledProperty = ChartNode.RegisterDependencyProperty<bool, MeshModel>(
            "CursorTrackEnabled",
            true,
            new PropertyChangedCallback(UserInteractiveObject.EnableCursorTrackingChanged),
            null,
            null);

        #endregion

        /// <summary>
        /// Initializes a new instance of the MeshModel class.
        /// </summary>
        public MeshModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the MeshModel class.
        /// </summary>
        /// <param name="owner">Owner chart object.</param>
        public MeshModel(View3D owner)
            : this(owner, Axis3DBinding.Primary, Axis3DBinding.Primary, Axis3DBinding.Primary)
        {
        }

        /// <summary>
        /// Initializes a new instance of the MeshModel class.
        /// </summary>
        /// <param name="owner">Owner chart object.</param>
        /// <param name="xAxis">X axis to use.</param>
        /// <param name="yAxis">Y axis to use.</param>
        /// <param name="zAxis">Z axis to use.</param>
        public MeshModel(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner)
        {
            // The bindings must be stored before Construct, because UpdateAxesFromOwner picks the
            // primary or secondary axes from them.
            m_xAxisBinding = xAxis;
            m_yAxisBinding = yAxis;
            m_zAxisBinding = zAxis;
            // The UI color is derived from the non-serialized ColorRD field here. After
            // deserialization the direction is reversed in OnDeserialized.
            m_colorWireframeUI = m_colorWireframe.ToPlatColor();
            this.Construct();

            // The fields are assigned first, so the change callbacks triggered by SetCurrentValue
            // find equal values and return early for the bindings and the color. SetCurrentValue
            // also keeps any later local or bound value in charge.
            SetCurrentValue(XAxisBindingProperty, m_xAxisBinding);
            SetCurrentValue(YAxisBindingProperty, m_yAxisBinding);
            SetCurrentValue(ZAxisBindingProperty, m_zAxisBinding);
            SetCurrentValue(WireframeLineColorProperty, m_colorWireframeUI);
        }

        /// <summary>
        /// Initializes default size, rotation, position and axes.
        /// </summary>
        protected void Construct()
        {
            m_bIsDrawDataDirty = true;
            CreateSize();
            CreateRotation();
            CreatePosition();
            UpdateAxesFromOwner();
        }

        private void CreateSize()
        {
            // The default scale is 2 on every axis.
            m_size = new SizeDoubleXYZ(this, 2d, 2d, 2d);
            SetCurrentValue(SizeProperty, m_size);
        }

        private void CreateRotation()
        {
            m_rotation = new PointDoubleXYZ(this, 0d, 0d, 0d);
            SetCurrentValue(RotationProperty, m_rotation);
        }

        private void CreatePosition()
        {
            // The default offset, in axis values.
            m_position = new PointDoubleXYZ(this, 75d, 25d, 30d);
            SetCurrentValue(PositionProperty, m_position);
        }

        /// <summary>
        /// Sets scaling factor.
        /// </summary>
        /// <param name="value">Scaling factor.</param>
        private void SetSize(SizeDoubleXYZ value)
        {
            // A null value is replaced by a new default node. A given node is re-owned by this
            // model, so its later changes reach angla.
            m_size = value;
            if (m_size != null)
                m_size.SetSubNodeOwners(this);
            else
                CreateSize();
            ChildPropertyChanged(this, this, 0u, "");
        }

        /// <summary>
        /// Sets rotating angles, in degrees.
        /// </summary>
        /// <param name="value">Rotating angles, in degrees.</param>
        private void SetRotation(PointDoubleXYZ value)
        {
            m_rotation = value;
            if (m_rotation != null)
                m_rotation.SetSubNodeOwners(this);
            else
                CreateRotation();
            ChildPropertyChanged(this, this, 0u, "");
        }

        /// <summary>
        /// Sets position (offset), in axis values.
        /// </summary>
        /// <param name="value">Position (offset), in axis values.</param>
        private void SetPosition(PointDoubleXYZ value)
        {
            m_position = value;
            if (m_position != null)
                m_position.SetSubNodeOwners(this);
            else
                CreatePosition();
            ChildPropertyChanged(this, this, 0u, "");
        }

        /// <summary>
        /// Sets X axis binding.
        /// </summary>
        /// <param name="value">X axis binding.</param>
        private void SetXAxisBinding(Axis3DBinding value)
        {
            m_xAxisBinding = value;
            // Without an owner only the binding is stored. The axes are resolved later in
            // UpdateAxesFromOwner, once anglb runs.
            if (m_owner == null)
                return;
            View3D o = m_owner as View3D;
            // Any value other than Primary selects the secondary axis.
            if (m_xAxisBinding == Axis3DBinding.Primary)
                m_xAxis = o.m_XAxisPrimary3D;
            else
                m_xAxis = o.m_XAxisSecondary3D;
            ChildPropertyChanged(this, this, 96u, "");
        }

        /// <summary>
        /// Sets Y axis binding.
        /// </summary>
        /// <param name="value">Y axis binding.</param>
        private void SetYAxisBinding(Axis3DBinding value)
        {
            m_yAxisBinding = value;
            if (m_owner == null)
                return;
            View3D o = m_owner as View3D;
            if (m_yAxisBinding == Axis3DBinding.Primary)
                m_yAxis = o.m_YAxisPrimary3D;
            else
                m_yAxis = o.m_YAxisSecondary3D;
            ChildPropertyChanged(this, this,
                4192u,
                "");
        }

        /// <summary>
        /// Sets Z axis binding.
        /// </summary>
        /// <param name="value">Z axis binding.</param>
        private void SetZAxisBinding(Axis3DBinding value)
        {
            m_zAxisBinding = value;
            if (m_owner == null)
                return;
            View3D o = m_owner as View3D;
            if (m_zAxisBinding == Axis3DBinding.Primary)
                m_zAxis = o.m_ZAxisPrimary3D;
            else
                m_zAxis = o.m_ZAxisSecondary3D;
            ChildPropertyChanged(this, this, 96u, "");
        }

        private void SetModelFileName(string value) => m_strModelFileName = value;

        /// <summary>
        /// Load mesh model from file.
        /// </summary>
        /// <param name="fileName">Mesh model file name.</param>
        public void LoadFromFile(string fileName)
        {
            m_strModelFileName = fileName;
            // A null or empty name only records the name and keeps the previously loaded model data.
            if (string.IsNullOrEmpty(fileName))
                return;
            using (var objStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                this.LoadFromStream(objStream);
        }

        /// <summary>
        /// Load mesh model from resource stream.
        /// </summary>
        /// <param name="resourceName">Mesh model file resource name.</param>
        public void LoadFromResource(string resourceName)
        {
            m_strModelFileName = resourceName;
            // The assembly name is the text before the first dot of the resource name. For
            // example, "MyLib.Models.cube.obj" loads assembly "MyLib" and then reads the full name
            // as a manifest resource.
            var a = Assembly.Load(resourceName.Split(new char[] { '.' })[0]);
            using (var objStream = a.GetManifestResourceStream(resourceName))
                this.LoadFromStream(objStream);
        }

        /// <summary>
        /// Load mesh model from stream.
        /// </summary>
        /// <param name="objStream">Stream of mesh model data.</param>
        public void LoadFromStream(Stream objStream)
        {
            if (objStream == null)
                return;
            // Stream.Length requires a seekable stream, and the cast limits the model to
            // int.MaxValue bytes. The whole stream is buffered here; the engine mesh is built from
            // these bytes later, in RebuildDrawData.
            var num = (int)objStream.Length;
            m_aStreamBytes = new byte[num];
            _ = objStream.Read(m_aStreamBytes, 0, num);
            m_bIsDrawDataDirty = true;
            // angla runs RebuildDrawData, so the mesh is rebuilt from the new bytes
            // right away when a chart is attached.
            ChildPropertyChanged(this, this, 1024u, "");
        }

        /// <summary>
        /// Creates model with specified parameters.
        /// </summary>
        /// <param name="positions">Positions.</param>
        /// <param name="normals">Normals.</param>
        /// <param name="textureCoordinates">Texture coordinates.</param>
        /// <param name="bitmap">Bitmap.</param>
        /// <param name="textureWrapMode">Texture wrap mode.</param>
        /// <param name="indices">Indices.</param>
        /// <returns>True if the process succeeded, false if failed.</returns>
        public MeshModel.CreateReturnCode Create(PointFloat3D[] positions, PointFloat3D[] normals, PointFloat[] textureCoordinates, System.Windows.Media.Imaging.BitmapFrame bitmap, TextureWrapMode textureWrapMode, int[] indices = null)
        {
            // Stream bytes are cleared before validation, so even a rejected call leaves the model
            // without its stream source.
            m_aStreamBytes = null;
            // At least three positions, one triangle, are needed. Normals and texture coordinates,
            // when given, need exactly one entry per position.
            if (positions == null || positions.Length < 3) return CreateReturnCode.NoVertices;
            if (normals != null && normals.Length != positions.Length) return CreateReturnCode.NormalCountMismatchVertexCount;
            if (textureCoordinates != null && textureCoordinates.Length != positions.Length) return CreateReturnCode.TextureCoordinateCountMismatchVertexCount;
            if (positions != null && positions.Length > 0)
            {
                m_aPositions = new SharpDX.Vector3[positions.Length];
                for (int i = 0; i < positions.Length; i++)
                    m_aPositions[i] = positions[i].ToVector3();
            }
            if (normals != null)
            {
                m_aNormals = new SharpDX.Vector3[normals.Length];
                for (int i = 0; i < normals.Length; i++)
                    m_aNormals[i] = normals[i].ToVector3();
            }
            else m_aNormals = null;
            if (textureCoordinates != null)
            {
                m_aTextureCoordinates = new SharpDX.Vector2[textureCoordinates.Length];
                for (int i = 0; i < textureCoordinates.Length; i++)
                {
                    m_aTextureCoordinates[i].X = textureCoordinates[i].X;
                    m_aTextureCoordinates[i].Y = textureCoordinates[i].Y;
                }
            }
            else m_aTextureCoordinates = null;
            if (bitmap != null)
                m_bitmapData = new BitmapDataWpf(bitmap, false);
            else
                m_bitmapData = null;
            m_textureWrapMode = textureWrapMode;
            if (indices != null)
            {
                m_aIndices = new int[indices.Length];
                Array.Copy(indices, m_aIndices, indices.Length);
            }
            else
                m_aIndices = null;
            // Per-vertex colors are reset here. The color overload sets them again after this call
            // returns.
            m_aColors = null;
            m_bIsDrawDataDirty = true;
            return CreateReturnCode.OK;
        }

        /// <summary>
        /// Creates model from positions, texture coordinates and bitmap.
        /// </summary>
        /// <param name="positions">Positions.</param>
        /// <param name="textureCoordinates">Texture coordinates.</param>
        /// <param name="bitmap">Bitmap.</param>
        /// <param name="textureWrapMode">Texture wrap mode.</param>
        /// <param name="indices">Indices.</param>
        /// <returns>True if the process succeeded, false if failed.</returns>
        public MeshModel.CreateReturnCode Create(
            PointFloat3D[] positions,
            PointFloat[] textureCoordinates,
            System.Windows.Media.Imaging.BitmapFrame bitmap,
            TextureWrapMode textureWrapMode,
            int[] indices = null)
        {
            return Create(positions, null, textureCoordinates, bitmap, textureWrapMode, indices);
        }

        /// <summary>
        /// Creates model from positions, colors and normals.
        /// </summary>
        /// <param name="positions">Positions.</param>
        /// <param name="colors">Colors.</param>
        /// <param name="normals">Normals.</param>
        /// <param name="indices">Indices.</param>
        /// <returns>True if the process succeeded, false if failed.</returns>
        public MeshModel.CreateReturnCode Create(PointFloat3D[] positions, int[] colors, PointFloat3D[] normals, int[] indices = null)
        {
            var r1 = Create(positions, normals, null, null, TextureWrapMode.Border, indices);
            if (r1 != CreateReturnCode.OK)
            {
                return r1;
            }

            if (colors != null)
            {
                // Colors are per vertex, one for each position. The position data has already been
                // stored by the call above when this check fails.
                if (positions.Length != colors.Length) return CreateReturnCode.ColorCountMismatchVertexCount;
                m_aColors = new int[colors.Length];
                Array.Copy(colors, m_aColors, colors.Length);
                return CreateReturnCode.OK;
            }
            else
            {
                m_aColors = null;
                return CreateReturnCode.OK;
            }
        }

        /// <summary>
        /// Creates model from positions and colors.
        /// </summary>
        /// <param name="positions">Positions.</param>
        /// <param name="colors">Colors.</param>
        /// <returns>True if the process succeeded, false if failed.</returns>
        public MeshModel.CreateReturnCode Create(PointFloat3D[] positions, int[] colors = null)
        {
            var r = Create(positions, colors, null, null);
            return r;
        }

        /// <summary>
        /// Creates model from triangles.
        /// </summary>
        /// <param name="positions">Positions. Positions array length must be = 3 * colors.Length</param>
        /// <param name="colors">Color of triangle formed from each three positions.</param>
        /// <param name="normals">Normal of each triangle.</param>
        /// <returns>True if the process succeeded, false if failed.</returns>
        public MeshModel.CreateReturnCode CreateFromTriangles(PointFloat3D[] positions, System.Windows.Media.Color[] colors, PointFloat3D[] normals = null)
        {
            if (positions == null)
                return CreateReturnCode.NoVertices;
            if (colors == null)
                return CreateReturnCode.NoColors;
            // One color per triangle. For example, 4 triangles need 12 positions and 4 colors, and
            // normals, when given, also number one per triangle.
            if (colors.Length * 3 != positions.Length)
                return CreateReturnCode.ColorCountMismatchVertexCount;
            if (normals != null && normals.Length != colors.Length)
                return CreateReturnCode.NormalCountMismatchColorCount;
            m_aStreamBytes = null;
            m_aTextureCoordinates = null;
            m_aPositions = new SharpDX.Vector3[positions.Length];
            if (normals != null)
                m_aNormals = new SharpDX.Vector3[m_aPositions.Length];
            else
                m_aNormals = null;
            m_aColors = new int[positions.Length];
            m_aIndices = null;
            m_bitmapData = null;
            // Each step handles one triangle, and index / 3 is its number. For example, index 6
            // reads color and normal 2.
            for (var index = 0; index < positions.Length; index += 3)
            {
                m_aPositions[index] = positions[index].ToVector3();
                m_aPositions[index + 1] = positions[index + 1].ToVector3();
                m_aPositions[index + 2] = positions[index + 2].ToVector3();

                if (normals != null)
                {
                    // The triangle normal is copied to all three of its vertices, so each triangle
                    // is shaded flat.
                    m_aNormals[index] = normals[index / 3].ToVector3();
                    m_aNormals[index + 1] = m_aNormals[index];
                    m_aNormals[index + 2] = m_aNormals[index];
                }

                // Colors are stored as packed ARGB integers, repeated on the three vertices of the
                // triangle.
                m_aColors[index] = colors[index / 3].ToArgb();
                m_aColors[index + 1] = m_aColors[index];
                m_aColors[index + 2] = m_aColors[index];
            }
            return CreateReturnCode.OK;
        }

        /// <summary>
        /// Creates model from triangles.
        /// </summary>
        /// <param name="positions">Positions. Positions array length must be = 3 * colors.Length</param>
        /// <param name="colors">Color of triangle formed from each three positions.</param>
        /// <param name="normals">Normal of each triangle.</param>
        /// <returns>True if the process succeeded, false if failed.</returns>
        public MeshModel.CreateReturnCode CreateFromTriangles(PointFloat3D[] positions, int[] colors, PointFloat3D[] normals = null)
        {
            if (positions == null)
                return CreateReturnCode.NoVertices;
            if (colors == null)
                return CreateReturnCode.NoColors;
            if (colors.Length * 3 != positions.Length)
                return CreateReturnCode.ColorCountMismatchVertexCount;
            if (normals != null && normals.Length != colors.Length)
                return CreateReturnCode.NormalCountMismatchColorCount;
            m_aStreamBytes = null;
            m_aTextureCoordinates = null;
            m_aPositions = new SharpDX.Vector3[positions.Length];
            if (normals != null)
                m_aNormals = new SharpDX.Vector3[m_aPositions.Length];
            else
                m_aNormals = null;
            m_aColors = new int[positions.Length];
            m_aIndices = null;
            m_bitmapData = null;
            for (var index = 0; index < positions.Length; index += 3)
            {
                m_aPositions[index] = positions[index].ToVector3();
                m_aPositions[index + 1] = positions[index + 1].ToVector3();
                m_aPositions[index + 2] = positions[index + 2].ToVector3();

                if (normals != null)
                {
                    m_aNormals[index] = normals[index / 3].ToVector3();
                    m_aNormals[index + 1] = m_aNormals[index];
                    m_aNormals[index + 2] = m_aNormals[index];
                }

                // The packed ARGB value is used as given and repeated on the triangle's three
                // vertices.
                m_aColors[index + 2] = m_aColors[index + 1] = m_aColors[index] = colors[index / 3];
            }
            return CreateReturnCode.OK;
        }

        /// <summary>
        /// Frees all resources initialized for this object.
        /// </summary>
        /// <param name="disposing">Has disposal started?</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_mesh != null) m_mesh.Dispose();
                if (m_meshWireframe != null) m_meshWireframe.Dispose();
                if (m_position != null) m_position.Dispose();
                if (m_rotation != null) m_rotation.Dispose();
                if (m_size != null) m_size.Dispose();
                Reset();
            }

            // References are cleared in both the disposing and the finalizer path, so the object
            // no longer holds engine meshes, buffers or axes.
            m_mesh = null;
            m_meshWireframe = null;
            m_aStreamBytes = null;
            m_materials = null;
            m_position = null;
            m_rotation = null;
            m_size = null;
            m_textures = null;
            m_xAxis = null;
            m_yAxis = null;
            m_zAxis = null;
            m_bIsDrawDataDirty = true;
            m_aLastUpdateFillColors = null;
            m_aLastUpdateWireframeColors = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Releases the engine mesh, the wireframe clone and the textures, and marks draw data
        /// dirty so the next rebuild creates them again.
        /// </summary>
        internal void Reset()
        {
            if (m_mesh != null)
            {
                m_mesh.Dispose();
                m_mesh = null;
            }
            if (m_meshWireframe != null)
            {
                m_meshWireframe.Dispose();
                m_meshWireframe = null;
            }
            if (m_textures != null)
            {
                var num = m_textures.Length;
                for (var index = 0; index < num; ++index)
                {
                    var iD3D11Texture = m_textures[index];
                    // Negative texture ids mark slots without a texture. DisposeTexture takes the
                    // id by reference, and the returned value is stored back into the slot.
                    if (0 <= iD3D11Texture)
                    {
                        InternalExtensions.DisposeTexture(m_chart, ref iD3D11Texture);
                    }

                    m_textures[index] = iD3D11Texture;
                }
                m_textures = null;
            }
            m_bIsDrawDataDirty = true;
        }

        /// <summary>
        /// Releases nothing. It only forces the next RebuildDrawData to recalculate.
        /// </summary>
        internal void FreeDrawData() => m_bIsDrawDataDirty = true;

        internal void RebuildDrawData()
        {
            if (m_owner != null)
            {
                // The transform is recalculated before the mesh is touched, so picking and
                // GeometryConstructed use the current size, rotation and position.
                RecalculateTransformMatrix();
                m_bIsDrawDataDirty = false;
            }
            if (InternalExtensions.IsValidRef(m_chart, false) && m_chart.m_rd != null)
            {
                var rd = m_chart.m_rd;
                if (m_mesh == null)
                {
                    // Raw stream bytes take precedence over vertex arrays, so every Create
                    // overload clears m_aStreamBytes to make the arrays the source.
                    if (m_aStreamBytes != null)
                        m_mesh = rd.CreateMesh(ref m_aStreamBytes, m_strModelFileName, ref m_textures, ref m_materials, false);
                    else if (m_aPositions != null)
                        m_mesh = rd.CreateMesh(m_aPositions, m_aNormals, m_aColors, m_aIndices, m_aTextureCoordinates, m_bitmapData);
                    // A newly created mesh has none of the colors passed to UpdateFillColors, so
                    // they must be applied again below.
                    m_bFillColorsRequiresUpdate = true;
                }
                else
                {
                    // When the engine has dropped the draw data of an existing mesh, a
                    // stream-based mesh is refreshed in place, while an array-based mesh is
                    // rebuilt from the stored arrays.
                    if (m_mesh.DrawData == null)
                    {
                        if (m_aStreamBytes != null)
                            rd.UpdateMeshDrawData(m_mesh);
                        else if (m_aPositions != null)
                            m_mesh = rd.CreateMesh(m_aPositions, m_aNormals, m_aColors, m_aIndices, m_aTextureCoordinates, m_bitmapData);
                    }
                }

                // Reapplies the last fill colors that UpdateFillColors stored, covering the case
                // where no engine or mesh existed when they were passed.
                if (m_bRenderFill && m_bFillColorsRequiresUpdate && m_aLastUpdateFillColors != null && m_aLastUpdateFillColors.Length > 0)
                {
                    if (m_chart != null && m_chart.m_rd != null)
                    {
                        m_chart.m_rd.UpdateMeshColors(m_mesh, m_aLastUpdateFillColors);
                    }

                    m_bFillColorsRequiresUpdate = false;
                }

                // The wireframe clone is built only while wireframe rendering is on. It is created
                // from m_mesh, so this call must follow the mesh creation above.
                if (m_bRenderWireframe)
                    this.CreateWireframeData();
                UpdateGeometry(rd);
            }
            m_bRequireOrderingOfTriangles = m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
        }

        private void UpdateTextures(EngineMesh mesh)
        {
            // Engine meshes form a chain through Next, and each part gets its own texture from its
            // material.
            for (; mesh != null; mesh = mesh.Next)
            {
                mesh.Material.texture = CreateTexture(mesh.Material.BitmapInfo);
            }
        }

        private IBitmapData CreateTexture(BitmapInfo bitmapInfo)
        {
            var fileName = bitmapInfo.Filename;
            var lineSet = bitmapInfo.LineSet;
            if (fileName != null)
            {
                // The texture file name is every token of the line set after the first, each
                // followed by a space, so names containing spaces survive.
                var fileName1 = string.Empty;
                for (var index = 1; index < lineSet.Length; index++)
                    fileName1 = fileName1 + lineSet[index] + " ";
                if (!System.IO.Path.IsPathRooted(fileName1))
                {
                    // A relative name is resolved against the folder of the model file: all parts
                    // of the split model path except the last are joined with backslashes. Quotes,
                    // carriage returns and ".." are then removed.
                    var strArray = fileName.Split(ObjectFileDataBase.doubleBSlash);
                    var path = strArray[0] + "\\";
                    for (var index = 1; index < strArray.Length - 1; index++)
                        path = path + strArray[index] + "\\";
                    var str2 = path.Replace("\"", "").Replace("\r", "").Replace("..", "").Replace("\\\\", "\\");
                    fileName1 = ObjectFileDataBase.RemoveSpaces(str2 + fileName1);
                }
                System.Windows.Media.Imaging.BitmapFrame frame = null;
                if (System.IO.File.Exists(fileName1))
                {
                    // A file that cannot be read or decoded yields no texture instead of an
                    // exception.
                    try
                    {
                        using (var objStream = new FileStream(fileName1, FileMode.Open, FileAccess.Read))
                        {
                            frame = System.Windows.Media.Imaging.BitmapFrame.Create(objStream);
                        }
                    }
                    catch
                    {
                        frame = null;
                    }
                }
                else
                {
                    // Without a file on disk, the bitmap is looked up as the embedded resource
                    // "<assembly>.Resources.<last token>" with spaces removed, in the assembly
                    // named before the first dot of the model file name.
                    var assembly = Assembly.Load(fileName.Split(ObjectFileDataBase.dot)[0]);
                    var name = assembly.GetName().Name + ".Resources." + lineSet[lineSet.Length - 1];
                    using (var stream = assembly.GetManifestResourceStream(name.Replace(" ", "")))
                    {
                        if (stream != null)
                        {
                            frame = System.Windows.Media.Imaging.BitmapFrame.Create(stream);
                        }
                    }
                }
                return frame == null ? null : (IBitmapData)new BitmapDataWpf(frame, false);
            }
            return null;
        }

        private void UpdateGeometry(IRenderingEngine rd)
        {
            // GeometryConstructed is raised only when size, rotation or position differ from the
            // values cached at the last raise. The cache is written only when the event actually
            // fires, so a handler attached later still receives the current geometry once.
            var b = m_dLastSizeW != m_size.m_dWidth ||
                m_dLastSizeH != m_size.m_dHeight ||
                m_dLastSizeD != m_size.m_dDepth ||
                m_dLastGURotationX != m_rotation.m_dX ||
                m_dLastGURotationY != m_rotation.m_dY ||
                m_dLastGURotationZ != m_rotation.m_dZ ||
                m_dLastGUPosX != m_position.m_dX ||
                m_dLastGUPosY != m_position.m_dY ||
                m_dLastGUPosZ != m_position.m_dZ;

            // The event needs all three axes and a built mesh, because the points are placed
            // through the axes' world conversion.
            if (m_xAxis != null && m_yAxis != null && m_zAxis != null && m_mesh != null && GeometryConstructed != null && b)
            {
                var geometryConstructedEventArgs = new GeometryConstructedEventArgs();
                geometryConstructedEventArgs.Mesh = this;
                float[] x;
                float[] y;
                float[] z;
                // SharpDX multiplies row vectors, so in scale * rotation * translation the scale
                // is applied first, then the rotation, then the offset. Reordering the factors
                // would also rotate or scale the offset.
                var matrix4x4 = SharpDX.Matrix.Scaling((float)m_size.m_dWidth, (float)m_size.m_dHeight, (float)m_size.m_dDepth);
                // Yaw is taken from Rotation.Y, pitch from Rotation.X and roll from Rotation.Z,
                // with degrees converted to radians. For example, Rotation.Y = 90 gives a yaw of
                // PI * 90 / 180 ≈ 1.5708.
                var yprRotation = SharpDX.Matrix.RotationYawPitchRoll((float)(System.Math.PI * m_rotation.m_dY / 180.0), (float)(System.Math.PI * m_rotation.m_dX / 180.0), (float)(System.Math.PI * m_rotation.m_dZ / 180.0));
                var m2 = SharpDX.Matrix.Translation(m_xAxis.ValueTo3DWorldCoord(m_position.m_dX), m_yAxis.ValueTo3DWorldCoord(m_position.m_dY), m_zAxis.ValueTo3DWorldCoord(m_position.m_dZ));
                if (m_mesh != null)
                    RenderingEngineBase.GetEngineMeshPoints(m_mesh, matrix4x4 * yprRotation * m2, out x, out y, out z);
                else
                    rd.GetMeshPoints(m_mesh, matrix4x4 * yprRotation * m2, out x, out y, out z);
                geometryConstructedEventArgs.X = x;
                geometryConstructedEventArgs.Y = y;
                geometryConstructedEventArgs.Z = z;
                GeometryConstructed(this, geometryConstructedEventArgs);
                m_dLastGURotationX = m_rotation.m_dX;
                m_dLastGURotationY = m_rotation.m_dY;
                m_dLastGURotationZ = m_rotation.m_dZ;
                m_dLastGUPosX = m_position.m_dX;
                m_dLastGUPosY = m_position.m_dY;
                m_dLastGUPosZ = m_position.m_dZ;
                m_dLastSizeW = m_size.m_dWidth;
                m_dLastSizeH = m_size.m_dHeight;
                m_dLastSizeD = m_size.m_dDepth;
            }
        }

        /// <summary>
        /// Changes mesh bitmap.
        /// </summary>
        /// <param name="bitmap">Bitmap.</param>
        public void UpdateFillBitmap(System.Windows.Media.Imaging.BitmapFrame bitmap)
        {
            IBitmapData updateBitmapData = null;
            if (bitmap != null) updateBitmapData = new BitmapDataWpf(bitmap, false);
            // The new bitmap is accepted only when a bitmap already exists and both have the same
            // width and height. A null bitmap, a first bitmap or a different size is ignored
            // without notice.
            if (m_bitmapData != null && updateBitmapData != null
                && updateBitmapData.GetSize().Height == m_bitmapData.GetSize().Height
                && updateBitmapData.GetSize().Width == m_bitmapData.GetSize().Width)
            {
                m_bitmapData = updateBitmapData;
            }
            else
            {
                return;
            }
            if (m_chart != null && m_chart.m_rd != null && m_mesh != null)
            {
                m_chart.m_rd.UpdateMeshBitmap(m_mesh, m_bitmapData);
            }

            m_bIsDrawDataDirty = true;
        }

        /// <summary>
        /// Changes mesh fill colors.
        /// </summary>
        /// <param name="colors">Colors.</param>
        public void UpdateFillColors(int[] colors)
        {
            // Colors are applied at once only when an engine and a mesh exist. Otherwise they are
            // deferred to RebuildDrawData.
            if (m_chart != null && m_chart.m_rd != null && m_mesh != null)
            {
                m_chart.m_rd.UpdateMeshColors(m_mesh, colors);
            }
            else
            {
                m_bFillColorsRequiresUpdate = true;
            }

            // A copy is kept so that a mesh rebuilt later can get these colors again. Null or
            // empty input drops the copy, so later rebuilds keep the colors built into the mesh.
            if (colors != null && colors.Length > 0)
            {
                if (m_aLastUpdateFillColors == null || m_aLastUpdateFillColors.Length != colors.Length)
                {
                    m_aLastUpdateFillColors = new int[colors.Length];
                }
                Array.Copy(colors, m_aLastUpdateFillColors, colors.Length);
            }
            else
            {
                m_aLastUpdateFillColors = null;
            }

            m_bIsDrawDataDirty = true;
        }

        /// <summary>
        /// Change mesh wireframe colors.
        /// </summary>
        /// <param name="colors">Colors.</param>
        public void UpdateWireframeColors(int[] colors)
        {
            if (colors != null && colors.Length > 0)
            {
                if (m_aLastUpdateWireframeColors == null || m_aLastUpdateWireframeColors.Length != colors.Length)
                {
                    m_aLastUpdateWireframeColors = new int[colors.Length];
                }
                Array.Copy(colors, m_aLastUpdateWireframeColors, colors.Length);
            }
            else
            {
                m_aLastUpdateWireframeColors = null;
            }
            // A null or empty array switches the wireframe back to the single WireframeLineColor.
            m_wireframeColoring = m_aLastUpdateWireframeColors == null || m_aLastUpdateWireframeColors.Length == 0 ? WireframeColoring.Single : WireframeColoring.Array;
            m_bWireframeRequiresUpdate = true;
            this.CreateWireframeData();
            m_bIsDrawDataDirty = true;
        }

        internal void CreateWireframeData()
        {
            if (m_chart == null || m_chart.m_rd == null)
                return;
            if (m_meshWireframe == null)
            {
                // The wireframe is a separate clone of the fill mesh, so it can be recolored
                // without touching the fill colors. A fresh clone always needs coloring, which is
                // why the flag is forced.
                m_meshWireframe = (EngineMesh)m_chart.m_rd.CloneMesh(m_mesh);
                m_bWireframeRequiresUpdate = true;
            }
            if (m_bWireframeRequiresUpdate)
            {
                if (m_wireframeColoring == WireframeColoring.Array)
                    m_chart.m_rd.UpdateMeshColors(m_meshWireframe, m_aLastUpdateWireframeColors);
                else if (m_wireframeColoring == WireframeColoring.Single)
                    UpdateWireframeWithSingleColor();
                m_bWireframeRequiresUpdate = false;
            }
        }

        internal void UpdateWireframeWithSingleColor()
        {
            if (m_chart == null || m_chart.m_rd == null)
                return;
            // Skips recoloring when the existing clone already has the current color.
            if (m_meshWireframe != null && !m_bWireframeRequiresUpdate)
                return;
            if (m_meshWireframe == null)
                m_meshWireframe = (EngineMesh)m_chart.m_rd.CloneMesh(m_mesh);
            m_chart.m_rd.ChangeVerticeColors3D(m_meshWireframe, m_colorWireframe);
            m_bWireframeRequiresUpdate = false;
        }

        private void RecalculateTransformMatrix()
        {
            // The axes may still be unset when the owner was attached after construction, so they
            // are resolved from the owner first.
            if (m_xAxis == null || m_yAxis == null || m_zAxis == null)
                UpdateAxesFromOwner();
            if (m_rotation == null || m_position == null || m_owner == null || m_xAxis == null || m_yAxis == null || m_zAxis == null || m_chart == null || m_chart.m_rd == null)
                return;
            var rotationYawPitchRoll = SharpDX.Matrix.RotationYawPitchRoll((float)(System.Math.PI * m_rotation.m_dY / 180.0), (float)(System.Math.PI * m_rotation.m_dX / 180.0), (float)(System.Math.PI * m_rotation.m_dZ / 180.0));
            View3D owner = m_owner as View3D;
            var num1 = (float)m_xAxis.AxisValueToCoord(m_position.X, owner.m_dimensions.m_dWidth);
            var num2 = (float)m_yAxis.AxisValueToCoord(m_position.Y, owner.m_dimensions.m_dHeight);
            var num3 = (float)m_zAxis.AxisValueToCoord(m_position.Z, owner.m_dimensions.m_dDepth);
            var scale = SharpDX.Matrix.Scaling((float)m_size.m_dWidth, (float)m_size.m_dHeight, (float)m_size.m_dDepth);
            // This matrix places the axis position through ValueToCoordW and the view dimensions.
            // It is the matrix that IsPositionOver inverts for picking.
            m_worldTransformMatrice = scale * rotationYawPitchRoll * SharpDX.Matrix.Translation(num1, num2, num3);
        }

        private void UpdateAxesFromOwner()
        {
            if (m_owner == null)
                return;
            View3D view3d = m_owner as View3D;
            if (m_xAxisBinding == Axis3DBinding.Primary)
                m_xAxis = view3d.m_XAxisPrimary3D;
            else
                m_xAxis = view3d.m_XAxisSecondary3D;
            if (m_yAxisBinding == Axis3DBinding.Primary)
                m_yAxis = view3d.m_YAxisPrimary3D;
            else
                m_yAxis = view3d.m_YAxisSecondary3D;
            if (m_zAxisBinding == Axis3DBinding.Primary)
                m_zAxis = view3d.m_ZAxisPrimary3D;
            else
                m_zAxis = view3d.m_ZAxisSecondary3D;
        }

        PointDouble3D IDataCursor<PointDouble3D>.findNearestSourcePoint(PointFloat refPos, global::ElvaRo.WPF.ChartingMVVM.DataCursor.DataCursor cursor, out PointFloat screenCoordinates, out float closestDistance)
        {
            screenCoordinates = PointFloat.NaN;
            closestDistance = float.MaxValue;

            // An invisible model or disabled cursor tracking reports no data point, as NaN.
            if (!m_bVisible || !m_bEnableCursorTracking)
                return PointDouble3D.NaN;

            _ = m_owner;

            // The ray starts at the camera and passes through the pointer position of the active
            // 3D view.
            var pickRay = m_chart.m_activeView3D.CreatePickRay(new SharpDX.Vector2(refPos.X, refPos.Y));

            var r = this.IsPositionOver(
                (int)refPos.X,
                (int)refPos.Y,
                pickRay,
                out var distance);

            if (r)
            {
                screenCoordinates = refPos;
                // The reported distance is squared. For example, a hit at ray distance 3 gives 9.
                closestDistance = distance * distance;
                var transform =
                    SharpDX.Matrix.Scaling((float)m_size.m_dWidth, (float)m_size.m_dHeight, (float)m_size.m_dDepth) *
                    SharpDX.Matrix.RotationYawPitchRoll((float)(System.Math.PI * m_rotation.m_dY / 180.0),
                        (float)(System.Math.PI * m_rotation.m_dX / 180.0),
                        (float)(System.Math.PI * m_rotation.m_dZ / 180.0)) *
                    SharpDX.Matrix.Translation(m_xAxis.ValueTo3DWorldCoord(m_position.m_dX),
                        m_yAxis.ValueTo3DWorldCoord(m_position.m_dY),
                        m_zAxis.ValueTo3DWorldCoord(m_position.m_dZ));

                // The engine reports the hit point in model space. It is moved to world space and
                // then converted into axis values for the cursor.
                var worldSpaceCoordinate = Vector3.Transform(m_mouseOverMesh.IntersectionPoint, transform);

                return new PointDouble3D(
                    m_xAxis.World3DCoordToValue(worldSpaceCoordinate.X),
                    m_yAxis.World3DCoordToValue(worldSpaceCoordinate.Y),
                    m_zAxis.World3DCoordToValue(worldSpaceCoordinate.Z));
            }

            return PointDouble3D.NaN;
        }

        internal bool InteractiveObjectStateChanged(UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType, Ray pickRay, PositionOverStatus mouseOverStatus)
        {
            // The ray is stored, so the parameterless IsPositionOver overload can test the same
            // ray later.
            this.m_pickRay = pickRay;
            bool result = InteractiveDeviceStateChanged(eventArgs, eventType, mouseOverStatus, true, false, false);
            // TriangleTraced fires only on pointer moves while the pointer is over the model and
            // the model is idle-over or selected. The hit data comes from the last IsPositionOver
            // call.
            if (eventType == UserInteractiveDeviceEventType.Moved && m_bUserInteraction && m_bMouseIsOver)
            {
                if (m_interactionState == InteractionState.IdleOver || m_interactionState == InteractionState.Selected)
                {
                    if (m_bTrackMouseTriangle && TriangleTraced != null && m_chart.IsValidRef(false))
                    {
                        var e = new MeshModelTriangleTracedEventArgs();
                        e.MeshModel = this;
                        e.NearestCoordinateIndex = m_mouseOverMesh.NearestTriangleCoordinateIndex;
                        e.ModelSpaceTriangleCoordinates = new PointFloat3D[3]
                        {
                            new PointFloat3D(m_mouseOverMesh.NearestTriangleCoordinates[0].X, m_mouseOverMesh.NearestTriangleCoordinates[0].Y, m_mouseOverMesh.NearestTriangleCoordinates[0].Z),
                            new PointFloat3D(m_mouseOverMesh.NearestTriangleCoordinates[1].X, m_mouseOverMesh.NearestTriangleCoordinates[1].Y, m_mouseOverMesh.NearestTriangleCoordinates[1].Z),
                            new PointFloat3D(m_mouseOverMesh.NearestTriangleCoordinates[2].X, m_mouseOverMesh.NearestTriangleCoordinates[2].Y, m_mouseOverMesh.NearestTriangleCoordinates[2].Z)
                        };
                        // The triangle is reported both in model space and after the same scale,
                        // rotation and offset used for placing the model.
                        e.WorldSpaceTriangleCoordinates = new PointFloat3D[3];
                        var transform =
                            SharpDX.Matrix.Scaling((float)m_size.m_dWidth, (float)m_size.m_dHeight, (float)m_size.m_dDepth) *
                            SharpDX.Matrix.RotationYawPitchRoll((float)(System.Math.PI * m_rotation.m_dY / 180.0),
                                (float)(System.Math.PI * m_rotation.m_dX / 180.0),
                                (float)(System.Math.PI * m_rotation.m_dZ / 180.0)) *
                            SharpDX.Matrix.Translation(m_xAxis.ValueTo3DWorldCoord(m_position.m_dX), m_yAxis.ValueTo3DWorldCoord(m_position.m_dY), m_zAxis.ValueTo3DWorldCoord(m_position.m_dZ));

                        var p = Vector3.Transform(e.ModelSpaceTriangleCoordinates[0].ToVector3(), transform);
                        e.WorldSpaceTriangleCoordinates[0] = new PointFloat3D(p.X, p.Y, p.Z);

                        p = Vector3.Transform(e.ModelSpaceTriangleCoordinates[1].ToVector3(), transform);
                        e.WorldSpaceTriangleCoordinates[1] = new PointFloat3D(p.X, p.Y, p.Z);

                        p = Vector3.Transform(e.ModelSpaceTriangleCoordinates[2].ToVector3(), transform);
                        e.WorldSpaceTriangleCoordinates[2] = new PointFloat3D(p.X, p.Y, p.Z);

                        p = Vector3.Transform(m_mouseOverMesh.IntersectionPoint, transform);
                        e.IntersectionPointAxisValues = new PointDouble3D(
                            m_xAxis.World3DCoordToValue(p.X),
                            m_yAxis.World3DCoordToValue(p.Y),
                            m_zAxis.World3DCoordToValue(p.Z));

                        m_chart.RaiseEvent(TriangleTraced, this, e);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Checks if given position is over dataset correspondent visual part. This method must be overridden in all UserInteractiveObject-inherited classes.
        /// </summary>
        /// <param name="x">X location of device in pixels.</param>
        /// <param name="y">Y location of device in pixels.</param>
        /// <param name="useDIP">Locations x and y are in pixel coordinates already or what?</param>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Uses the ray stored by the last interactive update, not a ray derived from x and y.
            var pickRay = this.m_pickRay;
            if (useDIP) UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);
            var r = this.IsPositionOver(x, y, pickRay, out var distance);
            return r && m_bUserInteraction;
        }

        internal bool IsPositionOver(int x, int y, Ray pickRay, out float distance)
        {
            m_pickRay = pickRay;
            distance = -1f;
            // The previous hit is cleared before every test. GetNearestDataPoint and the
            // TriangleTraced handler read m_mouseOverMesh only after a successful call, so a stale
            // hit cannot leak into them.
            m_mouseOverMesh = null;
            if (m_mesh == null)
                return false;
            // Picking runs only when user interaction or cursor tracking is enabled.
            if (!m_bUserInteraction && !m_bEnableCursorTracking)
                return false;
            // The pick ray is moved into model space with the inverse of the world transform, so
            // the engine can test it against the untransformed mesh vertices.
            // m_worldTransformMatrice must therefore be current, which RebuildDrawData ensures
            // through RecalculateTransformMatrix.
            var inverse = m_worldTransformMatrice;
            inverse.Invert();
            var dir = new SharpDX.Vector3(pickRay.Direction.X, pickRay.Direction.Y, pickRay.Direction.Z);
            SharpDX.Vector3.TransformNormal(ref dir, ref inverse, out dir);
            var org = new SharpDX.Vector3(pickRay.Position.X, pickRay.Position.Y, pickRay.Position.Z);
            SharpDX.Vector3.TransformCoordinate(ref org, ref inverse, out org);
            var pickRay2 = new SharpDX.Ray(org, dir);
            float hitDistance = 0f;
            if (m_chart.m_rd.IsMouseOverEngineMesh(m_mesh, x, y, pickRay2, out hitDistance, out m_mouseOverMesh))
            {
                distance = hitDistance;
                // A highlighted model looks different while hovered, so its draw data has to be
                // rebuilt.
                if (m_mouseHighlight != MouseHighlight.None)
                {
                    m_bIsDrawDataDirty = true;
                }
                return (m_bUserInteraction || m_bEnableCursorTracking);
            }
            return false;
        }

        /// <summary>
        /// Appends, without clearing, every vertex of every chained mesh part after scale and
        /// rotation, then adds the axis offset. The list grows by the total vertex count on each
        /// call.
        /// </summary>
        internal void GetPoints<T>(ref T coords) where T : System.Collections.Generic.IList<SharpDX.Vector3>
        {
            for (var engineMesh = m_mesh; engineMesh != null; engineMesh = engineMesh.Next)
            {
                var rotationYawPitchRoll = SharpDX.Matrix.RotationYawPitchRoll((float)(System.Math.PI * m_rotation.m_dY / 180.0),
                    (float)(System.Math.PI * m_rotation.m_dX / 180.0),
                    (float)(System.Math.PI * m_rotation.m_dZ / 180.0));
                var view3D = m_owner as View3D;
                var vector3 = new SharpDX.Vector3((float)m_xAxis.AxisValueToCoord(m_position.m_dX, view3D.m_dimensions.m_dWidth),
                    (float)m_yAxis.AxisValueToCoord(m_position.m_dY, view3D.m_dimensions.m_dHeight),
                    (float)m_zAxis.AxisValueToCoord(m_position.m_dZ, view3D.m_dimensions.m_dDepth));
                var m = SharpDX.Matrix.Scaling((float)m_size.m_dWidth, (float)m_size.m_dHeight, (float)m_size.m_dDepth) * rotationYawPitchRoll;
                for (var index = 0; index < engineMesh.Vertices.Count; index++)
                {
                    coords.Add(SharpDX.Vector3.TransformCoordinate(engineMesh.Vertices[index], m) + vector3);
                }
            }
        }

        /// <summary>
        /// A method to receive callback from serializer when deserialization is done.
        /// </summary>
        /// <param name="context">Streaming context.</param>
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Binary deserialization skips field initializers, so non-serialized fields start at
            // zero, false or null. They are restored here to their constructed defaults. The
            // cached geometry values go back to double.MinValue so GeometryConstructed fires
            // again.
            m_wireframeColoring = WireframeColoring.Single;
            m_bIsDrawDataDirty = true;
            m_dLastGURotationX = double.MinValue;
            m_dLastGURotationY = double.MinValue;
            m_dLastGURotationZ = double.MinValue;
            m_dLastGUPosX = double.MinValue;
            m_dLastGUPosY = double.MinValue;
            m_dLastGUPosZ = double.MinValue;
            m_dLastSizeW = double.MinValue;
            m_dLastSizeH = double.MinValue;
            m_dLastSizeD = double.MinValue;
            m_textureWrapMode = TextureWrapMode.Border;
            m_bWireframeRequiresUpdate = true;
            m_bFillColorsRequiresUpdate = true;
            // m_colorWireframe is not serialized, so it is rebuilt from the serialized UI color.
            // Without this the wireframe would come back with a default color.
            m_colorWireframe = ChartTools.CalcColor(m_colorWireframeUI);
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return "";
        }

        #region IChartNodeInt implementation

        /// <summary>
        /// Draw data is rebuilt before notifying the base, so listeners see the updated transform
        /// and mesh. This model is passed on as relayer.
        /// </summary>
        internal override void ChildPropertyChanged(object relayer, object source, uint flags, string param)
        {
            this.RebuildDrawData();
            base.ChildPropertyChanged(this, source, flags, param);
        }

        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            bool r = base.SetSubNodeOwners(ownerNode);
            // A changed owner invalidates draw data. The axes are then taken from the new owner,
            // and the size, rotation and position nodes are re-owned.
            m_bIsDrawDataDirty |= r;

            UpdateAxesFromOwner();

            if (m_size != null)
                r |= m_size.SetSubNodeOwners(this);

            if (m_rotation != null)
                r |= m_rotation.SetSubNodeOwners(this);

            if (m_position != null)
                r |= m_position.SetSubNodeOwners(this);

            return r;
        }

        /// <summary>
        /// Freezable needs this factory for cloning and freezing, and it returns a model without an
        /// owner.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new MeshModel();
        }

        #endregion IChartNodeInt implementation
    }
}
