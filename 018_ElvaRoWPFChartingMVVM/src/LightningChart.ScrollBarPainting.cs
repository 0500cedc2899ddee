// HideChild(HorizontalScrollBar) / HideChild(VerticalScrollBar): the scroll-bar painters that ShowFloatingMessage
// (LightningChart.LicenseAndAlignment) calls for each bar. They use the ScrollBarBase members (m_scrollBarBounds, the button, arrow,
// thumb and focus geometries, m_bHasKeyFocus); the client size is m_iClientSizeW/H, and the bar is drawn with
// m_PaintRectangle; LineStyle's joint mitering is m_lineState.
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart
	{
		private void HideChild(HorizontalScrollBar scrollBar)
		{
			if (!scrollBar.m_bVisible)
				return;

            if (scrollBar != null)
            {
                scrollBar.SetSubNodeOwners(this);
            }

			//calculate Bar size and position
			int iBarX = scrollBar.m_offset.m_iX;
			int iBarW = (int)scrollBar.m_size.m_dWidth;
			int iBarY = scrollBar.m_offset.m_iY;
			int iBarH = (int)scrollBar.m_size.m_dHeight;
			// Only the XY view adjusts the bar to the graph margins; other charts use the offset
			// and size as given.
			if (m_chartType == ActiveView.ViewXY)
			{
				switch (scrollBar.m_alignment)
				{
					case HorizontalScrollBarAlignment.AboveGraph:
						iBarX += m_viewXY.m_iMarginLeft;
						iBarW = m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
						// Above the graph, the bar's bottom edge meets the top margin.
						iBarY += m_viewXY.m_iMarginTop - (int)scrollBar.m_size.m_dHeight;
						break;
					case HorizontalScrollBarAlignment.BelowGraph:
						iBarX += m_viewXY.m_iMarginLeft;
						iBarW = m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
						iBarY += m_iClientSizeH - m_viewXY.m_iMarginBottom;
						break;
					case HorizontalScrollBarAlignment.GraphCenter:
						iBarX += m_viewXY.m_iMarginLeft;
						iBarW = m_iClientSizeW - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
						// Centred vertically between the top margin and the bottom margin line;
						// for example margins 40 and 60 in a 500 px client give a centre at 240
						// before subtracting half the bar height.
						iBarY += (m_viewXY.m_iMarginTop + (m_iClientSizeH - m_viewXY.m_iMarginBottom)) / 2 - (int)scrollBar.m_size.m_dHeight / 2;
						break;
				}
			}


			//calculate Button size and position
			bool bDrawScrollBox = true;
			int iScrollBoxX = 0;
			int iScrollBoxY = 0;
			int iScrollBoxW = 0;
			int iScrollBoxLength = 0;
			int iScrollBoxH = 0;

			int iButtonXdelta = (int)scrollBar.m_buttonOptions.m_dWidth;
			int iButtonYdelta = (int)scrollBar.m_buttonOptions.m_dHeight;
			int iButtonY2 = iBarY + (iBarH - iButtonYdelta) / 2;
			if (scrollBar.m_buttonOptions.m_bAutoSize == true)
			{
				// An auto-sized button is square with the bar's height and aligned to the bar top.
				iButtonXdelta = iBarH;
				iButtonYdelta = iButtonXdelta;
				iButtonY2 = iBarY;
			}
			//calculate button width and height based on bar bounds
			scrollBar.m_buttonOptions.m_buttonShape.m_dWidth = iButtonXdelta - 2 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
			scrollBar.m_buttonOptions.m_buttonShape.m_dHeight = iButtonYdelta - 2 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;

			//calculate free space to draw scroll box in
			int iPossibleW = iBarW - iButtonXdelta * 2;

			//check if scrollbox should be drawn at all
			if (scrollBar.m_dLargeChange > scrollBar.m_dMaximum - scrollBar.m_dMinimum)
			{
				bDrawScrollBox = false;
			}
			else
			{
				//calculate thumb size
				iScrollBoxLength = (int)(iPossibleW * scrollBar.m_dLargeChange / (scrollBar.m_dMaximum - scrollBar.m_dMinimum) + 0.5);
				if (iScrollBoxLength < 1)
				{
					iScrollBoxLength = 1;
				}
				iScrollBoxW = iScrollBoxLength;
				// The drawn thumb is at least 10 px wide so it stays clickable even for a tiny
				// page.
				if (iScrollBoxW < 10)
				{
					iScrollBoxW = 10;
				}
				//calculate thumb X position
				int iScrollBoxQuantum = (int)scrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth;
				int iScrollBoxPos = (int)((scrollBar.m_dValue - scrollBar.m_dMinimum) * iPossibleW / (scrollBar.m_dMaximum - scrollBar.m_dMinimum));
				// Clamped so a wide minimum thumb never runs past the right button; for example
				// value at maximum gives position 200, clamped to 200 minus the thumb width.
				if (iScrollBoxPos > iPossibleW - iScrollBoxW)
				{
					iScrollBoxPos = iPossibleW - iScrollBoxW;
				}
				iScrollBoxX = iBarX + iButtonXdelta + iScrollBoxPos;
				iScrollBoxH = (int)scrollBar.m_scrollThumbOptions.m_dHeight;
				if (scrollBar.m_scrollThumbOptions.m_bAutoSize == true)
				{
					iScrollBoxH = iBarH;
				}
				//calculate thumb Width and height based on bar bounds
				scrollBar.m_scrollThumbOptions.m_buttonShape.m_dWidth = (int)(iScrollBoxW - (2 * iScrollBoxQuantum));
				scrollBar.m_scrollThumbOptions.m_buttonShape.m_dHeight = (int)(iScrollBoxH - (2 * iScrollBoxQuantum));
				iScrollBoxY = iBarY + (iBarH - iScrollBoxH) / 2;
			}


			//clipping
			RectangleRD drawRect = m_rd.GetClipRect();
			m_rd.SetClipRect(new RectangleRD(0, 0, m_iClientSizeW, m_iClientSizeH));

			//set scroll bar rect
			scrollBar.m_scrollBarBounds = new RectangleRD(iBarX, iBarY, iBarW, iBarH);

			//draw focus frame
			if (scrollBar.m_bHasKeyFocus && scrollBar.m_focusGeometry == null)
			{
				float x = (float)(scrollBar.m_lineStyle.m_dWidth / 2.0);
				float addition = 0;
				if (scrollBar.m_border.m_style == BorderType.Outer)
				{
					// With an outer border the frame is moved outward by the border width so it
					// surrounds the border.
					x += (float)scrollBar.m_border.m_dWidth;
					addition = (float)scrollBar.m_border.m_dWidth;
				}
				ElvaRo.RenderingEngine.DrawData.Dispose(scrollBar.m_focusGeometry);
				scrollBar.m_focusGeometry = m_rd.MakeBorderRectDrawData(
					 new RectangleRD(iBarX - x, iBarY - x,
						  (float)(iBarW + (2.0 * addition) + scrollBar.m_lineStyle.m_dWidth),
						  (float)(iBarH + (2.0 * addition) + scrollBar.m_lineStyle.m_dWidth)),
					 true, (float)scrollBar.m_lineStyle.m_dWidth, ((LinePattern)scrollBar.m_lineStyle.m_enumPattern).ToRenderingType(), scrollBar.m_lineStyle.m_iPatternScale,
					 ((LineAntialias)scrollBar.m_lineStyle.m_enumAntiAliasing).ToRenderingType(), scrollBar.m_lineStyle.m_color.ToArgb(),
					 scrollBar.m_lineStyle.m_lineState);
			}

			if (scrollBar.m_upButtonGeometry == null ||
				 scrollBar.m_downButtonGeometry == null)
			{
				//draw buttons
				ColorRD c1 = scrollBar.m_buttonOptions.m_buttonShape.m_color1RD;
				ColorRD c2 = scrollBar.m_buttonOptions.m_buttonShape.m_color2RD;
				// A pressed button under the mouse swaps its gradient colours to look pushed; the
				// colours are restored right after the draw data is built so the options remain
				// unchanged.
				if ((scrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.buttonUpClicked) &&
					(scrollBar.m_buttonState == ScrollBarBase.ScrollBarButtonState.upButton))
				{
					scrollBar.m_buttonOptions.m_buttonShape.m_color1RD = c2;
					scrollBar.m_buttonOptions.m_buttonShape.m_color2RD = c1;
				}
				PointFloat[] arPoints = new PointFloat[1] { new PointFloat((float)(iBarX + (iButtonXdelta / 2.0)), (float)(iButtonY2 + (iButtonYdelta / 2.0))) };
				m_rd.MakeShapeListDrawData (ref scrollBar.m_upButtonGeometry,  arPoints.ToRenderingType(), scrollBar.m_buttonOptions.m_buttonShape.ToPointShapeData(), false, false, null, ElvaRo.WPF.BindableCharting.PointColoringTarget.Off);
				scrollBar.m_buttonOptions.m_buttonShape.m_color1RD = c1;
				scrollBar.m_buttonOptions.m_buttonShape.m_color2RD = c2;
				if ((scrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.buttonDownClicked) &&
					(scrollBar.m_buttonState == ScrollBarBase.ScrollBarButtonState.downButton))
				{
					scrollBar.m_buttonOptions.m_buttonShape.m_color1RD = c2;
					scrollBar.m_buttonOptions.m_buttonShape.m_color2RD = c1;
				}
				m_rd.MakeShapeListDrawData(ref scrollBar.m_downButtonGeometry , (new PointFloat[1] {new PointFloat((float)(iBarX + iBarW - (iButtonXdelta / 2.0)), (float)(iButtonY2 + (iButtonYdelta / 2.0)))}).ToRenderingType(), scrollBar.m_buttonOptions.m_buttonShape.ToPointShapeData(), false, false, null, ElvaRo.WPF.BindableCharting.PointColoringTarget.Off);
				scrollBar.m_buttonOptions.m_buttonShape.m_color1RD = c1;
				scrollBar.m_buttonOptions.m_buttonShape.m_color2RD = c2;
			}

			if (scrollBar.m_upArrowGeometry == null ||
				 scrollBar.m_downArrowGeometry == null)
			{
				//draw left/right arrows
				float angle = (float)scrollBar.m_buttonOptions.m_symbol.m_dAngle;
				// The symbol is rotated 180 degrees for the left arrow and its angle restored
				// afterwards, so one symbol serves both directions.
				scrollBar.m_buttonOptions.m_symbol.m_dAngle += 180;
				int xAdd = 0, yAdd = 0;
				// A pressed button shifts its arrow by one pixel right and down.
				if (scrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.buttonUpClicked)
				{
					xAdd = 1;
					yAdd = 1;
				}
				if (scrollBar.m_buttonOptions.m_symbol.m_enumShape == Shape.Bitmap)
				{
					// A bitmap symbol needs a live texture; it is created when none exists or the
					// device has released it.
					if (scrollBar.m_buttonOptions.m_symbol.m_iBitmapResourceIndex < 0 || m_rd.IsTextureDisposed(scrollBar.m_buttonOptions.m_symbol.m_iBitmapResourceIndex))
					{
						scrollBar.m_buttonOptions.m_symbol.m_iBitmapResourceIndex = m_rd.CreateTexture(
							scrollBar.m_buttonOptions.m_symbol.m_renderingBitmap,
							scrollBar.m_buttonOptions.m_symbol.m_iBitmapAlphaLevel);
					}
				}
				m_rd.MakeShapeListDrawData(ref scrollBar.m_upArrowGeometry, (new PointFloat[1] {new PointFloat((float)(iBarX + (iButtonXdelta / 2.0) + xAdd), (float)(iButtonY2 + (iButtonYdelta / 2.0) + yAdd))}).ToRenderingType(), scrollBar.m_buttonOptions.m_symbol.ToPointShapeData(), false, false, null, ElvaRo.WPF.BindableCharting.PointColoringTarget.Off);
				scrollBar.m_buttonOptions.m_symbol.m_dAngle = angle;
				xAdd = yAdd = 0;
				if (scrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.buttonDownClicked)
				{
					xAdd = 1;
					yAdd = 1;
				}
				m_rd.MakeShapeListDrawData(ref scrollBar.m_downArrowGeometry, (new PointFloat[1] {new PointFloat((float)(iBarX + iBarW - (iButtonXdelta / 2.0) + xAdd), (float)(iButtonY2 + (iButtonYdelta / 2.0) + yAdd))}).ToRenderingType(), scrollBar.m_buttonOptions.m_symbol.ToPointShapeData(), false, false, null, ElvaRo.WPF.BindableCharting.PointColoringTarget.Off);
			}

			if (scrollBar.m_thumbGeometry == null)
			{
				//draw thumb
				ColorRD c1 = scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1RD;
				ColorRD c2 = scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2RD;
				// The thumb looks pressed while dragged or while selected under the mouse.
				bool bXyz = (scrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.scrollBoxDragged ||
									(scrollBar.m_interactionState == UserInteractiveObject.InteractionState.Selecting && scrollBar.m_buttonState == ScrollBarBase.ScrollBarButtonState.scrollBox));
				if (bXyz == true)
				{
					scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1RD = c2;
					scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2RD = c1;
				}
				PointFloat[] arPoints = new PointFloat[1] { new PointFloat(iScrollBoxX + (iScrollBoxW / 2), iScrollBoxY + (iScrollBoxH / 2)) };
				m_rd.MakeShapeListDrawData(
				    ref scrollBar.m_thumbGeometry,       
					arPoints.ToRenderingType(), scrollBar.m_scrollThumbOptions.m_buttonShape.ToPointShapeData(),
					false, false, null, ElvaRo.WPF.BindableCharting.PointColoringTarget.Off);
				if (bXyz == true)
				{
					scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1RD = c1;
					scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2RD = c2;
				}
			}

			if (scrollBar.m_bHasKeyFocus)
			{
				m_rd.DrawWithDrawData(scrollBar.m_focusGeometry);
			}

			PointFloat pFill = new PointFloat(0.5F, 0.5F);
			RectangleRD rectVis = new RectangleRD(iBarX, iBarY, iBarW, iBarH);

			m_PaintRectangle(rectVis, pFill, scrollBar.m_backgroundFill, false,
				RectangleRD.Empty, 0,
				scrollBar.m_border.m_style, (float)scrollBar.m_border.m_dWidth, scrollBar.m_border.m_color1, scrollBar.m_border.m_color2, false);

			bool AA = false;
			// Oval buttons are drawn anti-aliased; arrows are always drawn anti-aliased, and
			// anti-aliasing is switched off afterwards.
			if (scrollBar.m_buttonOptions.m_style == ScrollButtonStyle.Oval)
			{
				AA = true;
			}
			if (AA == true)
			{
				m_rd.EnableAntiAlias(true);
			}

			m_rd.DrawWithDrawData(scrollBar.m_upButtonGeometry);
			m_rd.DrawWithDrawData(scrollBar.m_downButtonGeometry);
			if (AA == false)
			{
				m_rd.EnableAntiAlias(true);
			}
			m_rd.DrawWithDrawData(scrollBar.m_upArrowGeometry);
			m_rd.DrawWithDrawData(scrollBar.m_downArrowGeometry);
			m_rd.EnableAntiAlias(false);

			if (bDrawScrollBox == true)
			{
				AA = false;
				if (scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
				{
					AA = true;
				}
				if (AA == true)
				{
					m_rd.EnableAntiAlias(true);
				}
				m_rd.DrawWithDrawData(scrollBar.m_thumbGeometry);
				if (AA == true)
				{
					m_rd.EnableAntiAlias( false);
				}
			}
			// Restores the clip rectangle the caller had before this method.
			m_rd.SetClipRect(drawRect);
		}

        private void HideChild(VerticalScrollBar scrollBar)
        {
            if (!scrollBar.m_bVisible)
                return;

            if (scrollBar != null)
            {
                scrollBar.SetSubNodeOwners(this);
            }

            //calculate Bar size and position
            int iBarX = scrollBar.m_offset.m_iX;
            int iBarY = scrollBar.m_offset.m_iY;
            int iBarW = (int)scrollBar.m_size.m_dWidth;
            int iBarH = (int)scrollBar.m_size.m_dHeight;
            // In ViewXY the bar spans the plot height between the top and bottom margins.
            if (m_chartType == ActiveView.ViewXY)
            {
                switch (scrollBar.m_alignment)
                {
                    case VerticalScrollBarAlignment.RightToGraph:
                        iBarH = m_iClientSizeH - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom;
                        iBarX += m_iClientSizeW - m_viewXY.m_iMarginRight;
                        iBarY += m_viewXY.m_iMarginTop;
                        break;
                    case VerticalScrollBarAlignment.LeftToGraph:
                        iBarH = m_iClientSizeH - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom;
                        iBarX += m_viewXY.m_iMarginLeft - iBarW;
                        iBarY += m_viewXY.m_iMarginTop;
                        break;
                    case VerticalScrollBarAlignment.GraphCenter:
                        iBarH = m_iClientSizeH - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom;
                        // GraphCenter centers the bar on the full client width, not on the plot area.
                        iBarX += m_iClientSizeW / 2 - iBarW / 2;
                        iBarY += m_viewXY.m_iMarginTop;
                        break;
                }
            }

            //calculate Button size and position
            bool bDrawScrollBox = true;
            int iScrollBoxX = 0;
            int iScrollBoxY = 0;
            int iScrollBoxW = 0;
            int iScrollBoxH = 0;
            int iButtonXdelta = (int)scrollBar.m_buttonOptions.m_dWidth;
            int iButtonYdelta = (int)scrollBar.m_buttonOptions.m_dHeight;
            int iScrollBoxQuantum = (int)scrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth;
            int iButtonY1 = iBarY;
            int iButtonY2 = iBarY + iBarH - iButtonYdelta;
            // Auto-sized buttons are squares as wide as the bar, so the lower button's top is recomputed.
            if (scrollBar.m_buttonOptions.m_bAutoSize)
            {
                iButtonXdelta = iBarW;
                iButtonYdelta = iButtonXdelta;
                iButtonY2 = iBarY + iBarH - iButtonYdelta;
            }
            scrollBar.m_buttonOptions.m_buttonShape.m_dWidth = iButtonXdelta - 2 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
            scrollBar.m_buttonOptions.m_buttonShape.m_dHeight = iButtonYdelta - 2 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
            if (scrollBar.m_dLargeChange > scrollBar.m_dMaximum - scrollBar.m_dMinimum)
            {
                // When LargeChange exceeds the value range the thumb is not drawn.
                bDrawScrollBox = false;
            }
            else
            {
                int iPossibleH = iBarH - iButtonYdelta * 2;
                int iScrollBoxLength = (int)(iPossibleH * scrollBar.m_dLargeChange / (scrollBar.m_dMaximum - scrollBar.m_dMinimum) + 0.5);
                if (iScrollBoxLength < 1)
                    iScrollBoxLength = 1;
                // The drawn thumb is at least 10 px high so it stays clickable even for a tiny page.
                iScrollBoxH = iScrollBoxLength < 10 ? 10 : iScrollBoxLength;
                // The thumb offset is clamped so the thumb's bottom stays above the lower button.
                int iScrollBoxPos = (int)((scrollBar.m_dValue - scrollBar.m_dMinimum) * iPossibleH / (scrollBar.m_dMaximum - scrollBar.m_dMinimum));
                if (iScrollBoxPos > iPossibleH - iScrollBoxH)
                    iScrollBoxPos = iPossibleH - iScrollBoxH;
                iScrollBoxY = iBarY + iScrollBoxPos + iButtonYdelta;
                // Without auto-size, the thumb's thickness comes from the thumb options' height setting.
                if (scrollBar.m_scrollThumbOptions.m_bAutoSize)
                    iScrollBoxW = iBarW;
                else
                    iScrollBoxW = (int)scrollBar.m_scrollThumbOptions.m_dHeight;
                scrollBar.m_scrollThumbOptions.m_buttonShape.m_dWidth = iScrollBoxW - 2 * iScrollBoxQuantum;
                scrollBar.m_scrollThumbOptions.m_buttonShape.m_dHeight = iScrollBoxH - 2 * iScrollBoxQuantum;
                iScrollBoxX = iBarX;
            }

            //clipping
            RectangleRD drawRect = m_rd.GetClipRect();
            m_rd.SetClipRect(new RectangleRD(0, 0, m_iClientSizeW, m_iClientSizeH));

            //set scroll bar rect
            scrollBar.m_scrollBarBounds = new RectangleRD(iBarX, iBarY, iBarW, iBarH);

            //draw focus frame
            if (scrollBar.m_bHasKeyFocus && scrollBar.m_focusGeometry == null)
            {
                float x = (float)(scrollBar.m_lineStyle.m_dWidth / 2.0);
                float addition = 0;
                if (scrollBar.m_border.m_style == BorderType.Outer)
                {
                    x += (float)scrollBar.m_border.m_dWidth;
                    addition = (float)scrollBar.m_border.m_dWidth;
                }
                ElvaRo.RenderingEngine.DrawData.Dispose(scrollBar.m_focusGeometry);
                scrollBar.m_focusGeometry = m_rd.MakeBorderRectDrawData(
                     new RectangleRD(iBarX - x, iBarY - x,
                          (float)(iBarW + (2.0 * addition) + scrollBar.m_lineStyle.m_dWidth),
                          (float)(iBarH + (2.0 * addition) + scrollBar.m_lineStyle.m_dWidth)),
                     true, (float)scrollBar.m_lineStyle.m_dWidth, ((LinePattern)scrollBar.m_lineStyle.m_enumPattern).ToRenderingType(), scrollBar.m_lineStyle.m_iPatternScale,
                     ((LineAntialias)scrollBar.m_lineStyle.m_enumAntiAliasing).ToRenderingType(), scrollBar.m_lineStyle.m_color.ToArgb(),
                     scrollBar.m_lineStyle.m_lineState);
            }

            if (scrollBar.m_upButtonGeometry == null || scrollBar.m_downButtonGeometry == null)
            {
                //draw buttons; a pressed button under the mouse swaps its gradient colours, restored right after
                ColorRD c1 = scrollBar.m_buttonOptions.m_buttonShape.m_color1RD;
                ColorRD c2 = scrollBar.m_buttonOptions.m_buttonShape.m_color2RD;
                if ((scrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.buttonUpClicked) &&
                    (scrollBar.m_buttonState == ScrollBarBase.ScrollBarButtonState.upButton))
                {
                    scrollBar.m_buttonOptions.m_buttonShape.m_color1RD = c2;
                    scrollBar.m_buttonOptions.m_buttonShape.m_color2RD = c1;
                }
                m_rd.MakeShapeListDrawData(ref scrollBar.m_upButtonGeometry, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(iBarX + iBarW / 2f, iButtonY1 + iButtonYdelta / 2f) }, scrollBar.m_buttonOptions.m_buttonShape.ToPointShapeData(), false, false, null, ElvaRo.WPF.BindableCharting.PointColoringTarget.Off);
                scrollBar.m_buttonOptions.m_buttonShape.m_color1RD = c1;
                scrollBar.m_buttonOptions.m_buttonShape.m_color2RD = c2;
                if ((scrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.buttonDownClicked) &&
                    (scrollBar.m_buttonState == ScrollBarBase.ScrollBarButtonState.downButton))
                {
                    scrollBar.m_buttonOptions.m_buttonShape.m_color1RD = c2;
                    scrollBar.m_buttonOptions.m_buttonShape.m_color2RD = c1;
                }
                m_rd.MakeShapeListDrawData(ref scrollBar.m_downButtonGeometry, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(iBarX + iBarW / 2f, iButtonY2 + iButtonYdelta / 2f) }, scrollBar.m_buttonOptions.m_buttonShape.ToPointShapeData(), false, false, null, ElvaRo.WPF.BindableCharting.PointColoringTarget.Off);
                scrollBar.m_buttonOptions.m_buttonShape.m_color1RD = c1;
                scrollBar.m_buttonOptions.m_buttonShape.m_color2RD = c2;
            }

            if (scrollBar.m_upArrowGeometry == null || scrollBar.m_downArrowGeometry == null)
            {
                //draw up/down arrows: the symbol is turned 180 degrees for the first one and restored afterwards
                float angle = (float)scrollBar.m_buttonOptions.m_symbol.m_dAngle;
                scrollBar.m_buttonOptions.m_symbol.m_dAngle += 180;
                int xAdd = 0, yAdd = 0;
                // A pressed button shifts its arrow by one pixel right and down.
                if (scrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.buttonUpClicked)
                {
                    xAdd = 1;
                    yAdd = 1;
                }
                if (scrollBar.m_buttonOptions.m_symbol.m_enumShape == Shape.Bitmap)
                {
                    if (scrollBar.m_buttonOptions.m_symbol.m_iBitmapResourceIndex < 0 || m_rd.IsTextureDisposed(scrollBar.m_buttonOptions.m_symbol.m_iBitmapResourceIndex))
                    {
                        scrollBar.m_buttonOptions.m_symbol.m_iBitmapResourceIndex = m_rd.CreateTexture(
                            scrollBar.m_buttonOptions.m_symbol.m_renderingBitmap,
                            scrollBar.m_buttonOptions.m_symbol.m_iBitmapAlphaLevel);
                    }
                }
                m_rd.MakeShapeListDrawData(ref scrollBar.m_upArrowGeometry, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(iBarX + iBarW / 2f + xAdd, iButtonY1 + iButtonYdelta / 2f + yAdd) }, scrollBar.m_buttonOptions.m_symbol.ToPointShapeData(), false, false, null, ElvaRo.WPF.BindableCharting.PointColoringTarget.Off);
                scrollBar.m_buttonOptions.m_symbol.m_dAngle = angle;
                xAdd = yAdd = 0;
                if (scrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.buttonDownClicked)
                {
                    xAdd = 1;
                    yAdd = 1;
                }
                m_rd.MakeShapeListDrawData(ref scrollBar.m_downArrowGeometry, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(iBarX + iBarW / 2f + xAdd, iButtonY2 + iButtonYdelta / 2f + yAdd) }, scrollBar.m_buttonOptions.m_symbol.ToPointShapeData(), false, false, null, ElvaRo.WPF.BindableCharting.PointColoringTarget.Off);
            }

            if (scrollBar.m_thumbGeometry == null)
            {
                //draw thumb; it looks pressed while dragged or while selected under the mouse
                ColorRD c1 = scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1RD;
                ColorRD c2 = scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2RD;
                bool bPressed = (scrollBar.m_changedByUser == ScrollBarBase.ChangedByUser.scrollBoxDragged ||
                                    (scrollBar.m_interactionState == UserInteractiveObject.InteractionState.Selecting && scrollBar.m_buttonState == ScrollBarBase.ScrollBarButtonState.scrollBox));
                if (bPressed)
                {
                    scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1RD = c2;
                    scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2RD = c1;
                }
                // The thumb is centered on the bar's axis whatever its own width is.
                m_rd.MakeShapeListDrawData(ref scrollBar.m_thumbGeometry, new ElvaRo.RenderingDefinitions.PointFloat[] { new ElvaRo.RenderingDefinitions.PointFloat(iScrollBoxX + iBarW / 2f, iScrollBoxY + iScrollBoxH / 2) }, scrollBar.m_scrollThumbOptions.m_buttonShape.ToPointShapeData(), false, false, null, ElvaRo.WPF.BindableCharting.PointColoringTarget.Off);
                if (bPressed)
                {
                    scrollBar.m_scrollThumbOptions.m_buttonShape.m_color1RD = c1;
                    scrollBar.m_scrollThumbOptions.m_buttonShape.m_color2RD = c2;
                }
            }

            if (scrollBar.m_bHasKeyFocus)
            {
                m_rd.DrawWithDrawData(scrollBar.m_focusGeometry);
            }

            m_PaintRectangle(new RectangleRD(iBarX, iBarY, iBarW, iBarH), new PointFloat(0.5f, 0.5f), scrollBar.m_backgroundFill, false,
                RectangleRD.Empty, 0,
                scrollBar.m_border.m_style, (float)scrollBar.m_border.m_dWidth, scrollBar.m_border.m_color1, scrollBar.m_border.m_color2, false);

            // Oval buttons are drawn anti-aliased; arrows are always drawn anti-aliased.
            bool bOvalButtons = scrollBar.m_buttonOptions.m_style == ScrollButtonStyle.Oval;
            if (bOvalButtons)
                m_rd.EnableAntiAlias(true);
            m_rd.DrawWithDrawData(scrollBar.m_upButtonGeometry);
            m_rd.DrawWithDrawData(scrollBar.m_downButtonGeometry);
            if (!bOvalButtons)
                m_rd.EnableAntiAlias(true);
            m_rd.DrawWithDrawData(scrollBar.m_upArrowGeometry);
            m_rd.DrawWithDrawData(scrollBar.m_downArrowGeometry);
            m_rd.EnableAntiAlias(false);
            if (bDrawScrollBox)
            {
                if (scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
                    m_rd.EnableAntiAlias(true);
                m_rd.DrawWithDrawData(scrollBar.m_thumbGeometry);
                if (scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
                    m_rd.EnableAntiAlias(false);
            }
            m_rd.SetClipRect(drawRect);
        }
	}
}
