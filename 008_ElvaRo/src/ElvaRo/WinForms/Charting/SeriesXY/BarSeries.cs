using DrawDataBuffer = ElvaRo.RenderingEngine.DrawData;
using CustomLegendBoxRenderer = ElvaRo.WinForms.Charting.gtawf;
namespace ElvaRo.WinForms.Charting.SeriesXY
{
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WinForms.Charting.Axes;
    using ElvaRo.WinForms.Charting.DataCursor;
    using ElvaRo.WinForms.Charting.Titles;
    using ElvaRo.WinForms.Charting.Views;
    using ElvaRo.WinForms.Charting.Views.ViewXY;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Threading;

    [Serializable()]
    [Description("Bars series present the data as vertical column(s).")]
    public class BarSeries : SeriesBaseXY, IDataCursor<PointDouble2D>, ILegendBoxItem
    {
        /// <summary>
        /// [THREAD SYNC]: SERIES LOCK ALSO
        /// BarSeries Values.
        /// Do not use directly, use Add / Get / Set instead.
        /// </summary>
        internal BarSeriesValue[] m_aValues = new BarSeriesValue[0];

        /// <summary>
        /// Initial size for collections.
        /// </summary>
        private const int ciValuesInitialSize = 0;

        internal object m_lockValues = new object();

        /// <summary>
        /// The border color in UI.
        /// </summary>
        private Color m_colorBorderUI;

        /// <summary>
        /// Border width of bars.
        /// </summary>
        internal double m_dBorderWidth = 1.0;

        internal SeriesTitle m_title;

        internal Fill m_fill;

        internal BarLabelsStyle m_labelStyle;

        internal Shadow m_shadow;

        /// <summary>
        /// Bar thickness in pixels.
        /// </summary>
        internal int m_iBarThickness = 40;

        /// <summary>
        /// Base level value.
        /// </summary>
        internal double m_dBaseLevel = 0;

        [NonSerialized]
        internal DrawDataBuffer m_bufferBars;

        [NonSerialized]
        internal DrawDataBuffer m_bufferLegendIcon;

        [NonSerialized]
        internal BarSeriesDrawHelper m_drawHelper;

        /// <summary>The chart's name for m_drawHelper (the bars of the last drawing).</summary>
        internal BarSeriesDrawHelper nauan { get { return m_drawHelper; } }

        // Shadow rectangles of the bars (m_ddBarShadows): the chart's bar passes (LanneRen.VerticalBars, LanneRen.HorizontalBarsGdi,
        // LightningChart.VerticalBarsGdi) build, draw and drop it under the name nauam.
        [NonSerialized]
        internal DrawDataBuffer m_ddBarShadows;
        internal DrawDataBuffer nauam { get { return m_ddBarShadows; } set { m_ddBarShadows = value; } }

        internal Fill m_fillLegendIcon;

        internal bool m_bValuesCreatedByDesignerRandomizer = false;

        [NonSerialized]
        private List<RectangleRD> m_listReductedRectangles = new List<RectangleRD>();

        [NonSerialized]
        private OldDataDroppedEventHandler m_OldDataDroppedHandler;

        [NonSerialized]
        internal ColorRD m_clrBorderBuffered = ColorRD.FromArgb(128, ColorRD.Black);

        public BarSeries()
            : base()
        {
            Construct();
        }

        public BarSeries(ViewXY ownerView, AxisX axisX, AxisY axisY)
            : base(ownerView)
        {
            // The axes are set before attaching to the view and before Construct, so that work can
            // already use them.
            m_axisY = axisY;
            m_axisX = axisX;
            UpdateAxisIndexes(ownerView);
            Construct();
        }

        internal override void ImplDispose(ChartNode obj)
        {
            ViewXY objOwner = m_Parent as ViewXY;
            // The series is removed from the view's bar list only while it is part of the chart
            // tree and the owner is an XY view.
            if (m_bDisposeCompleted && objOwner != null && objOwner.m_listBarSeries != null)
            {
                objOwner.m_listBarSeries.Remove((BarSeries)obj);
            }
        }

        protected override void Construct()
        {
            base.Construct();
            m_drawHelper = new BarSeriesDrawHelper(this);
            // The UI border colour is derived from the buffered default of 128-alpha black, so
            // both start in step.
            m_colorBorderUI = ChartExtensions.ToColor(m_clrBorderBuffered);

            CreateFill();
            CreateShadow();
            CreateLabelStyle();
            CreateTitle();
        }

        private void CreateFill()
        {
            if (m_fill != null)
            {
                m_fill.Dispose();
            }
            m_fill = new Fill(this);
            // New fills start with the default bar colour for both the solid and the gradient
            // colour, so a gradient shows as flat until it is changed.
            ChartTools.AssignColor(ref m_fill.m_color, ChartExtensions.ColorToRD(DefaultColors.Bars), ref m_fill.m_colorUI);
            ChartTools.AssignColor(ref m_fill.m_colorGradient, ChartExtensions.ColorToRD(DefaultColors.Bars), ref m_fill.m_colorGradientUI);
        }

        private void CreateShadow()
        {
            if (m_shadow != null)
            {
                m_shadow.Dispose();
            }
            m_shadow = new Shadow(this);
        }

        private void CreateLabelStyle()
        {
            if (m_labelStyle != null)
            {
                m_labelStyle.Dispose();
            }
            m_labelStyle = new BarLabelsStyle(this);
        }

        protected override void CreateTitle()
        {
            base.CreateTitle();
            if (m_title != null)
            {
                m_title.Dispose();
            }
            m_title = new SeriesTitle(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_bufferBars != null)
                {
                    DrawDataBuffer.DisposeAndNull(ref m_bufferBars);
                }
                if (m_drawHelper != null)
                {
                    m_drawHelper.Dispose();
                }
                if (m_shadow != null)
                {
                    m_shadow.Dispose();
                }
                if (m_title != null)
                {
                    m_title.Dispose();
                }
                if (m_fill != null)
                {
                    m_fill.Dispose();
                }
                if (m_labelStyle != null)
                {
                    m_labelStyle.Dispose();
                }
                if (m_fillLegendIcon != null)
                {
                    m_fillLegendIcon.Dispose();
                }
            }

            // Values and child references are cleared even when disposing is false. Only the
            // disposal of managed children is conditional.
            m_aValues = null;

            m_drawHelper = null;
            m_shadow = null;
            m_title = null;
            m_fill = null;
            m_labelStyle = null;
            m_fillLegendIcon = null;

            base.Dispose(disposing);
        }

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_drawHelper = new BarSeriesDrawHelper(this);
            m_listReductedRectangles = new List<RectangleRD>();
            // After deserialisation the values always count as user data, not designer-generated.
            m_bValuesCreatedByDesignerRandomizer = false;
            // The buffered border colour is not serialised, so it is rebuilt from the serialised
            // UI colour. Draw helpers and clip lists, which are also not serialised, are recreated
            // here.
            SetBorderColor(m_colorBorderUI);
        }

        internal override bool GetSeriesName(out string str)
        {
            str = m_title.m_strTitleText;
            return m_bShowInLegendBox;
        }

        internal override ColorRD GetToneColor()
        {
            return m_title.m_color;
        }

        internal override SeriesTitle GetSeriesTitle()
        {
            return m_title;
        }

        internal override bool ChangeParentChartNode(IChartNodeInt objProperties)
        {
            bool bRes = base.ChangeParentChartNode(objProperties);

            // A missing shadow serves as the sign that the child objects were never built, as
            // after deserialising an incomplete object, so everything is constructed. Otherwise
            // the existing children are reparented.
            if (m_shadow == null)
            {
                Construct();
            }
            else
            {
                if (m_shadow != null)
                {
                    bRes |= m_shadow.ChangeParentChartNode(this);
                }
                if (m_fill != null)
                {
                    bRes |= m_fill.ChangeParentChartNode(this);
                }
                if (m_labelStyle != null)
                {
                    bRes |= m_labelStyle.ChangeParentChartNode(this);
                }
                if (m_title != null)
                {
                    bRes |= m_title.ChangeParentChartNode(this);
                }
            }

            //Return
            return bRes;
        }

        private void SetTitle(SeriesTitle value)
        {
            SetTitle(ref m_title, value);
        }

        private void SetFill(Fill value)
        {
            // Reassigning the same fill returns early. Without this check, the fill would be
            // disposed and then attached again.
            if (m_fill == value)
            {
                return;
            }
            if (m_fill != null)
            {
                m_fill.Dispose();
            }
            m_fill = value;
            if (m_fill != null)
            {
                m_fill.ChangeParentChartNode(this);
            }
            else
            {
                // A null assignment is replaced by a fresh default only when
                // bInstantiateNullObjects is set; otherwise the member stays null.
                if (m_bReferenceValidOpenForUse)
                {
                    CreateFill();
                }
            }
        }

        private void SetLabelStyle(BarLabelsStyle value)
        {
            // Assigning the current label style again disposes it and then reattaches the disposed
            // object.
            if (m_labelStyle != null)
            {
                m_labelStyle.Dispose();
            }
            m_labelStyle = value;
            if (m_labelStyle != null)
            {
                m_labelStyle.ChangeParentChartNode(this);
            }
            else
            {
                if (m_bReferenceValidOpenForUse)
                {
                    CreateLabelStyle();
                }
            }
        }

        private void SetShadow(Shadow value)
        {
            // Unlike fill and label style, the old shadow is not disposed when it is replaced.
            m_shadow = value;
            if (m_shadow != null)
            {
                m_shadow.ChangeParentChartNode(this);
            }
            else
            {
                if (m_bReferenceValidOpenForUse)
                {
                    CreateShadow();
                }
            }
        }

        private void SetBorderColor(Color value)
        {
            m_colorBorderUI = value;
            m_clrBorderBuffered = ChartExtensions.ColorToRD(m_colorBorderUI);
        }

        public override void Clear()
        {
            lock (m_lockValues)
            {
                // Clearing installs a new empty array rather than emptying the old one, so
                // snapshots held by readers stay intact.
                m_aValues = new BarSeriesValue[0];
            }

            ExecPropertyChanged(this, this, (uint)(NotifyPropertyFlags.InvalidateData), "");
        }

        /// <summary>
        /// Comparer function that sorts the bar series in increasing order, regarding the Y value (height).
        /// </summary>
        internal int CompareAscending(BarSeriesValue value1, BarSeriesValue value2)
        {
            // Comparison uses plain <, ==, so any NaN value compares as greater than everything,
            // and ordering with NaN is not consistent.
            if (value1.Value < value2.Value)
            {
                return -1;
            }
            else if (value1.Value == value2.Value)
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Comparer function that sorts the bar series in decreasing order, regarding the Y value (height).
        /// </summary>
        internal int CompareDescending(BarSeriesValue value1, BarSeriesValue value2)
        {
            if (value1.Value < value2.Value)
            {
                return 1;
            }
            else if (value1.Value == value2.Value)
            {
                return 0;
            }
            return -1;
        }

        internal override void FreeDrawData(bool bLowerObjectsToo = false)
        {
            base.FreeDrawData(bLowerObjectsToo);

            if (m_title != null)
            {
                m_title.FreeDrawData();
            }

            if (m_drawHelper != null)
            {
                m_drawHelper.ClearData();
            }

            if (m_listReductedRectangles != null)
            {
                m_listReductedRectangles.Clear();
            }

            DrawDataBuffer.DisposeAndNull(ref m_bufferBars);
            DrawDataBuffer.DisposeAndNull(ref m_bufferLegendIcon);

            if (m_fill != null)
            {
                m_fill.DisposeBrushes();
            }
        }

        /// <summary>
        /// Removes count fills of the drawn bars from position on, disposing each (the chart's
        /// bar passes call it as rknub for the fills left over beyond the bar rectangles).
        /// </summary>
        /// <param name="position">Index of the first fill to remove</param>
        /// <param name="count">Number of fills to remove</param>
        internal void rknub(int position, int count)
        {
            List<Fill> fills = m_drawHelper.m_listBarFills;
            int removedCount = count;
            // The count is limited to the list length, but position is not checked.
            if (fills.Count < count) removedCount = fills.Count;

            int removedIndex = position;
            for (int i = 0; i < removedCount; i++)
            {
                fills[removedIndex++].Dispose();
            }

            fills.RemoveRange(position, removedCount);
        }

        internal override void FreeLegendDrawData()
        {
            base.FreeLegendDrawData();
            DrawDataBuffer.DisposeAndNull(ref m_bufferLegendIcon);
            if (m_fillLegendIcon != null)
            {
                m_fillLegendIcon.Dispose();
            }
            m_fillLegendIcon = null;
        }

        /// <summary>
        /// Clips the bar rectangles and stores the visible ones.
        /// </summary>
        internal void ReduceBarRectangles(RectangleRD rectClip)
        {
            if (m_drawHelper == null || m_drawHelper.m_listBarRectangles == null)
            {
                return;
            }

            foreach (RectangleRD rect in m_drawHelper.m_listBarRectangles)
            {
                // Rectangles that are outside the graph area MUST be dropped, otherwise they can cause
                // rendering problems in DirectX engine ('D2DERR_RECT_OUT_OF_BOUNDS' AV)!
                if (0f < rectClip.Width)
                {
                    rect.Intersect(rectClip);
                }

                if (0f < rect.Width)
                {
                    // Store the reduced rectangle.
                    m_listReductedRectangles.Add(rect);
                }
            }
        }

        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Dynamic update is false - return false.
            if (!base.IsPositionOver(x, y, useDIP))
            {
                return false;
            }

            if (useDIP)
            {
                UserInteractiveObject.DipToPixels(ref x, ref y);
            }

            // This overload tests only the clipped rectangles, so a bar that was cut away entirely
            // never reports a hit. The overload with a value index tests the unclipped rectangles
            // instead.
            if (m_listReductedRectangles != null && 0 < m_listReductedRectangles.Count)
            {
                foreach (RectangleRD rectBar in m_listReductedRectangles)
                {
                    if (rectBar.X <= x && x <= rectBar.Right && rectBar.Y <= y && y <= rectBar.Bottom)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public bool IsPositionOver(int x, int y, out int valueIndex, bool useDIP = false)
        {
            valueIndex = -1;

            if (!base.IsPositionOver(x, y, useDIP))
            {
                return false;
            }

            if (useDIP)
            {
                UserInteractiveObject.DipToPixels(ref x, ref y);
            }

            int index = 0;
            if (m_drawHelper != null)
            {
                for (int i = 0; i < m_drawHelper.m_listBarRectangles.Count; i++)
                {
                    RectangleRD rectBar = m_drawHelper.m_listBarRectangles[i];

                    if (rectBar.X <= x && x <= rectBar.Right && rectBar.Y <= y && y <= rectBar.Bottom)
                    {
                        // Drawn rectangles can be reduced and sorted, so their order differs from
                        // Values. The map converts a rectangle index back to the index in Values.
                        valueIndex = m_drawHelper.m_listReductedAndSortedBarsToValues[i];
                        return true;
                    }
                    ++index;
                }
            }

            return false;
        }

        /// <summary>
        /// Get the series bars as rectangles.
        /// </summary>
        /// <returns></returns>
        public RectangleXY[] GetBarRectangles()
        {
            if (m_drawHelper != null)
            {
                // Rectangles are truncated to integers. This returns null only when the draw
                // helper is gone, as after Dispose.
                RectangleXY[] rectBars = new RectangleXY[m_drawHelper.m_listBarRectangles.Count];
                for (int i = 0; i < rectBars.Length; i++)
                {
                    rectBars[i] = new RectangleXY((int)m_drawHelper.m_listBarRectangles[i].X, (int)m_drawHelper.m_listBarRectangles[i].Y, (int)m_drawHelper.m_listBarRectangles[i].Width, (int)m_drawHelper.m_listBarRectangles[i].Height);
                }
                return rectBars;
            }

            return null;
        }

        /// <summary>
        /// Disposes and removes at most as many pixel rectangles as exist, starting at
        /// oldestDisplayedValueIndex. With a nonzero start, the start plus the count must still fit
        /// in the list, or RemoveRange throws.
        /// </summary>
        internal void NewRemoveData(int oldestDisplayedValueIndex, int valuesToRemove)
        {
            int count = valuesToRemove;
            if (m_drawHelper.m_listBarPixelRectangles.Count < valuesToRemove)
            {
                count = m_drawHelper.m_listBarPixelRectangles.Count;
            }
            int i = oldestDisplayedValueIndex;
            for (int a = 0; a < count; a++)
            {
                // Each rectangle is disposed before RemoveRange drops it from the list.
                m_drawHelper.m_listBarPixelRectangles[i++].Dispose();
            }
            m_drawHelper.m_listBarPixelRectangles.RemoveRange(oldestDisplayedValueIndex, count);
        }
        #region ISerieXY Members

        #region LoadFromCSV

        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            char charToSplit;
            char charDecimalPointToUse;

            if (!System.IO.File.Exists(file))
            {
                return false;
            }
            ChartTools.SeparatorCSV_GetValuesForSeries(separator, out charToSplit, out charDecimalPointToUse);

            List<BarSeriesValue> listPoint = new List<BarSeriesValue>();

            ChartTools.CsvLineReader eachLineAction = (line) =>
            {
                string[] split = line.Split(charToSplit);
                // A line must split into exactly three fields, X, Y and Text. A text containing
                // the separator, or any other field count, rejects the line.
                if (split.Length != 3)
                {
                    return false;
                }
                BarSeriesValue point = new BarSeriesValue();
                point.Location = SafeParse(split[0]);
                point.Value = SafeParse(split[1]);
                point.Text = split[2];
                // Loaded values start with no cached rectangle and no range position (-1), so the
                // draw code computes them fresh.
                point.m_rect = RectangleRD.Empty;
                point.m_nRectAsRangeXPosition = -1;

                listPoint.Add(point);

                return true;
            };

            var readResult = ChartTools.ReadCsvFile(file, separator, eachLineAction);

            // Values are replaced only when ChartTools.ReadCsvFile reports success. On failure the
            // existing values stay as they are.
            if (readResult.Item1)
            {
                Values = listPoint.ToArray();
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region DeleteValue

        /// <summary>
        /// Deletes one value from values.
        /// </summary>
        /// <param name="valueIndex">Value index to be removed.</param>
        /// <param name="invalidateChart">Chart will be invalidatated if set to true.</param>
        /// <returns>Returns true if successful, false if valueIndex is out of range.</returns>
        public bool DeleteValue(int valueIndex, bool invalidateChart)
        {
            bool bChanged = false;

            lock (m_lockValues)
            {
                // An index out of range changes nothing and returns false, yet with
                // invalidateChart set the chart is still notified.
                if (valueIndex >= 0 && valueIndex < m_aValues.Length)
                {
                    //Calculate new values count
                    int iNewValuesCount = m_aValues.Length - 1;
                    //Create new array
                    BarSeriesValue[] aNew = new BarSeriesValue[iNewValuesCount];
                    //Copy values before the "valueIndex"
                    Array.Copy(m_aValues, aNew, valueIndex);
                    //Copy values after the "valueIndex"
                    Array.Copy(m_aValues, valueIndex + 1, aNew, valueIndex, iNewValuesCount - valueIndex);
                    //Store new values
                    m_aValues = aNew;
                    bChanged = true;
                }
            }

            if (invalidateChart)
            {
                ExecPropertyChanged(this, this, (uint)(NotifyPropertyFlags.InvalidateData), "");
            }

            return bChanged;
        }

        #endregion

        [Description("Occurs when old data points have been dropped.")]
        public event OldDataDroppedEventHandler OldDataDropped
        {
            add
            {
                // Lock-free add: the handler is combined and published with CompareExchange, and
                // the loop retries if another thread changed the field between the read and the
                // swap.
                OldDataDroppedEventHandler handler = m_OldDataDroppedHandler;
                OldDataDroppedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    OldDataDroppedEventHandler handler3 = (OldDataDroppedEventHandler)Delegate.Combine(handler2, value);
                    handler = Interlocked.CompareExchange(ref m_OldDataDroppedHandler, handler3, handler2);
                }
                while (handler != handler2);
            }
            remove
            {
                // Lock-free remove works the same way as add, retrying until the swap sees an
                // unchanged field.
                OldDataDroppedEventHandler handler = m_OldDataDroppedHandler;
                OldDataDroppedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    OldDataDroppedEventHandler handler3 = (OldDataDroppedEventHandler)Delegate.Remove(handler2, value);
                    handler = Interlocked.CompareExchange(ref m_OldDataDroppedHandler, handler3, handler2);
                }
                while (handler != handler2);
            }
        }

        /// <summary>
        /// The delegate to use for handlers that receive the OldDataDropped event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the OldDataDropped event.")]
        public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedBarSeriesEventArgs e);

        /// <summary>
        /// Notifies if old data is dropped.
        /// </summary>
        /// <param name="existingDataPointMinX"></param>
        /// <param name="droppedBeforeX"></param>
        internal void RaiseOldDataDropped(double existingDataPointMinX, double droppedBeforeX)
        {
            // The handler field is read twice, once for the null check and once for the call. A
            // concurrent remove between the two reads could leave it null.
            if (m_OldDataDroppedHandler != null)
            {
                OldDataDroppedBarSeriesEventArgs args = new OldDataDroppedBarSeriesEventArgs();
                args.DroppedBeforeX = droppedBeforeX;
                args.ExistingDataPointMinX = existingDataPointMinX;
                args.Series = this;

                m_OldDataDroppedHandler(this, args);
            }
        }

        /// <summary>
        /// The amount of point in this series
        /// </summary>
        [Description("Values count stored in the Values array.")]
        public int ValuesCount
        {
            get
            {
                return m_aValues.Length;
            }
        }

        /// <summary>
        /// If valueIndex is negative or >= Count, zero is returned.
        /// </summary>
        public double GetXValue(int valueIndex)
        {
            // An index out of range gives 0, not an exception, which is indistinguishable from a
            // real 0.
            if (valueIndex >= 0 && valueIndex < m_aValues.Length)
            {
                return m_aValues[valueIndex].Location;
            }
            return 0;
        }

        /// <summary>
        /// If valueIndex is negative or >= Count, zero is returned.
        /// </summary>
        public double GetYValue(int valueIndex)
        {
            if (valueIndex >= 0 && valueIndex < m_aValues.Length)
            {
                return m_aValues[valueIndex].Value;
            }
            return 0;
        }

        /// <summary>
        /// If valueIndex is negative or >= Count, empty string is returned.
        /// </summary>
        public string GetText(int valueIndex)
        {
            if (valueIndex >= 0 && valueIndex < m_aValues.Length)
            {
                return m_aValues[valueIndex].Text;
            }
            return "";
        }

        /// <summary>
        /// Sort the bar Y values (height) in specific order.
        /// Useful when adding large amount of data.
        /// </summary>
        /// <param name="ascending">If true, ascending order will be used. Otherwise descending order.</param>
        public void SortData(bool ascending)
        {
            // A null or empty array is left as it is.
            if (m_aValues == null || m_aValues.Length < 1)
            {
                return;
            }

            int count = m_aValues.Length;

            List<BarSeriesValue> listPositiveValues = new List<BarSeriesValue>(count);
            List<BarSeriesValue> listNegativeValues = new List<BarSeriesValue>(count);

            for (int i = 0; i < count; i++)
            {
                if (m_aValues[i].Value < 0)
                {
                    listNegativeValues.Add(m_aValues[i]);
                }
                else
                {
                    listPositiveValues.Add(m_aValues[i]);
                }
            }

            // Sort by value in the list
            if (ascending)
            {
                listPositiveValues.Sort(CompareDescending);
                listNegativeValues.Sort(CompareAscending);
            }
            else
            {
                listPositiveValues.Sort(CompareAscending);
                listNegativeValues.Sort(CompareDescending);
            }

            // Combine the list
            List<BarSeriesValue> listCombined = new List<BarSeriesValue>(count);
            listCombined.AddRange(listPositiveValues);
            listCombined.AddRange(listNegativeValues);

            // Destructive sorting, however the original array size remain same.
            m_aValues = listCombined.ToArray();
        }

        /// <summary>
        /// Delete values before specified x axis value.
        /// </summary>
        /// <param name="xValue">X axis value to delete. All values located before this axis value will be removed from values collection.</param>
        public void DeleteValuesBeforeX(double xValue)
        {
            // Values must already be ordered by Location; deletion stops at the first value that
            // is not before xValue. For example, locations {1,2,5,3} with xValue 4 delete only the
            // first two.
            lock (m_lockValues)
            {
                //Calculate new values amount to store to aNew array
                int iOldValCount = m_aValues.Length;
                int iDeleteCount = 0;
                //Loop all values
                for (int i = 0; i < iOldValCount; i++)
                {
                    //Break only when TIME of value is not before xValue param.
                    if (!(m_aValues[i].Location < xValue))
                    {
                        break;
                    }
                    iDeleteCount++;
                }
                //Create actual array
                BarSeriesValue[] newValues = new BarSeriesValue[iOldValCount - iDeleteCount];
                // When nothing is before xValue the array is still copied, with the same length.
                Array.Copy(m_aValues, iDeleteCount, newValues, 0, iOldValCount - iDeleteCount);
                //Store created array to m_aValues
                m_aValues = newValues;
            }
        }

        /// <summary>
        /// Adds a value to the end of the values.
        /// </summary>
        /// <param name="xValue">X axis location of the bar.</param>
        /// <param name="yValue">Value of the bar.</param>
        /// <param name="text">Text of the bar.</param>
        /// <param name="invalidateChart">Chart will be invalidatated if set to true.</param>
        /// <returns>Index of the added value.</returns>
        public int AddValue(double xValue, double yValue, string text, bool invalidateChart)
        {
            // Values is copy-on-write: each add allocates a new array one longer, so appending n
            // values one at a time costs O(n²). Readers that hold the old array see a consistent
            // snapshot.
            lock (m_lockValues)
            {
                //Calculate new values count
                int iNewValuesCount = m_aValues.Length + 1;
                //Create new array
                BarSeriesValue[] aNew = new BarSeriesValue[iNewValuesCount];
                //Copy old values
                Array.Copy(m_aValues, aNew, m_aValues.Length);
                //Set the new value
                aNew[iNewValuesCount - 1].Location = xValue;
                aNew[iNewValuesCount - 1].Value = yValue;
                aNew[iNewValuesCount - 1].Text = text;
                //Store new values
                m_aValues = aNew;
            }

            if (invalidateChart)
            {
                ExecPropertyChanged(this, this, (uint)(NotifyPropertyFlags.InvalidateData), "");
            }

            // This read happens outside the lock, so a concurrent add can make the returned index
            // differ from the slot just written.
            return m_aValues.Length - 1;
        }

        /// <summary>
        /// Sets one value of the values.
        /// </summary>
        /// <param name="valueIndex">Value index to be set.</param>
        /// <param name="xValue">X axis location of the bar.</param>
        /// <param name="yValue">Value of the bar.</param>
        /// <param name="text">Text of the bar.</param>
        /// <param name="invalidateChart">Chart will be invalidatated if set to true.</param>
        /// <returns>Returns true if successful, false if valueIndex is out of range.</returns>
        public bool SetValue(int valueIndex, double xValue, double yValue, string text, bool invalidateChart)
        {
            bool bChanged = false;

            lock (m_lockValues)
            {
                if (valueIndex >= 0 && valueIndex < m_aValues.Length)
                {
                    m_aValues[valueIndex].Location = xValue;
                    m_aValues[valueIndex].Value = yValue;
                    m_aValues[valueIndex].Text = text;
                    // Clearing the cached rectangle forces this bar's geometry to be recalculated
                    // on the next draw.
                    m_aValues[valueIndex].m_rect = RectangleRD.Empty;
                    bChanged = true;
                }
            }

            if (invalidateChart)
            {
                ExecPropertyChanged(this, this, (uint)(NotifyPropertyFlags.InvalidateData), "");
            }

            return bChanged;
        }

        public override void InvalidateData()
        {
            // The cached rectangle of every value is reset before the base invalidation, so no bar
            // keeps stale geometry.
            for (int i = 0; i < m_aValues.Length; i++)
            {
                m_aValues[i].m_rect = RectangleRD.Empty;
            }
            base.InvalidateData();
        }

        public override string GetTitleText()
        {
            if (m_title == null)
            {
                return string.Empty;
            }
            return m_title.m_strTitleText;
        }

        internal override ColorRD GetSeriesColor()
        {
            return m_fill.m_color;
        }

        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            bool bRes = false;
            ChartTools.SaveFileCreateFolder(file);
            using (StreamWriter writer = File.CreateText(file))
            {
                if (m_aValues != null)
                {
                    // Set format
                    char cDecimalPoint;
                    char cDecimalPointToUse;
                    ChartTools.SeparatorCSV_GetValuesForSeries(separator, out cDecimalPoint, out cDecimalPointToUse);

                    // The column separator comes first in the pair returned by GetSeparatorChars,
                    // although the variable is named as a decimal point. The header uses the same
                    // separator as the rows.
                    writer.WriteLine("X" + cDecimalPoint + "Y" + cDecimalPoint + "Text");

                    int numVals = m_aValues.Length;
                    for (int i = 0; i < numVals; i++)
                    {
                        // Texts are written unquoted, so a text that contains the separator will
                        // not load back, because the line splits into more than three fields.
                        string strValueRow = String.Format("{1}{0}{2}{0}{3}",
                                                                cDecimalPoint,
                                                                ChartTools.DoubleValueToLineCSV(m_aValues[i].Location, cDecimalPointToUse),
                                                                ChartTools.DoubleValueToLineCSV(m_aValues[i].Value, cDecimalPointToUse),
                                                                m_aValues[i].Text);
                        writer.WriteLine(strValueRow);
                    }
                }
                // Returns true even when m_aValues is null; the file then contains no rows, not
                // even the header.
                bRes = true;
            }
            return bRes;
        }

        #endregion

        public override string ToString()
        {
            // The empty string is returned deliberately, whatever the title or values.
            return "";
        }

        #region IDataCursor<PointDouble2D> Members

        PointDouble2D IDataCursor<PointDouble2D>.ycqvk(ElvaRo.WinForms.Charting.PointFloat pt, ElvaRo.WinForms.Charting.DataCursor.DataCursor dataCursor,
            out ElvaRo.WinForms.Charting.PointFloat graphXYCoord, out float distanceSquared)
        {
            // Setup default output as empty/max result
            graphXYCoord = new ElvaRo.WinForms.Charting.PointFloat(float.NaN, float.NaN);
            distanceSquared = float.MaxValue;
            // A null m_aValues counts as no values; the check below then returns the empty result.
            int valueCount = (m_aValues == null) ? 0 : m_aValues.Length;
            int valueIndex = m_axisX.GetAreaIndexOfCoordF(pt.X);
            PointDouble2D retResult = new PointDouble2D(double.NaN, double.NaN);
            // Check if series visible and we actually have values to test
            if (!m_bEnableCursorTracking || !m_bVisible || m_aValues == null || valueCount < 1 || valueIndex < 0)
            {
                return retResult;
            }

            // Get the closest point inside axis bounds
            Lcal closestPoint = m_axisX.GetWhichAxisAreaContainThisPoint(
                (int)pt.X, 0, valueIndex, true);
            // If we don't have close points, we don't have to check more
            if (closestPoint == null)
            {
                return retResult;
            }

            // Calculate bounding rectangle for the graph - will be simulating bar graph
            RectangleRD boundingRectangle = closestPoint.m_rectBounds;
            if (m_bLimitYToStackSegment)
            {
                // Update rectangle based on segment
                float segTop;
                float segHeight;
                m_axisY.GetGraphSegmentTopAndHeight(out segTop, out segHeight);
                boundingRectangle.Y = segTop;
                boundingRectangle.Height = segHeight;
            }
            // Check is mouse over the x range and determine the segment to which point belongs inside bar
            float currentMinDist = float.MaxValue;
            PointFloat tempResult = new PointFloat(float.NaN, float.NaN);
            // Current values at the point
            double x, y;
            m_axisX.CoordToValuePx((int)pt.X, out x, false);
            m_axisY.CoordToValue(pt.Y, out y);

            // Check is horizontal
            bool isHorizontal = (m_Parent as ViewXY).m_barViewOptions.m_orientation == BarsOrientation.Horizontal;

            double retY = double.NaN;
            float curSegDistSq = float.MaxValue;
            int closestSegment = -1;
            // Every drawn bar rectangle is scanned, not only the one under the cursor. The edge
            // nearest to the point across all covering bars wins, and its bar value or the base
            // level becomes the result.
            for (int i = 0; i < m_drawHelper.m_listBarRectangles.Count; i++)
            {
                RectangleRD rect = m_drawHelper.m_listBarRectangles[i];
                // Horizontal orientation: Bars to right or left
                if (isHorizontal)
                {
                    // Check if the rectangle Y covers the point Y
                    if (rect.Top <= pt.Y && pt.Y <= rect.Bottom)
                    {
                        // Check the closest X of sides
                        float distLeft = rect.Left - pt.X;
                        distLeft *= distLeft;
                        bool bUpdate = false;
                        if (distLeft < curSegDistSq)
                        {
                            curSegDistSq = distLeft;
                            bUpdate = true;
                        }
                        float distRight = rect.Right - pt.X;
                        distRight *= distRight;
                        if (distRight < curSegDistSq)
                        {
                            curSegDistSq = distRight;
                            bUpdate = true;
                        }
                        if (bUpdate)
                        {
                            closestSegment = i;
                            // Decide the value...
                            if (Math.Abs(x - m_dBaseLevel) < Math.Abs(x - m_drawHelper.m_listBarValues[i]))
                            {
                                retY = m_dBaseLevel;
                            }
                            else
                            {
                                retY = m_drawHelper.m_listBarValues[i];
                            }
                            // Convert to square graph coordinates
                            tempResult.X = m_axisX.ValueToCoordF(retY, false, null);
                        }
                    }
                }
                // Vertical orientation: Bars up / down (default)
                else
                {
                    // Check if the rectangle X covers the point X
                    if (rect.Left <= pt.X && pt.X <= rect.Right)
                    {
                        // Process rectangle
                        float topHere = rect.Top;
                        float bottomHere = rect.Bottom;

                        // Clip vertically
                        if (m_bLimitYToStackSegment)
                        {
                            if (topHere < boundingRectangle.Y)
                            {
                                topHere = boundingRectangle.Y;
                            }
                            if (boundingRectangle.Bottom < bottomHere)
                            {
                                bottomHere = boundingRectangle.Bottom;
                            }
                        }

                        // Check the closest Y of sides
                        float distTop = topHere - pt.Y;
                        distTop *= distTop;
                        bool bUpdate = false;
                        if (distTop < curSegDistSq)
                        {
                            curSegDistSq = distTop;
                            bUpdate = true;
                        }
                        float distBottom = bottomHere - pt.Y;
                        distBottom *= distBottom;
                        if (distBottom < curSegDistSq)
                        {
                            curSegDistSq = distBottom;
                            bUpdate = true;
                        }
                        if (bUpdate)
                        {
                            closestSegment = i;
                            // Decide the value...
                            if (Math.Abs(y - m_dBaseLevel) < Math.Abs(y - m_drawHelper.m_listBarValues[i]))
                            {
                                retY = m_dBaseLevel;
                            }
                            else
                            {
                                retY = m_drawHelper.m_listBarValues[i];
                            }
                            // Convert to square graph coordinates
                            tempResult.Y = m_axisY.ValueToCoordNonDPI(retY);
                        }
                    }
                }
            }

            // If we found the segment, store the value as result
            if (0 <= closestSegment && curSegDistSq < currentMinDist)
            {
                currentMinDist = curSegDistSq;
                // Result coordinates - may need to be changed for reverse
                if (isHorizontal)
                {
                    retResult.X = retY;
                    tempResult.Y = pt.Y;
                    // Convert back to VALUE space because of conversions that may have happened with graph coords
                    double tempY;
                    // The Y pixel is converted back to a value so the returned point is in axis
                    // value space, like the X result.
                    m_axisY.CoordToValue(tempResult.Y, out tempY);
                    retResult.Y = tempY;
                }
                else
                {
                    tempResult.X = pt.X;
                    // Result data point
                    retResult.X = x;
                    retResult.Y = retY;
                }
            }

            // Set out result, if found
            graphXYCoord = new ElvaRo.WinForms.Charting.PointFloat(tempResult.X, tempResult.Y);

            // Return the closest data point
            return retResult;
        }

        #endregion

        #region ILegendBoxItem Members

        /// <summary>
        /// Title item of the series.
        /// May be null if not yet constructed.
        /// </summary>
        BorderedFilledTitle ILegendBoxItem.Title
        {
            get { return m_title; }
        }

        private void DrawLegendData(int x, int centerY, int legendTextsWidth, int iconsHeight, bool resetStoredData, LegendBoxBase legendBox,
            ElvaRo.RenderingEngine.IRenderingEngine renderingEngine, CustomLegendBoxRenderer dxCustomLegendBox)
        {
            ViewXY view = m_Parent as ViewXY;
            if (view == null)
            {
                return;
            }

            // The cached icon fill is rebuilt when it is missing, while the legend box is dragged by the
            // user, or when a reset is requested. Custom legend rendering always asks for a reset.
            if ((m_fillLegendIcon == null || legendBox.m_bDraggedByUser) || resetStoredData)
            {
                if (m_fillLegendIcon != null)
                {
                    m_fillLegendIcon.Dispose();
                }
                m_fillLegendIcon = new Fill(this);
                // Clone
                if (m_fillLegendIcon.m_bitmapFill != null)
                {
                    m_fillLegendIcon.m_bitmapFill.Dispose();
                }
                // The icon gets its own copy of the bitmap fill, so forcing Stretch layout below
                // never changes the series fill itself.
                m_fillLegendIcon.m_bitmapFill = BitmapFill.CloneForBitmapFill(m_fill.m_bitmapFill, true);
                m_fillLegendIcon.m_bitmapSmoothingFilter = m_fill.m_bitmapSmoothingFilter;
                m_fillLegendIcon.m_color = m_fill.m_color;
                m_fillLegendIcon.m_colorGradient = m_fill.m_colorGradient;
                m_fillLegendIcon.m_dGradientDirection = m_fill.m_dGradientDirection;
                m_fillLegendIcon.m_enumGradientFillType = m_fill.m_enumGradientFillType;
                m_fillLegendIcon.m_enumStyle = m_fill.m_enumStyle;
            }
            // Stretch makes the bitmap fill the small legend icon instead of tiling it.
            if (m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
            {
                m_fillLegendIcon.m_bitmapFill.m_enumLayout = ElvaRo.WinForms.Charting.BitmapFillLayout.Stretch;
            }

            RectangleRD rectFill = new RectangleRD(x, centerY - iconsHeight / 2, legendTextsWidth, iconsHeight);
            bool bForDX = false;
            bForDX = dxCustomLegendBox != null;
            // The icon is drawn only when the fill rectangle survives clipping to the legend box;
            // otherwise nothing, not even the base line, is drawn.
            if (LightningChart.IsSeriesLegendVisible(legendBox, ref rectFill, bForDX))
            {
                // Get legend PLOT area, which has already been retrieved in calculations.
                RectangleRD rectLegendPlot = LightningChart.ibiqr(legendBox, bForDX);

                #region Paint symbol

                // The symbol is inset by 3 pixels on each side, so the icon is 6 pixels narrower
                // than the available width.
                m_Chart.ibivn(new RectangleRD(x + 3, centerY - iconsHeight / 2, legendTextsWidth - 6, iconsHeight), m_fillLegendIcon, true, rectFill, false, bForDX);

                #endregion Paint symbol

                // Current clipping rectangle.
                RectangleRD rectTemp = RectangleRD.Empty;

                // The clip is narrowed to the legend plot area only while the base line is drawn,
                // then restored to the saved rectangle.
                if (renderingEngine != null)
                {
                    rectTemp = renderingEngine.GetClipRect();
                    renderingEngine.SetClipRect(rectLegendPlot);
                }
                else if (dxCustomLegendBox != null)
                {
                    rectTemp = dxCustomLegendBox.dyckz();
                    dxCustomLegendBox.dycla(rectLegendPlot);
                }

                RectangleRD rectLine = RectangleRD.Empty;
                if (view.m_barViewOptions.m_orientation == BarsOrientation.Vertical)
                {
                    // Vertical bars get a 2-pixel base line along the bottom of the icon.
                    // Horizontal bars get a 2-pixel line down the left side instead.
                    rectLine = new RectangleRD(x, centerY + iconsHeight / 2 - 2 + 1, legendTextsWidth, 2);
                }
                else
                {
                    // For horizontal bars the line's height uses legendTextsWidth.
                    rectLine = new RectangleRD(x + 1, centerY - iconsHeight / 2, 2, legendTextsWidth);
                }

                // Draw a line
                ColorRD clr = ColorRD.Black;
                if (renderingEngine != null)
                {
                    renderingEngine.DrawRect(rectLine, clr);
                    renderingEngine.SetClipRect(rectTemp);
                }
                else if (dxCustomLegendBox != null)
                {
                    dxCustomLegendBox.dyclb(rectLine, clr);
                    dxCustomLegendBox.dycla(rectTemp);
                }
            }
        }

        /// <summary>
        /// Draws the item to the legend box.
        /// </summary>
        /// <param name="x">Left/Top X coordinate.</param>
        /// <param name="centerY">Vertical center coordinate.</param>
        /// <param name="legendTextsWidth">Width available for the item legend icon.</param>
        /// <param name="iconsHeight">Height available for the item legend icon.</param>
        /// <param name="resetStoredData">If true, in class stored drawing data should be resetted.</param>
        /// <param name="renderingEngine">Rendering engine to use for the item.</param>
        void ILegendBoxItem.whdex(int x, int centerY, int legendTextsWidth, int iconsHeight, bool resetStoredData, ElvaRo.RenderingEngine.IRenderingEngine renderingEngine, LegendBoxBase legendBox)
        {
            DrawLegendData(x, centerY, legendTextsWidth, iconsHeight, resetStoredData, legendBox, renderingEngine, null);
        }

        void ILegendBoxItem.whdey(int x, int centerY, int legendTextsWidth, int iconsHeight, gtawf xCustomLegendBox, LegendBoxBase legendBox)
        {
            DrawLegendData(x, centerY, legendTextsWidth, iconsHeight, true, legendBox, null, xCustomLegendBox);
        }

        #endregion

        #region Proprties

        /// <summary>
        /// Series title.
        /// </summary>
        [Description("Series title.")]
        public SeriesTitle Title
        {
            get
            {
                return m_title;
            }
            set
            {
                SetTitle(value);
                ExecPropertyChanged(this, this, (uint)(NotifyPropertyFlags.None), "");
            }
        }

        /// <summary>
        /// Fill of the bar
        /// </summary>
        [Description("Fill.")]
        public Fill Fill
        {
            get
            {
                return m_fill;
            }
            set
            {
                SetFill(value);
                // Changing the fill, the border width or the border colour recreates graphics as
                // well as recalculating data, because all of these affect the drawn bars.
                ExecPropertyChanged(this, this, (uint)(NotifyPropertyFlags.InvalidateData | NotifyPropertyFlags.LegendBox), "");
            }
        }

        /// <summary>
        /// Style of the label that is be displayed in value point.
        /// </summary>
        [Description("Bar labels style.")]
        public BarLabelsStyle LabelStyle
        {
            get
            {
                return m_labelStyle;
            }
            set
            {
                SetLabelStyle(value);
                ExecPropertyChanged(this, this, (uint)(NotifyPropertyFlags.None), "");
            }
        }

        /// <summary>
        /// The width of the border of the bars in pixels when setting.
        /// The width of the border of the bars in DIP when getting.
        /// </summary>
        [Description("Border width.")]
        public double BorderWidth
        {
            get
            {
                return m_dBorderWidth;
            }
            set
            {
                // Check borders of value
                if (value < 0.0)
                {
                    value = 0.0;
                }
                else if (10.0 < value)
                {
                    value = 10.0;
                }
                m_dBorderWidth = value;
                ExecPropertyChanged(this, this, (uint)(NotifyPropertyFlags.InvalidateData | NotifyPropertyFlags.LegendBox), "");
            }
        }

        /// <summary>
        /// Sets the color of the bar border.
        /// </summary>
        [Description("Border color.")]
        public Color BorderColor
        {
            get
            {
                return m_colorBorderUI;
            }
            set
            {
                // The UI colour and its buffered render colour are kept in step by SetBorderColor.
                // Assigning one field alone would desynchronise them.
                SetBorderColor(value);
                ExecPropertyChanged(this, this, (uint)(NotifyPropertyFlags.InvalidateData | NotifyPropertyFlags.LegendBox), "");
            }
        }

        /// <summary>
        /// Shadow. 
        /// </summary>
        [Description("Shadow below the bar.")]
        public Shadow Shadow
        {
            get
            {
                return m_shadow;
            }
            set
            {
                SetShadow(value);
                ExecPropertyChanged(this, this, (uint)(NotifyPropertyFlags.None), "");
            }
        }

        [Description("Series values.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BarSeriesValue[] Values
        {
            get
            {
                return m_aValues;
            }
            set
            {
                // The assigned array is used by reference and not copied, and null is accepted.
                // Later changes the caller makes to that array affect the series directly.
                lock (m_lockValues)
                {
                    m_aValues = value;
                }

                // Any explicit assignment marks the values as user data, not designer-generated.
                m_bValuesCreatedByDesignerRandomizer = false;

                ExecPropertyChanged(this, this, (uint)(NotifyPropertyFlags.InvalidateData), "");
            }
        }

        /// <summary>
        /// The thickness of the bars in pixels.
        /// </summary>
        [Description("Bar thickness in pixels.")]
        public int BarThickness
        {
            get
            {
                return m_iBarThickness;
            }
            set
            {
                //Check
                if (value < 1)
                    value = 1;

                m_iBarThickness = value;
                ExecPropertyChanged(this, this, (uint)(NotifyPropertyFlags.InvalidateData), "");
            }
        }

        /// <summary>
        /// Set the base level of the bars starting point.
        /// </summary>
        [Description("Base level value.")]
        public double BaseLevel
        {
            get
            {
                return m_dBaseLevel;
            }
            set
            {
                m_dBaseLevel = value;
                ExecPropertyChanged(this, this, (uint)(NotifyPropertyFlags.InvalidateData), "");
            }
        }

        /// <summary>
        /// If true, point can be tracked with cursor.
        /// </summary>
        [Description("Cursor tracking enabled.")]
        public bool CursorTrackEnabled
        {
            get
            {
                return m_bEnableCursorTracking;
            }
            set
            {
                m_bEnableCursorTracking = value;
                ExecPropertyChanged(this, this, (uint)(NotifyPropertyFlags.None), "");
            }
        }

        #endregion

    }
}
