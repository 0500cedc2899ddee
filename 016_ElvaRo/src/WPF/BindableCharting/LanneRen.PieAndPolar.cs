/*
 * Renders the chart's 3D pie view and its polar view onto the shared render device. Most steps
 * change render device state such as transforms, viewports, clip rectangles, anti-aliasing and
 * render states, and later steps rely on that state, so the order of calls matters. The pie path
 * sets up margins and a viewport, then DrawPie turns slice values into angle spans, sorts the
 * slices by how they face the camera and draws them back to front. After the slices come the
 * projected slice titles, the margin edge, the annotations and a legend box laid out in rows or
 * columns. The polar path layers the background, grids and sectors behind the series, then the
 * series, then grids and sectors in front, then the axes, annotations, legend box and data cursor.
 * It runs inside a try block that reports any failure as a warning.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ElvaRo.Common;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.Common.InternalEnums;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using ElvaRo.WPF.BindableCharting.Views.ViewPolar;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.WPF.BindableCharting.Views.ViewPie3D;
using ElvaRo.WPF.BindableCharting.Titles;
using SharpDX;
using ElvaRo.WPF.BindableCharting.Views.ViewRound;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using System.Linq;
using Point = System.Windows.Point;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt
    {
        /// <summary>
        /// Returns a label center placed so that a point on the ellipse inscribed in rectText lands
        /// exactly on pointLocation. The ellipse's semi-axes are half the text width and half the
        /// text height. v points from pointLocation to pointOrigin, and
        /// MathRoutines.CalcEllipseClosestPointToLine is given the slope -v.X/v.Y to pick that
        /// ellipse point v2.
        /// </summary>
        private PointFloat CalculateLabelEllipseAlignedCenter(PointFloat pointLocation, PointFloat pointOrigin, RectangleRD rectText, double angleText)
        {
            // Rotation is applied only when the angle, reduced modulo 2π, exceeds cdDIT. For
            // example, angleText = 2π or -2π leaves a remainder of 0, so no rotation is done.
            bool bAngleTextIsNotZero = (Math.Abs(angleText % (2 * Math.PI)) > cdDIT);
            PointFloat v = pointOrigin - pointLocation;
            if (bAngleTextIsNotZero)
                v.Rotate((float)angleText);
            // The result is multiplied by -1 when v.Y is negative, so the ellipse point that is
            // picked depends on which side of the label the origin lies.
            PointFloat v2 = (MathRoutines.CalcEllipseClosestPointToLine(rectText.Width / 2, rectText.Height / 2, -v.X / v.Y) * (v.Y < 0 ? -1 : 1)).ToChartType();
            if (bAngleTextIsNotZero)
                v2.Rotate(-(float)angleText);
            // Because center + v2 equals pointLocation, the ellipse edge point v2 measured from
            // the returned center falls on pointLocation.
            return pointLocation - v2;
        }

        
        #region "Internal methods"

        /// <summary>Used internally by LanneRen .NET. Enables or disables shading.</summary>
        void EnableShading(bool enable)
        {
            // Specular and lighting are always switched together. The effect-level suppression
            // gets the inverse flag.
            m_rd.SetRenderState(RenderState.SpecularEnable, enable);
            m_rd.SetRenderState(RenderState.Lighting, enable);
            SuppressLightningFromEffect(!enable);
        }

        /// <summary>Internal method. Draws a pie chart.</summary>
        internal void DrawPieChart()
        {
            // Without a device or a pie view, a recoverable error is reported and nothing is
            // drawn.
            if (m_rd == null || m_viewPie3D == null)
            {
                HandleChartMessage(MessageSeverity.RecoverableError, MessageType.NullReference, m_rd, "There's no render device or pie view is empty");
                return;
            }

            m_rd.InitializeXYDraw();

            // Legend box icon draw data is freed before drawing only when the pending-free flags
            // include LegendBoxIcon.
            if ((m_viewPie3D.m_enumFreeDrawDataTypeTarget & FreeDrawDataTypeTarget.LegendBoxIcon) == FreeDrawDataTypeTarget.LegendBoxIcon)
                m_viewPie3D.PendingFreeLegendBoxIconData();

            var rectOldClipping = RectangleRD.Empty;
            m_rd.SetClipRect(rectOldClipping);
            // The background is drawn with the depth buffer off so that it cannot hide the slices.
            // Depth testing is switched back on before the 3D pass.
            m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.DontUseZBuffer);
            DrawBackground();
            m_rd.SetRenderState(RenderState.ZEnable, ZBufferType.UseZBuffer);

            // The legend specs are computed before SetMargins reads the view's margin fields. In
            // the polar path the same call is noted as updating margins.
            LegendBoxPie3DRenderingSpecs specs = m_viewPie3D.CalculateLegendBoxRenderingSpecs(m_fDPIXCoeff, m_measureString);

            m_rd.SetMargins(m_viewPie3D.m_iMarginLeft, m_viewPie3D.m_iMarginTop, m_viewPie3D.m_iMarginRight, m_viewPie3D.m_iMarginBottom);

            if (m_viewPie3D != null) m_viewPie3D.SetSubNodeOwners(this);
            RectangleRD rectfMarginArea = m_viewPie3D.m_rectfMarginArea;
            // SetViewPort returns the previous viewport. It is kept and passed to
            // DrawAnnotations3D after the pie is drawn.
            rectOldClipping = m_rd.SetViewPort(rectfMarginArea);

            m_rd.SetClipRect(rectfMarginArea);

            // The aspect ratio is updated after the viewport changes to the margin area, so the
            // camera's view-projection matrix used below matches that area.
            m_viewPie3D.UpdateAspectRatio();

            m_rd.PrepareFor3D(false);
            m_rd.SetViewAndProjectionMatrix(m_viewPie3D.m_camera.m_viewAndProjMtx);
            m_rd.EnableAntiAlias(true);
            DrawPie();

            // The device returns to 2D drawing for the margin edge. It returns to 2D again before
            // the legend box, because the annotations are drawn in between.
            m_rd.InitializeXYDraw();
            
            m_viewPie3D.DrawMarginEdge();

            DrawAnnotations3D(rectOldClipping);

            m_rd.InitializeXYDraw();
            DrawPieLegendBox(specs);

            // The margin change event fires only after the whole frame, including the legend box,
            // has been drawn.
            m_viewPie3D.FireMarginChangeEvent();
        }

        private void DrawPie()
        {
            // View and projection are also set as separate transforms, in addition to the combined
            // matrix set by the caller, before the slice geometry is drawn.
            m_rd.SetTransform(TransformState.View, m_viewPie3D.m_camera.m_viewMtx);
            m_rd.SetTransform(TransformState.Projection, m_viewPie3D.m_camera.m_projectionMtx);

            var bFilterExactly = m_rd.GetDirectX() == 11;

            // data values changed inside PrepareDrawData, we need to recreate draw datas
            if (m_viewPie3D.UpdateSliceCount())
                m_viewPie3D.FreeAllDrawData();

            //re-calculate totals to bypass slightest deviation due to floating point inaccuracies
            m_viewPie3D.UpdateSliceTotal();

            // With no items, or with a non-positive slice total, the method returns before drawing
            // either slices or titles.
            int iItemCount = m_viewPie3D.m_iPieItemCount;

            if (iItemCount < 1 || m_viewPie3D.m_dSliceTotal <= 0) return;
            var vec = new List<PieDrawData>(iItemCount);

            var dWidth = m_viewPie3D.m_dimensions.m_dWidth;
            var dHeight = m_viewPie3D.m_dimensions.m_dHeight;
            var dDepth = m_viewPie3D.m_dimensions.m_dDepth;

            // dTotalValue accumulates absolute slice values, so each slice ends at start + 2π ×
            // running total / slice total. For example, with a start angle of 90° and values 1 and
            // 3 (total 4), slice 0 spans π/2 to π and slice 1 spans π to 5π/2.
            var dTotalValue = 0d;
            double dAngleStart = MathRoutines.DegreesAsRadians(m_viewPie3D.m_dStartAngle);
            // A NaN start angle falls back to 0 radians.
            if (double.IsNaN(dAngleStart))
                dAngleStart = 0;

            var dAngleStartPrev = dAngleStart;

            for (var iItemIndex = 0; iItemIndex < iItemCount; iItemIndex++)
            {
                PieSlice slice = m_viewPie3D.m_listPieItems[iItemIndex];
                if (slice != null)
                    slice.SetSubNodeOwners(m_viewPie3D);
                // NaN-valued slices are skipped entirely. They add no angle, are not drawn, and
                // the next slice starts where the previous drawn slice ended.
                if (double.IsNaN(slice.m_dValue))
                    continue;

                dTotalValue += Math.Abs(slice.m_dValue);

                double dAngleEnd = 2 * Math.PI * dTotalValue / m_viewPie3D.m_dSliceTotal + dAngleStart;

                // A NaN end angle, which arises for example from infinite values, collapses the
                // slice to zero width at the previous end angle.
                if (double.IsNaN(dAngleEnd))
                    dAngleEnd = dAngleStartPrev;

                // Geometry is rebuilt only for dirty slices. Clean slices reuse their cached draw
                // data, so an angle change takes effect only when the slice is marked dirty.
                if (slice.m_bDrawDataDirty)
                    slice.RebuildDrawData(dAngleStartPrev, dAngleEnd, dWidth, dHeight, dDepth);
                // Camera distance is recomputed every frame because the camera can move. The sort
                // comparer uses it to break ties.
                slice.m_pieDrawData.CalculateDistanceToCamera(m_viewPie3D.m_camera.m_vLocation);

                vec.Add(slice.m_pieDrawData);
                dAngleStartPrev = dAngleEnd;
            }

            //this comparator method is on the safe side, it will do pretty much:
            //-fully behind come first
            //-then othercase
            //-then fully in front
            var comparison = new Comparison<PieDrawData>(ComparePieDrawData);
            // The sort is ascending, so the loop below walks the list from the end. Slices with
            // the highest facing count are drawn first, and among equal counts the farthest slice
            // is drawn first.
            vec.Sort(comparison);

            var rlList = CreateRELightsList(m_viewPie3D);
            m_rd.SetLighting(rlList, m_viewPie3D.m_camera.m_vLocation);
            m_rd.SetRenderState(RenderState.SpecularEnable, true);
            for (int ii = vec.Count - 1; 0 <= ii; ii--)
            {
                PieDrawData drawData = vec[ii];
                PieSlice slice = drawData.m_pieSlice;

                Matrix world;
                // Exploded slices are drawn offset by their own translation vector. All other
                // slices use the identity world matrix.
                if (slice.m_bExplode)
                    world = Matrix.Translation(slice.m_vectorTranslation);
                else
                    world = m_mtxIdentity;

                m_rd.SetTransform(TransformState.World, world);

                var material = m_viewPie3D.m_material.m_material;
                // The emissive color is saved here and restored after the draw call. This keeps
                // one slice's highlight tint out of the next slice and out of the view's material.
                var emissive = material.m_emissiveColor;
                if (slice.IsHighlighted())
                {
                    // IsHighlighted may be true while the mouse highlight is None. In that case
                    // the slice is tinted but not flagged as drawn-highlighted.
                    slice.m_bIsDrawnHighlighted = (slice.m_mouseHighlight != Highlight.None);

                    ColorRD cHighlight = DefaultColors.SimpleHighlightGradient.ToColorRD();
                    // Blinking slices use the blink gradient color instead of the default
                    // highlight color, and they add to m_iActiveEffectCount.
                    if (slice.m_bBlinkOnMouseOver)
                    {
                        m_iActiveEffectCount++;
                        cHighlight = m_colorBlinkGradient;
                    }
                    // The emissive color is blended toward the highlight color with weight 50
                    // through CalculateGradient.
                    material.m_emissiveColor = material.m_emissiveColor.CalculateGradient(cHighlight, 50d);
                    
                }
                else
                    slice.m_bIsDrawnHighlighted = false;

                m_rd.SetMaterial(material);

                m_rd.DrawWith3DDrawData(drawData.m_ddDrawData);

                material.m_emissiveColor = emissive;
                
            }
            // Resets the world transform, specular, ambient, material and lights after the slices.
            // The titles that follow are then drawn without 3D lighting state.
            m_rd.SetTransform(TransformState.World, m_mtxIdentity);

            m_rd.SetRenderState(RenderState.SpecularEnable, false);

            m_rd.SetRenderState(RenderState.Ambient, ColorRD.Black.ToArgb());

            m_rd.SetMaterial(m_viewPie3D.m_materialNone);
           
            m_rd.DisableLights();

            if (bFilterExactly)
                m_rd.InitializeXYDraw();

            // Switches to a viewport covering the whole client area, so projected title positions
            // are in control coordinates rather than margin-area coordinates. The aspect ratio and
            // matrices are recomputed for that viewport.
            m_rd.SetViewPort(new RectangleRD(0f, 0f, m_iClientSizeW, m_iClientSizeH));

            m_viewPie3D.UpdateAspectRatio();
            m_rd.SetViewAndProjectionMatrix(m_viewPie3D.m_camera.m_viewAndProjMtx);

            // The title loop covers every item, including NaN-valued ones, which keep whatever
            // translation vectors they last had.
            for (var iIndex = 0; iIndex < iItemCount; iIndex++)
            {
                var slice = m_viewPie3D.m_listPieItems[iIndex];
                if (slice.m_title.m_bVisible)
                {
                    Vector3 pieCenter = new Vector3();
                    // Center alignment anchors the title at the slice's center translation and
                    // Outside at its far translation. Any other alignment leaves the anchor at the
                    // origin.
                    switch (slice.m_titleAlign)
                    {
                        case AlignmentPie3DTitle.Center:
                            pieCenter = slice.m_vectorTranslationCenter;
                            break;
                        case AlignmentPie3DTitle.Outside:
                            pieCenter = slice.m_vectorTranslationFar;
                            break;
                    }

                    pieCenter.X += (float)slice.m_title.m_worldOffset.m_dX;
                    pieCenter.Y += (float)(slice.m_title.m_worldOffset.m_dY + m_viewPie3D.m_dimensions.m_dHeight / 2);// the center has to be raised to the center of the pie semisphere
                    pieCenter.Z += (float)slice.m_title.m_worldOffset.m_dZ;

                    m_viewPie3D.UpdateAspectRatio();
                   
                    // The world position is projected to the screen through m_activeView3D.
                    var locationPie = m_activeView3D.Convert3DWorldCoordToScreenCoord(pieCenter);
                    PointFloat worldDevicePosition = new PointFloat(locationPie.X, locationPie.Y);

                    // The stored title text is saved and restored after drawing. Value and percent
                    // styles therefore replace the text only for this draw, and the legend box
                    // still reads the original title.
                    var strTitle = slice.m_title.m_strTitleText;
                    slice.m_title.m_rectTextMeasured = RectangleRD.Empty;

                    if (m_viewPie3D.m_titlesStyle == PieTitleStyle.Values)
                    {
                        slice.m_title.m_strTitleText = slice.m_dValue.ToString(m_viewPie3D.m_strTitlesNumberFormat);
                    }
                    else if (m_viewPie3D.m_titlesStyle == PieTitleStyle.Percents)
                    {
                        // The percentage is the raw value over the slice total. For example, a
                        // value of 25 with a total of 200 gives 12.5, formatted with the view's
                        // number format and followed by " %".
                        var pv = (slice.m_dValue / m_viewPie3D.m_dSliceTotal) * 100;
                        slice.m_title.m_strTitleText = pv.ToString(m_viewPie3D.m_strTitlesNumberFormat) + " %";
                    }
                    
                    DrawSeriesTitle3D(worldDevicePosition, slice.m_title);
                    slice.m_title.m_strTitleText = strTitle;
                }
            }

            // Recomputed once more after the titles, which leaves the camera matrices matching the
            // full-client viewport set above.
            m_viewPie3D.UpdateAspectRatio();
            m_rd.SetViewAndProjectionMatrix(m_viewPie3D.m_camera.m_viewAndProjMtx);
        }

        /// <summary>
        /// Counts, for each slice, how many of its start and end direction vectors have a positive
        /// dot product with the camera location (0, 1 or 2). A lower count sorts first, ties go to
        /// the smaller camera distance, and equal distances return 0. For example, dots of 3 and -1
        /// give a count of 1, which sorts before a slice with both dots positive.
        /// </summary>
        private int ComparePieDrawData(PieDrawData p1, PieDrawData p2)
        {
            var d1 = Vector3.Dot(p1.m_directionStart, m_viewPie3D.m_camera.m_vLocation);
            var d2 = Vector3.Dot(p2.m_directionStart, m_viewPie3D.m_camera.m_vLocation);
            var d3 = Vector3.Dot(p1.m_directionEnd, m_viewPie3D.m_camera.m_vLocation);
            var d4 = Vector3.Dot(p2.m_directionEnd, m_viewPie3D.m_camera.m_vLocation);
            var n1 = (0 < d1 ? 1 : 0) + (0 < d3 ? 1 : 0);
            var n2 = (0 < d2 ? 1 : 0) + (0 < d4 ? 1 : 0);

            if (n1 < n2)
                return -1;

            if (n2 < n1)
                return 1;

            if (p1.m_dDistanceToCamera < p2.m_dDistanceToCamera)
                return -1;

            if (p2.m_dDistanceToCamera < p1.m_dDistanceToCamera)
                return 1;

            return 0;  
        }

        private void DrawPieLegendBox(LegendBoxPie3DRenderingSpecs specs)
        {
            // Nothing is drawn when there is no device, no pie legend box, or a hidden one.
            if (m_rd == null || m_viewPie3D.m_legendBox3DPie == null || !m_viewPie3D.m_legendBox3DPie.m_bVisible)
                return;

            m_rd.EnableAntiAlias(false);

            var lb = m_viewPie3D.m_legendBox3DPie;
            if (lb != null) lb.SetSubNodeOwners(m_viewPie3D);
            DrawLegendBoxFrame(lb, specs.iX, specs.iY, specs.iW, specs.iH, specs.iBounds, false);

            int index = 0;
            int iItemIndex = 0;
            List<TextWithDimensions> listTextData = new List<TextWithDimensions>();
            List<PieSlice> listLegends = new List<PieSlice>();


            // listTextData and listLegends are filled in parallel with only the slices shown in
            // the legend. index and iItemIndex then advance together, so they always point at the
            // same entry.
            if (m_viewPie3D.m_listPieItems != null)
            {
                var traversedCollection = m_viewPie3D.m_listPieItems;
                foreach (var item in traversedCollection ?? EmptyList<PieSlice>.Value)
                {
                    var title = item.m_title;
                    if (item.m_bShowInLegendBox)
                    {
                        listTextData.Add(new TextWithDimensions(title.m_strTitleText, RectangleRD.Empty, false));
                        listLegends.Add(item);
                    }
                }
            }

            var textBatchList = new List<BatchTextDrawItem>();
            var legendBoxMargins = PointInt.Empty;

            //horizontal
            if ((lb.m_layout == LegendBoxLayout.HorizontalFlow) || (lb.m_layout == LegendBoxLayout.HorizontalRowSpan))
            {
                int iHorizontalScrollBarValue = lb.m_horizontalScrollBar != null ? (int)lb.m_horizontalScrollBar.Value : 0;
                int iVerticalScrollBarValue   = lb.m_verticalScrollBar   != null ? (int)lb.m_verticalScrollBar.Value   : 0;
                
                for (int iRowIndex = 0; iRowIndex < specs.iRowCount; iRowIndex++)
               
                {
                    for (int iColumnIndex = 0; iColumnIndex < specs.iColumnCount; iColumnIndex++)
                    {
                        // The break leaves only the inner loop. Each later pass of the outer loop
                        // breaks at once because index stays at the item count.
                        if (index >= listTextData.Count)
                            break;
                        var iconColor = lb.m_colorSeriesTitle;
                        if (lb.m_bUseSeriesTitlesColors)
                            iconColor = listLegends[iItemIndex].m_title.m_color;

                        int iIconX, iIconY, iCheckBoxX, iCheckBoxY, iTextX, iTextY, iReciprocalTextX, iReciprocalTextY;
                        PrecalculateHorizontalItemPositions(lb, specs.iX, specs.iY, specs.iBounds, iHorizontalScrollBarValue, iVerticalScrollBarValue, iRowIndex, iColumnIndex, specs.iRowH, specs.iColumnW, specs.iItemTextH, false, false, out iIconX, out iIconY, out iCheckBoxX, out iCheckBoxY, out iTextX, out iTextY, out iReciprocalTextX, out iReciprocalTextY, ref legendBoxMargins);
                        DrawLegendBox3DSeriesItem(listLegends[iItemIndex], iTextX, iTextY, specs.iLegendBoxIconWidth, specs.iLegendBoxIconHeight, iCheckBoxX, iCheckBoxY, lb.m_iLegendBoxCheckBoxSize, lb.m_fontSeriesTitle, iIconX, iIconY, iconColor, ref textBatchList);
                        iItemIndex++;
                        index++;
                    }
                }
                // Texts are collected in a batch and drawn in one call, clipped to the legend
                // client area. The batch is skipped when that area has zero or negative size, and
                // the previous clip rectangle is restored afterwards.
                var rectLBClientArea = CalculateLegendBoxClientAreaRectangle(lb, false);
                if (rectLBClientArea.Height > 0 && rectLBClientArea.Width > 0)
                {
                    var rdcOldClipping = this.m_rd.GetClipRect();
                    this.m_rd.SetClipRect(rectLBClientArea);
                    m_rd.DrawRotatedStringBatch(textBatchList, false);
                    this.m_rd.SetClipRect(rdcOldClipping);
                }

            }
                //vertical
            else if ((lb.m_layout == LegendBoxLayout.Vertical) || (lb.m_layout == LegendBoxLayout.VerticalColumnSpan))
            {
                int iHorizontalScrollBarValue = lb.m_horizontalScrollBar != null ? (int)lb.m_horizontalScrollBar.Value : 0;
                int iVerticalScrollBarValue = lb.m_verticalScrollBar != null ? (int)lb.m_verticalScrollBar.Value : 0;

                for (int iColumnIndex = 0; iColumnIndex < specs.iColumnCount; iColumnIndex++)
                {
                    for (int iRowIndex = 0; iRowIndex < specs.iRowCount; iRowIndex++)
                    {
                        if (index >= listTextData.Count)
                            break;
                        var iconColor = lb.m_colorSeriesTitle;
                        if (lb.m_bUseSeriesTitlesColors)
                            iconColor = listLegends[iItemIndex].m_title.m_color;

                        int iIconX, iIconY, iCheckBoxX, iCheckBoxY, iTextX, iTextY, iReciprocalTextX, iReciprocalTextY;
                        PrecalculateVerticalItemPositions(lb, specs.iX, specs.iY, specs.iBounds, iHorizontalScrollBarValue, iVerticalScrollBarValue, iRowIndex, iColumnIndex, specs.iRowH, specs.iColumnW, specs.iItemTextH, false, false, out iIconX, out iIconY, out iCheckBoxX, out iCheckBoxY, out iTextX, out iTextY, out iReciprocalTextX, out iReciprocalTextY, ref legendBoxMargins);
                        DrawLegendBox3DSeriesItem(listLegends[iItemIndex], iTextX, iTextY, specs.iLegendBoxIconWidth, specs.iLegendBoxIconHeight, iCheckBoxX, iCheckBoxY, lb.m_iLegendBoxCheckBoxSize, lb.m_fontSeriesTitle, iIconX, iIconY, iconColor, ref textBatchList);
                        iItemIndex++;
                        index++;
                    }
                }
                var rectLBClientArea = CalculateLegendBoxClientAreaRectangle(lb, false);
                if (rectLBClientArea.Height > 0 && rectLBClientArea.Width > 0)
                {
                    var rdcOldClipping = this.m_rd.GetClipRect();

                    this.m_rd.SetClipRect(rectLBClientArea);
                    m_rd.DrawRotatedStringBatch(textBatchList, false);
                    this.m_rd.SetClipRect(rdcOldClipping);
                }
            }

            m_rd.SetClipRect(RectangleRD.Empty);
            m_rd.EnableAntiAlias(true);
        }

        private void DrawLegendBox3DSeriesItem(PieSlice slice, int iconX, int iconY, int iconWidth, int iconHeight, int checkBoxX, int checkBoxY, int checkBoxSize, SharedFont font, int textX, int textY, ColorRD color, ref List<BatchTextDrawItem> listBatchTexts)
        {
            // The checkbox rectangle is tested against the legend client area. When it is visible,
            // the rectangle is stored for mouse hit testing; otherwise the stored rectangle is
            // emptied so clicks miss. The check mark shows the slice's explode state.
            if (m_viewPie3D.m_legendBox3DPie.m_bShowCheckboxes)
            {
                var rectCheckBox = new RectangleRD(checkBoxX, checkBoxY, checkBoxSize, checkBoxSize);

                if (CheckRectangleAgainstLegendBoxClientArea(m_viewPie3D.m_legendBox3DPie, ref rectCheckBox, false))
                {
                    slice.m_lbMouseObject.m_rectLegendCheckBox = rectCheckBox;
                    var rdcOldClipping = m_rd.GetClipRect();
                    m_rd.SetClipRect(rectCheckBox);
                    m_rd.DrawCheckBox(checkBoxX, checkBoxY, checkBoxSize, m_viewPie3D.m_legendBox3DPie.m_iLegendBoxCheckBoxBorderWidth, slice.m_bExplode, m_viewPie3D.m_legendBox3DPie.m_colorCheckBox, m_viewPie3D.m_legendBox3DPie.m_colorCheckMark);
                    m_rd.SetClipRect(rdcOldClipping);
                }
                else
                    slice.m_lbMouseObject.m_rectLegendCheckBox = RectangleRD.Empty;
            }

            if (m_viewPie3D.m_legendBox3DPie.m_bShowIcons)
            {
                // draw series icon
                if (slice.m_ddLegendIcon == null && m_viewPie3D.m_legendBox3DPie.m_bShowIcons)
                    m_rd.MakeRectangle((new PointFloat(0.5f, 0.5f)).ToRenderingType(), (new PointFloat(iconX + iconWidth / 2, iconY)).ToRenderingType(),
                        iconWidth, iconHeight, 0f, slice.m_colorPie, slice.m_colorPie, ref slice.m_ddLegendIcon);

                // The icon rectangle used for visibility testing is centered vertically on iconY.
                var iconRect = new RectangleRD(iconX, iconY - iconHeight / 2, iconWidth, iconHeight);
                if (CheckRectangleAgainstLegendBoxClientArea(m_viewPie3D.m_legendBox3DPie, ref iconRect, false))
                    m_rd.DrawWithDrawData(slice.m_ddLegendIcon);
            }

            RectangleRD rdBoundingBoxOfDrawnText = RectangleRD.Empty;
            // Because && binds tighter than ||, the highlight title color applies when the slice
            // is hovered in the legend with that option on, or whenever the slice is highlighted.
            if (slice.m_interactionState == UserInteractiveObject.InteractionState.IdleOver
                && m_viewPie3D.m_legendBox3DPie.m_bHighlightSeriesWhenMouseOverTitle || slice.IsHighlighted())
            {
                color = m_viewPie3D.m_legendBox3DPie.m_colorHighlightSeriesTitle;
            }

            var text = slice.m_title.m_strTitleText;
            var sizeTitle = m_measureString(text, font);
            var textRect = new RectangleRD(textX, textY, sizeTitle.Width, sizeTitle.Height);

            // The text rectangle is clipped to the client area. If it comes back narrower than the
            // measured text, the text itself is trimmed to fit.
            if (CheckRectangleAgainstLegendBoxClientArea(m_viewPie3D.m_legendBox3DPie, ref textRect, false))
            {
                //note! that hidden text bites might go outside legend box client area, trim back
                if (textRect.Width < sizeTitle.Width)
                    FitTextInRectangle(ref text, font, m_measureString, ref textRect, textX);

                listBatchTexts.Add(new BatchTextDrawItem(slice.m_title, slice.m_title, text, (new PointFloat(textX, textY)).ToRenderingType(), font, color, ElvaRo.RenderingDefinitions.Alignment.Far, ElvaRo.RenderingDefinitions.Alignment.Far, 0, ref rdBoundingBoxOfDrawnText));
                // The clipped text rectangle is stored for hit testing. It is empty when the text
                // lies outside the client area.
                slice.m_lbMouseObject.m_rectLegendBoxTitleText = textRect;
            }
            else
                slice.m_lbMouseObject.m_rectLegendBoxTitleText = RectangleRD.Empty;
        }

        #region "DrawPolarChart()"

        /// <summary>Used internally by LanneRen .NET. Draws a polar chart.</summary>
        private void DrawPolarChart()
        {
            // The device is put in XY drawing mode before the null check, so it is reset even when
            // there is no polar view.
            m_rd.InitializeXYDraw();

            if (m_viewPolar == null) return;
            m_viewPolar.SetSubNodeOwners(this);
            m_viewPolar.MakePreRenderChecks();

            if ((m_viewPolar.m_enumFreeDrawDataTypeTarget & FreeDrawDataTypeTarget.LegendBoxIcon) == FreeDrawDataTypeTarget.LegendBoxIcon)
                m_viewPolar.PendingFreeLegendBoxIconData();

            m_rd.EnableAntiAlias((m_renderOptions.m_uiAntiAliasLevel > 1u));
            
            // So that legend box icons will be recreated for new item count
            if (m_viewPolar.UpdateViewItemCount())
                    m_viewPolar.FreeAllLegendBoxIconData();

            // If any step throws, the rest of the frame is skipped and reported as a warning.
            // Anti-aliasing is still switched off and the margin event still fires after the catch
            // block.
            try
            {
                // The round series title list is cleared at the start of every frame.
                m_viewPolar.m_listRoundSeriesTitles.Clear();

                DrawBackground();

                // Calculating and updating margins if needed.
                LegendBoxPolarRenderingSpecs specs = m_viewPolar.CalculateLegendBoxRenderingSpecs(m_fDPIXCoeff, m_measureString);

                m_rd.SetMargins(m_viewPolar.m_iMarginLeft, m_viewPolar.m_iMarginTop, m_viewPolar.m_iMarginRight, m_viewPolar.m_iMarginBottom);

                DrawPolarInit();

                var rectfCA_Original = m_viewPolar.SetMarginClipping();

                DrawRoundBackground(m_viewPolar);
                DrawPolarGrid(true);
                // Anti-aliasing is set again here because DrawPolarGrid leaves it at the last
                // visible axis's own setting.
                m_rd.EnableAntiAlias((m_renderOptions.m_uiAntiAliasLevel > 1u));
                DrawPolarSectors(true);

                DrawPolarSeries();

                // Zoom elements lie above the series but below the front grids, front sectors and
                // axes.
                DrawRoundZoomElements(m_viewPolar);

                DrawPolarSectors(false);
                DrawPolarGrid(false);

                DrawPolarAxes();
                DrawPolarChartAxisEventMarkers();

                m_viewPolar.SetMarginClipping(rectfCA_Original);
                m_viewPolar.DrawMarginEdge();

                DrawAnnotationsPolar();

                DrawLegendBoxViewPolar(specs);

                // draw data cursor
                if (m_rd != null && m_rd.IsValidDevice() && m_viewPolar != null && m_viewPolar.m_dataCursor != null && m_viewPolar.m_dataCursor.m_bVisible && m_bMouseIsOver)
                {
                    var pointfMousePosition = new PointFloat((float)m_d2UserInteractiveDeviceEventCoord.X, (float)m_d2UserInteractiveDeviceEventCoord.Y);
                    if (m_viewPolar.m_dataCursor != null)
                        m_viewPolar.m_dataCursor.SetSubNodeOwners(m_viewPolar);
                    RenderDataCursor(m_viewPolar.m_dataCursor, pointfMousePosition.ToRenderingType(), false);
                }

                // The view is marked drawn only when every step above completed without throwing.
                m_viewPolar.MarkDrawn();
            }
            catch (Exception ex)
            {
                HandleChartMessage(MessageSeverity.Warning, MessageType.DrawingOfImageFailed, this, ex.ToString(), ex.StackTrace, false, ex);
            }
            m_rd.EnableAntiAlias(false);
            m_viewPolar.FireMarginChangeEvent();
        }

        private void DrawPolarInit()
        {
            // The cached diameter is updated only when the active view is a round view. Otherwise
            // the previous value is kept.
            if (!(m_activeView is ViewRoundBase))
                return;

            m_dPolarAvailableDiameterPx = m_viewPolar.Diameter;
        }

        private void EnableRoundBGStencil(PointFloat center, float radius, double startAngle, double endAngle)
        {
            // The stencil sector is rebuilt only when no draw data exists yet or when the center,
            // radius or either angle differs exactly from the cached values.
            if (m_ddBGRoundStencil == null || m_BGLastCenter != center || m_BGLastRadius != radius || m_BGLastStartAngle != startAngle || m_BGLastEndAngle != endAngle)
            {
                ElvaRo.RenderingDefinitions.PointFloat[] ref1 = null;
                RectangleRD rect = new RectangleRD();
                m_rd.MakeCircleSectorDrawData(center.ToRenderingType(), startAngle, endAngle, 0, 0, radius,
                    ColorRD.White, ColorRD.White, radius, ref ref1, ref rect, ref m_ddBGRoundStencil);
                m_BGLastCenter = center;
                m_BGLastRadius = radius;
                m_BGLastStartAngle = startAngle;
                m_BGLastEndAngle = endAngle;
            }

            // The stencil is cleared and the cached sector is written into it as a mask.
            if (m_ddBGRoundStencil != null)
            {
                m_rd.ClearStencil(m_colorStencilClear, 0);
                m_rd.DrawDataAsStencil(m_ddBGRoundStencil);
            }
        }

        /// <summary>
        /// Called with behind=true before the series and false after them. An axis is skipped when
        /// its FrontOfSeries flag equals behind, so each visible axis grid is drawn in exactly one
        /// of the two passes.
        /// </summary>
        private void DrawPolarGrid(bool behind)
        {
            if (m_viewPolar == null || m_viewPolar.m_listAxesPolar == null)
                return;

            for (var iAxisPolarIndex = 0; iAxisPolarIndex < m_viewPolar.m_listAxesPolar.Count; iAxisPolarIndex++)
            {
                var axisPolar = m_viewPolar.m_listAxesPolar[iAxisPolarIndex];

                if (!axisPolar.m_bVisible || ((axisPolar.GridVisibilityOrder == GridVisibilityOrder.FrontOfSeries) == behind))
                    continue;
                
                // Grid draw data is rebuilt only when dirty, but the angular axis line is rebuilt
                // on every pass.
                if (axisPolar.m_bIsGridDrawDataDirty)
                    axisPolar.RebuildGridDrawData();

                axisPolar.RebuildAngularAxisLine(false);
                
                // Anti-aliasing is set per axis and is not restored afterwards.
                m_rd.EnableAntiAlias(axisPolar.m_bAntialiasing);

                // Draw angular grid
                if (axisPolar.m_gridOptionsAngular != null && axisPolar.m_gridOptionsAngular.m_bVisible)
                {
                    //Angular grid
                    if (axisPolar.m_ddGridAngular != null)
                        m_rd.DrawWithDrawData(axisPolar.m_ddGridAngular);
                }

                if (axisPolar.m_bAngularAxisCircleVisible && axisPolar.m_ddOuterCircle != null)
                    m_rd.DrawWithDrawData(axisPolar.m_ddOuterCircle);

                //Radial grid
                if (axisPolar.m_ddMajorGrid != null)
                {
                    foreach (var ddGrid in axisPolar.m_ddMajorGrid)
                        m_rd.DrawWithDrawData(ddGrid);
                }

                if (axisPolar.m_ddMinorGrid != null)
                {
                    foreach (var ddGrid in axisPolar.m_ddMinorGrid)
                        m_rd.DrawWithDrawData(ddGrid);
                }


                // draw angular ticks
                if (axisPolar.m_ddAngularTicks != null)
                    m_rd.DrawWithDrawData(axisPolar.m_ddAngularTicks);

                // draw angle texts
                if (axisPolar.m_listAngleTexts != null)
                    m_rd.DrawRotatedStringBatch(axisPolar.m_listAngleTexts, false);

            }
        }
        #endregion

        #endregion
    }
}
