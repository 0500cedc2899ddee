// Out of the build: first-commit members of AxisLayout.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using System;
using ElvaRo.Common.InternalExtensions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	public partial class AxisLayout
	{
    /// <summary> Adjust gaps between axes so they fit. </summary>
    /// <returns>True if gaps were changed. False if no change.</returns>
    internal bool AutoSetGaps(ViewXY owner)
    {
      if (null == owner) return false;
      // The owner view may not be linked yet, so this links it from the passed owner. If it is
      // still missing after that, nothing can be laid out.
      if (null == m_chart) SetSubNodeOwners(owner);
      if (null == m_chart)
        return false;
      if (null == m_listYAxisSegments) return false;
      // Holds the index of the last segment, not the count. An empty collection gives -1, and the
      // method returns false without touching any segment.
      int iSegmentsCount = m_listYAxisSegments.Count - 1;
      if (iSegmentsCount < 0) return false;

      bool bSomethingChanged = false;
      // Sums the segments' relative heights as weights. Segments whose weight is zero or less are
      // not counted as non-empty, so no gap is reserved for them.
      double dTotalHeight = 0;
      int iNonEmptySegmentsCount = 0;
      for (int i = 0; i <= iSegmentsCount; i++)
      {
        double dHeight = m_listYAxisSegments[i].m_dHeight;
        dTotalHeight += dHeight;
        if (dHeight > 0)
          iNonEmptySegmentsCount++;
      }
      // The pixel height shared among the segments: the view height minus the top and bottom
      // margins, one gap between each pair of non-empty segments, and 2 pixels for the one-pixel
      // insets at the top and bottom. For example, 600 - 30 - 50 - (3 - 1) * 20 - 2 = 478.
      double m_dAvailableHeights = m_chart.m_iAvailableHeight - owner.m_iMarginTop - owner.m_iMarginBottom - (iNonEmptySegmentsCount - 1) * m_iSegmentsGap - 2;
      // The legend box margin arrays are indexed per segment, so they must have at least as many
      // entries as there are segments.
      if (owner.m_bAutoSpaceLegendBoxes)
      {
        for (int i = 0; i <= iSegmentsCount; i++)
        {
          m_dAvailableHeights -= m_chart.LegendBox.m_arMarginTop[i];
          m_dAvailableHeights -= m_chart.LegendBox.m_arMarginBottom[i];
        }
      }
      // Clamped so that a view too small for its margins and gaps gives zero-height segments
      // rather than negative ones.
      if (m_dAvailableHeights < 0) m_dAvailableHeights = 0;
      // The first segment starts one pixel below the top margin. This matches the 2 pixels
      // reserved above.
      int iTop = owner.m_iMarginTop + 1;
      int m_iHeight = 0;
      // Every segment but the last is sized here. The last one takes whatever height remains, so
      // rounding errors don't pile up into a gap above the bottom margin.
      for (int i = 0; i < iSegmentsCount; i++)
      {
        if (owner.m_bAutoSpaceLegendBoxes)
        {
          iTop += (int)m_chart.LegendBox.m_arMarginTop[i];
        }
        bSomethingChanged |= m_listYAxisSegments[i].m_Top != iTop;
        m_listYAxisSegments[i].m_Top = iTop;

        // Proportional share, rounded to the nearest pixel. With weights 1, 1 and 2 (total 4) and
        // 478 pixels, the first gets (int)(0.25 * 478 + 0.5) = 120.
        m_iHeight = (int)(m_listYAxisSegments[i].m_dHeight / dTotalHeight * m_dAvailableHeights + 0.5);
        bSomethingChanged |= m_listYAxisSegments[i].m_iClientSizeH != m_iHeight;
        m_listYAxisSegments[i].m_iClientSizeH = m_iHeight;
        // Only a segment with height adds its height and a gap to the running top. This matches
        // the non-empty count used for the gaps at the top of the method.
        if (0 < m_listYAxisSegments[i].m_iClientSizeH)
        {
          iTop += m_listYAxisSegments[i].m_iClientSizeH;
          iTop += m_iSegmentsGap;
        }
        if (owner.m_bAutoSpaceLegendBoxes)
        {
          iTop += (int)m_chart.LegendBox.m_arMarginBottom[i];
        }
      }
      if (owner.m_bAutoSpaceLegendBoxes)
      {
        iTop += (int)m_chart.LegendBox.m_arMarginTop[iSegmentsCount];
      }
      // Continuing the example, the segments start at 31 and 171, and the last starts at 311.
      bSomethingChanged |= m_listYAxisSegments[iSegmentsCount].m_Top != iTop;
      m_listYAxisSegments[iSegmentsCount].m_Top = iTop;
      // The last segment reaches down to one pixel above the bottom margin, but only if its Height
      // is positive. In the example, 600 - 50 - 311 - 1 = 238, which equals 478 - 120 - 120.
      m_iHeight = m_listYAxisSegments[iSegmentsCount].Height > 0 ? m_chart.m_iAvailableHeight - owner.m_iMarginBottom - iTop - 1 : 0;
      if (owner.m_bAutoSpaceLegendBoxes)
      {
        m_iHeight -= (int)m_chart.LegendBox.m_arMarginBottom[iSegmentsCount];
      }
      bSomethingChanged |= m_listYAxisSegments[iSegmentsCount].m_iClientSizeH != m_iHeight;
      m_listYAxisSegments[iSegmentsCount].m_iClientSizeH = m_iHeight;

      // Legend margins or a small view can push the remaining height below zero, so it is clamped
      // here. The change flag above was computed before this clamp.
      if (m_listYAxisSegments[iSegmentsCount].m_iClientSizeH < 0)
        m_listYAxisSegments[iSegmentsCount].m_iClientSizeH = 0;
      return bSomethingChanged;
    }
	}
}
