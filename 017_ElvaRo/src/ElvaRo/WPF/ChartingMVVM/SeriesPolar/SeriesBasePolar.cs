/*
 * Holds the point storage and drawing logic shared by polar series, converting each angle and
 * amplitude pair through the assigned AxisPolar into screen points. updateValue rebuilds the area,
 * line and point draw buffers from m_aPoints and fills m_PreCalculatedPF, the screen cache that
 * FindNearestSourcePointRD later hit-tests, so the cursor search depends on an earlier render
 * pass. Points, AddPoints and LoadFromCSV replace or extend m_aPoints and m_iPointCount under
 * m_lockDataPoints and mark the drawing data stale. The axis is tied to the series by index: the
 * constructor, SetSubNodeOwners and the AssignPolarAxisIndex callback each resolve
 * m_iAssignPolarAxisIndex against the polar view's axis list.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
using ElvaRo.WPF.ChartingMVVM.SeriesRound;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.SeriesPolar
{
    /// <summary>
    /// Subclasses supply the series kind; updateValue checks for PointLineSeriesPolar and
    /// AreaSeriesPolar to decide whether the line is closed and whether a filled area is drawn.
    /// </summary>
    [Serializable]
    [Description("PolarSeries base class.")]
        public abstract class SeriesBasePolar : SeriesBaseRound, IDisposable, IDataCursor<PointDouble3D>
    {
        /// <summary>
        /// Backing store for the data points; only the first m_iPointCount entries are valid, since
        /// AddPoints grows it with spare capacity beyond that count.
        /// </summary>
        internal PolarSeriesPoint[] m_aPoints = new PolarSeriesPoint[0];

        /// <summary>
        /// Helper array for pre-calculated PointFloats on the screen corresponding to m_aPoints.
        /// Created in Method MakeChart and used also by the DataCursor.
        /// </summary>
        internal RenderingDefinitions.PointFloat[] m_PreCalculatedPF = new RenderingDefinitions.PointFloat[0];


        // Constructors
        // ************
        protected SeriesBasePolar(): base()
        {
        }

        /// <summary>
        /// Records where the given axis sits in the owner's axis list so the series can later find
        /// its axis again by index; with no axis or no owner the index falls back to 0.
        /// </summary>
        protected SeriesBasePolar(ViewPolar owner, AxisPolar axisPolar): base(owner)
        {
            m_axisPolar = axisPolar;

            if(axisPolar != null && owner != null)
            {
                m_iAssignPolarAxisIndex = owner.m_listAxesPolar.IndexOf(axisPolar);
            }
            else
            {
                m_iAssignPolarAxisIndex = 0;
            }

            // Pushing the index into the dependency property keeps AssignPolarAxisIndex in step
            // with the field; SetCurrentValue, unlike SetValue, does not replace a binding or
            // local value source.
            SetCurrentValue(AssignPolarAxisIndexProperty, m_iAssignPolarAxisIndex);
        }
        // ************



        /// <summary>
        /// Used to check whether all relevant axes exist before rendering is invoked.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt owner)
        {
            // The base result is the starting answer; the steps below can only turn it true by
            // finding an axis, or return false when no chart is attached.
            bool bAxisCheckOK = base.SetSubNodeOwners(owner);

            // First attempt: when no axis reference is held yet, take it from the new owner's axis
            // list by the stored index, provided the owner is a polar view.
            if(m_axisPolar == null && m_chart != null && 0 <= m_iAssignPolarAxisIndex)
            {
                ViewPolar view = owner as ViewPolar;

                if(view != null)
                {
                    m_axisPolar = view.m_listAxesPolar[m_iAssignPolarAxisIndex];
                    bAxisCheckOK = true;
                }
            }


            // Since tAxisOwner equals m_owner at this point, the block below is entered exactly
            // when m_axisPolar is still null.
            IChartNodeInt tAxisOwner = m_owner;


            // If assigned axis index has been changed via PPT or Win Forms assign property and it does not match with the axis reference it dos not related to it. 
            // Let it make re-assign:

            if( (m_iAssignPolarAxisIndex >= 0 && tAxisOwner != m_owner) || m_axisPolar == null)
            {
                // Without a chart there is no axis list to resolve against, so the check fails
                // outright.
                if(m_chart == null)
                {
                    return false;
                }
                else
                {
                    // Second attempt: resolve through the chart's polar view, with a bounds check
                    // so an index past the list end leaves the axis unset and the earlier result
                    // stands.
                    if(m_iAssignPolarAxisIndex >= 0 && m_chart.m_viewPolar.m_listAxesPolar != null && m_chart.m_viewPolar.m_listAxesPolar.Count > m_iAssignPolarAxisIndex)
                    {
                        m_axisPolar = m_chart.m_viewPolar.m_listAxesPolar[m_iAssignPolarAxisIndex];
                        bAxisCheckOK = true;
                    }
                }
            }


            return bAxisCheckOK;
        }

        /// <summary>
        /// Subclasses return true to make updateValue build a per-point index array and pass it to
        /// MakeCustomLinePointColorAndShaping.
        /// </summary>
        protected virtual bool IsCustomLinePointColorsAndShapingSubscribedTo()
        {
            return false;
        }

        /// <summary>
        /// Hook for per-point line colours; the base returns null, which makes updateValue use
        /// plain single-colour line rendering. The point and index arrays are passed by ref so an
        /// override can replace them.
        /// </summary>
        internal virtual int[] MakeCustomLinePointColorAndShaping(ref RenderingDefinitions.PointFloat[] linePoints, bool includeLines, bool includePoints, ref int[] LinePointCustomStyleShape)
        {
            return null;
        }

        /// <summary>
        /// Rebuilds the area, line and point draw buffers from the current points and refreshes the
        /// cursor cache; it returns early when the axis, a style or the title is missing or there
        /// are no points, and then leaves the existing buffers in place.
        /// </summary>
        internal override void updateValue(double zoomLevel)
        {
			if (m_axisPolar == null || m_lineStyle == null || m_pointStyle == null || m_title == null)
				return;
			if (m_iPointCount < 1)
				return;

			// Old buffers are released first so each call starts from null and only the buffers
			// for visible parts get recreated.
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_pxBufferAreaSeriesArea);
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_pxBufferLines);
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_pxBufferPoints);

			int iRealPointCount = m_iPointCount;
			RenderingDefinitions.PointFloat[] pf;
			double dValueToCoordDiscarded, dAmpToCoordScaler;
			// Only the amplitude scaler is used here, both for the clipping limits and as input to
			// every ValueToCoord call.
			m_axisPolar.GetValueToCoordConversionValues(out dValueToCoordDiscarded, out dAmpToCoordScaler);

			bool bLineClosed = false;
			bool isArea = false;
			// A point-line series closes only when its flag says so, while an area series is
			// always closed because its fill needs a closed outline.
			if (this is PointLineSeriesPolar)
			{
				bLineClosed = (this as PointLineSeriesPolar).m_bClosedLine;
			}
			else if (this is AreaSeriesPolar)
			{
				isArea = true;
				bLineClosed = true;
			}
			// A closed outline needs one extra slot to repeat the first point at the end, so 5
			// points give an array of 6.
			if (bLineClosed)
				iRealPointCount++;

			PolarColorStyle enumPlotStyle = this.ColorStyle;
			// Paletted colouring needs palette steps; without them the series falls back to the
			// plain line style.
			if (m_palette == null || m_palette.Steps.Count == 0)
				enumPlotStyle = PolarColorStyle.LineStyle;

			pf = new RenderingDefinitions.PointFloat[iRealPointCount];

			float[] indicesForPalettedColoring = null;
			// Holds the value each point is looked up by in the palette, parallel to pf including
			// the closing slot.
			if (enumPlotStyle != PolarColorStyle.LineStyle)
				indicesForPalettedColoring = new float[iRealPointCount];

			int i = 0;

			// Running sums of screen coordinates, used after the loop for the title's average
			// position.
			float fX = 0;
			float fY = 0;

			// The cache is reallocated only when the point count changes, so its length always
			// equals m_iPointCount after this point, which the cursor code relies on.
			if (m_PreCalculatedPF == null || m_PreCalculatedPF.Length != m_iPointCount)
				m_PreCalculatedPF = new RenderingDefinitions.PointFloat[m_iPointCount];
			for (i = 0; i < m_iPointCount; i++)
			{
				PolarSeriesPoint pt = m_aPoints[i];
				float fX0, fY0;

				// With center clipping active, amplitudes below the limit amplitude are drawn at
				// that limit. The limit is m_dMaxAmplitude minus half m_dGridDiameterMax over the
				// scaler: max 100, grid 400 and scaler 4 give 100 - 50 = 50, so an amplitude of 30
				// is drawn at 50.
				if (CenterClipping != CenterClipping.None && !m_axisPolar.AmplitudeReversed && pt.Amplitude < m_axisPolar.m_dGridDiameterMax / 2 / -dAmpToCoordScaler + m_axisPolar.m_dMaxAmplitude)
				{
					m_axisPolar.ValueToCoord(pt.Angle, m_axisPolar.m_dGridDiameterMax / 2 / -dAmpToCoordScaler + m_axisPolar.m_dMaxAmplitude, dValueToCoordDiscarded, dAmpToCoordScaler, out fX0, out fY0, false);
				}
				else if (CenterClipping != CenterClipping.None && m_axisPolar.AmplitudeReversed && pt.Amplitude > m_axisPolar.m_dGridDiameterMax / 2 / dAmpToCoordScaler + m_axisPolar.m_dMinAmplitude)
				{
					m_axisPolar.ValueToCoord(pt.Angle, m_axisPolar.m_dGridDiameterMax / 2 / dAmpToCoordScaler + m_axisPolar.m_dMinAmplitude, dValueToCoordDiscarded, dAmpToCoordScaler, out fX0, out fY0, false);
				}
				else
				{
					m_axisPolar.ValueToCoord(pt.Angle, pt.Amplitude, dValueToCoordDiscarded, dAmpToCoordScaler, out fX0, out fY0, false);
					// The cursor cache is written only in this unclipped branch; entries for
					// clipped points keep the values they held before.
					m_PreCalculatedPF[i].X = fX0;
					m_PreCalculatedPF[i].Y = fY0;
				}

				fX += fX0; fY += fY0;

				// pf keeps the clipped position, so the drawing and the title average use it.
				pf[i].X = fX0; pf[i].Y = fY0;

				// The palette value comes from the amplitude, the angle or the point's Value,
				// depending on the colour style; angle and amplitude are narrowed to float.
				if (enumPlotStyle == PolarColorStyle.PalettedByAmplitude)
					indicesForPalettedColoring[i] = (float)pt.Amplitude;
				else if (enumPlotStyle == PolarColorStyle.PalettedByAngle)
					indicesForPalettedColoring[i] = (float)pt.Angle;
				else if (enumPlotStyle == PolarColorStyle.PalettedByValue)
					indicesForPalettedColoring[i] = pt.Value;
			}

			m_bPointsPrecalculated = true; // the chart's polar pass (LanneRen.15) reads it

			// m_iPointCount is at least 1 here, so this division cannot be by zero.
			if (m_title.m_bVisible)
				m_lastPointFloat = new ElvaRo.RenderingDefinitions.PointFloat(fX / m_iPointCount, fY / m_iPointCount);

			// After the loop i equals m_iPointCount, which is the extra slot reserved above
			// for a closed line.
			if (bLineClosed)
				pf[i] = pf[0];

			// The area fill is built from pf, closing slot included, around the axis center point.
			if (isArea)
			{
				m_pxBufferAreaSeriesArea = m_chart.m_rd.MakeCenteredTriangleDrawData(m_axisPolar.m_pointCenter, pf, ((AreaSeriesPolar)(this)).m_fillColor, m_axisPolar.m_bReversed);
			}
			float fExtraDrawSize = 0;
			if (IsHighlighted())
				fExtraDrawSize = 2;

			if (enumPlotStyle == PolarColorStyle.LineStyle)
			{
				bool bUsePerpendicularAveragingForPointNormals = true;
				bool bReverseLineDirection = true;

				int[] dataPointIdxs = null;
				if (IsCustomLinePointColorsAndShapingSubscribedTo())
				{
					// Identity index map with one entry per pf slot, for example 0 to 5 for a
					// closed five-point line, so an override can tell which data point each vertex
					// came from.
					dataPointIdxs = new int[pf.Length];
					for (int idxData = 0; idxData < dataPointIdxs.Length; idxData++)
					{
						dataPointIdxs[idxData] = idxData;
					}
				}
				// aiColorArg stays null unless a subclass overrides the hook; null means one
				// colour for the whole line.
				int[] aiColorArg = MakeCustomLinePointColorAndShaping(ref pf, bUsePerpendicularAveragingForPointNormals, bReverseLineDirection, ref dataPointIdxs);

				bool useSimpleLineRendering = true;
				if (aiColorArg != null && m_lineStyle.m_dWidth > 1)
				{
					// In any case some of the points has different line width that the rest, have to use more complex rendering
					// because otherwise thin lines follow the thick line style and they get rendered too wide
					useSimpleLineRendering = false;
				}

				if (m_bLineVisible)
				{
					global::ElvaRo.RenderingEngine.DrawData dd = null;
					if(useSimpleLineRendering)
						m_chart.m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref dd, pf,
													  false, (float)m_lineStyle.m_dWidth + fExtraDrawSize,
													  (RenderingDefinitions.LinePattern)m_lineStyle.m_enumPattern,
													  m_lineStyle.m_iPatternScale,
													  (RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing, m_lineStyle.m_color.ToArgb(),
													  m_lineStyle.m_enumJointMitering, false, false, aiColorArg);
					else
					{
						// Coordinates and colours are split per segment so that each segment is
						// drawn as its own piece with its own colour entry.
						RenderingDefinitions.PointFloat[] pathCoordPoints = Tools2D.SeparatePolylineSegmentCoordinates(pf);
						int[] aiTmp = Tools2D.SeparatePolylineSegmentColors(aiColorArg);
						m_chart.m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref dd, pathCoordPoints,
													  false, (float)m_lineStyle.m_dWidth + fExtraDrawSize,
													  (RenderingDefinitions.LinePattern)m_lineStyle.m_enumPattern,
													  m_lineStyle.m_iPatternScale,
													  (RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing, m_lineStyle.m_color.ToArgb(),
													  m_lineStyle.m_enumJointMitering, true, false, aiTmp);
					}
					m_pxBufferLines = dd;
				}
			}
			else if (m_bLineVisible)
			{
				// Paletted lines pass the per-point palette values gathered in the loop in place
				// of an int colour array.
				m_chart.m_rd.MakeLineDrawData(ref m_pxBufferLines, pf, false, (float)m_lineStyle.m_dWidth + fExtraDrawSize,
									   (RenderingDefinitions.LinePattern)m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale,
									   (RenderingDefinitions.LineAntialias)m_lineStyle.m_enumAntiAliasing, m_lineStyle.m_color.ToArgb(),
									  m_lineStyle.m_enumJointMitering, true, false, indicesForPalettedColoring);
			}

			if (m_bPointsVisible)
			{
				// A bitmap shape needs a live texture; one is created when none is recorded yet or
				// the recorded one has been disposed, and its index is stored back on the style
				// for reuse.
				if (m_pointStyle.m_enumShape == Shape.Bitmap)
				{
					if (m_pointStyle.m_iBitmapResourceIndex < 0 || m_chart.m_rd.IsTextureDisposed(m_pointStyle.m_iBitmapResourceIndex))
					{
						m_pointStyle.m_iBitmapResourceIndex = m_chart.m_rd.CreateTexture(m_pointStyle.m_renderingBitmap, m_pointStyle.m_iBitmapAlphaLevel);
					}
				}
				// The shape data is converted from the point style; for bitmaps a further texture
				// is created when the converted data carries no texture id.
				PointShapeData pointShapeData = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPointShapeData(m_pointStyle);
				// Point shape data need to be created only once in case we are using bitmap shape -> create it
				if (m_pointStyle.m_enumShape == Shape.Bitmap && pointShapeData.textureID < 0 && m_pointStyle.m_renderingBitmap != null)
				{
					pointShapeData.textureID = m_chart.m_rd.CreateTexture(m_pointStyle.m_renderingBitmap, m_pointStyle.m_iBitmapAlphaLevel);

					// With m_bUseImageSize the drawn size follows the bitmap's own dimensions
					// rather than the style's width and height.
					if (m_pointStyle.m_bUseImageSize)
					{
						pointShapeData.width = m_pointStyle.m_iBitmapWidth;
						pointShapeData.height = m_pointStyle.m_iBitmapHeight;
					}
				}
				if (IsHighlighted())
				{
					ColorRD hlGrad;
					// Blinking counts as an active effect on the chart and uses the chart's shared
					// blink gradient; other highlight modes use the default highlight gradient.
					if (m_mouseHighlight == Highlight.Blink)
					{
						m_chart.m_iActiveEffectCount++;
						hlGrad = m_chart.m_colorBlinkGradient;
					}
					else
					{
						hlGrad = DefaultColors.SimpleHighlightGradient.ToColorRD();
					}
					// All three colours are blended from m_color1RD with the highlight gradient at
					// 50, so a highlighted point shows one uniform blended colour.
					pointShapeData.color1 = m_pointStyle.m_color1RD.CalculateGradient(hlGrad, 50).Color;
					pointShapeData.color2 = m_pointStyle.m_color1RD.CalculateGradient(hlGrad, 50).Color;
					pointShapeData.color3 = m_pointStyle.m_color1RD.CalculateGradient(hlGrad, 50).Color;
					pointShapeData.colorBitmapTint = m_pointStyle.m_colorBitmapImageTintRD.CalculateGradient(hlGrad, 50).Color;
					pointShapeData.width += 2;
					pointShapeData.height += 2;
				}
				// The point buffer uses pf, so clipped points are drawn at their clipped
				// positions; the fourth argument is the negation of m_bUserInteraction.
				m_chart.m_rd.MakeShapeListDrawData(ref m_pxBufferPoints, pf, pointShapeData, !m_bUserInteraction, false);
			}
			// Set last, so the cached buffers count as valid only after a full rebuild.
			m_bCachedDrawingDataValid = true;
		}

        /// <summary>
        /// Given screen coordinates, solves the nearest data point.
        /// (Note, this data point may not be on the screen visible at the
        /// moment.)
        /// </summary>
        public bool SolveNearestDataPointByCoord(double xCoordinate, double yCoordinate, out double nearestAngleValue, out double nearestAmplitudeValue)
        {
            // Asks the view that owns the axis for the nearest data point; the returned index is
            // kept in m_iNearestIndex, and success depends on errAmplitude coming back as a
            // number. Without an axis or a view both outputs are NaN and the result is false.
            AxisPolar angleAxis = m_axisPolar;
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

                m_iNearestIndex = polarView.muehq(new RenderingDefinitions.PointFloat((float)xCoordinate, (float)yCoordinate), this, out errAmplitude, out errAngle, out nearestAmplitudeValue);

                // The view's angle output is returned as the angle value; the amplitude value is
                // written directly by the call.
                nearestAngleValue = errAngle;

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
            // Assumes points are sorted by ascending angle: the first loop skips to the first
            // angle at or above minAngle, and the second stops at the first angle above maxAngle.
            // With angles 0, 10, 20, 30 and a range of 5 to 25, scanning starts at 10 and takes 10
            // and 20.
            int i= 0;

            for(; i < m_iPointCount; i++)
            {
                if(m_aPoints[i].Angle >= minAngle ) break;
            }

            // When nothing falls in the range these start values are returned unchanged, min as
            // double.MaxValue and max as double.MinValue, together with false.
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
            // Polar series treat X as angle and Y as amplitude, so the X range is passed on as an
            // angle range.
            return GetMinMaxFromAngleRange(out yMin, out yMax, xRangeMin, xRangeMax);
        }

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
        internal override bool SetPieSampledRadiusEnd(out string titleText)
        {
            // The title text is null when there is no title object; the return value is the legend
            // box flag whatever the title holds.
            titleText = null;

            if(m_title != null)
            {
                titleText = m_title.m_strTitleText;
            }

            return m_bShowInLegendBox;
        }

        // The clipping value SetCenterClipping stores.
        private CenterClipping m_centerClipping = CenterClipping.Center;
        // The index of the point the cursor solve last found, written and read only here.
        internal int m_iNearestIndex;

        private bool SetCenterClipping(CenterClipping ClipValue)
        {
            // Returns true only for a real change, which also marks the cached drawing data stale
            // so the next updateValue rebuilds it.
            if(ClipValue != m_centerClipping)
            {
                m_centerClipping = ClipValue;
                m_bCachedDrawingDataValid = false;
                return true;
            }
            return false;
        }

        public virtual bool SaveToCSV(string file, SeparatorCSV separator)
        {
            // The target file is deleted first and then recreated, so an existing file is
            // replaced. success turns true once the writer is disposed without error; exceptions
            // from file access reach the caller.
            bool success = false;

            ChartTools.TryDelete(file);

            using(StreamWriter writer = File.CreateText(file))
            {
                if(m_aPoints != null)
                {
                    PolarSeriesPoint p;
                    char separator1, separator2;
                    // separator1 splits the columns and separator2 is handed to the number
                    // formatter; the header is written even when there are no points.
                    ChartTools.SeparatorCSV_GetValuesForSeries(separator, out separator1, out separator2);

                    writer.WriteLine("Angle" + separator1.ToString() + " ah");

                    // Only the first m_iPointCount entries are written, since the array can hold
                    // spare capacity after AddPoints.
                    for(int i = 0; i < m_iPointCount; i++)
                    {
                        p = m_aPoints[i];
                        string line = string.Format("{0}" + separator1.ToString() + "{1}", ChartTools.DoubleValueToLineCSV(p.Angle, separator2), ChartTools.DoubleValueToLineCSV(p.Amplitude, separator2));
                        writer.WriteLine(line);
                    }
                }

                success = true;
            }

            return success;
        }

        public virtual bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            // A missing file returns false before any parsing.
            bool success = ChartTools.FileExists(file);
            if(success == false)
                return false;

            var pointsList = new List<PolarSeriesPoint>();
            char separator1;
            // Only the column separator is needed for splitting; the second value is not used
            // here.
            ChartTools.SeparatorCSV_GetValuesForSeries(separator, out separator1, out char temp);

            try
            {
                // Each line must split into exactly two fields, angle then amplitude; any other
                // count makes the line report failure to the reader.
                bool parseLine(string line)
                {
                    string[] lineArray = line.Split(separator1);
                    if(lineArray.Length != 2) return false;

                    PolarSeriesPoint point = new PolarSeriesPoint();
                    point.Angle = ParseDouble(lineArray[0]);
                    point.Amplitude = ParseDouble(lineArray[1]);

                    pointsList.Add(point);

                    return true;
                }

                // Points are committed only when the reader reports success, and assigning Points
                // goes through OnPointsPropertyChanged, which sets m_iPointCount and invalidates
                // the chart.
                var ret = ChartTools.ReadCsvFile(file, separator, parseLine);
                if(ret.Item1 == true)
                {
                    Points = pointsList.ToArray();
                    invalidateDrawData();
                    return true;
                }
                success = false;
            }
            catch
            {
                // Any exception while reading or parsing yields false instead of propagating.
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
            // A null array adds nothing and returns the current count.
            if(points == null)
            {
                return m_iPointCount;
            }

            lock(m_lockDataPoints)
            {
                m_bCachedDrawingDataValid = false;
                if(m_iPointCount + points.Length > m_aPoints.Length)
                {
                    // Growth is 1.5 times the needed count, in integer arithmetic: 100 stored plus
                    // 20 new gives 6 * 120 / 4 = 180 slots.
                    int capacity = 6 * (m_iPointCount + points.Length) / 4;
                    PolarSeriesPoint[] temp = null;
                    try
                    {
                        // On out-of-memory the allocation is retried once after a garbage
                        // collection; a second failure reports a recoverable error to the chart,
                        // if there is one, and returns the unchanged count without adding the
                        // points.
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
                            if(m_chart != null)
                            {
                                m_chart.HandleChartMessage(MessageSeverity.RecoverableError, MessageType.MemoryAllocationError, this, "Out of memory, additional points could not be stored.", e.StackTrace, false, e);
                            }
                            return m_iPointCount;
                        }
                    }

                    // Only the valid prefix is copied; the rest of the new array stays default
                    // until later additions fill it.
                    System.Array.Copy(m_aPoints, temp, m_iPointCount);
                    m_aPoints = temp;
                }

                System.Array.Copy(points, 0, m_aPoints, m_iPointCount, points.Length);
                m_iPointCount += points.Length;
                invalidateDrawData();

                // Publishing the same array reference keeps OnPointsPropertyChanged from resetting
                // m_iPointCount to the array length: its reference check returns early because
                // m_aPoints already is that array, so spare capacity never counts as points. The
                // callback's nested lock is taken by the same thread, which C# lock allows.
                SetCurrentValue(PointsProperty, m_aPoints);
                SetCurrentValue(PointCountProperty, m_iPointCount);
            }

            // Chart notification happens outside the lock and only when invalidateChart is true.
            if(invalidateChart)
                ChildPropertyChanged(this, this, 0, "");

            return m_iPointCount;
        }


        // The data cursor hands the chart's PointFloat (IDataCursor, as DataCursorXY/Polar/Smith call it); the search below works on the
        // engine point, so the interface member converts at the boundary (RDConv) and calls it.
        PointDouble3D ElvaRo.WPF.ChartingMVVM.DataCursor.IDataCursor<PointDouble3D>.findNearestSourcePoint(ElvaRo.WPF.ChartingMVVM.PointFloat position, ElvaRo.WPF.ChartingMVVM.DataCursor.DataCursor cursor, out ElvaRo.WPF.ChartingMVVM.PointFloat nearest, out float score)
        {
            // Converts the cursor position into the rendering point type, runs the search and
            // converts the found pixel location back.
            ElvaRo.RenderingDefinitions.PointFloat nearestRD;
            PointDouble3D result = FindNearestSourcePointRD(ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(position), cursor, out nearestRD, out score);
            nearest = ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(nearestRD);
            return result;
        }
        /// <summary>
        /// Used by the data cursor class.
        /// </summary>
        private PointDouble3D FindNearestSourcePointRD(RenderingDefinitions.PointFloat ptScreenLocationParam, DataCursor.DataCursor cursor, out RenderingDefinitions.PointFloat ptNearestPixelLocation, out float fMouseCursorToNearestPointDistanceInPixels)
        {
            // The outputs start as a NaN location and zero distance, which is what the caller gets
            // when nothing is found.
            ptNearestPixelLocation = new RenderingDefinitions.PointFloat(float.NaN, float.NaN);
            fMouseCursorToNearestPointDistanceInPixels = 0;

            //in case of defferend available series is not visible on live chart
            int iPointIndex = -1;
            m_iNearestIndex = -1;
            // Disabled tracking or a hidden series returns an all-NaN point with m_iNearestIndex
            // at -1.
            if(m_bEnableCursorTracking == false || m_bVisible == false)
            {
                return new PointDouble3D(double.NaN, double.NaN, double.NaN);
            }

            PointDouble3D xyzNearestData = new PointDouble3D(double.NaN, double.NaN, double.NaN);
            PolarSeriesPoint[] tempPolarPoints = m_aPoints;
            xyzNearestData = new PointDouble3D(double.NaN, double.NaN, double.NaN);

            bool bLabelPointMatch = false;
            float fMinTotalDistance = float.MaxValue;


            // The point and line searches share fMinTotalDistance; without snapping, a point hit
            // also skips the segment search below.
            if(m_bPointsVisible)
            {
                // In snap mode the answer comes from SolveNearestDataPointByCoord, converted back
                // to a screen position, and is returned at once with a NaN third component; if
                // solving fails, the line search below still runs.
                if(m_chart.m_viewPolar.m_dataCursor.m_bSnapToNearestDataPoint)
                {
                    if(SolveNearestDataPointByCoord(ptScreenLocationParam.X, ptScreenLocationParam.Y, out double newNearestRelativeX, out double newNearestRelativeY))
                    {
                        var scr = m_axisPolar.ValueToCoordDouble(newNearestRelativeX, newNearestRelativeY, false);
                        ptNearestPixelLocation = new RenderingDefinitions.PointFloat(scr.X, scr.Y);
                        xyzNearestData = new PointDouble3D(newNearestRelativeX, newNearestRelativeY, double.NaN);
                        return xyzNearestData;
                    }
                }
                else
                {
                    //check if mouse cursor is over point
                    //(user can see point very close to point itself)
                    int incrementAfterHighlight = 0;
                    if(m_mouseHighlight != ElvaRo.WPF.ChartingMVVM.Highlight.None)
                    {
                        incrementAfterHighlight = 2;                        //i.e. make a tolerance
                    }

                    // Hit test against a box around each cached screen point: half the shape size
                    // plus half the border plus the tolerance. Width 8 and border 2 give 4 + 1 = 5
                    // pixels on each side, or 7 with highlighting. Point coordinates are truncated
                    // to int first, and a later matching point overrides an earlier one.
                    for(int i = 0; i < m_iPointCount; i++)
                    {
                        RenderingDefinitions.PointFloat p = m_PreCalculatedPF[i];
                        if(((int)p.X - ((m_pointStyle.m_dWidth / 2.0) + (m_pointStyle.m_dBorderWidth / 2.0) + incrementAfterHighlight)) < ptScreenLocationParam.X && ((int)p.X + ((m_pointStyle.m_dWidth / 2.0) + (m_pointStyle.m_dBorderWidth / 2.0) + incrementAfterHighlight)) > ptScreenLocationParam.X &&
                            ((int)p.Y - ((m_pointStyle.m_dHeight / 2.0) + (m_pointStyle.m_dBorderWidth / 2.0) + incrementAfterHighlight)) < ptScreenLocationParam.Y && ((int)p.Y + ((m_pointStyle.Height / 2.0) + (m_pointStyle.m_dBorderWidth / 2.0) + incrementAfterHighlight)) > ptScreenLocationParam.Y)
                        {
                            // On a hit the reported location is the cursor position itself, so the
                            // stored distance is 0 and the data values come straight from the
                            // point.
                            ptNearestPixelLocation = new RenderingDefinitions.PointFloat(ptScreenLocationParam.X, ptScreenLocationParam.Y);
                            xyzNearestData = new PointDouble3D(tempPolarPoints[i].m_Angle, tempPolarPoints[i].m_Amplitude, double.NaN);
                            fMinTotalDistance = MathRoutines.DistanceOfPoints(ptScreenLocationParam, ptNearestPixelLocation);
                            bLabelPointMatch = true;
                            m_iNearestIndex = i;
                        }
                    }
                }
            }

            // Line searches run over consecutive pairs of cached screen points, so with fewer than
            // two points they find nothing.
            if(m_bLineVisible)
            {
                //check if mouse cursor is inside a valid point.
                //this is limited to screen resultion; no interpolation is available,
                //i.e. the closest index is found
                //Y value is what user has defined to axis

                if(m_chart.m_viewPolar.m_dataCursor.m_bSnapToNearestDataPoint)
                {
                    // Snap mode picks the nearest vertex; ties go to the earlier vertex because p1
                    // is tested with <= and p2 with <. m_iNearestIndex keeps the segment's start
                    // index m, while iPointIndex holds the vertex index.
                    for(int m = 0; m < m_iPointCount - 1; m++)
                    {
                        var p1 = m_PreCalculatedPF[m];
                        var p2 = m_PreCalculatedPF[m + 1];

                        float fDistance1 = MathRoutines.DistanceOfPoints(p1, ptScreenLocationParam);
                        float fDistance2 = MathRoutines.DistanceOfPoints(p2, ptScreenLocationParam);

                        if(fDistance1 <= fMinTotalDistance)
                        {
                            fMinTotalDistance = fDistance1;
                            ptNearestPixelLocation = p1;
                            iPointIndex = m; //new value to absIndex
                            m_iNearestIndex = m;
                        }

                        if(fDistance2 < fMinTotalDistance)
                        {
                            fMinTotalDistance = fDistance2;
                            ptNearestPixelLocation = p2;
                            iPointIndex = m + 1; //new value to absIndex
                            m_iNearestIndex = m;
                        }
                    }
                }
                else if(bLabelPointMatch == false)
                {
                    for(int i = 0; i < m_iPointCount - 1; i++)
                    {
                        var p1 = m_PreCalculatedPF[i];
                        var p2 = m_PreCalculatedPF[i + 1];

                        // The squared distance to the segment and its nearest point correctP are
                        // computed; when that is a number smaller than the best so far, the
                        // nearest spot on the segment becomes the result and iPointIndex stays
                        // unchanged.
                        float fDistance = MathRoutines.RDPointDistanceFromLineSquared(p1, p2, ptScreenLocationParam, out RenderingDefinitions.PointFloat correctP, out _);

                        if(!float.IsNaN(fDistance) && fDistance < fMinTotalDistance)
                        {
                            if(fDistance < fMinTotalDistance)
                            {
                                fMinTotalDistance = fDistance;
                                ptNearestPixelLocation = new RenderingDefinitions.PointFloat(correctP.X, correctP.Y);
                                m_iNearestIndex = i;
                            }
                        }
                        else
                        {
                            // Otherwise the segment's end points are compared by plain distance,
                            // with the same tie rule as the snap branch.
                            float fDistancep1ToMouseCursor = MathRoutines.DistanceOfPoints(p1, ptScreenLocationParam);
                            float fDistancep2ToMouseCursor = MathRoutines.DistanceOfPoints(p2, ptScreenLocationParam);

                            if(fDistancep1ToMouseCursor <= fMinTotalDistance)
                            {
                                fMinTotalDistance = fDistancep1ToMouseCursor;
                                ptNearestPixelLocation = p1;
                                iPointIndex = i;
                                m_iNearestIndex = i;
                            }

                            if(fDistancep2ToMouseCursor < fMinTotalDistance)
                            {
                                fMinTotalDistance = fDistancep2ToMouseCursor;
                                ptNearestPixelLocation = p2;
                                iPointIndex = i + 1;
                                m_iNearestIndex = i;
                            }
                        }
                    }
                }
            }




            // On any match the chosen pixel is converted back to angle and amplitude through the
            // axis; the third component carries iPointIndex, which is -1 unless a line search
            // picked a vertex. With no match the NaN point built above is returned.
            if(fMinTotalDistance < float.MaxValue)
            {
                var cdc = m_axisPolar.CoordToValue(ElvaRo.Common.InternalExtensions.InternalExtensions.ToChart(ptNearestPixelLocation), false);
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

        /// <summary>
        /// Defaults to Center, matching the initial m_centerClipping, so the first real change is
        /// the first value other than Center.
        /// </summary>
        public static readonly DependencyProperty CenterClippingProperty =
            DependencyProperty.Register(
                "CenterClipping",
                typeof(CenterClipping),
                typeof(SeriesBasePolar),
                new PropertyMetadata(ElvaRo.WPF.ChartingMVVM.CenterClipping.Center,
                new PropertyChangedCallback(OnCenterClippingPropertyChanged)));

        /// <summary>
        /// Defaults to null; the change callback swaps a null for an empty array, so m_aPoints is
        /// never null after it runs.
        /// </summary>
        public static readonly DependencyProperty PointsProperty =
            DependencyProperty.Register(
                "Points",
                typeof(PolarSeriesPoint[]),
                typeof(SeriesBasePolar),
                new PropertyMetadata(null,
                new PropertyChangedCallback(OnPointsPropertyChanged)));

        /// <summary>
        /// Shares its change callback with PointLineSeries3D; AddPoints and OnPointsPropertyChanged
        /// write the count through SetCurrentValue.
        /// </summary>
        public static readonly DependencyProperty PointCountProperty =
            DependencyProperty.Register(
                "PointCount",
                typeof(int),
                typeof(SeriesBasePolar),
                new PropertyMetadata(0,
                new PropertyChangedCallback(Series3D.PointLineSeries3D.OnPointCountPropertyChanged)));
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

        /// <summary>
        /// Stores the new index and, when the series is attached to a chart, resolves it at once:
        /// -1 detaches the axis, an index in range selects that axis, and any other value throws.
        /// The chart is invalidated only when the axis reference actually changed. Without a chart
        /// only the index is stored, and SetSubNodeOwners resolves it later.
        /// </summary>
        internal static void OnAssignPolarAxisIndexPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            SeriesBasePolar polarseries = ((SeriesBasePolar)d);

            polarseries.m_iAssignPolarAxisIndex = (int)e.NewValue;

            if(polarseries.m_chart != null)
            {
                AxisPolar originalAxis = polarseries.m_axisPolar;

                if(polarseries.m_iAssignPolarAxisIndex == -1)
                {
                    polarseries.m_axisPolar = null;
                }
                else if(polarseries.m_iAssignPolarAxisIndex >= 0 && polarseries.m_iAssignPolarAxisIndex < polarseries.m_chart.m_viewPolar.m_listAxesPolar.Count)
                {
                    polarseries.m_axisPolar = polarseries.m_chart.m_viewPolar.m_listAxesPolar[polarseries.m_iAssignPolarAxisIndex];
                }
                else
                {
                    throw new Exception("PolarSeries2D.AssignPolarAxisIndexProperty changed: this PolarSeries2D object does not have a valid AxisPolar index. Index assignment failed.");
                }

                if(polarseries.m_axisPolar != originalAxis)
                {
                    polarseries.InvalidateChart(96u, null);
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
            // Invalidates only when SetCenterClipping reports a real change, so setting the same
            // value again triggers no redraw.
            if((d as SeriesBasePolar).SetCenterClipping((CenterClipping)e.NewValue))
            {
                (d as SeriesBasePolar).InvalidateChart(0u, null);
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

            // Runs under the data lock so it cannot interleave with AddPoints; assigning the array
            // the series already holds is a no-op, which AddPoints relies on.
            lock (series.m_lockDataPoints)
            {
                PolarSeriesPoint[] points = (PolarSeriesPoint[])e.NewValue;
                if (series.m_aPoints == points)
                {
                    return;
                }

                // The new array is kept by reference, so later edits the caller makes to it reach
                // the series; its full length becomes the point count.
                if (points != null)
                {
                    series.m_aPoints = points;
                }
                else
                {
                    series.m_aPoints = new PolarSeriesPoint[0];
                }
                series.m_iPointCount = series.m_aPoints.Length;

                series.SetCurrentValue(PointCountProperty, series.m_iPointCount);
            }

            // Invalidation happens after the lock is released.
            series.InvalidateChart(32u, null);
        }

        [Description("Gets point count stored in the Points array. This is a dependency property.")]
        public int PointCount
        {
            // Read-only from outside; the value mirrors m_iPointCount through the SetCurrentValue
            // calls.
            get
            {
                return (int)GetValue(PointCountProperty);
            }
        }

    }
}
