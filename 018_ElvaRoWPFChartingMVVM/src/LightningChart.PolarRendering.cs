/*
 * Draws the polar and round-view parts of the chart: sectors with their fills, borders and titles,
 * event markers, annotations, the legend box, zoom rectangles, the round graph-area background and
 * rotated axis titles. Every method reads the polar or round view state and issues calls on the
 * shared renderer m_rd, often inside a stencil section that starts with ClearStencil and
 * DrawDataAsStencil and ends with DisableStencil. Text is not drawn one string at a time. It is
 * gathered into lists of BatchTextDrawItem and sent in one DrawRotatedStringBatch call, with
 * shadow items placed ahead of the item they belong to.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using static ElvaRo.WPF.ChartingMVVM.Views.View2D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using LegendBoxItemSeries = ElvaRo.RenderingDefinitions.TextWithDimensions;


namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Main class of LightningChart.
    /// </summary>
    public sealed partial class LightningChart : ContentControl
    {
        /// <summary>
        /// Draws the polar sectors whose m_bIsBehind equals behind. For each sector it draws the
        /// fill, then the border, then the title. The axes form the outer loop and the sectors the
        /// inner loop, so sectors are drawn grouped by axis in axis-list order. A sector reaches
        /// the drawing steps only while its axis is the axis of the current outer pass.
        /// </summary>
        private void RenderChartPolar(bool behind)
        {
            // With no polar view or no axis list there is nothing to draw against, and the outer
            // loop would throw.
            if ( m_viewPolar == null || m_viewPolar.m_listAxesPolar == null)
                return;

            // Draw sectors
		    foreach( AxisPolar axis in m_viewPolar.m_listAxesPolar )
		    {
		        // The sector list is tested on every axis pass, so a null list makes every pass
		        // skip without an exception.
		        if ( m_viewPolar.m_listSectors == null )
		            continue;

		        foreach( SeriesPolar.Sector sectorItem in ( m_viewPolar.m_listSectors ?? global::tasph<SeriesPolar.Sector>.amsyy ) )
		        {
                    // Fix amplitude axis
                    if ( sectorItem == null )
                    	continue;
                    // Owners are set on every frame, before any field of the sector is read.
                    sectorItem.SetSubNodeOwners( this.m_viewPolar );
                    
		            // test also axis index
		            if ( sectorItem.m_axisPolar == null && 0 <= sectorItem.m_iAssignPolarAxisIndex && sectorItem.m_iAssignPolarAxisIndex < m_viewPolar.m_listAxesPolar.Count )
		                sectorItem.m_axisPolar = m_viewPolar.m_listAxesPolar[ sectorItem.m_iAssignPolarAxisIndex ];

		            // Four cases skip a sector: it has no axis, it belongs to a different axis
		            // than this pass, it is hidden, or it is on the other layer.
		            if ( sectorItem.m_axisPolar == null || sectorItem.m_axisPolar != axis || sectorItem.m_bVisible == false || sectorItem.m_bIsBehind != behind )
		                continue;

                    // previousMemo records whether the sector is highlighted in this frame. It is
                    // saved to mtyin at the end of the loop body and read again in the next frame.
                    bool previousMemo = false;
                    // Only the first non-idle sector seen while no moused object is set claims
                    // m_viewPolar.m_mousedObject. Later sectors in the same frame leave it as it
                    // is.
                    if ( sectorItem.m_interactionState != UserInteractiveObject.InteractionState.Idle && m_viewPolar.m_mousedObject.Item == null )
                    {
                        m_viewPolar.m_mousedObject.Item = sectorItem;
                    }

                    // Both highlight branches set m_bLastTranslation to true. Only the colour
                    // mixed into m_fillBlinkOnPolarSector differs between them.
                    if ( sectorItem.IsHighlighted() )
                    {
                        previousMemo = true;

                        // Blink mode mixes the sector fill with m_colorFillBlinkOnPolarSector at
                        // 50. Any other highlight mode mixes it with white at 50.
                        if ( sectorItem.m_mouseHighlight == Highlight.Blink )
                        {
                            sectorItem.m_bLastTranslation = true;
                            m_fillBlinkOnPolarSector.m_color = sectorItem.Fill.m_color.CalculateGradient( m_colorFillBlinkOnPolarSector, 50);
                        }
                        else
                        {
                            sectorItem.m_bLastTranslation = true;
                            m_fillBlinkOnPolarSector.m_color = sectorItem.Fill.m_color.CalculateGradient( ColorRD.White, 50);
                        }
                    }
                    else
                    {
                        sectorItem.m_bLastTranslation = false;
                    }

                    // mtyqa runs when the sector was highlighted in the previous frame (mtyin), is
                    // highlighted now, or has m_bRefreshDraw set. When a highlight ends, mtyin
                    // still holds true from the last frame, so mtyqa runs one more time before the
                    // sector returns to normal.
                    if ( sectorItem.mtyin || sectorItem.m_bRefreshDraw || previousMemo )
		                sectorItem.mtyqa();

		            // The fill step runs only when muatb is not null. Without it, the sector gets
		            // no fill and no highlight colour.
		            if ( sectorItem.muatb != null )
		            {
		                RectFillStyle fillStyle = sectorItem.m_fill.m_enumStyle;
		                GradientFill gradientStyle = sectorItem.m_fill.m_enumGradientFillType;

		                m_rd.EnableAntiAlias( true );

		                // The vertex-colour path is used only for solid, non-bitmap fills, because
		                // it can give each vertex a single colour. A bitmap fill or a gradient
		                // fill goes through the stencil path instead.
		                bool advancedRenderingAllowed = ( fillStyle != RectFillStyle.Bitmap ) && ( gradientStyle == GradientFill.Solid );
		                if ( advancedRenderingAllowed )
		                {
                            if ( sectorItem.IsHighlighted() )
                            {
                                // The vertex colours of muatb are changed in place. The highlight
                                // colour or the normal fill colour is therefore written again
                                // before every draw, so a colour left from the previous frame does
                                // not persist.
                                m_rd.ChangeVerticeColors2D( sectorItem.muatb, this.m_fillBlinkOnPolarSector.m_color.Color );
                            }
                            else
                            {
                                m_rd.ChangeVerticeColors2D( sectorItem.muatb, sectorItem.m_fill.m_color.Color );
                            }

		                    m_rd.DrawWithDrawData( sectorItem.muatb );
		                }
		                else
		                {
		                    // The stencil is cleared first, then the sector geometry is written
		                    // into it. The rectangle fills that follow only appear inside that
		                    // shape, and DisableStencil ends the section.
		                    m_rd.ClearStencil( m_colorStencilClear, 0 );
		                    m_rd.DrawDataAsStencil( sectorItem.muatb );
		                    // Each coordinate of muasy is truncated toward zero with (int). For
		                    // example, X = 12.7 becomes 12, and Width = 99.9 becomes 99.
		                    RectangleRD drawingRect = new RectangleRD( (float)(int)sectorItem.muasy.X, (float)(int)sectorItem.muasy.Y, (float)(int)sectorItem.muasy.Width, (float)(int)sectorItem.muasy.Height );
                            FillRectangleClipped( sectorItem.muasy, sectorItem.m_fill, false, drawingRect );
                            if ( sectorItem.IsHighlighted() )
                            {
                                // The highlight fill is painted over the normal fill in the same
                                // stencil region, using the colour mixed earlier in this
                                // iteration.
                                FillRectangleClipped( sectorItem.muasy, m_fillBlinkOnPolarSector, false, drawingRect );
                            }
		                    m_rd.DisableStencil();
		                }
		            }

		            // Border line
		            if ( sectorItem.muatc != null )
		            {
		                // Anti-aliasing for the border follows the border line style. It is
		                // switched off again after the border is drawn.
		                m_rd.EnableAntiAlias( sectorItem.m_lineStyleBorder.m_enumAntiAliasing == LineAntialias.Normal );
		                // clipping
		                bool clipInGraph = sectorItem.ClipInsideGraph;
		                // When ClipInsideGraph is set, the border is drawn through a stencil built
		                // from the draw data returned by mtyjy for this axis, after mtyjw has been
		                // called. Without it, the border is not clipped.
		                if ( clipInGraph == true )
		                {
		                    m_viewPolar.mtyjw();
		                    DrawData ddStencil = m_viewPolar.mtyjy( axis, true, false );

                            m_rd.ClearStencil( m_colorStencilClear, 0 );
		                    m_rd.DrawDataAsStencil( ddStencil );
		                }
		                m_rd.DrawWithDrawData( sectorItem.muatc );
		                if ( clipInGraph == true )
		                {
		                    m_rd.DisableStencil();
		                }

		                m_rd.EnableAntiAlias( false );
		            }

		            PolarSectorTitle title = sectorItem.m_title;

		            // The amplitude limits are converted at angle 0 with the axis scale factors.
		            // The resulting coordinates are used only by the title visibility tests below.
		            double dScaleValueToCoordX, dScaleValueToCoordY;

		            axis.GetValueToCoordConversionValues( out dScaleValueToCoordX, out dScaleValueToCoordY );

		            float tMinAngle, tMinAmplitude, tMaxAngle, tMaxAmplitude;

		            axis.ValueToCoord( 0, sectorItem.m_dMinAmplitude, dScaleValueToCoordX, dScaleValueToCoordY, out tMinAngle, out tMinAmplitude, false );
		            axis.ValueToCoord( 0, sectorItem.m_dMaxAmplitude, dScaleValueToCoordX, dScaleValueToCoordY, out tMaxAngle, out tMaxAmplitude, false );

		            // For title...
		            if ( title.m_bVisible )
		            {
		                // Each of the six nested conditions applies in only one mode and passes
		                // automatically otherwise. The title is drawn only when all six pass. This
		                // first test applies only with ClipInsideGraph set and a non-reversed
		                // axis. It requires the min-amplitude point, converted by CoordsToUCValue,
		                // to have a sum of squares no greater than 1.
		                if ( !sectorItem.ClipInsideGraph || axis.m_bAmplitudeReversed || ElvaRo.Common.InternalExtensions.InternalExtensions.SqSum( axis.m_ViewBase.CoordsToUCValue( new PointFloat( tMinAngle, tMinAmplitude ), false ).ToPointFloat_Internal() ) <= (double)1 )
		                {
		                    // With ClipInsideGraph set and a reversed axis, the max-amplitude
		                    // point is the one that must have a sum of squares no greater than 1.
		                    if ( !sectorItem.ClipInsideGraph || !( axis.m_bAmplitudeReversed ) || ElvaRo.Common.InternalExtensions.InternalExtensions.SqSum( axis.m_ViewBase.CoordsToUCValue( new PointFloat( tMaxAngle, tMaxAmplitude ), false ).ToPointFloat_Internal() ) <= (double)1 )
		                    {
		                        // With InnerCircle clipping, the sector must reach the axis range.
		                        // On a non-reversed axis the sector maximum must be at least the
		                        // axis minimum. The reversed case, tested next, requires the
		                        // sector minimum to be at most the axis maximum.
		                        if ( sectorItem.CenterClipping != CenterClipping.InnerCircle || axis.m_bAmplitudeReversed || sectorItem.m_dMaxAmplitude >= axis.m_dMinAmplitude )
		                        {
		                            if ( sectorItem.CenterClipping != CenterClipping.InnerCircle || !( axis.m_bAmplitudeReversed ) || sectorItem.m_dMinAmplitude <= axis.m_dMaxAmplitude )
		                            {
		                                // With Center clipping on a non-reversed axis, the limit
		                                // is m_dGridDiameterMax / 2 / -dScaleValueToCoordY +
		                                // m_dMaxAmplitude. For example, a diameter of 400 with a
		                                // scale of -2 gives 400 / 2 / 2 = 100 added to the axis
		                                // maximum. The reversed test below uses
		                                // +dScaleValueToCoordY and m_dMinAmplitude instead.
		                                if ( sectorItem.CenterClipping != CenterClipping.Center || axis.m_bAmplitudeReversed || sectorItem.m_dMaxAmplitude >= ( ( axis.m_dGridDiameterMax / 2 / -dScaleValueToCoordY ) + axis.m_dMaxAmplitude ) )
		                                {
		                                    if ( sectorItem.CenterClipping != CenterClipping.Center || !( axis.m_bAmplitudeReversed ) || sectorItem.m_dMinAmplitude <= ( ( axis.m_dGridDiameterMax / 2 / dScaleValueToCoordY ) + axis.m_dMinAmplitude ) )
		                                    {
		                                        // mtyjg is a list owned by the view and shared
		                                        // across calls. Items added here stay in it after
		                                        // this method returns.
		                                        List<BatchTextDrawItem> labelDrawList = m_viewPolar.mtyjg;
		                                        // Insert shadow first

		                                        SharedFont font = title.m_font;
		                                        // The title text is measured only while
		                                        // m_rectTextMeasured is Empty. After that the cached
		                                        // size is reused, passed by ref into the batch item.
		                                        if ( title.m_rectTextMeasured == RectangleRD.Empty )
		                                            title.m_rectTextMeasured = amxcp( title.m_strTitleText, font );

                                                // A title dragged by the user takes its position
                                                // from the axis and overwrites muasz. A title that
                                                // was not dragged keeps the muasz it already had.
                                                if ( title.m_bDraggedByUser )
                                                    sectorItem.muasz = axis.GetTitlePosition(title).ToChartType();
                                            
                                                BatchTextDrawItem chartTitle = new BatchTextDrawItem( sectorItem, title, title.m_strTitleText, sectorItem.muasz.ToRenderingType(),
                                                                                                        font, title.m_color,
                                                                                                        Alignment.Center.ToRenderingType(), Alignment.Center.ToRenderingType(), title.m_dAngle, ref title.m_rectTextMeasured );
		                                // The highlight colour replaces the title colour only when
		                                // this title is the moused object and its highlight mode
		                                // is not None.
		                                if( m_viewPolar.m_mousedObject.Item == title && title.m_mouseHighlight != Highlight.None )
		                                {
		                                    chartTitle.m_color = this.GetHighlightColor( title );
		                                }

		                                // The shadow copies are made from the finished item, so
		                                // they carry the highlight colour when one applies.
		                                labelDrawList.AddRange( title.m_shadow.CreateShadowTexts( chartTitle ) );
		                                labelDrawList.Add( chartTitle );
		                                // The text centre comes from GetLabelPosition. The
		                                // measured size is then centred on it. For example, a
		                                // centre of (100, 50) with a 40x10 text gives a rectangle
		                                // at (80, 45).
		                                PointFloat tcen = GetLabelPosition( chartTitle, amxcp ).ToChartType();

		                                RectangleRD rr = new RectangleRD( tcen.X - title.m_rectTextMeasured.Width / 2f, tcen.Y - title.m_rectTextMeasured.Height / 2f,
		                                                                        title.m_rectTextMeasured.Width, title.m_rectTextMeasured.Height );

		                                // m_rectDraw holds the truncated integer version of rr.
		                                // UpdateDrawRectWPF runs right after it is set, so it
		                                // works from the new rectangle.
		                                title.m_rectDraw = new RectangleRD( (float)(int)rr.Left, (float)(int)rr.Top, (float)(int)rr.Width, (float)(int)rr.Height );
		                                title.UpdateDrawRectWPF();

		                                // The title background and border are painted before the
		                                // text batch, so the text appears on top of them.
		                                m_PaintRectangle( rr, new PointFloat( 0.5f, 0.5f ),
		                                                            title.m_fill,
		                                                            false, RectangleRD.Empty,
		                                                            title.m_dAngle,
		                                                            title.m_border.m_style,
		                                                            (float)title.m_border.m_dWidth, title.m_border.m_color1, title.m_border.m_color2, false );

		                                // The whole shared mtyjg list is passed to the batch draw,
		                                // not only the items created for this title.
		                                m_rd.DrawRotatedStringBatch( labelDrawList, false );
		                                    }
		                                }
		                            }
		                        }
		                    }
		                }
		            }
		            // This frame's highlight state is saved for the mtyqa test at the top of the
		            // next iteration on this sector.
		            sectorItem.mtyin = previousMemo;
		        }   // foreach sectors
		    }   // axes
		}

        /// <summary>
        /// Collects the text items of every visible polar event marker, drawing them axis by axis
        /// in axis-list order. All collected items are drawn in one batch. A marker is rendered
        /// once for each axis in the list that equals its m_axisPolar.
        /// </summary>
        private void RenderPolarEventMarkers()
        {
            if (m_viewPolar.m_listAxesPolar == null)
            {
                return;
            }
            // listVertexBuffers gathers the items of all markers, so DrawRotatedStringBatch is
            // called at most once per frame.
            List<BatchTextDrawItem> listVertexBuffers = new List<BatchTextDrawItem>();

            for (int i = 0; i < m_viewPolar.m_listAxesPolar.Count; i++)
            {
                AxisPolar axPolar = m_viewPolar.m_listAxesPolar[i];
                foreach (PolarEventMarker marker in m_viewPolar.m_listEventMarkers)
                {
                    if (marker != null)
                    {
                        marker.SetSubNodeOwners(m_viewPolar);
                    }

                    if (marker.m_axisPolar == axPolar && marker.m_bVisible)
                    {
                        List<BatchTextDrawItem> vertexBuffers = new List<BatchTextDrawItem>();
                        // Each marker first fills its own list. That list is then appended to the
                        // combined one.
                        RenderPolarEventMarker(marker, vertexBuffers);
                        listVertexBuffers.AddRange(vertexBuffers);
                    }
                }
            }

            // When no marker produced items, the batch call is skipped.
            if (listVertexBuffers.Count > 0)
                m_rd.DrawRotatedStringBatch(listVertexBuffers, false);

            // Each item is disposed only after the batch draw has used it. Items are not kept from
            // one frame to the next.
            foreach (BatchTextDrawItem x in listVertexBuffers)
                x.Dispose();
        }

        /// <summary>
        /// Positions one event marker from its angle and amplitude on its own polar axis and
        /// applies the clipping rules. If the marker survives, its text items are appended to
        /// destinationAppendTo. A marker with no axis adds nothing and keeps its old m_iX and m_iY.
        /// </summary>
        private void RenderPolarEventMarker(PolarEventMarker x, List<BatchTextDrawItem> destinationAppendTo)
        {
            AxisPolar axPolar = x.m_axisPolar;

            if (axPolar != null)
            {
                //calculate marker pos
                PointFloat newbie;
                // pRadians and rgAngleRange receive the same two scale values that
                // RenderChartPolar stores in dScaleValueToCoordX and dScaleValueToCoordY.
                double pRadians, rgAngleRange;
                axPolar.GetValueToCoordConversionValues(out pRadians, out rgAngleRange);
                float newX, newY;
                // The angle is held in radians and converted to degrees for ValueToCoord. For
                // example, π/2 becomes 90.
                axPolar.ValueToCoord(Extensions.Extensions.RadToDeg(x.m_angleRad), x.m_dAmplitude, pRadians, rgAngleRange, out newX, out newY, false);
                newbie.X = newX;
                newbie.Y = newY;
                // m_offset is added in pixels after the value-to-coordinate conversion, so the
                // clip test below checks the shifted point.
                ElvaRo.RenderingDefinitions.PointFloat interim = newbie.ToRenderingType() + ElvaRo.Common.InternalExtensions.InternalExtensions.ToPF(x.m_offset);

                // With ClipInsideGraph set, a marker whose converted point has a sum of squares
                // above 1.0 is dropped. This is the same test that RenderChartPolar applies to
                // sector titles.
                if (x.ClipInsideGraph)
                {
                    var p = axPolar.m_ViewBase.CoordsToUCValue(interim, false);
                    if (ElvaRo.Common.InternalExtensions.InternalExtensions.SqSum(p.ToPointFloat_Internal()) > 1.0)
                    {
                        return;
                    }
                }
                // InnerCircle clipping drops a marker whose amplitude lies past the inner end of
                // the axis. On a non-reversed axis that means below m_dMinAmplitude. On a reversed
                // axis, tested next, it means above m_dMaxAmplitude.
                if (x.m_CenterClipping == CenterClipping.InnerCircle && !axPolar.m_bAmplitudeReversed && x.m_dAmplitude < axPolar.m_dMinAmplitude)
                {
                    return;
                }
                if (x.m_CenterClipping == CenterClipping.InnerCircle && axPolar.m_bAmplitudeReversed && x.m_dAmplitude > axPolar.m_dMaxAmplitude)
                {
                    return;
                }
                // The Center limits use the same expressions as the sector-title tests: half of
                // m_dGridDiameterMax divided by the negated scale value, plus the axis maximum.
                // The reversed case divides by the positive scale value and adds the axis minimum.
                if (x.m_CenterClipping == CenterClipping.Center && !axPolar.m_bAmplitudeReversed && x.m_dAmplitude < (axPolar.m_dGridDiameterMax / 2.0 / -rgAngleRange + axPolar.m_dMaxAmplitude))
                {
                    return;
                }
                if (x.m_CenterClipping == CenterClipping.Center && axPolar.m_bAmplitudeReversed && x.m_dAmplitude > (axPolar.m_dGridDiameterMax / 2.0 / rgAngleRange + axPolar.m_dMinAmplitude))
                {
                    return;
                }

                // The marker is drawn at the offset pixel position. destinationAppendTo is passed
                // by ref and receives the marker's text items.
                RenderEventMarker<PointShapeStyle>(interim.X, interim.Y, x, 0, ref destinationAppendTo, false, true, null);
                // m_iX and m_iY are read from m_rectSymbolPage0 after RenderEventMarker returns,
                // and truncated to integers.
                x.m_iX = (int)x.m_rectSymbolPage0.X;
                x.m_iY = (int)x.m_rectSymbolPage0.Y;
            }
        }

        /// <summary>
        /// Draws every visible annotation that is tied to a polar axis. DrawRoundViewAnnotation
        /// adds each annotation's text to one shared list, which is drawn in a single batch at the
        /// end.
        /// </summary>
        private void RenderPolarAnnotations()
        {
            if (m_viewPolar.m_listAnnotations == null)
            {
                return;
            }
            List<BatchTextDrawItem> vertexBuffers = new List<BatchTextDrawItem>();
            foreach (AnnotationBase ann in m_viewPolar.m_listAnnotations)
            {
                if (ann != null)
                {
                    // Owners are set before Visible and m_axisPolar are read. An annotation
                    // without a polar axis is skipped, even when it is visible.
                    ann.SetSubNodeOwners(m_viewPolar);
                }

                if (ann.Visible && ann.m_axisPolar != null)
                {
                    DrawRoundViewAnnotation(ann, ref vertexBuffers);
                }
            }

            // The batch call runs even when the list is empty.
            m_rd.DrawRotatedStringBatch(vertexBuffers, false);
        }

        /// <summary>
        /// Lays out and draws the polar legend box from the precomputed layout. It builds two
        /// lists. listItems holds one entry per legend cell, headers included. listSeriesEtc holds
        /// only the series and sectors. The cells are then walked row by row or column by column,
        /// and all text is drawn in one clipped batch.
        /// </summary>
        private void RenderLegendBoxPolar(LegendBoxLayoutInfo layout)
        {
            // The method returns without drawing when there is no renderer or no legend box, or
            // when the legend box is hidden.
            if (m_rd == null || m_viewPolar.m_legendBox == null || !m_viewPolar.m_legendBox.m_bVisible)
            {
                return;
            }

            m_rd.EnableAntiAlias(false);

            //check if user has zoomed the chart
            LegendBoxPolar legend = m_viewPolar.m_legendBox as LegendBoxPolar;
            // The checkbox size is the base size multiplied by amxbu and truncated. For example, a
            // base of 12 with amxbu = 1.5 gives 18.
            legend.m_iLegendBoxCheckBoxSize = (int)(legend.m_iLegendBoxCheckBoxSizeBase * amxbu);

            if (legend != null)
            {
                legend.SetSubNodeOwners(this.m_viewPolar);
            }

            // margin is a fixed 5 pixels. It is passed to MakeLegendBox and to every cell-position
            // call below.
            int margin = 5;
            // GetAllSeries supplies the series list for the AllSeries mode, and its count decides
            // whether any items are listed.
            List<RoundItemBase> listRealSeries = m_viewPolar.GetAllSeries(); // intensity grids first

            //this acts like method to situate legend box
            MakeLegendBox(legend, layout.LegendArea, layout.ContentSize, layout.TotalWidth, layout.TotalHeight, margin, false);

            // Items are built when there is at least one series or one sector. Otherwise only the
            // box itself from MakeLegendBox is drawn.
            if (listRealSeries.Count > 0 || (m_viewPolar.m_listSectors != null && m_viewPolar.m_listSectors.Count > 0))
            {
                //generate the lists of items that are in order in which they are placed and then 
                List<LegendBoxItemSeries> listItems = new List<LegendBoxItemSeries>();
                // listSeriesEtc has no header entries. A cell's series is found with iItemIndex,
                // which moves ahead only for non-header cells, while iBoxesAlreadyUsed counts
                // every cell.
                List<object> listSeriesEtc = new List<object>();
                // In SeriesType mode, items are grouped in a fixed order: area series, line
                // series, sectors, intensity grids. Each group gets a header cell when the
                // matching layout flag is set. Only items with m_bShowInLegendBox set are listed.
                if (legend.m_enumCategorization == PolarLegendBoxCategorization.SeriesType)
                {
                    //add polarareaseries items
                    if (layout.HasAreaSeries)
                    {
                        listItems.Add(new LegendBoxItemSeries(legend.AreaSeriesHeader, RectangleRD.Empty, true));
                    }
                    foreach (AreaSeriesPolar x in m_viewPolar.m_listAreaSeriesPolar)
                    {
                        if (x.m_bShowInLegendBox)
                        {
                            listItems.Add(new LegendBoxItemSeries(x.m_title.m_strTitleText, RectangleRD.Empty, false));
                            listSeriesEtc.Add(x);//for ordering
                        }
                    }
                    //add polarlineseries items
                    if (layout.HasLineSeries)
                    {
                        listItems.Add(new LegendBoxItemSeries(legend.LineSeriesHeader, RectangleRD.Empty, true));
                    }
                    foreach (PointLineSeriesPolar x in m_viewPolar.m_listPolarLineSeries)
                    {
                        if (x.m_bShowInLegendBox)
                        {
                            listItems.Add(new LegendBoxItemSeries(x.m_title.m_strTitleText, RectangleRD.Empty, false));
                            listSeriesEtc.Add(x);//for ordering
                        }
                    }
                    //polarsectors
                    if (layout.HasSectors)
                    {
                        listItems.Add(new LegendBoxItemSeries(legend.SectorsHeader, RectangleRD.Empty, true));
                    }
                    if (m_viewPolar.m_listSectors != null)
                    {
                        foreach (Sector x in m_viewPolar.m_listSectors ?? Enumerable.Empty<Sector>())
                        {
                            if (x.m_bShowInLegendBox)
                            {
                                listItems.Add(new LegendBoxItemSeries(x.m_title.m_strTitleText, RectangleRD.Empty, false));
                                listSeriesEtc.Add(x);
                            }
                        }
                    }
                    // The intensity grids' category and items.
                    if (layout.HasIntensitySeries)
                    {
                        listItems.Add(new LegendBoxItemSeries(legend.IntensitySeriesHeader, RectangleRD.Empty, true));
                    }
                    foreach (IntensityGridSeriesPolar x in m_viewPolar.m_listIntensityGridSeries)
                    {
                        if (x.m_bShowInLegendBox)
                        {
                            listItems.Add(new LegendBoxItemSeries(x.m_title.m_strTitleText, RectangleRD.Empty, false));
                            listSeriesEtc.Add(x);
                        }
                    }
                }
                else if (legend.m_enumCategorization == PolarLegendBoxCategorization.Axes)
                {
                    // In Axes mode, each axis contributes a header with its title. After it come
                    // that axis's series from GetSeriesCollectionPolar, then its intensity grids,
                    // then its sectors.
                    foreach (AxisPolar ax in m_viewPolar.m_listAxesPolar)
                    {
                        listItems.Add(new LegendBoxItemSeries(ax.m_title.m_strTitleText, RectangleRD.Empty, true));

                        foreach (var y in m_viewPolar.GetSeriesCollectionPolar(ax))
                        {
                            if (y.m_bShowInLegendBox)
                            {
                                listItems.Add(new LegendBoxItemSeries(y.m_title.m_strTitleText, RectangleRD.Empty, false));
                                listSeriesEtc.Add(y);
                            }
                        }
                        // Then the axis' intensity grids.
                        foreach (IntensityGridSeriesPolar y in m_viewPolar.m_listIntensityGridSeries)
                        {
                            if (y.m_axisPolar == ax && y.m_bShowInLegendBox)
                            {
                                listItems.Add(new LegendBoxItemSeries(y.m_title.m_strTitleText, RectangleRD.Empty, false));
                                listSeriesEtc.Add(y);
                            }
                        }
                        if (m_viewPolar.m_listSectors != null)
                        {
                            foreach (Sector x in m_viewPolar.m_listSectors ?? Enumerable.Empty<Sector>())
                            {
                                // In this mode, sectors are matched only by axis, so every sector
                                // assigned to the axis gets a cell regardless of
                                // m_bShowInLegendBox.
                                if (x.m_axisPolar == ax)
                                {
                                    listItems.Add(new LegendBoxItemSeries(x.m_title.m_strTitleText, RectangleRD.Empty, false));
                                    listSeriesEtc.Add(x);//for ordering
                                }
                            }
                        }
                    }
                }
                else
                {//PolarLegendBoxItemCategorization.AllSeries
                    // In AllSeries mode there are no headers. Series from GetAllSeries come first,
                    // then the sectors, each included only when it is shown in the legend box.
                    foreach (RoundItemBase x in listRealSeries)
                    {
                        if (x.m_bShowInLegendBox)
                        {
                            listItems.Add(new LegendBoxItemSeries(x.m_title.m_strTitleText, RectangleRD.Empty, false));
                            listSeriesEtc.Add(x);//for ordering
                        }
                    }
                    if (m_viewPolar.m_listSectors != null)
                    {
                        foreach (Sector x in m_viewPolar.m_listSectors ?? Enumerable.Empty<Sector>())
                        {
                            if (x.m_bShowInLegendBox)
                            {
                                listItems.Add(new LegendBoxItemSeries(x.m_title.m_strTitleText, RectangleRD.Empty, false));
                                listSeriesEtc.Add(x);//for ordering
                            }
                        }
                    }
                }

                // iBoxesAlreadyUsed indexes listItems and iItemIndex indexes listSeriesEtc. For
                // the items [Header, A, B, Header, C], cells 1, 2 and 4 read series 0, 1 and 2.
                int iBoxesAlreadyUsed = 0;
                int iItemIndex = 0;

                //LegendBoxLayout.HorizontalRowSpan or LegendBoxLayout.VerticalColumnSpan
                if (legend.m_layout == LegendBoxLayout.Horizontal || legend.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    // A missing scroll bar counts as a scroll offset of 0.
                    int hori = legend.m_horizontalScrollBar != null ? (int)legend.m_horizontalScrollBar.Value : 0;
                    int vert = legend.m_verticalScrollBar != null ? (int)legend.m_verticalScrollBar.Value : 0;
                    // header collects the text items of every cell, not only the headers. It is
                    // drawn once, after all cells.
                    List<BatchTextDrawItem> header = new List<BatchTextDrawItem>();

                    for (int j = 0; j < layout.RowCount; j++)
                    {
                        for (int k = 0; k < layout.ColumnCount; k++)
                        {
                            // After the last item, break leaves only the column loop. Each later
                            // row then breaks at its first cell, so no more cells are drawn.
                            if (iBoxesAlreadyUsed >= listItems.Count)
                            {
                                break;
                            }
                            bool nextItem_;
                            if (listItems[iBoxesAlreadyUsed].m_bCategoryTitle)
                            {
                                // For a header cell, DrawLegendEntryText sets nextItem_. That
                                // value decides whether iItemIndex moves ahead after this cell.
                                DrawLegendEntryText(legend, layout.LegendArea, layout.ContentSize, k, j, layout.RowHeight, layout.ColumnWidth, hori, vert, margin, layout.HeaderHeight, legend.m_colorCategory, listItems, iBoxesAlreadyUsed, out nextItem_, header);
                            }
                            else
                            {
                                nextItem_ = true;
                                object series = listSeriesEtc[iItemIndex];
                                int interim8, interim9, interim10, interim11;
                                int squareSize, squareOffsetX, squareOffsetY, iSquareYpos;

                                ColorRD seriesTitleColor = legend.m_colorSeriesTitle;
                                // With m_bUseSeriesTitlesColors set, the series or sector title
                                // colour replaces the legend's m_colorSeriesTitle. Any other
                                // object keeps the legend colour.
                                if (legend.m_bUseSeriesTitlesColors)
                                {
                                    var actual = series as RoundItemBase;
                                    if (actual != null)
                                    {
                                        seriesTitleColor = actual.m_title.m_color;
                                    }
                                    else
                                    {
                                        var actualSector = series as Sector;
                                        if (actualSector != null)
                                        {
                                            seriesTitleColor = actualSector.m_title.m_color;
                                        }
                                    }
                                }

                                // A line series whose colour style is not LineStyle, and whose
                                // palette has at least one step, is drawn as a palette scale
                                // instead of an icon entry.
                                bool drawSpectrum = (series is PointLineSeriesPolar &&
                                                             ((series as PointLineSeriesPolar).m_ColorStyle != PolarColorStyle.LineStyle &&
                                                             (series as PointLineSeriesPolar).m_palette != null &&
                                                             (series as PointLineSeriesPolar).m_palette.m_listSteps.Count > 0));

                                // amxld computes the cell and icon geometry for row j and column
                                // k. It updates layout.CurrentOffset, which carries position from
                                // one cell to the next.
                                amxld(legend, layout.LegendArea, layout.ContentSize, margin, hori, vert, j, k, layout.ColumnWidth, layout.RowHeight, layout.ItemHeight,
                                    layout.CheckBoxOffset, false, out interim8, out interim9, out interim10, out interim11,
                                    out squareSize, out squareOffsetX, out squareOffsetY, out iSquareYpos, ref layout.CurrentOffset);

                                if (drawSpectrum)
                                {
                                    // The row-span scale drawer takes layout.PaletteWidth together
                                    // with the palette offsets held in layout, which it updates by
                                    // ref.
                                    DrawScaleLegendEntryRowSpan(squareOffsetY, iSquareYpos, interim10, interim11, (PointLineSeriesPolar)series,
                                                layout.ItemTextStyle, (series as PointLineSeriesPolar).m_bVisible, (series as PointLineSeriesPolar).m_bShowInLegendBox, 0.0, ColorRD.Transparent,
                                                SurfaceFillStyle.PalettedByValue, (series as PointLineSeriesPolar).m_title,
                                                (series as PointLineSeriesPolar).m_palette,
                                                (series as PointLineSeriesPolar).m_strUnitsText, 4, layout.PaletteWidth, ref layout.CurrentOffset, ref layout.PaletteOffsetX, ref layout.PaletteOffsetY,
                                                listItems, header, legend);
                                }
                                else if (series is IntensityGridSeriesPolar && (series as RoundItemBase).m_palette != null && (series as RoundItemBase).m_palette.m_listSteps.Count > 0)
                                {
                                    // An intensity grid with palette steps is drawn as a palette scale.
                                    RoundItemBase grid = series as RoundItemBase;
                                    DrawScaleLegendEntryRowSpan(squareOffsetY, iSquareYpos, interim10, interim11, grid, layout.ItemTextStyle, grid.m_bVisible, grid.m_bShowInLegendBox, 0.0, ColorRD.Transparent,
                                        SurfaceFillStyle.PalettedByValue, grid.m_title, grid.m_palette, grid.m_strUnitsText, 4, layout.PaletteWidth, ref layout.CurrentOffset, ref layout.PaletteOffsetX, ref layout.PaletteOffsetY,
                                        listItems, header, legend);
                                }
                                else
                                {
                                    // Every other entry gets an icon and an optional checkbox. The
                                    // text comes from listItems and the object from listSeriesEtc.
                                    DrawRoundLegendEntry(m_viewPolar.m_legendBox, listSeriesEtc[iItemIndex], listItems[iBoxesAlreadyUsed].m_strText, seriesTitleColor, layout.ItemTextStyle, interim10, interim11, legend.m_iLegendBoxCheckBoxSize, squareSize, squareOffsetX,
                                        legend.m_iIconSizeWidth, legend.m_iIconSizeHeight, interim8, interim9, legend.m_bShowCheckboxes,
                                        ref header);
                                }
                            }
                            // iItemIndex moves ahead only when the cell consumed a series.
                            // iBoxesAlreadyUsed moves ahead for every cell.
                            if (nextItem_)
                            {
                                iItemIndex++;
                            }
                            iBoxesAlreadyUsed++;
                        }
                    }
                    // The collected text is drawn clipped to the legend content rectangle. The
                    // previous clip rectangle is put back afterwards. If the content rectangle has
                    // no area, no text is drawn.
                    RectangleRD boundsRestricted = GetLegendBoxContentRect(legend, false);

                    if (boundsRestricted.Height > 0 && boundsRestricted.Width > 0)
                    {
                        RectangleRD prevBox = m_rd.GetClipRect();
                        m_rd.SetClipRect(boundsRestricted);
                        m_rd.DrawRotatedStringBatch(header, false);
                        m_rd.SetClipRect(prevBox);
                    }

                }
                else if (legend.m_layout == LegendBoxLayout.Vertical || legend.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    int hori = legend.m_horizontalScrollBar != null ? (int)legend.m_horizontalScrollBar.Value : 0;
                    int vert = legend.m_verticalScrollBar != null ? (int)legend.m_verticalScrollBar.Value : 0;
                    List<BatchTextDrawItem> header = new List<BatchTextDrawItem>();

                    for (int k = 0; k < layout.ColumnCount; k++)
                    {
                        for (int j = 0; j < layout.RowCount; j++)
                        {
                            // After the last item, break leaves only the row loop. Each later
                            // column then stops at its first cell.
                            if (iBoxesAlreadyUsed >= listItems.Count)
                            {
                                break;
                            }
                            // nextItem_ starts false here. Both branches below assign it before it
                            // is read.
                            bool nextItem_ = false;
                            if (listItems[iBoxesAlreadyUsed].m_bCategoryTitle)
                            {
                                DrawLegendEntryText(legend, layout.LegendArea, layout.ContentSize, k, j, layout.RowHeight, layout.ColumnWidth, hori, vert, margin, layout.HeaderHeight, legend.m_colorCategory, listItems, iBoxesAlreadyUsed, out nextItem_, header);
                            }
                            else
                            {
                                nextItem_ = true;
                                var series = listSeriesEtc[iItemIndex];
                                int interim12, interim13, interim14, interim15;
                                int squareSize, squareOffsetX, squareOffsetY, iSquareYpos;

                                ColorRD seriesTitleColor = legend.m_colorSeriesTitle;
                                if (legend.m_bUseSeriesTitlesColors)
                                {
                                    var actual = series as RoundItemBase;
                                    if (actual != null)
                                    {
                                        seriesTitleColor = actual.m_title.m_color;
                                    }
                                    else
                                    {
                                        var actualSector = series as Sector;
                                        if (actualSector != null)
                                        {
                                            seriesTitleColor = actualSector.m_title.m_color;
                                        }
                                    }
                                }

                                bool drawSpectrum = (series is PointLineSeriesPolar &&
                                                             ((series as PointLineSeriesPolar).m_ColorStyle != PolarColorStyle.LineStyle &&
                                                             (series as PointLineSeriesPolar).m_palette != null &&
                                                             (series as PointLineSeriesPolar).m_palette.m_listSteps.Count > 0));


                                // amxle takes layout.ColumnSpacing in addition to the arguments
                                // that the horizontal path passes to amxld. It also updates
                                // layout.CurrentOffset.
                                amxle(legend, layout.LegendArea, layout.ContentSize, margin, hori, vert, j, k, layout.ColumnWidth, layout.RowHeight, layout.ItemHeight, layout.CheckBoxOffset, layout.ColumnSpacing,
                                    out interim12, out interim13, out interim14, out interim15, out squareSize, out squareOffsetX, out squareOffsetY, out iSquareYpos, ref layout.CurrentOffset);

                                if (drawSpectrum)
                                {
                                    // The vertical scale drawer takes layout.PaletteHeight with
                                    // the false flag and the two computed positions interim14 and
                                    // interim15.
                                    DrawScaleLegendEntry(squareOffsetY, iSquareYpos, (PointLineSeriesPolar)series,
                                                layout.ItemTextStyle, layout.PaletteHeight, false, interim14, interim15, (series as PointLineSeriesPolar).m_bVisible, (series as PointLineSeriesPolar).m_bShowInLegendBox, 0.0, ColorRD.Transparent,
                                                SurfaceFillStyle.PalettedByValue, (series as PointLineSeriesPolar).m_title, (series as PointLineSeriesPolar).m_palette,
                                                (series as PointLineSeriesPolar).m_strUnitsText, 4, layout.PaletteWidth, ref layout.CurrentOffset, ref layout.PaletteOffsetX, ref layout.PaletteOffsetY,
                                                listItems, header, legend);
                                }
                                else if (series is IntensityGridSeriesPolar && (series as RoundItemBase).m_palette != null && (series as RoundItemBase).m_palette.m_listSteps.Count > 0)
                                {
                                    // An intensity grid with palette steps is drawn as a palette scale.
                                    RoundItemBase grid = series as RoundItemBase;
                                    DrawScaleLegendEntry(squareOffsetY, iSquareYpos, grid, layout.ItemTextStyle, layout.PaletteHeight, false, interim14, interim15, grid.m_bVisible, grid.m_bShowInLegendBox, 0.0, ColorRD.Transparent,
                                        SurfaceFillStyle.PalettedByValue, grid.m_title, grid.m_palette, grid.m_strUnitsText, 4, layout.PaletteWidth, ref layout.CurrentOffset, ref layout.PaletteOffsetX, ref layout.PaletteOffsetY,
                                        listItems, header, legend);
                                }
                                else
                                {
                                    DrawRoundLegendEntry(m_viewPolar.m_legendBox, listSeriesEtc[iItemIndex], listItems[iBoxesAlreadyUsed].m_strText, seriesTitleColor, layout.ItemTextStyle, interim14, interim15, legend.m_iLegendBoxCheckBoxSize,
                                        squareSize, squareOffsetX, legend.m_iIconSizeWidth, legend.m_iIconSizeHeight, interim12, interim13,
                                        legend.m_bShowCheckboxes, ref header);
                                }
                            }
                            if (nextItem_)
                            {
                                iItemIndex++;
                            }
                            iBoxesAlreadyUsed++;
                        }
                    }
                    // The clipping here is the same as in the horizontal path: draw once inside
                    // the content rectangle, then put the previous clip back.
                    RectangleRD boundsRestricted = GetLegendBoxContentRect(legend, false);

                    if (boundsRestricted.Height > 0 && boundsRestricted.Width > 0)
                    {
                        RectangleRD prevBox = m_rd.GetClipRect();
                        m_rd.SetClipRect(boundsRestricted);
                        m_rd.DrawRotatedStringBatch(header, false);
                        m_rd.SetClipRect(prevBox);
                    }
                }
            }
            // The clip rectangle is reset to Empty on every path past the visibility check,
            // including the case with no items.
            m_rd.SetClipRect(RectangleRD.Empty);
        }

        /// <summary>
        /// Draws the zoom rectangles of a round view, but only while its state is Zooming. The zoom
        /// rectangle anabb and the zoom-out rectangle anabc are each handled only when not Empty.
        /// </summary>
        private void RenderZoom(ViewRoundBase viewRound)
        {
            if (viewRound.ZoomPanState == Views.View2D.ZoomPanState2D.Zooming)
            {
                ZoomPanOptionsRound options = viewRound.GetZoomPanOptions();
                // A fill is painted only when its style is not None. The draw data anabd is drawn
                // either way.
                if (viewRound.anabb != RectangleRD.Empty)
                {
                    if (options.m_zoomRectFill.m_enumStyle != RectFillStyle.None)
                    {
                        FillRectangleClipped(viewRound.anabb, options.m_zoomRectFill, false, RectangleRD.Empty);
                    }
                    m_rd.DrawWithDrawData(viewRound.anabd);
                }
                // The zoom-out rectangle is drawn only when m_rightToLeftZoomAction is not Off. It
                // draws anabd again and then anabe.
                if (options.m_rightToLeftZoomAction != RightToLeftZoomActionRound.Off && (viewRound.anabc != RectangleRD.Empty))
                {
                    if (options.m_zoomOutRectFill.m_enumStyle != RectFillStyle.None)
                    {
                        FillRectangleClipped(viewRound.anabc, options.m_zoomOutRectFill,
                                        false, RectangleRD.Empty);
                    }
                    m_rd.DrawWithDrawData(viewRound.anabd);
                    m_rd.DrawWithDrawData(viewRound.anabe);
                }
            }
        }

        /// <summary>
        /// Fills the round graph area of the view with m_fillGraph. The method returns at once when
        /// the fill is missing or its style is None.
        /// </summary>
        private void RenderRoundGraphArea(ViewRoundBase viewBase)
        {
            if (viewBase.m_fillGraph == null || viewBase.m_fillGraph.m_enumStyle == RectFillStyle.None)
            {
                return;
            }
            PointFloat graphCenter = viewBase.DrawingCenter.ToChartType();
            // graphDiameter is read from mtykh. Half of it is the radius used for both the clip
            // and the fill square.
            float graphDiameter = viewBase.mtykh;

            // PointsInsideCircle is given the four corners of the client area. The pie clip is set
            // up only when it returns false for them.
            bool clipGraphCircle = !MathRoutines.PointsInsideCircle(new PointFloat[] { new PointFloat(0, 0), new PointFloat(m_iClientSizeW, 0), new PointFloat(m_iClientSizeW, m_iClientSizeH), new PointFloat(0, m_iClientSizeH) }.ToRenderingType(), graphCenter.ToRenderingType(), graphDiameter / 2.0f);

            if (clipGraphCircle)
            {
                // A pie from 0 to 2π radians with the graph radius gives a full-circle clip around
                // the centre.
                ClipToPieArea(new ElvaRo.RenderingDefinitions.PointFloat(graphCenter.X, graphCenter.Y), (float)graphDiameter / 2, 0.0, Math.PI * 2.0);
            }
            // The fill covers the square that bounds the circle. For example, a centre of (300,
            // 200) with a diameter of 100 gives the square at (250, 150) with size 100x100.
            RectangleRD rec = new RectangleRD((float)(graphCenter.X - graphDiameter / 2),
                                                (float)(graphCenter.Y - graphDiameter / 2),
                                                (float)graphDiameter,
                                                (float)graphDiameter);
            // The fill is also clipped to m_rectfMarginArea. The stencil from ClipToPieArea is
            // disabled only in the case where it was set.
            FillRectangleClipped(rec, viewBase.m_fillGraph, false, viewBase.m_rectfMarginArea);
            if (clipGraphCircle)
            {
                m_rd.DisableStencil();
            }
        }

        /// <summary>
        /// Builds the rotated title of a round axis at the given position. The item is appended,
        /// after its shadow copies, to destinationAppendTo and is also returned. centerPercent is a
        /// percentage of the radius that moves the title outward before the radial offsets apply.
        /// </summary>
        private BatchTextDrawItem RenderSingleAxisTitle(ViewRoundBase viewBase, AxisRoundBase axis, RoundAxisTitle title, PointFloat position, double roundDiameter, double angleRad, double centerPercent, ref List<BatchTextDrawItem> destinationAppendTo)
        {
            ElvaRo.RenderingDefinitions.Alignment wratiotemp = ElvaRo.RenderingDefinitions.Alignment.Center;
            ElvaRo.RenderingDefinitions.Alignment vratiotemp = ElvaRo.RenderingDefinitions.Alignment.Center;
            float offsetX = position.X;
            float offsetY = position.Y;

            // someBorder is fixed at 0, so only m_iDistanceFromAxis moves the title vertically. A
            // vertical alignment other than Top or Bottom leaves offsetY unchanged.
            int someBorder = 0;
            int FinalPercent = 0;
            //no matter which align type vertical
            switch (title.m_enumVertAlign)
            {
                case AlignmentVertical.Top:
                    offsetY -= (someBorder + title.m_iDistanceFromAxis);

                    break;
                case AlignmentVertical.Bottom:
                    offsetY += (someBorder + title.m_iDistanceFromAxis);

                    break;
            }

            //load percentages to pixels
            int graphR = (int)(centerPercent * roundDiameter / 200);//centerradius
            int radiusZeroAtCenter = (int)(roundDiameter / 2 - graphR);

            //axis x
            FinalPercent = (title.m_iRadialOffsetPercentage * radiusZeroAtCenter / 100) + title.m_iRadialOffsetPixels;

            offsetX = offsetX + graphR + FinalPercent;

            double titleAngleRad = angleRad;
            PointFloat finalPoint = new PointFloat(offsetX, offsetY);
            // The shifted point is passed to PointToOriginalRotation with position and the angle
            // in radians, and it is updated in place. The angle is converted to degrees only after
            // this call.
            AxisRoundBase.PointToOriginalRotation(position, ref finalPoint, titleAngleRad);
            titleAngleRad = MathRoutines.RadiansAsDegrees(titleAngleRad);

            // On a reversed axis the title's own angle is subtracted instead of added.
            if (axis.m_bReversed)
            {
                titleAngleRad -= title.m_dAngle;
            }
            else
            {
                titleAngleRad += title.m_dAngle;
            }
            // Adding 1800, which is 5 × 360, keeps the angle unchanged modulo 360 while making
            // small negative values positive before %. For example, -30 + 1800 = 1770, and 1770 %
            // 360 = 330.
            titleAngleRad = (titleAngleRad + 1800) % 360;

            // Any angle strictly between 90 and 270 is turned by 180 degrees. For example, 120
            // becomes 300, so the final angle always lies in 0..90 or 270..360.
            if (titleAngleRad > 90 && titleAngleRad < 270)
            {
                titleAngleRad = (titleAngleRad + 180) % 360;
            }

            // The rotated point is truncated to whole pixels before it is used as the text anchor.
            offsetX = (int)finalPoint.X;
            offsetY = (int)finalPoint.Y;

            PointFloat offsetPoint = new PointFloat(offsetX, offsetY);

            // A title dragged by the user ignores the computed point and uses the position stored
            // on the axis.
            if (title.m_bDraggedByUser)
            {
                offsetPoint = axis.GetTitlePosition(title).ToChartType();
            }

            // Both alignments are Center, so the order in which vratiotemp and wratiotemp are
            // passed has no effect. The measured text size is cached through the ref field.
            BatchTextDrawItem vertexBuffer = new BatchTextDrawItem(title, title, title.m_strTitleText, offsetPoint.ToRenderingType(),
                                            title.m_font,
                                            title.m_color, vratiotemp, wratiotemp,
                                            titleAngleRad, ref title.m_rectTextMeasured);

            // The highlight colour replaces the title colour only when this title is the view's
            // moused object and its highlight mode is not None.
            if ((viewBase.m_mousedObject.Item == title) && (title.m_mouseHighlight != Highlight.None))
            {
                vertexBuffer.m_color = GetHighlightColor(title);
            }
            // The shadow items are added before the title item, so the batch draws them underneath
            // it.
            destinationAppendTo.AddRange(title.m_shadow.CreateShadowTexts(vertexBuffer));
            destinationAppendTo.Add(vertexBuffer);

            return vertexBuffer;
        }
    }
}

#pragma warning restore 1591
