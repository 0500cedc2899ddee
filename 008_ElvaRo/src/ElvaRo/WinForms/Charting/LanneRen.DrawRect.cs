/*
 * Chooses between two drawing routines for a rotated, bordered, filled rectangle. The GDI route
 * needs lmtlq to be set and converts the border type first, while the other route passes the
 * caller's arguments straight through.
 */
using System;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WinForms.Charting {
	public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, IDisposable	{

        // DrawRect (ibivo, 12 arguments): draws the rotated, bordered fill with DrawRectFillRotatedBordered on the engine and
        // DrawRectFillRotatedBorderedGDI on the GDI device (both in LightningChart.XYAndMapRendering.cs); bUseGDI picks the device.
        internal void DrawRect(RectangleRD rectRelative, RenderingDefinitions.PointFloat anchorPointRelative, Fill fill, bool useClip, RectangleRD rectClip, double rotateDegrees, BorderType borderType, float lineWidthDIP, ColorRD clLine, ColorRD clBorder, bool bEnableAA, bool bUseGDI = false)
        {
            // bUseGDI defaults to false, so callers that omit it take the else branch.
            if (bUseGDI)
            {
                // With lmtlq null the GDI request draws nothing and returns quietly, without
                // throwing.
                if (lmtlq == null)
                    return;
                // The GDI routine takes the border kind from ToBorderKind rather than the
                // BorderType itself.
                DrawRectFillRotatedBorderedGDI(rectRelative, anchorPointRelative, fill, useClip, rectClip, rotateDegrees, borderType.ToBorderKind(), lineWidthDIP, clLine, clBorder);
            }
            else
            {
                // The final argument here is fixed to false, whatever the caller passed.
                DrawRectFillRotatedBordered(rectRelative, anchorPointRelative, fill, useClip, rectClip, rotateDegrees, borderType, lineWidthDIP, clLine, clBorder, false);
            }
        }
	}
}
