using MouseHighlight = ElvaRo.WPF.BindableCharting.Highlight; // another name of the item highlight enum
namespace ElvaRo.WPF.BindableCharting
{
    using Annotations;
    using Axes;
    using Common;
    using Common.InternalEnums;
    using LineJointMitering = ElvaRo.RenderingDefinitions.LineJointMitering;
    using ViewBase = ElvaRo.WPF.BindableCharting.Views.ViewBase; // Views.ViewBase, not System.Windows.Controls.ViewBase
    using Common.InternalExtensions;
    using RenderingDefinitions;
    using RenderingEngine;
    using SeriesPolar;
    using SeriesRound;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using Titles;
    using Views;
    using Views.ViewRound;
    using Views.ViewSmith;

    /// <summary>
    /// Chart control.
    /// Used knowledge pillars:
    /// #Rendering#, #Automation#, #ContextMenu#, #Memory#, #EventPropagationAndOverriding#, #InternalState#, #WPFForms#, #Errors#, #Log#, #History#, #Axes#,
    /// #StateHandling#, #WPF3D#, #Pointers#, #Performance#, #Managed#, #DeviceContext#, #GDI#.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region Fields

        /// <summary>
        /// The currently active view. This is changed based on the user interaction.
        /// </summary>
        [NonSerialized]
        internal ViewBase m_activeView;

        /// <summary>
        /// Latest device coordinate of a user interaction event.
        /// </summary>
        [NonSerialized]
        internal Double2 m_d2UserInteractiveDeviceEventCoord;

        /// <summary>
        /// Defines if GDI interop is in use.
        /// </summary>
        [NonSerialized]
        internal bool m_bUseGDI;

        /// <summary>
        /// A delegate that LanneRen uses to calculate text sizes.
        /// LanneRen passes text and its font as a parameter to this delegate and the delegate then returns the size of the string as a RectRD.
        /// </summary>
        [NonSerialized]
        internal delegateMeasureString m_measureString;

        /// <summary>
        /// LanneRen's RenderingEngine instance. This instance is set at the begin paint and released at the end as recommended.
        /// </summary>
        internal IRenderingEngine m_rd;

        /// <summary>
        /// Used to set and get the main title of the chart.
        /// </summary>
        internal ChartTitle m_title;

        /// <summary>
        /// The currently open ViewSmith, set smith mode.
        /// Do not serialize internals directly #ReadOnlyEnc#.
        /// </summary>
        internal ViewSmith m_viewSmith;

        /// <summary>
        /// The common rendering options available to all series and axes. Contains anti-aliasing and other such things.
        /// </summary>
        internal RenderOptionsCommon m_renderOptions;

        /// <summary>
        /// MouseEnter and MouseLeave update this state. Used to check if chart user interaction repetition is necessary.
        /// </summary>
        [NonSerialized]
        private bool m_bMouseIsOver = false;

        /// <summary>
        /// Available ViewSmith diameter stored in LanneRen.
        /// </summary>
        [NonSerialized]
        internal double m_dSmithAvailableDiameter;

        /// <summary>
        /// Margins set by the user between the Margins.
        /// </summary>
        [NonSerialized]
        internal int m_iMarginLeft = 0;

        /// <summary>
        /// Margins set by the user between the Margins.
        /// </summary>
        [NonSerialized]
        internal int m_iMarginTop = 0;

        /// <summary>
        /// Margins set by the user between the Margins.
        /// </summary>
        [NonSerialized]
        internal int m_iMarginRight = 0;

        /// <summary>
        /// Margins set by the user between the Margins.
        /// </summary>
        [NonSerialized]
        internal int m_iMarginBottom = 0;

        /// <summary>
        /// X DPI coefficient to compensate scaling, e.g. 150px font should be 112px font in 96 DPI system.
        /// Interop cache.
        /// Updated based on DpiScale const.
        /// </summary>
        [NonSerialized]
        internal float m_fDPIXCoeff = 1f;
        #endregion Fields

        /// <summary>
        /// Smith view.
        /// </summary>

        #region Methods
        #region Other

        [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "Icon is always Light, but sometimes legend is heavier(great). #Marker#")]
        private void DrawLegendBoxRoundSeriesItem(LegendBoxBase legendBoxBase, object sb, string text, ColorRD color, SharedFont font, int checkBoxX, int checkBoxY, int checkBoxSize, int iconX, int iconY, int iconWidth, int iconHeight, int textX, int textY, bool drawCheckBox, ref List<BatchTextDrawItem> listBatchTexts)
        {
            // Precache per-series state to avoid per-round series item performance hits (cost #CastItem# has little to do with drawing itself!).
            ViewRoundBase viewRoundBase = null;
            // Legend items are drawn only for a round view. Under any other active view the whole
            // item, including title text and check box, is skipped and its mouse rectangles keep
            // their previous values.
            if (this.m_activeView is ViewRoundBase)
            {
                viewRoundBase = this.m_activeView as ViewRoundBase;
            }
            else
            {
                return;
            }

            // Draw icon and check box.
            if (viewRoundBase.m_legendBox.m_bShowIcons)
            {
                // Scrolling counts as active when either scroll bar is in any state other than
                // idle. This forces the cached icons to be rebuilt on every frame while the
                // content moves.
                bool bScrolling = false;
                if (legendBoxBase.m_horizontalScrollBar != null && legendBoxBase.m_horizontalScrollBar.m_eState != ScrollBarBase.ScrollBarState.Idle)
                {
                    bScrolling = true;
                }

                if (legendBoxBase.m_verticalScrollBar != null && legendBoxBase.m_verticalScrollBar.m_eState != ScrollBarBase.ScrollBarState.Idle)
                {
                    bScrolling = true;
                }

                // Common series.
                if (sb is SeriesBaseRound)
                {
                    SeriesBaseRound series = sb as SeriesBaseRound;
                    if (sb is AreaSeriesPolar)
                    {
                        // Icon draw data is cached per series and rebuilt only when missing or
                        // while the legend box is dragged or scrolled, because its coordinates are
                        // baked in at build time and go stale when the box moves.
                        if (series.m_ddLegendIconArea == null || viewRoundBase.m_legendBox.m_bDraggedByUser | bScrolling)
                        {
                            m_rd.MakeRectangle((new PointFloat(0.5f, 0.5f)).ToRenderingType(), (new PointFloat(iconX + iconWidth / 2, iconY)).ToRenderingType(), iconWidth, iconHeight, 0, (sb as AreaSeriesPolar).m_fillColor, (sb as AreaSeriesPolar).m_fillColor, ref series.m_ddLegendIconArea);
                        }

                        // The scissor rectangle is centred vertically on the icon row. With iconY
                        // = 20 and iconHeight = 10 it spans Y 15 to 25. The icon is drawn only if
                        // some part of it lies inside the legend box client area.
                        RectangleRD scissorRect = new RectangleRD(iconX, iconY - iconHeight / 2, iconWidth, iconHeight);
                        if (CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref scissorRect, false))
                        {
                            // The previous clip rectangle is saved and restored around each
                            // clipped draw, so the clip narrowed for this icon does not leak into
                            // later legend items or other chart elements.
                            RectangleRD saveClippingRect = m_rd.GetClipRect();  // #Rendering#17.6
                            m_rd.SetClipRect(scissorRect);
                            m_rd.DrawWithDrawData(series.m_ddLegendIconArea);
                            m_rd.SetClipRect(saveClippingRect);
                        }
                    }

                    if (series.m_bLineVisible)
                    {
                        if (series.m_ddLegendIconLine == null || viewRoundBase.m_legendBox.m_bDraggedByUser | bScrolling)
                        {
                            // The old line draw data is disposed before it is replaced, so the
                            // native resources behind it are not leaked when the icon is rebuilt.
                            DrawData.DisposeAndNull(ref series.m_ddLegendIconLine);
                            series.m_ddLegendIconLine = m_rd.MakeLegendIconLineDrawData(iconWidth, (new PointFloat[] { new PointFloat(iconX, iconY), new PointFloat(iconX + iconWidth, iconY) }).ToRenderingType(), false, (float)series.m_lineStyle.m_dWidth, ((LinePattern)series.m_lineStyle.m_enumPattern).ToRenderingType(), ((LineAntialias)series.m_lineStyle.m_enumAntiAliasing).ToRenderingType(), series.m_lineStyle.m_color.ToArgb(), LineJointMitering.Mitered, true, false);
                        }

                        RectangleRD scissorRect = new RectangleRD(iconX, iconY - iconHeight / 2, iconWidth, iconHeight);
                        if (CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref scissorRect, false))
                        {
                            RectangleRD saveClippingRect = m_rd.GetClipRect();  // #Rendering#17.6
                            m_rd.SetClipRect(scissorRect);
                            m_rd.DrawWithDrawData(series.m_ddLegendIconLine);
                            m_rd.SetClipRect(saveClippingRect);
                        }
                    }
                    if (series.m_bPointsVisible)
                    {
                        if (series.m_pointStyle.m_enumShape == Shape.Bitmap)
                        {
                            // A negative texture handle means no texture has been created yet. A
                            // disposed handle is recreated as well, so bitmap markers survive loss
                            // of the rendering device.
                            if (series.m_pointStyle.m_texture < 0 || m_rd.IsTextureDisposed(series.m_pointStyle.m_texture))
                            {
                                series.m_pointStyle.m_texture = m_rd.CreateTexture(series.m_pointStyle.m_bitmapData, series.m_pointStyle.m_iBitmapAlphaLevel);
                            }
                        }

                        if (series.m_ddLegendIconPoint == null || viewRoundBase.m_legendBox.m_bDraggedByUser | bScrolling)
                        {
                            // The point style is shared with the plotted series, so its size is
                            // shrunk to two thirds of the icon box only while the legend draw data
                            // is built and restored right after. For a 30 x 15 icon the marker is
                            // built at 20 x 10. Skipping the restore would resize every plotted
                            // point.
                            float orig_pointStyle_dWidth = (float)series.m_pointStyle.m_dWidth;
                            float orig_pointStyle_dHeight = (float)series.m_pointStyle.m_dHeight;
                            series.m_pointStyle.m_dWidth = iconWidth * 2 / 3.0;
                            series.m_pointStyle.m_dHeight = iconHeight * 2 / 3.0;

                            m_rd.MakeShapeListDrawData(ref series.m_ddLegendIconPoint, (new PointFloat[] { new PointFloat(iconX + iconWidth / 2, iconY) }).ToRenderingType(), series.m_pointStyle.ToPointShapeData(), !series.m_bUserInteraction, false, null, PointColoringTarget.Off);
                            series.m_pointStyle.m_dWidth = orig_pointStyle_dWidth;
                            series.m_pointStyle.m_dHeight = orig_pointStyle_dHeight;
                        }

                        RectangleRD scissorRect = new RectangleRD(iconX, iconY - iconHeight / 2, iconWidth, iconHeight);
                        if (CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref scissorRect, false))
                        {
                            RectangleRD saveClippingRect = m_rd.GetClipRect();  // #Rendering#17.6
                            m_rd.SetClipRect(scissorRect);
                            // Anti-aliasing is switched on only for the point marker and turned
                            // off again afterwards, leaving the renderer in its default state for
                            // the next draw.
                            m_rd.EnableAntiAlias(true);
                            m_rd.DrawWithDrawData(series.m_ddLegendIconPoint);
                            m_rd.EnableAntiAlias(false);
                            m_rd.SetClipRect(saveClippingRect);
                        }
                    }
                }

                // Sector series.
                else if (sb is Sector)
                {
                    Sector sector = sb as Sector;
                    if (sector.m_fillLegendIcon == null || viewRoundBase.m_legendBox.m_bDraggedByUser | bScrolling)
                    {
                        // The previous cloned fill is disposed before it is re-cloned. The clone
                        // is forced to stretch, so a bitmap fill fits the small icon instead of
                        // being tiled or clipped.
                        if (sector.m_fillLegendIcon != null) sector.m_fillLegendIcon.Dispose();
                        sector.m_fillLegendIcon = Fill.Clone(sector.m_fill, true);
                        if (sector.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            sector.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }

                    RectangleRD scissorRect = new RectangleRD(iconX, iconY - iconHeight / 2, iconWidth, iconHeight);
                    if (CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref scissorRect, false))
                    {
                        // Horizontal indent for Sector icons to compensate borderless bitmap fill (just makes them look better).
                        DrawRectFill(new RectangleRD(iconX + 3, (int)scissorRect.Y, iconWidth - 6, iconHeight), sector.m_fillLegendIcon, true, scissorRect);
                    }
                }
            }

            // Common series and Sector states.
            if (sb is SeriesBaseRound series2)
            {
                // Because && binds tighter than ||, an explicitly highlighted series is always
                // recoloured. Mouse-over recolours only when the legend box enables title
                // highlighting.
                if (series2.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBoxBase.m_bHighlightSeriesWhenMouseOverTitle || series2.IsHighlighted())
                {
                    color = legendBoxBase.m_colorHighlightSeriesTitle;
                }
            }
            else if (sb is Sector sector2)
            {
                if (sector2.m_interactionState == UserInteractiveObject.InteractionState.IdleOver && legendBoxBase.m_bHighlightSeriesWhenMouseOverTitle || sector2.IsHighlighted())
                {
                    color = legendBoxBase.m_colorHighlightSeriesTitle;
                }
            }

            // Draw title text.
            RectangleRD sizeRect = m_measureString(text, font);
            RectangleRD clippedRect = new RectangleRD(textX, textY, sizeRect.Width, sizeRect.Height);
            if (CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref clippedRect, false))
            {
                // Text is shortened only when clipping removed part of its width. A rectangle that
                // was clipped only vertically keeps the full text.
                if (clippedRect.Width < sizeRect.Width)
                {
                    FitTextInRectangle(ref text, font, m_measureString, ref clippedRect, textX);
                }

                // The rectangle that was actually drawn is stored for mouse hit-testing. When the
                // title is fully clipped away it is cleared to empty, so hidden entries cannot be
                // clicked.
                if (sb is SeriesBaseRound)
                {
                    (sb as SeriesBaseRound).m_lbMouseObject.m_rectLegendBoxTitleText = new RectangleRD((int)clippedRect.X, (int)clippedRect.Y, (int)clippedRect.Width, (int)clippedRect.Height);
                }
                else if (sb is Sector)
                {
                    (sb as Sector).m_lbMouseObject.m_rectLegendBoxTitleText = new RectangleRD((int)clippedRect.X, (int)clippedRect.Y, (int)clippedRect.Width, (int)clippedRect.Height);
                }

                // Text is only queued here, not drawn. The caller renders the batch later, after
                // icons and check boxes.
                listBatchTexts.Add(new BatchTextDrawItem(legendBoxBase, null, text, (new PointFloat(textX, textY)).ToRenderingType(), font, color, Alignment.Far.ToRenderingType(), Alignment.Far.ToRenderingType(), 0, ref clippedRect));
            }
            else
            {
                if (sb is SeriesBaseRound)
                {
                    (sb as SeriesBaseRound).m_lbMouseObject.m_rectLegendBoxTitleText = RectangleRD.Empty;
                }
                else if (sb is Sector)
                {
                    (sb as Sector).m_lbMouseObject.m_rectLegendBoxTitleText = RectangleRD.Empty;
                }
            }

            // Draw check box.
            if (drawCheckBox)
            {
                bool bSeriesVisible = false;
                if (sb is SeriesBaseRound)
                {
                    // The check box rectangle is recorded for hit-testing even when it is clipped
                    // out of view, unlike the title rectangle.
                    bSeriesVisible = (sb as SeriesBaseRound).m_bVisible;
                    (sb as SeriesBaseRound).m_lbMouseObject.m_rectLegendCheckBox = new RectangleRD(checkBoxX, checkBoxY, checkBoxSize, checkBoxSize);
                }
                else if (sb is Sector)
                {
                    bSeriesVisible = (sb as Sector).m_bVisible;
                    (sb as Sector).m_lbMouseObject.m_rectLegendCheckBox = new RectangleRD(checkBoxX, checkBoxY, checkBoxSize, checkBoxSize);
                }

                RectangleRD scissorRect = new RectangleRD(checkBoxX, checkBoxY, checkBoxSize, checkBoxSize);
                if (CheckRectangleAgainstLegendBoxClientArea(legendBoxBase, ref scissorRect, false))
                {
                    RectangleRD saveClippingRect = m_rd.GetClipRect();  // #Rendering#17.6
                    m_rd.SetClipRect(scissorRect);
                    m_rd.DrawCheckBox(checkBoxX, checkBoxY, checkBoxSize, legendBoxBase.m_iLegendBoxCheckBoxBorderWidth, bSeriesVisible, viewRoundBase.m_legendBox.m_colorCheckBox, viewRoundBase.m_legendBox.m_colorCheckMark);
                    m_rd.SetClipRect(saveClippingRect);
                }
            }
        }

        private void DrawRoundSeriesTitle(AxisRoundBase axis, RoundItemBase series)
        {
            PointFloat titleLocation = series.m_titleLocation;
            // A NaN coordinate is the only value not equal to itself, so this returns when the
            // title has no valid location yet and nothing is drawn or hit-tested.
            if (series.m_titleLocation != series.m_titleLocation)
            {
                return;
            }

            RoundSeriesTitle title = series.m_title;
            ViewRoundBase parentView = axis.m_ViewBase;
            List<BatchTextDrawItem> listTitleTexts = new List<BatchTextDrawItem>();

            // Measure with GDI if still empty. Needed e.g. if title is changed while chart is running.
            if (title.m_rectTextMeasured == RectangleRD.Empty)
            {
                title.m_rectTextMeasured = m_measureString(title.m_strTitleText, title.m_font);
            }

            // Create batch draw item.
            // No anchoring - the text is always centered to the location in Polar and SmithChart views.
            // Alignment
            PointFloat pointAnchorCoordinates = new PointFloat(titleLocation.X + title.m_pointOffset.m_iX, titleLocation.Y + title.m_pointOffset.m_iY);
            Alignment horizontalAlign = Alignment.Center, verticalAlign = Alignment.Center;

            // Calculate title draw position and clip it to ChartArea.
            if (title.m_bDraggedByUser)
            {
                // A title dragged by the user ignores the series location and its offset. The axis
                // computes the position instead.
                pointAnchorCoordinates = axis.CalculateDraggedTitlePositionRound(title).ToChartType();
            }
            BatchTextDrawItem titleText = new BatchTextDrawItem(title, title, title.m_strTitleText, pointAnchorCoordinates.ToRenderingType(), title.m_font, title.m_color, horizontalAlign.ToRenderingType(), verticalAlign.ToRenderingType(), title.m_dAngle, ref title.m_rectTextMeasured);

            // Highlight if needed.
            if (parentView.m_mousedObject.Item == title && title.m_mouseHighlight != MouseHighlight.Default)
            {
                titleText.m_color = MouseTitleHighlightColor(title);
            }
            // Create shadow for text if enabled before the title itself.
            // Currently shadow options are shared between all texts.
            listTitleTexts.AddRange(title.m_shadow.MakeShadowBatchTextDrawItems(titleText));

            // Draw title.
            listTitleTexts.Add(titleText);

            // Set title rectangle to mouse interactable object.
            PointFloat textCenterPoint = CalcCenterPointOfBatchTextDrawItem(titleText, m_measureString).ToChartType();
            // The hit rectangle has the measured size and is centred on the text's actual centre.
            // Its integer copy is truncated toward zero.
            RectangleRD textRect = new RectangleRD(textCenterPoint.X - title.m_rectTextMeasured.Width / 2, textCenterPoint.Y - title.m_rectTextMeasured.Height / 2, title.m_rectTextMeasured.Width, title.m_rectTextMeasured.Height);
            title.m_rectDraw = new RectangleRD((int)textRect.Left, (int)textRect.Top, (int)textRect.Width, (int)textRect.Height);
            title.UpdateDrawRectWPF();
            // Draw transparent rectangles for mouse interaction.
            DrawRectFillRotatedBordered(textRect, (new PointFloat(0.5f, 0.5f)).ToRenderingType(), title.m_fill, false, RectangleRD.Empty, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.m_color1, title.m_border.m_color2, false);

            // RenderingBatch
            parentView.m_listRoundSeriesTitles.AddRange(listTitleTexts);
            m_rd.DrawRotatedStringBatch(listTitleTexts, false);
        }

        /// <summary>
        /// Common annotation drawing method for Round chart styles.
        /// </summary>
        /// <param name="annotation">Reference to annotation instance.</param>
        /// <param name="listAnnotationTexts">Reference to <see cref="List{T}"/> that the results are saved to.</param>
        private void DrawAnnotationRound(AnnotationBase annotation, ref List<BatchTextDrawItem> listAnnotationTexts)
        {
            if (!annotation.m_bVisible)
            {
                return;
            }

            // --- Rebuild drawdata if out of sync. ---
            if (annotation.m_aIsDrawDataDirty[0])
            {
                // Only the first dirty flag is checked here. The -1 arguments are passed through
                // unchanged to the rebuild.
                annotation.RebuildDrawData(-1d, -1d, 0);
            }

            // --- Draw ---
            m_rd.SetClipRect(RectangleRD.Empty);

            RenderNonViewXYAnnotationFillBorderTextAndNibs(annotation, listAnnotationTexts);
        }

        /// <summary>
        /// Draws a Smith Chart.
        /// </summary>
        private void DrawSmithChart()
        {
            // Reset deferred call #DeferredRenderingCalls#.
            m_rd.InitializeXYDraw();
            // Return if there is no SmithView to draw.
            if (this.m_viewSmith == null)
            {
                return;
            }
            // Populate FreeDrawData parent system (Smith).
            this.m_viewSmith.SetSubNodeOwners(this);

            // Perform running system checks before draw.
            this.m_viewSmith.MakePreRenderChecks();

            // Free data identified by last frame.
            if (this.m_viewSmith.m_enumFreeDrawDataTypeTarget.HasFlag(FreeDrawDataTypeTarget.LegendBoxIcon))
            {
                // Free pending legend box icon data.
                this.m_viewSmith.PendingFreeLegendBoxIconData();
            }

            // Anti-aliasing is enabled only for levels above 1. The cast to uint makes a negative
            // level count as a large value.
            m_rd.EnableAntiAlias(1 < (uint)this.m_renderOptions.m_uiAntiAliasLevel);

            // Determine Rendering state
            if (this.m_viewSmith.UpdateViewItemCount())
            {
                this.m_viewSmith.FreeAllLegendBoxIconData();
            }

            try
            {
                // Clear rendering buffers.
                if (this.m_bUseGDI)
                {
                    // With GDI interop the clip is first reset to the full view size, so the
                    // background clears the whole surface.
                    RectangleRD rect = new RectangleRD(0, 0, (float)this.m_viewSmith.ViewSize.X, (float)this.m_viewSmith.ViewSize.Y);
                    m_rd.SetClipRect(rect);
                }

                DrawBackground();

                // Calculate LegendBox rendering specs.
                LegendBoxRenderingSpecsBase legendBoxRenderingSpecs = this.m_viewSmith.CalculateLegendBoxRenderingSpecs(m_fDPIXCoeff, m_measureString);

                m_rd.SetMargins(this.m_viewSmith.m_iMarginLeft, this.m_viewSmith.m_iMarginTop, this.m_viewSmith.m_iMarginRight, this.m_viewSmith.m_iMarginBottom);

                this.DrawSmithInit();

                // Another way to interpret these margins are as extra extensions to the Points Rendering area than "shrinking".
                // IF this clipping would be turned off, then when zooming or panning/scrolling the view, an item would suddenly
                // disappear when it would cross the margin point away from the area.
                RectangleRD saveClippingRect = this.m_viewSmith.SetMarginClipping();

                DrawRoundBackground(this.m_viewSmith);

                // The grid is requested both before and after the series. Each call draws only
                // when its flag matches the axis GridVisibilityOrder, so the grid appears exactly
                // once, either behind or in front of the series.
                DrawSmithGrid(true);

                DrawSmithSeries();

                DrawGridLabels();

                DrawSmithGrid(false);

                DrawRoundZoomElements(this.m_viewSmith);

                DrawSmithAxes();

                DrawSmithChartAxisEventMarkers();

                this.m_viewSmith.SetMarginClipping(saveClippingRect);

                // All drawn items ABOVE this line will be clipped by the margin.

                // Actual clipping is performed, if enabled, in viewSmith.
                // Draw margins if enabled.
                this.m_viewSmith.DrawMarginEdge();

                DrawSmithAnnotations();

                // This draws a legend box that is attached to any view, not the chart area directly. It contains all LegendBox entries.
                DrawSmithViewLegendBox(legendBoxRenderingSpecs);

                // Draw data cursor.
                if (this.m_rd != null && this.m_rd.IsValidDevice() && this.m_viewSmith != null && this.m_viewSmith.m_dataCursor != null && this.m_viewSmith.m_dataCursor.m_bVisible && this.m_bMouseIsOver)
                {
                    PointFloat saveClientCoordinate = new PointFloat((float)this.m_d2UserInteractiveDeviceEventCoord.X, (float)this.m_d2UserInteractiveDeviceEventCoord.Y);
                    this.m_viewSmith.m_dataCursor.SetSubNodeOwners(this.m_viewSmith);
                    this.RenderDataCursor(this.m_viewSmith.m_dataCursor, saveClientCoordinate.ToRenderingType(), false);
                }

                // Mark chart drawn.
                this.m_viewSmith.MarkDrawn();
            }
            catch (Exception ex)
            {
                // A drawing failure is reported as a warning instead of being thrown. The code
                // after this catch still resets anti-aliasing and fires margin events.
                HandleChartMessage(MessageSeverity.Warning, MessageType.DrawingOfImageFailed, this, ex.ToString(), ex.StackTrace, false, ex);
            }
            m_rd.EnableAntiAlias(false);

            // Notify margin changes.
            this.m_viewSmith.FireMarginChangeEvent();
        }

        private void DrawDebugStuff()
        {
            Thickness margins = m_viewSmith.Margins;
            // The chart area is the view size minus the margins on each side. A 400 wide view with
            // 10 px left and right margins gives a 380 px area starting at X 10.
            RectangleRD chartArea = new RectangleRD((float)margins.Left, (float)margins.Top, (float)(this.m_viewSmith.ViewSize.X - margins.Right - margins.Left), (float)(this.m_viewSmith.ViewSize.Y - margins.Bottom - margins.Top));
            float midX = chartArea.Width / 2f + chartArea.Left, midY = chartArea.Height / 2f + chartArea.Top;

            // Draw debug axes
            DrawLine(new PointFloat(midX, chartArea.Top), new PointFloat(midX, chartArea.Bottom), ColorRD.Red);
            DrawLine(new PointFloat(chartArea.Left, midY), new PointFloat(chartArea.Right, midY), ColorRD.Red);

            // Draw debug chart area
            DrawLine(new PointFloat(chartArea.Left, chartArea.Top), new PointFloat(chartArea.Left, chartArea.Bottom), ColorRD.Red);
            DrawLine(new PointFloat(chartArea.Left, chartArea.Top), new PointFloat(chartArea.Right, chartArea.Top), ColorRD.Red);
            DrawLine(new PointFloat(chartArea.Left, chartArea.Bottom), new PointFloat(chartArea.Right, chartArea.Bottom), ColorRD.Red);
            DrawLine(new PointFloat(chartArea.Right, chartArea.Top), new PointFloat(chartArea.Right, chartArea.Bottom), ColorRD.Red);

            // Draw user debug stuff
            if (ViewSmith.m_DebugDD != null)
            {
                foreach (DrawData dd in ViewSmith.m_DebugDD)
                {
                    m_rd.DrawWithDrawData(dd);
                }
            }
        }

        /// <summary>
        /// Draw initialization for SmithChart.
        /// </summary>
        private void DrawSmithInit()
        {
            this.m_dSmithAvailableDiameter = this.m_viewSmith.m_dOuterDiameter;
        }

        /// <summary>
        /// Draw SmithChart grid.
        /// </summary>
        /// <param name="behind">
        /// <c>true</c> to draw grid lines behind the series, <c>false</c> to draw grid lines above series.
        /// </param>
        private void DrawSmithGrid(bool behind)
        {
            AxisSmith axis = this.m_viewSmith.Axis;
            if (!axis.m_bVisible)
            {
                return;
            }

            bool bDrawGridLines = behind == (axis.GridVisibilityOrder == GridVisibilityOrder.BehindSeries);

            // Rebuild drawdata if out of sync.
            if (axis.IsGridDrawDataDirty)
            {
                // Grid draw data is rebuilt even on the pass that draws nothing, so the pass that
                // does draw always finds it up to date.
                axis.RebuildGridDrawData();
            }

            if (!bDrawGridLines)
            {
                return;
            }

            m_rd.EnableAntiAlias(axis.m_bAntialiasing);

            // Unit circles
            if (axis.m_ddGridReal != null)
            {
                foreach (DrawData dd in axis.m_ddGridReal)
                {
                    m_rd.DrawWithDrawData(dd);
                }
            }

            if (axis.m_ddGridImg != null)
            {
                foreach (DrawData dd in axis.m_ddGridImg)
                {
                    m_rd.DrawWithDrawData(dd);
                }
            }

            // Intersection lines.
            m_rd.DrawWithDrawData(axis.m_ddIntersection);
            m_rd.DrawWithDrawData(axis.m_ddMidIntersection);

            // Outer circle
            if (axis.m_ddOuterCircle != null)
            {
                m_rd.DrawWithDrawData(axis.m_ddOuterCircle);
            }

            // Angular grid.
            if (axis.m_gridOptionsAngular != null && axis.m_gridOptionsAngular.m_bVisible && axis.m_ddGridAngular != null)
            {
                m_rd.DrawWithDrawData(axis.m_ddGridAngular);
            }

            // Angle ticks and labels
            if (axis.m_ddAngularTicks != null)
            {
                m_rd.DrawWithDrawData(axis.m_ddAngularTicks);
            }

            if (axis.m_listAngleTexts != null)
            {
                m_rd.DrawRotatedStringBatch(axis.m_listAngleTexts, false);
            }
        }

        /// <summary>
        /// Draws a line between two points.
        /// </summary>
        internal void DrawLine(PointFloat pfa, PointFloat pfb, ColorRD color)
        {
            PointFloat[] data = new PointFloat[] { pfa, pfb };
            // Temporary draw data is created for every call and disposed right after drawing.
            // Nothing is cached, so frequent calls pay the full build cost every time.
            DrawData ddLines = m_rd.MakeLineDrawData(data.ToRenderingType(), false, 5, LinePattern.Solid.ToRenderingType(), 1, LineAntialias.Normal.ToRenderingType(), color.ToArgb(), LineJointMitering.Mitered, false, false);
            m_rd.DrawWithDrawData(ddLines);
            ddLines.Dispose();
        }

        #endregion Other
        #endregion Methods
    }
}
