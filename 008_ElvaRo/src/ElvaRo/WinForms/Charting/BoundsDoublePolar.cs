using System;
using System.ComponentModel;

using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Polar boundaries. Angle min...angle max and radius min... radius max.
	/// </summary>
	[Serializable()]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[System.ComponentModel.Description("Polar boundaries. Angle min...angle max and radius min... radius max.")]
	public class BoundsDoublePolar : ChartNode
	{
		#region BoundsDoublePolar ================ 

		/// <summary>
		/// The UI fields keep angles in degrees as given, and the plain fields hold radians for
		/// drawing. Every setter updates both together.
		/// </summary>
		internal double m_dAngleMinUI;
		internal double m_dAngleMin;
		
		internal double m_dAngleMaxUI;
		internal double m_dAngleMax;
		
		internal double m_dRadiusMin;
		internal double m_dRadiusMax;

		#endregion BoundsDoublePolar ---------------------------------------

		/// <summary>
		/// Required default constructor.
		/// </summary>
		public BoundsDoublePolar()
		{
		}
		/// <summary>
        /// Constructor for BoundsDoublePolar.
		/// </summary>
		/// <param name="owner">Chart node owner.</param>
		/// <param name="angleMin">Angle min setting in angles.</param>
		/// <param name="angleMax">Angle max setting in angles.</param>
		/// <param name="radiusMin">Radius min setting.</param>
		/// <param name="radiusMax">Radius max setting.</param>
  		public BoundsDoublePolar(IChartNode owner, double angleMin, double angleMax, double radiusMin, double radiusMax)
			: base(owner)
		{
			// For example, 90 degrees is stored as about 1.5708 radians beside the 90 kept for
			// display.
			m_dAngleMin = MathRoutines.DegreesAsRadians(angleMin);
			m_dAngleMinUI = angleMin;

			m_dAngleMaxUI = angleMax;
			m_dAngleMax = MathRoutines.DegreesAsRadians(angleMax);

			m_dRadiusMin = radiusMin;			
			m_dRadiusMax = radiusMax;			
		}

		/// <summary>
		/// Constructor for BoundsDoublePolar.
		/// </summary>
		/// <param name="angleMin">Angle min setting in angles.</param>
		/// <param name="angleMax">Angle max setting in angles.</param>
		/// <param name="radiusMin">Radius min setting.</param>
		/// <param name="radiusMax">Radius max setting.</param>
		public BoundsDoublePolar(double angleMin, double angleMax, double radiusMin, double radiusMax)
		{
			// This constructor has no owner, so it does the same conversion without being attached
			// to a chart node.
			m_dAngleMin = MathRoutines.DegreesAsRadians(angleMin);
			m_dAngleMax = MathRoutines.DegreesAsRadians(angleMax);
			m_dAngleMinUI = angleMin;
			m_dAngleMaxUI = angleMax;
			m_dRadiusMin = radiusMin;
			m_dRadiusMax = radiusMax;			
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
		/// Method: Used to change all the values of this bounds double object at once.
		/// </summary>
		/// <param name="aMin">Angle minimum value (east to counter clockwise).</param>
		/// <param name="rMin">Radius minimum value.</param>
		/// <param name="aMax">Angle maximum value (east to counter clockwise).</param>
		/// <param name="rMax">Radius maximum value.</param>
		public void SetValues(double aMin, double rMin, double aMax, double rMax)
		{
			// The argument order here is aMin, rMin, aMax, rMax, which differs from the
			// constructors' aMin, aMax, rMin, rMax.
			m_dAngleMinUI = aMin;
			m_dAngleMaxUI = aMax;
			m_dAngleMin = MathRoutines.DegreesAsRadians(aMin);
			m_dRadiusMin = rMin;
			m_dAngleMax = MathRoutines.DegreesAsRadians(aMax);
			m_dRadiusMax = rMax;
            // Changed is raised once for all four values, not once per value.
            ExecPropertyChanged(this, this, 0, "");
		}
		
		public override string ToString()
		{
			return "";
		}

		#region BoundsDoublePolar properties ---------------------------------------
		
		/// <summary>
		/// Property: The angle minimum value (east to counter clockwise).
		/// </summary>
		[System.ComponentModel.Description("Angle minimum value")]
		public double AngleMin
		{
			get
			{
				return m_dAngleMinUI;
			}

			set
			{
				// Both the degree and radian fields must change together, or display and drawing
				// would disagree.
				m_dAngleMinUI = value;
				m_dAngleMin = MathRoutines.DegreesAsRadians(value);
                ExecPropertyChanged(this, this, 0, "");
			}
		}
		
		/// <summary>
		/// Property: The angle maximum value (east to counter clockwise).
		/// </summary>
		[System.ComponentModel.Description("Angle maximum value")]
		public double AngleMax
		{
			get
			{
				return m_dAngleMaxUI;
			}

			set
			{
				m_dAngleMaxUI = value;
				m_dAngleMax = MathRoutines.DegreesAsRadians(value);
                ExecPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Property: The radius minimum value (inner radius).
		/// </summary>
		[System.ComponentModel.Description("Radius minimum value")]
		public double RadiusMin
		{
			get
			{
				return m_dRadiusMin;
			}

			set
			{
				// Radius values are stored as given. No check keeps RadiusMin below RadiusMax.
				m_dRadiusMin = value;
                ExecPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Property: The radius maximum value.
		/// </summary>
		[System.ComponentModel.Description("Radius maximum value")]
		public double RadiusMax
		{
			get
			{
				return m_dRadiusMax;
			}

			set
			{
				m_dRadiusMax = value;
                ExecPropertyChanged(this, this, 0, "");
			}
		}
		#endregion BoundsDoublePolar properties ---------------------------------------
	}
}
