// SampleDataSeries: Y samples at even X steps of 1 / SamplingFrequency, starting at FirstSampleTimeStamp, kept as
// double or float by SampleFormat, on the pattern of PointLineSeries and SampleDataBlockSeries. The view's
// SampleDataSeries list, ZoomBar, AxisX's scroll drop, SeriesEventMarker, LanneRenNET's cursor solver and
// ProgressiveSingleLineSeriesBase use it.
using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;

namespace ElvaRo.WPF.BindableCharting.SeriesXY
{
    /// <summary>
    /// Sample data series: a line of Y samples at a fixed sampling frequency.
    /// </summary>
    [Serializable]
    [Description("Sample data series. Y samples at a fixed sampling frequency.")]
    public class SampleDataSeries : ProgressiveSingleLineSeriesBase, ILevelTriggable, ITrackable, IRealtimeShiftable
    {
        #region Variables

        internal SampleFormat m_enumSampleFormat = SampleFormat.DoubleFloat;
        /// <summary>
        /// Samples of the DoubleFloat format (the SamplesDouble collection); m_iSampleCount follows its Count.
        /// </summary>
        internal SampleDoubleCollection m_samplesDouble = new SampleDoubleCollection();
        /// <summary>
        /// Samples of the SingleFloat format (the SamplesSingle collection); m_iSampleCount follows its Count.
        /// </summary>
        internal SampleSingleCollection m_samplesSingle = new SampleSingleCollection();
        internal int m_iSampleCount;
        internal double m_dSamplingFrequency = 1.0;
        internal double m_dFirstSampleTimeStamp;
        internal int m_iScrollModePointsKeepLevel = 5;

        #endregion

        #region Dependency properties

        internal static void SamplingFrequencyPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            SampleDataSeries s = (SampleDataSeries)obj;
            double dVal = (double)e.NewValue;
            if (s.m_dSamplingFrequency == dVal)
            {
                return;
            }
            s.m_dSamplingFrequency = dVal;
            s.UpdateStatX();
            s.InvalidateData();
        }
        public static readonly DependencyProperty SamplingFrequencyProperty
               = DependencyProperty.Register("SamplingFrequency", typeof(double), typeof(SampleDataSeries),
                   new PropertyMetadata(1.0, SamplingFrequencyPropertyChanged));

        internal static void FirstSampleTimeStampPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            SampleDataSeries s = (SampleDataSeries)obj;
            double dVal = (double)e.NewValue;
            if (s.m_dFirstSampleTimeStamp == dVal)
            {
                return;
            }
            s.m_dFirstSampleTimeStamp = dVal;
            s.UpdateStatX();
            s.InvalidateData();
        }
        public static readonly DependencyProperty FirstSampleTimeStampProperty
               = DependencyProperty.Register("FirstSampleTimeStamp", typeof(double), typeof(SampleDataSeries),
                   new PropertyMetadata(0.0, FirstSampleTimeStampPropertyChanged));

        internal static void SampleFormatPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            SampleDataSeries s = (SampleDataSeries)obj;
            SampleFormat eVal = (SampleFormat)e.NewValue;
            if (s.m_enumSampleFormat == eVal)
            {
                return;
            }
            // The samples are kept in the format of the other array, so a change of format drops them.
            s.m_enumSampleFormat = eVal;
            s.Clear();
        }
        public static readonly DependencyProperty SampleFormatProperty
               = DependencyProperty.Register("SampleFormat", typeof(SampleFormat), typeof(SampleDataSeries),
                   new PropertyMetadata(SampleFormat.DoubleFloat, SampleFormatPropertyChanged));

        internal static void ScrollingStabilizingPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            SampleDataSeries s = (SampleDataSeries)obj;
            s.m_bScrollModeShiftPixelRounding = (bool)e.NewValue;
            s.InvalidateData();
        }
        public static readonly DependencyProperty ScrollingStabilizingProperty
               = DependencyProperty.Register("ScrollingStabilizing", typeof(bool), typeof(SampleDataSeries),
                   new PropertyMetadata(false, ScrollingStabilizingPropertyChanged));

        internal static void ScrollModePointsKeepLevelPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((SampleDataSeries)obj).m_iScrollModePointsKeepLevel = (int)e.NewValue;
        }
        internal static object ScrollModePointsKeepLevelCoerceValue(DependencyObject obj, object value)
        {
            // The keep level is held in the range 1 to 100, as in PointLineSeries.
            return Math.Max(1, Math.Min(100, (int)value));
        }
        internal static void SamplesDoublePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            SampleDataSeries s = (SampleDataSeries)obj;
            SampleDoubleCollection oldValue = e.OldValue as SampleDoubleCollection;
            if (oldValue != null)
            {
                oldValue.m_ownerWeakReference.Target = null;
            }
            lock (s.m_lockPointsChanged)
            {
                s.m_samplesDouble = e.NewValue as SampleDoubleCollection ?? new SampleDoubleCollection();
                s.m_samplesDouble.m_ownerWeakReference.Target = s;
                if (s.m_enumSampleFormat == SampleFormat.DoubleFloat)
                {
                    s.SetSampleCount(s.m_samplesDouble.Count);
                }
            }
            s.SamplesChanged(true);
        }
        public static readonly DependencyProperty SamplesDoubleProperty
               = DependencyProperty.Register("SamplesDouble", typeof(SampleDoubleCollection), typeof(SampleDataSeries),
                   new PropertyMetadata(null, SamplesDoublePropertyChanged));

        internal static void SamplesSinglePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            SampleDataSeries s = (SampleDataSeries)obj;
            SampleSingleCollection oldValue = e.OldValue as SampleSingleCollection;
            if (oldValue != null)
            {
                oldValue.m_ownerWeakReference.Target = null;
            }
            lock (s.m_lockPointsChanged)
            {
                s.m_samplesSingle = e.NewValue as SampleSingleCollection ?? new SampleSingleCollection();
                s.m_samplesSingle.m_ownerWeakReference.Target = s;
                if (s.m_enumSampleFormat == SampleFormat.SingleFloat)
                {
                    s.SetSampleCount(s.m_samplesSingle.Count);
                }
            }
            s.SamplesChanged(true);
        }
        public static readonly DependencyProperty SamplesSingleProperty
               = DependencyProperty.Register("SamplesSingle", typeof(SampleSingleCollection), typeof(SampleDataSeries),
                   new PropertyMetadata(null, SamplesSinglePropertyChanged));

        public static readonly DependencyProperty ScrollModePointsKeepLevelProperty
               = DependencyProperty.Register("ScrollModePointsKeepLevel", typeof(int), typeof(SampleDataSeries),
                   new PropertyMetadata(5, ScrollModePointsKeepLevelPropertyChanged, ScrollModePointsKeepLevelCoerceValue));

        #endregion

        #region Properties

        /// <summary>
        /// Sampling frequency, in samples per X axis unit (Hz when X is seconds).
        /// </summary>
        [Description("Gets or sets the sampling frequency. This is a dependency property.")]
        public double SamplingFrequency
        {
            get { return (double)GetValue(SamplingFrequencyProperty); }
            set { SetValue(SamplingFrequencyProperty, value); }
        }

        /// <summary>
        /// X value of the first sample.
        /// </summary>
        [Description("Gets or sets the X value of the first sample. This is a dependency property.")]
        public double FirstSampleTimeStamp
        {
            get { return (double)GetValue(FirstSampleTimeStampProperty); }
            set { SetValue(FirstSampleTimeStampProperty, value); }
        }

        /// <summary>
        /// Sample storage format. Changing it clears the samples.
        /// </summary>
        [Description("Gets or sets the sample storage format. This is a dependency property.")]
        public SampleFormat SampleFormat
        {
            get { return (SampleFormat)GetValue(SampleFormatProperty); }
            set { SetValue(SampleFormatProperty, value); }
        }

        /// <summary>
        /// Stabilize scrolling mode by rounding shifting to nearest integer pixel position.
        /// </summary>
        [Description("Gets or sets if stabilize scrolling mode by rounding shifting to nearest integer pixel position. This is a dependency property.")]
        public bool ScrollingStabilizing
        {
            get { return (bool)GetValue(ScrollingStabilizingProperty); }
            set { SetValue(ScrollingStabilizingProperty, value); }
        }

        /// <summary>
        /// Sets how often the draw data is cleared when using X axis scroll mode.
        /// </summary>
        [Description("Gets or sets how often the draw data is cleared when using X axis scroll mode. This is a dependency property.")]
        [DefaultValue(typeof(int), "5")]
        public int ScrollModePointsKeepLevel
        {
            get { return (int)GetValue(ScrollModePointsKeepLevelProperty); }
            set { SetValue(ScrollModePointsKeepLevelProperty, value); }
        }

        /// <summary>
        /// Samples of the DoubleFloat format. This is a dependency property.
        /// </summary>
        [Description("Gets or sets the samples, when the sample format is DoubleFloat. This is a dependency property.")]
        public SampleDoubleCollection SamplesDouble
        {
            get { return GetValue(SamplesDoubleProperty) as SampleDoubleCollection; }
            set { SetValue(SamplesDoubleProperty, value); }
        }

        /// <summary>
        /// Samples of the SingleFloat format. This is a dependency property.
        /// </summary>
        [Description("Gets or sets the samples, when the sample format is SingleFloat. This is a dependency property.")]
        public SampleSingleCollection SamplesSingle
        {
            get { return GetValue(SamplesSingleProperty) as SampleSingleCollection; }
            set { SetValue(SamplesSingleProperty, value); }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new SampleDataSeries();
        }

        #endregion

        #region Constructors

        public SampleDataSeries()
            : base()
        {
            Construct();
        }

        protected override void Construct()
        {
            // The collections are pushed through SetCurrentValue, so their changed callbacks attach this series as owner.
            base.Construct();
            SetCurrentValue(SamplesDoubleProperty, m_samplesDouble);
            SetCurrentValue(SamplesSingleProperty, m_samplesSingle);
        }

        public SampleDataSeries(ViewXY owner, AxisX axisX, AxisY axisY)
            : base(owner)
        {
            m_axisY = axisY;
            m_axisX = axisX;
            SetSubNodeOwners(owner);
            Construct();
        }

        internal override void ImplDispose(ChartNode prop)
        {
            ViewXY view = OwnerView;
            if (view != null && view.m_listSampleDataSeries != null)
            {
                view.m_listSampleDataSeries.Remove((SampleDataSeries)prop);
            }
        }

        #endregion

        #region Data management

        /// <summary>
        /// Appends samples of the DoubleFloat format.
        /// </summary>
        /// <param name="samples">Samples.</param>
        /// <param name="invalidateChart">Invalidate chart.</param>
        /// <returns>Sample count after the append.</returns>
        public int AddSamples(double[] samples, bool invalidateChart)
        {
            if (samples == null || samples.Length == 0 || m_enumSampleFormat != SampleFormat.DoubleFloat)
            {
                return m_iSampleCount;
            }
            lock (m_lockPointsChanged)
            {
                foreach (double sample in samples)
                {
                    m_samplesDouble.Add(sample);
                }
                SetSampleCount(m_samplesDouble.Count);
            }
            SamplesChanged(invalidateChart);
            return m_iSampleCount;
        }

        /// <summary>
        /// Appends samples of the SingleFloat format.
        /// </summary>
        /// <param name="samples">Samples.</param>
        /// <param name="invalidateChart">Invalidate chart.</param>
        /// <returns>Sample count after the append.</returns>
        public int AddSamples(float[] samples, bool invalidateChart)
        {
            if (samples == null || samples.Length == 0 || m_enumSampleFormat != SampleFormat.SingleFloat)
            {
                return m_iSampleCount;
            }
            lock (m_lockPointsChanged)
            {
                foreach (float sample in samples)
                {
                    m_samplesSingle.Add(sample);
                }
                SetSampleCount(m_samplesSingle.Count);
            }
            SamplesChanged(invalidateChart);
            return m_iSampleCount;
        }

        /// <summary>
        /// Drops the samples whose X is below xValue, and moves FirstSampleTimeStamp to the first
        /// sample kept.
        /// </summary>
        /// <param name="xValue">X value below which samples are dropped.</param>
        /// <param name="compactMemory">Kept for the callers; the arrays are always reallocated to the kept count.</param>
        public void DeleteSamplesBeforeX(double xValue, bool compactMemory = true)
        {
            int iDelete;
            lock (m_lockPointsChanged)
            {
                iDelete = (int)Math.Ceiling((xValue - m_dFirstSampleTimeStamp) * m_dSamplingFrequency);
                if (iDelete <= 0)
                {
                    return;
                }
                iDelete = Math.Min(iDelete, m_iSampleCount);
                int iKeep = m_iSampleCount - iDelete;
                // Each removal from the front moves m_dFirstSampleTimeStamp by one sample interval
                // (the collection's Remove handler), so the kept samples keep their X values.
                for (int i = 0; i < iDelete; i++)
                {
                    if (m_enumSampleFormat == SampleFormat.DoubleFloat)
                        m_samplesDouble.RemoveAt(0);
                    else
                        m_samplesSingle.RemoveAt(0);
                }
                SetSampleCount(iKeep);
            }
            SetCurrentValue(FirstSampleTimeStampProperty, m_dFirstSampleTimeStamp);
            SamplesChanged(false);
        }

        /// <summary>
        /// Index of the sample at or just below x, limited to the samples held; -1 when there are none.
        /// </summary>
        internal int GetIndexAtX(double x)
        {
            if (m_iSampleCount == 0)
            {
                return -1;
            }
            double dIndex = Math.Floor((x - m_dFirstSampleTimeStamp) * m_dSamplingFrequency);
            if (double.IsNaN(dIndex) || dIndex < 0)
            {
                return 0;
            }
            return dIndex >= m_iSampleCount ? m_iSampleCount - 1 : (int)dIndex;
        }

        internal double GetSampleX(int index)
        {
            return m_dFirstSampleTimeStamp + index / m_dSamplingFrequency;
        }

        internal double GetSampleY(int index)
        {
            return m_enumSampleFormat == SampleFormat.DoubleFloat ? m_samplesDouble[index] : m_samplesSingle[index];
        }

        public override void Clear()
        {
            lock (m_lockPointsChanged)
            {
                SetCurrentValue(SamplesDoubleProperty, new SampleDoubleCollection());
                SetCurrentValue(SamplesSingleProperty, new SampleSingleCollection());
                SetSampleCount(0);
                m_stat.Reset();
            }
            m_aHasPointsChangedSinceLastDrawdataUpdate[0] = true;
            m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
            base.Clear();
            InvalidateData();
        }

        void SetSampleCount(int count)
        {
            m_iSampleCount = count;
            m_iActualPointCount = count;
            m_stat.PointCount = count;
            UpdateStatX();
        }

        void UpdateStatX()
        {
            if (m_iSampleCount > 0)
            {
                m_stat.XMin = m_dFirstSampleTimeStamp;
                m_stat.XMax = GetSampleX(m_iSampleCount - 1);
            }
        }

        void SamplesChanged(bool invalidateChart)
        {
            m_aHasPointsChangedSinceLastDrawdataUpdate[0] = true;
            m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
            if (invalidateChart)
            {
                InvalidateData();
            }
        }

        #endregion

        #region Queries

        internal override PointDouble2D GetSeriesDataPointFromIndex(int index)
        {
            if (index < 0 || index >= m_iSampleCount)
            {
                return new PointDouble2D(double.NaN, double.NaN);
            }
            return new PointDouble2D(GetSampleX(index), GetSampleY(index));
        }

        internal double GetYValue(int index)
        {
            if (index < 0 || index >= m_iSampleCount)
            {
                return double.NaN;
            }
            return GetSampleY(index);
        }

        public override bool GetXMinMax(out double xMin, out double xMax)
        {
            xMin = 0;
            xMax = 0;
            if (m_iSampleCount <= 0)
            {
                return false;
            }
            xMin = m_dFirstSampleTimeStamp;
            xMax = GetSampleX(m_iSampleCount - 1);
            return true;
        }

        public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros)
        {
            return GetMinMax(out yMin, out yMax, xRangeMin, xRangeMax, ignoreZeros, false, 0);
        }

        public override bool GetMinMaxFromXRangeIgnoreValue(out double yMin, out double yMax, double xRangeMin, double xRangeMax, double dIgnoreValue)
        {
            return GetMinMax(out yMin, out yMax, xRangeMin, xRangeMax, false, true, dIgnoreValue);
        }

        /// <summary>
        /// Y range of the samples whose X lies in [xRangeMin, xRangeMax]. As in PointLineSeries,
        /// true is returned even when no sample is accepted; yMin then stays double.MaxValue and
        /// yMax double.MinValue.
        /// </summary>
        bool GetMinMax(out double yMin, out double yMax, double xRangeMin, double xRangeMax, bool ignoreZeros, bool useIgnoreValue, double dIgnoreValue)
        {
            yMin = double.MaxValue;
            yMax = double.MinValue;
            lock (m_lockPointsChanged)
            {
                int iStart = (int)Math.Max(0, Math.Ceiling((xRangeMin - m_dFirstSampleTimeStamp) * m_dSamplingFrequency));
                for (int i = iStart; i < m_iSampleCount; i++)
                {
                    if (GetSampleX(i) > xRangeMax)
                    {
                        break;
                    }
                    double dY = GetSampleY(i);
                    if ((ignoreZeros && dY == 0) || (useIgnoreValue && dY == dIgnoreValue))
                    {
                        continue;
                    }
                    if (dY > yMax)
                    {
                        yMax = dY;
                    }
                    if (dY < yMin)
                    {
                        yMin = dY;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Y at x: the sample there when x falls on one, else linear interpolation between the two
        /// samples around it. Outside the samples, the nearest end sample.
        /// </summary>
        public override LineSeriesValueSolveResult SolveYValueAtXValue(double x)
        {
            LineSeriesValueSolveResult result = new LineSeriesValueSolveResult();
            if (m_iSampleCount < 1 || double.IsNaN(x))
            {
                result.SolveStatus = LineSeriesSolveStatus.NoPointsFound;
                return result;
            }
            result.SolveStatus = LineSeriesSolveStatus.OK;
            lock (m_lockPointsChanged)
            {
                int iLower = GetIndexAtX(x);
                double dLowerX = GetSampleX(iLower);
                if (dLowerX == x || iLower + 1 >= m_iSampleCount || x < dLowerX)
                {
                    result.NearestX = dLowerX;
                    result.NearestDataPointIndex = iLower;
                    result.YMin = result.YMax = GetSampleY(iLower);
                    return result;
                }
                double dHigherX = GetSampleX(iLower + 1);
                double dLowerY = GetSampleY(iLower);
                double dY = dLowerY + (GetSampleY(iLower + 1) - dLowerY) * (x - dLowerX) / (dHigherX - dLowerX);
                bool bLowerNearer = x - dLowerX <= dHigherX - x;
                result.NearestX = bLowerNearer ? dLowerX : dHigherX;
                result.NearestDataPointIndex = bLowerNearer ? iLower : iLower + 1;
                result.YMin = result.YMax = dY;
            }
            return result;
        }


        /// <summary>
        /// Scans pairs of adjacent samples for a crossing of trigLevel, as PointLineSeries does: only
        /// samples whose X lies in [seekStartX, seekEndX] are considered, and the X of the sample that
        /// completes the crossing is returned.
        /// </summary>
        public bool SeekTriggerPos(out double trigPosX, double trigLevel, double seekStartX, double seekEndX, TriggeringEdge edge)
        {
            trigPosX = 0;
            lock (m_lockPointsChanged)
            {
                int iStart = (int)Math.Max(1, Math.Ceiling((seekStartX - m_dFirstSampleTimeStamp) * m_dSamplingFrequency));
                for (int i = iStart; i < m_iSampleCount; i++)
                {
                    double dX = GetSampleX(i);
                    if (dX > seekEndX)
                    {
                        break;
                    }
                    double dY = GetSampleY(i);
                    double dPrevY = GetSampleY(i - 1);
                    if (edge == TriggeringEdge.Raising ? (dPrevY < trigLevel && dY >= trigLevel) : (dPrevY > trigLevel && dY <= trigLevel))
                    {
                        trigPosX = dX;
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion

        // The scroll-drop and old-data-dropped members, for AxisX's scroll handling.
        #region Scroll drop of draw data

        /// <summary>
        /// Gets the first drawn X coordinate (the smallest, or the largest on a reversed axis) of
        /// the line and point draw data. AxisX trims the series when it has scrolled past the
        /// offscreen limit. Returns false when no draw data gave a coordinate.
        /// </summary>
        internal bool GetDrawDataFirstXCoord(AxisX axisX, out float coord)
        {
            bool findMinimum = !axisX.m_bReversed;
            float min = float.MaxValue;
            float max = float.MinValue;
            float value;
            System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData> list = new System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData>();
            // Only the first entry of the page-0 line and point lists is examined.
            if (m_ddLineList0 != null && 0 < m_ddLineList0.Count && m_ddLineList0[0].ListDrawData != null) list.AddRange(m_ddLineList0[0].ListDrawData);
            if (m_ddLineList1 != null) list.AddRange(m_ddLineList1);
            if (m_ddPointsList0 != null && 0 < m_ddPointsList0.Count && m_ddPointsList0[0].ListDrawData != null) list.AddRange(m_ddPointsList0[0].ListDrawData);
            if (m_ddPointsList1 != null) list.AddRange(m_ddPointsList1);
            foreach (var item in list)
            {
                if (m_chart.m_rd.GetFirstXCoord(item, out value))
                {
                    if (findMinimum && value < min) min = value;
                    else if (!findMinimum && value > max) max = value;
                }
            }
            if (findMinimum)
            {
                coord = min;
                return coord < float.MaxValue;
            }
            coord = max;
            return coord > float.MinValue;
        }

        /// <summary>
        /// Deletes the line and point rendering data older than xValue (after it on a reversed axis).
        /// </summary>
        internal void FreeDrawDataBeforeX(AxisX axisX, double xValue)
        {
            float coord = axisX.ValueToCoordNonDPI(xValue, false, null);
            System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData> list = new System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData>();
            if (m_ddLineList0 != null) foreach (var paged in m_ddLineList0) list.AddRange(paged.ListDrawData);
            if (m_ddLineList1 != null) list.AddRange(m_ddLineList1);
            if (m_ddPointsList0 != null) foreach (var paged in m_ddPointsList0) list.AddRange(paged.ListDrawData);
            if (m_ddPointsList1 != null) list.AddRange(m_ddPointsList1);
            foreach (var item in list)
            {
                if (axisX.m_bReversed) m_chart.m_rd.DeleteRenderingDataAfterX(item, coord);
                else m_chart.m_rd.DeleteRenderingDataBeforeX(item, coord);
            }
        }

        #endregion

        #region Old data dropped

        /// <summary>The delegate to use for handlers that receive the OldDataDropped event.</summary>
        [Description("The delegate to use for handlers that receive the OldDataDropped event.")]
        public delegate void OldDataDroppedEventHandler(Object sender, OldDataDroppedSampleDataSeriesEventArgs e);
        /// <summary>Occurs when old data has been dropped by the X axis scrolling.</summary>
        [Description("Occurs when old data has been dropped by the X axis scrolling.")]
        [field: NonSerialized]
        public event OldDataDroppedEventHandler OldDataDropped;

        /// <summary>
        /// Raises OldDataDropped (AxisX calls it after deleting the data before droppedBeforeX).
        /// </summary>
        internal void RaiseOldDataDroppedEvent(double existingMinX, double droppedBeforeX)
        {
            if (OldDataDropped != null)
            {
                var args = new OldDataDroppedSampleDataSeriesEventArgs();
                args.DroppedBeforeX = droppedBeforeX;
                args.ExistingDataPointMinX = existingMinX;
                args.Series = this;
                OldDataDropped(this, args);
            }
        }

        #endregion
    }
}
