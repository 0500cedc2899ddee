// DrawRectListColorFilledGDI: the band fills (LightningChartBase:248/469 call it as
// rbkaz(rects, fills, 0, width, color, false)). RenderBorderedFill is in LanneRen_WPF_net40 (ten parameters).
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting
{
    partial class LightningChart
    {
        private void DrawRectListColorFilledGDI(List<RectangleRD> listRects, List<Fill> listFills, int angle, float borderWidth,
                                                 ColorRD borderColor, bool clip)
        {
            int nRects = listRects.Count;

            RectangleRD oldClip = m_rdGDI.GetClipRect();
            PointFloat ptfOffsetAll = new PointFloat(0.5f, 0.5f);

            for (int i = 0; i < nRects; i++)
            {
                RectangleRD rect = listRects[i];
                Fill fill = listFills[i];

                RenderBorderedFill(rect, ptfOffsetAll, fill, clip, oldClip, angle, BorderType.Inner, borderWidth, borderColor, borderColor);
            }
        }
    }
}
