// IntensitySeriesBase and StockSeries keep their draw data in PagedDrawData.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;

using AxisRange = global::tasqq;
namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// Label settings for one axis page. Clone copies every field, so a new field must be added
	/// there as well or copies will carry its default.
	/// </summary>
	class AxisPageSettings
	{
		public double XFactor;

		public void Clear()
		{
			// double.MinValue marks the minimum step as not yet set; XFactor 1.0 leaves X values
			// unscaled.
			MinStep = double.MinValue;
			XFactor = 1.0;
		}

		public string AutoLabelsFormat = "";
		public string TickTextFormat = "0.0";
		public string TimeFormat = "HH:mm:ss";
		public double MinStep = double.MinValue;

		public AxisPageSettings()
		{
			Clear();
		}

		internal AxisPageSettings Clone()
		{
			return new AxisPageSettings() {
				AutoLabelsFormat = AutoLabelsFormat,
				MinStep = MinStep,
				TickTextFormat = TickTextFormat,
				TimeFormat = TimeFormat,
				XFactor = XFactor
			};
		}
	}

	/// <summary>
	/// Holds the draw data produced for one axis range and answers hit tests against it. This
	/// object owns the draw data and disposes it.
	/// </summary>
	class PagedDrawData : IDisposable
	{
	
		/// <summary>
		/// The list is not serialized, so it is recreated empty after deserialization and must be
		/// rebuilt before drawing or hit testing.
		/// </summary>
		[NonSerialized]
		List<DrawData> m_listDrawData;
		AxisRange m_axisRange;

		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			m_listDrawData = new List<DrawData>();
		}

		public PagedDrawData(AxisRange ar)
		{
			m_axisRange = ar;
			m_listDrawData = new List<DrawData>();
		}

		public void DisposeAndClear()
		{
			foreach (DrawData dd in m_listDrawData)
			{
				if (dd != null)
				{
					dd.Dispose();
				}
			}
			m_listDrawData.Clear();
		}

		public void AddDrawData(DrawData dd) { m_listDrawData.Add(dd); }
		/// <summary>
		/// Null entries are accepted; DisposeAndClear skips them when disposing.
		/// </summary>
		public void AddDrawData(DrawData[] dd)
		{
			foreach (DrawData ddd in dd)
			{
				m_listDrawData.Add(ddd);
			}
		}
		public bool Contains(AxisRange ar)
		{
			// Inclusive overlap test: ranges that only touch at an end still count as overlapping.
			// A null range on either side never overlaps.
			if (m_axisRange != null && ar != null && !(m_axisRange.Maximum < ar.Minimum) && !(ar.Maximum < m_axisRange.Minimum))
				return true;
			return false;
		}

		public bool IsPointInside(int x, int y, RenderingEngine.IRenderingEngine re)
		{
			if (m_axisRange != null)
			{
				// Cheap rectangle test first, so the engine's per-item hit test only runs for
				// points inside the drawing area. Both edges are inclusive.
				if (m_axisRange.DrawRectangle.X <= x && x <= m_axisRange.DrawRectangle.Right &&
					m_axisRange.DrawRectangle.Y <= y && y <= m_axisRange.DrawRectangle.Bottom)
				{
					for (int i = 0; i < m_listDrawData.Count; i++)
					{
						DrawData dd = m_listDrawData[i];
						if (re.IsMouseOverDrawData(dd, x, y) == true)
							return true;
					}
				}
			}
			return false;
		}

		public bool IsPointInsideTriangle(int x, int y, RenderingEngine.IRenderingEngine re, float tolerance, out int triangleHitIndex)
		{
			if (m_axisRange != null)
			{
				if (m_axisRange.DrawRectangle.X <= x && x <= m_axisRange.DrawRectangle.Right &&
					m_axisRange.DrawRectangle.Y <= y && y <= m_axisRange.DrawRectangle.Bottom)
				{
					for (int i = 0; i < m_listDrawData.Count; i++)
					{
						DrawData dd = m_listDrawData[i];
						// triangleHitIndex comes from the first draw data item that reports a hit.
						// Later items are not tested.
						if (re.IsMouseOverTriangleDrawData(dd, x, y, tolerance, out triangleHitIndex) == true)
							return true;
					}
				}
			}
			// -1 means no triangle was hit, whichever branch was taken.
			triangleHitIndex = -1;
			return false;
		}

		public List<DrawData> ListDrawData { get { return m_listDrawData; } }

		#region IDisposable Members

		public void Dispose()
		{
			ExtensionsClass.DisposeAllAndClear(m_listDrawData);
		}

		#endregion
	}
}
