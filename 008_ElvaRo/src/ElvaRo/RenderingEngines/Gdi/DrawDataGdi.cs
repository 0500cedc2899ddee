// DrawDataGdi, DrawDataMultiSeriesGdi, DrawDataFloatArrayOnePixelColumnGdi: the GDI device (gtawf) draws them; ElvaRo.Core does
// not hold them.
using System;
using System.Collections.Generic;
using System.Drawing;
using ElvaRo.RenderingDefinitions;
using System.Diagnostics;
using ElvaRo.RenderingEngine;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.RenderingEngines.Gdi {
	//--------------------------------
	internal class DrawDataGdi : DrawData {
		#region DrawDataGdi
		#region variables
		/// <summary>
		/// Holds the buffers for one primitive. The object owns its pen, brush and bitmap, and Copy
		/// clones them.
		/// </summary>
		internal enum DDType { Points, CustomColoredPoints, PointsColored, LineList, LineStrip, TriangleList, RectList, Polygon, PolygonListFixed, Texture, Hexagon }
		internal List<PointFloat> m_points;
		internal List<PointFloat> m_points2nd;
		internal List<ColorRD> m_colors;
		internal List<ColorRD> m_customcolors;
		internal DDType m_ddType;
		internal Pen m_pen;
		internal Brush m_brush;
		internal Image m_bitmap;
		internal float m_fBitmapAngle;
		internal float m_fPointWidth = 1f;
		internal float m_fPointHeight = 1f;
		internal int m_iFixedPolygonPointCountPerPolygon = 0;
		#endregion variables
		#region constructors
		public DrawDataGdi(DDType ddType) {
			m_ddType = ddType;
			m_points = new List<PointFloat>(100);
			m_points2nd = new List<PointFloat>(100);
			m_colors = new List<ColorRD>(100);
			m_pen = new Pen(Color.Black);
			m_brush = new SolidBrush(Color.Black);
			switch(ddType) {
				case DDType.LineStrip:
					m_pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
					break;
			}
		}
		#endregion constructors
		#region methods
		/// <summary>
		/// Point and colour lists are copied by value. The new object starts with its own black pen
		/// and brush, and keeps them if the source has none.
		/// </summary>
		public override DrawData Copy() {
			DrawDataGdi ret = new DrawDataGdi(m_ddType);
			ret.m_points.AddRange(m_points);
			ret.m_points2nd.AddRange(m_points2nd);
			ret.m_colors.AddRange(m_colors);
			if(m_customcolors != null)
				ret.m_customcolors = new List<ColorRD>(m_customcolors);
			if(m_pen != null)
				ret.m_pen = (Pen) m_pen.Clone();
			if(m_brush != null)
				ret.m_brush = (Brush) m_brush.Clone();
			if(m_bitmap != null)
				ret.m_bitmap = (Image) m_bitmap.Clone();
			ret.m_fBitmapAngle = m_fBitmapAngle;
			ret.m_fPointWidth = m_fPointWidth;
			ret.m_fPointHeight = m_fPointHeight;
			ret.m_iFixedPolygonPointCountPerPolygon = m_iFixedPolygonPointCountPerPolygon;
			return ret;
		}
		/// <summary>
		/// DisposeDrawData runs while the pen and brush are still alive.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing) {
				global::ElvaRo.WinForms.Charting.gtawf.dyckk(this);
				if(m_brush != null) {
					m_brush.Dispose();
					m_brush = null;
				}
				if(m_pen != null) {
					m_pen.Dispose();
					m_pen = null;
				}
			}
			base.Dispose(disposing);
		}
		public void AddPoints(IList<PointFloat> points) {
			m_points.AddRange(points);
		}
		public void AddPoints(IList<PointFloat> points, IList<ColorRD> colors) {
			m_points.AddRange(points);
			m_colors.AddRange(colors);
		}
		/// <summary>
		/// m_customcolors is created on first use, so null means no second point set was ever
		/// added.
		/// </summary>
		public void AddPoints2nd(IList<PointFloat> points, IList<ColorRD> colors) {
			m_points2nd.AddRange(points);
			if(m_customcolors == null)
				m_customcolors = new List<ColorRD>(100);
			m_customcolors.AddRange(colors);
		}
		internal void AddPoints(PointFloat[] points) {
			m_points.AddRange(points);
		}
		internal void AddPoints(PointFloat[] points, ColorRD[] colors) {
			m_points.AddRange(points);
			m_colors.AddRange(colors);
		}
		public void AddPoints(PointFloat[] points, Color[] colors) {
			int len = points.Length;
			List<PointFloat> list1 = new List<PointFloat>(len);
			List<ColorRD> list2 = new List<ColorRD>(len);
			for(int i = 0; i < len; i++) {
				list1.Add(new PointFloat(points[i].X, points[i].Y));
				list2.Add(colors[i].ToColorRD());
			}
			m_points.AddRange(list1);
			m_colors.AddRange(list2);
		}
		public void AddPoints(System.Drawing.PointF[] points) {
			int len = points.Length;
			List<PointFloat> list1 = new List<PointFloat>(len);
			for(int i = 0; i < len; i++) {
				list1.Add(new PointFloat(points[i].X, points[i].Y));
			}
			m_points.AddRange(list1);
		}
		public void AddPoints(System.Drawing.PointF[] points, Color[] colors) {
			int len = points.Length;
			List<PointFloat> list1 = new List<PointFloat>(len);
			List<ColorRD> list2 = new List<ColorRD>(len);
			for(int i = 0; i < len; i++) {
				list1.Add(new PointFloat(points[i].X, points[i].Y));
				list2.Add(colors[i].ToColorRD());
			}
			m_points.AddRange(list1);
			m_colors.AddRange(list2);
		}
		/// <summary>
		/// Takes ownership of p and disposes the previous pen. Passing the current pen again does
		/// not dispose it.
		/// </summary>
		public void SetPen(Pen p) {
			if(m_pen != null && m_pen != p)
				m_pen.Dispose();
			m_pen = p;
		}
		public void SetBrush(Brush b) {
			if(m_brush != null && m_brush != b)
				m_brush.Dispose();
			m_brush = b;
		}
		/// <summary>
		/// Capacity may not be set below Count, so a longer list is cleared first. Points and
		/// colours are checked separately.
		/// </summary>
		public void SetCapacity(int size) {
			if(m_points.Count > size)
				m_points.Clear();
			if(m_colors.Count > size)
				m_colors.Clear();
			m_points.Capacity = size;
			m_colors.Capacity = size;
		}
		/// <summary>
		/// Pads both lists with defaults up to i, then appends or overwrites. Example: with Count 2
		/// and i 5, indices 2 to 4 get defaults and 5 is appended.
		/// </summary>
		public void SetValues(int i, PointFloat coords, ColorRD color = default(ColorRD)) {
			while(m_points.Count < i) m_points.Add(default(PointFloat));
			while(m_colors.Count < i) m_colors.Add(default(ColorRD));

			if(m_points.Count == i) m_points.Add(coords);
			else m_points[i] = coords;
			if(m_colors.Count == i) m_colors.Add(color);
			else m_colors[i] = color;
		}
		#endregion methods
		#endregion DrawDataGdi
	}
	//--------------------------------
	internal class DrawDataMultiSeriesGdi : DrawDataGdi {
		#region DrawDataMultiSeriesGdi
		#region variables
		internal double[][,] m_aaData;
		internal float[][][] m_aaaBlockData;
		internal double[][][,] m_aaaBlockDataDouble;
		internal MultiSeriesCommonProperties m_Properties;
		internal DrawDataGdi[] m_aDD;
		#endregion variables
		#region constructors
		public DrawDataMultiSeriesGdi(double[][,] aaData, float[][][] aaaBlockData, double[][][,] aaaBlockDataDouble, MultiSeriesCommonProperties properties)
			: base(DDType.LineList) {
			SetData(aaData, aaaBlockData, aaaBlockDataDouble, properties);
		}
		#endregion constructors
		#region methods
		/// <summary>
		/// Disposes any earlier per-series DrawDataGdi and allocates one empty slot per entry in
		/// properties.Color.
		/// </summary>
		public void SetData(double[][,] aaData, float[][][] aaaBlockData, double[][][,] aaaBlockDataDouble, MultiSeriesCommonProperties properties) {
			m_aaData = aaData;
			m_aaaBlockData = aaaBlockData;
			m_aaaBlockDataDouble = aaaBlockDataDouble;
			m_Properties = properties;
			if(m_aDD != null)
				DisposeDD();
			m_aDD = new DrawDataGdi[properties.Color.Length];
		}
		private void DisposeDD() {
			if(m_aDD != null) {
				for(int i = 0; i < m_aDD.Length; i++) {
					if(m_aDD[i] != null) {
						m_aDD[i].Dispose();
						m_aDD[i] = null;
					}
				}
				m_aDD = null;
			}
		}
		/// <summary>
		/// Per-series objects are disposed before the base releases its own pen and brush.
		/// </summary>
		protected override void Dispose(bool disposing) {
			m_aaData = null;
			m_aaaBlockData = null;
			m_aaaBlockDataDouble = null;
			DisposeDD();
			base.Dispose(disposing);
		}
		#endregion methods
		#endregion DrawDataMultiSeriesGdi
	}
	//--------------------------------
	internal class DrawDataFloatArrayOnePixelColumnGdi : DrawDataGdi {
		#region DrawDataFloatArrayOnePixelColumnGdi
		#region variables
		internal DrawColumnData[] m_aData;
		internal int m_iTotalColumnCount;
		internal int m_iAllDataStartColumnIndex;
		internal int m_iAddedDataStartColumnIndex;
		internal int m_iAddedDataEndColumnIndex;
		internal int m_iAddedColumnCount;
		internal int m_iBufferSizeInColumns;
		internal bool m_bForceVBRefresh;
		internal bool m_bNewDataAdded = true;
		internal int m_iColumnsInBuffer = 0;
		#endregion variables
		#region constructors
		public DrawDataFloatArrayOnePixelColumnGdi(DrawColumnData[] aData, int startColumnIndex, int endColumnIndex)
			: base(DDType.LineList) {
			SetData(aData, startColumnIndex, endColumnIndex, true);
		}
		#endregion constructors
		#region methods
		/// <summary>
		/// m_iAllDataStartColumnIndex only moves on a full refresh.
		/// </summary>
		public void SetData(DrawColumnData[] data, int startColumnIndex, int endColumnIndex, bool refreshAll) {
			m_bForceVBRefresh = refreshAll;
			if(m_bForceVBRefresh)
				m_iAllDataStartColumnIndex = startColumnIndex;
			// No new data only when the same array and the same column range arrive without
			// refreshAll.
			m_bNewDataAdded = !(m_aData == data && m_iAddedDataStartColumnIndex == startColumnIndex && m_iAddedDataEndColumnIndex == endColumnIndex) || m_bForceVBRefresh;
			m_aData = data;
			m_iAddedDataStartColumnIndex = startColumnIndex;
			m_iAddedDataEndColumnIndex = endColumnIndex;
			m_iTotalColumnCount = m_aData.Length;
			UpdateUsedColumnCount();
		}
		/// <summary>
		/// End is inclusive. When end is below start the range wraps past the last column. Example:
		/// 100 columns, start 95, end 4 gives 4 + 1 + 100 - 95 = 10 (columns 95 to 99 and 0 to 4).
		/// </summary>
		internal void UpdateUsedColumnCount() {
			if(m_iAddedDataStartColumnIndex <= m_iAddedDataEndColumnIndex)
				m_iAddedColumnCount = m_iAddedDataEndColumnIndex - m_iAddedDataStartColumnIndex + 1;
			else {
				if(System.Diagnostics.Debugger.IsAttached)
					System.Diagnostics.Debugger.Break();
				m_iAddedColumnCount = m_iAddedDataEndColumnIndex /*passed*/
					+ 1				/* inclusive */
					+ m_iTotalColumnCount	/* last col */
					- m_iAddedDataStartColumnIndex;
			}
		}
		protected override void Dispose(bool disposing) {
			m_aData = null;
			base.Dispose(disposing);
		}
		#endregion methods
		#endregion DrawDataFloatArrayOnePixelColumnGdi
	}
}
