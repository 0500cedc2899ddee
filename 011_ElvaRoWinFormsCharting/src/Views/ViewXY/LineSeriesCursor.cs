using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;

namespace ElvaRo.WinForms.Charting.Views.ViewXY
{	
	/// <summary>
	///		Line series cursor allows tracking and evaluating line series values.
	/// </summary>
	[Serializable]
	[Description( "Line series cursor allows tracking and evaluating line series values." )]
	public partial class LineSeriesCursor : DraggableObject, IDisposable
	{
        /// <summary>
        /// The delegate to use for handlers that receive the PositionChanged event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the PositionChanged event.")]
        public delegate void PositionChangedEventHandler(object sender, PositionChangedEventArgs e);

        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        [Description("Constructor.")]
        public LineSeriesCursor(ViewXY owner, AxisX axisX)
            : base(owner)
		{
			// The axis reference is kept even when it is not in the owner's X axis list; the index
			// below is then -1 and _UI_SetSubNodeOwners later clears it through AssignXAxisIndex.
			m_axisX = axisX;

			// The axis index is only resolved when the view already belongs to a chart; otherwise
			// m_iAssignXAxisIndex keeps its field default of 0.
			if( owner.m_Chart != null )
			{
				m_iAssignXAxisIndex = ( owner.m_listXAxes != null ? owner.m_listXAxes.IndexOf( axisX ) : -1 );
			}

			Initialize();
		}

        /// <summary>
        /// Constructor for the serialization.
        /// </summary>
        public LineSeriesCursor()
		{
			// Deserialization also runs this, so the line and point styles always exist before any
			// serialized values are applied over them.
			Initialize();
		}

        private void Initialize()
        {
            _InitialiseLineStyle();
            _InitialisePointStyle();
        }

        private void _InitialiseLineStyle()
        {
            // Default cursor line: the default cursor color and width 5.
            m_lineStyle = new LineStyle(this);
            ChartTools.AssignColor(ref m_lineStyle.natja, ChartExtensions.ColorToRD(DefaultColors.LineSeriesCursor), ref m_lineStyle.m_colorUI);
            m_lineStyle.m_dWidth = (5);
        }

        private void _InitialisePointStyle()
        {
            // Default tracking point: a cross turned 45 degrees, 16 by 16, no border, with
            // semi-transparent black and white colors (alpha 150).
            m_pointStyle = new PointShapeStyle(this);
            m_pointStyle.m_enumShape = Shape.Cross;
            m_pointStyle.m_dAngle = (45);
            m_pointStyle.m_dBorderWidth = (0);
            m_pointStyle.m_dHeight = (16);
            m_pointStyle.m_dWidth = (16);
            ChartTools.AssignColor(ref m_pointStyle.m_color1, ColorRD.FromArgb(150, ColorRD.Black), ref m_pointStyle.m_color1UI);
            ChartTools.AssignColor(ref m_pointStyle.m_color2, ColorRD.FromArgb(150, ColorRD.White), ref m_pointStyle.m_color2UI);
        }
        #endregion

        #region Disposure
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        [Description("Clean up any resources being used.")]
		protected override
		void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( m_pointStyle != null )
				{
					m_pointStyle.Dispose();
				}

				if( m_lineStyle != null )
				{
					m_lineStyle.Dispose();
				}

				if( m_recMouseGrabAreas != null )
				{
					m_recMouseGrabAreas.Clear();
				}

				if (m_runtimeDIProps != null)
				{
					m_runtimeDIProps.Dispose();
				}
			}

			// References are cleared on both paths so a second Dispose call finds nulls and skips
			// the disposal calls.
			m_pointStyle = null;
			m_lineStyle = null;
			m_recMouseGrabAreas = null;
            m_runtimeDIProps = null;

			base.Dispose( disposing );
		}
        #endregion

        #region OnDeserialized
        [OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
        {
            // The grab area list is NonSerialized, so it is null after deserialization until
            // recreated here; IsPositionOver enumerates it without a null check.
            m_recMouseGrabAreas = new List<RectangleRD>();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Predicate for selecting the line series tracked by the cursor.
        /// </summary>
        public Predicate<ITrackable> TrackLineSeries
        {
            get;
            set;
        }

        /// <summary>
        /// Function for solving the Y value of a tracked line series.
        /// </summary>
        public Func<ITrackable, LineSeriesCoordinateSolveResult?> SolveYValue
        {
            get;
            set;
        }

        /// <summary>
        /// Owner view.
        /// </summary>
        [Browsable( false )]
		[Description( "Owner view." )]
		public
		ViewXY OwnerView
		{
			get
			{
				return m_Parent as ViewXY;
			}
		}


		/// <summary>
		///		Set subnode owners.
		/// </summary>
		[Description( "Set subnode owners." )]
		internal override
		bool ChangeParentChartNode( IChartNodeInt owner )
		{
			// bChange accumulates whether this node or either style had its owner changed.
			bool bChange = base.ChangeParentChartNode( owner );

			if( this.m_pointStyle != null )
			{
				bChange |= this.m_pointStyle.ChangeParentChartNode( this );
			}

			if( this.m_lineStyle != null )
			{
				bChange |= this.m_lineStyle.ChangeParentChartNode( this );
			}

			// Reconciles the axis reference with the axis index once the chart is usable.
			if( ChartExtensions.IsValid( m_Chart, false ) && m_Chart.m_viewXY != null )
			{
				ViewXY viewXY = ( (LightningChart)m_Chart ).m_viewXY;
				if( this.m_axisX == null )
				{
					// With no axis reference, the setter resolves the stored index into an axis,
					// or throws if the index is out of range.
					this.AssignXAxisIndex = this.AssignXAxisIndex;
				}
				else if( this.m_axisX != null )
				{
					if ((viewXY.m_listXAxes != null ? viewXY.m_listXAxes.IndexOf(this.m_axisX) : -1) < 0)
					{
						// The assigned axis is no longer in the view, so the cursor is detached
						// from it.
						this.AssignXAxisIndex = -1;
					}
				}
			}

			return bChange;
		}

        /// <summary>
        /// Hit test: the line rectangle is widened horizontally by GrabPadding on both sides but
        /// not vertically; any extra grab area also counts.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if (useDIP)
            {
                // Coordinates are converted into device pixels, the space that m_recLinePath is
                // kept in.
                DipToPixels(ref x, ref y);
            }

            bool retval = false;

            if (x >= m_recLinePath.X - m_dMouseGrabPadding &&
                x <= m_recLinePath.Right + m_dMouseGrabPadding &&
                y >= m_recLinePath.Y &&
                y <= m_recLinePath.Bottom)
            {
                retval = true;
            }
            else
            {
                retval = false;

                foreach (RectangleRD rc in m_recMouseGrabAreas)
                {
                    if (x >= rc.X && x <= rc.Right &&
                        y >= rc.Y && y <= rc.Bottom)
                        retval = true;
                }
            }

            return retval;
        }
        #endregion

        #region User Interaction

		/// <summary>
		///		User interaction proxy.
		/// </summary>
		internal
		bool _UI_MakeMouseInteraction( UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType eventType, UserInteractiveObjectEventArgs objectEventArgs,
			bool bWasOver, bool bAllowObjectInteraction, bool bAllowOtherHoveringToObject )
		{
			if( ( m_Chart == null ) || ( (LightningChart)m_Chart ).m_viewXY == null )
			{
				return false;
			}

			// Hidden cursors or cursors with user interaction turned off never react to the mouse.
			if( !m_bUserInteraction || !m_bVisible )
			{
				return false;
			}

			bool bInteraction = false;

			// The base call is passed true for bWasOver, whatever the caller passed.
			bInteraction = base._UI_MakeMouseInteraction( e, eventType, objectEventArgs, true, bAllowObjectInteraction, bAllowOtherHoveringToObject );

			if( m_eInteraction == UserInteractiveObject.InteractionState.Drag )
            {
                bool bChangedPosition = false;

				m_iNewMouseX = this.m_iMouseX;

				// A button release outside the cursor ends the drag and requests a layout, without
				// moving the cursor.
				if( !m_bWasMouseOver )
				{
					if( ( eventType == UserInteractiveDeviceEventType.ButtonClicked )
						|| ( eventType == UserInteractiveDeviceEventType.ButtonDoubleClicked )
						|| ( eventType == UserInteractiveDeviceEventType.ButtonUp ) )
					{
						m_eInteraction = UserInteractiveObject.InteractionState.Idle;
						m_bObjectNeedsLayout = true;
						return true;
					}
				}

				bInteraction = true;

				// Kept so that the layout flag can be set after snapping compares the old and new
				// X values.
				double dValueBefore = m_dXValue;

				try
				{
					double dNewValue;

					m_axisX.CoordToValue( this.m_iMouseX, out dNewValue, false );

					// Starts from the current position so that a failed snap leaves the cursor
					// where it is.
					double dNewValueFromSnapping = m_dXValue;

					if (m_bSnapToPoints)
					{
						bool hitFound = false;
						// Starts far above any real pixel distance so the first successful hit
						// always wins.
						float nearestHitXDist = int.MaxValue;
						SeriesBaseXY hitSeries = null;
						// Placeholder result; it is replaced by the first hit and read only when
						// hitFound is true.
						LineSeriesCoordinateSolveResult solveResult = new LineSeriesCoordinateSolveResult
						{
							MinIndex = 0,
							PointCount = int.MinValue,
						};
						// High-low series are appended to the list returned by GetAllLineSeries,
						// so one loop covers both kinds.
						IList<PointLineSeriesBase> liSeries = m_Chart.m_viewXY.GetAllLineSeries();
						foreach (var iHighLowSeries in m_Chart.m_viewXY.GetAllHighLowSeries())
						{
							liSeries.Add(iHighLowSeries);
						}

						foreach (PointLineSeriesBase lineSeries in liSeries)
						{
							// Only series that are trackable, have cursor tracking on and share
							// this cursor's X axis take part in snapping.
							if ( (lineSeries is ITrackable) && lineSeries.m_bEnableCursorTracking && lineSeries.m_axisX == this.m_axisX)
							{
								// Series that cannot return a solve result keep this default
								// value, so the status check below depends on that default's
								// SolveStatus.
								var tmpRes = new LineSeriesCoordinateSolveResult();
								if( lineSeries is ISingleLineSeriesSolveResultReturningSeries)
								{
									tmpRes = ((ISingleLineSeriesSolveResultReturningSeries)lineSeries).SolveYCoordAtXCoord(m_iMouseX, false);
								}

								if (tmpRes.SolveStatus == LineSeriesSolveStatus.OK)
								{
									hitFound = true;
									// A changed hit index marks the position as changed even if
									// the snapped X value stays the same.
									if (lineSeries.m_iCursorPointIndex != tmpRes.MinIndex)
									{
										bChangedPosition = true;
										lineSeries.m_iCursorPointIndex = tmpRes.MinIndex;
									}

									// Distance in pixels between the mouse and the nearest data
									// point; the smallest distance across all series picks the
									// snap target.
									float curHitXDist = Math.Abs(m_iMouseX - tmpRes.NearestX);

									if (curHitXDist < nearestHitXDist)
									{
										nearestHitXDist = curHitXDist;
										hitSeries = lineSeries;
										solveResult = tmpRes;
									}
								}
							}
						}

						// Support for solving Sample data series cursor tracking position.
						// Check if there is any sample data series available for solving
						if (m_Chart.m_viewXY.m_listSampleDataBlockSeries != null &&
							0 < m_Chart.m_viewXY.m_listSampleDataBlockSeries.Count)
						{
							// Got the any.
							// Itereate sample data series for solving CursorPos, if no sample data series is available
							// then this is skipped without errors.
							foreach (SampleDataBlockSeries sampleDataSeriesToSolvePos in m_Chart.m_viewXY.m_listSampleDataBlockSeries)
							{
								// Filter out the non tracking and series set to track cursor that don't contain this cursor.
								if (sampleDataSeriesToSolvePos.m_bEnableCursorTracking &&
									sampleDataSeriesToSolvePos.m_axisX == this.m_axisX)
								{
									// Solve the nearest index.
									LineSeriesCoordinateSolveResult result = sampleDataSeriesToSolvePos.SolveYCoordAtXCoord(m_iMouseX, false);
									// Check that we got nearest index. This could fail because of many reasons.
									// This is mainly useful when we support more than one sample series so we can track the nearest if any.
									if (result.SolveStatus == LineSeriesSolveStatus.OK)
                    {
										hitFound = true;
										// Update the series member if hit index has changed.
										if (sampleDataSeriesToSolvePos.m_iHitResultCacheDataIndex != result.MinIndex)
										{
											bChangedPosition = true;
											// Series nearest solve index, so it's known what value point to darw when requested.
											sampleDataSeriesToSolvePos.m_iHitResultCacheDataIndex = result.MinIndex;
										}

										float curHitXDist = Math.Abs(m_iMouseX - result.NearestX);

										if (curHitXDist < nearestHitXDist)
										{
											nearestHitXDist = curHitXDist;
											hitSeries = sampleDataSeriesToSolvePos;
											solveResult = result;
										}
									}
									else
									{
										// Sample data series, clear hit index pos, if we did not hit.
										sampleDataSeriesToSolvePos.m_iHitResultCacheDataIndex = -1;
									}
								}
							}
						}

						if (m_Chart.m_viewXY.m_listLiteLineSeries != null &&
							0 < m_Chart.m_viewXY!.m_listLiteLineSeries.Count)
						{
							foreach (LiteLineSeries litesample in m_Chart.m_viewXY.m_listLiteLineSeries)
							{
								if (litesample.m_bEnableCursorTracking &&
								  litesample.m_axisX == this.m_axisX)
								{
									// Solve the nearest index.
									LineSeriesCoordinateSolveResult result = litesample.SolveYCoordAtXCoord(m_iMouseX, false);
									// Check that we got nearest index. This could fail because of many reasons.
									// This is mainly useful when we support more than one sample series so we can track the nearest if any.
									if (result.SolveStatus ==
										LineSeriesSolveStatus.OK)
									{
										hitFound = true;
										// Update the series member if hit index has changed.
										if (litesample.m_iHitResultCacheDataIndex != result.MinIndex)
										{
											bChangedPosition = true;
											// Series nearest solve index, so it's known what value point to darw when requested.
											litesample.m_iHitResultCacheDataIndex = result.MinIndex;
										}

										float curHitXDist = Math.Abs(m_iMouseX - result.NearestX);

										if (curHitXDist < nearestHitXDist)
										{
											nearestHitXDist = curHitXDist;
											hitSeries = litesample;
											solveResult = result;
										}
									}
									else
									{
										// Sample data series, clear hit index pos, if we did not hit.
										litesample.m_iHitResultCacheDataIndex = -1;
									}
								}
							}
						}

						// Digital series return their own result type, so their best hit is kept
						// apart from solveResult.
						DigitalLineSeriesCoordinateSolveResult digitalSolveResult = new DigitalLineSeriesCoordinateSolveResult();
						digitalSolveResult.MinIndex = -1;

						if (m_Chart.m_viewXY.m_listDigitalLineSeries != null &&
							0 < m_Chart.m_viewXY.m_listDigitalLineSeries.Count)
						{
							foreach (DigitalLineSeries litesample in m_Chart.m_viewXY.m_listDigitalLineSeries)
							{
								// Filter out the non tracking and series set to track cursor that don't contain this cursor.
								if (litesample.m_bEnableCursorTracking &&
								  litesample.m_axisX == this.m_axisX)
								{
									// Solve the nearest index.
									DigitalLineSeriesCoordinateSolveResult result = litesample.SolveYCoordAtXCoordInternal(m_iMouseX, false);
									// Check that we got nearest index. This could fail because of many reasons.
									// This is mainly useful when we support more than one sample series so we can track the nearest if any.
									if (result.SolveStatus ==
										LineSeriesSolveStatus.OK)
									{
										hitFound = true;
										// Update the series member if hit index has changed.
										if (litesample.m_lHitResultCacheDataIndex != result.MinIndex)
										{
											bChangedPosition = true;
											// Series nearest solve index, so it's known what value point to darw when requested.
											litesample.m_lHitResultCacheDataIndex = result.MinIndex;
										}

										float curHitXDist = Math.Abs(m_iMouseX - result.NearestX);

										if (curHitXDist < nearestHitXDist)
										{
											// Found better.
											nearestHitXDist = curHitXDist;
											hitSeries = litesample;
											digitalSolveResult = result;
										}
									}
									else
									{
										// Sample data series, clear hit index pos, if we did not hit.
										litesample.m_iHitResultCacheDataIndex = -1;
									}
								}
							}
						}

						if (hitFound)
						{
							if (hitSeries is HighLowSeriesBase)
							{
								var tmp = hitSeries as HighLowSeriesBase;
								dNewValueFromSnapping = tmp.m_points[solveResult.MinIndex].X;
							}
							else if (hitSeries is FreeformPointLineSeries)
							{
								var tmp = hitSeries as FreeformPointLineSeries;
								dNewValueFromSnapping = tmp.m_aPoints[solveResult.MinIndex].X;
							}
							else if (hitSeries is PointLineSeries)
							{
								PointLineSeries tmp = (PointLineSeries)(hitSeries);
								if (tmp.m_pointsType == PointsType.ErrorPoints)
								{
									dNewValueFromSnapping = tmp.m_pointsWithErrors[solveResult.MinIndex].X;
								}
								else
								{
									dNewValueFromSnapping = tmp.m_points[solveResult.MinIndex].X;
								}
							}
							else if (hitSeries is SampleDataSeries)
							{
								// Solve nearest sample form the datablock.
								SampleDataSeries datablock = (SampleDataSeries)(hitSeries);
								// Sample index to time, e.g. first stamp 2.0, index 50, 100 Hz
								// gives 2.0 + 50/100 = 2.5.
								dNewValueFromSnapping = datablock.m_dFirstSampleTimeStamp + (double)solveResult.MinIndex / datablock.m_dSamplingFrequency;
							}
							else if (hitSeries is DigitalLineSeries)
							{
								// Solve nearest sample form the datablock.
								DigitalLineSeries series = (DigitalLineSeries)(hitSeries);

								PointDouble2D pos;
								// Get the X Coordinate from crosspoint index.
								int segmentIndex = series.m_iGetDataWithXCoord_CacheSegIndex;
								int segmentDataIndex = series.m_iGetDataWithXCoord_cacheSegDataIndex[segmentIndex];
								// Solve if YLimited to link.
								bool solveYLimitedToLink = (series.m_eLimitYToSegment != LimitYSegmentMode.Flat ||
									series.m_bLimitYToStackSegment);
								// Solve using dataSegmentIndexAndPos.
								if (series.TryGetPointWithIndex(
									digitalSolveResult.MinIndex, ref segmentIndex, ref segmentDataIndex, out pos, solveYLimitedToLink, false))
								{
									dNewValueFromSnapping = pos.X;
								}
							}
							else if (hitSeries is BlockSeriesBase)
							{
								// Solve nearest sample form the datablock.
								BlockSeriesBase series = (BlockSeriesBase)(hitSeries);

								PointDouble2D pos;

								if (series.TryGetPointWithIndex(
									solveResult.MinIndex, out pos ))
								{
									dNewValueFromSnapping = pos.X;
								}
							}
						}
						else
						{
							// With nothing to snap to, the cursor follows the mouse position on
							// the axis.
							dNewValueFromSnapping = dNewValue;
						}
						// The setter below resets this flag at once, so it stays true only while
						// that call runs.
						m_bNewPositionFiresObjectUpdate = true;
						__dXValueBeforeLayout(dNewValueFromSnapping);
					}
					else
					{
						m_bNewPositionFiresObjectUpdate = true;
						__dXValueBeforeLayout(dNewValue);
						// Compared after the setter ran, so dNewValue equals m_dXValue by now and
						// this is false unless the value is NaN.
						bChangedPosition = dNewValue != m_dXValue;
					}
				}
				catch { }				

				// A layout is needed when the value or mouse state changed, or when a hit index
				// moved while the X value stayed the same.
				m_bObjectNeedsLayout = dValueBefore != m_dXValue || m_eInteractionPrev != m_eInteraction || bChangedPosition && dValueBefore == m_dXValue;
			}

			// Hover-type states are reset to Idle once the mouse is neither over the cursor nor
			// dragging or selecting it.
			if( !bWasOver && !m_bWasMouseOver &&
				( m_eInteraction != UserInteractiveObject.InteractionState.Drag ) &&
				( m_eInteraction != UserInteractiveObject.InteractionState.Selecting ) &&
				( m_eInteraction != UserInteractiveObject.InteractionState.Idle ) )
			{
				m_eInteraction = UserInteractiveObject.InteractionState.Idle;
			}

			return bInteraction;
		}

		/// <summary>
		///		User interface proxy for setting proper cursor.
		/// </summary>
		public override
		void SetProperCursor()
		{
			// The split cursor is shown only when dragging is allowed and the mouse is over,
			// dragging or holding a selection.
			if( m_bAllowDragging )
			{
				if( ( m_eInteraction == UserInteractiveObject.InteractionState.IdleOver )
					|| ( m_eInteraction == UserInteractiveObject.InteractionState.Drag )
					|| ( m_eInteraction == UserInteractiveObject.InteractionState.Selecting )
					|| ( m_eInteraction == UserInteractiveObject.InteractionState.Selected )
					|| ( m_eInteraction == UserInteractiveObject.InteractionState.Release) )
				{
					// Cursor ( horzontal / vertical )
					SetChartCursor(MouseCursors.VSplit);
					return;
				}
			}

			// Cursor ( default )
			SetChartCursor(MouseCursors.Default);
		}
        #endregion //UI actions

		/// <summary>
		/// Queues the event for later delivery instead of raising it now; nothing is queued when
		/// there are no subscribers.
		/// </summary>
		internal void _Events_Cursor_AddPositionChanged( Queue<ChartDataQueueItem> quData, double dXValue )
		{
			if( PositionChanged != null )
			{
				PositionChangedEventArgs dragdropArgs = new PositionChangedEventArgs();
				// Unlike the direct raise in __dXValueBeforeLayout, a handler's CancelRendering
				// has no effect here because the args are not read back.
				dragdropArgs.CancelRendering = false;
				dragdropArgs.NewValue = dXValue;
				dragdropArgs.Cursor = this;

				ChartDataQueueItem Event = new ChartDataQueueItem( PositionChanged, new object[] { this, dragdropArgs } );
				quData.Enqueue( Event );
			}
		}
		/// <summary>
		/// Returns cursor description.
		/// </summary>
		public override string ToString()
		{
			return "";
		}

        #region PublicEvents

        /// <summary>
        /// Cursor position on X-axis has changed.
        /// </summary>
        [Description("Cursor position on X-axis has changed.")]
		[field: NonSerialized]
		public event PositionChangedEventHandler PositionChanged;

		#endregion
	}
}
