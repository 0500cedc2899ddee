/*
 * Implements IRenderingEngine over System.Drawing by forwarding a small set of 2D calls to a
 * RenderDeviceGDIPlus that is built on a DeviceContext; many 3D, shader, buffer and effect members
 * are empty or return null, false, 0 or -1. The constructor creates the context, then the device
 * on top of it. Dispose releases the device and the texture container, then drops every reference,
 * so Usable turns false. Changes to destination, file name or client size all run the device's
 * ReInit followed by UpdateOffsets, which applies the print translation or clears and resets
 * transforms. Drawing data made here are DrawDataGdi objects; members that receive DrawData cast
 * them and skip or throw when the type differs. A frame runs StartDrawingFrame, then draw calls,
 * then EndDrawingFrame, which counts the frame and flushes the device.
 */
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
using SharpDXCLASS = SharpDX;
using SharpDX.Mathematics.Interop;
using Color = System.Drawing.Color;

namespace ElvaRo.RenderingEngines.Gdi
{
    /// <summary>
    /// GDI rendering engine. NOTE:Some of the features are not implemented.
    /// </summary>
    [Description("GDI Rendering engine for LanneRen.")]
    class RenderingEngineGDI : IRenderingEngine, IDisposable
    {
        /// <summary>
        /// Starts true. The AllowClipOptimization setter copies each change onto the device's own
        /// field of the same name.
        /// </summary>
        private bool m_bAllowClipOptimization = true;

        
        /// <summary>
        /// Performs all actual GDI drawing. It is created in the constructor from m_Context and set
        /// to null by Dispose, so the members that dereference it are only usable before disposal.
        /// </summary>
        private RenderDeviceGDIPlus m_Device;
        /// <summary>
        /// Holds the destination and file name. The destination and fileName properties read and
        /// write these directly.
        /// </summary>
        private DeviceContext m_Context;

        /// <summary>
        /// Set true only at the end of the constructor, after both the context and the device
        /// exist, and cleared by Dispose. It is one of the three flags that Usable combines.
        /// </summary>
        private bool m_bInitOK;
        /// <summary>
        /// Volatile so that a read of IsDisposing or Usable on another thread sees the write made
        /// at the very start of Dispose(bool). It is never reset, so IsDisposing keeps returning
        /// true after disposal has finished.
        /// </summary>
        private volatile bool m_bDisposing;
        /// <summary>
        /// Set last in Dispose(bool). Together with m_bInitOK and m_bDisposing it decides Usable.
        /// </summary>
        private bool m_bDisposed;
        /// <summary>
        /// Offset for printing.
        /// </summary>
        [NonSerialized]
        private PointFloat m_pfPrintOffset;
        /// <summary>
        /// Background color.
        /// </summary>
        [NonSerialized]
        private int m_iClearingColor = SharpDX.Color.Black.ToAbgr();
        /// <summary>
        /// Rendering client rectangle. Not necessarily the same that the control has... for example for printing.
        /// </summary>
        [NonSerialized]
        private RectangleRD m_ClientRect;

        /// <summary>
        /// Owns the TextureGdi objects created by CreateTexture(IBitmapData, int). The int that
        /// AddItem returns is the texture id that MakeShapeListDrawData later looks up for bitmap
        /// point shapes. The container is disposed together with the engine.
        /// </summary>
        private DisposableContainer<TextureGdi> m_TextureUVContainer = new DisposableContainer<TextureGdi>();

        private const bool m_ThrowIfNotImpelemented = false;
        /// <summary>
        /// Total number of frames (as Flush() calls) this device has drawn. 0 if not drawn. 1+ otherwise.
        /// </summary>
        private uint m_uiFrameCount;
        /// <summary>
        /// True if a frame has been flushed since the last StartDrawingFrame().
        /// </summary>
        private bool m_bFlushedSinceStart = true;
        private bool m_bTriggerVBRefreshWithFloatArrayDD = false;
        #region Constructor

        /// <summary>
        /// The context must exist before the device because the device is constructed from it. If
        /// either constructor throws, m_bInitOK stays false and the engine never reports itself
        /// Usable.
        /// </summary>
        internal RenderingEngineGDI(ElvaRo.WPF.Charting.LanneRen Chart, Destination Destination, string FileName)
        {
			m_Context = new DeviceContext(Chart, Destination, FileName);
			m_Device = new RenderDeviceGDIPlus(m_Context, Chart);

			m_bInitOK = true;
        }

        #endregion
        #region Other
        /// <summary>
        /// Releases the resources used by the engine.
        /// </summary>
        public void Dispose()
        {
            // Suppresses finalization, then runs the managed release path through Dispose(true).
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>
        /// Sets the disposing flag first, so Usable turns false before anything is released.
        /// Objects are disposed only when disposing is true, but references, the frame count and
        /// the init flag are cleared in either case. A second call finds m_TextureUVContainer and
        /// m_Device already null and disposes nothing again.
        /// </summary>
        private void Dispose(bool disposing)
        {
            m_bDisposing = true;
            if (disposing)
            {
                // The null checks let Dispose run more than once without a NullReferenceException.
                if (m_TextureUVContainer != null)
                    m_TextureUVContainer.Dispose();

                if(m_Device != null) m_Device.Dispose();
                
            }
            // Dropping these references means later calls that reach m_Context or m_Device fail,
            // which is why Usable must be checked first.
            m_TextureUVContainer = null;
            m_uiFrameCount = 0;
            m_Context = null;
            m_Device = null;
            m_bInitOK = false;
            m_bDisposed = true;
        }

        /// <summary>
        /// Stores the flag and mirrors it onto the device. Assigning the current value returns
        /// early and does not touch the device.
        /// </summary>
        public bool AllowClipOptimization 
        {
            get
            {
                return m_bAllowClipOptimization;
            }
            set
            {
                if (m_bAllowClipOptimization == value)
                    return;
                m_bAllowClipOptimization = value;
                if (m_Device != null)
                    m_Device.m_bAllowClipOptimization = value;
            }
        }

        /// <summary>
        /// True when the engine is initialized and is neither disposing nor disposed.
        /// </summary>
        public bool Usable
        {
            get
            {
                // True only when all three hold: the constructor finished, Dispose has not
                // started, and Dispose has not completed.
                return m_bInitOK && !m_bDisposing && !m_bDisposed;
            }
        }

        /// <summary>
        /// Reads and writes the file name held by the context. A different value triggers a device
        /// ReInit. Unlike destination and ResetDevice, this setter does not call UpdateOffsets.
        /// </summary>
        public string fileName
        {
            get
            {
                return m_Context.m_filename;
            }
            set
            {
                if(m_Context.m_filename != value)
                {
                    m_Context.m_filename = value;
					m_Device.ReInit();
                }
            }
        }

		internal Destination destination
		{
			get
			{
				return m_Context.m_destination;
			}
			set
			{
				// A change of destination always reinitialises. While the current destination is
				// Print, even assigning Print again re-runs ReInit and UpdateOffsets. When any
				// other destination is assigned its own value, nothing happens.
				if (m_Context.m_destination != value || m_Context.m_destination == Destination.Print)
				{
					m_Context.m_destination = value;
					m_Device.ReInit();
					// Runs after ReInit so the print translation, or the clear and reset, is
					// applied to the graphics objects the device holds once it has been
					// reinitialised.
					UpdateOffsets();
				}
			}
		}


        /// <summary>
        /// The color used to clear the surface.
        /// </summary>
        internal int ClearingColor
        {
            get
            {
                return m_iClearingColor;
            }
            set
            {
                if (m_iClearingColor == value)
                    return;

                m_iClearingColor = value;
            }
        }

		/// <summary>
		/// Offset for printing.
		/// </summary>
		internal PointFloat PrintOffset
		{
			get
			{
				return m_pfPrintOffset;
			}
			set
			{
				m_pfPrintOffset = value;
				UpdateOffsets();
			}
		}

		/// <summary>
		/// The GDI engine keeps no vertex palette, so this setting is ignored.
		/// </summary>
		public void SetPrimitiveVerticesPalettedByValue(bool v)
		{ }

		/// <summary>
		/// For Print, it translates both graphics objects by the print offset; for example, an
		/// offset of (10, 5) moves a point drawn at (0, 0) to (10, 5). For any other destination,
		/// it clears the surface with m_iClearingColor and removes all transforms. Each graphics
		/// object is touched only when the device currently holds it.
		/// </summary>
		private void UpdateOffsets()
		{
			if (m_Context.m_destination == Destination.Print)
			{
				if (m_Device.m_graphics != null)
				{
					// The transform is reset to identity first, so repeated calls set the offset
					// instead of adding another translation to the one already applied.
					m_Device.m_graphics.Transform = new System.Drawing.Drawing2D.Matrix();
					m_Device.m_graphics.TranslateTransform(m_pfPrintOffset.X, m_pfPrintOffset.Y);
				}
				if (m_Device.m_graphicsSVG != null)
					m_Device.m_graphicsSVG.TranslateTransform(m_pfPrintOffset.X, m_pfPrintOffset.Y);
			}
			else
			{
				// On a non-print destination the surface is cleared before the transforms are
				// reset.
				m_Device.Clear(m_iClearingColor);
				if (m_Device.m_graphics != null)
					m_Device.m_graphics.ResetTransform();
				if (m_Device.m_graphicsSVG != null)
					m_Device.m_graphicsSVG.ResetTransform();
			}
		}

        /// <summary>
        /// Reinitializes the device and applies the offsets again.
        /// </summary>
        internal void ReInit()
        {
			// Same order as the destination setter: reinitialise the device, then reapply the
			// offsets to its graphics objects.
			m_Device.ReInit();
			UpdateOffsets();
        }
        #endregion
        #region Events
        /// <summary>
        /// Device created.
        /// </summary>
        public event EventHandler DeviceCreated;
        /// <summary>
        /// Device destroyed.
        /// </summary>
        public event EventHandler DeviceDestroyed;
        /// <summary>
        /// Device has been lost.
        /// </summary>
        public event EventHandler DeviceLost;
        /// <summary>
        /// Device has been reset.
        /// </summary>
        public event EventHandler DeviceReset;
        /// <summary>
        /// Engine wishes to message the chart with given string.
        /// </summary>
        public event RenderingEngineBase.EngineMessageHandler EngineMessage;

        #endregion

        /// <summary>
        /// Converts engine-side line settings into the chart's LineStyle. Antialias and pattern are
        /// plain enum casts, so the engine and chart enums must share numeric values. The colour
        /// goes through ToColor, and the style is created with a null owner.
        /// </summary>
        private ElvaRo.WPF.Charting.LineStyle CreateChartLineStyle(LineAntialias aa, int lineColor, LinePattern linePattern, int patternScale, float width)
        {
			ElvaRo.WPF.Charting.LineStyle ls = new ElvaRo.WPF.Charting.LineStyle(null);
			ls.AntiAliasing = (ElvaRo.WPF.Charting.LineAntialias)aa;
			ls.Color = lineColor.ToColor();
			ls.Pattern = (ElvaRo.WPF.Charting.LinePattern)linePattern;
			ls.PatternScale = patternScale;
			ls.Width = width;
			return ls;
        }
        /// <summary>
        /// Makes required data for drawing a circle or a part of a circle... Optimized for Polygon/PolyLine use...
        /// </summary>
        /// <param name="center">The center of the circle.</param>
        /// <param name="radius">Circle radius.</param>
        /// <param name="StartAngle">Line starting angle, radians.</param>
        /// <param name="EndAngle">Line ending angle.</param>
        /// <returns></returns>
        protected PointFloat[] MakeCircleData(PointFloat center, double radius, double StartAngle = 0, double EndAngle = 0)
        {
            // Radii below 1 give no points. The swept span is (end - begin) mod 2π. C# % keeps the
            // sign of the dividend, so a negative span traces clockwise; for example, begin π/2
            // and end 0 give a span of -π/2.
            if (radius < 1) return null;
            double beginAngle = StartAngle;
            double endAngle = EndAngle;
            bool fullCircle = false;
            const double m_2PI = 2.0 * Math.PI;
            double angle = (endAngle - beginAngle) % m_2PI;

			// A span within 1e-5 of 0 or 2π counts as a full circle. That includes the default
			// arguments begin = end = 0, so calling with only a centre and radius draws the whole
			// circle.
			if (Math.Abs(angle) < 1e-5 || Math.Abs(angle - m_2PI) < 1e-5)
			{
				angle = m_2PI;
				fullCircle = true;
			}
            // The step count is |span|·r/√(2r), which equals |span|·√(r/2). For a full circle with
            // r = 50 that is 2π·5 ≈ 31.4, truncated to 31 steps. A quarter arc with r = 50 gives
            // 7.85, truncated to 7 steps.
            int steps = (int)Math.Abs(angle * radius / Math.Sqrt(2 * radius));
            if (steps < 1) return null;
            // Above 20000 steps the method returns null. That happens for a full circle once the
            // radius passes roughly 20 million.
            if (steps > 20000)
            {
                return null;
            }

			// One more slot than steps: an arc needs both end points, and a full circle needs a
			// closing point.
			PointFloat[] result = new PointFloat[steps + 1];

            float x = center.X;
            float y = center.Y;
            double a = beginAngle;
            float cos = (float)Math.Cos(a);
            float sin = (float)Math.Sin(a);
            float x2 = (float)(x + cos * radius);
            float y2 = (float)(y - sin * radius);
            // Angle increment per step. For the quarter arc with 7 steps, d = (π/2)/7, and the 8
            // points run from the begin angle to the end angle inclusive.
            double d = angle / steps;
            // A full circle computes only `steps` points because the last slot is filled by
            // copying point 0. This makes the outline close exactly instead of depending on
            // floating-point rounding at 2π.
            int s = fullCircle ? steps : steps + 1;
            for (int i = 0; i < s; i++)
            {
                x2 = (float)(x + Math.Cos(a) * radius);
                // Y is subtracted because screen Y grows downward, so positive angles turn
                // counterclockwise on screen.
                y2 = (float)(y - Math.Sin(a) * radius);
                result[i].X = x2;
                result[i].Y = y2;
                a += d;
            }
            if (fullCircle)
            {
                result[steps].X = result[0].X;
                result[steps].Y = result[0].Y;
            }

            return result;
        }
        #region Implementation of IRenderingEngine
        #region Initializing
        public bool Initialize(object parentControl, EngineInitSettings initSettings)
        {
            // Only the frame counter is reset. The parent control and settings are ignored, and
            // the result is always true.
            m_uiFrameCount = 0;
            return true;
        }


        public void InitializeXYDraw() { }

        public void Initialize3DVertices(int iPointCountMajor, DrawDataType3D ddType, ref DrawData drawData)
        {
            // This engine produces no 3D data, so callers get null back instead of a vertex
            // container.
            drawData = null;
        }
        public void Initialize3DAxisDrawData(int iAxisColor, int iNibColorBegin, int iNibColorEnd, int iAxisVertexCount, bool reversed,
            out DrawData ddAxis, out DrawData ddNibBegin, out DrawData ddNibEnd)
        {
            ddAxis = null;
            ddNibBegin = null;
            ddNibEnd = null;
        }
        #endregion
        #region Stencil

        /// <summary>
        /// Clears the surface with the given color.
        /// </summary>
        public void Clear(ColorRD color, float depth = 1.0f, int stencil = 0)
        {
            // Depth and stencil values are ignored. The colour is passed to the device as a packed
            // ARGB int.
            m_Device.Clear(color.ToArgb());
        }

        /// <summary>
        /// Excludes the given draw data from the stencil.
        /// </summary>
        public void ClearDataFromStencil(DrawData dd)
        {
			// A null argument is ignored.
			if (dd == null)
				return;
			if ((object)dd is System.Collections.IList)
			{
				System.Collections.IList list = ((object)dd as System.Collections.IList);
				// Each list element goes through the full method, so the device applies the
				// stencil once per element; nested lists are flattened recursively. A non-GDI
				// element throws, but only after the earlier elements were already excluded and
				// applied.
				foreach (DrawData elem in list)
					ClearDataFromStencil(elem);
				return;
			}

			DrawDataGdi gdi = dd as DrawDataGdi;
			if (gdi == null)
				throw new ArgumentException("Wrong type of DrawData given.");
			// Removes the area of this draw data from the device stencil, then re-applies the
			// stencil so the change takes effect at once.
			m_Device.ExcludeDrawDataFromStencil(gdi);
            m_Device.ApplyStencil();
		}

        /// <summary>
        /// Clears the whole stencil.
        /// </summary>
        public void ClearStencil(ColorRD color, int stencil = 0)
        {
			// Colour and stencil value are ignored; the device clears its whole stencil.
			m_Device.ClearStencil();
		}
        #endregion
        public void DeleteRenderingDataAfterX(DrawData ddSource, float xLimit)
        {
		}
        public void DeleteRenderingDataBeforeX(DrawData data, float xLimit)
        {
		}

		/// <summary>
		/// Disposes draw data.
		/// </summary>
		/// <param name="data">DrawData to dispose of.</param>
		public void DisposeDrawData(object data)
		{
			// Elements of a List<DrawDataGdi> or List<DrawData> go through the static
			// DrawData.Dispose. A single DrawDataGdi goes through the device's DisposeDD. Any
			// other object, including null, is ignored.
			if (data is List<DrawDataGdi>)
			{
				foreach (DrawDataGdi elem in (data as List<DrawDataGdi>))
				{
					ElvaRo.RenderingEngine.DrawData.Dispose(elem);
				}
			}
			else if (data is List<DrawData>)
			{
				foreach (DrawData elem in (data as List<DrawData>))
				{
					ElvaRo.RenderingEngine.DrawData.Dispose(elem);
				}
			}
			else
			{
				var gdi = data as DrawDataGdi;
				if (gdi != null)
				{
					m_Device.DisposeDD(gdi);
				}
			}
		}
        /// <summary>
        /// These release members do nothing. Textures made by CreateTexture remain in
        /// m_TextureUVContainer until the engine itself is disposed.
        /// </summary>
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
        /// Ends the current frame and flushes the device.
        /// </summary>
        public EnumEndDrawingFrameResult EndDrawingFrame(bool skipRendering, bool errorState = false)
        {
            // The counter is incremented before Flush, so FrameCount includes the frame being
            // flushed. skipRendering and errorState are ignored, and the result is always OK.
            ++m_uiFrameCount;
            m_Device.Flush();
			m_bFlushedSinceStart = true;
			return EnumEndDrawingFrameResult.OK;
        }

        public void EndRenderingForSave(int width, int height)
        {
        }
        public double EndRenderWPF(out double msConversionDuration, out double d9QueryDuration, out double d3dImageDuration)
        {
            // No WPF image conversion takes place, so every timing is reported as zero.
            msConversionDuration = 0;
            d9QueryDuration = 0;
            d3dImageDuration = 0;
            return 0;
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
			// Forwards to the device; stencil state lives entirely in RenderDeviceGDIPlus.
			m_Device.DisableStencil();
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
            // The public entry applies the stencil exactly once, after every element has been
            // added.
            DrawDataAsStencil(dd, true);
        }
        /// <summary>
        /// Recursion into list elements passes Apply = false, so only the outermost call applies.
        /// For example, a list of three GDI items gives three AddDrawDataToStencil calls and one
        /// ApplyStencil. A non-GDI element throws before that apply, leaving the earlier elements
        /// added but not applied.
        /// </summary>
        private void DrawDataAsStencil(DrawData dd, bool Apply)
        {
			if (dd == null)
				return;
			if ((object)dd is System.Collections.IList)
			{
				System.Collections.IList list = ((object)dd as System.Collections.IList);
				foreach (DrawData elem in list)
					DrawDataAsStencil(elem, false);
			}
			else
			{
				DrawDataGdi gdi = dd as DrawDataGdi;
				if (gdi == null)
					throw new ArgumentException("Wrong type of DrawData given.");
				m_Device.AddDrawDataToStencil(gdi);
			}
			if (Apply) m_Device.ApplyStencil();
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
			// The border style is converted to the chart enum with ToChart. The returned rectangle
			// is the one the device reports for the drawn border.
			var border = m_Device.DrawRotatedBorder(rect, anchor, angle, borderStyle.ToChart(), borderW, colorBorderStart, colorBorderStop);
            return border;
        }

        public RectangleRD DrawRotatedRectBordered(PointFloat anchor, PointFloat location, SizeFloat size, ColorRD colorStart, ColorRD colorStop, Direction fillDirection, double angle, BorderType borderStyle, float borderW, ColorRD colorBorderStart, ColorRD colorBorderStop)
        {
            // The fill colours, fill direction and border arguments are not used. The rectangle is
            // drawn as a textured rect with a default BitmapFill and zero inset.
            ElvaRo.WPF.Charting.BitmapFill bf = new ElvaRo.WPF.Charting.BitmapFill();
            m_Device.DrawRotatedTexturedRect(anchor, location, size, bf, angle, 0.0f);

            // The returned rectangle is built from location and size alone, so it does not reflect
            // the rotation angle.
            return new RectangleRD(location.X, location.Y, size.Width, size.Height);
        }
        public void DrawString(string text, PointFloat location, SharedFont font, ColorRD color, Alignment horizontalAlign, Alignment verticalAlign)
        {
            RectangleRD rect = new RectangleRD();
            // The text is wrapped in a batch item with angle 0. The measured rectangle is a local
            // that is discarded after drawing.
            BatchTextDrawItem bite = new BatchTextDrawItem(null, null, text, location, font, color, horizontalAlign, verticalAlign, 0.0f, ref rect);
            DrawRotatedString(bite);

        }
        public void DrawRotatedString(BatchTextDrawItem btdi)
        {
            // A single item is drawn through the batch path by wrapping it in a one-element array.
            BatchTextDrawItem[] btdis = new BatchTextDrawItem[] { btdi };
            m_Device.DrawRotatedStringBatch(btdis);
        }
        public void DrawRotatedString(string text, PointFloat location, PointFloat anchor, SharedFont font, ColorRD color, double angle, ref RectangleRD rectTextMeasured)
        {
            // The text is centred horizontally and vertically about the anchor. rectTextMeasured
            // is passed by ref to the device.
            m_Device.DrawRotatedAnchoredString(text, location, anchor, Alignment.Center, Alignment.Center, font, color, angle, ref rectTextMeasured);
        }
        public void DrawRotatedStringBatch(List<BatchTextDrawItem> listItems, bool bRecreateStencilState = false)
        {
            m_Device.DrawRotatedStringBatch(listItems);
        }
        /// <summary>
        /// Contour text is drawn exactly like plain batch text. bRecreateStencilState is ignored
        /// here and in DrawRotatedStringBatch.
        /// </summary>
        public void DrawRotatedContourStringBatch(List<BatchTextDrawItem> listItems, bool bRecreateStencilState = false)
        {
            m_Device.DrawRotatedStringBatch(listItems);
        }
        public bool DrawRotatedTexturedRect(PointFloat anchor, PointFloat location, SizeFloat size, int texture, BitmapFillLayout layout, int srcImageWidth, int srcImageHeight, ColorRD bitmapTintColor, double angle, float borderInset)
        {
            // Textured rectangles addressed by an int texture are not drawn; both overloads report
            // false.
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
        public void DrawVolume(VolumeData mesh, bool backFaceRerender)
        {
		}

		public void DrawWith3DDrawData(DrawData dd)
        {
		}
        public void DrawWithDrawData(object drawData)
        {
            // A List<DrawDataGdi> is drawn element by element through the typed overload. Anything
            // else goes through an `as DrawData` cast, so a List<DrawData> or an unrelated object
            // becomes null and is skipped with a debug message.
            if (drawData is List<DrawDataGdi>)
            {
                foreach (DrawData dd in (drawData as List<DrawDataGdi>))
                {
                    DrawWithDrawData(dd);
                }
            }
            else DrawWithDrawData(drawData as DrawData);
        }



        public void DrawWithDrawData(DrawData drawData)
        {
            // A null item is skipped with a debug trace instead of an exception, so one missing
            // element does not stop a batch.
            if (drawData == null)
            {
                Debug.WriteLine("Null draw data at GDI drawing. Skip request.");
                return;
            }
            DrawDataGdi gdi = drawData as DrawDataGdi;
            // Draw data from another engine is rejected with ArgumentException.
            if (gdi == null)
                throw new ArgumentException("Requested GDI Engine to draw some other engines DrawData");
			// The device draws the GDI data with its second argument set to false.
			m_Device.DrawWithDrawData(gdi, false);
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
			// The clip rectangle is stored by the device; GetClipRect reads it back from there.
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
        public void SetLighting(ElvaRo.WPF.Charting.RDLight3DList lights, SharpDXCLASS.Vector3 cameraLocation)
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
        public void SetViewAndProjectionMatrix(SharpDXCLASS.Matrix matrix)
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
            // GDI needs no device readiness check, so this always reports ready.
            return true;
        }
        #endregion
        #region Information

		public string DebugInfo
		{
			get {return "";}
		}

        /// <summary>
        /// Returns the frame count (calls to Flush()).
        /// </summary>
        public uint FrameCount
        {
            get
            {
                // Counts EndDrawingFrame calls since the last Initialize or Dispose, both of which
                // reset it to 0.
                return m_uiFrameCount;
            }
        }
        /// <summary>
        /// AA on/off?
        /// </summary>
        public bool AntiAliasActive()
        {
            return false;
        }

        public uint AntiAliasFactor()
        {
            return 0;
        }
        #endregion
        #region Discrete functions
        public void BeginRenderWPF(int width, int height)
        {
		}

		/// <summary>
		/// Calculates rectangle which bounds the rotated rectangle.
		/// </summary>
		/// <param name="size">Rectangle size</param>
		/// <param name="angle">Rectangle angle</param>
		/// <param name="anchor">Anchor</param>
		/// <param name="location">Rectangle location</param>
		/// <returns>The bounding rectangle.</returns>
		public RectangleRD CalcRotatedRectBoundsRect(SizeFloat size, double angle, PointFloat anchor, PointFloat location)
        {
            // Delegates to the shared static calculation, so the result matches the other engines
            // for the same size, angle, anchor and location.
            return RenderingEngineBase.CalcRotatedRectBoundsRectStatic(size, angle, anchor, location);
        }

        public float CalculateWallDistance(DrawData drawData, ref Vector3 camLocation, ref float fRefDistance)
        {
            return 0;
        }

        public ElvaRo.RenderingDefinitions.IBitmapData CaptureRenderTargetToBitmap(int surface = -1)
        {
            return null;
        }

        /// <summary>
        /// Not really supported.
        /// </summary>
		public ElvaRo.RenderingDefinitions.IBitmapData CaptureToBitmap(ElvaRo.WPF.Charting.BitmapAntialiasOptions antialiasOptions)
        {
            return null;
        }

        public byte[] CaptureToByteArray(out int width, out int height, out ElvaRo.WPF.Charting.PixelFormat format)
        {
            width = -1;
            height = -1;
            format = ElvaRo.WPF.Charting.PixelFormat.None;
            return null;
        }

        /// <summary>
        /// This is not really supported right now.
        /// </summary>
        public bool CaptureToFile(string fileName, System.Drawing.Imaging.ImageFormat imageFormat, ElvaRo.WPF.Charting.BitmapAntialiasOptions bao)
        {
            return false;
        }

        public int ChangeVerticeColors2D(DrawData drawData, int colorHighlight)
        {
            // Draw data of another engine is left alone and 0 is returned.
            DrawDataGdi gdi = drawData as DrawDataGdi;
            if (gdi == null)
                return 0;
            // The previous pen colour is returned as ARGB. For example, a red pen gives
            // 0xFFFF0000, which is -65536 as an int. Calling again with that value restores the
            // colour.
            int prevColor = gdi.m_pen.Color.ToArgb();
            // new Pen(Color) has width 1, so any earlier pen width or dash settings are not kept
            // by this replacement.
            gdi.m_pen = new Pen(Color.FromArgb(colorHighlight));
            // Per-vertex colours, when present, are all overwritten with the highlight colour as
            // well.
            if (gdi.m_colors != null)
            {
                for (int i = 0; i < gdi.m_colors.Count; i++)
                    gdi.m_colors[i] = (ColorRD)colorHighlight;
            }
            return prevColor;
        }
        public int ChangeVerticeColors3D(object drawData3DDirectX, ColorRD colorHighlight)
        {
            return 0;
        }
        public object CloneMesh(object mesh)
        {
            return null;
        }
		public DrawData CombineDrawData(List<DrawData> listDD, bool isMiteredThickPolyLine = false, bool disposeOldDDs = true)
		{
			// A null or empty list gives null.
			if (listDD == null || listDD.Count < 1)
				return null;
			// Merges in place: the first element is modified and returned. For example, three
			// triangles of 3 points each leave the first holding 9 points. Every element is
			// expected to be a DrawDataGdi. The other elements are not disposed, whatever
			// disposeOldDDs says.
			DrawDataGdi dd = listDD[0] as DrawDataGdi;
			for (int i = 1; i < listDD.Count; ++i)
			{
				DrawDataGdi ddNext = listDD[i] as DrawDataGdi;
				dd.AddPoints(ddNext.m_points);
				// Colours are appended only when the added item has some, so the first element
				// must already have a colour list whenever any later item carries colours.
				if (ddNext.m_colors != null && 0 < ddNext.m_colors.Count)
					dd.m_colors.AddRange(ddNext.m_colors);
			}
			return dd;
		}
		public DrawData CombineDrawData(List<DrawDataGdi> listDD, bool isMiteredThickPolyLine = false, bool disposeOldDDs = true)
        {
            return null;
		}
        public DrawData CombineDrawData(List<DrawData> listDD, float oldShiftX, bool disposeOldDDs = true)
        {
            return null;
		}
        public void ComputeMeshNormals(object mesh)
        {
        }
        public object ConvertIndexedTriangleListToNonIndexedTriangleList(DrawData ddSrc, bool fastVertexFormat)
        {
            return null;
        }
        public object ConvertIndexedTriangleListToNonIndexedTriangleList(DrawData drawdata)
        {
            return null;
		}

        public bool[] CoordsToOnOffPixels(PointFloat[] points, int sweepPageIndex, ElvaRo.RenderingDefinitions.RectangleRD targetRectangle)
        {
            return null;
        }
        public System.Drawing.Bitmap CreateBitmapFromTexture(int texture)
        {
            return null;
        }

        public object CreateBox(float width, float height, float depth)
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
        public EngineMesh CreateMesh(Vector3[] positions, Vector3[] normals, int[] colors, int[] indices, Vector2[] textureCoordinates, ElvaRo.RenderingDefinitions.IBitmapData image)
        {
            return null;
        }

        public void GetMeshPoints(object mesh, Matrix wMatrix, out float[] aX, out float[] aY, out float[] aZ)
        {
            aX = null;
            aY = null;
            aZ = null;
        }
        public void UpdateMeshColors(object mesh, int[] aColor)
        {
        }
        public void UpdateMeshBitmap(EngineMesh mesh, ElvaRo.RenderingDefinitions.IBitmapData bitmap)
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

		public object CreateSphere(float width, int slices, int stacks)
        {
            return null;
        }
        public object CreateCylinder(float radius1, float radius2, float length, int slices, int stacks)
        {
            return null;
        }
        public object CreateTorus(float innerRadius, float outerRadius, int sides, int rings)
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

		public int CreateTexture(ElvaRo.RenderingDefinitions.IBitmapData image, int alphaLevel)
        {
			// Only this overload creates a texture. The bitmap data is converted to a
			// System.Drawing image and stored in m_TextureUVContainer, and the returned id is the
			// one MakeShapeListDrawData later looks up. alphaLevel is ignored.
			return m_TextureUVContainer.AddItem(new TextureGdi(BitmapDataWinForms.GetImage(image)), true);
		}
        /// <summary>
        /// Shader effects do not exist under GDI, so all effect calls are empty.
        /// </summary>
        public void CurrentEffectBegin() { }
        public void CurrentEffectBeginPass(int pass) { }
        public void CurrentEffectCommitChanges() { }
        public void CurrentEffectEnd() { }
        public void CurrentEffectEndPass() { }
        public bool CurrentEffectLoaded()
        {
            return false;
        }
        public void CurrentEffectSet(object effect) { }
        public void CurrentEffectSetTechnique(string technique) { }
        public void CurrentEffectSetTexture(string valueDescription, int texture) { }
        public void CurrentEffectSetValue(string valueDescription, SharpDXCLASS.Matrix value) { }
        public void CurrentEffectSetValue(string valueDescription, SharpDXCLASS.Vector3 value) { }
        public void CurrentEffectSetValue(string valueDescription, bool value) { }
        public void CurrentEffectSetValue(string valueDescription, int value) { }
        public void CurrentEffectSetValue(string valueDescription, float value) { }
        public void CurrentEffectSetValue(string valueDescription, SharpDXCLASS.Color4 value) { }
        public void CurrentEffectSetValue<T>(string valueDescription, T value) where T : struct { }
        public void Transform3DDrawDataPositions(object mesh, ref Matrix scaling)
        {

        }
        public Lazy<uint> MaxAntiAliasLevel()
        {
            // Reports a maximum antialias level of 0 through a Lazy wrapper, matching
            // IsAntiAliasSupported returning false.
            return new Lazy<uint>(() => 0);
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
			// A new empty list on each call, so callers may modify the result freely.
			return new List<Exception>();
        }

		public List<ElvaRo.WPF.Charting.EngineWarning> GetInitWarnings()
		{
			return new List<ElvaRo.WPF.Charting.EngineWarning>();
		}
        public bool ReEmitInitTimeWarnings()
        {
			return true;
		}
        public DrawDataType3D Get3DDDType(DrawData dd)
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
            // A Result with code 0, which SharpDX treats as success, so callers always see a valid
            // device.
            return new SharpDX.Result(0);
		}
		public int GetDirectX()
        {
            return 0;
		}

        public bool GetFirstXCoord(DrawData dd, out float fX)
        {
            fX = 0.0f;
            return false;
        }
        public RenderDeviceInfo GetRenderDeviceInfo()
        {
			// Static capability report for the GDI path. No hardware features or limits are
			// claimed; only non-power-of-two texture sizes are flagged as supported.
			return new RenderDeviceInfo()
			{
				AllGPUs = "-",
				AntiAliasingSupported = false,
				D2Dv11Supported = false,
				D3DImageUsed = false,
				Description = "GDI device/Graphics renderer.",
				FastVertexFormat = false,
				HardwareVertexProcessing = false,
				IndexBuffers32Bit = false,
				IndexBufferMaxSize = 0,
				Memory = 0,
				PureDevice = false,
				ShaderModel3 = false,
				TextureMaxHeight = 0,
				TextureMaxWidth = 0,
				TexturesSizesNonPowerOf2 = true,
				VendorID = 0,
				RenderDeviceFeatureLevel = DXFeatureLevel.Unknown,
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
        public void Update3DAxisPosition(ref DrawData ddAxis, ref int iVertex, ref Vector3 v1, ref Vector3 v2, ref Vector3 v3, ref Vector3 v4, ref Vector3 cameraLoc, bool oppositeNormals)
        {

        }
        public void Update3DAxisNibPosition(ref DrawData ddAxis, ref int iVertex, ref Vector3 v1, ref Vector3 v2, ref Vector3 v3, ref Vector3 v4, ref Vector3 cameraLoc, bool oppositeNormals)
        {
        }
        public void Update3DDrawDataPoint(ref DrawData drawData, ref int iPoint, ref Vector3 data, int color)
        {
        }
        public void UpdatePointShapeDrawData(ref DrawData dd, int x, int y, PointShapeData shapeData)
        {
            // Non-GDI data is disposed through its own Dispose. GDI data is released through the
            // device's DisposeDD, which is also called when gdi is null.
            DrawDataGdi gdi = dd as DrawDataGdi;
			if (gdi == null && dd != null)
			{
				dd.Dispose();
			}
			m_Device.DisposeDD(gdi);
			// The shape is rebuilt as a one-point shape list at (x, y). MakeShapeListDrawData
			// replaces dd with the new data.
			PointFloat[] aPt = new PointFloat[]{new PointFloat(x, y)};
			MakeShapeListDrawData(ref dd, aPt, shapeData, false, false);
        }

        public void InsertRowBackAndScrollToSurfaceGrid3DIndexedDrawData(ElvaRo.RenderingEngine.DrawData drawData, int colCount, int rowCount, int newDataCopyCount, bool suppressLighting, bool oppositeNormals, ref float[] coordsWY)
        {
        }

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
        public float IsMouseOver3DPieSlice(bool explode, Vector3 translation, object pieDrawData, ref Ray pickRay, Vector3 vCamera, out Vector3 vMouseCollisionPoint, out float collisionDistance)
        {
            vMouseCollisionPoint = new Vector3();
            collisionDistance = 0;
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
        public bool IsMouseOverVolumeData(DrawData drawData, float x, float y, Ray pickRay, Vector3[] aV3NormalTextured, Vector3[] aV3NormalNonTextured, out float distance, bool returnFirst)
        {
            distance = 0;
            return false;

        }
        public bool IsMouseOverEngineMesh(EngineMesh mesh, float x, float y, Ray pickRay, out float distance, out EngineMesh mouseOverMesh)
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
            // Same condition as Usable: constructed and not in or after Dispose.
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
        public DrawData MakeBeveledBoxDrawData3D(float width, float height, float depth, float bevelSize, Vector3 center, ColorRD color)
        {
            return null;
        }
        public DrawData MakeBorderRectDrawData(RectangleRD rect, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int color, LineJointMitering jointMetering)
        {
			// A border is drawn as a rectangle with angle 0 and the same colour on both sides.
			// Width, pattern, antialias, joints and separateLines are not used.
			return m_Device.MakeRectangle(rect, 0, ColorRD.FromArgb(color), ColorRD.FromArgb(color), 0);
		}
        public DrawData MakeBoxDrawData3D(float width, float height, float depth, Vector3 center, ColorRD color)
        {
            return null;
        }
        public DrawData MakeCenteredTriangleDrawData(PointFloat center, PointFloat[] pf, ColorRD color, bool clockwise)
        {
			// Builds a triangle fan around center. Each consecutive pair of outline points forms
			// one triangle with the centre, so n points give n - 1 triangles and 3(n - 1) vertex
			// slots.
			DrawDataGdi dd = new DrawDataGdi(DrawDataGdi.DDType.TriangleList);
			int valueCount = pf.Length;
			dd.SetCapacity(valueCount);

			if (clockwise)
			{
				// Clockwise order is (center, pf[i], pf[i+1]); the other branch swaps the last two
				// vertices. For example, A, B, C give (center, A, B) and (center, B, C). The fan
				// is not closed from the last point back to the first.
				for (int i = 0; i < valueCount - 1; ++i)
				{
					dd.SetValues(i * 3, center, color);
					dd.SetValues(i * 3 + 1, pf[i], color);
					dd.SetValues(i * 3 + 2, pf[i + 1], color);
				}
			}
			else
			{
				for (int i = 0; i < valueCount - 1; ++i)
				{
					dd.SetValues(i * 3, center, color);
					dd.SetValues(i * 3 + 1, pf[i + 1], color);
					dd.SetValues(i * 3 + 2, pf[i], color);
				}
			}
			return dd;
		}

		/// <summary>
		/// Make draw data for arc sector with given properties.
		/// If the circle radius is very small, then null is returned (the draw data should be not drawn so).
		/// </summary>
		public void MakeArcSectorDrawData(PointFloat center, double beginAngle, double endAngle, double angleIncInner, double angleIncOuter, double radius, ColorRD colorInner, ColorRD colorOuter, double thickness, bool separateLines, LinePattern linePattern, int linePatternScale, ref PointFloat[] drawDataBorderLinePoints, ref RectangleRD drawArea, ref DrawData drawData)
        {
			// Only the arc line at the given radius is produced, not a filled sector. The absolute
			// radius is used, so a negative radius draws the same arc.
			PointFloat[] circlePoints = this.MakeCircleData(new PointFloat(center.X, center.Y), Math.Abs(radius), beginAngle, endAngle);
			// The incoming draw data is always disposed and cleared first, even when no new line
			// is produced.
			if (drawData != null)
			{
				drawData.Dispose();
				drawData = null;
			}
			if (circlePoints != null)
			{
				// The line is drawn in colorInner with normal antialiasing and mitered joints.
				// colorOuter, both angle increments, drawDataBorderLinePoints and drawArea are
				// left untouched.
				DrawData lineDateDrawData = MakeLineDrawData(circlePoints, separateLines, (float)thickness, linePattern, linePatternScale, LineAntialias.Normal, colorInner.ToArgb(), LineJointMitering.Mitered, false, false);
				drawData = lineDateDrawData;
			}
			else
				drawData = null;
        }

        public void MakeCircleSectorDrawData(PointFloat center, double beginAngle, double endAngle, double angleIncInner, double angleIncOuter, double radius, ColorRD colorInner, ColorRD colorOuter, double thickness, ref PointFloat[] drawDataBorderLinePoints, ref RectangleRD drawArea, ref DrawData drawData)
        {
            //Makes DrawData for circle sector in 2D space...
            //Drawing method floodfills several triangles to imitate arcs.
            {

                // Existing GDI draw data is reused and refilled. Null draw data gets a new
                // triangle list with a solid brush of colorInner. Draw data from another engine
                // throws.
                DrawDataGdi circleSectorDrawData = drawData as DrawDataGdi;
                if (circleSectorDrawData == null)
                {
                    if (drawData != null)
                        throw new ArgumentException("Given DrawData of wrong type. The DD belongs to some other rendering engine!");
                    circleSectorDrawData = new DrawDataGdi(DrawDataGdi.DDType.TriangleList);
                    drawData = circleSectorDrawData;
                    circleSectorDrawData.m_brush = new SolidBrush(Color.FromArgb(colorInner.ToArgb()));
                }
                // Radii below 1 dispose and null the draw data, including one just created above.
                if (radius < 1)
                {
                    DrawData.DisposeAndNull(ref drawData);
                    return;
                }
                #region Init variable confusion
                float fCenterX = center.X;
                float fCenterY = center.Y;

                #region Calculate steps taken to calculate single circle arc
                const double m_2PI = 2.0 * Math.PI;

                // The variable names are swapped relative to their content, so angle is end -
                // begin, the same span MakeCircleData computes.
                double dEndAngle = beginAngle;
                double dBeginAngle = endAngle;

                double angle = (dBeginAngle - dEndAngle) % m_2PI;
                if (Math.Abs(angle) < 1E-05 || Math.Abs(angle - m_2PI) < 1E-05)
                {
                    angle = m_2PI;
                }

                // Same step formula as MakeCircleData. For a full circle with r = 50 this gives 31
                // steps. An early return here leaves the draw data, border points and drawArea as
                // they were.
                int steps = (int)Math.Abs(angle * radius / Math.Sqrt(2 * radius));
                if (steps < 1)
                    return;
                if (steps > 20000)
                {
                    return;
                }
                #endregion

                steps = Math.Min(steps, 50000);
                // Clearing the lowest bit makes the count even, e.g. 31 becomes 30. A count of 1
                // becomes 2, so there are always two steps to divide the span between.
                steps = Math.Max(steps & ~1, 2); //even number of steps

                //We need two circles... the inner has its own begin and end angles
                double beginAngleInner = beginAngle + angleIncInner;
                double endAngleInner = endAngle - angleIncInner;
                // The inner arc is narrowed by angleIncInner at both ends. Dividing by steps - 1
                // means that after steps - 1 increments the angle reaches endAngleInner. For
                // example, 30 steps over a span of π give increments of π/29.
                double dAngleIncInner = (endAngleInner - beginAngleInner) / (steps - 1);
                //The outer has its own begin and end angle as well
                double beginAngleOuter = beginAngle + angleIncOuter;
                double endAngleOuter = endAngle - angleIncOuter;
                // The outer arc is narrowed the same way by angleIncOuter, so the inner and outer
                // edges can end at different angles.
                double dAngleIncOuter = (endAngleOuter - beginAngleOuter) / (steps - 1);

                // Two triangles of three vertices per step. For example, 30 steps need 180
                // vertices.
                int vertexCount = steps * 3 * 2;
                // Lists that are longer than needed are emptied and regrown; shorter lists are
                // padded below. Either way, both lists hold exactly vertexCount entries before the
                // loop writes by index. Reused data must have a non-null colour list.
                if (circleSectorDrawData.m_points.Count > vertexCount)
                {
                    circleSectorDrawData.m_points.Clear();
                    circleSectorDrawData.m_colors.Clear();
                }
                circleSectorDrawData.m_points.Capacity = vertexCount; //Capacity is more important than count
                circleSectorDrawData.m_colors.Capacity = vertexCount;


                for (int i = circleSectorDrawData.m_points.Count; i < vertexCount; ++i)
                {
                    circleSectorDrawData.m_points.Add(new PointFloat());
                    circleSectorDrawData.m_colors.Add(new ColorRD());
                }
                #endregion

                // Holds the closed outline: inner edge forward, outer edge backward, and the first
                // inner point repeated at the end.
                drawDataBorderLinePoints = new PointFloat[steps * 2 + 2];

                // thickness is the radial width of the band. The inner radius is radius -
                // thickness, clamped at 0. For example, radius 50 and thickness 10 give a ring
                // from 40 to 50, while thickness 60 gives inner radius 0, a full wedge to the
                // centre.
                double coordStep = thickness;

                double dDx = radius;
                double dDdx = dDx - coordStep;
                if (dDdx < 0)
                    dDdx = 0;
                float fDx, fDdx, fDy, fDdy;
                double dAngleInner = beginAngleInner;
                double dAngleOuter = beginAngleOuter;
                #region Set angles first in last values
                {
                    // Start points on the outer and inner edges. Y is subtracted because screen Y
                    // grows downward.
                    fDx = (float)(fCenterX + Math.Cos(dAngleOuter) * dDx);
                    fDy = (float)(fCenterY - Math.Sin(dAngleOuter) * dDx);
                    fDdx = (float)(fCenterX + Math.Cos(dAngleInner) * dDdx);
                    fDdy = (float)(fCenterY - Math.Sin(dAngleInner) * dDdx);
                }
                #endregion
                float newDx = 0, newDy = 0, newDdx = 0, newDdy = 0;
                // The outer edge is written backward from index steps·2, so the outline runs along
                // the inner arc and then back along the outer arc.
                int nBorderPointIndex = steps * 2;

                float minValueX = float.MaxValue, minValueY = float.MaxValue, maxValueX = float.MinValue, maxValueY = float.MinValue;

                for (int i = 0; i < steps; i++)
                {
                    // The last step is pinned to the exact end angles, so accumulated
                    // floating-point error in the increments cannot leave a gap at the end.
                    if (i == steps - 1)
                    {
                        dAngleInner = endAngleInner;
                        dAngleOuter = endAngleOuter;
                    }
                    // In the first iteration the angles have not been advanced yet, so the new
                    // points equal the start points and the first pair of triangles has zero area.
                    // The visible band is covered by the following steps - 1 pairs.
                    newDx = (float)(fCenterX + Math.Cos(dAngleOuter) * dDx);
                    newDy = (float)(fCenterY - Math.Sin(dAngleOuter) * dDx);
                    newDdx = (float)(fCenterX + Math.Cos(dAngleInner) * dDdx);
                    newDdy = (float)(fCenterY - Math.Sin(dAngleInner) * dDdx);


                    // The quad between the previous and the new angle is split into (inner prev,
                    // inner new, outer prev) and (inner new, outer new, outer prev). Inner
                    // vertices take colorInner and outer vertices take colorOuter.
                    circleSectorDrawData.m_points[i * 6] = new PointFloat(fDdx, fDdy);
                    circleSectorDrawData.m_colors[i * 6] = colorInner;
                    circleSectorDrawData.m_points[i * 6 + 1] = new PointFloat(newDdx, newDdy);
                    circleSectorDrawData.m_colors[i * 6 + 1] = colorInner;
                    circleSectorDrawData.m_points[i * 6 + 2] = new PointFloat(fDx, fDy);
                    circleSectorDrawData.m_colors[i * 6 + 2] = colorOuter;
                    circleSectorDrawData.m_points[i * 6 + 3] = new PointFloat(newDdx, newDdy);
                    circleSectorDrawData.m_colors[i * 6 + 3] = colorInner;
                    circleSectorDrawData.m_points[i * 6 + 4] = new PointFloat(newDx, newDy);
                    circleSectorDrawData.m_colors[i * 6 + 4] = colorOuter;
                    circleSectorDrawData.m_points[i * 6 + 5] = new PointFloat(fDx, fDy);
                    circleSectorDrawData.m_colors[i * 6 + 5] = colorOuter;

                    // Traced for steps = 4: indices 0 to 3 take the inner points before each step,
                    // and index 4 takes the last inner point after the loop. Indices 8 down to 5
                    // take the outer points, ending with the outer end at 5. Index 9 repeats the
                    // inner start, closing the outline.
                    drawDataBorderLinePoints[i].X = fDdx;
                    drawDataBorderLinePoints[i].Y = fDdy;
                    drawDataBorderLinePoints[nBorderPointIndex].X = newDx;
                    drawDataBorderLinePoints[nBorderPointIndex].Y = newDy;
                    if (i == 0)
                    {
                        // On the first step the outer start goes to index steps·2, and the inner
                        // start is repeated at the last index to close the polygon.
                        drawDataBorderLinePoints[steps * 2].X = fDx;
                        drawDataBorderLinePoints[steps * 2].Y = fDy;
                        drawDataBorderLinePoints[steps * 2 + 1].X = fDdx;
                        drawDataBorderLinePoints[steps * 2 + 1].Y = fDdy;
                    }
                    nBorderPointIndex--;

                    // The bounds take every corner of each quad on both arcs, so drawArea encloses
                    // the whole band, not only the outer arc.
                    if (fDx < minValueX)
                        minValueX = fDx;
                    if (fDy < minValueY)
                        minValueY = fDy;
                    if (newDx < minValueX)
                        minValueX = newDx;
                    if (newDy < minValueY)
                        minValueY = newDy;
                    if (fDdx < minValueX)
                        minValueX = fDdx;
                    if (fDdy < minValueY)
                        minValueY = fDdy;
                    if (newDdx < minValueX)
                        minValueX = newDdx;
                    if (newDdy < minValueY)
                        minValueY = newDdy;

                    if (maxValueX < fDx)
                        maxValueX = fDx;
                    if (maxValueY < fDy)
                        maxValueY = fDy;
                    if (maxValueX < newDx)
                        maxValueX = newDx;
                    if (maxValueY < newDy)
                        maxValueY = newDy;
                    if (maxValueX < fDdx)
                        maxValueX = fDdx;
                    if (maxValueY < fDdy)
                        maxValueY = fDdy;
                    if (maxValueX < newDdx)
                        maxValueX = newDdx;
                    if (maxValueY < newDdy)
                        maxValueY = newDdy;
                    

                    // The new points become the previous points of the next step, so neighbouring
                    // quads share their edge exactly.
                    fDx = newDx;
                    fDy = newDy;
                    fDdx = newDdx;
                    fDdy = newDdy;

                    dAngleInner += dAngleIncInner;
                    dAngleOuter += dAngleIncOuter;
              }

                // The final inner point fills the middle slot between the inner run and the outer
                // run.
                drawDataBorderLinePoints[steps].X = newDdx;
                drawDataBorderLinePoints[steps].Y = newDdy;

                // Width and height are max minus min. For example, points from x = 10 to 60 give a
                // width of 50.
                drawArea = new RectangleRD(minValueX, minValueY, maxValueX - minValueX, maxValueY - minValueY);

            }
		}
        public DrawData MakeConeDrawData3D(float radius, float height, int sectorCount, Vector3 center, ColorRD color, bool reversed)
        {
            return null;
        }
        public DrawData MakeConeDrawData3D(float radius, float height, int sectorCount, Matrix TransformMatrix, ColorRD color)
        {
            return null;
        }

        public void MakeCylinder(ElvaRo.RenderingDefinitions.PointFloat anchor, ElvaRo.RenderingDefinitions.PointFloat center, float width, float height, float angle, ElvaRo.RenderingDefinitions.ColorRD colorLeft, ElvaRo.RenderingDefinitions.ColorRD colorCenter, ElvaRo.RenderingDefinitions.ColorRD colorRight, ref ElvaRo.RenderingEngine.DrawData drawData)
        {
            drawData = null;
        }

        public DrawData MakeCylinderDrawData3D(float radius, float height, int sectorCount, Vector3 center, ColorRD color)
        {
            return null;
		}

        public void MakeEllipseSectorDrawData(PointFloat center, double startAngle, double endAngle, double axisAngle, float width, float height, ColorRD colorInner, ColorRD colorOuter, float thickness, ref DrawData drawData)
        {
            drawData = null;
        }
        public DrawData MakeHighlightedTriangleDrawData(DrawData ddSource, ColorRD colorHighlight, double dGradientPositionPercents)
        {
			// Null source gives null. Draw data from another engine throws.
			DrawDataGdi dd = ddSource as DrawDataGdi;
			if (dd != null)
			{
				int count = dd.m_points.Count;
				// The points are copied into a new array and rebuilt through the int overload of
				// MakeTriangleDrawData. The source draw data is neither changed nor disposed, and
				// dGradientPositionPercents is ignored.
				PointFloat[] pf = new PointFloat[dd.m_points.Count];
				DrawData dump;
				for (int di = 0; di < count; ++di)
				{
					pf[di] = new PointFloat(dd.m_points[di].X, dd.m_points[di].Y);
				}
				// The source data is passed as the ref target; the int overload replaces it with
				// the triangles in the highlight colour.
				dump = dd;
				MakeTriangleDrawData(ref dump, pf, colorHighlight.ToArgb(), true);
				return dump;
			}
			else if(ddSource != null)
			{
				throw new ArgumentException("MakeHighlightedTriangleDrawData called with DrawData of some other engine.");
			}
			return null;
		}
		public void MakeHighLowAreaStencilDrawData(
			ref DrawData dd, DrawColumnForArea[] aCoords, float deceedCoordinate, float exceedCoordinate, bool xAxisReversed, bool makeStencil,
			ColorRD fillColor, ColorRD reverseFillColor,
			ref DrawData reversedDrawData)
		{
			// Only the reversed output is cleared; dd is not changed.
			reversedDrawData = null;
		}
        public void MakeIntensityDrawData(double xAxisMin, double xAxisMax, bool xAxisReversed, int sweepPageIndex, float graphSegmentTop, float graphSegmentHeight,
            int iVertexCols, int iVertexRows,
            out DrawData ddIntensity, out DrawData ddCross, out DrawData ddNodes,
            int iVertexCount, int iTriangleCount, out int vertexStrideSize, bool mouseInteraction, IntensitySeriesOptimization optimization, IntensityFillStyle fillStyle,
            ContourLineTypeXY contourLineType, SurfaceWireframeType wireframeType, bool columnFirst, bool useCrossTriangulating, bool showNodes, int toneColor,
            IntensityRenderingPoint[][] renderingPoints,
            ref object vbStaticSurface0, ref object ibStaticSurface0, ref object vbStaticSurface1, ref object ibStaticSurface1, ref object ibStaticSurfaceCross0, ref object ibStaticSurfaceCross1, ref int staticSurfaceDrawDataType,
			ref bool intensityGridIsTooBig)
        {
            ddIntensity = ddCross = ddNodes = null;
            vertexStrideSize = 0;
        }

		public TextureUVBase MakeIntensityPixelTexture(int sweepPageIndex, int iCols, int iRows, IntensityFillStyle fillStyle, bool columnFirst, int toneColor, ref int[][] fastColorsData, ref int[,] colorData, ref float fPixelMapMinValue, ref float fPixelMapMaxValue, out TextureUVBase preserveTexture)
        {
            preserveTexture = null;
            return null;
        }
        public void MakeLineAndArrowTips(PointFloat[] coords, float width, LinePattern linePattern, int patternScale, LineAntialias aa, LineJointMitering joinMitering, int lineColor, ArrowStyle beginArrowTip, ArrowStyle endArrowTip, float endArrowAspectRatio, ref DrawData ddLineDrawData, ref DrawData ddBeginArrowTip, ref DrawData ddEndArrowTip)
        {
			// The device builds separate lists for the line and for each arrow tip. The previous
			// three draw data are disposed, then only the first item of each list is kept.
			// endArrowAspectRatio and joinMitering are not used.
			ElvaRo.WPF.Charting.LineStyle ls = CreateChartLineStyle(aa, lineColor, linePattern, patternScale, width);
			List<DrawDataGdi> beginArrow, endArrow, lineItems;
			m_Device.MakeLineAndArrowTips(coords, ls, (ElvaRo.WPF.Charting.ArrowStyle)beginArrowTip, (ElvaRo.WPF.Charting.ArrowStyle)endArrowTip, out lineItems, out beginArrow, out endArrow);

			DrawData.DisposeAndNull(ref ddLineDrawData);
			DrawData.DisposeAndNull(ref ddBeginArrowTip);
			DrawData.DisposeAndNull(ref ddEndArrowTip);

			ddLineDrawData = lineItems != null ? lineItems[0] : null;
			ddBeginArrowTip = beginArrow != null ? beginArrow[0] : null;
			ddEndArrowTip = endArrow != null ? endArrow[0] : null;
		}

        public List<DrawData> MakeLineDrawData(DrawColumnForArea[] aCoords, bool drawMin, bool drawMax, bool dataBreaking, float widthLow, LinePattern linePatternLow,
            int patternScaleLow, LineAntialias aaLow, LineJointMitering joinMiteringLow, int colorLow,
            float widthHigh, LinePattern linePatternHigh, int patternScaleHigh, LineAntialias aaHigh, LineJointMitering joinMiteringHigh,
            int colorHigh, int coordsSkipCountFromBeginning)
        {
            return null;
        }
        public LineDrawDataType MakeLineDrawData(LineDrawDataType preferredDDType, ref DrawData drawData, PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int color, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint, int[] colors, bool allowUseOfShaderPattern = false)
        {
			// The previous draw data is disposed before its reference is replaced below.
			if (drawData != null)
			{
				drawData.Dispose();
			}

			// ToArray gives the device its own copy of the points. Per-vertex colours, the joint
			// flags and preferredDDType are not used, and the result is always Undefined.
			PointFloat[] pointArr = points.ToArray();
			ElvaRo.WPF.Charting.LineStyle ls = CreateChartLineStyle(aa, color, linePattern, patternScale, width);
			DrawDataGdi dd = m_Device.MakeLineDrawData(pointArr, separateLines, ls, lineJointMetering == LineJointMitering.Rounded);
			drawData = dd;
			return LineDrawDataType.Undefined;
		}
        public LineDrawDataType MakeLineDrawData(LineDrawDataType preferredDDType, ref DrawData ddRef, PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint, bool allowUseOfShaderPattern = false)
        {
            DrawData.DisposeAndNull(ref ddRef);
            // Delegates to the overload that returns the new draw data; the old data is disposed
            // and nulled first.
            ddRef = MakeLineDrawData(points, separateLines, width, linePattern, patternScale, aa, lineColor, lineJointMetering, allowEndJoint, forceBeginJoint, false);
            return LineDrawDataType.Undefined;
        }
        public void MakeLineDrawData(ref DrawData ddRef, PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int lineColor, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint, float[] values)
        {
			DrawData.DisposeAndNull(ref ddRef);
            // The values array is not used; the line is built exactly as in the overload above.
            ddRef = MakeLineDrawData(points, separateLines, width, linePattern, patternScale, aa, lineColor, lineJointMetering, allowEndJoint, forceBeginJoint, false);
		}
		public DrawData MakeLineDrawData(PointFloat[] points, bool separateLines, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int color, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint, bool allowUseOfShaderPattern = false)
        {
			// Only Rounded selects rounded joints; Mitered and any other value are passed to the
			// device as non-rounded.
			ElvaRo.WPF.Charting.LineStyle ls = CreateChartLineStyle(aa, color, linePattern, patternScale, width);
			DrawDataGdi dd = m_Device.MakeLineDrawData(points, separateLines, ls, lineJointMetering == LineJointMitering.Rounded);
			return dd;
		}
		public void MakeLineSegmentsDrawData(ref DrawData ddRef, PointFloat[] points, float[] angles, float width, LinePattern linePattern, int patternScale, LineAntialias aa, int color)
        {
			// Segments become separate lines with rounded joints. The per-segment angles are not
			// used.
			ddRef = MakeLineDrawData(points, true, width, linePattern, patternScale, aa, color, LineJointMitering.Rounded, false, false);
		}
		public void ChangeGeometryShader()
        {
		}
		public DrawData MakeLineDrawData3D(Vector3[] coordsW, bool separateLines, float width, LineOptimization lineOptimization, LinePattern linePattern, int patternScale, LineAntialias aa, ColorRD color, LineJointMitering lineJointMitering)
        {
            return null;
        }
        public void UpdateLineDrawData3D(ref DrawData ddRef, Vector3[] coordsW, bool separateLines, float width, LineOptimization lineOptimization, LinePattern linePattern, int patternScale, LineAntialias aa, ColorRD color, LineJointMitering lineJointMitering)
        {
        }
        public DrawData MakeLineDrawData3D(Vector3[] coordsW, bool separateLines, float width, LineOptimization lineOptimization, LinePattern linePattern, int patternScale, LineAntialias aa, ColorRD[] aColors, LineJointMitering lineJointMitering)
        {
            return null;
		}
        public void MakePointDrawData3D(ref DrawData drawdata, Vector3[] coordsW, int[] colors, Vector2[] sizes2D, Vector3[] sizes3D, PointShapeData psd, bool useGeometryShader)
        {
		}

        public void MakeRectangleDrawData3D(double width, double height, int imageAlpha, bool useImage, BitmapFillLayout fillLayout, int imageWidth, int imageHeight, ElvaRo.RenderingDefinitions.IBitmapData image, int tileCountWidth, int tileCountHeight, RenderingEngineBase.Material material, Vector3 cameraLocation, ref int texture, ref DrawData dd)
        {
        }

        public DrawData MakeMultiColorRectListDrawData(PointFloat[] centerPoints, float width, float height, float borderWidth, float angle,
            Shape shape, GradientFillPoint gradientFill, Direction linearGradientDirection, ColorRD color1, ColorRD color2, ColorRD color3, ColorRD colorBorder, int[] primaryColors)
        {
            return null;
        }

        public DrawData MakePieSliceDrawData3D(float radius, float height, float cornerRadius, int sectorCount, int roundCount, double startAngle, double endAngle,
            Vector3 center, ColorRD color,
            out Vector3 vectorCenter, out Vector3 vectorDirectionStart, out Vector3 vectorDirectionEnd)
        {
            vectorCenter = vectorDirectionStart = vectorDirectionEnd = new Vector3();
            return null;
        }
        public DrawData MakePieSliceDrawData3DTorus(float radiusOuter, float radiusInner, float height, float cornerRadiusOuter, int sectorCount, int roundCount, double startAngle, double endAngle,
            Vector3 center, ColorRD color,
            out Vector3 vectorCenter, out Vector3 vectorDirectionStart, out Vector3 vectorDirectionEnd)
        {
            vectorCenter = vectorDirectionStart = vectorDirectionEnd = new Vector3();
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
        public void MakeInstancedPointDrawData3D(ref DrawData dd, PointFloat3DWithIndex[] aCoords, object m_mesh, ColorRD color, bool dataBreakingEnabled, bool dataBreakIsNaN)
        {
            DrawData.DisposeAndNull(ref dd);
        }

        public object MakePolygon3DDrawData(PointDouble3D[] aPointsW, int iColor, RenderingEngineBase.Material material, out DrawData ddClockwise)
        {
            ddClockwise = null;
            return null;
        }
        public DrawData MakePyramidDrawData3D(float width, float height, float depth, Vector3 center, ColorRD color, bool reversed)
        {
            return null;
        }

		/// <summary>
		/// Makes a rectangle positioned by the given anchor and center.
		/// </summary>
		public void MakeRectangle(PointFloat anchor, PointFloat center, float width, float height, float angle, ColorRD colorLeft, ColorRD colorRight, ref DrawData drawData)
        {
			DrawData.DisposeAndNull(ref drawData);
			// Anchor fractions are turned into pixel shifts of the rectangle relative to center. Y
			// is flipped, so a larger anchor.Y moves the rectangle up.
			float anchorX = (0.5f - anchor.X) * width;
			float anchorY = (anchor.Y - 0.5f) * height;

			float defaultAnchorX = (-width / 2f) + anchorX;
			float defaultAnchorY = (-height / 2f) + anchorY;

			// Examples with width 100 and height 40: anchor (0.5, 0.5) centres the rectangle on
			// center, with left = cx - 50 and top = cy - 20. Anchor (0, 0) gives left = cx and top
			// = cy - 40, so center becomes the bottom-left corner.
			RectangleRD realRec = new RectangleRD(center.X + defaultAnchorX, center.Y + defaultAnchorY, width, height);
			drawData = m_Device.MakeRectangle(realRec, angle, colorLeft, colorRight, 0);
		}
        public void MakeRectangle(RectangleRD rectF, double angle, ColorRD colorLeft, ColorRD colorRight, ref DrawData drawData)
        {
            // The old draw data is disposed; its reference is then overwritten with the device's
            // new rectangle.
            if (drawData != null)
                drawData.Dispose();
			drawData = m_Device.MakeRectangle(rectF, angle, colorLeft, colorRight, 0);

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
        public DrawData MakeRoundedCylinderDrawData3D(float radius, float height, float cornerRadius, int sectorCount, int roundCount, Vector3 center, ColorRD color)
        {
            return null;
        }
        public DrawData MakeShapeDrawData(PointFloat centerPoint, float width, float height, PointShape3D shape, ColorRD color)
        {
            return null;
        }
        public void MakeShapeListDrawData(ref DrawData ref_dd, PointFloat[] centerPoints, PointShapeData pointShape, bool allowDotData, bool forceDotData, int[] colors = null, ElvaRo.WPF.Charting.PointColoringTarget colorsSelector = ElvaRo.WPF.Charting.PointColoringTarget.Off)
		{
			// The chart point style is built from the engine-side shape data by enum casts. The
			// shape, size, antialias flag and tint colour are then read back from it.
			ElvaRo.WPF.Charting.PointShapeStyle plot = new
				ElvaRo.WPF.Charting.PointShapeStyle(
				null,
				(ElvaRo.WPF.Charting.Shape)pointShape.shape,
				pointShape.color1.ToColor(),
				pointShape.color2.ToColor(),
				pointShape.color3.ToColor(),
				pointShape.colorBorder.ToColor(),
				pointShape.width,
				pointShape.height,
				pointShape.borderWidth,
				pointShape.angle,
				pointShape.bodyThickness,
				(ElvaRo.WPF.Charting.GradientFillPoint)pointShape.gradientFillPoint,
				(ElvaRo.WPF.Charting.Direction)pointShape.gradientDirection,
				null
				);
			plot.Antialiasing = pointShape.antialiasing;
			plot.BitmapImageTintColor = pointShape.colorBitmapTint.ToColor();

			// The old draw data is released before the new one is made, so a shape error leaves
			// the reference null instead of stale.
			DrawData.DisposeAndNull(ref ref_dd);

			if (plot.m_enumShape != ElvaRo.WPF.Charting.Shape.Bitmap)
			{
				// Non-bitmap shapes are described to the device as a marker symbol with alpha 255,
				// a white tint and both trailing flags false. Optional per-point colours go to the
				// device together with colorsSelector. allowDotData and forceDotData are not used.
				ElvaRo.WPF.Charting.MarkerSymbolData msd = new ElvaRo.WPF.Charting.MarkerSymbolData(pointShape.width, pointShape.height, ColorRD.FromArgb(pointShape.color1), ColorRD.FromArgb(pointShape.color2),
					ColorRD.FromArgb(pointShape.color3), pointShape.angle, (ElvaRo.WPF.Charting.Direction)pointShape.gradientDirection, (ElvaRo.WPF.Charting.GradientFillPoint)pointShape.gradientFillPoint,
					pointShape.borderWidth, ColorRD.FromArgb(pointShape.colorBorder), (ElvaRo.WPF.Charting.Shape)pointShape.shape, null, 255, ColorRD.White,
					false, false, pointShape.bodyThickness);

				ref_dd = m_Device.MakeShapeListDrawData(centerPoints, msd, colorsSelector, colors);
			}
			else
			{
				// Bitmap shapes become texture-type draw data holding the centre points, the point
				// size and the bitmap itself. pointShape.textureID must be an id returned by
				// CreateTexture(IBitmapData, int).
				DrawDataGdi dd = new DrawDataGdi(DrawDataGdi.DDType.Texture);
				dd.AddPoints(centerPoints);
				dd.m_fPointWidth = (float)plot.m_dWidth;
				dd.m_fPointHeight = (float)plot.m_dHeight;
				dd.m_bitmap = m_TextureUVContainer.GetItem(pointShape.textureID).m_bitmap;
				ref_dd = dd;
			}
		}
        public void MakeSurfaceSeriesDrawData3D(ref DrawData dd, ref DrawData ddSurfaceCache, RenderingEngineBase.SurfaceFillStyle m_fillStyle, int iVertexCount,
            ColorRD m_baseColor, ElvaRo.RenderingDefinitions.IBitmapData image,int imageAlpha, bool bitmapFlipH, bool bitmapFlipV, int iVertexCols, int iVertexRows, ref Vector3[][] aGridCoordsW,
            ref int[] aSurfacePointColors, Vector2[][] aTextureVectors, int iTriangleCount, bool bUseVertexBuffers, ref int m_iCacheSurfaceSizeX, ref int m_iCacheSurfaceSizeZ,
            ref int m_iSizeX, ref int m_iSizeZ, bool m_bPrimarySurfaceSideLit, bool m_zAxism_bReversed, bool m_bSuppressLighting, bool bUseIndexedTriangleList,
            bool bIsSmoothShading, bool bUseTriangleStrip, ref object m_vbStaticSurface, ref object m_ibStaticSurface, ref DrawDataType3D m_staticSurfaceDrawDataType, float[,] values)
        {
        }
        public void MakeSurfaceSeriesWireFrameDrawData3D(int iVertexCols, int iVertexRows, ref DrawData m_ddWireframe, ref Vector3[][] aGridCoordsW, ref
            int[] aSurfacePointColors, LineOptimization lineOptimization, int iLineColor, float lineWidth, LinePattern linePattern, int linePatternScale, Vector3 vWireframeOffset,
            bool bWireframeSourcePointColors, bool bWireframeValuePointColors, float[,] values)
        {
        }
        public void MakeSurfaceSeriesContourLineDrawData3D(ref DrawData dd, int lineCount, List<Vector3[]> listRouteVectors, int stepLineColor, double contourLineWidth, Vector3 wireframeOffset, double dLineWidthInWorldCoords = 0.0)
        {
        }


        public void MakeWaterfallSeriesDrawData3D(ref DrawData dd, ref DrawData ddSurfaceCache, ref DrawData ddWireframe,
            RenderingEngineBase.SurfaceFillStyle m_fillStyle, WaterfallWireframeType wireframeType, bool isRegularWireframeStyle, bool isWireframeSourcePointColoring,
            int wireframeColor, float wireframeWidth, LinePattern wireframeLinePattern, int wireframeLinePatternScale, Vector3 wireframeOffset, LineOptimization wireframeLineOptimization,
            int iVertexCols, int iVertexRows, ref Vector3[][] aGridCoordsW, ref Vector3[][] aBaseGridCoordsW, ref PointDouble3DColored[,] aPoints, double baseLevel,
            ColorRD baseColor,
            bool m_bPrimarySurfaceSideLit, bool m_bSuppressLighting, ref object m_vbStaticSurface, ref object m_ibStaticSurface, ref DrawDataType3D m_staticSurfaceDrawDataType)
        {
        }
        public void MakeTriangleDrawData(ref DrawData ddRef, PointFloat[] pf, ColorRD color, bool clockwise)
        {
            // Triangles with ColorRD colours are not produced under GDI; the reference is set to
            // null.
            ddRef = null;
        }
        public void MakeTriangleDrawData(ref DrawData ddRef, PointFloat[] pf, ColorRD[] color, bool clockwise)
        {
            ddRef = null;
        }
        public void MakeTriangleDrawData(ref DrawData ddRef, PointFloat[] pf, int color, bool clockwise)
        {
			// The device always receives true for its last argument, whatever clockwise says.
			ddRef = m_Device.MakeTriangleDrawData(pf, ColorRD.FromArgb(color), true);
		}
        public void MakeTriangleListDrawData(ref DrawData dd, PointFloat[] pf, int color)
        {
            // The point count must be a multiple of three, otherwise ArgumentException is thrown.
            // For example, 7 points throw and 9 points make 3 triangles.
            int vertexCount = pf.Length;
            int vertexCount3 = pf.Length / 3;
            if (vertexCount3 * 3 != vertexCount)
                throw new ArgumentException("Wrong number of vertices on call to MakeTriangleListDrawData");
            List<DrawData> list = new List<DrawData>(vertexCount3);

            // Each triple becomes separate triangle draw data. CombineDrawData then merges them
            // all into the first, which becomes the result. An empty array gives an empty list, so
            // dd becomes null.
            for (int i = 0; i < vertexCount; i += 3)
            {
                DrawData ddElem = null;
                MakeTriangleDrawData(ref ddElem, new [] { pf[i], pf[i + 1], pf[i + 2] }, color, true);
                list.Add(ddElem);
            }

            dd = CombineDrawData(list);
		}

		public void MakeTriangleStripDrawData(ref DrawData dd, PointFloat[] pf, int color)
		{
			// Breaks into an attached debugger on each call before doing any work.
			if (Debugger.IsAttached)
				Debugger.Break();
			int vertexCount = pf.Length;
			int vertexCount3 = pf.Length / 3;
			if (vertexCount3 * 3 != vertexCount)
				throw new ArgumentException("Wrong number of vertices on call to MakeTriangleListDrawData");
			List<DrawData> list = new List<DrawData>(vertexCount3);

			// The points are grouped as independent triples exactly as in
			// MakeTriangleListDrawData, not as a shared-edge strip. The exception text also names
			// MakeTriangleListDrawData.
			for (int i = 0; i < vertexCount; i += 3)
			{
				DrawData ddElem = null;
				MakeTriangleDrawData(ref ddElem, new[] { pf[i], pf[i + 1], pf[i + 2] }, color, true);
				list.Add(ddElem);
			}

			dd = CombineDrawData(list);
		}
		public void MakeTriangleStripDrawData(ref DrawData ddRef, PointFloat3D[] verts, int color)
        {
        }
        public object MakeWallDrawDataFromTriangleList(PointFloat3DNormal[] aRegularVerts, PointFloat3DNormal[] aGridWallVerts)
        {
            return null;
        }
        public RectangleRD MeasureStringTight(string text, SharedFont font)
        {
			// The tight and the normal measurement both use the same device measurement.
			return m_Device.MeasureString(text, font);
		}
        public RectangleRD MeasureString(string text, SharedFont font)
        {
			return m_Device.MeasureString(text, font);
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
        public void PanDrawData(ElvaRo.RenderingEngine.DrawData drawData, float panX, float panY)
        {
		}
        public void PrepareFor3D(bool flatShading)
        {
        }
        public void PrepareRenderTargetSurfaceForSave(int width, int height)
        {
        }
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
        /// Stores the new client size and reinitializes the device if the size changed.
        /// </summary>
        public bool ResetDevice(int iWidth, int iHeight, bool isXP)
        {
			// The size is compared with the stored client rectangle, and the device is
			// reinitialised only when width or height differs. For example, the first call with
			// 800×600 reinitialises, and a repeat with 800×600 does nothing.
			bool doReset = false;
			if(m_ClientRect.Width != iWidth)
			{
				m_ClientRect.Width = iWidth;
				doReset = true;
			}
			if (m_ClientRect.Height != iHeight)
			{
				doReset = true;
				m_ClientRect.Height = iHeight;
			}
			if (doReset)
			{
				m_Device.ReInit();
				UpdateOffsets();
				
			}
			// Always false, whether or not the device was reinitialised. isXP is not used.
			return false;
        }
        public bool ReusingAATextureAsRenderTargetSupported()
        {
            return false;
        }
        public void StartDrawingFrame(bool allowRenderTargetChanging)
        {
			// Marks a frame as open until EndDrawingFrame sets the flag again.
			// allowRenderTargetChanging is not used.
			m_bFlushedSinceStart = false;
		}
        /// <summary>
        /// This determines if new custom rendering option needs a DepthStencilSurface (3D-surface?) explicitly set on the device.
        /// </summary>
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

        public void UpdateColorFieldsInVertexBuffer(object vb, int[][] aData, int sizeX, int sizeY, bool columnsFirst, int[,] aColor)
        {
        }
        public void UpdateIntensityGridPixelTexture(DrawData drawData, out int texture, int cols, int rows)
        {
            texture = -1;
        }
        public void UpdateMapStencilAreaDrawData(ref DrawData[] aDDSource, ref DrawData[] aDD)
        {

        }
        public void UpdatePolygon3DMousePoints(DrawData m_dd, ref Matrix worldTransform, ref Vector3[] m_aV3NormalTextured, ref Vector3[] m_aV3NormalNonTextured)
        {

        }

        public void UpdatePolygon3DMousePoints(object m_dd, ref Matrix worldTransform, ref Vector3[] m_aV3NormalTextured, ref Vector3[] m_aV3NormalNonTextured)
        {

        }

        public void UpdateSurfaceGridSeries3DDrawData(ref object sourceData, ref object surface, ref object surfaceCache, ref object vbStaticSurface, ref object ibStaticSurface,
            ref float[] aCoordsWY, ref DrawDataType3D drawDataType, ref float[,] aSurfaceData, int iColCount, int iRowCount,
            int iNewDataCopyCount, bool m_bSuppressLighting, bool bOppositeNormals, bool bUseVertexBuffers, bool bUseExistingIndexBuffers)
        {
        }
        public void UpdateValueFieldsInVertexBuffer(object data, int sizeX, int sizeY, bool columnsFirst, ref double[][] aFastValuesData, ref float[,] aData)
        {
        }
        public VolumeData CreateVolume(byte[] bytes, int width, int height, int AmountOfSlices)
        {
            return null;
        }
        public void UpdateVolumeSmoothness(VolumeData volume, float s) { }
        public void UpdateVolume(VolumeData volume, byte[] bytes, int width, int height, int AmountOfSlices) { }
        public void UpdateVolumeEmptySpaceSkippingSamplingRate(VolumeData volume, int s) { }
        public void UpdateVolumeBrightness(VolumeData volume, float R, float G, float B) { }
        public void UpdateVolumeDarkness(VolumeData volume, float R, float G, float B) { }
        public void UpdateVolumeSliceRange(VolumeData volume, float xMin, float yMin, float zMin, float xMax, float yMax, float zMax) { }
        public void UpdateVolumeThreashold(VolumeData volume, float xMin, float yMin, float zMin, float xMax, float yMax, float zMax) { }
        public void UpdateVolumeSamplingRateOptions(VolumeData volume, bool enabled, int manualSamplingRate, int targetFPS, int samplingRateMin, int samplingRateMax, int inerthness) { }
        public void UpdateVolumeRayFunction(VolumeData volume, ElvaRo.WPF.Charting.RayFunction rayF) { }
        public void UpdateVolumeOpacity(VolumeData volume, float opacity) { }




        public DrawData MakeLegendIconLineDrawData(int iconWidth, PointFloat[] points, bool separateLines, float width, LinePattern linePattern, LineAntialias aa, int color, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint)
        {
			DrawDataGdi result = null;
            return result;
        }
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
		public void SetMargins(int left, int top, int right, int bottom)
		{
		}
		public void UpdateTextureFromStream(int texture, Stream stream){		}
		public bool ZoomRectEnabled
		{
			get
			{
				return false;
			}
			set
			{
			}
		}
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
		public bool HasRenderedImage
		{
			get
			{
				return false;
			}
		}
		public bool IsDisposing{
			get{
				return m_bDisposing;
			}
		}
		public bool HeadlessMode { get; set; }
		/// <summary>
		/// Session 0 is the Windows session that services run in, so this reports true when the
		/// process runs as a service.
		/// </summary>
		public bool ServiceMode { get { return Process.GetCurrentProcess().SessionId == 0; } }
		public RectangleRD SetViewPort(RectangleRD viewPort)
		{
			// No viewport is applied; the request is returned unchanged.
			return viewPort;
		}

		public double FPS
		{
			get
			{
				return -1;
			}
		}

        public bool IsQLAASupported
        {
            get
            {
                return false;
                
            }
        }

        public bool QLAA
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        DrawData IRenderingEngine.ShiftDrawData2D(DrawData dd, float shiftX, float shiftY)
        {
            // Null or non-GDI input gives null.
            DrawDataGdi ddSource = dd as DrawDataGdi;
            // A copy is shifted, so the source draw data keeps its points. With both shifts zero,
            // the unshifted copy is returned.
            DrawDataGdi ddNew = ddSource != null ? ddSource.Copy() as DrawDataGdi : null;
			if (ddNew != null && (shiftX != 0 || shiftY != 0))
			{
				for (int i = 0; i < ddNew.m_points.Count; ++i)
				{
					// PointFloat is rebuilt per element because the list holds values. For
					// example, (10, 20) shifted by (5, -3) becomes (15, 17).
					ddNew.m_points[i] = new PointFloat(ddNew.m_points[i].X + shiftX, ddNew.m_points[i].Y + shiftY);
				}
			}
			return ddNew;
        }

        void IRenderingEngine.UpdateColorOffsetAndFactorConstantBuffers(ColorRD[] colors, float[][] aaOffsetsAndFactor)
        {
			// These members call Debugger.Break and do nothing else; multi-series, rectangle,
			// triangle-ordering and polar intensity rendering have no GDI path here.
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
		void IRenderingEngine.RenderRectangles(List<double[,]> rectangles, List<ColorRD> colors, List<double[]> factorCoeff, List<RectType[]> rectTypes, List<RectangleRD> clipRects,List<DrawData> clipAreas, ColorRD stencilClearColor, DrawData ddFill, ref DrawData drawData, int seriesIndex)
        {
			Debugger.Break();
		}

		void IRenderingEngine.Order3DTriangles(DrawData dd, Vector3 cameraLocation)
        {
			Debugger.Break();
		}

        /// <summary>
        /// Order-independent transparency has no GDI path; the three blend members are empty.
        /// </summary>
        void IRenderingEngine.PrepareRenderWithBlendOIT(RectangleRD rect, bool enableOIT)
        {        }
        void IRenderingEngine.RenderWithBlendOIT(RectangleRD rect)
        {        }
        void IRenderingEngine.RestoreFromBlendOITRendering()
        {        }

		public LineDrawDataType GetDDType(DrawData dd)
		{
			return LineDrawDataType.Undefined;//not supported here
		}

		public void UpdateIntensityPolarPartialDrawData(ref DrawData dd, double[,] data, uint angleStart, uint amplitudeStart, uint angleCount, uint amplitudeCount)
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
		private static double m_2PI = 2.0 * Math.PI;
        #endregion
    }
}
