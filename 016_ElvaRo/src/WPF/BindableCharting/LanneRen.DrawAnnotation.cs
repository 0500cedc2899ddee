/*
 * Renders one XY annotation for one sweep page: its shadow, arrow line, fill, border, text and,
 * when selected or hovered, its editing nibs. DrawAnnotation first makes the annotation's owner
 * and axis links valid and rebuilds its cached geometry when needed. It then picks the page-0 or
 * page-1 set of cached draw data and works out clip rectangles, plus an optional stencil exclusion
 * shape from PrepareAnnotationXYClipping. Each layer is drawn through m_rd with stencil and
 * clip-rectangle state that the next layer resets. DrawAnnotationTitleAndShadow lays the measured
 * text rows out around an anchor and either draws them at once or queues them as batch items on
 * the annotation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.Serialization;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngines.Gdi;
using static ElvaRo.WPF.BindableCharting.UserInteractiveObject; // nested InteractionState

namespace ElvaRo.WPF.BindableCharting
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
    {
        #region Annotation rendering


            /// <summary>
            /// Returns rectClip unchanged once the annotation has been drawn, or RectangleRD.Empty
            /// when it is skipped as outside the graph or outside the sweep page. When ar is given,
            /// geometry is rebuilt against that axis range every call. Without ar, the cached page
            /// data is rebuilt only when its dirty flag is set.
            /// </summary>
            private ElvaRo.RenderingDefinitions.RectangleRD DrawAnnotation(double xAxisMin, double xAxisMax, int sweepPageIndex, int sweepPageCount, 
            ElvaRo.RenderingDefinitions.RectangleRD rectClip, ElvaRo.WPF.BindableCharting.Annotations.AnnotationXY annotation, AxisRange ar = null)
{
    #region Preliminary
    // Re-links the annotation to this chart's XY view when its owner chain no longer matches. The
    // text style is then re-parented to the annotation, so both links are in place before geometry
    // is rebuilt.
    if (!annotation.OwnerAndChartValid(m_viewXY)) // Needed when lists are edited at runtime.
        annotation.SetSubNodeOwners(m_viewXY);

    if (annotation.m_textStyle != null)
        annotation.m_textStyle.SetSubNodeOwners(annotation);

    // Resolves the axis objects from the stored indices only when they are still unassigned. Later
    // code reads m_axisX and m_axisY directly.
    if (annotation.m_axisX == null)
        annotation.SetXAxisIndex(annotation.m_iAssignXAxisIndex);

    if (annotation.m_axisY == null)
        annotation.SetYAxisIndex(annotation.m_iAssignYAxisIndex);
    
    // Early exit before any render state changes, so a skipped annotation leaves clip, stencil and
    // anti-alias settings untouched.
    if (annotation.IsInsideGraph(sweepPageIndex, sweepPageCount, ar) == false)
        return ElvaRo.RenderingDefinitions.RectangleRD.Empty;

    // The ar branch always rebuilds geometry for the given range. It also runs the extra
    // visibility test below, which applies only when the caller passes a negative-width rectClip.
    if (ar != null)
    {
        if (rectClip.Width < 0)
        {
            // Annotations limited to the graph margins are dropped outright in this negative-width
            // case. Other annotations are tested against the sweep page clip rectangle instead.
            if (annotation.m_bLimitInsideGraphMargins)
                return ElvaRo.RenderingDefinitions.RectangleRD.Empty;

            // The location and size are taken in screen coordinates for the range
            // ar.Minimum..ar.Maximum with page index 0. They form a box centred on the location.
            // For example, a location of (200,100) with size 80x40 gives the rectangle
            // (160,80,80,40).
            ElvaRo.RenderingDefinitions.PointFloat pnAnnotationLoc = annotation.GetLocationCoordinate(ar.Minimum, ar.Maximum, 0);
            ElvaRo.RenderingDefinitions.SizeFloat szAnnotationSize = annotation.GetSizeInScreenCoordinates(ar.Minimum, ar.Maximum, 0);
            ElvaRo.RenderingDefinitions.RectangleRD rectAnnotation = new ElvaRo.RenderingDefinitions.RectangleRD(pnAnnotationLoc.X - szAnnotationSize.Width / 2,
                                                                                                        pnAnnotationLoc.Y - szAnnotationSize.Height / 2,
                                                                                                        szAnnotationSize.Width,
                                                                                                        szAnnotationSize.Height);
            // The rotated box is checked against the clip rectangle of the page being drawn. If
            // they do not intersect, nothing is drawn for that page. Page indices other than 0 and
            // 1 skip this test.
            if (annotation.m_axisX != null)
            {
                if (sweepPageIndex == 0 && !MathRoutines.RectangleIntersect(rectAnnotation, annotation.m_dAngle, annotation.m_axisX.m_rectClipSweepPage0, 0))
                    return ElvaRo.RenderingDefinitions.RectangleRD.Empty;

                if (sweepPageIndex == 1 && !MathRoutines.RectangleIntersect(rectAnnotation, annotation.m_dAngle, annotation.m_axisX.m_rectClipSweepPage1, 0))
                    return ElvaRo.RenderingDefinitions.RectangleRD.Empty;
            }
        }

        // AxisValuesBoundaries sizing needs the whole AxisRange to place the box edges at axis
        // values. Other sizings only need its minimum and maximum.
        if (annotation.m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
            annotation.RebuildDrawData(ar, sweepPageIndex, false);
        else
            annotation.RebuildDrawData(ar.Minimum, ar.Maximum, sweepPageIndex);
    }
    else if (annotation.m_aIsDrawDataDirty[sweepPageIndex])
        annotation.RebuildDrawData(xAxisMin, xAxisMax, sweepPageIndex);
   
    // The X axis and its scroll mode are read once here. The scale-break clip flag is then used
    // both for clipping and to decide whether the body is drawn at all.
    ElvaRo.WPF.BindableCharting.Axes.AxisX axis = null;
    bool bAxisOverlappingEnabledScaleBreaks = false;
    ElvaRo.WPF.BindableCharting.XAxisScrollMode eAxisScrollMode = XAxisScrollMode.None;
    if (annotation.m_axisX != null)
    {
        axis = (annotation.m_axisX as AxisX);
        eAxisScrollMode = axis.m_enumScrollMode;
        // Scale-break clipping applies only on page 0 with scroll mode None. The axis must have
        // overlapping enabled scale breaks on that page, and the annotation must opt in through
        // m_bClipOnScaleBreak.
        bAxisOverlappingEnabledScaleBreaks = axis.HasOverlappingEnabledScaleBreaks(sweepPageIndex) && annotation.m_bClipOnScaleBreak && sweepPageIndex == 0 && eAxisScrollMode == ElvaRo.WPF.BindableCharting.XAxisScrollMode.None;
    }

    // Both clip rectangles default to the whole client area. ddClip stays null unless
    // PrepareAnnotationXYClipping builds exclusion rectangles.
    ElvaRo.RenderingDefinitions.RectangleRD rectClipFill = new ElvaRo.RenderingDefinitions.RectangleRD(0,0,m_iClientSizeW,m_iClientSizeH);
    ElvaRo.RenderingDefinitions.RectangleRD rectClipLine = rectClipFill;
    ElvaRo.RenderingEngine.DrawData ddClip = null;
    
    // In the simple case both fill and line are clipped to the axis page-0 clip rectangle by
    // rectangle alone, with no stencil. Every other case, including sweeping and scale-break
    // clipping, goes through PrepareAnnotationXYClipping. That call may narrow both rectangles by
    // reference and return a stencil shape that is cleared from the drawable area.
    if (axis != null && ((eAxisScrollMode == ElvaRo.WPF.BindableCharting.XAxisScrollMode.None || eAxisScrollMode == ElvaRo.WPF.BindableCharting.XAxisScrollMode.Scrolling) && bAxisOverlappingEnabledScaleBreaks == false && annotation.m_bLimitInsideGraphMargins))
    {
        // The page-0 rectangle is used here even when sweepPageIndex is 1.
        rectClipFill = axis.m_rectClipSweepPage0;
        rectClipLine = rectClipFill;
    }
    else
        ddClip = PrepareAnnotationXYClipping(sweepPageIndex, sweepPageCount, annotation, ar, bAxisOverlappingEnabledScaleBreaks, ref rectClipFill, ref rectClipLine, true);
    // Clipping done.
    
    ElvaRo.RenderingEngine.DrawData ddShadStencil = null; 
    ElvaRo.RenderingEngine.DrawData ddLineData = null; 
    ElvaRo.RenderingEngine.DrawData ddBeginArrowData = null; 
    ElvaRo.RenderingEngine.DrawData ddEndArrowData = null; 
    ElvaRo.RenderingEngine.DrawData ddFillStencil = null; 
    ElvaRo.RenderingEngine.DrawData ddBorder = null; 
    ElvaRo.RenderingEngine.DrawData ddBorderFill = null; 
    ElvaRo.RenderingEngine.DrawData ddSelectedStateTargetNib = null; 
    ElvaRo.RenderingEngine.DrawData ddSelectedStateRotationNib = null; 
    ElvaRo.RenderingEngine.DrawData[] ddSelectedStateResizeNibs = null; 
    ElvaRo.RenderingEngine.DrawData ddSelectedStateAnchorNib = null; 
    ElvaRo.RenderingDefinitions.PointFloat pnLoc;
    ElvaRo.RenderingDefinitions.SizeFloat szFillSize;
    ElvaRo.RenderingDefinitions.PointFloat pnTextLoc, pnTextAnchor;
    // The annotation keeps two complete sets of cached render data, one per sweep page. Every
    // later step reads only from the local copies chosen here, so page 1 never uses page-0
    // geometry.
    if (sweepPageIndex == 0)
    {
        pnLoc = annotation.m_pnRenderLocationCoord0;
        szFillSize = annotation.m_renderFillSize0;
        pnTextLoc = annotation.m_pnTextLocation0;
        pnTextAnchor = annotation.m_pnTextAnchor0; // Description of which part of the text must be fixed.
        
        ddShadStencil = annotation.m_ddShadowFillStencil0; 
        ddLineData = annotation.m_ddArrowLineDrawData0;
        ddBeginArrowData = annotation.m_ddArrowBeginTip0;
        ddEndArrowData = annotation.m_ddArrowEndTip0;
        ddFillStencil = annotation.m_ddFillStencil0;
        ddBorder = annotation.m_ddBorder0;
        ddBorderFill = annotation.m_ddBorderFill0;
        ddSelectedStateTargetNib = annotation.m_ddSelectedStateTargetNib0;
        ddSelectedStateRotationNib = annotation.m_ddSelectedStateRotationNib0;
        ddSelectedStateResizeNibs = annotation.m_aSelectedStateResizeNibsDD0;
        ddSelectedStateAnchorNib = annotation.m_ddSelectedStateAnchorNib0;
    }
    else
    {
        pnLoc = annotation.m_pnRenderLocationCoord1;
        szFillSize = annotation.m_renderFillSize1;
        pnTextLoc = annotation.m_pnTextLocation1;
        pnTextAnchor = annotation.m_pnTextAnchor1; // Description of which part of the text must be fixed.
        
        ddShadStencil = annotation.m_ddShadowFillStencil1; 
        ddLineData = annotation.m_ddArrowLineDrawData1;
        ddBeginArrowData = annotation.m_ddArrowBeginTip1;
        ddEndArrowData = annotation.m_ddArrowEndTip1;
        ddFillStencil = annotation.m_ddFillStencil1;
        ddBorder = annotation.m_ddBorder1;
        ddBorderFill = annotation.m_ddBorderFill1;
        ddSelectedStateTargetNib = annotation.m_ddSelectedStateTargetNib1;
        ddSelectedStateRotationNib = annotation.m_ddSelectedStateRotationNib1;
        ddSelectedStateResizeNibs = annotation.m_aSelectedStateResizeNibsDD1;
        ddSelectedStateAnchorNib = annotation.m_ddSelectedStateAnchorNib1;
    }
    #endregion Preliminary

    #region Shadow
        // Arrow-style annotations have no body and therefore no shadow.
        if (annotation.m_style != AnnotationStyle.Arrow)
        {
            if (annotation.m_shadow.m_bVisible && ddShadStencil != null)
            {
                // The shadow box is the fill box moved by the shadow offset. For example, location
                // (200,100), fill 80x40 and offset (3,3) give (163,83,80,40).
                ElvaRo.RenderingDefinitions.RectangleRD rtShadRect = new ElvaRo.RenderingDefinitions.RectangleRD(pnLoc.X - szFillSize.Width/2 + annotation.m_shadow.m_offset.m_iX,
                                                                                                        pnLoc.Y - szFillSize.Height/2 + annotation.m_shadow.m_offset.m_iY,
                                                                                                        szFillSize.Width,
                                                                                                        szFillSize.Height );


                // The shadow is confined to its stencil shape, minus any ddClip exclusion
                // rectangles. The stencil is cleared first so that no earlier marks remain.
                m_rd.SetClipRect(rectClipFill);
                m_rd.EnableAntiAlias(true);
                m_rd.ClearStencil(m_colorStencilClear, 0);
                m_rd.DrawDataAsStencil(ddShadStencil);
                m_rd.ClearDataFromStencil(ddClip);
        
                // A temporary solid fill in the shadow colour. It is disposed right after use
                // because it is not owned by the annotation.
                Fill shadFill = new Fill(null);
                shadFill.m_color = annotation.m_shadow.m_color;
                shadFill.m_enumGradientFillType = GradientFill.Solid;
               

                // Drawn with the same rotation anchor and angle as the body, so the shadow turns
                // together with the annotation.
                DrawRectFillRotatedBordered(rtShadRect, annotation.m_pnRenderFillAnchor, shadFill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, annotation.m_dAngle, BorderType.None, 0, ElvaRo.RenderingDefinitions.ColorRD.Transparent, ElvaRo.RenderingDefinitions.ColorRD.Transparent, true);
                m_rd.DisableStencil();
                m_rd.EnableAntiAlias(false);

                shadFill.Dispose();
            }
        }
        #endregion Shadow

        #region Line drawing
        // The arrow line and its tips are drawn before the body, so a filled body drawn later
        // covers any part of the line under it.
        if (ddLineData != null)
        {
            // Set clip rect
            m_rd.SetClipRect(rectClipLine);
            // First we handle the annotation.
            // Set preferences.
            bool bLineAntiAlias = (annotation.m_lineStyleArrow.m_enumAntiAliasing != ElvaRo.WPF.BindableCharting.LineAntialias.None);
            // Anti-aliasing is enabled only when the arrow line style asks for it. It is switched
            // off again after all three line branches.
            if (bLineAntiAlias)
                m_rd.EnableAntiAlias(true);

            // Then the separate types of fill.
            if (annotation.IsFilledStyle() && ddFillStencil != null)
            {
                // For filled styles, the stencil starts as the chart area, or the whole client
                // area when the annotation is not limited to the graph margins. The body shape and
                // any ddClip rectangles are then removed, so the line is drawn only outside the
                // body.
                m_rd.ClearStencil(m_colorStencilClear, 0);
                if (annotation.m_bLimitInsideGraphMargins)
                    m_rd.DrawDataAsStencil(m_ddFillChartStencil);
                else
                    m_rd.DrawDataAsStencil(m_ddFillWholeArea);

                m_rd.ClearDataFromStencil(ddFillStencil);
                if (ddClip != null)
                    m_rd.ClearDataFromStencil(ddClip);

                // Draw the line.
                m_rd.DrawWithDrawData(ddLineData);

                // The begin and end tips are optional. Each is drawn only when its draw data
                // exists.
                if (ddBeginArrowData != null)
                    m_rd.DrawWithDrawData(ddBeginArrowData);

                if (ddEndArrowData != null)
                    m_rd.DrawWithDrawData(ddEndArrowData);

                // Every branch ends with this call so that stencil state is reset the same way,
                // whatever stencil was used.
                DisableAnnotationStencil(ddFillStencil, ddClip);
            }
            else if (ddClip != null)
            {
                // When the body is not filled but exclusion rectangles exist, only the ddClip
                // stencil limits the line.
                ApplyStencilOnAnnotation(annotation, ddClip);
                m_rd.DrawWithDrawData(ddLineData);

                if (ddBeginArrowData != null)
                    m_rd.DrawWithDrawData(ddBeginArrowData);

                if (ddEndArrowData != null)
                    m_rd.DrawWithDrawData(ddEndArrowData);

                DisableAnnotationStencil(ddFillStencil, ddClip);
            }
            else
            {
                // With no fill stencil and no exclusion rectangles, the line relies on
                // rectClipLine alone.
                m_rd.DrawWithDrawData(ddLineData);

                if (ddBeginArrowData != null)
                    m_rd.DrawWithDrawData(ddBeginArrowData);
                if (ddEndArrowData != null)
                    m_rd.DrawWithDrawData(ddEndArrowData);

                DisableAnnotationStencil(ddFillStencil, ddClip);
            }

            if (bLineAntiAlias)
                m_rd.EnableAntiAlias(false);
        }
        #endregion Line drawing

        #region Fill and border 

        // The fill rectangle clip is restored here because line drawing switched to rectClipLine.
        m_rd.SetClipRect(rectClipFill);
        // With scale-break clipping active, the body, border, text and nibs are drawn only when
        // the annotation location lies inside the visible X range. Otherwise the stored location
        // test does not matter.
        if (bAxisOverlappingEnabledScaleBreaks == false || annotation.m_bLocationInsideXRange)
        {
            // AnnotationXY bodies.
                if (ddFillStencil != null)
                {
                    // When the border is hidden or the style is Arrow, the fill stencil is drawn
                    // with anti-aliasing on. Otherwise it is drawn with the current setting, and
                    // rounded styles also add their border-fill shape to the stencil.
                    bool bLimitToNoAA = (annotation.m_bBorderVisible == false || annotation.m_style == AnnotationStyle.Arrow);
                    if (bLimitToNoAA)
                        m_rd.EnableAntiAlias(true);

                    // The stencil marks the body shape, so the fill and highlight drawn below stay
                    // inside it.
                    m_rd.ClearStencil(m_colorStencilClear, 0);
                    m_rd.DrawDataAsStencil(ddFillStencil); 
                    if (bLimitToNoAA == false && ddBorderFill != null)
                    {
                        if (annotation.m_style == AnnotationStyle.RoundedCallout || annotation.m_style == AnnotationStyle.RoundedRectangle || annotation.m_style == AnnotationStyle.RoundedRectangleArrow)
                            m_rd.DrawDataAsStencil(ddBorderFill);
                    }

                    if (bLimitToNoAA)
                        m_rd.EnableAntiAlias(false);

                    //      Fills
                    Fill fill = annotation.m_fill;
                    // The fill style is saved so it can be restored after being changed for
                    // centre-laid bitmaps. Both the fill branch and the else branch write it back.
                    RectFillStyle eStyle = fill.m_enumStyle;
                    if (eStyle != RectFillStyle.None && annotation.IsFilledStyle())
                    {
                        // Bitmap fills set linear filtering on sampler 0 for both minification and
                        // magnification before drawing.
                        if (eStyle == RectFillStyle.Bitmap)
                        {
                            m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MinFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
                            m_rd.SetSamplerState(0, ElvaRo.RenderingDefinitions.SamplerState.MagFilter, ElvaRo.RenderingDefinitions.TextureFilter.Linear);
                        }

                        // The body box is centred on the render location with the cached fill
                        // size, in the same way as the shadow box but without an offset.
                        ElvaRo.RenderingDefinitions.RectangleRD rectMargined = new ElvaRo.RenderingDefinitions.RectangleRD(pnLoc.X - szFillSize.Width / 2,
                                                        pnLoc.Y - szFillSize.Height / 2,
                                                        szFillSize.Width,
                                                        szFillSize.Height);


                        // A centre-laid bitmap fill is drawn in two parts. The shared fill routine
                        // is switched to ColorOnly to draw only the tint colour, then the bitmap
                        // is drawn separately over the main box.
                        bool bBitmapFillAsTintedColor = (eStyle == RectFillStyle.Bitmap) && fill.m_bitmapFill != null && (fill.m_bitmapFill.m_enumLayout == BitmapFillLayout.Center);
                        if (bBitmapFillAsTintedColor)
                            fill.m_enumStyle = RectFillStyle.ColorOnly;

                        // Exclusion rectangles are removed from the body stencil just before the
                        // fill, so scale-break and sweep clipping also apply to the fill.
                        m_rd.ClearDataFromStencil(ddClip);
                        DrawRectFillRotatedBordered(rectMargined, annotation.m_pnRenderFillAnchor, fill, true, rectClipFill, annotation.m_dAngle, BorderType.None, 0, ElvaRo.RenderingDefinitions.ColorRD.Transparent, ElvaRo.RenderingDefinitions.ColorRD.Transparent, true);

                        // Let's check if we need to add a tinted bitmap to cover the whole annotation.
                        if (bBitmapFillAsTintedColor)
                        {
                            ElvaRo.RenderingDefinitions.RectangleRD rectFill;
                            if (sweepPageIndex == 0)
                                rectFill = annotation.m_rectMainBox0;
                            else
                                rectFill = annotation.m_rectMainBox1;

                            // The main box is truncated to whole pixels for the image placement
                            // rectangle. The unrounded box is still passed as the fill area.
                            ElvaRo.RenderingDefinitions.RectangleRD rectImage = new ElvaRo.RenderingDefinitions.RectangleRD((int)rectFill.Left,
                                                                                (int)rectFill.Top,
                                                                                (int)rectFill.Width,
                                                                                (int)rectFill.Height);

                            // Bitmap needs to be created if it has not been created before.
                            if (fill.m_bitmapFill.m_texture < 0)
                                fill.m_bitmapFill.m_texture = m_rd.CreateTexture(fill.m_bitmapFill.m_bitmapData, fill.m_bitmapFill.m_iImageAlpha);

                            // The texture is created on first use and its handle is kept on the
                            // bitmap fill, so later frames reuse it. The return value updates
                            // m_bContainsBitmaps.
                            m_bContainsBitmaps = m_rd.DrawRotatedTexturedRect(rectImage, rectFill, fill.m_bitmapFill.m_texture, (ElvaRo.RenderingDefinitions.BitmapFillLayout)fill.m_bitmapFill.m_enumLayout, fill.m_bitmapFill.m_iImageWidth, fill.m_bitmapFill.m_iImageHeight, fill.m_bitmapFill.m_imageTintColor, annotation.m_dAngle, 0);
                        }

                        // Restores the caller's fill style after the ColorOnly swap. This keeps
                        // the annotation's own Fill object as it was before this method ran.
                        fill.m_enumStyle = eStyle;

                        // The highlight is drawn while the annotation is selected and being
                        // interacted with, or whenever m_bForceHighlight is set. Only the Blink
                        // and Simple highlight modes paint an overlay.
                        bool bDrawMouseOverHighlight = (annotation.m_interactionState != InteractionState.None && annotation.m_bSelected) || annotation.m_bForceHighlight;
                        if (bDrawMouseOverHighlight && (annotation.m_mouseHighlight == Highlight.Blink || annotation.m_mouseHighlight == Highlight.Simple))
                        {
                            ElvaRo.RenderingDefinitions.ColorRD grad = DefaultColors.SimpleHighlightGradient.ToColorRD();
                            if (annotation.m_mouseHighlight == Highlight.Blink)
                            { 
                            // Blink uses the chart's shared blink colour and counts itself as an
                            // active effect through m_iActiveEffectCount.
                            grad = m_colorBlinkGradient;
                            m_iActiveEffectCount++;
                        }
                            else if (annotation.m_mouseHighlight == Highlight.Simple)
                                grad = DefaultColors.SimpleHighlightGradient.ToColorRD();

                            Fill highlightFill = new Fill(null);
                            // The highlight colour is applied at alpha 100 of 255, so the fill
                            // below shows through. It is drawn over the same box, anchor and angle
                            // as the body.
                            highlightFill.m_color = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(100, grad);
                            highlightFill.m_enumStyle = RectFillStyle.ColorOnly;
                            highlightFill.m_enumGradientFillType = GradientFill.Solid;
                            DrawRectFillRotatedBordered(rectMargined, annotation.m_pnRenderFillAnchor, highlightFill, true, rectClipFill, annotation.m_dAngle, BorderType.None, 0, ElvaRo.RenderingDefinitions.ColorRD.Transparent, ElvaRo.RenderingDefinitions.ColorRD.Transparent, true);
                            highlightFill.Dispose();
                        }
                    }
                    else
                        fill.m_enumStyle = eStyle;

                    // Ends the body stencil before borders and text, which set up their own
                    // stencil state.
                    m_rd.DisableStencil();
                }

                // Now we draw only the annotation body borders. The text is drawn so late to ensure that text is not hidden by gadgets.
                if (annotation.m_bBorderVisible && annotation.m_style != AnnotationStyle.Arrow )
                {
                    #region Border rendering.
                    // Border anti-aliasing follows the border line style and is reset afterwards
                    // only if it was turned on.
                    if (ddBorder != null)
                    {
                        bool bLineAntiAlias = (annotation.m_lineStyleBorder.m_enumAntiAliasing != ElvaRo.WPF.BindableCharting.LineAntialias.None);
                        m_rd.EnableAntiAlias(bLineAntiAlias);

                        // DrawAnnotationBorder receives ddClip so the border is clipped by the
                        // same exclusion rectangles as the fill.
                        DrawAnnotationBorder(sweepPageIndex, annotation, ddBorder, ddClip);

                        if (bLineAntiAlias)
                            m_rd.EnableAntiAlias(false);
                    }
                    #endregion Border rendering
                }
                // Text is drawn after the border and only when the text style is visible.
                // ApplyStencilOnAnnotation reports whether it enabled a stencil, and only in that
                // case is the stencil disabled again.
                if (bAxisOverlappingEnabledScaleBreaks == false || annotation.m_bLocationInsideXRange)
                {
                    if (annotation.m_textStyle.m_bVisible)
                    {
                        // Uses the text location and anchor cached for the current sweep page.
                        bool bStencilEnabled = ApplyStencilOnAnnotation(annotation, ddClip);
                        DrawAnnotationTitleAndShadow(annotation, pnTextLoc, pnTextAnchor);
                        if (bStencilEnabled)
                            m_rd.DisableStencil();
                    }
                }

                // Nibs appear while the annotation is selected or the mouse is over it. They are
                // drawn anti-aliased, inside the fill clip rectangle and any ddClip stencil.
                if (annotation.m_bSelected || annotation.m_eMouseOverState != AnnotationBase.MouseOverState.None)
                {
                    m_rd.EnableAntiAlias(true);
                    bool bStencilEnabled = ApplyStencilOnAnnotation(annotation, ddClip);
                    m_rd.SetClipRect(rectClipFill);
                    // The target and anchor nibs are drawn only when their draw data exists. The
                    // nib methods take the draw data by reference and may replace it locally.
                    if (ddSelectedStateTargetNib != null)
                        RenderAnnotationTargetNib(annotation, ref ddSelectedStateTargetNib, 100 / 2);

                    m_rd.SetClipRect(rectClipFill);
                    RenderAnnotationRotationAndResizeNibs(annotation, ref ddSelectedStateRotationNib, ddSelectedStateResizeNibs, 100 / 2);

                    if (ddSelectedStateAnchorNib != null)
                        RenderAnnotationAnchorNib(annotation, ref ddSelectedStateAnchorNib, 100 / 2);

                    // The stencil is turned off only if ApplyStencilOnAnnotation actually enabled
                    // it. Anti-aliasing is switched off in every case.
                    if (bStencilEnabled)
                        m_rd.DisableStencil();
                    m_rd.EnableAntiAlias(false);
                }
            }
        #endregion Fill and border

        // Renew clipping for rest of rendering operations.
        if (annotation.m_bLimitInsideGraphMargins)
            m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);

        // ddClip is built fresh on every call and belongs to this method, so it is disposed here
        // once all layers are drawn.
        if (ddClip != null)
            ddClip.Dispose();

        // Returning the caller's rectangle unchanged tells the caller that the annotation was
        // processed rather than skipped.
        return rectClip;
    }

    /// <summary>
    /// Builds the clip state for one annotation on one sweep page. rectClipFill and rectClipLine
    /// are narrowed by reference, and rectangles to be excluded are collected into one draw-data
    /// shape. Returns null when nothing needs excluding. Callers clear the returned shape from the
    /// stencil and dispose it. directXEngine chooses between m_rd and m_rdGDI to build the shape.
    /// </summary>
    private ElvaRo.RenderingEngine.DrawData PrepareAnnotationXYClipping(int sweepPageIndex, int sweepPageCount, ElvaRo.WPF.BindableCharting.Annotations.AnnotationXY annotation, 
            AxisRange ar, bool bClipOnScaleBreak, ref ElvaRo.RenderingDefinitions.RectangleRD rectClipFill, ref ElvaRo.RenderingDefinitions.RectangleRD rectClipLine, bool directXEngine)
    {
        // Each rectangle in this list is a region where the annotation must not appear.
        System.Collections.Generic.List<ElvaRo.RenderingDefinitions.RectangleRD> rectListClip = new System.Collections.Generic.List<ElvaRo.RenderingDefinitions.RectangleRD>(10);

        // When the annotation is limited to the graph margins, the four bands around the inner
        // graph rectangle are excluded. The left and right bands span the full client height, and
        // the top and bottom bands span only the graph width.
        if (annotation.m_bLimitInsideGraphMargins)
        {
            ElvaRo.RenderingDefinitions.RectangleRD rectLeftMarginClip = new ElvaRo.RenderingDefinitions.RectangleRD(0,
                                                        0,
                                                        m_viewXY.m_drawRoundGraphRectInside.Left,
                                                        m_iClientSizeH);

            ElvaRo.RenderingDefinitions.RectangleRD rectTopMarginClip = new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Left,
                                                        0,
                                                        m_viewXY.m_drawRoundGraphRectInside.Width,
                                                        m_viewXY.m_drawRoundGraphRectInside.Top);

            // The right band runs from the graph's right edge to the client's right edge. For
            // example, a graph ending at 700 in an 800-wide client gives a band 100 wide.
            ElvaRo.RenderingDefinitions.RectangleRD rectRightMarginClip = new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Right,
                                                                                                            0,
                                                                                                            m_iClientSizeW - m_viewXY.m_drawRoundGraphRectInside.Right,
                                                                                                            rectLeftMarginClip.Height);

            ElvaRo.RenderingDefinitions.RectangleRD rectBottomMarginClip = new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Left,
                                                                                                            m_viewXY.m_drawRoundGraphRectInside.Bottom,
                                                                                                            rectTopMarginClip.Width,
                                                                                                            m_iClientSizeH - m_viewXY.m_drawRoundGraphRectInside.Bottom);

            rectListClip.AddRange(new ElvaRo.RenderingDefinitions.RectangleRD[] {rectLeftMarginClip, rectTopMarginClip, rectRightMarginClip, rectBottomMarginClip });
        }

        // Sweeping X axes split the graph into two page rectangles. The other scroll modes are
        // handled in the else branch.
        if (annotation.m_axisX != null && annotation.m_axisX.m_enumScrollMode == ElvaRo.WPF.BindableCharting.XAxisScrollMode.Sweeping)
        {
            // A single page 0 is opened horizontally to the full client width, and its vertical
            // range is kept. rectClipLine is not changed in this case.
            if (sweepPageIndex == 0 && sweepPageCount == 1)
            {
                rectClipFill.X = 0;
                rectClipFill.Width = m_iClientSizeW;
            }
            else
            {
                if (annotation.m_bClipWhenXAxisSweeping)
                {
                    // Set new sweeping annotation clips
                    if (annotation.m_axisX.m_rectClipSweepPage0.Width <= 0)
                    {
                        // When page 0 has no width, the graph area on either side of page 1 is
                        // excluded. For example, with a graph from 100 to 700 and page 1 from 300
                        // to 500, the bands are 100..300 and 500..700.
                        ElvaRo.RenderingDefinitions.RectangleRD rectClipLeft = new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Left,
                                                                        m_viewXY.m_drawRoundGraphRectInside.Top,
                                                                        annotation.m_axisX.m_rectClipSweepPage1.Left - m_viewXY.m_drawRoundGraphRectInside.Left,
                                                                        m_viewXY.m_drawRoundGraphRectInside.Height);

                        ElvaRo.RenderingDefinitions.RectangleRD rectClipRight = new ElvaRo.RenderingDefinitions.RectangleRD(annotation.m_axisX.m_rectClipSweepPage1.Right,
                                                                        rectClipLeft.Top,
                                                                        m_viewXY.m_drawRoundGraphRectInside.Right - annotation.m_axisX.m_rectClipSweepPage1.Right,
                                                                        rectClipLeft.Height);

                        rectListClip.Add(rectClipLeft);
                        rectListClip.Add(rectClipRight);
                    }
                    else if (annotation.m_axisX.m_rectClipSweepPage1.Width <= 0)
                    {
                        // The mirror case: page 1 has no width, so the graph area on either side
                        // of page 0 is excluded.
                        ElvaRo.RenderingDefinitions.RectangleRD rectClipLeft = new ElvaRo.RenderingDefinitions.RectangleRD(m_viewXY.m_drawRoundGraphRectInside.Left,
                                                                        m_viewXY.m_drawRoundGraphRectInside.Top,
                                                                        annotation.m_axisX.m_rectClipSweepPage0.Left - m_viewXY.m_drawRoundGraphRectInside.Left,
                                                                        m_viewXY.m_drawRoundGraphRectInside.Height);

                        ElvaRo.RenderingDefinitions.RectangleRD rectClipRight = new ElvaRo.RenderingDefinitions.RectangleRD(annotation.m_axisX.m_rectClipSweepPage0.Right,
                                                                        rectClipLeft.Top,
                                                                        m_viewXY.m_drawRoundGraphRectInside.Right - annotation.m_axisX.m_rectClipSweepPage0.Right,
                                                                        rectClipLeft.Height);

                        rectListClip.Add(rectClipLeft);
                        rectListClip.Add(rectClipRight);
                    }
                    else
                    {
    
                        // When both pages have width, the gap between them is excluded. Its edges
                        // depend on whether the axis is reversed, which decides which page lies on
                        // the left.
                        if (annotation.m_axisX.m_bReversed)
                        {
                            // Reversed axis: the gap runs from page 0's right edge to page 1's
                            // left edge.
                            ElvaRo.RenderingDefinitions.RectangleRD rectClipOuter = new ElvaRo.RenderingDefinitions.RectangleRD(annotation.m_axisX.m_rectClipSweepPage0.Right,  // For spillage from first plot when its axis is inverted
                                                                        m_viewXY.m_drawRoundGraphRectInside.Top,
                                                                        annotation.m_axisX.m_rectClipSweepPage1.Left - annotation.m_axisX.m_rectClipSweepPage0.Right,
                                                                        m_viewXY.m_drawRoundGraphRectInside.Height);

                            rectListClip.Add(rectClipOuter);
                        }
                        else
                        {
                            // Normal axis: the gap runs from page 1's right edge to page 0's left
                            // edge.
                            ElvaRo.RenderingDefinitions.RectangleRD rectClipOuter = new ElvaRo.RenderingDefinitions.RectangleRD(annotation.m_axisX.m_rectClipSweepPage1.Right,   // For spillage from last plot when its axis is not inverted
                                                                        m_viewXY.m_drawRoundGraphRectInside.Top,
                                                                        annotation.m_axisX.m_rectClipSweepPage0.Left - annotation.m_axisX.m_rectClipSweepPage1.Right,
                                                                        m_viewXY.m_drawRoundGraphRectInside.Height);

                            rectListClip.Add(rectClipOuter);
                        }
                    }
                }
            }

            // With two pages, the fill rectangle is cut horizontally at the page boundary. Y and
            // height are then reset to the full client height, and the line clip takes the same
            // rectangle.
            if (sweepPageCount == 2)
            {
                bool bReversedXAxis = annotation.m_axisX.m_bReversed;

                if (sweepPageIndex == 0)
                {
                    if (bReversedXAxis)
                    {
                        // On a reversed axis, page 0 runs from the client's left edge up to page
                        // 1's left edge while page 0 has width. Otherwise page 0 gets the whole
                        // client area.
                        if (0 < annotation.m_axisX.m_rectClipSweepPage0.Width)
                        {
                            rectClipFill.X = 0;
                            rectClipFill.Width = annotation.m_axisX.m_rectClipSweepPage1.Left;
                        }
                        else
                            rectClipFill = new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, m_iClientSizeW, m_iClientSizeH);
                    }
                    else
                    {
                        // On a normal axis, page 0 starts at page 1's right edge and runs to the
                        // client's right edge, but only while both pages have width.
                        if (0 < annotation.m_axisX.m_rectClipSweepPage0.Width && 0 < annotation.m_axisX.m_rectClipSweepPage1.Width)
                        {
                            rectClipFill.X = annotation.m_axisX.m_rectClipSweepPage1.Right;
                            rectClipFill.Width = m_iClientSizeW - rectClipFill.X;
                        }
                        else
                            rectClipFill = new ElvaRo.RenderingDefinitions.RectangleRD(0, 0, m_iClientSizeW, m_iClientSizeH);														
                    }
                }
                else
                {
                    if (bReversedXAxis)
                    {
                        // Page 1 is cut at its own left or right edge. It takes the part of the
                        // client on the side opposite page 0.
                        rectClipFill.X = annotation.m_axisX.m_rectClipSweepPage1.Left;
                        rectClipFill.Width = m_iClientSizeW - rectClipFill.X;
                    }
                    else
                    {
                        rectClipFill.X = 0;
                        rectClipFill.Width = annotation.m_axisX.m_rectClipSweepPage1.Right;
                    }
                }

                // Whatever horizontal cut was chosen, the vertical range always covers the full
                // client height.
                rectClipFill.Y = 0;
                rectClipFill.Height = m_iClientSizeH;

                rectClipLine = rectClipFill;
            }
        }
        else
        {
            // Without sweeping, an axis range (for example a scale-break segment) narrows the fill
            // clip to that range's draw rectangle when the annotation is limited to the margins.
            // The line clip then copies the fill clip.
            if (ar != null)
            { 
                if (annotation.m_bLimitInsideGraphMargins)
                rectClipFill = ar.DrawRectangle;

                rectClipLine = rectClipFill;
                // For scale-break clipping, everything left of the range's draw rectangle and
                // everything from its right edge onwards is excluded. This keeps the annotation
                // inside its own segment.
                if (bClipOnScaleBreak)
                {
                    rectListClip.Add(new ElvaRo.RenderingDefinitions.RectangleRD(0,
                                                                    0,
                                                                    ar.DrawRectangle.X,
                                                                    m_iClientSizeH));

                    rectListClip.Add(new ElvaRo.RenderingDefinitions.RectangleRD(ar.DrawRectangle.Right,
                                                                    0,
                                                                    m_iClientSizeW,
                                                                    m_iClientSizeH));
                }
            }
        }

        // An empty list returns null, and callers must treat a null ddClip as no exclusion.
        if (0 < rectListClip.Count)
        {
            // DrawAnnotation always passes true here, so its shape is built by the same engine
            // that later uses it as a stencil.
            if (directXEngine)
                return m_rd.MakeRectListDrawData(rectListClip.ToArray(), ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, 0, ElvaRo.RenderingDefinitions.ColorRD.White);
            else
                return m_rdGDI.MakeRectListDrawData(rectListClip.ToArray(), ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, 0, ElvaRo.RenderingDefinitions.ColorRD.White);
        }
        else
            return null;
    }

    /// <summary>
    /// Lays out the measured text rows around the anchored text position and draws them, with an
    /// optional shadow pass first. With layer grouping each row becomes a BatchTextDrawItem on the
    /// annotation's batch list, otherwise it is drawn immediately. Every row is rotated about the
    /// text location by the annotation angle.
    /// </summary>
    private void DrawAnnotationTitleAndShadow(ElvaRo.WPF.BindableCharting.Annotations.AnnotationBase annotation, ElvaRo.RenderingDefinitions.PointFloat pnTextLoc,  ElvaRo.RenderingDefinitions.PointFloat pnTextAnchor)
    {
        ElvaRo.RenderingDefinitions.SharedFont f = annotation.m_textStyle.m_font;
        // The text location is truncated to whole pixels. It serves as both the layout origin and
        // the rotation pivot.
        ElvaRo.RenderingDefinitions.PointFloat locP = new ElvaRo.RenderingDefinitions.PointFloat((int)(pnTextLoc.X), (int)(pnTextLoc.Y));	
    
        ElvaRo.RenderingDefinitions.PointFloat ctr;

        ElvaRo.RenderingDefinitions.BatchTextDrawItem drItemBatch;
        ElvaRo.WPF.BindableCharting.Annotations.AnnotationBase annot = annotation as ElvaRo.WPF.BindableCharting.Annotations.AnnotationBase;

        // Throws ArgumentException when the cast gives null.
        if (annot == null)
            throw new System.ArgumentException("Invalid annotation");

        // Re-measures the text first, so the measured rectangle, row count, row height, row
        // strings and row widths read below are up to date.
        annot.MeasureAnnotation(false);
        ElvaRo.RenderingDefinitions.RectangleRD rectAnchoredText = annotation.m_rectTextMeasured;
        // Moves from the anchor point to the text box centre. For example, width 80 with anchor X
        // 0 gives +40 (the location is the left edge), anchor X 1 gives -40, and anchor X 0.5
        // gives 0.
        ElvaRo.RenderingDefinitions.PointFloat anchorSignedOffset = new ElvaRo.RenderingDefinitions.PointFloat(rectAnchoredText.Width * (0.5f - pnTextAnchor.X), rectAnchoredText.Height * (0.5f - pnTextAnchor.Y));

        // Assign the values relative to the anchor to the initial center of the text box.
        float centerX = locP.X + MathRoutines.RoundToInt(anchorSignedOffset.X);
        // Offsets are rounded to whole pixels, so the centre stays on the pixel grid together with
        // locP.
        float centerY = locP.Y + MathRoutines.RoundToInt(anchorSignedOffset.Y);

        // lineLeft and lineRight are the edges of the whole text block. Left and right aligned
        // rows are placed against them.
        float halfWidth = rectAnchoredText.Width / 2;
        float lineLeft = centerX - halfWidth;
        float lineRight = centerX + halfWidth;

        // Every row is drawn centred on its own computed point, so the renderer anchor is fixed at
        // the middle.
        ElvaRo.RenderingDefinitions.PointFloat anchor = new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f);
        // The annotation angle is given in degrees and converted once here for RotateAround.
        float angleRad = SharpDX.MathUtil.DegreesToRadians((float)annotation.m_dAngle);

        // Then rendering.
        ElvaRo.RenderingDefinitions.RectangleRD rectMeasured;
        rectMeasured = new ElvaRo.RenderingDefinitions.RectangleRD();

        // yPos starts at the top of the text block.
        float yPos = centerY - rectAnchoredText.Height / 2;
        // With no rows, nothing is drawn, shadow included. All rows are placed one row height
        // apart.
        if (0 < annot.m_iRowCount)
        {
            // We assume each row has same height.
            rectMeasured.Height = annot.m_fRowHeight;

            // The shadow pass runs before the main pass, so the main text is painted over its
            // shadow.
            if (annotation.m_textStyle.m_shadow.m_style != TextShadowStyle.None)
            {
                for (int i = 0; i < annot.m_iRowCount; i++)
                {
                    string sRow = annot.m_sRowStrings[i];

                    rectMeasured.Width = annot.m_fRowWidths[i];

                    // The first row moves down half a row to reach its centre. For example, with
                    // centreY 100, block height 40 and row height 20, the rows centre at 90 and
                    // 110.
                    if (i == 0)
                        yPos += rectMeasured.Height / 2;

                    float x;
                    // A left-aligned row's centre sits half its own width right of lineLeft. A
                    // right-aligned row's centre sits half its width left of lineRight. Any other
                    // alignment centres the row on the block.
                    if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left)
                        x = lineLeft + rectMeasured.Width / 2;
                    else if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right)
                        x = lineRight - rectMeasured.Width / 2;
                    else
                        x = centerX;

                    ctr = new ElvaRo.RenderingDefinitions.PointFloat(x, yPos);
                    // yPos moves on before the empty-row check, so blank rows still take up their
                    // height.
                    yPos += rectMeasured.Height;

                    // Rows that are empty or whitespace only are skipped. The rotation is skipped
                    // for angles that are multiples of 360.
                    if (!String.IsNullOrWhiteSpace(sRow))
                    {
                        if (annotation.m_dAngle % 360 != 0)
                            ElvaRo.WPF.BindableCharting.Axes.AxisRoundBase.RotateAround(locP, ref ctr, angleRad);


                        if (annotation.m_textStyle.m_shadow.m_style != TextShadowStyle.None)
                        {
                            TextShadow shad = annotation.m_textStyle.m_shadow;

                            if (annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                            {
                                // A drop shadow is a single copy of the row moved by the text
                                // shadow offset and drawn in the shadow colour.
                                ElvaRo.RenderingDefinitions.PointFloat shadCtr = new ElvaRo.RenderingDefinitions.PointFloat(ctr.X + shad.m_offset.m_iX,
                                                                                        ctr.Y + shad.m_offset.m_iY);

                                ElvaRo.RenderingDefinitions.RectangleRD rectShadow = new ElvaRo.RenderingDefinitions.RectangleRD(rectMeasured.X, rectMeasured.Y, rectMeasured.Width, rectMeasured.Height);
                                // With layer grouping the row is queued on m_listBatchTexts
                                // instead of drawn, and the draw order is left to whatever
                                // processes that list.
                                if (annotation.m_bLayerGrouping)
                                {
                                    drItemBatch = new ElvaRo.RenderingDefinitions.BatchTextDrawItem(annotation,
                                                                                                                null,
                                                                                                                sRow, 
                                                                                                                shadCtr,
                                                                                                                f,
                                                                                                                annotation.m_textStyle.m_shadow.m_color,
                                                                                                                ElvaRo.RenderingDefinitions.Alignment.Center,
                                                                                                                ElvaRo.RenderingDefinitions.Alignment.Center,
                                                                                                                annotation.m_dAngle,
                                                                                                                ref rectShadow);
                                    drItemBatch.m_pnAnchor = anchor;
                                    annotation.m_listBatchTexts.Add(drItemBatch);
                                }
                                else
                                    m_rd.DrawRotatedString(sRow, shadCtr, anchor, f, annotation.m_textStyle.m_shadow.m_color, annotation.m_dAngle, ref rectShadow);
                            }
                            else if (annotation.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                            {
                                // The paired tables give the eight one-pixel offsets around the
                                // row centre. The row is drawn once at each offset in the contrast
                                // colour to form an outline.
                                int[] iXoffs = new int[8] { 1, 1, 1, 0, -1, -1, -1, 0 };
                                int[] iYoffs = new int[8] { -1, 0, 1, 1, 1, 0, -1, -1 };
                                for (int j = 0; j < 8; j++)
                                {
                                    ElvaRo.RenderingDefinitions.RectangleRD rectShadow = new ElvaRo.RenderingDefinitions.RectangleRD(rectMeasured.X, rectMeasured.Y, rectMeasured.Width, rectMeasured.Height);
                                    // Offsets are added after rotation, so the outline stays one
                                    // pixel in screen space whatever the angle.
                                    ElvaRo.RenderingDefinitions.PointFloat c = new ElvaRo.RenderingDefinitions.PointFloat(ctr.X + (int)(iXoffs[j]), ctr.Y + (int)(iYoffs[j]));

                                    if (annotation.m_bLayerGrouping)
                                    {
                                        drItemBatch = new ElvaRo.RenderingDefinitions.BatchTextDrawItem(annotation,
                                                                                                                    null,
                                                                                                                    sRow,
                                                                                                                    c,
                                                                                                                    f,
                                                                                                                    annotation.m_textStyle.m_shadow.m_contrastColor,
                                                                                                                    ElvaRo.RenderingDefinitions.Alignment.Center,
                                                                                                                    ElvaRo.RenderingDefinitions.Alignment.Center,
                                                                                                                    annotation.m_dAngle,
                                                                                                                    ref rectShadow);
                                        drItemBatch.m_pnAnchor = anchor;
                                        annotation.m_listBatchTexts.Add(drItemBatch);
                                    }
                                    else
                                        m_rd.DrawRotatedString(sRow, c, anchor, f, annotation.m_textStyle.m_shadow.m_contrastColor, annotation.m_dAngle, ref rectShadow);
                                }
                            }
                        }
                    }
                }
                // yPos is reset to the block top so the main pass places every row exactly where
                // its shadow pass placed it.
                yPos = centerY - rectAnchoredText.Height / 2;
            }

            // The main pass repeats the shadow layout, so the text lands on the same centres as
            // its shadow.
            for (int i = 0; i < annot.m_iRowCount; i++)
            {
                string sRow = annot.m_sRowStrings[i];

                rectMeasured.Width = annot.m_fRowWidths[i];

                if (i == 0)
                    yPos += rectMeasured.Height / 2;

                float x;
                if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Left)
                    x = lineLeft + rectMeasured.Width / 2;
                else if (annotation.m_textStyle.m_textAlignmentMultiLine == AlignmentHorizontal.Right)
                    x = lineRight - rectMeasured.Width / 2;
                else
                    x = centerX;

                ctr = new ElvaRo.RenderingDefinitions.PointFloat(x, yPos);
                yPos += rectMeasured.Height;

                if (!String.IsNullOrWhiteSpace(sRow))
                {
                    if (annotation.m_dAngle % 360 != 0)
                        ElvaRo.WPF.BindableCharting.Axes.AxisRoundBase.RotateAround(locP, ref ctr, angleRad);

                    // The main text uses the text style colour. The measured row rectangle is
                    // passed by reference to either the batch item or the renderer.
                    if (annotation.m_bLayerGrouping)
                    {
                        drItemBatch = new ElvaRo.RenderingDefinitions.BatchTextDrawItem(annotation, null, sRow, ctr, f, annotation.m_textStyle.m_color, ElvaRo.RenderingDefinitions.Alignment.Center, ElvaRo.RenderingDefinitions.Alignment.Center, annotation.m_dAngle, ref rectMeasured);
                        drItemBatch.m_pnAnchor = anchor;
                        annotation.m_listBatchTexts.Add(drItemBatch);
                    }
                    else
                        m_rd.DrawRotatedString(sRow, ctr, anchor, f, annotation.m_textStyle.m_color, annotation.m_dAngle, ref rectMeasured);
                }
            }
        }
    }


    #endregion Annotation rendering
}
}
