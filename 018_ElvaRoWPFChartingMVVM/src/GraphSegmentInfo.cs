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
