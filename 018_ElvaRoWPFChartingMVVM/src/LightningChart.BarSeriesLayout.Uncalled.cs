// Out of the build: first-commit method bodies of LightningChart.BarSeriesLayout.cs replaced by 016's (method-level join), kept verbatim.
// Each is a rewrite on members declared nowhere; the built method of the same name takes 016's body.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using System.Windows.Controls;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.Axes;
using GraphicsPrimitiveSet = ElvaRo.RenderingEngine.DrawData;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart
	{
			// ApplyLayoutForYAxesOfX (first commit)
        private void ApplyLayoutForYAxesOfX(AxisX axisX, RectangleRD rectDashBoard, bool bLimitYToStackSegment, global::tasqq yAxesSpace = null)
        {
            float fTop = rectDashBoard.Top;
            double fMinimum = axisX.m_dMinimum;
            double fMaximum = axisX.m_dMaximum;
            // A Y axes space overrides the X axis range used for the waterfall gradients.
            if(yAxesSpace != null)
            {
                fMinimum = yAxesSpace.Minimum;
                fMaximum = yAxesSpace.Maximum;
            }
            // Layered is used when the view has no axis layout object.
            YAxesLayout enumLayout = YAxesLayout.Layered;
            if(m_viewXY.m_axisLayout != null)
            {
                enumLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            int iCountYAxisOfX = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;
            for(int iYAxis = 0; iYAxis < iCountYAxisOfX; iYAxis++)
            {
                AxisY axisY = m_viewXY.m_listYAxes[iYAxis];
                // Holds only the series bound to both this X axis and this Y axis that have values
                // and no fill error.
                List<BarSeries> lBarSeriesSameStackOfXY = new List<BarSeries>();
                axisY.GetGraphSegmentTopAndHeight(out fTop, out float fHeight);

                int iMaxLengthYValues = 0;
                float fValueOfXZero = axisX.GetCoordinateForValue(0, false);
                // This flag is passed by reference and is not reset between series, so once one
                // series reports a dynamic fill error, it and every later series on this Y axis
                // are left out of the stack.
                bool bDynamicFillHasError = false;

                int iCountSeries = this.m_viewXY.m_listBarSeries != null ? this.m_viewXY.m_listBarSeries.Count : 0;
                for(int iSerie = 0; iSerie < iCountSeries; iSerie++)
                {
                    BarSeries xyBar = this.m_viewXY.m_listBarSeries[iSerie];
                    if(xyBar.m_bVisible == false)
                        continue;

                    // Colouring info is refreshed for every visible series, including those on
                    // other axes, because it feeds the max fill value over the stack axis.
                    if(xyBar != null) xyBar.UpdateColoringInfo(this.m_viewXY);  //for providing max fill value over stack axis

                    // Any visible series with a bad X axis index aborts the layout, even when it
                    // belongs to another X axis.
                    if(m_viewXY.IsUsedAxisXIndexForSeries(xyBar) == false)
                    {
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid axis X index for the series.", false);
                    }

                    if(xyBar.m_axisX == axisX)
                    {
                        if(m_viewXY.IsUsedAxisYIndexForSeries(xyBar) == false)
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid axis Y index for the series.", false);
                        }
                        if(xyBar.m_axisY == axisY)
                        {
                            if(xyBar.m_aValues != null)
                            {
                                xyBar.HasErrorsSettingDynamicFill(ref bDynamicFillHasError);
                                if(bDynamicFillHasError == false)
                                {
                                    lBarSeriesSameStackOfXY.Add(xyBar);

                                    // When limiting to the stack segment, the calculated spaces
                                    // and segment-value map are emptied so the stack preparation
                                    // below rebuilds them.
                                    if(bLimitYToStackSegment)
                                    {
                                        xyBar.UpdateBarPointForSeriesInStack(rectDashBoard);
                                        if(xyBar.m_barRenderingData != null)
                                        {
                                            xyBar.m_barRenderingData.m_listSpace.Clear();
                                            xyBar.m_barRenderingData.m_listOfSegmentBarValues.Clear();
                                        }
                                    }

                                    // The longest value array sets how many stack positions
                                    // PrepareValueStackSpace prepares.
                                    int ilenthValues = xyBar.m_aValues.Length;
                                    if(ilenthValues > iMaxLengthYValues)
                                    {
                                        iMaxLengthYValues = ilenthValues;
                                    }
                                }
                            }
                        }
                    }
                }

                List<BarGroupData> listSectionsForBreak = new List<BarGroupData>();
                // Fills the break sections and returns the index of the section that holds the
                // zero value; the positioning and segment steps below depend on that index.
                int iIndexOfSectionWithZeroValue = PrepareValueStackSpace(lBarSeriesSameStackOfXY, iMaxLengthYValues, ref listSectionsForBreak);

                axisY.m_rectListSectionForStackBreak = listSectionsForBreak;

                int iSectionBottom = m_iClientSizeH - m_viewXY.m_iMarginBottom;
                int iSectionTop = PrepareValuePositionsOfStackSpace(axisY, iIndexOfSectionWithZeroValue, listSectionsForBreak, iSectionBottom);

                setSeriesStackedHorizAxis(axisX, axisY, iIndexOfSectionWithZeroValue, fValueOfXZero, listSectionsForBreak, iSectionTop, yAxesSpace);

                // These fields are reset for every Y axis, so after the loop they hold the first
                // and last sections of the last Y axis. They stay null when it has no sections.
                axisX.mudcn = null;
                axisX.mudco = null;
                if(listSectionsForBreak.Count > 0)
                {
                    axisX.mudcn = listSectionsForBreak[0];
                    axisX.mudco = listSectionsForBreak[listSectionsForBreak.Count - 1];
                }

                float fRectLeft = rectDashBoard.Left;
                float fRectRight = rectDashBoard.Right;
                float fRectTop = rectDashBoard.Top;
                float fRectBottom = rectDashBoard.Bottom;
                int iCountOfBarSeriesInCaseOfApplyEffect = lBarSeriesSameStackOfXY.Count;
                for(int j = 0; j < iCountOfBarSeriesInCaseOfApplyEffect; j++)
                {
                    BarSeries xyBar = lBarSeriesSameStackOfXY[j];

                    // Update the fill bounds by stack
                    xyBar.UpdateBarPointForSeriesInStack(rectDashBoard);
                    if(xyBar.m_barRenderingData == null)
                    {
                        return;
                    }
                    int lenthValues = xyBar.m_barRenderingData.m_listSpace.Count;

                    xyBar.m_axisY.GetGraphSegmentTopAndHeight(out fTop, out fHeight);

                    GraphicsPrimitiveSet waterfallGradient = null;
                    bool bWaterFall = xyBar.m_waterfallSeries != null;
                    if(bWaterFall == true)
                    {
                        waterfallGradient = ApplyWaterFall(xyBar, fMinimum, fMaximum, fTop, fHeight);
                    }
                    else
                    {
                        xyBar.m_waterfallGradient = null;
                    }

                    //shadow
                    if(xyBar.m_shadow.m_bVisible)
                    {
                        // The caller's clipping is saved so it can be restored after the shadows
                        // are plotted.
                        RectangleRD rectClipByDashBoardPrevious = m_rd.GetClipRect();
                        m_rd.SetClipRect(rectDashBoard);

                        // This array is indexed like m_listSpace. A zero width marks a bar whose
                        // shadow lies outside the dashboard.
                        RectangleRD[] arectShadow = new RectangleRD[lenthValues];
                        {
                            for(int i = 0; i < lenthValues; i++)
                            {
                                RectangleRD rPt = xyBar.m_barRenderingData.m_listSpace[i];
                                // Tests whether the union of the bar and its offset shadow
                                // overlaps the dashboard. Example: bar Left 100, Right 120 and
                                // offset X -5 give a horizontal extent of 95..120.
                                if(Math.Max(rPt.Right + xyBar.m_shadow.m_offset.m_iX, rPt.Right) >= fRectLeft &&
                                    fRectRight >= Math.Min(rPt.Left, rPt.Left + xyBar.m_shadow.m_offset.m_iX) &&
                                    Math.Max(rPt.Bottom, rPt.Bottom + xyBar.m_shadow.m_offset.m_iY) >= fRectTop &&
                                    fRectBottom >= Math.Min(rPt.Top, rPt.Top + xyBar.m_shadow.m_offset.m_iY))
                                {
                                    arectShadow[i].X = rPt.X + xyBar.m_shadow.m_offset.m_iX;
                                    arectShadow[i].Y = rPt.Y + xyBar.m_shadow.m_offset.m_iY;
                                    arectShadow[i].Width = rPt.Width;
                                    arectShadow[i].Height = rPt.Height;
                                }
                                else
                                {
                                    arectShadow[i].Width = 0;
                                }
                            }
                        }

                        // The previous primitive set is released before it is replaced, so each
                        // layout pass holds one shadow set per series.
                        DrawData.Dispose(xyBar.mtzpe);
                        xyBar.mtzpe = this.m_rd.MakeRectListDrawData(
                            arectShadow,
                            xyBar.m_shadow.m_color,
                            xyBar.m_shadow.m_color,
                            ElvaRo.RenderingDefinitions.Direction.None,
                            0.0f,
                            xyBar.m_shadow.m_color);
                        // Per-segment clipping applies only to Stacked and Segmented layouts. The
                        // segment rectangle is restricted to the dashboard so shadows never leave
                        // it.
                        if(xyBar.m_bLimitYToStackSegment)
                        {
                            if(enumLayout == YAxesLayout.Stacked || enumLayout == YAxesLayout.Segmented)
                            {
                                RectangleRD rectClipThisSegment = new RectangleRD(rectDashBoard.Left, fTop, rectDashBoard.Width, fHeight);
                                rectClipThisSegment.Intersect(rectDashBoard);
                                this.m_rd.SetClipRect(rectClipThisSegment);
                                if(bWaterFall == true)
                                {
                                    // Create the bar gradient
                                    GraphicsPrimitiveSet backBarSegmentMaskGS = this.m_rd.MakeRectListDrawData(new RectangleRD[] { rectClipThisSegment }, ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, 0.0f, ColorRD.White);
                                    // A white rectangle is pushed as the gradient mask and the
                                    // waterfall gradient is applied over it. The mask can be
                                    // released right after the push.
                                    this.m_rd.PushRectGradientParams(backBarSegmentMaskGS);
                                    this.m_rd.ApplyRectGradientParams(waterfallGradient);
                                    DrawData.Dispose(backBarSegmentMaskGS);
                                }
                            }
                            else
                            {
                                this.m_rd.SetClipRect(rectDashBoard);
                                if(bWaterFall == true)
                                {
                                    // Create the bar gradient
                                    GraphicsPrimitiveSet backBarSegmentMaskGS = this.m_rd.MakeRectListDrawData(new RectangleRD[] { rectDashBoard }, ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, 0.0f, ColorRD.White);
                                    this.m_rd.PushRectGradientParams(backBarSegmentMaskGS);
                                    this.m_rd.ApplyRectGradientParams(waterfallGradient);
                                    DrawData.Dispose(backBarSegmentMaskGS);
                                }
                            }
                        }
                        else
                        {
                            this.m_rd.SetClipRect(rectDashBoard);
                            if(bWaterFall == true)
                            {
                                // Create the bar gradient
                                GraphicsPrimitiveSet backBarSegmentMaskGS = this.m_rd.MakeRectListDrawData(new RectangleRD[] { rectDashBoard }, ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, 0.0f, ColorRD.White);
                                this.m_rd.PushRectGradientParams(backBarSegmentMaskGS);
                                this.m_rd.ApplyRectGradientParams(waterfallGradient);
                                DrawData.Dispose(backBarSegmentMaskGS);
                            }
                        }

                        this.m_rd.DrawWithDrawData(xyBar.mtzpe);
                        this.m_rd.SetClipRect(rectClipByDashBoardPrevious);
                    }
                    else
                    {
                        // When the shadow is off, the stored primitive set is dropped so no stale
                        // shadow remains.
                        xyBar.mtzpe = null;
                    }

                    if(bWaterFall == true)
                    {
                        // Colour mode is switched back after a waterfall gradient so the next
                        // series is not drawn with that gradient.
                        this.m_rd.EnableColorMode();
                    }

                    // The gradient is built per series and released at the end of each iteration.
                    DrawData.Dispose(waterfallGradient);
                }

                List<List<GraphicsPrimitiveText>> listShadowForLabel = new List<List<GraphicsPrimitiveText>>();
                List<BarSeries> listLabelSeries = new List<BarSeries>();
                List<RectangleRD> listTextRect = new List<RectangleRD>();
                List<RectangleRD> listPreviousClipping = new List<RectangleRD>();
                List<bool> listShowLabelPerStack = new List<bool>();

                for(int j = 0; j < iCountOfBarSeriesInCaseOfApplyEffect; j++)
                {
                    BarSeries xyBar = lBarSeriesSameStackOfXY[j];

                    xyBar.m_axisY.GetGraphSegmentTopAndHeight(out float fTopOfSeries, out fHeight);

                    GraphicsPrimitiveSet waterfallGradient = null;
                    bool bWaterFall = xyBar.m_waterfallSeries != null;
                    if(bWaterFall == true)
                    {
                        waterfallGradient = ApplyWaterFall(xyBar, fMinimum, fMaximum, fTopOfSeries, fHeight);
                    }
                    else
                    {
                        xyBar.m_waterfallGradient = null;
                    }

                    // The clipping in force before this series is restored at the end of its
                    // iteration.
                    RectangleRD rectClippingOfSeries = this.m_rd.GetClipRect();
                    bool bIsHighlightedBarSeries = xyBar.IsHighlighted();
                    ColorRD colorBorder = xyBar.mtwny;
                    if(bIsHighlightedBarSeries)
                    {
                        // A highlighted series gets its border blended 50 percent toward black.
                        colorBorder = colorBorder.CalculateGradient(ColorRD.Black, 50);
                    }
                    xyBar.m_bHighlighted = bIsHighlightedBarSeries;

                    // segments
                    int lnValues = xyBar.m_barRenderingData.m_listSpace.Count;
                    if(lnValues > 0)
                    {
                        ColorRD bitmapFillDefault = ColorRD.White;
                        if(xyBar.m_fill.m_enumStyle == RectFillStyle.Bitmap || xyBar.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
                        {
                            if(xyBar.m_fill.m_bitmapFill != null)
                            {
                                bitmapFillDefault = xyBar.m_fill.m_bitmapFill.m_color;

                                if(xyBar.m_fill.m_bitmapFill.m_image != null)
                                {
                                    //Upload image to render engine if not uploaded
                                    if((xyBar.m_fill.m_bitmapFill.m_glToken < 0) || this.m_rd.IsInvalidGLToken(xyBar.m_fill.m_bitmapFill.m_glToken))
                                    {
                                        xyBar.m_fill.m_bitmapFill.m_glToken = this.m_rd.Upload2GLBMP(xyBar.m_fill.m_bitmapFill.m_bitmap, xyBar.m_fill.m_bitmapFill.m_iImageAlpha);
                                    }
                                }
                            }
                        }
                        // Each bar needs its own fill, so missing entries are filled with copies
                        // of the series fill.
                        while(xyBar.m_barRenderingData.m_fillbarPoint.Count < lnValues)
                        {
                            xyBar.m_barRenderingData.m_fillbarPoint.Add(Fill.Clone(xyBar.m_fill, true));
                        }
                        // if custom fill list count is more than rectangles, remove excess (if additional removal is missed somewhere)
                        if(xyBar.m_barRenderingData.m_fillbarPoint.Count > xyBar.m_barRenderingData.m_listSpace.Count)
                        {
                            for(int i = xyBar.m_barRenderingData.m_listSpace.Count; i < xyBar.m_barRenderingData.m_fillbarPoint.Count; i++)
                            {
                                xyBar.Update_BarPointDefinitionList(xyBar.m_barRenderingData.m_listSpace.Count, xyBar.m_barRenderingData.m_fillbarPoint.Count - xyBar.m_barRenderingData.m_listSpace.Count);
                            }
                        }

                        int lnFillList = xyBar.m_barRenderingData.m_fillbarPoint.Count;
                        ColorRD colorFill = xyBar.m_fill.m_color;
                        ColorRD colorFillSecondary = xyBar.m_fill.m_colorFillSecondary;
                        GradientFill enumGradientFillType = xyBar.m_fill.m_enumGradientFillType;
                        // Highlight colours are written into the per-bar fills only for this draw.
                        // They are put back after PrepareFills, so the restore must stay after the
                        // drawing call or the highlight would stick.
                        if(bIsHighlightedBarSeries)
                        {
                            if(xyBar.m_mouseHighlight == Highlight.Blink)
                            {
                                // m_iActiveEffectCount is incremented once for each blinking highlighted series
                                // in each pass.
                                m_iActiveEffectCount++;
                                for(int i = 0; i < lnFillList; i++)
                                {
                                    // Blink blends each fill 50 percent toward m_colorBlinkGradient, and Simple
                                    // blends toward the highlight style colour. The gradient type
                                    // is copied from the series fill in both cases.
                                    xyBar.m_barRenderingData.m_fillbarPoint[i].m_colorFill = colorFill.CalculateGradient(m_colorBlinkGradient, 50);
                                    xyBar.m_barRenderingData.m_fillbarPoint[i].m_colorFillSecondary = colorFillSecondary.CalculateGradient(m_colorBlinkGradient, 50);
                                    if(xyBar.m_fill.m_enumStyle == RectFillStyle.Bitmap || xyBar.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
                                    {
                                        xyBar.m_barRenderingData.m_fillbarPoint[i].m_bitmapFill.m_colorFill = bitmapFillDefault.CalculateGradient(m_colorBlinkGradient, 50);
                                    }
                                    xyBar.m_barRenderingData.m_fillbarPoint[i].m_enumGradientFillType = enumGradientFillType;
                                }
                            }
                            else if(xyBar.m_mouseHighlight == Highlight.Simple)
                            {
                                for(int i = 0; i < lnFillList; i++)
                                {
                                    xyBar.m_barRenderingData.m_fillbarPoint[i].m_colorFill = colorFill.CalculateGradient(StyleManager.GetColorRD(DefaultColors.HighLight), 50);
                                    xyBar.m_barRenderingData.m_fillbarPoint[i].m_colorFillSecondary = colorFillSecondary.CalculateGradient(StyleManager.GetColorRD(DefaultColors.HighLight), 50);
                                    if(xyBar.m_fill.m_enumStyle == RectFillStyle.Bitmap || xyBar.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
                                    {
                                        xyBar.m_barRenderingData.m_fillbarPoint[i].m_bitmapFill.m_colorFill = bitmapFillDefault.CalculateGradient(StyleManager.GetColorRD(DefaultColors.HighLight), 50);
                                    }
                                    xyBar.m_barRenderingData.m_fillbarPoint[i].m_enumGradientFillType = enumGradientFillType;
                                }
                            }
                        }

                        // Labels and bars start from dashboard clipping; per-segment clipping
                        // below narrows it further.
                        this.m_rd.SetClipRect(rectDashBoard);

                        //apply clipping for bar segment to stay in stack segment
                        if(xyBar.m_bLimitYToStackSegment && (enumLayout == YAxesLayout.Stacked || enumLayout == YAxesLayout.Segmented))
                        {
                            RectangleRD rectClipThisSegment = new RectangleRD(rectDashBoard.Left, fTop, rectDashBoard.Width, fHeight);
                            rectClipThisSegment.Intersect(rectDashBoard);
                            this.m_rd.SetClipRect(rectClipThisSegment);

                            if(bWaterFall == true)
                            {
                                // Create the bar gradient
                                this.m_rd.AssignGradientColors(m_colorStencilClear, 0);

                                GraphicsPrimitiveSet barGS = this.m_rd.MakeRectListDrawData(xyBar.m_barRenderingData.m_listSpace.ToArray(), ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, (float)xyBar.m_dBorderWidth, ColorRD.White);
                                this.m_rd.PushRectGradientParams(barGS);
                                this.m_rd.ApplyRectGradientParams(waterfallGradient);
                                DrawData.Dispose(barGS);
                            }
                        }
                        else
                        {
                            this.m_rd.SetClipRect(rectDashBoard);
                            if(bWaterFall == true)
                            {
                                // Create the bar gradient
                                this.m_rd.AssignGradientColors(m_colorStencilClear, 0);

                                GraphicsPrimitiveSet barGS = this.m_rd.MakeRectListDrawData(xyBar.m_barRenderingData.m_listSpace.ToArray(), ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, (float)xyBar.m_dBorderWidth, ColorRD.White);
                                this.m_rd.PushRectGradientParams(barGS);
                                this.m_rd.ApplyRectGradientParams(waterfallGradient);
                                DrawData.Dispose(barGS);
                            }
                        }

                        // Draws the bars with their per-bar fills and the possibly darkened
                        // border. In waterfall mode the gradient pushed above is applied.
                        PrepareFills(xyBar.m_barRenderingData.m_listSpace, xyBar.m_barRenderingData.m_fillbarPoint, 0.0, (float)xyBar.m_dBorderWidth, colorBorder, bWaterFall);

                        if(bWaterFall == true)
                        {
                            this.m_rd.EnableColorMode();
                        }

                        // Restores the colours saved before highlighting. The series fill gets its
                        // own unchanged values back, and every per-bar fill is reset to them.
                        if(bIsHighlightedBarSeries)
                        {
                            xyBar.m_fill.m_color = colorFill;
                            xyBar.m_fill.m_colorFillSecondary = colorFillSecondary;
                            for(int i = 0; i < lnFillList; i++)
                            {
                                xyBar.m_barRenderingData.m_fillbarPoint[i].m_colorFill = colorFill;
                                xyBar.m_barRenderingData.m_fillbarPoint[i].m_colorFillSecondary = colorFillSecondary;
                                xyBar.m_barRenderingData.m_fillbarPoint[i].m_bitmapFill.m_colorFill = bitmapFillDefault;
                            }
                        }
                    }

                    DrawData.Dispose(waterfallGradient);

                    //labels
                    for(int k = 0; k < lnValues; k++)
                    {
                        RectangleRD rBar = xyBar.m_barRenderingData.m_listSpace[k];

                        // Maps a drawn segment to the value whose label it carries. A negative
                        // entry means the segment uses its own index k.
                        int iIndexPrimitive = xyBar.m_barRenderingData.m_listOfSegmentBarValues[k];  // for stacking, which underlying bar to use for label
                        if(iIndexPrimitive < 0)
                        {
                            iIndexPrimitive = k;
                        }
                        // A label is built only when the label style is visible and the mapped
                        // value has non-empty text.
                        if(xyBar.m_labelStyle.m_bVisible == true && xyBar.m_aValues[iIndexPrimitive].Text != null && xyBar.m_aValues[iIndexPrimitive].Text.Length > 0)
                        {
                            double dpValue = xyBar.m_aValues[iIndexPrimitive].Value;
                            Alignment enumAlignHorizontal = Alignment.Center;
                            Alignment enumAlignVertical = Alignment.Center;
                            int iLabelX = 0;
                            float fLabelY = 0f;

                            bool showThisLabelPerStackWithProperOffset = false;
                            if(xyBar.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop)
                            {
                                // At BarTop outside, the label hangs above the bar top by the
                                // distance plus the width of an outer border. Example: Y 200.4
                                // rounds to 200, and with distance 5 and an outer border of 2 the
                                // anchor is 193.
                                fLabelY = (float)MathRoutines.RoundToInt(rBar.Y);
                                if(xyBar.m_labelStyle.m_bOutside)
                                {
                                    enumAlignVertical = Alignment.Near;
                                    fLabelY -= xyBar.m_labelStyle.m_iDistance;
                                    if(xyBar.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        fLabelY -= (float)xyBar.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    enumAlignVertical = Alignment.Far;
                                    fLabelY += xyBar.m_labelStyle.m_iDistance;
                                    if(xyBar.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        fLabelY += (float)xyBar.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }
                            else if(xyBar.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter)
                            {
                                // Example: Y 100 and height 50 give an anchor at 125.
                                fLabelY = (float)MathRoutines.RoundToInt(rBar.Y + rBar.Height / 2);
                                enumAlignVertical = Alignment.Center;
                            }
                            else if(xyBar.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom)
                            {
                                // At BarBottom outside, the label sits below the bar bottom;
                                // inside, it is pulled up by the same amounts.
                                fLabelY = (float)MathRoutines.RoundToInt(rBar.Y + rBar.Height);
                                if(xyBar.m_labelStyle.m_bOutside)
                                {
                                    enumAlignVertical = Alignment.Far;
                                    fLabelY += xyBar.m_labelStyle.m_iDistance;
                                    if(xyBar.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        fLabelY += (float)xyBar.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    enumAlignVertical = Alignment.Near;
                                    fLabelY -= xyBar.m_labelStyle.m_iDistance;
                                    if(xyBar.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        fLabelY -= (float)xyBar.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }
                            else if(xyBar.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentTop)
                            {
                                // Stack-segment alignments anchor to the Y segment rather than to
                                // the bar, and are drawn with their own clipping handling below.
                                showThisLabelPerStackWithProperOffset = true;
                                fLabelY = fTop;
                                if(xyBar.m_labelStyle.m_bOutside)
                                {
                                    enumAlignVertical = Alignment.Near;
                                    fLabelY -= xyBar.m_labelStyle.m_iDistance;
                                    if(xyBar.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        fLabelY -= (float)xyBar.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    enumAlignVertical = Alignment.Far;
                                    fLabelY += xyBar.m_labelStyle.m_iDistance;
                                    if(xyBar.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        fLabelY += (float)xyBar.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }
                            else if(xyBar.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentBottom)
                            {
                                showThisLabelPerStackWithProperOffset = true;
                                fLabelY = fTop + fHeight;
                                if(xyBar.m_labelStyle.m_bOutside)
                                {
                                    enumAlignVertical = Alignment.Far;
                                    fLabelY += xyBar.m_labelStyle.m_iDistance;
                                    if(xyBar.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        fLabelY += (float)xyBar.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    enumAlignVertical = Alignment.Near;
                                    fLabelY -= xyBar.m_labelStyle.m_iDistance;
                                    if(xyBar.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        fLabelY -= (float)xyBar.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }

                            bool bReverseShadowList = false;
                            if(xyBar.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarCenter)
                            {
                                // Example: X 100 and width 30 give a centre anchor at 115.
                                iLabelX = MathRoutines.RoundToInt(rBar.X + rBar.Width / 2);
                                enumAlignHorizontal = Alignment.Center;
                            }
                            else
                            {
                                bool bAlignToLeft = false;
                                // With Normal stacking the side flips with both the value sign and
                                // axis reversal. For example, BarLeft on a non-reversed axis with
                                // value -3 anchors at the bar's left edge, while the same value
                                // with BarRight anchors at the right edge. Other stacking modes
                                // look only at reversal.
                                if(m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Points)
                                {
                                    if((xyBar.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft &&
                                        xyBar.m_axisX.m_bReversed == false &&
                                        0 <= dpValue) ||
                                        (xyBar.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft &&
                                        xyBar.m_axisX.m_bReversed == true &&
                                        dpValue < 0) ||
                                        (xyBar.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight &&
                                        xyBar.m_axisX.m_bReversed == true &&
                                        0 <= dpValue) ||
                                        (xyBar.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight &&
                                        xyBar.m_axisX.m_bReversed == false &&
                                        dpValue < 0))
                                    {
                                        bAlignToLeft = true;
                                    }
                                }
                                else
                                {
                                    bAlignToLeft = (xyBar.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && !xyBar.m_axisX.m_bReversed) ||
                                                    (xyBar.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && xyBar.m_axisX.m_bReversed);
                                    // Marks the label to be queued instead of drawn at once.
                                    bReverseShadowList = true;
                                }
                                if(bAlignToLeft)
                                {
                                    iLabelX = MathRoutines.RoundToInt(rBar.X);
                                    if(xyBar.m_labelStyle.m_bOutside)
                                    {
                                        enumAlignHorizontal = Alignment.Near;
                                        iLabelX -= xyBar.m_labelStyle.m_iDistance;
                                        if(xyBar.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            iLabelX -= (int)xyBar.m_labelStyle.m_border.m_dWidth;
                                        }
                                    }
                                    else
                                    {
                                        enumAlignHorizontal = Alignment.Far;
                                        iLabelX += xyBar.m_labelStyle.m_iDistance;
                                        if(xyBar.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            iLabelX += (int)xyBar.m_labelStyle.m_border.m_dWidth;
                                        }
                                    }
                                }
                                else
                                {
                                    iLabelX = MathRoutines.RoundToInt(rBar.X + rBar.Width);
                                    if(xyBar.m_labelStyle.m_bOutside)
                                    {
                                        enumAlignHorizontal = Alignment.Far;
                                        iLabelX += xyBar.m_labelStyle.m_iDistance;
                                        if(xyBar.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            iLabelX += (int)xyBar.m_labelStyle.m_border.m_dWidth;
                                        }
                                    }
                                    else
                                    {
                                        enumAlignHorizontal = Alignment.Near;
                                        iLabelX -= xyBar.m_labelStyle.m_iDistance;
                                        if(xyBar.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            iLabelX -= (int)xyBar.m_labelStyle.m_border.m_dWidth;
                                        }
                                    }
                                }
                            }

                            // The user offset is added after alignment, distance and border
                            // adjustments.
                            iLabelX = iLabelX + xyBar.m_labelStyle.m_offset.m_iX;
                            fLabelY = fLabelY + xyBar.m_labelStyle.m_offset.m_iY;

                            RectangleRD rectPreviousClipping = RectangleRD.Empty;
                            // For stack-segment labels the current clipping is saved and the clip
                            // is set to RectangleRD.Empty; the saved clip is restored after the
                            // label.
                            if(showThisLabelPerStackWithProperOffset)
                            {
                                rectPreviousClipping = this.m_rd.GetClipRect();
                                this.m_rd.SetClipRect(RectangleRD.Empty);
                            }
                            else
                            {
                                this.m_rd.SetClipRect(rectDashBoard);
                            }

                            List<GraphicsPrimitiveText> shadowFrame = new List<GraphicsPrimitiveText>();

                            HighLowSeriesTitle font;
                            RectangleRD labelDimension;
                            font = xyBar.m_labelStyle.m_font;
                            // The measured text size is cached on the value and measured again
                            // only when the cache is empty or the font size differs. A font change
                            // that keeps the same size reuses the cached size.
                            if(xyBar.m_aValues[iIndexPrimitive].m_rectTextDimension == RectangleRD.Empty || xyBar.m_aValues[iIndexPrimitive].m_fTestFontSize != font.m_fFontSize)
                            {
                                xyBar.m_aValues[iIndexPrimitive].m_rectTextDimension = amxcp(xyBar.m_aValues[iIndexPrimitive].Text, font);
                                xyBar.m_aValues[iIndexPrimitive].m_fTestFontSize = font.m_fFontSize;
                            } 
                            labelDimension = xyBar.m_aValues[iIndexPrimitive].m_rectTextDimension;

                            GraphicsPrimitiveText grpText = new GraphicsPrimitiveText(
                                xyBar,
                                null,
                                xyBar.m_aValues[iIndexPrimitive].Text,
                                new PointFloat((float)iLabelX, fLabelY),
                                font,
                                xyBar.m_labelStyle.m_color,
                                (AlignmentRD)enumAlignHorizontal,
                                (AlignmentRD)enumAlignVertical,
                                xyBar.m_labelStyle.m_dAngle,
                                ref labelDimension);

                            // The label rectangle is centred on the text centre and uses the
                            // measured size. Example: centre (150, 80) and size 40x12 give a
                            // rectangle at (130, 74) with size 40x12.
                            PointFloat pointCenter = GetCenterOfRectangle(grpText, amxcp);
                            RectangleRD rectDrawn = new RectangleRD(pointCenter.X - labelDimension.Width / 2.0f, pointCenter.Y - labelDimension.Height / 2.0f, labelDimension.Width, labelDimension.Height);

                            // The horizontal label limits are the view margins, or the Y axes
                            // space rectangle when one is given.
                            float fLabelXCroodMax = m_iClientSizeW;
                            float fLabelXCroodMin = m_viewXY.m_iMarginLeft;
                            if(yAxesSpace != null)
                            {
                                fLabelXCroodMin = yAxesSpace.DrawRectangle.Left;
                                fLabelXCroodMax = yAxesSpace.DrawRectangle.Right;
                            }

                            bool bNeedToSkipThisLabel = false;
                            // On a reversed axis only a label lying wholly left of the limit is
                            // skipped; otherwise a label whose left edge crosses the minimum is
                            // skipped. Vertically a label is skipped only when it lies wholly
                            // above or below the dashboard. Example with limits 50..400: a
                            // rectangle spanning 40..90 is skipped on a normal axis and kept on a
                            // reversed one.
                            if(axisX.m_bReversed)
                            {
                                bNeedToSkipThisLabel = rectDrawn.Right < 0 ||
                                                   fLabelXCroodMax < rectDrawn.Left ||
                                                   rectDrawn.Right < fLabelXCroodMin ||
                                                   rectDrawn.Bottom < fRectTop ||
                                                   fRectBottom < rectDrawn.Top;
                            }
                            else
                            {
                                bNeedToSkipThisLabel = rectDrawn.Right < 0 ||
                                                   fLabelXCroodMax < rectDrawn.Left ||
                                                   rectDrawn.Left < fLabelXCroodMin ||
                                                   rectDrawn.Bottom < fRectTop ||
                                                   fRectBottom < rectDrawn.Top;
                            }

                            if(bNeedToSkipThisLabel == false)
                            {
                                // Labels of any stacking mode other than Normal are queued here
                                // and drawn after every series of the stack, so they sit on top of
                                // all bars. The five label lists must stay index-aligned because
                                // each queued label adds one entry to every list.
                                if(bReverseShadowList)
                                {
                                    listLabelSeries.Add(xyBar);
                                    listTextRect.Add(rectDrawn);
                                    listPreviousClipping.Add(rectPreviousClipping);
                                    listShowLabelPerStack.Add(showThisLabelPerStackWithProperOffset);
                                }
                                else
                                {
                                    if(xyBar.m_bLimitYToStackSegment)
                                    {
                                        if(enumLayout == YAxesLayout.Stacked || enumLayout == YAxesLayout.Segmented)
                                        {
                                            RectangleRD rectClipThisSegment = new RectangleRD(rectDashBoard.Left, fTop, rectDashBoard.Width, fHeight);
                                            // The segment clip is restricted to the label
                                            // rectangle, so the label background cannot spill out
                                            // of either.
                                            rectClipThisSegment.Intersect(rectDrawn);
                                            this.m_rd.SetClipRect(rectClipThisSegment);
                                        }
                                        else
                                        {
                                            this.m_rd.SetClipRect(rectDashBoard);
                                        }
                                    }
                                    else
                                    {
                                        this.m_rd.SetClipRect(rectDashBoard);
                                    }
                                    // The background and border are drawn before the text so the
                                    // text lands on top.
                                    DrawRectangle(rectDrawn, new PointFloat(0.5f, 0.5f), xyBar.m_labelStyle.m_fill, !xyBar.m_labelStyle.m_bOutside, m_viewXY.m_bEdit3D, xyBar.m_labelStyle.m_dAngle, xyBar.m_labelStyle.m_border.m_style, (float)xyBar.m_labelStyle.m_border.m_dWidth, xyBar.m_labelStyle.m_border.m_color1, xyBar.m_labelStyle.m_border.m_colorSecondary, false);
                                }

                                // Shadow primitives are added ahead of the text, so PlotChain
                                // draws them underneath.
                                if(xyBar.m_labelStyle.m_shadow != null)
                                {
                                    shadowFrame.AddRange(xyBar.m_labelStyle.m_shadow.GetGraphicPrimitives(grpText));
                                }
                                shadowFrame.Add(grpText);

                                if(bReverseShadowList)
                                {
                                    listShadowForLabel.Add(shadowFrame);
                                }
                                else
                                {
                                    if(xyBar.m_bLimitYToStackSegment)
                                    {
                                        if(enumLayout == YAxesLayout.Stacked || enumLayout == YAxesLayout.Segmented)
                                        {
                                            RectangleRD rectClipThisSegment = new RectangleRD(rectDashBoard.Left, fTop, rectDashBoard.Width, fHeight);
                                            // The text is clipped to the segment within the
                                            // dashboard; this is wider than the background clip
                                            // above.
                                            rectClipThisSegment.Intersect(rectDashBoard);
                                            this.m_rd.SetClipRect(rectClipThisSegment);
                                        }
                                        else
                                        {
                                            this.m_rd.SetClipRect(rectDashBoard);
                                        }
                                    }
                                    else
                                    {
                                        this.m_rd.SetClipRect(rectDashBoard);
                                    }
                                    this.m_rd.PlotChain(shadowFrame, false);
                                }
                            }

                            if(showThisLabelPerStackWithProperOffset)
                            {
                                this.m_rd.SetClipRect(rectPreviousClipping);
                            }
                        }
                    }

                    this.m_rd.SetClipRect(rectClippingOfSeries);
                }

                // Queued labels are drawn here, after every series of this Y axis, using the same
                // clip rules as the immediate path.
                if(0 < listLabelSeries.Count)
                {
                    int iCountOnSamplesList = listLabelSeries.Count;
                    for(int iSampleLabel = 0; iSampleLabel < iCountOnSamplesList; iSampleLabel++)
                    {
                        BarSeries xyBar = listLabelSeries[iSampleLabel];
                        RectangleRD rectDrawn = listTextRect[iSampleLabel];
                        List<GraphicsPrimitiveText> shadowFrame = listShadowForLabel[iSampleLabel];
                        bool bShowLabelPerStack = listShowLabelPerStack[iSampleLabel];
                        RectangleRD rectPreviousClipping = listPreviousClipping[iSampleLabel];

                        if(xyBar.m_bLimitYToStackSegment)
                        {
                            if(enumLayout == YAxesLayout.Stacked || enumLayout == YAxesLayout.Segmented)
                            {
                                RectangleRD rectClipThisSegment = new RectangleRD(rectDashBoard.Left, fTop, rectDashBoard.Width, fHeight);
                                rectClipThisSegment.Intersect(rectDrawn);
                                this.m_rd.SetClipRect(rectClipThisSegment);
                            }
                            else
                            {
                                this.m_rd.SetClipRect(rectDrawn);
                            }
                        }
                        else
                        {
                            this.m_rd.SetClipRect(rectDrawn);
                        }
                        DrawRectangle(rectDrawn, new PointFloat(0.5f, 0.5f), xyBar.m_labelStyle.m_fill, !xyBar.m_labelStyle.m_bOutside, m_viewXY.m_bEdit3D, xyBar.m_labelStyle.m_dAngle, xyBar.m_labelStyle.m_border.m_style, (float)xyBar.m_labelStyle.m_border.m_dWidth, xyBar.m_labelStyle.m_border.m_color1, xyBar.m_labelStyle.m_border.m_colorSecondary, false);
                        if(xyBar.m_bLimitYToStackSegment)
                        {
                            if(enumLayout == YAxesLayout.Stacked || enumLayout == YAxesLayout.Segmented)
                            {
                                RectangleRD rectClipThisSegment = new RectangleRD(rectDashBoard.Left, fTop, rectDashBoard.Width, fHeight);
                                rectClipThisSegment.Intersect(rectDashBoard);
                                this.m_rd.SetClipRect(rectClipThisSegment);
                            }
                            else
                            {
                                this.m_rd.SetClipRect(rectDashBoard);
                            }
                        }
                        else
                        {
                            this.m_rd.SetClipRect(rectDashBoard);
                        }

                        this.m_rd.PlotChain(shadowFrame, false);

                        // Only stack-segment labels saved a previous clipping, so only they
                        // restore it.
                        if(bShowLabelPerStack)
                        {
                            this.m_rd.SetClipRect(rectPreviousClipping);
                        }
                    }
                }
            }
        }
}
}
