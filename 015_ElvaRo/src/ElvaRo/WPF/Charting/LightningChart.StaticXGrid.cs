// DrawStaticXGridMinor/DrawStaticXGridMajor, the triggering axis' static X grids (LightningChart.SmithAndViewXY:477/479/565/567 call
// rbjwn/rbjwo). Names: Triggering's cached grid draw data rblgv/rblgw (minor, then major), LightningChart.GridLinePoints GenerateDashedGridLinesData makes
// grid lines from tick coords (RD points), AxisX.m_segments, client width rbixd.
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;

namespace ElvaRo.WPF.Charting
{
    partial class LightningChart
    {
        /// <summary>
        /// Fixed minor grid for triggered display, spread evenly across the plot width regardless
        /// of axis values. The draw data is built once and cached. It is not rebuilt here when
        /// margins, size or div counts change, so something else must null it for those changes to
        /// show.
        /// </summary>
        private void DrawStaticXGridMinor(AxisX axisX)
        {
            if (axisX.m_triggering.rblgv == null)
            {
                // Lines = major divs × minor divs + 1, so both outer edges get a line. Example: 10
                // × 5 + 1 = 51 lines. Fewer than 2 lines leave no step to divide by.
                int minorDivs = (int)(axisX.m_triggering.m_staticXGridMajorOptions.m_uiDivCount * axisX.m_triggering.m_staticXGridMinorOptions.m_uiDivCount) + 1;
                if (minorDivs<2)
                {
                    return;
                }
                int pointCount = minorDivs * 2;
                PointFloat[] points = new PointFloat[pointCount];

                float iXPos = m_viewXY.m_iMarginLeft;
                float xCoordUn;
                float stepWidth = (float)(rbixd - m_viewXY.m_iMarginRight - m_viewXY.m_iMarginLeft) / (float)(minorDivs - 1);
                for (int i = 0; i < pointCount; i += 2)
                {
                    // Each line uses a pair of points sharing one X, so i/2 is the line index. i *
                    // stepWidth / 2 is therefore line index × step.
                    xCoordUn = iXPos + i * stepWidth / 2f;
                    points[i].X = xCoordUn;
                    points[i + 1].X = xCoordUn;
                }

                m_rd.MakeLineDrawData(global::ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref axisX.m_triggering.rblgv,
                    GenerateDashedGridLinesData(points.ToRenderingType(), true, axisX.m_triggering.m_staticXGridMinorOptions),
                    true, 1.0f, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None,
                    axisX.m_triggering.m_staticXGridMinorOptions.m_color.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false);
            }

            bool applyStencil = false;
            // Visible ranges are written into the stencil so the minor grid shows only inside
            // them. The stencil is cleared afterwards, and only if it was set, so later drawing is
            // unaffected.
            if (axisX.m_segments.ListVisibleRangePage0 != null && 0 < axisX.m_segments.ListVisibleRangePage0.Count)
            {
              applyStencil = true;
              foreach (AxisRange range in axisX.m_segments.ListVisibleRangePage0)
              {
                  global::ElvaRo.RenderingEngine.DrawData ddStencilMask = m_rd.MakeRectangleRotatedDrawData(range.DrawRectangle, 0, global::ElvaRo.RenderingDefinitions.ColorRD.White);
                  m_rd.DrawDataAsStencil(ddStencilMask);
                  global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref ddStencilMask);
              }
            }

            m_rd.DrawWithDrawData(axisX.m_triggering.rblgv);
            
            if (applyStencil)
            {
                m_rd.DisableStencil();
            }
        }

        /// <summary>
        /// Fixed major grid built and cached like the minor grid, with div count + 1 lines across
        /// the plot. Example: 10 divisions give 11 lines. Unlike the minor grid, no stencil is
        /// applied.
        /// </summary>
        private void DrawStaticXGridMajor(AxisX axisX)
        {
            if (axisX.m_triggering.rblgw == null)
            {
                int majorDivs = (int)axisX.m_triggering.m_staticXGridMajorOptions.m_uiDivCount + 1;
                if (majorDivs < 2)
                {
                    return;
                }
                int pointCount = majorDivs * 2;
                PointFloat[] points = new PointFloat[pointCount];

                float iXPos = m_viewXY.m_iMarginLeft;
                float xCoordUn;
                float stepWidth = (float)(rbixd - m_viewXY.m_iMarginRight - m_viewXY.m_iMarginLeft) / (float)(majorDivs - 1);
                for (int i = 0; i < pointCount; i += 2)
                {
                    xCoordUn = iXPos + i * stepWidth / 2f;
                    points[i].X = xCoordUn;
                    points[i + 1].X = xCoordUn;
                }

                m_rd.MakeLineDrawData(global::ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref axisX.m_triggering.rblgw,
                    GenerateDashedGridLinesData(points.ToRenderingType(), true, axisX.m_triggering.m_staticXGridMajorOptions),
                    true, 1.0f, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None,
                    axisX.m_triggering.m_staticXGridMajorOptions.m_color.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false);
            }
            m_rd.DrawWithDrawData(axisX.m_triggering.rblgw);
        }

        // The GDI pass' static X grids, empty (LanneRenNET:849/853/914/918 call them).
        private void DrawStaticXGridMajorGDI(AxisX axisX)
        {
        }

        private void DrawStaticXGridMinorGDI(AxisX axisX)
        {
        }
    }
}
