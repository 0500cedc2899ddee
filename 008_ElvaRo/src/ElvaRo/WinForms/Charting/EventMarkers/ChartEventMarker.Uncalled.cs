// ChartEventMarker: members that nothing in any part calls, on names declared nowhere, moved verbatim from ChartEventMarker.cs
// (HitRectangle: nothing calls it under any name; it reads m_hitCalculatorRectangle and ChartInternalTools.CalculateHitRectangle,
// declared nowhere). Kept out of the build; the README lists this file.
using System;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.EventMarkers
{
    public partial class ChartEventMarker
    {
        #region internal override CUIRect HitRectangle

        internal CUIRect HitRectangle
        {
            get
            {
                // One rectangle is created lazily and reused, so each call overwrites the same
                // instance instead of allocating a new one.
                if (m_hitCalculatorRectangle == null)
                    m_hitCalculatorRectangle = new CUIRect();

                if (m_symbol != null)
                    ChartInternalTools.CalculateHitRectangle(m_symbol, ref m_hitCalculatorRectangle);

                return m_hitCalculatorRectangle;
            }
        }

        #endregion
    }
}
