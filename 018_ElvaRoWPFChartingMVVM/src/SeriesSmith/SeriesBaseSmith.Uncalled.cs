// Out of the build: first-commit method bodies of SeriesBaseSmith.cs replaced by 016's (method-level join), kept verbatim.
// Each is a rewrite on members declared nowhere; the built method of the same name takes 016's body.
using System;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ns = ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using ns2 = ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.SeriesRound;
using System.ComponentModel;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;

namespace ElvaRo.WPF.ChartingMVVM.SeriesSmith
{
	public abstract partial class SeriesBaseSmith
	{
			// updateValue (first commit)
        internal override void updateValue(double value2DUNDAngle = 0)
        {
            #region Requirement verification
            // Without an axis or styles nothing can be projected or drawn, so the earlier render
            // data is kept as it is.
            if (m_axisSmith == null || m_lineStyle == null || m_pointStyle == null || m_title == null)
                return;
            #endregion
            float highlightSubtractor = 0;
            // A highlighted series draws its line two units wider.
            if (IsHighlighted())
                highlightSubtractor = 2;
            // Previous render objects are freed first, so each pass replaces them instead of
            // adding to them.
            Util.Free(ref m_PrivvaPolarFill);
            Util.Free(ref m_PrivaLine);
            Util.Free(ref m_PrivaPolar);
            int count = m_iPointCount;
            PointFloat[] points = null;

            points = new PointFloat[count];
            int i;
            float xAverage = 0;
            float yAverage = 0;
            // The cache is reallocated only when the point count changes; cursor tracking reads it
            // by index up to m_iPointCount.
            if (m_PreCalculatedPF == null || m_PreCalculatedPF.Length != m_iPointCount)
                m_PreCalculatedPF = new PointFloat[m_iPointCount];
            for (i = 0; i < count; i++)
            {
                SmithSeriesPoint point = m_aPoints[i];
                // Each complex value is projected to screen coordinates once, and the result is
                // cached in m_PreCalculatedPF for hit testing.
                m_axisSmith.ValueToCoord(point.RealValue, point.ImgValue, out points[i].X, out points[i].Y, false);
                m_PreCalculatedPF[i].X = points[i].X;
                m_PreCalculatedPF[i].Y = points[i].Y;

            }

            if (m_title.m_bVisible)
                m_PrivPolarTitlePoint = new PointFloat(xAverage / m_iPointCount, yAverage / m_iPointCount);
            if (m_bLineVisible)
                m_PrivaLine = m_chart.m_rd.DrawLineData(points, false, (float)m_lineStyle.m_dWidth + highlightSubtractor, m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale, m_lineStyle.m_enumAntiAliasing, m_lineStyle.PrivnColor.PrivToArgb(), m_lineStyle.PrivnBackColor, true, false);
            if (m_bPointsVisible)
            {
                if (m_pointStyle.m_enumShape == Shape.Bitmap)
                {
                    // A bitmap is added to the cache when no handle is set yet (negative) and also
                    // when the existing key is reported valid.
                    if (m_pointStyle.PrivnBitmapServerHandle < 0 || m_chart.m_rd.IsBitmapKeyValid(m_pointStyle.PrivnBitmapServerHandle))
                    {
                        m_pointStyle.PrivnBitmapServerHandle = m_chart.m_rd.AddBitmapToCache(m_pointStyle.PrivBitmap, m_pointStyle.m_iBitmapAlphaLevel);
                    }
                }
                if (IsHighlighted())
                {
                    ColorRD colorTemp;
                    if (m_mouseHighlight == Highlight.Blink)
                    {
                        // Each redraw of a blinking series advances the chart's blink counter and
                        // takes the current blink colour.
                        m_chart.PrivnBlinkCounter++;
                        colorTemp = m_chart.PrivnBlinkColor;
                    }
                    else
                        colorTemp = DefaultColors.Yellow.PrivToARGBColor();

                    // The highlight marker is two units larger in each direction and blends its
                    // fill colours 50% toward the highlight colour; the border colour is left
                    // unmixed.
                    PenStyleRD pointHighlight = new PenStyleRD(m_pointStyle.m_enumShape, (float)(m_pointStyle.m_dWidth + 2), (float)(m_pointStyle.m_dHeight + 2),
                        m_pointStyle.m_color.PrivnMixColorsByPerc(colorTemp, 50).PrivToArgb(),
                        m_pointStyle.m_colorFillSecondary.PrivnMixColorsByPerc(colorTemp, 50).PrivToArgb(),
                        m_pointStyle.m_colorLineSeparator.PrivnMixColorsByPerc(colorTemp, 50).PrivToArgb(), m_pointStyle.m_colorBorder.PrivToArgb(),
                        (float)m_pointStyle.m_dBorderWidth, (float)m_pointStyle.m_dAngle, (float)m_pointStyle.m_dBodyThickness);
                    pointHighlight.m_enumGradientFill = (PenStyleGradientModeRD)m_pointStyle.m_enumGradientFill;
                    pointHighlight.m_enumLinearGradientDirection = (EdgeRD)m_pointStyle.m_enumLinearGradientDirection;
                    pointHighlight.m_keyBitmapHandle = m_pointStyle.PrivnBitmapServerHandle;
                    pointHighlight.m_colorFillGradientTarget = m_pointStyle.m_colorGradientTarget.PrivnMixColorsByPerc(colorTemp, 50).PrivToArgb();
                    m_chart.m_rd.DrawPointData(ref m_PrivaPolar, points, pointHighlight, !m_bUserInteraction, false, null, PointColoringTarget.Off);
                }
                else
                {
                    m_chart.m_rd.DrawPointData(ref m_PrivaPolar, points, m_pointStyle.PrivToRD(), !m_bUserInteraction, false, null, PointColoringTarget.Off);
                }

            }
            // Clearing this flag marks the bounds as up to date with the points just projected.
            m_PrivetUpdatePolarBounds = false;
        }
}
}
