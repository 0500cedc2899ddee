/*
 * Renders the intensity series of one X axis into an offscreen render target and copies the
 * captured bitmap onto the GDI or SVG output. It also computes where the chart title goes from its
 * alignment, offsets, border, view margins, edge X axes and legend boxes. It holds the
 * dependency-property change callbacks: each drops identical values, copies the new value into a
 * cached field (attaching or detaching owners where needed) and usually calls InvalidateChart to
 * redraw. RenderIntensitySeriesOfAxisX temporarily overwrites m_iClientSizeW/H and each series'
 * m_mouseHighlight while RenderIntensity runs, then writes the saved values back.
 */
namespace ElvaRo.WPF.ChartingMVVM
{
	using System;
	using System.Windows;
	using System.Windows.Threading;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Windows.Controls;
	using System.Windows.Markup;
	using System.Windows.Media;
	using ElvaRo.WPF.ChartingMVVM.Views;
	using ElvaRo.WPF.ChartingMVVM.Views.View3D;
	using ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D;
	using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
	using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
	using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WPF.ChartingMVVM.ChartManager;
    using ElvaRo.WPF.ChartingMVVM.Titles;
    using ElvaRo.WPF.ChartingMVVM.SeriesXY;
    using ElvaRo.WPF.ChartingMVVM.OverlayElements;
    using ElvaRo.WPF.ChartingMVVM.Axes;
    using ElvaRo.WPF.ChartingMVVM.Annotations;
	using System.Runtime.CompilerServices;
	using System.Linq;
    using System.Windows.Interop;
    using ViewBase = ElvaRo.WPF.ChartingMVVM.Views.ViewBase;

    using Image = System.Drawing.Image;
    using Bitmap = global::System.Drawing.Bitmap;
    using Graphics = global::System.Drawing.Graphics;
	using SmoothingMode = global::System.Drawing.Drawing2D.SmoothingMode;
	using GraphicsUnit = global::System.Drawing.GraphicsUnit;

    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable, IComponentConnector
	{

		/// <summary>
		/// Draws the intensity series of viewX through RenderIntensity into a temporary render
		/// target, captures it as a bitmap and blits it into the margin-bounded plot area of the
		/// GDI or SVG output. It returns without drawing when the renderer or XY view is missing,
		/// the axis index is not 0 or 1, the axis has no intensity series, or none of them is
		/// visible. Client size, highlight states and the render target are overwritten during
		/// drawing and written back at the end.
		/// </summary>
		void RenderIntensitySeriesOfAxisX( AxisX viewX, double dAxisX_Min, double dAxisX_Max, int iXAxis_Index, double dXAxis_Thickness, int p_Margin, bool bUpper )
		{
            if( m_rd == null || m_viewXY == null )
				return;

			// Only axis indexes 0 and 1 are handled; any other value skips rendering.
			if( iXAxis_Index < 0 || iXAxis_Index > 1 )
				return;

            // Obtain correct series:
            IList<IntensitySeriesBase> arrIntensitySeries = m_viewXY.GetIntensitySeriesOfAxisX( viewX );
			// An empty series list means there is nothing to capture, so no render target is
			// created.
			if( arrIntensitySeries.Count < 1 )
				return;

			// check if colorband is visible
			bool bVisible = false;
			// One visible series is enough; RenderIntensity is then called for the whole axis, not
			// per series.
			foreach( IntensitySeriesBase Intensity in arrIntensitySeries )
			{
				if( Intensity.m_bVisible )
				{
					bVisible = true;
					break;
				}
			}
			if( !bVisible )
				return;

			// Save x,y shifts
			int iRenderingMode = m_rd.GetRenderTarget();
            // The X and Y of this point are later written into m_iClientSizeW/H, so
            // RenderIntensity lays out against this surface size instead of the control size.
            ElvaRo.RenderingDefinitions.PointInt yShifts = m_rd.GetSurfaceSize( iRenderingMode );
			// The returned value is passed to SetRenderTarget, CaptureRenderTargetToBitmap and
			// DisposeTexture, so it must stay unchanged until the texture is disposed.
			int p_nSrc_height = m_rd.CreateRenderTargetTexture( m_iClientSizeW, m_iClientSizeH );
            // bDoingGL is true only when m_rd is a RenderingEngine11; just then the drawing is
            // bracketed by StartDrawingFrame/BeginRenderWPF and EndDrawingFrame/EndRenderWPF.
            bool bDoingGL = ( m_rd is ElvaRo.RenderingEngine11.RenderingEngine11 );
            if ( bDoingGL )
			{
                // bmpTemp will come upside down so we need a new y-shift
				m_rd.StartDrawingFrame( false );
                m_rd.BeginRenderWPF( yShifts.X, yShifts.Y );
			}
			// set the 2D view with new view port
			m_rd.SetRenderTarget( 0, ref p_nSrc_height, false );
			// The clear color is reused when the bitmap is made transparent, so pixels
			// RenderIntensity leaves untouched do not cover what is already on the GDI output.
			ColorRD EmptyColor = ColorRD.Transparent;
			m_rd.Clear( EmptyColor, 0, 0 );

			// Release image data including texture data:
			foreach ( IntensitySeriesBase Intensity in arrIntensitySeries )
				Intensity.FreeDrawData( false );

			// Change current view size variable to correspond images drawn here.
			int iPrevSize_X = m_iClientSizeW;
			int iPrevSize_Y = m_iClientSizeH;
            // Swapped before RenderIntensity runs; the saved iPrevSize_X/Y size the destination
            // rectangle and are written back after the blit.
            m_iClientSizeW = yShifts.X;
            m_iClientSizeH = yShifts.Y;

			int i_size = arrIntensitySeries.Count;
			// Parallel to arrIntensitySeries: entry i holds the highlight of series i so it can be
			// restored after drawing.
			Highlight[] arrHighlight = new Highlight[ i_size ];

			for ( int i = 0; i < i_size; i++ )
			{
				IntensitySeriesBase s = arrIntensitySeries[ i ];

				// Store the previous states of the mouseHighlight colors
				arrHighlight[ i ] = s.m_mouseHighlight;

				// Set mouseHighlight to none since this method draws a texture which 
				// cannot be highlighted in this method.
				s.m_mouseHighlight = Highlight.None;
				// The Y axis flag m_bCachedTopAndHeight is reset before drawing under the swapped
				// client size.
				s.m_axisY.m_bCachedTopAndHeight = false;
			}

            // Receives the caller's arguments unchanged; only the target surface and client size
            // differ from a normal render.
            RenderIntensity( viewX, dAxisX_Min, dAxisX_Max, iXAxis_Index, dXAxis_Thickness, p_Margin, bUpper );

			// Restores each series' highlight in the same index order it was saved.
			for ( int i = 0; i < i_size; i++ )
				arrIntensitySeries[ i ].m_mouseHighlight = arrHighlight[ i ];

			// Reset belonging things
            if ( bDoingGL )
            {
                // The frame is ended before the capture below, matching the
                // StartDrawingFrame/BeginRenderWPF pair above.
                m_rd.EndDrawingFrame( true, false );
                m_rd.EndRenderWPF();
            }

			// Reads the render target back into a System.Drawing Bitmap that is drawn below and
			// disposed after the blit.
			Bitmap bmpTemp = ElvaRo.RenderingEngine.BitmapDataWinForms.GetImage( m_rd.CaptureRenderTargetToBitmap( p_nSrc_height ) );
            // Only the RGB of the clear color is used, so every pixel with that RGB becomes
            // transparent, whatever its alpha.
            bmpTemp.MakeTransparent( global::System.Drawing.Color.FromArgb(EmptyColor.R, EmptyColor.G, EmptyColor.B) );

			// Passed by ref right after the capture; the texture value is not used again in this
			// method.
			ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture( this, ref p_nSrc_height );
            
			// surface area
			RectangleRD rdArea = new RectangleRD();
			// Source rectangle in the captured surface: the plot area inside the margins, inset by
			// one pixel on each side. Example: width 800, left margin 60, right margin 20 gives X
			// = 61 and Width = 800 - 60 - 20 - 2 = 718.
			rdArea.X = ( float )( m_viewXY.m_iMarginLeft + 1 );
			rdArea.Y = ( float )( m_viewXY.m_iMarginTop + 1 );
			rdArea.Width = ( float )( m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight - 2 );
			rdArea.Height = ( float )( m_iClientSizeH - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom - 2 );

			// m_graphMargin area
			RectangleRD rdMarginArea = new RectangleRD();
			rdMarginArea.X = ( float )( m_viewXY.m_iMarginLeft + 1 );
			rdMarginArea.Y = ( float )( m_viewXY.m_iMarginTop + 1 );
			// Destination rectangle, built the same way but from the saved control size, so the
			// capture is scaled onto the real plot area.
			rdMarginArea.Width = ( float )( iPrevSize_X - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight - 2 );
			rdMarginArea.Height = ( float )( iPrevSize_Y - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom - 2 );

            // Adjust the drawing positions
			if( m_dcGDI.Item == ElvaRo.Common.InternalEnums.Destination.Print )
			{
				rdArea = new RectangleRD();
				rdArea.X = ( float )( m_viewXY.m_iMarginLeft - 1 );
				rdArea.Y = ( float )( m_viewXY.m_iMarginTop - 1 );
				rdArea.Width = ( float )( m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight +1 );
				rdArea.Height = ( float )( m_iClientSizeH - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom + 1);

				rdMarginArea = new RectangleRD();
				rdMarginArea.X = ( float )( m_viewXY.m_iMarginLeft - 1 );
				rdMarginArea.Y = ( float )( m_viewXY.m_iMarginTop );
				rdMarginArea.Width = ( float )( iPrevSize_X - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight );
				rdMarginArea.Height = ( float )( iPrevSize_Y - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom );
			}
            // SVG output goes to the vector writer with the same rectangle order; any other
            // destination draws through Graphics.DrawImage(image, destRect, srcRect,
            // GraphicsUnit.Pixel).
            if( m_dcGDI.Item == ElvaRo.Common.InternalEnums.Destination.FileSVG )
            {
                m_rdGDI.m_vectorWriter.DrawBitmap( bmpTemp, ElvaRo.Common.InternalExtensions.InternalExtensions.ToRectangle( rdMarginArea ), ElvaRo.Common.InternalExtensions.InternalExtensions.ToRectangle( rdArea ) );
            }
            else
            {
				m_rdGDI.m_graphics.DrawImage( bmpTemp, ElvaRo.Common.InternalExtensions.InternalExtensions.ToRectangle( rdMarginArea ), ElvaRo.Common.InternalExtensions.InternalExtensions.ToRectangle( rdArea ), GraphicsUnit.Pixel );
            }
			
			bmpTemp.Dispose();

			// Client size is written back before the render target is set to the saved
			// iRenderingMode, so later drawing uses the control size again.
			m_iClientSizeW = iPrevSize_X;
			m_iClientSizeH = iPrevSize_Y;

			// Reset saved x,y shifts
			m_rd.SetRenderTarget( 0, ref iRenderingMode, bDoingGL );
		}

		/// <summary>
		/// Returns the title's anchor point and text alignments. A user-dragged title is handed to
		/// the other CalculateTitlePosition overload. Otherwise X comes from the alignment switch
		/// and Y (fGap) first from the band: the top or bottom margin band, or half the client
		/// height for the rest. Offsets and border are then added, and Y is clamped so half the
		/// text height fits inside the client height.
		/// </summary>
		ChartTitlePosition CalculateTitlePosition( ViewBase viewBase )
		{
			ChartTitlePosition oTitleSize = new ChartTitlePosition();
			if( m_title.m_bDraggedByUser )
			{
				// The stored text rectangle is refreshed before delegating to the overload for a
				// dragged title.
				m_title.m_rectTextMeasured = amxcp.Invoke( m_title.m_strTitleText, m_title.m_font );
				oTitleSize.Location = CalculateTitlePosition( m_title, ref oTitleSize.TextVertAlign, ref oTitleSize.TextHorizAlign ).ToRenderingType();
				return oTitleSize;
			}

			// Vertical text alignment is always Center on the non-dragged path; only the
			// horizontal alignment depends on the switch below.
			oTitleSize.TextVertAlign = Alignment.Center;
			float fMarginTop = 0;
			float fMarginBottom = 0;
			float fMarginLeft = 0;
			float fMarginRight = 0;
			bool bXYView = false;
			if( m_chartType == ActiveView.ViewXY )
			{
				bXYView = true;
				fMarginTop = m_viewXY.m_iMarginTop;
				fMarginBottom = m_viewXY.m_iMarginBottom;
				fMarginLeft = m_viewXY.m_iMarginLeft;
				fMarginRight = m_viewXY.m_iMarginRight;
				// Top margin minus the total height of the X axes on top, so the title sits in the
				// space left above them.
				fMarginTop -= m_fTotalHeightOfXAxesOnTop;
			}

			int iXAxisMargin = 0;
			int iXAxisMargin1 = 0;

			float fGap = 0;

			// interim variable for left center and right center
			float fInTemp = 0;
			
			m_title.m_rectTextMeasured = amxcp.Invoke( m_title.m_strTitleText, m_title.m_font );
			// Half the text height is the lower clamp for Y and its distance from the bottom edge.
			fInTemp = m_title.m_rectTextMeasured.Height / 2;

			// The band test relies on the declared order of ChartTitleAlignment: the top band is
			// every value from TopLeftMargin through TopRightMargin. Values outside both ranges
			// get half the client height as Y.
			if( m_title.m_enumAlign >= ChartTitleAlignment.TopLeftMargin && m_title.m_enumAlign <= ChartTitleAlignment.TopRightMargin )
			{
				if( bXYView )
				{
                    if( viewBase is ViewXY viewXY )
                    {
                        if( viewXY.m_listXAxes != null )
                        {
                            foreach( AxisX viewX in viewXY.m_listXAxes )
                            {
                                if( viewX.m_bVisible )
                                {
                                    // Only the first visible X axis at 0 percent, the top edge,
                                    // adds to iXAxisMargin; the break below ends the scan there.
                                    if( viewX.m_dPositionInPercents == 0 )
                                    {
                                        // The height of the sample text "10.12" in the axis label
                                        // font serves as the label height.
                                        RectangleRD rectMaxGlyphHeight = amxcp.Invoke( "10.12", viewX.m_labelsFont );
                                        int iYAxis_Label = ( int )rectMaxGlyphHeight.Height;

                                        // Example: thickness 2 plus a visible Near tick of length
                                        // 6 gives 8; Near labels with gap 3 and height 14 then
                                        // give 8 + 3 + 14 = 25.
                                        iXAxisMargin += (int)viewX.m_dAxisThickness;

                                        // Near and Center ticks add their length toward the title;
                                        // Far ticks add nothing.
                                        if( viewX.m_majorTickStyle.m_bVisible && viewX.m_majorTickStyle.m_enumAlignment == Alignment.Near )
                                            iXAxisMargin += viewX.m_majorTickStyle.m_iLineLength;
                                        else if( viewX.m_majorTickStyle.m_bVisible && viewX.m_majorTickStyle.m_enumAlignment == Alignment.Center )
                                            iXAxisMargin += viewX.m_majorTickStyle.m_iLineLength;

                                        // Snapshot of axis plus tick extent, compared with half
                                        // the labels dimension for center-placed labels.
                                        iXAxisMargin1 = iXAxisMargin;

                                        // Near labels add gap and label height. Center labels add
                                        // only when half the labels dimension exceeds the
                                        // snapshot, and then add half the label height minus the
                                        // snapshot.
                                        if( viewX.m_enumLabelsPos == Alignment.Near )
                                            iXAxisMargin += ( int )viewX.m_dLabelTickGap + iYAxis_Label;
                                        else if( viewX.m_enumLabelsPos == Alignment.Center && viewX.m_iLabelsDimensionsOnAxis / 2 > iXAxisMargin1 )
                                        {
                                            iXAxisMargin += iYAxis_Label / 2 - iXAxisMargin1;
                                        }
                                        break;
                                    }
                                }
                            }
                        }

                        // A visible legend box anywhere from TopLeft to TopRight sets Y to half of
                        // m_fAxisTitleSize and ignores the axis extent. Otherwise Y is half the
                        // adjusted top margin minus iXAxisMargin. Example: 50 and 25 give 0, which
                        // the clamp below raises to half the text height.
                        if (viewXY.m_listLegendBoxes != null && viewXY.m_listLegendBoxes.Count > 0)
                        {
                            bool bBreak = false;
                            if (viewXY.m_listLegendBoxes != null)
                            {
                                foreach (LegendBoxXY lb in viewXY.m_listLegendBoxes)
                                {
                                    if (lb.m_bVisible && LegendBoxPosition.TopLeft <= lb.m_position && lb.m_position <= LegendBoxPosition.TopRight)
                                    {
                                        fGap = m_title.m_fAxisTitleSize / 2f;
                                        bBreak = true;
                                        break;
                                    }
                                }
                            }
                            if (!bBreak)
                                fGap = fMarginTop / 2 - iXAxisMargin;
                        }
                        else
                            fGap = fMarginTop / 2 - iXAxisMargin;
                    }
					else
						fGap = fMarginTop / 2 - iXAxisMargin;
				}
				else
					fGap = m_title.m_rectTextMeasured.Height / 2;
			}
			else if( m_title.m_enumAlign >= ChartTitleAlignment.BottomLeftMargin && m_title.m_enumAlign <= ChartTitleAlignment.BottomRightMargin )
			{
				if( bXYView )
				{
                    if( viewBase is ViewXY viewXY )
                    {
                        if( viewXY.m_listXAxes != null )
                        {
                            foreach( AxisX viewX in viewXY.m_listXAxes )
                            {
                                // Bottom band mirror of the top case: the first visible axis at
                                // 100 percent, with Far ticks and Far labels counting toward the
                                // title.
                                if( viewX.m_bVisible && viewX.m_dPositionInPercents == 100 )
                                {
                                    RectangleRD rectMaxGlyphHeight = amxcp.Invoke( "10.12", viewX.m_labelsFont );
                                    int iYAxis_Label = ( int )rectMaxGlyphHeight.Height;
                                    iXAxisMargin += (int)viewX.m_dAxisThickness;

                                    if( viewX.m_majorTickStyle.m_bVisible && viewX.m_majorTickStyle.m_enumAlignment == Alignment.Far )
                                        iXAxisMargin += viewX.m_majorTickStyle.m_iLineLength;
                                    else if( viewX.m_majorTickStyle.m_bVisible && viewX.m_majorTickStyle.m_enumAlignment == Alignment.Center )
                                        iXAxisMargin += viewX.m_majorTickStyle.m_iLineLength;

                                    iXAxisMargin1 = iXAxisMargin;

                                    if( viewX.m_enumLabelsPos == Alignment.Far )
                                        iXAxisMargin += ( int )viewX.m_dLabelTickGap + iYAxis_Label;
                                    else if( viewX.m_enumLabelsPos == Alignment.Center && viewX.m_iLabelsDimensionsOnAxis / 2 > iXAxisMargin1 )
                                    {
                                        iXAxisMargin += iYAxis_Label / 2 - iXAxisMargin1;
                                    }
                                    break;
                                }
                            }
                        }

                        if(viewXY.m_listLegendBoxes != null && viewXY.m_listLegendBoxes.Count > 0)
                        {
                            bool bBreak = false;
                            if(viewXY.m_listLegendBoxes != null)
                            {
                                foreach(LegendBoxXY lb in viewXY.m_listLegendBoxes)
                                {
                                    // A visible legend box anywhere from BottomLeft to BottomRight
                                    // puts Y at half of m_fAxisTitleSize above the bottom edge.
                                    if(lb.m_bVisible && LegendBoxPosition.BottomLeft <= lb.m_position && lb.m_position <= LegendBoxPosition.BottomRight)
                                    {
                                        fGap = m_iClientSizeH - m_title.m_fAxisTitleSize/2f;
                                        bBreak = true;
                                        break;
                                    }
                                }
                            }
                            if(!bBreak)
                                fGap = m_iClientSizeH - fMarginBottom / 2 + iXAxisMargin;
                        }
                        else
                            fGap = m_iClientSizeH - fMarginBottom / 2 + iXAxisMargin;
                    }
					else
						fGap = m_iClientSizeH - fMarginBottom / 2 + iXAxisMargin;
				}
				else
					fGap = m_iClientSizeH - m_title.m_rectTextMeasured.Height / 2;
			}
			else
				fGap = m_iClientSizeH / 2f;

			float fTemp = 0;
			float fBorderWidth = 0;
			// Border width counts only when a border is drawn; an Outer border adds it a second
			// time in the cases below.
			if( m_title.m_border.m_style != BorderType.None )
				fBorderWidth = ( float )m_title.m_border.m_dWidth;
			// X comes from the left edge, left margin, client center, right margin or right edge
			// plus the X offset. Top cases push Y down by border and offsets, bottom cases move it
			// by the Y offset minus an outer border, and center cases add only the Y offset. Left
			// anchors get Far text alignment, centers Center and right anchors Near. An alignment
			// with no case leaves X at 0.
			switch( m_title.m_enumAlign )
			{
				case ChartTitleAlignment.TopLeft:
					fTemp = m_title.m_offset.m_iX + ( m_title.m_border.m_style == BorderType.Outer ? fBorderWidth : 0 );
					fGap += fBorderWidth + m_title.m_offset.m_iY + ( m_title.m_border.m_style == BorderType.Outer ? fBorderWidth : 0 );
					oTitleSize.TextHorizAlign = Alignment.Far;
					break;
				case ChartTitleAlignment.BottomLeft:
					fTemp = m_title.m_offset.m_iX + ( m_title.m_border.m_style == BorderType.Outer ? fBorderWidth : 0 );
					fGap += m_title.m_offset.m_iY - ( m_title.m_border.m_style == BorderType.Outer ? fBorderWidth : 0 );
					oTitleSize.TextHorizAlign = Alignment.Far;
					break;
				case ChartTitleAlignment.TopLeftMargin:
					fTemp = fMarginLeft + m_title.m_offset.m_iX + ( m_title.m_border.m_style == BorderType.Outer ? fBorderWidth : 0 );
					fGap += fBorderWidth + m_title.m_offset.m_iY + ( m_title.m_border.m_style == BorderType.Outer ? fBorderWidth : 0 );
					oTitleSize.TextHorizAlign = Alignment.Far;
					break;
				case ChartTitleAlignment.BottomLeftMargin:
					fTemp = fMarginLeft + m_title.m_offset.m_iX + ( m_title.m_border.m_style == BorderType.Outer ? fBorderWidth : 0 );
					fGap += m_title.m_offset.m_iY - ( m_title.m_border.m_style == BorderType.Outer ? fBorderWidth : 0 );
					oTitleSize.TextHorizAlign = Alignment.Far;
					break;
				case ChartTitleAlignment.TopCenter:
					// Horizontal center of the client; the border is not added because centered
					// text needs no inset.
					fTemp = m_iClientSizeW / 2f + m_title.m_offset.m_iX;
					fGap += fBorderWidth + m_title.m_offset.m_iY + ( m_title.m_border.m_style == BorderType.Outer ? fBorderWidth : 0 );
					oTitleSize.TextHorizAlign = Alignment.Center;
					break;

				case ChartTitleAlignment.BottomCenter:
					fTemp = m_iClientSizeW / 2f + m_title.m_offset.m_iX;
					fGap += m_title.m_offset.m_iY - ( m_title.m_border.m_style == BorderType.Outer ? fBorderWidth : 0 );
					oTitleSize.TextHorizAlign = Alignment.Center;
					break;
				case ChartTitleAlignment.TopRightMargin:
					// Right margin anchors inset by an outer border so the text ends inside it.
					fTemp = m_iClientSizeW - fMarginRight + m_title.m_offset.m_iX - ( m_title.m_border.m_style == BorderType.Outer ? fBorderWidth : 0 );
					fGap += fBorderWidth + m_title.m_offset.m_iY + ( m_title.m_border.m_style == BorderType.Outer ? fBorderWidth : 0 );
					oTitleSize.TextHorizAlign = Alignment.Near;
					break;
				case ChartTitleAlignment.BottomRightMargin:
					fTemp = m_iClientSizeW - fMarginRight + m_title.m_offset.m_iX - ( m_title.m_border.m_style == BorderType.Outer ? fBorderWidth : 0 );
					fGap += m_title.m_offset.m_iY - ( m_title.m_border.m_style == BorderType.Outer ? fBorderWidth : 0 );
					oTitleSize.TextHorizAlign = Alignment.Near;
					break;
				case ChartTitleAlignment.TopRight:
					fTemp = m_iClientSizeW + m_title.m_offset.m_iX - ( m_title.m_border.m_style == BorderType.Outer ? fBorderWidth : 0 );
					fGap += fBorderWidth + m_title.m_offset.m_iY + ( m_title.m_border.m_style == BorderType.Outer ? fBorderWidth : 0 );
					oTitleSize.TextHorizAlign = Alignment.Near;
					break;
				case ChartTitleAlignment.BottomRight:
					fTemp = m_iClientSizeW + m_title.m_offset.m_iX - ( m_title.m_border.m_style == BorderType.Outer ? fBorderWidth : 0 );
					fGap += m_title.m_offset.m_iY - ( m_title.m_border.m_style == BorderType.Outer ? fBorderWidth : 0 );
					oTitleSize.TextHorizAlign = Alignment.Near;
					break;
				case ChartTitleAlignment.LeftCenter:
					fTemp = m_title.m_offset.m_iX + ( m_title.m_border.m_style == BorderType.Outer ? fBorderWidth : 0 );
					fGap += m_title.m_offset.m_iY;
					oTitleSize.TextHorizAlign = Alignment.Far;
					break;
				case ChartTitleAlignment.RightCenter:
					fTemp = m_iClientSizeW + m_title.m_offset.m_iX - ( m_title.m_border.m_style == BorderType.Outer ? fBorderWidth : 0 );
					fGap += m_title.m_offset.m_iY;
					oTitleSize.TextHorizAlign = Alignment.Near;
					break;
			}
			// Example: client height 400 and text height 20 keep Y within 10..390. If the client
			// is shorter than the text, the second clamp wins and Y drops below half the text
			// height.
			if( fGap < fInTemp )
				fGap = fInTemp;

			if( m_iClientSizeH - fInTemp < fGap )
				fGap = m_iClientSizeH - fInTemp;

			// The float results are truncated toward zero when cast to int.
			oTitleSize.Location.X = ( int )fTemp;
			oTitleSize.Location.Y = ( int )( fGap );
			return oTitleSize;
		}

		void EmptyHandler()
		{
		}

		/// <summary>
		/// Calls are dropped at compile time unless DEBUG_LOG_PIX_ALIGN_OPERATIONS is defined.
		/// </summary>
		[Conditional( "DEBUG_LOG_PIX_ALIGN_OPERATIONS" )]
		void DebugLogPixelAlignment( string p_strMsg )
		{
		}

		/// <summary>
		/// Returns when the theme equals the cached m_colorTheme. The cache is updated before
		/// ApplyColorTheme runs, then amxpc is called with the chart as both of its first two
		/// arguments and the value 0x00000400.
		/// </summary>
		internal static void OnColorThemeChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			LightningChart oLanneRen = ( LightningChart )sender;
			ColorTheme theme = ( ColorTheme )e.NewValue;

			if( oLanneRen.m_colorTheme == theme )
				return;

			oLanneRen.m_colorTheme = theme;

			// set the default color theme for chart.
			oLanneRen.ApplyColorTheme( theme );

			// now update chart gui.
			oLanneRen.amxpc( oLanneRen, oLanneRen, 0x00000400, "" );
		}

        /// <summary>
        /// Both values are boxed as object, so == is a reference comparison; the new string is then
        /// stored without redrawing.
        /// </summary>
        internal static void OnChartNameChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;

            LightningChart oLanneRen = (LightningChart)sender;
            oLanneRen.m_strChartName = (string)e.NewValue;
        }

		/// <summary>
		/// The brush is cached and, once the canvas exists, set as its Panel background. No
		/// InvalidateChart is needed because the panel repaints its own background.
		/// </summary>
		internal static void OnChartBackgroundChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			if( e.NewValue == e.OldValue )// Check for identity.
				return;

			LightningChart oLanneRen = ( LightningChart )sender;
			oLanneRen.m_backgroundBrush = e.NewValue as Brush; // Set cached valued.

			// Assign it to the chart as well
            if( oLanneRen.m_canvas != null)
                ( ( Panel )oLanneRen.m_canvas ).Background = oLanneRen.m_backgroundBrush;
		}

		/// <summary>
		/// Sets the field to the new collection, then detaches the old one (Owner.Target cleared,
		/// change handler unhooked). It attaches the new one (owner set, handler hooked,
		/// SetSubNodeOwners on each scroll bar) and redraws. A null new value leaves the field null
		/// and still redraws.
		/// </summary>
		static void OnHorizontalScrollBarCollectionChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			LightningChart oLanneRen = sender as LightningChart;

			// Unhook from previous "collection"
			HorizontalScrollBarCollection collOld = e.OldValue as HorizontalScrollBarCollection;
			HorizontalScrollBarCollection collNew = e.NewValue as HorizontalScrollBarCollection;

			if( collOld != collNew )
			{
				oLanneRen.m_listHorizontalScrollBars = collNew;

				if( collOld != null )
				{
					collOld.Owner.Target = null;
					collOld.UnHookCollectionChangedHandler();
				}

				if( collNew != null )
				{
					collNew.Owner.Target = oLanneRen;
					collNew.HookCollectionChangedHandler();
					foreach( HorizontalScrollBar horizontalScrollBar in collNew )
						horizontalScrollBar.SetSubNodeOwners( oLanneRen );
				}
				// Render when property value has changed
                oLanneRen.InvalidateChart( oLanneRen );
			}
		}

		/// <summary>
		/// Same swap and ownership steps as the horizontal case, applied to
		/// VerticalScrollBarCollection and m_listVerticalScrollBars.
		/// </summary>
		static void OnVerticalScrollBarCollectionChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			LightningChart oLanneRen = sender as LightningChart;

			// Unhook from previous "collection"
			VerticalScrollBarCollection collOld = e.OldValue as VerticalScrollBarCollection;
			VerticalScrollBarCollection collNew = e.NewValue as VerticalScrollBarCollection;

			if( collOld != collNew )
			{
				oLanneRen.m_listVerticalScrollBars = collNew;

				if( collOld != null )
				{
                    collOld.Owner.Target = null;
					collOld.UnHookCollectionChangedHandler();
				}

				if( collNew != null )
				{
                    collNew.Owner.Target = oLanneRen;
					collNew.HookCollectionChangedHandler();
					foreach( VerticalScrollBar verticalScrollBar in collNew )
						verticalScrollBar.SetSubNodeOwners( oLanneRen );
				}
				// Render when property value has changed
				oLanneRen.InvalidateChart( oLanneRen );
			}
		}

        /// <summary>
        /// A non-null manager is stored and AddChart registers this chart with it. A null value
        /// calls RemoveChart on the current manager, if any, and then clears the field. No redraw
        /// is requested.
        /// </summary>
        internal static void OnChartManagerChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue)
                return;

            LightningChart oLanneRen = (LightningChart)sender;
            ElvaRo.WPF.ChartingMVVM.ChartManager.ChartManager oController = (ElvaRo.WPF.ChartingMVVM.ChartManager.ChartManager)e.NewValue;
            if (oController != null)
            {
                oLanneRen.m_chartManager = oController;
                if (oLanneRen.m_chartManager != null)
                    oLanneRen.m_chartManager.AddChart(oLanneRen);
            }
            else
            {
                if (oLanneRen.m_chartManager != null)
                    oLanneRen.m_chartManager.RemoveChart(oLanneRen);

                oLanneRen.m_chartManager = null;
            }
        }

		/// <summary>
		/// Returns when the cached fill is already this non-null Fill. A null value still reaches
		/// SetFillBackground, followed by a redraw.
		/// </summary>
		internal static void OnChartBackgroundFillChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			if( e.NewValue == e.OldValue )// Check for identity.
				return;

			LightningChart oLanneRen = ( LightningChart )sender;

			// equality() and still not null
			if( oLanneRen.m_fillBackground == e.NewValue as Fill && e.NewValue as Fill != null )
				return;

			// set fill background
			oLanneRen.SetFillBackground( e.NewValue as Fill ); // Set cached valued.

			// Render when property value has changed
			oLanneRen.InvalidateChart( oLanneRen );// Render chart and refresh screen.
		}

		/// <summary>
		/// After SetTitle, LinkChartEvents runs only when the active view is ViewXY. The chart
		/// redraws in every view.
		/// </summary>
		internal static void OnChartTitleChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			if( e.NewValue == e.OldValue )// Check for identity.
				return;

			LightningChart oLanneRen = ( LightningChart )sender;

			// if equal and new chart title is not null then return
			if( oLanneRen.m_title == e.NewValue as ElvaRo.WPF.ChartingMVVM.Titles.ChartTitle && e.NewValue as ElvaRo.WPF.ChartingMVVM.Titles.ChartTitle != null )
				return;

			// set the title
			oLanneRen.SetTitle( e.NewValue as ElvaRo.WPF.ChartingMVVM.Titles.ChartTitle ); // Set cached valued.

			if( oLanneRen.m_chartType == ActiveView.ViewXY )
				oLanneRen.LinkChartEvents();

			// Render when property value has changed
			oLanneRen.InvalidateChart( oLanneRen );// Render chart and refresh screen.
		}

		/// <summary>
		/// Compares the typed old and new values, caches the new view through SetView3D and
		/// redraws. The view-XY and polar callbacks below follow the same steps.
		/// </summary>
		internal static void OnView3DChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			LightningChart oLanneRen = sender as LightningChart;
			ElvaRo.WPF.ChartingMVVM.Views.View3D.View3D oldValue = e.OldValue as ElvaRo.WPF.ChartingMVVM.Views.View3D.View3D;
			ElvaRo.WPF.ChartingMVVM.Views.View3D.View3D newValue = e.NewValue as ElvaRo.WPF.ChartingMVVM.Views.View3D.View3D;

			if( newValue == oldValue )// Check for identity.
				return;

			// set the 3d view
			oLanneRen.SetView3D( newValue ); // Set cached valued.

			// Render when property value has changed
			oLanneRen.InvalidateChart( oLanneRen );
		}

		internal static void OnViewXYChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			LightningChart oLanneRen = sender as LightningChart;
			ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY oldValue = e.OldValue as ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY;
			ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY newValue = e.NewValue as ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY;

			if( newValue == oldValue )// Check for identity.
				return;

			// set the XYView view
			oLanneRen.SetViewXY( newValue ); // Set cached valued.

			// Render when property value has changed
			oLanneRen.InvalidateChart( oLanneRen );
		}

		internal static void OnViewPolarChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			LightningChart oLanneRen = sender as LightningChart;
			ElvaRo.WPF.ChartingMVVM.Views.ViewPolar.ViewPolar oldValue = e.OldValue as ElvaRo.WPF.ChartingMVVM.Views.ViewPolar.ViewPolar;
			ElvaRo.WPF.ChartingMVVM.Views.ViewPolar.ViewPolar newValue = e.NewValue as ElvaRo.WPF.ChartingMVVM.Views.ViewPolar.ViewPolar;

			if( newValue == oldValue )// Check for identity.
				return;

			// set the PolarView view
			oLanneRen.SetViewPolar( newValue ); // Set cached valued.

			// Render when property value has changed
			oLanneRen.InvalidateChart( oLanneRen );
		}

		/// <summary>
		/// Unlike the XY, 3D and polar callbacks, this one also compares against the cached
		/// m_viewSmith, so reassigning the same non-null view does nothing. A null view is still
		/// passed to SetViewSmith.
		/// </summary>
		internal static void OnViewSmithChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			if( e.NewValue == e.OldValue )// Check for identity.
				return;

			LightningChart oLanneRen = ( LightningChart )sender;
			ElvaRo.WPF.ChartingMVVM.Views.ViewSmith.ViewSmith oSmithView = e.NewValue as ElvaRo.WPF.ChartingMVVM.Views.ViewSmith.ViewSmith;

			// if smith view is equal to new value and new value is not null
			if( oLanneRen.m_viewSmith == oSmithView && oSmithView != null )// Check for identity.
				return;

			// set ChartSmithView
			oLanneRen.SetViewSmith( oSmithView ); // Set cached valued.

			// Render when property value has changed
			oLanneRen.InvalidateChart( oLanneRen );
		}

		/// <summary>
		/// Same steps as the Smith callback, using m_viewPie3D and SetViewPie3D.
		/// </summary>
		internal static void OnViewPie3DChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			if( e.NewValue == e.OldValue )// Check for identity.
				return;

			LightningChart oLanneRen = ( LightningChart )sender;
			ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D.ViewPie3D oViewPie3D = e.NewValue as ElvaRo.WPF.ChartingMVVM.Views.ViewPie3D.ViewPie3D;

			// if viewpie3d is equal to new value and new value is not null
			if( oLanneRen.m_viewPie3D == oViewPie3D && oViewPie3D != null )// Check for identity.
				return;

			oLanneRen.SetViewPie3D( oViewPie3D ); // Set cached valued.

			// Render when property value has changed
			oLanneRen.InvalidateChart( oLanneRen );
		}

		/// <summary>
		/// Boxed enum values seldom share a reference, so the comparison with m_chartType is what
		/// actually filters unchanged values before SetActiveView.
		/// </summary>
		internal static void OnChartTypeChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			if( e.NewValue == e.OldValue )// Check for identity.
				return;

			LightningChart oLanneRen = ( LightningChart )sender;
			ActiveView type = ( ActiveView )e.NewValue;

			if( oLanneRen.m_chartType == type )
				return;

			oLanneRen.SetActiveView( type );

			// Render when property value has changed
			oLanneRen.InvalidateChart( oLanneRen );
		}

		/// <summary>
		/// Stores the new timer without redrawing; when the timer becomes null,
		/// SetDefaultProperties6 is called.
		/// </summary>
		internal static void OnEffectControllerTimerChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
		{
			if( e.NewValue == e.OldValue )// Check for identity.
				return;

			LightningChart oLanneRen = ( LightningChart )sender;
			DispatcherTimer effectControllerTimer = ( DispatcherTimer )e.NewValue;

			// If the current timer equals the new one then return
			if( oLanneRen.m_effectControllerTimer == effectControllerTimer )
				return;

			oLanneRen.m_effectControllerTimer = effectControllerTimer;
			if( oLanneRen.m_effectControllerTimer == null )
				oLanneRen.SetDefaultProperties6();
		}
	}
}
