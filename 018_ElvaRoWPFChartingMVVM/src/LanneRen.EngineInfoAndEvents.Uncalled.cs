// Out of the build: first-commit method bodies of LanneRen.EngineInfoAndEvents.cs replaced by 016's (method-level join), kept verbatim.
// Each is a rewrite on members declared nowhere; the built method of the same name takes 016's body.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using ElvaRo.Licensing;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using PointD = ElvaRo.RenderingDefinitions.PointFloat;
using Point3D = ElvaRo.RenderingDefinitions.Point3DFloat;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System.Xml.Serialization;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.Views;
using System.Windows.Media.TextFormatting;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart
	{
			// BuildYAxisTickLocations (first commit)
        private PointFloat[] BuildYAxisTickLocations(RenderingContext renderingContext, AxisY ay, int iX, out float top, out float height, out int[] tickCategories2)
        {
            ay.GetGraphSegmentTopAndHeight(out top, out height);
            PointFloat[] retVal = null;
            int idOfMajorGrid = renderingContext.m_renderingParameters.GetGridNumber();
            tickCategories2 = null;
            int drawLabelLimit = 0;
            double[] tickValuesToUse = null;
            bool[] majorFlags = null;
            double[] dereks = null;
            int[] ticksCategories = null;
            double zlevel = 0;
            bool bMinorsDrawn = false;

            if (ay.m_bCustomTicksEnabled)
            {
                tickValuesToUse = ay.GetCustomTicks(ref majorFlags, ref dereks, ref ticksCategories, false, true, ref zlevel);
            }
            else
            {
                string labelFormat = "";
                string labelPrefix = "";
                string labelUnits = "";
                tickValuesToUse = ay.GetTickLocations(height, ref labelFormat, ref labelPrefix, ref labelUnits, amxcp);
            }
            bool bDrawMinorTicks = ((ay.m_minorGrid != null && ay.m_minorGrid.m_bVisible) || (ay.m_minorTickStyle != null && ay.m_minorTickStyle.m_bVisible)) && !ay.m_bCustomTicksEnabled && ay.m_minorTickPositions != null;
            if (tickValuesToUse != null && tickValuesToUse.Length > 0)
            {
                // The point array has two slots for the axis line, two per major tick and one per
                // minor position. For example, 5 ticks and 8 minor positions give 10 + 2 + 8 = 20
                // points.
                retVal = new PointFloat[tickValuesToUse.Length * 2 + 2 + (ay.m_minorTickPositions != null ? ay.m_minorTickPositions.Length : 0)];

                // This is half the major tick length with a floor of 1, so a major tick always
                // spans at least 2 pixels around iX. For example, a length of 1 gives 0, which is
                // raised to 1.
                int dellen = ay.m_majorTickStyle.m_iLineLength / 2;
                if (dellen < 1)
                {
                    dellen = 1;
                }

                if (ay.m_bCustomTicksEnabled)
                {
                    tickCategories2 = new int[retVal.Length];
                }
                else
                {
                    // Without custom ticks the category array has a single entry for all segments
                    // instead of one entry per point.
                    tickCategories2 = new[] { idOfMajorGrid };
                }

                // Vertical line
                if (ay.m_bCustomTicksEnabled)
                {
                    // The first two points are always the vertical axis line at iX, from top to
                    // top + height, and tick pairs follow after them.
                    tickCategories2[drawLabelLimit] = idOfMajorGrid;
                }
                retVal[drawLabelLimit].X = iX;
                retVal[drawLabelLimit++].Y = top;
                if (ay.m_bCustomTicksEnabled)
                {
                    tickCategories2[drawLabelLimit] = idOfMajorGrid;
                }
                retVal[drawLabelLimit].X = iX;
                retVal[drawLabelLimit++].Y = top + height;

                // Setting the flag here records that the axis line has already been emitted, so
                // neither the minor tick block nor the final fallback adds it a second time.
                bMinorsDrawn = true;
                for (int i = 0; i < tickValuesToUse.Length; i++)
                {
                    retVal[drawLabelLimit].X = iX - dellen;
                    // The tick Y is rounded to a whole pixel, and the right end copies it, so each
                    // major tick is a horizontal segment.
                    retVal[drawLabelLimit].Y = MathRoutines.RoundToInt(ay.ConvertValueToUnitYLocation(tickValuesToUse[i], top, height));
                    drawLabelLimit++;
                    retVal[drawLabelLimit].X = iX + dellen;
                    retVal[drawLabelLimit].Y = retVal[drawLabelLimit - 1].Y;
                    drawLabelLimit++;
                    if (ay.m_bCustomTicksEnabled && ticksCategories != null && tickValuesToUse.Length * 2 == ticksCategories.Length)
                    {
                        tickCategories2[2 + i * 2] = ticksCategories[i * 2];
                        tickCategories2[2 + i * 2 + 1] = ticksCategories[i * 2 + 1];
                    }
                }
            }
            else
            {
                // With no tick values there is room only for the axis line and the minor
                // positions.
                retVal = new PointFloat[2 + (ay.m_minorTickPositions != null ? ay.m_minorTickPositions.Length : 0)];
                if (ay.m_bCustomTicksEnabled)
                {
                    tickCategories2 = new int[retVal.Length];
                }
                else
                {
                    tickCategories2 = new[] { idOfMajorGrid };
                }
            }

            if (bDrawMinorTicks)
            {
                if (!bMinorsDrawn)
                {
                    // Vertical line
                    if (ay.m_bCustomTicksEnabled)
                    {
                        tickCategories2[drawLabelLimit] = idOfMajorGrid;
                    }
                    retVal[drawLabelLimit].X = iX;
                    retVal[drawLabelLimit++].Y = top;
                    if (ay.m_bCustomTicksEnabled)
                    {
                        tickCategories2[drawLabelLimit] = idOfMajorGrid;
                    }
                    retVal[drawLabelLimit].X = iX;
                    retVal[drawLabelLimit++].Y = top + height;
                    bMinorsDrawn = true;
                }
                int minorLeft = iX - ay.m_minorTickStyle.m_iLineLength / 2;
                int minorRight = iX + ay.m_minorTickStyle.m_iLineLength / 2;
                // Minor positions come in pairs: the even entry gives the Y of the left end and
                // the odd entry gives the Y of the right end.
                for (int i = 0; i < ay.m_minorTickPositions.Length / 2; i++)
                {
                    retVal[drawLabelLimit].X = minorLeft;
                    retVal[drawLabelLimit].Y = ay.m_minorTickPositions[i * 2].Y;
                    if (ay.m_bCustomTicksEnabled)
                    {
                        tickCategories2[2 + drawLabelLimit] = idOfMajorGrid;
                    }
                    drawLabelLimit++;
                    retVal[drawLabelLimit].X = minorRight;
                    retVal[drawLabelLimit].Y = ay.m_minorTickPositions[i * 2 + 1].Y;
                    if (ay.m_bCustomTicksEnabled)
                    {
                        tickCategories2[2 + drawLabelLimit] = idOfMajorGrid;
                    }
                    drawLabelLimit++;
                }
            }
            // Ensure that vertical line is drawn, even if other features are off.
            if (!bMinorsDrawn)
            {
                // Vertical line
                if (ay.m_bCustomTicksEnabled)
                {
                    tickCategories2[drawLabelLimit] = idOfMajorGrid;
                }
                retVal[drawLabelLimit].X = iX;
                retVal[drawLabelLimit++].Y = top;
                if (ay.m_bCustomTicksEnabled)
                {
                    tickCategories2[drawLabelLimit] = idOfMajorGrid;
                }
                retVal[drawLabelLimit].X = iX;
                retVal[drawLabelLimit++].Y = top + height;
                bMinorsDrawn = true;
            }
            return retVal;
        }
}
}
