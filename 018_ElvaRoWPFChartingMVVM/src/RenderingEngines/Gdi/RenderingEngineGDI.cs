// RenderingEngineGDI: the chart's GDI engine m_reGDI (round-view, print and file frames), an IRenderingEngine. It draws
// through GdiRenderer; the device context is ChartItemBinding (the destination is Item, the file name Text) and the
// draw data is RenderPrimitive.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using ElvaRo.Common.InternalEnums;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using SharpDX;
using SharpDX.Mathematics.Interop;
using BindableCharting = ElvaRo.WPF.BindableCharting;
using LineJointMitering = ElvaRo.RenderingDefinitions.LineJointMitering;


namespace ElvaRo.RenderingEngines.Gdi
{
    /// <summary>
    /// GDI Rendering engine for LightningChart.
    /// </summary>
    [Description("GDI Rendering engine for LightningChart.")]
    internal class RenderingEngineGDI : IRenderingEngine
    {
        #region Private fields

        /// <summary>
        /// Copied into the device by the AllowClipOptimization setter. The device is created with
        /// the chart, so this initial value is not pushed to it here.
        /// </summary>
        private bool m_bAllowClipOptimization = true;
        private global::GdiRenderer m_Device;
        private global::ChartItemBinding m_Context;
        private bool m_bInitOK;
        private volatile bool m_bDisposing;
        private bool m_bDisposed = false;

        [NonSerialized]
        private PointFloat m_pfPrintOffset;
        [NonSerialized]
        private int m_iClearingColor = SharpDX.Color.Black.ToAbgr();
        [NonSerialized]
        private RectangleRD m_ClientRect;
        private DisposableContainer<TextureGdi> m_TextureUVContainer = new DisposableContainer<TextureGdi>();
        
        /// <summary>
        /// Sets the exception throwing flag. If true, "can't use in GDI" features throw exception. If false, it's tried anyway.
        /// </summary>
        const bool m_ThrowIfNotImpelemented = false;
        #endregion

        #region Constructor and Dispose

        /// <summary>
        /// Creates the GDI+ engine for one output destination (print, image or vector file). After
        /// construction the engine reports Usable until it is disposed.
        /// </summary>
        internal RenderingEngineGDI(ElvaRo.WPF.ChartingMVVM.LightningChart Chart, 
            ElvaRo.Common.InternalEnums.Destination Destination, 
            string FileName)
        {
            // The context must exist before the device, because the device is built from it and
            // reads its destination and file name.
            m_Context = new global::ChartItemBinding(Chart, Destination, FileName);
            m_Device = new global::GdiRenderer(m_Context, Chart);
            m_bInitOK = true;
        }

        /// <summary>
        /// Finalization is suppressed before the real work, so a failure inside Dispose(true) still
        /// leaves no finalizer pass on a half-disposed object.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            // Raised first so Usable and IsDisposing turn false for the whole teardown, not only
            // after it completes.
            m_bDisposing = true;
            if (disposing)
            {
                if (m_TextureUVContainer != null)
                    m_TextureUVContainer.Dispose();
                if (m_Device != null)
                    m_Device.Dispose();
            }

            // References are cleared for both disposing and non-disposing calls. Any later call
            // that reaches m_Device or m_Context after Dispose will meet null.
            m_TextureUVContainer = null;
            //Remove reference from device
            m_uiFrameCount = 0;
            m_Context = null;
            m_Device = null;
            m_bInitOK = false;
            m_bDisposed = true;
        } 
        #endregion

        #region Properties / Events

        /// <summary>
        /// Changing the value also updates the device's own copy. Setting the same value again does
        /// nothing.
        /// </summary>
        public bool AllowClipOptimization
        {
            get { return m_bAllowClipOptimization; }
            set 
            {
                if (m_bAllowClipOptimization == value)
                    return;

                m_bAllowClipOptimization = value;

                if (m_Device != null)
                    m_Device.m_active = value;
            }
        }

        /// <summary>
        /// True only between construction and the start of Dispose.
        /// </summary>
        public bool Usable
        {
            get { return m_bInitOK && !m_bDisposing && !m_bDisposed; }
        }

        /// <summary>
        /// The device is re-initialised only when the name actually changes, so assigning the same
        /// path costs nothing.
        /// </summary>
        public string fileName
        {
            get { return m_Context.Text; }
            set
            {
                if (m_Context.Text != value)
                {
                    m_Context.Text = value;

                    m_Device.BeginDrawing();
                }
            }
        }
        /// <summary>
        /// A change of destination re-initialises the device and then re-applies offsets. The order
        /// matters: UpdateOffsets needs the new graphics objects that ReInit creates.
        /// </summary>
        internal ElvaRo.Common.InternalEnums.Destination destination
        {
            get { return m_Context.Item; }
            set
            {
                // Print is the one destination that is re-initialised even when the same value is
                // assigned again.
                if (m_Context.Item != value
                    ||                                                      //Do this also when re-asigning the same destination as Print rendering requires it.
                    m_Context.Item == Destination.Print)
                {
                    m_Context.Item = value;

                    m_Device.BeginDrawing();

                    UpdateOffsets();
                }
            }
        }

        internal int ClearingColor
        {
            get { return m_iClearingColor; }
            set
            {
                if (m_iClearingColor != value)
                {
                    m_iClearingColor = value;
                }
            }
        }

        /// <summary>
        /// Every assignment re-applies offsets, even when the value is unchanged. It only changes
        /// the drawing transform while the destination is Print.
        /// </summary>
        internal PointFloat PrintOffset
        {
            get { return m_pfPrintOffset; }
            set
            {
                m_pfPrintOffset = value;
                UpdateOffsets();
            }
        } 

        #endregion

        #region Device Events
#pragma warning disable 0067 // The event 'RenderingEngineGDI.DeviceCreated' is never used
        public event EventHandler DeviceCreated;
#pragma warning restore 0067
#pragma warning disable 0067 // The event 'RenderingEngineGDI.DeviceDestroyed' is never used
        public event EventHandler DeviceDestroyed;
#pragma warning restore 0067
#pragma warning disable 0067 // The event 'RenderingEngineGDI.DeviceLost' is never used
        public event EventHandler DeviceLost;
#pragma warning restore 0067
#pragma warning disable 0067 // The event 'RenderingEngineGDI.DeviceReset' is never used
        public event EventHandler DeviceReset;
#pragma warning restore 0067
#pragma warning disable 0067 // The event 'RenderingEngineGDI.EngineMessage' is never used
        public event RenderingEngineBase.EngineMessageHandler EngineMessage;
#pragma warning restore 0067 

        #endregion // Device Events

        #region Helpers

        /// <summary>
        /// Converts the engine's numeric line parameters into a chart LineStyle. Antialias, pattern
        /// and color are cast or converted one to one, with no range checks.
        /// </summary>
        ElvaRo.WPF.ChartingMVVM.LineStyle CreateChartLineStyle(LineAntialias aa, int lineColor, LinePattern linePattern, int patternScale, float width)
        {
            return new ElvaRo.WPF.ChartingMVVM.LineStyle(null)
            {
                AntiAliasing = (ElvaRo.WPF.ChartingMVVM.LineAntialias)aa,
                Color = lineColor.ToColor(),
                Pattern = (ElvaRo.WPF.ChartingMVVM.LinePattern)linePattern,
                PatternScale = patternScale,
                Width = width
            };
        }

        /// <summary>
        /// Makes a circle/circle sector. To be used from other places as well than Make2DDrawData.
        /// </summary>
        /// <param name="center"></param>
        /// <param name="radius"></param>
        /// <param name="StartAngle">Makes full circle if 0.</param>
        /// <param name="EndAngle"></param>
        protected PointFloat[] MakeCircleData(PointFloat center, double radius, double StartAngle = 0, double EndAngle = 0)
        {
            // Radii below one pixel produce no geometry. Callers receive null and must handle it.
            if (radius < 1)
                return null;

            double beginAngle = StartAngle;
            double endAngle = EndAngle;

            bool fullCircle = false;
            double full = m_2PI;
            // The span is taken modulo 2*PI, so a span of exactly one turn becomes zero. That zero
            // is caught by the next test and treated as a full circle.
            double inc = (endAngle - beginAngle) % full;

            // A span of about zero or about one full turn (tolerance 1e-5 rad) is drawn as a
            // closed full circle. An equal start and end angle therefore means a circle, not an
            // empty arc.
            if (Math.Abs(inc) < 0.00001 || Math.Abs(inc - full) < 0.00001)
            {
                inc = full;
                fullCircle = true;
            }

            // The step count grows with the square root of the radius: |span| * r / sqrt(2r).
            // Example: r = 50 over a full circle gives 6.283 * 50 / 10 = 31 steps, so 32 points.
            int arcSteps = (int)Math.Abs(inc * radius / Math.Sqrt(2 * radius));
            if (arcSteps < 1)
                return null;

            // Very large arcs (more than 20000 steps) return null rather than a huge polyline.
            if (arcSteps > 20000)
                return null;

            PointFloat[] data = new PointFloat[arcSteps + 1];
            float fCX = center.X;
            float fCY = center.Y;
            double angle = beginAngle;
            float cos = (float)Math.Cos(angle);
            float sin = (float)Math.Sin(angle);
            float yc = (float)(fCX + cos * radius);
            float xc = (float)(fCY - sin * radius);

            double angleInc = inc / arcSteps;
            // A full circle computes only arcSteps points. The last slot is then copied from the
            // first point so the outline closes exactly, with no floating-point gap.
            int end = fullCircle ? arcSteps : (arcSteps + 1);

            for (int i = 0; i < end; i++)
            {
                // Y is subtracted because screen Y grows downward. Positive angles therefore run
                // counter-clockwise on screen.
                xc = (float)(fCX + Math.Cos(angle) * radius);
                yc = (float)(fCY - Math.Sin(angle) * radius);
                data[i].X = xc;
                data[i].Y = yc;

                angle += angleInc;
            }

            if (fullCircle)
            {
                data[arcSteps].X = data[0].X;
                data[arcSteps].Y = data[0].Y;
            }

            return data;
        }
        #endregion

        #region Implemented functions

        public void SetPrimitiveVerticesPalettedByValue(bool v)
        {

        }
        /// <summary>
        /// Print output is shifted by PrintOffset on both the GDI+ and the SVG graphics. Every
        /// other destination clears the surface and returns to an untranslated transform.
        /// </summary>
        private void UpdateOffsets()
        {
            if (m_Context.Item == Destination.Print)
            {
                if (m_Device.m_graphics != null)
                {
                    // TranslateTransform adds to the current matrix. Resetting to identity first
                    // keeps repeated calls from adding the offset more than once.
                    m_Device.m_graphics.Transform = new System.Drawing.Drawing2D.Matrix();
                    m_Device.m_graphics.TranslateTransform(m_pfPrintOffset.X, m_pfPrintOffset.Y);
                }
                if (m_Device.m_vectorWriter != null)
                    m_Device.m_vectorWriter.TranslateTransform(m_pfPrintOffset.X, m_pfPrintOffset.Y);
            }
            else
            {
                m_Device.Clear(m_iClearingColor);
                if (m_Device.m_graphics != null)
                    m_Device.m_graphics.ResetTransform();
                if (m_Device.m_vectorWriter != null)
                    m_Device.m_vectorWriter.ResetTransform();
            }
        }

        /// <summary>
        /// Rebuilds the device and then re-applies offsets, because ReInit creates new graphics
        /// objects whose transforms start at identity.
        /// </summary>
        internal void ReInit()
        {
            m_Device.BeginDrawing();
            UpdateOffsets();
        }

        /// <summary>
        /// Only resets the frame counter. The device is already created in the constructor, so this
        /// always reports success.
        /// </summary>
        public bool Initialize(Object parentControl, ElvaRo.RenderingDefinitions.EngineInitSettings initSettings)
        {
            m_uiFrameCount = 0;

            return true;
        }

        public void InitializeXYDraw()
        {
        }

        public void Initialize3DVertices(int iPointCountMajor, DrawDataType3D ddType, ref DrawData drawData)
        {
            drawData = null;
        }

        public void Initialize3DAxisDrawData(int iAxisColor, int iNibColorBegin, int iNibColorEnd, int iAxisVertexCount, bool reversed, out DrawData ddAxis, out DrawData ddNibBegin, out DrawData ddNibEnd)
        {
            ddAxis = null;
            ddNibBegin = null;
            ddNibEnd = null;
        }

        public void Clear(ColorRD color, float depth = 1.0f, int stencil = 0)
        {
            m_Device.Clear(color.ToArgb());
        }

        /// <summary>
        /// Lists are handled recursively, one element at a time. Each non-list element applies the
        /// stencil right away, so a list applies it once per element.
        /// </summary>
        public void ClearDataFromStencil(DrawData dd)
        {
            if (dd == null)
                return;

            if (dd is System.Collections.IList)                
            {
                foreach (DrawData lddd in (dd as System.Collections.IList))
                    ClearDataFromStencil(lddd);
                return;
            }

            global::RenderPrimitive dddgdi = dd as global::RenderPrimitive;
            // Only GDI draw data can be cut from the stencil. Data from another engine throws an
            // exception.
            if (dddgdi == null)
                throw new ArgumentException("Wrong type of DrawData given.");
            m_Device.AddExcludedRegion(dddgdi);
            m_Device.ApplyClipPaths();
        }

        public void ClearStencil(ColorRD color, int stencil = 0)
        {
            m_Device.ResetClipPaths();
        }

        public void DeleteRenderingDataAfterX(DrawData ddSource, float xLimit)
        {
        }

        public void DeleteRenderingDataBeforeX(DrawData data, float xLimit)
        {
        }

        /// <summary>
        /// Lists are disposed element by element. A single global::RenderPrimitive is released through the
        /// device, so resources the device tracks for it are freed too. Any other object is
        /// ignored.
        /// </summary>
        public void DisposeDrawData(object data)
        {
            if (data is List<global::RenderPrimitive>)
            {
                foreach (global::RenderPrimitive ddd in data as List<global::RenderPrimitive>)
                    DrawData.Dispose(ddd);
                return;
            }
            if (data is List<DrawData>)
            {
                foreach (DrawData ddd in data as List<DrawData>)
                    DrawData.Dispose(ddd);
                return;
            }

            global::RenderPrimitive dd = data as global::RenderPrimitive;
            if (dd != null)
                m_Device.ReleasePrimitive(dd);
        }

        public void DisposeMesh(ref object mesh)
        {
        }

        public void DisposeIndexBuffer(ref object buffer)
        {
        }

        public void DisposeSurface(object surface)
        {
        }

        public void DisposeTexture(int texture)
        {
        }

        public void DisposeVertexBuffer(ref object buffer)
        {
        }

        public void EndDraw()
        {
        }

        /// <summary>
        /// Each frame end flushes pending GDI+ drawing to the target and counts the frame. It
        /// always reports OK, whatever skipRendering or errorState say.
        /// </summary>
        public EnumEndDrawingFrameResult EndDrawingFrame(bool skipRendering, bool errorState = false)
        {
            m_uiFrameCount++;
            m_Device.EndDrawing();
            m_bFlushedSinceStart = true;
            return ElvaRo.RenderingDefinitions.EnumEndDrawingFrameResult.OK;
        }

        public void EndRenderingForSave(int width, int height)
        {
        }

        public void EndRenderWPF()
        {
        }

        public void EndScene()
        {
        }

        public void EnableAuxDepthStencilSurface()
        {
        }

        public void DisableAuxDepthStencilSurface()
        {
        }

        public void EnableAntiAlias(bool enable)
        {
        }

        public void DisableLights()
        {
        }

        public void DisableStencil()
        {
            m_Device.RestoreClipRect();
        }

        public void DrawCheckBox(int x, int y, int size, int borderWidth, bool isChecked, ColorRD colorCheckBox, ColorRD colorCheckMark)
        {
        }

        public bool DrawData3DContainsPrimitiveVerticesWithNormals(DrawData drawData)
        {
            return false;
        }
        public void DrawDataAsStencil(DrawData dd)
        {
            DrawDataAsStencil(dd, true);
        }

        /// <summary>
        /// Nested list elements are added with Apply = false. The stencil is then applied only
        /// once, after the whole list has been added.
        /// </summary>
        private void DrawDataAsStencil(DrawData dd, bool Apply)
        {
            if (dd == null)
                return;

            if (dd is System.Collections.IList)
            {
                foreach (DrawData lddd in (dd as System.Collections.IList))
                    DrawDataAsStencil(lddd, false);
            }
            else
            {
                global::RenderPrimitive dddgdi = dd as global::RenderPrimitive;
                if (dddgdi == null)
                    throw new ArgumentException("Wrong type of DrawData given.");
                m_Device.AddClipRegion(dddgdi);
            }

            if (Apply)
                m_Device.ApplyClipPaths();
        }

        public void DrawMesh(object mesh)
        {
        }

        public void DrawEngineMesh(EngineMesh meshFill, EngineMesh meshWireframe, bool drawFill, bool drawWireframe, Cull cull, ShadeMode shadeMode, ColorRD HighlightColor)
        {
        }

        public void DrawPolyLine(PointFloat[] polyLinePoints, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int color, LineJointMitering jointMitering)
        {
        }

        public void DrawRect(RectangleRD rectangle, ColorRD color)
        {
        }

        public RectangleRD DrawRotatedBorder(RectangleRD rect, PointFloat anchor, double angle, BorderType borderStyle, float borderW, ColorRD colorBorderStart, ColorRD colorBorderStop)
        {
            return m_Device.DrawBorder(rect, anchor, angle, (ElvaRo.WPF.ChartingMVVM.BorderType)borderStyle, borderW, colorBorderStart, colorBorderStop);
        }

        /// <summary>
        /// Draws with an empty BitmapFill and returns the unrotated location and size. The angle is
        /// passed on, but the returned rectangle does not reflect the rotation.
        /// </summary>
        public RectangleRD DrawRotatedRectBordered(PointFloat anchor, PointFloat location, SizeFloat size, ColorRD colorStart, ColorRD colorStop, Direction fillDirection, double angle, BorderType borderStyle, float borderW, ColorRD colorBorderStart, ColorRD colorBorderStop)
        {
            var txt = new ElvaRo.WPF.ChartingMVVM.BitmapFill();
            m_Device.DrawBitmapFill(anchor, location, size, txt, angle, 0f);
            return new RectangleRD(location.X, location.Y, size.Width, size.Height);
        }

        /// <summary>
        /// Draws through the batch path with a single item, so plain and rotated strings share one
        /// code path in the device.
        /// </summary>
        public void DrawString(string text, PointFloat location, SharedFont font, ColorRD color, Alignment horizontalAlign, Alignment verticalAlign)
        {
            RectangleRD removeThis2 = new RectangleRD();
            BatchTextDrawItem tdi = new BatchTextDrawItem(null, null, text, location, font, color, horizontalAlign, verticalAlign, 0, ref removeThis2);
            DrawRotatedString(tdi);
        }

        /// <summary>
        /// Draws a rotated string
        /// </summary>
        /// <param name="btdi">A BatchTextDrawItem to draw.</param>
        public void DrawRotatedString(BatchTextDrawItem btdi)
        {
            BatchTextDrawItem[] batch = new BatchTextDrawItem[] { btdi };
            m_Device.DrawTexts(batch);
        }

        /// <summary>
        /// Draws a rotated string
        /// </summary>
        /// <param name="text">The string to be drawn</param>
        /// <param name="location">The location to which the text is placed/anchored.</param>
        /// <param name="anchor">Description of the anchor &lt;0.0f,0.0f&gt to &lt;1.0f,1.0f&gt; (anchor for our text in relation to its rectangle)</param>
        /// <param name="font">The text font</param>
        /// <param name="color">Color of the text</param>
        /// <param name="angle">The drawing angle in radians</param>
        /// <param name="rectTextMeasured">The pre-measured rectangle with zeroed relative coordinate. If given, not measured again.</param>
        public void DrawRotatedString(string text, PointFloat location, PointFloat anchor, SharedFont font, ColorRD color, double angle, ref RectangleRD rectTextMeasured)
        {
            m_Device.DrawText(text, location, anchor, font, color, angle, ref rectTextMeasured);
        }

        public void DrawRotatedStringBatch(List<BatchTextDrawItem> listItems, bool bRecreateStencilState = false)
        {
            m_Device.DrawTexts(listItems);
        }

        /// <summary>
        /// Contour text is drawn with the same batch routine as plain text, so no contour is added
        /// in this engine.
        /// </summary>
        public void DrawRotatedContourStringBatch(List<BatchTextDrawItem> listItems, bool bRecreateStencilState = false)
        {
            m_Device.DrawTexts(listItems);
        }

        public bool DrawRotatedTexturedRect(PointFloat anchor, PointFloat location, SizeFloat size, int texture, BitmapFillLayout layout, int srcImageWidth, int srcImageHeight, ColorRD bitmapTintColor, double angle, float borderInset)
        {
            return false;
        }

        public bool DrawRotatedTexturedRect(RectangleRD rectVisible, RectangleRD rectTarget, int texture, BitmapFillLayout layout, int srcImageWidth, int srcImageHeight, ColorRD bitmapTintColor, double angle, float borderInset)
        {
            return false;
        }

        public void DrawTexture(int texture, int left, int top, int width, int height)
        {
        }

        public void DrawTexture(int texture, int left, int top, int width, int height, bool mirrorX, bool mirrorY)
        {
        }

        public bool DrawMapTexture(int texture, int left, int top, int width, int height, ref RectangleRD rectCopy)
        {
            return false;
        }

        public void DrawVolume(VolumeData mesh, bool backFaceRerender) { }

        public void DrawWith3DDrawData(DrawData dd)
        {
        }

        public void DrawWithDrawData(object drawData)
        {
            if (drawData is List<global::RenderPrimitive>)
            {
                foreach (object dddgdi in drawData as List<global::RenderPrimitive>)
                    DrawWithDrawData(dddgdi);
                return;
            }
            DrawWithDrawData(drawData as DrawData);
        }

        public void DrawWithDrawData(DrawData drawData)
        {
            if (drawData == null)
                return;

            global::RenderPrimitive dddgdi = drawData as global::RenderPrimitive;
            if (dddgdi == null)
                throw new ArgumentException("Requested GDI Engine to draw some other engines DrawData");

            m_Device.DrawPrimitive(dddgdi, false);
        }
        public void UpdatePaletteBuffers(float[] values, int[] color)
        {

        }
        public bool DrawWithVertexAndIndexBufferData(object vertexBuffer, object indexBuffer, int type, int vertexStrideSize)
        {
            return false;
        }

        public bool DrawWithVertexAndIndexBufferData3D(DrawData drawData)
        {
            return false;
        }

        public bool DrawWithVertexBufferData(object vertexBuffer, DrawData drawDataContainingType, int vertexStrideSize)
        {
            return false;
        }

        public bool DrawWithVertexBufferData3D(object vertexBuffer, DrawDataType3D type)
        {
            return false;
        }

        public void SetAntiAliasFactor(ref uint factor)
        {
        }

        public void SetClipPlane(int plane, RawVector4 planeNormal)
        {
        }

        public void SetClipRect(RectangleRD value)
        {
            m_Device.SetClipRect(value);
        }

        public void SetDepthStencilSurface(object surface)
        {
        }

        public void SetFontsQuality(FontsRenderingQuality quality)
        {
        }

        public void SetForceRecreateDeviceOnResize(bool value)
        {
        }

        public void SetLighting(BindableCharting.RDLight3DList lights, Vector3 cameraLocation)
        {
        }

        public void SetMaterial(RenderingEngineBase.Material material)
        {
        }

        public void SetRemoteDeskTopVendorId(int value)
        {
        }

        public void SetRenderState(RenderState state, bool value)
        {
        }

        public void SetRenderState(RenderState state, int value)
        {
        }

        public void SetRenderState(RenderState state, float value)
        {
        }

        public void SetRenderState<T>(RenderState state, T value) where T : struct, IConvertible
        {
        }

        public void SetRenderTarget(int index, ref int texture, bool ReduceRefCount = false)
        {
        }

        public void SetSamplerState(int sampler, SamplerState state, TextureAddress value)
        {
        }

        public void SetSamplerState(int sampler, SamplerState state, TextureFilter value)
        {
        }

        public void SetSamplerState(int sampler, SamplerState state, int value)
        {
        }

        public void SetSizeChanged(bool value)
        {
        }

        public void SetTexture(int stage, int texture)
        {
        }

        public void SetTextureBytes(int texture, byte[] bytes, int width, int height)
        {
        }

        public void SetTransform(TransformState transformstate, Matrix matrix)
        {
        }

        public void SetVertexShader(object value)
        {
        }

        public void SetViewAndProjectionMatrix(Matrix matrix)
        {
        }

        public void SetWPFImage(object image)
        {
        }

        public void SetVSync(bool vSync)
        {
        }

        public bool IsReadyForDrawing()
        {
            return true;
        }

        /// <summary>
        /// Not supported.
        /// Debug info not available for GDI
        /// </summary>
        public string DebugInfo
        {
            get { return ""; }
        }

        private uint m_uiFrameCount = 0;
        public uint FrameCount
        {
            get { return m_uiFrameCount; }
        }

        #endregion Implemented functions

        #region Not Implemented functions / Methods

        public bool AntiAliasActive()
        {
            return false;
        }

        public uint AntiAliasFactor()
        {
            return 0;
        }

        public void BeginRenderWPF(int width, int height)
        {
        }

        public RectangleRD CalcRotatedRectBoundsRect(SizeFloat size, double angle, PointFloat anchor, PointFloat location)
        {
            return RenderingEngineBase.CalcRotatedRectBoundsRectStatic(size, angle, anchor, location);
        }

        public float CalculateWallDistance(DrawData drawData, ref Vector3 camLocation, ref float fRefDistance)
        {
            return 0.0f;
        }

        public ElvaRo.RenderingDefinitions.IBitmapData CaptureRenderTargetToBitmap(int surface = -1)
        {
            return null;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="antialiasOptions"></param>
        /// <returns></returns>
        public ElvaRo.RenderingDefinitions.IBitmapData CaptureToBitmap(BindableCharting.BitmapAntialiasOptions antialiasOptions)
        {
            return null;
        }

        public byte[] CaptureToByteArray(out int width, out int height, out BindableCharting.PixelFormat format)
        {
            width = -1;
            height = -1;
            format = ElvaRo.WPF.BindableCharting.PixelFormat.None;
            return null;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="imageFormat"></param>
        /// <param name="bao"></param>
        /// <returns></returns>
        public bool CaptureToFile(string fileName, System.Drawing.Imaging.ImageFormat imageFormat, ElvaRo.WPF.BindableCharting.BitmapAntialiasOptions bao)
        {
            return false;
        }

        /// <summary>
        /// Returns the previous pen color as ARGB, so the caller can restore it later. Non-GDI draw
        /// data returns 0 and is left unchanged.
        /// </summary>
        public int ChangeVerticeColors2D(DrawData drawData, int colorHighlight)
        {
            global::RenderPrimitive dd = drawData as global::RenderPrimitive;
            if (dd == null)
                return 0;
            int iRet = dd.StrokePen.Color.ToArgb();

            //Not very optimized!
            dd.StrokePen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(colorHighlight));
            if (dd.Colors != null)
            {
                for (int i = 0; i < dd.Colors.Count; i++)
                    dd.Colors[i] = (ColorRD)colorHighlight;
            }
            return iRet;
        }

        public int ChangeVerticeColors3D(object drawData3DDirectX, ColorRD colorHighlight)
        {
            return 0;
        }

        public object CloneMesh(object mesh)
        {
            return null;
        }

        /// <summary>
        /// Combines given drawdatas.
        /// </summary>
        /// <param name="listDD"></param>
        /// <param name="isMiteredThickPolyLine">Not used, but must be false.</param>
        /// <returns></returns>
        public DrawData CombineDrawData(List<DrawData> listDD, bool isMiteredThickPolyLine = false, bool disposeOldDDs = true)
        {
            // Null or empty input gives null. Otherwise the first element itself is extended in
            // place and returned, so listDD[0] is changed and no new object is made.
            if (listDD == null || listDD.Count < 1)
                return null;

            global::RenderPrimitive combinedDD = listDD[0] as global::RenderPrimitive;

            for (int i = 1; i < listDD.Count; i++)
            {
                global::RenderPrimitive tempDD2D = listDD[i] as global::RenderPrimitive;

                combinedDD.AddPoints(tempDD2D.Points);

                // Colors are appended only when the source has any, so point and color counts can
                // differ if some inputs had no colors.
                if (tempDD2D.Colors != null && 0 < tempDD2D.Colors.Count)
                    combinedDD.Colors.AddRange(tempDD2D.Colors);
            }

            return combinedDD;
        }

        public DrawData CombineDrawData(List<global::RenderPrimitive> listDD, bool isMiteredThickPolyLine = false, bool disposeOldDDs = true)
        {
            return null;
        }

        public DrawData CombineDrawData(List<DrawData> listDD, float oldShiftX, bool disposeOldDDs = true)
        {
            return null;
        }

        public DrawData ShiftDataX(List<DrawData> listDD, float oldShiftX)
        {
            return null;
        }

        public void ComputeMeshNormals(object mesh)
        {
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public DrawData ConvertIndexedTriangleListToNonIndexedTriangleList(DrawData ddSrc, bool fastVertexFormat)
        {
            return null;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public DrawData ConvertIndexedTriangleListToNonIndexedTriangleList(DrawData drawdata)
        {
            return null;
        }

        public bool[] CoordsToOnOffPixels(PointFloat[] points, int sweepPageIndex, RectangleRD targetRectangle)
        {
            return null;
        }

        public Bitmap CreateBitmapFromTexture(int texture)
        {
            return null;
        }

        public DrawData CreateBox(float width, float height, float depth)
        {
            return null;
        }

        public void Create3DBoxTube(ref DrawData dd, ref DrawData ddEdge, ZoomBoxStyle style, bool showZoomOutCross, Vector3 frontTopLeft, Vector3 backBottomRight, int color, LinePattern linePattern, int patternScale, LineAntialias lineAA, int colorEdge, Plane3D plane)
        {
        }


        public EngineMesh CreateMesh(ref byte[] m_aStreamBytes, string m_strModelFile, ref int[] m_textures, ref RenderingEngineBase.Material[] m_materials, bool clockwiseVertexWinding)
        {
            return null;
        }

        public EngineMesh CreateMesh(Vector3[] positions, Vector3[] normals, int[] colors, int[] indices, Vector2[] textureCoordinates, IBitmapData image)
        {
            return null;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public void GetMeshPoints(object mesh, Matrix wMatrix, out float[] aX, out float[] aY, out float[] aZ)
        {
            aX = null;
            aY = null;
            aZ = null;
        }

        public void UpdateMeshColors(EngineMesh mesh, int[] aColor)
        {
        }

        public void UpdateMeshBitmap(EngineMesh mesh, IBitmapData bitmap)
        {
        }

        public void UpdateMeshDrawData(EngineMesh mesh)
        {
        }

        public int CreateNewRenderTarget(int width, int height)
        {
            return -1;
        }

        public int CreateRenderTargetTexture(int width, int height)
        {
            return -1;
        }

        public DrawData CreateSphere(float width, int slices, int stacks)
        {
            return null;
        }

        public DrawData CreateCylinder(float radius1, float radius2, float length, int slices, int stacks)
        {
            return null;
        }

        public DrawData CreateTorus(float innerRadius, float outerRadius, int sides, int rings)
        {
            return null;
        }

        public int CreateTexture(bool[] pixels, ColorRD color, RectangleRD targetRectangle)
        {
            return -1;
        }

        public int CreateTexture(byte[] bytes, int width, int height)
        {
            return -1;
        }

        /// <summary>
        /// Stores the image in the texture container and returns the id for later lookup.
        /// MakeShapeListDrawData resolves bitmap markers by this id.
        /// </summary>
        public int CreateTexture(IBitmapData image, int alphaLevel)
        {
            return m_TextureUVContainer.AddItem(new TextureGdi(BitmapDataWinForms.GetImage(image)), true);
        }

        public void CurrentEffectBegin()
        {
        }

        public void CurrentEffectBeginPass(int pass)
        {
        }

        public void CurrentEffectCommitChanges()
        {
        }

        public void CurrentEffectEnd()
        {
        }

        public void CurrentEffectEndPass()
        {
        }

        public bool CurrentEffectLoaded() { return false; }

        public void CurrentEffectSet(object effect)
        {
        }

        public void CurrentEffectSetTechnique(string technique)
        {
        }

        public void CurrentEffectSetTexture(string valueDescription, int texture)
        {
        }

        public void CurrentEffectSetValue(string valueDescription, Matrix value)
        {
        }

        public void CurrentEffectSetValue(string valueDescription, Vector3 value)
        {
        }

        public void CurrentEffectSetValue(string valueDescription, bool value)
        {
        }

        public void CurrentEffectSetValue(string valueDescription, int value)
        {
        }

        public void CurrentEffectSetValue(string valueDescription, float value)
        {
        }

        public void CurrentEffectSetValue(string valueDescription, Color4 value)
        {
        }

        public void CurrentEffectSetValue<T>(string valueDescription, T value) where T : struct
        {
        }

        public void Transform3DDrawDataPositions(DrawData mesh, ref Matrix scaling)
        {
        }

        public Lazy<uint> MaxAntiAliasLevel()
        {
            return new Lazy<uint>(() => 0U);
        }

        public FontsRenderingQuality FontsQuality()
        {
            return FontsRenderingQuality.Low;
        }

        public bool ForceRecreateDeviceOnResize()
        {
            return false;
        }

        public List<Exception> GetInitException()
        {
            return new List<Exception>();
        }

        public List<BindableCharting.EngineWarning> GetInitWarnings()
        {
            return new List<BindableCharting.EngineWarning>();
        }
        public bool ReEmitInitTimeWarnings()
        {
            return true;
        }
        public DrawDataType3D Get3DDDType(object dd)
        {
            return DrawDataType3D.TriangleStripPrimitives;
        }

        public RectangleRD GetClipRect()
        {
            return m_Device.GetClipRect();
        }

        public object GetDepthStencilSurface()
        {
            return null;
        }

        public object GetDevice()
        {
            return null;
        }

        public SharpDX.Result GetDeviceState()
        {
            return new SharpDX.Result(0);
        }

        public int GetDirectX()
        {
            return 0;
        }

        public bool GetFirstXCoord(DrawData dd, out float fX)
        {
            fX = 0;
            return false;
        }

        public RenderDeviceInfo GetRenderDeviceInfo()
        {
            return new ElvaRo.RenderingDefinitions.RenderDeviceInfo()
            {
                AllGPUs = "-",
                AntiAliasingSupported = false,
                D2Dv11Supported = false,
                D3DImageUsed = false,
                Description = "GDI device/Graphics renderer.",
                FastVertexFormat = false,
                HardwareVertexProcessing = false,

                IndexBufferMaxSize = 0,
                IndexBuffers32Bit = false,
                Memory = 0,
                PureDevice = false,
                RenderDeviceFeatureLevel = DXFeatureLevel.Unknown,
                ShaderModel3 = false,
                TextureMaxHeight = 0,
                TextureMaxWidth = 0,
                TexturesSizesNonPowerOf2 = true,
                VendorID = 0
            };
        }

        public int GetRenderTarget()
        {
            return -1;
        }

        public int GetSamplerState(int slot, SamplerState ss)
        {
            return 0;
        }

        public PointInt GetSurfaceSize(object surface)
        {
            return new PointInt();
        }

        public int IndexBufferMaxSize()
        {
            return 0;
        }

        /// <summary>
        /// Updates the position of the 3D axis vertexes.
        /// Vertex count must be suitable to do rotation.
        /// Amount of vertexes must be 8 * iAxisPointVertexCount
        /// and 4 * iAxisPointVertexCount for both nibs
        /// Function does not check these values for the sake of advanced speed.
        /// </summary>
        public void Update3DAxisPosition(ref DrawData ddAxis, ref int iVertex, ref Vector3 v1, ref Vector3 v2, ref Vector3 v3, ref Vector3 v4, ref Vector3 cameraLoc, bool oppositeNormals)
        {
        }

        public void Update3DAxisNibPosition(ref DrawData ddAxis, ref int iVertex, ref Vector3 v1, ref Vector3 v2, ref Vector3 v3, ref Vector3 v4, ref Vector3 cameraLoc, bool oppositeNormals)
        {
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public void Update3DDrawDataPoint(ref DrawData drawData, ref int iPoint, ref Vector3 data, int color)
        {
        }

        public void UpdatePointShapeDrawData(ref DrawData dd, int x, int y, PointShapeData shapeData)
        {
            global::RenderPrimitive dddgdi = dd as global::RenderPrimitive;
            if (dddgdi == null)
                if (dd != null)
                    dd.Dispose();

            m_Device.ReleasePrimitive(dddgdi);
            // The point-shape data is rebuilt from a single point at (x, y).
            PointFloat[] points = new[] { new PointFloat(x, y) };
            MakeShapeListDrawData(ref dd, points, shapeData, false, false);
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public void InsertRowBackAndScrollToSurfaceGrid3DIndexedDrawData(DrawData drawData, int colCount, int rowCount, int newDataCopyCount, bool suppressLighting, bool oppositeNormals, ref float[] coordsWY)
        {
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public void InsertRowBackAndScrollToSurfaceGrid3DTriangleDrawData(DrawData drawData, int colCount, int rowCount, int newDataCopyCount, bool suppressLighting, bool oppositeNormals, int cellRow, float[] coordsAtRow, ref float[] coordsWY)
        {
        }


        public bool IsAntiAliasSupported()
        {
            return false;
        }

        public bool IsDrawData3DIndexed(DrawData drawData)
        {
            return false;
        }

        public bool IsDrawDataTooBigForVertexBuffer(DrawData drawData)
        {
            return false;
        }

        public bool IsFpuPrecisionPreserved()
        {
            return false;
        }

        public float IsMouseOver3DPieSlice(bool explode, Vector3 translation, DrawData pieDrawData, ref Ray pickRay, Vector3 vCamera, out Vector3 vMouseCollisionPoint, out float collisionDistance)
        {
            vMouseCollisionPoint = new Vector3();
            collisionDistance = 0f;
            return 0.0f;
        }

        public bool IsMouseOverDrawData(DrawData dd, float x, float y)
        {
            return false;
        }

        public bool IsPositionOverDrawData(DrawData dd, float x, float y, Ray pickRay, Vector3[] aVectorsNormalTextured, Vector3[] aVectorsNormalNonTextured, out float distance, out Vector3 intersectionPoint, bool returnFirst)
        {
            distance = 0;
            intersectionPoint = new Vector3(float.NaN, float.NaN, float.NaN);
            return false;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public void IsMouseOverSurfaceSeries3D(DrawData drawData, int x, int y, Ray pickRay, int iIndicesPerRow, out float distance, out int mouseHitColumn, out int mouseHitRow)
        {
            distance = 0;
            mouseHitColumn = 0;
            mouseHitRow = 0;
        }

        public bool IsMouseOverTriangleDrawData(DrawData data, float x, float y, float tolerance, out int triangleHitIndex)
        {
            triangleHitIndex = 0;
            return false;
        }

        public bool IsMouseOverVolumeData(VolumeData drawData, float x, float y, Ray pickRay,
             Vector3[] aV3NormalTextured, Vector3[] aV3NormalNonTextured, out float distance, bool returnFirst)
        {
            distance = 0;
            return false;
        }

        public bool IsMouseOverEngineMesh(EngineMesh mesh, float x, float y, Ray pickRay,
            out float distance, out EngineMesh mouseOverMesh)
        {
            distance = 0;
            mouseOverMesh = null;
            return false;
        }

        public bool IsTextureDisposed(int texture)
        {
            return false;
        }

        public bool IsUsingHardwareRendering()
        {
            return false;
        }

        public bool IsValidDevice()
        {
            return Usable;
        }

        public bool IsWPFControl()
        {
            return false;
        }

        public object LoadEffect(EffectFlags flags, params int[] tableAllocCounts)
        {
            return null;
        }

        public DrawData Make3DBarShape2DDrawData(PointFloat centerPoint, SizeFloat size, BarShape3D shape, ColorRD color)
        {
            return null;
        }

        /// <summary>
        /// Not Supported.
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="depth"></param>
        /// <param name="bevelSize"></param>
        /// <param name="center"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        public DrawData MakeBeveledBoxDrawData3D(float width, float height, float depth, float bevelSize, Vector3 center, ColorRD color)
        {
            return null;
        }

        public DrawData MakeBorderRectDrawData(RectangleRD rect, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int color, LineJointMitering jointMetering)
        {
            return m_Device.CreateRectangle(rect, 0.0, ColorRD.FromArgb(color), ColorRD.FromArgb(color), 0.0);
        }

        /// <summary>
        /// Not Supported.
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="depth"></param>
        /// <param name="center"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        public DrawData MakeBoxDrawData3D(float width, float height, float depth, Vector3 center, ColorRD color)
        {
            return null;
        }

        /// <summary>
        /// Builds a triangle fan as a triangle list: N points give N-1 triangles, each (center,
        /// pf[i], pf[i+1]). The clockwise flag swaps the last two vertices to reverse the winding.
        /// </summary>
        public DrawData MakeCenteredTriangleDrawData(PointFloat center, PointFloat[] pf, ColorRD color, bool clockwise)
        {
            var dd = new global::RenderPrimitive(global::RenderPrimitive.PrimitiveKind.Triangles);

            int iVertexCount = pf.Length;
            dd.SetCapacity(iVertexCount);

            if (clockwise)
            {
                for (int i = 0; i < iVertexCount - 1; i++)
                {
                    dd.SetPoint(i * 3 + 0, center, color);
                    dd.SetPoint(i * 3 + 1, pf[i], color);
                    dd.SetPoint(i * 3 + 2, pf[i + 1], color);
                }
            }
            else
            {
                for (int i = 0; i < iVertexCount - 1; i++)
                {
                    dd.SetPoint(i * 3 + 0, center, color);
                    dd.SetPoint(i * 3 + 1, pf[i + 1], color);
                    dd.SetPoint(i * 3 + 2, pf[i], color);
                }
            }
            return dd;
        }

        public void MakeArcSectorDrawData(PointFloat center, double beginAngle, double endAngle,
            double angleIncInner, double angleIncOuter, double radius, ColorRD colorInner, ColorRD colorOuter,
            double thickness, bool separateLines, LinePattern linePattern, int linePatternScale,
            ref PointFloat[] drawDataBorderLinePoints, ref RectangleRD drawArea,
            ref DrawData drawData)
        {
            // The arc radius is made non-negative before it is built, so a negative radius draws
            // the same arc as its absolute value.
            PointFloat[] arcPoints = MakeCircleData(new PointFloat(center.X, center.Y), Math.Abs(radius), beginAngle, endAngle);

            // Any previous draw data is released before being replaced, whether or not a new arc
            // results.
            if (drawData != null)
            {
                drawData.Dispose();
                drawData = null;
            }

            if (arcPoints != null)
            {
                drawData = MakeLineDrawData(arcPoints, separateLines, (float)thickness, linePattern, linePatternScale,
                    LineAntialias.Normal, colorInner.ToArgb(), LineJointMitering.Mitered, false, false);
                return;
            }

            drawData = null;
        }

        /// <summary>
        /// Builds a ring sector of two triangles per step, going from the outer radius inward by
        /// thickness. It also returns the closed border outline and the bounding box through the
        /// ref parameters.
        /// </summary>
        public void MakeCircleSectorDrawData(PointFloat center, double beginAngle, double endAngle,
            double angleIncInner, double angleIncOuter, double radius, ColorRD colorInner, ColorRD colorOuter,
            double thickness,
            ref PointFloat[] drawDataBorderLinePoints, ref RectangleRD drawArea,
            ref DrawData drawData)
        {
            global::RenderPrimitive dd2D = drawData as global::RenderPrimitive;
            if (dd2D == null)
            {
                // Draw data from another engine is rejected rather than overwritten.
                if (drawData != null)
                    throw new ArgumentException("Given DrawData of wrong type. The DD belongs to some other rendering engine!");

                dd2D = new global::RenderPrimitive(global::RenderPrimitive.PrimitiveKind.Triangles);
                drawData = dd2D;

                dd2D.FillBrush = new SolidBrush(System.Drawing.Color.FromArgb(colorInner.ToArgb()));
            }

            // Below one pixel the draw data is disposed and set to null, even when the caller
            // passed it in.
            if (radius < 1)
            {
                DrawData.DisposeAndNull(ref drawData);
                return;
            }

            //Make circle or arc:



            float fCX = center.X;
            float fCY = center.Y;

            double full = m_2PI;
            double p = endAngle;
            double beginInnerAngle = beginAngle;
            // The same modulo-and-tolerance rule as MakeCircleData: a span of about zero or about
            // one turn becomes a full circle.
            double incrementInnerAngle = (p - beginInnerAngle) % full;

            if (Math.Abs(incrementInnerAngle) < 0.00001
                || Math.Abs(incrementInnerAngle - full) < 0.00001)
                incrementInnerAngle = full;

            // The step count uses the same formula as MakeCircleData. Example: r = 50 over a full
            // turn gives 31 steps.
            int arcSteps = (int)Math.Abs(incrementInnerAngle * radius / Math.Sqrt(2 * radius));
            if (arcSteps < 1)
                return;

            if (arcSteps > 20000)
                return;

            arcSteps = Math.Min(arcSteps, 50000); //Maximum arc steps.

            //Remove the last tesselation - helps with intersection?
            arcSteps = Math.Max(arcSteps & ~1, 2);

            // The inner and outer edges are each pulled in from both ends by their own angle
            // increment. The step sizes are then spread over arcSteps - 1 gaps, so the last step
            // lands on the trimmed end angle.
            double beginOuterAngle = beginAngle + angleIncInner;
            double endInnerAngle = endAngle - angleIncInner;
            double incrementOuterAngle = (endInnerAngle - beginOuterAngle) /
                (arcSteps - 1);

            double beginAngleOuter = beginAngle + angleIncOuter;
            double endAngleOuter = endAngle - angleIncOuter;
            double incrementAngleOuter = (endAngleOuter - beginAngleOuter) /
                (arcSteps - 1);

            // Six vertices per step, two triangles per quad. Example: 30 steps give 180 vertices.
            int vertexCount = arcSteps * 6;

            // Buffers are reused when they are already large enough or smaller. Only a larger old
            // buffer is cleared, so that it shrinks to exactly vertexCount.
            if (dd2D.Points.Count > vertexCount)
            {
                dd2D.Points.Clear();
                dd2D.Colors.Clear();
            }

            dd2D.Points.Capacity = vertexCount;
            dd2D.Colors.Capacity = vertexCount;

            for (int i = dd2D.Points.Count; i < vertexCount; i++)
            {
                dd2D.Points.Add(default(PointFloat));
                dd2D.Colors.Add(default(ColorRD));
            }

            // The border holds the inner edge forward (slots 0 to arcSteps), the outer edge
            // backward from slot 2*arcSteps, and a closing inner point in the last slot.
            drawDataBorderLinePoints = new PointFloat[arcSteps * 2 + 2];
            double radiusOuter = radius;
            double radiusInner = radiusOuter - thickness;

            // Thickness larger than the radius gives a solid pie sector down to the center, not a
            // negative inner radius.
            if (radiusInner < 0)
                radiusInner = 0;

            double angleInner = beginOuterAngle;
            double angleOuter = beginAngleOuter;

            float xc = fCX + (float)(Math.Cos(angleOuter) * radiusOuter); //Outer corner
            float yc = fCY - (float)(Math.Sin(angleOuter) * radiusOuter);

            float xc2 = fCX + (float)(Math.Cos(angleInner) * radiusInner); //Inner corner
            float yc2 = fCY - (float)(Math.Sin(angleInner) * radiusInner);

            int borderLineIndex = arcSteps * 2;

            float xc3 = 0;
            float yc3 = 0; //Outer corner

            float xc4 = 0;
            float yc4 = 0; //Inner corner

            float minX = float.MaxValue;
            float minY = float.MaxValue;
            float maxX = float.MinValue;
            float maxY = float.MinValue;
            for (int i = 0; i < arcSteps; i++)
            {
                // The last step is snapped to the exact end angles, so accumulated float error
                // cannot leave a gap or overshoot.
                if (i == arcSteps - 1)
                {
                    angleInner = endAngle - angleIncInner;
                    angleOuter = endAngleOuter;
                }

                xc3 = fCX + (float)(Math.Cos(angleOuter) * radiusOuter); //Outer corner
                yc3 = fCY - (float)(Math.Sin(angleOuter) * radiusOuter);

                xc4 = fCX + (float)(Math.Cos(angleInner) * radiusInner); //Inner corner
                yc4 = fCY - (float)(Math.Sin(angleInner) * radiusInner);

                dd2D.Points[i * 6 + 0] = new PointFloat(xc2, yc2);
                dd2D.Colors[i * 6 + 0] = colorInner;

                dd2D.Points[i * 6 + 1] = new PointFloat(xc4, yc4);
                dd2D.Colors[i * 6 + 1] = colorInner;

                dd2D.Points[i * 6 + 2] = new PointFloat(xc, yc);
                dd2D.Colors[i * 6 + 2] = colorOuter;

                dd2D.Points[i * 6 + 3] = new PointFloat(xc4, yc4);
                dd2D.Colors[i * 6 + 3] = colorInner;

                dd2D.Points[i * 6 + 4] = new PointFloat(xc3, yc3);
                dd2D.Colors[i * 6 + 4] = colorOuter;

                dd2D.Points[i * 6 + 5] = new PointFloat(xc, yc);
                dd2D.Colors[i * 6 + 5] = colorOuter;

                drawDataBorderLinePoints[i].X = xc2;
                drawDataBorderLinePoints[i].Y = yc2;
                drawDataBorderLinePoints[borderLineIndex].X = xc3;
                drawDataBorderLinePoints[borderLineIndex].Y = yc3;

                if (i == 0)
                {
                    // On the first step these slots get the starting outer and inner corners,
                    // which close the border loop back to the start.
                    drawDataBorderLinePoints[arcSteps * 2].X = xc;
                    drawDataBorderLinePoints[arcSteps * 2].Y = yc;
                    drawDataBorderLinePoints[arcSteps * 2 + 1].X = xc2;
                    drawDataBorderLinePoints[arcSteps * 2 + 1].Y = yc2;
                }
                borderLineIndex--;

                //Set min and max
                if (xc < minX)
                    minX = xc;
                if (yc < minY)
                    minY = yc;

                if (xc3 < minX)
                    minX = xc3;
                if (yc3 < minY)
                    minY = yc3;

                if (xc2 < minX)
                    minX = xc2;
                if (yc2 < minY)
                    minY = yc2;

                if (xc4 < minX)
                    minX = xc4;
                if (yc4 < minY)
                    minY = yc4;

                if (maxX < xc)
                    maxX = xc;
                if (maxY < yc)
                    maxY = yc;

                if (maxX < xc3)
                    maxX = xc3;
                if (maxY < yc3)
                    maxY = yc3;

                if (maxX < xc2)
                    maxX = xc2;
                if (maxY < yc2)
                    maxY = yc2;

                if (maxX < xc4)
                    maxX = xc4;
                if (maxY < yc4)
                    maxY = yc4;

                // The far corners of this step become the near corners of the next, so adjacent
                // quads share exact vertices.
                xc = xc3;
                yc = yc3;

                xc2 = xc4;
                yc2 = yc4;

                angleInner += incrementOuterAngle;
                angleOuter += incrementAngleOuter;
            }

            drawDataBorderLinePoints[arcSteps].X = xc4;
            drawDataBorderLinePoints[arcSteps].Y = yc4;

            // The box covers every corner produced, inner and outer, so it bounds the filled ring.
            drawArea = new RectangleRD(minX, minY, maxX-minX, maxY-minY);
        }

        public DrawData MakeConeDrawData3D(float radius, float height, int sectorCount, Vector3 center, ColorRD color, bool reversed)
        {
            return null;
        }

        public DrawData MakeConeDrawData3D(float radius, float height, int sectorCount, Matrix TransformMatrix, ColorRD color)
        {
            return null;
        }


        public void MakeCylinder(PointFloat anchor, PointFloat center, float width,
            float height, float angle, ColorRD colorLeft, ColorRD colorCenter, ColorRD colorRight, ref DrawData drawData)
        {
            drawData = null;
        }


        public DrawData MakeCylinderDrawData3D(float radius, float height, int sectorCount, Vector3 center, ColorRD color)
        {
            return null;
        }

        public void MakeEllipseSectorDrawData(PointFloat center, double startAngle, double endAngle,
            double axisAngle, float width, float height,
            ColorRD colorInner, ColorRD colorOuter, float thickness,
            ref DrawData drawData)
        {
            drawData = null;
        }

        public DrawData MakeHighlightedTriangleDrawData(DrawData ddSource, ColorRD colorHighlight, double dGradientPositionPercents)
        {
            global::RenderPrimitive dddgdi = ddSource as global::RenderPrimitive;
            if (dddgdi != null)
            {
                int iVertexCount = dddgdi.Points.Count;
                PointFloat[] aPoints = new PointFloat[dddgdi.Points.Count];
                for (int i = 0; i < iVertexCount; i++)
                {
                    aPoints[i] = new PointFloat(dddgdi.Points[i].X, dddgdi.Points[i].Y);
                }

                // The highlight rebuilds the source's own triangle points in the highlight color.
                DrawData dd = dddgdi;
                MakeTriangleDrawData(ref dd, aPoints, colorHighlight.ToArgb(), true);
                return dd;
            }
            if (ddSource != null)
                throw new ArgumentException("MakeHighlightedTriangleDrawData called with DrawData of some other engine.");

            return null;
        }

        public void MakeHighLowAreaStencilDrawData(ref DrawData dd, DrawColumnForArea[] aCoords,
            float deceedCoordinate, float exceedCoordinate, bool xAxisReversed, bool makeStencil,
            ColorRD fillColor, ColorRD reverseFillColor,
            ref DrawData reversedDrawData)
        {
            reversedDrawData = null;
        }

        public void MakeIntensityDrawData(double xAxisMin, double xAxisMax, bool xAxisReversed, int sweepPageIndex, float graphSegmentTop, float graphSegmentHeight, int iVertexCols, int iVertexRows, out DrawData ddIntensity, out DrawData ddCross, out DrawData ddNodes, int iVertexCount, int iTriangleCount, out int vertexStrideSize, bool mouseInteraction, IntensitySeriesOptimization optimization, IntensityFillStyle fillStyle, ContourLineTypeXY contourLineType, SurfaceWireframeType wireframeType, bool columnFirst, bool useCrossTriangulating, bool showNodes, int toneColor, IntensityRenderingPoint[][] renderingPoints, ref object vbStaticSurface0, ref object ibStaticSurface0, ref object vbStaticSurface1, ref object ibStaticSurface1, ref object ibStaticSurfaceCross0, ref object ibStaticSurfaceCross1, ref int staticSurfaceDrawDataType, ref bool intensityGridIsTooBig)
        {
            ddIntensity = null;
            ddCross = null;
            ddNodes = null;
            vertexStrideSize = 0;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public TextureUVBase MakeIntensityPixelTexture(int sweepPageIndex, int iCols, int iRows, IntensityFillStyle fillStyle, bool columnFirst, int toneColor, ref int[][] fastColorsData, ref int[,] colorData, ref float fPixelMapMinValue, ref float fPixelMapMaxValue, out TextureUVBase preserveTexture)
        {
            preserveTexture = null; //Not needed.
            return null;
        }

        public void MakeLineAndArrowTips(PointFloat[] coords, float width, LinePattern linePattern, int patternScale,
            LineAntialias aa, LineJointMitering joinMitering, 
            int lineColor, ArrowStyle beginArrowTip, ArrowStyle endArrowTip,
            float endArrowAspectRatio, ref DrawData ddLineDrawData, ref DrawData ddBeginArrowTip, ref DrawData ddEndArrowTip)
        {
            var lineStyle = CreateChartLineStyle(aa, lineColor, linePattern, patternScale, width);

            List<global::RenderPrimitive> endTip;
            List<global::RenderPrimitive> startTip;
            List<global::RenderPrimitive> listLine;
            m_Device.CreateArrowLine(coords, lineStyle, (ElvaRo.WPF.ChartingMVVM.ArrowStyle)beginArrowTip, (ElvaRo.WPF.ChartingMVVM.ArrowStyle)endArrowTip, out listLine, out startTip, out endTip);

            DrawData.DisposeAndNull(ref ddLineDrawData);
            DrawData.DisposeAndNull(ref ddBeginArrowTip);
            DrawData.DisposeAndNull(ref ddEndArrowTip);

            // Only the first element of each list the device returns is kept. A null list gives
            // null draw data.
            ddLineDrawData = listLine == null ? null : listLine[0];
            ddBeginArrowTip = startTip == null ? null : startTip[0];
            ddEndArrowTip = endTip == null ? null : endTip[0];
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        public List<DrawData> MakeLineDrawData(DrawColumnForArea[] aCoords, bool drawMin, bool drawMax, bool dataBreaking, float widthLow, LinePattern linePatternLow, int patternScaleLow, LineAntialias aaLow, LineJointMitering joinMiteringLow, int colorLow, float widthHigh, LinePattern linePatternHigh, int patternScaleHigh, LineAntialias aaHigh, LineJointMitering joinMiteringHigh, int colorHigh, int coordsSkipCountFromBeginning)
        {
            return null;
        }

        public LineDrawDataType MakeLineDrawData(LineDrawDataType preferredDDType, ref DrawData drawData, PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int color, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint, int[] colors)
        {
            if (drawData != null)
                drawData.Dispose();

            // A copy of the input points is taken, so the device never holds the caller's array.
            PointFloat[] p1 = points.ToArray();

            var ls = CreateChartLineStyle(aa, color, linePattern, patternScale, width);
            // Only Rounded joints change GDI+ output. Every other mitering value draws the same
            // way.
            global::RenderPrimitive dd = m_Device.CreateLine(p1, separateLines, ls, lineJointMetering == LineJointMitering.Rounded);
            drawData = dd;
            return LineDrawDataType.Undefined;
        }

        public LineDrawDataType MakeLineDrawData(LineDrawDataType preferredDDType, ref DrawData ddRef,
            PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale,
            LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint)
        {
            DrawData.DisposeAndNull(ref ddRef);

            ddRef = MakeLineDrawData(points, separateLines, width,
            linePattern, patternScale, aa, lineColor, lineJointMetering, allowEndJoint, forceBeginJoint);
            return LineDrawDataType.Undefined;
        }

        public void MakeLineDrawData(ref DrawData ddRef, PointFloat[] points, bool separateLines, float width,
            LinePattern linePattern, int patternScale, LineAntialias aa,
            int lineColor, LineJointMitering lineJointMetering,
            bool allowEndJoint, bool forceBeginJoint, float[] values)
        {
            DrawData.DisposeAndNull(ref ddRef);
            ddRef = MakeLineDrawData(points, separateLines, width,
                linePattern, patternScale, aa, lineColor, lineJointMetering, allowEndJoint, forceBeginJoint);
        }

        public DrawData MakeLineDrawData(PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int color, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint)
        {
            var ls = CreateChartLineStyle(aa, color, linePattern, patternScale, width);
            return m_Device.CreateLine(points, separateLines, ls, lineJointMetering == LineJointMitering.Rounded);
        }

        // GDI draws patterns with its pens, so the shader flag changes nothing here.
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

        public void MakeLineSegmentsDrawData(ref DrawData ddRef, PointFloat[] points, float[] angles, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int color)
        {
            // Segments are always drawn as separate rounded lines. The angles are not used here.
            ddRef = MakeLineDrawData(points, separateLines: true, width, linePattern, patternScale, aa, color, lineJointMetering: LineJointMitering.Rounded, false, false);
        }

        public void ChangeGeometryShader()
        {
        }

        public DrawData MakeLineDrawData3D(Vector3[] coordsW, bool separateLines, float width, LineOptimization lineOptimization, LinePattern linePattern, int patternScale, LineAntialias aa, ColorRD color, LineJointMitering lineJointMitering)
        {
            return null;
        }

        public DrawData MakeLineDrawData3D(Vector3[] coordsW, bool separateLines, float width, LineOptimization lineOptimization, LinePattern linePattern, int patternScale, LineAntialias aa, ColorRD[] aColors, LineJointMitering lineJointMitering)
        {
            return null;
        }

        public void UpdateLineDrawData3D(ref DrawData ddRef, Vector3[] coordsW, bool separateLines, 
            float width, LineOptimization lineOptimization, LinePattern linePattern, int patternScale, 
            LineAntialias aa, ColorRD color, LineJointMitering lineJointMitering)
        {
        }

        public void MakePointDrawData3D(ref DrawData drawdata, Vector3[] coordsW, int[] colors, Vector2[] sizes2D, Vector3[] sizes3D, PointShapeData psd, bool useGeometryShader)
        {
        }

        /// <summary>
        /// Not Supported.
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="imageAlpha"></param>
        /// <param name="useImage"></param>
        /// <param name="fillLayout"></param>
        /// <param name="imageWidth"></param>
        /// <param name="imageHeight"></param>
        /// <param name="image"></param>
        /// <param name="tileCountWidth"></param>
        /// <param name="tileCountHeight"></param>
        /// <param name="material"></param>
        /// <param name="cameraLocation"></param>
        /// <param name="texture"></param>
        /// <param name="dd"></param>
        public void MakeRectangleDrawData3D(double width, double height, int imageAlpha, bool useImage, BitmapFillLayout fillLayout, int imageWidth, int imageHeight, IBitmapData image, int tileCountWidth, int tileCountHeight, RenderingEngineBase.Material material, Vector3 cameraLocation, ref int texture, ref DrawData dd)
        {
            
        }

        public DrawData MakeMultiColorRectListDrawData(PointFloat[] centerPoints, float width, float height, float borderWidth, float angle, Shape shape, GradientFillPoint gradientFill, Direction linearGradientDirection, ColorRD color1, ColorRD color2, ColorRD color3, ColorRD colorBorder, int[] primaryColors)
        {
            return null;
        }

        /// <summary>
        /// Not Supported.
        /// </summary>
        /// <param name="radius"></param>
        /// <param name="height"></param>
        /// <param name="cornerRadius"></param>
        /// <param name="sectorCount"></param>
        /// <param name="roundCount"></param>
        /// <param name="startAngle"></param>
        /// <param name="endAngle"></param>
        /// <param name="center"></param>
        /// <param name="color"></param>
        /// <param name="vectorCenter"></param>
        /// <param name="vectorDirectionStart"></param>
        /// <param name="vectorDirectionEnd"></param>
        /// <returns></returns>
        public DrawData MakePieSliceDrawData3D(float radius, float height,
            float cornerRadius, int sectorCount, int roundCount,
            double startAngle, double endAngle, Vector3 center, ColorRD color,
            out Vector3 vectorCenter, out Vector3 vectorDirectionStart, out Vector3 vectorDirectionEnd)
        {
            vectorCenter = new Vector3();
            vectorDirectionStart = new Vector3();
            vectorDirectionEnd = new Vector3();
            return null;
        }

        public DrawData MakePieSliceDrawData3DTorus(float radiusOuter, float radiusInner, float height,
            float cornerRadiusOuter, int sectorCount, int roundCount,
            double startAngle, double endAngle, Vector3 center, ColorRD color,
            out Vector3 vectorCenter, out Vector3 vectorDirectionStart, out Vector3 vectorDirectionEnd)
        {
            vectorCenter = new Vector3();
            vectorDirectionStart = new Vector3();
            vectorDirectionEnd = new Vector3();
            return null;
        }

        public DrawData MakePointDrawData(PointFloat[] points, ColorRD[] color)
        {
            return null;
        }
        public DrawData MakePointDrawData3D(PointFloat3DWithIndex[] coordsW, ColorRD color, int count)
        {
            return null;
        }

        public DrawData MakePointDrawData3D(PointFloat3DWithIndex[] coordsW, ColorRD[] aColor, int count)
        {
            return null;
        }

        /// <summary>
        /// Not Supported.
        /// </summary>
        /// <param name="dd"></param>
        /// <param name="aCoords"></param>
        /// <param name="m_mesh"></param>
        /// <param name="color"></param>
        /// <param name="dataBreakingEnabled"></param>
        /// <param name="dataBreakIsNaN"></param>
        public void MakeInstancedPointDrawData3D(ref DrawData dd, PointFloat3DWithIndex[] aCoords, object m_mesh, ColorRD color, bool dataBreakingEnabled, bool dataBreakIsNaN)
        {
            DrawData.DisposeAndNull(ref dd);
        }

        /// <summary>
        /// Not Supported.
        /// </summary>
        /// <param name="aPointsW"></param>
        /// <param name="iColor"></param>
        /// <param name="ddClockwise"></param>
        /// <returns></returns>
        public DrawData MakePolygon3DDrawData(PointDouble3D[] aPointsW, int iColor, RenderingEngineBase.Material material, out DrawData ddClockwise)
        {
            ddClockwise = null;
            return null;
        }

        public DrawData MakePyramidDrawData3D(float width, float height, float depth, Vector3 center, ColorRD color, bool reversed)
        {
            return null;
        }

        /// <summary>
        /// The anchor is a fraction of the size, measured from a 0.5,0.5 center. Example: width 10
        /// with anchor X 0 puts the left edge at center.X. Anchor Y 0 with height 10 puts the top
        /// at center.Y - 10.
        /// </summary>
        public void MakeRectangle(PointFloat anchor, PointFloat center, float width, float height, float angle, ColorRD colorLeft, ColorRD colorRight, ref DrawData drawData)
        {
            DrawData.DisposeAndNull(ref drawData);
            var ax = (0.5f - anchor.X) * width;
            var ay = (anchor.Y-0.5f) * height;

            var hw = -width / 2 + ax;
            var hh = -height / 2 + ay;

            RectangleRD r = new RectangleRD(center.X + hw, center.Y + hh, width, height);
            drawData = m_Device.CreateRectangle(r, angle, colorLeft, colorRight, 0.0);
        }

        public void MakeRectangle(RectangleRD rectF, double angle, ColorRD colorLeft, ColorRD colorRight, ref DrawData drawData)
        {
            if (drawData != null)
                drawData.Dispose();
            drawData = m_Device.CreateRectangle(rectF, angle, colorLeft, colorRight, 0.0);
        }

        public DrawData MakeRectangleDrawData(StockSeriesPointCoordinates[] points, ColorRD colorFillUp, ColorRD colorFillUpG, ColorRD colorFillDown, ColorRD colorFillDownG, GradientFill gradientFillTypeUp, GradientFill gradientFillTypeDown)
        {
            return null;
        }

        public DrawData MakeRectangleRotatedDrawData(RectangleRD rectF, double angle, ColorRD colorRect)
        {
            return null;
        }

        public DrawData MakeRectangleTextureDrawData(ref DrawData drawData, int texture, float xMin, float xMax, float yMin, float yMax, bool xAxisReversed, bool yAxisReversed, bool transponedTexture = false)
        {
            return null;
        }

        public DrawData MakeRectListDrawData(RectangleRD[] rectangles, ColorRD color, ColorRD colorGradient, Direction gradientDirection, float borderWidth, ColorRD borderColor)
        {
            return null;
        }

        public DrawData MakeRoundedCylinderDrawData3D(float radius, float height,
            float cornerRadius, int sectorCount, int roundCount,
            Vector3 center, ColorRD color)
        {
            return null;
        }

        /// <summary>
        /// Not Supported.
        /// </summary>
        /// <param name="centerPoint"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="shape"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        public DrawData MakeShapeDrawData(PointFloat centerPoint, float width, float height, PointShape3D shape, ColorRD color)
        {
            return null;
        }

        public void MakeShapeListDrawData(ref DrawData ref_dd, PointFloat[] centerPoints, PointShapeData pointShape, bool allowDotData, bool forceDotData, int[] colors = null, BindableCharting.PointColoringTarget colorsSelector = BindableCharting.PointColoringTarget.Off)
        {
            ElvaRo.WPF.ChartingMVVM.PointShapeStyle ss = new ElvaRo.WPF.ChartingMVVM.PointShapeStyle(null, (ElvaRo.WPF.ChartingMVVM.Shape)pointShape.shape,
                pointShape.color1.ToColor(), pointShape.color2.ToColor(), pointShape.color3.ToColor(),
                pointShape.colorBorder.ToColor(), pointShape.width, pointShape.height, pointShape.borderWidth,
                pointShape.angle, pointShape.bodyThickness, (ElvaRo.WPF.ChartingMVVM.GradientFillPoint)pointShape.gradientFillPoint, (ElvaRo.WPF.ChartingMVVM.Direction)pointShape.gradientDirection, null);
            ss.Antialiasing = pointShape.antialiasing;
            ss.BitmapImageTintColor = pointShape.colorBitmapTint.ToColor();

            DrawData.DisposeAndNull(ref ref_dd);
            // Non-bitmap shapes are built by the device from marker symbol data. Bitmap shapes
            // become texture draw data.
            if (ss.m_enumShape != ElvaRo.WPF.ChartingMVVM.Shape.Bitmap)
            {
                ElvaRo.WPF.ChartingMVVM.MarkerSymbolData msd = new ElvaRo.WPF.ChartingMVVM.MarkerSymbolData(
                    pointShape.width, pointShape.height,
                    ColorRD.FromArgb(pointShape.color1), ColorRD.FromArgb(pointShape.color2),
                    ColorRD.FromArgb(pointShape.color3), pointShape.angle,
                    (ElvaRo.WPF.ChartingMVVM.Direction)pointShape.gradientDirection,
                    (ElvaRo.WPF.ChartingMVVM.GradientFillPoint)pointShape.gradientFillPoint,
                    pointShape.borderWidth, ColorRD.FromArgb(pointShape.colorBorder),
                    (ElvaRo.WPF.ChartingMVVM.Shape)pointShape.shape, null, 255, ColorRD.White,
                    false, false, pointShape.bodyThickness);
                ref_dd = m_Device.CreatePoints(centerPoints, msd, (ElvaRo.WPF.ChartingMVVM.PointColoringTarget)colorsSelector, colors);
                return;
            }

            // Texture - TextureGdi contains its own bitmap.
            global::RenderPrimitive dd = new global::RenderPrimitive(global::RenderPrimitive.PrimitiveKind.Bitmap);
            dd.AddPoints(centerPoints);

            dd.ScaleX = (float)ss.m_dWidth;
            dd.ScaleY = (float)ss.m_dHeight;
            // textureID must be an id returned by CreateTexture. The bitmap is shared with the
            // container, not copied.
            dd.Picture = m_TextureUVContainer.GetItem(pointShape.textureID).m_bitmap;
            ref_dd = dd;
        }

        public void MakeSurfaceSeriesDrawData3D(ref DrawData dd, ref DrawData ddSurfaceCache, RenderingEngineBase.SurfaceFillStyle m_fillStyle, int iVertexCount, ColorRD m_baseColor, IBitmapData image, int imageAlpha, bool bitmapFlipH, bool bitmapFlipV, int iVertexCols, int iVertexRows, ref Vector3[][] aGridCoordsW, ref int[] aSurfacePointColors, Vector2[][] aTextureVectors, int iTriangleCount, bool bUseVertexBuffers, ref int m_iCacheSurfaceSizeX, ref int m_iCacheSurfaceSizeZ, ref int m_iSizeX, ref int m_iSizeZ, bool m_bPrimarySurfaceSideLit, bool m_zAxism_bReversed, bool m_bSuppressLighting, bool bUseIndexedTriangleList, bool bIsSmoothShading, ref object m_vbStaticSurface, ref object m_ibStaticSurface, ref DrawDataType3D m_staticSurfaceDrawDataType, float[,] values)
        {
        }

        /// <summary>
        /// Not Supported.
        /// </summary>
        /// <param name="iVertexCols"></param>
        /// <param name="iVertexRows"></param>
        /// <param name="m_ddWireframe"></param>
        /// <param name="aGridCoordsW"></param>
        /// <param name="aSurfacePointColors"></param>
        /// <param name="lineOptimization"></param>
        /// <param name="iLineColor"></param>
        /// <param name="lineWidth"></param>
        /// <param name="linePattern"></param>
        /// <param name="linePatternScale"></param>
        /// <param name="vWireframeOffset"></param>
        /// <param name="bWireframeSourcePointColors"></param>
        /// <param name="bWireframeValuePointColors"></param>
        /// <param name="values"></param>
        public void MakeSurfaceSeriesWireFrameDrawData3D(int iVertexCols, int iVertexRows, ref DrawData m_ddWireframe, ref Vector3[][] aGridCoordsW, ref int[] aSurfacePointColors, LineOptimization lineOptimization, int iLineColor, float lineWidth, LinePattern linePattern, int linePatternScale, Vector3 vWireframeOffset, bool bWireframeSourcePointColors, bool bWireframeValuePointColors, float[,] values)
        {

        }

        public void MakeSurfaceSeriesContourLineDrawData3D(ref DrawData dd,
            int lineCount, List<Vector3[]> listRouteVectors, int stepLineColor, double contourLineWidth,
            Vector3 wireframeOffset, double dLineWidthInWorldCoords = 0f)
        {
        }
        public void MakeWaterfallSeriesDrawData3D(ref DrawData dd,
            ref DrawData ddSurfaceCache, ref DrawData ddWireframe,
            RenderingEngineBase.SurfaceFillStyle m_fillStyle, WaterfallWireframeType wireframeType, bool isRegularWireframeStyle,
            bool isWireframeSourcePointColoring, int wireframeColor, float wireframeWidth, LinePattern wireframeLinePattern,
            int wireframeLinePatternScale, Vector3 wireframeOffset, LineOptimization wireframeLineOptimization,
            int iVertexCols, int iVertexRows, ref Vector3[][] aGridCoordsW, ref Vector3[][] aBaseGridCoordsW, ref PointDouble3DColored[,] aPoints,
            double baseLevel, ColorRD baseColor, bool m_bPrimarySurfaceSideLit, bool m_bSuppressLighting,
            ref object m_vbStaticSurface, ref object m_ibStaticSurface, ref DrawDataType3D m_staticSurfaceDrawDataType)
        {
        }

        /// <summary>
        /// Not Supported.
        /// </summary>
        /// <param name="ddRef"></param>
        /// <param name="pf"></param>
        /// <param name="color"></param>
        /// <param name="clockwise"></param>
        public void MakeTriangleDrawData(ref DrawData ddRef, PointFloat[] pf, ColorRD color, bool clockwise)
        {
            ddRef = null;
        }

        /// <summary>
        /// Not Supported.
        /// </summary>
        /// <param name="ddRef"></param>
        /// <param name="pf"></param>
        /// <param name="color"></param>
        /// <param name="clockwise"></param>
        public void MakeTriangleDrawData(ref DrawData ddRef, PointFloat[] pf, ColorRD[] color, bool clockwise)
        {
            ddRef = null;
        }

        public void MakeTriangleDrawData(ref DrawData ddRef, PointFloat[] pf, int color, bool clockwise)
        {
            ddRef = m_Device.CreateTriangles(pf, ColorRD.FromArgb(color), true);
        }

        /// <summary>
        /// Needs a point count that is a multiple of 3. Example: 7 points throws. Each triangle is
        /// built on its own and then merged by CombineDrawData into the first one.
        /// </summary>
        public void MakeTriangleListDrawData(ref DrawData dd, PointFloat[] pf, int color)
        {
            int iPointCount = pf.Length;
            int iTriangleCount = pf.Length / 3;
            if (iTriangleCount * 3 != iPointCount)
                throw new ArgumentException("Wrong number of vertices on call to MakeTriangleListDrawData");

            List<DrawData> lddd = new List<DrawData>(iTriangleCount);
            for (int i = 0; i < iPointCount; i += 3)
            {
                DrawData tempdd = null;
                MakeTriangleDrawData(ref tempdd, new[] { pf[i], pf[i + 1], pf[i + 2] }, color, true);
                lddd.Add(tempdd);
            }

            dd = CombineDrawData(lddd, false);
        }

        /// <summary>
        /// Not Supported.
        /// </summary>
        /// <param name="dd"></param>
        /// <param name="pf"></param>
        /// <param name="color"></param>
        public void MakeTriangleStripDrawData(ref DrawData dd, PointFloat[] pf, int color)
        {
            if (Debugger.IsAttached)
                Debugger.Break();
            int iPointCount = pf.Length;
            int iTriangleCount = pf.Length / 3;
            if (iTriangleCount * 3 != iPointCount)
                throw new ArgumentException("Wrong number of vertices on call to MakeTriangleListDrawData");

            List<DrawData> lddd = new List<DrawData>(iTriangleCount);
            for (int i = 0; i < iPointCount; i += 3)
            {
                DrawData tempdd = null;
                MakeTriangleDrawData(ref tempdd, new[] { pf[i], pf[i + 1], pf[i + 2] }, color, true);
                lddd.Add(tempdd);
            }

            dd = CombineDrawData(lddd, false);
        }

        /// <summary>
        /// Not Suported.
        /// </summary>
        /// <param name="ddRef"></param>
        /// <param name="verts"></param>
        /// <param name="color"></param>
        public void MakeTriangleStripDrawData(ref DrawData ddRef, PointFloat3D[] verts, int color)
        {
        }

        public DrawData MakeWallDrawDataFromTriangleList(PointFloat3DNormal[] aRegularVerts, PointFloat3DNormal[] aGridWallVerts)
        {
            return null;
        }

        public RectangleRD MeasureStringTight(string text, SharedFont font)
        {
            return m_Device.MeasureText(text, font);
        }

        public RectangleRD MeasureString(string text, SharedFont font)
        {
            return m_Device.MeasureText(text, font);
        }

        public bool MeshIntersects(object mesh, ref Ray ray, out float distance)
        {
            distance = 0;
            return false;
        }

        public int MaxTextureSize()
        {
            return 0;
        }

        public void PanDrawData(DrawData drawData, float panX, float panY)
        {
        }

        public void PrepareFor3D(bool flatShading)
        {
        }

        public void PrepareRenderTargetSurfaceForSave(int width, int height)
        {
        }

        /// <summary>
        /// Not Supported.
        /// </summary>
        /// <param name="renderingPoints"></param>
        /// <param name="iVertexCols"></param>
        /// <param name="iVertexRows"></param>
        /// <param name="wireframeType"></param>
        /// <param name="lineColor"></param>
        /// <param name="width"></param>
        /// <param name="linePattern"></param>
        /// <param name="linePatternScale"></param>
        /// <param name="lineAA"></param>
        /// <returns></returns>
        public DrawData RebuildWireframeInner(IntensityRenderingPoint[][] renderingPoints, int iVertexCols, int iVertexRows, SurfaceWireframeType wireframeType, ColorRD lineColor, float width, LinePattern linePattern, int linePatternScale, LineAntialias lineAA)
        {
            return null;
        }

        public void RecreateGraphicsDevice(int iWidth, int iHeight, bool isXP)
        {
        }

        public PointFloat[] RemoveSubsequentDuplicatePoints(PointFloat[] points)
        {
            return null;
        }

        /// <summary>
        /// Re-initialises only when the width or height actually changed. It always returns false,
        /// whether or not a change happened.
        /// </summary>
        public bool ResetDevice(int iWidth, int iHeight, bool isXP)
        {
            bool changed = false;

            if (m_ClientRect.Width != iWidth)
            {
                m_ClientRect.Width = iWidth;
                changed = true;
            }

            if (m_ClientRect.Height != iHeight)
            {
                changed = true;
                m_ClientRect.Height = iHeight;
            }

            if (changed)
            {
                m_Device.BeginDrawing();
                UpdateOffsets();
            }
            return false;
        }

        public bool ReusingAATextureAsRenderTargetSupported()
        {
            return false;
        }

        public void StartDrawingFrame(bool allowRenderTargetChanging)
        {
            // Cleared at frame start and set again by EndDrawingFrame, so it tells whether the
            // current frame has been flushed.
            m_bFlushedSinceStart = false;
        }

        public bool StencilTestOnRenderTargetTextureNeedsDepthStencilSurface()
        {
            return false;
        }

        public object StoreIndexBufferDataFromIndices(object indexBuffer, DrawData drawData, bool isDynamic)
        {
            return null;
        }

        public object StoreVertexBufferDataFrom3DVertices(object vertexBuffer, DrawData drawData, bool isDynamic)
        {
            return null;
        }

        public object StoreVertexBufferDataFromVertices(object vertexBuffer, DrawData drawData, bool isDynamic, out int vertexStrideSize)
        {
            vertexStrideSize = 0;
            return null;
        }

        public bool SupportGettingSamplerState()
        {
            return false;
        }

        public void UpdateColorFieldsInVertexBuffer(object vb, int[][] aData, int sizeX, int sizeY, bool columnsFirst,
            int[,] aColor)
        {
        }

        public void UpdateIntensityGridPixelTexture(DrawData drawData, out int texture, int cols, int rows)
        {
            texture = -1;
        }

        public void UpdateMapStencilAreaDrawData(ref DrawData[] aDDSource, ref DrawData[] aDD)
        {

        }

        /// <summary>
        /// Not Supported.
        /// </summary>
        /// <param name="m_dd"></param>
        /// <param name="worldTransform"></param>
        /// <param name="m_aV3NormalTextured"></param>
        /// <param name="m_aV3NormalNonTextured"></param>
        public void UpdatePolygon3DMousePoints(DrawData m_dd, ref Matrix worldTransform, ref Vector3[] m_aV3NormalTextured,
            ref Vector3[] m_aV3NormalNonTextured)
        {

        }

        /// <summary>
        /// Not Supported.
        /// </summary>
        /// <param name="m_dd"></param>
        /// <param name="worldTransform"></param>
        /// <param name="m_aV3NormalTextured"></param>
        /// <param name="m_aV3NormalNonTextured"></param>
        public void UpdatePolygon3DMousePoints(object m_dd, ref Matrix worldTransform, ref Vector3[] m_aV3NormalTextured,
            ref Vector3[] m_aV3NormalNonTextured)
        {
        }

        public void UpdateSurfaceGridSeries3DDrawData(ref DrawData sourceData, ref DrawData surface, ref DrawData surfaceCache, ref object vbStaticSurface, ref object ibStaticSurface, ref float[] aCoordsWY, ref DrawDataType3D drawDataType, ref float[,] aSurfaceData, int iColCount, int iRowCount, int iNewDataCopyCount, bool m_bSuppressLighting, bool bOppositeNormals, bool bUseVertexBuffers, bool bUseExistingIndexBuffers)
        {
        }

        public void UpdateValueFieldsInVertexBuffer(object data, int sizeX, int sizeY, bool columnsFirst,
            ref double[][] aFastValuesData, ref float[,] aData)
        {
        }

        public ElvaRo.RenderingEngine.VolumeData CreateVolume(byte[] bytes, int width, int height, int AmountOfSlices)
        {
            return null;
        }
        public void UpdateVolumeSmoothness(ElvaRo.RenderingEngine.VolumeData volume, float s) { }
        public void UpdateVolume(ElvaRo.RenderingEngine.VolumeData volume, byte[] bytes, int width, int height, int AmountOfSlices) { }
        public void UpdateVolumeEmptySpaceSkippingSamplingRate(ElvaRo.RenderingEngine.VolumeData volume, int s) { }
        public void UpdateColorToClip(VolumeData volume, float rmin, float gmin, float bmin, float rmax, float gmax, float bmax, bool skip) { }
        public void UpdateVolumeBrtightness(ElvaRo.RenderingEngine.VolumeData volume, float R, float G, float B) { }
        public void UpdateVolumeDarkness(ElvaRo.RenderingEngine.VolumeData volume, float R, float G, float B) { }
        public void UpdateVolumeSliceRange(ElvaRo.RenderingEngine.VolumeData volume, float xMin, float yMin, float zMin, float xMax, float yMax, float zMax) { }
        public void UpdateVolumeThreashold(ElvaRo.RenderingEngine.VolumeData volume, float xMin, float yMin, float zMin, float xMax, float yMax, float zMax) { }
        public void UpdateVolumeSamplingRateOptions(ElvaRo.RenderingEngine.VolumeData volume, bool enabled, int manualSamplingRate, int targetFPS, int samplingRateMin, int samplingRateMax, int inerthness)
        {
        }
        public void UpdateVolumeRayFunction(ElvaRo.RenderingEngine.VolumeData volume, BindableCharting.RayFunction rayF) { }
        public void UpdateVolumeOpacity(ElvaRo.RenderingEngine.VolumeData volume, float opacity)
        {
        }
        public ElvaRo.RenderingEngine.DrawData MakeLegendIconLineDrawData(int iconWidth, ElvaRo.RenderingDefinitions.PointFloat[] points, bool separateLines, float width, ElvaRo.RenderingDefinitions.LinePattern linePattern, ElvaRo.RenderingDefinitions.LineAntialias aa, int color, ElvaRo.RenderingDefinitions.LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint) { return null; }
        public bool UseAuxSurface()
        {
            return false;
        }

        public bool UseSaveSurface()
        {
            return false;
        }

        public bool VSync()
        {
            return false;
        }

        public void SetMargins(int left, int top, int right, int bottom) { }

        public void UpdateTextureFromStream(int texture, Stream stream)
        {
        }

        public bool ZoomRectEnabled { get { return false; } set { } }

        public void SetZoomRect(PointFloat Point, PointFloat Scale)
        {
        }

        public void SetZoomRect(float x, float y, float w, float h)
        {
        }

        public void SetDpiFactor(float x, float y, bool DpiAware)
        {
        }

        public bool TextureSizeMatch(int texture, int width, int height)
        {
            return false;
        }

        public bool HasRenderedImage { get { return false; } }




        public bool IsDisposing
        {
            get { return m_bDisposing; }
        }

        public bool HeadlessMode { get; set; }
        /// <summary>
        /// Session 0 is the non-interactive Windows service session.
        /// </summary>
        public bool ServiceMode { get { return Process.GetCurrentProcess().SessionId == 0; } }

        public RectangleRD SetViewPort(RectangleRD viewPort)
        {

            return viewPort;
        }

        public double FPS { get { return -1; } }

        public bool IsQLAASupported { get { return false; } }

        public bool QLAA { get { return false; } set { } }

        /// <summary>
        /// Works on a copy, so the caller's draw data is never moved. A zero shift returns an
        /// unshifted copy.
        /// </summary>
        DrawData IRenderingEngine.ShiftDrawData2D(DrawData dd, float shiftX, float shiftY)
        {
            global::RenderPrimitive ddd = ((dd as global::RenderPrimitive).Copy()) as global::RenderPrimitive;

            if (ddd != null)
            {
                if (shiftX != 0 || shiftY != 0)
                {
                    for (int i = 0; i < ddd.Points.Count; i++)
                    {
                        ddd.Points[i] = new PointFloat(ddd.Points[i].X + shiftX, ddd.Points[i].Y + shiftY);
                    }
                }
            }
            return ddd;
        }

        void IRenderingEngine.UpdateColorOffsetAndFactorConstantBuffers(ColorRD[] colors, float[][] aaOffsetsAndFactor)
        {
            Debugger.Break();
        }

        void IRenderingEngine.UpdateMultiSeriesDrawData(ref DrawData dd, double[][,] aData, float[][][] aaaBlockData, double[][][,] aaaBlockDataDouble, MultiSeriesCommonProperties properties)
        {
            Debugger.Break();
        }


        void IRenderingEngine.RenderMultiSeriesDrawData(DrawData dd, MultiSeriesCommonProperties properties, int seriesIndex)
        {
            Debugger.Break();

        }

        void IRenderingEngine.PrepareRenderRectangles()
        {
            Debugger.Break();

        }

        void IRenderingEngine.RenderRectangles(List<double[,]> rectangles, List<ColorRD> colors, List<double[]> factorCoeff, List<RectType[]> rectTypes,
            List<RectangleRD> clipRects, List<DrawData> clipAreas, ColorRD stencilClearColor, DrawData ddFill, ref DrawData drawData, int seriesIndex)
        {
            Debugger.Break();

        }

        void IRenderingEngine.Order3DTriangles(DrawData dd, Vector3 cameraLocation)
        {
            Debugger.Break();

        }

        void IRenderingEngine.PrepareRenderWithBlendOIT(RectangleRD rect, bool enableOIT)
        {

        }

        void IRenderingEngine.RenderWithBlendOIT(RectangleRD rect)
        {

        }

        void IRenderingEngine.RestoreFromBlendOITRendering()
        {

        }

        public LineDrawDataType GetDDType(DrawData dd)
        {
            return LineDrawDataType.Undefined;
        }

        public void UpdateIntensityPolarPartialDrawData(ref DrawData dd, double[,] data, uint angleStart,
            uint amplitudeStart, uint angleCount, uint amplitudeCount)
        {
            Debugger.Break();
        }

        public void UpdateIntensityPolarDrawData(ref DrawData dd, double[,] data)
        {
            Debugger.Break();
        }

        public void RenderIntensityPolarDrawData(ref DrawData drawData, PointFloat center, float startAngle, float angleInc, float minAmplitude, float amplitudeInc)
        {
            Debugger.Break();
        }

        #endregion Not Implemented functions / Methods


        #region Private fields


        private static double m_2PI = 2 * Math.PI;
        private bool m_bFlushedSinceStart = true;
        private bool m_bTriggerVBRefreshWithFloatArrayDD;

        #endregion Private fields
    }
}
