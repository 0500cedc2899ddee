using System;
using System.ComponentModel;

namespace ElvaRo.WPF.ChartingMVVM
{
	[Serializable]
	[global::System.ComponentModel.Description( "Size, float format.")]public struct SizeFloat
	{
		[global::System.ComponentModel.Description( "Width.")]public float Width;
		[global::System.ComponentModel.Description( "Height.")]public float Height;
		public SizeFloat( float width , float height )
		{
			Width = width;
			Height = height;
		}
		public override string ToString( )
		{
			return "";
		}
	}
}
