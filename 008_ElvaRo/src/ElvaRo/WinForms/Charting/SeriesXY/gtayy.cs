// gtayy: the draw data of a series for one X-axis state (scale state or axis area), with the
// pointer hit test over it, declared in no part; 008's scrambled name, kept because its callers
// name it so in the global namespace. Written from its callers: PolygonSeries.cs (one per axis
// state, found again by jdtso, filled by jdtsm, cleared by jdtsl, hit-tested by jdtsp),
// LightningChart.10.cs (draws paodn[0] of a line collection's group), and the same class under the
// names VariableBufferGroup (LineCollection.cs: mtsnh, mtwti) and SpatialIndex
// (PointLineSeriesBase.cs: IsFor, HitTest), whose callers point here. Disposing it frees the draw
// data.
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

	public void Dispose()
	{
		jdtsl();
	}
}
