using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.Trader.Routines;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Trader;

namespace ElvaRo.WPF.Trader.TechnicalIndicators
{
	/// <summary>
	/// Standard Deviation calculates the deviation between an average and each price within a specific time period.
	/// Helpful in measuring and describing the volatility of each market.
	/// </summary>
	public class StandardDeviation : SegmentIndicator
	{
		#region fields
		//Generics
		internal PointLineSeries pls_StandardDev;
		internal AxisX axisX;
		internal ValueLabelLine stackedValueLabel;
		internal int firstSourceValueIndex;
		private const MovingAverageType INDICATOR_TYPE = MovingAverageType.None;
		private const string STANDARD_DEV_STRING = "Standard Dev.";
		#endregion

		#region constructors
		/// <summary>
		/// Class constructor.
		/// </summary>
		public StandardDeviation()
			: base( null, null )
		{
			Title = "Standard Deviation";
			LineColor = Definitions.AppearanceSettings.IndicatorPale;
		}
		#endregion

		#region initialization
		/// <summary>
		/// axisX and the segment Y axis must exist before this runs, so it is only called from
		/// AddedToChart after the base has attached the chart.
		/// </summary>
		private void InitializeSeries()
		{
			pls_StandardDev = new PointLineSeries( OwnerView, axisX, yAxisSeg );
			pls_StandardDev.LineStyle.Width = LineWidth;
			pls_StandardDev.Title.Text = Title;
			pls_StandardDev.Tag = this;
			OwnerView.PointLineSeries.Add( pls_StandardDev );
			pls_StandardDev.LimitYToStackSegment = LimitYToStackSegment;
			ChartRoutines.UpdateLineAndPointStyle( pls_StandardDev, LineWidth, LineColor );
			// The segment's Y range starts at a fixed 0 to 100.
			yAxisSeg.SetRange( 0, 100 );
			yAxisSeg.Title.Text = Title;
			stackedValueLabel = new ValueLabelLine( OwnerChart, axisX, yAxisSeg );
			stackedValueLabel.SetValueLabelStyle( LineColor );
			stackedValueLabel.SetHidden( LimitYToStackSegment );
			OwnerChart.volumeGridLines.Add( stackedValueLabel );
			IsInitialized = true;
		}
		#endregion

		#region methods
		/// <summary>
		/// The base call must come first because it sets parentChart, which supplies the X axis
		/// used by the series.
		/// </summary>
		internal override void CompleteWithChart( TradingChart tc )
		{
			base.CompleteWithChart( tc );
			axisX = OwnerChart.xAxisMain;
			InitializeSeries();
		}
		/// <summary>
		/// The series is removed from the chart before it is disposed, and the base teardown runs
		/// last.
		/// </summary>
		internal override void OnRemove()
		{
			OwnerView.PointLineSeries.Remove( pls_StandardDev );
			pls_StandardDev.Dispose();
			stackedValueLabel.Close();

			base.OnRemove();
		}
		internal override string GetSeriesTitle( SeriesBaseXY series )
		{
			return Title;
		}
		/// <summary>
		/// Tells the chart how many leading OHLC points have no value in this indicator.
		/// </summary>
		internal override int GetFirstPointIndex( SeriesBaseXY series = null )
		{
			return firstSourceValueIndex;
		}
		/// <summary>
		/// Returns values of all indicator points.
		/// </summary>
		/// <returns>Values of all indicator points.</returns>
		public override double[][] GetIndicatorValues()
		{
			return new double[][] {
				pls_StandardDev.GetYValues(),
			};
		}
		internal double[] CalculateData( double[] closeData, int periodCount )
		{
			// The length is taken from the argument before any substitution below, so the offset
			// is measured against the caller's data even when the input is replaced by another
			// indicator's output or another OHLC field.
			int oldValuesSize = closeData.Length;

			indicatorOffset = 0;
			// An attached source indicator takes priority over the OHLC field choice. When neither
			// is set, the caller's array is used unchanged.
			if ( _source != null )
			{
				double[][] sourceValues = _source.GetIndicatorValues();
				// An out-of-range variable index falls back to the source's first output array
				// rather than throwing. The corrected index is kept for later calls.
				if ( _seriesIndex < 0 || _seriesIndex + 1 > sourceValues.Length )
				{
					_seriesIndex = 0;
				}
				closeData = sourceValues[_seriesIndex];
				// The source's own leading skip is carried over, so this line stays aligned in
				// time with the source it was computed from.
				indicatorOffset = _source.indicatorOffset;
			}
			else if ( _ohlcField.HasValue )
			{
				OhlcData[] ohlclist = OwnerChart.GetCurrentData();
				switch ( _ohlcField.Value )
				{
					case OhlcField.Open:
						closeData = OhlcDataRoutines.GetOpenValuesFromOhlcData( ohlclist );
						break;
					case OhlcField.High:
						closeData = OhlcDataRoutines.GetHighValuesFromOhlcData( ohlclist );
						break;
					case OhlcField.Low:
						closeData = OhlcDataRoutines.GetLowValuesFromOhlcData( ohlclist );
						break;
					case OhlcField.Close:
						closeData = OhlcDataRoutines.GetCloseValuesFromOhlcData( ohlclist );
						break;
					case OhlcField.Volume:
						closeData = OhlcDataRoutines.GetVolumeValuesFromOhlcData( ohlclist );
						break;
					case OhlcField.OpenInterest:
						closeData = OhlcDataRoutines.GetOpenInterestValuesFromOhlcData( ohlclist );
						break;
				}
			}
			// The fixed INDICATOR_TYPE constant is passed here, not the MovingAverageType
			// property.
			double[] newValues = TechnicalAnalysisRoutines.CalculateStandardDeviation( closeData, periodCount, INDICATOR_TYPE );
			if ( newValues != null )
			{
				// This is the number of leading input points that have no output value. For
				// example, 100 input values and 81 results give 19, so the first result is drawn
				// under the 20th bar.
				firstSourceValueIndex = oldValuesSize - newValues.Length;
			}
			else
			{
				// A null result means no points were produced, so no offset applies.
				firstSourceValueIndex = 0;
			}
			return newValues;
		}
		/// <summary>
		/// Each X value is taken the period offset plus any skip inherited from a source
		/// indicator on. xValues must hold those plus as many entries as yValues.
		/// </summary>
		internal void SetCalculatedStandardDeviation( double[] xValues, double[] yValues )
		{
			pls_StandardDev.Clear();
			if ( xValues != null && yValues != null )
			{
				double[] sdValuesXTime = new double[yValues.Length];
				for ( int i = 0 ; i < yValues.Length ; i++ )
				{
					// For example, with i = 0, an offset of 19 and 5 skipped points, the point is
					// drawn at xValues[24].
					sdValuesXTime[i] = xValues[i + firstSourceValueIndex + indicatorOffset];
				}
				pls_StandardDev.AddPoints( sdValuesXTime, yValues, false );
				// The label shows the most recent value. The array is assumed to be non-empty.
				stackedValueLabel.SetValue( yValues[yValues.Length - 1] );
			}
			else
			{
				// double.MaxValue is passed as the "no value" marker when there is nothing to
				// show.
				stackedValueLabel.SetValue( double.MaxValue );
			}
			// Every indicator on the chart is notified so that any indicator using this one as its
			// source can recalculate.
			foreach ( Indicator i in OwnerChart.Indicators )
			{
				i.SignalDataChange( this );
			}
			PerformReset();
		}
		internal override void SetValueLabelStyle( ValueLabelType valueLabelType )
		{
			stackedValueLabel.ConfigValueLabelType( valueLabelType );
		}
		#endregion

		#region properties
		/// <summary>
		/// Gets or sets the number of time periods in Standard Deviation calculations.
		/// </summary>
		[Description( "The number of time periods in the Standard Deviation calculations, set to 20 periods by default." ), DefaultValue( 20 )]
		public int PeriodCount
		{
			get { return ( int ) GetValue( PeriodCountProperty ); }
			set { SetValue( PeriodCountProperty, value ); }
		}
		/// <summary>
		/// Gets or sets the Standard Deviation moving average type.
		/// </summary>
		[Description( "Gets or sets which moving average is used during Standard Deviation calculations." ), DefaultValue( MovingAverageType.None )]
		public MovingAverageType MovingAverageType
		{
			get { return ( MovingAverageType ) GetValue( MovingAverageTypeProperty ); }
			set { SetValue( MovingAverageTypeProperty, value ); }
		}
		/// <summary>
		/// Gets or sets the Standard Deviation line color.
		/// </summary>
		[Description( "Gets or sets the color of the Standard Deviation line." )]
		public Color LineColor
		{
			get { return ( Color ) GetValue( LineColorProperty ); }
			set { SetValue( LineColorProperty, value ); }
		}
		/// <summary>
		/// Gets or sets the Standard Deviation line width.
		/// </summary>
		[Description( "Gets or sets the width of the Standard Deviation line." ), DefaultValue( 2.0 )]
		public double LineWidth
		{
			get { return ( double ) GetValue( LineWidthProperty ); }
			set { SetValue( LineWidthProperty, value ); }
		}
		/// <summary>
		/// Gets or sets a value specifying whether indicator is clipped outside the segment it belongs to.
		/// </summary>
		[Description( "Indicator is clipped outside the segment it belongs to." ), DefaultValue( true )]
		public bool LimitYToStackSegment
		{
			get { return ( bool ) GetValue( LimitYToStackSegmentProperty ); }
			set { SetValue( LimitYToStackSegmentProperty, value ); }
		}
		#endregion

		#region dependency properties
		/// <summary>
		/// PeriodCount dependency property definition
		/// </summary>
		public static readonly DependencyProperty PeriodCountProperty = DependencyProperty.Register(
			"PeriodCount",
			typeof( int ),
			typeof( StandardDeviation ),
			new PropertyMetadata( 20, PeriodCountPropertyChanged )
		);
		/// <summary>
		/// this gets called when value for PeriodCount property has changed
		/// </summary>
		private static void PeriodCountPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			StandardDeviation si = ( StandardDeviation ) d;
			// Changes made before the indicator is added to a chart are only stored; the series
			// picks them up when it is created.
			if ( si.pls_StandardDev == null ) return;
			if ( ( int ) e.NewValue < 1 )
			{
				// Values below 1 are clamped. Setting the property re-enters this callback with 1,
				// so Update runs for the clamped value as well as here.
				si.PeriodCount = 1;
			}
			si.Update( IndicatorUpdateFlags.Data );
		}
		/// <summary>
		/// MovingAverageType dependency property definition
		/// </summary>
		public static readonly DependencyProperty MovingAverageTypeProperty = DependencyProperty.Register(
			"MovingAverageType",
			typeof( MovingAverageType ),
			typeof( StandardDeviation ),
			new PropertyMetadata( MovingAverageType.None, MovingAverageTypePropertyChanged )
		);
		/// <summary>
		/// this gets called when value for MovingAverageType property has changed
		/// </summary>
		private static void MovingAverageTypePropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			StandardDeviation si = ( StandardDeviation ) d;
			if ( si.pls_StandardDev == null ) return;
			si.Update( IndicatorUpdateFlags.Data );
		}
		/// <summary>
		/// LineColor dependency property definition
		/// </summary>
		public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(
			"LineColor",
			typeof( Color ),
			typeof( StandardDeviation ),
			new PropertyMetadata( Definitions.AppearanceSettings.IndicatorPale, LineColorPropertyChanged )
		);
		/// <summary>
		/// this gets called when value for LineColor property has changed
		/// </summary>
		private static void LineColorPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			StandardDeviation si = ( StandardDeviation ) d;
			if ( si.pls_StandardDev == null ) return;
			// Series and label changes are routed to the chart's thread, since they touch UI
			// objects.
			si.Begin_InternalChange( delegate ()
			{
				ChartRoutines.UpdateLineAndPointStyle( si.pls_StandardDev, si.LineWidth, ( Color ) e.NewValue );
				si.stackedValueLabel.SetValueLabelStyle( ( Color ) e.NewValue );
				si.Update( IndicatorUpdateFlags.Appearance );
			} );
		}
		/// <summary>
		/// LineWidth dependency property definition
		/// </summary>
		public static readonly DependencyProperty LineWidthProperty = DependencyProperty.Register(
			"LineWidth",
			typeof( double ),
			typeof( StandardDeviation ),
			new PropertyMetadata( 2.0, LineWidthPropertyChanged )
		);
		/// <summary>
		/// this gets called when value for LineWidth property has changed
		/// </summary>
		private static void LineWidthPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			StandardDeviation si = ( StandardDeviation ) d;
			if ( si.pls_StandardDev == null ) return;
			si.Begin_InternalChange( delegate ()
			{
				// Only the line style is refreshed; the label is not affected by width.
				ChartRoutines.UpdateLineAndPointStyle( si.pls_StandardDev, ( double ) e.NewValue, si.LineColor );
				si.Update( IndicatorUpdateFlags.Appearance );
			} );
		}
		public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(
		"LimitYToStackSegment",
		typeof( bool ),
		typeof( StandardDeviation ),
		new PropertyMetadata( true, LimitYToStackSegmentPropertyChanged )
		);
		/// <summary>
		/// this gets called when value for LimitYToStackSegment property has changed
		/// </summary>
		private static void LimitYToStackSegmentPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			StandardDeviation si = ( StandardDeviation ) d;
			if ( si.pls_StandardDev == null ) return;
			si.Begin_InternalChange( delegate ()
			{
				// The line and the value label are clipped together so that they stay consistent.
				si.pls_StandardDev.LimitYToStackSegment = ( bool ) e.NewValue;
				si.stackedValueLabel.SetHidden( ( bool ) e.NewValue );
				si.Update( IndicatorUpdateFlags.Appearance );
			} );
		}
		#endregion
	}

}
