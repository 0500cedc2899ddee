using System;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.BindableCharting
{
    internal class AxisRange
    {
        /// <summary>
        /// Minimum of range
        /// </summary>
        public double Minimum;
        /// <summary>
        /// Maximum of range
        /// </summary>
        public double Maximum;
        public double LogMinimum, LogMaximum;
        /// <summary>
        /// Index of the scale break this range represents. -1 if the range is not a scale break.
        /// </summary>
        public int ScaleBreakIndex;
        /// <summary>
        /// Drawing rectangle of this zoom range
        /// </summary>
        [NonSerialized]
        public RectangleRD DrawRectangle;
        /// <summary>
        /// Is this last visible item in page? (item added when no more items fit in page)
        /// </summary>
        public bool IsLastItem;
        /// <summary>
        /// Can be null
        /// </summary>
        public double[] MajorTicks;

        /// <summary>
        /// -1 marks a range that is not a scale break.
        /// </summary>
        public AxisRange()
        {
            this.ScaleBreakIndex = -1;
        }

        public override string ToString()
        {
            return this.Minimum.ToString() + " - " + this.Maximum.ToString();
        }

        /// <summary>
        /// Checks if this AxisRange is equal to another AxisRange (based on drawing rectangle and last item flag).
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            // For the same instance this returns true without comparing fields.
            if (base.Equals(obj))
                return true;

            // Two distinct instances are equal when DrawRectangle and IsLastItem match. Minimum,
            // Maximum, log bounds, ticks and ScaleBreakIndex are not compared.
            AxisRange axisRange = obj as AxisRange;
            return (axisRange != null &&
                axisRange.DrawRectangle == this.DrawRectangle &&
                axisRange.IsLastItem == this.IsLastItem);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Two nulls are equal, and null never equals a non-null range. The casts to object keep
        /// the null checks from calling this operator again.
        /// </summary>
        public static bool operator ==(AxisRange ar1, AxisRange ar2)
        {
            bool required = true;
            if ((object)ar1 == null)
            {
                if ((object)ar2 == null)
                    return true;
                else
                    return false;
            }
            required = ar1.Equals(ar2);
            return required;
        }
        /// <summary>
        /// Always the negation of ==, with the same null rules.
        /// </summary>
        public static bool operator !=(AxisRange ar1, AxisRange ar2)
        {
            bool required = false;
            if ((object)ar1 == null)
            {
                if ((object)ar2 == null)
                    return false;
                else
                    return true;
            }
            required = ar1.Equals(ar2);
            return !required;
        }

        /// <summary>
        /// Copies every field. MajorTicks gets its own array, so editing the copy's ticks leaves
        /// this range unchanged. A null MajorTicks stays null.
        /// </summary>
        internal AxisRange Clone()
        {
            AxisRange ar = new AxisRange();
            ar.DrawRectangle = this.DrawRectangle;
            ar.IsLastItem = this.IsLastItem;
            ar.LogMaximum = this.LogMaximum;
            ar.LogMinimum = this.LogMinimum;
            if (this.MajorTicks != null)
            {
                ar.MajorTicks = new double[this.MajorTicks.Length];
                Array.Copy(this.MajorTicks, ar.MajorTicks, this.MajorTicks.Length);
            }
            ar.Maximum = this.Maximum;
            ar.Minimum = this.Minimum;
            ar.ScaleBreakIndex = this.ScaleBreakIndex;
            return ar;
        }
    }
}
