/*
 * Smith-chart marker event arguments whose NewPosition getter fills a default-state point from the
 * marker's pixel position.
 */
namespace ElvaRo.WPF.ChartingMVVM.EventMarkers
{

	public class SmithPositionChangedEventArgs : RoundPositionChangedEventArgs<PointSmith, SmithEventMarker>
	{

		public SmithPositionChangedEventArgs()
        {

		}
		public override PointSmith NewPosition
		{
			get
			{
				if (base.NewPosition.m_bDefaultState)
				{
					double real = 0.0;
					double img = 0.0;

					// Without a marker or axis the point becomes 0,0; otherwise the computed
					// values are also stored on the marker.
					if (Marker != null && Marker.m_axisSmith != null)
					{
						Marker.m_axisSmith.CoordToValue(Marker.m_pPos.X, Marker.m_pPos.Y, out real, out img, false);

						Marker.m_dReal = real;
						Marker.m_dImg = img;
					}

					base.NewPosition = new PointSmith(real, img, null);
				}

				return base.NewPosition;
			}

		}
	}
}
