// ViewXY.ZoomAndValueCoords: a member that nothing in any part calls, on names declared nowhere, moved verbatim from ViewXY.ZoomAndValueCoords.cs (kept out of the build; the README lists this file).
// ChangeRenderingQuality overrides View2D's empty virtual, which nothing calls; it sets m_iNeedsRefreshingLevel / View2D.RefreshLevel, declared in no part and absent from 016.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{
    public partial class ViewXY : View2D
    {
        internal override void ChangeRenderingQuality()
        {
            base.ChangeRenderingQuality();
            // Set after the base call, because a quality change needs a full redraw and not only
            // axes.
            m_iNeedsRefreshingLevel = View2D.RefreshLevel.Full;
        }

    }
}
