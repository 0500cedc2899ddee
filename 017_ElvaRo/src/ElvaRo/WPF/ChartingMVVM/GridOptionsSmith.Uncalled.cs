// Out of the build: an uncalled first-commit member of GridOptionsSmith.cs, kept verbatim. GetGridLines has no caller in
// 017/018 and is written on AxisIndicator, Subgrid and DrawingPass, declared in no part.
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM
{
    public partial class GridOptionsSmith
    {
        /// <summary>
        /// Builds a new Subgrid on every call and adds one indicator per custom line for the given
        /// drawing pass. Each indicator is positioned at cOwner.NormImg of the line value.
        /// </summary>
        internal List<AxisIndicator> GetGridLines(AxisSmith cOwner, DrawingPass enOutput, ElvaRo.RenderingDefinitions.RectangleRD rOutput)
        {

            Subgrid subgrid = new Subgrid(cOwner, 0.0);

            if (m_CustomGridVals != null)
            {
                subgrid.m_indicators = new AxisIndicator[m_CustomGridVals.Count];
                foreach (GridOptionsSmithExtraLine oVal in m_CustomGridVals)
                {

                    AxisIndicator ind = new AxisIndicator(subgrid, enOutput, null, cOwner.NormImg(oVal.Value));
                    subgrid.m_oIndicatorList[(uint)enOutput].Add(ind);
                    ind.Repaint();

                    // The indicator keeps its source line so later drawing can reach that line's
                    // settings.
                    ind.m_oOption = oVal;

                }
            }
            else
            {
                subgrid.m_indicators = new AxisIndicator[0];
            }

     

            return subgrid.m_oIndicatorList[(uint)enOutput];
        }
    }
}
