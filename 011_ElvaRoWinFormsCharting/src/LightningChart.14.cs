/*
 * Renders legend entries for round views, series titles and annotations, and the whole frame of
 * the Smith view with its axis grid, amplitude axis, title and units. Most methods build
 * RenderShape or VisualsFormattedText objects and pass them to the shared renderer m_rd. Legend
 * icon shapes are cached on the series or sector objects and rebuilt only when the legend content
 * changes or a legend scrollbar is enabled. DrawViewSmithScaleMarks runs the Smith frame in a
 * fixed order: background, annotations, grid behind series, series, cursors, grid in front,
 * markers, amplitude lines, legend, license, watermark and data cursor. Measured and clipped text
 * rectangles are written back onto titles, units and legend entries.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingEngine.DesktopApp;
using ElvaRo.RenderingEngine.DirectX;
using ElvaRo.RenderingEngine.DirectX.Legacy;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Appearance;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Exceptions;
using ElvaRo.WinForms.Charting.Grids;
using ElvaRo.WinForms.Charting.Helpers;
using ElvaRo.WinForms.Charting.Interpolations;
using ElvaRo.WinForms.Charting.Messaging;
using ElvaRo.WinForms.Charting.SeriesAxy;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.WinForms.Charting.SeriesRound;
using ElvaRo.WinForms.Charting.SeriesSmith;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Visuals;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewAxy;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Views.ViewRound;
using ElvaRo.WinForms.Charting.Views.ViewSmith;
using ElvaRo.WinForms.Charting.Volume;
using System;
using System.Collections.Generic;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// Draws one legend entry of a round view: the icon (area, line and point shapes for round
        /// series, a rectangle fill for sectors) when icons are shown, then the text, then the
        /// optional visibility dot. The text is not drawn directly; it is appended to textVisuals
        /// so the caller can hand the whole list to the renderer. The color parameter is a local
        /// copy, so the highlight color chosen here affects only this entry's text. Each drawn part
        /// is first clipped by ClipByLegendRectangle and skipped when that returns false.
        /// </summary>
        private void DrawLegendIcon(LegendBoxBase lb, object obj, string textMessage, ColorRD color, FontProps fontProperties,
            int dotLeft, int dotTop, int dotDiameter,
            int iconAreaLeft, int iconAreaTop, int iconAreaWidth, int iconAreaHeight, int textAreaLeft, int textAreaTop,
            bool drawVisibilityDot, ref List<VisualsFormattedText> textVisuals)
        {
            ViewRoundBase viewRound = null;
            // The method uses the view held in oapbi, not anything reached through lb, so nothing
            // at all is drawn for this entry unless oapbi is a ViewRoundBase.
            if (oapbi is ViewRoundBase == false)
            {
                return;
            }

            viewRound = oapbi as ViewRoundBase;

            // Only the icon part depends on m_bShowIcons; the highlight color, text and visibility
            // dot below are handled either way.
            if (viewRound.m_legendBox.m_bShowIcons)
            {
                // With an enabled horizontal or vertical scrollbar the entry may have moved inside
                // the legend, so each cached icon shape is rebuilt on every call instead of being
                // reused.
                bool scrollbarsPresent = false;
                if (lb.m_horizontalScrollBar != null && lb.m_horizontalScrollBar.m_scrollBarVisibility != ScrollBarVisibility.Disabled)
                {
                    scrollbarsPresent = true;
                }
                if (lb.m_verticalScrollBar != null && lb.m_verticalScrollBar.m_scrollBarVisibility != ScrollBarVisibility.Disabled)
                {
                    scrollbarsPresent = true;
                }

                if (obj is SeriesBaseRound)
                {
                    SeriesBaseRound serie = obj as SeriesBaseRound;

                    // Polar area series get an extra filled-area icon drawn beneath the line and
                    // point icons. Its shape is passed by ref to AreaDataPolar and rebuilt under
                    // the same three conditions as the other icons.
                    if (obj is AreaSeriesPolar)
                    {
                        // create rendering data to enable optimized rendering
                        if ((serie.m_shapeLegendIcon == null) || viewRound.m_legendBox.m_bWholeLegendContentChange || scrollbarsPresent)
                        {
                            m_rd.AreaDataPolar(new PointFloat(0.5f, 0.5f), new PointFloat(iconAreaLeft + iconAreaWidth / 2, iconAreaTop), iconAreaWidth, iconAreaHeight, 0, (obj as AreaSeriesPolar).m_baseLevel, (obj as AreaSeriesPolar).m_baseLevel, ref serie.m_shapeLegendIcon);
                        }
                        // The icon rectangle is vertically centred on iconAreaTop. Example:
                        // iconAreaTop 40 and iconAreaHeight 15 give a top of 40 - 7 = 33 (integer
                        // division) and a height of 15.
                        RectangleRD rcIcon = new RectangleRD(iconAreaLeft, iconAreaTop - iconAreaHeight / 2, iconAreaWidth, iconAreaHeight);
                        if (ClipByLegendRectangle(lb, ref rcIcon, false) == true)
                        {
                            // The renderer's clip rectangle is saved, narrowed to the clipped icon
                            // and then put back, so the icon cannot spill past the legend box and
                            // later drawing keeps the previous clip.
                            RectangleRD rcBak = m_rd.GetClipRect();
                            m_rd.SetClipRect(rcIcon);
                            m_rd.DrawShape(serie.m_shapeLegendIcon);
                            m_rd.SetClipRect(rcBak);
                        }
                    }


                    if (serie.m_bLineVisible)
                    {
                        // create rendering data to enable optimized rendering
                        if ((serie.m_lineLegendIcon == null) || viewRound.m_legendBox.m_bWholeLegendContentChange || scrollbarsPresent)
                        {
                            // The old cached line shape is disposed before being replaced, so
                            // rebuilding on every frame with scrollbars does not leave the
                            // previous shapes undisposed.
                            serie.m_lineLegendIcon?.Dispose();
                            serie.m_lineLegendIcon = m_rd.Lines(new PointFloat[]
                            {
                            new PointFloat(iconAreaLeft, iconAreaTop),
                            new PointFloat(iconAreaLeft+iconAreaWidth, iconAreaTop)
                            }, false, (float)serie.m_lineStyle.m_dWidth, (LinePatternRD)serie.m_lineStyle.m_enumPattern, serie.m_lineStyle.m_iPatternScale, (Antialias)serie.m_lineStyle.m_enumAntiAliasing, serie.m_lineStyle.m_color.ToColorRef(), SurfaceStyle.Solid, true, false);
                        }

                        RectangleRD rcIcon = new RectangleRD(iconAreaLeft, iconAreaTop - iconAreaHeight / 2, iconAreaWidth, iconAreaHeight);
                        if (ClipByLegendRectangle(lb, ref rcIcon, false) == true)
                        {
                            RectangleRD rcBak = m_rd.GetClipRect();
                            m_rd.SetClipRect(rcIcon);
                            m_rd.DrawShape(serie.m_lineLegendIcon);
                            m_rd.SetClipRect(rcBak);
                        }
                    }


                    if (serie.m_bPointsVisible)
                    {
                        // A bitmap point shape needs a valid bitmap index for the current
                        // production frame. A negative index or storage the renderer reports as
                        // invalid makes it load the bitmap again from m_pointBitmapPath.
                        if (serie.m_pointStyle.m_enumShape == Shape.Bitmap && (serie.m_pointStyle.m_pointBitmap < 0 || !m_rd.IsBitmapStorageValidForProductionFrame(serie.m_pointStyle.m_pointBitmap)))
                        {
                            serie.m_pointStyle.m_pointBitmap = m_rd.CreateRenderingBitmap(serie.m_pointStyle.m_pointBitmapPath, serie.m_pointStyle.m_iBitmapAlphaLevel);
                        }

                        if ((serie.m_pointLegendIcon == null) || viewRound.m_legendBox.m_bWholeLegendContentChange || scrollbarsPresent)
                        {
                            // The point size is swapped for two thirds of the icon area just while
                            // the shape is built, then restored so the series' own points keep
                            // their size. Example: a 24 x 15 icon area gives a 16 x 10 point.
                            float savedWid = (float)serie.m_pointStyle.m_dWidth,
                                  savedHgt = (float)serie.m_pointStyle.m_dHeight;
                            serie.m_pointStyle.m_dWidth = 2.0 * iconAreaWidth / 3.0;
                            serie.m_pointStyle.m_dHeight = 2.0 * iconAreaHeight / 3.0;
                            m_rd.Points(ref serie.m_pointLegendIcon, new PointFloat[] { new PointFloat(iconAreaLeft + iconAreaWidth / 2, iconAreaTop) }, PointStyleConverter.GetPointStyleCore(serie.m_pointStyle), !serie.m_bUserInteraction, false, null, PointColoringTarget.Off);
                            serie.m_pointStyle.m_dWidth = savedWid;
                            serie.m_pointStyle.m_dHeight = savedHgt;
                        }
                        RectangleRD rcIcon = new RectangleRD(iconAreaLeft, iconAreaTop - iconAreaHeight / 2, iconAreaWidth, iconAreaHeight);
                        if (ClipByLegendRectangle(lb, ref rcIcon, false) == true)
                        {
                            RectangleRD rcBak = m_rd.GetClipRect();
                            m_rd.SetClipRect(rcIcon);
                            // Anti-aliasing is switched on only for the point icon and afterwards
                            // set to false, not back to any earlier setting.
                            m_rd.SetAntialias(true);
                            m_rd.DrawShape(serie.m_pointLegendIcon);
                            m_rd.SetAntialias(false);
                            m_rd.SetClipRect(rcBak);
                        }
                    }
                }
                else if (obj is Sector)
                {
                    Sector sector = (Sector)obj;
                    if (sector.m_fillLegendIcon == null || viewRound.m_legendBox.m_bWholeLegendContentChange || scrollbarsPresent)
                    {
                        // The cached fill is a clone of the sector fill, so changes made here,
                        // such as forcing a stretched bitmap layout, do not alter the sector's
                        // real fill.
                        if (sector.m_fillLegendIcon != null)
                        {
                            sector.m_fillLegendIcon.Dispose();
                        }
                        sector.m_fillLegendIcon = Fill.Clone(sector.m_fill, true);
                        if (sector.m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
                        {
                            // Stretch layout makes a bitmap fill cover the whole small icon
                            // rectangle.
                            sector.m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                        }
                    }
                    RectangleRD rcIcon = new RectangleRD(iconAreaLeft, iconAreaTop - iconAreaHeight / 2, iconAreaWidth, iconAreaHeight);
                    if (ClipByLegendRectangle(lb, ref rcIcon, false) == true)
                    {
                        // The sector fill is inset 3 pixels on the left and right, so a
                        // 24-pixel-wide icon area draws an 18-pixel-wide fill, and the clipped
                        // icon rectangle is passed as its clip.
                        this.RenderRectFill(new RectangleRD(iconAreaLeft + 3, (int)rcIcon.Y, iconAreaWidth - 6, iconAreaHeight), sector.m_fillLegendIcon, true, rcIcon);
                    }
                }
            }



            if (obj is SeriesBaseRound)
            {
                SeriesBaseRound serie = obj as SeriesBaseRound;
                // The text switches to the legend highlight color when the mouse hovers over the
                // entry and title hovering is enabled, or when the series is highlighted by other
                // means.
                if (
                    (serie.nvjff == UserInteractiveObject.InteractionState.IdleOver && lb.m_bHighlightSeriesWhenMouseOverTitle)
                    || (serie.IsHighlighted())
                    )
                {
                    color = lb.HighLightColor;
                }
            }
            else if (obj is Sector)
            {
                Sector sector = obj as Sector;
                if (
                    (sector.nvjff == UserInteractiveObject.InteractionState.IdleOver && lb.m_bHighlightSeriesWhenMouseOverTitle)
                    || (sector.IsHighlighted())
                    )
                {
                    color = lb.HighLightColor;
                }
            }


            // The text is measured at full size with oapfv and placed at the text area origin,
            // then clipped against the legend box.
            RectangleRD drawingRect = oapfv(textMessage, fontProperties);
            RectangleRD textRect = new RectangleRD(textAreaLeft, textAreaTop, drawingRect.Width, drawingRect.Height);
            if (ClipByLegendRectangle(lb, ref textRect, false) == true)
            {
                // A clipped width smaller than the measured width means the text is cut off, so
                // the string is shortened to fit the remaining width before it is queued.
                if (textRect.Width < drawingRect.Width) //partially hidden
                {
                    ShortenStringToFit(ref textMessage, fontProperties, oapfv, ref textRect, textAreaLeft);
                }

                // The clipped text rectangle, truncated to whole numbers, is stored on the entry.
                // When the text is clipped away entirely the stored rectangle is RectangleRD.Empty
                // instead.
                if (obj is SeriesBaseRound)
                {
                    (obj as SeriesBaseRound).m_legendBoxEntry.legendBoxLegendClipRect = new RectangleRD((int)textRect.X, (int)textRect.Y, (int)textRect.Width, (int)textRect.Height);
                }
                else if (obj is Sector)
                {
                    (obj as Sector).m_legendBoxEntry.legendBoxLegendClipRect = new RectangleRD((int)textRect.X, (int)textRect.Y, (int)textRect.Width, (int)textRect.Height);
                }

                textVisuals.Add(new VisualsFormattedText(lb, null, textMessage, new PointFloat(textAreaLeft, textAreaTop), fontProperties, color, Alignment.TopLeft, Alignment.TopLeft, 0.0, ref textRect));
            }
            else
            {
                if (obj is SeriesBaseRound)
                {
                    (obj as SeriesBaseRound).m_legendBoxEntry.legendBoxLegendClipRect = RectangleRD.Empty;
                }
                else if (obj is Sector)
                {
                    (obj as Sector).m_legendBoxEntry.legendBoxLegendClipRect = RectangleRD.Empty;
                }
            }

            // The visibility dot is filled with one of two legend colors depending on m_bVisible.
            // The entry keeps the unclipped dot rectangle in legendBoxOriginalRect even when the
            // drawn dot is clipped.
            if (drawVisibilityDot)
            {
                bool seriesVisibility = false;
                if (obj is SeriesBaseRound)
                {
                    seriesVisibility = (obj as SeriesBaseRound).m_bVisible;
                    (obj as SeriesBaseRound).m_legendBoxEntry.legendBoxOriginalRect = new RectangleRD(dotLeft, dotTop, dotDiameter, dotDiameter);
                }
                else if (obj is Sector)
                {
                    seriesVisibility = (obj as Sector).m_bVisible;
                    (obj as Sector).m_legendBoxEntry.legendBoxOriginalRect = new RectangleRD(dotLeft, dotTop, dotDiameter, dotDiameter);
                }


                RectangleRD rcIcon = new RectangleRD(dotLeft, dotTop, dotDiameter, dotDiameter);
                if (ClipByLegendRectangle(lb, ref rcIcon, false) == true)
                {
                    RectangleRD rcBak = m_rd.GetClipRect();
                    m_rd.SetClipRect(rcIcon);
                    m_rd.DrawDot(dotLeft, dotTop, dotDiameter, lb.BackColor, seriesVisibility, viewRound.m_legendBox.m_colorLegendBoxPointSeriesVisible, viewRound.m_legendBox.m_colorLegendBoxPointSeriesNotVisible);
                    m_rd.SetClipRect(rcBak);
                }
            }
        }

        /// <summary>
        /// Queues the title text of one round series, with its shadows, at the series position or
        /// at the axis-defined point, and draws its fill and border rotated by the title angle.
        /// </summary>
        private void DoSeriesTitleDraw(Axes.AxisRoundBase axis, SeriesBaseRound serie)
        {
            PointFloat posInPixels = serie.Position;
            if (serie.Position != serie.Position)
            {
                // Not positioned inside visible range!
                return;
            }

            RoundSeriesTitle title = serie.m_title;

            ViewRoundBase viewRound = axis.m_ViewBase;

            List<VisualsFormattedText> sl = new List<VisualsFormattedText>();
            // The unrotated text rectangle is measured once and cached on the title, and it is
            // only measured again after it has been reset to Empty.
            if (title.m_txtRectOriginal == RectangleRD.Empty)
            {
                title.m_txtRectOriginal = oapfv(title.m_strTitleText, title.m_fontProps);
            }
            // By default the title sits at the series position shifted by the title's pixel
            // offset; with m_bTitleAttacheToPoint the axis supplies the position and the offset is
            // not applied.
            PointFloat origin = new PointFloat(posInPixels.X + (float)title.m_pointOffset.m_iX, posInPixels.Y + (float)title.m_pointOffset.m_iY);

            Alignment alignment = Alignment.Center;
            Alignment lineSpacingAlignment = Alignment.Center;
            if (title.m_bTitleAttacheToPoint)
            {
                origin = axis.GetSeriesTitlePos(title);
            }

            VisualsFormattedText fmt = new VisualsFormattedText(title, title, title.m_strTitleText, origin, title.m_fontProps, title.m_fontColor, alignment, lineSpacingAlignment, title.m_dAngle, ref title.m_txtRectOriginal);
            // Only when the view's current highlight object is this very title object and
            // highlighting is not Off does the text get a forced highlight color.
            if (object.ReferenceEquals(viewRound.m_mouseState.highlightObj, title) && title.m_mouseHighlight != Highlight.Off)
            {
                fmt.forceHighlight = GetSeriesHighlightColor(title);
            }
            // The shadow visuals are added to the list before the text itself, so they come ahead
            // of it in the list handed to the renderer.
            sl.AddRange(title.m_shadow.BuildShadow(fmt));

            sl.Add(fmt);
            PointFloat trans = CalculateTranslationForTextFielRotation(fmt, oapfv);

            // The fill rectangle is centred on the translated text position. Example: a
            // translation of (100, 50) and a 40 x 12 text give a rectangle at (80, 44) sized 40 x
            // 12. Its integer copy is kept on the title as m_txtRectZoomed.
            RectangleRD txtRectZoomed = new RectangleRD(trans.X - title.m_txtRectOriginal.Width / 2.0f, trans.Y - title.m_txtRectOriginal.Height / 2.0f, title.m_txtRectOriginal.Width, title.m_txtRectOriginal.Height);
            title.m_txtRectZoomed = new RectangleRD((int)txtRectZoomed.Left, (int)txtRectZoomed.Top, (int)txtRectZoomed.Width, (int)txtRectZoomed.Height);


            RectangleRD rcBorder = new RectangleRD(txtRectZoomed.Left, txtRectZoomed.Top, txtRectZoomed.Width, txtRectZoomed.Height);
            // The fill and border are rendered around the centre (0.5, 0.5) of the rectangle at
            // the title angle, so the box turns with the rotated text.
            RenderRectFill(rcBorder, new PointFloat(0.5f, 0.5f), title.m_fill, false, RectangleRD.Empty, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.m_color, title.m_border.m_hatchFillColor, false);

            // The same visuals are kept on the view's m_visuals list as well as sent to the
            // renderer.
            viewRound.m_visuals.AddRange(sl);
            m_rd.SetVisuals(sl, returnToIdlePosition: false);
        }


        /// <summary>
        /// Draws a single annotation into the shared text list, skipping hidden annotations and
        /// refreshing its pixel position first when its first invalidation flag is set.
        /// </summary>
        private void DoAnnotationDraw(AnnotationBase annotxy, ref List<VisualsFormattedText> textVis)
        {
            if (annotxy.m_bVisible == false)
            {
                return;
            }

            if (annotxy.m_bInvalidated[0])
            {
                annotxy.ConvertValueToPoint(-1, -1, 0);
            }

            // The clip rectangle is reset to RectangleRD.Empty before DoAnnot, so a clip left by
            // earlier drawing does not carry over.
            m_rd.SetClipRect(RectangleRD.Empty);
            DoAnnot(annotxy, textVis);
        }

        /// <summary>
        /// Renders one full frame of the Smith view. The view is prepared first: axes updated,
        /// automatic properties recalculated after a calculation error, and everything recalculated
        /// when auto redraw is on. After that, each layer is drawn in order inside a try block.
        /// </summary>
        private void DrawViewSmithScaleMarks()
        {
            // BeginOfFrame is called on the renderer before the null check, so it runs even when
            // there is no Smith view to draw.
            m_rd.BeginOfFrame();
            if (m_viewSmith == null)
            {
                return;
            }
            m_viewSmith.BeginOfDraw(this);
            m_viewSmith.UpdateAxes();
            if (m_viewSmith.m_errorInfos.HasFlag(ErrorInfos.CalculationError))
            {
                m_viewSmith.RecalculateAutoProps();
            }

            // Anti-aliasing is enabled only for an anti-alias level above 1.
            m_rd.SetAntialias(m_renderOptions.m_uiAntiAliasLevel > 1);

            if (m_viewSmith.AutoRedraw())
            {
                m_viewSmith.Recalculate();

            }
            try
            {
                // When oapfg is set, the background is clipped to the rectangle from the origin to
                // m_picturePlot.
                if (this.oapfg)
                {
                    RectangleRD background = new RectangleRD(0, 0, m_viewSmith.m_picturePlot.X, m_viewSmith.m_picturePlot.Y);
                    m_rd.SetClipRect(background);
                }
                DrawBackground();

                // The watermark is prepared before the margins are set and the layers drawn, but
                // it is drawn after the license text, so it ends up on top of the chart.
                var watermark = m_viewSmith.PrepareWatermark(oapfa, oapfv);
                m_rd.SetMargins(m_viewSmith.m_iMarginLeft, m_viewSmith.m_iMarginTop, m_viewSmith.m_iMarginRight, m_viewSmith.m_iMarginBottom);
                DrawViewSmithScaleMarksNew();

                RectangleRD rcClip = m_viewSmith.GetChartView();
                DoAnnotsDraw(m_viewSmith);

                // The grid routine is called twice, once before the series with true and once
                // after the cursors with false. Its GridVisibilityOrder decides which of the two
                // calls actually draws, putting the grid either behind or in front of the series.
                this.RenderScalesAndAxisGrid(true);
                this.DoSeriesDraw();
                this.DoUserCursorsDraw();
                this.RenderScalesAndAxisGrid(false);
                this.DoMarkersDraw(m_viewSmith);
                this.DrawAmplitudeLines();
                this.DoLegendDraw();

                m_viewSmith.EndViewport(rcClip);
                m_viewSmith.EndOfDraw();

                this.DoLicenseDraw();

                this.DrawWatermark(watermark);

                // The data cursor is drawn last and only when the renderer is initialized, the
                // cursor exists and is visible, and oapib is set. Its position comes from oapef.
                if (m_rd != null && m_rd.IsInitialized() && m_viewSmith != null && m_viewSmith.m_dataCursor != null && m_viewSmith.m_dataCursor.m_bVisible && oapib)
                {
                    PointFloat cursorPos = new PointFloat((float)oapef.X, (float)oapef.Y);
                    m_viewSmith.m_dataCursor.UpdateTransform(m_viewSmith);
                    DrawDataCursor(m_viewSmith.m_dataCursor, cursorPos, false);
                }
                m_viewSmith.EndOfRendering();
            }
            catch (Exception e)
            {
                NotifyInternalEvent(MessageSeverity.Warning, MessageType.DrawingOfImageFailed, this, e.ToString(), e.StackTrace, false, e);
            }

            m_rd.SetAntialias(false);
            m_viewSmith.EndOfFrame();
        }

        /// <summary>
        /// Draws red lines over the area inside the view margins: its four edges and a cross
        /// through its centre. Any shapes held in ViewSmith.scalesCanvasMargins are drawn
        /// afterwards.
        /// </summary>
        private void DoCanvasMargins()
        {
            ViewSmith vw = this.m_viewSmith;

            System.Windows.Forms.Padding canvasMargin = this.m_viewSmith.Margins;

            // The inner area starts at the left and top margins. Its size is the picture size
            // minus both margins on each axis; for example, a width of 800 with margins 10 and 20
            // gives a width of 770.
            RectangleRD margin = new RectangleRD(canvasMargin.Left, canvasMargin.Top, vw.m_picturePlot.X - canvasMargin.Right - canvasMargin.Left, vw.m_picturePlot.Y - canvasMargin.Bottom - canvasMargin.Top);

            float hcenter = margin.Width / 2 + margin.Left;
            float vcenter = margin.Height / 2 + margin.Top;

            DrawLine(new PointFloat(hcenter, margin.Top), new PointFloat(hcenter, margin.Bottom), ColorRD.Red);
            DrawLine(new PointFloat(margin.Left, vcenter), new PointFloat(margin.Right, vcenter), ColorRD.Red);
            DrawLine(new PointFloat(margin.Left, margin.Top), new PointFloat(margin.Left, margin.Bottom), ColorRD.Red);
            DrawLine(new PointFloat(margin.Left, margin.Top), new PointFloat(margin.Right, margin.Top), ColorRD.Red);
            DrawLine(new PointFloat(margin.Left, margin.Bottom), new PointFloat(margin.Right, margin.Bottom), ColorRD.Red);
            DrawLine(new PointFloat(margin.Right, margin.Top), new PointFloat(margin.Right, margin.Bottom), ColorRD.Red);

            if (ViewSmith.scalesCanvasMargins != null)
            {
                foreach (RenderShape p in ViewSmith.scalesCanvasMargins)
                {
                    m_rd.DrawShape(p);
                }
            }


        }

        /// <summary>
        /// Only stores the view's m_fScaleYSave in oapis; it draws nothing itself.
        /// </summary>
        private void DrawViewSmithScaleMarksNew()
        {
            oapis = m_viewSmith.m_fScaleYSave;


        }

  

        /// <summary>
        /// Draws the Smith axis grid: scale grid lines, radial label shapes, circle and radial grid
        /// lines, scale labels and the Smith grid visuals. The draw happens only on the call whose
        /// flag matches the axis GridVisibilityOrder.
        /// </summary>
        private void RenderScalesAndAxisGrid(bool returnToIdlePosition)
        {
            AxisSmith a = m_viewSmith.Axis;
            if (a.m_bVisible == false)
            {
                return;
            }

            // Example: with BehindSeries, the call with true draws and the call with false returns
            // early. With any other order it is the other way round.
            bool legitToProceed = (returnToIdlePosition == (a.GridVisibilityOrder == GridVisibilityOrder.BehindSeries));

            // Scale positions are recalculated when CalculateScales is set, before the order
            // check, so this happens on both calls of a frame even though only one of them draws.
            if (a.CalculateScales) a.ConvertScalesValueToPoint();

            if (legitToProceed == false)
            {
                return;
            }

            m_rd.SetAntialias(a.m_bAntialiasing);

            if (a.scaleGridLinesAxisSwrMajor != null)
            {

                foreach (RenderShape p in a.scaleGridLinesAxisSwrMajor)
                {
                    m_rd.DrawShape(p);

                }
            }

            if (a.scaleGridLinesAxisSwrMinor != null)
            {
                foreach (RenderShape p in a.scaleGridLinesAxisSwrMinor)
                {
                    m_rd.DrawShape(p);

                }
            }

            m_rd.DrawShape(a.gridRadials_LabelsMajor);
            m_rd.DrawShape(a.gridRadials_LabelsMinor);

            if (a.circleGridLines != null)
            {
                m_rd.DrawShape(a.circleGridLines);
            }

            // Radial grid lines need both existing angular grid options that are visible and
            // already built shapes. Circle grid lines are drawn whenever their shape exists.
            if (a.m_gridOptionsAngular != null && a.m_gridOptionsAngular.m_bVisible && a.radialGridLines != null)
            {
                m_rd.DrawShape(a.radialGridLines);
            }



            if (a.scaleLabels != null)
            {
                m_rd.DrawShape(a.scaleLabels);
            }

            if (a.m_smithGridRenderData != null)
            {
                // The Smith grid data is sent as visuals rather than as a shape.
                m_rd.SetVisuals(a.m_smithGridRenderData, returnToIdlePosition: false);
            }  
        }

        /// <summary>
        /// Use 2D chart context to draw line
        /// </summary>
        internal void DrawLine(PointFloat from, PointFloat to, ColorRD pen)
        {
            // Builds a temporary two-point solid line of width 5 with no anti-aliasing, draws it
            // immediately and disposes it, so nothing is cached between calls.
            PointFloat[] apt = new PointFloat[] { from, to };
            RenderShape l = m_rd.Lines(apt, false, 5.0f, LinePatternRD.Solid, 1, Antialias.None, pen.ToColorRef(), SurfaceStyle.Solid, false, false);
            m_rd.DrawShape(l);
            l.Dispose();
        }

   
        /// <summary>
        /// Draws the Smith amplitude axis: its title and units with rotated fill boxes, then the
        /// main circle, the primary scale rectangle and, when mouse scaling is allowed, the scale
        /// nib. The text visuals collected along the way go to the renderer at the end.
        /// </summary>
        private void DrawAmplitudeLines()
        {
            ViewSmith vw = this.m_viewSmith;
            AxisSmith ax = vw.Axis;

            if (ax == null)
            {
                return;
            }

            // When the axis is hidden, its circle grid text list is emptied so stale labels are
            // not left behind.
            if (ax.Visible == false)
            {
                ax.textGridCircleLines.Clear();
                return;
            }

            PointFloat center = vw.diagramCenter;
            double diam = vw.diagramDiameter;

            double startAngle = 0.0;
            double startRadius = 0.0;


            if (ax != null)
            {
                ax.UpdateTransform(vw);
            }

            // The view's amplitude axis visuals are cleared on every call and refilled with the
            // title and units text built below.
            vw.visualsAmplitudeAxis.Clear();
            List<VisualsFormattedText> vl = new List<VisualsFormattedText>();

            // Draw axis title
            double acc = startRadius + startAngle;
            if (ax.m_title != null && ax.m_title.m_bVisible)
            {
                // As with series titles, the unrotated text size is measured only while the cached
                // rectangle is Empty.
                if (ax.m_title.m_txtRectOriginal == RectangleRD.Empty)
                {
                    ax.m_title.m_txtRectOriginal = oapfv(ax.m_title.m_strTitleText, ax.m_title.m_fontProps);
                }
                // MarkTextViewSmith adds the title visuals to vl by ref. vl is the same list the
                // units text is added to and that is finally sent to the renderer.
                VisualsFormattedText titleText = this.MarkTextViewSmith(vw, ax, ax.m_title, center, diam, acc, 0, ref vl);
                vw.visualsAmplitudeAxis.AddRange(vl);
                PointFloat postt = CalculateTranslationForTextFielRotation(titleText, oapfv);

                RectangleRD txtRectZoomedTitle = new RectangleRD(postt.X - ax.m_title.m_txtRectOriginal.Width / 2.0f, postt.Y - ax.m_title.m_txtRectOriginal.Height / 2.0f, ax.m_title.m_txtRectOriginal.Width, ax.m_title.m_txtRectOriginal.Height);
                ax.m_title.m_txtRectZoomed = new RectangleRD((int)txtRectZoomedTitle.Left, (int)txtRectZoomedTitle.Top, (int)txtRectZoomedTitle.Width, (int)txtRectZoomedTitle.Height);

                double angle = ax.m_title.m_dAngle;
                angle += MathRoutines.RadiansAsDegrees(acc);
                RenderRectFill(txtRectZoomedTitle, new PointFloat(0.5f, 0.5f), ax.m_title.m_fill, false, RectangleRD.Empty, angle, ax.m_title.m_border.m_style, (float)ax.m_title.m_border.m_dWidth, ax.m_title.m_border.m_color, ax.m_title.m_border.m_hatchFillColor, false);
                // The angle used for the fill is stored as m_dDrawAngle on the title, and likewise
                // on the units below.
                ax.m_title.m_dDrawAngle = angle;
            }

            // Draw axis unit
            if (ax.m_units != null && ax.m_units.m_bVisible)
            {
                if (ax.m_units.m_txtRectOriginal == RectangleRD.Empty)
                {
                    ax.m_units.m_txtRectOriginal = oapfv(ax.m_units.m_strTitleText, ax.m_units.m_fontProps);
                }
                VisualsFormattedText unitsText = this.MarkTextViewSmith(vw, ax, ax.m_units, center, diam, acc, 0, ref vl);
                vw.visualsAmplitudeAxis.AddRange(vl);
                PointFloat postu = CalculateTranslationForTextFielRotation(unitsText, oapfv);

                RectangleRD txtRectZoomedUnit = new RectangleRD(postu.X - ax.m_units.m_txtRectOriginal.Width / 2.0f, postu.Y - ax.m_units.m_txtRectOriginal.Height / 2.0f, ax.m_units.m_txtRectOriginal.Width, ax.m_units.m_txtRectOriginal.Height);
                ax.m_units.m_txtRectZoomed = new RectangleRD((int)txtRectZoomedUnit.Left, (int)txtRectZoomedUnit.Top, (int)txtRectZoomedUnit.Width, (int)txtRectZoomedUnit.Height);

                double angle = ax.m_units.m_dAngle + MathRoutines.RadiansAsDegrees(acc);
                RenderRectFill(txtRectZoomedUnit, new PointFloat(0.5f, 0.5f), ax.m_units.m_fill, false, RectangleRD.Empty, angle, ax.m_units.m_border.m_style, (float)ax.m_units.m_border.m_dWidth, ax.m_units.m_border.m_color, ax.m_units.m_border.m_hatchFillColor, false);
                ax.m_units.m_dDrawAngle = angle;
            }

            // Grid lines are rebuilt only while the axis marks them invalidated.
            if (ax.m_bGridLinesInvalidated)
            {
                ax.CreateGridLines();
            }
            m_rd.SetAntialias(ax.m_bAntialiasing);



            // Main circle
            if (ax.m_bDiamAxisLineVisible)
            {

                if (ax.primaryCircleLine != null)
                {
                    m_rd.DrawShape(ax.primaryCircleLine);
                }

                PointFloat pointMin = new PointFloat(0.5f, 0.5f);
                PointFloat pointInter = new PointFloat(ax.PrimaryScaleRectZoomed.X, ax.PrimaryScaleRectZoomed.Y);
                SizeFloat sizeApax = new SizeFloat(ax.PrimaryScaleRectZoomed.Width, ax.PrimaryScaleRectZoomed.Height);

                // The scale rectangle color starts from primaryAxisColor. It is passed through
                // UpdateAlpha with White (Simple highlight), with oapbn (Blink), or with Black
                // when not highlighted, each with 50.0.
                ColorRD att = ax.primaryAxisColor;

                bool highlighted = false;
                if (ax.m_bUserInteraction && ax.m_mouseHighlight != Highlight.Off)
                {
                    // The scale counts as highlighted when it is the current highlight part, or
                    // when the mouse is hot over the axis with no part chosen and mouse scaling is
                    // allowed.
                    if (
                        (ax.m_currentAxisHighlightPart == AxisRoundBase.AxisPart.PrimActiveScale)
                        || (ax.m_mouseOverState == AxisRoundBase.MouseOverState.Hot && ax.m_currentAxisHighlightPart == AxisRoundBase.AxisPart.Undefined && ax.m_bAllowMouseScaling)
                    )
                    {
                        highlighted = true;
                        if (ax.m_mouseHighlight == Highlight.Simple)
                        {
                            att = ax.primaryAxisColor.UpdateAlpha(ColorRD.White, 50.0);
                        }
                        else if (ax.m_mouseHighlight == Highlight.Blink)
                        {
                            // In blink mode oapcf is incremented on every highlighted draw.
                            oapcf++;
                            att = ax.primaryAxisColor.UpdateAlpha(oapbn, 50.0);
                        }
                    }
                }
                if (!highlighted) att = ax.primaryAxisColor.UpdateAlpha(ColorRD.Black, 50.0);

                // The primary scale is drawn as a rectangle at PrimaryScaleRectZoomed, turned by
                // AmplitudeAxisRenderedAngle around its centre (0.5, 0.5).
                m_rd.Rectangle(pointMin, pointInter, sizeApax, att, att, FillMode.Alternate, ax.AmplitudeAxisRenderedAngle, TextureTranslationMode.Global, 0.0f, ax.primaryAxisColor, ax.primaryAxisColor);


                if (ax.m_bAllowMouseScaling)
                {
                    pointInter = new PointFloat(ax.NibRectZoomedPrimary.Left, ax.NibRectZoomedPrimary.Top);
                    pointMin = new PointFloat(0.5f, 0.5f);
                    sizeApax = new SizeFloat(ax.m_nibMinMaxRectangle.Size.Width, ax.m_nibMinMaxRectangle.Size.Height);

                    if (ax.m_bUserInteraction)
                    {
                        // The nib uses its own color, passed through UpdateAlpha with White when
                        // it is the current highlight part or the mouse is over it with no part
                        // chosen, and with Black otherwise or without user interaction.
                        if (
                            (ax.m_currentAxisHighlightPart == AxisRoundBase.AxisPart.PrimNib)
                             || (ax.m_mouseOverState == AxisRoundBase.MouseOverState.NibHot && ax.m_currentAxisHighlightPart == AxisRoundBase.AxisPart.Undefined)
                           )
                        {
                            att = ax.m_scaleNib.m_color.UpdateAlpha(ColorRD.White, 50.0);
                        }
                        else
                        {
                            att = ax.m_scaleNib.m_color.UpdateAlpha(ColorRD.Black, 50.0);
                        }
                    }
                    else
                    {
                        att = ax.m_scaleNib.m_color.UpdateAlpha(ColorRD.Black, 50.0);
                    }

                    // The nib is drawn with the size of NibRectZoomedPrimary, rotated by
                    // m_dAngleScaleNib, with a value of 1.0f where the scale rectangle used 0.0f.
                    sizeApax = new SizeFloat(ax.NibRectZoomedPrimary.Size.Width, ax.NibRectZoomedPrimary.Size.Height);

                    m_rd.Rectangle(pointMin, pointInter, sizeApax, att, att, FillMode.Alternate, ax.m_dAngleScaleNib, TextureTranslationMode.Global, 1.0f, ax.m_scaleNib.m_color, ax.m_scaleNib.m_color);
                }
            }


            // The collected title and units visuals are sent to the renderer only when there are
            // any.
            if (0 < vl.Count)
            {
                m_rd.SetVisuals(vl, false);
            }
        }
    }
}
