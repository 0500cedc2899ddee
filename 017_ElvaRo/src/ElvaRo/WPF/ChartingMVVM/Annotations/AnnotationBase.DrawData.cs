/*
 * Turns an annotation's settings and its data-space position into cached render geometry, and
 * drops that geometry again when it goes stale. RebuildDrawData runs three steps in order:
 * CalculateDrawArrowAndMainBoxFlags decides whether an arrow and a shape body are drawn,
 * CalculateCoordinatesAndSizes gets screen-space target, location and size, and BuildDrawData
 * turns these into fill, border, shadow, arrow and selection-nib draw data. BuildDrawData stores
 * the results in one of two parallel sets of fields, slot 0 or slot 1, chosen by the series index,
 * and then clears that slot's dirty flag. MeasureAnnotation sizes the text box separately. The
 * FreeDrawData and FreeCachedViewportData methods mark the slots dirty or release what they hold
 * so the next build starts fresh.
 */
using System;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using SharpDX;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Views;


namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    using LineAntialias = ElvaRo.RenderingDefinitions.LineAntialias;
    using ArrowStyle = ElvaRo.RenderingDefinitions.ArrowStyle;
    /// <summary>
    ///     Annotation base class.
    /// </summary>
    public abstract partial class AnnotationBase : DraggableObject, IDDContainer
    {
        /// <summary>
        /// Only Full releases resources. Every other option just marks geometry dirty and returns,
        /// and Text also clears the measured text box so the next MeasureAnnotation pass measures again.
        /// </summary>
        internal virtual void FreeDrawData(FreeDrawDataReason option = FreeDrawDataReason.None)
        {
            // Any reason other than EngineChanged only flags the geometry for rebuild and keeps
            // the existing draw data objects. The slot 1 dirty flag is not touched on this path.
            if (option != FreeDrawDataReason.EngineChanged)
            {
                m_bRefreshDraw = true;
                if (m_aIsDrawDataDirty != null)
                    m_aIsDrawDataDirty[0] = true;
                // A property change may alter the text or its style, so the cached text rectangle
                // is emptied. MeasureAnnotation then treats it as unmeasured, because its width
                // and height are no longer positive.
                if (option == FreeDrawDataReason.PropertyChanged)
                    m_rectText = RectangleRD.Empty;
                return;
            }
            // From here on, the engine has changed, so every engine-owned object is released: the
            // arrow buffers, both slots' draw data and the fill helpers.
            m_rectText = RectangleRD.Empty;
            DisposeAuxBuffers();
            bool anyCorner = (option == FreeDrawDataReason.Disposing ||
                              option == FreeDrawDataReason.EngineChanged ||
                              option == FreeDrawDataReason.Resize);
            FreeDrawDataSet(0, anyCorner);
            FreeDrawDataSet(1, anyCorner);
            FreeFillData();
        }

        /// <summary>
        /// Releases the draw data held by the fill and fill-border helpers. Either helper may be
        /// null and is then skipped.
        /// </summary>
        internal void FreeFillData()
        {
            if (m_fill != null)
                m_fill.FreeDrawData();
            if (m_fillBorder != null)
                m_fillBorder.FreeDrawData();
        }

        internal virtual void FreeCachedViewportData(bool force)
        {
            // With force, both slots are flagged so the next pass rebuilds them. Without it, only
            // the GDI caches below are dropped, and the slot geometry stays valid.
            if (force)
            {
                m_aIsDrawDataDirty[0] = true;
                m_aIsDrawDataDirty[1] = true;
                m_bRefreshDraw = true;
            }
            // The GDI copies are only unreferenced here, not disposed. They are rebuilt on demand
            // for the GDI path.
            m_ddGDIFillStencil = null;
            m_ddGDIShadowFillStencil = null;
            m_ddGDIArrowLineDrawData = null;
            m_ddGDIArrowBeginTip = null;
            m_ddGDIArrowEndTip = null;
            m_ddGDIBorder = null;
        }

        internal bool OwnerAndChartValid(ViewBase view)
        {
            // A non-null view that is not this item's owner is a caller error and throws rather
            // than returning false. Null owner or null view falls through and yields false.
            if (m_owner != null && view != null && m_owner != view)
                throw new ChartException(
                    this,
                    MessageType.InvalidOwnerViewForItem, Environment.NewLine +
                    "View mismatch: Updated view instance is different than owner of the item.",
                    true);
            // True only when owner and view are the same instance and the chart reference passes
            // IsValidRef.
            return (m_owner != null && view != null && m_owner == view && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false));
        }

        /// <summary>
        /// Is shape type with arrow.
        /// </summary>
        /// <returns></returns>
        internal bool IsTargetEnabled()
        {
            // Unlike IsArrowStyled, this includes Callout and RoundedCallout, whose pointer is part
            // of the shape outline rather than a separate arrow.
            return m_style == AnnotationStyle.Arrow
                || m_style == AnnotationStyle.Callout
                || m_style == AnnotationStyle.EllipseArrow
                || m_style == AnnotationStyle.RectangleArrow
                || m_style == AnnotationStyle.RoundedRectangleArrow
                || m_style == AnnotationStyle.RoundedCallout
                || m_style == AnnotationStyle.TriangleArrow;
        }

        /// <summary>
        /// Computes the per-row strings, the per-row widths, the row height and the overall text
        /// rectangle. With force, it measures through the GDI renderer; otherwise it uses the main
        /// renderer's text metrics.
        /// </summary>
        internal void MeasureAnnotation(bool force = false)
        {
            // The font is read before the guard below, so m_textStyle must already be set even
            // when the method returns early.
            SharedFont txtstyle = m_textStyle.m_fontIndexer;
            // The renderer that the chosen path needs must exist, or nothing is measured and all
            // previous values stay.
            if (m_owner == null || (force && m_chart.m_rdGDI == null) || (!force && m_chart.m_rd == null))
                return;
            // iRowBackup keeps the previous row count. When the text is empty, the height at the
            // end is still computed from that earlier count while m_iRowCount becomes 0.
            int iRowBackup = m_iRowCount;
            m_sRowStrings = null;
            m_iRowCount = 0;
            if (m_strText != null && m_strText.Length > 0)
            {
                // "\r\n" is listed before "\r", so a CRLF pair splits once instead of leaving an
                // empty row. For example, "A\r\nB\n\nC" gives four rows: "A", "B", "" and "C".
                m_sRowStrings = m_strText.Split(
                    new string[] { Environment.NewLine, "\r\n", "\n", "\r" },
                    StringSplitOptions.None);
                m_iRowCount = iRowBackup = m_sRowStrings.Length;
            }
            if (force)
            {
                // A sample string measured through GDI supplies the base row height. Rows measured
                // below can only raise it.
                m_fRowHeight = m_chart.m_rdGDI.MeasureText("AYZ", txtstyle).Height;
            }
            else
            {
                m_fRowHeight = LegendBoxRenderingSpecsBase.TextHeight(txtstyle, m_chart.amxcp);
            }
            if (iRowBackup == 1)
                m_fRowWidths = new float[1] { m_rectText.Width };
            // Rows are measured whenever there is at least one row, or when the cached rectangle
            // has no positive size. Without text, the rectangle keeps its old width.
            if (iRowBackup >= 1 || m_rectText.Height <= 0f || m_rectText.Width <= 0f)
            {
                if (m_strText != null && m_strText.Length > 0)
                {
                    // The width is reset to zero so that the Math.Max below builds it from the
                    // current rows only.
                    m_rectText = default(RectangleRD);
                    m_fRowWidths = new float[iRowBackup];
                    for (int r = 0; r < iRowBackup; r++)
                    {
                        string row = m_sRowStrings[r];
                        // Blank or whitespace-only rows get width 0 and are not measured. They
                        // still count toward the height through iRowBackup.
                        if (string.IsNullOrWhiteSpace(row))
                        {
                            m_fRowWidths[r] = 0;
                            continue;
                        }

                        RectangleRD rowSize = m_chart.amxcp(row, txtstyle);
                        // On the GDI path, 4 units are added to each measured row height before it
                        // is compared with the current maximum.
                        m_fRowHeight = Math.Max(m_fRowHeight, rowSize.Height + (force ? 4 : 0));
                        m_fRowWidths[r] = rowSize.Width;
                        m_rectText.Width = Math.Max(m_rectText.Width, rowSize.Width);
                    }
                }
            }
            // All rows share the tallest row height. For example, 3 rows with a row height of 14
            // give a text height of 42.
            m_rectText.Height = m_fRowHeight * iRowBackup;
        }

        internal void RebuildDrawData(double dataX, double dataY, int iSeriesIndex)
        {
            // Without an owner or a main renderer there is nothing to build into, and the slot
            // keeps its previous data and dirty flag.
            if (m_owner == null || m_chart.m_rd == null)
                return;
            bool arrowTargetValid, doShapeGeometry;
            // The flags must come first: arrowTargetValid is false whenever the target coordinate
            // is NaN, and BuildDrawData then skips the arrow entirely.
            CalculateDrawArrowAndMainBoxFlags(out arrowTargetValid, out doShapeGeometry,
                dataX, dataY, iSeriesIndex);
            PointFloat pntTarget, pntLocation;
            SizeFloat szShape, szOuter;
            CalculateCoordinatesAndSizes(dataX, dataY, iSeriesIndex, out pntTarget, out pntLocation, out szShape, out szOuter, false);
            BuildDrawData(iSeriesIndex, arrowTargetValid, doShapeGeometry,
                pntTarget, pntLocation, szShape, szOuter);
        }

        /// <summary>
        /// Builds every piece of render data for one slot. It reuses the slot's existing items
        /// where the renderer updates them by reference, and disposes replaced ones only after the
        /// new ones exist.
        /// </summary>
        internal void BuildDrawData(int iSeriesIndex, bool arrowTargetValid, bool doShapeGeometry,
                                    PointFloat pntTarget, PointFloat pntLocation,
                                    SizeFloat szShape, SizeFloat szOuter)
        {
            // The fill anchor is reset to the configured anchor on every build. The callout code
            // below may then shift it to match an enlarged outer area.
            m_pnRenderFillAnchor.X = (float)m_pnAnchor.m_dX;
            m_pnRenderFillAnchor.Y = (float)m_pnAnchor.m_dY;
            if (arrowTargetValid)
            {
                // A value of 0 is used as "not yet computed", so the square root of the aspect
                // ratio is taken once and cached.
                if (m_dArrowEndSqrtAspectRatio == 0d)
                    m_dArrowEndSqrtAspectRatio = Math.Sqrt(m_dArrowEndAspectRatio);
                // The line runs from the box location to the target. The renderer writes the line
                // and the two tip geometries into the three aux buffers by reference, and the
                // chosen slot takes them further down.
                m_chart.m_rd.MakeLineAndArrowTips(
                    new PointFloat[] {
                        new PointFloat(pntLocation.X, pntLocation.Y),
                        new PointFloat(pntTarget.X, pntTarget.Y)
                    }.RDConv(), (float)m_lineStyleArrow.m_dWidth,
                        InternalExtensions.ToRDLinePattern(m_lineStyleArrow.m_enumPattern), m_lineStyleArrow.m_iPatternScale,
                        (LineAntialias)m_lineStyleArrow.m_enumAntiAliasing, m_lineStyleArrow.m_enumJointMitering,
                        m_lineStyleArrow.m_color.ToArgb(),
                        (ArrowStyle)m_arrowStyleBegin,
                        (ArrowStyle)m_arrowStyleEnd,
                        (float)m_dArrowEndSqrtAspectRatio,
                        ref m_auxBufferA, ref m_auxBufferB, ref m_auxBufferC);
            }
            else if (m_auxBufferA != null || m_auxBufferB != null || m_auxBufferC != null)
                DisposeAuxBuffers();

            Vector2[] drawPts = new Vector2[4];
            PointFloat[] cornerPts = new PointFloat[4];
            Vector2 pntDrawPoint;
            Matrix matrixTransform;
            Vector2 pntAnchor_TL, pntAnchor_TR, pntAnchor_BL;
            // Fills drawPts with the four transformed corners in the order top-left, top-right,
            // bottom-left, bottom-right, and returns the local shape center together with the full
            // shape transform.
            CalculateShapeRenderingParameters(pntLocation, szShape, drawPts, cornerPts, out pntDrawPoint, out matrixTransform,
                                               out pntAnchor_TL, out pntAnchor_TR, out pntAnchor_BL);

            // pntDrawPoint comes back in unrotated local space, for example (50, 20) for a 100×40
            // shape. Applying the transform turns it into the on-screen center of the body.
            pntDrawPoint = Vector2.TransformCoordinate(pntDrawPoint, matrixTransform);
            PointFloat pntDrawPointF = new PointFloat(pntDrawPoint.X, pntDrawPoint.Y);

            DrawData fillItem;
            DrawData borderItem;
            DrawData roundedItem;
            // Index 0 selects the slot 0 items; any other index selects slot 1. The chosen items
            // are passed by reference, so the builders can update them in place or replace them.
            if (iSeriesIndex == 0)
            {
                fillItem = m_ddFillStencil0;
                borderItem = m_ddBorder0;
                roundedItem = m_ddBorderFill0;
            }
            else
            {
                fillItem = m_ddFillStencil1;
                borderItem = m_ddBorder1;
                roundedItem = m_ddBorderFill1;
            }

            // Arrow is not in the shape-geometry set, so an Arrow annotation gets a box here only
            // when its border is visible.
            if (doShapeGeometry || m_bBorderVisible)
            {
                switch (m_style)
                {
                    case AnnotationStyle.Rectangle:
                    case AnnotationStyle.RectangleArrow:
                    // Arrow and Callout share the rectangle builder. It adds the pointer triangle
                    // only for Callout.
                    case AnnotationStyle.Arrow:
                    case AnnotationStyle.Callout:
                        MakeBoxAnnotationDrawData(pntDrawPointF, drawPts, pntTarget, ref fillItem, ref borderItem);
                        break;
                    case AnnotationStyle.RoundedRectangle:
                    case AnnotationStyle.RoundedRectangleArrow:
                    case AnnotationStyle.RoundedCallout:
                        MakeRoundedAnnotationDrawData(matrixTransform, pntDrawPointF, pntTarget, szShape,
                            ref fillItem, ref borderItem, ref roundedItem);
                        break;
                    case AnnotationStyle.Ellipse:
                    case AnnotationStyle.EllipseArrow:
                        MakeEllipseAnnotationDrawData(matrixTransform, pntDrawPointF, drawPts, pntTarget, szShape,
                            ref fillItem, ref borderItem);
                        break;
                    case AnnotationStyle.Triangle:
                    case AnnotationStyle.TriangleArrow:
                        MakeTriangleAnnotationDrawData(matrixTransform, pntDrawPointF, drawPts, pntTarget, szShape,
                            ref fillItem, ref borderItem);
                        break;
                }

                // For callouts, the outer fill size is grown so that it also covers the pointer.
                // The fill anchor is then rescaled so the body keeps its position inside the
                // larger area.
                if (m_style == AnnotationStyle.RoundedCallout || m_style == AnnotationStyle.Callout)
                {
                    // Both projections measure the vector to the target against vectors from the
                    // center to the right-edge midpoint (drawPts[1] and drawPts[3]) and to the
                    // top-edge midpoint (drawPts[0] and drawPts[1]).
                    Vector2 vecTarget = new Vector2(pntTarget.X - pntDrawPoint.X, pntTarget.Y - pntDrawPoint.Y);
                    Vector2 pntRightMid = new Vector2((drawPts[3].X + drawPts[1].X) / 2f, (drawPts[3].Y + drawPts[1].Y) / 2f);
                    Vector2 vecRight = new Vector2(pntRightMid.X - pntDrawPoint.X, pntRightMid.Y - pntDrawPoint.Y);
                    float ratioX = Tools2D.CalculateScalarVectorProjection(vecTarget, vecRight);
                    Vector2 pntTopMid = new Vector2((drawPts[0].X + drawPts[1].X) / 2f, (drawPts[0].Y + drawPts[1].Y) / 2f);
                    Vector2 vecTop = new Vector2(pntTopMid.X - pntDrawPoint.X, pntTopMid.Y - pntDrawPoint.Y);
                    float ratioY = Tools2D.CalculateScalarVectorProjection(vecTarget, vecTop);

                    float halfWidth = szShape.Width / 2f;
                    if (ratioX > 1f)
                    {
                        // For example, with width 100, ratioX 3 and anchor X 0.5, the outer width
                        // grows by 2×50 to 200, and the fill anchor becomes 0.5×100/200 = 0.25.
                        szOuter.Width += (ratioX - 1f) * halfWidth;
                        if (szOuter.Width != 0f)
                            m_pnRenderFillAnchor.X = (float)(m_pnAnchor.m_dX * szShape.Width / szOuter.Width);
                    }
                    else if (ratioX < -1f)
                    {
                        // This mirrors the positive case measured from the other side. With the
                        // same numbers and ratioX -3, the width again becomes 200 and the anchor
                        // becomes 1-(0.5×100/200) = 0.75.
                        float ratioAbs = ratioX * -1f;
                        szOuter.Width += (ratioAbs - 1f) * halfWidth;
                        if (szOuter.Width != 0f)
                            m_pnRenderFillAnchor.X = (float)(1d - (1d - m_pnAnchor.m_dX) * szShape.Width / szOuter.Width);
                    }

                    float halfHeight = szShape.Height / 2f;
                    // ratioY is measured toward the top edge, so a target beyond the top pushes
                    // the body toward the bottom of the outer area. That is why this branch uses
                    // the 1-(1-anchor) form that the negative X branch uses.
                    if (ratioY > 1f)
                    {
                        szOuter.Height += (ratioY - 1f) * halfHeight;
                        if (szOuter.Height != 0f)
                            m_pnRenderFillAnchor.Y = (float)(1d - (1d - m_pnAnchor.m_dY) * szShape.Height / szOuter.Height);
                    }
                    else if (ratioY < -1f)
                    {
                        // With height 40, ratioY -2 and anchor Y 0.5, the outer height grows by 20
                        // to 60, and the fill anchor becomes 0.5×40/60 ≈ 0.333.
                        float ratioAbs = ratioY * -1f;
                        szOuter.Height += (ratioAbs - 1f) * halfHeight;
                        if (szOuter.Height != 0f)
                            m_pnRenderFillAnchor.Y = (float)(m_pnAnchor.m_dY * szShape.Height / szOuter.Height);
                    }
                }
            }

            DrawData shadowItem = null;
            // The shadow is the fill geometry shifted by the shadow offset. It exists only when a
            // fill item was built.
            if (fillItem != null)
            {
                float fShadowOffsetX = m_shadow.m_offset.m_iX;
                float fShadowOffsetY = m_shadow.m_offset.m_iY;
                shadowItem = m_chart.m_rd.ShiftDrawData2D(fillItem, fShadowOffsetX, fShadowOffsetY);
            }

            AlignmentHorizontal alignHoriz = m_textStyle.m_enumHorizAlign;
            AlignmentVertical alignVert = m_textStyle.m_enumVertAlign;
            // An autosized triangle always places its text centered at the top, whatever alignment
            // the text style sets.
            if (IsAutosizedTriangle())
            {
                alignHoriz = AlignmentHorizontal.Center;
                alignVert = AlignmentVertical.Top;
            }
            PointFloat pntTextPosition, pntTextOrigin;
            Tools2D.CalcLabelTextLocationForRotatedRect(szShape, pntLocation,
                new PointFloat((float)m_pnAnchor.m_dX, (float)m_pnAnchor.m_dY),
                alignHoriz, alignVert, m_dAngle, m_iAutoSizePadding,
                out pntTextPosition, out pntTextOrigin);

            DrawData[] hitItems = null;
            DrawData hitShape = null;
            DrawData hitBorder = null;
            DrawData hitArrow = null;

            // Without user interaction all hit items stay null. The slot code below then disposes
            // any old nibs and stores null.
            if (m_bUserInteraction)
                MakeSelectedStateNibsDrawData(drawPts, pntLocation.RDConv(), pntTarget.RDConv(),
                    out hitItems, out hitShape, out hitBorder, out hitArrow);

            if (iSeriesIndex == 0)
            {
                // Both slots receive the same shared aux buffers, so each slot holds whatever
                // arrow geometry the latest build for that index produced.
                m_ddArrowLineDrawData0 = m_auxBufferA;
                m_ddArrowBeginTip0 = m_auxBufferB;
                m_ddArrowEndTip0 = m_auxBufferC;

                m_pnRenderTargetCoord0 = pntTarget;
                m_pnRenderLocationCoord0 = pntLocation;
                m_renderSizeBox0 = szShape;
                // SetCurrentValue updates the Size dependency property without replacing any
                // binding or local value source. Only slot 0 does this.
                this.SetCurrentValue(SizeProperty, m_renderSizeBox0);
                m_renderFillSize0 = szOuter;
                m_bodyCorners = cornerPts.RDConv();
                m_pnRenderBoxCenter0 = pntDrawPointF;

                m_ddFillStencil0 = fillItem;
                // The old border is disposed only when the builder returned a different instance.
                // An item updated in place must stay alive because it is stored again on the next
                // line.
                if (borderItem != m_ddBorder0)
                    ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_ddBorder0);
                m_ddBorder0 = borderItem;
                m_ddBorderFill0 = roundedItem;
                m_rectBorder0 = m_layoutState;
                if (shadowItem != m_ddShadowFillStencil0)
                    ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_ddShadowFillStencil0);
                m_ddShadowFillStencil0 = shadowItem;
                m_pnTextLocation0 = pntTextPosition;
                m_pnTextAnchor0 = pntTextOrigin;

                // Every old resize nib is disposed before the array is replaced, whether or not
                // the new array holds the same instances.
                if (m_aSelectedStateResizeNibsDD0 != null)
                {
                    for (int k = 0; k < m_aSelectedStateResizeNibsDD0.Length; k++)
                        ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_aSelectedStateResizeNibsDD0[k]);
                }
                m_aSelectedStateResizeNibsDD0 = hitItems;
                if (m_ddSelectedStateRotationNib0 != hitShape)
                    ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_ddSelectedStateRotationNib0);
                m_ddSelectedStateRotationNib0 = hitShape;
                if (m_ddSelectedStateAnchorNib0 != hitBorder)
                    ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_ddSelectedStateAnchorNib0);
                m_ddSelectedStateAnchorNib0 = hitBorder;
                if (m_ddSelectedStateTargetNib0 != hitArrow)
                    ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_ddSelectedStateTargetNib0);
                m_ddSelectedStateTargetNib0 = hitArrow;

                // The main box is built from the unrotated corner offsets, so its size is the
                // plain shape size. It is then moved so its center sits on the transformed body
                // center. For example, a 100×40 shape centered at (200, 100) gives the rectangle
                // (150, 80, 100, 40).
                m_rectMainBox0 = new RectangleRD(pntAnchor_TL.X, pntAnchor_TL.Y, pntAnchor_TR.X - pntAnchor_TL.X, pntAnchor_BL.Y - pntAnchor_TL.Y);
                m_rectMainBox0.X += pntDrawPoint.X;
                m_rectMainBox0.Y += pntDrawPoint.Y;
                m_rectMainBox0.X -= m_rectMainBox0.Width / 2f;
                m_rectMainBox0.Y -= m_rectMainBox0.Height / 2f;
            }
            else
            {
                m_ddArrowLineDrawData1 = m_auxBufferA;
                m_ddArrowBeginTip1 = m_auxBufferB;
                m_ddArrowEndTip1 = m_auxBufferC;

                m_pnRenderTargetCoord1 = pntTarget;
                m_pnRenderLocationCoord1 = pntLocation;
                m_renderSizeBox1 = szShape;
                m_renderFillSize1 = szOuter;
                m_bodyCornersRotated = cornerPts.RDConv();
                m_pnRenderBoxCenter1 = pntDrawPointF;

                m_ddFillStencil1 = fillItem;
                if (borderItem != m_ddBorder1)
                    ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_ddBorder1);
                m_ddBorder1 = borderItem;
                m_ddBorderFill1 = roundedItem;
                m_rectBorder1 = m_layoutState;
                if (shadowItem != m_ddShadowFillStencil1)
                    ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_ddShadowFillStencil1);
                m_ddShadowFillStencil1 = shadowItem;
                m_pnTextLocation1 = pntTextPosition;
                m_pnTextAnchor1 = pntTextOrigin;

                if (m_aSelectedStateResizeNibsDD1 != null)
                {
                    for (int k = 0; k < m_aSelectedStateResizeNibsDD1.Length; k++)
                        ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_aSelectedStateResizeNibsDD1[k]);
                }
                m_aSelectedStateResizeNibsDD1 = hitItems;
                if (m_ddSelectedStateRotationNib1 != hitShape)
                    ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_ddSelectedStateRotationNib1);
                m_ddSelectedStateRotationNib1 = hitShape;
                if (m_ddSelectedStateAnchorNib1 != hitBorder)
                    ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_ddSelectedStateAnchorNib1);
                m_ddSelectedStateAnchorNib1 = hitBorder;
                if (m_ddSelectedStateTargetNib1 != hitArrow)
                    ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_ddSelectedStateTargetNib1);
                m_ddSelectedStateTargetNib1 = hitArrow;

                // Slot 1 builds its box from the rounded, transformed top-left, top-right and
                // bottom-left corners instead.
                m_rectMainBox1 = new RectangleRD(drawPts[0].X, drawPts[0].Y, drawPts[1].X - drawPts[0].X, drawPts[2].Y - drawPts[0].Y);
            }
            // Clearing the flag last means a build that returns early or throws leaves the slot
            // marked dirty.
            m_aIsDrawDataDirty[iSeriesIndex] = false;
        }

        /// <summary>
        /// Computes the transform that places a local shape rectangle spanning (0, 0) to (width,
        /// height) on screen, and the four corner positions that result.
        /// </summary>
        internal void CalculateShapeRenderingParameters(PointFloat pntCenter, SizeFloat szShapeV, Vector2[] drawPts, PointFloat[] mouseDrawPts,
            out Vector2 pntDrawPoint, out Matrix matrixTransform,
            out Vector2 pntAnchor_TL, out Vector2 pntAnchor_TR, out Vector2 pntAnchor_BL)
        {
            pntAnchor_TL.X = 0;
            pntAnchor_TL.Y = 0;
            pntAnchor_TR.X = szShapeV.Width;
            pntAnchor_TR.Y = 0;
            pntAnchor_BL.X = 0;
            pntAnchor_BL.Y = szShapeV.Height;

            Vector2 pntAnchor_BR;
            pntAnchor_BR.X = szShapeV.Width;
            pntAnchor_BR.Y = szShapeV.Height;

            pntDrawPoint.X = (pntAnchor_TL.X + pntAnchor_TR.X) / 2;
            pntDrawPoint.Y = (pntAnchor_TL.Y + pntAnchor_BL.Y) / 2;

            // The anchor is a fraction of the size. For example, anchor (0.5, 0.5) on a 100×40
            // shape shifts it by (-50, -20), so the rotation turns the shape about that point.
            Matrix translationByAnchor = Matrix.Translation((float)(-m_pnAnchor.m_dX * szShapeV.Width),
                (float)(-m_pnAnchor.m_dY * szShapeV.Height), 0);

            Matrix angleTransMatrix = Matrix.Identity;
            if (m_dAngle != 0)
                angleTransMatrix = Matrix.RotationZ((float)(-MathRoutines.DegreesAsRadians(m_dAngle)));

            Matrix translationTarget = Matrix.Translation(pntCenter.X, pntCenter.Y, 0);

            // SharpDX transforms row vectors, so this product applies the anchor shift first, then
            // the rotation, then the move to pntCenter. With angle 0 and center (200, 100), the
            // top-left corner (0, 0) lands at (150, 80).
            matrixTransform = translationByAnchor * angleTransMatrix * translationTarget;

            SharpDX.Vector2.TransformCoordinate(
                new SharpDX.Vector2[] { 
                    pntAnchor_TL, pntAnchor_TR, pntAnchor_BL, pntAnchor_BR }, 
                ref matrixTransform, 
                drawPts);

            // The corners are rounded to whole pixels. The copy in mouseDrawPts holds these same
            // rounded values.
            for (int i = 0; i < 4; ++i)
            {
                drawPts[i].X = MathRoutines.RoundToInt(drawPts[i].X);
                drawPts[i].Y = MathRoutines.RoundToInt(drawPts[i].Y);
                mouseDrawPts[i].X = drawPts[i].X;
                mouseDrawPts[i].Y = drawPts[i].Y;
            }
        }

        internal virtual void CalculateDrawArrowAndMainBoxFlags(out bool checkAnchorTargetValidity, out bool doShapeGeometry, 
            double dataX, double dataY, int iSeriesIndex = 0)
        {
            // An arrow is drawn only for arrow-styled annotations, and only when both target
            // coordinates are numbers. A NaN in either one disables it.
            checkAnchorTargetValidity = IsArrowStyled();
            if (checkAnchorTargetValidity)
            {
                PointFloat testPoint = GetTargetCoordinate(dataX, dataY, iSeriesIndex);
                checkAnchorTargetValidity = !(float.IsNaN(testPoint.X) || float.IsNaN(testPoint.Y));
            }
            // The shape-body flag is true for the listed shape styles. Arrow is not among them.
            doShapeGeometry =
                m_style == AnnotationStyle.Rectangle ||
                m_style == AnnotationStyle.RectangleArrow ||
                m_style == AnnotationStyle.Callout ||
                m_style == AnnotationStyle.RoundedCallout ||
                m_style == AnnotationStyle.RoundedRectangle ||
                m_style == AnnotationStyle.RoundedRectangleArrow ||
                m_style == AnnotationStyle.Ellipse ||
                m_style == AnnotationStyle.EllipseArrow ||
                m_style == AnnotationStyle.Triangle ||
                m_style == AnnotationStyle.TriangleArrow;
        }

        internal virtual void CalculateCoordinatesAndSizes(double dataX, double dataY, int iSeriesIndex,
            out PointFloat pntTarget, out PointFloat pntLocation, out SizeFloat szShape, out SizeFloat szOuter,
            bool measureOnly = false)
        {
            // All three values come from the same data point and series index, so target, location
            // and size stay consistent for one slot.
            pntTarget = GetTargetCoordinate(dataX, dataY, iSeriesIndex);
            pntLocation = GetLocationCoordinate(dataX, dataY, iSeriesIndex);
            szShape = GetSizeInScreenCoordinates(dataX, dataY, iSeriesIndex);
            // The outer size starts equal to the shape size. BuildDrawData enlarges it for
            // callouts.
            szOuter = szShape;
        }

        internal bool IsAutosizedTriangle()
        {
            // Only an autosized annotation in one of the two triangle styles counts.
            return IsAutoSized() && (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow);
        }

        internal bool IsArrowStyled()
        {
            // Callout and RoundedCallout are not included, so their pointer never gets separate
            // arrow geometry.
            return m_style == AnnotationStyle.RectangleArrow
                || m_style == AnnotationStyle.Arrow
                || m_style == AnnotationStyle.RoundedRectangleArrow
                || m_style == AnnotationStyle.EllipseArrow
                || m_style == AnnotationStyle.TriangleArrow;
        }

        internal bool IsFilledStyle()
        {
            // Arrow is never filled, and any other style is filled unless its fill style is None.
            return m_style != AnnotationStyle.Arrow
                && m_fill.m_enumStyle != RectFillStyle.None;
        }

        /// <summary>
        /// Builds the rectangle fill as a triangle list and, when the border is visible, a closed
        /// outline. For Callout, both also gain a pointer triangle toward pntAnchor.
        /// </summary>
        internal void MakeBoxAnnotationDrawData(PointFloat pntCenter, Vector2[] drawPts,
            PointFloat pntAnchor,
            ref DrawData gLineItem, ref DrawData gBorderItem)
        {
            PointFloat tooltipLineLeft = new PointFloat();
            PointFloat tooltipLineRight = new PointFloat();
            bool intersectTop = false;
            bool intersectBottom = false;
            bool intersectLeft = false;
            bool intersectRight = false;
            bool intersectFound = false;
            // The edges are tested in a fixed order: top (0-1), bottom (2-3), left (0-2) and right
            // (1-3). Only the first edge crossed by the segment from the center to the anchor is
            // used.
            if (m_style == AnnotationStyle.Callout)
            {
                //calculate tooltip line
                if (!intersectFound)
                {
                    PointFloat[] points = new PointFloat[2] {
                        new PointFloat(drawPts[0].X, drawPts[0].Y),
                        new PointFloat(drawPts[1].X, drawPts[1].Y)
                    };
                    if (MathRoutines.IntersectsWithAnyLineSegment(pntCenter.RDConv(), pntAnchor.RDConv(), points.RDConv()))
                    {
                        tooltipLineLeft = points[0];
                        tooltipLineRight = points[1];
                        intersectFound = true;
                        intersectTop = true;
                    }
                }
                if (!intersectFound)
                {
                    PointFloat[] points = new PointFloat[2] {
                        new PointFloat(drawPts[2].X, drawPts[2].Y),
                        new PointFloat(drawPts[3].X, drawPts[3].Y)
                    };
                    if (MathRoutines.IntersectsWithAnyLineSegment(pntCenter.RDConv(), pntAnchor.RDConv(), points.RDConv()))
                    {
                        tooltipLineLeft = points[0];
                        tooltipLineRight = points[1];
                        intersectFound = true;
                        intersectBottom = true;
                    }
                }
                if (!intersectFound)
                {
                    PointFloat[] points = new PointFloat[2] {
                        new PointFloat(drawPts[0].X, drawPts[0].Y),
                        new PointFloat(drawPts[2].X, drawPts[2].Y)
                    };
                    if (MathRoutines.IntersectsWithAnyLineSegment(pntCenter.RDConv(), pntAnchor.RDConv(), points.RDConv()))
                    {
                        tooltipLineLeft = points[0];
                        tooltipLineRight = points[1];
                        intersectFound = true;
                        intersectLeft = true;
                    }
                }
                if (!intersectFound)
                {
                    PointFloat[] points = new PointFloat[2] {
                        new PointFloat(drawPts[1].X, drawPts[1].Y),
                        new PointFloat(drawPts[3].X, drawPts[3].Y)
                    };
                    if (MathRoutines.IntersectsWithAnyLineSegment(pntCenter.RDConv(), pntAnchor.RDConv(), points.RDConv()))
                    {
                        tooltipLineLeft = points[0];
                        tooltipLineRight = points[1];
                        intersectFound = true;
                        intersectRight = true;
                    }
                }
                if (intersectRight || intersectLeft || intersectTop || intersectBottom)
                {
                    //change tooltip lines position
                    PointFloat pntFirst = ChartTools.SolvePointBetweenPointsSimple(tooltipLineLeft.RDConv(), tooltipLineRight.RDConv(), 0.25f).RDConv();
                    // The base of the pointer narrows to a quarter of the edge, either 0.25–0.5 or
                    // 0.5–0.75 along it, whichever side is nearer the anchor. On a top edge from
                    // (0, 0) to (100, 0) with the anchor at (90, -50), the squared distances are
                    // 6725 and 2725, so the base becomes (50, 0)–(75, 0).
                    PointFloat pntSecond = ChartTools.SolvePointBetweenPointsSimple(tooltipLineLeft.RDConv(), tooltipLineRight.RDConv(), 0.5f).RDConv();
                    PointFloat pntThird = ChartTools.SolvePointBetweenPointsSimple(tooltipLineLeft.RDConv(), tooltipLineRight.RDConv(), 0.75f).RDConv();
                    float dDist1 = ((pntAnchor.X - pntFirst.X) * (pntAnchor.X - pntFirst.X)) + ((pntAnchor.Y - pntFirst.Y) * (pntAnchor.Y - pntFirst.Y));
                    float dDist2 = ((pntAnchor.X - pntThird.X) * (pntAnchor.X - pntThird.X)) + ((pntAnchor.Y - pntThird.Y) * (pntAnchor.Y - pntThird.Y));
                    if (dDist1 < dDist2)
                    {
                        tooltipLineLeft = pntFirst;
                        tooltipLineRight = pntSecond;
                    }
                    else
                    {
                        tooltipLineLeft = pntSecond;
                        tooltipLineRight = pntThird;
                    }
                }
            }
            // Six points make the two body triangles. Three more are added for the pointer only
            // when an edge crossing was found.
            int pntCount = 6;
            if (m_style == AnnotationStyle.Callout && intersectFound)
                pntCount += 3;
            PointFloat[] pnts = new PointFloat[pntCount];
            int ip = 0;
            // The triangles are (TL, BR, BL) and (TL, TR, BR), which split the box along its TL–BR
            // diagonal.
            pnts[ip].X = drawPts[0].X;
            pnts[ip++].Y = drawPts[0].Y;
            pnts[ip].X = drawPts[3].X;
            pnts[ip++].Y = drawPts[3].Y;
            pnts[ip].X = drawPts[2].X;
            pnts[ip++].Y = drawPts[2].Y;
            pnts[ip].X = drawPts[0].X;
            pnts[ip++].Y = drawPts[0].Y;
            pnts[ip].X = drawPts[1].X;
            pnts[ip++].Y = drawPts[1].Y;
            pnts[ip].X = drawPts[3].X;
            pnts[ip++].Y = drawPts[3].Y;

            // The order of the pointer vertices depends on the edge: left-right-anchor for the
            // bottom and left edges, left-anchor-right for the top and right edges.
            if (intersectBottom || intersectLeft)
            {
                pnts[ip].X = tooltipLineLeft.X;
                pnts[ip++].Y = tooltipLineLeft.Y;
                pnts[ip].X = tooltipLineRight.X;
                pnts[ip++].Y = tooltipLineRight.Y;
                pnts[ip].X = pntAnchor.X;
                pnts[ip++].Y = pntAnchor.Y;
            }
            else if (intersectTop || intersectRight)
            {
                pnts[ip].X = tooltipLineLeft.X;
                pnts[ip++].Y = tooltipLineLeft.Y;
                pnts[ip].X = pntAnchor.X;
                pnts[ip++].Y = pntAnchor.Y;
                pnts[ip].X = tooltipLineRight.X;
                pnts[ip++].Y = tooltipLineRight.Y;
            }

            m_chart.m_rd.MakeTriangleListDrawData(
                ref gLineItem,
                pnts.RDConv(),
                m_iSelectionColor);

            if (m_bBorderVisible)
            {
                // The outline has five points, TL, TR, BR, BL and back to TL. It has three more
                // when the pointer is inserted into the edge being walked.
                int pntCount2 = 5;
                if (m_style == AnnotationStyle.Callout && intersectFound)
                    pntCount2 += 3;
                PointFloat[] pnts2 = new PointFloat[pntCount2];

                int jp = 0;
                pnts2[jp].X = drawPts[0].X;
                pnts2[jp++].Y = drawPts[0].Y;
                if (intersectTop)
                {
                    pnts2[jp].X = tooltipLineLeft.X;
                    pnts2[jp++].Y = tooltipLineLeft.Y;
                    pnts2[jp].X = pntAnchor.X;
                    pnts2[jp++].Y = pntAnchor.Y;
                    pnts2[jp].X = tooltipLineRight.X;
                    pnts2[jp++].Y = tooltipLineRight.Y;
                }
                pnts2[jp].X = drawPts[1].X;
                pnts2[jp++].Y = drawPts[1].Y;
                if (intersectRight)
                {
                    pnts2[jp].X = tooltipLineLeft.X;
                    pnts2[jp++].Y = tooltipLineLeft.Y;
                    pnts2[jp].X = pntAnchor.X;
                    pnts2[jp++].Y = pntAnchor.Y;
                    pnts2[jp].X = tooltipLineRight.X;
                    pnts2[jp++].Y = tooltipLineRight.Y;
                }
                pnts2[jp].X = drawPts[3].X;
                pnts2[jp++].Y = drawPts[3].Y;
                // The bottom and left edges are walked in reverse, from right to left and from
                // bottom to top, so the pointer's end points are inserted right before left to
                // keep the outline continuous.
                if (intersectBottom)
                {
                    pnts2[jp].X = tooltipLineRight.X;
                    pnts2[jp++].Y = tooltipLineRight.Y;
                    pnts2[jp].X = pntAnchor.X;
                    pnts2[jp++].Y = pntAnchor.Y;
                    pnts2[jp].X = tooltipLineLeft.X;
                    pnts2[jp++].Y = tooltipLineLeft.Y;
                }
                pnts2[jp].X = drawPts[2].X;
                pnts2[jp++].Y = drawPts[2].Y;
                if (intersectLeft)
                {
                    pnts2[jp].X = tooltipLineRight.X;
                    pnts2[jp++].Y = tooltipLineRight.Y;
                    pnts2[jp].X = pntAnchor.X;
                    pnts2[jp++].Y = pntAnchor.Y;
                    pnts2[jp].X = tooltipLineLeft.X;
                    pnts2[jp++].Y = tooltipLineLeft.Y;
                }
                pnts2[jp].X = drawPts[0].X;
                pnts2[jp++].Y = drawPts[0].Y;

                m_chart.m_rd.MakeLineDrawData(
                    LineDrawDataType.Undefined,
                    ref gBorderItem,
                    pnts2.RDConv(),
                    false,
                    (float)m_lineStyleBorder.m_dWidth,
                    InternalExtensions.ToRDLinePattern(m_lineStyleBorder.m_enumPattern),
                    m_lineStyleBorder.m_iPatternScale,
                    (LineAntialias)m_lineStyleBorder.m_enumAntiAliasing,
                    m_lineStyleBorder.m_color.ToArgb(),
                    m_lineStyleBorder.m_enumJointMitering,
                    true, false, true
                    );
                MakeBorderFillRectangle(pnts2);
            }
        }

        /// <summary>
        /// Approximates the ellipse by a polygon and fills it as a fan of triangles around the body
        /// center.
        /// </summary>
        internal void MakeEllipseAnnotationDrawData(Matrix TransMatrix, PointFloat pntCenter, SharpDX.Vector2[] drawPts,
            PointFloat pntAnchor, SizeFloat szShapeV,
            ref DrawData gLineItem, ref DrawData gBorderItem)
        {
            double diagonalLength = szShapeV.Width;
            if (szShapeV.Height > diagonalLength)
                diagonalLength = szShapeV.Height;
            // More points are used for larger shapes. For a 100×50 shape, sqrt(200) truncates to
            // 14, which gives 4 + 28 = 32 points.
            int pntCount = 4 + 2 * (int)Math.Sqrt(2.0 * diagonalLength);
            Vector2 pntAngle0 = new Vector2(0.5f, 0f);
            Matrix TransMatrixR = Matrix.Identity;
            SharpDX.Vector2[] ptAngle = new SharpDX.Vector2[pntCount];
            // Each point is rotated by the matrix left from the previous step, so point 0 sits at
            // angle 0, and point k sits at k×360/pntCount degrees on a circle of radius 0.5.
            for (int xc = 0; xc < pntCount; ++xc)
            {
                ptAngle[xc] = Vector2.TransformCoordinate(pntAngle0, TransMatrixR);
                TransMatrixR = SharpDX.Matrix.RotationZ((xc + 1) * 2 * (float)Math.PI / pntCount);
            }

            Matrix transScale = Matrix.Scaling(szShapeV.Width, szShapeV.Height, 1);
            Matrix transTrans = Matrix.Translation((szShapeV.Width / 2), (szShapeV.Height / 2), 0);
            // Scaling by the size and shifting by half of it maps the unit circle into the same
            // local box as the corners, running from 0 to the width and height. The shape
            // transform then places it like the rectangle.
            Matrix transMatrix = (transScale * transTrans) * TransMatrix;

            SharpDX.Vector2[] allPts = new SharpDX.Vector2[ptAngle.Length];
            Vector2.TransformCoordinate(ptAngle, ref transMatrix, allPts);

            int pntCount2 = pntCount * 3;
            PointFloat[] pnts2 = new PointFloat[pntCount2];
            int ip = 0;
            // Every point gives one triangle to the center. The last one closes back to point 0,
            // so the fan has exactly pntCount triangles.
            for (int i = 0; i < pntCount; ++i)
            {
                if (i < pntCount - 1)
                {
                    pnts2[ip].X = allPts[i].X;
                    pnts2[ip++].Y = allPts[i].Y;
                    pnts2[ip].X = allPts[i + 1].X;
                    pnts2[ip++].Y = allPts[i + 1].Y;
                    pnts2[ip].X = pntCenter.X;
                    pnts2[ip++].Y = pntCenter.Y;
                    continue;
                }
                pnts2[ip].X = allPts[i].X;
                pnts2[ip++].Y = allPts[i].Y;
                pnts2[ip].X = allPts[0].X;
                pnts2[ip++].Y = allPts[0].Y;
                pnts2[ip].X = pntCenter.X;
                pnts2[ip++].Y = pntCenter.Y;
            }
            if (ip != pntCount2)
            {
                Array.Resize<PointFloat>(ref pnts2, ip);
            }
            m_chart.m_rd.MakeTriangleListDrawData(
                ref gLineItem,
                pnts2.RDConv(),
                m_iSelectionColor);

            if (m_bBorderVisible)
            {
                // The outline repeats the first point at the end so that the polyline closes.
                PointFloat[] pnts3 = new PointFloat[pntCount + 1];
                int iq = 0;
                for (int j = 0; j < pntCount; ++j)
                {
                    pnts3[iq].X = allPts[j].X;
                    pnts3[iq++].Y = allPts[j].Y;
                }
                pnts3[iq].X = allPts[0].X;
                pnts3[iq++].Y = allPts[0].Y;
                m_chart.m_rd.MakeLineDrawData(
                    LineDrawDataType.Undefined,
                    ref gBorderItem,
                    pnts3.RDConv(),
                    false,
                    (float)m_lineStyleBorder.m_dWidth,
                    InternalExtensions.ToRDLinePattern(m_lineStyleBorder.m_enumPattern),
                    m_lineStyleBorder.m_iPatternScale,
                    (LineAntialias)m_lineStyleBorder.m_enumAntiAliasing,
                    m_lineStyleBorder.m_color.ToArgb(),
                    m_lineStyleBorder.m_enumJointMitering,
                    true, false, true
                    );
                MakeBorderFillRectangle(pnts3);
            }
        }

        /// <summary>
        /// Builds a triangle whose base is the top edge, from TL to TR, and whose apex is the
        /// midpoint of the bottom edge.
        /// </summary>
        internal void MakeTriangleAnnotationDrawData(Matrix TransMatrix, PointFloat pntCenter, SharpDX.Vector2[] drawPts,
            PointFloat pntAnchor, SizeFloat szShapeV,
            ref DrawData gLineItem, ref DrawData gBorderItem)
        {
            PointFloat[] pnts1 = new PointFloat[3];
            pnts1[0].X = drawPts[0].X;
            pnts1[0].Y = drawPts[0].Y;
            pnts1[1].X = drawPts[1].X;
            pnts1[1].Y = drawPts[1].Y;
            pnts1[2].X = (drawPts[2].X + drawPts[3].X) / 2f;
            pnts1[2].Y = (drawPts[2].Y + drawPts[3].Y) / 2f;
            
            PointFloat[] pnts2 = new PointFloat[3];
            pnts2[0].X = pnts1[0].X;
            pnts2[0].Y = pnts1[0].Y;
            pnts2[1].X = pnts1[1].X;
            pnts2[1].Y = pnts1[1].Y;
            pnts2[2].X = pnts1[2].X;
            pnts2[2].Y = pnts1[2].Y;
            // The fill goes in as one triangle, using a separate copy of the three vertices.
            m_chart.m_rd.MakeTriangleDrawData(
                ref gLineItem,
                pnts2.RDConv(),
                m_iSelectionColor,
                true
                );

            if (m_bBorderVisible)
            {
                // The border is the three vertices plus the first one again, so the outline
                // closes.
                PointFloat[] pnts3 = new PointFloat[4];
                int i = 0;
                for (int j = 0; j < 3; ++j)
                {
                    pnts3[i].X = pnts1[j].X;
                    pnts3[i++].Y = pnts1[j].Y;
                }
                pnts3[i].X = pnts1[0].X;
                pnts3[i++].Y = pnts1[0].Y;                
                // This overload returns a new item instead of updating one by ref. BuildDrawData
                // then releases the previous border item because the instance differs.
                gBorderItem = m_chart.m_rd.MakeLineDrawData(
                    pnts3.RDConv(),
                    false,
                    (float)m_lineStyleBorder.m_dWidth,
                    InternalExtensions.ToRDLinePattern(m_lineStyleBorder.m_enumPattern),
                    m_lineStyleBorder.m_iPatternScale,
                    (LineAntialias)m_lineStyleBorder.m_enumAntiAliasing,
                    m_lineStyleBorder.m_color.ToArgb(),
                    m_lineStyleBorder.m_enumJointMitering,
                    true, false, true
                    );
                MakeBorderFillRectangle(pnts3);
            }
        }
    }
}
