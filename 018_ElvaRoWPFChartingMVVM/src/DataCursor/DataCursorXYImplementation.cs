// DataCursorXYImplementation: the frame state of an XY data cursor's axis labels, as DataCursorXY.cs uses it:
// the series the cursor is attached to, the X, Y and tag label texts, the label rectangles and text colour, the
// outline (12 points) and fill fan (9 points, three triangles) of each axis label's frame, and the engine caches
// built from them. Dispose frees the caches.
using System;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.ChartingMVVM.DataCursor
{
	using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;

	internal class DataCursorXYImplementation : IDisposable
	{
		/// <summary>The series the cursor is attached to.</summary>
		internal object m_refAttachedSeries;

		/// <summary>Label texts of the X value, the Y value and the point's tag.</summary>
		internal string m_sXLabel = "";
		internal string m_sYLabel = "";
		internal string m_sZLabel = "";

		/// <summary>Rectangles of the X and Y labels.</summary>
		internal RectangleRD m_xLabelRect;
		internal RectangleRD m_yLabelRect;

		/// <summary>Text colour of the labels.</summary>
		internal ColorRD m_yLabelColor;

		/// <summary>Outline of each label's frame.</summary>
		internal PointFloat[] xBorder = new PointFloat[12];
		internal PointFloat[] yBorder = new PointFloat[12];

		/// <summary>Fill triangles of each label's frame.</summary>
		internal PointFloat[] xFill = new PointFloat[9];
		internal PointFloat[] yFill = new PointFloat[9];

		/// <summary>Engine caches of the frames.</summary>
		internal DrawData xLabelBorderCache;
		internal DrawData yLabelBorderCache;
		internal DrawData xLabelFillCache;
		internal DrawData yLabelFillCache;

		public void Dispose()
		{
			DrawData.DisposeAndNull(ref xLabelBorderCache);
			DrawData.DisposeAndNull(ref yLabelBorderCache);
			DrawData.DisposeAndNull(ref xLabelFillCache);
			DrawData.DisposeAndNull(ref yLabelFillCache);
			m_refAttachedSeries = null;
		}
	}
}
