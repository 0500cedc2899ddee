/*
 * Serves as an abstract base class for rendering engines. It holds engine state that can be
 * serialized: back-buffer size, anti-aliasing factor, margins, frame and failure counters, device
 * and vendor identifiers, and several headless and mode flags. It also declares Win32 imports for
 * device contexts, window DPI, monitors and dynamic library loading. Every drawing, buffer,
 * texture, text, hit-test, palette and device-lifecycle operation in the IRenderingEngine region
 * is abstract, so this base holds no rendering logic and a derived engine supplies it all. Fields
 * marked NonSerialized are left out of binary serialization and hold their type's default value
 * after deserialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using SharpDX.Mathematics.Interop;
using SharpDX;

namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// Rendering engine for LightningChart.
    /// </summary>
    [Serializable]
    [Description("Rendering engine for LightningChart.")]
    internal abstract partial class RenderingEngineBase : IRenderingEngine, IDisposable
    {
        #region Constants

        /// <summary>
        /// Single-precision π/2 for float math. The cast rounds the double quotient to 1.5707964f,
        /// so this constant is not bit-for-bit equal to PI_Per2Double.
        /// </summary>
        internal const float cfPI_Per2 = (float)(Math.PI / 2);
        /// <summary>
        /// Double-precision counterpart of cfPI_Per2. It keeps the full Math.PI / 2 value, about
        /// 1.5707963267948966, for double arithmetic.
        /// </summary>
        internal const double PI_Per2Double = Math.PI / 2;

        #endregion

        #region Fields

        /// <summary>
        /// Protected so derived engines can read and fill it. It has no initializer, so it is null
        /// until some code assigns a list, and code that enumerates it must allow for that.
        /// </summary>
        protected List<AdapterEntry> m_listBlacklistedAdapters;
        /// <summary>
        /// Serialized with the engine because it carries no NonSerialized attribute. Like every
        /// bool field here without an initializer, it starts false.
        /// </summary>
        protected bool m_bInServiceMode;
        /// <summary>
        /// m_bInHeadlessMode and m_bHeadless are independent fields, and no code here links them.
        /// Changing one leaves the other as it was.
        /// </summary>
        protected bool m_bInHeadlessMode;
        protected bool m_bHeadless;

        #endregion
        /// <summary>
        /// Marked NonSerialized, so after binary deserialization it reads false, whatever value it
        /// held when the engine was serialized.
        /// </summary>
        [NonSerialized]
        internal bool m_bFromHeadlessEngine;

        #region Events

        /// <summary>
        /// Event is invoked by the engine at every frame.
        /// </summary>
        private EventHandler MainLoop;
        /// <summary>
        /// Event is invoked after a new DirectX device has been created.
        /// </summary>
        private EventHandler DeviceCreated;
        /// <summary>
        /// Event is invoked after a DirectX device has been destroyed.
        /// </summary>
        private EventHandler DeviceDestroyed;
        /// <summary>
        /// Event is invoked if DirectX device lost has occurred.
        /// </summary>
        private EventHandler DeviceLost;
        /// <summary>
        /// Event is invoked if DirectX device reset has occurred.
        /// </summary>
        private EventHandler DeviceReset;

        #endregion

        #region Engine state

        /// <summary>
        /// Excluded from serialization and given no initializer, so it is null on a new or
        /// deserialized instance until code assigns a handler. Being private, derived engines
        /// cannot reach it directly.
        /// </summary>
        [NonSerialized]
        private EngineMessageHandler m_messageHandler;
        /// <summary>
        /// Excluded from serialization, so after deserialization it holds its type's default value
        /// rather than the value that was stored.
        /// </summary>
        [NonSerialized]
        [Description("EngineMessageInfo struct to pass arguments to EmitRenderDeviceError().")]
        internal EngineMessageInfo m_engineMessageInfo;
        /// <summary>
        /// Protected and serialized. It starts false, so any behaviour a derived engine ties to it
        /// is off until that engine sets it.
        /// </summary>
        protected bool m_IsPrimitiveVerticesPalettedByValue;
        /// <summary>
        /// Width and height are signed ints that start at 0. A ratio such as m_iBackBufferW /
        /// m_iBackBufferH is therefore undefined until both have been set to non-zero values; for
        /// example, 800 and 600 give 1.333.
        /// </summary>
        protected int m_iBackBufferW;
        protected int m_iBackBufferH;
        /// <summary>
        /// Unsigned, so no negative factor can be stored. It starts at 0 until a derived engine
        /// assigns a factor.
        /// </summary>
        protected uint m_uiAntiAliasFactor;
        /// <summary>
        /// The four margins are separate signed ints with no range check in this class, so negative
        /// values can be stored.
        /// </summary>
        protected int m_iMarginLeft;
        protected int m_iMarginTop;
        protected int m_iMarginRight;
        protected int m_iMarginBottom;
        /// <summary>
        /// Serialized flag, false by default. The save-surface flag below is protected internal, so
        /// other code in the same assembly can also read and write it.
        /// </summary>
        protected bool m_bUseAuxSurface;
        protected internal bool m_bUseSaveSurface;
        [NonSerialized]
        private volatile bool m_bBusy;
        [NonSerialized]
        protected Vector3 m_vLightDirection;
        /// <summary>
        /// protected internal, so derived engines and any code in the same assembly can read and
        /// set it.
        /// </summary>
        protected internal bool m_bFrontBufferAvailable;
        [NonSerialized]
        protected D3DImageCopy m_d3dImageCopy;
        protected internal bool m_bReusingAATextureAsRenderTargetSupported;
        /// <summary>
        /// Unsigned 32-bit counter. In an unchecked context it wraps to 0 after 4,294,967,295.
        /// GetFrameCount returns int, so an implementation that returns this value must convert it;
        /// an unchecked cast turns 2,147,483,648 into -2,147,483,648.
        /// </summary>
        protected uint m_uiFrameCount;
        /// <summary>
        /// 64-bit unsigned counters. At one increment per frame and 60 frames per second, reaching
        /// ulong.MaxValue (about 1.8e19) takes roughly 9.7 billion years, so wrap-around is not a
        /// practical concern.
        /// </summary>
        protected ulong m_lFrameCountForTextCleanup;
        protected ulong m_lFrameCountFailed;
        /// <summary>
        /// Serialized together with the device-type fields below, so a deserialized engine keeps
        /// the anti-alias state and device kinds it had when it was stored.
        /// </summary>
        protected AntiAliasState m_AntiAliasState;
        /// <summary>
        /// Two separate device-type fields of different enum types. Each is assigned independently,
        /// and this class does not keep them in step.
        /// </summary>
        protected EngineDeviceType m_deviceTypeRE;
        protected RendererDeviceType m_rendererDeviceType;
        /// <summary>
        /// Serialized mode flags, each false until set.
        /// </summary>
        protected bool m_bDesignMode;
        protected bool m_bIsWPFControl;
        protected bool m_bDpiAware;
        /// <summary>
        /// Vendor identifiers are plain ints that start at 0, and this class does no validation on
        /// them.
        /// </summary>
        protected int m_iVendorId;
        protected int m_iRemoteDeskTopVendorId;
        /// <summary>
        /// Equals Math.PI / 4 written out as a literal. It is private, so only code in this class
        /// can use it.
        /// </summary>
        private const double M_PI_4 = 0.7853981633974483;
        private const double A = 0.0776509570923569;
        private const double B = -0.287434475393028;
        private const double C = 0.9951816816981194;
        /// <summary>
        /// Private, so derived engines cannot read or set it directly.
        /// </summary>
        private bool m_bUSetHeadlessness;

        #endregion

        #region DLL imports

        /// <summary>
        /// Under Win32, a device context obtained from GetDC must be handed back to ReleaseDC with
        /// the same window handle, or it stays held. Passing IntPtr.Zero returns the device context
        /// for the whole screen.
        /// </summary>
        [DllImport("user32.dll")]
        static extern IntPtr GetDC(IntPtr hwnd);
        /// <summary>
        /// Pairs with GetDC. The hwnd must be the same handle used to obtain the dc, and the dc
        /// must not be used after this call.
        /// </summary>
        [DllImport("user32.dll")]
        static extern IntPtr ReleaseDC(IntPtr hwnd, IntPtr dc);
        /// <summary>
        /// Queries the capability selected by nIndex on the given device context. The hdc must
        /// still be valid, so the call belongs between GetDC and the matching ReleaseDC.
        /// </summary>
        [DllImport("Gdi32.dll")]
        static extern IntPtr GetDeviceCaps(IntPtr hdc, int nIndex);

        // Import Win32 methods for loading DLLs.
        [DllImport("kernel32.dll")]
        internal static extern System.IntPtr LoadLibrary(string dllToLoad);
        /// <summary>
        /// Looks up an exported function by name in a module returned by LoadLibrary. It returns
        /// IntPtr.Zero when the name is not exported, so the result has to be checked before it is
        /// turned into a delegate.
        /// </summary>
        [DllImport("kernel32.dll")]
        internal static extern System.IntPtr GetProcAddress(System.IntPtr hModule, string procedureName);
        /// <summary>
        /// Decrements the module's load count. Once the count reaches zero the module is unloaded,
        /// and any pointer obtained from GetProcAddress for it must no longer be called.
        /// </summary>
        [DllImport("kernel32.dll")]
        internal static extern bool FreeLibrary(System.IntPtr hModule);

        // Definitions from winuser.h
        [DllImport("User32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern uint GetDpiForWindow(IntPtr hwnd);

        /// <summary>
        /// dwFlags selects what is returned when the window does not intersect any monitor. Handles
        /// use nint, which has the same size as IntPtr.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern nint MonitorFromWindow(nint hwnd, uint dwFlags);
        #endregion

        #region IRenderingEngine members

        /// <summary>
        /// Every member in this region is abstract, so a call through IRenderingEngine or this base
        /// always dispatches to a derived engine's override.
        /// </summary>
        public abstract bool IsEngineReady();
        public abstract bool IsDeviceLost();
        /// <summary>
        /// These three overloads differ only in the type of the third argument. An ImageAddressMode
        /// or TextureFilter value binds to its enum overload, and an int binds to the int overload.
        /// </summary>
        public abstract void SetSamplerState(int textureRegister, SamplerState state, ImageAddressMode value);
        public abstract void SetSamplerState(int textureRegister, SamplerState state, TextureFilter value);
        public abstract void SetSamplerState(int textureRegister, SamplerState state, int value);
        /// <summary>
        /// For float, bool and int arguments, C# picks the non-generic overloads over the generic
        /// one because they are exact non-generic matches. The generic overload accepts any other
        /// value type that implements IConvertible.
        /// </summary>
        public abstract void SetShaderConstant(ShaderConstantBuffer constantBuffer, float value);
        public abstract void SetShaderConstant(ShaderConstantBuffer constantBuffer, bool value);
        public abstract void SetShaderConstant(ShaderConstantBuffer constantBuffer, int value);
        public abstract void SetShaderConstant<T>(ShaderConstantBuffer constantBuffer, T value) where T : struct, IConvertible;
        public abstract int GetVSync();
        public abstract bool IsDeviceOk();
        public abstract bool IsDeviceLostPermanently();
        public abstract bool CanDeviceBeLost();
        public abstract int GetFrameCount();
        /// <summary>
        /// Passed by ref, so an override can replace the caller's object as well as read it.
        /// </summary>
        public abstract void SaveBackBuffer(ref object filenameObject);
        /// <summary>
        /// BeginFrame and EndFrame are declared as a pair. Nothing in this base checks their order
        /// or nesting; that is left to derived engines and their callers.
        /// </summary>
        public abstract void BeginFrame();
        public abstract void EndFrame();
        /// <summary>
        /// Attaching takes an untyped object, and detaching takes no argument. An override
        /// therefore has to keep whatever it attached itself if it later needs to detach it.
        /// </summary>
        public abstract void AttachMainLoop(object eventObject);
        public abstract void DetachMainLoop();
        public abstract void DetachDeviceCreated();
        public abstract void ResetDevice(int value);
        public abstract void DetachDeviceLost();
        public abstract void EnterWindow(string windowName);
        /// <summary>
        /// For a Matrix, Vector3, float, bool, int or Color4 value, the matching non-generic
        /// overload wins. The generic overload with the struct constraint receives every other
        /// value type.
        /// </summary>
        public abstract void SetConstant(string name, Matrix value);
        public abstract void SetConstant(string name, Vector3 value);
        public abstract void SetConstant(string name, float value);
        public abstract void SetConstant(string name, bool value);
        public abstract void SetConstant(string name, int value);
        public abstract void SetConstant(string name, Color4 value);
        public abstract void SetConstant<T>(string name, T value) where T : struct;
        public abstract void SetConstantIndex(string name, int index);
        public abstract void BindConstantBuffer();
        public abstract void SetStencilInverse(bool enabled);
        public abstract void SetTransform(TransformState state, Matrix matrix);
        public abstract void SetAlphaBlending(bool enabled);
        public abstract void SetMousePosition(int x, int y);
        /// <summary>
        /// All three out parameters must be assigned by an override before it returns, in addition
        /// to the double it returns.
        /// </summary>
        public abstract double ProjectToScreen(out double x, out double y, out double z);
        public abstract bool IsInsideView(int x, int y, bool checkDepth);
        /// <summary>
        /// Passed by ref, so an override reads the caller's current base depth and may write back
        /// an updated value.
        /// </summary>
        public abstract void AllocateDepth(ref uint baseDepth);
        public abstract void AllowDrawing(bool allow);
        public abstract void EnableDepthTest(bool enabled);
        public abstract void SetRenderTarget(TransformationBufferType bufferType);
        public abstract void SetResolution(int width, int height);
        public abstract void SetRenderLayer(RenderLayer layer);
        public abstract void SetClipRectangle(RectangleRD rectangle);
        public abstract void RenderLine(ConstantBuffer constantBuffer);
        public abstract void RenderLine2D(ConstantBuffer constantBuffer);
        public abstract void Flush();
        public abstract ConstantBuffer CreateColoredPoints(PointFloat[] points, ColorRD[] color);
        /// <summary>
        /// The buffer is passed by ref and a ConstantBuffer is also returned, so an override may
        /// both change the caller's variable and return a buffer. keepBuffers is false when the
        /// caller omits it.
        /// </summary>
        public abstract ConstantBuffer UpdateLineParameters(ref ConstantBuffer constantBuffer, int pointCount, float offsetX, float offsetY, float scaleX, float scaleY, bool joined, bool visible, bool keepBuffers = false);
        /// <summary>
        /// CreateLines has five overloads in this class. Two of them take and return a
        /// PolylineCache, and those two differ only in the int[] colors parameter.
        /// </summary>
        public abstract ConstantBuffer CreateLines(PointFloat[] points, bool joined, float thickness, LinePattern pattern, int patternScale, HatchStyle hatchStyle, int color, LineRenderMode renderMode, bool smooth, bool alphaTest, bool maxWide);
        public abstract ConstantBuffer CreateIndexedLines(int count, PointFloat[] points, bool joined, float thickness, LinePattern pattern, HatchStyle hatchStyle, int color, LineRenderMode renderMode, bool smooth, bool alphaTest);
        public abstract void CreateLines(ref ConstantBuffer constantBuffer, PointFloat[] points, bool joined, float thickness, LinePattern pattern, int patternScale, HatchStyle hatchStyle, int color, LineRenderMode renderMode, bool smooth, bool alphaTest, float[] widths);
        public abstract PolylineCache CreateLines(PolylineCache cache, ref ConstantBuffer constantBuffer, PointFloat[] points, bool joined, float thickness, LinePattern pattern, int patternScale, HatchStyle hatchStyle, int color, LineRenderMode renderMode, bool smooth, bool alphaTest, bool maxWide);
        public abstract PolylineCache CreateLines(PolylineCache cache, ref ConstantBuffer constantBuffer, PointFloat[] points, bool joined, float thickness, LinePattern pattern, int patternScale, HatchStyle hatchStyle, int color, LineRenderMode renderMode, bool smooth, bool alphaTest, int[] colors, bool maxWide);
        public abstract void UpdateVariableWidthLines(ref ConstantBuffer constantBuffer, PointFloat[] points, float[] widths, float thickness, LinePattern pattern, int patternScale, HatchStyle hatchStyle, int color);
        public abstract ConstantBuffer CreateStockItems(StockSeriesPointCoordinates[] coordinates, ColorRD bodyColor, ColorRD borderColor, ColorRD wickColor, ColorRD fillColor, StockRenderStyle risingStyle, StockRenderStyle fallingStyle);
        /// <summary>
        /// The buffer is passed by ref, so an override can replace the caller's buffer rather than
        /// only change its contents.
        /// </summary>
        public abstract void UpdateCoordinates(int index, CoordinateSet coordinates, ref ConstantBuffer constantBuffer);
        /// <summary>
        /// vertexIndex is passed by ref in AddBox, AddPyramid and AddVertex. An override can
        /// therefore advance the caller's running index, letting successive calls append after each
        /// other in the same buffer.
        /// </summary>
        public abstract void AddBox(ref ConstantBuffer constantBuffer, ref int vertexIndex, ref Vector3 center, ref Vector3 size, ref Vector3 axisX, ref Vector3 axisY, ref Vector3 axisZ, bool flip);
        public abstract void AddPyramid(ref ConstantBuffer constantBuffer, ref int vertexIndex, ref Vector3 center, ref Vector3 size, ref Vector3 axisX, ref Vector3 axisY, ref Vector3 axisZ, bool flip);
        public abstract void AddVertex(ref ConstantBuffer constantBuffer, ref int vertexIndex, ref Vector3 position, int color);
        public abstract void ResetPrimitives();
        public abstract void UpdateLine3D(ref ConstantBuffer constantBuffer, Vector3[] points, bool joined, float thickness, Renderer3DPrimitive primitive, LinePattern pattern, int patternScale, HatchStyle hatchStyle, ColorRD color, LineRenderMode renderMode);
        public abstract ConstantBuffer CreateLine3D(Vector3[] points, bool joined, float thickness, Renderer3DPrimitive primitive, LinePattern pattern, int patternScale, HatchStyle hatchStyle, ColorRD color, LineRenderMode renderMode);
        public abstract ConstantBuffer CreateLine3D(Vector3[] points, bool joined, float thickness, Renderer3DPrimitive primitive, LinePattern pattern, int patternScale, HatchStyle hatchStyle, ColorRD[] colors, LineRenderMode renderMode);
        /// <summary>
        /// vertexCount and constantBuffer are both ref, so the caller sees any count and buffer the
        /// override writes back.
        /// </summary>
        public abstract void CreatePathedBeam(double start, double end, int count, bool closed, MappingOptions mapping, int width, int height, RenderBitmap bitmap, int segments, int sides, RenderLayer layer, Vector3 offset, ref int vertexCount, ref ConstantBuffer constantBuffer);
        public abstract ConstantBuffer CreatePointMesh(PointFloat3DWithIndex[] points, ColorRD color, int pointSize);
        public abstract ConstantBuffer CreatePointMesh(PointFloat3DWithIndex[] points, ColorRD[] colors, int pointSize);
        public abstract void CreatePointMesh(ref ConstantBuffer constantBuffer, Vector3[] vertices, int[] indices, Vector2[] textureCoordinates, Vector3[] normals, VertexColorMode colorMode, bool doubleSided);
        public abstract ConstantBuffer CreateBox(float width, float height, float depth, Vector3 center, ColorRD color);
        public abstract ConstantBuffer CreateSphere(float radiusX, float radiusY, float radiusZ, int slices, int stacks, Vector3 center, ColorRD color);
        public abstract ConstantBuffer CreateCone(float radius, float height, int slices, Vector3 center, ColorRD color);
        public abstract ConstantBuffer CreateCylinder(float radius, float height, int slices, Vector3 center, ColorRD color, bool capped);
        public abstract ConstantBuffer CreateCylinder(float radius, float height, int slices, Matrix transform, ColorRD color);
        public abstract ConstantBuffer CreateTruncatedCone(float bottomRadius, float topRadius, float height, float offset, Vector3 center, ColorRD color);
        public abstract ConstantBuffer CreateEllipsoid(float radiusX, float radiusY, float radiusZ, Vector3 center, ColorRD color, bool smooth);
        /// <summary>
        /// Returns the main buffer and must assign capBuffer through the out parameter before
        /// returning, so callers receive two buffers from one call.
        /// </summary>
        public abstract ConstantBuffer CreateMultiCylinder(PointDouble3D[] points, int slices, RenderLayer layer, out ConstantBuffer capBuffer);
        public abstract void GetTransformedVertices(ConstantBuffer constantBuffer, ref Matrix transform, ref Vector3[] vertices, ref Vector3[] normals);
        public abstract ConstantBuffer CreateTriangleMesh(PointFloat3DNormal[] top, PointFloat3DNormal[] bottom);
        /// <summary>
        /// origin and distance are passed by ref, so an override may read them and write updated
        /// values back, as well as returning a float.
        /// </summary>
        public abstract float IntersectRay(ConstantBuffer constantBuffer, ref Vector3 origin, ref float distance);
        public abstract void ApplyImageEffect(ref ConstantBuffer constantBuffer, int width, int height, VertexColorMode colorMode);
        public abstract void UpdateTexture(int textureIndex, byte[] pixels, int width, int height);
        public abstract void BuildTextTexture(ref TextBundle textBundle);
        public abstract bool IsTextBundleValid(int index);
        /// <summary>
        /// The separateBuffers flag is handed to the override unchanged, and this base places no
        /// rule on what it means.
        /// </summary>
        public abstract ConstantBuffer CloneConstantBuffer(ConstantBuffer constantBuffer, bool separateBuffers);
        public abstract void StoreAssetData(object asset, Matrix transform, out float[] positions, out float[] normals, out float[] textureCoordinates);
        public abstract void ConvertFontAtlas(FontResourceAssetTB asset, int[] characters);
        public abstract void SetAssetBitmap(FontResourceAssetTB asset, RenderBitmap bitmap);
        public abstract ConstantBuffer CreateText3D(float x, float y, float z);
        public abstract void RenderConnector(ref ConstantBuffer lineBuffer, ref ConstantBuffer headBuffer, ConnectorType connectorType, bool showHead, Vector3 start, Vector3 end, int color, LinePattern pattern, int patternScale, HatchStyle hatchStyle, int width, ConnectorEndStyle endStyle);
        public abstract ConstantBuffer CreatePlane(float size, int columns, int rows);
        public abstract ConstantBuffer CreateGrid(float width, float height, float depth, int columns, int rows);
        public abstract ConstantBuffer CreateDisc(float innerRadius, float outerRadius, int slices, int rings);
        public abstract CustomShaderBuffer CreateCustomBuffer(byte[] data, int width, int height, int stride);
        public abstract void SetWorldMatrix(ConstantBuffer constantBuffer, ref Matrix world);
        public abstract void FreeResource(object resource);
        public abstract object ConvertResource(object resource);
        public abstract void ReleaseResource(object resource);
        public abstract void ComposeAssets(FontResourceAssetTB sourceAsset, FontResourceAssetTB targetAsset, bool flipX, bool flipY, CompositeMode mode, CompositeSource compositeSource, ColorRD color);
        public abstract void SetMarkers(int x, int y, int width, int height, int value);
        public abstract void SetMarkers(int x, int y, int width, int height, int value, bool enabled, bool clear);
        public abstract bool ProjectRectangle(int x, int y, int width, int height, int depth, ref RenderingDefinitions.RectangleRD rectangle);
        public abstract bool RenderImage(PointFloat positionStart, PointFloat positionEnd, SizeFloat size, int textureIndex, MappingOptions mapping, int xOffset, int yOffset, ColorRD color, double angle, float opacity);
        public abstract bool RenderImage(RectangleRD source, RectangleRD target, int textureIndex, MappingOptions mapping, int xOffset, int yOffset, ColorRD color, double angle, float opacity);
        public abstract ConstantBuffer OffsetConstantBuffer(ConstantBuffer constantBuffer, float offsetX, float offsetY);
        public abstract ConstantBuffer CreateRectangles(RectangleRD[] rectangles, ColorRD color, ColorRD gradientColor, FillStyle fillStyle, float gradientAngle, ColorRD borderColor);
        /// <summary>
        /// colors defaults to null and coloringTarget to PointColoringTarget.Off. A call that
        /// passes only the first five arguments therefore sends exactly those two values.
        /// </summary>
        public abstract void UpdatePoints(ref ConstantBuffer constantBuffer, PointFloat[] points, VertexColorMode colorMode, bool joined, bool smooth, int[] colors = null, ElvaRo.WPF.Charting.PointColoringTarget coloringTarget = ElvaRo.WPF.Charting.PointColoringTarget.Off);
        public abstract ConstantBuffer CreateSymbol(PointFloat center, SizeFloat size, SymbolShape shape, ColorRD color);
        public abstract void RenderArc(PointFloat center, double radiusX, double radiusY, double startAngle, double sweepAngle, double innerRatio, ColorRD fillColor, ColorRD borderColor, double borderWidth, bool closed, LinePattern pattern, int patternScale, ref PointFloat[] points, ref RectangleRD bounds, ref ConstantBuffer constantBuffer);
        public abstract ConstantBuffer CreateFan(PointFloat center, PointFloat[] points, ColorRD color, bool closed);
        /// <summary>
        /// Most outputs travel through ref parameters: the fill and wireframe buffers, the vertex
        /// and index arrays, four counters, the untyped vertex and index data, and the coordinate
        /// set. values is an array reference, so an override can change its elements, but not the
        /// caller's variable.
        /// </summary>
        public abstract void CreateSurfaceMesh(ref ConstantBuffer fillBuffer, ref ConstantBuffer wireframeBuffer, MeshRenderMode renderMode, int paletteIndex, ColorRD color, RenderBitmap bitmap, int textureIndex, bool fill, bool wireframe, int columns, int rows, ref Vector3[][] vertices, ref int[] indices, Vector2[][] textureCoordinates, int stride, bool smooth, ref int vertexCount, ref int indexCount, ref int wireVertexCount, ref int wireIndexCount, bool lighting, bool contours, bool contourLabels, bool clip, bool flipX, bool flipY, ref object vertexData, ref object indexData, ref CoordinateSet coordinates, float[,] values);
        public abstract void CreateSurfaceWireframe(int columns, int rows, ref ConstantBuffer constantBuffer, ref Vector3[][] vertices, ref int[] indices, Renderer3DPrimitive primitive, int color, float thickness, LinePattern pattern, int patternScale, Vector3 offset, bool flipX, bool flipY, float[,] values);
        /// <summary>
        /// level defaults to 0d when omitted. The lines list is a reference, so an override sees
        /// the caller's list itself.
        /// </summary>
        public abstract void CreateContourLines(ref ConstantBuffer constantBuffer, int color, List<Vector3[]> lines, int count, double thickness, Vector3 offset, double level = 0d);
        public abstract void CreateSurfaceGrid(ref ConstantBuffer fillBuffer, ref ConstantBuffer wireframeBuffer, ref ConstantBuffer contourBuffer, MeshRenderMode renderMode, SurfaceFillStyle fillStyle, bool fill, bool wireframe, int color, float thickness, LinePattern pattern, int patternScale, Vector3 offset, Renderer3DPrimitive primitive, int columns, int rows, ref Vector3[][] vertices, ref Vector3[][] normals, ref PointDouble3DColored[,] data, double minValue, ColorRD wireframeColor, bool flipX, bool flipY, ref object vertexData, ref object indexData, ref CoordinateSet coordinates);
        public abstract void CreateTriangles(ref ConstantBuffer constantBuffer, PointFloat[] points, ColorRD[] color, bool strip);
        public abstract void CreateTriangles(ref ConstantBuffer constantBuffer, PointFloat[] points, ColorRD color, bool strip);
        public abstract ConstantBuffer CreateEllipse(RectangleRD bounds, double borderWidth, ColorRD color);
        public abstract void UpdatePolygon(ref ConstantBuffer constantBuffer, PointFloat[] points, int color);
        public abstract void UpdatePointList(ref ConstantBuffer constantBuffer, PointFloat[] points, int color);
        public abstract void UpdatePointList(ref ConstantBuffer constantBuffer, PointFloat3D[] points, int color);
        public abstract void RenderFilledEllipse(PointFloat center, PointFloat radius, float startAngle, float sweepAngle, float borderWidth, ColorRD fillColor, ColorRD borderColor, ref ConstantBuffer constantBuffer);
        public abstract void RenderFilledEllipse(RectangleRD bounds, double borderWidth, ColorRD fillColor, ColorRD borderColor, ref ConstantBuffer constantBuffer);
        public abstract void RenderGradientEllipse(PointFloat center, PointFloat radius, float startAngle, float sweepAngle, float borderWidth, ColorRD fillColor, ColorRD gradientColor, ColorRD borderColor, ref ConstantBuffer constantBuffer);
        public abstract void RenderPie(PointFloat center, double radiusX, double radiusY, double startAngle, double sweepAngle, double innerRatio, ColorRD fillColor, ColorRD borderColor, double borderWidth, ref PointFloat[] points, ref RectangleRD bounds, ref ConstantBuffer constantBuffer);
        public abstract void RenderDonut(PointFloat center, double radius, double startAngle, double sweepAngle, float innerRadius, float depth, ColorRD fillColor, ColorRD borderColor, float borderWidth, ref ConstantBuffer constantBuffer);
        /// <summary>
        /// A plain int result with no parameters, so an override reports a count from its own
        /// state.
        /// </summary>
        public abstract int GetPrimitiveCount();
        public abstract ConstantBuffer CreateBars(PointFloat[] points, float width, float height, float depth, float spacing, BarShape shape, BarStyle style, FillStyle fillStyle, ColorRD fillColor, ColorRD gradientColor, ColorRD borderColor, ColorRD shadowColor, int[] colors);
        /// <summary>
        /// A call with only a list binds to this overload with keepSources false and freeSources
        /// true. A call such as (list, 1.5f) binds to the next overload, because a float does not
        /// convert to bool.
        /// </summary>
        public abstract ConstantBuffer MergeConstantBuffers(List<ConstantBuffer> constantBuffers, bool keepSources = false, bool freeSources = true);
        public abstract ConstantBuffer MergeConstantBuffers(List<ConstantBuffer> constantBuffers, float offset, bool freeSources = true);
        /// <summary>
        /// Unlike the two MergeConstantBuffers overloads, this method has no freeSources parameter.
        /// </summary>
        public abstract ConstantBuffer CombineConstantBuffers(List<ConstantBuffer> constantBuffers, float offset);
        public abstract void Render(ConstantBuffer constantBuffer);
        public abstract void SetPalette(float[] values, int[] color);
        public abstract void RenderStencil(ConstantBuffer constantBuffer);
        public abstract void SetViewport(int width, int height, bool update);
        /// <summary>
        /// When the caller omits them, depth is 1f and stencil is 0.
        /// </summary>
        public abstract void Clear(ColorRD color, float depth = 1f, int stencil = 0);
        public abstract void SetWireframe(bool enabled);
        public abstract void ResetStates();
        /// <summary>
        /// force defaults to false. The result is a DeviceStatus value rather than a bool.
        /// </summary>
        public abstract DeviceStatus Present(bool waitForVSync, bool force = false);
        public abstract Result TestCooperativeLevel();
        /// <summary>
        /// Both measuring methods take the same inputs and return a RectangleRD. They are separate
        /// abstract members, so an override may compute each one differently.
        /// </summary>
        public abstract RectangleRD MeasureText(string text, FontDefinition font);
        public abstract RectangleRD MeasureTextExact(string text, FontDefinition font);
        public abstract void RenderText(string text, PointFloat position, FontDefinition font, ColorRD color, TextAlign horizontalAlignment, TextAlign verticalAlignment);
        public abstract void DrawText(TextItem textItem);
        public abstract void DrawText(string text, PointFloat position, PointFloat origin, FontDefinition font, ColorRD color, double angle, ref RectangleRD bounds);
        /// <summary>
        /// The CreateTexture overloads and CloneTexture all return an int. The override decides
        /// what that int identifies.
        /// </summary>
        public abstract int CreateTexture(RenderBitmap bitmap, int index);
        public abstract int CreateTexture(bool[] mask, ColorRD color, RectangleRD bounds);
        public abstract int CreateTexture(byte[] pixels, int width, int height);
        public abstract int CloneTexture(int sourceIndex, int targetIndex);
        public abstract int ResizeTexture(int width, int height);
        public abstract int GetTextureCount();
        /// <summary>
        /// textureIndex is passed by ref, so an override may write a new value into the caller's
        /// variable. keepIndex is false when omitted.
        /// </summary>
        public abstract void ReleaseTexture(int index, ref int textureIndex, bool keepIndex = false);
        public abstract object GetRenderTargetState();
        public abstract void SetRenderTargetState(object state);
        /// <summary>
        /// immediate defaults to false for both DrawTexts and PrepareTexts.
        /// </summary>
        public abstract void DrawTexts(List<TextItem> textItems, bool immediate = false);
        public abstract void PrepareTexts(List<TextItem> textItems, bool immediate = false);
        public abstract void RenderCheckBox(int x, int y, int width, int height, bool isChecked, ColorRD backgroundColor, ColorRD checkColor, CheckmarkStyle style);
        public abstract void FillRectangle(RectangleRD rectangle, ColorRD color);
        public abstract RectangleRD RenderFrame(RectangleRD rectangle, PointFloat offset, double angle, FrameStyle frameStyle, float borderWidth, ColorRD borderColor, ColorRD shadowColor);
        public abstract RectangleRD RenderLabel(PointFloat position, PointFloat origin, SizeFloat size, ColorRD fillColor, ColorRD gradientColor, FillStyle fillStyle, double angle, FrameStyle frameStyle, float borderWidth, ColorRD borderColor, ColorRD shadowColor);
        public abstract void RenderPolyline(PointFloat[] points, float thickness, LinePattern pattern, int patternScale, HatchStyle hatchStyle, int color, LineRenderMode renderMode);
        public abstract void FreeCustomBuffer(CustomShaderBuffer buffer, bool disposing);
        public abstract bool HitTest(ConstantBuffer constantBuffer);
        /// <summary>
        /// colorIndex is an out parameter, so it must be assigned on every return path of an
        /// override, including when create is false.
        /// </summary>
        public abstract object GetMarkColor(object position, ConstantBuffer constantBuffer, bool create, out int colorIndex);
        public abstract bool MatchMarkColor(object position, ConstantBuffer constantBuffer, int colorIndex);
        public abstract bool HitTestsOverlap(object first, object second, int x, int y);
        public abstract bool IsMarked(ConstantBuffer constantBuffer);
        public abstract bool HitTestCoordinates(object position, CoordinateSet coordinates);
        public abstract object UpdateMarkColor(object position, ConstantBuffer constantBuffer, bool removed);
        public abstract object GetMarkIndex(object position, ConstantBuffer constantBuffer, bool create);
        public abstract RenderBitmap CaptureImage(ElvaRo.WPF.Charting.BitmapAntialiasOptions antialiasOptions);
        public abstract byte[] CaptureBackBuffer(out int width, out int height, out ElvaRo.WPF.Charting.PixelFormat pixelFormat);
        /// <summary>
        /// bufferIndex defaults to -1 when the caller omits it.
        /// </summary>
        public abstract RenderBitmap CaptureBitmap(int bufferIndex = -1);
        public abstract bool IsBackBufferAvailable();
        public abstract void SetLighting(bool enabled);
        public abstract void SetLights(ElvaRo.WPF.Charting.RDLight3DList lights, Vector3 lightDirection);
        public abstract void FlushLights();
        public abstract void UpdateColorLight(int index, RawVector4 value);
        public abstract void CreateTriangulatedSurface(ref ConstantBuffer fillBuffer, ColorQuad_TriIndexedSurface[] quads, float minValue, float maxValue, bool fill, bool wireframe, ElvaRo.RenderingDefinitions.ColorRD fillColor, ElvaRo.RenderingDefinitions.ColorRD wireframeColor, ref ConstantBuffer wireframeBuffer);
        public abstract List<ConstantBuffer> CreateLines(ColorQuad_TriIndexedSurface[] quads, bool fill, bool wireframe, bool contours, float wireframeThickness, LinePattern wireframePattern, int wireframePatternScale, HatchStyle wireframeHatchStyle, LineRenderMode wireframeRenderMode, int wireframeColor, float contourThickness, LinePattern contourPattern, int contourPatternScale, HatchStyle contourHatchStyle, LineRenderMode contourRenderMode, int contourColor, int contourCount);
        public abstract void CreateCrossSection(PointFloat[] points, float thickness, LinePattern pattern, int patternScale, HatchStyle hatchStyle, LineRenderMode renderMode, int color, FillGradient startGradient, float startValue, FillGradient endGradient, float endValue, float depth, ref ConstantBuffer fillBuffer, ref ConstantBuffer lineBuffer, ref ConstantBuffer edgeBuffer);
        public abstract int AddColor(object colorData, ColorRD color);
        public abstract int GetPaletteSize(ConstantBuffer constantBuffer, int index);
        public abstract void SetPaletteSize(int index, int value);
        public abstract void SetPointPaletteSize(int index, int value);
        public abstract bool HasRenderedFrame();
        public abstract void ReleaseColorData(ref object colorData);
        public abstract void ReleasePointData(ref object pointData);
        public abstract void SetCursorOffset(object offset);
        public abstract PointInt GetCursorOffset(object source);
        public abstract void TraverseIndices(object source, int start, int count, bool reverse, ref double[][] values, ref float[,] data);
        public abstract void SetCustomFloat(CustomShaderBuffer buffer, float value);
        public abstract void SetCustomData(CustomShaderBuffer buffer, byte[] data, int offset, int width, int height);
        public abstract void SetColorIndex(CustomShaderBuffer buffer, int index);
        public abstract void SetColorValues(CustomShaderBuffer buffer, float x, float y, float z);
        public abstract void SetPointValues(CustomShaderBuffer buffer, float x, float y, float z);
        public abstract void SetCameraPosition(CustomShaderBuffer buffer, float positionX, float positionY, float positionZ, float directionX, float directionY, float directionZ);
        public abstract void SetCameraUp(CustomShaderBuffer buffer, float upX, float upY, float upZ, float leftX, float leftY, float leftZ);
        public abstract void SetIconStyle(CustomShaderBuffer buffer, float x, float y, float z, float width, float height, float depth, bool visible);
        public abstract void SetLabelStyle(CustomShaderBuffer buffer, bool showMarker, int iconSide, int style, int value, int width, int height);
        public abstract void SetRayFunction(CustomShaderBuffer buffer, ElvaRo.WPF.Charting.RayFunction function);
        public abstract void SetValueOffset(CustomShaderBuffer buffer, float offset);
        public abstract void ExtrudePoints(ref ConstantBuffer fillBuffer, ref ConstantBuffer lineBuffer, ref ConstantBuffer pointBuffer, ref object vertexData, ref object indexData, ref float[] values, ref CoordinateSet coordinates, ref float[,] data, int columns, int rows, int color, bool fill, bool wireframe, bool flipX, bool flipY);
        public abstract void SwapConstantBuffers(ref ConstantBuffer[] first, ref ConstantBuffer[] second);
        /// <summary>
        /// index defaults to 0 when omitted.
        /// </summary>
        public abstract void SetMarkColor(ColorRD color, int index = 0);
        public abstract void SetMarkerIndex(int index);
        public abstract void ClearSelection();
        public abstract void ClearMarkers();
        /// <summary>
        /// distance is an out parameter and must be set on every return path of an override, even
        /// when the method returns false.
        /// </summary>
        public abstract bool HitTestCustom(CustomShaderBuffer buffer, float x, float y, SharpDX.Ray ray, SharpDX.Vector3[] vertices, SharpDX.Vector3[] normals, out float distance, bool nearest);
        public abstract bool HitTestAsset(FontResourceAssetTB asset, float x, float y, SharpDX.Ray ray, out float distance, out FontResourceAssetTB hitAsset);
        /// <summary>
        /// distance, primitiveIndex and vertexIndex are all out parameters, so an override must
        /// assign all three before returning.
        /// </summary>
        public abstract void MarkPrimitive(ConstantBuffer constantBuffer, int x, int y, SharpDX.Ray ray, int tolerance, out float distance, out int primitiveIndex, out int vertexIndex);
        public abstract void SetSelection(ConstantBuffer constantBuffer, float value);
        public abstract void SetMarkerValue(ConstantBuffer constantBuffer, float value);
        public abstract bool UsesMark(ConstantBuffer constantBuffer);
        public abstract bool IsPolyTriangle(ConstantBuffer constantBuffer);
        /// <summary>
        /// The value inside the returned Lazy&lt;uint&gt; is computed on the first read of its
        /// Value property, not when GetTimestamp is called. Later reads of the same Lazy instance
        /// return that first result.
        /// </summary>
        public abstract System.Lazy<uint> GetTimestamp();
        public abstract CoordinateSet GetCoordinates(object source);
        public abstract bool IsColorMarked(ConstantBuffer constantBuffer, float x, float y);
        public abstract bool HitTestPrimitive(ConstantBuffer constantBuffer, float x, float y, SharpDX.Ray ray, SharpDX.Vector3[] vertices, SharpDX.Vector3[] normals, out float distance, out SharpDX.Vector3 hitPoint, bool nearest);
        public abstract bool GetMark(ConstantBuffer constantBuffer, out float value);
        public abstract void SetMarkRange(ConstantBuffer constantBuffer, float minimum, float maximum);
        /// <summary>
        /// A get-only abstract property, so derived engines can expose a value here but callers
        /// cannot set it through this member.
        /// </summary>
        public abstract bool HasRenderedImage {
            get;
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Protected, so only this class and derived engines can call it.
        /// </summary>
        protected abstract void ApplyPrimitiveStride();
        /// <summary>
        /// Public and abstract. It takes a rectangle and returns a rectangle, and any change
        /// happens in the returned value rather than through a ref parameter.
        /// </summary>
        public abstract ElvaRo.RenderingDefinitions.RectangleRD UpdateViewport(RectangleRD rectangle);
        #endregion
    }
}
