/*
 * Tracks the data point nearest the mouse on a Smith chart and draws a labelled indicator for its
 * real and imaginary parts. TrackPosition gathers the point-line series that have cursor tracking
 * enabled and picks the nearest point. It stores that point and its series in m_dataCursorItems,
 * adds result rows, and prepares the tracking point and the table. It then calls
 * DrawAxisIndicator, which turns the stored point into label texts, positions, angles, colours and
 * draw data kept in fields. Render reads those fields and draws only what the Configure flags
 * allow, so it shows whatever the last TrackPosition call prepared.
 */
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using System;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Views.ViewSmith;
using ElvaRo.WPF.ChartingMVVM.SeriesSmith;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Extensions;
using System.Collections.Generic;
using SharpDX;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.ChartingMVVM.DataCursor
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
    using Alignment = ElvaRo.RenderingDefinitions.Alignment;
    using LinePattern = ElvaRo.RenderingDefinitions.LinePattern;
    using LineAntialias = ElvaRo.RenderingDefinitions.LineAntialias;
    using LineJointMitering = ElvaRo.RenderingDefinitions.LineJointMitering;
    using Direction = ElvaRo.RenderingDefinitions.Direction;
    using BorderType = ElvaRo.RenderingDefinitions.BorderType;
    using Color = System.Windows.Media.Color;
    using Matrix = SharpDX.Matrix;

	/// <summary>
	/// Represents DataCursor tool which shows information about datapoint closest to mouse cursor.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[DescriptionAttribute("DataCursor shows information about the closest data value to the mouse cursor.")]//"DataCursor shows information about the closest data value to the mouse cursor."
	public class DataCursorSmith : DataCursor
	{
		// The draw data and indicator state the methods below use.
		[NonSerialized]
		internal DataCursorItemsSmith m_dataCursorItems;
		/// <summary>
		/// Mirrors the ShowSmithAxisIndicator dependency property through its changed callback.
		/// When it is false, DrawAxisIndicator releases the indicator draw data and Render skips
		/// the indicator.
		/// </summary>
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
		/// <summary>
		/// Holds the line styles, label colours and visibility flags for the indicator. After
		/// UpdateTrackingState(true) it is null until the Configure property is set again, and
		/// until then both DrawAxisIndicator and Render skip the indicator.
		/// </summary>
		internal ConfigureSmith m_Configure;

		#region ctor
		// The label font the methods below measure and draw with.
		internal SharedFont GetFont()
		{
			// Creates a new SharedFont on every call from the engine font's family and size and
			// the label font's bold and italic flags, so measuring and drawing use the same
			// settings.
			return new SharedFont(m_labelEngineFont.Family, m_labelEngineFont.Size, m_labelFont.Bold, m_labelFont.Italic);
		}
		#endregion

		/// <summary>
		/// Description for DataCursor.
		/// </summary>
		public DataCursorSmith() : this(null) { }

		/// <summary>
		/// Description for DataCursor.
		/// </summary>
		/// <param name="owner">owner object</param>
		public DataCursorSmith(IChartNode owner) : base(owner)
		{
			// Runs after the base constructor, so the owner is already in place when the
			// Smith-specific fields and dependency values are set up.
			Init();
		}
		void Init()
		{
            // Holds the closest data point and the series it belongs to; TrackPosition writes it
            // and DrawAxisIndicator, Render and GetImgAndReal read it.
            m_dataCursorItems = new DataCursorItemsSmith();
            m_bShowSmithAxisIndicator = true;
            // The configuration node gets this cursor as its owner.
            m_Configure = new ConfigureSmith(this);
            m_bShowResultTable = false;

            // Must come after the fields above are set, because it copies field values into the
            // dependency properties.
            InitDependencyValues();
        }

		

		#region change flags
		/// <summary>
		/// ORs the change results of the base and of each non-null sub-node (results, Configure,
		/// tracking point style), so it returns true if any owner was reassigned.
		/// </summary>
		internal override bool SetSubNodeOwners(IChartNodeInt owner)
		{
			var hasChanged = base.SetSubNodeOwners(owner);
			
			
			if(m_results!=null)
			{
				hasChanged |= m_results.SetSubNodeOwners(this);
			}
			if(m_Configure!=null)
			{
				hasChanged |= m_Configure.SetSubNodeOwners(this);
			}

			if(this.m_trackingPointStyle!=null)
			{
				hasChanged |= this.m_trackingPointStyle.SetSubNodeOwners(this);
			}


			return hasChanged;
		}


		/// <summary>
		/// SetCurrentValue changes the effective value of a WPF dependency property without
		/// replacing a binding or style set on it, and it can raise the changed callbacks defined
		/// below.
		/// </summary>
		void InitDependencyValues()
		{
			SetCurrentValue(ShowSmithAxisIndicatorProperty, this.m_bShowColorIndicator);
			SetCurrentValue(DataCursor.ShowResultTableProperty, this.m_bShowResultTable);
			SetCurrentValue(ConfigureProperty, this.m_Configure);
			SetCurrentValue(TrackingPointStyleProperty, this.m_trackingPointStyle);
		}
		#endregion

		#region dispose

		/// <summary>
		/// With disposing true, disposes and nulls the cursor items and Configure; with false it
		/// does nothing. TrackPosition later recreates the items, but Configure stays null until it
		/// is assigned again.
		/// </summary>
		internal override void UpdateTrackingState(bool disposing)
		{
            if (disposing)
            {
                if (m_dataCursorItems != null) m_dataCursorItems.Dispose();
                if (m_Configure != null) m_Configure.Dispose();
                m_Configure = null;
                m_dataCursorItems = null;
            }
        }
		#endregion

		#region FreeDrawData
		/// <summary>
		/// The base data is freed first. Only an EngineChanged reason drops the four Smith draw
		/// data objects, so the next DrawAxisIndicator call builds them again with the current
		/// engine; other reasons keep them.
		/// </summary>
		internal override void FreeDrawData(FreeDrawDataReason eFreeType)
		{

            base.FreeDrawData(eFreeType);
            if (eFreeType == FreeDrawDataReason.EngineChanged)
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
		#endregion

		/// <summary>
		/// Turns the closest data point stored by TrackPosition into everything Render needs:
		/// colours, label texts and sizes, label centres and angles, and draw data for the real
		/// circle, the imaginary line and the pointer triangle.
		/// </summary>
		internal void DrawAxisIndicator(IRenderingEngine renderingEngine, PointFloat mouseLocation)
		{
            // With nothing to show, all indicator draw data is released and nulled. Drawing with a
            // null DrawData is then left to the renderingEngine, and no stale circle or pointer stays on
            // screen.
            if (!m_bShowSmithAxisIndicator||m_dataCursorItems.m_refAttachedSeries==null||m_Configure==null)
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

            SeriesBaseSmith seriesTest = m_dataCursorItems.m_refAttachedSeries as SeriesBaseSmith;

            // The background colour depends on the series ColorStyle. PalettedByAmplitude looks up
            // the palette with Y, PalettedByAngle with X and PalettedByValue with Z; LineStyle
            // uses the series line colour. Any other style keeps the BackGroundColor from the
            // previous call.
            if ((m_dataCursorItems.m_refAttachedSeries as SeriesBaseSmith).ColorStyle == PolarColorStyle.PalettedByAmplitude)
            {
                Color Color;

                (m_dataCursorItems.m_refAttachedSeries as SeriesBaseSmith).ValueRangePalette.GetColorByValue(m_dataCursorItems.ClosestDataPoint.Y, out Color);
                BackGroundColor = Color;
            }
            else if ((m_dataCursorItems.m_refAttachedSeries as SeriesBaseSmith).ColorStyle == PolarColorStyle.LineStyle)
            {
                BackGroundColor = GetIndicatorColor(seriesTest);
            }
            else if ((m_dataCursorItems.m_refAttachedSeries as SeriesBaseSmith).ColorStyle == PolarColorStyle.PalettedByAngle)
            {
                Color Color;

                (m_dataCursorItems.m_refAttachedSeries as SeriesBaseSmith).ValueRangePalette.GetColorByValue(m_dataCursorItems.ClosestDataPoint.X, out Color);
                BackGroundColor = Color;
            }
            else if ((m_dataCursorItems.m_refAttachedSeries as SeriesBaseSmith).ColorStyle == PolarColorStyle.PalettedByValue)
            {
                Color Color;

                (m_dataCursorItems.m_refAttachedSeries as SeriesBaseSmith).ValueRangePalette.GetColorByValue(m_dataCursorItems.ClosestDataPoint.Z, out Color);
                BackGroundColor = Color;
            }
            AxisSmith axis = seriesTest.m_axisSmith;
            TextColor = seriesTest.m_title.m_color;

            // Half the maximum grid diameter, that is the grid radius despite the name; for
            // example, a diameter of 600 gives 300.
            double maxDiameter = ((m_dataCursorItems.m_refAttachedSeries as SeriesBaseSmith).m_axisSmith.m_dGridDiameterMax) / 2;

            #region Real part. 
            double x, y;
            // A Z of -1 means X and Y already hold the real and imaginary values. Any other Z is
            // used as an index into the attached PointLineSeriesSmith's Points. TrackPosition in
            // this class always writes -1 to Z.
            if (m_dataCursorItems.ClosestDataPoint.Z == -1)
            {
                x = m_dataCursorItems.ClosestDataPoint.X;
                y = m_dataCursorItems.ClosestDataPoint.Y;
            }
            else
            {
                x = (m_dataCursorItems.m_refAttachedSeries as PointLineSeriesSmith).Points[(int)m_dataCursorItems.ClosestDataPoint.Z].RealValue;
                y = (m_dataCursorItems.m_refAttachedSeries as PointLineSeriesSmith).Points[(int)m_dataCursorItems.ClosestDataPoint.Z].ImgValue;

            }

            string text;
            // Absolute values are shown as they are; otherwise the axis converts them with
            // AbsToNorm. In the custom format string the Ω is literal text, so 25.456 becomes
            // "25.46Ω".
            if (m_chart.ViewSmith.m_Axis.ShowAbsoluteValues)
            {
                text = x.ToString("0.00" + "Ω");
            }
            else
            {
                double valueNorm = m_chart.ViewSmith.m_Axis.AbsToNorm(x);
                text = valueNorm.ToString("0.00" + "Ω");
            }
            // The Size of the measured rectangle is kept for the label box; the rectangle itself
            // is passed by ref to the text item below.
            RectangleRD measuredSizeReal = m_chart.amxcp(text, GetFont());
            RealTextSize = measuredSizeReal.Size;

            // The real label sits at the screen point of the value with real part x and imaginary
            // part 0.
            pfRealTextLocation = axis.ValueToCoord(new PointSmith(x, 0, null), false).RDConv();

            // If that point is NaN the method stops here, and RealText, the label sizes and all
            // draw data keep what the previous call built.
            if (pfRealTextLocation.IsNaN) return;
            // The value under the chart centre pixel; its imaginary part places the helper point
            // below on the same imaginary level as the centre.
            PointSmith zeroZeroValue = (m_dataCursorItems.m_refAttachedSeries as SeriesBaseSmith).m_axisSmith.CoordToValue((new PointFloat(axis.m_pointCenter.X, axis.m_pointCenter.Y)).ToChartType(), false);
            // Sets a flag on the shared axis object, so the axis itself is affected, not just this
            // cursor.
            axis.m_bDiamAxisLineVisible = true;

            RealTextSize.Width += 10f;//to have same sized rectangles around Real and Img axis value
            RealTextSize.Height += 4f;
            Realcorrected = (axis.m_bReversed ? 270 : 90);
            // The text is centred on both axes at pfRealTextLocation and rotated by Realcorrected.
            // Its colour is the series title colour when dynamic colour is on, otherwise the
            // configured real foreground.
            RealText = new BatchTextDrawItem(this, null, text, pfRealTextLocation, GetFont(), m_Configure.m_bRealLabelDynamicColor ? TextColor : m_Configure.m_RealLabelForeground, Alignment.Center,
                Alignment.Center, Realcorrected, ref measuredSizeReal);



            // Point at the right end of the grid's horizontal diameter: centre X plus the grid
            // radius, at centre Y.
            PointFloat m_WithoutPAC = new PointFloat(axis.m_pointCenter.X + (float)axis.m_dGridDiameterMax / 2, axis.m_pointCenter.Y); //without preceding alignment correction
            PointFloat m_PointTest = axis.ValueToCoord(new PointSmith(x, zeroZeroValue.ImgValue_Internal, null), false).RDConv();
            // Distance from the real value's point to that right end, used as the real circle's
            // diameter. For example, points at X 500 and 700 on the same row give r = 200.
            double r = GetDistanceTwoPoints(m_PointTest, m_WithoutPAC);


            PointFloat[] unUsedPoints = null;
            RectangleRD BloomingBoxUnused = new RectangleRD();
            PointSmith pstest = axis.CoordToValue((new PointFloat(m_PointTest.X, axis.m_pointCenter.X - (axis.m_pointCenter.X - m_PointTest.X))).ToChartType(), false);
            axis.ValueToCoord(pstest, false).RDConv();
            // X halfway between the real label and the right end of the diameter: with label X 500
            // and end X 700, r2 = 500 - (500 - 700) / 2 = 600.
            double r2 = (this.pfRealTextLocation.X - ((this.pfRealTextLocation.X - m_WithoutPAC.X) / 2));
            PointFloat locationRe = new PointFloat((float)r2, axis.m_pointCenter.Y); 
            // Draws a full circle, from 0 to 2π, of radius r/2 around locationRe, using the real
            // line style's colour, width and pattern. With the numbers above, it is centred at X
            // 600 with radius 100.
            renderingEngine.MakeArcSectorDrawData(locationRe, 0, 2 * Math.PI, 0, 0, r/2, m_Configure.m_RealLineStyle.m_color, m_Configure.m_RealLineStyle.m_color, m_Configure.m_RealLineStyle.m_dWidth, false,
          (LinePattern)m_Configure.m_RealLineStyle.m_enumPattern, m_Configure.m_RealLineStyle.m_iPatternScale, ref unUsedPoints, ref BloomingBoxUnused, ref m_ddSmithAxisLineReal);
            #endregion

            #region Img part.
            // The first component is the ImgValue_Internal of the value found 400 pixels plus half
            // a label width to the right of the grid edge, and the second is y. ImgTextSize here
            // still holds the padded size from the previous call, or zero on the first call.
            PointSmith imgTextPosPSmith = new PointSmith(axis.CoordToValue((new PointFloat( axis.m_pointCenter.X + (float)maxDiameter + 400 + (ImgTextSize.Width/2), axis.m_pointCenter.Y)).ToChartType(), false).ImgValue_Internal,  y, null);
            pfImgTextLocation = axis.ValueToCoord(imgTextPosPSmith, false).RDConv();
            // Same point as pfImgTextLocation, but kept unchanged as the triangle tip while the
            // label centre is pushed outward below.
            PointFloat pfImg = axis.ValueToCoord(imgTextPosPSmith, false).RDConv();


            string text2;
            if (m_chart.ViewSmith.m_Axis.ShowAbsoluteValues)
            {
                // 'j' is literal in this format, and .NET puts the minus sign in front of the
                // whole result, so -12.3 becomes "-j12.30Ω".
                text2 = y.ToString("j0.00" + "Ω");
            }
            else
            {
                double valueNorm2 = m_chart.ViewSmith.m_Axis.AbsToNorm(y);
                text2 = valueNorm2.ToString("j0.00" + "Ω");
            }
            RectangleRD measuredSizeImg = m_chart.amxcp(text2, GetFont());
            ImgTextSize = measuredSizeImg.Size;
            // Called after both screen points were computed and before
            // imgTextPosPSmith.ImgValue_Internal is passed to MakeGridDrawDataint.
            imgTextPosPSmith.Normalize_Internal(m_chart.ViewSmith.m_Axis.m_dRefValue);
            // Screen Y is negated so the angle runs counterclockwise with Y up. A point 100 pixels
            // straight above the centre gives atan2(100, 0) = 90°.
            ImgCorrected = Extensions.Extensions.RadToDeg(Math.Atan2(((float)(-1.0f) * (pfImgTextLocation.Y - axis.m_pointCenter.Y)), (pfImgTextLocation.X - axis.m_pointCenter.X)));
            // The label centre moves outward along ImgCorrected by 40 plus half the text width.
            // For a width of 60 at 90°, that is 70 pixels straight up: X changes by 0 and Y drops
            // by 70.
            double calulcatedDistance = 40 + (float)(measuredSizeImg.Size.Width / 2);
            pfImgTextLocation.X += (float)(calulcatedDistance * Math.Cos(Extensions.Extensions.DegToRad(ImgCorrected)));
            pfImgTextLocation.Y -= (float)(calulcatedDistance * Math.Sin(Extensions.Extensions.DegToRad(ImgCorrected)));
            // Angles in the left half, [90, 180] or [-180, -90], are turned by 180 so the text
            // does not read upside down. For example, 135 becomes -45 and -120 becomes -300, which
            // is the same as 60.
            ImgText = new BatchTextDrawItem(this, null, text2, pfImgTextLocation, GetFont(),
                m_Configure.m_bImgLabelDynamicColor ? TextColor : m_Configure.m_ImgLabelForeground, Alignment.Center, Alignment.Center, ImgCorrected <= 180 && ImgCorrected >= 90 || ImgCorrected >= -180 && ImgCorrected <= -90 ? (ImgCorrected -180) : ImgCorrected, ref measuredSizeImg);
            // Padded after the text item is built, so the text keeps its measured rectangle while
            // the box drawn behind it gets the margin.
            ImgTextSize.Width += 10f;
            ImgTextSize.Height += 4f;

            SizeFloat secondmeasuredSize = ImgTextSize;
            secondmeasuredSize.Width += 4;
            secondmeasuredSize.Height += 4;
            // The pointer's base uses a box 4 pixels larger in each dimension than the drawn label
            // rectangle, rotated by ImgCorrected around the label centre.
            SharpDX.Vector2[] calculatedPointsWorksGoodForImg = GetPolygonXYForRotatedLabel(secondmeasuredSize, ImgCorrected, pfImgTextLocation);

            // Corners 0 and 3 are the rectangle's left-side corners before rotation. Rotated by
            // ImgCorrected, they face back toward pfImg, so the triangle joins the label's inner
            // edge to the anchor point. It is coloured with the imaginary border colour.
            renderingEngine.MakeTriangleDrawData(ref m_ddSmithAxisIndicatorImg, new PointFloat[] { new PointFloat() { X = calculatedPointsWorksGoodForImg[0].X, Y = calculatedPointsWorksGoodForImg[0].Y},
                new PointFloat(){ X = calculatedPointsWorksGoodForImg[3].X,Y = calculatedPointsWorksGoodForImg[3].Y},
                new PointFloat(){X = pfImg.X, Y = pfImg.Y}},
                m_Configure.m_ImgBorderColor, true);

            renderingEngine.MakeArcSectorDrawData(locationRe, 0, 2 * Math.PI, 0, 0, r / 2, m_Configure.m_ImgLineStyle.m_color, m_Configure.m_ImgLineStyle.m_color, m_Configure.m_ImgLineStyle.m_dWidth, false,
            (LinePattern)m_Configure.m_ImgLineStyle.m_enumPattern, m_Configure.m_ImgLineStyle.m_iPatternScale, ref unUsedPoints, ref BloomingBoxUnused, ref m_ddSmithAxisLineImg);

            #endregion
            #region AxisLineImg
            // The margin area of the Smith view limits the grid line built below.
            RectangleRD rectangleRD = m_chart.m_viewSmith.m_rectfMarginArea;
            BatchTextDrawItem batchTextDrawItem = null;
            double rotationAngle = 0;

            // Disposes the current imaginary line draw data before MakeGridDrawDataint replaces
            // the field through its out parameter, so the old object is released first.
            m_ddSmithAxisLineImg.NullSafeDispose();
            // Uses the axis grid routine with the imaginary line style, the margin area and the
            // grid radius. Of its outputs, only the draw data is stored in a field.
            axis.MakeGridDrawDataint(imgTextPosPSmith.ImgValue_Internal, AxisSmith.AxisDirection.Img, m_Configure.m_ImgLineStyle, new SharedFont("comic saints", 12), (ColorRD)Color.FromArgb(255, 255, 255, 255), rectangleRD, maxDiameter, out m_ddSmithAxisLineImg, out batchTextDrawItem, ref rotationAngle, out PointFloat pftest);
            #endregion

        }

		/// <summary>
		/// Returns the screen point of the nearest data point, or a point with NaN coordinates when
		/// no tracked series yields one. In both cases it refreshes the axis indicator before
		/// returning.
		/// </summary>
		internal override PointFloat TrackPosition(IRenderingEngine renderingEngine, PointFloat mouseLocation, bool bForceUIUpdate)
		{
            
            // The items are recreated here if UpdateTrackingState disposed and nulled them.
            if (m_dataCursorItems == null)
            {
                m_dataCursorItems = new DataCursorItemsSmith();
            }

            IList<IDataCursor<PointDouble3D>> list = new List<IDataCursor<PointDouble3D>>();

            Views.ViewSmith.PointLineSeriesSmithCollection collection = m_chart.ViewSmith.PointLineSeries;
            // Clears the table first, so only rows added in this pass by ProcessMouseLocationData
            // are shown.
            m_results.ClearEntries();
            for ( int i = 0; i < collection.Count; i++)
            {
                IDataCursor<PointDouble3D> iseries = collection[i];
                // Only non-null series with cursor tracking enabled take part in the search.
                if (iseries != null && collection[i].m_bEnableCursorTracking == true)
                {
                    list.Add(iseries);

                }
            }

            // Starting at float.MaxValue lets the first finite distance win.
            float NearestDistance = float.MaxValue;
            PointFloat NearestPoint = new PointFloat(float.NaN, float.NaN);
            // Reset so that, when nothing is found, DrawAxisIndicator sees a null series and
            // releases its draw data.
            m_dataCursorItems.m_refAttachedSeries = null;
            PointDouble3D NearestDataPoint = new PointDouble3D(double.NaN, double.NaN, double.NaN);
            List<IDataCursor<PointDouble3D>> nearbyPointsList = new List<IDataCursor<PointDouble3D>>();
            nearbyPointsList.Clear();

            foreach (IDataCursor<PointDouble3D> iseries in list)
            {
                #region testing the closest data point
                // The distance from this call is replaced just below by RelativeDistanceOfPoints
                // between the screen point and the mouse.
                PointDouble3D CurrentDataPoint = iseries.findNearestSourcePoint(mouseLocation.ToChartType(), this, out ElvaRo.WPF.ChartingMVVM.PointFloat CurrentPointChart, out float Distance);//Keeps the values for the closest items to the mouse
                PointFloat CurrentPoint = CurrentPointChart.ToRenderType();
                if (!CurrentPoint.IsNaN)
                {
                    // Stays NaN, so every branch below stores -1 in ClosestDataPoint.Z.
                    float colorIndex = float.NaN;
                    Distance = MathRoutines.RelativeDistanceOfPoints(CurrentPoint, mouseLocation);
                    // Uses <= so a series at exactly the same distance can join the nearby list
                    // instead of being ignored.
                    if (Distance <= NearestDistance)
                    {
                        if (Distance == NearestDistance)
                        {
                            #region When distance is the same

                            // A tie with identical data coordinates adds this series to the nearby
                            // list, which gives it its own result rows, and makes it the attached
                            // series.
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
                                m_dataCursorItems.m_refAttachedSeries = iseries as PointLineSeriesSmith;
                            }
                            else
                            {
                                #region compatibility for the isines and cosinus values errors
                                // Ties with slightly different coordinates still count as the same
                                // point when both absolute differences are below 1e-6. For
                                // example, 5e-7 gives Log10 ≈ -6.3 and passes, while 2e-6 gives ≈
                                // -5.7 and fails. A difference of 0 gives negative infinity, which
                                // also passes.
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
                                    m_dataCursorItems.m_refAttachedSeries = iseries as PointLineSeriesSmith;
                                }
                                #endregion
                            }
                            #endregion
                        }
                        else
                        {
                            // A strictly closer point starts the nearby list afresh with this
                            // series alone. NearestDataPoint changes only here, so ties are always
                            // compared against the first point found at this distance.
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
                            m_dataCursorItems.m_refAttachedSeries = iseries as PointLineSeriesSmith;
                        }
                    }
                }
                #endregion
            }
            // Each series that ended up at the nearest point adds its rows; all of them read the
            // same shared ClosestDataPoint.
            foreach (var sData in nearbyPointsList)
            {
                if (sData as PointLineSeriesSmith != null)
                    ProcessMouseLocationData((PointLineSeriesSmith)sData);
            }


            #region tracking point
            // The tracking point and result table are prepared only when a nearest point was
            // found.
            if (!Single.IsNaN(NearestPoint.X))
            {
                if (m_bShowTrackingPoint)
                {
                    PrepareTrackingPoint(renderingEngine, NearestPoint);//Trackingpoint
                }
                PrepareResultTable(renderingEngine, NearestPoint);
            }
            #endregion
            DrawAxisIndicator(renderingEngine, NearestPoint);

            return NearestPoint;
        }
		/// <summary>
		/// Adds a RealValue row and an ImgaginaryValue row for the series, but only when the result
		/// table is shown and the series shows points or a line. The values come from the shared
		/// ClosestDataPoint, either absolute or converted with AbsToNorm.
		/// </summary>
		void ProcessMouseLocationData(PointLineSeriesSmith selected)
		{
            if (selected != null && m_bShowResultTable == true)
            {
                List<string> resultList = new List<string>();
                PointLineSeriesSmith line = selected;
                String m_strSeriesName = line.Title.Text;
                if (line.PointsVisible || line.LineVisible)
                {
                    resultList.Clear();
                    if (m_chart.ViewSmith.m_Axis.ShowAbsoluteValues)
                    {
                        resultList.Add(m_dataCursorItems.ClosestDataPoint.X.ToString());
                        AddResultRow(selected, m_strSeriesName, "RealValue", resultList);
                        resultList.Clear();
                        resultList.Add(m_dataCursorItems.ClosestDataPoint.Y.ToString());
                        AddResultRow(selected, m_strSeriesName, "ImgaginaryValue", resultList);
                    }
                    else
                    {
                        resultList.Add(m_chart.ViewSmith.m_Axis.AbsToNorm(m_dataCursorItems.ClosestDataPoint.X).ToString());
                        AddResultRow(selected, m_strSeriesName, "RealValue", resultList);
                        resultList.Clear();
                        resultList.Add(m_chart.ViewSmith.m_Axis.AbsToNorm(m_dataCursorItems.ClosestDataPoint.Y).ToString());
                        AddResultRow(selected, m_strSeriesName, "ImgaginaryValue", resultList);
                    }
                }
            }
        }

		#region GetPolygonXYForRotatedLabel
		/// <summary>
		/// Euclidean distance; for example, (0,0) and (3,4) give 5.
		/// </summary>
		internal double GetDistanceTwoPoints(PointFloat pointA, PointFloat pointB)
		{
            double diffX = Math.Abs(pointA.X - pointB.X);
            double diffY = Math.Abs(pointA.Y - pointB.Y);
            return Math.Sqrt(((diffX) * (diffX)) + ((diffY) * (diffY)));
        }
		/// <summary>
		/// Returns the four corners of a w×h rectangle centred on location and rotated by
		/// labelRotation. Before rotation the order is top-left, top-right, bottom-right,
		/// bottom-left. With w 80, h 20, rotation 0 and location (100,50), p[0] is (60,40) and p[3]
		/// is (60,60).
		/// </summary>
		internal Vector2[] GetPolygonXYForRotatedLabel(SizeFloat size, double labelRotation, PointFloat location)
		{
            var w = size.Width;
            var h = size.Height;
            // The labelRotation is negated because the label angles are counted counterclockwise with Y
            // up, while the matrix rotates in screen coordinates where Y grows downward.
            float radian = -(float)(((Math.PI / 180.0) * labelRotation));
            var origin = new SharpDX.Vector2(location.X, location.Y);
            SharpDX.Vector2[] p =

            new SharpDX.Vector2[4];
            p[0].X = -0.5f * w; p[0].Y = -0.5f * h;
            p[1].X = 0.5f * w; p[1].Y = -0.5f * h;
            p[2].X = 0.5f * w; p[2].Y = 0.5f * h;
            p[3].X = -0.5f * w; p[3].Y = 0.5f * h;
            // Rotation is applied first and translation second, so the corners turn around the
            // rectangle's own centre before moving to location.
            SharpDX.Matrix rotationNtranslation = SharpDX.Matrix.RotationZ(radian) * SharpDX.Matrix.Translation(origin.X, origin.Y, 0);
                // Transforms the array in place, because the source and destination are the same
                // array.
                SharpDX.Vector2.TransformCoordinate(p, ref rotationNtranslation, p);
            return p;
        }
		#endregion

		#region GetPointFloatColorValueAt
		/// <summary>
		/// Expects a PointLineSeriesSmith; any other node makes the as-cast null and the member
		/// access throw.
		/// </summary>
		internal override ColorRD GetIndicatorColor(ChartNode series)
		{

			return (series as PointLineSeriesSmith).m_lineStyle.m_color;
		}
		internal override ColorRD GetTitleColor(ChartNode series)
		{

			return (series as PointLineSeriesSmith).m_title.m_color;
		}
		#endregion

		#region Overriden methods
		/// <summary>
		/// Draws the contents of the dataCursor object
		/// </summary>
		/// <param name="renderingEngine">DXEngine interface</param>
		internal override void Render(IRenderingEngine renderingEngine)
		{
            // The base content is drawn first, and the Smith indicator is drawn over it only when
            // it is enabled, a series is attached and Configure is set.
            base.Render(renderingEngine);


            if (m_bShowSmithAxisIndicator && m_dataCursorItems.m_refAttachedSeries != null && m_Configure != null)
            {
                ColorRD realStrokeColor = new ColorRD();
                ColorRD imgStrokeColor = new ColorRD();
                // With dynamic colour, the label box takes the series-based BackGroundColor chosen
                // in DrawAxisIndicator; otherwise it uses the configured background.
                if (m_Configure.m_bRealLabelDynamicColor)
                {
                    realStrokeColor = BackGroundColor;
                }
                else
                {
                    realStrokeColor = m_Configure.m_RealLabelBackground;
                }
                if (m_Configure.m_bImgLabelDynamicColor)
                {
                    imgStrokeColor = BackGroundColor;
                }
                else
                {
                    imgStrokeColor = m_Configure.m_ImgLabelBackground;
                }
                

                // ShowHaircrossLines gates both lines, and each line also needs its own visibility
                // flag in Configure.
                if (this.ShowHaircrossLines)
                {
                    if (m_Configure.m_bImgLineVisible)
                        renderingEngine.DrawWithDrawData(m_ddSmithAxisLineImg);
                    if (m_Configure.m_bRealLineVisible)
                        renderingEngine.DrawWithDrawData(m_ddSmithAxisLineReal);
                }
                
                if (this.ShowLabels)
                {
                    if (m_Configure.m_bRealLabelVisible)
                    {
                        // The rectangle is drawn before the string so the text lies on top. Both
                        // share pfRealTextLocation and the Realcorrected angle.
                        renderingEngine.DrawRotatedRectBordered(new PointFloat() { X = 0.5f, Y = 0.5f }, pfRealTextLocation, RealTextSize, realStrokeColor, realStrokeColor, Direction.Horizontal, Realcorrected, BorderType.Outer, 2, m_Configure.m_RealBorderColor, m_Configure.m_RealBorderColor);
                        renderingEngine.DrawRotatedString(RealText);
                    }
                    if (m_Configure.m_bImgLabelVisible)
                    {
                        // The rectangle uses ImgCorrected unflipped while the text may be turned
                        // by 180. A centred rectangle looks the same after a half turn, so the box
                        // still matches the text. The pointer triangle is drawn last.
                        renderingEngine.DrawRotatedRectBordered(new PointFloat() { X = 0.5f, Y = 0.5f }, pfImgTextLocation, ImgTextSize, imgStrokeColor, imgStrokeColor, Direction.Horizontal, ImgCorrected, BorderType.Outer, 2, m_Configure.m_ImgBorderColor, m_Configure.m_ImgBorderColor);
                        renderingEngine.DrawRotatedString(ImgText);
                        renderingEngine.DrawWithDrawData(m_ddSmithAxisIndicatorImg);
                    }
                }
            }
        }
		/// <summary>
		/// Disposes all allocated unmanaged resources
		/// </summary>
		protected override void Dispose(bool disposing)
		{
            // Draw data is disposed only when disposing is true, but the fields are nulled in both
            // cases before the base cleanup runs.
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
            m_ddSmithAxisIndicatorReal = null;
            m_ddSmithAxisIndicatorImg = null;
            m_ddSmithAxisLineImg = null;
            m_ddSmithAxisLineReal = null;
            base.Dispose(disposing);
        }

		public override string ToString()
		{
			return "";
		}
		#endregion // Overriden methods

		#region Get Img & Real
		/// <summary>
		/// Returns the latest x- and y-coordinates of mouse pointer.
		/// </summary>
		/// <returns>PointDouble3D type object containing X and Y double-type coordinates of mouse pointer,
		/// either in axis value or pixel-coordinates.</returns>
		public PointDouble3D GetImgAndReal()
		{
            // Returns a new point built from the stored closest data point: its real and imaginary
            // values, its Z (-1 when set by TrackPosition) and its Tag.
            return new PointDouble3D(m_dataCursorItems.ClosestDataPoint.X, m_dataCursorItems.ClosestDataPoint.Y, m_dataCursorItems.ClosestDataPoint.Z, m_dataCursorItems.ClosestDataPoint.Tag);
        }
		#endregion
		#region ShowSmithAxisIndicator
		/// <summary>
		/// ShowPolarAxisIndicator. This is a dependency property.
		/// </summary>
		[DescriptionAttribute("ShowPolarAxisIndicator. This is a dependency property.")]//ShowPolarAxisIndicator. This is a dependency property.
		public bool ShowSmithAxisIndicator
		{
			get { return (bool)GetValue(ShowSmithAxisIndicatorProperty); }
			set { SetValue(ShowSmithAxisIndicatorProperty, value); }
		}
		/// <summary>
		/// ShowPolarAxisIndicator. This is a dependency property. Identifies the ShowPolarAxisIndicator dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowSmithAxisIndicatorProperty = ChartNode.RegisterDependencyProperty<bool, DataCursorSmith>("ShowSmithAxisIndicator", false, new PropertyChangedCallback(OnShowSmithAxisIndicatorChanged), null, null);

		/// <summary>
		/// Callback method handling property changes
		/// </summary>
		/// <param name="d">reference to DependencyObject object</param>
		/// <param name="e">DependencyPropertyChangedEventArgs structure containing event data</param>
		/// 
		internal static void OnShowSmithAxisIndicatorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var dataCursor = (DataCursorSmith)d;
			// UpdateValue writes the new value into the field; the chart is invalidated only when
			// it reports a change.
			if(ChartNode.UpdateValue<bool>(ref dataCursor.m_bShowSmithAxisIndicator, (bool)e.NewValue))
			{
				dataCursor.InvalidateChart(0, null);
			}
		}
		#endregion
		#region Configure
		/// <summary>
		/// Configure. This is a dependency property.
		/// </summary>
		[DescriptionAttribute("Configure. This is a dependency property.")]//Configure. This is a dependency property.
		public ConfigureSmith Configure
		{
			get { return (ConfigureSmith)GetValue(ConfigureProperty); }
			set { SetValue(ConfigureProperty, value); }
		}
		/// <summary>
		/// Configure. This is a dependency property. Identifies the Configure dependency property.
		/// </summary>
		public static readonly DependencyProperty ConfigureProperty = ChartNode.RegisterDependencyProperty<ConfigureSmith, DataCursorSmith>("Configure", null, new PropertyChangedCallback(OnConfigureChanged), null, null);

		/// <summary>
		/// Callback method handling property changes.
		/// </summary>
		/// <param name="d">reference to DependencyObject object.</param>
		/// <param name="e">DependencyPropertyChangedEventArgs structure containing event data.</param>
		internal static void OnConfigureChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var dataCursor = (DataCursorSmith)d;
			// The check compares references: assigning a different instance replaces m_Configure
			// and invalidates the chart, while assigning the same instance again does nothing.
			if(e.NewValue!=e.OldValue)
			{
				dataCursor.m_Configure = (ConfigureSmith)e.NewValue;
				dataCursor.InvalidateChart(0, null);
			}
		}
		#endregion



		#region TrackingPointStyle
		/// <summary>
		/// Gets and sets tracking point style. This is a dependency property.
		/// </summary>
		[DescriptionAttribute("Gets and sets tracking point style. This is a dependency property.")]//Gets and sets tracking point style. This is a dependency property.
		public PointShapeStyle TrackingPointStyle
		{
			get { return (PointShapeStyle)GetValue(TrackingPointStyleProperty); }
			set { SetValue(TrackingPointStyleProperty, value); }
		}

		/// <summary>
		/// Gets and sets tracking point style. This is a dependency property. Identifies the TrackingPointStyle dependency property.
		/// </summary>
		public static readonly DependencyProperty TrackingPointStyleProperty = ChartNode.RegisterDependencyProperty<PointShapeStyle, DataCursorSmith>("TrackingPointStyle", null, new PropertyChangedCallback(DataCursor.OnTrackingPointStyleChanged), null, null);
		#endregion

	}
}
