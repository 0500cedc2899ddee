/*
 * Holds geometry and drawing resources for 2D triangle-based elements, plus two derived entries
 * that draw from gridded data. Triangles2DEntry keeps a primary point list with a parallel color
 * list, an optional second point and color pair, and a pen, brush and image. The Add, SetPoint and
 * capacity methods grow or reshape these lists, and Duplicate copies them into a new entry. The
 * entry owns its pen and brush: the setters dispose a replaced object, and Dispose releases both.
 * MultiTriangles2DEntry disposes its per-grid sub-entries, and MultiTriangles2DFastEntry tracks a
 * possibly wrapping range over a DataGrid array.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo
{
	internal class Triangles2DEntry : ElementData
	{
		internal List<PointFloat> points1;

		internal List<PointFloat> points2;

		internal List<ColorRD> colors;

		internal List<ColorRD> colors2;

		internal Triangles2DType drawType;

		internal Pen pen;

		internal Brush brush;

		internal Image image;

		internal float imageOpacity;

		internal float imageXOffset = 1f;

		internal float imageYOffset = 1f;

		internal int defaultCapacity;

		public Triangles2DEntry(Triangles2DType drawType)
		{
			this.drawType = drawType;
			// The lists start with room for 100 items, and colors2 stays null until
			// Triangles2DAdd2 first runs.
			points1 = new List<PointFloat>(100);
			points2 = new List<PointFloat>(100);
			colors = new List<ColorRD>(100);
			pen = new Pen(Color.Black);
			brush = new SolidBrush(Color.Black);
			if (drawType == Triangles2DType.SimplePathTexture)
			{
				pen.LineJoin = LineJoin.Round;
			}
		}

		public override ElementData Duplicate()
		{
			Triangles2DEntry obj = new Triangles2DEntry(drawType);
			obj.points1.AddRange(points1);
			obj.points2.AddRange(points2);
			obj.colors.AddRange(colors);
			if (colors2 != null)
			{
				obj.colors2 = new List<ColorRD>(colors2);
			}
			// If this entry's pen or brush is null, the copy keeps the black defaults its
			// constructor created.
			if (pen != null)
			{
				obj.pen = (Pen)pen.Clone();
			}
			if (brush != null)
			{
				obj.brush = (Brush)brush.Clone();
			}
			if (image != null)
			{
				obj.image = (Image)image.Clone();
			}
			obj.imageOpacity = imageOpacity;
			obj.imageXOffset = imageXOffset;
			obj.imageYOffset = imageYOffset;
			obj.defaultCapacity = defaultCapacity;
			return obj;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Only on explicit disposal, the entry is removed from the LCGraphicsD2D instanced
				// buffer cache before its brush and pen are released.
				LCGraphicsD2D.ClearInstancedBufferEntryCache(this);
				if (brush != null)
				{
					brush.Dispose();
					brush = null;
				}
				if (pen != null)
				{
					pen.Dispose();
					pen = null;
				}
			}
			base.Dispose(disposing);
		}

		public void Triangles2DAdd(IList<PointFloat> points)
		{
			points1.AddRange(points);
		}

		public void Triangles2DAdd(IList<PointFloat> points, IList<ColorRD> colors)
		{
			points1.AddRange(points);
			this.colors.AddRange(colors);
		}

		public void Triangles2DAdd2(IList<PointFloat> points, IList<ColorRD> colors)
		{
			points2.AddRange(points);
			// colors2 is created on first use, so readers must allow for it being null.
			if (colors2 == null)
			{
				colors2 = new List<ColorRD>(100);
			}
			colors2.AddRange(colors);
		}

		internal void Triangles2DAdd(PointFloat[] points)
		{
			points1.AddRange(points);
		}

		internal void Triangles2DAdd(PointFloat[] points, ColorRD[] colors)
		{
			points1.AddRange(points);
			this.colors.AddRange(colors);
		}

		public void Triangles2DAdd(PointFloat[] points, Color[] colors)
		{
			// colors needs at least as many items as points, or indexing throws. Both temporary
			// lists are built before either AddRange runs, so a short array leaves the entry
			// unchanged.
			int num = points.Length;
			List<PointFloat> list = new List<PointFloat>(num);
			List<ColorRD> list2 = new List<ColorRD>(num);
			for (int i = 0; i < num; i++)
			{
				list.Add(new PointFloat(points[i].X, points[i].Y));
				list2.Add(ColorHelper.ToColorRD(colors[i]));
			}
			points1.AddRange(list);
			this.colors.AddRange(list2);
		}

		public void Triangles2DAdd(System.Drawing.PointF[] points)
		{
			int num = points.Length;
			List<PointFloat> list = new List<PointFloat>(num);
			for (int i = 0; i < num; i++)
			{
				list.Add(new PointFloat(points[i].X, points[i].Y));
			}
			points1.AddRange(list);
		}

		public void Triangles2DAdd(System.Drawing.PointF[] points, Color[] colors)
		{
			int num = points.Length;
			List<PointFloat> list = new List<PointFloat>(num);
			List<ColorRD> list2 = new List<ColorRD>(num);
			for (int i = 0; i < num; i++)
			{
				list.Add(new PointFloat(points[i].X, points[i].Y));
				list2.Add(ColorHelper.ToColorRD(colors[i]));
			}
			points1.AddRange(list);
			this.colors.AddRange(list2);
		}

		public void Triangles2DSetPen(Pen pen)
		{
			// The entry takes ownership of the new pen. The old one is disposed unless it is the
			// same instance, and the new one is later disposed by Dispose or by the next call.
			if (this.pen != null && this.pen != pen)
			{
				this.pen.Dispose();
			}
			this.pen = pen;
		}

		public void Triangles2DSetBrush(Brush brush)
		{
			if (this.brush != null && this.brush != brush)
			{
				this.brush.Dispose();
			}
			this.brush = brush;
		}

		public void Triangles2DSetDefaultCapacity(int newCapacity)
		{
			// Capacity may not drop below Count, so a list holding more than newCapacity items is
			// cleared first. For example, 150 points with newCapacity 100 gives an empty list with
			// capacity 100. points2 and colors2 are not touched.
			if (points1.Count > newCapacity)
			{
				points1.Clear();
			}
			if (this.colors.Count > newCapacity)
			{
				this.colors.Clear();
			}
			points1.Capacity = newCapacity;
			this.colors.Capacity = newCapacity;
		}

		public void Triangles2DSetPoint(int index, PointFloat point, ColorRD color = default(ColorRD))
		{
			// Each list is padded with defaults up to index, then appended to or overwritten. For
			// example, with Count 2 and index 5, entries 2 to 4 get defaults and the point lands
			// at 5.
			while (points1.Count < index)
			{
				points1.Add(default(PointFloat));
			}
			while (this.colors.Count < index)
			{
				this.colors.Add(default(ColorRD));
			}
			if (points1.Count == index)
			{
				points1.Add(point);
			}
			else
			{
				points1[index] = point;
			}
			if (this.colors.Count == index)
			{
				this.colors.Add(color);
			}
			else
			{
				this.colors[index] = color;
			}
		}

		internal enum Triangles2DType
		{
			Solid = 0,
			SolidColors = 1,
			Texture = 2,
			LinearGradientMovingPath = 3,
			SimplePathTexture = 4,
			SimplePath = 5,
			GradientPath = 6,
			TexturedTriangles = 7,
			Instanced = 8,
			Points = 9,
			Lines = 10
		}
	}

	internal class MultiTriangles2DEntry : Triangles2DEntry
	{
		internal double[][,] xyz;

		internal float[][][] scales;

		internal double[][][,] values;

		internal GridAxisLinkedDataGrid linkedDataGrid;

		internal Triangles2DEntry[] subEntries;

		public MultiTriangles2DEntry(double[][,] xyz, float[][][] scales, double[][][,] values, GridAxisLinkedDataGrid linkedDataGrid)
			: base(Triangles2DType.LinearGradientMovingPath)
		{
			SetArrays(xyz, scales, values, linkedDataGrid);
		}

		public void SetArrays(double[][,] xyz, float[][][] scales, double[][][,] values, GridAxisLinkedDataGrid linkedDataGrid)
		{
			this.xyz = xyz;
			this.scales = scales;
			this.values = values;
			this.linkedDataGrid = linkedDataGrid;
			if (subEntries != null)
			{
				CleanSubEntries();
			}
			// Old sub-entries are disposed first, then replaced by an empty array with one slot
			// per dataGridsAxesMapping entry. A null linkedDataGrid throws here, after the arrays
			// are already stored.
			subEntries = new Triangles2DEntry[linkedDataGrid.dataGridsAxesMapping.Length];
		}

		private void CleanSubEntries()
		{
			if (subEntries != null)
			{
				for (int i = 0; i < subEntries.Length; i++)
				{
					if (subEntries[i] != null)
					{
						subEntries[i].Dispose();
						subEntries[i] = null;
					}
				}
				subEntries = null;
			}
		}

		protected override void Dispose(bool disposing)
		{
			// The arrays are dropped and the sub-entries disposed whatever the disposing flag is.
			xyz = null;
			scales = null;
			values = null;
			CleanSubEntries();
			base.Dispose(disposing);
		}
	}

	internal class MultiTriangles2DFastEntry : Triangles2DEntry
	{
		internal ElvaRo.DataGrid[] dataGrids;

		internal int dataGridStartIndex;

		internal int dataGridEndIndex;

		internal int dataGridCount;

		internal int effectiveDataGridCount;

		internal int paintStartIndex;

		internal int paintIndex;

		internal int paintCount;

		internal bool ownDataGrids = true;

		internal bool paintAll;

		public MultiTriangles2DFastEntry(ElvaRo.DataGrid[] dataGrids, int dataGridStartIndex, int dataGridEndIndex)
			: base(Triangles2DType.LinearGradientMovingPath)
		{
			SetDataGrids(dataGrids, dataGridStartIndex, dataGridEndIndex, paintAll: true);
		}

		public void SetDataGrids(ElvaRo.DataGrid[] dataGrids, int dataGridStartIndex, int dataGridEndIndex, bool paintAll)
		{
			this.paintAll = paintAll;
			if (this.paintAll)
			{
				paintStartIndex = dataGridStartIndex;
			}
			// This must be computed before the fields below are overwritten, because it compares
			// against the previous array and bounds. It is true when any of these changed or when
			// paintAll is set, so it is always true from the constructor.
			ownDataGrids = this.dataGrids != dataGrids || this.dataGridStartIndex != dataGridStartIndex || this.dataGridEndIndex != dataGridEndIndex || this.paintAll;
			this.dataGrids = dataGrids;
			this.dataGridStartIndex = dataGridStartIndex;
			this.dataGridEndIndex = dataGridEndIndex;
			dataGridCount = this.dataGrids.Length;
			CalcEffectiveCount();
		}

		internal void CalcEffectiveCount()
		{
			if (dataGridStartIndex <= dataGridEndIndex)
			{
				effectiveDataGridCount = dataGridEndIndex - dataGridStartIndex + 1;
				return;
			}
			// A start past the end means the range wraps: 10 grids with start 7 and end 2 gives 2
			// + 1 + 10 - 7 = 6 grids (7, 8, 9, 0, 1, 2), while start 2 and end 5 gives 4.
			effectiveDataGridCount = dataGridEndIndex + 1 + dataGridCount - dataGridStartIndex;
		}

		protected override void Dispose(bool disposing)
		{
			// Only the reference is dropped; the grids are not disposed here.
			dataGrids = null;
			base.Dispose(disposing);
		}
	}
}
