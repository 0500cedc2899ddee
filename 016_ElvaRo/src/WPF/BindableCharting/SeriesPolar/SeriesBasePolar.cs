using ElvaRo.WPF.BindableCharting.SeriesRound;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.DataCursor;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using ElvaRo.WPF.BindableCharting.Views.ViewPolar;
using ElvaRo.WPF.BindableCharting.Views.ViewRound;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.BindableCharting.SeriesPolar
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using LinePattern = ElvaRo.RenderingDefinitions.LinePattern;
    using LineAntialias = ElvaRo.RenderingDefinitions.LineAntialias;
	/// <summary>
	/// <para>Base class for building <b>Polar series</b>.</para>
	/// <para>Please use <b>PolarSeriesPoint</b> class as points and <see cref="T:PolarSeriesPointCollection"/> as points' <see cref="P:SeriesBasePolar.Points"/> collection as they basically just wrap the basemost series point classes to more explicit and descriptive wrappers.</para>
	/// <para>Following series types are basic derivatives from <b>SeriesBasePolar</b>, with both including the base class' <see cref="P:SeriesBasePolar.Points"/> point collection but not adding any other members.</para>
	/// <para>So <b>SeriesBasePolar</b> and its derivatives don't add any other point representation or storage members (i.e. you'll just use the base series point collection <see cref="P:SeriesBasePolar.Points"/> with all derivative series types). Derivative series classes may add their own style definition members though (e.g. <b>AreaSeriesPolar</b> adds the <b>FillColor</b> property).</para>
	/// </summary>
	[Serializable]
	[Description("PolarSeries base class.")]
	public abstract class SeriesBasePolar : SeriesBaseRound, IDisposable, IDataCursor<PointDouble3D>
	{
		/// <summary>Dependency property for <see cref="P:SeriesBasePolar.AssignPolarAxisIndex"/>.</summary>
		public static readonly DependencyProperty AssignPolarAxisIndexProperty = DependencyProperty.Register("AssignPolarAxisIndex", typeof(int), typeof(SeriesBasePolar), new PropertyMetadata(0, AssignPolarAxisIndexChanged));
		/// <summary>Defines how the series should be clipped at the center of the graph. This is a dependency property.</summary>
		public static readonly DependencyProperty CenterClippingProperty = DependencyProperty.Register("CenterClipping", typeof(CenterClipping), typeof(SeriesBasePolar), new PropertyMetadata(CenterClipping.Center, CenterClippingChanged));
		/// <summary>
		/// Dependency property for <see cref="P:SeriesBasePolar.Points"/>.
		/// </summary>
		public static readonly DependencyProperty PointsProperty = DependencyProperty.Register("Points", typeof(PolarSeriesPointCollection), typeof(SeriesBasePolar), new PropertyMetadata(null, PointsChanged));

		internal PolarSeriesPointCollection m_aPoints;
		/// <summary>Pre-calculated Cartesian coordinates of points.</summary>
		internal PointFloat[] m_PreCalculatedPF = new PointFloat[0];


		/// <summary>Gets or sets index of polar axis assigned to this series. Give -1 when you don't want to assign it yet to any axis. This is a dependency property.</summary>
		/// <value>The assign polar axis index.</value>
		[Description("Gets or sets index of polar axis assigned to this series. Give -1 when you don't want to assign it yet to any axis. This is a dependency property.")]
		public int AssignPolarAxisIndex { get { return (int)GetValue(AssignPolarAxisIndexProperty); } set { SetValue(AssignPolarAxisIndexProperty, value); } }
		private CenterClipping m_CenterClipping = CenterClipping.Center;
		/// <summary>Gets or sets the center clipping.</summary>
		/// <value>The center clipping.</value>
		[Description("Defines how the series should be clipped at the center of the graph. This is a dependency property.")]
		public CenterClipping CenterClipping { get { return m_CenterClipping; } set { SetValue(CenterClippingProperty, value); } }
		/// <summary>
		/// Gets or sets the series' <see cref="T:PolarSeriesPointCollection"/> points. This is a dependency property.
		/// </summary>
		/// <value>The points.</value>
		[Description("Gets or sets series points. This is a dependency property.")]
		public PolarSeriesPointCollection Points { get { return GetValue(PointsProperty) as PolarSeriesPointCollection; } set { SetValue(PointsProperty, value); } }

		/// <summary>Basic constructor. Nothing of interest really gets constructed here.
		/// This class is not usable on itself, it just exposes common stuff for all the derivatives.</summary>
		protected SeriesBasePolar()
			: base()
		{

		}
		protected SeriesBasePolar(ViewPolar owner, AxisPolar axisPolar)
			: base(owner)
		{
			m_axisPolar = axisPolar;
			if (axisPolar != null && owner != null)
			{
				// IndexOf returns -1 when the axis does not belong to this view, which then means
				// the series is unassigned.
				m_iAssignPolarAxisIndex = owner.m_listAxesPolar.IndexOf(axisPolar);
			}
			else
			{
				m_iAssignPolarAxisIndex = 0;
			}
			// SetCurrentValue stores the resolved index without replacing any binding the caller
			// may set on the property.
			SetCurrentValue(AssignPolarAxisIndexProperty, m_iAssignPolarAxisIndex);
		}

		internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
		{
			bool retBool = base.SetSubNodeOwners(ownerNode);

			// The axis is resolved from the index only when no axis was given yet and the chart
			// reference is valid; a negative index means the series is not assigned to any axis.
			if (m_axisPolar == null && m_chart.IsValidRef(false) && 0 <= m_iAssignPolarAxisIndex)
			{
				ViewPolar viewPolarOwner = ownerNode as ViewPolar;
				if (viewPolarOwner != null)
				{
					m_axisPolar = viewPolarOwner.m_listAxesPolar[m_iAssignPolarAxisIndex];
					retBool = true;
				}
			}

			// uiOwner is read from m_owner just before the comparison, so the owner-change test is
			// always false and this branch effectively runs only when no axis is resolved yet.
			IChartNodeInt uiOwner = m_owner;
			if ((m_iAssignPolarAxisIndex >= 0 && uiOwner != m_owner) || (m_axisPolar == null))
			{  // If owner view has changed, the axis requires updating
				if (m_chart == null)
				{
					return false;
				}
				// The count check keeps an index beyond the chart's polar axis list from throwing;
				// in that case the series stays without an axis.
				if (m_iAssignPolarAxisIndex >= 0 && m_chart.m_viewPolar.m_listAxesPolar != null && m_chart.m_viewPolar.m_listAxesPolar.Count > m_iAssignPolarAxisIndex)
				{
					m_axisPolar = m_chart.m_viewPolar.m_listAxesPolar[m_iAssignPolarAxisIndex];
					retBool = true;
				}	
			}

			return retBool;
		}

		/// <summary>
		/// Whether custom line point colors and shaping are in use.
		/// </summary>
		protected virtual bool IsCustomLinePointColorsAndShapingSubscribedTo()
		{
			return false;
		}

		internal virtual int[] GetCustomLinePointColorsAndShaping(ref PointFloat[] coords, bool canModifyCoords, bool canModifyColors, ref int[] dataPointIndices)
		{
			return null;
		}

		internal override void RebuildDrawData(double ignored)
		{
			if (m_axisPolar == null || m_lineStyle == null || m_pointStyle == null || m_title == null)
				return;
			// With zero points the previous draw data is kept and the dirty flag is left set,
			// because this return happens before the dispose calls.
			if (m_iActualPointCount < 1)
				return;

			DrawData.DisposeAndNull(ref m_ddAreaData);
			DrawData.DisposeAndNull(ref m_ddLineData);
			DrawData.DisposeAndNull(ref m_ddpointData);

			int iRealPointCount = m_iActualPointCount;
			PointFloat[] pf;
			double dValueToCoordDiscarded, dAmpToCoordScaler;
			m_axisPolar.GetValueToCoordConversionValues(out dValueToCoordDiscarded, out dAmpToCoordScaler);

			bool bLineClosed = false;
			bool isArea = false;
			if (this is PointLineSeriesPolar)
			{
				bLineClosed = (this as PointLineSeriesPolar).m_bClosedLine;
			}
			else if (this is AreaSeriesPolar)
			{
				isArea = true;
				bLineClosed = true;
			}
			// A closed line or an area needs one extra slot so that the first point can be
			// repeated at the end. For example, 5 data points give 6 coordinates.
			if (bLineClosed)
				iRealPointCount++;

			PolarColorStyle enumPlotStyle = this.ColorStyle;
			// Paletted coloring needs at least one palette step; with no palette, or an empty one,
			// the series falls back to the plain line style and no palette index array is
			// allocated.
			if (m_palette == null || m_palette.Steps.Count == 0)
				enumPlotStyle = PolarColorStyle.LineStyle;

			pf = new PointFloat[iRealPointCount];

			float[] indicesForPalettedColoring = null;
			if (enumPlotStyle != PolarColorStyle.LineStyle)
				indicesForPalettedColoring = new float[iRealPointCount];

			int i = 0;

			float fX = 0;
			float fY = 0;

			// The cache is reallocated only when the point count changes, so its length always
			// equals m_iActualPointCount after this point, which the cursor code relies on.
			if (m_PreCalculatedPF == null || m_PreCalculatedPF.Length != m_iActualPointCount)
				m_PreCalculatedPF = new PointFloat[m_iActualPointCount];
			for (i = 0; i < m_iActualPointCount; i++)
			{
				PolarSeriesPoint pt = m_aPoints[i];
				float fX0, fY0;

				// When clipping is on and the axis is not reversed, amplitudes below the amplitude
				// that maps to half the grid diameter are drawn at that limit amplitude instead,
				// so the line never crosses the center. Such clipped points are not written into
				// m_PreCalculatedPF, so that slot keeps whatever value it held before.
				if (CenterClipping != CenterClipping.None && !m_axisPolar.AmplitudeReversed && pt.Amplitude < m_axisPolar.m_dGridDiameterMax / 2 / -dAmpToCoordScaler + m_axisPolar.m_dMaxAmplitude)
				{
					m_axisPolar.ValueToCoord(pt.Angle, m_axisPolar.m_dGridDiameterMax / 2 / -dAmpToCoordScaler + m_axisPolar.m_dMaxAmplitude, dValueToCoordDiscarded, dAmpToCoordScaler, out fX0, out fY0, false);
				}
				else if (CenterClipping != CenterClipping.None && m_axisPolar.AmplitudeReversed && pt.Amplitude > m_axisPolar.m_dGridDiameterMax / 2 / dAmpToCoordScaler + m_axisPolar.m_dMinAmplitude)
				{
					// Mirror of the clip above for a reversed amplitude axis: here the limit is
					// measured from the minimum amplitude and the comparison is "greater than",
					// because larger amplitudes lie toward the center.
					m_axisPolar.ValueToCoord(pt.Angle, m_axisPolar.m_dGridDiameterMax / 2 / dAmpToCoordScaler + m_axisPolar.m_dMinAmplitude, dValueToCoordDiscarded, dAmpToCoordScaler, out fX0, out fY0, false);
				}
				else
				{
					m_axisPolar.ValueToCoord(pt.Angle, pt.Amplitude, dValueToCoordDiscarded, dAmpToCoordScaler, out fX0, out fY0, false);
					// Only unclipped points refresh the cached coordinates used by cursor hit
					// testing; clipped points keep their previous cached value, or zero if the
					// array was just reallocated.
					m_PreCalculatedPF[i].X = fX0;
					m_PreCalculatedPF[i].Y = fY0;
				}

				// The sums are used only to place the title at the centroid of the drawn points,
				// which includes the clipped positions. For example, three points at x = 10, 20
				// and 30 give a title x of 20.
				fX += fX0; fY += fY0;

				pf[i].X = fX0; pf[i].Y = fY0;

				if (enumPlotStyle == PolarColorStyle.PalettedByAmplitude)
					indicesForPalettedColoring[i] = (float)pt.Amplitude;
				else if (enumPlotStyle == PolarColorStyle.PalettedByAngle)
					indicesForPalettedColoring[i] = (float)pt.Angle;
				else if (enumPlotStyle == PolarColorStyle.PalettedByValue)
					indicesForPalettedColoring[i] = (float)pt.Value;
			}

			m_bPointsPrecalculated = true;

			// m_iActualPointCount is at least 1 here, so this division cannot be by zero.
			if (m_title.m_bVisible)
				m_titleLocation = new ElvaRo.WPF.BindableCharting.PointFloat(fX / m_iActualPointCount, fY / m_iActualPointCount);

			// After the loop i equals m_iActualPointCount, which is the extra slot reserved above
			// for a closed line.
			if (bLineClosed)
				pf[i] = pf[0];

			if (isArea)
			{
				m_ddAreaData = m_chart.m_rd.MakeCenteredTriangleDrawData(m_axisPolar.DrawCenter, pf, ((AreaSeriesPolar)(this)).m_fillColor, m_axisPolar.m_bReversed);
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
					dataPointIdxs = new int[pf.Length];
					for (int idxData = 0; idxData < dataPointIdxs.Length; idxData++)
					{
						dataPointIdxs[idxData] = idxData;
					}
				}
				// When custom shaping is subscribed to, the index array maps each output
				// coordinate back to its data index, since the callback may change the coordinates
				// and the colors.
				int[] aiColorArg = GetCustomLinePointColorsAndShaping(ref pf, bUsePerpendicularAveragingForPointNormals, bReverseLineDirection, ref dataPointIdxs);

				bool useSimpleLineRendering = true;
				// Per-point colors combined with a width above 1 force segment-by-segment
				// rendering.
				if (aiColorArg != null && m_lineStyle.m_dWidth > 1)
				{
					// In any case some of the points has different line width that the rest, have to use more complex rendering
					// because otherwise thin lines follow the thick line style and they get rendered too wide
					useSimpleLineRendering = false;
				}

				if (m_bLineVisible)
				{
					DrawData dd = null;
					if(useSimpleLineRendering)
						m_chart.m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref dd, pf,
													  false, (float)m_lineStyle.m_dWidth + fExtraDrawSize,
													  (LinePattern)m_lineStyle.m_enumPattern,
													  m_lineStyle.m_iPatternScale,
													  (LineAntialias)m_lineStyle.m_enumAntiAliasing, m_lineStyle.m_color.ToArgb(),
													  m_lineStyle.m_enumJointMitering, false, false, aiColorArg);
					else
					{
						// Splitting the polyline into separate segments, with matching colors,
						// lets each segment keep its own width instead of inheriting the thick
						// joined line.
						PointFloat[] pathCoordPoints = Tools2D.SeparatePolylineSegmentCoordinates(pf);
						int[] aiTmp = Tools2D.SeparatePolylineSegmentColors(aiColorArg);
						m_chart.m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref dd, pathCoordPoints,
													  false, (float)m_lineStyle.m_dWidth + fExtraDrawSize,
													  (LinePattern)m_lineStyle.m_enumPattern,
													  m_lineStyle.m_iPatternScale,
													  (LineAntialias)m_lineStyle.m_enumAntiAliasing, m_lineStyle.m_color.ToArgb(),
													  m_lineStyle.m_enumJointMitering, true, false, aiTmp);
					}
					m_ddLineData = dd;
				}
			}
			else if (m_bLineVisible)
			{
				m_chart.m_rd.MakeLineDrawData(ref m_ddLineData, pf, false, (float)m_lineStyle.m_dWidth + fExtraDrawSize,
									   (LinePattern)m_lineStyle.m_enumPattern, m_lineStyle.m_iPatternScale,
									   (LineAntialias)m_lineStyle.m_enumAntiAliasing, m_lineStyle.m_color.ToArgb(),
									  m_lineStyle.m_enumJointMitering, true, false, indicesForPalettedColoring);
			}

			if (m_bPointsVisible)
			{
				if (m_pointStyle.m_enumShape == Shape.Bitmap)
				{
					// A negative texture id or a disposed texture means the bitmap must be
					// uploaded again before any point shape can refer to it.
					if (m_pointStyle.m_texture < 0 || m_chart.m_rd.IsTextureDisposed(m_pointStyle.m_texture))
					{
						m_pointStyle.m_texture = m_chart.m_rd.CreateTexture(m_pointStyle.m_bitmapData, m_pointStyle.m_iBitmapAlphaLevel);
					}
				}
				PointShapeData pointShapeData = m_pointStyle.ToPointShapeData();
				// Point shape data need to be created only once in case we are using bitmap shape -> create it
				if (m_pointStyle.m_enumShape == Shape.Bitmap && pointShapeData.textureID < 0 && m_pointStyle.m_bitmapData != null)
				{
					pointShapeData.textureID = m_chart.m_rd.CreateTexture(m_pointStyle.m_bitmapData, m_pointStyle.m_iBitmapAlphaLevel);

					if (m_pointStyle.m_bUseImageSize)
					{
						pointShapeData.width = m_pointStyle.m_iBitmapImageWidth;
						pointShapeData.height = m_pointStyle.m_iBitmapImageHeight;
					}
				}
				if (IsHighlighted())
				{
					ColorRD hlGrad;
					if (m_mouseHighlight == Highlight.Blink)
					{
						// Counts the blink effect as active for this frame so the chart keeps
						// animating while the highlight lasts.
						m_chart.m_iActiveEffectCount++;
						hlGrad = m_chart.m_colorBlinkGradient;
					}
					else
					{
						hlGrad = DefaultColors.SimpleHighlightGradient.ToColorRD();
					}
					pointShapeData.color1 = m_pointStyle.m_color1.CalculateGradient(hlGrad, 50).Color;
					pointShapeData.color2 = m_pointStyle.m_color1.CalculateGradient(hlGrad, 50).Color;
					pointShapeData.color3 = m_pointStyle.m_color1.CalculateGradient(hlGrad, 50).Color;
					pointShapeData.colorBitmapTint = m_pointStyle.m_colorBitmapImageTint.CalculateGradient(hlGrad, 50).Color;
					// Highlighted points grow by 2 pixels; the cursor hit test adds the same
					// margin of 2 when mouse highlighting is on.
					pointShapeData.width += 2;
					pointShapeData.height += 2;
				}
				m_chart.m_rd.MakeShapeListDrawData(ref m_ddpointData, pf, pointShapeData, !m_bUserInteraction, false);
			}
			// Reached only when every early-return check passed, so a skipped rebuild leaves the
			// draw data marked dirty.
			m_bIsDrawDataDirty = false;
		}
		/// <summary>
		/// Solves the nearest data point by coordinates.
		/// </summary>
		/// <param name="xCoordinate">The x coordinate.</param>
		/// <param name="yCoordinate">The y coordinate.</param>
		/// <param name="nearestAngleValue">The nearest angle value.</param>
		/// <param name="nearestAmplitudeValue">The nearest amplitude value.</param>
		/// <returns></returns>
		public bool SolveNearestDataPointByCoord(double xCoordinate, double yCoordinate, out double nearestAngleValue, out double nearestAmplitudeValue)
		{
			ViewRoundBase view = null;
			AxisPolar axis = m_axisPolar;
			if (axis != null)
				view = axis.m_ViewBase;

			// Without an axis or a view, both outputs are NaN and the method returns false.
			bool success = false;
			if (view != null)
			{
				double nearestDistance = 0;
				view.FindClosestDataPoint(new PointFloat((float)xCoordinate, (float)yCoordinate), this, out nearestDistance, out nearestAngleValue, out nearestAmplitudeValue);

				// A NaN distance from the view means no point was found.
				return !double.IsNaN(nearestDistance);
			}
			nearestAngleValue = double.NaN;
			nearestAmplitudeValue = double.NaN;
			return success;
		}

		/// <summary>Finds the maximum and minimum amplitude values for data in specified angle range.</summary>
		/// <param name="minAmplitude">The minimum amplitude.</param>
		/// <param name="maxAmplitude">The maximum amplitude.</param>
		/// <param name="minAngle">The minimum angle.</param>
		/// <param name="maxAngle">The maximum angle.</param>
		/// <returns>
		///   <c>true</c> if any data point values within given value range were found, <c>false</c> otherwise.
		/// </returns>
		public override bool GetMinMaxFromAngleRange(out double minAmplitude, out double maxAmplitude, double minAngle, double maxAngle)
		{
			// Assumes the points are sorted by ascending angle: the scan skips points below
			// minAngle and stops at the first point above maxAngle.
			int i = 0;
			for (; i < m_iActualPointCount; i++)
				if (m_aPoints[i].Angle >= minAngle) break;
			// If no point falls in the range, the outputs stay at double.MaxValue and
			// double.MinValue and the method returns false.
			double minAmp = double.MaxValue;
			double maxAmp = double.MinValue;
			double tmpFloat;
			bool gotValues = false;
			for (int j = i; j < m_iActualPointCount; j++)
			{
				if (m_aPoints[j].Angle > maxAngle) break;
				tmpFloat = m_aPoints[j].Amplitude;
				if (tmpFloat > maxAmp) maxAmp = tmpFloat;
				if (tmpFloat < minAmp) minAmp = tmpFloat;
				gotValues = true;
			}
			minAmplitude = minAmp;
			maxAmplitude = maxAmp;
			return gotValues;
		}
		/// <summary>Finds the maximum and minimum Y values for data in specified X (angle) range.</summary>
		/// <param name="yMin">The minimum Y.</param>
		/// <param name="yMax">The maximum Y.</param>
		/// <param name="xRangeMin">The X range minimum.</param>
		/// <param name="xRangeMax">The X range maximum.</param>
		/// <returns>
		///   <c>true</c> if any data point values within given value range were found, <c>false</c> otherwise.
		/// </returns>
		public override bool GetMinMaxFromXRange(out double yMin, out double yMax, double xRangeMin, double xRangeMax)
		{
			return GetMinMaxFromAngleRange(out yMin, out yMax, xRangeMin, xRangeMax);
		}

		internal override bool IsTitleShownInLegendBox(out string titleText)
		{
			if (m_title != null)
				titleText = m_title.m_strTitleText;
			else
				titleText = null;
			return m_bShowInLegendBox;
		}

		private bool SetCenterClipping(CenterClipping value)
		{
			// Returns false for an unchanged value, so the caller can skip invalidating the chart.
			if (value == m_CenterClipping) return false;
			m_CenterClipping = value;
			m_bIsDrawDataDirty = true;
			return true;
		}

		/// <summary>
		/// Saves to CSV.
		/// </summary>
		/// <param name="file">The file.</param>
		/// <param name="separator">The separator.</param>
		/// <returns></returns>
		public virtual bool SaveToCSV(string file, SeparatorCSV separator)
		{
			bool success = false;
			// The existing file is removed first, so if writing fails the old contents are already
			// gone.
			ChartTools.DeleteFile(file);
			using (System.IO.StreamWriter writer = System.IO.File.CreateText(file))
			{
				// With no point collection the file still gets created, empty and without a
				// header, and the method reports success.
				if (m_aPoints != null)
				{
					PolarSeriesPoint point;
					char valueSeparator, decimalSeparator;
					ChartTools.GetCSVSeparatorChars(separator, out valueSeparator, out decimalSeparator);

					// The header row uses the same value separator as the data rows.
					writer.WriteLine("Angle" + valueSeparator.ToString() + "Amplitude");

					string line;
					for (int i = 0; i < m_iActualPointCount; i++)
					{
						point = m_aPoints[i];
						line = string.Format("{0}" + valueSeparator.ToString() + "{1}", ChartTools.FormatValueForCSV(point.Angle, decimalSeparator), ChartTools.FormatValueForCSV(point.Amplitude, decimalSeparator));
						writer.WriteLine(line);
					}
				}
				success = true;
			}
			return success;
		}

		/// <summary>
		/// Loads from CSV.
		/// </summary>
		/// <param name="file">The file.</param>
		/// <param name="separator">The separator.</param>
		/// <returns></returns>
		public virtual bool LoadFromCSV(string file, SeparatorCSV separator)
		{
			char valueSeparator;

			bool success = ChartTools.FileReadyForAccess(file);
			if (!success)
				return false;

			List<PolarSeriesPoint> listPoints = new List<PolarSeriesPoint>();
			char decimalSeparator;
			ChartTools.GetCSVSeparatorChars(separator, out valueSeparator, out decimalSeparator);

			try
			{
				ChartTools.CSVLoadHelperMethod loadHelperDelegate = delegate(string line)
				{
					// Separate all parts of the line by using separator
					string[] parts = line.Split(valueSeparator);

					// Check that there are right amounts of parts
					if (parts.Length != 2) { return false; }

					PolarSeriesPoint point = new PolarSeriesPoint();
					point.Angle = ParseDouble(parts[0]);
					point.Amplitude = ParseDouble(parts[1]);
					listPoints.Add(point);
					return true;
				};

				Tuple<bool, int> returns = ChartTools.LoadFromCSVHelper(file, separator, loadHelperDelegate);

				// Points are replaced only when the whole load succeeds; on failure the series
				// keeps its old points.
				if (returns.Item1)
				{
					// Clear existing points and add new ones
					Points.Clear();
					Points.AddRange(listPoints);
					this.UpdatePrecalculatedPoints();
					return true;
				}
				success = false;
			}
			catch
			{
				success = false;
			}

			return success;
		}

		#region Change callbacks

		/// <summary>
		/// Assigns the polar axis index changed.
		/// </summary>
		/// <param name="d">The d.</param>
		/// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		/// <exception cref="System.Exception">Invalid polar axis index</exception>
		internal static void AssignPolarAxisIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBasePolar sbp = (SeriesBasePolar)d;
			// The index is stored even while the chart reference is invalid, so it can be resolved
			// later in SetSubNodeOwners.
			sbp.m_iAssignPolarAxisIndex = (int)e.NewValue;
			if (sbp.m_chart.IsValidRef(false))
			{
				AxisPolar oldAxis = sbp.m_axisPolar;
				// -1 detaches the series from any axis; any other index outside the axis list
				// throws.
				if (sbp.m_iAssignPolarAxisIndex == -1)
					sbp.m_axisPolar = null;
				else if (sbp.m_iAssignPolarAxisIndex >= 0 && sbp.m_iAssignPolarAxisIndex < sbp.m_chart.m_viewPolar.m_listAxesPolar.Count)
					sbp.m_axisPolar = sbp.m_chart.m_viewPolar.m_listAxesPolar[sbp.m_iAssignPolarAxisIndex];
				else
					throw new Exception("Invalid polar axis index");

				// The chart is redrawn only when the resolved axis actually changes.
				if (sbp.m_axisPolar != oldAxis)
					sbp.InvalidateChart(96u, null);
			}
		}

		private static void CenterClippingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBasePolar sbp = d as SeriesBasePolar;
			if (sbp.SetCenterClipping((CenterClipping)e.NewValue))
				sbp.InvalidateChart(0, null);
		}

		internal static void PointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SeriesBasePolar sb = d as SeriesBasePolar;
			PolarSeriesPointCollection oldCollection = e.OldValue as PolarSeriesPointCollection;
			PolarSeriesPointCollection newCollection = e.NewValue as PolarSeriesPointCollection;
			// Both values being the same object means the collection reported a change in place.
			// The chart is invalidated only when the item count is unchanged and callbacks are not
			// suppressed; this path assumes the collection is not null.
			if (oldCollection == newCollection)
			{
				if (newCollection.m_iPreviousCount == newCollection.Count && !newCollection.m_bIgnoreChangedCallback)
				{
					sb.InvalidateChart(32u, null);
				}
			}
			else
			{
				if (oldCollection != null)
				{
					// The old collection is detached from this series and unsubscribed, so its
					// later edits no longer update this series.
					oldCollection.m_ownerWeakReference.Target = null;
					oldCollection.UnsubscribeFromCollectionChanged();
				}
				if (newCollection != null)
				{
					newCollection.m_ownerWeakReference.Target = sb;
					newCollection.SubscribeToCollectionChanged();
					// The point count is copied here and afterwards kept in step by the
					// collection's change handler.
					sb.m_iActualPointCount = newCollection.Count;
				}
				else
				{
					sb.m_iActualPointCount = 0;
				}
				sb.m_aPoints = newCollection;
				sb.InvalidateChart(32u, null);
			}
		}
		#endregion

		#region IDataCursor implementation

		/// <summary>
		/// Gets the nearest data point.
		/// </summary>
		/// <param name="pos">The position.</param>
		/// <param name="cursor">The cursor.</param>
		/// <param name="screenCoordinates">The screen coordinates.</param>
		/// <param name="distance">The distance.</param>
		/// <returns></returns>
		// IDataCursor takes the public PointFloat; the search (GetNearestDataPointRD) works in the engine's.
		PointDouble3D IDataCursor<PointDouble3D>.GetNearestDataPoint(ElvaRo.WPF.BindableCharting.PointFloat pos, global::ElvaRo.WPF.BindableCharting.DataCursor.DataCursor cursor, out ElvaRo.WPF.BindableCharting.PointFloat screenCoordinates, out float distance)
		{
		    PointDouble3D value = GetNearestDataPointRD(pos.ToRenderingType(), cursor, out ElvaRo.RenderingDefinitions.PointFloat coord, out distance);
		    screenCoordinates = coord.ToChartType();
		    return value;
		}

		private PointDouble3D GetNearestDataPointRD(PointFloat pos, DataCursor.DataCursor cursor, out PointFloat screenCoordinates, out float distance)
		{
			screenCoordinates = new PointFloat(float.NaN, float.NaN);
			distance = 0;
			double pointNumber = -1;

			// Hidden series, or series with cursor tracking off, never match and return NaN in all
			// components.
			if (!m_bEnableCursorTracking || !m_bVisible)
				return new PointDouble3D(double.NaN, double.NaN, double.NaN);

			PointDouble3D result = new PointDouble3D(double.NaN, double.NaN, double.NaN);

			PolarSeriesPointCollection points = m_aPoints;
			result = new PointDouble3D(double.NaN, double.NaN, double.NaN);

			bool foundSomething = false;

			float fCurrentFloatDistance = float.MaxValue;

			if (m_bPointsVisible)
			{
				// With snapping on, the view's nearest-point search is used and its result is
				// returned immediately, before any line test.
				if (m_chart.m_viewPolar.m_dataCursor.m_bSnapToNearestDataPoint)
				{
					// snapto means trying to solve the closest plot overall, must go through all points to find
					double nearestAngleValue;
					double nearestAmplitudeValue;
					if (SolveNearestDataPointByCoord(pos.X, pos.Y, out nearestAngleValue, out nearestAmplitudeValue))
					{
						PointFloat pixelPoint = m_axisPolar.ValueToCoordDouble(nearestAngleValue, nearestAmplitudeValue, false).ToRenderingType();
						screenCoordinates = new PointFloat(pixelPoint.X, pixelPoint.Y);
						result = new PointDouble3D(nearestAngleValue, nearestAmplitudeValue, double.NaN);
						return result;
					}
				}
				else
				{
					// snapping is off, one must first check whether pointer exactly hits some point
					// if pointer hits the exact plot location then it doesn't matter whether plot lines are being hit or not
					// because shortest distance is always zero (could be measured to either way)
					int iOffsetByMouseHighlight = 0;
					if (m_mouseHighlight != Highlight.Off)
						iOffsetByMouseHighlight = 2;

					for (int j = 0; j < m_iActualPointCount; j++)
					{
						PointFloat ptf = m_PreCalculatedPF[j];
						// The hit box is half the point size plus half the border, plus 2 when
						// mouse highlighting is on. For example, a width of 10 with a border of 2
						// gives ±6 pixels around the truncated point position, or ±8 with
						// highlighting. The last match wins, and the distance is zero because the
						// cursor position itself is reported.
						if ((int)ptf.X - (m_pointStyle.m_dWidth / 2 + m_pointStyle.m_dBorderWidth / 2 + iOffsetByMouseHighlight) < pos.X &&
							(int)ptf.X + (m_pointStyle.m_dWidth / 2 + m_pointStyle.m_dBorderWidth / 2 + iOffsetByMouseHighlight) > pos.X &&
							(int)ptf.Y - (m_pointStyle.m_dHeight / 2 + m_pointStyle.m_dBorderWidth / 2 + iOffsetByMouseHighlight) < pos.Y &&
							(int)ptf.Y + (m_pointStyle.Height / 2 + m_pointStyle.m_dBorderWidth / 2 + iOffsetByMouseHighlight) > pos.Y)
						{
							screenCoordinates = new PointFloat(pos.X, pos.Y);
							result = new PointDouble3D(points[j].Angle, points[j].Amplitude, double.NaN);
							fCurrentFloatDistance = MathRoutines.RelativeDistanceOfPoints(pos, screenCoordinates);
							foundSomething = true;
						}
					}
				}
			}
			if (m_bLineVisible)
			{
				if (m_chart.m_viewPolar.m_dataCursor.m_bSnapToNearestDataPoint)
				{
					// The line tests walk consecutive pairs, so fewer than 2 points skip them.
					for (int j = 0; j < m_iActualPointCount - 1; j++)
					{
						PointFloat renderedPt0 = m_PreCalculatedPF[j];
						PointFloat renderedPt1 = m_PreCalculatedPF[j + 1];
						
						float distancePt0 = MathRoutines.RelativeDistanceOfPoints(renderedPt0, pos);
						float distancePt1 = MathRoutines.RelativeDistanceOfPoints(renderedPt1, pos);
						// Using <= on the first end point means that when two points are equally
						// near, the later segment's start point wins.
						if (distancePt0 <= fCurrentFloatDistance)
						{
							fCurrentFloatDistance = distancePt0;
							screenCoordinates = renderedPt0;
							pointNumber = j;
						}
						if (distancePt1 < fCurrentFloatDistance)
						{
							fCurrentFloatDistance = distancePt1;
							screenCoordinates = renderedPt1;
							pointNumber = j + 1;
						}
					}
				}
				else if(!foundSomething)
				{
					// snapto not active so must first search for matching point within 'matched' line segment
					// pointer may be outside line's bounding box but still being most near to the line
					for (int j = 0; j < m_iActualPointCount - 1; j++)
					{
						PointFloat renderedPt0 = m_PreCalculatedPF[j];
						PointFloat renderedPt1 = m_PreCalculatedPF[j + 1];
						float distSqrd;
						PointFloat closestPointOnLine;
						float scalarProjDist;
						distSqrd = MathRoutines.RDPointDistanceFromLineSquared(renderedPt0, renderedPt1, pos, out closestPointOnLine, out scalarProjDist);
						// Squared segment distance is compared against the same running minimum
						// that also holds plain point distances. A segment hit updates the
						// position but not the point number, so the reported number stays -1
						// unless an end point was nearer.
						if (!float.IsNaN(distSqrd) && distSqrd < fCurrentFloatDistance)
						{
							// line segment (not just end points) is second nearest point
							if (distSqrd < fCurrentFloatDistance)
							{
								fCurrentFloatDistance = distSqrd;
								screenCoordinates = new PointFloat(closestPointOnLine.X, closestPointOnLine.Y);
							}
						}
						else
						{  // check distance to both end points of the line
							float distancePt0 = MathRoutines.RelativeDistanceOfPoints(renderedPt0, pos);
							float distancePt1 = MathRoutines.RelativeDistanceOfPoints(renderedPt1, pos);
							if (distancePt0 <= fCurrentFloatDistance)
							{
								fCurrentFloatDistance = distancePt0;
								screenCoordinates = renderedPt0;
								pointNumber = j;
							}
							if (distancePt1 < fCurrentFloatDistance)
							{
								fCurrentFloatDistance = distancePt1;
								screenCoordinates = renderedPt1;
								pointNumber = j + 1;
							}
						}
					}
				}
			}
			// The chosen screen position is converted back to polar values, so a position on a
			// segment yields values between two data points rather than a stored point.
			if (fCurrentFloatDistance < float.MaxValue)
			{
				PointPolar pxPolar = m_axisPolar.CoordToValue(screenCoordinates.ToPointFloat(), false);
				result = new PointDouble3D(pxPolar.Angle, pxPolar.Amplitude, pointNumber);
			}
			return result;
		}
		#endregion
	}

	/// <summary>
	/// Basic point class for round series. 
	/// This class is intended for deriving custom point types
	/// </summary>
	public abstract class RoundSeriesPoint : Freezable
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RoundSeriesPoint"/> class.
		/// </summary>
		public RoundSeriesPoint()
		{ }
	}
	/// <summary>
	/// Base class for collections of points for round series
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class RoundSeriesPointCollectionBase<T> : ChildObjectCollection<T> where T : Freezable
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RoundSeriesPointCollectionBase&lt;T&gt;"/> class.
		/// </summary>
		public RoundSeriesPointCollectionBase()
		{
			// Flag 32 matches the invalidation flag the series uses for point changes.
			m_uiFlagsForCollectionChange = 32u;
		}
		internal override void Collection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			SeriesBaseRound sbr = m_ownerWeakReference.Target as SeriesBaseRound;
			if (sbr != null)
			{
				// The owner's point count is updated before the base handler runs, so the redraw
				// it triggers sees the new count.
				sbr.m_iActualPointCount = Count;
			}
			base.Collection_CollectionChanged(sender, e);
		}
	}
}
