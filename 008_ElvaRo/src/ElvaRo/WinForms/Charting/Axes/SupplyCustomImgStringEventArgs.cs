using System;

namespace ElvaRo.WinForms.Charting.Axes
{
	/// <summary>
	/// Imaginary value event arguments class.
	/// </summary>
	[System.ComponentModel.Description("Imaginary value event arguments class.")]
    public class SupplyCustomImgStringEventArgs : System.EventArgs
    {
        #region Fields

        // ***** Fields

        private double m_dImgValue;
        private AxisSmithBase m_axis;

        // ***** ImgValue

        /// <summary>
        /// Value
        /// </summary>
		[System.ComponentModel.Description("Imaginary value.")]
		public double ImgValue
        {
            get { return m_dImgValue; }
        }

        // ***** ImgValueAsString

        private string m_strImgValueAsString = "";
		/// <summary>
		/// Only the text can be set. ImgValue is fixed at construction, so a receiver can change
		/// the label but not the value.
		/// </summary>
		[System.ComponentModel.Description("Imaginary value as string.")]
		public string ImgValueAsString
        {
            get { return m_strImgValueAsString; }
            set { m_strImgValueAsString = value; }
        }

        #endregion Fields

        #region Constructor

        //! initializes the event "argument"
        public SupplyCustomImgStringEventArgs(double angle, AxisSmithBase axis)
        {
            // The parameter named angle is stored as the imaginary value that ImgValue returns.
            m_dImgValue = angle;
            m_axis = axis;
        }

        #endregion Constructor
    }
}
