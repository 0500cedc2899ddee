using System;
using System.ComponentModel;

using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// XY boundaries. X min...X max and Y min... Y max.
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[System.ComponentModel.Description("XY boundaries. X min...X max and Y min... Y max.")]
	public class BoundsDoubleXY : ChartNode
	{
		#region BoundsDoubleXY ================ 

		/// <summary>
		/// Values are stored as given. Nothing enforces min &lt;= max on either axis.
		/// </summary>
		internal double m_dXMin; 
		internal double m_dXMax; 
		internal double m_dYMin; 
		internal double m_dYMax;

		#endregion BoundsDoubleXY---------------------------------------

		/// <summary>
		/// Required default constructor.
		/// </summary>
		public BoundsDoubleXY()
		{
		}
		/// <summary>
		/// Constructor for BoundsDoubleXY.
		/// </summary>
		/// <param name="owner">Chart node owner.</param>
		/// <param name="xMin">X min setting.</param>
		/// <param name="xMax">X max setting.</param>
		/// <param name="yMin">Y min setting.</param>
		/// <param name="yMax">Y max setting.</param>
  		public BoundsDoubleXY(IChartNode owner, double xMin, double xMax, double yMin, double yMax)
			: base(owner)
		{
			// The owner is passed to the base. The owner-less constructor below stores the same
			// values unattached.
			m_dXMin = xMin;			
			m_dXMax = xMax;			
			m_dYMin = yMin;			
			m_dYMax = yMax;			
		}

		/// <summary>
		/// Constructor for BoundsDoubleXY.
		/// </summary>
		/// <param name="xMin">X min setting.</param>
		/// <param name="xMax">X max setting.</param>
		/// <param name="yMin">Y min setting.</param>
		/// <param name="yMax">Y max setting.</param>
		public BoundsDoubleXY(double xMin, double xMax, double yMin, double yMax)
		{
			m_dXMin = xMin;			
			m_dXMax = xMax;			
			m_dYMin = yMin;			
			m_dYMax = yMax;			
		}

		/// <summary>
		/// The Dispose(bool disposing) executes in two distinct scenarios.
		/// If disposing equals true, the method has been called directly
		/// or indirectly by a user's code. Managed and unmanaged resources
		/// can be disposed.
		/// If disposing equals false, the method has been called by the 
		/// runtime from inside the finalizer and you should not reference 
		/// other objects. Only unmanaged resources can be disposed.
		/// </summary>
		/// <param name="disposing">Disposing results.</param>
        protected override void Dispose(bool disposing) 
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// Method: Used to change all the values of this boundsDouble at once.
		/// </summary>
		/// <param name="xMin">X minimum value.</param>
		/// <param name="xMax">X maximum value.</param>
		/// <param name="yMin">Y minimum value.</param>
		/// <param name="yMax">Y maximum value.</param>
		public void SetValues(double xMin, double xMax, double yMin, double yMax)
		{
			// Here the argument order matches the constructors: xMin, xMax, yMin, yMax.
			m_dXMin = xMin;
			m_dXMax = xMax;
			m_dYMin = yMin;
			m_dYMax = yMax;
            // Changed is raised once for all four values, where four property sets would raise it
            // four times.
            ExecPropertyChanged(this, this, 0, "");
		}

		
		public override string ToString()
		{
			return "";
		}

		#region BoundsDoubleXY properties ---------------------------------------

		/// <summary>
		/// Property: The x minimum value of this boundsDouble.
		/// </summary>
		[System.ComponentModel.Description("X minimum value")]
		public double XMin
		{
			get
			{
				return m_dXMin;
			}

			set
			{
				// Each single setter raises Changed, so setting several bounds this way notifies
				// once per value.
				m_dXMin = value;	
                ExecPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Property: The x maximum value of this boundsDouble.
		/// </summary>
		[System.ComponentModel.Description("X maximum value")]
		public double XMax
		{
			get
			{
				return m_dXMax;
			}

			set
			{
				m_dXMax = value;	
                ExecPropertyChanged(this, this, 0, "");
			}
		}
		
		/// <summary>
		/// Property: The y minimum value of this boundsDouble.
		/// </summary>
		[System.ComponentModel.Description("Y minimum value")]
		public double YMin
		{
			get
			{
				return m_dYMin;
			}

			set
			{
				m_dYMin = value;	
                ExecPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Property: The y maximum value of this boundsDouble.
		/// </summary>
		[System.ComponentModel.Description("Y maximum value")]
		public double YMax
		{
			get
			{
				return m_dYMax;
			}

			set
			{
				m_dYMax = value;	
                ExecPropertyChanged(this, this, 0, "");
			}
		}

		#endregion BoundsDoubleXY properties ----------------------------------------
	}
}
