using System;

namespace ElvaRo.WinForms.Charting.Axes
{
	/// <summary>
	/// Axis value event arguments class.
	/// </summary>
	[System.ComponentModel.Description("Axis value event arguments class.")]
	public class SupplyCustomRealStringEventArgs : System.EventArgs
    {
        #region Fields

        // ***** Fields

        private double m_dRealValue;
        private AxisSmithBase m_axis;

        // ***** RealValue

        /// <summary>
        /// Value
        /// </summary>
		[System.ComponentModel.Description("Real value.")]
		public double RealValue
        {
            get { return m_dRealValue; }
        }

        // ***** RealValueAsString

        private string m_strRealValueAsString = "";
		/// <summary>
		/// Only the text can be set. RealValue is fixed at construction, so a receiver can change
		/// the label but not the value.
		/// </summary>
		[System.ComponentModel.Description("Real value as string.")]
		public string RealValueAsString
        {
            get { return m_strRealValueAsString; }
            set { m_strRealValueAsString = value; }
        }

        #endregion Fields

        #region Constructor

        //! initializes the event "argument"
        public SupplyCustomRealStringEventArgs(double value, AxisSmithBase axis)
        {
            // The value is stored once and exposed read-only through RealValue. The text starts as
            // an empty string.
            m_dRealValue = value;
            m_axis = axis;
        }

        #endregion Constructor
    }
}
