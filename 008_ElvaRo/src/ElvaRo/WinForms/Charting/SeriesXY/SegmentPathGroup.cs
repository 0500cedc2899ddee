// SegmentPathGroup: the draw data of one part of a high-low or area series that falls on one area
// (segment) of its X axis, declared in no part. Written from its readers in HighLowSeriesBase.cs:
// it is made for the axis's current area, tells whether it belongs to an area, and tests the
// pointer against its paths through the engine (fills and end points as triangles with a
// tolerance, lines as lines). Disposing it frees the paths (the series' FreeDrawData disposes the groups).
using System;
using System.Collections.Generic;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
	internal class SegmentPathGroup : IDisposable
	{
		private readonly Lcal m_segment;

		/// <summary>The draw data of the group.</summary>
		internal List<DrawData> Paths = new List<DrawData>();

		internal SegmentPathGroup(Lcal segment)
		{
			m_segment = segment;
		}

		/// <summary>True when the group was made for the given axis area.</summary>
		internal bool IsForSegment(Lcal segment)
		{
			return m_segment == segment;
		}

		/// <summary>Tests the point against the triangles of each path; hitIndex is the triangle hit.</summary>
		internal bool IsPathNear(int x, int y, IRenderingEngine rd, float tolerance, out int hitIndex)
		{
			hitIndex = -1;
			if (rd == null)
				return false;
			for (int i = 0; i < Paths.Count; i++)
			{
				if (Paths[i] != null && rd.IsMouseOverTriangleDrawData(Paths[i], x, y, tolerance, out hitIndex))
					return true;
			}
			return false;
		}

		public void Dispose()
		{
			Paths.DisposeAllAndClear();
		}

		/// <summary>Tests the point against the lines of each path.</summary>
		internal bool IsPointNear(int x, int y, IRenderingEngine rd)
		{
			if (rd == null)
				return false;
			for (int i = 0; i < Paths.Count; i++)
			{
				if (Paths[i] != null && rd.IsMouseOverDrawData(Paths[i], x, y))
					return true;
			}
			return false;
		}
	}
}
