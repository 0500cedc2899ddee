using System;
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
	/// Standard Error calculates the standard deviation between an average and actual values during a period.
	/// Allows a person to see how trustworthy the average value is.
	/// </summary>
	public class StandardError : SegmentIndicator
	{
		#region fields
		//Generics
		internal PointLineSeries pls_StdErr;
		internal AxisX axisX;
		internal ValueLabelLine stackedValueLabel;
		internal int firstSourceValueIndex;
		private const string STDERR_STRING = "Standard Error";
		private const MovingAverageType INDICATOR_TYPE = MovingAverageType.None;
		#endregion

		#region constructors
		/// <summary>
		/// Class constructor.
		/// </summary>
		public StandardError()
			: base( null, null )
		{
			Title = "Standard Error";
			LineColor = Definitions.AppearanceSettings.IndicatorPale;
		}
		#endregion

		#region initialization
		/// <summary>
		/// Called only after AddedToChart has set axisX and the base has prepared the segment Y
		/// axis.
		/// </summary>
		private void InitializeSeries()
		{
			pls_StdErr = new PointLineSeries( OwnerView, axisX, yAxisSeg );
			pls_StdErr.LineStyle.Width = LineWidth;
			pls_StdErr.Title.Text = Title;
			pls_StdErr.Tag = this;
			OwnerView.PointLineSeries.Add( pls_StdErr );
			pls_StdErr.LimitYToStackSegment = LimitYToStackSegment;
			ChartRoutines.UpdateLineAndPointStyle( pls_StdErr, LineWidth, LineColor );
			// The Y range is fixed at 0 to 100 initially.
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
		/// The base call must run first so that parentChart is available for the X axis.
		/// </summary>
		internal override void CompleteWithChart( TradingChart tc )
		{
			base.CompleteWithChart( tc );
			axisX = OwnerChart.xAxisMain;
			InitializeSeries();
		}
		/// <summary>
		/// The series is detached from the chart, then disposed, and the base teardown runs last.
		/// </summary>
		internal override void OnRemove()
		{
			OwnerView.PointLineSeries.Remove( pls_StdErr );
			pls_StdErr.Dispose();
			stackedValueLabel.Close();

			base.OnRemove();
		}
		internal override string GetSeriesTitle( SeriesBaseXY series )
		{
			return Title;
		}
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
				pls_StdErr.GetYValues(),
			};
		}
		/// <summary>
		/// The period and moving-average type come from this instance's properties. Otherwise the
		/// flow is the same as the input selection and offset logic in StandardDeviation.
		/// </summary>
		internal double[] CalculateData( double[] closeData )
		{
			// The length is taken before any substitution, so the offset is measured against the
			// caller's data, not against a source indicator's output.
			int oldValuesSize = closeData.Length;
			indicatorOffset = 0;
			// A source indicator takes priority over the OHLC field choice. With neither set, the
			// caller's array is used as is.
			if ( _source != null )
			{
				double[][] sourceValues = _source.GetIndicatorValues();
				// An invalid variable index resets to 0 and stays reset, so later calls read the
				// source's first output.
				if ( _seriesIndex < 0 || _seriesIndex + 1 > sourceValues.Length )
				{
					_seriesIndex = 0;
				}
				closeData = sourceValues[_seriesIndex];
				// The inherited skip keeps this line aligned with the source indicator's first
				// drawn point.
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
			double[] newValues = TechnicalAnalysisRoutines.CalculateStandardError( closeData, PeriodCount, this.MovingAverageType );
			if ( newValues != null )
			{
				// This is the number of leading inputs that have no result. For example, 50 inputs
				// and 37 results give 13.
				firstSourceValueIndex = oldValuesSize - newValues.Length;
			}
			else
			{
				// A null result means no points, so there is no offset.
				firstSourceValueIndex = 0;
			}
			return newValues;
		}
		/// <summary>
		/// xValues must be the offsets longer than yValues. Each X value is taken the period
		/// offset and the inherited skip on.
		/// </summary>
		internal void SetCalculatedStandardError( double[] xValues, double[] yValues )
		{
			pls_StdErr.Clear();
			if ( xValues != null && yValues != null )
			{
				double[] sdValuesXTime = new double[yValues.Length];
				for ( int i = 0 ; i < yValues.Length ; i++ )
				{
					// For example, with i = 2, an offset of 13 and 0 skipped points, the point is
					// drawn at xValues[15].
					sdValuesXTime[i] = xValues[i + firstSourceValueIndex + indicatorOffset];
				}
				pls_StdErr.AddPoints( sdValuesXTime, yValues, false );
				// The label takes the last value, which assumes a non-empty result.
				stackedValueLabel.SetValue( yValues[yValues.Length - 1] );
			}
			else
			{
				// Double.MaxValue marks "no value" for the label when there is no data.
				stackedValueLabel.SetValue( Double.MaxValue );
			}
			// Dependent indicators are told the base changed before this indicator raises its own
			// change.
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
		/// Gets or sets the number of time periods in Standard Error calculations.
		/// </summary>
		[Description( "The number of time periods in the Standard Error calculations, set to 14 periods by default." ), DefaultValue( 14 )]
		public int PeriodCount
		{
			get { return ( int ) GetValue( PeriodCountProperty ); }
			set { SetValue( PeriodCountProperty, value ); }
		}
		/// <summary>
		/// Gets or sets the Standard Error moving average type.
		/// </summary>
		[Description( "Gets or sets which moving average is used during Standard Error calculations." ), DefaultValue( MovingAverageType.None )]
		public MovingAverageType MovingAverageType
		{
			get { return ( MovingAverageType ) GetValue( MovingAverageTypeProperty ); }
			set { SetValue( MovingAverageTypeProperty, value ); }
		}
		/// <summary>
		/// Gets or sets the Standard Error line color.
		/// </summary>
		[Description( "Gets or sets the color of the Standard Error line." )]
		public Color LineColor
		{
			get { return ( Color ) GetValue( LineColorProperty ); }
			set { SetValue( LineColorProperty, value ); }
		}
		/// <summary>
		/// Gets or sets the Standard Error line width.
		/// </summary>
		[Description( "Gets or sets the width of the Standard Error line." ), DefaultValue( 2.0 )]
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
			typeof( StandardError ),
			new PropertyMetadata( 14, PeriodCountPropertyChanged )
		);
		/// <summary>
		/// this gets called when value for PeriodCount property has changed
		/// </summary>
		private static void PeriodCountPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			StandardError si = ( StandardError ) d;
			// Before the series exists, the value is just stored for use at initialisation.
			if ( si.pls_StdErr == null ) return;
			if ( ( int ) e.NewValue < 1 )
			{
				// Values below 1 become 1. The nested set re-enters this callback, so Update runs
				// more than once.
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
			typeof( StandardError ),
			new PropertyMetadata( MovingAverageType.None, MovingAverageTypePropertyChanged )
		);
		/// <summary>
		/// this gets called when value for MovingAverageType property has changed
		/// </summary>
		private static void MovingAverageTypePropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			StandardError si = ( StandardError ) d;
			if ( si.pls_StdErr == null ) return;
			// A different averaging type changes the computed values, so a data update is
			// requested, not just an appearance update.
			si.Update( IndicatorUpdateFlags.Data );
		}
		/// <summary>
		/// LineColor dependency property definition
		/// </summary>
		public static readonly DependencyProperty LineColorProperty = DependencyProperty.Register(
			"LineColor",
			typeof( Color ),
			typeof( StandardError ),
			new PropertyMetadata( Definitions.AppearanceSettings.IndicatorPale, LineColorPropertyChanged )
		);
		/// <summary>
		/// this gets called when value for LineColor property has changed
		/// </summary>
		private static void LineColorPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			StandardError si = ( StandardError ) d;
			if ( si.pls_StdErr == null ) return;
			// UI objects are updated on the chart's dispatcher thread.
			si.Begin_InternalChange( delegate ()
			{
				ChartRoutines.UpdateLineAndPointStyle( si.pls_StdErr, si.LineWidth, ( Color ) e.NewValue );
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
			typeof( StandardError ),
			new PropertyMetadata( 2.0, LineWidthPropertyChanged )
		);
		/// <summary>
		/// this gets called when value for LineWidth property has changed
		/// </summary>
		private static void LineWidthPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			StandardError si = ( StandardError ) d;
			if ( si.pls_StdErr == null ) return;
			si.Begin_InternalChange( delegate ()
			{
				ChartRoutines.UpdateLineAndPointStyle( si.pls_StdErr, ( double ) e.NewValue, si.LineColor );
				si.Update( IndicatorUpdateFlags.Appearance );
			} );
		}
		public static readonly DependencyProperty LimitYToStackSegmentProperty = DependencyProperty.Register(
		"LimitYToStackSegment",
		typeof( bool ),
		typeof( StandardError ),
		new PropertyMetadata( true, LimitYToStackSegmentPropertyChanged )
		);
		/// <summary>
		/// this gets called when value for LimitYToStackSegment property has changed
		/// </summary>
		private static void LimitYToStackSegmentPropertyChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			StandardError si = ( StandardError ) d;
			if ( si.pls_StdErr == null ) return;
			si.Begin_InternalChange( delegate ()
			{
				// The series and the label are switched together so that both clip the same way.
				si.pls_StdErr.LimitYToStackSegment = ( bool ) e.NewValue;
				si.stackedValueLabel.SetHidden( ( bool ) e.NewValue );
				si.Update( IndicatorUpdateFlags.Appearance );
			} );
		}
		#endregion
	}
}
