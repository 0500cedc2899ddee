// Out of the build: first-commit members of ViewXY.CoordinateConversion.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Threading.Tasks;
using System.Linq;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using System.Security;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	public partial class ViewXY
	{
        /// <summary>
        /// Fills pixels for an intensity grid of nCountY by nCountX values. Rows are processed in
        /// parallel by the delegates held on the state objects.
        /// </summary>
        internal void anape(ref taskb[][] pixels, IntensitySeriesBase intensitySeries, bool isHorizontal, bool isRightOriented, IntensityGridValuesDataOrder dataOrder, int segmentIndex, IntensityPoint[,] points, float top, float height, double leftEdge, double rightEdge, AxisX axisX, AxisY axisY, int nCountY, int nCountX)
        {
            // The shared state is filled before the null check so the row delegates all see the
            // same values.
            luxvs rowState = new luxvs();
            rowState.amuuf = nCountX;
            rowState.amuuz = points;
            rowState.amyjl = leftEdge;
            rowState.amuue = nCountY;
            rowState.anasd = isHorizontal;
            rowState.anase = intensitySeries;
            rowState.amuun = isRightOriented;
            rowState.anasg = axisX;
            rowState.amtlc = this;
            rowState.anash = top;
            rowState.anasi = axisY;
            rowState.anasj = height;

            // With no points or a null amtbt, pixels is set to null, not left as it was.
            if (points == null || m_chart == null)
            {
                pixels = null;
                return;
            }

            // The outer array is reused only when it has exactly nCountY rows and the first row
            // has nCountX entries. A new outer array holds null rows until the row delegates fill
            // them.
            if (pixels == null || pixels.Length != nCountY || pixels[0].Length != nCountX)
            {
                pixels = new taskb[nCountY][];
            }
            rowState.anasb = pixels;

            rowState.amyjn = 0;
            rowState.anasc = 0;

            rowState.anasf = ColorRD.White.ToArgb();

            if (axisX.m_scaleType == ScaleType.Linear && axisY.m_scaleType == ScaleType.Linear)
            {
                luxvt linearState = new luxvt();
                linearState.amtlg = rowState;

                if (rightEdge - rowState.amyjl != 0)
                {
                    rowState.amyjn = (m_chart.m_iClientSizeW - 1 - m_iMarginLeft - m_iMarginRight) / (rightEdge - rowState.amyjl);
                }

                if (axisY.m_dMaximum - axisY.m_dMinimum != 0)
                {
                    // Here the Y scale divides by min minus max, so it is negative. The other
                    // paths use max minus min.
                    rowState.anasc = (height - 1) / (axisY.m_dMinimum - axisY.m_dMaximum);
                }

                float startPointX = m_iMarginLeft;
                float endPointX = m_chart.m_iClientSizeW - m_iMarginRight;
                // For segment 0, when anfig and anfic are set, the X start, end, scale and left
                // value are taken from them, not from the margins.
                if (segmentIndex == 0 && axisX.m_activeAxisRange != null && axisX.m_drawingSettings != null) // First segment
                {
                    startPointX = (int)axisX.m_activeAxisRange.DrawRectangle.Left;
                    endPointX = (int)axisX.m_activeAxisRange.DrawRectangle.Right;

                    rowState.amyjn = axisX.m_drawingSettings.amznp.amznz;
                    rowState.amyjl = axisX.m_activeAxisRange.Minimum;
                }
                linearState.anasp = startPointX;
                // Both the start and the scale are negated for a reversed X axis, so columns run
                // right to left.
                linearState.anass = LightningChart.amxbz;
                //if origin of X is Right, switch around sides and invert scaling
                if (axisX.m_bReversed)
                {
                    linearState.anasp = endPointX;
                    rowState.amyjn = -rowState.amyjn;
                    linearState.anass = -linearState.anass;
                }
                linearState.anasq = top + height - 1;
                if (axisY.m_bReversed)
                {
                    linearState.anasq = top;
                    rowState.anasc = -rowState.anasc;
                }
                linearState.anasr = axisY.m_dMinimum;

                // Loop Y
                Parallel.For(0, nCountY, tasei.amsvv, linearState.anast);
                // The all-linear case is finished in one parallel pass and returns here. The other
                // cases below run an X pass and then a Y pass.
                return;
            } // END --> ALL LINEAR COORDS

            if (axisX.m_scaleType == ScaleType.Logarithmic)
            {
                luxvu logState = new luxvu();
                logState.amtli = rowState;
                // The log X span is measured in anezd units. anasv holds the usable pixel width
                // with the last pixel removed.
                logState.anasu = axisX.LogClamp(rowState.amyjl);
                double dbRightEdgeLog = axisX.LogClamp(rightEdge);
                logState.anasw = dbRightEdgeLog - logState.anasu;
                logState.anasv = m_chart.m_iClientSizeW - 1 - m_iMarginLeft - m_iMarginRight;

                if (axisX.m_bReversed)
                {
                    luxvv reversedState = new luxvv();
                    reversedState.amtll = logState;
                    reversedState.anasy = m_chart.m_iClientSizeW - m_iMarginRight;
                    Parallel.For(0, nCountY, tasei.amsvv, reversedState.anasz);
                }
                else // Left orientation
                {
                    Parallel.For(0, nCountY, tasei.amsvv, logState.anasx);
                }
            }
            else // X - ANY SCALE, Y - LOGARITHMIC SCALE
            {
                luxvw mixedState = new luxvw();
                mixedState.amtln = rowState;

                if (rightEdge - rowState.amyjl != 0)
                {
                    rowState.amyjn = (m_chart.m_iClientSizeW - 1 - m_iMarginLeft - m_iMarginRight) / (rightEdge - rowState.amyjl);
                }
                if (axisY.m_dMaximum - axisY.m_dMinimum != 0)
                {
                    rowState.anasc = (height - 1) / (axisY.m_dMaximum - axisY.m_dMinimum);
                }
                // anasy holds the right pixel edge used by the reversed row pass. For segment 0 it
                // comes from anfig.
                mixedState.anasy = m_chart.m_iClientSizeW - m_iMarginRight;
                if (segmentIndex == 0 && axisX.m_activeAxisRange != null && axisX.m_drawingSettings != null) // First segment
                {
                    mixedState.anasy = axisX.m_activeAxisRange.DrawRectangle.Right;

                    rowState.amyjn = axisX.m_drawingSettings.amznp.amznz;
                    rowState.amyjl = axisX.m_activeAxisRange.Minimum;
                }
                if (axisX.m_bReversed) // Right orientation
                {
                    Parallel.For(0, nCountY, tasei.amsvv, mixedState.anata);
                }
                else // Left orientation
                {
                    Parallel.For(0, nCountY, tasei.amsvv, rowState.anask);
                }
            }

            // The Y pass recomputes a positive scale, overwriting the value from the X setup.
            if (axisY.m_scaleType == ScaleType.Linear)
            {
                if (axisY.m_dMaximum - axisY.m_dMinimum != 0)
                {
                    rowState.anasc = (height - 1) / (axisY.m_dMaximum - axisY.m_dMinimum);
                }

                if (axisY.m_bReversed)
                {
                    Parallel.For(0, nCountY, tasei.amsvv, rowState.anasl);
                }
                else
                {
                    Parallel.For(0, nCountY, tasei.amsvv, rowState.anasm);
                }
            }
            else // Logarithmic Y
            {
                if (axisY.m_bReversed)
                {
                    Parallel.For(0, nCountY, tasei.amsvv, rowState.anasn);
                }
                else
                {
                    Parallel.For(0, nCountY, tasei.amsvv, rowState.anaso);
                }
            }
        }
	}
}
