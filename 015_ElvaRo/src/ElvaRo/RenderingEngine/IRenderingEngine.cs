/*
 * Declares the internal contract through which the charting code drives a graphics engine built on
 * SharpDX types. It covers device and frame state, scene and render-target control, pipeline state
 * setters, builders that turn chart geometry into Surface objects, text drawing, hit testing, and
 * updates to keyed resources. Many builders take the target Surface, vertex counts or state
 * objects by ref, so an implementation can replace or grow the caller's objects in place instead
 * of returning new ones. The interface enforces no call order. Because it extends IDisposable,
 * Dispose is part of the contract, and IsDisposing lets callers check for teardown.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting;
using SharpDX;
using SharpDX.Mathematics.Interop;
using System;
using System.Collections.Generic;
using System.IO;

namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// Interface to rendering engine.
    /// </summary>
    internal interface IRenderingEngine : IDisposable
    {
        /// <summary>
        /// Errors and warnings are returned as lists rather than thrown. The interface does not say
        /// whether a returned list is a copy or live engine state, so callers should read it and
        /// not modify it.
        /// </summary>
        List<System.Exception> GetExceptions();
        List<EngineWarning> GetWarnings();

        bool IsBusy();

        /// <summary>
        /// Two forms of the same request, as a pair of corner points or as four raw coordinates. An
        /// implementation must provide both.
        /// </summary>
        void SetZoomRect(PointFloat start, PointFloat end);
        void SetZoomRect(float x1, float y1, float x2, float y2);

        bool ZoomRectEnabled { get; set; }
        /// <summary>
        /// Gets frame number.
        /// </summary>
        uint FrameCount { get; }

        bool IsDeviceLost();

        uint GetMaxMultiSampleLevel();

        void ResetDevice();

        void SetResolution(int width, int height);

        /// <summary>
        /// Besides the returned value, the per-axis factors come back through out parameters. C#
        /// requires every implementation to assign all three on every normal return path.
        /// </summary>
        double GetZoomFactor(out double zoomX, out double zoomY, out double zoomZ);

        RectangleRD GetClippedRectangle(SizeFloat size, double angle, PointFloat start, PointFloat end);

        /// <summary>
        /// The vector and its w component are passed by ref, so the implementation may overwrite
        /// the caller's variables in place as well as returning a float.
        /// </summary>
        float TransformVector(Surface surface, ref Vector3 vector, ref float w);

        /// <summary>
        /// The default index of -1 is fixed at the call site from the declared type. A call through
        /// IRenderingEngine with no index always passes -1, whatever default an implementing class
        /// declares.
        /// </summary>
        RenderTexture GetDepthStencil(int index = -1);
        RenderTexture CaptureBitmap(BitmapAntialiasOptions options);
        /// <summary>
        /// The raw bytes are only usable together with the width, height and pixel format returned
        /// through the out parameters. Interpreting the buffer without all three gives wrong
        /// strides or channel order.
        /// </summary>
        byte[] GetFrameBytes(out int width, out int height, out PixelFormat format);

        int GetSurfaceIndex(Surface surface, int index);

        int AddColor(object key, ColorRD color);

        /// <summary>
        /// Clear defaults depth to 1 and stencil to 0. ClearTarget below takes a colour and stencil
        /// but has no depth parameter.
        /// </summary>
        void Clear(ColorRD color, float depth = 1, int stencil = 0);

        void CopySurface(Surface surface);

        void ClearTarget(ColorRD color, int stencil = 0);

        object LoadTexture(object source);

        /// <summary>
        /// The two overloads differ only in their second parameter, bool vertical or float opacity.
        /// For example, CombineSurfaces(list, true) binds here, while CombineSurfaces(list, 1)
        /// binds to the opacity overload because int converts implicitly to float but not to bool.
        /// Both overloads default dispose to true.
        /// </summary>
        Surface CombineSurfaces(List<Surface> surfaces, bool vertical = false, bool dispose = true);
        Surface CombineSurfaces(List<Surface> surfaces, float opacity, bool dispose = true);

        void CacheTexture(object key);

        /// <summary>
        /// The one-argument overload gives no way to choose whether content is copied. Callers who
        /// need control over that must use this form.
        /// </summary>
        Surface CopyTexture(Surface surface, bool copyContent);
        Surface CopyTexture(Surface surface);

        /// <summary>
        /// Count is passed separately from the points array, so it can cover only a prefix of the
        /// array. The result is one bool per tested point.
        /// </summary>
        bool[] ArePointsInside(PointFloat[] points, int count, RectangleRD clip);

        Surface CreateRenderTarget(float width, float height, float scale);

        /// <summary>
        /// Both the surface and the background are passed by ref, so the implementation may create
        /// or replace either one in the caller's variables.
        /// </summary>
        void RenderDescription(ref Surface surface, ref Surface background, TextAlignment alignment, bool visible, Vector3 position, Vector3 size, int color, FontStyle fontStyle, int fontSize, HAlign horizontalAlign, int margin, TextVerticalAlignment verticalAlign);

        /// <summary>
        /// The data, index and vertex arrays are passed by ref and can be reassigned by the
        /// implementation. Callers should use their variables after the call rather than any
        /// earlier copies. VertexElement is the type nested in RenderingEngineBase.
        /// </summary>
        SurfaceResource InsertSurfacePart(ref byte[] data, string name, ref int[] indices, ref RenderingEngineBase.VertexElement[] vertices, bool update);

        /// <summary>
        /// This overload takes separate per-vertex arrays (positions, normals, colours, texture
        /// coordinates) plus a texture, instead of a packed byte buffer.
        /// </summary>
        SurfaceResource InsertSurfacePart(Vector3[] positions, Vector3[] normals, int[] indices, int[] colors, Vector2[] textureCoordinates, RenderTexture texture);

        /// <summary>
        /// The three coordinate arrays are created by the implementation and handed back as out
        /// parameters, so callers need not preallocate them.
        /// </summary>
        void GetBufferValues(object id, Matrix transform, out float[] x, out float[] y, out float[] z);

        void UpdateSurfaceResource(SurfaceResource resource);

        void InitBuffers(SurfaceResource resource, int[] indices);

        void ApplyTexture(SurfaceResource resource, RenderTexture texture);

        int Power(int value, int exponent);

        int PowerOfTwo(int value, int minimum);

        Surface CreateGradientSurface(float size, int startColor, int endColor);

        Surface CreateLinearGradient(float width, float height, float angle, int startColor, int endColor);

        Surface CreateGradientRectangle(float width, float height, int startColor, int endColor);
        /// <summary>
        /// Stride is passed separately from width, so the row pitch of the data does not have to
        /// equal the pixel width.
        /// </summary>
        Size2D GetTextureSize(byte[] data, int width, int height, int stride);

        /// <summary>
        /// Three overloads share this name and all return an int. The source can be a bool mask
        /// with a colour and bounds, a raw byte buffer with dimensions, or a texture with an index.
        /// </summary>
        int ConvertToIndices(bool[] mask, ColorRD color, RectangleRD bounds);

        int ConvertToIndices(byte[] data, int width, int height);

        int ConvertToIndices(RenderTexture texture, int index);

        void BeginDraw();

        void EndScene(int flags);

        void ToggleDepthStencil();

        void DisableDepthStencil();

        void EnableDepthStencil();

        bool CanPlayVideo();
        void SetEffect(string name);

        void DrawPie(object item);

        void SetColorParameter(string name, int color);

        /// <summary>
        /// These overloads are picked by argument type. A float argument binds to the float
        /// overload, because a non-generic candidate wins a tie with the generic one.
        /// </summary>
        void SetParameter(string name, SharpDX.Matrix value);
        void SetParameter(string name, Vector3 value);
        void SetParameter(string name, bool value);
        void SetParameter(string name, int value);
        void SetParameter(string name, float value);
        void SetParameter(string name, Color4 value);
        /// <summary>
        /// The generic overload only catches value types that no exact overload matches. For
        /// example, SetParameter("k", 2.0) passes a double, which has no implicit conversion to
        /// float, so it binds here with a = double.
        /// </summary>
        void SetParameter<a>(string name, a value) where a : struct;

        void SetScreenWidth(Surface surface, float width);
        void SetScreenHeight(Surface surface, float height);
        /// <summary>
        /// These four events use plain EventHandler, so subscribers receive only the sender and
        /// EventArgs, with no detail about which bitmap or size was involved.
        /// </summary>
        event EventHandler ComboBitmapHasExeededEvent;
        event EventHandler RotatedBitmapHasExeededEvent;
        event EventHandler DataGridBitmapHasExeededEvent;
        event EventHandler DataGridBitmapIsBackEvent;
        void Present();

        void ResetStates();
        void FlushBatches();

        /// <summary>
        /// ReleaseResource, DisposeResource and FreeResource take the resource by ref, so the
        /// implementation can clear or replace the caller's reference. RegisterResource takes it by
        /// value and cannot.
        /// </summary>
        void ReleaseResource(ref object resource);
        void DisposeResource(ref object resource);
        void RegisterResource(object resource);
        void SetFrameIndex(int index);
        void FreeResource(ref object resource);

        void DrawCheckBox(int x, int y, int width, int height, bool isChecked, ColorRD foreColor, ColorRD backColor, CheckmarkStyle style);
        bool IsSurfaceValid(Surface surface);
        void DrawSurface(Surface surface);
        void DrawObject(object item);

        void DrawTriangleStrip(SurfaceResource first, SurfaceResource second, bool useDepth, bool wireframe, Axis axis, AxisPosition axisPosition, ColorRD color);

        void DrawLabels(PointFloat[] positions, float fontSize, FontStyle fontStyle, int fontWeight, HAlign horizontalAlign, int color, VAlign verticalAlign);
        void FillRectangle(RectangleRD rectangle, ColorRD color);
        /// <summary>
        /// DrawTextBox and DrawLabelBox return the rectangle they produce, so callers can use the
        /// drawn bounds without measuring again.
        /// </summary>
        RectangleRD DrawTextBox(RectangleRD bounds, PointFloat origin, double angle, TextAnchor anchor, float borderWidth, ColorRD fillColor, ColorRD borderColor);
        RectangleRD DrawLabelBox(PointFloat position, PointFloat offset, SizeFloat size, ColorRD fillColor, ColorRD textColor, FillStyle fillStyle, double angle, TextAnchor anchor, float borderWidth, ColorRD borderColor, ColorRD shadowColor);

        void DrawText(TextRenderItem item);
        /// <summary>
        /// This overload reports its result through the ref bounds argument rather than a return
        /// value. The caller must pass an initialised rectangle, which the implementation may
        /// overwrite.
        /// </summary>
        void DrawText(string text, PointFloat position, PointFloat offset, FontSurface font, ColorRD color, double angle, ref RectangleRD bounds);

        /// <summary>
        /// Both list-drawing methods default immediate to false. Callers that need the texts drawn
        /// right away must pass true explicitly.
        /// </summary>
        void DrawTexts(List<TextRenderItem> items, bool immediate = false);
        void DrawTextsBatched(List<TextRenderItem> items, bool immediate = false);


        /// <summary>
        /// The two DrawBorder overloads differ in how the shape is given: a position, offset and
        /// size, or an outer and inner rectangle. Both return a bool.
        /// </summary>
        bool DrawBorder(PointFloat position, PointFloat offset, SizeFloat size, int width, LineStyle style, int color, int secondColor, ColorRD fillColor, double angle, float thickness);
        bool DrawBorder(RectangleRD outer, RectangleRD inner, int width, LineStyle style, int color, int secondColor, ColorRD fillColor, double angle, float thickness);
        void DrawHitTestText(string text, PointFloat position, FontSurface font, ColorRD color, FontHitTestSetting horizontal, FontHitTestSetting vertical);

        void RenderScreenshot(int x, int y, int width, int height, int quality);
        /// <summary>
        /// The shorter overload has no includeBackground or flip arguments, so its behaviour for
        /// those is whatever the implementation chooses.
        /// </summary>
        void RenderScreenshot(int x, int y, int width, int height, int quality, bool includeBackground, bool flip);

        /// <summary>
        /// The bool return and the ref result work together: the rectangle comes back through
        /// result, and the return value reports the outcome.
        /// </summary>
        bool CalculateIntRectangle(int x, int y, int width, int height, int margin, ref RectangleRD result);

        void SetVideo(Surface surface);

        void SetHatch(Surface surface);

        void SetGradientStops(float[] offsets, int[] color);
        void LockRenderTarget(Size2D size, bool exact);

        bool SetRenderTarget(object target, object depth, int width, int height);

        bool AddRenderTarget(Surface surface);

        /// <summary>
        /// AddRenderTarget has three forms: a surface alone, a key with a surface and index, or a
        /// key with a pixel size. All report the outcome as a bool.
        /// </summary>
        bool AddRenderTarget(object key, Surface surface, int index);

        bool AddRenderTarget(object key, PixelSize size);

        void SetVolatileRendering(bool isVolatile);

        void DrawLines();

        void ResetDrawStates();

        /// <summary>
        /// Inverse defaults to false, so a call with only includeProjection gets the non-inverted
        /// matrices.
        /// </summary>
        ViewMatrices GetViewMatrices(bool includeProjection, bool inverse = false);

        void CopySceneToTexture(int width, int height);

        void RenderLighting();

        void GetModelTransform(Surface surface, ref Matrix transform);

        ColorBitmap GetColorBitmap();
        bool HasColorBitmap();
        /// <summary>
        /// Lazy&lt;uint&gt; defers producing the value until Value is first read. Callers that
        /// never read it do not trigger the work.
        /// </summary>
        Lazy<uint> GetAdapterMemory();
        PixelSize GetSize(object item);
        RectangleRD GetViewport();
        /// <summary>
        /// The device and context are returned as object, so callers must cast them to the concrete
        /// graphics types they expect.
        /// </summary>
        object GetDevice();
        object GetContext();
        /// <summary>
        /// The result is a SharpDX.Result value, not a bool, so callers check its code instead of
        /// testing truth.
        /// </summary>
        SharpDX.Result TestCooperativeLevel();
        int GetAdapterIndex();
        /// <summary>
        /// The depth value comes back as an out parameter next to the bool, so it is assigned even
        /// when the method returns false.
        /// </summary>
        bool BeginSurfaceScene(Surface surface, out float depth);
        bool BeginScene();

        BackgroundTexture GetBackgroundTexture();

        int Render();

        /// <summary>
        /// The getter returns a plain int. The matching setters further down take a TextureAddress,
        /// a TextureFilter or an int for the same stage and state pair.
        /// </summary>
        int GetSamplerState(int stage, SamplerState state);

        PointInt GetPixelPosition(object position);

        int GetMaxTextureHeight();

        bool MeasureText(object text, FontFlags flags);

        /// <summary>
        /// All three surfaces are out parameters created by the implementation. The caller receives
        /// new objects rather than filling existing ones.
        /// </summary>
        void CopyFrameBuffer(int x, int y, int width, int height, bool includeDepth, out Surface colorSurface, out Surface depthSurface, out Surface stencilSurface);
        void CopyFrameBufferPart(int index, PixelSize size, ref Surface target);
        /// <summary>
        /// Surface and vertexCount are ref in all four builders. BuildBox, BuildPrism and
        /// BuildPoint also take vertexCount, which lets a caller run them in sequence on one
        /// surface and keep a running count. BuildMesh has no count parameter.
        /// </summary>
        void BuildBox(ref Surface surface, ref int vertexCount, ref Vector3 center, ref Vector3 size, ref Vector3 rotation, ref Vector3 scale, ref Vector3 offset, bool solid);
        void BuildPrism(ref Surface surface, ref int vertexCount, ref Vector3 center, ref Vector3 size, ref Vector3 rotation, ref Vector3 scale, ref Vector3 offset, bool solid);
        void BuildPoint(ref Surface surface, ref int vertexCount, ref Vector3 position, int color);
        void BuildMesh(ref Surface surface, int rows, int columns, MeshOptions options);

        /// <summary>
        /// The values array is passed by ref, so the implementation can allocate or resize it.
        /// Callers should read results from their variable after the call.
        /// </summary>
        void ReadFrameBuffer(Surface source, int x, int y, int width, bool flipX, bool flipY, ref float[] values);

        /// <summary>
        /// Unlike ReadFrameBuffer, this form also takes a count and an input array next to the ref
        /// output array.
        /// </summary>
        void ReadFrameBufferRegion(Surface source, int x, int y, int width, bool flipX, bool flipY, int count, float[] input, ref float[] values);

        bool LockFrameBuffer();

        bool IsRectangleVisible(Surface surface);

        bool IsRectangleVisibleShifted(Surface surface);

        bool IsDeviceReady();

        /// <summary>
        /// Hit testing returns a float and also passes back the hit point and distance as out
        /// parameters. The ray is passed by ref and may be modified.
        /// </summary>
        float HitTestSurface(bool exact, Vector3 position, Surface surface, ref Ray ray, Vector3 direction, out Vector3 hitPoint, out float distance);
        bool HitTestRectangle(Surface surface, float x, float y);

        /// <summary>
        /// This form compares current and previous vertex arrays, and the interpolate flag is the
        /// last parameter.
        /// </summary>
        bool HitTestRectangleMoved(Surface surface, float x, float y, Ray ray, Vector3[] current, Vector3[] previous, out float distance, out Vector3 hitPoint, bool interpolate);
        /// <summary>
        /// The distance, row and column are all out parameters, so the implementation must assign
        /// each of them on every return.
        /// </summary>
        void HitTestSubsurfaces(Surface surface, int rows, int columns, Ray ray, int subdivision, out float distance, out int row, out int column);

        bool HitTestSlope(Surface surface, float x, float y, float tolerance, out int index);

        bool HasSurfaceResource(int id);

        /// <summary>
        /// HitTestResource takes a Size2D key, the same kind of key used by the SetResource methods
        /// near the end of this interface.
        /// </summary>
        bool HitTestResource(Size2D key, float x, float y, Ray ray, Vector3[] vertices, Vector3[] normals, out float distance, bool exact);
        bool HitTestSurfaceResource(SurfaceResource resource, float x, float y, Ray ray, out float distance, out SurfaceResource hitResource);

        // Checks if the we have a rendered image.
        bool HasRenderedImage { get; }

        bool IsRendering();
        bool IsInitialized();
        bool IsFallbackMode();

        // Is the rendering engine currently being disposed?
        bool IsDisposing { get; }

        /// <summary>
        /// The params int[] lets callers pass any number of integer arguments, or none, without
        /// building an array themselves.
        /// </summary>
        object QueryAttribute(EffectFlags flags, params int[] arguments);

        Surface CreateRectangle(PointFloat position, SizeFloat size, FillDirection direction, ColorRD color);

        // Sets headless mode on or off
        bool HeadlessMode { get; set; }
        /// <summary>
        /// ServiceMode is read-only here, unlike HeadlessMode, which callers can also set.
        /// </summary>
        bool ServiceMode { get; }
        void RenderPointCloud(ref Surface surface, PointFloat3DWithIndex[] points, object settings, ColorRD color, bool closed, bool update);
        double FPS { get; }
        bool IsQLAASupported { get; }
        /// <summary>
        /// QLAA can be set, and IsQLAASupported reports support separately. The interface does not
        /// stop a caller setting QLAA when it is unsupported.
        /// </summary>
        bool QLAA { get; set; }
        /// <summary>
        /// The points, bounds and surface are all ref, so one call can return the computed outline,
        /// its bounds and the built surface in the caller's variables.
        /// </summary>
        void RenderArc(PointFloat center, double radius, double innerRadius, double startAngle, double endAngle, double thickness, ColorRD fillColor, ColorRD borderColor, double borderWidth, bool closed, FontStyle fontStyle, int segments, ref PointFloat[] points, ref RectangleRD bounds, ref Surface surface);

        Surface CreateRings(float innerRadius, float outerRadius, float height, float count, Vector3 position, ColorRD color);
        Surface CreateLabelSurface(RectangleRD bounds, bool visible, float fontSize, FontStyle fontStyle, int fontWeight, HAlign horizontalAlign, int color, VAlign verticalAlign);
        Surface CreateSphere(float radiusX, float radiusY, float radiusZ, Vector3 position, ColorRD color);

        Surface CreateArrow(PointFloat origin, PointFloat[] points, ColorRD color, bool filled);

        void RenderTube(PointFloat center, double radius, double innerRadius, double startAngle, double endAngle, double thickness, ColorRD fillColor, ColorRD borderColor, double borderWidth, ref PointFloat[] points, ref RectangleRD bounds, ref Surface surface);

        Surface CreateCylinder(float radius, float height, int segments, Vector3 position, ColorRD color, bool closed);

        /// <summary>
        /// This overload places the cylinder with a full transform matrix instead of a position,
        /// and it has no closed flag.
        /// </summary>
        Surface CreateCylinder(float radius, float height, int segments, Matrix transform, ColorRD color);
        void RenderRectangleShape(PointFloat start, PointFloat end, float width, float height, float depth, ColorRD fillColor, ColorRD borderColor, ColorRD shadowColor, ref Surface surface);
        Surface CreateCone(float radius, float height, int segments, Vector3 position, ColorRD color);
        void RenderSector(PointFloat center, double radius, double startAngle, double endAngle, float innerRadius, float height, ColorRD fillColor, ColorRD borderColor, float borderWidth, ref Surface surface);

        Surface CreateWaveform(Surface source, ColorRD color, double amplitude);

        void ExtrudePolygon(ref Surface surface, ShapePoint[] points, float depth, float offset, bool closed, bool smooth, ColorRD fillColor, ColorRD borderColor, ref Surface outline);
        /// <summary>
        /// The out parameters return the bar, outline and label surfaces and the vertex count. The
        /// six ref state objects, the counter and the changed flag carry caller-owned state that an
        /// implementation may read and replace between calls.
        /// </summary>
        void RenderBars(double width, double depth, bool stacked, int count, float spacing, float offset, int rows, int columns, out Surface bars, out Surface outlines, out Surface labels, int seriesIndex, int seriesCount, out int vertexCount, bool horizontal, BarAlignment alignment, GridDirection direction, AxisLayoutStrategy layout, AxisScale scale, bool useLighting, bool showBorders, bool visible, int markerCount, SurfaceMarker[][] markers, ref object firstState, ref object secondState, ref object thirdState, ref object fourthState, ref object fifthState, ref object sixthState, ref int counter, ref bool changed);
        /// <summary>
        /// The counts, indices and range bounds are ref and may be rebuilt. The previous grid comes
        /// back as an out value next to the returned grid.
        /// </summary>
        SurfaceMarkerGrid RenderPoints3D(int rows, int columns, int size, GridDirection direction, bool clip, int maxCount, ref int[][] counts, ref int[,] indices, ref float minimum, ref float maximum, out SurfaceMarkerGrid previous);
        void RenderLine(PointFloat[] points, float width, FontStyle fontStyle, int fontWeight, HAlign horizontalAlign, VAlign verticalAlign, int color, LineJoinStyle startStyle, float startSize, LineJoinStyle endStyle, float endSize, float thickness, ref Surface line, ref Surface startCap, ref Surface endCap);

        List<Surface> CreateScaleTexts(ShapePoint[] points, bool showMajor, bool showMinor, bool showTitle, float fontSize, FontStyle fontStyle, int fontWeight, HAlign horizontalAlign, VAlign verticalAlign, int color, float titleFontSize, FontStyle titleFontStyle, int titleFontWeight, HAlign titleHorizontalAlign, VAlign titleVerticalAlign, int titleColor, int count);
        /// <summary>
        /// There are five CreateScaleTexts overloads that differ in parameter lists, not just
        /// return types. The 305 and 307 forms differ only by the int[] indices argument.
        /// </summary>
        Size2I CreateScaleTexts(Size2I size, ref Surface surface, PointFloat[] points, bool visible, float fontSize, FontStyle fontStyle, int fontWeight, HAlign horizontalAlign, int color, VAlign verticalAlign, bool rotate, bool clip, int[] indices, bool update);
        void CreateScaleTexts(ref Surface surface, PointFloat[] points, bool visible, float fontSize, FontStyle fontStyle, int fontWeight, HAlign horizontalAlign, int color, VAlign verticalAlign, bool rotate, bool clip, float[] angles);
        Size2I CreateScaleTexts(Size2I size, ref Surface surface, PointFloat[] points, bool visible, float fontSize, FontStyle fontStyle, int fontWeight, HAlign horizontalAlign, int color, VAlign verticalAlign, bool rotate, bool clip, bool update);
        Surface CreateScaleTexts(PointFloat[] points, bool visible, float fontSize, FontStyle fontStyle, int fontWeight, HAlign horizontalAlign, int color, VAlign verticalAlign, bool rotate, bool clip, bool update);
        Surface CreateTexts(int count, PointFloat[] points, bool visible, float fontSize, FontStyle fontStyle, HAlign horizontalAlign, int color, VAlign verticalAlign, bool rotate, bool clip);

        void DrawScaleTexts(ref Surface surface, PointFloat[] points, float[] values, float fontSize, FontStyle fontStyle, int fontWeight, HAlign horizontalAlign, int color);

        void RenderTriangles();

        void RenderPolygon(ref Surface surface, Vector3[] points, bool closed, float width, ShadingMode shading, FontStyle fontStyle, int fontWeight, HAlign horizontalAlign, ColorRD color, VAlign verticalAlign);

        Surface CreatePolygons(Vector3[] points, bool closed, float width, ShadingMode shading, FontStyle fontStyle, int fontWeight, HAlign horizontalAlign, ColorRD color, VAlign verticalAlign);

        /// <summary>
        /// CreatePolygons takes a single ColorRD or an array of them, and C# picks the form from
        /// the static type of that argument.
        /// </summary>
        Surface CreatePolygons(Vector3[] points, bool closed, float width, ShadingMode shading, FontStyle fontStyle, int fontWeight, HAlign horizontalAlign, ColorRD[] colors, VAlign verticalAlign);

        void RenderShape(double radius, double height, int segments, bool smooth, LineStyle style, int rows, int columns, RenderTexture texture, int color, int count, RenderingEngineBase.VertexElement vertex, Vector3 position, ref int vertexCount, ref Surface surface);
        Surface CreateTextSurface(PointFloat[] points, float fontSize, float width, float height, float angle, FontVerticality verticality, FontAlignment alignment, FillStyle fillStyle, ColorRD textColor, ColorRD fillColor, ColorRD borderColor, ColorRD shadowColor, int[] indices);

        Surface CreateCapsule(float radius, float height, float capHeight, int segments, int rings, double startAngle, double endAngle, Vector3 position, ColorRD color, out Vector3 top, out Vector3 bottom, out Vector3 center);
        Surface CreateCapsuleSegment(float radius, float topRadius, float height, float capHeight, int segments, int rings, double startAngle, double endAngle, Vector3 position, ColorRD color, out Vector3 top, out Vector3 bottom, out Vector3 center);

        Surface CreatePolygon(PointFloat[] points, ColorRD[] color);
        Surface CreatePointMesh(PointFloat3DWithIndex[] points, ColorRD color, int size);
        Surface CreatePointMesh(PointFloat3DWithIndex[] points, ColorRD[] colors, int size);
        /// <summary>
        /// Unlike the two value-returning CreatePointMesh overloads, this form writes into a ref
        /// surface and takes an update flag.
        /// </summary>
        void CreatePointMesh(ref Surface surface, Vector3[] positions, int[] indices, Vector2[] textureCoordinates, Vector3[] normals, MeshOptions options, bool update);

        Surface CreateMesh(PointDouble3D[] points, int count, RenderingEngineBase.VertexElement vertex, out Surface outline);

        Surface CreateDisc(float innerRadius, float outerRadius, float height, Vector3 position, ColorRD color, bool closed);

        void RenderRectangle(PointFloat start, PointFloat end, float width, float height, float depth, ColorRD fillColor, ColorRD borderColor, ref Surface surface);
        void RenderRectangle(RectangleRD bounds, double angle, ColorRD fillColor, ColorRD borderColor, ref Surface surface);

        Surface CreateStockSurface(StockSeriesPointCoordinates[] points, ColorRD bodyUpColor, ColorRD bodyDownColor, ColorRD wickUpColor, ColorRD wickDownColor, StockStyle style, StockStyle secondStyle);

        Surface CreateBar(RectangleRD bounds, double angle, ColorRD color);

        /// <summary>
        /// This method both takes the surface by ref and returns a Surface. keepContent defaults to
        /// false when omitted through this interface.
        /// </summary>
        Surface UpdateSurfaceRegion(ref Surface surface, int index, float x, float y, float width, float height, bool flipX, bool flipY, bool keepContent = false);

        Surface CreateLegendShapes(RectangleRD[] shapes, ColorRD color, ColorRD borderColor, FillStyle fillStyle, float borderWidth, ColorRD shadowColor);

        Surface CreateTorus(float radius, float tubeRadius, float height, int segments, int rings, Vector3 position, ColorRD color);

        Surface CreateDiamond(PointFloat center, float width, float height, DiamondStyle style, ColorRD color);

        /// <summary>
        /// Colors defaults to null and target to PointColoringTarget.Off, so callers that omit both
        /// request no point colouring.
        /// </summary>
        void RenderPieTexts(ref Surface surface, PointFloat[] points, MeshOptions options, bool visible, bool clip, int[] colors = null, PointColoringTarget target = PointColoringTarget.Off);
        /// <summary>
        /// The state objects, the index counters, the positions, indices and size are all ref. They
        /// are caller-owned values that an implementation may update across repeated calls.
        /// </summary>
        void RenderSurfaceGrid(ref Surface surface, ref Surface outline, RenderingEngineBase.MeshData mesh, int count, ColorRD color, RenderTexture texture, int textureIndex, bool useTexture, bool useLighting, int rows, int columns, ref Vector3[][] positions, ref int[] indices, Vector2[][] textureCoordinates, int vertexCount, bool wireframe, ref int firstIndex, ref int secondIndex, ref int thirdIndex, ref int fourthIndex, bool showFill, bool showWireframe, bool showContours, bool showLabels, bool fastMode, bool update, ref object firstState, ref object secondState, ref PixelSize size, float[,] values);

        void UpdateVertexBuffer(int rows, int columns, ref Surface surface, ref Vector3[][] positions, ref int[] indices, ShadingMode shading, int segments, float radius, FontStyle fontStyle, int color, Vector3 offset, bool useLighting, bool update, float[,] values);

        /// <summary>
        /// BaseLevel defaults to 0 when omitted in a call through this interface.
        /// </summary>
        void RenderPolygonMesh(ref Surface surface, int count, List<Vector3[]> rows, int columns, double scale, Vector3 offset, double baseLevel = 0);

        /// <summary>
        /// Surface, wireframe and contours are three ref outputs. The positions, normals and
        /// coloured data grids are also ref and may be replaced by the implementation.
        /// </summary>
        void RenderMesh(ref Surface surface, ref Surface wireframe, ref Surface contours, RenderingEngineBase.MeshData mesh, MeshBuildMode mode, bool useLighting, bool update, int count, float width, FontStyle fontStyle, int color, Vector3 offset, ShadingMode shading, int rows, int columns, ref Vector3[][] positions, ref Vector3[][] normals, ref RenderingDefinitions.PointDouble3DColored[,] data, double level, ColorRD levelColor, bool showWireframe, bool showContours, ref object firstState, ref object secondState, ref PixelSize size);
        /// <summary>
        /// The RenderPolyline overloads differ only in how colour is given: one ColorRD, an array
        /// of ColorRD, or a packed int.
        /// </summary>
        void RenderPolyline(ref Surface surface, PointFloat[] points, ColorRD color, bool closed);
        void RenderPolyline(ref Surface surface, PointFloat[] points, ColorRD[] color, bool closed);
        void RenderPolyline(ref Surface surface, PointFloat[] points, int color, bool closed);
        void RenderLineStrip(ref Surface surface, PointFloat[] points, int color);
        void RenderLineList(ref Surface surface, PointFloat[] points, int color);
        /// <summary>
        /// This overload takes 3-D points. The one above takes 2-D PointFloat values.
        /// </summary>
        void RenderLineList(ref Surface surface, PointFloat3D[] points, int color);
        Surface CreateNormals(RenderingDefinitions.PointFloat3DNormal[] vertices, RenderingDefinitions.PointFloat3DNormal[] normals);
        /// <summary>
        /// MeasureString and MeasureStringBounds take the same arguments and both return a
        /// RectangleRD.
        /// </summary>
        RectangleRD MeasureString(string text, FontSurface font);
        RectangleRD MeasureStringBounds(string text, FontSurface font);
        bool HitTestDataGrid(object grid, ref Ray ray, out float distance);
        int GetDrawCallCount();
        void SetSurfaceOffset(Surface surface, float x, float y);
        void SetWireframe(bool enabled);

        void RenderLegendShape(int x, int y);
        Surface RenderTubes(SurfaceMarker[][] markers, int rows, int columns, AxisScale scale, ColorRD color, float width, FontStyle fontStyle, int fontWeight, HAlign horizontalAlign);
        void SetViewportSize(int width, int height, bool force);
        PointFloat[] ReorderPolygonPoints(PointFloat[] points);
        /// <summary>
        /// Subscribers must match the RenderEventHandler delegate nested in RenderingEngineBase,
        /// not plain EventHandler.
        /// </summary>
        event RenderingEngineBase.RenderEventHandler RenderingEvent;
        bool CheckFormatSupport(int width, int height, bool renderTarget);
        bool IsHardwareAccelerated();
        /// <summary>
        /// The handle is passed by ref so the implementation can write the generated value back to
        /// the caller.
        /// </summary>
        void GenerateBackgroundTexture(ref uint handle);
        void SetClipping(bool enabled);
        /// <summary>
        /// The plane is a SharpDX interop RawVector4, which the SharpDX.Mathematics.Interop using
        /// brings in.
        /// </summary>
        void SetClipPlane(int index, RawVector4 plane);
        void SetScissorRectangle(RectangleRD rectangle);
        void SetCamera(object camera);
        void SetColorBitmap(ColorBitmap bitmap);
        void SetAlphaBlending(bool enabled);
        void SetLights(ElvaRo.WPF.Charting.RDLight3DList lights, Vector3 position);
        void SetVertexFormat(RenderingEngineBase.VertexElement vertex);
        void SetCullMode(int mode);

        void SetEngineFlag(EngineFlag flag, bool value);

        void SetEngineFlag(EngineFlag flag, int value);

        void SetEngineFlag(EngineFlag flag, float value);

        /// <summary>
        /// As with SetParameter, the non-generic overloads win exact matches: SetEngineFlag(f,
        /// true) binds to the bool form and 2.5f binds to the float form. SetEngineFlag(f, 2.5)
        /// passes a double and binds here, with a = double meeting both the struct and IConvertible
        /// constraints.
        /// </summary>
        void SetEngineFlag<a>(EngineFlag flag, a value) where a : struct, IConvertible;

        void SetSamplerState(int stage, SamplerState state, TextureAddress address);
        /// <summary>
        /// Value is passed by ref so the implementation can write an updated value back. Reset
        /// defaults to false.
        /// </summary>
        void UpdateIndex(int index, ref int value, bool reset = false);
        void SetSamplerState(int stage, SamplerState state, TextureFilter filter);

        void SetSamplerState(int stage, SamplerState state, int value);

        void SetSamplerFiltering(bool enabled);
        void SetRenderState(int state, int value);

        /// <summary>
        /// Offset and count select a slice of the data array to send to the given register.
        /// </summary>
        void SetShaderData(int register, byte[] data, int offset, int count);

        void SetTransform(TransformKind kind, Matrix transform);

        /// <summary>
        /// SetViewMatrix takes only a matrix. SetTransform takes a TransformKind that says which
        /// transform the matrix sets.
        /// </summary>
        void SetViewMatrix(Matrix view);

        void OptimizeBitmap(object bitmap);
        void SetDepthWrite(bool enabled);
        Surface MergeSurfaces(List<Surface> surfaces, float opacity);
        Surface ScaleSurface(Surface surface, float scaleX, float scaleY);
        void SetLighting(bool enabled);
        bool IsLightingEnabled();
        object ApplyFontTexture(object font, Surface texture, bool update);
        object ApplyFontTextureColor(object font, Surface texture, bool update);
        /// <summary>
        /// This variant adds an out count on top of the arguments of ApplyFontTexture, so the
        /// implementation must assign count on every return.
        /// </summary>
        object ApplyFontTextureCounted(object font, Surface texture, bool update, out int count);
        bool SupportsShaders();
        bool IsFormatSupported(int format, int usage, int type);
        void UpdateGridIndices(object grid, int[][] counts, int rows, int columns, bool clear, int[,] indices);
        void GetVertexCount(Surface surface, out int count, int rows, int columns);

        /// <summary>
        /// Both surface arrays are passed by ref, so the implementation may replace either array in
        /// the caller's variables.
        /// </summary>
        void ClearSurfaces(ref Surface[] source, ref Surface[] target);
        void GetSurfaceVertices(Surface surface, ref Matrix transform, ref Vector3[] vertices, ref Vector3[] normals);
        void RenderSurfaceLayers(ref Surface fill, ref Surface wireframe, ref Surface contours, ref object firstState, ref object secondState, ref float[] values, ref PixelSize size, ref float[,] grid, int rows, int columns, int count, bool showFill, bool showWireframe, bool showContours, bool update);
        void UpdateGridValues(object grid, int rows, int columns, bool clear, ref double[][] values, ref float[,] output);
        void SetResourceOpacity(Size2D key, float opacity);
        void SetResourceData(Size2D key, byte[] data, int width, int height, int stride);
        void SetResourceColor(Size2D key, int color);
        void SetResourcePosition(Size2D key, float x, float y, float z);
        void SetResourceScale(Size2D key, float x, float y, float z);
        void SetResourceBounds(Size2D key, float minX, float minY, float minZ, float maxX, float maxY, float maxZ);
        void SetResourceRotation(Size2D key, float x, float y, float z, float centerX, float centerY, float centerZ);
        void SetResourceTransform(Size2D key, float x, float y, float z, float rotationX, float rotationY, float rotationZ, bool relative);
        void SetResourceFlags(Size2D key, bool enabled, int first, int second, int third, int fourth, int fifth);
        void SetResourceRayFunction(Size2D key, RayFunction function);
        void SetResourceLineWidth(Size2D key, float width);
        bool SupportsInstancing();
        bool SupportsFloatTextures();
        void SetSurfacePosition(Surface surface, Vector3 position);
        bool SupportsMultipleRenderTargets();
        void SetViewport(int x, int y, int width, int height);
        void SetDepthBias(float bias, float slopeScale, bool enabled);
        void SetClipRectangle(RectangleRD rectangle, bool enabled);
        /// <summary>
        /// PushClipRectangle and PopClipRectangle are named as a pair, but the interface itself
        /// does not enforce balanced calls.
        /// </summary>
        void PushClipRectangle(RectangleRD rectangle);
        void PopClipRectangle();
        /// <summary>
        /// The format is a plain int and the output goes to a caller-supplied System.IO.Stream. The
        /// interface does not say who closes the stream.
        /// </summary>
        void SaveToStream(int format, Stream stream);
        Size2I GetSurfaceSize(Surface surface);
        /// <summary>
        /// Create takes the data plus four colour values. Update takes only new data for an
        /// existing surface passed by ref.
        /// </summary>
        void CreateIntensitySurface(ref Surface surface, double[,] data, uint minColor, uint maxColor, uint lowColor, uint highColor);
        void UpdateIntensitySurface(ref Surface surface, double[,] data);
        void CreateCircleSurface(ref Surface surface, PointFloat center, float radius, float width, float height, float angle);
        void SetVSync(bool enabled);
        RectangleRD AlignRectangle(RectangleRD rectangle);
        void SetPalette(ColorRD[] colors, float[][] values);
        /// <summary>
        /// BuildContours writes into a ref surface using jagged and multidimensional arrays of
        /// data, levels and values. RenderContours then takes a surface with the same
        /// ContourOptions type.
        /// </summary>
        void BuildContours(ref Surface surface, double[][,] data, float[][][] levels, double[][][,] values, ContourOptions options);
        void RenderContours(Surface surface, ContourOptions options, int count);
        void ReleaseCache();
        /// <summary>
        /// The inputs come as several lists plus a count, and the final image is returned through
        /// the ref result surface.
        /// </summary>
        void RenderHeatMaps(List<double[,]> data, List<ColorRD> colors, List<double[]> levels, List<ContourLabel[]> labels, List<RectangleRD> bounds, List<Surface> surfaces, ColorRD background, Surface mask, ref Surface result, int count);
    }
}
