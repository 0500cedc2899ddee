using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using ElvaRo.WPF.Charting;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.DataCursor;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using ElvaRo.WPF.Charting.SeriesRound;
using ElvaRo.WPF.Charting.Views.ViewRound;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.SeriesPolar
{
    /// <summary>
    /// Abstract base for polar series. Points live in m_aPoints, and only the first m_iPointCount
    /// entries are valid. The array can be longer than that because AddPoints over-allocates.
    /// </summary>
    [Serializable]
    [Description("PolarSeries base class.")]
        public abstract class SeriesBasePolar : SeriesBaseRound, IDisposable, IDataCursor<PointDouble3D>
    {
            // Fields that this class reads and writes and that none of its files declared.
            internal global::ElvaRo.WPF.Charting.Axes.AxisPolar _axisPolar;
            internal bool m_bPreCalculatedPF;
            internal IChartNodeInt _xAxisCartesian;	// read only by SetNewParent's axis re-assign test (never set: that clause stays false, as its comment says)
            internal int m_iNearestIndex;

        /// <summary>
        /// Backing storage for Points. It is replaced rather than resized in place, and access is
        /// guarded by m_lockDataPoints in AddPoints and OnPointsPropertyChanged.
        /// </summary>
        internal PolarSeriesPoint[] m_aPoints = new PolarSeriesPoint[0];

        /// <summary>
        /// Helper array for pre-calculated PointFloats on the screen corresponding to m_aPoints.
        /// Created in Method UpdateValue and used also by the DataCursor.
        /// </summary>
        internal RenderingDefinitions.PointFloat[] m_PreCalculatedPF = new RenderingDefinitions.PointFloat[0];


        // Constructors
        // ************
        protected SeriesBasePolar(): base()
        {
        }

        /// <summary>
        /// Resolves the axis index from the owner's axis list. If the axis is not in the list,
        /// IndexOf yields -1, which leaves the series unassigned.
        /// </summary>
        protected SeriesBasePolar(ViewPolar owner, AxisPolar axisPolar): base(owner)
        {
            _axisPolar = axisPolar;

            if(axisPolar != null && owner != null)
            {
                // This index is kept so that CheckAxes can re-resolve _axisPolar later by
                // position.
                m_iAssignPolarAxisIndex = owner.m_listAxesPolar.IndexOf(axisPolar);
            }
            else
            {
                m_iAssignPolarAxisIndex = 0;
            }

            // SetCurrentValue updates the dependency property without replacing a binding. The
            // property callback then runs and may look up the axis again once m_chart exists.
            SetCurrentValue(AssignPolarAxisIndexProperty, m_iAssignPolarAxisIndex);
        }
        // ************



        /// <summary>
        /// Used to check whether all relevant axes exist before rendering is invoked.
        /// </summary>
        internal override bool SetNewParent(IChartNodeInt owner)
        {
            bool bAxisCheckOK = base.SetNewParent(owner);

            // Lazily binds the axis from the owner view when no axis reference exists yet. An
            // index of -1 means the series is deliberately unassigned.
            if(_axisPolar == null && m_Chart != null && 0 <= m_iAssignPolarAxisIndex)
            {
                ViewPolar view = owner as ViewPolar;

                if(view != null)
                {
                    // This assumes the index is within view.m_listAxesPolar. Unlike the later
                    // lookup, there is no Count check here.
                    _axisPolar = view.m_listAxesPolar[m_iAssignPolarAxisIndex];
                    bAxisCheckOK = true;
                }
            }


            // Both sides of the comparison below read the same field, so the first clause is
            // always false. Reassignment therefore happens only when _axisPolar is still null.
            IChartNodeInt tAxisOwner = _xAxisCartesian;


            // If assigned axis index has been changed via PPT or Win Forms assign property and it does not match with the axis reference it dos not related to it. 
            // Let it make re-assign:

            if( (m_iAssignPolarAxisIndex >= 0 && tAxisOwner != _xAxisCartesian) || _axisPolar == null)
            {
                if(m_Chart == null)
                {
                    return false;
                }
                else
                {
                    // The Count check guards the index lookup. If it fails, the result stays
                    // whatever base.CheckAxes returned.
                    if(m_iAssignPolarAxisIndex >= 0 && m_Chart.m_viewPolar.m_listAxesPolar != null && m_Chart.m_viewPolar.m_listAxesPolar.Count > m_iAssignPolarAxisIndex)
                    {
                        _axisPolar = m_Chart.m_viewPolar.m_listAxesPolar[m_iAssignPolarAxisIndex];
                        bAxisCheckOK = true;
                    }
                }
            }


            return bAxisCheckOK;
        }

        /// <summary>
        /// Derived series override this to return true when they supply per-point colours or shapes
        /// through MakeCustomLinePointColorAndShaping.
        /// </summary>
        protected virtual bool IsCustomLinePointColorsAndShapingSubscribedTo()
        {
            return false;
        }

        /// <summary>
        /// This is the hook for per-point line styling. A null return means no custom styling, and
        /// UpdateValue then draws a uniform line.
        /// </summary>
        internal virtual int[] MakeCustomLinePointColorAndShaping(ref RenderingDefinitions.PointFloat[] linePoints, bool includeLines, bool includePoints, ref int[] LinePointCustomStyleShape)
        {
            return null;
        }

        /// <summary>
        /// Called by the owning axis when its scale changes (AxisPolarBase.ScaleChanged): the
        /// pre-calculated screen points no longer match it until the next UpdateValue.
        /// </summary>
        internal void OnAxisScaleChanged()
        {
            m_bPreCalculatedPF = false;
        }

        /// <summary>
        /// Converts the points to screen coordinates and rebuilds the area, line and point
        /// graphics. It also fills m_PreCalculatedPF, which the data cursor reads.
        /// </summary>
        internal override void UpdateValue(double zoomLevel)
        {
            // Without an axis or styles nothing can be drawn. In that case the previous graphics
            // and m_PreCalculatedPF are left untouched.
            if(_axisPolar == null || m_lineStyle == null || m_pointStyle == null || m_title == null)
            {
                return;
            }

            if(m_iPointCount < 1)
            {
                return;
            }


            // Release previously generated graphics
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rboar);
            // Old native graphics are released before new ones are generated, so repeated redraws
            // do not accumulate them.
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rboas);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref rboat);


            // A closed line gets one extra slot that repeats the first point. For example, 4
            // points become 5 vertices, with vertex 4 equal to vertex 0.
            int iPointCountLocal = m_iPointCount;


            RenderingDefinitions.PointFloat[] tempPolarPointsF = null;


            _axisPolar.GetRenderedRadiusInnerInterval(out double dXScreenCalcMult, out double dYScreenCalcMult);


            // Check if the line is closed or the series is an area
            bool isClosedLine = false;
            bool isArea = false;

            // An area series is always treated as closed, so its surface polygon returns to the
            // start.
            if(this is PointLineSeriesPolar) isClosedLine = (this as PointLineSeriesPolar).m_bClosedLine;
            else if(this is AreaSeriesPolar)
            {
                isArea = true;
                isClosedLine = true;
            }


            if(isClosedLine)
            {
                iPointCountLocal++;
            }


            PolarColorStyle colorStyle = this.ColorStyle;
            // Paletted colouring needs at least one palette step. With none, drawing falls back to
            // the plain line style.
            if(m_palette == null || m_palette.Steps.Count == 0)
            {
                colorStyle = PolarColorStyle.LineStyle;
            }


            // Allocate memory according to the amount of points
            tempPolarPointsF = new RenderingDefinitions.PointFloat[iPointCountLocal];
            float[] colorMappingInfo = null;
            if(colorStyle != PolarColorStyle.LineStyle)
            {
                colorMappingInfo = new float[iPointCountLocal];
            }


            // Convert polar coordinates to screen coordinates
            int i = 0;
            float fSumX = 0;
            float fSumY = 0;

            // This array is reallocated only when the point count changes. It holds m_iPointCount
            // entries, without the closing duplicate.
            if(m_PreCalculatedPF == null || m_PreCalculatedPF.Length != m_iPointCount)
            {
                m_PreCalculatedPF = new RenderingDefinitions.PointFloat[m_iPointCount];
            }

            while(i < m_iPointCount)
            {
                PolarSeriesPoint currentPoint = m_aPoints[i];
                float x, y;

                // Center clipping when amplitude is not reversed. Amplitudes below the max
                // amplitude offset by half the plot margin (converted to data units through the
                // screen multiplier) are drawn at that boundary amplitude instead.
                if(m_centerClipping != ElvaRo.WPF.Charting.CenterClipping.None && !_axisPolar.AmplitudeReversed && (currentPoint.Amplitude < (_axisPolar.m_dGridDiameterMax / 2.0 / -dYScreenCalcMult + _axisPolar.m_dMaxAmplitude)))
                {
                    // The clipped position goes only into the drawing buffer. m_PreCalculatedPF[i]
                    // keeps its earlier value for clipped points, so the cursor does not track
                    // them at the clipped spot.
                    _axisPolar.FromPolarCoord(currentPoint.Angle, _axisPolar.m_dGridDiameterMax / 2.0 / -dYScreenCalcMult + _axisPolar.m_dMaxAmplitude, dXScreenCalcMult, dYScreenCalcMult, out x, out y, false);
                }
                else if(m_centerClipping != ElvaRo.WPF.Charting.CenterClipping.None && _axisPolar.AmplitudeReversed && currentPoint.Amplitude > (_axisPolar.m_dGridDiameterMax / 2.0 / dYScreenCalcMult + _axisPolar.m_dMinAmplitude))
                {
                    _axisPolar.FromPolarCoord(currentPoint.Angle, _axisPolar.m_dGridDiameterMax / 2.0 / dYScreenCalcMult + _axisPolar.m_dMinAmplitude, dXScreenCalcMult, dYScreenCalcMult, out x, out y, false);
                }
                else
                {
                    _axisPolar.FromPolarCoord(currentPoint.Angle, currentPoint.Amplitude, dXScreenCalcMult, dYScreenCalcMult, out x, out y, false);
                    m_PreCalculatedPF[i].X = x;
                    m_PreCalculatedPF[i].Y = y;
                }
                // The sum uses the drawn (possibly clipped) positions and feeds the title's centre
                // of gravity.
                fSumX = fSumX + x;
                fSumY = fSumY + y;
                tempPolarPointsF[i].X = x;
                tempPolarPointsF[i].Y = y;

                // colorMappingInfo is non-null only in the paletted styles, which matches the
                // allocation above.
                if(colorStyle == PolarColorStyle.PalettedByAmplitude)
                    colorMappingInfo[i] = (float)currentPoint.Amplitude;
                else if(colorStyle == PolarColorStyle.PalettedByAngle)
                    colorMappingInfo[i] = (float)currentPoint.Angle;
                else if(colorStyle == PolarColorStyle.PalettedByValue)
                    colorMappingInfo[i] = currentPoint.Value;

                i++;
            }


            m_bPreCalculatedPF = true;


            // Store the "center of gravity": needed by title position
            if(m_title.m_bVisible)
            {
                // The divisor is m_iPointCount, not iPointCountLocal, so the closing duplicate
                // does not skew the centre. The early return guarantees the count is at least 1.
                m_labelPosition = new PointFloat(fSumX / m_iPointCount, fSumY / m_iPointCount);
            }


            if(isClosedLine)
            {
                // After the loop, i equals m_iPointCount, which is exactly the extra slot reserved
                // for closed lines.
                tempPolarPointsF[i] = tempPolarPointsF[0];
            }


            if(isArea)
            {
                rboar = m_Chart.m_rd.MakeCenteredTriangleDrawData(_axisPolar.CenterPoint, tempPolarPointsF, (this as AreaSeriesPolar).m_fillColor, _axisPolar.m_bReversed);
            }



            // When the series is highlighted, the line is drawn 2 pixels wider. For example, a
            // width of 1.5 becomes 3.5.
            float fSelectionWidthProportion = 0.0f;

            if(IsHighlighted())
            {
                fSelectionWidthProportion = 2.0f;
            }


            if(colorStyle == PolarColorStyle.LineStyle)
            {
                bool overridePointColorFromTheLinePointsColors = true;
                bool overridePointShapeFromTheLinePointsShapes = true;

                int[] LinePointCustomStyleShape = null;

                if(IsCustomLinePointColorsAndShapingSubscribedTo())
                {
                    // The identity mapping, where entry k is k, lets the hook report which
                    // original vertex each output vertex came from if it inserts or reorders
                    // points.
                    LinePointCustomStyleShape = new int[tempPolarPointsF.Length];
                    for(int linePointIndex = 0; linePointIndex < LinePointCustomStyleShape.Length; linePointIndex++)
                    {
                        LinePointCustomStyleShape[linePointIndex] = linePointIndex;
                    }
                }

                int[] customStyleInfoIndexes = null;

                // The hook may replace tempPolarPointsF, so everything below uses the array as
                // returned.
                customStyleInfoIndexes = MakeCustomLinePointColorAndShaping(ref tempPolarPointsF, overridePointColorFromTheLinePointsColors, overridePointShapeFromTheLinePointsShapes, ref LinePointCustomStyleShape);

                bool unexitigentLine = true;
                // The per-vertex styled path is used only when custom style indexes exist and the
                // line width exceeds 1. Otherwise the simpler intensity-line call is used.
                if(customStyleInfoIndexes != null && m_lineStyle.m_dWidth > 1.0)
                    unexitigentLine = false;

                // Draw line
                if(m_bLineVisible)
                {
                    global::ElvaRo.RenderingEngine.DrawData lineGraphics = null;

                    if(unexitigentLine)
                        m_Chart.m_rd.MakeLineDrawData(RenderingDefinitions.LineDrawDataType.Undefined, ref lineGraphics, tempPolarPointsF, false, (float)m_lineStyle.m_dWidth + fSelectionWidthProportion, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(m_lineStyle.m_enumPattern), m_lineStyle.m_iPatternScale, (RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing, m_lineStyle.m_color.ToArgb(), m_lineStyle.m_dashStyle, false, false, customStyleInfoIndexes);
                    else
                    {
                        // The polyline is split into separate segments with matching colours, so
                        // each segment keeps its own width.
                        RenderingDefinitions.PointFloat[] temTress = Tools2D.SeparatePolylineSegmentCoordinates(tempPolarPointsF);
                        int[] netFriendlyIndexes = Tools2D.SeparatePolylineSegmentColors(customStyleInfoIndexes);
                        m_Chart.m_rd.MakeLineDrawData(RenderingDefinitions.LineDrawDataType.Undefined, ref lineGraphics, temTress, false, (float)m_lineStyle.m_dWidth + fSelectionWidthProportion, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(m_lineStyle.m_enumPattern), m_lineStyle.m_iPatternScale, (RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing, m_lineStyle.m_color.ToArgb(), m_lineStyle.m_dashStyle, true, false, netFriendlyIndexes);
                    }

                    rboas = lineGraphics;
                }
            }
            else
            {
                // Draw line:
                if(m_bLineVisible)
                {
                    // In paletted mode, colorMappingInfo holds one amplitude, angle or value per
                    // vertex, and the renderer maps it through the line palette.
                    m_Chart.m_rd.MakeLineDrawData(ref rboas, tempPolarPointsF, false, (float)m_lineStyle.m_dWidth + fSelectionWidthProportion, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(m_lineStyle.m_enumPattern), m_lineStyle.m_iPatternScale, (RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing, m_lineStyle.m_color.ToArgb(), m_lineStyle.m_dashStyle, true, false, colorMappingInfo);
                }
            }


            // Draw points:
            if(m_bPointsVisible)
            {

                if(m_pointStyle.Shape == Shape.Bitmap)
                {
                    // If the bitmap handle is missing or was disposed by the renderer, it is
                    // reloaded before the point definition is built.
                    if(m_pointStyle.m_iBitmapResourceIndex < 0 || true == m_Chart.m_rd.IsTextureDisposed(m_pointStyle.m_iBitmapResourceIndex))
                    {
                        m_pointStyle.m_iBitmapResourceIndex = m_Chart.m_rd.CreateTexture(m_pointStyle.m_renderingBitmap, m_pointStyle.m_iBitmapAlphaLevel);
                    }
                }


                RenderingDefinitions.PointShapeData info = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(m_pointStyle);


                // This is a second chance when the converted info still lacks an image index. It
                // can also apply the image's own size.
                if(m_pointStyle.Shape == Shape.Bitmap && info.textureID < 0 && m_pointStyle.m_renderingBitmap != null)
                {
                    info.textureID = m_Chart.m_rd.CreateTexture(m_pointStyle.m_renderingBitmap, m_pointStyle.m_iBitmapAlphaLevel);

                    if(m_pointStyle.m_bUseImageSize)
                    {
                        info.width = m_pointStyle.m_iBitmapWidth;
                        info.height = m_pointStyle.m_iBitmapHeight;
                    }
                }


                if(IsHighlighted())
                {
                    ColorRD hColor;
                    if(m_mouseHighlight == ElvaRo.WPF.Charting.Highlight.Blink)
                    {
                        // In blink mode, the shared chart counter advances and the shadow colour
                        // changes on every redraw.
                        m_Chart.rbixa++;
                        hColor = m_Chart.rbiwi;
                    }
                    else
                    {
                        hColor = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
                    }

                    // All three gradient stops get the same boosted highlight colour, so a
                    // highlighted marker is drawn with a single colour.
                    info.color1 = m_pointStyle.m_color1RD.CalculateGradient(hColor, 50).ToArgb();
                    info.color2 = m_pointStyle.m_color1RD.CalculateGradient(hColor, 50).ToArgb();
                    info.color3 = m_pointStyle.m_color1RD.CalculateGradient(hColor, 50).ToArgb();
                    info.colorBitmapTint = m_pointStyle.rbkqz.CalculateGradient(hColor, 50).ToArgb();

                    // Highlighted markers grow by 2 pixels in each direction.
                    info.width += 2;
                    info.height += 2;
                }

                m_Chart.m_rd.MakeShapeListDrawData(ref rboat, tempPolarPointsF, info, !m_bUserInteraction, false);
            }

            // This is reached only after a full rebuild. Early returns above leave the redraw flag
            // set.
            rbmdm = false;
        }

        /// <summary>
        /// Given screen coordinates, solves the nearest data point.
        /// (Note, this data point may not be on the screen visible at the
        /// moment.)
        /// </summary>
        public bool SolveNearestDataPointByCoord(double xCoordinate, double yCoordinate, out double nearestAngleValue, out double nearestAmplitudeValue)
        {
            // Delegates the search to the polar view. Both outputs are NaN when the series has no
            // axis or view.
            AxisPolar angleAxis = _axisPolar;
            ViewRoundBase polarView = null;
            if(angleAxis != null)
            {
                polarView = angleAxis.m_ViewBase;
            }

            m_iNearestIndex = 0;

            bool bSolved = false;


            if(polarView != null)
            {
                double errAmplitude = 0.0;

                double errAngle;

                m_iNearestIndex = polarView.GetNearestDataPointIdxCoord(new RenderingDefinitions.PointFloat((float)xCoordinate, (float)yCoordinate), this, out errAmplitude, out errAngle, out nearestAmplitudeValue);

                // The view's angle output is returned as the nearest angle value.
                nearestAngleValue = errAngle;

                // NaN in the amplitude error means the view found no point.
                bSolved = !double.IsNaN(errAmplitude);
                return bSolved;
            }
            else
            {
                nearestAngleValue = double.NaN;
                nearestAmplitudeValue = double.NaN;
            }
            return bSolved;
        }

        /// <summary>
        /// Returns minimum and maximum angle values in this series defined by the given range. Returns
        /// false if there is no data available for the query.
        /// </summary>
        public override bool GetMinMaxFromAngleRange(out double minAmplitude, out double maxAmplitude, double minAngle, double maxAngle)
        {
            // Both scans assume points are sorted by ascending angle. The first loop skips to the
            // first angle at or above minAngle, and the second stops at the first angle above
            // maxAngle.
            int i= 0;

            for(; i < m_iPointCount; i++)
            {
                if(m_aPoints[i].Angle >= minAngle ) break;
            }

            // If no point falls in range, the outputs stay MaxValue and MinValue and the method
            // returns false.
            double min = double.MaxValue;
            double max = double.MinValue;
            double currentPointYValue;
            bool dataAvailable = false;

            for(int k = i; k < m_iPointCount; k++)
            {
                if(m_aPoints[k].Angle > maxAngle)
                {
                    break;
                }
                currentPointYValue = m_aPoints[k].Amplitude;
                if(currentPointYValue > max) max = currentPointYValue;
                if(currentPointYValue < min) min = currentPointYValue;
                dataAvailable = true;
            }

            minAmplitude = min;
            maxAmplitude = max;

            return dataAvailable;
        }


        /// <summary>
        /// Returns minimum and maximum Y values in this series defined by the given X range. Returns
        /// false if there is no data available for the query.
        /// </summary>
        public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax)
        {
            // For polar data the X range is an angle range, and Y values are amplitudes.
            return GetMinMaxFromAngleRange(out yMin, out yMax, xRangeMin, xRangeMax);
        }

        /// <summary>
        /// Always returns m_iPointCount. The angle argument and the loop body do not affect the
        /// result.
        /// </summary>
        private int getAngleIndex(double angle)
        {
            int index = 0;
            for(; index < m_iPointCount; index++)
            {
                double cAngle = m_aPoints[index].Angle;
            }
            return index;
        }


        /// <summary>
        /// Gets the title text and returns whether the series is shown in the legend box.
        /// </summary>
        internal override bool TryGetMessage(out string titleText)
        {
            titleText = null;

            if(m_title != null)
            {
                titleText = m_title.m_strTitleText;
            }

            return m_bShowInLegendBox;
        }

        /// <summary>
        /// Returns true only on an actual change, so callers fire change notifications only when
        /// something differs.
        /// </summary>
        private bool SetCenterClipping(CenterClipping ClipValue)
        {
            if(ClipValue != m_centerClipping)
            {
                m_centerClipping = ClipValue;
                rbmdm = true;
                return true;
            }
            return false;
        }

        public virtual bool SaveToCSV(string file, SeparatorCSV separator)
        {
            bool success = false;

            // The target file is removed first, so a failure during writing leaves no stale old
            // content behind.
            ChartTools.TryDelete(file);

            using(StreamWriter writer = File.CreateText(file))
            {
                if(m_aPoints != null)
                {
                    PolarSeriesPoint p;
                    char separator1, separator2;
                    // separator1 separates the fields and separator2 is the decimal separator.
                    // They are kept distinct so that values such as 1,5 stay unambiguous.
                    ChartTools.SeparatorCSV_GetValuesForSeries(separator, out separator1, out separator2);

                    writer.WriteLine("Angle" + separator1.ToString() + " ah");

                    // Only the valid prefix of the point array is written, not the spare capacity
                    // left by AddPoints.
                    for(int i = 0; i < m_iPointCount; i++)
                    {
                        p = m_aPoints[i];
                        string line = string.Format("{0}" + separator1.ToString() + "{1}", ChartTools.DoubleValueToLineCSV(p.Angle, separator2), ChartTools.DoubleValueToLineCSV(p.Amplitude, separator2));
                        writer.WriteLine(line);
                    }
                }

                // This is reached with no points as well, so an empty series produces a
                // header-only file and returns true.
                success = true;
            }

            return success;
        }

        public virtual bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            bool success = ChartTools.FileExists(file);
            if(success == false)
                return false;

            var pointsList = new List<PolarSeriesPoint>();
            char separator1;
            ChartTools.SeparatorCSV_GetValuesForSeries(separator, out separator1, out char temp);

            try
            {
                bool parseLine(string line)
                {
                    string[] lineArray = line.Split(separator1);
                    // Rows that do not have exactly two fields are rejected. The header row is
                    // handled according to ChartTools.ReadCsvFile.
                    if(lineArray.Length != 2) return false;

                    PolarSeriesPoint point = new PolarSeriesPoint();
                    point.Angle = ParseDouble(lineArray[0]);
                    point.Amplitude = ParseDouble(lineArray[1]);

                    pointsList.Add(point);

                    return true;
                }

                var ret = ChartTools.ReadCsvFile(file, separator, parseLine);
                if(ret.Item1 == true)
                {
                    // Assigning Points replaces the whole data set through the property callback,
                    // which resets the point count.
                    Points = pointsList.ToArray();
                    rboba();
                    return true;
                }
                success = false;
            }
            catch
            {
                // Any parse or I/O exception is reported as false, and the existing points are not
                // changed.
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Adds points to the end of the series. The storage is enlarged
        /// when it has no room for the new points.
        /// </summary>
        public int AddPoints(PolarSeriesPoint[] points, bool invalidateChart)
        {
            // A null input leaves the series unchanged and returns the current count.
            if(points == null)
            {
                return m_iPointCount;
            }

            lock(m_lockDataPoints)
            {
                rbmdm = true;
                // Growth reallocates at 1.5 times the required size to amortise repeated appends.
                // For example, 100 existing plus 20 new points give a capacity of 180.
                if(m_iPointCount + points.Length > m_aPoints.Length)
                {
                    int capacity = 6 * (m_iPointCount + points.Length) / 4;
                    PolarSeriesPoint[] temp = null;
                    try
                    {
                        // If the allocation fails, a collection is forced and the allocation is
                        // tried once more before the method gives up.
                        temp = new PolarSeriesPoint[capacity];
                    }
                    catch(System.OutOfMemoryException)
                    {
                        // Retry after running the garbage collector.
                        GC.Collect();
                        try
                        {
                            temp = new PolarSeriesPoint[capacity];
                        }
                        catch(System.OutOfMemoryException e)
                        {
                            if(m_Chart != null)
                            {
                                m_Chart.OnChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Out of memory, additional points could not be stored.", e.StackTrace, false, e);
                            }
                            // On failure, the existing points are kept and the error is reported
                            // as a chart message instead of an exception.
                            return m_iPointCount;
                        }
                    }

                    // Only the valid prefix is copied, and the tail of the new array stays
                    // default.
                    System.Array.Copy(m_aPoints, temp, m_iPointCount);
                    m_aPoints = temp;
                }

                System.Array.Copy(points, 0, m_aPoints, m_iPointCount, points.Length);
                m_iPointCount += points.Length;
                rboba();

                // The same array reference is pushed, so OnPointsPropertyChanged returns early and
                // does not reset the count.
                SetCurrentValue(PointsProperty, m_aPoints);
                SetCurrentValue(PointCountProperty, m_iPointCount);
            }

            // The change is raised outside the lock, so handlers do not run while it is held.
            if(invalidateChart)
                OnPropertyChanged(this, this, 0, "");

            return m_iPointCount;
        }


        /// <summary>
        /// Used by the data cursor class.
        /// </summary>
        PointDouble3D IDataCursor<PointDouble3D>.rbrkj(PointFloat ptScreenLocationParam, DataCursor.DataCursor cursor, out PointFloat ptNearestPixelLocation, out float fMouseCursorToNearestPointDistanceInPixels)
        {
            // The pixel location starts as NaN, and the returned data point stays NaN unless a
            // candidate is found.
            ptNearestPixelLocation = new ElvaRo.WPF.Charting.PointFloat(float.NaN, float.NaN);
            fMouseCursorToNearestPointDistanceInPixels = 0;

            //in case of defferend available series is not visible on live chart
            int iPointIndex = -1;
            m_iNearestIndex = -1;
            // Hidden series and series with tracking disabled never report a nearest point.
            if(m_bEnableCursorTracking == false || m_bVisible == false)
            {
                return new PointDouble3D(double.NaN, double.NaN, double.NaN);
            }

            PointDouble3D xyzNearestData = new PointDouble3D(double.NaN, double.NaN, double.NaN);
            PolarSeriesPoint[] tempPolarPoints = m_aPoints;
            xyzNearestData = new PointDouble3D(double.NaN, double.NaN, double.NaN);

            bool bLabelPointMatch = false;
            float fMinTotalDistance = float.MaxValue;


            if(m_bPointsVisible)
            {
                // In snap mode with visible points, the view's nearest-point query decides the
                // result and the method returns immediately on success.
                if(m_Chart.m_viewPolar.m_dataCursor.m_bSnapToNearestDataPoint)
                {
                    if(SolveNearestDataPointByCoord(ptScreenLocationParam.X, ptScreenLocationParam.Y, out double newNearestRelativeX, out double newNearestRelativeY))
                    {
                        var scr = _axisPolar.ValueToCoordDouble(newNearestRelativeX, newNearestRelativeY, false);
                        ptNearestPixelLocation = new ElvaRo.WPF.Charting.PointFloat(scr.X, scr.Y);
                        xyzNearestData = new PointDouble3D(newNearestRelativeX, newNearestRelativeY, double.NaN);
                        return xyzNearestData;
                    }
                }
                else
                {
                    //check if mouse cursor is over point
                    //(user can see point very close to point itself)
                    int incrementAfterHighlight = 0;
                    if(m_mouseHighlight != ElvaRo.WPF.Charting.Highlight.None)
                    {
                        // With highlight enabled, the hit box grows by 2 pixels on each side to
                        // match the enlarged marker.
                        incrementAfterHighlight = 2;                        //i.e. make a tolerance
                    }

                    for(int i = 0; i < m_iPointCount; i++)
                    {
                        // m_PreCalculatedPF must come from an UpdateValue call made with the current
                        // point count, or this index can run past its end.
                        RenderingDefinitions.PointFloat p = m_PreCalculatedPF[i];
                        if(((int)p.X - ((m_pointStyle.m_dWidth / 2.0) + (m_pointStyle.m_dBorderWidth / 2.0) + incrementAfterHighlight)) < ptScreenLocationParam.X && ((int)p.X + ((m_pointStyle.m_dWidth / 2.0) + (m_pointStyle.m_dBorderWidth / 2.0) + incrementAfterHighlight)) > ptScreenLocationParam.X &&
                            ((int)p.Y - ((m_pointStyle.m_dHeight / 2.0) + (m_pointStyle.m_dBorderWidth / 2.0) + incrementAfterHighlight)) < ptScreenLocationParam.Y && ((int)p.Y + ((m_pointStyle.Height / 2.0) + (m_pointStyle.m_dBorderWidth / 2.0) + incrementAfterHighlight)) > ptScreenLocationParam.Y)
                        {
                            // A marker hit reports the mouse position itself, so the distance is
                            // zero. Later hits overwrite earlier ones, so the last overlapping
                            // point wins.
                            ptNearestPixelLocation = new ElvaRo.WPF.Charting.PointFloat(ptScreenLocationParam.X, ptScreenLocationParam.Y);
                            xyzNearestData = new PointDouble3D(tempPolarPoints[i].m_Angle, tempPolarPoints[i].m_Amplitude, double.NaN);
                            fMinTotalDistance = MathRoutines.DistanceOfPoints(ptScreenLocationParam, ptNearestPixelLocation);
                            bLabelPointMatch = true;
                            m_iNearestIndex = i;
                        }
                    }
                }
            }

            if(m_bLineVisible)
            {
                //check if mouse cursor is inside a valid point.
                //this is limited to screen resultion; no interpolation is available,
                //i.e. the closest index is found
                //Y value is what user has defined to axis

                if(m_Chart.m_viewPolar.m_dataCursor.m_bSnapToNearestDataPoint)
                {
                    // In snap mode, only vertex distances are compared. Each interior vertex is
                    // tested twice, once as p2 and once as p1.
                    for(int m = 0; m < m_iPointCount - 1; m++)
                    {
                        var p1 = m_PreCalculatedPF[m];
                        var p2 = m_PreCalculatedPF[m + 1];

                        float fDistance1 = MathRoutines.DistanceOfPoints(p1.ToChartType(), ptScreenLocationParam);
                        float fDistance2 = MathRoutines.DistanceOfPoints(p2.ToChartType(), ptScreenLocationParam);

                        if(fDistance1 <= fMinTotalDistance)
                        {
                            fMinTotalDistance = fDistance1;
                            ptNearestPixelLocation = p1.ToChartType();
                            iPointIndex = m; //new value to absIndex
                            m_iNearestIndex = m;
                        }

                        if(fDistance2 < fMinTotalDistance)
                        {
                            fMinTotalDistance = fDistance2;
                            ptNearestPixelLocation = p2.ToChartType();
                            iPointIndex = m + 1; //new value to absIndex
                            // m_iNearestIndex is the segment start m, while iPointIndex is the
                            // actual vertex m+1.
                            m_iNearestIndex = m;
                        }
                    }
                }
                else if(bLabelPointMatch == false)
                {
                    // Without snapping, the cursor projects onto the nearest segment. When no
                    // valid projection exists, it falls back to the segment's end points.
                    for(int i = 0; i < m_iPointCount - 1; i++)
                    {
                        var p1 = m_PreCalculatedPF[i];
                        var p2 = m_PreCalculatedPF[i + 1];

                        float fDistance = MathRoutines.PointDistanceFromLine(p1.ToChartType(), p2.ToChartType(), ptScreenLocationParam, out ElvaRo.WPF.Charting.PointFloat correctP, out _);

                        if(!float.IsNaN(fDistance) && fDistance < fMinTotalDistance)
                        {
                            if(fDistance < fMinTotalDistance)
                            {
                                fMinTotalDistance = fDistance;
                                ptNearestPixelLocation = new ElvaRo.WPF.Charting.PointFloat(correctP.X, correctP.Y);
                                m_iNearestIndex = i;
                            }
                        }
                        else
                        {
                            float fDistancep1ToMouseCursor = MathRoutines.DistanceOfPoints(p1.ToChartType(), ptScreenLocationParam);
                            float fDistancep2ToMouseCursor = MathRoutines.DistanceOfPoints(p2.ToChartType(), ptScreenLocationParam);

                            if(fDistancep1ToMouseCursor <= fMinTotalDistance)
                            {
                                fMinTotalDistance = fDistancep1ToMouseCursor;
                                ptNearestPixelLocation = p1.ToChartType();
                                iPointIndex = i;
                                m_iNearestIndex = i;
                            }

                            if(fDistancep2ToMouseCursor < fMinTotalDistance)
                            {
                                fMinTotalDistance = fDistancep2ToMouseCursor;
                                ptNearestPixelLocation = p2.ToChartType();
                                iPointIndex = i + 1;
                                m_iNearestIndex = i;
                            }
                        }
                    }
                }
            }




            // The nearest pixel is converted back to angle and amplitude. The Z component carries
            // the vertex index, or -1 after a segment projection.
            if(fMinTotalDistance < float.MaxValue)
            {
                var cdc = _axisPolar.CoordToValue(ptNearestPixelLocation, false);
                xyzNearestData = new PointDouble3D(cdc.Angle, cdc.Amplitude, iPointIndex);
            }

            return xyzNearestData;
        }


        // CUSTOM DEPENDENCY PROPERTIES
        // ==============
        public static readonly DependencyProperty AssignPolarAxisIndexProperty =
            DependencyProperty.Register(
                "AssignPolarAxisIndex",
                typeof(int),
                typeof(SeriesBasePolar),
                new PropertyMetadata(0, new PropertyChangedCallback(OnAssignPolarAxisIndexPropertyChanged)));

        public static readonly DependencyProperty CenterClippingProperty =
            DependencyProperty.Register(
                "CenterClipping",
                typeof(CenterClipping),
                typeof(SeriesBasePolar),
                new PropertyMetadata(ElvaRo.WPF.Charting.CenterClipping.Center,
                new PropertyChangedCallback(OnCenterClippingPropertyChanged)));

        public static readonly DependencyProperty PointsProperty =
            DependencyProperty.Register(
                "Points",
                typeof(PolarSeriesPoint[]),
                typeof(SeriesBasePolar),
                new PropertyMetadata(null,
                new PropertyChangedCallback(OnPointsPropertyChanged)));

        public static readonly DependencyProperty PointCountProperty =
            DependencyProperty.Register(
                "PointCount",
                typeof(int),
                typeof(SeriesBasePolar),
                new PropertyMetadata(0,
                new PropertyChangedCallback(UserInteractiveObject.OnPointCountPropertyChanged)));
        // ==============


        [Description("Gets or sets index of polar axis assigned to this series. Give -1 when you don't want to assign it yet to any axis. This is a dependency property.")]
        public int AssignPolarAxisIndex
        {
            get
            {
                return (int)GetValue(AssignPolarAxisIndexProperty);
            }
            set
            {
                SetValue(AssignPolarAxisIndexProperty, value);
            }
        }

        internal static void OnAssignPolarAxisIndexPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            SeriesBasePolar polarseries = ((SeriesBasePolar)d);

            // The field is updated first so that CheckAxes sees the new index even when no chart
            // is attached yet.
            polarseries.m_iAssignPolarAxisIndex = (int)e.NewValue;

            if(polarseries.m_Chart != null)
            {
                AxisPolar originalAxis = polarseries._axisPolar;

                if(polarseries.m_iAssignPolarAxisIndex == -1)
                {
                    polarseries._axisPolar = null;
                }
                else if(polarseries.m_iAssignPolarAxisIndex >= 0 && polarseries.m_iAssignPolarAxisIndex < polarseries.m_Chart.m_viewPolar.m_listAxesPolar.Count)
                {
                    polarseries._axisPolar = polarseries.m_Chart.m_viewPolar.m_listAxesPolar[polarseries.m_iAssignPolarAxisIndex];
                }
                else
                {
                    // An index that is out of range throws only when a chart is attached. Before
                    // that, the index is just stored.
                    throw new Exception("PolarSeries2D.AssignPolarAxisIndexProperty changed: this PolarSeries2D object does not have a valid AxisPolar index. Index assignment failed.");
                }

                if(polarseries._axisPolar != originalAxis)
                {
                    // A change notification fires only when the resolved axis reference actually
                    // changed.
                    polarseries.SetProperty(96u, null);
                }
            }
            return;
        }


        [Description("Defines how the series should be clipped at the center of the graph. This is a dependency property.")]
        public CenterClipping CenterClipping
        {
            get
            {
                return (CenterClipping)GetValue(CenterClippingProperty);
            }
            set
            {
                SetValue(CenterClippingProperty, value);
            }
        }

        private static void OnCenterClippingPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if((d as SeriesBasePolar).SetCenterClipping((CenterClipping)e.NewValue))
            {
                (d as SeriesBasePolar).SetProperty(0u, null);
            }
        }


        [Description("Gets or sets series points. This is a dependency property.")]
        public PolarSeriesPoint[] Points
        {
            get
            {
                return (PolarSeriesPoint[])GetValue(PointsProperty);
            }
            set
            {
                SetValue(PointsProperty, value);
            }
        }

        internal static void OnPointsPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            SeriesBasePolar series = (SeriesBasePolar)d;

            lock (series.m_lockDataPoints)
            {
                PolarSeriesPoint[] points = (PolarSeriesPoint[])e.NewValue;
                // Reassigning the current array, as AddPoints does, is ignored. This keeps spare
                // capacity from being counted as points.
                if (series.m_aPoints == points)
                {
                    return;
                }

                if (points != null)
                {
                    series.m_aPoints = points;
                }
                else
                {
                    // A null value is normalised to an empty array, so m_aPoints is never null
                    // after this setter runs.
                    series.m_aPoints = new PolarSeriesPoint[0];
                }
                // An externally set array is taken as fully valid, so the count equals its length.
                series.m_iPointCount = series.m_aPoints.Length;

                series.SetCurrentValue(PointCountProperty, series.m_iPointCount);
            }

            // The notification is raised outside the data lock.
            series.SetProperty(32u, null);
        }

        [Description("Gets point count stored in the Points array. This is a dependency property.")]
        public int PointCount
        {
            get
            {
                return (int)GetValue(PointCountProperty);
            }
        }

    }
}
