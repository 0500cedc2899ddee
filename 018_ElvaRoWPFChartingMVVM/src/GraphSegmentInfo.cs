// GraphSegmentInfo: joined from 016_ElvaRo/src/WPF/BindableCharting/GraphSegmentInfo.cs (the 016_ElvaRo flavour's copy); 017 and 018 hold none.
// Adapted to this flavour: namespace ElvaRo.WPF.ChartingMVVM.
// Joined from 015_ElvaRo/src/ElvaRo/WPF/Charting/GraphSegmentInfo.cs (this flavour holds no copy), adapted to ElvaRo.WPF.ChartingMVVM.
using System;

namespace ElvaRo.WPF.ChartingMVVM

{
	[Serializable]
	[global::System.ComponentModel.Description( "Graph segment info. Needed when showing multiple Y-axes stacked.")]public class GraphSegmentInfo
	{
		[global::System.ComponentModel.Description( "Graph height.")]public float GraphHeight;
		[global::System.ComponentModel.Description( "Segment count.")]public int SegmentCount;
		[global::System.ComponentModel.Description( "First segment top.")]public float FirstSegmentTop;
		[global::System.ComponentModel.Description( "Segment top coordinates.")]public float[] SegmentTops;
		[global::System.ComponentModel.Description( "Segment bottom coordinates.")]public float[] SegmentBottoms;
		public GraphSegmentInfo( )
		{
		}
		public override string ToString( )
		{
			return "";
		}
	}
}
