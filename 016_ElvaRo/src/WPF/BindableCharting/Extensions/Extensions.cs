/*
 * Converts points, rectangles and single values between device pixels and device-independent units
 * by dividing or multiplying by the DpiHelper scale factors. X values use the horizontal factor
 * and Y values use the vertical one. It also converts angles between radians and degrees, and
 * writes a list's items out as text.
 */
using ElvaRo.RenderingDefinitions;
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Text;


namespace ElvaRo.WPF.BindableCharting.Extensions
{
    public static class Extensions
    {

        /// <summary>
        /// X uses the horizontal factor and Y, by passing false, the vertical one, so with factors
        /// 1.5 and 1.25 the pixel point (150, 125) becomes (100, 100).
        /// </summary>
        public static PointFloat PxToDip(this PointFloat px)
        {
            return new PointFloat(PxToDip(px.X), PxToDip(px.Y, false));
        }
        public static PointFloat DipToPx(this PointFloat dip)
        {
            return new PointFloat(DipToPx(dip.X), DipToPx(dip.Y, false));
        }

        /// <summary>
        /// Position and size are both scaled, with left and width using the X factor and top and
        /// height the Y factor.
        /// </summary>
        public static RectangleF PxToDip(this RectangleF PX)
        {
            return new RectangleF(
                PX.Left / DpiHelper.DpiXFactor,
                PX.Top / DpiHelper.DpiYFactor,
                PX.Width / DpiHelper.DpiXFactor,
                PX.Height / DpiHelper.DpiYFactor);
        }
        public static RectangleF DipToPx(this RectangleF Dip)
        {
            return new RectangleF(
                Dip.Left * DpiHelper.DpiXFactor,
                Dip.Top * DpiHelper.DpiYFactor,
                Dip.Width * DpiHelper.DpiXFactor,
                Dip.Height * DpiHelper.DpiYFactor);
        }

        /// <summary>
        /// UseXDirection defaults to true, so a call without it scales the value as a horizontal
        /// length.
        /// </summary>
        public static float PxToDip(this int PX , bool UseXDirection=true)
        {
            return PX / (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
        }
        public static float PxToDip(this float PX, bool UseXDirection = true)
        {
            PX /= (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
            return PX;
        }
        public static double PxToDip(this double PX, bool UseXDirection = true)
        {
            PX /= (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
            return PX;
        }

        /// <summary>
        /// Multiplies instead of divides, so 100 DIP at a factor of 1.5 gives 150 px.
        /// </summary>
        public static float DipToPx(this int DIP, bool UseXDirection = true)
        {
            return DIP * (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
        }
        public static float DipToPx(this float DIP, bool UseXDirection = true)
        {
            DIP *= (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
            return DIP;
        }
        internal static double DipToPx(this double DIP, bool UseXDirection = true)
        {
            DIP *= (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
            return DIP;
        }

        //COMMON
        [DebuggerStepThrough]
        public static double RadToDeg(this double Rad)
        {
            return Rad * 180 / Math.PI;
        }
        [DebuggerStepThrough]
        public static float RadToDeg(this float Rad)
        {
            // The ratio is computed in double and cast to float once, before the multiply.
            return Rad * (float)(180 / Math.PI);
        }
        [DebuggerStepThrough]
        public static double DegToRad(this double Deg)
        {
            return Deg * Math.PI / 180.0;
        }
        [DebuggerStepThrough]
        public static float DegToRad(this float Deg)
        {
            return Deg * (float)(Math.PI / 180.0);
        }

        public static string ItemsToString(this IList list)
        {
            StringBuilder SB = new StringBuilder();
            SB.AppendFormat("Values of the items in list: {0}\n\n", list.ToString());
            // Each item is cast to ValueType, so an item of a reference type throws here, and a
            // null item passes the cast but throws at ToString.
            foreach (ValueType item in list)
            {
                SB.AppendFormat("{0}\n", item.ToString());
            }
            return SB.ToString();
        }
    }
}
