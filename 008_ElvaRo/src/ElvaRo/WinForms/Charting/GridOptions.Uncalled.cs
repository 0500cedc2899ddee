// Uncalled members of GridOptions.cs, moved here verbatim (kept out of the build): nothing in any part calls them, and
// it runs on names no part declares (AxisImpSmith, InitAtOnce, InternalTools, m_srcList).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using System.Runtime.Serialization;

namespace ElvaRo.WinForms.Charting
{
    public partial class GridOptionsSmith : GridOptionsRound
    {
		internal List<GridLabel> internalGetGridlins(ElvaRo.WinForms.Charting.Axes.AxisSmith owner, GridlineLevel mode, RectangleRD innerRect)
		{
			// A temporary axis implementation is built only to collect labels for one gridline
			// level.
			AxisImpSmith impl = new AxisImpSmith(owner, 0.0);
			
            if (m_CustomGridVals != null)
            {
				impl.m_GridLabels = new GridLabel[m_CustomGridVals.Count];

                foreach (GridOptionsSmithExtraLine item in m_CustomGridVals)
                {
					// Custom gridline values are normalised through the owner axis before labels
					// are made from them.
					GridLabel newGL = new GridLabel(impl,mode,null,owner.NormImg(item.Value));
					
					impl.m_listToUpdate[InternalTools.ToIndex(mode)].Add(newGL);
					
					newGL.InitAtOnce();
					newGL.m_srcList = item;			
                }
            }
			else
			{
				impl.m_GridLabels = new GridLabel[0];
			}
			// Returns only the labels added for the requested level.
			return impl.m_listToUpdate[InternalTools.ToIndex(mode)];
		}

    }
}
