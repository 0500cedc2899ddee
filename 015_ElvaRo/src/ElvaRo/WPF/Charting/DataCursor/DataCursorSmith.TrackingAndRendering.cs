using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ElvaRo.Common;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Axes;
using ChartExtensions = ElvaRo.WPF.Charting.Extensions.Extensions;
using SeriesBaseSmith = ElvaRo.WPF.Charting.SeriesSmith.SeriesBaseSmith;
using PointLineSeriesSmith = ElvaRo.WPF.Charting.SeriesSmith.PointLineSeriesSmith;
using InternalEnums = ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.Charting.DataCursor
{
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using Alignment = ElvaRo.RenderingDefinitions.Alignment;
    using LinePattern = ElvaRo.RenderingDefinitions.LinePattern;
    using Direction = ElvaRo.RenderingDefinitions.Direction;
    using BorderType = ElvaRo.RenderingDefinitions.BorderType;
    /// <summary>
    /// Cursor for Smith charts. It finds the data point nearest the mouse among the series that
    /// have cursor tracking on. It shows that point's real and imaginary parts as rotated labels,
    /// draws guide circles and a pointer, and fills the result table.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ElvaRo.WPF.Charting.TypeConverters.GeneralTypeConverter))]
    [Description("DataCursor shows information about the closest data value to the mouse cursor.")]
    public class DataCursorSmith : DataCursor
    {
        [NonSerialized]
        internal DataCursorItemsSmith m_dataCursorItems;
        internal bool m_bShowSmithAxisIndicator;
        
        [NonSerialized]
        private DrawData m_ddSmithAxisIndicatorReal;
        [NonSerialized]
        private DrawData m_ddSmithAxisIndicatorImg;
        [NonSerialized]
        private DrawData m_ddSmithAxisLineReal;
        [NonSerialized]
        private DrawData m_ddSmithAxisLineImg;

        [NonSerialized]
        internal BatchTextDrawItem RealText;
        [NonSerialized]
        internal BatchTextDrawItem ImgText;
        [NonSerialized]
        private PointFloat pfImgTextLocation;
        [NonSerialized]
        private PointFloat pfRealTextLocation;
        [NonSerialized]
        private double Realcorrected;
        [NonSerialized]
        private double ImgCorrected;
        [NonSerialized]
        private SizeFloat RealTextSize;
        [NonSerialized]
        private SizeFloat ImgTextSize;
        [NonSerialized]
        private ColorRD TextColor;
        [NonSerialized]
        private ColorRD BackGroundColor;
        internal ConfigureSmith m_Configure;
        internal SharedFont GetFont()
        {
            // Family and size come from the shared label font, while bold and italic come from
            // m_labelFont, so both fonts must be set before labels are measured.
            return new SharedFont(m_labelFontRD.Family, m_labelFontRD.Size, m_labelFont.Bold, m_labelFont.Italic);
        }
        public DataCursorSmith() :this(null)
        {
        }
        public DataCursorSmith(IChartNode owner) : base(owner)
        {
            Construct();
        }

        private void Construct()
        {
            m_dataCursorItems = new DataCursorItemsSmith();
            m_bShowSmithAxisIndicator = true;
            m_Configure = new ConfigureSmith(this);
            // The result table starts hidden, so UpdateSeriesDataInResultTable adds nothing until
            // it is turned on.
            m_bShowResultTable = false;

            UpdateBindableProperties();
        }

        #region IChartNodeInt interface implementation

        internal override bool SetNewParent(IChartNodeInt ownerNode)
        {
            bool changed = base.SetNewParent(ownerNode);

            if (m_results != null)
            {
                changed |= m_results.SetNewParent(this);
            }
            if (m_Configure != null)
            {
                changed |= m_Configure.SetNewParent(this);
            }
            if (m_trackingPointStyle != null)
            {
                changed |= m_trackingPointStyle.SetNewParent(this);
            }
            
            return changed;
        }
        #endregion
        #region Updated properties
        private void UpdateBindableProperties()
        {
            ShowResultTable = m_bShowResultTable;
            SetCurrentValue(ShowSmithAxisIndicatorProperty, m_bShowColorIndicator);
            SetCurrentValue(ConfigureProperty, m_Configure);
            SetCurrentValue(TrackingPointStyleProperty, m_trackingPointStyle);
        }
        #endregion
        internal override void UpdateVisibility(bool disposing)
        {
            if (disposing)
            {
                if (m_dataCursorItems != null) m_dataCursorItems.Dispose();
                if (m_Configure != null) m_Configure.Dispose();
                m_Configure = null;
                m_dataCursorItems = null;
            }
        }
        internal override void FreeDrawData(Common.InternalEnums.FreeDrawDataReason reason)
        {

            base.FreeDrawData(reason);
            // These draw data objects are built by a specific rendering engine, so they are
            // dropped only when the engine changes. Other reasons keep them for reuse.
            if (reason == Common.InternalEnums.FreeDrawDataReason.EngineChanged)
            {
                m_ddSmithAxisIndicatorReal.NullSafeDispose();
                m_ddSmithAxisIndicatorImg.NullSafeDispose();
                m_ddSmithAxisLineImg.NullSafeDispose();
                m_ddSmithAxisLineReal.NullSafeDispose();

                m_ddSmithAxisIndicatorReal = null;
                m_ddSmithAxisIndicatorImg = null;
                m_ddSmithAxisLineImg = null;
                m_ddSmithAxisLineReal = null;
            }
        }
        internal void UpdateData(RenderingEngine.IRenderingEngine engine, PointFloat pointLocation)
        {
            // With nothing to show, all indicator draw data is released and nulled. Drawing with a
            // null DrawData is then left to the engine, and no stale circle or pointer stays on
            // screen.
            if (!m_bShowSmithAxisIndicator||m_dataCursorItems.ClosestItem==null||m_Configure==null)
            {
                m_ddSmithAxisIndicatorReal.NullSafeDispose();
                m_ddSmithAxisIndicatorImg.NullSafeDispose();
                m_ddSmithAxisLineImg.NullSafeDispose();
                m_ddSmithAxisLineReal.NullSafeDispose();

                m_ddSmithAxisIndicatorReal = null;
                m_ddSmithAxisIndicatorImg = null;
                m_ddSmithAxisLineImg = null;
                m_ddSmithAxisLineReal = null;
                return;
            }

            SeriesBaseSmith seriesTest = m_dataCursorItems.ClosestItem as SeriesBaseSmith;

            if ((m_dataCursorItems.ClosestItem as SeriesBaseSmith).ColorStyle == PolarColorStyle.PalettedByAmplitude)
            {
                Color Color;

                (m_dataCursorItems.ClosestItem as SeriesBaseSmith).ValueRangePalette.GetColorByValue(m_dataCursorItems.ClosestDataPoint.Y, out Color);
                BackGroundColor = Color;
            }
            else if ((m_dataCursorItems.ClosestItem as SeriesBaseSmith).ColorStyle == PolarColorStyle.LineStyle)
            {
                BackGroundColor = GetColorIndicatorColor(seriesTest);
            }
            else if ((m_dataCursorItems.ClosestItem as SeriesBaseSmith).ColorStyle == PolarColorStyle.PalettedByAngle)
            {
                Color Color;

                (m_dataCursorItems.ClosestItem as SeriesBaseSmith).ValueRangePalette.GetColorByValue(m_dataCursorItems.ClosestDataPoint.X, out Color);
                BackGroundColor = Color;
            }
            else if ((m_dataCursorItems.ClosestItem as SeriesBaseSmith).ColorStyle == PolarColorStyle.PalettedByValue)
            {
                Color Color;

                (m_dataCursorItems.ClosestItem as SeriesBaseSmith).ValueRangePalette.GetColorByValue(m_dataCursorItems.ClosestDataPoint.Z, out Color);
                BackGroundColor = Color;
            }
            AxisSmith axis = seriesTest.rbkqh;
            TextColor = seriesTest.m_title.m_color;

            // Grid radius in pixels. For a grid diameter of 400 the radius is 200.
            double maxDiameter = ((m_dataCursorItems.ClosestItem as SeriesBaseSmith).rbkqh.m_dGridDiameterMax) / 2;

            #region Real part. 
            double x, y;
            // A Z of -1 means X and Y already hold the real and imaginary values. Any other Z is
            // used as an index into the closest series' Points, so it must be a valid index for
            // that series.
            if (m_dataCursorItems.ClosestDataPoint.Z == -1)
            {
                x = m_dataCursorItems.ClosestDataPoint.X;
                y = m_dataCursorItems.ClosestDataPoint.Y;
            }
            else
            {
                x = (m_dataCursorItems.ClosestItem as PointLineSeriesSmith).Points[(int)m_dataCursorItems.ClosestDataPoint.Z].RealValue;
                y = (m_dataCursorItems.ClosestItem as PointLineSeriesSmith).Points[(int)m_dataCursorItems.ClosestDataPoint.Z].ImgValue;

            }

            string text;
            if (m_Chart.ViewSmith.m_Axis.ShowAbsoluteValues)
            {
                // The text "Ω" is appended literally by the custom format. For example 12.345
                // becomes "12.35Ω".
                text = x.ToString("0.00" + "Ω");
            }
            else
            {
                // With absolute values off, the value is normalised by the axis before it is
                // shown, matching the values written to the result table.
                double valueNorm = m_Chart.ViewSmith.m_Axis.AbsToNorm(x);
                text = valueNorm.ToString("0.00" + "Ω");
            }
            RectangleRD measuredSizeReal = m_Chart.rbjbe(text, GetFont());
            RealTextSize = measuredSizeReal.Size;

            // The real label sits where the real value lies on the horizontal axis (imaginary part
            // 0). If that position cannot be mapped, nothing further is updated for this point.
            pfRealTextLocation = axis.ValueToCoord(new PointSmith(x, 0, null), false).ToPointFloatRD();

            if (pfRealTextLocation.IsNaN) return;
            PointSmith zeroZeroValue = (m_dataCursorItems.ClosestItem as SeriesBaseSmith).rbkqh.CoordToValue((new PointFloat(axis.m_centerPoint.X, axis.m_centerPoint.Y)).ToChartType(), false);
            axis.m_bDiamAxisLineVisible = true;

            // The padding here is the same as for the imaginary label, so both label boxes get the
            // same margins around their text.
            RealTextSize.Width += 10f;//to have same sized rectangles around Real and Img axis value
            RealTextSize.Height += 4f;
            // The real label is turned to vertical, and the turn flips by 180 degrees when the
            // axis is reversed so the text still reads along the axis direction.
            Realcorrected = (axis.m_bReversed ? 270 : 90);
            RealText = new BatchTextDrawItem(this, null, text, pfRealTextLocation, GetFont(), m_Configure.m_bRealLabelUseSeriesColor ? TextColor : m_Configure.m_RealLabelForeground, Alignment.Center,
                Alignment.Center, Realcorrected, ref measuredSizeReal);



            // This is the right edge of the grid on the horizontal line through the center,
            // measured without any label alignment offset.
            PointFloat m_WithoutPAC = new PointFloat(axis.m_centerPoint.X + (float)axis.m_dGridDiameterMax / 2, axis.m_centerPoint.Y); //without preceding alignment correction
            PointFloat m_PointTest = axis.ValueToCoord(new PointSmith(x, zeroZeroValue.ImgValue_Internal, null), false).ToPointFloatRD();
            // r is the pixel distance from the real value's point to the right grid edge, which is
            // the diameter of the guide circle for that real value.
            double r = CalculateDistance(m_PointTest, m_WithoutPAC);


            PointFloat[] unUsedPoints = null;
            RectangleRD BloomingBoxUnused = new RectangleRD();
            PointSmith pstest = axis.CoordToValue((new PointFloat(m_PointTest.X, axis.m_centerPoint.X - (axis.m_centerPoint.X - m_PointTest.X))).ToChartType(), false);
            axis.ValueToCoord(pstest, false).ToPointFloatRD();
            // This is the midpoint between the real label position and the right grid edge, used
            // as the circle center. For example, with the label at X 600 and the edge at X 700,
            // the center is 600 - (600 - 700) / 2 = 650, and for r = 100 the radius r/2 = 50 spans
            // 600 to 700.
            double r2 = (this.pfRealTextLocation.X - ((this.pfRealTextLocation.X - m_WithoutPAC.X) / 2));
            PointFloat locationRe = new PointFloat((float)r2, axis.m_centerPoint.Y); 
            // Full circle from 0 to 2π. The point list and bounding box outputs are not read
            // afterwards.
            engine.MakeArcSectorDrawData(locationRe, 0, 2 * Math.PI, 0, 0, r/2, m_Configure.m_RealLineStyle.m_color, m_Configure.m_RealLineStyle.m_color, m_Configure.m_RealLineStyle.m_dWidth, false,
          (LinePattern)m_Configure.m_RealLineStyle.m_enumPattern, m_Configure.m_RealLineStyle.m_iPatternScale, ref unUsedPoints, ref BloomingBoxUnused, ref m_ddSmithAxisLineReal);
            #endregion

            #region Img part.
            // This finds the imaginary-axis value for a point far beyond the right grid edge: 400
            // px plus half the label width. ImgTextSize here still holds the size measured on the
            // previous update, and is zero on the first one.
            PointSmith imgTextPosPSmith = new PointSmith(axis.CoordToValue((new PointFloat( axis.m_centerPoint.X + (float)maxDiameter + 400 + (ImgTextSize.Width/2), axis.m_centerPoint.Y)).ToChartType(), false).ImgValue_Internal,  y, null);
            pfImgTextLocation = axis.ValueToCoord(imgTextPosPSmith, false).ToPointFloatRD();
            PointFloat pfImg = axis.ValueToCoord(imgTextPosPSmith, false).ToPointFloatRD();


            string text2;
            if (m_Chart.ViewSmith.m_Axis.ShowAbsoluteValues)
            {
                // "j" and "Ω" are literal characters in the format. For example -3.2 becomes
                // "-j3.20Ω", with the sign placed before the j.
                text2 = y.ToString("j0.00" + "Ω");
            }
            else
            {
                double valueNorm2 = m_Chart.ViewSmith.m_Axis.AbsToNorm(y);
                text2 = valueNorm2.ToString("j0.00" + "Ω");
            }
            RectangleRD measuredSizeImg = m_Chart.rbjbe(text2, GetFont());
            ImgTextSize = measuredSizeImg.Size;
            imgTextPosPSmith.Normalize_Internal(m_Chart.ViewSmith.m_Axis.m_dRefValue);
            // This is the label's angle around the grid center in degrees. Y is negated because
            // screen Y grows downward, so an angle of 90 points up.
            ImgCorrected = ChartExtensions.RadToDeg(Math.Atan2(((float)(-1.0f) * (pfImgTextLocation.Y - axis.m_centerPoint.Y)), (pfImgTextLocation.X - axis.m_centerPoint.X)));
            // The label is pushed further out along that angle by 40 px plus half its width. For
            // example, a 60 px wide text moves 70 px outward from the grid point.
            double calulcatedDistance = 40 + (float)(measuredSizeImg.Size.Width / 2);
            pfImgTextLocation.X += (float)(calulcatedDistance * Math.Cos(ChartExtensions.DegToRad(ImgCorrected)));
            pfImgTextLocation.Y -= (float)(calulcatedDistance * Math.Sin(ChartExtensions.DegToRad(ImgCorrected)));
            // Angles from 90 to 180 and from -180 to -90 are turned by 180 degrees so the text
            // never reads upside down. For example, 135 is drawn at -45.
            ImgText = new BatchTextDrawItem(this, null, text2, pfImgTextLocation, GetFont(),
                m_Configure.m_bImgLabelUseSeriesColor ? TextColor : m_Configure.m_ImgLabelForeground, Alignment.Center, Alignment.Center, ImgCorrected <= 180 && ImgCorrected >= 90 || ImgCorrected >= -180 && ImgCorrected <= -90 ? (ImgCorrected -180) : ImgCorrected, ref measuredSizeImg);
            // The box grows only after the text item is built, so the text keeps its measured size
            // and only the box gets the padding.
            ImgTextSize.Width += 10f;
            ImgTextSize.Height += 4f;

            // The pointer base is taken from a box 4 px larger than the label box, so the triangle
            // starts just outside the drawn border.
            SizeFloat secondmeasuredSize = ImgTextSize;
            secondmeasuredSize.Width += 4;
            secondmeasuredSize.Height += 4;
            // Corners come back in the order top-left, top-right, bottom-right, bottom-left before
            // rotation. Corners 0 and 3 form the box side facing the grid, and the third triangle
            // point is the unshifted grid position, so the triangle points from the label to the
            // axis.
            SharpDX.Vector2[] calculatedPointsWorksGoodForImg = rotateRectangleAndGetCorners(secondmeasuredSize, ImgCorrected, pfImgTextLocation);

            engine.MakeTriangleDrawData(ref m_ddSmithAxisIndicatorImg, new PointFloat[] { new PointFloat() { X = calculatedPointsWorksGoodForImg[0].X, Y = calculatedPointsWorksGoodForImg[0].Y},
                new PointFloat(){ X = calculatedPointsWorksGoodForImg[3].X,Y = calculatedPointsWorksGoodForImg[3].Y},
                new PointFloat(){X = pfImg.X, Y = pfImg.Y}},
                m_Configure.m_ImgLabelBorderColor, true);

            // Same circle as the real one, but with the imaginary line style.
            engine.MakeArcSectorDrawData(locationRe, 0, 2 * Math.PI, 0, 0, r / 2, m_Configure.m_ImgLineStyle.m_color, m_Configure.m_ImgLineStyle.m_color, m_Configure.m_ImgLineStyle.m_dWidth, false,
            (LinePattern)m_Configure.m_ImgLineStyle.m_enumPattern, m_Configure.m_ImgLineStyle.m_iPatternScale, ref unUsedPoints, ref BloomingBoxUnused, ref m_ddSmithAxisLineImg);

            #endregion
            #region AxisLineImg
            RectangleRD rectangleRD = m_Chart.m_viewSmith.graphArea;
            BatchTextDrawItem batchTextDrawItem = null;
            double rotationAngle = 0;

            // The out parameter replaces m_ddSmithAxisLineImg built above, so the imaginary line
            // drawn in Render is the grid arc for the normalised imaginary value. The text item,
            // angle and point outputs are not used.
            m_ddSmithAxisLineImg.NullSafeDispose();
            axis.MakeGridDrawDataint(imgTextPosPSmith.ImgValue_Internal, AxisSmith.AxisDirection.Img, m_Configure.m_ImgLineStyle, new SharedFont("comic saints", 12), (ColorRD)Color.FromArgb(255, 255, 255, 255), rectangleRD, maxDiameter, out m_ddSmithAxisLineImg, out batchTextDrawItem, ref rotationAngle, out PointFloat pftest);
            #endregion

        }
        internal override PointFloat FindTrackedPoint(RenderingEngine.IRenderingEngine engine, PointFloat location, bool snapToNearestDataPoint)
        {
            
            if (m_dataCursorItems == null)
            {
                m_dataCursorItems = new DataCursorItemsSmith();
            }

            // Only series with cursor tracking enabled take part in the nearest-point search.
            IList<IDataCursor<PointDouble3D>> list = new List<IDataCursor<PointDouble3D>>();

            PointLineSeriesSmithList collection = m_Chart.ViewSmith.PointLineSeries;
            // The table is cleared on every update so it only ever lists the series at the current
            // nearest point.
            m_results.ClearResults();
            for ( int i = 0; i < collection.Count; i++)
            {
                IDataCursor<PointDouble3D> iseries = collection[i];
                if (iseries != null && collection[i].m_bEnableCursorTracking == true)
                {
                    list.Add(iseries);

                }
            }

            // Starting from MaxValue means the first series with a non-NaN nearest point is always
            // taken.
            float NearestDistance = float.MaxValue;
            PointFloat NearestPoint = new PointFloat(float.NaN, float.NaN);
            m_dataCursorItems.ClosestItem = null;
            PointDouble3D NearestDataPoint = new PointDouble3D(double.NaN, double.NaN, double.NaN);
            List<IDataCursor<PointDouble3D>> nearbyPointsList = new List<IDataCursor<PointDouble3D>>();
            nearbyPointsList.Clear();

            foreach (IDataCursor<PointDouble3D> iseries in list)
            {
                #region testing the closest data point
                PointDouble3D CurrentDataPoint = iseries.rbrkj(location.ToChartType(), this, out ElvaRo.WPF.Charting.PointFloat CurrentPointOut, out float Distance);//Keeps the values for the closest items to the mouse
                PointFloat CurrentPoint = CurrentPointOut.ToRenderingType();
                if (!CurrentPoint.IsNaN)
                {
                    float colorIndex = float.NaN;
                    // The distance returned by the series is replaced by a relative distance, so
                    // all series are compared on the same measure.
                    Distance = MathRoutines.RelativeDistanceOfPoints(CurrentPoint, location);
                    if (Distance <= NearestDistance)
                    {
                        // On a tie in distance, the series is added to the nearby list only when
                        // it lands on the same data values. The last such series becomes
                        // ClosestItem.
                        if (Distance == NearestDistance)
                        {
                            #region When distance is the same

                            if ((CurrentDataPoint.X == NearestDataPoint.X) && (CurrentDataPoint.Y == NearestDataPoint.Y))
                            {
                                nearbyPointsList.Add(iseries);

                                NearestDistance = Distance;
                                NearestPoint = CurrentPoint;
                                m_dataCursorItems.ClosestDataPoint.X = CurrentDataPoint.X;
                                m_dataCursorItems.ClosestDataPoint.Y = CurrentDataPoint.Y;
                                if (!Single.IsNaN(colorIndex))
                                {
                                    m_dataCursorItems.ClosestDataPoint.Z = colorIndex;
                                }
                                else
                                {
                                    m_dataCursorItems.ClosestDataPoint.Z = -1;
                                }
                                m_dataCursorItems.ClosestDataPoint.Tag = CurrentDataPoint.Tag;
                                m_dataCursorItems.ClosestItem = iseries as PointLineSeriesSmith;
                            }
                            else
                            {
                                #region compatibility for the isines and cosinus values errors
                                // Values computed through trigonometry can differ slightly for the
                                // same point. Here both differences must be under 1e-6 (log10
                                // below -6) to count as the same point. A difference of zero gives
                                // negative infinity and also passes.
                                double diffX = CurrentDataPoint.X - NearestDataPoint.X;
                                double diffY = CurrentDataPoint.Y - NearestDataPoint.Y;
                                if (diffX < 0) diffX *= -1;
                                if (diffY < 0) diffY *= -1;
                                double logXdiff = Math.Log10(diffX);
                                double logYdiff = Math.Log10(diffY);
                                if ((logXdiff < -6) && (logYdiff < -6))
                                {
                                    nearbyPointsList.Add(iseries);

                                    NearestDistance = Distance;
                                    NearestPoint = CurrentPoint;
                                    m_dataCursorItems.ClosestDataPoint.X = CurrentDataPoint.X;
                                    m_dataCursorItems.ClosestDataPoint.Y = CurrentDataPoint.Y;
                                    if (!Single.IsNaN(colorIndex))
                                    {
                                        m_dataCursorItems.ClosestDataPoint.Z = colorIndex;
                                    }
                                    else
                                    {
                                        m_dataCursorItems.ClosestDataPoint.Z = -1;
                                    }
                                    m_dataCursorItems.ClosestDataPoint.Tag = CurrentDataPoint.Tag;
                                    m_dataCursorItems.ClosestItem = iseries as PointLineSeriesSmith;
                                }
                                #endregion
                            }
                            #endregion
                        }
                        else
                        {
                            // A strictly closer point starts a new nearby list, so only series at
                            // the nearest distance remain in it.
                            nearbyPointsList.Clear();
                            NearestPoint = CurrentPoint;
                            NearestDistance = Distance;
                            NearestDataPoint = CurrentDataPoint;//closest dataPoint
                            nearbyPointsList.Add(iseries);
                            m_dataCursorItems.ClosestDataPoint.X = NearestDataPoint.X;
                            m_dataCursorItems.ClosestDataPoint.Y = NearestDataPoint.Y;
                            if (!Single.IsNaN(colorIndex))
                            {
                                m_dataCursorItems.ClosestDataPoint.Z = colorIndex;
                            }
                            else
                            {
                                m_dataCursorItems.ClosestDataPoint.Z = -1;
                            }
                            m_dataCursorItems.ClosestDataPoint.Tag = CurrentDataPoint.Tag;
                            m_dataCursorItems.ClosestItem = iseries as PointLineSeriesSmith;
                        }
                    }
                }
                #endregion
            }
            // Every series sharing the nearest point gets its values written to the result table.
            foreach (var sData in nearbyPointsList)
            {
                if (sData as PointLineSeriesSmith != null)
                    UpdateSeriesDataInResultTable((PointLineSeriesSmith)sData);
            }


            #region tracking point
            // A NaN X means no tracked series gave a point, so the tracking point and table
            // drawing are skipped.
            if (!Single.IsNaN(NearestPoint.X))
            {
                if (m_bShowTrackingPoint)
                {
                    PrepareTrackingPoint(engine, NearestPoint);//Trackingpoint
                }
                PrepareResultTable(engine, NearestPoint);
            }
            #endregion
            // This is called even when nothing was found. UpdateData then sees a null ClosestItem
            // and releases the indicator draw data.
            UpdateData(engine, NearestPoint);

            // Callers get NaN coordinates when no point was found.
            return NearestPoint;
        }
        private void UpdateSeriesDataInResultTable( PointLineSeriesSmith seriesBasePolar)
        {
            // The values written are those of the shared nearest point, so every series in the
            // nearby list shows the same numbers.
            if (seriesBasePolar != null && m_bShowResultTable == true)
            {
                List<string> resultList = new List<string>();
                PointLineSeriesSmith line = seriesBasePolar;
                String m_strSeriesName = line.Title.Text;
                if (line.PointsVisible || line.LineVisible)
                {
                    resultList.Clear();
                    if (m_Chart.ViewSmith.m_Axis.ShowAbsoluteValues)
                    {
                        resultList.Add(m_dataCursorItems.ClosestDataPoint.X.ToString());
                        m_results.SetResult(seriesBasePolar, m_strSeriesName, "RealValue", resultList);
                        resultList.Clear();
                        resultList.Add(m_dataCursorItems.ClosestDataPoint.Y.ToString());
                        m_results.SetResult(seriesBasePolar, m_strSeriesName, "ImgaginaryValue", resultList);
                    }
                    else
                    {
                        resultList.Add(m_Chart.ViewSmith.m_Axis.AbsToNorm(m_dataCursorItems.ClosestDataPoint.X).ToString());
                        m_results.SetResult(seriesBasePolar, m_strSeriesName, "RealValue", resultList);
                        resultList.Clear();
                        resultList.Add(m_Chart.ViewSmith.m_Axis.AbsToNorm(m_dataCursorItems.ClosestDataPoint.Y).ToString());
                        m_results.SetResult(seriesBasePolar, m_strSeriesName, "ImgaginaryValue", resultList);
                    }
                }
            }
        }
        internal double CalculateDistance(PointFloat pf1, PointFloat pf2)
        {
            double diffX = Math.Abs(pf1.X - pf2.X);
            double diffY = Math.Abs(pf1.Y - pf2.Y);
            return Math.Sqrt(((diffX) * (diffX)) + ((diffY) * (diffY)));
        }

        internal SharpDX.Vector2[] rotateRectangleAndGetCorners(SizeFloat size, double angle, PointFloat location)
        {
            var w = size.Width;
            var h = size.Height;
            // The angle is negated because the label angles are counted counterclockwise with Y
            // up, while the matrix rotates in screen coordinates where Y grows downward.
            float radian = -(float)(((Math.PI / 180.0) * angle));
            var origin = new SharpDX.Vector2(location.X, location.Y);
            SharpDX.Vector2[] p =

            new SharpDX.Vector2[4];
            // Corners are built around the origin so that rotation turns the box about its center
            // before it is moved to location.
            p[0].X = -0.5f * w; p[0].Y = -0.5f * h;
            p[1].X = 0.5f * w; p[1].Y = -0.5f * h;
            p[2].X = 0.5f * w; p[2].Y = 0.5f * h;
            p[3].X = -0.5f * w; p[3].Y = 0.5f * h;
            SharpDX.Matrix rotationNtranslation = SharpDX.Matrix.RotationZ(radian) * SharpDX.Matrix.Translation(origin.X, origin.Y, 0);
                SharpDX.Vector2.TransformCoordinate(p, ref rotationNtranslation, p);
            return p;
        }
        internal override ColorRD GetSeriesTitleColor(ChartNode series)
        {
            return (series as PointLineSeriesSmith).m_title.m_color;

        }
        internal override ColorRD GetColorIndicatorColor(ChartNode series)
        {
            ColorRD newColor = (series as PointLineSeriesSmith).m_lineStyle.m_color;
            // The line color is blended halfway (50) toward the chart background and then given
            // alpha 200, so the label box is a lighter, partly transparent form of the series
            // color.
            newColor = newColor.CalculateGradient(m_Chart.m_fillBackground.m_color, 50);
            newColor = ColorRD.FromArgb(200, newColor);
            return newColor;
        }
        internal override void Render(IRenderingEngine engine)
        {
            base.Render(engine);


            // Labels and circles are drawn only while a closest item exists. The positions and
            // texts used here are the ones stored by the last UpdateData.
            if (m_bShowSmithAxisIndicator && m_dataCursorItems.ClosestItem != null && m_Configure != null)
            {
                ColorRD realStrokeColor = new ColorRD();
                ColorRD imgStrokeColor = new ColorRD();
                // With series color on, the box fill is the color chosen in UpdateData from the
                // series color style. Otherwise the configured background is used.
                if (m_Configure.m_bRealLabelUseSeriesColor)
                {
                    realStrokeColor = BackGroundColor;
                }
                else
                {
                    realStrokeColor = m_Configure.m_RealLabelBackground;
                }
                if (m_Configure.m_bImgLabelUseSeriesColor)
                {
                    imgStrokeColor = BackGroundColor;
                }
                else
                {
                    imgStrokeColor = m_Configure.m_ImgLabelBackground;
                }
                

                if (this.ShowHaircrossLines)
                {
                    if (m_Configure.m_bImgLineVisible)
                        engine.DrawWithDrawData(m_ddSmithAxisLineImg);
                    if (m_Configure.m_bRealLineVisible)
                        engine.DrawWithDrawData(m_ddSmithAxisLineReal);
                }
                
                if (this.ShowLabels)
                {
                    if (m_Configure.m_bRealLabelVisible)
                    {
                        engine.DrawRotatedRectBordered(new PointFloat() { X = 0.5f, Y = 0.5f }, pfRealTextLocation, RealTextSize, realStrokeColor, realStrokeColor, Direction.Horizontal, Realcorrected, BorderType.Outer, 2, m_Configure.m_RealLabelBorderColor, m_Configure.m_RealLabelBorderColor);
                        engine.DrawRotatedString(RealText);
                    }
                    if (m_Configure.m_bImgLabelVisible)
                    {
                        engine.DrawRotatedRectBordered(new PointFloat() { X = 0.5f, Y = 0.5f }, pfImgTextLocation, ImgTextSize, imgStrokeColor, imgStrokeColor, Direction.Horizontal, ImgCorrected, BorderType.Outer, 2, m_Configure.m_ImgLabelBorderColor, m_Configure.m_ImgLabelBorderColor);
                        engine.DrawRotatedString(ImgText);
                        engine.DrawWithDrawData(m_ddSmithAxisIndicatorImg);
                    }
                }
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_ddSmithAxisIndicatorReal != null)
                    m_ddSmithAxisIndicatorReal.Dispose();
                if (m_ddSmithAxisIndicatorImg != null)
                    m_ddSmithAxisIndicatorImg.Dispose();
                if (m_ddSmithAxisLineImg != null)
                    m_ddSmithAxisLineImg.Dispose();
                if (m_ddSmithAxisLineReal != null)
                    m_ddSmithAxisLineReal.Dispose();
            }
            // The fields are nulled even when not disposing, so no later call reaches the same
            // draw data again.
            m_ddSmithAxisIndicatorReal = null;
            m_ddSmithAxisIndicatorImg = null;
            m_ddSmithAxisLineImg = null;
            m_ddSmithAxisLineReal = null;
            base.Dispose(disposing);
        }

        #region interface IChartNode
        public override string ToString()
        {
            return "";
        }
        #endregion
        public PointDouble3D GetImgAndReal()
        {
            // This returns a new value holding the nearest point's X, Y, Z and Tag. With nothing
            // found yet, these are the values left from the last search.
            return new PointDouble3D(m_dataCursorItems.ClosestDataPoint.X, m_dataCursorItems.ClosestDataPoint.Y, m_dataCursorItems.ClosestDataPoint.Z, m_dataCursorItems.ClosestDataPoint.Tag);
        }
        #region properties

        [Description("ShowPolarAxisIndicator. This is a dependency property.")]
        public bool ShowSmithAxisIndicator
        {
            get { return (bool)GetValue(ShowSmithAxisIndicatorProperty); }
            set { SetValue(ShowSmithAxisIndicatorProperty, value); }
        }
        public static readonly DependencyProperty ShowSmithAxisIndicatorProperty = ChartNode.RegisterDependencyProperty
                                                            <bool, DataCursorSmith>("ShowSmithAxisIndicator", false,
                                                            new PropertyChangedCallback(ShowSmithAxisIndicatorChanged),
                                                                 null);
        internal static void ShowSmithAxisIndicatorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (DataCursorSmith)d;
            if (ChartNode.SetTargetValueIfDifferentFrom(ref box.m_bShowSmithAxisIndicator, (bool)e.NewValue))
                box.SetProperty(0);
        }
        [Description("Configuration. This is a dependency property.")]
        public ConfigureSmith Configuration
        {
            get { return (ConfigureSmith)GetValue(ConfigureProperty); }
            set { SetValue(ConfigureProperty, value); }
        }
        public static readonly DependencyProperty ConfigureProperty = ChartNode.RegisterDependencyProperty
                                                                          <ConfigureSmith, DataCursorSmith>(
                                                                          "Configuration", null,
                                                                          new PropertyChangedCallback(ConfigureChanged));

        internal static void ConfigureChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (DataCursorSmith)d;
            // Objects are compared by reference, so setting the same configuration object again
            // does not invalidate the chart.
            if (e.NewValue != e.OldValue)
            {
                box.m_Configure = (ConfigureSmith)e.NewValue;
                box.SetProperty(0);
            }
        }

        #region TrackingPointStyle

        /// <summary>
        /// Gets and sets tracking point style for DataCursor.
        /// This is a bindable/dependency property.
        /// </summary>
        [Description("Gets and sets tracking point style. This is a dependency property.")]
        public PointShapeStyle TrackingPointStyle
        {
            get { return (PointShapeStyle)GetValue(TrackingPointStyleProperty); }
            set { SetValue(TrackingPointStyleProperty, value); }
        }

        /// <summary>
        /// Gets and sets tracking point style for DataCursor.
        /// This is a bindable/dependency property.
        /// </summary>
        public static readonly DependencyProperty TrackingPointStyleProperty =
            ChartNode.RegisterDependencyProperty<PointShapeStyle, DataCursorSmith>(
            "TrackingPointStyle", null, new PropertyChangedCallback(TrackingPointStyleChanged));

        #endregion
        #endregion
    }
}
