using System;
using System.Drawing;
using System.ComponentModel;
using ElvaRo.WinForms.Charting.Views.ViewSmith;

namespace ElvaRo.WinForms.Charting.SeriesSmith
{
	/// <summary>
	/// Point line series for smith chart.
	/// </summary>
	[Serializable]
	[Description("Point line series for smith chart.")]
    
    public class PointLineSeriesSmith : SeriesBaseSmith
	{
		#region Constructor

		/// <summary>
		/// Initializes LineSeries class instance.
		/// </summary>
		public PointLineSeriesSmith() 
			: base ()
		{
			// Construct creates the line, point and title styles; drawing skips the series while
			// any of them is null, so both constructors must call it.
			Construct();
		}

		/// <summary>
		/// Initializes LineSeries class instance.
		/// </summary>
		/// <param name="owner">Owner view instance.</param>
		/// <param name="axisSmith">Smith axis which will be assigned to line series.</param>
		public PointLineSeriesSmith(ViewSmith owner, Axes.AxisSmith axisSmith)
			: base(owner, axisSmith)
		{
			Construct();
		}

		#endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion

        #region Methods


        public override string ToString()
		{
			// Returns an empty string rather than the type name, so property grids and lists show
			// no text for this series.
			return "";
		}


		#endregion		


	}
}
