namespace ElvaRo.WinForms.Charting.EventMarkers
{
	///<summary>
	/// Provides data for the event causing a marker position rounding i.e. RoundPositionChanged event. Used in Polar and Smith views.
	///</summary>
	///<typeparam name="P">Class inherited from PointRound class.</typeparam>
	///<typeparam name="M">Class inherited from RoundEventMarkerBase class.</typeparam>
	public class RoundPositionChangedEventArgs< P, M > : ChartEventArgs 
		where P : PointRound 
		where M : RoundEventMarkerBase
	{
		///<summary>
		///New position of the event marker.
		///</summary>
		public virtual P NewPosition { get; internal set; }
		///<summary>
		///Event marker owner.
		///</summary>
		public M Marker = null;
		///<summary>
		///Determines if the marker rendering should be canceled.
		///</summary>
		///<remarks>If true, the marker will not be rendered.</remarks>
		public bool CancelRendering = false;
	}

	///<summary>
	/// Contains data for the event causing a polar marker position rounding i.e. RoundPositionChanged event.
	///</summary>
	public class PolarPositionChangedEventArgs : RoundPositionChangedEventArgs< PointPolar, PolarEventMarker >
	{
	}

	///<summary>
	/// Contains data for the event causing a smith marker position rounding i.e. RoundPositionChanged event.
	///</summary>
	public class SmithPositionChangedEventArgs : RoundPositionChangedEventArgs< PointSmith, SmithEventMarker >
	{
		///<summary>
		/// Get the rounded position of the marker.
		///</summary>
		///<remarks>If the NewPosition is not initialized, new position of the marker is extracted from Marker.</remarks>
		public override PointSmith NewPosition
		{
			get
			{
				// A position still in its default state is computed on first read from the
				// marker's previous unity position and written back to the marker's real and
				// imaginary values.
				if ( base.NewPosition.m_bDefaultState )
				{
					// With no marker or no Smith view the position falls back to 0, 0.
					double dReal = 0, dImg = 0;
					if ( Marker != null && Marker.m_smithView != null )
					{
						Marker.m_smithView.CoordToValue( Marker.prevPosUnity.X, Marker.prevPosUnity.Y, out dReal, out dImg, false );
						Marker.m_dReal = dReal;
						Marker.m_dImg = dImg;
					}
					base.NewPosition = new PointSmith( dReal, dImg );
				}
				return base.NewPosition;
			}
		}
	}
}
