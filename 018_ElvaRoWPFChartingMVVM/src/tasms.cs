/*
 * Copies a GDI+ metafile to the Windows clipboard as an enhanced metafile, and defines the drawing
 * containers a GDI renderer works with. A binding record pairs a chart with a destination and
 * optional text. A render primitive holds points, per-point colors, a pen, a brush and an image,
 * and owns its pen and brush: Copy clones them, SetPen and SetBrush dispose the one being
 * replaced, and Dispose passes the primitive to GdiRenderer.DisposePrimitive before releasing
 * them. The series primitive wraps raw multi-series arrays and disposes its child primitives
 * whenever its data is reset or it is disposed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Linq;
using System.Runtime.InteropServices;
using ElvaRo;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM;
using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;

internal class ClipboardMetafileHelper
{
	[DllImport("user32.dll")]
	static extern bool OpenClipboard(IntPtr hWndNewOwner);

	[DllImport("user32.dll")]
	static extern bool EmptyClipboard();

	[DllImport("user32.dll")]
	static extern IntPtr SetClipboardData(uint uFormat, IntPtr hMem);

	[DllImport("user32.dll")]
	static extern bool CloseClipboard();

	[DllImport("gdi32.dll")]
	static extern IntPtr CopyEnhMetaFile(IntPtr hemfSrc, IntPtr hNULL);

	[DllImport("gdi32.dll")]
	static extern bool DeleteEnhMetaFile(IntPtr hemf);

	[DllImport("gdiplus.dll")]
	static extern uint GdipEmfToWmfBits(IntPtr _hEmf, uint _bufferSize, byte[] _buffer, int _mappingMode, EmfToWmfBitsFlags _flags);

	/// <summary>
	/// Standard Windows clipboard format identifier for an enhanced metafile handle.
	/// </summary>
	static int CF_ENHMETAFILE = 14;

	/// <summary>
	/// Put Enhanced metafile to Clipboard
	/// </summary>
	/// <param name="hwnd">Window's handle</param>
	/// <param name="metafile">Metafile</param>
	/// <returns>Is operation successful</returns>
	public static bool PutEnhMetafileOnClipboard(IntPtr hwnd, Metafile metafile)
	{
		bool res = false; // result returned
		// Once GDI+ hands out this handle, the Metafile object can no longer be used and the
		// caller owns the handle, which is why it is deleted at the end.
		IntPtr hMetafile = metafile.GetHenhmetafile();
		if (!hMetafile.Equals(IntPtr.Zero))
		{
			// A copy is placed on the clipboard so the original handle can be deleted whatever the
			// outcome.
			IntPtr hEMF = CopyEnhMetaFile(hMetafile, new IntPtr(0));
			if (!hEMF.Equals(IntPtr.Zero))
			{
				if (OpenClipboard(hwnd))
				{
					if (EmptyClipboard())
					{
						// Success is counted only when the call returns the same handle; from then
						// on the system owns hEMF.
						res = SetClipboardData((uint)CF_ENHMETAFILE, hEMF).Equals(hEMF);
					}
					// The clipboard is closed even when emptying it failed, so it is not left
					// open.
					CloseClipboard();
				}
				// If the copy was not handed to the clipboard, it is still owned here and must be
				// freed.
				if (!res)
					DeleteEnhMetaFile(hEMF);
			}
			DeleteEnhMetaFile(hMetafile);
		}
		return res;
	}

	enum EmfToWmfBitsFlags
	{
		EmfToWmfBitsFlagsDefault = 0x00000000,
		EmfToWmfBitsFlagsEmbedEmf = 0x00000001,
		EmfToWmfBitsFlagsIncludePlaceable = 0x00000002,
		EmfToWmfBitsFlagsNoXORClip = 0x00000004
	};
}
/// <summary>
/// Text stays null when the two-argument constructor is used.
/// </summary>
internal class ChartItemBinding
{
	internal ElvaRo.Common.InternalEnums.Destination Item; internal LightningChart Chart; internal string Text;
	public ChartItemBinding(LightningChart chart, ElvaRo.Common.InternalEnums.Destination item) { Item = item; Chart = chart; }
	public ChartItemBinding(LightningChart chart, ElvaRo.Common.InternalEnums.Destination item, string text) { Item = item; Chart = chart; Text = text; }
}
internal class RenderPrimitive : global::ElvaRo.RenderingEngine.DrawData
{
	internal List<PointFloat> Points;
	internal List<ColorRD> Colors;
	internal List<ColorRD> SecondaryColors;
	internal PrimitiveKind Kind;
	internal System.Drawing.Pen StrokePen;
	internal Brush FillBrush;
	internal Image Picture;
	internal float Thickness;
	internal float ScaleX = 1.0f;
	internal float ScaleY = 1.0f;
	internal int Index;
	/// <summary>
	/// Point and color lists start with room for 100 entries, and pen and brush default to black.
	/// SecondaryColors and Picture stay null. RoundLineStrip gets rounded line joins.
	/// </summary>
	public RenderPrimitive(PrimitiveKind kind) { Kind = kind; Points = new List<PointFloat>(100); Colors = new List<ColorRD>(100); StrokePen = new System.Drawing.Pen(System.Drawing.Color.Black); FillBrush = new SolidBrush(System.Drawing.Color.Black); if (kind == PrimitiveKind.RoundLineStrip) StrokePen.LineJoin = LineJoin.Round; }
	/// <summary>
	/// The copy gets its own lists and cloned pen, brush and image, so disposing either object
	/// leaves the other usable.
	/// </summary>
	public override global::ElvaRo.RenderingEngine.DrawData Copy()
	{
		RenderPrimitive copy = new RenderPrimitive(Kind);
		copy.Points.AddRange(Points);
		copy.Colors.AddRange(Colors);
		if (SecondaryColors != null) copy.SecondaryColors = new List<ColorRD>(SecondaryColors);
		if (StrokePen != null) copy.StrokePen = (System.Drawing.Pen)StrokePen.Clone();
		if (FillBrush != null) copy.FillBrush = (Brush)FillBrush.Clone();
		if (Picture != null) copy.Picture = (Image)Picture.Clone();
		copy.Thickness = Thickness;
		copy.ScaleX = ScaleX;
		copy.ScaleY = ScaleY;
		copy.Index = Index;
		return copy;
	}
	/// <summary>
	/// The renderer releases the primitive first, then the brush and pen are disposed and nulled.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			GdiRenderer.DisposePrimitive(this);
			if (FillBrush != null) { FillBrush.Dispose(); FillBrush = null; }
		if (StrokePen != null) { StrokePen.Dispose(); StrokePen = null; }
	}
	base.Dispose(disposing);
}
	public void AddPoints(IList<PointFloat> points) { Points.AddRange(points); }
	public void AddPoints(IList<PointFloat> points, IList<ColorRD> colors) { Points.AddRange(points); Colors.AddRange(colors); }
	internal void AddPoints(PointFloat[] points) { Points.AddRange(points); }
	internal void AddPoints(PointFloat[] points, ColorRD[] colors) { Points.AddRange(points); Colors.AddRange(colors); }
	/// <summary>
	/// Colors must hold at least as many entries as points, or indexing throws; extra colors are
	/// ignored. Both temporary lists are filled before anything is appended, so a failure partway
	/// leaves Points and Colors unchanged.
	/// </summary>
	public void AddPoints(PointFloat[] points, System.Drawing.Color[] colors)
	{
		var count = points.Length;
		var tmpPoints = new List<PointFloat>(count);
		var tmpColors = new List<ColorRD>(count);
		for (int i = 0; i < count; i++)
		{
			tmpPoints.Add(new PointFloat(points[i].X, points[i].Y));
			tmpColors.Add(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(colors[i]));
		}
		Points.AddRange(tmpPoints);
		Colors.AddRange(tmpColors);
	}
	/// <summary>
	/// No colors are added, so Colors can end up shorter than Points.
	/// </summary>
	public void AddPoints(System.Drawing.PointF[] points)
	{
		var count = points.Length;
		var tmpPoints = new List<PointFloat>(count);
		for (int i = 0; i < count; i++)
		{
			tmpPoints.Add(new PointFloat(points[i].X, points[i].Y));
		}
		Points.AddRange(tmpPoints);
	}
	public void AddPoints(System.Drawing.PointF[] points, System.Drawing.Color[] colors)
	{
		var count = points.Length;
		var tmpPoints = new List<PointFloat>(count);
		var tmpColors = new List<ColorRD>(count);
		for (int i = 0; i < count; i++)
		{
			tmpPoints.Add(new PointFloat(points[i].X, points[i].Y));
			tmpColors.Add(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(colors[i]));
		}
		Points.AddRange(tmpPoints);
		Colors.AddRange(tmpColors);
	}
	/// <summary>
	/// The primitive takes ownership of the given pen; the old pen is disposed unless it is the
	/// same instance, which would otherwise dispose the pen just assigned.
	/// </summary>
	public void SetPen(System.Drawing.Pen pen)
	{
		if (StrokePen != null && StrokePen != pen) StrokePen.Dispose();
	StrokePen = pen;
}
	public void SetBrush(Brush brush)
	{
		if (FillBrush != null && FillBrush != brush) FillBrush.Dispose();
	FillBrush = brush;
}
	/// <summary>
	/// A list with more items than the new capacity is cleared first, because setting Capacity
	/// below Count throws. For example, 150 points with capacity 100 are cleared, then the capacity
	/// is set to 100. Each list is checked separately.
	/// </summary>
	public void SetCapacity(int capacity) { if (Points.Count > capacity) Points.Clear(); if (Colors.Count > capacity) Colors.Clear(); Points.Capacity = capacity; Colors.Capacity = capacity; }

	/// <summary>
	/// Both lists are padded with default entries up to index, then the value is appended or
	/// overwritten. For example, Count 2 and index 5 adds defaults at 2, 3 and 4, then appends at
	/// 5.
	/// </summary>
	public void SetPoint(int index, PointFloat point, ColorRD color = default(ColorRD))
	{
		while (Points.Count < index) Points.Add(default(PointFloat));
		while (Colors.Count < index) Colors.Add(new ColorRD());

		if (Points.Count == index) Points.Add(point);
		else Points[index] = point;

		if (Colors.Count == index) Colors.Add(color);
		else Colors[index] = color;
	}

	internal enum PrimitiveKind
	{
		Points,
		Lines,
		LineStrip,
		SeriesData,
		RoundLineStrip,
		Triangles,
		TriangleStrip,
		Rectangles,
		Text,
		Bitmap,
		CustomColoredPoints,
		PointsColored,
		Polygon,
		PolygonListFixed,
	}
}
internal class SeriesArrayPrimitive : RenderPrimitive
{
	internal double[][,] XyData; 
	internal float[][][] RfData; 
	internal double[][][,] XyrData;
	internal global::ElvaRo.RenderingDefinitions.MultiSeriesCommonProperties Group;
	internal RenderPrimitive[] SubPrimitives;

	public SeriesArrayPrimitive(double[][,] array_XY, float[][][] array_RF, double[][][,] array_XYR, global::ElvaRo.RenderingDefinitions.MultiSeriesCommonProperties group)
		: base(PrimitiveKind.SeriesData)
	{
		this.SetData(array_XY, array_RF, array_XYR, group);
	}
	/// <summary>
	/// The arrays are stored by reference, not copied. SubPrimitives is reallocated with one empty
	/// slot per group color, so group must not be null.
	/// </summary>
	public void SetData(double[][,] xyData, float[][][] rfData, double[][][,] xyrData, global::ElvaRo.RenderingDefinitions.MultiSeriesCommonProperties group)
	{
		XyData = xyData;
		RfData = rfData;
		XyrData = xyrData;
		Group = group;
		if (SubPrimitives != null) DisposeSubPrimitives();
		SubPrimitives = new RenderPrimitive[group.Color.Length];
	}
	void DisposeSubPrimitives()
	{
		if (SubPrimitives != null)
		{
			for (int i = 0; i < SubPrimitives.Length; i++)
			{
				if (SubPrimitives[i] != null)
				{
					SubPrimitives[i].Dispose();
					SubPrimitives[i] = null;
				}
			}
			SubPrimitives = null;
		}
	}
	/// <summary>
	/// Data references and child primitives are released whatever the disposing flag is, before the
	/// base cleanup runs.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		XyData = null;
		RfData = null;
		XyrData = null;
		DisposeSubPrimitives();
		base.Dispose(disposing);
	}
}
