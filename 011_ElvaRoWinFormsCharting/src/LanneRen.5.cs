/*
 * Frees the chart's cached drawing data, forces full repaints, lays out and draws the horizontal
 * and vertical scroll bars, and handles change notifications and chart messages. Child nodes
 * report changes through ysris, which checks the sender or changed item and the transaction bit
 * flags. From those it invalidates selected caches, may call ReleaseDrawData(false), and then asks
 * for a repaint through RequestRepaint unless bit 32768 is set. The scroll bar renderers work out
 * geometry from the XY view margins and the render size, build each cached draw object only when
 * its slot is null, and draw inside a clip that covers the whole surface and is restored
 * afterwards. ReportMessage either raises the message callback or stores the message fields, then
 * throws ChartException depending on severity, options and the caller's flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LanneRen : UserControl, IChartNode, IChartNodeInt, IDisposable
	{
		/// <summary>
		/// With releaseAll true the views release with DynamicAllocType.Dynamic and three cached
		/// bitmaps are freed as well. With false the views use StaticFrame, custom tick zooming
		/// gets None, and the bitmaps are kept. Every member is null-checked, so this can run
		/// before any of them exist.
		/// </summary>
		internal void ReleaseDrawData(bool releaseAll = false)
		{
			// The flat chart elements are freed through the IDDContainer interface, so the same
			// cast pattern applies to background, legend, title, watermark and percent.
			if (m_flatBackground != null)
			{
				((IDDContainer)m_flatBackground).FreeDrawData();
			}

			if (m_flatLegend != null)
			{
				((IDDContainer)m_flatLegend).FreeDrawData();
			}

			if (m_flatTitle != null)
			{
				((IDDContainer)m_flatTitle).FreeDrawData();
			}

			if (m_flatWatermark != null)
			{
				((IDDContainer)m_flatWatermark).FreeDrawData();
			}

			if (m_flatPercent != null)
			{
				((IDDContainer)m_flatPercent).FreeDrawData();
			}

			if (m_view3D != null)
			{
				// The same releaseAll to allocation-type mapping is used for every view below.
				m_view3D.ursyl(releaseAll ? ChartToolsApi.DynamicAllocType.Dynamic : ChartToolsApi.DynamicAllocType.StaticFrame);
			}

			if (m_viewXY != null)
			{
				m_viewXY.rovpa(releaseAll ? ChartToolsApi.DynamicAllocType.Dynamic : ChartToolsApi.DynamicAllocType.StaticFrame);
				m_viewXY.rovoy();
				m_viewXY.sdrmf();
				m_viewXY.urszs();
				m_viewXY.yipqa();
				m_viewXY.yippz();
				if (m_viewXY.m_map != null)
				{
					m_viewXY.m_map.sqrzv(true);
				}

				// This flag is set whenever an XY view exists, after its map draw data has been
				// released with sqrzv(true).
				m_isDirtyMapAspectRelation = true;
				// Each persistent series rendering layer gets its own release call after the XY
				// view's own data is released; a null list is skipped.
				IList<ElvaRo.WinForms.Charting.Views.ViewXY.PersistentSeriesRenderingLayerBase> layers = m_viewXY.nvjmb;
				if (layers != null)
				{
					foreach (ElvaRo.WinForms.Charting.Views.ViewXY.PersistentSeriesRenderingLayerBase layer in layers)
					{
						layer.nvsjq();
					}
				}
			}

			if (m_viewPolar != null)
			{
				m_viewPolar.eacku(releaseAll ? ChartToolsApi.DynamicAllocType.Dynamic : ChartToolsApi.DynamicAllocType.StaticFrame);
				m_viewPolar.sdrmf();
				m_viewPolar.urszs();
			}

			if (m_viewSmith != null)
			{
				m_viewSmith.eacku(releaseAll ? ChartToolsApi.DynamicAllocType.Dynamic : ChartToolsApi.DynamicAllocType.StaticFrame);
				m_viewSmith.sdrmf();
				m_viewSmith.urszs();
			}

			if (m_viewPie3D != null)
			{
				m_viewPie3D.rgrjp(releaseAll ? ChartToolsApi.DynamicAllocType.Dynamic : ChartToolsApi.DynamicAllocType.StaticFrame);
				m_viewPie3D.sdrmf();
				m_viewPie3D.urszs();
			}

			qbttx();
			qbtws();
			qbtwt();
			qbtrr();
			if (m_title != null)
			{
				m_title.FreeDrawData();
			}

			// A negative m_iLogoCRD means there is nothing to release. The index is passed by ref,
			// so the callee may update the stored value.
			if (m_iLogoCRD >= 0)
			{
				global::tcwxo.hqdqd(this, ref m_iLogoCRD);
			}

			// These bitmaps survive a partial release and are freed only on a full release.
			if (releaseAll)
			{
				global::tcwpc.fdmrr(ref m_iLegendBmp);
				global::tcwpc.fdmrr(ref m_iWatermarkBmp);
				global::tcwpc.fdmrr(ref m_iZoomPanThumbnailBmp);
			}

			global::tcwpc.fdmrp(m_marginViewTop);
			if (m_flatTitle != null && m_flatTitle.uvllc != null && m_flatTitle.uvllc.m_fill != null)
			{
				m_flatTitle.uvllc.m_fill.twymq();
			}

			if (m_customTickZooming != null)
			{
				m_customTickZooming.FreeDrawData(releaseAll ? ChartToolsApi.DynamicAllocType.Dynamic : ChartToolsApi.DynamicAllocType.None);
			}

			// When the render device's mcrka reports 11, the device is cast to
			// ChartRenderDeviceOpenGL for an extra release step.
			if (m_rd != null && m_rd.mcrka() == 11)
			{
				((object)m_rd as ChartRenderDeviceOpenGL).gcbot();
			}
		}

		/// <summary>
		/// Causes all chart to be redrawn.
		/// </summary>
		public void FullRepaint()
		{
			// The current client size is passed to qbtsj as doubles before any draw data is thrown
			// away.
			double width = base.ClientSize.Width;
			double height = base.ClientSize.Height;
			qbtsj(width, height);
			if (m_viewXY != null)
			{
				m_viewXY.rovph();
			}

			// Full release first, then qbtrr and qbtrw. qbtrw is the same call that RequestRepaint
			// makes.
			ReleaseDrawData(true);
			qbtrr();
			qbtrw();
		}

		/// <summary>
		/// Draws a horizontal scroll bar: background and border, two end buttons with their
		/// symbols, and a thumb sized and placed in proportion to LargeChange and Value over
		/// Minimum..Maximum.
		/// </summary>
		private void RenderHorizontalScrollBar(HorizontalScrollBar scrollBar)
		{
			// A hidden bar returns before the clip or any cached object is touched.
			if (!scrollBar.m_bVisible)
			{
				return;
			}

			if (scrollBar != null)
			{
				scrollBar.ysrit(this);
			}

			// The bar's own offset and size are the starting point. In XY charts the alignment
			// replaces the width with the graph width and moves the bar relative to the view
			// margins.
			int x = scrollBar.m_offset.m_iX;
			int width = (int)scrollBar.m_size.m_dWidth;
			int y = scrollBar.m_offset.m_iY;
			int height = (int)scrollBar.m_size.m_dHeight;
			if (m_chartType == ChartType.XY)
			{
				switch (scrollBar.m_alignment)
				{
				// Example: render width 800, left margin 60 and right margin 20 give x += 60 and
				// width 720. AboveGraph places the bar's bottom edge on the top margin line.
				case HorizontalScrollBarAlignment.AboveGraph:
					x += m_viewXY.m_iMarginLeft;
					width = m_iRenderWidth - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
					y += m_viewXY.m_iMarginTop - (int)scrollBar.m_size.m_dHeight;
					break;
				case HorizontalScrollBarAlignment.BelowGraph:
					x += m_viewXY.m_iMarginLeft;
					width = m_iRenderWidth - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
					// BelowGraph places the bar's top edge at the graph's bottom, m_iRenderHeight
					// minus the bottom margin.
					y += m_iRenderHeight - m_viewXY.m_iMarginBottom;
					break;
				case HorizontalScrollBarAlignment.GraphCenter:
					x += m_viewXY.m_iMarginLeft;
					width = m_iRenderWidth - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
					// Example: top margin 40, render height 600, bottom margin 50 and bar height
					// 16 give (40 + 550) / 2 - 8 = 287 added to y, which centers the bar
					// vertically on the graph.
					y += (m_viewXY.m_iMarginTop + (m_iRenderHeight - m_viewXY.m_iMarginBottom)) / 2 - (int)scrollBar.m_size.m_dHeight / 2;
					break;
				}
			}

			bool thumbVisible = true;
			int thumbX = 0;
			int thumbY = 0;
			int thumbLength = 0;
			int thumbHeight = 0;
			int buttonWidth = (int)scrollBar.m_buttonOptions.m_dWidth;
			int buttonHeight = (int)scrollBar.m_buttonOptions.m_dHeight;
			int buttonY = y + (height - buttonHeight) / 2;
			// AutoSize makes each button a square as tall as the bar, aligned to the bar's top.
			// Otherwise the button is centered vertically within the bar.
			if (scrollBar.m_buttonOptions.m_bAutoSize)
			{
				buttonWidth = height;
				buttonHeight = buttonWidth;
				buttonY = y;
			}

			// The button shape is the button box less its border on both sides.
			scrollBar.m_buttonOptions.m_buttonShape.m_dWidth = buttonWidth - 2.0 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
			scrollBar.m_buttonOptions.m_buttonShape.m_dHeight = buttonHeight - 2.0 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
			// The track is the bar width minus both buttons. Thumb length and offset are measured
			// along it.
			int trackLength = width - buttonWidth * 2;
			// The thumb is hidden only when LargeChange exceeds the range. When it equals the
			// range the thumb fills the track.
			if (scrollBar.m_dLargeChange > scrollBar.m_dMaximum - scrollBar.m_dMinimum)
			{
				thumbVisible = false;
			}
			else
			{
				// Example: track 680, LargeChange 10 and range 100 give 68.5, truncated to 68.
				// Results below 1 become 1, and the final thumb length is never below 10 pixels.
				int proportionalLength = (int)((double)trackLength * scrollBar.m_dLargeChange / (scrollBar.m_dMaximum - scrollBar.m_dMinimum) + 0.5);
				if (proportionalLength < 1)
				{
					proportionalLength = 1;
				}

				thumbLength = proportionalLength;
				if (thumbLength < 10)
				{
					thumbLength = 10;
				}

				int thumbBorder = (int)scrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth;
				// Example: Value 95 on 0..100 with track 680 gives offset 646. That is clamped to
				// 680 - 68 = 612, so the thumb ends flush with the track end.
				int thumbOffset = (int)((scrollBar.m_dValue - scrollBar.m_dMinimum) * (double)trackLength / (scrollBar.m_dMaximum - scrollBar.m_dMinimum));
				if (thumbOffset > trackLength - thumbLength)
				{
					thumbOffset = trackLength - thumbLength;
				}

				thumbX = x + buttonWidth + thumbOffset;
				thumbHeight = (int)scrollBar.m_scrollThumbOptions.m_dHeight;
				if (scrollBar.m_scrollThumbOptions.m_bAutoSize)
				{
					thumbHeight = height;
				}

				scrollBar.m_scrollThumbOptions.m_buttonShape.m_dWidth = thumbLength - 2 * thumbBorder;
				scrollBar.m_scrollThumbOptions.m_buttonShape.m_dHeight = thumbHeight - 2 * thumbBorder;
				thumbY = y + (height - thumbHeight) / 2;
			}

			// The previous clip is saved and the clip is widened to the full render surface, so
			// the bar can draw inside margins. It is restored at the end.
			RectangleRD previousClip = m_rd.mcrjw();
			m_rd.mcroc(new RectangleRD(0f, 0f, m_iRenderWidth, m_iRenderHeight));
			// nvjgu keeps the final, alignment-adjusted bar rectangle.
			scrollBar.nvjgu = new RectangleRD(x, y, width, height);
			// The outline object is built once while nvjgl is set. Example: line width 2 and an
			// Outer border of 1 give inflate 2 and a rectangle width + 4 wide, so the line sits
			// outside the bar and its border.
			if (scrollBar.nvjgl && scrollBar.nvjgt == null)
			{
				float inflate = (float)(scrollBar.m_lineStyle.m_dWidth / 2.0);
				float borderWidth = 0f;
				if (scrollBar.m_border.m_style == BorderType.Outer)
				{
					inflate += (float)scrollBar.m_border.m_dWidth;
					borderWidth = (float)scrollBar.m_border.m_dWidth;
				}

				global::tcwpc.fdmrp(scrollBar.nvjgt);
				scrollBar.nvjgt = m_rd.mcrlk(new RectangleRD(x - inflate, y - inflate, (float)(width + 2.0 * borderWidth + scrollBar.m_lineStyle.m_dWidth), (float)(height + 2.0 * borderWidth + scrollBar.m_lineStyle.m_dWidth)), true, (float)scrollBar.m_lineStyle.m_dWidth, (global::tcwte)scrollBar.m_lineStyle.m_enumPattern, scrollBar.m_lineStyle.m_iPatternScale, (global::tcwtf)scrollBar.m_lineStyle.m_enumAntiAliasing, scrollBar.m_lineStyle.nvjes.vhurj(), scrollBar.m_lineStyle.nvjfe);
			}

			// If either button object is missing, both are rebuilt. Fill colors are swapped only
			// for the button that matches the nvjgn and nvjgm states, and are restored after each
			// build because both buttons share one shape.
			if (scrollBar.nvjgo == null || scrollBar.nvjgp == null)
			{
				ColorRD color1 = scrollBar.m_buttonOptions.m_buttonShape.nvjel;
				ColorRD color2 = scrollBar.m_buttonOptions.m_buttonShape.nvjem;
				if (scrollBar.nvjgn == ScrollBarBase.vdeoz.xlacq && scrollBar.nvjgm == ScrollBarBase.vdeoy.cahmw)
				{
					scrollBar.m_buttonOptions.m_buttonShape.nvjel = color2;
					scrollBar.m_buttonOptions.m_buttonShape.nvjem = color1;
				}

				m_rd.mcrnb(ref scrollBar.nvjgo, new PointFloat[1] { new PointFloat(x + buttonWidth / 2f, buttonY + buttonHeight / 2f) }, global::tcwxo.hqdrq(scrollBar.m_buttonOptions.m_buttonShape), false, false, null, PointColoringTarget.Off);
				scrollBar.m_buttonOptions.m_buttonShape.nvjel = color1;
				scrollBar.m_buttonOptions.m_buttonShape.nvjem = color2;
				if (scrollBar.nvjgn == ScrollBarBase.vdeoz.xlacr && scrollBar.nvjgm == ScrollBarBase.vdeoy.cahmx)
				{
					scrollBar.m_buttonOptions.m_buttonShape.nvjel = color2;
					scrollBar.m_buttonOptions.m_buttonShape.nvjem = color1;
				}

				m_rd.mcrnb(ref scrollBar.nvjgp, new PointFloat[1] { new PointFloat((float)x + (float)width - buttonWidth / 2f, buttonY + buttonHeight / 2f) }, global::tcwxo.hqdrq(scrollBar.m_buttonOptions.m_buttonShape), false, false, null, PointColoringTarget.Off);
				scrollBar.m_buttonOptions.m_buttonShape.nvjel = color1;
				scrollBar.m_buttonOptions.m_buttonShape.nvjem = color2;
			}

			if (scrollBar.nvjgq == null || scrollBar.nvjgr == null)
			{
				// The first button's symbol is built at the configured angle plus 180 degrees. The
				// angle is then restored, so the second symbol points the other way.
				float angle = (float)scrollBar.m_buttonOptions.m_symbol.m_dAngle;
				scrollBar.m_buttonOptions.m_symbol.m_dAngle += 180.0;
				int pressOffsetX = 0;
				int pressOffsetY = 0;
				// The same nvjgn state that can swap the first button's colors also shifts its
				// symbol one pixel right and down.
				if (scrollBar.nvjgn == ScrollBarBase.vdeoz.xlacq)
				{
					pressOffsetX = 1;
					pressOffsetY = 1;
				}

				// A bitmap symbol is loaded again when its index is negative or when mcrla returns
				// true for the current index.
				if (scrollBar.m_buttonOptions.m_symbol.m_enumShape == Shape.Bitmap && (scrollBar.m_buttonOptions.m_symbol.nvjej < 0 || m_rd.mcrla(scrollBar.m_buttonOptions.m_symbol.nvjej)))
				{
					scrollBar.m_buttonOptions.m_symbol.nvjej = m_rd.mcrhi(scrollBar.m_buttonOptions.m_symbol.nvjek, scrollBar.m_buttonOptions.m_symbol.m_iBitmapAlphaLevel);
				}

				m_rd.mcrnb(ref scrollBar.nvjgq, new PointFloat[1] { new PointFloat(x + buttonWidth / 2f + pressOffsetX, buttonY + buttonHeight / 2f + pressOffsetY) }, global::tcwxo.hqdrq(scrollBar.m_buttonOptions.m_symbol), false, false, null, PointColoringTarget.Off);
				scrollBar.m_buttonOptions.m_symbol.m_dAngle = angle;
				pressOffsetX = 0;
				pressOffsetY = 0;
				if (scrollBar.nvjgn == ScrollBarBase.vdeoz.xlacr)
				{
					pressOffsetX = 1;
					pressOffsetY = 1;
				}

				m_rd.mcrnb(ref scrollBar.nvjgr, new PointFloat[1] { new PointFloat((float)x + (float)width - buttonWidth / 2f + pressOffsetX, buttonY + buttonHeight / 2f + pressOffsetY) }, global::tcwxo.hqdrq(scrollBar.m_buttonOptions.m_symbol), false, false, null, PointColoringTarget.Off);
			}

			// The thumb object is built only when missing. Its colors are swapped while nvjgn is
			// xlacs, or while selecting with nvjgm at cahmy, and restored after the build.
			if (scrollBar.nvjgs == null)
			{
				ColorRD color1 = scrollBar.m_scrollThumbOptions.m_buttonShape.nvjel;
				ColorRD color2 = scrollBar.m_scrollThumbOptions.m_buttonShape.nvjem;
				bool thumbPressed = scrollBar.nvjgn == ScrollBarBase.vdeoz.xlacs || (scrollBar.nvjff == UserInteractiveObject.InteractionState.Selecting && scrollBar.nvjgm == ScrollBarBase.vdeoy.cahmy);
				if (thumbPressed)
				{
					scrollBar.m_scrollThumbOptions.m_buttonShape.nvjel = color2;
					scrollBar.m_scrollThumbOptions.m_buttonShape.nvjem = color1;
				}

				// thumbLength / 2 and thumbHeight / 2 are integer divisions, so odd sizes round
				// the center down.
				m_rd.mcrnb(ref scrollBar.nvjgs, new PointFloat[1] { new PointFloat(thumbX + thumbLength / 2, thumbY + thumbHeight / 2) }, global::tcwxo.hqdrq(scrollBar.m_scrollThumbOptions.m_buttonShape), false, false, null, PointColoringTarget.Off);
				if (thumbPressed)
				{
					scrollBar.m_scrollThumbOptions.m_buttonShape.nvjel = color1;
					scrollBar.m_scrollThumbOptions.m_buttonShape.nvjem = color2;
				}
			}

			// Drawing order sets layering: outline, then background and border through qbuej, then
			// buttons, symbols and finally the thumb on top.
			if (scrollBar.nvjgl)
			{
				m_rd.mcrje(scrollBar.nvjgt);
			}

			PointFloat margin = new PointFloat(0.5f, 0.5f);
			RectangleRD rect = new RectangleRD(x, y, width, height);
			qbuej(rect, margin, scrollBar.m_backgroundFill, false, RectangleRD.Empty, 0.0, scrollBar.m_border.m_style, (float)scrollBar.m_border.m_dWidth, scrollBar.m_border.nvjel, scrollBar.m_border.nvjem, false);
			bool ovalButtons = false;
			if (scrollBar.m_buttonOptions.m_style == ScrollButtonStyle.Oval)
			{
				ovalButtons = true;
			}

			// With oval buttons, mcrjl(true) is turned on before the buttons. Otherwise it is
			// turned on only for the symbols. Both paths turn it off after the symbols.
			if (ovalButtons)
			{
				m_rd.mcrjl(true);
			}

			m_rd.mcrje(scrollBar.nvjgo);
			m_rd.mcrje(scrollBar.nvjgp);
			if (!ovalButtons)
			{
				m_rd.mcrjl(true);
			}

			m_rd.mcrje(scrollBar.nvjgq);
			m_rd.mcrje(scrollBar.nvjgr);
			m_rd.mcrjl(false);
			// The thumb is drawn only when visible, and mcrjl is switched on just around it for an
			// oval thumb.
			if (thumbVisible)
			{
				if (scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
				{
					m_rd.mcrjl(true);
				}

				m_rd.mcrje(scrollBar.nvjgs);
				if (scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
				{
					m_rd.mcrjl(false);
				}
			}

			// The saved clip is restored so later drawing is clipped as before.
			m_rd.mcroc(previousClip);
		}

		/// <summary>
		/// Mirrors the horizontal renderer with the axes swapped: buttons sit at the top and bottom
		/// and the track runs along the height.
		/// </summary>
		private void RenderVerticalScrollBar(VerticalScrollBar scrollBar)
		{
			if (!scrollBar.m_bVisible)
			{
				return;
			}

			if (scrollBar != null)
			{
				scrollBar.ysrit(this);
			}

			int x = scrollBar.m_offset.m_iX;
			int y = scrollBar.m_offset.m_iY;
			int width = (int)scrollBar.m_size.m_dWidth;
			int height = (int)scrollBar.m_size.m_dHeight;
			if (m_chartType == ChartType.XY)
			{
				switch (scrollBar.m_alignment)
				{
				// Every alignment sets the height to the graph height between the top and bottom
				// margins. Example: render height 600, top 40 and bottom 50 give height 510 and y
				// += 40.
				case VerticalScrollBarAlignment.RightToGraph:
					height = m_iRenderHeight - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom;
					x += m_iRenderWidth - m_viewXY.m_iMarginRight;
					y += m_viewXY.m_iMarginTop;
					break;
				case VerticalScrollBarAlignment.LeftToGraph:
					height = m_iRenderHeight - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom;
					// LeftToGraph puts the bar's right edge on the left margin line.
					x += m_viewXY.m_iMarginLeft - width;
					y += m_viewXY.m_iMarginTop;
					break;
				case VerticalScrollBarAlignment.GraphCenter:
					height = m_iRenderHeight - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom;
					// GraphCenter centers horizontally on the whole render width, not between the
					// margins.
					x += m_iRenderWidth / 2 - width / 2;
					y += m_viewXY.m_iMarginTop;
					break;
				}
			}

			bool thumbVisible = true;
			int thumbX = 0;
			int thumbY = 0;
			int thumbLength = 0;
			int thumbWidth = 0;
			int buttonWidth = (int)scrollBar.m_buttonOptions.m_dWidth;
			int buttonHeight = (int)scrollBar.m_buttonOptions.m_dHeight;
			int bottomButtonY = y + height - buttonHeight;
			int topButtonY = y;
			// AutoSize makes square buttons as wide as the bar, so the bottom button's y is
			// recomputed from the new height.
			if (scrollBar.m_buttonOptions.m_bAutoSize)
			{
				buttonWidth = width;
				buttonHeight = buttonWidth;
				bottomButtonY = y + height - buttonHeight;
			}

			scrollBar.m_buttonOptions.m_buttonShape.m_dWidth = buttonWidth - 2.0 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
			scrollBar.m_buttonOptions.m_buttonShape.m_dHeight = buttonHeight - 2.0 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
			if (scrollBar.m_dLargeChange > scrollBar.m_dMaximum - scrollBar.m_dMinimum)
			{
				thumbVisible = false;
			}
			else
			{
				// The track is the bar height minus both buttons. It is computed only when the
				// thumb is visible.
				int trackLength = height - buttonHeight * 2;
				int proportionalLength = (int)((double)trackLength * scrollBar.m_dLargeChange / (scrollBar.m_dMaximum - scrollBar.m_dMinimum) + 0.5);
				if (proportionalLength < 1)
				{
					proportionalLength = 1;
				}

				// Like the horizontal bar, the proportional length is raised to at least 1 and the
				// thumb to at least 10 pixels.
				if (proportionalLength < 10)
				{
					thumbLength = 10;
				}
				else
				{
					thumbLength = proportionalLength;
				}

				int thumbOffset = (int)((scrollBar.m_dValue - scrollBar.m_dMinimum) * (double)trackLength / (scrollBar.m_dMaximum - scrollBar.m_dMinimum));
				if (thumbOffset > trackLength - thumbLength)
				{
					thumbOffset = trackLength - thumbLength;
				}

				// The thumb starts below the top button, offset along the track.
				thumbY = y + thumbOffset + buttonHeight;
				if (scrollBar.m_scrollThumbOptions.m_bAutoSize)
				{
					thumbWidth = width;
				}
				else
				{
					// A fixed thumb thickness comes from the thumb options' m_dHeight, the same
					// field the horizontal bar uses for its cross-bar size.
					thumbWidth = (int)scrollBar.m_scrollThumbOptions.m_dHeight;
				}

				int thumbBorder = (int)scrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth;
				// The shape width and height are swapped compared with the horizontal bar: width
				// is the thickness and height is the length, each less its border on both sides.
				scrollBar.m_scrollThumbOptions.m_buttonShape.m_dWidth = (float)(thumbWidth - 2 * thumbBorder);
				scrollBar.m_scrollThumbOptions.m_buttonShape.m_dHeight = (float)(thumbLength - 2 * thumbBorder);
				thumbX = x;
			}

			RectangleRD previousClip = m_rd.mcrjw();
			m_rd.mcroc(new RectangleRD(0f, 0f, m_iRenderWidth, m_iRenderHeight));
			scrollBar.nvjgu = new RectangleRD(x, y, width, height);
			if (scrollBar.nvjgl && scrollBar.nvjgt == null)
			{
				float inflate = (float)(scrollBar.m_lineStyle.m_dWidth / 2.0);
				float borderWidth = 0f;
				if (scrollBar.m_border.m_style == BorderType.Outer)
				{
					inflate += (float)scrollBar.m_border.m_dWidth;
					borderWidth = (float)scrollBar.m_border.m_dWidth;
				}

				global::tcwpc.fdmrp(scrollBar.nvjgt);
				scrollBar.nvjgt = m_rd.mcrlk(new RectangleRD(x - inflate, y - inflate, (float)(width + 2.0 * borderWidth + scrollBar.m_lineStyle.m_dWidth), (float)(height + 2.0 * borderWidth + scrollBar.m_lineStyle.m_dWidth)), true, (float)scrollBar.m_lineStyle.m_dWidth, (global::tcwte)scrollBar.m_lineStyle.m_enumPattern, scrollBar.m_lineStyle.m_iPatternScale, (global::tcwtf)scrollBar.m_lineStyle.m_enumAntiAliasing, scrollBar.m_lineStyle.nvjes.vhurj(), scrollBar.m_lineStyle.nvjfe);
			}

			if (scrollBar.nvjgo == null || scrollBar.nvjgp == null)
			{
				ColorRD color1 = scrollBar.m_buttonOptions.m_buttonShape.nvjel;
				ColorRD color2 = scrollBar.m_buttonOptions.m_buttonShape.nvjem;
				if (scrollBar.nvjgn == ScrollBarBase.vdeoz.xlacq && scrollBar.nvjgm == ScrollBarBase.vdeoy.cahmw)
				{
					scrollBar.m_buttonOptions.m_buttonShape.nvjel = color2;
					scrollBar.m_buttonOptions.m_buttonShape.nvjem = color1;
				}

				// The top button is centered at the bar's horizontal middle and half a button
				// below y. The bottom button mirrors it at bottomButtonY.
				m_rd.mcrnb(ref scrollBar.nvjgo, new PointFloat[1] { new PointFloat(x + width / 2f, topButtonY + buttonHeight / 2f) }, global::tcwxo.hqdrq(scrollBar.m_buttonOptions.m_buttonShape), false, false, null, PointColoringTarget.Off);
				scrollBar.m_buttonOptions.m_buttonShape.nvjel = color1;
				scrollBar.m_buttonOptions.m_buttonShape.nvjem = color2;
				if (scrollBar.nvjgn == ScrollBarBase.vdeoz.xlacr && scrollBar.nvjgm == ScrollBarBase.vdeoy.cahmx)
				{
					scrollBar.m_buttonOptions.m_buttonShape.nvjel = color2;
					scrollBar.m_buttonOptions.m_buttonShape.nvjem = color1;
				}

				m_rd.mcrnb(ref scrollBar.nvjgp, new PointFloat[1] { new PointFloat(x + width / 2f, bottomButtonY + buttonHeight / 2f) }, global::tcwxo.hqdrq(scrollBar.m_buttonOptions.m_buttonShape), false, false, null, PointColoringTarget.Off);
				scrollBar.m_buttonOptions.m_buttonShape.nvjel = color1;
				scrollBar.m_buttonOptions.m_buttonShape.nvjem = color2;
			}

			if (scrollBar.nvjgq == null || scrollBar.nvjgr == null)
			{
				float angle = (float)scrollBar.m_buttonOptions.m_symbol.m_dAngle;
				scrollBar.m_buttonOptions.m_symbol.m_dAngle += 180.0;
				int pressOffsetX = 0;
				int pressOffsetY = 0;
				if (scrollBar.nvjgn == ScrollBarBase.vdeoz.xlacq)
				{
					pressOffsetX = 1;
					pressOffsetY = 1;
				}

				if (scrollBar.m_buttonOptions.m_symbol.m_enumShape == Shape.Bitmap && (scrollBar.m_buttonOptions.m_symbol.nvjej < 0 || m_rd.mcrla(scrollBar.m_buttonOptions.m_symbol.nvjej)))
				{
					scrollBar.m_buttonOptions.m_symbol.nvjej = m_rd.mcrhi(scrollBar.m_buttonOptions.m_symbol.nvjek, scrollBar.m_buttonOptions.m_symbol.m_iBitmapAlphaLevel);
				}

				m_rd.mcrnb(ref scrollBar.nvjgq, new PointFloat[1] { new PointFloat(x + width / 2f + pressOffsetX, topButtonY + buttonHeight / 2f + pressOffsetY) }, global::tcwxo.hqdrq(scrollBar.m_buttonOptions.m_symbol), false, false, null, PointColoringTarget.Off);
				scrollBar.m_buttonOptions.m_symbol.m_dAngle = angle;
				pressOffsetX = 0;
				pressOffsetY = 0;
				if (scrollBar.nvjgn == ScrollBarBase.vdeoz.xlacr)
				{
					pressOffsetX = 1;
					pressOffsetY = 1;
				}

				m_rd.mcrnb(ref scrollBar.nvjgr, new PointFloat[1] { new PointFloat(x + width / 2f + pressOffsetX, bottomButtonY + buttonHeight / 2f + pressOffsetY) }, global::tcwxo.hqdrq(scrollBar.m_buttonOptions.m_symbol), false, false, null, PointColoringTarget.Off);
			}

			if (scrollBar.nvjgs == null)
			{
				ColorRD color1 = scrollBar.m_scrollThumbOptions.m_buttonShape.nvjel;
				ColorRD color2 = scrollBar.m_scrollThumbOptions.m_buttonShape.nvjem;
				bool thumbPressed = scrollBar.nvjgn == ScrollBarBase.vdeoz.xlacs || (scrollBar.nvjff == UserInteractiveObject.InteractionState.Selecting && scrollBar.nvjgm == ScrollBarBase.vdeoy.cahmy);
				if (thumbPressed)
				{
					scrollBar.m_scrollThumbOptions.m_buttonShape.nvjel = color2;
					scrollBar.m_scrollThumbOptions.m_buttonShape.nvjem = color1;
				}

				// The thumb is centered on half the bar width, not half of thumbWidth.
				m_rd.mcrnb(ref scrollBar.nvjgs, new PointFloat[1] { new PointFloat(thumbX + width / 2f, thumbY + thumbLength / 2) }, global::tcwxo.hqdrq(scrollBar.m_scrollThumbOptions.m_buttonShape), false, false, null, PointColoringTarget.Off);
				if (thumbPressed)
				{
					scrollBar.m_scrollThumbOptions.m_buttonShape.nvjel = color1;
					scrollBar.m_scrollThumbOptions.m_buttonShape.nvjem = color2;
				}
			}

			if (scrollBar.nvjgl)
			{
				m_rd.mcrje(scrollBar.nvjgt);
			}

			PointFloat margin = new PointFloat(0.5f, 0.5f);
			RectangleRD rect = new RectangleRD(x, y, width, height);
			qbuej(rect, margin, scrollBar.m_backgroundFill, false, RectangleRD.Empty, 0.0, scrollBar.m_border.m_style, (float)scrollBar.m_border.m_dWidth, scrollBar.m_border.nvjel, scrollBar.m_border.nvjem, false);
			bool ovalButtons = false;
			if (scrollBar.m_buttonOptions.m_style == ScrollButtonStyle.Oval)
			{
				ovalButtons = true;
			}

			if (ovalButtons)
			{
				m_rd.mcrjl(true);
			}

			m_rd.mcrje(scrollBar.nvjgo);
			m_rd.mcrje(scrollBar.nvjgp);
			if (!ovalButtons)
			{
				m_rd.mcrjl(true);
			}

			m_rd.mcrje(scrollBar.nvjgq);
			m_rd.mcrje(scrollBar.nvjgr);
			m_rd.mcrjl(false);
			if (thumbVisible)
			{
				if (scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
				{
					m_rd.mcrjl(true);
				}

				m_rd.mcrje(scrollBar.nvjgs);
				if (scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval)
				{
					m_rd.mcrjl(false);
				}
			}

			m_rd.mcroc(previousClip);
		}

		/// <summary>
		/// Repaint requests are ignored once disposal has started or finished.
		/// </summary>
		internal void RequestRepaint(object sender)
		{
			if (!m_bDisposing && !m_bDisposed)
			{
				qbtrw();
			}
		}

		/// <summary>
		/// True only after a message was passed to the registered callback. Storing a message
		/// without a callback resets it to false.
		/// </summary>
		internal bool IsCallbackErrorHandled()
		{
			return m_handledCallbackErrorCreated;
		}

		/// <summary>
		/// With a callback registered, the message goes through RaiseChartMessage. Without one, the
		/// fields are stored and ErrorHigh or worse forces a throw. The exception is thrown when
		/// ThrowOnError is on and severity is above Information, when the caller asks, or for
		/// Critical.
		/// </summary>
		internal void ReportMessage(MessageSeverity severity, MessageType type, object source, string details, string stackTrace, bool throwException, Exception internalError = null)
		{
			if (m_deprecatedChartMessageEventSlot != null)
			{
				// The description passed on is text derived from the MessageType value.
				RaiseChartMessage(severity, type, global::tcxan.jxqmy<MessageType>(type), details, stackTrace, this, source, DateTime.Now, internalError);
			}
			else
			{
				m_deprecatedChartMessageSeverity = severity;
				m_deprecatedChartMessageType = type;
				m_deprecatedChartMessageSource = source;
				m_deprecatedChartMessageTitle = details;
				m_deprecatedChartMessageDetails = stackTrace;
				m_deprecatedChartMessageTimeStamp = DateTime.Now;
				m_handledCallbackErrorCreated = false;
				if (severity >= MessageSeverity.ErrorHigh)
				{
					throwException = true;
				}
			}

			if ((m_chartOptions != null && m_chartOptions.m_bThrowOnError && severity > MessageSeverity.Information) || throwException || severity == MessageSeverity.Critical)
			{
				ChartMessageInfo chartMessageInfo = new ChartMessageInfo
				{
					MessageSeverity = severity,
					MessageType = type,
					Description = global::tcxan.jxqmy<MessageType>(type),
					Details = details,
					Chart = this,
					Source = source,
					TimeStamp = DateTime.Now,
					StackTrace = stackTrace,
					InternalError = internalError
				};
				// The same severity, type, details and stack trace go into the exception's
				// ChartMessageInfo. Its timestamp is read again at this point.
				throw new ChartException(this, chartMessageInfo, true);
			}
		}

		/// <summary>
		/// Does nothing without a callback or options. Severity None is raised to Warning with
		/// extra text appended, and messages below the minimum level are dropped unless Critical.
		/// </summary>
		private void RaiseChartMessage(MessageSeverity severity, MessageType type, string description, string details, string stackTrace, LanneRen chart, object source, DateTime timeStamp, Exception internalError = null)
		{
			if (m_deprecatedChartMessageEventSlot == null || m_chartOptions == null)
			{
				return;
			}

			if (severity == MessageSeverity.None)
			{
				severity = MessageSeverity.Warning;
				details += global::tcxcn.pwimw(21480);
			}

			if (severity < m_chartOptions.m_eChartMessageMinimumLevel && severity != MessageSeverity.Critical)
			{
				return;
			}

			ChartMessageInfo info = new ChartMessageInfo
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
			m_deprecatedChartMessageEventSlot(info);
			// The handled flag is set only after the callback returns, so a throwing callback
			// leaves it unchanged.
			m_handledCallbackErrorCreated = true;
		}

		/// <summary>
		/// Forwards to the explicit interface implementation, so internal callers and child nodes
		/// share one path.
		/// </summary>
		private void NotifyChanged(object sender, object changedItem, uint transactionCode, string details)
		{
			((IChartNodeInt)this).ysris(sender, changedItem, transactionCode, details);
		}

		/// <summary>
		/// The type checks below are exclusive: only the first matching sender or changed item gets
		/// its specific handling. The transaction bits after them are checked independently.
		/// </summary>
		void IChartNodeInt.ysris(object sender, object changedItem, uint transactionCode, string details)
		{
			// A repaint is allowed when effect intensity is zero or the effect timer check passes.
			bool shouldDoRepaint = m_effectControllerIntensity == 0 || (m_effectControllerIntensity != 0 && ChartTools.cyjfo(m_effectControllerTimer));
			if (sender is ElvaRo.WinForms.Charting.Titles.ChartTitle)
			{
				qbtrr();
				if (m_chartType == ChartType.XY)
				{
					qbttw();
				}
			}
			else if (changedItem == (object)m_fillBackground)
			{
				// A background fill change updates both the render device clear color and the
				// control's BackColor from the same color.
				m_iColorRenderDeviceClear = m_fillBackground.nvjes.vhurj();
				((Control)this).BackColor = global::tcwxo.hqdsz(m_fillBackground.nvjes);
				HighqualityFontConflictCheck();
			}
			else if (changedItem is ElvaRo.WinForms.Charting.Axes.AxisX)
			{
				// Bit 2 on an X axis change triggers qbtrr.
				if ((transactionCode & 2u) == 2u)
				{
					qbtrr();
				}
			}
			else if (sender is HorizontalScrollBar)
			{
				// Bit 512 from a scroll bar calls enlvp on that bar. The same bit also triggers
				// qbtws further down.
				if ((transactionCode & 512u) == 512u)
				{
					((HorizontalScrollBar)sender).enlvp();
				}
			}
			else if (sender is VerticalScrollBar && (transactionCode & 512u) == 512u)
			{
				((VerticalScrollBar)sender).enlvp();
			}

			// Example: transactionCode 1536, which is 1024 + 512, releases draw data partially and
			// calls qbtws, then repaints unless bit 32768 is also set.
			if ((transactionCode & 1u) == 1u)
			{
				qbttx();
			}

			if ((transactionCode & 1024u) == 1024u)
			{
				ReleaseDrawData(false);
			}

			if ((transactionCode & 512u) == 512u)
			{
				qbtws();
			}

			// An auto label locator change updates the XY view's locator regardless of the
			// transaction bits.
			if (changedItem is ElvaRo.WinForms.Charting.Views.ViewXY.AutoLabelLocator)
			{
				m_viewXY.m_autoLabelLocator.ontfy();
			}

			// Bit 32768 suppresses the repaint. Otherwise a repaint happens when allowed, or while
			// queued effects are being checked.
			if ((transactionCode & 32768u) != 32768u && (shouldDoRepaint || m_checkingQueuedEffectsBeforeRepaint))
			{
				RequestRepaint(sender);
			}
		}

		/// <summary>
		/// Always returns false for the chart itself.
		/// </summary>
		bool IChartNodeInt.ysrit(IChartNodeInt node)
		{
			return false;
		}

		/// <summary>
		/// The chart is its own Chart and its own Parent, so upward walks through IChartNodeInt end
		/// here.
		/// </summary>
		LanneRen IChartNodeInt.Chart => this;

		IChartNodeInt IChartNodeInt.Parent => this;

		/// <summary>
		/// Runs when the chart is serialized. The body does nothing.
		/// </summary>
		[OnSerializing]
		private void OnSerializingChart(StreamingContext context)
		{
		}
	}
}
