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
namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode
    {
        /// <summary>
        /// Fills the circular graph area of a round view.
        /// </summary>
        private void DrawImage_ViewRound_FillGraph(ViewRoundBase viewRound)
        {
            if ((viewRound.m_fillGraph == null) || (viewRound.m_fillGraph.m_enumStyle == GradientFillStyle.None)) { return; }

            PointFloat pointCenter = viewRound.PointCenter;
            float fDiameter = viewRound.Diameter;
            PointFloat[] pointsView = new PointFloat[] { new PointFloat(0f, 0f), new PointFloat(lmtct, 0f), new PointFloat(lmtct, lmtcs), new PointFloat(0f, lmtcs) };
            // The view polygon runs from (0,0) to (lmtct, lmtcs). The stencil circle is pushed
            // only when the graph circle extends past it.
            bool bExceedsView = !MathRoutines.IsCircleInsidePolygon(pointsView, pointCenter, fDiameter / 2f);
            if (bExceedsView == true)
            {
                PushStencilCircle(new PointFloat(pointCenter.X, pointCenter.Y), fDiameter / 2f, 0d, Math.PI * 2.0);
            }
            RectangleRD rectangleGraph = new RectangleRD(pointCenter.X - fDiameter / 2f, pointCenter.Y - fDiameter / 2f, fDiameter, fDiameter);
            FillRectangle(rectangleGraph, viewRound.m_fillGraph, false, viewRound.GraphFillImage, false, false);
            // The pop is guarded by the same flag as the push, so the stencil stack stays
            // balanced.
            if (bExceedsView == true)
            {
                m_rd.PopStencil();
            }
        }

        /// <summary>
        /// Creates the text solid of an axis title placed along the axis at the given angle.
        /// </summary>
        private SolidRD CreateAxisTitleSolid(ViewRoundBase viewRound, AxisRoundBase axis, RoundAxisTitle title, PointFloat pointCenter, double dDiameter, double dAngleRad, double dInsidePercentage, ref List<SolidRD> listSolids)
        {
            AlignmentRD alignmentHorizontal = AlignmentRD.Center;
            AlignmentRD alignmentVertical = AlignmentRD.Center;
            float fX = pointCenter.X;
            float fY = pointCenter.Y;
            switch (title.m_enumVertAlign)
            {
                case AlignmentVertical.Top: fY -= title.m_iDistanceFromAxis; break;
                case AlignmentVertical.Bottom: fY += title.m_iDistanceFromAxis; break;
                default: break;
            }

            // This is a percentage of the radius, because diameter / 200 is one percent of the
            // radius. Diameter 400 with 10 gives 20 pixels. The cast truncates toward zero.
            int iInside = (int)(dInsidePercentage * dDiameter / 200d);
            int iRadiusLeft = (int)(dDiameter / 2d - iInside);
            // The percentage applies only to the radius left after the inside part, and the
            // integer division truncates. Radius left 180 at 50 percent gives 90, and the pixel
            // offset is added after that.
            int iRadialOffset = title.m_iRadialOffsetPercentage * iRadiusLeft / 100 + title.m_iRadialOffsetPixels;
            // The text is first placed on the positive X side of the center, then rotated around
            // the center by the axis angle.
            fX += iInside + iRadialOffset;

            double dAngle = dAngleRad;
            PointFloat pointRotated = new PointFloat(fX, fY);
            AxisRoundBase.RotatePoint(pointCenter, ref pointRotated, dAngle);
            dAngle = MathRoutines.RadiansAsDegrees(dAngle);
            if (axis.m_bReversed == true) { dAngle -= title.m_dAngle; }
            else { dAngle += title.m_dAngle; }
            // Adding 1800 (five full turns) keeps the sum non-negative for angles down to -1800
            // degrees, because the C# remainder takes the sign of the dividend. For example, -30
            // becomes 1770 % 360 = 330.
            dAngle = (dAngle + 1800d) % 360d;
            // Angles strictly between 90 and 270 would draw the text upside down, so they are
            // turned by half a circle. For example, 200 becomes 20 and 100 becomes 280.
            if ((dAngle > 90d) && (dAngle < 270d))
            {
                dAngle = (dAngle + 180d) % 360d;
            }

            // The rotated point is cut to whole pixels before the text is placed.
            fX = (int)pointRotated.X;
            fY = (int)pointRotated.Y;
            PointFloat pointText = new PointFloat(fX, fY);
            // A custom position replaces only the point. The angle computed above still applies.
            if (title.m_bCustomPosition == true)
            {
                pointText = axis.GetCustomTitlePosition(title);
            }

            SolidRD solidTitle = new SolidRD(title, title, title.m_strTitleText, pointText, title.m_font, title.m_color, alignmentVertical, alignmentHorizontal, dAngle, ref title.RectanglePosition, false);
            // The highlight colour applies only while the mouse state refers to this exact title
            // object and highlighting is enabled for it.
            if ((viewRound.m_mouseStateInformation.m_xSeriesData == (object)title) && (title.m_mouseHighlight != Highlight.None))
            {
                solidTitle.m_colorHighlight = GetHighlightedColor(title);
            }
            // Shadows go into the list before the title, so the title draws on top of them.
            listSolids.AddRange(title.m_shadow.CreateShadowSolids(solidTitle));
            listSolids.Add(solidTitle);
            return solidTitle;
        }

        /// <summary>
        /// Draws the title of a round series.
        /// </summary>
        private void DrawSeriesTitle(AxisRoundBase axis, RoundItemBase item)
        {
            PointFloat pointItem = item.TitlePoint;
            // Position with NaN coordinates
            if (item.TitlePoint != item.TitlePoint) { return; }

            RoundSeriesTitle title = item.m_title;
            ViewRoundBase viewRound = axis.m_ViewBase;
            List<SolidRD> listSolids = new List<SolidRD>();
            // An empty rectangle means the text has not been measured yet. The measurement is
            // cached, so later frames skip lmtgt.
            if (title.RectanglePosition == RectangleRD.Empty)
            {
                title.RectanglePosition = lmtgt(title.m_strTitleText, title.m_font);
            }

            PointFloat pointText = new PointFloat(pointItem.X + title.m_pointOffset.m_iX, pointItem.Y + title.m_pointOffset.m_iY);
            AlignmentRD alignmentVertical = AlignmentRD.Center;
            AlignmentRD alignmentHorizontal = AlignmentRD.Center;
            if (title.m_bCustomPosition == true)
            {
                pointText = axis.GetCustomTitlePosition(title);
            }

            SolidRD solidTitle = new SolidRD(title, title, title.m_strTitleText, pointText, title.m_font, title.m_color, alignmentVertical, alignmentHorizontal, title.m_dAngle, ref title.RectanglePosition, false);
            if ((viewRound.m_mouseStateInformation.m_xSeriesData == (object)title) && (title.m_mouseHighlight != Highlight.None))
            {
                solidTitle.m_colorHighlight = GetHighlightedColor(title);
            }
            // Shadow solids are added before the title solid, so they render beneath it.
            listSolids.AddRange(title.m_shadow.CreateShadowSolids(solidTitle));
            listSolids.Add(solidTitle);

            PointFloat pointTextCenter = GetTextCenter(solidTitle, lmtgt);
            // The background rectangle is centered on the rendered text center using the cached
            // size. RenderPosition keeps it truncated to whole pixels.
            RectangleRD rectanglePosition = new RectangleRD(pointTextCenter.X - title.RectanglePosition.Width / 2f, pointTextCenter.Y - title.RectanglePosition.Height / 2f, title.RectanglePosition.Width, title.RectanglePosition.Height);
            title.RenderPosition = new RectangleRD((int)rectanglePosition.Left, (int)rectanglePosition.Top, (int)rectanglePosition.Width, (int)rectanglePosition.Height);
            // The background is drawn before the text solids below, so the text stays on top of
            // it.
            this.DrawRectangle(rectanglePosition, new PointFloat(.5F, .5F), title.m_fill, false, RectangleRD.Empty, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.m_colorOuter, title.m_border.m_colorInner, false, false);
            viewRound.GraphicsSolidSeriesTitles.AddRange(listSolids);
            m_rd.DrawGraphicsSolids(listSolids, false);
        }

        /// <summary>
        /// Adds the solids of an annotation.
        /// </summary>
        private void DrawAnnotation(AnnotationBase annotation, ref List<SolidRD> listSolids)
        {
            if (annotation.m_bVisible == false) { return; }
            // Position is recomputed only when the first update flag is set.
            if (annotation.m_arrayUpdateFlags[0] == true)
            {
                annotation.UpdatePosition(-1d, -1d, 0);
            }
            // The clipping region is reset before the annotation solids are built.
            m_rd.SetClippingRegion(RectangleRD.Empty);
            CreateAnnotationSolids(annotation, listSolids);
        }

        /// <summary>
        /// Draws one frame of the Smith view. The order matters: legend and titles are measured
        /// before the margins are set, the margins come before diameter and fill, the series are
        /// drawn between the two axis-line passes, and the legend and data cursor are drawn last.
        /// </summary>
        private void DrawViewSmith()
        {
            // Layers are cleared before the null check, so a frame without a view still ends up
            // cleared.
            m_rd.ClearAllLayers();
            if (m_viewSmith == null) { return; }

            m_viewSmith.UpdateAxisPositionBase(this);
           
            m_viewSmith.SetCalculateLevel1();
            // The second calculation level is needed only when the grid type includes the
            // perimeter axis cursor.
            if(m_viewSmith.m_smithGridType.HasFlag(SmithGridType.PerimeterAxisCursor))
            {
                m_viewSmith.SetCalculateLevel2();
            }

           // Measurement mode is on only for an anti-alias level above 1. It is switched off again
           // after the try block, so a failed draw cannot leave it on.
           m_rd.SetState_MeasurementMode(m_renderOptions.m_uiAntiAliasLevel > 1);
            if (m_viewSmith.DoNotPaintWholeIamge())
            {
                m_viewSmith.GetCalculateToNotToPaintWholeIamge();
            }

            try
            {
                if (lmtge == true)
                {
                    RectangleRD r = new RectangleRD(0, 0, m_viewSmith.m_pointSize.X, m_viewSmith.m_pointSize.Y);
                    m_rd.SetClippingRegion(r);
                }
                // The legend is first drawn in the measurement mode of the view, so its size is
                // known before the title margins are set.
                int measurementModeView = CheckLegendModeViewSamelevel();
                DrawLegendBox(m_viewSmith.m_legendBox, m_viewSmith, measurementModeView, 0, false);

                m_viewSmith.SetMarginTitles(m_title, m_viewSmith.m_legendBox, ref lmtkp, ref lmtkq, ref lmtkr, ref lmtks);
                this.m_legendBoxLayoutCalculator.CreateData(this, m_viewSmith.m_legendBox, measurementModeView);


                this.DrawTitles();

                    // Margins are applied only after the legend and titles have set them.
                    m_rd.SetMargins(m_viewSmith.m_iMarginLeft, m_viewSmith.m_iMarginTop, m_viewSmith.m_iMarginRight, m_viewSmith.m_iMarginBottom);


                this.DrawViewSmith_CalculateDiameterAngle();

                // The clipping area is saved here and restored after the drawing steps, which may
                // change it.
                RectangleRD rectangle = m_viewSmith.GetSmithClippingArea();
                this.DrawImage_ViewRound_FillGraph(m_viewSmith);
                // The axis-line method is called both before and after the series. It draws only
                // on the pass that matches the grid visibility order.
                this.DrawImage_ViewSmith_AxisLine(true);

                this.DrawImage_ViewSmith_SeriesSmeith();

                this.DrawImage_ViewSmith_Extra();
                this.DrawImage_ViewSmith_AxisLine(false);
                this.DrawImage_AddInsideClippingNoPerSeriesOrder(m_viewSmith);
                this.DrawImage_ViewSmith_CalculateScale();
                this.DrawImage_AddEventMakers();


                m_viewSmith.SetSmithClippingArea( rectangle);
                m_viewSmith.DrawBitmapLayers(m_rd, false);
                this.DrawImage_ViewSmith_Annotations();


                // This second legend call draws the legend on top of the finished graph.
                this.DrawLegendBox(m_viewSmith.m_legendBox, m_viewSmith, 0, false);
                if ((m_rd != null) && (m_rd.IsIntializedOK() == true))
                {
                    if ((m_viewSmith != null) && (m_viewSmith.m_dataCursor != null))
                    {
                        if ((m_viewSmith.m_dataCursor.m_bVisible == true) && (lmtjb == true))
                        {
                            PointFloat pointMouseMove = new PointFloat((float)lmtfd.X, (float)lmtfd.Y);
                            m_viewSmith.m_dataCursor.UpdateAxisPositionBase(m_viewSmith);
                            this.DrawDataCursor(m_viewSmith.m_dataCursor, pointMouseMove, false);
                        }
                    }
                }
                m_viewSmith.CalculateScalesOutside();
            }
            catch (Exception x)
            {
                this.CreateMessage(MessageSeverity.Warning, MessageType.DrawingOfImageFailed, this, x.ToString(), x.StackTrace, false, x);
            }
            // These steps run even after a failure, so the view is always marked as calculated and
            // finished.
            m_rd.SetState_MeasurementMode(false);
            m_viewSmith.SetChartCalculated();
            this.FinishViewDrawing(m_viewSmith);
        }

        private void DrawViewSmith_CalculateDiameterAngle()
        {
            lmtju = m_viewSmith.DiameterAngle;
        }

        /// <summary>
        /// Draws the grid and axis lines on one of the two passes around the series.
        /// </summary>
        private void DrawImage_ViewSmith_AxisLine(bool bDrawBeforeSeries)
        {
            AxisSmith xAxisSmith = this.m_viewSmith.Axis;
            if (xAxisSmith.m_bVisible == false) { return; }

            // This is true only on the pass that matches the grid order. Behind-series grids draw
            // on the before-series pass, and all others draw on the after-series pass.
            bool bageo = (bDrawBeforeSeries == (xAxisSmith.GridVisibilityOrder == GridVisibilityOrder.BehindSeries));
            // The cached calculation runs before the pass check, so it is refreshed on the first
            // call even when drawing happens on the second.
            if (xAxisSmith.m_bClearCalculation == true) { xAxisSmith.CalculateVariablesBeforeDrawing(); }
            if (bageo == false) { return; }



            // Anti-aliasing of the grid follows the axis setting, not the render options.
            m_rd.SetState_MeasurementMode(xAxisSmith.m_bAntialiasing);

            if (xAxisSmith.SolidsRed != null) { for (int i = 0; i < xAxisSmith.SolidsRed.Count; i++) { m_rd.DrawGraphicsSolid(xAxisSmith.SolidsRed[i]); } }
            if (xAxisSmith.SolidsIm != null) { for (int i = 0; i < xAxisSmith.SolidsIm.Count; i++) { m_rd.DrawGraphicsSolid(xAxisSmith.SolidsIm[i]); } }

            m_rd.DrawGraphicsSolid(xAxisSmith.GraphicsAxisDiamX); 
            m_rd.DrawGraphicsSolid(xAxisSmith.GraphicsAxisDiamY);

            if (xAxisSmith.GraphicsAxisDiamYVisible != null) { m_rd.DrawGraphicsSolid(xAxisSmith.GraphicsAxisDiamYVisible); }
            
            // Angular grid solids are drawn only when the angular grid options exist and are
            // visible.
            if ((xAxisSmith.m_gridOptionsAngular != null) && (xAxisSmith.m_gridOptionsAngular.m_bVisible))
            {
                if (xAxisSmith.Solids3 != null) { m_rd.DrawGraphicsSolid(xAxisSmith.Solids3); }
            }


            if (xAxisSmith.GraphicsAxisDiamZMinMax != null) { m_rd.DrawGraphicsSolid(xAxisSmith.GraphicsAxisDiamZMinMax); }
            if (xAxisSmith.SolidsGridLabels != null) { m_rd.DrawGraphicsSolids(xAxisSmith.SolidsGridLabels, false); }
        }

        /// <summary>
        /// Draws the axis title, units, diameter line and scale nib. The title and units solids are
        /// drawn last, so they sit on top of the diameter line.
        /// </summary>
        private void DrawImage_ViewSmith_CalculateScale()
        {
            ViewSmith xViewSmith = m_viewSmith;
            AxisSmith xAxisSmith = xViewSmith.Axis;
            if (xAxisSmith == null) { return; }
            // When the axis is hidden, its shape buffer is emptied, so stale shapes are not drawn
            // by the Extra step.
            if (xAxisSmith.Visible == false)
            {
                xAxisSmith.AxisShapesBuffer.Clear();
                return;
            }

            PointFloat pointCenter = xViewSmith.PointCenter;
            double dDiameter = xViewSmith.Diameter;
            // With an axis angle of 0, the title and units are placed on the positive X side of
            // the center, and their draw angle is just their own angle.
            double dAngleAxis = 0;

            if (xAxisSmith != null) { xAxisSmith.UpdateAxisPositionBase(xViewSmith); }
            xViewSmith.GraphicsSolidAxisTitles.Clear();



            // One list collects the solids of both the title and the units. It is drawn once at
            // the end.
            List<SolidRD> listSolidTemp = new List<SolidRD>();

            // ============== Axis Title ============================================
            if ((xAxisSmith.m_title != null) && (xAxisSmith.m_title.m_bVisible == true))
            {

                if (xAxisSmith.m_title.RectanglePosition == RectangleRD.Empty) { xAxisSmith.m_title.RectanglePosition = lmtgt(xAxisSmith.m_title.m_strTitleText, xAxisSmith.m_title.m_font); }
                SolidRD solidSeriesTitle = this.CreateAxisTitleSolid(xViewSmith, xAxisSmith, xAxisSmith.m_title, pointCenter, dDiameter, dAngleAxis, 0, ref listSolidTemp);
                xViewSmith.GraphicsSolidAxisTitles.AddRange(listSolidTemp);

                PointFloat pointTextCenter = GetTextCenter(solidSeriesTitle, lmtgt);
                RectangleRD rectanglePosition = new RectangleRD(pointTextCenter.X - (xAxisSmith.m_title.RectanglePosition.Width / 2f), pointTextCenter.Y - (xAxisSmith.m_title.RectanglePosition.Height / 2f), xAxisSmith.m_title.RectanglePosition.Width, xAxisSmith.m_title.RectanglePosition.Height);
                xAxisSmith.m_title.RenderPosition = new RectangleRD((int)rectanglePosition.Left, (int)rectanglePosition.Top, (int)rectanglePosition.Width, (int)rectanglePosition.Height);
                double dDrawAngle = xAxisSmith.m_title.m_dAngle;
                dDrawAngle += MathRoutines.RadiansAsDegrees(dAngleAxis);
                this.DrawRectangle(rectanglePosition, new PointFloat(.5F, .5F), xAxisSmith.m_title.m_fill, false, RectangleRD.Empty, dDrawAngle, xAxisSmith.m_title.m_border.m_style, (float)xAxisSmith.m_title.m_border.m_dWidth, xAxisSmith.m_title.m_border.m_colorOuter, xAxisSmith.m_title.m_border.m_colorInner, false, false);
                xAxisSmith.m_title.m_dDrawAngle = dDrawAngle;
            }
            // ============== Axis Units ============================================
            if ((xAxisSmith.m_units != null) && (xAxisSmith.m_units.m_bVisible == true))
            {
                if (xAxisSmith.m_units.RectanglePosition == RectangleRD.Empty) { xAxisSmith.m_units.RectanglePosition = lmtgt(xAxisSmith.m_units.m_strTitleText, xAxisSmith.m_units.m_font); }

                SolidRD solidSeriesTitle = this.CreateAxisTitleSolid(xViewSmith, xAxisSmith, xAxisSmith.m_units, pointCenter, dDiameter, dAngleAxis, 0, ref listSolidTemp);
                xViewSmith.GraphicsSolidAxisTitles.AddRange(listSolidTemp);

                PointFloat pointTextCenter = GetTextCenter(solidSeriesTitle, lmtgt);
                RectangleRD rectanglePosition = new RectangleRD(pointTextCenter.X - (xAxisSmith.m_units.RectanglePosition.Width / 2f), pointTextCenter.Y - (xAxisSmith.m_units.RectanglePosition.Height / 2f), xAxisSmith.m_units.RectanglePosition.Width, xAxisSmith.m_units.RectanglePosition.Height);
                xAxisSmith.m_units.RenderPosition = new RectangleRD((int)rectanglePosition.Left, (int)rectanglePosition.Top, (int)rectanglePosition.Width, (int)rectanglePosition.Height);
                double dDrawAngle = xAxisSmith.m_units.m_dAngle + MathRoutines.RadiansAsDegrees(dAngleAxis);
                this.DrawRectangle(rectanglePosition, new PointFloat(.5F, .5F), xAxisSmith.m_units.m_fill, false, RectangleRD.Empty, dDrawAngle, xAxisSmith.m_units.m_border.m_style, (float)xAxisSmith.m_units.m_border.m_dWidth, xAxisSmith.m_units.m_border.m_colorOuter, xAxisSmith.m_units.m_border.m_colorInner, false, false);
                xAxisSmith.m_units.m_dDrawAngle = dDrawAngle;
            }


            // Axis shapes are recalculated only after the reversed or angle property has changed.
            if ((xAxisSmith.m_bWasPropertyReversedChanged_FillOnlyTrue == true) || (xAxisSmith.m_bWasPropertyAngleChanged == true))
            {
                xAxisSmith.CalculateAxisShapes();
            }

            m_rd.SetState_MeasurementMode(xAxisSmith.m_bAntialiasing);

            if (xAxisSmith.m_bDiamAxisLineVisible == true)
            {
                if (xAxisSmith.GraphicsDiameterLine != null)
                {
                    m_rd.DrawGraphicsSolid(xAxisSmith.GraphicsDiameterLine);
                }
                PointFloat pointOrigin = new PointFloat(.5F, .5F);
                PointFloat pointPosition = new PointFloat(xAxisSmith.RectanglePosition.X, xAxisSmith.RectanglePosition.Y);
                SizeFloat sizeSize = new SizeFloat(xAxisSmith.RectanglePosition.Width, xAxisSmith.RectanglePosition.Height);

                ColorRD colDiameterLineEffect = xAxisSmith.DiameterLineColor;
                // The diameter line is highlighted when it is selected, or when it is hovered with
                // nothing selected and mouse scaling is allowed. In every other case it is
                // darkened 50 toward black.
                if ((xAxisSmith.m_bUserInteraction == true) && (xAxisSmith.m_mouseHighlight != Highlight.None)
                    && ((xAxisSmith.m_selectionType == AxisRoundBase.AxisSelection.DiameterLine) || ((xAxisSmith.m_mouseOverState == AxisRoundBase.AxisMouseOver.DiameterLine) && (xAxisSmith.m_selectionType == AxisRoundBase.AxisSelection.None) && (xAxisSmith.m_bAllowMouseScaling == true))))
                {
                    switch (xAxisSmith.m_mouseHighlight)
                    {
                        case Highlight.Simple: colDiameterLineEffect = xAxisSmith.DiameterLineColor.LightenColor(ColorRD.White, 50); break;
                        case Highlight.Blink: this.lmtcq++; colDiameterLineEffect = xAxisSmith.DiameterLineColor.LightenColor(lmtby, 50); break;
                        default: break;
                    }
                }
                else
                {
                    colDiameterLineEffect = xAxisSmith.DiameterLineColor.LightenColor(ColorRD.Black, 50);
                }
                m_rd.DrawRectangle(pointOrigin, pointPosition, sizeSize, colDiameterLineEffect, colDiameterLineEffect, BordersRD.None, xAxisSmith.AmplitudeAxisRenderedAngle, CapStyle.NotRounded, 0, xAxisSmith.DiameterLineColor, xAxisSmith.DiameterLineColor);

                // The scale nib exists only when mouse scaling is allowed.
                if (xAxisSmith.m_bAllowMouseScaling == true)
                {
                    pointPosition = new PointFloat(xAxisSmith.RectanglePositionForButtonScale.Left, xAxisSmith.RectanglePositionForButtonScale.Top);
                    pointOrigin = new PointFloat(.5F, .5F);
                    sizeSize = new SizeFloat(xAxisSmith.RectangleScaleNib.Size.Width, xAxisSmith.RectangleScaleNib.Size.Height);
                    if (xAxisSmith.m_bUserInteraction == true)
                    {
                        // The nib is lightened while it is selected or hovered with nothing
                        // selected. Otherwise it is darkened.
                        if ((xAxisSmith.m_selectionType == AxisRoundBase.AxisSelection.ScaleNib) || ((xAxisSmith.m_mouseOverState == AxisRoundBase.AxisMouseOver.ScaleNib) && (xAxisSmith.m_selectionType == AxisRoundBase.AxisSelection.None)))
                        {
                            colDiameterLineEffect = xAxisSmith.m_scaleNib.FillStyle.LightenColor(ColorRD.White, 50);
                        }
                        else { colDiameterLineEffect = xAxisSmith.m_scaleNib.FillStyle.LightenColor(ColorRD.Black, 50); }
                    }
                    else { colDiameterLineEffect = xAxisSmith.m_scaleNib.FillStyle.LightenColor(ColorRD.Black, 50); }


                    sizeSize = new SizeFloat(xAxisSmith.RectanglePositionForButtonScale.Size.Width, xAxisSmith.RectanglePositionForButtonScale.Size.Height);
                    m_rd.DrawRectangle(pointOrigin, pointPosition, sizeSize, colDiameterLineEffect, colDiameterLineEffect, BordersRD.None, xAxisSmith.m_dAngleScaleNib, CapStyle.NotRounded, 1f, xAxisSmith.m_scaleNib.FillStyle, xAxisSmith.m_scaleNib.FillStyle);
                }
            }

            if (listSolidTemp.Count > 0)
            {
                m_rd.DrawGraphicsSolids(listSolidTemp, false);
            }
        }

        /// <summary>
        /// Draws the visible Smith line series connected to the view axis, with highlighting,
        /// optional clipping and series titles.
        /// </summary>
        private void DrawImage_ViewSmith_SeriesSmeith()
        {
            SeriesBaseRound xSeriesLastClicked = null;
            // The last clicked series is set only when the mouse state holds a round series.
            if (m_viewSmith.m_mouseStateInformation.m_xSeriesData is SeriesBaseRound) { xSeriesLastClicked = (SeriesBaseRound)m_viewSmith.m_mouseStateInformation.m_xSeriesData; }
            AxisSmith xAxisSmith = this.m_viewSmith.Axis;
            if (xAxisSmith.Visible == false) { xAxisSmith.AxisShapesBuffer.Clear(); }


            for (int i1 = 0; i1 < m_viewSmith.m_listSmithLineSeries.Count; i1++)
            {
                // Only visible series attached to this axis are drawn.
                if ((m_viewSmith.m_listSmithLineSeries[i1].m_bVisible == true) && (m_viewSmith.m_listSmithLineSeries[i1].AxisConnected == xAxisSmith))
                {
                    if (m_viewSmith.m_listSmithLineSeries[i1] != null) { m_viewSmith.m_listSmithLineSeries[i1].UpdateAxisPositionBase(m_viewSmith); }

                    bool bFillWithLighterColour = false;
                    ColorRD lighterColour = ColorRD.Violet;
                    bool bSeriesHighlighted = m_viewSmith.m_listSmithLineSeries[i1].IsHighlighted();
                    // The highlight changes the line colour only for this draw. The original
                    // colour is restored after the series is drawn.
                    if (bSeriesHighlighted == true)
                    {
                        bFillWithLighterColour = true;
                        lighterColour = m_viewSmith.m_listSmithLineSeries[i1].m_lineStyle.natja;
                        switch (m_viewSmith.m_listSmithLineSeries[i1].m_mouseHighlight)
                        {
                            case Highlight.Blink:
                                    lmtcq++;
                                    m_viewSmith.m_listSmithLineSeries[i1].m_bIsHighlighting = true; 
                                    m_viewSmith.m_listSmithLineSeries[i1].m_lineStyle.natja = lighterColour.LightenColor(lmtby, 50.0);
                            break;
                            // Any highlight mode other than Blink is handled like Simple.
                            default: 
                            case Highlight.Simple: 
                                    m_viewSmith.m_listSmithLineSeries[i1].m_bIsHighlighting = true; 
                                    m_viewSmith.m_listSmithLineSeries[i1].m_lineStyle.natja = lighterColour.LightenColor(DefaultColors.SimpleHighlightGradient.GradientLerpGetFirst(), 50.0);
                                    break;
                        }
                    }
                    else { m_viewSmith.m_listSmithLineSeries[i1].m_bIsHighlighting = false; }
                    // Line data is rebuilt when the series was highlighted last frame, when any
                    // series is clicked, or when it is highlighted now. This lets the colour
                    // change reach the line solids both when highlighting starts and when it ends.
                    if (true == (((m_viewSmith.m_listSmithLineSeries[i1].m_bIsHighlighted == true) || (xSeriesLastClicked != null)) | bSeriesHighlighted))
                    {
                        m_viewSmith.m_listSmithLineSeries[i1].UpdateLineData(0);
                    }

                    // The stencil push here and the pop below are both guarded by ClipInsideGraph,
                    // so they stay paired only if that value does not change while the series is
                    // drawn.
                    if (m_viewSmith.m_listSmithLineSeries[i1].ClipInsideGraph == true)
                    {
                        GraphicsRD renderSelection = ViewSmith.GenerateClippingArea(xAxisSmith, true, false);
                        m_rd.SetStencil(lmtfs, 0); 
                        m_rd.PushStencil(renderSelection);//select the Smith base area
                    }



                    // Anti-aliasing follows the line style of each series and is switched off
                    // after its lines are drawn.
                    m_rd.SetState_MeasurementMode(m_viewSmith.m_listSmithLineSeries[i1].m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);
                    if (m_viewSmith.m_listSmithLineSeries[i1].LinePointsList != null)
                    {
                        m_rd.DrawGraphicsSolid(m_viewSmith.m_listSmithLineSeries[i1].LinePointsList);
                    }
                    if (m_viewSmith.m_listSmithLineSeries[i1].LinePointsListForAngularJumps != null)
                    {
                        m_rd.DrawGraphicsSolid(m_viewSmith.m_listSmithLineSeries[i1].LinePointsListForAngularJumps);
                    }
                    m_rd.SetState_MeasurementMode(false);

                    if (m_viewSmith.m_listSmithLineSeries[i1].m_title.m_bVisible == true)
                    {
                        if (m_viewSmith.m_listSmithLineSeries[i1].m_title != null) { m_viewSmith.m_listSmithLineSeries[i1].m_title.UpdateAxisPositionBase(m_viewSmith.m_listSmithLineSeries[i1]); }
                        this.DrawSeriesTitle(xAxisSmith, m_viewSmith.m_listSmithLineSeries[i1]);
                    }

                    // This restores the colour saved before highlighting, so the lightening does
                    // not build up from frame to frame.
                    if (bSeriesHighlighted == true)
                    {
                        m_viewSmith.m_listSmithLineSeries[i1].m_lineStyle.natja = lighterColour;
                    }
                    if (m_viewSmith.m_listSmithLineSeries[i1].ClipInsideGraph == true)
                    {
                        m_rd.PopStencil();//return where it was
                    }
                    // This stores the highlight state of this frame for the rebuild check in the
                    // next frame.
                    m_viewSmith.m_listSmithLineSeries[i1].m_bIsHighlighted = bFillWithLighterColour;
                }
            }
        }

        /// <summary>
        /// Draws the buffered axis shapes and tick markers. A hidden axis has already emptied its
        /// shape buffer.
        /// </summary>
        private void DrawImage_ViewSmith_Extra()
        {
            AxisSmith xAxisSmith = m_viewSmith.Axis;
            if (xAxisSmith.AxisShapesBuffer != null) { m_rd.DrawGraphicsSolids(xAxisSmith.AxisShapesBuffer, false); }
            if (xAxisSmith.SolidsOfTickMarkers != null) { m_rd.DrawGraphicsSolids(xAxisSmith.SolidsOfTickMarkers, false); }


        }
        /// <summary>
        /// To draw the Event Markers on the Chart.
        /// </summary>
        private void DrawImage_AddEventMakers()
        {
            List<SolidRD> listEventMarkerSolids = new List<SolidRD>(); //A list of the Event Markers
            PointFloat pointFill = new PointFloat(.5F, .5F);


            // The series point list is rebuilt before the markers are positioned.
            if (m_viewSmith.PointListNeedsUpdate == true) { m_viewSmith.CreateSeriesPointList();   }


            for (int i1 = 0; i1 < m_viewSmith.m_listEventMarkers.Count; i1++)
            {
                // Positions are updated for every marker, including hidden ones.
                if (m_viewSmith.m_listEventMarkers[i1] != null) { m_viewSmith.m_listEventMarkers[i1].UpdateAxisPositionBase(m_viewSmith); }
                if (m_viewSmith.m_listEventMarkers[i1].m_bVisible == true)
                {
                   
                    List<SolidRD> listEventMarkerSolidsTemp = new List<SolidRD>();
                    this.DrawEventMarkers(m_viewSmith.m_listEventMarkers[i1] as SmithEventMarker, listEventMarkerSolidsTemp, pointFill);
                    listEventMarkerSolids.AddRange(listEventMarkerSolidsTemp);
                }
            }

            if (listEventMarkerSolids.Count > 0)
            {
                m_rd.DrawGraphicsSolids(listEventMarkerSolids, false);
            }
        }

        /// <summary>
        /// Adds the shape solids of one Smith event marker and records its collider position.
        /// </summary>
        private void DrawEventMarkers(SmithEventMarker xRoundEventMarker, List<SolidRD> listSolidRet, PointFloat pointFill)
        {
            // Foreign events produce no shape here.
            if (xRoundEventMarker.m_bForeignEvent == true) { return; }
            PointFloat pointTitle = xRoundEventMarker.m_pointEventMarker + xRoundEventMarker.m_offset.ToPointFloat();
            if (xRoundEventMarker.ClipInsideGraph == true)
            {
                if (ViewSmith.GenerateClippingArea(pointTitle, false).Calculus_Intersect().Area() > 1)
                {
                    return;
                }
            }


            this.CreateTheFinalShape<PointShapeStyle>(pointTitle.X, pointTitle.Y, xRoundEventMarker, 0, ref listSolidRet, false, true, null);
            // The collider uses the fill center set by CreateTheFinalShape, so it must be read
            // after that call. It is truncated to whole pixels.
            xRoundEventMarker.m_iEventMarkerColliderX = (int)xRoundEventMarker.m_pointFillCenter.X;
            xRoundEventMarker.m_iEventMarkerColliderY = (int)xRoundEventMarker.m_pointFillCenter.Y;
        }


        /// <summary>
        /// To draw the annotations on the chart.
        /// </summary>
        private void DrawImage_ViewSmith_Annotations()
        {
            // A missing list draws nothing.
            if (m_viewSmith.m_listAnnotations == null) { return; }
            List<SolidRD> listAnnotationsSolid = new List<SolidRD>();

            for (int i1 = 0; i1 < m_viewSmith.m_listAnnotations.Count; i1++)
            {
                if (m_viewSmith.m_listAnnotations[i1] != null) { m_viewSmith.m_listAnnotations[i1].UpdateAxisPositionBase(m_viewSmith); }
                AnnotationBase xAnnotation = m_viewSmith.m_listAnnotations[i1] as AnnotationBase;
                if (xAnnotation != null)
                {
                    if (xAnnotation.m_bVisible == true)
                    {
                        // Only annotations attached to an axis are drawn.
                        if (xAnnotation.AxisConnected != null)
                        {
                            DrawAnnotation(xAnnotation, ref listAnnotationsSolid);
                        }
                    }
                }
            }
            // All annotation solids are drawn in one batch after all of them have been built.
            m_rd.DrawGraphicsSolids(listAnnotationsSolid, false);
        }


	}
}
