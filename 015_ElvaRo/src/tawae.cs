/*
 * Draws chart primitives with GDI+ onto one destination chosen by the owner: a bitmap saved as an
 * image file, an EMF metafile, an SVG writer (tavyw), a view's back-buffer bitmap, or a print
 * Graphics owned elsewhere. rbhmd must run first to build the surface for the owner's current
 * destination. Drawing calls then go to rbhlj or, for SVG, to rbhlk, and rbgbz finishes the output
 * before Dispose frees what remains. Builder methods turn lines, rectangles, markers, bars, arrows
 * and text into tawab primitives that carry points, a kind, a pen and a brush; rbhme switches on
 * the kind to draw them and by default disposes their pen and brush afterwards. Clipping is shared
 * state: a rectangle plus two winding paths, one to include and one to exclude, which rbhmv and
 * rbhmi combine into the live clip.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Views;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Primitives;
using Brush = System.Drawing.Brush;
using Matrix = System.Drawing.Drawing2D.Matrix;
using PointF = System.Drawing.PointF;
using Rectangle = System.Drawing.Rectangle;

/// <summary>
/// tawae - RenderingEngineGdi
/// </summary>
internal class tawae : IDisposable
{
    /// <summary>
    /// The owner supplies the destination (rbhkf), the output path (rbhkg), the chart whose rbixd
    /// and rbixc give the bitmap width and height, and the print Graphics. rbhmd reads all of these
    /// afresh on every call.
    /// </summary>
    private tawaa rbhli;
    /// <summary>
    /// The GDI+ surface every drawing method tries first. It stays null for SVG output and after
    /// rbgbz or Dispose, and the Form case leaves it unset when the view is not a View2D. Methods
    /// check it, or the destination, before falling back to rbhlk.
    /// </summary>
    internal Graphics rbhlj;
    /// <summary>
    /// SVG writer, created by rbhmd only for FileSVG. Drawing code uses it when rbhlj is null or
    /// the destination is FileSVG; rbgbz turns it into text and drops it.
    /// </summary>
    internal tavyw rbhlk;
    /// <summary>
    /// Graphics over a reference bitmap whose device context is handed to the Metafile constructor
    /// for FileEMF. Its HDC stays acquired from GetHdc until rbgbz or rbgkz calls ReleaseHdc, which
    /// has to happen before this Graphics is disposed.
    /// </summary>
    private Graphics rbhll;
    /// <summary>
    /// Metafile being recorded for FileEMF; rbhlj draws into it, and disposing it in rbgbz
    /// completes the file on disk.
    /// </summary>
    private Metafile rbhlm;
    /// <summary>
    /// Bitmap behind rbhlj for FileImage, saved by rbgbz, and the reference bitmap for FileEMF.
    /// </summary>
    private Bitmap rbhkn;
    /// <summary>
    /// Output path copied from the owner's rbhkg by rbhmd; the FileImage, FileEMF and FileSVG
    /// branches throw when it is null.
    /// </summary>
    private string rbhln;
    /// <summary>
    /// Static index list that rbeqz hands out as the hexagon fill indices; rbeth reads it as a
    /// triangle strip and skips any window of three that repeats an index.
    /// </summary>
    private static uint[] rbhlx = new uint[] { 0u, 1u, 2u, 0u, 3u, 0u, 4u, 0u, 5u, 0u, 6u, 0u, 1u };
    [NonSerialized]
    private RectangleRD rbhlp;
    /// <summary>
    /// Destination snapshot taken from the owner in rbhmd; it chooses the branch in rbgbz, rbhme,
    /// the text methods and the bitmap-fill method.
    /// </summary>
    private ElvaRo.Common.InternalEnums.Destination rbhkf;
    /// <summary>
    /// True while rbhlj was created by this instance and must be disposed by it. The Print branch
    /// of rbhmd sets it false because that Graphics belongs to the owner.
    /// </summary>
    private bool rbhlo = true;
    internal bool rbhlq = true;
    internal bool rbhlr;
    internal bool rbhls = true;
    /// <summary>
    /// Set as soon as rbgkz runs, whether or not it releases the GDI objects.
    /// </summary>
    internal bool rbfgd;
    [NonSerialized]
    private GraphicsPath rbhlt = new GraphicsPath(FillMode.Winding);
    [NonSerialized]
    private GraphicsPath rbhlu = new GraphicsPath(FillMode.Winding);
    [NonSerialized]
    private static RectangleF rbhly = new RectangleF(0f, 0f, 2000f, 2000f);
    /// <summary>
    /// Limits for rectangle edges added to clip paths in rbhml: a left or top below -1e6 is raised
    /// to -1e6, and a right or bottom above 1e6 is lowered to 1e6.
    /// </summary>
    private const float rbhlv = -1E+06f;
    private const float rbhlw = 1E+06f;
    private ColorRD[] rbhlz;
    private float[][] rbhma;
    /// <summary>
    /// Chart that receives warning and information messages, whose rendering engine may measure
    /// text in rbhnd, and whose XY view maps series data to screen points.
    /// </summary>
    private ElvaRo.WPF.Charting.LightningChart rbemg;

    /// <summary>
    /// Stores the owner and chart and builds the drawing surface at once, so the owner's
    /// destination, path and chart size must already be valid when this runs.
    /// </summary>
    public tawae(tawaa owner, ElvaRo.WPF.Charting.LightningChart chart)
    {
        rbhli = owner;
        rbemg = chart;
        rbhmc();
    }

    /// <summary>
    /// Releases the GDI objects this instance created; a Print Graphics is left to its owner.
    /// </summary>
    public void Dispose()
    {
        // Passing true releases the GDI objects as well as clearing the references;
        // SuppressFinalize then tells the runtime no finalization is needed for this object.
        rbgkz(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Marks the instance disposed, then, when called from Dispose, frees the owned surface, the
    /// EMF helper Graphics after releasing its HDC, the metafile, the bitmap and both clip paths.
    /// The four resource fields are nulled in either case, so a later rbhmd or rbgbz finds nothing
    /// left to dispose.
    /// </summary>
    private void rbgkz(bool disposing)
    {
        rbfgd = true;
        if (disposing)
        {
            // The Print Graphics is never disposed here, and neither is any Graphics whose
            // ownership flag is false.
            if (rbhlj != null && rbhkf != ElvaRo.Common.InternalEnums.Destination.Print && rbhlo)
            {
                rbhlj.Dispose();
            }
            if (rbhll != null)
            {
                // Release pairs with the GetHdc done in the FileEMF branch of rbhmd; the HDC is
                // handed back before the Graphics that issued it is disposed.
                rbhll.ReleaseHdc();
                rbhll.Dispose();
            }
            if (rbhlm != null)
            {
                rbhlm.Dispose();
            }
            if (rbhkn != null)
            {
                rbhkn.Dispose();
            }
            if (rbhlt != null)
            {
                rbhlt.Dispose();
            }
            if (rbhlu != null)
            {
                rbhlu.Dispose();
            }
        }
        rbhlj = null;
        rbhll = null;
        rbhlm = null;
        rbhkn = null;
    }

    /// <summary>
    /// Forwards to rbhmd, so construction builds the surface by the same path that later rebuilds
    /// use.
    /// </summary>
    private void rbhmc()
    {
        rbhmd();
    }

    /// <summary>
    /// Builds the drawing surface for the owner's current destination and path. An owned Graphics
    /// and the bitmap left from a previous call are disposed first, the destination and path are
    /// copied, and one branch creates the matching target and returns. A Form destination without a
    /// View2D, and any destination with no case, create nothing, so rbhlj keeps whatever survived
    /// the disposal step: null, unless it held a Graphics this instance did not own.
    /// </summary>
    public void rbhmd()
    {
        // Only an owned Graphics is disposed here; a Print Graphics from an earlier call is kept
        // and can still be in rbhlj when no branch below replaces it.
        if (rbhlj != null && rbhlo)
        {
            rbhlj.Dispose();
            rbhlj = null;
        }
        if (rbhkn != null)
        {
            rbhkn.Dispose();
            rbhkn = null;
        }
        // The destination and path are snapshots: changing them on the owner has no effect here
        // until rbhmd runs again.
        rbhkf = rbhli.rbhkf;
        rbhln = rbhli.rbhkg;
        // Branches that create a Graphics leave the flag true and Print sets it false; the default
        // branch puts back the value from before this call, since it creates nothing.
        bool previousOwnsGraphics = rbhlo;
        rbhlo = true;
        switch (rbhkf)
        {
            // Image file: a bitmap of the chart's pixel size backs the Graphics, and rbgbz later
            // saves it in a format picked from the path.
            case ElvaRo.Common.InternalEnums.Destination.FileImage:
                if (rbhln != null)
                {
                    if (rbhkn != null)
                    {
                        rbhkn.Dispose();
                    }
                    rbhkn = new Bitmap(rbhli.rbemg.rbixd, rbhli.rbemg.rbixc);
                    rbhlj = Graphics.FromImage(rbhkn);
                    return;
                }
                // Without a path rbgbz would have nowhere to save, so setup stops with an
                // exception.
                throw new Exception("Internal error: path is null.");
            case ElvaRo.Common.InternalEnums.Destination.ClipboardEMF:
                // Clipboard EMF is not supported by this engine; requesting it throws here and
                // again in rbgbz.
                throw new NotImplementedException("GdipCairoSupport.dll is required for cairo support");
            // EMF file: the metafile is recorded against the device context of a chart-sized
            // bitmap. EmfPlusDual stores GDI+ records together with plain GDI records, so the file
            // can be played by readers of either kind.
            case ElvaRo.Common.InternalEnums.Destination.FileEMF:
                if (rbhln != null)
                {
                    if (rbhkn != null)
                    {
                        rbhkn.Dispose();
                    }
                    rbhkn = new Bitmap(rbhli.rbemg.rbixd, rbhli.rbemg.rbixc);
                    // A helper Graphics left from an earlier EMF run is released, HDC first,
                    // before a new one is taken.
                    if (rbhll != null)
                    {
                        rbhll.ReleaseHdc();
                        rbhll.Dispose();
                    }
                    rbhll = Graphics.FromImage(rbhkn);
                    if (rbhlm != null)
                    {
                        rbhlm.Dispose();
                    }
                    // The Metafile constructor creates the file at the path; the HDC obtained here
                    // is held until rbgbz releases it after the recording is closed.
                    rbhlm = new Metafile(rbhln, rbhll.GetHdc(), EmfType.EmfPlusDual);
                    // Drawing goes into the metafile, not into the reference bitmap.
                    rbhlj = Graphics.FromImage(rbhlm);
                    return;
                }
                throw new Exception("Internal error.");
            // SVG: no Graphics is created, so drawing methods route to the new writer, which is
            // sized from the chart passed to the constructor rather than from the owner's chart.
            case ElvaRo.Common.InternalEnums.Destination.FileSVG:
                if (rbhln != null)
                {
                    rbhlk = new tavyw(rbemg.rbixd, rbemg.rbixc);
                    return;
                }
                throw new Exception("Internal error.");
            case ElvaRo.Common.InternalEnums.Destination.Form:
                // Form: the surface is the View2D's back-buffer bitmap, which is replaced only
                // when missing or when its size differs from the chart, so redraws at the same
                // size reuse it.
                if (rbhli.rbemg.rbiwd != null && rbhli.rbemg.rbiwd is View2D)
                {
                    View2D view2D = rbhli.rbemg.rbiwd as View2D;
                    // The view's resizing flag is captured here and written back after the bitmap
                    // work, leaving it at the value it had on entry.
                    bool resizing = view2D.m_bResizing;
                    if (view2D.m_bitmapForm == null || view2D.m_bitmapForm.Width != rbhli.rbemg.rbixd || view2D.m_bitmapForm.Height != rbhli.rbemg.rbixc)
                    {
                        if (view2D.m_bitmapForm != null)
                        {
                            view2D.m_bitmapForm.Dispose();
                            view2D.m_bitmapForm = null;
                        }
                        view2D.m_bitmapForm = new Bitmap(rbhli.rbemg.rbixd, rbhli.rbemg.rbixc);
                    }
                    // The Graphics is owned here and disposed on the next rbhmd, while the bitmap
                    // stays with the view.
                    rbhlj = Graphics.FromImage(view2D.m_bitmapForm);
                    view2D.m_bResizing = resizing;
                    return;
                }
                break;
            // Print: the owner's Graphics is used as is and marked not owned, so rbgkz, rbhmd and
            // rbgbz never dispose it.
            case ElvaRo.Common.InternalEnums.Destination.Print:
                rbhlj = rbhli.rbemg.rbiwr;
                rbhlo = false;
                return;
            default:
                // Destinations without a case create nothing, so the previous ownership flag is
                // kept for whatever rbhlj still holds.
                rbhlo = previousOwnsGraphics;
                break;
        }
    }

    /// <summary>
    /// Finishes output once drawing is done. An owned Graphics is disposed first, except for Print
    /// and for the enum's default destination, and then the destination decides the rest: SVG text
    /// is written to the path, the EMF recording is closed, or the image bitmap is saved and
    /// released. Form and Print need no further work here.
    /// </summary>
    public void rbgbz()
    {
        if (rbhlj != null && rbhkf != ElvaRo.Common.InternalEnums.Destination.Print && rbhkf != default(ElvaRo.Common.InternalEnums.Destination) && rbhlo)
        {
            rbhlj.Dispose();
            rbhlj = null;
        }
        switch (rbhkf)
        {
            case ElvaRo.Common.InternalEnums.Destination.ClipboardEMF:
                throw new NotImplementedException(tawgm.rbqwg(25424));
            case ElvaRo.Common.InternalEnums.Destination.FileSVG:
                {
                    // The writer produces the whole document as one string, which is written to
                    // the path; File.CreateText creates the file or overwrites an existing one.
                    string svgText = rbhlk.rbhdu();
                    System.IO.StreamWriter writer = System.IO.File.CreateText(rbhln);
                    writer.Write(svgText);
                    writer.Close();
                    // Once the writer is dropped, text measuring and drawing after this call no
                    // longer find an SVG target.
                    rbhlk = null;
                    break;
                }
            case ElvaRo.Common.InternalEnums.Destination.FileEMF:
                // The metafile is disposed first to end the recording, then the reference HDC is
                // released and its Graphics disposed; both fields are nulled so rbgkz skips them.
                if (rbhlm != null)
                {
                    rbhlm.Dispose();
                    rbhlm = null;
                }
                if (rbhll != null)
                {
                    rbhll.ReleaseHdc();
                    rbhll.Dispose();
                    rbhll = null;
                }
                break;
            case ElvaRo.Common.InternalEnums.Destination.FileImage:
                // The format comes from a case-sensitive substring test on the path: ".jpg" or
                // ".jpeg" gives JPEG, then ".gif", then ".bmp", and anything else PNG. For example
                // "chart.bmp" is saved as BMP, while "chart.tiff" and "chart.JPG" are both saved
                // as PNG.
                if (rbhln.Contains(".jpg") || rbhln.Contains(".jpeg"))
                {
                    rbhkn.Save(rbhln, ImageFormat.Jpeg);
                }
                else if (rbhln.Contains(".gif"))
                {
                    rbhkn.Save(rbhln, ImageFormat.Gif);
                }
                else if (rbhln.Contains(".bmp"))
                {
                    rbhkn.Save(rbhln, ImageFormat.Bmp);
                }
                else
                {
                    rbhkn.Save(rbhln, ImageFormat.Png);
                }
                // rbhlj, which drew on this bitmap, was disposed at the top of the method, so the
                // bitmap can be released right after saving.
                rbhkn.Dispose();
                rbhkn = null;
                break;
        }
    }

    /// <summary>
    /// Draws each primitive in order and disposes each one's pen and brush once it is drawn.
    /// </summary>
    internal void rbhme(List<tawab> primitives)
    {
        foreach (tawab primitive in primitives)
        {
            rbhme(primitive, true);
        }
    }

    /// <summary>
    /// Adds a rectangle to the inclusion path; it takes effect only when rbhmi applies the paths.
    /// </summary>
    internal void rbhmf(RectangleRD rect)
    {
        rbhml(rbhlt, rect);
    }

    /// <summary>
    /// Adds every primitive's outline to the inclusion path in list order.
    /// </summary>
    internal void rbhmf(List<tawab> primitives)
    {
        foreach (tawab primitive in primitives)
        {
            rbhml(rbhlt, primitive);
        }
    }

    /// <summary>
    /// Alias of rbhmf for a single primitive.
    /// </summary>
    internal void rbhmg(tawab primitive)
    {
        rbhmf(primitive);
    }

    /// <summary>
    /// Alias of rbhmf for a rectangle.
    /// </summary>
    internal void rbhmg(RectangleRD rect)
    {
        rbhmf(rect);
    }

    /// <summary>
    /// Null primitives are ignored; others add whatever outline rbhml builds for their kind.
    /// </summary>
    internal void rbhmf(tawab primitive)
    {
        if (primitive == null)
        {
            return;
        }
        rbhml(rbhlt, primitive);
    }

    /// <summary>
    /// Replaces both clip paths with empty ones. Because rbhmi skips paths with no points, calling
    /// it right after this adds no path clip at all.
    /// </summary>
    internal void rbhmh()
    {
        if (rbhlt != null)
        {
            rbhlt.Dispose();
        }
        if (rbhlu != null)
        {
            rbhlu.Dispose();
        }
        rbhlt = new GraphicsPath(FillMode.Winding);
        rbhlu = new GraphicsPath(FillMode.Winding);
    }

    /// <summary>
    /// Applies the two paths to the current clip: the inclusion path is intersected, then the
    /// exclusion path is cut out of the result, so an area in both ends up excluded. Empty paths
    /// are skipped, since intersecting with an empty path would leave nothing drawable. The
    /// Graphics takes priority; the SVG writer gets the same two steps through rbrhi only when
    /// there is no Graphics.
    /// </summary>
    internal void rbhmi()
    {
        if (rbhlj != null)
        {
            if (rbhlt != null && 0 < rbhlt.PointCount)
            {
                rbhlj.SetClip(rbhlt, CombineMode.Intersect);
            }
            if (rbhlu != null && 0 < rbhlu.PointCount)
            {
                rbhlj.SetClip(rbhlu, CombineMode.Exclude);
            }
        }
        else if (rbhlk != null)
        {
            if (rbhlt != null && 0 < rbhlt.PointCount)
            {
                rbhlk.rbrhi(rbhlt, CombineMode.Intersect);
            }
            if (rbhlu != null && 0 < rbhlu.PointCount)
            {
                rbhlk.rbrhi(rbhlu, CombineMode.Exclude);
            }
        }
    }

    /// <summary>
    /// Adds a primitive's outline to the exclusion path; null is ignored.
    /// </summary>
    internal void rbhmj(tawab primitive)
    {
        if (primitive == null)
        {
            return;
        }
        rbhml(rbhlu, primitive);
    }

    /// <summary>
    /// Reapplies the stored clip rectangle through rbhmv, then calls the SVG writer's rbhgy when a
    /// writer exists.
    /// </summary>
    internal void rbhmk()
    {
        rbhmv(rbhlp);
        if (rbhlk != null)
        {
            rbhlk.rbhgy();
        }
    }

    /// <summary>
    /// Adds a rectangle to a path after truncating each value to an integer, so X 10.7 and width
    /// 5.9 become 10 and 5. An empty rectangle adds nothing.
    /// </summary>
    private static void rbhml(GraphicsPath path, RectangleRD rect)
    {
        if (rect.IsEmpty)
        {
            return;
        }
        Rectangle pathRect = new Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
        path.AddRectangle(pathRect);
    }

    /// <summary>
    /// Turns a primitive into path figures by kind: the polygon kind adds one polygon of all its
    /// points, the rectangle kind reads its points as corner pairs, and the triangle-list kind adds
    /// one closed triangle per three points. Any other kind, such as lines or ellipses, adds
    /// nothing to the path.
    /// </summary>
    private static void rbhml(GraphicsPath path, tawab primitive)
    {
        if (primitive == null)
        {
            return;
        }
        int count = primitive.rbhkh.Count;
        switch (primitive.rbhkk)
        {
            case tawab.hsgym.rbhla:
                // Fewer than three points enclose no area, so such a polygon is left out.
                if (3 <= count)
                {
                    PointF[] polygon = new PointF[primitive.rbhkh.Count];
                    for (int i = 0; i < polygon.Length; i++)
                    {
                        polygon[i] = new PointF(primitive.rbhkh[i].X, primitive.rbhkh[i].Y);
                    }
                    path.AddPolygon(polygon);
                }
                break;
            case tawab.hsgym.rbhkz:
                // Each pair holds two opposite corners in either order; sorting them keeps width
                // and height non-negative. For (50, 80) and (10, 20) the rectangle becomes left
                // 10, top 20, width 40, height 60.
                for (int i = 0; i < count; i += 2)
                {
                    float left;
                    float right;
                    if (primitive.rbhkh[i + 1].X < primitive.rbhkh[i].X)
                    {
                        left = primitive.rbhkh[i + 1].X;
                        right = primitive.rbhkh[i].X;
                    }
                    else
                    {
                        left = primitive.rbhkh[i].X;
                        right = primitive.rbhkh[i + 1].X;
                    }
                    // Edges are clamped into ±1e6 before the size is computed; a right edge of 5e7
                    // becomes 1e6.
                    if (left < rbhlv)
                    {
                        left = rbhlv;
                    }
                    if (rbhlw < right)
                    {
                        right = rbhlw;
                    }
                    float top;
                    float bottom;
                    if (primitive.rbhkh[i + 1].Y < primitive.rbhkh[i].Y)
                    {
                        top = primitive.rbhkh[i + 1].Y;
                        bottom = primitive.rbhkh[i].Y;
                    }
                    else
                    {
                        top = primitive.rbhkh[i].Y;
                        bottom = primitive.rbhkh[i + 1].Y;
                    }
                    if (top < rbhlv)
                    {
                        top = rbhlv;
                    }
                    if (rbhlw < bottom)
                    {
                        bottom = rbhlw;
                    }
                    // Width and height come from the sorted and clamped edges, so the figure added
                    // is never inverted.
                    path.AddRectangle(new RectangleF(left, top, right - left, bottom - top));
                }
                break;
            case tawab.hsgym.rbgus:
                {
                    PointF[] triangle = new PointF[3];
                    // The index advances inside the reads, three per triangle, so the point count
                    // is expected to be a multiple of three.
                    for (int i = 0; i < count;)
                    {
                        // Arguments are evaluated left to right, so X is read at i before the i++
                        // in the Y read moves on; both values come from the same point.
                        triangle[0] = new PointF(primitive.rbhkh[i].X, primitive.rbhkh[i++].Y);
                        triangle[1] = new PointF(primitive.rbhkh[i].X, primitive.rbhkh[i++].Y);
                        triangle[2] = new PointF(primitive.rbhkh[i].X, primitive.rbhkh[i++].Y);
                        path.AddPolygon(triangle);
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Central drawing routine. A primitive is drawn only when it has points in rbhkh or rbhki; the
    /// target is the Graphics unless the destination is SVG, where it is the writer, and with
    /// neither the loops run without drawing. The switch on the kind selects how points, pen,
    /// brush, sizes and colors are used. Exceptions are caught: two specific HRESULTs raise an
    /// information message on the chart and the rest are dropped. Afterwards the pen and brush are
    /// disposed unless disposeAfterDrawing is false.
    /// </summary>
    internal void rbhme(tawab primitive, bool disposeAfterDrawing = true)
    {
        try
        {
            if (primitive != null && (0 < primitive.rbhkh.Count || 0 < primitive.rbhki.Count))
            {
                // Both flags are computed once; at most one can be true because they test opposite
                // destinations.
                bool toGraphics = rbhlj != null && !(rbhkf == ElvaRo.Common.InternalEnums.Destination.FileSVG);
                bool toSvg = rbhlk != null && rbhkf == ElvaRo.Common.InternalEnums.Destination.FileSVG;
                // count covers only rbhkh, so a primitive whose points are all in rbhki gets a
                // count of 0; only the rbgtf case reads rbhki.
                int count = primitive.rbhkh.Count;

                // Draws the collected run when it holds at least two points, the minimum DrawLines
                // accepts, and then clears it for the next run.
                void FlushLineStrip(List<PointF> strip)
                {
                    if (1 < strip.Count)
                    {
                        if (toGraphics)
                        {
                            rbhlj.DrawLines(primitive.rbhkl, strip.ToArray());
                        }
                        else if (toSvg)
                        {
                            rbhlk.rbrgl(primitive.rbhkl, strip.ToArray());
                        }
                        strip.Clear();
                    }
                }

                switch (primitive.rbhkk)
                {
                    // Bitmap markers: each point gets the image centred on it, rotated by -rbhko
                    // degrees. The current transform's translation is kept but any scale or
                    // rotation in it is dropped: the transform is rebuilt as rotate then translate
                    // to point plus offset, and the image is drawn from (-w/2, -h/2) so its centre
                    // sits on the origin. With point (100, 50), offset (10, 0) and size 20 by 10
                    // the image is centred at (110, 50). The saved transform is restored after
                    // each image.
                    case tawab.hsgym.rbekd:
                        for (int i = 0; i < count; i++)
                        {
                            if (toGraphics)
                            {
                                Matrix savedTransform = rbhlj.Transform;
                                float offsetX = savedTransform.OffsetX;
                                float offsetY = savedTransform.OffsetY;
                                rbhlj.Transform = new Matrix();
                                rbhlj.RotateTransform(-primitive.rbhko);
                                rbhlj.TranslateTransform(primitive.rbhkh[i].X + offsetX, primitive.rbhkh[i].Y + offsetY, MatrixOrder.Append);
                                rbhlj.DrawImage(primitive.rbhkn, -primitive.rbhkp / 2f, -primitive.rbhkq / 2f, primitive.rbhkp, primitive.rbhkq);
                                rbhlj.Transform = savedTransform;
                            }
                            else if (toSvg)
                            {
                                // The SVG branch builds the same transform on the writer's matrix,
                                // but centres using the bitmap's own pixel size, halved with
                                // integer division, instead of rbhkp and rbhkq.
                                Matrix savedMatrix = rbhlk.rbhdj;
                                float offsetX = savedMatrix.OffsetX;
                                float offsetY = savedMatrix.OffsetY;
                                rbhlk.rbhdj = new Matrix();
                                rbhlk.rbrgi(-primitive.rbhko);
                                rbhlk.rbrgg(
                                    primitive.rbhkh[i].X + offsetX - ((Bitmap)primitive.rbhkn).Width / 2,
                                    primitive.rbhkh[i].Y + offsetY - ((Bitmap)primitive.rbhkn).Height / 2,
                                    MatrixOrder.Append);
                                rbhlk.rbhhi((Bitmap)primitive.rbhkn);
                                rbhlk.rbhdj = savedMatrix;
                            }
                        }
                        break;
                    // Filled ellipses of rbhkp by rbhkq centred on each point; a point at (30, 40)
                    // with size 8 by 6 fills the box at (26, 37, 8, 6).
                    case tawab.hsgym.rbgup:
                        {
                            // Per-point colors are used only when there is exactly one color per
                            // point; then a single SolidBrush is recolored for each point instead
                            // of the primitive's brush.
                            bool perPointColors = primitive.m_colors.Count == primitive.rbhkh.Count;
                            Brush fillBrush = primitive.rbhkm;
                            // The using block disposes the helper brush after the loop; its
                            // initial red is overwritten before the first Graphics fill whenever
                            // it is used.
                            using (SolidBrush colorBrush = new SolidBrush(System.Drawing.Color.Red))
                            {
                                if (perPointColors)
                                {
                                    fillBrush = colorBrush;
                                }
                                for (int i = 0; i < count; i++)
                                {
                                    if (perPointColors)
                                    {
                                        colorBrush.Color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(primitive.m_colors[i]);
                                    }
                                    if (toGraphics)
                                    {
                                        rbhlj.FillEllipse(fillBrush, primitive.rbhkh[i].X - primitive.rbhkp / 2f, primitive.rbhkh[i].Y - primitive.rbhkq / 2f, primitive.rbhkp, primitive.rbhkq);
                                    }
                                    else if (toSvg)
                                    {
                                        rbhlk.rbrgy(primitive.rbhkm, primitive.rbhkh[i].X - primitive.rbhkp / 2f, primitive.rbhkh[i].Y - primitive.rbhkq / 2f, primitive.rbhkp, primitive.rbhkq);
                                    }
                                }
                            }
                            break;
                        }
                    // Ellipses each filled with their own color from m_colors, which must hold at
                    // least one entry per point; the brush is created once and recolored per
                    // point.
                    case tawab.hsgym.rbhky:
                        using (SolidBrush colorBrush = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(primitive.m_colors[0])))
                        {
                            for (int i = 0; i < count; i++)
                            {
                                colorBrush.Color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(primitive.m_colors[i]);
                                if (toGraphics)
                                {
                                    rbhlj.FillEllipse(colorBrush, primitive.rbhkh[i].X - primitive.rbhkp / 2f, primitive.rbhkh[i].Y - primitive.rbhkq / 2f, primitive.rbhkp, primitive.rbhkq);
                                }
                                else if (toSvg)
                                {
                                    rbhlk.rbrgy(colorBrush, primitive.rbhkh[i].X - primitive.rbhkp / 2f, primitive.rbhkh[i].Y - primitive.rbhkq / 2f, primitive.rbhkp, primitive.rbhkq);
                                }
                            }
                        }
                        break;
                    // Separate segments from point pairs, each colored from rbhkj. The color index
                    // is i times colorStep, the integer ratio of colors to points; with 4 points
                    // and 4 colors the step is 1, so the segments starting at points 0 and 2 take
                    // colors 0 and 2.
                    case tawab.hsgym.rbhkx:
                        {
                            int colorStep = primitive.rbhkj.Count / count;
                            ElvaRo.RenderingDefinitions.PointFloat[] linePoints = primitive.rbhkh.ToArray();
                            for (int i = 0; i < linePoints.Length; i += 2)
                            {
                                if (i < primitive.rbhkj.Count)
                                {
                                    // The primitive's own pen is recolored for every segment, so
                                    // after drawing it holds the last segment's color.
                                    primitive.rbhkl.Color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(primitive.rbhkj[i * colorStep]);
                                    if (toGraphics)
                                    {
                                        rbhlj.DrawLine(primitive.rbhkl, new PointF(linePoints[i].X, linePoints[i].Y),
                                            new PointF(linePoints[i + 1].X, linePoints[i + 1].Y));
                                    }
                                    else if (toSvg)
                                    {
                                        rbhlk.rbjtd(primitive.rbhkl, new PointF(linePoints[i].X, linePoints[i].Y),
                                            new PointF(linePoints[i + 1].X, linePoints[i + 1].Y));
                                    }
                                }
                            }
                            break;
                        }
                    // Line list: points are read in pairs and each pair is one segment. A NaN at
                    // the start of a pair moves on by one point, and a NaN at the end skips the
                    // pair. For A, B, NaN, C, D the segment AB is drawn, the NaN at index 2
                    // advances to index 3, and CD is drawn.
                    case tawab.hsgym.rbguq:
                        {
                            int i = 0;
                            bool hasColors = primitive.m_colors.Count > 0;
                            while (i < count)
                            {
                                if (primitive.rbhkh[i].IsNaN)
                                {
                                    i++;
                                    continue;
                                }
                                if (!primitive.rbhkh[i + 1].IsNaN)
                                {
                                    // When colors exist, the pen takes the color of the segment's
                                    // first point, so m_colors is indexed per point rather than
                                    // per segment.
                                    if (hasColors)
                                    {
                                        primitive.rbhkl.Color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(primitive.m_colors[i]);
                                    }
                                    if (toGraphics)
                                    {
                                        rbhlj.DrawLine(primitive.rbhkl, new PointF(primitive.rbhkh[i].X, primitive.rbhkh[i].Y),
                                            new PointF(primitive.rbhkh[i + 1].X, primitive.rbhkh[i + 1].Y));
                                    }
                                    else if (toSvg)
                                    {
                                        rbhlk.rbjtd(primitive.rbhkl, new PointF(primitive.rbhkh[i].X, primitive.rbhkh[i].Y),
                                            new PointF(primitive.rbhkh[i + 1].X, primitive.rbhkh[i + 1].Y));
                                    }
                                }
                                i += 2;
                            }
                            break;
                        }
                    // Connected polyline where every NaN point ends one run and starts the next,
                    // so gaps in the data appear as breaks in the line.
                    case tawab.hsgym.rbgur:
                        {
                            // The run list is sized for a full chunk so it does not grow while
                            // points are collected.
                            List<PointF> strip = new List<PointF>(8000);
                            // Above 8000 points the line is handled in chunks of up to 8000 points
                            // that start 7999 apart, so each chunk repeats the last point of the
                            // one before and the line stays joined at the seam. For 10000 points
                            // the chunks cover points 0 to 7999 and 7999 to 9999.
                            if (8000 < count)
                            {
                                for (int start = 0; start < count; start += 7999)
                                {
                                    int chunkLength = 8000;
                                    if (primitive.rbhkh.Count - start < 8000)
                                    {
                                        chunkLength = primitive.rbhkh.Count - start;
                                    }
                                    for (int i = 0; i < chunkLength; i++)
                                    {
                                        if (primitive.rbhkh[i + start].IsNaN)
                                        {
                                            FlushLineStrip(strip);
                                            continue;
                                        }
                                        strip.Add(new PointF(primitive.rbhkh[i + start].X, primitive.rbhkh[i + start].Y));
                                    }
                                    FlushLineStrip(strip);
                                }
                            }
                            else if (2 <= count)
                            {
                                // At most 8000 points go through in one pass; a single point draws
                                // nothing.
                                for (int i = 0; i < count; i++)
                                {
                                    if (primitive.rbhkh[i].IsNaN)
                                    {
                                        FlushLineStrip(strip);
                                        continue;
                                    }
                                    strip.Add(new PointF(primitive.rbhkh[i].X, primitive.rbhkh[i].Y));
                                }
                                FlushLineStrip(strip);
                            }
                            break;
                        }
                    // Rectangles from point pairs: the first point of a pair is the location and
                    // the size is the absolute difference to the second. The size test fails for
                    // NaN and for infinite sizes, since every comparison with NaN is false and
                    // infinity exceeds float.MaxValue, so such rectangles are skipped.
                    case tawab.hsgym.rbhkz:
                        for (int i = 0; i < count; i += 2)
                        {
                            float width = (float)Math.Abs(primitive.rbhkh[i + 1].X - primitive.rbhkh[i].X);
                            float height = (float)Math.Abs(primitive.rbhkh[i + 1].Y - primitive.rbhkh[i].Y);
                            if (width <= float.MaxValue && height <= float.MaxValue)
                            {
                                RectangleF rect = new RectangleF(primitive.rbhkh[i].X, primitive.rbhkh[i].Y, width, height);
                                // With colors, each rectangle takes the color stored at its first
                                // point's index, so m_colors holds one entry per point, two per
                                // rectangle.
                                if (0 < primitive.m_colors.Count)
                                {
                                    if (toGraphics)
                                    {
                                        // A rectangle exactly 1 wide is drawn as a vertical line
                                        // from its top to its bottom and one exactly 1 high as a
                                        // horizontal line; anything else is filled.
                                        if (rect.Width == 1f)
                                        {
                                            // The pen and brush made for a single colored
                                            // rectangle are disposed as soon as it is drawn.
                                            using (Pen pen = new Pen(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(primitive.m_colors[i])))
                                            {
                                                rbhlj.DrawLine(pen, rect.Location, new PointF(rect.Location.X, rect.Location.Y + rect.Size.Height));
                                            }
                                        }
                                        else if (rect.Height == 1f)
                                        {
                                            using (Pen pen = new Pen(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(primitive.m_colors[i])))
                                            {
                                                rbhlj.DrawLine(pen, rect.Location, new PointF(rect.Location.X + rect.Size.Width, rect.Location.Y));
                                            }
                                        }
                                        else
                                        {
                                            using (SolidBrush solidBrush = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(primitive.m_colors[i])))
                                            {
                                                rbhlj.FillRectangle(solidBrush, rect);
                                            }
                                        }
                                    }
                                    else if (toSvg)
                                    {
                                        using (SolidBrush solidBrush = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(primitive.m_colors[i])))
                                        {
                                            rbhlk.rbrgv(solidBrush, rect);
                                        }
                                    }
                                }
                                else if (toGraphics)
                                {
                                    if (rect.Width == 1f)
                                    {
                                        using (Pen pen = new Pen(primitive.rbhkm))
                                        {
                                            rbhlj.DrawLine(pen, rect.Location, new PointF(rect.Location.X, rect.Location.Y + rect.Size.Height));
                                        }
                                    }
                                    else if (rect.Height == 1f)
                                    {
                                        using (Pen pen = new Pen(primitive.rbhkm))
                                        {
                                            rbhlj.DrawLine(pen, rect.Location, new PointF(rect.Location.X + rect.Size.Width, rect.Location.Y));
                                        }
                                    }
                                    else
                                    {
                                        rbhlj.FillRectangle(primitive.rbhkm, rect);
                                    }
                                }
                                else if (toSvg)
                                {
                                    rbhlk.rbrgv(primitive.rbhkm, rect);
                                }
                            }
                        }
                        break;
                    // Triangle list: each three points form one filled triangle. After the three
                    // reads i points past the triangle, so m_colors[i - 1] is the color of its
                    // third vertex; for the triangle at points 3, 4 and 5 that is color 5.
                    case tawab.hsgym.rbgus:
                        {
                            PointF[] triangle = new PointF[3];
                            int i = 0;
                            while (i < count)
                            {
                                triangle[0] = new PointF(primitive.rbhkh[i].X, primitive.rbhkh[i++].Y);
                                triangle[1] = new PointF(primitive.rbhkh[i].X, primitive.rbhkh[i++].Y);
                                triangle[2] = new PointF(primitive.rbhkh[i].X, primitive.rbhkh[i++].Y);
                                if (0 < primitive.m_colors.Count)
                                {
                                    // Each colored triangle gets its own brush, disposed right
                                    // after the fill.
                                    using (Brush triangleBrush = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(primitive.m_colors[i - 1])))
                                    {
                                        if (toGraphics)
                                        {
                                            rbhlj.FillPolygon(triangleBrush, triangle);
                                        }
                                        else if (toSvg)
                                        {
                                            rbhlk.rbrgx(triangleBrush, triangle);
                                        }
                                    }
                                }
                                else if (toGraphics)
                                {
                                    rbhlj.FillPolygon(primitive.rbhkm, triangle);
                                }
                                else if (toSvg)
                                {
                                    rbhlk.rbrgx(primitive.rbhkm, triangle);
                                }
                            }
                            break;
                        }
                    // One polygon through all points, filled with the primitive's brush.
                    case tawab.hsgym.rbhla:
                        if (toGraphics)
                        {
                            rbhlj.FillPolygon(primitive.rbhkm, ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<PointF>(primitive.rbhkh));
                        }
                        else if (toSvg)
                        {
                            rbhlk.rbrgx(primitive.rbhkm, ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<PointF>(primitive.rbhkh));
                        }
                        break;
                    // Polygons of a fixed size: rbhkr points each, as set to 4 by the
                    // rotated-rectangle marker in rbhmy. The count is truncated, so with 10 points
                    // and rbhkr 4 two polygons are filled and the last two points are ignored.
                    case tawab.hsgym.rbhlb:
                        {
                            int polygonCount = primitive.rbhkh.Count / primitive.rbhkr;
                            int offset = 0;
                            PointF[] polygon = new PointF[primitive.rbhkr];
                            PointF[] allPoints = ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<PointF>(primitive.rbhkh);
                            SolidBrush polygonBrush = null;
                            System.Drawing.Color brushColor = System.Drawing.Color.Black;
                            for (int i = 0; i < polygonCount; i++)
                            {
                                Array.Copy(allPoints, offset, polygon, 0, primitive.rbhkr);
                                // With colors, the brush follows the color at each polygon's first
                                // point and is rebuilt only when that color changes, so runs of
                                // same-colored polygons share one brush.
                                if (0 < primitive.m_colors.Count)
                                {
                                    if (polygonBrush == null || brushColor != ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(primitive.m_colors[offset]))
                                    {
                                        // The old brush is disposed before it is replaced, and the
                                        // last one after the loop.
                                        polygonBrush?.Dispose();
                                        brushColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(primitive.m_colors[offset]);
                                        polygonBrush = new SolidBrush(brushColor);
                                    }
                                    if (toGraphics)
                                    {
                                        rbhlj.FillPolygon(polygonBrush, polygon);
                                    }
                                    else if (toSvg)
                                    {
                                        rbhlk.rbrgx(polygonBrush, polygon);
                                    }
                                }
                                else if (toGraphics)
                                {
                                    rbhlj.FillPolygon(primitive.rbhkm, polygon);
                                }
                                else if (toSvg)
                                {
                                    rbhlk.rbrgx(primitive.rbhkm, polygon);
                                }
                                offset += primitive.rbhkr;
                            }
                            polygonBrush?.Dispose();
                            break;
                        }
                    // Triangle lists from both point lists, rbhkh first and then rbhki, each
                    // triangle colored by its third vertex when colors exist and with the
                    // primitive's brush otherwise.
                    case tawab.hsgym.rbgtf:
                        {
                            PointF[] triangle = new PointF[3];
                            int i = 0;
                            while (i < count)
                            {
                                triangle[0] = new PointF(primitive.rbhkh[i].X, primitive.rbhkh[i++].Y);
                                triangle[1] = new PointF(primitive.rbhkh[i].X, primitive.rbhkh[i++].Y);
                                triangle[2] = new PointF(primitive.rbhkh[i].X, primitive.rbhkh[i++].Y);
                                if (0 < primitive.m_colors.Count)
                                {
                                    using (Brush triangleBrush = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(primitive.m_colors[i - 1])))
                                    {
                                        if (toGraphics)
                                        {
                                            rbhlj.FillPolygon(triangleBrush, triangle);
                                        }
                                        else if (toSvg)
                                        {
                                            rbhlk.rbrgx(triangleBrush, triangle);
                                        }
                                    }
                                    continue;
                                }
                                if (toGraphics)
                                {
                                    rbhlj.FillPolygon(primitive.rbhkm, triangle);
                                }
                                else if (toSvg)
                                {
                                    rbhlk.rbrgx(primitive.rbhkm, triangle);
                                }
                            }
                            i = 0;
                            // The second pass restarts the index and counts the second point list.
                            count = primitive.rbhki.Count;
                            while (i < count)
                            {
                                triangle[0] = new PointF(primitive.rbhki[i].X, primitive.rbhki[i++].Y);
                                triangle[1] = new PointF(primitive.rbhki[i].X, primitive.rbhki[i++].Y);
                                triangle[2] = new PointF(primitive.rbhki[i].X, primitive.rbhki[i++].Y);
                                if (0 < primitive.m_colors.Count)
                                {
                                    using (Brush triangleBrush = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(primitive.rbhkj[i - 1])))
                                    {
                                        if (toGraphics)
                                        {
                                            rbhlj.FillPolygon(triangleBrush, triangle);
                                        }
                                        else if (toSvg)
                                        {
                                            rbhlk.rbrgx(triangleBrush, triangle);
                                        }
                                    }
                                    continue;
                                }
                                if (toGraphics)
                                {
                                    rbhlj.FillPolygon(primitive.rbhkm, triangle);
                                }
                                else if (toSvg)
                                {
                                    rbhlk.rbrgx(primitive.rbhkm, triangle);
                                }
                            }
                            break;
                        }
                }
            }
        }
        catch (Exception ex)
        {
            // Only these two HRESULT values are reported, as a failed image draw; any other
            // exception is dropped without a message.
            int hresultA = -2146233066;
            int hresultB = -2147467259;
            if (Marshal.GetHRForException(ex).Equals(hresultA) || Marshal.GetHRForException(ex).Equals(hresultB))
            {
                rbemg.OnChartMessage(ElvaRo.WPF.Charting.MessageSeverity.Information, ElvaRo.WPF.Charting.MessageType.DrawingOfImageFailed, this,
                    "Drawing of image failed. Possibly image path is of incorrect format or the file cannot be accessed.",
                    ex.StackTrace, false, ex);
            }
        }

        // This sits outside the try, so the pen and brush are released even after a caught
        // exception.
        if (disposeAfterDrawing)
        {
            rbhmm(primitive);
        }
    }

    /// <summary>
    /// Disposes a primitive's brush and pen and nulls both fields, so a second call does nothing;
    /// points and any bitmap are untouched. Null is ignored.
    /// </summary>
    public static void rbhmm(tawab primitive)
    {
        if (primitive == null)
        {
            return;
        }
        if (primitive.rbhkm != null)
        {
            primitive.rbhkm.Dispose();
            primitive.rbhkm = null;
        }
        if (primitive.rbhkl != null)
        {
            primitive.rbhkl.Dispose();
            primitive.rbhkl = null;
        }
    }

    /// <summary>
    /// Public instance alias for rbhmm.
    /// </summary>
    public void rbesl(tawab primitive)
    {
        rbhmm(primitive);
    }

    /// <summary>
    /// Builds a line primitive from a LineStyle: the line-list kind when lineList is true, the
    /// connected-strip kind otherwise. Fewer than two points return null. The pen takes the style's
    /// color and width, round or flat caps and joins, and a dash pattern chosen by the style's
    /// pattern and scale.
    /// </summary>
    public tawab rbhmo(ElvaRo.RenderingDefinitions.PointFloat[] points, bool lineList, ElvaRo.WPF.Charting.LineStyle lineStyle,
        bool roundCaps)
    {
        if (points == null || points.Length < 2)
        {
            return null;
        }
        tawab primitive = new tawab(lineList
            ? tawab.hsgym.rbguq
            : tawab.hsgym.rbgur);
        primitive.rbhkl = new Pen(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(lineStyle.m_color));
        primitive.rbhkl.Width = (float)lineStyle.m_dWidth;
        // DashStyle is set to Custom first so the DashPattern arrays below take effect; the Solid
        // case switches it back, and a pattern without a case keeps Custom.
        primitive.rbhkl.DashStyle = DashStyle.Custom;
        if (roundCaps)
        {
            primitive.rbhkl.EndCap = LineCap.Round;
            primitive.rbhkl.StartCap = LineCap.Round;
            primitive.rbhkl.LineJoin = LineJoin.Round;
        }
        else
        {
            // Flat ends with MiterClipped joins give square line ends and clipped miters at sharp
            // corners.
            primitive.rbhkl.EndCap = LineCap.Flat;
            primitive.rbhkl.StartCap = LineCap.Flat;
            primitive.rbhkl.LineJoin = LineJoin.MiterClipped;
        }
        // GDI+ measures DashPattern entries in multiples of the pen width. For Dash with scale 3
        // the pattern is {6, 6}, which at width 2 draws 12 pixel dashes with 12 pixel gaps.
        // DashDot uses {2s, s, s, s}, Dot uses {width, width × s}, so width 2 and scale 3 give {2,
        // 6}, and SmallDot uses {s, s}.
        switch (lineStyle.m_enumPattern)
        {
            case ElvaRo.WPF.Charting.LinePattern.Solid:
                primitive.rbhkl.DashStyle = DashStyle.Solid;
                break;
            case ElvaRo.WPF.Charting.LinePattern.Dash:
                primitive.rbhkl.DashPattern = new float[] { lineStyle.m_iPatternScale * 2, lineStyle.m_iPatternScale * 2 };
                break;
            case ElvaRo.WPF.Charting.LinePattern.DashDot:
                primitive.rbhkl.DashPattern = new float[] {
                    lineStyle.m_iPatternScale * 2,
                    lineStyle.m_iPatternScale,
                    lineStyle.m_iPatternScale,
                    lineStyle.m_iPatternScale };
                break;
            case ElvaRo.WPF.Charting.LinePattern.Dot:
                primitive.rbhkl.DashPattern = new float[] { (float)lineStyle.m_dWidth, (float)lineStyle.m_dWidth * lineStyle.m_iPatternScale };
                break;
            case ElvaRo.WPF.Charting.LinePattern.SmallDot:
                primitive.rbhkl.DashPattern = new float[] { lineStyle.m_iPatternScale, lineStyle.m_iPatternScale };
                break;
        }
        // The points are passed to the primitive through rbhks.
        primitive.rbhks(points);
        return primitive;
    }

    /// <summary>
    /// Same construction as the LineStyle overload, from loose values: the color arrives as a
    /// packed ARGB integer for Color.FromArgb, and the pattern members rbgtl, rbgtm, rbgtj and
    /// rbgto map to the arrays {2s, 2s}, {2s, s, s, s}, {width, width × s} and {s, s}.
    /// </summary>
    public tawab rbhmo(ElvaRo.RenderingDefinitions.PointFloat[] points, bool lineList, float lineWidth, ElvaRo.RenderingDefinitions.LinePattern pattern,
        int patternScale, ElvaRo.RenderingDefinitions.LineAntialias unusedA, int color, ElvaRo.RenderingDefinitions.LineJointMitering unusedB, bool unusedFlag, bool roundCaps)
    {
        if (points == null || points.Length < 2)
        {
            return null;
        }
        tawab primitive = new tawab(lineList
            ? tawab.hsgym.rbguq
            : tawab.hsgym.rbgur);
        primitive.rbhkl = new Pen(System.Drawing.Color.FromArgb(color));
        primitive.rbhkl.Width = lineWidth;
        primitive.rbhkl.DashStyle = DashStyle.Custom;
        if (roundCaps)
        {
            primitive.rbhkl.EndCap = LineCap.Round;
            primitive.rbhkl.StartCap = LineCap.Round;
            primitive.rbhkl.LineJoin = LineJoin.Round;
        }
        else
        {
            primitive.rbhkl.EndCap = LineCap.Flat;
            primitive.rbhkl.StartCap = LineCap.Flat;
            primitive.rbhkl.LineJoin = LineJoin.MiterClipped;
        }
        switch (pattern)
        {
            case ElvaRo.RenderingDefinitions.LinePattern.Solid:
                primitive.rbhkl.DashStyle = DashStyle.Solid;
                break;
            case ElvaRo.RenderingDefinitions.LinePattern.rbgtl:
                primitive.rbhkl.DashPattern = new float[] { patternScale * 2, patternScale * 2 };
                break;
            case ElvaRo.RenderingDefinitions.LinePattern.rbgtm:
                primitive.rbhkl.DashPattern = new float[] { patternScale * 2, patternScale, patternScale, patternScale };
                break;
            case ElvaRo.RenderingDefinitions.LinePattern.rbgtj:
                primitive.rbhkl.DashPattern = new float[] { lineWidth, lineWidth * patternScale };
                break;
            case ElvaRo.RenderingDefinitions.LinePattern.rbgto:
                primitive.rbhkl.DashPattern = new float[] { patternScale, patternScale };
                break;
        }
        primitive.rbhks(points);
        return primitive;
    }

    /// <summary>
    /// Builds a strip or list line primitive, sets up the pen it carries, then switches the kind to
    /// rbhkx so rbhme draws each point pair as its own segment colored from rbhkj. The ARGB segment
    /// colors are converted in order into rbhkj and passed to rbhks with the points. With fewer
    /// than two points the method returns and the ref argument keeps its previous value.
    /// </summary>
    internal void rbhmo(ElvaRo.RenderingDefinitions.PointFloat[] points, bool lineList, float lineWidth, ElvaRo.RenderingDefinitions.LinePattern pattern,
        int patternScale, ElvaRo.RenderingDefinitions.LineAntialias unusedA, int color, ElvaRo.RenderingDefinitions.LineJointMitering unusedB, bool roundCaps, bool unusedFlag, int[] segmentColors, ref tawab primitive)
    {
        if (points == null || points.Length < 2)
        {
            return;
        }
        primitive = new tawab(lineList ? tawab.hsgym.rbguq : tawab.hsgym.rbgur);
        primitive.rbhkl.Width = lineWidth;
        primitive.rbhkl.DashStyle = DashStyle.Custom;
        if (roundCaps)
        {
            primitive.rbhkl.EndCap = LineCap.Round;
            primitive.rbhkl.StartCap = LineCap.Round;
            primitive.rbhkl.LineJoin = LineJoin.Round;
        }
        else
        {
            primitive.rbhkl.EndCap = LineCap.Flat;
            primitive.rbhkl.StartCap = LineCap.Flat;
            primitive.rbhkl.LineJoin = LineJoin.MiterClipped;
        }
        switch (pattern)
        {
            case ElvaRo.RenderingDefinitions.LinePattern.Solid:
                primitive.rbhkl.DashStyle = DashStyle.Solid;
                break;
            case ElvaRo.RenderingDefinitions.LinePattern.rbgtl:
                primitive.rbhkl.DashPattern = new float[] { patternScale * 2, patternScale * 2 };
                break;
            case ElvaRo.RenderingDefinitions.LinePattern.rbgtm:
                primitive.rbhkl.DashPattern = new float[] { patternScale * 2, patternScale, patternScale, patternScale };
                break;
            case ElvaRo.RenderingDefinitions.LinePattern.rbgtj:
                primitive.rbhkl.DashPattern = new float[] { lineWidth, lineWidth * patternScale };
                break;
            case ElvaRo.RenderingDefinitions.LinePattern.rbgto:
                primitive.rbhkl.DashPattern = new float[] { patternScale, patternScale };
                break;
        }
        // segmentColors is read without a null test, so callers must pass an array.
        int colorCount = segmentColors.Length;
        primitive.rbhkk = tawab.hsgym.rbhkx;
        primitive.rbhkj = new List<ColorRD>(colorCount);
        for (int i = 0; i < colorCount; i++)
        {
            primitive.rbhkj.Add(ColorRD.FromArgb(segmentColors[i]));
        }
        primitive.rbhks(points, primitive.rbhkj);
    }

    /// <summary>
    /// Builds a line primitive like rbhmo and, when segment colors are given, turns it into the
    /// rbhkx kind with one ColorRD per color so each segment is drawn in its own color. Without
    /// segment colors a pen in the style's color is assigned instead. The primitive is returned
    /// only when rbhkj is set; otherwise the result is null.
    /// </summary>
    internal tawab rbhmp(ElvaRo.RenderingDefinitions.PointFloat[] points, bool lineList, ElvaRo.WPF.Charting.LineStyle lineStyle,
        bool roundCaps, int[] segmentColors)
    {
        if (points == null || points.Length < 2)
        {
            return null;
        }
        tawab primitive = new tawab(lineList
            ? tawab.hsgym.rbguq
            : tawab.hsgym.rbgur);
        primitive.rbhkl.Width = (float)lineStyle.m_dWidth;
        primitive.rbhkl.DashStyle = DashStyle.Custom;
        if (roundCaps)
        {
            primitive.rbhkl.EndCap = LineCap.Round;
            primitive.rbhkl.StartCap = LineCap.Round;
            primitive.rbhkl.LineJoin = LineJoin.Round;
        }
        else
        {
            primitive.rbhkl.EndCap = LineCap.Flat;
            primitive.rbhkl.StartCap = LineCap.Flat;
            primitive.rbhkl.LineJoin = LineJoin.MiterClipped;
        }
        switch (lineStyle.m_enumPattern)
        {
            case ElvaRo.WPF.Charting.LinePattern.Solid:
                primitive.rbhkl.DashStyle = DashStyle.Solid;
                break;
            case ElvaRo.WPF.Charting.LinePattern.Dash:
                primitive.rbhkl.DashPattern = new float[] { lineStyle.m_iPatternScale * 2, lineStyle.m_iPatternScale * 2 };
                break;
            case ElvaRo.WPF.Charting.LinePattern.DashDot:
                primitive.rbhkl.DashPattern = new float[]
                { lineStyle.m_iPatternScale * 2,
                    lineStyle.m_iPatternScale,
                    lineStyle.m_iPatternScale,
                    lineStyle.m_iPatternScale };
                break;
            case ElvaRo.WPF.Charting.LinePattern.Dot:
                primitive.rbhkl.DashPattern = new float[] { (float)lineStyle.m_dWidth, (float)lineStyle.m_dWidth * lineStyle.m_iPatternScale };
                break;
            case ElvaRo.WPF.Charting.LinePattern.SmallDot:
                primitive.rbhkl.DashPattern = new float[] { lineStyle.m_iPatternScale, lineStyle.m_iPatternScale };
                break;
        }
        // A null or empty color array takes the single-color branch.
        if (segmentColors != null && segmentColors.Length != 0)
        {
            int colorCount = segmentColors.Length;
            primitive.rbhkk = tawab.hsgym.rbhkx;
            primitive.rbhkj = new List<ColorRD>(colorCount);
            for (int i = 0; i < colorCount; i++)
            {
                ColorRD segmentColor = ColorRD.FromArgb(segmentColors[i]);
                primitive.rbhkj.Add(segmentColor);
            }
        }
        else
        {
            primitive.rbhkl = new Pen(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(lineStyle.m_color));
        }
        if (primitive.rbhkj != null)
        {
            primitive.rbhks(points, primitive.rbhkj);
            return primitive;
        }
        return null;
    }

    /// <summary>
    /// Fills the whole surface with one ARGB color, on the Graphics and on the SVG writer alike
    /// when both exist.
    /// </summary>
    internal void rbhak(int color)
    {
        if (rbhlj != null)
        {
            rbhlj.Clear(System.Drawing.Color.FromArgb(color));
        }
        if (rbhlk != null)
        {
            rbhlk.rbhal(System.Drawing.Color.FromArgb(color));
        }
    }

    /// <summary>
    /// Ref form of rbhmq with a gradient angle of zero.
    /// </summary>
    internal void rbhmq(RectangleRD rect, double angle, ColorRD color1, ColorRD color2, ref global::ElvaRo.RenderingEngine.DrawData primitive)
    {
        primitive = rbhmq(rect, angle, color1, color2, 0.0);
    }

    /// <summary>
    /// Builds a filled rectangle, optionally rotated, in one color or as a two-color linear
    /// gradient. A width or height of zero or less returns null. An angle that is a multiple of 360
    /// gives the axis-aligned rectangle kind with two corner points; any other angle gives a
    /// four-corner polygon rotated about the rectangle's centre.
    /// </summary>
    internal tawab rbhmq(RectangleRD rect, double angle, ColorRD color1, ColorRD color2, double gradientAngle)
    {
        if (rect.Width <= 0f || rect.Height <= 0f)
        {
            return null;
        }
        // The primitive starts as the polygon kind with no pen, so rbhmm releases only its brush.
        tawab primitive = new tawab(tawab.hsgym.rbhla);
        primitive.rbhkl = null;
        // The C# remainder keeps the sign, so -450 becomes -90 and 720 becomes 0; -360 also gives
        // zero and is treated as unrotated.
        angle %= 360.0;
        ElvaRo.RenderingDefinitions.PointFloat[] corners;
        if (angle % 360.0 == 0.0)
        {
            corners = new ElvaRo.RenderingDefinitions.PointFloat[2];
            primitive.rbhkk = tawab.hsgym.rbhkz;
            corners[0] = new ElvaRo.RenderingDefinitions.PointFloat(rect.X, rect.Y);
            corners[1] = new ElvaRo.RenderingDefinitions.PointFloat(rect.Right, rect.Bottom);
            // Equal colors get a plain SolidBrush; different colors get a LinearGradientBrush
            // whose ColorBlend pins color1 at position 0 and color2 at 1.
            if (color1 != color2)
            {
                // The axis-aligned gradient covers the rectangle at -gradientAngle degrees.
                LinearGradientBrush gradientBrush =
                    new LinearGradientBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToRectangle(new RectangleRD(rect.X, rect.Y, rect.Width, rect.Height)),
                    ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(color1), ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(color2), -(float)gradientAngle);
                ColorBlend colorBlend = new ColorBlend(2);
                colorBlend.Colors = new System.Drawing.Color[] { ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(color1), ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(color2) };
                colorBlend.Positions = new float[] { 0f, 1f };
                gradientBrush.InterpolationColors = colorBlend;
                primitive.rbhkm = gradientBrush;
            }
            else
            {
                primitive.rbhkm = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(color1));
            }
        }
        else
        {
            // Corners are built around the origin from half the width and height, rotated by
            // -angle in radians, and then shifted to the rectangle's centre. For (10, 20, 40, 20)
            // the unrotated corners are (±20, ±10) and the centre is (30, 30).
            corners = new ElvaRo.RenderingDefinitions.PointFloat[4];
            float left = -rect.Width / 2f;
            float top = -rect.Height / 2f;
            float right = rect.Width / 2f;
            float bottom = rect.Height / 2f;
            angle = -ElvaRo.WPF.Charting.MathRoutines.DegreesAsRadians(angle);
            corners[0] = ElvaRo.WPF.Charting.MathRoutines.Rotate(new ElvaRo.RenderingDefinitions.PointFloat(left, top), angle);
            corners[1] = ElvaRo.WPF.Charting.MathRoutines.Rotate(new ElvaRo.RenderingDefinitions.PointFloat(right, top), angle);
            corners[2] = ElvaRo.WPF.Charting.MathRoutines.Rotate(new ElvaRo.RenderingDefinitions.PointFloat(right, bottom), angle);
            corners[3] = ElvaRo.WPF.Charting.MathRoutines.Rotate(new ElvaRo.RenderingDefinitions.PointFloat(left, bottom), angle);
            float centerX = rect.Left + rect.Width / 2f;
            float centerY = rect.Top + rect.Height / 2f;
            for (int i = 0; i < 4; i++)
            {
                corners[i].X += centerX;
                corners[i].Y += centerY;
            }
            if (color1 != color2)
            {
                // The gradient is stretched over the bounding box of the rotated corners and
                // turned by the same rotation converted back to degrees, so its direction follows
                // the rectangle.
                float minX = Math.Min(corners[0].X, corners[1].X);
                minX = Math.Min(minX, corners[2].X);
                minX = Math.Min(minX, corners[3].X);
                float boundsWidth = Math.Max(Math.Max(Math.Max(corners[0].X, corners[1].X), corners[2].X), corners[3].X) - minX;
                float minY = Math.Min(corners[0].Y, corners[1].Y);
                minY = Math.Min(minY, corners[2].Y);
                minY = Math.Min(minY, corners[3].Y);
                float boundsHeight = Math.Max(Math.Max(Math.Max(corners[0].Y, corners[1].Y), corners[2].Y), corners[3].Y) - minY;
                RectangleF bounds = new RectangleF(minX, minY, boundsWidth, boundsHeight);
                float gradientDegrees = (float)ElvaRo.WPF.Charting.MathRoutines.RadiansAsDegrees(angle);
                LinearGradientBrush gradientBrush =
                    new LinearGradientBrush(bounds, ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(color1), ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(color2), gradientDegrees);
                ColorBlend colorBlend = new ColorBlend(2);
                colorBlend.Colors = new System.Drawing.Color[] { ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(color1), ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(color2) };
                colorBlend.Positions = new float[] { 0f, 1f };
                gradientBrush.InterpolationColors = colorBlend;
                primitive.rbhkm = gradientBrush;
            }
            else
            {
                primitive.rbhkm = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(color1));
            }
        }
        // Two corners for the axis-aligned kind, four for the polygon kind.
        primitive.rbhks(corners);
        return primitive;
    }

    /// <summary>
    /// Places a width by height rectangle so that the anchor point of the rectangle sits on
    /// position, then builds it with rbhmq using the angle for both rotation and gradient. X and Y
    /// anchors run in opposite senses: with width 40, anchor X 0 puts the left edge on position.X;
    /// with height 10, anchor Y 1 puts the top edge on position.Y and anchor Y 0 the bottom edge.
    /// Anchor (0.5, 0.5) centres the rectangle on position.
    /// </summary>
    internal tawab rbhmq(ElvaRo.RenderingDefinitions.PointFloat anchor, ElvaRo.RenderingDefinitions.PointFloat position,
        float width, float height, float angle, ColorRD color1, ColorRD color2)
    {
        float shiftX = (0.5f - anchor.X) * width;
        float shiftY = (anchor.Y - 0.5f) * height;
        float left = -width / 2f + shiftX;
        float top = -height / 2f + shiftY;
        return rbhmq(new RectangleRD(left + position.X, top + position.Y, width, height),
            angle, color1, color2, angle);
    }

    /// <summary>
    /// Draws a batch of texts through rbhms; each item's measured rectangle is passed by reference,
    /// so items that already carry a size are not measured again. Null draws nothing.
    /// </summary>
    internal void rbhmr(IEnumerable<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> texts)
    {
        if (texts == null)
        {
            return;
        }
        foreach (global::ElvaRo.RenderingDefinitions.BatchTextDrawItem text in texts)
        {
            rbhms(text.m_strText, text.m_pnLocation, text.m_pnAnchor, text.m_enumHorizontalAlign, text.m_enumVerticalAlign, text.m_font, text.m_color, text.m_dAngle, ref text.m_rectFTextMeasured);
        }
    }

    /// <summary>
    /// Draws text rotated by angle around position and aligned to it. The text box comes from
    /// textBounds or, when that is empty, from rbhne; its four corners are rotated to find how far
    /// the rotated box reaches on each side, and alignment turns that reach into an offset from
    /// position. The string is then drawn centred on the offset point, on the Graphics or line by
    /// line into the SVG writer.
    /// </summary>
    internal void rbhms(string text, ElvaRo.RenderingDefinitions.PointFloat position, ElvaRo.RenderingDefinitions.PointFloat unusedAnchor,
        global::ElvaRo.RenderingDefinitions.Alignment horizontalAlignment, global::ElvaRo.RenderingDefinitions.Alignment verticalAlignment, global::ElvaRo.RenderingDefinitions.SharedFont font, ColorRD color, double angle, ref RectangleRD textBounds)
    {
        // The brush and the converted font are created per call and disposed at the end.
        Brush textBrush = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(color));
        global::ElvaRo.RenderingDefinitions.SharedFont drawingFont = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDSharedFont(font);
        RectangleRD bounds = textBounds;
        if (bounds.IsEmpty)
        {
            bounds = rbhne(text, font);
        }
        float width = bounds.Width;
        float height = bounds.Height;
        double radians = ElvaRo.WPF.Charting.MathRoutines.DegreesAsRadians(angle);
        // Corners are taken around the box centre so the extents are symmetric before rotation; at
        // angle 0 a 40 by 10 box reaches from -20 to 20 and from -5 to 5.
        ElvaRo.WPF.Charting.PointFloat[] corners = new ElvaRo.WPF.Charting.PointFloat[]
        {
            ElvaRo.WPF.Charting.MathRoutines.Rotate(new ElvaRo.WPF.Charting.PointFloat(-width / 2f, -height / 2f), radians),
            ElvaRo.WPF.Charting.MathRoutines.Rotate(new ElvaRo.WPF.Charting.PointFloat(width / 2f, -height / 2f), radians),
            ElvaRo.WPF.Charting.MathRoutines.Rotate(new ElvaRo.WPF.Charting.PointFloat(width / 2f, height / 2f), radians),
            ElvaRo.WPF.Charting.MathRoutines.Rotate(new ElvaRo.WPF.Charting.PointFloat(-width / 2f, height / 2f), radians)
        };
        // Extremes start at opposite limits so the first corner sets all four.
        float maxX = float.MinValue;
        float minX = float.MaxValue;
        float maxY = float.MinValue;
        float minY = float.MaxValue;
        for (int i = 0; i < corners.Length; i++)
        {
            if (corners[i].X > maxX)
            {
                maxX = corners[i].X;
            }
            if (corners[i].X < minX)
            {
                minX = corners[i].X;
            }
            if (corners[i].Y > maxY)
            {
                maxY = corners[i].Y;
            }
            if (corners[i].Y < minY)
            {
                minY = corners[i].Y;
            }
        }
        float offsetX = 0f;
        float offsetY = 0f;
        // Near moves the box so its far edge lands on position, and Far so its near edge does;
        // Center adds no offset. With the 40 wide box at angle 0, Near gives offsetX -20 and Far
        // +20.
        if (horizontalAlignment == global::ElvaRo.RenderingDefinitions.Alignment.Near)
        {
            offsetX = -maxX;
        }
        else if (horizontalAlignment == global::ElvaRo.RenderingDefinitions.Alignment.Far)
        {
            offsetX = -minX;
        }
        if (verticalAlignment == global::ElvaRo.RenderingDefinitions.Alignment.Near)
        {
            offsetY = -maxY;
        }
        else if (verticalAlignment == global::ElvaRo.RenderingDefinitions.Alignment.Far)
        {
            offsetY = -minY;
        }
        Font gdiFont = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSystemDrawingFont(drawingFont);
        // Ascent and descent in pixels come from the font family's design units scaled by size
        // over the em height, truncated and padded by 2. For size 12, em height 2048, cell ascent
        // 1854 and cell descent 434: 12 × 1854 / 2048 = 10.86 gives 12, and 12 × 434 / 2048 = 2.54
        // gives 4.
        int emHeight = gdiFont.FontFamily.GetEmHeight(gdiFont.Style);
        float size = gdiFont.Size;
        int cellAscent = gdiFont.FontFamily.GetCellAscent(gdiFont.Style);
        int cellDescent = gdiFont.FontFamily.GetCellDescent(gdiFont.Style);
        int ascent = (int)(size * cellAscent / emHeight) + 2;
        int descent = (int)(size * cellDescent / emHeight) + 2;
        // SVG: the text is split at newlines and written one line at a time, each line starting at
        // minus half the widest line's width.
        if (rbhkf == ElvaRo.Common.InternalEnums.Destination.FileSVG)
        {
            PointF point = new PointF(0f, descent);
            Matrix savedMatrix = rbhlk.rbhdj;
            using (StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone())
            {
                // MeasureTrailingSpaces keeps trailing spaces in the layout, and centring in both
                // directions places each line around its draw point.
                format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                string[] lines = text.Split('\n');
                float halfMaxWidth = rbhne(lines[0], drawingFont).Width / 2f;
                for (int i = 1; i < lines.Length; i++)
                {
                    // The first line moves up by half a line height, converted from 96 to 72 units
                    // per inch, for each extra line, so the block is centred on the anchor. With 3
                    // lines, ascent 12 and descent 4, Y starts at 4 and moves to 4 - 2 × 6 = -8.
                    point.Y -= (descent + ascent) * 72f / 96f / 2f;
                    float halfLineWidth = rbhne(lines[i], drawingFont).Width / 2f;
                    if (halfMaxWidth < halfLineWidth)
                    {
                        halfMaxWidth = halfLineWidth;
                    }
                }
                // For each line the writer's transform is rebuilt as rotation then translation to
                // the aligned position, nudged 2 units right, and after the line Y advances by
                // that line's height converted from 72 to 96 units per inch.
                for (int i = 0; i < lines.Length; i++)
                {
                    RectangleRD lineBounds = rbhne(lines[i], drawingFont);
                    rbhlk.rbrge();
                    rbhlk.rbrgi((float)(-angle));
                    point.X = -halfMaxWidth;
                    rbhlk.rbrgg(position.X + offsetX + 2f, position.Y + offsetY, MatrixOrder.Append);
                    rbhlk.rbrea(lines[i], gdiFont, textBrush, point, format);
                    point.Y += lineBounds.Height * 96f / 72f;
                }
                // The writer's matrix from before the call is put back.
                rbhlk.rbhdj = savedMatrix;
            }
        }
        else
        {
            // Graphics: one DrawString draws all lines, with the origin raised by the descent. The
            // transform is reset and rebuilt as rotation then translation to the aligned position,
            // so unlike the bitmap drawing no earlier offset is kept; Save and Restore bring back
            // the caller's state afterwards.
            PointF point = new PointF(0f, -descent);
            GraphicsState state = rbhlj.Save();
            rbhlj.ResetTransform();
            rbhlj.RotateTransform((float)(-angle));
            rbhlj.TranslateTransform(position.X + offsetX, position.Y + offsetY, MatrixOrder.Append);
            using (StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone())
            {
                format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Center;
                rbhlj.DrawString(text, gdiFont, textBrush, point, format);
            }
            rbhlj.Restore(state);
        }
        // The font and brush created for this call are released here.
        gdiFont.Dispose();
        textBrush.Dispose();
    }

    /// <summary>
    /// Draws text positioned by an anchor that is a fraction of its measured size: the draw origin
    /// is (-anchor.X × width, -anchor.Y × height) rounded to whole pixels. With anchor (0.5, 1) and
    /// a 40 by 12 text the origin is (-20, -12), so the text is centred horizontally and sits above
    /// position. Rotation is by -angle around position, as in rbhms.
    /// </summary>
    internal void rbhmt(string text, ElvaRo.RenderingDefinitions.PointFloat position, ElvaRo.RenderingDefinitions.PointFloat anchor,
        global::ElvaRo.RenderingDefinitions.SharedFont font, ColorRD color, double angle, ref RectangleRD textBounds)
    {
        RectangleRD bounds = rbhne(text, font);
        float x = position.X;
        float y = position.Y;
        float width = bounds.Width;
        float height = bounds.Height;
        PointF point = new PointF(ElvaRo.WPF.Charting.MathRoutines.RoundToInt(-anchor.X * width),
            ElvaRo.WPF.Charting.MathRoutines.RoundToInt(-anchor.Y * height));
        Brush textBrush = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(color));
        global::ElvaRo.RenderingDefinitions.SharedFont drawingFont = ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDSharedFont(font);
        if (rbhkf == ElvaRo.Common.InternalEnums.Destination.FileSVG)
        {
            Matrix savedMatrix = rbhlk.rbhdj;
            using (Font gdiFont = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSystemDrawingFont(drawingFont))
            {
                // For SVG the origin moves down by the font's cell ascent expressed in line-height
                // units: cell ascent × line height / line spacing.
                float ascent = gdiFont.FontFamily.GetCellAscent(gdiFont.Style) * gdiFont.GetHeight() / gdiFont.FontFamily.GetLineSpacing(gdiFont.Style);
                point.Y += ascent;
                using (StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone())
                {
                    format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                    string[] lines = text.Split('\n');
                    // Each line gets a fresh rotation and translation at the current y, and y then
                    // grows by the line's measured height, stacking the lines in unrotated screen
                    // coordinates.
                    for (int i = 0; i < lines.Length; i++)
                    {
                        rbhlk.rbrge();
                        rbhlk.rbrgi((float)(-angle));
                        rbhlk.rbrgg(x, y, MatrixOrder.Append);
                        rbhlk.rbrea(lines[i], gdiFont, textBrush, point, format);
                        y += rbhne(lines[i], drawingFont).Height;
                    }
                }
                // The writer's earlier matrix is restored.
                rbhlk.rbhdj = savedMatrix;
            }
        }
        else
        {
            // Graphics: a single DrawString at the anchored origin, with Save and Restore around
            // the reset, rotated and translated transform.
            GraphicsState state = rbhlj.Save();
            rbhlj.ResetTransform();
            rbhlj.RotateTransform((float)(-angle));
            rbhlj.TranslateTransform(x, y, MatrixOrder.Append);
            using (StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone())
            {
                format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                rbhlj.DrawString(text, ElvaRo.Common.InternalExtensions.InternalExtensions.ToSystemDrawingFont(drawingFont), textBrush, point, format);
            }
            rbhlj.Restore(state);
        }
        textBrush.Dispose();
    }

    /// <summary>
    /// Returns the clip rectangle last set through rbhmv.
    /// </summary>
    internal RectangleRD rbhmu()
    {
        return rbhlp;
    }

    /// <summary>
    /// Stores the clip rectangle and applies it to whichever target exists, the Graphics first. A
    /// non-empty rectangle is set with SetClip, whose default mode replaces the whole clip, so path
    /// clips applied earlier are replaced and must be applied again afterwards when wanted.
    /// </summary>
    internal void rbhmv(RectangleRD clipRect)
    {
        rbhlp = clipRect;
        if (rbhlj != null)
        {
            // An empty rectangle removes all clipping: both paths are emptied, rbhmi then adds
            // nothing, and the clip is reset.
            if (rbhlp.IsEmpty)
            {
                rbhmh();
                rbhmi();
                rbhlj.ResetClip();
            }
            else
            {
                rbhlj.SetClip(new RectangleF(rbhlp.X, rbhlp.Y, rbhlp.Width, rbhlp.Height));
            }
            return;
        }
        if (rbhlk == null)
        {
            return;
        }
        // The SVG writer gets the same treatment: reset through rbrhl when empty, the rectangle
        // through rbrhi otherwise.
        if (rbhlp.IsEmpty)
        {
            rbhmh();
            rbhmi();
            rbhlk.rbrhl();
        }
        else
        {
            rbhlk.rbrhi(new RectangleF(rbhlp.X, rbhlp.Y, rbhlp.Width, rbhlp.Height));
        }
    }

    /// <summary>
    /// Fills an axis-aligned rectangle in one color by building it with rbhmq and drawing it at
    /// once; the brush is disposed after drawing, and a zero-size rectangle draws nothing because
    /// rbhmq returns null.
    /// </summary>
    internal void rbhmw(RectangleRD rect, ColorRD color)
    {
        rbhme(rbhmq(rect, 0.0, color, color, 0.0), true);
    }

    /// <summary>
    /// Draws only the border of a rectangle as a ring of triangles in borderColor, rotated by angle
    /// about the rectangle's centre. Inner borders lie inside the rectangle's edge and Outer
    /// borders outside it; any other border type, or a width of zero or less, yields no ring and
    /// nothing is drawn.
    /// </summary>
    internal RectangleRD rbhmx(RectangleRD rect, ElvaRo.RenderingDefinitions.PointFloat origin, double angle,
        ElvaRo.WPF.Charting.BorderType borderType, float borderWidth, ColorRD borderColor, ColorRD unusedColor)
    {
        RectangleRD result = RectangleRD.Empty;
        // Without any target there is nothing to draw on.
        if (rbhlj == null && rbhlk == null)
        {
            return result;
        }
        float width = rect.Width;
        float height = rect.Height;
        // Vertices are built relative to this centre and moved there by the transform below.
        PointF center = new PointF(rect.X + width / 2f, rect.Y + height / 2f);
        int cornerCount = 4;
        PointF[] corners = new PointF[cornerCount];
        // When the origin is not the centre, or the angle is not a multiple of 90, corners are
        // laid out from the origin as fractions of the size; otherwise they are centred. With
        // origin (0.5, 0.5) both layouts give the same corners.
        if (origin.X != 0.5f || origin.Y != 0.5f || angle % 90.0 != 0.0)
        {
            corners[0].X = -origin.X * width;
            corners[0].Y = -origin.Y * height;
            corners[1].X = (1f - origin.X) * width;
            corners[1].Y = -origin.Y * height;
            corners[2].X = (1f - origin.X) * width;
            corners[2].Y = (1f - origin.Y) * height;
            corners[3].X = -origin.X * width;
            corners[3].Y = (1f - origin.Y) * height;
        }
        else
        {
            corners[0].X = -width / 2f;
            corners[0].Y = -height / 2f;
            corners[1].X = width / 2f;
            corners[1].Y = -height / 2f;
            corners[2].X = width / 2f;
            corners[2].Y = height / 2f;
            corners[3].X = -width / 2f;
            corners[3].Y = height / 2f;
        }
        PointF[] outerCorners = null;
        PointF[] innerCorners = null;
        // The inner ring is inset by the border width on every side; a 40 by 20 rectangle with
        // width 2 has corners at (±20, ±10) and inner corners at (±18, ±8).
        if (borderType == ElvaRo.WPF.Charting.BorderType.Inner && borderWidth > 0f)
        {
            innerCorners = new PointF[cornerCount];
            innerCorners[0].X = corners[0].X + borderWidth;
            innerCorners[0].Y = corners[0].Y + borderWidth;
            innerCorners[1].X = corners[1].X - borderWidth;
            innerCorners[1].Y = corners[1].Y + borderWidth;
            innerCorners[2].X = corners[2].X - borderWidth;
            innerCorners[2].Y = corners[2].Y - borderWidth;
            innerCorners[3].X = corners[3].X + borderWidth;
            innerCorners[3].Y = corners[3].Y - borderWidth;
        }
        else if (borderType == ElvaRo.WPF.Charting.BorderType.Outer && borderWidth > 0f)
        {
            // The outer ring grows by the border width on every side, from (±20, ±10) to (±22,
            // ±12) in the same example.
            outerCorners = new PointF[cornerCount];
            outerCorners[0].X = corners[0].X - borderWidth;
            outerCorners[0].Y = corners[0].Y - borderWidth;
            outerCorners[1].X = corners[1].X + borderWidth;
            outerCorners[1].Y = corners[1].Y - borderWidth;
            outerCorners[2].X = corners[2].X + borderWidth;
            outerCorners[2].Y = corners[2].Y + borderWidth;
            outerCorners[3].X = corners[3].X - borderWidth;
            outerCorners[3].Y = corners[3].Y + borderWidth;
        }
        // Only one of the two rings can exist, so the ring has 8 triangles, two per side, and 24
        // vertices, or none at all.
        int triangleCount = 0;
        if (outerCorners != null)
        {
            triangleCount += 8;
        }
        if (innerCorners != null)
        {
            triangleCount += 8;
        }
        ElvaRo.RenderingDefinitions.PointFloat[] vertices = new ElvaRo.RenderingDefinitions.PointFloat[triangleCount * 3];
        PointF[] ringInner;
        PointF[] ringOuter = null;
        if (borderType == ElvaRo.WPF.Charting.BorderType.Inner && borderWidth > 0f)
        {
            ringInner = innerCorners;
            ringOuter = corners;
        }
        else if (borderType == ElvaRo.WPF.Charting.BorderType.Outer)
        {
            // This branch does not test the width, but outerCorners is null when the width is not
            // positive, so ringOuter stays null and nothing is drawn.
            ringInner = corners;
            ringOuter = outerCorners;
        }
        else
        {
            ringInner = corners;
        }
        if (ringOuter != null)
        {
            // Two triangles per side in the order top, right, bottom, left, each spanning from the
            // outer corner pair to the inner pair.
            PointF[] ring = new PointF[]
            {
                ringOuter[0], ringInner[1], ringInner[0],
                ringOuter[0], ringOuter[1], ringInner[1],
                ringInner[1], ringOuter[1], ringInner[2],
                ringOuter[1], ringOuter[2], ringInner[2],
                ringOuter[2], ringInner[3], ringInner[2],
                ringOuter[2], ringOuter[3], ringInner[3],
                ringOuter[0], ringInner[0], ringOuter[3],
                ringInner[0], ringInner[3], ringOuter[3]
            };
            for (int i = 0; i < ring.Length; i++)
            {
                vertices[i].X = ring[i].X;
                vertices[i].Y = ring[i].Y;
            }
        }
        // With no ring the method returns before touching any transform.
        if (vertices.Length == 0)
        {
            return result;
        }
        // Rotation and then translation are appended to the current transform, so the ring turns
        // about its own centre before moving to it; the previous transform or matrix is restored
        // after drawing.
        if (rbhkf == ElvaRo.Common.InternalEnums.Destination.FileSVG)
        {
            Matrix savedMatrix = rbhlk.rbhdj;
            rbhlk.rbrgi((float)(-angle));
            rbhlk.rbrgg(center.X, center.Y, MatrixOrder.Append);
            rbhme(rbhnb(vertices, borderColor, true), true);
            rbhlk.rbhdj = savedMatrix;
        }
        else
        {
            Matrix savedTransform = rbhlj.Transform;
            rbhlj.RotateTransform((float)(-angle));
            rbhlj.TranslateTransform(center.X, center.Y, MatrixOrder.Append);
            rbhme(rbhnb(vertices, borderColor, true), true);
            rbhlj.Transform = savedTransform;
        }
        return result;
    }

    /// <summary>
    /// Builds one primitive holding a marker at every point for the given style. It starts as the
    /// ellipse kind with a solid brush in color1 and is reshaped per shape: circles, rectangles and
    /// triangles are built here from corner maths, and other shapes use the tawcb helpers, hollow
    /// outlines, a bitmap or the hexagon routine. Fill and border colors are tavuu values that may
    /// hold one color or a per-point array.
    /// </summary>
    internal tawab rbhmy(ElvaRo.RenderingDefinitions.PointFloat[] points, ElvaRo.WPF.Charting.MarkerSymbolData shapeStyle,
        ElvaRo.WPF.Charting.PointColoringTarget coloringTarget = ElvaRo.WPF.Charting.PointColoringTarget.Off,
        int[] pointColors = null)
    {
        tawab primitive = new tawab(tawab.hsgym.rbgup);
        primitive.rbhkm = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(shapeStyle.m_color1));
        tavuu<ColorRD> fillColors = (tavuu<ColorRD>)shapeStyle.m_color1;
        tavuu<ColorRD> borderColors = (tavuu<ColorRD>)shapeStyle.m_colorBorder;
        bool hollowShape = false;
        // Per-point colors apply only when the coloring target is not the enum's default value and
        // the color array has entries.
        bool usePointColors = coloringTarget != default(ElvaRo.WPF.Charting.PointColoringTarget) && pointColors != null && pointColors.Length != 0;
        if (usePointColors)
        {
            ColorRD[] convertedColors = new ColorRD[pointColors.Length];
            // The ARGB integers are converted in parallel with the options from tavrp.rbegm; each
            // iteration writes only its own index.
            Parallel.For(0, pointColors.Length, tavrp.rbegm, colorIndex =>
            {
                convertedColors[colorIndex] = ColorRD.FromArgb(pointColors[colorIndex]);
            });
            // Only the Color1 and BorderColor targets change the fill or border colors here; the
            // other targets matter only for the generic shapes further down.
            switch (coloringTarget)
            {
                case ElvaRo.WPF.Charting.PointColoringTarget.Color1:
                    fillColors = (tavuu<ColorRD>)convertedColors;
                    break;
                case ElvaRo.WPF.Charting.PointColoringTarget.BorderColor:
                    borderColors = (tavuu<ColorRD>)convertedColors;
                    break;
            }
        }
        // A circle without a border stays the ellipse kind with per-point fill colors; with a
        // border it becomes a triangle list built from templates around the origin.
        if (shapeStyle.m_enumShape == ElvaRo.WPF.Charting.Shape.Circle)
        {
            float borderWidth = (float)shapeStyle.m_dBorderWidth;
            if (borderWidth <= 0f)
            {
                primitive.rbhkp = (float)shapeStyle.m_dWidth;
                primitive.rbhkq = (float)shapeStyle.m_dHeight;
                primitive.rbhks(points, (ColorRD[])fillColors);
            }
            else
            {
                primitive.rbhkk = tawab.hsgym.rbgus;
                ElvaRo.RenderingDefinitions.PointFloat[] origin = new ElvaRo.RenderingDefinitions.PointFloat[]
                {
                    new ElvaRo.RenderingDefinitions.PointFloat(0f, 0f)
                };
                float width = (float)shapeStyle.m_dWidth;
                float height = (float)shapeStyle.m_dHeight;
                float angle = (float)shapeStyle.m_dAngle;
                // The fill template from rberh and the border template from rberg are made once,
                // around the origin, and copied to every point below.
                ColorRD firstFillColor = fillColors[0];
                SharpDX.Vector2[] outline;
                ElvaRo.RenderingDefinitions.PointFloat[] borderTriangles = tawcb.rberg(
                    origin, width, height, angle,
                    firstFillColor.ToArgb(), borderWidth, out outline);
                ElvaRo.RenderingDefinitions.PointFloatColored[] fillVertices = tawcb.rberh(new ElvaRo.RenderingDefinitions.PointFloat[]
                {
                    new ElvaRo.RenderingDefinitions.PointFloat(0f, 0f)
                }, (float)shapeStyle.m_dWidth, (float)shapeStyle.m_dHeight, (float)shapeStyle.m_dAngle,
                    shapeStyle.m_color1.rbhbh(), shapeStyle.m_color2.rbhbh(),
                    borderWidth, (tavvv)shapeStyle.m_enumGradientFill, outline);
                // Per point the fill vertices come first and then the border vertices, each offset
                // by the point; fill vertices take that point's fill color and border vertices its
                // border color, replacing the template colors. Two points with a 30 vertex fill
                // and a 60 vertex border give 180 vertices.
                ElvaRo.RenderingDefinitions.PointFloat[] vertices = new ElvaRo.RenderingDefinitions.PointFloat[
                        (borderTriangles.Length + fillVertices.Length) * points.Length];
                ColorRD[] vertexColors = new ColorRD[vertices.Length];
                int vertexIndex = 0;
                for (int i = 0; i < points.Length; i++)
                {
                    for (int j = 0; j < fillVertices.Length; j++)
                    {
                        vertices[vertexIndex].X = fillVertices[j].X + points[i].X;
                        vertices[vertexIndex].Y = fillVertices[j].Y + points[i].Y;
                        vertexColors[vertexIndex] = fillColors[i];
                        vertexIndex++;
                    }
                    for (int j = 0; j < borderTriangles.Length; j++)
                    {
                        vertices[vertexIndex].X = borderTriangles[j].X + points[i].X;
                        vertices[vertexIndex].Y = borderTriangles[j].Y + points[i].Y;
                        vertexColors[vertexIndex] = borderColors[i];
                        vertexIndex++;
                    }
                }
                primitive.rbhks(vertices, vertexColors);
            }
        }
        else if (shapeStyle.m_enumShape == ElvaRo.WPF.Charting.Shape.Rectangle)
        {
            // Unrotated rectangle: the rectangle kind, where each pair of corners is one
            // rectangle. The fill sits inside the border, and a border adds four strips around it.
            if (shapeStyle.m_dAngle % 360.0 == 0.0)
            {
                primitive.rbhkk = tawab.hsgym.rbhkz;
                int pointCount = points.Length;
                float halfWidth = (float)(shapeStyle.m_dWidth / 2.0);
                float halfHeight = (float)(shapeStyle.m_dHeight / 2.0);
                // The border width is truncated to whole pixels, so 1.6 becomes 1 and anything
                // below 1 means no border.
                int border = (int)shapeStyle.m_dBorderWidth;
                for (int i = 0; i < pointCount; i++)
                {
                    // Outer bounds are truncated to integers. For point (10, 10), width 6, height
                    // 4 and border 1: outer left 6, top 7, right 14, bottom 13, and the fill
                    // rectangle is (7, 8, 6, 4).
                    int outerLeft = (int)(points[i].X - halfWidth - border);
                    int outerTop = (int)(points[i].Y - halfHeight - border);
                    int outerRight = (int)(outerLeft + halfWidth * 2f + (border * 2));
                    int outerBottom = (int)(outerTop + halfHeight * 2f + (border * 2));
                    int outerWidth = outerRight - outerLeft;
                    int outerHeight = outerBottom - outerTop;
                    RectangleRD rect = new RectangleRD(outerLeft + border, outerTop + border, outerRight - outerLeft - border * 2, outerBottom - outerTop - border * 2);
                    ElvaRo.RenderingDefinitions.PointFloat[] rectPoints = new ElvaRo.RenderingDefinitions.PointFloat[]
                    {
                        new ElvaRo.RenderingDefinitions.PointFloat(rect.Left, rect.Top),
                        new ElvaRo.RenderingDefinitions.PointFloat(rect.Right, rect.Bottom)
                    };
                    ColorRD[] rectColors = new ColorRD[] { fillColors[i], fillColors[i] };
                    primitive.rbhks(rectPoints, rectColors);
                    // Border strips in that example: top (6, 7, 8, 1) and bottom (6, 12, 8, 1)
                    // span the full outer width, while right (13, 8, 1, 4) and left (6, 8, 1, 4)
                    // fill the height between them, so each corner is covered once.
                    if (0 < border)
                    {
                        rectColors[0] = borderColors[i];
                        rectColors[1] = borderColors[i];
                        rect.X = outerLeft;
                        rect.Y = outerTop;
                        rect.Width = outerWidth;
                        rect.Height = border;
                        rectPoints = new ElvaRo.RenderingDefinitions.PointFloat[]
                        {
                            new ElvaRo.RenderingDefinitions.PointFloat(rect.Left, rect.Top),
                            new ElvaRo.RenderingDefinitions.PointFloat(rect.Right, rect.Bottom)
                        };
                        primitive.rbhks(rectPoints, rectColors);
                        rect.X = outerRight - border;
                        rect.Y = outerTop + border;
                        rect.Width = border;
                        rect.Height = outerHeight - border * 2;
                        rectPoints = new ElvaRo.RenderingDefinitions.PointFloat[]
                        {
                            new ElvaRo.RenderingDefinitions.PointFloat(rect.Left, rect.Top),
                            new ElvaRo.RenderingDefinitions.PointFloat(rect.Right, rect.Bottom)
                        };
                        primitive.rbhks(rectPoints, rectColors);
                        rect.X = outerLeft;
                        rect.Y = outerBottom - border;
                        rect.Width = outerWidth;
                        rect.Height = border;
                        rectPoints = new ElvaRo.RenderingDefinitions.PointFloat[]
                        {
                            new ElvaRo.RenderingDefinitions.PointFloat(rect.Left, rect.Top),
                            new ElvaRo.RenderingDefinitions.PointFloat(rect.Right, rect.Bottom)
                        };
                        primitive.rbhks(rectPoints, rectColors);
                        rect.X = outerLeft;
                        rect.Y = outerTop + border;
                        rect.Width = border;
                        rect.Height = outerHeight - border * 2f;
                        rectPoints = new ElvaRo.RenderingDefinitions.PointFloat[]
                        {
                            new ElvaRo.RenderingDefinitions.PointFloat(rect.Left, rect.Top),
                            new ElvaRo.RenderingDefinitions.PointFloat(rect.Right, rect.Bottom)
                        };
                        primitive.rbhks(rectPoints, rectColors);
                    }
                }
            }
            else
            {
                // Rotated rectangle: the fixed-size polygon kind with four points per polygon.
                // Corners 0 to 3 are the fill, 4 to 7 the outer corners grown by the border, and 8
                // to 11 the outer width at the fill height; all twelve are rotated once by -angle.
                primitive.rbhkk = tawab.hsgym.rbhlb;
                int pointCount = points.Length;
                float halfWidth = (float)(shapeStyle.m_dWidth / 2.0);
                float halfHeight = (float)(shapeStyle.m_dHeight / 2.0);
                float border = (float)shapeStyle.m_dBorderWidth;
                double radians = ElvaRo.WPF.Charting.MathRoutines.DegreesAsRadians(-shapeStyle.m_dAngle);
                ElvaRo.WPF.Charting.PointFloat[] corners = new ElvaRo.WPF.Charting.PointFloat[]
                {
                    ElvaRo.WPF.Charting.MathRoutines.Rotate(new ElvaRo.WPF.Charting.PointFloat(-halfWidth, -halfHeight), radians),
                    ElvaRo.WPF.Charting.MathRoutines.Rotate(new ElvaRo.WPF.Charting.PointFloat(halfWidth, -halfHeight), radians),
                    ElvaRo.WPF.Charting.MathRoutines.Rotate(new ElvaRo.WPF.Charting.PointFloat(halfWidth, halfHeight), radians),
                    ElvaRo.WPF.Charting.MathRoutines.Rotate(new ElvaRo.WPF.Charting.PointFloat(-halfWidth, halfHeight), radians),
                    ElvaRo.WPF.Charting.MathRoutines.Rotate(new ElvaRo.WPF.Charting.PointFloat(-halfWidth - border, -halfHeight - border), radians),
                    ElvaRo.WPF.Charting.MathRoutines.Rotate(new ElvaRo.WPF.Charting.PointFloat(halfWidth + border, -halfHeight - border), radians),
                    ElvaRo.WPF.Charting.MathRoutines.Rotate(new ElvaRo.WPF.Charting.PointFloat(halfWidth + border, halfHeight + border), radians),
                    ElvaRo.WPF.Charting.MathRoutines.Rotate(new ElvaRo.WPF.Charting.PointFloat(-halfWidth - border, halfHeight + border), radians),
                    ElvaRo.WPF.Charting.MathRoutines.Rotate(new ElvaRo.WPF.Charting.PointFloat(-halfWidth - border, -halfHeight), radians),
                    ElvaRo.WPF.Charting.MathRoutines.Rotate(new ElvaRo.WPF.Charting.PointFloat(halfWidth + border, -halfHeight), radians),
                    ElvaRo.WPF.Charting.MathRoutines.Rotate(new ElvaRo.WPF.Charting.PointFloat(halfWidth + border, halfHeight), radians),
                    ElvaRo.WPF.Charting.MathRoutines.Rotate(new ElvaRo.WPF.Charting.PointFloat(-halfWidth - border, halfHeight), radians)
                };
                // Four border quads from the corner list: the top band 4, 5, 9, 8 across the full
                // outer width, the right band 1, 9, 10, 2, the bottom band 11, 10, 6, 7, and the
                // left band 8, 0, 3, 11.
                int[] borderCornerIndices = new int[] { 4, 5, 9, 8, 1, 9, 10, 2, 11, 10, 6, 7, 8, 0, 3, 11 };
                ElvaRo.RenderingDefinitions.PointFloat[] borderQuads = new ElvaRo.RenderingDefinitions.PointFloat[16];
                ColorRD[] borderQuadColors = new ColorRD[16];
                ColorRD[] fillQuadColors = new ColorRD[4];
                primitive.rbhkr = 4;
                ElvaRo.RenderingDefinitions.PointFloat[] fillQuad = new ElvaRo.RenderingDefinitions.PointFloat[4];
                for (int i = 0; i < pointCount; i++)
                {
                    // Colors are filled for the first point and refreshed for later points only
                    // when per-point colors are in use; otherwise the first point's colors serve
                    // every marker.
                    if (usePointColors || i == 0)
                    {
                        fillQuadColors = new ColorRD[]
                        {
                            fillColors[i], fillColors[i],
                            fillColors[i], fillColors[i]
                        };
                        for (int j = 0; j < 16; j++)
                        {
                            borderQuadColors[j] = borderColors[i];
                        }
                    }
                    for (int j = 0; j < 4; j++)
                    {
                        fillQuad[j].X = points[i].X + corners[j].X;
                        fillQuad[j].Y = points[i].Y + corners[j].Y;
                    }
                    // Without a border only the fill quad is added, and it carries no colors.
                    if (border <= 0f)
                    {
                        primitive.rbhks(fillQuad);
                        continue;
                    }
                    // With a border the fill quad is added with its colors, followed by the
                    // sixteen border points, which rbhme fills as four more quads.
                    primitive.rbhks(fillQuad, fillQuadColors);
                    for (int j = 0; j < 16; j++)
                    {
                        borderQuads[j].X = points[i].X + corners[borderCornerIndices[j]].X;
                        borderQuads[j].Y = points[i].Y + corners[borderCornerIndices[j]].Y;
                    }
                    primitive.rbhks(borderQuads, borderQuadColors);
                }
            }
        }
        else if (shapeStyle.m_enumShape == ElvaRo.WPF.Charting.Shape.Triangle)
        {
            // Triangle markers use the triangle-list kind.
            primitive.rbhkk = tawab.hsgym.rbgus;
            int pointCount = points.Length;
            // Without a border each point gets one triangle with corners at bottom left, top
            // centre and bottom right, rotated by -angle, all three vertices in the point's fill
            // color.
            if (shapeStyle.m_dBorderWidth <= 0.0)
            {
                float halfWidth = (float)(shapeStyle.m_dWidth / 2.0);
                float halfHeight = (float)(shapeStyle.m_dHeight / 2.0);
                double radians = ElvaRo.WPF.Charting.MathRoutines.DegreesAsRadians(-shapeStyle.m_dAngle);
                ElvaRo.WPF.Charting.PointFloat leftCorner = ElvaRo.WPF.Charting.MathRoutines.Rotate(
                    new ElvaRo.WPF.Charting.PointFloat(-halfWidth, halfHeight), radians);
                ElvaRo.WPF.Charting.PointFloat topCorner = ElvaRo.WPF.Charting.MathRoutines.Rotate(
                    new ElvaRo.WPF.Charting.PointFloat(0f, -halfHeight), radians);
                ElvaRo.WPF.Charting.PointFloat rightCorner = ElvaRo.WPF.Charting.MathRoutines.Rotate(
                    new ElvaRo.WPF.Charting.PointFloat(halfWidth, halfHeight), radians);
                for (int i = 0; i < pointCount; i++)
                {
                    ElvaRo.RenderingDefinitions.PointFloat[] trianglePoints = new ElvaRo.RenderingDefinitions.PointFloat[]
                    {
                        new ElvaRo.RenderingDefinitions.PointFloat(points[i].X + leftCorner.X, points[i].Y + leftCorner.Y),
                        new ElvaRo.RenderingDefinitions.PointFloat(points[i].X + topCorner.X, points[i].Y + topCorner.Y),
                        new ElvaRo.RenderingDefinitions.PointFloat(points[i].X + rightCorner.X, points[i].Y + rightCorner.Y)
                    };
                    ColorRD[] triangleColors = new ColorRD[] { fillColors[i], fillColors[i], fillColors[i] };
                    primitive.rbhks(trianglePoints, triangleColors);
                }
            }
            else
            {
                // With a border the three corners are found by turning the up vector (0, -1)
                // through steps of 120 degrees, then scaling and rotating it by -angle.
                int cornerCount = 3;
                SharpDX.Vector2 up = new SharpDX.Vector2(0f, -1f);
                float border = (float)shapeStyle.m_dBorderWidth;
                float scale = 0.63661975f;
                // The outer triangle is scaled from the size plus twice the border and the inner
                // one from the size alone, both by the same factor, so the border band is even on
                // all sides.
                SharpDX.Matrix outerScaling = SharpDX.Matrix.Scaling((float)((shapeStyle.m_dWidth + border * 2f) * scale), (float)((shapeStyle.m_dHeight + border * 2f) * scale), 0f);
                SharpDX.Matrix innerScaling = SharpDX.Matrix.Scaling((float)(shapeStyle.m_dWidth * scale), (float)(shapeStyle.m_dHeight * scale), 0f);
                SharpDX.Matrix rotation = SharpDX.Matrix.RotationZ((float)(-shapeStyle.m_dAngle * Math.PI / 180.0));
                SharpDX.Vector2[] outerCorners = new SharpDX.Vector2[cornerCount];
                SharpDX.Vector2[] innerCorners = new SharpDX.Vector2[cornerCount];
                for (int k = 0; k < cornerCount; k++)
                {
                    SharpDX.Matrix cornerRotation = SharpDX.Matrix.RotationZ((float)((k + 1) * 2.0 * Math.PI / (float)cornerCount));
                    outerCorners[k] = SharpDX.Vector2.TransformCoordinate(up, cornerRotation);
                    outerCorners[k] = SharpDX.Vector2.TransformCoordinate(outerCorners[k], outerScaling * rotation);
                    innerCorners[k] = SharpDX.Vector2.TransformCoordinate(up, cornerRotation);
                    innerCorners[k] = SharpDX.Vector2.TransformCoordinate(innerCorners[k], innerScaling * rotation);
                }
                // Six border triangles, 18 vertices, join the outer and inner corners around the
                // fill triangle.
                SharpDX.Vector2[] borderOffsets = new SharpDX.Vector2[]
                {
                    outerCorners[0], innerCorners[1], innerCorners[0],
                    outerCorners[0], outerCorners[1], innerCorners[1],
                    outerCorners[0], innerCorners[0], innerCorners[2],
                    outerCorners[0], innerCorners[2], outerCorners[2],
                    innerCorners[2], innerCorners[1], outerCorners[1],
                    innerCorners[2], outerCorners[1], outerCorners[2]
                };
                ColorRD[] fillTriangleColors = new ColorRD[3];
                ColorRD[] borderTriangleColors = new ColorRD[18];
                ElvaRo.RenderingDefinitions.PointFloat[] fillTriangle = new ElvaRo.RenderingDefinitions.PointFloat[3];
                ElvaRo.RenderingDefinitions.PointFloat[] borderTriangles = new ElvaRo.RenderingDefinitions.PointFloat[18];
                for (int i = 0; i < pointCount; i++)
                {
                    // Same color rule as the rotated rectangles: refreshed per point only with
                    // per-point colors.
                    if (usePointColors || i == 0)
                    {
                        fillTriangleColors[0] = fillColors[i];
                        fillTriangleColors[1] = fillColors[i];
                        fillTriangleColors[2] = fillColors[i];
                        for (int j = 0; j < 18; j++)
                        {
                            borderTriangleColors[j] = borderColors[i];
                        }
                    }
                    for (int j = 0; j < 3; j++)
                    {
                        fillTriangle[j].X = points[i].X + innerCorners[j].X;
                        fillTriangle[j].Y = points[i].Y + innerCorners[j].Y;
                    }
                    if (border <= 0f)
                    {
                        primitive.rbhks(fillTriangle);
                        continue;
                    }
                    primitive.rbhks(fillTriangle, fillTriangleColors);
                    for (int j = 0; j < 18; j++)
                    {
                        borderTriangles[j].X = points[i].X + borderOffsets[j].X;
                        borderTriangles[j].Y = points[i].Y + borderOffsets[j].Y;
                    }
                    primitive.rbhks(borderTriangles, borderTriangleColors);
                }
            }
        }
        else
        {
            // Other shapes: when fillColors.rbgkp is false its single color replaces the starting
            // brush, and each shape then builds vertices from the marker positions.
            if (!fillColors.rbgkp)
            {
                primitive.rbhkm = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor((ColorRD)fillColors));
            }
            ElvaRo.RenderingDefinitions.PointFloatColored[] shapeVertices = null;
            int pointCount = points.Length;
            ElvaRo.RenderingDefinitions.PointFloat[] shapePoints = new ElvaRo.RenderingDefinitions.PointFloat[pointCount];
            for (int i = 0; i < pointCount; i++)
            {
                shapePoints[i].X = points[i].X;
                shapePoints[i].Y = points[i].Y;
            }
            // Color arrays start from the style's colors and are replaced below by the per-point
            // array for the target coloringTarget selects.
            ElvaRo.RenderingDefinitions.ArgbColorArray color1 = (ElvaRo.RenderingDefinitions.ArgbColorArray)shapeStyle.m_color1.rbhbh();
            ElvaRo.RenderingDefinitions.ArgbColorArray color2 = (ElvaRo.RenderingDefinitions.ArgbColorArray)shapeStyle.m_color2.rbhbh();
            ElvaRo.RenderingDefinitions.ArgbColorArray color3 = (ElvaRo.RenderingDefinitions.ArgbColorArray)shapeStyle.m_color3.rbhbh();
            ElvaRo.RenderingDefinitions.ArgbColorArray borderColor = (ElvaRo.RenderingDefinitions.ArgbColorArray)shapeStyle.m_colorBorder.rbhbh();
            if (usePointColors)
            {
                switch (coloringTarget)
                {
                    case ElvaRo.WPF.Charting.PointColoringTarget.Color1:
                        color1 = (ElvaRo.RenderingDefinitions.ArgbColorArray)pointColors;
                        break;
                    case ElvaRo.WPF.Charting.PointColoringTarget.Color2:
                        color2 = (ElvaRo.RenderingDefinitions.ArgbColorArray)pointColors;
                        break;
                    case ElvaRo.WPF.Charting.PointColoringTarget.Color3:
                        color3 = (ElvaRo.RenderingDefinitions.ArgbColorArray)pointColors;
                        break;
                    case ElvaRo.WPF.Charting.PointColoringTarget.BorderColor:
                        borderColor = (ElvaRo.RenderingDefinitions.ArgbColorArray)pointColors;
                        break;
                }
            }
            switch (shapeStyle.m_enumShape)
            {
                // Cross, cross-aim and flag shapes get colored triangle vertices from the tawcb
                // helpers, converted to a triangle list at the end of the method.
                case ElvaRo.WPF.Charting.Shape.Cross:
                    shapeVertices = tawcb.rberi(
                        shapePoints,
                        (float)shapeStyle.m_dWidth, (float)shapeStyle.m_dHeight,
                        (float)shapeStyle.m_dAngle, color1, color2, borderColor,
                        (float)shapeStyle.m_dBorderWidth, (tavvv)shapeStyle.m_enumGradientFill);
                    break;
                case ElvaRo.WPF.Charting.Shape.CrossAim:
                    shapeVertices = tawcb.rberf(
                        shapePoints,
                        (float)shapeStyle.m_dWidth, (float)shapeStyle.m_dHeight, (float)shapeStyle.m_dAngle, color1,
                        color2, borderColor,
                        (float)shapeStyle.m_dBorderWidth, (tavvv)shapeStyle.m_enumGradientFill);
                    break;
                case ElvaRo.WPF.Charting.Shape.Flag:
                case ElvaRo.WPF.Charting.Shape.FlagLightning:
                    shapeVertices = tawcb.rbidp(
                        shapePoints,
                        (float)shapeStyle.m_dWidth, (float)shapeStyle.m_dHeight, (float)shapeStyle.m_dAngle, color1, color2,
                        color3, borderColor,
                        (float)shapeStyle.m_dBorderWidth, (float)shapeStyle.m_dBodyThickness, (tavvw)shapeStyle.m_enumShape, (tavvv)shapeStyle.m_enumGradientFill);
                    break;
                // Hollow shapes become line lists of outline segments drawn with a pen in color1.
                case ElvaRo.WPF.Charting.Shape.HollowBasicActive:
                    rbevf(points, shapeStyle, primitive);
                    hollowShape = true;
                    break;
                case ElvaRo.WPF.Charting.Shape.HollowBasic:
                    rbevc(points, shapeStyle, primitive);
                    hollowShape = true;
                    break;
                case ElvaRo.WPF.Charting.Shape.HollowHarmonic:
                    rbevg(points, shapeStyle, primitive);
                    hollowShape = true;
                    break;
                case ElvaRo.WPF.Charting.Shape.HollowActiveSideband:
                    rbevh(points, shapeStyle, primitive);
                    hollowShape = true;
                    break;
                case ElvaRo.WPF.Charting.Shape.HollowSideband:
                    rbevi(points, shapeStyle, primitive);
                    hollowShape = true;
                    break;
                case ElvaRo.WPF.Charting.Shape.HollowTailedActive:
                    rbeve(points, shapeStyle, primitive);
                    hollowShape = true;
                    break;
                case ElvaRo.WPF.Charting.Shape.HollowTailed:
                    rbevd(points, shapeStyle, primitive);
                    hollowShape = true;
                    break;
                // A null bitmap sends a warning to the chart and returns the primitive with no
                // points added, so nothing is drawn for it.
                case ElvaRo.WPF.Charting.Shape.Bitmap:
                    if (shapeStyle.m_bitmapImage == null)
                    {
                        if (rbemg != null)
                        {
                            rbemg.OnChartMessage(ElvaRo.WPF.Charting.MessageSeverity.Warning, ElvaRo.WPF.Charting.MessageType.InvalidPropertySetting,
                                this, "Can't draw PointShape of Bitmap type because the Bitmap is null.",
                                new System.Diagnostics.StackTrace().ToString(), false, null);
                        }
                        return primitive;
                    }
                    primitive.rbhkk = tawab.hsgym.rbekd;
                    // The image is converted to 32 bits per pixel with alpha and drawn centred on
                    // each point at the style's size and angle.
                    primitive.rbhkn = ElvaRo.WPF.Charting.ChartTools.ConvertImageToFormat32bppArgb(ElvaRo.Common.InternalExtensions.InternalExtensions.ToBitmap(shapeStyle.m_bitmapImage));
                    primitive.rbhko = (float)shapeStyle.m_dAngle;
                    primitive.rbhkp = (float)shapeStyle.m_dWidth;
                    primitive.rbhkq = (float)shapeStyle.m_dHeight;
                    primitive.rbhks(points);
                    break;
                case ElvaRo.WPF.Charting.Shape.Hexagon:
                    rbetg(points, color1, color2, borderColor, shapeStyle, primitive, usePointColors);
                    break;
                // Remaining shapes fall back to filled ellipses, with per-point colors when
                // fillColors.rbgkp is true.
                default:
                    primitive.rbhkk = tawab.hsgym.rbgup;
                    primitive.rbhkp = (float)shapeStyle.m_dWidth;
                    primitive.rbhkq = (float)shapeStyle.m_dHeight;
                    if (fillColors.rbgkp)
                    {
                        primitive.rbhks(points, (ColorRD[])fillColors);
                    }
                    else
                    {
                        primitive.rbhks(points);
                    }
                    return primitive;
            }
            // Hollow shapes colored per point through Color1 get those colors spread across their
            // outline vertices by rbetj.
            if (primitive != null && hollowShape && coloringTarget == ElvaRo.WPF.Charting.PointColoringTarget.Color1 && pointColors != null
                && pointColors.Length != 0)
            {
                rbetj(ref primitive, pointCount, color1);
            }
            // Vertices from the tawcb helpers carry ARGB colors, converted here into the
            // primitive's vertex colors.
            if (shapeVertices != null)
            {
                primitive.rbhkk = tawab.hsgym.rbgus;
                int vertexCount = shapeVertices.Length;
                ElvaRo.RenderingDefinitions.PointFloat[] vertices = new ElvaRo.RenderingDefinitions.PointFloat[vertexCount];
                ColorRD[] vertexColors = new ColorRD[vertexCount];
                for (int i = 0; i < vertexCount; i++)
                {
                    vertices[i].X = shapeVertices[i].X;
                    vertices[i].Y = shapeVertices[i].Y;
                    vertexColors[i] = ColorRD.FromArgb(shapeVertices[i].Color);
                }
                primitive.rbhks(vertices, vertexColors);
            }
        }
        return primitive;
    }

    /// <summary>
    /// Builds hexagon markers: rbeqz makes one hexagon around the origin whose vertex colors are
    /// codes, 1 for color1 and 2 for color2, with border vertices coded 0. The strip indices become
    /// triangle lists through rbeth, fill triangles then border triangles are joined into one
    /// template, and rbeti copies it to every point and swaps the codes for real colors.
    /// </summary>
    private void rbetg(ElvaRo.RenderingDefinitions.PointFloat[] points, ElvaRo.RenderingDefinitions.ArgbColorArray color1, ElvaRo.RenderingDefinitions.ArgbColorArray color2,
        ElvaRo.RenderingDefinitions.ArgbColorArray borderColor, ElvaRo.WPF.Charting.MarkerSymbolData shapeStyle, tawab primitive, bool usePointColors)
    {
        primitive.rbhkk = tawab.hsgym.rbgtf;
        uint[] fillIndices;
        ElvaRo.RenderingDefinitions.PointFloatColored[] borderVertices;
        uint[] borderIndices;
        ElvaRo.RenderingDefinitions.PointFloatColored[] fillVertices = rbeqz(
            new ElvaRo.RenderingDefinitions.PointFloat(0f, 0f), (float)shapeStyle.m_dWidth, (float)shapeStyle.m_dHeight,
            (float)shapeStyle.m_dAngle, 1, 2, (float)shapeStyle.m_dBorderWidth, 0, (tavvv)shapeStyle.m_enumGradientFill,
            (ElvaRo.RenderingDefinitions.Direction)shapeStyle.m_enumLinearGradientDirection, out fillIndices, out borderVertices, out borderIndices);
        // Null vertices or indices give an empty list, so a hexagon without fill or without border
        // contributes only the other part.
        ElvaRo.RenderingDefinitions.PointFloatColored[] fillTriangles = rbeth(fillVertices, fillIndices);
        ElvaRo.RenderingDefinitions.PointFloatColored[] borderTriangles = rbeth(borderVertices, borderIndices);
        ElvaRo.RenderingDefinitions.PointFloatColored[] templateTriangles = new ElvaRo.RenderingDefinitions.PointFloatColored[fillTriangles.Length + borderTriangles.Length];
        Array.Copy(fillTriangles, 0, templateTriangles, 0, fillTriangles.Length);
        Array.Copy(borderTriangles, 0, templateTriangles, fillTriangles.Length, borderTriangles.Length);
        // No separate border template is passed, because the border triangles are already in the
        // shape template with code 0.
        ElvaRo.RenderingDefinitions.PointFloatColored[] vertices = rbeti(points, color1, color2, borderColor, null, templateTriangles);
        ElvaRo.RenderingDefinitions.PointFloat[] vertexPoints = new ElvaRo.RenderingDefinitions.PointFloat[vertices.Length];
        ColorRD[] vertexColors = new ColorRD[vertices.Length];
        for (int i = 0; i < vertices.Length; i++)
        {
            vertexPoints[i] = new ElvaRo.RenderingDefinitions.PointFloat(vertices[i].X, vertices[i].Y);
            vertexColors[i] = (ColorRD)vertices[i].Color;
        }
        primitive.rbhks(vertexPoints, vertexColors);
    }

    /// <summary>
    /// Turns triangle-strip indices into a plain triangle list. Each window of three consecutive
    /// indices makes one triangle, windows that repeat an index are skipped, and odd windows swap
    /// their first two vertices so every triangle keeps the same winding. Indices 0, 1, 2, 3 give
    /// the triangles (0, 1, 2) and (2, 1, 3). Null input gives an empty array.
    /// </summary>
    private ElvaRo.RenderingDefinitions.PointFloatColored[] rbeth(ElvaRo.RenderingDefinitions.PointFloatColored[] vertices, uint[] index)
    {
        if (vertices == null || index == null)
        {
            return Array.Empty<ElvaRo.RenderingDefinitions.PointFloatColored>();
        }
        // Capacity assumes every window yields a triangle; skipped windows just leave it unused.
        List<ElvaRo.RenderingDefinitions.PointFloatColored> triangles = new List<ElvaRo.RenderingDefinitions.PointFloatColored>((index.Length - 2) * 3);
        for (int i = 2; i < index.Length; i++)
        {
            int first = (int)index[i - 2];
            int second = (int)index[i - 1];
            int third = (int)index[i];
            if (first == second || first == third || second == third)
            {
                continue;
            }
            if (i % 2 == 0)
            {
                triangles.Add(new ElvaRo.RenderingDefinitions.PointFloatColored(vertices[first].X, vertices[first].Y, vertices[first].Color));
                triangles.Add(new ElvaRo.RenderingDefinitions.PointFloatColored(vertices[second].X, vertices[second].Y, vertices[second].Color));
            }
            else
            {
                triangles.Add(new ElvaRo.RenderingDefinitions.PointFloatColored(vertices[second].X, vertices[second].Y, vertices[second].Color));
                triangles.Add(new ElvaRo.RenderingDefinitions.PointFloatColored(vertices[first].X, vertices[first].Y, vertices[first].Color));
            }
            triangles.Add(new ElvaRo.RenderingDefinitions.PointFloatColored(vertices[third].X, vertices[third].Y, vertices[third].Color));
        }
        return triangles.ToArray();
    }

    /// <summary>
    /// Copies the templates to each point: the optional border template first, every vertex in the
    /// point's border color, then the shape template, whose vertex colors are codes: 0 becomes the
    /// border color, 1 color1, 2 color2, and any other value the first point's color1. The result
    /// holds points × (border + shape) vertices.
    /// </summary>
    private ElvaRo.RenderingDefinitions.PointFloatColored[] rbeti(ElvaRo.RenderingDefinitions.PointFloat[] points, ElvaRo.RenderingDefinitions.ArgbColorArray color1, ElvaRo.RenderingDefinitions.ArgbColorArray color2, ElvaRo.RenderingDefinitions.ArgbColorArray borderColor, ElvaRo.RenderingDefinitions.PointFloatColored[] borderTemplate,
        ElvaRo.RenderingDefinitions.PointFloatColored[] shapeTemplate)
    {
        ElvaRo.RenderingDefinitions.PointFloatColored[] vertices = new ElvaRo.RenderingDefinitions.PointFloatColored[points.Length * ((borderTemplate != null ? borderTemplate.Length : 0) + shapeTemplate.Length)];
        int offset = 0;
        for (int i = 0; i < points.Length; i++)
        {
            int pointBorderColor = borderColor[i];
            if (borderTemplate != null)
            {
                borderTemplate.CopyTo(vertices, offset);
                for (int j = offset; j < offset + borderTemplate.Length; j++)
                {
                    vertices[j].X += points[i].X;
                    vertices[j].Y += points[i].Y;
                    vertices[j].Color = pointBorderColor;
                }
                offset += borderTemplate.Length;
            }
            // The template is copied first and then shifted by the point, so the template itself
            // is never changed.
            shapeTemplate.CopyTo(vertices, offset);
            int pointColor1 = color1[i];
            int pointColor2 = color2[i];
            int firstColor1 = color1[0];
            for (int k = offset; k < offset + shapeTemplate.Length; k++)
            {
                vertices[k].X += points[i].X;
                vertices[k].Y += points[i].Y;
                switch (vertices[k].Color)
                {
                    case 0:
                        vertices[k].Color = pointBorderColor;
                        break;
                    case 1:
                        vertices[k].Color = pointColor1;
                        break;
                    case 2:
                        vertices[k].Color = pointColor2;
                        break;
                    default:
                        vertices[k].Color = firstColor1;
                        break;
                }
            }
            offset += shapeTemplate.Length;
        }
        return vertices;
    }

    /// <summary>
    /// Builds a hexagon around the origin: a centre vertex and six rim vertices at (±w/2, 0) and
    /// (±w/4, ±h/2). For width 40 and height 20 they are (0, 0), (20, 0), (10, -10), (-10, -10),
    /// (-20, 0), (-10, 10) and (10, 10). A positive border adds twelve vertices pairing the rim
    /// with inset points from rbifl, and both sets are rotated by angle about the centre.
    /// </summary>
    private ElvaRo.RenderingDefinitions.PointFloatColored[] rbeqz(ElvaRo.RenderingDefinitions.PointFloat center, float width, float height, float angle, int centerColorIndex, int edgeColorIndex,
        float borderWidth, int borderColor, tavvv fillStyle, ElvaRo.RenderingDefinitions.Direction gradientDirection, out uint[] fillIndices, out ElvaRo.RenderingDefinitions.PointFloatColored[] borderVertices, out uint[] borderIndices)
    {
        float halfWidth = width / 2f;
        float quarterWidth = width / 4f;
        float halfHeight = height / 2f;
        int centerColor = centerColorIndex;
        int upperLeftColor = edgeColorIndex;
        int upperRightColor = upperLeftColor;
        int lowerRightColor = upperLeftColor;
        int lowerLeftColor = upperLeftColor;
        int leftColor = 0;
        int secondColor = 0;
        int rightColor = 0;
        int fourthColor = 0;
        // rbibt rewrites the color codes by reference according to the fill style and gradient
        // direction, so rim vertices can differ from the centre.
        ElvaRo.RenderingEngine.RenderingEngineBase.rbibt(fillStyle, gradientDirection, centerColor, centerColor, ref centerColor,
            ref leftColor, ref secondColor, ref rightColor, ref fourthColor,
            ref upperLeftColor, ref upperRightColor, ref lowerRightColor, ref lowerLeftColor);
        // A centre color code of 0 means no fill is built and the fill indices stay null.
        ElvaRo.RenderingDefinitions.PointFloatColored[] fillVertices = centerColorIndex != 0 ? new ElvaRo.RenderingDefinitions.PointFloatColored[]
        {
            new ElvaRo.RenderingDefinitions.PointFloatColored(0f, 0f, centerColor), new ElvaRo.RenderingDefinitions.PointFloatColored(halfWidth, 0f, rightColor), new ElvaRo.RenderingDefinitions.PointFloatColored(quarterWidth, -halfHeight, upperRightColor),
            new ElvaRo.RenderingDefinitions.PointFloatColored(-quarterWidth, -halfHeight, upperLeftColor), new ElvaRo.RenderingDefinitions.PointFloatColored(-halfWidth, 0f, leftColor),
            new ElvaRo.RenderingDefinitions.PointFloatColored(-quarterWidth, halfHeight, lowerLeftColor), new ElvaRo.RenderingDefinitions.PointFloatColored(quarterWidth, halfHeight, lowerRightColor)
        } : null;
        fillIndices = null;
        borderVertices = null;
        borderIndices = null;
        if (fillVertices != null)
        {
            // The shared static index list is handed out, not a copy.
            fillIndices = rbhlx;
        }
        if (0f < borderWidth)
        {
            float quarterHeight = height / 4f;
            ElvaRo.RenderingDefinitions.PointFloat cornerOffset;
            ElvaRo.RenderingDefinitions.PointFloat sideOffset;
            ElvaRo.RenderingEngine.RenderingEngineBase.rbifl(width, height, borderWidth, halfWidth, quarterWidth, halfHeight, quarterHeight, out cornerOffset, out sideOffset);
            borderVertices = new ElvaRo.RenderingDefinitions.PointFloatColored[]
            {
                new ElvaRo.RenderingDefinitions.PointFloatColored(sideOffset.X, 0f, borderColor), new ElvaRo.RenderingDefinitions.PointFloatColored(halfWidth, 0f, borderColor), new ElvaRo.RenderingDefinitions.PointFloatColored(quarterWidth, -halfHeight, borderColor),
                new ElvaRo.RenderingDefinitions.PointFloatColored(cornerOffset.X, cornerOffset.Y, borderColor), new ElvaRo.RenderingDefinitions.PointFloatColored(-quarterWidth, -halfHeight, borderColor),
                new ElvaRo.RenderingDefinitions.PointFloatColored(-cornerOffset.X, cornerOffset.Y, borderColor), new ElvaRo.RenderingDefinitions.PointFloatColored(-halfWidth, 0f, borderColor),
                new ElvaRo.RenderingDefinitions.PointFloatColored(-sideOffset.X, 0f, borderColor), new ElvaRo.RenderingDefinitions.PointFloatColored(-quarterWidth, halfHeight, borderColor),
                new ElvaRo.RenderingDefinitions.PointFloatColored(-cornerOffset.X, -cornerOffset.Y, borderColor), new ElvaRo.RenderingDefinitions.PointFloatColored(quarterWidth, halfHeight, borderColor),
                new ElvaRo.RenderingDefinitions.PointFloatColored(cornerOffset.X, -cornerOffset.Y, borderColor)
            };
            borderIndices = ElvaRo.RenderingEngine.RenderingEngineBase.m_aBorderIndex;
        }
        ElvaRo.RenderingEngine.RenderingEngineBase.rbifn<ElvaRo.RenderingDefinitions.PointFloatColored>(fillVertices, center, angle);
        if (borderVertices != null)
        {
            ElvaRo.RenderingEngine.RenderingEngineBase.rbifn<ElvaRo.RenderingDefinitions.PointFloatColored>(borderVertices, center, angle);
        }
        return fillVertices;
    }

    /// <summary>
    /// Gives every vertex the color of the point it belongs to: with vertexCount vertices for count
    /// points, vertex i takes the color at i / (vertexCount / count). With 3 points and 12 vertices
    /// each point owns 4, so vertex 5 takes point 1's color. rbevj keeps the same number of outline
    /// vertices for each point, so the split is even.
    /// </summary>
    private void rbetj(ref tawab primitive, int count, ElvaRo.RenderingDefinitions.ArgbColorArray colors)
    {
        int vertexCount = primitive.rbhkh.Count;
        int verticesPerPoint = vertexCount / count;
        List<ColorRD> vertexColors = new List<ColorRD>(vertexCount);
        for (int i = 0; i < vertexCount; i++)
        {
            vertexColors.Add(ColorRD.FromArgb(colors[i / verticesPerPoint]));
        }
        primitive.m_colors = vertexColors;
    }

    /// <summary>
    /// Builds the rectangle kind for many rectangles in one solid color, each given by its left-top
    /// and right-bottom corners.
    /// </summary>
    internal tawab rbhmz(RectangleRD[] rects, ColorRD color, ColorRD unusedColor, ElvaRo.RenderingDefinitions.Direction unusedDirection, float unusedWidth,
        ColorRD unusedBorderColor)
    {
        tawab primitive = new tawab(tawab.hsgym.rbhkz);
        primitive.rbhkm = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(color));
        int count = rects.Length;
        for (int i = 0; i < count; i++)
        {
            RectangleRD rect = rects[i];
            ElvaRo.RenderingDefinitions.PointFloat[] corners = new ElvaRo.RenderingDefinitions.PointFloat[]
            {
                new ElvaRo.RenderingDefinitions.PointFloat(rect.Left, rect.Top),
                new ElvaRo.RenderingDefinitions.PointFloat(rect.Right, rect.Bottom)
            };
            primitive.rbhks(corners);
        }
        return primitive;
    }

    /// <summary>
    /// Fills the area between two lines for each pair of neighbouring bars and sorts the pieces
    /// into two color groups. For each pair it takes the extremes of both bars' four values,
    /// compares the tops of line A and line B at both bars, and adds a quad of two triangles when
    /// the order stays the same, or splits the span where the lines cross. Pieces where A's top is
    /// the smaller value go to the rising list, which is returned; the others go to
    /// fallingPrimitives.
    /// </summary>
    internal List<tawab> rbhna(tavxe[] bars, float unusedA, float unusedB, bool reversed, bool whiteFill,
        ColorRD risingColor, ColorRD fallingColor, out List<tawab> fallingPrimitives)
    {
        fallingPrimitives = new List<tawab>();
        // An empty array returns null; a single bar returns empty lists because there is no pair.
        if (bars.Length < 1)
        {
            return null;
        }
        List<tawab> risingList = new List<tawab>((bars.Length - 1) * 2);
        List<tawab> fallingList = new List<tawab>((bars.Length - 1) * 2);
        ElvaRo.RenderingDefinitions.PointFloat[] quad = new ElvaRo.RenderingDefinitions.PointFloat[6];
        ElvaRo.RenderingDefinitions.PointFloat[] triangle = new ElvaRo.RenderingDefinitions.PointFloat[3];
        int lastIndex = bars.Length - 1;
        // A white fill overrides both colors.
        if (whiteFill)
        {
            risingColor = (fallingColor = ColorRD.White);
        }
        for (int i = 0; i < lastIndex; i++)
        {
            float lineATop = bars[i].rbgxo;
            float lineABottom = bars[i].rbgxn;
            float lineBTop = bars[i].rbgxq;
            float lineBBottom = bars[i].rbgxp;
            float nextLineATop = bars[i + 1].rbgxo;
            float nextLineABottom = bars[i + 1].rbgxn;
            float nextLineBTop = bars[i + 1].rbgxq;
            float nextLineBBottom = bars[i + 1].rbgxp;
            // Reversed order swaps each value with the next bar's; the x positions are swapped
            // further down.
            if (reversed)
            {
                float swap = lineATop;
                lineATop = nextLineATop;
                nextLineATop = swap;
                swap = lineABottom;
                lineABottom = nextLineABottom;
                nextLineABottom = swap;
                swap = lineBTop;
                lineBTop = nextLineBTop;
                nextLineBTop = swap;
                swap = lineBBottom;
                lineBBottom = nextLineBBottom;
                nextLineBBottom = swap;
            }
            // minY and maxY are the smallest and largest of the current bar's four values,
            // nextMinY and nextMaxY the same for the next bar; the shapes span these extremes.
            float minY = lineBTop;
            float maxY = lineBBottom;
            float nextMinY = nextLineATop;
            float nextMaxY = nextLineABottom;
            if (lineBBottom < minY)
            {
                minY = lineBBottom;
            }
            if (lineATop < minY)
            {
                minY = lineATop;
            }
            if (lineABottom < minY)
            {
                minY = lineABottom;
            }
            if (maxY < lineBTop)
            {
                maxY = lineBTop;
            }
            if (maxY < lineATop)
            {
                maxY = lineATop;
            }
            if (maxY < lineABottom)
            {
                maxY = lineABottom;
            }
            if (nextLineBBottom < nextMinY)
            {
                nextMinY = nextLineBBottom;
            }
            if (nextLineBTop < nextMinY)
            {
                nextMinY = nextLineBTop;
            }
            if (nextLineABottom < nextMinY)
            {
                nextMinY = nextLineABottom;
            }
            if (nextMaxY < nextLineBBottom)
            {
                nextMaxY = nextLineBBottom;
            }
            if (nextMaxY < nextLineBTop)
            {
                nextMaxY = nextLineBTop;
            }
            if (nextMaxY < nextLineATop)
            {
                nextMaxY = nextLineATop;
            }
            // Reversed order swaps the x positions with half a pixel of overlap on each side.
            float x = bars[i].rbgxl;
            float nextX = bars[i + 1].rbgxl;
            if (reversed)
            {
                float previousX = x;
                x = nextX - 0.5f;
                nextX = previousX + 0.5f;
            }
            // Bars at the same x get half a pixel of width so the shape is not empty.
            if (nextX == x)
            {
                nextX += 0.5f;
            }
            // Only the tops used in the comparisons are truncated; vertex positions keep their
            // fractions. With A's top 10.7 and B's 10.2 both become 10 and compare as equal.
            lineATop = (int)lineATop;
            lineBTop = (int)lineBTop;
            nextLineBTop = (int)nextLineBTop;
            nextLineATop = (int)nextLineATop;
            // A's top not greater than B's at both bars: one rising quad of two triangles.
            if (lineATop <= lineBTop && nextLineATop <= nextLineBTop)
            {
                quad[0] = new ElvaRo.RenderingDefinitions.PointFloat(x, minY);
                quad[1] = new ElvaRo.RenderingDefinitions.PointFloat(x, maxY);
                quad[2] = new ElvaRo.RenderingDefinitions.PointFloat(nextX, nextMaxY);
                quad[3] = new ElvaRo.RenderingDefinitions.PointFloat(x, minY);
                quad[4] = new ElvaRo.RenderingDefinitions.PointFloat(nextX, nextMaxY);
                quad[5] = new ElvaRo.RenderingDefinitions.PointFloat(nextX, nextMinY);
                risingList.Add(rbhnb(quad, risingColor, false));
            }
            else if (lineBTop < lineATop && nextLineBTop < nextLineATop)
            {
                // B's top strictly less than A's at both bars: one falling quad.
                quad[0] = new ElvaRo.RenderingDefinitions.PointFloat(x, minY);
                quad[1] = new ElvaRo.RenderingDefinitions.PointFloat(x, maxY);
                quad[2] = new ElvaRo.RenderingDefinitions.PointFloat(nextX, nextMaxY);
                quad[3] = new ElvaRo.RenderingDefinitions.PointFloat(x, minY);
                quad[4] = new ElvaRo.RenderingDefinitions.PointFloat(nextX, nextMaxY);
                quad[5] = new ElvaRo.RenderingDefinitions.PointFloat(nextX, nextMinY);
                fallingList.Add(rbhnb(quad, fallingColor, false));
            }
            else if (lineATop < lineBTop && nextLineBTop < nextLineATop)
            {
                // A less at the current bar and B less at the next: the lines cross, so the left
                // triangle is rising and the right one falling.
                ElvaRo.RenderingDefinitions.PointFloat bottomLeft = new ElvaRo.RenderingDefinitions.PointFloat(x, minY);
                ElvaRo.RenderingDefinitions.PointFloat topLeft = new ElvaRo.RenderingDefinitions.PointFloat(x, maxY);
                ElvaRo.RenderingDefinitions.PointFloat bottomRight = new ElvaRo.RenderingDefinitions.PointFloat(nextX, nextMinY);
                ElvaRo.RenderingDefinitions.PointFloat topRight = new ElvaRo.RenderingDefinitions.PointFloat(nextX, nextMaxY);
                ElvaRo.RenderingDefinitions.PointFloat crossing;
                // When rbiei finds no intersection, the crossing falls back to the current x at
                // the average of the four extremes.
                if (!ElvaRo.WPF.Charting.MathRoutines.rbiei(bottomLeft, topRight, topLeft, bottomRight, out crossing))
                {
                    float averageY = (minY + maxY + nextMinY + nextMaxY) / 4f;
                    crossing = new ElvaRo.RenderingDefinitions.PointFloat(x, averageY);
                }
                triangle[0] = bottomLeft;
                triangle[1] = topLeft;
                triangle[2] = crossing;
                risingList.Add(rbhnb(triangle, risingColor, false));
                triangle[0] = crossing;
                triangle[1] = topRight;
                triangle[2] = bottomRight;
                fallingList.Add(rbhnb(triangle, fallingColor, false));
            }
            else if (lineATop == lineBTop)
            {
                // Equal tops at the current bar: a single triangle toward the next bar, grouped by
                // which top is less there.
                ElvaRo.RenderingDefinitions.PointFloat bottomLeft = new ElvaRo.RenderingDefinitions.PointFloat(x, minY);
                ElvaRo.RenderingDefinitions.PointFloat bottomRight = new ElvaRo.RenderingDefinitions.PointFloat(nextX, nextMinY);
                ElvaRo.RenderingDefinitions.PointFloat topRight = new ElvaRo.RenderingDefinitions.PointFloat(nextX, nextMaxY);
                triangle[0] = bottomLeft;
                triangle[1] = topRight;
                triangle[2] = bottomRight;
                if (nextLineBTop < nextLineATop)
                {
                    fallingList.Add(rbhnb(triangle, fallingColor, false));
                }
                else
                {
                    risingList.Add(rbhnb(triangle, risingColor, false));
                }
            }
            else if (nextLineBTop == nextLineATop)
            {
                // Equal tops at the next bar: a single triangle from the current bar, grouped by
                // which top is less at the current bar.
                ElvaRo.RenderingDefinitions.PointFloat bottomLeft = new ElvaRo.RenderingDefinitions.PointFloat(x, minY);
                ElvaRo.RenderingDefinitions.PointFloat topLeft = new ElvaRo.RenderingDefinitions.PointFloat(x, maxY);
                ElvaRo.RenderingDefinitions.PointFloat bottomRight = new ElvaRo.RenderingDefinitions.PointFloat(nextX, nextMinY);
                triangle[0] = bottomLeft;
                triangle[1] = topLeft;
                triangle[2] = bottomRight;
                if (lineATop < lineBTop)
                {
                    risingList.Add(rbhnb(triangle, risingColor, false));
                }
                else
                {
                    fallingList.Add(rbhnb(triangle, fallingColor, false));
                }
            }
            else
            {
                // Remaining case, B less at the current bar and A at the next: split at the
                // crossing with the left piece falling and the right rising, or one falling
                // triangle when no crossing is found.
                ElvaRo.RenderingDefinitions.PointFloat bottomLeft = new ElvaRo.RenderingDefinitions.PointFloat(x, minY);
                ElvaRo.RenderingDefinitions.PointFloat topLeft = new ElvaRo.RenderingDefinitions.PointFloat(x, maxY);
                ElvaRo.RenderingDefinitions.PointFloat bottomRight = new ElvaRo.RenderingDefinitions.PointFloat(nextX, nextMinY);
                ElvaRo.RenderingDefinitions.PointFloat topRight = new ElvaRo.RenderingDefinitions.PointFloat(nextX, nextMaxY);
                ElvaRo.RenderingDefinitions.PointFloat crossing;
                if (ElvaRo.WPF.Charting.MathRoutines.rbiei(bottomLeft, topRight, topLeft, bottomRight, out crossing))
                {
                    triangle[0] = bottomLeft;
                    triangle[1] = topLeft;
                    triangle[2] = crossing;
                    fallingList.Add(rbhnb(triangle, fallingColor, false));
                    triangle[0] = crossing;
                    triangle[1] = topRight;
                    triangle[2] = bottomRight;
                    risingList.Add(rbhnb(triangle, risingColor, false));
                }
                else
                {
                    triangle[0] = bottomLeft;
                    triangle[1] = topLeft;
                    triangle[2] = bottomRight;
                    fallingList.Add(rbhnb(triangle, fallingColor, false));
                }
            }
        }
        // The falling list is handed out only when it has pieces; otherwise the empty list made at
        // the start is kept.
        if (0 < fallingList.Count)
        {
            fallingPrimitives = fallingList;
        }
        else
        {
            fallingPrimitives.Clear();
        }
        return risingList;
    }

    /// <summary>
    /// Wraps points as a triangle list, three points per triangle, filled with a solid brush in
    /// color and with no pen.
    /// </summary>
    internal void rbhnb(ref global::ElvaRo.RenderingEngine.DrawData primitive, ElvaRo.RenderingDefinitions.PointFloat[] points, ColorRD color, bool unusedFlag)
    {
        tawab triangles = new tawab(tawab.hsgym.rbgus);
        triangles.rbhkm = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(color));
        triangles.rbhkl = null;
        triangles.rbhks(points);
        primitive = triangles;
    }

    /// <summary>
    /// Returns the triangle list built by the ref overload.
    /// </summary>
    internal tawab rbhnb(ElvaRo.RenderingDefinitions.PointFloat[] points, ColorRD color, bool unusedFlag)
    {
        global::ElvaRo.RenderingEngine.DrawData primitive = null;
        rbhnb(ref primitive, points, color, unusedFlag);
        return primitive as tawab;
    }

    /// <summary>
    /// Builds the vertical line geometry for two bar series as two strips, one per series, each
    /// through rbhmo with round caps. For every bar the first series adds a point at rbgxr, the
    /// span from rbgxq to rbgxp when it is at least 2 pixels long, and rbgxs when it differs from
    /// rbgxr; the second series does the same with rbgxt, rbgxo, rbgxn and rbgxu. The list holds
    /// two entries, null for a series that is off, has no style or has zero width.
    /// </summary>
    internal List<tawab> rbhmo(tavxe[] bars, bool drawFirst, bool drawSecond, ElvaRo.WPF.Charting.LineStyle firstStyle, ElvaRo.WPF.Charting.LineStyle secondStyle)
    {
        if (!drawFirst && !drawSecond)
        {
            return null;
        }
        int capacity = bars.Length * 2;
        List<ElvaRo.RenderingDefinitions.PointFloat> firstPoints = null;
        List<ElvaRo.RenderingDefinitions.PointFloat> secondPoints = null;
        if (drawFirst && firstStyle != null && 0.0 < firstStyle.m_dWidth)
        {
            firstPoints = new List<ElvaRo.RenderingDefinitions.PointFloat>(capacity * 2);
        }
        if (drawSecond && secondStyle != null && 0.0 < secondStyle.m_dWidth)
        {
            secondPoints = new List<ElvaRo.RenderingDefinitions.PointFloat>(capacity * 2);
        }
        // When neither series has usable points the result is null rather than a list of two
        // nulls.
        if (firstPoints == null && secondPoints == null)
        {
            return null;
        }
        for (int i = 0; i < bars.Length; i++)
        {
            float x = bars[i].rbgxl;
            if (firstPoints != null)
            {
                firstPoints.Add(new ElvaRo.RenderingDefinitions.PointFloat(x, bars[i].rbgxr));
                // A span shorter than 2 pixels adds no points; with rbgxq 10 and rbgxp 11 only the
                // end points are kept.
                if (2f <= bars[i].rbgxp - bars[i].rbgxq)
                {
                    firstPoints.Add(new ElvaRo.RenderingDefinitions.PointFloat(x, bars[i].rbgxq));
                    firstPoints.Add(new ElvaRo.RenderingDefinitions.PointFloat(x, bars[i].rbgxp));
                }
                if (bars[i].rbgxs != bars[i].rbgxr)
                {
                    firstPoints.Add(new ElvaRo.RenderingDefinitions.PointFloat(x, bars[i].rbgxs));
                }
            }
            if (secondPoints != null)
            {
                secondPoints.Add(new ElvaRo.RenderingDefinitions.PointFloat(x, bars[i].rbgxt));
                if (2f <= bars[i].rbgxn - bars[i].rbgxo)
                {
                    secondPoints.Add(new ElvaRo.RenderingDefinitions.PointFloat(x, bars[i].rbgxo));
                    // The second series extends its span one pixel past rbgxn.
                    secondPoints.Add(new ElvaRo.RenderingDefinitions.PointFloat(x, bars[i].rbgxn + 1f));
                }
                if (bars[i].rbgxu != bars[i].rbgxt)
                {
                    secondPoints.Add(new ElvaRo.RenderingDefinitions.PointFloat(x, bars[i].rbgxu));
                }
            }
        }
        List<tawab> list = new List<tawab>();
        if (firstPoints != null)
        {
            list.Add(rbhmo(firstPoints.ToArray(), false, firstStyle, true));
        }
        else
        {
            list.Add(null);
        }
        if (secondPoints != null)
        {
            list.Add(rbhmo(secondPoints.ToArray(), false, secondStyle, true));
        }
        else
        {
            list.Add(null);
        }
        return list;
    }

    /// <summary>
    /// Draws a check box at (x, y) with side size: a frame of border thickness made of eight
    /// triangles and, when checked, a check mark of four triangles placed at fractions of the side.
    /// </summary>
    internal void rbhnc(int x, int y, int size, int border, bool isChecked,
        ColorRD frameColor, ColorRD checkColor)
    {
        float left = x;
        float top = y;
        float side = size;
        float thickness = border;
        // Triangles pair up per band: top, bottom, left between them, and right; with x and y 0,
        // size 10 and border 1 the top band covers 0 to 10 across and 0 to 1 down.
        ElvaRo.RenderingDefinitions.PointFloat[] frame = new ElvaRo.RenderingDefinitions.PointFloat[]
        {
            new ElvaRo.RenderingDefinitions.PointFloat(left, top),
            new ElvaRo.RenderingDefinitions.PointFloat(left + side, top + thickness),
            new ElvaRo.RenderingDefinitions.PointFloat(left, top + thickness),
            new ElvaRo.RenderingDefinitions.PointFloat(left + side, top),
            new ElvaRo.RenderingDefinitions.PointFloat(left + side, top + thickness),
            new ElvaRo.RenderingDefinitions.PointFloat(left, top),
            new ElvaRo.RenderingDefinitions.PointFloat(left, top + side - thickness),
            new ElvaRo.RenderingDefinitions.PointFloat(left + side, top + side),
            new ElvaRo.RenderingDefinitions.PointFloat(left, top + side),
            new ElvaRo.RenderingDefinitions.PointFloat(left + side, top + side - thickness),
            new ElvaRo.RenderingDefinitions.PointFloat(left + side, top + side),
            new ElvaRo.RenderingDefinitions.PointFloat(left, top + side - thickness),
            new ElvaRo.RenderingDefinitions.PointFloat(left, top + thickness),
            new ElvaRo.RenderingDefinitions.PointFloat(left + thickness, top + thickness),
            new ElvaRo.RenderingDefinitions.PointFloat(left, top + side - thickness),
            new ElvaRo.RenderingDefinitions.PointFloat(left + thickness, top + thickness),
            new ElvaRo.RenderingDefinitions.PointFloat(left + thickness, top + side - thickness),
            new ElvaRo.RenderingDefinitions.PointFloat(left, top + side - thickness),
            new ElvaRo.RenderingDefinitions.PointFloat(left + side - thickness, top + thickness),
            new ElvaRo.RenderingDefinitions.PointFloat(left + side, top + thickness),
            new ElvaRo.RenderingDefinitions.PointFloat(left + side - thickness, top + side - thickness),
            new ElvaRo.RenderingDefinitions.PointFloat(left + side, top + thickness),
            new ElvaRo.RenderingDefinitions.PointFloat(left + side, top + side - thickness),
            new ElvaRo.RenderingDefinitions.PointFloat(left + side - thickness, top + side - thickness)
        };
        // The frame is drawn at once and its brush disposed before the mark is considered.
        rbhme(rbhnb(frame, frameColor, true), true);
        if (!isChecked)
        {
            return;
        }
        // Check mark points are fractions of the side, so for size 20 the first point is at (3, 5)
        // from the box corner.
        ElvaRo.RenderingDefinitions.PointFloat[] checkMark = new ElvaRo.RenderingDefinitions.PointFloat[]
        {
            new ElvaRo.RenderingDefinitions.PointFloat(left + side * 0.15f, top + side * 0.25f),
            new ElvaRo.RenderingDefinitions.PointFloat(left + side * 0.45f, top + side * 0.55f),
            new ElvaRo.RenderingDefinitions.PointFloat(left + side * 0.45f, top + side * 0.85f),
            new ElvaRo.RenderingDefinitions.PointFloat(left + side * 0.15f, top + side * 0.25f),
            new ElvaRo.RenderingDefinitions.PointFloat(left + side * 0.45f, top + side * 0.85f),
            new ElvaRo.RenderingDefinitions.PointFloat(left + side * 0.15f, top + side * 0.55f),
            new ElvaRo.RenderingDefinitions.PointFloat(left + side * 0.45f, top + side * 0.55f),
            new ElvaRo.RenderingDefinitions.PointFloat(left + side * 0.85f, top + side * 0.1f),
            new ElvaRo.RenderingDefinitions.PointFloat(left + side * 0.45f, top + side * 0.85f),
            new ElvaRo.RenderingDefinitions.PointFloat(left + side * 0.45f, top + side * 0.85f),
            new ElvaRo.RenderingDefinitions.PointFloat(left + side * 0.85f, top + side * 0.1f),
            new ElvaRo.RenderingDefinitions.PointFloat(left + side * 0.85f, top + side * 0.4f)
        };
        rbhme(rbhnb(checkMark, checkColor, true), true);
    }

    /// <summary>
    /// Measures text with the chart's own rendering engine when that engine is not the GDI one,
    /// judged by its type name. The size is divided by rbjaj and padded by 7 pixels unless an SVG
    /// writer exists; rbhne calls this only with a writer, so there the padding is 0, and 80 by 20
    /// with rbjaj 2 becomes 40 by 10. Otherwise measured is false and the result is empty.
    /// </summary>
    internal RectangleRD rbhnd(string text, global::ElvaRo.RenderingDefinitions.SharedFont font, out bool measured)
    {
        if (rbemg != null && rbemg.m_rd != null && !rbemg.m_rd.GetType().FullName.Contains("RenderingEngineGdi"))
        {
            measured = true;
            RectangleRD bounds = rbemg.m_rd.MeasureString(text, font);
            float padding = ((rbhlk != null) ? 0 : 7);
            return new RectangleRD(bounds.X, bounds.Y, bounds.Width / rbemg.rbjaj + padding, bounds.Height / rbemg.rbjaj + padding);
        }
        measured = false;
        return RectangleRD.Empty;
    }

    /// <summary>
    /// Measures text and returns its box, empty for null or empty text. For SVG output the chart's
    /// engine is tried first through rbhnd. Otherwise a Graphics measures in pixels, single lines
    /// sized from font metrics and multiline text from the measured range; without a Graphics the
    /// SVG writer measures width and heights come from font metrics; with neither an exception is
    /// thrown.
    /// </summary>
    internal RectangleRD rbhne(string text, global::ElvaRo.RenderingDefinitions.SharedFont font)
    {
        RectangleRD result = default(RectangleRD);
        if (text == null || text.Length <= 0)
        {
            return result;
        }
        if (rbhlk != null)
        {
            bool measured;
            RectangleRD bounds = rbhnd(text, font, out measured);
            if (measured)
            {
                return bounds;
            }
        }
        using (Font gdiFont = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSystemDrawingFont(ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDSharedFont(font)))
        {
            using (StringFormat format = (StringFormat)StringFormat.GenericTypographic.Clone())
            {
                // No trimming and no clipping, so the whole string counts toward the measured
                // size.
                format.Trimming = StringTrimming.None;
                format.FormatFlags = StringFormatFlags.NoClip;
                int lineCount = 1;
                // Lines are counted as one plus each newline found by successive searches.
                int newLine = text.IndexOf('\n');
                while (0 < newLine)
                {
                    lineCount++;
                    newLine = text.IndexOf('\n', newLine + 1);
                }
                if (rbhlj != null)
                {
                    // Page units are switched to pixels for the measurement and restored before
                    // leaving the block.
                    GraphicsUnit pageUnit = rbhlj.PageUnit;
                    rbhlj.PageUnit = GraphicsUnit.Pixel;
                    // Width comes from MeasureString, height from the bounds of one character
                    // range spanning the whole text, laid out in the fixed 2000 by 2000 box.
                    float width = rbhlj.MeasureString(text, gdiFont).Width;
                    CharacterRange characterRange = new CharacterRange(0, text.Length);
                    format.SetMeasurableCharacterRanges(new CharacterRange[] { characterRange });
                    RectangleF rangeBounds = rbhlj.MeasureCharacterRanges(text, gdiFont, rbhly, format)[0].GetBounds(rbhlj);
                    result = new RectangleRD(0f, 0f, width, rangeBounds.Height);
                    // A single line is replaced by font-metric ascent plus descent with Y set to
                    // the descent; ascent 12 and descent 4 give height 16. Multiline results lose
                    // 4 pixels of height instead.
                    if (lineCount == 1)
                    {
                        int emHeight = gdiFont.FontFamily.GetEmHeight(gdiFont.Style);
                        float size = gdiFont.Size;
                        int cellAscent = gdiFont.FontFamily.GetCellAscent(gdiFont.Style);
                        int cellDescent = gdiFont.FontFamily.GetCellDescent(gdiFont.Style);
                        int ascent = (int)(size * cellAscent / emHeight) + 2;
                        int descent = (int)(size * cellDescent / emHeight) + 2;
                        result = new RectangleRD(0f, descent, result.Width, ascent + descent);
                    }
                    else
                    {
                        result.Height -= 4f;
                    }
                    rbhlj.PageUnit = pageUnit;
                }
                else if (rbhlk != null)
                {
                    int emHeight = gdiFont.FontFamily.GetEmHeight(gdiFont.Style);
                    float size = gdiFont.Size;
                    int cellAscent = gdiFont.FontFamily.GetCellAscent(gdiFont.Style);
                    int cellDescent = gdiFont.FontFamily.GetCellDescent(gdiFont.Style);
                    int ascent = (int)(size * cellAscent / emHeight);
                    int descent = (int)(size * cellDescent / emHeight);
                    SizeF textSize = rbhlk.rbhnf(text, gdiFont);
                    // Without a Graphics, width comes from the SVG writer and height is lines ×
                    // (ascent + descent), both then scaled by 0.75 to go from 96 to 72 units per
                    // inch; ascent 10, descent 2 and 3 lines give 36, which becomes 27.
                    result = ((lineCount != 1) ? new RectangleRD(0f, descent, textSize.Width, lineCount * (ascent + descent)) : new RectangleRD(0f, descent, textSize.Width, ascent + descent));
                    result.Width *= 0.75f;
                    result.Height *= 0.75f;
                }
                else
                {
                    throw new Exception("Text engine could not be determined.");
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Draws one marker at (x, y). A bitmap shape is drawn straight onto the Graphics with its
    /// top-left at the point, keeping only the current transform's translation, so it needs a
    /// Graphics. Other shapes are built by rbhmy for that single point and drawn.
    /// </summary>
    internal void rbhnf(ElvaRo.WPF.Charting.MarkerSymbolData shapeStyle, int x, int y)
    {
        if (shapeStyle.m_enumShape == ElvaRo.WPF.Charting.Shape.Bitmap)
        {
            Matrix savedTransform = rbhlj.Transform;
            float offsetX = rbhlj.Transform.OffsetX;
            float offsetY = rbhlj.Transform.OffsetY;
            rbhlj.Transform = new Matrix();
            rbhlj.RotateTransform(-(float)shapeStyle.m_dAngle);
            rbhlj.TranslateTransform(x + offsetX, y + offsetY, MatrixOrder.Append);
            rbhlj.DrawImage(tawbh.rbhyo(shapeStyle.m_bitmapImage), 0, 0, shapeStyle.m_iBitmapImageWidth, shapeStyle.m_iBitmapImageHeight);
            rbhlj.Transform = savedTransform;
            return;
        }
        tawab marker = rbhmy(new ElvaRo.RenderingDefinitions.PointFloat[]
            { new ElvaRo.RenderingDefinitions.PointFloat(x, y) }, shapeStyle, ElvaRo.WPF.Charting.PointColoringTarget.Off, null);
        rbhme(marker, true);
        // rbhme already released the pen and brush; the primitive itself is disposed as well.
        marker.Dispose();
    }

    /// <summary>
    /// Builds a line with optional end decorations as separate primitive lists. Arrow and Caliper
    /// heads are triangles whose tip is at the end point; the line is shortened by the head's
    /// length so it stops at the head's base, and Caliper adds a thin rectangle across the end.
    /// Circle and Square place a marker three line widths across on the end point without
    /// shortening.
    /// </summary>
    internal void rbhng(ElvaRo.RenderingDefinitions.PointFloat[] points, ElvaRo.WPF.Charting.LineStyle lineStyle,
        ElvaRo.WPF.Charting.ArrowStyle startArrow, float startArrowScale, ElvaRo.WPF.Charting.ArrowStyle endArrow,
        float endArrowScale, double endArrowAspect, out List<tawab> linePrimitives, out List<tawab> startArrowPrimitives,
        out List<tawab> endArrowPrimitives)
    {
        linePrimitives = null;
        startArrowPrimitives = null;
        endArrowPrimitives = null;
        // Too few points or no style leave all three lists null.
        if (points == null || points.Length < 2 || lineStyle == null)
        {
            return;
        }
        int count = points.Length;
        ElvaRo.RenderingDefinitions.PointFloat lineStart = new ElvaRo.RenderingDefinitions.PointFloat(points[0].X, points[0].Y);
        ElvaRo.RenderingDefinitions.PointFloat lineEnd = new ElvaRo.RenderingDefinitions.PointFloat(points[count - 1].X, points[count - 1].Y);
        ColorRD arrowColor = lineStyle.m_color;
        if (startArrow == ElvaRo.WPF.Charting.ArrowStyle.Arrow || startArrow == ElvaRo.WPF.Charting.ArrowStyle.Caliper)
        {
            float arrowWidth = (float)(lineStyle.m_dWidth * 3.0 * startArrowScale);
            // The head is an equilateral triangle, so its length is √(w² − (w/2)²), about 0.866 w;
            // for line width 2 and scale 1, w is 6 and the length about 5.2.
            float arrowLength = (float)Math.Sqrt(arrowWidth * arrowWidth - arrowWidth / 2f * arrowWidth / 2f);
            ElvaRo.RenderingDefinitions.PointFloat tip = new ElvaRo.RenderingDefinitions.PointFloat(points[0].X, points[0].Y);
            ElvaRo.RenderingDefinitions.PointFloat next = new ElvaRo.RenderingDefinitions.PointFloat(points[1].X, points[1].Y);
            ElvaRo.RenderingDefinitions.PointFloat shortened;
            // When SolvePointBetweenPoints returns false no head is added and the start keeps its
            // position.
            if (ElvaRo.WPF.Charting.ChartTools.SolvePointBetweenPoints(tip, next, arrowLength, out shortened))
            {
                lineStart = shortened;
                ElvaRo.RenderingDefinitions.PointFloat[] arrowShape = new ElvaRo.RenderingDefinitions.PointFloat[3];
                arrowShape[0].X = 0f;
                arrowShape[0].Y = 0f;
                float direction = ElvaRo.WPF.Charting.MathRoutines.rbidw(tip, next);
                // The template has its tip at the origin and its base at y = length; the matrix
                // turns it to the segment's direction minus 90 degrees and moves it to the end
                // point.
                Matrix matrix = new Matrix();
                matrix.Rotate((float)ElvaRo.WPF.Charting.MathRoutines.RadiansAsDegrees(direction) - 90f);
                matrix.Translate(points[0].X, points[0].Y, MatrixOrder.Append);
                arrowShape[1].X = arrowWidth / 2f;
                arrowShape[1].Y = arrowLength;
                arrowShape[2].X = -arrowWidth / 2f;
                arrowShape[2].Y = arrowLength;
                PointF[] transformed = new PointF[3];
                transformed[0].X = arrowShape[0].X;
                transformed[0].Y = arrowShape[0].X;
                transformed[1].X = arrowShape[1].X;
                transformed[1].Y = arrowShape[1].Y;
                transformed[2].X = arrowShape[2].X;
                transformed[2].Y = arrowShape[2].Y;
                matrix.TransformPoints(transformed);
                ElvaRo.RenderingDefinitions.PointFloat[] arrowPoints = new ElvaRo.RenderingDefinitions.PointFloat[]
                {
                    new ElvaRo.RenderingDefinitions.PointFloat(transformed[0].X, transformed[0].Y),
                    new ElvaRo.RenderingDefinitions.PointFloat(transformed[1].X, transformed[1].Y),
                    new ElvaRo.RenderingDefinitions.PointFloat(transformed[2].X, transformed[2].Y)
                };
                startArrowPrimitives = new List<tawab>();
                startArrowPrimitives.Add(rbhnb(arrowPoints, arrowColor, false));
                if (startArrow == ElvaRo.WPF.Charting.ArrowStyle.Caliper)
                {
                    // The caliper bar is a 1 wide rectangle, as tall as the head is wide, centred
                    // on the end point and turned to the segment's direction.
                    ElvaRo.WPF.Charting.MarkerSymbolData caliperStyle = new ElvaRo.WPF.Charting.MarkerSymbolData
                    {
                        m_bAntialiasing = false,
                        m_bitmapImage = null,
                        m_iBitmapAlphaLevel = 255,
                        m_bUseImageSize = false,
                        m_color1 = lineStyle.m_color,
                        m_color2 = lineStyle.m_color,
                        m_color3 = lineStyle.m_color,
                        m_colorBorder = lineStyle.m_color,
                        m_enumGradientFill = ElvaRo.WPF.Charting.GradientFillPoint.Solid,
                        m_enumLinearGradientDirection = ElvaRo.WPF.Charting.Direction.None,
                        m_enumShape = ElvaRo.WPF.Charting.Shape.Rectangle,
                        m_dAngle = (float)ElvaRo.WPF.Charting.MathRoutines.RadiansAsDegrees(-direction),
                        m_dBodyThickness = 1.0,
                        m_dBorderWidth = 0.0,
                        m_dHeight = arrowWidth,
                        m_dWidth = 1.0
                    };
                    startArrowPrimitives.Add(rbhmy(new ElvaRo.RenderingDefinitions.PointFloat[] { points[0] }, caliperStyle,
                        ElvaRo.WPF.Charting.PointColoringTarget.Off, null));
                }
            }
        }
        else if (startArrow == ElvaRo.WPF.Charting.ArrowStyle.Circle)
        {
            // A circle three line widths across, in the line color, centred on the first point.
            ElvaRo.WPF.Charting.MarkerSymbolData circleStyle = new ElvaRo.WPF.Charting.MarkerSymbolData
            {
                m_bAntialiasing = false,
                m_bitmapImage = null,
                m_iBitmapAlphaLevel = 255,
                m_bUseImageSize = false,
                m_color1 = lineStyle.m_color,
                m_color2 = lineStyle.m_color,
                m_color3 = lineStyle.m_color,
                m_colorBorder = lineStyle.m_color,
                m_enumGradientFill = ElvaRo.WPF.Charting.GradientFillPoint.Solid,
                m_enumLinearGradientDirection = ElvaRo.WPF.Charting.Direction.None,
                m_enumShape = ElvaRo.WPF.Charting.Shape.Circle,
                m_dAngle = 0.0,
                m_dBodyThickness = 1.0,
                m_dBorderWidth = 0.0,
                m_dHeight = lineStyle.m_dWidth * 3.0,
                m_dWidth = lineStyle.m_dWidth * 3.0
            };
            startArrowPrimitives = new List<tawab>();
            startArrowPrimitives.Add(rbhmy(new ElvaRo.RenderingDefinitions.PointFloat[] { points[0] }, circleStyle,
                ElvaRo.WPF.Charting.PointColoringTarget.Off, null));
        }
        else if (startArrow == ElvaRo.WPF.Charting.ArrowStyle.Square)
        {
            ElvaRo.WPF.Charting.MarkerSymbolData squareStyle = new ElvaRo.WPF.Charting.MarkerSymbolData
            {
                m_bAntialiasing = false,
                m_bitmapImage = null,
                m_iBitmapAlphaLevel = 255,
                m_bUseImageSize = false,
                m_color1 = lineStyle.m_color,
                m_color2 = lineStyle.m_color,
                m_color3 = lineStyle.m_color,
                m_colorBorder = lineStyle.m_color,
                m_enumGradientFill = ElvaRo.WPF.Charting.GradientFillPoint.Solid,
                m_enumLinearGradientDirection = ElvaRo.WPF.Charting.Direction.None,
                m_enumShape = ElvaRo.WPF.Charting.Shape.Rectangle,
                m_dAngle = 0.0,
                m_dBodyThickness = 1.0,
                m_dBorderWidth = 0.0,
                m_dHeight = lineStyle.m_dWidth * 3.0,
                m_dWidth = lineStyle.m_dWidth * 3.0
            };
            startArrowPrimitives = new List<tawab>();
            startArrowPrimitives.Add(rbhmy(new ElvaRo.RenderingDefinitions.PointFloat[] { points[0] }, squareStyle,
                ElvaRo.WPF.Charting.PointColoringTarget.Off, null));
        }
        // The end decoration mirrors the start one, measured back from the last point toward the
        // one before it.
        if (endArrow == ElvaRo.WPF.Charting.ArrowStyle.Arrow || endArrow == ElvaRo.WPF.Charting.ArrowStyle.Caliper)
        {
            float arrowWidth = (float)(lineStyle.m_dWidth * 3.0 * endArrowScale);
            float arrowLength = (float)Math.Sqrt(arrowWidth * arrowWidth - arrowWidth / 2f * arrowWidth / 2f);
            // The end head is lengthened by the aspect and narrowed by the same factor; aspect 2
            // turns a 6 wide, 5.2 long head into 3 wide and 10.4 long.
            arrowLength *= (float)endArrowAspect;
            arrowWidth /= (float)endArrowAspect;
            ElvaRo.RenderingDefinitions.PointFloat tip = new ElvaRo.RenderingDefinitions.PointFloat(points[count - 1].X, points[count - 1].Y);
            ElvaRo.RenderingDefinitions.PointFloat previous = new ElvaRo.RenderingDefinitions.PointFloat(points[count - 2].X, points[count - 2].Y);
            ElvaRo.RenderingDefinitions.PointFloat shortened;
            if (ElvaRo.WPF.Charting.ChartTools.SolvePointBetweenPoints(tip, previous, arrowLength, out shortened))
            {
                lineEnd = new ElvaRo.RenderingDefinitions.PointFloat(shortened.X, shortened.Y);
                ElvaRo.WPF.Charting.PointFloat[] arrowShape = new ElvaRo.WPF.Charting.PointFloat[3];
                arrowShape[0].X = 0f;
                arrowShape[0].Y = 0f;
                float direction = ElvaRo.WPF.Charting.MathRoutines.rbidw(tip, previous);
                Matrix matrix = new Matrix();
                matrix.Rotate((float)ElvaRo.WPF.Charting.MathRoutines.RadiansAsDegrees(direction) - 90f);
                matrix.Translate(points[count - 1].X, points[count - 1].Y, MatrixOrder.Append);
                arrowShape[1].X = arrowWidth / 2f;
                arrowShape[1].Y = arrowLength;
                arrowShape[2].X = -arrowWidth / 2f;
                arrowShape[2].Y = arrowLength;
                PointF[] transformed = new PointF[3];
                transformed[0].X = arrowShape[0].X;
                transformed[0].Y = arrowShape[0].X;
                transformed[1].X = arrowShape[1].X;
                transformed[1].Y = arrowShape[1].Y;
                transformed[2].X = arrowShape[2].X;
                transformed[2].Y = arrowShape[2].Y;
                matrix.TransformPoints(transformed);
                ElvaRo.RenderingDefinitions.PointFloat[] arrowPoints = new ElvaRo.RenderingDefinitions.PointFloat[]
                {
                    new ElvaRo.RenderingDefinitions.PointFloat(transformed[0].X, transformed[0].Y),
                    new ElvaRo.RenderingDefinitions.PointFloat(transformed[1].X, transformed[1].Y),
                    new ElvaRo.RenderingDefinitions.PointFloat(transformed[2].X, transformed[2].Y)
                };
                endArrowPrimitives = new List<tawab>();
                endArrowPrimitives.Add(rbhnb(arrowPoints, arrowColor, false));
                if (endArrow == ElvaRo.WPF.Charting.ArrowStyle.Caliper)
                {
                    ElvaRo.WPF.Charting.MarkerSymbolData caliperStyle = new ElvaRo.WPF.Charting.MarkerSymbolData
                    {
                        m_bAntialiasing = false,
                        m_bitmapImage = null,
                        m_iBitmapAlphaLevel = 255,
                        m_bUseImageSize = false,
                        m_color1 = lineStyle.m_color,
                        m_color2 = lineStyle.m_color,
                        m_color3 = lineStyle.m_color,
                        m_colorBorder = lineStyle.m_color,
                        m_enumGradientFill = ElvaRo.WPF.Charting.GradientFillPoint.Solid,
                        m_enumLinearGradientDirection = ElvaRo.WPF.Charting.Direction.None,
                        m_enumShape = ElvaRo.WPF.Charting.Shape.Rectangle,
                        m_dAngle = ElvaRo.WPF.Charting.MathRoutines.RadiansAsDegrees(-direction) + 180.0,
                        m_dBodyThickness = 1.0,
                        m_dBorderWidth = 0.0,
                        m_dHeight = arrowWidth,
                        m_dWidth = 1.0
                    };
                    endArrowPrimitives.Add(rbhmy(new ElvaRo.RenderingDefinitions.PointFloat[] { points[count - 1] }, caliperStyle,
                        ElvaRo.WPF.Charting.PointColoringTarget.Off, null));
                }
            }
        }
        else if (endArrow == ElvaRo.WPF.Charting.ArrowStyle.Circle)
        {
            // Same circle as at the start, built with the style constructor.
            ElvaRo.WPF.Charting.MarkerSymbolData circleStyle = new ElvaRo.WPF.Charting.MarkerSymbolData(lineStyle.m_color, ElvaRo.WPF.Charting.GradientFillPoint.Solid, ElvaRo.WPF.Charting.Shape.Circle,
                lineStyle.m_dWidth * 3.0, lineStyle.m_dWidth * 3.0);
            endArrowPrimitives = new List<tawab>();
            endArrowPrimitives.Add(rbhmy(new ElvaRo.RenderingDefinitions.PointFloat[] { points[count - 1] }, circleStyle,
                ElvaRo.WPF.Charting.PointColoringTarget.Off, null));
        }
        else if (endArrow == ElvaRo.WPF.Charting.ArrowStyle.Square)
        {
            ElvaRo.WPF.Charting.MarkerSymbolData squareStyle = new ElvaRo.WPF.Charting.MarkerSymbolData(lineStyle.m_color, ElvaRo.WPF.Charting.GradientFillPoint.Solid,
                ElvaRo.WPF.Charting.Shape.Rectangle,
                lineStyle.m_dWidth * 3.0, lineStyle.m_dWidth * 3.0);
            endArrowPrimitives = new List<tawab>();
            endArrowPrimitives.Add(rbhmy(new ElvaRo.RenderingDefinitions.PointFloat[] { points[count - 1] }, squareStyle,
                ElvaRo.WPF.Charting.PointColoringTarget.Off, null));
        }
        // The shortened ends are written into the caller's array before the line strip is built
        // from it.
        points[0].X = lineStart.X;
        points[0].Y = lineStart.Y;
        points[count - 1].X = lineEnd.X;
        points[count - 1].Y = lineEnd.Y;
        linePrimitives = new List<tawab>();
        linePrimitives.Add(rbhmo(points, false, lineStyle, true));
    }

    /// <summary>
    /// Draws a bitmap fill at position in an area of the given size, rotated by angle, keeping only
    /// the translation of the current transform. Stretch and Fit scale the image when it is smaller
    /// than the area, Center draws it at most at its own size, and Tile repeats it across the area.
    /// </summary>
    internal void rbhnh(ElvaRo.RenderingDefinitions.PointFloat anchor, ElvaRo.RenderingDefinitions.PointFloat position,
        ElvaRo.RenderingDefinitions.SizeFloat size, ElvaRo.WPF.Charting.BitmapFill bitmapFill, double angle, float margin)
    {
        // Nothing is drawn without an image, owner or chart.
        if (bitmapFill.rbijy == null || rbhli == null || rbemg == null)
        {
            return;
        }
        // For SVG output the fill is drawn only when the chart's rbizt is true.
        if (rbhli.rbhkf == ElvaRo.Common.InternalEnums.Destination.FileSVG && !rbemg.rbizt)
        {
            return;
        }
        float width = size.Width;
        float height = size.Height;
        float imageWidth = (float)bitmapFill.rbijy.PixelWidth;
        float imageHeight = (float)bitmapFill.rbijy.PixelHeight;
        // A negative margin counts as zero.
        if (margin < 0f)
        {
            margin = 0f;
        }
        switch (bitmapFill.m_enumLayout)
        {
            case ElvaRo.WPF.Charting.BitmapFillLayout.Stretch:
                {
                    // The draw origin is the anchor fraction of the smaller of image and area
                    // size, moved in by the margin; anchor (0.5, 0.5) with an image 100 by 50 in a
                    // 200 by 80 area gives (-50, -25) plus the margin.
                    float drawWidth = Math.Min(imageWidth, width);
                    float drawHeight = Math.Min(imageHeight, height);
                    float drawX = -anchor.X * drawWidth + margin;
                    float drawY = -anchor.Y * drawHeight + margin;
                    if (rbhkf == ElvaRo.Common.InternalEnums.Destination.FileSVG)
                    {
                        Matrix savedMatrix = rbhlk.rbhdj;
                        float offsetX = rbhlk.rbhdj.OffsetX;
                        float offsetY = rbhlk.rbhdj.OffsetY;
                        rbhlk.rbhdj = new Matrix();
                        rbhlk.rbrgi((float)(-angle));
                        rbhlk.rbrgg(position.X + offsetX, position.Y + offsetY, MatrixOrder.Append);
                        // When the image is smaller in either direction the transform is scaled by
                        // area over image in both directions and the image is drawn at its own
                        // size, so it ends up the size of the area; otherwise it is drawn straight
                        // at the area size.
                        if (imageHeight < height || imageWidth < width)
                        {
                            rbhlk.rbrgh(width / imageWidth, height / imageHeight);
                            rbhlk.rbrhg(ElvaRo.WPF.Charting.ConversionRoutines.BitmapFrameToWinFormsImage(bitmapFill.rbijy), drawX, drawY, imageWidth, imageHeight);
                        }
                        else
                        {
                            rbhlk.rbrhg(ElvaRo.WPF.Charting.ConversionRoutines.BitmapFrameToWinFormsImage(bitmapFill.rbijy), drawX, drawY, width, height);
                        }
                        rbhlk.rbhdj = savedMatrix;
                    }
                    else
                    {
                        Matrix savedTransform = rbhlj.Transform;
                        float offsetX = rbhlj.Transform.OffsetX;
                        float offsetY = rbhlj.Transform.OffsetY;
                        rbhlj.Transform = new Matrix();
                        rbhlj.RotateTransform((float)(-angle));
                        rbhlj.TranslateTransform(position.X + offsetX, position.Y + offsetY, MatrixOrder.Append);
                        if (imageHeight < height || imageWidth < width)
                        {
                            rbhlj.ScaleTransform(width / imageWidth, height / imageHeight);
                            rbhlj.DrawImage(ElvaRo.WPF.Charting.ConversionRoutines.BitmapFrameToWinFormsImage(bitmapFill.rbijy), drawX, drawY, imageWidth, imageHeight);
                        }
                        else
                        {
                            rbhlj.DrawImage(ElvaRo.WPF.Charting.ConversionRoutines.BitmapFrameToWinFormsImage(bitmapFill.rbijy), drawX, drawY, width, height);
                        }
                        rbhlj.Transform = savedTransform;
                    }
                    break;
                }
            case ElvaRo.WPF.Charting.BitmapFillLayout.Center:
                {
                    // Center draws at the smaller of image and area size with no scaling.
                    float drawWidth = Math.Min(imageWidth, width);
                    float drawHeight = Math.Min(imageHeight, height);
                    float drawX = -anchor.X * drawWidth + margin;
                    float drawY = -anchor.Y * drawHeight + margin;
                    if (rbhkf == ElvaRo.Common.InternalEnums.Destination.FileSVG)
                    {
                        Matrix savedMatrix = rbhlk.rbhdj;
                        float offsetX = rbhlk.rbhdj.OffsetX;
                        float offsetY = rbhlk.rbhdj.OffsetY;
                        rbhlk.rbhdj = new Matrix();
                        rbhlk.rbrgi((float)(-angle));
                        rbhlk.rbrgg(position.X + offsetX, position.Y + offsetY, MatrixOrder.Append);
                        rbhlk.rbrhg(ElvaRo.WPF.Charting.ConversionRoutines.BitmapFrameToWinFormsImage(bitmapFill.rbijy), drawX, drawY, drawWidth, drawHeight);
                        rbhlk.rbhdj = savedMatrix;
                    }
                    else
                    {
                        Matrix savedTransform = rbhlj.Transform;
                        float offsetX = rbhlj.Transform.OffsetX;
                        float offsetY = rbhlj.Transform.OffsetY;
                        rbhlj.Transform = new Matrix();
                        rbhlj.RotateTransform((float)(-angle));
                        rbhlj.TranslateTransform(position.X + offsetX, position.Y + offsetY, MatrixOrder.Append);
                        rbhlj.DrawImage(ElvaRo.WPF.Charting.ConversionRoutines.BitmapFrameToWinFormsImage(bitmapFill.rbijy), drawX, drawY, drawWidth, drawHeight);
                        rbhlj.Transform = savedTransform;
                    }
                    break;
                }
            case ElvaRo.WPF.Charting.BitmapFillLayout.Tile:
                {
                    // Tile counts columns and rows by ceiling division: a 250 by 100 area with a
                    // 100 by 40 image needs 3 columns and 3 rows, 9 tiles.
                    int columns = 1;
                    // When rotated, tiles are spaced half a pixel closer and drawn half a pixel
                    // larger, so neighbours overlap by one pixel; a 100 wide image is stepped
                    // every 99.5 and drawn 100.5 wide.
                    if (angle != 0.0)
                    {
                        imageWidth -= 0.5f;
                        imageHeight -= 0.5f;
                    }
                    // A zero-size image keeps a single column or row instead of dividing by zero.
                    if (0f < imageWidth)
                    {
                        columns = (int)Math.Ceiling((double)width / (double)imageWidth);
                    }
                    int rows = 1;
                    if (0f < imageHeight)
                    {
                        rows = (int)Math.Ceiling((double)height / (double)imageHeight);
                    }
                    int triangleCount = rows * columns * 2;
                    int tileCount = columns * rows;
                    PointF[] tileOrigins = new PointF[tileCount];
                    int tileIndex = 0;
                    float startX = -anchor.X * width;
                    float startY = -anchor.Y * height;
                    if (0 < triangleCount)
                    {
                        // Tile origins start at the anchor fraction of the area and are filled
                        // column by column.
                        for (int i = 0; i < columns; i++)
                        {
                            for (int j = 0; j < rows; j++)
                            {
                                tileOrigins[tileIndex].X = startX + imageWidth * i;
                                tileOrigins[tileIndex++].Y = startY + imageHeight * j;
                            }
                        }
                        if (angle != 0.0)
                        {
                            imageWidth += 1f;
                            imageHeight += 1f;
                        }
                        if (rbhkf == ElvaRo.Common.InternalEnums.Destination.FileSVG)
                        {
                            Matrix savedMatrix = rbhlk.rbhdj;
                            float offsetX = rbhlk.rbhdj.OffsetX;
                            float offsetY = rbhlk.rbhdj.OffsetY;
                            rbhlk.rbhdj = new Matrix();
                            rbhlk.rbrgi((float)(-angle));
                            rbhlk.rbrgg(position.X + offsetX, position.Y + offsetY, MatrixOrder.Append);
                            for (int k = 0; k < tileCount; k++)
                            {
                                rbhlk.rbrhg(ElvaRo.WPF.Charting.ConversionRoutines.BitmapFrameToWinFormsImage(bitmapFill.rbijy), tileOrigins[k].X, tileOrigins[k].Y, imageWidth, imageHeight);
                            }
                            rbhlk.rbhdj = savedMatrix;
                        }
                        else
                        {
                            Matrix savedTransform = rbhlj.Transform;
                            float offsetX = rbhlj.Transform.OffsetX;
                            float offsetY = rbhlj.Transform.OffsetY;
                            rbhlj.Transform = new Matrix();
                            rbhlj.RotateTransform((float)(-angle));
                            rbhlj.TranslateTransform(position.X + offsetX, position.Y + offsetY, MatrixOrder.Append);
                            for (int k = 0; k < tileCount; k++)
                            {
                                rbhlj.DrawImage(ElvaRo.WPF.Charting.ConversionRoutines.BitmapFrameToWinFormsImage(bitmapFill.rbijy), tileOrigins[k].X, tileOrigins[k].Y, imageWidth, imageHeight);
                            }
                            rbhlj.Transform = savedTransform;
                        }
                    }
                    break;
                }
            // Fit crops the image to the area's aspect ratio with rbhni, then scales it like
            // Stretch when it is smaller, growing the source rectangle by the same factor.
            case ElvaRo.WPF.Charting.BitmapFillLayout.Fit:
                {
                    float drawWidth = Math.Min(imageWidth, width);
                    float drawHeight = Math.Min(imageHeight, height);
                    float drawX = -anchor.X * drawWidth + margin;
                    float drawY = -anchor.Y * drawHeight + margin;
                    float sourceLeft = 0f;
                    float sourceTop = 0f;
                    float sourceRight = 1f;
                    float sourceBottom = 1f;
                    rbhni(width, height, ref sourceLeft, ref sourceTop, ref sourceRight, ref sourceBottom, imageWidth, imageHeight);
                    RectangleF sourceRect = new RectangleF(sourceLeft * imageWidth, sourceTop * imageHeight,
                        (sourceRight - sourceLeft) * imageWidth, (sourceBottom - sourceTop) * imageHeight);
                    Image image = ElvaRo.WPF.Charting.ConversionRoutines.BitmapFrameToWinFormsImage(bitmapFill.rbijy);
                    if (rbhkf == ElvaRo.Common.InternalEnums.Destination.FileSVG)
                    {
                        Matrix savedMatrix = rbhlk.rbhdj;
                        float offsetX = rbhlk.rbhdj.OffsetX;
                        float offsetY = rbhlk.rbhdj.OffsetY;
                        rbhlk.rbhdj = new Matrix();
                        rbhlk.rbrgi((float)(-angle));
                        rbhlk.rbrgg(position.X + offsetX, position.Y + offsetY, MatrixOrder.Append);
                        // Smaller in both directions scales both; smaller in one direction scales
                        // only that one; otherwise the cropped source is drawn into the area as
                        // is.
                        if (imageHeight < height && imageWidth < width)
                        {
                            rbhlk.rbrgh(width / imageWidth, height / imageHeight);
                            sourceRect.Width *= width / imageWidth;
                            sourceRect.Height *= height / imageHeight;
                            rbhlk.rbrhg(image, new RectangleF(drawX, drawY, width, height), sourceRect, GraphicsUnit.Pixel);
                        }
                        else if (imageHeight < height)
                        {
                            rbhlk.rbrgh(1f, height / imageHeight);
                            sourceRect.Height *= height / imageHeight;
                            rbhlk.rbrhg(image, new RectangleF(drawX, drawY, width, height), sourceRect, GraphicsUnit.Pixel);
                        }
                        else if (imageWidth < width)
                        {
                            rbhlk.rbrgh(width / imageWidth, 1f);
                            sourceRect.Width *= width / imageWidth;
                            rbhlk.rbrhg(image, new RectangleF(drawX, drawY, width, height), sourceRect, GraphicsUnit.Pixel);
                        }
                        else
                        {
                            rbhlk.rbrhg(image, new RectangleF(drawX, drawY, width, height), sourceRect, GraphicsUnit.Pixel);
                        }
                        rbhlk.rbhdj = savedMatrix;
                    }
                    else
                    {
                        Matrix savedTransform = rbhlj.Transform;
                        float offsetX = rbhlj.Transform.OffsetX;
                        float offsetY = rbhlj.Transform.OffsetY;
                        rbhlj.Transform = new Matrix();
                        rbhlj.RotateTransform((float)(-angle));
                        rbhlj.TranslateTransform(position.X + offsetX, position.Y + offsetY, MatrixOrder.Append);
                        if (imageHeight < height && imageWidth < width)
                        {
                            rbhlj.ScaleTransform(width / imageWidth, height / imageHeight);
                            sourceRect.Width *= width / imageWidth;
                            sourceRect.Height *= height / imageHeight;
                            rbhlj.DrawImage(image, new RectangleF(drawX, drawY, width, height), sourceRect, GraphicsUnit.Pixel);
                        }
                        else if (imageHeight < height)
                        {
                            rbhlj.ScaleTransform(1f, height / imageHeight);
                            sourceRect.Height *= height / imageHeight;
                            rbhlj.DrawImage(image, new RectangleF(drawX, drawY, width, height), sourceRect, GraphicsUnit.Pixel);
                        }
                        else if (imageWidth < width)
                        {
                            rbhlj.ScaleTransform(width / imageWidth, 1f);
                            sourceRect.Width *= width / imageWidth;
                            rbhlj.DrawImage(image, new RectangleF(drawX, drawY, width, height), sourceRect, GraphicsUnit.Pixel);
                        }
                        else
                        {
                            rbhlj.DrawImage(image, new RectangleF(drawX, drawY, width, height), sourceRect, GraphicsUnit.Pixel);
                        }
                        rbhlj.Transform = savedTransform;
                    }
                    // The converted image is released after drawing.
                    image.Dispose();
                    break;
                }
        }
    }

    /// <summary>
    /// Computes crop fractions that give the image the target's aspect ratio, cutting equally from
    /// both ends of one direction. For a 100 by 100 image and a 200 by 100 target the image is
    /// relatively taller, so the scaled height 200 gives a crop of 0.25, and top and bottom become
    /// 0.25 and 0.75, keeping the middle half. The other pair keeps its incoming values.
    /// </summary>
    protected static void rbhni(float targetWidth, float targetHeight, ref float left, ref float top, ref float right, ref float bottom, float imageWidth, float imageHeight)
    {
        float imageAspect = imageWidth / imageHeight;
        float targetAspect = targetWidth / targetHeight;
        if (imageAspect < targetAspect)
        {
            float scaledHeight = targetWidth / imageAspect;
            float cropY = (scaledHeight - targetHeight) / scaledHeight / 2f;
            top = cropY;
            bottom = 1f - cropY;
        }
        else
        {
            float scaledWidth = targetHeight * imageAspect;
            float cropX = (scaledWidth - targetWidth) / scaledWidth / 2f;
            left = cropX;
            right = 1f - cropX;
        }
    }

    /// <summary>
    /// Builds rectangle markers as a triangle list, rotated by -angle. Linear or default gradient
    /// fills, or equal colors, use two triangles per rectangle; other fills use four triangles that
    /// fan from the marker's point to each edge.
    /// </summary>
    internal tawab rbhnj(ElvaRo.RenderingDefinitions.PointFloat[] points, ElvaRo.WPF.Charting.PointShapeStyle shapeStyle, int[] pointColors)
    {
        ElvaRo.RenderingDefinitions.PointFloat[] vertices = null;
        int pointCount = points.Length;
        int cornerCount = 4;
        tawab primitive = new tawab(tawab.hsgym.rbgus);
        ElvaRo.RenderingDefinitions.PointFloat[] corners = new ElvaRo.RenderingDefinitions.PointFloat[cornerCount];
        float halfWidth = (float)(shapeStyle.m_dWidth / 2.0);
        float halfHeight = (float)(shapeStyle.m_dHeight / 2.0);
        corners[0].X = halfWidth;
        corners[0].Y = -halfHeight;
        corners[1].X = halfWidth;
        corners[1].Y = halfHeight;
        corners[2].X = -halfWidth;
        corners[2].Y = halfHeight;
        corners[3].X = -halfWidth;
        corners[3].Y = -halfHeight;
        for (int i = 0; i < cornerCount; i++)
        {
            corners[i] = ElvaRo.WPF.Charting.MathRoutines.Rotate(corners[i], -shapeStyle.m_dAngle);
        }
        if (shapeStyle.m_enumGradientFill == ElvaRo.WPF.Charting.GradientFillPoint.Linear
            || shapeStyle.m_enumGradientFill == default(ElvaRo.WPF.Charting.GradientFillPoint)
            || shapeStyle.m_color1RD == shapeStyle.m_color2RD)
        {
            // Six vertices per point: corners 3, 0, 2 and then 0, 1, 2 split the rectangle along
            // one diagonal.
            vertices = new ElvaRo.RenderingDefinitions.PointFloat[points.Length * 2 * 3];
            int vertexIndex = 0;
            for (int i = 0; i < pointCount; i++)
            {
                vertices[vertexIndex].X = points[i].X + corners[3].X;
                vertices[vertexIndex++].Y = points[i].Y + corners[3].Y;
                vertices[vertexIndex].X = points[i].X + corners[0].X;
                vertices[vertexIndex++].Y = points[i].Y + corners[0].Y;
                vertices[vertexIndex].X = points[i].X + corners[2].X;
                vertices[vertexIndex++].Y = points[i].Y + corners[2].Y;
                vertices[vertexIndex].X = points[i].X + corners[0].X;
                vertices[vertexIndex++].Y = points[i].Y + corners[0].Y;
                vertices[vertexIndex].X = points[i].X + corners[1].X;
                vertices[vertexIndex++].Y = points[i].Y + corners[1].Y;
                vertices[vertexIndex].X = points[i].X + corners[2].X;
                vertices[vertexIndex++].Y = points[i].Y + corners[2].Y;
            }
        }
        else
        {
            // Twelve vertices per point: the centre, one corner and the next, wrapping from corner
            // 3 back to 0.
            vertices = new ElvaRo.RenderingDefinitions.PointFloat[pointCount * cornerCount * 3];
            int vertexIndex = 0;
            for (int i = 0; i < pointCount; i++)
            {
                for (int j = 0; j < cornerCount; j++)
                {
                    vertices[vertexIndex].X = points[i].X;
                    vertices[vertexIndex++].Y = points[i].Y;
                    vertices[vertexIndex].X = points[i].X + corners[j].X;
                    vertices[vertexIndex++].Y = points[i].Y + corners[j].Y;
                    int nextCorner = j + 1;
                    if (j == cornerCount - 1)
                    {
                        nextCorner = 0;
                    }
                    vertices[vertexIndex].X = points[i].X + corners[nextCorner].X;
                    vertices[vertexIndex++].Y = points[i].Y + corners[nextCorner].Y;
                }
            }
        }
        primitive.rbhks(vertices);
        return primitive;
    }

    /// <summary>
    /// Builds the per-point colored ellipse kind; null points leave it empty.
    /// </summary>
    internal tawab rbhnk(ElvaRo.RenderingDefinitions.PointFloat[] points, ColorRD[] colors)
    {
        tawab primitive = new tawab(tawab.hsgym.rbhky);
        if (points != null)
        {
            primitive.rbhks(points, colors);
        }
        return primitive;
    }

    /// <summary>
    /// Builds a 2 pixel strip line whose dash lengths come from a pattern length in pixels, each
    /// entry rounded. For 30 pixels Dash is round(30 / 3 / 2) = 5, giving {5, 5}; DashDot is
    /// round(30 / 2.4 / 2) = 6, giving {6, 6, 1, 6}; Dot is 3 and SmallDot 2, each as an equal
    /// on-off pair.
    /// </summary>
    internal tawab rbhnl(int patternLength, ElvaRo.RenderingDefinitions.PointFloat[] points, ElvaRo.WPF.Charting.LineStyle lineStyle)
    {
        if (points == null || points.Length < 2)
        {
            return null;
        }
        tawab result = new tawab(tawab.hsgym.rbgur);
        result.rbhkl = new Pen(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(lineStyle.m_color));
        result.rbhkl.Width = 2f;
        result.rbhkl.DashStyle = DashStyle.Custom;
        result.rbhkl.EndCap = LineCap.Flat;
        result.rbhkl.StartCap = LineCap.Flat;
        result.rbhkl.LineJoin = LineJoin.MiterClipped;
        int dash;
        switch (lineStyle.m_enumPattern)
        {
            case ElvaRo.WPF.Charting.LinePattern.Solid:
                result.rbhkl.DashStyle = DashStyle.Solid;
                break;
            case ElvaRo.WPF.Charting.LinePattern.Dash:
                dash = (int)Math.Round(patternLength / 3.0 / result.rbhkl.Width);
                result.rbhkl.DashPattern = new float[] { dash, dash };
                break;
            case ElvaRo.WPF.Charting.LinePattern.DashDot:
                dash = (int)Math.Round(patternLength / 2.4 / result.rbhkl.Width);
                result.rbhkl.DashPattern = new float[] { dash, dash, 2f / result.rbhkl.Width, dash };
                break;
            case ElvaRo.WPF.Charting.LinePattern.Dot:
                dash = (int)Math.Round(patternLength / 5.0 / result.rbhkl.Width);
                result.rbhkl.DashPattern = new float[] { dash, dash };
                break;
            case ElvaRo.WPF.Charting.LinePattern.SmallDot:
                dash = (int)Math.Round(patternLength / 7.0 / result.rbhkl.Width);
                result.rbhkl.DashPattern = new float[] { dash, dash };
                break;
        }
        result.rbhks(points);
        return result;
    }

    /// <summary>
    /// Always reports false.
    /// </summary>
    internal bool rbhnm()
    {
        return false;
    }

    internal void rbhnn(bool enabled)
    {
    }

    /// <summary>
    /// Stores the colors and value arrays as given.
    /// </summary>
    internal void rbhno(ColorRD[] colors, float[][] values)
    {
        rbhlz = colors;
        rbhma = values;
    }

    internal void rbhnp()
    {
    }

    internal void rbhmh(ColorRD color)
    {
    }

    /// <summary>
    /// Adds a primitive's outline to the exclusion path; anything that is not a tawab becomes null
    /// and adds nothing.
    /// </summary>
    internal void rbhnq(global::ElvaRo.RenderingEngine.DrawData primitive)
    {
        if (primitive == null)
        {
            return;
        }
        rbhml(rbhlu, primitive as tawab);
    }

    internal void rbhnr(ElvaRo.RenderingDefinitions.RenderState mesh, ElvaRo.WPF.Charting.Cull cull)
    {
    }

    /// <summary>
    /// Draws the lines of a multi-series container, every series or only onlyIndex when it is zero
    /// or more. Each series gets its clip rectangle and, when it has a clip area, a fresh path clip
    /// that includes the shared fill and excludes that area. With clipBeforeExclusion true the
    /// rectangle is set first and the paths cut into it; otherwise the rectangle is set last, and
    /// since rbhmv replaces the clip, the rectangle alone applies.
    /// </summary>
    internal void rbhns(global::ElvaRo.RenderingEngine.DrawData primitive, ElvaRo.RenderingDefinitions.MultiSeriesCommonProperties seriesInfo, bool clipBeforeExclusion, int onlyIndex)
    {
        tawac container = primitive as tawac;
        if (container == null)
        {
            return;
        }
        // The series count comes from the color array, so every per-series array must be at least
        // that long.
        int seriesCount = seriesInfo.Color.Length;
        int first = 0;
        int last = seriesCount - 1;
        if (0 <= onlyIndex)
        {
            first = (last = onlyIndex);
        }
        for (int i = first; i <= last; i++)
        {
            RectangleRD clipRect = seriesInfo.ClipRects[i];
            if (clipBeforeExclusion)
            {
                rbhmv(clipRect);
            }
            if (seriesInfo.ClipAreas != null && seriesInfo.ClipAreas[i] != null)
            {
                rbhmh();
                rbhmg(seriesInfo.Fill as tawab);
                rbhmj(seriesInfo.ClipAreas[i] as tawab);
                rbhmi();
            }
            if (!clipBeforeExclusion)
            {
                rbhmv(clipRect);
            }
            // Each series' line is drawn and its pen and brush released.
            rbhme(container.rbhlg[i], true);
        }
    }

    /// <summary>
    /// Draws bars from per-series data, clipping each bar as rbhns does and filling it with the
    /// series color. transforms[i] holds min, scale and offset for X at 0 to 2 and for Y at 3 to 5,
    /// the start index at 6, the bar count at 7 and the thickness at 8, and each data row holds x1,
    /// y1, x2, y2.
    /// </summary>
    internal void rbhnt(List<double[,]> barData, List<ColorRD> colors, List<double[]> transforms, List<tavwm[]> barKinds, List<RectangleRD> clipRects,
                        List<global::ElvaRo.RenderingEngine.DrawData> exclusionClips, ColorRD color, global::ElvaRo.RenderingEngine.DrawData inclusionClip, ref global::ElvaRo.RenderingEngine.DrawData primitive, bool clipBeforeExclusion, int onlyIndex)
    {
        if (barData == null || barData.Count < 1)
        {
            return;
        }
        int first = 0;
        int last = barData.Count - 1;
        if (0 <= onlyIndex)
        {
            first = (last = onlyIndex);
        }
        for (int i = first; i <= last; i++)
        {
            RectangleRD clipRect = clipRects[i];
            double[,] data = barData[i];
            int length = data.GetLength(0);
            ColorRD barColor = colors[i];
            double minX = transforms[i][0];
            double scaleX = transforms[i][1];
            double offsetX = transforms[i][2];
            double minY = transforms[i][3];
            double scaleY = transforms[i][4];
            double offsetY = transforms[i][5];
            float thickness = (float)transforms[i][8];
            int startIndex = (int)transforms[i][6];
            int barCount = (int)transforms[i][7];
            RectangleRD barRect = default(RectangleRD);
            for (int j = 0; j < barCount; j++)
            {
                // The data is read as a ring: an index past the end wraps once, so start 8 in 10
                // rows reads rows 8, 9, 0, 1 and on.
                int index = j + startIndex;
                if (length <= index)
                {
                    index -= length;
                }
                double x1 = data[index, 0];
                double y1 = data[index, 1];
                double x2 = data[index, 2];
                double y2 = data[index, 3];
                float left;
                float right;
                float top;
                float bottom;
                switch (barKinds[i][index])
                {
                    // rbgpi bars are thickness-high strips at y1 when the Y scale is positive and
                    // at y2 when it is negative; rbgpk uses the opposite end.
                    case tavwm.rbgpi:
                        // Screen X is (x − min) × scale + offset; x1 5 with min 0, scale 10 and
                        // offset 50 gives 100.
                        left = (float)((x1 - minX) * scaleX + offsetX);
                        right = (float)((x2 - minX) * scaleX + offsetX);
                        if (0.0 < scaleY)
                        {
                            top = (float)(offsetY + (y1 - minY) * scaleY);
                            bottom = top + thickness;
                        }
                        else
                        {
                            bottom = (float)(offsetY + (y2 - minY) * scaleY);
                            top = bottom - thickness;
                        }
                        break;
                    case tavwm.rbgpk:
                        left = (float)((x1 - minX) * scaleX + offsetX);
                        right = (float)((x2 - minX) * scaleX + offsetX);
                        if (0.0 < scaleY)
                        {
                            bottom = (float)(offsetY + (y2 - minY) * scaleY);
                            top = bottom - thickness;
                        }
                        else
                        {
                            top = (float)(offsetY + (y1 - minY) * scaleY);
                            bottom = top + thickness;
                        }
                        break;
                    // Other kinds span y1 to y2; when x1 equals x2 the bar is thickness wide and
                    // centred on x1.
                    default:
                        top = (float)(offsetY + (y1 - minY) * scaleY);
                        bottom = (float)(offsetY + (y2 - minY) * scaleY);
                        left = (float)((x1 - minX) * scaleX + offsetX);
                        if (x1 == x2)
                        {
                            left -= thickness / 2f;
                            right = left + thickness;
                        }
                        else
                        {
                            left = (float)((x1 - minX) * scaleX + offsetX);
                            right = (float)((x2 - minX) * scaleX + offsetX);
                        }
                        break;
                }
                barRect.X = left;
                barRect.Y = top;
                barRect.Width = right - left;
                barRect.Height = bottom - top;
                // Negative sizes are flipped so the rectangle starts at its smaller edge, and zero
                // sizes become 1: left 30 and right 20 give X 20 and width 10.
                if (barRect.Width <= 0f)
                {
                    barRect.X = barRect.Right;
                    if (left == right)
                    {
                        barRect.Width = 1f;
                    }
                    else
                    {
                        barRect.Width = left - right;
                    }
                }
                if (barRect.Height <= 0f)
                {
                    barRect.Y = barRect.Bottom;
                    if (top == bottom)
                    {
                        barRect.Height = 1f;
                    }
                    else
                    {
                        barRect.Height = top - bottom;
                    }
                }
                // Clipping is set again for every bar, with the same order rules as rbhns, before
                // the bar is filled through rbhmw.
                if (clipBeforeExclusion)
                {
                    rbhmv(clipRect);
                }
                if (exclusionClips[i] != null)
                {
                    rbhmh();
                    rbhmg(inclusionClip as tawab);
                    rbhmj(exclusionClips[i] as tawab);
                    rbhmi();
                }
                if (!clipBeforeExclusion)
                {
                    rbhmv(clipRect);
                }
                rbhmw(barRect, barColor);
            }
        }
    }

    /// <summary>
    /// Builds or refreshes the multi-series container and, when seriesInfo.rbgyp is set, one strip
    /// per series from whichever source the series has, in the order sample blocks, point arrays,
    /// then point blocks. A primitive that is not a container is disposed and replaced, and the new
    /// container is returned through the ref argument.
    /// </summary>
    internal void rbhnu(ref global::ElvaRo.RenderingEngine.DrawData primitive, double[][,] pointData, float[][][] sampleBlocks, double[][][,] pointBlocks, ElvaRo.RenderingDefinitions.MultiSeriesCommonProperties seriesInfo, taweb segmentInfo)
    {
        tawac container = primitive as tawac;
        if (container == null)
        {
            primitive?.Dispose();
            container = new tawac(pointData, sampleBlocks, pointBlocks, seriesInfo);
            primitive = container;
        }
        else
        {
            container.rbflv(pointData, sampleBlocks, pointBlocks, seriesInfo);
        }
        int seriesCount = seriesInfo.Color.Length;
        if (seriesInfo.rbgyp)
        {
            for (int series = 0; series < seriesCount; series++)
            {
                tawab linePrimitive = new tawab(tawab.hsgym.rbgur);
                if (sampleBlocks[series] != null)
                {
                    ElvaRo.WPF.Charting.PointFloat[] samples = new ElvaRo.WPF.Charting.PointFloat[seriesInfo.rbgyb[series]];
                    int sampleIndex = 0;
                    // Blocks are read as a ring starting at block VbSpace and wrapping to 0 at the
                    // capacity, for the number of blocks rbiir reports.
                    int block = seriesInfo.VbSpace[series];
                    int blockCapacity = sampleBlocks[series].GetLength(0);
                    int blockCount = tawcb.rbiir(block, seriesInfo.rbgyh[series], blockCapacity);
                    double firstSampleTimeStamp = rbemg.m_viewXY.m_listSampleDataBlockSeries[series].m_dFirstSampleTimeStamp;
                    double samplingFrequency = rbemg.m_viewXY.m_listSampleDataBlockSeries[series].m_dSamplingFrequency;
                    for (int n = 0; n < blockCount; n++)
                    {
                        if (sampleBlocks[series][n] == null)
                        {
                            break;
                        }
                        for (int k = 0; k < sampleBlocks[series][block].Length; k++)
                        {
                            // Sample X is the first timestamp plus index over frequency; with
                            // timestamp 2.0 and 100 Hz, sample 50 lands at 2.5.
                            samples[sampleIndex].X = (float)(firstSampleTimeStamp + sampleIndex / samplingFrequency);
                            samples[sampleIndex].Y = sampleBlocks[series][block][k];
                            sampleIndex++;
                        }
                        block++;
                        if (blockCapacity <= block)
                        {
                            block = 0;
                        }
                    }
                    rbhnv(seriesInfo, segmentInfo, container, seriesCount, series, linePrimitive, samples);
                }
                else if (pointData[series] != null)
                {
                    // The point count is half of rbgyn.
                    int pointCount = seriesInfo.rbgyn[series] / 2;
                    ElvaRo.WPF.Charting.PointDouble2D[] seriesPoints = new ElvaRo.WPF.Charting.PointDouble2D[pointCount];
                    for (int k = 0; k < pointCount; k++)
                    {
                        seriesPoints[k].X = pointData[series][k, 0];
                        seriesPoints[k].Y = pointData[series][k, 1];
                    }
                    rbhnv(seriesInfo, segmentInfo, container, seriesCount, series, linePrimitive, seriesPoints);
                }
                else if (pointBlocks[series] != null)
                {
                    ElvaRo.WPF.Charting.PointDouble2D[] seriesPoints = new ElvaRo.WPF.Charting.PointDouble2D[seriesInfo.rbgyb[series]];
                    int pointIndex = 0;
                    int block = seriesInfo.VbSpace[series];
                    int blockCapacity = pointBlocks[series].GetLength(0);
                    int blockCount = tawcb.rbiir(block, seriesInfo.rbgyh[series], blockCapacity);
                    for (int n = 0; n < blockCount; n++)
                    {
                        if (pointBlocks[series][n] == null)
                        {
                            break;
                        }
                        for (int k = 0; k < pointBlocks[series][block].GetLength(0); k++)
                        {
                            seriesPoints[pointIndex].X = pointBlocks[series][block][k, 0];
                            seriesPoints[pointIndex].Y = pointBlocks[series][block][k, 1];
                            pointIndex++;
                        }
                        block++;
                        if (blockCapacity <= block)
                        {
                            block = 0;
                        }
                    }
                    // The array is trimmed to the points actually read.
                    Array.Resize(ref seriesPoints, pointIndex);
                    rbhnv(seriesInfo, segmentInfo, container, seriesCount, series, linePrimitive, seriesPoints);
                }
            }
        }
    }

    /// <summary>
    /// Maps samples to screen points with the series' segment and axis settings, optionally clamps
    /// them into the segment, and stores them in the container as that series' strip with a pen in
    /// the series color and width and round joins.
    /// </summary>
    private void rbhnv(ElvaRo.RenderingDefinitions.MultiSeriesCommonProperties seriesInfo, taweb segmentInfo, tawac container, int seriesCount, int seriesIndex, tawab linePrimitive, ElvaRo.WPF.Charting.PointFloat[] samples)
    {
        float segmentTop = segmentInfo.rblcf[seriesIndex];
        float segmentHeight = segmentInfo.rblcg[seriesIndex];
        ElvaRo.RenderingDefinitions.PointFloat[] screenPoints = rbemg.m_viewXY.rblxy(samples, segmentTop, segmentHeight, segmentInfo.rblch[seriesIndex],
            segmentInfo.rblci[seriesIndex], segmentInfo.rbipw[seriesIndex], segmentInfo.rbipx[seriesIndex]);
        // Clamping keeps every Y inside the segment: with top 100 and height 50, 170 becomes 150
        // and 80 becomes 100.
        if (segmentInfo.rblcj[seriesIndex] == ElvaRo.WPF.Charting.LimitYToSegment.ClampToSegment)
        {
            float segmentBottom = segmentTop + segmentHeight;
            for (int j = 0; j < screenPoints.Length; j++)
            {
                if (screenPoints[j].Y < segmentTop)
                {
                    screenPoints[j].Y = segmentTop;
                }
                else if (segmentBottom < screenPoints[j].Y)
                {
                    screenPoints[j].Y = segmentBottom;
                }
            }
        }
        linePrimitive.rbhks(screenPoints);
        linePrimitive.rbhkl = new Pen(System.Drawing.Color.FromArgb(seriesInfo.Color[seriesIndex].Color),
            (float)seriesInfo.LineWidth[seriesIndex]);
        linePrimitive.rbhkl.LineJoin = LineJoin.Round;
        // The new strip takes the series' slot in the container.
        container.rbhlg[seriesIndex] = linePrimitive;
    }

    /// <summary>
    /// Same as the sample overload for double-precision points, mapped by rblya into a preallocated
    /// array.
    /// </summary>
    private void rbhnv(ElvaRo.RenderingDefinitions.MultiSeriesCommonProperties seriesInfo, taweb segmentInfo, tawac container, int seriesCount, int seriesIndex, tawab linePrimitive, ElvaRo.WPF.Charting.PointDouble2D[] seriesPoints)
    {
        float segmentTop = segmentInfo.rblcf[seriesIndex];
        float segmentHeight = segmentInfo.rblcg[seriesIndex];
        ElvaRo.RenderingDefinitions.PointFloat[] screenPoints = new ElvaRo.RenderingDefinitions.PointFloat[seriesPoints.Length];
        rbemg.m_viewXY.rblya(0, seriesPoints, segmentTop, segmentHeight, segmentInfo.rblch[seriesIndex],
            segmentInfo.rblci[seriesIndex], segmentInfo.rbipw[seriesIndex], segmentInfo.rbipx[seriesIndex], ref screenPoints);
        if (segmentInfo.rblcj[seriesIndex] == ElvaRo.WPF.Charting.LimitYToSegment.ClampToSegment)
        {
            float segmentBottom = segmentTop + segmentHeight;
            for (int j = 0; j < screenPoints.Length; j++)
            {
                if (screenPoints[j].Y < segmentTop)
                {
                    screenPoints[j].Y = segmentTop;
                }
                else if (segmentBottom < screenPoints[j].Y)
                {
                    screenPoints[j].Y = segmentBottom;
                }
            }
        }
        linePrimitive.rbhks(screenPoints);
        linePrimitive.rbhkl = new Pen(System.Drawing.Color.FromArgb(seriesInfo.Color[seriesIndex].Color),
            (float)seriesInfo.LineWidth[seriesIndex]);
        linePrimitive.rbhkl.LineJoin = LineJoin.Round;
        container.rbhlg[seriesIndex] = linePrimitive;
    }

    /// <summary>
    /// Hollow outline marker: a pen and brush in color1, the line-list kind, and an outline with
    /// visibility flags from rbieu, placed at every point by rbevj.
    /// </summary>
    private static void rbevi(ElvaRo.RenderingDefinitions.PointFloat[] points, ElvaRo.WPF.Charting.MarkerSymbolData shapeStyle, tawab primitive)
    {
        primitive.rbhkm = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(shapeStyle.m_color1));
        primitive.rbhkl = new Pen(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(shapeStyle.m_color1));
        primitive.rbhkk = tawab.hsgym.rbguq;
        SharpDX.Vector2[] outline;
        bool[] visible;
        ElvaRo.RenderingEngine.RenderingEngineBase.rbieu((float)shapeStyle.m_dWidth, (float)shapeStyle.m_dHeight, (float)shapeStyle.m_dAngle, out outline, out visible);
        ElvaRo.RenderingDefinitions.PointFloat[] linePoints = rbevj(points, outline, visible);
        primitive.rbhks(linePoints);
    }

    /// <summary>
    /// Same as rbevi with the outline from rbiev.
    /// </summary>
    private static void rbevh(ElvaRo.RenderingDefinitions.PointFloat[] points, ElvaRo.WPF.Charting.MarkerSymbolData shapeStyle, tawab primitive)
    {
        primitive.rbhkm = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(shapeStyle.m_color1));
        primitive.rbhkl = new Pen(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(shapeStyle.m_color1));
        primitive.rbhkk = tawab.hsgym.rbguq;
        SharpDX.Vector2[] outline;
        bool[] visible;
        ElvaRo.RenderingEngine.RenderingEngineBase.rbiev((float)shapeStyle.m_dWidth, (float)shapeStyle.m_dHeight, (float)shapeStyle.m_dAngle, out outline, out visible);
        ElvaRo.RenderingDefinitions.PointFloat[] linePoints = rbevj(points, outline, visible);
        primitive.rbhks(linePoints);
    }

    /// <summary>
    /// Same as rbevi with the outline from rbiet.
    /// </summary>
    private void rbevg(ElvaRo.RenderingDefinitions.PointFloat[] points, ElvaRo.WPF.Charting.MarkerSymbolData shapeStyle, tawab primitive)
    {
        primitive.rbhkm = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(shapeStyle.m_color1));
        primitive.rbhkl = new Pen(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(shapeStyle.m_color1));
        primitive.rbhkk = tawab.hsgym.rbguq;
        SharpDX.Vector2[] outline;
        bool[] visible;
        ElvaRo.RenderingEngine.RenderingEngineBase.rbiet((float)shapeStyle.m_dWidth, (float)shapeStyle.m_dHeight, (float)shapeStyle.m_dAngle, out outline, out visible);
        ElvaRo.RenderingDefinitions.PointFloat[] linePoints = rbevj(points, outline, visible);
        primitive.rbhks(linePoints.ToArray());
    }

    /// <summary>
    /// Same as rbevi with the outline from rbiep.
    /// </summary>
    private static void rbevc(ElvaRo.RenderingDefinitions.PointFloat[] points, ElvaRo.WPF.Charting.MarkerSymbolData shapeStyle, tawab primitive)
    {
        primitive.rbhkm = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(shapeStyle.m_color1));
        primitive.rbhkl = new Pen(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(shapeStyle.m_color1));
        primitive.rbhkk = tawab.hsgym.rbguq;
        SharpDX.Vector2[] outline;
        bool[] visible;
        ElvaRo.RenderingEngine.RenderingEngineBase.rbiep((float)shapeStyle.m_dWidth, (float)shapeStyle.m_dHeight, (float)shapeStyle.m_dAngle, out outline, out visible);
        ElvaRo.RenderingDefinitions.PointFloat[] linePoints = rbevj(points, outline, visible);
        primitive.rbhks(linePoints);
    }

    /// <summary>
    /// Same as rbevi with the outline from rbier.
    /// </summary>
    private static void rbevd(ElvaRo.RenderingDefinitions.PointFloat[] points, ElvaRo.WPF.Charting.MarkerSymbolData shapeStyle, tawab primitive)
    {
        primitive.rbhkm = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(shapeStyle.m_color1));
        primitive.rbhkl = new Pen(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(shapeStyle.m_color1));
        primitive.rbhkk = tawab.hsgym.rbguq;
        SharpDX.Vector2[] outline;
        bool[] visible;
        ElvaRo.RenderingEngine.RenderingEngineBase.rbier((float)shapeStyle.m_dWidth, (float)shapeStyle.m_dHeight, (float)shapeStyle.m_dAngle, out outline, out visible);
        ElvaRo.RenderingDefinitions.PointFloat[] linePoints = rbevj(points, outline, visible);
        primitive.rbhks(linePoints);
    }

    /// <summary>
    /// Same as rbevi with the outline from rbies.
    /// </summary>
    private static void rbeve(ElvaRo.RenderingDefinitions.PointFloat[] points, ElvaRo.WPF.Charting.MarkerSymbolData shapeStyle, tawab primitive)
    {
        primitive.rbhkm = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(shapeStyle.m_color1));
        primitive.rbhkl = new Pen(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(shapeStyle.m_color1));
        primitive.rbhkk = tawab.hsgym.rbguq;
        SharpDX.Vector2[] outline;
        bool[] visible;
        ElvaRo.RenderingEngine.RenderingEngineBase.rbies((float)shapeStyle.m_dWidth, (float)shapeStyle.m_dHeight, (float)shapeStyle.m_dAngle, out outline, out visible);
        ElvaRo.RenderingDefinitions.PointFloat[] linePoints = rbevj(points, outline, visible);
        primitive.rbhks(linePoints);
    }

    /// <summary>
    /// Same as rbevi with the outline from rbieq.
    /// </summary>
    private static void rbevf(ElvaRo.RenderingDefinitions.PointFloat[] points, ElvaRo.WPF.Charting.MarkerSymbolData shapeStyle, tawab primitive)
    {
        primitive.rbhkm = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(shapeStyle.m_color1));
        primitive.rbhkl = new Pen(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(shapeStyle.m_color1));
        primitive.rbhkk = tawab.hsgym.rbguq;
        SharpDX.Vector2[] outline;
        bool[] visible;
        ElvaRo.RenderingEngine.RenderingEngineBase.rbieq((float)shapeStyle.m_dWidth, (float)shapeStyle.m_dHeight, (float)shapeStyle.m_dAngle, out outline, out visible);
        ElvaRo.RenderingDefinitions.PointFloat[] linePoints = rbevj(points, outline, visible);
        primitive.rbhks(linePoints);
    }

    /// <summary>
    /// Places the outline at every point and keeps only visible outline vertices. With 2 points and
    /// an 8 vertex outline of which 6 are visible, 12 points remain. The same vertices are dropped
    /// for each point, so every marker contributes the same number.
    /// </summary>
    private static ElvaRo.RenderingDefinitions.PointFloat[] rbevj(ElvaRo.RenderingDefinitions.PointFloat[] points, SharpDX.Vector2[] outline, bool[] visible)
    {
        int pointCount = points.Length;
        int outlineCount = outline.Length;
        ElvaRo.RenderingDefinitions.PointFloat[] result = new ElvaRo.RenderingDefinitions.PointFloat[pointCount * outlineCount];
        int resultCount = 0;
        for (int i = 0; i < pointCount; i++)
        {
            for (int j = 0; j < outlineCount; j++)
            {
                if (!visible[j])
                {
                    continue;
                }
                result[resultCount].X = points[i].X + outline[j].X;
                result[resultCount].Y = points[i].Y + outline[j].Y;
                resultCount++;
            }
        }
        // The array is trimmed to the vertices kept.
        Array.Resize(ref result, resultCount);
        return result;
    }
}
