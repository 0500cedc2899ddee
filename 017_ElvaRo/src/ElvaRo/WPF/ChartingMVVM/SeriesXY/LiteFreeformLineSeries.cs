namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows;

	using ElvaRo.RenderingDefinitions;
	using ElvaRo.WPF.ChartingMVVM.Axes;
	using ElvaRo.WPF.ChartingMVVM.DataCursor;
	using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

	/// <summary>
	/// Lite freeform line series.
	/// Uses arrays of points as input data: double[N, 2]
	/// Can be only used with <see href="LightningChart.WPF.ChartingMVVM~ElvaRo.WPF.ChartingMVVM.Axes.AxisType~Linear+Axis.html">Linear Axis</see> and <see href="LightningChart.WPF.ChartingMVVM~ElvaRo.WPF.ChartingMVVM.RenderEngine.html">DirectX11 engine</see>.
	/// </summary>
	[Description("Lite freeform line series. Uses arrays of points as input data: double[N,2]. Can be only used with Linear axis and DirectX11 engine.")]
	[System.Serializable()]
	public partial class LiteFreeformLineSeries
		: BlockSeriesBase<double[,]>
		, IRealtimeShiftable
		, IDataCursor<PointDouble2D> // See description at IDataCursor declaration!
	{
		#region --- fields -----------------------------------------------------------------------
		/// <summary>
		/// Mirror of the PointCountLimitEnabled dependency property, kept in sync by its change
		/// handler so AddPoints can test it without a GetValue call.
		/// </summary>
		internal bool m_bPointCountLimitEnabled;
		/// <summary>
		/// Mirror of PointCountLimit; its default must match the 10000 registered for the
		/// dependency property, or the handler's equality check skips the first real change.
		/// </summary>
		internal int m_iPointCountLimit = 10000;
		#endregion

		#region --- constructors -----------------------------------------------------------------

		/// <summary>
		/// The default constructor. Must be used with <see cref="ChartXY.AddSeries"/> method.
		/// </summary>
		public LiteFreeformLineSeries()
		{
		}

		/// <summary>
		/// The constructor.
		/// </summary>
		/// <param name="owner">Owner view.</param>
		/// <param name="axisX">X-axis assigned to this series.</param>
		/// <param name="axisY">Y-axis assigned to this series.</param>
		public LiteFreeformLineSeries(ViewXY owner, AxisX axisX, AxisY axisY)
			: base(owner, axisX, axisY)
		{
		}

		/// <see cref="ChartNode" />.
		protected override void Construct()
		{
			base.Construct();
		}
		#endregion

		#region --- properties -------------------------------------------------------------------

		/// <summary>
		/// Sets series points. This is a dependency property.
		/// </summary>
		[Description("Sets series points. This is a dependency property.")]
		public double[][,] Points
		{
			// Write-only wrapper; reading back goes through PointsProperty, which
			// UpdatePointsProperty refreshes after blocks change.
			set
			{
				SetValue(PointsProperty, value);
			}
		}

		[NonSerialized()]
		private OldDataDroppedEventHandler m_eventOldDataDropped;
		/// <summary>
		/// Occurs when old data samples have been dropped.
		/// </summary>
		[Description("Occurs when old data samples have been dropped.")]
		public event OldDataDroppedEventHandler OldDataDropped
		{
			// Lock-free add: retries until no other thread replaced the handler list between the
			// read and the swap, so concurrent subscriptions are never lost.
			add
			{
				OldDataDroppedEventHandler before;
				OldDataDroppedEventHandler after;
				do
				{
					before = m_eventOldDataDropped;
					after = (OldDataDroppedEventHandler)Delegate.Combine(before, value);
				} while (System.Threading.Interlocked.CompareExchange(ref m_eventOldDataDropped, after, before) != before);
			}
			// Same compare-and-swap loop as add; removing a handler that is not subscribed leaves
			// the list unchanged.
			remove
			{
				OldDataDroppedEventHandler before;
				OldDataDroppedEventHandler after;
				do
				{
					before = m_eventOldDataDropped;
					after = (OldDataDroppedEventHandler)Delegate.Remove(before, value);
				} while (System.Threading.Interlocked.CompareExchange(ref m_eventOldDataDropped, after, before) != before);
			}
		}

		/// <summary>
		/// The delegate to use for handlers that receive the OldDataDropped event.
		/// </summary>
		/// <param name="sender">The event source object.</param>
		/// <param name="e">Event data.</param>
		[Description("The delegate to use for handlers that receive the OldDataDropped event.")]
		public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedLiteFreeFormLineSeriesEventArgs e);

		/// <summary>
		/// Gets added point count.
		/// </summary>
		[Description("Gets added point count.")]
		public int PointCount
		{
			get { return (int)GetValue(PointCountProperty); }
		}

		/// <summary>
		/// Gets the point at the given index.
		/// </summary>
		/// <param name="index">Point index.</param>
		/// <returns>Point at the index.</returns>
		public PointDouble2D GetPointAtIndex(int index)
		{
			return this[index];
		}

		/// <summary>
		/// Gets the point at the given index.
		/// </summary>
		/// <param name="index">Point index.</param>
		/// <exception cref="IndexOutOfRangeException">Index is outside of the added points.</exception>
		public PointDouble2D this[int index]
		{
			get
			{
				// Starts the walk at the oldest live block, whose rest count is the number of
				// points before it.
				int blockIndex = m_iFirstBlockIndex;
				int restCount = m_aBlockRestCounts[blockIndex];
				PointDouble2D point;
				// Index is relative to the oldest point still held, so it shifts after old blocks
				// are dropped.
				if (GetXYValue(index, ref blockIndex, ref restCount, out point))
				{
					return point;
				}
				// Reached for index at or past PointCount, and for negative indices when the walk
				// finds no block.
				throw new IndexOutOfRangeException(string.Format("Index {0} is out of range.", index));
			}
		}

		/// <summary>
		/// ScrollModePointsKeepLevel not applicable for LiteFreeformLineSeries.
		/// </summary>
		[Description("ScrollModePointsKeepLevel not applicable for LiteFreeformLineSeries.")]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new int ScrollModePointsKeepLevel
		{
			// Read-only here because the limit is block based; see PointCountLimit.
			get { return (int)GetValue(BlockSeriesBase.ScrollModePointsKeepLevelProperty); }
			// No setter available
		}

		/// <summary>
		/// Point count limit.
		/// Series will contain at least this amount of points, but will limit to higher count based on data blocks. This is a dependency property.
		/// </summary>
		[Description("Point count limit. Series will contain at least this amount of points, but will limit to higher count based on data blocks. This is a dependency property.")]
		public int PointCountLimit
		{
			get
			{
				// Whole blocks are dropped, so the count kept is the smallest block-aligned count
				// not below this limit. With limit 100 and blocks of 40, 40, 40, 40 points, only
				// the first block is dropped and 120 points remain.
				return (int)GetValue(PointCountLimitProperty);
			}
			set
			{
				SetValue(PointCountLimitProperty, value);
			}
		}

		/// <summary>
		/// Enable/disable point count limiter. This is a dependency property.
		/// </summary>
		[Description("Enable/disable point count limiter. This is a dependency property.")]
		public bool PointCountLimitEnabled
		{
			get
			{
				return (bool)GetValue(PointCountLimitEnabledProperty);
			}
			set
			{
				SetValue(PointCountLimitEnabledProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets line y-axis segment rendering style. This is a dependency property.
		/// </summary>
		[Description("Gets or sets line y-axis segment rendering style. This is a dependency property.")]
		public LimitYToSegment LimitYToStackSegment
		{
			get
			{
				return (LimitYToSegment)GetValue(LimitYToStackSegmentProperty);
			}
			set 
			{ 
				SetValue(LimitYToStackSegmentProperty, value); 
			}
		}

		#endregion

		/// <see cref="ChartNode.CreateInstanceCore" />.
		protected override System.Windows.Freezable CreateInstanceCore()
		{
			return new LiteFreeformLineSeries();
		}
	}
}
