using System;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// One piece of an annotation's cached geometry (body, border, arrow, shadow, text rows): the
	/// engine draw data built for it. AnnotationBase keeps its pieces in these buffers and releases
	/// them one by one, or a whole row array with DisposeAll.
	/// </summary>
	internal sealed class DrawDataBuffer : IDisposable
	{
		internal DrawData m_drawData;

		public void Dispose()
		{
			if (m_drawData != null)
			{
				m_drawData.Dispose();
				m_drawData = null;
			}
		}

		/// <summary>
		/// Disposes every buffer of the array; null arrays and null entries are skipped.
		/// </summary>
		internal static void DisposeAll(DrawDataBuffer[] buffers)
		{
			if (buffers == null)
			{
				return;
			}
			for (int i = 0; i < buffers.Length; i++)
			{
				if (buffers[i] != null)
				{
					buffers[i].Dispose();
					buffers[i] = null;
				}
			}
		}
	}
}
