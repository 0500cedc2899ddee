/*
 * Draws the chart's horizontal and vertical scroll bars and a view's overlay message box, and
 * handles chart messages: it reports them to a handler, stores them, throws them, or queues them
 * on the views. Each scroll-bar renderer lays out the bar, its two end buttons and its thumb from
 * the bar's offset, size, range and value, and, for an XY view, from the view margins. It builds
 * each drawing object on the renderer m_rd only while its cached field is null and reuses it on
 * later frames. It draws everything with the clip widened to the whole chart and then restores the
 * caller's clip. Chart messages go to the mtuvz handler through mtvhh, or are stored and may be
 * thrown, and can also be shown on the views. A repeating timer then removes the oldest of them
 * from each view, one per tick, until none remain.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Views;

using DirectX = ElvaRo.DirectX;
using GR = ElvaRo.DirectX.GraphicsRendering;

namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// Chart control.
	/// </summary>
	public sealed partial class LanneRen : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
	{
		#region Rendering

		/// <summary>
		/// Renders one horizontal scroll bar: computes its rectangle, button and thumb geometry,
		/// fills whichever cached drawing objects are still null, then draws outline, background,
		/// buttons, symbols and thumb in that order.
		/// </summary>
		private void mtvhb( HorizontalScrollBar scrollBar )
		{
			if( scrollBar.m_bVisible == false )
			{
				return;
			}

			if( scrollBar != null )
			{
				scrollBar.muegn( this );
			}

			// Offset and size start as given on the bar; in an XY view the alignment below shifts
			// them relative to the graph margins, with mturc and mturb used as the full width and
			// height.
			int left = scrollBar.m_offset.m_iX;
			int width = (int)scrollBar.m_size.m_dWidth;
			int top = scrollBar.m_offset.m_iY;
			int height = (int)scrollBar.m_size.m_dHeight;

			if( (int)this.m_chartType == (int)ActiveView.ViewXY )
			{
				switch( scrollBar.m_alignment )
				{
					case HorizontalScrollBarAlignment.AboveGraph:
						left += m_viewXY.m_iMarginLeft;
						// Above, below and centered bars all span the graph width between the left
						// and right margins; only their top differs.
						width = mturc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
						top += m_viewXY.m_iMarginTop - (int)scrollBar.m_size.m_dHeight;
						break;

					case HorizontalScrollBarAlignment.BelowGraph:
						left += m_viewXY.m_iMarginLeft;
						width = mturc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
						top += mturb - m_viewXY.m_iMarginBottom;
						break;

					case HorizontalScrollBarAlignment.GraphCenter:
						left += m_viewXY.m_iMarginLeft;
						width = mturc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
						// Centres the bar vertically between the graph's top edge (marginTop) and
						// bottom edge (mturb - marginBottom).
						top += (m_viewXY.m_iMarginTop + (mturb - m_viewXY.m_iMarginBottom)) / 2 - (int)scrollBar.m_size.m_dHeight / 2;
						break;
				}
			}

			// Assume that the horizontal scroll bar's height is equal to width.
			bool thumbVisible = true;
			// These stay zero when the thumb is hidden, so no thumb geometry is computed for that
			// case.
			int thumbLeft = 0;
			int thumbTop = 0;
			int thumbWidth = 0; // Width.
			int thumbHeight = 0; // Height.
			int thumbSize = 0;

			// Without auto-size, buttons take their configured size and are centred vertically in
			// the bar through buttonTop.
			int buttonWidth = (int)scrollBar.m_buttonOptions.m_dWidth;
			int buttonHeight = (int)scrollBar.m_buttonOptions.m_dHeight;
			int buttonTop = top + (height - buttonHeight) / 2;
			// Auto-size makes each button a square whose side is the bar height, aligned to the
			// bar's top.
			if( scrollBar.m_buttonOptions.m_bAutoSize )
			{
				buttonWidth = height;
				buttonHeight = buttonWidth;
				buttonTop = top;
			}
			// The shape is the button box minus its border on both sides, e.g. a 20 px button with
			// a 1 px border gives an 18 px shape.
			scrollBar.m_buttonOptions.m_buttonShape.m_dWidth = buttonWidth - 2 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
			scrollBar.m_buttonOptions.m_buttonShape.m_dHeight = buttonHeight - 2 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;

			// The track is the span left between the two end buttons; the thumb moves only inside
			// it.
			int trackLength = width - buttonWidth * 2;
			// A page larger than the whole value range leaves nothing to scroll, so the thumb is
			// hidden.
			if( scrollBar.m_dLargeChange > scrollBar.m_dMaximum - scrollBar.m_dMinimum )
			{
				thumbVisible = false;
			}
			else
			{
				// Thumb length is the track scaled by page over range. Example: width 200 and
				// auto-sized 20 px buttons give a track of 160; with range 0..100 and LargeChange
				// 10, 160*10/100+0.5 = 16.5 becomes 16.
				thumbSize = (int)( trackLength * scrollBar.m_dLargeChange / ( scrollBar.m_dMaximum - scrollBar.m_dMinimum ) + 0.5 ); // Rounding.
				if( thumbSize < 1 )
				{
					thumbSize = 1;
				}

				// The drawn thumb is at least 10 px wide even when the proportional size is
				// smaller, so it stays visible and clickable.
				thumbWidth = thumbSize;
				if( thumbWidth < 10 )
				{
					thumbWidth = 10;
				}

				// Border width.
				int borderWidth = (int)scrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth;

				// Maps the value to a pixel offset in the track; the clamp keeps the thumb end at
				// or before the right button. With the numbers above and value 95, 152 exceeds
				// 160-16=144 and is clamped to 144.
				int thumbOffset = (int)( ( scrollBar.m_dValue - scrollBar.m_dMinimum ) * trackLength / ( scrollBar.m_dMaximum - scrollBar.m_dMinimum ) );
				if( thumbOffset > trackLength - thumbWidth )
				{
					thumbOffset = trackLength - thumbWidth;
				}
				// The thumb starts after the left button, so the example gives left+20+144.
				thumbLeft = left + buttonWidth + thumbOffset;

				// Thumb cross size is configured, or the full bar height with auto-size, and is
				// then centred vertically in the bar.
				thumbHeight = (int)scrollBar.m_scrollThumbOptions.m_dHeight;
				if( scrollBar.m_scrollThumbOptions.m_bAutoSize )
				{
					thumbHeight = height;
				}
				scrollBar.m_scrollThumbOptions.m_buttonShape.m_dWidth = thumbWidth - 2 * borderWidth;
				scrollBar.m_scrollThumbOptions.m_buttonShape.m_dHeight = thumbHeight - 2 * borderWidth;
				thumbTop = top + (height - thumbHeight) / 2;
			}

			// The caller's clip is saved here and restored at the end, after every draw, so the
			// clip change stays inside this method.
			RectangleRD oldClip = m_rd.mttdu();

			m_rd.mttdv( new RectangleRD( 0, 0, mturc, mturb ) );

			// Records the final on-screen bar rectangle on the scroll bar after alignment has been
			// applied.
			scrollBar.mtwqe = new RectangleRD( left, top, width, height );

			// The outline object is built only once while its cache field is null; later frames
			// reuse it.
			if( scrollBar.mtwpv && scrollBar.mtwqd == null )
			{
				float lineOffset = (float)scrollBar.m_lineStyle.m_dWidth / 2.0f;
				float borderOffset = 0;
				if( scrollBar.m_border.m_style == BorderType.Outer )
				{
					lineOffset += (float)scrollBar.m_border.m_dWidth;
					borderOffset = (float)scrollBar.m_border.m_dWidth; // Adjust the size.
				}
				GR.DataPointCollection.mtsbk( scrollBar.mtwqd ); scrollBar.mtwqd = null;
				scrollBar.mtwqd = m_rd.muefp( new RectangleRD( left - lineOffset, top - lineOffset, (float)( width + 2d * borderOffset + scrollBar.m_lineStyle.m_dWidth ), (float)( height + 2d * borderOffset + scrollBar.m_lineStyle.m_dWidth ) ), true, (float)scrollBar.m_lineStyle.m_dWidth, scrollBar.m_lineStyle.m_enumPattern.mttmf(), scrollBar.m_lineStyle.m_iPatternScale, (DirectX.GraphicsRendering.AntiAliasing)scrollBar.m_lineStyle.m_enumAntiAliasing, scrollBar.m_lineStyle.mtsnw.mtssf(), scrollBar.m_lineStyle.mtwja );
			}

			// Button shapes are built only when either cached button object is null; both are then
			// rebuilt together.
			if( scrollBar.mtwpy == null || scrollBar.mtwpz == null ) // There is a small "half pixel offset" in Scrollbars.
			{
				ColorRD buttonColor1 = scrollBar.m_buttonOptions.m_buttonShape.mtubx;
				ColorRD buttonColor2 = scrollBar.m_buttonOptions.m_buttonShape.mtuby;

				// Button up, left.
				if( scrollBar.mtwpx == ScrollBarBase.cyanp.mtwsg && scrollBar.mtwpw == ScrollBarBase.cyano.mtwsc )
				{
					// When the bar's two state fields match the values for the first button, its
					// two shape colours are swapped to draw it differently.
					scrollBar.m_buttonOptions.m_buttonShape.mtubx = buttonColor2;
					scrollBar.m_buttonOptions.m_buttonShape.mtuby = buttonColor1;
				}
				m_rd.mttdy( ref scrollBar.mtwpy, new PointFloat[] { new PointFloat( left + buttonWidth / 2f, buttonTop + buttonHeight / 2f ) }, scrollBar.m_buttonOptions.m_buttonShape.mttlf(), false, false, null, PointColoringTarget.Off );

				// Colours are put back after each button, so the shared shape options stay
				// unchanged for the second button and for later frames.
				scrollBar.m_buttonOptions.m_buttonShape.mtubx = buttonColor1;
				scrollBar.m_buttonOptions.m_buttonShape.mtuby = buttonColor2;

				// Button down, right.
				if( scrollBar.mtwpx == ScrollBarBase.cyanp.mtwsh && scrollBar.mtwpw == ScrollBarBase.cyano.mtwsd )
				{
					scrollBar.m_buttonOptions.m_buttonShape.mtubx = buttonColor2;
					scrollBar.m_buttonOptions.m_buttonShape.mtuby = buttonColor1;
				}

				m_rd.mttdy( ref scrollBar.mtwpz, new PointFloat[] { new PointFloat( left + (float)width - buttonWidth / 2f, buttonTop + buttonHeight / 2f ) }, scrollBar.m_buttonOptions.m_buttonShape.mttlf(), false, false, null, PointColoringTarget.Off );

				scrollBar.m_buttonOptions.m_buttonShape.mtubx = buttonColor1;
				scrollBar.m_buttonOptions.m_buttonShape.mtuby = buttonColor2;
			}

			if( scrollBar.mtwqa == null || scrollBar.mtwqb == null ) // There is a small "half pixel offset" in Scrollbars.
			{
				// Angle.
				float angle = (float)scrollBar.m_buttonOptions.m_symbol.m_dAngle;
				// The first symbol is drawn turned by 180 degrees, so the two arrows face opposite
				// ways; the angle is restored before the second symbol.
				scrollBar.m_buttonOptions.m_symbol.m_dAngle += 180;

				// Button up, left.
				int symbolOffsetX = 0;
				int symbolOffsetY = 0;
				// The first symbol moves 1 px right and down while mtwpx equals mtwsg; the second
				// gets the same shift for mtwsh.
				if( scrollBar.mtwpx == ScrollBarBase.cyanp.mtwsg )
				{
					symbolOffsetX = 1;
					symbolOffsetY = 1;
				}
				if( scrollBar.m_buttonOptions.m_symbol.m_enumShape == Shape.Bitmap )
				{
					// For bitmap symbols the bitmap is loaded and its index stored again when no
					// index is held yet (negative) or when mtrqc returns true for the stored one.
					if( scrollBar.m_buttonOptions.m_symbol.mtqro < 0 || m_rd.mtrqc( scrollBar.m_buttonOptions.m_symbol.mtqro ) )
					{
						scrollBar.m_buttonOptions.m_symbol.mtqro = m_rd.mtqig( scrollBar.m_buttonOptions.m_symbol.mtubm, scrollBar.m_buttonOptions.m_symbol.m_iBitmapAlphaLevel );
					}
				}
				// Symbols are placed at the button centres, plus the pressed shift.
				m_rd.mttdy( ref scrollBar.mtwqa, new PointFloat[] { new PointFloat( left + buttonWidth / 2f + symbolOffsetX, buttonTop + buttonHeight / 2f + symbolOffsetY ) }, scrollBar.m_buttonOptions.m_symbol.mttlf(), false, false, null, PointColoringTarget.Off );

				scrollBar.m_buttonOptions.m_symbol.m_dAngle = angle;

				// Button down, right.
				symbolOffsetX = 0;
				symbolOffsetY = 0;
				if( scrollBar.mtwpx == ScrollBarBase.cyanp.mtwsh )
				{
					symbolOffsetX = 1;
					symbolOffsetY = 1;
				}
				m_rd.mttdy( ref scrollBar.mtwqb, new PointFloat[] { new PointFloat( left + (float)width - buttonWidth / 2f + symbolOffsetX, buttonTop + buttonHeight / 2f + symbolOffsetY ) }, scrollBar.m_buttonOptions.m_symbol.mttlf(), false, false, null, PointColoringTarget.Off );
			}

			// Thumb.
			if( scrollBar.mtwqc == null ) // There is a small "half pixel offset" in Scrollbars.
			{
				ColorRD thumbColor1 = scrollBar.m_scrollThumbOptions.m_buttonShape.mtubx;
				ColorRD thumbColor2 = scrollBar.m_scrollThumbOptions.m_buttonShape.mtuby;
				// The thumb gets swapped colours when mtwpx equals mtwsi, or while the bar is in
				// the Selecting state with mtwpw equal to mtwse.
				bool thumbPressed = scrollBar.mtwpx == ScrollBarBase.cyanp.mtwsi || scrollBar.mtwlw == UserInteractiveObject.InteractionState.Selecting && scrollBar.mtwpw == ScrollBarBase.cyano.mtwse;
				if( thumbPressed )
				{
					scrollBar.m_scrollThumbOptions.m_buttonShape.mtubx = thumbColor2;
					scrollBar.m_scrollThumbOptions.m_buttonShape.mtuby = thumbColor1;
				}
				// The thumb is drawn at its centre point, with integer halves of its width and
				// height.
				m_rd.mttdy( ref scrollBar.mtwqc, new PointFloat[] { new PointFloat( thumbLeft + thumbWidth / 2, thumbTop + thumbHeight / 2 ) }, scrollBar.m_scrollThumbOptions.m_buttonShape.mttlf(), false, false, null, PointColoringTarget.Off );
				if( thumbPressed )
				{
					scrollBar.m_scrollThumbOptions.m_buttonShape.mtubx = thumbColor1;
					scrollBar.m_scrollThumbOptions.m_buttonShape.mtuby = thumbColor2;
				}
			}

			if( scrollBar.mtwpv )
			{
				m_rd.mttde( scrollBar.mtwqd );
			}

			// The background and border are drawn through mtvpu on the bar rectangle with a
			// half-pixel offset.
			PointFloat halfPixel = new PointFloat( 0.5f, 0.5f );
			RectangleRD bounds = new RectangleRD( left, top, width, height );
			mtvpu( bounds, halfPixel, scrollBar.m_backgroundFill, false, RectangleRD.Empty, 0, scrollBar.m_border.m_style, (float)scrollBar.m_border.m_dWidth, scrollBar.m_border.mtubx, scrollBar.m_border.mtuby, false );

			// mtten(true) covers the buttons only for the oval style, but both symbols always; it
			// is switched off again before the thumb.
			bool ovalButtons = false;
			if( scrollBar.m_buttonOptions.m_style == ScrollButtonStyle.Oval )
			{
				ovalButtons = true;
			}
			if( ovalButtons )
			{
				m_rd.mtten( true );
			}

			m_rd.mttde( scrollBar.mtwpy );
			m_rd.mttde( scrollBar.mtwpz );

			if( !ovalButtons )
			{
				m_rd.mtten( true );
			}

			m_rd.mttde( scrollBar.mtwqa );
			m_rd.mttde( scrollBar.mtwqb );

			m_rd.mtten( false );

			// A hidden thumb is skipped here, but its cached object may still have been built
			// above with zero geometry.
			if( thumbVisible ) // Thumb.
			{
				if( scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval )
				{
					m_rd.mtten( true );
				}
				m_rd.mttde( scrollBar.mtwqc );
				if( scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval )
				{
					m_rd.mtten( false );
				}
			}

			// Restores the clip saved at the start of this method.
			m_rd.mttdv( oldClip );
		}

		/// <summary>
		/// Renders vertical scrollbar.
		/// </summary>
		/// <param name="scrollBar"></param>
		private void mtvhc( VerticalScrollBar scrollBar )
		{
			// Mirrors the horizontal renderer with the roles swapped: buttons sit at the top and
			// bottom and the thumb moves vertically.
			if( scrollBar.m_bVisible == false )
			{
				return;
			}

			if( scrollBar != null )
			{
				scrollBar.muegn( this );
			}

			int left = scrollBar.m_offset.m_iX;
			int top = scrollBar.m_offset.m_iY;
			int width = (int)scrollBar.m_size.m_dWidth;
			int height = (int)scrollBar.m_size.m_dHeight;

			// In an XY view every alignment makes the bar as tall as the graph between the top and
			// bottom margins and sets its top to the top margin.
			if( (int)this.m_chartType == (int)ActiveView.ViewXY )
			{
				switch( scrollBar.m_alignment )
				{
					case VerticalScrollBarAlignment.RightToGraph:
						// Right of the graph means starting at the right margin line (mturc -
						// marginRight).
						height = mturb - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom;
						left += mturc - m_viewXY.m_iMarginRight;
						top += m_viewXY.m_iMarginTop;
						break;

					case VerticalScrollBarAlignment.LeftToGraph:
						height = mturb - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom;
						// Left of the graph puts the bar's right edge on the left margin line.
						left += m_viewXY.m_iMarginLeft - width;
						top += m_viewXY.m_iMarginTop;
						break;

					case VerticalScrollBarAlignment.GraphCenter:
						height = mturb - m_viewXY.m_iMarginTop - m_viewXY.m_iMarginBottom;
						// Centres the bar horizontally on the whole control width, not only on the
						// graph area.
						left += mturc / 2 - width / 2;
						top += m_viewXY.m_iMarginTop;
						break;
				}
			}

			// Assume that the vertical scroll bar's height is equal to width.

			bool thumbVisible = true;
			int thumbLeft = 0; // Left.
			int thumbTop = 0; // Top.
			int thumbWidth = 0;
			int thumbLength = 0;

			int buttonWidth = (int)scrollBar.m_buttonOptions.m_dWidth;
			int buttonHeight = (int)scrollBar.m_buttonOptions.m_dHeight;
			// The lower button sits against the bottom of the bar; auto-size recomputes it because
			// the button height changes.
			int lowerButtonTop = top + height - buttonHeight;
			int upperButtonTop = top;
			if( scrollBar.m_buttonOptions.m_bAutoSize )
			{
				buttonWidth = width;
				buttonHeight = buttonWidth;
				lowerButtonTop = top + height - buttonHeight;
			}
			scrollBar.m_buttonOptions.m_buttonShape.m_dWidth = buttonWidth - 2 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;
			scrollBar.m_buttonOptions.m_buttonShape.m_dHeight = buttonHeight - 2 * scrollBar.m_buttonOptions.m_buttonShape.m_dBorderWidth;

			if( scrollBar.m_dLargeChange > scrollBar.m_dMaximum - scrollBar.m_dMinimum )
			{
				thumbVisible = false;
			}
			else
			{
				// Example: height 300 with auto-sized 20 px buttons gives a 260 px track; range
				// 0..1000 with LargeChange 20 gives 260*20/1000+0.5 = 5.7, so 5, which is raised
				// to the 10 px minimum.
				int trackLength = height - buttonHeight * 2;
				int thumbSize = (int)( trackLength * scrollBar.m_dLargeChange / ( scrollBar.m_dMaximum - scrollBar.m_dMinimum ) + 0.5 ); // Rounding.
				if( thumbSize < 1 )
				{
					thumbSize = 1;
				}
				if( thumbSize < 10 )
				{
					thumbLength = 10;
				}
				else
				{
					thumbLength = thumbSize;
				}

				// Value offset is clamped so the thumb's lower end stays at or above the lower
				// button.
				int thumbOffset = (int)( ( scrollBar.m_dValue - scrollBar.m_dMinimum ) * trackLength / ( scrollBar.m_dMaximum - scrollBar.m_dMinimum ) );
				if( thumbOffset > trackLength - thumbLength )
				{
					thumbOffset = trackLength - thumbLength;
				}
				// The thumb starts below the upper button.
				thumbTop = top + thumbOffset + buttonHeight;

				if( scrollBar.m_scrollThumbOptions.m_bAutoSize )
				{
					thumbWidth = width;
				}
				else
				{
					// Without auto-size the thumb's cross size is read from the thumb options'
					// m_dHeight.
					thumbWidth = (int)scrollBar.m_scrollThumbOptions.m_dHeight;
				}

				int borderWidth = (int)scrollBar.m_scrollThumbOptions.m_buttonShape.m_dBorderWidth;
				scrollBar.m_scrollThumbOptions.m_buttonShape.m_dWidth = thumbWidth - 2 * borderWidth;
				scrollBar.m_scrollThumbOptions.m_buttonShape.m_dHeight = thumbLength - 2 * borderWidth;
				thumbLeft = left;
			}

			// Clip handling, outline caching and the draw order below match the horizontal
			// renderer.
			RectangleRD oldClip = m_rd.mttdu();

			m_rd.mttdv( new RectangleRD( 0, 0, mturc, mturb ) );

			scrollBar.mtwqe = new RectangleRD( left, top, width, height );

			if( scrollBar.mtwpv && scrollBar.mtwqd == null )
			{
				float lineOffset = (float)scrollBar.m_lineStyle.m_dWidth / 2.0f;
				float borderOffset = 0;
				if( scrollBar.m_border.m_style == BorderType.Outer )
				{
					lineOffset += (float)scrollBar.m_border.m_dWidth;
					borderOffset = (float)scrollBar.m_border.m_dWidth; // Adjust the size.
				}
				GR.DataPointCollection.mtsbk( scrollBar.mtwqd ); scrollBar.mtwqd = null;
				scrollBar.mtwqd = m_rd.muefp( new RectangleRD( left - lineOffset, top - lineOffset, (float)( width + 2d * borderOffset + scrollBar.m_lineStyle.m_dWidth ), (float)( height + 2d * borderOffset + scrollBar.m_lineStyle.m_dWidth ) ), true, (float)scrollBar.m_lineStyle.m_dWidth, scrollBar.m_lineStyle.m_enumPattern.mttmf(), scrollBar.m_lineStyle.m_iPatternScale, (DirectX.GraphicsRendering.AntiAliasing)scrollBar.m_lineStyle.m_enumAntiAliasing, scrollBar.m_lineStyle.mtsnw.mtssf(), scrollBar.m_lineStyle.mtwja );
			}

			// Both buttons are centred on the bar's vertical axis, at the top and bottom button
			// positions.
			if( scrollBar.mtwpy == null || scrollBar.mtwpz == null ) // There is a small "half pixel offset" in Scrollbars.
			{
				ColorRD buttonColor1 = scrollBar.m_buttonOptions.m_buttonShape.mtubx;
				ColorRD buttonColor2 = scrollBar.m_buttonOptions.m_buttonShape.mtuby;

				// Button up, left.
				if( scrollBar.mtwpx == ScrollBarBase.cyanp.mtwsg && scrollBar.mtwpw == ScrollBarBase.cyano.mtwsc )
				{
					scrollBar.m_buttonOptions.m_buttonShape.mtubx = buttonColor2;
					scrollBar.m_buttonOptions.m_buttonShape.mtuby = buttonColor1;
				}
				m_rd.mttdy( ref scrollBar.mtwpy, new PointFloat[] { new PointFloat( left + width / 2f, upperButtonTop + buttonHeight / 2f ) }, scrollBar.m_buttonOptions.m_buttonShape.mttlf(), false, false, null, PointColoringTarget.Off );

				scrollBar.m_buttonOptions.m_buttonShape.mtubx = buttonColor1;
				scrollBar.m_buttonOptions.m_buttonShape.mtuby = buttonColor2;

				// Button down, right.
				if( scrollBar.mtwpx == ScrollBarBase.cyanp.mtwsh && scrollBar.mtwpw == ScrollBarBase.cyano.mtwsd )
				{
					scrollBar.m_buttonOptions.m_buttonShape.mtubx = buttonColor2;
					scrollBar.m_buttonOptions.m_buttonShape.mtuby = buttonColor1;
				}

				m_rd.mttdy( ref scrollBar.mtwpz, new PointFloat[] { new PointFloat( left + width / 2f, lowerButtonTop + buttonHeight / 2f ) }, scrollBar.m_buttonOptions.m_buttonShape.mttlf(), false, false, null, PointColoringTarget.Off );

				scrollBar.m_buttonOptions.m_buttonShape.mtubx = buttonColor1;
				scrollBar.m_buttonOptions.m_buttonShape.mtuby = buttonColor2;
			}

			// As in the horizontal bar, the first symbol is rotated by 180 degrees and each symbol
			// shifts 1 px in its matching state.
			if( scrollBar.mtwqa == null || scrollBar.mtwqb == null ) // There is a small "half pixel offset" in Scrollbars.
			{
				// Angle.
				float angle = (float)scrollBar.m_buttonOptions.m_symbol.m_dAngle;
				scrollBar.m_buttonOptions.m_symbol.m_dAngle += 180;

				// Button up, left.
				int symbolOffsetX = 0;
				int symbolOffsetY = 0;
				if( scrollBar.mtwpx == ScrollBarBase.cyanp.mtwsg )
				{
					symbolOffsetX = 1;
					symbolOffsetY = 1;
				}
				if( scrollBar.m_buttonOptions.m_symbol.m_enumShape == Shape.Bitmap )
				{
					if( scrollBar.m_buttonOptions.m_symbol.mtqro < 0 || m_rd.mtrqc( scrollBar.m_buttonOptions.m_symbol.mtqro ) )
					{
						scrollBar.m_buttonOptions.m_symbol.mtqro = m_rd.mtqig( scrollBar.m_buttonOptions.m_symbol.mtubm, scrollBar.m_buttonOptions.m_symbol.m_iBitmapAlphaLevel );
					}
				}
				m_rd.mttdy( ref scrollBar.mtwqa, new PointFloat[] { new PointFloat( left + width / 2f + symbolOffsetX, upperButtonTop + buttonHeight / 2f + symbolOffsetY ) }, scrollBar.m_buttonOptions.m_symbol.mttlf(), false, false, null, PointColoringTarget.Off );

				scrollBar.m_buttonOptions.m_symbol.m_dAngle = angle;

				// Button down, right.
				symbolOffsetX = 0;
				symbolOffsetY = 0;
				if( scrollBar.mtwpx == ScrollBarBase.cyanp.mtwsh )
				{
					symbolOffsetX = 1;
					symbolOffsetY = 1;
				}
				m_rd.mttdy( ref scrollBar.mtwqb, new PointFloat[] { new PointFloat( left + width / 2f + symbolOffsetX, lowerButtonTop + buttonHeight / 2f + symbolOffsetY ) }, scrollBar.m_buttonOptions.m_symbol.mttlf(), false, false, null, PointColoringTarget.Off );
			}

			// Thumb.
			if( scrollBar.mtwqc == null ) // There is a small "half pixel offset" in Scrollbars.
			{
				ColorRD thumbColor1 = scrollBar.m_scrollThumbOptions.m_buttonShape.mtubx;
				ColorRD thumbColor2 = scrollBar.m_scrollThumbOptions.m_buttonShape.mtuby;
				// The pressed test for the thumb matches the horizontal renderer.
				bool thumbPressed = scrollBar.mtwpx == ScrollBarBase.cyanp.mtwsi || scrollBar.mtwlw == UserInteractiveObject.InteractionState.Selecting && scrollBar.mtwpw == ScrollBarBase.cyano.mtwse;
				if( thumbPressed )
				{
					scrollBar.m_scrollThumbOptions.m_buttonShape.mtubx = thumbColor2;
					scrollBar.m_scrollThumbOptions.m_buttonShape.mtuby = thumbColor1;
				}
				// Thumb
				m_rd.mttdy( ref scrollBar.mtwqc, new PointFloat[] { new PointFloat( thumbLeft + width / 2f, thumbTop + thumbLength / 2 ) }, scrollBar.m_scrollThumbOptions.m_buttonShape.mttlf(), false, false, null, PointColoringTarget.Off );
				if( thumbPressed )
				{
					scrollBar.m_scrollThumbOptions.m_buttonShape.mtubx = thumbColor1;
					scrollBar.m_scrollThumbOptions.m_buttonShape.mtuby = thumbColor2;
				}
			}

			if( scrollBar.mtwpv )
			{
				m_rd.mttde( scrollBar.mtwqd );
			}

			PointFloat halfPixel = new PointFloat( 0.5f, 0.5f );
			RectangleRD bounds = new RectangleRD( left, top, width, height );
			// Background and border are drawn only after the outline, so they paint over any part
			// of it inside the bar.
			mtvpu( bounds, halfPixel, scrollBar.m_backgroundFill, false, RectangleRD.Empty, 0, scrollBar.m_border.m_style, (float)scrollBar.m_border.m_dWidth, scrollBar.m_border.mtubx, scrollBar.m_border.mtuby, false );

			bool ovalButtons = false;
			if( scrollBar.m_buttonOptions.m_style == ScrollButtonStyle.Oval )
			{
				ovalButtons = true;
			}
			if( ovalButtons )
			{
				m_rd.mtten( true );
			}

			// Button objects come from the cache, so edits to button options show only once those
			// cache fields are null again.
			m_rd.mttde( scrollBar.mtwpy );
			m_rd.mttde( scrollBar.mtwpz );

			if( !ovalButtons )
			{
				m_rd.mtten( true );
			}

			m_rd.mttde( scrollBar.mtwqa );
			m_rd.mttde( scrollBar.mtwqb );

			m_rd.mtten( false );

			// The thumb draw is skipped when the page exceeds the value range.
			if( thumbVisible ) // Thumb.
			{
				if( scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval )
				{
					m_rd.mtten( true );
				}
				m_rd.mttde( scrollBar.mtwqc );
				if( scrollBar.m_scrollThumbOptions.m_style == ScrollButtonStyle.Oval )
				{
					m_rd.mtten( false );
				}
			}

			// Restores the caller's clip.
			m_rd.mttdv( oldClip );
		}

		/// <summary>
		/// Draws the view's first custom message as a filled box with text in the top-left of the
		/// view's area, offset by the message options.
		/// </summary>
		private void mtvhd( ViewBase view )
		{
			// Does nothing for a null view, a missing or empty list, or a first entry that is
			// null, empty or whitespace only.
			if( view == null || view.m_customMessages == null || view.m_customMessages.Count == 0 || string.IsNullOrWhiteSpace( view.m_customMessages[ 0 ] ) )
			{
				return;
			}

			ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY viewXY = view as ElvaRo.WPF.ChartingMVVM.Views.ViewXY.ViewXY;
			// XY views use their mtxxn rectangle, other views mtxnd; that rectangle is both the
			// clip and the anchor corner.
			RectangleRD area = (object)viewXY != null ? viewXY.mtxxn : view.mtxnd;

			RectangleRD oldClip = m_rd.mttdu();

			try
			{
				// The try/finally restores the caller's clip even if text measuring or drawing
				// throws.
				m_rd.mttdv( area );

				string text;
				// When chart messages were queued, a header built from Const.CHART_MESSAGE_FORMAT,
				// with the count of other queued messages and a newline, goes before the first
				// message.
				if( view.m_chartMessageAdded == true )
				{
					text = string.Format( Const.CHART_MESSAGE_FORMAT, view.m_customMessages.Count - 1, Environment.NewLine ) + view.m_customMessages[ 0 ];
				}
				else
				{
					text = view.m_customMessages[ 0 ];
				}

				// Measures the text with the same font used to draw it, so the box fits the text.
				PointInt textSize = mtvhz( text, mtuvf.mtuhy );

				float x = area.Left;
				float y = area.Top;
				// The configured offset is in device-independent units and is converted to pixels
				// before being added to the corner.
				if( (object)mtuvf.m_offset != null )
				{
					x += (float)DpiHelper.DipToPx( mtuvf.m_offset.m_dX, true );
					y += (float)DpiHelper.DipToPx( mtuvf.m_offset.m_dY, true );
				}

				// The padding is used on all sides. Example: text measuring 100x20 gives a 112x32
				// box, with the text starting 6 px in from its corner.
				int padding = 6;

				// Background box, using the options' background colour for both of its colour
				// arguments.
				m_rd.mudyq( new PointFloat(), new PointFloat( x, y ), new SizeFloat( (float)textSize.X + 2 * padding, (float)textSize.Y + 2 * padding ), mtuvf.BackgroundColor.mttis(), mtuvf.BackgroundColor.mttis(), DirectX.PointShape.Rectangle, 0, DirectX.PointColoring.Constant, 1, ColorRD.DimGray, ColorRD.DimGray );
				m_rd.mudyj( text, new PointFloat( x + padding, y + padding ), mtuvf.mtuhy, mtuvf.ForegroundColor.mttis(), DirectX.GraphicsRendering.TextDrawing.StringAlignment.Near, DirectX.GraphicsRendering.TextDrawing.StringAlignment.Near );
			}
			finally
			{
				// Runs whether or not drawing succeeded.
				m_rd.mttdv( oldClip );
			}
		}

		#endregion Rendering

		/// <summary>
		/// Callback that takes a state argument; it calls mtvci unless the chart is disposing or
		/// already disposed.
		/// </summary>
		internal void mtvhe( object state )
		{
			if( m_bDisposing || m_bDisposed )
			{
				return;
			}
			mtvci();
		}

		/// <summary>
		/// Reports mtuuv, which mtvhh sets after a message reaches the mtuvz handler and which is
		/// cleared when a message is stored with no handler.
		/// </summary>
		internal bool mtvhf()
		{
			return mtuuv;
		}

		#region IChartsNodeInt

		/// <summary>
		/// Handles a chart message: it passes it to the handler or stores it, may throw it as a
		/// ChartException, and may also queue it on each view for display.
		/// </summary>
		internal void mtucv( MessageSeverity severity, MessageType type, object source, string details, string stackTrace, bool forceThrow, Exception internalError = null )
		{
			m_lastMessageType = type;
			string status = string.Format( Const.MESSAGE_STATUS, type, severity, details, source != null ? source.GetType().Name : Const.CULTURE_INVARIANT, stackTrace );

			// With a handler attached the message goes through mtvhh, which can still filter it by
			// level.
			if( mtuvz != null )
			{
				mtvhh( severity, type, type.mttqg(), details, stackTrace, this, source, DateTime.Now, internalError );
			}
			else
			{
				// With no handler the latest message is kept in these fields, replacing the
				// previous one, and any Error or higher severity is forced to throw.
				mtuup = severity;
				mtuuq = type;
				mtuur = source;
				mtuus = details;
				mtuut = stackTrace;
				mtuuu = DateTime.Now;
				mtuuv = false;

				if( (int)severity >= (int)MessageSeverity.Error )
				{
					forceThrow = true;
				}
			}

			// Throws when the options ask to throw above Warning, when forced, or for Critical
			// severity in every case; a throw skips the queuing on views below.
			if( ( m_chartOptions != null && m_chartOptions.m_bThrowOnError && (int)severity > (int)MessageSeverity.Warning ) || forceThrow || severity == MessageSeverity.Critical )
			{
				ChartMessageInfo info = new ChartMessageInfo()
				{
					MessageSeverity = severity,
					MessageType = type,
					Description = type.mttqg(),
					Details = details,
					Chart = this,
					Source = source,
					TimeStamp = DateTime.Now,
					StackTrace = stackTrace,
					InternalError = internalError
				};
				throw new ChartException( this, info, true );
			}

			// These messages appear in the chart.
			foreach( ViewBase view in mtvjm() )
			{
				// A message is queued on each view only when the option is on and its severity
				// reaches CustomMessageSeverity; the flag then makes mtvhd add the header.
				if( view != null && mtuvf._SetChartMessageAsCustomMessage && (int)severity >= (int)mtuvf.CustomMessageSeverity )
				{
					view.m_chartMessageAdded = true;
					view.m_customMessages.Add( string.Format( Const.CUSTOM_MESSAGE_MESSAGE, type.mttqg(), Environment.NewLine, details, Environment.NewLine, source, Environment.NewLine, DateTime.Now ) );
					// Creates and starts the removal timer with a 10000 interval while
					// ChartTools.mtufw reports false for the timer field; otherwise the running
					// timer keeps serving all views.
					if( !ChartTools.mtufw( m_SetChartMessageAsCustomMessageTimer ) )
					{
						mtvba( ref m_SetChartMessageAsCustomMessageTimer, mtvhg, 10000, false );
						m_SetChartMessageAsCustomMessageTimer.Start();
					}
				}
			}
		}

		/// <summary>
		/// Timer tick: removes the oldest queued message from each view, refreshes the chart when
		/// the active view lost one, and stops the timer once none remain.
		/// </summary>
		internal void mtvhg( object sender, EventArgs e )
		{
			// Turning the option off stops the timer on the next tick; queued messages are left in
			// place.
			if( mtuvf._SetChartMessageAsCustomMessage == false )
			{
				// This method is only called by System.Windows.Threading.DispatcherTimer.
				mtvgq( ref m_SetChartMessageAsCustomMessageTimer, mtvhg, false );
				return;
			}

			// Example: view A holds 3 messages and B holds 1. Tick 1 leaves A=2 and B=0 (remaining
			// 2); tick 2 leaves A=1 and clears B's flag; tick 3 leaves A=0, remaining is 0, and
			// the timer stops.
			int remaining = 0;
			bool activeViewChanged = false;
			foreach( ViewBase view in mtvjm() )
			{
				// Only a view that is already empty when a tick runs has its flag cleared.
				if( view.m_customMessages.Count > 0 )
				{
					view.m_customMessages.RemoveAt( 0 );
					remaining += view.m_customMessages.Count;

					// Reference comparison with the active view mtuqc; only that view needs
					// redrawing for its message to change on screen.
					activeViewChanged |= (object)mtuqc == (object)view;
				}
				else
				{
					view.m_chartMessageAdded = false;
				}
			}

			// The refresh goes through mtvhi with code 0 and an empty message.
			if( activeViewChanged )
			{
				// Forcing the active view to be refreshed.
				// This refresh will remove the custom message from the screen.
				mtvhi( this, this, 0u, "" );
			}

			// The timer is stopped only when every view is empty, so one busy view keeps it
			// running for all.
			if( remaining == 0 )
			{
				mtvgq( ref m_SetChartMessageAsCustomMessageTimer, mtvhg, false );
			}
		}

		/// <summary>
		/// Sends a message to the mtuvz handler after checking its level, and marks it as delivered
		/// through mtuuv.
		/// </summary>
		private void mtvhh( MessageSeverity severity, MessageType type, string description, string details, string stackTrace, LanneRen chart, object source, DateTime timeStamp, Exception internalError = null )
		{
			// Without a handler or chart options nothing is sent and mtuuv stays unchanged.
			if( mtuvz == null || m_chartOptions == null )
			{
				return;
			}

			// A None severity is sent as Warning, with the MESSAGE_DETAILS_INVALID_TEXTSEVERITY
			// text appended to the details.
			if( severity == MessageSeverity.None )
			{
				severity = MessageSeverity.Warning;
				details += Const.MESSAGE_DETAILS_INVALID_TEXTSEVERITY;
			}

			// Messages below the configured minimum level are dropped, except Critical ones, which
			// are always sent.
			if( (int)severity < (int)m_chartOptions.m_eChartMessageMinimumLevel && severity != MessageSeverity.Critical )
			{
				return;
			}

			ChartMessageInfo info = new ChartMessageInfo()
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
			// mtuuv is set only after the handler returns; if the handler throws, it stays
			// unchanged.
			mtuvz( info );
			mtuuv = true;
		}

		/// <summary>
		/// Forwards a refresh request to the chart node.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="source"></param>
		/// <param name="code"></param>
		/// <param name="message"></param>
		private void mtvhi( object sender, object source, uint code, string message )
		{
			((IChartNodeInt)this).muegl( sender, source, code, message );
		}

		#endregion IChartsNodeInt
	}
}
