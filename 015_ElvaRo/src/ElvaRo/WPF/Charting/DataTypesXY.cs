/*
 * Small value types for integer points, integer sizes and float sizes, plus an internal pair of a
 * delegate and its arguments. A PointInt can be built four ways: from ints, from floats through
 * MathRoutines.RoundToInt, implicitly from System.Drawing.Point, or by an explicit cast from
 * PointFloat. That cast truncates and does not round. A SizeFloat can also copy the width and
 * height fields of a SizeFloatXY.
 */
using ElvaRo.WPF.Charting.Views.ViewXY;
using System;

namespace ElvaRo.WPF.Charting
{
	[Serializable]
	[global::System.ComponentModel.Description( "Point, integer format.")]public struct PointInt
	{
		[global::System.ComponentModel.Description( "X value.")]public int X;
		[global::System.ComponentModel.Description( "Y value.")]public int Y;
		public PointInt( int x , int y )
		{
			X = x;
			Y = y;
		}
		/// <summary>
		/// Float coordinates go through MathRoutines.RoundToInt. The explicit PointFloat cast below
		/// uses a plain (int) cast instead, so the two paths can give different integers for the
		/// same value.
		/// </summary>
		public PointInt( float x , float y )
		{
			X = global::ElvaRo.WPF.Charting.MathRoutines.RoundToInt( ( x ) );
			Y = global::ElvaRo.WPF.Charting.MathRoutines.RoundToInt( ( y ) );
		}
		public override string ToString( )
		{
			return "";
		}

		/// <summary>
		/// Being implicit, a System.Drawing.Point can be passed wherever a PointInt is expected,
		/// with no cast. Both are integer, so nothing is rounded.
		/// </summary>
		[global::System.Diagnostics.DebuggerStepThrough]
		public static implicit operator global::ElvaRo.WPF.Charting.PointInt( global::System.Drawing.Point src )
		{
			return new global::ElvaRo.WPF.Charting.PointInt( src.X , src.Y );
		}
		/// <summary>
		/// An (int) cast truncates toward zero: 2.9 becomes 2 and -2.9 becomes -2.
		/// </summary>
		public static explicit operator global::ElvaRo.WPF.Charting.PointInt( global::ElvaRo.WPF.Charting.PointFloat src )
		{
			return new global::ElvaRo.WPF.Charting.PointInt( ( int )( src.X ) , ( int )( src.Y ) );
		}
	}
	[Serializable]
	[global::System.ComponentModel.Description( "Size, int format.")]public struct SizeInt
	{
		[global::System.ComponentModel.Description( "Width.")]public int Width;
		[global::System.ComponentModel.Description( "Height.")]public int Height;
		public SizeInt( int width , int height )
		{
			Width = width;
			Height = height;
		}
		public override string ToString( )
		{
			return "";
		}
	}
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
		public SizeFloat( global::ElvaRo.WPF.Charting.SizeFloatXY size )
		{
			Width = size.m_fWidth;
			Height = size.m_fHeight;
		}
		public override string ToString( )
		{
			return "";
		}
	}
}
#region InternalDataTypes
/// <summary>
/// The argument array is stored by reference, so later changes to the caller's array are seen here.
/// </summary>
internal class DelegateInvocation
{
	internal System.Delegate Method;
	internal object[] Arguments;
	internal DelegateInvocation( System.Delegate method , object[] arguments )
	{
		Method = method;
		Arguments = arguments;
	}
}
#endregion
