using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ElvaRo.RenderingDefinitions;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
	/// <summary>
	/// Digital line series. Uses arrays of uints as input data: uint[], where each value corresponds to 32 bit of data.
	/// Can be only used with Linear axis and DirectX11 engine.
	/// </summary>
	[Serializable]
	[Description("Digital line series. Uses arrays of uints as input data: uint[], where each value corresponds to 32 bit of data. Can be only used with Linear axis and DirectX11 engine.")]
	public class DigitalLineSeries : BlockSeriesBase<uint[]>, ILevelTriggable, ISingleLineSeriesSolveResultReturningSeries, IDataReader, IRealtimeShiftable, ITrackable, ElvaRo.WinForms.Charting.DataCursor.IDataCursor<PointDouble2D>, ILegendBoxItem
	{
		// Draw state that the chart reads under these names; the comments give the descriptive names.
		[NonSerialized] internal ElvaRo.RenderingDefinitions.ColorRD thaxx; // m_colorSimpleHighlight
		internal const int RECT_LEFT = 0;
		internal const int RECT_TOP = 1;
		internal const int RECT_RIGHT = 2;
		internal const int RECT_BOTTOM = 3;
		private const double cdSamplingFreq = 1;

		//===== Properties =====
		internal double m_dSamplingFrequency = cdSamplingFreq;
		internal double m_dFirstSampleTimeStamp;
		internal double m_dDigitalLow;
		internal double m_dDigitalHigh = 5;

		//===== Draw state =====
		[NonSerialized] internal long m_lBitCount; // count of bits
		[NonSerialized] internal ElvaRo.RenderingDefinitions.ColorRD m_colorOverlay = ElvaRo.RenderingDefinitions.ColorRD.FromArgb(128, ElvaRo.RenderingDefinitions.ColorRD.White);
		[NonSerialized] private double m_dTickStartX = double.NaN;
		[NonSerialized] private double m_dLastMarkX = double.NaN;
		[NonSerialized] private RectType m_currentKind = RectType.LowHigh;
		[NonSerialized] private double m_dLastBitX = double.NaN;
		[NonSerialized] private int m_iLastSegmentIndex = -1;
		[NonSerialized] private int m_iLastValueIndex = -1;
		[NonSerialized] private int m_iLastBitIndex = -1;
		[NonSerialized] private int m_iLastGroupWidth = -1;
		[NonSerialized] internal RectType[] m_segmentKinds;
		[NonSerialized] private double m_dLastPointGain = double.NaN;
		[NonSerialized] private double m_dLastRealtimeX = double.MinValue;
		[NonSerialized] internal long m_lLastBitOut = -1;
		[NonSerialized] private bool m_bTickStarted = false;
		[NonSerialized] private bool m_bLastValue = false;

		//*** Events ***\\
		/// <summary>
		/// The delegate to use for handlers that receive the OldDataDropped event.
		/// </summary>
		[Description("The delegate to use for handlers that receive the OldDataDropped event.")]
		public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedDigitalLineSeriesEventArgs e);

		/// <summary>
		/// Occurs when old data samples have been dropped.
		/// </summary>
		[field: NonSerialized]
		[Description("Occurs when old data samples have been dropped.")]
		public event OldDataDroppedEventHandler OldDataDropped;

		#region [** Constructor **]
		/// <summary>
		/// Default constructor.
		/// </summary>
		public DigitalLineSeries()
			: base()
		{
		}

		internal override void ImplDispose(ChartNode node)
		{
			ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY viewXY = this.m_Parent as ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY;
			if (this.m_bDisposeCompleted && viewXY != null && viewXY.m_listDigitalLineSeries != null)
			{
				viewXY.m_listDigitalLineSeries.Remove((DigitalLineSeries)node);
			}
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owner chart</param>
		/// <param name="axisX">X axis to use</param>
		/// <param name="axisY">Y axis to use</param>
		public DigitalLineSeries(ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY owner, ElvaRo.WinForms.Charting.Axes.AxisX axisX, ElvaRo.WinForms.Charting.Axes.AxisY axisY) : base(owner, axisX, axisY)
		{
		}
		#endregion
		protected override void Construct()
		{
			base.Construct();
			ResetDrawState();
		}

		#region [** Methods **]
		private void ResetRenderState()
		{
			naubo = 0;
			naubn = -1;
			naubm = false;
			naubw = -1;
		}
		private void ResetDrawState()
		{
			ResetRenderState();
			m_dTickStartX = double.NaN;
			m_dLastMarkX = double.NaN;
			m_currentKind = RectType.LowHigh;
			m_dLastBitX = double.NaN;
			m_iLastSegmentIndex = -1;
			m_iLastValueIndex = -1;
			m_iLastBitIndex = -1;
			m_iLastGroupWidth = -1;
			naubn = -1;
			m_dLastPointGain = double.NaN;
			m_dLastRealtimeX = double.MinValue;
		}
		/// <summary>
		/// Add a new chunk of bits to the Digital Series.
		/// </summary>
		/// <param name="data">Bit array to be added to the series.</param>
		/// <param name="invalidateChart">If true chart is invalidated and new data is drawn.</param>
		/// <returns>Bit count after adding new bits.</returns>
		public long AddBits(uint[] data, bool invalidateChart)
		{
			int pointsAdded = AddBlock(data, invalidateChart);
			// Returned count is in uints, so total bits are 32 per value; the 32L literal keeps
			// the multiply in long so large counts do not overflow int.
			m_lBitCount = pointsAdded * 32L;
			return m_lBitCount;
		}
		/// <summary>
		/// Gets bit value at specified zero based index.
		/// </summary>
		/// <param name="index">Zero based index of bit.</param>
		/// <returns>Value of bit.</returns>
		public bool GetSampleAtIndex(long index) { return this[index];}

		/// <summary>
		/// Gets bit value at specified zero based index.
		/// </summary>
		/// <param name="index">Zero based index of bit.</param>
		/// <returns>Value of bit.</returns>
		public bool this[long index]
		{
			get
			{
				int iSegmentIndex = this.nauar;
				// Bit index of the first bit in the oldest live segment; TryGetBit walks forward
				// from here through the circular segment list.
				long iValueIndex = this.naucj[iSegmentIndex] * 32L;
				bool result;
				bool indexFound = TryGetBit(index, ref iSegmentIndex, ref iValueIndex, out result);
				if (indexFound)
					return result;
				else
					throw new IndexOutOfRangeException(string.Format("Invalid index {0}", index));
			}
		}
		/// <summary>
		/// Clear series data. Data array and free lists are created anew.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			ResetDrawState();
			m_lBitCount = 0;
		}
		/// <summary>
		/// Find first trigger position of trigLevel after seekStartX. Note trigPosX is in seconds from the start of the signal.
		/// </summary>
		/// <param name="trigPosX">Actual X position of first trigger position. X is in time from the start of the signal in seconds</param>
		/// <param name="trigLevel">Trigger level to find first.</param>
		/// <param name="seekStartX">X position where trigger seek start.</param>
		/// <param name="seekEndX">X position where trigger seek end.</param>
		/// <param name="edge">Trigger edge</param>
		/// <returns>True if trigPosX is valid position, false if limit is reached.</returns>
		public bool SeekTriggerPos(out double trigPosX, double trigLevel, double seekStartX, double seekEndX, TriggeringEdge edge)
		{
			if (m_bDisposeCompleted) throw new ObjectDisposedException("DigitalLineSeries", "This object instance has already been disposed.");
			lock (m_lockPointsChanged)
			{
				if (this.nauby) throw new Exception("Collection has been modified by another thread. Current thread is: " + this.nauct);
				int iSegmentIndex, iSampleIndex;
				long iIndex = this.FindBitIndex(seekStartX, out iSegmentIndex, out iSampleIndex);
				if (iIndex < 0)
				{
					trigPosX = 0;
					return false;
				}
				return this.SeekTrigger(out trigPosX, iIndex, iSegmentIndex, trigLevel, seekStartX, seekEndX, edge);
			}
		}

		/// <summary>
		/// Get sample time stamp of sample at specified index in time.
		/// </summary>
		/// <param name="sampleIndex">Zero based index of sample.</param>
		/// <returns>Sample time stamp.</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal double GetTimeStamp(long sampleIndex)
		{
			// Bit index to time: index 0 lands on the first sample time stamp, each further bit
			// adds one sampling period. Example: at 1000 Hz, bit 2500 is FirstSampleTimeStamp +
			// 2.5 s.
			return (m_dFirstSampleTimeStamp + (sampleIndex / m_dSamplingFrequency));
		}

		/// <summary>
		/// Find first trigger position of trigLevel after startIndex. Note trigPosX is in seconds from the start of the signal.
		/// </summary>
		/// <param name="trigPosX">Actual X position of first trigger position. X is in time from the start of the signal in seconds</param>
		/// <param name="startIndex">Zero based bit index where to start finding trigger.</param>
		/// <param name="segmentIndex">Segment index of the start bit.</param>
		/// <param name="trigLevel">Trigger value to find first.</param>
		/// <param name="seekStartX">Seek start X position.</param>
		/// <param name="seekEndX">Seek end X position.</param>
		/// <param name="edge">Trigger edge</param>
		/// <returns>True if trigPosX is valid position, false if limit is reached.</returns>
		internal bool SeekTrigger(out double trigPosX, long startIndex, int segmentIndex, double trigLevel, double seekStartX, double seekEndX, TriggeringEdge edge)
		{
			long iPoint = this.naucj[segmentIndex] * 32L;
			// Starts one past the start bit so every tested bit has a previous bit to form an edge
			// with.
			for (long i = startIndex + 1; i < this.m_lBitCount; i++)
			{
				double X = this.GetTimeStamp(i);
				// Bits before the seek window are skipped; the first bit past seekEndX ends the
				// search.
				if (seekStartX <= X)
				{
					if (seekEndX < X)
					{
						break;
					}
					bool prevValue;
					bool hasPrev = this.TryGetBit(i - 1, ref segmentIndex, ref iPoint, out prevValue);
					bool curValue;
					bool hasCur = this.TryGetBit(i, ref segmentIndex, ref iPoint, out curValue);
					if (hasPrev && hasCur)
					{
						double y1 = prevValue ? this.m_dDigitalHigh : this.m_dDigitalLow;
						double y2 = curValue ? this.m_dDigitalHigh : this.m_dDigitalLow;
						if (edge == TriggeringEdge.Raising)
						{
							// Rising edge: previous level strictly below the trigger level and
							// current level at or above it. With Low 0 and High 5, any level in
							// (0, 5] matches a 0 to 1 transition.
							if (y1 < trigLevel && trigLevel <= y2)
							{
								trigPosX = X;
								return true;
							}
						}
						else
						{
							// Falling edge mirrors the rising test: previous level strictly above
							// the trigger level, current level at or below it.
							if (trigLevel < y1 && y2 <= trigLevel)
							{
								trigPosX = X;
								return true;
							}
						}
					}
				}
			}
			// No matching edge inside the window or the data; trigPosX is set to 0 only because it
			// is an out parameter.
			trigPosX = 0;
			return false;
		}
		/// <summary>
		/// Deletes points with a X value before the given value.
		/// This function is useful for FIFO style implementations.
		/// </summary>
		/// <param name="xValue">X value before which points are deleted.</param>
		/// <param name="compactMemory">Whether to try to compact memory usage by removing (by default true)</param>
		public void DeletePointsBeforeX(double xValue, bool compactMemory = true)
		{
			this.RemoveFromHead(xValue, uwnvz(xValue), compactMemory);
		}
		/// <summary>
		/// Get samples per pixel gain between two X values.
		/// </summary>
		/// <param name="fromX">Start X value.</param>
		/// <param name="toX">End X value.</param>
		/// <param name="scale">Pixel to value scale coefficient.</param>
		/// <returns>Samples per pixel gain.</returns>
		internal override double uwnvv(double fromX, double toX, float scale)
		{
			// Gain is index span divided by pixel span between the two X values, taken as an
			// absolute value because a reversed axis gives a negative pixel span.
			int iFrom = SeriesBaseXY.GetMinimumIndexFast(this, fromX, natwq);
			int iTo = SeriesBaseXY.GetMinimumIndexFast(this, toX, natwq);

			//Get corresponding points from array
			PointDouble2D ptFrom;
			uwnvk(iFrom, out ptFrom);
			PointDouble2D ptTo;
			uwnvk(iTo, out ptTo);

			//Pixel to value gain coefficient
			float fPrevCoord = natkp.xqrne(ptTo.m_X, false, null);
			float fCoord = natkp.xqrne(ptFrom.m_X, false, null);
			double dGain = (iTo - iFrom) / (fPrevCoord - fCoord);

			if (dGain < 0) dGain = -dGain; //always positive
			// Cached sample distance is the integer part of the gain, clamped to at least 1.
			int sampleDistance = (int)dGain;
			if (sampleDistance < 1) sampleDistance = 1;
			if (sampleDistance != naubw)
			{
				naubw = sampleDistance;
			}

			return dGain;
		}
		/// <summary>
		/// Get maximum time stamp of specified data segment.
		/// Digital signals can have 32 * segment length values.
		/// </summary>
		/// <param name="segmentIndex">Data segment index.</param>
		/// <returns>Time stamp of the last bit in the segment</returns>
		internal override double uwnvw(int segmentIndex)
		{
			// The segment start bit index is negative for an unused segment, which reports
			// MaxValue so it never falls inside a time range.
			long iBitIndex = this.naucj[segmentIndex] * 32L;
			if (iBitIndex < 0)
				return double.MaxValue;
			else
				return m_dFirstSampleTimeStamp + ((iBitIndex + (this.lockedBlocks[segmentIndex].Length * 32L) - 1) / m_dSamplingFrequency);
		}
		/// <summary>
		/// Length of one data segment.
		/// </summary>
		/// <returns>Length of one data segment</returns>
		internal override int GetPointCount()
		{
			return (this.lockedBlocks[this.nauar].Length);
		}
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal long GetSegmentBitLength(int segmentIndex)
		{
			// An unallocated segment has zero bit length; TryGetBit and TryGetPoint stop walking
			// when they reach one.
			if (this.lockedBlocks[segmentIndex] == null)
				return 0;
			return (this.lockedBlocks[segmentIndex].Length * 32L);
		}
		/// <summary>
		/// Removes specified number of segments.
		/// </summary>
		/// <param name="segmentCount">Segments count to remove.</param>
		internal override void uwnwa(int segmentCount)
		{
			base.uwnwa(segmentCount);
			// Whole removed segments are counted here as 32 bits each, and the first time stamp
			// moves forward by the same bit count so the remaining bits keep their absolute times.
			long iBits = segmentCount * 32L;
			this.m_lBitCount -= iBits;
			this.m_dFirstSampleTimeStamp += iBits / m_dSamplingFrequency;
			// Incremental draw resume points refer to old segment positions, so they are
			// invalidated and the next draw rebuilds from scratch.
			this.m_iLastSegmentIndex = -1;
			this.m_iLastValueIndex = -1;
			this.m_iLastBitIndex = -1;
			this.m_dLastPointGain = double.NaN;
		}
		/// <summary>
		/// Get value at specified position in data.
		/// </summary>
		/// <param name="segmentIndex">Zero based index of segment cluster</param>
		/// <param name="valueIndex">Zero based index of cell in segment cluster.</param>
		/// <returns>Value of this index.</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal override double uwnvm(int segmentIndex, int valueIndex)
		{
			return (this.lockedBlocks[segmentIndex][valueIndex]);
		}
		/// <summary>
		/// Get point at specified index for digital line series.
		/// </summary>
		/// <param name="segmentIndex">Series sample segment index.</param>
		/// <param name="valueIndex">Value index in segment</param>
		/// <param name="bitIndex">Data point index</param>
		/// <returns>Data point.</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal PointDouble2D GetPointAt(int segmentIndex, int valueIndex, long bitIndex)
		{
			// Bit n of the whole series lives at bit n mod 32 of its uint, least significant bit
			// first.
			bool value = ((this.lockedBlocks[segmentIndex][valueIndex] & (1 << (int)(bitIndex % 32L))) != 0);

			if (value)
			{
				return new PointDouble2D(GetTimeStamp(bitIndex), m_dDigitalHigh);
			}
			else
			{
				return new PointDouble2D(GetTimeStamp(bitIndex), m_dDigitalLow);
			}
		}
		/// <summary>
		/// Get data segment length.
		/// </summary>
		/// <param name="data">Data Array</param>
		/// <returns>Length of data segment</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal override int uwnvy(uint[] data)
		{
			if (data == null)
			{
				return (0);
			}
			return (data.Length);
		}
		/// <summary>
		/// Initialise function is called from constructor and Clear method.
		/// Internal series data structure is reinitialised.
		/// </summary>
		internal override void uwnvt()
		{
			base.uwnvt(); //base invalidates graph
			this.lockedBlocks = new uint[this.nauaq][];
		}
		/// <summary>
		/// Get earliest timestamp.
		/// </summary>
		/// <returns>TimeStamp.</returns>
		internal override double mjlpm()
		{
			return (m_dFirstSampleTimeStamp);
		}
		/// <summary>
		/// Get the maximum X value from the last data point.
		/// </summary>
		/// <returns>The X value for the last data point.</returns>
		internal override double inhxa()
		{
			// The X of the last bit, looked up through the segment walk rather than computed from
			// the count.
			PointDouble2D lastPoint = this.GetPoint(this.m_lBitCount - 1);

			return lastPoint.m_X;
		}
		/// <summary>
		/// Gets the X value of a data point at the specified index.
		/// </summary>
		/// <param name="index">The index of the data point in the collection.</param>
		/// <returns>The X value of a data point.</returns>
		internal override double GetPointY(int index)
		{
			PointDouble2D point = GetPoint((long)index);

			return point.m_X;
		}
		/// <summary>
		/// Clip draw data for rendering, contained by group X range.
		/// </summary>
		/// <param name="xGroupMin">Group X range minimum value.</param>
		/// <param name="xGroupMax">Group X range maximum value.</param>
		/// <param name="groupIndex">Group index.</param>
		internal override void uwnvq(double xGroupMin, double xGroupMax, int groupIndex)
		{
			base.uwnvq(xGroupMin, xGroupMax, groupIndex);
			_ = this.natja;

			if (this.IsHighlighted())
			{
				if (this.m_mouseHighlight == ElvaRo.WinForms.Charting.Highlight.Blink)
				{
					_ = this.m_Chart.lmtby;
					return;
				}
				ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient);
			}
		}
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		internal long GetBitIndexInSegment(int segmentIndex, double x)
		{
			// Times at or before the first sample, or before this segment, map to bit 0.
			if (x <= this.m_dFirstSampleTimeStamp)
			{
				return 0;
			}
			long iIndex = this.naucj[segmentIndex] * 32L;
			double fTs1 = this.GetTimeStamp(iIndex);
			if (x < fTs1)
			{
				return 0;
			}
			uint[] ints = this.lockedBlocks[segmentIndex];
			long indexOfLastBit = (iIndex + (ints.Length * 32L) - 1);
			double fTs2 = this.GetTimeStamp(indexOfLastBit);
			// Times at or after the segment's last bit clamp to that last bit.
			if (fTs2 <= x)
			{
				return (iIndex + (ints.Length * 32) - 1);
			}
			// Truncates toward the earlier bit. Example: segment starting at 10 s, 100 Hz, x =
			// 10.057 gives segment start bit + 5.
			return ((long)(iIndex + ((x - fTs1) * m_dSamplingFrequency)));
		}

		internal long FindBitIndex(double x, out int segmentIndex, out int valueIndex)
		{
			valueIndex = 0;
			// Empty series or time before the data maps to bit 0 of the oldest segment.
			if ((x <= m_dFirstSampleTimeStamp) || (this.m_lBitCount < 1))
			{
				segmentIndex = this.nauar;
				return (0);
			}
			// Time past the last bit clamps to the last bit in the newest segment.
			if (this.GetTimeStamp(this.m_lBitCount - 1) < x)
			{
				segmentIndex = (this.inhwd());
				valueIndex = this.lockedBlocks[segmentIndex].Length - 1;
				return (this.m_lBitCount - 1);
			}
			int min = this.nauar;
			int max = (this.inhwd());
			// The circular buffer has wrapped, so the sorted range is split in two; pick the half
			// that contains x before the binary search.
			if (max < min)
			{
				double fTs0 = this.m_dFirstSampleTimeStamp + (this.naucj[0] * 32d / m_dSamplingFrequency);
				double fTs1 = this.m_dFirstSampleTimeStamp + ((this.naucj[max] * 32d + this.lockedBlocks[max].Length * 32d) / m_dSamplingFrequency);
				if ((fTs0 <= x) && (x <= fTs1))
				{
					min = 0;
				}
				else
				{
					max = (this.nauaq - 1);
				}
			}
			while (min < max)
			{
				// The upper midpoint with min = mid finds the last segment whose start time is at
				// or before x; the lower midpoint would loop forever when max = min + 1.
				int mid = (min + max + 1) / 2;
				double fTs = this.m_dFirstSampleTimeStamp + (this.naucj[mid] * 32d / m_dSamplingFrequency);
				if (x < fTs)
				{
					max = mid - 1;
				}
				else
				{
					min = mid;
				}
			}
			segmentIndex = min;
			return (this.GetBitIndexInSegment(segmentIndex, x));
		}
		internal override int uwnvz(double x)
		{
			return (-1);
		}
		#region [** IDataReader **]
		/// <summary>
		/// Get point timestamp ("X" coordinate) at specified zero based index.
		/// </summary>
		/// <param name="index">Zero based point index.</param>
		/// <returns>Timestamp, or NaN if index is not valid.</returns>
		double IDataReader.ycjiy(int index)
		{
			PointDouble2D result;

			if (this.uwnvk(index, out result))
			{
				return result.m_X;
			}
			else
			{
				return double.NaN;
			}
		}
		/// <summary>
		/// Get point "Y" coordinate at specified zero based index.
		/// </summary>
		/// <param name="index">Zero based point index.</param>
		/// <returns>Y value, or NaN if index is not valid.</returns>
		double IDataReader.ycjiz(int index)
		{
			double result;
			if (this.inhwe(index, out result))
			{
				return result;
			}
			else
			{
				return double.NaN;
			}
		}
		/// <summary>
		/// Point total count.
		/// </summary>
		/// <returns>Total number of points in series.</returns>
		int IDataReader.ycjja()
		{
			return this.natwq;
		}
		#endregion
		#region [** Rendering **]
		/// <summary>
		/// Get line width in normalized coordinates.
		/// </summary>
		/// <param name="coord">Pixel value.</param>
		/// <param name="value">Data value.</param>
		/// <param name="scale">Pixel scale.</param>
		/// <returns>Width in normalized coordinates.</returns>
		internal override float uwnvn(float coord, double value, float scale)
		{
			// Fixed width of two pixels in normalized units, independent of the value.
			return 2.0f / scale;
		}
		/// <summary>
		/// Convert a value to normalized coordinate.
		/// </summary>
		internal override float uwnvo(float width, float gain, float offset, double value, double axisMin, double range, float scale)
		{
			// Maps a value into the -1 to 1 normalized range of the render target, shifted by the
			// pixel offset.
			return -1f + (float)(2d * ((offset / width) + ((value - axisMin) / (range) * gain)));
		}
		#endregion
		#region [** Mouse **]
		/// <summary>
		/// Gets minimum and maximum Y values within given X range.
		/// </summary>
		/// <param name="yMin">yMin to set.</param>
		/// <param name="yMax">yMax to set.</param>
		/// <param name="xRangeMin">xRangeMin to set.</param>
		/// <param name="xRangeMax">xRangeMax to set.</param>
		/// <param name="ignoreZeros">Not used by this series.</param>
		/// <returns>True if min max found inside given X range.</returns>
		public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
		{
			if (m_bDisposeCompleted) throw new ObjectDisposedException("DigitalLineSeries", "This object instance has already been disposed.");
			if (this.m_lBitCount < 1)
			{
				yMin = double.NaN;
				yMax = double.NaN;
				return false;
			}
			int segIndex1, segSampleIndex1;
			long iIndex1 = this.FindBitIndex(xRangeMin, out segIndex1, out segSampleIndex1);
			// A negative index from the search falls back to the very first bit.
			if (iIndex1 < 0)
			{
				iIndex1 = 0;
				segIndex1 = 0;
				segSampleIndex1 = 0;
			}
			bool b1 = false;
			bool b2 = false;
			bool value;
			int segIndex2, segSampleIndex2;
			long iIndex2 = this.FindBitIndex(xRangeMax, out segIndex2, out segSampleIndex2);
			// Start bit of the first segment, advanced by TryGetBit as it crosses segment
			// boundaries.
			long iPreviousSegmentStartSample = this.naucj[segIndex1] * 32;
			for (long uIndex = iIndex1; uIndex <= iIndex2; uIndex++)
			{
				if (this.TryGetBit(uIndex, ref segIndex1, ref iPreviousSegmentStartSample, out value))
				{
					if (value)
						b2 = true;
					else
						b1 = true;
					// Once both levels have been seen the range cannot widen, so the scan stops
					// early.
					if (b1 & b2)
						break;
				}
			}
			// Only low seen gives Low..Low; only high gives High..High; both give Low..High. With
			// no readable bit at all the range is reported as High..Low.
			yMin = (b1) ? m_dDigitalLow : m_dDigitalHigh;
			yMax = (b2) ? m_dDigitalHigh : m_dDigitalLow;
			return (true);
		}
		/// <summary>
		/// Get bit value.
		/// </summary>
		/// <param name="bitIndex">Zero based bit index</param>
		/// <param name="segmentIndex">Starting segment index in series cluster, updated to the segment of the bit.</param>
		/// <param name="segmentStart">Bit index of the segment start, updated with the segment index.</param>
		/// <param name="value">Return value, false if not within series</param>
		/// <returns>True if there is value to return at index, false if index exceeds series length</returns>
		private bool TryGetBit(long bitIndex, ref int segmentIndex, ref long segmentStart, out bool value)
		{
			value = false;
			// Indexes at or past the bit count are rejected before any segment is touched.
			if (this.m_lBitCount <= bitIndex)
			{
				return false;
			}
			int testSegmentIndex = segmentIndex;
			long testDataLength = this.GetSegmentBitLength(testSegmentIndex);
			// Walks forward through the ring of segments, wrapping to segment 0 after the last,
			// until it reaches the one holding the bit or an empty segment.
			while (0 < testDataLength)
			{
				if (bitIndex < (segmentStart + testDataLength))
				{
					segmentIndex = testSegmentIndex;
					// uint within the segment is the bit offset divided by 32; the bit within the
					// uint is the absolute index mod 32, which matches because segment starts are
					// multiples of 32.
					uint dataItem = this.lockedBlocks[testSegmentIndex][(bitIndex - segmentStart) / 32];
					int indexInItem = (int)(bitIndex % 32);
					value = ((dataItem & (1 << indexInItem)) == 0) ? false : true;
					return true;
				}
				segmentStart += testDataLength;
				testSegmentIndex++;
				if (this.nauaq <= testSegmentIndex)
				{
					testSegmentIndex = 0;
				}
				testDataLength = this.GetSegmentBitLength(testSegmentIndex);
			}
			return false;
		}
		/// <summary>
		/// Get point value.
		/// </summary>
		/// <param name="bitIndex">Zero based point index</param>
		/// <param name="segmentIndex">Starting segment index in series cluster, updated to the segment of the point.</param>
		/// <param name="valueOffset">Value offset, increased by the values of skipped segments.</param>
		/// <param name="point">Return value, NaN point if not within series</param>
		/// <param name="clip">If true clip to segment limits.</param>
		/// <returns>True if there is value to return at index, false if index exceeds series length</returns>
		internal bool TryGetPoint(long bitIndex, ref int segmentIndex, ref int valueOffset, out PointDouble2D point, bool clip)
		{
			point = new PointDouble2D(double.NaN, double.NaN);

			if (this.m_lBitCount <= bitIndex)
			{
				return false;
			}
			int testSegmentIndex = segmentIndex;
			// Segment start is recomputed from the segment's own start value, not from
			// valueOffset, so callers may pass any valueOffset.
			long finalSegmentStartFromIndex = this.naucj[segmentIndex] * 32; //bit
			long testDataLength = this.GetSegmentBitLength(testSegmentIndex);
			while (0 < testDataLength)
			{
				if (bitIndex < (finalSegmentStartFromIndex + testDataLength))
				{
					segmentIndex = testSegmentIndex;
					long indexInSegmentValueData = (bitIndex - finalSegmentStartFromIndex) / 32;
					point = this.GetPointAt(testSegmentIndex, (int)indexInSegmentValueData, bitIndex);
					// Clip keeps the Y value inside the Y axis range when segment limiting is on.
					if (clip)
					{
						if (point.m_Y < this.natkq.m_dMinimum)
							point.m_Y = this.natkq.m_dMinimum;
						else if (this.natkq.m_dMaximum < point.m_Y)
							point.m_Y = this.natkq.m_dMaximum;
					}
					return true;
				}
				finalSegmentStartFromIndex += testDataLength;
				valueOffset += (int)(testDataLength / 32); //index in array
				testSegmentIndex++;
				if (this.nauaq <= testSegmentIndex)
				{
					testSegmentIndex = 0;
				}
				testDataLength = this.GetSegmentBitLength(testSegmentIndex);
			}
			return false;
		}
		/// <summary>
		/// Get segment index and relative position in segment starting from zero index in segment.
		/// </summary>
		/// <param name="bitIndex">Absolute index in sample data array</param>
		/// <param name="segmentIndex">Segment number</param>
		/// <param name="valueIndex">Value index in segment</param>
		/// <returns>True if index is within series</returns>
		internal bool TryGetSegmentPosition(long bitIndex, out int segmentIndex, out int valueIndex)
		{
			segmentIndex = -1;
			valueIndex = -1;
			int indexLowerLimit = this.nauar;
			// Index of the newest used segment in the ring; a smaller value than the oldest means
			// the live segments wrap past the array end.
			int indexUpperLimit = (indexLowerLimit + this.nauat - 1) % this.nauaq;
			if (indexUpperLimit < indexLowerLimit)
			{
				//circular check
				if ((this.naucj[0] * 32L) <= bitIndex && bitIndex <= ((this.naucj[indexUpperLimit] * 32L) + this.GetSegmentBitLength(indexUpperLimit) - 1))
				{
					//in 0 - indexUpperLimit
					indexLowerLimit = 0;
				}
				else if ((this.naucj[indexLowerLimit] * 32L) <= bitIndex && bitIndex <= ((this.naucj[(this.nauaq - 1)] * 32L) + this.GetSegmentBitLength((this.nauaq - 1)) - 1))
				{
					//in indexLowerLimit - last segment
					indexUpperLimit = (this.nauaq - 1);
				}
				else
				{
					return false; //not found
				}
			}
			while (indexLowerLimit < indexUpperLimit)
			{
				// Upper midpoint binary search for the last segment starting at or before the bit,
				// as in FindBitIndex.
				int middle = (indexLowerLimit + indexUpperLimit + 1) / 2;
				if (bitIndex < (this.naucj[middle] * 32L))
				{
					indexUpperLimit = middle - 1;
				}
				else
				{
					indexLowerLimit = middle;
				}
			}
			segmentIndex = indexLowerLimit;
			valueIndex = (int)((bitIndex - (this.naucj[segmentIndex] * 32L)) / 32);
			// The uint index is clamped into the segment so a bit past its end still returns a
			// valid position.
			if (this.lockedBlocks[segmentIndex].Length <= valueIndex)
			{
				valueIndex = (int)(this.lockedBlocks[segmentIndex].Length - 1);
			}
			if (valueIndex < 0)
			{
				valueIndex = 0;
			}
			return (true);
		}
		/// <summary>
		/// Get segment index and relative position of sample at specified time stamp.
		/// </summary>
		/// <param name="timeStamp">Time stamp</param>
		/// <param name="valueIndex">Value index in segment</param>
		/// <returns>Segment index, or -1 if not within series</returns>
		private int FindSegmentAtTime(double timeStamp, out int valueIndex)
		{
			// Time to absolute bit index by truncation; times before the first sample return the
			// oldest segment at uint 0.
			long absIndex = (long)((timeStamp - this.m_dFirstSampleTimeStamp) * m_dSamplingFrequency);
			if (absIndex < 0)
			{
				valueIndex = 0;
				return (this.nauar);
			}
			int iSeries;
			if (this.TryGetSegmentPosition(absIndex, out iSeries, out valueIndex))
			{
				return iSeries;
			}
			else
			{
				valueIndex = -1;
				return (-1);
			}
		}
		/// <summary>
		/// Copy draw rectangle at specified index to given array.
		/// </summary>
		/// <param name="rect">Target array.</param>
		/// <param name="index">Draw data index.</param>
		private double[] CopyRect(double[] rect, int index)
		{
			rect[0] = this.naubk[index, 0];
			rect[1] = this.naubk[index, 1];
			rect[2] = this.naubk[index, 2];
			rect[3] = this.naubk[index, 3];
			return rect;
		}
		private double[] GetRect(int index)
		{
			return new double[] { this.naubk[index, 0], this.naubk[index, 1], this.naubk[index, 2], this.naubk[index, 3] };
		}
		[Description("Series bools. Each uint contains 32 bits corresponding to bool.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public uint[][] Digits { set {if (m_bDisposeCompleted) throw new ObjectDisposedException("DigitalLineSeries", "This object instance has already been disposed."); this.SetLockedBlocks(value, false); ExecPropertyChanged(this, this, 32u, ""); } }
		/// <summary>
		/// Prepare draw data for the data points in the specified range.
		/// </summary>
		/// <param name="minX">Minimum X-value</param>
		/// <param name="maxX">Maximum X-value</param>
		/// <param name="groupIndex">Time group index.</param>
		/// <param name="updateMode">Update mode.</param>
		internal void PrepareDrawData(double minX, double maxX, int groupIndex, int updateMode)
		{
			nauch = true;
			if (this.nauat < 1)
			{
				return;
			}
			int fTimeGrp = (int)natkp.xqrne((minX + maxX) / 2, false, null);
			Lcal xAxisTimeGroup;
			if (!natkp.HasScales() || !natkp.ConvertScreenToAxisValue(fTimeGrp, groupIndex, out xAxisTimeGroup))
			{
				xAxisTimeGroup = natkp.navbu;
			}
			int t_vTimePixelDistance = (int)xAxisTimeGroup.oqoit.Width;
			double[] t_vPixelsToValues;
			natkp.CoordsToValues(new int[] { (int)natkp.navbu.oqoit.Left, (int)natkp.navbu.oqoit.Right }, out t_vPixelsToValues, false);
			double dPointGain = (t_vPixelsToValues[1] - t_vPixelsToValues[0]) / natkp.navbu.oqoit.Width;
			if (dPointGain < 0)
				dPointGain *= -1; // get abs
			double gainChangeLog = Math.Log10(Math.Abs(dPointGain - this.m_dLastPointGain));
			// The draw data is rebuilt when nothing exists yet, the group width changed, or the
			// samples-per-pixel gain changed by more than 1e-6. Example: gain 0.01 to 0.0100001
			// gives log10 = -7, so no rebuild; an identical gain gives negative infinity, also no
			// rebuild.
			if ((this.naubk == null) || (this.m_iLastGroupWidth != t_vTimePixelDistance) || double.IsNaN(this.m_dLastPointGain) || (double.NegativeInfinity < gainChangeLog && -6 < gainChangeLog))
			{
				this.m_iLastGroupWidth = t_vTimePixelDistance;
				this.inhwi(t_vTimePixelDistance);
				naucg = true;
				this.m_iLastSegmentIndex = -1;
				this.m_dLastPointGain = dPointGain;
				this.m_dLastRealtimeX = double.MinValue;
				int arrayCount = this.naubk.GetLength(0);
				if ((m_segmentKinds == null) || (m_segmentKinds.Length != arrayCount))
				{
					m_segmentKinds = new RectType[arrayCount];
				}
			}
			int arrayFinalIndex = this.naubk.GetLength(0) - 1;
			int arrayIndex = this.naubn + 1;
			// The draw array is a ring; writing past its end wraps to 0 and marks it as full.
			if (arrayFinalIndex < arrayIndex)
			{
				arrayIndex = 0;
				this.naubm = true;
			}

			// A view range ending before the oldest stored draw X means the view moved backwards,
			// which forces a full rebuild.
			bool spanOrderRev = (maxX <= this.naubk[this.naubj, 0]);
			naucg |= (t_vTimePixelDistance != this.naubr || natkp.m_enumScrollMode != this.naubs || natkp.m_bReversed != this.naubt) | spanOrderRev;
			// In realtime mode for group 0, when the view is still behind both the scroll position
			// and the last drawn realtime X, the existing draw data is reused without new bits.
			if (naucg || updateMode != 2 || groupIndex != 0 || !(maxX < natkp.m_dScrollPos) || !(maxX < this.m_dLastRealtimeX))
			{
				if (this.nauco || naucg || !(maxX <= this.m_dLastBitX))
				{
					this.naubr = t_vTimePixelDistance;
					this.naubs = natkp.m_enumScrollMode;
					this.naubt = natkp.m_bReversed;
					this.naucc = minX;
					this.naucd = maxX;
					int wantedEndSegIndex = this.m_iLastSegmentIndex;
					int wantedEndValueIndex = this.m_iLastValueIndex;
					int wantedEndBitIndex = this.m_iLastBitIndex;
					bool prevValue = this.m_bLastValue;
					bool startFound = 0 <= this.m_iLastSegmentIndex;
					// Without a saved resume point, or when a rebuild is forced, drawing restarts
					// from the bit at minX.
					if (startFound == false || naucg)
					{
						this.ResetDrawState();

						if (maxX < this.m_dFirstSampleTimeStamp)
						{
							this.naubo = 0;
							return;
						}
						wantedEndSegIndex = this.FindSegmentAtTime(minX, out wantedEndValueIndex);
						if (wantedEndSegIndex < 0)
						{
							this.naubo = 0;
							return;
						}
						// Time of the first bit of the uint found at minX; the bit within it is
						// the offset from there, floored at 0.
						double fSegTs1 = this.m_dFirstSampleTimeStamp + ((naucj[wantedEndSegIndex] + wantedEndValueIndex) * 32L) / m_dSamplingFrequency;
						wantedEndBitIndex = (int)((minX - fSegTs1) * m_dSamplingFrequency);
						if (wantedEndBitIndex < 0)
						{
							wantedEndBitIndex = 0;
						}
						this.m_dTickStartX = double.NaN;
						this.m_dLastMarkX = double.NaN;
						this.m_bTickStarted = false;
						this.m_currentKind = RectType.Undefined;
						this.m_dLastBitX = double.NaN;
						this.naubm = false;
						this.naubn = 0;
						arrayIndex = this.naubn;
						this.m_iLastGroupWidth = t_vTimePixelDistance;
						this.m_dLastPointGain = dPointGain;
						startFound = false;
					}

					int endSampleIdx;
					int endSegIndex = this.FindSegmentAtTime(maxX, out endSampleIdx);

					int maxBitIndex;
					if (endSegIndex < 0)
					{
						endSegIndex = (this.nauas - 1);
						if (endSegIndex < 0)
						{
							endSegIndex = (this.nauaq - 1);
						}
						endSampleIdx = this.lockedBlocks[endSegIndex].Length - 1;
						maxBitIndex = 31;
					}
					else
					{
						// Time just after the last bit of the uint at maxX; if maxX is beyond it
						// the whole uint is drawn.
						double fSegTs1 = this.m_dFirstSampleTimeStamp + ((naucj[endSegIndex] + endSampleIdx + 1) * 32L) / m_dSamplingFrequency;
						if (fSegTs1 <= maxX)
						{
							maxBitIndex = 31;
						}
						else
						{
							maxBitIndex = (int)((maxX - fSegTs1) * m_dSamplingFrequency);
							// A non-positive or out-of-range bit offset falls back to drawing all
							// 32 bits of the last uint.
							if (maxBitIndex <= 0 || 31 < maxBitIndex)
							{
								maxBitIndex = 31;
							}
						}
					}

					// Nothing new since the last call: the resume point already equals the end
					// position.
					if (endSegIndex == wantedEndSegIndex && endSampleIdx == wantedEndValueIndex && wantedEndBitIndex == maxBitIndex)
					{
						return;
					}
					if (startFound == false)
					{
						// On a fresh start the level of the start bit seeds the previous value so
						// the first real edge is detected correctly.
						prevValue = (this.lockedBlocks[wantedEndSegIndex][wantedEndValueIndex] & (1 << wantedEndBitIndex)) != 0;
					}

					double X = this.m_dFirstSampleTimeStamp + (((this.naucj[wantedEndSegIndex] + wantedEndValueIndex) * 32L) + wantedEndBitIndex) / m_dSamplingFrequency;

					//continue from the bit after the start bit
					bool dataEnded = false;
					// Advance past the start bit, carrying into the next uint and next segment and
					// wrapping at the segment array end; reaching the newest segment index means
					// there is no more data.
					wantedEndBitIndex++;
					if (31 < wantedEndBitIndex)
					{
						wantedEndBitIndex = 0;
						wantedEndValueIndex++;
						if (this.lockedBlocks[wantedEndSegIndex].Length <= wantedEndValueIndex)
						{
							wantedEndValueIndex = 0;
							wantedEndSegIndex++;
							if (this.nauaq <= wantedEndSegIndex)
							{
								wantedEndSegIndex = 0;
							}
							if (wantedEndSegIndex == this.nauas)
							{
								dataEnded = true;
							}
						}
					}

					if (!dataEnded)
					{
						if (double.IsNaN(this.m_dLastMarkX))
						{
							this.m_dLastMarkX = X;
						}

						if (startFound == false)
						{
							// The first level is opened as a one-sample-wide horizontal run at the
							// start bit.
							double testout = X + (1 / m_dSamplingFrequency);
							if (prevValue)
							{
								this.m_currentKind = RectType.High;
								this.inhwg(ref arrayIndex, X, testout, naubq, X, m_dDigitalHigh, testout, m_dDigitalHigh, true);
								this.m_segmentKinds[naubn] = RectType.High;
							}
							else
							{
								this.m_currentKind = RectType.Low;
								this.inhwg(ref arrayIndex, X, testout, naubq, X, m_dDigitalLow, testout, m_dDigitalLow, true);
								this.m_segmentKinds[naubn] = RectType.Low;
							}
						}

						int startBitIndex = wantedEndBitIndex;
						int segIndex = wantedEndSegIndex;
						while (true)
						{
							if (segIndex == this.nauaq)
							{
								segIndex = 0;
							}
							int maxValueIndex = (segIndex != endSegIndex) ? this.lockedBlocks[segIndex].Length - 1 : endSampleIdx;
							for (int valueIndex = wantedEndValueIndex; valueIndex <= maxValueIndex; valueIndex++)
							{
								int maxBitIdx = (segIndex == endSegIndex && valueIndex == endSampleIdx) ? maxBitIndex : 31;
								double fSegmentStartTs = this.m_dFirstSampleTimeStamp + (((this.naucj[segIndex] + valueIndex) * 32.0) / m_dSamplingFrequency);
								uint allBits = this.lockedBlocks[segIndex][valueIndex];
								bool value = (allBits == uint.MaxValue);
								// A whole uint of all zeros or all ones has no edge, so it is
								// added as a single step at its start instead of 32.
								if (startBitIndex == 0 && maxBitIdx == 31 && (allBits == 0 || value))
								{
									//optimized for 0x00000000 and 0xffffffff
									this.m_dLastBitX = fSegmentStartTs + (maxBitIdx / this.m_dSamplingFrequency);
									this.AddBitToDrawData(ref prevValue, ref arrayIndex, dPointGain, fSegmentStartTs, value);
								}
								else
								{
									for (int bitIndex = startBitIndex; bitIndex <= maxBitIdx; bitIndex++)
									{
										value = ((allBits & (1 << bitIndex)) != 0);
										double curBitTs = fSegmentStartTs + (bitIndex / m_dSamplingFrequency);
										this.m_dLastBitX = curBitTs;
										this.AddBitToDrawData(ref prevValue, ref arrayIndex, dPointGain, curBitTs, value);
									}
									// Only the first uint starts mid-word; later uints are read
									// from bit 0.
									startBitIndex = 0;
								}
							}
							wantedEndValueIndex = 0;
							if (segIndex == endSegIndex)
							{
								break;
							}
							segIndex++;
						}
						// Only realtime mode for group 0 records the last drawn X used to skip
						// redraws.
						if (updateMode == 2 && groupIndex == 0)
						{
							this.m_dLastRealtimeX = this.m_dLastBitX;
						}
						// The resume point lets the next call continue from the last drawn bit
						// instead of redrawing the whole range.
						this.m_iLastSegmentIndex = endSegIndex;
						this.m_iLastValueIndex = endSampleIdx;
						this.m_iLastBitIndex = maxBitIndex;
						this.m_bLastValue = prevValue;
						this.nauco = false;
						naucg = false;
					}
				}
			}
			nauce = natkp.m_activeFormatInfo.wpasf;
			if (natkp.m_bReversed)
			{
				nauce = -nauce;
				naubu = natkp.navbu.oqoit.Right;
			}
			else
			{
				naubu = natkp.navbu.oqoit.Left;
			}

			float topCoord;
			float heightFloat;
			natkq.GetGraphSegmentTopAndHeight(out topCoord, out heightFloat);
			//value range -1 to 1, 1 = top of graph, -1 = bottom of graph

			naucf = -heightFloat / (natkq.m_dMaximum - natkq.m_dMinimum);
			naubv = topCoord;
			if (natkq.m_bReversed)
			{
				naucf = -naucf;
			}
			else
			{
				naubv += heightFloat;
			}
			// naubn ends on the last written draw entry; once the ring has wrapped, naubj points
			// to the oldest entry just after it.
			if (arrayIndex != this.naubn)
			{
				naubn = arrayIndex - 1;
				if (naubn < 0)
				{
					naubn = arrayFinalIndex;
				}
				if (this.naubm)
				{
					naubj = naubn + 1;
					if (arrayFinalIndex < naubj)
					{
						naubj = 0;
					}
				}
			}
			this.inhwk(minX);

			// Draw data that lies entirely outside minX..maxX is marked as having nothing to
			// render.
			if (maxX < this.naubk[this.nauay, 0])
			{
				this.naubo = 0;
			}
			if (this.naubk[this.naubn, 2] < minX)
			{
				this.naubo = 0;
			}
		}
		private void AddBitToDrawData(ref bool lastValue, ref int arrayIndex, double pointGain, double x, bool value)
		{
			//when previous and current values are the same, only extend the current tick

			if (value == lastValue)
			{
				//no y value change
				if (pointGain < this.m_dLastBitX - this.m_dLastMarkX)
				{
					m_bTickStarted = false; //let's say it's only "part"
					if (this.m_currentKind == RectType.LowHigh)
					{
						if (value)
						{
							this.m_currentKind = RectType.High;
							this.inhwg(ref arrayIndex, m_dLastMarkX, m_dLastBitX, naubq, m_dLastMarkX, m_dDigitalHigh, m_dLastBitX, m_dDigitalHigh, true);
							this.m_segmentKinds[this.naubn] = RectType.High;
						}
						else
						{
							this.m_currentKind = RectType.Low;
							this.inhwg(ref arrayIndex, m_dLastMarkX, m_dLastBitX, naubq, m_dLastMarkX, m_dDigitalLow, m_dLastBitX, m_dDigitalLow, true);
							this.m_segmentKinds[this.naubn] = RectType.Low;
						}
					}
					else
					{
						this.naubk[naubn, 2] = this.m_dLastBitX;
					}
				}
			}
			else
			{
				//different value tick start as well
				if (this.m_bTickStarted == false || pointGain < this.m_dLastBitX - this.m_dLastMarkX)
				{
					//mark previous to last position
					this.naubk[naubn, 2] = x;

					//start new tick
					this.m_bTickStarted = true;
					this.m_dTickStartX = x;
					this.m_currentKind = RectType.LowHigh;
					// A vertical transition from High to Low at x, followed by the horizontal run
					// of the new level.
					this.inhwg(ref arrayIndex, x, x, naubq, x, this.m_dDigitalHigh, x, this.m_dDigitalLow, true);
					this.m_segmentKinds[this.naubn] = RectType.LowHigh;
					this.m_dLastMarkX = this.m_dLastBitX;

					if (value)
					{
						this.m_currentKind = RectType.High;
						this.inhwg(ref arrayIndex, x, m_dLastBitX, naubq, x, m_dDigitalHigh, m_dLastBitX, m_dDigitalHigh, true);
						this.m_segmentKinds[this.naubn] = RectType.High;
					}
					else
					{
						this.m_currentKind = RectType.Low;
						this.inhwg(ref arrayIndex, x, m_dLastBitX, naubq, x, m_dDigitalLow, m_dLastBitX, m_dDigitalLow, true);
						this.m_segmentKinds[this.naubn] = RectType.Low;
					}
				}
				else if (this.m_currentKind == RectType.Low || this.m_currentKind == RectType.High)
				{
					//if same y value so far and up / down lines have a gap, raise center line
					if (this.naubk[naubn, 2] - this.naubk[naubn, 0] < pointGain)
					{
						this.m_currentKind = RectType.LowHigh;

						this.naubk[naubn, 1] = this.m_dDigitalHigh;
						this.naubk[naubn, 3] = this.m_dDigitalLow;
						this.naubk[naubn, 2] = x;
						this.m_segmentKinds[this.naubn] = RectType.LowHigh;
					}
					else
					{
						this.naubk[naubn, 2] = x;
						this.inhwg(ref arrayIndex, x, x, naubq, x, m_dDigitalHigh, x, m_dDigitalLow, true);
					}
				}
				else
				{
					this.naubk[naubn, 2] = x;
				}
				//mark latest x position
				this.m_dLastMarkX = this.m_dLastBitX;

				lastValue = value;
			}
		}
		internal override void FreeDrawData(bool okToNotFreeAfterDataSet = false)
		{
			base.FreeDrawData(okToNotFreeAfterDataSet);
			// Only the data-set path also clears the resume point so the next draw starts over.
			if (okToNotFreeAfterDataSet == true)
			{
				this.ResetDrawState();
				this.m_iLastSegmentIndex = -1;
				this.m_iLastValueIndex = -1;
				this.m_iLastBitIndex = -1;
			}
		}
		#endregion
		#endregion
		#region [** Non-rendering **]

		#region [ ACTIONS ]
		/// <summary>
		/// Update maximum X range from data.
		/// </summary>
		internal override void mjlqe()
		{
			if (this.lockedBlocks != null && 0 < this.m_lBitCount)
			{
				// The modified-by-another-thread flag is cleared around the last point lookup and
				// then restored.
				bool s = this.nauby;
				this.nauby = false;
				PointDouble2D ptLast = this.GetPoint(this.m_lBitCount - 1);
				this.nauck.XMax = ptLast.m_X;
				this.nauby = s;
			}
		}
		/// <summary>
		/// Check mouse is hovering above series line
		/// </summary>
		/// <param name="x">X coord in pixels</param>
		/// <param name="y">Y coord in pixels</param>
		/// <param name="useDIP">Tells whether DIP scaling is taken in account or not</param>
		/// <returns>True if line hovered on</returns>
		public override bool IsPositionOver(int x, int y, bool useDIP = true)
		{
			if (m_bDisposeCompleted) throw new ObjectDisposedException("DigitalLineSeries", "This object instance has already been disposed.");
			if (useDIP) y = (int)DpiHelper.DipToPx(y, false);
			double vX, vY;
			if (this.m_Chart != null && this.natkp != null && this.natkq != null && 0 < this.natwq)
			{
				if (natkp.CoordToValue(x, out vX, false, useDIP) && natkq.CoordToValue(y, out vY, false))
				{
					int i = this.mjlpw(vX);
					if (i < 0)
					{
						return false;
					}
					double[] coordsToValues;
					this.natkp.CoordsToValues(new int[] { (int)this.natkp.navbu.oqoit.Left, (int)this.natkp.navbu.oqoit.Right }, out coordsToValues, false);
					double dPointGain = (coordsToValues[1] - coordsToValues[0]) / this.natkp.navbu.oqoit.Width; //max X pt to pixels...
					// Hit tolerance in X is half the line width plus one pixel, converted to value
					// units.
					dPointGain *= (this.m_dLineWidth + 2) / 2d;
					if (dPointGain < 0)
						dPointGain = -dPointGain; // get abs
					// Y pixel to value scale measured over 1000 pixels to reduce rounding.
					this.natkq.CoordsToValues(new float[] { 0, 1000 }, out coordsToValues, false);
					double dLineHeightGain = (coordsToValues[1] - coordsToValues[0]) / 1000; //max Y pt to pixels...
					dLineHeightGain *= (this.m_dLineWidth + 2) / 2d;

					if (dLineHeightGain < 0)
						dLineHeightGain = -dLineHeightGain; // get abs

					// The hit test checks the draw entry found at vX, then the one before and the
					// one after, wrapping in the draw ring.
					double xMin = this.naubk[i, 0];
					double yMax = this.naubk[i, 1] + this.m_dOffset;
					double xMax = this.naubk[i, 2];
					double yMin = this.naubk[i, 3] + this.m_dOffset;
					if ((xMin - dPointGain) <= vX && vX <= (xMax + dPointGain) &&
						(yMin - dLineHeightGain) <= vY && vY <= (yMax + dLineHeightGain))
					{
						return (true);
					}
					i--;
					if (i < 0 && this.naubm)
					{
						i = this.naubq;
					}
					if (this.nauay <= i)
					{
						xMin = this.naubk[i, 0];
						yMax = this.naubk[i, 1] + this.m_dOffset;
						xMax = this.naubk[i, 2];
						yMin = this.naubk[i, 3] + this.m_dOffset;
						if ((xMin - dPointGain) <= vX && vX <= (xMax + dPointGain) &&
							(yMin - dLineHeightGain) <= vY && vY <= (yMax + dLineHeightGain))
						{
							return (true);
						}
					}

					i += 2;
					if ((this.naubn < i) || (this.naubq < i))
					{
						if (this.naubm && this.naubq < i)
						{
							i = 0;
						}
						else
						{
							return (false);
						}
					}
					xMin = this.naubk[i, 0];
					yMax = this.naubk[i, 1] + this.m_dOffset;
					xMax = this.naubk[i, 2];
					yMin = this.naubk[i, 3] + this.m_dOffset;
					if ((xMin - dPointGain) <= vX && vX <= (xMax + dPointGain) &&
						(yMin - dLineHeightGain) <= vY && vY <= (yMax + dLineHeightGain))
					{
						return (true);
					}
				}
			}

			return (false);
		}
		/// <summary>
		/// Get X axis definition range minimum and maximum.
		/// Definition range is time from start of measurement.
		/// </summary>
		/// <param name="xMin">Definition range minimum value</param>
		/// <param name="xMax">Definition range maximum value</param>
		/// <returns>True if data is available</returns>
		public override bool GetXMinMax(out double xMin, out double xMax)
		{
			if (0 < this.m_lBitCount)
			{
				xMin = this.m_dFirstSampleTimeStamp;
				// The range end is one sampling period past the last bit, so it covers the full
				// duration of the final sample.
				xMax = xMin + (double)this.m_lBitCount / this.m_dSamplingFrequency;
				return (true);
			}
			xMin = 0;
			xMax = 0;
			return (false);
		}
		/// <summary>
		/// Notify observers of OldDataDropped event
		/// </summary>
		internal void RaiseOldDataDropped(double existingMinX, double droppedBeforeX)
		{
			if (this.OldDataDropped != null)
			{
				OldDataDroppedDigitalLineSeriesEventArgs e = new OldDataDroppedDigitalLineSeriesEventArgs();
				e.DroppedBeforeX = droppedBeforeX;
				e.ExistingDataPointMinX = existingMinX;
				e.Series = this;
				this.OldDataDropped(this, e);
			}
		}
		/// <summary>
		/// Get point at the start of a value in a segment.
		/// </summary>
		/// <param name="segmentIndex">Array segment index in circular buffer</param>
		/// <param name="valueIndex">Value index in array segment</param>
		/// <returns>Point read by the index</returns>
		internal override PointDouble2D uwnvp(int segmentIndex, int valueIndex)
		{
			//get time stamp...
			double X = this.m_dFirstSampleTimeStamp + ((this.naucj[segmentIndex] * 32L) / m_dSamplingFrequency);
			uint value = this.lockedBlocks[segmentIndex][valueIndex];
			double Y;
			// A whole uint is shown as Low only if all 32 bits are zero, otherwise High; the X is
			// the segment start, not the uint's own time.
			Y = (value == 0) ? m_dDigitalLow : m_dDigitalHigh;
			PointDouble2D temp = new PointDouble2D(X, Y);
			return (temp);
		}
		internal override PointDouble2D GetPoint(long index)
		{
			int segmentIndex = this.nauar;
			int valueOffset = this.naucj[segmentIndex];
			PointDouble2D point;
			if (this.TryGetPoint(index, ref segmentIndex, ref valueOffset, out point, false))
			{
				return point;
			}
			else
			{
				// Falls back to the base lookup when the bit is outside the series.
				return (base.GetPoint(index));
			}
		}
		#endregion
		#region [ SOLVING ]
		/// <summary>
		/// Get the maximum amount of data points on this series.
		/// </summary>
		internal override long GetPointCountLongComplementary()
		{
			return this.m_lBitCount;
		}
		/// <summary>
		/// Solve data points to find nearest data points to x coordinate (without allocating new objects).
		/// Warning! Method is computationally intensive. Optimize calls to this method by other means.
		/// </summary>
		/// <param name="x">X coordinate</param>
		/// <param name="useDIP">Tells whether DIP scaling is taken in account or not</param>
		/// <returns>Result</returns>
		internal DigitalLineSeriesCoordinateSolveResult SolveNearestCoordinate(float x, bool useDIP = false)
		{
			if (m_bDisposeCompleted) throw new ObjectDisposedException("DigitalLineSeries", "This object instance has already been disposed.");
			if (this.natkp == null || this.natkq == null)
			{
				return (new DigitalLineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound });
			}
			if (useDIP) x = DpiHelper.DipToPx(x, true);
			lock (m_lockPointsChanged)
			{
				List<Lcal> listGraph = natkp.navbq.yxkho;
				Lcal graphSource = null;
				for (int i = 0; i < listGraph.Count; i++)
				{
					if (listGraph[i].oqoit.Left <= x && x <= listGraph[i].oqoit.Right)
					{
						graphSource = listGraph[i];
						break;
					}
				}
				if (graphSource == null)
				{
					listGraph = natkp.navbq.yxkhn;
					for (int i = 0; i < listGraph.Count; i++)
					{
						if (listGraph[i].oqoit.Left <= x && x <= listGraph[i].oqoit.Right)
						{
							graphSource = listGraph[i];
							break;
						}
					}
				}
				if (graphSource == null)
				{
					return (new DigitalLineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound });
				}
				double dValue;
				this.natkp.CoordToValue(MathRoutines.RoundToInt(x), out dValue, false, useDIP);
				int valueBlock = this.nauar;
				int startSampleIndex = 0;
				long startSampleNumber = this.FindBitIndex(dValue, out valueBlock, out startSampleIndex);
				int valueOffset = this.naucj[valueBlock];
				bool clip = (this.m_eLimitYToSegment != LimitYToSegment.None || this.m_bLimitYToStackSegment);
				PointDouble2D pt;
				if (!TryGetPoint(startSampleNumber, ref valueBlock, ref valueOffset, out pt, clip))
				{
					return (new DigitalLineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound });
				}
				float fPointXPx = this.natkp.xqrne(pt.m_X, false, graphSource);
				// A pixel before the found point means x lies before the data.
				if ((this.natkp.m_bReversed && fPointXPx < x) || (!this.natkp.m_bReversed && x < fPointXPx))
				{
					return (new DigitalLineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound });
				}
				double yMin, yMax;
				yMin = yMax = pt.m_Y;
				PointDouble2D pt2;
				// The following bit gives the other end of the step so top and bottom cover both
				// levels.
				if (TryGetPoint(startSampleNumber + 1, ref valueBlock, ref valueOffset, out pt2, clip))
				{
					if (pt2.m_Y < yMin)
					{
						yMin = pt2.m_Y;
					}
					if (yMax < pt2.m_Y)
					{
						yMax = pt2.m_Y;
					}
				}
				else
				{
					return (new DigitalLineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound });
				}
				float fPointX1 = this.natkp.ValueToCoord(pt.m_X, useDIP);
				float fPointX2 = this.natkp.ValueToCoord(pt2.m_X, useDIP);
				float fYCoord1 = this.natkq.ValueToCoord(pt.m_Y + this.m_dOffset, useDIP);
				float fYCoord2 = this.natkq.ValueToCoord(pt2.m_Y + this.m_dOffset, useDIP);
				DigitalLineSeriesCoordinateSolveResult result;
				result = default(DigitalLineSeriesCoordinateSolveResult);
				result.SolveStatus = LineSeriesSolveStatus.OK;
				result.PointCount = 1;
				float xnear1 = (float)Math.Abs(fPointX1 - x);
				float xnear2 = (float)Math.Abs(fPointX2 - x);
				if (xnear1 < xnear2)
				{
					result.NearestX = fPointX1;
					result.MinIndex = startSampleNumber;
					// More than one pixel from the nearest point, the result spans both levels;
					// within a pixel it gives a single Y.
					if (1 < xnear1)
					{
						if (fYCoord1 < fYCoord2)
						{
							result.CoordBottom = fYCoord2;
							result.CoordTop = fYCoord1;
						}
						else
						{
							result.CoordBottom = fYCoord1;
							result.CoordTop = fYCoord2;
						}
					}
					else
					{
						result.CoordBottom = result.CoordTop = fYCoord1;
					}
				}
				else
				{
					result.NearestX = fPointX2;
					result.MinIndex = startSampleNumber + 1;
					if (1 < xnear2)
					{
						if (fYCoord1 < fYCoord2)
						{
							result.CoordBottom = fYCoord2;
							result.CoordTop = fYCoord1;
						}
						else
						{
							result.CoordBottom = fYCoord1;
							result.CoordTop = fYCoord2;
						}
					}
					else
					{
						result.CoordBottom = result.CoordTop = fYCoord2;
					}
				}
				return result;
			}
		}
		/// <summary>
		/// Solve data points to find nearest data points to x coordinate.
		/// Digital can't use method returning int as index due large point count. Use "bool SolveYCoordAtXCoord(float x, out DigitalLineSeriesCoordinateSolveResult result, bool useDIP = false)" method instead.
		/// </summary>
		/// <param name="x">X coordinate</param>
		/// <param name="useDIP">Tells whether DIP scaling is taken in account or not</param>
		/// <returns>Result</returns>
		[Obsolete("Digital can't use method returning int as index due large point count. Use \"bool SolveYCoordAtXCoord(float x, out DigitalLineSeriesCoordinateSolveResult result, bool useDIP = false)\" method instead.", false)]
		public LineSeriesCoordinateSolveResult SolveYCoordAtXCoord(float x, bool useDIP = false)
		{
			return (new LineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound });
		}
		/// <summary>
		/// Solve data points to find nearest data points to x coordinate.
		/// </summary>
		/// <param name="x">X coordinate</param>
		/// <param name="result">Result</param>
		/// <param name="useDIP">Tells whether DIP scaling is taken in account or not</param>
		/// <returns>True if result is valid</returns>
		public bool SolveYCoordAtXCoord(float x, out DigitalLineSeriesCoordinateSolveResult result, bool useDIP = false)
		{
			result = new DigitalLineSeriesCoordinateSolveResult() { SolveStatus = LineSeriesSolveStatus.NoPointsFound };
			if (this.natkp != null)
			{
				double value;
				this.natkp.xqrnh((int)x, out value, false);
				if (!(double.IsNaN(value)))
				{
					bool clip = (this.m_eLimitYToSegment != LimitYToSegment.None || this.m_bLimitYToStackSegment);
					int iSegmentIndex, iSampleIndex;
					long index = this.FindBitIndex(value, out iSegmentIndex, out iSampleIndex);
					double dMax = (m_dFirstSampleTimeStamp + m_lBitCount / m_dSamplingFrequency);
					PointDouble2D point;
					// Times outside the data time range return false even if a point could be
					// read.
					if ((value < m_dFirstSampleTimeStamp) || (dMax < value) || !this.TryGetPoint(index, ref iSegmentIndex, ref iSampleIndex, out point, clip))
					{
						return (false);
					}
					float fx = this.natkp.xqrne(point.m_X, false, null);
					float fy = this.natkq.faozf(point.m_Y);
					result = new DigitalLineSeriesCoordinateSolveResult();
					result.CoordTop = fy;
					result.CoordBottom = fy;
					result.MinIndex = index;
					result.PointCount = 1;
					result.SolveStatus = LineSeriesSolveStatus.OK;
					result.NearestX = fx;
					return (true);
				}
			}
			return (false);
		}
		/// <summary>
		/// Find Y value at specified X value.
		/// </summary>
		/// <param name="x">Time in seconds from start of measurement</param>
		/// <returns>Solving result</returns>
		public DigitalLineSeriesValueSolveResult SolveYValueAtXValue(double x)
		{
			if (m_bDisposeCompleted) throw new ObjectDisposedException("DigitalLineSeries", "This object instance has already been disposed.");
			DigitalLineSeriesValueSolveResult result;
			result = default(DigitalLineSeriesValueSolveResult);
			result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
			result.NearestX = double.NaN;
			if (this.natkp == null)
			{
				return (result);
			}
			if (this.natwq < 1)
			{
				return (result);
			}
			lock (m_lockPointsChanged)
			{
				if (this.nauby) throw new Exception("Collection has been modified by another thread. Current thread is: " + this.nauct);
				if (x < m_dFirstSampleTimeStamp)
				{
					return (result);
				}
				this.inhwd();
				if (this.GetTimeStamp(this.m_lBitCount - 1) < x)
				{
					return (result);
				}
				bool clip = (this.m_eLimitYToSegment != LimitYToSegment.None || this.m_bLimitYToStackSegment);
				int iSegmentIndex, iSampleIndex;
				long index = this.FindBitIndex(x, out iSegmentIndex, out iSampleIndex);
				PointDouble2D pt;
				if (!this.TryGetPoint(index, ref iSegmentIndex, ref iSampleIndex, out pt, clip))
				{
					return (result);
				}
				// An exact time match returns the bit itself; otherwise the nearer of this bit and
				// the next is reported, always with this bit's level.
				if (pt.m_X == x)
				{
					result.SolveStatus = LineSeriesSolveStatus.OK;
					result.NearestX = pt.m_X;
					result.NearestDataPointIndex = index;
					result.YMin = result.YMax = pt.m_Y;
					return (result);
				}
				PointDouble2D ptNext;
				if (((index + 1) < m_lBitCount) && this.TryGetPoint(index + 1, ref iSegmentIndex, ref iSampleIndex, out ptNext, clip))
				{
					// clipped x is NaN ...
					if (double.IsNaN(ptNext.m_X))
					{
						result.SolveStatus = LineSeriesSolveStatus.OK;
						result.NearestX = x;
						result.NearestDataPointIndex = index;
						result.YMin = result.YMax = pt.m_Y;
						return (result);
					}
					result.YMin = result.YMax = pt.m_Y;
					if (Math.Abs(pt.m_X - x) < Math.Abs(ptNext.m_X - x))
					{
						result.NearestX = pt.m_X;
						result.NearestDataPointIndex = index;
					}
					else
					{
						result.NearestX = ptNext.m_X;
						result.NearestDataPointIndex = index + 1;
					}
					result.SolveStatus = LineSeriesSolveStatus.OK;
					return (result);
				}
				result.SolveStatus = LineSeriesSolveStatus.OK;
				result.NearestX = pt.m_X;
				result.NearestDataPointIndex = index;
				result.YMin = result.YMax = pt.m_Y;
			}
			return (result);
		}
		#endregion
		#region [ DATA CURSOR ]
		// The cursor interface takes the public point; the body works on the engine's point.
		PointDouble2D ElvaRo.WinForms.Charting.DataCursor.IDataCursor<PointDouble2D>.ycqvk(ElvaRo.WinForms.Charting.PointFloat position, ElvaRo.WinForms.Charting.DataCursor.DataCursor cursor, out ElvaRo.WinForms.Charting.PointFloat coordinate, out float distance)
		{ ElvaRo.RenderingDefinitions.PointFloat c; PointDouble2D r = ycqvkRD(position.PointToPointRD(), cursor, out c, out distance); coordinate = c.PointRDToPoint(); return r; }
		private PointDouble2D ycqvkRD(ElvaRo.RenderingDefinitions.PointFloat position, ElvaRo.WinForms.Charting.DataCursor.DataCursor cursor, out ElvaRo.RenderingDefinitions.PointFloat coordinate, out float distance)
		{
			distance = float.MaxValue;
			if (!m_bEnableCursorTracking || !m_bVisible || this.m_lBitCount < 1)
			{
				coordinate = new ElvaRo.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
				return (new PointDouble2D(double.NaN, double.NaN));
			}
			float fPxX = position.X;
			int iGraphIndex = this.natkp.xqrmz(fPxX);
			if (iGraphIndex < 0)
			{
				coordinate = new ElvaRo.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
				return (new PointDouble2D(double.NaN, double.NaN));
			}
			ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY viewXY = this.m_Parent as ElvaRo.WinForms.Charting.Views.ViewXY.ViewXY;
			float yTop;
			float graphHeight;
			this.natkq.GetGraphSegmentTopAndHeight(out yTop, out graphHeight);
			ElvaRo.RenderingDefinitions.RectangleRD paintRectangle = natkp.xqrnz((int)fPxX, (int)position.Y, iGraphIndex, true).oqoit;
			bool clip = (this.m_eLimitYToSegment != LimitYToSegment.None || m_bLimitYToStackSegment);
			if (clip)
			{
				paintRectangle.Y = yTop;
				paintRectangle.Height = graphHeight;
			}

			float fMinDist = float.MaxValue;
			PointDouble2D resultPointRelative = new PointDouble2D(double.NaN, double.NaN);
			ElvaRo.RenderingDefinitions.PointFloat minDistPt = new ElvaRo.RenderingDefinitions.PointFloat(float.NaN, float.NaN);

			if (cursor.m_bSnapToNearestDataPoint)
			{
				// Snapping checks every bit of the series for the nearest pixel distance, which
				// costs time linear in the bit count.
				int bitIndex = 0;
				int segmentIndex = nauar;
				// Starts from bit 0 of the oldest segment; TryGetPoint follows the ring from
				// there.
				int valueOffset = this.naucj[bitIndex];
				while (true) //ends when there's no data left at segments
				{
					PointDouble2D tpt;
					if (!TryGetPoint(bitIndex, ref segmentIndex, ref valueOffset, out tpt, clip))
					{
						break;
					}

					ElvaRo.RenderingDefinitions.PointFloat tpixel = viewXY.LocationToValueCoord(tpt.m_X, tpt.m_Y, yTop, graphHeight, natkp, natkq);
					float fDist = MathRoutines.DistanceOfPoints(tpixel, position);
					if (fDist < fMinDist)
					{
						fMinDist = fDist;
						resultPointRelative = tpt;
						minDistPt = tpixel;
					}
					bitIndex++;
				}
			}
			else
			{
				bool direction = natkp.m_bReversed; // i.e. left to right vs right to left

				double dXAxisValueMin;
				if (direction)
				{
					// Search starts one pixel before the cursor in the axis direction so the step
					// containing the cursor is found.
					this.natkp.xqrnh((int)(fPxX + 1), out dXAxisValueMin, false);
				}
				else
				{
					this.natkp.xqrnh((int)fPxX - 1, out dXAxisValueMin, false);
				}

				Lcal graph = this.natkp.xqrnz((int)fPxX, (int)position.Y, iGraphIndex, false);
				if (graph == null || m_lBitCount < 1)
				{
					coordinate = new ElvaRo.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
					return (new PointDouble2D(double.NaN, double.NaN));
				}
				int segmentIndex;
				int indexInsideSegment;
				long absIndex = this.FindBitIndex(dXAxisValueMin, out segmentIndex, out indexInsideSegment);
				int valueOffset = this.naucj[segmentIndex];
				long absFinalIndex = m_lBitCount - 1;
				PointDouble2D pt;
				if (TryGetPoint(absIndex, ref segmentIndex, ref valueOffset, out pt, clip))
				{
					double prevX = pt.m_X;
					double prevY = pt.m_Y;
					if (absFinalIndex <= absIndex)
					{
						ElvaRo.RenderingDefinitions.PointFloat pixel = viewXY.LocationToValueCoord(prevX, prevY, yTop, graphHeight, natkp, natkq);
						if (Math.Abs(fPxX - pixel.X) < 2)
						{
							float ddy = position.Y - pixel.Y;
							ddy *= ddy;
							if (ddy < fMinDist)
							{
								fMinDist = ddy;
								coordinate = pixel;
								resultPointRelative.m_X = prevX;
								resultPointRelative.m_Y = prevY;
							}
						}
					}
					else
					{
						double cursorValue;
						natkp.xqrnh((int)fPxX, out cursorValue, false);
						float prevPx = natkp.xqrne(prevX, false, graph);
						for (long index = absIndex + 1; index <= absFinalIndex; index++)
						{
							if (!TryGetPoint(index, ref segmentIndex, ref valueOffset, out pt, clip))
							{
								break;
							}
							double nextX = pt.m_X;
							double nextY = pt.m_Y;
							float nextPx = natkp.xqrne(nextX, false, graph);
							// The cursor lies between this bit and the next in pixels; on a
							// reversed axis the pixel order is swapped.
							if (direction ? (nextPx <= fPxX && fPxX <= prevPx) : (prevPx <= fPxX && fPxX <= nextPx))
							{
								ElvaRo.RenderingDefinitions.PointFloat ptPx1 = new ElvaRo.RenderingDefinitions.PointFloat(prevPx, natkq.faozf(prevY));
								ElvaRo.RenderingDefinitions.PointFloat ptPx2 = new ElvaRo.RenderingDefinitions.PointFloat(nextPx, ptPx1.Y);
								coordinate = this.inhwn(ptPx1, ptPx2, graph, paintRectangle, iGraphIndex, index - 1, index, position, ref fMinDist, out resultPointRelative);
								if (double.IsNaN(resultPointRelative.m_X))
								{
									return resultPointRelative;
								}
								if (prevPx - 0.5f < fPxX && fPxX < prevPx + 0.5f)
								{
									resultPointRelative.m_X = prevX;
									resultPointRelative.m_Y = prevY;
									minDistPt.X = prevPx;
								}
								if (nextPx - 0.5f < fPxX && fPxX < nextPx + 0.5f)
								{
									resultPointRelative.m_X = nextX;
									resultPointRelative.m_Y = nextY;
									minDistPt.X = nextPx;
								}
								// The reported point follows the cursor X with the level of the
								// step it is on, overriding the nearby-point snaps above.
								minDistPt.X = fPxX;
								double cursorX;
								natkp.xqrnh((int)fPxX, out cursorX, false);
								resultPointRelative.m_X = cursorX;
								resultPointRelative.m_Y = prevY;
								return resultPointRelative;
							}
							prevX = nextX;
							prevY = nextY;
							prevPx = nextPx;
							// Stop once the scan passes the cursor pixel.
							if (direction)
							{
								if (prevPx < fPxX)
								{
									break;
								}
							}
							else if (fPxX < prevPx)
							{
								break;
							}
						}
					}
				}
			}
			if (!(double.IsNaN(resultPointRelative.m_Y)))
			{
				if (clip)
				{
					if (resultPointRelative.m_Y < this.natkq.m_dMinimum)
						resultPointRelative.m_Y = this.natkq.m_dMinimum;
					else if (this.natkq.m_dMaximum < resultPointRelative.m_Y)
						resultPointRelative.m_Y = this.natkq.m_dMaximum;
				}
				minDistPt.Y = this.natkq.faozf(resultPointRelative.m_Y);
			}
			coordinate = minDistPt;
			return resultPointRelative;
		}
		#endregion
		#endregion
		#region [ Properties ]
		/// <summary>
		/// Sampling frequency in Hz.
		/// </summary>
		[Description("Sampling frequency in Hz.")]
		public double SamplingFrequency
		{
			get {if (m_bDisposeCompleted) throw new ObjectDisposedException("DigitalLineSeries", "This object instance has already been disposed."); return this.m_dSamplingFrequency; }
			set
			{
				if (m_bDisposeCompleted) throw new ObjectDisposedException("DigitalLineSeries", "This object instance has already been disposed.");
				this.m_dSamplingFrequency = value;
				// XMax is recomputed from the point count and the new frequency so the X range
				// follows the timing change.
				this.nauck.XMax = this.m_dFirstSampleTimeStamp + ((this.natwq - 1) / this.m_dSamplingFrequency);
				ExecPropertyChanged(this, this, 32u, "");
			}
		}
		/// <summary>
		/// First sample time stamp.
		/// </summary>
		[Description("First sample time stamp.")]
		public double FirstSampleTimeStamp
		{
			get {if (m_bDisposeCompleted) throw new ObjectDisposedException("DigitalLineSeries", "This object instance has already been disposed."); return this.m_dFirstSampleTimeStamp; }
			set
			{
				if (m_bDisposeCompleted) throw new ObjectDisposedException("DigitalLineSeries", "This object instance has already been disposed.");
				this.m_dFirstSampleTimeStamp = value;
				this.nauck.XMax = this.m_dFirstSampleTimeStamp + ((this.natwq - 1) / this.m_dSamplingFrequency);
				ExecPropertyChanged(this, this, 32u, "");
			}
		}
		/// <summary>
		/// Digital Low value.
		/// </summary>
		[Description("Digital Low value.")]
		public double DigitalLow
		{
			get {if (m_bDisposeCompleted) throw new ObjectDisposedException("DigitalLineSeries", "This object instance has already been disposed."); return this.m_dDigitalLow; }
			set
			{
				if (m_bDisposeCompleted) throw new ObjectDisposedException("DigitalLineSeries", "This object instance has already been disposed.");
				if (value != this.m_dDigitalLow)
				{
					this.m_dDigitalLow = value;
					ExecPropertyChanged(this, this, 32u, "");
				}
			}
		}
		/// <summary>
		/// Digital High value.
		/// </summary>
		[Description("Digital High value.")]
		public double DigitalHigh
		{
			get {if (m_bDisposeCompleted) throw new ObjectDisposedException("DigitalLineSeries", "This object instance has already been disposed."); return this.m_dDigitalHigh; }
			set
			{
				if (m_bDisposeCompleted) throw new ObjectDisposedException("DigitalLineSeries", "This object instance has already been disposed.");
				if (value != this.m_dDigitalHigh)
				{
					this.m_dDigitalHigh = value;
					ExecPropertyChanged(this, this, 32u, "");
				}
			}
		}
		/// <summary>
		/// Added bit count.
		/// </summary>
		[Description("Added bit count.")]
		public long BitCount
		{
			get { if (m_bDisposeCompleted) throw new ObjectDisposedException("DigitalLineSeries", "This object instance has already been disposed."); return this.m_lBitCount; }
		}
		#endregion
	}



	/// <summary>
	/// Provides data for the OnOldDataDropped event.
	/// </summary>
	[Serializable]
	public class OldDataDroppedDigitalLineSeriesEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the maximum X value of dropped data.
		/// </summary>
		public double DroppedBeforeX { get; set; }
		/// <summary>
		/// Gets the existing minimum X value in the series.
		/// </summary>
		public double ExistingDataPointMinX { get; set; }
		/// <summary>
		/// Gets the DigitalLineSeries that triggered this event.
		/// </summary>
		public DigitalLineSeries Series { get; set; }
	}
	[Serializable]
	public struct DigitalLineSeriesValueSolveResult
	{
		public double YMin { get; set; }
		public double YMax { get; set; }
		public double NearestX { get; set; }
		/// <summary>
		/// Describes the result of solving calculation.
		/// </summary>
		public LineSeriesSolveStatus SolveStatus { get; set; }
		public long NearestDataPointIndex { get; set; }
	}
}
