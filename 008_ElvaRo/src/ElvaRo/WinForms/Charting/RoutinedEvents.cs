using System;
using System.Drawing;
using System.Drawing.Imaging;
using ElvaRo.RenderingEngine;


using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
	#region ChartEventArgs

	/// <summary>
    /// Class: Chart Event Arguments.
	/// </summary>
	/// <remarks>Inherits: System.EventArgs</remarks>
	public class ChartEventArgs : System.EventArgs
	{
		/// <summary>
		/// Constructor for ChartEventArgs.
		/// </summary>
		public ChartEventArgs()
		{

		}
	}
	#endregion
	
	#region CustomLinePointColoringAndShapingBaseEventArgs
	
	/// <summary>
	/// Class: Line Series Point Coloring and Shaping Event Arguments.
	/// </summary>
	/// <remarks>Inherits: ChartEventArgs</remarks>
	public class CustomLinePointColoringAndShapingBaseEventArgs : ChartEventArgs
	{
		/// <summary>
		/// Contains the original point coordinates and the coordinates resulting from customized coloring/shaping operation in EventCommandId.CLS state.
		/// Contains the transformed coordinates when in EventCommandId.POST state.
		/// Contains the original coordinates when in EventCommandId.PRE state.
		/// 
        /// Note: If CanModifyCoords is set to true, the coordinates of each point may be modified to be 
		/// considered by the underlying transformation engine.
		/// </summary>
		public PointFloat[] Coords;

		/// <summary>
        /// Contains the customized colors for each relative Coords member in EventCommandId.CLS state.
		/// 
        /// Note: Get this array filled with default colors to be furthermore customized as long as CanModifyColors is set to true.
		/// </summary>
		public int[] Colors;

		/// <summary>
		/// Call this member with true value to get the point coordinates customized before their transformations.
		/// </summary>
		public bool CanModifyCoords;

		/// <summary>
		/// Call this member with true value to get the default point colors customized.
		/// </summary>
		public bool CanModifyColors;

		/// <summary>
        /// Valid in a sweeping operation. If you set out-of-range PageIndex value from within EventCommandId.PRE state handler,
		/// the values getting rendered as a result of previous scrolling operation may be unchanged, e.g., you'll get
		/// an apparent backward scrolling instead of forward one.
		/// </summary>
		public int SweepPageIndex;

		/// <summary>
		/// Flag of point indices array availability.
		/// </summary>
		public bool HasDataPointIndices;

		/// <summary>
        /// Point indices map for each data page.
		/// </summary>
		public int[]  DataPointIndices;

		/// <summary>
        /// Points per data page.
		/// </summary>
		public int[]  DataPointIndiceCount;

		/// <summary>
		/// Constructor for CustomLinePointColoringAndShapingBaseEventArg.
		/// </summary>
		public CustomLinePointColoringAndShapingBaseEventArgs()
		{

		}
	}
	
    #endregion
}
