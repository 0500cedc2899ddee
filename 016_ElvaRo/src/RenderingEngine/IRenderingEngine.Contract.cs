/*
 * Declares the contract that a rendering back end fulfils for its callers: frame and device
 * control, building and updating geometry, textures and render targets, effect parameters, text
 * and shape drawing, volume settings, and picking tests. GPU resources are passed as int handles
 * (textures and render targets) or as plain object (meshes, buffers, surfaces, effects and the
 * device), so no caller has to name the native API types. Many builders take DrawData, arrays or
 * handles by ref, which lets the engine replace the caller's variable rather than just fill it.
 * The interface extends IDisposable, so whoever holds an engine is responsible for disposing it.
 */
using System;
using SharpDX;
using SharpDX.Mathematics;
using SharpDX.Mathematics.Interop;
using System.Collections.Generic;
using System.IO;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.RenderingDefinitions;



namespace ElvaRo.RenderingEngine
{
    /// <summary>
    /// Being internal, the interface is visible inside its assembly and to friend assemblies.
    /// Inheriting IDisposable means every implementer must supply Dispose alongside the members
    /// below.
    /// </summary>
    internal interface IRenderingEngine : IDisposable
    {
        
        #region public functions
        /// <summary>
        /// Failures and warnings come back as lists of objects rather than as one thrown exception,
        /// so several problems can be reported at once. Callers therefore need to check the list
        /// contents instead of relying on a catch block.
        /// </summary>
        List<Exception> GetInitException();
        List<EngineWarning> GetInitWarnings();
        bool ReEmitInitTimeWarnings();
        /// <summary>
        /// There are two overloads. One packs the position and the second argument into PointFloat
        /// pairs, and the other takes four separate floats. ZoomRectEnabled is a separate
        /// read/write flag, so nothing in these signatures links setting a rectangle to enabling
        /// it.
        /// </summary>
        void SetZoomRect(RenderingDefinitions.PointFloat Point, RenderingDefinitions.PointFloat Scale);
        void SetZoomRect(float x, float y, float w, float h);
        bool ZoomRectEnabled { get; set; }
        bool HasRenderedImage { get; }
        bool IsDisposing { get; }
        /// <summary>
        /// HeadlessMode has a setter, but ServiceMode is read-only, so callers can switch the first
        /// but only the implementation decides the second.
        /// </summary>
        bool HeadlessMode { get; set; }
        bool ServiceMode { get; }
        uint FrameCount{get;}
        /// <summary>
        /// The anti-alias state is queried through methods rather than properties. The factor is
        /// changed through SetAntiAliasFactor, which takes a ref uint, so the value a caller passes
        /// in may be rewritten by the engine.
        /// </summary>
        bool AntiAliasActive();
        uint AntiAliasFactor();
        void InitializeXYDraw();
        /// <summary>
        /// No token or state object passes between BeginRenderWPF and EndRenderWPF. Whatever the
        /// begin call sets up must therefore live in the engine instance until the end call runs.
        /// </summary>
        void BeginRenderWPF(int width, int height);
        void EndRenderWPF();
        RectangleRD CalcRotatedRectBoundsRect(SizeFloat size, double angle, PointFloat anchor, PointFloat location);
        /// <summary>
        /// camLocation and fRefDistance are both passed by ref. The callee may write to either of
        /// them, so a caller must not assume that its camera vector or reference distance is
        /// unchanged after the call. The returned float is separate from both.
        /// </summary>
        float CalculateWallDistance(DrawData dd, ref Vector3 camLocation, ref float fRefDistance);
        /// <summary>
        /// If the argument is omitted, -1 is passed. When the call goes through this interface, the
        /// default is taken from this declaration at the call site, even if an implementing class
        /// declares a different default.
        /// </summary>
        IBitmapData CaptureRenderTargetToBitmap(int texture = -1);
        IBitmapData CaptureToBitmap(BitmapAntialiasOptions antialiasOptions);
        /// <summary>
        /// All three out parameters are assigned before the call returns, as the language requires,
        /// so the width, height and format always travel with the returned byte array.
        /// </summary>
        byte[] CaptureToByteArray(out int width, out int height, out PixelFormat format);
        /// <summary>
        /// The 2D variant takes a typed DrawData and an int color, while the 3D variant takes an
        /// untyped object and a ColorRD. A caller switching between the two must convert both the
        /// data and the color representation.
        /// </summary>
        int ChangeVerticeColors2D(DrawData drawData, int colorHighlight);
        int ChangeVerticeColors3D(object drawData3DDirectX, ColorRD colorHighlight);
        /// <summary>
        /// Omitting the optional arguments clears with depth 1.0f and stencil 0, and these values
        /// are fixed at the call site from this declaration.
        /// </summary>
        void Clear(ColorRD color, float depth = 1.0f, int stencil = 0);
        void ClearDataFromStencil(DrawData dd);
        void ClearStencil(ColorRD color, int stencil = 0);
        object CloneMesh(object mesh);
        /// <summary>
        /// Overload example: CombineDrawData(list) binds here and uses isMiteredThickPolyLine =
        /// false. CombineDrawData(list, 5) binds to the next overload, because int converts to
        /// float but not to bool, and that overload defaults isMiteredThickPolyLine to true.
        /// </summary>
        DrawData CombineDrawData(List<DrawData> listDD, bool isMiteredThickPolyLine = false, bool disposeOldDDs = true);
        DrawData CombineDrawData(List<DrawData> listDD, float oldShiftX, bool isMiteredThickPolyLine = true);
        void  ComputeMeshNormals(object mesh);
        DrawData ConvertIndexedTriangleListToNonIndexedTriangleList(DrawData ddSrc, bool fastVertexFormat);
        DrawData ConvertIndexedTriangleListToNonIndexedTriangleList(DrawData drawdata);
        /// <summary>
        /// The result is a bool array matching the targetRectangle argument, which is the same pair
        /// of shapes that CreateTexture(bool[], ColorRD, RectangleRD) accepts.
        /// </summary>
        bool[] CoordsToOnOffPixels(PointFloat[] points, int sweepPageIndex, RectangleRD targetRectangle);
        DrawData CreateBox(float width, float height, float depth);
        void Create3DBoxTube(ref DrawData dd, ref DrawData ddEdge, ZoomBoxStyle style, bool showZoomOutCross, Vector3 frontTopLeft, Vector3 backBottomRight, int color, LinePattern linePattern, int patternScale, LineAntialias lineAA, int colorEdge, Plane3D plane);
        /// <summary>
        /// The stream bytes, texture handles and materials are arrays passed by ref, so the engine
        /// may hand back different or resized arrays. Callers should re-read these variables after
        /// the call rather than keep earlier references.
        /// </summary>
        EngineMesh CreateMesh(ref byte[] m_aStreamBytes, string m_strModelFile, ref int[] m_textures, ref RenderingEngineBase.Material[] m_materials, bool clockwiseVertexWinding);
        EngineMesh CreateMesh(Vector3[] positions, Vector3[] normals, int[] colors, int[] indices, Vector2[] textureCoordinates, IBitmapData image);
        /// <summary>
        /// The three out arrays are assigned before return and carry the X, Y and Z components
        /// separately. They are computed with the supplied world matrix rather than returned as
        /// Vector3 values.
        /// </summary>
        void GetMeshPoints(object mesh, Matrix wMatrix, out float[] aX, out float[] aY, out float[] aZ);
        void UpdateMeshDrawData(EngineMesh rootMesh);
        void UpdateMeshColors(EngineMesh mesh, int[] aColor);
        void UpdateMeshBitmap(EngineMesh mesh, IBitmapData image);
        /// <summary>
        /// Both render-target creators return an int handle of the same kind that SetRenderTarget,
        /// CaptureRenderTargetToBitmap and DisposeTexture accept.
        /// </summary>
        int CreateNewRenderTarget(int width, int height);
        int CreateRenderTargetTexture(int width, int height);
        /// <summary>
        /// Create standard 2D or 3D drawdata.
        /// </summary>
        DrawData CreateSphere(float width, int slices, int stacks);
        DrawData CreateCylinder(float radius1, float radius2, float length, int slices, int stacks);
        DrawData CreateTorus(float innerRadius, float outerRadius, int sides, int rings);
        VolumeData CreateVolume(byte[] bytes, int width, int height, int AmountOfSlices);
        
        /// <summary>
        /// All three texture creators return an int handle. IsTextureDisposed, TextureSizeMatch,
        /// SetTextureBytes, UpdateTextureFromStream and DisposeTexture take that same handle.
        /// </summary>
        int CreateTexture(bool[] pixels, ColorRD color, RectangleRD targetRectangle);
        int CreateTexture(byte[] bytes, int width, int height);
        int CreateTexture(IBitmapData source, int alphaLevel);
        /// <summary>
        /// None of the CurrentEffect calls take the effect as an argument. The engine therefore has
        /// to keep the selected effect as instance state, which is the object that LoadEffect
        /// returns and CurrentEffectSet receives.
        /// </summary>
        void CurrentEffectBegin();
        void CurrentEffectBeginPass(int pass);
        void CurrentEffectCommitChanges();
        void CurrentEffectEnd();
        void CurrentEffectEndPass();
        bool CurrentEffectLoaded();
        void CurrentEffectSetTechnique(string technique);
        void CurrentEffectSet(object effect);
        /// <summary>
        /// Effect parameters and textures are addressed by a string description, so a misspelled
        /// name is not caught at compile time.
        /// </summary>
        void CurrentEffectSetTexture(string valueDescription, int texture);
        void CurrentEffectSetValue(string valueDescription, Matrix value);
        void CurrentEffectSetValue(string valueDescription, Vector3 value);
        void CurrentEffectSetValue(string valueDescription, bool value);
        void CurrentEffectSetValue(string valueDescription, int value);
        void CurrentEffectSetValue(string valueDescription, float value);
        void CurrentEffectSetValue(string valueDescription, Color4 value);
        /// <summary>
        /// Overload example: a Vector3 argument binds to the Vector3 overload. A Vector2 or a
        /// double has no implicit conversion to any of the typed overloads above, so it binds to
        /// this generic one, which accepts any value type.
        /// </summary>
        void CurrentEffectSetValue<T>(string valueDescription, T value) where T : struct;
        void DeleteRenderingDataAfterX(DrawData ddSource, float xLimit);
        void DeleteRenderingDataBeforeX(DrawData data, float xLimit);
        /// <summary>
        /// These are plain EventHandler events. A subscriber that is not removed stays referenced
        /// by the engine for as long as the engine lives.
        /// </summary>
        event EventHandler DeviceCreated;
        event EventHandler DeviceDestroyed;
        event EventHandler DeviceLost;
        event EventHandler DeviceReset;
        void DisableAuxDepthStencilSurface();
        void DisableLights();
        void DisableStencil();
        /// <summary>
        /// Buffers and meshes are passed by ref, so the call can also clear the caller's variable.
        /// Surfaces go by value and textures by int handle, so those callers keep their own
        /// reference or handle afterwards.
        /// </summary>
        void DisposeIndexBuffer(ref object buffer);
        void DisposeMesh(ref object mesh);
        void DisposeSurface(Object surface);
        void DisposeTexture(int texture);
        void DisposeVertexBuffer(ref object buffer);
        
        void DrawCheckBox(int x, int y, int size, int borderWidth, bool isChecked, ColorRD colorCheckBox, ColorRD colorCheckMark);
        bool DrawData3DContainsPrimitiveVerticesWithNormals(DrawData drawData);
        void DrawDataAsStencil(DrawData dd);
        void DrawMesh(object mesh);
        /// <summary>
        /// The fill and wireframe meshes are passed together with separate drawFill and
        /// drawWireframe flags, so one call can render either of them or both.
        /// </summary>
        void DrawEngineMesh(EngineMesh meshFill, EngineMesh meshWireframe, bool drawFill, bool drawWireframe, Cull cull, ShadeMode shadeMode, ColorRD HighlightColor);
        /// <summary>
        /// Line colors in this contract are mostly int, while most shape, text and fill colors are
        /// ColorRD. Check each signature before passing a color.
        /// </summary>
        void DrawPolyLine(PointFloat[] polyLinePoints, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int color, LineJointMitering jointMitering);
        void DrawRect(RectangleRD rectangle, ColorRD color);
        RectangleRD DrawRotatedBorder(RectangleRD rect, PointFloat anchor, double angle, BorderType borderStyle, float borderW, ColorRD colorBorderStart, ColorRD colorBorderStop);
        RectangleRD DrawRotatedRectBordered(PointFloat anchor, PointFloat location, SizeFloat size, ColorRD colorStart, ColorRD colorStop, Direction fillDirection, double angle, BorderType borderStyle, float borderW, ColorRD colorBorderStart, ColorRD colorBorderStop);
        /// <summary>
        /// The string overload returns the measured text rectangle through ref RectangleRD. Single
        /// items and batches use BatchTextDrawItem, and the batch calls default
        /// bRecreateStencilState to false.
        /// </summary>
        void DrawRotatedString(BatchTextDrawItem btdi);
        void DrawRotatedString(string text, PointFloat location, PointFloat anchor, SharedFont font, ColorRD color, double angle, ref RectangleRD rectTextMeasured);
        void DrawRotatedStringBatch(List<BatchTextDrawItem> listItems, bool bRecreateStencilState = false);
        void DrawRotatedContourStringBatch(List<BatchTextDrawItem> listItems, bool bRecreateStencilState = false);
        /// <summary>
        /// Both textured-rect overloads return bool rather than void, so a caller can tell from the
        /// result whether the call reported success.
        /// </summary>
        bool DrawRotatedTexturedRect(PointFloat anchor, PointFloat location, SizeFloat size, int texture, BitmapFillLayout layout, int srcImageWidth, int srcImageHeight, ColorRD bitmapTintColor, double angle, float borderInset);
        bool DrawRotatedTexturedRect(RectangleRD rectVisible, RectangleRD rectTarget, int texture, BitmapFillLayout layout, int srcImageWidth, int srcImageHeight, ColorRD bitmapTintColor, double angle, float borderInset);
        void DrawString(string text, PointFloat location, SharedFont font, ColorRD color, Alignment horizontalAlign, Alignment verticalAlign);
        void DrawTexture(int texture, int left, int top, int width, int height);
        void DrawTexture(int texture, int left, int top, int width, int height, bool mirrorX, bool mirrorY);
        /// <summary>
        /// rectCopy is passed by ref, so the engine may write a rectangle back to the caller
        /// together with the bool result.
        /// </summary>
        bool DrawMapTexture(int texture, int left, int top, int width, int height, ref RectangleRD rectCopy);
        void DrawWith3DDrawData(DrawData dd);
        void DrawWithDrawData(DrawData drawData);
        /// <summary>
        /// values and color are passed as two separate arrays rather than as pairs.
        /// </summary>
        void UpdatePaletteBuffers(float[] values, int[] color);
        void DrawVolume(VolumeData inputData, bool backFaceRerender);
        /// <summary>
        /// The buffer and stride arguments line up with the Store methods:
        /// StoreVertexBufferDataFromVertices returns the buffer as object and the stride through an
        /// out int, and those two values are what these draw calls accept.
        /// </summary>
        bool DrawWithVertexAndIndexBufferData(Object vertexBuffer, Object indexBuffer, int type, int vertexStrideSize);
        bool DrawWithVertexAndIndexBufferData3D(DrawData drawData);
        bool DrawWithVertexBufferData(Object vertexBuffer, DrawData drawDataContainingType, int vertexStrideSize);
        bool DrawWithVertexBufferData3D(Object vertexBuffer, DrawDataType3D type);
        void EnableAntiAlias(bool enable);
        void EnableAuxDepthStencilSurface();
        void EndDraw();
        /// <summary>
        /// ErrorState defaults to false. The result is an enum rather than a bool, so a caller can
        /// tell apart more than two end-of-frame outcomes.
        /// </summary>
        EnumEndDrawingFrameResult EndDrawingFrame(bool skipPresent, bool ErrorState = false);
        void EndRenderingForSave(int width, int height);
        void EndScene();
        /// <summary>
        /// scaling is a ref Matrix, which avoids copying the matrix but allows the callee to modify
        /// the caller's instance.
        /// </summary>
        void Transform3DDrawDataPositions(DrawData mesh, ref Matrix scaling);
        FontsRenderingQuality FontsQuality();
        bool ForceRecreateDeviceOnResize();
        /// <summary>
        /// Lazy&lt;uint&gt; defers computing the level until .Value is first read, and the result
        /// is cached after that.
        /// </summary>
        Lazy<uint> MaxAntiAliasLevel();
        /// <summary>
        /// This query takes object rather than DrawData, unlike the neighbouring DrawData queries.
        /// </summary>
        DrawDataType3D Get3DDDType(object dd);
        RectangleRD GetClipRect();
        object GetDepthStencilSurface();
		object GetDevice();
        /// <summary>
        /// The state is returned as a SharpDX Result, which wraps an HRESULT code. Callers compare
        /// it with Result values rather than with a bool.
        /// </summary>
        Result GetDeviceState();
        int GetDirectX();
        /// <summary>
        /// This uses the try pattern: fX is always assigned, as out parameters require, but its
        /// value is meaningful only when the method returns true.
        /// </summary>
        bool GetFirstXCoord(DrawData dd, out float fX);
		RenderDeviceInfo GetRenderDeviceInfo();
        int GetRenderTarget();
        /// <summary>
        /// SupportGettingSamplerState is the matching capability query for this getter.
        /// </summary>
        int GetSamplerState(int slot, SamplerState ss);
        PointInt GetSurfaceSize(object surface);
        int IndexBufferMaxSize();
        /// <summary>
        /// The parent control is passed as object, and the result is a bool. The failure details
        /// are read back through GetInitException and GetInitWarnings.
        /// </summary>
        bool Initialize(object parentControl, EngineInitSettings initSettings);
        /// <summary>
        /// All three DrawData outputs are out parameters, so the engine creates them and any values
        /// the caller held before are discarded.
        /// </summary>
        void Initialize3DAxisDrawData(int iAxisColor, int iNibColorBegin, int iNibColorEnd, int iAxisVertexCount, bool reversed, out DrawData ddAxis, out DrawData ddNibBegin, out DrawData ddNibEnd);
        void Initialize3DVertices(int iPointCountMajor, DrawDataType3D ddType, ref DrawData drawData);
        /// <summary>
        /// iVertex and iPoint are passed by ref, so the engine may move the caller's index. A loop
        /// that makes successive calls must not assume the index is unchanged after each call.
        /// </summary>
        void Update3DAxisPosition(ref DrawData ddAxis, ref int iVertex, ref Vector3 v1, ref Vector3 v2, ref Vector3 v3, ref Vector3 v4, ref Vector3 cameraLoc, bool oppositeNormals);
        void Update3DAxisNibPosition(ref DrawData ddAxis, ref int iVertex, ref Vector3 v1, ref Vector3 v2, ref Vector3 v3, ref Vector3 v4, ref Vector3 cameraLoc, bool oppositeNormals);
        void Update3DDrawDataPoint(ref DrawData drawData, ref int iPoint, ref Vector3 data, int color);
        void UpdatePointShapeDrawData(ref DrawData dd, int x, int y, PointShapeData pointShapeData);
        /// <summary>
        /// coordsWY is a ref array, so the caller's coordinate buffer may be replaced. The triangle
        /// variant additionally takes the cell row and the coordinates at that row.
        /// </summary>
        void InsertRowBackAndScrollToSurfaceGrid3DIndexedDrawData(DrawData drawData, int colCount, int rowCount, int newDataCopyCount, bool suppressLighting, bool oppositeNormals, ref float[] coordsWY);
        void InsertRowBackAndScrollToSurfaceGrid3DTriangleDrawData(DrawData drawData, int colCount, int rowCount, int newDataCopyCount, bool suppressLighting, bool oppositeNormals, int cellRow, float[] coordsAtRow, ref float[] coordsWY);
        bool IsAntiAliasSupported();
        bool IsDrawData3DIndexed(DrawData drawData);
        /// <summary>
        /// IndexBufferMaxSize is the related size limit to check.
        /// </summary>
        bool IsDrawDataTooBigForVertexBuffer(DrawData drawData);
        bool IsFpuPrecisionPreserved();
        /// <summary>
        /// The method returns a float and also outputs a collision point and a distance, so the hit
        /// result carries more than a yes or no.
        /// </summary>
        float IsMouseOver3DPieSlice(bool explode, Vector3 translation, DrawData pieDrawData, ref Ray pickRay, Vector3 vCamera, out Vector3 vMouseCollisionPoint, out float collisionDistance);
        bool IsMouseOverDrawData(DrawData dd, float x, float y);
        bool IsPositionOverDrawData(DrawData dd, float x, float y, Ray pickRay, Vector3[] aVectorsNormalTextured, Vector3[] aVectorsNormalNonTextured, out float distance, out Vector3 v3IntersectionPoint, bool returnFirst);
        /// <summary>
        /// This returns void, so the entire result comes back through the out distance, column and
        /// row.
        /// </summary>
        void IsMouseOverSurfaceSeries3D(DrawData drawData, int x, int y, Ray pickRay, int iIndicesPerRow, out float distance, out int mouseHitColumn, out int mouseHitRow);
        bool IsMouseOverTriangleDrawData(DrawData data, float x, float y, float tolerance, out int triangleHitIndex);
        bool IsTextureDisposed(int texture);
        bool IsMouseOverVolumeData(VolumeData drawData, float x, float y, SharpDX.Ray pickRay, Vector3[] aV3NormalTextured, Vector3[] aV3NormalNonTextured, out float distance, bool returnFirst);
        bool IsMouseOverEngineMesh(EngineMesh mesh, float x, float y, Ray pickRay, out float distance, out EngineMesh mouseOverMesh);
        bool IsReadyForDrawing();
        bool IsUsingHardwareRendering();
        bool IsValidDevice();
        bool IsWPFControl();
        /// <summary>
        /// Because of params, LoadEffect(flags) is legal and receives an empty tableAllocCounts
        /// array rather than null.
        /// </summary>
        object LoadEffect(EffectFlags flags, params int[] tableAllocCounts);
        DrawData Make3DBarShape2DDrawData(PointFloat centerPoint, SizeFloat size, BarShape3D shape, ColorRD color);
        /// <summary>
        /// The border points array and drawArea are passed by ref along with drawData, so one call
        /// can replace all three of the caller's variables.
        /// </summary>
        void MakeArcSectorDrawData(PointFloat center, double beginAngle, double endAngle, double angleIncInner, double angleIncOuter, double radius, ColorRD colorInner, ColorRD colorOuter, double thickness, bool separateLines, LinePattern linePattern, int linePatterScale, ref PointFloat[] drawDataBorderLinePoints, ref RectangleRD drawArea, ref DrawData drawData);
        DrawData MakeBeveledBoxDrawData3D(float width, float height, float depth, float bevelSize, Vector3 center, ColorRD color);
        DrawData MakeBorderRectDrawData(RectangleRD rect, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int color, LineJointMitering jointMetering);
        DrawData MakeBoxDrawData3D(float width, float height, float depth, Vector3 center, ColorRD color);
        DrawData MakeCenteredTriangleDrawData(PointFloat center, PointFloat[] pf, ColorRD color, bool clockwise);
        void MakeCircleSectorDrawData(PointFloat center, double beginAngle, double endAngle, double angleIncInner, double angleIncOuter, double radius, ColorRD colorInner, ColorRD colorOuter, double thickness, ref PointFloat[] drawDataBorderLinePoints, ref RectangleRD drawArea, ref DrawData drawData);
        DrawData MakeConeDrawData3D(float radius, float height, int sectorCount, Vector3 center, ColorRD color, bool reversed);
        DrawData MakeConeDrawData3D(float radius, float height, int sectorCount, Matrix TransformMatrix, ColorRD color);
        void MakeCylinder(PointFloat anchor, PointFloat center, float width, float height, float angle, ColorRD colorLeft, ColorRD colorCenter, ColorRD colorRight, ref DrawData drawData);
        DrawData MakeCylinderDrawData3D(float radius, float height, int sectorCount, Vector3 center, ColorRD color);
        void MakeEllipseSectorDrawData(PointFloat center, double startAngle, double endAngle, double axisAngle, float width, float height, ColorRD colorInner, ColorRD colorOuter, float thickness, ref DrawData drawData);
        DrawData MakeHighlightedTriangleDrawData(DrawData ddSource, ColorRD colorHighlight, double dGradientPositionPercents);
        void MakeHighLowAreaStencilDrawData(ref DrawData dd, DrawColumnForArea[] aCoords, float deceedCoordinate, float exceedCoordinate, bool xAxisReversed, bool makeStencil, ColorRD fillColor, ColorRD reverseFillColor, ref DrawData reversedDrawData);
        /// <summary>
        /// The four vertex and index buffers and staticSurfaceDrawDataType are ref, so the engine
        /// may create or replace them. intensityGridIsTooBig is also ref, which gives the caller a
        /// flag back alongside the three out DrawData and the stride.
        /// </summary>
        void MakeIntensityDrawData(double xAxisMin, double xAxisMax, bool xAxisReversed, int sweepPageIndex, float graphSegmentTop, float graphSegmentHeight, int iVertexCols, int iVertexRows, out DrawData ddIntensity, out DrawData ddCross, out DrawData ddNodes, int iVertexCount, int iTriangleCount, out int vertexStrideSize, bool mouseInteraction, IntensitySeriesOptimization optimization, IntensityFillStyle fillStyle, ContourLineTypeXY contourLineType, SurfaceWireframeType wireframeType, bool columnFirst, bool useCrossTriangulating, bool showNodes, int toneColor, IntensityRenderingPoint[][] renderingPoints, ref object vbStaticSurface0, ref object ibStaticSurface0, ref object vbStaticSurface1, ref object ibStaticSurface1, ref object ibStaticSurfaceCross0, ref object ibStaticSurfaceCross1, ref int staticSurfaceDrawDataType, ref bool intensityGridIsTooBig);
        /// <summary>
        /// A new texture is returned, and preserveTexture is a second texture assigned through out.
        /// The colour arrays and the min/max pixel values are ref, so the engine may rewrite them.
        /// </summary>
        TextureUVBase MakeIntensityPixelTexture(int sweepPageIndex, int iCols, int iRows, IntensityFillStyle fillStyle, bool columnFirst, int toneColor, ref int[][] fastColorsData, ref int[,] colorData, ref float fPixelMapMinValue, ref float fPixelMapMaxValue, out TextureUVBase preserveTexture);
        void MakeLineAndArrowTips(PointFloat[] coords, float width, LinePattern linePattern, int patternScale, LineAntialias aa, LineJointMitering joinMitering, int lineColor, ArrowStyle beginArrowTip, ArrowStyle endArrowTip, float endArrowAspectRatio, ref DrawData ddLineDrawData, ref DrawData ddBeginArrowTip, ref DrawData ddEndArrowTip);
        /// <summary>
        /// Overload example for the following MakeLineDrawData overloads. Ten arguments starting
        /// with preferredDDType bind to the overload with optional allowEndJoint and
        /// forceBeginJoint. A 13th argument that is a bool binds to the allowUseOfShaderPattern
        /// overload, an int[] binds to the colors overload, and null also binds to the colors
        /// overload because bool cannot be null.
        /// </summary>
        List<DrawData> MakeLineDrawData(DrawColumnForArea[] aCoords, bool drawMin, bool drawMax, bool dataBreaking, float widthLow, LinePattern linePatternLow, int patternScaleLow, LineAntialias aaLow, LineJointMitering joinMiteringLow, int colorLow, float widthHigh, LinePattern linePatternHigh, int patternScaleHigh, LineAntialias aaHigh, LineJointMitering joinMiteringHigh, int colorHigh, int coordsSkipCountFromBeginning);
        LineDrawDataType MakeLineDrawData(LineDrawDataType preferredDDType, ref DrawData ddRef, PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint, int[] colors);
        LineDrawDataType MakeLineDrawData(LineDrawDataType preferredDDType, ref DrawData ddRef, PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint, int[] colors, bool allowUseOfShaderPattern);
        /// <summary>
        /// This overload has no preferredDDType and returns nothing. Its per-point data is float[]
        /// values instead of int[] colors.
        /// </summary>
        void MakeLineDrawData(ref DrawData ddRef, PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint, float[] values);
        LineDrawDataType MakeLineDrawData(LineDrawDataType preferredDDType, ref DrawData ddRef, PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, bool allowEndJoint = false, bool forceBeginJoint = false);
        LineDrawDataType MakeLineDrawData(LineDrawDataType preferredDDType, ref DrawData ddRef, PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint, bool allowUseOfShaderPattern);
        /// <summary>
        /// These two overloads return a new DrawData instead of updating one passed by ref.
        /// </summary>
        DrawData MakeLineDrawData(PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, bool allowEndJoint = false, bool forceBeginJoint = false);
        DrawData MakeLineDrawData(PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint, bool allowUseOfShaderPattern);
        DrawData MakeLegendIconLineDrawData(int iconWidth, PointFloat[] points, bool separateLines, float width, LinePattern linePattern, LineAntialias aa, int color, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint);
        void  MakeLineSegmentsDrawData(ref DrawData dd, PointFloat[] points, float[] angles, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int color);
        /// <summary>
        /// This sits next to the geometry-shader option in MakePointDrawData3D and takes no
        /// arguments, so any switch it makes comes from engine state.
        /// </summary>
        void ChangeGeometryShader();
        void UpdateLineDrawData3D(ref DrawData dd, Vector3[] coordsW, bool separateLines, float width, LineOptimization lineOptimization, LinePattern linePattern, int patternScale, LineAntialias aa, ColorRD color, LineJointMitering lineJointMitering);
        DrawData MakeLineDrawData3D(Vector3[] coordsW, bool separateLines, float width, LineOptimization lineOptimization, LinePattern linePattern, int patternScale, LineAntialias aa, ColorRD color, LineJointMitering lineJointMitering);
        DrawData MakeLineDrawData3D(Vector3[] coordsW, bool separateLines, float width, LineOptimization lineOptimization, LinePattern linePattern, int patternScale, LineAntialias aa, ColorRD[] aColors, LineJointMitering lineJointMitering);
        /// <summary>
        /// texture and dd are both ref, so the call can produce a new texture handle and new draw
        /// data in the caller's variables.
        /// </summary>
        void MakeRectangleDrawData3D(double width, double height, int imageAlpha, bool useImage, BitmapFillLayout fillLayout, int imageWidth, int imageHeight, IBitmapData image, int tileCountWidth, int tileCountHeight, RenderingEngineBase.Material material, Vector3 cameraLocation, ref int texture, ref DrawData dd);
        DrawData MakeMultiColorRectListDrawData(PointFloat[] centerPoints, float width, float height, float borderWidth, float angle, Shape shape, GradientFillPoint gradientFill, Direction linearGradientDirection, ColorRD color1, ColorRD color2, ColorRD color3, ColorRD colorBorder, int[] primaryColors);
        DrawData MakePieSliceDrawData3D(float radius, float height, float cornerRadius, int sectorCount, int roundCount, double startAngle, double endAngle, Vector3 center, ColorRD color, out Vector3 vectorCenter, out Vector3 vectorDirectionStart, out Vector3 vectorDirectionEnd);
        DrawData MakePieSliceDrawData3DTorus(float radiusOuter, float radiusInner, float height, float cornerRadiusOuter, int sectorCount, int roundCount, double startAngle, double endAngle, Vector3 center, ColorRD color, out Vector3 vectorCenter, out Vector3 vectorDirectionStart, out Vector3 vectorDirectionEnd);
        DrawData MakePointDrawData(PointFloat[] points, ColorRD[] color);
        DrawData MakePointDrawData3D(PointFloat3DWithIndex[] coordsW, ColorRD color, int count);
        DrawData MakePointDrawData3D(PointFloat3DWithIndex[] coordsW, ColorRD[] aColor, int count);
        /// <summary>
        /// Sizes can be given as Vector2 or Vector3 arrays alongside the colors. useGeometryShader
        /// chooses between the two generation paths for the same inputs.
        /// </summary>
        void MakePointDrawData3D(ref DrawData drawdata, Vector3[] coordsW, int[] colors, Vector2[] sizes2D, Vector3[] sizes3D, PointShapeData psd, bool useGeometryShader);
        /// <summary>
        /// Two DrawData results come out of one call: the return value and ddClockwise through out.
        /// </summary>
        DrawData MakePolygon3DDrawData(PointDouble3D[] aPointsW, int iColor, RenderingEngineBase.Material material, out DrawData ddClockwise);
        DrawData MakePyramidDrawData3D(float width, float height, float depth, Vector3 center, ColorRD color, bool reversed);
        void MakeRectangle(PointFloat anchor, PointFloat center, float width, float height, float angle, ColorRD colorLeft, ColorRD colorRight, ref DrawData drawData);
        void MakeRectangle(RectangleRD rectF, double angle, ColorRD colorLeft, ColorRD colorRight, ref DrawData drawData);
        DrawData MakeRectangleDrawData(StockSeriesPointCoordinates[] points, ColorRD colorFillUp, ColorRD colorFillUpG, ColorRD colorFillDown, ColorRD colorFillDownG, GradientFill gradientFillTypeUp, GradientFill gradientFillTypeDown);
        DrawData MakeRectangleRotatedDrawData(RectangleRD rectF, double angle, ColorRD colorRect);
        /// <summary>
        /// The method both returns a DrawData and receives one by ref, so callers should use the
        /// returned value. transponedTexture defaults to false.
        /// </summary>
        DrawData MakeRectangleTextureDrawData(ref DrawData drawData, int texture, float xMin, float xMax, float yMin, float yMax, bool xAxisReversed, bool yAxisReversed, bool transponedTexture = false);
        DrawData MakeRectListDrawData(RectangleRD[] rectangles, ColorRD color, ColorRD colorGradient, Direction gradientDirection, float borderWidth, ColorRD borderColor);
        DrawData MakeRoundedCylinderDrawData3D(float radius, float height, float cornerRadius, int sectorCount, int roundCount, Vector3 center, ColorRD color);
        DrawData MakeShapeDrawData(PointFloat centerPoint, float width, float height, PointShape3D shape, ColorRD color);
        /// <summary>
        /// colors defaults to null and colorsSelector to Off, so callers that want per-point
        /// colouring must set both.
        /// </summary>
        void  MakeShapeListDrawData(ref DrawData ref_dd, PointFloat[] centerPoints, PointShapeData pointShape, bool allowDotData, bool forceDotData, int[] colors = null, PointColoringTarget colorsSelector = PointColoringTarget.Off);
        /// <summary>
        /// The cache sizes, vertex and index buffers, grid coordinates and draw-data type are all
        /// ref. One call can therefore rewrite the caller's cache state, which needs to be kept
        /// between calls.
        /// </summary>
        void MakeSurfaceSeriesDrawData3D(ref DrawData dd, ref DrawData ddSurfaceCache, RenderingEngineBase.SurfaceFillStyle m_fillStyle, int iVertexCount, ColorRD m_baseColor, IBitmapData image, int imageAlpha, bool bitmapFlipH, bool bitmapFlipV, int iVertexCols, int iVertexRows, ref Vector3[][] aGridCoordsW, ref int[] aSurfacePointColors, Vector2[][] aTextureVectors, int iTriangleCount, bool bUseVertexBuffers, ref int m_iCacheSurfaceSizeX, ref int m_iCacheSurfaceSizeZ, ref int m_iSizeX, ref int m_iSizeZ, bool m_bPrimarySurfaceSideLit, bool m_zAxism_bReversed, bool m_bSuppressLighting, bool bUseIndexedTriangleList, bool bIsSmoothShading, ref object m_vbStaticSurface, ref object m_ibStaticSurface, ref DrawDataType3D m_staticSurfaceDrawDataType, float[,] values);
        void MakeSurfaceSeriesWireFrameDrawData3D(int iVertexCols, int iVertexRows, ref DrawData m_ddWireframe, ref Vector3[][] aGridCoordsW, ref int[] aSurfacePointColors, LineOptimization lineOptimization, int iLineColor, float lineWidth, LinePattern linePattern, int linePatternScale, Vector3 vWireframeOffset, bool bWireframeSourcePointColors, bool bWireframeValuePointColors, float[,] values);
        /// <summary>
        /// Omitting dLineWidthInWorldCoords passes 0.0, fixed at the call site from this
        /// declaration.
        /// </summary>
        void MakeSurfaceSeriesContourLineDrawData3D(ref DrawData dd, int lineCount, List<Vector3[]> listRouteVectors, int stepLineColor, double contourLineWidth, Vector3 wireframeOffset, double dLineWidthInWorldCoords = 0.0);
        void MakeWaterfallSeriesDrawData3D(ref DrawData dd, ref DrawData ddSurfaceCache, ref DrawData ddWireframe, RenderingEngineBase.SurfaceFillStyle m_fillStyle, WaterfallWireframeType wireframeType, bool isRegularWireframeStyle, bool isWireframeSourcePointColoring, int wireframeColor, float wireframeWidth, LinePattern wireframeLinePattern, int wireframeLinePatternScale, Vector3 wireframeOffset, LineOptimization wireframeLineOptimization, int iVertexCols, int iVertexRows, ref Vector3[][] aGridCoordsW, ref Vector3[][] aBaseGridCoordsW, ref PointDouble3DColored[,] aPoints, double baseLevel, ColorRD baseColor, bool m_bPrimarySurfaceSideLit, bool m_bSuppressLighting, ref object m_vbStaticSurface, ref object m_ibStaticSurface, ref DrawDataType3D m_staticSurfaceDrawDataType);
        /// <summary>
        /// The three overloads differ only by color type: ColorRD, ColorRD[] or int. Passing an int
        /// literal binds to the int overload.
        /// </summary>
        void MakeTriangleDrawData(ref DrawData ddRef, PointFloat[] pf, ColorRD color, bool clockwise);
        void MakeTriangleDrawData(ref DrawData ddRef, PointFloat[] pf, ColorRD[] color, bool clockwise);
        void MakeTriangleDrawData(ref DrawData ddRef, PointFloat[] pf, int color, bool clockwise);
        void MakeTriangleListDrawData(ref DrawData ddRef, PointFloat[] pf, int color);
        void MakeTriangleStripDrawData(ref DrawData ddRef, PointFloat[] pf, int color);
        void MakeTriangleStripDrawData(ref DrawData ddRef, PointFloat3D[] pf, int color);
        DrawData MakeWallDrawDataFromTriangleList(PointFloat3DNormal[] aRegularVerts, PointFloat3DNormal[] aGridWallVerts);
        /// <summary>
        /// There are two measuring calls, a tight one and a plain one. They can return different
        /// rectangles for the same text and font.
        /// </summary>
        RectangleRD MeasureStringTight(string text, SharedFont font);
        RectangleRD MeasureString(string text, SharedFont font);
        /// <summary>
        /// ray is a ref struct, and distance is out, so it is assigned whatever the bool result is.
        /// </summary>
        bool MeshIntersects(object mesh, ref Ray ray, out float distance);
        
        int MaxTextureSize();
        void PanDrawData(DrawData drawData, float panX, float panY);
        void PrepareFor3D(bool flatShading);
        void PrepareRenderTargetSurfaceForSave(int width, int height);
        DrawData RebuildWireframeInner(IntensityRenderingPoint[][] renderingPoints, int iVertexCols, int iVertexRows, SurfaceWireframeType wireframeType, ColorRD lineColor, float width, LinePattern linePattern, int linePatternScale, LineAntialias lineAA);
        void RecreateGraphicsDevice(int iWidth, int iHeight, bool isXP);
        PointFloat[] RemoveSubsequentDuplicatePoints(PointFloat[] points);
        event RenderingEngineBase.EngineMessageHandler EngineMessage;
        /// <summary>
        /// Unlike RecreateGraphicsDevice, which returns void, ResetDevice reports success as a
        /// bool. Both take the same size and isXP arguments.
        /// </summary>
        bool ResetDevice(int iWidth, int iHeight, bool isXP);
        bool ReusingAATextureAsRenderTargetSupported();
        void SetAntiAliasFactor(ref uint factor);
        void SetPrimitiveVerticesPalettedByValue(bool v);
        /// <summary>
        /// The plane is a SharpDX RawVector4 interop type rather than a math Vector4.
        /// </summary>
        void SetClipPlane(int plane, RawVector4 planeNormal);
        void SetClipRect(RectangleRD value);
        void SetDepthStencilSurface(object surface);
        void SetFontsQuality(FontsRenderingQuality quality);
        void SetForceRecreateDeviceOnResize(bool value);
        void SetLighting(RDLight3DList lights, Vector3 cameraLocation);
        void SetMaterial(RenderingEngineBase.Material material);
        void SetRemoteDeskTopVendorId(int value);
        void SetRenderState(RenderState state, bool value);
        void SetRenderState(RenderState state, int value);
        void SetRenderState(RenderState state, float value);
        /// <summary>
        /// Overload example: a bool, int or float argument binds to the typed overloads above. An
        /// enum value has no implicit conversion to those types, so it binds to this generic one,
        /// whose constraint accepts enums.
        /// </summary>
        void SetRenderState<T>(RenderState state, T value) where T : struct, IConvertible;
        /// <summary>
        /// The sampler value is chosen by type: TextureAddress, TextureFilter or a raw int.
        /// </summary>
        void SetSamplerState(int sampler, SamplerState state, TextureAddress value);
        /// <summary>
        /// texture is a ref int, so the engine may write a different handle back. ReduceRefCount
        /// defaults to false.
        /// </summary>
        void SetRenderTarget(int index, ref int texture, bool ReduceRefCount = false);
        void SetSamplerState(int sampler, SamplerState state, TextureFilter value);
        void SetSamplerState(int sampler, SamplerState state, int value);
        void SetSizeChanged(bool value);
        void SetTexture(int stage, int texture);
        void SetTextureBytes(int texture, byte[] bytes, int width, int height);
        void SetTransform(TransformState transformstate, Matrix matrix);
        void SetViewAndProjectionMatrix(Matrix matrix);
        void SetWPFImage(object image);
        void SetVSync(bool vSync);
        DrawData ShiftDataX(List<DrawData> listDD, float oldShiftX);
        DrawData ShiftDrawData2D(DrawData dd, float shiftX, float shiftY);
        void StartDrawingFrame(bool allowRenderTargetChanging);
        bool StencilTestOnRenderTargetTextureNeedsDepthStencilSurface();
        /// <summary>
        /// The Store methods take the existing buffer as object and return the buffer to use from
        /// then on. Callers should keep the returned object rather than the one they passed in.
        /// </summary>
        object StoreIndexBufferDataFromIndices(Object indexBuffer, DrawData drawData, bool isDynamic);
        Object StoreVertexBufferDataFrom3DVertices(Object vertexBuffer, DrawData drawData, bool isDynamic);
        Object StoreVertexBufferDataFromVertices(Object vertexBuffer, DrawData drawData, bool isDynamic, out int vertexStrideSize);	
        bool SupportGettingSamplerState();
        bool TextureSizeMatch(int texture, int width, int height);
        /// <summary>
        /// The colors are given both as a jagged int[][] and as a rectangular int[,]. columnsFirst
        /// selects the traversal order over sizeX by sizeY.
        /// </summary>
        void UpdateColorFieldsInVertexBuffer(Object vb, int[][] aData, int sizeX, int sizeY, bool columnsFirst, int[,] aColor);
        /// <summary>
        /// texture is out, so the engine assigns the handle whatever value the caller held.
        /// </summary>
        void UpdateIntensityGridPixelTexture(DrawData drawData, out int texture, int cols, int rows);
        /// <summary>
        /// Both DrawData arrays are ref, so the destination array may be reallocated.
        /// </summary>
        void UpdateMapStencilAreaDrawData(ref DrawData[] aDDSource, ref DrawData[] aDD);
        void UpdatePolygon3DMousePoints(DrawData m_dd, ref Matrix worldTransform, ref Vector3[] m_aV3NormalTextured, ref Vector3[] m_aV3NormalNonTextured);
        void UpdateSurfaceGridSeries3DDrawData(ref DrawData sourceData, ref DrawData surface, ref DrawData surfaceCache, ref object vbStaticSurface, ref object ibStaticSurface, ref float[] aCoordsWY, ref DrawDataType3D drawDataType, ref float[,] aSurfaceData, int iColCount, int iRowCount, int iNewDataCopyCount, bool m_bSuppressLighting, bool bOppositeNormals, bool bUseVertexBuffers, bool bUseExistingIndexBuffers);
        /// <summary>
        /// aFastValuesData and aData are ref, so the engine can replace the caller's value arrays
        /// while updating the buffer.
        /// </summary>
        void UpdateValueFieldsInVertexBuffer(Object data, int sizeX, int sizeY, bool columnsFirst, ref double[][] aFastValuesData, ref float[,] aData);
        /// <summary>
        /// The volume setters each take a VolumeData and return void, and none of them gives
        /// feedback through its return value.
        /// </summary>
        void UpdateVolumeSmoothness(VolumeData volume, float s);
        void UpdateVolume(VolumeData volume, byte[] bytes, int width, int height, int AmountOfSlices);
        void UpdateVolumeEmptySpaceSkippingSamplingRate(VolumeData volume, int s);
        void UpdateVolumeBrtightness(VolumeData volume, float R, float G, float B);
        void UpdateVolumeDarkness(VolumeData volume, float R, float G, float B);
        void UpdateVolumeSliceRange(VolumeData volume, float xMin, float yMin, float zMin, float xMax, float yMax, float zMax);
        void UpdateVolumeThreashold(VolumeData volume, float xMin, float yMin, float zMin, float xMax, float yMax, float zMax);
        /// <summary>
        /// skip is passed together with the min and max RGB bounds of the colour range.
        /// </summary>
        void UpdateColorToClip(VolumeData volume, float rmin, float gmin, float bmin, float rmax, float gmax, float bmax, bool skip);
        /// <summary>
        /// The sampling options combine an enabled flag, a manual rate, a target FPS and a min/max
        /// rate range in one call.
        /// </summary>
        void UpdateVolumeSamplingRateOptions(VolumeData volume, bool enabled, int manualSamplingRate, int targetFPS, int samplingRateMin, int samplingRateMax, int inerthness);
        void UpdateVolumeRayFunction(VolumeData volume, RayFunction rayF);
        void UpdateVolumeOpacity(VolumeData volume, float opacity);
        bool UseAuxSurface();
        bool UseSaveSurface();
        bool VSync();
        /// <summary>
        /// The margins are ints in the order left, top, right, bottom. The DPI factors are passed
        /// separately as floats, together with a DpiAware flag.
        /// </summary>
        void SetMargins(int left, int top, int right, int bottom);
        void SetDpiFactor(float dpix, float dpiy, bool DpiAware);

        void UpdateTextureFromStream(int texture, Stream stream);

        /// <summary>
        /// The mesh to instance is passed as object, in the same way as other mesh handles. Two
        /// data-breaking flags go along with the point array.
        /// </summary>
        void MakeInstancedPointDrawData3D(ref DrawData dd, PointFloat3DWithIndex[] aCoords, object m_mesh, ColorRD color, bool dataBreakingEnabled, bool dataBreakIsNaN);
        /// <summary>
        /// FPS and IsQLAASupported are read-only, while QLAA also has a setter.
        /// </summary>
        double FPS { get; }
        bool IsQLAASupported { get; }
        bool QLAA { get; set; }
        /// <summary>
        /// The view port is passed in as a rectangle, and a RectangleRD is returned.
        /// </summary>
        RectangleRD SetViewPort(RectangleRD viewPort);
        void UpdateColorOffsetAndFactorConstantBuffers(ColorRD[] colors, float[][] aaOffsetsAndFactor);
        /// <summary>
        /// Blocks of data are accepted as float or double, and a shared properties object goes to
        /// both the update call and the render call. Render also takes a seriesIndex.
        /// </summary>
        void UpdateMultiSeriesDrawData(ref DrawData dd, double[][,] aaData, float[][][] aaaBlockData, double[][][,] aaaBlockDataDouble, MultiSeriesCommonProperties properties);
        void RenderMultiSeriesDrawData(DrawData dd, MultiSeriesCommonProperties properties, int seriesIndex);
        void PrepareRenderRectangles();
        /// <summary>
        /// The rectangles, colors, factor coefficients, rect types and clip data are passed as
        /// separate lists that go together. drawData is ref, so it may be replaced.
        /// </summary>
        void RenderRectangles(List<double[,]> rectangles, List<ColorRD> colors, List<double[]> factorCoeff, List<RectType[]> rectTypes, List<RectangleRD> listClipRects, List<DrawData> listClipAreas, ColorRD stencilClearColor, DrawData ddFill, ref DrawData drawData, int seriesIndex);
        void Order3DTriangles(DrawData dd, Vector3 cameraLocation);
        /// <summary>
        /// Three calls make up the OIT sequence: a prepare call with an enable flag, a render call
        /// and a restore call, all without a shared token.
        /// </summary>
        void PrepareRenderWithBlendOIT(RectangleRD rect, bool enableOIT);
        void RenderWithBlendOIT(RectangleRD rect);
        void RestoreFromBlendOITRendering();
        /// <summary>
        /// The result is the same LineDrawDataType that the MakeLineDrawData overloads return.
        /// </summary>
        LineDrawDataType GetDDType(DrawData dd);
        /// <summary>
        /// The partial update takes uint start indices and counts for angle and amplitude. The full
        /// update takes only the data array.
        /// </summary>
        void UpdateIntensityPolarPartialDrawData(ref DrawData dd, double[,] data, uint angleStart, uint amplitudeStart, uint angleCount, uint amplitudeCount);
        void UpdateIntensityPolarDrawData(ref DrawData dd, double[,] data);
        void RenderIntensityPolarDrawData(ref DrawData drawData,PointFloat center, float startAngle, float angleInc, float minAmplitude, float amplitudeInc);
        #endregion

    }
}
