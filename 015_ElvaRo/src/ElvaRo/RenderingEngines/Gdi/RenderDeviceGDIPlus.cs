/*
 * Sets up a GDI+ or SVG drawing target for one chart output destination, draws DrawDataGdi
 * primitives onto it, and completes the output when Flush is called. The destinations are a raster
 * file, an EMF or WMF metafile, an SVG file, a form bitmap owned by the view, or the chart's print
 * graphics. The constructor calls ReInit, which reads the destination and file name from the
 * DeviceContext and builds m_graphics, or m_graphicsSVG for SVG, plus any bitmap, reference
 * graphics or metafile behind it. Between ReInit and Flush, callers draw primitives and may build
 * include and exclude clip paths, which ApplyStencil turns into the active clip. Flush saves or
 * closes the output, and Dispose releases whatever this device still holds.
 */
using System;
using ElvaRo.SvgNet;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using RD = ElvaRo.RenderingDefinitions;
namespace ElvaRo.RenderingEngines.Gdi
{
    // The global namespace Graphics (the vertex types in src/Graphics) hides System.Drawing.Graphics at file level.
    using Graphics = System.Drawing.Graphics;
    /// <summary>
    /// Rendering device for GDI+. 
    /// </summary>
    internal partial class RenderDeviceGDIPlus : IDisposable
    {

        #region public fields

        #endregion

        #region event declaration

        #endregion

        #region internal and private fields

        /// <summary>
        /// SVG surface that ReInit creates only for Destination.FileSVG. DrawWithDrawData draws
        /// into it only while the destination is FileSVG, and ApplyStencil uses it only when
        /// m_graphics is null. Flush writes its string to m_fileName and then clears it.
        /// </summary>
        internal SvgGraphics m_graphicsSVG;
        /// <summary>
        /// Limits for rectangle edges added to clip paths. AddDrawDataToPath moves RectList corner
        /// coordinates outside ±1,000,000 onto the limit before it computes width and height.
        /// </summary>
        private  const float
            MIN_COORDINATE_ON_CLIP = -1000000,
            MAX_COORDINATE_ON_CLIP = 1000000;

        /// <summary>
        /// Source of the destination, the file name and the chart sizes, read again on every
        /// ReInit. The constructor stores it before Initialize runs, so it must be set by then.
        /// </summary>
        private DeviceContext m_dc = null;

        /// <summary>
        /// Trick to enable graphics object as extensible field. (Primarly useful for 3rd party extension components)
        /// </summary>
        internal Graphics m_graphics = null;
        /// <summary>
        /// Whether this device owns m_graphics. ReInit sets it to true, then sets it to false for
        /// Print, where the graphics belongs to the chart. Dispose, ReInit and Flush dispose
        /// m_graphics only while this flag is true.
        /// </summary>
        private bool m_bGraphicsDisposable = true;

        internal bool m_bAskOfBitmapRendering = true;

        //to export svg as rasters.
        internal bool m_bExportBitmapsWithSVG = false;

        /// <summary>
        /// Reference Graphics over m_bitmap whose HDC is passed to the Metafile constructor for EMF
        /// and WMF output. The HDC stays acquired from GetHdc until release, so every release path
        /// calls ReleaseHdc before Dispose.
        /// </summary>
        private Graphics m_g;
        /// <summary>
        /// Metafile being recorded through m_graphics. For FileEMF it is written to m_fileName; for
        /// FileWMF it is written to a temporary EMF file. Disposing it in Flush closes the file.
        /// </summary>
        private Metafile m_mf;
        /// <summary>
        /// Raster target for FileImage, which Flush saves, and the bitmap behind m_g for the
        /// metafile destinations.
        /// </summary>
        private Bitmap m_bitmap;
        private string m_fileName;
        private RD.ColorRD[] m_aColors;
        private float[][] m_aaOffsetAndFactor;
        /// <summary>
        /// Rectangle that DisableStencil passes to SetClipRect to restore the clip.
        /// </summary>
        [NonSerialized]
        private RD.RectangleRD m_drawRect;
        /// <summary>
        /// Copied from m_dc on every ReInit. It selects the branch in ReInit and in Flush, and it
        /// decides whether DrawWithDrawData draws through GDI+ or through SVG.
        /// </summary>
        private Destination m_destination;

        /// <summary>
        /// Path returned by Path.GetTempFileName in ReInit for FileWMF. Flush converts this EMF
        /// into the WMF at m_fileName and then deletes it.
        /// </summary>
        string m_strEmfTempFileForWMF;
        /// <summary>
        /// Chart given to the constructor. It supplies the SVG canvas size in ReInit and receives
        /// the drawing-failure message raised in DrawWithDrawData.
        /// </summary>
        private WPF.Charting.LightningChart m_chart = null;

        /// <summary>
        /// Set to true as the first step of Dispose(bool), before any resource is released.
        /// </summary>
        internal bool m_bDisposed = false;

        bool m_bTriggerVBRefreshWithFloatArrayDD;

        internal bool m_bAllowClipOptimization = true;

        #endregion


        #region constructor & destructor

        /// <summary>
        /// Union of shapes that ApplyStencil intersects with the current clip. Winding fill makes
        /// overlapping shapes add to the area instead of cutting holes where they overlap, as
        /// alternate fill would.
        /// </summary>
        [NonSerialized]
        GraphicsPath m_pathInclude = new GraphicsPath(FillMode.Winding);

        /// <summary>
        /// Union of shapes that ApplyStencil removes from the clip after the include path has been
        /// applied.
        /// </summary>
        [NonSerialized]
        GraphicsPath m_pathExclude = new GraphicsPath(FillMode.Winding);

        /// <summary>
        /// RenderDeviceGDIPlus constructor.
        /// </summary>
        public RenderDeviceGDIPlus(DeviceContext dc, WPF.Charting.LightningChart chart)
        {
            // Both references must be set before Initialize, because ReInit reads m_dc and, for
            // SVG, m_chart.
            m_dc = dc;
            m_chart = chart;

            // Initialize only calls ReInit. Construction therefore already builds the target, and
            // it throws for a file destination without a file name or for ClipboardEMF.
            Initialize();
        }

        /// <summary>
        /// Public implementation of Dispose pattern callable by consumers.
        /// </summary>
        public void Dispose()
        {
            // Releases the GDI objects now and stops the runtime from queuing this object for
            // finalization.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region public properties

        #endregion

        #region public methods

        #endregion

        #region internal and private methods

        /// <summary>
        /// Protected implementation of Dispose pattern.
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            // The flag is set even when disposing is false. In that case only the references below
            // are cleared and nothing is disposed.
            m_bDisposed = true;
            if (disposing)
            {
                // Print graphics come from the chart's m_destinationGraphicsPrintGDI and are never
                // disposed here. Both the destination check and the ownership flag guard this.
                if (m_graphics != null && m_destination != Destination.Print && m_bGraphicsDisposable)
                {
                    m_graphics.Dispose();
                }
                if (m_g != null)
                {
                    // The HDC taken with GetHdc in ReInit must be released before the Graphics is
                    // disposed. Flush already sets m_g to null for EMF and WMF, so after a Flush
                    // this branch is skipped.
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
                if (m_pathInclude != null) m_pathInclude.Dispose();
                if (m_pathExclude != null) m_pathExclude.Dispose();
            }
            // References are cleared whether or not disposing is true, so later code sees null
            // here. The two clip paths are not cleared.
            m_graphics = null;
            m_g = null;
            m_mf = null;
            m_bitmap = null;

        }

        private void Initialize()
        {
            // All setup lives in ReInit so the same device can be retargeted later by calling
            // ReInit again.
            ReInit();
        }

        /// <summary>
        /// Rebuilds the drawing target from the DeviceContext's current destination and file name.
        /// It first releases the graphics and bitmap this device owns from an earlier target. A
        /// file destination with a null name throws, and ClipboardEMF always throws.
        /// </summary>
        public void ReInit()
        {
            // Releases the previous owned target. The Form bitmap belongs to the view and is not
            // released here, and non-owned Print graphics are left alone.
            if (m_graphics != null && m_bGraphicsDisposable)
            {
                m_graphics.Dispose();
                m_graphics = null;
            }
            if (m_bitmap != null)
            {
                m_bitmap.Dispose();
                m_bitmap = null;
            }

            m_destination = m_dc.m_destination;
            m_fileName = m_dc.m_filename;

            // Keeps the old ownership value so the default branch can restore it, because that
            // branch creates no new graphics.
            var oldGraphicsDisposable = m_bGraphicsDisposable;
            m_bGraphicsDisposable = true;
            switch (m_destination)
            {
                case Destination.FileImage:
                    if (m_fileName != null)
                    {
                        if (m_bitmap != null) m_bitmap.Dispose();
                        // Bitmap size comes from the chart's rbixd as width and rbixc as height.
                        // m_graphics draws into it, and Flush saves it in the format chosen from
                        // the file name.
                        m_bitmap = new Bitmap(m_dc.m_chart.rbixd, m_dc.m_chart.rbixc);
                        m_graphics = Graphics.FromImage(m_bitmap);
                    }
                    else
                    {
                        throw new Exception("No FileImage file name.");
                    }
                    break;
                case Destination.ClipboardEMF:
                    // Flush throws the same exception, so this destination cannot be drawn or
                    // written.
                    throw new NotImplementedException("ClipboardEMF is not no longer supported as the system has been modified to use file saving in background.");

                case Destination.FileEMF:
                    {
                        
                        //If file name not null
                        if (m_fileName != null)
                        {

                            //Dispose the bitmap
                            if (m_bitmap != null) m_bitmap.Dispose();
                            // The bitmap exists only so m_g can provide a device context that the
                            // metafile is recorded against.
                            m_bitmap = new Bitmap(m_dc.m_chart.rbixd, m_dc.m_chart.rbixc);

                            if (m_g != null)
                            {
                                m_g.ReleaseHdc();
                                m_g.Dispose();
                            }
                            m_g = Graphics.FromImage(m_bitmap);
                            //Dispose the metafile
                            if (m_mf != null) m_mf.Dispose();
                            // EmfPlusDual records both EMF+ and plain GDI EMF records into
                            // m_fileName. The HDC taken here stays acquired until Flush or Dispose
                            // calls ReleaseHdc on m_g.
                            m_mf = new Metafile(m_fileName, m_g.GetHdc(), EmfType.EmfPlusDual);
                            m_graphics = Graphics.FromImage(m_mf);
                        }
                        else
                        {
                            throw new Exception("No EMF file name.");
                        }
                    }
                    break;
                case Destination.FileWMF:
                    {
                        //If file name not null
                        if (m_fileName != null)
                        {

                            //Dispose the bitmap
                            if (m_bitmap != null) m_bitmap.Dispose();
                            m_bitmap = new Bitmap(m_dc.m_chart.rbixd, m_dc.m_chart.rbixc);

                            if (m_g != null)
                            {
                                m_g.ReleaseHdc();
                                m_g.Dispose();
                            }
                            m_g = Graphics.FromImage(m_bitmap);
                            //Dispose the metafile
                            if (m_mf != null) m_mf.Dispose();
                            // A new temporary file is created for each WMF pass, and Flush deletes
                            // it after conversion.
                            m_strEmfTempFileForWMF = System.IO.Path.GetTempFileName();
                            // EmfOnly records plain GDI EMF records only. This is the file that
                            // Flush passes to EMFtoWMF.
                            m_mf = new Metafile(m_strEmfTempFileForWMF, m_g.GetHdc(), EmfType.EmfOnly);
                            m_graphics = Graphics.FromImage(m_mf);
                        }
                        else
                        {
                            throw new Exception("No WMF file name.");
                        }
                    }
                    break;
                case Destination.FileSVG:
                    {
                        //If file name not null
                        if (m_fileName != null)
                        {
                            // create an instance of the graphics class 
                            m_graphicsSVG = new SvgGraphics(m_chart.rbixd, m_chart.rbixc);
                        }
                        else
                        {
                            throw new Exception("No SVG file name.");
                        }
                    }
                    break;
                // Draws into the View2D's own m_bitmapForm, reusing it while its width and height
                // still match rbixd and rbixc and replacing it otherwise. If rbiwd is not a
                // View2D, no graphics is created.
                case Destination.Form:
                    
                    //exists something suggesting normal interactive rendering
                    if (m_dc.m_chart.rbiwd != null && m_dc.m_chart.rbiwd is WPF.Charting.Views.View2D)
                    {
                        WPF.Charting.Views.View2D view2D = m_dc.m_chart.rbiwd as WPF.Charting.Views.View2D;
                        // m_bResizing is read before the bitmap and graphics are set up and
                        // written back afterwards, so the view's flag ends with the value it had
                        // on entry.
                        bool bResizing = view2D.m_bResizing;
                        //Check that the bitmap is at least the current size, otherwise create a new bitmap
                        if ((view2D.m_bitmapForm == null || view2D.m_bitmapForm.Width != m_dc.m_chart.rbixd ||
                            !(view2D.m_bitmapForm.Height == m_dc.m_chart.rbixc)))
                        {
                            if (view2D.m_bitmapForm != null)
                            {
                                view2D.m_bitmapForm.Dispose();
                                view2D.m_bitmapForm = null;
                            }
                            view2D.m_bitmapForm = new Bitmap(m_dc.m_chart.rbixd, m_dc.m_chart.rbixc);
                        }

                        //Create a memory graphics from the bitmap
                        m_graphics = Graphics.FromImage(view2D.m_bitmapForm);
                        view2D.m_bResizing = bResizing;
                    }
                    break;
                case Destination.Print:
                    {
                        // Uses the chart's print graphics as they are. Clearing the ownership flag
                        // stops Dispose, Flush and a later ReInit from disposing them.
                        m_graphics = m_dc.m_chart.m_destinationGraphicsPrintGDI;
                        m_bGraphicsDisposable = false; //This must exist for print
                    }
                    break;
                default:
                    {
                        // For any other destination m_graphics is not replaced, so ownership stays
                        // as it was before this call.
                        m_bGraphicsDisposable = oldGraphicsDisposable;
                        break;
                    }
            }
        }


        /// <summary>
        /// Completes the output for the current destination. It saves or closes files, converts
        /// WMF, and releases the objects created for that pass. Call it once after all drawing.
        /// FileImage and the metafile destinations need ReInit again before another pass.
        /// </summary>
        public void Flush()
        {
            // Disposing the graphics first ends recording into the metafile or drawing into the
            // bitmap before either is closed or saved. Form and Print graphics are kept here.
            if (m_graphics != null && m_destination != Destination.Print && m_destination != Destination.Form && m_bGraphicsDisposable)
            {
                m_graphics.Dispose();
                m_graphics = null;
            }
            switch (m_destination)
            {
                case Destination.ClipboardEMF:
                    throw new NotImplementedException("ClipboardEMF is not no longer supported as the system has been modified to use file saving in background.");
                case Destination.FileSVG:
                    {
                        // The whole SVG document is built in memory and then written to
                        // m_fileName. Clearing m_graphicsSVG afterwards stops later drawing and
                        // stencil calls from using it.
                        string write = m_graphicsSVG.WriteSVGString();

                        System.IO.StreamWriter file = System.IO.File.CreateText(m_fileName);
                        file.Write(write);
                        file.Close();

                        m_graphicsSVG = null;
                    }
                    break;
                case Destination.FileEMF:
                    {
                        // Closes the metafile object
                        if (m_mf != null)
                        {
                            // Disposing the metafile closes the EMF file. Afterwards, the
                            // reference graphics gives back its HDC and is released.
                            m_mf.Dispose();
                            m_mf = null;
                        }
                        //Closes the graphics object
                        if (m_g != null)
                        {
                            m_g.ReleaseHdc();
                            m_g.Dispose();
                            m_g = null;
                        }
                    }
                    break;
                case Destination.FileWMF:
                    //Closes the graphics object
                    if (m_g != null)
                    {
                        m_g.ReleaseHdc();
                        m_g.Dispose();
                        m_g = null;
                    }
                    // Closes the metafile object
                    if (m_mf != null)
                    {
                        m_mf.Dispose();
                        m_mf = null;
                    }
                    //Create the WMF[from the EMF] and delete the  EMF
                    ClipboardMetafileHelper.EMFtoWMF(m_dc.m_chart.Handle, m_strEmfTempFileForWMF, m_fileName);
                    WPF.Charting.ChartTools.DeleteFile(m_strEmfTempFileForWMF);
                    break;
                case Destination.FileImage:
                    // The format is chosen by case-sensitive substring tests on the whole name.
                    // For example, "a.jpeg" gives Jpeg, "a.JPG" and "a.tiff" give Png, and
                    // "x.gif.bmp" gives Gif because the Gif test comes before the Bmp test.
                    if (m_fileName.Contains(".jpg") || m_fileName.Contains(".jpeg"))
                        m_bitmap.Save(m_fileName, ImageFormat.Jpeg);
                    else if (m_fileName.Contains(".gif"))
                        m_bitmap.Save(m_fileName, ImageFormat.Gif);
                    else if (m_fileName.Contains(".bmp"))
                        m_bitmap.Save(m_fileName, ImageFormat.Bmp);
                    else // Default to Png
                        m_bitmap.Save(m_fileName, ImageFormat.Png);
                    // The bitmap is released after saving, so another FileImage pass needs ReInit
                    // to create a new one.
                    m_bitmap.Dispose();
                    m_bitmap = null;
                    break;
                case Destination.Form:
                    {
                        Graphics g = null;
                        if (g != null && m_dc != null && m_dc.m_chart.IsValidRef())
                        {
                            //Dont size check here. It causes trouble.
                            WPF.Charting.LightningChart chart = m_dc.m_chart;
                            WPF.Charting.Views.View2D view2D = chart.rbiwd as WPF.Charting.Views.View2D;
                            Bitmap bitmapForm = null;
                            if (view2D != null)
                            {
                                bitmapForm = view2D.m_bitmapForm;
                            }
                            if(bitmapForm !=null)
                            {
                                g.DrawImage(bitmapForm, new Point(0, 0));
                            }
                        }
                        if (g != null) g.Dispose();
                        g = null;
                    }
                    break;
                case Destination.Print:
                    {
                    }
                    break;
            }
        }

        /// <summary>
        /// Each item is drawn and then loses its brush and pen because DisposeAfter is true. The
        /// list cannot be drawn again with its own pens and brushes.
        /// </summary>
        internal void DrawWithDrawData(List<DrawDataGdi> listDD)
        {
            foreach (DrawDataGdi dd in listDD)
                DrawWithDrawData(dd, true);
        }


        /// <summary>
        /// Adds the rectangle, with its values truncated to integers, to the include path. Empty
        /// rectangles are ignored.
        /// </summary>
        internal void AddDrawDataToStencil(RD.RectangleRD clipRect)
        {
            AddDrawDataToPath(m_pathInclude, clipRect);
        }
        /// <summary>
        /// Null items are skipped inside AddDrawDataToPath, and only polygon, rectangle-list and
        /// triangle-list data adds any shape.
        /// </summary>
        internal void AddDrawDataToStencil(List<DrawDataGdi> listDD)
        {
            foreach (DrawDataGdi dd in listDD)
            {
                AddDrawDataToPath(m_pathInclude, dd);
            }
        }

        /// <summary>
        /// Same as AddDrawDataToStencil for a single item.
        /// </summary>
        internal void DrawDataAsStencil(DrawDataGdi dd)
        {
            AddDrawDataToStencil(dd);
        }

        /// <summary>
        /// Same as AddDrawDataToStencil for a rectangle.
        /// </summary>
        internal void DrawDataAsStencil(RD.RectangleRD rectF)
        {
            AddDrawDataToStencil(rectF);
        }
        /// <summary>
        /// Only the include path grows here. ExcludeDrawDataFromStencil fills the other path.
        /// </summary>
        internal void AddDrawDataToStencil(DrawDataGdi dd)
        {
            if (dd == null) return;
            AddDrawDataToPath(m_pathInclude, dd);
        }

        /// <summary>
        /// Replaces both paths with empty ones, so ApplyStencil does nothing until new shapes are
        /// added. The clip already set on the graphics is not changed.
        /// </summary>
        internal void ClearStencil()
        {
            if (m_pathInclude != null) m_pathInclude.Dispose();
            if (m_pathExclude != null) m_pathExclude.Dispose();
            m_pathInclude = new GraphicsPath(FillMode.Winding);
            m_pathExclude = new GraphicsPath(FillMode.Winding);

        }

        /// <summary>
        /// Intersects the current clip with the include path first, then removes the exclude path.
        /// For example, an include rectangle 0..100 and an exclude rectangle 40..60 leave 0..40 and
        /// 60..100 visible. Empty paths are skipped, so an unused include path does not clip
        /// everything away. The SVG surface is used only when no GDI+ graphics exists.
        /// </summary>
        internal void ApplyStencil()
        {
            if (m_graphics != null)
            {
                if (m_pathInclude != null && 0 < m_pathInclude.PointCount) m_graphics.SetClip(m_pathInclude, CombineMode.Intersect);
                if (m_pathExclude != null && 0 < m_pathExclude.PointCount) m_graphics.SetClip(m_pathExclude, CombineMode.Exclude);
            }
            else if (m_graphicsSVG != null)
            {
                if (m_pathInclude != null && 0 < m_pathInclude.PointCount) m_graphicsSVG.SetClip(m_pathInclude, CombineMode.Intersect);
                if (m_pathExclude != null && 0 < m_pathExclude.PointCount) m_graphicsSVG.SetClip(m_pathExclude, CombineMode.Exclude);
            }
        }

        /// <summary>
        /// Null data is ignored. Shapes go into the path that ApplyStencil subtracts.
        /// </summary>
        internal void ExcludeDrawDataFromStencil(DrawDataGdi dd)
        {
            if (dd == null) return;
            AddDrawDataToPath(m_pathExclude, dd);
        }


        /// <summary>
        /// Resets the GDI+ clip to m_drawRect and drops the SVG exclude path. The stencil paths
        /// keep their shapes until ClearStencil is called.
        /// </summary>
        internal void DisableStencil()
        {
            SetClipRect(m_drawRect);

            if (m_graphicsSVG != null) m_graphicsSVG.ResetExcludePath();
        }

        /// <summary>
        /// Values are truncated toward zero by the int casts. For example, X 10.7 and Width 5.9
        /// become 10 and 5.
        /// </summary>
        private static void AddDrawDataToPath(GraphicsPath path, RD.RectangleRD rectClip)
        {
            if (rectClip.IsEmpty) return;

            Rectangle rect = new Rectangle((int)rectClip.X, (int)rectClip.Y, (int)rectClip.Width, (int)rectClip.Height);

            path.AddRectangle(rect);
        }

        /// <summary>
        /// Adds the outline of polygon, rectangle-list or triangle-list data to a clip path. Any
        /// other draw type adds nothing.
        /// </summary>
        private static void AddDrawDataToPath(GraphicsPath path, DrawDataGdi dd)
        {
            if (dd == null) return;
            int count = dd.m_points.Count;
            switch (dd.m_ddType)
            {
                case DrawDataGdi.DDType.Polygon:
                    {
                        // A polygon needs at least three points, so smaller point sets are
                        // skipped.
                        if (3 > count) return;
                        PointF[] aPF = new PointF[dd.m_points.Count];
                        for (int i = 0; i < aPF.Length; i++)
                            aPF[i] = new PointF(
                                dd.m_points[i].X,
                                dd.m_points[i].Y);

                        path.AddPolygon(aPF);
                    }
                    break;
                case DrawDataGdi.DDType.RectList:
                    {
                        // Points are read as pairs of opposite corners, two per rectangle, so the
                        // point count must be even.
                        for (int i = 0; i < count;)
                        {
                            float fCoor1, fCoor2;
                            float fX;
                            float fY;
                            float fWidth;
                            float fHeight;

                            // The corners may come in either order. The smaller value becomes the
                            // left edge and the larger the right edge, and Y is handled the same
                            // way below.
                            if (dd.m_points[i + 1].X < dd.m_points[i].X)
                            {
                                fCoor1 = dd.m_points[i + 1].X;
                                fCoor2 = dd.m_points[i].X;
                            }
                            else
                            {
                                fCoor1 = dd.m_points[i].X;
                                fCoor2 = dd.m_points[i + 1].X;
                            }
                            // Clamping keeps huge values out of the path. For example, corners at
                            // X -2,000,000 and 50 give left edge -1,000,000 and width 1,000,050.
                            if (fCoor1 < MIN_COORDINATE_ON_CLIP)
                                fCoor1 = MIN_COORDINATE_ON_CLIP;
                            if (MAX_COORDINATE_ON_CLIP < fCoor2)
                                fCoor2 = MAX_COORDINATE_ON_CLIP;

                            fWidth = fCoor2 - fCoor1;
                            fX = fCoor1;

                            if (dd.m_points[i + 1].Y < dd.m_points[i].Y)
                            {
                                fCoor1 = dd.m_points[i + 1].Y;
                                fCoor2 = dd.m_points[i].Y;
                            }
                            else
                            {
                                fCoor1 = dd.m_points[i].Y;
                                fCoor2 = dd.m_points[i + 1].Y;
                            }
                            if (fCoor1 < MIN_COORDINATE_ON_CLIP)
                                fCoor1 = MIN_COORDINATE_ON_CLIP;
                            if (MAX_COORDINATE_ON_CLIP < fCoor2)
                                fCoor2 = MAX_COORDINATE_ON_CLIP;

                            fHeight = fCoor2 - fCoor1;
                            fY = fCoor1;

                            RectangleF rect = new RectangleF(fX, fY, fWidth, fHeight);
                            path.AddRectangle(rect);

                            i += 2;
                        }
                    }
                    break;
                case DrawDataGdi.DDType.TriangleList:
                    {
                        PointF[] aPF = new PointF[3];
                        // Three points per triangle, so the count must be a multiple of three.
                        // Each line reads X and then Y at the same index, and the i++ in the Y
                        // index moves on to the next point.
                        for (int i = 0; i < count; )
                        {
                            aPF[0] = new PointF(dd.m_points[i].X, dd.m_points[i++].Y);
                            aPF[1] = new PointF(dd.m_points[i].X, dd.m_points[i++].Y);
                            aPF[2] = new PointF(dd.m_points[i].X, dd.m_points[i++].Y);
                            path.AddPolygon(aPF);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Draws the draw data to the current graphics target and optionally disposes its brush and pen.
        /// </summary>
        internal void DrawWithDrawData(DrawDataGdi dd, bool DisposeAfter = true)
        {

            // Exceptions during drawing are caught below. The brush and pen are still disposed
            // afterwards when DisposeAfter is true.
            try
            {
                // Nothing is drawn for null data or for data with both point lists empty. The
                // dispose step after the try block still runs.
                if (!(dd != null && (0 < dd.m_points.Count || 0 < dd.m_points2nd.Count)))
                {
                    
                }
                else
                {
                    // At most one of these is true. If neither is true, for example when no target
                    // was created, the loops below run without drawing.
                    bool bDrawR = m_graphics != null && !(m_destination == Destination.FileSVG);
                    bool bDrawSVG = m_graphicsSVG != null && m_destination == Destination.FileSVG;

                    int count = dd.m_points.Count;

                    switch (dd.m_ddType)
                    {
                        case DrawDataGdi.DDType.Texture:
                            {
                                for (int i = 0; i < count; i++)
                                {
                                    if (bDrawR)
                                    {
                                        // Only the translation of the current transform is kept.
                                        // Rotation is applied first and the translation is
                                        // appended, so the image turns about its own center placed
                                        // at the point. For example, point (100, 50) with offset
                                        // (10, 0) and angle 30 draws the image rotated by -30
                                        // degrees around (110, 50).
                                        Matrix gt = m_graphics.Transform;
                                        float xd = gt.OffsetX;
                                        float yd = gt.OffsetY;
                                        m_graphics.Transform = new Matrix(); //reset rotation/translation so that the drawImage method works correctly
                                        m_graphics.RotateTransform(-dd.m_fBitmapAngle); //note that the bitmap.draw seems to rotate opposite way compared with ellipse.draw; Therefore "-" here
                                        m_graphics.TranslateTransform(dd.m_points[i].X + xd, dd.m_points[i].Y + yd, MatrixOrder.Append);
                                        m_graphics.DrawImage(dd.m_bitmap, -dd.m_fPointWidth / 2, -dd.m_fPointHeight / 2, dd.m_fPointWidth, dd.m_fPointHeight);
                                        // Restores the transform saved before the image was drawn,
                                        // so later primitives are unaffected.
                                        m_graphics.Transform = gt;

                                    }
                                    else if (bDrawSVG)
                                    {
                                        Matrix gt = m_graphicsSVG.Transform;
                                        float xd = gt.OffsetX;
                                        float yd = gt.OffsetY;
                                        //Reset rotation/translation so that the drawImage method works correctly.
                                        m_graphicsSVG.Transform = new Matrix();
                                        //Note that the bitmap.draw seems to rotate opposite way compared with ellipse.draw therefore "-" here.
                                        m_graphicsSVG.RotateTransform(-dd.m_fBitmapAngle);
                                        // This path centers the image by half the bitmap's pixel
                                        // size, using integer division, and draws it at its own
                                        // size. m_fPointWidth and m_fPointHeight are not used
                                        // here. For example, a width of 15 gives an offset of 7.
                                        m_graphicsSVG.TranslateTransform(dd.m_points[i].X + xd - dd.m_bitmap.Width / 2, dd.m_points[i].Y + yd - dd.m_bitmap.Height / 2, MatrixOrder.Append);
                                        m_graphicsSVG.DrawBitmap((Bitmap)dd.m_bitmap);
                                        m_graphicsSVG.Transform = gt;
                                    }
                                }
                            }
                            break;
                        case DrawDataGdi.DDType.Points:
                            {
                                // Per-point colors are used only when there is exactly one color
                                // for each point. Five points with five colors give five colors;
                                // five points with four colors all use dd.m_brush.
                                bool bIndividualColors = dd.m_colors.Count == dd.m_points.Count;

                                Brush brush = dd.m_brush;
                                SolidBrush individualperBrush = new SolidBrush(Color.Red);
                                if (bIndividualColors) brush = individualperBrush;

                                for (int i = 0; i < count; i++)
                                {

                                    if (bIndividualColors)
                                        individualperBrush.Color = dd.m_colors[i].ToWinFormsColor();

                                    // Each ellipse is centered on its point and sized by
                                    // m_fPointWidth and m_fPointHeight.
                                    if (bDrawR)
                                        m_graphics.FillEllipse(brush,
                                            dd.m_points[i].X - dd.m_fPointWidth / 2,
                                            dd.m_points[i].Y - dd.m_fPointHeight / 2,
                                            dd.m_fPointWidth,
                                            dd.m_fPointHeight);
                                    else if (bDrawSVG)
                                        m_graphicsSVG.FillEllipse(brush,
                                            dd.m_points[i].X - dd.m_fPointWidth / 2,
                                            dd.m_points[i].Y - dd.m_fPointHeight / 2,
                                            dd.m_fPointWidth,
                                            dd.m_fPointHeight);
                                }
                            }
                            break;
                        case DrawDataGdi.DDType.PointsColored:
                            {
                                // One brush is recolored for every point, so m_colors must hold at
                                // least as many entries as there are points.
                                SolidBrush coloredPointBrush = new SolidBrush(dd.m_colors[0].ToWinFormsColor());
                                for (int i = 0; i < count; i++)
                                {
                                    coloredPointBrush.Color = dd.m_colors[i].ToWinFormsColor();
                                    if (bDrawR)
                                        m_graphics.FillEllipse(coloredPointBrush,
                                            dd.m_points[i].X - dd.m_fPointWidth / 2,
                                            dd.m_points[i].Y - dd.m_fPointHeight / 2,
                                            dd.m_fPointWidth,
                                            dd.m_fPointHeight);
                                    else if (bDrawSVG)
                                        m_graphicsSVG.FillEllipse(coloredPointBrush,
                                            dd.m_points[i].X - dd.m_fPointWidth / 2,
                                            dd.m_points[i].Y - dd.m_fPointHeight / 2,
                                            dd.m_fPointWidth,
                                            dd.m_fPointHeight);
                                }
                            }
                            break;
                        case DrawDataGdi.DDType.CustomColoredPoints:
                            {

                                // Points are read as line segments j to j+1. The color index is j
                                // times the ratio of color count to point count, using integer
                                // division. For example, 4 points and 8 colors give a ratio of 2,
                                // so segments start at j=0 and j=2 and use colors 0 and 4. The
                                // pen's color is changed in place and keeps the last value.
                                int iDivider = dd.m_customcolors.Count / count;
                                int width = m_dc.m_chart.rbixd;
                                int height = m_dc.m_chart.rbixc;


                                RD.PointFloat[] dotData = dd.m_points.ToArray();
                                int j = 0;
                                count = dotData.Length;
                                while (j < count)
                                {
                                    if (j < dd.m_customcolors.Count)
                                    {
                                        dd.m_pen.Color = dd.m_customcolors[j * iDivider].ToWinFormsColor();

                                        if (bDrawR)
                                            m_graphics.DrawLine(dd.m_pen, new PointF(dotData[j].X, dotData[j].Y), new PointF(dotData[j + 1].X, dotData[j + 1].Y));
                                        else if (bDrawSVG)
                                            m_graphicsSVG.DrawLine(dd.m_pen, new PointF(dotData[j].X, dotData[j].Y), new PointF(dotData[j + 1].X, dotData[j + 1].Y));
                                    }
                                    j += 2;
                                }
                            }
                            break;
                        case DrawDataGdi.DDType.LineList:
                            {
                                // Points are read as segment pairs. When colors exist, each
                                // segment takes m_colors at its first point's index, so m_colors
                                // must reach every even index. The color is written onto dd.m_pen
                                // itself.
                                int i = 0;
                                count = dd.m_points.Count;
                                //checking many times a bool is faster than checking a region of data. So, if we run faster, it can be overlapping by "accident". Not by design :)
                                bool bIndividualColors = dd.m_colors.Count > 0;
                                while (i < count)
                                {
                                    if(bIndividualColors)
                                    {
                                        dd.m_pen.Color = dd.m_colors[i].ToWinFormsColor();
                                    }
                                    
                                    //c# seems to make clip by omitting line, if it has huge coordinates offsetted. So no sense trying to handle that here.
                                    if (bDrawR)
                                        m_graphics.DrawLine(dd.m_pen, new PointF(dd.m_points[i].X, dd.m_points[i].Y), new PointF(dd.m_points[i + 1].X, dd.m_points[i + 1].Y));
                                    else if (bDrawSVG)
                                        m_graphicsSVG.DrawLine(dd.m_pen, new PointF(dd.m_points[i].X, dd.m_points[i].Y), new PointF(dd.m_points[i + 1].X, dd.m_points[i + 1].Y));

                                    i += 2;
                                }
                            }
                            break;

                        case DrawDataGdi.DDType.LineStrip:
                            //if counting over 8000 points on a single run, it will use the DrawLines-method the undersired null-connectioncase
                            //so this routine splits them into smaller sets, which are connected as desired
                          
                            if (8000 < count)
                            {
                                int i = 0;
                                RD.PointFloat[] lineData = dd.m_points.ToArray();
                                count = lineData.Length;
                                while (i < count)
                                {
                                    int m_iUpperDataPoint = 8000;
                                    // The final chunk holds only the points that remain.
                                    if (dd.m_points.Count - i < 8000) m_iUpperDataPoint = dd.m_points.Count - i;
                                    PointF[] paintedLines = new PointF[m_iUpperDataPoint];
                                    for (int j = 0; j < m_iUpperDataPoint; j++)
                                    {
                                        paintedLines[j].X = lineData[j + i].X;
                                        paintedLines[j].Y = lineData[j + i].Y;
                                    }
                                    //c# clip has an offset from zero logic, which it seems to use in most cases. this means, clip is calculated very inefficiently with high offsets.
                                    if (bDrawR)
                                        m_graphics.DrawLines(dd.m_pen, paintedLines);
                                    else if (bDrawSVG)
                                        m_graphicsSVG.DrawLines(dd.m_pen, paintedLines);

                                    i = i + 7999;
                                }
                            }
                            else if (!(count < 2)) //more optimized but normal - much easier code at least ATM without remember how weird the needed data structure is
                            {
                                PointF[] paintedLines = new PointF[count];
                                for (int i = 0; i < paintedLines.Length; i++)
                                {
                                    paintedLines[i].X = dd.m_points[i].X;
                                    paintedLines[i].Y = dd.m_points[i].Y;
                                }

                                if (bDrawR)
                                    m_graphics.DrawLines(dd.m_pen, paintedLines);
                                else if (bDrawSVG)
                                    m_graphicsSVG.DrawLines(dd.m_pen, paintedLines);
                            }
                            break;
                        case DrawDataGdi.DDType.RectList:
                            {
                                for (int i = 0; i < count; )
                                {
                                    // The smaller coordinates of the pair give the corner; the
                                    // size is the absolute difference of the pair.
                                    float fx = (float)Math.Abs(dd.m_points[i + 1].X - dd.m_points[i].X);
                                    float fy = (float)Math.Abs(dd.m_points[i + 1].Y - dd.m_points[i].Y);
                                    // The comparison is false for NaN and infinity, so rectangles
                                    // with such sizes are skipped instead of filled.
                                    if(fx <= float.MaxValue && fy <= float.MaxValue)
                                    {
                                        RectangleF rect = new RectangleF(Math.Min(dd.m_points[i].X, dd.m_points[i + 1].X), Math.Min(dd.m_points[i].Y, dd.m_points[i + 1].Y),
                                             fx,
                                             fy);

                                        // When colors exist, each rectangle takes m_colors at its
                                        // first corner's index, and a temporary brush is disposed
                                        // after every fill.
                                        if (0 < dd.m_colors.Count)
                                        {
                                            using (Brush indivBrush = new SolidBrush(dd.m_colors[i].ToWinFormsColor()))
                                            if (bDrawR)
                                                m_graphics.FillRectangle(indivBrush, rect);
                                            else if (bDrawSVG)
                                                m_graphicsSVG.FillRectangle(indivBrush, rect);
                                        }
                                        else
                                        {
                                            if (bDrawR)
                                                m_graphics.FillRectangle(dd.m_brush, rect);
                                            else if (bDrawSVG)
                                                m_graphicsSVG.FillRectangle(dd.m_brush, rect);
                                        }
                                    }
                                    i += 2;
                                }
                            }
                            break;
                        case DrawDataGdi.DDType.TriangleList:
                            {
                                PointF[] aPF = new PointF[3];
                                for (int i = 0; i < count;)
                                {
                                    // As in the clip path, each line reads one point and advances
                                    // i. After three reads, i - 1 is the third vertex, which
                                    // selects the color; the first triangle uses color index 2.
                                    aPF[0] = new PointF(dd.m_points[i].X, dd.m_points[i++].Y);
                                    aPF[1] = new PointF(dd.m_points[i].X, dd.m_points[i++].Y);
                                    aPF[2] = new PointF(dd.m_points[i].X, dd.m_points[i++].Y);

                                    if (0 < dd.m_colors.Count)
                                    {
                                        using (Brush brush = new SolidBrush(dd.m_colors[i - 1].ToWinFormsColor()))

                                        if (bDrawR)
                                            m_graphics.FillPolygon(brush, aPF);
                                        else if (bDrawSVG)
                                            m_graphicsSVG.FillPolygon(brush, aPF);
                                    }
                                    else
                                    {
                                        if (bDrawR)
                                            m_graphics.FillPolygon(dd.m_brush, aPF);
                                        else if (bDrawSVG)
                                            m_graphicsSVG.FillPolygon(dd.m_brush, aPF);
                                    }
                                }
                            }
                            break;
                        case DrawDataGdi.DDType.Polygon:
                            {
                                // The whole point list is filled as one polygon with dd.m_brush.
                                // Colors are not used.
                                if (bDrawR)
                                    m_graphics.FillPolygon(dd.m_brush, dd.m_points.ToArray<PointF>());
                                else if (bDrawSVG)
                                    m_graphicsSVG.FillPolygon(dd.m_brush, dd.m_points.ToArray<PointF>());
                            }
                            break;
                        case DrawDataGdi.DDType.PolygonListFixed:

                            // Every polygon has the same number of points. Integer division drops
                            // leftover points; for example, 10 points with 4 per polygon give 2
                            // polygons and ignore the last 2 points. The count per polygon must
                            // not be zero.
                            int iPolygonCount = dd.m_points.Count / dd.m_iFixedPolygonPointCountPerPolygon;
                            int pointIndex = 0;
                            PointF[] aPTemp = new PointF[dd.m_iFixedPolygonPointCountPerPolygon];
                            PointF[] aPTemp2 = dd.m_points.ToArray<PointF>();
                            SolidBrush usedBrush = null;
                            System.Drawing.Color usedColor = Color.Black;

                            for (int i = 0; i < iPolygonCount; i++)
                            {
                                Array.Copy(aPTemp2, pointIndex, aPTemp, 0, dd.m_iFixedPolygonPointCountPerPolygon);
                                if (0 < dd.m_colors.Count)
                                {
                                    // The color comes from each polygon's first vertex. The brush
                                    // is reused while consecutive polygons share a color and
                                    // replaced when the color changes.
                                    if (usedBrush == null || usedColor != dd.m_colors[pointIndex].ToWinFormsColor())
                                    {
                                        usedColor = dd.m_colors[pointIndex].ToWinFormsColor();
                                        usedBrush = new SolidBrush(usedColor);
                                    }
                                    if (bDrawR)
                                        m_graphics.FillPolygon(usedBrush, aPTemp);
                                    else if (bDrawSVG)
                                        m_graphicsSVG.FillPolygon(usedBrush, aPTemp);



                                }
                                else
                                {
                                    if (bDrawR)
                                    {

                                        m_graphics.FillPolygon(dd.m_brush, aPTemp);


                                    }
                                    else if (bDrawSVG)
                                        m_graphicsSVG.FillPolygon(dd.m_brush, aPTemp);
                                }
                                // Moves to the first vertex of the next polygon.
                                pointIndex += dd.m_iFixedPolygonPointCountPerPolygon;
                            }
                            break;
                        case DrawDataGdi.DDType.Hexagon:
                            {
                                // Both point lists are drawn as triangles, three points each. The
                                // first list uses m_colors and the second uses m_customcolors,
                                // each indexed by the triangle's third vertex.
                                PointF[] aPF = new PointF[3];
                                int i = 0;
                                while (i < count)
                                {
                                    aPF[0] = new PointF(dd.m_points[i].X, dd.m_points[i++].Y);
                                    aPF[1] = new PointF(dd.m_points[i].X, dd.m_points[i++].Y);
                                    aPF[2] = new PointF(dd.m_points[i].X, dd.m_points[i++].Y);

                                    if (0 < dd.m_colors.Count)
                                    {
                                        using (Brush brush = new SolidBrush(dd.m_colors[i - 1].ToWinFormsColor()))
                                        if (bDrawR)
                                            m_graphics.FillPolygon(brush, aPF);
                                        else if (bDrawSVG)
                                            m_graphicsSVG.FillPolygon(brush, aPF);
                                    }
                                    else
                                    {
                                        if (bDrawR)
                                            m_graphics.FillPolygon(dd.m_brush, aPF);
                                        else if (bDrawSVG)
                                            m_graphicsSVG.FillPolygon(dd.m_brush, aPF);
                                    }
                                }
                                // The second list is used only when m_colors is not empty and
                                // m_customcolors has an entry at the third vertex. Otherwise
                                // dd.m_brush fills the triangle.
                                i = 0;
                                count = dd.m_points2nd.Count;
                                while (i < count)
                                {
                                    aPF[0] = new PointF(dd.m_points2nd[i].X, dd.m_points2nd[i++].Y);
                                    aPF[1] = new PointF(dd.m_points2nd[i].X, dd.m_points2nd[i++].Y);
                                    aPF[2] = new PointF(dd.m_points2nd[i].X, dd.m_points2nd[i++].Y);

                                    if (0 < dd.m_colors.Count && i - 1 < dd.m_customcolors.Count)
                                    {
                                        using (Brush brush = new SolidBrush(dd.m_customcolors[i - 1].ToWinFormsColor()))
                                        if (bDrawR)
                                            m_graphics.FillPolygon(brush, aPF);
                                        else if (bDrawSVG)
                                            m_graphicsSVG.FillPolygon(brush, aPF);
                                    }
                                    else
                                    {
                                        if (bDrawR)
                                            m_graphics.FillPolygon(dd.m_brush, aPF);
                                        else if (bDrawSVG)
                                            m_graphicsSVG.FillPolygon(dd.m_brush, aPF);
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception's HRESULT is compared with these two constants. Only a match
                // raises an Information chart message; any other exception is ignored. Primitives
                // after the failing one are not drawn.
                int hrOverflow = unchecked((int)0x80131516);
                int hrFail = unchecked((int)0x80004005);
                if (Marshal.GetHRForException(ex).Equals(hrOverflow) ||
                    Marshal.GetHRForException(ex).Equals(hrFail))
                {
                    m_chart.OnChartMessage(WPF.Charting.MessageSeverity.Information, WPF.Charting.MessageType.DrawingOfImageFailed, this, "Points are very far. Please unzoom a bit and retry.", ex.StackTrace, false, ex);
                }
            }
            // Pass false to keep the brush and pen for another draw. Setting dd to null affects
            // only the local reference.
            if (DisposeAfter)
            {
                DisposeDrawData(dd);
                dd = null;
            }
        }

        /// <summary>
        /// Disposes the brush and pen and sets both to null. A repeated call finds them null and
        /// does nothing, and a null argument is ignored.
        /// </summary>
        public static void DisposeDrawData(DrawDataGdi dd)
        {
            if (dd != null)
            {
                if (dd.m_brush != null)
                {
                    dd.m_brush.Dispose();
                    dd.m_brush = null;
                }
                if (dd.m_pen != null)
                {
                    dd.m_pen.Dispose();
                    dd.m_pen = null;
                }
            }
        }
        /// <summary>
        /// Instance wrapper around the static DisposeDrawData.
        /// </summary>
        public void DisposeDD(DrawDataGdi dd)
        {
            DisposeDrawData(dd);
        }
        #endregion

    }
}
