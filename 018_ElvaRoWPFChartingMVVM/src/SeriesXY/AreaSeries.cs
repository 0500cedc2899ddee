using System;
using System.ComponentModel;
using System.IO;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.Views;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
    /// <summary>
    /// Area series.
    /// </summary>
    [Serializable]
    [Description("Area series.")]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class AreaSeries : HighLowSeriesBase
    {
        /// <summary>
        /// Base value.
        /// </summary>
        internal double m_dBaseValue = 0;

        internal bool m_internalCall = false;

        /// <summary>
        /// Empty constructor.
        /// </summary>
        public AreaSeries()
        {
            Construct();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public AreaSeries(ViewXY owner, AxisX axisX, AxisY axisY) : base(owner, axisX, axisY)
        {
            Construct();
        }

        /// <summary>
        /// Initializes object.
        /// </summary>
        protected override void Construct()
        {
            // Runs after base.Construct, so these values win over anything the base set. Only the
            // high side is shown: low points and low line are hidden.
            base.Construct();
            // Update title
            m_title.m_strTitleText = "Area series";
            CreatePointStyleHigh();
            m_bPointsVisibleLow = false;    // low style points invisiable
            m_bLineVisibleLow = false;
        }
        /// <summary>
        /// Creates point style.
        /// </summary>
        protected virtual void CreatePointStyleHigh()
        {
            // Any existing style is disposed before a new one is made, so repeated calls do not
            // leak.
            if (m_pointStyleHigh != null)
            {
                m_pointStyleHigh.Dispose();
                m_pointStyleHigh = null;
            }
            m_pointStyleHigh = new PointShapeStyle(this);
        }
        #region (((  IDisposable  )))
        protected override void Dispose(bool disposing)
        {
            // Disposing unmanaged resources
            if (disposing)
            {
                // Managed
                FreeDrawData(false);
            }
            // Unmanaged or common - always disposed
            base.Dispose(disposing);
        }
        #endregion
        /// <summary>
        /// Setter for member. Manages disposition if required.
        /// </summary>
        private void m_ioSetPointStyle(PointShapeStyle newStyle)
        {
            // Re-assigning the current style keeps it from being disposed; null is replaced by a
            // new default style.
            if (m_pointStyleHigh != null && m_pointStyleHigh != newStyle)
            {
                m_pointStyleHigh.Dispose();
            }
            m_pointStyleHigh = newStyle;
            if (m_pointStyleHigh != null)
            {
                m_pointStyleHigh.SetSubNodeOwners(this);
            }
            else
            {
                CreatePointStyleHigh();
            }
        }
        /// <summary>
        /// Clears all the data.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
        }
        /// <summary>
        /// Adds an array of new points to the series.
        /// This version is faster than AddBindedPoints.
        /// </summary>
        public int AddValues(AreaSeriesPoint[] values)
        {
            // Null or empty input changes nothing, raises no event and returns the current count.
            if (values == null || values.Length == 0)
            {
                return m_iPointCount;
            }

            m_ioAddPointsToArray(values, true);
            return m_iPointCount;
        }
        /// <summary>
        /// Copy array from client with some changes
        /// </summary>
        internal int m_ioAddPointsToArray(AreaSeriesPoint[] val, bool sendEvent)
        {
            if (val == null || val.Length == 0)
            {
                // Nothing to add!
                return m_iPointCount;
            }

            lock (m_lockPointsChanged)
            {
                // Expand storage size, if needed.
                if (sendEvent && m_iPointCount + val.Length > m_points.Length)
                {
                    int iNewSize = 6 * (m_iPointCount + val.Length) / 4;
                    HighLowSeriesPoint[] newPoints = null;
                    try
                    {
                        newPoints = new HighLowSeriesPoint[iNewSize];
                    }
                    catch (System.OutOfMemoryException)
                    {
                        System.GC.Collect();
                        try
                        {
                            newPoints = new HighLowSeriesPoint[iNewSize];
                        }
                        catch (System.OutOfMemoryException e)
                        {
                            if (m_chart != null)
                            {
                                m_chart.HandleChartMessage(MessageSeverity.RecoverableError,
                                    MessageType.MemoryAllocationError, this,
                                    "Out of memory while copying Points arrays: ", e.StackTrace, false, e);
                            }
                            return m_iPointCount;
                        }
                    }
                    System.Array.Copy(m_points, newPoints, m_iPointCount);
                    m_points = newPoints;
                }

                // Y is stored as YHigh, the field GetPoint, Points and SaveToCSV read back.
                for (int i = m_iPointCount, n = val.Length; i < m_iPointCount + n; i++)
                {
                    m_points[i] = HighLowSeriesPoint.FromAreaSeriesPoint(val[i - m_iPointCount], 0);
                }

                m_iPointCount += val.Length;
                m_stat.PointCount = m_iPointCount;
                if (m_iPointCount > 0)
                {
                    // XMin and XMax come from the first and last points, so they hold only when
                    // points are in ascending X order.
                    m_stat.XMin = m_points[0].X;
                    m_stat.XMax = m_points[m_iPointCount - 1].X;
                }

                bool scrollCorrect = false;
                if (m_chart != null && m_axisX != null)
                {
                    scrollCorrect = m_axisX.m_enumScrollMode == XAxisScrollMode.Sweeping
                               && m_axisX.m_dScrollPos > m_axisX.m_dMaximum;
                }
                // The first change flag is cleared only in sweeping scroll mode with the scroll
                // position past the axis maximum; the second is always set.
                m_aHasPointsChangedSinceLastDrawdataUpdate[0] = !scrollCorrect;
                m_aHasPointsChangedSinceLastDrawdataUpdate[1] = true;
                m_bPointsAddedSinceCursorResolverFullUpdate = true;
            }
            // Send event
            InvalidateChart();

            return m_iPointCount;
        }
        /// <summary>
        /// Gets the point at the given index.
        /// </summary>
        /// <returns>True if the index is valid, false if not.</returns>
        /// <param name="index">Point index.</param>
        public bool GetPoint(int index, out AreaSeriesPoint point)
        {
            // The out value is always assigned; an invalid index leaves it as a default point.
            point = new AreaSeriesPoint();
            if (index >= 0 && index < m_iPointCount)
            {
                point = AreaSeriesPoint.FromHighLowPoint(m_points[index]);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Gets the X and Y values of the point at the given index.
        /// </summary>
        /// <returns>True if the index is valid, false if not.</returns>
        /// <param name="index">Point index.</param>
        public bool GetPoint(int index, out double xValue, out double yValue)
        {
            if (index >= 0 && index < m_iPointCount)
            {
                xValue = m_points[index].X;
                yValue = m_points[index].YHigh;
                return true;
            }
            // An invalid index gives zero for both values.
            xValue = 0;
            yValue = 0;
            return false;
        }

        /// <summary>
        /// Loads series points from a CSV file.
        /// </summary>
        /// <param name="file">Full path of source CSV file.</param>
        /// <param name="separator">Separator character used in file.</param> 
        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            char cFirst, cRest;
            bool ret = ChartTools.FileExists(file);
            if (!ret)
            {
                return false;
            }
            // Points are gathered in a local list and assigned only when the whole read succeeds,
            // so a failed read keeps the current points.
            List<AreaSeriesPoint> points = new List<AreaSeriesPoint>();
            ChartTools.SeparatorCSV_GetValuesForSeries(separator, out cFirst, out cRest);
            try
            {
                bool success = ChartTools.ReadCsvFile(file, separator, (s) =>
                {
                    // Each line must split into exactly two fields on the separator; any other
                    // count makes the read fail.
                    string[] tok = s.Split(cFirst);
                    // Should be two values.
                    if (tok.Length != 2)
                    {
                        return false;
                    }
                    AreaSeriesPoint pt = new AreaSeriesPoint();
                    pt.X = ParseCsvDouble(tok[0]);
                    pt.Y = ParseCsvDouble(tok[1]);
                    points.Add(pt);
                    return true;
                }).Item1;
                if (success)
                {
                    Points = points.ToArray();
                    return true;
                }
                ret = false;
            }
            catch
            {
                ret = false;
            }
            return ret;
        }
        /// <summary>
        /// Saves series Points in already chosen CSV format.
        /// </summary>        
        /// <param name="file">Full path of target CSV file.</param>
        /// <param name="separator">Separator character used in file.</param> 
        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            bool bRet = false;

            ChartTools.TryDelete(file);
            using (StreamWriter fs = File.CreateText(file))
            {
                if (m_points != null)
                {
                    HighLowSeriesPoint pt;
                    char cFirst;
                    char cRest;
                    ChartTools.SeparatorCSV_GetValuesForSeries(separator, out cFirst, out cRest);
                    fs.WriteLine("X Value" + cFirst.ToString() + " Y Value");
                    string line;
                    // Only the first m_iPointCount entries are written, with YHigh as the Y column.
                    for (int i = 0; i < m_iPointCount; i++)
                    {
                        pt = m_points[i];
                        line = string.Format("{0:F15}" + cFirst.ToString() + " {1:F15}", ChartTools.DoubleValueToLineCSV(pt.X, cRest), ChartTools.DoubleValueToLineCSV(pt.YHigh, cRest));
                        fs.WriteLine(line);
                    }
                }
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// Gets and sets base value.
        /// </summary>
        [Description("Base value.")]
        [DefaultValue(typeof(double), "0")]
        public double BaseValue
        {
            get { return m_dBaseValue; }
            set { m_dBaseValue = value; InvalidateChart(32); }
        }
        
        /// <summary>
        /// Gets and sets whether points are visible.
        /// </summary>
        [Description("Points visible.")]
        [DefaultValue(false)]
        public override bool PointsVisible
        {
            get { return m_bPointsVisibleHigh; }
            set { m_bPointsVisibleHigh = value; InvalidateChart(32); }
        }
        
        /// <summary>
        /// Gets or sets point style.
        /// </summary>
        [Description("Point style.")]
        public override PointShapeStyle PointStyle
        {
            get { return m_pointStyleHigh; }
            set { m_ioSetPointStyle(value); InvalidateChart(32); }
        }
        
        /// <summary>
        /// Gets and sets points.
        /// </summary>
        [Description("Area series points array, to store data at once.")]
        public AreaSeriesPoint[] Points
        {
            get
            {
                // Returns a new copy of the stored points on every read; editing it changes
                // nothing until it is assigned back.
                AreaSeriesPoint[] ap = new AreaSeriesPoint[m_iPointCount];
                for (int i = 0; i < m_iPointCount; i++)
                {
                    ap[i].X = m_points[i].X;
                    ap[i].Y = m_points[i].YHigh;
                    ap[i].Tag = m_points[i].Tag;
                }
                return ap;
            }
            set
            {
                // The array is sized exactly to the new data, so adding never needs to grow it;
                // null leaves the series empty.
                if (value != null)
                {
                    m_points = new HighLowSeriesPoint[value.Length];
                }
                else
                {
                    m_points = new HighLowSeriesPoint[0];
                }
                // Resetting the count makes the assignment replace the points instead of
                // appending.
                m_iPointCount = 0;
                m_ioAddPointsToArray(value, false);
                InvalidateChart(32);
            }
        }
    }
}
