// Out of the build: a repeat. RenderOverlayLabel(OverlayLabel) is declared twice in the chart class (CS0111);
// the fuller copy in LightningChart.WPF.ChartingMVVM.cs (bitmap-only nag labels sized from the fill bitmap)
// stays built, this LanneRen.ColorBandAndChanges.cs copy is kept here verbatim.

// Also out of the build, verbatim from LanneRen.ColorBandAndChanges.cs: two using directives on types declared nowhere (no part declares
// ToolBarNavigation or RenderingDefinitions.RenderingMode; nothing in the file uses either name) - inside the namespace below.
namespace ElvaRo.WPF.ChartingMVVM
{
    using static ElvaRo.WPF.ChartingMVVM.ToolBarNavigation;
    using RenderingMode = ElvaRo.RenderingDefinitions.RenderingMode;

    public sealed partial class LightningChart
    {
		void RenderOverlayLabel( OverlayLabel oOveralyLabel )
		{
			// An invisible label returns before measuring, so its stored size keeps the value from
			// its last visible draw.
			if( !oOveralyLabel.m_bVisible )
				return;

			RectangleRD rectTextBounds = amxcp.Invoke( oOveralyLabel.m_strText, oOveralyLabel.m_textStyle.m_font );
			// The measured size is stored on the label before drawing, because amzsa at line 106
			// places the text from m_size.
			oOveralyLabel.m_size.m_dWidth = rectTextBounds.Width;
			oOveralyLabel.m_size.m_dHeight = rectTextBounds.Height;

			float fl_Width = rectTextBounds.Width;
			float fl_Height = rectTextBounds.Height;

			#region LimitInsideGraphMargins

			RectangleRD rectPrevClip = RectangleRD.Empty;
			if( oOveralyLabel.m_bLimitInsideGraphMargins )
			{
				//Save original zoom state
				rectPrevClip = m_rdGDI.GetClipRect();
				
				m_rdGDI.SetClipRect( m_viewXY.m_drawRoundGraphRect );
			}

			#endregion

			PointFloat pntfAnchorPos = new PointFloat( ( float )oOveralyLabel.m_pnAnchor.m_dX, ( float )oOveralyLabel.m_pnAnchor.m_dY );

			//Draw text rectangle shadow
			if( oOveralyLabel.m_shadow.m_bVisible )
			{
				var fill = new Fill( ( IChartNode )null );
				fill.m_color = oOveralyLabel.m_shadow.m_color;
                fill.m_enumGradientFillType = GradientFill.Solid;
                // The shadow box is centered on the label location and moved by the shadow offset.
                // For example, location (100,50), size 40x20 and offset (3,3) give a box at
                // (83,43) that is 40x20.
                RectangleRD rectTemp1 = new RectangleRD( ( float )
					( oOveralyLabel.m_pnLocation.m_dX - fl_Width / 2 + oOveralyLabel.m_shadow.m_offset.m_iX ),
					( float )
					( oOveralyLabel.m_pnLocation.m_dY - fl_Height / 2 + oOveralyLabel.m_shadow.m_offset.m_iY ),
					fl_Width, fl_Height );
				amycv( rectTemp1, pntfAnchorPos, oOveralyLabel.m_dAngle, fill, true );
				// The shadow fill is created with no parent node and is disposed right after this
				// single use.
				fill.Dispose();
			}

			//Draw text rectangle frame
			RectangleRD rectTemp = new RectangleRD( ( float )( oOveralyLabel.m_pnLocation.m_dX - fl_Width / 2 ),
				( float )( oOveralyLabel.m_pnLocation.m_dY - fl_Height / 2 ),
				fl_Width, fl_Height );
			amyco( rectTemp,
				pntfAnchorPos,
				oOveralyLabel.m_fill,
				oOveralyLabel.m_bLimitInsideGraphMargins, m_viewXY.m_drawRoundGraphRectInside, oOveralyLabel.m_dAngle,
				oOveralyLabel.m_border.m_style,
				( float )oOveralyLabel.m_border.m_dWidth,
				oOveralyLabel.m_border.m_color1,
				oOveralyLabel.m_border.m_color2 );


			global::tasra.amzsa( new SizeFloat( ( float )oOveralyLabel.m_size.m_dWidth, ( float )oOveralyLabel.m_size.m_dHeight ), new PointFloat( ( float )oOveralyLabel.m_pnLocation.m_dX, ( float )oOveralyLabel.m_pnLocation.m_dY ),
				pntfAnchorPos, oOveralyLabel.m_textStyle.m_enumHorizAlign,
				oOveralyLabel.m_textStyle.m_enumVertAlign, oOveralyLabel.m_dAngle, oOveralyLabel.m_textStyle.m_iDistance,
				out PointFloat Point1, out PointFloat DestRectangleLocation );

			PointFloat textLocation = new PointFloat( DestRectangleLocation.X, DestRectangleLocation.Y );

			// Text is cut to its own box only when the total label angle is a whole multiple of
			// 90. For example 0, 90, 180 or -90 cut, while 45 or 90.5 (remainder 0.5) do not.
			bool bCutText = ( oOveralyLabel.m_textStyle.m_bCutOnEdges ) && ( ( oOveralyLabel.m_dAngle % 90 ) == 0 );

			//Draw text
			if( oOveralyLabel.m_textStyle.m_bVisible )
			{
				if( bCutText )
				{
					RectangleRD rectXYArea = m_rd.CalcRotatedRectBoundsRect( new SizeFloat( fl_Width, fl_Height ), oOveralyLabel.m_dAngle, new PointFloat( pntfAnchorPos.X, pntfAnchorPos.Y ), new PointFloat( (float)(oOveralyLabel.m_pnLocation.m_dX), (float)(oOveralyLabel.m_pnLocation.m_dY) ) );
					// With margin limiting on, the margin clip set above is combined with the
					// label area through amvlm. Otherwise the label area alone is used.
					if( oOveralyLabel.m_bLimitInsideGraphMargins )
						m_rdGDI.SetClipRect( RectangleRD.Intersect( m_rdGDI.GetClipRect(), rectXYArea ) );
					else 
						m_rdGDI.SetClipRect( rectXYArea );
				}

				// Shadow copies are drawn before the main text at line 160, so the text ends up on
				// top of them.
				if( oOveralyLabel.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow )
				{
                    RectangleRD rect;
					rect = new RectangleRD();
					PointFloat pointShadow = new PointFloat( ( float )
						( Point1.X + oOveralyLabel.m_textStyle.m_offset.m_iX + oOveralyLabel.m_textStyle.m_shadow.m_offset.m_iX ),
						( float )
						( Point1.Y + oOveralyLabel.m_textStyle.m_offset.m_iY + oOveralyLabel.m_textStyle.m_shadow.m_offset.m_iY ) );
					m_rdGDI.DrawText( oOveralyLabel.m_strText, pointShadow, textLocation,
						oOveralyLabel.m_textStyle.m_font,
						oOveralyLabel.m_textStyle.m_shadow.m_color,
						oOveralyLabel.m_textStyle.m_dAngle + oOveralyLabel.m_dAngle,
						ref rect );
				}
				else if( oOveralyLabel.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast )
				{
                    RectangleRD rect;
					rect = new RectangleRD();
					// The two arrays pair up into the eight one-pixel neighbours around the text:
					// (1,-1), (1,0), (1,1), (0,1), (-1,1), (-1,0), (-1,-1), (0,-1). Together they
					// build an outline in the amzrs color.
					int[] arr_x = new int[ 8 ] { 1, 1, 1, 0, -1, -1, -1, 0 };
					int[] arr_y = new int[ 8 ] { -1, 0, 1, 1, 1, 0, -1, -1 };
					for( int i = 0 ; i < 8 ; i++ )
					{
						PointFloat pointShadow = new PointFloat( ( float )
							( Point1.X + oOveralyLabel.m_textStyle.m_offset.m_iX + arr_x[ i ] ),
							( float )
							( Point1.Y + oOveralyLabel.m_textStyle.m_offset.m_iY + arr_y[ i ] ) );
						m_rdGDI.DrawText( oOveralyLabel.m_strText, pointShadow, textLocation,
							oOveralyLabel.m_textStyle.m_font,
							oOveralyLabel.m_textStyle.m_shadow.m_contrastColor,
							oOveralyLabel.m_textStyle.m_dAngle + oOveralyLabel.m_dAngle,
							ref rect );
					}
				}
				// The main text is always drawn last, with its own offset but no shadow offset.
				// Its measured rectangle is written back into amvlr by ref.
				m_rdGDI.DrawText( oOveralyLabel.m_strText, new PointFloat( ( float )
					( Point1.X + oOveralyLabel.m_textStyle.m_offset.m_iX ),
					( float )
					( Point1.Y + oOveralyLabel.m_textStyle.m_offset.m_iY ) ), textLocation,
					oOveralyLabel.m_textStyle.m_font,
					oOveralyLabel.m_textStyle.m_color,
					oOveralyLabel.m_textStyle.m_dAngle + oOveralyLabel.m_dAngle,
					ref oOveralyLabel.m_textStyle.m_rectTextMeasured );
			}

			if( oOveralyLabel.m_bLimitInsideGraphMargins || bCutText )
			{
				//Restore original zoom state
				m_rdGDI.SetClipRect( rectPrevClip );
			}
		}

    }
}
