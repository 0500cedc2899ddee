/*
 * Draws the polar view of the chart and builds the individual pie legend entries. DrawPie runs one
 * frame in layers: background, legend layout, margins, round graph area, rear grids, series, zoom,
 * front grids, axes, event markers, margin edge, annotations, legend and data cursor. The other
 * methods are helpers that draw onto the shared renderer m_rd. The helpers share the antialias
 * switch, the stencil buffer and m_iActiveEffectCount, which goes up once for each blinking item
 * in a frame. DrawPie must have set up m_viewPolar before the helpers run, because DrawPolarAxes
 * reads it without a null check.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Extensions;
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using SharpDX.Mathematics.Interop;
using Grid = System.Windows.Controls.Grid;
using Size = System.Windows.Size;
using UserControl = System.Windows.Controls.ContentControl;
using GraphicsFont = global::ElvaRo.RenderingDefinitions.SharedFont;
using PieLegendLayoutData = ElvaRo.WPF.ChartingMVVM.LegendBoxLayoutInfo;
using PieText = global::ElvaRo.RenderingDefinitions.BatchTextDrawItem;
using TextAlignment = global::ElvaRo.RenderingDefinitions.Alignment;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : UserControl, IWeakEventListener, IChartNode
    {
        #region private methods

        #region drawing pie

        /// <summary>
        ///     Draw Pie Legend items.
        /// </summary>
        /// <param name="pieSlice">Pie slice of the legend item.</param>
        /// <param name="iLegendStartX">Left of the icon.</param>
        /// <param name="iLegendStartY">Vertical center of the icon.</param>
        /// <param name="iLegendItemWidth">Icon width.</param>
        /// <param name="iLegendItemHeight">Icon height.</param>
        /// <param name="iCheckboxX">Left of the checkbox.</param>
        /// <param name="iCheckboxY">Top of the checkbox.</param>
        /// <param name="iLegendSquareSize">Checkbox size.</param>
        /// <param name="font">Text font.</param>
        /// <param name="iLegendStartTextX">Left of the text.</param>
        /// <param name="iLegendStartTextY">Top of the text.</param>
        /// <param name="clrLegendStyleTextColor">Text color.</param>
        /// <param name="questionsPiesLegend">List the text is added to.</param>
        private void drawPieLegItem(PieSlice pieSlice,
            int iLegendStartX, int iLegendStartY,
            int iLegendItemWidth, int iLegendItemHeight,
            int iCheckboxX, int iCheckboxY, int iLegendSquareSize, GraphicsFont font,
            int iLegendStartTextX, int iLegendStartTextY, ColorRD clrLegendStyleTextColor,
            ref List<PieText> questionsPiesLegend)
        {
            // The checkbox square is placed at its top-left corner. The rectangle stored on the
            // slice's legend object is the one left after intersection, or Empty when nothing of
            // it is visible.
            if (m_viewPie3D.m_legendBox3DPie.m_bShowCheckboxes)
            {
                RectangleRD rectCheckBox = new RectangleRD(iCheckboxX, iCheckboxY,
                    iLegendSquareSize,
                    iLegendSquareSize);
                // AltLegendBoxXY_CalcIntersectedRect takes the rectangle by ref and may narrow it. When it returns false,
                // nothing is drawn and the stored rectangle is cleared.
                if (AltLegendBoxXY_CalcIntersectedRect(m_viewPie3D.m_legendBox3DPie, ref rectCheckBox, false))
                {
                    pieSlice.m_objLegendBoxObject.m_rectLegendCheckBox = rectCheckBox;

                    // The current clip is saved and restored around DrawCheckBox. The checkbox is
                    // then confined to its intersected square, and clipping for later legend
                    // drawing is left as it was.
                    RectangleRD rectClip = m_rd.GetClipRect();
                    m_rd.SetClipRect(rectCheckBox);

                    m_rd.DrawCheckBox(iCheckboxX, iCheckboxY, iLegendSquareSize,
                        m_viewPie3D.m_legendBox3DPie.m_iLegendBoxCheckBoxBorderWidth,
                        pieSlice.m_bExplode,
                        m_viewPie3D.m_legendBox3DPie.m_colorCheckBox,
                        m_viewPie3D.m_legendBox3DPie.m_colorCheckMark);

                    m_rd.SetClipRect(rectClip);
                }
                else
                {
                    pieSlice.m_objLegendBoxObject.m_rectLegendCheckBox = RectangleRD.Empty;
                }
            }


            // The icon is centred vertically on iLegendStartY. With iLegendStartY 20 and height
            // 10, the bounds test below uses a rectangle whose top is 15.
            if (m_viewPie3D.m_legendBox3DPie.m_bShowIcons)
            {
                // Icon draw data is built only once, while the slice has none. Later frames reuse
                // it until it is freed, for example through FreeAllLegendBoxIconData in DrawPie.
                // The centre X uses integer division, so a width of 7 gives an offset of 3.
                if (pieSlice.m_ddLegendIcon == null && m_viewPie3D.m_legendBox3DPie.m_bShowIcons)
                {
                    m_rd.MakeRectangle(new PointFloat(0.5f, 0.5f).ToRenderingType(),
                        new PointFloat(iLegendStartX + iLegendItemWidth / 2, iLegendStartY).ToRenderingType(), iLegendItemWidth,
                        iLegendItemHeight,
                        0f, pieSlice.m_colorPie, pieSlice.m_colorPie, ref pieSlice.m_ddLegendIcon);
                }

                // This rectangle is used only to decide whether to draw. The icon itself is not
                // clipped to it, so a partly visible icon is drawn whole.
                RectangleRD rectBlob = new RectangleRD(iLegendStartX, iLegendStartY - iLegendItemHeight / 2,
                    iLegendItemWidth, iLegendItemHeight);
                if (AltLegendBoxXY_CalcIntersectedRect(m_viewPie3D.m_legendBox3DPie, ref rectBlob, false))
                {
                    m_rd.DrawWithDrawData(pieSlice.m_ddLegendIcon);
                }
            }


            RectangleRD rectTextLegendMaxWidthHeight = RectangleRD.Empty;
            // && binds tighter than ||. The highlight colour is used when the slice is hovered and
            // the legend highlights on mouse over, or whenever the slice reports itself
            // highlighted, whatever the legend setting.
            if (pieSlice.m_interactionState == UserInteractiveObject.InteractionState.IdleOver &&
                m_viewPie3D.m_legendBox3DPie.m_bHighlightSeriesWhenMouseOverTitle ||
                pieSlice.IsHighlighted())
            {
                clrLegendStyleTextColor = m_viewPie3D.m_legendBox3DPie.m_colorHighlightSeriesTitle;
            }

            string text = pieSlice.m_title.m_strTitleText;
            // The text rectangle gets its size from the measured text and its position from the
            // given top-left.
            RectangleRD rectTextBounds = amxcp(text, font);
            RectangleRD rectText = new RectangleRD(iLegendStartTextX, iLegendStartTextY, rectTextBounds.Width,
                rectTextBounds.Height);

            // Text that is fully clipped is not queued, and its stored rectangle is cleared.
            // Otherwise the possibly shortened text is added to the caller's batch list and drawn
            // later with the rest of the legend text.
            if (AltLegendBoxXY_CalcIntersectedRect(m_viewPie3D.m_legendBox3DPie, ref rectText, false))
            {
                // A width smaller than the measured text width means AltLegendBoxXY_CalcIntersectedRect cut the rectangle. The
                // text and the rectangle are then passed by ref to amxzr together with the font
                // and the measuring delegate.
                if (rectText.Width < rectTextBounds.Width)
                {
                    AppendCategIfTextLength(ref text, font, amxcp, ref rectText, iLegendStartTextX);
                }

                questionsPiesLegend.Add(new PieText(pieSlice.m_title, pieSlice.m_title, text,
                    new global::ElvaRo.RenderingDefinitions.PointFloat(iLegendStartTextX, iLegendStartTextY), font,
                    clrLegendStyleTextColor, TextAlignment.Far, TextAlignment.Far, 0.0,
                    ref rectTextLegendMaxWidthHeight));

                // The stored rectangle is the intersected one, so it can be narrower than the text
                // was when measured.
                pieSlice.m_objLegendBoxObject.m_rectLegendBoxTitleText = rectText;
            }
            else
            {
                pieSlice.m_objLegendBoxObject.m_rectLegendBoxTitleText = RectangleRD.Empty;
            }
        }

        /// <summary>
        ///     Draw polar view.
        /// </summary>
        private void DrawPie()
        {
            // Renderer setup runs before the null check, so it happens even when there is no polar
            // view.
            m_rd.InitializeXYDraw();

            //no view polar available, nothing to draw
            if (m_viewPolar == null)
            {
                return;
            }


            m_viewPolar.SetSubNodeOwners(this);

            m_viewPolar.mtyju();


            if (m_viewPolar.m_enumFreeDrawDataTypeTarget.HasFlag(ElvaRo.Common.InternalEnums.FreeDrawDataTypeTarget.LegendBoxIcon))
            {
                m_viewPolar.PendingFreeLegendBoxIconData();
            }

            // Antialiasing is on only for levels of 2 or more. Levels 0 and 1 both turn it off.
            m_rd.EnableAntiAlias(1u < m_renderOptions.m_uiAntiAliasLevel);

            if (m_viewPolar.mtzeg())
            {
                m_viewPolar.FreeAllLegendBoxIconData();
            }


            try
            {
                m_viewPolar.mtyjg.Clear();

                DrawBackgroundFill();

                // Legend layout is computed before margins are applied and before anything else is
                // drawn. The result is passed to RenderLegendBoxPolar at the end of the frame.
                PieLegendLayoutData pieLegendLayoutData = m_viewPolar.anazk(amxbu, amxcp);


                m_rd.SetMargins(m_viewPolar.m_iMarginLeft, m_viewPolar.m_iMarginTop, m_viewPolar.m_iMarginRight,
                    m_viewPolar.m_iMarginBottom);


                UpdateLastSumPieWidth();

                // The inner rectangle read here is passed back to mtyjz after all layers are
                // drawn.
                RectangleRD rectViewPolarInner = m_viewPolar.mtyjz();

                RenderRoundGraphArea(m_viewPolar);
                DrawPolarAxesGrid(true);

                // Set again because DrawPolarAxesGrid switches antialias per axis and leaves the
                // last axis's setting in force.
                m_rd.EnableAntiAlias(1u < m_renderOptions.m_uiAntiAliasLevel);

                RenderChartPolar(true);


                DrawPolarSeries();


                // Everything from here on is painted over the series.
                RenderZoom(m_viewPolar);
                RenderChartPolar(false);
                DrawPolarAxesGrid(false);
                DrawPolarAxes();
                RenderPolarEventMarkers();


                m_viewPolar.mtyjz(rectViewPolarInner);
                m_viewPolar.DrawMarginEdge();

                RenderPolarAnnotations();
                RenderLegendBoxPolar(pieLegendLayoutData);


                // The data cursor follows the last device event coordinate. It is updated only
                // while the mouse is over the chart and the cursor is visible.
                if (m_rd != null && m_rd.IsValidDevice())
                {
                    if (m_viewPolar != null)
                    {
                        if (m_viewPolar.m_dataCursor != null && m_viewPolar.m_dataCursor.m_bVisible && m_bMouseIsOver)
                        {
                            PointFloat pointFloat = new PointFloat((float) m_d2UserInteractiveDeviceEventCoord.X,
                                (float) m_d2UserInteractiveDeviceEventCoord.Y);
                            m_viewPolar.m_dataCursor.SetSubNodeOwners(m_viewPolar);
                            UpdateDataCursor(m_viewPolar.m_dataCursor, pointFloat, false);
                        }
                    }
                }

                m_viewPolar.mtqyw();
            }
            catch (Exception ex)
            {
                HandleChartMessage(MessageSeverity.Warning, MessageType.DrawingOfImageFailed, this, ex.ToString(),
                    ex.StackTrace, false, ex);
            }

            m_rd.EnableAntiAlias(false);

            m_viewPolar.FireMarginChangeEvent();
        }

        /// <summary>
        /// Copies mtykh from the polar view into amxff, but only when the active view is a
        /// ViewRoundBase. Otherwise amxff keeps its previous value.
        /// </summary>
        private void UpdateLastSumPieWidth()
        {
            if (!(m_activeView is ViewRoundBase))
            {
                return;
            }

            amxff = m_viewPolar.mtykh;
        }

        /// <summary>
        /// Puts a stencil shaped like a circle sector into the stencil buffer. The centre,
        /// outerRadP and the two double values go to MakeCircleSectorDrawData. The double values
        /// are stored in the StartAngle and EndAngle cache fields. Every call clears the stencil
        /// and writes the path again; only building the path is skipped when the inputs repeat.
        /// </summary>
        private void ClipToPieArea(ElvaRo.RenderingDefinitions.PointFloat midVPPoint, float outerRadP, double innerRadPCurrent, double innerRadPOuter)
        {
            // The clip path is cached in m_ddBGRoundStencil. It is rebuilt only when there is no path yet or
            // when the centre or any radius differs from the previous call. The comparisons are
            // exact, so any change in these float or double values triggers a rebuild.
            if (m_ddBGRoundStencil == null || m_BGLastCenter != midVPPoint
                              || m_BGLastRadius != outerRadP
                              || m_BGLastStartAngle != innerRadPCurrent ||
                              m_BGLastEndAngle != innerRadPOuter)
            {
                // The point array and bounds are outputs of MakeCircleSectorDrawData that this
                // method does not use afterwards.
                ElvaRo.RenderingDefinitions.PointFloat[] points = null;
                RectangleRD realBounds;
                realBounds = new RectangleRD();

                m_rd.MakeCircleSectorDrawData(midVPPoint, innerRadPCurrent, innerRadPOuter, 0,
                    0,
                    outerRadP,
                    ColorRD.White, ColorRD.White,
                    outerRadP, ref points, ref realBounds, ref m_ddBGRoundStencil);


                // The cache keys are updated even if the build left m_ddBGRoundStencil null. In
                // that case the next call rebuilds anyway, because the null test comes first.
                m_BGLastCenter = midVPPoint;
                m_BGLastRadius = outerRadP;
                m_BGLastStartAngle = innerRadPCurrent;
                m_BGLastEndAngle = innerRadPOuter;
            }


            // The build may leave m_ddBGRoundStencil null; in that case the clip is not changed.
            if (m_ddBGRoundStencil != null)
            {
                // The stencil is cleared with m_colorStencilClear before the path is written, so
                // no earlier stencil content survives.
                m_rd.ClearStencil(m_colorStencilClear, 0);
                m_rd.DrawDataAsStencil(m_ddBGRoundStencil);
            }
        }

        /// <summary>
        ///     Draw polar axes grids.
        /// </summary>
        /// <param name="drawFrontOfSeriesPass">True when axes drawn at front of series, else false.</param>
        private void DrawPolarAxesGrid(bool drawFrontOfSeriesPass)
        {
            if (m_viewPolar == null || m_viewPolar.m_listAxesPolar == null)
            {
                return;
            }

            for (int iAxisIndex = 0; iAxisIndex < m_viewPolar.m_listAxesPolar.Count; iAxisIndex++)
            {
                AxisPolar axis = m_viewPolar.m_listAxesPolar[iAxisIndex];
                if (axis.m_bVisible && axis.GridVisibilityOrder == GridVisibilityOrder.FrontOfSeries !=
                    drawFrontOfSeriesPass)
                {
                    // The angular grid is rebuilt only when marked dirty. The angular circle is
                    // refreshed on every pass that draws this axis.
                    if (axis.m_bIsAngularGridDirty)
                    {
                        axis.mucwl();
                    }

                    axis.UpdateAngularAxisCircle(false);

                    // Antialias is set per axis and is not restored here. The caller sets it again
                    // afterwards.
                    m_rd.EnableAntiAlias(axis.m_bAntialiasing);
                    // Layers are drawn in this order: angular grid, angular circle, major grid
                    // paths, minor grid paths, tick marks, tick labels. Any part whose draw data
                    // is null is skipped.
                    if (axis.m_gridOptionsAngular != null && axis.m_gridOptionsAngular.m_bVisible &&
                        axis.m_vertexBufferAngularGrid != null)
                    {
                        m_rd.DrawWithDrawData(axis.m_vertexBufferAngularGrid
                        );
                    }

                    if (axis.m_bAngularAxisCircleVisible && axis.m_vertexBufferCircle != null)
                    {
                        m_rd.DrawWithDrawData(axis.m_vertexBufferCircle
                        );
                    }

                    if (axis.m_ddMajorGrid != null)
                    {
                        foreach (global::ElvaRo.RenderingEngine.DrawData shadowPath in axis.m_ddMajorGrid)
                        {
                            m_rd.DrawWithDrawData(shadowPath
                            );
                        }
                    }


                    if (axis.m_ddMinorGrid != null)
                    {
                        foreach (global::ElvaRo.RenderingEngine.DrawData shadowPath in axis.m_ddMinorGrid)
                        {
                            m_rd.DrawWithDrawData(shadowPath
                            );
                        }
                    }

                    if (axis.m_vertexBufferTickMarks != null)
                    {
                        m_rd.DrawWithDrawData(axis.m_vertexBufferTickMarks
                        );
                    }

                    if (axis.m_tickTextDataAngular != null)
                    {
                        m_rd.DrawRotatedStringBatch(axis.m_tickTextDataAngular, false);
                    }
                }
            }
        }

        /// <summary>
        ///     Draw polar axes titles, units and nibs.
        /// </summary>
        private void DrawPolarAxes()
        {
            if (m_viewPolar.m_listAxesPolar == null || m_viewPolar.m_listAxesPolar.Count < 1)
            {
                return;
            }

            ViewPolar viewPolar = m_viewPolar;
            PointFloat pointFloat = viewPolar.DrawingCenter.ToChartType();
            // The list of round axis titles is rebuilt from scratch each frame from the titles and
            // units queued below.
            viewPolar.m_listRoundAxisTitles.Clear();

            foreach (AxisPolar axisPolar in viewPolar.m_listAxesPolar)
            {
                if (axisPolar.m_bVisible)
                {
                    axisPolar?.SetSubNodeOwners(viewPolar); //rarely the variable typed "Axis" might be null

                    // Collects the text of the title and units for this axis. It is drawn in one
                    // batch after the nibs, so the text lies on top of them.
                    List<PieText> questionsPiesLegend = new List<PieText>();

                    // The title is placed along the amplitude axis angle and the units along the
                    // angular axis angle.
                    double ampAxisRad = axisPolar.m_dAmplitudeAxisRenderedAngleRad;
                    double angAxisRad = axisPolar.m_dAngularAxisRenderedAngleRad;

                    //title.
                    if (axisPolar.m_title != null && axisPolar.m_title.m_bVisible)
                    {
                        // Text is measured only while the cached measurement equals Empty. Once it
                        // has been measured, the cached size is reused.
                        if (axisPolar.m_title.m_rectTextMeasured == RectangleRD.Empty)
                        {
                            axisPolar.m_title.m_rectTextMeasured = amxcp(axisPolar.m_title.m_strTitleText,
                                axisPolar.m_title.m_font);
                        }

                        PieText questionTitle = RenderSingleAxisTitle(viewPolar, axisPolar,
                            axisPolar.m_title, pointFloat,
                            axisPolar.m_dGridDiameterMax,
                            ampAxisRad, axisPolar.m_innerCircleRadiusPercentage, ref questionsPiesLegend);

                        viewPolar.m_listRoundAxisTitles.AddRange(questionsPiesLegend);
                        ElvaRo.RenderingDefinitions.PointFloat pointFloat1 = GetLabelPosition(questionTitle, amxcp);
                        // The rectangle is centred on the label position. With a measured size of
                        // 40 by 12 and a label at (100, 50), it spans from (80, 44) with size 40
                        // by 12. The stored draw rectangle truncates each value to int.
                        RectangleRD rectS = new RectangleRD(pointFloat1.X - axisPolar.m_title.m_rectTextMeasured.Width / 2,
                            pointFloat1.Y - axisPolar.m_title.m_rectTextMeasured.Height / 2,
                            axisPolar.m_title.m_rectTextMeasured.Width, axisPolar.m_title.m_rectTextMeasured.Height);
                        axisPolar.m_title.m_rectDraw = new RectangleRD((int) rectS.Left, (int) rectS.Top,
                            (int) rectS.Width,
                            (int) rectS.Height);
                        axisPolar.m_title.UpdateDrawRectWPF();

                        // On a reversed axis the title angle is negated. The fill is then rotated
                        // by that angle plus the amplitude axis angle converted to degrees, while
                        // m_dDrawAngle keeps the angle without the axis part.
                        double angle = axisPolar.m_title.m_dAngle;
                        if (axisPolar.m_bReversed)
                        {
                            angle = -axisPolar.m_title.m_dAngle;
                        }

                        m_PaintRectangle(rectS, new PointFloat(0.5f, 0.5f),
                            axisPolar.m_title.m_fill,
                            false, RectangleRD.Empty,
                            angle + Extensions.Extensions.RadToDeg(ampAxisRad),
                            axisPolar.m_title.m_border.m_style,
                            (float) axisPolar.m_title.m_border.m_dWidth,
                            axisPolar.m_title.m_border.m_color1,
                            axisPolar.m_title.m_border.m_color2, false);


                        axisPolar.m_title.m_dDrawAngle = angle;
                    }


                    //units.
                    if (axisPolar.m_units != null && axisPolar.m_units.m_bVisible)
                    {
                        if (axisPolar.m_units.m_rectTextMeasured == RectangleRD.Empty)
                        {
                            axisPolar.m_units.m_rectTextMeasured = amxcp(axisPolar.m_units.m_strTitleText,
                                axisPolar.m_units.m_font);
                        }

                        PieText questionUnits = RenderSingleAxisTitle(viewPolar, axisPolar,
                            axisPolar.m_units, pointFloat,
                            axisPolar.m_dGridDiameterMax,
                            angAxisRad, axisPolar.m_innerCircleRadiusPercentage, ref questionsPiesLegend);

                        viewPolar.m_listRoundAxisTitles.AddRange(questionsPiesLegend);

                        ElvaRo.RenderingDefinitions.PointFloat pointFloat2 = GetLabelPosition(
                            questionUnits, amxcp);
                        RectangleRD rectS = new RectangleRD(pointFloat2.X - axisPolar.m_units.m_rectTextMeasured.Width / 2,
                            pointFloat2.Y - axisPolar.m_units.m_rectTextMeasured.Height / 2,
                            axisPolar.m_units.m_rectTextMeasured.Width, axisPolar.m_units.m_rectTextMeasured.Height);
                        axisPolar.m_units.m_rectDraw =
                            new RectangleRD((int) rectS.Left, (int) rectS.Top, (int) rectS.Width,
                                (int) rectS.Height);
                        axisPolar.m_units.UpdateDrawRectWPF();

                        double angle = axisPolar.m_units.m_dAngle;
                        if (axisPolar.m_bReversed)
                        {
                            angle = -axisPolar.m_units.m_dAngle;
                        }

                        m_PaintRectangle(rectS, new PointFloat(0.5f, 0.5f), axisPolar.m_units.m_fill,
                            false,
                            RectangleRD.Empty,
                            angle + Extensions.Extensions.RadToDeg(angAxisRad), axisPolar.m_units.m_border.m_style,
                            (float) axisPolar.m_units.m_border.m_dWidth, axisPolar.m_units.m_border.m_color1,
                            axisPolar.m_units.m_border.m_color2, false);

                        axisPolar.m_units.m_dDrawAngle = angle;
                    }


                    // Axis geometry is rebuilt when dirty, and on every frame while mouse scaling
                    // is allowed.
                    if (axisPolar.m_bIsAxisDirty || (axisPolar.m_bAllowMouseScaling))
                    {
                        axisPolar.muela();
                    }


                    if (axisPolar.m_bDiamAxisLineVisible)
                    {
                        m_rd.EnableAntiAlias(axisPolar.m_bAntialiasing);

                        if (axisPolar.m_ddMajorAxisTicks != null)
                        {
                            m_rd.DrawWithDrawData(axisPolar.m_ddMajorAxisTicks
                            );
                        }

                        if (axisPolar.m_ddMinorTicks != null)
                        {
                            m_rd.DrawWithDrawData(axisPolar.m_ddMinorTicks
                            );
                        }

                        if (axisPolar.m_vertexBufferAxisLine != null)
                        {
                            m_rd.DrawWithDrawData(axisPolar.m_vertexBufferAxisLine
                            );
                        }


                        // Nib rectangles rotate about their own centre, given by the relative
                        // origin (0.5, 0.5). The amplitude nib is drawn with border width 0, and
                        // the scale nibs with width 1.
                        PointFloat pointF = new PointFloat(0.5f, 0.5f);

                        PointFloat pointFloat3 = new PointFloat(axisPolar.m_rectAmplitudeAxis.X, axisPolar.m_rectAmplitudeAxis.Y);
                        SizeFloat sizeF = new SizeFloat(axisPolar.m_rectAmplitudeAxis.Width, axisPolar.m_rectAmplitudeAxis.Height);

                        ColorRD clrNib;

                        // The amplitude nib is blended with white only when interaction and mouse
                        // highlight are both on and the axis is in state anffb, or hovered as
                        // anewz in state mboum with scrolling allowed. In every other case it is
                        // blended with black. Non-Simple highlighting uses m_colorBlinkGradient and advances
                        // m_iActiveEffectCount, as blinking series do.
                        if (axisPolar.m_bUserInteraction &&
                            axisPolar.m_mouseHighlight != Highlight.None &&
                            (axisPolar.m_dragMode == AxisRoundBase.DragMode.AngularAxisClicked ||
                             (axisPolar.m_mouseOverState == AxisRoundBase.MouseOverState.OverAxis &&
                              axisPolar.m_dragMode == AxisRoundBase.DragMode.NothingClicked && axisPolar.m_bAllowMouseScrolling)))
                        {
                            // Simple highlighting blends the axis colour halfway toward white. Any
                            // other highlight mode blends it toward the blink colour and counts as
                            // an active effect for this frame.
                            if (axisPolar.m_mouseHighlight == Highlight.Simple)
                            {
                                clrNib = axisPolar.m_axisColor.CalculateGradient(ColorRD.White,
                                    50);
                            }
                            else
                            {
                                m_iActiveEffectCount++;
                                clrNib = axisPolar.m_axisColor.CalculateGradient(m_colorBlinkGradient, 50);
                            }
                        }
                        else
                        {
                            clrNib = axisPolar.m_axisColor.CalculateGradient(ColorRD.Black,
                                50);
                        }

                        m_rd.DrawRotatedRectBordered(pointF.ToRenderingType(), pointFloat3.ToRenderingType(), sizeF.ToRenderingType(),
                            clrNib, clrNib, Direction.None.ToRenderingType(),
                            axisPolar.AmplitudeAxisRenderedAngle,
                            BorderType.Outer.ToRenderingType(), 0f, axisPolar.m_axisColor,
                            axisPolar.m_axisColor
                        );

                        // Both scale nibs share the angle m_dAngleScaleNib and the nib colour.
                        // Each one is lightened on its own only while it is dragged, or hovered
                        // with nothing clicked.
                        if (axisPolar.m_bAllowMouseScaling)
                        {
                            pointF = new PointFloat(0.5f, 0.5f);

                            pointFloat3 = new PointFloat(axisPolar.m_rectNibMin.Left, axisPolar.m_rectNibMin.Top);
                            sizeF = new SizeFloat(axisPolar.m_rectNibMin.Size.Width, axisPolar.m_rectNibMin.Size.Height);

                            if (axisPolar.m_bUserInteraction &&
                                (axisPolar.m_dragMode == AxisRoundBase.DragMode.AmplitudeScaleArrowMinClicked ||
                                 (axisPolar.m_mouseOverState == AxisRoundBase.MouseOverState.OverScaleNibMin &&
                                  axisPolar.m_dragMode == AxisRoundBase.DragMode.NothingClicked)))
                            {
                                clrNib = axisPolar.m_scaleNib.m_colorRD.CalculateGradient(ColorRD.White, 50);
                            }
                            else
                            {
                                clrNib = axisPolar.m_scaleNib.m_colorRD.CalculateGradient(ColorRD.Black, 50);
                            }

                            m_rd.DrawRotatedRectBordered(pointF.ToRenderingType(), pointFloat3.ToRenderingType(), sizeF.ToRenderingType(), clrNib, clrNib,
                                Direction.None.ToRenderingType(),
                                axisPolar.m_dAngleScaleNib, BorderType.Outer.ToRenderingType(), 1f,
                                axisPolar.m_scaleNib.m_colorRD,
                                axisPolar.m_scaleNib.m_colorRD
                            );

                            pointFloat3 = new PointFloat(axisPolar.m_rectNibMax.Left, axisPolar.m_rectNibMax.Top);

                            if (axisPolar.m_bUserInteraction &&
                                (axisPolar.m_dragMode == AxisRoundBase.DragMode.AmplitudeScaleArrowMaxClicked ||
                                 (axisPolar.m_mouseOverState == AxisRoundBase.MouseOverState.OverScaleNibMax &&
                                  axisPolar.m_dragMode == AxisRoundBase.DragMode.NothingClicked)))
                            {
                                clrNib = axisPolar.m_scaleNib.m_colorRD.CalculateGradient(ColorRD.White, 50);
                            }
                            else
                            {
                                clrNib = axisPolar.m_scaleNib.m_colorRD.CalculateGradient(ColorRD.Black, 50);
                            }

                            sizeF = new SizeFloat(axisPolar.m_rectNibMax.Size.Width, axisPolar.m_rectNibMax.Size.Height);

                            m_rd.DrawRotatedRectBordered(pointF.ToRenderingType(), pointFloat3.ToRenderingType(), sizeF.ToRenderingType(), clrNib, clrNib,
                                Direction.None.ToRenderingType(),
                                axisPolar.m_dAngleScaleNib, BorderType.Outer.ToRenderingType(), 1f,
                                axisPolar.m_scaleNib.m_colorRD,
                                axisPolar.m_scaleNib.m_colorRD
                            );
                        }
                    }

                    // Tick label text from the axis is drawn before the queued title and units
                    // text.
                    if (axisPolar.m_textList != null && 0 < axisPolar.m_textList.Count)
                    {
                        m_rd.DrawRotatedStringBatch(axisPolar.m_textList, false);
                    }

                    if (0 < questionsPiesLegend.Count)
                    {
                        m_rd.DrawRotatedStringBatch(questionsPiesLegend, false);
                    }
                }
            }
        }


        /// <summary>
        ///     Draws polar series
        /// </summary>
        private void DrawPolarSeries()
        {
            if (m_viewPolar == null || m_viewPolar.m_listAxesPolar == null)
            {
                return;
            }

            List<SeriesBasePolar> listSeriesAll = m_viewPolar.GetSeriesCollectionPolar();
            SeriesBasePolar selectedSeriesRearrangeLayerDisabled = null;
            // While any polar series is under the mouse, selectedSeriesRearrangeLayerDisabled is
            // non-null. Every drawn series then recomputes its data through updateValue(0) on
            // every frame.
            if (m_viewPolar.m_mousedObject.Item is SeriesBasePolar seriesBasePolar)
            {
                selectedSeriesRearrangeLayerDisabled = seriesBasePolar;
            }


            //draw series on each amplitude axis
            for (int ampAxisIndex = 0; ampAxisIndex < m_viewPolar.m_listAxesPolar.Count; ampAxisIndex++)
            {
                AxisPolar ampAxis = m_viewPolar.m_listAxesPolar[ampAxisIndex];
                DrawPolarIntensityGridSeries(ampAxis); // intensity grids first (LanneRen.PolarIntensityGrid.cs)

                for (int iSeriesIdx = 0; iSeriesIdx < listSeriesAll.Count; iSeriesIdx++)
                {
                    SeriesBasePolar series = listSeriesAll[iSeriesIdx];
                    if (series.m_bVisible && ReferenceEquals(series.m_axisPolar, ampAxis))
                    {
                        series?.SetSubNodeOwners(m_viewPolar); //rarely the variable typed "Axis" might be null

                        //prepare highlight color
                        bool bHighlighted = false;
                        // Violet is only the starting value. The colours are written back only
                        // when bHighlighted is true, and in that case currentColor has already
                        // been replaced by the series colour.
                        ColorRD currentColor = ColorRD.Violet;

                        bool bBlink = series.IsHighlighted();

                        ColorRD currentdHighlightColor = currentColor;
                        // A highlighted series has its colour changed in place for this draw. The
                        // original is kept in currentColor and written back after drawing.
                        if (bBlink)
                        {
                            bHighlighted = true;
                            currentColor = series.m_lineStyle.m_color;
                            if (series.m_mouseHighlight == Highlight.Blink)
                            {
                                m_iActiveEffectCount++;
                                // amyys is true only for Blink and Simple highlighting. Any other
                                // mode clears bBlink, so palette colours are not blended.
                                series.m_bLastTranslation = true;
                                currentdHighlightColor = m_colorBlinkGradient;
                            }
                            else if (series.m_mouseHighlight == Highlight.Simple)
                            {
                                series.m_bLastTranslation = true;
                                currentdHighlightColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
                            }
                            else
                            {
                                series.m_bLastTranslation = false;
                                currentdHighlightColor = currentColor;
                                bBlink = false;
                            }

                            // Area series are highlighted through their fill colour and all other
                            // series through their line colour. Each is blended halfway toward the
                            // highlight colour chosen above.
                            if (series is AreaSeriesPolar)
                            {
                                currentColor = ((AreaSeriesPolar) series).m_fillColor;
                                if (series.IsHighlighted())
                                {
                                    ((AreaSeriesPolar) series).m_fillColor =
                                        currentColor.CalculateGradient(currentdHighlightColor, 50);
                                }
                            }
                            else
                            {
                                if (series.IsHighlighted())
                                {
                                    series.m_lineStyle.m_color = currentColor.CalculateGradient(currentdHighlightColor, 50);
                                }
                            }
                        }
                        else
                        {
                            series.m_bLastTranslation = false;
                        }


                        //clip drawing if necessary
                        if (((!series.m_bCachedDrawingDataValid || !series.m_bPointsPrecalculated || selectedSeriesRearrangeLayerDisabled != null) ||
                             bBlink))
                        {
                            series.updateValue(0);
                        }


                        // Only ClipInsideGraph or centre clipping at the inner circle sets up a
                        // stencil. The stencil is released again after the series is drawn.
                        if (series.ClipInsideGraph || series.CenterClipping == CenterClipping.InnerCircle)
                        {
                            m_viewPolar.mtyjw();
                            global::ElvaRo.RenderingEngine.DrawData shadowPathClip =
                                m_viewPolar.mtyjy(ampAxis, series.ClipInsideGraph,
                                    series.CenterClipping == CenterClipping.InnerCircle);


                            m_rd.ClearStencil(m_colorStencilClear, 0);
                            // Inside clipping writes the clip path as the stencil. For inner
                            // circle clipping without ClipInsideGraph, the whole area is
                            // stencilled and the path is removed from it, so drawing is blocked
                            // inside the path.
                            if (series.ClipInsideGraph)
                            {
                                m_rd.DrawDataAsStencil(shadowPathClip);
                            }
                            else //source - clip outside graph
                            {
                                m_rd.DrawDataAsStencil(m_ddFillWholeArea);
                                m_rd.ClearDataFromStencil(shadowPathClip);
                            }
                        }

                        //colors.
                        m_rd.EnableAntiAlias(true);

                        //Shadow
                        if (series.m_pxBufferAreaSeriesArea != null)
                        {
                            m_rd.DrawWithDrawData(series.m_pxBufferAreaSeriesArea
                            );
                        }

                        //value range gradient.
                        bool bMultiColoring = series.ColorStyle != PolarColorStyle.LineStyle &&
                                              series.m_palette != null && 0 < series.m_palette.Steps.Count;

                        if (bMultiColoring)
                        {
                            m_rd.SetPrimitiveVerticesPalettedByValue(true);

                            series.m_palette.rblhk();


                            // The effect is loaded for the number of palette steps. A step value
                            // and a colour are then set for each step, with the index put into the
                            // parameter name. The same index i selects the value from
                            // GetPaletteStepValues and the colour, so both follow the order of
                            // rblhf.
                            m_rd.CurrentEffectSet(m_rd.LoadEffect(
                                EffectFlags.MultiColorLineEffect,
                                new[] {series.m_palette.rblhf.Count}));


                            m_rd.CurrentEffectSetTechnique(tastd.anfys(83878));


                            // Gradient palettes pass 6 and every other palette type passes 7.
                            m_rd.CurrentEffectSetValue(tastd.anfys(83922),
                                series.m_palette.m_type == PaletteType.Gradient ? 6 : 7);


                            float[] floats = GetPaletteStepValues(series.m_palette);
                            m_rd.CurrentEffectSetValue(tastd.anfys(83910), series.m_palette.rblhf.Count);
                            for (int i = 0; i < series.m_palette.rblhf.Count; i++)
                            {
                                m_rd.CurrentEffectSetValue(tastd.anfys(83942) + i + tastd.anfys(83738), floats[i]);

                                ColorRD tval = series.m_palette.rblhf[i].m_color;
                                if (bBlink)
                                {
                                    // While blinking, each step colour goes through CalculateGradient with the
                                    // highlight colour and 50, the same way the line colour does
                                    // above.
                                    tval = tval.CalculateGradient(currentdHighlightColor, 50);
                                }


                                m_rd.CurrentEffectSetValue(tastd.anfys(83716) + i + tastd.anfys(83738), ElvaRo.RenderingDefinitions.InternalExtensions.Extensions.ToRawColor4(tval));
                            }

                            // The effect stays active only while the line buffer is drawn. It is
                            // ended before the point markers and the title.
                            m_rd.CurrentEffectCommitChanges();
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);
                        }


                        //series lines drawn?
                        m_rd.EnableAntiAlias(series.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal);

                        // The two outputs bound the series over the full range from
                        // double.MinValue to double.MaxValue. They are compared below with the
                        // axis amplitude limits.
                        series.GetMinMaxFromAngleRange(out double minAngle, out double maxAngle, double.MinValue,
                            double.MaxValue);
                        ampAxis.GetValueToCoordConversionValues(out double dAmplitudeSin, out double dAmplitudeCos);

                        // Each of the four terms applies to one clipping mode and one reversal
                        // state; the other terms pass. With InnerCircle clipping, a non-reversed
                        // axis whose m_dMinAmplitude is 10 and outputs of 2 and 8, 8 < 10 makes
                        // bDrawStar false. The lines, point markers and title of that series are
                        // then skipped. Center clipping uses the grid radius divided by the
                        // amplitude cosine as an offset from the opposite limit.
                        bool bDrawStar =
                            (series.CenterClipping != CenterClipping.InnerCircle ||
                             ampAxis.m_bAmplitudeReversed ||
                             !(maxAngle < ampAxis.m_dMinAmplitude)) &&
                            (series.CenterClipping != CenterClipping.InnerCircle ||
                             !ampAxis.m_bAmplitudeReversed ||
                             !(minAngle > ampAxis.m_dMaxAmplitude)) &&
                            (series.CenterClipping != CenterClipping.Center ||
                             ampAxis.m_bAmplitudeReversed ||
                             !(maxAngle <
                               ampAxis.m_dGridDiameterMax / 2.0 / -dAmplitudeCos + ampAxis.m_dMaxAmplitude)) &&
                            (series.CenterClipping != CenterClipping.Center ||
                             !ampAxis.m_bAmplitudeReversed ||
                             !(minAngle >
                               ampAxis.m_dGridDiameterMax / 2.0 / dAmplitudeCos + ampAxis.m_dMinAmplitude));


                        // & evaluates both sides, but the result is the same as &&, because all
                        // the operands are bool and have no side effects.
                        if (series.m_pxBufferLines != null & bDrawStar)
                        {
                            m_rd.DrawWithDrawData(series.m_pxBufferLines
                            );
                        }

                        if (bMultiColoring)
                        {
                            m_rd.SetPrimitiveVerticesPalettedByValue(false);
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                        }

                        //point marker.
                        if (series.m_pxBufferPoints != null & bDrawStar)
                        {
                            m_rd.DrawWithDrawData(series.m_pxBufferPoints
                            );
                        }

                        m_rd.EnableAntiAlias(false);

                        //title.
                        if (series.m_title.m_bVisible & bDrawStar)
                        {
                            series.m_title?.SetSubNodeOwners(series);
                            DrawSeriesTitleAtLastPoint(ampAxis, series);
                        }

                        //return colors.
                        if (bHighlighted)
                        {
                            if (series is AreaSeriesPolar)
                            {
                                ((AreaSeriesPolar) series).m_fillColor = currentColor;
                            }
                            else
                            {
                                series.m_lineStyle.m_color = currentColor;
                            }
                        }


                        // The stencil is disabled under the same condition that enabled it, so the
                        // next series starts unclipped.
                        if (series.ClipInsideGraph || series.CenterClipping == CenterClipping.InnerCircle)
                        {
                            m_rd.DisableStencil();
                        }


                        // A highlighted series is marked invalid, so the next frame rebuilds it
                        // with the restored colours. A normal draw marks the cache valid.
                        series.m_bCachedDrawingDataValid = !bHighlighted;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the upper value of each palette step, converted from double to float, in the
        /// order of rblhf. A null palette gives an empty array. A palette with no steps also gives
        /// an empty array, because the loop does not run.
        /// </summary>
        private float[] GetPaletteStepValues(ValueRangePalette palette)
        {
            if (palette == null)
            {
                return new float[0];
            }

            float[] ts = new float[palette.rblhf.Count];
            for (int i = 0; i < palette.rblhf.Count; i++)
            {
                ts[i] = (float) palette.rblhf[i].m_dMaxValue;
            }

            return ts;
        }

        #endregion drawing pie

        #endregion private methods
    }
}
