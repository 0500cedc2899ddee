// SampleDataSeries, used by the view's SampleDataSeries list, ZoomBar, AxisX's scroll drop, SeriesEventMarker, LanneRenNET's cursor solver,
// ProgressiveSingleLineSeriesBase and the programs, on the pattern of PointLineSeries and SampleDataBlockSeries: Y samples at even X steps of 1 /
// SamplingFrequency, starting at FirstSampleTimeStamp, kept as double or float by SampleFormat.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views.ViewXY;

namespace ElvaRo.WinForms.Charting.SeriesXY
{
    /// <summary>
    /// Sample data series: a line of Y samples at a fixed sampling frequency.
    /// </summary>
    [Serializable]
    [Description("Sample data series. Y samples at a fixed sampling frequency.")]
    public class SampleDataSeries : ProgressiveSingleLineSeriesBase, ILevelTriggable, ITrackable, IRealtimeShiftable
    {
        // The old-data-dropped event that AxisX's scroll drop raises for this series (as for SampleDataBlockSeries).
        /// <summary>
        /// The delegate to use for handlers that receive the OldDataDropped event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the OldDataDropped event.")]
        public delegate void OldDataDroppedEventHandler(System.Object sender, OldDataDroppedSampleDataSeriesEventArgs e);

        /// <summary>
        /// Occurs when old data samples have been dropped.
        /// </summary>
        [Description("Occurs when old data samples have been dropped.")]
        [field: NonSerialized]
        public event OldDataDroppedEventHandler OldDataDropped;

        internal void RaiseOldDataDroppedEvent(double existingDataPointMinX, double droppedBeforeX)
        {
            if (OldDataDropped != null)
            {
                OldDataDroppedSampleDataSeriesEventArgs args = new OldDataDroppedSampleDataSeriesEventArgs();
                args.DroppedBeforeX = droppedBeforeX;
                args.ExistingDataPointMinX = existingDataPointMinX;
                args.Series = this;
                OldDataDropped(this, args);
            }
        }

        #region Variables

        internal SampleFormat m_enumSampleFormat = SampleFormat.DoubleFloat;
        /// <summary>
        /// Samples of the DoubleFloat format; m_iSampleCount of them are used.
        /// </summary>
        internal double[] m_aSamplesDouble = new double[0];
        /// <summary>
        /// Samples of the SingleFloat format; m_iSampleCount of them are used.
        /// </summary>
        internal float[] m_aSamplesSingle = new float[0];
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
        /// Samples of the DoubleFloat format. Setting replaces all samples and sets the format.
        /// </summary>
        [Description("Gets or sets the samples, when the sample format is DoubleFloat.")]
        public double[] SamplesDouble
        {
            get { return m_aSamplesDouble; }
            set
            {
                SetCurrentValue(SampleFormatProperty, SampleFormat.DoubleFloat);
                lock (m_lockPointsChanged)
                {
                    m_aSamplesDouble = value ?? new double[0];
                    SetSampleCount(m_aSamplesDouble.Length);
                }
                SamplesChanged(true);
            }
        }

        /// <summary>
        /// Samples of the SingleFloat format. Setting replaces all samples and sets the format.
        /// </summary>
        [Description("Gets or sets the samples, when the sample format is SingleFloat.")]
        public float[] SamplesSingle
        {
            get { return m_aSamplesSingle; }
            set
            {
                SetCurrentValue(SampleFormatProperty, SampleFormat.SingleFloat);
                lock (m_lockPointsChanged)
                {
                    m_aSamplesSingle = value ?? new float[0];
                    SetSampleCount(m_aSamplesSingle.Length);
                }
                SamplesChanged(true);
            }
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

        public SampleDataSeries(ViewXY owner, AxisX axisX, AxisY axisY)
            : base(owner)
        {
            m_axisY = axisY;
            m_axisX = axisX;
            ChangeParentChartNode(owner);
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
                double[] aNew = new double[m_iSampleCount + samples.Length];
                Array.Copy(m_aSamplesDouble, aNew, m_iSampleCount);
                Array.Copy(samples, 0, aNew, m_iSampleCount, samples.Length);
                m_aSamplesDouble = aNew;
                SetSampleCount(aNew.Length);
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
                float[] aNew = new float[m_iSampleCount + samples.Length];
                Array.Copy(m_aSamplesSingle, aNew, m_iSampleCount);
                Array.Copy(samples, 0, aNew, m_iSampleCount, samples.Length);
                m_aSamplesSingle = aNew;
                SetSampleCount(aNew.Length);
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
                if (m_enumSampleFormat == SampleFormat.DoubleFloat)
                {
                    double[] aNew = new double[iKeep];
                    Array.Copy(m_aSamplesDouble, iDelete, aNew, 0, iKeep);
                    m_aSamplesDouble = aNew;
                }
                else
                {
                    float[] aNew = new float[iKeep];
                    Array.Copy(m_aSamplesSingle, iDelete, aNew, 0, iKeep);
                    m_aSamplesSingle = aNew;
                }
                SetSampleCount(iKeep);
            }
            SetCurrentValue(FirstSampleTimeStampProperty, m_dFirstSampleTimeStamp + iDelete / m_dSamplingFrequency);
            SamplesChanged(false);
        }

        /// <summary>
        /// Index of the sample at or just below x, limited to the samples held; -1 when there are none.
        /// </summary>
        internal int GetSampleIndex(double x)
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
            return m_enumSampleFormat == SampleFormat.DoubleFloat ? m_aSamplesDouble[index] : m_aSamplesSingle[index];
        }

        public override void Clear()
        {
            lock (m_lockPointsChanged)
            {
                m_aSamplesDouble = new double[0];
                m_aSamplesSingle = new float[0];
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
            m_iPointCount = count;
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

        internal override PointDouble2D GetDataPoint(int index)
        {
            if (index < 0 || index >= m_iSampleCount)
            {
                return new PointDouble2D(double.NaN, double.NaN);
            }
            return new PointDouble2D(GetSampleX(index), GetSampleY(index));
        }

        internal override double GetYValue(int index)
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
                int iLower = GetSampleIndex(x);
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
        /// The line's coordinates (the chart's uqrxm), as PointLineSeries gives them: the samples from the line's progress
        /// (nauci, nauiy, naucq) on, less pointsBefore, to the first one past endView, through the axes to pixels, as one
        /// segment; the progress moves to the last sample converted.
        /// </summary>
        internal override List<ElvaRo.RenderingDefinitions.PointFloat[]> CreateContinuousSeriesRenderData(double beginView, double endView, int totalWidth, int marginLeft,
            int marginRight, int callId, double drawFromX, int pointsBefore, double xOffset, out int[] pointIndices, bool storeIndices,
            out List<int[]> lineIndices, out List<int[]> pointsIndices, bool fillIndices = true)
        {
            pointIndices = new int[0];
            lineIndices = null;
            pointsIndices = null;
            if (m_axisX == null || m_axisY == null || m_Chart == null)
            {
                return null;
            }
            List<ElvaRo.RenderingDefinitions.PointFloat> line = new List<ElvaRo.RenderingDefinitions.PointFloat>();
            lock (m_lockPointsChanged)
            {
                double dSeekFrom = Math.Max(beginView, drawFromX);
                if (m_iSampleCount < 1 || GetSampleX(m_iSampleCount - 1) < dSeekFrom)
                {
                    return null;
                }
                int iStart = nauci < 0 ? GetSampleIndex(Math.Max(dSeekFrom, nauiy)) : nauci + 1;
                iStart -= Math.Min(iStart, pointsBefore);
                for (int i = iStart; i < m_iSampleCount; i++)
                {
                    double dX = GetSampleX(i);
                    float fX = m_axisX.xqrne(dX);
                    line.Add(new ElvaRo.RenderingDefinitions.PointFloat(fX + (float)xOffset, m_axisY.ValueToCoordPx(GetSampleY(i))));
                    nauci = i;
                    nauiy = dX;
                    naucq = fX;
                    if (dX >= endView)
                    {
                        break;
                    }
                }
            }
            return line.Count == 0 ? null : new List<ElvaRo.RenderingDefinitions.PointFloat[]> { line.ToArray() };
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
    }
}
