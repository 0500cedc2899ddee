using System;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WinForms.Charting {
	public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, IDisposable	{

        // DrawRect (the first commit's ibivo at its 29 call sites, 12 arguments): body joined from 016 at method level — 016 draws the same rotated,
        // bordered fill with DrawRectFillRotatedBordered on the engine and DrawRectFillRotatedBorderedGDI on the GDI device (both joined in
        // LightningChart.Joined.cs); bUseGDI picks the device as the first-commit body did. The first-commit body (on DrawRectImpl, DrawBitmapInRect,
        // FillStyleBitmap, RenderBitmapLayout, declared nowhere) is in LanneRen.24.Uncalled.cs; its bEnableAA only chose pixel snapping there.
        internal void DrawRect(RectangleRD rectRelative, RenderingDefinitions.PointFloat anchorPointRelative, Fill fill, bool useClip, RectangleRD rectClip, double rotateDegrees, BorderType borderType, float lineWidthDIP, ColorRD clLine, ColorRD clBorder, bool bEnableAA, bool bUseGDI = false)
        {
            if (bUseGDI)
            {
                if (lmtlq == null)
                    return;
                DrawRectFillRotatedBorderedGDI(rectRelative, anchorPointRelative, fill, useClip, rectClip, rotateDegrees, borderType.ToBorderKind(), lineWidthDIP, clLine, clBorder);
            }
            else
            {
                DrawRectFillRotatedBordered(rectRelative, anchorPointRelative, fill, useClip, rectClip, rotateDegrees, borderType, lineWidthDIP, clLine, clBorder, false);
            }
        }
	}
}
