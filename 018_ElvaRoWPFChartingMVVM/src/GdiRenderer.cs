/*
 * Renders chart geometry through System.Drawing, either onto a GDI+ Graphics (an image bitmap, a
 * metafile, the 2D view's form bitmap or a print Graphics lent by the chart) or onto an SVG
 * writer; each drawing path checks which of the two sinks to use. BeginDrawing reads the target
 * kind and output path from the settings and creates the surfaces. The Create* methods turn lines,
 * rectangles, markers, text boxes and bar fills into RenderPrimitive objects that hold points,
 * per-vertex colors, a brush and a pen. DrawPrimitive walks a primitive according to its kind and
 * then disposes its brush and pen. Clipping is shared state made of a stored clip rectangle plus a
 * winding include path and exclude path, which are built up first and then applied to the active
 * sink. EndDrawing has to follow the drawing calls: it disposes the owned Graphics so the output
 * is complete, then writes the image, metafile or SVG file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Views;
using Bitmap = System.Drawing.Bitmap;
using Brush = System.Drawing.Brush;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
using Image = System.Drawing.Image;
using Matrix = System.Drawing.Drawing2D.Matrix;
using Pen = System.Drawing.Pen;
using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
using ChartPointFloat = ElvaRo.WPF.ChartingMVVM.PointFloat;
using ArrowStyle = ElvaRo.WPF.ChartingMVVM.ArrowStyle;
using BorderType = ElvaRo.WPF.ChartingMVVM.BorderType;
using LinePattern = ElvaRo.WPF.ChartingMVVM.LinePattern;
using Shape = ElvaRo.WPF.ChartingMVVM.Shape;
using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
using tasio = ElvaRo.RenderingDefinitions.GradientFillPoint;
using tasip = ElvaRo.RenderingDefinitions.Shape;
using tasjr = ElvaRo.RenderingDefinitions.PointFloatColored;
using tasil = ElvaRo.RenderingDefinitions.Direction; // the rectangles' gradient direction
using taslp = ElvaRo.SvgNet.SvgGraphics; // the SVG writer: the core's SvgGraphics
using Cull = ElvaRo.WPF.ChartingMVVM.Cull;
using PointDouble2D = ElvaRo.WPF.ChartingMVVM.PointDouble2D;
using GradientFillPoint = ElvaRo.WPF.ChartingMVVM.GradientFillPoint;
using BitmapFillLayout = ElvaRo.WPF.ChartingMVVM.BitmapFillLayout;
using Direction = ElvaRo.WPF.ChartingMVVM.Direction;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

/// <summary>
/// Holds the surfaces of one drawing session. m_graphics and m_vectorWriter are the two sinks, and
/// most methods test them, or m_targetType, to decide where to draw. Each BeginDrawing replaces the
/// surfaces, and EndDrawing or Dispose releases them.
/// </summary>
internal class GdiRenderer : IDisposable
{
  /// <summary>
  /// AddToPath clamps rectangle clip regions to these bounds, so corners far off the screen reach
  /// the GraphicsPath as finite values of plus or minus 1,000,000.
  /// </summary>
  private const float MinCoordinate = -1e+06f;
  private const float MaxCoordinate = 1e+06f;
  /// <summary>
  /// DrawPrimitive compares a caught exception's HResult with these two values. Only these two are
  /// reported to the chart as a failed drawing; any other exception thrown while drawing is
  /// swallowed without a message.
  /// </summary>
  private const int OverflowHResult = -2146233066;
  private const int GenericErrorHResult = -2147467259;

  /// <summary>
  /// Index table into the twelve offsets built for rotated rectangle markers in CreatePoints.
  /// Offsets 0–3 are the inner corners, 4–7 the outer corners, and 8–11 lie on the outer left and
  /// right edges at the inner top and bottom heights. Read in groups of four, the table gives the
  /// top, right, bottom and left border quads. For example, 4, 5, 9, 8 runs from outer top-left to
  /// outer top-right and then down both outer sides to the inner top height.
  /// </summary>
  private static readonly int[] RotatedRectangleBorderCorners = { 4, 5, 9, 8, 1, 9, 10, 2, 11, 10, 6, 7, 8, 0, 3, 11 };
  /// <summary>
  /// Vertex list for the six border triangles of a bordered triangle marker. Entry k names a corner
  /// index, and TriangleBorderIsOuter[k] chooses whether it comes from the outer or the inner
  /// corner set. Traced out, the first triangle is outer 0, inner 1, inner 0 and the second is
  /// outer 0, outer 1, inner 1, so each edge of the marker gets two triangles that span the inner
  /// and outer outlines.
  /// </summary>
  private static readonly int[] TriangleBorderCorners = { 0, 1, 0, 0, 1, 1, 0, 0, 2, 0, 2, 2, 2, 1, 1, 2, 1, 2 };
  /// <summary>
  /// Runs in step with TriangleBorderCorners: both arrays have eighteen entries, one per border
  /// vertex.
  /// </summary>
  private static readonly bool[] TriangleBorderIsOuter = { true, false, false, true, true, false, true, false, false, true, false, true, false, false, true, false, true, true };

  /// <summary>
  /// Supplies the target kind (Item), the output path (Text) and the chart whose client size sets
  /// the bitmap sizes; BeginDrawing reads it again on every call.
  /// </summary>
  private ChartItemBinding m_settings;
  /// <summary>
  /// The GDI+ sink. Whether this class may dispose it depends on m_ownsGraphics and on the target
  /// not being Print.
  /// </summary>
  internal Graphics m_graphics;
  /// <summary>
  /// The SVG sink. It is created only for the FileSVG target, and EndDrawing sets it back to null
  /// after writing the file.
  /// </summary>
  internal taslp m_vectorWriter;
  /// <summary>
  /// Graphics on a helper bitmap. Its device context handle, taken with GetHdc, serves as the
  /// reference device when the metafile is created. Each place that disposes this Graphics calls
  /// ReleaseHdc on it first.
  /// </summary>
  private Graphics m_referenceGraphics;
  /// <summary>
  /// The EMF being recorded for the FileEMF and FileWMF targets. Disposing it in EndDrawing
  /// finishes the file on disk.
  /// </summary>
  private Metafile m_metafile;
  private Bitmap m_bitmap;
  /// <summary>
  /// Output file path copied from the settings; file targets throw in BeginDrawing when it is null.
  /// </summary>
  private string m_outputPath;
  [NonSerialized]
  private RectangleRD m_clipRect;
  /// <summary>
  /// Target kind copied from the settings by BeginDrawing. EndDrawing and the text, border and
  /// bitmap-fill methods branch on it.
  /// </summary>
  private ElvaRo.Common.InternalEnums.Destination m_targetType;
  internal bool m_pending;
  private LightningChart m_chart;
  /// <summary>
  /// Temporary EMF file used by the FileWMF target. EndDrawing converts it into the output file and
  /// then deletes it.
  /// </summary>
  private string m_tempFilePath;
  /// <summary>
  /// Set by Dispose before any resource is released.
  /// </summary>
  internal bool m_disposed;
  /// <summary>
  /// Palette set by SetPalette.
  /// </summary>
  private ColorRD[] m_paletteColors;
  private float[][] m_palettePositions;
  /// <summary>
  /// False only while the target is Print, whose Graphics belongs to the chart. BeginDrawing,
  /// EndDrawing and Dispose dispose m_graphics only while this is true.
  /// </summary>
  private bool m_ownsGraphics = true;
  internal bool m_enabled = true;
  internal bool m_active = true;
  [NonSerialized]
  private GraphicsPath m_includeClipPath = new GraphicsPath(FillMode.Winding);
  [NonSerialized]
  private GraphicsPath m_excludeClipPath = new GraphicsPath(FillMode.Winding);

  /// <summary>
  /// Stores the settings and the chart, then prepares the first drawing target straight away.
  /// Construction therefore throws the same exceptions BeginDrawing throws, for example for a file
  /// target with no output path.
  /// </summary>
  public GdiRenderer(ChartItemBinding settings, LightningChart chart)
  {
    m_settings = settings;
    m_chart = chart;
    Initialize();
  }

  public void Dispose()
  {
    // SuppressFinalize follows the full release, since everything was freed in Dispose(true).
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Marks the renderer as disposed. With disposing set to true it also releases the surfaces it
  /// owns, but leaves the print Graphics to its owner. In both modes the surface fields end up
  /// null, so later calls find no surface.
  /// </summary>
  private void Dispose(bool disposing)
  {
    m_disposed = true;
    if (disposing)
    {
      if (m_graphics != null && m_targetType != ElvaRo.Common.InternalEnums.Destination.Print && m_ownsGraphics)
      {
        m_graphics.Dispose();
      }

      if (m_referenceGraphics != null)
      {
        // ReleaseHdc pairs with the GetHdc taken when the metafile was created. EndDrawing sets
        // this field to null after its own release, so the handle is not released twice.
        m_referenceGraphics.ReleaseHdc();
        m_referenceGraphics.Dispose();
      }

      if (m_metafile != null)
      {
        m_metafile.Dispose();
      }

      if (m_bitmap != null)
      {
        m_bitmap.Dispose();
      }

      if (m_includeClipPath != null)
      {
        m_includeClipPath.Dispose();
      }

      if (m_excludeClipPath != null)
      {
        m_excludeClipPath.Dispose();
      }
    }

    m_graphics = null;
    m_referenceGraphics = null;
    m_metafile = null;
    m_bitmap = null;
  }

  private void Initialize()
  {
    BeginDrawing();
  }

  /// <summary>
  /// Chooses the drawing surface for the target in m_settings.Item and creates it, after disposing
  /// the previous owned Graphics and bitmap. m_ownsGraphics is set to true first and is cleared
  /// only for Print. For a target kind not listed here, the old ownership value is restored and no
  /// surface is created. File targets throw when the output path is null, and ClipboardEMF always
  /// throws NotSupportedException.
  /// </summary>
  public void BeginDrawing()
  {
    // A print Graphics from an earlier session is not disposed here, because this class does not
    // own it.
    if (m_graphics != null && m_ownsGraphics)
    {
      m_graphics.Dispose();
      m_graphics = null;
    }

    if (m_bitmap != null)
    {
      m_bitmap.Dispose();
      m_bitmap = null;
    }

    m_targetType = m_settings.Item;
    m_outputPath = m_settings.Text;
    // Remembered so that the default branch can put back an ownership value it did not change.
    bool ownedBefore = m_ownsGraphics;
    m_ownsGraphics = true;

    switch (m_targetType)
    {
      case ElvaRo.Common.InternalEnums.Destination.FileImage:
        if (m_outputPath == null)
        {
          throw new Exception(tastd.anfys(15879));
        }

        // The bitmap has the chart's client width and height in pixels. EndDrawing saves it in a
        // format chosen from the path.
        m_bitmap = new Bitmap(m_settings.Chart.m_iClientSizeW, m_settings.Chart.m_iClientSizeH);
        m_graphics = Graphics.FromImage(m_bitmap);
        return;

      case ElvaRo.Common.InternalEnums.Destination.ClipboardEMF:
        throw new NotSupportedException(tastd.anfys(15906));

      case ElvaRo.Common.InternalEnums.Destination.FileEMF:
        if (m_outputPath == null)
        {
          throw new Exception(tastd.anfys(16308));
        }

        // For EMF this bitmap only supplies a reference device context; nothing is drawn on its
        // pixels.
        m_bitmap = new Bitmap(m_settings.Chart.m_iClientSizeW, m_settings.Chart.m_iClientSizeH);
        if (m_referenceGraphics != null)
        {
          m_referenceGraphics.ReleaseHdc();
          m_referenceGraphics.Dispose();
        }

        // Any earlier reference Graphics and metafile are released before new ones are made, so
        // repeated BeginDrawing calls do not keep stale handles.
        m_referenceGraphics = Graphics.FromImage(m_bitmap);
        if (m_metafile != null)
        {
          m_metafile.Dispose();
        }

        // EmfPlusDual records both EMF+ records and plain EMF records. Drawing then goes into the
        // metafile through a Graphics created from it.
        m_metafile = new Metafile(m_outputPath, m_referenceGraphics.GetHdc(), EmfType.EmfPlusDual);
        m_graphics = Graphics.FromImage(m_metafile);
        return;

      case ElvaRo.Common.InternalEnums.Destination.FileWMF:
        if (m_outputPath == null)
        {
          throw new Exception(tastd.anfys(16294));
        }

        m_bitmap = new Bitmap(m_settings.Chart.m_iClientSizeW, m_settings.Chart.m_iClientSizeH);
        if (m_referenceGraphics != null)
        {
          m_referenceGraphics.ReleaseHdc();
          m_referenceGraphics.Dispose();
        }

        m_referenceGraphics = Graphics.FromImage(m_bitmap);
        if (m_metafile != null)
        {
          m_metafile.Dispose();
        }

        // WMF output is produced in two steps. An EMF-only metafile is recorded into a new
        // temporary file, and EndDrawing converts that file to WMF at the output path.
        m_tempFilePath = Path.GetTempFileName();
        m_metafile = new Metafile(m_tempFilePath, m_referenceGraphics.GetHdc(), EmfType.EmfOnly);
        m_graphics = Graphics.FromImage(m_metafile);
        return;

      case ElvaRo.Common.InternalEnums.Destination.FileSVG:
        if (m_outputPath == null)
        {
          throw new Exception(tastd.anfys(16336));
        }

        // The SVG writer is sized from m_chart rather than from m_settings.Chart, and no Graphics
        // is created. DrawPrimitive and the text, border and bitmap-fill methods send their output
        // to the writer while the target is FileSVG.
        m_vectorWriter = new taslp(m_chart.m_iClientSizeW, m_chart.m_iClientSizeH);
        return;

      case ElvaRo.Common.InternalEnums.Destination.Form:
        // Form drawing reuses the active 2D view's bitmap and replaces it only when its size no
        // longer matches the client area, for example after a resize from 800×600 to 1024×600. Any
        // other view type leaves the switch without creating a Graphics.
        if (m_settings.Chart.m_activeView is View2D view)
        {
          // The view's resizing flag is read before the bitmap may be replaced and is written back
          // afterwards, so it keeps the value it had on entry.
          bool resizing = view.m_bResizing;
          if (view.m_bitmapForm == null
            || view.m_bitmapForm.Width != m_settings.Chart.m_iClientSizeW
            || view.m_bitmapForm.Height != m_settings.Chart.m_iClientSizeH)
          {
            if (view.m_bitmapForm != null)
            {
              view.m_bitmapForm.Dispose();
              view.m_bitmapForm = null;
            }

            view.m_bitmapForm = new Bitmap(m_settings.Chart.m_iClientSizeW, m_settings.Chart.m_iClientSizeH);
          }

          m_graphics = Graphics.FromImage(view.m_bitmapForm);
          view.m_bResizing = resizing;
          return;
        }

        break;

      case ElvaRo.Common.InternalEnums.Destination.Print:
        // Print draws on the Graphics supplied by the chart. Ownership is cleared so that neither
        // EndDrawing nor Dispose disposes it.
        m_graphics = m_settings.Chart.m_destinationGraphicsPrintGDI;
        m_ownsGraphics = false;
        return;

      default:
        // Restores the previous ownership flag, so the earlier state is kept for an unknown
        // target.
        m_ownsGraphics = ownedBefore;
        break;
    }
  }

  /// <summary>
  /// Finishes the session started by BeginDrawing. The owned Graphics is disposed first, which
  /// completes the pending drawing into the bitmap or metafile before they are saved or closed; the
  /// print Graphics and the enum's default target kind are skipped. Then each file target writes
  /// its output: SVG text, a closed EMF, a WMF converted from the temporary EMF, or the bitmap in
  /// an image format chosen from the path.
  /// </summary>
  public void EndDrawing()
  {
    if (m_graphics != null
      && m_targetType != ElvaRo.Common.InternalEnums.Destination.Print
      && m_targetType != default(ElvaRo.Common.InternalEnums.Destination)
      && m_ownsGraphics)
    {
      m_graphics.Dispose();
      m_graphics = null;
    }

    switch (m_targetType)
    {
      case ElvaRo.Common.InternalEnums.Destination.ClipboardEMF:
        throw new NotSupportedException(tastd.anfys(16373));

      case ElvaRo.Common.InternalEnums.Destination.FileSVG:
        {
          // The whole SVG document is built as one string and written in a single call.
          // File.CreateText overwrites any existing file at the path.
          string content = m_vectorWriter.WriteSVGString();
          using (StreamWriter writer = File.CreateText(m_outputPath))
          {
            writer.Write(content);
          }

          // Clearing the writer means a later clip or drawing call has no SVG sink until
          // BeginDrawing runs again.
          m_vectorWriter = null;
          return;
        }

      // In this branch the metafile is disposed before the reference device context is released;
      // the WMF branch releases the context first.
      case ElvaRo.Common.InternalEnums.Destination.FileEMF:
        if (m_metafile != null)
        {
          m_metafile.Dispose();
          m_metafile = null;
        }

        if (m_referenceGraphics != null)
        {
          m_referenceGraphics.ReleaseHdc();
          m_referenceGraphics.Dispose();
          m_referenceGraphics = null;
        }

        return;

      case ElvaRo.Common.InternalEnums.Destination.FileWMF:
        if (m_referenceGraphics != null)
        {
          m_referenceGraphics.ReleaseHdc();
          m_referenceGraphics.Dispose();
          m_referenceGraphics = null;
        }

        if (m_metafile != null)
        {
          m_metafile.Dispose();
          m_metafile = null;
        }

        // The temporary EMF is closed, by disposing the metafile, before it is converted. The
        // chart's window handle is passed to the conversion helper, and the temporary file is
        // removed afterwards.
        ElvaRo.RenderingEngines.Gdi.ClipboardMetafileHelper.EMFtoWMF(m_settings.Chart.Handle, m_tempFilePath, m_outputPath);
        ChartTools.TryDelete(m_tempFilePath);
        return;

      case ElvaRo.Common.InternalEnums.Destination.FileImage:
        // The format is chosen by substring tests on the whole path, not only on its extension.
        // Two strings select JPEG, then one string each selects GIF and BMP, and anything else is
        // saved as PNG. The first test that matches wins.
        if (m_outputPath.Contains(tastd.anfys(16197)) || m_outputPath.Contains(tastd.anfys(16194)))
        {
          m_bitmap.Save(m_outputPath, ImageFormat.Jpeg);
        }
        else if (m_outputPath.Contains(tastd.anfys(16200)))
        {
          m_bitmap.Save(m_outputPath, ImageFormat.Gif);
        }
        else if (m_outputPath.Contains(tastd.anfys(16245)))
        {
          m_bitmap.Save(m_outputPath, ImageFormat.Bmp);
        }
        else
        {
          m_bitmap.Save(m_outputPath, ImageFormat.Png);
        }

        // The bitmap is released right after saving; the next BeginDrawing creates a new one.
        m_bitmap.Dispose();
        m_bitmap = null;
        return;

      default:
        return;
    }
  }

  /// <summary>
  /// Draws and disposes each primitive in list order, so later entries paint over earlier ones.
  /// After the call the primitives have no brush or pen left.
  /// </summary>
  internal void DrawPrimitives(List<RenderPrimitive> primitives)
  {
    foreach (RenderPrimitive primitive in primitives)
    {
      DrawPrimitive(primitive, true);
    }
  }

  /// <summary>
  /// Adds the rectangle, truncated to whole pixels, to the include path. Nothing reaches the
  /// Graphics until ApplyClipPaths is called.
  /// </summary>
  internal void AddClipRegion(RectangleRD rect)
  {
    AddToPath(m_includeClipPath, rect);
  }

  /// <summary>
  /// Adds every region in the list to the include path. Figures from separate regions combine under
  /// the winding fill rule.
  /// </summary>
  internal void AddClipRegion(List<RenderPrimitive> regions)
  {
    foreach (RenderPrimitive region in regions)
    {
      AddToPath(m_includeClipPath, region);
    }
  }

  /// <summary>
  /// This adds to the include path instead of replacing it. DrawBarSeries calls ResetClipPaths
  /// first when it needs a fresh region.
  /// </summary>
  internal void SetClipRegion(RenderPrimitive region)
  {
    AddClipRegion(region);
  }

  internal void SetClipRegion(RectangleRD rect)
  {
    AddClipRegion(rect);
  }

  /// <summary>
  /// A null region is ignored; any other region is added according to its primitive kind.
  /// </summary>
  internal void AddClipRegion(RenderPrimitive region)
  {
    if (region == null)
    {
      return;
    }

    AddToPath(m_includeClipPath, region);
  }

  /// <summary>
  /// Disposes and recreates both paths with winding fill, so regions added earlier do not affect
  /// the next ApplyClipPaths. The clip already set on the Graphics or the writer is left as it is.
  /// </summary>
  internal void ResetClipPaths()
  {
    if (m_includeClipPath != null)
    {
      m_includeClipPath.Dispose();
    }

    if (m_excludeClipPath != null)
    {
      m_excludeClipPath.Dispose();
    }

    m_includeClipPath = new GraphicsPath(FillMode.Winding);
    m_excludeClipPath = new GraphicsPath(FillMode.Winding);
  }

  /// <summary>
  /// Combines the collected paths with the sink's current clip: the include path by intersection,
  /// then the exclude path by exclusion. A path with no points is skipped, so when both are empty
  /// the clip stays as it was. The Graphics takes precedence over the writer when both exist.
  /// </summary>
  internal void ApplyClipPaths()
  {
    if (m_graphics != null)
    {
      if (m_includeClipPath != null && 0 < m_includeClipPath.PointCount)
      {
        m_graphics.SetClip(m_includeClipPath, CombineMode.Intersect);
      }

      if (m_excludeClipPath != null && 0 < m_excludeClipPath.PointCount)
      {
        m_graphics.SetClip(m_excludeClipPath, CombineMode.Exclude);
      }
    }
    else if (m_vectorWriter != null)
    {
      if (m_includeClipPath != null && 0 < m_includeClipPath.PointCount)
      {
        m_vectorWriter.SetClip(m_includeClipPath, CombineMode.Intersect);
      }

      if (m_excludeClipPath != null && 0 < m_excludeClipPath.PointCount)
      {
        m_vectorWriter.SetClip(m_excludeClipPath, CombineMode.Exclude);
      }
    }
  }

  /// <summary>
  /// Adds a region to the exclude path; a null region is ignored.
  /// </summary>
  internal void AddExcludedRegion(RenderPrimitive region)
  {
    if (region == null)
    {
      return;
    }

    AddToPath(m_excludeClipPath, region);
  }

  /// <summary>
  /// Applies the stored rectangle again, which replaces any clip built from paths on the Graphics
  /// or the writer. For SVG the writer's exclude path is reset as well.
  /// </summary>
  internal void RestoreClipRect()
  {
    SetClipRect(m_clipRect);
    if (m_vectorWriter != null)
    {
      m_vectorWriter.ResetExcludePath();
    }
  }

  /// <summary>
  /// Casts each coordinate to int, which drops fractions toward zero: X 10.7 and Width 5.9 become
  /// 10 and 5. An empty rectangle adds nothing.
  /// </summary>
  private static void AddToPath(GraphicsPath path, RectangleRD rect)
  {
    if (rect.IsEmpty)
    {
      return;
    }

    System.Drawing.Rectangle bounds = new System.Drawing.Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
    path.AddRectangle(bounds);
  }

  /// <summary>
  /// Turns a primitive's geometry into path figures. A polygon needs at least three points,
  /// rectangles are read as pairs of corners, and triangles as groups of three points. Other kinds
  /// add nothing.
  /// </summary>
  private static void AddToPath(GraphicsPath path, RenderPrimitive region)
  {
    if (region == null)
    {
      return;
    }

    int count = region.Points.Count;
    switch (region.Kind)
    {
      case RenderPrimitive.PrimitiveKind.Polygon:
        if (3 <= count)
        {
          PointF[] polygon = new PointF[region.Points.Count];
          for (int i = 0; i < polygon.Length; i++)
          {
            polygon[i] = new PointF(region.Points[i].X, region.Points[i].Y);
          }

          path.AddPolygon(polygon);
        }

        break;

      case RenderPrimitive.PrimitiveKind.Rectangles:
        // Each pair of points gives two opposite corners in either order. The minimum and maximum
        // are taken on each axis so that width and height are never negative, and both are then
        // clamped to the coordinate bounds. Example: corners (50, -3e6) and (10, 20) give x from
        // 10 to 50 and y from -1e6 to 20.
        for (int i = 0; i < count; i += 2)
        {
          float minX, maxX, minY, maxY;
          if (region.Points[i + 1].X < region.Points[i].X)
          {
            minX = region.Points[i + 1].X;
            maxX = region.Points[i].X;
          }
          else
          {
            minX = region.Points[i].X;
            maxX = region.Points[i + 1].X;
          }

          if (minX < MinCoordinate)
          {
            minX = MinCoordinate;
          }

          if (MaxCoordinate < maxX)
          {
            maxX = MaxCoordinate;
          }

          if (region.Points[i + 1].Y < region.Points[i].Y)
          {
            minY = region.Points[i + 1].Y;
            maxY = region.Points[i].Y;
          }
          else
          {
            minY = region.Points[i].Y;
            maxY = region.Points[i + 1].Y;
          }

          if (minY < MinCoordinate)
          {
            minY = MinCoordinate;
          }

          if (MaxCoordinate < maxY)
          {
            maxY = MaxCoordinate;
          }

          path.AddRectangle(new RectangleF(minX, minY, maxX - minX, maxY - minY));
        }

        break;

      case RenderPrimitive.PrimitiveKind.Triangles:
        {
          // Points are read three at a time, so the point count must be a multiple of three. One
          // array is refilled for each triangle; AddPolygon copies the points into the path when
          // it is called.
          PointF[] triangle = new PointF[3];
          int index = 0;
          while (index < count)
          {
            for (int corner = 0; corner < 3; corner++)
            {
              triangle[corner] = new PointF(region.Points[index].X, region.Points[index].Y);
              index++;
            }

            path.AddPolygon(triangle);
          }

          break;
        }

      default:
        break;
    }
  }

  /// <summary>
  /// Draws one primitive according to its Kind. The Graphics is used for every target except
  /// FileSVG, and the writer is used only for FileSVG. A null primitive or one without points draws
  /// nothing. Exceptions raised while drawing are caught, and only the overflow and generic-error
  /// HResults are reported to the chart as an informational message. When dispose is true, the
  /// brush and pen are released even if drawing failed.
  /// </summary>
  internal void DrawPrimitive(RenderPrimitive primitive, bool dispose = true)
  {
    try
    {
      if (primitive != null && 0 < primitive.Points.Count)
      {
        // Both flags test the target kind as well as the sink, so a Graphics left over from
        // another target is not used while writing SVG.
        bool useGraphics = m_graphics != null && m_targetType != ElvaRo.Common.InternalEnums.Destination.FileSVG;
        bool useWriter = m_vectorWriter != null && m_targetType == ElvaRo.Common.InternalEnums.Destination.FileSVG;
        int count = primitive.Points.Count;

        switch (primitive.Kind)
        {
          case RenderPrimitive.PrimitiveKind.Bitmap:
            for (int i = 0; i < count; i++)
            {
              if (useGraphics)
              {
                // Bitmap markers: for each point a new transform is built that keeps only the
                // translation of the saved one, dropping any rotation or scale. It rotates by
                // -Thickness degrees, where Thickness holds the marker angle, and moves to the
                // point. The image is drawn centred there at ScaleX by ScaleY, and then the saved
                // transform is restored.
                Matrix saved = m_graphics.Transform;
                float offsetX = saved.OffsetX;
                float offsetY = saved.OffsetY;
                m_graphics.Transform = new Matrix();
                m_graphics.RotateTransform(-primitive.Thickness);
                m_graphics.TranslateTransform(primitive.Points[i].X + offsetX, primitive.Points[i].Y + offsetY, MatrixOrder.Append);
                m_graphics.DrawImage(primitive.Picture, -primitive.ScaleX / 2f, -primitive.ScaleY / 2f, primitive.ScaleX, primitive.ScaleY);
                m_graphics.Transform = saved;
              }
              else if (useWriter)
              {
                // The SVG path draws the bitmap at its own pixel size, without the ScaleX and
                // ScaleY scaling, and shifts it by half its width and height. These halves use
                // integer division, so a 15-pixel-wide image shifts by 7.
                Bitmap image = (Bitmap)primitive.Picture;
                Matrix saved = m_vectorWriter.Transform;
                float offsetX = saved.OffsetX;
                float offsetY = saved.OffsetY;
                m_vectorWriter.Transform = new Matrix();
                m_vectorWriter.RotateTransform(-primitive.Thickness);
                m_vectorWriter.TranslateTransform(
                  primitive.Points[i].X + offsetX - image.Width / 2,
                  primitive.Points[i].Y + offsetY - image.Height / 2,
                  MatrixOrder.Append);
                m_vectorWriter.DrawBitmap(image);
                m_vectorWriter.Transform = saved;
              }
            }

            break;

          case RenderPrimitive.PrimitiveKind.Points:
            {
              // Per-point colors are used only when there is exactly one color for each point. In
              // that case a single SolidBrush is recolored for each point instead of a new brush
              // being made per point. Otherwise every point uses FillBrush.
              bool perPointColors = primitive.Colors.Count == primitive.Points.Count;
              Brush brush = primitive.FillBrush;
              SolidBrush pointBrush = new SolidBrush(Color.Red);
              if (perPointColors)
              {
                brush = pointBrush;
              }

              for (int i = 0; i < count; i++)
              {
                if (perPointColors)
                {
                  pointBrush.Color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(primitive.Colors[i]);
                }

                // ScaleX and ScaleY are the ellipse's full width and height, and subtracting half
                // of each centres it on the point. Example: point (100, 40) with size 8×6 fills
                // the box that starts at (96, 37).
                float x = primitive.Points[i].X - primitive.ScaleX / 2f;
                float y = primitive.Points[i].Y - primitive.ScaleY / 2f;
                if (useGraphics)
                {
                  m_graphics.FillEllipse(brush, x, y, primitive.ScaleX, primitive.ScaleY);
                }
                else if (useWriter)
                {
                  m_vectorWriter.FillEllipse(brush, x, y, primitive.ScaleX, primitive.ScaleY);
                }
              }

              break;
            }

          case RenderPrimitive.PrimitiveKind.PointsColored:
            {
              // Needs at least one color for each point: the brush is created from the first color
              // and then recolored from Colors[i] before each point.
              SolidBrush pointBrush = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(primitive.Colors[0]));
              for (int i = 0; i < count; i++)
              {
                pointBrush.Color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(primitive.Colors[i]);
                float x = primitive.Points[i].X - primitive.ScaleX / 2f;
                float y = primitive.Points[i].Y - primitive.ScaleY / 2f;
                if (useGraphics)
                {
                  m_graphics.FillEllipse(pointBrush, x, y, primitive.ScaleX, primitive.ScaleY);
                }
                else if (useWriter)
                {
                  m_vectorWriter.FillEllipse(pointBrush, x, y, primitive.ScaleX, primitive.ScaleY);
                }
              }

              break;
            }

          case RenderPrimitive.PrimitiveKind.CustomColoredPoints:
            {
              // Each pair of points is one segment, colored from SecondaryColors at index
              // i*colorStep, where colorStep is the whole-number ratio of colors to points. With
              // 10 points and 10 colors the step is 1, and the five segments take colors 0, 2, 4,
              // 6 and 8, which is the color of each segment's start point. A segment whose start
              // index is past the end of the color list is skipped.
              int colorStep = primitive.SecondaryColors.Count / count;
              PointFloat[] points = primitive.Points.ToArray();
              int pointCount = points.Length;
              for (int i = 0; i < pointCount; i += 2)
              {
                if (i < primitive.SecondaryColors.Count)
                {
                  // The primitive's own pen is recolored, so after the loop it keeps the last
                  // segment's color.
                  primitive.StrokePen.Color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(primitive.SecondaryColors[i * colorStep]);
                  PointF start = new PointF(points[i].X, points[i].Y);
                  PointF end = new PointF(points[i + 1].X, points[i + 1].Y);
                  if (useGraphics)
                  {
                    m_graphics.DrawLine(primitive.StrokePen, start, end);
                  }
                  else if (useWriter)
                  {
                    m_vectorWriter.DrawLine(primitive.StrokePen, start, end);
                  }
                }
              }

              break;
            }

          case RenderPrimitive.PrimitiveKind.Lines:
            {
              // Points form consecutive segment pairs. When colors exist, the pen takes the color
              // of each segment's first point before the segment is drawn.
              bool hasColors = primitive.Colors.Count > 0;
              for (int i = 0; i < count; i += 2)
              {
                if (hasColors)
                {
                  primitive.StrokePen.Color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(primitive.Colors[i]);
                }

                PointF start = new PointF(primitive.Points[i].X, primitive.Points[i].Y);
                PointF end = new PointF(primitive.Points[i + 1].X, primitive.Points[i + 1].Y);
                if (useGraphics)
                {
                  m_graphics.DrawLine(primitive.StrokePen, start, end);
                }
                else if (useWriter)
                {
                  m_vectorWriter.DrawLine(primitive.StrokePen, start, end);
                }
              }

              break;
            }

          case RenderPrimitive.PrimitiveKind.LineStrip:
            // Long strips are split into chunks of up to 8000 points that start 7999 apart. Each
            // chunk therefore repeats the last point of the previous chunk, and the drawn line
            // stays connected. Example: 20000 points give chunks starting at 0, 7999 and 15998,
            // with 8000, 8000 and 4002 points. A strip of 2 to 8000 points is drawn in one call,
            // and a single point draws nothing.
            if (8000 < count)
            {
              PointFloat[] points = primitive.Points.ToArray();
              int pointCount = points.Length;
              for (int start = 0; start < pointCount; start += 7999)
              {
                int chunkLength = 8000;
                // The last chunk is shortened to the points that remain, so it never reads past
                // the end of the strip.
                if (primitive.Points.Count - start < 8000)
                {
                  chunkLength = primitive.Points.Count - start;
                }

                PointF[] chunk = new PointF[chunkLength];
                for (int i = 0; i < chunkLength; i++)
                {
                  chunk[i].X = points[i + start].X;
                  chunk[i].Y = points[i + start].Y;
                }

                if (useGraphics)
                {
                  m_graphics.DrawLines(primitive.StrokePen, chunk);
                }
                else if (useWriter)
                {
                  m_vectorWriter.DrawLines(primitive.StrokePen, chunk);
                }
              }
            }
            else if (2 <= count)
            {
              PointF[] line = new PointF[count];
              for (int i = 0; i < line.Length; i++)
              {
                line[i].X = primitive.Points[i].X;
                line[i].Y = primitive.Points[i].Y;
              }

              if (useGraphics)
              {
                m_graphics.DrawLines(primitive.StrokePen, line);
              }
              else if (useWriter)
              {
                m_vectorWriter.DrawLines(primitive.StrokePen, line);
              }
            }

            break;

          case RenderPrimitive.PrimitiveKind.Rectangles:
            for (int i = 0; i < count; i += 2)
            {
              // The stored points are the top-left and bottom-right corners. The rectangle starts
              // at the first corner and uses the absolute differences as its size. The
              // float.MaxValue test fails for infinite or NaN sizes, so such rectangles are
              // skipped.
              float width = Math.Abs(primitive.Points[i + 1].X - primitive.Points[i].X);
              float height = Math.Abs(primitive.Points[i + 1].Y - primitive.Points[i].Y);
              if (width <= float.MaxValue && height <= float.MaxValue)
              {
                RectangleF rect = new RectangleF(primitive.Points[i].X, primitive.Points[i].Y, width, height);
                if (0 < primitive.Colors.Count)
                {
                  // When colors are present, each rectangle is filled through a new SolidBrush in
                  // the color of its first corner, Colors[i].
                  Brush rectBrush = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(primitive.Colors[i]));
                  if (useGraphics)
                  {
                    m_graphics.FillRectangle(rectBrush, rect);
                  }
                  else if (useWriter)
                  {
                    m_vectorWriter.FillRectangle(rectBrush, rect);
                  }
                }
                else if (useGraphics)
                {
                  m_graphics.FillRectangle(primitive.FillBrush, rect);
                }
                else if (useWriter)
                {
                  m_vectorWriter.FillRectangle(primitive.FillBrush, rect);
                }
              }
            }

            break;

          case RenderPrimitive.PrimitiveKind.Triangles:
            {
              PointF[] triangle = new PointF[3];
              int index = 0;
              while (index < count)
              {
                for (int corner = 0; corner < 3; corner++)
                {
                  triangle[corner] = new PointF(primitive.Points[index].X, primitive.Points[index].Y);
                  index++;
                }

                // A colored triangle takes the color of its third vertex, at index-1, because the
                // corner loop has already moved index on by three.
                if (0 < primitive.Colors.Count)
                {
                  SolidBrush triangleBrush = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(primitive.Colors[index - 1]));
                  if (useGraphics)
                  {
                    m_graphics.FillPolygon(triangleBrush, triangle);
                  }
                  else if (useWriter)
                  {
                    m_vectorWriter.FillPolygon(triangleBrush, triangle);
                  }
                }
                else if (useGraphics)
                {
                  m_graphics.FillPolygon(primitive.FillBrush, triangle);
                }
                else if (useWriter)
                {
                  m_vectorWriter.FillPolygon(primitive.FillBrush, triangle);
                }
              }

              break;
            }

          case RenderPrimitive.PrimitiveKind.Polygon:
            if (useGraphics)
            {
              m_graphics.FillPolygon(primitive.FillBrush, ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<PointF>(primitive.Points));
            }
            else if (useWriter)
            {
              m_vectorWriter.FillPolygon(primitive.FillBrush, ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<PointF>(primitive.Points));
            }

            break;

          case RenderPrimitive.PrimitiveKind.PolygonListFixed:
            {
              // Index holds the number of vertices per polygon. For example, 12 points with Index
              // 4 give three quads copied from offsets 0, 4 and 8. The brush is replaced only when
              // the first vertex's color differs from the previous polygon's, so a run of equal
              // colors shares one SolidBrush.
              int polygonCount = primitive.Points.Count / primitive.Index;
              int start = 0;
              PointF[] polygon = new PointF[primitive.Index];
              PointF[] allPoints = ElvaRo.Common.InternalExtensions.InternalExtensions.ToArray<PointF>(primitive.Points);
              SolidBrush polygonBrush = null;
              Color brushColor = Color.Black;
              for (int i = 0; i < polygonCount; i++)
              {
                Array.Copy(allPoints, start, polygon, 0, primitive.Index);
                if (0 < primitive.Colors.Count)
                {
                  if (polygonBrush == null || brushColor != ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(primitive.Colors[start]))
                  {
                    brushColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(primitive.Colors[start]);
                    polygonBrush = new SolidBrush(brushColor);
                  }

                  if (useGraphics)
                  {
                    m_graphics.FillPolygon(polygonBrush, polygon);
                  }
                  else if (useWriter)
                  {
                    m_vectorWriter.FillPolygon(polygonBrush, polygon);
                  }
                }
                else if (useGraphics)
                {
                  m_graphics.FillPolygon(primitive.FillBrush, polygon);
                }
                else if (useWriter)
                {
                  m_vectorWriter.FillPolygon(primitive.FillBrush, polygon);
                }

                start += primitive.Index;
              }

              break;
            }

          default:
            break;
        }
      }
    }
    catch (Exception ex)
    {
      // GetHRForException maps the exception to its HResult, and comparing it with the two
      // constants decides whether the chart is told about the failure.
      int hResult = Marshal.GetHRForException(ex);
      if (hResult == OverflowHResult || hResult == GenericErrorHResult)
      {
        m_chart.HandleChartMessage(MessageSeverity.Information, MessageType.DrawingOfImageFailed, this, tastd.anfys(15542), ex.StackTrace, false, ex);
      }
    }

    // Disposal happens outside the try block, so it also runs after a failed draw.
    if (dispose)
    {
      DisposePrimitive(primitive);
    }
  }

  /// <summary>
  /// Disposes the primitive's brush and pen and sets both to null; the points and colors are left
  /// as they are. Calling it again on the same primitive does nothing, because both fields are
  /// already null.
  /// </summary>
  public static void DisposePrimitive(RenderPrimitive primitive)
  {
    if (primitive != null)
    {
      if (primitive.FillBrush != null)
      {
        primitive.FillBrush.Dispose();
        primitive.FillBrush = null;
      }

      if (primitive.StrokePen != null)
      {
        primitive.StrokePen.Dispose();
        primitive.StrokePen = null;
      }
    }
  }

  /// <summary>
  /// Public wrapper that lets callers release a primitive they chose not to draw.
  /// </summary>
  public void ReleasePrimitive(RenderPrimitive primitive)
  {
    DisposePrimitive(primitive);
  }

  /// <summary>
  /// Round caps and joins give smooth line ends. Otherwise flat caps with clipped miter joins are
  /// used, which keep sharp corners but cut off very long spikes.
  /// </summary>
  private static void ApplyCaps(Pen pen, bool round)
  {
    if (round)
    {
      pen.EndCap = LineCap.Round;
      pen.StartCap = LineCap.Round;
      pen.LineJoin = LineJoin.Round;
    }
    else
    {
      pen.EndCap = LineCap.Flat;
      pen.StartCap = LineCap.Flat;
      pen.LineJoin = LineJoin.MiterClipped;
    }
  }

  /// <summary>
  /// Sets the dash lengths for a chart line pattern. GDI+ multiplies each DashPattern entry by the
  /// pen width, so with width 2 and scale 3 the Dash pattern {6, 6} draws 12-pixel dashes and
  /// 12-pixel gaps. Dot uses the width itself as the dash length, so its dot grows with the square
  /// of the width. Assigning DashPattern switches the pen to a custom dash style, and an unlisted
  /// pattern leaves the pen unchanged.
  /// </summary>
  private static void ApplyLinePattern(Pen pen, LinePattern pattern, float width, int scale)
  {
    switch (pattern)
    {
      case LinePattern.Solid:
        pen.DashStyle = DashStyle.Solid;
        break;
      case LinePattern.Dash:
        pen.DashPattern = new float[] { scale * 2, scale * 2 };
        break;
      case LinePattern.DashDot:
        pen.DashPattern = new float[] { scale * 2, scale, scale, scale };
        break;
      case LinePattern.Dot:
        pen.DashPattern = new float[] { width, width * scale };
        break;
      case LinePattern.SmallDot:
        pen.DashPattern = new float[] { scale, scale };
        break;
      default:
        break;
    }
  }

  /// <summary>
  /// Same mapping for the LinePattern enum from the rendering definitions, used by the CreateLine
  /// overloads that take an explicit width and ARGB color.
  /// </summary>
  private static void ApplyLinePattern(Pen pen, global::ElvaRo.RenderingDefinitions.LinePattern pattern, float width, int scale)
  {
    switch (pattern)
    {
      case global::ElvaRo.RenderingDefinitions.LinePattern.Solid:
        pen.DashStyle = DashStyle.Solid;
        break;
      case global::ElvaRo.RenderingDefinitions.LinePattern.Dash:
        pen.DashPattern = new float[] { scale * 2, scale * 2 };
        break;
      case global::ElvaRo.RenderingDefinitions.LinePattern.DashDot:
        pen.DashPattern = new float[] { scale * 2, scale, scale, scale };
        break;
      case global::ElvaRo.RenderingDefinitions.LinePattern.Dot:
        pen.DashPattern = new float[] { width, width * scale };
        break;
      case global::ElvaRo.RenderingDefinitions.LinePattern.SmallDot:
        pen.DashPattern = new float[] { scale, scale };
        break;
      default:
        break;
    }
  }

  /// <summary>
  /// Builds a line primitive, not yet drawn, with its own pen made from the style's color, width
  /// and pattern. Fewer than two points gives null. asStrip selects the LineStrip kind; false
  /// selects Triangles.
  /// </summary>
  public RenderPrimitive CreateLine(PointFloat[] points, bool asStrip, LineStyle style, bool roundCaps)
  {
    if (points == null || points.Length < 2)
    {
      return null;
    }

    RenderPrimitive line = new RenderPrimitive(asStrip ? RenderPrimitive.PrimitiveKind.LineStrip : RenderPrimitive.PrimitiveKind.Triangles);
    line.StrokePen = new Pen(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(style.m_color));
    line.StrokePen.Width = (float)style.m_dWidth;
    // Custom is set before the pattern is applied. The Solid pattern then replaces it, and a dash
    // pattern keeps it.
    line.StrokePen.DashStyle = DashStyle.Custom;
    ApplyCaps(line.StrokePen, roundCaps);
    ApplyLinePattern(line.StrokePen, style.m_enumPattern, (float)style.m_dWidth, style.m_iPatternScale);

    line.AddPoints(points);
    return line;
  }

  /// <summary>
  /// Works like the style-based overload but takes an explicit width, pattern and ARGB color.
  /// roundCaps chooses between round and flat caps.
  /// </summary>
  public RenderPrimitive CreateLine(PointFloat[] points, bool asStrip, float width, global::ElvaRo.RenderingDefinitions.LinePattern pattern, int patternScale, global::ElvaRo.RenderingDefinitions.LineAntialias capStyle, int argb, global::ElvaRo.RenderingDefinitions.LineJointMitering joinStyle, bool smoothCaps, bool roundCaps)
  {
    if (points == null || points.Length < 2)
    {
      return null;
    }

    RenderPrimitive line = new RenderPrimitive(asStrip ? RenderPrimitive.PrimitiveKind.LineStrip : RenderPrimitive.PrimitiveKind.Triangles);
    line.StrokePen = new Pen(Color.FromArgb(argb));
    line.StrokePen.Width = width;
    line.StrokePen.DashStyle = DashStyle.Custom;
    ApplyCaps(line.StrokePen, roundCaps);
    ApplyLinePattern(line.StrokePen, pattern, width, patternScale);

    line.AddPoints(points);
    return line;
  }

  /// <summary>
  /// Fills the ref argument with a line whose segments are colored individually. The kind becomes
  /// CustomColoredPoints, every ARGB value in colors becomes a SecondaryColors entry, and those
  /// colors are passed along with the points. smoothCaps chooses the caps here. With fewer than two
  /// points the ref argument keeps its previous value.
  /// </summary>
  internal void CreateLine(PointFloat[] points, bool asStrip, float width, global::ElvaRo.RenderingDefinitions.LinePattern pattern, int patternScale, global::ElvaRo.RenderingDefinitions.LineAntialias capStyle, int argb, global::ElvaRo.RenderingDefinitions.LineJointMitering joinStyle, bool smoothCaps, bool roundCaps, int[] colors, ref RenderPrimitive line)
  {
    if (points == null || points.Length < 2)
    {
      return;
    }

    line = new RenderPrimitive(asStrip ? RenderPrimitive.PrimitiveKind.LineStrip : RenderPrimitive.PrimitiveKind.Triangles);
    line.StrokePen.Width = width;
    line.StrokePen.DashStyle = DashStyle.Custom;
    ApplyCaps(line.StrokePen, smoothCaps);
    ApplyLinePattern(line.StrokePen, pattern, width, patternScale);

    int colorCount = colors.Length;
    line.Kind = RenderPrimitive.PrimitiveKind.CustomColoredPoints;
    line.SecondaryColors = new List<ColorRD>(colorCount);
    for (int i = 0; i < colorCount; i++)
    {
      line.SecondaryColors.Add(ColorRD.FromArgb(colors[i]));
    }

    line.AddPoints(points, line.SecondaryColors);
  }

  /// <summary>
  /// With a non-empty colors array this builds a CustomColoredPoints primitive whose segments take
  /// their colors from the array. With no colors it sets a pen in the style's color. The primitive
  /// is returned only when SecondaryColors was filled, so the no-colors case returns null.
  /// </summary>
  internal RenderPrimitive CreateColoredLine(PointFloat[] points, bool asStrip, LineStyle style, bool roundCaps, int[] colors)
  {
    if (points == null || points.Length < 2)
    {
      return null;
    }

    RenderPrimitive line = new RenderPrimitive(asStrip ? RenderPrimitive.PrimitiveKind.LineStrip : RenderPrimitive.PrimitiveKind.Triangles);
    line.StrokePen.Width = (float)style.m_dWidth;
    line.StrokePen.DashStyle = DashStyle.Custom;
    ApplyCaps(line.StrokePen, roundCaps);
    ApplyLinePattern(line.StrokePen, style.m_enumPattern, (float)style.m_dWidth, style.m_iPatternScale);

    if (colors != null && colors.Length != 0)
    {
      int colorCount = colors.Length;
      line.Kind = RenderPrimitive.PrimitiveKind.CustomColoredPoints;
      line.SecondaryColors = new List<ColorRD>(colorCount);
      for (int i = 0; i < colorCount; i++)
      {
        line.SecondaryColors.Add(ColorRD.FromArgb(colors[i]));
      }
    }
    else
    {
      line.StrokePen = new Pen(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(style.m_color));
    }

    if (line.SecondaryColors != null)
    {
      line.AddPoints(points, line.SecondaryColors);
      return line;
    }

    return null;
  }

  /// <summary>
  /// Clears every sink that exists with the ARGB color, both of them when both are present.
  /// </summary>
  internal void Clear(int argb)
  {
    if (m_graphics != null)
    {
      m_graphics.Clear(Color.FromArgb(argb));
    }

    if (m_vectorWriter != null)
    {
      m_vectorWriter.Clear(Color.FromArgb(argb));
    }
  }

  /// <summary>
  /// Adapter for callers that receive the result through a DrawData reference; the gradient angle
  /// is fixed at 0.
  /// </summary>
  internal void CreateRectangle(RectangleRD rect, double angle, ColorRD color1, ColorRD color2, ref global::ElvaRo.RenderingEngine.DrawData result)
  {
    result = CreateRectangle(rect, angle, color1, color2, 0d);
  }

  /// <summary>
  /// Builds a filled rectangle primitive, or returns null when the width or height is zero or
  /// negative. The angle is reduced modulo 360. A multiple of 360, including negative ones such as
  /// -360, gives an axis-aligned Rectangles primitive with two corners; any other angle gives a
  /// four-point Polygon rotated about the rectangle's centre. Different colors give a two-stop
  /// linear gradient, and equal colors give a solid brush.
  /// </summary>
  internal RenderPrimitive CreateRectangle(RectangleRD rect, double angle, ColorRD color1, ColorRD color2, double gradientAngle)
  {
    if (rect.Width <= 0f || rect.Height <= 0f)
    {
      return null;
    }

    RenderPrimitive fill = new RenderPrimitive(RenderPrimitive.PrimitiveKind.Polygon);
    fill.StrokePen = null;
    angle %= 360d;
    PointFloat[] corners;

    if (angle % 360d == 0d)
    {
      corners = new PointFloat[2];
      fill.Kind = RenderPrimitive.PrimitiveKind.Rectangles;
      corners[0] = new PointFloat(rect.X, rect.Y);
      corners[1] = new PointFloat(rect.Right, rect.Bottom);
      if (color1 != color2)
      {
        // The axis-aligned gradient spans the rectangle at -gradientAngle degrees, and the
        // ColorBlend pins color1 to the start and color2 to the end.
        LinearGradientBrush gradient = new LinearGradientBrush(
          ElvaRo.Common.InternalExtensions.InternalExtensions.ToRectangle(new RectangleRD(rect.X, rect.Y, rect.Width, rect.Height)),
          ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(color1),
          ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(color2),
          -(float)gradientAngle);
        ColorBlend blend = new ColorBlend(2);
        blend.Colors = new Color[] { ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(color1), ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(color2) };
        blend.Positions = new float[] { 0f, 1f };
        gradient.InterpolationColors = blend;
        fill.FillBrush = gradient;
      }
      else
      {
        fill.FillBrush = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(color1));
      }
    }
    else
    {
      // The corners are built around the origin, rotated by the negated angle in radians, and then
      // moved to the rectangle's centre, so the rotation happens about the centre. Example: a 10×4
      // rectangle at (0, 0) has centre (5, 2) and unrotated corners from (-5, -2) to (5, 2).
      corners = new PointFloat[4];
      float left = -rect.Width / 2f;
      float top = -rect.Height / 2f;
      float right = rect.Width / 2f;
      float bottom = rect.Height / 2f;
      angle = -MathRoutines.DegreesAsRadians(angle);
      corners[0] = MathRoutines.Rotate(new PointFloat(left, top), angle);
      corners[1] = MathRoutines.Rotate(new PointFloat(right, top), angle);
      corners[2] = MathRoutines.Rotate(new PointFloat(right, bottom), angle);
      corners[3] = MathRoutines.Rotate(new PointFloat(left, bottom), angle);
      float centerX = rect.Left + rect.Width / 2f;
      float centerY = rect.Top + rect.Height / 2f;
      for (int i = 0; i < 4; i++)
      {
        corners[i].X += centerX;
        corners[i].Y += centerY;
      }

      if (color1 != color2)
      {
        // The gradient brush needs an axis-aligned box, so it spans the bounding box of the four
        // rotated corners. Its angle converts the negated radians back to degrees, which gives
        // -angle degrees.
        float minX = Math.Min(corners[0].X, corners[1].X);
        minX = Math.Min(minX, corners[2].X);
        minX = Math.Min(minX, corners[3].X);
        float boundsWidth = Math.Max(Math.Max(Math.Max(corners[0].X, corners[1].X), corners[2].X), corners[3].X) - minX;
        float minY = Math.Min(corners[0].Y, corners[1].Y);
        minY = Math.Min(minY, corners[2].Y);
        minY = Math.Min(minY, corners[3].Y);
        float boundsHeight = Math.Max(Math.Max(Math.Max(corners[0].Y, corners[1].Y), corners[2].Y), corners[3].Y) - minY;
        RectangleF bounds = new RectangleF(minX, minY, boundsWidth, boundsHeight);
        float brushAngle = (float)MathRoutines.RadiansAsDegrees(angle);
        LinearGradientBrush gradient = new LinearGradientBrush(bounds, ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(color1), ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(color2), brushAngle);
        ColorBlend blend = new ColorBlend(2);
        blend.Colors = new Color[] { ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(color1), ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(color2) };
        blend.Positions = new float[] { 0f, 1f };
        gradient.InterpolationColors = blend;
        fill.FillBrush = gradient;
      }
      else
      {
        fill.FillBrush = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(color1));
      }
    }

    fill.AddPoints(corners);
    return fill;
  }

  /// <summary>
  /// Places a width×height rectangle relative to position using origin fractions, with X measured
  /// from the left and Y inverted. Example: origin (0, 0), position (100, 50) and size 10×4 give
  /// shiftX 5 and shiftY -2, so the rectangle is (100, 46, 10, 4) and its bottom-left corner sits
  /// on the position. The angle is also used as the gradient angle.
  /// </summary>
  internal RenderPrimitive CreateRectangle(PointFloat origin, PointFloat position, float width, float height, float angle, ColorRD color1, ColorRD color2)
  {
    float shiftX = (0.5f - origin.X) * width;
    float shiftY = (origin.Y - 0.5f) * height;
    float left = -width / 2f + shiftX;
    float top = -height / 2f + shiftY;
    return CreateRectangle(new RectangleRD(left + position.X, top + position.Y, width, height), angle, color1, color2, angle);
  }

  /// <summary>
  /// Draws each batch item rotated about its location, with the item's alignment applied. The
  /// unrotated text box from MeasureText is rotated to find its bounding box. Near alignment shifts
  /// by the negative maximum so the box ends at the location, Far shifts by the negative minimum so
  /// it starts there, and any other value keeps the box centred. Each item gets a new SolidBrush.
  /// </summary>
  internal void DrawTexts(IEnumerable<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> texts)
  {
    if (texts == null)
    {
      return;
    }

    foreach (global::ElvaRo.RenderingDefinitions.BatchTextDrawItem text in texts)
    {
      Brush brush = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(text.m_color));
      RectangleRD textBounds = MeasureText(text.m_strText, text.m_font);
      float width = textBounds.Width;
      float height = textBounds.Height;
      // The text angle is in degrees. It is converted to radians only for the corner rotation, and
      // the sinks later receive the negated degrees.
      double angle = MathRoutines.DegreesAsRadians(text.m_dAngle);
      ChartPointFloat[] corners = new ChartPointFloat[]
      {
        MathRoutines.Rotate(new ChartPointFloat(-width / 2f, -height / 2f), angle),
        MathRoutines.Rotate(new ChartPointFloat(width / 2f, -height / 2f), angle),
        MathRoutines.Rotate(new ChartPointFloat(width / 2f, height / 2f), angle),
        MathRoutines.Rotate(new ChartPointFloat(-width / 2f, height / 2f), angle)
      };

      // The limits start from opposite extremes, so the first corner sets all four of them.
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

      float shiftX = 0f;
      float shiftY = 0f;
      if (text.m_enumHorizontalAlign == global::ElvaRo.RenderingDefinitions.Alignment.Near)
      {
        shiftX = -maxX;
      }
      else if (text.m_enumHorizontalAlign == global::ElvaRo.RenderingDefinitions.Alignment.Far)
      {
        shiftX = -minX;
      }

      if (text.m_enumVerticalAlign == global::ElvaRo.RenderingDefinitions.Alignment.Near)
      {
        shiftY = -maxY;
      }
      else if (text.m_enumVerticalAlign == global::ElvaRo.RenderingDefinitions.Alignment.Far)
      {
        shiftY = -minY;
      }

      global::ElvaRo.RenderingDefinitions.SharedFont font = text.m_font;
      // The SVG branch resets the writer's transform before rotating, while the Graphics branch
      // rotates on top of the existing transform. Both restore the saved transform afterwards.
      if (m_targetType == ElvaRo.Common.InternalEnums.Destination.FileSVG)
      {
        Matrix saved = m_vectorWriter.Transform;
        m_vectorWriter.ResetTransform();
        m_vectorWriter.RotateTransform((float)(-text.m_dAngle));
        m_vectorWriter.TranslateTransform(text.m_pnLocation.X + shiftX, text.m_pnLocation.Y + shiftY, MatrixOrder.Append);
        global::ElvaRo.RenderingDefinitions.SharedFont scaledFont = font;
        // For SVG the font size is multiplied by the vertical DPI factor when that factor is not
        // 1; for example, 10 pt at a factor of 1.5 becomes 15 pt.
        if (DpiHelper.DpiFactorReal.Y != 1f)
        {
          scaledFont = new global::ElvaRo.RenderingDefinitions.SharedFont(font, font.Size * DpiHelper.DpiFactorReal.Y);
        }

        Font gdiFont = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSystemDrawingFont(scaledFont);
        // The ascent in pixels is the family's cell ascent as a fraction of its line spacing,
        // multiplied by the font's line height at the system's vertical DPI and divided by the DPI
        // factor. It is added to the text's y position for the writer only.
        float ascent = gdiFont.FontFamily.GetCellAscent(gdiFont.Style) * gdiFont.GetHeight(DpiHelper.SystemDPIReal.Y)
          / gdiFont.FontFamily.GetLineSpacing(gdiFont.Style) / DpiHelper.DpiFactorReal.Y;
        // Uses the same typographic format with trailing spaces as MeasureText, so the drawn text
        // matches the measured box used to position it.
        StringFormat format = StringFormat.GenericTypographic;
        format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
        m_vectorWriter.DrawString(text.m_strText, gdiFont, brush, new PointF(-width / 2f, -height / 2f + ascent), format);
        m_vectorWriter.Transform = saved;
        if (gdiFont != null)
        {
          gdiFont.Dispose();
        }
      }
      else
      {
        Matrix saved = m_graphics.Transform;
        m_graphics.RotateTransform((float)(-text.m_dAngle));
        m_graphics.TranslateTransform(text.m_pnLocation.X + shiftX, text.m_pnLocation.Y + shiftY, MatrixOrder.Append);
        StringFormat format = StringFormat.GenericTypographic;
        format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
        m_graphics.DrawString(text.m_strText, ElvaRo.Common.InternalExtensions.InternalExtensions.ToSystemDrawingFont(font), brush, new PointF(-width / 2f, -height / 2f), format);
        m_graphics.Transform = saved;
      }
    }
  }

  internal RectangleRD GetClipRect()
  {
    return m_clipRect;
  }

  /// <summary>
  /// Stores the rectangle and makes it the sink's whole clip: SetClip with a rectangle replaces any
  /// earlier clip, including one built from paths. An empty rectangle instead clears the stored
  /// paths and resets the clip, so nothing is clipped. The Graphics is used when present, otherwise
  /// the writer.
  /// </summary>
  internal void SetClipRect(RectangleRD rect)
  {
    m_clipRect = rect;
    if (m_graphics != null)
    {
      if (m_clipRect.IsEmpty)
      {
        ResetClipPaths();
        // ApplyClipPaths runs right after the reset, finds both paths empty, and so changes
        // nothing before ResetClip.
        ApplyClipPaths();
        m_graphics.ResetClip();
        return;
      }

      m_graphics.SetClip(new RectangleF(m_clipRect.X, m_clipRect.Y, m_clipRect.Width, m_clipRect.Height));
      return;
    }

    if (m_vectorWriter != null)
    {
      if (m_clipRect.IsEmpty)
      {
        ResetClipPaths();
        ApplyClipPaths();
        m_vectorWriter.ResetClip();
        return;
      }

      m_vectorWriter.SetClip(new RectangleF(m_clipRect.X, m_clipRect.Y, m_clipRect.Width, m_clipRect.Height));
    }
  }

  /// <summary>
  /// Draws a solid, unrotated rectangle at once. A degenerate rectangle gives a null primitive,
  /// which DrawPrimitive ignores.
  /// </summary>
  internal void FillRectangle(RectangleRD rect, ColorRD color)
  {
    DrawPrimitive(CreateRectangle(rect, 0d, color, color, 0d), true);
  }

  /// <summary>
  /// Draws a rectangular frame borderWidth thick as eight triangles, rotated by -angle degrees
  /// about the rectangle's centre. An Inner border is inset from the rectangle, and an Outer border
  /// grows outward. Any other border type, or a width of 0 or less, returns before drawing.
  /// </summary>
  internal RectangleRD DrawBorder(RectangleRD rect, PointFloat origin, double angle, BorderType borderType, float borderWidth, ColorRD color, ColorRD secondaryColor)
  {
    RectangleRD result = RectangleRD.Empty;
    // Without a sink there is nowhere to draw, so the method returns at once.
    if (m_graphics == null && m_vectorWriter == null)
    {
      return result;
    }

    float width = rect.Width;
    float height = rect.Height;
    PointF center = new PointF(rect.X + width / 2f, rect.Y + height / 2f);
    PointF pivot = new PointF(center.X, center.Y);
    int cornerCount = 4;
    PointF[] corners = new PointF[cornerCount];
    // The corner offsets are relative to the rectangle's centre, which becomes the rotation pivot.
    // A non-centred origin, or an angle that is not a multiple of 90, uses the origin fractions:
    // origin (0, 0) with size 10×6 gives (0, 0), (10, 0), (10, 6) and (0, 6), so the shape's
    // origin point lands on the centre. A centred origin at a right angle uses plus and minus half
    // sizes, which the first formula would also give.
    if (origin.X != 0.5f || origin.Y != 0.5f || angle % 90d != 0d)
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

    PointF[] outer = null;
    PointF[] inner = null;
    // Each corner is moved inward or outward by borderWidth along both axes. With width 2, the
    // top-left corner (-5, -3) becomes (-3, -1) inside or (-7, -5) outside.
    if (borderType == BorderType.Inner && borderWidth > 0f)
    {
      inner = new PointF[cornerCount];
      inner[0].X = corners[0].X + borderWidth;
      inner[0].Y = corners[0].Y + borderWidth;
      inner[1].X = corners[1].X - borderWidth;
      inner[1].Y = corners[1].Y + borderWidth;
      inner[2].X = corners[2].X - borderWidth;
      inner[2].Y = corners[2].Y - borderWidth;
      inner[3].X = corners[3].X + borderWidth;
      inner[3].Y = corners[3].Y - borderWidth;
    }
    else if (borderType == BorderType.Outer && borderWidth > 0f)
    {
      outer = new PointF[cornerCount];
      outer[0].X = corners[0].X - borderWidth;
      outer[0].Y = corners[0].Y - borderWidth;
      outer[1].X = corners[1].X + borderWidth;
      outer[1].Y = corners[1].Y - borderWidth;
      outer[2].X = corners[2].X + borderWidth;
      outer[2].Y = corners[2].Y + borderWidth;
      outer[3].X = corners[3].X - borderWidth;
      outer[3].Y = corners[3].Y + borderWidth;
    }

    // Only one of outer and inner is ever set, so the count is either 0 or 8 triangles, that is, 0
    // or 24 vertices.
    int triangleCount = 0;
    if (outer != null)
    {
      triangleCount += 8;
    }

    if (inner != null)
    {
      triangleCount += 8;
    }

    PointFloat[] vertices = new PointFloat[triangleCount * 3];
    PointF[] innerEdge;
    PointF[] outerEdge = null;
    if (borderType == BorderType.Inner && borderWidth > 0f)
    {
      innerEdge = inner;
      outerEdge = corners;
    }
    else if (borderType == BorderType.Outer)
    {
      innerEdge = corners;
      outerEdge = outer;
    }
    else
    {
      innerEdge = corners;
    }

    if (outerEdge != null)
    {
      // Two triangles per side between the outer and inner edges, in the order top, right, bottom,
      // left. The 24 points fill the vertex array exactly.
      PointF[] sequence = new PointF[]
      {
        outerEdge[0], innerEdge[1], innerEdge[0],
        outerEdge[0], outerEdge[1], innerEdge[1],
        innerEdge[1], outerEdge[1], innerEdge[2],
        outerEdge[1], outerEdge[2], innerEdge[2],
        outerEdge[2], innerEdge[3], innerEdge[2],
        outerEdge[2], outerEdge[3], innerEdge[3],
        outerEdge[0], innerEdge[0], outerEdge[3],
        innerEdge[0], innerEdge[3], outerEdge[3]
      };

      for (int i = 0; i < sequence.Length; i++)
      {
        vertices[i].X = sequence[i].X;
        vertices[i].Y = sequence[i].Y;
      }
    }

    if (vertices.Length == 0)
    {
      return result;
    }

    // The frame is rotated by -angle, moved to the pivot on top of the current transform and drawn
    // as one triangles primitive; then the saved transform is restored.
    if (m_targetType == ElvaRo.Common.InternalEnums.Destination.FileSVG)
    {
      Matrix saved = m_vectorWriter.Transform;
      m_vectorWriter.RotateTransform((float)(-angle));
      m_vectorWriter.TranslateTransform(pivot.X, pivot.Y, MatrixOrder.Append);
      DrawPrimitive(CreateTriangles(vertices, color, true), true);
      m_vectorWriter.Transform = saved;
    }
    else
    {
      Matrix saved = m_graphics.Transform;
      m_graphics.RotateTransform((float)(-angle));
      m_graphics.TranslateTransform(pivot.X, pivot.Y, MatrixOrder.Append);
      DrawPrimitive(CreateTriangles(vertices, color, true), true);
      m_graphics.Transform = saved;
    }

    return result;
  }

  /// <summary>
  /// Two-point form (top-left, bottom-right) read by the Rectangles kind in DrawPrimitive and
  /// AddToPath.
  /// </summary>
  private static PointFloat[] RectangleCorners(RectangleRD rect)
  {
    return new PointFloat[] { new PointFloat(rect.Left, rect.Top), new PointFloat(rect.Right, rect.Bottom) };
  }

  /// <summary>
  /// Turns marker positions and a marker style into one primitive whose kind depends on the shape.
  /// Circles become ellipses or triangles, rectangles become rectangles or fixed-size polygons,
  /// triangles become triangles, crosses and flags become triangulated lists, hollow shapes become
  /// line pairs, and bitmap markers become a bitmap primitive. Per-point ARGB colors can replace
  /// the fill color or the border color when coloringTarget selects one and the array is not empty.
  /// </summary>
  internal RenderPrimitive CreatePoints(PointFloat[] points, global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData style, PointColoringTarget coloringTarget = PointColoringTarget.Off, int[] pointColors = null)
  {
    RenderPrimitive shapes = new RenderPrimitive(RenderPrimitive.PrimitiveKind.Points);
    shapes.FillBrush = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(style.m_color1));
    SingleItemArrayConverter<ColorRD> fillColors = (SingleItemArrayConverter<ColorRD>)style.m_color1;
    SingleItemArrayConverter<ColorRD> borderColors = (SingleItemArrayConverter<ColorRD>)style.m_colorBorder;
    bool hollowShape = false;
    // Per-point colors are used only when coloringTarget differs from the enum's default value and
    // the color array is not empty.
    bool usePointColors = coloringTarget != default(PointColoringTarget) && pointColors != null && pointColors.Length != 0;

    if (usePointColors)
    {
      ColorRD[] colors = new ColorRD[pointColors.Length];
      // Converts the ARGB values in parallel; each index is written by exactly one iteration.
      Parallel.For(0, pointColors.Length, ElvaRo.SM.DefaultParallelOptions, i => colors[i] = ColorRD.FromArgb(pointColors[i]));
      if (coloringTarget == PointColoringTarget.Color1)
      {
        fillColors = (SingleItemArrayConverter<ColorRD>)colors;
      }
      else if (coloringTarget == PointColoringTarget.BorderColor)
      {
        borderColors = (SingleItemArrayConverter<ColorRD>)colors;
      }
    }

    if (style.m_enumShape == Shape.Circle)
    {
      float borderWidth = (float)style.m_dBorderWidth;
      // Without a border a circle stays a Points primitive, drawn as ellipses of the style's width
      // and height with the fill colors attached.
      if (borderWidth <= 0f)
      {
        shapes.ScaleX = (float)style.m_dWidth;
        shapes.ScaleY = (float)style.m_dHeight;
        shapes.AddPoints(points, (ColorRD[])fillColors);
      }
      else
      {
        shapes.Kind = RenderPrimitive.PrimitiveKind.Triangles;
        int pointCount = points.Length;
        PointFloat[] centers = new PointFloat[pointCount];
        for (int i = 0; i < pointCount; i++)
        {
          centers[i] = new PointFloat(points[i].X, points[i].Y);
        }

        ColorRD firstColor = fillColors[0];
        SharpDX.Vector2[] outline;
        // With a border the marker becomes triangles. The border ring comes from
        // TriangulateSector, and the fill from TriangulateCircleList, which takes the outline
        // produced by TriangulateSector. Fill triangles are added after the border triangles, so
        // they are drawn on top.
        PointFloat[] borderVertices = ElvaRo.RenderingEngine.Tools.TriangulateSector(centers, (float)style.m_dWidth, (float)style.m_dHeight, (float)style.m_dAngle, firstColor.ToArgb(), borderWidth, out outline);
        int vertexCount = borderVertices.Length;
        PointFloat[] triangle = new PointFloat[3];
        // The triangles are split evenly among the points, so the color changes every
        // trianglesPerPoint triangles. Example: 2 points and 96 border vertices give 32 triangles,
        // 16 per point; triangles 0–15 take borderColors[0] and triangles 16–31 take
        // borderColors[1].
        int trianglesPerPoint = vertexCount / pointCount / 3;
        ColorRD[] triangleColors = new ColorRD[3];
        for (int t = 0; t < vertexCount / 3; t++)
        {
          if (t % trianglesPerPoint == 0)
          {
            triangleColors[0] = triangleColors[1] = triangleColors[2] = borderColors[t / trianglesPerPoint];
          }

          for (int k = 0; k < 3; k++)
          {
            triangle[k].X = borderVertices[t * 3 + k].X;
            triangle[k].Y = borderVertices[t * 3 + k].Y;
          }

          // One triangle is added at a time, with the same color on all three vertices, because
          // DrawPrimitive colors a triangle by its third vertex.
          shapes.AddPoints(triangle, triangleColors);
        }

        tasjr[] fillVertices = ElvaRo.RenderingEngine.Tools.TriangulateCircleList(centers, (float)style.m_dWidth, (float)style.m_dHeight, (float)style.m_dAngle, style.m_color1.ToArgb(), style.m_color2.ToArgb(), borderWidth, (tasio)style.m_enumGradientFill, outline);
        int fillCount = fillVertices.Length;
        trianglesPerPoint = fillCount / pointCount / 3;
        for (int t = 0; t < fillCount / 3; t++)
        {
          if (t % trianglesPerPoint == 0)
          {
            triangleColors[0] = triangleColors[1] = triangleColors[2] = fillColors[t / trianglesPerPoint];
          }

          for (int k = 0; k < 3; k++)
          {
            triangle[k].X = fillVertices[t * 3 + k].X;
            triangle[k].Y = fillVertices[t * 3 + k].Y;
          }

          shapes.AddPoints(triangle, triangleColors);
        }
      }
    }
    else if (style.m_enumShape == Shape.Rectangle)
    {
      // An unrotated rectangle is built from whole-pixel Rectangles: the fill, plus four strips
      // when the border is positive. Example: point (50, 40), size 10×6 and border 2 give left 43,
      // top 35, right 57 and bottom 45. The fill is (45, 37, 10, 6), and the strips are top (43,
      // 35, 14, 2), right (55, 37, 2, 6), bottom (43, 43, 14, 2) and left (43, 37, 2, 6).
      if (style.m_dAngle % 360d == 0d)
      {
        shapes.Kind = RenderPrimitive.PrimitiveKind.Rectangles;
        int pointCount = points.Length;
        float halfWidth = (float)(style.m_dWidth / 2d);
        float halfHeight = (float)(style.m_dHeight / 2d);
        // The border width is truncated to whole pixels, so 1.8 becomes 1 and 0.5 gives no border.
        int border = (int)style.m_dBorderWidth;
        for (int i = 0; i < pointCount; i++)
        {
          int left = (int)(points[i].X - halfWidth - border);
          int top = (int)(points[i].Y - halfHeight - border);
          int right = (int)(left + halfWidth * 2f + border * 2);
          int bottom = (int)(top + halfHeight * 2f + border * 2);
          int outerWidth = right - left;
          int outerHeight = bottom - top;
          RectangleRD rect = new RectangleRD(left + border, top + border, right - left - border * 2, bottom - top - border * 2);
          // The fill rectangle is added first, so the border strips are drawn after it.
          ColorRD[] cornerColors = new ColorRD[] { fillColors[i], fillColors[i] };
          shapes.AddPoints(RectangleCorners(rect), cornerColors);
          if (0 < border)
          {
            cornerColors[0] = borderColors[i];
            cornerColors[1] = borderColors[i];

            rect.X = left;
            rect.Y = top;
            rect.Width = outerWidth;
            rect.Height = border;
            shapes.AddPoints(RectangleCorners(rect), cornerColors);

            rect.X = right - border;
            rect.Y = top + border;
            rect.Width = border;
            rect.Height = outerHeight - border * 2;
            shapes.AddPoints(RectangleCorners(rect), cornerColors);

            rect.X = left;
            rect.Y = bottom - border;
            rect.Width = outerWidth;
            rect.Height = border;
            shapes.AddPoints(RectangleCorners(rect), cornerColors);

            rect.X = left;
            rect.Y = top + border;
            rect.Width = border;
            rect.Height = outerHeight - border * 2f;
            shapes.AddPoints(RectangleCorners(rect), cornerColors);
          }
        }
      }
      else
      {
        // A rotated rectangle becomes a list of 4-point polygons (Index 4): the fill quad and,
        // when there is a border, four border quads built from RotatedRectangleBorderCorners. The
        // twelve offsets are rotated once and reused for every point.
        shapes.Kind = RenderPrimitive.PrimitiveKind.PolygonListFixed;
        int pointCount = points.Length;
        float halfWidth = (float)(style.m_dWidth / 2d);
        float halfHeight = (float)(style.m_dHeight / 2d);
        float border = (float)style.m_dBorderWidth;
        double angle = MathRoutines.DegreesAsRadians(-style.m_dAngle);
        ChartPointFloat[] offsets = new ChartPointFloat[]
        {
          MathRoutines.Rotate(new ChartPointFloat(-halfWidth, -halfHeight), angle),
          MathRoutines.Rotate(new ChartPointFloat(halfWidth, -halfHeight), angle),
          MathRoutines.Rotate(new ChartPointFloat(halfWidth, halfHeight), angle),
          MathRoutines.Rotate(new ChartPointFloat(-halfWidth, halfHeight), angle),
          MathRoutines.Rotate(new ChartPointFloat(-halfWidth - border, -halfHeight - border), angle),
          MathRoutines.Rotate(new ChartPointFloat(halfWidth + border, -halfHeight - border), angle),
          MathRoutines.Rotate(new ChartPointFloat(halfWidth + border, halfHeight + border), angle),
          MathRoutines.Rotate(new ChartPointFloat(-halfWidth - border, halfHeight + border), angle),
          MathRoutines.Rotate(new ChartPointFloat(-halfWidth - border, -halfHeight), angle),
          MathRoutines.Rotate(new ChartPointFloat(halfWidth + border, -halfHeight), angle),
          MathRoutines.Rotate(new ChartPointFloat(halfWidth + border, halfHeight), angle),
          MathRoutines.Rotate(new ChartPointFloat(-halfWidth - border, halfHeight), angle)
        };

        PointFloat[] borderQuads = new PointFloat[16];
        ColorRD[] borderQuadColors = new ColorRD[16];
        ColorRD[] fillQuadColors = new ColorRD[4];
        shapes.Index = 4;
        PointFloat[] quad = new PointFloat[4];
        for (int i = 0; i < pointCount; i++)
        {
          // Colors are rebuilt only for the first point or when per-point colors are on; otherwise
          // the first point's colors serve every marker.
          if (usePointColors || i == 0)
          {
            fillQuadColors = new ColorRD[] { fillColors[i], fillColors[i], fillColors[i], fillColors[i] };
            for (int k = 0; k < 16; k++)
            {
              borderQuadColors[k] = borderColors[i];
            }
          }

          for (int k = 0; k < 4; k++)
          {
            quad[k].X = points[i].X + offsets[k].X;
            quad[k].Y = points[i].Y + offsets[k].Y;
          }

          // Without a border the quad carries no colors, so DrawPrimitive fills it with FillBrush,
          // the style's first color.
          if (border <= 0f)
          {
            shapes.AddPoints(quad);
          }
          else
          {
            shapes.AddPoints(quad, fillQuadColors);
            for (int k = 0; k < 16; k++)
            {
              // The table picks offsets for the four border quads, sixteen vertices in total, and
              // each is added to the marker position.
              int corner = RotatedRectangleBorderCorners[k];
              borderQuads[k].X = points[i].X + offsets[corner].X;
              borderQuads[k].Y = points[i].Y + offsets[corner].Y;
            }

            shapes.AddPoints(borderQuads, borderQuadColors);
          }
        }
      }
    }
    else if (style.m_enumShape == Shape.Triangle)
    {
      shapes.Kind = RenderPrimitive.PrimitiveKind.Triangles;
      int pointCount = points.Length;
      if (style.m_dBorderWidth <= 0d)
      {
        // Borderless triangle: the apex sits at (0, -halfHeight) and the base corners at
        // (±halfWidth, halfHeight). They are rotated by the negated angle and added to each point
        // with its fill color.
        float halfWidth = (float)(style.m_dWidth / 2d);
        float halfHeight = (float)(style.m_dHeight / 2d);
        double angle = MathRoutines.DegreesAsRadians(-style.m_dAngle);
        ChartPointFloat leftCorner = MathRoutines.Rotate(new ChartPointFloat(-halfWidth, halfHeight), angle);
        ChartPointFloat apex = MathRoutines.Rotate(new ChartPointFloat(0f, -halfHeight), angle);
        ChartPointFloat rightCorner = MathRoutines.Rotate(new ChartPointFloat(halfWidth, halfHeight), angle);
        for (int i = 0; i < pointCount; i++)
        {
          PointFloat[] triangle = new PointFloat[]
          {
            new PointFloat(points[i].X + leftCorner.X, points[i].Y + leftCorner.Y),
            new PointFloat(points[i].X + apex.X, points[i].Y + apex.Y),
            new PointFloat(points[i].X + rightCorner.X, points[i].Y + rightCorner.Y)
          };
          ColorRD[] triangleColors = new ColorRD[] { fillColors[i], fillColors[i], fillColors[i] };
          shapes.AddPoints(triangle, triangleColors);
        }
      }
      else
      {
        int cornerCount = 3;
        // For a bordered triangle, the inner and outer corners start from the up vector (0, -1)
        // rotated by (k+1)·120°, so k = 2 makes a full turn and points straight up. They are then
        // scaled by the marker size, with the outer set adding the border twice, and finally
        // rotated by the marker angle.
        SharpDX.Vector2 up = new SharpDX.Vector2(0f, -1f);
        float border = (float)style.m_dBorderWidth;
        float scale = 0.63661975f;
        SharpDX.Matrix outerScaling = SharpDX.Matrix.Scaling((float)((style.m_dWidth + border * 2f) * scale), (float)((style.m_dHeight + border * 2f) * scale), 0f);
        SharpDX.Matrix innerScaling = SharpDX.Matrix.Scaling((float)(style.m_dWidth * scale), (float)(style.m_dHeight * scale), 0f);
        SharpDX.Matrix rotation = SharpDX.Matrix.RotationZ((float)(-style.m_dAngle * Math.PI / 180d));
        SharpDX.Vector2[] outerCorners = new SharpDX.Vector2[cornerCount];
        SharpDX.Vector2[] innerCorners = new SharpDX.Vector2[cornerCount];
        for (int k = 0; k < cornerCount; k++)
        {
          SharpDX.Matrix cornerRotation = SharpDX.Matrix.RotationZ((float)((k + 1) * 2d * Math.PI / cornerCount));
          outerCorners[k] = SharpDX.Vector2.TransformCoordinate(up, cornerRotation);
          outerCorners[k] = SharpDX.Vector2.TransformCoordinate(outerCorners[k], outerScaling * rotation);
          innerCorners[k] = SharpDX.Vector2.TransformCoordinate(up, cornerRotation);
          innerCorners[k] = SharpDX.Vector2.TransformCoordinate(innerCorners[k], innerScaling * rotation);
        }

        ColorRD[] fillTriangleColors = new ColorRD[3];
        ColorRD[] borderTriangleColors = new ColorRD[18];
        PointFloat[] triangle = new PointFloat[3];
        PointFloat[] borderTriangles = new PointFloat[18];
        // Uses the same color caching as the rotated rectangles. A positive border adds eighteen
        // vertices per point (six triangles) after the fill triangle.
        for (int i = 0; i < pointCount; i++)
        {
          if (usePointColors || i == 0)
          {
            fillTriangleColors[0] = fillTriangleColors[1] = fillTriangleColors[2] = fillColors[i];
            for (int k = 0; k < 18; k++)
            {
              borderTriangleColors[k] = borderColors[i];
            }
          }

          for (int k = 0; k < 3; k++)
          {
            triangle[k].X = points[i].X + innerCorners[k].X;
            triangle[k].Y = points[i].Y + innerCorners[k].Y;
          }

          if (border <= 0f)
          {
            shapes.AddPoints(triangle);
          }
          else
          {
            shapes.AddPoints(triangle, fillTriangleColors);
            for (int k = 0; k < 18; k++)
            {
              // Each border vertex comes from the outer or inner set according to the flag table,
              // at the corner index from the corner table.
              SharpDX.Vector2 corner = TriangleBorderIsOuter[k]
                ? outerCorners[TriangleBorderCorners[k]]
                : innerCorners[TriangleBorderCorners[k]];
              borderTriangles[k].X = points[i].X + corner.X;
              borderTriangles[k].Y = points[i].Y + corner.Y;
            }

            shapes.AddPoints(borderTriangles, borderTriangleColors);
          }
        }
      }
    }
    else
    {
      // A single, non-array fill color gets its own brush for the remaining shapes.
      if (!fillColors.IsArray)
      {
        shapes.FillBrush = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor((ColorRD)fillColors));
      }

      tasjr[] vertices = null;
      int pointCount = points.Length;
      PointFloat[] centers = new PointFloat[pointCount];
      for (int i = 0; i < pointCount; i++)
      {
        centers[i] = new PointFloat(points[i].X, points[i].Y);
      }

      // ARGB color arrays for the triangulation helpers; the one chosen by coloringTarget is
      // replaced with the per-point colors.
      global::ElvaRo.RenderingDefinitions.ArgbColorArray color1 = (global::ElvaRo.RenderingDefinitions.ArgbColorArray)style.m_color1.ToArgb();
      global::ElvaRo.RenderingDefinitions.ArgbColorArray color2 = (global::ElvaRo.RenderingDefinitions.ArgbColorArray)style.m_color2.ToArgb();
      global::ElvaRo.RenderingDefinitions.ArgbColorArray color3 = (global::ElvaRo.RenderingDefinitions.ArgbColorArray)style.m_color3.ToArgb();
      global::ElvaRo.RenderingDefinitions.ArgbColorArray borderColor = (global::ElvaRo.RenderingDefinitions.ArgbColorArray)style.m_colorBorder.ToArgb();
      if (usePointColors)
      {
        switch (coloringTarget)
        {
          case PointColoringTarget.Color1:
            color1 = (global::ElvaRo.RenderingDefinitions.ArgbColorArray)pointColors;
            break;
          case PointColoringTarget.Color2:
            color2 = (global::ElvaRo.RenderingDefinitions.ArgbColorArray)pointColors;
            break;
          case PointColoringTarget.Color3:
            color3 = (global::ElvaRo.RenderingDefinitions.ArgbColorArray)pointColors;
            break;
          case PointColoringTarget.BorderColor:
            borderColor = (global::ElvaRo.RenderingDefinitions.ArgbColorArray)pointColors;
            break;
          default:
            break;
        }
      }

      if (style.m_enumShape == Shape.Cross)
      {
        vertices = ElvaRo.RenderingEngine.Tools.TriangulateCrossList(centers, (float)style.m_dWidth, (float)style.m_dHeight, (float)style.m_dAngle, color1, color2, borderColor, (float)style.m_dBorderWidth, (tasio)style.m_enumGradientFill);
      }
      else if (style.m_enumShape == Shape.CrossAim)
      {
        vertices = ElvaRo.RenderingEngine.Tools.TriangulateCrossAimList(centers, (float)style.m_dWidth, (float)style.m_dHeight, (float)style.m_dAngle, color1, color2, borderColor, (float)style.m_dBorderWidth, (tasio)style.m_enumGradientFill);
      }
      else if (style.m_enumShape == Shape.Flag || style.m_enumShape == Shape.FlagLightning)
      {
        vertices = ElvaRo.RenderingEngine.Tools.TriangulateFlagList(centers, (float)style.m_dWidth, (float)style.m_dHeight, (float)style.m_dAngle, color1, color2, color3, borderColor, (float)style.m_dBorderWidth, (float)style.m_dBodyThickness, (tasip)style.m_enumShape, (tasio)style.m_enumGradientFill);
      }
      else if (style.m_enumShape == default(Shape))
      {
        // The enum's default shape and the Hollow shapes become line-pair outlines, and
        // hollowShape marks them for per-vertex coloring further down.
        CreateHollowDefaultShape(points, style, shapes);
        hollowShape = true;
      }
      else if (style.m_enumShape == Shape.HollowBasic)
      {
        CreateHollowBasic(points, style, shapes);
        hollowShape = true;
      }
      else if (style.m_enumShape == Shape.HollowHarmonic)
      {
        CreateHollowHarmonic(points, style, shapes);
        hollowShape = true;
      }
      else if (style.m_enumShape == Shape.HollowActiveSideband)
      {
        CreateHollowActiveSideband(points, style, shapes);
        hollowShape = true;
      }
      else if (style.m_enumShape == Shape.HollowSideband)
      {
        CreateHollowSideband(points, style, shapes);
        hollowShape = true;
      }
      else if (style.m_enumShape == Shape.HollowTailedActive)
      {
        CreateHollowTailedActive(points, style, shapes);
        hollowShape = true;
      }
      else if (style.m_enumShape == Shape.HollowTailed)
      {
        CreateHollowTailed(points, style, shapes);
        hollowShape = true;
      }
      else if (style.m_enumShape == Shape.Bitmap)
      {
        // A bitmap marker without an image is reported as a warning and returns a primitive with
        // no points, which DrawPrimitive skips.
        if (style.m_bitmapImage == null)
        {
          if (m_chart != null)
          {
            m_chart.HandleChartMessage(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, tastd.anfys(15178), new System.Diagnostics.StackTrace().ToString(), false, null);
          }

          return shapes;
        }

        shapes.Kind = RenderPrimitive.PrimitiveKind.Bitmap;
        // The image is converted to 32bpp ARGB. Thickness carries the marker angle, and ScaleX and
        // ScaleY carry the drawn size, which is what DrawPrimitive's Bitmap case expects.
        shapes.Picture = ChartTools.ConvertImageToFormat32bppArgb(ElvaRo.Common.InternalExtensions.InternalExtensions.ToBitmap(style.m_bitmapImage));
        shapes.Thickness = (float)style.m_dAngle;
        shapes.ScaleX = (float)style.m_dWidth;
        shapes.ScaleY = (float)style.m_dHeight;
        shapes.AddPoints(points);
      }
      else
      {
        // Any other shape falls back to ellipses of the style's size. This branch returns before
        // the shared per-point and vertex handling below.
        shapes.Kind = RenderPrimitive.PrimitiveKind.Points;
        shapes.ScaleX = (float)style.m_dWidth;
        shapes.ScaleY = (float)style.m_dHeight;
        if (fillColors.IsArray)
        {
          shapes.AddPoints(points, (ColorRD[])fillColors);
        }
        else
        {
          shapes.AddPoints(points);
        }

        return shapes;
      }

      // Only the Color1 target is applied to hollow outlines; other targets leave them in the
      // single style color.
      if (shapes != null && hollowShape && coloringTarget == PointColoringTarget.Color1 && pointColors != null && pointColors.Length != 0)
      {
        ApplyPointColors(ref shapes, pointCount, color1);
      }

      // Triangulated shapes arrive as colored vertices. They are split into positions and ColorRD
      // colors, so DrawPrimitive fills each triangle with its third vertex's color.
      if (vertices != null)
      {
        shapes.Kind = RenderPrimitive.PrimitiveKind.Triangles;
        int vertexCount = vertices.Length;
        PointFloat[] positions = new PointFloat[vertexCount];
        ColorRD[] colors = new ColorRD[vertexCount];
        for (int i = 0; i < vertexCount; i++)
        {
          positions[i].X = vertices[i].X;
          positions[i].Y = vertices[i].Y;
          colors[i] = ColorRD.FromArgb(vertices[i].Color);
        }

        shapes.AddPoints(positions, colors);
      }
    }

    return shapes;
  }

  /// <summary>
  /// Gives every vertex the color of the point it belongs to, dividing the vertex count evenly
  /// between the points. Example: 3 points and 24 vertices give 8 vertices per point, so vertex 10
  /// takes colors[1]. Any existing Colors list is replaced.
  /// </summary>
  private void ApplyPointColors(ref RenderPrimitive shapes, int pointCount, global::ElvaRo.RenderingDefinitions.ArgbColorArray colors)
  {
    int vertexCount = shapes.Points.Count;
    int verticesPerPoint = vertexCount / pointCount;
    List<ColorRD> vertexColors = new List<ColorRD>(vertexCount);
    for (int i = 0; i < vertexCount; i++)
    {
      vertexColors.Add(ColorRD.FromArgb(colors[i / verticesPerPoint]));
    }

    shapes.Colors = vertexColors;
  }

  /// <summary>
  /// Builds one Rectangles primitive for all the rectangles, each stored as two corners and filled
  /// with a single solid fillColor.
  /// </summary>
  internal RenderPrimitive CreateRectangles(RectangleRD[] rects, ColorRD fillColor, ColorRD gradientColor, tasil gradient, float borderWidth, ColorRD borderColor)
  {
    RenderPrimitive result = new RenderPrimitive(RenderPrimitive.PrimitiveKind.Rectangles);
    result.FillBrush = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(fillColor));
    for (int i = 0; i < rects.Length; i++)
    {
      result.AddPoints(RectangleCorners(rects[i]));
    }

    return result;
  }

  /// <summary>
  /// Draws text rotated by -angle degrees about position, with the origin fractions choosing the
  /// anchor. Example: origin (0.5, 0.5) on a 40×12 box offsets the text by (-20, -6). The offset is
  /// rounded to whole pixels. For SVG the font is scaled by the DPI factor and the ascent is added
  /// to the y offset, as in DrawTexts.
  /// </summary>
  internal void DrawText(string text, PointFloat position, PointFloat origin, global::ElvaRo.RenderingDefinitions.SharedFont font, ColorRD color, double angle, ref RectangleRD bounds)
  {
    RectangleRD textBounds = MeasureText(text, font);
    float x = position.X;
    float y = position.Y;
    float width = textBounds.Width;
    float height = textBounds.Height;
    PointF offset = new PointF(
      MathRoutines.RoundToInt(-origin.X * width),
      MathRoutines.RoundToInt(-origin.Y * height));
    Brush brush = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(color));

    if (m_targetType == ElvaRo.Common.InternalEnums.Destination.FileSVG)
    {
      Matrix saved = m_vectorWriter.Transform;
      m_vectorWriter.RotateTransform((float)(-angle));
      m_vectorWriter.TranslateTransform(x, y, MatrixOrder.Append);
      global::ElvaRo.RenderingDefinitions.SharedFont scaledFont = font;
      if (DpiHelper.DpiFactorReal.Y != 1f)
      {
        scaledFont = new global::ElvaRo.RenderingDefinitions.SharedFont(font, font.Size * DpiHelper.DpiFactorReal.Y);
      }

      Font gdiFont = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSystemDrawingFont(scaledFont);
      float ascent = gdiFont.FontFamily.GetCellAscent(gdiFont.Style) * gdiFont.GetHeight(DpiHelper.SystemDPIReal.Y)
        / gdiFont.FontFamily.GetLineSpacing(gdiFont.Style) / DpiHelper.DpiFactorReal.Y;
      offset.Y += ascent;
      StringFormat format = StringFormat.GenericTypographic;
      format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
      m_vectorWriter.DrawString(text, gdiFont, brush, offset, format);
      m_vectorWriter.Transform = saved;
      gdiFont.Dispose();
      return;
    }

    // The Graphics branch rotates on top of the current transform rather than resetting it first.
    Matrix savedTransform = m_graphics.Transform;
    m_graphics.RotateTransform((float)(-angle));
    m_graphics.TranslateTransform(x, y, MatrixOrder.Append);
    StringFormat stringFormat = StringFormat.GenericTypographic;
    stringFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
    m_graphics.DrawString(text, ElvaRo.Common.InternalExtensions.InternalExtensions.ToSystemDrawingFont(font), brush, offset, stringFormat);
    m_graphics.Transform = savedTransform;
  }

  /// <summary>
  /// Builds the colored fill between the high and low lines for each pair of neighbouring bars. It
  /// returns the up-colored triangles and hands the down-colored ones out through downFills. The
  /// case for each segment comes from comparing fHighMinY (A) with fLowMinY (C) at both ends. If A
  /// stays on one side of C throughout, the whole quad gets one color; if they cross, the segment
  /// is split into an up and a down triangle; if they are equal at one end, a single triangle is
  /// made. An empty bars array returns null, and a single bar returns an empty list.
  /// </summary>
  internal List<RenderPrimitive> CreateHighLowFill(global::ElvaRo.RenderingDefinitions.DrawColumnForArea[] bars, float width, float height, bool swap, bool useWhite, ColorRD upColor, ColorRD downColor, out List<RenderPrimitive> downFills)
  {
    downFills = new List<RenderPrimitive>();
    if (bars.Length < 1)
    {
      return null;
    }

    List<RenderPrimitive> upList = new List<RenderPrimitive>((bars.Length - 1) * 2);
    List<RenderPrimitive> downList = new List<RenderPrimitive>((bars.Length - 1) * 2);
    // The arrays are refilled for every segment and passed to CreateTriangles each time.
    PointFloat[] quad = new PointFloat[6];
    PointFloat[] triangle = new PointFloat[3];
    PointFloat p1, p2, p3, p4, crossing;
    int segmentCount = bars.Length - 1;
    if (useWhite)
    {
      // useWhite replaces both colors, so the up and down fills look the same.
      upColor = downColor = ColorRD.White;
    }

    for (int i = 0; i < segmentCount; i++)
    {
      float startA = bars[i].fHighMinY;
      float startB = bars[i].fHighMaxY;
      float startC = bars[i].fLowMinY;
      float startD = bars[i].fLowMaxY;
      float endA = bars[i + 1].fHighMinY;
      float endB = bars[i + 1].fHighMaxY;
      float endC = bars[i + 1].fLowMinY;
      float endD = bars[i + 1].fLowMaxY;
      // swap exchanges the start and end values, which reads the segment from right to left; the x
      // values are swapped further down with half-pixel shifts.
      if (swap)
      {
        float temp = startA;
        startA = endA;
        endA = temp;
        temp = startB;
        startB = endB;
        endB = temp;
        temp = startC;
        startC = endC;
        endC = temp;
        temp = startD;
        startD = endD;
        endD = temp;
      }

      // leftMin and leftMax, and rightMin and rightMax, are the extent of all four values at each
      // end, which is the vertical span the fill covers there.
      float leftMin = startC;
      float leftMax = startD;
      float rightMin = endA;
      float rightMax = endB;
      if (startD < leftMin)
      {
        leftMin = startD;
      }

      if (startA < leftMin)
      {
        leftMin = startA;
      }

      if (startB < leftMin)
      {
        leftMin = startB;
      }

      if (leftMax < startC)
      {
        leftMax = startC;
      }

      if (leftMax < startA)
      {
        leftMax = startA;
      }

      if (leftMax < startB)
      {
        leftMax = startB;
      }

      if (endD < rightMin)
      {
        rightMin = endD;
      }

      if (endC < rightMin)
      {
        rightMin = endC;
      }

      if (endB < rightMin)
      {
        rightMin = endB;
      }

      if (rightMax < endD)
      {
        rightMax = endD;
      }

      if (rightMax < endC)
      {
        rightMax = endC;
      }

      if (rightMax < endA)
      {
        rightMax = endA;
      }

      float x0 = bars[i].iX;
      float x1 = bars[i + 1].iX;
      if (swap)
      {
        float temp = x0;
        x0 = x1 - 0.5f;
        x1 = temp + 0.5f;
      }

      // Equal x positions are pushed half a pixel apart so the triangles have some width.
      if (x1 == x0)
      {
        x1 += 0.5f;
      }

      // A and C are truncated toward zero before they are compared, so values inside the same
      // whole pixel compare equal. For example, 10.2 and 10.8 both become 10 and fall into the
      // equality cases.
      startA = (int)startA;
      startC = (int)startC;
      endC = (int)endC;
      endA = (int)endA;

      // When the whole segment is on one side, two triangles, (leftMin, leftMax, rightMax) and
      // (leftMin, rightMax, rightMin), cover the quad.
      if (startA <= startC && endA <= endC)
      {
        quad[0] = new PointFloat(x0, leftMin);
        quad[1] = new PointFloat(x0, leftMax);
        quad[2] = new PointFloat(x1, rightMax);
        quad[3] = new PointFloat(x0, leftMin);
        quad[4] = new PointFloat(x1, rightMax);
        quad[5] = new PointFloat(x1, rightMin);
        upList.Add(CreateTriangles(quad, upColor, false));
      }
      else if (startC < startA && endC < endA)
      {
        quad[0] = new PointFloat(x0, leftMin);
        quad[1] = new PointFloat(x0, leftMax);
        quad[2] = new PointFloat(x1, rightMax);
        quad[3] = new PointFloat(x0, leftMin);
        quad[4] = new PointFloat(x1, rightMax);
        quad[5] = new PointFloat(x1, rightMin);
        downList.Add(CreateTriangles(quad, downColor, false));
      }
      else if (startA < startC && endC < endA)
      {
        p1 = new PointFloat(x0, leftMin);
        p2 = new PointFloat(x0, leftMax);
        p3 = new PointFloat(x1, rightMin);
        p4 = new PointFloat(x1, rightMax);
        // The crossing is where the diagonals from leftMin to rightMax and from leftMax to
        // rightMin meet. When the helper finds no intersection, a point at the left x and the mean
        // of the four extents is used instead.
        if (!MathRoutines.LineIntersection(p1, p4, p2, p3, out crossing))
        {
          float average = (leftMin + leftMax + rightMin + rightMax) / 4f;
          crossing = new PointFloat(x0, average);
        }

        triangle[0] = p1;
        triangle[1] = p2;
        triangle[2] = crossing;
        upList.Add(CreateTriangles(triangle, upColor, false));
        triangle[0] = crossing;
        triangle[1] = p4;
        triangle[2] = p3;
        downList.Add(CreateTriangles(triangle, downColor, false));
      }
      else if (startA == startC)
      {
        p1 = new PointFloat(x0, leftMin);
        p3 = new PointFloat(x1, rightMin);
        p4 = new PointFloat(x1, rightMax);
        triangle[0] = p1;
        triangle[1] = p4;
        triangle[2] = p3;
        if (endC < endA)
        {
          downList.Add(CreateTriangles(triangle, downColor, false));
        }
        else
        {
          upList.Add(CreateTriangles(triangle, upColor, false));
        }
      }
      else if (endC == endA)
      {
        p1 = new PointFloat(x0, leftMin);
        p2 = new PointFloat(x0, leftMax);
        p3 = new PointFloat(x1, rightMin);
        triangle[0] = p1;
        triangle[1] = p2;
        triangle[2] = p3;
        if (startA < startC)
        {
          upList.Add(CreateTriangles(triangle, upColor, false));
        }
        else
        {
          downList.Add(CreateTriangles(triangle, downColor, false));
        }
      }
      else
      {
        // The only order left is C < A at the start and A < C at the end. The crossing then gives
        // a down triangle on the left and an up triangle on the right, or a single down triangle
        // when no intersection is found.
        p1 = new PointFloat(x0, leftMin);
        p2 = new PointFloat(x0, leftMax);
        p3 = new PointFloat(x1, rightMin);
        p4 = new PointFloat(x1, rightMax);
        if (MathRoutines.LineIntersection(p1, p4, p2, p3, out crossing))
        {
          triangle[0] = p1;
          triangle[1] = p2;
          triangle[2] = crossing;
          downList.Add(CreateTriangles(triangle, downColor, false));
          triangle[0] = crossing;
          triangle[1] = p4;
          triangle[2] = p3;
          upList.Add(CreateTriangles(triangle, upColor, false));
        }
        else
        {
          triangle[0] = p1;
          triangle[1] = p2;
          triangle[2] = p3;
          downList.Add(CreateTriangles(triangle, downColor, false));
        }
      }
    }

    // downFills keeps its first, empty list when no down triangles were made.
    if (0 < downList.Count)
    {
      downFills = downList;
    }
    else
    {
      downFills.Clear();
    }

    return upList;
  }

  /// <summary>
  /// Wraps points as a Triangles primitive with one solid brush and no pen; every three points form
  /// one triangle when drawn.
  /// </summary>
  internal void CreateTriangles(ref global::ElvaRo.RenderingEngine.DrawData result, PointFloat[] points, ColorRD color, bool closed)
  {
    RenderPrimitive triangles = new RenderPrimitive(RenderPrimitive.PrimitiveKind.Triangles);
    triangles.FillBrush = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(color));
    triangles.StrokePen = null;
    triangles.AddPoints(points);
    result = triangles;
  }

  internal RenderPrimitive CreateTriangles(PointFloat[] points, ColorRD color, bool closed)
  {
    global::ElvaRo.RenderingEngine.DrawData result = null;
    CreateTriangles(ref result, points, color, closed);
    return result as RenderPrimitive;
  }

  /// <summary>
  /// Collects the vertical wick points for the up and down bars and makes one line primitive for
  /// each side whose style exists and has a positive width. A list comes back with two entries, up
  /// first and down second, and a skipped side is null. Null is returned instead when neither side
  /// is drawn.
  /// </summary>
  internal List<RenderPrimitive> CreateWickLines(global::ElvaRo.RenderingDefinitions.DrawColumnForArea[] bars, bool drawUp, bool drawDown, LineStyle upStyle, LineStyle downStyle)
  {
    if (!drawUp && !drawDown)
    {
      return null;
    }

    int capacity = bars.Length * 2;
    List<PointFloat> upPoints = null;
    List<PointFloat> downPoints = null;
    if (drawUp && upStyle != null && 0d < upStyle.m_dWidth)
    {
      upPoints = new List<PointFloat>(capacity * 2);
    }

    if (drawDown && downStyle != null && 0d < downStyle.m_dWidth)
    {
      downPoints = new List<PointFloat>(capacity * 2);
    }

    if (upPoints == null && downPoints == null)
    {
      return null;
    }

    for (int i = 0; i < bars.Length; i++)
    {
      int x = bars[i].iX;
      if (upPoints != null)
      {
        // For each bar: the first low value, then the low range only when it spans at least 2
        // pixels, then the last low value when it differs from the first. Example: first 40, min
        // 38, max 45 and last 40 give (x, 40), (x, 38) and (x, 45).
        upPoints.Add(new PointFloat(x, bars[i].fFirstLowY));
        if (2f <= bars[i].fLowMaxY - bars[i].fLowMinY)
        {
          upPoints.Add(new PointFloat(x, bars[i].fLowMinY));
          upPoints.Add(new PointFloat(x, bars[i].fLowMaxY));
        }

        if (bars[i].fLastLowY != bars[i].fFirstLowY)
        {
          upPoints.Add(new PointFloat(x, bars[i].fLastLowY));
        }
      }

      if (downPoints != null)
      {
        downPoints.Add(new PointFloat(x, bars[i].fFirstHighY));
        if (2f <= bars[i].fHighMaxY - bars[i].fHighMinY)
        {
          downPoints.Add(new PointFloat(x, bars[i].fHighMinY));
          // The end of the high range is extended by one pixel.
          downPoints.Add(new PointFloat(x, bars[i].fHighMaxY + 1f));
        }

        if (bars[i].fLastHighY != bars[i].fFirstHighY)
        {
          downPoints.Add(new PointFloat(x, bars[i].fLastHighY));
        }
      }
    }

    // Both slots are always filled, so callers can index 0 for up and 1 for down.
    List<RenderPrimitive> lines = new List<RenderPrimitive>();
    if (upPoints != null)
    {
      lines.Add(CreateLine(upPoints.ToArray(), false, upStyle, true));
    }
    else
    {
      lines.Add(null);
    }

    if (downPoints != null)
    {
      lines.Add(CreateLine(downPoints.ToArray(), false, downStyle, true));
    }
    else
    {
      lines.Add(null);
    }

    return lines;
  }

  /// <summary>
  /// Draws a square frame, thickness pixels wide, as eight triangles, two each for the top, bottom,
  /// left and right bands. When isChecked is set it adds a tick made of two quads (four triangles)
  /// placed by fractions of the size. Example: size 20 at (0, 0) puts the tick's left stroke at (3,
  /// 5), (9, 11), (9, 17) and (3, 11).
  /// </summary>
  internal void DrawCheckBox(int x, int y, int size, int thickness, bool isChecked, ColorRD frameColor, ColorRD checkColor)
  {
    float left = x;
    float top = y;
    float side = size;
    float frame = thickness;
    PointFloat[] frameVertices = new PointFloat[]
    {
      new PointFloat(left, top),
      new PointFloat(left + side, top + frame),
      new PointFloat(left, top + frame),
      new PointFloat(left + side, top),
      new PointFloat(left + side, top + frame),
      new PointFloat(left, top),
      new PointFloat(left, top + side - frame),
      new PointFloat(left + side, top + side),
      new PointFloat(left, top + side),
      new PointFloat(left + side, top + side - frame),
      new PointFloat(left + side, top + side),
      new PointFloat(left, top + side - frame),
      new PointFloat(left, top + frame),
      new PointFloat(left + frame, top + frame),
      new PointFloat(left, top + side - frame),
      new PointFloat(left + frame, top + frame),
      new PointFloat(left + frame, top + side - frame),
      new PointFloat(left, top + side - frame),
      new PointFloat(left + side - frame, top + frame),
      new PointFloat(left + side, top + frame),
      new PointFloat(left + side - frame, top + side - frame),
      new PointFloat(left + side, top + frame),
      new PointFloat(left + side, top + side - frame),
      new PointFloat(left + side - frame, top + side - frame)
    };
    DrawPrimitive(CreateTriangles(frameVertices, frameColor, true), true);

    if (isChecked)
    {
      PointFloat[] checkVertices = new PointFloat[]
      {
        new PointFloat(left + side * 0.15f, top + side * 0.25f),
        new PointFloat(left + side * 0.45f, top + side * 0.55f),
        new PointFloat(left + side * 0.45f, top + side * 0.85f),
        new PointFloat(left + side * 0.15f, top + side * 0.25f),
        new PointFloat(left + side * 0.45f, top + side * 0.85f),
        new PointFloat(left + side * 0.15f, top + side * 0.55f),
        new PointFloat(left + side * 0.45f, top + side * 0.55f),
        new PointFloat(left + side * 0.85f, top + side * 0.1f),
        new PointFloat(left + side * 0.45f, top + side * 0.85f),
        new PointFloat(left + side * 0.45f, top + side * 0.85f),
        new PointFloat(left + side * 0.85f, top + side * 0.1f),
        new PointFloat(left + side * 0.85f, top + side * 0.4f)
      };
      DrawPrimitive(CreateTriangles(checkVertices, checkColor, true), true);
    }
  }

  /// <summary>
  /// Measures text on the Graphics if present, otherwise on the writer, using the same typographic
  /// format as drawing and counting trailing spaces. Null or empty text gives a zero rectangle, and
  /// with neither sink an exception is thrown. Every rectangle returned starts at (0, 0).
  /// </summary>
  internal RectangleRD MeasureText(string text, global::ElvaRo.RenderingDefinitions.SharedFont font)
  {
    RectangleRD bounds = default(RectangleRD);
    if (text == null || text.Length <= 0)
    {
      return bounds;
    }

    Font gdiFont = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSystemDrawingFont(font);
    StringFormat format = StringFormat.GenericTypographic;
    format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
    if (m_graphics != null)
    {
      SizeF size = m_graphics.MeasureString(text, gdiFont, new PointF(0f, 0f), format);
      bounds = new RectangleRD(0f, 0f, size.Width, size.Height);
    }
    else if (m_vectorWriter != null)
    {
      SizeF size = m_vectorWriter.MeasureString(text, gdiFont, new PointF(0f, 0f), format);
      bounds = new RectangleRD(0f, 0f, size.Width, size.Height);
    }
    else
    {
      throw new Exception(tastd.anfys(13487));
    }

    return bounds;
  }

  /// <summary>
  /// Bitmap markers are drawn here with the image's top-left corner on (x, y) at the style's bitmap
  /// size, keeping only the translation of the current transform. Every other shape goes through
  /// CreatePoints for a single point and is then drawn and disposed.
  /// </summary>
  internal void DrawPointShape(global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData style, int x, int y)
  {
    if (style.m_enumShape == Shape.Bitmap)
    {
      Matrix saved = m_graphics.Transform;
      float offsetX = m_graphics.Transform.OffsetX;
      float offsetY = m_graphics.Transform.OffsetY;
      m_graphics.Transform = new Matrix();
      m_graphics.RotateTransform((float)(-style.m_dAngle));
      m_graphics.TranslateTransform(x + offsetX, y + offsetY, MatrixOrder.Append);
      m_graphics.DrawImage(ElvaRo.RenderingEngine.BitmapDataWinForms.GetImage(style.m_bitmapImage), 0, 0, style.m_iBitmapImageWidth, style.m_iBitmapImageHeight);
      m_graphics.Transform = saved;
      return;
    }

    RenderPrimitive shape = CreatePoints(new PointFloat[] { new PointFloat(x, y) }, style, PointColoringTarget.Off, null);
    DrawPrimitive(shape, true);
  }

  /// <summary>
  /// Marker style with one color everywhere, a solid fill and no border, used for the circles,
  /// squares and caliper bars at arrow ends. The parameter order puts height before width.
  /// </summary>
  private static global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData CreateSolidMarker(ColorRD color, Shape shape, double angle, double height, double width)
  {
    global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData marker = new global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData();
    marker.m_bAntialiasing = false;
    marker.m_bitmapImage = null;
    marker.m_iBitmapAlphaLevel = 255;
    marker.m_bUseImageSize = false;
    marker.m_color1 = color;
    marker.m_color2 = color;
    marker.m_color3 = color;
    marker.m_colorBorder = color;
    marker.m_enumGradientFill = GradientFillPoint.Solid;
    marker.m_enumLinearGradientDirection = Direction.None;
    marker.m_enumShape = shape;
    marker.m_dAngle = angle;
    marker.m_dBodyThickness = 1d;
    marker.m_dBorderWidth = 0d;
    marker.m_dHeight = height;
    marker.m_dWidth = width;
    return marker;
  }

  private static PointFloat[] ToPointFloats(PointF[] points)
  {
    PointFloat[] result = new PointFloat[points.Length];
    for (int i = 0; i < points.Length; i++)
    {
      result[i] = new PointFloat(points[i].X, points[i].Y);
    }

    return result;
  }

  /// <summary>
  /// Builds the line and its end decorations. Arrow and Caliper ends shorten the line by the head
  /// length and add a triangle head, while Circle and Square ends add a marker three times the line
  /// width. The shortened endpoints are written back into the caller's points array before the line
  /// is created.
  /// </summary>
  internal void CreateArrowLine(PointFloat[] points, LineStyle style, ArrowStyle startArrow, ArrowStyle endArrow, out List<RenderPrimitive> lines, out List<RenderPrimitive> startShapes, out List<RenderPrimitive> endShapes)
  {
    lines = null;
    startShapes = null;
    endShapes = null;
    if (points == null || points.Length < 2 || style == null)
    {
      return;
    }

    int count = points.Length;
    PointFloat lineStart = new PointFloat(points[0].X, points[0].Y);
    PointFloat lineEnd = new PointFloat(points[count - 1].X, points[count - 1].Y);
    ColorRD color = style.m_color;

    if (startArrow == ArrowStyle.Arrow || startArrow == ArrowStyle.Caliper)
    {
      // The head is an equilateral triangle: its width is three times the line width, and its
      // length is √(w² − (w/2)²). For a line width of 2, w is 6 and the length is about 5.196.
      float arrowWidth = (float)(style.m_dWidth * 3d);
      float arrowLength = (float)Math.Sqrt((double)(arrowWidth * arrowWidth - arrowWidth / 2f * arrowWidth / 2f));
      PointFloat tip = new PointFloat(points[0].X, points[0].Y);
      PointFloat next = new PointFloat(points[1].X, points[1].Y);
      PointFloat shortened;
      // The line's start moves to the point that SolvePointBetweenPoints returns only when the
      // call succeeds; otherwise no head is added for this end.
      if (ChartTools.SolvePointBetweenPoints(tip, next, arrowLength, out shortened))
      {
        lineStart = shortened;
        float angle = MathRoutines.CalcAngleOfLineVectorFloat(tip, next);
        // The head is defined pointing from (0, 0) toward +y, then rotated by the line direction
        // minus 90° and moved to the tip.
        Matrix transform = new Matrix();
        transform.Rotate((float)MathRoutines.RadiansAsDegrees(angle) - 90f);
        transform.Translate(points[0].X, points[0].Y, MatrixOrder.Append);
        PointF[] head = new PointF[]
        {
          new PointF(0f, 0f),
          new PointF(arrowWidth / 2f, arrowLength),
          new PointF(-arrowWidth / 2f, arrowLength)
        };
        transform.TransformPoints(head);
        startShapes = new List<RenderPrimitive>();
        startShapes.Add(CreateTriangles(ToPointFloats(head), color, false));
        // Caliper adds a bar one unit wide and arrowWidth tall at the tip, turned by the negated
        // line angle.
        if (startArrow == ArrowStyle.Caliper)
        {
          global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData caliper = CreateSolidMarker(style.m_color, Shape.Rectangle, (float)MathRoutines.RadiansAsDegrees(-angle), arrowWidth, 1d);
          startShapes.Add(CreatePoints(new PointFloat[] { points[0] }, caliper, PointColoringTarget.Off, null));
        }
      }
    }
    else if (startArrow == ArrowStyle.Circle)
    {
      global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData circle = CreateSolidMarker(style.m_color, Shape.Circle, 0d, style.m_dWidth * 3d, style.m_dWidth * 3d);
      startShapes = new List<RenderPrimitive>();
      startShapes.Add(CreatePoints(new PointFloat[] { points[0] }, circle, PointColoringTarget.Off, null));
    }
    else if (startArrow == ArrowStyle.Square)
    {
      global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData square = CreateSolidMarker(style.m_color, Shape.Rectangle, 0d, style.m_dWidth * 3d, style.m_dWidth * 3d);
      startShapes = new List<RenderPrimitive>();
      startShapes.Add(CreatePoints(new PointFloat[] { points[0] }, square, PointColoringTarget.Off, null));
    }

    if (endArrow == ArrowStyle.Arrow || endArrow == ArrowStyle.Caliper)
    {
      float arrowWidth = (float)(style.m_dWidth * 3d);
      float arrowLength = (float)Math.Sqrt((double)(arrowWidth * arrowWidth - arrowWidth / 2f * arrowWidth / 2f));
      PointFloat tip = new PointFloat(points[count - 1].X, points[count - 1].Y);
      PointFloat previous = new PointFloat(points[count - 2].X, points[count - 2].Y);
      PointFloat shortened;
      if (ChartTools.SolvePointBetweenPoints(tip, previous, arrowLength, out shortened))
      {
        lineEnd = new PointFloat(shortened.X, shortened.Y);
        float angle = MathRoutines.CalcAngleOfLineVectorFloat(tip, previous);
        Matrix transform = new Matrix();
        transform.Rotate((float)MathRoutines.RadiansAsDegrees(angle) - 90f);
        transform.Translate(points[count - 1].X, points[count - 1].Y, MatrixOrder.Append);
        PointF[] head = new PointF[]
        {
          new PointF(0f, 0f),
          new PointF(arrowWidth / 2f, arrowLength),
          new PointF(-arrowWidth / 2f, arrowLength)
        };
        transform.TransformPoints(head);
        endShapes = new List<RenderPrimitive>();
        endShapes.Add(CreateTriangles(ToPointFloats(head), color, false));
        if (endArrow == ArrowStyle.Caliper)
        {
          // The end caliper is turned an extra 180° compared with the start caliper.
          global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData caliper = CreateSolidMarker(style.m_color, Shape.Rectangle, MathRoutines.RadiansAsDegrees(-angle) + 180d, arrowWidth, 1d);
          endShapes.Add(CreatePoints(new PointFloat[] { points[count - 1] }, caliper, PointColoringTarget.Off, null));
        }
      }
    }
    else if (endArrow == ArrowStyle.Circle)
    {
      // The end circle and square are made with the MarkerSymbolData constructor rather than
      // CreateSolidMarker.
      global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData circle = new global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData(style.m_color, GradientFillPoint.Solid, Shape.Circle, style.m_dWidth * 3d, style.m_dWidth * 3d);
      endShapes = new List<RenderPrimitive>();
      endShapes.Add(CreatePoints(new PointFloat[] { points[count - 1] }, circle, PointColoringTarget.Off, null));
    }
    else if (endArrow == ArrowStyle.Square)
    {
      global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData square = new global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData(style.m_color, GradientFillPoint.Solid, Shape.Rectangle, style.m_dWidth * 3d, style.m_dWidth * 3d);
      endShapes = new List<RenderPrimitive>();
      endShapes.Add(CreatePoints(new PointFloat[] { points[count - 1] }, square, PointColoringTarget.Off, null));
    }

    // The caller's array is modified in place, so its first and last points change whenever an
    // arrow head shortens the line.
    points[0].X = lineStart.X;
    points[0].Y = lineStart.Y;
    points[count - 1].X = lineEnd.X;
    points[count - 1].Y = lineEnd.Y;
    lines = new List<RenderPrimitive>();
    lines.Add(CreateLine(points, false, style, true));
  }

  /// <summary>
  /// Draws a WPF bitmap into an area of the given size, placed at position and rotated by -angle
  /// degrees, according to the fill layout. Nothing is drawn without an image, settings or chart,
  /// nor for SVG when the chart does not allow bitmaps in SVG. Each layout rebuilds the transform
  /// from only the translation of the saved one and restores the saved transform afterwards.
  /// </summary>
  internal void DrawBitmapFill(PointFloat origin, PointFloat position, SizeFloat size, BitmapFill fill, double angle, float margin)
  {
    if (fill.m_image == null || m_settings == null || m_chart == null)
    {
      return;
    }

    if (m_settings.Item == ElvaRo.Common.InternalEnums.Destination.FileSVG && !m_chart.m_bAllowBitmapSaveOnSVG)
    {
      return;
    }

    float areaWidth = size.Width;
    float areaHeight = size.Height;
    float imageWidth = ((System.Windows.Media.Imaging.BitmapSource)fill.m_image).PixelWidth;
    float imageHeight = ((System.Windows.Media.Imaging.BitmapSource)fill.m_image).PixelHeight;
    // A negative margin is treated as zero.
    if (margin < 0f)
    {
      margin = 0f;
    }

    switch (fill.m_enumLayout)
    {
      // Center draws at most the area's size on each axis, with the origin fractions and the
      // margin placing the top-left corner. For example, a 300×200 image in a 250×250 area is
      // drawn at 250×200.
      case BitmapFillLayout.Center:
        {
          float drawWidth = Math.Min(imageWidth, areaWidth);
          float drawHeight = Math.Min(imageHeight, areaHeight);
          float x = -origin.X * drawWidth + margin;
          float y = -origin.Y * drawHeight + margin;
          if (m_targetType == ElvaRo.Common.InternalEnums.Destination.FileSVG)
          {
            Matrix saved = m_vectorWriter.Transform;
            float offsetX = m_vectorWriter.Transform.OffsetX;
            float offsetY = m_vectorWriter.Transform.OffsetY;
            m_vectorWriter.Transform = new Matrix();
            m_vectorWriter.RotateTransform((float)(-angle));
            m_vectorWriter.TranslateTransform(position.X + offsetX, position.Y + offsetY, MatrixOrder.Append);
            m_vectorWriter.DrawImage(ConversionRoutines.ConvertToWinFormsImage(fill.m_image), x, y, drawWidth, drawHeight);
            m_vectorWriter.Transform = saved;
            return;
          }

          Matrix savedTransform = m_graphics.Transform;
          float graphicsOffsetX = m_graphics.Transform.OffsetX;
          float graphicsOffsetY = m_graphics.Transform.OffsetY;
          m_graphics.Transform = new Matrix();
          m_graphics.RotateTransform((float)(-angle));
          m_graphics.TranslateTransform(position.X + graphicsOffsetX, position.Y + graphicsOffsetY, MatrixOrder.Append);
          m_graphics.DrawImage(ConversionRoutines.ConvertToWinFormsImage(fill.m_image), x, y, drawWidth, drawHeight);
          m_graphics.Transform = savedTransform;
          return;
        }

      case BitmapFillLayout.Stretch:
        {
          float drawWidth = Math.Min(imageWidth, areaWidth);
          float drawHeight = Math.Min(imageHeight, areaHeight);
          float x = -origin.X * drawWidth + margin;
          float y = -origin.Y * drawHeight + margin;
          if (m_targetType == ElvaRo.Common.InternalEnums.Destination.FileSVG)
          {
            Matrix saved = m_vectorWriter.Transform;
            float offsetX = m_vectorWriter.Transform.OffsetX;
            float offsetY = m_vectorWriter.Transform.OffsetY;
            m_vectorWriter.Transform = new Matrix();
            m_vectorWriter.RotateTransform((float)(-angle));
            m_vectorWriter.TranslateTransform(position.X + offsetX, position.Y + offsetY, MatrixOrder.Append);
            // Stretch: when the image is smaller than the area on either axis, the transform is
            // scaled by area divided by image on both axes and the image is drawn at its own size.
            // For example, 100×50 into 200×200 scales by 2 and 4. Otherwise the image is drawn at
            // the area's size.
            if (imageHeight < areaHeight || imageWidth < areaWidth)
            {
              m_vectorWriter.ScaleTransform(areaWidth / imageWidth, areaHeight / imageHeight);
              m_vectorWriter.DrawImage(ConversionRoutines.ConvertToWinFormsImage(fill.m_image), x, y, imageWidth, imageHeight);
            }
            else
            {
              m_vectorWriter.DrawImage(ConversionRoutines.ConvertToWinFormsImage(fill.m_image), x, y, areaWidth, areaHeight);
            }

            m_vectorWriter.Transform = saved;
            return;
          }

          Matrix savedTransform = m_graphics.Transform;
          float graphicsOffsetX = m_graphics.Transform.OffsetX;
          float graphicsOffsetY = m_graphics.Transform.OffsetY;
          m_graphics.Transform = new Matrix();
          m_graphics.RotateTransform((float)(-angle));
          m_graphics.TranslateTransform(position.X + graphicsOffsetX, position.Y + graphicsOffsetY, MatrixOrder.Append);
          if (imageHeight < areaHeight || imageWidth < areaWidth)
          {
            m_graphics.ScaleTransform(areaWidth / imageWidth, areaHeight / imageHeight);
            m_graphics.DrawImage(ConversionRoutines.ConvertToWinFormsImage(fill.m_image), x, y, imageWidth, imageHeight);
          }
          else
          {
            m_graphics.DrawImage(ConversionRoutines.ConvertToWinFormsImage(fill.m_image), x, y, areaWidth, areaHeight);
          }

          m_graphics.Transform = savedTransform;
          return;
        }

      case BitmapFillLayout.Tile:
        {
          int columns = 1;
          // Tile: when the fill is rotated, the step between tiles is half a pixel smaller than
          // the image and each drawn tile is half a pixel larger, so neighbouring tiles overlap by
          // one pixel.
          if (angle != 0d)
          {
            imageWidth -= 0.5f;
            imageHeight -= 0.5f;
          }

          if (imageWidth > 0f)
          {
            // The number of tiles needed to cover the area is rounded up. A 250×100 area with
            // 100×40 tiles gives 3 columns and 3 rows, filled column by column from the
            // origin-shifted start.
            columns = (int)Math.Ceiling((double)areaWidth / (double)imageWidth);
          }

          int rows = 1;
          if (imageHeight > 0f)
          {
            rows = (int)Math.Ceiling((double)areaHeight / (double)imageHeight);
          }

          int tileCount = rows * columns * 2;
          int cellCount = columns * rows;
          PointF[] tilePositions = new PointF[cellCount];
          int index = 0;
          float startX = -origin.X * areaWidth;
          float startY = -origin.Y * areaHeight;
          if (tileCount > 0)
          {
            for (int column = 0; column < columns; column++)
            {
              for (int row = 0; row < rows; row++)
              {
                tilePositions[index].X = startX + imageWidth * column;
                tilePositions[index].Y = startY + imageHeight * row;
                index++;
              }
            }

            if (angle != 0d)
            {
              imageWidth++;
              imageHeight++;
            }

            if (m_targetType == ElvaRo.Common.InternalEnums.Destination.FileSVG)
            {
              Matrix saved = m_vectorWriter.Transform;
              float offsetX = m_vectorWriter.Transform.OffsetX;
              float offsetY = m_vectorWriter.Transform.OffsetY;
              m_vectorWriter.Transform = new Matrix();
              m_vectorWriter.RotateTransform((float)(-angle));
              m_vectorWriter.TranslateTransform(position.X + offsetX, position.Y + offsetY, MatrixOrder.Append);
              for (int i = 0; i < cellCount; i++)
              {
                m_vectorWriter.DrawImage(ConversionRoutines.ConvertToWinFormsImage(fill.m_image), tilePositions[i].X, tilePositions[i].Y, imageWidth, imageHeight);
              }

              m_vectorWriter.Transform = saved;
              return;
            }

            Matrix savedTransform = m_graphics.Transform;
            float graphicsOffsetX = m_graphics.Transform.OffsetX;
            float graphicsOffsetY = m_graphics.Transform.OffsetY;
            m_graphics.Transform = new Matrix();
            m_graphics.RotateTransform((float)(-angle));
            m_graphics.TranslateTransform(position.X + graphicsOffsetX, position.Y + graphicsOffsetY, MatrixOrder.Append);
            for (int i = 0; i < cellCount; i++)
            {
              m_graphics.DrawImage(ConversionRoutines.ConvertToWinFormsImage(fill.m_image), tilePositions[i].X, tilePositions[i].Y, imageWidth, imageHeight);
            }

            m_graphics.Transform = savedTransform;
            return;
          }

          break;
        }

      case BitmapFillLayout.Fit:
        {
          // Fit crops the source image to the area's aspect ratio using CalculateFitRange and
          // draws the cropped part into the full area. When the image is smaller than the area,
          // the transform and the source size are scaled by the same ratios. The converted image
          // is disposed after drawing.
          float drawWidth = Math.Min(imageWidth, areaWidth);
          float drawHeight = Math.Min(imageHeight, areaHeight);
          float x = -origin.X * drawWidth + margin;
          float y = -origin.Y * drawHeight + margin;
          float left = 0f;
          float top = 0f;
          float right = 1f;
          float bottom = 1f;
          CalculateFitRange(areaWidth, areaHeight, ref left, ref top, ref right, ref bottom, imageWidth, imageHeight);
          // The normalised range from CalculateFitRange is turned into a pixel source rectangle in
          // the image.
          RectangleF source = new RectangleF(left * imageWidth, top * imageHeight, (right - left) * imageWidth, (bottom - top) * imageHeight);
          Image image = ConversionRoutines.ConvertToWinFormsImage(fill.m_image);
          RectangleF destination = new RectangleF(x, y, areaWidth, areaHeight);
          if (m_targetType == ElvaRo.Common.InternalEnums.Destination.FileSVG)
          {
            Matrix saved = m_vectorWriter.Transform;
            float offsetX = m_vectorWriter.Transform.OffsetX;
            float offsetY = m_vectorWriter.Transform.OffsetY;
            m_vectorWriter.Transform = new Matrix();
            m_vectorWriter.RotateTransform((float)(-angle));
            m_vectorWriter.TranslateTransform(position.X + offsetX, position.Y + offsetY, MatrixOrder.Append);
            if (imageHeight < areaHeight && imageWidth < areaWidth)
            {
              m_vectorWriter.ScaleTransform(areaWidth / imageWidth, areaHeight / imageHeight);
              source.Width *= areaWidth / imageWidth;
              source.Height *= areaHeight / imageHeight;
            }
            else if (imageHeight < areaHeight)
            {
              m_vectorWriter.ScaleTransform(1f, areaHeight / imageHeight);
              source.Height *= areaHeight / imageHeight;
            }
            else if (imageWidth < areaWidth)
            {
              m_vectorWriter.ScaleTransform(areaWidth / imageWidth, 1f);
              source.Width *= areaWidth / imageWidth;
            }

            m_vectorWriter.DrawImage(image, destination, source, GraphicsUnit.Pixel);
            m_vectorWriter.Transform = saved;
          }
          else
          {
            Matrix saved = m_graphics.Transform;
            float offsetX = m_graphics.Transform.OffsetX;
            float offsetY = m_graphics.Transform.OffsetY;
            m_graphics.Transform = new Matrix();
            m_graphics.RotateTransform((float)(-angle));
            m_graphics.TranslateTransform(position.X + offsetX, position.Y + offsetY, MatrixOrder.Append);
            if (imageHeight < areaHeight && imageWidth < areaWidth)
            {
              m_graphics.ScaleTransform(areaWidth / imageWidth, areaHeight / imageHeight);
              source.Width *= areaWidth / imageWidth;
              source.Height *= areaHeight / imageHeight;
            }
            else if (imageHeight < areaHeight)
            {
              m_graphics.ScaleTransform(1f, areaHeight / imageHeight);
              source.Height *= areaHeight / imageHeight;
            }
            else if (imageWidth < areaWidth)
            {
              m_graphics.ScaleTransform(areaWidth / imageWidth, 1f);
              source.Width *= areaWidth / imageWidth;
            }

            m_graphics.DrawImage(image, destination, source, GraphicsUnit.Pixel);
            m_graphics.Transform = saved;
          }

          image.Dispose();
          break;
        }

      default:
        return;
    }
  }

  /// <summary>
  /// Trims the image's normalised source range so that its aspect ratio matches the area's. An
  /// image that is relatively taller than the area is cut equally at top and bottom; otherwise it
  /// is cut equally at left and right. Example: a 200×100 image (aspect 2) in a 100×100 area gives
  /// a scaled width of 200 and a cut of (200−100)/200/2 = 0.25, so left is 0.25 and right is 0.75.
  /// The pair that is not trimmed keeps the values passed in.
  /// </summary>
  protected static void CalculateFitRange(float width, float height, ref float left, ref float top, ref float right, ref float bottom, float imageWidth, float imageHeight)
  {
    float imageAspect = imageWidth / imageHeight;
    float areaAspect = width / height;
    if (imageAspect < areaAspect)
    {
      float scaledHeight = width / imageAspect;
      float verticalCut = (scaledHeight - height) / scaledHeight / 2f;
      top = verticalCut;
      bottom = 1f - verticalCut;
      return;
    }

    float scaledWidth = height * imageAspect;
    float horizontalCut = (scaledWidth - width) / scaledWidth / 2f;
    left = horizontalCut;
    right = 1f - horizontalCut;
  }

  /// <summary>
  /// Triangulates a rotated rectangle around each point. Linear, default or single-color gradients
  /// use two triangles per point (top-left, top-right, bottom-left, then top-right, bottom-right,
  /// bottom-left), which is six vertices. Any other gradient fans four triangles from the centre to
  /// consecutive corners, which is twelve vertices, with the last triangle wrapping back to corner
  /// 0.
  /// </summary>
  internal RenderPrimitive CreatePointRectangles(PointFloat[] points, PointShapeStyle style, int[] colors)
  {
    PointFloat[] vertices = null;
    int pointCount = points.Length;
    int cornerCount = 4;
    RenderPrimitive result = new RenderPrimitive(RenderPrimitive.PrimitiveKind.Triangles);
    PointFloat[] corners = new PointFloat[cornerCount];
    float halfWidth = (float)(style.m_dWidth / 2d);
    float halfHeight = (float)(style.m_dHeight / 2d);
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
      corners[i] = MathRoutines.Rotate(corners[i], -style.m_dAngle);
    }

    if (style.m_enumGradientFill == GradientFillPoint.Linear
      || style.m_enumGradientFill == default(GradientFillPoint)
      || style.m_color1RD == style.m_color2RD)
    {
      vertices = new PointFloat[points.Length * 2 * 3];
      int index = 0;
      // Corner indices for the two triangles: corner 3 is top-left, 0 top-right, 1 bottom-right
      // and 2 bottom-left, before rotation.
      int[] triangleCorners = { 3, 0, 2, 0, 1, 2 };
      for (int i = 0; i < pointCount; i++)
      {
        for (int k = 0; k < triangleCorners.Length; k++)
        {
          vertices[index].X = points[i].X + corners[triangleCorners[k]].X;
          vertices[index].Y = points[i].Y + corners[triangleCorners[k]].Y;
          index++;
        }
      }
    }
    else
    {
      vertices = new PointFloat[pointCount * cornerCount * 3];
      int index = 0;
      for (int i = 0; i < pointCount; i++)
      {
        for (int k = 0; k < cornerCount; k++)
        {
          vertices[index].X = points[i].X;
          vertices[index].Y = points[i].Y;
          index++;
          vertices[index].X = points[i].X + corners[k].X;
          vertices[index].Y = points[i].Y + corners[k].Y;
          index++;
          int nextCorner = k + 1;
          if (k == cornerCount - 1)
          {
            nextCorner = 0;
          }

          vertices[index].X = points[i].X + corners[nextCorner].X;
          vertices[index].Y = points[i].Y + corners[nextCorner].Y;
          index++;
        }
      }
    }

    result.AddPoints(vertices);
    return result;
  }

  /// <summary>
  /// Wraps points and their colors as a PointsColored primitive. Null points give an empty
  /// primitive, which DrawPrimitive skips.
  /// </summary>
  internal RenderPrimitive CreateColoredPoints(PointFloat[] points, ColorRD[] colors)
  {
    RenderPrimitive result = new RenderPrimitive(RenderPrimitive.PrimitiveKind.PointsColored);
    if (points != null)
    {
      result.AddPoints(points, colors);
    }

    return result;
  }

  /// <summary>
  /// Builds a 2-pixel sample line whose dash lengths come from the sample length, so that a few
  /// repeats fit. DashPattern entries are scaled by the 2-pixel width, hence the division. Example
  /// with length 60: Dash gives round(60/3/2) = 10, which means 20-pixel dashes and gaps. DashDot
  /// gives round(12.5) = 12 under banker's rounding, with a 2-pixel dot.
  /// </summary>
  internal RenderPrimitive CreateSampleLine(int length, PointFloat[] points, LineStyle style)
  {
    if (points == null || points.Length < 2)
    {
      return null;
    }

    RenderPrimitive line = new RenderPrimitive(RenderPrimitive.PrimitiveKind.LineStrip);
    line.StrokePen = new Pen(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(style.m_color));
    line.StrokePen.Width = 2f;
    line.StrokePen.DashStyle = DashStyle.Custom;
    line.StrokePen.EndCap = LineCap.Flat;
    line.StrokePen.StartCap = LineCap.Flat;
    line.StrokePen.LineJoin = LineJoin.MiterClipped;
    int dash;
    switch (style.m_enumPattern)
    {
      case LinePattern.Solid:
        line.StrokePen.DashStyle = DashStyle.Solid;
        break;
      case LinePattern.Dash:
        dash = (int)Math.Round(length / 3d / line.StrokePen.Width);
        line.StrokePen.DashPattern = new float[] { dash, dash };
        break;
      case LinePattern.DashDot:
        dash = (int)Math.Round(length / 2.4 / line.StrokePen.Width);
        line.StrokePen.DashPattern = new float[] { dash, dash, 2f / line.StrokePen.Width, dash };
        break;
      case LinePattern.Dot:
        dash = (int)Math.Round(length / 5d / line.StrokePen.Width);
        line.StrokePen.DashPattern = new float[] { dash, dash };
        break;
      case LinePattern.SmallDot:
        dash = (int)Math.Round(length / 7d / line.StrokePen.Width);
        line.StrokePen.DashPattern = new float[] { dash, dash };
        break;
      default:
        break;
    }

    line.AddPoints(points);
    return line;
  }

  /// <summary>
  /// Reports false. SetMultisampling, Flush, the color overload of ResetClipPaths and SetCulling
  /// have empty bodies in this class.
  /// </summary>
  internal bool UsesDirectX()
  {
    return false;
  }

  internal void SetMultisampling(bool enabled)
  {
  }

  /// <summary>
  /// Keeps the palette arrays as passed in.
  /// </summary>
  internal void SetPalette(ColorRD[] colors, float[][] positions)
  {
    m_paletteColors = colors;
    m_palettePositions = positions;
  }

  internal void Flush()
  {
  }

  /// <summary>
  /// Empty body: unlike the parameterless overload, it leaves the include and exclude paths as they
  /// are.
  /// </summary>
  internal void ResetClipPaths(ColorRD color)
  {
  }

  /// <summary>
  /// Anything that is not a RenderPrimitive becomes null through the as-cast and adds nothing to
  /// the exclude path.
  /// </summary>
  internal void ExcludeRegion(global::ElvaRo.RenderingEngine.DrawData region)
  {
    if (region == null)
    {
      return;
    }

    AddToPath(m_excludeClipPath, region as RenderPrimitive);
  }

  internal void SetCulling(global::ElvaRo.RenderingDefinitions.RenderState state, Cull cull)
  {
  }

  /// <summary>
  /// Draws the lines of a SeriesArrayPrimitive one series at a time. Each series gets its own clip
  /// rectangle and, when it has one, a clip area cut out of the fill region. A non-negative
  /// seriesIndex limits drawing to that one series. Because SetClipRect replaces the clip,
  /// clipFirst decides the result: true sets the rectangle and then narrows it with the paths,
  /// while false applies the paths and then lets the rectangle replace them. Each sub-primitive is
  /// disposed after it is drawn.
  /// </summary>
  internal void DrawClippedSeries(global::ElvaRo.RenderingEngine.DrawData primitive, global::ElvaRo.RenderingDefinitions.MultiSeriesCommonProperties data, bool clipFirst, int seriesIndex)
  {
    SeriesArrayPrimitive seriesLines = primitive as SeriesArrayPrimitive;
    if (seriesLines == null)
    {
      return;
    }

    // The number of series is taken from the color array, so ClipRects and SubPrimitives need at
    // least that many entries.
    int seriesCount = data.Color.Length;
    int first = 0;
    int last = seriesCount - 1;
    if (0 <= seriesIndex)
    {
      first = seriesIndex;
      last = first;
    }

    for (int i = first; i <= last; i++)
    {
      RectangleRD clip = data.ClipRects[i];
      if (clipFirst)
      {
        SetClipRect(clip);
      }

      if (data.ClipAreas != null && data.ClipAreas[i] != null)
      {
        ResetClipPaths(data.StencilClearColor);
        SetClipRegion(data.Fill as RenderPrimitive);
        AddExcludedRegion(data.ClipAreas[i] as RenderPrimitive);
        ApplyClipPaths();
      }

      if (!clipFirst)
      {
        SetClipRect(clip);
      }

      DrawPrimitive(seriesLines.SubPrimitives[i], true);
    }
  }

  /// <summary>
  /// Fills one rectangle per bar from a ring buffer of value rows (x1, y1, x2, y2), mapping values
  /// to pixels as (value − min) · scale + offset. Each transforms row holds min X, scale X, offset
  /// X, min Y, scale Y, offset Y, start index, bar count and bar width, in that order. Clipping for
  /// each bar follows the same clipFirst ordering as DrawClippedSeries.
  /// </summary>
  internal void DrawBarSeries(List<double[,]> values, List<ColorRD> colors, List<double[]> transforms, List<global::ElvaRo.RenderingDefinitions.RectType[]> barKinds, List<RectangleRD> clips, List<global::ElvaRo.RenderingEngine.DrawData> excludeRegions, ColorRD backgroundColor, global::ElvaRo.RenderingEngine.DrawData includeRegion, ref global::ElvaRo.RenderingEngine.DrawData cache, bool clipFirst, int seriesIndex)
  {
    if (values == null || values.Count < 1)
    {
      return;
    }

    int first = 0;
    int last = values.Count - 1;
    if (0 <= seriesIndex)
    {
      first = seriesIndex;
      last = first;
    }

    for (int series = first; series <= last; series++)
    {
      RectangleRD clip = clips[series];
      double[,] seriesValues = values[series];
      int valueCount = seriesValues.GetLength(0);
      ColorRD color = colors[series];
      double minX = transforms[series][0];
      double scaleX = transforms[series][1];
      double offsetX = transforms[series][2];
      double minY = transforms[series][3];
      double scaleY = transforms[series][4];
      double offsetY = transforms[series][5];
      float barWidth = (float)transforms[series][8];
      int startIndex = (int)transforms[series][6];
      int barCount = (int)transforms[series][7];
      RectangleRD bar = default(RectangleRD);

      for (int b = 0; b < barCount; b++)
      {
        // The index wraps once past the end of the buffer: with 100 rows, start 95 and 10 bars,
        // the bars use rows 95 to 99 and then 0 to 4.
        int index = b + startIndex;
        if (valueCount <= index)
        {
          index -= valueCount;
        }

        double x1 = seriesValues[index, 0];
        double y1 = seriesValues[index, 1];
        double x2 = seriesValues[index, 2];
        double y2 = seriesValues[index, 3];
        float xStart, xEnd, yEnd, yStart;
        // LowHigh and Low bars are horizontal bands barWidth thick, anchored at y1 or y2 depending
        // on the sign of scaleY. High and unlisted kinds are vertical, from y1 to y2, and are
        // centred on x1 with width barWidth when x1 equals x2.
        switch (barKinds[series][index])
        {
          case global::ElvaRo.RenderingDefinitions.RectType.LowHigh:
            xStart = (float)((x1 - minX) * scaleX + offsetX);
            xEnd = (float)((x2 - minX) * scaleX + offsetX);
            if (0d < scaleY)
            {
              yStart = (float)(offsetY + (y1 - minY) * scaleY);
              yEnd = yStart + barWidth;
            }
            else
            {
              yEnd = (float)(offsetY + (y2 - minY) * scaleY);
              yStart = yEnd - barWidth;
            }

            break;

          case global::ElvaRo.RenderingDefinitions.RectType.Low:
            xStart = (float)((x1 - minX) * scaleX + offsetX);
            xEnd = (float)((x2 - minX) * scaleX + offsetX);
            if (0d < scaleY)
            {
              yEnd = (float)(offsetY + (y2 - minY) * scaleY);
              yStart = yEnd - barWidth;
            }
            else
            {
              yStart = (float)(offsetY + (y1 - minY) * scaleY);
              yEnd = yStart + barWidth;
            }

            break;

          case global::ElvaRo.RenderingDefinitions.RectType.High:
          default:
            yStart = (float)(offsetY + (y1 - minY) * scaleY);
            yEnd = (float)(offsetY + (y2 - minY) * scaleY);
            xStart = (float)((x1 - minX) * scaleX + offsetX);
            if (x1 == x2)
            {
              xStart -= barWidth / 2f;
              xEnd = xStart + barWidth;
            }
            else
            {
              xStart = (float)((x1 - minX) * scaleX + offsetX);
              xEnd = (float)((x2 - minX) * scaleX + offsetX);
            }

            break;
        }

        bar.X = xStart;
        bar.Y = yStart;
        bar.Width = xEnd - xStart;
        bar.Height = yEnd - yStart;
        // Negative sizes are flipped. For xStart 30 and xEnd 20 the width is -10, so X moves to
        // the right edge at 20 and the width becomes 10. A zero size becomes 1 pixel so the bar
        // stays visible.
        if (bar.Width <= 0f)
        {
          bar.X = bar.Right;
          if (xStart == xEnd)
          {
            bar.Width = 1f;
          }
          else
          {
            bar.Width = xStart - xEnd;
          }
        }

        if (bar.Height <= 0f)
        {
          bar.Y = bar.Bottom;
          if (yStart == yEnd)
          {
            bar.Height = 1f;
          }
          else
          {
            bar.Height = yStart - yEnd;
          }
        }

        if (clipFirst)
        {
          SetClipRect(clip);
        }

        // The include region is shared by all series, while the exclude region belongs to each
        // series.
        if (excludeRegions[series] != null)
        {
          ResetClipPaths();
          SetClipRegion(includeRegion as RenderPrimitive);
          AddExcludedRegion(excludeRegions[series] as RenderPrimitive);
          ApplyClipPaths();
        }

        if (!clipFirst)
        {
          SetClipRect(clip);
        }

        // Each bar is drawn at once, through a rectangle primitive that is created and disposed
        // for that bar.
        FillRectangle(bar, color);
      }
    }
  }

  /// <summary>
  /// Prepares the line primitive for each series inside a SeriesArrayPrimitive. It creates one,
  /// disposing any other primitive held in the ref, or updates the existing one with the new data.
  /// Lines are rebuilt only when data.RequireRefresh is set. Each series is read from sample
  /// blocks, a point array or point blocks, in that order of priority, and a series with none of
  /// them keeps its previous line.
  /// </summary>
  internal void BuildSampledSeries(ref global::ElvaRo.RenderingEngine.DrawData primitive, double[][,] pointData, float[][][] sampleBlocks, double[][][,] pointBlocks, global::ElvaRo.RenderingDefinitions.MultiSeriesCommonProperties data, AxisValueBuffer layout)
  {
    SeriesArrayPrimitive seriesLines = primitive as SeriesArrayPrimitive;
    if (seriesLines == null)
    {
      if (primitive != null)
      {
        primitive.Dispose();
      }

      seriesLines = new SeriesArrayPrimitive(pointData, sampleBlocks, pointBlocks, data);
      primitive = seriesLines;
    }
    else
    {
      seriesLines.SetData(pointData, sampleBlocks, pointBlocks, data);
    }

    int seriesCount = data.Color.Length;
    if (!data.RequireRefresh)
    {
      return;
    }

    for (int series = 0; series < seriesCount; series++)
    {
      RenderPrimitive line = new RenderPrimitive(RenderPrimitive.PrimitiveKind.LineStrip);
      if (sampleBlocks[series] != null)
      {
        // Sample blocks form a ring buffer of float arrays. The loop starts at AllStartIndex,
        // wraps to 0 at the capacity and stops at the first null block. X is the first sample's
        // time stamp plus the index divided by the sampling frequency, so with a first stamp of 10
        // at 100 Hz, sample 250 lands at 12.5. The array is then trimmed to the samples actually
        // read.
        ChartPointFloat[] samples = new ChartPointFloat[data.PointCount[series]];
        int sampleIndex = 0;
        int block = data.AllStartIndex[series];
        int blockCapacity = sampleBlocks[series].GetLength(0);
        int blockCount = ElvaRo.RenderingEngine.Tools.CalculateCountBetweenIndexes(block, data.NewEndIndex[series], blockCapacity);
        double firstTimeStamp = m_chart.m_viewXY.m_listSampleDataBlockSeries[series].m_dFirstSampleTimeStamp;
        double samplingFrequency = m_chart.m_viewXY.m_listSampleDataBlockSeries[series].m_dSamplingFrequency;
        for (int r = 0; r < blockCount; r++)
        {
          if (sampleBlocks[series][block] == null)
          {
            break;
          }

          for (int s = 0; s < sampleBlocks[series][block].Length; s++)
          {
            samples[sampleIndex].X = (float)(firstTimeStamp + sampleIndex / samplingFrequency);
            samples[sampleIndex].Y = sampleBlocks[series][block][s];
            sampleIndex++;
          }

          block++;
          if (blockCapacity <= block)
          {
            block = 0;
          }
        }

        Array.Resize(ref samples, sampleIndex);
        AssignSeriesLine(data, layout, seriesLines, seriesCount, series, line, samples);
      }
      else if (pointData[series] != null)
      {
        // The point array holds x and y in each row, and half of RenderCount rows are used.
        int pointCount = data.RenderCount[series] / 2;
        PointDouble2D[] seriesPoints = new PointDouble2D[pointCount];
        for (int i = 0; i < pointCount; i++)
        {
          seriesPoints[i].X = pointData[series][i, 0];
          seriesPoints[i].Y = pointData[series][i, 1];
        }

        AssignSeriesLine(data, layout, seriesLines, seriesCount, series, line, seriesPoints);
      }
      else if (pointBlocks[series] != null)
      {
        // Point blocks are walked like the sample blocks, with each block adding its rows of x and
        // y.
        PointDouble2D[] seriesPoints = new PointDouble2D[data.PointCount[series]];
        int pointIndex = 0;
        int block = data.AllStartIndex[series];
        int blockCapacity = pointBlocks[series].GetLength(0);
        int blockCount = ElvaRo.RenderingEngine.Tools.CalculateCountBetweenIndexes(block, data.NewEndIndex[series], blockCapacity);
        for (int r = 0; r < blockCount; r++)
        {
          if (pointBlocks[series][block] == null)
          {
            break;
          }

          for (int s = 0; s < pointBlocks[series][block].GetLength(0); s++)
          {
            seriesPoints[pointIndex].X = pointBlocks[series][block][s, 0];
            seriesPoints[pointIndex].Y = pointBlocks[series][block][s, 1];
            pointIndex++;
          }

          block++;
          if (blockCapacity <= block)
          {
            block = 0;
          }
        }

        Array.Resize(ref seriesPoints, pointIndex);
        AssignSeriesLine(data, layout, seriesLines, seriesCount, series, line, seriesPoints);
      }
    }
  }

  /// <summary>
  /// Converts a series' chart points to screen points through the XY view's anapd, using the
  /// series' segment and axes. The points are clamped when the layout asks for it, and the line is
  /// stored in the series' slot with a round-join pen in the series' color and width.
  /// </summary>
  private void AssignSeriesLine(global::ElvaRo.RenderingDefinitions.MultiSeriesCommonProperties data, AxisValueBuffer layout, SeriesArrayPrimitive seriesLines, int seriesCount, int series, RenderPrimitive line, ChartPointFloat[] points)
  {
    float segmentTop = layout.m_coordsX[series];
    float segmentHeight = layout.m_coordsY[series];
    PointFloat[] screenPoints = ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(m_chart.m_viewXY.anapd(points, segmentTop, segmentHeight, layout.m_valuesX[series], layout.m_valuesY[series], layout.m_axesX[series], layout.m_axesY[series]));
    ClampToSegment(layout, series, segmentTop, segmentHeight, screenPoints);
    line.AddPoints(screenPoints);
    line.StrokePen = new Pen(Color.FromArgb(data.Color[series].Color), data.LineWidth[series]);
    line.StrokePen.LineJoin = LineJoin.Round;
    seriesLines.SubPrimitives[series] = line;
  }

  /// <summary>
  /// PointDouble2D overload of the same step; it calls anapf to fill chartPoints before converting
  /// them.
  /// </summary>
  private void AssignSeriesLine(global::ElvaRo.RenderingDefinitions.MultiSeriesCommonProperties data, AxisValueBuffer layout, SeriesArrayPrimitive seriesLines, int seriesCount, int series, RenderPrimitive line, PointDouble2D[] points)
  {
    float segmentTop = layout.m_coordsX[series];
    float segmentHeight = layout.m_coordsY[series];
    ChartPointFloat[] chartPoints = new ChartPointFloat[points.Length];
    m_chart.m_viewXY.anapf(0, points, segmentTop, segmentHeight, layout.m_valuesX[series], layout.m_valuesY[series], layout.m_axesX[series], layout.m_axesY[series], ref chartPoints);
    PointFloat[] screenPoints = ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(chartPoints); // anapf fills the chart's point type; the primitive takes the engine's
    ClampToSegment(layout, series, segmentTop, segmentHeight, screenPoints);
    line.AddPoints(screenPoints);
    line.StrokePen = new Pen(Color.FromArgb(data.Color[series].Color), data.LineWidth[series]);
    line.StrokePen.LineJoin = LineJoin.Round;
    seriesLines.SubPrimitives[series] = line;
  }

  /// <summary>
  /// Clamps only Y, and only when the series' limit mode is ClampToSegment. For example, a segment
  /// with top 100 and height 50 turns y 30 into 100 and y 170 into 150.
  /// </summary>
  private static void ClampToSegment(AxisValueBuffer layout, int series, float segmentTop, float segmentHeight, PointFloat[] screenPoints)
  {
    if (layout.m_limitYToSegment[series] != LimitYToSegment.ClampToSegment)
    {
      return;
    }

    float segmentBottom = segmentTop + segmentHeight;
    for (int i = 0; i < screenPoints.Length; i++)
    {
      if (screenPoints[i].Y < segmentTop)
      {
        screenPoints[i].Y = segmentTop;
      }
      else if (segmentBottom < screenPoints[i].Y)
      {
        screenPoints[i].Y = segmentBottom;
      }
    }
  }

  /// <summary>
  /// Hollow markers are drawn as separate line segments (Lines kind) with a pen in the style's
  /// first color.
  /// </summary>
  private static void PrepareHollowShape(global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData style, RenderPrimitive shapes)
  {
    shapes.FillBrush = new SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(style.m_color1));
    shapes.StrokePen = new Pen(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(style.m_color1));
    shapes.Kind = RenderPrimitive.PrimitiveKind.Lines;
  }

  /// <summary>
  /// Each hollow-shape helper asks the base rendering engine for the shape's vertices and
  /// visibility flags at the style's size and angle, then places them at every point.
  /// </summary>
  private static void CreateHollowSideband(PointFloat[] points, global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData style, RenderPrimitive shapes)
  {
    PrepareHollowShape(style, shapes);
    SharpDX.Vector2[] vertices;
    bool[] visible;
    ElvaRo.RenderingEngine.RenderingEngineBase.CreateSidebandCursorCommon((float)style.m_dWidth, (float)style.m_dHeight, (float)style.m_dAngle, out vertices, out visible);
    shapes.AddPoints(OffsetShapeVertices(points, vertices, visible));
  }

  private static void CreateHollowActiveSideband(PointFloat[] points, global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData style, RenderPrimitive shapes)
  {
    PrepareHollowShape(style, shapes);
    SharpDX.Vector2[] vertices;
    bool[] visible;
    ElvaRo.RenderingEngine.RenderingEngineBase.CreateActiveSidebandCursorCommon((float)style.m_dWidth, (float)style.m_dHeight, (float)style.m_dAngle, out vertices, out visible);
    shapes.AddPoints(OffsetShapeVertices(points, vertices, visible));
  }

  private static void CreateHollowHarmonic(PointFloat[] points, global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData style, RenderPrimitive shapes)
  {
    PrepareHollowShape(style, shapes);
    SharpDX.Vector2[] vertices;
    bool[] visible;
    ElvaRo.RenderingEngine.RenderingEngineBase.CreateHarmonicCursorCommon((float)style.m_dWidth, (float)style.m_dHeight, (float)style.m_dAngle, out vertices, out visible);
    shapes.AddPoints(OffsetShapeVertices(points, vertices, visible));
  }

  private static void CreateHollowBasic(PointFloat[] points, global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData style, RenderPrimitive shapes)
  {
    PrepareHollowShape(style, shapes);
    SharpDX.Vector2[] vertices;
    bool[] visible;
    ElvaRo.RenderingEngine.RenderingEngineBase.CreateBasicCursorCommon((float)style.m_dWidth, (float)style.m_dHeight, (float)style.m_dAngle, out vertices, out visible);
    shapes.AddPoints(OffsetShapeVertices(points, vertices, visible));
  }

  private static void CreateHollowTailed(PointFloat[] points, global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData style, RenderPrimitive shapes)
  {
    PrepareHollowShape(style, shapes);
    SharpDX.Vector2[] vertices;
    bool[] visible;
    ElvaRo.RenderingEngine.RenderingEngineBase.CreateTailedCursorCommon((float)style.m_dWidth, (float)style.m_dHeight, (float)style.m_dAngle, out vertices, out visible);
    shapes.AddPoints(OffsetShapeVertices(points, vertices, visible));
  }

  private static void CreateHollowTailedActive(PointFloat[] points, global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData style, RenderPrimitive shapes)
  {
    PrepareHollowShape(style, shapes);
    SharpDX.Vector2[] vertices;
    bool[] visible;
    ElvaRo.RenderingEngine.RenderingEngineBase.CreateTailedActiveCursorCommon((float)style.m_dWidth, (float)style.m_dHeight, (float)style.m_dAngle, out vertices, out visible);
    shapes.AddPoints(OffsetShapeVertices(points, vertices, visible));
  }

  private static void CreateHollowDefaultShape(PointFloat[] points, global::ElvaRo.WPF.ChartingMVVM.MarkerSymbolData style, RenderPrimitive shapes)
  {
    PrepareHollowShape(style, shapes);
    SharpDX.Vector2[] vertices;
    bool[] visible;
    ElvaRo.RenderingEngine.RenderingEngineBase.CreateBasicActiveCursorCommon((float)style.m_dWidth, (float)style.m_dHeight, (float)style.m_dAngle, out vertices, out visible);
    shapes.AddPoints(OffsetShapeVertices(points, vertices, visible));
  }

  /// <summary>
  /// Copies the visible template vertices onto each point in template order and trims the array to
  /// the number kept. For example, 2 points with 10 vertices, 8 of them visible, give 16 points.
  /// </summary>
  private static PointFloat[] OffsetShapeVertices(PointFloat[] points, SharpDX.Vector2[] vertices, bool[] visible)
  {
    int pointCount = points.Length;
    int vertexCount = vertices.Length;
    PointFloat[] result = new PointFloat[pointCount * vertexCount];
    int index = 0;
    for (int i = 0; i < pointCount; i++)
    {
      for (int k = 0; k < vertexCount; k++)
      {
        if (visible[k])
        {
          result[index].X = points[i].X + vertices[k].X;
          result[index].Y = points[i].Y + vertices[k].Y;
          index++;
        }
      }
    }

    // The array was sized for every vertex, so hidden ones leave unused space that this resize
    // removes.
    Array.Resize(ref result, index);
    return result;
  }
}
