/*
 * Event data for round axes. AngleChangedEventArgs names an axis and an angle.
 * SupplyCustomAngleStringEventArgs carries an angle, its text form and a label angle. Numeric
 * fields start as NaN.
 */
namespace ElvaRo.WPF.ChartingMVVM.Axes
{
    #region AngleChangedEventArgs

    /// <summary>
    /// Axis angle changed event arguments class.
    /// </summary>
    public sealed class AngleChangedEventArgs : ChartEventArgs
    {
        #region Public Properties

        public AxisRoundBase Axis;

        /// <summary>
        /// Starts as NaN, while Axis starts null.
        /// </summary>
        public double Angle = double.NaN;


        #endregion


        #region Constructor

        public AngleChangedEventArgs()
            : base()
        {
        }

        #endregion
    }


    #endregion


    /// <summary>
    /// Polar chart, angle value event arguments class.
    /// </summary>
    public class SupplyCustomAngleStringEventArgs : ChartEventArgs
    {
        #region Public properties

        public double Angle;

        public string AngleAsString;

        public double LabelAngle;

        #endregion


        #region Constructor

        public SupplyCustomAngleStringEventArgs()
            : base()
        {
            Angle = double.NaN;
            // The text starts from jjkxj.mudtt(86360). Being a public field, a handler can replace
            // it.
            AngleAsString = jjkxj.mudtt(86360);
            LabelAngle = double.NaN;
        }

        #endregion
    }
}
