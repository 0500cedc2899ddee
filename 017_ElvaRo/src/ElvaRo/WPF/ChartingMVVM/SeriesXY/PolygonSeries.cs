using System;
using ElvaRo.Common.InternalExtensions;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using System.ComponentModel;

namespace ElvaRo.WPF.ChartingMVVM.SeriesXY
{
    /// <summary>
    /// Polygon series. Points must be in clockwise order.
    /// </summary>
    [Serializable]
    [Description("Polygon series. Points must be in clockwise order.")]
    public partial class PolygonSeries : SeriesBaseXY, IDataCursor<PointDouble2D>
    {
        #region << Fields and properties >>

        /// <summary>
        /// Enumeration data for conversion progress indication.
        /// </summary>
        [Description("Triangulation conversion progress indication.")]
        public enum ConversionProgress
        {
            /// <summary>
            /// Conversion is running.
            /// </summary>
            [Description("Conversion is running.")]
            Running = 0,
            /// <summary>
            /// Conversion is done.
            /// </summary>
            [Description("Conversion is done.")]
            Done = 1
        }

        /// <summary>
        /// Antialias state.
        /// </summary>
        internal bool m_bAntialias;

        /// <summary>
        /// Series points.
        /// </summary>
        internal PointDouble2D[] m_aPoints = new PointDouble2D[0];

        /// <summary>
        /// Visibility of polygon border.
        /// </summary>
        internal bool m_bBorderVisible = true;

        /// <summary>
        /// Series title.
        /// </summary>
        internal PolygonSeriesTitle m_title;

        /// <summary>
        /// Polygon fill.
        /// </summary>
        internal Fill m_fill;

        /// <summary>
        /// Polygon border line style.
        /// </summary>
        internal LineStyle m_lineStyle;

        /// <summary>
        /// Fill color when highlighted in simple highlight mode.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorSimpleHighlightRD = ColorRD.FromArgb(128, ColorRD.White);

        /// <summary>
        /// State of drawing priority.
        /// </summary>
        internal bool m_bBehind;

        /// <summary>
        /// If coordinates are set in such a way that there are crossed lines
        /// in the polygon, and user does not want to modify the coordinates to fix the problem,
        /// property IntersectionsAllowed must be set to true.
        /// </summary>
        internal bool m_intersectionsAllowed;

        // Color to be used with .NET methods.
        internal Color m_colorSimpleHighlightUI;

        [NonSerialized]
        internal LineSeriesStat m_stat;

        [NonSerialized]
        internal PointDouble2D[] m_aClosedPoints;

        /// <summary>
        /// Bounding box of the update thread.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_rectBB_MainThread;

        /// <summary>
        /// Number of vertices of the last set points.
        /// </summary>
        [NonSerialized]
        internal int lastNumberOfVertices;

        internal bool m_bPointsCreatedByDesignerRandomizer;

        [NonSerialized]
        internal PointFloat m_centerOfGravity;

        /// <summary>
        /// Polygon triangles in screen coordinates.
        /// </summary>
        [NonSerialized]
        internal PointFloat[] m_polygonTriangles;

        /// <summary>
        /// Closed polygon outline in screen coordinates.
        /// </summary>
        [NonSerialized]
        internal PointFloat[] m_apolygonPointsXY;

        /// <summary>
        /// Bounding boxes of the render thread.
        /// </summary>
        [NonSerialized]
        internal List<RectangleRD> m_rectBB = new List<RectangleRD>();

        /// <summary>
        /// Is the series inside the stack segment.
        /// </summary>
        [NonSerialized]
        internal bool m_bInsideStackSegment = true;

        [NonSerialized]
        private bool m_bRecalculatePolygonPoints = true;

        private static float s_epsilon = 1e-09f;

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public PolygonSeries()
            : base()
        {
            Construct();
        }


        internal override void muegk(ChartNode objData)
        {
            if (IsDisposed && m_owner != null && m_owner.Chart != null && m_owner.Chart.m_viewXY.m_listPolygonSeries != null)
            {
                // The series is removed from the view's polygon list only if it was added to a
                // chart.
                m_owner.Chart.m_viewXY.m_listPolygonSeries.Remove((PolygonSeries)objData);
            }
        }

        /// <summary>
        /// Constructor with parameters.
        /// </summary>
        /// <param name="owner">Owner view.</param>
        /// <param name="axisX">X-axis reference.</param>
        /// <param name="axisY">Y-axis reference.</param>
        public PolygonSeries(Views.ViewXY.ViewXY owner, AxisX axisX, AxisY axisY)
            : base(owner)
        {
            // Axes are set before Construct so defaults built there can refer to them.
            this.m_axisY = axisY;
            this.m_axisX = axisX;

            //- enable optimized dump in this Series
            muans(owner);

            Construct();
        }

        /// <summary>
        /// Construct Polygon series.
        /// </summary>
        protected override void Construct()
        {
            base.Construct();

            ConstructFill();
            ConstructLineStyle();
            CreateTitle();

            // Statistics stay invalid until the first drawing pass fills them.
            this.m_stat.StatDataValid = false;
            ConstructColorBasedOnUI(ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_colorSimpleHighlightRD));

            // SetCurrentValue changes the effective value without replacing bindings set on these
            // properties.
            SetCurrentValue(StatisticsProperty, m_stat);
            SetCurrentValue(SimpleHighlightColorProperty, m_colorSimpleHighlightUI);
        }

        private void ConstructColorBasedOnUI(Color state)
        {
            m_colorSimpleHighlightUI = state;
            m_colorSimpleHighlightRD = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorSimpleHighlightUI);
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        /// <param name="disposing">Flag to indicate if object is disposed.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (null != this.m_title)
                {
                    this.m_title.Dispose();
                }

                if (null != this.m_fill)
                {
                    this.m_fill.Dispose();
                }

                if (null != this.m_lineStyle)
                {
                    this.m_lineStyle.Dispose();
                }
            }

            // These fields are cleared whether or not disposing is true.
            m_bRecalculatePolygonPoints = true;

            this.m_title = null;

            this.m_fill = null;

            this.m_lineStyle = null;

            this.m_aPoints = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Create title for this series.
        /// </summary>
        protected override void CreateTitle()
        {
            base.CreateTitle();

            if (m_title != null)
            {
                m_title.Dispose();
            }

            m_title = new PolygonSeriesTitle(this);
            m_title.m_shadow.SetSubNodeOwners(m_title);

            //- limit to graph segment
            m_title.m_bLimitInsideGraphMargins = true;
            // The field is set first and then mirrored into the title's dependency property.
            m_title.SetCurrentValue(PolygonSeriesTitle.LimitInsideGraphMarginsProperty, m_title.m_bLimitInsideGraphMargins);
            SetCurrentValue(TitleProperty, m_title);
        }

        /// <summary>
        /// Create fill for this series.
        /// </summary>
        private void ConstructFill()
        {
            if (null != this.m_fill)
            {
                this.m_fill.Dispose();
            }
            this.m_fill = new Fill(this);
            this.SetCurrentValue(FillProperty, this.m_fill);
        }


        /// <summary>
        /// Create border for this series.
        /// </summary>
        private void ConstructLineStyle()
        {
            if (null != this.m_lineStyle)
            {
                this.m_lineStyle.Dispose();
            }

            this.m_lineStyle = new LineStyle(this);

            // The default border is black, 2.0 wide, with normal antialiasing. The values are
            // mirrored into the LineStyle's dependency properties so fields and properties agree.
            ChartTools.SetColorAndUpdateColorWPF(ref m_lineStyle.m_color, ColorRD.Black, ref m_lineStyle.m_colorUI);
            this.m_lineStyle.m_dWidth = 2.0;
            this.m_lineStyle.m_enumAntiAliasing = LineAntialias.Normal;

            m_lineStyle.SetCurrentValue(LineStyle.ColorProperty, m_lineStyle.m_colorUI);
            m_lineStyle.SetCurrentValue(LineStyle.WidthProperty, m_lineStyle.m_dWidth);
            m_lineStyle.SetCurrentValue(LineStyle.AntiAliasingProperty, m_lineStyle.m_enumAntiAliasing);

            this.SetCurrentValue(BorderProperty, m_lineStyle);
        }

        internal override bool IsTitleShownInLegendBox(out string strLegendText)
        {
            strLegendText = m_title.m_strTitleText;
            return m_bShowInLegendBox;
        }

        internal override ColorRD GetTitleTextColor()
        {
            return m_title.m_color;
        }

        /// <summary>
        /// Sets title for this series.
        /// </summary>
        /// <param name="title">New title reference.</param>
        private void SetTitle(PolygonSeriesTitle title)
        {
            // The old title is disposed only when it is replaced by a different object. Null
            // creates a default title. Its SetCurrentValue call sees m_title already equal in
            // OnTitleChanged and returns, so there is no recursion. SetFill and SetBorder follow
            // the same pattern.
            if ((null != m_title) && (m_title != title))
            {
                m_title.Dispose();
            }

            m_title = title;
            if (null != m_title)
            {
                m_title.SetSubNodeOwners(this);
            }
            else
            {
                CreateTitle();
            }
        }

        /// <summary>
        /// Sets fill for this series.
        /// </summary>
        /// <param name="fill">New fill reference.</param>
        private void SetFill(Fill fill)
        {
            if ((null != this.m_fill) && (this.m_fill != fill))
            {
                this.m_fill.Dispose();
            }

            this.m_fill = fill;
            if (null != this.m_fill)
            {
                this.m_fill.SetSubNodeOwners(this);
            }
            else
            {
                ConstructFill();
            }
        }


        /// <summary>
        /// Sets border for this series.
        /// </summary>
        /// <param name="border">New border reference.</param>
        private void SetBorder(LineStyle border)
        {
            if ((null != m_lineStyle) && (m_lineStyle != border))
            {
                m_lineStyle.Dispose();
            }

            m_lineStyle = border;
            if (null != m_lineStyle)
            {
                m_lineStyle.SetSubNodeOwners(this);
            }
            else
            {
               ConstructLineStyle();
            }
        }

        /// <summary>
        /// Sets series points.
        /// </summary>
        /// <param name="pointsValue">New polygon points value.</param>
        private void setPoints(PointDouble2D[] pointsValue)
        {
            int num = 0;
            if (null != pointsValue)
            {
                num = pointsValue.Length;
            }
            // The array and its count change under the lock that RebuildDrawData holds,
            // so a drawing pass never pairs a new array with the old count. A null array gives a
            // count of 0.
            lock (m_lockDataPoints)
            {
                // The array is stored by reference, not copied.
                m_aPoints = pointsValue;
                m_bRecalculatePolygonPoints = true;
                lastNumberOfVertices = num;
                m_bPointsCreatedByDesignerRandomizer = false;
                m_stat.PointCount = lastNumberOfVertices;
            }
        }


        /// <summary>
        /// Calculates Y range of the points inside the given X segment.
        /// </summary>
        /// <param name="minY">Returns minimum Y value.</param>
        /// <param name="maxY">Returns maximum Y value.</param>
        /// <param name="segmentMinVal">Start of X axis segment.</param>
        /// <param name="segmentMaxVal">End of X axis segment.</param>
        /// <param name="isCounting">If true, zero Y values are skipped.</param>
        /// <returns>Was method successful or not.</returns>
        internal bool IntegrationCalculateForPolygonSegment(out double minY, out double maxY, double segmentMinVal, double segmentMaxVal, bool isCounting)
        {
            // Segment bounds are inclusive. The result is true even when no point falls in the
            // segment; minY then stays double.MaxValue and maxY double.MinValue, so minY > maxY
            // marks an empty result. With isCounting, points whose Y is exactly 0 are left out.
            int num = m_aPoints.Length;

            minY = double.MaxValue;
            maxY = double.MinValue;
            for (int i = 0; i < num; i++)
            {
                if (segmentMinVal <= m_aPoints[i].m_X && m_aPoints[i].m_X <= segmentMaxVal)
                {
                    if (!isCounting || m_aPoints[i].m_Y != 0.0)
                    {
                        if (m_aPoints[i].m_Y < minY)
                        {
                            minY = m_aPoints[i].m_Y;
                        }
                        if (maxY < m_aPoints[i].m_Y)
                        {
                            maxY = m_aPoints[i].m_Y;
                        }
                    }
                }
            }

            return true;
        }

        #region << IDataCursor Implementation >>

        /// <summary>
        /// Gets minimum and maximum values of the series.
        /// </summary>
        /// <param name="xMin">Returns minimum X value.</param>
        /// <param name="xMax">Returns maximum X value.</param>
        /// <param name="yMin">Returns minimum Y value.</param>
        /// <param name="yMax">Returns maximum Y value.</param>
        /// <returns>True if succeeded.</returns>
        public bool GetMinMaxValues(out double xMin, out double xMax, out double yMin, out double yMax)
        {
            xMin = 0.0;
            xMax = 0.0;
            yMin = 0.0;
            yMax = 0.0;

            // An empty series returns false with all four outputs set to 0.
            int pointCount = m_aPoints.Length;
            if (pointCount < 1)
            {
                return false;
            }

            xMin = double.MaxValue;
            xMax = double.MinValue;
            yMin = double.MaxValue;
            yMax = double.MinValue;

            for (int index = 0; index < pointCount; index++)
            {
                if (m_aPoints[index].m_X < xMin)
                {
                    xMin = m_aPoints[index].m_X;
                }
                if (m_aPoints[index].m_X > xMax)
                {
                    xMax = m_aPoints[index].m_X;
                }
                if (m_aPoints[index].m_Y < yMin)
                {
                    yMin = m_aPoints[index].m_Y;
                }
                if (m_aPoints[index].m_Y > yMax)
                {
                    yMax = m_aPoints[index].m_Y;
                }
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Clears the series.
        /// </summary>
        public override void Clear()
        {
            //- clear the points
            lock (m_lockDataPoints)
            {
                m_aPoints = new PointDouble2D[0];
                // A zero count makes RebuildDrawData and SolveNearestDataPoint return
                // early. FreeDrawData drops the primitives already built.
                lastNumberOfVertices = 0;
            }

            FreeDrawData(false);
        }

        /// <summary>
        /// Overridable virtual method for freeing memory.
        /// </summary>
        /// <param name="Dispose">Should the object be disposed after method execution.</param>
        internal override void FreeDrawData(bool Dispose = false)
        {
            base.FreeDrawData(Dispose);

            if (null != m_title)
            {
                m_title.FreeDrawData();
            }

            // Both the render-thread and the update-thread primitives are freed.
            FreeBorderRenderer(0);
            FreeBorderRenderer(1);

            if (null != this.m_fill)
            {
                this.m_fill.FreeDrawData();
            }
        }



        // ChartManager.MoveSeries frees the bitmap fill texture through this.
        /// <summary>
        /// Frees resources.
        /// </summary>
        internal void FreeLightningChartResource()
        {
            //- free previously assigned texture resources
            if (0 <= m_fill.m_bitmapFill.m_iResourceId)
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_chart, ref m_fill.m_bitmapFill.m_iResourceId);
            }
        }

        /// <summary>
        /// Event handler.
        /// Occurs when node's object is changed.
        /// </summary>
        /// <param name="subnode">Subnode.</param>
        /// <param name="objData">Event parameters.</param>
        /// <param name="enumInvalidateReason">Reason of invalidation.</param>
        /// <param name="strPropertyName">Changed property name in chart properties.</param>
        [Description("Child object property has changed.")]
        internal override void ChildPropertyChanged(object subnode, object objData, uint enumInvalidateReason, string strPropertyName)
        {
            // A change in the border or the title is reported with flag 32, the same flag
            // InvalidateData uses.
            if (objData == m_lineStyle)
            {
                enumInvalidateReason |= 32u;
            }
            if (subnode == m_title)
            {
                enumInvalidateReason |= 32u;
            }
            base.ChildPropertyChanged(this, objData, enumInvalidateReason, strPropertyName);
        }

        /// <summary>
        /// Set subnode owners.
        /// </summary>
        /// <param name="subnode">Parent node.</param>
        /// <returns>True if succeeded.</returns>
        [Description("Set subnode owners.")]
        internal override bool SetSubNodeOwners(IChartNodeInt subnode)
        {
            bool pass = base.SetSubNodeOwners(subnode);
            // A missing title rebuilds all defaults: Construct disposes the present fill and
            // border, creates new ones and a title, and the call reports success.
            if (m_title == null)
            {
                //- generate default

                Construct();

                pass = true;
            }
            else
            {
                pass |= m_title.SetSubNodeOwners(this);
            }

            if (null != this.m_fill)
            {
                pass |= this.m_fill.SetSubNodeOwners(this);
            }

            if (null != this.m_lineStyle)
            {
                pass |= this.m_lineStyle.SetSubNodeOwners(this);
            }

            return pass;
        }

        /// <summary>
        /// Invalidates data.
        /// </summary>
        public override void InvalidateData()
        {
            // The flag makes the next drawing pass triangulate again.
            m_bRecalculatePolygonPoints = true;
            this.ChildPropertyChanged(this, this, 32u, "");
        }

        public override bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            if (!ChartTools.FileExists(file))
            {
                //- file not found
                return false;
            }

            char sep;
            char csv;
            ChartTools.SeparatorCSV_GetValuesForSeries(separator, out sep, out csv);

            //- init
            List<PointDouble2D> xyPointsList = new List<PointDouble2D>();
            ChartTools.CsvLineReader funcAdd = delegate (string line)
            {
                // A row must split into exactly two fields. A trailing separator gives a third,
                // empty field and makes the row fail.
                string[] split = line.Split(new char[] { sep });
                // see if the row has both the x and y value
                if (split.Length != 2)
                {
                    //- row format error
                    return false;
                }

                PointDouble2D ptD = new PointDouble2D();
                ptD.m_X = this.ParseCsvDouble(split[0]);
                ptD.m_Y = this.ParseCsvDouble(split[1]);
                xyPointsList.Add(ptD);

                //- add done
                return true;
            };

            var result = ChartTools.ReadCsvFile(file, separator, funcAdd);
            if (result.Item1)
            {
                // Points are set through the dependency property, so setPoints and the change
                // report run. On a failed parse the present points are kept.
                Points = xyPointsList.ToArray();
                return true;
            }
            return false;
        }

        public override bool SaveToCSV(string file, SeparatorCSV separator)
        {
            var success = false;
            ChartTools.TryDelete(file);

            //- write csv file
            using (StreamWriter sw = File.CreateText(file))
            {
                // With null points the file holds nothing, and the call still returns true.
                if (this.m_aPoints != null)
                {
                    char sep;
                    char csv;
                    ChartTools.SeparatorCSV_GetValuesForSeries(separator, out sep, out csv);

                    // write header row
                    sw.WriteLine("X" + sep.ToString() + " Y" + sep.ToString());
                    //-write data rows
                    {
                        int lenChartPoints = this.m_aPoints.Length;
                        for (int i = 0; i < lenChartPoints; i++)
                        {
                            PointDouble2D ptD = this.m_aPoints[i];
                            string line = string.Format("{0}{1}{2}",
                                ChartTools.DoubleValueToLineCSV(ptD.m_X, csv),
                                sep.ToString(),
                                ChartTools.DoubleValueToLineCSV(ptD.m_Y, csv));
                            sw.WriteLine(line);
                        }// for () 
                    }
                }

                //- success
                success = true;
            }//- using

            return success;
        }

        /// <summary>
        /// Converts the polygon into triangles.
        /// </summary>
        private void CalculatePolygonTriangles()
        {
            if (m_bRecalculatePolygonPoints == false)
            {
                return;
            }
            if (m_polygonTriangles == null)
            {
                return;
            }

            // The outline array is replaced by the flat triangle list, three points per triangle.
            // A stalled ear search leaves only the triangles found so far.
            List<PointFloat> resultList = new List<PointFloat>();
            bool bRegionCCW = false;

            // Crossing handling follows IntersectionsAllowed at the time of this build.
            polygonTriangulation(this.m_polygonTriangles, resultList, out bRegionCCW, this.m_intersectionsAllowed);

            this.m_polygonTriangles = resultList.ToArray();
        }

        /// <summary>
        /// Helper method to remove consecutive duplicate polygon points.
        /// </summary>
        /// <param name="aDestination">Array to be fixed.</param>
        private void FixPolygonTriangles(ref PointFloat[] aDestination)
        {
            if (null == aDestination)
            { return; }

            int nPoints = aDestination.Length;
            // Fewer than three points are left unchanged.
            if (nPoints < 3)
            { return; }

            PointFloat[] saFixed;
            saFixed = new PointFloat[nPoints];

            saFixed[0] = aDestination[0];

            int iFixed = 0;

            // Only neighbours are compared, and the last point is never compared with the first.
            // Example: A, A, B, C, C becomes A, B, C, while A, B, C, A keeps both copies of A.
            for (int i = 1; i < nPoints; i++)
            {
                if (((saFixed[iFixed].X != aDestination[i].X)) || ((saFixed[iFixed].Y != aDestination[i].Y)))
                {
                    ++iFixed;
                    saFixed[iFixed] = aDestination[i];
                }
            }

            // When nothing was removed, the caller keeps its original array.
            if (iFixed == (saFixed.Length - 1))
            {
                return;
            }

            Array.Resize<PointFloat>(ref saFixed, iFixed + 1);

            aDestination = saFixed;
        }

        /// <summary>
        /// Is point inside triangle method.
        /// </summary>
        /// <param name="Ax">Ax</param>
        /// <param name="Ay">Ay</param>
        /// <param name="Bx">BX</param>
        /// <param name="By">BY</param>
        /// <param name="Cx">CX</param>
        /// <param name="Cy">CY</param>
        /// <param name="Px">PX</param>
        /// <param name="Py">PY</param>
        /// <returns></returns>
        private static bool InsideTriangle(double Ax, double Ay, double Bx, double By, double Cx, double Cy, double Px, double Py)
        {
            double ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
            double aCROSSbp, cCROSSap, bCROSScp;

            ax = Cx - Bx; ay = Cy - By;
            bx = Ax - Cx; by = Ay - Cy;
            cx = Bx - Ax; cy = By - Ay;
            apx = Px - Ax; apy = Py - Ay;
            bpx = Px - Bx; bpy = Py - By;
            cpx = Px - Cx; cpy = Py - Cy;

            aCROSSbp = ax * bpy - ay * bpx;
            cCROSSap = cx * apy - cy * apx;
            bCROSScp = bx * cpy - by * cpx;

            // Edges count as inside because each test uses >= 0, so a remaining point lying on the
            // ear's border rejects that ear. The signs assume the counter-clockwise order that the
            // caller's convexity test enforces. Example: A(0,0), B(1,0), C(0,1) and P(0.2,0.2)
            // give 0.6, 0.2 and 0.2, all non-negative, so P is inside.
            return ((aCROSSbp >= 0.0) && (bCROSScp >= 0.0) && (cCROSSap >= 0.0));
        }


        /// <summary>
        /// Helper method to check if the triangle u, v, w can be cut off the polygon.
        /// </summary>
        /// <param name="listOfPolygonPoints"></param>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <param name="w"></param>
        /// <param name="n"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private static bool AnUnAn(PointFloat[] listOfPolygonPoints, int u, int v, int w, int n, int[] index)
        {
            float Ax, Ay, Bx, By, Cx, Cy, Px, Py;

            Ax = listOfPolygonPoints[index[u]].X;
            Ay = listOfPolygonPoints[index[u]].Y;

            Bx = listOfPolygonPoints[index[v]].X;
            By = listOfPolygonPoints[index[v]].Y;

            Cx = listOfPolygonPoints[index[w]].X;
            Cy = listOfPolygonPoints[index[w]].Y;


            // The cross product of AB and AC must exceed s_epsilon, so a reflex or nearly
            // collinear corner is never an ear. Example: A(0,0), B(1,0), C(0,1) gives 1*1 - 0*0 =
            // 1, a convex corner.
            if (s_epsilon > (((Bx - Ax) * (Cy - Ay)) - ((By - Ay) * (Cx - Ax))))
            {
                return false;
            }

            // Only the n points still in the ring are tested. Points equal to A, B or C are
            // skipped, so a repeated vertex does not block its own ear.
            for (int p = 0; p < n; p++)
            {
                Px = listOfPolygonPoints[index[p]].X;
                Py = listOfPolygonPoints[index[p]].Y;

                if (Px != Ax || Py != Ay)
                {
                    if (Px != Bx || Py != By)
                    {
                        if (Px != Cx || Py != Cy)
                        {
                            if (InsideTriangle(Ax, Ay, Bx, By, Cx, Cy, Px, Py))
                            {
                                return false;
                            }
                        }

                    }

                }

            }

            return true;
        }

        /// <summary>
        /// Triangulates the polygon. If line intersections are enabled, the polygon is first split into simple polygons.
        /// </summary>
        /// <param name="listOfPolygonPoints"></param>
        /// <param name="outputPolygon"></param>
        /// <param name="isCounterClockWise"></param>
        /// <param name="lineIntersectionEnabled"></param>
        internal static bool polygonTriangulation(PointFloat[] listOfPolygonPoints, List<PointFloat> outputPolygon, out bool isCounterClockWise, bool lineIntersectionEnabled)
        {
            // With intersections disallowed, the outline goes straight to ear clipping and is
            // treated as one simple polygon.
            if (lineIntersectionEnabled == true)
            {
                LinkedList<LinkedList<PointFloat>> intersectedPolygons = new LinkedList<LinkedList<PointFloat>>();

                LinkedList<PointFloat> originalPolygon = new LinkedList<PointFloat>(listOfPolygonPoints);
                intersectedPolygons.AddLast(originalPolygon);
                // The copy of the first point closes the ring, so the last edge is tested as well.
                // It also makes the first split pass below match this copy against the first node.
                originalPolygon.AddLast(originalPolygon.First.Value);

                LinkedListNode<PointFloat> x1 = originalPolygon.First;
                LinkedListNode<PointFloat> x2 = x1.Next;

                while (x2 != null)
                {
                    // y starts one edge past x2, so the edge that shares x2 with the current x
                    // edge is not tested against it.
                    LinkedListNode<PointFloat> y1 = x2.Next;
                    LinkedListNode<PointFloat> y2 = y1 != null ? y1.Next : null;

                    while (y2 != null)
                    {
                        PointFloat intersectionPoint;
                        if (MathRoutines.LineIntersection(x1.Value, x2.Value, y1.Value, y2.Value, out intersectionPoint))
                        {
                            PointFloat t = x1.Value;
                            // A crossing that equals an endpoint of the edge is not inserted, so
                            // touching at a vertex adds no extra point to that edge.
                            if (!t.EqualPosition(intersectionPoint))
                            {
                                t = x2.Value;
                                if (!t.EqualPosition(intersectionPoint))
                                {
                                    originalPolygon.AddAfter(x1, intersectionPoint);
                                    // x2 now refers to the inserted crossing, so later y edges are
                                    // tested against the shortened edge from x1 to the crossing.
                                    x2 = x1.Next;
                                }
                            }

                            t = y1.Value;
                            if (!t.EqualPosition(intersectionPoint))
                            {
                                t = y2.Value;
                                if (!t.EqualPosition(intersectionPoint))
                                {
                                    // The crossing goes into both edges. The same point then
                                    // appears twice in the ring, which is what the split pass
                                    // looks for.
                                    originalPolygon.AddAfter(y1, intersectionPoint);
                                }
                            }
                        }

                        y1 = y2;
                        y2 = y1.Next;
                    }

                    x1 = x2;
                    x2 = x1.Next;
                }

                LinkedList<LinkedList<PointFloat>> simplePolygons = new LinkedList<LinkedList<PointFloat>>();

                // Each pass takes one ring from the queue and cuts it at repeated points. Example:
                // in a bow tie A, B, C, D where AB crosses CD at I, the ring becomes A, I, B, C,
                // I, D, A. The first pass matches the closing A and queues the open ring. The
                // second pass cuts out I, B, C and keeps A, I, D. The third pass keeps I, B, C.
                do
                {
                    LinkedList<PointFloat> simplePolygon = new LinkedList<PointFloat>();
                    simplePolygons.AddLast(simplePolygon);

                    LinkedListNode<PointFloat> nodeA = intersectedPolygons.First.Value.First;
                    intersectedPolygons.RemoveFirst();

                    for (; nodeA != null; nodeA = nodeA.Next)
                    {
                        for (LinkedListNode<PointFloat> nodeB = nodeA.Next; nodeB != null; nodeB = nodeB.Next)
                        {
                            // The loop from the first copy of a point up to, but not including,
                            // the second copy is queued as its own ring. nodeA then jumps to the
                            // second copy, so the current ring keeps that point once.
                            if (nodeA.Value.Equals(nodeB.Value))
                            {
                                //  split the polygon into two
                                LinkedList<PointFloat> newIntersectedPolygon = new LinkedList<PointFloat>();
                                intersectedPolygons.AddLast(newIntersectedPolygon);

                                do
                                {
                                    newIntersectedPolygon.AddLast(nodeA.Value);
                                    nodeA = nodeA.Next;
                                } while (!nodeA.Value.Equals(nodeB.Value));
                            }
                        }

                        // In the first pass only the closing point gets here. That one-point ring
                        // has fewer than three points, so the triangulation rejects it and it adds
                        // no triangles.
                        simplePolygon.AddLast(nodeA.Value);
                    }
                } while (intersectedPolygons.Count > 0);

                bool retVal = true;

                // This stays true only when every simple piece is counter-clockwise. Each piece is
                // triangulated whatever its winding.
                isCounterClockWise = true;

                foreach (LinkedList<PointFloat> polygon in simplePolygons)
                {
                    PointFloat[] polygonPoints = new PointFloat[polygon.Count];
                    polygon.CopyTo(polygonPoints, 0);
                    List<PointFloat> tempList = new List<PointFloat>();
                    bool isPolygonCCW = false;
                    retVal &= polygonTriangulation(polygonPoints, tempList, out isPolygonCCW);

                    isCounterClockWise = isCounterClockWise && isPolygonCCW;

                    // Triangles of all pieces are appended to one flat list in piece order.
                    outputPolygon.AddRange(tempList);
                }

                return retVal;
            }
            else
            {
                return polygonTriangulation(listOfPolygonPoints, outputPolygon, out isCounterClockWise);
            }
        }


        /// <summary>
        /// Triangulates a simple polygon; isCounterClockWise tells if the points are in counterclockwise order.
        /// </summary>
        /// <param name="listOfPolygonPoints"></param>
        /// <param name="outputPolygon"></param>
        /// <param name="isCounterClockWise"></param>
        /// <returns></returns>
        internal static bool polygonTriangulation(PointFloat[] listOfPolygonPoints, List<PointFloat> outputPolygon, out bool isCounterClockWise)
        {
            int listOfPolygonPointsCnt = listOfPolygonPoints.Length;
            isCounterClockWise = false;

            if (listOfPolygonPointsCnt < 3)
            {
                return false;
            }

            // V maps the remaining ring positions to indices in listOfPolygonPoints. Clipping an
            // ear removes one entry from V and never touches the point array.
            int[] V = new int[listOfPolygonPointsCnt];

            // A positive signed area walks the points as given; otherwise V lists them backwards.
            // The ear test therefore always sees one winding, and clockwise input triangulates
            // like counter-clockwise input. A zero area, as for collinear points, takes the
            // reversed branch.
            if (0.0 < ChartTools.CalcPolygonArea(Array.ConvertAll(listOfPolygonPoints, p => new PointDouble2D(p.X, p.Y))))
            {
                isCounterClockWise = true;

                for (int v = 0; v < listOfPolygonPointsCnt; v++)
                {
                    V[v] = v;
                }
            }
            else
            {
                isCounterClockWise = false;

                for (int v = 0; v < listOfPolygonPointsCnt; v++)
                {
                    V[v] = (listOfPolygonPointsCnt - 1) - v;
                }
            }

            int nv = listOfPolygonPointsCnt;


            int count = 2 * nv;
            int v2 = 0, u;

            for (int m = 0, v1 = nv - 1; nv > 2; )
            {

                // count is reset to 2 * nv after every clipped ear and drops by one for each
                // rejected vertex. This exit fires after two full laps without an ear; for
                // example, nv = 5 gives ten tries. It keeps collinear, duplicated or crossing
                // input from looping forever.
                if ((count--) <= 0)
                {
                    PointFloat[] polygonPoints = new PointFloat[3];

                    polygonPoints[0] = listOfPolygonPoints[V[0]];
                    polygonPoints[1] = listOfPolygonPoints[V[1]];
                    polygonPoints[2] = listOfPolygonPoints[V[2]];

                    if (nv == 3)
                    {
                        // Only a leftover of three whose first and third points coincide counts as
                        // success. This happens when the outline repeats its first point at the
                        // end, which leaves a zero-area sliver that no ear test accepts. Any other
                        // stall means no ear was found, and the triangles already written stay in
                        // the output list.
                        if (polygonPoints[0].X == polygonPoints[2].X && polygonPoints[0].Y == polygonPoints[2].Y)
                        {
                            return true;
                        }
                        return false;
                    }
                    else
                    {
                        return false;
                    }
                }

                // u, v1 and v2 are three consecutive ring positions that wrap to 0 at nv. Each
                // pass starts one step after the previous middle vertex.
                u = v1;
                if (nv <= u)
                    u = 0;     /* previous */
                v1 = u + 1;
                if (nv <= v1)
                    v1 = 0;    /* new v    */
                v2 = v1 + 1;
                if (nv <= v2)
                    v2 = 0;     /* next     */

                if (AnUnAn(listOfPolygonPoints, u, v1, v2, nv, V))
                {
                    int a, b, c, s, t;

                    a = V[u];
                    b = V[v1];
                    c = V[v2];

                    // The output is a flat list of triangles, three points each, in ring order u,
                    // v1, v2.
                    outputPolygon.Add(listOfPolygonPoints[a]);
                    outputPolygon.Add(listOfPolygonPoints[b]);
                    outputPolygon.Add(listOfPolygonPoints[c]);

                    ++m;

                    // Shifting the tail of V left by one drops the middle vertex of the ear.
                    // Example: V = [0, 1, 2, 3] with the ear at positions 0, 1, 2 writes points 0,
                    // 1 and 2 and leaves V = [0, 2, 3] with nv = 3.
                    for (s = v1, t = v1 + 1; t < nv; s++, t++)
                        V[s] = V[t];

                    nv--;

                    count = 2 * nv;
                }
            }

            return true;
        }

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Only the UI color is serialized, so the render color is derived from it again here.
            this.ConstructColorBasedOnUI(m_colorSimpleHighlightUI);

            // Deserialization runs no constructors or field initializers, so the non-serialized
            // per-context lists would be null until recreated here.
            this.m_rectBB = new List<RectangleRD>();
            this.m_rectBB_MainThread = default(RectangleRD);

            this.m_ddFillStencil0 = new List<PagedDrawData>();
            this.m_ddBorder0 = new List<PagedDrawData>();
            this.m_ddBorder0FillWidth1 = new List<PagedDrawData>();
            this.m_bRecalculatePolygonPoints = true;
        }



        /// <summary>
        /// Overridden method that gets title of the series.
        /// </summary>
        /// <returns>Series title or empty string if not exists.</returns>
        internal override string GetTitleText()
        {
            if (null == m_title)
            {
                return "";
            }
            return m_title.m_strTitleText;
        }

        /// <summary>
        /// Gets fill color.
        /// </summary>
        /// <returns>Fill color.</returns>
        internal override ColorRD GetDataCursorLabelColor()
        {
            return m_fill.m_color;
        }

        /// <summary>
        /// Solves the data point nearest to the given screen position.
        /// </summary>
        /// <param name="position">Screen position.</param>
        /// <param name="cursor">Data cursor.</param>
        /// <param name="screenPoint">Returns the screen coordinates of the found point.</param>
        /// <param name="distance">Returns the distance to the found point.</param>
        /// <returns>Found point in axis values, NaN if not found.</returns>
        PointDouble2D IDataCursor<PointDouble2D>.findNearestSourcePoint(PointFloat position, DataCursor.DataCursor cursor, out PointFloat screenPoint, out float distance)
        {
            distance = float.MaxValue;
            PointFloat nearestScreenPoint = new PointFloat(float.NaN, float.NaN);
            PointDouble2D result = new PointDouble2D(double.NaN, double.NaN);
            screenPoint = nearestScreenPoint;
            // A null triangle array means no drawing pass has run yet.
            if (m_polygonTriangles == null || !m_bVisible || lastNumberOfVertices < 1)
            {
                return result;
            }

            int segmentIndex = m_axisX.muddq(position.X);
            // No segment area means the position is outside every X segment, and the NaN result is
            // returned.
            global::tasqq segmentArea = m_axisX.mudej((int)position.X, 0, segmentIndex, true);
            if (segmentArea == null)
            {
                return result;
            }

            float minDistance = float.MaxValue;
            int nearestIndex = -1;
            RectangleRD bounds = segmentArea.DrawRectangle;
            // With stacked Y segments, the search area shrinks to this Y axis's vertical band.
            if (m_bLimitYToStackSegment)
            {
                float top;
                float height;
                m_axisY.GetGraphSegmentTopAndHeight(out top, out height);
                bounds.Y = top;
                bounds.Height = height;
            }

            // Snapping picks the nearest vertex of the closed screen outline. Vertices are
            // filtered by bounds only when stacking.
            if (cursor.m_bSnapToNearestDataPoint)
            {
                if (m_apolygonPointsXY != null)
                {
                    for (int i = 0; i < m_apolygonPointsXY.Length; i++)
                    {
                        PointFloat point = m_apolygonPointsXY[i];
                        if (!m_bLimitYToStackSegment || bounds.Contains(point.RDConv()))
                        {
                            float pointDistance = MathRoutines.RelativeDistanceOfPoints(position, point);
                            if (pointDistance < minDistance)
                            {
                                minDistance = pointDistance;
                                nearestScreenPoint.X = point.X;
                                nearestScreenPoint.Y = point.Y;
                                nearestIndex = i;
                            }
                        }
                    }
                }
            }
            else if (MathRoutines.PointInsidePolygon(position, m_polygonTriangles))
            {
                double valueX;
                m_axisX.CoordToValue((int)position.X, out valueX, false);
                double valueY;
                float coordY = position.Y;
                if (m_bLimitYToStackSegment)
                {
                    if (coordY < bounds.Y)
                    {
                        coordY = bounds.Y;
                    }
                    else if (bounds.Bottom < coordY)
                    {
                        coordY = bounds.Bottom;
                    }
                    m_axisY.CoordToValue(coordY, out valueY);
                }
                else
                {
                    m_axisY.CoordToValue(position.Y, out valueY);
                }
                result.m_X = valueX;
                result.m_Y = valueY;
                nearestScreenPoint.X = position.X;
                nearestScreenPoint.Y = coordY;
                minDistance = 0f;
            }
            else if (m_apolygonPointsXY != null)
            {
                PointFloat[] linePoints = new PointFloat[2];
                PointFloat previousPoint = m_apolygonPointsXY[0];
                int nearestLineIndex = 0;
                for (int i = 1; i < m_apolygonPointsXY.Length; i++)
                {
                    PointFloat currentPoint = m_apolygonPointsXY[i];
                    List<PointFloat> clippedPoints = muaoh(previousPoint, currentPoint, bounds, segmentArea, segmentIndex);
                    List<PointFloat> candidates = new List<PointFloat>(m_apolygonPointsXY.Length);
                    if (clippedPoints != null && 0 < clippedPoints.Count)
                    {
                        candidates.AddRange(clippedPoints);
                    }
                    linePoints[0] = previousPoint;
                    linePoints[1] = currentPoint;
                    List<bool> validity = muaoi(candidates, linePoints);
                    long nearestPointIndex = -1L;
                    muaog(candidates, validity, previousPoint.X, i - 1, 1, currentPoint.X, i, 1, position, ref nearestScreenPoint, ref nearestPointIndex, ref nearestLineIndex, ref minDistance);
                    previousPoint = currentPoint;
                }
            }

            if (minDistance < float.MaxValue)
            {
                double valueX;
                double valueY;
                if (0 <= nearestIndex)
                {
                    // A snap to the appended closing point gives an index equal to
                    // m_aPoints.Length, and that point equals point 0. Example: with 4 points,
                    // strip index 4 maps to 0.
                    if (m_aPoints.Length <= nearestIndex)
                    {
                        nearestIndex = 0;
                    }
                    valueX = m_aPoints[nearestIndex].m_X;
                    valueY = m_aPoints[nearestIndex].m_Y;
                }
                else
                {
                    m_axisX.CoordToValue((int)nearestScreenPoint.X, out valueX, false);
                    m_axisY.CoordToValue(nearestScreenPoint.Y, out valueY);
                }
                result.m_X = valueX;
                result.m_Y = valueY;
                screenPoint = nearestScreenPoint;
            }
            return result;
        }

        /// <summary>
        /// Returns empty string.
        /// </summary>
        /// <returns>Empty string.</returns>
        public override string ToString()
        {
            // The series always reports an empty string as its text.
            return "";
        }



        #region << UI Dependency property support >>

        /// <summary>
        /// Dependency property. Series points.
        /// </summary>
        public static readonly DependencyProperty PointsProperty =
            DependencyProperty.Register("Points", typeof(PointDouble2D[]), typeof(PolygonSeries),
            new PropertyMetadata(null, OnPointsChanged));


        /// <summary>
        /// Dependency property. Visibility of polygon border.
        /// </summary>
        public static readonly DependencyProperty BorderVisibleProperty =
            DependencyProperty.Register("BorderVisible", typeof(bool), typeof(PolygonSeries),
            new PropertyMetadata(true, OnBorderVisibleChanged));

        /// <summary>
        /// Dependency property. Series title.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(PolygonSeriesTitle), typeof(PolygonSeries),
            new PropertyMetadata(null, OnTitleChanged));

        /// <summary>
        /// Dependency property. Polygon fill.
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(Fill), typeof(PolygonSeries),
            new PropertyMetadata(null, OnFillChanged));


        /// <summary>
        /// Dependency property. Polygon border style.
        /// </summary>
        public static readonly DependencyProperty BorderProperty =
            DependencyProperty.Register("Border", typeof(LineStyle), typeof(PolygonSeries),
            new PropertyMetadata(null, OnBorderChanged));

        /// <summary>
        /// Dependency property. Gets or sets simple highlight color when user interactive device over.
        /// </summary>
        public static readonly DependencyProperty SimpleHighlightColorProperty =
            DependencyProperty.Register("SimpleHighlightColor", typeof(Color), typeof(PolygonSeries),
            new PropertyMetadata(Color.FromArgb(128, Colors.White.R, Colors.White.G, Colors.White.B), OnBkSimpleHighlightColor));

        /// <summary>
        /// Dependency property. Gets or sets if draw behind series.
        /// </summary>
        public static readonly DependencyProperty BehindProperty = DependencyProperty.Register("Behind", typeof(bool), typeof(PolygonSeries),
            new PropertyMetadata(false, OnBehindChanged));

        /// <summary>
        /// Dependency property. Statistics of the polygon.
        /// </summary>
        public static readonly DependencyProperty StatisticsProperty = DependencyProperty.Register("Statistics", typeof(LineSeriesStat), typeof(PolygonSeries),
            new PropertyMetadata(default(LineSeriesStat), Views.ViewBase.ReadOnlyChanged));

        /// <summary>
        /// Dependency property. Allows intersecting polygon lines.
        /// </summary>
        public static readonly DependencyProperty IntersectionsAllowedProperty = DependencyProperty.Register("IntersectionsAllowed", typeof(bool), typeof(PolygonSeries),
            new PropertyMetadata(false, OnIntersectionsAllowedChanged));

        /// <summary>
        /// For checking point count changes.
        /// </summary>
        public static readonly DependencyProperty PointCountProperty =
            DependencyProperty.Register("PointCount", typeof(int), typeof(PolygonSeries),
            new PropertyMetadata(0, Views.ViewBase.ReadOnlyChanged));

        /// <summary>
        /// Dependency property. Enables plot series' cursor tracking.
        /// </summary>
        public static readonly DependencyProperty CursorTrackEnabledProperty =
            ChartNode.RegisterDependencyProperty<bool, PolygonSeries>("CursorTrackEnabled",
                true, UserInteractiveObject.EnableCursorTrackingChanged, null, null);

        /// <summary>
        /// Dependency property. Gets or sets if antialias area is drawn.
        /// </summary>
        public static readonly DependencyProperty AntialiasProperty = DependencyProperty.Register("Antialias", typeof(bool), typeof(PolygonSeries),
            new PropertyMetadata(false, OnAntialiasChanged));

        /// <summary>
        /// Event handler.
        /// Occurs when antialias property has changed.
        /// </summary>
        /// <param name="dependencyObject">Object reference.</param>
        /// <param name="e">Event data.</param>
        internal static void OnAntialiasChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            PolygonSeries series = dependencyObject as PolygonSeries;
            bool oldValue = series.m_bAntialias;
            bool newValue = (bool)e.NewValue;
            // Each handler compares with its field first, so mirroring a value that is already
            // stored causes no second change report.
            if (oldValue == newValue)
            {
                return;
            }
            series.m_bAntialias = newValue;
            series.InvalidateChart(32u, null);
        }

        /// <summary>
        /// Event handler.
        /// Occurs when title property has changed.
        /// </summary>
        /// <param name="dependencyObject">Object reference.</param>
        /// <param name="e">Event data.</param>
        internal static void OnTitleChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            PolygonSeries polSeries = dependencyObject as PolygonSeries;
            PolygonSeriesTitle oldValue = polSeries.m_title;
            PolygonSeriesTitle newValue = (PolygonSeriesTitle)e.NewValue;
            if (oldValue == newValue)
            {
                return;
            }
            polSeries.SetTitle(newValue);
            polSeries.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Event handler.
        /// Occurs when fill property has changed.
        /// </summary>
        /// <param name="dependencyObject">Object reference.</param>
        /// <param name="e">Event data.</param>
        internal static void OnFillChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            PolygonSeries series = dependencyObject as PolygonSeries;
            Fill oldValue = series.m_fill;
            Fill newValue = (Fill)e.NewValue;
            if (oldValue == newValue)
            {
                return;
            }
            series.SetFill(newValue);
            series.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Event handler.
        /// Occurs when line style has changed.
        /// </summary>
        /// <param name="dependencyObject">Object reference.</param>
        /// <param name="e">Event data.</param>
        internal static void OnBorderChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            PolygonSeries series = dependencyObject as PolygonSeries;
            LineStyle oldLineStyle = series.m_lineStyle;
            LineStyle newLineStyle = (LineStyle)e.NewValue;
            if (oldLineStyle == newLineStyle)
            {
                return;
            }

            series.SetBorder(newLineStyle);
            series.InvalidateChart(0u, null);
        }

        /// <summary>
        /// Event handler.
        /// Occurs when border visible property has changed.
        /// </summary>
        /// <param name="dependencyObject">Object reference.</param>
        /// <param name="e">Event data.</param>
        internal static void OnBorderVisibleChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            PolygonSeries series = dependencyObject as PolygonSeries;
            bool oldValue = series.m_bBorderVisible;
            bool newValue = (bool)e.NewValue;
            if (oldValue == newValue)
            {
                return;
            }
            series.m_bBorderVisible = newValue;
            series.InvalidateChart(32u, null);
        }

        /// <summary>
        /// Event handler.
        /// Occurs when intersections allowed property has changed.
        /// </summary>
        /// <param name="dependencyObject">Object reference.</param>
        /// <param name="e">Event data.</param>
        internal static void OnIntersectionsAllowedChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            PolygonSeries series = dependencyObject as PolygonSeries;
            bool oldValue = series.m_intersectionsAllowed;
            bool newValue = (bool)e.NewValue;
            if (oldValue == newValue)
            {
                return;
            }
            series.m_intersectionsAllowed = newValue;
            series.InvalidateChart(32u, null);
        }

        /// <summary>
        /// Event handler.
        /// Occurs when points property has changed.
        /// </summary>
        /// <param name="dependencyObject">Object reference.</param>
        /// <param name="e">Event data.</param>
        internal static void OnPointsChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            PolygonSeries series = dependencyObject as PolygonSeries;
            PointDouble2D[] oldValue = series.m_aPoints;
            PointDouble2D[] newValue = (PointDouble2D[])e.NewValue;
            // Only a new array reference gets past this check. Editing elements of the current
            // array in place goes unnoticed here; InvalidateData reports such a change.
            if (oldValue == newValue)
            {
                return;
            }

            series.setPoints(newValue);
            // PointCount mirrors the stored count so a change of size raises its own property
            // notification.
            series.SetCurrentValue(PointCountProperty, series.lastNumberOfVertices);
            series.InvalidateChart(32u, null);
        }

        /// <summary>
        /// Event handler.
        /// Occurs when simple highlight color property has changed.
        /// </summary>
        /// <param name="dependencyObject">Object reference.</param>
        /// <param name="e">Event data.</param>
        internal static void OnBkSimpleHighlightColor(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            PolygonSeries polySeries = dependencyObject as PolygonSeries;
            Color oldValue = polySeries.m_colorSimpleHighlightUI;
            Color newValue = (Color)e.NewValue;
            if (oldValue == newValue)
            {
                return;
            }
            polySeries.ConstructColorBasedOnUI(newValue);
            polySeries.InvalidateChart(32u, null);
        }

        /// <summary>
        /// Event handler.
        /// Occurs when behind property has changed.
        /// </summary>
        /// <param name="dependencyObject">Object reference.</param>
        /// <param name="e">Event data.</param>
        internal static void OnBehindChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            PolygonSeries series = dependencyObject as PolygonSeries;
            bool oldValue = series.m_bBehind;
            bool newValue = (bool)e.NewValue;
            if (oldValue == newValue)
            {
                return;
            }
            series.m_bBehind = newValue;
            series.InvalidateChart(0u, null);
        }

        #endregion

        #region << UI Depedency property getters and setters >>

        /// <summary>
        /// Gets or sets if antialias area is drawn.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if antialias area is drawn. This is a dependency property.")]
        public bool Antialias
        {
            get
            {
                return (bool)GetValue(AntialiasProperty);
            }
            set
            {
                SetValue(AntialiasProperty, value);
            }
        }

        /// <summary>
        /// Series points.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets series points. This is a dependency property.")]
        public PointDouble2D[] Points
        {
            get
            {
                return GetValue(PointsProperty) as PointDouble2D[];
            }
            set
            {
                SetValue(PointsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets title.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets series title. This is a dependency property.")]
        public PolygonSeriesTitle Title
        {
            get
            {
                return (PolygonSeriesTitle)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets polygon fill.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets polygon fill. This is a dependency property.")]
        public Fill Fill
        {
            get
            {
                return (Fill)GetValue(FillProperty);
            }
            set
            {
                SetValue(FillProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets border line style.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets border style. This is a dependency property.")]
        public LineStyle Border
        {
            get
            {
                return (LineStyle)GetValue(BorderProperty);
            }
            set
            {
                SetValue(BorderProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if show border.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if show border. This is a dependency property.")]
        public bool BorderVisible
        {
            get
            {
                return (bool)GetValue(BorderVisibleProperty);
            }
            set
            {
                SetValue(BorderVisibleProperty, value);
            }
        }


        /// <summary>
        /// Sets simple highlight color when user interactive device over.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets simple highlight color when user interactive device over. This is a dependency property.")]
        public Color SimpleHighlightColor
        {
            get
            {
                return (Color)GetValue(SimpleHighlightColorProperty);
            }
            set
            {
                SetValue(SimpleHighlightColorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if draw behind series.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if draw behind series. This is a dependency property.")]
        public bool Behind
        {
            get
            {
                return (bool)GetValue(BehindProperty);
            }
            set
            {
                SetValue(BehindProperty, value);
            }
        }

        /// <summary>
        /// Gets statistics of the series.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets statistics of the series. This is a dependency property.")]
        public LineSeriesStat Statistics
        {
            get
            {
                return (LineSeriesStat)GetValue(StatisticsProperty);
            }
        }

        /// <summary>
        /// Gets or sets intersections allowed value.
        /// </summary>
        [Description("Intersections of poligon lines is allowed.")]
        public bool IntersectionsAllowed
        {
            get
            {
                return (bool)GetValue(IntersectionsAllowedProperty);
            }
            set
            {
                SetValue(IntersectionsAllowedProperty, value);
            }
        }

        /// <summary>
        /// Enables or disables plot series' cursor tracking.
        /// This is a dependency property.
        /// </summary>
        [Description("Cursor tracking enabled. This is a dependency property.")]
        public bool CursorTrackEnabled
        {
            get
            {
                return (bool)GetValue(CursorTrackEnabledProperty);
            }
            set
            {
                SetValue(CursorTrackEnabledProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// Overriden method to create object instance.
        /// </summary>
        /// <returns>PolygonSeries</returns>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning calls this to get an empty instance of the same type.
            return new PolygonSeries();
        }
    }// public class PolygonSeries 
}// namespace
