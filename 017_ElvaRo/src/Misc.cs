using System;
using ElvaRo.Methods;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using System.ComponentModel;

/// <summary>
/// Triangle with float vertices held as three X/Y pairs. The vertices may be listed clockwise or
/// counterclockwise.
/// </summary>
internal struct Triangle2D
{
	#region Fields (6) 

	internal float X1;
	internal float Y1;
	internal float X2;
	internal float Y2;
	internal float X3;
	internal float Y3;

	#endregion Fields 


	#region Methods (1) 

	/// <summary>
	/// Test if point (x, y) lies inside this triangle.
	/// </summary>
	/// <param name="x">X of the point to test.</param>
	/// <param name="y">Y of the point to test.</param>
	/// <returns>True if triangle contains the point.</returns>
	internal bool Contains(float x, float y)
	{
		float d1, d2, d3;

		// Each d is the cross product of an edge vector with the vector from that edge's start to
		// the point. Its sign tells which side of the edge the point lies on. In exact arithmetic
		// the three values always add up to twice the signed area.
		d1 = (x - X1) * (Y2 - Y1) - (y - Y1) * (X2 - X1);
		d2 = (x - X2) * (Y3 - Y2) - (y - Y2) * (X3 - X2);
		d3 = (x - X3) * (Y1 - Y3) - (y - Y3) * (X1 - X3);

		// Inside means all three signs match and none is zero, so either winding works. A point on
		// an edge or vertex, or NaN input, gives false. With collinear vertices the sum is zero,
		// so no point counts as inside. For (0,0),(4,0),(0,4) and point (1,1): d1 = -4, d2 = -8,
		// d3 = -4 (sum -16), all negative, so true. Point (1,0) gives d1 = 0, so false.
		return d1 * d2 > 0 && d1 * d3 > 0;
	} 

	#endregion Methods 

}

/// <summary>
/// Triangulation point.
/// </summary>
internal struct TriangulationPoint
{
	/// <summary>
	/// X value.
	/// </summary>
	[Description("X value.")]
	public double X;
	/// <summary>
	/// Y value.
	/// </summary>
	[Description("Y value.")]
	public double Y;

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="x">X value.</param>
	/// <param name="y">Y value.</param>
	public TriangulationPoint(double x, double y)
	{
		X = x;
		Y = y;
	}
}

/// <summary>
/// Delegate invocation information that can stored and used later. 
/// </summary>
internal class DelegateInvocation
{
	#region Fields

	/// <summary>
	/// Delegate call target.
	/// </summary>
	internal Delegate Target;
	/// <summary>
	/// Arguments for delegate call.
	/// </summary>
	internal object[] Arguments;

	#endregion Fields


	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="fSend"></param>
	/// <param name="args"></param>
	internal DelegateInvocation(Delegate fSend, object[] args)
	{
		// The array reference is kept, not copied, so later changes to its elements change the
		// arguments of the stored call.
		Target = fSend;
		Arguments = args;
	}
}

/// <summary>
///  Contains information about axis tickmark type.
/// </summary>
internal class AxisTickmarkInfo
{
	#region Members

	/// <summary>
	/// Tickmark content.
	/// </summary>
	internal string Content;

	/// <summary>
	/// Area on chart canvas.
	/// </summary>
	[NonSerialized]
	internal RectangleRD Rect;

	/// <summary>
	/// Is the tickmark on a logarithmic axis.
	/// </summary>
	internal bool IsLogarithmic;

	#endregion Members


	#region MainPart

	/// <summary>
	/// Constructor.
	/// </summary>
	internal AxisTickmarkInfo(string fContent, RectangleRD fRect)
	{
		// IsLogarithmic is left false by this overload.
		Content = fContent;
		Rect = fRect;
	}

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="content"></param>
	/// <param name="rect"></param>
	/// <param name="isLogarithmic"></param>
	internal AxisTickmarkInfo(string content, RectangleRD rect, bool isLogarithmic)
	{
		Content         = content;
		Rect            = rect;
		IsLogarithmic = isLogarithmic;
	}

	#endregion MainPart
}
