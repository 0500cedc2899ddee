using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;


namespace ElvaRo.WPF.Charting.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// Convert pixel units to device independent pixel units
        /// </summary>
        public static PointFloat PxToDip(this PointFloat px)
        {
            return new PointFloat(PxToDip(px.X, true), PxToDip(px.Y, false));
        }

        /// <summary>
        /// Converts device independent pixel units to pixel units
        /// </summary>
        public static PointFloat DipToPx(this PointFloat dip)
        {
            return new PointFloat(DipToPx(dip.X, true), DipToPx(dip.Y, false));
        }

        /// <summary>
        /// Convert pixel units to device independent pixel units
        /// </summary>
        public static System.Drawing.RectangleF PxToDip(this System.Drawing.RectangleF PX)
        {
            // X and width scale by the horizontal factor, Y and height by the vertical one; at
            // factor 1.5, a 150 px wide rect becomes 100 DIP.
            return new System.Drawing.RectangleF(PX.Left / DpiHelper.DpiXFactor, PX.Top / DpiHelper.DpiYFactor, PX.Width / DpiHelper.DpiXFactor, PX.Height / DpiHelper.DpiYFactor);
        }

        /// <summary>
        /// Converts device independent pixel units to pixel units
        /// </summary>
        public static System.Drawing.RectangleF DipToPx(this System.Drawing.RectangleF Dip)
        {
            return new System.Drawing.RectangleF(Dip.Left * DpiHelper.DpiXFactor, Dip.Top * DpiHelper.DpiYFactor, Dip.Width * DpiHelper.DpiXFactor, Dip.Height * DpiHelper.DpiYFactor);
        }

        /// <summary>
        /// Convert pixel unit to device independent pixel unit.
        /// </summary>
        public static float PxToDip(this int PX, bool UseXDirection = true)
        {
            // At a factor of 1.25, 100 px gives 80 DIP; a zero factor gives infinity, not an
            // exception, since the division is floating point.
            return PX / (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
        }

        /// <summary>
        /// Convert pixel unit to device independent pixel unit.
        /// </summary>
        public static float PxToDip(this float PX, bool UseXDirection = true)
        {
            PX = PX / (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
            return PX;
        }

        /// <summary>
        /// Convert pixel unit to device independent pixel unit.
        /// </summary>
        public static double PxToDip(this double PX, bool UseXDirection = true)
        {
            PX = PX / (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
            return PX;
        }

        /// <summary>
        /// Converts device independent pixel unit to pixel unit
        /// </summary>
        public static float DipToPx(this int DIP, bool UseXDirection = true)
        {
            // The reverse of PxToDip: at factor 1.25, 80 DIP gives 100 px.
            return DIP * (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
        }

        /// <summary>
        /// Converts device independent pixel unit to pixel unit
        /// </summary>
        public static float DipToPx(this float DIP, bool UseXDirection = true)
        {
            DIP = DIP * (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
            return DIP;
        }

        /// <summary>
        /// Converts device independent pixel unit to pixel unit
        /// </summary>
        internal static double DipToPx(this double DIP, bool UseXDirection = true)
        {
            DIP = DIP * (UseXDirection ? DpiHelper.DpiXFactor : DpiHelper.DpiYFactor);
            return DIP;
        }

        #region conversions

        /// <summary>
        /// Convert from Radians to Degrees
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public static double RadToDeg(this double Rad)
        {
            return (Rad * 180.0) / Math.PI;
        }

        /// <summary>
        /// Convert from Radians to Degrees
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public static float RadToDeg(this float Rad)
        {
            // The float form multiplies by a precomputed ratio, so it can differ from the double
            // form in the last bits.
            return Rad * (180.0f / (float)Math.PI);
        }    

        /// <summary>
        /// Convert from Degrees to Radians
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public static double DegToRad(this double Deg)
        {
            // 180 degrees gives Math.PI.
            return (Deg * Math.PI) / 180.0;
        }

        /// <summary>
        /// Convert from Degrees to Radians
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public static float DegToRad(this float Deg)
        {
            return Deg * ((float)Math.PI / 180.0f);
        }

        public static string ItemsToString(this System.Collections.IList list)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("List of {0}: ", list.ToString());
            // Each item is cast to ValueType, so a list holding a reference-type item throws
            // InvalidCastException, and a null item throws NullReferenceException.
            foreach (ValueType item in list)
            {
                sb.AppendFormat("{0}, ", item.ToString());
            }
            // The result keeps a trailing ", " after the last item, and after the header when the
            // list is empty.
            return sb.ToString();
        }

        #endregion
    }
}
