namespace ElvaRo.WPF.BindableCharting
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using System.Windows.Media;
	using ElvaRo.RenderingDefinitions;


	/// <summary>
	///																		 class ChartEventArgs
	/// </summary>
	public class ChartEventArgs : EventArgs
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ChartEventArgs"/> class.
		/// </summary>
		public ChartEventArgs()
		{
		}

		#endregion


	} // class ChartEventArgs




	/// <summary>
	///											 class CustomLinePointColoringAndShapingBaseEventArgs
	/// </summary>
	public class CustomLinePointColoringAndShapingBaseEventArgs : ChartEventArgs
	{
		#region Fields
		/// <summary>																					field Coords
		/// Point coordinates.
		/// </summary>
		public PointFloat[] Coords;
		/// <summary>																					field Colors
		/// Point colors.
		/// </summary>
		public int[] Colors;
		/// <summary>																					field CanModifyCoords
		/// Whether the coordinates may be modified.
		/// </summary>
		public bool CanModifyCoords;
		/// <summary>																					field CanModifyColors
		/// Whether the colors may be modified.
		/// </summary>
		public bool CanModifyColors;
		/// <summary>																					field SweepPageIndex
		/// Sweep page index.
		/// </summary>
		public int SweepPageIndex;
		/// <summary>																					field HasDataPointIndices
		/// Whether data point indices are given.
		/// </summary>
		public bool HasDataPointIndices;
		/// <summary>																					field DataPointIndices
		/// Data point indices.
		/// </summary>
		public int[] DataPointIndices;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CustomLinePointColoringAndShapingBaseEventArgs"/> class.
		/// </summary>
		public CustomLinePointColoringAndShapingBaseEventArgs()
		{
		}

		#endregion


	} // class CustomLinePointColoringAndShapingBaseEventArgs
} // namespace ElvaRo.WPF.BindableCharting
