using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM.Extensions;

/// <summary>
/// Public extension class containing convenience method extensions.
/// </summary>
public static class Extensions
{
	/// <summary>
	/// Converts pixel value to device independent pixels.
	/// </summary>
	public static PointFloat PxToDip(this PointFloat px)
	{
		return new PointFloat(px.X.PxToDip(true), px.Y.PxToDip(false));
	}

	/// <summary>
	/// Converts device independent pixels to pixels
	/// </summary>
	public static PointFloat DipToPx(this PointFloat dip)
	{
		return new PointFloat(dip.X.DipToPx(true), dip.Y.DipToPx(false));
	}

	/// <summary>
	/// Converts pixel value to device independent pixels
	/// </summary>
	public static RectangleF PxToDip(this RectangleF PX)
	{
		// Each axis is divided by its own DPI factor. For example, at a factor of 1.5, 150 px
		// becomes 100 DIP.
		return new RectangleF(PX.Left / DpiHelper.DpiXFactor, PX.Top / DpiHelper.DpiYFactor, PX.Width / DpiHelper.DpiXFactor, PX.Height / DpiHelper.DpiYFactor);
	}

	/// <summary>
	/// Converts device independent pixels to pixels
	/// </summary>
	public static RectangleF DipToPx(this RectangleF Dip)
	{
		return new RectangleF(Dip.Left * DpiHelper.DpiXFactor, Dip.Top * DpiHelper.DpiYFactor, Dip.Width * DpiHelper.DpiXFactor, Dip.Height * DpiHelper.DpiYFactor);
	}

	/// <summary>
	/// Converts pixel value to device independent pixels
	/// </summary>
	public static float PxToDip(this int PX, bool UseXDirection = true)
	{
		// This is float division, so for example 3 px at a factor of 2 gives 1.5 and is not
		// truncated.
		return (float)PX / (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
	}

	/// <summary>
	/// Converts pixel value to device independent pixels
	/// </summary>
	public static float PxToDip(this float PX, bool UseXDirection = true)
	{
		PX /= (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
		return PX;
	}

	/// <summary>
	/// Converts pixel value to device independent pixels
	/// </summary>
	public static double PxToDip(this double PX, bool UseXDirection = true)
	{
		PX /= (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
		return PX;
	}

	/// <summary>
	/// Converts device independent pixels to pixels
	/// </summary>
	public static float DipToPx(this int DIP, bool UseXDirection = true)
	{
		return DIP * (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
	}

	/// <summary>
	/// Converts device independent pixels to pixels
	/// </summary>
	public static float DipToPx(this float DIP, bool UseXDirection = true)
	{
		DIP *= (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
		return DIP;
	}

	/// <summary>
	/// Converts device independent pixels to pixels
	/// </summary>
	internal static double DipToPx(this double dip, bool useXDirection = true)
	{
		dip *= (useXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
		return dip;
	}

	/// <summary>
	/// Converts radians to degrees
	/// </summary>
	[DebuggerStepThrough]
	public static double RadToDeg(this double Rad)
	{
		return Rad * 180.0 / Math.PI;
	}

	/// <summary>
	/// Converts radians to degrees
	/// </summary>
	[DebuggerStepThrough]
	public static float RadToDeg(this float Rad)
	{
		// 57.29578 is 180/π in single precision.
		return Rad * 57.29578f;
	}

	/// <summary>
	/// Converts degrees to radians
	/// </summary>
	[DebuggerStepThrough]
	public static double DegToRad(this double Deg)
	{
		return Deg * Math.PI / 180.0;
	}

	/// <summary>
	/// Converts degrees to radians
	/// </summary>
	[DebuggerStepThrough]
	public static float DegToRad(this float Deg)
	{
		// 0.017453292 is π/180 in single precision.
		return Deg * 0.017453292f;
	}

	public static string ItemsToString(this IList list)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.AppendFormat(jjkxj.mudtt(71749), list.ToString());
		// Each item is cast to ValueType, so a reference-type element throws InvalidCastException.
		foreach (ValueType item in list)
		{
			stringBuilder.AppendFormat(jjkxj.mudtt(71864), item.ToString());
		}
		return stringBuilder.ToString();
	}
}
