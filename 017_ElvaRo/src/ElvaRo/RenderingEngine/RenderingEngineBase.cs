/*
 * Declares the abstract base of a SharpDX-based rendering engine. It holds the state that all
 * engines share: the adapter blacklist, mode flags, back-buffer size and margins, antialiasing,
 * frame counters, device type, DPI and vendor data, plus delegate slots for the main loop and
 * device lifecycle notifications. It imports Win32 functions from user32, gdi32 and kernel32 for
 * device contexts, DPI, monitors and loading native libraries at run time. None of the abstract
 * operations has a body here, so a concrete subclass must override every one of them, covering
 * device setup, render and shader state, geometry buffers, text, textures, hit testing, capture
 * and volume scenes. Fields marked NonSerialized come back with default values after formatter
 * deserialization, while the other fields keep their serialized values.
 */
using System;
using System.Collections.Generic;

using System.Runtime.InteropServices;
using ElvaRo.Exceptions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM;
using SharpDX.Mathematics.Interop;

namespace ElvaRo.RenderingEngine
{
    [Serializable]
    [System.ComponentModel.Description("Rendering engine for LanneRen.")]
    internal abstract partial class RenderingEngineBase : IRenderingEngine, IDisposable
    {
        #region constants
        /// <summary>
        /// Pi/2 rounded to single precision, about 1.5707964f. As a const it is copied into each
        /// use at compile time, so any code that uses it must be rebuilt when it changes.
        /// </summary>
        internal const float cfPI_Per2 = (float)(Math.PI / 2.0);
        /// <summary>
        /// The same quarter turn kept in double precision, for math that must avoid the rounding of
        /// cfPI_Per2.
        /// </summary>
        internal const double PI_Per2Double = (Math.PI / 2.0);
        #endregion

        /// <summary>
        /// Starts null rather than as an empty list, so any code that reads it must test for null
        /// before it enumerates the entries.
        /// </summary>
        protected List<RenderingEngineBase.EnumerateAdaptersSub> m_listBlacklistedAdapters = null;


        /// <summary>
        /// The three mode flags start false. They are not NonSerialized, so a formatter round trip
        /// keeps whatever values they held when the engine was serialized.
        /// </summary>
        protected bool m_bInServiceMode = false;
        protected bool m_bInHeadlessMode = false;
        protected bool m_bHeadless = false;


        /// <summary>
        /// Marked NonSerialized, so after formatter deserialization it reads false whatever it held
        /// before, because constructors and field initializers do not run on that path.
        /// </summary>
        [System.NonSerialized]
        internal Boolean m_bRenderingNeeded;


        /// <summary>
        /// A plain delegate field, not an event, so any member of this class can invoke, replace or
        /// clear it. It stays null until a handler is assigned, so an invoke needs a null check,
        /// e.g. MainLoop?.Invoke(this, EventArgs.Empty).
        /// </summary>
        private System.EventHandler MainLoop;

        /// <summary>
        /// This creation and destruction pair follows the same rules as MainLoop. They are not
        /// NonSerialized, so a formatter writes the delegates together with their target objects.
        /// </summary>
        private System.EventHandler DeviceCreated;
        private System.EventHandler DeviceDestroyed;

        /// <summary>
        /// The lost and reset notifications are also bare delegate fields: null until assigned, and
        /// combining handlers with += builds a multicast delegate that calls them in the order they
        /// were added.
        /// </summary>
        private System.EventHandler DeviceLost;
        private System.EventHandler DeviceReset;


        /// <summary>
        /// Skipped by serialization, so after deserialization it holds the default of
        /// EngineStateInfo rather than its last value.
        /// </summary>
        [NonSerialized]
        private RenderingEngineBase.EngineStateInfo m_engineStateInfo;


        /// <summary>
        /// EngineMessageInfo struct to pass arguments to EmitRenderDeviceError().
        /// </summary>
        [System.NonSerialized]
        [System.ComponentModel.Description("EngineMessageInfo struct to pass arguments to EmitRenderDeviceError().")]
        internal EngineMessageInfo m_engineMessageInfo;


        /// <summary>
        /// Starts false and is serialized, so its value survives a formatter round trip.
        /// </summary>
        protected Boolean m_IsPrimitiveVerticesPalettedByValue = false;



        // Buffer size.
        protected int m_iBackBufferW = 0;
        /// <summary>
        /// Width and height both start at zero, so any use before a size is assigned sees a 0x0
        /// buffer. A ratio such as width over height then gives NaN in floating point, or throws
        /// DivideByZeroException in int division.
        /// </summary>
        protected int m_iBackBufferH = 0;

        /// <summary>
        /// Unsigned and starting at 1, the neutral value for a multiplying factor, rather than 0.
        /// Being uint, it cannot hold a negative factor.
        /// </summary>
        protected uint m_uiAntiAliasFactor = 1;

        /// <summary>
        /// The four margins start at zero and are signed ints, so negative values can be stored in
        /// them.
        /// </summary>
        protected int m_iMarginLeft = 0;
        protected int m_iMarginTop = 0;
        protected int m_iMarginRight = 0;
        protected int m_iMarginBottom = 0;


        /// <summary>
        /// Starts false. It is protected only, unlike the save-surface flag below, which is
        /// protected internal.
        /// </summary>
        protected Boolean m_bUseAuxSurface = false;

        /// <summary>
        /// protected internal: subclasses and any code in the same assembly can read and write it
        /// directly.
        /// </summary>
        protected internal Boolean m_bUseSaveSurface = false;






        #region RenderingEngineBase

        #region Timer_jit_graph_wpf
        /// <summary>
        /// volatile makes each read see the latest write from any thread and keeps the compiler and
        /// CPU from caching or reordering it. It does not make a check-then-set sequence atomic, so
        /// two threads can still both see false before either sets true.
        /// </summary>
        [NonSerialized]
        private volatile bool _isCheckingVisibility = false;

        /// <summary>
        /// SharpDX.Vector3 is a struct, so the field holds its three floats inline. It is (0, 0, 0)
        /// after construction, and again after deserialization because it is NonSerialized.
        /// </summary>
        [NonSerialized]
        protected SharpDX.Vector3 m_toCamera;
        #endregion Timer_jit_graph_wpf




        /// <summary>
        /// Starts false and is reachable from the whole assembly, so code outside the class
        /// hierarchy can also set it.
        /// </summary>
        protected internal Boolean m_bFrontBufferAvailable = false;


        /// <summary>
        /// Starts null and is skipped by serialization, so it is null again after deserialization.
        /// Code that uses it must allow for that.
        /// </summary>
        [NonSerialized]
        protected D3DImageCopy m_D3DFrameBuffer = null;

        

        /// <summary>
        /// Starts false and, like the other protected internal flags, can be set from anywhere in
        /// the assembly.
        /// </summary>
        protected internal Boolean m_bReusingAATextureAsRenderTargetSupported = false;

        // Frame counter
        protected uint m_uiFrameCount = 0;


        /// <summary>
        /// These two counters are ulong. At one step per frame and 60 frames a second they would
        /// need billions of years to wrap. By contrast, a uint counter such as m_uiFrameCount wraps
        /// to 0 after 4,294,967,295 steps, which is about 2.27 years at 60 fps (2^32 / 60 =
        /// 71,582,788 s), when incremented in an unchecked context.
        /// </summary>
        protected ulong m_lFrameCountForTextCleanup = 0;
        /// <summary>
        /// Unsigned, so it can never go below zero. Decrementing it at 0 in an unchecked context
        /// wraps to ulong.MaxValue.
        /// </summary>
        protected ulong m_lFrameCountFailed = 0;
        /// <summary>
        /// No initializer, so it starts as the AntialiasMode member whose value is 0, or as an
        /// unnamed 0 if the enum has no such member.
        /// </summary>
        protected AntialiasMode m_AntiAliasState;
        #endregion RenderingEngineBase


        /// <summary>
        /// Both enum fields have no initializer, so each starts at its enum's zero value until it
        /// is assigned.
        /// </summary>
        protected DeviceType m_deviceTypeRE;
        protected RendererDeviceType m_rendererDeviceType;


        #region Windows Platform Specific initialization

        /// <summary>
        /// Starts false, as does the WPF flag below. Both are serialized and so keep their values
        /// across a formatter round trip.
        /// </summary>
        protected Boolean m_bDesignMode = false;
        protected Boolean m_bIsWPFControl = false;

        /// <summary>
        /// Declared without an initializer, so it defaults to false.
        /// </summary>
        protected Boolean m_bDpiAware; // Dpi tells the amount of pixels per logical length unit.


        /// <summary>
        /// Both vendor ids start at 0 and stay there until some code assigns them.
        /// </summary>
        protected int m_iVendorId = 0;
        protected int m_iRemoteDeskTopVendorId = 0;
        #endregion Windows Platform Specific initialization


        /// <summary>
        /// Pi/4 written as a literal. It equals Math.PI / 4.0 exactly in double precision.
        /// </summary>
        private const double M_PI_4 = 0.7853981633974483;
        /// <summary>
        /// Private double constants. Being const, they are folded into the expressions that use
        /// them at compile time.
        /// </summary>
        private const double AtanCoeffA = 0.0776509570923569;
        private const double AtanCoeffB = -0.287434475393028;
        private const double AtanCoeffC = 0.9951816816981194;



        /// <summary>
        /// Returns a device context for the window's client area, or for the whole screen when hWnd
        /// is IntPtr.Zero. It returns IntPtr.Zero on failure. Each context obtained here must be
        /// handed back through ReleaseDC with the same window handle.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetDC")]
        private static extern IntPtr GetDC(IntPtr hWnd);


        /// <summary>
        /// Releases a context from GetDC. The hWnd must be the same handle that was passed to GetDC
        /// for that context.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
        private static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hdc);




        /// <summary>
        /// Reads the one capability of a device context that nIndex selects. The context must be
        /// obtained from GetDC first and released afterwards.
        /// </summary>
        [DllImport("Gdi32.dll", EntryPoint = "GetDeviceCaps")]
        private static extern IntPtr GetDeviceCaps(IntPtr hdc, int nIndex);

        /// <summary>
        /// No CharSet is given, so the string marshals as ANSI and the runtime binds to
        /// LoadLibraryA. It returns IntPtr.Zero on failure. Each successful call adds to the
        /// module's reference count and must be matched by one FreeLibrary.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary")]
        internal static extern IntPtr LoadLibrary(string lpLibFileName);

        /// <summary>
        /// Win32 export names are ANSI only, which matches the default ANSI marshaling here. It
        /// returns IntPtr.Zero when the name is not exported. The pointer stays valid only while
        /// the module is loaded, and Marshal.GetDelegateForFunctionPointer turns it into a callable
        /// delegate.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress")]
        internal static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

        /// <summary>
        /// Decrements the module's reference count. When the count reaches zero the module is
        /// unloaded, and every pointer obtained from it through GetProcAddress becomes invalid.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary")]
        internal static extern bool FreeLibrary(IntPtr hLibModule);


        // Function can be used to get the device dpi for a specific window handle.
        [DllImport("User32.dll", CharSet = CharSet.Unicode, SetLastError = true, PreserveSig = true, EntryPoint = "GetDpiForWindow")]
        internal static extern uint GetDpiForWindow([In] IntPtr hwnd);



        /// <summary>
        /// dwFlags decides what happens when the window is on no monitor: 0 returns IntPtr.Zero, 1
        /// returns the primary monitor and 2 returns the nearest monitor.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "MonitorFromWindow")]
        internal static extern IntPtr MonitorFromWindow(IntPtr hwnd, uint dwFlags);

    
        #region RenderingEngineBase implementation

        /// <summary>
        /// Private and not NonSerialized, so it starts false and keeps its value across a formatter
        /// round trip.
        /// </summary>
        private Boolean m_bUSetHeadlessness;


        #endregion RenderingEngineBase implementation


        /// <summary>
        /// Every member from here on is abstract. A subclass that does not override all of them
        /// must itself be abstract, so each concrete engine answers these device queries entirely
        /// in its own code.
        /// </summary>
        public abstract bool IsDeviceValid();
        public abstract bool IsDeviceLost();

        /// <summary>
        /// These three overloads differ only in their last parameter's type, so the compiler picks
        /// one from the argument. A TextureAddressMode value selects the first, a TextureFilter the
        /// second and an int the third.
        /// </summary>
        public abstract void SetSamplerState(int index, SamplerState state, TextureAddressMode address);
        public abstract void SetSamplerState(int index, SamplerState state, TextureFilter filter);
        public abstract void SetSamplerState(int index, SamplerState state, int anisotropy);
        /// <summary>
        /// The render-state overloads are chosen at compile time. A literal 1f binds to the float
        /// version, true to the bool version and 1 to the int version.
        /// </summary>
        public abstract void SetRenderState(RenderStateParameter param, float value);
        public abstract void SetRenderState(RenderStateParameter param, bool value);
        public abstract void SetRenderState(RenderStateParameter param, int value);
        /// <summary>
        /// The constraint admits value types that implement IConvertible, such as enums and
        /// primitives. For a float, bool or int argument the non-generic overloads above win the
        /// tie-break, so this one receives enums and other convertible types such as double.
        /// </summary>
        public abstract void SetRenderState<T>(RenderStateParameter param, T value) where T : struct, IConvertible;
        public abstract int GetAdapterCount();
        public abstract bool IsHardwareAccelerated();
        public abstract bool IsDeviceCreated();
        public abstract bool IsMultisampleSupported();
        public abstract int GetMaxTextureSize();
        /// <summary>
        /// The surface is passed by ref, so the override can clear or replace the caller's
        /// variable, for example by setting it to null after release.
        /// </summary>
        public abstract void ReleaseSurface(ref object surface);
        public abstract void BeginScene();
        public abstract void EndScene();
        public abstract void SetScreenshotCallback(object screenShotProc);
        public abstract void CreateDevice();
        public abstract void DestroyDevice();
        public abstract void ClearBackBuffer(int backBufferColorInArgb);
        public abstract void Present();
        public abstract void LoadShaders(string fileDir);
        public abstract void SetShaderParameter(string name, SharpDX.Matrix matrix);
        public abstract void SetShaderParameter(string name, SharpDX.Vector3 vector3);
        public abstract void SetShaderParameter(string name, float value);
        public abstract void SetShaderParameter(string name, bool value);
        public abstract void SetShaderParameter(string name, int value);
        public abstract void SetShaderParameter(string name, SharpDX.Color4 color4);
        /// <summary>
        /// Any value type fits this constraint. Matrix, Vector3, float, bool, int and Color4
        /// arguments still bind to their non-generic overloads above, because overload resolution
        /// prefers a non-generic match when both fit exactly.
        /// </summary>
        public abstract void SetShaderParameter<T>(string name, T value) where T : struct;
        public abstract void SetShaderTechnique(string name, int index);
        public abstract void ApplyShaderParameters();
        public abstract void SetWireframe(bool trianglesShown);
        public abstract void SetTransform(TransformKind kind, SharpDX.Matrix matrix);
        public abstract void SetDepthBufferEnabled(bool enabled);
        public abstract void ResizeBackBuffer(int width, int height);
        /// <summary>
        /// The override must assign all three out magnifications before it returns, in addition to
        /// returning its double result.
        /// </summary>
        public abstract double GetDpiScale(out double magX, out double magY, out double magZ);
        public abstract bool EnsureBufferSize(int xLen, int yLen, bool bufferInUse);
        /// <summary>
        /// Because layerSize is ref rather than out, the caller must give it a definite value
        /// before the call, and the override may read that value.
        /// </summary>
        public abstract void GetLayerSize(ref uint layerSize);
        public abstract void SetPenAlwaysOnTop(bool penAlwaysOnTopMode);
        public abstract void SetAlphaBlending(bool enabled);
        public abstract void SetFillMode(FillModeRD mode);
        public abstract void SetViewport(int width, int height);
        public abstract void SetCullMode(RenderingEngineBase.Cull side);
        public abstract void SetClipRectangle(RectangleRD r);
        public abstract void DrawVertexBuffer(VertexBufferRD vbuffer);
        public abstract void ReleaseVertexBuffer(VertexBufferRD vbuffer);
        public abstract void ResetClipRectangle();
        public abstract VertexBufferRD CreateColoredPointBuffer(PointFloat[] points, ColorRD[] colors);
        /// <summary>
        /// This method both returns a buffer and takes one by ref, so the override can update the
        /// caller's variable and hand back a buffer in the same call. triangleStrip defaults to
        /// false when omitted.
        /// </summary>
        public abstract VertexBufferRD CreateAreaBuffer(ref VertexBufferRD vb, int pointsN, float pointSignedArea, float verticalOffset1, float verticalOffset2, float depthOffset, bool clipTop, bool clipBottom, bool triangleStrip = false);
        public abstract VertexBufferRD CreateLineBuffer(PointFloat[] points, bool isOpened, float lineThickness, LineCapStyle startCap, int startSize, LineJoinStyle lineJoin, int lineJoinSize, LineDashStyle dash, bool avoidDots, bool preserve, bool scale);
        public abstract VertexBufferRD CreateLineStripBuffer(int pointsN, PointFloat[] points, bool ifOpen, float lineThickness, LineCapStyle startCap, LineJoinStyle lineJoin, int joinSize, LineDashStyle dash, bool avoidDots, bool scale);
        /// <summary>
        /// CreateLineBuffer is overloaded by parameter list: this overload returns nothing and
        /// works through ref vb with a float[] last argument. The two after it take a
        /// LineGeometryResult first and return one, and are told apart by a trailing bool versus an
        /// int[] plus bool.
        /// </summary>
        public abstract void CreateLineBuffer(ref VertexBufferRD vb, PointFloat[] points, bool isOpened, float lineThickness, LineCapStyle startCap, int startSize, LineJoinStyle lineJoin, int lineJoinSize, LineDashStyle dash, bool avoidDots, bool scale, float[] lineFillOrNull);
        public abstract LineGeometryResult CreateLineBuffer(LineGeometryResult polarization, ref VertexBufferRD vb, PointFloat[] points, bool pointsN, float lineThickness, LineCapStyle startCap, int startSize, LineJoinStyle lineJoin, int lineJoinSize, LineDashStyle dash, bool avoidDots, bool scale, bool interpolateColor);
        public abstract LineGeometryResult CreateLineBuffer(LineGeometryResult polarization, ref VertexBufferRD vb, PointFloat[] points, bool pointsN, float lineThickness, LineCapStyle startCap, int startSize, LineJoinStyle lineJoin, int lineJoinSize, LineDashStyle dash, bool avoidDots, bool scale, int[] lineFill, bool enforceStyle);
        public abstract void CreateFilledLineBuffer(ref VertexBufferRD vb, PointFloat[] points, float[] fillFactors, float lineThickness, LineCapStyle startCap, int capSize, LineJoinStyle lineJoin, int lineJoinSize);
        public abstract VertexBufferRD CreateStockBuffer(StockSeriesPointCoordinates[] points, ColorRD barColor, ColorRD negativeBarColor, ColorRD wickColor, ColorRD negativeWickColor, FillPatternStyle candlestickPattern, FillPatternStyle barTailPattern);
        public abstract void CreateSurfaceGridBuffer(int surfaceWidth, SurfaceDescriptor card, ref VertexBufferRD vb);
        /// <summary>
        /// vertexCount is ref, so the override can advance the caller's running vertex index in
        /// place as triangles are appended.
        /// </summary>
        public abstract void AddTriangle(ref VertexBufferRD data, ref int vertexCount, ref SharpDX.Vector3 point1, ref SharpDX.Vector3 point2, ref SharpDX.Vector3 point3, ref SharpDX.Vector3 normal1, ref SharpDX.Vector3 normal2, bool updateColors);
        public abstract void AddFlatTriangle(ref VertexBufferRD data, ref int vertexCount, ref SharpDX.Vector3 point1, ref SharpDX.Vector3 point2, ref SharpDX.Vector3 point3, ref SharpDX.Vector3 normal1, ref SharpDX.Vector3 normal2, bool updateColors);
        public abstract void AddVertexColor(ref VertexBufferRD data, ref int vertexCount, ref SharpDX.Vector3 color, int vertexPoints);
        public abstract void ClearMeshCache();
        public abstract void UpdateLine3DBuffer(ref VertexBufferRD data, SharpDX.Vector3[] points, bool isPolar, float lineThickness, MarkerShape3D shape, LineCapStyle lineCap, int startSize, LineJoinStyle lineJoin, ColorRD color, LineDashStyle lineStyle);
        public abstract VertexBufferRD CreateLine3DBuffer(SharpDX.Vector3[] points, bool isPolar, float lineThickness, MarkerShape3D shape, LineCapStyle lineCap, int startSize, LineJoinStyle lineJoin, ColorRD color, LineDashStyle lineStyle);
        public abstract VertexBufferRD CreateLine3DBuffer(SharpDX.Vector3[] points, bool isPolar, float lineThickness, MarkerShape3D shape, LineCapStyle lineCap, int startSize, LineJoinStyle lineJoin, ColorRD[] colors, LineDashStyle lineStyle);
        public abstract void AddAnnularSegment(double segmentAngle, double segmentRadius, int vertexOffset, bool closed, FrameStyle annularCapacity, int segmentIndex, int beginning, PixelImage polarization, int ending, int maxDepthVertex, RenderingEngineBase.Cull verticalClip, SharpDX.Vector3 position, ref int indexPolarization, ref VertexBufferRD vb);
        public abstract VertexBufferRD CreateMeshBuffer(PointFloat3DWithIndex[] points, ColorRD vertexColor, int colorN);
        public abstract VertexBufferRD CreateMeshBuffer(PointFloat3DWithIndex[] points, ColorRD[] vertexColors, int colorN);
        public abstract void CreateMeshBuffer(ref VertexBufferRD vb, SharpDX.Vector3[] inputMeshCoordinates, int[] inputTriangleCoordinates, SharpDX.Vector2[] inputTextureSlices, SharpDX.Vector3[] inputColorValues, PrimitiveTopologyKind textureFormat, bool hasColor);
        public abstract VertexBufferRD CreateSphereBuffer(float radiusX, float radiusY, float radius, SharpDX.Vector3 position, ColorRD color);
        public abstract VertexBufferRD CreateTorusBuffer(float innerRadius, float outerRadius, float radius, int axialSegments, int segments, SharpDX.Vector3 position, ColorRD color);
        public abstract VertexBufferRD CreateConeBuffer(float radius, float height, int segments, SharpDX.Vector3 position, ColorRD color);
        public abstract VertexBufferRD CreateCylinderBuffer(float height, float radius, int segments, SharpDX.Vector3 position, ColorRD color, bool isInner);
        public abstract VertexBufferRD CreateCylinderBuffer(float height, float bottomRadius, int segments, SharpDX.Matrix transform, ColorRD color);
        public abstract VertexBufferRD CreateBoxBuffer(float radius, float width, float height, float depth, SharpDX.Vector3 position, ColorRD color);
        public abstract VertexBufferRD CreatePyramidBuffer(float width, float depth, float height, SharpDX.Vector3 position, ColorRD color, bool hollow);
        /// <summary>
        /// A second buffer comes back through out, so the override must assign vbIndices on every
        /// path that returns normally.
        /// </summary>
        public abstract VertexBufferRD CreatePointCloudBuffer(PointDouble3D[] cloud, int requestedVertexCountPerSegment, RenderingEngineBase.Cull primitiveType, out VertexBufferRD vbIndices);
        public abstract void TransformBufferPoints(VertexBufferRD bSphere, ref SharpDX.Matrix transformationMatrix, ref SharpDX.Vector3[] points, ref SharpDX.Vector3[] indexList);
        public abstract VertexBufferRD CreateNormalMeshBuffer(PointFloat3DNormal[] points, PointFloat3DNormal[] indices);
        public abstract float GetBufferRotation(VertexBufferRD vb, ref SharpDX.Vector3 pivot, ref float angle);
        public abstract void SetBufferRange(ref VertexBufferRD vb, int indexCount, int pointStart, PrimitiveTopologyKind topology);
        public abstract void UploadPixelRow(int width, byte[] pixels, int xOffset, int yOffset);
        public abstract void ReleaseBitmap(ref BitmapResource bitmap);
        public abstract bool IsFrameReady(int frameId);
        public abstract VertexBufferRD CloneVertexBuffer(VertexBufferRD vb, bool freezeMesh);
        /// <summary>
        /// All three coordinate arrays are out parameters, so the caller receives arrays that the
        /// override creates rather than arrays it passes in.
        /// </summary>
        public abstract void ProjectPoints(object handle, SharpDX.Matrix modelViewProj, out float[] x, out float[] y, out float[] z);
        public abstract void SetMeshIndices(MeshBufferRD mesh, int[] indices);
        public abstract void SetMeshImage(MeshBufferRD mesh, PixelImage image);
        public abstract VertexBufferRD CreateEllipsoidBuffer(float rX, float rY, float rZ);
        public abstract void CreateShapeBuffers(ref VertexBufferRD vbVertex, ref VertexBufferRD vbIndex, SolidShapeKind shape, bool isSolid, SharpDX.Vector3 posCenter, SharpDX.Vector3 size, int longitude, LineCapStyle startCap, int startSize, LineJoinStyle lineJoin, int joinSize, CornerStyle roundedCorners);
        public abstract VertexBufferRD CreateSimpleMarkerBuffer(float markerSize, int borderSize, int color);
        public abstract VertexBufferRD CreateCircleMarkerBuffer(float resolution, float markerSize, float lineThickness, int lineColor, int fillColor);
        public abstract VertexBufferRD CreateSquareMarkerBuffer(float markerSize, float lineThickness, int lineColor, int fillColor);
        public abstract SceneBufferRD CreateSceneBuffer(byte[] input, int count, int pixelStride, int width);
        public abstract void SetBufferTransform(VertexBufferRD vb, ref SharpDX.Matrix transform);
        public abstract void SetPickingScene(object sceneForPicking);
        public abstract object AcquireResource(object instance);
        public abstract void ReleaseResource(object result);

        public abstract void DrawHighlight(MeshBufferRD mesh, MeshBufferRD vb, bool includeLineWidth, bool afterPixelOffset, HighlightMode mode, HighlightTarget target, ColorRD color);
        public abstract void DrawRectangle(int left, int top, int right, int bottom, int color);
        public abstract void DrawRectangle(int left, int top, int right, int bottom, int color, bool filled, bool antialiased);
        public abstract bool IntersectClip(int left, int top, int right, int bottom, int operationMode, ref RectangleRD r);
        public abstract bool DrawFrame(PointFloat position, PointFloat point, SizeFloat size, int borderWidth, FrameStyle frameStyle, int cornerRadius, int shadowSize, ColorRD color, double angle, float opacity);
        public abstract bool DrawFrame(RectangleRD rect, RectangleRD area, int borderWidth, FrameStyle frameStyle, int cornerRadius, int shadowSize, ColorRD color, double angle, float opacity);
        public abstract VertexBufferRD OffsetVertexBuffer(VertexBufferRD vb, float widthOffset, float heightOffset);
        public abstract VertexBufferRD CreateBarBuffer(RectangleRD[] r, ColorRD topCenterColor, ColorRD topSideColor, GradientFillKind types, float depthOffset, ColorRD sideColor);
        /// <summary>
        /// Optional parameters here default to colors = null and coloringTarget =
        /// PointColoringTarget.Off. Defaults are taken from the declaration the caller compiles
        /// against, so calls through a RenderingEngineBase reference get these values even if an
        /// override declares different ones.
        /// </summary>
        public abstract void UpdatePointBuffer(ref VertexBufferRD vb, PointFloat[] points, PrimitiveTopologyKind topologyType, bool gradientLineColorTransparency, bool reuse, int[] colors = null, PointColoringTarget coloringTarget = PointColoringTarget.Off);
        public abstract VertexBufferRD CreateMarkerBuffer(PointFloat center, SizeFloat size, MarkerShapeKind shape, ColorRD color);

        public abstract void CreateGaugeBuffer(PointFloat point, double radius, double startAngle, double endAngle, double innerRadius, double outerRadius, ColorRD fillColor, ColorRD borderColor, double borderWidth, bool closed, LineCapStyle strokeStartLineCap, int capSize, ref PointFloat[] pPoints, ref RectangleRD truncatedRectangle, ref VertexBufferRD vb);
        public abstract VertexBufferRD CreateFanBuffer(PointFloat centre, PointFloat[] auxCoords, ColorRD color, bool reuseAuxList);

        public abstract void CreateSurfaceBuffers(ref VertexBufferRD vb, ref VertexBufferRD vb2, RenderingEngineBase.SeriesType type, int numberOfCords, ColorRD transparency, PixelImage palette, int numberPalettePoints, bool tubeBars, bool hasTranslucency, int avoidedTrianglesCounter, int transparencyAvoidedTriangles, ref SharpDX.Vector3[][] triCoord, ref int[] Coord, SharpDX.Vector2[][] coordinates, int coordinatesCount, bool isPolar, ref int MeshCirclePartitions, ref int MeshRingQuadCount, ref int MeshCircleCordsPerPoint, ref int MeshRingCordsPerPoint, bool hasStarMesh, bool meshStarTriangles, bool hasMesh, bool meshTriangles, bool hasShading, bool surfaceMeshPointsChangedColor, ref object surfaceData, ref object meshData, ref SurfaceDescriptor surfaceInfo, float[,] vertexColorsFront);
        public abstract void CreateBarMeshBuffer(int pointCountX, int pointCountY, ref VertexBufferRD vb, ref SharpDX.Vector3[][] sphereMesh, ref int[] sphereAxisDimensions, MarkerShape3D magnificationMethod, int triangleCount, float magBarThickness, LineCapStyle startCap, int startSize, SharpDX.Vector3 translate, bool dynamicChanges, bool translucentMesh, float[,] colorList2);
        public abstract void AddMeshSegment(ref VertexBufferRD vb, int segmentIndex, List<SharpDX.Vector3[]> sphereMesh, int pointIndex, double magFactor, SharpDX.Vector3 position, double halfThickness = 0);
        public abstract void CreateVolumeBuffers(ref VertexBufferRD vb, ref VertexBufferRD vb2, ref VertexBufferRD vb3, RenderingEngineBase.SeriesType type, SurfaceSeriesKind seriesType, bool enableTransparent, bool enableTranslucent, int triangleCount, float magBarThickness, LineCapStyle startCap, int startSize, SharpDX.Vector3 translate, MarkerShape3D magnificationMethod, int pointCountX, int pointCountY, ref SharpDX.Vector3[][] sphereMesh, ref SharpDX.Vector3[][] sphereMesh2, ref PointDouble3DColored[,] sphereMesh3, double z, ColorRD color, bool surfaceMeshPointsChangedColor, bool meshTriangles, ref object surfaceData, ref object meshData, ref SurfaceDescriptor surfaceInfo);
        public abstract void UpdateColoredPointBuffer(ref VertexBufferRD vb, PointFloat[] points, ColorRD[] colors, bool reuse);
        public abstract void UpdateColoredPointBuffer(ref VertexBufferRD vb, PointFloat[] points, ColorRD color, bool reuse);
        public abstract VertexBufferRD CreateRoundedRectangleBuffer(RectangleRD rectArea, double radius, ColorRD color);
        public abstract void UpdateBitmapBuffer(ref VertexBufferRD vb, PointFloat[] bmCoord, int count);
        public abstract void UpdatePointListBuffer(ref VertexBufferRD vb, PointFloat[] coordinatesCue, int actualPointCount);
        public abstract void UpdatePointListBuffer(ref VertexBufferRD vb, PointFloat3D[] coordinatesCue, int count);

        public abstract void CreateMeasureMarkerBuffer(PointFloat start, PointFloat end, float z, float size, float measureLineThickness, ColorRD missingCoordinateColor, ColorRD actualCoordinateColor, ref VertexBufferRD vb);
        public abstract void CreateMeasureMarkerBuffer(RectangleRD rect1, double angle, ColorRD measureLineColor, ColorRD measureColor, ref VertexBufferRD vb);
        public abstract void CreateRadialMarkerBuffer(PointFloat center, PointFloat pointFloat, float angle, float measureLineThickness, float measureAreaRadius, ColorRD markerLineColor, ColorRD markerFillColor1, ColorRD color, ref VertexBufferRD vb);
        public abstract void CreateArcMarkerBuffer(PointFloat center, double startAngle, double endAngle, double innerRadius, double outerRadius, double radius, ColorRD markerLineColor, ColorRD markerFillColor1, double lineThickness, ref PointFloat[] rholeLeft, ref RectangleRD rholeRight, ref VertexBufferRD vb);
        public abstract void CreateAngularMarkerBuffer(PointFloat center, double baseXCoord, double angle, double radius, float angularMeasureCircleRadius, float markerXScaleFactor, ColorRD lineColor, ColorRD circleColor, float markerArcLineThickness, ref VertexBufferRD vb);
        public abstract int GetPrimitiveCount();
        public abstract VertexBufferRD CreateTableBuffer(PointFloat[] whp, float header, float cellHeight, float headerHeight, float cellHeightAdd, TableLayoutKind topologyType, TableAllocationKind allocationMethod, GradientFillKind types, ColorRD paletteColorType, ColorRD activeHeaderColor, ColorRD headerColor, ColorRD highlightColor, int[] paletteColors);
        /// <summary>
        /// With these two overloads, MergeVertexBuffers(list) binds to this one, because the other
        /// requires a float. MergeVertexBuffers(list, 1) binds to the float overload, since an int
        /// literal converts implicitly to float but not to bool.
        /// </summary>
        public abstract VertexBufferRD MergeVertexBuffers(List<VertexBufferRD> vbSeries, bool isPaletted = false, bool blendAlpha = true);
        public abstract VertexBufferRD MergeVertexBuffers(List<VertexBufferRD> vbSeries, float paletteColorValue, bool blendAlpha = true);
        public abstract VertexBufferRD MergePalettedVertexBuffers(List<VertexBufferRD> vbSeries, float paletteColorValue);
        public abstract void DrawVertexBufferWithoutDepth(VertexBufferRD vb);
        public abstract void SetPalette(float[] colorAssociatedWithRange, int[] colors);
        public abstract void DrawPalettedVertexBuffer(VertexBufferRD vb);
        public abstract void BeginFrame(int surfaceWidth, int surfaceHeight, bool imageScreenshot);
        /// <summary>
        /// Omitted arguments give opacity 1 and gradient 0, fixed at the call site from this
        /// declaration.
        /// </summary>
        public abstract void ClearBackground(ColorRD backgroundColor, float opacity = 1, int gradient = 0);
        public abstract void SetAntialiasing(bool on);
        public abstract void EndFrame();
        public abstract RenderTargetInfo GetRenderTarget(bool create, bool flipped = false);
        /// <summary>
        /// SharpDX.Result wraps an HRESULT. Its Success property is true for non-negative codes,
        /// and Failure for negative ones.
        /// </summary>
        public abstract SharpDX.Result TestCooperativeLevel();
        public abstract RectangleRD MeasureText(string text, TextFormatRD font);
        public abstract RectangleRD MeasureTextBounds(string text, TextFormatRD font);
        public abstract void DrawText(string text, PointFloat point, TextFormatRD font, ColorRD labelsFontColor, FontStyleFlag labelsFontBold, FontStyleFlag labelsFontItalic);
        public abstract void DrawLabel(TextLabelRD label);
        public abstract void DrawLabel(string text, PointFloat point, PointFloat anchor, TextFormatRD font, ColorRD labelColor, double angle, ref RectangleRD relativeLocation);
        public abstract int CreateTexture(PixelImage input, int offset);
        public abstract int CreateTexture(bool[] coords, ColorRD color, RectangleRD area);
        public abstract int CreateTexture(byte[] data, int offset, int width);
        public abstract int CreateRenderTexture(int w, int h);
        public abstract int CreateDepthTexture(int extraWidth, int extraHeight);
        public abstract int GetTextureCount();
        /// <summary>
        /// The height is passed by ref, so the override can write back to the caller's variable.
        /// freeMemory defaults to false.
        /// </summary>
        public abstract void ReleaseTexture(int width, ref int height, bool freeMemory = false);
        public abstract object CreateTextBatch();
        public abstract void DrawTextBatch(object image);
        /// <summary>
        /// Both label methods default debrisDrawingMode to false when the caller omits it.
        /// </summary>
        public abstract void DrawLabels(List<TextLabelRD> list, bool debrisDrawingMode = false);
        public abstract void QueueLabels(List<TextLabelRD> list, bool debrisDrawingMode = false);
        public abstract void DrawCheckBox(int left, int top, int right, int bottom, bool isChecked, ColorRD boxColor, ColorRD checkmarkColor, CheckmarkStyle threedEffect);
        public abstract void DrawTextShadow(RectangleRD textBounds, ColorRD shadowColor);
        public abstract RectangleRD DrawLabelFrame(RectangleRD textBounds, PointFloat position, double shadowOffset, LabelFrameStyle cabinetFactor, float opacity, ColorRD labelColor, ColorRD shadowColor);
        public abstract RectangleRD DrawCallout(PointFloat position, PointFloat target, SizeFloat currentSize1, ColorRD color, ColorRD labelColor, GradientFillKind cueTypeForUnexpectedCondition, double angle, LabelFrameStyle labelCabinetFactor, float shadowOffset, ColorRD labelColor1, ColorRD labelColor2);
        public abstract void DrawPolygonBorder(PointFloat[] point, float border, LineCapStyle borderStartCap, int borderStartSize, LineJoinStyle borderLineJoin, int borderJoinSize, LineDashStyle borderDash);
        public abstract void ReleaseSceneBuffer(SceneBufferRD scenePickBufferId, bool storage);
        public abstract bool IsBufferValid(VertexBufferRD vb);
        public abstract object HitTestBuffer(object bOne, VertexBufferRD vb, bool includeLineWidth, out int counter);
        public abstract bool HitTestPoint(object result, VertexBufferRD vb, int includeLineWidth);
        public abstract bool HitTestObject(object inclRelativ, object point, int index, int includeLineWidth);
        public abstract bool IsBufferEmpty(VertexBufferRD buffer);
        public abstract bool IsSurfaceCompatible(object surface, SurfaceDescriptor descriptor);
        public abstract object HitTestNearest(object key, VertexBufferRD vb, bool includeLineWidth);
        public abstract object HitTestDepth(object bDepth, VertexBufferRD vb, bool includeLineWidth);
        public abstract PixelImage CaptureImage(BitmapAntialiasOptions antiAliasMode);
        /// <summary>
        /// A caller that omits the argument passes -1.
        /// </summary>
        public abstract PixelImage CaptureFrame(int imageScreenshot = -1);
        /// <summary>
        /// The dimensions and pixel format come back through out parameters alongside the returned
        /// byte array, so the caller needs all four to interpret the bytes.
        /// </summary>
        public abstract byte[] GetBackBufferBytes(out int height, out int width, out PixelFormat pixelFormat);
        public abstract bool IsCaptureSupported();
        public abstract void FlushFrame(bool uploadScreenFlip);
        public abstract void SetLights(RDLight3DList lights, SharpDX.Vector3 eyePosition);
        public abstract void ResetLights();
        public abstract void SetShaderConstant(int index, RawVector4 rawVector);
        public abstract void CreateShapeAreaBuffers(ref VertexBufferRD vb, ShapeDefinitionRD[] shapesDrawingArea, float fillTransparency, float borderTransparency, bool fillShapes, bool borderShapes, ColorRD drawingColor, ColorRD borderColor, ref VertexBufferRD vbID);
        public abstract List<VertexBufferRD> CreateLineBuffer(ShapeDefinitionRD[] shapesDrawingArea, bool fillShapes, bool borderShapes, bool fillShapesID, float fillTransparency, LineCapStyle startCap, int startSize, LineJoinStyle borderOutline, LineDashStyle borderDash, int borderTransparency, float borderThickness, LineCapStyle borderStartCap, int borderStartSize, LineJoinStyle borderLineJoin, LineDashStyle borderDash1, int joinSize, int lineJoinSize);
        public abstract void CreateLineLabelBuffers(PointFloat[] linesWithLineLabel, float lineTransparency, LineCapStyle labelsLineBorderOutline, int labelsLineBorderTransparency, LineJoinStyle labelsLineBorderDash, LineDashStyle dash, int borderDash, LabelTextMode labelsLineTextLineMode, float labelsLineRelativeLocation, LabelTextMode labelsLineRotationMode, float labelsLineAnchorY, float labelsLineAnchorX, ref VertexBufferRD vbArea, ref VertexBufferRD vbBorder, ref VertexBufferRD vbTextLine);
        public abstract int CreateSolidTexture(object index, ColorRD color);
        public abstract int DrawVertexBufferFrom(VertexBufferRD buffer, int drawOffset);
        public abstract void CreateSaveSurface(int surfaceWidth, int surfaceHeight);
        public abstract void CopyToSaveSurface(int surfaceWidth, int surfaceHeight);
        public abstract bool RestoreSaveSurface();
        public abstract void BeginLayer(ref object screenShotLayer);
        public abstract void EndLayer(ref object layer);
        public abstract void DrawLayer(object screenShotLayer);
        public abstract PointInt GetLayerOffset(object screenShotLayer);
        /// <summary>
        /// Both sample arrays are ref, so the override may allocate or replace them and the caller
        /// sees the new arrays.
        /// </summary>
        public abstract void ReadLayerDepth(object layer, int layerWidth, int layerHeight, bool use, ref double[][] texture3DSamples, ref float[,] the3DDepthBufferColumn);
        public abstract void SetScenePointSize(SceneBufferRD sid, float x3DPointSize);
        public abstract void UploadSceneData(SceneBufferRD sid, byte[] buffer, int x, int y, int width);
        public abstract void SetSceneMode(SceneBufferRD sid, int mode);
        public abstract void SetSceneVectorA(SceneBufferRD sid, float x, float y, float z);
        public abstract void SetSceneVectorB(SceneBufferRD sid, float x, float y, float z);
        public abstract void SetSceneBounds(SceneBufferRD sid, float minX, float maxX, float minY, float maxY, float minZ, float maxZ);
        public abstract void SetSceneClipBounds(SceneBufferRD sid, float minX, float maxX, float minY, float maxY, float minZ, float maxZ);
        public abstract void SetSceneLighting(SceneBufferRD sid, float ambient, float diffuse, float specular, float shininess, float lightX, float lightY, bool enabled);
        public abstract void SetSceneColors(SceneBufferRD sid, bool adorn, int color1, int color2, int color3, int color4, int color5);
        public abstract void SetSceneRayFunction(SceneBufferRD sid, RayFunction rayFunction);
        public abstract void SetSceneOpacity(SceneBufferRD sid, float opacity);
        public abstract void CreateVolumeRenderBuffers(ref VertexBufferRD vb, ref VertexBufferRD vb2, ref VertexBufferRD vb3, ref object volumeData, ref object sliceData, ref float[] levels, ref SurfaceDescriptor surfaceInfo, ref float[,] values, int sizeX, int sizeY, int sizeZ, bool showSlices, bool showBorder, bool interpolate, bool dynamicUpdate);
        /// <summary>
        /// Both arrays are passed by ref, so the override can replace or null the caller's array
        /// references, not only the elements inside them.
        /// </summary>
        public abstract void ReleaseVertexBuffers(ref VertexBufferRD[] vb, ref VertexBufferRD[] vb2);
        public abstract void ClearLayer(ColorRD backgroundLayer, int layer = 0);
        public abstract void SetFrameWidth(int surfaceWidth);
        public abstract void SuspendRendering();
        public abstract void ResumeRendering();
        /// <summary>
        /// distance is out, so the override must assign it even on paths that return false.
        /// </summary>
        public abstract bool RayIntersectsScene(SceneBufferRD sid, float x, float y, SharpDX.Ray ray, SharpDX.Vector3[] vertices, SharpDX.Vector3[] normals, out float distance, bool includeLineWidth);
        public abstract bool RayIntersectsMesh(MeshBufferRD mesh, float x, float y, SharpDX.Ray ray, out float position, out MeshBufferRD closestToRay);
        /// <summary>
        /// All three results are out parameters and must be assigned on every path that returns
        /// normally.
        /// </summary>
        public abstract void FindClosestVertex(VertexBufferRD vb, int width, int height, SharpDX.Ray ray, int pickingRadiusByAxis, out float distance, out int closestToRay, out int position);
        public abstract void SetBackShadowFactor(VertexBufferRD vb, float backShadowFactor);
        public abstract void SetShadowSize(VertexBufferRD vb, float sceneSizeShadowedByOther);
        public abstract bool IsBufferDynamic(VertexBufferRD vb);
        public abstract bool IsBufferIndexed(VertexBufferRD vb);
        /// <summary>
        /// Lazy&lt;uint&gt; computes its value the first time Value is read and caches it. With the
        /// default constructor that first computation is thread-safe, so later reads return the
        /// cached number.
        /// </summary>
        public abstract Lazy<uint> GetVideoMemory();
        public abstract SurfaceDescriptor GetSurfaceDescription(object surface);
        public abstract bool IsWithinStackingLimits(VertexBufferRD vb, float stackingLimitX, float stackingLimitZ);
        public abstract bool RayIntersectsBuffer(VertexBufferRD vb, float x, float y, SharpDX.Ray ray, SharpDX.Vector3[] vertices, SharpDX.Vector3[] normals, out float distance, out SharpDX.Vector3 hitPosition, bool includeLineWidth);
        /// <summary>
        /// The bool result reports success, and zDepth must be assigned by the override even when
        /// it returns false.
        /// </summary>
        public abstract bool GetBufferDepth(VertexBufferRD vb, out float zDepth);
        public abstract void SetBufferDepthRange(VertexBufferRD vb, float minDepth, float zDepth);

        /// <summary>
        /// This property has a getter only, so callers can read whether an image was rendered but
        /// cannot set it through this type.
        /// </summary>
        public abstract bool HasRenderedImage { get; }
        /// <summary>
        /// Protected, so only this class hierarchy can call it. Each concrete engine must supply
        /// its own reset handling.
        /// </summary>
        protected abstract void OnDeviceReset();
        /// <summary>
        /// Returns a new RectangleRD. The caller's rect1 is passed by value and is not changed
        /// through this parameter.
        /// </summary>
        public abstract RectangleRD ToDeviceRectangle(RectangleRD rect1);

    }
}// namespace
