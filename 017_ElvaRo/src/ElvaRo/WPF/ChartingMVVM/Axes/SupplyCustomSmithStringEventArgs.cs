/*
 * Event data for Smith chart labels, with one type for real values and one for imaginary values.
 * Each takes its number in the constructor and exposes it read-only. The matching string property
 * is writable and starts from a jjkxj.mudtt value, so a handler can supply its own text. Both
 * derive from System.EventArgs rather than ChartEventArgs.
 */
using System;

namespace ElvaRo.WPF.ChartingMVVM.Axes
{
	#region SupplyCustomRealStringEventArgs

    /// <summary>
    /// Axis value event arguments class.
    /// </summary>
    [System.ComponentModel.Description("Axis value event arguments class.")]
	public class SupplyCustomRealStringEventArgs : EventArgs
	{
		#region Private fields

		double				m_dRealValue;
		AxisSmithBase		m_axis;
		string				m_strRealValueAsString = jjkxj.mudtt(86352);


		#endregion


		#region Public properties

        [System.ComponentModel.Description("Real value.")]
        public double RealValue
        {
            get { return m_dRealValue; }
        }

		
		[System.ComponentModel.Description("Real value as string.")]
		public string RealValueAsString
		{
			// Returns whatever a handler last assigned, or the initial jjkxj.mudtt text if nothing
			// was set.
			get { return m_strRealValueAsString; }
			set { m_strRealValueAsString = value; }
		}

		#endregion


		#region Constructor

		/// <summary>
		/// Stores value as the read-only RealValue and keeps axis in a private field.
		/// </summary>
		public SupplyCustomRealStringEventArgs( double value, AxisSmithBase axis )
		{
			m_dRealValue = value;
			m_axis       = axis;
		}

		#endregion
	}


	#endregion


    #region SupplyCustomImgStringEventArgs

    /// <summary>
    /// Imaginary value event arguments class.
    /// </summary>
    [System.ComponentModel.Description("Imaginary value event arguments class.")]
    public class SupplyCustomImgStringEventArgs : EventArgs
    {
        #region Private fields

        double				m_dImgValue;
        AxisSmithBase		m_axis;
        string				m_strImgValueAsString = jjkxj.mudtt(86364);


        #endregion


        #region Public properties

        [System.ComponentModel.Description("Imaginary value.")]
        public double ImgValue
        {
            get { return m_dImgValue; }
        }


        [System.ComponentModel.Description("Imaginary value as string.")]
        public string ImgValueAsString
        {
            get { return m_strImgValueAsString; }
            set { m_strImgValueAsString = value; }
        }

        #endregion


        #region Constructor

        /// <summary>
        /// The angle parameter becomes the read-only ImgValue.
        /// </summary>
        public SupplyCustomImgStringEventArgs(double angle, AxisSmithBase axis)
        {
            m_dImgValue = angle;
            m_axis = axis;
        }

        #endregion
    }


    #endregion
}
