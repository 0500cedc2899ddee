/*
 * Draws the chart's horizontal and vertical scroll bars and its custom message box, and routes
 * chart messages. Each scroll bar renderer works out the bar, button and thumb rectangles in
 * pixels. It builds draw data into the bar's rdo fields only when a field is null, then draws
 * everything inside a full-size clip rectangle and restores the previous clip afterwards.
 * ReportChartMessage either raises ChartMessage through RaiseChartMessage or stores the message in
 * the lmtg fields, and it may throw a ChartException. When enabled, it also queues a text copy in
 * each view's m_customMessages and starts a timer. CustomMessageTimer_Tick then drops one queued
 * message per view on each tick, and RenderCustomMessage draws whichever message is first.
 */
using System;
using System.Windows.Forms;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WPF.BindableCharting;

namespace ElvaRo.WinForms.Charting
{
	public sealed partial class LightningChart
		: System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, System.IDisposable
	{
		/// <summary>
		/// Computes the bar's layout from m_offset and m_size, then reuses any cached draw data as
		/// it is. The positions worked out here only reach an rdo field on a call where that field
		/// is null, so moving a bar does not move draw data that is already cached.
		/// </summary>
		private void RenderHorizontalScrollBar(HorizontalScrollBar scrollBar) {
			// A hidden bar returns before anything else, so m_rdtPlotAreaRect keeps the rectangle
			// from the last visible render.
			if(!scrollBar.m_bVisible)
				return;
			if(scrollBar != null)
				scrollBar.ChangeParentChartNode(this);
			// In ViewXY the offset is added to the aligned position, so it shifts the bar from its
			// margin-based place instead of replacing it.
			int iX = scrollBar.m_offset.m_iX; 
			int lockowidth = (int) scrollBar.m_size.m_dWidth;
			int iY = scrollBar.m_offset.m_iY; 
			int dHeight = (int) scrollBar.m_size.m_dHeight; 
			// Alignment applies only in ViewXY; other views, or an alignment value the switch does
			// not list, keep the raw offset and m_size. The bar height is never overridden here.
			if(m_chartType == ActiveView.ViewXY) 
			{
				switch(scrollBar.m_alignment)
				{
					case HorizontalScrollBarAlignment.AboveGraph:
						iX += m_viewXY.m_iMarginLeft;
						// The bar spans the plot area between the side margins; with lmtct 800 and
						// margins 60 and 20, lockowidth is 720.
						lockowidth = lmtct - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
						// The bar's bottom edge sits on the top margin: with m_iMarginTop 50 and
						// height 16, iY is offset + 34.
						iY += m_viewXY.m_iMarginTop - (int) scrollBar.m_size.m_dHeight;
						break;
					case HorizontalScrollBarAlignment.BelowGraph:
						iX += m_viewXY.m_iMarginLeft;
						lockowidth = lmtct - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
						// The bar's top edge sits where the bottom margin begins, at lmtcs minus
						// m_iMarginBottom.
						iY += lmtcs - m_viewXY.m_iMarginBottom;
						break;
					case HorizontalScrollBarAlignment.GraphCenter:
						iX += m_viewXY.m_iMarginLeft;
						lockowidth = lmtct - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
						// Centres the bar between the top margin and the bottom margin line; with
						// top 50, lmtcs 600, bottom 40 and height 16, iY is offset + 305 - 8 =
						// 297.
						iY += (m_viewXY.m_iMarginTop + (lmtcs - m_viewXY.m_iMarginBottom)) / 2 - (int) scrollBar.m_size.m_dHeight / 2;
						break;
				}
			}
			// Stays true unless LargeChange exceeds the value range; when false, the thumb is not
			// drawn and the thumb variables stay at 0.
			bool iscrollButtonSize = true;
			int iThumbX = 0,
				iThumbY = 0,
				iThumbWidth = 0,
				iThumbHeight = 0,
				iMinThumbWidth = 0;
			int lbtnWidth          = (int)scrollBar.m_buttonOptions.m_dWidth;
			int lbtnHeight         = (int)scrollBar.m_buttonOptions.m_dHeight;
			// A button that is not auto-sized is centred vertically, using integer division.
			int iButtonY = iY + (dHeight - lbtnHeight) / 2;
			// Auto-sized buttons are squares as tall as the bar and sit on its top edge.
			if(scrollBar.m_buttonOptions.m_bAutoSize) {
				lbtnWidth  = dHeight;
				lbtnHeight = lbtnWidth;
				iButtonY   = iY;
			}
			// The shape is the button size minus the border on both sides. It is written back into
			// the options so that ToShapeSettings picks it up.
			scrollBar.m_buttonOptions.m_buttonShape.m_dWidth = lbtnWidth - 2 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
			scrollBar.m_buttonOptions.m_buttonShape.m_dHeight = lbtnHeight - 2 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
			// The track is the space between the two buttons, for example 720 - 2*16 = 688.
			int iTrackWidth = lockowidth - (lbtnWidth * 2); 
			if(scrollBar.m_dLargeChange > scrollBar.m_dMaximum - scrollBar.m_dMinimum) {
				iscrollButtonSize = false;
			}
			else {
				// The thumb length is proportional to LargeChange over the range and rounded: 688
				// * 10 / 100 + 0.5 gives 69.
				iThumbWidth = (int)(iTrackWidth * scrollBar.m_dLargeChange / (scrollBar.m_dMaximum - scrollBar.m_dMinimum) + 0.5);
				if(iThumbWidth < 1)
					iThumbWidth = 1;  
				// iMinThumbWidth is the length used for clamping, sizing and centring the thumb,
				// with a floor of 10 pixels.
				iMinThumbWidth = iThumbWidth; 
				if(iMinThumbWidth < 10)
					iMinThumbWidth = 10; 
								 
				int lscrollThumb  = (int)scrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth;
				// The thumb's offset along the track is scaled from the value and truncated: value
				// 50 in 0..100 on a 688 track gives 344.
				int iTempWidth    = (int)((scrollBar.m_dValue - scrollBar.m_dMinimum) * iTrackWidth / (scrollBar.m_dMaximum - scrollBar.m_dMinimum));
				// Keeps the thumb's far end inside the track: with a 69-pixel thumb the offset
				// caps at 619, so value 100, which maps to 688, ends at 619.
				if(iTempWidth > iTrackWidth - iMinThumbWidth)
					iTempWidth = iTrackWidth - iMinThumbWidth;
				// The thumb starts after the left button.
				iThumbX        = iX + (lbtnWidth) + iTempWidth;
				iThumbHeight   = (int)scrollBar.m_scrollThumbOptions.m_dHeight;		
				// An auto-sized thumb takes the full bar height; otherwise
				// m_scrollThumbOptions.m_dHeight is used.
				if(scrollBar.m_scrollThumbOptions.m_bAutoSize)
					iThumbHeight = dHeight;
				scrollBar.m_scrollThumbOptions.m_buttonShape.m_dWidth = iMinThumbWidth - 2 * lscrollThumb;
				scrollBar.m_scrollThumbOptions.m_buttonShape.m_dHeight = iThumbHeight - 2 * lscrollThumb; 
				// Centres the thumb vertically within the bar.
				iThumbY        = iY + (dHeight - iThumbHeight) / 2;
			}
			// Saves the current clip and widens it to the whole area from (0,0) to (lmtct, lmtcs),
			// so a bar placed in a margin is not clipped away.
			RectangleRD rectTemp = m_rd.GetClipRect(); 
			m_rd.SetClipRect(new RectangleRD(0, 0, lmtct, lmtcs));
			// Stores the computed bar rectangle on the bar object, before any drawing.
			scrollBar.m_rdtPlotAreaRect = new ElvaRo.RenderingDefinitions.RectangleRD(iX, iY, lockowidth, dHeight);
			// The outline is built once and kept in rdoMesh. It is offset by half the line width,
			// plus the border width for Outer borders, so the stroke surrounds the bar and its
			// border.
			if(scrollBar.m_bDrawKeyControlBorder && (scrollBar.rdoMesh == null)) {
				float lfOffset       = (float)(scrollBar.m_lineStyle.m_dWidth / 2);
				float lfBorderExtent = 0;
				if(scrollBar.m_border.m_style == BorderType.Outer) {
					lfOffset       += (float)scrollBar.m_border.m_dWidth;
					lfBorderExtent  = (float)scrollBar.m_border.m_dWidth;
				}
				DrawData.Dispose(scrollBar.rdoMesh);
				scrollBar.rdoMesh = m_rd.MakeBorderRectDrawData(new ElvaRo.RenderingDefinitions.RectangleRD(
					iX - lfOffset,
					iY - lfOffset, 
					lockowidth + 2 * lfBorderExtent + (float)scrollBar.m_lineStyle.m_dWidth, 
					dHeight + 2 * lfBorderExtent + (float)scrollBar.m_lineStyle.m_dWidth), 
					true,
					(float)scrollBar.m_lineStyle.m_dWidth,
					ChartExtensions.ToLineDash(scrollBar.m_lineStyle.m_enumPattern),
					scrollBar.m_lineStyle.m_iPatternScale,
					(ElvaRo.RenderingDefinitions.LineAntialias)scrollBar.m_lineStyle.m_enumAntiAliasing,
					scrollBar.m_lineStyle.natja.ToArgb(),
					scrollBar.m_lineStyle.natjn);
			}
			// Both button backgrounds are rebuilt together whenever either one is missing.
			if((scrollBar.rdoLabel_Up == null) || (scrollBar.rdoLabel_Down == null)) {
				ColorRD lrgbButtonColor1 = scrollBar.m_buttonOptions.m_buttonShape.m_color1;
				ColorRD lrgbButtonColor2 = scrollBar.m_buttonOptions.m_buttonShape.m_color2;
				// While the up button is hovered during an up-button scroll, its gradient colours
				// are swapped for this build only. The originals are written back straight after,
				// so the stored options never keep the swap.
				if(scrollBar.m_eMouseOverItem == ScrollBarBase.MouseOverItem.eMouseOverButtonUp && scrollBar.m_eScrollType == ScrollBarBase.ScrollAction.eButtonUpScroll) {
					scrollBar.m_buttonOptions.m_buttonShape.m_color1 = lrgbButtonColor2;
					scrollBar.m_buttonOptions.m_buttonShape.m_color2 = lrgbButtonColor1;
				}
				// The up (left) button's centre is half a button in from the bar's left edge.
				m_rd.MakeShapeListDrawData(ref scrollBar.rdoLabel_Up, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(iX + lbtnWidth / 2f, iButtonY + lbtnHeight / 2f)}, ChartExtensions.ToShapeSettings(scrollBar.m_buttonOptions.m_buttonShape), false, false, null, PointColoringTarget.Off);
				scrollBar.m_buttonOptions.m_buttonShape.m_color1 = lrgbButtonColor1;
				scrollBar.m_buttonOptions.m_buttonShape.m_color2 = lrgbButtonColor2;				
				if(scrollBar.m_eMouseOverItem == ScrollBarBase.MouseOverItem.eMouseOverButtonDown && scrollBar.m_eScrollType == ScrollBarBase.ScrollAction.eButtonDownScroll) {
					scrollBar.m_buttonOptions.m_buttonShape.m_color1 = lrgbButtonColor2;
					scrollBar.m_buttonOptions.m_buttonShape.m_color2 = lrgbButtonColor1;
				}
				// The down (right) button's centre is half a button in from the bar's right edge.
				m_rd.MakeShapeListDrawData(ref scrollBar.rdoLabel_Down, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(iX + lockowidth - lbtnWidth / 2f, iButtonY + lbtnHeight / 2f)}, ChartExtensions.ToShapeSettings(scrollBar.m_buttonOptions.m_buttonShape), false, false, null, PointColoringTarget.Off);
				scrollBar.m_buttonOptions.m_buttonShape.m_color1 = lrgbButtonColor1;
				scrollBar.m_buttonOptions.m_buttonShape.m_color2 = lrgbButtonColor2;
								
			}
			// Builds the two arrow symbols from one symbol definition. The first is rotated by an
			// extra 180 degrees, and the angle is restored before the second, so the arrows point
			// in opposite directions.
			if((scrollBar.rdoModel == null) || (scrollBar.rdoModelQuality == null)) {
				float symbolAngle = (float)scrollBar.m_buttonOptions.m_symbol.m_dAngle;
				scrollBar.m_buttonOptions.m_symbol.m_dAngle += 180d;
				int offsetX = 0;			
				int offsetY = 0;			
				// Hovering a button nudges its symbol one pixel right and down. Unlike the
				// background swap, this depends on hover alone.
				if(scrollBar.m_eMouseOverItem == ScrollBarBase.MouseOverItem.eMouseOverButtonUp) {
					offsetX = 1;
					offsetY = 1;
				}
				// A bitmap symbol gets a texture when its index is negative or the texture has
				// been disposed. The index is stored in the options so that both symbol builds
				// share it.
				if(scrollBar.m_buttonOptions.m_symbol.m_enumShape == Shape.Bitmap)
					if(scrollBar.m_buttonOptions.m_symbol.m_iTextureResourceImage < 0 || m_rd.IsTextureDisposed(scrollBar.m_buttonOptions.m_symbol.m_iTextureResourceImage))
						scrollBar.m_buttonOptions.m_symbol.m_iTextureResourceImage = m_rd.CreateTexture(scrollBar.m_buttonOptions.m_symbol.m_bitmapImageRd, scrollBar.m_buttonOptions.m_symbol.m_iBitmapAlphaLevel);
				m_rd.MakeShapeListDrawData(ref scrollBar.rdoModel, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(iX + lbtnWidth / 2f + offsetX, iButtonY + lbtnHeight / 2f + offsetY)}, ChartExtensions.ToShapeSettings(scrollBar.m_buttonOptions.m_symbol), false, false, null, PointColoringTarget.Off);
				scrollBar.m_buttonOptions.m_symbol.m_dAngle = symbolAngle;
				offsetX = 0;
				offsetY = 0;
				if(scrollBar.m_eMouseOverItem == ScrollBarBase.MouseOverItem.eMouseOverButtonDown) {
					offsetX = 1;
					offsetY = 1;
				}
				m_rd.MakeShapeListDrawData(ref scrollBar.rdoModelQuality, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(iX + lockowidth - lbtnWidth / 2f + offsetX, iButtonY + lbtnHeight / 2f + offsetY)}, ChartExtensions.ToShapeSettings(scrollBar.m_buttonOptions.m_symbol), false, false, null, PointColoringTarget.Off);
			}
			// The thumb draw data is built even when there is no thumb, from zero positions, but
			// the draw step below skips it in that case.
			if(scrollBar.rdoImage_BackgroundFill == null) {
				ColorRD lrgbButtonColor1 = scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1;
				ColorRD lrgbButtonColor2 = scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2;
				// The thumb is highlighted while hovered, or while it is being dragged (Selecting
				// state with a scroll-box scroll).
				bool highlightThumb = ((scrollBar.m_eMouseOverItem == ScrollBarBase.MouseOverItem.eMouseOverScrollBox) || (scrollBar.m_eInteraction == UserInteractiveObject.InteractionState.Selecting && scrollBar.m_eScrollType == ScrollBarBase.ScrollAction.eScrollBoxScroll));
				if(highlightThumb) {
					scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1 = lrgbButtonColor2;
					scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2 = lrgbButtonColor1;
				}
				// The thumb centre uses integer halves of iMinThumbWidth and iThumbHeight.
				m_rd.MakeShapeListDrawData(ref scrollBar.rdoImage_BackgroundFill, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(iThumbX + iMinThumbWidth / 2, iThumbY + iThumbHeight / 2)}, ChartExtensions.ToShapeSettings(scrollBar.m_scrollThumbOptions.m_buttonShape), false, false, null, PointColoringTarget.Off);
				if(highlightThumb) {
					scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1 = lrgbButtonColor1;
					scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2 = lrgbButtonColor2;
				}				
			}
			// Draw order sets the layering: outline, bar background and border, button
			// backgrounds, arrow symbols, then the thumb on top.
			if(scrollBar.m_bDrawKeyControlBorder)
				m_rd.DrawWithDrawData(scrollBar.rdoMesh);
					
			RenderingDefinitions.PointFloat lptOrg = new RenderingDefinitions.PointFloat(0.5f, 0.5f);
			RectangleRD rectScrollbar = new ElvaRo.RenderingDefinitions.RectangleRD(iX, iY, lockowidth, dHeight);
			DrawRect(rectScrollbar, lptOrg, scrollBar.m_backgroundFill, false, 
				ElvaRo.RenderingDefinitions.RectangleRD.Empty, 0, scrollBar.m_border.m_style, 
				(float)scrollBar.m_border.m_dWidth, 
				scrollBar.m_border.m_color1,
				scrollBar.m_border.m_color2, false, false);
			// Oval buttons are drawn with antialiasing. For other styles the button backgrounds
			// keep the current antialias state. The symbols are always antialiased, and antialias
			// is switched off after them.
			bool ltIndependentButtonsEnabled = false;
			if(scrollBar.m_buttonOptions.m_style == ScrollButtonStyle.Oval)
				ltIndependentButtonsEnabled = true;
			if(ltIndependentButtonsEnabled)
				m_rd.EnableAntiAlias(true);
			m_rd.DrawWithDrawData(scrollBar.rdoLabel_Up);
			m_rd.DrawWithDrawData(scrollBar.rdoLabel_Down);
			if(!ltIndependentButtonsEnabled)
				m_rd.EnableAntiAlias(true);
			m_rd.DrawWithDrawData(scrollBar.rdoModel);
			m_rd.DrawWithDrawData(scrollBar.rdoModelQuality);
			m_rd.EnableAntiAlias(false);
			// The thumb is antialiased only for the Oval style, and antialias is switched off
			// again afterwards.
			if(iscrollButtonSize) {
				if(scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
					m_rd.EnableAntiAlias(true);
				m_rd.DrawWithDrawData(scrollBar.rdoImage_BackgroundFill);
				if(scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
					m_rd.EnableAntiAlias(false);
			}
			// Restores the clip rectangle that was saved before drawing.
			m_rd.SetClipRect(rectTemp);
		}
		/// <summary>
		/// Mirrors the horizontal renderer with the axes swapped: buttons sit at the top and
		/// bottom, and the thumb moves vertically. The layout, caching, colour swapping and draw
		/// order follow the same rules.
		/// </summary>
		private void RenderVerticalScrollBar(VerticalScrollBar scrollBar) {
			if(!scrollBar.m_bVisible)
				return;
			if(scrollBar != null)
				scrollBar.ChangeParentChartNode(this);
			int iX = scrollBar.m_offset.m_iX; 
			int iY = scrollBar.m_offset.m_iY;
			int lockowidth = (int) scrollBar.m_size.m_dWidth;
			int dHeight= (int) scrollBar.m_size.m_dHeight; 
			// In ViewXY every listed alignment sets the height to the space between the top and
			// bottom margins and puts the top edge on the top margin.
			if(m_chartType == ActiveView.ViewXY) {
				switch(scrollBar.m_alignment) {
					case VerticalScrollBarAlignment.RightToGraph:
						dHeight = lmtcs - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom;
						// The bar's left edge sits where the right margin begins.
						iX += lmtct - m_viewXY.m_iMarginRight;
						iY += m_viewXY.m_iMarginTop;
						break;
					case VerticalScrollBarAlignment.LeftToGraph:
						dHeight = lmtcs - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom;
						// The bar's right edge touches the left margin, because its own width is
						// subtracted.
						iX += m_viewXY.m_iMarginLeft - lockowidth;
						iY += m_viewXY.m_iMarginTop;
						break;
					case VerticalScrollBarAlignment.GraphCenter:
						dHeight = lmtcs - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom;
						// Centres the bar across the whole lmtct width, not between the margins:
						// lmtct 800 and width 16 give offset + 392.
						iX += lmtct / 2 - lockowidth / 2;
						iY += m_viewXY.m_iMarginTop;
						break;
				}
			}
			bool iscrollButtonSize = true;
			int iThumbX = 0,
				iThumbY = 0,
				iThumbWidth = 0,
				iThumbHeight = 0;
			int lbtnWidth          = (int) scrollBar.m_buttonOptions.m_dWidth;
			int lbtnHeight         = (int) scrollBar.m_buttonOptions.m_dHeight;
			int lscrollThumb       = (int) scrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth;
			// iButtonH1 is the top of the upper button and iButtonH2 the top of the lower button,
			// which sits flush with the bar's bottom edge.
			int iButtonH2 = iY + dHeight - lbtnHeight;
			int iButtonH1 = iY;
			// Auto-sized buttons are squares as wide as the bar, so the lower button's top is
			// recomputed from the new height.
			if(scrollBar.m_buttonOptions.m_bAutoSize) {
				lbtnWidth  = lockowidth;
				lbtnHeight = lbtnWidth;
				iButtonH2   = iY + dHeight - lbtnHeight;
			}
			scrollBar.m_buttonOptions.m_buttonShape.m_dWidth = lbtnWidth - 2 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
			scrollBar.m_buttonOptions.m_buttonShape.m_dHeight = lbtnHeight - 2 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
			if(scrollBar.m_dLargeChange > scrollBar.m_dMaximum - scrollBar.m_dMinimum) {
				iscrollButtonSize = false;
			}
			else {
				// With dHeight 400 and 16-pixel buttons, the track is 368.
				int iTrackHeight = dHeight - lbtnHeight * 2; 
				// Proportional thumb length, rounded: 368 * 20 / 200 + 0.5 gives 37.
				int iMinThumbHeight = (int)(iTrackHeight * scrollBar.m_dLargeChange / (scrollBar.m_dMaximum - scrollBar.m_dMinimum) + 0.5);
				if(iMinThumbHeight < 1) 
					iMinThumbHeight = 1;
				// The drawn thumb height has a floor of 10 pixels.
				if(iMinThumbHeight < 10) 
					iThumbHeight = 10; 
				else
					iThumbHeight = iMinThumbHeight;
				// The offset is scaled from the value and truncated, then capped so the thumb ends
				// inside the track: 368 - 37 = 331 at most.
				int iTempWidth    = (int)((scrollBar.m_dValue - scrollBar.m_dMinimum) * iTrackHeight / (scrollBar.m_dMaximum - scrollBar.m_dMinimum));
				if(iTempWidth > iTrackHeight - iThumbHeight)
					iTempWidth = iTrackHeight - iThumbHeight;
				// The thumb starts below the top button.
				iThumbY        = iY + (iTempWidth) + lbtnHeight;
				// An auto-sized thumb is as wide as the bar; otherwise its width comes from
				// m_scrollThumbOptions.m_dHeight.
				if(scrollBar.m_scrollThumbOptions.m_bAutoSize)
					iThumbWidth = lockowidth;
				else
					iThumbWidth = (int) scrollBar.m_scrollThumbOptions.m_dHeight;
				scrollBar.m_scrollThumbOptions.m_buttonShape.m_dWidth = iThumbWidth - 2*lscrollThumb;
				scrollBar.m_scrollThumbOptions.m_buttonShape.m_dHeight = iThumbHeight - 2*lscrollThumb;
				iThumbX        = iX;
			}
			RectangleRD rectTemp = m_rd.GetClipRect(); 
			m_rd.SetClipRect(new RectangleRD(0, 0, lmtct, lmtcs));
			scrollBar.m_rdtPlotAreaRect = new ElvaRo.RenderingDefinitions.RectangleRD(iX, iY, lockowidth, dHeight);
			if(scrollBar.m_bDrawKeyControlBorder && (scrollBar.rdoMesh == null)) {
				float lfOffset       = (float)(scrollBar.m_lineStyle.m_dWidth / 2);
				float lfBorderExtent = 0;
				if(scrollBar.m_border.m_style == BorderType.Outer) {
					lfOffset       += (float)scrollBar.m_border.m_dWidth;
					lfBorderExtent  = (float)scrollBar.m_border.m_dWidth;
				}
				DrawData.Dispose(scrollBar.rdoMesh);
				scrollBar.rdoMesh = m_rd.MakeBorderRectDrawData(new ElvaRo.RenderingDefinitions.RectangleRD(
					iX - lfOffset,
					iY - lfOffset, 
					lockowidth + 2 * lfBorderExtent + (float)scrollBar.m_lineStyle.m_dWidth, 
					dHeight + 2 * lfBorderExtent + (float)scrollBar.m_lineStyle.m_dWidth), 
					true,
					(float)scrollBar.m_lineStyle.m_dWidth,
					ChartExtensions.ToLineDash(scrollBar.m_lineStyle.m_enumPattern),
					scrollBar.m_lineStyle.m_iPatternScale,
					(ElvaRo.RenderingDefinitions.LineAntialias)scrollBar.m_lineStyle.m_enumAntiAliasing,
					scrollBar.m_lineStyle.natja.ToArgb(),
					scrollBar.m_lineStyle.natjn);
			}
			if((scrollBar.rdoLabel_Up == null) || (scrollBar.rdoLabel_Down == null)) {
				ColorRD lrgbButtonColor1 = scrollBar.m_buttonOptions.m_buttonShape.m_color1;
				ColorRD lrgbButtonColor2 = scrollBar.m_buttonOptions.m_buttonShape.m_color2;	
				if(scrollBar.m_eMouseOverItem == ScrollBarBase.MouseOverItem.eMouseOverButtonUp && scrollBar.m_eScrollType == ScrollBarBase.ScrollAction.eButtonUpScroll) {
					scrollBar.m_buttonOptions.m_buttonShape.m_color1 = lrgbButtonColor2;
					scrollBar.m_buttonOptions.m_buttonShape.m_color2 = lrgbButtonColor1;
				}
				// Button and symbol centres use lockowidth / 2, so they stay horizontally centred
				// even when the button width differs.
				m_rd.MakeShapeListDrawData(ref scrollBar.rdoLabel_Up, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(iX + lockowidth / 2f, iButtonH1 + lbtnHeight / 2f)}, ChartExtensions.ToShapeSettings(scrollBar.m_buttonOptions.m_buttonShape), false, false, null, PointColoringTarget.Off);
				scrollBar.m_buttonOptions.m_buttonShape.m_color1 = lrgbButtonColor1;
				scrollBar.m_buttonOptions.m_buttonShape.m_color2 = lrgbButtonColor2;				
				if(scrollBar.m_eMouseOverItem == ScrollBarBase.MouseOverItem.eMouseOverButtonDown && scrollBar.m_eScrollType == ScrollBarBase.ScrollAction.eButtonDownScroll) {
					scrollBar.m_buttonOptions.m_buttonShape.m_color1 = lrgbButtonColor2;
					scrollBar.m_buttonOptions.m_buttonShape.m_color2 = lrgbButtonColor1;
				}
				m_rd.MakeShapeListDrawData(ref scrollBar.rdoLabel_Down, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(iX + lockowidth / 2f, iButtonH2 + lbtnHeight / 2f)}, ChartExtensions.ToShapeSettings(scrollBar.m_buttonOptions.m_buttonShape), false, false, null, PointColoringTarget.Off);
				scrollBar.m_buttonOptions.m_buttonShape.m_color1 = lrgbButtonColor1;
				scrollBar.m_buttonOptions.m_buttonShape.m_color2 = lrgbButtonColor2;
			}
			if((scrollBar.rdoModel == null) || (scrollBar.rdoModelQuality == null)) {
				float symbolAngle = (float)scrollBar.m_buttonOptions.m_symbol.m_dAngle;
				scrollBar.m_buttonOptions.m_symbol.m_dAngle += 180d;
				int offsetX = 0;			
				int offsetY = 0;			
				if(scrollBar.m_eMouseOverItem == ScrollBarBase.MouseOverItem.eMouseOverButtonUp) {
					offsetX = 1;
					offsetY = 1;
				}
				if(scrollBar.m_buttonOptions.m_symbol.m_enumShape == Shape.Bitmap)
					if(scrollBar.m_buttonOptions.m_symbol.m_iTextureResourceImage < 0 || m_rd.IsTextureDisposed(scrollBar.m_buttonOptions.m_symbol.m_iTextureResourceImage))
						scrollBar.m_buttonOptions.m_symbol.m_iTextureResourceImage = m_rd.CreateTexture(scrollBar.m_buttonOptions.m_symbol.m_bitmapImageRd, scrollBar.m_buttonOptions.m_symbol.m_iBitmapAlphaLevel);
				m_rd.MakeShapeListDrawData(ref scrollBar.rdoModel, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(iX + lockowidth / 2f + offsetX, iButtonH1 + lbtnHeight / 2f + offsetY)}, ChartExtensions.ToShapeSettings(scrollBar.m_buttonOptions.m_symbol), false, false, null, PointColoringTarget.Off);
				scrollBar.m_buttonOptions.m_symbol.m_dAngle = symbolAngle;
				offsetX = 0;
				offsetY = 0;
				if(scrollBar.m_eMouseOverItem == ScrollBarBase.MouseOverItem.eMouseOverButtonDown) {
					offsetX = 1;
					offsetY = 1;
				}
				m_rd.MakeShapeListDrawData(ref scrollBar.rdoModelQuality, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(iX + lockowidth / 2f + offsetX, iButtonH2 + lbtnHeight / 2f + offsetY)}, ChartExtensions.ToShapeSettings(scrollBar.m_buttonOptions.m_symbol), false, false, null, PointColoringTarget.Off);
			}
			if(scrollBar.rdoImage_BackgroundFill == null) {
				ColorRD lrgbButtonColor1 = scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1;
				ColorRD lrgbButtonColor2 = scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2;
				bool highlightThumb = ((scrollBar.m_eMouseOverItem == ScrollBarBase.MouseOverItem.eMouseOverScrollBox) || (scrollBar.m_eInteraction == UserInteractiveObject.InteractionState.Selecting && scrollBar.m_eScrollType == ScrollBarBase.ScrollAction.eScrollBoxScroll));
				if(highlightThumb) {
					scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1 = lrgbButtonColor2;
					scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2 = lrgbButtonColor1;
				}
				// The thumb is centred on the bar's middle, lockowidth / 2, not on iThumbWidth.
				m_rd.MakeShapeListDrawData(ref scrollBar.rdoImage_BackgroundFill, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(iThumbX + lockowidth / 2f, iThumbY + iThumbHeight / 2)}, ChartExtensions.ToShapeSettings(scrollBar.m_scrollThumbOptions.m_buttonShape), false, false, null, PointColoringTarget.Off);
				if(highlightThumb) {
					scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1 = lrgbButtonColor1;
					scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2 = lrgbButtonColor2;
				}				
			}
			if(scrollBar.m_bDrawKeyControlBorder)
				m_rd.DrawWithDrawData(scrollBar.rdoMesh);
			RenderingDefinitions.PointFloat lptOrg = new RenderingDefinitions.PointFloat(0.5f, 0.5f);
			RectangleRD rectScrollbar = new ElvaRo.RenderingDefinitions.RectangleRD(iX, iY, lockowidth, dHeight);
			DrawRect(rectScrollbar, lptOrg, scrollBar.m_backgroundFill, false, 
				ElvaRo.RenderingDefinitions.RectangleRD.Empty, 0, scrollBar.m_border.m_style, 
				(float)scrollBar.m_border.m_dWidth, 
				scrollBar.m_border.m_color1,
				scrollBar.m_border.m_color2, false, false);
			bool ltIndependentButtonsEnabled = false;
			if(scrollBar.m_buttonOptions.m_style == ScrollButtonStyle.Oval)
				ltIndependentButtonsEnabled = true;
			if(ltIndependentButtonsEnabled)
				m_rd.EnableAntiAlias(true);
			m_rd.DrawWithDrawData(scrollBar.rdoLabel_Up);
			m_rd.DrawWithDrawData(scrollBar.rdoLabel_Down);
			if(!ltIndependentButtonsEnabled)
				m_rd.EnableAntiAlias(true);
			m_rd.DrawWithDrawData(scrollBar.rdoModel);
			m_rd.DrawWithDrawData(scrollBar.rdoModelQuality);
			m_rd.EnableAntiAlias(false);
			if(iscrollButtonSize) {
				if(scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
					m_rd.EnableAntiAlias(true);
				m_rd.DrawWithDrawData(scrollBar.rdoImage_BackgroundFill);
				if(scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
					m_rd.EnableAntiAlias(false);
			}
			m_rd.SetClipRect(rectTemp);
		}
		/// <summary>
		/// Returns when there is no view or no queue, or when the first queued message is empty or
		/// whitespace. Only the first message is drawn.
		/// </summary>
		private void RenderCustomMessage(ViewBase view) {
			if(view == null || view.m_customMessages == null || view.m_customMessages.Count == 0 || string.IsNullOrWhiteSpace(view.m_customMessages[0]))
			{
				return;
			}
			ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY viewXY = view as ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY; 
			// ViewXY views use natrc as the message area, and other views use m_rectViewArea.
			RectangleRD rect = viewXY != null ? viewXY.natrc : view.m_rectViewArea; 
			RectangleRD rt = m_rd.GetClipRect();
			try
			{
				m_rd.SetClipRect(rect);
				string text = string.Empty;
				// When chart messages were queued, the text is prefixed with the count of the
				// other queued messages. With 3 queued, the header shows 2, followed by the first
				// message.
				if (view.m_chartMessageAdded)
				{
					text = string.Format("Chart messages: {0}" + Environment.NewLine, view.m_customMessages.Count - 1) + view.m_customMessages[0];
				}
				else
				{
					text = view.m_customMessages[0];
				}
				// The X and Y of the value returned by ibilq give the box's text extent for the
				// render font.
				PointInt ltpti = ibilq(text, lmtgw.m_renderFont);
				float x = rect.Left;
				float y = rect.Top;
				// The configured offset is in device-independent units and is converted to pixels
				// before shifting the box from the area's top-left corner.
				if (lmtgw.m_offset != null)
				{
					x += (float)DpiHelper.DipToPx(lmtgw.m_offset.m_dX, true);
					y += (float)DpiHelper.DipToPx(lmtgw.m_offset.m_dY, true);
				}
				// num pads the text by 6 pixels on every side, so the box is the text extent plus
				// 12 in each direction.
				int num = 6;
				m_rd.DrawRotatedRectBordered(new ElvaRo.RenderingDefinitions.PointFloat(0f, 0f), new ElvaRo.RenderingDefinitions.PointFloat(x, y), new ElvaRo.RenderingDefinitions.SizeFloat(ltpti.X + 2 * num, ltpti.Y + 2 * num), ChartExtensions.ColorToRD(lmtgw.BackgroundColor), ChartExtensions.ColorToRD(lmtgw.BackgroundColor), ElvaRo.RenderingDefinitions.Direction.None, 0.0, ElvaRo.RenderingDefinitions.BorderType.None, 1f, ColorRD.DimGray, ColorRD.DimGray);
				m_rd.DrawString(text, new ElvaRo.RenderingDefinitions.PointFloat(x + num, y + num), lmtgw.m_renderFont, ChartExtensions.ColorToRD(lmtgw.ForegroundColor), ElvaRo.RenderingDefinitions.Alignment.Near, ElvaRo.RenderingDefinitions.Alignment.Near);
			}
			finally
			{
				// The finally block restores the saved clip even if measuring or drawing throws.
				m_rd.SetClipRect(rt); 
			}
		}
		/// <summary>
		/// Does nothing once the chart is disposing or disposed.
		/// </summary>
		internal void RefreshCallback(object state)
		{
			if(!m_bDisposing && !m_bDisposed)
				CheckNonActivatedHandling();
		}
		/// <summary>
		/// Returns lmtgl. RaiseChartMessage sets it to true after the ChartMessage handler returns,
		/// and ReportChartMessage clears it when it stores a message because there is no handler.
		/// </summary>
		internal bool WasMessageHandled()
		{
			return lmtgl;
		}
		/// <summary>
		/// m_lastMessageType is always updated. With a handler, the message goes through
		/// RaiseChartMessage's filtering. Without one, it is kept in the lmtg fields, and Critical
		/// or higher forces a throw.
		/// </summary>
		internal void ReportChartMessage(MessageSeverity severity, MessageType type, object source, string details, string stackTrace, bool throwException = false, Exception internalError = null)
		{
			m_lastMessageType = type;
			if (ChartMessage != null)
			{
				RaiseChartMessage(severity, type, ElvaRo.WPF.BindableCharting.SharedExtensions.ToString<MessageType>(type), details, stackTrace, this, source, DateTime.Now, internalError);
			}
			else
			{
				lmtgf = severity;
				lmtgg = type;
				lmtgh = source;
				lmtgi = details;
				lmtgj = stackTrace;
				lmtgk = DateTime.Now;
				lmtgl = false;
				if (severity >= MessageSeverity.Critical)
				{
					throwException = true;
				}
			}
			// Throws when ThrowOnError is set and the severity is above RecoverableError, when the
			// caller or the no-handler branch requests it, or whenever the severity is Critical. A
			// thrown message is never queued to the views.
			if ((m_chartOptions != null && m_chartOptions.m_bThrowOnError && severity > MessageSeverity.RecoverableError) || throwException || severity == MessageSeverity.Critical)
			{
				ChartMessageInfo messageInfo = new ChartMessageInfo
				{
					MessageSeverity = severity,
					MessageType = type,
					Description = ElvaRo.WPF.BindableCharting.SharedExtensions.ToString<MessageType>(type),
					Details = details,
					Chart = this,
					Source = source,
					TimeStamp = DateTime.Now,
					StackTrace = stackTrace,
					InternalError = internalError
				};
				throw new ChartException(this, messageInfo, true);
			}
			// Each non-null view gets a text copy of the message when
			// lmtgw._SetChartMessageAsCustomMessage is on and the severity reaches
			// lmtgw.CustomMessageSeverity.
			foreach (ViewBase item in GetArrayOfNoneNullViews())
			{
				if (item != null && lmtgw._SetChartMessageAsCustomMessage && severity >= lmtgw.CustomMessageSeverity)
				{
					item.m_chartMessageAdded = true;
					// The format uses arguments 0, 2, 4 and 6, which are the type name, details,
					// source and current time, each on its own line.
					item.m_customMessages.Add(string.Format("{0}" + Environment.NewLine + "{2}" + Environment.NewLine + "{4}" + Environment.NewLine + "{6}", ElvaRo.WPF.BindableCharting.SharedExtensions.ToString<MessageType>(type), Environment.NewLine, details, Environment.NewLine, source, Environment.NewLine, DateTime.Now));
					// The timer is set up only when it is not already running, so repeated
					// messages do not restart it. SetupTimer is given 10000 and false.
					if (!ChartTools.IsTimerEnabled(m_SetChartMessageAsCustomMessageTimer))
					{
						SetupTimer(ref m_SetChartMessageAsCustomMessageTimer, CustomMessageTimer_Tick, 10000, false);
						m_SetChartMessageAsCustomMessageTimer.Start();
					}
				}
			}
		}
		/// <summary>
		/// If the feature was switched off, the timer is deleted and the queues are left as they
		/// are. Otherwise each view with messages drops its oldest one, num totals what remains,
		/// and the timer is deleted when nothing remains.
		/// </summary>
		internal void CustomMessageTimer_Tick(object sender, EventArgs e)
		{
			if (!lmtgw._SetChartMessageAsCustomMessage)
			{
				DeleteTimer(ref m_SetChartMessageAsCustomMessageTimer, new EventHandler(CustomMessageTimer_Tick), false);
				return;
			}
			int num = 0;
			bool flag = false;
			foreach (ViewBase item in GetArrayOfNoneNullViews())
			{
				if (item.m_customMessages.Count > 0)
				{
					// For example, with 2 messages on A and 1 on B, the first tick leaves A 1 and
					// B 0 (num 1). The second tick leaves A 0, clears B's m_chartMessageAdded and
					// deletes the timer.
					item.m_customMessages.RemoveAt(0);
					num += item.m_customMessages.Count;
					// flag becomes true when lmtbt is one of the views that lost a message, and
					// only then is a node change raised.
					flag |= lmtbt == item;
				}
				else
				{
					item.m_chartMessageAdded = false;
				}
			}
			if (flag)
			{
				NotifyNodeChanged(this, this, 0u, "");
			}
			if (num == 0)
			{
				DeleteTimer(ref m_SetChartMessageAsCustomMessageTimer, new EventHandler(CustomMessageTimer_Tick), false);
			}
		}
		/// <summary>
		/// Raises nothing when there is no ChartMessage handler or no m_chartOptions.
		/// </summary>
		private void RaiseChartMessage(MessageSeverity severity, MessageType type, string description, string details, string stackTrace, LightningChart chart, object source, DateTime timeStamp, Exception internalError = null)
		{
			if (ChartMessage == null || m_chartOptions == null)
			{
				return;
			}
			// NoMinimumLevel (the core's "not for ChartMessage events" level) is not passed on as it
			// is. It is raised as a Warning, with a note added to the details.
			if (severity == MessageSeverity.NoMinimumLevel)
			{
				severity = MessageSeverity.Warning;
				details += " (Message severityND corrected to Warning.)";
			}
			// Messages below m_eChartMessageMinimumLevel are dropped without setting lmtgl;
			// Critical always passes.
			if (severity < m_chartOptions.m_eChartMessageMinimumLevel && severity != MessageSeverity.Critical)
			{
				return;
			}
			ChartMessageInfo chartMessageInfo = new ChartMessageInfo
			{
				MessageSeverity = severity,
				MessageType = type,
				Description = description,
				Details = details,
				Chart = chart,
				Source = source,
				StackTrace = stackTrace,
				TimeStamp = timeStamp,
				InternalError = internalError
			};
			// lmtgl is set only after the handler returns, so if the handler throws it keeps its
			// earlier value.
			ChartMessage(chartMessageInfo);
			lmtgl = true;
		}
		/// <summary>
		/// Forwards to the explicit IChartNodeInt implementation; CustomMessageTimer_Tick passes
		/// code 0 and empty info.
		/// </summary>
		private void NotifyNodeChanged(object sender, object source, uint code, string info)
		{
			((IChartNodeInt)this).ExecPropertyChanged(sender, source, code, info);
		}
	}
}
