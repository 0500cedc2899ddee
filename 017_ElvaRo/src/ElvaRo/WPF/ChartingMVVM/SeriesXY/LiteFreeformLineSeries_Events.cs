namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
	using ElvaRo.RenderingDefinitions;
	using ElvaRo.WPF.ChartingMVVM.Axes;
	using ElvaRo.WPF.ChartingMVVM.DataCursor;
	using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
	using System.Windows;

	public partial class LiteFreeformLineSeries : IDataCursor<PointDouble2D>
	{
		#region --- Property changed handlers ----------------------------------------------------

		/// <summary>Handles changes of the Points property.</summary>
		internal static void OnPointsPropertyChanged(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			LiteFreeformLineSeries ser = (LiteFreeformLineSeries)sender;
			double[][,] dataArray = (double[][,])e.NewValue;
			// Reference equality stops re-entry when UpdatePointsProperty pushes the current block
			// array back through SetCurrentValue.
			if (ser.m_dataBlocks == dataArray)
				return; // Check is needed to avoid loop when Points wrapper have assigned value (so Points wrapper setter didn't invoke)

			// Replaces all blocks, so no OldDataDropped for old data, but runtime add points supported
			ser.SetDataBlocks(dataArray, false);
			if (dataArray != null)
			{
				// X range is taken from the first point of the first block and the last point of
				// the last block, which matches the real range only when X grows monotonically. An
				// empty array or an empty first or last block throws here.
				ser.m_statData.XMin = dataArray[0][0, 0];
				ser.m_statData.XMax = dataArray[dataArray.Length - 1][dataArray[dataArray.Length - 1].GetLength(0) - 1, 0];
			}
			// SetCurrentValue keeps any binding on PointCount alive, unlike SetValue.
			ser.SetCurrentValue(LiteFreeformLineSeries.PointCountProperty, ser.m_iPointCount);
			ser.InvalidateSeries(32u, null);
		}

		/// <summary>Handles changes of the PointCountLimit property.</summary>
		internal static void OnPointCountLimitPropertyChanged(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			LiteFreeformLineSeries ser = (LiteFreeformLineSeries)sender;
			int newValue = (int)e.NewValue;
			// Skips work when the property is set back to the mirrored value, including the
			// default on first assignment.
			if (ser.m_iPointCountLimit == newValue)
				return;

			ser.m_iPointCountLimit = newValue;
			// A new limit is applied at once only while limiting is on; otherwise it waits for the
			// next AddPoints or for enabling.
			if (ser.m_bPointCountLimitEnabled)
			{
				ser.PreserveMaxPointCount();
			}
		}

		/// <summary>Handles changes of the PointCountLimitEnabled property.</summary>
		internal static void OnPointCountLimitEnabledPropertyChanged(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			LiteFreeformLineSeries ser = (LiteFreeformLineSeries)sender;
			bool newValue = (bool)e.NewValue;
			if (ser.m_bPointCountLimitEnabled == newValue)
				return;

			// Turning the limiter on trims existing data right away; turning it off never restores
			// dropped blocks.
			ser.m_bPointCountLimitEnabled = newValue;
			if (ser.m_bPointCountLimitEnabled)
			{
				ser.PreserveMaxPointCount();
			}
		}


		/// <summary>Handles changes of the LimitYToStackSegment property.</summary>
		internal static void OnLimitYToStackSegmentPropertyChanged(System.Windows.DependencyObject sender, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			LiteFreeformLineSeries ser = sender as LiteFreeformLineSeries;
			LimitYToSegment newValue = (LimitYToSegment)e.NewValue;
			// Equal values skip the redraw.
			if (newValue == ser.m_eLimitYToSegment) return;
			ser.m_eLimitYToSegment = newValue;
			ser.InvalidateSeries(0u, null);
		}

		#endregion
	}
}
