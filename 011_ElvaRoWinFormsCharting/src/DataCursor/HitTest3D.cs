// HitTest3D: what a 3D data cursor found under the pointer and what it built to show it (used in DataCursor3D.cs
// and DataCursor3D.AxisIndicators.cs): the node and the axis values hit, the three value strings and their title rectangles, the screen
// vertices of the three value indicator lines, and the engine vertex data of those lines (freed by Dispose).
using System;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WinForms.Charting.DataCursor
{
	internal class HitTest3D : IDisposable
	{
		/// <summary>The node under the cursor; null when none.</summary>
		internal ChartNode m_nodeInCursorHitTest;

		/// <summary>Axis values of the hit point.</summary>
		internal PointDouble3D m_ptValueInCursorHitTest;

		/// <summary>Value strings of the X, Y and Z axes.</summary>
		internal string m_strValueX;
		internal string m_strValueY;
		internal string m_strValueZ;

		/// <summary>Rectangles of the value titles.</summary>
		internal RectangleRD m_rectTitleX;
		internal RectangleRD m_rectTitleY;
		internal RectangleRD m_rectTitleZ;

		/// <summary>Screen vertices of the value indicator lines.</summary>
		internal ElvaRo.RenderingDefinitions.PointFloat3D[] m_ptLabelXVertices;
		internal ElvaRo.RenderingDefinitions.PointFloat3D[] m_ptLabelYVertices;
		internal ElvaRo.RenderingDefinitions.PointFloat3D[] m_ptLabelZVertices;

		/// <summary>Engine vertex data of the value indicator lines.</summary>
		internal DrawData m_vd_ValueLabelX;
		internal DrawData m_vd_ValueLabelY;
		internal DrawData m_vd_ValueLabelZ;

		public void Dispose()
		{
			DrawData.DisposeAndNull(ref m_vd_ValueLabelX);
			DrawData.DisposeAndNull(ref m_vd_ValueLabelY);
			DrawData.DisposeAndNull(ref m_vd_ValueLabelZ);
			m_nodeInCursorHitTest = null;
		}
	}
}
