/*
 * Converts between device pixels and device-independent pixels (DIP) using DpiHelper's separate
 * horizontal and vertical scale factors. Pixels are divided by the factor to get DIP, and DIP are
 * multiplied by it to get pixels, so the two directions undo each other while the factors stay the
 * same. The point and rectangle versions apply the same per-axis scaling. Angles are converted
 * between radians and degrees, and list values can be written into a pipe-separated string.
 */
using ElvaRo.WPF.ChartingMVVM.Series3D;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text;
using System.Diagnostics;
using System.Collections;
using System.Drawing;

namespace ElvaRo.WPF.ChartingMVVM.Extensions
{
    using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
    public static class Extensions
    {
        /// <summary>
        /// Converts point from pixels to DIP coordinates.
        /// </summary>
        /// <param name="px">Pixels coordinates</param>
        /// <returns>DIP coordinates</returns>
        public static PointFloat PxToDip(this PointFloat px)
        {
            // X is scaled by the horizontal factor and Y by the vertical one; with DpiXFactor 1.5,
            // an X of 150 px becomes 100 DIP.
            return new PointFloat(px.X.PxToDip(true), px.Y.PxToDip(false));
        }
        /// <summary>
        /// Converts point from DIP to pixels coordinates.
        /// </summary>
        /// <param name="dip">DIP coordinates</param>
        /// <returns>Pixels coordinates</returns>
        public static PointFloat DipToPx(this PointFloat dip)
        {
            return new PointFloat(dip.X.DipToPx(true), dip.Y.DipToPx(false));
        }
        /// <summary>
        /// Converts rectangle from pixels to DIP coordinates.
        /// </summary>
        /// <param name="PX">Pixels coordinates</param>
        /// <returns>DIP coordinates</returns>
        public static System.Drawing.RectangleF PxToDip(this System.Drawing.RectangleF PX)
        {
            // Left and Width use the X factor and Top and Height use the Y factor, so both
            // position and size are scaled.
            return new System.Drawing.RectangleF(PX.Left / DpiHelper.DpiXFactor, PX.Top / DpiHelper.DpiYFactor, PX.Width / DpiHelper.DpiXFactor, PX.Height / DpiHelper.DpiYFactor);
        }
        /// <summary>
        /// Converts rectangle from DIP to pixels coordinates.
        /// </summary>
        /// <param name="Dip">DIP coordinates</param>
        /// <returns>Pixels coordinates</returns>
        public static System.Drawing.RectangleF DipToPx(this System.Drawing.RectangleF Dip)
        {
            return new System.Drawing.RectangleF(Dip.Left * DpiHelper.DpiXFactor, Dip.Top * DpiHelper.DpiYFactor, Dip.Width * DpiHelper.DpiXFactor, Dip.Height * DpiHelper.DpiYFactor);
        }

        public static float PxToDip(this int PX, bool UseXDirection = true)
        {
            // UseXDirection defaults to true, so callers that omit it get the horizontal factor.
            return PX / (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
        }
        public static float PxToDip(this float PX, bool UseXDirection = true)
        {
            // PX is a by-value copy, so dividing it in place leaves the caller's value untouched.
            PX /= (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
            return PX;
        }
        public static double PxToDip(this double PX, bool UseXDirection = true)
        {
            PX /= (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
            return PX;
        }

        public static float DipToPx(this int DIP, bool UseXDirection = true)
        {
            return DIP * (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
        }
        public static float DipToPx(this float DIP, bool UseXDirection = true)
        {
            DIP *= (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
            return DIP;
        }
        /// <summary>
        /// Internal, unlike the other overloads, so only this assembly can call the double version.
        /// </summary>
        internal static double DipToPx(this double DIP, bool UseXDirection = true)
        {
            DIP *= (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
            return DIP;
        }

        [DebuggerStepThrough]
        public static double RadToDeg(this double Rad)
        {
            // With Rad equal to Math.PI, this gives 180.
            return Rad * 180.0 / Math.PI;
        }

        [DebuggerStepThrough]
        public static float RadToDeg(this float Rad)
        {
            // The float versions compute the constant ratio first and then do one multiplication;
            // for example, π/2 gives about 90.
            return Rad * (180f / (float)Math.PI);
        }

        [DebuggerStepThrough]
        public static double DegToRad(this double Deg)
        {
            return Deg * Math.PI / 180.0;
        }

        [DebuggerStepThrough]
        public static float DegToRad(this float Deg)
        {
            return Deg * ((float)Math.PI / 180f);
        }

        // Get items text string.
        public static string ItemsToString(this IList list)
        {
            StringBuilder s = new StringBuilder();
            // Uses the list's own ToString result, not its count.
            s.AppendFormat("items({0})=", list.ToString());
            // Each element is cast to ValueType, so a reference-type element such as a string
            // throws InvalidCastException. An empty list returns only the prefix, and [1,2] yields
            // "…=1|2|" with a trailing pipe.
            foreach (ValueType v in list)
            {
                s.AppendFormat("{0}|", v.ToString());
            }
            return s.ToString();
        }
    }
}
