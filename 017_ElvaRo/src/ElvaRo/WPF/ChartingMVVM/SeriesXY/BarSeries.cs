/*
 * Holds the data and state of a chart series that draws one bar per data point in an XY view,
 * keeping its points in an array whose replacements go through a lock object. Data reaches the
 * array through the add, set, delete, sort and CSV-load methods or through the Values dependency
 * property, whose change callback swaps the array and invalidates the chart. Rendering fills
 * m_barRenderingData with bar rectangles and their data indices and values; mtzpn copies the
 * visible rectangles into the hit list that IsPositionOver tests, and the data cursor search walks
 * the same rectangles. Title, fill, shadow and label style are sub-objects owned by the series:
 * Construct creates them, their dependency property callbacks replace them, Dispose releases them,
 * and OnDeserialized rebuilds the fields that are not serialized.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
    /// <summary>
    /// Bars series type.
    /// </summary>
    /// <remarks>
    /// The BarSeries object is used to display bars oriented vertically into plotting area.
    /// </remarks>
    /// <seealso cref="SeriesBaseXY" />
    [Serializable]
    [System.ComponentModel.Description("Bars series present the data as vertical column(s).")]
    public class BarSeries : SeriesBaseXY, IDataCursor<PointDouble2D>
    {
        #region Fields

        /// <summary>
        /// Delegate for event OldDataDropped.
        /// </summary>
        /// <param name="sender">Sender of the event.</param>
        /// <param name="e">Event data.</param>
        [System.ComponentModel.Description("The delegate to use for handlers that receive the OldDataDropped event.")]
        public delegate void OldDataDroppedEventHandler(object sender, OldDataDroppedBarSeriesEventArgs e);

        private const int ciValuesInitialSize = 0;
	    
        /// <summary>
        /// Backing store for the series data; Clear, DeleteValue, DeleteValuesBeforeX, AddValue,
        /// SetValue and the Values callback change it while holding m_lockValues. It starts as an
        /// empty array, so reads of Length work before any data is set.
        /// </summary>
        internal BarSeriesValue[] m_aValues = new BarSeriesValue[0];

        /// <summary>
        /// Mirror of the BorderWidth dependency property; the coerce callback mtwoy keeps the
        /// stored value between 0 and 10, and 1 matches the registered default.
        /// </summary>
        internal double m_dBorderWidth = 1;

        /// <summary>
        /// WPF form of the border color; SetBorderColor keeps it paired with mtwny, and it is the
        /// serialized value from which OnDeserialized rebuilds mtwny.
        /// </summary>
        private System.Windows.Media.Color m_colorBorderUI;

        internal SeriesTitle m_title;

        internal Fill m_fill;

        internal BarLabelsStyle m_labelStyle;

        internal Shadow m_shadow;

        /// <summary>
        /// Bar thickness in pixels, mirrored from BarThickness; mtzpt raises anything below 1 to 1,
        /// and 40 matches the registered default.
        /// </summary>
        internal int m_iBarThickness = 40;

        /// <summary>
        /// Mirror of BaseLevel; the data cursor search also treats it as a snap target and picks it
        /// whenever the cursor value is closer to it than to the bar's own value.
        /// </summary>
        internal double m_dBaseLevel = 0.0d;

        /// <summary>
        /// Released in Dispose and in FreeDrawData through DrawData.DisposeAndNull; being
        /// NonSerialized, it is null after deserialization.
        /// </summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData mtzpe;
        
        /// <summary>
        /// Released by both FreeDrawData and FreeLegendBoxIconData, so either call reaches it.
        /// </summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData mtypq;
        
        /// <summary>
        /// Rendering data with a rectangle list and the parallel m_dataIndexs and m_values lists
        /// indexed by rectangle, plus the fills that mtzpo trims. NonSerialized, so OnDeserialized
        /// creates a new one.
        /// </summary>
        [NonSerialized]
        internal XYBarRenderingData m_barRenderingData;
        
        /// <summary>
        /// Rectangles that passed the filter in mtzpn; the two-argument IsPositionOver tests only
        /// these. FreeDrawData empties it and OnDeserialized recreates it.
        /// </summary>
        [NonSerialized]
        private List<RectangleRD> m_listHitRects = new List<ElvaRo.RenderingDefinitions.RectangleRD>();

        /// <summary>
        /// Fill for the legend box icon; FreeLegendBoxIconData disposes it and sets it to null.
        /// </summary>
        internal Fill m_fillLegendIcon;

        /// <summary>
        /// Border color in the rendering color type, starting as black with alpha 128 so it equals
        /// the BorderColor default; Construct derives m_colorBorderUI from it, and it is assigned
        /// elsewhere only in SetBorderColor.
        /// </summary>
        [NonSerialized]
        internal ColorRD mtwny = ColorRD.FromArgb(128, ColorRD.Black);

        /// <summary>
        /// Protected so derived series can take the same lock; ValuesCount and the Get methods read
        /// m_aValues without it.
        /// </summary>
        protected object m_lockValues = new object();

        /// <summary>
        /// Reset to false when Values is set through its dependency property and after
        /// deserialization.
        /// </summary>
        internal bool m_bValuesCreatedByDesignerRandomizer = false;

        #endregion

        #region Events

        /// <summary>
        /// NonSerialized, so handlers are not written with the series and the field is null after
        /// deserialization.
        /// </summary>
        [NonSerialized]
        private OldDataDroppedEventHandler m_oldDataDropped;
        /// <summary>
        /// Event of which is fired when old data have been dropped.
        /// </summary>
        [System.ComponentModel.Description("Occurs when old data points have been dropped.")]
        public event OldDataDroppedEventHandler OldDataDropped
        {
            // Adds a handler without a lock: Delegate.Combine builds a new delegate and
            // Interlocked.CompareExchange stores it only if the field still holds the delegate
            // read before. If another thread changed the field in between, CompareExchange returns
            // that newer delegate, the loop sees it differ from oldEventHandler and combines again
            // from it, so no concurrent handler is lost.
            add
            {
                OldDataDroppedEventHandler oldEventHandler;
                OldDataDroppedEventHandler currentEventHandler = m_oldDataDropped;
                do
                {
                    oldEventHandler = currentEventHandler;
                    OldDataDroppedEventHandler newEventHandler = (OldDataDroppedEventHandler)System.Delegate.Combine(oldEventHandler, value);
                    currentEventHandler = System.Threading.Interlocked.CompareExchange<OldDataDroppedEventHandler>(ref m_oldDataDropped, newEventHandler, oldEventHandler);
                }
                while (currentEventHandler != oldEventHandler);
            }
            // Same compare-and-retry loop using Delegate.Remove; removing a handler that is not
            // attached yields the same delegate, so the first exchange succeeds and the field is
            // unchanged.
            remove
            {
                OldDataDroppedEventHandler oldEventHandler;
                OldDataDroppedEventHandler currentEventHandler = m_oldDataDropped;
                do
                {
                    oldEventHandler = currentEventHandler;
                    OldDataDroppedEventHandler newEventHandler = (OldDataDroppedEventHandler)System.Delegate.Remove(oldEventHandler, value);
                    currentEventHandler = System.Threading.Interlocked.CompareExchange<OldDataDroppedEventHandler>(ref m_oldDataDropped, newEventHandler, oldEventHandler);
                }
                while (currentEventHandler != oldEventHandler);
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Used by CreateInstanceCore; it runs Construct, so even a bare instance gets its default
        /// title, fill, shadow and label style.
        /// </summary>
        public BarSeries()
        {
            Construct();
        }

        /// <summary>
        /// Constructor for bar series.
        /// </summary>
        /// <param name="ownerView">Owner view.</param>
        /// <param name="axisX">X axis.</param>
        /// <param name="axisY">Y axis.</param>
        public BarSeries(Views.ViewXY.ViewXY ownerView, AxisX axisX, AxisY axisY)
            : base(ownerView)
        {
            m_axisY = axisY;
            m_axisX = axisX;
     
            muans(ownerView);

            Construct();
        }

        /// <summary>
        /// When the owner has disposed this series, removes it from the owning chart's XY view bar
        /// list; each link of that chain is null-checked so a partly torn-down owner is skipped.
        /// </summary>
        internal override void muegk(ChartNode node)
        {
            if (m_bIsDisposedByOwner && null != m_owner)
                if (null != m_owner.Chart)
                    if (null != m_owner.Chart.m_viewXY.m_listBarSeries)
                        m_owner.Chart.m_viewXY.m_listBarSeries.Remove((BarSeries)node);
        }
        
        /// <summary>
        /// m_colorBorderUI is filled from mtwny before SetCurrentValue, so if the BorderColor
        /// callback runs it finds the same color and returns without invalidating the chart.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();

            m_barRenderingData = new XYBarRenderingData(this);

            m_colorBorderUI = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(mtwny);
            SetCurrentValue(BarSeries.BorderColorProperty, m_colorBorderUI);
            // Each Create method disposes an earlier instance first, so Construct can be run
            // again, as SetSubNodeOwners does when the shadow is missing.
            CreateFill();
            CreateShadow();

            CreateLabelStyle();
            
            CreateTitle();
        }

        /// <summary>
        /// Both the base and gradient colors come from DefaultColors.Bars, converted to the
        /// rendering color type with the WPF copy kept in step. The closing SetCurrentValue reaches
        /// mtxhx, which sees m_fill already equal to the new fill and returns, so SetFill is not
        /// entered.
        /// </summary>
        private void CreateFill()
        {
            if (null != m_fill)
                m_fill.Dispose();
            
            m_fill = new Fill(this);
            ChartTools.SetColorAndUpdateColorWPF(ref m_fill.m_color, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.Bars), ref m_fill.m_colorUI);
            ChartTools.SetColorAndUpdateColorWPF(ref m_fill.m_colorGradient, ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.Bars), ref m_fill.m_colorGradientUI);
            m_fill.SetCurrentValue(Fill.ColorProperty, m_fill.m_colorUI);
            m_fill.SetCurrentValue(Fill.GradientColorProperty, m_fill.m_colorGradientUI);
            SetCurrentValue(FillProperty, m_fill);
        }
        
        /// <summary>
        /// Same pattern as CreateFill: dispose, create owned by this series, then publish through
        /// the dependency property, whose callback returns because the field already matches.
        /// </summary>
        private void CreateShadow()
        {
            if (null != m_shadow)
                m_shadow.Dispose();
            
            m_shadow = new Shadow(this);
            SetCurrentValue(BarSeries.ShadowProperty, m_shadow);
        }
        
        private void CreateLabelStyle()
        {
            if (null != m_labelStyle)
                m_labelStyle.Dispose();
            
            m_labelStyle = new BarLabelsStyle(this);
            SetCurrentValue(BarSeries.LabelStyleProperty, m_labelStyle);
        }

        /// <summary>
        /// The base title setup runs first; this class then replaces its own SeriesTitle, disposing
        /// any earlier one.
        /// </summary>
        protected override void CreateTitle()
        {
            base.CreateTitle();

            if (null != m_title)
                m_title.Dispose();

            m_title = new SeriesTitle(this);
            SetCurrentValue(BarSeries.TitleProperty, m_title);
        }

        /// <summary>
        /// Sub-objects are disposed only when disposing is true, but the references are cleared on
        /// both paths before the base class runs. m_aValues is null from here on, and ValuesCount
        /// and the Get methods read its Length directly, so they are not for use after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (null != mtzpe)
                    global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref mtzpe);

                if (null != m_barRenderingData)
                    m_barRenderingData.Dispose();

                if (null != m_shadow)
                    m_shadow.Dispose();

                if (null != m_title)
                    m_title.Dispose();

               if (null != m_fill)
                   m_fill.Dispose();

                if (null != m_labelStyle)
                    m_labelStyle.Dispose();

               if (null != m_fillLegendIcon)
                   m_fillLegendIcon.Dispose();
            }
            m_aValues = null;

            m_barRenderingData = null;
            m_shadow = null;
            m_title = null;
            m_fill = null;
            m_labelStyle = null;
            m_fillLegendIcon = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs after deserialization. m_barRenderingData, m_listHitRects and mtwny are
        /// NonSerialized and come back null, so the first two are recreated here and SetBorderColor
        /// recomputes mtwny from the serialized m_colorBorderUI.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_barRenderingData = new XYBarRenderingData(this);
            m_listHitRects = new List<RectangleRD>();

            m_bValuesCreatedByDesignerRandomizer = false;
            SetBorderColor(m_colorBorderUI);
        }

        #endregion

        #region Other methods

        /// <summary>
        /// m_title is read without a null check, so this relies on Construct or CreateTitle having
        /// run.
        /// </summary>
        internal override bool IsTitleShownInLegendBox(out string title)
        {
            title = m_title.m_strTitleText;
            return m_bShowInLegendBox;
        }

        internal override ColorRD GetTitleTextColor()
        {
            return m_title.m_color;
        }

        internal override SeriesTitle GetTitle()
        {
            return m_title;
        }

        /// <summary>
        /// A null shadow is taken to mean the sub-objects were never built, so Construct creates
        /// them all and the result reflects only the base call. Otherwise each existing sub-object
        /// is re-parented to this series and the flags are OR-ed, so the result is true if any call
        /// returned true.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt owner)
        {
            bool changed = base.SetSubNodeOwners(owner);
            if (null == m_shadow)
                Construct();
            else
            {
                if (null != m_shadow)
                    changed |= m_shadow.SetSubNodeOwners(this);
                if (null != m_fill)
                    changed |= m_fill.SetSubNodeOwners(this);
                if (null != m_labelStyle)
                    changed |= m_labelStyle.SetSubNodeOwners(this);
                if (null != m_title)
                    changed |= m_title.SetSubNodeOwners(this);
            }

            return changed;
        }

        private void SetTitle(SeriesTitle title)
        {
            mtvbr(ref m_title, title);
        }
        
        /// <summary>
        /// The same instance returns early. Otherwise the old fill is disposed before the new one
        /// is adopted; for null, CreateFill then skips its own dispose step because m_fill is
        /// already null and installs a default fill.
        /// </summary>
        private void SetFill(Fill fill)
        {
            if (m_fill == fill)
                return;

            if (null != m_fill)
                m_fill.Dispose();
            
            m_fill = fill;
            
            if (null != m_fill)
                m_fill.SetSubNodeOwners(this);
            else
                CreateFill();
        }
        
        /// <summary>
        /// No identity check here; mtzpq performs it before calling, so the current style is never
        /// disposed and then reassigned to itself.
        /// </summary>
        private void SetLabelStyle(BarLabelsStyle labelStyle)
        {
            if (null != m_labelStyle)
                m_labelStyle.Dispose();
            
            m_labelStyle = labelStyle;
            
            if (null != m_labelStyle)
                m_labelStyle.SetSubNodeOwners(this);
            else
                CreateLabelStyle();
        }
        
        /// <summary>
        /// A null argument is replaced by a default shadow from CreateShadow; a non-null one is
        /// re-parented to this series.
        /// </summary>
        private void SetShadow(Shadow shadow)
        {
            m_shadow = shadow;
           
            if (null != m_shadow)
                m_shadow.SetSubNodeOwners(this);
            else
                CreateShadow();
        }

        /// <summary>
        /// Keeps the WPF color and its ColorRD copy mtwny in step; OnDeserialized also calls it to
        /// rebuild mtwny.
        /// </summary>
        private void SetBorderColor(System.Windows.Media.Color color)
        {
            m_colorBorderUI = color;
            mtwny = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorBorderUI);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Clears the series.
        /// </summary>
        public override void Clear()
        {
            // A new empty array is swapped in under the lock; the chart notification happens after
            // the lock is released.
            lock (m_lockValues)
            {
                m_aValues = new BarSeriesValue[0];
            }
            ChildPropertyChanged(this, this, 32u, "");
        }

        /// <summary>
        /// Comparison for List.Sort ordering by Value from smallest to largest; Value 2 against 5
        /// returns -1.
        /// </summary>
        internal int mtzpl(BarSeriesValue first, BarSeriesValue second)
        {
            if (first.Value < second.Value)
                return -1;
            else if (first.Value == second.Value)
                return 0;
            else
                return 1;
        }
        
        /// <summary>
        /// Reverse of mtzpl, so larger values sort first: Value 5 against 2 returns -1.
        /// </summary>
        internal int mtzpm(BarSeriesValue first, BarSeriesValue second)
        {
            if (first.Value < second.Value)
                return 1;
            else if (first.Value == second.Value)
                return 0;
            else
                return -1;
        }
        
        #endregion

        #region Methods

        /// <summary>
        /// The base release runs first; then title draw data, the bar rendering lists, the hit
        /// rectangles and both DrawData fields are released, and m_fill is disposed.
        /// </summary>
        internal override void FreeDrawData(bool releaseAll = false)
        {
            base.FreeDrawData(releaseAll);

            if (null != m_title)
                m_title.FreeDrawData();
            if (null != m_barRenderingData)
                m_barRenderingData.Clear();
            if (null != m_listHitRects)
                m_listHitRects.Clear();
            
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref mtzpe);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref mtypq);
            
            if (null != m_fill)
                m_fill.Dispose();
        }

        /// <summary>
        /// Releases only legend icon resources; mtypq is also released by FreeDrawData, so either
        /// path reaches it.
        /// </summary>
        internal override void FreeLegendBoxIconData()
        {
            base.FreeLegendBoxIconData();

            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref mtypq);
            
            if (null != m_fillLegendIcon)
                m_fillLegendIcon.Dispose();
            
            m_fillLegendIcon = null;
        }
        
        /// <summary>
        /// Builds the hit list from the rendered rectangles: when clipRect has a positive width
        /// each rectangle is passed to GetVisibleXSegment with it, and only rectangles whose Width
        /// is above zero afterwards are added. The list is not cleared here; FreeDrawData empties
        /// it.
        /// </summary>
        internal void mtzpn(RectangleRD clipRect)
        {
            // Without rendering data or rectangles the hit list stays as it was.
            if (null == m_barRenderingData || null == m_barRenderingData.m_rectangles)
                return;

            foreach (RectangleRD rr in m_barRenderingData.m_rectangles)
            {
                if (0 < clipRect.Width)
                    rr.GetVisibleXSegment(clipRect);
                if (0 < rr.Width)
                    m_listHitRects.Add(rr);
            }
        }
        
        /// <summary>
        /// Is cursor over series.
        /// </summary>
        /// <param name="x">X position.</param>
        /// <param name="y">Y position.</param>
        /// <param name="useDIP">Indicator for whether to use device-independent pixels.</param>
        /// <returns>True if yes otherwise false.</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // The base check runs first, and a false there ends the test before any coordinate
            // conversion.
            if (!base.IsPositionOver(x, y, useDIP))
                return false;

            // DIP input is converted to pixels before comparing with the hit rectangles.
            if (useDIP)
                UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);
            
            // Edges are inclusive: an x equal to rr.X or rr.Right, or a y equal to rr.Y or
            // rr.Bottom, counts as over the bar.
            if (null != m_listHitRects && 0 < m_listHitRects.Count)
                foreach (RectangleRD rr in m_listHitRects)
                    if (x >= rr.X && x <= rr.Right && y >= rr.Y && y <= rr.Bottom)
                        return true;

            return false;
        }

        /// <summary>
        /// Is cursor over series.
        /// </summary>
        /// <param name="x">X position.</param>
        /// <param name="y">Y position.</param>
        /// <param name="valueIndex">The index for the value that contains the position.</param>
        /// <param name="useDIP">Indicator for whether to use device-independent pixels.</param>
        /// <returns>True if yes otherwise false.</returns>
        public bool IsPositionOver(int x, int y, out int valueIndex, bool useDIP = false)
        {
            // valueIndex stays -1 on every path that returns false.
            valueIndex = -1;

            if (!base.IsPositionOver(x, y, useDIP))
                return false;

            if (useDIP)
                UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);
            
            // m_dataIndexs maps a rectangle index to the index of its value in the series, so the
            // returned valueIndex is a data index and not a rectangle index. The first rectangle
            // that contains the point wins.
            int i = 0;
            // This overload scans the full m_rectangles list rather than m_listHitRects, so
            // rectangles that mtzpn left out can still match here.
            if (null != m_barRenderingData)
                for (int j = 0; j < m_barRenderingData.m_rectangles.Count; ++j)
                {
                    RectangleRD rr = m_barRenderingData.m_rectangles[j];

                    if (x >= rr.X && x <= rr.Right && y >= rr.Y && y <= rr.Bottom)
                    {
                        valueIndex = m_barRenderingData.m_dataIndexs[j];
                        return true;
                    }
                    ++i;
                }
            return false;
        }

        /// <summary>
         /// Gets the bar rectangles.
         /// </summary>
         public RectangleXY[] GetBarRectangles()
         {
            // Coordinates are truncated by the int casts, so an X of 10.7 becomes 10; the result
            // is null without rendering data and empty when no rectangles were built.
            if (null != m_barRenderingData)
            {
                RectangleXY[] temp = new RectangleXY[m_barRenderingData.m_rectangles.Count];
                for (int i = 0; i < temp.Length; ++i)
                    temp[i] = new RectangleXY((int)m_barRenderingData.m_rectangles[i].X, (int)m_barRenderingData.m_rectangles[i].Y, (int)m_barRenderingData.m_rectangles[i].Width, (int)m_barRenderingData.m_rectangles[i].Height);
                
                return temp;
            }
            else
                return null;
         }
        
        /// <summary>
        /// Disposes and then removes fills from m_barRenderingData.m_fills starting at startIndex.
        /// count is capped at the list's total Count: with 3 fills, startIndex 0 and count 5, only
        /// 3 are disposed and removed.
        /// </summary>
        internal void mtzpo(int startIndex, int count)
        {
            int rangeToRemove = count;

            if (m_barRenderingData.m_fills.Count < count)
                rangeToRemove = m_barRenderingData.m_fills.Count;
            int addx = startIndex;
            for (int i = 0; i < rangeToRemove; ++i)
                m_barRenderingData.m_fills[addx++].Dispose();
            m_barRenderingData.m_fills.RemoveRange(startIndex, rangeToRemove);
        }

        #endregion

        #region Load/save

        /// <summary>
        /// Load series values from CSV file.
        /// </summary>
        /// <param name="file">File location.</param>
        /// <param name="separator">CSV separator.</param>
        /// <returns>True if loading succeeds, otherwise false.</returns>
        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            // A missing file returns false before any parsing, leaving the current values
            // untouched.
            if (!ChartTools.FileExists(file))
            {
                return false;
            }

            char charSeparator;
            char charDecimalSeparator;
            // The line reader below splits with charSeparator; numbers are parsed through
            // ParseCsvDouble.
            ChartTools.SeparatorCSV_GetValuesForSeries(separator, out charSeparator, out charDecimalSeparator);

            List<BarSeriesValue> temp = new List<BarSeriesValue>();

            Tuple<bool, string> result = ChartTools.ReadCsvFile
            (
                file,
                separator,
                new ChartTools.CsvLineReader
                (
                    data =>
                    {
                        // A line must split into exactly three fields: X location, Y value and
                        // text. Text that itself contains the separator splits into more fields
                        // and the reader reports that line as failed, as it does for a two-field
                        // line.
                        string[] parsed = data.Split(charSeparator);
                        if (parsed.Length != 3)
                        {
                            return false;
                        }
                        BarSeriesValue sv = new BarSeriesValue();
                        sv.Location = ParseCsvDouble(parsed[0]);
                        sv.Value = ParseCsvDouble(parsed[1]);
                        sv.Text = parsed[2];
                        sv.amzis = RectangleRD.Empty;
                        // A freshly loaded value starts with an empty amzis and amzit set to -1.
                        sv.amzit = -1;
                        temp.Add(sv);
                        return true;
                    }
                )
            );

            // Values are replaced only on success, through the Values property, so mtyqz swaps the
            // array under the lock and invalidates the chart; on failure the previous data stays.
            if (result.Item1)
            {
                Values = temp.ToArray();
            }
            return result.Item1;
        }

        /// <summary>
        /// Deletes a value from the data array.
        /// </summary>
        /// <param name="valueIndex">The index of the value to be removed.</param>
        /// <param name="invalidateChart">Invalidate chart after deleting the value.</param>
        /// <returns>True when successful, otherwise false.</returns>
        public bool DeleteValue(int valueIndex, bool invalidateChart)
        {
            bool fOk = false;

            lock (m_lockValues)
            {
                // An out-of-range index leaves the array unchanged and returns false; the chart is
                // still notified if invalidateChart is set.
                if (valueIndex >= 0 && valueIndex < m_aValues.Length)
                {
                    // Example: with 5 values and valueIndex 2, the first copy moves indices 0 and
                    // 1, and the second copies newLen - valueIndex = 2 values from index 3 into
                    // positions 2 and 3.
                    int newLen = m_aValues.Length - 1;
                    BarSeriesValue[] aNew = new BarSeriesValue[newLen];

                    // Copy values before valueIndex.
                    System.Array.Copy(m_aValues, aNew, valueIndex);

                    // Copy values after valueIndex.
                    System.Array.Copy(m_aValues, valueIndex + 1, aNew, valueIndex, newLen - valueIndex);

                    m_aValues = aNew;
                    // The new array is also pushed to Values; mtyqz sees it already equals
                    // m_aValues and returns, so there is no second invalidation from the callback.
                    SetCurrentValue(BarSeries.ValuesProperty, m_aValues);
                    fOk = true;
                }
            }

            if (invalidateChart)
            {
                ChildPropertyChanged(this, this, 32u, "");
            }

            return fOk;
        }

        #region Properties

        /// <summary>
        /// Number of data points that are stored.
        /// </summary>
        /// <remarks>
        /// Please use <see cref="AddValue"/>, <see cref="DeleteValue"/>,
        /// <see cref="GetXValue"/>, <see cref="GetYValue"/> or <see cref="GetText"/>
        /// to add, remove, read or write values in a local copy of this array.
        /// </remarks>
        [System.ComponentModel.Description("Values count stored in the Values array.")]
        public int ValuesCount
        {
            get
            {
                // Read without m_lockValues, so it reflects whichever array was last assigned.
                return m_aValues.Length;
            }
        }

        /// <summary>
        /// Gets value of selected point on X axis.
        /// </summary>
        /// <param name="valueIndex">Value index.</param>
        /// <returns>X value.</returns>
        public double GetXValue(int valueIndex)
        {
            // Out-of-range indices, negative ones included, return 0, which cannot be told apart
            // from a stored Location of 0; compare against ValuesCount first when that matters.
            if (valueIndex >= 0 && valueIndex < m_aValues.Length)
            {
                return m_aValues[valueIndex].Location;
            }

            return 0;
        }

        /// <summary>
        /// Gets value of selected point on Y axis.
        /// </summary>
        /// <param name="valueIndex">Value index.</param>
        /// <returns>Y value.</returns>
        public double GetYValue(int valueIndex)
        {
            if (valueIndex >= 0 && valueIndex < m_aValues.Length)
            {
                return m_aValues[valueIndex].Value;
            }

            return 0;
        }

        /// <summary>
        /// Gets the text that is written in the selected bar.
        /// </summary>
        /// <param name="valueIndex">Value index.</param>
        /// <returns>Value text.</returns>
        public string GetText(int valueIndex)
        {
            // Out-of-range indices return an empty string.
            if (valueIndex >= 0 && valueIndex < m_aValues.Length)
            {
                return m_aValues[valueIndex].Text;
            }

            return "";
        }

        #endregion

        /// <summary>
        /// Sort data by bar length.
        /// </summary>
        /// <param name="ascending">Sorting order.</param>
        public void SortData(bool ascending)
        {
            // Null or empty data is left as it is.
            if (null == m_aValues || m_aValues.Length < 1)
            {
                return;
            }

            // calculate total number of points
            int totalPoints = m_aValues.Length;
            List<BarSeriesValue> listPositive =
                new List<BarSeriesValue>(totalPoints);
            List<BarSeriesValue> listNegative =
                new List<BarSeriesValue>(totalPoints);

            // Zero goes to the positive list because only Value < 0 counts as negative.
            for (int i = 0; i < totalPoints; i++)
            {
                if (m_aValues[i].Value < 0)
                {
                    listNegative.Add(m_aValues[i]);
                }
                else
                {
                    listPositive.Add(m_aValues[i]);
                }
            }

            // Positive bars always come before negative ones. Example with values 3, -1, 5, -4, 0:
            // ascending gives 5, 3, 0, -4, -1 and descending gives 0, 3, 5, -1, -4. List.Sort is
            // not stable, so bars with equal Value may change their relative order.
            if (ascending)
            {
                listPositive.Sort(mtzpm);
                listNegative.Sort(mtzpl);
            }
            else
            {
                listPositive.Sort(mtzpl);
                listNegative.Sort(mtzpm);
            }

            List<BarSeriesValue> listResult = new List<BarSeriesValue>(totalPoints);
            listResult.AddRange(listPositive);
            listResult.AddRange(listNegative);

            // The sorted array is published through Values; the callback returns because it is the
            // same array.
            m_aValues = listResult.ToArray();
            SetCurrentValue(BarSeries.ValuesProperty, m_aValues);
        }

        /// <summary>
        /// Delete values before selected x value.
        /// </summary>
        /// <param name="xValue">X value.</param>
        public void DeleteValuesBeforeX(double xValue)
        {
            // Delete values before selected x value.
            lock (m_lockValues)
            {
                // Only the leading run of values with Location below xValue is counted, stopping
                // at the first that is not, so the method relies on Location rising with index.
                // Example: Locations 1, 2, 5, 3 with xValue 4 give deleteCount 2 and keep 5, 3.
                int numberOfValues = m_aValues.Length;
                int deleteCount = 0;
                for (int i = 0; i < numberOfValues; i++)
                {
                    if (m_aValues[i].Location < xValue)
                    {
                        deleteCount++;
                    }
                    else
                    {
                        break;
                    }
                }
                // When nothing qualifies, deleteCount is 0 and a full-length copy is still made
                // and published.
                BarSeriesValue[] aNew =
                    new BarSeriesValue[numberOfValues - deleteCount];
                System.Array.Copy(m_aValues, deleteCount, aNew, 0,
                                  numberOfValues - deleteCount);

                m_aValues = aNew;
                SetCurrentValue(BarSeries.ValuesProperty, m_aValues);
            }
        }

        /// <summary>
        /// Stores data to CSV file.
        /// </summary>
        /// <param name="file">Filename chosen.</param>
        /// <param name="separator">CSV separator.</param>
        /// <returns>Returns TRUE if succeeds, otherwise returns FALSE.</returns>
        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            // initial value of return code is set to false
            bool retval = false;

            // Delete the file if it exists. 
            ChartTools.TryDelete(file);

            // Create the file.
            using (StreamWriter writer = File.CreateText(file))
            {
                // With a null array the file is still created, left without even a header, and the
                // method returns true; failures of File.CreateText surface as exceptions rather
                // than a false result.
                if (m_aValues != null)
                {
                    // Create source and target decimal separators
                    char charSeparator;
                    char charDecimalSeparator;
                    ChartTools.SeparatorCSV_GetValuesForSeries(separator, out charSeparator, out charDecimalSeparator);

                    // Add some text to the file.
                    writer.WriteLine("X" + charSeparator
                    + "Y" + charSeparator + "Text");

                    // Rows follow the header: X location, Y value and text, with numbers written
                    // by DoubleValueToLineCSV using the decimal separator chosen for this
                    // SeparatorCSV. Text is written as is, so text containing charSeparator will
                    // not load back through LoadFromCSV, which requires exactly three fields.
                    int numberOfValues = m_aValues.Length;
                    for (int i = 0; i < numberOfValues; ++i)
                    {
                        BarSeriesValue sv = m_aValues[i];
                        string linestr = ChartTools.DoubleValueToLineCSV(sv.Location, charDecimalSeparator) + charSeparator
                                       + ChartTools.DoubleValueToLineCSV(sv.Value, charDecimalSeparator) + charSeparator
                                       + sv.Text;
                        writer.WriteLine(linestr);
                    }
                }

                // All ok.
                retval = true;
            }

            // return result
            return retval;
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return "";
        }

        #endregion

        #region Events

        /// <summary>
        /// Raises OldDataDropped only when handlers are attached, passing the smallest X still
        /// held, the X before which data was dropped, and this series in the event args.
        /// </summary>
        internal void mtzpp(double existingMinX, double droppedBeforeX)
        {
            if (null != m_oldDataDropped)
            {
                OldDataDroppedBarSeriesEventArgs newEvent = new OldDataDroppedBarSeriesEventArgs();

                newEvent.DroppedBeforeX = droppedBeforeX;
                newEvent.ExistingDataPointMinX = existingMinX;
                newEvent.Series = this;
                m_oldDataDropped(this, newEvent);
            }
        }

        #endregion Events

        #region Public methods to add and set data points - without direct references

        /// <summary>
        /// Adds a data point to the bottom of the underlying values data array.
        /// </summary>
        /// <param name="xValue">X value of the new data point.</param>
        /// <param name="yValue">Y value of the new data point.</param>
        /// <param name="text">Bar's text for the new data point.</param>
        /// <param name="invalidateChart">Invalidate chart after adding the data point.</param>
        /// <returns>The index of the added value in the underlying values data array.</returns>
        public int AddValue(double xValue, double yValue, string text, bool invalidateChart)
        {
            // Grows by copying into a new array one longer, so each call costs time proportional
            // to the current count; for many points, setting Values once avoids the repeated
            // copies.
            lock (m_lockValues)
            {
                // Reserve space for a new value and copy old values.
                int newLen = m_aValues.Length + 1;
                BarSeriesValue[] aa = new BarSeriesValue[newLen];
                System.Array.Copy(m_aValues, aa, this.m_aValues.Length);

                // Fill info for a new value.
                aa[newLen - 1].Location = xValue;
                aa[newLen - 1].Value = yValue;
                aa[newLen - 1].Text = text;

                m_aValues = aa;
            }
            
            // Set after the lock is released; mtyqz returns early since m_aValues already holds
            // this array.
            SetCurrentValue(BarSeries.ValuesProperty, m_aValues);

            if (invalidateChart)
            {
                ChildPropertyChanged(this, this, 32u, "");
            }

            // The returned index is the last position of the array now held, Length - 1.
            return this.m_aValues.Length - 1;
        }

        /// <summary>
        /// Modifies an existing value of the underlying values data array.
        /// </summary>
        /// <param name="valueIndex">The index of the value to be modified.</param>
        /// <param name="xValue">X value of the modified data point.</param>
        /// <param name="yValue">Y value of the modified data point.</param>
        /// <param name="text">Text of the modified data point.</param>
        /// <param name="invalidateChart">Invalidate chart after modifying the data point.</param>
        /// <returns>True when successful, otherwise false.</returns>
        public bool SetValue(int valueIndex, double xValue, double yValue, string text, bool invalidateChart)
        {
            bool fOk = false;

            lock (m_lockValues)
            {
                // Edits the existing array in place; the array reference does not change, so
                // Values is not set again and only the optional ChildPropertyChanged informs the
                // chart.
                if (valueIndex >= 0 && valueIndex < m_aValues.Length)
                {
                    m_aValues[valueIndex].Location = xValue;
                    m_aValues[valueIndex].Value = yValue;
                    m_aValues[valueIndex].Text = text;
                    // amzis is reset to RectangleRD.Empty so that no stored rectangle from the old
                    // data is kept for the changed value.
                    m_aValues[valueIndex].amzis = RectangleRD.Empty;

                    fOk = true;
                }
            }

            if (invalidateChart)
            {
                ChildPropertyChanged(this, this, 32u, "");
            }

            return fOk;
        }

        #endregion

        #region Implementation of Interface ISeriesXY

        /// <summary>
        /// Null-safe, returning an empty string when there is no title.
        /// </summary>
        internal override string GetTitleText()
        {
            if (null == m_title)
                return "";
            return m_title.m_strTitleText;
        }

        /// <summary>
        /// The data cursor label takes the fill's base color, so m_fill must exist when this is
        /// called.
        /// </summary>
        internal override ColorRD GetDataCursorLabelColor()
        {
            return m_fill.m_color;
        }

        #endregion

        #region IDataCursor

        /// <summary>
        /// Finds the bar edge nearest to the cursor and returns it in axis values, with
        /// nearestPoint set to the matching screen point. Tracking turned off, a hidden series, no
        /// data or a failed X axis lookup return NaN values at once. distance is set to
        /// float.MaxValue and not changed later in this method.
        /// </summary>
        PointDouble2D IDataCursor<PointDouble2D>.findNearestSourcePoint(PointFloat position,
                                                    DataCursor.DataCursor cursor,
                                                    out PointFloat nearestPoint,
                                                    out float distance)
        {
            nearestPoint = new PointFloat(float.NaN, float.NaN);
            distance = float.MaxValue;
            int count = (m_aValues == null) ? 0 : m_aValues.Length;
            // A negative result from m_axisX.muddq ends the search; the same value is passed to
            // mudej below.
            int locx = m_axisX.muddq(position.X);
            PointDouble2D retval = new PointDouble2D(double.NaN, double.NaN);
            if (!m_bEnableCursorTracking || !m_bVisible || null == m_aValues || count < 1 || locx < 0)
                return retval;

            global::tasqq ds = m_axisX.mudej((int)position.X, 0, locx, true);

            if (ds == null)
            {
                return retval;
            }

            RectangleRD yRectRD = ds.DrawRectangle;

            // With m_bLimitYToStackSegment the vertical limits come from the Y axis graph segment
            // instead of ds; the second output is stored as the Height.
            if (m_bLimitYToStackSegment)
            {
                float yT;
                float yB;
                m_axisY.GetGraphSegmentTopAndHeight(out yT, out yB);

                yRectRD.Y = yT;
                yRectRD.Height = yB;
            }

            // Starts at float.MaxValue, so the comparison after the loop accepts any bar that
            // matched.
            float smallestSquaredDistance = float.MaxValue;

            PointFloat yPointUIXY = new PointFloat(float.NaN, float.NaN);

            // The cursor position as X and Y axis values; these decide below whether the base
            // level or the bar value is the closer snap target.
            double xReal;
            m_axisX.muddw((int)position.X, out xReal, false);
            double yReal;
            m_axisY.CoordToValueInternal(position.Y, out yReal);

            // Orientation comes from the owning view, so m_owner must be a ViewXY here.
            bool barsAreHorizontal = (m_owner as Views.ViewXY.ViewXY).m_barViewOptions.m_orientation == BarsOrientation.Horizontal;

            double selectedValue = double.NaN;
            float currentSmallestSquaredDistance = float.MaxValue;
            // currentSmallestSquaredDistance is shared by both edges of every bar, so the bar with
            // the single nearest edge wins; yBarRectIdx stays -1 if no bar spans the cursor.
            int yBarRectIdx = -1;
            for (int i = 0; i < m_barRenderingData.m_rectangles.Count; ++i)
            {
                RectangleRD barRect = m_barRenderingData.m_rectangles[i];

                if (barsAreHorizontal)
                {
                    // Horizontal bars are candidates only when the cursor's Y lies within their
                    // height; squared distances to the left and right ends along X are compared.
                    if ( (barRect.Top <= position.Y) && (position.Y <= barRect.Bottom) )
                    {
                        float leftSquaredDist = barRect.Left - position.X;
                        leftSquaredDist *= leftSquaredDist;
                        bool replace = false;
                        if (leftSquaredDist < currentSmallestSquaredDistance)
                        {
                            currentSmallestSquaredDistance = leftSquaredDist;
                            replace = true;
                        }
                        float rightSquaredDist = barRect.Right - position.X;
                        rightSquaredDist *= rightSquaredDist;
                        if (rightSquaredDist < currentSmallestSquaredDistance)
                        {
                            currentSmallestSquaredDistance = rightSquaredDist;
                            replace = true;
                        }
                        if (replace)
                        {
                            yBarRectIdx = i;
                            // Snaps to whichever of the base level and this bar's value is closer
                            // to the cursor's X value. Example: base level 0, bar value 10, cursor
                            // value 3 gives 3 against 7, so 0 is chosen.
                            if (Math.Abs(xReal - m_dBaseLevel) < Math.Abs(xReal - m_barRenderingData.m_values[i]))
                                selectedValue = m_dBaseLevel;
                            else
                                selectedValue = m_barRenderingData.m_values[i];
                            yPointUIXY.X = m_axisX.mtyav(selectedValue, false);
                        }
                    }
                }
                else
                {
                    // Vertical bars are candidates when the cursor's X lies within their width;
                    // with stack limiting on, top and bottom are first clamped into the segment,
                    // then squared distances to both are compared.
                    if ( (barRect.Left <= position.X) && (position.X <= barRect.Right) )
                    {
                        float barRectTop = barRect.Top;
                        float barRectBottom = barRect.Bottom;
                        if (m_bLimitYToStackSegment)
                        {
                            if (barRectTop < yRectRD.Y)
                                barRectTop = yRectRD.Y;
                            if (yRectRD.Bottom < barRectBottom)
                                barRectBottom = yRectRD.Bottom;
                        }
                        float topSquaredDist = barRectTop - position.Y;
                        topSquaredDist *= topSquaredDist;
                        bool replace = false;
                        if (topSquaredDist < currentSmallestSquaredDistance)
                        {
                            currentSmallestSquaredDistance = topSquaredDist;
                            replace = true;
                        }
                        float bottomSquaredDist = barRectBottom - position.Y;
                        bottomSquaredDist *= bottomSquaredDist;
                        if (bottomSquaredDist < currentSmallestSquaredDistance)
                        {
                            currentSmallestSquaredDistance = bottomSquaredDist;
                            replace = true;
                        }
                        if (replace)
                        {
                            yBarRectIdx = i;
                            // Example: base level 0, bar value 10, cursor Y value 8 gives 8
                            // against 2, so the bar value 10 is chosen.
                            if (Math.Abs(yReal - m_dBaseLevel) < Math.Abs(yReal - m_barRenderingData.m_values[i]))
                                selectedValue = m_dBaseLevel;
                            else
                                selectedValue = m_barRenderingData.m_values[i];
                            yPointUIXY.Y = m_axisY.ValueToCoordNonDPI(selectedValue);
                        }
                    }
                }
            }

            // Compare closest candidate to other series
            if (0 <= yBarRectIdx && currentSmallestSquaredDistance < smallestSquaredDistance)
            {
                smallestSquaredDistance = currentSmallestSquaredDistance;

                // Horizontal bars: X is the snapped value and Y stays at the cursor, converted
                // back to an axis value. Vertical bars: X stays at the cursor and Y is the snapped
                // value.
                if (barsAreHorizontal)
                {
                    retval.m_X = selectedValue;
                    yPointUIXY.Y = position.Y;
                    double yV;
                    m_axisY.CoordToValueInternal(yPointUIXY.Y, out yV);
                    retval.m_Y = yV;
                }
                else
                {
                    yPointUIXY.X = position.X;
                    retval.m_X = xReal;
                    retval.m_Y = selectedValue;
                }
            }

            // If no bar matched, nearestPoint is NaN in both coordinates and retval holds NaN
            // values.
            nearestPoint = yPointUIXY;
            return retval;
        }

        #endregion

        #region Get/Set's


        #region DependencyProperty & CLR property's

        /// <summary>
        /// Each callback below compares the new value with its backing field and returns on a
        /// match, which is why the SetCurrentValue calls in the Create methods do not start a
        /// second replacement.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title",
            typeof(SeriesTitle), typeof(BarSeries), new PropertyMetadata(null, new PropertyChangedCallback(BarSeries.mtvxh)));

        [System.ComponentModel.Description("Gets or sets series title. This is a dependency property.")]
        public SeriesTitle Title
        {
            get { return (SeriesTitle)GetValue(BarSeries.TitleProperty); }
            set { SetValue(BarSeries.TitleProperty, value); }
        }

        /// <summary>
        /// Fill changes invalidate with 96u, as border width and color do, while title, label style
        /// and shadow changes pass 0u.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(Fill),
                        typeof(BarSeries), new PropertyMetadata(null, new PropertyChangedCallback(BarSeries.mtxhx)));

        [System.ComponentModel.Description("Gets or sets fill. This is a dependency property.")]
        public Fill Fill
        {
            get { return (Fill)GetValue(BarSeries.FillProperty); }
            set { SetValue(BarSeries.FillProperty, value); }
        }

        public static readonly DependencyProperty LabelStyleProperty =
            DependencyProperty.Register("LabelStyle",
                        typeof(BarLabelsStyle), typeof(BarSeries),
                        new PropertyMetadata(null, new PropertyChangedCallback(BarSeries.mtzpq)));

        [System.ComponentModel.Description("Gets or sets bar labels style. This is a dependency property.")]
        public BarLabelsStyle LabelStyle
        {
            get { return (BarLabelsStyle)GetValue(BarSeries.LabelStyleProperty); }
            set { SetValue(BarSeries.LabelStyleProperty, value); }
        }

        /// <summary>
        /// mtwoy coerces the value into 0..10 before mtwoq stores it, so m_dBorderWidth always
        /// holds the coerced value.
        /// </summary>
        public static readonly DependencyProperty BorderWidthProperty =
           ChartNode.RegisterDependencyProperty<double, BarSeries>("BorderWidth",
                       1.0d, new PropertyChangedCallback(BarSeries.mtwoq),
                       new ChartNode.CoerceValueDelegate(BarSeries.mtwoy), null);

        [System.ComponentModel.Description("Gets or sets border width. This is a dependency property.")]
        public double BorderWidth
        {
            get { return (double)GetValue(BarSeries.BorderWidthProperty); }
            set { SetValue(BarSeries.BorderWidthProperty, value); }
        }

        /// <summary>
        /// The default, black with alpha 128, equals the initial mtwny, so both color fields agree
        /// on a new series.
        /// </summary>
        public static readonly DependencyProperty BorderColorProperty =
            DependencyProperty.Register("BorderColor",
                        typeof(System.Windows.Media.Color), typeof(BarSeries),
                        new PropertyMetadata(System.Windows.Media.Color.FromArgb(128,
                        System.Windows.Media.Colors.Black.R, System.Windows.Media.Colors.Black.G,
                        System.Windows.Media.Colors.Black.B),
                        new PropertyChangedCallback(BarSeries.mtwos)));

        [System.ComponentModel.Description("Gets or sets border color. This is a dependency property.")]
        public System.Windows.Media.Color BorderColor
        {
            get { return (System.Windows.Media.Color)GetValue(BarSeries.BorderColorProperty); }
            set { SetValue(BarSeries.BorderColorProperty, value); }
        }

        public static readonly DependencyProperty ShadowProperty =
            DependencyProperty.Register("Shadow", typeof(Shadow),
                        typeof(BarSeries), new PropertyMetadata(null, new PropertyChangedCallback(BarSeries.mtxhy)));

        [System.ComponentModel.Description("Gets or sets shadow below the bar. This is a dependency property.")]
        public Shadow Shadow
        {
            get { return (Shadow)GetValue(BarSeries.ShadowProperty); }
            set { SetValue(BarSeries.ShadowProperty, value); }
        }

        /// <summary>
        /// Defaults to null while m_aValues starts empty; Values reflects the array only after
        /// something sets it.
        /// </summary>
        public static readonly DependencyProperty ValuesProperty =
            DependencyProperty.Register("Values",
                        typeof(BarSeriesValue[]), typeof(BarSeries),
                        new PropertyMetadata(null, new PropertyChangedCallback(BarSeries.mtyqz)));

        [System.ComponentModel.Description("Gets or sets series values. This is a dependency property.")]
        public BarSeriesValue[] Values
        {
            get { return (BarSeriesValue[])GetValue(BarSeries.ValuesProperty); }
            set { SetValue(BarSeries.ValuesProperty, value); }
        }

        /// <summary>
        /// mtzpt coerces the value to at least 1 before mtzpr stores it.
        /// </summary>
        public static readonly DependencyProperty BarThicknessProperty =
           ChartNode.RegisterDependencyProperty<int, BarSeries>("BarThickness",
                       40, new PropertyChangedCallback(BarSeries.mtzpr),
                       new ChartNode.CoerceValueDelegate(BarSeries.mtzpt), null);

        [System.ComponentModel.Description("Gets or sets bar width in pixels. This is a dependency property.")]
        public int BarThickness
        {
            get { return (int)GetValue(BarSeries.BarThicknessProperty); }
            set { SetValue(BarSeries.BarThicknessProperty, value); }
        }

        public static readonly DependencyProperty BaseLevelProperty =
           DependencyProperty.Register("BaseLevel",
                       typeof(double), typeof(BarSeries),
                       new PropertyMetadata(0.0d, new PropertyChangedCallback(BarSeries.mtzps)));

        [System.ComponentModel.Description("Gets or sets base level value. This is a dependency property.")]
        public double BaseLevel
        {
            get { return (double)GetValue(BarSeries.BaseLevelProperty); }
            set { SetValue(BarSeries.BaseLevelProperty, value); }
        }

        public static readonly DependencyProperty CursorTrackEnabledProperty =
        ChartNode.RegisterDependencyProperty<bool, BarSeries>("CursorTrackEnabled",
            true, new PropertyChangedCallback(UserInteractiveObject.EnableCursorTrackingChanged), null, null);

        [System.ComponentModel.Description("Gets or sets if cursor tracking is enabled. This is a dependency property.")]
        public bool CursorTrackEnabled
        {
            get { return (bool)GetValue(BarSeries.CursorTrackEnabledProperty); }
            set { SetValue(BarSeries.CursorTrackEnabledProperty, value); }
        }

        internal static void mtvxh(DependencyObject d,
                                 DependencyPropertyChangedEventArgs e)
        {
            BarSeries barseries = ((BarSeries)d);
            SeriesTitle yNewValue = (SeriesTitle)e.NewValue;
            if (barseries.m_title == yNewValue)
                return;

            barseries.SetTitle(yNewValue);
            barseries.InvalidateChart(0u, null);
        }

        internal static void mtxhx(DependencyObject d,
                                 DependencyPropertyChangedEventArgs e)
        {
            BarSeries barseries = ((BarSeries)d);
            Fill yNewValue = (Fill)e.NewValue;
            if (barseries.m_fill == yNewValue)
                return;

            barseries.SetFill(yNewValue);
            barseries.InvalidateChart(96u, null);
        }

        internal static void mtzpq(DependencyObject d,
                                DependencyPropertyChangedEventArgs e)
        {
            BarSeries barseries = ((BarSeries)d);
            BarLabelsStyle yNewValue = (BarLabelsStyle)e.NewValue;
            if (barseries.m_labelStyle == yNewValue)
                return;

            barseries.SetLabelStyle(yNewValue);
            barseries.InvalidateChart(0u, null);
        }

        internal static void mtwoq(DependencyObject d,
                                DependencyPropertyChangedEventArgs e)
        {
            BarSeries barseries = ((BarSeries)d);
            double yNewValue = (double)e.NewValue;
            if (barseries.m_dBorderWidth == yNewValue)
                return;

            barseries.m_dBorderWidth = yNewValue;
            barseries.InvalidateChart(96u, null);
        }

        internal static void mtwos(DependencyObject d,
                                DependencyPropertyChangedEventArgs e)
        {
            BarSeries barseries = ((BarSeries)d);
            System.Windows.Media.Color yNewValue = (System.Windows.Media.Color)e.NewValue;
            if (barseries.m_colorBorderUI == yNewValue)
                return;

            barseries.SetBorderColor(yNewValue);
            barseries.InvalidateChart(96u, null);
        }

        internal static void mtxhy(DependencyObject d,
                                 DependencyPropertyChangedEventArgs e)
        {
            BarSeries barseries = ((BarSeries)d);
            Shadow yNewValue = (Shadow)e.NewValue;
            if (barseries.m_shadow == yNewValue)
                return;

            barseries.SetShadow(yNewValue);
            barseries.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Replaces the array under m_lockValues and marks the values as no longer
        /// designer-generated. The identity check turns the re-publishing of m_aValues by AddValue,
        /// DeleteValue, SortData and DeleteValuesBeforeX into an early return.
        /// </summary>
        internal static void mtyqz(DependencyObject d,
                                         DependencyPropertyChangedEventArgs e)
        {
            BarSeries barseries = ((BarSeries)d);

            BarSeriesValue[] barseriesvaluearray = (BarSeriesValue[])e.NewValue;
            if (barseries.m_aValues == barseriesvaluearray)
                return;

            lock (barseries.m_lockValues)
            {
                barseries.m_aValues = barseriesvaluearray;
            }

            barseries.m_bValuesCreatedByDesignerRandomizer = false;
            barseries.InvalidateChart(32u, null);
        }

        /// <summary>
        /// Thickness and base level changes invalidate with 32u, the same value used for data
        /// changes.
        /// </summary>
        internal static void mtzpr(DependencyObject d,
                                DependencyPropertyChangedEventArgs e)
        {
            BarSeries barseries = ((BarSeries)d);
            int yNewValue = (int)e.NewValue;
            if (barseries.m_iBarThickness == yNewValue)
                return;

            barseries.m_iBarThickness = yNewValue;
            barseries.InvalidateChart(32u, null);
        }

        internal static void mtzps(DependencyObject d,
                                DependencyPropertyChangedEventArgs e)
        {
            BarSeries barseries = ((BarSeries)d);
            double yNewValue = (double)e.NewValue;
            if (barseries.m_dBaseLevel == yNewValue)
                return;

            barseries.m_dBaseLevel = yNewValue;
            barseries.InvalidateChart(32u, null);
        }

        /// <summary>
        /// Example: 12 becomes 10, -1 becomes 0 and 2.5 is kept.
        /// </summary>
        internal static object mtwoy(DependencyObject d, object value)
        {
            double yZ_value = (double)value;
            if (yZ_value < 0)
                yZ_value = 0;
            else if (yZ_value > 10)
                yZ_value = 10;
            return yZ_value;
        }

        /// <summary>
        /// 0 or any negative value becomes 1; there is no upper bound.
        /// </summary>
        internal static object mtzpt(DependencyObject d, object value)
        {
            int yZ_value = (int)value;
            if (yZ_value < 1)
                yZ_value = 1;
            return yZ_value;
        }

        #endregion


        #endregion


        #region Framework methods

          /// <summary>
          /// Freezable calls this when cloning; it uses the parameterless constructor, so the new
          /// instance starts with its default sub-objects before property values are copied onto
          /// it.
          /// </summary>
          protected override System.Windows.Freezable CreateInstanceCore()
             {
              return new BarSeries();
             }

        #endregion
    }
}
