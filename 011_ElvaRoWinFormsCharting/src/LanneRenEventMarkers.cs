/*
 * Draws the event markers and stock series of an XY view into the oapkn drawing target for one X
 * axis at a time. drawViewXYEventMarkers finds a pixel point for each visible marker from its X
 * value, vertical position mode, generic position and offset. It then chooses one of three clip
 * setups and passes the marker to DrawViewXYEventMarker. That method queues the marker shape,
 * stores hit-test bounds, builds label text and draws the label background. For series markers it
 * also calls MarkStackBarSeriesMeasuringFromYAxis, which adds a line clipped to the Y axis
 * segment. drawStockSeries draws sticks and candle bodies or open/close ticks for each matching
 * stock series, and restores any series fields it overrides along the way.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.EventMarkers;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewXY;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LanneRen : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Markers not bound to an X axis pass the axis test on every call and are placed at iX 0.
        /// Collected label texts are queued only after all marker shapes, each list under the clip
        /// its markers were drawn with.
        /// </summary>
        private void drawViewXYEventMarkers(AxisX axisXofSeries, double minValueOfXAxis, double maxValueOfXAxis, int iXOrder)
        {
            // With no markers the method returns before it reads any clip rectangle or allocates
            // any list.
            if (m_viewXY.m_listChartEventMarkers == null || m_viewXY.m_listChartEventMarkers.Count < 1) return;

            float iX, iY;
            // There is one text list for each clip setup below, so every list can later be queued
            // under the same clip its markers used.
            List<DrawingGeometryText> listToDrawNoX = new List<DrawingGeometryText>();
            List<DrawingGeometryText> listToDraw = new List<DrawingGeometryText>( 9 );
            List<DrawingGeometryText> listToDrawOutside = new List<DrawingGeometryText>();
            // The current graph clip is captured so that each temporary clip change below can be
            // set back to it.
            RectangleRD rectangleGraph = oapkn.GetActiveGraphClipRectangle();
            // Rectangle built by RectangleRD.SumOfTwoRectangles from the view client rectangle and
            // the graph clip. It is the clip for markers with m_bClipInsideGraph set.
            RectangleRD rectangleGraphPlusContraComCorners = RectangleRD.SumOfTwoRectangles( m_viewXY.m_rectangle2DClientCoords , rectangleGraph );
            IList<ChartEventMarker> listMarkers = m_viewXY.m_listChartEventMarkers;
            if( listMarkers != null )
            {
                foreach( ChartEventMarker marker in listMarkers )
                {
                    // Gives a bound marker that still has no axis the view's axis, before the axis
                    // comparison below would skip it.
                    if( marker.Axis == null  &&  marker.m_bBindToXAxis )
                        marker.SetAxis( m_viewXY );

                    if( marker.m_bVisible )
                    {
                        if( marker.m_bBindToXAxis )
                        {
                            // Skips markers on another X axis, and markers whose X value fails the
                            // visible range test made with their m_bClipInsideXRange flag.
                            if( marker.Axis != axisXofSeries || !AxisX.IsWithinVisibleRange( axisXofSeries , 0 , marker.m_dXValue , marker.m_bClipInsideXRange ) )
                                continue;
                            // Maps the X value over the min and max passed in by the caller, not
                            // over values read from the axis.
                            iX = axisXofSeries.ValueToCoord( marker.m_dXValue , minValueOfXAxis , maxValueOfXAxis );
                        }
                        else
                            iX = 0;

                        // Vertical anchor from the position mode: Top is 0, Bottom is oapch,
                        // GraphTop and GraphBottom sit on the margins, and GraphCenter or any
                        // other value takes their midpoint. For example, oapch 400, top margin 20
                        // and bottom margin 40 give (400-40+20)/2 = 190, halfway between 20 and
                        // 360.
                        switch( marker.m_enumVertPosition )
                        {
                            case ChartEventMarkerVerticalPosition.Top:
                                iY = 0;
                                break;
                            case ChartEventMarkerVerticalPosition.GraphTop:
                                iY = m_viewXY.m_iMarginTop;
                                break;
                            case ChartEventMarkerVerticalPosition.GraphCenter:
                                iY = ( oapch - m_viewXY.m_iMarginBottom + m_viewXY.m_iMarginTop ) / 2f;
                                break;
                            case ChartEventMarkerVerticalPosition.GraphBottom:
                                iY = oapch - m_viewXY.m_iMarginBottom;
                                break;
                            case ChartEventMarkerVerticalPosition.Bottom:
                                iY = oapch;
                                break;
                            default:
                                iY = ( oapch - m_viewXY.m_iMarginBottom + m_viewXY.m_iMarginTop ) / 2f;
                                break;
                        }

                        // A generic position replaces both coordinates found above. Under the
                        // MouseMove limitation both come from axis values, with the first view Y
                        // axis used when the marker has none. Otherwise X comes from the axis only
                        // for bound markers, and Y only when the marker has its own Y axis. In
                        // other cases the stored pixel parts are summed.
                        if( marker.useGenericPosition )
                        {
                            if( oapbv == FramerateLimitation.MouseMove )
                            {
                                AxisY yAxis = marker.m_axisY ?? m_viewXY.m_listYAxes[0];
                                iX = axisXofSeries.ValueToCoord( marker.m_posGeneric.X , true );
                                iY = yAxis.ValueToCoordinate( marker.m_posGeneric.Y );
                            }
                            else
                            {
                                if( marker.m_bBindToXAxis )
                                {
                                    iX = axisXofSeries.ValueToCoord( marker.m_posGeneric.X , true );
                                }
                                else
                                {
                                    // m_offset.m_iX is subtracted here because it is added again
                                    // to every path below. For example, coord 100, relative 5,
                                    // offset 3 and generic offset 2 give 104 here, then 107 after
                                    // the offset.
                                    iX = marker.m_posGenericCoordX + marker.m_posGenericRelativeX - marker.m_offset.m_iX + marker.m_posGenericOffsetX;
                                }

                                AxisY yAxis = marker.m_axisY;
                                if( yAxis != null )
                                    iY = yAxis.ValueToCoordinate( marker.m_posGeneric.Y );
                                else
                                    iY = marker.m_posGenericCoordY +  marker.m_posGenericRelativeY - marker.m_offset.m_iY + marker.m_posGenericOffsetY;
                            }
                        }

                        // The offset is applied after every branch, the generic ones included.
                        iX += marker.m_offset.m_iX;
                        iY += marker.m_offset.m_iY;

                        // Markers clipped inside the graph use the combined rectangle. Markers
                        // with neither clip flag use an empty rectangle. Markers clipped only to
                        // the X range use the graph rectangle. The last argument is true in the
                        // first and third branches and false in the second.
                        if( marker.m_bClipInsideGraph )
                        {
                            oapkn.SetActiveGraphClipRectangle( rectangleGraphPlusContraComCorners );
                            DrawViewXYEventMarker( iX , iY , marker , 0 , ref listToDraw , marker.m_bClipInsideXRange || marker.m_bClipInsideGraph );
                            oapkn.SetActiveGraphClipRectangle( rectangleGraph );
                        }
                        else if( !marker.m_bClipInsideXRange )
                        {
                            oapkn.SetActiveGraphClipRectangle( RectangleRD.Empty );
                            DrawViewXYEventMarker( iX , iY , marker , 0 , ref listToDrawNoX , marker.m_bClipInsideXRange || marker.m_bClipInsideGraph );
                            oapkn.SetActiveGraphClipRectangle( rectangleGraph );
                        }
                        else
                        {
                            // The clip is already the graph rectangle after this call, so no
                            // restore follows it.
                            oapkn.SetActiveGraphClipRectangle( rectangleGraph );
                            DrawViewXYEventMarker( iX , iY , marker , 0 , ref listToDrawOutside , marker.m_bClipInsideXRange || marker.m_bClipInsideGraph );
                        }
                    }
                }
            }

            // The lists are queued in this order: unclipped texts, X-range texts, then
            // graph-clipped texts. Each is queued under the clip that matches its branch, and the
            // clip is set back to the graph rectangle afterwards.
            if( 0 < listToDrawNoX.Count )
            {
                oapkn.SetActiveGraphClipRectangle( RectangleRD.Empty );
                oapkn.AddDrawingGeometryDataAboveGraphs( listToDrawNoX );
                oapkn.SetActiveGraphClipRectangle( rectangleGraph );
            }

            if( 0 < listToDrawOutside.Count )
            {
                oapkn.SetActiveGraphClipRectangle( rectangleGraph );
                oapkn.AddDrawingGeometryDataAboveGraphs( listToDrawOutside );
            }

            if( 0 < listToDraw.Count )
            {
                oapkn.SetActiveGraphClipRectangle( rectangleGraphPlusContraComCorners );
                oapkn.AddDrawingGeometryDataAboveGraphs( listToDraw );
                oapkn.SetActiveGraphClipRectangle( rectangleGraph );
            }
        }

        /// <summary>
        /// Draws one marker at pixel (iX, iY). It queues the shape unless the horizontal test
        /// fails, then records bounds and builds the label whether or not the shape was drawn.
        /// Label text and shadow are appended to geoms, while the label background is drawn
        /// directly.
        /// </summary>
        private void DrawViewXYEventMarker<d>( float iX , float iY , EventMarkerCommonBase<d> marker , int iOrder , ref List<DrawingGeometryText> geoms , bool bNoClipping ) where d : ChartNode
        {
            // A NaN coordinate drops the whole marker: no shape, no bounds update and no label.
            if( ChartTools.CalcIsNAN( iX ) || ChartTools.CalcIsNAN( iY ) )
                return;

            EventMarkerGraphicsShape marerGraphicsShape = marker.m_graphics;
            float graphicsShapeSize = (float)marerGraphicsShape.m_shapeSize;
            // When bNoClipping is false the shape is always drawn. When it is true the shape's
            // half width must reach the span from the left margin to oapci minus the right margin.
            // For example, width 10, left margin 100 and iX 95 give 95+5=100, which passes, while
            // iX 94 fails.
            if( !bNoClipping || iX + marerGraphicsShape.m_width / 2d >= m_viewXY.m_iMarginLeft && iX - marerGraphicsShape.m_width / 2d <= oapci - m_viewXY.m_iMarginRight  ) //clip inside graph
            {
                // X is rounded once and shared by the shape and the stack-bar line so that both
                // land on the same pixel column.
                int lInCX = MathRoutines.RoundToInt( iX );
                if( marerGraphicsShape.m_shape == Shape.Bitmap && marerGraphicsShape.m_bitmap != null )
                {
                    // A temporary stretched fill with a white tint is centred on the point at the
                    // shape's width and height and rotated by m_dAngle. It is disposed right after
                    // it is handed to AddBitmapFill.
                    BitmapFill bitmapFill = new BitmapFill( (IChartNode)null );
                    bitmapFill.m_image = marerGraphicsShape.m_bitmap;
                    bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
                    bitmapFill.m_tintColor = ColorRD.White;
                    oapkn.AddBitmapFill( new PointFloat( 0.5f , 0.5f ) , new PointFloat( iX , iY ) , new SizeFloat( (float)marerGraphicsShape.m_width , (float)marerGraphicsShape.m_height ) , bitmapFill , (float)marerGraphicsShape.m_dAngle , 0f );
                    bitmapFill.Dispose();
                }
                else if( marker.m_highlightState != HighlightState.None ) // replace colors with highlight
                {
                    // The shape is the marker's own m_graphics object. Its five colours are saved,
                    // blended 50 toward the highlight colour for this draw, and restored
                    // afterwards; without the restore, each draw would blend the already-blended
                    // colours again.
                    ColorRD border = marerGraphicsShape.m_border;
                    ColorRD borderUp = marerGraphicsShape.m_borderUp;
                    ColorRD borderDown = marerGraphicsShape.m_borderDown;
                    ColorRD fill = marerGraphicsShape.m_fill;
                    ColorRD fillFlag = marerGraphicsShape.m_fillFlag;
                    ColorRD highlightColor = GraphicsModeManager.ConvertToColorRD( DefaultColors.SimpleHighlightGradient );
                    // In Blink mode the highlight colour becomes oapbn, and oapcf is incremented.
                    if( marker.m_mouseHighlight == Highlight.Blink )
                    {
                        oapcf++;
                        highlightColor = oapbn;
                    }
                    marerGraphicsShape.m_border = marerGraphicsShape.m_border.InterpolateTo( highlightColor , 50d );
                    marerGraphicsShape.m_borderUp = marerGraphicsShape.m_borderUp.InterpolateTo( highlightColor , 50d );
                    marerGraphicsShape.m_borderDown = marerGraphicsShape.m_borderDown.InterpolateTo( highlightColor , 50d );
                    marerGraphicsShape.m_fill = marerGraphicsShape.m_fill.InterpolateTo( highlightColor , 50d );
                    marerGraphicsShape.m_fillFlag = marerGraphicsShape.m_fillFlag.InterpolateTo( highlightColor , 50d );
                    oapkn.AddEventMarkerGraphics( marerGraphicsShape , lInCX , MathRoutines.RoundToInt( iY ) );

                    // The stack-bar line for a series marker is added while the blended colours
                    // are still set, because the restore comes after it.
                    if( marker is SeriesEventMarker seriesEventMarker )
                        MarkStackBarSeriesMeasuringFromYAxis( seriesEventMarker , marerGraphicsShape , marker.m_axisY , lInCX );

                    marerGraphicsShape.m_border = border;
                    marerGraphicsShape.m_borderUp = borderUp;
                    marerGraphicsShape.m_borderDown = borderDown;
                    marerGraphicsShape.m_fill = fill;
                    marerGraphicsShape.m_fillFlag = fillFlag;
                }
                else
                {
                    oapkn.AddEventMarkerGraphics( marerGraphicsShape , lInCX , MathRoutines.RoundToInt( iY ) );
                    if( marker is SeriesEventMarker seriesEventMarker )
                        MarkStackBarSeriesMeasuringFromYAxis( seriesEventMarker , marerGraphicsShape , marker.m_axisY , lInCX );
                }
            }

            // These offsets apply only to Flag shapes, whose bounds move right by half the width
            // plus half the shape size, and up by half the height. For example, width 40, height
            // 20, shape size 10 and corner radius 2 give offsets of 25 and -10, a left edge at
            // iX+3, a top edge at iY-22 and a 44 by 24 box.
            int lOffsetY = -(int)( marerGraphicsShape.m_height / 2d );
            int lOffsetX = (int)( marerGraphicsShape.m_width / 2d + graphicsShapeSize / 2d );

            float cornerRadius = (float)marerGraphicsShape.m_cornerRadius;

            // The bounds grow by the corner radius on every side. Shapes other than flags are
            // centred on the point.
            RectangleRD boundingEx = marerGraphicsShape.m_shape == Shape.Flag || marerGraphicsShape.m_shape == Shape.FlagLightning ?
                new RectangleRD( (float)( iX + lOffsetX - marerGraphicsShape.m_width / 2 - cornerRadius ) ,
                                (float)( iY + lOffsetY - marerGraphicsShape.m_height / 2 - cornerRadius ) ,
                                (float)( marerGraphicsShape.m_width + 2 * cornerRadius ) ,
                                (float)( marerGraphicsShape.m_height + 2 * cornerRadius ) ) :
                new RectangleRD( (float)( iX - marerGraphicsShape.m_width / 2 - cornerRadius ) ,
                                (float)( iY - marerGraphicsShape.m_height / 2 - cornerRadius ) ,
                                (float)( marerGraphicsShape.m_width + 2 * cornerRadius ) ,
                                (float)( marerGraphicsShape.m_height + 2 * cornerRadius ) );
            
            // Callers in this file pass iOrder 0, so they fill the render-thread bounds; the value
            // 1 writes the other bounds field instead.
            if( iOrder == 1 )
                marker.m_boundsForMouseInteraction = boundingEx;
            else
                marker.m_boundsForMouseInteractionRenderThread = boundingEx;

            // The label starts at the marker point, with centre vertical and near horizontal
            // alignment. Every non-centre setting moves the text beyond half the shape size plus
            // m_iDistance, truncated to an int. For example, height 20, distance 5, iY 100 and Top
            // give 100-10-5 = 85 with Near alignment.
            if( marker.m_label != null && marker.m_label.m_bVisible ) // title
            {
                Alignment enumAlignmentY = Alignment.Center;
                Alignment enumAlignmentX = Alignment.Near;
                float fTextX = iX;
                float fTextY = iY;
                float fDistance = marker.m_label.m_iDistance;

                if( marker.m_label.m_enumVertAlign == AlignmentVertical.Bottom )
                {
                    enumAlignmentY = Alignment.Far;
                    fTextY = (int)( iY + marerGraphicsShape.m_height / 2 + fDistance );
                }
                else if( marker.m_label.m_enumVertAlign == AlignmentVertical.Center )
                {
                    enumAlignmentY = Alignment.Center;
                }
                else if( marker.m_label.m_enumVertAlign == AlignmentVertical.Top )
                {
                    enumAlignmentY = Alignment.Near;
                    fTextY = (int)( iY - marerGraphicsShape.m_height / 2 - fDistance );
                }

                if( marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Left )
                {
                    enumAlignmentX = Alignment.Near;
                    fTextX = (int)( iX - marerGraphicsShape.m_width / 2 - fDistance );
                }
                else if( marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Center )
                {
                    enumAlignmentX = Alignment.Center;
                }
                else if( marker.m_label.m_enumHorizAlign == AlignmentHorizontal.Right )
                {
                    enumAlignmentX = Alignment.Far;
                    fTextX = (int)( iX + marerGraphicsShape.m_width / 2 + fDistance );
                }

                // Flag labels move by the same offsets as the flag bounds, recomputed here with
                // integer division of the sizes.
                if( marerGraphicsShape.m_shape == Shape.Flag || marerGraphicsShape.m_shape == Shape.FlagLightning )
                {
                    lOffsetY = -(int)( marerGraphicsShape.m_height / 2 );
                    lOffsetX = (int)( marerGraphicsShape.m_width / 2 + graphicsShapeSize / 2 );
                    fTextY += lOffsetY;
                    fTextX += lOffsetX;
                }


                // m_sizef is passed by ref, and the same field is overwritten by the background
                // measurement below.
                DrawingGeometryText nodText = 
                    new DrawingGeometryText( marker , null , marker.m_label.m_strTitleText ,
                                             new PointFloat( fTextX , fTextY ) ,
                                             marker.m_label.m_font , marker.m_label.m_color ,
                                             (GeometryTextAlignment)enumAlignmentX , (GeometryTextAlignment)enumAlignmentY , marker.m_label.m_dAngle , ref marker.m_label.m_sizef );
                // The text size is measured by oapfv from the title and font and stored on the
                // node.
                nodText.m_textSize = oapfv( marker.m_label.m_strTitleText , marker.m_label.m_font );
                // The shadow geometry is added before the text, so it comes first in the list.
                if( marker.m_label.m_shadow != null )
                    geoms.AddRange( marker.m_label.m_shadow.GetDrawingGeometryDataShadow( nodText ) );
                geoms.Add( nodText );
                

                // event marker title background
                LabelStyle lableShadowStyle = new LabelStyle( marker.m_label.m_font , 
                                                              marker.m_label.m_font.m_fontWeight * 0.9f );
                marker.m_label.m_sizef = oapfv( marker.m_label.m_strTitleText , lableShadowStyle );

                PointFloat textPos = GetTextAnchorPoint( nodText , oapfv );
                RectangleRD rectangeTextBg = new RectangleRD( textPos.X - marker.m_label.m_sizef.Width / 2f ,
                                                              textPos.Y - marker.m_label.m_sizef.Height / 2f ,
                                                              marker.m_label.m_sizef.Width ,
                                                              marker.m_label.m_sizef.Height );
                
                DrawBackgroundShape( rectangeTextBg , new PointFloat( 0.5f , 0.5f ) ,
                                         marker.m_label.m_fill , false , RectangleRD.Empty , marker.m_label.m_dAngle ,
                                         marker.m_label.m_border.m_style , (float)marker.m_label.m_border.m_dWidth , marker.m_label.m_border.m_color , marker.m_label.m_border.m_colorFalloff );
            }
        }

        /// <summary>
        /// m_measuringYAxisSegment is reset to -1000 on every call. It keeps that value when there
        /// is no Y axis or no stack values, and otherwise holds the rounded marker X.
        /// </summary>
        private void MarkStackBarSeriesMeasuringFromYAxis( SeriesEventMarker seriesEventMarker , EventMarkerGraphicsShape evMarkerGraphShape , AxisY yAxis , int lInCX )
        {
            seriesEventMarker.m_measuringYAxisSegment = -1000;
            if( yAxis == null || !seriesEventMarker.StackValuesForStackBar() )
                return;

            seriesEventMarker.m_measuringYAxisSegment = lInCX;
            PointFloat[] arrPoints = GetPointsFromStackBarValueForYAxis( evMarkerGraphShape , yAxis , lInCX , out float yAxisSegmentVerticalMin , out float yAxisSegmentHeight , out int[] strokeBreakIndexes );
            DrawingGeometry drawingGeometryLine = null;
            // Exactly one stroke break index uses the overload that returns the geometry. Any
            // other index array uses the overload that takes all break indexes and fills
            // drawingGeometryLine by ref.
            if( strokeBreakIndexes != null && strokeBreakIndexes.Length == 1 )
                drawingGeometryLine = oapkn.AddLineSeries( arrPoints , true , 1f , LineJoins.Miter , 1 , LineCaps.Flat , strokeBreakIndexes[0] , LineDashStyle.Solid , false , false );
            else
                oapkn.AddLineSeries( arrPoints , true , 1f , LineJoins.Miter , 1 , LineCaps.Flat , strokeBreakIndexes[0] , LineDashStyle.Solid , false , false , strokeBreakIndexes , ref drawingGeometryLine );

            RectangleRD rectangleActiveGraph = oapkn.GetActiveGraphClipRectangle();
            // Vertically the rectangle covers the Y axis segment. Horizontally it lies one pixel
            // inside oapjn and oapci minus oapjp. For example, oapci 800, oapjn 60 and oapjp 20
            // give x 61, width 718 and a right edge at 779.
            RectangleRD punchRectangle = new RectangleRD( oapjn + 1 ,
                                                          yAxisSegmentVerticalMin ,
                                                          oapci - oapjn - oapjp - 2 ,
                                                          yAxisSegmentHeight );
            // The range region of the marker's X axis, when present, replaces the horizontal
            // extent.
            if( seriesEventMarker.Axis != null 
             && seriesEventMarker.Axis.m_rangeRegion != null )
            {
                punchRectangle.X = seriesEventMarker.Axis.m_rangeRegion.m_rect.Left;
                punchRectangle.Width = seriesEventMarker.Axis.m_rangeRegion.m_rect.Width;
            }

            // The clip holds only while the line is queued and is then set back to the rectangle
            // that was active. The line geometry is disposed once queued.
            oapkn.SetActiveGraphClipRectangle( punchRectangle );
            oapkn.AddDrawingGeometryDataAboveGraphs( drawingGeometryLine , true );
            oapkn.SetActiveGraphClipRectangle( rectangleActiveGraph );
            drawingGeometryLine.Dispose();
        }

        /// <summary>
        /// Draws the stock series of one X axis for one layer, chosen by bBehindSeries against each
        /// series' m_bBehindLineSeries. Each coordinate entry draws a High-to-Low stick, then
        /// either a candle body or open and close ticks.
        /// </summary>
        private void drawStockSeries( AxisX axisForSeries , double minValueOfXAxis , double maxValueOfXAxis , int iMaxAxesXInGraph , double maxStackedSegment , int iXOrder , bool bBehindSeries )
        {
            if( oapkn == null )
                return;

            if( m_viewXY.m_listStockStickSeries.Count < 1 )
                return;

            // iXOrder 0 uses the first thickness rectangle, and any other value uses the second.
            RectangleRD rect;
            if( iXOrder == 0 )
                rect = axisForSeries.m_rectangle2DClientCoordWithThickness;
            else
                rect = axisForSeries.m_rectangle2DClientCoordWithThickness2;

            bool useMinMaxRange = axisForSeries.HasMinOrMaxRange( iXOrder );
            // This white rectangle over the axis area is the outer clip pushed before the
            // dynamic-colour clip.
            DrawingGeometry parentGeom = oapkn.AddRectangleGeometry( rect , 0 , ColorRD.White , ColorRD.White , 0 );

            // Without an axis layout object the layout counts as Layered.
            YAxesLayout axesLayout = YAxesLayout.Layered;
            if( m_viewXY.m_axisLayout != null )
                axesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;

            // Under DynamicOperation_FastWithCoarserData this flag is false, which moves setting
            // the clip rectangle to after the layer clips are pushed instead of before.
            bool bClipWithMinMaxRangeTemp = !( oapkm.m_framerateLimitation == FramerateLimitation.DynamicOperation_FastWithCoarserData );
            foreach( StockSeries stickSeries in m_viewXY.m_listStockStickSeries )
            {
                // Series that are invisible, on another X axis, without a Y axis, on the other
                // layer, or without stack data are skipped.
                if( !stickSeries.m_bVisible || stickSeries.Axis != axisForSeries || stickSeries.m_axisY == null || stickSeries.m_bBehindLineSeries != bBehindSeries || stickSeries.m_stackDataCount == 0 )
                    continue;
                // Layered layout forces index 0, so a Y axis missing from the list does not matter
                // there. In other layouts a missing axis or a null list gives -1, and the series
                // is skipped.
                int iYAxis = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.IndexOf( stickSeries.m_axisY ) : -1;

                if( axesLayout == YAxesLayout.Layered )
                    iYAxis = 0;

                if( 0 <= iYAxis )
                {
                    float graphSegmentOffsetYPx , graphSegmentHeightPx;
                    stickSeries.m_axisY.GetGraphSegmentTopAndHeight( out graphSegmentOffsetYPx , out graphSegmentHeightPx );
                    RectangleRD myGlobalRectangle = rect; 
                    RectangleRD myRectangleWithDefinedLeftEtc = rect;
                    // Only for X order 0 with a min or max range and a valid tick index is the
                    // drawing rectangle cropped by that visible tick's rectangle.
                    if( iXOrder == 0 && useMinMaxRange && 0 <= axisForSeries.m_minRangeIndexFound && axisForSeries.m_minRangeIndexFound < axisForSeries.m_ticks.m_visibleFull.Count )
                    {
                        RectangleRD cropRect = axisForSeries.m_ticks.m_visibleFull[axisForSeries.m_minRangeIndexFound].m_rect;
                        cropRect.Subtract( myRectangleWithDefinedLeftEtc );
                        myRectangleWithDefinedLeftEtc = cropRect;
                    }
                    // The stack offset and search start are overridden for this coordinate call
                    // and restored right after, so the series keeps its own values.
                    double stackOffsetY = stickSeries.m_dStackValueOffset;
                    stickSeries.m_dStackValueOffset = minValueOfXAxis;
                    int storedSearchIndexStart = stickSeries.m_lSearchIndexStart;
                    stickSeries.m_lSearchIndexStart = -1;
                    StockSeriesPointCoordinates[] arrCrds = stickSeries.GetStockSeriesPointCoords( minValueOfXAxis ,
                                                                                                    maxValueOfXAxis ,
                                                                                                    oapci ,
                                                                                                    m_viewXY.m_iMarginLeft , m_viewXY.m_iMarginRight ,
                                                                                                    0 ,
                                                                                                    minValueOfXAxis ,
                                                                                                    0 , 0d );
                    stickSeries.m_dStackValueOffset = stackOffsetY;
                    stickSeries.m_lSearchIndexStart = storedSearchIndexStart;
                    if( arrCrds != null )
                    {
                        // The fill colours are captured before the loop. Each candle sets its body
                        // fill from them and restores the fill afterwards.
                        ColorRD strokeUp = stickSeries.m_colorStrokeUp;
                        ColorRD strokeDown = stickSeries.m_colorStrokeDown;
                        ColorRD fillUp = stickSeries.m_fillUp.m_color;
                        ColorRD fillDown = stickSeries.m_fillDown.m_color;
                        ColorRD fillFalloffUp = stickSeries.m_fillUp.m_colorFalloff;
                        ColorRD fillFalloffDown = stickSeries.m_fillDown.m_colorFalloff;
                        LineStyle lineStyle = new LineStyle( (IChartNode)null );

                        // The height is limited to the Y segment only in Stacked or Segmented
                        // layout; Layered keeps the rectangle.
                        bool boLimitStickSeriesHeight = stickSeries.m_bLimitYToStackSegment;
                        if( boLimitStickSeriesHeight )
                        {
                            if( axesLayout == YAxesLayout.Stacked || axesLayout == YAxesLayout.Segmented )
                            {
                                myGlobalRectangle = new RectangleRD( myRectangleWithDefinedLeftEtc.Left , graphSegmentOffsetYPx , myRectangleWithDefinedLeftEtc.Width , graphSegmentHeightPx );
                                myGlobalRectangle.Subtract( myRectangleWithDefinedLeftEtc );
                                myRectangleWithDefinedLeftEtc = myGlobalRectangle;
                            }
                        }

                        DrawingGeometry geomClip = null;
                        // With dynamic colouring, a clip geometry is built once and pushed again
                        // for every stick.
                        if( stickSeries.m_dynamicColor != null )
                            geomClip = CreateDynamicColorStockRect( stickSeries , minValueOfXAxis , maxValueOfXAxis , graphSegmentOffsetYPx , graphSegmentHeightPx );

                        for( int i = 0; i < arrCrds.Length; i++ )
                        {
                            StockSeriesPointCoordinates arrCrdsEntry = arrCrds[i];
                            // A single LineStyle is reused. Its colour follows CloseAboveOpen and
                            // its width is the stick width.
                            lineStyle.m_color = arrCrds[i].CloseAboveOpen ? strokeUp : strokeDown;
                            lineStyle.m_dWidth = stickSeries.m_iStickWidth;

                            DrawingGeometry geom = oapkn.AddLineSeries( new PointFloat[] { arrCrdsEntry.High , arrCrdsEntry.Low } , true , lineStyle , false );
                            if( bClipWithMinMaxRangeTemp )
                                oapkn.SetActiveGraphClipRectangle( myRectangleWithDefinedLeftEtc );
                            if( geomClip != null )
                            {
                                oapkn.PushLayerParameters();
                                oapkn.PushClip( parentGeom );
                                oapkn.PushAxisAlignedClip( geomClip );
                                oapkn.PopLayerParameters();
                            }
                            if( !bClipWithMinMaxRangeTemp )
                                oapkn.SetActiveGraphClipRectangle( myRectangleWithDefinedLeftEtc );
                            oapkn.AddDrawingGeometryDataAboveGraphs( geom , true );

                            // Candle styles fill the Range body. OptimizedCandleStick draws it
                            // with no border.
                            if( stickSeries.m_style == StockStyle.CandleStickRelativeColor || stickSeries.m_style == StockStyle.OptimizedCandleStick )
                            {
                                PointFloat center = new PointFloat( 0.5f , 0.5f );

                                Fill usedFillStyle = arrCrds[i].CloseAboveOpen ? stickSeries.m_fillUp : stickSeries.m_fillDown;
                                ColorRD fillColorTemp = usedFillStyle.m_color;
                                ColorRD fillColorFalloffTemp = usedFillStyle.m_colorFalloff;
                                usedFillStyle.m_color = arrCrds[i].CloseAboveOpen ? fillUp : fillDown;
                                usedFillStyle.m_colorFalloff = arrCrds[i].CloseAboveOpen ? fillFalloffUp : fillFalloffDown;
                                if( stickSeries.m_style == StockStyle.CandleStickRelativeColor )
                                {
                                    DrawBackgroundShape( arrCrdsEntry.Range , center , usedFillStyle , false , m_viewXY.m_rectangle2DClientCoords , 0d ,
                                                 stickSeries.m_border.m_style , (float)stickSeries.m_border.m_dWidth , stickSeries.m_border.m_color , stickSeries.m_border.m_colorFalloff );
                                }
                                else // OptimizedCandleStick
                                {
                                    DrawBackgroundShape( arrCrdsEntry.Range , center , usedFillStyle , false , m_viewXY.m_rectangle2DClientCoords , 0d ,
                                                         BorderType.None , 0.0f , stickSeries.m_border.m_color , stickSeries.m_border.m_colorFalloff );
                                }
                                usedFillStyle.m_color = fillColorTemp;
                                usedFillStyle.m_colorFalloff = fillColorFalloffTemp;
                            }
                            else
                            {
                                // In the tick style, up bars get a left tick on Range.Bottom and a
                                // right tick on Range.Top, and down bars get the opposite. Each
                                // tick runs between a body edge and the stick X, and a reversed
                                // axis swaps the outer edge.
                                if( arrCrds[i].CloseAboveOpen )
                                {
                                    PointFloat ptBottomLeft = new PointFloat( arrCrdsEntry.Range.Left , arrCrdsEntry.Range.Bottom );
                                    if( axisForSeries.m_bReversed )
                                    {
                                        ptBottomLeft.X = arrCrdsEntry.Range.Right;
                                    }
                                    PointFloat ptBottomRight = new PointFloat( arrCrdsEntry.Low.X , arrCrdsEntry.Range.Bottom );
                                    geom = oapkn.AddLineSeries( new PointFloat[] { ptBottomLeft , ptBottomRight } , true , lineStyle , false );
                                    oapkn.AddDrawingGeometryDataAboveGraphs( geom , true );

                                    PointFloat ptTopLeft = new PointFloat( arrCrdsEntry.Low.X , arrCrdsEntry.Range.Top );
                                    PointFloat ptTopRight = new PointFloat( arrCrdsEntry.Range.Right , arrCrdsEntry.Range.Top );
                                    if( axisForSeries.m_bReversed )
                                    {
                                        ptTopRight.X = arrCrdsEntry.Range.Left;
                                    }
                                    geom = oapkn.AddLineSeries( new PointFloat[] { ptTopLeft , ptTopRight } , true , lineStyle , false );
                                    oapkn.AddDrawingGeometryDataAboveGraphs( geom , true );
                                }
                                else
                                {
                                    PointFloat ptTopLeft = new PointFloat( arrCrdsEntry.Range.Left , arrCrdsEntry.Range.Top );
                                    if( axisForSeries.m_bReversed )
                                    {
                                        ptTopLeft.X = arrCrdsEntry.Range.Right;
                                    }
                                    PointFloat ptTopRight = new PointFloat( arrCrdsEntry.High.X , arrCrdsEntry.Range.Top );
                                    geom = oapkn.AddLineSeries( new PointFloat[] { ptTopLeft , ptTopRight } , true , lineStyle , false );
                                    oapkn.AddDrawingGeometryDataAboveGraphs( geom , true );

                                    PointFloat ptBottomLeft = new PointFloat( arrCrdsEntry.Low.X , arrCrdsEntry.Range.Bottom );
                                    PointFloat ptBottomRight = new PointFloat( arrCrdsEntry.Range.Right , arrCrdsEntry.Range.Bottom );
                                    if( axisForSeries.m_bReversed )
                                    {
                                        ptBottomRight.X = arrCrdsEntry.Range.Left;
                                    }
                                    geom = oapkn.AddLineSeries( new PointFloat[] { ptBottomLeft , ptBottomRight } , true , lineStyle , false );
                                    oapkn.AddDrawingGeometryDataAboveGraphs( geom , true );
                                }
                            }
                        }
                        // The shared LineStyle is disposed after all points are drawn.
                        lineStyle.Dispose();
                    }
                    // The rubber band and FreeDrawData run for every series that passed the Y axis
                    // test, even when no coordinates were returned.
                    drawStockSeriesRubberBand( axisForSeries.m_dMinimum , axisForSeries.m_dMaximum , stickSeries , 0 );
                    stickSeries.FreeDrawData( false );
                }
            }
        }
    }
}
