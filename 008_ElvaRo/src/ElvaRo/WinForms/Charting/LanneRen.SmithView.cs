/*
 * Renders the Smith view of the chart control. DrawViewSmith drives each frame: it lays out the
 * legend and margins, then calls the other methods in a fixed order, so later layers paint over
 * earlier ones. That order is graph fill, grid behind series, series, grid labels, grid in front
 * of series, zoom rectangles, axis titles and axis line, event markers, then annotations, legend
 * entries and the data cursor. Text from titles, labels, markers and annotations is collected into
 * lists of text draw items and sent to the renderer in batches. Circular clipping writes a circle
 * into the renderer's stencil before the clipped drawing and disables the stencil afterwards.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Diagnostics;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesRound;
using ElvaRo.WinForms.Charting.SeriesSmith;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.ViewRound;
using ElvaRo.WinForms.Charting.Views.ViewSmith;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
using SolidRD = ElvaRo.RenderingDefinitions.BatchTextDrawItem;
using AlignmentRD = ElvaRo.RenderingDefinitions.Alignment;
using ElvaRo.Common.InternalExtensions;
namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode
    {
        /// <summary>
        /// Fills the circular graph area of a round view.
        /// </summary>
        private void DrawImage_ViewRound_FillGraph(ViewRoundBase viewRound)
        {
            // Nothing is drawn when no fill is set or its style is None.
            if ((viewRound.m_fillGraph == null) || (viewRound.m_fillGraph.m_enumStyle == RectFillStyle.None)) { return; }

            RenderingDefinitions.PointFloat pointCenter = viewRound.CenterPoint;
            float fDiameter = viewRound.Diameter;
            // These are the corners of the rectangle spanned by (0,0) and (lmtct, lmtcs). If every
            // corner lies inside the circle, that rectangle already bounds the fill and no stencil
            // is needed.
            RenderingDefinitions.PointFloat[] pointsView = new RenderingDefinitions.PointFloat[] { new RenderingDefinitions.PointFloat(0f, 0f), new RenderingDefinitions.PointFloat(lmtct, 0f), new RenderingDefinitions.PointFloat(lmtct, lmtcs), new RenderingDefinitions.PointFloat(0f, lmtcs) };
            // A stencil is pushed only when at least one corner falls outside the circle. Without
            // it, the square fill built below would show its corners outside the round graph.
            bool bExceedsView = !MathRoutines.PointsInsideCircle(pointsView, pointCenter, fDiameter / 2f);
            if (bExceedsView == true)
            {
                PushStencilCircle(new PointFloat(pointCenter.X, pointCenter.Y), fDiameter / 2f, 0d, Math.PI * 2.0);
            }
            // The fill rectangle is the square that circumscribes the circle. For example, a
            // centre of (150, 120) and a diameter of 200 give a rectangle at (50, 20) of size 200
            // x 200.
            RectangleRD rectangleGraph = new RectangleRD(pointCenter.X - fDiameter / 2f, pointCenter.Y - fDiameter / 2f, fDiameter, fDiameter);
            ibivn(rectangleGraph, viewRound.m_fillGraph, false, viewRound.MarginsRect, false, false);
            if (bExceedsView == true)
            {
                // This turns the stencil off again only when this method turned it on, so later
                // drawing is not clipped to the circle.
                m_rd.DisableStencil();
            }
        }

        // EnableRoundBGStencil and its cache fields, under the name the round-view fill calls; the stencil clear colour
        // is lmtfs (m_colorStencilClear).
        private ElvaRo.RenderingEngine.DrawData m_ddBGRoundStencil;
        /// <summary>
        /// These hold the inputs last used to build m_ddBGRoundStencil, so the sector draw data is
        /// rebuilt only when the circle changes.
        /// </summary>
        private RenderingDefinitions.PointFloat m_BGLastCenter;
        private float m_BGLastRadius;
        private double m_BGLastStartAngle;
        private double m_BGLastEndAngle;

        /// <summary>
        /// Builds, or reuses, a circle-sector draw data and writes it into a freshly cleared
        /// stencil. Any drawing after this call is limited to the sector until the caller disables
        /// the stencil.
        /// </summary>
        private void PushStencilCircle(PointFloat center, float radius, double startAngle, double endAngle)
        {
            RenderingDefinitions.PointFloat centerRD = center.PointToPointRD();
            // The cache is rebuilt when no draw data exists yet or when any of centre, radius,
            // start angle or end angle differs from the stored values. With identical inputs, the
            // previous draw data is reused.
            if (m_ddBGRoundStencil == null || m_BGLastCenter != centerRD || m_BGLastRadius != radius || m_BGLastStartAngle != startAngle || m_BGLastEndAngle != endAngle)
            {
                RenderingDefinitions.PointFloat[] ref1 = null;
                RectangleRD rect = new RectangleRD();
                // The sector runs from startAngle to endAngle with the given radius. The white
                // colours only matter for the stencil shape, not for anything visible. The draw
                // data is written into m_ddBGRoundStencil through its ref parameter.
                m_rd.MakeCircleSectorDrawData(centerRD, startAngle, endAngle, 0, 0, radius,
                    ColorRD.White, ColorRD.White, radius, ref ref1, ref rect, ref m_ddBGRoundStencil);
                m_BGLastCenter = centerRD;
                m_BGLastRadius = radius;
                m_BGLastStartAngle = startAngle;
                m_BGLastEndAngle = endAngle;
            }

            // If the renderer produced no draw data, the stencil is left untouched.
            if (m_ddBGRoundStencil != null)
            {
                // The stencil is cleared first, so only the new sector, and nothing from an
                // earlier stencil, limits the following drawing.
                m_rd.ClearStencil(lmtfs, 0);
                m_rd.DrawDataAsStencil(m_ddBGRoundStencil);
            }
        }

        /// <summary>
        /// Creates the text solid of an axis title placed along the axis at the given angle.
        /// </summary>
        private SolidRD CreateAxisTitleSolid(ViewRoundBase viewRound, AxisRoundBase axis, RoundAxisTitle title, RenderingDefinitions.PointFloat pointCenter, double dDiameter, double dAngleRad, double dInsidePercentage, ref List<SolidRD> listSolids)
        {
            // Text is always centred on its anchor point; only the anchor moves.
            AlignmentRD alignmentHorizontal = AlignmentRD.Center;
            AlignmentRD alignmentVertical = AlignmentRD.Center;
            float fX = pointCenter.X;
            float fY = pointCenter.Y;
            switch (title.m_enumVertAlign)
            {
                // Screen Y grows downward, so Top moves the anchor up by m_iDistanceFromAxis and
                // Bottom moves it down. Other alignments keep the centre line.
                case AlignmentVertical.Top: fY -= title.m_iDistanceFromAxis; break;
                case AlignmentVertical.Bottom: fY += title.m_iDistanceFromAxis; break;
                default: break;
            }

            // iInside is dInsidePercentage percent of the radius. iRadiusLeft is the remaining
            // radius. For example, a diameter of 200 and 10 percent give iInside 10 and
            // iRadiusLeft 90.
            int iInside = (int)(dInsidePercentage * dDiameter / 200d);
            int iRadiusLeft = (int)(dDiameter / 2d - iInside);
            // The offset is a percentage of the remaining radius plus a fixed pixel count, using
            // integer division. With iRadiusLeft 90, 50 percent and 5 pixels, this gives 45 + 5 =
            // 50.
            int iRadialOffset = title.m_iRadialOffsetPercentage * iRadiusLeft / 100 + title.m_iRadialOffsetPixels;
            // The anchor is first placed on the horizontal line to the right of the centre, then
            // rotated about the centre to the axis angle.
            fX += iInside + iRadialOffset;

            double dAngle = dAngleRad;
            RenderingDefinitions.PointFloat pointRotated = new RenderingDefinitions.PointFloat(fX, fY);
            AxisRoundBase.RotatePoint(pointCenter, ref pointRotated, dAngle);
            dAngle = MathRoutines.RadiansAsDegrees(dAngle);
            // A reversed axis turns the title's own angle the other way.
            if (axis.m_bReversed == true) { dAngle -= title.m_dAngle; }
            else { dAngle += title.m_dAngle; }
            // Adding 1800 (five full turns) keeps the value positive before %, because C# % keeps
            // the sign of a negative left operand. For example, -30 becomes 1770 % 360 = 330.
            dAngle = (dAngle + 1800d) % 360d;
            // Angles strictly between 90 and 270 would show the text upside down, so they are
            // turned half a turn. For example, 120 becomes 300, while 90 and 270 stay as they are.
            if ((dAngle > 90d) && (dAngle < 270d))
            {
                dAngle = (dAngle + 180d) % 360d;
            }

            // The rotated anchor is truncated to whole pixels.
            fX = (int)pointRotated.X;
            fY = (int)pointRotated.Y;
            RenderingDefinitions.PointFloat pointText = new RenderingDefinitions.PointFloat(fX, fY);
            // A title the user has dragged keeps the position stored on the axis instead of the
            // computed one.
            if (title.m_bDraggedByUser == true)
            {
                pointText = axis.GetTitlePosition(title);
            }

            SolidRD solidTitle = new SolidRD(title, title, title.m_strTitleText, pointText, title.m_font, title.m_color, alignmentVertical, alignmentHorizontal, dAngle, ref title.m_rectText);
            // The highlight colour applies only while this title is the highlighted item and its
            // highlight mode is not None.
            if ((viewRound.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == title) && (title.m_mouseHighlight != Highlight.None))
            {
                solidTitle.m_color = ibivs(title);
            }
            // The shadow items go into the list before the title itself, so the title text comes
            // after its shadow in the batch.
            listSolids.AddRange(title.m_shadow.CreateShadowStackItems(solidTitle));
            listSolids.Add(solidTitle);
            return solidTitle;
        }

        /// <summary>
        /// Draws the title of a round series.
        /// </summary>
        private void DrawSeriesTitle(AxisRoundBase axis, RoundItemBase item)
        {
            // Draws one item's title. The text is placed at the item's current point plus the
            // title offset, and a filled, bordered background is drawn behind it before the text
            // batch.
            PointFloat pointItem = item.m_pointTemp;
            // Position with NaN coordinates
            if (item.m_pointTemp.X != item.m_pointTemp.X || item.m_pointTemp.Y != item.m_pointTemp.Y) { return; }

            RoundSeriesTitle title = item.m_title;
            ViewRoundBase viewRound = axis.m_ViewBase;
            List<SolidRD> listSolids = new List<SolidRD>();
            // The text size is measured lazily and kept in m_rectText, so an empty rectangle means
            // it has not been measured yet.
            if (title.m_rectText == RectangleRD.Empty)
            {
                title.m_rectText = lmtgt(title.m_strTitleText, title.m_font);
            }

            PointFloat pointText = new PointFloat(pointItem.X + title.m_pointOffset.m_iX, pointItem.Y + title.m_pointOffset.m_iY);
            AlignmentRD alignmentVertical = AlignmentRD.Center;
            AlignmentRD alignmentHorizontal = AlignmentRD.Center;
            if (title.m_bDraggedByUser == true)
            {
                // A user-dragged title uses the position stored on the axis instead of the
                // item-relative one.
                pointText = axis.GetTitlePosition(title).PointRDToPoint();
            }

            SolidRD solidTitle = new SolidRD(title, title, title.m_strTitleText, pointText.PointToPointRD(), title.m_font, title.m_color, alignmentVertical, alignmentHorizontal, title.m_dAngle, ref title.m_rectText);
            if ((viewRound.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == title) && (title.m_mouseHighlight != Highlight.None))
            {
                solidTitle.m_color = ibivs(title);
            }
            listSolids.AddRange(title.m_shadow.CreateShadowStackItems(solidTitle));
            listSolids.Add(solidTitle);

            // The background rectangle is centred on the text centre reported by ibimb. m_rectDraw
            // keeps a copy truncated to whole pixels.
            RenderingDefinitions.PointFloat pointTextCenter = ibimb(solidTitle, lmtgt);
            RectangleRD rectanglePosition = new RectangleRD(pointTextCenter.X - title.m_rectText.Width / 2f, pointTextCenter.Y - title.m_rectText.Height / 2f, title.m_rectText.Width, title.m_rectText.Height);
            title.m_rectDraw = new RectangleRD((int)rectanglePosition.Left, (int)rectanglePosition.Top, (int)rectanglePosition.Width, (int)rectanglePosition.Height);
            // The background and border are drawn rotated by the title angle before the text, so
            // the text lands on top.
            this.DrawRect(rectanglePosition, new RenderingDefinitions.PointFloat(.5F, .5F), title.m_fill, false, RectangleRD.Empty, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.m_color1, title.m_border.m_color2, false, false);
            // The shadow and title solids are also kept in the view's element items besides being
            // drawn.
            viewRound.m_vecElementItems.AddRange(listSolids);
            m_rd.DrawRotatedStringBatch(listSolids, false);
        }

        /// <summary>
        /// Adds the solids of an annotation.
        /// </summary>
        private void DrawAnnotation(AnnotationBase annotation, ref List<SolidRD> listSolids)
        {
            if (annotation.m_bVisible == false) { return; }
            // When flag navfi[0] is set, pabll is called with (-1, -1, 0) before rendering.
            if (annotation.navfi[0] == true)
            {
                annotation.pabll(-1d, -1d, 0);
            }
            // Clipping is cleared, so the annotation is not limited to any clip rectangle set
            // earlier.
            m_rd.SetClipRect(RectangleRD.Empty);
            RenderAnnotation(annotation, listSolids);
        }

        /// <summary>
        /// Draws one full frame of the Smith view. Drawing errors inside the try block are reported
        /// as a warning instead of being thrown. The anti-alias reset, margin processing and custom
        /// message after the block run whether or not drawing failed.
        /// </summary>
        private void DrawViewSmith()
        {
            // This runs before the null check, so the renderer is prepared even when there is no
            // Smith view to draw.
            m_rd.InitializeXYDraw();
            if (m_viewSmith == null) { return; }

            m_viewSmith.ChangeParentChartNode(this);
           
            m_viewSmith.ProcessSizingDirty();
            // Pending legend box icon data is handled only when LegendBoxIcon is among the target
            // flags.
            if(m_viewSmith.m_enumFreeDrawDataTypeTarget.HasFlag(ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.LegendBoxIcon))
            {
                m_viewSmith.PendingFreeLegendBoxIconData();
            }

           // Anti-aliasing is enabled only for an anti-alias level above 1.
           m_rd.EnableAntiAlias(m_renderOptions.m_uiAntiAliasLevel > 1);
            // When UpdateViewItemCount returns true, all legend icon data is freed.
            if (m_viewSmith.UpdateViewItemCount())
            {
                m_viewSmith.FreeAllLegendBoxIconData();
            }

            try
            {
                // When lmtge is set, drawing is clipped to the control's full size.
                if (lmtge == true)
                {
                    RectangleRD r = new RectangleRD(0, 0, m_viewSmith.ControlSize.X, m_viewSmith.ControlSize.Y);
                    m_rd.SetClipRect(r);
                }
                int measurementModeView = GetScaledPadding();
                // The legend is laid out before CalcAutoMargins, because the automatic margins
                // take the legend box into account. The legend is positioned after the margins are
                // known.
                LayoutLegendBox(m_viewSmith.m_legendBox, m_viewSmith, measurementModeView, 0, false);

                m_viewSmith.CalcAutoMargins(m_title, m_viewSmith.m_legendBox, ref lmtkp, ref lmtkq, ref lmtkr, ref lmtks);
                this.m_legendBoxLayoutCalculator.UpdatePosition(this, m_viewSmith.m_legendBox, measurementModeView);


                this.DrawChartBackgroundFill();

                    // The renderer receives the margins only after CalcAutoMargins has computed
                    // them.
                    m_rd.SetMargins(m_viewSmith.m_iMarginLeft, m_viewSmith.m_iMarginTop, m_viewSmith.m_iMarginRight, m_viewSmith.m_iMarginBottom);


                this.DrawViewSmith_CalculateDiameterAngle();

                // The rectangle returned here is passed back to SetMarginClipping after the event
                // markers. Everything drawn in between is clipped to the margins, while
                // annotations and legend entries are drawn after the clipping is restored.
                RectangleRD rectangle = m_viewSmith.SetMarginClipping();
                this.DrawImage_ViewRound_FillGraph(m_viewSmith);
                // The axis grid is drawn twice around the series. Each call draws it only when its
                // pass matches the grid's GridVisibilityOrder.
                this.DrawImage_ViewSmith_AxisLine(true);

                this.DrawImage_ViewSmith_SeriesSmeith();

                this.DrawImage_ViewSmith_Extra();
                this.DrawImage_ViewSmith_AxisLine(false);
                this.DrawRoundZoomRectangles(m_viewSmith);
                // Axis titles, units and the diameter axis line are drawn after the series and
                // grid, so they appear on top of them.
                this.DrawImage_ViewSmith_CalculateScale();
                this.DrawImage_AddEventMakers();


                m_viewSmith.SetMarginClipping(rectangle);
                m_viewSmith.DrawMarginEdge();
                this.DrawImage_ViewSmith_Annotations();


                this.DrawLegendBoxEntries(m_viewSmith.m_legendBox, m_viewSmith, 0, false);
                if ((m_rd != null) && (m_rd.IsValidDevice() == true))
                {
                    // The data cursor is rendered at the last mouse position (lmtfd) only when it
                    // is visible and lmtjb is set.
                    if ((m_viewSmith != null) && (m_viewSmith.m_dataCursor != null))
                    {
                        if ((m_viewSmith.m_dataCursor.m_bVisible == true) && (lmtjb == true))
                        {
                            RenderingDefinitions.PointFloat pointMouseMove = new RenderingDefinitions.PointFloat((float)lmtfd.X, (float)lmtfd.Y);
                            m_viewSmith.m_dataCursor.ChangeParentChartNode(m_viewSmith);
                            this.RenderDataCursor(m_viewSmith.m_dataCursor, pointMouseMove, false);
                        }
                    }
                }
                // The zoom and scale dirty state is cleared only after a frame that finished
                // without an exception.
                m_viewSmith.ClearZoomScaleDirty();
            }
            catch (Exception x)
            {
                this.ReportChartMessage(MessageSeverity.Warning, MessageType.DrawingOfImageFailed, this, x.ToString(), x.StackTrace, false, x);
            }
            // Anti-aliasing is switched off on every exit path after the try block, so the next
            // drawer starts without it.
            m_rd.EnableAntiAlias(false);
            m_viewSmith.ProcessMarginsChanged();
            this.RenderCustomMessage(m_viewSmith);
        }

        private void DrawViewSmith_CalculateDiameterAngle()
        {
            lmtju = m_viewSmith.Diameter;
        }

        // lmtju: the Smith view's diameter kept for the frame (m_dSmithAvailableDiameter), written by DrawSmithInit; the polar
        // counterpart lmtjo reads ViewRoundBase.Diameter so.
        internal double lmtju;

        /// <summary>
        /// Draws the Smith axis grid, intersection and circle draw data, the angular grid and
        /// ticks, and the angular labels. It is called once before and once after the series;
        /// bDrawBeforeSeries says which pass this is.
        /// </summary>
        private void DrawImage_ViewSmith_AxisLine(bool bDrawBeforeSeries)
        {
            AxisSmith xAxisSmith = this.m_viewSmith.Axis;
            if (xAxisSmith.m_bVisible == false) { return; }

            // The pass matches when the call comes before the series and the grid order is
            // BehindSeries, or after the series and it is anything else. Exactly one of the two
            // calls draws the grid.
            bool bageo = (bDrawBeforeSeries == (xAxisSmith.GridVisibilityOrder == GridVisibilityOrder.BehindSeries));
            // When anfhg is set, the grid draw data is rebuilt before the pass check, so it is
            // rebuilt even in the pass that draws nothing.
            if (xAxisSmith.anfhg == true) { xAxisSmith.RebuildGridDrawData(); }
            if (bageo == false) { return; }



            m_rd.EnableAntiAlias(xAxisSmith.m_bAntialiasing);

            // Both the real and the imaginary grid lists are optional, and each draw data in them
            // is drawn in list order.
            if (xAxisSmith.m_ddGridReal != null) { for (int i = 0; i < xAxisSmith.m_ddGridReal.Count; i++) { m_rd.DrawWithDrawData(xAxisSmith.m_ddGridReal[i]); } }
            if (xAxisSmith.m_ddGridImg != null) { for (int i = 0; i < xAxisSmith.m_ddGridImg.Count; i++) { m_rd.DrawWithDrawData(xAxisSmith.m_ddGridImg[i]); } }

            m_rd.DrawWithDrawData(xAxisSmith.m_ddIntersection); 
            m_rd.DrawWithDrawData(xAxisSmith.m_ddMidIntersection);

            if (xAxisSmith.m_circleBuffer != null) { m_rd.DrawWithDrawData(xAxisSmith.m_circleBuffer); }
            
            // The angular grid is drawn only when its options exist and are visible, even if its
            // draw data was built.
            if ((xAxisSmith.m_gridOptionsAngular != null) && (xAxisSmith.m_gridOptionsAngular.m_bVisible))
            {
                if (xAxisSmith.m_ddGridAngular != null) { m_rd.DrawWithDrawData(xAxisSmith.m_ddGridAngular); }
            }


            if (xAxisSmith.m_ddAngularTicks != null) { m_rd.DrawWithDrawData(xAxisSmith.m_ddAngularTicks); }
            if (xAxisSmith.m_angularLabels != null) { m_rd.DrawRotatedStringBatch(xAxisSmith.m_angularLabels, false); }
        }

        /// <summary>
        /// Draws the axis title and units, the diameter axis line and, when mouse scaling is
        /// allowed, the scale nib. The text solids of title and units are drawn last, on top of the
        /// line and nib.
        /// </summary>
        private void DrawImage_ViewSmith_CalculateScale()
        {
            ViewSmith xViewSmith = m_viewSmith;
            AxisSmith xAxisSmith = xViewSmith.Axis;
            if (xAxisSmith == null) { return; }
            // An invisible axis draws nothing here, and its real-axis labels are cleared.
            if (xAxisSmith.Visible == false)
            {
                xAxisSmith.m_listRealLabels.Clear();
                return;
            }

            RenderingDefinitions.PointFloat pointCenter = xViewSmith.CenterPoint;
            double dDiameter = xViewSmith.Diameter;
            // The axis angle is 0, so the title and units are placed to the right of the centre on
            // the horizontal line, and their drawn angle is their own m_dAngle.
            double dAngleAxis = 0;

            if (xAxisSmith != null) { xAxisSmith.ChangeParentChartNode(xViewSmith); }
            // The title items are rebuilt from scratch on each call.
            xViewSmith.m_vecTitleItems.Clear();



            List<SolidRD> listSolidTemp = new List<SolidRD>();

            // ============== Axis Title ============================================
            if ((xAxisSmith.m_title != null) && (xAxisSmith.m_title.m_bVisible == true))
            {

                // The text size is measured only when m_rectText is empty, which means it has not
                // been measured yet.
                if (xAxisSmith.m_title.m_rectText == RectangleRD.Empty) { xAxisSmith.m_title.m_rectText = lmtgt(xAxisSmith.m_title.m_strTitleText, xAxisSmith.m_title.m_font); }
                // An inside percentage of 0 places the title from the centre outward using only
                // its radial offsets.
                SolidRD solidSeriesTitle = this.CreateAxisTitleSolid(xViewSmith, xAxisSmith, xAxisSmith.m_title, pointCenter, dDiameter, dAngleAxis, 0, ref listSolidTemp);
                xViewSmith.m_vecTitleItems.AddRange(listSolidTemp);

                RenderingDefinitions.PointFloat pointTextCenter = ibimb(solidSeriesTitle, lmtgt);
                // The background rectangle is centred on the text centre. m_rectDraw keeps a copy
                // truncated to whole pixels.
                RectangleRD rectanglePosition = new RectangleRD(pointTextCenter.X - (xAxisSmith.m_title.m_rectText.Width / 2f), pointTextCenter.Y - (xAxisSmith.m_title.m_rectText.Height / 2f), xAxisSmith.m_title.m_rectText.Width, xAxisSmith.m_title.m_rectText.Height);
                xAxisSmith.m_title.m_rectDraw = new RectangleRD((int)rectanglePosition.Left, (int)rectanglePosition.Top, (int)rectanglePosition.Width, (int)rectanglePosition.Height);
                double dDrawAngle = xAxisSmith.m_title.m_dAngle;
                dDrawAngle += MathRoutines.RadiansAsDegrees(dAngleAxis);
                this.DrawRect(rectanglePosition, new RenderingDefinitions.PointFloat(.5F, .5F), xAxisSmith.m_title.m_fill, false, RectangleRD.Empty, dDrawAngle, xAxisSmith.m_title.m_border.m_style, (float)xAxisSmith.m_title.m_border.m_dWidth, xAxisSmith.m_title.m_border.m_color1, xAxisSmith.m_title.m_border.m_color2, false, false);
                // The final drawing angle is stored on the title.
                xAxisSmith.m_title.m_dDrawAngle = dDrawAngle;
            }
            // ============== Axis Units ============================================
            if ((xAxisSmith.m_units != null) && (xAxisSmith.m_units.m_bVisible == true))
            {
                if (xAxisSmith.m_units.m_rectText == RectangleRD.Empty) { xAxisSmith.m_units.m_rectText = lmtgt(xAxisSmith.m_units.m_strTitleText, xAxisSmith.m_units.m_font); }

                SolidRD solidSeriesTitle = this.CreateAxisTitleSolid(xViewSmith, xAxisSmith, xAxisSmith.m_units, pointCenter, dDiameter, dAngleAxis, 0, ref listSolidTemp);
                xViewSmith.m_vecTitleItems.AddRange(listSolidTemp);

                RenderingDefinitions.PointFloat pointTextCenter = ibimb(solidSeriesTitle, lmtgt);
                RectangleRD rectanglePosition = new RectangleRD(pointTextCenter.X - (xAxisSmith.m_units.m_rectText.Width / 2f), pointTextCenter.Y - (xAxisSmith.m_units.m_rectText.Height / 2f), xAxisSmith.m_units.m_rectText.Width, xAxisSmith.m_units.m_rectText.Height);
                xAxisSmith.m_units.m_rectDraw = new RectangleRD((int)rectanglePosition.Left, (int)rectanglePosition.Top, (int)rectanglePosition.Width, (int)rectanglePosition.Height);
                double dDrawAngle = xAxisSmith.m_units.m_dAngle + MathRoutines.RadiansAsDegrees(dAngleAxis);
                this.DrawRect(rectanglePosition, new RenderingDefinitions.PointFloat(.5F, .5F), xAxisSmith.m_units.m_fill, false, RectangleRD.Empty, dDrawAngle, xAxisSmith.m_units.m_border.m_style, (float)xAxisSmith.m_units.m_border.m_dWidth, xAxisSmith.m_units.m_border.m_color1, xAxisSmith.m_units.m_border.m_color2, false, false);
                xAxisSmith.m_units.m_dDrawAngle = dDrawAngle;
            }


            // The axis draw data is rebuilt only when marked dirty, so an unchanged axis reuses
            // the previous geometry.
            if (xAxisSmith.m_bIsAxisDrawDataDirty == true)
            {
                xAxisSmith.RebuildAxisDrawData();
            }

            m_rd.EnableAntiAlias(xAxisSmith.m_bAntialiasing);

            if (xAxisSmith.m_bDiamAxisLineVisible == true)
            {
                if (xAxisSmith.m_ddAxis != null)
                {
                    m_rd.DrawWithDrawData(xAxisSmith.m_ddAxis);
                }
                RenderingDefinitions.PointFloat pointOrigin = new RenderingDefinitions.PointFloat(.5F, .5F);
                RenderingDefinitions.PointFloat pointPosition = new RenderingDefinitions.PointFloat(xAxisSmith.m_rectAxisLine.X, xAxisSmith.m_rectAxisLine.Y);
                RenderingDefinitions.SizeFloat sizeSize = new RenderingDefinitions.SizeFloat(xAxisSmith.m_rectAxisLine.Width, xAxisSmith.m_rectAxisLine.Height);

                ColorRD colDiameterLineEffect = xAxisSmith.m_axisColor;
                // The line is highlighted only when the axis allows user interaction and has a
                // highlight mode. In addition, either the cursor must be over the axis, or the
                // mouse must be over the axis with no cursor state while mouse scaling is allowed.
                if ((xAxisSmith.m_bUserInteraction == true) && (xAxisSmith.m_mouseHighlight != Highlight.None)
                    && ((xAxisSmith.m_cursorState == AxisRoundBase.CursorState.OverAxis) || ((xAxisSmith.m_mouseOverState == AxisRoundBase.MouseOverState.Axis) && (xAxisSmith.m_cursorState == AxisRoundBase.CursorState.None) && (xAxisSmith.m_bAllowMouseScaling == true))))
                {
                    switch (xAxisSmith.m_mouseHighlight)
                    {
                        // Simple highlight blends the axis colour 50 percent toward white. Blink
                        // blends it toward lmtby and increments lmtcq.
                        case Highlight.Simple: colDiameterLineEffect = xAxisSmith.m_axisColor.CalculateGradient(ColorRD.White, 50); break;
                        case Highlight.Blink: this.lmtcq++; colDiameterLineEffect = xAxisSmith.m_axisColor.CalculateGradient(lmtby, 50); break;
                        default: break;
                    }
                }
                else
                {
                    // Outside the highlight case, the line is drawn 50 percent toward black, a
                    // darker version of the axis colour.
                    colDiameterLineEffect = xAxisSmith.m_axisColor.CalculateGradient(ColorRD.Black, 50);
                }
                // The rectangle is rotated by AmplitudeAxisRenderedAngle about its centre (origin
                // 0.5, 0.5) and bordered in the unblended axis colour.
                m_rd.DrawRotatedRectBordered(pointOrigin, pointPosition, sizeSize, colDiameterLineEffect, colDiameterLineEffect, RenderingDefinitions.Direction.None, xAxisSmith.AmplitudeAxisRenderedAngle, RenderingDefinitions.BorderType.Outer, 0, xAxisSmith.m_axisColor, xAxisSmith.m_axisColor);

                if (xAxisSmith.m_bAllowMouseScaling == true)
                {
                    pointPosition = new RenderingDefinitions.PointFloat(xAxisSmith.m_scaleNibMaxRect.Left, xAxisSmith.m_scaleNibMaxRect.Top);
                    pointOrigin = new RenderingDefinitions.PointFloat(.5F, .5F);
                    sizeSize = new RenderingDefinitions.SizeFloat(xAxisSmith.m_scaleNibMinRect.Size.Width, xAxisSmith.m_scaleNibMinRect.Size.Height);
                    if (xAxisSmith.m_bUserInteraction == true)
                    {
                        // The nib turns lighter while it is being dragged, or while the mouse is
                        // over it with no other cursor state. Otherwise it is darker.
                        if ((xAxisSmith.m_cursorState == AxisRoundBase.CursorState.DraggingScaleNib) || ((xAxisSmith.m_mouseOverState == AxisRoundBase.MouseOverState.ScaleNibMax) && (xAxisSmith.m_cursorState == AxisRoundBase.CursorState.None)))
                        {
                            colDiameterLineEffect = xAxisSmith.m_scaleNib.natja.CalculateGradient(ColorRD.White, 50);
                        }
                        else { colDiameterLineEffect = xAxisSmith.m_scaleNib.natja.CalculateGradient(ColorRD.Black, 50); }
                    }
                    else { colDiameterLineEffect = xAxisSmith.m_scaleNib.natja.CalculateGradient(ColorRD.Black, 50); }


                    // This size from m_scaleNibMaxRect replaces the one taken from
                    // m_scaleNibMinRect above before drawing, so the nib uses the max rectangle's
                    // position and size.
                    sizeSize = new RenderingDefinitions.SizeFloat(xAxisSmith.m_scaleNibMaxRect.Size.Width, xAxisSmith.m_scaleNibMaxRect.Size.Height);
                    m_rd.DrawRotatedRectBordered(pointOrigin, pointPosition, sizeSize, colDiameterLineEffect, colDiameterLineEffect, RenderingDefinitions.Direction.None, xAxisSmith.m_dAngleScaleNib, RenderingDefinitions.BorderType.Outer, 1f, xAxisSmith.m_scaleNib.natja, xAxisSmith.m_scaleNib.natja);
                }
            }

            // The title and unit solids collected above are drawn in a single batch.
            if (listSolidTemp.Count > 0)
            {
                m_rd.DrawRotatedStringBatch(listSolidTemp, false);
            }
        }

        /// <summary>
        /// Draws each visible line series bound to the view's axis: its line and point draw data,
        /// its title, and the highlight colour for a highlighted series. Clipping to the graph
        /// circle uses the stencil.
        /// </summary>
        private void DrawImage_ViewSmith_SeriesSmeith()
        {
            SeriesBaseRound xSeriesLastClicked = null;
            // A series as the highlighted item forces every series below to rebuild its render
            // data.
            if (m_viewSmith.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem is SeriesBaseRound) { xSeriesLastClicked = (SeriesBaseRound)m_viewSmith.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem; }
            AxisSmith xAxisSmith = this.m_viewSmith.Axis;
            if (xAxisSmith.Visible == false) { xAxisSmith.m_listRealLabels.Clear(); }


            for (int i1 = 0; i1 < m_viewSmith.m_listSmithLineSeries.Count; i1++)
            {
                if ((m_viewSmith.m_listSmithLineSeries[i1].m_bVisible == true) && (m_viewSmith.m_listSmithLineSeries[i1].m_axisSmith == xAxisSmith))
                {
                    if (m_viewSmith.m_listSmithLineSeries[i1] != null) { m_viewSmith.m_listSmithLineSeries[i1].ChangeParentChartNode(m_viewSmith); }

                    bool bFillWithLighterColour = false;
                    ColorRD lighterColour = ColorRD.Violet;
                    bool bSeriesHighlighted = m_viewSmith.m_listSmithLineSeries[i1].IsHighlighted();
                    // For a highlighted series, the line colour natja is saved in lighterColour
                    // and temporarily replaced by a blended colour. The draw data rebuilt below
                    // then carries the highlight colour.
                    if (bSeriesHighlighted == true)
                    {
                        bFillWithLighterColour = true;
                        lighterColour = m_viewSmith.m_listSmithLineSeries[i1].m_lineStyle.natja;
                        switch (m_viewSmith.m_listSmithLineSeries[i1].m_mouseHighlight)
                        {
                            case Highlight.Blink:
                                    // Blink blends toward lmtby and increments lmtcq. Simple, and
                                    // any other mode, blends 50 percent toward the simple
                                    // highlight gradient colour.
                                    lmtcq++;
                                    m_viewSmith.m_listSmithLineSeries[i1].natjj = true; 
                                    m_viewSmith.m_listSmithLineSeries[i1].m_lineStyle.natja = lighterColour.CalculateGradient(lmtby, 50.0);
                            break;
                            default: 
                            case Highlight.Simple: 
                                    m_viewSmith.m_listSmithLineSeries[i1].natjj = true; 
                                    m_viewSmith.m_listSmithLineSeries[i1].m_lineStyle.natja = lighterColour.CalculateGradient(ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient), 50.0);
                                    break;
                        }
                    }
                    else { m_viewSmith.m_listSmithLineSeries[i1].natjj = false; }
                    // The render data is rebuilt when it is dirty, when any series is the
                    // highlighted item, or when this series is highlighted. The non-short-circuit
                    // | still yields true if only the highlight holds.
                    if (true == (((m_viewSmith.m_listSmithLineSeries[i1].m_bRenderDataDirty == true) || (xSeriesLastClicked != null)) | bSeriesHighlighted))
                    {
                        m_viewSmith.m_listSmithLineSeries[i1].OnRangeChanged(0);
                    }

                    if (m_viewSmith.m_listSmithLineSeries[i1].ClipInsideGraph == true)
                    {
                        // The Smith graph circle is written into a freshly cleared stencil, so
                        // this series draws only inside the graph.
                        ElvaRo.RenderingEngine.DrawData renderSelection = ViewSmith.GetGraphCircle(xAxisSmith, true, false);
                        m_rd.ClearStencil(lmtfs, 0); 
                        m_rd.DrawDataAsStencil(renderSelection);//select the Smith base area
                    }



                    // Anti-aliasing follows each series' own line style and is turned off again
                    // after its draw data.
                    m_rd.EnableAntiAlias(m_viewSmith.m_listSmithLineSeries[i1].m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
                    if (m_viewSmith.m_listSmithLineSeries[i1].m_lineData != null)
                    {
                        m_rd.DrawWithDrawData(m_viewSmith.m_listSmithLineSeries[i1].m_lineData);
                    }
                    if (m_viewSmith.m_listSmithLineSeries[i1].m_pointsData != null)
                    {
                        m_rd.DrawWithDrawData(m_viewSmith.m_listSmithLineSeries[i1].m_pointsData);
                    }
                    m_rd.EnableAntiAlias(false);

                    if (m_viewSmith.m_listSmithLineSeries[i1].m_title.m_bVisible == true)
                    {
                        if (m_viewSmith.m_listSmithLineSeries[i1].m_title != null) { m_viewSmith.m_listSmithLineSeries[i1].m_title.ChangeParentChartNode(m_viewSmith.m_listSmithLineSeries[i1]); }
                        this.DrawSeriesTitle(xAxisSmith, m_viewSmith.m_listSmithLineSeries[i1]);
                    }

                    if (bSeriesHighlighted == true)
                    {
                        // The saved line colour is restored after drawing, so the highlight lasts
                        // only in the already built draw data.
                        m_viewSmith.m_listSmithLineSeries[i1].m_lineStyle.natja = lighterColour;
                    }
                    if (m_viewSmith.m_listSmithLineSeries[i1].ClipInsideGraph == true)
                    {
                        m_rd.DisableStencil();//return where it was
                    }
                    // A highlighted series stays dirty, so the next frame rebuilds it. Once the
                    // highlight ends, that rebuild uses the restored colour, and the flag becomes
                    // false.
                    m_viewSmith.m_listSmithLineSeries[i1].m_bRenderDataDirty = bFillWithLighterColour;
                }
            }
        }

        private void DrawImage_ViewSmith_Extra()
        {
            AxisSmith xAxisSmith = m_viewSmith.Axis;
            // The real and imaginary axis labels are drawn from their prepared lists, each when
            // the list exists.
            if (xAxisSmith.m_listRealLabels != null) { m_rd.DrawRotatedStringBatch(xAxisSmith.m_listRealLabels, false); }
            if (xAxisSmith.m_listImgLabels != null) { m_rd.DrawRotatedStringBatch(xAxisSmith.m_listImgLabels, false); }


        }
        /// <summary>
        /// To draw the Event Markers on the Chart.
        /// </summary>
        private void DrawImage_AddEventMakers()
        {
            List<SolidRD> listEventMarkerSolids = new List<SolidRD>(); //A list of the Event Markers
            PointFloat pointFill = new PointFloat(.5F, .5F);


            // Event marker positions are updated only when the axis layout is dirty.
            if (m_viewSmith.AxisLayoutDirty == true) { m_viewSmith.UpdateEventMarkers();   }


            for (int i1 = 0; i1 < m_viewSmith.m_listEventMarkers.Count; i1++)
            {
                if (m_viewSmith.m_listEventMarkers[i1] != null) { m_viewSmith.m_listEventMarkers[i1].ChangeParentChartNode(m_viewSmith); }
                if (m_viewSmith.m_listEventMarkers[i1].m_bVisible == true)
                {
                   
                    List<SolidRD> listEventMarkerSolidsTemp = new List<SolidRD>();
                    // Each visible marker fills its own temporary list, which is then appended, so
                    // all marker solids are drawn in one batch below.
                    this.DrawEventMarkers(m_viewSmith.m_listEventMarkers[i1] as SmithEventMarker, listEventMarkerSolidsTemp, pointFill);
                    listEventMarkerSolids.AddRange(listEventMarkerSolidsTemp);
                }
            }

            if (listEventMarkerSolids.Count > 0)
            {
                m_rd.DrawRotatedStringBatch(listEventMarkerSolids, false);
            }
        }

        /// <summary>
        /// Draws one marker's shape at its drawing position plus offset and stores the resulting
        /// symbol position, truncated to whole pixels.
        /// </summary>
        private void DrawEventMarkers(SmithEventMarker xRoundEventMarker, List<SolidRD> listSolidRet, PointFloat pointFill)
        {
            if (xRoundEventMarker.m_bIsDisposed == true) { return; }
            PointFloat pointTitle = (xRoundEventMarker.m_DrawingPosition + xRoundEventMarker.m_offset.IntPointToRenderPoint()).PointRDToPoint();
            if (xRoundEventMarker.ClipInsideGraph == true)
            {
                // The position is converted with CoordsToUCValue, and the marker is skipped when
                // the squared sum of the result exceeds 1. For example, (0.8, 0.7) gives 0.64 +
                // 0.49 = 1.13, so it is not drawn.
                if (ViewSmith.CoordsToUCValue(pointTitle, false).ToPF().SqSum() > 1)
                {
                    return;
                }
            }


            // Shape solids go into listSolidRet, which the caller draws in a batch.
            this.RenderMarkerShape<PointShapeStyle>(pointTitle.X, pointTitle.Y, xRoundEventMarker, 0, ref listSolidRet, false, true, null);
            xRoundEventMarker.m_iSymbolX = (int)xRoundEventMarker.m_valueRect.X;
            xRoundEventMarker.m_iSymbolY = (int)xRoundEventMarker.m_valueRect.Y;
        }


        /// <summary>
        /// To draw the annotations on the chart.
        /// </summary>
        private void DrawImage_ViewSmith_Annotations()
        {
            if (m_viewSmith.m_listAnnotations == null) { return; }
            List<SolidRD> listAnnotationsSolid = new List<SolidRD>();

            for (int i1 = 0; i1 < m_viewSmith.m_listAnnotations.Count; i1++)
            {
                if (m_viewSmith.m_listAnnotations[i1] != null) { m_viewSmith.m_listAnnotations[i1].ChangeParentChartNode(m_viewSmith); }
                AnnotationBase xAnnotation = m_viewSmith.m_listAnnotations[i1] as AnnotationBase;
                if (xAnnotation != null)
                {
                    if (xAnnotation.m_bVisible == true)
                    {
                        // Only annotations whose m_firstAxis is set are drawn.
                        if (((AnnotationSmith)xAnnotation).m_firstAxis != null)
                        {
                            DrawAnnotation(xAnnotation, ref listAnnotationsSolid);
                        }
                    }
                }
            }
            // The batch is drawn even when the list is empty.
            m_rd.DrawRotatedStringBatch(listAnnotationsSolid, false);
        }


	}
}
