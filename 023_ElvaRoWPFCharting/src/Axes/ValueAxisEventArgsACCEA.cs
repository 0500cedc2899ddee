namespace ElvaRo.WPF.Charting.Axes
{
    using System;
    using System.Windows;
    using Views;

    /// <summary>
    /// Format value event arguments class.
    /// </summary>
    public class FormatValueLabelEventArgs : ChartEventArgs
    {
        #region fields
        /// <summary>
        /// Axis for which custom label is being formatted.
        /// </summary>
        public AxisBase Axis;

        /// <summary>
        /// Axis vlaue for which custom label is being formatted.
        /// </summary>
        public double Value;
        #endregion
        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public FormatValueLabelEventArgs()
            : base()
        {
            // Null axis and NaN value stand for "not yet set" until the event is raised with real
            // data.
            this.Axis = null;
            this.Value = double.NaN;
        }
        #endregion
    }

    /// <summary>
    /// Range changed base event arguments class.
    /// </summary>
    public abstract class RangeChangedBaseEventArgs : ChartEventArgs
    {
        #region fields
        /// <summary>
        /// Cancel rendering.
        /// </summary>
        public bool CancelRendering;

        /// <summary>
        /// New maximum.
        /// </summary>
        public double NewMax;

        /// <summary>
        /// New minimum.
        /// </summary>
        public double NewMin;
        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public RangeChangedBaseEventArgs()
            : base()
        {
            // Handlers may set CancelRendering to true; NaN limits mean no new range has been
            // supplied.
            this.CancelRendering = false;
            this.NewMax = double.NaN;
            this.NewMin = double.NaN;
        }
        #endregion
    }

    /// <summary>
    /// Range changed event arguments class.
    /// </summary>
    public class RangeChangedEventArgs : RangeChangedBaseEventArgs
    {
        #region fields
        /// <summary>
        /// Axis.
        /// </summary>
        public AxisBase Axis;
        #endregion
        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public RangeChangedEventArgs()
            : base()
        {
            this.Axis = null;
        }
        #endregion
    }


    /// <summary>
    /// Range changed angular or amplitude axis event arguments class.
    /// </summary>
    public class RangeChangedPolarEventArgs : RangeChangedBaseEventArgs
    {

        #region fields
        /// <summary>
        /// Axis.
        /// </summary>
        public AxisPolarBase Axis;
        #endregion
        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public RangeChangedPolarEventArgs()
            : base()
        {
            this.Axis = null;
        }

        #endregion
    }

    /// <summary>
    /// Range changed smith axis event arguments class. Added in V2.6
    /// </summary>
    public class RangeChangedSmithEventArgs : ChartEventArgs
    {
        #region fields
        /// <summary>
        /// Cancel rendering flag.
        /// </summary>
        public bool CancelRendering;

        /// <summary>
        /// Axis.
        /// </summary>
        public AxisSmithBase Axis;

        /// <summary>
        /// New value.
        /// </summary>
        public double NewReferenceValue;

        /// <summary>
        /// Internal constructor, so only the library creates these arguments.
        /// </summary>
        internal RangeChangedSmithEventArgs(
            AxisSmithBase axis,
            double newValue)
            : base()
        {
            this.Axis = axis;
            this.NewReferenceValue = newValue;
        }
        #endregion
    }
}
