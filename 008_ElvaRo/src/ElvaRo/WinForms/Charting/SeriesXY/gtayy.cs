// gtayy: the draw data of a series for one X-axis state (scale state or axis area), with the pointer
// hit test over it; a scrambled name, kept because its callers name it so in the global namespace
// (PagedDrawData). Used by PolygonSeries.cs (one per axis state, found again by jdtso, filled by
// jdtsm, cleared by jdtsl, hit-tested by jdtsp), LightningChart.MapData.cs (draws paodn[0] of a line
// collection's group), LineCollection.cs (mtsnh, mtwti), PointLineSeriesBase.cs (IsFor, HitTest) and
// HighLowSeriesBase.cs (one per X-axis area, Paths, IsForSegment, IsPointNear, IsPathNear for
// triangles with a tolerance). Disposing it frees the draw data.
using System;
using System.Collections.Generic;
using ElvaRo.RenderingEngine;

internal class gtayy : IDisposable
{
	private readonly object m_key;

	/// <summary>The group's draw data.</summary>
	internal List<DrawData> paodn = new List<DrawData>();

	internal gtayy(object axisStateKey)
	{
		m_key = axisStateKey;
	}

	/// <summary>Disposes and removes all draw data.</summary>
	internal void jdtsl()
	{
		foreach (DrawData item in paodn)
		{
			if (item != null)
				item.Dispose();
		}
		paodn.Clear();
	}

	/// <summary>Adds draw data to the group.</summary>
	internal void jdtsm(DrawData item)
	{
		if (item != null)
			paodn.Add(item);
	}

	/// <summary>True when the group was made for the given axis state.</summary>
	internal bool jdtso(object axisStateKey)
	{
		return Equals(m_key, axisStateKey);
	}

	/// <summary>True when the point lies over any of the group's draw data.</summary>
	internal bool jdtsp(float x, float y, IRenderingEngine rd)
	{
		if (rd == null)
			return false;
		for (int i = 0; i < paodn.Count; i++)
		{
			if (paodn[i] != null && rd.IsMouseOverDrawData(paodn[i], x, y))
				return true;
		}
		return false;
	}

	/// <summary>HighLowSeriesBase's name for the draw data.</summary>
	internal List<DrawData> Paths
	{
		get { return paodn; }
	}

	/// <summary>HighLowSeriesBase's name for jdtso.</summary>
	internal bool IsForSegment(object axisStateKey)
	{
		return jdtso(axisStateKey);
	}

	/// <summary>HighLowSeriesBase's name for jdtsp.</summary>
	internal bool IsPointNear(int x, int y, IRenderingEngine rd)
	{
		return jdtsp(x, y, rd);
	}

	/// <summary>Tests the point against the triangles of each draw data; hitIndex is the triangle hit.</summary>
	internal bool IsPathNear(int x, int y, IRenderingEngine rd, float tolerance, out int hitIndex)
	{
		hitIndex = -1;
		if (rd == null)
			return false;
		for (int i = 0; i < paodn.Count; i++)
		{
			if (paodn[i] != null && rd.IsMouseOverTriangleDrawData(paodn[i], x, y, tolerance, out hitIndex))
				return true;
		}
		return false;
	}

	public void Dispose()
	{
		jdtsl();
	}
}
