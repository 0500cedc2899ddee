// First-commit members of LanneRen.ScaleBreakGapGdi.cs kept out of the build, verbatim: they run on names no part declares (the GDI device's clip-region and
// GPU calls ClipRegion_Begin/Add/Subtract/SetClipRectangle/GetClipRectangle/Restore/End, GPU_SetRenderingMethod, GPU_SetGeometryColor, FillRegion,
// DrawRegion, DrawPolyLine, TextOut; TextRendering, EnumTextRenderingReason, AntiAliasing, StatusConstants, Display, ExtensionsElvaRo; ConstantLine
// nauag/nauah, AnnotationXY members). The GDI annotation pass ibjax (with ibjay, ibjaz, ibjba and ibjbb, called only from ibjax) is built in
// LightningChart.XYAndMapRendering.cs under these names from 016's DrawAnnotationGDI and helpers (method-level join); ibjaw is not called (the GDI page pass
// draws constant lines through the joined DrawConstantLinesGDI).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using SharpDX.Mathematics.Interop;
using System.Runtime.CompilerServices;
using System.Drawing.Text;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
using RoutinesBase = ElvaRo.RenderingEngine.DrawData;
using Routines2D = ElvaRo.RenderingEngine.DrawData;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Draws every visible constant line bound to this X axis for one depth pass. Lines with a
        /// negative X or Y axis index are skipped. Each line is drawn as a horizontal polyline at
        /// its Y value, then clipped to the X range of its axis segment and, when asked, to its Y
        /// stack segment.
        /// </summary>
        void ibjaw(
            AxisX dect_axisx, 
            EnumDepthID denb_depthID, 
            int deav_coordSystem, 
            RectangleRD deob_graphMargins)
        {
            // A missing or empty constant line list means there is nothing to draw for this pass.
            if (
                m_viewXY.m_listConstantLineSeries == null ||
                m_viewXY.m_listConstantLineSeries.Count < 1
            ) 
                {
                    return;
                } 
            
            float deub_graphSegmentTop = 0;
            float dewm_graphSegmentHeight = 0;
            float dexy_value;

            bool dexo_isStacked = false;
            // Layered is the default when the view has no axis layout, so segment clipping below
            // never applies in that case.
            YAxesLayout delg_yAxesLayout = YAxesLayout.Layered;

            if (m_viewXY.m_axisLayout != null) {
                delg_yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            // When Z index ordering is on, a sorted copy is iterated, so the stored list order is
            // left unchanged.
            foreach (
                ConstantLine deya_constantLine in
                m_viewXY.m_bApplyZIndex ? 
                m_viewXY.m_listConstantLineSeries.OrderBy(o => o.GetOrderValue()).ToList() : 
                m_viewXY.m_listConstantLineSeries
            ){
                if (
                    deya_constantLine.m_iAssignXAxisIndex >= 0 && 
                    deya_constantLine.m_iAssignYAxisIndex >= 0 && 
                    deya_constantLine.m_bVisible
                ) {
                    // Per-line setup runs before the axis checks, so the line has its view-bound
                    // state when it is validated.
                    if ( deya_constantLine.opjyo(m_viewXY) == false)
                        deya_constantLine.ChangeParentChartNode(m_viewXY);

                    // An invalid axis assignment is a hard error, not a skipped line.
                    if (m_viewXY.ContainsXAxisIndex(deya_constantLine) == false)
                        throw new ChartException(
                            this,
                            MessageType.InvalidAxisIndexForSeries, 
                            Display.s23(3273),
                            false);

                    // Only lines bound to the X axis of this call are drawn. Other lines are left
                    // for the call made for their own axis.
                    if (deya_constantLine.natkp == dect_axisx) {
                        // The second axis check runs only for lines of this axis, so a line on
                        // another axis never raises this error here.
                        if (m_viewXY.ContainsYAxisIndex(deya_constantLine) == false)
                            throw new ChartException(
                                this, 
                                MessageType.InvalidAxisIndexForSeries, 
                                Display.s23(3330),
                                false);

                        // Lines marked as behind draw only in the back pass, and all others only
                        // in the front pass, so each line is drawn exactly once per frame.
                        if ((deya_constantLine.m_bIsBehind  == true && denb_depthID == EnumDepthID.Back) || 
                            (deya_constantLine.m_bIsBehind == false && denb_depthID == EnumDepthID.Front)) {
                            deya_constantLine.natkq.GetGraphSegmentTopAndHeight(
                                out deub_graphSegmentTop, 
                                out dewm_graphSegmentHeight);
                        
                            // The stacked flag is passed by ref and is never reset inside the
                            // loop. Once one line sets it to true, later lines in the same call
                            // are skipped as well.
                            deya_constantLine.opjyy(ref dexo_isStacked);

                            if (dexo_isStacked == false) {
                                // The value -1 stands for no gap. It is kept when the axis has no
                                // scale break index (a negative value).
                                float dexs_axisGap = -1;
                                bool dexr_isAxisReversed = dect_axisx.m_bReversed;
                                if (dect_axisx.navbu.oqois >= 0) {
                                    dexs_axisGap = (float)dect_axisx.navcc[dect_axisx.navbu.oqois].m_dGap;
                                }
                                // Coordinate system 0 takes its X extent from one axis rectangle
                                // and any other value from the second one. The same pair choice is
                                // made for the annotations below.
                                float dexc_axisStart = deav_coordSystem == 0 ?
                                    deya_constantLine.natkp.navbl.Left : deya_constantLine.natkp.navbm.Left;
                                float dext_axisEnd = deav_coordSystem == 0 ?
                                    deya_constantLine.natkp.navbl.Right : deya_constantLine.natkp.navbm.Right;
                                bool dexz_isAnyMultipleAxis = dect_axisx.xqrnb(deav_coordSystem);
                                // The value is converted to a screen Y inside the line's own Y
                                // segment, so stacked or segmented Y axes place it in the right
                                // band.
                                dexy_value = (float)MathRoutines.RoundToInt(deya_constantLine.natkq.GetValueToCoordinatesConversionResult(
                                    deya_constantLine.m_dValue,
                                    deub_graphSegmentTop,
                                    dewm_graphSegmentHeight));

                                // When the X axis is split into several scale segments, each
                                // constant line is drawn once per segment. The line keeps the edge
                                // where its last piece ended, so the next piece starts or ends
                                // there. This works only if the segments are visited in drawing
                                // order.
                                if (dect_axisx.navbu != null)
                                {
                                    if (dexz_isAnyMultipleAxis)
                                    {
                                        // On a reversed axis the segments run right to left. The
                                        // stored edge becomes this piece's end, and this piece's
                                        // start is saved for the next piece.
                                        if (dexr_isAxisReversed)
                                        {
                                            // A false flag means this is not the first piece in
                                            // the sequence, so the edge saved by the previous
                                            // piece is used.
                                            if (deya_constantLine.nauag == false)
                                            {
                                                dext_axisEnd = deya_constantLine.nauah;
                                            }
                                            // The gap is subtracted so the piece covers the break
                                            // area up to the next segment.
                                            dexc_axisStart = (int)(dect_axisx.navbu.oqoit.Left - dexs_axisGap);
                                            deya_constantLine.nauah = dexc_axisStart;
                                        }
                                        else
                                        {
                                            // On a normal axis the stored edge becomes this
                                            // piece's start, and this piece's end, widened by the
                                            // gap, is saved for the next piece.
                                            if (deya_constantLine.nauag == false)
                                            {
                                                dexc_axisStart = deya_constantLine.nauah;
                                            }
                                            dext_axisEnd = dect_axisx.navbu.oqoit.Right + dexs_axisGap;
                                            // The saved edge is truncated to int, while the end
                                            // used for this piece keeps its fraction.
                                            deya_constantLine.nauah = (int)dext_axisEnd;
                                        }
                                    }
                                }
                                
                                // Both branches build the same rectangle, so the coordinate system
                                // does not change it.
                                if (deav_coordSystem == 0) {
                                    // This rectangle is centered on the line. For example, a width
                                    // of 3 at Y = 100.0 gives Y = (int)98.5 = 98 and height 3.
                                    deya_constantLine.m_lineRect = new RectangleRD(
                                        lmtde,
                                        (int)(dexy_value - deya_constantLine.m_lineStyle.m_dWidth/2 ),
                                        lmtct - lmtde - lmtdf,
                                        (int)(deya_constantLine.m_lineStyle.m_dWidth));
                                }
                                else {
                                    deya_constantLine.m_lineRect = new RectangleRD(
                                        lmtde,
                                        (int)(dexy_value - deya_constantLine.m_lineStyle.m_dWidth/2 ),
                                        lmtct - lmtde - lmtdf,
                                        (int)(deya_constantLine.m_lineStyle.m_dWidth));
                                }

                                Routines2D lepi_path;

                                // A highlighted line is drawn 2 pixels wider with a highlight
                                // color mixed into its own. The flag is set before drawing, so
                                // later code can see which state was drawn.
                                if (deya_constantLine.IsHighlighted()) {
                                    ColorRD lerm_color = ExtensionsElvaRo.ToColorRD(DefaultColors.SimpleHighlightGradient);
                                    float lery_widthDiff = 0;
                                    
                                    // Blink mode uses the view's blink color and also increments a
                                    // shared counter on every highlighted draw.
                                    if (deya_constantLine.m_mouseHighlight == Highlight.Blink) {
                                        deya_constantLine.natjj = true;
                                        lerm_color = lmtby;
                                        lmtcq ++;
                                        lery_widthDiff = 2;
                                    } else {
                                        deya_constantLine.natjj = true;
                                        lerm_color = ExtensionsElvaRo.ToColorRD(DefaultColors.SimpleHighlightGradient);
                                        lery_widthDiff = 2;
                                    }
                    
                                    // The polyline spans the full graph width. The horizontal
                                    // limit comes from the clip rectangle set below, not from
                                    // these points.
                                    lepi_path = lmtlq.DrawPolyLine(
                                        new PointFloat[]{new PointFloat(lmtkp, dexy_value), new PointFloat(lmtct - lmtkr, dexy_value)},
                                        false,
                                        (float)(deya_constantLine.m_lineStyle.m_dWidth + lery_widthDiff),
                                        ExtensionsElvaRo.ToPenAlignment(deya_constantLine.m_lineStyle.m_enumPattern),
                                        deya_constantLine.m_lineStyle.m_iPatternScale,
                                        (AntiAliasing)deya_constantLine.m_lineStyle.m_enumAntiAliasing,
                                        deya_constantLine.m_lineStyle.natja.CalculateGradient(lerm_color, 50.0).ToArgb(),
                                        deya_constantLine.m_lineStyle.natjn,
                                        true, false);
                                } else {
                                    deya_constantLine.natjj = false;
                                    lepi_path = lmtlq.DrawPolyLine(
                                        new PointFloat[]{new PointFloat(lmtkp, dexy_value), new PointFloat(lmtct - lmtkr, dexy_value)},
                                        false,
                                        (float)deya_constantLine.m_lineStyle.m_dWidth,
                                        ExtensionsElvaRo.ToPenAlignment(deya_constantLine.m_lineStyle.m_enumPattern),
                                        deya_constantLine.m_lineStyle.m_iPatternScale,
                                        (AntiAliasing)deya_constantLine.m_lineStyle.m_enumAntiAliasing,
                                        deya_constantLine.m_lineStyle.natja.ToArgb(),
                                        deya_constantLine.m_lineStyle.natjn,
                                        true, false);
                                }
                                           
                                // The fill rectangle takes its vertical extent from the graph
                                // margins and its horizontal extent from the axis segment worked
                                // out above.
                                RectangleRD fillRect = deob_graphMargins;
                                fillRect.X = dexc_axisStart;
                                fillRect.Width = dext_axisEnd - dexc_axisStart;

                                // The flag is reset after use. From now on the line counts as
                                // continuing, so the next segment piece picks up the edge saved
                                // above.
                                deya_constantLine.nauag = false;
                                RectangleRD clipRect;
                                // Clipping to the line's own Y band happens only when it is asked
                                // for and the Y axes are Stacked or Segmented. In any other case
                                // only the X extent limits the line.
                                if (deya_constantLine.m_bLimitYToStackSegment) {
                                    if (delg_yAxesLayout == YAxesLayout.Stacked || delg_yAxesLayout == YAxesLayout.Segmented) {
                                        RectangleRD yAxisSegment = new RectangleRD(
                                                            fillRect.Left,
                                                            deub_graphSegmentTop,
                                                            fillRect.Width,
                                                            dewm_graphSegmentHeight);
                                        // The segment band is limited to the graph margins so a
                                        // band reaching past them cannot widen the clip.
                                        yAxisSegment.Intersect(deob_graphMargins);
                                        clipRect = yAxisSegment;
                                    }
                                    else {
                                        clipRect = fillRect;
                                    }
                                } else {
                                    clipRect = fillRect;
                                }

                                // Clip areas are subtracted from the segment rectangle as a
                                // region, on top of the rectangle clip set next. This region must
                                // be restored after drawing, and only when it was opened.
                                if (deya_constantLine.m_aClipAreas != null) {
                                    lmtlq.ClipRegion_Begin();
                                    lmtlq.ClipRegion_Add(fillRect);
                                    // The region built from the clip areas is used only for
                                    // subtraction and is released right after the region is
                                    // closed.
                                    Routines2D r2d = ibjbf(
                                        deya_constantLine,
                                        dect_axisx.m_dMinimum,
                                        dect_axisx.m_dMaximum,
                                        deub_graphSegmentTop,
                                        dewm_graphSegmentHeight);
                                    lmtlq.ClipRegion_Subtract(r2d);
                                    lmtlq.ClipRegion_End();
                                    RoutinesBase.Dispose(r2d);
                                }

                                lmtlq.ClipRegion_SetClipRectangle(clipRect);
                                lmtlq.DrawRegion(
                                    lepi_path,
                                    true);

                                if (deya_constantLine.m_aClipAreas != null)
                                {
                                    lmtlq.ClipRegion_Restore();
                                }

                                // The path belongs to this method and is disposed after each
                                // line's draw.
                                lepi_path.Dispose();
                                RoutinesBase.cfdum(ref deya_constantLine.naucv);
                            }
                        }
                    }
                }
            }
        }        

        /// <summary>
        /// Draws one XY annotation in a fixed order: shadow, body, fill, border, text. Positioning
        /// comes from either a bar (scale-break segment) or the two axis values. Returns the clip
        /// area used, limited to the graph area when the annotation is confined to the margins.
        /// Returns RectangleRD.Empty when nothing is drawn.
        /// </summary>
        RectangleRD ibjax(        
            double debk_value1,
            double debl_value2, 
            int delv_coordSystem, 
            int delj_depthIndex, 
            RectangleRD delw_subGraphMargins,
            AnnotationXY dely_annotation, 
            BarRD delx_bar = null)
        {
            // Lazy binding: the view, text style and both axes are attached on first use, so a
            // newly added annotation can be drawn without prior setup.
            if (dely_annotation.pabli(m_viewXY) == false)
                dely_annotation.ChangeParentChartNode(m_viewXY);

            if (dely_annotation.m_textStyle != null)
                dely_annotation.m_textStyle.ChangeParentChartNode(dely_annotation);

            if (dely_annotation.natkp == null)
                dely_annotation.hmqun(dely_annotation.m_iAssignXAxisIndex);

            if (dely_annotation.natkq == null)
                dely_annotation.hmqum(dely_annotation.m_iAssignYAxisIndex);

            // If the draw data cannot be prepared, the annotation's cached draw data is freed and
            // nothing is drawn.
            if (dely_annotation.hmqus(delv_coordSystem, delj_depthIndex, delx_bar) == false) {
                dely_annotation.FreeDrawData(Display.s23(3134));
                return RectangleRD.Empty;
            }

            dely_annotation.m_rectText = RectangleRD.Empty;

            //position by bar or by axis values
            if (delx_bar != null) {
                // A negative width marks the case where there is no sub-graph. In that case an
                // annotation confined to the graph margins is not drawn at all. Any other
                // annotation is drawn only if its rotated box overlaps the axis area of the
                // current coordinate system.
                if (delw_subGraphMargins.Width < 0f) {
                    if (dely_annotation.m_bLimitInsideGraphMargins) {
                        return RectangleRD.Empty;
                    }
                    PointFloat barPoint = dely_annotation.ywnjw(delx_bar.oqoio, delx_bar.oqoip, 0);
                    SizeFloat barSize = dely_annotation.svdgl(delx_bar.oqoio, delx_bar.oqoip, 0);
                    RectangleRD barRectangle = new RectangleRD(
                        barPoint.X - barSize.Width / 2f,
                        barPoint.Y - barSize.Height / 2f,
                        barSize.Width,
                        barSize.Height);
                    if (dely_annotation.natkp != null) {
                        if (delv_coordSystem == 0 && !MathRoutines.RectangleIntersect(barRectangle, dely_annotation.m_dAngle, dely_annotation.natkp.navbl, 0)) {
                            return RectangleRD.Empty;
                        }
                        if (delv_coordSystem == 1 && !MathRoutines.RectangleIntersect(barRectangle, dely_annotation.m_dAngle, dely_annotation.natkp.navbm, 0)) {
                            return RectangleRD.Empty;
                        }
                    }
                }
                // Annotations sized by axis value boundaries take their box from the bar. All
                // others are placed at the bar's two values.
                if (dely_annotation.m_sizing == AnnotationXYSizing.AxisValuesBoundaries) {
                    dely_annotation.hmqut(delx_bar, delv_coordSystem, true);
                }
                else {
                    dely_annotation.pablz(delx_bar.oqoio, delx_bar.oqoip, delv_coordSystem);
                }
            }
            else {
                dely_annotation.pablz(debk_value1, debl_value2, delv_coordSystem);
            }
            // Marks this coordinate system as drawn for the annotation.
            dely_annotation.navfi[delv_coordSystem] = true;
            
            //clipping depending on axis overlappping
            AxisX axisX = null;
            bool limitAnnotationsToOverlapRegion = false;
            XAxisScrollMode scrollMode = XAxisScrollMode.None;
            RectangleRD clipArea = new RectangleRD(0, 0, lmtct, lmtcs);
            RectangleRD restoreClipArea = clipArea;
            RoutinesBase r2d = null;
            if (dely_annotation.natkp != null) {
                axisX = dely_annotation.natkp;
                scrollMode = axisX.m_enumScrollMode;
                // Limiting to the overlap region applies only with multiple axis segments,
                // clip-on-scale-break enabled, coordinate system 0 and no scroll mode. This is the
                // only case that skips the direct graph-area clip.
                limitAnnotationsToOverlapRegion = axisX.xqrnb(delv_coordSystem) && 
                    dely_annotation.m_bClipOnScaleBreak && 
                        delv_coordSystem == 0 && scrollMode == XAxisScrollMode.None;
                
                if ((scrollMode == XAxisScrollMode.None || scrollMode == XAxisScrollMode.Scrolling) && !limitAnnotationsToOverlapRegion) {
                    // A confined annotation clips simply to the axis rectangle, so no clip region
                    // is built and the region used below stays null.
                    if (dely_annotation.m_bLimitInsideGraphMargins) {
                        clipArea = axisX.navbl;
                        restoreClipArea = clipArea;
                    }
                    else
                    {
                        // In every other case the clip rectangles and an optional clip region are
                        // computed together. The region, when there is one, is disposed at the end
                        // of this method.
                        r2d = ibiyi(delv_coordSystem, delj_depthIndex, dely_annotation, delx_bar, limitAnnotationsToOverlapRegion, ref clipArea, ref restoreClipArea, false);                        
                    }
                }
                else
                {
                    r2d = ibiyi(delv_coordSystem, delj_depthIndex, dely_annotation, delx_bar, limitAnnotationsToOverlapRegion, ref clipArea, ref restoreClipArea, false);
                }
            }
            else {
                r2d = ibiyi(delv_coordSystem, delj_depthIndex, dely_annotation, delx_bar, limitAnnotationsToOverlapRegion, ref clipArea, ref restoreClipArea, false);                
            }

            //initial clip
            RectangleRD initCea = lmtlq.ClipRegion_GetClipRectangle();            

            //inits
            PointFloat rotationPoint;
            // The position and size sets are cached per coordinate system. Index 0 and 1 must stay
            // paired with the same choice made elsewhere for this annotation.
            SizeFloat areaSize;
            PointFloat pointBoundaries1;
            PointFloat pointBoundaries2;
            if (delv_coordSystem == 0) {
                rotationPoint = dely_annotation.navgj;
                areaSize = dely_annotation.navgl;

                pointBoundaries1 = dely_annotation.navfy;
                pointBoundaries2 = dely_annotation.navga;
            }
            else {
                rotationPoint = dely_annotation.navgk;
                areaSize = dely_annotation.navgm;

                pointBoundaries1 = dely_annotation.navfz;
                pointBoundaries2 = dely_annotation.navgb;
            }           
            
            //shadow
            if (dely_annotation.m_style != AnnotationStyle.Arrow && dely_annotation.m_shadow.m_bVisible && dely_annotation.navfg != null) {
                RectangleRD annotationRectangle = new RectangleRD(
                    rotationPoint.X - areaSize.Width / 2f + dely_annotation.m_shadow.m_offset.m_iX,
                    rotationPoint.Y - areaSize.Height / 2f + dely_annotation.m_shadow.m_offset.m_iY,
                    areaSize.Width,
                    areaSize.Height);

                lmtlq.ClipRegion_SetClipRectangle(clipArea);
                lmtlq.ClipRegion_Begin();

                //scale breaks
                AddMaskGeometry(dely_annotation.navfg);

                lmtlq.ClipRegion_Add(r2d);

                lmtlq.ClipRegion_End();

                // This is a temporary solid fill using the shadow color. It is disposed after
                // drawing so it does not persist.
                Fill fill = new Fill(null);
                fill.m_color = dely_annotation.m_shadow.color;
                fill.m_enumGradientFillType = GradientFill.Solid;
                
                DrawRectFillRotatedBorderedGDI(
                    annotationRectangle,
                    dely_annotation.navgn,
                    fill,
                    false,
                    RectangleRD.Empty,
                    dely_annotation.m_dAngle,
                    StatusConstants.RotationPoints.Center,
                    0,
                    ColorRD.Transparent,
                    ColorRD.Transparent);

                lmtlq.ClipRegion_Restore();

                fill.Dispose();
            }
            
            //body
            if (dely_annotation.navfb != null) {
                // The body is clipped to the restore rectangle and to the scale-break and
                // annotation regions. Every branch opens a clip region that is closed later by the
                // restore call.
                lmtlq.ClipRegion_SetClipRectangle(restoreClipArea);

                // This path opens the region without a Begin call. It relies on the rendering
                // method set just before it to start the stencil.
                if (dely_annotation.pablr() && dely_annotation.navff != null) {
                    lmtlq.GPU_SetGeometryColor(lmtfs);
                    if (dely_annotation.m_bLimitInsideGraphMargins) {
                        lmtlq.GPU_SetRenderingMethod(m_ddFillChartStencilGDI);
                    }
                    else {
                        lmtlq.GPU_SetRenderingMethod(lmtlt);
                    }
                                
                    //scale breaks
                    lmtlq.ClipRegion_Add(dely_annotation.navff);
                    lmtlq.ClipRegion_Add(r2d);
                    lmtlq.ClipRegion_End();
                } else {
                    ibjba(dely_annotation, r2d);
                }

                // The main body is drawn first, then the two optional extra regions, all under the
                // same clip.
                lmtlq.FillRegion(dely_annotation.navfb);
                if (dely_annotation.navfc != null) {
                    lmtlq.FillRegion(dely_annotation.navfc);
                }
                if (dely_annotation.navfd != null) {
                    lmtlq.FillRegion(dely_annotation.navfd);
                }
                
                // The clip is restored only when one of the two regions was added. This matches
                // the branch that opened it.
                ibjaz(dely_annotation.navff, r2d);
            }
            
            //rest - limit rendering inside axis scale and graphmargins
            lmtlq.ClipRegion_SetClipRectangle(clipArea);
            
            // In overlap-limited mode, fill, border and text are drawn only when the flag checked
            // here allows it.
            if (!limitAnnotationsToOverlapRegion || dely_annotation.navhm) {
                //scale breaks
                if (dely_annotation.navff != null && dely_annotation.m_fill.m_enumStyle != EnumRectangleFill.Invisible && dely_annotation.pablr()) {
                    lmtlq.ClipRegion_Begin();
                    AddMaskGeometry(dely_annotation.navff);
                    lmtlq.ClipRegion_Add(r2d);
                    lmtlq.ClipRegion_End();
                    RectangleRD fillRectangle = new RectangleRD(
                        rotationPoint.X - areaSize.Width / 2f,
                        rotationPoint.Y - areaSize.Height / 2f,
                        areaSize.Width,
                        areaSize.Height);

                    DrawRectFillRotatedBorderedGDI(
                        fillRectangle,
                        dely_annotation.navgn,
                        dely_annotation.m_fill,
                        false,
                        clipArea,
                        dely_annotation.m_dAngle,
                        StatusConstants.RotationPoints.Center,
                        0,
                        ColorRD.Transparent,
                        ColorRD.Transparent);

                    lmtlq.ClipRegion_Restore();
                }

                //border
                if (dely_annotation.m_bBorderVisible && dely_annotation.m_style != AnnotationStyle.Arrow && dely_annotation.navfe != null) {
                    ibjay(delv_coordSystem, dely_annotation, dely_annotation.navfe, r2d);
                }

                //text
                if (dely_annotation.m_textStyle.m_bVisible) {
                    // Text clipping depends on whether a region was opened. The returned flag
                    // tells whether a matching restore is needed.
                    bool debm_clipRegionEnded = ibjba(dely_annotation, r2d);
                    
                    ibjbb(
                        dely_annotation, 
                        pointBoundaries1, 
                        pointBoundaries2);
                    
                    if (debm_clipRegionEnded == true) {
                        lmtlq.ClipRegion_Restore();
                    }
                }
            }

            // The cached rectangle is cleared again, and the clip rectangle the caller had set is
            // put back before returning.
            dely_annotation.m_rectText = RectangleRD.Empty;
            if (r2d != null) r2d.Dispose();                       

            lmtlq.ClipRegion_SetClipRectangle(initCea);

            RectangleRD retVal = clipArea;
            if (dely_annotation.m_bLimitInsideGraphMargins) {
                retVal = RectangleRD.Intersect(retVal, m_viewXY.natrc);
            }

            return retVal;
        }

        /// <summary>
        /// Draws the annotation border region. A fully opaque border (alpha 255) is drawn directly
        /// as a region. A translucent one is filled with the border fill through a stencil made
        /// from the border path, so overlapping strokes are not blended twice.
        /// </summary>
        void ibjay(
            int delz_coordSystem,
            AnnotationXY dele_annotation, 
            Routines2D delr_redRoutines,
            RoutinesBase dely_clipRoutines)
        {
            // The clip is opened and restored only when a clip region is present. The translucent
            // branch always opens and restores one.
            if (dele_annotation.m_lineStyleBorder.natja.A == 255) {
                if (dely_clipRoutines != null) {
                    lmtlq.GPU_SetGeometryColor(lmtfs);
                    lmtlq.GPU_SetRenderingMethod(delr_redRoutines);
                    lmtlq.ClipRegion_Add(dely_clipRoutines);
                    lmtlq.ClipRegion_End();
                }
                lmtlq.DrawRegion(
                    delr_redRoutines, 
                    true);
                if (dely_clipRoutines != null) {
                    lmtlq.ClipRegion_Restore();
                }
            }
            else {                
                lmtlq.GPU_SetGeometryColor(lmtfs);
                lmtlq.GPU_SetRenderingMethod(delr_redRoutines);
                if (dely_clipRoutines != null) {
                    lmtlq.ClipRegion_Add(dely_clipRoutines);
                }
                lmtlq.ClipRegion_End();

                RectangleRD eled_border;
              
                if (delz_coordSystem == 0) {
                    eled_border = dele_annotation.navge;
                }
                else {
                    eled_border = dele_annotation.navgf;
                }
                
                // Copying the line color into the border fill makes the fill use the border's
                // alpha.
                dele_annotation.m_fillBorder.m_color = dele_annotation.m_lineStyleBorder.natja;        //apply line's alpha to the border fill
                DrawRectFillRotatedBorderedGDI(
                    eled_border,
                    new PointFloat(0.5f, 0.5f),
                    dele_annotation.m_fillBorder,
                    false,
                    RectangleRD.Empty,
                    0,
                    StatusConstants.RotationPoints.Center,
                    0,
                    ColorRD.Transparent,
                    ColorRD.Transparent);

                lmtlq.ClipRegion_Restore();
            }
        }

        /// <summary>
        /// Restores the clip region only when at least one of the two regions exists. This must
        /// match the code that opened it.
        /// </summary>
        void ibjaz(RoutinesBase delv_clipRoutines1, RoutinesBase delw_clipRoutines2)
        {
            if(delv_clipRoutines1 != null || delw_clipRoutines2 != null) lmtlq.ClipRegion_Restore();
        }

        /// <summary>
        /// Opens a stencil clip from the given region when it is not null, using the rendering
        /// method for the confined or the free mode. Returns true only when it opened one, so the
        /// caller knows whether it must call restore.
        /// </summary>
        bool ibjba(AnnotationXY delx_annotation, RoutinesBase dely_redRoutines)
        {
            if (dely_redRoutines != null) {
                lmtlq.GPU_SetGeometryColor(lmtfs);           
                if (delx_annotation.m_bLimitInsideGraphMargins) {
                    lmtlq.GPU_SetRenderingMethod(m_ddFillChartStencilGDI);
                }
                else {
                    lmtlq.GPU_SetRenderingMethod(lmtlt);
                }

                lmtlq.ClipRegion_Add(dely_redRoutines);
                lmtlq.ClipRegion_End();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Draws the annotation's text rows. Rows are stacked downward from the top of the box and
        /// aligned to the box edges or its center, then rotated about the rounded anchor point. All
        /// text shadows are emitted before any row text, so no shadow covers a row.
        /// </summary>
        void ibjbb(
            AnnotationXY deld_annotation,
            PointFloat deme_pointBoundaries1,
            PointFloat denf_pointBoundaries2)
        {
            // The rotation center is truncated to whole pixels so rotated text does not shift by a
            // subpixel between frames.
            PointFloat tempRoundPoint = new PointFloat((int)deme_pointBoundaries1.X, (int)deme_pointBoundaries1.Y);
            TextStyleBase tb = deld_annotation.m_textStyle.m_font;
            
            deld_annotation.pablk(true);
            
            PointFloat point;
            TextRendering tr;
            RectangleRD annotationRectangle = deld_annotation.m_rectText;
            
			// The anchor is moved by the offset from the relative anchor to the box center. For
			// example, width 100 and anchor X 0.2 give 100 × 0.3 = 30 px to the right.
			PointFloat pointRelativeToMidDown = new PointFloat(annotationRectangle.Width * (0.5f - denf_pointBoundaries2.X), annotationRectangle.Height * (0.5f - denf_pointBoundaries2.Y));
			deme_pointBoundaries1.X = tempRoundPoint.X + (float)MathRoutines.RoundToInt(pointRelativeToMidDown.X);
			deme_pointBoundaries1.Y = tempRoundPoint.Y + (float)MathRoutines.RoundToInt(pointRelativeToMidDown.Y);
			float halfWidthOfText = annotationRectangle.Width / 2f;
			float leftBoundaryOfText = deme_pointBoundaries1.X - halfWidthOfText;
			float rightBoundaryOfText = deme_pointBoundaries1.X + halfWidthOfText;

            PointFloat annotationTextCenterPoint = new PointFloat(0.5f, 0.5f);
            float textRadAngle = SharpDX.MathUtil.DegreesToRadians((float)deld_annotation.m_dAngle);
            RectangleRD textRectangle = new RectangleRD();
            // Rows start at the top of the box. The first row adds half its height so positions
            // refer to row centers. For example, box height 60 with row height 20 puts the first
            // row center at top + 10.
            float initialY = deme_pointBoundaries1.Y - annotationRectangle.Height / 2f;
            if (deld_annotation.m_iRowCount > 0)
            {
                textRectangle.Height = deld_annotation.m_fRowHeight;
                if (deld_annotation.m_textStyle.m_shadow.m_style != TextShadowStyle.None)
                {
                    for (int i = 0; i < deld_annotation.m_iRowCount; i++)
                    {
                        string text = deld_annotation.m_sRowStrings[i];
                        textRectangle.Width = deld_annotation.m_fRowWidths[i];
                        // The shadow pass and the text pass each advance Y in the same way, so
                        // shadows line up with the text rows.
                        if (i == 0) initialY += textRectangle.Height / 2f;
                        float tempXPos;
                        if (deld_annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left)
                        {
                            tempXPos = leftBoundaryOfText + textRectangle.Width / 2f;
                        }
                        else if (deld_annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right)
                        {
                            tempXPos = rightBoundaryOfText - textRectangle.Width / 2f;
                        }
                        else
                        {
                            tempXPos = deme_pointBoundaries1.X;
                        }
                        point = new PointFloat(tempXPos, initialY);
                        initialY += textRectangle.Height;
                        // Rotation is skipped for any whole multiple of 360 degrees.
                        if (deld_annotation.m_dAngle % 360 != 0)
                            AxisRoundBase.tyttr(
                                tempRoundPoint,
                                ref point,
                                textRadAngle);
                        TextShadow ts = deld_annotation.m_textStyle.m_shadow;                        
                        if (deld_annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                        {
                            PointFloat point2 = new PointFloat(point.X + ts.m_offset.m_iX, point.Y + ts.m_offset.m_iY);
                            RectangleRD rect = new RectangleRD(textRectangle.Location, textRectangle.Size);
                            //store drawdata and render later (we must draw all shadows first)
                            if (deld_annotation.m_bLayerGrouping)
                            {
                                tr = new TextRendering(
                                deld_annotation,
                                null,
                                text,
                                point2,
                                tb,
                                deld_annotation.m_textStyle.m_colorRD,
                                ElvaRo.RenderingDefinitions.EnumTextRenderingReason.valueMarker,
                                ElvaRo.RenderingDefinitions.EnumTextRenderingReason.valueMarker,
                                deld_annotation.m_dAngle,
                                ref rect,
                                false);

                                tr.osove = annotationTextCenterPoint;
                                deld_annotation.navgu.Add(tr);
                            }
                            else
                            {
                                lmtlq.TextOut(
                                text,
                                point2,
                                annotationTextCenterPoint,
                                ElvaRo.RenderingDefinitions.EnumTextRenderingReason.valueMarker,
                                ElvaRo.RenderingDefinitions.EnumTextRenderingReason.valueMarker,
                                tb,
                                deld_annotation.m_textStyle.m_shadow.m_color,
                                deld_annotation.m_dAngle,
                                ref rect);
                            }
                        }
                        else if (deld_annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                        {
                            // These are the eight neighbor offsets, one pixel each, that form a
                            // high-contrast outline around the text.
                            int[] xPoints = {1, 1, 1, 0, -1, -1, -1, 0};
                            int[] yPoints = {-1, 0, 1, 1, 1, 0, -1, -1};
                            
                            for (int i2 = 0; i2 <= 7; i2++)
                            {
                                RectangleRD rect;
                                rect = new RectangleRD(textRectangle.Location, textRectangle.Size);
                                PointFloat point2 = new PointFloat(point.X + xPoints[i2], point.Y + yPoints[i2]);
                                if(deld_annotation.m_bLayerGrouping)
                                {
                                    tr = new TextRendering(
                                    deld_annotation,
                                    null,
                                    text,
                                    point2,
                                    tb,
                                    deld_annotation.m_textStyle.m_colorRD,
                                    ElvaRo.RenderingDefinitions.EnumTextRenderingReason.valueMarker,
                                    ElvaRo.RenderingDefinitions.EnumTextRenderingReason.valueMarker,
                                    deld_annotation.m_dAngle,
                                    ref rect,
                                    false);

                                    tr.osove = annotationTextCenterPoint;
                                    deld_annotation.navgu.Add(tr); 
                                }
                                else
                                {
                                    lmtlq.TextOut(
                                    text,
                                    point2,
                                    annotationTextCenterPoint,
                                    ElvaRo.RenderingDefinitions.EnumTextRenderingReason.valueMarker,
                                    ElvaRo.RenderingDefinitions.EnumTextRenderingReason.valueMarker,
                                    tb,
                                    deld_annotation.m_textStyle.m_shadow.m_contrastColor,
                                    deld_annotation.m_dAngle,
                                    ref rect);
                                }
                            }
                            
                        }
                    }
                    // Y is reset so the text pass starts again at the top.
                    initialY = deme_pointBoundaries1.Y - annotationRectangle.Height / 2f;
                }
                for (int i = 0; i < deld_annotation.m_iRowCount; i++)
                {
                    string text = deld_annotation.m_sRowStrings[i];
                    textRectangle.Width = deld_annotation.m_fRowWidths[i];
                    if (i == 0) initialY += textRectangle.Height / 2f;
                    float tempXPos;
                    if (deld_annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left)
                    {
                        tempXPos = leftBoundaryOfText + textRectangle.Width / 2f;
                    }
                    else if (deld_annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right)
                    {
                        tempXPos = rightBoundaryOfText - textRectangle.Width / 2f;
                    }
                    else
                    {
                        tempXPos = deme_pointBoundaries1.X;
                    }
                    point = new PointFloat(tempXPos, initialY);
                    initialY += textRectangle.Height;
                    // Blank rows are skipped but still advance Y, so empty lines keep their space.
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        if (deld_annotation.m_dAngle % 360 != 0)
                            AxisRoundBase.tyttr(
                                tempRoundPoint,
                                ref point,
                                textRadAngle);
                        //store drawdata to be rendered later (for example grouped mode depth sorting before render)
                        if (deld_annotation.m_bLayerGrouping)
                        {
                            tr = new TextRendering(
                                deld_annotation,
                                null,
                                text,
                                point,
                                tb,
                                deld_annotation.m_textStyle.m_colorRD,
                                ElvaRo.RenderingDefinitions.EnumTextRenderingReason.valueMarker,
                                ElvaRo.RenderingDefinitions.EnumTextRenderingReason.valueMarker,
                                deld_annotation.m_dAngle,
                                ref textRectangle,
                                false);

                            tr.osove = annotationTextCenterPoint;
                            deld_annotation.navgu.Add(tr);
                        }
                        else
                        {
                            lmtlq.TextOut(
                                text,
                                point,
                                annotationTextCenterPoint,
                                ElvaRo.RenderingDefinitions.EnumTextRenderingReason.valueMarker,
                                ElvaRo.RenderingDefinitions.EnumTextRenderingReason.valueMarker,
                                tb,
                                deld_annotation.m_textStyle.m_colorRD,
                                deld_annotation.m_dAngle,
                                ref textRectangle);
                        }                        
                    }
                }
            }
        }

        /// <summary>
        /// Draws the major grid lines of this X axis for one gap segment and depth. It does nothing
        /// when the grid is missing or hidden. The label lists are required by the callee and are
        /// discarded afterward.
        /// </summary>
        void ibjbc(
                    AxisX dgdg_axisx,
                    int dghy_gapViewsegId,
                    int dgic_depthId,
                    double dgjw_minY,
                    double dgkq_maxY,
                    int dglo_graphSideX,
                    BarRD dgms_bar)
        {
            GridLines majorGrid = dgdg_axisx.m_majorGrid;
            if (majorGrid != null &&
                majorGrid.m_bVisible) {
                List<TextRendering> edontestEtiquet1, edontestEtiquet2, edontestEtiquet3;
                edontestEtiquet1 = new List<TextRendering>();
                edontestEtiquet2 = new List<TextRendering>();
                edontestEtiquet3 = new List<TextRendering>();
                ibiwl(
                        dgdg_axisx,
                        dghy_gapViewsegId,
                        dgic_depthId,
                        m_viewXY.m_iMarginTop,
                        m_viewXY.natrb.Height,
                        0,
                        dgjw_minY,
                        dgkq_maxY,
                        false,
                        false,
                        false,
                        true,
                        false,
                        ref edontestEtiquet1,
                        ref edontestEtiquet2,
                        ref edontestEtiquet3,
                        false,
                        dgms_bar);
            }
        }

    }
}
