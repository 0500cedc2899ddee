/*
 * Declares the internal contract for a rendering engine: a disposable interface whose members
 * create, update, draw, query and release geometry, textures, volumes, text and device resources.
 * Drawable objects travel through it as jjksk values, models as jjksp and volumes as jjksz.
 * Methods that rebuild an object take it by ref so the implementation can hand back a replacement,
 * and many queries return extra results through out parameters. Device, context, buffers and
 * shaders cross the boundary typed as object, while positions, matrices, rays and colors use
 * SharpDX math types. The interface itself holds no state and fixes no call order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// Internal, so only code in this assembly can implement or call it. Inheriting IDisposable
    /// makes every implementer supply Dispose and lets callers scope an engine with a using
    /// statement.
    /// </summary>
    internal interface IRenderingEngine: IDisposable
    {
        //Messages
        List<Exception> GetErrors();
        /// <summary>
        /// The warning type is fully qualified from the ElvaRo.WPF.ChartingMVVM namespace, which is
        /// not imported by this file's using directives.
        /// </summary>
        List<ElvaRo.WPF.ChartingMVVM.EngineWarning> GetWarnings();
        bool IsRenderingThreadRunning();
        void ResetCameraCoordinates(PointFloat center, PointFloat dimension);
        /// <summary>
        /// This overload takes the four bounds as separate floats, so callers holding raw values
        /// need not build PointFloat structs first.
        /// </summary>
        void ResetCameraCoordinates(float xStart, float xEnd, float yStart, float yEnd);
        /// <summary>
        /// Has both a getter and a setter, unlike FrameCount below, which callers can only read.
        /// </summary>
        bool ZoomRectEnabled { get; set; }
        uint FrameCount { get; }

        //Rendering
        bool BeginDraw();
        uint ForceRequestRendering();
        void Clear();
        void ClearColor(int gameStateType, int colorType);
        /// <summary>
        /// Returns a double and also three out doubles. The language requires an implementation to
        /// assign all three before it returns normally, so callers can read them without
        /// initializing them first.
        /// </summary>
        double GetCameraRotation(out double pitchY, out double rollZ, out double yawX);
        RectangleRD GetCameraViewRange(SizeFloat contentSize, double camDistance, PointFloat camCoordinatesStart, PointFloat camCoordinatesEnd);
        /// <summary>
        /// world and availableHeightValue are passed by ref, so callers must pass assignable
        /// variables. The implementation may read and overwrite both, and the Vector3 is not copied
        /// on the way in.
        /// </summary>
        float GetObjectDepth(jjksk renderObject, ref SharpDX.Vector3 world, ref float availableHeightValue);
        /// <summary>
        /// The default of -1 for cameraId is compiled into each call site that calls through this
        /// interface. An implementation's own default for the same parameter does not apply here.
        /// </summary>
        jjknp GetDirtyChunks(int cameraId = -1);
        jjknp GetChunksForAntialias(ElvaRo.WPF.ChartingMVVM.BitmapAntialiasOptions antialias);
        /// <summary>
        /// A byte array carries only its length, so width, height and pixel format come back as out
        /// values. Callers need all three to interpret the returned bytes.
        /// </summary>
        byte[] GetFrame(out int pWidth, out int pHeight, out ElvaRo.WPF.ChartingMVVM.PixelFormat pixelFormat);
        int GetBufferElementCount(jjksk renderObject, int stride);
        int CreateSolidColorResource(object resource, ColorRD color);
        void SetColorBuffer(ColorRD color, float intensity = 1f, int colorType = 0);
        void SetDirtyChunk(jjksk renderObject);
        void SetDirtyChunkSingle(ColorRD color, int index = 0);
        object GetBufferData(object dataType);
        /// <summary>
        /// MergeObjects(list) with no further arguments binds here, because the other overload
        /// requires an offset. MergeObjects(list, 0) binds to the float overload instead, because
        /// the int literal converts implicitly to float but not to bool.
        /// </summary>
        jjksk MergeObjects(List<jjksk> objects, bool keepSource = false, bool disposeSource = true);
        jjksk MergeObjects(List<jjksk> objects, float offset, bool disposeSource = true);
        void LoadShader(object shader);
        jjksk CloneObject(jjksk source, bool deepCopy);
        /// <summary>
        /// The one-argument overload leaves the choice of deep or shallow copy to the
        /// implementation. Callers who need a specific behavior should use the overload that takes
        /// deepCopy.
        /// </summary>
        jjksk CloneObject(jjksk source);
        bool[] GetPointsInsideClip(PointFloat[] points, int count, RectangleRD clip);
        jjksk CreateCuboid(float width, float height, float depth);
        /// <summary>
        /// Both target and source are passed by ref, so after the call either caller variable may
        /// refer to a different object than before.
        /// </summary>
        void UpdateMeshObject(ref jjksk target, ref jjksk source, jjkni meshType, bool useNormals, SharpDX.Vector3 position, SharpDX.Vector3 size, int lineWidth, jjkmw lineStyle, int pattern, jjkmx patternScale, int colorIndex, jjknh fillStyle);
        /// <summary>
        /// data, indexes and loaders are arrays passed by ref, so the implementation may replace
        /// them, for example with arrays of another length. Callers should re-read their variables
        /// after the call instead of keeping older references.
        /// </summary>
        jjksp LoadModel(ref byte[] data, string modelName, ref int[] indexes, ref RenderingEngineBase.xwbyz[] loaders, bool flipNormals);
        jjksp LoadModel(SharpDX.Vector3[] positions, SharpDX.Vector3[] normals, int[] indexes, int[] partIndexes, SharpDX.Vector2[] textureCoordinates, jjknp chunks);
        /// <summary>
        /// Each out array is created by the implementation, so callers need not allocate them.
        /// </summary>
        void GetMatrices(object renderObject, SharpDX.Matrix transform, out float[] xValues, out float[] yValues, out float[] zValues);
        void DrawModel(jjksp model);
        void DrawModelParts(jjksp model, int[] partIndexes);
        void DrawModelChunks(jjksp model, jjknp chunks);
        int GetPixelColor(int x, int y);
        int GetPixelDepth(int x, int y);
        jjksk CreateSphere(float radius, int slices, int stacks);
        jjksk CreateCylinder(float bottomRadius, float topRadius, float height, int slices, int stacks);
        jjksk CreateCone(float radius, float height, int slices, int stacks);
        jjksz CreateTexture3D(byte[] data, int width, int height, int depth);
        int GetPixelColorARGB(bool[] mask, ColorRD color, RectangleRD clip);
        int GetPixelColorARGB(byte[] data, int x, int y);
        /// <summary>
        /// The three GetPixelColorARGB overloads are told apart only by the type of their first
        /// parameter and their parameter count.
        /// </summary>
        int GetPixelColorARGB(jjknp chunks, int index);
        void ResetPixelsInReadOutputBuffer();
        void SetCameraId(int cameraId);
        void UnlockTexture();
        void BeginPipelineChanges();
        void ResetTriangleCount();
        bool IsRecordingCommandList();
        void ExecuteCommandList(string dataId);
        void StartCommandListRecording(object target);
        void ClearRecordedCommand(string dataId, int index);
        void SetOptionData(string settingName, SharpDX.Matrix optionValues);
        void SetOptionData(string settingName, SharpDX.Vector3 optionValues);
        void SetOptionData(string settingName, bool optionValues);
        void SetOptionData(string settingName, int optionValues);
        void SetOptionData(string settingName, float optionValues);
        void SetOptionData(string settingName, SharpDX.Color4 optionValues);
        /// <summary>
        /// The generic overload accepts any value type. An argument of type int, float, bool,
        /// Vector3, Matrix or Color4 still binds to the matching non-generic overload above,
        /// because C# prefers the non-generic candidate when the two are equally good. A double,
        /// for example SetOptionData("x", 1.0), has no implicit conversion to float, so it binds
        /// here with a = double.
        /// </summary>
        void SetOptionData<a>(string settingName, a optionValues) where a : struct;
        void SetObjectOpacity(jjksk renderObject, float opacity);
        void SetObjectThickness(jjksk renderObject, float thickness);
        /// <summary>
        /// These four events use the standard EventHandler signature. An engine that holds a
        /// subscription keeps the subscriber reachable until the handler is removed.
        /// </summary>
        event EventHandler FrameStarted;
        event EventHandler FrameRendered;
        event EventHandler DeviceLost;
        event EventHandler DeviceReset;
        void SetEmptyRendering();
        void ResetRenderingState();
        void DisposeWndRenderingTarget();
        /// <summary>
        /// The resource is passed by ref, so the implementation can change the caller's own
        /// variable. Pass the field that holds the resource, not a local copy, so that any change
        /// lands where later code will look.
        /// </summary>
        void ReleaseResource(ref object resource);
        void ReleaseBuffer(ref object buffer);
        void UpdateMsaaEffect(object effect);
        void UpdateQLAABufferInfo(int sampleCount);
        void SetPixelsLogicOp(ref object state);
        /// <summary>
        /// Takes both the previous and the new viewport size in one call, so an implementation can
        /// compare them without keeping its own copy of the old size.
        /// </summary>
        void UpdateRenderArea(int oldVpWidth, int oldVpHeight, int newVpWidth, int newVpHeight, bool maintainQLAATexture, ColorRD msaaRGB, ColorRD msaaArgb, CheckmarkStyle markStyle);
        bool IsTextureRenderTarget(jjksk renderObject);
        void ClearRenderTarget(jjksk renderObject);
        void DisposeObject(object renderObject);
        void CombineModels(jjksp first, jjksp second, bool useFirstTransform, bool useSecondTransform, jjkly combineMode, jjklx blendMode, ColorRD color);
        void DrawLineStrip(PointFloat[] points, float width, jjkmw lineStyle, int pattern, jjkmx patternScale, int colorIndex, jjkna antialiasing);
        void FillRectangle(RectangleRD rectangle, ColorRD color);
        RectangleRD DrawAreaFill(RectangleRD rectangle, PointFloat position, double angle, jjknb fillStyle, float borderWidth, ColorRD fillColor, ColorRD borderColor);
        RectangleRD DrawAreaFill(PointFloat position, PointFloat anchor, SizeFloat size, ColorRD fillColor, ColorRD gradientColor, jjkmp shape, double angle, jjknb fillStyle, float borderWidth, ColorRD borderColor, ColorRD shadowColor);
        void DrawText(jjkoa text);
        /// <summary>
        /// Unlike the jjkoa overload, this overload writes back through ref bounds, so callers must
        /// supply an assignable RectangleRD variable.
        /// </summary>
        void DrawText(string text, PointFloat position, PointFloat anchor, jjkol font, ColorRD color, double angle, ref RectangleRD bounds);
        /// <summary>
        /// measureOnly defaults to false at call sites that go through this interface. The same
        /// default applies to PreprocessContourLabels below.
        /// </summary>
        void DrawContourLabels(List<jjkoa> labels, bool measureOnly = false);
        void PreprocessContourLabels(List<jjkoa> labels, bool measureOnly = false);
        bool ContourTextMeasure(PointFloat position, PointFloat anchor, SizeFloat size, int padding, jjkmz alignment, int offsetX, int offsetY, ColorRD color, double angle, float borderWidth);
        /// <summary>
        /// This overload takes ready-made rectangles in place of the position, anchor and size used
        /// by the overload above. The remaining parameters are the same in both.
        /// </summary>
        bool ContourTextMeasure(RectangleRD textRectangle, RectangleRD bounds, int padding, jjkmz alignment, int offsetX, int offsetY, ColorRD color, double angle, float borderWidth);
        void DrawAsciiText(string text, PointFloat position, jjkol font, ColorRD color, jjkmq horizontalAlignment, jjkmq verticalAlignment);
        void SetViewport(int cameraId, int x, int y, int width, int height);
        /// <summary>
        /// The seven-argument form adds clearColor and clearDepth flags. The five-argument form
        /// above leaves them out, so any clearing it does is up to the implementation.
        /// </summary>
        void SetViewport(int cameraId, int x, int y, int width, int height, bool clearColor, bool clearDepth);
        /// <summary>
        /// Returns a bool and also writes through ref clip. Callers should decide from the return
        /// value whether to trust the rectangle.
        /// </summary>
        bool GetClipRectangle(int cameraId, int x, int y, int width, int height, ref RectangleRD clip);
        void DrawObject(jjksk renderObject);
        void DrawObject3D(jjksk renderObject);
        void SetLogScaleParts(float[] values, int[] indexes);
        void DrawVolume(jjksz volume, bool useLighting);
        bool CopyResource(object source, object target, int width, int height);
        bool IsObjectValid(jjksk renderObject);
        bool UpdateObjectBuffer(object buffer, jjksk renderObject, int count);
        bool UpdateObjectData(object buffer, jjkmv data);
        /// <summary>
        /// SetDefferedContext keeps its spelling here, and implementers must match that spelling
        /// exactly.
        /// </summary>
        void SetDefferedContext(bool defferedContext);
        void FlushContext();
        void ReleaseUnusedResources();
        /// <summary>
        /// blendEnabled defaults to false at interface call sites, so GetRenderState(true) asks for
        /// depth with blending off.
        /// </summary>
        jjkmf GetRenderState(bool depthEnabled, bool blendEnabled = false);
        void Resize(int width, int height);
        void Present();
        void GetObjectTransform(jjksk renderObject, ref SharpDX.Matrix transform);
        jjklz GetDeviceInfo();
        bool IsDeviceLost();
        /// <summary>
        /// Lazy&lt;uint&gt; defers obtaining the value until a caller reads its Value property, so
        /// holding the Lazy alone triggers no work.
        /// </summary>
        Lazy<uint> GetAdapterMemory();
        jjkmv GetObjectData(object renderObject);
        RectangleRD GetRenderArea();
        object GetDevice();
        /// <summary>
        /// Like GetDevice, this returns object, so callers must cast to the concrete type the
        /// implementation uses.
        /// </summary>
        object GetContext();
        /// <summary>
        /// SharpDX.Result wraps an HRESULT code, so callers can test its Success or Failure
        /// property.
        /// </summary>
        SharpDX.Result CheckDeviceStatus();
        int GetAdapterIndex();
        bool TryGetObjectDepth(jjksk renderObject, out float depth);
        bool IsDeviceReady();
        jjkoe GetFeatureLevel();
        int GetSampleCount();
        int GetSamplerIndex(int slot, SamplerState samplerState);
        PointInt GetTextureSize(object texture);
        int GetMaxTextureSize();
        bool SetShader(object shader, jjknr shaderType);
        /// <summary>
        /// All three arrow objects are out parameters, so one call yields the x, y and z arrows
        /// together.
        /// </summary>
        void CreateAxisArrows(int x, int y, int z, int length, bool showLabels, out jjksk xArrow, out jjksk yArrow, out jjksk zArrow);
        void UpdateObjectFromData(int index, jjkmv data, ref jjksk renderObject);
        /// <summary>
        /// vertexIndex is passed by ref, so the implementation can advance the caller's running
        /// counter. A sequence of AppendQuad, AppendQuadInverted and AppendVertex calls can then
        /// share one index variable.
        /// </summary>
        void AppendQuad(ref jjksk renderObject, ref int vertexIndex, ref SharpDX.Vector3 corner1, ref SharpDX.Vector3 corner2, ref SharpDX.Vector3 corner3, ref SharpDX.Vector3 corner4, ref SharpDX.Vector3 normal, bool doubleSided);
        void AppendQuadInverted(ref jjksk renderObject, ref int vertexIndex, ref SharpDX.Vector3 corner1, ref SharpDX.Vector3 corner2, ref SharpDX.Vector3 corner3, ref SharpDX.Vector3 corner4, ref SharpDX.Vector3 normal, bool doubleSided);
        void AppendVertex(ref jjksk renderObject, ref int vertexIndex, ref SharpDX.Vector3 position, int color);
        void SetObjectRange(ref jjksk renderObject, int startIndex, int count, jjkok topology);
        void ReadVertexValues(jjksk renderObject, int startIndex, int count, int stride, bool readPositions, bool readColors, ref float[] values);
        /// <summary>
        /// Unlike ReadVertexValues, this takes a separate source array and an offset along with the
        /// ref values array. The implementation may replace values, so callers should re-read it
        /// afterwards.
        /// </summary>
        void WriteVertexValues(jjksk renderObject, int startIndex, int count, int stride, bool writePositions, bool writeColors, int offset, float[] source, ref float[] values);
        bool IsHardwareRendering();
        bool IsObjectVisible(jjksk renderObject);
        bool IsObjectDrawn(jjksk renderObject);
        bool IsMultisamplingEnabled();
        /// <summary>
        /// Returns a float and also assigns hitPoint and distance as out values. The ray is passed
        /// by ref, so the implementation may modify the caller's Ray.
        /// </summary>
        float IntersectObject(bool useTransform, SharpDX.Vector3 origin, jjksk renderObject, ref SharpDX.Ray ray, SharpDX.Vector3 scale, out SharpDX.Vector3 hitPoint, out float distance);
        bool HitTestObject(jjksk renderObject, float x, float y);
        bool HitTestTriangles(jjksk renderObject, float x, float y, SharpDX.Ray ray, SharpDX.Vector3[] positions, SharpDX.Vector3[] triangles, out float distance, out SharpDX.Vector3 hitPoint, bool nearestOnly);
        void FindNearestPoint(jjksk renderObject, int x, int y, SharpDX.Ray ray, int tolerance, out float distance, out int pointIndex, out int seriesIndex);
        /// <summary>
        /// Follows the bool-plus-out pattern. The language requires vertexIndex to be assigned even
        /// when the result is false, so callers should check the bool before using the index.
        /// </summary>
        bool FindNearestVertex(jjksk renderObject, float x, float y, float tolerance, out int vertexIndex);
        bool IsCameraActive(int cameraId);
        bool HitTestVolume(jjksz volume, float x, float y, SharpDX.Ray ray, SharpDX.Vector3[] positions, SharpDX.Vector3[] triangles, out float distance, bool nearestOnly);
        bool HitTestModel(jjksp model, float x, float y, SharpDX.Ray ray, out float distance, out jjksp hitModel);
        bool IsAntialiasingSupported();
        bool IsDeviceCreated();
        bool IsSoftwareRendering();
        /// <summary>
        /// parameters is a params array, so CreateEffect(flags) with no trailing ints passes an
        /// empty array, not null.
        /// </summary>
        object CreateEffect(EffectFlags flags, params int[] parameters);
        jjksk CreateShape(PointFloat position, SizeFloat size, jjkmo shape, ColorRD color);
        void DrawOhlcBar(PointFloat position, double open, double high, double low, double close, double width, ColorRD color, ColorRD borderColor, double borderWidth, bool filled, jjkmw lineStyle, int pattern, ref PointFloat[] outline, ref RectangleRD bounds, ref jjksk renderObject);
        jjksk CreateFrustum(float bottomWidth, float topWidth, float height, float depth, SharpDX.Vector3 position, ColorRD color);
        jjksk CreateRectangleOutline(RectangleRD rectangle, bool closed, float width, jjkmw lineStyle, int pattern, jjkmx patternScale, int colorIndex, jjkna antialiasing);
        jjksk CreateBoxObject(float width, float height, float depth, SharpDX.Vector3 position, ColorRD color);
        jjksk CreatePolygon(PointFloat center, PointFloat[] points, ColorRD color, bool closed);
        void DrawCandle(PointFloat position, double open, double high, double low, double close, double width, ColorRD color, ColorRD borderColor, double borderWidth, ref PointFloat[] outline, ref RectangleRD bounds, ref jjksk renderObject);
        jjksk CreateEllipsoid(float radiusX, float radiusY, int slices, SharpDX.Vector3 position, ColorRD color, bool hollow);
        jjksk CreateEllipsoid(float radiusX, float radiusY, int slices, SharpDX.Matrix transform, ColorRD color);
        void DrawArrow(PointFloat start, PointFloat end, float width, float headLength, float headWidth, ColorRD color, ColorRD borderColor, ColorRD fillColor, ref jjksk renderObject);
        jjksk CreateDisc(float innerRadius, float outerRadius, int slices, SharpDX.Vector3 position, ColorRD color);
        void DrawPieSlice(PointFloat center, double radius, double startAngle, double sweepAngle, float width, float depth, ColorRD color, ColorRD borderColor, float borderWidth, ref jjksk renderObject);
        jjksk CreateOutline(jjksk source, ColorRD color, double width);
        void DrawSegments(ref jjksk renderObject, jjkob[] segments, float width, float offset, bool closed, bool filled, ColorRD color, ColorRD fillColor, ref jjksk fillObject);
        /// <summary>
        /// Surface, wireframe, contours and vertexCount are outs. The six buffers,
        /// contourVertexCount and dataChanged are refs the implementation may overwrite. data is a
        /// jagged array, so its rows may differ in length, and the signature alone does not check
        /// them against columns or rows.
        /// </summary>
        void CreateSurface(double minimum, double maximum, bool useLighting, int columns, float width, float depth, int rows, int stride, out jjksk surface, out jjksk wireframe, out jjksk contours, int contourCount, int contourStep, out int vertexCount, bool fastContours, jjknd colorMode, jjkmm contourType, jjkmi wireframeType, jjkmk fillType, bool showWireframe, bool showContours, bool showFill, int paletteSteps, jjkof[][] data, ref object vertexBuffer, ref object indexBuffer, ref object wireframeBuffer, ref object wireframeIndexBuffer, ref object contourBuffer, ref object contourIndexBuffer, ref int contourVertexCount, ref bool dataChanged);
        /// <summary>
        /// indexes is jagged (int[][]) while levels is rectangular (int[,]). Both are passed by ref
        /// and may be replaced.
        /// </summary>
        jjksx CreateContourMesh(int columns, int rows, int stride, jjkmm contourType, bool useLabels, int contourCount, ref int[][] indexes, ref int[,] levels, ref float minimum, ref float maximum, out jjksx labels);
        void DrawPolyline(PointFloat[] points, float width, jjkmw lineStyle, int pattern, jjkmx patternScale, jjkna antialiasing, int colorIndex, jjkmh startCap, float startCapSize, jjkmh endCap, float endCapSize, float offset, ref jjksk line, ref jjksk startCapObject, ref jjksk endCapObject);
        /// <summary>
        /// The CreateLineObject overloads are told apart by their parameter lists, since C# ignores
        /// return types when choosing an overload. This one returns a list and is the only one
        /// taking segment arrays and separate border settings.
        /// </summary>
        List<jjksk> CreateLineObject(jjkob[] segments, bool closed, bool filled, bool useColors, float width, jjkmw lineStyle, int pattern, jjkmx patternScale, jjkna antialiasing, int colorIndex, float borderWidth, jjkmw borderStyle, int borderPattern, jjkmx borderPatternScale, jjkna borderAntialiasing, int borderColorIndex, int fillColorIndex);
        /// <summary>
        /// This differs from the overload two lines down only by the int[] colors argument between
        /// append and updateBounds. Dropping that argument selects the other overload.
        /// </summary>
        jjknk CreateLineObject(jjknk bounds, ref jjksk renderObject, PointFloat[] points, bool closed, float width, jjkmw lineStyle, int pattern, jjkmx patternScale, int colorIndex, jjkna antialiasing, bool useColors, bool append, int[] colors, bool updateBounds);
        /// <summary>
        /// This returns nothing. Its results arrive only through the ref renderObject, and it takes
        /// per-point widths as a float array.
        /// </summary>
        void CreateLineObject(ref jjksk renderObject, PointFloat[] points, bool closed, float width, jjkmw lineStyle, int pattern, jjkmx patternScale, int colorIndex, jjkna antialiasing, bool useColors, bool append, float[] widths);
        jjknk CreateLineObject(jjknk bounds, ref jjksk renderObject, PointFloat[] points, bool closed, float width, jjkmw lineStyle, int pattern, jjkmx patternScale, int colorIndex, jjkna antialiasing, bool useColors, bool append, bool updateBounds);
        jjksk CreateLineObject(PointFloat[] points, bool closed, float width, jjkmw lineStyle, int pattern, jjkmx patternScale, int colorIndex, jjkna antialiasing, bool useColors, bool append, bool updateBounds);
        jjksk CreateIndexedLine(int count, PointFloat[] points, bool closed, float width, jjkmw lineStyle, jjkmx patternScale, int pattern, jjkna antialiasing, bool useColors, bool append);
        void UpdateVariableLine(ref jjksk renderObject, PointFloat[] points, float[] widths, float width, jjkmw lineStyle, int pattern, jjkmx patternScale, int colorIndex);
        void ClearLineCache();
        void UpdateLine3D(ref jjksk renderObject, SharpDX.Vector3[] positions, bool closed, float width, jjkmy lineType, jjkmw lineStyle, int pattern, jjkmx patternScale, ColorRD color, jjkna antialiasing);
        jjksk CreateLine3D(SharpDX.Vector3[] positions, bool closed, float width, jjkmy lineType, jjkmw lineStyle, int pattern, jjkmx patternScale, ColorRD color, jjkna antialiasing);
        jjksk CreateLine3D(SharpDX.Vector3[] positions, bool closed, float width, jjkmy lineType, jjkmw lineStyle, int pattern, jjkmx patternScale, ColorRD[] colors, jjkna antialiasing);
        /// <summary>
        /// pointCount is passed by ref and renderObject may be replaced, so callers that chain this
        /// call across series keep both variables between calls.
        /// </summary>
        void DrawPointMulti(double xValue, double yValue, int count, bool visible, jjkmz alignment, int width, int height, jjknp chunks, int startIndex, int endIndex, RenderingEngineBase.xwbyz loader, SharpDX.Vector3 position, ref int pointCount, ref jjksk renderObject);
        jjksk CreateMarkers(PointFloat[] points, float width, float height, float borderWidth, float angle, jjkmt markerType, jjkms markerStyle, jjkmp shape, ColorRD color, ColorRD borderColor, ColorRD gradientColor, ColorRD shadowColor, int[] colors);
        jjksk CreateArrow3D(float length, float width, float headLength, int slices, int stacks, double angleX, double angleY, SharpDX.Vector3 position, ColorRD color, out SharpDX.Vector3 start, out SharpDX.Vector3 end, out SharpDX.Vector3 direction);
        jjksk CreateTube(float length, float innerRadius, float outerRadius, float headLength, int slices, int stacks, double angleX, double angleY, SharpDX.Vector3 position, ColorRD color, out SharpDX.Vector3 start, out SharpDX.Vector3 end, out SharpDX.Vector3 direction);
        jjksk CreateColoredTriangles(PointFloat[] points, ColorRD[] colors);
        jjksk CreateMesh(PointFloat3DWithIndex[] points, ColorRD color, int count);
        jjksk CreateMesh(PointFloat3DWithIndex[] points, ColorRD[] colors, int count);
        /// <summary>
        /// This overload returns nothing and builds through ref renderObject. The two above return
        /// a new object, one taking a single ColorRD and the other an array of colors.
        /// </summary>
        void CreateMesh(ref jjksk renderObject, SharpDX.Vector3[] normals, int[] indexes, SharpDX.Vector2[] textureCoordinates, SharpDX.Vector3[] positions, jjkok topology, bool useColors);
        /// <summary>
        /// Returns the point object and also assigns a separate outline object through the out
        /// parameter.
        /// </summary>
        jjksk CreateScatterPoints(PointDouble3D[] points, int count, RenderingEngineBase.xwbyz loader, out jjksk outline);
        jjksk CreateShadedBox(float width, float height, float depth, SharpDX.Vector3 position, ColorRD color, bool useLighting);
        void DrawOutline(PointFloat start, PointFloat end, float width, float headLength, float headWidth, ColorRD color, ColorRD borderColor, ref jjksk renderObject);
        void DrawOutline(RectangleRD rectangle, double width, ColorRD color, ColorRD borderColor, ref jjksk renderObject);
        /// <summary>
        /// Takes two sets of fill color, border color and fill style, the second set named with a
        /// Down suffix, plus the coordinate array. It returns a new object rather than filling a
        /// ref.
        /// </summary>
        jjksk DrawCandleStick(StockSeriesPointCoordinates[] data, ColorRD fillColor, ColorRD borderColor, ColorRD fillColorDown, ColorRD borderColorDown, jjkmr fillStyle, jjkmr fillStyleDown);
        jjksk DrawRectangle(RectangleRD rectangle, double width, ColorRD color);
        /// <summary>
        /// append defaults to false at interface call sites, and the method also returns an object
        /// besides updating renderObject by ref.
        /// </summary>
        jjksk UpdateLineGeometry(ref jjksk renderObject, int count, float width, float offsetX, float offsetY, float scale, bool closed, bool useColors, bool append = false);
        jjksk DrawRectangles(RectangleRD[] rectangles, ColorRD color, ColorRD borderColor, jjkmp shape, float borderWidth, ColorRD shadowColor);
        jjksk CreateCylinderObject(float radius, float height, float depth, int slices, int stacks, SharpDX.Vector3 position, ColorRD color);
        jjksk CreateSymbol(PointFloat position, float width, float height, jjkmn symbol, ColorRD color);
        /// <summary>
        /// colors defaults to null and coloringTarget to PointColoringTarget.Off. Callers that pass
        /// neither get those values through this interface.
        /// </summary>
        void UpdatePoints(ref jjksk renderObject, PointFloat[] points, jjkok topology, bool useColors, bool append, int[] colors = null, ElvaRo.WPF.ChartingMVVM.PointColoringTarget coloringTarget = ElvaRo.WPF.ChartingMVVM.PointColoringTarget.Off);
        /// <summary>
        /// Many counters and buffers are passed by ref and can be updated across calls. values is a
        /// rectangular float[,], while positions and textureCoordinates are jagged arrays of
        /// Vector3 and Vector2.
        /// </summary>
        void DrawAreaMulti(ref jjksk fillObject, ref jjksk lineObject, RenderingEngineBase.xwbyv areaData, int seriesIndex, ColorRD color, jjknp chunks, int colorIndex, bool visible, bool useGradient, int pointCount, int startIndex, ref SharpDX.Vector3[][] positions, ref int[] indexes, SharpDX.Vector2[][] textureCoordinates, int stride, bool fastMode, ref int vertexCount, ref int indexCount, ref int lineVertexCount, ref int lineIndexCount, bool updateFill, bool updateLine, bool useColors, bool append, bool closed, bool stacked, ref object vertexBuffer, ref object indexBuffer, ref jjkmv data, float[,] values);
        void DrawAreaMultiFill(int seriesIndex, int colorIndex, ref jjksk renderObject, ref SharpDX.Vector3[][] positions, ref int[] indexes, jjkmy lineType, int pattern, float width, jjkmw lineStyle, int pointCount, SharpDX.Vector3 offset, bool updateFill, bool updateLine, float[,] values);
        /// <summary>
        /// baseLevel defaults to 0 at interface call sites, and depth is a double while the offset
        /// is a Vector3.
        /// </summary>
        void CreatePolygonMesh(ref jjksk renderObject, int count, List<SharpDX.Vector3[]> polygons, int colorIndex, double depth, SharpDX.Vector3 offset, double baseLevel = 0d);
        /// <summary>
        /// data is a rectangular array passed by ref, so the implementation may replace it with one
        /// of different dimensions. Callers should re-read it after the call.
        /// </summary>
        void DrawSurfaceMulti(ref jjksk surface, ref jjksk wireframe, ref jjksk contours, RenderingEngineBase.xwbyv surfaceData, jjkng surfaceType, bool showFill, bool showWireframe, int pointCount, float width, jjkmw lineStyle, int pattern, SharpDX.Vector3 offset, jjkmy lineType, int columns, int rows, ref SharpDX.Vector3[][] positions, ref SharpDX.Vector3[][] normals, ref PointDouble3DColored[,] data, double baseLevel, ColorRD color, bool useColors, bool append, ref object vertexBuffer, ref object indexBuffer, ref jjkmv bufferData);
        void UpdateTriangles(ref jjksk renderObject, PointFloat[] points, ColorRD color, bool append);
        void UpdateTriangles(ref jjksk renderObject, PointFloat[] points, ColorRD[] colors, bool append);
        /// <summary>
        /// An int literal or int variable passed as the color binds to this overload. ColorRD and
        /// ColorRD[] arguments bind to the two above.
        /// </summary>
        void UpdateTriangles(ref jjksk renderObject, PointFloat[] points, int color, bool append);
        void UpdateTriangleStrip(ref jjksk renderObject, PointFloat[] points, int count);
        void UpdateTriangleList(ref jjksk renderObject, PointFloat[] points, int count);
        /// <summary>
        /// Matches the overload above except for the point type, so PointFloat3D arrays select this
        /// one.
        /// </summary>
        void UpdateTriangleList(ref jjksk renderObject, PointFloat3D[] points, int count);
        jjksk CreateNormalMesh(PointFloat3DNormal[] vertices, PointFloat3DNormal[] normals);
        RectangleRD MeasureText(string text, jjkol font);
        /// <summary>
        /// Takes the same parameters as MeasureText. The two are separate methods, so
        /// implementations may return different rectangles for the same text and font.
        /// </summary>
        RectangleRD MeasureTextExact(string text, jjkol font);
        bool IntersectRay(object renderObject, ref SharpDX.Ray ray, out float distance);
        int GetNumberOfCameras();
        void SetRotSpeed(jjksk point, float x, float y);
        void CalculateCameraMove(bool newStart);
        void ResetCameraFromRotation(int yaw, int pitch);
        jjksk CreatePolygonSeries(jjkof[][] polygons, int count, int colorIndex, jjkmk fillType, ColorRD color, float width, jjkmw lineStyle, int pattern, jjkmx patternScale);
        void SetMousePosition(int x, int y, bool pressed);
        PointFloat[] GetUVsFromCanvasBounds(PointFloat[] b);
        /// <summary>
        /// StatsUpdated uses the delegate type RenderingEngineBase.xwbzb instead of EventHandler,
        /// so handlers must match that delegate's signature.
        /// </summary>
        event RenderingEngineBase.xwbzb StatsUpdated;
        bool HandleMouseInput(int x, int y, bool pressed);
        bool IsCameraMoving();
        /// <summary>
        /// Returns the counter through a ref uint, unlike the read-only FrameCount property, so the
        /// caller's variable is both passed in and overwritten.
        /// </summary>
        void GetFrameCounter(ref uint frameCounter);
        void SetMouseCaptured(bool captured);
        void SetShaderConstant(int slot, SharpDX.Mathematics.Interop.RawVector4 value);
        void SetClipRectangle(RectangleRD clip);
        void SetRenderTarget(object renderTarget);
        void SetDeviceInfo(jjklz deviceInfo);
        void SetWireframe(bool wireframe);
        void SetLights(ElvaRo.WPF.ChartingMVVM.RDLight3DList lights, SharpDX.Vector3 cameraPosition);
        void SetLoaders(RenderingEngineBase.xwbyz loader);
        void SetActiveCameraId(int cameraId);
        void SetStateValue(jjklw state, bool value);
        void SetStateValue(jjklw state, int value);
        void SetStateValue(jjklw state, float value);
        /// <summary>
        /// Bool, int and float arguments bind to the non-generic overloads above. A double, or an
        /// enum value, has no implicit conversion to those types and binds here, since both are
        /// structs implementing IConvertible. A literal 0 still binds to the int overload as an
        /// exact match.
        /// </summary>
        void SetStateValue<a>(jjklw state, a value) where a : struct, IConvertible;
        void SetSampler(int slot, SamplerState samplerState, jjkma addressMode);
        /// <summary>
        /// slot is passed by ref so the implementation can report the slot it chose. force defaults
        /// to false at interface call sites.
        /// </summary>
        void AcquireCameraSlot(int cameraId, ref int slot, bool force = false);
        void SetSampler(int slot, SamplerState samplerState, TextureFilter filter);
        /// <summary>
        /// Three SetSampler overloads share slot and samplerState and differ only in their third
        /// argument: jjkma, TextureFilter or int.
        /// </summary>
        void SetSampler(int slot, SamplerState samplerState, int value);
        void SetDepthEnabled(bool enabled);
        void SetTextureSlot(int slot, int textureId);
        void UpdateTexture(int textureId, byte[] data, int width, int height);
        void SetMatrix(jjkmb matrixType, SharpDX.Matrix matrix);
        void SetWorldMatrix(SharpDX.Matrix matrix);
        void CompileShader(object shader);
        void SetBlendEnabled(bool enabled);
        jjksk CombineObjects(List<jjksk> objects, float offset);
        jjksk OffsetObject(jjksk renderObject, float x, float y);
        void SetCullingEnabled(bool enabled);
        bool IsCullingEnabled();
        object CreateVertexBuffer(object data, jjksk renderObject, bool dynamic);
        object CreateIndexBuffer(object data, jjksk renderObject, bool dynamic);
        /// <summary>
        /// Returns the buffer as object and reports a count through an out parameter. The vertex
        /// and index variants above report no count.
        /// </summary>
        object CreateInstanceBuffer(object data, jjksk renderObject, bool dynamic, out int count);
        bool IsInitialized();
        bool IsSizeSupported(int width, int height, int depth);
        void UpdateIndexData(object buffer, int[][] indexes, int columns, int rows, bool closed, int[,] levels);
        void GetVertexCount(jjksk renderObject, out int vertexCount, int startIndex, int count);
        /// <summary>
        /// Both arrays are passed by ref, so the implementation can reassign either of the caller's
        /// variables, not only the elements inside them.
        /// </summary>
        void SwapObjectArrays(ref jjksk[] first, ref jjksk[] second);
        /// <summary>
        /// corners and transformedCorners are ref arrays that the implementation may fill or
        /// replace. Callers should re-read them after the call.
        /// </summary>
        void GetTransformedBounds(jjksk renderObject, ref SharpDX.Matrix transform, ref SharpDX.Vector3[] corners, ref SharpDX.Vector3[] transformedCorners);
        /// <summary>
        /// slice, outline, labels, the two buffers, values, data and sliceValues are all passed by
        /// ref. Any of these caller variables may refer to new objects afterwards.
        /// </summary>
        void UpdateSliceBounds(ref jjksk slice, ref jjksk outline, ref jjksk labels, ref object vertexBuffer, ref object indexBuffer, ref float[] values, ref jjkmv data, ref float[,] sliceValues, int xIndex, int yIndex, int zIndex, bool showX, bool showY, bool showZ, bool updateData);
        void ReadSliceValues(object source, int xIndex, int yIndex, bool transpose, ref double[][] values, ref float[,] sliceValues);
        void SetVolumeOpacity(jjksz volume, float opacity);
        void UpdateVolumeData(jjksz volume, byte[] data, int width, int height, int depth);
        void SetVolumeSampleCount(jjksz volume, int sampleCount);
        void SetVolumeScale(jjksz volume, float x, float y, float z);
        void SetVolumePosition(jjksz volume, float x, float y, float z);
        /// <summary>
        /// Takes a min and max per axis. The signature imposes no ordering between each pair, so
        /// any check that min is below max is up to the implementation.
        /// </summary>
        void SetVolumeRange(jjksz volume, float xMin, float xMax, float yMin, float yMax, float zMin, float zMax);
        void SetVolumeThresholds(jjksz volume, float redMin, float redMax, float greenMin, float greenMax, float blueMin, float blueMax);
        void SetVolumeSlice(jjksz volume, float xMin, float xMax, float yMin, float yMax, float zMin, float zMax, bool enabled);
        void SetVolumeClipping(jjksz volume, bool enabled, int x, int y, int z, int width, int height);
        void SetVolumeRayFunction(jjksz volume, ElvaRo.WPF.ChartingMVVM.RayFunction rayFunction);
        void SetVolumeBrightness(jjksz volume, float brightness);
        bool IsHardwareDebugEnabled();
        bool IsAvailable();
        bool HasDeviceError();
        void SetScissorRectangle(int x, int y, int width, int height);
        void ZoomCamera(float x, float y, bool zoomIn);
        /// <summary>
        /// Accepts any Stream, so the frame can go to a file, a memory buffer or another sink.
        /// format is a bare int, so its valid values are not expressed in the signature.
        /// </summary>
        void SaveFrame(int format, Stream stream);
        bool HasRenderedImage { get; }
        bool IsDisposing { get; }
        bool HeadlessMode { get; set; }
        /// <summary>
        /// Read-only here, unlike HeadlessMode above, which callers can also set.
        /// </summary>
        bool ServiceMode { get; }
        void UpdatePointCloud(ref jjksk renderObject, PointFloat3DWithIndex[] points, object dataType, ColorRD color, bool useColors, bool isHollow);
        double FPS { get; }
        /// <summary>
        /// IsQLAASupported can only be read, while QLAA below also has a setter. The interface does
        /// not tie the two together.
        /// </summary>
        bool IsQLAASupported { get; }
        bool QLAA { get; set; }
        RectangleRD CalculateRenderedRectangle(RectangleRD rectangle);
        void SetPalette(ColorRD[] colors, float[][] values);
        /// <summary>
        /// values is an array of rectangular double grids, positions is three levels of jagged
        /// float arrays, and data is a jagged array of rectangular grids.
        /// </summary>
        void CreateVolumeSlices(ref jjksk renderObject, double[][,] values, float[][][] positions, double[][][,] data, jjkod sliceType);
        void UpdateVolumeSlices(jjksk renderObject, jjkod sliceType, int index);
        void ClearIntensityCache();
        /// <summary>
        /// Takes several parallel lists plus a count. The signature does not require the lists to
        /// have equal lengths or to match count.
        /// </summary>
        void DrawIntensityGrids(List<double[,]> values, List<ColorRD> colors, List<double[]> levels, List<jjknj[]> palettes, List<RectangleRD> areas, List<jjksk> objects, ColorRD backgroundColor, jjksk template, ref jjksk renderObject, int count);
        void SetObjectPosition(jjksk renderObject, SharpDX.Vector3 position);
        void SetDataArea(RectangleRD area, bool clip);
        void SetMarginArea(RectangleRD area);
        void ResetAreas();
        jjknk GetObjectBounds(jjksk renderObject);
        /// <summary>
        /// The start column, start row, columns and rows are uint, so negative offsets and sizes
        /// cannot be passed at all.
        /// </summary>
        void UpdateSurfaceData(ref jjksk renderObject, double[,] values, uint startColumn, uint startRow, uint columns, uint rows);
        void UpdateSurfaceValues(ref jjksk renderObject, double[,] values);
        void UpdateObjectRectangle(ref jjksk renderObject, PointFloat position, float width, float height, float offsetX, float offsetY);
        /// <summary>
        /// Takes only a bool. The interface offers no getter to read the current setting back.
        /// </summary>
        void SetVSync(bool enabled);
    }
}
