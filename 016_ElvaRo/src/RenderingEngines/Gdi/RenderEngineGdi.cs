/*
 * Holds the per-draw state for the GDI+ rendering path. A device context names the chart, the
 * destination and an optional file name. Draw-data objects collect points, per-point colors, a
 * pen, a brush and an optional image for one kind of primitive. The base draw-data class owns its
 * pen and brush, disposes one when it is replaced, and clones them when copied. One subclass keeps
 * raw multi-series arrays plus one child draw-data slot per series color. Another tracks a range
 * of columns that may wrap past the array end, and flags when that range changes. On disposal,
 * subclasses release their own data before the base passes itself to
 * RenderDeviceGDIPlus.DisposeDrawData and frees pen and brush.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;
using ElvaRo.Common.InternalEnums;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.RenderingEngines.Gdi
{
	/// <summary>
	/// The two-argument constructor leaves m_filename null.
	/// </summary>
	internal class DeviceContext
	{
		internal Destination m_destination;
		internal WPF.BindableCharting.LightningChart m_chart;
		internal string m_filename;

		public DeviceContext(WPF.BindableCharting.LightningChart parent, Destination destination)
		{
			m_destination = destination;
			m_chart = parent;
		}

		public DeviceContext(WPF.BindableCharting.LightningChart parent, Destination destination, string fileName)
		{
			m_destination = destination;
			m_chart = parent;
			m_filename = fileName;
		}
	}//end class

	internal class DrawDataGdi : DrawData
	{
		internal List<PointFloat> m_points;
		internal List<ColorRD> m_colors;
		internal List<ColorRD> m_customcolors;
		internal DDType m_ddType;
		internal Pen m_pen;
		internal Brush m_brush;
		internal Image m_bitmap;
		internal float m_fBitmapAngle;
		internal float m_fPointWidth = 1, m_fPointHeight = 1;
		internal int m_iFixedPolygonPointCountPerPolygon;
		/// <summary>
		/// Kind of primitive the points describe. It is fixed at construction, and Copy reuses it
		/// for the new object.
		/// </summary>
		internal enum DDType { Points = 0, CustomColoredPoints, PointsColored, LineList, LineStrip, TriangleList, RectList, Polygon, PolygonListFixed, Texture };

		public DrawDataGdi(DDType ddType)
		{
			m_ddType = ddType;
			m_points = new List<PointFloat>(100);
			m_colors = new List<ColorRD>(100);

			m_pen = new Pen(Color.Black);
			m_brush = new SolidBrush(Color.Black);

			// Only line strips get round joins on the default pen.
			if (ddType == DDType.LineStrip)
			{
				m_pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
			}
		}

		/// <summary>
		/// Point and color lists are copied into fresh lists. Pen, brush and bitmap are cloned, so
		/// disposing the copy leaves the source's objects intact.
		/// </summary>
		public override DrawData Copy()
		{
			var newDD = new DrawDataGdi(m_ddType);
			newDD.m_points.AddRange(m_points);
			newDD.m_colors.AddRange(m_colors);
			if (m_customcolors != null)
			{
				newDD.m_customcolors = new List<ColorRD>(m_customcolors);
			}
			if (m_pen != null)
			{
				newDD.m_pen = (Pen) m_pen.Clone();
			}
			if (m_brush != null)
			{
				newDD.m_brush = (Brush) m_brush.Clone();
			}
			if (m_bitmap != null)
			{
				newDD.m_bitmap = (Image) m_bitmap.Clone();
			}
			newDD.m_fBitmapAngle = m_fBitmapAngle;
			newDD.m_fPointWidth = m_fPointWidth;
			newDD.m_fPointHeight = m_fPointHeight;
			newDD.m_iFixedPolygonPointCountPerPolygon = m_iFixedPolygonPointCountPerPolygon;

			return newDD;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				//Free any managed objects here.
				RenderDeviceGDIPlus.DisposeDrawData(this);

				// Pen and brush are disposed after RenderDeviceGDIPlus has been handed this
				// object. Nulling them makes a repeated Dispose skip them.
				if (m_brush != null)
				{
					m_brush.Dispose();
					m_brush = null;
				}
				if (m_pen != null)
				{
					m_pen.Dispose();
					m_pen = null;
				}
			}//end if(disposing)

			base.Dispose(disposing);
		}

		public void AddPoints(IList<PointFloat> points)
		{
			m_points.AddRange(points);
		}

		public void AddPoints(IList<PointFloat> points, IList<ColorRD> colors)
		{
			m_points.AddRange(points);
			m_colors.AddRange(colors);
		}

		internal void AddPoints(PointFloat[] points)
		{
			m_points.AddRange(points);
		}

		internal void AddPoints(PointFloat[] points, ColorRD[] colors)
		{
			m_points.AddRange(points);
			m_colors.AddRange(colors);
		}

		/// <summary>
		/// Each color is converted with ToColorRD, and colors needs at least as many entries as
		/// points. Results go into temporary lists first, so an out-of-range color index throws
		/// before either stored list changes.
		/// </summary>
		public void AddPoints(PointFloat[] points, Color[] colors)
		{
			int iCount = points.Length;
			var newPoints = new List<PointFloat>(iCount);
			var newColors = new List<ColorRD>(iCount);

			for (int i = 0; i < iCount; i++)
			{
				newPoints.Add(new PointFloat(points[i].X, points[i].Y));
				newColors.Add(colors[i].ToColorRD());
			}

			m_points.AddRange(newPoints);
			m_colors.AddRange(newColors);
		}

		public void AddPoints(PointF[] points)
		{
			int iCount = points.Length;
			var newPoints = new List<PointFloat>(iCount);

			for (int i = 0; i < iCount; i++)
			{
				newPoints.Add(new PointFloat(points[i].X, points[i].Y));
			}

			m_points.AddRange(newPoints);
		}

		public void AddPoints(PointF[] points, Color[] colors)
		{
			int iCount = points.Length;
			var newPoints = new List<PointFloat>(iCount);
			var newColors = new List<ColorRD>(iCount);

			for (int i = 0; i < iCount; i++)
			{
				newPoints.Add(new PointFloat(points[i].X, points[i].Y));
				newColors.Add(colors[i].ToColorRD());
			}

			m_points.AddRange(newPoints);
			m_colors.AddRange(newColors);
		}

		/// <summary>
		/// The object takes ownership of the pen. The previous pen is disposed unless the same
		/// instance is passed again, so a caller must not keep using a pen it replaced.
		/// </summary>
		public void SetPen(Pen p)
		{
			if (m_pen != null && !ReferenceEquals(m_pen, p))
			{
				m_pen.Dispose();
			}
			m_pen = p;
		}

		public void SetBrush(Brush b)
		{
			if (m_brush != null && !ReferenceEquals(m_brush, b))
			{
				m_brush.Dispose();
			}
			m_brush = b;
		}

		/// <summary>
		/// A list's capacity cannot be set below its count, so a list holding more than size items
		/// is emptied first. Lists at or below size keep their items. Example: 150 points and size
		/// 100 clears the points, then sets capacity to 100.
		/// </summary>
		public void SetCapacity(int size)
		{
			if (m_points.Count > size)
			{
				m_points.Clear();
			}
			if (m_colors.Count > size)
			{
				m_colors.Clear();
			}
			m_points.Capacity = size;
			m_colors.Capacity = size;
		}

		/// <summary>
		/// Writes the point and color at index i, padding each list independently with default
		/// entries. Example: with 2 points and i = 5, indices 2 to 4 get default points, then
		/// coords is appended at 5. With 8 points, index 5 is simply overwritten.
		/// </summary>
		public void SetValues(int i, PointFloat coords, ColorRD color = default)
		{
			while (m_points.Count < i)
			{
				m_points.Add(new PointFloat());
			}
			while (m_colors.Count < i)
			{
				m_colors.Add(new ColorRD());
			}

			if (m_points.Count == i)
			{
				m_points.Add(coords);
			}
			else
			{
				m_points[i] = coords;
			}

			if (m_colors.Count == i)
			{
				m_colors.Add(color);
			}
			else
			{
				m_colors[i] = color;
			}
		}
	} //end class

	internal class DrawDataMultiSeriesGdi : DrawDataGdi
	{
		internal double[][,] m_aaData;
		internal float[][][] m_aaaBlockData;
		internal double[][][,] m_aaaBlockDataDouble;
		internal MultiSeriesCommonProperties m_Properties;
		internal DrawDataGdi[] m_aDD;

		public DrawDataMultiSeriesGdi(double[][,] aaData, float[][][] aaaBlockData, double[][][,] aaaBlockDataDouble,
			MultiSeriesCommonProperties properties) : base(DDType.LineList)
		{
			SetData(aaData, aaaBlockData, aaaBlockDataDouble, properties);
		}

		public void SetData(double[][,] aaData, float[][][] aaaBlockData, double[][][,] aaaBlockDataDouble,
			MultiSeriesCommonProperties properties)
		{
			m_aaData = aaData;
			m_aaaBlockData = aaaBlockData;
			m_aaaBlockDataDouble = aaaBlockDataDouble;
			m_Properties = properties;

			// Existing per-series children are disposed before the array is replaced. The new
			// array has one null slot per entry in properties.Color.
			if (m_aDD != null)
			{
				DisposeDD();
			}

			m_aDD = new DrawDataGdi[properties.Color.Length];
		}

		private void DisposeDD()
		{
			if (m_aDD != null)
			{
				for (int i = 0; i < m_aDD.Length; i++)
				{
					if (m_aDD[i] != null)
					{
						m_aDD[i].Dispose();
						m_aDD[i] = null;
					}
				}
				m_aDD = null;
			}
		}

		/// <summary>
		/// Source array references are dropped and children disposed before the base frees pen and
		/// brush. DisposeDD does nothing if the slots were already released.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			m_aaData = null;
			m_aaaBlockData = null;
			m_aaaBlockDataDouble = null;

			DisposeDD();

			base.Dispose(disposing);
		}
	} //end class

	internal class DrawDataFloatArrayOnePixelColumnGdi : DrawDataGdi
	{
		internal DrawColumnData[] m_aData;
		internal bool m_bNewDataAdded = true;
		internal int m_iTotalColumnCount;
		internal int m_iAllDataStartColumnIndex;
		internal int m_iAddedDataStartColumnIndex, m_iAddedDataEndColumnIndex;
		internal int m_iAddedColumnCount;
		internal int m_iBufferSizeInColumns;
		internal bool m_bForceVBRefresh;
		internal int m_iColumnsInBuffer;

		public DrawDataFloatArrayOnePixelColumnGdi(DrawColumnData[] aData, int startColumnIndex,
			int endColumnIndex) : base(DDType.LineList)
		{
			SetData(aData, startColumnIndex, endColumnIndex, true);
		}

		/// <summary>
		/// refreshAll resets the start of the full data range and forces m_bNewDataAdded true.
		/// Otherwise the flag is true only if the array reference, or the added start or end index,
		/// differs from the stored one.
		/// </summary>
		public void SetData(DrawColumnData[] data, int startColumnIndex, int endColumnIndex, bool refreshAll)
		{
			m_bForceVBRefresh = refreshAll;
			if (m_bForceVBRefresh)
			{
				m_iAllDataStartColumnIndex = startColumnIndex;
			}

			m_bNewDataAdded = (m_aData != data) ||
				(m_iAddedDataStartColumnIndex != startColumnIndex) ||
				(m_iAddedDataEndColumnIndex != endColumnIndex) ||
				m_bForceVBRefresh;

			m_aData = data;
			m_iAddedDataStartColumnIndex = startColumnIndex;
			m_iAddedDataEndColumnIndex = endColumnIndex;

			m_iTotalColumnCount = m_aData.Length;
			UpdateUsedColumnCount();
		}

		/// <summary>
		/// Counts the columns from the added start to the end index inclusive, wrapping past the
		/// array end when start is after end. Example: start 3 and end 7 gives 5. With 100 columns,
		/// start 90 and end 9 gives 9 + 1 + 100 - 90 = 20. The wrapped case also breaks into an
		/// attached debugger.
		/// </summary>
		internal void UpdateUsedColumnCount()
		{
			if (m_iAddedDataStartColumnIndex <= m_iAddedDataEndColumnIndex)
			{
				m_iAddedColumnCount = m_iAddedDataEndColumnIndex - m_iAddedDataStartColumnIndex + 1;
			}
			else
			{
				if (System.Diagnostics.Debugger.IsAttached)
					System.Diagnostics.Debugger.Break();
				m_iAddedColumnCount = m_iAddedDataEndColumnIndex + 1 + m_iTotalColumnCount - m_iAddedDataStartColumnIndex;
			}
		}

		protected override void Dispose(bool disposing)
		{
			m_aData = null;
			base.Dispose(disposing);
		}
	} //end class
} //end namespace
