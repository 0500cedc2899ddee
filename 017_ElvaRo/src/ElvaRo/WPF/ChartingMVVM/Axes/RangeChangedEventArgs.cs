/*
 * Event data for axis range changes. A shared base carries the proposed minimum and maximum plus a
 * CancelRendering flag, and its subclasses name an AxisBase or an AxisPolarBase. The Smith variant
 * derives directly from ChartEventArgs and carries a new reference value instead of a range.
 */
namespace ElvaRo.WPF.ChartingMVVM.Axes
{
	#region RangeChangedBaseEventArgs

	public abstract class RangeChangedBaseEventArgs : ChartEventArgs
	{
		#region Public fields

        public	bool				CancelRendering;

        public	double				NewMax;

        public	double				NewMin;

		#endregion
		
		
		#region Constructors

		/// <summary>
		/// NewMax and NewMin start as NaN and CancelRendering starts as false until someone assigns
		/// them.
		/// </summary>
		public RangeChangedBaseEventArgs() : base()
		{
			CancelRendering = false;
			NewMax = double.NaN;
			NewMin = double.NaN;
		}

		#endregion Constructors
	}


	#endregion

	#region RangeChangedEventArgs

	public class RangeChangedEventArgs : RangeChangedBaseEventArgs
	{
		#region Public fields

        public	AxisBase			Axis;

		#endregion
		
		
		#region Constructors

		public RangeChangedEventArgs() : base()
		{
			Axis = null;
		}

		#endregion Constructors
	}

	#endregion

	#region RangeChangedPolarEventArgs

	public class RangeChangedPolarEventArgs : RangeChangedBaseEventArgs
	{
		#region Public fields

        public	AxisPolarBase		Axis;

		#endregion Public fields
		
		
		#region Constructors

		public RangeChangedPolarEventArgs() : base()
		{
			Axis = null;
		}

		#endregion
	}

	#endregion

	#region RangeChangedSmithEventArgs

	public class RangeChangedSmithEventArgs : ChartEventArgs
	{
		#region Public fields

        public	AxisSmithBase		Axis;

        public	double				NewReferenceValue;

        public	bool				CancelRendering;

		#endregion

		#region	Private fields

		#endregion
		
		
		#region Constructors

		/// <summary>
		/// Internal, so only code in this assembly creates it. CancelRendering is left at the bool
		/// default, false.
		/// </summary>
		internal RangeChangedSmithEventArgs( AxisSmithBase axis, double value ) : base()
		{
			Axis = axis;
			NewReferenceValue = value;
		}

		#endregion Constructors
	}

	#endregion
}
