/*
 * Holds a rectangle as four edge coordinates in doubles plus a RectangleTypeRD tag. Its width is
 * derived on demand rather than stored.
 */
using System;
using System.ComponentModel;

namespace ElvaRo.RenderingDefinitions
{
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverterEngine))]
    internal struct PackedRectangleRD
    {
        public double Left;
        public double Top;
        public double Right;
        public double Bottom;
        public RectangleTypeRD RectType;

        public double Width
        {
            get
            {
                // The result is not clamped. Left 10 and Right 25 give 15, while Right below Left
                // gives a negative width.
                return Right - Left;
            }
        }

        public PackedRectangleRD(double left, double top,
          double right, double bottom, RectangleTypeRD rectType)
        {
            this.Left = left;
            this.Top = top;
            this.Right = right;
            this.Bottom = bottom;
            this.RectType = rectType;
        }
    }
}
