// GridOptionsSmith: a member that nothing calls: GenerateGridlines moved verbatim from GridOptionsSmith.cs.
// No file in any part calls it, and GridLineItem/GridSmith/AxisYInternal/CC are declared in no part. Kept out of the build
// (exclude.txt); the README names it as an uncalled member on names no part declares.
using System;
using System.Collections.Generic;

using ElvaRo.WPF.Charting.Axes;

namespace ElvaRo.WPF.Charting
{
	public partial class GridOptionsSmith
	{
        /// <summary>
        /// Returns list of gridlines for this class of gridoptions
        /// </summary>
        internal List<GridLineItem> GenerateGridlines(AxisSmith xaxis, AxisYInternal yaxis, ElvaRo.RenderingDefinitions.RectangleRD viewRect)
        {
            // A fresh grid container is built on every call, so the returned list never
            // accumulates lines from earlier calls.
            var g = new GridSmith(xaxis, 0);
            if (m_CustomGridVals != null)
            {
                // Grids is sized to the custom line count but left unfilled; the lines are added
                // to GridsByAxes for the y axis instead.
                g.Grids = new GridLineItem[m_CustomGridVals.Count];
                foreach (var extraLine in m_CustomGridVals)
                {
                    // The user value is mapped through the X axis, so a value outside the axis
                    // range or NaN passes straight into the line.
                    var line = new GridLineItem(g, yaxis, null, xaxis.NormImg(extraLine.Value));
                    g.GridsByAxes[CC.GetIndex(yaxis)].Add(line);
                    // The extra line is attached after Initialize, so Initialize cannot see it.
                    line.Initialize();
                    line.ExtraLine = extraLine;
                }
            }
            else
                g.Grids = new GridLineItem[0];

            // Returns only the y-axis bucket; with no custom lines this is whatever GridSmith
            // created for that axis.
            return g.GridsByAxes[CC.GetIndex(yaxis)];
        }
	}
}
