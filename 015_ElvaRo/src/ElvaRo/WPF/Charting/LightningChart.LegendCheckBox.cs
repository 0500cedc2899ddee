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
        /// Draws an entry's visibility checkbox, ticked from the item's visibility. It also stores
        /// the box's pixel rectangle on the item's legend entry, and stores an empty rectangle when
        /// the box is clipped out, so no old rectangle stays in place.
        /// </summary>
        private void DrawLegendCheckBox(object item, int x, int y, int rowIndex, LegendBoxBase legend)
        {
            if (legend.m_bShowCheckboxes)
            {
                bool isChecked = false;

                int checkX = x;
                int checkY = y;


                ElvaRo.RenderingDefinitions.RectangleRD checkRect = new ElvaRo.RenderingDefinitions.RectangleRD(checkX, checkY, legend.m_iCheckBoxSize, legend.m_iCheckBoxSize);
                if (ClipToLegendContent(legend, ref checkRect, false))
                {
                    if (item is ElvaRo.WPF.Charting.Series3D.SeriesBase3D)
                    {
                        // The stored rectangle is snapped to whole pixels.
                        isChecked = (item as ElvaRo.WPF.Charting.Series3D.SeriesBase3D).m_bVisible;
                        (item as ElvaRo.WPF.Charting.Series3D.SeriesBase3D).m_legendBoxObject.m_rectLegendCheckBox = new ElvaRo.RenderingDefinitions.RectangleRD((int)checkRect.X, (int)checkRect.Y, (int)checkRect.Width, (int)checkRect.Height);
                    }
                    else if (item is ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY)
                    {
                        isChecked = (item as ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY).m_bVisible;
                        (item as ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY).m_legendBoxObject.m_rectLegendCheckBox = new ElvaRo.RenderingDefinitions.RectangleRD((int)checkRect.X, (int)checkRect.Y, (int)checkRect.Width, (int)checkRect.Height);
                    }
                    else if (item is ElvaRo.WPF.Charting.Views.ViewRound.RoundItemBase)
                    {
                        RoundItemBase roundObj = item as RoundItemBase;
                        isChecked = roundObj.m_bVisible;
                        roundObj.m_legendBoxObject.m_rectLegendCheckBox = new ElvaRo.RenderingDefinitions.RectangleRD((int)checkRect.X, (int)checkRect.Y, (int)checkRect.Width, (int)checkRect.Height);
                    }
                    else if (item is ElvaRo.WPF.Charting.Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
                    {
                        // The persistent intensity layer has no visibility flag used here, so its
                        // box is always shown ticked and no rectangle is stored for it.
                        isChecked = true;
                    }
                    RectangleRD prevClip = m_rd.GetClipRect();
                    // The checkbox is clipped to its visible part, and the previous clip is
                    // restored after drawing.
                    m_rd.SetClipRect(checkRect);
                    m_rd.DrawCheckBox(checkX, checkY, legend.m_iCheckBoxSize, legend.m_iCheckBoxBorderWidth, isChecked, legend.m_colorCheckBox, legend.m_colorCheckMark, legend.m_checkMarkStyle);
                    m_rd.SetClipRect(prevClip);
                }
                else
                {
                    if (item is ElvaRo.WPF.Charting.Series3D.SeriesBase3D)
                    {
                        (item as ElvaRo.WPF.Charting.Series3D.SeriesBase3D).m_legendBoxObject.m_rectLegendCheckBox = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                    }
                    else if (item is ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY)
                    {
                        (item as ElvaRo.WPF.Charting.SeriesXY.SeriesBaseXY).m_legendBoxObject.m_rectLegendCheckBox = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                    }
                    else if (item is ElvaRo.WPF.Charting.Views.ViewRound.RoundItemBase)
                    {
                        RoundItemBase roundObj = item as RoundItemBase;
                        roundObj.m_legendBoxObject.m_rectLegendCheckBox = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                    }
                }
            }
        }
    }
}
