/*
 * Draws chart geometry with GDI+ onto one of several destinations (a bitmap saved as an image
 * file, an EMF file, an SVG recorder, the form's off-screen bitmap or a print Graphics) and builds
 * the DrawDataGdi objects that describe that geometry. dycju reads the destination and file name
 * from the owner and creates hjsyz, or hjsza for SVG. dyckj then sends each primitive of a
 * geometry to hjsyz for every target but FileSVG, and to hjsza for FileSVG. dycjw ends the pass by
 * saving, copying to the screen or closing the file. Clipping lives in two GraphicsPath fields, an
 * include path and an exclude path, beside the rectangle stored by dycla, whose non-empty value
 * replaces any path clip. Most builder methods only return geometries for the caller to pass to
 * dyckj, which frees their pen and brush unless asked not to; the frame, check box and
 * single-marker methods build and draw at once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngines.Gdi;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WPF.BindableCharting;
using PointFloatRD = ElvaRo.RenderingDefinitions.PointFloat;
using gtaux = ElvaRo.SvgNet.SvgGraphics;
using gtate = ElvaRo.RenderingDefinitions.DrawColumnForArea;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// One instance serves one owner and chart. Its surface fields are replaced by dycju whenever
	/// the destination changes, and it must be disposed to release the bitmap, the metafile, the
	/// reference HDC and the two clip paths.
	/// </summary>
	internal class gtawf : IDisposable
	{
		/// <summary>
		/// Supplies the destination (botgm), the output file name (botgo) and, through its m_chart,
		/// the pixel size lmtct by lmtcs used for every bitmap this class creates.
		/// </summary>
		private gtawb m_owner;

		/// <summary>
		/// GDI+ surface for the image, EMF, form and print destinations. It stays unused for SVG
		/// output, where drawing is recorded into hjsza instead, and it is disposed here only when
		/// CanDisposeGraphics agrees.
		/// </summary>
		internal Graphics hjsyz;

		/// <summary>
		/// SVG recorder created by dycju for the FileSVG destination; it is set back to null once
		/// dycjw has written its text to the file.
		/// </summary>
		internal gtaux hjsza;

		/// <summary>
		/// Graphics over m_bitmap whose device context is held open for the whole life of
		/// m_metafile. It must get ReleaseHdc before Dispose, the order that both Dispose(bool) and
		/// dycjw keep.
		/// </summary>
		private Graphics m_metafileReferenceGraphics;

		private Metafile m_metafile;

		/// <summary>
		/// Pixel buffer for FileImage output. For FileEMF output it serves only as a
		/// reference-device bitmap. It is sized from the chart each time dycju runs.
		/// </summary>
		private Bitmap m_bitmap;

		private string m_fileName;

		/// <summary>
		/// Rectangle last given to dycla; an empty value means no rectangular clip. dyckg applies
		/// it again, and the SVG branch of dyckw reads it to clip each label.
		/// </summary>
		[NonSerialized]
		private RectangleRD m_clipRect;

		/// <summary>
		/// Destination copied from the owner by dycju. Every branch that chooses between hjsyz and
		/// hjsza reads this copy rather than the owner, and so does the choice of font scale.
		/// </summary>
		private global::ElvaRo.Common.InternalEnums.Destination m_target;

		internal bool hjszj;

		/// <summary>
		/// Chart used for the SVG recorder's size, message reporting, text measurement through its
		/// rendering device and the multi-series view data.
		/// </summary>
		private LightningChart m_chart;

		/// <summary>
		/// Set to true as the first step of Dispose(bool).
		/// </summary>
		internal bool hjszl;

		/// <summary>
		/// Lower and upper clamps for rectangle edges added to clip paths in AddGeometryToPath. A
		/// rectangle reaching far off screen still becomes a finite figure, at most 2,000,000 units
		/// per side.
		/// </summary>
		private const float MinCoordinate = -1E+06f;

		private const float MaxCoordinate = 1E+06f;

		/// <summary>
		/// Divisor applied to the horizontal DPI factor in GetFontScale for EMF targets. With
		/// DpiXFactor 1.5 the scale is 1.0; with 1.0 it is about 0.667.
		/// </summary>
		private const float DpiScaleDivisor = 1.5f;

		/// <summary>
		/// Colors and position arrays, stored together by dycma.
		/// </summary>
		private ColorRD[] m_colors;

		private float[][] m_positions;

		private bool m_reserved;

		/// <summary>
		/// False only while hjsyz is the chart's print Graphics, which this class borrows and so
		/// must not dispose.
		/// </summary>
		private bool m_ownsGraphics = true;

		internal bool hjszi = true;

		internal bool hjszm = true;

		[NonSerialized]
		private GraphicsPath m_includeClipPath = new GraphicsPath(FillMode.Winding);

		/// <summary>
		/// Shapes removed from the drawable area, applied with CombineMode.Exclude after the
		/// include path. dyckd replaces both paths with empty ones.
		/// </summary>
		[NonSerialized]
		private GraphicsPath m_excludeClipPath = new GraphicsPath(FillMode.Winding);

		/// <summary>
		/// Triangle-strip indices over the seven hexagon fill vertices: the center is 0 and the rim
		/// is 1 to 6. Triangulate skips triples with a repeated index, so the strip yields
		/// triangles that fan from the center across each pair of neighbouring rim vertices,
		/// including 6 to 1.
		/// </summary>
		private static uint[] HexagonIndices = new uint[]
		{
			0u,
			1u,
			2u,
			0u,
			3u,
			0u,
			4u,
			0u,
			5u,
			0u,
			6u,
			0u,
			1u
		};

		[NonSerialized]
		private static RectangleF MeasureLayoutRect = new RectangleF(0f, 0f, 2000f, 2000f);

		/// <summary>
		/// Builds the surface at once through Initialize, so the owner's destination and file name
		/// must already be set when this object is created.
		/// </summary>
		public gtawf(gtawb owner, LightningChart chart)
		{
			this.m_owner = owner;
			this.m_chart = chart;
			this.Initialize();
		}

		/// <summary>
		/// Releases GDI+ resources through Dispose(true) and suppresses finalization.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases owned resources only when disposing is true, but clears the surface references
		/// in both cases. The reference graphics releases its HDC before it is disposed, matching
		/// the GetHdc taken in dycju.
		/// </summary>
		private void Dispose(bool disposing)
		{
			this.hjszl = true;
			if (disposing)
			{
				if (this.CanDisposeGraphics())
				{
					this.hjsyz.Dispose();
				}
				if (this.m_metafileReferenceGraphics != null)
				{
					this.m_metafileReferenceGraphics.ReleaseHdc();
					this.m_metafileReferenceGraphics.Dispose();
				}
				if (this.m_metafile != null)
				{
					this.m_metafile.Dispose();
				}
				if (this.m_bitmap != null)
				{
					this.m_bitmap.Dispose();
				}
				if (this.m_includeClipPath != null)
				{
					this.m_includeClipPath.Dispose();
				}
				if (this.m_excludeClipPath != null)
				{
					this.m_excludeClipPath.Dispose();
				}
			}
			this.hjsyz = null;
			this.m_metafileReferenceGraphics = null;
			this.m_metafile = null;
			this.m_bitmap = null;
		}

		private void Initialize()
		{
			this.dycju();
		}

		/// <summary>
		/// Creates the drawing surface for the owner's current destination, first disposing any
		/// owned Graphics and bitmap from the previous pass. Image and EMF targets get new bitmaps
		/// of the chart's size, SVG gets a new recorder, Form draws into the view's cached bitmap,
		/// and Print borrows the chart's Graphics. A file destination with a null file name throws
		/// before anything is created.
		/// </summary>
		public void dycju()
		{
			if (this.CanDisposeGraphics())
			{
				this.hjsyz.Dispose();
				this.hjsyz = null;
			}
			if (this.m_bitmap != null)
			{
				this.m_bitmap.Dispose();
				this.m_bitmap = null;
			}
			this.m_target = this.m_owner.botgm;
			this.m_fileName = this.m_owner.botgo;
			// The previous ownership flag is kept so the default branch, which creates no surface,
			// can restore it. Every other branch ends with ownership true, except Print.
			bool ownsGraphics = this.m_ownsGraphics;
			this.m_ownsGraphics = true;
			switch (this.m_target)
			{
			case global::ElvaRo.Common.InternalEnums.Destination.FileImage:
				if (this.m_fileName == null)
				{
					throw new Exception(gtbbp.ljpln(27840));
				}
				if (this.m_bitmap != null)
				{
					this.m_bitmap.Dispose();
				}
				// The bitmap is written to disk only by dycjw, after hjsyz has been disposed.
				this.m_bitmap = new Bitmap(this.m_owner.m_chart.lmtct, this.m_owner.m_chart.lmtcs);
				this.hjsyz = Graphics.FromImage(this.m_bitmap);
				break;
			case global::ElvaRo.Common.InternalEnums.Destination.ClipboardEMF:
				// ClipboardEMF is rejected here and again in dycjw, so no surface is ever created
				// for it.
				throw new NotSupportedException(gtbbp.ljpln(27692));
			case global::ElvaRo.Common.InternalEnums.Destination.FileEMF:
				if (this.m_fileName == null)
				{
					throw new Exception(gtbbp.ljpln(28602));
				}
				if (this.m_bitmap != null)
				{
					this.m_bitmap.Dispose();
				}
				// For EMF this bitmap is only the reference device; nothing drawn to hjsyz lands
				// in it.
				this.m_bitmap = new Bitmap(this.m_owner.m_chart.lmtct, this.m_owner.m_chart.lmtcs);
				if (this.m_metafileReferenceGraphics != null)
				{
					this.m_metafileReferenceGraphics.ReleaseHdc();
					this.m_metafileReferenceGraphics.Dispose();
				}
				this.m_metafileReferenceGraphics = Graphics.FromImage(this.m_bitmap);
				if (this.m_metafile != null)
				{
					this.m_metafile.Dispose();
				}
				// Recording goes straight into the target file with EmfPlusDual, which stores both
				// EMF+ records and plain EMF records. The HDC taken from the reference graphics
				// stays in use until dycjw or Dispose calls ReleaseHdc.
				this.m_metafile = new Metafile(this.m_fileName, this.m_metafileReferenceGraphics.GetHdc(), EmfType.EmfPlusDual);
				this.hjsyz = Graphics.FromImage(this.m_metafile);
				break;
			case global::ElvaRo.Common.InternalEnums.Destination.FileSVG:
				if (this.m_fileName == null)
				{
					throw new Exception(gtbbp.ljpln(28584));
				}
				// dyckj and the text methods send all drawing for this target to hjsza, whatever
				// hjsyz holds.
				this.hjsza = new gtaux(this.m_chart.lmtct, this.m_chart.lmtcs);
				break;
			case global::ElvaRo.Common.InternalEnums.Destination.Form:
				// Only a View2D view has the off-screen bitmap; for any other view no surface is
				// created here.
				if (this.m_owner.m_chart.lmtbt != null && this.m_owner.m_chart.lmtbt is View2D)
				{
					View2D view2D = this.m_owner.m_chart.lmtbt as View2D;
					// m_bResizing is read before the bitmap work and written back after it, so
					// this method leaves the view's flag as it found it.
					bool resizing = view2D.m_bResizing;
					// The view's bitmap is reused when its size still matches the chart, so its
					// earlier contents remain until cleared. Otherwise it is disposed and replaced
					// with a bitmap of the new size.
					if (view2D.m_bitmapForm == null || view2D.m_bitmapForm.Width != this.m_owner.m_chart.lmtct || view2D.m_bitmapForm.Height != this.m_owner.m_chart.lmtcs)
					{
						if (view2D.m_bitmapForm != null)
						{
							view2D.m_bitmapForm.Dispose();
							view2D.m_bitmapForm = null;
						}
						view2D.m_bitmapForm = new Bitmap(this.m_owner.m_chart.lmtct, this.m_owner.m_chart.lmtcs);
					}
					this.hjsyz = Graphics.FromImage(view2D.m_bitmapForm);
					view2D.m_bResizing = resizing;
				}
				break;
			case global::ElvaRo.Common.InternalEnums.Destination.Print:
				// The print Graphics belongs to the chart. With ownership false,
				// CanDisposeGraphics keeps this class from disposing it.
				this.hjsyz = this.m_owner.m_chart.lmtch;
				this.m_ownsGraphics = false;
				break;
			default:
				// Any other destination keeps whatever surface and ownership flag the previous
				// call left.
				this.m_ownsGraphics = ownsGraphics;
				break;
			}
		}

		/// <summary>
		/// A Graphics may be disposed only if one exists, it was created here (ownership true) and
		/// the target is neither Print nor the enum's default value.
		/// </summary>
		private bool CanDisposeGraphics()
		{
			return this.hjsyz != null && this.m_target != global::ElvaRo.Common.InternalEnums.Destination.Print && this.m_target != default(global::ElvaRo.Common.InternalEnums.Destination) && this.m_ownsGraphics;
		}

		/// <summary>
		/// Ends a drawing pass for the current destination. The owned Graphics is disposed first,
		/// so that all drawing is flushed into the bitmap or metafile before it is saved or closed.
		/// After that, image output is saved and freed, the form bitmap is copied to the screen,
		/// SVG text is written, or the EMF file is closed by disposing the metafile and releasing
		/// the reference device.
		/// </summary>
		public void dycjw()
		{
			if (this.CanDisposeGraphics())
			{
				this.hjsyz.Dispose();
				this.hjsyz = null;
			}
			if (this.m_target == global::ElvaRo.Common.InternalEnums.Destination.FileImage)
			{
				// The format depends on whether the file name contains one of the encoded markers,
				// searched anywhere in the name. A name that matches none of them is saved as PNG.
				if (this.m_fileName.Contains(gtbbp.ljpln(28433)) || this.m_fileName.Contains(gtbbp.ljpln(28532)))
				{
					this.m_bitmap.Save(this.m_fileName, ImageFormat.Jpeg);
				}
				else if (this.m_fileName.Contains(gtbbp.ljpln(28542)))
				{
					this.m_bitmap.Save(this.m_fileName, ImageFormat.Gif);
				}
				else if (this.m_fileName.Contains(gtbbp.ljpln(28515)))
				{
					this.m_bitmap.Save(this.m_fileName, ImageFormat.Bmp);
				}
				else
				{
					this.m_bitmap.Save(this.m_fileName, ImageFormat.Png);
				}
				// The bitmap is freed after saving, so another pass needs dycju to create a new
				// one.
				this.m_bitmap.Dispose();
				this.m_bitmap = null;
			}
			else if (this.m_target == global::ElvaRo.Common.InternalEnums.Destination.ClipboardEMF)
			{
				throw new NotSupportedException(gtbbp.ljpln(28544));
			}
			else if (this.m_target == global::ElvaRo.Common.InternalEnums.Destination.Form)
			{
				// A temporary Graphics on the chart control receives the view's off-screen bitmap
				// at the origin. It is disposed whether or not the copy happened.
				Graphics graphics = this.m_owner.m_chart.CreateGraphics();
				// Nothing is copied when the chart is not valid or the view has no cached bitmap.
				if (graphics != null && this.m_owner != null && ChartExtensions.IsValid(this.m_owner.m_chart, false))
				{
					View2D view2D = this.m_owner.m_chart.lmtbt as View2D;
					Bitmap bitmap = null;
					if (view2D != null)
					{
						bitmap = view2D.m_bitmapForm;
					}
					if (bitmap != null)
					{
						graphics.DrawImage(bitmap, new Point(0, 0));
					}
				}
				if (graphics != null)
				{
					graphics.Dispose();
				}
			}
			else if (this.m_target == global::ElvaRo.Common.InternalEnums.Destination.FileSVG)
			{
				// The recorder's whole output is written as text, replacing any existing file, and
				// the recorder is dropped; a later pass needs dycju again.
				string text = this.hjsza.WriteSVGString();
				StreamWriter streamWriter = File.CreateText(this.m_fileName);
				streamWriter.Write(text);
				streamWriter.Close();
				this.hjsza = null;
			}
			else if (this.m_target == global::ElvaRo.Common.InternalEnums.Destination.FileEMF)
			{
				// Disposing the metafile after its Graphics closes the file written since dycju.
				// The reference graphics then releases its HDC before it is disposed.
				if (this.m_metafile != null)
				{
					this.m_metafile.Dispose();
					this.m_metafile = null;
				}
				if (this.m_metafileReferenceGraphics != null)
				{
					this.m_metafileReferenceGraphics.ReleaseHdc();
					this.m_metafileReferenceGraphics.Dispose();
					this.m_metafileReferenceGraphics = null;
				}
			}
		}

		/// <summary>
		/// Draws each geometry in order through dyckj and frees its pen and brush; dyckj skips a
		/// null entry.
		/// </summary>
		internal void dycjx(List<DrawDataGdi> geometries)
		{
			foreach (DrawDataGdi geometry in geometries)
			{
				this.dyckj(geometry, true);
			}
		}

		/// <summary>
		/// Adds the rectangle to the include path only; the clip changes when dycke runs.
		/// </summary>
		internal void dycjy(RectangleRD rect)
		{
			gtawf.AddRectangleToPath(this.m_includeClipPath, rect);
		}

		/// <summary>
		/// Adds every geometry's shape to the include path; only polygon, rectangle-list and
		/// triangle-list geometries contribute figures.
		/// </summary>
		internal void dycjz(List<DrawDataGdi> geometries)
		{
			foreach (DrawDataGdi geometry in geometries)
			{
				gtawf.AddGeometryToPath(this.m_includeClipPath, geometry);
			}
		}

		internal void dycka(DrawDataGdi geometry)
		{
			this.dyckc(geometry);
		}

		internal void dyckb(RectangleRD rect)
		{
			this.dycjy(rect);
		}

		/// <summary>
		/// Adds one geometry to the include path; null is ignored.
		/// </summary>
		internal void dyckc(DrawDataGdi geometry)
		{
			if (geometry == null)
			{
				return;
			}
			gtawf.AddGeometryToPath(this.m_includeClipPath, geometry);
		}

		/// <summary>
		/// Replaces both clip paths with new empty ones. The surface's current clip is not touched;
		/// only a later dycke or dycla changes it.
		/// </summary>
		internal void dyckd()
		{
			if (this.m_includeClipPath != null)
			{
				this.m_includeClipPath.Dispose();
			}
			if (this.m_excludeClipPath != null)
			{
				this.m_excludeClipPath.Dispose();
			}
			this.m_includeClipPath = new GraphicsPath(FillMode.Winding);
			this.m_excludeClipPath = new GraphicsPath(FillMode.Winding);
		}

		/// <summary>
		/// Applies the stored paths to whichever surface exists, preferring hjsyz. The include path
		/// is intersected with the current clip, then the exclude path is cut out of the result. An
		/// empty path is skipped, so with both paths empty the clip stays as it was.
		/// </summary>
		internal void dycke()
		{
			if (this.hjsyz != null)
			{
				if (this.m_includeClipPath != null && 0 < this.m_includeClipPath.PointCount)
				{
					this.hjsyz.SetClip(this.m_includeClipPath, CombineMode.Intersect);
				}
				if (this.m_excludeClipPath != null && 0 < this.m_excludeClipPath.PointCount)
				{
					this.hjsyz.SetClip(this.m_excludeClipPath, CombineMode.Exclude);
				}
			}
			else if (this.hjsza != null)
			{
				if (this.m_includeClipPath != null && 0 < this.m_includeClipPath.PointCount)
				{
					this.hjsza.SetClip(this.m_includeClipPath, CombineMode.Intersect);
				}
				if (this.m_excludeClipPath != null && 0 < this.m_excludeClipPath.PointCount)
				{
					this.hjsza.SetClip(this.m_excludeClipPath, CombineMode.Exclude);
				}
			}
		}

		/// <summary>
		/// Adds one geometry to the exclude path; null is ignored.
		/// </summary>
		internal void dyckf(DrawDataGdi geometry)
		{
			if (geometry == null)
			{
				return;
			}
			gtawf.AddGeometryToPath(this.m_excludeClipPath, geometry);
		}

		/// <summary>
		/// Applies the stored clip rectangle again through dycla. A non-empty rectangle replaces
		/// any path clip on the surface, though the paths themselves stay stored; an empty one also
		/// clears both paths. For SVG the recorder's exclude path is reset as well.
		/// </summary>
		internal void dyckg()
		{
			this.dycla(this.m_clipRect);
			if (this.hjsza != null)
			{
				this.hjsza.ResetExcludePath();
			}
		}

		/// <summary>
		/// Adds a rectangle with its coordinates truncated toward zero, so X 10.7 and width 5.9
		/// become 10 and 5. An empty rectangle adds nothing.
		/// </summary>
		private static void AddRectangleToPath(GraphicsPath path, RectangleRD rect)
		{
			if (rect.IsEmpty)
			{
				return;
			}
			Rectangle rectangle = new Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
			path.AddRectangle(rectangle);
		}

		/// <summary>
		/// Turns a geometry into path figures. A polygon needs at least three points, a rectangle
		/// list reads consecutive point pairs as opposite corners, and a triangle list reads
		/// consecutive triples. Other geometry types add nothing.
		/// </summary>
		private static void AddGeometryToPath(GraphicsPath path, DrawDataGdi geometry)
		{
			if (geometry == null)
			{
				return;
			}
			int count = geometry.m_points.Count;
			switch (geometry.m_ddType)
			{
			case DrawDataGdi.DDType.Polygon:
				if (3 <= count)
				{
					PointF[] polygon = new PointF[geometry.m_points.Count];
					for (int i = 0; i < polygon.Length; i++)
					{
						polygon[i] = new PointF(geometry.m_points[i].X, geometry.m_points[i].Y);
					}
					path.AddPolygon(polygon);
				}
				break;
			case DrawDataGdi.DDType.RectList:
				// Corners may come in either order. The pair (50,20),(10,80) gives left 10, right
				// 50, top 20 and bottom 80, a 40 by 60 rectangle. Each edge is clamped to the
				// coordinate limits before the size is taken.
				for (int j = 0; j < count; j += 2)
				{
					float left;
					float right;
					if (geometry.m_points[j + 1].X < geometry.m_points[j].X)
					{
						left = geometry.m_points[j + 1].X;
						right = geometry.m_points[j].X;
					}
					else
					{
						left = geometry.m_points[j].X;
						right = geometry.m_points[j + 1].X;
					}
					if (left < MinCoordinate)
					{
						left = MinCoordinate;
					}
					if (MaxCoordinate < right)
					{
						right = MaxCoordinate;
					}
					float width = right - left;
					float top;
					float bottom;
					if (geometry.m_points[j + 1].Y < geometry.m_points[j].Y)
					{
						top = geometry.m_points[j + 1].Y;
						bottom = geometry.m_points[j].Y;
					}
					else
					{
						top = geometry.m_points[j].Y;
						bottom = geometry.m_points[j + 1].Y;
					}
					if (top < MinCoordinate)
					{
						top = MinCoordinate;
					}
					if (MaxCoordinate < bottom)
					{
						bottom = MaxCoordinate;
					}
					float height = bottom - top;
					RectangleF rectangleF = new RectangleF(left, top, width, height);
					path.AddRectangle(rectangleF);
				}
				break;
			case DrawDataGdi.DDType.TriangleList:
			{
				PointF[] triangle = new PointF[3];
				int k = 0;
				while (k < count)
				{
					triangle[0] = new PointF(geometry.m_points[k].X, geometry.m_points[k++].Y);
					triangle[1] = new PointF(geometry.m_points[k].X, geometry.m_points[k++].Y);
					triangle[2] = new PointF(geometry.m_points[k].X, geometry.m_points[k++].Y);
					path.AddPolygon(triangle);
				}
				break;
			}
			}
		}

		/// <summary>
		/// Draws one geometry by its type and, when asked, frees its pen and brush afterwards, even
		/// if drawing failed. Drawing goes to hjsyz for every target but FileSVG and to hjsza for
		/// FileSVG; with neither surface available nothing is drawn. A geometry whose two point
		/// lists are both empty draws nothing.
		/// </summary>
		internal void dyckj(DrawDataGdi geometry, bool disposeAfterDrawing = true)
		{
			try
			{
				if (geometry != null && (0 < geometry.m_points.Count || 0 < geometry.m_points2nd.Count))
				{
					// The two flags test opposite target conditions, so they never both hold; each
					// primitive below goes to at most one surface.
					bool useGraphics = this.hjsyz != null && this.m_target != global::ElvaRo.Common.InternalEnums.Destination.FileSVG;
					bool useExporter = this.hjsza != null && this.m_target == global::ElvaRo.Common.InternalEnums.Destination.FileSVG;
					int count = geometry.m_points.Count;

					// Draws the collected run as one polyline when it has at least two points,
					// then clears it.
					void FlushPolyline(List<PointF> points)
					{
						if (1 < points.Count)
						{
							if (useGraphics)
							{
								this.hjsyz.DrawLines(geometry.m_pen, points.ToArray());
							}
							else if (useExporter)
							{
								this.hjsza.DrawLines(geometry.m_pen, points.ToArray());
							}
							points.Clear();
						}
					}

					switch (geometry.m_ddType)
					{
					// Each point gets the bitmap centered on it and rotated by the negated angle.
					// The current transform is replaced by a fresh one that keeps only the old
					// translation, so any scale or rotation set by a caller does not apply to
					// textures. The old transform is put back after each image.
					case DrawDataGdi.DDType.Texture:
						for (int i = 0; i < count; i++)
						{
							if (useGraphics)
							{
								Matrix transform = this.hjsyz.Transform;
								float offsetX = transform.OffsetX;
								float offsetY = transform.OffsetY;
								this.hjsyz.Transform = new Matrix();
								this.hjsyz.RotateTransform(-geometry.m_fBitmapAngle);
								this.hjsyz.TranslateTransform(geometry.m_points[i].X + offsetX, geometry.m_points[i].Y + offsetY, MatrixOrder.Append);
								this.hjsyz.DrawImage(geometry.m_bitmap, -geometry.m_fPointWidth / 2f, -geometry.m_fPointHeight / 2f, geometry.m_fPointWidth, geometry.m_fPointHeight);
								this.hjsyz.Transform = transform;
							}
							else if (useExporter)
							{
								Matrix exportTransform = this.hjsza.Transform;
								float exportOffsetX = exportTransform.OffsetX;
								float exportOffsetY = exportTransform.OffsetY;
								this.hjsza.Transform = new Matrix();
								this.hjsza.RotateTransform(-geometry.m_fBitmapAngle);
								// The SVG branch draws the bitmap at its own pixel size, centered
								// by subtracting half its width and height, instead of at the
								// point width and height.
								this.hjsza.TranslateTransform(geometry.m_points[i].X + exportOffsetX - ((Bitmap)geometry.m_bitmap).Width / 2, geometry.m_points[i].Y + exportOffsetY - ((Bitmap)geometry.m_bitmap).Height / 2, MatrixOrder.Append);
								this.hjsza.DrawBitmap((Bitmap)geometry.m_bitmap);
								this.hjsza.Transform = exportTransform;
							}
						}
						break;
					case DrawDataGdi.DDType.Points:
					{
						// Per-point colors are used only when there is exactly one color per
						// point. In that case one reused brush is recolored for each point, so its
						// initial red is always overwritten. Otherwise the geometry's brush fills
						// every ellipse.
						bool hasPointColors = geometry.m_colors.Count == geometry.m_points.Count;
						Brush brush = geometry.m_brush;
						using (SolidBrush solidBrush = new SolidBrush(Color.Red))
						{
							if (hasPointColors)
							{
								brush = solidBrush;
							}
							for (int i = 0; i < count; i++)
							{
								if (hasPointColors)
								{
									solidBrush.Color = ChartExtensions.ToDrawingColor(geometry.m_colors[i]);
								}
								if (useGraphics)
								{
									// Each ellipse is centered on its point: point (100,50) with
									// width 6 and height 4 fills the box at (97,48), 6 by 4.
									this.hjsyz.FillEllipse(brush, geometry.m_points[i].X - geometry.m_fPointWidth / 2f, geometry.m_points[i].Y - geometry.m_fPointHeight / 2f, geometry.m_fPointWidth, geometry.m_fPointHeight);
								}
								else if (useExporter)
								{
									this.hjsza.FillEllipse(brush, geometry.m_points[i].X - geometry.m_fPointWidth / 2f, geometry.m_points[i].Y - geometry.m_fPointHeight / 2f, geometry.m_fPointWidth, geometry.m_fPointHeight);
								}
							}
						}
						break;
					}
					// Every point takes its own color, so m_colors needs at least as many entries
					// as there are points.
					case DrawDataGdi.DDType.PointsColored:
						using (SolidBrush solidBrush = new SolidBrush(ChartExtensions.ToDrawingColor(geometry.m_colors[0])))
						{
							for (int i = 0; i < count; i++)
							{
								solidBrush.Color = ChartExtensions.ToDrawingColor(geometry.m_colors[i]);
								if (useGraphics)
								{
									this.hjsyz.FillEllipse(solidBrush, geometry.m_points[i].X - geometry.m_fPointWidth / 2f, geometry.m_points[i].Y - geometry.m_fPointHeight / 2f, geometry.m_fPointWidth, geometry.m_fPointHeight);
								}
								else if (useExporter)
								{
									this.hjsza.FillEllipse(solidBrush, geometry.m_points[i].X - geometry.m_fPointWidth / 2f, geometry.m_points[i].Y - geometry.m_fPointHeight / 2f, geometry.m_fPointWidth, geometry.m_fPointHeight);
								}
							}
						}
						break;
					// Points are read in pairs, each pair a separate segment. The color index is i
					// times the whole number of colors per point. With 8 colors for 4 points the
					// step is 2, so the segment starting at point 2 takes color 4. A segment whose
					// start index is at or beyond the color count is not drawn.
					case DrawDataGdi.DDType.CustomColoredPoints:
					{
						int colorStep = geometry.m_customcolors.Count / count;
						PointFloatRD[] points = geometry.m_points.ToArray();
						count = points.Length;
						for (int i = 0; i < count; i += 2)
						{
							if (i < geometry.m_customcolors.Count)
							{
								geometry.m_pen.Color = ChartExtensions.ToDrawingColor(geometry.m_customcolors[i * colorStep]);
								if (useGraphics)
								{
									this.hjsyz.DrawLine(geometry.m_pen, new PointF(points[i].X, points[i].Y), new PointF(points[i + 1].X, points[i + 1].Y));
								}
								else if (useExporter)
								{
									this.hjsza.DrawLine(geometry.m_pen, new PointF(points[i].X, points[i].Y), new PointF(points[i + 1].X, points[i + 1].Y));
								}
							}
						}
						break;
					}
					// Points are read in pairs, each pair an independent line. A NaN first point
					// advances by one, which realigns the pairs; a NaN second point drops that
					// pair. With A, NaN, B, C the pair A–NaN is skipped and B–C is drawn; with
					// NaN, A, B the line A–B is drawn.
					case DrawDataGdi.DDType.LineList:
					{
						int index = 0;
						count = geometry.m_points.Count;
						bool hasLineColors = geometry.m_colors.Count > 0;
						while (index < count - 1)
						{
							PointFloatRD point = geometry.m_points[index];
							if (point.IsNaN)
							{
								index++;
							}
							else
							{
								point = geometry.m_points[index + 1];
								if (!point.IsNaN)
								{
									// When any colors exist, each line takes the color of its
									// first point by recoloring the shared pen.
									if (hasLineColors)
									{
										geometry.m_pen.Color = ChartExtensions.ToDrawingColor(geometry.m_colors[index]);
									}
									if (useGraphics)
									{
										this.hjsyz.DrawLine(geometry.m_pen, new PointF(geometry.m_points[index].X, geometry.m_points[index].Y), new PointF(geometry.m_points[index + 1].X, geometry.m_points[index + 1].Y));
									}
									else if (useExporter)
									{
										this.hjsza.DrawLine(geometry.m_pen, new PointF(geometry.m_points[index].X, geometry.m_points[index].Y), new PointF(geometry.m_points[index + 1].X, geometry.m_points[index + 1].Y));
									}
								}
								index += 2;
							}
						}
						break;
					}
					// A NaN point ends the current polyline and starts a new one, so gaps appear
					// where data is missing.
					case DrawDataGdi.DDType.LineStrip:
					{
						List<PointF> points = new List<PointF>(8000);
						// Long strips are drawn in chunks of at most 8000 points that start every
						// 7999 points, so neighbouring chunks share one point and the line stays
						// joined. For 20000 points the chunks start at 0, 7999 and 15998 and hold
						// 8000, 8000 and 4002 points.
						if (8000 < count)
						{
							count = geometry.m_points.Count;
							for (int start = 0; start < count; start += 7999)
							{
								int chunkLength = 8000;
								if (geometry.m_points.Count - start < 8000)
								{
									chunkLength = geometry.m_points.Count - start;
								}
								for (int j = 0; j < chunkLength; j++)
								{
									PointFloatRD point = geometry.m_points[j + start];
									if (point.IsNaN)
									{
										FlushPolyline(points);
									}
									else
									{
										points.Add(new PointF(geometry.m_points[j + start].X, geometry.m_points[j + start].Y));
									}
								}
								FlushPolyline(points);
							}
						}
						else if (2 <= count)
						{
							// A strip of 8000 points or fewer is walked once; a strip with a
							// single point draws nothing.
							for (int i = 0; i < count; i++)
							{
								PointFloatRD point = geometry.m_points[i];
								if (point.IsNaN)
								{
									FlushPolyline(points);
								}
								else
								{
									points.Add(new PointF(geometry.m_points[i].X, geometry.m_points[i].Y));
								}
							}
							FlushPolyline(points);
						}
						break;
					}
					// Each point pair gives a rectangle's position and its opposite corner. The
					// size is the absolute difference, but the position is always the first point,
					// so the first point of a pair must be the top-left corner for the rectangle
					// to cover the pair.
					case DrawDataGdi.DDType.RectList:
						for (int i = 0; i < count; i += 2)
						{
							float width = (float)Math.Abs(geometry.m_points[i + 1].X - geometry.m_points[i].X);
							float height = (float)Math.Abs(geometry.m_points[i + 1].Y - geometry.m_points[i].Y);
							// The comparison with float.MaxValue is false for infinity and NaN, so
							// a pair with an infinite or undefined size is skipped.
							if (width <= float.MaxValue && height <= float.MaxValue)
							{
								RectangleF rectangleF = new RectangleF(geometry.m_points[i].X, geometry.m_points[i].Y, width, height);
								// With colors, each rectangle takes the color at its first point.
								if (0 < geometry.m_colors.Count)
								{
									if (useGraphics)
									{
										// On hjsyz, a rectangle exactly 1 wide or 1 high is drawn
										// as a single line from its location along its length
										// instead of being filled. SVG output always fills.
										if (rectangleF.Width == 1f)
										{
											using (Pen pen = new Pen(ChartExtensions.ToDrawingColor(geometry.m_colors[i])))
											{
												this.hjsyz.DrawLine(pen, rectangleF.Location, new PointF(rectangleF.Location.X, rectangleF.Location.Y + rectangleF.Size.Height));
											}
										}
										else if (rectangleF.Height == 1f)
										{
											using (Pen pen = new Pen(ChartExtensions.ToDrawingColor(geometry.m_colors[i])))
											{
												this.hjsyz.DrawLine(pen, rectangleF.Location, new PointF(rectangleF.Location.X + rectangleF.Size.Width, rectangleF.Location.Y));
											}
										}
										else
										{
											using (SolidBrush solidBrush = new SolidBrush(ChartExtensions.ToDrawingColor(geometry.m_colors[i])))
											{
												this.hjsyz.FillRectangle(solidBrush, rectangleF);
											}
										}
									}
									else if (useExporter)
									{
										using (SolidBrush solidBrush = new SolidBrush(ChartExtensions.ToDrawingColor(geometry.m_colors[i])))
										{
											this.hjsza.FillRectangle(solidBrush, rectangleF);
										}
									}
								}
								else if (useGraphics)
								{
									if (rectangleF.Width == 1f)
									{
										using (Pen pen = new Pen(geometry.m_brush))
										{
											this.hjsyz.DrawLine(pen, rectangleF.Location, new PointF(rectangleF.Location.X, rectangleF.Location.Y + rectangleF.Size.Height));
										}
									}
									else if (rectangleF.Height == 1f)
									{
										using (Pen pen = new Pen(geometry.m_brush))
										{
											this.hjsyz.DrawLine(pen, rectangleF.Location, new PointF(rectangleF.Location.X + rectangleF.Size.Width, rectangleF.Location.Y));
										}
									}
									else
									{
										this.hjsyz.FillRectangle(geometry.m_brush, rectangleF);
									}
								}
								else if (useExporter)
								{
									this.hjsza.FillRectangle(geometry.m_brush, rectangleF);
								}
							}
						}
						break;
					// Points are read in triples. A triangle takes the color stored at its third
					// vertex, because i has already moved past that vertex when the brush is made.
					case DrawDataGdi.DDType.TriangleList:
					{
						PointF[] triangle = new PointF[3];
						int i = 0;
						while (i < count)
						{
							triangle[0] = new PointF(geometry.m_points[i].X, geometry.m_points[i++].Y);
							triangle[1] = new PointF(geometry.m_points[i].X, geometry.m_points[i++].Y);
							triangle[2] = new PointF(geometry.m_points[i].X, geometry.m_points[i++].Y);
							if (0 < geometry.m_colors.Count)
							{
								using (Brush brush = new SolidBrush(ChartExtensions.ToDrawingColor(geometry.m_colors[i - 1])))
								{
									if (useGraphics)
									{
										this.hjsyz.FillPolygon(brush, triangle);
									}
									else if (useExporter)
									{
										this.hjsza.FillPolygon(brush, triangle);
									}
								}
							}
							else if (useGraphics)
							{
								this.hjsyz.FillPolygon(geometry.m_brush, triangle);
							}
							else if (useExporter)
							{
								this.hjsza.FillPolygon(geometry.m_brush, triangle);
							}
						}
						break;
					}
					// The whole point list is filled as one polygon with the geometry's brush.
					case DrawDataGdi.DDType.Polygon:
						if (useGraphics)
						{
							this.hjsyz.FillPolygon(geometry.m_brush, geometry.m_points.ConvertAll(p => new PointF(p.X, p.Y)).ToArray());
						}
						else if (useExporter)
						{
							this.hjsza.FillPolygon(geometry.m_brush, geometry.m_points.ConvertAll(p => new PointF(p.X, p.Y)).ToArray());
						}
						break;
					// Points are split into polygons of the fixed size and any remainder is
					// dropped: 10 points with 4 per polygon give 2 polygons. With colors, each
					// polygon gets a new brush in the color of its first vertex, disposed right
					// after the fill.
					case DrawDataGdi.DDType.PolygonListFixed:
					{
						int polygonCount = geometry.m_points.Count / geometry.m_iFixedPolygonPointCountPerPolygon;
						int offset = 0;
						PointF[] polygon = new PointF[geometry.m_iFixedPolygonPointCountPerPolygon];
						PointF[] allPoints = geometry.m_points.ConvertAll(p => new PointF(p.X, p.Y)).ToArray();
						SolidBrush solidBrush = null;
						Color color = Color.Black;
						for (int i = 0; i < polygonCount; i++)
						{
							Array.Copy(allPoints, offset, polygon, 0, geometry.m_iFixedPolygonPointCountPerPolygon);
							if (0 < geometry.m_colors.Count)
							{
								if (solidBrush == null || color != ChartExtensions.ToDrawingColor(geometry.m_colors[offset]))
								{
									color = ChartExtensions.ToDrawingColor(geometry.m_colors[offset]);
									solidBrush = new SolidBrush(color);
								}
								if (useGraphics)
								{
									this.hjsyz.FillPolygon(solidBrush, polygon);
								}
								else if (useExporter)
								{
									this.hjsza.FillPolygon(solidBrush, polygon);
								}
								if (solidBrush != null)
								{
									solidBrush.Dispose();
									solidBrush = null;
								}
							}
							else if (useGraphics)
							{
								this.hjsyz.FillPolygon(geometry.m_brush, polygon);
							}
							else if (useExporter)
							{
								this.hjsza.FillPolygon(geometry.m_brush, polygon);
							}
							offset += geometry.m_iFixedPolygonPointCountPerPolygon;
						}
						break;
					}
					// First the main point list is filled as colored triangles, exactly like a
					// triangle list. Then the second point list, if any, is filled the same way.
					// It takes colors from m_customcolors when m_colors is non-empty and the index
					// exists there, and otherwise uses the geometry's brush.
					case DrawDataGdi.DDType.Hexagon:
					{
						PointF[] triangle = new PointF[3];
						int i = 0;
						while (i < count)
						{
							triangle[0] = new PointF(geometry.m_points[i].X, geometry.m_points[i++].Y);
							triangle[1] = new PointF(geometry.m_points[i].X, geometry.m_points[i++].Y);
							triangle[2] = new PointF(geometry.m_points[i].X, geometry.m_points[i++].Y);
							if (0 < geometry.m_colors.Count)
							{
								using (Brush brush = new SolidBrush(ChartExtensions.ToDrawingColor(geometry.m_colors[i - 1])))
								{
									if (useGraphics)
									{
										this.hjsyz.FillPolygon(brush, triangle);
									}
									else if (useExporter)
									{
										this.hjsza.FillPolygon(brush, triangle);
									}
								}
							}
							else if (useGraphics)
							{
								this.hjsyz.FillPolygon(geometry.m_brush, triangle);
							}
							else if (useExporter)
							{
								this.hjsza.FillPolygon(geometry.m_brush, triangle);
							}
						}
						i = 0;
						count = geometry.m_points2nd.Count;
						while (i < count)
						{
							triangle[0] = new PointF(geometry.m_points2nd[i].X, geometry.m_points2nd[i++].Y);
							triangle[1] = new PointF(geometry.m_points2nd[i].X, geometry.m_points2nd[i++].Y);
							triangle[2] = new PointF(geometry.m_points2nd[i].X, geometry.m_points2nd[i++].Y);
							if (0 < geometry.m_colors.Count && i - 1 < geometry.m_customcolors.Count)
							{
								using (Brush brush = new SolidBrush(ChartExtensions.ToDrawingColor(geometry.m_customcolors[i - 1])))
								{
									if (useGraphics)
									{
										this.hjsyz.FillPolygon(brush, triangle);
									}
									else if (useExporter)
									{
										this.hjsza.FillPolygon(brush, triangle);
									}
								}
							}
							else if (useGraphics)
							{
								this.hjsyz.FillPolygon(geometry.m_brush, triangle);
							}
							else if (useExporter)
							{
								this.hjsza.FillPolygon(geometry.m_brush, triangle);
							}
						}
						break;
					}
					}
				}
			}
			catch (Exception ex)
			{
				// Only failures whose HRESULT equals one of these two values are reported, as an
				// information message. Any other exception is swallowed, and the geometry is left
				// partly drawn.
				int overflowHResult = -2146233066;
				int genericFailureHResult = -2147467259;
				if (Marshal.GetHRForException(ex).Equals(overflowHResult) || Marshal.GetHRForException(ex).Equals(genericFailureHResult))
				{
					this.m_chart.ReportChartMessage(MessageSeverity.Information, MessageType.DrawingOfImageFailed, this, gtbbp.ljpln(28499), ex.StackTrace, false, ex);
				}
			}
			// This runs after the try block, so the pen and brush are freed even when drawing
			// threw.
			if (disposeAfterDrawing)
			{
				gtawf.dyckk(geometry);
			}
		}

		/// <summary>
		/// Disposes a geometry's brush and pen and sets both fields to null, so a second call finds
		/// nothing to free. The bitmap and the point lists are left alone.
		/// </summary>
		public static void dyckk(DrawDataGdi geometry)
		{
			if (geometry != null)
			{
				if (geometry.m_brush != null)
				{
					geometry.m_brush.Dispose();
					geometry.m_brush = null;
				}
				if (geometry.m_pen != null)
				{
					geometry.m_pen.Dispose();
					geometry.m_pen = null;
				}
			}
		}

		/// <summary>
		/// Instance wrapper over dyckk.
		/// </summary>
		public void dyckl(DrawDataGdi geometry)
		{
			gtawf.dyckk(geometry);
		}

		/// <summary>
		/// Clips a segment to the box from (0,0) to (width,height) and appends either two points or
		/// none. A segment fully inside is kept, and one lying entirely beyond a single side is
		/// dropped. Vertical and horizontal segments are clamped coordinate by coordinate; any
		/// other segment is cut against the four borders with MathRoutines.LineIntersection.
		/// </summary>
		private static void ClipSegment(List<PointF> output, int width, int height, PointF start, PointF end, bool keepDirection)
		{
			if (0f <= start.X && start.X <= (float)width && 0f <= end.X && end.X <= (float)width && 0f <= start.Y && start.Y <= (float)height && 0f <= end.Y && end.Y <= (float)height)
			{
				output.Add(start);
				output.Add(end);
				return;
			}
			if (start.X < 0f && end.X < 0f)
			{
				return;
			}
			if (start.Y < 0f && end.Y < 0f)
			{
				return;
			}
			if (width < start.X && width < end.X)
			{
				return;
			}
			if (height < start.Y && height < end.Y)
			{
				return;
			}
			PointF clippedStart;
			PointF clippedEnd;
			// Vertical case: only Y needs clamping. For example, start (5,-10) and end (5,50) with
			// height 40 become (5,0) and (5,40).
			if (start.X == end.X)
			{
				if (start.Y < 0f && start.Y < end.Y)
				{
					clippedStart = new PointF(start.X, 0f);
					if (height < end.Y)
					{
						clippedEnd = new PointF(end.X, height);
					}
					else
					{
						clippedEnd = new PointF(end.X, end.Y);
					}
				}
				else if (end.Y < 0f && end.Y < start.Y)
				{
					clippedEnd = new PointF(end.X, 0f);
					if (height < start.Y)
					{
						clippedStart = new PointF(start.X, height);
					}
					else
					{
						clippedStart = new PointF(start.X, start.Y);
					}
				}
				else if (height < start.Y && end.Y < start.Y)
				{
					clippedStart = new PointF(start.X, height);
					if (end.Y < 0f)
					{
						clippedEnd = new PointF(end.X, 0f);
					}
					else
					{
						clippedEnd = new PointF(end.X, end.Y);
					}
				}
				else if (height < end.Y && start.Y < end.Y)
				{
					clippedEnd = new PointF(end.X, height);
					if (start.Y < 0f)
					{
						clippedStart = new PointF(start.X, 0f);
					}
					else
					{
						clippedStart = new PointF(start.X, start.Y);
					}
				}
				else
				{
					clippedStart = new PointF(start.X, start.Y);
					clippedEnd = new PointF(end.X, end.Y);
				}
				output.Add(clippedStart);
				output.Add(clippedEnd);
				return;
			}
			if (start.Y == end.Y)
			{
				if (start.X < 0f && start.X < end.X)
				{
					clippedStart = new PointF(0f, start.Y);
					if (width < end.X)
					{
						clippedEnd = new PointF(width, end.Y);
					}
					else
					{
						clippedEnd = new PointF(end.X, end.Y);
					}
				}
				else if (end.X < 0f && end.X < start.X)
				{
					clippedEnd = new PointF(0f, end.Y);
					if (width < start.X)
					{
						clippedStart = new PointF(width, start.Y);
					}
					else
					{
						clippedStart = new PointF(start.X, start.Y);
					}
				}
				else if (width < start.X && end.Y < start.Y)
				{
					clippedStart = new PointF(width, start.Y);
					if (end.X < 0f)
					{
						clippedEnd = new PointF(0f, end.Y);
					}
					else
					{
						clippedEnd = new PointF(end.X, end.Y);
					}
				}
				else if (width < end.X && start.X < end.X)
				{
					clippedEnd = new PointF(width, end.Y);
					if (start.X < 0f)
					{
						clippedStart = new PointF(0f, start.Y);
					}
					else
					{
						clippedStart = new PointF(start.X, start.Y);
					}
				}
				else
				{
					clippedStart = new PointF(start.X, start.Y);
					clippedEnd = new PointF(end.X, end.Y);
				}
				output.Add(clippedStart);
				output.Add(clippedEnd);
				return;
			}
			// Closed outline of the box, walked as the left, top, right and bottom edges, so
			// border[i] to border[i+1] covers each side once.
			PointFloatRD[] border = new PointFloatRD[]
			{
				new PointFloatRD(0f, height),
				new PointFloatRD(0f, 0f),
				new PointFloatRD(width, 0f),
				new PointFloatRD(width, height),
				new PointFloatRD(0f, height)
			};
			PointFloatRD startPoint = new PointFloatRD(start.X, start.Y);
			PointFloatRD endPoint = new PointFloatRD(end.X, end.Y);
			List<PointFloatRD> intersections = new List<PointFloatRD>(2);
			for (int i = 0; i < 4; i++)
			{
				PointFloatRD intersection;
				if (MathRoutines.LineIntersection(startPoint, endPoint, border[i], border[i + 1], out intersection))
				{
					intersections.Add(intersection);
				}
			}
			// The segment's angle is used to order the output so it runs the same way as the
			// input; angles are compared with a 0.1 tolerance.
			double segmentAngle = MathRoutines.CalcAngleOfLineVectorFloat(startPoint, endPoint);
			// Two border hits mean the segment crosses the box, and the hits are the clipped ends.
			// With keepDirection they are swapped when needed to match the input direction;
			// without it they keep the order of the border walk.
			if (2 == intersections.Count)
			{
				if (keepDirection)
				{
					double clippedAngle = MathRoutines.CalcAngleOfLineVectorFloat(intersections[0], intersections[1]);
					if (Math.Abs(segmentAngle - clippedAngle) < 0.1)
					{
						output.Add(new PointF(intersections[0].X, intersections[0].Y));
						output.Add(new PointF(intersections[1].X, intersections[1].Y));
						return;
					}
					output.Add(new PointF(intersections[1].X, intersections[1].Y));
					output.Add(new PointF(intersections[0].X, intersections[0].Y));
					return;
				}
				output.Add(new PointF(intersections[0].X, intersections[0].Y));
				output.Add(new PointF(intersections[1].X, intersections[1].Y));
				return;
			}
			// One hit means one end is inside. That end is paired with the hit, ordered to follow
			// the input direction. With no hit, and the segment not fully inside, nothing is
			// appended.
			if (1 == intersections.Count)
			{
				PointF intersectionPoint = new PointF(intersections[0].X, intersections[0].Y);
				if (0f <= start.X && start.X <= width && 0f <= start.Y && start.Y <= height)
				{
					double startAngle = MathRoutines.CalcAngleOfLineVectorFloat(startPoint, intersections[0]);
					if (Math.Abs(segmentAngle - startAngle) < 0.1)
					{
						output.Add(start);
						output.Add(intersectionPoint);
						return;
					}
					output.Add(intersectionPoint);
					output.Add(start);
					return;
				}
				double endAngle = MathRoutines.CalcAngleOfLineVectorFloat(endPoint, intersections[0]);
				if (Math.Abs(segmentAngle - endAngle) < 0.1)
				{
					output.Add(end);
					output.Add(intersectionPoint);
					return;
				}
				output.Add(intersectionPoint);
				output.Add(end);
			}
		}

		/// <summary>
		/// Builds an unfilled line geometry from a LineStyle: a strip joins all points, while a
		/// list draws each pair separately. It returns null for fewer than two points. Pen width
		/// and color come from the style; caps and joins come from roundCaps.
		/// </summary>
		public DrawDataGdi dyckn(PointFloatRD[] points, bool asLineList, LineStyle lineStyle, bool roundCaps)
		{
			if (points == null || points.Length < 2)
			{
				return null;
			}
			DrawDataGdi geometry = new DrawDataGdi(asLineList ? DrawDataGdi.DDType.LineList : DrawDataGdi.DDType.LineStrip)
			{
				m_pen = new Pen(ChartExtensions.ToDrawingColor(lineStyle.natja))
				{
					Width = (float)lineStyle.m_dWidth,
					DashStyle = DashStyle.Custom
				}
			};
			if (roundCaps)
			{
				geometry.m_pen.EndCap = LineCap.Round;
				geometry.m_pen.StartCap = LineCap.Round;
				geometry.m_pen.LineJoin = LineJoin.Round;
			}
			else
			{
				geometry.m_pen.EndCap = LineCap.Flat;
				geometry.m_pen.StartCap = LineCap.Flat;
				geometry.m_pen.LineJoin = LineJoin.MiterClipped;
			}
			// GDI+ dash lengths are multiples of the pen width. Dash with pattern scale 3 gives
			// [6, 6], which is 12-pixel dashes and gaps at width 2. Dot uses the width itself, so
			// width 2 and scale 3 give [2, 6]: a 4-pixel dot and a 12-pixel gap.
			switch (lineStyle.m_enumPattern)
			{
			case LinePattern.Solid:
				geometry.m_pen.DashStyle = DashStyle.Solid;
				break;
			case LinePattern.Dash:
				geometry.m_pen.DashPattern = new float[]
				{
					(float)(lineStyle.m_iPatternScale * 2),
					(float)(lineStyle.m_iPatternScale * 2)
				};
				break;
			case LinePattern.DashDot:
				geometry.m_pen.DashPattern = new float[]
				{
					(float)(lineStyle.m_iPatternScale * 2),
					(float)lineStyle.m_iPatternScale,
					(float)lineStyle.m_iPatternScale,
					(float)lineStyle.m_iPatternScale
				};
				break;
			case LinePattern.Dot:
				geometry.m_pen.DashPattern = new float[]
				{
					(float)lineStyle.m_dWidth,
					(float)lineStyle.m_dWidth * lineStyle.m_iPatternScale
				};
				break;
			case LinePattern.SmallDot:
				geometry.m_pen.DashPattern = new float[]
				{
					(float)lineStyle.m_iPatternScale,
					(float)lineStyle.m_iPatternScale
				};
				break;
			}
			geometry.AddPoints(points);
			return geometry;
		}

		/// <summary>
		/// Same construction as dyckn, but from raw values: an ARGB color, a float width, and a
		/// pattern and scale passed separately.
		/// </summary>
		public DrawDataGdi dycko(PointFloatRD[] points, bool asLineList, float width, ElvaRo.RenderingDefinitions.LinePattern pattern, int patternScale, ElvaRo.RenderingDefinitions.LineAntialias gap, int argbColor, ElvaRo.RenderingDefinitions.LineJointMitering corners, bool dxsye, bool roundCaps)
		{
			if (points == null || points.Length < 2)
			{
				return null;
			}
			DrawDataGdi geometry = new DrawDataGdi(asLineList ? DrawDataGdi.DDType.LineList : DrawDataGdi.DDType.LineStrip)
			{
				m_pen = new Pen(Color.FromArgb(argbColor))
				{
					Width = width,
					DashStyle = DashStyle.Custom
				}
			};
			if (roundCaps)
			{
				geometry.m_pen.EndCap = LineCap.Round;
				geometry.m_pen.StartCap = LineCap.Round;
				geometry.m_pen.LineJoin = LineJoin.Round;
			}
			else
			{
				geometry.m_pen.EndCap = LineCap.Flat;
				geometry.m_pen.StartCap = LineCap.Flat;
				geometry.m_pen.LineJoin = LineJoin.MiterClipped;
			}
			switch (pattern)
			{
			case ElvaRo.RenderingDefinitions.LinePattern.Solid:
				geometry.m_pen.DashStyle = DashStyle.Solid;
				break;
			case ElvaRo.RenderingDefinitions.LinePattern.Dash:
				geometry.m_pen.DashPattern = new float[]
				{
					(float)(patternScale * 2),
					(float)(patternScale * 2)
				};
				break;
			case ElvaRo.RenderingDefinitions.LinePattern.DashDot:
				geometry.m_pen.DashPattern = new float[]
				{
					(float)(patternScale * 2),
					(float)patternScale,
					(float)patternScale,
					(float)patternScale
				};
				break;
			case ElvaRo.RenderingDefinitions.LinePattern.Dot:
				geometry.m_pen.DashPattern = new float[]
				{
					width,
					width * patternScale
				};
				break;
			case ElvaRo.RenderingDefinitions.LinePattern.SmallDot:
				geometry.m_pen.DashPattern = new float[]
				{
					(float)patternScale,
					(float)patternScale
				};
				break;
			}
			geometry.AddPoints(points);
			return geometry;
		}

		/// <summary>
		/// Builds a line geometry into the ref argument and leaves the argument untouched when
		/// there are fewer than two points. The nested initializer sets width and dash style on the
		/// pen that the DrawDataGdi constructor must already have created; no pen or color is
		/// assigned here.
		/// </summary>
		internal void dyckp(PointFloatRD[] points, bool asLineList, float width, ElvaRo.RenderingDefinitions.LinePattern pattern, int patternScale, ElvaRo.RenderingDefinitions.LineAntialias gap, int argbColor, ElvaRo.RenderingDefinitions.LineJointMitering corners, bool roundCaps, bool dxsyf, int[] argbColors, ref DrawDataGdi geometry)
		{
			if (points == null || points.Length < 2)
			{
				return;
			}
			geometry = new DrawDataGdi(asLineList ? DrawDataGdi.DDType.LineList : DrawDataGdi.DDType.LineStrip)
			{
				m_pen = 
				{
					Width = width,
					DashStyle = DashStyle.Custom
				}
			};
			if (roundCaps)
			{
				geometry.m_pen.EndCap = LineCap.Round;
				geometry.m_pen.StartCap = LineCap.Round;
				geometry.m_pen.LineJoin = LineJoin.Round;
			}
			else
			{
				geometry.m_pen.EndCap = LineCap.Flat;
				geometry.m_pen.StartCap = LineCap.Flat;
				geometry.m_pen.LineJoin = LineJoin.MiterClipped;
			}
			switch (pattern)
			{
			case ElvaRo.RenderingDefinitions.LinePattern.Solid:
				geometry.m_pen.DashStyle = DashStyle.Solid;
				break;
			case ElvaRo.RenderingDefinitions.LinePattern.Dash:
				geometry.m_pen.DashPattern = new float[]
				{
					(float)(patternScale * 2),
					(float)(patternScale * 2)
				};
				break;
			case ElvaRo.RenderingDefinitions.LinePattern.DashDot:
				geometry.m_pen.DashPattern = new float[]
				{
					(float)(patternScale * 2),
					(float)patternScale,
					(float)patternScale,
					(float)patternScale
				};
				break;
			case ElvaRo.RenderingDefinitions.LinePattern.Dot:
				geometry.m_pen.DashPattern = new float[]
				{
					width,
					width * patternScale
				};
				break;
			case ElvaRo.RenderingDefinitions.LinePattern.SmallDot:
				geometry.m_pen.DashPattern = new float[]
				{
					(float)patternScale,
					(float)patternScale
				};
				break;
			}
			// A color array switches the type to CustomColoredPoints, so dyckj draws each point
			// pair as its own segment, colored from this list.
			if (argbColors != null)
			{
				int colorCount = argbColors.Length;
				geometry.m_ddType = DrawDataGdi.DDType.CustomColoredPoints;
				geometry.m_customcolors = new List<ColorRD>(colorCount);
				for (int i = 0; i < colorCount; i++)
				{
					geometry.m_customcolors.Add(ColorRD.FromArgb(argbColors[i]));
				}
			}
			geometry.AddPoints(points, geometry.m_customcolors);
		}

		/// <summary>
		/// Like dyckp, but takes a LineStyle and returns the geometry. With a non-empty color array
		/// the points become segments colored pair by pair; otherwise the pen is replaced by a
		/// plain one in the style color. The geometry is returned only when m_customcolors is
		/// non-null; otherwise the result is null.
		/// </summary>
		internal DrawDataGdi dyckq(PointFloatRD[] points, bool asLineList, LineStyle lineStyle, bool roundCaps, int[] argbColors)
		{
			if (points == null || points.Length < 2)
			{
				return null;
			}
			DrawDataGdi geometry = new DrawDataGdi(asLineList ? DrawDataGdi.DDType.LineList : DrawDataGdi.DDType.LineStrip)
			{
				m_pen = 
				{
					Width = (float)lineStyle.m_dWidth,
					DashStyle = DashStyle.Custom
				}
			};
			if (roundCaps)
			{
				geometry.m_pen.EndCap = LineCap.Round;
				geometry.m_pen.StartCap = LineCap.Round;
				geometry.m_pen.LineJoin = LineJoin.Round;
			}
			else
			{
				geometry.m_pen.EndCap = LineCap.Flat;
				geometry.m_pen.StartCap = LineCap.Flat;
				geometry.m_pen.LineJoin = LineJoin.MiterClipped;
			}
			switch (lineStyle.m_enumPattern)
			{
			case LinePattern.Solid:
				geometry.m_pen.DashStyle = DashStyle.Solid;
				break;
			case LinePattern.Dash:
				geometry.m_pen.DashPattern = new float[]
				{
					(float)(lineStyle.m_iPatternScale * 2),
					(float)(lineStyle.m_iPatternScale * 2)
				};
				break;
			case LinePattern.DashDot:
				geometry.m_pen.DashPattern = new float[]
				{
					(float)(lineStyle.m_iPatternScale * 2),
					(float)lineStyle.m_iPatternScale,
					(float)lineStyle.m_iPatternScale,
					(float)lineStyle.m_iPatternScale
				};
				break;
			case LinePattern.Dot:
				geometry.m_pen.DashPattern = new float[]
				{
					(float)lineStyle.m_dWidth,
					(float)lineStyle.m_dWidth * lineStyle.m_iPatternScale
				};
				break;
			case LinePattern.SmallDot:
				geometry.m_pen.DashPattern = new float[]
				{
					(float)lineStyle.m_iPatternScale,
					(float)lineStyle.m_iPatternScale
				};
				break;
			}
			if (argbColors != null && argbColors.Length != 0)
			{
				int colorCount = argbColors.Length;
				geometry.m_ddType = DrawDataGdi.DDType.CustomColoredPoints;
				geometry.m_customcolors = new List<ColorRD>(colorCount);
				for (int i = 0; i < colorCount; i++)
				{
					ColorRD item = ColorRD.FromArgb(argbColors[i]);
					geometry.m_customcolors.Add(item);
				}
			}
			else
			{
				geometry.m_pen = new Pen(ChartExtensions.ToDrawingColor(lineStyle.natja));
			}
			if (geometry.m_customcolors != null)
			{
				geometry.AddPoints(points, geometry.m_customcolors);
				return geometry;
			}
			return null;
		}

		/// <summary>
		/// Fills every existing surface with one ARGB color.
		/// </summary>
		internal void dyckr(int argbColor)
		{
			if (this.hjsyz != null)
			{
				this.hjsyz.Clear(Color.FromArgb(argbColor));
			}
			if (this.hjsza != null)
			{
				this.hjsza.Clear(Color.FromArgb(argbColor));
			}
		}

		/// <summary>
		/// Wrapper that builds the rectangle with no gradient angle and stores it through a
		/// DrawData reference.
		/// </summary>
		internal void dycks(RectangleRD rect, double angle, ColorRD color1, ColorRD color2, ref DrawData geometry)
		{
			geometry = this.dyckt(rect, angle, color1, color2, 0.0);
		}

		/// <summary>
		/// Builds a filled rectangle, either solid or with a two-color linear gradient, and returns
		/// null for a zero or negative width or height. An angle that is a multiple of 360 gives an
		/// axis-aligned rectangle list. Any other angle gives a four-corner polygon rotated about
		/// the rectangle's center.
		/// </summary>
		internal DrawDataGdi dyckt(RectangleRD rect, double angle, ColorRD color1, ColorRD color2, double gradientAngle)
		{
			if (rect.Width <= 0f || rect.Height <= 0f)
			{
				return null;
			}
			DrawDataGdi geometry = new DrawDataGdi(DrawDataGdi.DDType.Polygon);
			geometry.m_pen = null;
			// The angle is reduced first, so 720 and -360 both take the axis-aligned branch: -360
			// % 360 is -0, which equals 0.
			angle %= 360.0;
			PointFloatRD[] corners;
			ColorBlend colorBlend;
			if (angle % 360.0 == 0.0)
			{
				corners = new PointFloatRD[2];
				geometry.m_ddType = DrawDataGdi.DDType.RectList;
				corners[0] = new PointFloatRD(rect.X, rect.Y);
				corners[1] = new PointFloatRD(rect.Right, rect.Bottom);
				if (color1 != color2)
				{
					// The brush rectangle is at least 1 by 1, even for thinner rectangles, and the
					// gradient runs at the negated gradientAngle.
					LinearGradientBrush linearGradientBrush = new LinearGradientBrush(ChartExtensions.ToRectangle(new RectangleRD(rect.X, rect.Y, Math.Max(1f, rect.Width), Math.Max(1f, rect.Height))), ChartExtensions.ToDrawingColor(color1), ChartExtensions.ToDrawingColor(color2), -(float)gradientAngle);
					colorBlend = new ColorBlend(2);
					colorBlend.Colors = new Color[]
					{
						ChartExtensions.ToDrawingColor(color1),
						ChartExtensions.ToDrawingColor(color2)
					};
					colorBlend.Positions = new float[]
					{
						0f,
						1f
					};
					linearGradientBrush.InterpolationColors = colorBlend;
					geometry.m_brush = linearGradientBrush;
				}
				else
				{
					geometry.m_brush = new SolidBrush(ChartExtensions.ToDrawingColor(color1));
				}
			}
			else
			{
				// Corners are built around the origin, rotated by the angle converted to negated
				// radians, then moved to the rectangle's center.
				corners = new PointFloatRD[4];
				float left = -rect.Width / 2f;
				float top = -rect.Height / 2f;
				float right = rect.Width / 2f;
				float bottom = rect.Height / 2f;
				angle = -MathRoutines.DegreesAsRadians(angle);
				corners[0] = MathRoutines.Rotate(new PointFloatRD(left, top), angle);
				corners[1] = MathRoutines.Rotate(new PointFloatRD(right, top), angle);
				corners[2] = MathRoutines.Rotate(new PointFloatRD(right, bottom), angle);
				corners[3] = MathRoutines.Rotate(new PointFloatRD(left, bottom), angle);
				float centerX = rect.Left + rect.Width / 2f;
				float centerY = rect.Top + rect.Height / 2f;
				corners[0].X += centerX;
				corners[0].Y += centerY;
				corners[1].X += centerX;
				corners[1].Y += centerY;
				corners[2].X += centerX;
				corners[2].Y += centerY;
				corners[3].X += centerX;
				corners[3].Y += centerY;
				if (color1 != color2)
				{
					// The gradient spans the bounding box of the rotated corners. A 100 by 50
					// rectangle at 0,0 turned 90 degrees gives a 50 by 100 box centered on
					// (50,25), reaching from (25,-25) to (75,75).
					float minX = Math.Min(corners[0].X, corners[1].X);
					minX = Math.Min(minX, corners[2].X);
					minX = Math.Min(minX, corners[3].X);
					float width = Math.Max(Math.Max(Math.Max(corners[0].X, corners[1].X), corners[2].X), corners[3].X) - minX;
					float minY = Math.Min(corners[0].Y, corners[1].Y);
					minY = Math.Min(minY, corners[2].Y);
					minY = Math.Min(minY, corners[3].Y);
					float height = Math.Max(Math.Max(Math.Max(corners[0].Y, corners[1].Y), corners[2].Y), corners[3].Y) - minY;
					RectangleF bounds = new RectangleF(minX, minY, width, height);
					// The brush angle is the negated angle converted back to degrees, so the
					// gradient turns with the rectangle.
					float brushAngle = (float)MathRoutines.RadiansAsDegrees(angle);
					LinearGradientBrush linearGradientBrush = new LinearGradientBrush(bounds, ChartExtensions.ToDrawingColor(color1), ChartExtensions.ToDrawingColor(color2), brushAngle);
					colorBlend = new ColorBlend(2);
					colorBlend.Colors = new Color[]
					{
						ChartExtensions.ToDrawingColor(color1),
						ChartExtensions.ToDrawingColor(color2)
					};
					colorBlend.Positions = new float[]
					{
						0f,
						1f
					};
					linearGradientBrush.InterpolationColors = colorBlend;
					geometry.m_brush = linearGradientBrush;
				}
				else
				{
					geometry.m_brush = new SolidBrush(ChartExtensions.ToDrawingColor(color1));
				}
			}
			geometry.AddPoints(corners);
			return geometry;
		}

		/// <summary>
		/// Places a width by height rectangle relative to position by an anchor and builds it with
		/// dyckt, using angle for both rotation and gradient. The left edge is position.X minus
		/// anchor.X times width, and the top is position.Y minus (1 - anchor.Y) times height, so a
		/// Y anchor of 0 puts the rectangle above the point. Anchor (0.5,0.5) at (100,100) with
		/// size 40 by 20 gives left 80 and top 90.
		/// </summary>
		internal DrawDataGdi dycku(PointFloatRD anchor, PointFloatRD position, float width, float height, float angle, ColorRD color1, ColorRD color2)
		{
			float offsetX = (0.5f - anchor.X) * width;
			float offsetY = (anchor.Y - 0.5f) * height;
			float left = -width / 2f + offsetX;
			float top = -height / 2f + offsetY;
			return this.dyckt(new RectangleRD(left + position.X, top + position.Y, width, height), (double)angle, color1, color2, (double)angle);
		}

		/// <summary>
		/// Draws each queued label through dyckw; a null sequence draws nothing. A label's
		/// m_rectFTextMeasured, when not empty, is used as its size instead of measuring again.
		/// </summary>
		internal void dyckv(IEnumerable<BatchTextDrawItem> labels)
		{
			if (labels == null)
			{
				return;
			}
			foreach (BatchTextDrawItem label in labels)
			{
				this.dyckw(label.m_strText, label.m_pnLocation, label.m_pnAnchor, label.m_enumHorizontalAlign, label.m_enumVerticalAlign, label.m_font, label.m_color, label.m_dAngle, ref label.m_rectFTextMeasured);
			}
		}

		/// <summary>
		/// Draws text that may span several lines, rotated about position and aligned by the
		/// bounding box of its rotated extent. The size comes from bounds when that is non-empty,
		/// otherwise from dyclq. SVG output draws line by line with its own vertical layout. Every
		/// other target draws the whole string in one call inside a saved Graphics state.
		/// </summary>
		internal void dyckw(string text, PointFloatRD position, PointFloatRD anchor, ElvaRo.RenderingDefinitions.Alignment horizontalAlignment, ElvaRo.RenderingDefinitions.Alignment verticalAlignment, SharedFont font, ColorRD color, double angle, ref RectangleRD bounds)
		{
			Brush brush = new SolidBrush(ChartExtensions.ToDrawingColor(color));
			SharedFont fontCopy = ChartExtensions.CloneFont(font);
			RectangleRD textBounds = bounds;
			if (textBounds.IsEmpty)
			{
				textBounds = this.dyclq(text, font);
			}
			float width = textBounds.Width;
			float height = textBounds.Height;
			double radians = MathRoutines.DegreesAsRadians(angle);
			// The four corners of the text box are rotated about the box center, so the alignment
			// below can use the extent of the turned box.
			PointFloat[] corners = new PointFloat[]
			{
				MathRoutines.Rotate(new PointFloat(-width / 2f, -height / 2f), radians),
				MathRoutines.Rotate(new PointFloat(width / 2f, -height / 2f), radians),
				MathRoutines.Rotate(new PointFloat(width / 2f, height / 2f), radians),
				MathRoutines.Rotate(new PointFloat(-width / 2f, height / 2f), radians)
			};
			float maxX = float.MinValue;
			float minX = float.MaxValue;
			float maxY = float.MinValue;
			float minY = float.MaxValue;
			int cornerCount = corners.Length;
			for (int i = 0; i < cornerCount; i++)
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
			float alignOffsetX = 0f;
			float alignOffsetY = 0f;
			// Near shifts by minus the largest X, and Far by minus the smallest; Center leaves the
			// offset at 0. For an unrotated 40 by 10 box, maxX is 20 and minX is -20, so Near
			// moves the text 20 left and Far moves it 20 right.
			if (horizontalAlignment == ElvaRo.RenderingDefinitions.Alignment.Near)
			{
				alignOffsetX = -maxX;
			}
			else if (horizontalAlignment == ElvaRo.RenderingDefinitions.Alignment.Far)
			{
				alignOffsetX = -minX;
			}
			if (verticalAlignment == ElvaRo.RenderingDefinitions.Alignment.Near)
			{
				alignOffsetY = -maxY;
			}
			else if (verticalAlignment == ElvaRo.RenderingDefinitions.Alignment.Far)
			{
				alignOffsetY = -minY;
			}
			Font drawFont = ChartExtensions.ToScaledFont(fontCopy, this.GetFontScale());
			int emHeight = drawFont.FontFamily.GetEmHeight(drawFont.Style);
			float size = drawFont.Size;
			int cellAscent = drawFont.FontFamily.GetCellAscent(drawFont.Style);
			int cellDescent = drawFont.FontFamily.GetCellDescent(drawFont.Style);
			// Ascent and descent in font-size units, truncated and padded by 2. Size 10 with em
			// height 2048, cell ascent 1854 and cell descent 434 gives 9 + 2 = 11 and 2 + 2 = 4.
			int ascent = (int)(size * cellAscent / emHeight) + 2;
			int descent = (int)(size * cellDescent / emHeight) + 2;
			if (this.m_target == global::ElvaRo.Common.InternalEnums.Destination.FileSVG)
			{
				PointF point = new PointF(0f, descent);
				Matrix transform = this.hjsza.Transform;
				using (StringFormat stringFormat = (StringFormat)StringFormat.GenericTypographic.Clone())
				{
					stringFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
					stringFormat.Alignment = StringAlignment.Near;
					stringFormat.LineAlignment = StringAlignment.Near;
					string[] lines = text.Split(new char[]
					{
						'\n'
					});
					// Every line starts at the left edge of the widest line, so the lines are
					// left-aligned within a block whose horizontal center is at the position.
					float halfMaxWidth = this.dyclq(lines[0], fontCopy).Width / 2f;
					for (int j = 1; j < lines.Length; j++)
					{
						// Each extra line moves the start up by half a line height converted with
						// 72/96. With ascent 11 and descent 4, three lines start at 4 - 2 × 5.625
						// = -7.25.
						point.Y -= (float)(descent + ascent) * 72f / 96f / 2f;
						float halfWidth = this.dyclq(lines[j], fontCopy).Width / 2f;
						if (halfMaxWidth < halfWidth)
						{
							halfMaxWidth = halfWidth;
						}
					}
					// The clip rectangle is in the frame's coordinates: it is set before the text's own rotation and offset.
					if (this.m_clipRect.IsEmpty)
					{
						this.hjsza.ResetClip();
					}
					else
					{
						this.hjsza.SetClip(new RectangleF(this.m_clipRect.X, this.m_clipRect.Y, this.m_clipRect.Width, this.m_clipRect.Height));
					}
					for (int k = 0; k < lines.Length; k++)
					{
						RectangleRD lineBounds = this.dyclq(lines[k], fontCopy);
						// The transform is rebuilt for each line: rotation first, then the
						// translation to the position appended in page coordinates, so each line
						// turns about its own origin before it is moved.
						this.hjsza.ResetTransform();
						this.hjsza.RotateTransform((float)(-angle));
						point.X = -halfMaxWidth;
						this.hjsza.TranslateTransform(position.X + alignOffsetX, position.Y + alignOffsetY, MatrixOrder.Append);
						this.hjsza.DrawString(lines[k], drawFont, brush, point, stringFormat);
						// The next line's Y moves down by the measured height converted with
						// 96/72.
						point.Y += lineBounds.Height * 96f / 72f;
					}
					// Puts back the recorder's transform from before the text.
					this.hjsza.Transform = transform;
				}
			}
			else
			{
				// Non-SVG targets draw the whole string once, centered vertically on -descent
				// through StringFormat line alignment Center.
				PointF point = new PointF(0f, (float)(-descent));
				string[] lines = text.Split(new char[]
				{
					'\n'
				});
				float halfMaxWidth = this.dyclq(lines[0], fontCopy).Width / 2f;
				for (int l = 1; l < lines.Length; l++)
				{
					float halfWidth = this.dyclq(lines[l], fontCopy).Width / 2f;
					if (halfMaxWidth < halfWidth)
					{
						halfMaxWidth = halfWidth;
					}
				}
				point.X = -halfMaxWidth;
				// The saved state restores the caller's transform and other settings after the
				// rotated draw.
				GraphicsState gstate = this.hjsyz.Save();
				float offsetX = 0f;
				float offsetY = 0f;
				// For printing, the translation of the current transform is kept and added in,
				// because ResetTransform below would drop it; its scale and rotation are not kept.
				if (this.m_target == global::ElvaRo.Common.InternalEnums.Destination.Print)
				{
					offsetX = this.hjsyz.Transform.OffsetX;
					offsetY = this.hjsyz.Transform.OffsetY;
				}
				this.hjsyz.ResetTransform();
				this.hjsyz.RotateTransform((float)(-angle));
				this.hjsyz.TranslateTransform(position.X + alignOffsetX + offsetX, position.Y + alignOffsetY + offsetY, MatrixOrder.Append);
				using (StringFormat stringFormat = (StringFormat)StringFormat.GenericTypographic.Clone())
				{
					stringFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
					stringFormat.Alignment = StringAlignment.Near;
					stringFormat.LineAlignment = StringAlignment.Center;
					this.hjsyz.DrawString(text, drawFont, brush, point, stringFormat);
				}
				this.hjsyz.Restore(gstate);
			}
			drawFont.Dispose();
			brush.Dispose();
		}

		/// <summary>
		/// Draws text so that its anchor point, given as fractions of its measured size, sits at
		/// position, rotated about that point. Anchor (0.5,1) with a 40 by 12 box offsets the text
		/// by (-20,-12), putting the point at the bottom center. SVG draws each line separately at
		/// font scale 1, moved down by its ascent; other targets draw the whole string once with
		/// the target's font scale.
		/// </summary>
		internal void dyckx(string text, PointFloatRD position, PointFloatRD anchor, SharedFont font, ColorRD color, double angle, ref RectangleRD bounds)
		{
			RectangleRD textBounds = this.dyclq(text, font);
			float x = position.X;
			float y = position.Y;
			float width = textBounds.Width;
			float height = textBounds.Height;
			PointF location = new PointF(MathRoutines.RoundToInt(-anchor.X * width), MathRoutines.RoundToInt(-anchor.Y * height));
			Brush brush = new SolidBrush(ChartExtensions.ToDrawingColor(color));
			SharedFont fontCopy = ChartExtensions.CloneFont(font);
			if (this.m_target == global::ElvaRo.Common.InternalEnums.Destination.FileSVG)
			{
				Matrix transform = this.hjsza.Transform;
				using (Font drawFont = ChartExtensions.ToScaledFont(fontCopy, 1f))
				{
					// Moves the start down by the ascent in pixels: the cell ascent as a fraction
					// of the line spacing, times the font's line height.
					float baseline = drawFont.FontFamily.GetCellAscent(drawFont.Style) * drawFont.GetHeight() / drawFont.FontFamily.GetLineSpacing(drawFont.Style);
					location.Y += baseline;
					using (StringFormat stringFormat = (StringFormat)StringFormat.GenericTypographic.Clone())
					{
						stringFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
						string[] lines = text.Split(new char[]
						{
							'\n'
						});
						for (int i = 0; i < lines.Length; i++)
						{
							this.hjsza.ResetTransform();
							this.hjsza.RotateTransform((float)(-angle));
							// The translation is appended after the rotation, so y moves straight
							// down the page for each line, not along the rotated text direction.
							this.hjsza.TranslateTransform(x, y, MatrixOrder.Append);
							this.hjsza.DrawString(lines[i], drawFont, brush, location, stringFormat);
							y += this.dyclq(lines[i], fontCopy).Height;
						}
					}
					this.hjsza.Transform = transform;
				}
			}
			else
			{
				// The graphics state is saved so that the rotation and translation set here are
				// undone after the draw.
				GraphicsState gstate = this.hjsyz.Save();
				this.hjsyz.ResetTransform();
				this.hjsyz.RotateTransform((float)(-angle));
				this.hjsyz.TranslateTransform(x, y, MatrixOrder.Append);
				using (StringFormat stringFormat = (StringFormat)StringFormat.GenericTypographic.Clone())
				{
					using (Font drawFont = ChartExtensions.ToScaledFont(fontCopy, this.GetFontScale()))
					{
						stringFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
						this.hjsyz.DrawString(text, drawFont, brush, location, stringFormat);
					}
				}
				this.hjsyz.Restore(gstate);
			}
			brush.Dispose();
		}

		/// <summary>
		/// Returns 1 for every target except the EMF ones, where fonts are scaled by the horizontal
		/// DPI factor divided by 1.5; a factor of 1.25 gives about 0.833.
		/// </summary>
		private float GetFontScale()
		{
			if (this.m_target != global::ElvaRo.Common.InternalEnums.Destination.FileEMF && this.m_target != global::ElvaRo.Common.InternalEnums.Destination.ClipboardEMF)
			{
				return 1f;
			}
			return DpiHelper.DpiXFactor / DpiScaleDivisor;
		}

		internal RectangleRD dyckz()
		{
			return this.m_clipRect;
		}

		/// <summary>
		/// Stores a clip rectangle and applies it to whichever surface exists. A non-empty
		/// rectangle replaces the whole current clip, including any path clip set by dycke. An
		/// empty one clears both clip paths and removes all clipping.
		/// </summary>
		internal void dycla(RectangleRD clipRect)
		{
			this.m_clipRect = clipRect;
			if (this.hjsyz != null)
			{
				if (this.m_clipRect.IsEmpty)
				{
					// The paths were just emptied, so dycke applies nothing; ResetClip then
					// removes any remaining clip.
					this.dyckd();
					this.dycke();
					this.hjsyz.ResetClip();
					return;
				}
				this.hjsyz.SetClip(new RectangleF(this.m_clipRect.X, this.m_clipRect.Y, this.m_clipRect.Width, this.m_clipRect.Height));
				return;
			}
			else if (this.hjsza != null)
			{
				if (this.m_clipRect.IsEmpty)
				{
					this.dyckd();
					this.dycke();
					this.hjsza.ResetClip();
					return;
				}
				this.hjsza.SetClip(new RectangleF(this.m_clipRect.X, this.m_clipRect.Y, this.m_clipRect.Width, this.m_clipRect.Height));
			}
		}

		/// <summary>
		/// Fills an axis-aligned rectangle in one solid color and frees the brush. An empty
		/// rectangle makes dyckt return null, which dyckj ignores.
		/// </summary>
		internal void dyclb(RectangleRD rect, ColorRD color)
		{
			this.dyckj(this.dyckt(rect, 0.0, color, color, 0.0), true);
		}

		/// <summary>
		/// Draws a border frame, as triangles, around a rectangle rotated by angle about the
		/// rectangle's center; the returned rectangle is always empty. Nothing is drawn without a
		/// surface, without an Inner or Outer border mode, or with a border width of 0 or less.
		/// </summary>
		internal RectangleRD dyclc(RectangleRD rect, PointFloatRD anchor, double angle, ElvaRo.RenderingDefinitions.BorderType borderMode, float borderWidth, ColorRD borderColor, ColorRD fillColor)
		{
			RectangleRD result = RectangleRD.Empty;
			if (this.hjsyz == null && this.hjsza == null)
			{
				return result;
			}
			float width = rect.Width;
			float height = rect.Height;
			PointF center = new PointF(rect.X + width / 2f, rect.Y + height / 2f);
			PointF origin = new PointF(center.X, center.Y);
			int cornerCount = 4;
			PointF[] corners = new PointF[cornerCount];
			// Corners are placed relative to the center by the anchor. Anchor (0,0) on a 100 by 40
			// rectangle gives corners (0,0), (100,0), (100,40) and (0,40), so the frame's top-left
			// corner lands on the center. At anchor (0.5,0.5) both branches give the same
			// symmetric corners.
			if (anchor.X != 0.5f || anchor.Y != 0.5f || angle % 90.0 != 0.0)
			{
				corners[0].X = -anchor.X * width;
				corners[0].Y = -anchor.Y * height;
				corners[1].X = (1f - anchor.X) * width;
				corners[1].Y = -anchor.Y * height;
				corners[2].X = (1f - anchor.X) * width;
				corners[2].Y = (1f - anchor.Y) * height;
				corners[3].X = -anchor.X * width;
				corners[3].Y = (1f - anchor.Y) * height;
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
			// Inner mode insets a second set of corners by the border width, and Outer mode pushes
			// a set out by it; the frame lies between the inner and outer corners.
			if (borderMode == ElvaRo.RenderingDefinitions.BorderType.Inner && borderWidth > 0f)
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
			else if (borderMode == ElvaRo.RenderingDefinitions.BorderType.Outer && borderWidth > 0f)
			{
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
			int triangleCount = 0;
			if (outerCorners != null)
			{
				triangleCount += 8;
			}
			if (innerCorners != null)
			{
				triangleCount += 8;
			}
			PointFloatRD[] vertices = new PointFloatRD[triangleCount * 3];
			int index = 0;
			PointF[] inner = null;
			PointF[] outer = null;
			if (borderMode == ElvaRo.RenderingDefinitions.BorderType.Inner && borderWidth > 0f)
			{
				inner = innerCorners;
				outer = corners;
			}
			else if (borderMode == ElvaRo.RenderingDefinitions.BorderType.Outer)
			{
				inner = corners;
				outer = outerCorners;
			}
			else
			{
				inner = corners;
			}
			// Each of the four sides is two triangles joining outer and inner corners, 24 vertices
			// in all.
			if (outer != null)
			{
				vertices[index].X = outer[0].X;
				vertices[index++].Y = outer[0].Y;
				vertices[index].X = inner[1].X;
				vertices[index++].Y = inner[1].Y;
				vertices[index].X = inner[0].X;
				vertices[index++].Y = inner[0].Y;
				vertices[index].X = outer[0].X;
				vertices[index++].Y = outer[0].Y;
				vertices[index].X = outer[1].X;
				vertices[index++].Y = outer[1].Y;
				vertices[index].X = inner[1].X;
				vertices[index++].Y = inner[1].Y;
				vertices[index].X = inner[1].X;
				vertices[index++].Y = inner[1].Y;
				vertices[index].X = outer[1].X;
				vertices[index++].Y = outer[1].Y;
				vertices[index].X = inner[2].X;
				vertices[index++].Y = inner[2].Y;
				vertices[index].X = outer[1].X;
				vertices[index++].Y = outer[1].Y;
				vertices[index].X = outer[2].X;
				vertices[index++].Y = outer[2].Y;
				vertices[index].X = inner[2].X;
				vertices[index++].Y = inner[2].Y;
				vertices[index].X = outer[2].X;
				vertices[index++].Y = outer[2].Y;
				vertices[index].X = inner[3].X;
				vertices[index++].Y = inner[3].Y;
				vertices[index].X = inner[2].X;
				vertices[index++].Y = inner[2].Y;
				vertices[index].X = outer[2].X;
				vertices[index++].Y = outer[2].Y;
				vertices[index].X = outer[3].X;
				vertices[index++].Y = outer[3].Y;
				vertices[index].X = inner[3].X;
				vertices[index++].Y = inner[3].Y;
				vertices[index].X = outer[0].X;
				vertices[index++].Y = outer[0].Y;
				vertices[index].X = inner[0].X;
				vertices[index++].Y = inner[0].Y;
				vertices[index].X = outer[3].X;
				vertices[index++].Y = outer[3].Y;
				vertices[index].X = inner[0].X;
				vertices[index++].Y = inner[0].Y;
				vertices[index].X = inner[3].X;
				vertices[index++].Y = inner[3].Y;
				vertices[index].X = outer[3].X;
				vertices[index++].Y = outer[3].Y;
			}
			if (vertices.Length == 0)
			{
				return result;
			}
			// SVG prepends the rotation to the recorder's current transform, while GDI+ appends
			// it. Both then append the move to the center and restore the transform afterwards.
			if (this.m_target == global::ElvaRo.Common.InternalEnums.Destination.FileSVG)
			{
				Matrix transform = this.hjsza.Transform;
				this.hjsza.RotateTransform((float)(-angle));
				this.hjsza.TranslateTransform(origin.X, origin.Y, MatrixOrder.Append);
				this.dyckj(this.dyclm(vertices, borderColor, true), true);
				this.hjsza.Transform = transform;
			}
			else
			{
				Matrix transform = this.hjsyz.Transform;
				this.hjsyz.RotateTransform((float)(-angle), MatrixOrder.Append);
				this.hjsyz.TranslateTransform(origin.X, origin.Y, MatrixOrder.Append);
				this.dyckj(this.dyclm(vertices, borderColor, true), true);
				this.hjsyz.Transform = transform;
			}
			return result;
		}

		/// <summary>
		/// Builds the geometry for markers of one shape at every point, with per-point colors if
		/// requested. Circles become ellipse points or, with a border, triangles. Axis-aligned
		/// rectangles become rectangle lists and rotated ones become fixed four-point polygons.
		/// Triangles and the cross, flag and hexagon shapes become colored triangle lists; hollow
		/// shapes become line lists and bitmaps become textures. Any other shape falls back to
		/// plain points.
		/// </summary>
		internal DrawDataGdi dycld(PointFloatRD[] points, MarkerSymbolData shape, PointColoringTarget coloringTarget = PointColoringTarget.Off, int[] argbColors = null)
		{
			DrawDataGdi geometry = new DrawDataGdi(DrawDataGdi.DDType.Points);
			geometry.m_brush = new SolidBrush(ChartExtensions.ToDrawingColor(shape.m_color1));
			SingleItemArrayConverter<ColorRD> fillColors = (SingleItemArrayConverter<ColorRD>)shape.m_color1;
			SingleItemArrayConverter<ColorRD> borderColors = (SingleItemArrayConverter<ColorRD>)shape.m_colorBorder;
			bool isHollowShape = false;
			// Per-point colors apply only when the coloring target is not the enum's default value
			// and a non-empty color array is given. The array then replaces the fill colors or the
			// border colors, and its conversion to ColorRD runs in parallel.
			bool hasPointColors = coloringTarget != default(PointColoringTarget) && argbColors != null && argbColors.Length != 0;
			if (hasPointColors)
			{
				ColorRD[] pointColors = new ColorRD[argbColors.Length];
				Parallel.For(0, argbColors.Length, SM.DefaultParallelOptions, index => pointColors[index] = ColorRD.FromArgb(argbColors[index]));
				switch (coloringTarget)
				{
				case PointColoringTarget.Color1:
					fillColors = (SingleItemArrayConverter<ColorRD>)pointColors;
					break;
				case PointColoringTarget.BorderColor:
					borderColors = (SingleItemArrayConverter<ColorRD>)pointColors;
					break;
				}
			}
			if (shape.m_enumShape == Shape.Circle)
			{
				float borderWidth = (float)shape.m_dBorderWidth;
				if (borderWidth <= 0f)
				{
					geometry.m_fPointWidth = (float)shape.m_dWidth;
					geometry.m_fPointHeight = (float)shape.m_dHeight;
					// Without a border each circle is an ellipse drawn by dyckj's point branch,
					// which uses the fill colors per point when their count matches the points.
					geometry.AddPoints(points, (ColorRD[])fillColors);
				}
				else
				{
					geometry.m_ddType = DrawDataGdi.DDType.TriangleList;
					PointFloatRD[] origin = new PointFloatRD[]
					{
						new PointFloatRD(0f, 0f)
					};
					float width = (float)shape.m_dWidth;
					float height = (float)shape.m_dHeight;
					float angle = (float)shape.m_dAngle;
					ColorRD firstColor = fillColors[0];
					Vector2Array outline;
					// With a border, one sector fill and one circle outline are triangulated at
					// the origin; the outline produced by the first call is passed to the second.
					PointFloatRD[] fillVertices = Tools.TriangulateSector(origin, width, height, angle, firstColor.ToArgb(), borderWidth, out outline.Values);
					PointFloatColored[] borderVertices = Tools.TriangulateCircleList(new PointFloatRD[]
					{
						new PointFloatRD(0f, 0f)
					}, (float)shape.m_dWidth, (float)shape.m_dHeight, (float)shape.m_dAngle, shape.m_color1.ToArgb(), shape.m_color2.ToArgb(), borderWidth, (ElvaRo.RenderingDefinitions.GradientFillPoint)shape.m_enumGradientFill, outline.Values);
					PointFloatRD[] vertices = new PointFloatRD[(fillVertices.Length + borderVertices.Length) * points.Length];
					ColorRD[] colors = new ColorRD[vertices.Length];
					int index = 0;
					// Both templates are copied to each point, so the vertex count is their
					// combined length times the number of points.
					for (int i = 0; i < points.Length; i++)
					{
						for (int j = 0; j < borderVertices.Length; j++)
						{
							vertices[index].X = borderVertices[j].X + points[i].X;
							vertices[index].Y = borderVertices[j].Y + points[i].Y;
							colors[index++] = fillColors[i];
						}
						for (int k = 0; k < fillVertices.Length; k++)
						{
							vertices[index].X = fillVertices[k].X + points[i].X;
							vertices[index].Y = fillVertices[k].Y + points[i].Y;
							colors[index++] = borderColors[i];
						}
					}
					geometry.AddPoints(vertices, colors);
				}
			}
			else if (shape.m_enumShape == Shape.Rectangle)
			{
				// An unrotated rectangle uses whole-pixel edges. Point (50,50) with width 20,
				// height 10 and border 2 gives an outer box of 38..62 by 43..57 and a fill at
				// (40,45), 20 by 10. The border strips are top (38,43) 24 by 2, right (60,45) 2 by
				// 10, bottom (38,55) 24 by 2 and left (38,45) 2 by 10.
				if (shape.m_dAngle % 360.0 == 0.0)
				{
					geometry.m_ddType = DrawDataGdi.DDType.RectList;
					int pointCount = points.Length;
					float halfWidth = (float)(shape.m_dWidth / 2.0);
					float halfHeight = (float)(shape.m_dHeight / 2.0);
					int border = (int)shape.m_dBorderWidth;
					for (int l = 0; l < pointCount; l++)
					{
						int left = (int)(points[l].X - halfWidth - border);
						int top = (int)(points[l].Y - halfHeight - border);
						int right = (int)((float)left + halfWidth * 2f + (float)(border * 2));
						int bottom = (int)((float)top + halfHeight * 2f + (float)(border * 2));
						int outerWidth = right - left;
						int outerHeight = bottom - top;
						RectangleRD rectangleRD = new RectangleRD((float)(left + border), (float)(top + border), (float)(right - left - border * 2), (float)(bottom - top - border * 2));
						PointFloatRD[] rectPoints = new PointFloatRD[]
						{
							new PointFloatRD(rectangleRD.Left, rectangleRD.Top),
							new PointFloatRD(rectangleRD.Right, rectangleRD.Bottom)
						};
						ColorRD[] rectColors = new ColorRD[]
						{
							fillColors[l],
							fillColors[l]
						};
						geometry.AddPoints(rectPoints, rectColors);
						if (0 < border)
						{
							rectColors[0] = borderColors[l];
							rectColors[1] = borderColors[l];
							rectangleRD.X = left;
							rectangleRD.Y = top;
							rectangleRD.Width = outerWidth;
							rectangleRD.Height = border;
							rectPoints = new PointFloatRD[]
							{
								new PointFloatRD(rectangleRD.Left, rectangleRD.Top),
								new PointFloatRD(rectangleRD.Right, rectangleRD.Bottom)
							};
							geometry.AddPoints(rectPoints, rectColors);
							rectangleRD.X = (float)(right - border);
							rectangleRD.Y = (float)(top + border);
							rectangleRD.Width = border;
							rectangleRD.Height = (float)(outerHeight - border * 2);
							rectPoints = new PointFloatRD[]
							{
								new PointFloatRD(rectangleRD.Left, rectangleRD.Top),
								new PointFloatRD(rectangleRD.Right, rectangleRD.Bottom)
							};
							geometry.AddPoints(rectPoints, rectColors);
							rectangleRD.X = left;
							rectangleRD.Y = (float)(bottom - border);
							rectangleRD.Width = outerWidth;
							rectangleRD.Height = border;
							rectPoints = new PointFloatRD[]
							{
								new PointFloatRD(rectangleRD.Left, rectangleRD.Top),
								new PointFloatRD(rectangleRD.Right, rectangleRD.Bottom)
							};
							geometry.AddPoints(rectPoints, rectColors);
							rectangleRD.X = left;
							rectangleRD.Y = (float)(top + border);
							rectangleRD.Width = border;
							rectangleRD.Height = outerHeight - border * 2f;
							rectPoints = new PointFloatRD[]
							{
								new PointFloatRD(rectangleRD.Left, rectangleRD.Top),
								new PointFloatRD(rectangleRD.Right, rectangleRD.Bottom)
							};
							geometry.AddPoints(rectPoints, rectColors);
						}
					}
				}
				else
				{
					// A rotated rectangle becomes quads in a fixed-size polygon list: the fill
					// quad and, with a border, four more quads around it. All are built from
					// twelve rotated template corners moved to each point.
					geometry.m_ddType = DrawDataGdi.DDType.PolygonListFixed;
					int pointCount = points.Length;
					float halfWidth = (float)(shape.m_dWidth / 2.0);
					float halfHeight = (float)(shape.m_dHeight / 2.0);
					float border = (float)shape.m_dBorderWidth;
					double radians = MathRoutines.DegreesAsRadians(-shape.m_dAngle);
					// Template corners: 0 to 3 are the inner rectangle, 4 to 7 the outer one
					// widened by the border, and 8 to 11 points at the outer X and inner Y on each
					// side, which split the border into top, right, bottom and left quads.
					PointFloat[] corners = new PointFloat[]
					{
						MathRoutines.Rotate(new PointFloat(-halfWidth, -halfHeight), radians),
						MathRoutines.Rotate(new PointFloat(halfWidth, -halfHeight), radians),
						MathRoutines.Rotate(new PointFloat(halfWidth, halfHeight), radians),
						MathRoutines.Rotate(new PointFloat(-halfWidth, halfHeight), radians),
						MathRoutines.Rotate(new PointFloat(-halfWidth - border, -halfHeight - border), radians),
						MathRoutines.Rotate(new PointFloat(halfWidth + border, -halfHeight - border), radians),
						MathRoutines.Rotate(new PointFloat(halfWidth + border, halfHeight + border), radians),
						MathRoutines.Rotate(new PointFloat(-halfWidth - border, halfHeight + border), radians),
						MathRoutines.Rotate(new PointFloat(-halfWidth - border, -halfHeight), radians),
						MathRoutines.Rotate(new PointFloat(halfWidth + border, -halfHeight), radians),
						MathRoutines.Rotate(new PointFloat(halfWidth + border, halfHeight), radians),
						MathRoutines.Rotate(new PointFloat(-halfWidth - border, halfHeight), radians)
					};
					PointFloatRD[] borderQuads = new PointFloatRD[16];
					ColorRD[] borderQuadColors = new ColorRD[16];
					ColorRD[] quadColors = new ColorRD[4];
					geometry.m_iFixedPolygonPointCountPerPolygon = 4;
					PointFloatRD[] quad = new PointFloatRD[4];
					int innerTopLeft = 0;
					int innerTopRight = 1;
					int innerBottomRight = 2;
					int innerBottomLeft = 3;
					int outerTopLeft = 4;
					int outerTopRight = 5;
					int outerBottomRight = 6;
					int outerBottomLeft = 7;
					int sideTopLeft = 8;
					int sideTopRight = 9;
					int sideBottomRight = 10;
					int sideBottomLeft = 11;
					for (int m = 0; m < pointCount; m++)
					{
						// Colors are recomputed for every point only when per-point colors exist;
						// otherwise the colors of the first point serve for all.
						if (hasPointColors || m == 0)
						{
							quadColors = new ColorRD[]
							{
								fillColors[m],
								fillColors[m],
								fillColors[m],
								fillColors[m]
							};
							for (int n = 0; n < 16; n++)
							{
								borderQuadColors[n] = borderColors[m];
							}
						}
						for (int c = 0; c < 4; c++)
						{
							quad[c].X = points[m].X + corners[c].X;
							quad[c].Y = points[m].Y + corners[c].Y;
						}
						// Without a border the fill quad is added without colors, so dyckj fills
						// it with the geometry's brush.
						if (border <= 0f)
						{
							geometry.AddPoints(quad);
						}
						else
						{
							geometry.AddPoints(quad, quadColors);
							borderQuads[0].X = points[m].X + corners[outerTopLeft].X;
							borderQuads[0].Y = points[m].Y + corners[outerTopLeft].Y;
							borderQuads[1].X = points[m].X + corners[outerTopRight].X;
							borderQuads[1].Y = points[m].Y + corners[outerTopRight].Y;
							borderQuads[2].X = points[m].X + corners[sideTopRight].X;
							borderQuads[2].Y = points[m].Y + corners[sideTopRight].Y;
							borderQuads[3].X = points[m].X + corners[sideTopLeft].X;
							borderQuads[3].Y = points[m].Y + corners[sideTopLeft].Y;
							borderQuads[4].X = points[m].X + corners[innerTopRight].X;
							borderQuads[4].Y = points[m].Y + corners[innerTopRight].Y;
							borderQuads[5].X = points[m].X + corners[sideTopRight].X;
							borderQuads[5].Y = points[m].Y + corners[sideTopRight].Y;
							borderQuads[6].X = points[m].X + corners[sideBottomRight].X;
							borderQuads[6].Y = points[m].Y + corners[sideBottomRight].Y;
							borderQuads[7].X = points[m].X + corners[innerBottomRight].X;
							borderQuads[7].Y = points[m].Y + corners[innerBottomRight].Y;
							borderQuads[8].X = points[m].X + corners[sideBottomLeft].X;
							borderQuads[8].Y = points[m].Y + corners[sideBottomLeft].Y;
							borderQuads[9].X = points[m].X + corners[sideBottomRight].X;
							borderQuads[9].Y = points[m].Y + corners[sideBottomRight].Y;
							borderQuads[10].X = points[m].X + corners[outerBottomRight].X;
							borderQuads[10].Y = points[m].Y + corners[outerBottomRight].Y;
							borderQuads[11].X = points[m].X + corners[outerBottomLeft].X;
							borderQuads[11].Y = points[m].Y + corners[outerBottomLeft].Y;
							borderQuads[12].X = points[m].X + corners[sideTopLeft].X;
							borderQuads[12].Y = points[m].Y + corners[sideTopLeft].Y;
							borderQuads[13].X = points[m].X + corners[innerTopLeft].X;
							borderQuads[13].Y = points[m].Y + corners[innerTopLeft].Y;
							borderQuads[14].X = points[m].X + corners[innerBottomLeft].X;
							borderQuads[14].Y = points[m].Y + corners[innerBottomLeft].Y;
							borderQuads[15].X = points[m].X + corners[sideBottomLeft].X;
							borderQuads[15].Y = points[m].Y + corners[sideBottomLeft].Y;
							geometry.AddPoints(borderQuads, borderQuadColors);
						}
					}
				}
			}
			else if (shape.m_enumShape == Shape.Triangle)
			{
				geometry.m_ddType = DrawDataGdi.DDType.TriangleList;
				int pointCount = points.Length;
				if (shape.m_dBorderWidth <= 0.0)
				{
					float halfWidth = (float)(shape.m_dWidth / 2.0);
					float halfHeight = (float)(shape.m_dHeight / 2.0);
					double radians = MathRoutines.DegreesAsRadians(-shape.m_dAngle);
					// Unbordered triangles point up before rotation, with corners (-w/2, h/2), (0,
					// -h/2) and (w/2, h/2) relative to the marker point.
					PointFloat corner1 = MathRoutines.Rotate(new PointFloat(-halfWidth, halfHeight), radians);
					PointFloat corner2 = MathRoutines.Rotate(new PointFloat(0f, -halfHeight), radians);
					PointFloat corner3 = MathRoutines.Rotate(new PointFloat(halfWidth, halfHeight), radians);
					for (int i = 0; i < pointCount; i++)
					{
						PointFloatRD[] triangle = new PointFloatRD[]
						{
							new PointFloatRD(points[i].X + corner1.X, points[i].Y + corner1.Y),
							new PointFloatRD(points[i].X + corner2.X, points[i].Y + corner2.Y),
							new PointFloatRD(points[i].X + corner3.X, points[i].Y + corner3.Y)
						};
						ColorRD[] triangleColors = new ColorRD[]
						{
							fillColors[i],
							fillColors[i],
							fillColors[i]
						};
						geometry.AddPoints(triangle, triangleColors);
					}
				}
				else
				{
					int cornerCount = 3;
					SharpDX.Vector2 up = new SharpDX.Vector2(0f, -1f);
					float border = (float)shape.m_dBorderWidth;
					float scaleFactor = 0.63661975f;
					// Bordered triangles start from an upward unit vector turned by (i+1) times
					// 120 degrees, then scaled by size times scaleFactor and rotated. The outer
					// set adds twice the border to the width and height.
					SharpDX.Matrix outerScaling = SharpDX.Matrix.Scaling((float)((shape.m_dWidth + (double)(border * 2f)) * (double)scaleFactor), (float)((shape.m_dHeight + (double)(border * 2f)) * (double)scaleFactor), 0f);
					SharpDX.Matrix innerScaling = SharpDX.Matrix.Scaling((float)(shape.m_dWidth * (double)scaleFactor), (float)(shape.m_dHeight * (double)scaleFactor), 0f);
					SharpDX.Matrix rotation = SharpDX.Matrix.RotationZ((float)(-shape.m_dAngle * Math.PI / 180.0));
					SharpDX.Vector2[] outerCorners = new SharpDX.Vector2[cornerCount];
					SharpDX.Vector2[] innerCorners = new SharpDX.Vector2[cornerCount];
					for (int i = 0; i < cornerCount; i++)
					{
						SharpDX.Matrix cornerRotation = SharpDX.Matrix.RotationZ((float)((double)(i + 1) * 2.0 * Math.PI / (double)(float)cornerCount));
						outerCorners[i] = SharpDX.Vector2.TransformCoordinate(up, cornerRotation);
						outerCorners[i] = SharpDX.Vector2.TransformCoordinate(outerCorners[i], outerScaling * rotation);
						innerCorners[i] = SharpDX.Vector2.TransformCoordinate(up, cornerRotation);
						innerCorners[i] = SharpDX.Vector2.TransformCoordinate(innerCorners[i], innerScaling * rotation);
					}
					ColorRD[] triangleColors = new ColorRD[3];
					ColorRD[] borderTriangleColors = new ColorRD[18];
					PointFloatRD[] triangle = new PointFloatRD[3];
					// The border is six triangles, two per side, joining inner and outer corners:
					// 18 vertices per marker.
					PointFloatRD[] borderTriangles = new PointFloatRD[18];
					for (int j = 0; j < pointCount; j++)
					{
						if (hasPointColors || j == 0)
						{
							triangleColors[0] = triangleColors[1] = triangleColors[2] = fillColors[j];
							for (int k = 0; k < 18; k++)
							{
								borderTriangleColors[k] = borderColors[j];
							}
						}
						for (int l = 0; l < 3; l++)
						{
							triangle[l].X = points[j].X + innerCorners[l].X;
							triangle[l].Y = points[j].Y + innerCorners[l].Y;
						}
						if (border <= 0f)
						{
							geometry.AddPoints(triangle);
						}
						else
						{
							geometry.AddPoints(triangle, triangleColors);
							borderTriangles[0].X = points[j].X + outerCorners[0].X;
							borderTriangles[0].Y = points[j].Y + outerCorners[0].Y;
							borderTriangles[1].X = points[j].X + innerCorners[1].X;
							borderTriangles[1].Y = points[j].Y + innerCorners[1].Y;
							borderTriangles[2].X = points[j].X + innerCorners[0].X;
							borderTriangles[2].Y = points[j].Y + innerCorners[0].Y;
							borderTriangles[3].X = points[j].X + outerCorners[0].X;
							borderTriangles[3].Y = points[j].Y + outerCorners[0].Y;
							borderTriangles[4].X = points[j].X + outerCorners[1].X;
							borderTriangles[4].Y = points[j].Y + outerCorners[1].Y;
							borderTriangles[5].X = points[j].X + innerCorners[1].X;
							borderTriangles[5].Y = points[j].Y + innerCorners[1].Y;
							borderTriangles[6].X = points[j].X + outerCorners[0].X;
							borderTriangles[6].Y = points[j].Y + outerCorners[0].Y;
							borderTriangles[7].X = points[j].X + innerCorners[0].X;
							borderTriangles[7].Y = points[j].Y + innerCorners[0].Y;
							borderTriangles[8].X = points[j].X + innerCorners[2].X;
							borderTriangles[8].Y = points[j].Y + innerCorners[2].Y;
							borderTriangles[9].X = points[j].X + outerCorners[0].X;
							borderTriangles[9].Y = points[j].Y + outerCorners[0].Y;
							borderTriangles[10].X = points[j].X + innerCorners[2].X;
							borderTriangles[10].Y = points[j].Y + innerCorners[2].Y;
							borderTriangles[11].X = points[j].X + outerCorners[2].X;
							borderTriangles[11].Y = points[j].Y + outerCorners[2].Y;
							borderTriangles[12].X = points[j].X + innerCorners[2].X;
							borderTriangles[12].Y = points[j].Y + innerCorners[2].Y;
							borderTriangles[13].X = points[j].X + innerCorners[1].X;
							borderTriangles[13].Y = points[j].Y + innerCorners[1].Y;
							borderTriangles[14].X = points[j].X + outerCorners[1].X;
							borderTriangles[14].Y = points[j].Y + outerCorners[1].Y;
							borderTriangles[15].X = points[j].X + innerCorners[2].X;
							borderTriangles[15].Y = points[j].Y + innerCorners[2].Y;
							borderTriangles[16].X = points[j].X + outerCorners[1].X;
							borderTriangles[16].Y = points[j].Y + outerCorners[1].Y;
							borderTriangles[17].X = points[j].X + outerCorners[2].X;
							borderTriangles[17].Y = points[j].Y + outerCorners[2].Y;
							geometry.AddPoints(borderTriangles, borderTriangleColors);
						}
					}
				}
			}
			else
			{
				// A single fill color also sets the brush, which fills any part added without
				// colors.
				if (!fillColors.IsArray)
				{
					geometry.m_brush = new SolidBrush(ChartExtensions.ToDrawingColor((ColorRD)fillColors));
				}
				PointFloatColored[] shapeVertices = null;
				int pointCount = points.Length;
				PointFloatRD[] shapePoints = new PointFloatRD[pointCount];
				for (int i = 0; i < pointCount; i++)
				{
					shapePoints[i].X = points[i].X;
					shapePoints[i].Y = points[i].Y;
				}
				ArgbColorArray color1 = (ArgbColorArray)shape.m_color1.ToArgb();
				ArgbColorArray color2 = (ArgbColorArray)shape.m_color2.ToArgb();
				ArgbColorArray color3 = (ArgbColorArray)shape.m_color3.ToArgb();
				ArgbColorArray borderColor = (ArgbColorArray)shape.m_colorBorder.ToArgb();
				// Per-point colors replace exactly one of the color channels, chosen by the
				// coloring target.
				if (hasPointColors)
				{
					switch (coloringTarget)
					{
					case PointColoringTarget.Color1:
						color1 = (ArgbColorArray)argbColors;
						break;
					case PointColoringTarget.Color2:
						color2 = (ArgbColorArray)argbColors;
						break;
					case PointColoringTarget.Color3:
						color3 = (ArgbColorArray)argbColors;
						break;
					case PointColoringTarget.BorderColor:
						borderColor = (ArgbColorArray)argbColors;
						break;
					}
				}
				switch (shape.m_enumShape)
				{
				case Shape.Cross:
					shapeVertices = Tools.TriangulateCrossList(shapePoints, (float)shape.m_dWidth, (float)shape.m_dHeight, (float)shape.m_dAngle, color1, color2, borderColor, (float)shape.m_dBorderWidth, (ElvaRo.RenderingDefinitions.GradientFillPoint)shape.m_enumGradientFill);
					break;
				case Shape.CrossAim:
					shapeVertices = Tools.TriangulateCrossAimList(shapePoints, (float)shape.m_dWidth, (float)shape.m_dHeight, (float)shape.m_dAngle, color1, color2, borderColor, (float)shape.m_dBorderWidth, (ElvaRo.RenderingDefinitions.GradientFillPoint)shape.m_enumGradientFill);
					break;
				case Shape.Flag:
				case Shape.FlagLightning:
					shapeVertices = Tools.TriangulateFlagList(shapePoints, (float)shape.m_dWidth, (float)shape.m_dHeight, (float)shape.m_dAngle, color1, color2, color3, borderColor, (float)shape.m_dBorderWidth, (float)shape.m_dBodyThickness, (ElvaRo.RenderingDefinitions.Shape)shape.m_enumShape, (ElvaRo.RenderingDefinitions.GradientFillPoint)shape.m_enumGradientFill);
					break;
				case Shape.HollowBasicActive:
					gtawf.SetHollowBasicActiveShape(points, shape, geometry);
					isHollowShape = true;
					break;
				case Shape.HollowBasic:
					gtawf.SetHollowBasicShape(points, shape, geometry);
					isHollowShape = true;
					break;
				case Shape.HollowHarmonic:
					this.SetHollowHarmonicShape(points, shape, geometry);
					isHollowShape = true;
					break;
				case Shape.HollowActiveSideband:
					gtawf.SetHollowActiveSidebandShape(points, shape, geometry);
					isHollowShape = true;
					break;
				case Shape.HollowSideband:
					gtawf.SetHollowSidebandShape(points, shape, geometry);
					isHollowShape = true;
					break;
				case Shape.HollowTailedActive:
					gtawf.SetHollowTailedActiveShape(points, shape, geometry);
					isHollowShape = true;
					break;
				case Shape.HollowTailed:
					gtawf.SetHollowTailedShape(points, shape, geometry);
					isHollowShape = true;
					break;
				case Shape.Bitmap:
					// A missing image reports a warning and returns the geometry still typed as
					// points but with no points added, so it draws nothing.
					if (shape.m_bitmapImage == null)
					{
						if (this.m_chart != null)
						{
							this.m_chart.ReportChartMessage(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, gtbbp.ljpln(29769), new StackTrace().ToString(), false, null);
						}
						return geometry;
					}
					geometry.m_ddType = DrawDataGdi.DDType.Texture;
					// The image is converted to 32-bit ARGB; dyckj centers it on each point and
					// rotates it by the marker angle.
					geometry.m_bitmap = ChartTools.ConvertImageToFormat32bppArgb(ChartExtensions.ToBitmap(shape.m_bitmapImage));
					geometry.m_fBitmapAngle = (float)shape.m_dAngle;
					geometry.m_fPointWidth = (float)shape.m_dWidth;
					geometry.m_fPointHeight = (float)shape.m_dHeight;
					geometry.AddPoints(points);
					break;
				case (Shape)ElvaRo.RenderingDefinitions.Shape.Hexagon: // the core point shape (the WinForms Shape mirrors its values and has no hexagon)
					this.CreateHexagons(points, color1, color2, borderColor, shape, geometry, hasPointColors);
					break;
				default:
					geometry.m_ddType = DrawDataGdi.DDType.Points;
					geometry.m_fPointWidth = (float)shape.m_dWidth;
					geometry.m_fPointHeight = (float)shape.m_dHeight;
					if (fillColors.IsArray)
					{
						geometry.AddPoints(points, (ColorRD[])fillColors);
					}
					else
					{
						geometry.AddPoints(points);
					}
					return geometry;
				}
				// Hollow shapes get per-vertex colors only for the Color1 target;
				// ApplyPerPointColors spreads them evenly over each marker's vertices.
				if (geometry != null && isHollowShape && coloringTarget == PointColoringTarget.Color1 && argbColors != null && argbColors.Length != 0)
				{
					this.ApplyPerPointColors(ref geometry, pointCount, color1);
				}
				// Vertex lists from the Tools triangulations become a triangle list that keeps
				// each vertex's own color.
				if (shapeVertices != null)
				{
					geometry.m_ddType = DrawDataGdi.DDType.TriangleList;
					int vertexCount = shapeVertices.Length;
					PointFloatRD[] vertices = new PointFloatRD[vertexCount];
					ColorRD[] colors = new ColorRD[vertexCount];
					for (int j = 0; j < vertexCount; j++)
					{
						vertices[j].X = shapeVertices[j].X;
						vertices[j].Y = shapeVertices[j].Y;
						colors[j] = ColorRD.FromArgb(shapeVertices[j].Color);
					}
					geometry.AddPoints(vertices, colors);
				}
			}
			return geometry;
		}

		/// <summary>
		/// Holds the outline array that TriangulateSector returns through its out parameter before
		/// it is passed to TriangulateCircleList.
		/// </summary>
		private struct Vector2Array
		{
			public SharpDX.Vector2[] Values;
		}

		/// <summary>
		/// Builds one hexagon template at the origin, with color slots instead of colors (1 for
		/// fill, 2 for edge, 0 for border), and turns its fill strip and border strip into
		/// triangles. It then copies the template to every point, where PlaceGeometries resolves
		/// the slots into that point's colors.
		/// </summary>
		private void CreateHexagons(PointFloatRD[] points, ArgbColorArray color1, ArgbColorArray color2, ArgbColorArray borderColors, MarkerSymbolData shape, DrawDataGdi geometry, bool hasPointColors)
		{
			geometry.m_ddType = DrawDataGdi.DDType.Hexagon;
			uint[] fillIndices = null;
			PointFloatColored[] fillVertices;
			PointFloatColored[] borderVertices;
			uint[] borderIndices;
			fillVertices = this.CreateHexagonGeometry(new PointFloatRD(0f, 0f), (float)shape.m_dWidth, (float)shape.m_dHeight, (float)shape.m_dAngle, 1, 2, (float)shape.m_dBorderWidth, 0, (ElvaRo.RenderingDefinitions.GradientFillPoint)shape.m_enumGradientFill, (ElvaRo.RenderingDefinitions.Direction)shape.m_enumLinearGradientDirection, out fillIndices, out borderVertices, out borderIndices);
			PointFloatColored[] fillTriangles = this.Triangulate(fillVertices, fillIndices);
			PointFloatColored[] borderTriangles = this.Triangulate(borderVertices, borderIndices);
			PointFloatColored[] template = new PointFloatColored[fillTriangles.Length + borderTriangles.Length];
			Array.Copy(fillTriangles, 0, template, 0, fillTriangles.Length);
			Array.Copy(borderTriangles, 0, template, fillTriangles.Length, borderTriangles.Length);
			PointFloatColored[] placed = this.PlaceGeometries(points, color1, color2, borderColors, null, template);
			PointFloatRD[] vertices = new PointFloatRD[placed.Length];
			ColorRD[] colors = new ColorRD[placed.Length];
			for (int i = 0; i < placed.Length; i++)
			{
				vertices[i] = new PointFloatRD(placed[i].X, placed[i].Y);
				colors[i] = ColorRD.FromArgb(placed[i].Color);
			}
			geometry.AddPoints(vertices, colors);
		}

		/// <summary>
		/// Converts a triangle strip into a plain triangle list. Strip triples with any repeated
		/// index are skipped, and at odd positions the first two vertices are swapped so every
		/// triangle keeps the same winding. With HexagonIndices this gives (0,1,2), (2,1,0),
		/// (2,0,3), (3,0,4), (4,0,5), (5,0,6) and (6,0,1). A null vertex or index array gives an
		/// empty result.
		/// </summary>
		private PointFloatColored[] Triangulate(PointFloatColored[] vertices, uint[] stripIndices)
		{
			if (vertices == null || stripIndices == null)
			{
				return new PointFloatColored[0];
			}
			List<PointFloatColored> triangles = new List<PointFloatColored>((stripIndices.Length - 2) * 3);
			for (int i = 2; i < stripIndices.Length; i++)
			{
				uint index1 = stripIndices[i - 2];
				uint index2 = stripIndices[i - 1];
				uint index3 = stripIndices[i];
				if (index1 != index2 && index1 != index3 && index2 != index3)
				{
					if (i % 2 == 0)
					{
						triangles.Add(new PointFloatColored(vertices[(int)index1].X, vertices[(int)index1].Y, vertices[(int)index1].Color));
						triangles.Add(new PointFloatColored(vertices[(int)index2].X, vertices[(int)index2].Y, vertices[(int)index2].Color));
					}
					else
					{
						triangles.Add(new PointFloatColored(vertices[(int)index2].X, vertices[(int)index2].Y, vertices[(int)index2].Color));
						triangles.Add(new PointFloatColored(vertices[(int)index1].X, vertices[(int)index1].Y, vertices[(int)index1].Color));
					}
					triangles.Add(new PointFloatColored(vertices[(int)index3].X, vertices[(int)index3].Y, vertices[(int)index3].Color));
				}
			}
			return triangles.ToArray();
		}

		/// <summary>
		/// Copies the border template, if any, and then the main template to each point,
		/// translating them there. Border vertices take the point's border color. Main vertices map
		/// their color slot: 0 to the border color, 1 to that point's color1, 2 to that point's
		/// color2, and any other value to the first point's color1. Slot 1 at point 3 thus becomes
		/// color1[3].
		/// </summary>
		private PointFloatColored[] PlaceGeometries(PointFloatRD[] points, ArgbColorArray color1, ArgbColorArray color2, ArgbColorArray borderColors, PointFloatColored[] borderTemplate, PointFloatColored[] template)
		{
			PointFloatColored[] result = new PointFloatColored[points.Length * (((borderTemplate != null) ? borderTemplate.Length : 0) + template.Length)];
			int offset = 0;
			for (int i = 0; i < points.Length; i++)
			{
				int borderColor = borderColors[i];
				if (borderTemplate != null)
				{
					borderTemplate.CopyTo(result, offset);
					for (int j = offset; j < offset + borderTemplate.Length; j++)
					{
						result[j].X += points[i].X;
						result[j].Y += points[i].Y;
						result[j].Color = borderColor;
					}
					offset += borderTemplate.Length;
				}
				template.CopyTo(result, offset);
				int firstColor = color1[i];
				int secondColor = color2[i];
				int defaultColor = color1[0];
				for (int k = offset; k < offset + template.Length; k++)
				{
					result[k].X += points[i].X;
					result[k].Y += points[i].Y;
					switch (result[k].Color)
					{
					case 0:
						result[k].Color = borderColor;
						break;
					case 1:
						result[k].Color = firstColor;
						break;
					case 2:
						result[k].Color = secondColor;
						break;
					default:
						result[k].Color = defaultColor;
						break;
					}
				}
				offset += template.Length;
			}
			return result;
		}

		/// <summary>
		/// Builds the hexagon's fill vertices, a center plus six rim vertices with left and right
		/// points at ±w/2 and a flat top and bottom at ±h/2. With a positive border width it also
		/// builds a twelve-vertex border ring. Colors are slot numbers resolved by
		/// ResolveGradientColors for the gradient type. For width 20 and height 16 the rim is
		/// (10,0), (5,-8), (-5,-8), (-10,0), (-5,8), (5,8). All vertices are finally rotated by
		/// angle and moved to center.
		/// </summary>
		private PointFloatColored[] CreateHexagonGeometry(PointFloatRD center, float width, float height, float angle, int fillColorIndex, int edgeColorIndex, float borderWidth, int borderColorIndex, ElvaRo.RenderingDefinitions.GradientFillPoint gradient, ElvaRo.RenderingDefinitions.Direction direction, out uint[] fillIndices, out PointFloatColored[] borderVertices, out uint[] borderIndices)
		{
			float halfWidth = width / 2f;
			float quarterWidth = width / 4f;
			float halfHeight = height / 2f;
			int centerColor = fillColorIndex;
			int topLeftColor = edgeColorIndex;
			int topRightColor = topLeftColor;
			int bottomRightColor = topLeftColor;
			int bottomLeftColor = topLeftColor;
			int leftColor = 0;
			int extraColor1 = 0;
			int rightColor = 0;
			int extraColor2 = 0;
			RenderingEngineBase.ResolveGradientColors(gradient, direction, centerColor, centerColor, ref centerColor, ref leftColor, ref extraColor1, ref rightColor, ref extraColor2, ref topLeftColor, ref topRightColor, ref bottomRightColor, ref bottomLeftColor);
			PointFloatColored[] fillVertices = (fillColorIndex != 0 || fillColorIndex != 0) ? new PointFloatColored[7] : null;
			fillIndices = null;
			borderVertices = null;
			borderIndices = null;
			if (fillVertices != null)
			{
				fillVertices[0] = new PointFloatColored(0f, 0f, centerColor);
				fillVertices[1] = new PointFloatColored(halfWidth, 0f, rightColor);
				fillVertices[2] = new PointFloatColored(quarterWidth, -halfHeight, topRightColor);
				fillVertices[3] = new PointFloatColored(-quarterWidth, -halfHeight, topLeftColor);
				fillVertices[4] = new PointFloatColored(-halfWidth, 0f, leftColor);
				fillVertices[5] = new PointFloatColored(-quarterWidth, halfHeight, bottomLeftColor);
				fillVertices[6] = new PointFloatColored(quarterWidth, halfHeight, bottomRightColor);
				fillIndices = gtawf.HexagonIndices;
			}
			if (0f < borderWidth)
			{
				float quarterHeight = height / 4f;
				PointFloatRD cornerOffset;
				PointFloatRD sideOffset;
				// Border vertices alternate rim corners with the inner offsets from
				// CalculateBorderPoints, in the order the shared border index strip reads them.
				RenderingEngineBase.CalculateBorderPoints(width, height, borderWidth, halfWidth, quarterWidth, halfHeight, quarterHeight, out cornerOffset, out sideOffset);
				int borderColor = borderColorIndex;
				borderVertices = new PointFloatColored[12];
				borderVertices[0] = new PointFloatColored(sideOffset.X, 0f, borderColor);
				borderVertices[1] = new PointFloatColored(halfWidth, 0f, borderColor);
				borderVertices[2] = new PointFloatColored(quarterWidth, -halfHeight, borderColor);
				borderVertices[3] = new PointFloatColored(cornerOffset.X, cornerOffset.Y, borderColor);
				borderVertices[4] = new PointFloatColored(-quarterWidth, -halfHeight, borderColor);
				borderVertices[5] = new PointFloatColored(-cornerOffset.X, cornerOffset.Y, borderColor);
				borderVertices[6] = new PointFloatColored(-halfWidth, 0f, borderColor);
				borderVertices[7] = new PointFloatColored(-sideOffset.X, 0f, borderColor);
				borderVertices[8] = new PointFloatColored(-quarterWidth, halfHeight, borderColor);
				borderVertices[9] = new PointFloatColored(-cornerOffset.X, -cornerOffset.Y, borderColor);
				borderVertices[10] = new PointFloatColored(quarterWidth, halfHeight, borderColor);
				borderVertices[11] = new PointFloatColored(cornerOffset.X, -cornerOffset.Y, borderColor);
				borderIndices = RenderingEngineBase.m_aBorderIndex;
			}
			RenderingEngineBase.RotateAndMoveVertices<PointFloatColored>(fillVertices, center, angle);
			if (borderVertices != null)
			{
				RenderingEngineBase.RotateAndMoveVertices<PointFloatColored>(borderVertices, center, angle);
			}
			return fillVertices;
		}

		/// <summary>
		/// Gives each vertex the color of the marker it belongs to, relying on every marker having
		/// the same vertex count. 24 vertices over 3 points give 8 per point, so vertex 17 takes
		/// colors[2]. The result replaces m_colors.
		/// </summary>
		private void ApplyPerPointColors(ref DrawDataGdi geometry, int pointCount, ArgbColorArray colors)
		{
			int vertexCount = geometry.m_points.Count;
			int divisor = pointCount;
			int verticesPerPoint = vertexCount / divisor;
			List<ColorRD> list = new List<ColorRD>(vertexCount);
			for (int i = 0; i < vertexCount; i++)
			{
				list.Add(ColorRD.FromArgb(colors[i / verticesPerPoint]));
			}
			geometry.m_colors = list;
		}

		/// <summary>
		/// Builds a rectangle list from the given rectangles, each stored as its top-left and
		/// bottom-right corners, all filled by one solid brush of the fill color.
		/// </summary>
		internal DrawDataGdi dyclj(RectangleRD[] rects, ColorRD fillColor, ColorRD colorGradient, Direction direction, float borderWidth, ColorRD borderColor)
		{
			DrawDataGdi geometry = new DrawDataGdi(DrawDataGdi.DDType.RectList);
			geometry.m_brush = new SolidBrush(ChartExtensions.ToDrawingColor(fillColor));
			int count = rects.Length;
			for (int i = 0; i < count; i++)
			{
				RectangleRD rectangleRD = rects[i];
				PointFloatRD[] corners = new PointFloatRD[]
				{
					new PointFloatRD(rectangleRD.Left, rectangleRD.Top),
					new PointFloatRD(rectangleRD.Right, rectangleRD.Bottom)
				};
				geometry.AddPoints(corners);
			}
			return geometry;
		}

		/// <summary>
		/// Builds filled bands between neighbouring columns and classes each part as rising or
		/// falling. The class comes from comparing the truncated fHighMinY values (start1, end1)
		/// with the fLowMinY values (start3, end3) at both ends. Rising parts are returned; falling
		/// parts go out through fallingGeometries, which is empty when there are none. With fewer
		/// than one column the result is null; n columns give n-1 bands.
		/// </summary>
		internal List<DrawDataGdi> dyclk(gtate[] bars, float dxsxx, float dxsxy, bool reversed, bool monochrome, ColorRD risingColor, ColorRD fallingColor, out List<DrawDataGdi> fallingGeometries)
		{
			fallingGeometries = new List<DrawDataGdi>();
			if (bars.Length < 1)
			{
				return null;
			}
			List<DrawDataGdi> risingList = new List<DrawDataGdi>((bars.Length - 1) * 2);
			List<DrawDataGdi> fallingList = new List<DrawDataGdi>((bars.Length - 1) * 2);
			PointFloatRD[] quad = new PointFloatRD[6];
			PointFloatRD[] triangle = new PointFloatRD[3];
			int segmentCount = bars.Length - 1;
			if (monochrome)
			{
				risingColor = (fallingColor = ColorRD.White);
			}
			for (int i = 0; i < segmentCount; i++)
			{
				float start1 = bars[i].fHighMinY;
				float start2 = bars[i].fHighMaxY;
				float start3 = bars[i].fLowMinY;
				float start4 = bars[i].fLowMaxY;
				float end1 = bars[i + 1].fHighMinY;
				float end2 = bars[i + 1].fHighMaxY;
				float end3 = bars[i + 1].fLowMinY;
				float end4 = bars[i + 1].fLowMaxY;
				// Reversed order swaps each start value with its end value; the X values are
				// swapped below, with a half-pixel widening.
				if (reversed)
				{
					float swap = start1;
					start1 = end1;
					end1 = swap;
					swap = start2;
					start2 = end2;
					end2 = swap;
					swap = start3;
					start3 = end3;
					end3 = swap;
					swap = start4;
					start4 = end4;
					end4 = swap;
				}
				// The band's vertical extent at each end is the minimum and maximum over all four
				// values of that column.
				float startMin = start3;
				float startMax = start4;
				float endMin = end1;
				float endMax = end2;
				if (start4 < startMin)
				{
					startMin = start4;
				}
				if (start1 < startMin)
				{
					startMin = start1;
				}
				if (start2 < startMin)
				{
					startMin = start2;
				}
				if (startMax < start3)
				{
					startMax = start3;
				}
				if (startMax < start1)
				{
					startMax = start1;
				}
				if (startMax < start2)
				{
					startMax = start2;
				}
				if (end4 < endMin)
				{
					endMin = end4;
				}
				if (end3 < endMin)
				{
					endMin = end3;
				}
				if (end2 < endMin)
				{
					endMin = end2;
				}
				if (endMax < end4)
				{
					endMax = end4;
				}
				if (endMax < end3)
				{
					endMax = end3;
				}
				if (endMax < end1)
				{
					endMax = end1;
				}
				float x0 = bars[i].iX;
				float x1 = bars[i + 1].iX;
				if (reversed)
				{
					float swapX = x0;
					x0 = x1 - 0.5f;
					x1 = swapX + 0.5f;
				}
				// Columns at the same X are given a half-pixel width so the band is not empty.
				if (x1 == x0)
				{
					x1 += 0.5f;
				}
				start1 = (float)((int)start1);
				start3 = (float)((int)start3);
				end3 = (float)((int)end3);
				end1 = (float)((int)end1);
				// start1 ≤ start3 and end1 ≤ end3 makes the whole band rising; start3 < start1 and
				// end3 < end1 makes it falling. When the order swaps between the ends, the band is
				// split where its diagonals cross. For example, start1 10, start3 20, end1 30 and
				// end3 25 give a rising left triangle and a falling right one.
				if (start1 <= start3 && end1 <= end3)
				{
					quad[0] = new PointFloatRD(x0, startMin);
					quad[1] = new PointFloatRD(x0, startMax);
					quad[2] = new PointFloatRD(x1, endMax);
					quad[3] = new PointFloatRD(x0, startMin);
					quad[4] = new PointFloatRD(x1, endMax);
					quad[5] = new PointFloatRD(x1, endMin);
					risingList.Add(this.dyclm(quad, risingColor, false));
				}
				else if (start3 < start1 && end3 < end1)
				{
					quad[0] = new PointFloatRD(x0, startMin);
					quad[1] = new PointFloatRD(x0, startMax);
					quad[2] = new PointFloatRD(x1, endMax);
					quad[3] = new PointFloatRD(x0, startMin);
					quad[4] = new PointFloatRD(x1, endMax);
					quad[5] = new PointFloatRD(x1, endMin);
					fallingList.Add(this.dyclm(quad, fallingColor, false));
				}
				else if (start1 < start3 && end3 < end1)
				{
					PointFloatRD bottomLeft = new PointFloatRD(x0, startMin);
					PointFloatRD topLeft = new PointFloatRD(x0, startMax);
					PointFloatRD bottomRight = new PointFloatRD(x1, endMin);
					PointFloatRD topRight = new PointFloatRD(x1, endMax);
					PointFloatRD intersection;
					if (!MathRoutines.LineIntersection(bottomLeft, topRight, topLeft, bottomRight, out intersection))
					{
						// If the diagonals do not intersect, the split point falls back to the
						// left edge at the average of the four Y extents.
						float averageY = (startMin + startMax + endMin + endMax) / 4f;
						intersection = new PointFloatRD(x0, averageY);
					}
					triangle[0] = bottomLeft;
					triangle[1] = topLeft;
					triangle[2] = intersection;
					risingList.Add(this.dyclm(triangle, risingColor, false));
					triangle[0] = intersection;
					triangle[1] = topRight;
					triangle[2] = bottomRight;
					fallingList.Add(this.dyclm(triangle, fallingColor, false));
				}
				else if (start1 == start3)
				{
					// Equal values at the start leave one triangle, colored by how the end values
					// compare.
					PointFloatRD bottomLeft = new PointFloatRD(x0, startMin);
					PointFloatRD bottomRight = new PointFloatRD(x1, endMin);
					PointFloatRD topRight = new PointFloatRD(x1, endMax);
					triangle[0] = bottomLeft;
					triangle[1] = topRight;
					triangle[2] = bottomRight;
					if (end3 < end1)
					{
						fallingList.Add(this.dyclm(triangle, fallingColor, false));
					}
					else
					{
						risingList.Add(this.dyclm(triangle, risingColor, false));
					}
				}
				else if (end3 == end1)
				{
					// Equal values at the end leave one triangle, colored by how the start values
					// compare.
					PointFloatRD bottomLeft = new PointFloatRD(x0, startMin);
					PointFloatRD topLeft = new PointFloatRD(x0, startMax);
					PointFloatRD bottomRight = new PointFloatRD(x1, endMin);
					triangle[0] = bottomLeft;
					triangle[1] = topLeft;
					triangle[2] = bottomRight;
					if (start1 < start3)
					{
						risingList.Add(this.dyclm(triangle, risingColor, false));
					}
					else
					{
						fallingList.Add(this.dyclm(triangle, fallingColor, false));
					}
				}
				else
				{
					// Remaining case, start3 < start1 with end1 < end3: the split gives a falling
					// left triangle and a rising right one, or a single falling triangle when the
					// diagonals do not meet.
					PointFloatRD bottomLeft = new PointFloatRD(x0, startMin);
					PointFloatRD topLeft = new PointFloatRD(x0, startMax);
					PointFloatRD bottomRight = new PointFloatRD(x1, endMin);
					PointFloatRD topRight = new PointFloatRD(x1, endMax);
					PointFloatRD intersection;
					if (MathRoutines.LineIntersection(bottomLeft, topRight, topLeft, bottomRight, out intersection))
					{
						triangle[0] = bottomLeft;
						triangle[1] = topLeft;
						triangle[2] = intersection;
						fallingList.Add(this.dyclm(triangle, fallingColor, false));
						triangle[0] = intersection;
						triangle[1] = topRight;
						triangle[2] = bottomRight;
						risingList.Add(this.dyclm(triangle, risingColor, false));
					}
					else
					{
						triangle[0] = bottomLeft;
						triangle[1] = topLeft;
						triangle[2] = bottomRight;
						fallingList.Add(this.dyclm(triangle, fallingColor, false));
					}
				}
			}
			// The out list is replaced only when falling parts exist; otherwise the fresh empty
			// list made at entry is returned.
			if (0 < fallingList.Count)
			{
				fallingGeometries = fallingList;
			}
			else
			{
				fallingGeometries.Clear();
			}
			return risingList;
		}

		/// <summary>
		/// Builds a triangle list filled with one solid color and no outline pen; the points must
		/// come in triples.
		/// </summary>
		internal void dycll(ref DrawData result, PointFloatRD[] points, ColorRD color, bool clockwise)
		{
			DrawDataGdi geometry = new DrawDataGdi(DrawDataGdi.DDType.TriangleList);
			geometry.m_brush = new SolidBrush(ChartExtensions.ToDrawingColor(color));
			geometry.m_pen = null;
			geometry.AddPoints(points);
			result = geometry;
		}

		/// <summary>
		/// Returns the triangle list built by dycll as a DrawDataGdi.
		/// </summary>
		internal DrawDataGdi dyclm(PointFloatRD[] points, ColorRD color, bool clockwise)
		{
			DrawData result = null;
			this.dycll(ref result, points, color, clockwise);
			return result as DrawDataGdi;
		}

		/// <summary>
		/// Builds two line strips, one through the low values and one through the high values. At
		/// each column's X a strip visits the first, min, max and last Y. Entry 0 of the result is
		/// the low strip and entry 1 the high strip; either is null when it is disabled, its style
		/// is null or its width is not positive. The result is null when neither strip is wanted.
		/// </summary>
		internal List<DrawDataGdi> dycln(gtate[] bars, bool drawFirst, bool drawSecond, LineStyle firstStyle, LineStyle secondStyle)
		{
			if (!drawFirst && !drawSecond)
			{
				return null;
			}
			int capacity = bars.Length * 2;
			List<PointFloatRD> firstPoints = null;
			List<PointFloatRD> secondPoints = null;
			if (drawFirst && firstStyle != null && 0.0 < firstStyle.m_dWidth)
			{
				firstPoints = new List<PointFloatRD>(capacity * 2);
			}
			if (drawSecond && secondStyle != null && 0.0 < secondStyle.m_dWidth)
			{
				secondPoints = new List<PointFloatRD>(capacity * 2);
			}
			if (firstPoints == null && secondPoints == null)
			{
				return null;
			}
			for (int i = 0; i < bars.Length; i++)
			{
				float x = bars[i].iX;
				if (firstPoints != null)
				{
					firstPoints.Add(new PointFloatRD(x, bars[i].fFirstLowY));
					// Min and max are added only when the range spans at least 2 pixels, and the
					// last value only when it differs from the first: first 40, min 30, max 45 and
					// last 35 add 40, 30, 45, 35.
					if (2f <= bars[i].fLowMaxY - bars[i].fLowMinY)
					{
						firstPoints.Add(new PointFloatRD(x, bars[i].fLowMinY));
						firstPoints.Add(new PointFloatRD(x, bars[i].fLowMaxY));
					}
					if (bars[i].fLastLowY != bars[i].fFirstLowY)
					{
						firstPoints.Add(new PointFloatRD(x, bars[i].fLastLowY));
					}
				}
				if (secondPoints != null)
				{
					secondPoints.Add(new PointFloatRD(x, bars[i].fFirstHighY));
					if (2f <= bars[i].fHighMaxY - bars[i].fHighMinY)
					{
						secondPoints.Add(new PointFloatRD(x, bars[i].fHighMinY));
						// The high maximum is extended by one pixel.
						secondPoints.Add(new PointFloatRD(x, bars[i].fHighMaxY + 1f));
					}
					if (bars[i].fLastHighY != bars[i].fFirstHighY)
					{
						secondPoints.Add(new PointFloatRD(x, bars[i].fLastHighY));
					}
				}
			}
			List<DrawDataGdi> result = new List<DrawDataGdi>();
			if (firstPoints != null)
			{
				result.Add(this.dyckn(firstPoints.ToArray(), false, firstStyle, true));
			}
			else
			{
				result.Add(null);
			}
			if (secondPoints != null)
			{
				result.Add(this.dyckn(secondPoints.ToArray(), false, secondStyle, true));
			}
			else
			{
				result.Add(null);
			}
			return result;
		}

		/// <summary>
		/// Draws a check box as triangles: a frame of four strips (top, bottom, left, right), each
		/// border thick, inside a size by size square at (x,y). If requested it then adds a check
		/// mark of four triangles placed at fractions of size. Both are drawn and freed at once.
		/// </summary>
		internal void dyclo(int x, int y, int size, int border, bool drawCheckMark, ColorRD boxColor, ColorRD checkColor)
		{
			int boxVertexCount = 24;
			int checkVertexCount = 12;
			float left = x;
			float top = y;
			float boxSize = size;
			float borderSize = border;
			// The 24 vertices are the frame's eight triangles. For x 10, y 10, size 12 and border
			// 1, the top strip spans (10,10) to (22,11) and the left strip (10,11) to (11,21).
			PointFloatRD[] vertices = new PointFloatRD[boxVertexCount];
			int index = 0;
			vertices[index].X = left;
			vertices[index++].Y = top;
			vertices[index].X = left + boxSize;
			vertices[index++].Y = top + borderSize;
			vertices[index].X = left;
			vertices[index++].Y = top + borderSize;
			vertices[index].X = left + boxSize;
			vertices[index++].Y = top;
			vertices[index].X = left + boxSize;
			vertices[index++].Y = top + borderSize;
			vertices[index].X = left;
			vertices[index++].Y = top;
			vertices[index].X = left;
			vertices[index++].Y = top + boxSize - borderSize;
			vertices[index].X = left + boxSize;
			vertices[index++].Y = top + boxSize;
			vertices[index].X = left;
			vertices[index++].Y = top + boxSize;
			vertices[index].X = left + boxSize;
			vertices[index++].Y = top + boxSize - borderSize;
			vertices[index].X = left + boxSize;
			vertices[index++].Y = top + boxSize;
			vertices[index].X = left;
			vertices[index++].Y = top + boxSize - borderSize;
			vertices[index].X = left;
			vertices[index++].Y = top + borderSize;
			vertices[index].X = left + borderSize;
			vertices[index++].Y = top + borderSize;
			vertices[index].X = left;
			vertices[index++].Y = top + boxSize - borderSize;
			vertices[index].X = left + borderSize;
			vertices[index++].Y = top + borderSize;
			vertices[index].X = left + borderSize;
			vertices[index++].Y = top + boxSize - borderSize;
			vertices[index].X = left;
			vertices[index++].Y = top + boxSize - borderSize;
			vertices[index].X = left + boxSize - borderSize;
			vertices[index++].Y = top + borderSize;
			vertices[index].X = left + boxSize;
			vertices[index++].Y = top + borderSize;
			vertices[index].X = left + boxSize - borderSize;
			vertices[index++].Y = top + boxSize - borderSize;
			vertices[index].X = left + boxSize;
			vertices[index++].Y = top + borderSize;
			vertices[index].X = left + boxSize;
			vertices[index++].Y = top + boxSize - borderSize;
			vertices[index].X = left + boxSize - borderSize;
			vertices[index++].Y = top + boxSize - borderSize;
			this.dyckj(this.dyclm(vertices, boxColor, true), true);
			if (drawCheckMark)
			{
				vertices = new PointFloatRD[checkVertexCount];
				index = 0;
				// Check mark corners as fractions of size: the short stroke runs from about (0.15,
				// 0.25..0.55) down to (0.45, 0.55..0.85), and the long one from there up to (0.85,
				// 0.1..0.4).
				vertices[index].X = left + boxSize * 0.15f;
				vertices[index++].Y = top + boxSize * 0.25f;
				vertices[index].X = left + boxSize * 0.45f;
				vertices[index++].Y = top + boxSize * 0.55f;
				vertices[index].X = left + boxSize * 0.45f;
				vertices[index++].Y = top + boxSize * 0.85f;
				vertices[index].X = left + boxSize * 0.15f;
				vertices[index++].Y = top + boxSize * 0.25f;
				vertices[index].X = left + boxSize * 0.45f;
				vertices[index++].Y = top + boxSize * 0.85f;
				vertices[index].X = left + boxSize * 0.15f;
				vertices[index++].Y = top + boxSize * 0.55f;
				vertices[index].X = left + boxSize * 0.45f;
				vertices[index++].Y = top + boxSize * 0.55f;
				vertices[index].X = left + boxSize * 0.85f;
				vertices[index++].Y = top + boxSize * 0.1f;
				vertices[index].X = left + boxSize * 0.45f;
				vertices[index++].Y = top + boxSize * 0.85f;
				vertices[index].X = left + boxSize * 0.45f;
				vertices[index++].Y = top + boxSize * 0.85f;
				vertices[index].X = left + boxSize * 0.85f;
				vertices[index++].Y = top + boxSize * 0.1f;
				vertices[index].X = left + boxSize * 0.85f;
				vertices[index++].Y = top + boxSize * 0.4f;
				this.dyckj(this.dyclm(vertices, checkColor, true), true);
			}
		}

		/// <summary>
		/// Measures with the chart's rendering device when one exists and its type name does not
		/// contain the encoded marker. The size is then converted to DPI-independent units and 4 is
		/// subtracted from the height: a width of 150 at a DPI factor of 1.5 becomes 100. A factor
		/// of 0 or less falls back to the chart's own coefficient. measured tells the caller
		/// whether a size was produced.
		/// </summary>
		internal RectangleRD dyclp(string text, SharedFont font, out bool measured)
		{
			if (this.m_chart != null && this.m_chart.m_rd != null && !this.m_chart.m_rd.GetType().FullName.Contains(gtbbp.ljpln(32057)))
			{
				measured = true;
				RectangleRD bounds = this.m_chart.m_rd.MeasureString(text, font);
				float scaleX = (DpiHelper.DpiXFactor > 0f) ? DpiHelper.DpiXFactor : this.m_chart.m_fDPIXCoeff;
				float scaleY = (DpiHelper.DpiYFactor > 0f) ? DpiHelper.DpiYFactor : this.m_chart.m_fDPIYCoeff;
				return new RectangleRD(bounds.X, bounds.Y, bounds.Width / scaleX, bounds.Height / scaleY - 4f);
			}
			measured = false;
			return RectangleRD.Empty;
		}

		/// <summary>
		/// Measures text in pixels for the current surface; null or empty text gives a default
		/// rectangle. For SVG the chart's rendering device is tried first through dyclp. Otherwise
		/// GDI+ measures the whole text: a single line then gets a height of ascent plus descent
		/// and a Y equal to the descent, while several lines keep the measured height less 4. With
		/// no surface at all an exception is thrown.
		/// </summary>
		internal RectangleRD dyclq(string text, SharedFont font)
		{
			RectangleRD bounds = default(RectangleRD);
			if (text == null || text.Length <= 0)
			{
				return bounds;
			}
			if (this.hjsza != null)
			{
				bool measured;
				RectangleRD result = this.dyclp(text, font, out measured);
				if (measured)
				{
					return result;
				}
			}
			using (Font drawFont = ChartExtensions.ToScaledFont(ChartExtensions.CloneFont(font), this.GetFontScale()))
			{
				using (StringFormat stringFormat = (StringFormat)StringFormat.GenericTypographic.Clone())
				{
					stringFormat.Trimming = StringTrimming.None;
					stringFormat.FormatFlags = StringFormatFlags.NoClip;
					int lineCount = 1;
					// Counts lines as the number of newline characters plus one, so two newlines
					// mean three lines.
					for (int newLine = text.IndexOf('\n'); newLine >= 0; newLine = text.IndexOf('\n', newLine + 1))
					{
						lineCount++;
					}
					if (this.hjsyz != null)
					{
						GraphicsUnit pageUnit = this.hjsyz.PageUnit;
						// Measuring switches to pixel units for every target but Print, whose page
						// unit is kept; the original unit is restored before returning.
						if (this.m_target != global::ElvaRo.Common.InternalEnums.Destination.Print)
						{
							this.hjsyz.PageUnit = GraphicsUnit.Pixel;
						}
						CharacterRange characterRange = new CharacterRange(0, text.Length);
						stringFormat.SetMeasurableCharacterRanges(new CharacterRange[]
						{
							characterRange
						});
						// A single character range covering the whole text yields one region,
						// whose bounds give the size.
						Region[] regions = this.hjsyz.MeasureCharacterRanges(text, drawFont, gtawf.MeasureLayoutRect, stringFormat);
						RectangleF regionBounds = regions[0].GetBounds(this.hjsyz);
						bounds = new RectangleRD(0f, 0f, regionBounds.Width, regionBounds.Height);
						for (int i = 0; i < regions.Length; i++)
						{
							regions[i].Dispose();
						}
						if (lineCount == 1)
						{
							int emHeight = drawFont.FontFamily.GetEmHeight(drawFont.Style);
							float size = drawFont.Size;
							int cellAscent = drawFont.FontFamily.GetCellAscent(drawFont.Style);
							int cellDescent = drawFont.FontFamily.GetCellDescent(drawFont.Style);
							int ascent = (int)(size * (float)cellAscent / (float)emHeight) + 2;
							int descent = (int)(size * (float)cellDescent / (float)emHeight) + 2;
							bounds = new RectangleRD(0f, (float)descent, bounds.Width, (float)(ascent + descent));
						}
						else
						{
							bounds.Height -= 4f;
						}
						this.hjsyz.PageUnit = pageUnit;
						return bounds;
					}
					// The SVG recorder measures only the width. The height is the line count times
					// ascent plus descent, less 4 for several lines, and both values are scaled by
					// DpiHelper.PxToDip of one pixel.
					if (this.hjsza != null)
					{
						int emHeight = drawFont.FontFamily.GetEmHeight(drawFont.Style);
						float size = drawFont.Size;
						int cellAscent = drawFont.FontFamily.GetCellAscent(drawFont.Style);
						int cellDescent = drawFont.FontFamily.GetCellDescent(drawFont.Style);
						int ascent = (int)(size * (float)cellAscent / (float)emHeight) + 2;
						int descent = (int)(size * (float)cellDescent / (float)emHeight) + 2;
						SizeF sizeF = this.hjsza.MeasureString(text, drawFont, new PointF(0f, 0f), stringFormat);
						if (lineCount == 1)
						{
							bounds = new RectangleRD(0f, (float)descent, sizeF.Width, (float)(ascent + descent));
						}
						else
						{
							bounds = new RectangleRD(0f, (float)descent, sizeF.Width, (float)(lineCount * (ascent + descent)));
							bounds.Height -= 4f;
						}
						bounds.Width *= DpiHelper.PxToDip(1f, true);
						bounds.Height *= DpiHelper.PxToDip(1f, true);
						return bounds;
					}
					throw new Exception(gtbbp.ljpln(32040));
				}
			}
		}

		/// <summary>
		/// Draws one marker at integer coordinates. A bitmap shape is drawn straight onto hjsyz at
		/// the marker's image width and height, rotated by the negated angle and keeping only the
		/// current translation. Any other shape goes through dycld and dyckj, after which the
		/// geometry is disposed.
		/// </summary>
		internal void dyclr(MarkerSymbolData shape, int x, int y)
		{
			if (shape.m_enumShape == Shape.Bitmap)
			{
				Matrix transform = this.hjsyz.Transform;
				float offsetX = this.hjsyz.Transform.OffsetX;
				float offsetY = this.hjsyz.Transform.OffsetY;
				this.hjsyz.Transform = new Matrix();
				this.hjsyz.RotateTransform((float)(-shape.m_dAngle));
				this.hjsyz.TranslateTransform((float)x + offsetX, (float)y + offsetY, MatrixOrder.Append);
				this.hjsyz.DrawImage(BitmapDataWinForms.GetImage(shape.m_bitmapImage), 0, 0, shape.m_iBitmapImageWidth, shape.m_iBitmapImageHeight);
				this.hjsyz.Transform = transform;
				return;
			}
			DrawDataGdi geometry = this.dycld(new PointFloatRD[]
			{
				new PointFloatRD((float)x, (float)y)
			}, shape, PointColoringTarget.Off, null);
			this.dyckj(geometry, true);
			geometry.Dispose();
		}

		/// <summary>
		/// Builds a line with optional decorations at each end. An Arrow or Caliper end shortens
		/// the line by the arrow length and adds a filled triangle whose tip sits at the original
		/// end point; a Caliper also adds a thin bar across the line. Circle and Square ends add a
		/// marker three times the line width, without shortening. The ends of the caller's points
		/// array are overwritten with the shortened ends before the line is built.
		/// </summary>
		internal void dycls(PointFloatRD[] points, LineStyle lineStyle, ArrowStyle startArrow, float startScale, ArrowStyle endArrow, float endScale, double aspectRatio, out List<DrawDataGdi> lineGeometries, out List<DrawDataGdi> startGeometries, out List<DrawDataGdi> endGeometries)
		{
			lineGeometries = null;
			startGeometries = null;
			endGeometries = null;
			if (points == null || points.Length < 2 || lineStyle == null)
			{
				return;
			}
			int count = points.Length;
			PointFloatRD lineStart = new PointFloatRD(points[0].X, points[0].Y);
			PointFloatRD lineEnd = new PointFloatRD(points[count - 1].X, points[count - 1].Y);
			ColorRD color = lineStyle.natja;
			if (startArrow == ArrowStyle.Arrow || startArrow == ArrowStyle.Caliper)
			{
				// Arrow width is three line widths times the scale, and its length is the height
				// of an equilateral triangle on that width. Line width 2 at scale 1 gives width 6
				// and length √27 ≈ 5.196.
				float arrowWidth = (float)(lineStyle.m_dWidth * 3.0 * (double)startScale);
				float arrowLength = (float)Math.Sqrt((double)(arrowWidth * arrowWidth - arrowWidth / 2f * arrowWidth / 2f));
				PointFloatRD shortened;
				PointFloatRD tip = new PointFloatRD(points[0].X, points[0].Y);
				PointFloatRD next = new PointFloatRD(points[1].X, points[1].Y);
				// The new line start is the point arrowLength from the end toward the next point.
				// If that point cannot be found, no arrow is made and the line keeps its end.
				if (ChartTools.SolvePointBetweenPoints(tip, next, arrowLength, out shortened))
				{
					lineStart = shortened;
					PointFloatRD[] arrow = new PointFloatRD[3];
					arrow[0].X = 0f;
					arrow[0].Y = 0f;
					float direction = MathRoutines.CalcAngleOfLineVectorFloat(tip, next);
					// The triangle is built with its tip at the origin and its base at y = length,
					// then turned by the line direction less 90 degrees and moved to the end
					// point, so the base faces along the line.
					Matrix matrix = new Matrix();
					matrix.Rotate((float)MathRoutines.RadiansAsDegrees(direction) - 90f);
					matrix.Translate(points[0].X, points[0].Y, MatrixOrder.Append);
					arrow[1].X = arrowWidth / 2f;
					arrow[1].Y = arrowLength;
					arrow[2].X = -arrowWidth / 2f;
					arrow[2].Y = arrowLength;
					PointF[] transformed = new PointF[3];
					transformed[0].X = arrow[0].X;
					transformed[0].Y = arrow[0].X;
					transformed[1].X = arrow[1].X;
					transformed[1].Y = arrow[1].Y;
					transformed[2].X = arrow[2].X;
					transformed[2].Y = arrow[2].Y;
					matrix.TransformPoints(transformed);
					PointFloatRD[] arrowPoints = new PointFloatRD[]
					{
						new PointFloatRD(transformed[0].X, transformed[0].Y),
						new PointFloatRD(transformed[1].X, transformed[1].Y),
						new PointFloatRD(transformed[2].X, transformed[2].Y)
					};
					startGeometries = new List<DrawDataGdi>();
					startGeometries.Add(this.dyclm(arrowPoints, color, false));
					if (startArrow == ArrowStyle.Caliper)
					{
						// The caliper is a rectangle marker 1 wide and as tall as the arrow is
						// wide, turned to lie across the line.
						MarkerSymbolData caliper = new MarkerSymbolData();
						caliper.m_bAntialiasing = false;
						caliper.m_bitmapImage = null;
						caliper.m_iBitmapAlphaLevel = byte.MaxValue;
						caliper.m_bUseImageSize = false;
						caliper.m_color1 = lineStyle.natja;
						caliper.m_color2 = lineStyle.natja;
						caliper.m_color3 = lineStyle.natja;
						caliper.m_colorBorder = lineStyle.natja;
						caliper.m_enumGradientFill = GradientFillPoint.Solid;
						caliper.m_enumLinearGradientDirection = Direction.None;
						caliper.m_enumShape = Shape.Rectangle;
						caliper.m_dAngle = (double)(float)MathRoutines.RadiansAsDegrees(-direction);
						caliper.m_dBodyThickness = 1.0;
						caliper.m_dBorderWidth = 0.0;
						caliper.m_dHeight = arrowWidth;
						caliper.m_dWidth = 1.0;
						startGeometries.Add(this.dycld(new PointFloatRD[]
						{
							points[0]
						}, caliper, PointColoringTarget.Off, null));
					}
				}
			}
			else if (startArrow == ArrowStyle.Circle)
			{
				MarkerSymbolData circle = new MarkerSymbolData();
				circle.m_bAntialiasing = false;
				circle.m_bitmapImage = null;
				circle.m_iBitmapAlphaLevel = byte.MaxValue;
				circle.m_bUseImageSize = false;
				circle.m_color1 = lineStyle.natja;
				circle.m_color2 = lineStyle.natja;
				circle.m_color3 = lineStyle.natja;
				circle.m_colorBorder = lineStyle.natja;
				circle.m_enumGradientFill = GradientFillPoint.Solid;
				circle.m_enumLinearGradientDirection = Direction.None;
				circle.m_enumShape = Shape.Circle;
				circle.m_dAngle = 0.0;
				circle.m_dBodyThickness = 1.0;
				circle.m_dBorderWidth = 0.0;
				circle.m_dHeight = lineStyle.m_dWidth * 3.0;
				circle.m_dWidth = lineStyle.m_dWidth * 3.0;
				startGeometries = new List<DrawDataGdi>();
				startGeometries.Add(this.dycld(new PointFloatRD[]
				{
					points[0]
				}, circle, PointColoringTarget.Off, null));
			}
			else if (startArrow == ArrowStyle.Square)
			{
				MarkerSymbolData square = new MarkerSymbolData();
				square.m_bAntialiasing = false;
				square.m_bitmapImage = null;
				square.m_iBitmapAlphaLevel = byte.MaxValue;
				square.m_bUseImageSize = false;
				square.m_color1 = lineStyle.natja;
				square.m_color2 = lineStyle.natja;
				square.m_color3 = lineStyle.natja;
				square.m_colorBorder = lineStyle.natja;
				square.m_enumGradientFill = GradientFillPoint.Solid;
				square.m_enumLinearGradientDirection = Direction.None;
				square.m_enumShape = Shape.Rectangle;
				square.m_dAngle = 0.0;
				square.m_dBodyThickness = 1.0;
				square.m_dBorderWidth = 0.0;
				square.m_dHeight = lineStyle.m_dWidth * 3.0;
				square.m_dWidth = lineStyle.m_dWidth * 3.0;
				startGeometries = new List<DrawDataGdi>();
				startGeometries.Add(this.dycld(new PointFloatRD[]
				{
					points[0]
				}, square, PointColoringTarget.Off, null));
			}
			if (endArrow == ArrowStyle.Arrow || endArrow == ArrowStyle.Caliper)
			{
				float arrowWidth = (float)(lineStyle.m_dWidth * 3.0 * (double)endScale);
				float arrowLength = (float)Math.Sqrt((double)(arrowWidth * arrowWidth - arrowWidth / 2f * arrowWidth / 2f));
				// Only the end arrow is corrected for aspect ratio: its length is multiplied and
				// its width divided by aspectRatio.
				arrowLength *= (float)aspectRatio;
				arrowWidth /= (float)aspectRatio;
				PointFloatRD shortened;
				PointFloatRD tip = new PointFloatRD(points[count - 1].X, points[count - 1].Y);
				PointFloatRD previous = new PointFloatRD(points[count - 2].X, points[count - 2].Y);
				if (ChartTools.SolvePointBetweenPoints(tip, previous, arrowLength, out shortened))
				{
					lineEnd = new PointFloatRD(shortened.X, shortened.Y);
					PointFloat[] arrow = new PointFloat[3];
					arrow[0].X = 0f;
					arrow[0].Y = 0f;
					float direction = MathRoutines.CalcAngleOfLineVectorFloat(tip, previous);
					Matrix matrix = new Matrix();
					matrix.Rotate((float)MathRoutines.RadiansAsDegrees(direction) - 90f);
					matrix.Translate(points[count - 1].X, points[count - 1].Y, MatrixOrder.Append);
					arrow[1].X = arrowWidth / 2f;
					arrow[1].Y = arrowLength;
					arrow[2].X = -arrowWidth / 2f;
					arrow[2].Y = arrowLength;
					PointF[] transformed = new PointF[3];
					transformed[0].X = arrow[0].X;
					transformed[0].Y = arrow[0].X;
					transformed[1].X = arrow[1].X;
					transformed[1].Y = arrow[1].Y;
					transformed[2].X = arrow[2].X;
					transformed[2].Y = arrow[2].Y;
					matrix.TransformPoints(transformed);
					PointFloatRD[] arrowPoints = new PointFloatRD[]
					{
						new PointFloatRD(transformed[0].X, transformed[0].Y),
						new PointFloatRD(transformed[1].X, transformed[1].Y),
						new PointFloatRD(transformed[2].X, transformed[2].Y)
					};
					endGeometries = new List<DrawDataGdi>();
					endGeometries.Add(this.dyclm(arrowPoints, color, false));
					if (endArrow == ArrowStyle.Caliper)
					{
						MarkerSymbolData caliper = new MarkerSymbolData();
						caliper.m_bAntialiasing = false;
						caliper.m_bitmapImage = null;
						caliper.m_iBitmapAlphaLevel = byte.MaxValue;
						caliper.m_bUseImageSize = false;
						caliper.m_color1 = lineStyle.natja;
						caliper.m_color2 = lineStyle.natja;
						caliper.m_color3 = lineStyle.natja;
						caliper.m_colorBorder = lineStyle.natja;
						caliper.m_enumGradientFill = GradientFillPoint.Solid;
						caliper.m_enumLinearGradientDirection = Direction.None;
						caliper.m_enumShape = Shape.Rectangle;
						// The end caliper adds 180 degrees because its direction is measured from
						// the tip back toward the previous point.
						caliper.m_dAngle = MathRoutines.RadiansAsDegrees(-direction) + 180.0;
						caliper.m_dBodyThickness = 1.0;
						caliper.m_dBorderWidth = 0.0;
						caliper.m_dHeight = arrowWidth;
						caliper.m_dWidth = 1.0;
						endGeometries.Add(this.dycld(new PointFloatRD[]
						{
							points[count - 1]
						}, caliper, PointColoringTarget.Off, null));
					}
				}
			}
			else if (endArrow == ArrowStyle.Circle)
			{
				// The end circle and square are built with the marker constructor instead of field
				// by field.
				MarkerSymbolData circle = new MarkerSymbolData(lineStyle.natja, GradientFillPoint.Solid, Shape.Circle, lineStyle.m_dWidth * 3.0, lineStyle.m_dWidth * 3.0);
				endGeometries = new List<DrawDataGdi>();
				endGeometries.Add(this.dycld(new PointFloatRD[]
				{
					points[count - 1]
				}, circle, PointColoringTarget.Off, null));
			}
			else if (endArrow == ArrowStyle.Square)
			{
				MarkerSymbolData square = new MarkerSymbolData(lineStyle.natja, GradientFillPoint.Solid, Shape.Rectangle, lineStyle.m_dWidth * 3.0, lineStyle.m_dWidth * 3.0);
				endGeometries = new List<DrawDataGdi>();
				endGeometries.Add(this.dycld(new PointFloatRD[]
				{
					points[count - 1]
				}, square, PointColoringTarget.Off, null));
			}
			// The caller's array is changed in place: its first and last points become the ends,
			// shortened where an arrow was added.
			points[0].X = lineStart.X;
			points[0].Y = lineStart.Y;
			points[count - 1].X = lineEnd.X;
			points[count - 1].Y = lineEnd.Y;
			lineGeometries = new List<DrawDataGdi>();
			lineGeometries.Add(this.dyckn(points, false, lineStyle, true));
		}

		/// <summary>
		/// Draws an image into a box of the given size, anchored at position and rotated by the
		/// negated angle, in center, stretch, tile or fit layout. Nothing is drawn without an
		/// image, owner or chart, or for SVG export when the chart's lmtfi flag is off. Each layout
		/// keeps only the translation of the current transform and restores the full transform
		/// afterwards.
		/// </summary>
		internal void dyclt(PointFloatRD anchor, PointFloatRD position, RenderingDefinitions.SizeFloat size, BitmapFill fill, double angle, float margin)
		{
			if (fill.m_img == null || this.m_owner == null || this.m_chart == null)
			{
				return;
			}
			if (this.m_owner.botgm == global::ElvaRo.Common.InternalEnums.Destination.FileSVG && !this.m_chart.lmtfi)
			{
				return;
			}
			float width = size.Width;
			float height = size.Height;
			float imageWidth = fill.m_img.Width;
			float imageHeight = fill.m_img.Height;
			int tileTriangleCount = 0;
			// A negative margin counts as 0. The margin shifts the image in the center, stretch
			// and fit layouts, but not in tile.
			if (margin < 0f)
			{
				margin = 0f;
			}
			switch (fill.m_enumLayout)
			{
			case BitmapFillLayout.Center:
			{
				// Center draws the image at its own size, squeezed to the box size in any
				// dimension where it is larger, offset from the position by the anchor fraction of
				// that drawn size.
				float drawWidth = Math.Min(imageWidth, width);
				float drawHeight = Math.Min(imageHeight, height);
				float left = -anchor.X * drawWidth + margin;
				float top = -anchor.Y * drawHeight + margin;
				if (this.m_target == global::ElvaRo.Common.InternalEnums.Destination.FileSVG)
				{
					Matrix exportTransform = this.hjsza.Transform;
					float exportOffsetX = this.hjsza.Transform.OffsetX;
					float exportOffsetY = this.hjsza.Transform.OffsetY;
					this.hjsza.Transform = new Matrix();
					this.hjsza.RotateTransform((float)(-angle));
					this.hjsza.TranslateTransform(position.X + exportOffsetX, position.Y + exportOffsetY, MatrixOrder.Append);
					this.hjsza.DrawImage(fill.m_img, left, top, drawWidth, drawHeight);
					this.hjsza.Transform = exportTransform;
					return;
				}
				Matrix transform = this.hjsyz.Transform;
				float offsetX = this.hjsyz.Transform.OffsetX;
				float offsetY = this.hjsyz.Transform.OffsetY;
				this.hjsyz.Transform = new Matrix();
				this.hjsyz.RotateTransform((float)(-angle));
				this.hjsyz.TranslateTransform(position.X + offsetX, position.Y + offsetY, MatrixOrder.Append);
				this.hjsyz.DrawImage(fill.m_img, left, top, drawWidth, drawHeight);
				this.hjsyz.Transform = transform;
				return;
			}
			case BitmapFillLayout.Stretch:
			{
				float drawWidth = Math.Min(imageWidth, width);
				float drawHeight = Math.Min(imageHeight, height);
				float left = -anchor.X * drawWidth + margin;
				float top = -anchor.Y * drawHeight + margin;
				if (this.m_target == global::ElvaRo.Common.InternalEnums.Destination.FileSVG)
				{
					Matrix exportTransform = this.hjsza.Transform;
					float exportOffsetX = this.hjsza.Transform.OffsetX;
					float exportOffsetY = this.hjsza.Transform.OffsetY;
					this.hjsza.Transform = new Matrix();
					this.hjsza.RotateTransform((float)(-angle));
					this.hjsza.TranslateTransform(position.X + exportOffsetX, position.Y + exportOffsetY, MatrixOrder.Append);
					// A smaller image is scaled up by box size over image size through the
					// transform, which also scales the left and top offsets. An image at least as
					// large as the box is drawn straight into the box size.
					if (imageHeight < height || imageWidth < width)
					{
						this.hjsza.ScaleTransform(width / imageWidth, height / imageHeight);
						this.hjsza.DrawImage(fill.m_img, left, top, imageWidth, imageHeight);
					}
					else
					{
						this.hjsza.DrawImage(fill.m_img, left, top, width, height);
					}
					this.hjsza.Transform = exportTransform;
					return;
				}
				Matrix transform = this.hjsyz.Transform;
				float offsetX = this.hjsyz.Transform.OffsetX;
				float offsetY = this.hjsyz.Transform.OffsetY;
				this.hjsyz.Transform = new Matrix();
				this.hjsyz.RotateTransform((float)(-angle));
				this.hjsyz.TranslateTransform(position.X + offsetX, position.Y + offsetY, MatrixOrder.Append);
				if (imageHeight < height || imageWidth < width)
				{
					this.hjsyz.ScaleTransform(width / imageWidth, height / imageHeight);
					this.hjsyz.DrawImage(fill.m_img, left, top, imageWidth, imageHeight);
				}
				else
				{
					this.hjsyz.DrawImage(fill.m_img, left, top, width, height);
				}
				this.hjsyz.Transform = transform;
				return;
			}
			case BitmapFillLayout.Tile:
			{
				// The tile count is the box size divided by the image size, rounded up. A 100 by
				// 50 box with a 30 by 20 image gives 4 columns and 3 rows, 12 tiles laid out from
				// the anchor corner.
				int columns = 1;
				if (angle != 0.0)
				{
					// With rotation, tiles are spaced 0.5 pixel closer and then drawn 1 pixel
					// larger than that spacing, so neighbours overlap by half a pixel: a 30-pixel
					// image is spaced 29.5 apart and drawn 30.5 wide.
					imageWidth -= 0.5f;
					imageHeight -= 0.5f;
				}
				if (imageWidth > 0f)
				{
					columns = (int)Math.Ceiling((double)width / (double)imageWidth);
				}
				int rows = 1;
				if (imageHeight > 0f)
				{
					rows = (int)Math.Ceiling((double)height / (double)imageHeight);
				}
				tileTriangleCount = rows * columns * 2;
				int tileCount = columns * rows;
				PointF[] tiles = new PointF[tileCount];
				int tileIndex = 0;
				float startX = -anchor.X * width;
				float startY = -anchor.Y * height;
				if (tileTriangleCount > 0)
				{
					for (int i = 0; i < columns; i++)
					{
						for (int j = 0; j < rows; j++)
						{
							float tileX = startX + imageWidth * i;
							float tileY = startY + imageHeight * j;
							tiles[tileIndex].X = tileX;
							tiles[tileIndex++].Y = tileY;
						}
					}
					if (angle != 0.0)
					{
						imageWidth += 1f;
						imageHeight += 1f;
					}
					if (this.m_target == global::ElvaRo.Common.InternalEnums.Destination.FileSVG)
					{
						Matrix exportTransform = this.hjsza.Transform;
						float exportOffsetX = this.hjsza.Transform.OffsetX;
						float exportOffsetY = this.hjsza.Transform.OffsetY;
						this.hjsza.Transform = new Matrix();
						this.hjsza.RotateTransform((float)(-angle));
						this.hjsza.TranslateTransform(position.X + exportOffsetX, position.Y + exportOffsetY, MatrixOrder.Append);
						for (int k = 0; k < tileCount; k++)
						{
							float tileX = tiles[k].X;
							float tileY = tiles[k].Y;
							this.hjsza.DrawImage(fill.m_img, tileX, tileY, imageWidth, imageHeight);
						}
						this.hjsza.Transform = exportTransform;
						return;
					}
					Matrix transform = this.hjsyz.Transform;
					float offsetX = this.hjsyz.Transform.OffsetX;
					float offsetY = this.hjsyz.Transform.OffsetY;
					this.hjsyz.Transform = new Matrix();
					this.hjsyz.RotateTransform((float)(-angle));
					this.hjsyz.TranslateTransform(position.X + offsetX, position.Y + offsetY, MatrixOrder.Append);
					for (int l = 0; l < tileCount; l++)
					{
						float tileX = tiles[l].X;
						float tileY = tiles[l].Y;
						this.hjsyz.DrawImage(fill.m_img, tileX, tileY, imageWidth, imageHeight);
					}
					this.hjsyz.Transform = transform;
				}
				return;
			}
			case BitmapFillLayout.Fit:
			{
				float drawWidth = Math.Min(imageWidth, width);
				float drawHeight = Math.Min(imageHeight, height);
				float left = -anchor.X * drawWidth + margin;
				float top = -anchor.Y * drawHeight + margin;
				float srcLeft = 0f;
				float srcTop = 0f;
				float srcRight = 1f;
				float srcBottom = 1f;
				// Fit crops the source to the box's aspect ratio with dyclu before drawing into
				// the box.
				gtawf.dyclu(width, height, ref srcLeft, ref srcTop, ref srcRight, ref srcBottom, imageWidth, imageHeight);
				RectangleF srcRect = new RectangleF(srcLeft * imageWidth, srcTop * imageHeight, (srcRight - srcLeft) * imageWidth, (srcBottom - srcTop) * imageHeight);
				Image image = fill.m_img;
				if (this.m_target == global::ElvaRo.Common.InternalEnums.Destination.FileSVG)
				{
					Matrix exportTransform = this.hjsza.Transform;
					float exportOffsetX = this.hjsza.Transform.OffsetX;
					float exportOffsetY = this.hjsza.Transform.OffsetY;
					this.hjsza.Transform = new Matrix();
					this.hjsza.RotateTransform((float)(-angle));
					this.hjsza.TranslateTransform(position.X + exportOffsetX, position.Y + exportOffsetY, MatrixOrder.Append);
					// When the image is smaller than the box, the transform scales by box size
					// over image size, and the source rectangle is enlarged by the same ratio in
					// each smaller dimension.
					if (imageHeight < height && imageWidth < width)
					{
						this.hjsza.ScaleTransform(width / imageWidth, height / imageHeight);
						srcRect.Width *= width / imageWidth;
						srcRect.Height *= height / imageHeight;
						this.hjsza.DrawImage(image, new RectangleF(left, top, width, height), srcRect, GraphicsUnit.Pixel);
					}
					else if (imageHeight < height)
					{
						this.hjsza.ScaleTransform(1f, height / imageHeight);
						srcRect.Height *= height / imageHeight;
						this.hjsza.DrawImage(image, new RectangleF(left, top, width, height), srcRect, GraphicsUnit.Pixel);
					}
					else if (imageWidth < width)
					{
						this.hjsza.ScaleTransform(width / imageWidth, 1f);
						srcRect.Width *= width / imageWidth;
						this.hjsza.DrawImage(image, new RectangleF(left, top, width, height), srcRect, GraphicsUnit.Pixel);
					}
					else
					{
						this.hjsza.DrawImage(image, new RectangleF(left, top, width, height), srcRect, GraphicsUnit.Pixel);
					}
					this.hjsza.Transform = exportTransform;
					return;
				}
				Matrix transform = this.hjsyz.Transform;
				float offsetX = this.hjsyz.Transform.OffsetX;
				float offsetY = this.hjsyz.Transform.OffsetY;
				this.hjsyz.Transform = new Matrix();
				this.hjsyz.RotateTransform((float)(-angle));
				this.hjsyz.TranslateTransform(position.X + offsetX, position.Y + offsetY, MatrixOrder.Append);
				if (imageHeight < height && imageWidth < width)
				{
					this.hjsyz.ScaleTransform(width / imageWidth, height / imageHeight);
					srcRect.Width *= width / imageWidth;
					srcRect.Height *= height / imageHeight;
					this.hjsyz.DrawImage(image, new RectangleF(left, top, width, height), srcRect, GraphicsUnit.Pixel);
				}
				else if (imageHeight < height)
				{
					this.hjsyz.ScaleTransform(1f, height / imageHeight);
					srcRect.Height *= height / imageHeight;
					this.hjsyz.DrawImage(image, new RectangleF(left, top, width, height), srcRect, GraphicsUnit.Pixel);
				}
				else if (imageWidth < width)
				{
					this.hjsyz.ScaleTransform(width / imageWidth, 1f);
					srcRect.Width *= width / imageWidth;
					this.hjsyz.DrawImage(image, new RectangleF(left, top, width, height), srcRect, GraphicsUnit.Pixel);
				}
				else
				{
					this.hjsyz.DrawImage(image, new RectangleF(left, top, width, height), srcRect, GraphicsUnit.Pixel);
				}
				this.hjsyz.Transform = transform;
				return;
			}
			default:
				return;
			}
		}

		/// <summary>
		/// Computes source crop fractions so that an image fills the target while keeping its
		/// aspect ratio, cropping equally on both sides of the longer dimension. Image 200 by 100
		/// into 100 by 100 gives a scaled width of 200, so left 0.25 and right 0.75. Image 100 by
		/// 200 into 100 by 100 gives a scaled height of 200, so top 0.25 and bottom 0.75. Only the
		/// cropped pair of fractions is changed.
		/// </summary>
		protected static void dyclu(float targetWidth, float targetHeight, ref float left, ref float top, ref float right, ref float bottom, float imageWidth, float imageHeight)
		{
			float imageAspect = imageWidth / imageHeight;
			float targetAspect = targetWidth / targetHeight;
			if (imageAspect < targetAspect)
			{
				float scaledHeight = targetWidth / imageAspect;
				float cropY = (scaledHeight - targetHeight) / scaledHeight / 2f;
				top = cropY;
				bottom = 1f - cropY;
				return;
			}
			float scaledWidth = targetHeight * imageAspect;
			float cropX = (scaledWidth - targetWidth) / scaledWidth / 2f;
			left = cropX;
			right = 1f - cropX;
		}

		/// <summary>
		/// Builds one rectangle per point as colored triangles, each point taking its color from
		/// argbColors at the same index. Linear, default or single-color fills use two triangles
		/// per rectangle; other gradients use four triangles fanning from the point to each side.
		/// Corners are rotated by the negated style angle before being moved to each point.
		/// </summary>
		internal DrawDataGdi dyclv(PointFloatRD[] points, PointShapeStyle style, int[] argbColors)
		{
			PointFloatRD[] vertices = null;
			ColorRD[] colors = null;
			int pointCount = points.Length;
			int cornerCount = 4;
			DrawDataGdi geometry = new DrawDataGdi(DrawDataGdi.DDType.TriangleList);
			PointFloatRD[] corners = new PointFloatRD[cornerCount];
			float halfWidth = (float)(style.m_dWidth / 2.0);
			float halfHeight = (float)(style.m_dHeight / 2.0);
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
			if (style.m_enumGradientFill == GradientFillPoint.Linear || style.m_enumGradientFill == default(GradientFillPoint) || style.m_color1 == style.m_color2)
			{
				// The two triangles are corners 3, 0, 2 and corners 0, 1, 2, which together cover
				// the rectangle.
				float x1 = corners[3].X;
				float x2 = corners[0].X;
				float x3 = corners[2].X;
				float y1 = corners[3].Y;
				float y2 = corners[0].Y;
				float y3 = corners[2].Y;
				float x4 = corners[0].X;
				float x5 = corners[1].X;
				float x6 = corners[2].X;
				float y4 = corners[0].Y;
				float y5 = corners[1].Y;
				float y6 = corners[2].Y;
				int triangleCount = 2;
				int verticesPerTriangle = 3;
				vertices = new PointFloatRD[points.Length * triangleCount * verticesPerTriangle];
				colors = new ColorRD[vertices.Length];
				int index = 0;
				for (int j = 0; j < pointCount; j++)
				{
					vertices[index].X = points[j].X + x1;
					vertices[index].Y = points[j].Y + y1;
					index++;
					vertices[index].X = points[j].X + x2;
					vertices[index].Y = points[j].Y + y2;
					index++;
					vertices[index].X = points[j].X + x3;
					vertices[index].Y = points[j].Y + y3;
					index++;
					vertices[index].X = points[j].X + x4;
					vertices[index].Y = points[j].Y + y4;
					index++;
					vertices[index].X = points[j].X + x5;
					vertices[index].Y = points[j].Y + y5;
					index++;
					vertices[index].X = points[j].X + x6;
					vertices[index].Y = points[j].Y + y6;
					index++;
					for (int c = index - triangleCount * verticesPerTriangle; c < index; c++)
					{
						colors[c] = ColorRD.FromArgb(argbColors[j]);
					}
				}
			}
			else
			{
				vertices = new PointFloatRD[pointCount * cornerCount * 3];
				colors = new ColorRD[vertices.Length];
				int index = 0;
				for (int k = 0; k < pointCount; k++)
				{
					for (int l = 0; l < cornerCount; l++)
					{
						vertices[index].X = points[k].X;
						vertices[index].Y = points[k].Y;
						index++;
						vertices[index].X = points[k].X + corners[l].X;
						vertices[index].Y = points[k].Y + corners[l].Y;
						index++;
						// The fan's last triangle wraps from corner 3 back to corner 0.
						int nextCorner = l + 1;
						if (l == cornerCount - 1)
						{
							nextCorner = 0;
						}
						vertices[index].X = points[k].X + corners[nextCorner].X;
						vertices[index].Y = points[k].Y + corners[nextCorner].Y;
						index++;
						for (int c = index - 3; c < index; c++)
						{
							colors[c] = ColorRD.FromArgb(argbColors[k]);
						}
					}
				}
			}
			geometry.AddPoints(vertices, colors);
			return geometry;
		}

		/// <summary>
		/// Builds ellipses with a color for each point; points and colors must match by index. Null
		/// points give an empty geometry.
		/// </summary>
		internal DrawDataGdi dyclw(PointFloatRD[] points, ColorRD[] colors)
		{
			DrawDataGdi geometry = new DrawDataGdi(DrawDataGdi.DDType.PointsColored);
			if (points != null)
			{
				geometry.AddPoints(points, colors);
			}
			return geometry;
		}

		/// <summary>
		/// Builds a 2-pixel sample line whose dash lengths are sized from length so the pattern
		/// fits the sample. Dash with length 60 gives round(60 / 3 / 2) = 10, i.e. [10, 10], which
		/// is 20-pixel dashes at width 2. DashDot with length 60 gives 60 / 2.4 / 2 = 12.5, which
		/// Math.Round takes to the even value 12. Returns null for fewer than two points.
		/// </summary>
		internal DrawDataGdi dyclx(int length, PointFloatRD[] points, LineStyle lineStyle)
		{
			if (points == null || points.Length < 2)
			{
				return null;
			}
			DrawDataGdi geometry = new DrawDataGdi(DrawDataGdi.DDType.LineStrip);
			geometry.m_pen = new Pen(ChartExtensions.ToDrawingColor(lineStyle.natja));
			geometry.m_pen.Width = 2f;
			geometry.m_pen.DashStyle = DashStyle.Custom;
			geometry.m_pen.EndCap = LineCap.Flat;
			geometry.m_pen.StartCap = LineCap.Flat;
			geometry.m_pen.LineJoin = LineJoin.MiterClipped;
			int dashLength = 0;
			switch (lineStyle.m_enumPattern)
			{
			case LinePattern.Solid:
				geometry.m_pen.DashStyle = DashStyle.Solid;
				break;
			case LinePattern.Dash:
				dashLength = (int)Math.Round(length / 3.0 / (double)geometry.m_pen.Width);
				geometry.m_pen.DashPattern = new float[]
				{
					(float)dashLength,
					(float)dashLength
				};
				break;
			case LinePattern.DashDot:
				dashLength = (int)Math.Round(length / 2.4 / (double)geometry.m_pen.Width);
				geometry.m_pen.DashPattern = new float[]
				{
					(float)dashLength,
					(float)dashLength,
					2f / geometry.m_pen.Width,
					(float)dashLength
				};
				break;
			case LinePattern.Dot:
				dashLength = (int)Math.Round(length / 5.0 / (double)geometry.m_pen.Width);
				geometry.m_pen.DashPattern = new float[]
				{
					(float)dashLength,
					(float)dashLength
				};
				break;
			case LinePattern.SmallDot:
				dashLength = (int)Math.Round(length / 7.0 / (double)geometry.m_pen.Width);
				geometry.m_pen.DashPattern = new float[]
				{
					(float)dashLength,
					(float)dashLength
				};
				break;
			}
			geometry.AddPoints(points);
			return geometry;
		}

		internal bool dycly()
		{
			return false;
		}

		internal void dyclz(bool enabled)
		{
		}

		/// <summary>
		/// Stores the colors and positions as given; the arrays are kept by reference.
		/// </summary>
		internal void dycma(ColorRD[] colors, float[][] positions)
		{
			this.m_colors = colors;
			this.m_positions = positions;
		}

		internal void dycmb()
		{
		}

		internal void dycmc(ColorRD color)
		{
		}

		/// <summary>
		/// Adds a geometry to the exclude path. A DrawData that is not a DrawDataGdi becomes null
		/// and adds nothing.
		/// </summary>
		internal void dycmd(DrawData geometry)
		{
			if (geometry == null)
			{
				return;
			}
			gtawf.AddGeometryToPath(this.m_excludeClipPath, geometry as DrawDataGdi);
		}

		internal void dycme(ElvaRo.RenderingDefinitions.RenderState mesh, Cull cull)
		{
		}

		/// <summary>
		/// Draws the line segments of a multi-series geometry: all of them, or only segmentIndex
		/// when it is 0 or more. Each segment sets its clip rectangle and, when it has a clip area,
		/// intersects layout.Fill and cuts the area out. A non-empty rectangle replaces the whole
		/// clip, so clipBeforeExclude true gives the rectangle ∩ fill minus the area, while false
		/// lets the later rectangle replace the path clip. dyckd is not called here; the paths are
		/// cleared only by dyckd or by dycla with an empty rectangle.
		/// </summary>
		internal void dycmf(DrawData geometry, MultiSeriesCommonProperties layout, bool clipBeforeExclude, int segmentIndex)
		{
			DrawDataMultiSeriesGdi segments = geometry as DrawDataMultiSeriesGdi;
			if (segments == null)
			{
				return;
			}
			// The segment count comes from the number of series colors in the layout.
			int count = layout.Color.Length;
			int first = 0;
			int last = count - 1;
			if (0 <= segmentIndex)
			{
				first = segmentIndex;
				last = first;
			}
			for (int i = first; i <= last; i++)
			{
				RectangleRD rectangleRD = layout.ClipRects[i];
				if (clipBeforeExclude)
				{
					this.dycla(rectangleRD);
				}
				if (layout.ClipAreas != null && layout.ClipAreas[i] != null)
				{
					this.dycmc(layout.StencilClearColor);
					this.dycka(layout.Fill as DrawDataGdi);
					this.dyckf(layout.ClipAreas[i] as DrawDataGdi);
					this.dycke();
				}
				if (!clipBeforeExclude)
				{
					this.dycla(rectangleRD);
				}
				this.dyckj(segments.m_aDD[i], true);
			}
		}

		/// <summary>
		/// Draws rectangles for several series from rows of x1, y1, x2, y2 in each double[,].
		/// parameters[i] holds, by index, the X minimum, scale and offset (0 to 2), the Y minimum,
		/// scale and offset (3 to 5), the start row (6), the row count (7) and the minimum
		/// thickness (8). Rows are read from the start row, wrapping at the end of the array. Each
		/// rectangle is clipped and filled on its own, in the series color.
		/// </summary>
		internal void dycmg(List<double[,]> dataList, List<ColorRD> colors, List<double[]> parameters, List<RectType[]> kinds, List<RectangleRD> clipRects, List<DrawData> excludeGeometries, ColorRD dxsyc, DrawData includeGeometry, ref DrawData dxsye, bool clipBeforeExclude, int segmentIndex)
		{
			if (dataList == null || dataList.Count < 1)
			{
				return;
			}
			int first = 0;
			int last = dataList.Count - 1;
			if (0 <= segmentIndex)
			{
				first = segmentIndex;
				last = first;
			}
			for (int i = first; i <= last; i++)
			{
				RectangleRD clipRect = clipRects[i];
				double[,] data = dataList[i];
				int length = data.GetLength(0);
				ColorRD color = colors[i];
				double xMin = parameters[i][0];
				double xScale = parameters[i][1];
				double xOffset = parameters[i][2];
				double yMin = parameters[i][3];
				double yScale = parameters[i][4];
				double yOffset = parameters[i][5];
				float minThickness = (float)parameters[i][8];
				int startIndex = (int)parameters[i][6];
				int itemCount = (int)parameters[i][7];
				RectangleRD rect = default(RectangleRD);
				for (int j = 0; j < itemCount; j++)
				{
					// Ring-buffer read: start row 8 and 4 rows in a 10-row array give rows 8, 9,
					// 0, 1.
					int index = j + startIndex;
					if (length <= index)
					{
						index -= length;
					}
					double x1 = data[index, 0];
					double y1 = data[index, 1];
					double x2 = data[index, 2];
					double y2 = data[index, 3];
					RectType kind = kinds[i][index];
					float left;
					float right;
					float bottom;
					float top;
					switch (kind)
					{
					// Low rows become a bar of minimum thickness at y1's edge, and High rows one
					// at y2's edge, on the side set by the sign of yScale. X maps as (x - xMin) *
					// xScale + xOffset, so x 5 with minimum 0, scale 10 and offset 40 gives 90.
					case RectType.Low:
						left = (float)((x1 - xMin) * xScale + xOffset);
						right = (float)((x2 - xMin) * xScale + xOffset);
						if (0.0 < yScale)
						{
							top = (float)(yOffset + (y1 - yMin) * yScale);
							bottom = top + minThickness;
						}
						else
						{
							bottom = (float)(yOffset + (y2 - yMin) * yScale);
							top = bottom - minThickness;
						}
						break;
					case RectType.High:
						left = (float)((x1 - xMin) * xScale + xOffset);
						right = (float)((x2 - xMin) * xScale + xOffset);
						if (0.0 < yScale)
						{
							bottom = (float)(yOffset + (y2 - yMin) * yScale);
							top = bottom - minThickness;
						}
						else
						{
							top = (float)(yOffset + (y1 - yMin) * yScale);
							bottom = top + minThickness;
						}
						break;
					default:
						top = (float)(yOffset + (y1 - yMin) * yScale);
						bottom = (float)(yOffset + (y2 - yMin) * yScale);
						left = (float)((x1 - xMin) * xScale + xOffset);
						// A row with zero width becomes a bar of minimum thickness centered on x1.
						if (x1 == x2)
						{
							left -= minThickness / 2f;
							right = left + minThickness;
						}
						else
						{
							left = (float)((x1 - xMin) * xScale + xOffset);
							right = (float)((x2 - xMin) * xScale + xOffset);
						}
						break;
					}
					rect.X = left;
					rect.Y = top;
					rect.Width = right - left;
					rect.Height = bottom - top;
					// Reversed edges are normalized: left 50 and right 30 give width -20, so X
					// becomes 30 and the width 20. Equal edges give a size of 1.
					if (rect.Width <= 0f)
					{
						rect.X = rect.Right;
						if (left == right)
						{
							rect.Width = 1f;
						}
						else
						{
							rect.Width = left - right;
						}
					}
					if (rect.Height <= 0f)
					{
						rect.Y = rect.Bottom;
						if (top == bottom)
						{
							rect.Height = 1f;
						}
						else
						{
							rect.Height = top - bottom;
						}
					}
					// Clip order works as in dycmf: with clipBeforeExclude the paths narrow the
					// rectangle, otherwise the rectangle replaces the path clip. Here dyckd
					// empties the paths before each exclude is built.
					if (clipBeforeExclude)
					{
						this.dycla(clipRect);
					}
					if (excludeGeometries[i] != null)
					{
						this.dyckd();
						this.dycka(includeGeometry as DrawDataGdi);
						this.dyckf(excludeGeometries[i] as DrawDataGdi);
						this.dycke();
					}
					if (!clipBeforeExclude)
					{
						this.dycla(clipRect);
					}
					this.dyclb(rect, color);
				}
			}
		}

		/// <summary>
		/// Creates the multi-series geometry on first use, disposing a target of another type, or
		/// updates the existing one. Only when the layout asks for a refresh does it rebuild each
		/// series' line. A series takes its points from sample blocks if present, else from a
		/// single point array, else from point chunks, and the line is stored in that series' slot.
		/// </summary>
		internal void dycmh(ref DrawData target, double[][,] pointData, float[][][] sampleData, double[][][,] pointChunks, MultiSeriesCommonProperties layout, GDIMultiseriesProperties mapping)
		{
			DrawDataMultiSeriesGdi segments = target as DrawDataMultiSeriesGdi;
			if (segments == null)
			{
				if (target != null)
				{
					target.Dispose();
				}
				segments = new DrawDataMultiSeriesGdi(pointData, sampleData, pointChunks, layout);
				target = segments;
			}
			else
			{
				segments.SetData(pointData, sampleData, pointChunks, layout);
			}
			int seriesCount = layout.Color.Length;
			if (layout.RequireRefresh)
			{
				float[] widths = new float[seriesCount];
				for (int i = 0; i < seriesCount; i++)
				{
					widths[i] = layout.LineWidth[i];
				}
				for (int j = 0; j < seriesCount; j++)
				{
					DrawDataGdi line = new DrawDataGdi(DrawDataGdi.DDType.LineStrip);
					if (sampleData[j] != null)
					{
						PointFloatRD[] samplePoints = new PointFloatRD[layout.PointCount[j]];
						int pointIndex = 0;
						int chunkIndex = layout.AllStartIndex[j];
						int chunkCapacity = sampleData[j].GetLength(0);
						// Chunks are read in ring order from AllStartIndex, as many as lie before
						// NewEndIndex, stopping early at the first null chunk. The point array is
						// then cut to the points actually read.
						int chunkCount = Tools.CalculateCountBetweenIndexes(chunkIndex, layout.NewEndIndex[j], chunkCapacity);
						double firstTimeStamp = this.m_chart.m_viewXY.m_listSampleDataBlockSeries[j].m_dFirstSampleTimeStamp;
						double samplingFrequency = this.m_chart.m_viewXY.m_listSampleDataBlockSeries[j].m_dSamplingFrequency;
						for (int k = 0; k < chunkCount; k++)
						{
							if (sampleData[j][chunkIndex] == null)
							{
								break;
							}
							for (int l = 0; l < sampleData[j][chunkIndex].Length; l++)
							{
								// Sample X is the first time stamp plus the sample number divided
								// by the sampling frequency: a first stamp of 2.0 at 100 Hz puts
								// sample 50 at 2.5.
								samplePoints[pointIndex].X = (float)(firstTimeStamp + pointIndex / samplingFrequency);
								samplePoints[pointIndex].Y = sampleData[j][chunkIndex][l];
								pointIndex++;
							}
							chunkIndex++;
							if (chunkCapacity <= chunkIndex)
							{
								chunkIndex = 0;
							}
						}
						Array.Resize<PointFloatRD>(ref samplePoints, pointIndex);
						this.SetSampleSeriesLine(layout, mapping, segments, seriesCount, j, line, samplePoints);
					}
					else if (pointData[j] != null)
					{
						// Point arrays hold RenderCount / 2 rows of X and Y.
						int pointCount = layout.RenderCount[j] / 2;
						PointDouble2D[] dataPoints = new PointDouble2D[pointCount];
						for (int m = 0; m < pointCount; m++)
						{
							dataPoints[m].m_X = pointData[j][m, 0];
							dataPoints[m].m_Y = pointData[j][m, 1];
						}
						this.SetPointSeriesLine(layout, mapping, segments, seriesCount, j, line, dataPoints);
					}
					else if (pointChunks[j] != null)
					{
						PointDouble2D[] dataPoints = new PointDouble2D[layout.PointCount[j]];
						int pointIndex = 0;
						int chunkIndex = layout.AllStartIndex[j];
						int chunkCapacity = pointChunks[j].GetLength(0);
						int chunkCount = Tools.CalculateCountBetweenIndexes(chunkIndex, layout.NewEndIndex[j], chunkCapacity);
						for (int n = 0; n < chunkCount; n++)
						{
							if (pointChunks[j][chunkIndex] == null)
							{
								break;
							}
							for (int p = 0; p < pointChunks[j][chunkIndex].GetLength(0); p++)
							{
								dataPoints[pointIndex].m_X = pointChunks[j][chunkIndex][p, 0];
								dataPoints[pointIndex].m_Y = pointChunks[j][chunkIndex][p, 1];
								pointIndex++;
							}
							chunkIndex++;
							if (chunkCapacity <= chunkIndex)
							{
								chunkIndex = 0;
							}
						}
						Array.Resize<PointDouble2D>(ref dataPoints, pointIndex);
						this.SetPointSeriesLine(layout, mapping, segments, seriesCount, j, line, dataPoints);
					}
				}
			}
		}

		/// <summary>
		/// Maps sample points to screen coordinates for one series' segment through the view's
		/// LocationToValueCoord, optionally clamps Y into the segment, and stores the line in that
		/// series' slot, replacing what was there. The line's pen has the series color and width,
		/// with round joins.
		/// </summary>
		private void SetSampleSeriesLine(MultiSeriesCommonProperties layout, GDIMultiseriesProperties mapping, DrawDataMultiSeriesGdi segments, int seriesCount, int seriesIndex, DrawDataGdi line, PointFloatRD[] samplePoints)
		{
			float segmentTop = mapping.SegmentTop[seriesIndex];
			float segmentHeight = mapping.SegmentHeight[seriesIndex];
			PointFloatRD[] screenPoints = this.m_chart.m_viewXY.LocationToValueCoord(samplePoints, segmentTop, segmentHeight, mapping.XAxisMin[seriesIndex], mapping.XAxisMax[seriesIndex], mapping.XAxis[seriesIndex], mapping.YAxis[seriesIndex]);
			ColorRD[] colors = new ColorRD[screenPoints.Length];
			for (int i = 0; i < seriesCount; i++)
			{
				colors[i] = layout.Color[seriesIndex];
			}
			// Clamping keeps Y within the segment: top 100 and height 50 limit Y to 100..150.
			if (mapping.LimitStyle[seriesIndex] == LimitYToSegment.ClampToSegment)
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
			line.AddPoints(screenPoints);
			line.m_pen = new Pen(Color.FromArgb(layout.Color[seriesIndex].Color), layout.LineWidth[seriesIndex]);
			line.m_pen.LineJoin = LineJoin.Round;
			segments.m_aDD[seriesIndex] = line;
		}

		/// <summary>
		/// Same as SetSampleSeriesLine, for double-precision points whose mapping writes into the
		/// prepared screenPoints array.
		/// </summary>
		private void SetPointSeriesLine(MultiSeriesCommonProperties layout, GDIMultiseriesProperties mapping, DrawDataMultiSeriesGdi segments, int seriesCount, int seriesIndex, DrawDataGdi line, PointDouble2D[] dataPoints)
		{
			float segmentTop = mapping.SegmentTop[seriesIndex];
			float segmentHeight = mapping.SegmentHeight[seriesIndex];
			PointFloatRD[] screenPoints = new PointFloatRD[dataPoints.Length];
			this.m_chart.m_viewXY.LocationToValueCoord(0, dataPoints, segmentTop, segmentHeight, mapping.XAxisMin[seriesIndex], mapping.XAxisMax[seriesIndex], mapping.XAxis[seriesIndex], mapping.YAxis[seriesIndex], ref screenPoints);
			ColorRD[] colors = new ColorRD[screenPoints.Length];
			for (int i = 0; i < seriesCount; i++)
			{
				colors[i] = layout.Color[seriesIndex];
			}
			if (mapping.LimitStyle[seriesIndex] == LimitYToSegment.ClampToSegment)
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
			line.AddPoints(screenPoints);
			line.m_pen = new Pen(Color.FromArgb(layout.Color[seriesIndex].Color), layout.LineWidth[seriesIndex]);
			line.m_pen.LineJoin = LineJoin.Round;
			segments.m_aDD[seriesIndex] = line;
		}

		/// <summary>
		/// Fills in a shared font's ascent and descent, in font-size units, when they are flagged
		/// stale or either is 0. Size 10 with em height 2048 and cell ascent 1854 gives an ascent
		/// of about 9.05. A null font is ignored.
		/// </summary>
		internal void dycmk(SharedFont font)
		{
			if (font != null)
			{
				if (font.MetricsStale || font.Ascent == 0f || font.Descent == 0f)
				{
					Font drawFont = ChartExtensions.ToScaledFont(font, 1f);
					int emHeight = drawFont.FontFamily.GetEmHeight(drawFont.Style);
					float size = drawFont.Size;
					int cellAscent = drawFont.FontFamily.GetCellAscent(drawFont.Style);
					int cellDescent = drawFont.FontFamily.GetCellDescent(drawFont.Style);
					font.Ascent = size * cellAscent / emHeight;
					font.Descent = size * cellDescent / emHeight;
					font.MetricsStale = false;
				}
			}
		}

		/// <summary>
		/// Builds a hollow marker as a line list. The shared outline generator returns vertices and
		/// visibility flags for the size and angle, and OffsetShapePoints copies the visible ones
		/// to every point. The pen and brush use color1. The other hollow-shape builders below
		/// differ only in the outline generator they call.
		/// </summary>
		private static void SetHollowSidebandShape(PointFloatRD[] points, MarkerSymbolData shape, DrawDataGdi geometry)
		{
			geometry.m_brush = new SolidBrush(ChartExtensions.ToDrawingColor(shape.m_color1));
			geometry.m_pen = new Pen(ChartExtensions.ToDrawingColor(shape.m_color1));
			geometry.m_ddType = DrawDataGdi.DDType.LineList;
			SharpDX.Vector2[] outline;
			bool[] visible;
			RenderingEngineBase.CreateSidebandCursorCommon((float)shape.m_dWidth, (float)shape.m_dHeight, (float)shape.m_dAngle, out outline, out visible);
			PointFloatRD[] vertices = gtawf.OffsetShapePoints(points, outline, visible);
			geometry.AddPoints(vertices);
		}

		private static void SetHollowActiveSidebandShape(PointFloatRD[] points, MarkerSymbolData shape, DrawDataGdi geometry)
		{
			geometry.m_brush = new SolidBrush(ChartExtensions.ToDrawingColor(shape.m_color1));
			geometry.m_pen = new Pen(ChartExtensions.ToDrawingColor(shape.m_color1));
			geometry.m_ddType = DrawDataGdi.DDType.LineList;
			SharpDX.Vector2[] outline;
			bool[] visible;
			RenderingEngineBase.CreateActiveSidebandCursorCommon((float)shape.m_dWidth, (float)shape.m_dHeight, (float)shape.m_dAngle, out outline, out visible);
			PointFloatRD[] vertices = gtawf.OffsetShapePoints(points, outline, visible);
			geometry.AddPoints(vertices);
		}

		private void SetHollowHarmonicShape(PointFloatRD[] points, MarkerSymbolData shape, DrawDataGdi geometry)
		{
			geometry.m_brush = new SolidBrush(ChartExtensions.ToDrawingColor(shape.m_color1));
			geometry.m_pen = new Pen(ChartExtensions.ToDrawingColor(shape.m_color1));
			geometry.m_ddType = DrawDataGdi.DDType.LineList;
			SharpDX.Vector2[] outline;
			bool[] visible;
			RenderingEngineBase.CreateHarmonicCursorCommon((float)shape.m_dWidth, (float)shape.m_dHeight, (float)shape.m_dAngle, out outline, out visible);
			PointFloatRD[] vertices = gtawf.OffsetShapePoints(points, outline, visible);
			geometry.AddPoints(vertices.ToArray<PointFloatRD>());
		}

		private static void SetHollowBasicShape(PointFloatRD[] points, MarkerSymbolData shape, DrawDataGdi geometry)
		{
			geometry.m_brush = new SolidBrush(ChartExtensions.ToDrawingColor(shape.m_color1));
			geometry.m_pen = new Pen(ChartExtensions.ToDrawingColor(shape.m_color1));
			geometry.m_ddType = DrawDataGdi.DDType.LineList;
			SharpDX.Vector2[] outline;
			bool[] visible;
			RenderingEngineBase.CreateBasicCursorCommon((float)shape.m_dWidth, (float)shape.m_dHeight, (float)shape.m_dAngle, out outline, out visible);
			PointFloatRD[] vertices = gtawf.OffsetShapePoints(points, outline, visible);
			geometry.AddPoints(vertices);
		}

		private static void SetHollowTailedShape(PointFloatRD[] points, MarkerSymbolData shape, DrawDataGdi geometry)
		{
			geometry.m_brush = new SolidBrush(ChartExtensions.ToDrawingColor(shape.m_color1));
			geometry.m_pen = new Pen(ChartExtensions.ToDrawingColor(shape.m_color1));
			geometry.m_ddType = DrawDataGdi.DDType.LineList;
			SharpDX.Vector2[] outline;
			bool[] visible;
			RenderingEngineBase.CreateTailedCursorCommon((float)shape.m_dWidth, (float)shape.m_dHeight, (float)shape.m_dAngle, out outline, out visible);
			PointFloatRD[] vertices = gtawf.OffsetShapePoints(points, outline, visible);
			geometry.AddPoints(vertices);
		}

		private static void SetHollowTailedActiveShape(PointFloatRD[] points, MarkerSymbolData shape, DrawDataGdi geometry)
		{
			geometry.m_brush = new SolidBrush(ChartExtensions.ToDrawingColor(shape.m_color1));
			geometry.m_pen = new Pen(ChartExtensions.ToDrawingColor(shape.m_color1));
			geometry.m_ddType = DrawDataGdi.DDType.LineList;
			SharpDX.Vector2[] outline;
			bool[] visible;
			RenderingEngineBase.CreateTailedActiveCursorCommon((float)shape.m_dWidth, (float)shape.m_dHeight, (float)shape.m_dAngle, out outline, out visible);
			PointFloatRD[] vertices = gtawf.OffsetShapePoints(points, outline, visible);
			geometry.AddPoints(vertices);
		}

		private static void SetHollowBasicActiveShape(PointFloatRD[] points, MarkerSymbolData shape, DrawDataGdi geometry)
		{
			geometry.m_brush = new SolidBrush(ChartExtensions.ToDrawingColor(shape.m_color1));
			geometry.m_pen = new Pen(ChartExtensions.ToDrawingColor(shape.m_color1));
			geometry.m_ddType = DrawDataGdi.DDType.LineList;
			SharpDX.Vector2[] outline;
			bool[] visible;
			RenderingEngineBase.CreateBasicActiveCursorCommon((float)shape.m_dWidth, (float)shape.m_dHeight, (float)shape.m_dAngle, out outline, out visible);
			PointFloatRD[] vertices = gtawf.OffsetShapePoints(points, outline, visible);
			geometry.AddPoints(vertices);
		}

		/// <summary>
		/// Copies the visible outline vertices to each point, in point order, and trims the result
		/// to the number copied: an outline of 8 vertices with 6 visible at 3 points gives 18
		/// vertices.
		/// </summary>
		private static PointFloatRD[] OffsetShapePoints(PointFloatRD[] points, SharpDX.Vector2[] outline, bool[] visible)
		{
			int pointCount = points.Length;
			int outlineCount = outline.Length;
			PointFloatRD[] result = new PointFloatRD[pointCount * outlineCount];
			int index = 0;
			for (int i = 0; i < pointCount; i++)
			{
				for (int j = 0; j < outlineCount; j++)
				{
					if (visible[j])
					{
						float x = points[i].X + outline[j].X;
						float y = points[i].Y + outline[j].Y;
						result[index].X = x;
						result[index].Y = y;
						index++;
					}
				}
			}
			Array.Resize<PointFloatRD>(ref result, index);
			return result;
		}
	}
}
