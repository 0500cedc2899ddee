namespace ElvaRo.WinForms.Trader.DrawingTools
{
	/// <summary>
	/// Drawing state of a drawing tool. DrawingTool.PointerMoved and PointerPressed step through
	/// it while the control points are placed: in each state the next control point follows the
	/// pointer, and Drawing means that every control point is placed.
	/// </summary>
	internal enum DrawingToolState
	{
		/// <summary>
		/// The first control point follows the pointer.
		/// </summary>
		Start,
		/// <summary>
		/// The name StartDrawing sets: the first state.
		/// </summary>
		Begin = Start,
		/// <summary>
		/// The second control point follows the pointer.
		/// </summary>
		Resizing,
		Drawing3D,
		Drawing4D,
		Drawing5D,
		Drawing6D,
		Drawing7D,
		Drawing8D,
		Drawing9D,
		/// <summary>
		/// Every control point is placed.
		/// </summary>
		Drawing
	}
}
