namespace ElvaRo.WPF.Charting.Axes
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using Views;

    /// <summary>
    /// Supply custom amplitude string event arguments class.
    /// </summary>
    public class SupplyCustomAmplitudeStringEventArgs : ChartEventArgs
    {
        #region fields

        /// <summary>
        /// Amplitude value.
        /// </summary>
        public double Value;

        /// <summary>
        /// Amplitude as string.
        /// </summary>
        public string ValueAsString;
        #endregion
        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SupplyCustomAmplitudeStringEventArgs()
            : base()
        {
            // NaN and "Auto" are the defaults until the event fills in a value or a handler
            // supplies custom text.
            this.Value = double.NaN;
            this.ValueAsString = "Auto";
        }
        #endregion
    }

    /// <summary>
    /// Angle event arguments class.
    /// </summary>
    public class SupplyCustomAngleStringEventArgs : ChartEventArgs
    {
        #region fields

        /// <summary>
        /// Angle.
        /// </summary>
        public double Angle;

        /// <summary>
        /// Angle as string.
        /// </summary>
        public string AngleAsString;

        /// <summary>
        /// Angle in labels (has meaning in primary axis only).
        /// </summary>
        public double LabelAngle;
        #endregion
        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public SupplyCustomAngleStringEventArgs()
            : base()
        {
            // NaN marks angles not yet supplied; "Auto" is the default text until a handler
            // replaces it.
            this.Angle = double.NaN;
            this.AngleAsString = "Auto";
            this.LabelAngle = double.NaN;
        }

        #endregion
    }
    /// <summary>
    /// Imaginary value event arguments class.
    /// </summary>
    [DescriptionAttribute("Imaginary value event arguments class.")]
    public class SupplyCustomImgStringEventArgs : EventArgs
    {
        #region fields
        
        /// <summary>
        /// Read-only for handlers: only the constructor sets it, and only the string property has a
        /// setter.
        /// </summary>
        private double imgValue;

        private AxisSmithBase axis;
        #endregion
        #region properties

        /// <summary>
        /// Imaginary value.
        /// </summary>
        [DescriptionAttribute("Imaginary value.")]
        public double ImgValue
        {
            get
            {
                return this.imgValue;
            }
        }

        /// <summary>
        /// Imaginary value as string.
        /// </summary>
        [DescriptionAttribute("Imaginary value as string.")]
        public string ImgValueAsString
        {
            get
            {
                // Starts as "Auto"; a handler replaces it to supply custom imaginary-value text.
                return this.imgValueAsString;
            }
            set
            {
                this.imgValueAsString = value;
            }
        }

        private string imgValueAsString = "Auto";
        #endregion
        #region constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="angle">Angle.</param>
        /// <param name="axis">Axis.</param>
        public SupplyCustomImgStringEventArgs(double angle, AxisSmithBase axis)
        {
            // The constructor parameter named angle is stored as the imaginary value.
            this.imgValue = angle;
            this.axis = axis;
        }

        #endregion
    }

    /// <summary>
    /// Axis value event arguments class.
    /// </summary>
    [DescriptionAttribute("Axis value event arguments class.")]
    public class SupplyCustomRealStringEventArgs : EventArgs
    {

        #region fields

        private double realValue;
        /// <summary>
        /// Defaults to "Auto" until a handler sets RealValueAsString.
        /// </summary>
        private string realValueAsString = "Auto";
        private AxisSmithBase axis;
        #endregion

        #region properties

        /// <summary>
        /// Real value.
        /// </summary>
        [DescriptionAttribute("Real value.")]
        public double RealValue
        {
            get
            {
                return this.realValue;
            }
        }

        /// <summary>
        /// Real value as string.
        /// </summary>
        [DescriptionAttribute("Real value as string.")]
        public string RealValueAsString
        {
            get
            {
                return this.realValueAsString;
            }
            set
            {
                this.realValueAsString = value;
            }
        }
        #endregion

        #region constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="axis">Axis.</param>
        public SupplyCustomRealStringEventArgs(double value, AxisSmithBase axis)
        {
            // Value and axis are fixed at construction; handlers may change only the string.
            this.realValue = value;
            this.axis = axis;
        }

        #endregion
    }
}
