// LightningChart.RectListGDI: joined from 016_ElvaRo/src/WPF/BindableCharting/LanneRen.28.cs (the 016_ElvaRo flavour's
// DrawRectListColorFilledGDI, which 016 LanneRen.28:291/439 call for the band fills where 015 LightningChartBase:248/469 call
// rbkaz(rects, fills, 0, width, color, false)); 015 holds no copy. 016 DrawRectFillRotatedBorderedGDI = 015 RenderBorderedFill
// (LanneRen_WPF_net40, same ten parameters).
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
