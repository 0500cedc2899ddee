using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ComponentModel;
using ElvaRo.WPF.BindableCharting;

using ElvaRo.RenderingDefinitions;
using SharpDX;

namespace ElvaRo.RenderingEngine
{
	/// <summary>
	/// This class is responsible for common methods and properties of both the managed 
	/// and native engines and should be inherited by both the engines respectfully.
	/// </summary>
	[Serializable]
	[Description("Rendering engine for LanneRen.")]
	internal abstract partial class RenderingEngineBase : IRenderingEngine, IDisposable
	{
		/// <summary>
		/// Float copy of pi/2 (1.5707964f). Single precision cannot hold the double value, so the
		/// last digit is rounded up. Compare against it only in float arithmetic; mixing it with
		/// PI_Per2Double leaves a difference of about 4e-8.
		/// </summary>
		internal const float cfPI_Per2 = 1.5707964f;
		// 2013-11-23 PI double version
		internal const double PI_Per2Double = 1.5707963267948966;

		/// <summary>
		/// Pi/4 in double precision. It is private, so derived engines cannot reach it through this
		/// base and keep their own copies if they need one.
		/// </summary>
		private const double M_PI_4 = 0.7853981633974483;
		private const double A = 0.0776509570923569;
		private const double B = -0.287434475393028;
		private const double C = 0.9951816816981194;

		/// <summary>
		/// Empty until a derived engine fills it.
		/// </summary>
		protected List<AdapterBlacklistInfo> m_listBlacklistedAdapters = new List<AdapterBlacklistInfo>();
		/// <summary>
		/// Service mode means no interactive desktop session. It stays false unless a derived
		/// engine sets it.
		/// </summary>
		protected bool m_bInServiceMode = false;
		/// <summary>
		/// True while the engine renders without a visible target. Code that presents or copies to
		/// WPF must check it first.
		/// </summary>
		protected bool m_bInHeadlessMode = false;
		/// <summary>
		/// Three related headless flags are kept side by side. m_bHeadless and m_bInHeadlessMode
		/// can differ while a change is still in progress, so update them together with
		/// HeadlesStateChanged.
		/// </summary>
		protected bool m_bHeadless = false;

		#region DllImports "user32.dll"
		/// <summary>
		/// GetDC must always be paired with ReleaseDC on the same window handle. Each unreleased DC
		/// stays held by the system until the process ends.
		/// </summary>
		[DllImport("user32.dll")]
		private static extern IntPtr GetDC(IntPtr hWnd);
		[DllImport("user32.dll")]
		private static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDC);
		/// <summary>
		/// GetDeviceCaps returns an int in native code. It is declared as IntPtr here, so callers
		/// must narrow the result with ToInt32.
		/// </summary>
		[DllImport("Gdi32.dll")]
		private static extern IntPtr GetDeviceCaps(IntPtr hWnd, int nIndex);
		/// <summary>
		/// A module loaded with LoadLibrary must be released with FreeLibrary, and only after the
		/// last call through a pointer from GetProcAddress. A zero handle means the load failed.
		/// </summary>
		[DllImport("kernel32.dll")]
		internal static extern IntPtr LoadLibrary(string dllToLoad);
		/// <summary>
		/// Returns IntPtr.Zero when the export is missing. Check for zero before turning the
		/// pointer into a delegate.
		/// </summary>
		[DllImport("kernel32.dll")]
		internal static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);
		[DllImport("kernel32.dll")]
		internal static extern bool FreeLibrary(IntPtr hModule);
		/// <summary>
		/// GetDpiForWindow exists only on newer Windows builds. Resolve it with
		/// LoadLibrary/GetProcAddress first, or catch EntryPointNotFoundException. An invalid
		/// window gives 0, and 0 must never be used as a scale divisor.
		/// </summary>
		[DllImport("User32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		internal static extern uint GetDpiForWindow(IntPtr hwnd);
		/// <summary>
		/// The flags decide what comes back when the window is on no monitor. The default flag
		/// returns null (zero), so check for it before using the handle.
		/// </summary>
		[DllImport("user32.dll")]
		internal static extern IntPtr MonitorFromWindow(IntPtr hWnd, uint ulFlags);
		#endregion DllImports "user32.dll"

		#region methodes
		/// <summary>
		/// Reports whether the device was created without dropping the FPU to single precision.
		/// Double-precision math on the render thread depends on it.
		/// </summary>
		public abstract bool IsFpuPrecisionPreserved();
		/// <summary>
		/// Some back ends need a depth-stencil surface attached before a stencil test works on a
		/// render-target texture. Call EnableAuxDepthStencilSurface when this returns true.
		/// </summary>
		public abstract bool StencilTestOnRenderTargetTextureNeedsDepthStencilSurface();
		public abstract void SetSamplerState(int sampler, SamplerState state, TextureAddress value);
		public abstract void SetSamplerState(int sampler, SamplerState state, TextureFilter value);
		public abstract void SetSamplerState(int sampler, SamplerState state, int value);
		public abstract void SetRenderState(RenderState state, float value);
		public abstract void SetRenderState(RenderState state, bool value);
		public abstract void SetRenderState(RenderState state, int value);
		/// <summary>
		/// Generic form for enum or integral values. The IConvertible constraint lets an engine
		/// convert the value to the native render state integer without boxing special cases.
		/// </summary>
		public abstract void SetRenderState<T>(RenderState state, T value) where T : struct, IConvertible;
		public abstract int GetDirectX();
		public abstract bool SupportGettingSamplerState();
		public abstract bool IsAntiAliasSupported();
		public abstract bool ReusingAATextureAsRenderTargetSupported();
		public abstract int IndexBufferMaxSize();
		
		#region mesh methodes
		/// <summary>
		/// Taken by ref so the engine can set the caller's reference to null after releasing it.
		/// Disposing twice must then be harmless.
		/// </summary>
		public abstract void DisposeMesh(ref object mesh);
		#endregion mesh methodes region end

		#region Auxiliary Depth and Stencil Surface
		/// <summary>
		/// Enable and Disable must always be paired within one frame. Otherwise later draws keep
		/// writing into the auxiliary surface.
		/// </summary>
		public abstract void EnableAuxDepthStencilSurface();
		public abstract void DisableAuxDepthStencilSurface();
		#endregion

		#region Wrapping DeviceEffect Class
		/// <summary>
		/// Effect calls follow a fixed order: Set, SetTechnique, Begin, then BeginPass/EndPass once
		/// per pass, then End. Values changed inside a pass only reach the GPU after
		/// CurrentEffectCommitChanges.
		/// </summary>
		public abstract void CurrentEffectSet(object effect);
		public abstract void CurrentEffectBegin();
		public abstract void CurrentEffectEnd();
		public abstract void CurrentEffectBeginPass(int pass);
		public abstract void CurrentEffectEndPass();
		public abstract void CurrentEffectSetTechnique(string technique);
		public abstract void CurrentEffectSetValue(string valueDescription, Matrix value);
		public abstract void CurrentEffectSetValue(string valueDescription, Vector3 value);
		public abstract void CurrentEffectSetValue(string valueDescription, float value);
		public abstract void CurrentEffectSetValue(string valueDescription, bool value);
		public abstract void CurrentEffectSetValue(string valueDescription, int value);
		public abstract void CurrentEffectSetValue(string valueDescription, Color4 value);
		/// <summary>
		/// Fallback for struct values that the typed overloads above do not cover. The engine must
		/// copy the raw bytes of the struct into the effect parameter.
		/// </summary>
		public abstract void CurrentEffectSetValue<T>(string valueDescription, T value) where T : struct;
		public abstract void CurrentEffectSetTexture(string valueDescription, int texture);
		/// <summary>
		/// Required after any SetValue or SetTexture made between BeginPass and EndPass. Without it
		/// the pass draws with stale parameters.
		/// </summary>
		public abstract void CurrentEffectCommitChanges();
		#endregion Wrapping DeviceEffect Class

		public abstract void EnableAntiAlias(bool enable);
		public abstract void SetTransform(TransformState transformstate, Matrix matrix);
		public abstract void PrepareFor3D(bool flatShading);
		public abstract void BeginRenderWPF(int width, int height);
		public abstract void EndRenderWPF();
		/// <summary>
		/// Returns false when the device could not be restored. The caller is then expected to fall
		/// back to RecreateGraphicsDevice.
		/// </summary>
		public abstract bool ResetDevice(int iWidth, int iHeight, bool isXP);
		/// <summary>
		/// Taken by ref because the engine may lower an unsupported factor to the closest level the
		/// device accepts. Read the value back after the call.
		/// </summary>
		public abstract void SetAntiAliasFactor(ref uint factor);

		/// <summary>
		/// When true, primitive vertices carry values and the engine colours them through the
		/// palette buffers (see UpdatePaletteBuffers) instead of using per-vertex colours.
		/// </summary>
		public abstract void SetPrimitiveVerticesPalettedByValue(bool v);

		public abstract void SetVSync(bool vSync);
		public abstract void SetFontsQuality(FontsRenderingQuality quality);

		/// <summary>
		/// Texture indices refer to the engine's texture pool, not to native handles. An index that
		/// has been disposed must not be reused (see IsTextureDisposed).
		/// </summary>
		public abstract void SetTexture(int stage, int texture);
		public abstract void SetMaterial(Material material);
		public abstract void SetClipRect(RectangleRD value);

		#region Stencil operations
		/// <summary>
		/// The stencil region stays active until DisableStencil is called. Always call
		/// DisableStencil before drawing content that must not be clipped.
		/// </summary>
		public abstract void DrawDataAsStencil(DrawData dd);
		public abstract void ClearDataFromStencil(DrawData dd);
		public abstract void DisableStencil();
		#endregion

		#region Drawdata Functions
		public abstract DrawData MakePointDrawData(PointFloat[] points, ColorRD[] color);
		/// <summary>
		/// Fills drawData in place and also returns it. The axis-reversed flags flip texture
		/// coordinates so the image follows a reversed axis.
		/// </summary>
		public abstract DrawData MakeRectangleTextureDrawData(ref DrawData drawData, int texture, float xMin, float xMax, float yMin, float yMax, bool xAxisReversed, bool yAxisReversed, bool transponedTexture = false);
		public abstract DrawData MakeLineDrawData(PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int color, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint);
		/// <summary>
		/// The form that lets a patterned hairline be drawn by a pixel shader. No engine here has that
		/// shader, so the pattern is triangulated as when allowUseOfShaderPattern is false.
		/// </summary>
		public DrawData MakeLineDrawData(PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int color, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint, bool allowUseOfShaderPattern)
		{
			return MakeLineDrawData(points, separateLines, width, linePattern, patternScale, aa, color, lineJointMetering, allowEndJoint, forceBeginJoint);
		}
		public LineDrawDataType MakeLineDrawData(LineDrawDataType preferredDDType, ref DrawData ddRef, PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint, bool allowUseOfShaderPattern)
		{
			return MakeLineDrawData(preferredDDType, ref ddRef, points, separateLines, width, linePattern, patternScale, aa, lineColor, lineJointMetering, allowEndJoint, forceBeginJoint);
		}
		public LineDrawDataType MakeLineDrawData(LineDrawDataType preferredDDType, ref DrawData ddRef, PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint, int[] colors, bool allowUseOfShaderPattern)
		{
			return MakeLineDrawData(preferredDDType, ref ddRef, points, separateLines, width, linePattern, patternScale, aa, lineColor, lineJointMetering, allowEndJoint, forceBeginJoint, colors);
		}
		public abstract DrawData MakeLegendIconLineDrawData(int iconWidth, PointFloat[] points, bool separateLines, float width, LinePattern linePattern, LineAntialias aa, int color, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint);
		/// <summary>
		/// Overload that carries per-point values, for palette colouring by value. The values array
		/// is expected to match the points array one for one.
		/// </summary>
		public abstract void MakeLineDrawData(ref DrawData ddRef, PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint, float[] values);
		/// <summary>
		/// The preferred type is a hint only. The engine returns the type it actually built, and
		/// the caller must use that returned type afterwards.
		/// </summary>
		public abstract LineDrawDataType MakeLineDrawData(LineDrawDataType preferredDDType, ref DrawData ddRef, PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint);
		public abstract LineDrawDataType MakeLineDrawData(LineDrawDataType preferredDDType, ref DrawData drawData, PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint, int[] colors);
		public abstract void MakeLineSegmentsDrawData(ref DrawData dd, PointFloat[] points, float[] angles, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int color);
		public abstract DrawData MakeRectangleDrawData(StockSeriesPointCoordinates[] points, ColorRD colorFillUp, ColorRD colorFillUpG, ColorRD colorFillDown, ColorRD colorFillDownG, GradientFill gradientFillTypeUp, GradientFill gradientFillTypeDown);
		/// <summary>
		/// Allocates vertex storage for iPointCountMajor points. Update3DDrawDataPoint then writes
		/// into it by index, advancing iPoint.
		/// </summary>
		public abstract void Initialize3DVertices(int iPointCountMajor, DrawDataType3D ddType, ref DrawData drawData);
		/// <summary>
		/// iVertex is advanced by the number of vertices written, so consecutive calls append.
		/// Passing the same counter keeps the calls contiguous.
		/// </summary>
		public abstract void Update3DAxisPosition(ref DrawData ddAxis, ref int iVertex, ref Vector3 v1, ref Vector3 v2, ref Vector3 v3, ref Vector3 v4, ref Vector3 cameraLoc, bool oppositeNormals);
		public abstract void Update3DAxisNibPosition(ref DrawData ddAxis, ref int iVertex, ref Vector3 v1, ref Vector3 v2, ref Vector3 v3, ref Vector3 v4, ref Vector3 cameraLoc, bool oppositeNormals);
		public abstract void Update3DDrawDataPoint(ref DrawData drawData, ref int iPoint, ref Vector3 data, int color);
		public abstract void ChangeGeometryShader();
		public abstract void UpdateLineDrawData3D(ref DrawData dd, Vector3[] coordsW, bool separateLines, float width, LineOptimization lineOptimization, LinePattern linePattern, int patternScale, LineAntialias aa, ColorRD color, LineJointMitering lineJointMitering);
		public abstract DrawData MakeLineDrawData3D(Vector3[] coordsW, bool separateLines, float width, LineOptimization lineOptimization, LinePattern linePattern, int patternScale, LineAntialias aa, ColorRD color, LineJointMitering lineJointMitering);
		public abstract DrawData MakeLineDrawData3D(Vector3[] coordsW, bool separateLines, float width, LineOptimization lineOptimization, LinePattern linePattern, int patternScale, LineAntialias aa, ColorRD[] aColors, LineJointMitering lineJointMitering);
		public abstract void MakeRectangleDrawData3D(double width, double height, int imageAlpha, bool useImage, BitmapFillLayout fillLayout, int imageWidth, int imageHeight, IBitmapData image, int tileCountWidth, int tileCountHeight, Material material, Vector3 cameraLocation, ref int texture, ref DrawData dd);
		public abstract DrawData MakePointDrawData3D(PointFloat3DWithIndex[] coordsW, ColorRD color, int count);
		public abstract DrawData MakePointDrawData3D(PointFloat3DWithIndex[] coordsW, ColorRD[] aColor, int count);
		public abstract void MakePointDrawData3D(ref DrawData drawdata, Vector3[] coordsW, int[] colors, Vector2[] sizes2D, Vector3[] sizes3D, PointShapeData psd, bool useGeometryShader);
		public abstract DrawData MakeBoxDrawData3D(float width, float height, float depth, Vector3 center, ColorRD color);
		public abstract DrawData MakeRoundedCylinderDrawData3D(float radius, float height, float cornerRadius, int sectorCount, int roundCount, Vector3 center, ColorRD color);
		public abstract DrawData MakeCylinderDrawData3D(float radius, float height, int sectorCount, Vector3 center, ColorRD color);
		public abstract DrawData MakeConeDrawData3D(float radius, float height, int sectorCount, Vector3 center, ColorRD color, bool reversed);
		public abstract DrawData MakeConeDrawData3D(float radius, float height, int sectorCount, Matrix TransformMatrix, ColorRD color);
		public abstract DrawData MakeBeveledBoxDrawData3D(float width, float height, float depth, float bevelSize, Vector3 center, ColorRD color);
		public abstract DrawData MakePyramidDrawData3D(float width, float height, float depth, Vector3 center, ColorRD color, bool reversed);
		/// <summary>
		/// Returns the counter-clockwise polygon and hands back the clockwise winding through
		/// ddClockwise. Both sides are then visible regardless of back-face culling.
		/// </summary>
		public abstract DrawData MakePolygon3DDrawData(PointDouble3D[] aPointsW, int iColor, Material material, out DrawData ddClockwise);
		public abstract void UpdatePolygon3DMousePoints(DrawData m_dd, ref Matrix worldTransform, ref Vector3[] m_aV3NormalTextured, ref Vector3[] m_aV3NormalNonTextured);
		public abstract DrawData MakeWallDrawDataFromTriangleList(PointFloat3DNormal[] aRegularVerts, PointFloat3DNormal[] aGridWallVerts);
		/// <summary>
		/// fRefDistance is passed by ref so the engine can update a shared reference distance used
		/// when sorting walls by depth.
		/// </summary>
		public abstract float CalculateWallDistance(DrawData dd, ref Vector3 camLocation, ref float fRefDistance);
		public abstract void UpdatePointShapeDrawData(ref DrawData dd, int x, int y, PointShapeData pointShapeData);
		public abstract void SetTextureBytes(int texture, byte[] bytes, int width, int height);
		/// <summary>
		/// Taken by ref so the engine can clear the caller's reference after release.
		/// </summary>
		public abstract void DisposeTexture(ref TextureUVBase t);
		public abstract bool IsTextureDisposed(int texture);

		/// <summary>
		/// Expands shared vertices into one vertex per triangle corner. The vertex count grows to
		/// three times the triangle count.
		/// </summary>
		public abstract DrawData ConvertIndexedTriangleListToNonIndexedTriangleList(DrawData ddSrc, bool fastVertexFormat);
		public abstract void GetMeshPoints(object mesh, Matrix wMatrix, out float[] aX, out float[] aY, out float[] aZ);
		public abstract void UpdateMeshColors(EngineMesh mesh, int[] aColor);
		public abstract void UpdateMeshBitmap(EngineMesh mesh, IBitmapData bitmap);
		public abstract DrawData CreateBox(float width, float height, float depth);
		public abstract void Create3DBoxTube(ref DrawData dd, ref DrawData ddEdge, ZoomBoxStyle style, bool showZoomOutCross, Vector3 frontTopLeft, Vector3 backBottomRight, int color, LinePattern linePattern, int patternScale, LineAntialias lineAA, int colorEdge, Plane3D plane);
		public abstract DrawData CreateSphere(float width, int slices, int stacks);
		public abstract DrawData CreateCylinder(float radius1, float radius2, float length, int slices, int stacks);
		public abstract DrawData CreateTorus(float innerRadius, float outerRadius, int sides, int rings);

		/// <summary>
		/// Bytes are expected as width × height × AmountOfSlices voxels laid out slice after slice.
		/// </summary>
		public abstract VolumeData CreateVolume(byte[] bytes, int width, int height, int AmountOfSlices);		
		public abstract void Transform3DDrawDataPositions(DrawData mesh, ref Matrix scaling);
		public abstract void ComputeMeshNormals(object mesh);
		public abstract object CloneMesh(object mesh);
		public abstract void DrawMesh(object mesh);
		public abstract void DrawEngineMesh(EngineMesh meshFill, EngineMesh meshWireframe, bool drawFill, bool drawWireframe, Cull cull, ShadeMode shadeMode, ColorRD HighlightColor);

		/// <summary>
		/// Draws the given part of texture (260x260) on the screen [fastest drawing, entire texture from texture pool]
		/// </summary>
		/// <param name="texture">Texture index in texture pool</param>
		/// <param name="left">Target X coordinate to left post of texture destination</param>
		/// <param name="top">Target Y coordinate to left post of texture destination</param>
		public abstract void DrawTexture(int texture, int left, int top, int width, int height);

		/// <summary>
		/// Draws the given part of texture (260x260) on the screen [fastest drawing, entire texture from texture pool]
		/// </summary>
		/// <param name="texture">Texture index in texture pool</param>
		/// <param name="left">Target X coordinate to left post of texture destination</param>
		/// <param name="top">Target Y coordinate to left post of texture destination</param>
		/// <param name="mirrorX">If true, draws the mirrored texture image from left-to-right</param>
		/// <param name="mirrorY">If true, draws the mirrored texture image from top-to-bottom</param>
		public abstract void DrawTexture(int texture, int left, int top, int width, int height, bool mirrorX, bool mirrorY);
		/// <summary>
		/// Returns false when nothing was drawn. rectCopy receives the area that was actually
		/// copied.
		/// </summary>
		public abstract bool DrawMapTexture(int texture, int left, int top, int width, int height, ref RectangleRD rectCopy);

		/// <summary>
		/// Angle is in radians, like the arc methods. borderInset shrinks the textured area inward
		/// from the rectangle edge.
		/// </summary>
		public abstract bool DrawRotatedTexturedRect(PointFloat anchor, PointFloat location, SizeFloat size, int texture, BitmapFillLayout layout, int srcImageWidth, int srcImageHeight, ColorRD bitmapTintColor, double angle, float borderInset);
		public abstract bool DrawRotatedTexturedRect(RectangleRD rectVisible, RectangleRD rectTarget, int texture, BitmapFillLayout layout, int srcImageWidth, int srcImageHeight, ColorRD bitmapTintColor, double angle, float borderInset);
		/// <summary>
		/// Returns new draw data moved by the given offset. Whether the source is kept or freed
		/// depends on the engine.
		/// </summary>
		public abstract DrawData ShiftDrawData2D(DrawData dd, float shiftX, float shiftY);

		public abstract DrawData MakeRectListDrawData(RectangleRD[] rectangles, ColorRD color, ColorRD colorGradient, Direction gradientDirection, float borderWidth, ColorRD borderColor);

		/// <summary>
		/// colors is used only when colorsSelector is not Off. Otherwise every shape takes the
		/// colour from pointShape.
		/// </summary>
		public abstract void MakeShapeListDrawData(ref DrawData ref_dd, PointFloat[] centerPoints, PointShapeData pointShape, bool allowDotData, bool forceDotData, int[] colors = null, PointColoringTarget colorsSelector = PointColoringTarget.Off);

		public abstract DrawData Make3DBarShape2DDrawData(PointFloat centerPoint, SizeFloat size, BarShape3D shape, ColorRD color);

		/// <summary>
		/// Draws a circle or a donut (slice of a circle) with colors given as argument.
		/// </summary>
		/// <param name="center">Center point of the circle</param>
		/// <param name="beginAngle">Start angle in radians</param>
		/// <param name="endAngle">End angle in radians</param>
		/// <param name="angleIncInner">Angle increments in arc length on inner border in radians</param>
		/// <param name="angleIncOuter">Angle increments in arc length on outer border in radians</param>
		/// <param name="radius">Distance from center point to outer border of the circle</param>
		/// <param name="colorInner">Color of the inner border of the circle</param>
		/// <param name="colorOuter">Color of the outer border of the circle</param>
		/// <param name="thickness">The distance from inner border to the outer border of the circle or the thickness of the donut</param>
		public abstract void MakeArcSectorDrawData(PointFloat center, double beginAngle, double endAngle, double angleIncInner, double angleIncOuter, double radius, ColorRD colorInner, ColorRD colorOuter, double thickness, bool separateLines, LinePattern linePattern, int linePatternScale, ref PointFloat[] drawDataBorderLinePoints, ref RectangleRD drawArea, ref DrawData drawData);
		public abstract DrawData MakeCenteredTriangleDrawData(PointFloat center, PointFloat[] pf, ColorRD color, bool clockwise);
		/// <summary>
		/// Cache sizes are passed by ref so the engine can compare them with the requested grid. It
		/// rebuilds the static vertex and index buffers only when the size changed, and otherwise
		/// updates them in place.
		/// </summary>
		public abstract void MakeSurfaceSeriesDrawData3D(ref DrawData dd, ref DrawData ddSurfaceCache, SurfaceFillStyle m_fillStyle, int iVertexCount, ColorRD m_baseColor, IBitmapData image, int imageAlpha, bool bitmapFlipH, bool bitmapFlipV, int iVertexCols, int iVertexRows, ref Vector3[][] aGridCoordsW, ref int[] aSurfacePointColors, Vector2[][] aTextureVectors, int iTriangleCount, bool bUseVertexBuffers, ref int m_iCacheSurfaceSizeX, ref int m_iCacheSurfaceSizeZ, ref int m_iSizeX, ref int m_iSizeZ, bool m_bPrimarySurfaceSideLit, bool m_zAxism_bReversed, bool m_bSuppressLighting, bool bUseIndexedTriangleList, bool bIsSmoothShading, ref object m_vbStaticSurface, ref object m_ibStaticSurface, ref DrawDataType3D m_staticSurfaceDrawDataType, float[,] values);
		public abstract void MakeSurfaceSeriesWireFrameDrawData3D(int iVertexCols, int iVertexRows, ref DrawData ddWireframe, ref Vector3[][] aGridCoordsW, ref int[] aSurfacePointColors, LineOptimization lineOptimization, int iLineColor, float lineWidth, LinePattern linePattern, int linePatternScale, Vector3 vWireframeOffset, bool bWireframeSourcePointColors, bool bWireframeValuePointColors, float[,] values);
		public abstract void MakeSurfaceSeriesContourLineDrawData3D(ref DrawData dd, int lineCount, List<Vector3[]> listRouteVectors, int stepLineColor, double contourLineWidth, Vector3 wireframeOffset, double dLineWidthInWorldCoords = 0);

		/// <summary>
		/// Fills three outputs in one call (fill, cache and wireframe), so the three always
		/// describe the same grid.
		/// </summary>
		public abstract void MakeWaterfallSeriesDrawData3D(ref DrawData dd, ref DrawData ddSurfaceCache, ref DrawData ddWireframe, SurfaceFillStyle m_fillStyle, WaterfallWireframeType wireframeType, bool isRegularWireframeStyle, bool isWireframeSourcePointColoring, int wireframeColor, float wireframeWidth, LinePattern wireframeLinePattern, int wireframeLinePatternScale, Vector3 wireframeOffset, LineOptimization wireframeLineOptimization, int iVertexCols, int iVertexRows, ref Vector3[][] aGridCoordsW, ref Vector3[][] aBaseGridCoordsW, ref PointDouble3DColored[,] aPoints, double baseLevel, ColorRD baseColor, bool m_bPrimarySurfaceSideLit, bool m_bSuppressLighting, ref object m_vbStaticSurface, ref object m_ibStaticSurface, ref DrawDataType3D m_staticSurfaceDrawDataType);

		public abstract void MakeTriangleDrawData(ref DrawData ddRef, PointFloat[] pf, ColorRD[] color, bool clockwise);
		public abstract void MakeTriangleDrawData(ref DrawData ddRef, PointFloat[] pf, ColorRD color, bool clockwise);
		public abstract DrawData MakeRectangleRotatedDrawData(RectangleRD rectF, double angle, ColorRD colorRect);
		public abstract void MakeTriangleListDrawData(ref DrawData ddRef, PointFloat[] pf, int color);
		public abstract void MakeTriangleStripDrawData(ref DrawData ddRef, PointFloat[] pf, int color);
		public abstract void MakeTriangleStripDrawData(ref DrawData ddRef, PointFloat3D[] pf, int color);
		public abstract void MakeRectangle(PointFloat anchor, PointFloat center, float width, float height, float angle, ColorRD colorLeft, ColorRD colorRight, ref DrawData drawData);
		public abstract void MakeRectangle(RectangleRD rectF, double angle, ColorRD colorLeft, ColorRD colorRight, ref DrawData drawData);
		public abstract void MakeCylinder(PointFloat anchor, PointFloat center, float width, float height, float angle, ColorRD colorLeft, ColorRD colorCenter, ColorRD colorRight, ref DrawData drawData);

		/// <summary>
		/// Draws a one color circle or a donut (slice of a circle) with colors given as argument.
		/// </summary>
		/// <param name="center">Center point of the circle</param>
		/// <param name="beginAngle">Start angle in radians</param>
		/// <param name="endAngle">End angle in radians</param>
		/// <param name="angleIncInner">Angle increments in arc length on inner border in radians</param>
		/// <param name="angleIncOuter">Angle increments in arc length on outer border in radians</param>
		/// <param name="radius">Distance from center point to outer border of the circle</param>
		/// <param name="colorInner">Color of the inner border of the circle</param>
		/// <param name="colorOuter">Color of the outer border of the circle</param>
		/// <param name="thickness">The distance from inner border to the outer border of the circle or the thickness of the donut</param>
		public abstract void MakeCircleSectorDrawData(PointFloat center, double beginAngle, double endAngle, double angleIncInner, double angleIncOuter, double radius, ColorRD colorInner, ColorRD colorOuter, double thickness, ref PointFloat[] drawDataBorderLinePoints, ref RectangleRD drawArea, ref DrawData drawData);
		public abstract void MakeEllipseSectorDrawData(PointFloat center, double startAngle, double endAngle, double axisAngle, float width, float height, ColorRD colorInner, ColorRD colorOuter, float thickness, ref DrawData drawData);
		/// <summary>
		/// Largest texture edge in pixels that the device accepts. Bitmaps above it must be split
		/// or scaled before CreateTexture.
		/// </summary>
		public abstract int MaxTextureSize();
		public abstract DrawData MakeMultiColorRectListDrawData(PointFloat[] centerPoints, float width, float height, float borderWidth, float angle, Shape shape, GradientFillPoint gradientFill, Direction linearGradientDirection, ColorRD color1, ColorRD color2, ColorRD color3, ColorRD colorBorder, int[] primaryColors);
		/// <summary>
		/// Merges the list into one draw call. disposeOldDDs defaults to true, so the source items
		/// are unusable afterwards unless false is passed.
		/// </summary>
		public abstract DrawData CombineDrawData(List<DrawData> listDD, bool isMiteredThickPolyLine = false, bool disposeOldDDs = true);
		/// <summary>
		/// Here the mitered flag defaults to true, unlike the other overload. oldShiftX removes a
		/// previous horizontal shift while combining.
		/// </summary>
		public abstract DrawData CombineDrawData(List<DrawData> listDD, float oldShiftX, bool isMiteredThickPolyLine = true);
		public abstract DrawData ShiftDataX(List<DrawData> listDD, float oldShiftX);
		public abstract void DrawWithDrawData(DrawData drawData);
		public abstract void UpdatePaletteBuffers(float[] values, int[] color);
		public abstract void DrawWith3DDrawData(DrawData dd);
		public abstract void RecreateGraphicsDevice(int iWidth, int iHeight, bool isXP);
		/// <summary>
		/// Depth 1.0 is the far plane, and stencil 0 clears every stencil region.
		/// </summary>
		public abstract void Clear(ColorRD color, float depth = 1.0f, int stencil = 0);
		/// <summary>
		/// Need to call for DX9
		/// </summary>
		public abstract void StartDrawingFrame(bool allowRenderTargetChanging);
		public abstract void EndScene();
		/// <summary>
		/// skipPresent renders without showing the frame, which is used for capture. errorState
		/// lets the engine end a frame cleanly after a failed draw.
		/// </summary>
		public abstract EnumEndDrawingFrameResult EndDrawingFrame(bool skipPresent, bool errorState = false);
		/// <summary>
		/// Polled to detect a lost or removed device before drawing. A failed result means
		/// ResetDevice or RecreateGraphicsDevice must run first.
		/// </summary>
		public abstract SharpDX.Result GetDeviceState();
		/// <summary>
		/// The tight measure excludes font padding. Use it for placing glyphs; MeasureString
		/// includes spacing for layout.
		/// </summary>
		public abstract RectangleRD MeasureStringTight(string text, SharedFont font);
		public abstract RectangleRD MeasureString(string text, SharedFont font);
		public abstract void DrawString(string text, PointFloat location, SharedFont font, ColorRD color, Alignment horizontalAlign, Alignment verticalAlign);
		public abstract void DrawRotatedString(BatchTextDrawItem btdi);
		public abstract void DrawRotatedString(string text, PointFloat location, PointFloat anchor, SharedFont font, ColorRD color, double angle, ref RectangleRD rectTextMeasured);
		/// <summary>
		/// Creates a new SharpDX.Direct3D9.Texture and returns index number of texture container inserted to m_textures TextureContainer
		/// </summary>
		/// <param name="source">Source IBitmapData interface - Pixel array, width and height</param>
		/// <param name="alphaLevel">Transparency level from 0 to 255</param>
		/// <returns>index</returns>
		public abstract int CreateTexture(IBitmapData source, int alphaLevel);
		/// <summary>
		/// pixels is a mask: true pixels take colour and false pixels stay transparent. The array
		/// covers targetRectangle row by row.
		/// </summary>
		public abstract int CreateTexture(bool[] pixels, ColorRD color, RectangleRD targetRectangle);
		public abstract int CreateTexture(byte[] bytes, int width, int height);
		public abstract int CreateNewRenderTarget(int width, int height);
		public abstract int CreateRenderTargetTexture(int width, int height);
		public abstract int GetRenderTarget();
		/// <summary>
		/// Taken by ref because switching targets can replace the texture index. ReduceRefCount
		/// releases the reference taken by GetRenderTarget.
		/// </summary>
		public abstract void SetRenderTarget(int index, ref int texture, bool ReduceRefCount = false);
		public abstract object GetDepthStencilSurface();
		public abstract void SetDepthStencilSurface(object surface);
		/// <summary>
		/// bRecreateStencilState rebuilds stencil state for the batch. Use it when a stencil
		/// operation ran before the text.
		/// </summary>
		public abstract void DrawRotatedStringBatch(List<BatchTextDrawItem> listItems, bool bRecreateStencilState = false);
		public abstract void DrawRotatedContourStringBatch(List<BatchTextDrawItem> listItems, bool bRecreateStencilState = false);
		public abstract void DrawCheckBox(int x, int y, int size, int borderWidth, bool isChecked, ColorRD colorCheckBox, ColorRD colorCheckMark);
		public abstract void DrawRect(RectangleRD rectangle, ColorRD color);
		public abstract RectangleRD DrawRotatedBorder(RectangleRD rect, PointFloat anchor, double angle, BorderType borderStyle, float borderW, ColorRD colorBorderStart, ColorRD colorBorderStop);
		public abstract RectangleRD DrawRotatedRectBordered(PointFloat anchor, PointFloat location, SizeFloat size, ColorRD colorStart, ColorRD colorStop, Direction fillDirection, double angle, BorderType borderStyle, float borderW, ColorRD colorBorderStart, ColorRD colorBorderStop);
		public abstract void DrawPolyLine(PointFloat[] polyLinePoints, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int color, LineJointMitering jointMitering);
		public abstract void DrawVolume(VolumeData inputData, bool backFaceRerender);
		/// <summary>
		/// Check this before the Store methods below. Oversized data must be split, because the
		/// buffer size is limited (compare IndexBufferMaxSize).
		/// </summary>
		public abstract bool IsDrawDataTooBigForVertexBuffer(DrawData drawData);
		/// <summary>
		/// Returns the buffer to use from now on, which may be a new object. vertexStrideSize must
		/// be passed unchanged to DrawWithVertexBufferData.
		/// </summary>
		public abstract object StoreVertexBufferDataFromVertices(object vertexBuffer, DrawData drawData, bool isDynamic, out int vertexStrideSize);
		public abstract bool DrawWithVertexBufferData(object vertexBuffer, DrawData drawDataContainingType, int vertexStrideSize);
		public abstract bool DrawWithVertexAndIndexBufferData(object vertexBuffer, object indexBuffer, int type, int vertexStrideSize);
		public abstract bool DrawWithVertexAndIndexBufferData3D(DrawData drawData);
		public abstract bool DrawWithVertexBufferData3D(object vertexBuffer, DrawDataType3D type);
		/// <summary>
		/// By ref so the caller's reference is cleared and a second dispose does nothing.
		/// </summary>
		public abstract void DisposeVertexBuffer(ref object buffer);
		public abstract void DisposeIndexBuffer(ref object buffer);
		public abstract void DisposeSurface(object surface);
		public abstract PointInt GetSurfaceSize(object surface);
		public abstract object StoreVertexBufferDataFrom3DVertices(object vertexBuffer, DrawData drawData, bool isDynamic);
		public abstract object StoreIndexBufferDataFromIndices(object indexBuffer, DrawData drawData, bool isDynamic);
		public abstract IBitmapData CaptureToBitmap(BitmapAntialiasOptions antialiasOptions);
		public abstract byte[] CaptureToByteArray(out int width, out int height, out PixelFormat format);
		/// <summary>
		/// -1 captures the current render target rather than a pool texture.
		/// </summary>
		public abstract IBitmapData CaptureRenderTargetToBitmap(int texture = -1);

		/// <summary>
		/// Form overrides NotifyMessage-member, to Draw white screen becaust DirectX is not running.
		/// </summary>
		/// <returns></returns>
		public abstract bool IsReadyForDrawing();

		public abstract void SetSizeChanged(bool value);
		public abstract void SetLighting(RDLight3DList lights, Vector3 cameraLocation);
		public abstract void DisableLights();
		public abstract void SetClipPlane(int plane, SharpDX.Mathematics.Interop.RawVector4 planeNormal);
		public abstract void MakeHighLowAreaStencilDrawData(ref DrawData dd, DrawColumnForArea[] aCoords, float deceedCoordinate, float exceedCoordinate, bool xAxisReversed, bool makeStencil, ColorRD fillColor, ColorRD reverseFillColor, ref DrawData reversedDrawData);
		public abstract List<DrawData> MakeLineDrawData(DrawColumnForArea[] aCoords, bool drawMin, bool drawMax, bool dataBreaking, float widthLow, LinePattern linePatternLow, int patternScaleLow, LineAntialias aaLow, LineJointMitering joinMiteringLow, int colorLow, float widthHigh, LinePattern linePatternHigh, int patternScaleHigh, LineAntialias aaHigh, LineJointMitering joinMiteringHigh, int colorHigh, int coordsSkipCountFromBeginning);
		public abstract void MakeLineAndArrowTips(PointFloat[] coords, float width, LinePattern linePattern, int patternScale, LineAntialias aa, LineJointMitering joinMitering, int lineColor, ArrowStyle beginArrowTip, ArrowStyle endArrowTip, float endArrowAspectRatio, ref DrawData ddLineDrawData, ref DrawData ddBeginArrowTip, ref DrawData ddEndArrowTip);
		/// <summary>
		/// Both return the number of vertices recoloured. 0 means nothing matched.
		/// </summary>
		public abstract int ChangeVerticeColors3D(object drawData3DDirectX, ColorRD colorHighlight);
		public abstract int ChangeVerticeColors2D(DrawData drawData, int colorHighlight);
		/// <summary>
		/// Must be followed by EndRenderingForSave with the same size, to restore the normal
		/// targets.
		/// </summary>
		public abstract void PrepareRenderTargetSurfaceForSave(int width, int height);
		public abstract void EndRenderingForSave(int width, int height);
		public abstract bool IsUsingHardwareRendering();
		/// <summary>
		/// Writes the data values into an existing vertex buffer. columnsFirst chooses whether
		/// values are read column by column or row by row.
		/// </summary>
		public abstract void UpdateValueFieldsInVertexBuffer(object data, int sizeX, int sizeY, bool columnsFirst, ref double [][] aFastValuesData, ref float[,] aData);
		public abstract void UpdateVolumeSmoothness(VolumeData volume, float s);
		public abstract void UpdateVolume(VolumeData volume, byte[] bytes, int width, int height, int AmountOfSlices);
		public abstract void UpdateVolumeEmptySpaceSkippingSamplingRate(VolumeData volume, int s);
		public abstract void UpdateVolumeBrtightness(VolumeData volume, float R, float G, float B);
		public abstract void UpdateVolumeDarkness(VolumeData volume, float R, float G, float B);
		public abstract void UpdateVolumeSliceRange(VolumeData volume, float xMin, float yMin, float zMin, float xMax, float yMax, float zMax);
		public abstract void UpdateVolumeThreashold(VolumeData volume, float xMin, float yMin, float zMin, float xMax, float yMax, float zMax);
		public abstract void UpdateColorToClip(VolumeData volume, float rmin, float gmin, float bmin, float rmax, float gmax, float bmax, bool skip);
		/// <summary>
		/// The sampling rate adapts toward targetFPS within samplingRateMin..samplingRateMax.
		/// inerthness damps how fast it changes. When enabled is false, manualSamplingRate is used.
		/// </summary>
		public abstract void UpdateVolumeSamplingRateOptions(VolumeData volume, bool enabled, int manualSamplingRate, int targetFPS, int samplingRateMin, int samplingRateMax, int inerthness);
		public abstract void UpdateVolumeRayFunction(VolumeData volume, RayFunction rayF);
		public abstract void UpdateVolumeOpacity(VolumeData volume, float opacity);
		/// <summary>
		/// iNewDataCopyCount lets only the newest rows be rewritten. bUseExistingIndexBuffers keeps
		/// the index layout when the grid size is unchanged.
		/// </summary>
		public abstract void UpdateSurfaceGridSeries3DDrawData(ref DrawData sourceData, ref DrawData surface, ref DrawData surfaceCache, ref object vbStaticSurface, ref object ibStaticSurface, ref float[] aCoordsWY, ref DrawDataType3D drawDataType, ref float[,] aSurfaceData, int iColCount, int iRowCount, int iNewDataCopyCount, bool m_bSuppressLighting, bool bOppositeNormals, bool bUseVertexBuffers, bool bUseExistingIndexBuffers);
		public abstract void UpdateMapStencilAreaDrawData(ref DrawData[] aDDSource, ref DrawData[] aDD);

		public abstract void ClearStencil(ColorRD color, int stencil = 0);

		/// <summary>
		/// Maintains RenderingEngine graphics quality for full-screen Remote Desktop connections for Nvidia
		/// </summary>
		/// <param name="value">GetAdapterInfo().VendorID</param>
		public abstract void SetRemoteDeskTopVendorId(int value);
		public abstract void InitializeXYDraw();
		public abstract void EndDraw();
		/// <summary>
		/// Is mouse over VolumeData, MouseTrack
		/// </summary>
		/// <param name="drawData">DrawData to analyze</param>
		/// <param name="x">X co-ordinate of mouse</param>
		/// <param name="y">Y co-ordinate of mouse</param>
		/// <returns></returns>
		public abstract bool IsMouseOverVolumeData(VolumeData drawData, float x, float y, Ray pickRay, Vector3[] aV3NormalTextured, Vector3[] aV3NormalNonTextured, out float distance, bool returnFirst);
		/// <summary>
		/// Is Engine Mesh Object Clicked
		/// </summary>
		/// <param name="drawData">DrawData to analyze</param>
		/// <param name="x">X co-ordinate of mouse</param>
		/// <param name="y">Y co-ordinate of mouse</param>
		/// <returns></returns>
		public abstract bool IsMouseOverEngineMesh(EngineMesh mesh, float x, float y, Ray pickRay, out float distance, out EngineMesh mouseOverMesh);

		/// <summary>
		/// Is mouse over surface series data, MouseTrack
		/// </summary>
		/// <param name="drawData">DrawData to analyze</param>
		/// <param name="x">X co-ordinate of mouse</param>
		/// <param name="y">Y co-ordinate of mouse</param>
		/// <param name="iIndicesPerRow">Index buffer entries per single row of the celldata</param>
		/// <returns></returns>
		public abstract void IsMouseOverSurfaceSeries3D(DrawData drawData, int x, int y, Ray pickRay, int iIndicesPerRow, out float distance, out int mouseHitColumn, out int mouseHitRow);
		/// <summary>
		/// Removes data past xLimit in place. Used when scrolling data drops old points.
		/// </summary>
		public abstract void DeleteRenderingDataAfterX(DrawData ddSource, float xLimit);
		public abstract void DeleteRenderingDataBeforeX(DrawData data, float xLimit);
		public abstract bool DrawData3DContainsPrimitiveVerticesWithNormals(DrawData drawData);

		public abstract bool IsDrawData3DIndexed(DrawData drawData);
		/// <summary>
		/// Lazy, so querying the device for supported levels happens once, on first use.
		/// </summary>
		public abstract Lazy<uint> MaxAntiAliasLevel();
		public abstract DrawDataType3D Get3DDDType(object dd);
		public abstract bool IsMouseOverDrawData(DrawData dd, float x, float y);
		/// <summary>
		/// returnFirst stops at the first hit instead of the nearest one. distance is only
		/// meaningful when the result is true.
		/// </summary>
		public abstract bool IsPositionOverDrawData(DrawData dd, float x, float y, Ray pickRay, Vector3[] aVectorsNormalTextured, Vector3[] aVectorsNormalNonTextured, out float distance, out Vector3 v3IntersectionPoint, bool returnFirst);
		public abstract bool GetFirstXCoord(DrawData dd, out float fX);
		public abstract void PanDrawData(DrawData drawData, float panX, float panY);
		public abstract bool HasRenderedImage{get;}
		/// <summary>
		/// Called after the headless flags change, so the engine can create or drop its
		/// presentation target.
		/// </summary>
		protected abstract void HeadlesStateChanged();
		/// <summary>
		/// Returns the previous viewport so the caller can restore it afterwards.
		/// </summary>
		public abstract RectangleRD SetViewPort(RectangleRD viewPort);
		#endregion DrawData Functions
		#endregion methodes end

		#region protected members
		/// <summary>
		/// EngineMessageInfo struct to pass arguments to EmitRenderDeviceError().
		/// </summary>
		[Description("EngineMessageInfo struct to pass arguments to EmitRenderDeviceError().")]
		internal EngineMessageInfo engineMessage;
		/// <summary>
		/// Mirrors the last value passed to SetPrimitiveVerticesPalettedByValue.
		/// </summary>
		protected bool m_IsPrimitiveVerticesPalettedByValue = false;
		/// <summary>
		/// Default back buffer of 600×400 until ResetDevice or RecreateGraphicsDevice supplies the
		/// real size.
		/// </summary>
		protected int m_iBackBufferW = 600;
		protected int m_iBackBufferH = 400;
		/// <summary>
		/// Quality factor of anti-aliasing
		/// </summary>
		protected uint m_uiAntiAliasFactor = 1;

		/// <summary>
		/// Left margin inside RenderContext where we will not draw
		/// </summary>
		protected int m_iMarginLeft;
		/// <summary>
		/// Top margin inside RenderContext where we will not draw
		/// </summary>
		protected int m_iMarginTop;
		/// <summary>
		/// Right margin inside RenderContext where we will not draw
		/// </summary>
		protected int m_iMarginRight;
		/// <summary>
		/// Bottom margin inside RenderContext where we will not draw
		/// </summary>
		protected int m_iMarginBottom;
		/// <summary>
		/// True if Auxiliary Depth and Stencil Surface should be used
		/// </summary>
		protected bool m_bUseAuxSurface = false;
		/// <summary>
		/// True if RenderContext surfaces should be changed to Render to textures
		/// </summary>
		protected internal bool m_bUseSaveSurface = false;
		/// <summary>
		/// Volatile so a dispose started on another thread is seen by the render loop without a
		/// lock. Runtime-only state is left out of serialization.
		/// </summary>
		[NonSerialized]
		protected volatile bool m_bDisposing = false;
		[NonSerialized]
		protected SharpDX.Vector3 m_eyePosition;
		/// <summary>
		/// WPF can lose the front buffer, for example when the display locks. Present to
		/// m_d3dImageWPF only while this is true.
		/// </summary>
		protected internal bool m_bFrontBufferAvailable = false;
		[NonSerialized]
		protected dynamic m_d3dImageWPF = null; // dynamic: under Mono, which has no PresentationCore, a field of a WPF type makes the engine class unloadable (D3DImageCopy)
		/// <summary>
		/// True if GPU supports reusing each instance of multisampling texture as Render Target
		/// </summary>
		protected internal bool m_bReusingAATextureAsRenderTargetSupported = false;
		/// <summary>
		/// DirectX rendered frame count (Needed to clean up editable texts after certain 
		/// number of frames that they have been disposed after (null/nothing) assignation)
		/// </summary>
		protected uint m_uiFrameCount = 0;

		/// <summary>
		/// Last frame to delete the text textures
		/// </summary>
		protected ulong m_lFrameCountForTextCleanup = 0;

		/// <summary>
		/// Number of engine initialization retries
		/// </summary>
		protected ulong m_lFrameCountFailed = 0;

		/// <summary>
		/// Antialias state
		/// </summary>
		protected AntialiasState m_AntiAliasState = AntialiasState.NotSet;

		/// <summary>
		/// Type of device used in processing (ecompassed) vertex and pixel shaders.
		/// </summary>
		protected DeviceType m_deviceTypeRE = DeviceType.Hardware;

		/// <summary>
		/// Type of device used in processing (ecompassed) vertex and pixel shaders.
		/// </summary>
		protected RendererDeviceType m_rendererDeviceType = RendererDeviceType.NONE;

		/// <summary>
		/// True if we are in WPF Design Mode.
		/// </summary>
		protected bool m_bDesignMode;
		/// <summary>
		/// True if rendering is in WPF
		/// </summary>
		protected bool m_bIsWPFControl;

		/// <summary>
		/// Handles if we are DPI aware
		/// </summary>
		protected bool m_bDpiAware = false;

		/// <summary>
		/// Vendor ID of the GPU used
		/// </summary>
		protected int m_iVendorId = -1;
		/// <summary>
		/// Vendor ID of the Remote Desktop Device
		/// </summary>
		protected int m_iRemoteDeskTopVendorId = -1;
		#endregion protected members end

		#region private members
		private bool m_bUSetHeadlessness = false;
		#endregion private members end
	}
}
