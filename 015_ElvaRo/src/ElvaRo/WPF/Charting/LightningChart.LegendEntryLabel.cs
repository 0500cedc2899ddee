using ElvaRo.RenderingEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using ElvaRo.RenderingDefinitions;
using System.Windows.Media.Animation;
using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.ViewRound;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Series3D;
using System.Windows.Threading;
using System.Windows.Resources;


namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Places the text of entry index in its column and row cell, shifted back by the scroll
        /// offsets. When the legend area clips the text, the text is shortened to the visible
        /// width. A null or empty text leaves truncated false and adds no label.
        /// </summary>
        private void AddLegendEntryLabel(LegendBoxBase legend, int x, int y, int column, int row, int columnWidth, int rowHeight, int offsetX, int offsetY, int margin, global::ElvaRo.RenderingDefinitions.SharedFont font, ElvaRo.RenderingDefinitions.ColorRD textColor, List<global::ElvaRo.RenderingDefinitions.TextWithDimensions> entries, int index, out bool truncated, List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> textLabels)
        {
            truncated = false;

            if (entries[index].m_strText == null)
            {
                return;
            }

            string sText = entries[index].m_strText ?? "";
            if (string.IsNullOrEmpty(sText))
            {
                return;
            }

            int labelX = x + margin + column * columnWidth - offsetX;
            int labelY = y + margin + row * rowHeight - offsetY;

            RectangleRD r = rbjbe(sText, font);
            RectangleRD newRect = new ElvaRo.RenderingDefinitions.RectangleRD(labelX, labelY, r.Width, r.Height);
            if (ClipToLegendContent(legend, ref newRect, false))
            {
                // Text is shortened only when clipping made it narrower; clipping of height alone
                // leaves the text as it is.
                if (newRect.Width < r.Width)
                {
                    TruncateTextToFit(ref sText, font, rbjbe, ref newRect, labelX);
                }
                textLabels.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(legend, null, sText, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), font, textColor, global::ElvaRo.RenderingDefinitions.Alignment.Far, global::ElvaRo.RenderingDefinitions.Alignment.Far, 0.0, ref entries[index].m_rectTextMeasured));
            }
        }

    }
}
