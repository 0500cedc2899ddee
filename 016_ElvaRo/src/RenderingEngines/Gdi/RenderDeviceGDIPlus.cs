/*
 * Draws chart content through GDI+ onto one output target, chosen by the DeviceContext: an image
 * file, an EMF or WMF file, an SVG document, the active 2D view's cached bitmap, or a print
 * Graphics owned by the chart. ReInit creates the drawing surface for that target. Callers then
 * build DrawDataGdi objects with the Make* methods and pass them to DrawWithDrawData, which
 * switches on DDType and issues fill, line and image calls on whichever surface is active. Flush
 * finishes the target by writing, converting or releasing the recorded output. Clipping is shared
 * state: a clip rectangle in m_drawRect plus two winding-mode paths that act as an include/exclude
 * stencil, merged into the surface clip by ApplyStencil. Each DrawDataGdi owns its pen and brush
 * until DrawWithDrawData or DisposeDrawData releases them.
 */
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.SvgNet;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using static ElvaRo.RenderingDefinitions.ColorRD;
using Direction = ElvaRo.WPF.BindableCharting.Direction;
using GradientFillPoint = ElvaRo.WPF.BindableCharting.GradientFillPoint;
using InternalEnums = ElvaRo.Common.InternalEnums;
using LinePattern = ElvaRo.WPF.BindableCharting.LinePattern;
using BorderType = ElvaRo.RenderingDefinitions.BorderType;
using LineAntialias = ElvaRo.RenderingDefinitions.LineAntialias;
using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
using Shape = ElvaRo.WPF.BindableCharting.Shape;

namespace ElvaRo.RenderingEngines.Gdi
{
    /// <summary>
    /// Holds exactly one live surface at a time: m_graphics for every destination except FileSVG,
    /// and m_graphicsSVG for FileSVG. Most drawing methods test these two fields to decide where
    /// output goes, so a method that runs before ReInit, or after Flush has released the surface,
    /// finds nothing to draw on. Dispose releases the GDI objects this class created and leaves a
    /// borrowed print Graphics alone.
    /// </summary>
    internal class RenderDeviceGDIPlus : IDisposable
    {
        #region Member variables

        /// <summary>
        /// Source of the destination kind, the output file name and the chart whose client size
        /// sets bitmap dimensions. ReInit reads these values again on every call, so a change made
        /// to the context takes effect only after ReInit.
        /// </summary>
        private DeviceContext m_dc;
        /// <summary>
        /// The GDI+ surface used for image, EMF, WMF, form and print output. For EMF and WMF it is
        /// a Graphics recording into m_mf. Flush disposes and nulls it for file destinations, and
        /// keeps it for Form and Print.
        /// </summary>
        internal System.Drawing.Graphics m_graphics;
        /// <summary>
        /// SVG surface created only for FileSVG. It mirrors the Graphics API used here, is
        /// serialized to m_fileName in Flush and is then set to null.
        /// </summary>
        internal SvgGraphics m_graphicsSVG;
        /// <summary>
        /// Graphics on a scratch bitmap whose device context serves as the reference device for
        /// metafile recording. It holds an HDC obtained with GetHdc, and every path that disposes
        /// it calls ReleaseHdc first.
        /// </summary>
        private System.Drawing.Graphics m_g;
        /// <summary>
        /// Metafile being recorded for EMF or WMF output. Disposing it finishes and closes the file
        /// on disk.
        /// </summary>
        private Metafile m_mf;
        /// <summary>
        /// For FileImage, the render target that Flush saves. For EMF and WMF, only the backing
        /// store of m_g. It is not used for Form output, which draws into the view's own bitmap.
        /// </summary>
        private Bitmap m_bitmap;
        /// <summary>
        /// Output path copied from the device context in ReInit. For FileImage, Flush chooses the
        /// encoder by looking for an extension substring in it.
        /// </summary>
        private string m_fileName;
        /// <summary>
        /// False when m_graphics belongs to the chart (Print), so ReInit, Flush and Dispose skip
        /// disposing it. For an unrecognised destination ReInit keeps the previous value.
        /// </summary>
        private bool m_bGraphicsDisposable = true;
        internal bool m_bAskOfBitmapRendering = true;
        internal bool m_bAllowClipOptimization = true;

        /// <summary>
        /// Last rectangle passed to SetClipRect; DisableStencil reapplies it to drop any stencil.
        /// An empty rectangle means no clip: SetClipRect then clears the stencil paths and resets
        /// the clip.
        /// </summary>
        [NonSerialized]
        private RectangleRD m_drawRect;
        /// <summary>
        /// Copy of the device context's destination captured in ReInit. Drawing, Flush and Dispose
        /// branch on this copy rather than on the context.
        /// </summary>
        private InternalEnums.Destination m_destination;
        internal bool m_bExportBitmapsWithSVG = false;
        /// <summary>
        /// Chart used for warnings, for the series and axis data read by the multiseries methods
        /// and, in DrawRotatedTexturedRect, for the permission to export bitmaps to SVG.
        /// </summary>
        private LightningChart m_chart;
        /// <summary>
        /// Temporary EMF file that WMF output is recorded into. Flush converts it to m_fileName and
        /// then deletes it.
        /// </summary>
        private string m_strEmfTempFileForWMF;
        /// <summary>
        /// Set as the first step of Dispose, before any resource is released.
        /// </summary>
        internal bool m_bDisposed = false;

        // For stencil functionality.
        [NonSerialized]
        private System.Drawing.Drawing2D.GraphicsPath m_pathInclude = new System.Drawing.Drawing2D.GraphicsPath(System.Drawing.Drawing2D.FillMode.Winding);
        /// <summary>
        /// Exclusion half of the stencil. Regions added here are cut out of the clip after the
        /// include path has been intersected. Like the include path it uses winding fill, so
        /// overlapping shapes merge instead of cancelling each other out.
        /// </summary>
        [NonSerialized]
        private System.Drawing.Drawing2D.GraphicsPath m_pathExclude = new System.Drawing.Drawing2D.GraphicsPath(System.Drawing.Drawing2D.FillMode.Winding);
        /// <summary>
        /// RectList stencil rectangles are clamped to this range on both axes before they go into a
        /// path, so extreme data coordinates stay within a bounded span. For example, an X span
        /// from -3e6 to 40 becomes -1e6 to 40, a width of 1000040.
        /// </summary>
        const float MIN_COORDINATE_ON_CLIP = -1000000.0f;
        const float MAX_COORDINATE_ON_CLIP = 1000000.0f;
        #endregion

        #region FloatArrayDrawData

        // These below are an attempt to gather the GDI-relevant parameters that are used in FloatArrayDrawData rendering.
        private ElvaRo.RenderingDefinitions.ColorRD[] m_aColors; // for attribute change detect

        //For shader constant buffers.
        private float[][] m_aaOffsetAndFactor;

        bool m_bTriggerVBRefreshWithFloatArrayDD = false;

        #endregion

        #region Constructor

        /// <summary>
        /// The surface is created at once through Initialize and ReInit. A file destination with no
        /// file name therefore makes construction throw, and ClipboardEMF always throws.
        /// </summary>
        public RenderDeviceGDIPlus(DeviceContext dc, LightningChart chart)
        {
            this.m_dc = dc;
            m_chart = chart;
            Initialize();
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Standard dispose pattern. The worker releases the surfaces, the metafile, the scratch
        /// bitmap and both stencil paths. Suppressing finalization keeps the GC from running a
        /// finalizer for this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// m_bDisposed is set before anything else. When disposing, the Graphics is released only
        /// if it is neither a print Graphics nor marked as borrowed. The four surface fields are
        /// nulled in both cases, so later drawing calls find no surface.
        /// </summary>
        private void Dispose(bool disposing)
        {
            m_bDisposed = true;
            if (disposing)
            {
                if (m_graphics != null)
                {
                    if (InternalEnums.Destination.Print != m_destination)
                    {
                        if (m_bGraphicsDisposable)
                        {
                            m_graphics.Dispose();
                        }
                    }
                }
                // The HDC taken with GetHdc for metafile recording has to be handed back with
                // ReleaseHdc before this Graphics is disposed.
                if (m_g != null)
                {
                    m_g.ReleaseHdc();
                    m_g.Dispose();
                }
                if (m_mf != null)
                {
                    m_mf.Dispose();
                }
                if (m_bitmap != null)
                {
                    m_bitmap.Dispose();
                }
                if (m_pathInclude != null)
                {
                    m_pathInclude.Dispose();
                }
                if (m_pathExclude != null)
                {
                    m_pathExclude.Dispose();
                }
            }
            m_graphics = null;
            m_g = null;
            m_mf = null;
            m_bitmap = null;
        }
        #endregion

        #region Initialize
        private void Initialize()
        {
            ReInit();
        }
        #endregion

        #region ReInit
        /// <summary>
        /// Drops the previous surface and builds a new one for the destination currently set on the
        /// device context. The old Graphics is disposed only when it was created here, and the old
        /// bitmap is always released. The destination switch then allocates whatever the target
        /// needs. File targets without a name throw here, so a missing file name shows up before
        /// any drawing starts.
        /// </summary>
        public void ReInit()
        {
            if (null != m_graphics)
            {
                if (m_bGraphicsDisposable)
                {
                    m_graphics.Dispose();
                    m_graphics = null;
                }
            }
            // Only this class's own bitmap is released. The Form target draws into the view's
            // m_bitmapForm, which survives ReInit and is reused while its size still matches.
            if (null != m_bitmap)
            {
                m_bitmap.Dispose();
                m_bitmap = null;
            }

            // Destination and file name are copied, so from here on every decision uses the
            // copies, even if the context changes afterwards.
            m_destination = this.m_dc.m_destination;
            m_fileName = this.m_dc.m_filename;
            // The flag is reset to true for each destination this method builds a surface for.
            // Print sets it to false, and the default branch restores the saved value because no
            // new surface is created there.
            var bOldGraphicsDisposable = m_bGraphicsDisposable;
            m_bGraphicsDisposable = true;
            switch (m_destination)
            {
                // Bitmap export allocates a bitmap of the chart's client size and draws into it
                // directly. Flush later picks the format and saves it.
                case InternalEnums.Destination.FileImage:
                    if (m_fileName != null)
                    {
                        if (m_bitmap != null)
                        {
                            m_bitmap.Dispose();
                        }
                        m_bitmap = new Bitmap(m_dc.m_chart.m_iClientSizeW, m_dc.m_chart.m_iClientSizeH);
                        m_graphics = System.Drawing.Graphics.FromImage(m_bitmap);
                    }
                    else
                    {
                        throw new Exception("No FileImage file name.");
                    }
                    break;
                // Clipboard EMF is rejected here and again in Flush.
                case InternalEnums.Destination.ClipboardEMF:
                    throw new NotImplementedException("ClipboardEMF is not no longer supported as the system has been modified to use file saving in background.");
                // EMF export needs a reference device context. A scratch bitmap of client size
                // supplies one through m_g.GetHdc(), and the Metafile is created on the output
                // path against that HDC. EmfPlusDual records both GDI+ and plain GDI records. The
                // Graphics is opened on the metafile, so every draw call is recorded until Flush
                // disposes it.
                case InternalEnums.Destination.FileEMF:
                    if (m_fileName != null)
                    {
                        if (m_bitmap != null)
                        {
                            m_bitmap.Dispose();
                        }
                        m_bitmap = new Bitmap(m_dc.m_chart.m_iClientSizeW, m_dc.m_chart.m_iClientSizeH);
                        // The previous reference Graphics may still hold an HDC, so it is released
                        // before a new one is created.
                        if (m_g != null)
                        {
                            m_g.ReleaseHdc();
                            m_g.Dispose();
                        }
                        m_g = System.Drawing.Graphics.FromImage(m_bitmap);

                        if (m_mf != null)
                        {
                            m_mf.Dispose();
                        }

                        // The HDC stays checked out for as long as recording lasts. Flush or
                        // Dispose releases it.
                        m_mf = new Metafile(m_fileName, m_g.GetHdc(), EmfType.EmfPlusDual);

                        m_graphics = System.Drawing.Graphics.FromImage(m_mf);
                    }
                    else
                    {
                        throw new Exception("No EMF file name.");
                    }
                    break;

                // WMF export records an EMF-only metafile into a temporary file. Flush converts
                // that file into the WMF at m_fileName and deletes it. The reference-device setup
                // matches the EMF case.
                case InternalEnums.Destination.FileWMF:
                    if (m_fileName != null)
                    {
                        if (m_bitmap != null)
                        {
                            m_bitmap.Dispose();
                        }
                        m_bitmap = new Bitmap(m_dc.m_chart.m_iClientSizeW, m_dc.m_chart.m_iClientSizeH);
                        if (m_g != null)
                        {
                            m_g.ReleaseHdc();
                            m_g.Dispose();
                        }
                        m_g = System.Drawing.Graphics.FromImage(m_bitmap);

                        if (m_mf != null)
                        {
                            m_mf.Dispose();
                        }

                        // GetTempFileName creates a uniquely named empty file and returns its
                        // path. The Metafile then writes into that file.
                        m_strEmfTempFileForWMF = System.IO.Path.GetTempFileName();
                        m_mf = new Metafile(m_strEmfTempFileForWMF, m_g.GetHdc(), EmfType.EmfOnly);
                        m_graphics = System.Drawing.Graphics.FromImage(m_mf);
                    }
                    else
                    {
                        throw new Exception("No WMF file name.");
                    }
                    break;
                // The SVG target only needs the document size at this point. The file name is
                // checked now, but the file is written in Flush.
                case InternalEnums.Destination.FileSVG:
                    if (m_fileName != null)
                    {
                        m_graphicsSVG = new SvgGraphics(m_chart.m_iClientSizeW, m_chart.m_iClientSizeH);
                    }
                    else
                    {
                        throw new Exception("No SVG file name.");
                    }
                    break;
                // Form output renders into the active View2D's cached bitmap. The bitmap is
                // recreated only when it is missing or its size differs from the chart client
                // size, for example after a resize from 800x600 to 1024x600. If the active view is
                // not a View2D, this branch creates no surface.
                case InternalEnums.Destination.Form:
                    if (m_dc.m_chart.m_activeView != null && m_dc.m_chart.m_activeView is WPF.BindableCharting.Views.View2D)
                    {
                        WPF.BindableCharting.Views.View2D view2D = m_dc.m_chart.m_activeView as WPF.BindableCharting.Views.View2D;
                        // The view's resizing flag is captured here and written back after the
                        // possible bitmap swap, so it leaves this block with the value it had on
                        // entry.
                        bool bResizing = view2D.m_bResizing;
                        if (view2D.m_bitmapForm == null || view2D.m_bitmapForm.Width != m_dc.m_chart.m_iClientSizeW || view2D.m_bitmapForm.Height != m_dc.m_chart.m_iClientSizeH)
                        {
                            if (view2D.m_bitmapForm != null)
                            {
                                view2D.m_bitmapForm.Dispose();
                                view2D.m_bitmapForm = null;
                            }
                            view2D.m_bitmapForm = new Bitmap(m_dc.m_chart.m_iClientSizeW, m_dc.m_chart.m_iClientSizeH);
                        }

                        m_graphics = System.Drawing.Graphics.FromImage(view2D.m_bitmapForm);
                        view2D.m_bResizing = bResizing;
                    }
                    break;
                // The print Graphics belongs to the chart's print pipeline. It is borrowed, and
                // the flag keeps ReInit, Flush and Dispose from disposing it.
                case InternalEnums.Destination.Print:
                    m_graphics = m_dc.m_chart.m_destinationGraphicsPrintGDI;
                    m_bGraphicsDisposable = false;
                    break;
                default:
                    m_bGraphicsDisposable = bOldGraphicsDisposable;
                    break;
            }
        }
        #endregion

        #region Flush
        /// <summary>
        /// Completes the current output. For file destinations it first disposes the drawing
        /// Graphics, which ends metafile recording, then writes, closes or converts the result for
        /// each destination. Form and Print keep their Graphics because those surfaces stay in use
        /// after the frame.
        /// </summary>
        public void Flush()
        {
            if (m_graphics != null)
            {
                if (InternalEnums.Destination.Print != m_destination && InternalEnums.Destination.Form != m_destination)
                {
                    if (m_bGraphicsDisposable)
                    {
                        m_graphics.Dispose();
                        m_graphics = null;
                    }
                }
            }
            switch (m_destination)
            {
                default:
                    break;
                case InternalEnums.Destination.ClipboardEMF:
                    throw new NotImplementedException("ClipboardEMF is not no longer supported as the system has been modified to use file saving in background.");
                case InternalEnums.Destination.FileSVG:
                    // The whole SVG document is serialized into one string and written with
                    // File.CreateText, which creates or overwrites the file as UTF-8. Clearing the
                    // field afterwards means the SVG surface is gone until the next ReInit.
                    string strSVG = m_graphicsSVG.WriteSVGString();
                    StreamWriter sw = File.CreateText(m_fileName);
                    sw.Write(strSVG);
                    sw.Close();
                    m_graphicsSVG = null;
                    break;
                // The metafile is disposed first so the EMF file is finalized and closed. Only
                // then is the reference Graphics, with its HDC, released.
                case InternalEnums.Destination.FileEMF:
                    if (m_mf != null)
                    {
                        m_mf.Dispose();
                        m_mf = null;
                    }
                    if (m_g != null)
                    {
                        m_g.ReleaseHdc();
                        m_g.Dispose();
                        m_g = null;
                    }
                    break;
                // The reference HDC and the metafile are both released before conversion, so the
                // temporary EMF is complete and closed when EMFtoWMF reads it. The chart window
                // handle is passed to the helper, and the temporary file is removed once the WMF
                // exists.
                case InternalEnums.Destination.FileWMF:
                    if (m_g != null)
                    {
                        m_g.ReleaseHdc();
                        m_g.Dispose();
                        m_g = null;
                    }
                    if (m_mf != null)
                    {
                        m_mf.Dispose();
                        m_mf = null;
                    }
                    ClipboardMetafileHelper.EMFtoWMF(m_dc.m_chart.Handle, m_strEmfTempFileForWMF, m_fileName);
                    ChartTools.DeleteFile(m_strEmfTempFileForWMF);
                    break;
                // The format is chosen by substring search, not by the final extension, and the
                // search is case-sensitive. For example, "a.jpeg.png" saves as JPEG, while "A.JPG"
                // matches nothing and falls through to PNG. The bitmap is released after saving,
                // so a second Flush without ReInit has no bitmap.
                case InternalEnums.Destination.FileImage:
                    if (m_fileName.Contains(".jpg") || m_fileName.Contains(".jpeg"))
                    {
                        m_bitmap.Save(m_fileName, ImageFormat.Jpeg);
                    }
                    else if (m_fileName.Contains(".gif"))
                    {
                        m_bitmap.Save(m_fileName, ImageFormat.Gif);
                    }
                    else if (m_fileName.Contains(".bmp"))
                    {
                        m_bitmap.Save(m_fileName, ImageFormat.Bmp);
                    }
                    else
                    {
                        m_bitmap.Save(m_fileName, ImageFormat.Png);
                    }
                    m_bitmap.Dispose();
                    m_bitmap = null;
                    break;
                case InternalEnums.Destination.Form:
                    System.Drawing.Graphics g = null;
                    if (g != null && m_dc != null && m_dc.m_chart.IsValidRef(false))
                    {
                        WPF.BindableCharting.Views.View2D v2D = m_dc.m_chart.m_activeView as WPF.BindableCharting.Views.View2D;
                        Bitmap dstBitmap = null;
                        if(v2D != null)
                        {
                            dstBitmap = v2D.m_bitmapForm;
                        }

                        if (dstBitmap != null)
                        {
                            g.DrawImage(dstBitmap, new Point(0, 0));
                        }
                    }
                    if (g != null)
                    {
                        g.Dispose();
                    }
                    g = null;
                    break;
                // Print output is finished by the print pipeline that owns the Graphics, so
                // nothing is done here.
                case InternalEnums.Destination.Print:
                    break;
            }
        }
        #endregion

        #region DrawWithDrawData
        /// <summary>
        /// Draws the items in list order, so later items paint over earlier ones. Each call uses
        /// the default DisposeAfter, so every item's pen and brush are released once it has been
        /// drawn.
        /// </summary>
        internal void DrawWithDrawData(List<DrawDataGdi> listDD)
        {
            foreach (var dd in listDD)
            {
                DrawWithDrawData(dd);
            }
        }
        #endregion

        #region Stencil from rectangles and paths
        /// <summary>
        /// Adds a rectangle to the include path. ApplyStencil must be called afterwards before the
        /// path affects the clip.
        /// </summary>
        internal void AddDrawDataToStencil(RectangleRD clipRect)
        {
            AddDrawDataToPath(m_pathInclude, clipRect);
        }

        /// <summary>
        /// Adds every item of the list to the include path. Only Polygon, RectList and TriangleList
        /// items contribute geometry.
        /// </summary>
        internal void AddDrawDataToStencil(List<DrawDataGdi> listDD)
        {
            foreach (var dd in listDD)
            {
                AddDrawDataToPath(m_pathInclude, dd);
            }
        }

        /// <summary>
        /// Same operation as AddDrawDataToStencil, under the name used by the multiseries and
        /// rectangle renderers.
        /// </summary>
        internal void DrawDataAsStencil(DrawDataGdi dd)
        {
            AddDrawDataToStencil(dd);
        }

        internal void DrawDataAsStencil(RectangleRD rectF)
        {
            AddDrawDataToStencil(rectF);
        }

        /// <summary>
        /// A null item is ignored, so callers can pass the result of an as-cast directly.
        /// </summary>
        internal void AddDrawDataToStencil(DrawDataGdi dd)
        {
            if (dd == null)
                return;

            AddDrawDataToPath(m_pathInclude, dd);
        }

        /// <summary>
        /// Replaces both paths with fresh empty winding-mode paths. This does not change the
        /// current clip region by itself; SetClipRect or DisableStencil does that.
        /// </summary>
        internal void ClearStencil()
        {
            if (m_pathInclude != null) m_pathInclude.Dispose();
            if (m_pathExclude != null) m_pathExclude.Dispose();
            m_pathInclude = new System.Drawing.Drawing2D.GraphicsPath(System.Drawing.Drawing2D.FillMode.Winding);
            m_pathExclude = new System.Drawing.Drawing2D.GraphicsPath(System.Drawing.Drawing2D.FillMode.Winding);
        }

        /// <summary>
        /// Intersects the current clip with the include path, then subtracts the exclude path. The
        /// effect therefore builds on whatever clip rectangle is already set. An empty path is
        /// skipped because intersecting with an empty region would hide everything. When a GDI+
        /// Graphics exists, it takes precedence over the SVG surface.
        /// </summary>
        internal void ApplyStencil()
        {
            if (m_graphics != null)
            {
                if (m_pathInclude != null)
                {
                    if (0 < m_pathInclude.PointCount)
                    {
                        m_graphics.SetClip(m_pathInclude, CombineMode.Intersect);
                    }
                }
                if (m_pathExclude != null)
                {
                    if (0 < m_pathExclude.PointCount)
                    {
                        m_graphics.SetClip(m_pathExclude, CombineMode.Exclude);
                    }
                }
            }
            else if (m_graphicsSVG != null)
            {
                if (m_pathInclude != null)
                {
                    if (0 < m_pathInclude.PointCount)
                    {
                        m_graphicsSVG.SetClip(m_pathInclude, CombineMode.Intersect);
                    }
                }
                if (m_pathExclude != null)
                {
                    if (0 < m_pathExclude.PointCount)
                    {
                        m_graphicsSVG.SetClip(m_pathExclude, CombineMode.Exclude);
                    }
                }
            }
        }

        /// <summary>
        /// Regions added here are removed from the visible area on the next ApplyStencil. A null
        /// item is ignored.
        /// </summary>
        internal void ExcludeDrawDataFromStencil(DrawDataGdi dd)
        {
            if (dd == null)
                return;

            AddDrawDataToPath(m_pathExclude, dd);
        }

        /// <summary>
        /// Replacing the clip with the stored rectangle discards any stencil combined into it. With
        /// an empty rectangle, SetClipRect clears both paths and resets the clip completely. The
        /// SVG surface also keeps its own exclude path, which is reset separately.
        /// </summary>
        internal void DisableStencil()
        {
            SetClipRect(m_drawRect);
            if (m_graphicsSVG != null) m_graphicsSVG.ResetExcludePath();
        }

        /// <summary>
        /// Coordinates are truncated to integers before the rectangle is added. For example, (10.7,
        /// 3.2, 5.9, 4.99) becomes (10, 3, 5, 4), so fractional edges shrink toward the origin. An
        /// empty rectangle adds nothing.
        /// </summary>
        private static void AddDrawDataToPath(System.Drawing.Drawing2D.GraphicsPath path, RectangleRD rectClip)
        {
            if (rectClip.IsEmpty)
                return;
            Rectangle r = new Rectangle((int)(rectClip.X), (int)(rectClip.Y), (int)(rectClip.Width), (int)(rectClip.Height));
            path.AddRectangle(r);
        }

        /// <summary>
        /// Converts draw data into path geometry for the stencil. Polygon adds one closed shape and
        /// needs at least three points. RectList reads its points in corner pairs. TriangleList
        /// adds one closed triangle per three points. Every other DDType leaves the path unchanged.
        /// </summary>
        private static void AddDrawDataToPath(System.Drawing.Drawing2D.GraphicsPath path, DrawDataGdi dd)
        {
            if (dd == null)
                return;

            int count = dd.m_points.Count;
            switch (dd.m_ddType)
            {
                default:
                    break;
                case DrawDataGdi.DDType.Polygon:
                    if (3 <= count)
                    {
                        PointF[] aPoints = new PointF[dd.m_points.Count];
                        for (int i = 0; i < aPoints.Length; i++)
                        {
                            aPoints[i] = new PointF(dd.m_points[i].X, dd.m_points[i].Y);
                        }

                        path.AddPolygon(aPoints);
                    }
                    break;
                // Each pair may list its corners in any order. Min and max are sorted out per axis
                // and clamped to the clip range. For example, (5, 20) and (-2e6, 3) give X from
                // -1e6 to 5 and Y from 3 to 20, a 1000005 x 17 rectangle.
                case DrawDataGdi.DDType.RectList:
                    {
                        for (int i = 0, iEnd = count; i < iEnd; i += 2)
                        {
                            float fMinX, fMaxX, fMinY, fMaxY;

                            /// As this is just an estimation of where the graphics are located (limited to processor coordinate system),
                            /// we need to determine new min and max coordinates where graphics can be.
                            if (dd.m_points[i + 1].X < dd.m_points[i].X)
                            {
                                fMinX = dd.m_points[i + 1].X;
                                fMaxX = dd.m_points[i].X;
                            }
                            else
                            {
                                fMinX = dd.m_points[i].X;
                                fMaxX = dd.m_points[i + 1].X;
                            }
                            if (fMinX < MIN_COORDINATE_ON_CLIP)
                            {
                                fMinX = MIN_COORDINATE_ON_CLIP;
                            }
                            if (MAX_COORDINATE_ON_CLIP < fMaxX)
                            {
                                fMaxX = MAX_COORDINATE_ON_CLIP;
                            }
                            float w = fMaxX - fMinX;

                            if (dd.m_points[i + 1].Y < dd.m_points[i].Y)
                            {
                                fMinY = dd.m_points[i + 1].Y;
                                fMaxY = dd.m_points[i].Y;
                            }
                            else
                            {
                                fMinY = dd.m_points[i].Y;
                                fMaxY = dd.m_points[i + 1].Y;
                            }

                            if (fMinY < MIN_COORDINATE_ON_CLIP)
                            {
                                fMinY = MIN_COORDINATE_ON_CLIP;
                            }
                            if (MAX_COORDINATE_ON_CLIP < fMaxY)
                            {
                                fMaxY = MAX_COORDINATE_ON_CLIP;
                            }
                            float h = fMaxY - fMinY;

                            RectangleF rect = new RectangleF(fMinX, fMinY, w, h);
                            path.AddRectangle(rect);
                        }
                    }
                    break;
                // C# evaluates arguments left to right, so within each PointF the X read uses i
                // and the Y read uses i before the increment. Each line therefore consumes exactly
                // one point, and the three lines consume one triangle.
                case DrawDataGdi.DDType.TriangleList:
                    {
                        PointF[] aPoints = new PointF[3];
                        for (int i = 0; i < count; )
                        {
                            aPoints[0] = new PointF(dd.m_points[i].X, dd.m_points[i++].Y);
                            aPoints[1] = new PointF(dd.m_points[i].X, dd.m_points[i++].Y);
                            aPoints[2] = new PointF(dd.m_points[i].X, dd.m_points[i++].Y);
                            path.AddPolygon(aPoints);
                        }
                    }
                    break;
            }
        }
        #endregion

        #region DrawWithDrawData and not wrappers
        /// <summary>
        /// Central renderer. It picks the surface (the SVG surface only for FileSVG, otherwise
        /// m_graphics), switches on the draw data type and issues the matching fill or line calls.
        /// If no surface fits, both flags are false and every case draws nothing. Null or empty
        /// data draws nothing. By default the data's pen and brush are disposed afterwards, even
        /// when drawing threw.
        /// </summary>
        internal void DrawWithDrawData(DrawDataGdi dd, bool DisposeAfter = true)
        {
            bool bGraphics = (null != m_graphics && m_destination != InternalEnums.Destination.FileSVG);
            bool bGraphicsSVG = (null != m_graphicsSVG && InternalEnums.Destination.FileSVG == m_destination);
            try
            {
                if (dd != null && 0 < dd.m_points.Count)
                {
                    int cnt = dd.m_points.Count;
                    switch (dd.m_ddType)
                    {
                        // Draws the bitmap once at each point. The existing transform is replaced
                        // by one that keeps only its translation, and rotation and scale are
                        // dropped. The rotation is applied first and the translation appended, so
                        // the image turns about its own centre. For example, a 16x16 point size at
                        // (100, 50) with angle 0 covers 92..108 by 42..58.
                        case DrawDataGdi.DDType.Texture:
                            {
                                for (int i = 0; i < cnt; i++)
                                {
                                    if (bGraphics)
                                    {
                                        Matrix mOld = m_graphics.Transform;
                                        float fOffsetX = mOld.OffsetX;
                                        float fOffsetY = mOld.OffsetY;
                                        m_graphics.Transform = new Matrix();

                                        m_graphics.RotateTransform(-dd.m_fBitmapAngle);
                                        m_graphics.TranslateTransform(dd.m_points[i].X + fOffsetX, dd.m_points[i].Y + fOffsetY, MatrixOrder.Append);
                                        m_graphics.DrawImage(dd.m_bitmap, -dd.m_fPointWidth / 2.0f, -dd.m_fPointHeight / 2.0f, dd.m_fPointWidth, dd.m_fPointHeight);

                                        m_graphics.Transform = mOld;
                                    }
                                    else if (bGraphicsSVG)
                                    {
                                        Matrix mOld = m_graphicsSVG.Transform;
                                        float fOffsetX = mOld.OffsetX;
                                        float fOffsetY = mOld.OffsetY;
                                        m_graphicsSVG.Transform = new Matrix();

                                        m_graphicsSVG.RotateTransform(-dd.m_fBitmapAngle);
                                        m_graphicsSVG.TranslateTransform(dd.m_points[i].X + fOffsetX - ((Bitmap)dd.m_bitmap).Width / 2, dd.m_points[i].Y + fOffsetY - ((Bitmap)dd.m_bitmap).Height / 2, MatrixOrder.Append);
                                        m_graphicsSVG.DrawBitmap((System.Drawing.Bitmap)dd.m_bitmap);

                                        m_graphicsSVG.Transform = mOld;
                                    }
                                }
                            }
                            break;

                        // Fills an ellipse of m_fPointWidth by m_fPointHeight centred on each
                        // point. Per-point colours are used only when the colour list has exactly
                        // one entry per point; otherwise the shared m_brush paints every point.
                        case DrawDataGdi.DDType.Points:
                            {
                                bool bUsePointColor = dd.m_colors.Count == dd.m_points.Count;
                                Brush br = dd.m_brush;
                                SolidBrush brNew = new SolidBrush(System.Drawing.Color.Red);
                                // One SolidBrush is reused and recoloured for each point, instead
                                // of allocating a brush per ellipse. Its initial red is
                                // overwritten before the first use.
                                if (bUsePointColor)
                                {
                                    br = brNew;
                                }

                                for (int i = 0; i < cnt; i++)
                                {
                                    if (bUsePointColor)
                                    {
                                        brNew.Color = dd.m_colors[i].ToWinFormsColor();
                                    }
                                    if (bGraphics)
                                    {
                                        m_graphics.FillEllipse(br, dd.m_points[i].X - dd.m_fPointWidth / 2, dd.m_points[i].Y - dd.m_fPointHeight / 2, dd.m_fPointWidth, dd.m_fPointHeight);
                                    }
                                    else if (bGraphicsSVG)
                                    {
                                        m_graphicsSVG.FillEllipse(br, dd.m_points[i].X - dd.m_fPointWidth / 2, dd.m_points[i].Y - dd.m_fPointHeight / 2, dd.m_fPointWidth, dd.m_fPointHeight);
                                    }
                                }
                            }
                            break;

                        // Requires at least one colour per point, with index 0 present. The brush
                        // is created from the first colour and recoloured for every point.
                        case DrawDataGdi.DDType.PointsColored:
                            {
                                SolidBrush brCached = new SolidBrush(dd.m_colors[0].ToWinFormsColor());
                                for (int i = 0; i < cnt; i++)
                                {
                                    brCached.Color = dd.m_colors[i].ToWinFormsColor();
                                    if (bGraphics)
                                    {
                                        m_graphics.FillEllipse(brCached, dd.m_points[i].X - dd.m_fPointWidth / 2, dd.m_points[i].Y - dd.m_fPointHeight / 2, dd.m_fPointWidth, dd.m_fPointHeight);
                                    }
                                    else if (bGraphicsSVG)
                                    {
                                        m_graphicsSVG.FillEllipse(brCached, dd.m_points[i].X - dd.m_fPointWidth / 2, dd.m_points[i].Y - dd.m_fPointHeight / 2, dd.m_fPointWidth, dd.m_fPointHeight);
                                    }
                                }
                            }
                            break;

                        // Draws separate segments from consecutive point pairs (0-1, 2-3, and so
                        // on). Each segment takes its pen colour from m_customcolors at start
                        // index times stride, where stride is colour count divided by point count.
                        // For example, 4 points and 8 colours give stride 2, so the segments use
                        // colours 0 and 4. A segment whose start index is not below the colour
                        // count is skipped.
                        case DrawDataGdi.DDType.CustomColoredPoints:
                            {
                                int stride = dd.m_customcolors.Count / cnt;
                                PointFloat[] aPoints = dd.m_points.ToArray();
                                int iGLI = 0;
                                cnt = aPoints.Length;
                                for (iGLI = 0; iGLI < cnt; iGLI += 2)
                                {
                                    if (iGLI < dd.m_customcolors.Count)
                                    {

                                        dd.m_pen.Color = dd.m_customcolors[iGLI * stride].ToWinFormsColor();
                                        if (bGraphics)
                                        {
                                            m_graphics.DrawLine(dd.m_pen, new PointF(aPoints[iGLI].X, aPoints[iGLI].Y), new PointF(aPoints[iGLI + 1].X, aPoints[iGLI + 1].Y));
                                        }
                                        else if (bGraphicsSVG)
                                        {
                                            m_graphicsSVG.DrawLine(dd.m_pen, new PointF(aPoints[iGLI].X, aPoints[iGLI].Y), new PointF(aPoints[iGLI + 1].X, aPoints[iGLI + 1].Y));
                                        }
                                    }
                                }
                            }
                            break;

                        // Independent segments from point pairs. When any colours exist, each
                        // segment is drawn in the colour stored at its first point's index, so the
                        // colour list must be as long as the point list.
                        case DrawDataGdi.DDType.LineList:
                            {
                                int i = 0;
                                cnt = dd.m_points.Count;
                                bool UseColor = dd.m_colors.Count > 0;
                                for (; i < cnt; i += 2)
                                {
                                    if (UseColor)
                                    {
                                        dd.m_pen.Color = dd.m_colors[i].ToWinFormsColor();
                                    }
                                    if (bGraphics)
                                    {
                                        m_graphics.DrawLine(dd.m_pen,
                                            new System.Drawing.PointF(dd.m_points[i].X, dd.m_points[i].Y),
                                            new System.Drawing.PointF(dd.m_points[i + 1].X, dd.m_points[i + 1].Y));
                                    }
                                    else if (bGraphicsSVG)
                                    {
                                        m_graphicsSVG.DrawLine(dd.m_pen,
                                            new System.Drawing.PointF(dd.m_points[i].X, dd.m_points[i].Y),
                                            new System.Drawing.PointF(dd.m_points[i + 1].X, dd.m_points[i + 1].Y));
                                    }
                                }
                            }
                            break;

                        // A single DrawLines call receives at most 8000 points. Blocks start every
                        // 7999 points, so each block repeats the previous block's last point and
                        // the polyline stays joined. For example, 20000 points are drawn as blocks
                        // starting at 0, 7999 and 15998, the last one holding 4002 points.
                        case DrawDataGdi.DDType.LineStrip:
                            {
                                // For some reason, DrawLines() fails if we have to > 8000 coordinates, so we then make extra loops for it...
                                if (8000 < cnt)
                                {
                                    int iGLI = 0;
                                    PointFloat[] aPoints = dd.m_points.ToArray();
                                    cnt = aPoints.Length;
                                    for (iGLI = 0; iGLI < cnt; iGLI += 8000 - 1)
                                    {
                                        int iGLIBlockWidth = 8000;
                                        if (dd.m_points.Count - iGLI < 8000)
                                        {
                                            iGLIBlockWidth = dd.m_points.Count - iGLI;
                                        }

                                        PointF[] aPointsBlock = new PointF[iGLIBlockWidth];
                                        for (int i = 0; i < iGLIBlockWidth; i++)
                                        {
                                            aPointsBlock[i].X = aPoints[i + iGLI].X;
                                            aPointsBlock[i].Y = aPoints[i + iGLI].Y;
                                        }
                                        if (bGraphics)
                                        {
                                            m_graphics.DrawLines(dd.m_pen, aPointsBlock);
                                        }
                                        else if (bGraphicsSVG)
                                        {
                                            m_graphicsSVG.DrawLines(dd.m_pen, aPointsBlock);
                                        }
                                    }
                                }
                                else
                                {
                                    // DrawLines needs at least two points, so a shorter strip
                                    // draws nothing.
                                    if (2 <= cnt)
                                    {
                                        var aPoints = new PointF[cnt];
                                        for (int i = 0; i < aPoints.Length; i++)
                                        {
                                            aPoints[i].X = dd.m_points[i].X;
                                            aPoints[i].Y = dd.m_points[i].Y;
                                        }
                                        if (bGraphics)
                                        {
                                            m_graphics.DrawLines(dd.m_pen, aPoints);
                                        }
                                        else if (bGraphicsSVG)
                                        {
                                            m_graphicsSVG.DrawLines(dd.m_pen, aPoints);
                                        }
                                    }
                                }
                            }
                            break;

                        // Each point pair is one rectangle anchored at the first point and sized
                        // by the absolute X and Y differences. The pair is therefore expected with
                        // its top-left corner first. Infinite or NaN sizes fail the float.MaxValue
                        // comparison and are skipped. When colours exist, the colour at the first
                        // point's index fills that rectangle with a short-lived brush.
                        case DrawDataGdi.DDType.RectList:
                            {
                                for (int i = 0; i < cnt; i += 2)
                                {
                                    float w = (float)Math.Abs(dd.m_points[i + 1].X - dd.m_points[i].X);
                                    float h = (float)Math.Abs(dd.m_points[i + 1].Y - dd.m_points[i].Y);
                                    if ((w <= float.MaxValue) && (h <= float.MaxValue))
                                    {
                                        var pointFArray = new RectangleF(dd.m_points[i].X, dd.m_points[i].Y, w, h);
                                        if (0 < dd.m_colors.Count)
                                        {
                                            using (System.Drawing.Brush br = new SolidBrush((dd.m_colors[i]).ToWinFormsColor()))
                                            if (bGraphics)
                                            {
                                                m_graphics.FillRectangle(br, pointFArray);
                                            }
                                            else if (bGraphicsSVG)
                                            {
                                                m_graphicsSVG.FillRectangle(br, pointFArray);
                                            }
                                        }
                                        else
                                        {
                                            if (bGraphics)
                                            {
                                                m_graphics.FillRectangle(dd.m_brush, pointFArray);
                                            }
                                            else if (bGraphicsSVG)
                                            {
                                                m_graphicsSVG.FillRectangle(dd.m_brush, pointFArray);
                                            }
                                        }
                                    }
                                }
                            }
                            break;

                        // Every three points form one filled triangle. When colours exist, each
                        // triangle uses the colour of its last vertex, because i has already
                        // advanced past it. For example, vertices 3, 4 and 5 take colours[5].
                        // Without colours, the shared m_brush fills all triangles.
                        case DrawDataGdi.DDType.TriangleList:
                            {
                                var aPoints = new PointF[3];
                                System.Drawing.Brush br = null;
                                for (int i = 0; i < cnt; )
                                {
                                    aPoints[0] = new PointF(dd.m_points[i].X, dd.m_points[i++].Y);
                                    aPoints[1] = new PointF(dd.m_points[i].X, dd.m_points[i++].Y);
                                    aPoints[2] = new PointF(dd.m_points[i].X, dd.m_points[i++].Y);
                                    if (0 < dd.m_colors.Count)
                                    {
                                        br = new SolidBrush(dd.m_colors[i - 1].ToWinFormsColor());
                                        if (bGraphics)
                                        {
                                            m_graphics.FillPolygon(br, aPoints);
                                        }
                                        else if (bGraphicsSVG)
                                        {
                                            m_graphicsSVG.FillPolygon(br, aPoints);
                                        }
                                        br.Dispose();
                                    }
                                    else
                                    {
                                        if (bGraphics)
                                        {
                                            m_graphics.FillPolygon(dd.m_brush, aPoints);
                                        }
                                        else if (bGraphicsSVG)
                                        {
                                            m_graphicsSVG.FillPolygon(dd.m_brush, aPoints);
                                        }
                                    }
                                }
                            }
                            break;

                        // The whole point list is filled as one polygon with the shared brush.
                        case DrawDataGdi.DDType.Polygon:
                            {
                                if (bGraphics)
                                {
                                    m_graphics.FillPolygon(dd.m_brush, dd.m_points.ToArray<PointF>());
                                }
                                else if (bGraphicsSVG)
                                {
                                    m_graphicsSVG.FillPolygon(dd.m_brush, dd.m_points.ToArray<PointF>());
                                }
                            }
                            break;

                        // The point list is cut into polygons of
                        // m_iFixedPolygonPointCountPerPolygon points. Integer division drops a
                        // trailing partial group; for example, 10 points with 4 per polygon give 2
                        // polygons and the last 2 points are ignored. Each polygon is coloured by
                        // its first vertex.
                        case DrawDataGdi.DDType.PolygonListFixed:
                            {
                                int polygonCount = dd.m_points.Count / dd.m_iFixedPolygonPointCountPerPolygon;
                                int iStartIndex = 0;
                                PointF[] singlePolygon = new PointF[dd.m_iFixedPolygonPointCountPerPolygon];
                                PointF[] aPoints = dd.m_points.ToArray<PointF>();
                                SolidBrush br = null;
                                Color currentColor = System.Drawing.Color.Black;
                                for (int i = 0; i < polygonCount; i++)
                                {
                                    Array.Copy(aPoints, iStartIndex, singlePolygon, 0, dd.m_iFixedPolygonPointCountPerPolygon);
                                    if (0 < dd.m_colors.Count)
                                    {
                                        /// Optimization: only change brush when colour actually really changes.
                                        if (br == null || currentColor != dd.m_colors[iStartIndex].ToWinFormsColor())
                                        {
                                            currentColor = dd.m_colors[iStartIndex].ToWinFormsColor();
                                            br = new SolidBrush(currentColor);
                                        }

                                        if (bGraphics)
                                        {
                                            m_graphics.FillPolygon(br, singlePolygon);
                                        }
                                        else if (bGraphicsSVG)
                                        {
                                            m_graphicsSVG.FillPolygon(br, singlePolygon);
                                        }
                                    }
                                    else
                                    {
                                        if (bGraphics)
                                        {
                                            m_graphics.FillPolygon(dd.m_brush, singlePolygon);
                                        }
                                        else if (bGraphicsSVG)
                                        {
                                            m_graphicsSVG.FillPolygon(dd.m_brush, singlePolygon);
                                        }
                                    }
                                    iStartIndex += dd.m_iFixedPolygonPointCountPerPolygon;
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception exc)
            {
                // Only these two HRESULT values produce a user-facing chart message. Any other
                // exception from the drawing calls is caught and ignored, and execution continues
                // to the disposal step.
                int HR_E_INVALID_RECT = unchecked((int)0x80131516);
                int GDI_INTERNAL_ERROR = unchecked((int)0x80004005);
                if (Marshal.GetHRForException(exc).Equals(HR_E_INVALID_RECT) || Marshal.GetHRForException(exc).Equals(GDI_INTERNAL_ERROR))
                {
                    this.m_chart.HandleChartMessage(MessageSeverity.Information, MessageType.DrawingOfImageFailed, this, "Points are very far. Please unzoom a bit and retry.", exc.StackTrace, false, exc);
                }
            }

            // Disposal runs after the try/catch, so the pen and brush are released whether or not
            // drawing succeeded. Pass false to keep the data for another draw.
            if (DisposeAfter)
            {
                DisposeDrawData(dd);
                dd = null;
            }
        }
        #endregion



        /// <summary>
        /// Disposes and nulls the brush and the pen, so a second call on the same data does
        /// nothing. Other members of the draw data are left as they are.
        /// </summary>
        public static void DisposeDrawData(DrawDataGdi dd)
        {
            if (dd != null)
            {
                if (null != dd.m_brush)
                {
                    dd.m_brush.Dispose();
                    dd.m_brush = null;
                }

                if (null != dd.m_pen)
                {
                    dd.m_pen.Dispose();
                    dd.m_pen = null;
                }
            }
        }

        /// <summary>
        /// Instance-level wrapper around the static disposal, for callers that hold the device.
        /// </summary>
        public void DisposeDD(DrawDataGdi dd)
        {
            DisposeDrawData(dd);
        }

        /// <summary>
        /// Adjust the line ends to the clipping rectangle by cutting the outside ends and move the closest ends precisely to the borders.
        /// </summary>
        private static void AddClippedLine(List<PointF> listResult, int width, int height, PointF p0, PointF p1, bool strip)
        {
            // A segment fully inside 0..width by 0..height is kept unchanged.
            if (0 <= p0.X && p0.X <= width && 0 <= p1.X && p1.X <= width && 0 <= p0.Y && p0.Y <= height && 0 <= p1.Y && p1.Y <= height)
            {
                listResult.Add(p0);
                listResult.Add(p1);
            }
            else
            {
                // A segment whose two ends lie beyond the same edge cannot cross the area and is
                // dropped.
                if (p0.X < 0 && p1.X < 0)
                {
                    return;
                }
                if (p0.Y < 0 && p1.Y < 0)
                {
                    return;
                }
                if (width < p0.X && width < p1.X)
                {
                    return;
                }
                if (height < p0.Y && height < p1.Y)
                {
                    return;
                }

                PointF p0N, p1N;
                // A vertical segment is clipped by clamping its Y ends to 0..height. For example,
                // (5, -10) to (5, 30) with height 20 becomes (5, 0) to (5, 20), with the original
                // end order kept.
                if (p0.X == p1.X)
                {
                    if (p0.Y < 0 && p0.Y < p1.Y)
                    {
                        p0N = new PointF(p0.X, 0);
                        if (height < p1.Y)
                        {
                            p1N = new PointF(p1.X, height);
                        }
                        else
                        {
                            p1N = new PointF(p1.X, p1.Y);
                        }
                    }
                    else if (p1.Y < 0 && p1.Y < p0.Y)
                    {
                        p1N = new PointF(p1.X, 0);
                        if (height < p0.Y)
                        {
                            p0N = new PointF(p0.X, height);
                        }
                        else
                        {
                            p0N = new PointF(p0.X, p0.Y);
                        }
                    }
                    else if (height < p0.Y && p1.Y < p0.Y)
                    {
                        p0N = new PointF(p0.X, height);
                        if (p1.Y < 0)
                        {
                            p1N = new PointF(p1.X, 0);
                        }
                        else
                        {
                            p1N = new PointF(p1.X, p1.Y);
                        }
                    }
                    else if (height < p1.Y && p0.Y < p1.Y)
                    {
                        p1N = new PointF(p1.X, height);
                        if (p0.Y < 0)
                        {
                            p0N = new PointF(p0.X, 0);
                        }
                        else
                        {
                            p0N = new PointF(p0.X, p0.Y);
                        }
                    }
                    else
                    {
                        p0N = new PointF(p0.X, p0.Y);
                        p1N = new PointF(p1.X, p1.Y);
                    }
                    listResult.Add(p0N);
                    listResult.Add(p1N);
                }
                else if (p0.Y == p1.Y)
                {
                    if (p0.X < 0 && p0.X < p1.X)
                    {
                        p0N = new PointF(0, p0.Y);
                        if (width < p1.X)
                        {
                            p1N = new PointF(width, p1.Y);
                        }
                        else
                        {
                            p1N = new PointF(p1.X, p1.Y);
                        }
                    }
                    else if (p1.X < 0 && p1.X < p0.X)
                    {
                        p1N = new PointF(0, p1.Y);
                        if (width < p0.X)
                        {
                            p0N = new PointF(width, p0.Y);
                        }
                        else
                        {
                            p0N = new PointF(p0.X, p0.Y);
                        }
                    }
                    else if (width < p0.X && p1.X < p0.X)
                    {
                        p0N = new PointF(width, p0.Y);
                        if (p1.X < 0)
                        {
                            p1N = new PointF(0, p1.Y);
                        }
                        else
                        {
                            p1N = new PointF(p1.X, p1.Y);
                        }
                    }
                    else if (width < p1.X && p0.X < p1.X)
                    {
                        p1N = new PointF(width, p1.Y);
                        if (p0.X < 0)
                        {
                            p0N = new PointF(0, p0.Y);
                        }
                        else
                        {
                            p0N = new PointF(p0.X, p0.Y);
                        }
                    }
                    else
                    {
                        p0N = new PointF(p0.X, p0.Y);
                        p1N = new PointF(p1.X, p1.Y);
                    }
                    listResult.Add(p0N);
                    listResult.Add(p1N);
                }
                else
                {
                    // Sloped segments are intersected with the four edges of the area. The closed
                    // five-point list lets edge i run from clip[i] to clip[i+1].
                    PointFloat[] clip = new PointFloat[] {
                        new PointFloat(0,height)
                        ,new PointFloat(0,0)
                        ,new PointFloat(width,0)
                        ,new PointFloat(width,height)
                        ,new PointFloat(0,height)
                    };
                    var p0F = new PointFloat(p0.X, p0.Y);
                    var p1F = new PointFloat(p1.X, p1.Y);

                    PointFloat resultPoint;

                    List<PointFloat> aListResults = new List<PointFloat>(2);
                    for (int i = 0; i < 4; i++)
                    {
                        if (MathRoutines.LineIntersection(p0F, p1F, clip[i], clip[i + 1], out resultPoint))
                        {
                            aListResults.Add(resultPoint);
                        }
                    }

                    float angleOrg = MathRoutines.CalcAngleOfLineVectorFloat(p0F, p1F);
                    // With two intersections the segment crosses the area. For strips, the pair is
                    // ordered so that its angle matches the original direction within 0.1, which
                    // keeps a polyline's travel direction. With strip false, the intersections are
                    // kept in edge order.
                    if (2 == aListResults.Count)
                    {
                        if (strip)
                        {
                            float angleAContra = MathRoutines.CalcAngleOfLineVectorFloat(aListResults[0], aListResults[1]);
                            if ((Math.Abs(angleOrg - angleAContra)) < 0.1)
                            {
                                listResult.Add(new PointF(aListResults[0].X, aListResults[0].Y));
                                listResult.Add(new PointF(aListResults[1].X, aListResults[1].Y));
                            }
                            else
                            {
                                listResult.Add(new PointF(aListResults[1].X, aListResults[1].Y));
                                listResult.Add(new PointF(aListResults[0].X, aListResults[0].Y));
                            }
                        }
                        else
                        {
                            listResult.Add(new PointF(aListResults[0].X, aListResults[0].Y));
                            listResult.Add(new PointF(aListResults[1].X, aListResults[1].Y));
                        }
                    }
                    else if (1 == aListResults.Count)
                    {
                        PointF resultPointF = new PointF(aListResults[0].X, aListResults[0].Y);
                        float angle2;
                        if (0 <= p0.X && p0.X <= width && 0 <= p0.Y && p0.Y <= height)
                        {
                            angle2 = MathRoutines.CalcAngleOfLineVectorFloat(p0F, aListResults[0]);
                            if (Math.Abs(angleOrg - angle2) < 0.1)
                            {
                                listResult.Add(p0);
                                listResult.Add(resultPointF);
                            }
                            else
                            {
                                listResult.Add(resultPointF);
                                listResult.Add(p0);
                            }
                        }
                        else
                        {
                            angle2 = MathRoutines.CalcAngleOfLineVectorFloat(p1F, aListResults[0]);
                            if (Math.Abs(angleOrg - angle2) < 0.1)
                            {
                                listResult.Add(p1);
                                listResult.Add(resultPointF);
                            }
                            else
                            {
                                listResult.Add(resultPointF);
                                listResult.Add(p1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Create DrawDataGdi based on the points given by splitting the points into lines.
        /// </summary>
        public DrawDataGdi MakeLineDrawData(PointFloat[] points, bool separate, LineStyle lineStyle, bool roundEnd)
        {
            if (points == null || points.Length < 2)
                return null;

            DrawDataGdi dd = new DrawDataGdi(separate?DrawDataGdi.DDType.LineList:DrawDataGdi.DDType.LineStrip);
            dd.m_pen = new System.Drawing.Pen(lineStyle.m_color.ToWinFormsColor());
            dd.m_pen.Width = (float)lineStyle.m_dWidth;
            // The style starts as Custom so the DashPattern assigned below takes effect. The Solid
            // case switches back.
            dd.m_pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;

            // GDI+ actually follows the end cap from the last point to the first point when drawing lines, so we need to check 
            // whether to add those effects to the pen or not.
            if (roundEnd)
            {
                dd.m_pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                dd.m_pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                dd.m_pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
            }
            else
            {
                dd.m_pen.EndCap = System.Drawing.Drawing2D.LineCap.Flat;
                dd.m_pen.StartCap = System.Drawing.Drawing2D.LineCap.Flat;
                dd.m_pen.LineJoin = System.Drawing.Drawing2D.LineJoin.MiterClipped;
            }

            // GDI+ dash lengths are multiples of the pen width. For example, Dash with pattern
            // scale 3 gives {6, 6}, which a 2-pixel pen draws as 12-pixel dashes with 12-pixel
            // gaps. Dot uses the line width itself, so width 2 with scale 3 gives {2, 6}.
            switch (lineStyle.m_enumPattern)
            {
                case LinePattern.Dash:
                    dd.m_pen.DashPattern = new float[] { lineStyle.m_iPatternScale * 2, lineStyle.m_iPatternScale * 2 };
                    break;
                case LinePattern.DashDot:
                    dd.m_pen.DashPattern = new float[] { lineStyle.m_iPatternScale * 2, lineStyle.m_iPatternScale, lineStyle.m_iPatternScale, lineStyle.m_iPatternScale };
                    break;
                case LinePattern.Dot:
                    dd.m_pen.DashPattern = new float[] { (float)lineStyle.m_dWidth, (float)(lineStyle.m_dWidth) * (lineStyle.m_iPatternScale) };
                    break;
                case LinePattern.SmallDot:
                    dd.m_pen.DashPattern = new float[] { lineStyle.m_iPatternScale, lineStyle.m_iPatternScale };
                    break;
                case LinePattern.Solid:
                    dd.m_pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                    break;
            }

            if (points != null)
            {
                dd.AddPoints(points);
                return dd;
            }
            return null;
        }

        /// <summary>
        /// Same construction from raw values: the colour is an ARGB integer, and forceBeginJoint
        /// selects round caps and joins instead of flat caps with clipped miters.
        /// </summary>
        public DrawDataGdi MakeLineDrawData(RenderingDefinitions.PointFloat[] points, bool separate, float width, RenderingDefinitions.LinePattern linePattern, int patternScale,
            LineAntialias aa, int color, LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint)
        {
            if (points == null || points.Length < 2)
                return null;

            DrawDataGdi dd = new DrawDataGdi(separate ? DrawDataGdi.DDType.LineList : DrawDataGdi.DDType.LineStrip);
            dd.m_pen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(color));
            dd.m_pen.Width = width;
            dd.m_pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;

            if (forceBeginJoint)
            {
                dd.m_pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                dd.m_pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                dd.m_pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
            }
            else
            {
                dd.m_pen.EndCap = System.Drawing.Drawing2D.LineCap.Flat;
                dd.m_pen.StartCap = System.Drawing.Drawing2D.LineCap.Flat;
                dd.m_pen.LineJoin = System.Drawing.Drawing2D.LineJoin.MiterClipped;
            }

            switch (linePattern)
            {
                case RenderingDefinitions.LinePattern.Dash:
                    dd.m_pen.DashPattern = new float[] { patternScale * 2, patternScale * 2 };
                    break;
                case RenderingDefinitions.LinePattern.DashDot:
                    dd.m_pen.DashPattern = new float[] { patternScale * 2, patternScale, patternScale, patternScale };
                    break;
                case RenderingDefinitions.LinePattern.Dot:
                    dd.m_pen.DashPattern = new float[] { width, width * patternScale };
                    break;
                case RenderingDefinitions.LinePattern.SmallDot:
                    dd.m_pen.DashPattern = new float[] { patternScale, patternScale };
                    break;
                case RenderingDefinitions.LinePattern.Solid:
                    dd.m_pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                    break;
            }
            if (points != null)
            {
                dd.AddPoints(points);
                return dd;
            }
            return null;
        }

        /// <summary>
        /// Builds per-segment-coloured line data into the ref argument; it is left untouched when
        /// fewer than two points are given. colors must not be null. The pen configuration works on
        /// the pen that the new DrawDataGdi carries.
        /// </summary>
        internal void MakeLineDrawData(PointFloat[] points, bool separate, float width, RenderingDefinitions.LinePattern linePattern, int patternScale, LineAntialias aa, int color,
            LineJointMitering lineJointMetering, bool allowEndJoint, bool forceBeginJoint, int[] colors, ref DrawDataGdi dd)
        {
            if (points == null || points.Length < 2)
                return;

            int colorCount = colors.Length;

            dd = new DrawDataGdi(separate ? DrawDataGdi.DDType.LineList : DrawDataGdi.DDType.LineStrip);

            dd.m_pen.Width = width;

            dd.m_pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;

            if (allowEndJoint)
            {
                dd.m_pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                dd.m_pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                dd.m_pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
            }
            else
            {
                dd.m_pen.EndCap = System.Drawing.Drawing2D.LineCap.Flat;
                dd.m_pen.StartCap = System.Drawing.Drawing2D.LineCap.Flat;
                dd.m_pen.LineJoin = System.Drawing.Drawing2D.LineJoin.MiterClipped;
            }

            switch (linePattern)
            {
                case RenderingDefinitions.LinePattern.Dash:
                    dd.m_pen.DashPattern = new float[] { patternScale * 2, patternScale * 2 };
                    break;
                case RenderingDefinitions.LinePattern.DashDot:
                    dd.m_pen.DashPattern = new float[] { patternScale * 2, patternScale, patternScale, patternScale };
                    break;
                case RenderingDefinitions.LinePattern.Dot:
                    dd.m_pen.DashPattern = new float[] { width, width * patternScale };
                    break;
                case RenderingDefinitions.LinePattern.SmallDot:
                    dd.m_pen.DashPattern = new float[] { patternScale, patternScale };
                    break;
                case RenderingDefinitions.LinePattern.Solid:
                    dd.m_pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                    break;
            }

            int i = colorCount;

            // The type is switched to CustomColoredPoints after the pen has been configured.
            // DrawWithDrawData then reads the points as pairs and looks up each pair's colour
            // through the count-based stride.
            dd.m_ddType = DrawDataGdi.DDType.CustomColoredPoints;
            dd.m_customcolors = new List<RenderingDefinitions.ColorRD>(i);

            for (int j = 0; j < i; j++)
            {
                dd.m_customcolors.Add(RenderingDefinitions.ColorRD.FromArgb(colors[j]));
            }

            if (points != null)
            {
                dd.AddPoints(points, dd.m_customcolors);
            }
        }

        /// <summary>
        /// Builds line data whose segments can each have their own colour. With a non-empty colors
        /// array the result is CustomColoredPoints, and DrawWithDrawData spaces lookups by colour
        /// count divided by point count. For example, 4 points and 4 colours give stride 1, so the
        /// segments use colours 0 and 2.
        /// </summary>
        internal DrawDataGdi MakeCustomLineDrawData(PointFloat[] points, bool separate, LineStyle lineStyle, bool roundEnd, int[] colors)
        {
            if (points == null || points.Length < 2)
                return null;

            DrawDataGdi dd = new DrawDataGdi(separate ? DrawDataGdi.DDType.LineList : DrawDataGdi.DDType.LineStrip);

            dd.m_pen.Width = (float)lineStyle.m_dWidth;

            dd.m_pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;

            if (roundEnd)
            {
                dd.m_pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                dd.m_pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                dd.m_pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
            }
            else
            {
                dd.m_pen.EndCap = System.Drawing.Drawing2D.LineCap.Flat;
                dd.m_pen.StartCap = System.Drawing.Drawing2D.LineCap.Flat;
                dd.m_pen.LineJoin = System.Drawing.Drawing2D.LineJoin.MiterClipped;
            }

            switch (lineStyle.m_enumPattern)
            {
                case LinePattern.Dash:
                    dd.m_pen.DashPattern = new float[] { lineStyle.m_iPatternScale * 2, lineStyle.m_iPatternScale * 2 };
                    break;
                case LinePattern.DashDot:
                    dd.m_pen.DashPattern = new float[] { lineStyle.m_iPatternScale * 2, lineStyle.m_iPatternScale, lineStyle.m_iPatternScale, lineStyle.m_iPatternScale };
                    break;
                case LinePattern.Dot:
                    dd.m_pen.DashPattern = new float[] { (float)lineStyle.m_dWidth, (float)(lineStyle.m_dWidth) * (lineStyle.m_iPatternScale) };
                    break;
                case LinePattern.SmallDot:
                    dd.m_pen.DashPattern = new float[] { lineStyle.m_iPatternScale, lineStyle.m_iPatternScale };
                    break;
                case LinePattern.Solid:
                    dd.m_pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                    break;
            }

            if (colors != null && 0 < colors.Length)
            {
                dd.m_ddType = DrawDataGdi.DDType.CustomColoredPoints;
                int iLength = colors.Length;
                dd.m_customcolors = new List<RenderingDefinitions.ColorRD>(iLength);
                for (int i = 0; i < iLength; i++)
                {
                    var newCol = ColorRD.FromArgb(colors[i]);
                    dd.m_customcolors.Add(newCol);
                }
            }
            else
            {
                dd.m_pen = new Pen(lineStyle.m_color.ToWinFormsColor());
            }


            if (points != null && dd.m_customcolors != null)
            {
                dd.AddPoints(points, dd.m_customcolors);
                return dd;
            }

            return null;
        }



        /// <summary>
        /// Clear the backbuffer.
        /// </summary>
        internal void Clear(int color)
        {
            if (m_graphics != null)
            {
                m_graphics.Clear(System.Drawing.Color.FromArgb(color));
            }
            if (m_graphicsSVG != null)
            {
                m_graphicsSVG.Clear(System.Drawing.Color.FromArgb(color));
            }
        }

        /// <summary>
        /// Make the rectangle draw data.
        /// </summary>
        internal void MakeRectangle(ElvaRo.RenderingDefinitions.RectangleRD rectF, double angleObject,
            ElvaRo.RenderingDefinitions.ColorRD color1, ElvaRo.RenderingDefinitions.ColorRD color2, ref RenderingEngine.DrawData drawData)
        {
            drawData = MakeRectangle(rectF, angleObject, color1, color2, 0);
        }



        /// <summary>
        /// Make the rectangle draw data.
        /// </summary>
        internal DrawDataGdi MakeRectangle(ElvaRo.RenderingDefinitions.RectangleRD rectF, double angleObject,
            ElvaRo.RenderingDefinitions.ColorRD color1, ElvaRo.RenderingDefinitions.ColorRD color2, double angleTotal)
        {
            if (rectF.Width <= 0 || rectF.Height <= 0)
                return null;

            DrawDataGdi drawData = new DrawDataGdi(DrawDataGdi.DDType.Polygon);
            drawData.m_pen = null;
            // C# % keeps the sign, so -450 becomes -90 and 720 becomes 0. Only exact multiples of
            // 360 take the axis-aligned path.
            angleObject = angleObject % 360f;
            PointFloat[] aPoints;
            if ((angleObject % 360) == 0)
            {
                aPoints = new PointFloat[2];
                drawData.m_ddType = DrawDataGdi.DDType.RectList;
                aPoints[0] = new PointFloat(rectF.X, rectF.Y);
                aPoints[1] = new PointFloat(rectF.Right, rectF.Bottom);

                if (color1 != color2)
                {
                    // The axis-aligned gradient runs across the rectangle at -angleTotal degrees.
                    // The explicit ColorBlend pins the two colours to positions 0 and 1.
                    System.Drawing.Drawing2D.LinearGradientBrush br = new LinearGradientBrush(new ElvaRo.RenderingDefinitions.RectangleRD(rectF.X, rectF.Y, rectF.Width, rectF.Height).ToRectangle(), color1.ToWinFormsColor(), color2.ToWinFormsColor(), (float)-angleTotal);
                    var cb = new ColorBlend(2);
                    cb.Colors = new System.Drawing.Color[] { color1.ToWinFormsColor(), color2.ToWinFormsColor() };
                    cb.Positions = new float[] { 0.0f, 1.0f };
                    br.InterpolationColors = cb;
                    drawData.m_brush = br;
                }
                else
                {
                    drawData.m_brush = new SolidBrush(color1.ToWinFormsColor());
                }
            }
            else
            {
                aPoints = new PointFloat[4];

                // Corners are built around the origin from half sizes, rotated by the negated
                // angle in radians, then moved to the centre. For example, a 10x4 rectangle at (0,
                // 0) starts from (±5, ±2) and is shifted to centre (5, 2).
                float w4 = rectF.Width / 2f;
                float h4 = rectF.Height / 2f;

                angleObject = -MathRoutines.DegreesAsRadians(angleObject);
                aPoints[0] = MathRoutines.Rotate(new PointFloat(-w4, -h4), angleObject);
                aPoints[1] = MathRoutines.Rotate(new PointFloat(w4, -h4), angleObject);
                aPoints[2] = MathRoutines.Rotate(new PointFloat(w4, h4), angleObject);
                aPoints[3] = MathRoutines.Rotate(new PointFloat(-w4, h4), angleObject);

                float cX = rectF.Left + rectF.Width / 2;
                float cY = rectF.Top + rectF.Height / 2;

                aPoints[0].X += cX;
                aPoints[0].Y += cY;

                aPoints[1].X += cX;
                aPoints[1].Y += cY;

                aPoints[2].X += cX;
                aPoints[2].Y += cY;

                aPoints[3].X += cX;
                aPoints[3].Y += cY;

                // For the rotated case the gradient spans the bounding box of the four rotated
                // corners. Its angle is the negated rotation converted back to degrees.
                if (color1 != color2)
                {
                    float minX = Math.Min(aPoints[0].X, aPoints[1].X);
                    minX = Math.Min(minX, aPoints[2].X);
                    minX = Math.Min(minX, aPoints[3].X);

                    float width2 = Math.Max(Math.Max(Math.Max(aPoints[0].X, aPoints[1].X), aPoints[2].X), aPoints[3].X) - minX;
                    float minY = Math.Min(aPoints[0].Y, aPoints[1].Y);
                    minY = Math.Min(minY, aPoints[2].Y);
                    minY = Math.Min(minY, aPoints[3].Y);
                    float height2 = Math.Max(Math.Max(Math.Max(aPoints[0].Y, aPoints[1].Y), aPoints[2].Y), aPoints[3].Y) - minY;
                    var r2 = new RectangleF(minX, minY, width2, height2);
                    var iRealAngle = (float)MathRoutines.RadiansAsDegrees(angleObject);

                    var br = new LinearGradientBrush(r2, color1.ToWinFormsColor(), color2.ToWinFormsColor(), iRealAngle);
                    var cb = new ColorBlend(2);
                    cb.Colors = new System.Drawing.Color[] { color1.ToWinFormsColor(), color2.ToWinFormsColor() };
                    cb.Positions = new float[] { 0.0f, 1.0f };
                    br.InterpolationColors = cb;
                    drawData.m_brush = br;
                }
                else
                {
                    drawData.m_brush = new System.Drawing.SolidBrush(color1.ToWinFormsColor());
                }                
            }
            drawData.AddPoints(aPoints);
            return drawData;
        }

        /// <summary>
        /// Places a width x height rectangle so that the anchor point, given as fractions of the
        /// size, lands on center. Y is measured from the bottom. For example, anchor (0, 0) with
        /// size 10x4 gives offsets (5, -2), so the rectangle is (center.X, center.Y - 4, 10, 4):
        /// left edge on the centre X, bottom edge on the centre Y. angle serves both as the
        /// rotation and as the gradient angle.
        /// </summary>
        internal DrawDataGdi MakeRectangle(ElvaRo.RenderingDefinitions.PointFloat anchor, ElvaRo.RenderingDefinitions.PointFloat center,
           float width, float height, float angle, ElvaRo.RenderingDefinitions.ColorRD colorLeft, ElvaRo.RenderingDefinitions.ColorRD colorRight)
        {
            float offsetX = (0.5f - anchor.X) * width;
            float offsetY = (anchor.Y - 0.5f) * height;

            float left = -width / 2f + offsetX;
            float top = -height / 2f + offsetY;

            return MakeRectangle(new ElvaRo.RenderingDefinitions.RectangleRD(left + center.X, top + center.Y, width, height), angle, colorLeft, colorRight, angle);
        }

        /// <summary>
        /// For each item, the text is measured, the four corners of its box are rotated by the item
        /// angle, and the alignment offsets are taken from the rotated extents. The text is then
        /// drawn centred on its rotated origin. A null list draws nothing.
        /// </summary>
        internal void DrawRotatedStringBatch(IEnumerable<BatchTextDrawItem> listItems)
        {
            if (listItems == null)
                return;


            foreach (BatchTextDrawItem item in listItems)
            {
                var brush = new SolidBrush(item.m_color.ToWinFormsColor());
                var rect = MeasureString(item.m_strText, item.m_font);
                float fWidth = rect.Width;
                float fHeight = rect.Height;

                double angleInRadians = MathRoutines.DegreesAsRadians(item.m_dAngle);
                /// Get orginal string bounding box rotated items.
                var alRot = new PointFloat[]{
                    MathRoutines.Rotate(new PointFloat(-fWidth / 2, -fHeight / 2), angleInRadians),
                    MathRoutines.Rotate(new PointFloat(fWidth / 2, -fHeight / 2), angleInRadians),
                    MathRoutines.Rotate(new PointFloat(fWidth / 2, fHeight / 2), angleInRadians),
                    MathRoutines.Rotate(new PointFloat(-fWidth / 2, fHeight / 2), angleInRadians)
                };

                float fMaxX = float.MinValue;
                float fMinX = float.MaxValue;
                float fMaxY = float.MinValue;
                float fMinY = float.MaxValue;

                for (int i = 0, iEnd = alRot.Length; i < iEnd; i++)
                {
                    if (alRot[i].X > fMaxX)
                        fMaxX = alRot[i].X;
                    if (alRot[i].X < fMinX)
                        fMinX = alRot[i].X;
                    if (alRot[i].Y > fMaxY)
                        fMaxY = alRot[i].Y;
                    if (alRot[i].Y < fMinY)
                        fMinY = alRot[i].Y;

                }
                float xOffset = 0;
                float yOffset = 0;

                // Near shifts by -maxX so the rotated box ends at the location, Far by -minX so it
                // starts there, and any other value keeps it centred. For example, unrotated 40x10
                // text has extents ±20 by ±5, so Near moves the centre 20 pixels left of the
                // location.
                if (item.m_enumHorizontalAlign == RenderingDefinitions.Alignment.Near)
                {
                    xOffset = -fMaxX;
                }
                else if (item.m_enumHorizontalAlign == RenderingDefinitions.Alignment.Far)
                {
                    xOffset = -fMinX;
                }
                if (item.m_enumVerticalAlign == RenderingDefinitions.Alignment.Near)
                {
                    yOffset = -fMaxY;
                }
                else if (item.m_enumVerticalAlign == RenderingDefinitions.Alignment.Far)
                {
                    yOffset = -fMinY;
                }
                {

                    SharedFont font = item.m_font;

                    // The SVG path resets the SVG transform instead of composing with it, rotates,
                    // then appends the translation to the aligned location.
                    if (m_destination == InternalEnums.Destination.FileSVG)
                    {
                        var matrix = m_graphicsSVG.Transform;
                        m_graphicsSVG.ResetTransform();

                        m_graphicsSVG.RotateTransform((float)(-item.m_dAngle));
                        m_graphicsSVG.TranslateTransform(item.m_pnLocation.X + xOffset, item.m_pnLocation.Y + yOffset, MatrixOrder.Append);

                        SharedFont fontToUse = font;
                        // When DPI scaling is active, a scaled copy of the font is created for SVG
                        // text.
                        if (DpiHelper.DpiFactorReal.Y != 1.0f)
                        {
                            fontToUse = new SharedFont(font, font.Size * DpiHelper.DpiFactorReal.Y);
                        }

                        System.Drawing.Font theFont = fontToUse.ToSystemDrawingFont();
                        // Font ascent in pixels: cell ascent times font height at the system DPI,
                        // divided by line spacing, then divided by the DPI factor. The SVG path
                        // adds it to the text's Y start; the GDI+ path does not.
                        float f = (float)(theFont.FontFamily.GetCellAscent(theFont.Style) * theFont.GetHeight(DpiHelper.SystemDPIReal.Y) / theFont.FontFamily.GetLineSpacing(theFont.Style) / DpiHelper.DpiFactorReal.Y);
                        /// We need MeasureTrailingSpaces option for StringFormat as the
                        /// default one is "StringFormat.GenericTypographic"
                        /// which removes trailing spaces for measurement.
                        StringFormat stringMeasurementFormat = StringFormat.GenericTypographic;
                        stringMeasurementFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;

                        m_graphicsSVG.DrawString(item.m_strText, theFont, brush, new PointF(-fWidth / 2, -fHeight / 2 + f), stringMeasurementFormat);
                        m_graphicsSVG.Transform = matrix;
                        if (null != theFont)
                        {
                            theFont.Dispose();
                        }
                    }
                    else
                    {
                        // The rotation is prepended to the existing transform and the translation
                        // appended. A point is therefore rotated first, then passes through the
                        // current transform, and the move to the aligned location is applied last.
                        var matrix = m_graphics.Transform;

                        m_graphics.RotateTransform((float)(-item.m_dAngle));
                        m_graphics.TranslateTransform(item.m_pnLocation.X + xOffset, item.m_pnLocation.Y + yOffset, MatrixOrder.Append);
                        /// We need MeasureTrailingSpaces option for StringFormat as the
                        /// default one is "StringFormat.GenericTypographic"
                        /// which removes trailing spaces for measurement.

                        var stringMeasurementFormat = StringFormat.GenericTypographic;
                        stringMeasurementFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;

                        m_graphics.DrawString(item.m_strText, font.ToSystemDrawingFont(), brush, new PointF(-fWidth / 2, -fHeight / 2), stringMeasurementFormat);
                        m_graphics.Transform = matrix;
                    }
                }
            }
        }

        /// <summary>
        /// Return the clip rectangle area.
        /// </summary>
        internal RectangleRD GetClipRect()
        {
            return m_drawRect;
        }

        /// <summary>
        /// Set the drawing area.
        /// </summary>
        internal void SetClipRect(RectangleRD rectangleF)
        {
            m_drawRect = rectangleF;

            if (m_graphics != null)
            {
                if (m_drawRect.IsEmpty)
                {
                    ClearStencil();
                    ApplyStencil();
                    m_graphics.ResetClip();
                }
                else
                {
                    m_graphics.SetClip(new System.Drawing.RectangleF(m_drawRect.X, m_drawRect.Y, m_drawRect.Width, m_drawRect.Height));
                }
            }
            else if (m_graphicsSVG != null)
            {
                if (m_drawRect.IsEmpty)
                {
                    ClearStencil();
                    ApplyStencil();
                    m_graphicsSVG.ResetClip();
                }
                else
                {
                    m_graphicsSVG.SetClip(new System.Drawing.RectangleF(m_drawRect.X, m_drawRect.Y, m_drawRect.Width, m_drawRect.Height));
                }
            }
        }

        /// <summary>
        /// Draw a rectangle.
        /// </summary>
        internal void DrawRect(RectangleRD rectangleF, ColorRD color)
        {
            DrawWithDrawData(MakeRectangle(rectangleF, 0f, color, color, 0), true);
        }

        /// <summary>
        /// Draws a rotated border around the rectangle.
        /// </summary>
        internal RectangleRD DrawRotatedBorder(ElvaRo.RenderingDefinitions.RectangleRD rect, PointFloat anchor, double angle, BorderType borderStyle, float borderW, ColorRD colorBorderStart, ColorRD colorBorderStop)
        {
            ElvaRo.RenderingDefinitions.RectangleRD rectAll = ElvaRo.RenderingDefinitions.RectangleRD.Empty;

            if (m_graphics == null && m_graphicsSVG == null)
                return rectAll;

            float width = rect.Width;
            float height = rect.Height;

            PointF pos = new PointF(rect.X + width / 2, rect.Y + height / 2);

            PointF center2 = new PointF(pos.X, pos.Y);

            int v1 = 4;

            PointF[] srcPoints = new PointF[v1];

            // Corners are offsets from the rectangle centre, where the drawing is translated
            // later. An off-centre anchor moves the frame relative to that centre; for example,
            // anchor (0, 0) puts the frame's top-left corner at the centre. With a centred anchor
            // both branches give the same corners.
            if (anchor.X != 0.5f || anchor.Y != 0.5f || angle % 90 != 0)
            {
                srcPoints[0].X = -anchor.X * width;
                srcPoints[0].Y = -anchor.Y * height;
                srcPoints[1].X = (1.0f - anchor.X) * width;
                srcPoints[1].Y = -anchor.Y * height;
                srcPoints[2].X = (1.0f - anchor.X) * width;
                srcPoints[2].Y = (1.0f - anchor.Y) * height;
                srcPoints[3].X = -anchor.X * width;
                srcPoints[3].Y = (1.0f - anchor.Y) * height;
            }
            else
            {
                srcPoints[0].X = -width / 2;
                srcPoints[0].Y = -height / 2;
                srcPoints[1].X = width / 2;
                srcPoints[1].Y = -height / 2;
                srcPoints[2].X = width / 2;
                srcPoints[2].Y = height / 2;
                srcPoints[3].X = -width / 2;
                srcPoints[3].Y = height / 2;
            }

            PointF[] insetPoints = null;
            PointF[] outsetPoints = null;

            // The second quad is the corner set moved inward (Inner) or outward (Outer) by borderW
            // on both axes. For example, a 100x40 centred rectangle with an Outer border of 2 has
            // corners (±50, ±20) and (±52, ±22).
            if (borderStyle == BorderType.Inner && borderW > 0.0f)
            {
                insetPoints = new PointF[v1];
                insetPoints[0].X = srcPoints[0].X + borderW;
                insetPoints[0].Y = srcPoints[0].Y + borderW;
                insetPoints[1].X = srcPoints[1].X - borderW;
                insetPoints[1].Y = srcPoints[1].Y + borderW;
                insetPoints[2].X = srcPoints[2].X - borderW;
                insetPoints[2].Y = srcPoints[2].Y - borderW;
                insetPoints[3].X = srcPoints[3].X + borderW;
                insetPoints[3].Y = srcPoints[3].Y - borderW;
            }
            else if (borderStyle == BorderType.Outer && borderW > 0.0f)
            {
                outsetPoints = new PointF[v1];
                outsetPoints[0].X = srcPoints[0].X - borderW;
                outsetPoints[0].Y = srcPoints[0].Y - borderW;
                outsetPoints[1].X = srcPoints[1].X + borderW;
                outsetPoints[1].Y = srcPoints[1].Y - borderW;
                outsetPoints[2].X = srcPoints[2].X + borderW;
                outsetPoints[2].Y = srcPoints[2].Y + borderW;
                outsetPoints[3].X = srcPoints[3].X - borderW;
                outsetPoints[3].Y = srcPoints[3].Y + borderW;
            }

            int iDotLength = 0;
            if (outsetPoints != null)
            {
                iDotLength += (2 * v1);
            }
            if (insetPoints != null)
            {
                iDotLength += (2 * v1);
            }

            // The band between the two quads is split into 8 triangles, two per side, which is 24
            // vertices. Without a second quad the array is empty and the method returns before
            // drawing.
            ElvaRo.RenderingDefinitions.PointFloat[] aDot = new ElvaRo.RenderingDefinitions.PointFloat[iDotLength * 3];

            int iGLI = 0;

            PointF[] aOutside = null;
            PointF[] aInside = null;

            if (borderStyle == BorderType.Inner && borderW > 0.0f)
            {
                aOutside = insetPoints;
                aInside = srcPoints;
            }
            else if (borderStyle == BorderType.Outer)
            {
                aOutside = srcPoints;
                aInside = outsetPoints;
            }
            else
            {
                aOutside = srcPoints;
            }

            if (aInside != null)
            {
                aDot[iGLI].X = aInside[0].X;
                aDot[iGLI++].Y = aInside[0].Y;
                aDot[iGLI].X = aOutside[1].X;
                aDot[iGLI++].Y = aOutside[1].Y;
                aDot[iGLI].X = aOutside[0].X;
                aDot[iGLI++].Y = aOutside[0].Y;
                aDot[iGLI].X = aInside[0].X;
                aDot[iGLI++].Y = aInside[0].Y;
                aDot[iGLI].X = aInside[1].X;
                aDot[iGLI++].Y = aInside[1].Y;
                aDot[iGLI].X = aOutside[1].X;
                aDot[iGLI++].Y = aOutside[1].Y;

                aDot[iGLI].X = aOutside[1].X;
                aDot[iGLI++].Y = aOutside[1].Y;
                aDot[iGLI].X = aInside[1].X;
                aDot[iGLI++].Y = aInside[1].Y;
                aDot[iGLI].X = aOutside[2].X;
                aDot[iGLI++].Y = aOutside[2].Y;

                aDot[iGLI].X = aInside[1].X;
                aDot[iGLI++].Y = aInside[1].Y;
                aDot[iGLI].X = aInside[2].X;
                aDot[iGLI++].Y = aInside[2].Y;
                aDot[iGLI].X = aOutside[2].X;
                aDot[iGLI++].Y = aOutside[2].Y;
                aDot[iGLI].X = aInside[2].X;
                aDot[iGLI++].Y = aInside[2].Y;
                aDot[iGLI].X = aOutside[3].X;
                aDot[iGLI++].Y = aOutside[3].Y;
                aDot[iGLI].X = aOutside[2].X;
                aDot[iGLI++].Y = aOutside[2].Y;
                aDot[iGLI].X = aInside[2].X;
                aDot[iGLI++].Y = aInside[2].Y;
                aDot[iGLI].X = aInside[3].X;
                aDot[iGLI++].Y = aInside[3].Y;
                aDot[iGLI].X = aOutside[3].X;
                aDot[iGLI++].Y = aOutside[3].Y;

                aDot[iGLI].X = aInside[0].X;
                aDot[iGLI++].Y = aInside[0].Y;
                aDot[iGLI].X = aOutside[0].X;
                aDot[iGLI++].Y = aOutside[0].Y;
                aDot[iGLI].X = aInside[3].X;
                aDot[iGLI++].Y = aInside[3].Y;

                aDot[iGLI].X = aOutside[0].X;
                aDot[iGLI++].Y = aOutside[0].Y;
                aDot[iGLI].X = aOutside[3].X;
                aDot[iGLI++].Y = aOutside[3].Y;
                aDot[iGLI].X = aInside[3].X;
                aDot[iGLI++].Y = aInside[3].Y;
            }

            if (aDot.Length == 0)
            {
                return rectAll;
            }
            // Rotation is prepended and the move to the rectangle centre appended, so the frame
            // turns about that centre. The previous transform is restored after the triangles are
            // drawn and disposed.
            if (m_destination == InternalEnums.Destination.FileSVG)
            {
                Matrix MSVGOld = m_graphicsSVG.Transform;

                m_graphicsSVG.RotateTransform((float)(-angle));
                m_graphicsSVG.TranslateTransform(center2.X, center2.Y, MatrixOrder.Append);

                DrawWithDrawData(MakeTriangleDrawData(aDot, colorBorderStart, true), true);

                m_graphicsSVG.Transform = MSVGOld;
            }
            else
            {
                Matrix MOld = m_graphics.Transform;

                m_graphics.RotateTransform((float)(-angle));
                m_graphics.TranslateTransform(center2.X, center2.Y, MatrixOrder.Append);


                DrawWithDrawData(MakeTriangleDrawData(aDot, colorBorderStart, true), true);

                m_graphics.Transform = MOld;
            }
            return rectAll;
        }

        /// <summary>
        /// Turns one marker style and a list of centres into a single DrawDataGdi. Simple shapes
        /// become ellipses or rectangle pairs, bordered or rotated shapes become triangles or fixed
        /// polygons, and cursor shapes become line lists. When colorTarget and colorInts are given,
        /// colorInts supplies one colour per centre for the targeted colour role.
        /// </summary>
        internal DrawDataGdi MakeShapeListDrawData(PointFloat[] aCenterCoords, ElvaRo.WPF.BindableCharting.MarkerSymbolData pointStyle,
            PointColoringTarget colorTarget = PointColoringTarget.Off, int[] colorInts = null)
        {
            ElvaRo.RenderingDefinitions.SingleItemArrayConverter<ColorRD> pointColor1 = pointStyle.m_color1;
            ElvaRo.RenderingDefinitions.SingleItemArrayConverter<ColorRD> pointColorBorder = pointStyle.m_colorBorder;

            bool uniformColour = false;

            ElvaRo.RenderingDefinitions.ColorRD[] pointColors;
            bool hasPerPointColoring = colorTarget != PointColoringTarget.Off && colorInts != null && colorInts.Length > 0;
            if (hasPerPointColoring)
            {
                pointColors = new ColorRD[colorInts.Length];
                // The per-point ARGB integers are converted in parallel into an array that
                // replaces either the fill or the border colour source. Each index is written by
                // exactly one iteration.
                System.Threading.Tasks.Parallel.For(0, colorInts.Length, SM.DefaultParallelOptions, (i) =>
                      {
                          pointColors[i] = ColorRD.FromArgb(colorInts[i]);
                      });
                switch (colorTarget)
                {
                    case PointColoringTarget.Color1:
                        pointColor1 = pointColors;
                        break;
                    case PointColoringTarget.BorderColor:
                        pointColorBorder = pointColors;
                        break;
                }
            }

            // Defaults to ellipses with a brush of the style's first colour. The shape branches
            // below change the type and add the geometry.
            DrawDataGdi drawData = new DrawDataGdi(DrawDataGdi.DDType.Points);
            drawData.m_brush = new System.Drawing.SolidBrush(pointStyle.m_color1.ToWinFormsColor());

            if (pointStyle.m_enumShape == Shape.Circle)
            {
                float borderWidth = (float)pointStyle.m_dBorderWidth;
                // Without a border, the circle is drawn as ellipses sized by the marker width and
                // height, using per-point colours when the colour source is an array.
                if (borderWidth <= 0)
                {
                    drawData.m_fPointWidth = (float)pointStyle.m_dWidth;
                    drawData.m_fPointHeight = (float)pointStyle.m_dHeight;
                    drawData.AddPoints(aCenterCoords, pointColor1);
                }
                else
                {
                    // With a border the marker becomes triangles. Border-coloured sector triangles
                    // are added first and the circle fill triangles after them, so the fill paints
                    // over the inner part of the border.
                    drawData.m_ddType = DrawDataGdi.DDType.TriangleList;
                    PointFloat[] points = new PointFloat[aCenterCoords.Length];
                    int cnt = aCenterCoords.Length;
                    for (int loopI = 0; loopI < cnt; loopI++)
                    {
                        points[loopI].X = aCenterCoords[loopI].X;
                        points[loopI].Y = aCenterCoords[loopI].Y;
                    }

                    var inner = Tools.TriangulateSector(points, (float)pointStyle.m_dWidth, (float)pointStyle.m_dHeight, (float)pointStyle.m_dAngle, pointColor1[0].ToArgb(), borderWidth, out SharpDX.Vector2[] vectors);

                    int length = inner.Length;

                    PointFloat[] cache = new PointFloat[3];

                    ColorRD[] colorCache1 = new ColorRD[3];
                    // Stride is the number of triangles per centre. For example, 2 centres and 72
                    // vertices give 24 triangles and stride 12, so triangles 0-11 take colour 0
                    // and 12-23 colour 1. The colour is reloaded only at each centre's first
                    // triangle.
                    int stride = length / cnt / 3;
                    for (int i = 0; i < length / 3; i++)
                    {
                        if (i % stride == 0)
                        {
                            colorCache1[2] = colorCache1[1] = colorCache1[0] = pointColorBorder[i / stride];
                        }
                        cache[0].X = inner[i * 3].X;
                        cache[0].Y = inner[i * 3].Y;
                        cache[1].X = inner[i * 3 + 1].X;
                        cache[1].Y = inner[i * 3 + 1].Y;
                        cache[2].X = inner[i * 3 + 2].X;
                        cache[2].Y = inner[i * 3 + 2].Y;
                        drawData.AddPoints(cache, colorCache1);
                    }

                    var outer = Tools.TriangulateCircleList(points, (float)pointStyle.m_dWidth, (float)pointStyle.m_dHeight, (float)pointStyle.m_dAngle,
                        pointStyle.m_color1.ToArgb(), pointStyle.m_color2.ToArgb(), borderWidth, (RenderingDefinitions.GradientFillPoint)pointStyle.m_enumGradientFill, vectors);

                    int length2 = outer.Length;
                    stride = length2 / cnt / 3;
                    for (int i = 0; i < length2 / 3; i++)
                    {
                        if (i % stride == 0)
                        {
                            colorCache1[2] = colorCache1[1] = colorCache1[0] = pointColor1[i / stride];
                        }
                        cache[0].X = outer[i * 3].X;
                        cache[0].Y = outer[i * 3].Y;
                        cache[1].X = outer[i * 3 + 1].X;
                        cache[1].Y = outer[i * 3 + 1].Y;
                        cache[2].X = outer[i * 3 + 2].X;
                        cache[2].Y = outer[i * 3 + 2].Y;
                        drawData.AddPoints(cache, colorCache1);
                    }
                }
            }
            else if (pointStyle.m_enumShape == Shape.Rectangle)
            {
                // Unrotated rectangles become RectList corner pairs with integer-truncated edges.
                // Each centre adds its body, then, with a border, four strips (top, right, bottom,
                // left) that tile the band without overlap. For example, centre (50, 50), size
                // 10x6, border 2: outer box 43..57 by 45..55, body (45, 47)-(55, 53), top strip
                // (43, 45, 14, 2), right strip (55, 47, 2, 6).
                if (pointStyle.m_dAngle % 360 == 0)
                {
                    drawData.m_ddType = DrawDataGdi.DDType.RectList;
                    int cnt = aCenterCoords.Length;
                    float w = (float)(pointStyle.m_dWidth / 2);
                    float h = (float)(pointStyle.m_dHeight / 2);
                    int borderWidth = (int)pointStyle.m_dBorderWidth;
                    for (int i = 0; i < cnt; i++)
                    {
                        int left = (int)(aCenterCoords[i].X - w - borderWidth);
                        int top = (int)(aCenterCoords[i].Y - h - borderWidth);
                        int right = (int)(left + w * 2 + borderWidth * 2);
                        int bottom = (int)(top + h * 2 + borderWidth * 2);
                        int width = right - left;
                        int height = bottom - top;

                        RectangleRD rectangleRD = new RectangleRD(left + borderWidth, top + borderWidth, (right - left) - borderWidth * 2, (bottom - top) - borderWidth * 2);
                        var points = new PointFloat[] {
                            new PointFloat(rectangleRD.Left, rectangleRD.Top),
                            new PointFloat(rectangleRD.Right, rectangleRD.Bottom)
                        };
                        // Both corners get the same colour because RectList drawing reads the
                        // colour stored at a pair's first index.
                        var colors = new[] { pointColor1[i], pointColor1[i] };
                        drawData.AddPoints(points, colors);

                        if (0 < borderWidth)
                        {
                            colors[0] = pointColorBorder[i];
                            colors[1] = pointColorBorder[i];
                            rectangleRD.X = left;
                            rectangleRD.Y = top;
                            rectangleRD.Width = width;
                            rectangleRD.Height = borderWidth;
                            points = new PointFloat[] {
                                new PointFloat(rectangleRD.Left, rectangleRD.Top),
                                new PointFloat(rectangleRD.Right, rectangleRD.Bottom)
                            };
                            drawData.AddPoints(points, colors);

                            rectangleRD.X = right - borderWidth;
                            rectangleRD.Y = top + borderWidth;
                            rectangleRD.Width = borderWidth;
                            rectangleRD.Height = height - borderWidth * 2;
                            points = new PointFloat[] {
                                new PointFloat(rectangleRD.Left, rectangleRD.Top),
                                new PointFloat(rectangleRD.Right, rectangleRD.Bottom)
                            };
                            drawData.AddPoints(points, colors);

                            rectangleRD.X = left;
                            rectangleRD.Y = bottom - borderWidth;
                            rectangleRD.Width = width;
                            rectangleRD.Height = borderWidth;
                            points = new PointFloat[] {
                                new PointFloat(rectangleRD.Left, rectangleRD.Top),
                                new PointFloat(rectangleRD.Right, rectangleRD.Bottom)
                            };
                            drawData.AddPoints(points, colors);

                            rectangleRD.X = left;
                            rectangleRD.Y = top + borderWidth;
                            rectangleRD.Width = borderWidth;
                            rectangleRD.Height = height - borderWidth * 2;
                            points = new PointFloat[] {
                                new PointFloat(rectangleRD.Left, rectangleRD.Top),
                                new PointFloat(rectangleRD.Right, rectangleRD.Bottom)
                            };
                            drawData.AddPoints(points, colors);
                        }
                    }
                }
                else
                {
                    // Rotated rectangles become four-point polygons: one for the body, then, with
                    // a border, four bands. rects holds the body corners (0-3), the corners grown
                    // by the border on both axes (4-7), and the corners grown only on X (8-11).
                    // The bands are top (4, 5, 9, 8), right (1, 9, 10, 2), bottom (11, 10, 6, 7)
                    // and left (8, 0, 3, 11).
                    drawData.m_ddType = DrawDataGdi.DDType.PolygonListFixed;
                    int cnt = aCenterCoords.Length;
                    float width = (float)(pointStyle.m_dWidth / 2);
                    float height = (float)(pointStyle.m_dHeight / 2);
                    float borderWidth = (float)pointStyle.m_dBorderWidth;

                    double angle = MathRoutines.DegreesAsRadians(-(pointStyle.m_dAngle));

                    PointFloat[] rects = new[]
                    {
                        MathRoutines.Rotate(new PointFloat(-width, -height), angle),
                        MathRoutines.Rotate(new PointFloat(width, -height), angle),
                        MathRoutines.Rotate(new PointFloat(width, height), angle),
                        MathRoutines.Rotate(new PointFloat(-width, height), angle),

                        MathRoutines.Rotate(new PointFloat(-width - borderWidth, -height - borderWidth), angle),
                        MathRoutines.Rotate(new PointFloat(width + borderWidth, -height - borderWidth), angle),
                        MathRoutines.Rotate(new PointFloat(width + borderWidth, height + borderWidth), angle),
                        MathRoutines.Rotate(new PointFloat(-width - borderWidth, height + borderWidth), angle),

                        MathRoutines.Rotate(new PointFloat(-width - borderWidth, -height), angle),
                        MathRoutines.Rotate(new PointFloat(width + borderWidth, -height), angle),
                        MathRoutines.Rotate(new PointFloat(width + borderWidth, height), angle),
                        MathRoutines.Rotate(new PointFloat(-width - borderWidth, height), angle),
                    };

                    PointFloat[] cache = new PointFloat[16];
                    ColorRD[] colorCache = new ColorRD[16];
                    ColorRD[] cache1 = new ColorRD[4];
                    drawData.m_iFixedPolygonPointCountPerPolygon = 4;
                    PointFloat[] renderCache = new PointFloat[4];
                    int i0 = 0;
                    int i1 = 1;
                    int i2 = 2;
                    int i3 = 3;
                    int i4 = 4;
                    int i5 = 5;
                    int i6 = 6;
                    int i7 = 7;
                    int i8 = 8;
                    int i9 = 9;
                    int i10 = 10;
                    int i11 = 11;

                    // Change colours only when they may change.
                    for (int i = 0; i < cnt; i++)
                    {
                        // Without per-point colouring, every centre uses the colours loaded for
                        // the first centre. The caches are rebuilt for each centre only when
                        // per-point colours are present.
                        if (hasPerPointColoring || 0 == i)
                        {
                            cache1 = new[] { pointColor1[i], pointColor1[i], pointColor1[i], pointColor1[i] };
                            for (int col = 0; col < 16; col++)
                            {
                                colorCache[col] = pointColorBorder[i];
                            }
                        }
                        for (int j = 0; j < 4; j++)
                        {
                            renderCache[j].X = aCenterCoords[i].X + rects[j].X;
                            renderCache[j].Y = aCenterCoords[i].Y + rects[j].Y;
                        }
                        // Without a border the body polygon is added without colours, so
                        // DrawWithDrawData fills it with the shared m_brush.
                        if (borderWidth <= 0)
                        {
                            drawData.AddPoints(renderCache);
                        }
                        else
                        {
                            drawData.AddPoints(renderCache, cache1);

                            cache[0].X = aCenterCoords[i].X + rects[i4].X;
                            cache[0].Y = aCenterCoords[i].Y + rects[i4].Y;
                            cache[1].X = aCenterCoords[i].X + rects[i5].X;
                            cache[1].Y = aCenterCoords[i].Y + rects[i5].Y;
                            cache[2].X = aCenterCoords[i].X + rects[i9].X;
                            cache[2].Y = aCenterCoords[i].Y + rects[i9].Y;
                            cache[3].X = aCenterCoords[i].X + rects[i8].X;
                            cache[3].Y = aCenterCoords[i].Y + rects[i8].Y;
                            cache[4].X = aCenterCoords[i].X + rects[i1].X;
                            cache[4].Y = aCenterCoords[i].Y + rects[i1].Y;
                            cache[5].X = aCenterCoords[i].X + rects[i9].X;
                            cache[5].Y = aCenterCoords[i].Y + rects[i9].Y;
                            cache[6].X = aCenterCoords[i].X + rects[i10].X;
                            cache[6].Y = aCenterCoords[i].Y + rects[i10].Y;
                            cache[7].X = aCenterCoords[i].X + rects[i2].X;
                            cache[7].Y = aCenterCoords[i].Y + rects[i2].Y;
                            cache[8].X = aCenterCoords[i].X + rects[i11].X;
                            cache[8].Y = aCenterCoords[i].Y + rects[i11].Y;
                            cache[9].X = aCenterCoords[i].X + rects[i10].X;
                            cache[9].Y = aCenterCoords[i].Y + rects[i10].Y;
                            cache[10].X = aCenterCoords[i].X + rects[i6].X;
                            cache[10].Y = aCenterCoords[i].Y + rects[i6].Y;
                            cache[11].X = aCenterCoords[i].X + rects[i7].X;
                            cache[11].Y = aCenterCoords[i].Y + rects[i7].Y;
                            cache[12].X = aCenterCoords[i].X + rects[i8].X;
                            cache[12].Y = aCenterCoords[i].Y + rects[i8].Y;
                            cache[13].X = aCenterCoords[i].X + rects[i0].X;
                            cache[13].Y = aCenterCoords[i].Y + rects[i0].Y;
                            cache[14].X = aCenterCoords[i].X + rects[i3].X;
                            cache[14].Y = aCenterCoords[i].Y + rects[i3].Y;
                            cache[15].X = aCenterCoords[i].X + rects[i11].X;
                            cache[15].Y = aCenterCoords[i].Y + rects[i11].Y;

                            drawData.AddPoints(cache, colorCache);
                        }
                    }
                }
            }
            else if (pointStyle.m_enumShape == Shape.Triangle)
            {
                // Triangles have their apex at (0, -h) and their base at (±w, h), rotated by the
                // negated angle and placed at each centre. Each vertex carries the point colour,
                // and drawing reads it from the last vertex.
                drawData.m_ddType = DrawDataGdi.DDType.TriangleList;
                int n = aCenterCoords.Length;
                if (pointStyle.m_dBorderWidth <= 0)
                {
                    float width = (float)(pointStyle.m_dWidth / 2);
                    float height = (float)(pointStyle.m_dHeight / 2);

                    double angle = MathRoutines.DegreesAsRadians(-(pointStyle.m_dAngle));
                    PointFloat tmpp1 = MathRoutines.Rotate(new PointFloat(-width, height), angle);
                    PointFloat tmpp2 = MathRoutines.Rotate(new PointFloat(0, -height), angle);
                    PointFloat tmpp3 = MathRoutines.Rotate(new PointFloat(width, height), angle);

                    for (int i = 0; i < n; i++)
                    {
                        var aPoints = new PointFloat[] {
                            new PointFloat(aCenterCoords[i].X + tmpp1.X, aCenterCoords[i].Y + tmpp1.Y),
                            new PointFloat(aCenterCoords[i].X + tmpp2.X, aCenterCoords[i].Y + tmpp2.Y),
                            new PointFloat(aCenterCoords[i].X + tmpp3.X, aCenterCoords[i].Y + tmpp3.Y)
                        };
                        ColorRD[] colors = new[] { pointColor1[i], pointColor1[i], pointColor1[i] };
                        drawData.AddPoints(aPoints, colors);
                    }
                }
                else
                {
                    // A bordered triangle is built from a unit vector rotated by (n+1)·120°. It is
                    // scaled by size times 2/π (the pileOfConstants value for count 3), then
                    // rotated. The outer triangle adds twice the border width to each dimension.
                    // Six triangles, 18 vertices, fill the band between the outer and inner
                    // triangle after the inner fill.
                    int count = 3;

                    SharpDX.Vector2 start = new SharpDX.Vector2(0, -1);
                    float width = (float)pointStyle.m_dBorderWidth;
                    float pileOfConstants = 1 / (float)(Math.PI / (count - 1));
                    SharpDX.Matrix bMatrix = SharpDX.Matrix.Scaling((float)((pointStyle.m_dWidth + width * 2) * pileOfConstants), (float)((pointStyle.m_dHeight + width * 2) * pileOfConstants), 0);
                    SharpDX.Matrix Matrix = SharpDX.Matrix.Scaling((float)(pointStyle.m_dWidth * pileOfConstants), (float)(pointStyle.m_dHeight * pileOfConstants), 0);
                    SharpDX.Matrix angle = SharpDX.Matrix.RotationZ((float)(-pointStyle.m_dAngle * Math.PI / 180));

                    SharpDX.Vector2[] bNodes = new SharpDX.Vector2[count];
                    SharpDX.Vector2[] nodes = new SharpDX.Vector2[count];
                    for (int n11 = 0; n11 < count; n11++)
                    {
                        SharpDX.Matrix vertexMatrix = SharpDX.Matrix.RotationZ((float)((n11 + 1) * 2 * Math.PI / count));

                        bNodes[n11] = SharpDX.Vector2.TransformCoordinate(start, vertexMatrix);
                        bNodes[n11] = SharpDX.Vector2.TransformCoordinate(bNodes[n11], bMatrix * angle);

                        nodes[n11] = SharpDX.Vector2.TransformCoordinate(start, vertexMatrix);
                        nodes[n11] = SharpDX.Vector2.TransformCoordinate(nodes[n11], Matrix * angle);
                    }
                    ColorRD[] colorCache1 = new ColorRD[3];

                    ColorRD[] colorCache2 = new ColorRD[18];
                    PointFloat[] renderCache = new PointFloat[3];
                    PointFloat[] renderCache2 = new PointFloat[18];

                    for (int n11 = 0; n11 < n; n11++)
                    {
                        if (hasPerPointColoring || 0 == n11)
                        {
                            colorCache1[2] = colorCache1[1] = colorCache1[0] = pointColor1[n11];
                            for (int i = 0; i < 18; i++)
                            {
                                colorCache2[i] = pointColorBorder[n11];
                            }
                        }

                        for (int j = 0; j < 3; j++)
                        {
                            renderCache[j].X = aCenterCoords[n11].X + nodes[j].X;
                            renderCache[j].Y = aCenterCoords[n11].Y + nodes[j].Y;
                        }
                        if (width <= 0)
                        {
                            drawData.AddPoints(renderCache);
                        }
                        else
                        {
                            drawData.AddPoints(renderCache, colorCache1);

                            renderCache2[0].X = aCenterCoords[n11].X + bNodes[0].X;
                            renderCache2[0].Y = aCenterCoords[n11].Y + bNodes[0].Y;
                            renderCache2[1].X = aCenterCoords[n11].X + nodes[1].X;
                            renderCache2[1].Y = aCenterCoords[n11].Y + nodes[1].Y;
                            renderCache2[2].X = aCenterCoords[n11].X + nodes[0].X;
                            renderCache2[2].Y = aCenterCoords[n11].Y + nodes[0].Y;

                            renderCache2[3].X = aCenterCoords[n11].X + bNodes[0].X;
                            renderCache2[3].Y = aCenterCoords[n11].Y + bNodes[0].Y;
                            renderCache2[4].X = aCenterCoords[n11].X + bNodes[1].X;
                            renderCache2[4].Y = aCenterCoords[n11].Y + bNodes[1].Y;
                            renderCache2[5].X = aCenterCoords[n11].X + nodes[1].X;
                            renderCache2[5].Y = aCenterCoords[n11].Y + nodes[1].Y;

                            renderCache2[6].X = aCenterCoords[n11].X + bNodes[0].X;
                            renderCache2[6].Y = aCenterCoords[n11].Y + bNodes[0].Y;
                            renderCache2[7].X = aCenterCoords[n11].X + nodes[0].X;
                            renderCache2[7].Y = aCenterCoords[n11].Y + nodes[0].Y;
                            renderCache2[8].X = aCenterCoords[n11].X + nodes[2].X;
                            renderCache2[8].Y = aCenterCoords[n11].Y + nodes[2].Y;

                            renderCache2[9].X = aCenterCoords[n11].X + bNodes[0].X;
                            renderCache2[9].Y = aCenterCoords[n11].Y + bNodes[0].Y;
                            renderCache2[10].X = aCenterCoords[n11].X + nodes[2].X;
                            renderCache2[10].Y = aCenterCoords[n11].Y + nodes[2].Y;
                            renderCache2[11].X = aCenterCoords[n11].X + bNodes[2].X;
                            renderCache2[11].Y = aCenterCoords[n11].Y + bNodes[2].Y;

                            renderCache2[12].X = aCenterCoords[n11].X + nodes[2].X;
                            renderCache2[12].Y = aCenterCoords[n11].Y + nodes[2].Y;
                            renderCache2[13].X = aCenterCoords[n11].X + nodes[1].X;
                            renderCache2[13].Y = aCenterCoords[n11].Y + nodes[1].Y;
                            renderCache2[14].X = aCenterCoords[n11].X + bNodes[1].X;
                            renderCache2[14].Y = aCenterCoords[n11].Y + bNodes[1].Y;

                            renderCache2[15].X = aCenterCoords[n11].X + nodes[2].X;
                            renderCache2[15].Y = aCenterCoords[n11].Y + nodes[2].Y;
                            renderCache2[16].X = aCenterCoords[n11].X + bNodes[1].X;
                            renderCache2[16].Y = aCenterCoords[n11].Y + bNodes[1].Y;
                            renderCache2[17].X = aCenterCoords[n11].X + bNodes[2].X;
                            renderCache2[17].Y = aCenterCoords[n11].Y + bNodes[2].Y;

                            drawData.AddPoints(renderCache2, colorCache2);
                        }
                    }
                }
            }
            else
            {
                //ARGB Color solid rendering, when the color is same everywhere.
                if (!pointColor1.IsArray)
                {
                    drawData.m_brush = new System.Drawing.SolidBrush(((ColorRD)pointColor1).ToWinFormsColor());
                }

                ElvaRo.RenderingDefinitions.PointFloatColored[] fastSeriesRenderData = null;

                // Measure the size of the actual center point array, i.e. how many points we are plotting.
                int aCenterCoordsLength = aCenterCoords.Length;
                ElvaRo.RenderingDefinitions.PointFloat[] vertexCache = new PointFloat[aCenterCoordsLength];
                for (int i = 0; i < aCenterCoordsLength; i++)
                {
                    vertexCache[i].X = aCenterCoords[i].X;
                    vertexCache[i].Y = aCenterCoords[i].Y;
                }

                // Colour roles are converted to ARGB arrays for the triangulation helpers.
                // Per-point colours replace whichever role colorTarget names.
                var color1 = (ArgbColorArray)pointStyle.m_color1.ToArgb();
                var color2 = (ArgbColorArray)pointStyle.m_color2.ToArgb();
                var color3 = (ArgbColorArray)pointStyle.m_color3.ToArgb();
                var colorBorder = (ArgbColorArray)pointStyle.m_colorBorder.ToArgb();

                if (hasPerPointColoring)
                {
                    switch (colorTarget)
                    {
                        case PointColoringTarget.Color1:
                            color1 = (ArgbColorArray)colorInts;
                            break;
                        case PointColoringTarget.Color2:
                            color2 = (ArgbColorArray)colorInts;
                            break;
                        case PointColoringTarget.Color3:
                            color3 = (ArgbColorArray)colorInts;
                            break;
                        case PointColoringTarget.BorderColor:
                            colorBorder = (ArgbColorArray)colorInts;
                            break;
                    }
                }

                // Cross, CrossAim and Flag shapes come back from the Tools triangulators as
                // coloured vertices. The block at the end of this method turns them into a
                // TriangleList.
                if (pointStyle.m_enumShape == Shape.Cross)
                {
                    fastSeriesRenderData = Tools.TriangulateCrossList(vertexCache, (float)pointStyle.m_dWidth, (float)pointStyle.m_dHeight,
                        (float)pointStyle.m_dAngle, color1, color2, colorBorder, (float)pointStyle.m_dBorderWidth, (RenderingDefinitions.GradientFillPoint)pointStyle.m_enumGradientFill);
                }
                else if (pointStyle.m_enumShape == Shape.CrossAim)
                {
                    fastSeriesRenderData = Tools.TriangulateCrossAimList(vertexCache, (float)pointStyle.m_dWidth, (float)pointStyle.m_dHeight, (float)pointStyle.m_dAngle,
                        color1, color2, colorBorder, (float)pointStyle.m_dBorderWidth, (RenderingDefinitions.GradientFillPoint)pointStyle.m_enumGradientFill);
                }
                else if (pointStyle.m_enumShape == Shape.Flag || pointStyle.m_enumShape == Shape.FlagLightning)
                {
                    fastSeriesRenderData = Tools.TriangulateFlagList(vertexCache, (float)pointStyle.m_dWidth, (float)pointStyle.m_dHeight, (float)pointStyle.m_dAngle,
                        color1, color2, color3, colorBorder, (float)pointStyle.m_dBorderWidth, (float)pointStyle.m_dBodyThickness, (RenderingDefinitions.Shape)pointStyle.m_enumShape,
                        (RenderingDefinitions.GradientFillPoint)pointStyle.m_enumGradientFill);
                }
                else if (pointStyle.m_enumShape == Shape.Bitmap)
                {
                    // Note: Not accelerated!
                    CreateBasicActiveCursor(aCenterCoords, pointStyle, drawData);
                    uniformColour = true;
                }
                else if (pointStyle.m_enumShape == Shape.HollowBasic)
                {
                    // Note: Not accelerated!
                    CreateBasicCursor(aCenterCoords, pointStyle, drawData);
                    uniformColour = true;
                }
                else if (pointStyle.m_enumShape == Shape.HollowHarmonic)
                {
                    // Note: Not accelerated!
                    CreateHarmonicCursor(aCenterCoords, pointStyle, drawData);
                    uniformColour = true;
                }
                else if (pointStyle.m_enumShape == Shape.HollowActiveSideband)
                {
                    // Note: Not accelerated!
                    CreateActiveSidebandCursor(aCenterCoords, pointStyle, drawData);
                    uniformColour = true;
                }
                else if (pointStyle.m_enumShape == Shape.HollowSideband)
                {
                    // Note: Not accelerated!
                    CreateSidebandCursor(aCenterCoords, pointStyle, drawData);
                    uniformColour = true;
                }
                else if (pointStyle.m_enumShape == Shape.HollowTailedActive)
                {
                    // Note: Not accelerated!
                    CreateTailedActiveCursor(aCenterCoords, pointStyle, drawData);
                    uniformColour = true;
                }
                else if (pointStyle.m_enumShape == Shape.HollowTailed)
                {
                    // Note: Not accelerated!
                    CreateTailedCursor(aCenterCoords, pointStyle, drawData);
                    uniformColour = true;
                }
                else if (pointStyle.m_enumShape == Shape.Bitmap)
                {
                    if (pointStyle.m_bitmapImage == null)
                    {
                        if (m_chart != null)
                        {
                            m_chart.HandleChartMessage(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, "Point style defines bitmap but no bitmap is provided", new System.Diagnostics.StackTrace().ToString(), false, null);
                        }
                        return drawData;
                    }

                    drawData.m_ddType = DrawDataGdi.DDType.Texture;

                    drawData.m_bitmap = pointStyle.m_bitmapImage.ToBitmap().ConvertImageToFormat32bppArgb();

                    drawData.m_fBitmapAngle = (float)pointStyle.m_dAngle;
                    drawData.m_fPointWidth = (float)pointStyle.m_dWidth;
                    drawData.m_fPointHeight = (float)pointStyle.m_dHeight;
                    drawData.AddPoints(aCenterCoords);
                }
                else
                {
                    drawData.m_ddType = DrawDataGdi.DDType.Points;
                    drawData.m_fPointWidth = (float)pointStyle.m_dWidth;
                    drawData.m_fPointHeight = (float)pointStyle.m_dHeight;
                    if (pointColor1.IsArray)
                    {
                        drawData.AddPoints(aCenterCoords, pointColor1);
                    }
                    else
                    {
                        drawData.AddPoints(aCenterCoords);
                    }

                    return drawData;
                }
                if (drawData != null)
                {
                    // Cursor shapes with per-point fill colours get a colour for every vertex,
                    // grouped by centre.
                    if (uniformColour && hasPerPointColoring && colorTarget == PointColoringTarget.Color1)
                    {
                        if (colorInts != null && 0 < colorInts.Length)
                        {
                            SetColorsWitStaticStride(ref drawData, aCenterCoordsLength, color1);
                        }
                    }
                }
                // The triangulated vertices are copied out of the coloured-point structs into
                // separate position and colour arrays for a TriangleList.
                if (fastSeriesRenderData != null)
                {
                    drawData.m_ddType = DrawDataGdi.DDType.TriangleList;
                    int seriesRenderDataLength = fastSeriesRenderData.Length;
                    var renderPoints = new PointFloat[seriesRenderDataLength];
                    var colorCache = new ColorRD[seriesRenderDataLength];
                    for (int i = 0; i < seriesRenderDataLength; i++)
                    {
                        renderPoints[i].X = fastSeriesRenderData[i].X;
                        renderPoints[i].Y = fastSeriesRenderData[i].Y;
                        colorCache[i] = ColorRD.FromArgb(fastSeriesRenderData[i].Color);
                    }
                    drawData.AddPoints(renderPoints, colorCache);
                }
            }



            return drawData;
        }

        /// <summary>
        /// Gives each vertex the colour of the centre it belongs to, assuming every centre
        /// contributed the same number of vertices. For example, 3 centres with 36 vertices give
        /// stride 12, so vertex 25 takes colour index 2. There must be at least one vertex per
        /// centre, since a stride of 0 would divide by zero.
        /// </summary>
        private void SetColorsWitStaticStride(ref DrawDataGdi dd, int centerPointCount, ElvaRo.RenderingDefinitions.ArgbColorArray aiColor1)
        {
            int rectangleCount = dd.m_points.Count;
            int origCenterCount = centerPointCount;
            int stride = rectangleCount / origCenterCount;
            List<ColorRD> ls = new List<ColorRD>(rectangleCount);
            for (int i = 0; i < rectangleCount; i++)
            {
                ls.Add(ColorRD.FromArgb(aiColor1[i / stride]));
            }
            dd.m_colors = ls;
        }

        /// <summary>
        /// Turns each rectangle into a RectList corner pair (top-left, bottom-right). All
        /// rectangles share one solid brush of color.
        /// </summary>
        internal DrawDataGdi MakeRectListDrawData(RectangleRD[] rectangles, ColorRD color, ColorRD colorGradient,
            RenderingDefinitions.Direction gradientDirection, float borderWidth, ColorRD borderColor)
        {
            DrawDataGdi drawData = new DrawDataGdi(DrawDataGdi.DDType.RectList);
            drawData.m_brush = new System.Drawing.SolidBrush(color.ToWinFormsColor());
            int iRectCount = rectangles.Length;
            for (int i = 0; i < iRectCount; i++)
            {
                RectangleRD r = rectangles[i];
                var aPoints = new PointFloat[] {
                                new PointFloat(r.Left, r.Top),
                                new PointFloat(r.Right, r.Bottom)
                            };
                drawData.AddPoints(aPoints);
            }

            return drawData;
        }

        /// <summary>
        /// Measures the text, offsets it by the anchor fraction of its size, rounded to whole
        /// pixels, and draws it rotated about location. For example, anchor (0.5, 1) with a 40x12
        /// measurement gives offset (-20, -12), which puts the bottom centre of the text at the
        /// location.
        /// </summary>
        internal void DrawRotatedString(string text, ElvaRo.RenderingDefinitions.PointFloat location,
            ElvaRo.RenderingDefinitions.PointFloat anchor, ElvaRo.RenderingDefinitions.SharedFont font, ColorRD color,
            double angle, ref ElvaRo.RenderingDefinitions.RectangleRD rectTextMeasured)
        {
            var rect = MeasureString(text, font);

            float rectX = location.X;
            float rectY = location.Y;
            float rectWidth = rect.Width;
            float rectHeight = rect.Height;
            PointF textOffset = new PointF(MathRoutines.RoundToInt(-anchor.X * (rectWidth)), MathRoutines.RoundToInt(-anchor.Y * (rectHeight)));
            Brush br = new SolidBrush(color.ToWinFormsColor());

            // Unlike the batch method, this path composes with the current SVG transform rather
            // than resetting it. The ascent is added to the Y offset and the DPI-scaled font copy
            // is disposed afterwards.
            if (m_destination == InternalEnums.Destination.FileSVG)
            {
                var MOld = m_graphicsSVG.Transform;

                m_graphicsSVG.RotateTransform((float)(-angle));
                m_graphicsSVG.TranslateTransform(rectX, rectY, MatrixOrder.Append);

                var fontToUse = font;

                if (1.0f != DpiHelper.DpiFactorReal.Y)
                {
                    fontToUse = new SharedFont(font, font.Size * DpiHelper.DpiFactorReal.Y);
                }
                System.Drawing.Font theFont = fontToUse.ToSystemDrawingFont();
                float f = (float)(theFont.FontFamily.GetCellAscent(theFont.Style) * theFont.GetHeight(DpiHelper.SystemDPIReal.Y) / theFont.FontFamily.GetLineSpacing(theFont.Style) / DpiHelper.DpiFactorReal.Y);
                textOffset.Y += f;

                /// We need MeasureTrailingSpaces option for StringFormat as the
                /// default one is "StringFormat.GenericTypographic"
                /// which removes trailing spaces for measurement.
                var stringMeasurementFormat = StringFormat.GenericTypographic;
                stringMeasurementFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;

                m_graphicsSVG.DrawString(text, theFont, br, textOffset, stringMeasurementFormat);
                m_graphicsSVG.Transform = MOld;
                theFont.Dispose();
            }
            else
            {
                var matrix = m_graphics.Transform;

                m_graphics.RotateTransform((float)(-angle));
                m_graphics.TranslateTransform(rectX, rectY, MatrixOrder.Append);

                /// We need MeasureTrailingSpaces option for StringFormat as the
                /// default one is "StringFormat.GenericTypographic"
                /// which removes trailing spaces for measurement.
                var stringMeasurementFormat = StringFormat.GenericTypographic;
                stringMeasurementFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;

                m_graphics.DrawString(text, font.ToSystemDrawingFont(), br, textOffset, stringMeasurementFormat);
                m_graphics.Transform = matrix;
            }
        }



        /// <summary>
        /// For every pair of adjacent columns, builds the area between the high and low traces. The
        /// area goes to the returned list where high's minimum is at or above low's minimum, and to
        /// reversedDrawData where it is below. Where the order flips between the two columns, the
        /// quad is split at the crossing point. With makeStencil both colours become white. An
        /// empty input returns null; a single column returns an empty list.
        /// </summary>
        internal List<DrawDataGdi> MakeHighLowAreaStencilDrawData(ElvaRo.RenderingDefinitions.DrawColumnForArea[] aCoords,
    float deceedCoordinate, float exceedCoordinate, bool xAxisReversed, bool makeStencil,
    ElvaRo.RenderingDefinitions.ColorRD fillColor, ElvaRo.RenderingDefinitions.ColorRD reverseFillColor, out List<DrawDataGdi> reversedDrawData)
        {
            reversedDrawData = new List<DrawDataGdi>();
            if (aCoords.Length < 1)
            {
                return null;
            }

            List<DrawDataGdi> ddList = new List<DrawDataGdi>((aCoords.Length - 1) * 2), drDataInversion = new List<DrawDataGdi>((aCoords.Length - 1) * 2);
            var aTriangles = new ElvaRo.RenderingDefinitions.PointFloat[6];
            var aTriangle = new ElvaRo.RenderingDefinitions.PointFloat[3];
            ElvaRo.RenderingDefinitions.PointFloat pointA, pointB, pointC, pointD, pointCross;
            int iSize = aCoords.Length - 1;

            if (makeStencil)
            {
                fillColor = reverseFillColor = RenderingDefinitions.ColorRD.White;
            }

            for (int i = 0; i < iSize; i++)
            {
                //Get highLow data from drawColumns.
                float fStartHighMinY = aCoords[i].fHighMinY;
                float fStartHighMaxY = aCoords[i].fHighMaxY;
                float fStartLowMinY = aCoords[i].fLowMinY;
                float fStartLowMaxY = aCoords[i].fLowMaxY;
                float fEndHighMinY = aCoords[i + 1].fHighMinY;
                float fEndHighMaxY = aCoords[i + 1].fHighMaxY;
                float fEndLowMinY = aCoords[i + 1].fLowMinY;
                float fEndLowMaxY = aCoords[i + 1].fLowMaxY;

                // With a reversed X axis, start and end values are swapped. The X positions are
                // swapped too and each moved half a pixel outward.
                if (xAxisReversed)
                {
                    float tmp;
                    tmp = fStartHighMinY;
                    fStartHighMinY = fEndHighMinY;
                    fEndHighMinY = tmp;
                    tmp = fStartHighMaxY;
                    fStartHighMaxY = fEndHighMaxY;
                    fEndHighMaxY = tmp;
                    tmp = fStartLowMinY;
                    fStartLowMinY = fEndLowMinY;
                    fEndLowMinY = tmp;
                    tmp = fStartLowMaxY;
                    fStartLowMaxY = fEndLowMaxY;
                    fEndLowMaxY = tmp;
                }

                //Pure high and low draw ddata to be drawn.
                float minY = fStartLowMinY, maxY = fStartLowMaxY, minYF = fEndHighMinY, maxYF = fEndHighMaxY;
                if (fStartLowMaxY < minY)
                    minY = fStartLowMaxY;
                if (fStartHighMinY < minY)
                    minY = fStartHighMinY;
                if (fStartHighMaxY < minY)
                    minY = fStartHighMaxY;

                if (fStartLowMinY > maxY)
                    maxY = fStartLowMinY;

                if (maxY < fStartHighMinY)
                    maxY = fStartHighMinY;
                if (maxY < fStartHighMaxY)
                    maxY = fStartHighMaxY;

                if (fEndLowMaxY < minYF)
                    minYF = fEndLowMaxY;
                if (fEndLowMinY < minYF)
                    minYF = fEndLowMinY;
                if (fEndHighMaxY < minYF)
                    minYF = fEndHighMaxY;

                if (fEndLowMinY > maxYF)
                    maxYF = fEndLowMinY;
                if (maxYF < fEndLowMaxY)
                    maxYF = fEndLowMaxY;
                if (maxYF < fEndHighMinY)
                    maxYF = fEndHighMinY;

                float iX = aCoords[i].iX;
                float iXF = aCoords[i + 1].iX;

                if (xAxisReversed)
                {
                    float tmp = iX;
                    iX = iXF - 0.5f;
                    iXF = tmp + 0.5f;
                }

                // Equal column positions would give a zero-width quad, so the end is pushed half a
                // pixel right.
                if (iXF == iX)
                {
                    iXF += 0.5f;
                }
                // The comparison values are truncated to whole pixels, so sub-pixel jitter between
                // high and low does not flip a segment into the other list.
                fStartHighMinY = (int)fStartHighMinY;
                fStartLowMinY = (int)fStartLowMinY;
                fEndLowMinY = (int)fEndLowMinY;
                fEndHighMinY = (int)fEndHighMinY;
                // Same order at both columns: a quad of two triangles from start min/max to end
                // max/min goes entirely to one list.
                if (fStartHighMinY <= fStartLowMinY && fEndHighMinY <= fEndLowMinY)
                {
                    aTriangles[0] = new ElvaRo.RenderingDefinitions.PointFloat(iX, minY);
                    aTriangles[1] = new ElvaRo.RenderingDefinitions.PointFloat(iX, maxY);
                    aTriangles[2] = new ElvaRo.RenderingDefinitions.PointFloat(iXF, maxYF);
                    aTriangles[3] = new ElvaRo.RenderingDefinitions.PointFloat(iX, minY);
                    aTriangles[4] = new ElvaRo.RenderingDefinitions.PointFloat(iXF, maxYF);
                    aTriangles[5] = new ElvaRo.RenderingDefinitions.PointFloat(iXF, minYF);
                    ddList.Add(MakeTriangleDrawData(aTriangles, fillColor, false));
                }
                else if (fStartLowMinY < fStartHighMinY && fEndLowMinY < fEndHighMinY)
                {

                    aTriangles[0] = new ElvaRo.RenderingDefinitions.PointFloat(iX, minY);
                    aTriangles[1] = new ElvaRo.RenderingDefinitions.PointFloat(iX, maxY);
                    aTriangles[2] = new ElvaRo.RenderingDefinitions.PointFloat(iXF, maxYF);
                    aTriangles[3] = new ElvaRo.RenderingDefinitions.PointFloat(iX, minY);
                    aTriangles[4] = new ElvaRo.RenderingDefinitions.PointFloat(iXF, maxYF);
                    aTriangles[5] = new ElvaRo.RenderingDefinitions.PointFloat(iXF, minYF);
                    drDataInversion.Add(MakeTriangleDrawData(aTriangles, reverseFillColor, false));
                }
                else if (fStartHighMinY < fStartLowMinY && fEndLowMinY < fEndHighMinY)
                {
                    pointA = new ElvaRo.RenderingDefinitions.PointFloat(iX, minY);
                    pointB = new ElvaRo.RenderingDefinitions.PointFloat(iX, maxY);
                    pointC = new ElvaRo.RenderingDefinitions.PointFloat(iXF, minYF);
                    pointD = new ElvaRo.RenderingDefinitions.PointFloat(iXF, maxYF);
                    if (!MathRoutines.LineIntersection(pointA, pointD, pointB, pointC, out pointCross))
                    {
                        float fAverageY = (minY + maxY + minYF + maxYF) / 4f;
                        pointCross = new ElvaRo.RenderingDefinitions.PointFloat(iX, fAverageY);
                    }
                    aTriangle[0] = pointA;
                    aTriangle[1] = pointB;
                    aTriangle[2] = pointCross;
                    ddList.Add(MakeTriangleDrawData(aTriangle, fillColor, false));

                    aTriangle[0] = pointCross;
                    aTriangle[1] = pointD;
                    aTriangle[2] = pointC;
                    drDataInversion.Add(MakeTriangleDrawData(aTriangle, reverseFillColor, false));
                }
                else if (fStartHighMinY == fStartLowMinY)
                {
                    pointA.X = iX;
                    pointA.Y = minY;

                    pointC.X = iXF;
                    pointC.Y = minYF;

                    pointD.X = iXF;
                    pointD.Y = maxYF;

                    aTriangle[0] = pointA;
                    aTriangle[1] = pointD;
                    aTriangle[2] = pointC;
                    if (fEndLowMinY < fEndHighMinY)
                    {
                        drDataInversion.Add(MakeTriangleDrawData(aTriangle, reverseFillColor, false));
                    }
                    else
                    {
                        ddList.Add(MakeTriangleDrawData(aTriangle, fillColor, false));
                    }
                }
                else if (fEndHighMinY == fEndLowMinY)
                {
                    pointA.X = iX;
                    pointA.Y = minY;

                    pointB.X = iX;
                    pointB.Y = maxY;

                    pointC.X = iXF;
                    pointC.Y = minYF;

                    aTriangle[0] = pointA;
                    aTriangle[1] = pointB;
                    aTriangle[2] = pointC;
                    if (fStartHighMinY < fStartLowMinY)
                    {
                        ddList.Add(MakeTriangleDrawData(aTriangle, fillColor, false));
                    }
                    else
                    {
                        drDataInversion.Add(MakeTriangleDrawData(aTriangle, reverseFillColor, false));
                    }
                }
                else
                {
                    pointA = new ElvaRo.RenderingDefinitions.PointFloat(iX, minY);
                    pointB = new ElvaRo.RenderingDefinitions.PointFloat(iX, maxY);
                    pointC = new ElvaRo.RenderingDefinitions.PointFloat(iXF, minYF);
                    pointD = new ElvaRo.RenderingDefinitions.PointFloat(iXF, maxYF);
                    if (MathRoutines.LineIntersection(pointA, pointD, pointB, pointC, out pointCross))
                    {
                        aTriangle[0] = pointA;
                        aTriangle[1] = pointB;
                        aTriangle[2] = pointCross;
                        drDataInversion.Add(MakeTriangleDrawData(aTriangle, reverseFillColor, false));

                        aTriangle[0] = pointCross;
                        aTriangle[1] = pointD;
                        aTriangle[2] = pointC;
                        ddList.Add(MakeTriangleDrawData(aTriangle, fillColor, false));
                    }
                    else
                    {
                        aTriangle[0] = pointA;
                        aTriangle[1] = pointB;
                        aTriangle[2] = pointC;
                        drDataInversion.Add(MakeTriangleDrawData(aTriangle, reverseFillColor, false));
                    }
                }
            }
            // reversedDrawData is always non-null: the filled list when any reversed triangle
            // exists, otherwise the empty list created on entry.
            if (0 < drDataInversion.Count)
            {
                reversedDrawData = drDataInversion;
            }
            else
            {
                reversedDrawData.Clear();
            }
            return ddList;
        }

        /// <summary>
        /// Every three points are one triangle filled with a solid brush of color. The data carries
        /// no pen.
        /// </summary>
        internal void MakeTriangleDrawData(ref RenderingEngine.DrawData dd, ElvaRo.RenderingDefinitions.PointFloat[] pf, ColorRD color, bool clockwise)
        {
            DrawDataGdi returnDd = new DrawDataGdi(DrawDataGdi.DDType.TriangleList);
            returnDd.m_brush = new System.Drawing.SolidBrush(color.ToWinFormsColor());
            returnDd.m_pen = null;
            returnDd.AddPoints(pf);
            dd = returnDd;
        }

        internal DrawDataGdi MakeTriangleDrawData(ElvaRo.RenderingDefinitions.PointFloat[] pf, ColorRD color, bool clockwise)
        {
            DrawData dd = null;
            MakeTriangleDrawData(ref dd, pf, color, clockwise);
            return dd as DrawDataGdi;
        }

        /// <summary>
        /// Builds the low and high polylines of an area series, returned as a two-item list [low,
        /// high]. A side that is disabled or has zero width keeps its slot as null, so callers can
        /// index it by position. Returns null when neither side is drawn.
        /// </summary>
        internal List<DrawDataGdi> MakeLineDrawData(RenderingDefinitions.DrawColumnForArea[] aCoords, bool drawMin, bool drawMax, LineStyle lineStyleLow, LineStyle lineStyleHigh)
        {
            if (!drawMin && !drawMax)
                return null;

            int iSize = aCoords.Length * 2;
            List<ElvaRo.RenderingDefinitions.PointFloat> aPointMin = null, aPointMax = null;


            if (drawMin && lineStyleLow != null && 0 < lineStyleLow.m_dWidth)
            {
                aPointMin = new List<RenderingDefinitions.PointFloat>(iSize * 2);
            }
            if (drawMax && lineStyleHigh != null && 0 < lineStyleHigh.m_dWidth)
            {
                aPointMax = new List<RenderingDefinitions.PointFloat>(iSize * 2);
            }
            if (aPointMin == null && aPointMax == null)
            {
                return null;
            }

            // Each column adds its first value, then its min and max when the span within the
            // column is at least 2 pixels, then its last value if it differs from the first. For
            // example, x=10, first 50, min 40, max 60, last 45 gives (10, 50), (10, 40), (10, 60),
            // (10, 45). The high trace's max is pushed down one pixel.
            for (int i = 0; i < aCoords.Length; i++)
            {
                var x = aCoords[i].iX;
                if (aPointMin != null)
                {
                    aPointMin.Add(new ElvaRo.RenderingDefinitions.PointFloat(x, aCoords[i].fFirstLowY));
                    if (2 <= aCoords[i].fLowMaxY - aCoords[i].fLowMinY)
                    {
                        aPointMin.Add(new ElvaRo.RenderingDefinitions.PointFloat(x, aCoords[i].fLowMinY));
                        aPointMin.Add(new ElvaRo.RenderingDefinitions.PointFloat(x, aCoords[i].fLowMaxY));
                    }
                    if (aCoords[i].fLastLowY != aCoords[i].fFirstLowY)
                    {
                        aPointMin.Add(new ElvaRo.RenderingDefinitions.PointFloat(x, aCoords[i].fLastLowY));
                    }
                }
                if (aPointMax != null)
                {
                    aPointMax.Add(new ElvaRo.RenderingDefinitions.PointFloat(x, aCoords[i].fFirstHighY));
                    if (2 <= aCoords[i].fHighMaxY - aCoords[i].fHighMinY)
                    {
                        aPointMax.Add(new ElvaRo.RenderingDefinitions.PointFloat(x, aCoords[i].fHighMinY));
                        aPointMax.Add(new ElvaRo.RenderingDefinitions.PointFloat(x, aCoords[i].fHighMaxY + 1f));
                    }
                    if (aCoords[i].fLastHighY != aCoords[i].fFirstHighY)
                    {
                        aPointMax.Add(new ElvaRo.RenderingDefinitions.PointFloat(x, aCoords[i].fLastHighY));
                    }
                }
            }
            List<DrawDataGdi> returnList = new List<DrawDataGdi>();
            if (aPointMin != null)
            {
                returnList.Add(MakeLineDrawData(aPointMin.ToArray(), false, lineStyleLow, true));
            }
            else
            {
                returnList.Add(null);
            }
            if (aPointMax != null)
            {
                returnList.Add(MakeLineDrawData(aPointMax.ToArray(), false, lineStyleHigh, true));
            }
            else
            {
                returnList.Add(null);
            }

            return returnList;
        }


        /// <summary>
        /// Draws a checkbox (square box with or without checkmark).
        /// Checkbox area doesn't overlap the drawing area.
        /// </summary>
        /// <param name="size">Dimension of checkbox.</param>
        /// <param name="isChecked">Determines whether checkmark is visible.</param>

        internal void DrawCheckBox(int x, int y, int size, int borderWidth, bool isChecked, ElvaRo.RenderingDefinitions.ColorRD colorCheckBox, ElvaRo.RenderingDefinitions.ColorRD colorCheckMark)
        {
            // The frame is 8 triangles, 24 vertices: two each for the top, bottom, left and right
            // bands. The check mark is 4 triangles, 12 vertices.
            int iCheckBoxCount = 6 * 4;

            int iCheckMarkCount = 6 * 2;

            int borderW = borderWidth;
            float thicknessW = size;// drawing area

            float CoordX = x;
            float CoordY = y;

            ElvaRo.RenderingDefinitions.PointFloat[] coord = new ElvaRo.RenderingDefinitions.PointFloat[iCheckBoxCount];
            int iGLI = 0;

            // The bands tile the square without overlap. For example, at (0, 0) with size 10 and
            // border 1: top (0, 0)-(10, 1), bottom (0, 9)-(10, 10), left (0, 1)-(1, 9), right (9,
            // 1)-(10, 9). The interior is not filled.
            coord[iGLI].X = CoordX;
            coord[iGLI++].Y = CoordY;

            coord[iGLI].X = CoordX + thicknessW;
            coord[iGLI++].Y = CoordY + borderW;

            coord[iGLI].X = CoordX;
            coord[iGLI++].Y = CoordY + borderW;

            coord[iGLI].X = CoordX + thicknessW;
            coord[iGLI++].Y = CoordY;

            coord[iGLI].X = CoordX + thicknessW;
            coord[iGLI++].Y = CoordY + borderW;

            coord[iGLI].X = CoordX;
            coord[iGLI++].Y = CoordY;

            coord[iGLI].X = CoordX;
            coord[iGLI++].Y = CoordY + thicknessW - borderW;

            coord[iGLI].X = CoordX + thicknessW;
            coord[iGLI++].Y = CoordY + thicknessW;

            coord[iGLI].X = CoordX;
            coord[iGLI++].Y = CoordY + thicknessW;

            coord[iGLI].X = CoordX + thicknessW;
            coord[iGLI++].Y = CoordY + thicknessW - borderW;

            coord[iGLI].X = CoordX + thicknessW;
            coord[iGLI++].Y = CoordY + thicknessW;

            coord[iGLI].X = CoordX;
            coord[iGLI++].Y = CoordY + thicknessW - borderW;

            coord[iGLI].X = CoordX;
            coord[iGLI++].Y = CoordY + borderW;

            coord[iGLI].X = CoordX + borderW;
            coord[iGLI++].Y = CoordY + borderW;

            coord[iGLI].X = CoordX;
            coord[iGLI++].Y = CoordY + thicknessW - borderW;

            coord[iGLI].X = CoordX + borderW;
            coord[iGLI++].Y = CoordY + borderW;

            coord[iGLI].X = CoordX + borderW;
            coord[iGLI++].Y = CoordY + thicknessW - borderW;

            coord[iGLI].X = CoordX;
            coord[iGLI++].Y = CoordY + thicknessW - borderW;

            coord[iGLI].X = CoordX + thicknessW - borderW;
            coord[iGLI++].Y = CoordY + borderW;

            coord[iGLI].X = CoordX + thicknessW;
            coord[iGLI++].Y = CoordY + borderW;

            coord[iGLI].X = CoordX + thicknessW - borderW;
            coord[iGLI++].Y = CoordY + thicknessW - borderW;

            coord[iGLI].X = CoordX + thicknessW;
            coord[iGLI++].Y = CoordY + borderW;

            coord[iGLI].X = CoordX + thicknessW;
            coord[iGLI++].Y = CoordY + thicknessW - borderW;

            coord[iGLI].X = CoordX + thicknessW - borderW;
            coord[iGLI++].Y = CoordY + thicknessW - borderW;


            DrawWithDrawData(MakeTriangleDrawData(coord, colorCheckBox, true));

            if (isChecked == true)
            {
                iGLI = 0;
                coord = new ElvaRo.RenderingDefinitions.PointFloat[iCheckMarkCount];

                // Check mark vertices are fixed fractions of the box size, so the mark scales with
                // the box and ignores the border width.
                coord[iGLI].X = CoordX + (thicknessW * 0.15f);
                coord[iGLI++].Y = CoordY + (thicknessW * 0.25f);

                coord[iGLI].X = CoordX +(thicknessW * 0.45f);
                coord[iGLI++].Y = CoordY +(thicknessW * 0.55f);

                coord[iGLI].X = CoordX +(thicknessW * 0.45f);
                coord[iGLI++].Y = CoordY +(thicknessW * 0.85f);

                coord[iGLI].X = CoordX +(thicknessW * 0.15f);
                coord[iGLI++].Y = CoordY +(thicknessW * 0.25f);

                coord[iGLI].X = CoordX +(thicknessW * 0.45f);
                coord[iGLI++].Y = CoordY +(thicknessW * 0.85f);

                coord[iGLI].X = CoordX +(thicknessW * 0.15f);
                coord[iGLI++].Y = CoordY +(thicknessW * 0.55f);

                coord[iGLI].X = CoordX +(thicknessW * 0.45f);
                coord[iGLI++].Y = CoordY +(thicknessW * 0.55f);

                coord[iGLI].X = CoordX +(thicknessW * 0.85f);
                coord[iGLI++].Y = CoordY +(thicknessW * 0.10f);

                coord[iGLI].X = CoordX +(thicknessW * 0.45f);
                coord[iGLI++].Y = CoordY +(thicknessW * 0.85f);

                coord[iGLI].X = CoordX +(thicknessW * 0.45f);
                coord[iGLI++].Y = CoordY +(thicknessW * 0.85f);

                coord[iGLI].X = CoordX +(thicknessW * 0.85f);
                coord[iGLI++].Y = CoordY +(thicknessW * 0.10f);

                coord[iGLI].X = CoordX +(thicknessW * 0.85f);
                coord[iGLI++].Y = CoordY +(thicknessW * 0.4f);

                DrawWithDrawData(MakeTriangleDrawData(coord, colorCheckMark, true));
            }
        }



        /// <summary>
        /// Returns a zero rectangle at origin 0,0 for null or empty text, and the measured size
        /// otherwise. MeasureTrailingSpaces makes trailing blanks count. Measuring from a point
        /// means no wrapping width applies. Throws when neither surface exists, so this must not be
        /// called before ReInit or after Flush.
        /// </summary>
        internal RectangleRD MeasureString(string str, ElvaRo.RenderingDefinitions.SharedFont font)
        {
            RectangleRD size = new RectangleRD(0, 0, 0, 0);

            if (str == null || str.Length <= 0)
            {
                return size;
            }

            System.Drawing.Font f = font.ToSystemDrawingFont();
            StringFormat format = StringFormat.GenericTypographic;
            /// We need MeasureTrailingSpaces option for StringFormat as the
            /// default one is "StringFormat.GenericTypographic"
            /// which removes trailing spaces for measurement.
            format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;

            if (null != m_graphics)
            {
                var t = m_graphics.MeasureString(str, f, new PointF(0, 0), format);
                size = new RectangleRD(0, 0, t.Width, t.Height);
            }
            else if (null != m_graphicsSVG)
            {
                var t = m_graphicsSVG.MeasureString(str, f, new PointF(0, 0), format);
                size = new RectangleRD(0, 0, t.Width, t.Height);
            }
            else
            {
                throw new Exception("GDI::MeasureStringAsSizeF() failed: no graphics device");
            }

            return size;
        }

        /// <summary>
        /// Bitmap markers are drawn directly on m_graphics. The transform keeps only its
        /// translation and the rotation is about the point. The image's top-left corner sits at the
        /// point, at the style's bitmap size. Every other shape goes through MakeShapeListDrawData
        /// as a one-point list, drawn and disposed at once.
        /// </summary>
        internal void DrawPointShape(WPF.BindableCharting.MarkerSymbolData pointShape, int x, int y)
        {
            if (Shape.Bitmap == pointShape.m_enumShape)
            {
                System.Drawing.Drawing2D.Matrix MOld = m_graphics.Transform;
                float fOffsetX = m_graphics.Transform.OffsetX;
                float fOffsetY = m_graphics.Transform.OffsetY;
                m_graphics.Transform = new System.Drawing.Drawing2D.Matrix();
                m_graphics.RotateTransform((float)(-pointShape.m_dAngle));
                m_graphics.TranslateTransform(x + fOffsetX, y + fOffsetY, MatrixOrder.Append);
                m_graphics.DrawImage(RenderingEngine.BitmapDataWinForms.GetImage(pointShape.m_bitmapImage), 0, 0, pointShape.m_iBitmapImageWidth, pointShape.m_iBitmapImageHeight);
                m_graphics.Transform = MOld;
            }
            else
            {
                DrawDataGdi dd = MakeShapeListDrawData(new PointFloat[] { new PointFloat(x, y) }, pointShape);
                DrawWithDrawData(dd, true);
            }
        }

        /// <summary>
        /// Create needed line draw data and arrow tip(s) given as parameter.
        /// </summary>
        internal void MakeLineAndArrowTips(ElvaRo.RenderingDefinitions.PointFloat[] coords, LineStyle lineStyle,
            WPF.BindableCharting.ArrowStyle beginArrowTip, WPF.BindableCharting.ArrowStyle endArrowTip,
            out List<DrawDataGdi> ddLineDrawData, out List<DrawDataGdi> ddBeginArrowTip, out List<DrawDataGdi> ddEndArrowTip)
        {
            ddLineDrawData = null;

            ddBeginArrowTip = null;
            ddEndArrowTip = null;

            if (coords == null || coords.Length < 2 || lineStyle == null)
            {
                return;
            }

            int nCoords = coords.Length;
            PointFloat beginC = new ElvaRo.RenderingDefinitions.PointFloat(coords[0].X, coords[0].Y);
            PointFloat endC = new ElvaRo.RenderingDefinitions.PointFloat(coords[nCoords - 1].X, coords[nCoords - 1].Y);

            ColorRD color = lineStyle.m_color;


            if (beginArrowTip == WPF.BindableCharting.ArrowStyle.Arrow || beginArrowTip == WPF.BindableCharting.ArrowStyle.Caliper)
            {
                // Tip width is three line widths and height is width·√3/2, which makes the
                // triangle equilateral. For example, line width 2 gives width 6 and height about
                // 5.196.
                float width = (float)(lineStyle.m_dWidth * 3);
                float height = (float)(Math.Sqrt(width * width - width / 2 * width / 2));//60 degree angles

                PointFloat tmp;
                PointFloat p0 = new PointFloat(coords[0].X, coords[0].Y), p1 = new PointFloat(coords[1].X, coords[1].Y);

                // The start point is replaced only when SolvePointBetweenPoints succeeds.
                // Otherwise no tip is made and the line keeps its original start.
                if (WPF.BindableCharting.ChartTools.SolvePointBetweenPoints(p0, p1, height, out tmp))
                {
                    beginC = tmp;

                    PointFloat[] tips = new PointFloat[3];
                    tips[0].X = 0;
                    tips[0].Y = 0;

                    var angle = MathRoutines.CalcAngleOfLineVectorFloat(p0, p1);
                    // The tip has its apex at the origin and its base at y = height. It is rotated
                    // by the line angle minus 90 degrees, then translated to the line's first
                    // coordinate.
                    System.Drawing.Drawing2D.Matrix M = new System.Drawing.Drawing2D.Matrix();
                    M.Rotate((float)MathRoutines.RadiansAsDegrees(angle) - 90);
                    M.Translate(coords[0].X, coords[0].Y, MatrixOrder.Append);

                    tips[1].X = width / 2.0f;
                    tips[1].Y = height;
                    tips[2].X = -width / 2.0f;
                    tips[2].Y = height;

                    System.Drawing.PointF[] aF = new PointF[3];
                    aF[0].X = tips[0].X;
                    aF[0].Y = tips[0].X;
                    aF[1].X = tips[1].X;
                    aF[1].Y = tips[1].Y;
                    aF[2].X = tips[2].X;
                    aF[2].Y = tips[2].Y;
                    M.TransformPoints(aF);

                    PointFloat[] triangleIndices = new ElvaRo.RenderingDefinitions.PointFloat[3];
                    triangleIndices[0] = new ElvaRo.RenderingDefinitions.PointFloat(aF[0].X, aF[0].Y);
                    triangleIndices[1] = new ElvaRo.RenderingDefinitions.PointFloat(aF[1].X, aF[1].Y);
                    triangleIndices[2] = new ElvaRo.RenderingDefinitions.PointFloat(aF[2].X, aF[2].Y);
                    ddBeginArrowTip = new List<DrawDataGdi>();
                    ddBeginArrowTip.Add(MakeTriangleDrawData(triangleIndices, color, false));

                    // Caliper adds a bar 1 pixel thick and as long as the tip width, rotated to
                    // match the line and placed at the end point.
                    if (beginArrowTip == WPF.BindableCharting.ArrowStyle.Caliper)
                    {
                        WPF.BindableCharting.MarkerSymbolData pointStyle = new WPF.BindableCharting.MarkerSymbolData();
                        pointStyle.m_bAntialiasing = false;
                        pointStyle.m_bitmapImage = null;
                        pointStyle.m_iBitmapAlphaLevel = 255;
                        pointStyle.m_bUseImageSize = false;
                        pointStyle.m_color1 = lineStyle.m_color;
                        pointStyle.m_color2 = lineStyle.m_color;
                        pointStyle.m_color3 = lineStyle.m_color;
                        pointStyle.m_colorBorder = lineStyle.m_color;
                        pointStyle.m_enumGradientFill = GradientFillPoint.Solid;
                        pointStyle.m_enumLinearGradientDirection = Direction.None;
                        pointStyle.m_enumShape = Shape.Rectangle;
                        pointStyle.m_dAngle = (float)MathRoutines.RadiansAsDegrees(-angle);
                        pointStyle.m_dBodyThickness = 1.0;
                        pointStyle.m_dBorderWidth = 0.0;
                        pointStyle.m_dHeight = width;
                        pointStyle.m_dWidth = 1.0;
                        ddBeginArrowTip.Add(MakeShapeListDrawData(new PointFloat[] { coords[0] }, pointStyle));

                    }
                }
            }
            else if (beginArrowTip == WPF.BindableCharting.ArrowStyle.Circle)
            {
                WPF.BindableCharting.MarkerSymbolData pointStyle = new WPF.BindableCharting.MarkerSymbolData();
                pointStyle.m_bAntialiasing = false;
                pointStyle.m_bitmapImage = null;
                pointStyle.m_iBitmapAlphaLevel = 255;
                pointStyle.m_bUseImageSize = false;
                pointStyle.m_color1 = lineStyle.m_color;
                pointStyle.m_color2 = lineStyle.m_color;
                pointStyle.m_color3 = lineStyle.m_color;
                pointStyle.m_colorBorder = lineStyle.m_color;
                pointStyle.m_enumGradientFill = GradientFillPoint.Solid;
                pointStyle.m_enumLinearGradientDirection = Direction.None;
                pointStyle.m_enumShape = Shape.Circle;
                pointStyle.m_dAngle = 0;
                pointStyle.m_dBodyThickness = 1.0;
                pointStyle.m_dBorderWidth = 0.0;
                pointStyle.m_dHeight = lineStyle.m_dWidth * 3;
                pointStyle.m_dWidth = lineStyle.m_dWidth * 3;
                ddBeginArrowTip = new List<DrawDataGdi>();
                ddBeginArrowTip.Add(MakeShapeListDrawData(new PointFloat[] { coords[0] }, pointStyle));
            }
            else if (beginArrowTip == WPF.BindableCharting.ArrowStyle.Square)
            {
                WPF.BindableCharting.MarkerSymbolData pointStyle = new WPF.BindableCharting.MarkerSymbolData();
                pointStyle.m_bAntialiasing = false;
                pointStyle.m_bitmapImage = null;
                pointStyle.m_iBitmapAlphaLevel = 255;
                pointStyle.m_bUseImageSize = false;
                pointStyle.m_color1 = lineStyle.m_color;
                pointStyle.m_color2 = lineStyle.m_color;
                pointStyle.m_color3 = lineStyle.m_color;
                pointStyle.m_colorBorder = lineStyle.m_color;
                pointStyle.m_enumGradientFill = GradientFillPoint.Solid;
                pointStyle.m_enumLinearGradientDirection = Direction.None;
                pointStyle.m_enumShape = Shape.Rectangle;
                pointStyle.m_dAngle = 0;
                pointStyle.m_dBodyThickness = 1.0;
                pointStyle.m_dBorderWidth = 0.0;
                pointStyle.m_dHeight = lineStyle.m_dWidth * 3;
                pointStyle.m_dWidth = lineStyle.m_dWidth * 3;
                ddBeginArrowTip = new List<DrawDataGdi>();
                ddBeginArrowTip.Add(MakeShapeListDrawData(new PointFloat[] { coords[0] }, pointStyle));
            }

            // End tips mirror the start logic, using the last two coordinates with the direction
            // taken from the end back toward the line. The caliper bar is turned a further 180
            // degrees.
            if (endArrowTip == WPF.BindableCharting.ArrowStyle.Arrow || endArrowTip == WPF.BindableCharting.ArrowStyle.Caliper)
            {
                float width = (float)(lineStyle.m_dWidth * 3);
                float height = (float)(Math.Sqrt(width * width - width / 2 * width / 2));//60 degree angles

                PointFloat tmp;

                PointFloat p0 = new PointFloat(coords[nCoords - 1].X, coords[nCoords - 1].Y), p1 = new PointFloat(coords[nCoords - 2].X, coords[nCoords - 2].Y);

                if (WPF.BindableCharting.ChartTools.SolvePointBetweenPoints(p0, p1, height, out tmp))
                {
                    endC = new ElvaRo.RenderingDefinitions.PointFloat(tmp.X, tmp.Y);

                    WPF.BindableCharting.PointFloat[] tips = new WPF.BindableCharting.PointFloat[3];
                    tips[0].X = 0;
                    tips[0].Y = 0;

                    var angle = MathRoutines.CalcAngleOfLineVectorFloat(p0, p1);
                    System.Drawing.Drawing2D.Matrix M = new System.Drawing.Drawing2D.Matrix();
                    M.Rotate((float)MathRoutines.RadiansAsDegrees(angle) - 90);
                    M.Translate(coords[nCoords - 1].X, coords[nCoords - 1].Y, MatrixOrder.Append);

                    tips[1].X = width / 2.0f;
                    tips[1].Y = height;
                    tips[2].X = -width / 2.0f;
                    tips[2].Y = height;

                    System.Drawing.PointF[] aF = new PointF[3];
                    aF[0].X = tips[0].X;
                    aF[0].Y = tips[0].X;
                    aF[1].X = tips[1].X;
                    aF[1].Y = tips[1].Y;
                    aF[2].X = tips[2].X;
                    aF[2].Y = tips[2].Y;
                    M.TransformPoints(aF);

                    PointFloat[] triangleIndices = new ElvaRo.RenderingDefinitions.PointFloat[3];
                    triangleIndices[0] = new ElvaRo.RenderingDefinitions.PointFloat(aF[0].X, aF[0].Y);
                    triangleIndices[1] = new ElvaRo.RenderingDefinitions.PointFloat(aF[1].X, aF[1].Y);
                    triangleIndices[2] = new ElvaRo.RenderingDefinitions.PointFloat(aF[2].X, aF[2].Y);
                    ddEndArrowTip = new List<DrawDataGdi>();
                    ddEndArrowTip.Add(MakeTriangleDrawData(triangleIndices, color, false));
                    if (endArrowTip == WPF.BindableCharting.ArrowStyle.Caliper)
                    {
                        WPF.BindableCharting.MarkerSymbolData pointStyle = new WPF.BindableCharting.MarkerSymbolData();
                        pointStyle.m_bAntialiasing = false;
                        pointStyle.m_bitmapImage = null;
                        pointStyle.m_iBitmapAlphaLevel = 255;
                        pointStyle.m_bUseImageSize = false;
                        pointStyle.m_color1 = lineStyle.m_color;
                        pointStyle.m_color2 = lineStyle.m_color;
                        pointStyle.m_color3 = lineStyle.m_color;
                        pointStyle.m_colorBorder = lineStyle.m_color;
                        pointStyle.m_enumGradientFill = GradientFillPoint.Solid;
                        pointStyle.m_enumLinearGradientDirection = Direction.None;
                        pointStyle.m_enumShape = Shape.Rectangle;
                        pointStyle.m_dAngle = MathRoutines.RadiansAsDegrees(-angle) + 180;
                        pointStyle.m_dBodyThickness = 1.0;
                        pointStyle.m_dBorderWidth = 0.0;
                        pointStyle.m_dHeight = width;
                        pointStyle.m_dWidth = 1.0;
                        ddEndArrowTip.Add(MakeShapeListDrawData(new PointFloat[] { coords[nCoords - 1] }, pointStyle));
                    }
                }
            }
            else if (endArrowTip == WPF.BindableCharting.ArrowStyle.Circle)
            {
                WPF.BindableCharting.MarkerSymbolData ps = new WPF.BindableCharting.MarkerSymbolData(lineStyle.m_color, GradientFillPoint.Solid, Shape.Circle, lineStyle.m_dWidth * 3, lineStyle.m_dWidth * 3);
                ddEndArrowTip = new List<DrawDataGdi>();
                ddEndArrowTip.Add(MakeShapeListDrawData(new PointFloat[] { coords[nCoords - 1] }, ps));

            }
            else if (endArrowTip == WPF.BindableCharting.ArrowStyle.Square)
            {
                WPF.BindableCharting.MarkerSymbolData ps = new WPF.BindableCharting.MarkerSymbolData(lineStyle.m_color, GradientFillPoint.Solid, Shape.Rectangle, lineStyle.m_dWidth * 3, lineStyle.m_dWidth * 3);
                ddEndArrowTip = new List<DrawDataGdi>();
                ddEndArrowTip.Add(MakeShapeListDrawData(new PointFloat[] { coords[nCoords - 1] }, ps));
            }

            //Recreate linedrawdata!
            coords[0].X = beginC.X;
            coords[0].Y = beginC.Y;

            coords[nCoords - 1].X = endC.X;
            coords[nCoords - 1].Y = endC.Y;

            // The line is built from the possibly shortened coordinates, with round caps.
            ddLineDrawData = new List<DrawDataGdi>();
            ddLineDrawData.Add(MakeLineDrawData(coords, false, lineStyle, true));
        }

        /// <summary>
        /// Draw textured rectangle. Position is the axis intersection.
        /// </summary>
        internal void DrawRotatedTexturedRect(PointFloat anchor, ElvaRo.RenderingDefinitions.PointFloat location,
            ElvaRo.RenderingDefinitions.SizeFloat size, WPF.BindableCharting.BitmapFill bitmapFill, double angle, float borderInset)
        {
            if (bitmapFill.m_image == null || m_dc == null || m_chart == null) return;
            if (m_dc.m_destination == InternalEnums.Destination.FileSVG && !m_chart.m_bAllowBitmapSaveOnSVG) return;

            float Width = size.Width;
            float Height = size.Height;
            float imgWidth = bitmapFill.m_image.PixelWidth;
            float imgHeight = bitmapFill.m_image.PixelHeight;
            int tileCount = 0;
            if (borderInset < 0)
            {
                borderInset = 0;
            }

            switch (bitmapFill.m_enumLayout)
            {
                // Center draws at the image's own size when it fits and scales it down to the box
                // when it is larger. For example, a 300x50 image in a 200x100 box is drawn 200x50.
                // The transform keeps only its translation, the rotation is about location, and
                // the previous transform is restored.
                case WPF.BindableCharting.BitmapFillLayout.Center:
                    {
                        float drawWidth = Math.Min(imgWidth, Width);
                        float drawHeight = Math.Min(imgHeight, Height);

                        float CoordX = -anchor.X * drawWidth + borderInset;
                        float CoordY = -anchor.Y * drawHeight + borderInset;

                        if (m_destination == InternalEnums.Destination.FileSVG)
                        {
                            var MSVGOld = m_graphicsSVG.Transform;
                            float fOffsetX = m_graphicsSVG.Transform.OffsetX;
                            float fOffsetY = m_graphicsSVG.Transform.OffsetY;
                            m_graphicsSVG.Transform = new System.Drawing.Drawing2D.Matrix();
                            m_graphicsSVG.RotateTransform((float)(-angle));
                            m_graphicsSVG.TranslateTransform(location.X + fOffsetX, location.Y + fOffsetY, MatrixOrder.Append);
                            m_graphicsSVG.DrawImage(bitmapFill.m_image.FromPublicImage(), CoordX, CoordY, drawWidth, drawHeight);
                            m_graphicsSVG.Transform = MSVGOld;
                        }
                        else
                        {
                            var MOld = m_graphics.Transform;
                            float fOffsetX = m_graphics.Transform.OffsetX;
                            float fOffsetY = m_graphics.Transform.OffsetY;
                            m_graphics.Transform = new System.Drawing.Drawing2D.Matrix();
                            m_graphics.RotateTransform((float)(-angle));
                            m_graphics.TranslateTransform(location.X + fOffsetX, location.Y + fOffsetY, MatrixOrder.Append);
                            m_graphics.DrawImage(bitmapFill.m_image.FromPublicImage(), CoordX, CoordY, drawWidth, drawHeight);
                            m_graphics.Transform = MOld;
                        }
                    }
                    break;

                // Stretch scales the whole image to the box. When the image is smaller on either
                // axis, a scale transform of box over image is applied and the image drawn at its
                // own size. For example, 50x20 into 100x40 scales by 2 and 2. Because the scale is
                // prepended, the anchor offset is scaled as well.
                case WPF.BindableCharting.BitmapFillLayout.Stretch:

                    {
                        float drawWidth2 = Math.Min(imgWidth, Width);
                        float drawHeight2 = Math.Min(imgHeight, Height);

                        float CoordX2 = -anchor.X * drawWidth2 + borderInset;
                        float CoordY2 = -anchor.Y * drawHeight2 + borderInset;

                        if (m_destination == InternalEnums.Destination.FileSVG)
                        {
                            var MSVGOld = m_graphicsSVG.Transform;
                            float fOffsetX = m_graphicsSVG.Transform.OffsetX;
                            float fOffsetY = m_graphicsSVG.Transform.OffsetY;
                            m_graphicsSVG.Transform = new Matrix();
                            m_graphicsSVG.RotateTransform((float)(-angle));
                            m_graphicsSVG.TranslateTransform(location.X + fOffsetX, location.Y + fOffsetY, System.Drawing.Drawing2D.MatrixOrder.Append);
                            if (imgHeight < Height
                                || imgWidth < Width)
                            {
                                m_graphicsSVG.ScaleTransform(Width / imgWidth, Height / imgHeight);
                                m_graphicsSVG.DrawImage(bitmapFill.m_image.FromPublicImage(), CoordX2, CoordY2, imgWidth, imgHeight);
                            }
                            else
                            {
                                m_graphicsSVG.DrawImage(bitmapFill.m_image.FromPublicImage(), CoordX2, CoordY2, Width, Height);
                            }
                            m_graphicsSVG.Transform = MSVGOld;
                        }
                        else
                        {
                            var MOld = m_graphics.Transform;
                            float fOffsetX = m_graphics.Transform.OffsetX;
                            float fOffsetY = m_graphics.Transform.OffsetY;
                            m_graphics.Transform = new Matrix();
                            m_graphics.RotateTransform((float)(-angle));
                            m_graphics.TranslateTransform(location.X + fOffsetX, location.Y + fOffsetY, System.Drawing.Drawing2D.MatrixOrder.Append);
                            if (imgHeight < Height
                                || imgWidth < Width)
                            {
                                m_graphics.ScaleTransform(Width / imgWidth, Height / imgHeight);
                                m_graphics.DrawImage(bitmapFill.m_image.FromPublicImage(), CoordX2, CoordY2, imgWidth, imgHeight);
                            }
                            else
                            {
                                m_graphics.DrawImage(bitmapFill.m_image.FromPublicImage(), CoordX2, CoordY2, Width, Height);
                            }
                            m_graphics.Transform = MOld;
                        }
                    }
                    break;

                // Tiles are laid out in a grid of ceil(box / image) cells. For example, a 250-wide
                // box with 100-pixel tiles needs 3 columns, so the last column runs past the box.
                // Tiles are anchored at -anchor × box size, and the border inset is not applied in
                // this layout.
                case WPF.BindableCharting.BitmapFillLayout.Tile:
                    {
                        int tileColumns = 1;
                        // When rotated, tile spacing shrinks by half a pixel and the drawn tile
                        // size later grows by one. Neighbouring tiles then overlap by one pixel.
                        if (angle != 0)
                        {
                            imgWidth -= 0.5f;
                            imgHeight -= 0.5f;
                        }
                        if (imgWidth > 0)
                        {
                            tileColumns = (int)Math.Ceiling((double)Width / imgWidth);
                        }
                        int tileRows = 1;
                        if (imgHeight > 0)
                        {
                            tileRows = (int)Math.Ceiling((double)Height / imgHeight);
                        }
                        tileCount = tileRows * tileColumns * 2;

                        int insetX = 0;
                        int insetY = 0;
                        int tileCountOutCount = tileColumns * tileRows;
                        System.Drawing.PointF[] aGDICoord = new System.Drawing.PointF[tileCountOutCount];
                        int iGLI = 0;

                        // Gather the coordinates where the tiles are drawn.
                        float CoordX = -anchor.X * Width + insetX;
                        float CoordY = -anchor.Y * Height + insetY;
                        if (0 < tileCount)
                        {
                            float VtxX = 0;
                            float VtxY = 0;
                            for (int col = 0; col < tileColumns; col++)
                            {
                                for (int row = 0; row < tileRows; row++)
                                {
                                    VtxX = (CoordX + (imgWidth * col));
                                    VtxY = (CoordY + (imgHeight * row));
                                    aGDICoord[iGLI].X = VtxX;
                                    aGDICoord[iGLI++].Y = VtxY;
                                }
                            }
                            {
                                if (angle != 0)
                                {
                                    // Ugly, but we need this.
                                    imgWidth++;
                                    imgHeight++;
                                }
                                if (m_destination == InternalEnums.Destination.FileSVG)
                                {
                                    var MSVGOld = m_graphicsSVG.Transform;
                                    float fOffsetX = m_graphicsSVG.Transform.OffsetX;
                                    float fOffsetY = m_graphicsSVG.Transform.OffsetY;
                                    m_graphicsSVG.Transform = new System.Drawing.Drawing2D.Matrix();
                                    m_graphicsSVG.RotateTransform((float)(-angle));
                                    m_graphicsSVG.TranslateTransform(location.X + fOffsetX, location.Y + fOffsetY, MatrixOrder.Append);
                                    for (int i = 0; i < tileCountOutCount; i++)
                                    {
                                        float ofs1 = aGDICoord[i].X;
                                        float ofs2 = aGDICoord[i].Y;
                                        m_graphicsSVG.DrawImage(bitmapFill.m_image.FromPublicImage(), ofs1, ofs2, imgWidth, imgHeight);
                                    }
                                    m_graphicsSVG.Transform = MSVGOld;
                                }
                                else
                                {
                                    Matrix MOld = m_graphics.Transform;
                                    float fOffsetX = m_graphics.Transform.OffsetX;
                                    float fOffsetY = m_graphics.Transform.OffsetY;
                                    m_graphics.Transform = new System.Drawing.Drawing2D.Matrix();
                                    m_graphics.RotateTransform((float)(-angle));
                                    m_graphics.TranslateTransform(location.X + fOffsetX, location.Y + fOffsetY, MatrixOrder.Append);
                                    for (int i = 0; i < tileCountOutCount; i++)
                                    {
                                        float ofs1 = aGDICoord[i].X;
                                        float ofs2 = aGDICoord[i].Y;
                                        m_graphics.DrawImage(bitmapFill.m_image.FromPublicImage(), ofs1, ofs2, imgWidth, imgHeight);
                                    }
                                    m_graphics.Transform = MOld;
                                }
                            }
                        }
                    }
                    break;

                // Fit crops the image to the box's aspect ratio before drawing. The crop rectangle
                // comes from UpdateTextureCoordinatesForFit in pixel units, and the cropped part
                // is drawn into the Width x Height box. The converted image is disposed at the
                // end.
                case WPF.BindableCharting.BitmapFillLayout.Fit:
                    {
                        float drawWidth2 = Math.Min(imgWidth, Width);
                        float drawHeight2 = Math.Min(imgHeight, Height);

                        float CoordX2 = -anchor.X * drawWidth2 + borderInset;
                        float CoordY2 = -anchor.Y * drawHeight2 + borderInset;

                        float left = 0.0f;
                        float top = 0.0f;
                        float right = 1.0f;
                        float bottom = 1.0f;
                        UpdateTextureCoordinatesForFit(Width, Height, ref left, ref top, ref right, ref bottom, imgWidth, imgHeight);

                        System.Drawing.RectangleF TextCoord = new System.Drawing.RectangleF((float)(left * imgWidth), (float)(top * imgHeight), (float)((right - left) * imgWidth), (float)((bottom - top) * imgHeight));

                        var Image = bitmapFill.m_image.FromPublicImage();
                        if (m_destination == InternalEnums.Destination.FileSVG)
                        {
                            var MSVGOld = m_graphicsSVG.Transform;
                            float fOffsetX = m_graphicsSVG.Transform.OffsetX;
                            float fOffsetY = m_graphicsSVG.Transform.OffsetY;
                            m_graphicsSVG.Transform = new Matrix();
                            m_graphicsSVG.RotateTransform((float)(-angle));
                            m_graphicsSVG.TranslateTransform(location.X + fOffsetX, location.Y + fOffsetY, MatrixOrder.Append);
                            if (imgHeight < Height && imgWidth < Width)
                            {
                                m_graphicsSVG.ScaleTransform(Width / imgWidth, Height / imgHeight);
                                TextCoord.Width *= Width / imgWidth;
                                TextCoord.Height *= Height / imgHeight;
                                m_graphicsSVG.DrawImage(Image, new System.Drawing.RectangleF(CoordX2, CoordY2, Width, Height), TextCoord, GraphicsUnit.Pixel);
                            }
                            else if (imgHeight < Height)
                            {
                                m_graphicsSVG.ScaleTransform(1, Height / imgHeight);
                                TextCoord.Height *= Height / imgHeight;
                                m_graphicsSVG.DrawImage(Image, new System.Drawing.RectangleF(CoordX2, CoordY2, Width, Height), TextCoord, GraphicsUnit.Pixel);
                            }
                            else if (imgWidth < Width)
                            {
                                m_graphicsSVG.ScaleTransform(Width / imgWidth, 1);
                                TextCoord.Width *= Width / imgWidth;
                                m_graphicsSVG.DrawImage(Image, new System.Drawing.RectangleF(CoordX2, CoordY2, Width, Height), TextCoord, GraphicsUnit.Pixel);
                            }
                            else
                            {
                                m_graphicsSVG.DrawImage(Image, new System.Drawing.RectangleF(CoordX2, CoordY2, Width, Height), TextCoord, GraphicsUnit.Pixel);
                            }
                            m_graphicsSVG.Transform = MSVGOld;
                        }
                        else
                        {
                            var MOld = m_graphics.Transform;
                            float fOffsetX = m_graphics.Transform.OffsetX;
                            float fOffsetY = m_graphics.Transform.OffsetY;
                            m_graphics.Transform = new Matrix();
                            m_graphics.RotateTransform((float)(-angle));
                            m_graphics.TranslateTransform(location.X + fOffsetX, location.Y + fOffsetY, MatrixOrder.Append);
                            if (imgHeight < Height && imgWidth < Width)
                            {
                                m_graphics.ScaleTransform(Width / imgWidth, Height / imgHeight);
                                TextCoord.Width *= Width / imgWidth;
                                TextCoord.Height *= Height / imgHeight;
                                m_graphics.DrawImage(Image, new System.Drawing.RectangleF(CoordX2, CoordY2, Width, Height), TextCoord, GraphicsUnit.Pixel);
                            }
                            else if (imgHeight < Height)
                            {
                                m_graphics.ScaleTransform(1, Height / imgHeight);
                                TextCoord.Height *= Height / imgHeight;
                                m_graphics.DrawImage(Image, new System.Drawing.RectangleF(CoordX2, CoordY2, Width, Height), TextCoord, GraphicsUnit.Pixel);
                            }
                            else if (imgWidth < Width)
                            {
                                m_graphics.ScaleTransform(Width / imgWidth, 1);
                                TextCoord.Width *= Width / imgWidth;
                                m_graphics.DrawImage(Image, new System.Drawing.RectangleF(CoordX2, CoordY2, Width, Height), TextCoord, GraphicsUnit.Pixel);
                            }
                            else
                            {
                                m_graphics.DrawImage(Image, new System.Drawing.RectangleF(CoordX2, CoordY2, Width, Height), TextCoord, GraphicsUnit.Pixel);
                            }
                            m_graphics.Transform = MOld;
                        }
                        Image.Dispose();
                    }
                    break;
            }
        }

        /// <summary>
        /// Narrows texture coordinates on one axis so the image keeps its aspect ratio while
        /// covering the box. The excess is cropped equally from both sides. For example, a 200x100
        /// box (aspect 2) with a square image gives newHeight 200 and borderY (200-100)/200/2 =
        /// 0.25, so V runs 0.25..0.75. Only the cropped axis's pair of references is written.
        /// </summary>
        protected static void UpdateTextureCoordinatesForFit(float fW, float fH, ref float fUTL, ref float fVTL, ref float fUBR, ref float fVBR, float fImageWidth, float fImageHeight)
        {
            float fImageAspect = fImageWidth / fImageHeight;
            float fAspect = fW / fH;
            if (fImageAspect < fAspect)
            {
                float newHeight = fW / fImageAspect;
                float borderY = (newHeight - fH) / newHeight / 2.0f;

                fVTL = borderY;
                fVBR = 1.0f - borderY;
            }
            else
            {
                float newWidth = fH * fImageAspect;
                float borderX = (newWidth - fW) / newWidth / 2.0f;

                fUTL = borderX;
                fUBR = 1.0f - borderX;
            }
        }



        /// <summary>
        /// Create a list of rectangles representing a series of colorful rectangles.
        /// </summary>
        internal DrawDataGdi MakeMultiColorRectListDrawData(RenderingDefinitions.PointFloat[] centerPoints, WPF.BindableCharting.PointShapeStyle pointShapeStyle, int[] primaryColors)
        {
            ElvaRo.RenderingDefinitions.PointFloat[] aDots = null;
            ColorRD[] aColors = null;

            int centerPointCount = centerPoints.Length;
            int vertexCount = 4;

            DrawDataGdi drawData = new DrawDataGdi(DrawDataGdi.DDType.TriangleList);
            PointFloat[] pointCache = new PointFloat[vertexCount];

            float width = (float)(pointShapeStyle.m_dWidth / 2);
            float height = (float)(pointShapeStyle.m_dHeight / 2);

            pointCache[0].X = width;
            pointCache[0].Y = -height;
            pointCache[1].X = width;
            pointCache[1].Y = height;
            pointCache[2].X = -width;
            pointCache[2].Y = height;
            pointCache[3].X = -width;
            pointCache[3].Y = -height;

            for (int i = 0; i < vertexCount; i++)
            {
                pointCache[i] = MathRoutines.Rotate(pointCache[i], -pointShapeStyle.m_dAngle);
            }

            // For solid, linear or single-colour styles, each quad is two triangles, (3, 0, 2) and
            // (0, 1, 2), meeting along the diagonal from corner 0 to corner 2.
            if (pointShapeStyle.m_enumGradientFill == GradientFillPoint.Linear ||
                pointShapeStyle.m_enumGradientFill == GradientFillPoint.Solid ||
                pointShapeStyle.m_color1 == pointShapeStyle.m_color2)
            {
                // Upper triangle, with no gradient (i.e. no inner transparent parts).
                float leftX_1 = pointCache[3].X;
                float topX_1 = pointCache[0].X;
                float rightX_1 = pointCache[2].X;
                float leftY_1 = pointCache[3].Y;
                float topY_1 = pointCache[0].Y;
                float rightY_1 = pointCache[2].Y;

                // Lower triangle, with no gradient (i.e. no inner transparent parts).
                float leftX_2 = pointCache[0].X;
                float bottomX_2 = pointCache[1].X;
                float rightX_2 = pointCache[2].X;
                float leftY_2 = pointCache[0].Y;
                float bottomY_2 = pointCache[1].Y;
                float rightY_2 = pointCache[2].Y;

                int verticesPerTriangle = 2;/// 2 triangles = rectangle.
                int verticesPerSquare = 2/*triangles*/ * 3/*vertices*/;
                aDots = new RenderingDefinitions.PointFloat[centerPoints.Length * verticesPerTriangle * verticesPerSquare];
                aColors = new ColorRD[aDots.Length];
                int iVC = 0;

                int shadowDarkening = pointShapeStyle.m_color2.ToArgb();
                int color;

                for (int i = 0; i < centerPointCount; i++)
                {

                    color = primaryColors[i];

                    if ((pointShapeStyle.m_enumGradientFill == GradientFillPoint.Linear && (pointShapeStyle.m_enumLinearGradientDirection == Direction.None))
                        || pointShapeStyle.m_enumGradientFill == GradientFillPoint.Solid)
                    {
                        shadowDarkening = color;
                    }
                    aDots[iVC].X = centerPoints[i].X + leftX_1;
                    aDots[iVC].Y = centerPoints[i].Y + leftY_1;
                    iVC++;

                    aDots[iVC].X = centerPoints[i].X + topX_1;
                    aDots[iVC].Y = centerPoints[i].Y + topY_1;
                    iVC++;

                    aDots[iVC].X = centerPoints[i].X + rightX_1;
                    aDots[iVC].Y = centerPoints[i].Y + rightY_1;
                    iVC++;

                    aDots[iVC].X = centerPoints[i].X + leftX_2;
                    aDots[iVC].Y = centerPoints[i].Y + leftY_2;
                    iVC++;

                    aDots[iVC].X = centerPoints[i].X + bottomX_2;
                    aDots[iVC].Y = centerPoints[i].Y + bottomY_2;
                    iVC++;

                    aDots[iVC].X = centerPoints[i].X + rightX_2;
                    aDots[iVC].Y = centerPoints[i].Y + rightY_2;
                    iVC++;

                    for (int k = iVC - verticesPerSquare; k < iVC; k++)
                    {
                        aColors[k] = ColorRD.FromArgb(color);
                    }
                }
            }
            else
            {
                // Otherwise each quad is a fan of four triangles from the centre to each edge, 12
                // vertices per centre, all in the point's colour.
                aDots = new RenderingDefinitions.PointFloat[centerPointCount * vertexCount * 3];
                aColors = new ColorRD[aDots.Length];
                int iVC = 0;
                int color;
                for (int i = 0; i < centerPointCount; i++)
                {
                    color = primaryColors[i];

                    for (int j = 0; j < vertexCount; j++)
                    {
                        aDots[iVC].X = centerPoints[i].X;
                        aDots[iVC].Y = centerPoints[i].Y;
                        iVC++;

                        aDots[iVC].X = centerPoints[i].X + pointCache[j].X;
                        aDots[iVC].Y = centerPoints[i].Y + pointCache[j].Y;
                        iVC++;

                        int nextIndex = j + 1;
                        if (j == vertexCount - 1)
                        {
                            nextIndex = 0;
                        }
                        aDots[iVC].X = centerPoints[i].X + pointCache[nextIndex].X;
                        aDots[iVC].Y = centerPoints[i].Y + pointCache[nextIndex].Y;
                        iVC++;

                        for (int k = iVC - 3; k < iVC; k++)
                        {
                            aColors[k] = ColorRD.FromArgb(color);
                        }
                    }
                }
            }
            drawData.AddPoints(aDots, aColors);
            return drawData;
        }

        /// <summary>
        /// Make the point drawdata, return the drawdata itself.
        /// </summary>
        internal DrawDataGdi MakePointDrawData(ElvaRo.RenderingDefinitions.PointFloat[] points, ColorRD[] pointColors)
        {
            DrawDataGdi drawData = new DrawDataGdi(DrawDataGdi.DDType.PointsColored);

            if (points != null)
            {
                drawData.AddPoints(points, pointColors);
            }
            return drawData;
        }



        /// <summary>
        /// Create a line drawdata for a legend icon.
        /// </summary>
        internal DrawDataGdi MakeLegendIconLineDrawData(int iconWidth, ElvaRo.RenderingDefinitions.PointFloat[] points, LineStyle lineStyle)
        {
            if (points == null || points.Length < 2)
                return null;

            DrawDataGdi drawData = new DrawDataGdi(DrawDataGdi.DDType.LineStrip);
            drawData.m_pen = new System.Drawing.Pen(lineStyle.m_color.ToWinFormsColor());
            drawData.m_pen.Width = 2;
            drawData.m_pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;

            drawData.m_pen.EndCap = System.Drawing.Drawing2D.LineCap.Flat;
            drawData.m_pen.StartCap = System.Drawing.Drawing2D.LineCap.Flat;
            drawData.m_pen.LineJoin = System.Drawing.Drawing2D.LineJoin.MiterClipped;
            int iMul = 0;
            switch (lineStyle.m_enumPattern)
            {
                case LinePattern.Dash:
                    // The DashPattern entries are multiples of the pen width, which is why each
                    // length is divided by the width. DashDot with width 30 gives iMul 6, so {6,
                    // 6, 1, 6} draws as 12, 12, 2 and 12 pixels.
                    iMul = (int)Math.Round(iconWidth / 3.0 / drawData.m_pen.Width);
                    drawData.m_pen.DashPattern = new float[] { iMul, iMul };
                    break;
                case LinePattern.DashDot:
                    iMul = (int)Math.Round(iconWidth / 2.4 / drawData.m_pen.Width);
                    drawData.m_pen.DashPattern = new float[] { iMul, iMul, 2.0f / drawData.m_pen.Width, iMul };
                    break;
                case LinePattern.Dot:
                    iMul = (int)Math.Round(iconWidth / 5.0 / drawData.m_pen.Width);
                    drawData.m_pen.DashPattern = new float[] { iMul, iMul };
                    break;
                case LinePattern.SmallDot:
                    iMul = (int)Math.Round(iconWidth / 7.0 / drawData.m_pen.Width);
                    drawData.m_pen.DashPattern = new float[] { iMul, iMul };
                    break;
                case LinePattern.Solid:
                    drawData.m_pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                    break;
            }

            if (points != null)
            {
                drawData.AddPoints(points);
                return drawData;
            }

            return null;
        }
        #region Bypass methods

        /// <summary>
        /// The GDI+ device reports antialiasing as off, and the matching setter is a no-op.
        /// </summary>
        internal bool AntiAliasActive()
        {
            return false;
        }

        internal void EnableAntiAlias(bool enable)
        {

        }

        /// <summary>
        /// The colours and offset/factor arrays are only stored; no drawing call here uses them.
        /// </summary>
        internal void UpdateColorOffsetAndFactorConstantBuffers(ElvaRo.RenderingDefinitions.ColorRD[] aColors, float[][] aaOffsetAndFactor)
        {
            m_aColors = aColors;
            m_aaOffsetAndFactor = aaOffsetAndFactor;
        }

        internal void SetupFloatArrayDrawDataRenderState()
        {

        }

        /// <summary>
        /// This overload leaves the stencil paths untouched. The parameterless ClearStencil is the
        /// one that empties them.
        /// </summary>
        internal void ClearStencil(ElvaRo.RenderingDefinitions.ColorRD color)
        {

        }

        /// <summary>
        /// Despite its name, this adds the data to the exclude path. It takes effect on the next
        /// ApplyStencil, and non-GDI draw data becomes null and is ignored.
        /// </summary>
        internal void ClearDataFromStencil(ElvaRo.RenderingEngine.DrawData dd)
        {
            if (dd == null)
                return;

            AddDrawDataToPath(m_pathExclude, dd as DrawDataGdi);
        }



        internal void SetRenderState(ElvaRo.RenderingDefinitions.RenderState cullMode, ElvaRo.WPF.BindableCharting.Cull counterClockwise)
		{

		}
        #endregion

        #region Multiseries

        /// <summary>
        /// Draws every series of a multiseries object, or only seriesIndex when that is 0 or
        /// greater. Series i uses clip rectangle i and, if present, clip area i as an excluded
        /// stencil region. Before the stencil is combined, the include path receives the Fill area.
        /// For EMF the clip rectangle is set before the stencil is combined into it; otherwise it
        /// is set after the stencil, and SetClip then replaces the whole region with the rectangle.
        /// </summary>
        internal void RenderMultiSeriesDrawData(ElvaRo.RenderingEngine.DrawData drawData, ElvaRo.RenderingDefinitions.MultiSeriesCommonProperties properties, bool isEMF, int seriesIndex)
        {
            DrawDataMultiSeriesGdi dd = drawData as DrawDataMultiSeriesGdi;

            if (dd == null)
                return;

            int length = properties.Color.Length;
            int startIndex = 0;
            int endIndex = length - 1;
            if (0 <= seriesIndex)
            {
                startIndex = seriesIndex;
                endIndex = startIndex;
            }

            for (int i = startIndex; i <= endIndex; i++)
            {
                var clipRect = properties.ClipRects[i];
                if (isEMF)
                {
                    SetClipRect(clipRect);
                }
                if (properties.ClipAreas != null && properties.ClipAreas[i] != null)
                {
                    ClearStencil(properties.StencilClearColor);
                    DrawDataAsStencil(properties.Fill as DrawDataGdi);
                    ExcludeDrawDataFromStencil(properties.ClipAreas[i] as DrawDataGdi);
                    ApplyStencil();
                }
                if(!isEMF)
                {
                    SetClipRect(clipRect);
                }
                // The default DisposeAfter releases this series' pen and brush after drawing.
                // UpdateRenderingDataArray creates fresh ones on the next refresh.
                DrawWithDrawData(dd.m_aDD[i]);
            }
        }

        /// <summary>
        /// Draws rectangles per series, mapping data values to pixels with the coefficients in
        /// factorCoeff[index]. The layout is min X, scale X, offset X, min Y, scale Y, offset Y,
        /// start index, range count, border width. Returns at once for a null or empty list.
        /// </summary>
        internal void RenderRectangles(List<double[,]> rectangles, List<ColorRD> colors,
            List<double[]> factorCoeff, List<RectType[]> rectTypes, List<RectangleRD> listClipRects,
            List<DrawData> listClipAreas, ColorRD stencilClearColor, DrawData ddFill, ref DrawData m_ddLiteDigitalLineSeries, bool isEMF, int seriesIndex)
        {
            if (rectangles == null || rectangles.Count < 1)
            {
                return;
            }

            int startIndex = 0;
            int endIndex = rectangles.Count - 1;
            if (0 <= seriesIndex)
            {
                startIndex = seriesIndex;
                endIndex = startIndex;
            }

            for (int index = startIndex; index <= endIndex; index++)
            {
                RectangleRD clipRect = listClipRects[index];
                double[,] arrayRectangles = rectangles[index];
                int numRenderRectangles = arrayRectangles.GetLength(0);
                ColorRD colorRGB = colors[index];

                double rectLocalMinX = factorCoeff[index][0];
                double scaleRectX = factorCoeff[index][1];
                double offsetX = factorCoeff[index][2];
                double rectLocalMinY = factorCoeff[index][3];
                double scaleRectY = factorCoeff[index][4];
                double offsetY = factorCoeff[index][5];
                float borderWidth = (float)factorCoeff[index][8];
                int startInd = (int)factorCoeff[index][6];
                int range = (int)factorCoeff[index][7];

                // Loop based on range.
                RectangleRD renderRect = new RenderingDefinitions.RectangleRD();
                for (int j = 0; j < range; j++)
                {
                    // The rectangle array is a ring. Indices past its end wrap once to the front.
                    // For example, 10 rectangles with start 8 and range 4 visit 8, 9, 0, 1.
                    int indRect = j + startInd;
                    if (numRenderRectangles <= indRect)
                    {
                        indRect -= numRenderRectangles;
                    }

                    double X1 = arrayRectangles[indRect, 0];
                    double Y1 = arrayRectangles[indRect, 1];
                    double X2 = arrayRectangles[indRect, 2];
                    double Y2 = arrayRectangles[indRect, 3];
                    float x1, x2, y1, y2;
                    RectType rectType = rectTypes[index][indRect];
                    switch (rectType)
                    {
                        // LowHigh, and any unknown type, spans Y1..Y2. A zero-width X span becomes
                        // a bar one border width wide centred on the X position.
                        case RectType.LowHigh:
                        default:
                            y1 = (float)(offsetY + (Y1 - rectLocalMinY) * scaleRectY);
                            y2 = (float)(offsetY + (Y2 - rectLocalMinY) * scaleRectY);
                            x1 = (float)((X1 - rectLocalMinX) * scaleRectX + offsetX);
                            if (X1 == X2)
                            {
                                x1 -= borderWidth / 2;
                                x2 = x1 + borderWidth;
                            }
                            else
                            {
                                x1 = (float)((X1 - rectLocalMinX) * scaleRectX + offsetX);
                                x2 = (float)((X2 - rectLocalMinX) * scaleRectX + offsetX);
                            }
                            break;
                        // Low and High draw a bar one border width thick at one Y edge. The scale
                        // sign picks the edge, so the bar stays on the same visual side when the Y
                        // axis is inverted.
                        case RectType.Low:
                            x1 = (float)((X1 - rectLocalMinX) * scaleRectX + offsetX);
                            x2 = (float)((X2 - rectLocalMinX) * scaleRectX + offsetX);
                            if (0 < scaleRectY)
                            {
                                y1 = (float)(offsetY + (Y1 - rectLocalMinY) * scaleRectY);
                                y2 = y1 + borderWidth;
                            }
                            else
                            {
                                y2 = (float)(offsetY + (Y2 - rectLocalMinY) * scaleRectY);
                                y1 = y2 - borderWidth;
                            }
                            break;
                        case RectType.High:
                            x1 = (float)((X1 - rectLocalMinX) * scaleRectX + offsetX);
                            x2 = (float)((X2 - rectLocalMinX) * scaleRectX + offsetX);
                            if (0 < scaleRectY)
                            {
                                y2 = (float)(offsetY + (Y2 - rectLocalMinY) * scaleRectY);
                                y1 = y2 - borderWidth;
                            }
                            else
                            {
                                y1 = (float)(offsetY + (Y1 - rectLocalMinY) * scaleRectY);
                                y2 = y1 + borderWidth;
                            }
                            break;
                    }
                    renderRect.X = x1;
                    renderRect.Y = y1;
                    renderRect.Width = x2 - x1;
                    renderRect.Height = y2 - y1;
                    // A negative size is normalized by moving the origin to the far edge and
                    // flipping the sign. For example, x1 30 and x2 20 give X 20 and width 10. A
                    // zero size becomes 1 pixel, so the rectangle stays visible.
                    if (renderRect.Width <= 0)
                    {
                        renderRect.X = renderRect.Right;
                        if (x1 == x2)
                        {
                            renderRect.Width = 1;
                        }
                        else
                        {
                            renderRect.Width = (x1 - x2);
                        }
                    }
                    if (renderRect.Height <= 0)
                    {
                        renderRect.Y = renderRect.Bottom;
                        if (y1 == y2)
                        {
                            renderRect.Height = 1;
                        }
                        else
                        {
                            renderRect.Height = (y1 - y2);
                        }
                    }
                    //Draw the rectangle.
                    if (isEMF)
                    {
                        SetClipRect(clipRect);
                    }
                    if (listClipAreas[index] != null)
                    {
                        ClearStencil();
                        DrawDataAsStencil(ddFill as DrawDataGdi);
                        ExcludeDrawDataFromStencil(listClipAreas[index] as DrawDataGdi);
                        ApplyStencil();
                    }
                    if (!isEMF)
                    {
                        SetClipRect(clipRect);
                    }
                    DrawRect(renderRect, colorRGB);
                }
            }
        }

        /// <summary>
        /// UpdateMultiSeriesDrawData
        /// </summary>
        internal void UpdateMultiSeriesDrawData(ref ElvaRo.RenderingEngine.DrawData dd, double[][,] aaData, float[][][] aaaBlockData, double[][][,] aaaBlockDataDouble, ElvaRo.RenderingDefinitions.MultiSeriesCommonProperties properties, ElvaRo.WPF.BindableCharting.GDIMultiseriesProperties gdiRelatedProperties)
        {
            DrawDataMultiSeriesGdi ddGdi = dd as DrawDataMultiSeriesGdi;
            if (ddGdi == null)
            {
                if (dd != null)
                {
                    dd.Dispose();
                }
                ddGdi = new DrawDataMultiSeriesGdi(aaData, aaaBlockData, aaaBlockDataDouble, properties);
                dd = ddGdi;
            }
            else
            {
                ddGdi.SetData(aaData, aaaBlockData, aaaBlockDataDouble, properties);
            }
            int seriesCount = properties.Color.Length;
            if (properties.RequireRefresh)
            {
                float[] lineWidthFloat = new float[seriesCount];
                for (int i = 0; i < seriesCount; i++)
                {
                    lineWidthFloat[i] = properties.LineWidth[i];
                }
                for (int iSeries = 0; iSeries < seriesCount; iSeries++)
                {
                    /// FP32 rendering for GDI.
                    DrawDataGdi ddGDIFloat = new DrawDataGdi(DrawDataGdi.DDType.LineStrip);

                    if (aaaBlockData[iSeries] != null)
                    {
                        // The point buffer is sized from PointCount and trimmed to the number of
                        // samples actually copied. The blocks in the ring must therefore hold no
                        // more than PointCount samples in total.
                        WPF.BindableCharting.PointFloat[] aPointsSrc = new ElvaRo.WPF.BindableCharting.PointFloat[properties.PointCount[iSeries]];
                        int iPoint = 0;
                        int block = properties.AllStartIndex[iSeries];
                        int blockCount = aaaBlockData[iSeries].GetLength(0);
                        // Blocks form a ring that starts at AllStartIndex and wraps at the block
                        // count. Reading stops at the first null block.
                        int iBlockCount = Tools.CalculateCountBetweenIndexes(block, properties.NewEndIndex[iSeries], blockCount);

                        double minX = m_chart.m_viewXY.m_listSampleDataBlockSeries[iSeries].m_dFirstSampleTimeStamp;
                        double fSamplingFreq = m_chart.m_viewXY.m_listSampleDataBlockSeries[iSeries].m_dSamplingFrequency;

                        for (int blockI = 0; blockI < iBlockCount; blockI++)
                        {
                            if (aaaBlockData[iSeries][block] == null)
                            {
                                break;
                            }

                            // Select and store data to the array that is used for rendering in backends for float and double data.
                            for (int i = 0; i < aaaBlockData[iSeries][block].Length; i++)
                            {
                                // X is derived from the sample number, not stored. For example,
                                // first timestamp 2.0 and sampling frequency 100 put sample 150 at
                                // X 3.5.
                                aPointsSrc[iPoint].X = (float)(minX + iPoint / fSamplingFreq);
                                aPointsSrc[iPoint].Y = aaaBlockData[iSeries][block][i];
                                iPoint++;
                            }

                            block++;
                            if (block >= blockCount)
                            {
                                block = 0;
                            }
                        }

                        Array.Resize(ref aPointsSrc, iPoint);

                        UpdateRenderingDataArray(properties, gdiRelatedProperties, ddGdi, seriesCount, iSeries, ddGDIFloat, aPointsSrc);

                    }
                    else if (aaData[iSeries] != null)
                    {
                        // RenderCount counts coordinates, so halving it gives the number of XY
                        // pairs to copy.
                        int dataCount = properties.RenderCount[iSeries] / 2; // XY pair-based
                        WPF.BindableCharting.SeriesXY.PointDouble2D[] aPointsSrc = new WPF.BindableCharting.SeriesXY.PointDouble2D[dataCount];
                        for (int i = 0; i < dataCount; i++)
                        {
                            aPointsSrc[i].m_X = aaData[iSeries][i, 0];
                            aPointsSrc[i].m_Y = aaData[iSeries][i, 1];
                        }
                        UpdateRenderingDataArray(properties, gdiRelatedProperties, ddGdi, seriesCount, iSeries, ddGDIFloat, aPointsSrc);
                    }
                    else if (aaaBlockDataDouble[iSeries] != null)
                    {

                        WPF.BindableCharting.SeriesXY.PointDouble2D[] aPointsSrc = new WPF.BindableCharting.SeriesXY.PointDouble2D[properties.PointCount[iSeries]];
                        int iGLI = 0;
                        int block = properties.AllStartIndex[iSeries];
                        int blockCount = aaaBlockDataDouble[iSeries].GetLength(0);
                        int iBlockCount = Tools.CalculateCountBetweenIndexes(block, properties.NewEndIndex[iSeries], blockCount);
                        for (int x = 0; x < iBlockCount; x++)
                        {
                            if (aaaBlockDataDouble[iSeries][block] == null)
                            {
                                break;
                            }

                            for (int y = 0; y < aaaBlockDataDouble[iSeries][block].GetLength(0); y++)
                            {
                                aPointsSrc[iGLI].m_X = aaaBlockDataDouble[iSeries][block][y, 0];
                                aPointsSrc[iGLI].m_Y = aaaBlockDataDouble[iSeries][block][y, 1];
                                iGLI++;
                            }
                            block++;
                            if (block >= blockCount)
                            {
                                block = 0;
                            }
                        }

                        Array.Resize(ref aPointsSrc, iGLI);

                        UpdateRenderingDataArray(properties, gdiRelatedProperties, ddGdi, seriesCount, iSeries, ddGDIFloat, aPointsSrc);
                    }
                }
            }
        }

        /// <summary>
        /// Converts one series' values to pixels inside its vertical segment and stores the result
        /// as a LineStrip in m_aDD[iSeries], replacing the previous entry. With ClampToSegment, Y
        /// is limited to the segment. For example, top 100 and height 50 turn Y 170 into 150 and Y
        /// 90 into 100. A new pen with round joins is created on each refresh.
        /// </summary>
        private void UpdateRenderingDataArray(ElvaRo.RenderingDefinitions.MultiSeriesCommonProperties properties, ElvaRo.WPF.BindableCharting.GDIMultiseriesProperties gdiRelatedProperties,
            DrawDataMultiSeriesGdi ddGdi, int iSeriesCount, int iSeries, DrawDataGdi ddGDIFloat, ElvaRo.WPF.BindableCharting.PointFloat[] aPointsSrc)
        {
            /// Calculate the segment coordinates and fill in the FP32 drawdata.
            float fOffY = gdiRelatedProperties.SegmentTop[iSeries];
            float fSghtHeight = gdiRelatedProperties.SegmentHeight[iSeries];

            var posCache = m_chart.m_viewXY.ValuesToCoordsNonDPI(aPointsSrc, fOffY, fSghtHeight,
                gdiRelatedProperties.XAxisMin[iSeries], gdiRelatedProperties.XAxisMax[iSeries],
                gdiRelatedProperties.XAxis[iSeries], gdiRelatedProperties.YAxis[iSeries]);

            var colorCache = new ColorRD[posCache.Length];
            for (int i = 0; i < iSeriesCount; i++)
            {
                colorCache[i] = properties.Color[iSeries];
            }

            if(gdiRelatedProperties.LimitStyle[iSeries] == LimitYToSegment.ClampToSegment)
            {
                float tmpF = fOffY + fSghtHeight;
                for (int i = 0; i < posCache.Length; i++)
                {
                    if(posCache[i].Y < fOffY)
                    {
                        posCache[i].Y = fOffY;
                    }
                    else if(tmpF < posCache[i].Y)
                    {
                        posCache[i].Y = tmpF;
                    }
                }

            }

            ddGDIFloat.AddPoints(posCache);
            ddGDIFloat.m_pen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(properties.Color[iSeries].Color), properties.LineWidth[iSeries]);
            ddGDIFloat.m_pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;

            // Collect the DrawDataGdi to array.
            ddGdi.m_aDD[iSeries] = ddGDIFloat;
        }

        /// <summary>
        /// Same as the float overload, for double XY pairs, converted with ValuesToCoords into a
        /// preallocated buffer.
        /// </summary>
        private void UpdateRenderingDataArray(ElvaRo.RenderingDefinitions.MultiSeriesCommonProperties properties, ElvaRo.WPF.BindableCharting.GDIMultiseriesProperties gdiRelatedProperties,
            DrawDataMultiSeriesGdi ddGdi, int iSeriesCount, int iSeries, DrawDataGdi ddGDIFloat, WPF.BindableCharting.SeriesXY.PointDouble2D[] aPointsSrc)
        {
            /// Calculate the segment coordinates and fill in the FP32 drawdata.
            float fOffY = gdiRelatedProperties.SegmentTop[iSeries];
            float fSghtHeight = gdiRelatedProperties.SegmentHeight[iSeries];

            var posCache = new PointFloat[aPointsSrc.Length];
            m_chart.m_viewXY.ValuesToCoords(0, aPointsSrc, fOffY, fSghtHeight,
                gdiRelatedProperties.XAxisMin[iSeries], gdiRelatedProperties.XAxisMax[iSeries],
                gdiRelatedProperties.XAxis[iSeries], gdiRelatedProperties.YAxis[iSeries],
                ref posCache);

            var colorCache = new ColorRD[posCache.Length];
            for (int i = 0; i < iSeriesCount; i++)
            {
                colorCache[i] = properties.Color[iSeries];
            }

            if (gdiRelatedProperties.LimitStyle[iSeries] == LimitYToSegment.ClampToSegment)
            {
                float tmpF = fOffY + fSghtHeight;
                for (int i = 0; i < posCache.Length; i++)
                {
                    if (posCache[i].Y < fOffY)
                    {
                        posCache[i].Y = fOffY;
                    }
                    else if (tmpF < posCache[i].Y)
                    {
                        posCache[i].Y = tmpF;
                    }
                }
            }
            ddGDIFloat.AddPoints(posCache);
            ddGDIFloat.m_pen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(properties.Color[iSeries].Color), properties.LineWidth[iSeries]);
            ddGDIFloat.m_pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;

            // Collect the DrawDataGdi to array.
            ddGdi.m_aDD[iSeries] = ddGDIFloat;
        }
        #endregion
        /// <summary>
        /// Each cursor builder sets a brush and a pen of the first colour and switches the data to
        /// LineList. It takes the cursor template vectors and visibility flags from the shared
        /// engine code and repeats the visible vectors at every centre.
        /// </summary>
        private static void CreateSidebandCursor(ElvaRo.RenderingDefinitions.PointFloat[] aCenterCoords, WPF.BindableCharting.MarkerSymbolData pointStyle, DrawDataGdi dd)
        {
            dd.m_brush = new System.Drawing.SolidBrush(pointStyle.m_color1.ToWinFormsColor());
            dd.m_pen = new System.Drawing.Pen(pointStyle.m_color1.ToWinFormsColor());

            dd.m_ddType = DrawDataGdi.DDType.LineList;

            RenderingEngine.RenderingEngineBase.CreateSidebandCursorCommon((float)pointStyle.m_dWidth, (float)pointStyle.m_dHeight, (float)pointStyle.m_dAngle, out SharpDX.Vector2[] cross, out bool[] cVisible);
            ElvaRo.RenderingDefinitions.PointFloat[] aGDICoord = GetFastColored2DVertexFor(aCenterCoords, cross, cVisible);

            dd.AddPoints(aGDICoord);
        }

        private static void CreateActiveSidebandCursor(ElvaRo.RenderingDefinitions.PointFloat[] aCenterCoords, WPF.BindableCharting.MarkerSymbolData pointStyle, DrawDataGdi dd)

        {
            dd.m_brush = new System.Drawing.SolidBrush(pointStyle.m_color1.ToWinFormsColor());
            dd.m_pen = new System.Drawing.Pen(pointStyle.m_color1.ToWinFormsColor());

            dd.m_ddType = DrawDataGdi.DDType.LineList;

            RenderingEngine.RenderingEngineBase.CreateActiveSidebandCursorCommon((float)pointStyle.m_dWidth, (float)pointStyle.m_dHeight, (float)pointStyle.m_dAngle, out SharpDX.Vector2[] cross, out bool[] cVisible);
            ElvaRo.RenderingDefinitions.PointFloat[] aGDICoord = GetFastColored2DVertexFor(aCenterCoords, cross, cVisible);

            dd.AddPoints(aGDICoord);
        }

        private void CreateHarmonicCursor(ElvaRo.RenderingDefinitions.PointFloat[] aCenterCoords, WPF.BindableCharting.MarkerSymbolData pointStyle, DrawDataGdi dd)
        {
            dd.m_brush = new System.Drawing.SolidBrush(pointStyle.m_color1.ToWinFormsColor());
            dd.m_pen = new System.Drawing.Pen(pointStyle.m_color1.ToWinFormsColor());

            dd.m_ddType = DrawDataGdi.DDType.LineList;

            RenderingEngine.RenderingEngineBase.CreateHarmonicCursorCommon((float)pointStyle.m_dWidth, (float)pointStyle.m_dHeight, (float)pointStyle.m_dAngle, out SharpDX.Vector2[] cross, out bool[] cVisible);
            ElvaRo.RenderingDefinitions.PointFloat[] aGDICoord = GetFastColored2DVertexFor(aCenterCoords, cross, cVisible);

            dd.AddPoints(aGDICoord.ToArray());
        }

        private static void CreateBasicCursor(ElvaRo.RenderingDefinitions.PointFloat[] centerPoints, WPF.BindableCharting.MarkerSymbolData pointStyle, DrawDataGdi dd)
        {
            dd.m_brush = new System.Drawing.SolidBrush(pointStyle.m_color1.ToWinFormsColor());
            dd.m_pen = new System.Drawing.Pen(pointStyle.m_color1.ToWinFormsColor());
            dd.m_ddType = DrawDataGdi.DDType.LineList;

            RenderingEngine.RenderingEngineBase.CreateBasicCursorCommon((float)pointStyle.m_dWidth, (float)pointStyle.m_dHeight, (float)pointStyle.m_dAngle, out SharpDX.Vector2[] cross, out bool[] cVisible);
            ElvaRo.RenderingDefinitions.PointFloat[] aGDICoord = GetFastColored2DVertexFor(centerPoints, cross, cVisible);
            dd.AddPoints(aGDICoord);
        }

        private static void CreateTailedCursor(ElvaRo.RenderingDefinitions.PointFloat[] aCenterCoords, WPF.BindableCharting.MarkerSymbolData pointStyle, DrawDataGdi dd)

        {
            dd.m_brush = new System.Drawing.SolidBrush(pointStyle.m_color1.ToWinFormsColor());
            dd.m_pen = new System.Drawing.Pen(pointStyle.m_color1.ToWinFormsColor());

            dd.m_ddType = DrawDataGdi.DDType.LineList;

            RenderingEngine.RenderingEngineBase.CreateTailedCursorCommon((float)pointStyle.m_dWidth, (float)pointStyle.m_dHeight, (float)pointStyle.m_dAngle, out SharpDX.Vector2[] cross, out bool[] cVisible);
            ElvaRo.RenderingDefinitions.PointFloat[] aGDICoord = GetFastColored2DVertexFor(aCenterCoords, cross, cVisible);
            dd.AddPoints(aGDICoord);
        }

        private static void CreateTailedActiveCursor(ElvaRo.RenderingDefinitions.PointFloat[] aCenterCoords, WPF.BindableCharting.MarkerSymbolData pointStyle, DrawDataGdi dd)
        {
            dd.m_brush = new System.Drawing.SolidBrush(pointStyle.m_color1.ToWinFormsColor());
            dd.m_pen = new System.Drawing.Pen(pointStyle.m_color1.ToWinFormsColor());

            dd.m_ddType = DrawDataGdi.DDType.LineList;

            RenderingEngine.RenderingEngineBase.CreateTailedActiveCursorCommon((float)pointStyle.m_dWidth, (float)pointStyle.m_dHeight, (float)pointStyle.m_dAngle, out SharpDX.Vector2[] cross, out bool[] cVisible);
            ElvaRo.RenderingDefinitions.PointFloat[] aGDICoord = GetFastColored2DVertexFor(aCenterCoords, cross, cVisible);

            dd.AddPoints(aGDICoord);
        }

        private static void CreateBasicActiveCursor(ElvaRo.RenderingDefinitions.PointFloat[] aCenterCoords, WPF.BindableCharting.MarkerSymbolData pointStyle, DrawDataGdi dd)
        {
            dd.m_brush = new System.Drawing.SolidBrush(pointStyle.m_color1.ToWinFormsColor());
            dd.m_pen = new System.Drawing.Pen(pointStyle.m_color1.ToWinFormsColor());
            dd.m_ddType = DrawDataGdi.DDType.LineList;

            RenderingEngine.RenderingEngineBase.CreateBasicActiveCursorCommon((float)pointStyle.m_dWidth, (float)pointStyle.m_dHeight, (float)pointStyle.m_dAngle, out SharpDX.Vector2[] cross, out bool[] cVisible);
            ElvaRo.RenderingDefinitions.PointFloat[] aGDICoord = GetFastColored2DVertexFor(aCenterCoords, cross, cVisible);

            dd.AddPoints(aGDICoord);
        }

        /// <summary>
        /// Adds each visible template vector to each centre and trims the result to the points
        /// actually produced. For example, 2 centres with 4 vectors flagged visible, visible,
        /// hidden, hidden give 4 points. Since the output is read as line pairs, hidden vectors
        /// must come in whole pairs, or later segments pair the wrong points.
        /// </summary>
        private static ElvaRo.RenderingDefinitions.PointFloat[] GetFastColored2DVertexFor(ElvaRo.RenderingDefinitions.PointFloat[] centerPoints, SharpDX.Vector2[] aSectorVectors, bool[] isVisible)
        {
            int centerPointsCount = centerPoints.Length;
            int sectorVectorsCount = aSectorVectors.Length;
            ElvaRo.RenderingDefinitions.PointFloat[] aDot = new ElvaRo.RenderingDefinitions.PointFloat[centerPointsCount * sectorVectorsCount];

            int indexCount = 0;
            for (int i = 0; i < centerPointsCount; i++)
            {
                for (int j = 0; j < sectorVectorsCount; j++)
                {
                    if (isVisible[j])
                    {
                        float x = centerPoints[i].X + aSectorVectors[j].X;
                        float y = centerPoints[i].Y + aSectorVectors[j].Y;

                        aDot[indexCount].X = x;
                        aDot[indexCount].Y = y;
                        indexCount++;
                    }
                }
            }

            Array.Resize(ref aDot, indexCount);
            return aDot;
        }

    }
}
