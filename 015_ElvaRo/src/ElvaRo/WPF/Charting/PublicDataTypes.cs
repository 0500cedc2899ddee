/*
 * TextArea pairs a string with its RectangleRD area and a highlight flag, which defaults to false.
 * BitmapAntialiasOptions holds three integer blur settings, each starting at 1.
 */
using ElvaRo.RenderingDefinitions;
using System;
using System.Linq;

#region InternalDataTypes
internal class TextArea
{
	internal string Text;
	[NonSerialized]
	internal ElvaRo.RenderingDefinitions.RectangleRD Area;
	internal bool IsHighlighted;
	internal TextArea( string text , ElvaRo.RenderingDefinitions.RectangleRD area , bool isHighlighted = false )
	{
		Text = text;
		Area = area;
		IsHighlighted = isHighlighted;
	}
}
#endregion

namespace ElvaRo.WPF.Charting
{
	#region UDTs
	[global::System.ComponentModel.Description( "Bitmap anti-aliasing options.")]public class BitmapAntialiasOptions
	{
		[global::System.ComponentModel.Description( "Use 1 to get high blur effect")]public int ActualPixelWeight = 1;
		/// <summary>
		/// Going by its description, a divider of 2 on an 800 by 600 output gives 400 by 300.
		/// </summary>
		[global::System.ComponentModel.Description( "Use ResolutionDivider to divide the output bitmap size.")]public int ResolutionDivider = 1;
		[global::System.ComponentModel.Description( "Use BlurRadius >= 1. With 1, blur takes current pixel and one pixel from all directions.")]public int BlurRadius = 1;
		public BitmapAntialiasOptions( )
		{
		}
		public override string ToString( )
		{
			return "";
		}

	}
	#endregion
}
