// Uncalled classes of 018 Maps/T.CWAlgorithms.cs, kept out of the build: T_WhiteTileR and T_InvalidTileR derive from
// TileReplacementA, which no part declares, and nothing creates them. Moved here verbatim.
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows;
using ElvaRo;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF;
using ElvaRo.RenderingDefinitions;

using System.Windows.Controls;


namespace ElvaRo.WPF.ChartingMVVM.Maps
{
	/// <summary>
	/// Placeholder tile that shows a localized message in red when tile imagery cannot be shown;
	/// its size is taken from the measured text so the tile fits the message.
	/// </summary>
	class T_WhiteTileR : TileReplacementA
	{
		public T_WhiteTileR( LightningChart chart )
		{
			string text = T.L(44001);

			SharedFont s = FontHelper.CopyFont( FontDefaults.Normal );

			// The text is measured with the same copied font that is later assigned to the style,
			// so the stored size matches what is drawn.
			PointInt size = chart.MeasureText( text, T.FindFont( s, null ) );
			// Any size set by the base class is disposed before it is replaced, so the old one is
			// not left undisposed.
			if( m_size != null ) m_size.Dispose();
			m_size = new SizeDoubleXY( (double)size.X, (double)size.Y );
			m_strText = text;
			ChartTools.SetColorAndUpdateColorRD( ref m_font.Front, ColorRD.Red, ref m_font.m_colorUI );
			m_font.FontStyle = s;
		}


		/// <summary>
		/// Only the fill bitmap is disposed here; everything else is released by the base class.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( m_drawData != null )
				{
					if( m_drawData.Bitmap != null ) m_drawData.Bitmap.Dispose();
				}
			}

			base.Dispose( disposing );
		}
	}
	/// <summary>
	/// Placeholder tile for invalid imagery. The caller supplies the text, and errorColors picks
	/// opaque red or a semi-transparent amber with alpha 200.
	/// </summary>
	class T_InvalidTileR : TileReplacementA
	{
		public T_InvalidTileR( LightningChart chart, string text, bool errorColors )
		{
			string tileText = text;

			SharedFont fst = FontHelper.CopyFont( FontDefaults.Normal );

			if( m_size != null ) m_size.Dispose();


			m_drawData.Style = RectFillStyle.ColorOnly;

			m_font.m_shadow.Style = TextShadowStyle.DropShadow;
			m_font.m_shadow.DropColor = (Color)ColorRD.Black;
			m_strText = tileText;
			if( errorColors ) ChartTools.SetColorAndUpdateColorRD( ref m_font.Front, ColorRD.Red, ref m_font.m_colorUI );
			else ChartTools.SetColorAndUpdateColorRD( ref m_font.Front, ColorRD.FromArgb( 200, 247, 194, 000 ), ref m_font.m_colorUI );
			m_font.FontStyle = fst;
			// The font reference is resolved before measuring, so measuring and drawing use the
			// same font.
			m_font.m_fontRef = T.FindFont( m_font.FontStyle, null );
			RectangleRD size = chart.m_measureText( m_strText, m_font.FontStyle );
			Size = new SizeDoubleXY( (double)size.Width, (double)size.Height );
		}


		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( m_drawData != null )
				{
					if( m_drawData.Bitmap != null ) m_drawData.Bitmap.Dispose();
				}
			}

			base.Dispose( disposing );
		}
	}
}
