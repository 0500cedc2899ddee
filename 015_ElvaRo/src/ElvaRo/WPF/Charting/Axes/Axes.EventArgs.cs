using System;
using System.Windows;

namespace ElvaRo.WPF.Charting.Axes
{
    /// <summary>
    /// The EventArgs of the AngleChanged event
    /// </summary>
    public sealed class AngleChangedEventArgs : ChartEventArgs
    {
        /// <summary>
        /// The angle axis triggering the event
        /// </summary>
        public AxisRoundBase Axis;
        /// <summary>
        /// The new angle value after the event has been triggered
        /// </summary>
        public double Angle = double.NaN;
        /// <summary>
        /// Angle stays NaN until the axis sets the new value.
        /// </summary>
        public AngleChangedEventArgs()
        {
        }
    }

    /// <summary>
    /// EventArgs of FormatValueLabel events
    /// </summary>
    public class FormatValueLabelEventArgs : ChartEventArgs
    {
        public AxisBase Axis;
        public double Value;
        public FormatValueLabelEventArgs()
        {
            Axis = null;
            // NaN marks that no value was given, since zero is a valid label value.
            Value = Double.NaN;
        }
    }

    /// <summary>
    /// The base class of range changed event arguments
    /// </summary>
    public abstract class RangeChangedBaseEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Starts false. A listener sets it to true to cancel the redraw that follows the range
        /// change.
        /// </summary>
        public bool CancelRendering;
        public double NewMax;
        public double NewMin;

        public RangeChangedBaseEventArgs()
        {
            CancelRendering = false;
            // Both bounds start as NaN, so a listener can tell a bound that was never set from a
            // real value, including zero.
            NewMax = double.NaN;
            NewMin = double.NaN;
        }
    }

    /// <summary>
    /// EventArgs of RangeChanged event
    /// </summary>
    public class RangeChangedEventArgs : RangeChangedBaseEventArgs
    {
        public AxisBase Axis;
        public RangeChangedEventArgs()
        {
            Axis = null;
        }
    }

    /// <summary>
    /// EventArgs of RangeChanged event for polar axes
    /// </summary>
    public class RangeChangedPolarEventArgs : RangeChangedBaseEventArgs
    {
        public AxisPolarBase Axis;
        public RangeChangedPolarEventArgs()
        {
            Axis = null;
        }
    }

    /// <summary>
    /// The EventArgs of the NewRefValue event
    /// </summary>
    public class RangeChangedSmithEventArgs : ChartEventArgs
    {
        /// <summary>
        /// Starts false, so the redraw after a reference-value change goes ahead unless a listener
        /// sets this to true.
        /// </summary>
        public bool CancelRendering = false;
        public AxisSmithBase Axis;
        public double NewReferenceValue;

        /// <summary>
        /// Internal, so only the axis code raises this event, passing the axis and its new
        /// reference value together.
        /// </summary>
        internal RangeChangedSmithEventArgs(AxisSmithBase axis, double newRefValue)
        {
            Axis = axis;
            NewReferenceValue = newRefValue;
        }
    }
}
