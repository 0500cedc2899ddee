using System;
using System.Collections.Generic;
using ElvaRo.Common.InternalExtensions;
using System.Linq;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Drawing;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Extensions;
using PointFloatRD = ElvaRo.RenderingDefinitions.PointFloat;

namespace ElvaRo.WPF.ChartingMVVM.Axes
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using Alignment = ElvaRo.RenderingDefinitions.Alignment;
    using LinePattern = ElvaRo.RenderingDefinitions.LinePattern;
    using LineAntialias = ElvaRo.RenderingDefinitions.LineAntialias;
	#region AxisSmith class

	[Serializable]
	[TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	[Description("Smith axis class.")]
	public class AxisSmith : AxisSmithBase
	{
		#region Private fields

		[NonSerialized]
		global::axis_smith_grid_system m_GridLineTree;

		private static double m_limitFactor;
		private static double m_limitInc;
		private static double m_limitSkip;

		#endregion Private fields

		#region Constructor

		public AxisSmith(Views.ViewSmith.ViewSmithBase owner) : base(owner) { }

		// Set when the chart creates the axis itself (AxisXYBase holds the same flag for the XY axes).
		internal bool m_bCreatedInternally;

		internal AxisSmith(Views.ViewSmith.ViewSmithBase owner, bool createdInternally) : base(owner)
		{
			this.m_bCreatedInternally = true;
		}

		public AxisSmith() { }
		#endregion Constructor


		#region Helpers

		protected override void Construct()
		{
			// The tree is rebuilt here and again after deserialization because the field is
			// NonSerialized and is null on a deserialized instance.
			m_GridLineTree = new global::axis_smith_grid_system(this, double.NaN);
			// These limits are static, so every AxisSmith shares them and each construction writes
			// them again.
			m_limitFactor = 2;
			this.GridDivSpacing = 80;
			m_limitSkip = 2;
			m_limitInc = -1;
			base.Construct();
			// The grid options must exist before their custom line lists can be linked, so this
			// runs after base.Construct.
			this.m_GridLineTree.ExtraLines[Views.ViewSmith.GridLineType.Img.Int()] = this.m_GridOptionsImg.CustomGridLines;
			this.m_GridLineTree.ExtraLines[Views.ViewSmith.GridLineType.Real.Int()] = this.m_GridOptionsReal.CustomGridLines;
		}


        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // This mirrors Construct; the custom line lists must be linked again or custom grid
            // lines are lost after deserialization.
            m_GridLineTree = new global::axis_smith_grid_system(this, double.NaN);
			this.m_GridLineTree.ExtraLines[Views.ViewSmith.GridLineType.Img.Int()] = this.m_GridOptionsImg.CustomGridLines;
			this.m_GridLineTree.ExtraLines[Views.ViewSmith.GridLineType.Real.Int()] = this.m_GridOptionsReal.CustomGridLines;
        }

		protected override void Dispose(bool disposing)
		{
			this.m_GridLineTree = null;
			base.Dispose(disposing);
		}

		double[] GetGridValues(double AvailableDiameter, AxisDirection Dir)
		{
			if (((Dir == AxisDirection.Img) && !this.m_GridOptionsImg.m_GridSource.HasFlag(GridLineSource.Normal))
				|| ((Dir == AxisDirection.Real) && !this.m_GridOptionsReal.m_GridSource.HasFlag(GridLineSource.Normal)))
			{
				return new double[] { };
			}

			double fAvailableRadius = AvailableDiameter / 2;
			double fInc;
			int iHalfSteps = this.m_iGridDivCount / 2, cc = 0;

			// Normed appearance grid is symmetrical about unity
			double dringVal = 0, prev = 0;

			// With iHalfSteps = 2 the step is 1/5 = 0.2; the +1 keeps the divisor non-zero when
			// the div count is 0 or 1.
			fInc = 1d / ((iHalfSteps * 2) + 1);

			double preNRad = 0;
			int resint = Dir == AxisDirection.Img ? 2 : 1;
			// A zero half-step count yields no rings at all; otherwise the Img axis gets one extra
			// slot. Example: iHalfSteps = 3 gives 7 entries for Real and 8 for Img.
			int len = iHalfSteps == 0 ? 0 : (iHalfSteps * 2) + resint;
			// Img stores each ring as a +value/-value pair, so its array is twice the loop length.
			double[] results = new double[len * (Dir == AxisDirection.Img ? 2 : 1)];
			for (int i = 0; i < len; i++)
			{
				cc += 1;
				if (i == 0)
				{
					// Unity is always the first ring; for Img its mirror -1 is stored beside it.
					results[0] = 1; if (Dir == AxisDirection.Img) { results[1] = -1; }
				}
				else
				{
					// X is the variable I am trying to solve for
					// x = the difference between any two separate norm reals
					// Given the current norm real
					// p = the circumference of a circle with a radius of that norm real
					// = 2 * PI * r = Sum from 1 to the amount of gridlines to be drawn of X
					// So: X = p / Sum( 1 to n)
					bool bFirstHalf = i <= iHalfSteps;
					// The previous ring value is mapped to a radius on a unit circle, so the
					// spacing is computed in radius space and then mapped back to a norm real.
					double offset = anfgt(preNRad, 1d);
					double p = offset, n = iHalfSteps * 2 + 1 - i + 1;
					// In the first half the radius is reduced by 0.5 and the divisor by
					// iHalfSteps, so rings in the first half are spaced differently from those in
					// the second half.
					if (bFirstHalf) { p -= 0.5; n -= iHalfSteps; }
					double x = (p / n);
					double nextN = anfgv(offset - x, 1d);

					double mult = 0d;
					// The divisor picks the rounding step per decade. Example: nextN = 0.37 gives
					// 10^-1 / 10 = 0.01, so the ring rounds up to 0.37; nextN = 3.2 gives 10^0 / 2
					// = 0.5, so it rounds up to 3.5.
					if (nextN <= 1d) { mult = 10; }
					else if (nextN <= 2d) { mult = 5; }
					else if (nextN <= 5d) { mult = 2; }
					else { mult = 2; }

					// Log10 of a value at or below zero is NaN or negative infinity, and that
					// carries into the ring value.
					double fTemp = Math.Pow(10, Math.Floor((Math.Log10(nextN)))) / mult;
					dringVal = Math.Ceiling(nextN / fTemp) * fTemp;
					prev = dringVal;
					// Each ring is derived from the rounded value before it, so a rounding change
					// shifts every later ring.
					preNRad = prev;
					if (Dir == AxisDirection.Img) { results[i * 2] = dringVal; results[i * 2 + 1] = -dringVal; }
					else { results[i] = dringVal; }
				}
			}

			return results;
		}

		/// <summary>
		/// Build up objects for rendering grid.
		/// </summary>
		internal void RebuildGridDrawData()
		{
			// The grid is sized from the view content diameter, so the view must be measured
			// before this runs.
			if (double.IsNaN(m_View.mtyiv))
			{
				throw new ArgumentException("Content diameter not calculated yet! Can not rebuild grid!");
			}
			if (!m_bVisible || CheckIfInvalidRefAndComplain(m_chart) || CheckIfInvalidRefAndComplain(m_chart.amxcp) || CheckIfInvalidRefAndComplain(m_chart.m_rd))
			{
				return;
			}
			double dViewDiameter = m_View.mtyiv;
			double dViewRadius = dViewDiameter / 2;

			int iTickLength = 0;
			if (this.m_AngularTickStyle != null)
			{
				iTickLength = this.m_AngularTickStyle.m_iLineLength;
			}

			var testSize = m_chart.amxcp.Invoke("M555M", this.m_labelsFont);
			var constraint = this.m_View.ViewSize;
			var vr = this.m_ViewBase.m_rectfMarginArea;

			// Below one pixel nothing is built, but the dirty flags stay set so a later call
			// rebuilds.
			if (dViewDiameter < 1)
				return;
			if (this.m_bAngularAxisCircleVisible == true)
			{
				PointFloatRD[] points = null;
				RectangleRD areaReal = default(RectangleRD);
				double iLineWidth = this.m_iAxisThickness;
				// The outer circle radius adds the line width so the stroke lies outside the
				// content area.
				this.m_chart.m_rd.MakeCircleSectorDrawData(this.m_pointCenter, 0, 2 * Math.PI, 0, 0, dViewDiameter / 2 + iLineWidth, this.m_axisColor, this.m_axisColor, this.m_iAxisThickness, ref points, ref areaReal, ref this.m_vertexBufferCircle);
			}
			double[] CircleRadiusesImg, CircleRadiusesReal;
			PointFloatRD[] CircleCenterPointsImg, CircleCenterPointsReal;
			CircleRadiusesImg = null;
			CircleRadiusesReal = null;
			CircleCenterPointsImg = null;
			CircleCenterPointsReal = null;
			if (GridType == GridTypeSmith.Distance)
			{
				// In Normal mode Real and Img share one tree update, so a change on either side
				// rebuilds both.
				if (m_bIsAngularGridDirty || this.m_GridOptionsReal.m_bIsGridlineSettingsDirty || this.m_GridOptionsImg.m_bIsGridlineSettingsDirty)
				{
					this.anfge.DisposeAllAndClear();
					this.anfgf.DisposeAllAndClear();
					this.m_listRealLabels.DisposeAllAndClear();
					this.m_listImgLabels.DisposeAllAndClear();

					#region Grid Real preparation
					LineStyle gridStyleReal = new LineStyle(null)
					{
						m_color = this.m_GridOptionsReal.m_color,
						m_enumJointMitering = LineJointMitering.Mitered,
						m_enumPattern = m_GridOptionsReal.m_enumPattern,
						m_iPatternScale = m_GridOptionsReal.m_iPatternScale,
						m_dWidth = this.m_GridOptionsReal.m_dLineWidth
					};
					#endregion Grid Real preparation

					#region Grid Img preparation
					LineStyle gridStyleImg = new LineStyle(null)
					{
						m_color = this.m_GridOptionsImg.m_color,
						m_enumJointMitering = LineJointMitering.Mitered,
						m_enumPattern = this.m_GridOptionsImg.m_enumPattern,
						m_iPatternScale = this.m_GridOptionsImg.m_iPatternScale,
						m_dWidth = this.m_GridOptionsImg.m_dLineWidth
					};
					#endregion Grid Img preparation

					var ct = this.m_GridLineTree;
					ct.Radius = dViewRadius;
					ct.ReferenceImpedance = this.m_dRefValue;
					ct.GridSpacing = this.GridDivSpacing;
					ct.SpacingDivisor = m_limitFactor;
					ct.SpacingMargin = m_limitInc;
					ct.LevelDistance = (int)m_limitSkip;

					// Clipping to the circle is the inverse of the draw-outside option.
					ct.ClipToArea = !this.m_bDrawGridOutside;
					ct.NormalizedValues = !this.ShowAbsoluteValues;

					ct.ArrangeEnabled = true;
					// The tree must be updated with the margin area before its Lines or custom
					// lines are read.
					ct.Arrange(vr);

					var gridLinesToDraw = new MultiList();

					if (this.m_GridOptionsReal.Visible)
					{
						// Index 0 of the tree lines holds the real lines and index 1 the imaginary
						// lines.
						if (this.m_GridOptionsReal.Source.HasFlag(GridLineSource.Normal)) { gridLinesToDraw.Add(ct.Lines[0]); }
						if (this.m_GridOptionsReal.Source.HasFlag(GridLineSource.Custom)) { gridLinesToDraw.Add(ct.GetExtraLines(Views.ViewSmith.GridLineType.Real, vr)); }
					}
					if (this.m_GridOptionsImg.Visible)
					{
						if (this.m_GridOptionsImg.Source.HasFlag(GridLineSource.Normal)) { gridLinesToDraw.Add(ct.Lines[1]); }
						if (this.m_GridOptionsImg.Source.HasFlag(GridLineSource.Custom)) { gridLinesToDraw.Add(ct.GetExtraLines(Views.ViewSmith.GridLineType.Img, vr)); }
					}
					DrawData ddGridLine = null;
					BatchTextDrawItem labelGridLine = null;
					var allDds = new List<DrawData>();
					var allLabels = new List<BatchTextDrawItem>();
					ColorRD[] colors = new[] {
						ColorRD.Red,
                    };
					int cCount = 0, rCount = 0;
					GridOptionsSmith gOptions = null;

					foreach (global::axis_smith_grid line in gridLinesToDraw)
						{
						if (!line.IsVisible)
							continue;

						gOptions = (line.LineType == Views.ViewSmith.GridLineType.Img ? this.m_GridOptionsImg : this.m_GridOptionsReal);
						if (line.LineType == Views.ViewSmith.GridLineType.Img) { cCount++; }
						if (line.LineType == Views.ViewSmith.GridLineType.Real) { rCount++; }

						LineStyle ls;
						ColorRD colLabel;
						if (line.Options != null)
                        {
							var custom = line.Options;
							ls = new LineStyle(null)
							{
								m_color = custom.m_color,
								m_enumJointMitering = LineJointMitering.Mitered,
								m_enumPattern = custom.m_enumPattern,
								m_iPatternScale = custom.m_iPatternScale,
								m_dWidth = custom.m_dLineWidth
							};
							colLabel = line.Options.m_colLabelColor;
						}
						else
                        {
							ls = (line.LineType == Views.ViewSmith.GridLineType.Img ? gridStyleImg : gridStyleReal);
							colLabel = gOptions.m_colLabelColor;
                        }

						ddGridLine = MakeArcDrawData(line, ls);
						labelGridLine = null;
						if (gOptions.LabelsVisible)
						{
							labelGridLine = MakeGridLineLabel(line, this.m_labelsFont, colLabel, vr);
						}
						if (ddGridLine != null)
						{
							allDds.Add(ddGridLine);
						}
						if (labelGridLine != null)
						{
							allLabels.Add(labelGridLine);
						}

						// Only styles made per line are disposed here; the shared Real and Img
						// styles are disposed once after the loop.
						if (line.Options != null)
						{
							ls.Dispose();
                        }
					}
					gridStyleReal.Dispose();
					gridStyleImg.Dispose();

					m_GridOptionsReal.m_bIsGridlineSettingsDirty = false;
					m_GridOptionsImg.m_bIsGridlineSettingsDirty = false;
					// In Normal mode all arcs and labels of both kinds are stored in the Real
					// lists; the Img lists stay empty.
					this.anfge = allDds;
					this.m_listRealLabels = allLabels;
				}
			}
			else if (GridType == GridTypeSmith.DivCount)
			{
				// In DivCount mode Real and Img are rebuilt separately, each only when its own
				// settings or the whole grid are dirty.
				if (m_bIsAngularGridDirty || m_GridOptionsReal.m_bIsGridlineSettingsDirty)
				{
					this.anfge.DisposeAllAndClear();
					if (this.m_listRealLabels != null)
					{
						this.m_listRealLabels.DisposeAllAndClear();
					}
					// A hidden side still has its dirty flag cleared below, so it is not rebuilt
					// again until something changes.
					if (m_GridOptionsReal.m_bVisible)
					{
						#region Grid Real preparation
						var gridStyleReal = new LineStyle(null)
						{
							m_color = m_GridOptionsReal.m_color,
							m_enumJointMitering = LineJointMitering.Mitered,
							m_enumPattern = m_GridOptionsReal.m_enumPattern,
							m_iPatternScale = m_GridOptionsReal.m_iPatternScale,
							m_dWidth = this.m_GridOptionsReal.m_dLineWidth
						};
						#endregion Grid Real preparation
						MakeGridDrawData(AxisDirection.Real, gridStyleReal, this.m_labelsFont, this.m_GridOptionsReal.m_colLabelColor, vr, dViewRadius, out this.anfge, out this.m_listRealLabels, ref CircleRadiusesReal, out CircleCenterPointsReal);
						gridStyleReal.Dispose();
						gridStyleReal = null;
					}

					m_GridOptionsReal.m_bIsGridlineSettingsDirty = false;
				}
				if (m_bIsAngularGridDirty || m_GridOptionsImg.m_bIsGridlineSettingsDirty)
				{
					this.anfgf.DisposeAllAndClear();
					this.m_listImgLabels.DisposeAllAndClear();
					if (m_GridOptionsImg.m_bVisible)
					{
						#region Grid Img preparation
						var gridStyleImg = new LineStyle(null)
						{
							m_enumJointMitering = LineJointMitering.Mitered,
							m_color = this.m_GridOptionsImg.m_color,
							m_enumPattern = this.m_GridOptionsImg.m_enumPattern,
							m_iPatternScale = this.m_GridOptionsImg.m_iPatternScale,
							m_dWidth = this.m_GridOptionsImg.m_dLineWidth
						};
						#endregion Grid Img preparation
						MakeGridDrawData(AxisDirection.Img, gridStyleImg, this.m_labelsFont, this.m_GridOptionsImg.m_colLabelColor, vr, dViewRadius, out this.anfgf, out this.m_listImgLabels, ref CircleRadiusesImg, out CircleCenterPointsImg);
						gridStyleImg.Dispose();
						gridStyleImg = null;
					}
					m_GridOptionsImg.m_bIsGridlineSettingsDirty = false;
				}
			}
			else
			{
				throw new NotImplementedException("Unknown gridtype encountered!");
			}

			// The angular grid is rebuilt on every call, even when the circle grids were not
			// dirty.
			RebuildAngularGrid();

			m_bIsAngularGridDirty = false;
		}

		internal DrawData MakeArcDrawData(global::axis_smith_grid line, LineStyle lineStyle)
		{
			var halfRad = m_View.UCValueToCoord(line.Geometry.Center.RDConv(), false).RDConv();
			PointFloatRD[] points = null;
			RectangleRD areaReal = default(RectangleRD);
			DrawData dd = null;
			// The arc radius is stored relative to the tree radius and is scaled to pixels here; a
			// negative result is made positive by Math.Abs.
			var rad = line.Geometry.Rad * line.Owner.Radius;
			this.m_chart.m_rd.MakeArcSectorDrawData(halfRad,
				line.Geometry.StartAngle.DegToRad(),
				line.Geometry.EndAngle.DegToRad(),
				0,
				0,
				Math.Abs(rad),
				lineStyle.m_color,
				lineStyle.m_color,
				lineStyle.m_dWidth,
				false,
				lineStyle.Pattern.RDConv(),
				lineStyle.PatternScale,
				ref points, ref areaReal, ref dd);

			return dd;
		}

		private void MeasureSqrDistancesOfIntersectionPoints(PointFloatRD[] aIntersectionPoints, ref float[] aImaginaryDistancies, ref float[] aRealDistancies, float cellLimit, int step, out PointFloatRD[] midPoints)
		{
			// The buffers are sized as step cubed, so that many entries are allocated even when
			// most stay unused.
			int totalPoints = step * step * step;
			int p = 0;
			midPoints = new PointFloatRD[totalPoints * totalPoints];
			PointFloatRD[] aRealCenters = new PointFloatRD[totalPoints * totalPoints];
			aImaginaryDistancies = new float[totalPoints];
			aRealDistancies = new float[totalPoints];
			int tmp_C = 0;
			for (int i = 0; i < (((step - 1) * 2)); i++)
			{
				for (int j = 0; j < step; j++)
				{
					if (j == 0)//first value - distance to bttm left
					{
						getMidpoint(aIntersectionPoints[(i + 1) * step], aIntersectionPoints[i * step + 2], cellLimit, ref tmp_C, ref midPoints);
						++p;
					}
					else if (j == step / 2 - 1 || j == step / 2)
					{
						getMidpoint(aIntersectionPoints[p + 1], aIntersectionPoints[i * step + 1], cellLimit, ref tmp_C, ref midPoints);
						++p;
					}
					else if (j == step - 1)
					{
						if (MeasureSqrDistanceTwoIntersections(aIntersectionPoints[p], aIntersectionPoints[0]) >= cellLimit)
						{
							midPoints[tmp_C++] = new PointFloatRD((float)(aIntersectionPoints[p].X + aIntersectionPoints[0].X) / 2,
								(float)(aIntersectionPoints[p].Y + aIntersectionPoints[0].Y) / 2);
						}
						++p;
					}
					else if (j > (step / 2) && j < step - 1) //midle point
					{
						getMidpoint(aIntersectionPoints[p + 1], aIntersectionPoints[p], cellLimit, ref tmp_C, ref midPoints);
						++p;
					}
					else // symmetric points
					{
						getMidpoint(aIntersectionPoints[p + 1], aIntersectionPoints[p + 2], cellLimit, ref tmp_C, ref midPoints);
						++p;
					}
				}
			}
			// The midpoint array is shrunk to the count actually written, so callers see only the
			// real midpoints.
			if (p != tmp_C)
			{
				Array.Resize(ref midPoints, tmp_C);
			}
		}

		/// <summary>
		/// This returns the squared distance, so cellLimit must also be a squared length.
		/// </summary>
		private float MeasureSqrDistanceTwoIntersections(PointFloatRD fFirstIntersection, PointFloatRD fSecondIntersection)
		{
			return (float)(((fSecondIntersection.X - fFirstIntersection.X) * (fSecondIntersection.X - fFirstIntersection.X) +
				(fSecondIntersection.Y - fFirstIntersection.Y) * (fSecondIntersection.Y - fFirstIntersection.Y)));
		}
		private void getMidpoint(PointFloatRD fFirstIntersection, PointFloatRD fSecondIntersection, float cellLimit, ref int counter, ref PointFloatRD[] midPoints)
		{
			// Each half is split again until every segment is no longer than cellLimit. A zero or
			// negative limit never stops while two points differ, and the array can overflow.
			if (MeasureSqrDistanceTwoIntersections(fFirstIntersection, fSecondIntersection) > cellLimit)
			{
				var midpoint = new PointFloatRD((fSecondIntersection.X + fFirstIntersection.X) / 2, (fSecondIntersection.Y + fFirstIntersection.Y) / 2);
				midPoints[counter++] = midpoint;
				getMidpoint(fFirstIntersection, midpoint, cellLimit, ref counter, ref midPoints);
				getMidpoint(midpoint, fSecondIntersection, cellLimit, ref counter, ref midPoints);
			}
		}

		/// <summary>
		/// The label is always returned as null and the result is always true, whatever the inner
		/// call returns.
		/// </summary>
		internal bool MakeGridDrawDataint(double Value, AxisDirection axisDirection, LineStyle lineStyle, SharedFont labelsFont, ColorRD labelColor, RectangleRD ViewRect, double URad, out DrawData DD, out BatchTextDrawItem label, ref double CircleRad1, out PointFloatRD CircleCenter)
		{
			double fUnusedCircleRad = 0;
			DrawData ddGridLine;
			BatchTextDrawItem labelGridLine;
			PointFloatRD ptCircleCenter;
			MakeGridDrawData(Value, axisDirection, lineStyle, labelsFont, labelColor, ViewRect, URad, out ddGridLine, out labelGridLine, ref fUnusedCircleRad, out ptCircleCenter);
			DD = ddGridLine;
			label = null;
			CircleRad1 = fUnusedCircleRad;
			CircleCenter = ptCircleCenter;
			return true;
		}

		bool MakeGridDrawData(double Value, AxisDirection axisDirection, LineStyle lineStyle, SharedFont labelsFont, ColorRD labelColor, RectangleRD ViewRect, double URad, out DrawData DD, out BatchTextDrawItem label, ref double CircleRad, out PointFloatRD CircleCenter)
		{
			label = null;
			DD = null;
			CircleRad = 0;
			CircleCenter = default(PointFloatRD);
			// This is the rightmost point of the chart circle, relative to its center, and is used
			// as the reference for the angle of Img arcs.
			PointFloatRD fRefPoint = new PointFloatRD(1, 0) * (float)URad;

			if (double.IsNaN(Value))
				return false;
			PointFloatRD tmpArcCenter;
			double fRadiusVal;
			PointFloatRD ptRealCenter;
			PointFloatRD ptRealCenter2;
			double fAngleStart = 0.0;
			double fAngleEnd = 360;
			GridOptionsSmith gridOptions;
			if (axisDirection == AxisDirection.Real)
			{
				fRadiusVal = anfgt(Value, URad);
				// Real circles all touch the rightmost point of the chart, so each center lies its
				// radius to the left of that point.
				tmpArcCenter = new PointFloatRD((float)(m_pointCenter.X + URad - fRadiusVal), m_pointCenter.Y);
				ptRealCenter2 = NormValueToUCValue(new PointSmith(Value, 0, false, null)).RDConv() * (float)URad;

				CircleRad = fRadiusVal;
				CircleCenter = tmpArcCenter;
				gridOptions = this.m_GridOptionsReal;
			}
			else
			{
				fRadiusVal = (anfgs(Value, 1d) * URad);
				// Img circles are centered on the vertical line through the rightmost point,
				// offset by their signed radius, so negative values lie on the other side.
				tmpArcCenter = new PointFloatRD((float)(m_pointCenter.X + URad), (float)(m_pointCenter.Y - fRadiusVal));
				if (fRadiusVal < 0)
				{
					CircleRad = -1 * fRadiusVal;
				}
				else
				{
					CircleRad = fRadiusVal;
				}

				CircleCenter = tmpArcCenter;
				ptRealCenter2 = NormValueToUCValue(new PointSmith(0, -Value, null)).RDConv() * (float)URad;
				if (!this.m_bDrawGridOutside)
				{
					// When clipping, only the part of the arc inside the chart circle is kept. The
					// end angle is taken from the point where the arc meets the real axis crossing
					// of the value.
					fAngleEnd = (Math.Atan2(((-1 * ptRealCenter2.Y) - fRadiusVal), (double)(ptRealCenter2.X - fRefPoint.X))).RadToDeg();
					if (ptRealCenter2.Y > 0)
					{
						fAngleEnd += 360;
						fAngleStart = 90;
					}
					else
					{

						fAngleStart = fAngleEnd - 360;
						fAngleEnd = -90;
					}
					// The modulo keeps both angles within +/-360 degrees after the shifts above.
					fAngleEnd = fAngleEnd % 360;
					fAngleStart = fAngleStart % 360;
				}
				gridOptions = this.m_GridOptionsImg;

			}

			bool bDrawLabel = gridOptions.m_bLabelsVisible;

			string sLabel = "";
			PointFloatRD labelCenter = default(PointFloatRD);
			double fTotalAngle = 0;

			RectangleRD measures = default(RectangleRD);
			if (bDrawLabel)
			{
				ptRealCenter = ptRealCenter2 + m_pointCenter;
				double fLblBaselineAngle = 0;
				var color = lineStyle.m_color.ToArgb();
				labelCenter = ptRealCenter;
				var realValue = m_bShowAbsValues ? (AbsReal(Value)) : Value;

				// This default text is used unless auto-formatting is off, in which case the event
				// handler may replace it.
				sLabel = realValue.ToString("F1");

				if (this.m_bAutoFormatLabels == false)
				{
					if (axisDirection == AxisDirection.Img)
					{
						var eventArgs = new Axes.SupplyCustomImgStringEventArgs(realValue, this) { ImgValueAsString = sLabel };
						this.AxisEventToString(this, eventArgs);
						sLabel = eventArgs.ImgValueAsString;
					}
					else if (axisDirection == AxisDirection.Real)
					{
						var eventArgs = new Axes.SupplyCustomRealStringEventArgs(realValue, this) { RealValueAsString = sLabel };
						this.AxisEventToString(this, eventArgs);
						sLabel = eventArgs.RealValueAsString;
					}
				}
				var tmpSizeD = this.m_chart.amxcp.Invoke(sLabel, labelsFont);
				if (axisDirection == AxisDirection.Real)
				{
					// for real{ vertical}
					measures = new RectangleRD(ptRealCenter.X - tmpSizeD.Height / 2, ptRealCenter.Y - tmpSizeD.Width - m_rectAmplitudeAxis.Height, tmpSizeD.Height, tmpSizeD.Width);
					fLblBaselineAngle = 0;
					fTotalAngle = 90;
				}
				else
				{
					// for imag {vertial}
					fLblBaselineAngle = (Math.Atan2(-1 * fRadiusVal - (ptRealCenter.Y - m_pointCenter.Y), ptRealCenter.X - m_pointCenter.X - (URad))).RadToDeg();
					// The label is turned a quarter turn toward the baseline angle, so it lies
					// across the arc rather than along it.
					fTotalAngle = fLblBaselineAngle + (90 * (fLblBaselineAngle > 0 ? -1 : 1));
					measures = this.m_chart.m_rd.CalcRotatedRectBoundsRect(tmpSizeD.Size, fTotalAngle, new PointFloatRD(0.5f, 0.5f), labelCenter);

					var extension = (measures.SizeToPF() / 2).Length();
					var mult = 1 * (ptRealCenter2.Y > 0 ? 1 : -1);
					// The label is pushed outward by half its rotated diagonal so it does not
					// overlap the arc.
					labelCenter.X += (float)(extension * Math.Sin(fLblBaselineAngle.DegToRad()) * mult);
					labelCenter.Y += (float)(extension * Math.Cos(fLblBaselineAngle.DegToRad()) * mult);

					measures = measures.Centered(labelCenter);
				}
				labelCenter = measures.LTC();
				if (!ViewRect.Contains(measures))
				{
					//Circle at center of the view to intersect with;
					labelCenter = ViewRect.ReducedBySize(tmpSizeD.Center().Length()).CircleIntersections(tmpArcCenter, Math.Abs(fRadiusVal)).Closest(labelCenter);
					fLblBaselineAngle = (Math.Atan2(-1 * (labelCenter.Y - tmpArcCenter.Y), labelCenter.X - tmpArcCenter.X)).RadToDeg();
					fTotalAngle = fLblBaselineAngle + (90 * (fLblBaselineAngle > 0 ? -1 : 1));
					measures = this.m_chart.m_rd.CalcRotatedRectBoundsRect(tmpSizeD.Size, fTotalAngle, new PointFloatRD(0.5f, 0.5f), labelCenter);
					labelCenter = measures.LTC();
					// A moved label is dropped when it lands outside the chart circle.
					bDrawLabel = labelCenter.DistanceCbSquareTo(base.m_pointCenter) < URad * URad;
				}
			}

			PointFloatRD[] points1 = null;
			RectangleRD area1 = default(RectangleRD);
			this.m_chart.m_rd.MakeArcSectorDrawData(tmpArcCenter, fAngleStart.DegToRad(), fAngleEnd.DegToRad(), 0, 0, Math.Abs(fRadiusVal), lineStyle.m_color, lineStyle.m_color, lineStyle.m_dWidth, false, lineStyle.Pattern.RDConv(), lineStyle.m_iPatternScale, ref points1, ref area1, ref DD);

			if (bDrawLabel)
			{
				// The label box passed on is the unrotated text size, not the rotated bounds
				// computed above.
				measures = this.m_chart.amxcp.Invoke(sLabel, labelsFont);
				var bt = new BatchTextDrawItem(
				this.m_AngularTickStyle,
				null,
				sLabel,
					labelCenter,
				this.m_labelsFont.ToRDSharedFont(),
				labelColor,
				Alignment.Far,
				Alignment.Far, fTotalAngle, ref measures);
				label = bt;
			}

			return true;
		}
		/// <summary>
		/// Build up grid which is information that is used to draw grid. Same function is used both Realdiv and Imgdiv modes.
		/// </summary>
		bool MakeGridDrawData(AxisDirection axisDirection, LineStyle lineStyle, SharedFont labelsFont, ColorRD labelColor, RectangleRD vr, double URad, out List<DrawData> listDD, out List<BatchTextDrawItem> listLabels, ref double[] CircleRadiuses, out PointFloatRD[] CircleCenterPoints)
		{
			// Infinity is rejected here as well, although the message names only NaN.
			if (double.IsInfinity(URad) || double.IsNaN(URad))
			{
				throw new ArgumentException("NaN given as radius!");
			}
			if (axisDirection == AxisDirection.Angular)
			{
				listDD = new List<DrawData>();
				listLabels = new List<BatchTextDrawItem>();
				CircleCenterPoints = new PointFloatRD[0];
				return false;
			}

			var gridValues = GetGridValues(URad * 2, axisDirection);
			int libreFreqCount = gridValues.Length;
			var gridOptions = (axisDirection == AxisDirection.Real ? m_GridOptionsReal : m_GridOptionsImg);
			// Custom lines come after the generated ones, so index i - libreFreqCount selects the
			// custom line.
			int customLineCount = gridOptions.m_GridSource.HasFlag(GridLineSource.Custom) && gridOptions.CustomGridLines != null ?
				gridOptions.CustomGridLines.Count : 0;
			int freqCount = libreFreqCount + customLineCount;

			listDD = new List<DrawData>();
			listLabels = new List<BatchTextDrawItem>();
			CircleRadiuses = new double[freqCount];
			CircleCenterPoints = new PointFloatRD[freqCount];

			// Create DrawData for each grid line.
			for (int i = 0; i < freqCount; i++)
			{
				DrawData DD;
				BatchTextDrawItem label;
				bool bUseWhichGridOptions = false;
				if (i < libreFreqCount) // Use normal gridlines.
				{
					var val = gridValues[i];
					bUseWhichGridOptions = MakeGridDrawData(val, axisDirection, lineStyle, labelsFont, labelColor, vr, URad, out DD, out label, ref CircleRadiuses[i], out CircleCenterPoints[i]);
				}
				else // / Use custom gridlines
				{
					GridOptionsSmithExtraLine options = gridOptions.CustomGridLines[i - libreFreqCount];
					// Custom values are converted to normed values first, because MakeGridDrawData
					// works on normed values.
					var val = NormReal(options.Value);
					ColorRD labelColor2 = options.m_colLabelColor;
					LineStyle lineStyle2 = new LineStyle(null)
					{
						m_color = options.m_color,
						m_enumPattern = options.m_enumPattern,
						m_iPatternScale = options.m_iPatternScale,
						m_dWidth = options.m_dLineWidth,
						m_enumJointMitering = LineJointMitering.Mitered //hardcoded
					};
					bUseWhichGridOptions = MakeGridDrawData(val, axisDirection, lineStyle2, labelsFont, labelColor2, vr, URad, out DD, out label, ref CircleRadiuses[i], out CircleCenterPoints[i]);
				}

				if (bUseWhichGridOptions == true)
				{
					if (DD != null)
					{
						listDD.Add(DD);
					}
					if (label != null)
					{
						listLabels.Add(label);
					}

				}
			}
			return true;
		}

		BatchTextDrawItem MakeGridLineLabel(global::axis_smith_grid line, SharedFont labelsFont, ColorRD colorFont, RectangleRD ViewRect)
		{
			//Visibility
			if (line.IsVisible == false)
				return null;

			//Check if input is valid
			if (double.IsInfinity(line.Owner.Radius) || double.IsNaN(line.Owner.Radius))
			{
				return null;
			}
			var val = line.Value;
			if (double.IsNaN(val))
				return null;
			var labelText = line.Title;

			var val2 = m_bShowAbsValues ? (AbsReal(val)) : val;
			// A line without its own text shows its value with up to 15 significant digits.
			if (string.IsNullOrEmpty(labelText)) { labelText = val2.ToString("G15"); }
			PointFloatRD labelCenter;

			if (this.m_bAutoFormatLabels == false)
			{
				if (line.LineType == Views.ViewSmith.GridLineType.Img)
				{
					var eventArgs = new Axes.SupplyCustomImgStringEventArgs(val2, this) { ImgValueAsString = labelText };
					this.AxisEventToString(this, eventArgs);
					labelText = eventArgs.ImgValueAsString;
				}
				else
				{
					var eventArgs = new Axes.SupplyCustomRealStringEventArgs(val2, this) { RealValueAsString = labelText };
					this.AxisEventToString(this, eventArgs);
					labelText = eventArgs.RealValueAsString;
				}
			}



			double fRadiusVal = line.Owner.Radius;
			double rad = line.Geometry.Rad * fRadiusVal;
			PointFloatRD lineReal = this.m_View.UCValueToCoord(line.OppositePoint, false);
			PointFloatRD realCenter = this.m_View.UCValueToCoord(line.Geometry.Center, false);
			PointFloatRD grid2Center = this.m_pointCenter;
			bool bDrawLabel = true;
			BatchTextDrawItem label = null;
			RectangleRD measures;
			double fLblBaselineAngle;
			double fTotalAngle;
			var tmpSize = this.m_chart.amxcp.Invoke(labelText, labelsFont);
			if (line.LineType == Views.ViewSmith.GridLineType.Real)
			{
				// for real{ vertical}
				measures = new RectangleRD(lineReal.X - tmpSize.Height / 2,
					lineReal.Y - tmpSize.Width - m_rectAmplitudeAxis.Height,
					tmpSize.Height, tmpSize.Width);
				fLblBaselineAngle = 0;
				fTotalAngle = 90;
			}
			else
			{
				// for imag {vertial}
				fLblBaselineAngle = (Math.Atan2(-1 * rad - (lineReal.Y - m_pointCenter.Y), lineReal.X - m_pointCenter.X - fRadiusVal)).RadToDeg();
				fTotalAngle = fLblBaselineAngle + (90 * (fLblBaselineAngle > 0 ? -1 : 1));
				measures = this.m_chart.m_rd.CalcRotatedRectBoundsRect(tmpSize.Size, fTotalAngle, new PointFloatRD(0.5f, 0.5f), lineReal);

				var extension = (measures.SizeToPF() / 2).Length();
				// The push direction depends on which side of the real axis the circle point lies,
				// so labels move outward on both halves.
				var mult = line.EdgePoint.Y < 0 ? 1 : -1;
				lineReal.X += (float)(extension * Math.Sin(fLblBaselineAngle.DegToRad()) * mult);
				lineReal.Y += (float)(extension * Math.Cos(fLblBaselineAngle.DegToRad()) * mult);

				measures = measures.Centered(lineReal);
			}

			labelCenter = measures.LTC();
			if (!ViewRect.Contains(measures))
			{
				//Circle at center of the view to intersect with;
				labelCenter = ViewRect.ReducedBySize(tmpSize.Center().Length()).CircleIntersections(realCenter, Math.Abs(rad)).Closest(labelCenter);
				fLblBaselineAngle = realCenter.AngleToPoint(labelCenter, false).RadToDeg() * -1;
				fTotalAngle = fLblBaselineAngle + (90 * (fLblBaselineAngle > 0 ? -1 : 1));
				// The label is dropped when its moved position falls outside the chart circle.
				bDrawLabel = labelCenter.DistanceCbSquareTo(this.m_pointCenter) < fRadiusVal * fRadiusVal;
				if (bDrawLabel == true)
				{
					measures = this.m_chart.m_rd.CalcRotatedRectBoundsRect(tmpSize.Size, fTotalAngle, new PointFloatRD(0.5f, 0.5f), labelCenter);
					labelCenter = measures.LTC();
				}
			}

			if (bDrawLabel == true)
			{
				this.m_chart.amxcp.Invoke(labelText, labelsFont);

				label = new BatchTextDrawItem(
					line,
					null,
					labelText,
					labelCenter,
					this.m_labelsFont.ToRDSharedFont(),
					colorFont,
					Alignment.Far,
					Alignment.Far, fTotalAngle, ref measures);
			}

			return label;
		}

		/// <summary>
		/// A helper function to draw calculated line coords.
		/// </summary>
		void DrawLine(PointFloatRD pfa, PointFloatRD pfb, ColorRD color)
		{
			var lineDd = MakeDebugLineDD(pfa, pfb, color);
			m_View.m_chart.m_rd.DrawWithDrawData(lineDd);
			lineDd.Dispose();
		}
		DrawData MakeDebugLineDD(PointFloatRD pfa, PointFloatRD pfb, ColorRD color)
		{
			var points = new PointFloatRD[] { pfa, pfb };
			var lineDd = m_View.m_chart.m_rd.MakeLineDrawData(points, false, 5f, LinePattern.Solid, 1, LineAntialias.Normal, color.ToArgb(), LineJointMitering.Mitered, false, false);
			return lineDd;
		}

		internal virtual void RebuildAxisDrawData()
		{
			if (CheckIfInvalidRefAndComplain(m_chart) || CheckIfInvalidRefAndComplain(m_View))
			{
				return;
			}
			var testSize = m_chart.amxcp.Invoke("M555", m_labelsFont);
			double dViewDiameter = m_dGridDiameterMax;
			if (!m_bVisible || dViewDiameter < 1)
				return;
			PointFloatRD[] pointsWhole = new PointFloatRD[2];
			PointFloatRD[] pointsSmall = new PointFloatRD[(m_iGridDivCount + 1) * 2];
			double fInnerViewDiameter = dViewDiameter;
			double fDiagonalDistance = 0;
			// A zero div count makes the step infinite.
			double fStep = fInnerViewDiameter / m_iGridDivCount;
			pointsWhole[0] = new PointFloatRD((float)(m_pointCenter.X - fInnerViewDiameter / 2), m_pointCenter.Y);
			pointsWhole[1] = new PointFloatRD((float)(m_pointCenter.X + fInnerViewDiameter / 2), m_pointCenter.Y);
			m_rectAmplitudeAxis = new RectangleRD(pointsWhole[0].X + (float)(fInnerViewDiameter / 2), pointsWhole[0].Y, (float)fInnerViewDiameter, m_iAxisThickness);
			PointFloatRD lineStart = new PointFloatRD(m_rectAmplitudeAxis.X, m_rectAmplitudeAxis.Y);
			// The rotation distance is always 0 here, so the rotation leaves the point unchanged.
			AxisRoundBase.PointToOriginalRotation(m_pointCenter, ref lineStart, fDiagonalDistance);
			m_rectAmplitudeAxis.Location = new PointFloatRD(lineStart.X, lineStart.Y);
			float fScaleNibWidth = (float)m_scaleNib.m_size.m_dWidth;
			float fScaleNibHeight = (float)m_scaleNib.m_size.m_dHeight;

			// The scale nib is centered on the right end of the axis, 2 pixels off vertical
			// center.
			PointFloatRD scaleNibPoint = new PointFloatRD(pointsWhole[1].X - fScaleNibWidth / 2, pointsWhole[1].Y + fScaleNibHeight / 2 - 2);
			AxisRoundBase.PointToOriginalRotation(m_pointCenter, ref scaleNibPoint, fDiagonalDistance);
			m_rectNibMax = new RectangleRD(scaleNibPoint.X, scaleNibPoint.Y, fScaleNibWidth, fScaleNibHeight);
			this.m_dAngleScaleNib = MathRoutines.RadiansAsDegrees(fDiagonalDistance);

			// The old axis draw data is released before it is replaced so it is not leaked.
			m_vertexBufferAxisLine.NullSafeDispose();
			m_vertexBufferAxisLine = m_chart.m_rd.MakeLineDrawData(pointsWhole, true, m_iAxisThickness, LinePattern.Solid, 1, LineAntialias.None, m_axisColor.ToArgb(), LineJointMitering.Mitered, true, false);

			m_bIsAxisDirty = false;
		}

		private string CreateAxisLabelFormat(double divSize)
		{
			// The decade of the division size decides how many decimals are shown. Example:
			// divSize = 0.05 gives div = -1, so it becomes 1, plus 1 below unity, which gives
			// "0.00".
			double num0 = Math.Log10(divSize);
			double num = num0 / 10;
			int div = (int)num0;
			double divref = Math.Pow(10, div - 1);
			bool isless = div < 0;
			if (isless) { div = -div; }
			string format = "0";
			int cc = 0;
			// The loop ends only when divref grows past divSize. A NaN or infinite divSize never
			// meets that test, so the loop does not end.
			while (true)
			{
				divref = Math.Pow(10, cc) * divref;
				if (divSize < divref)
				{
					if (divSize < (divref * 0.1))
					{
						num = divref * 0.1; break;
					}
					else if (divSize < (divref * 0.2))
					{
						num = divref * 0.2; break;
					}
					else if (divSize < (divref * 0.5))
					{
						num = divref * 0.5; break;
					}
					else if (divSize < (divref * 1))
					{
						num = divref * 1; break;
					}


					else
						break;
				}

				else
					cc++;
			}
			if (divSize < 1) { div += 1; }

			double num2 = Math.Log10(Math.Abs(m_dMinRealVal));
			double num3 = Math.Log10(Math.Abs(m_dMaxRealVal));
			// At a decade of 6 or more, for either the step or the value range, scientific format
			// is used.
			if (6 <= div || 6 <= num2 || 6 <= num3)
			{
				format = "0.0E+0";
				var frs = m_dMinRealVal + num;
				frs -= frs % num;
				var lend = (int)((m_dMaxRealVal - m_dMinRealVal) / num);
				var fre = frs + (lend * num);
				string s0 = frs.ToString(format), s1 = ((frs) + num).ToString(format), s2 = fre.ToString(format), s3 = ((fre) - num).ToString(format);

				// When neighboring ticks would print the same, more mantissa digits are added, up
				// to 12 more, until they differ.
				if (s0 == s1 || s2 == s3)
				{
					//Defer to more decimals
					format = "0.00";
					for (int i = 0; i < 12; i++)
					{
						var t0 = frs.ToString(format + "E+0");
						var t1 = ((frs) + num).ToString(format + "E+0");
						var t2 = fre.ToString(format + "E+0");
						var t3 = ((fre) - num).ToString(format + "E+0");
						if (t0 != t1 && t2 != t3)
						{
							if (num2 < 0) { format += "0"; }
							format += "E+0"; return format;
						}
						format += "0";
					}

					format += "E+0";
				}
				return format;
			}
			if (isless || divSize < 0.5)
			{
				format += ".";
				for (int i = 0; i < div; i++)
				{
					format += "0";
				}
			}
			return format;
		}

		internal enum AxisDirection
		{
			Real,
			Img,
			Angular
		}
		#endregion Helpers
	}

	#endregion AxisSmith class

}
