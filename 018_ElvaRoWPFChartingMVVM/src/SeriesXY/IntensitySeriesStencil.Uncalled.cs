// Out of the build: first-commit members of IntensitySeriesStencil.cs, kept verbatim. Uncalled (no caller in 014-018/021-022); written on StencilArea.PrepareForDispose, declared in no part.
using System;
using System.Linq;
using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
	public partial class IntensitySeriesStencil
	{
        /// <summary>
        /// Passes PrepareForDispose on to every area in both lists and leaves the lists themselves
        /// in place.
        /// </summary>
        internal void PrepareForDispose()
        {
            if (m_listAdditiveStencilData != null)
            {
                // The count is read once before the loop, so the list must not change while this
                // runs.
                for (int i = m_listAdditiveStencilData.Count, j = 0; j < i; j++) m_listAdditiveStencilData[j].PrepareForDispose();
            }
            if (m_listSubtractiveStencilData != null)
            {
                for (int i = m_listSubtractiveStencilData.Count, j = 0; j < i; j++) m_listSubtractiveStencilData[j].PrepareForDispose();
            }
        }

	}
}
