using ElvaRo.RenderingDefinitions;
using System;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// One segment of an axis value range. Equality looks only at the draw area and the last-item
    /// flag, not at the values.
    /// </summary>
    internal class AxisRange
    {
        /// <summary>
        /// Minimum
        /// </summary>
        public double Minimum;

        /// <summary>
        /// Maximum
        /// </summary>
        public double Maximum;

        /// <summary>
        /// Logarithmic minimum
        /// </summary>
        public double LogMinimum;

        /// <summary>
        /// Logarithmic maximum
        /// </summary>
        public double LogMaximum;

        /// <summary>
        /// Scale Break index
        /// </summary>
        public int ScaleBreakIndex;

        /// <summary>
        /// True is it is last item.
        /// </summary>
        public bool IsLastItem = false;

        /// <summary>
        /// Rectangle that defines draw area.
        /// </summary>
        [NonSerializedAttribute]
        public RectangleRD DrawRectangle;

        /// <summary>
        /// Major intervals
        /// </summary>
        public double[] MajorTicks = null;

        /// <summary>
        /// Constructor.
        /// </summary>
        public AxisRange()
        {
            // The scale-break index starts at -1 until one is assigned.
            this.ScaleBreakIndex = -1;
        }

        /// <summary>
        /// ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Uses the current culture's number format, so a range from 0 to 100 prints as "0 -
            // 100".
            return this.Minimum.ToString() + " - " + this.Maximum.ToString();
        }

        /// <summary>
        /// Equality
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (object.ReferenceEquals(this, obj))
                return true;
            AxisRange ar = obj as AxisRange;
            if (ar != null)
            {
                // Minimum, Maximum, the log bounds, ticks and scale-break index are ignored, so
                // two ranges with different values but the same draw rectangle and flag compare
                // equal.
                return (ar.DrawRectangle == this.DrawRectangle
                    && ar.IsLastItem == this.IsLastItem);
            }
            else
                return false;
        }

        /// <summary>
        /// Hash code
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// ==
        /// </summary>
        /// <param name="ar1"></param>
        /// <param name="ar2"></param>
        /// <returns></returns>
        public static bool operator ==(AxisRange ar1, AxisRange ar2)
        {
            // The casts to object keep these null checks from calling this operator again. Two
            // nulls are equal, and null never equals an instance.
            if ((object)ar1 == null)
            {
                if ((object)ar2 == null)
                    return true;
                else
                    return false;
            }
            else
                return ar1.Equals(ar2);
        }

        /// <summary>
        /// !=
        /// </summary>
        /// <param name="ar1"></param>
        /// <param name="ar2"></param>
        /// <returns></returns>
        public static bool operator !=(AxisRange ar1, AxisRange ar2)
        {
            // Defined through == so the two operators cannot disagree.
            return !(ar1 == ar2);
        }

        /// <summary>
        /// Clone
        /// </summary>
        /// <returns></returns>
        internal AxisRange Clone()
        {
            AxisRange ra = new AxisRange();
            ra.DrawRectangle = this.DrawRectangle;
            ra.IsLastItem = this.IsLastItem;
            ra.LogMaximum = this.LogMaximum;
            ra.LogMinimum = this.LogMinimum;
            // The ticks get a new array, so changing the clone's ticks leaves the source alone. A
            // null array stays null.
            if (this.MajorTicks != null)
            {
                ra.MajorTicks = new double[this.MajorTicks.Length];
                Array.Copy(this.MajorTicks, ra.MajorTicks, this.MajorTicks.Length);
            }
            ra.Maximum = this.Maximum;
            ra.Minimum = this.Minimum;
            ra.ScaleBreakIndex = this.ScaleBreakIndex;
            return ra;
        }
    }
}
