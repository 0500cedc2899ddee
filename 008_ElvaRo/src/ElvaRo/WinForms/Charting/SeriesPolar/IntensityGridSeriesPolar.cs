/*
 * Draws a polar intensity grid: a two-dimensional array indexed [angle, amplitude], spread over an
 * angular sector and an amplitude band, with its legend entry reported as paletted by value.
 * Setting Data marks the render data dirty, and OnRangeChanged later rebuilds the whole rendering
 * buffer from the array. UpdateData instead writes a block into the stored array and patches the
 * existing buffer in place. WorldObjectModified turns the angle and amplitude ranges, the axis
 * rotation and the axis direction into a screen-space start angle, radii and cell sizes. The
 * data-cursor method maps a screen point back onto the grid and interpolates a value from nearby
 * nodes.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using ElvaRo.WinForms.Charting.Views.ViewRound;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.WinForms.Charting.Axes;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using IntensityGridBuffer = ElvaRo.RenderingEngine.DrawData;
namespace ElvaRo.WinForms.Charting.SeriesPolar
{
	[Serializable]
	[Description("Intensity grid series for polar chart.")]
	public class IntensityGridSeriesPolar : RoundItemBase, IDataCursor<PointDouble3D>, ILegendBoxItem
	{
		/// <summary>
		/// The angle range is stored twice: these degree values are serialized and returned by the
		/// public properties, and the radian copies below are derived from them.
		/// </summary>
		internal double m_dBeginAngleUI;
		internal double m_dEndAngleUI = 360.0;
		internal double m_dMinAmplitude;
		internal double m_dMaxAmplitude = 100.0;
		[NonSerialized]
		internal double m_dBeginAngle = 0.0;
		[NonSerialized]
		internal double m_dEndAngle = 6.2831853071795862;
		[NonSerialized]
		internal IntensityGridBuffer m_objDxIntensityGrid;
		[NonSerialized]
		internal float m_fDxRenderedBeginAngle;
		[NonSerialized]
		internal float m_fDxCellSizeAngle;
		[NonSerialized]
		internal float m_fDxCellSizeRadius;
		[NonSerialized]
		internal RenderingDefinitions.PointFloat m_ptfTranslationXYStart = new RenderingDefinitions.PointFloat(-1f, -1f);
		[NonSerialized]
		private double m_dTranslationXYDims = -1.0;
		/// <summary>
		/// Distances in screen units from the axis center to the minimum and maximum amplitude.
		/// They stay at -1 until WorldObjectModified runs.
		/// </summary>
		[NonSerialized]
		internal double m_dMinRadius = -1.0;
		[NonSerialized]
		internal double m_dMaxRadius = -1.0;
		[NonSerialized]
		internal AxisPolar m_refDxAxisPolar;
		/// <summary>
		/// Grid indices of the last cursor hit, set by the data-cursor method. A value of -1 means
		/// no hit.
		/// </summary>
		[NonSerialized]
		internal int m_refDxAngleDataIndexHit;
		[NonSerialized]
		internal int m_refDxAmplitudeDataIndexHit;
		[NonSerialized]
		internal double[,] m_arrDataIntensities2Dim;

		public IntensityGridSeriesPolar()
		{
			ConstructInternal();
		}

		public IntensityGridSeriesPolar(ViewPolar owner, AxisPolar axisPolar)
			: base(owner)
		{
			m_axisPolar = axisPolar;
			ConstructInternal();
		}

		private void ConstructInternal()
		{
			// The default legend title comes from localized strings, so every constructor path
			// gets it.
			Title.m_strTitleText = Localization.Strings.LegendItemDefaultTitleIntensityGridPolarSeries;
		}

		[OnDeserialized]
		private void OnDeserializedRebuildAngles(StreamingContext context)
		{
			m_dBeginAngle = m_dBeginAngleUI.DegToRad();
			m_dEndAngle = m_dEndAngleUI.DegToRad();
		}

		[Description("Set subnode owners.")]
		internal override bool ChangeParentChartNode(IChartNodeInt node)
		{
			if (m_bIsDisposing)
			{
				return false;
			}
			bool result = base.ChangeParentChartNode(node);
			ViewPolar viewPolar = node as ViewPolar;
			// Binds an axis only when the series is being attached to a ViewPolar, has no axis
			// yet, the chart is valid, and an axis index was assigned. Returning true reports that
			// the node changed.
			if (viewPolar != null && m_axisPolar == null && ChartExtensions.IsValid(m_Chart, false) && m_iAssignPolarAxisIndex >= 0)
			{
				m_axisPolar = viewPolar.m_listAxesPolar[m_iAssignPolarAxisIndex];
				result = true;
			}
			return result;
		}

		public void UpdateData(int angleStart, int amplitudeStart, double[,] data)
		{
			// Does nothing until OnRangeChanged has built the buffer, so calls made before the
			// first render are dropped.
			if (m_objDxIntensityGrid != null)
			{
				// With no stored grid yet, the passed block becomes the whole grid, and its size
				// sets the wrap-around dimensions.
				if (m_arrDataIntensities2Dim == null)
				{
					m_arrDataIntensities2Dim = data;
				}
				uint angleCount = (uint)m_arrDataIntensities2Dim.GetLength(0);
				uint amplitudeCount = (uint)m_arrDataIntensities2Dim.GetLength(1);
				// When the caller passes the stored array itself, the values are already in place
				// and only the buffer patch runs.
				if (m_arrDataIntensities2Dim != data)
				{
					for (uint angleIndex = 0u; angleIndex < data.GetLength(0); angleIndex++)
					{
						for (uint amplitudeIndex = 0u; amplitudeIndex < data.GetLength(1); amplitudeIndex++)
						{
							// Target indices wrap around the grid. For example, with 360 angle
							// rows, angleStart 358 and a 4-row block, rows 358, 359, 0 and 1 are
							// written.
							uint targetAngleIndex = (uint)(angleStart + angleIndex) % angleCount;
							uint targetAmplitudeIndex = (uint)(amplitudeStart + amplitudeIndex) % amplitudeCount;
							m_arrDataIntensities2Dim[targetAngleIndex, targetAmplitudeIndex] = (float)data[angleIndex, amplitudeIndex];
						}
					}
				}
				m_Chart.m_rd.UpdateIntensityPolarPartialDrawData(ref m_objDxIntensityGrid, data, (uint)angleStart, (uint)amplitudeStart, angleCount, amplitudeCount);
				InvalidateChart(0u);
			}
		}

		internal override void ImplDispose(ChartNode chartNode)
		{
			ViewPolar viewPolar = (object)m_Parent as ViewPolar;
			// The series is removed from the parent view's list only once it is marked disposed.
			if (m_bIsDisposed && viewPolar != null && viewPolar.m_listIntensityGridSeries != null)
			{
				viewPolar.m_listIntensityGridSeries.Remove((IntensityGridSeriesPolar)(object)chartNode);
			}
		}

		public bool GetMinMaxFromXRange(out double minAmplitude, out double maxAmplitude, double minAngle, double maxAngle)
		{
			// The angle range is ignored. The configured amplitude bounds are returned as the
			// value range, and the result is always true.
			minAmplitude = m_dMinAmplitude;
			maxAmplitude = m_dMaxAmplitude;
			return true;
		}

		internal void WorldObjectModified()
		{
			m_ptfTranslationXYStart = m_axisPolar.Center;
			m_dTranslationXYDims = (double)m_axisPolar.m_dGridDiameterMax * 0.5;
			double renderedEndAngle = 0.0;
			double renderedBeginAngle;
			if (m_axisPolar.m_bReversed)
			{
				// A reversed axis negates the data angles before adding the axis rotation. For
				// example, begin 0, end 2π and rotation π/2 give rendered begin π/2 and end π/2 −
				// 2π, so the sweep runs clockwise.
				renderedBeginAngle = 0.0 - m_dBeginAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad;
				renderedEndAngle = 0.0 - m_dEndAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad;
			}
			else
			{
				renderedBeginAngle = m_dBeginAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad;
				renderedEndAngle = m_dEndAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad;
			}
			m_fDxRenderedBeginAngle = (float)renderedBeginAngle;
			// Radii are measured along the begin angle, as distances from the center to the screen
			// points of the minimum and maximum amplitude.
			m_dMinRadius = m_ptfTranslationXYStart.DistanceTo(m_axisPolar.ValueToCoord(renderedBeginAngle, m_dMinAmplitude, false));
			m_dMaxRadius = m_ptfTranslationXYStart.DistanceTo(m_axisPolar.ValueToCoord(renderedBeginAngle, m_dMaxAmplitude, false));
			if (m_arrDataIntensities2Dim != null)
			{
				// N nodes span N-1 cells. For example, 5 angle rows over 2π give 4 cells of π/2
				// each.
				int angleSteps = m_arrDataIntensities2Dim.GetLength(0) - 1;
				int amplitudeSteps = m_arrDataIntensities2Dim.GetLength(1) - 1;
				m_fDxCellSizeAngle = (float)((renderedEndAngle - renderedBeginAngle) / angleSteps);
				m_fDxCellSizeRadius = (float)((m_dMaxRadius - m_dMinRadius) / amplitudeSteps);
			}
		}

		internal override void OnRangeChanged(double fts)
		{
			// Rebuilding is skipped when there is no axis or chart, or when the grid diameter is
			// below 1, because there is nothing visible to draw into.
			if (m_axisPolar == null || m_Chart == null || m_axisPolar.m_dGridDiameterMax < 1.0)
			{
				return;
			}
			if (m_arrDataIntensities2Dim == null || !m_bRenderDataDirty)
			{
				return;
			}
			// The flag is cleared first, so later range changes reuse the buffer until Data is
			// replaced or FreeDrawData marks it dirty again.
			m_bRenderDataDirty = false;
			// The GPU buffer is rebuilt from scratch only when data was replaced (m_bRenderDataDirty);
			// UpdateData patches it in place instead.
			ChartExtensions.SafeDispose(m_objDxIntensityGrid);
			m_objDxIntensityGrid = null;
			m_Chart.m_rd.UpdateIntensityPolarDrawData(ref m_objDxIntensityGrid, m_arrDataIntensities2Dim);
		}

		internal override void FreeDrawData(bool fts = false)
		{
			base.FreeDrawData(fts);
			ChartExtensions.SafeDispose(m_objDxIntensityGrid);
			m_objDxIntensityGrid = null;
			// Marking the data dirty makes the next OnRangeChanged rebuild the released buffer
			// from the stored array.
			m_bRenderDataDirty = true;
		}

		internal override bool SeriesHasLegendBoxSettings(out string legendBoxName)
		{
			// The legend name falls back to an empty string without a title. The entry is shown
			// only when a title exists and ShowInLegendBox is on.
			legendBoxName = ((m_title != null) ? m_title.m_strTitleText : string.Empty);
			return m_title != null && m_bShowInLegendBox;
		}

		protected override void Dispose(bool disposing)
		{
			// The buffer is disposed only on an explicit dispose, but the reference is cleared in
			// both cases.
			if (disposing && m_objDxIntensityGrid != null)
			{
				m_objDxIntensityGrid.Dispose();
			}
			m_objDxIntensityGrid = null;
			base.Dispose(disposing);
		}

		PointDouble3D IDataCursor<PointDouble3D>.ycqvk(PointFloat coord, DataCursor.DataCursor activCur, out PointFloat dataCoord, out float dist)
		{
			dataCoord = new PointFloat(float.NaN, float.NaN);
			dist = float.MaxValue;
			// Outputs are reset first, so every early return reports NaN values, an infinite
			// distance and no hit indices.
			m_refDxAngleDataIndexHit = -1;
			m_refDxAmplitudeDataIndexHit = -1;
			if (!m_bEnableCursorTracking || !m_bVisible)
			{
				return new PointDouble3D(double.NaN, double.NaN, double.NaN);
			}
			PointDouble3D result = new PointDouble3D(double.NaN, double.NaN, double.NaN);
			if (!(m_Parent is ViewPolar) || m_arrDataIntensities2Dim == null)
			{
				return result;
			}
			// The axis returns the angle in degrees. It is converted to radians to compare with
			// the unrotated data range, because cursor hits are tested in data space rather than
			// in rendered screen angles.
			PointPolar polarValue = m_axisPolar.CoordToValue(coord, false);
			double angle = polarValue.Angle.DegToRad();
			double amplitude = polarValue.Amplitude;
			if (m_dBeginAngle <= angle && angle <= m_dEndAngle && m_dMinAmplitude <= amplitude && amplitude <= m_dMaxAmplitude)
			{
				int angleCount = m_arrDataIntensities2Dim.GetLength(0);
				int amplitudeCount = m_arrDataIntensities2Dim.GetLength(1);
				double amplitudeRange = m_dMaxAmplitude - m_dMinAmplitude;
				double angleRange = m_dEndAngle - m_dBeginAngle;
				// Cell lookup example: begin 0, end 2π and 5 angle rows give angle π at (π/2π)*4 =
				// 2, so the cell spans π to 3π/2. Amplitude 0–100 over 11 nodes puts 37 at index
				// 3, in the cell from 30 to 40.
				int angleIndex = (int)((angle - m_dBeginAngle) / angleRange * (double)(angleCount - 1));
				int nextAngleIndex = angleIndex + 1;
				int amplitudeIndex = (int)((amplitude - m_dMinAmplitude) / amplitudeRange * (double)(amplitudeCount - 1));
				int nextAmplitudeIndex = amplitudeIndex + 1;
				double cellAngleLow = m_dBeginAngle + angleRange * (double)angleIndex / (double)(angleCount - 1);
				double cellAngleHigh = m_dBeginAngle + angleRange * (double)nextAngleIndex / (double)(angleCount - 1);
				double cellAmplitudeLow = m_dMinAmplitude + amplitudeRange * (double)amplitudeIndex / (double)(amplitudeCount - 1);
				double cellAmplitudeHigh = m_dMinAmplitude + amplitudeRange * (double)nextAmplitudeIndex / (double)(amplitudeCount - 1);
				// If rounding places the point outside the computed cell, the hit indices are
				// still recorded but no value is returned.
				if (!(cellAngleLow <= angle) || !(angle <= cellAngleHigh) || !(cellAmplitudeLow <= amplitude) || !(amplitude <= cellAmplitudeHigh))
				{
					m_refDxAngleDataIndexHit = angleIndex;
					m_refDxAmplitudeDataIndexHit = amplitudeIndex;
					return result;
				}
				if (angleCount <= nextAngleIndex)
				{
					nextAngleIndex = 0;
					angleIndex = nextAngleIndex + 1;
				}
				// A point on the maximum amplitude gets the last node as its index, so the pair is
				// moved back one step. With 11 nodes, index 10 and next 11 become 9 and 10.
				if (amplitudeCount <= nextAmplitudeIndex)
				{
					nextAmplitudeIndex = amplitudeCount - 1;
					amplitudeIndex = nextAmplitudeIndex - 1;
				}
				// The four cell corners are passed in. The helper picks three nodes, whose
				// barycentric weights are applied to their stored intensities below.
				ChartTools.CalculateBarycentricCoeffs(angleIndex, nextAmplitudeIndex, nextAngleIndex, amplitudeIndex, (float)cellAngleLow, (float)cellAmplitudeLow, (float)cellAngleLow, (float)cellAmplitudeHigh, (float)cellAngleHigh, (float)cellAmplitudeHigh, (float)cellAngleHigh, (float)cellAmplitudeLow, (float)angle, (float)amplitude, out double weightA, out double weightB, out double weightC, out int iAAngleIndex, out int iBAngleIndex, out int iCAngleIndex, out int iAAmplitudeIndex, out int iBAmplitudeIndex, out int iCAmplitudeIndex);
				if (0 <= iAAngleIndex)
				{
					double value = weightA * m_arrDataIntensities2Dim[iAAngleIndex, iAAmplitudeIndex] + weightB * m_arrDataIntensities2Dim[iBAngleIndex, iBAmplitudeIndex] + weightC * m_arrDataIntensities2Dim[iCAngleIndex, iCAmplitudeIndex];
					result.X = angle.RadToDeg();
					result.Y = amplitude;
					result.Z = value;
					// A successful hit reports zero distance and the screen position of the data
					// point.
					dist = 0f;
					m_refDxAngleDataIndexHit = angleIndex;
					m_refDxAmplitudeDataIndexHit = amplitudeIndex;
					dataCoord = ChartExtensions.PointRDToPoint(m_axisPolar.ValueToCoord(angle, amplitude, false));
				}
			}
			return result;
		}

		public override string ToString()
		{
			return "";
		}

		bool ILegendBoxItem.RenderWithScale => true;

		SurfaceFillStyle ILegendBoxItem.SurfaceFillStyle => SurfaceFillStyle.PalettedByValue;

		string ILegendBoxItem.UnitsText => m_strUnitsText;

		double ILegendBoxItem.ContourLineWidth => 0.0;

		ColorRD ILegendBoxItem.ToneColor => ColorRD.Transparent;

		bool ILegendBoxItem.IsPaletted => true;

		bool ILegendBoxItem.HasWireframeEnabled => false;

		SurfaceWireframeType3D ILegendBoxItem.WireframeType3D => SurfaceWireframeType3D.None;

		double ILegendBoxItem.WireframeLineWidth => 0.0;

		ColorRD ILegendBoxItem.WireframeLineColor => ColorRD.Transparent;

		LinePattern ILegendBoxItem.WireframeLinePattern => default(LinePattern);

		[Description("Begin angle of data in degrees.")]
		public double BeginAngle
		{
			get
			{
				return m_dBeginAngleUI;
			}
			set
			{
				m_dBeginAngleUI = value;
				// The radian copy is kept in step with the degree value used by the cursor and by
				// WorldObjectModified.
				m_dBeginAngle = m_dBeginAngleUI.DegToRad();
				InvalidateChart(32u);
			}
		}

		[Description("End angle of data in degrees.")]
		public double EndAngle
		{
			get
			{
				return m_dEndAngleUI;
			}
			set
			{
				m_dEndAngleUI = value;
				m_dEndAngle = m_dEndAngleUI.DegToRad();
				InvalidateChart(32u);
			}
		}

		[Description("Minimum amplitude  of data.")]
		public double MinimumAmplitude
		{
			get
			{
				return m_dMinAmplitude;
			}
			set
			{
				m_dMinAmplitude = value;
				InvalidateChart(32u);
			}
		}

		[Description("Maximum amplitude  of data.")]
		public double MaximumAmplitude
		{
			get
			{
				return m_dMaxAmplitude;
			}
			set
			{
				m_dMaxAmplitude = value;
				InvalidateChart(32u);
			}
		}

		[Description("Intensity data in format: [Angle, Amplitude].")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double[,] Data
		{
			get
			{
				return m_arrDataIntensities2Dim;
			}
			set
			{
				m_arrDataIntensities2Dim = value;
				// The buffer is not rebuilt here. The dirty flag defers that to the next
				// OnRangeChanged.
				m_bRenderDataDirty = true;
				ExecPropertyChanged(this, this, Repaint.Series | Repaint.Data, "");
			}
		}

		[Description("Show series in LegendBox.")]
		public bool ShowInLegendBox
		{
			get
			{
				return m_bShowInLegendBox;
			}
			set
			{
				m_bShowInLegendBox = value;
				InvalidateChart(0u);
			}
		}

		/// <summary>
		/// LegendBoxValueFormat and PaletteValueFormat share one field, so setting either one
		/// changes both.
		/// </summary>
		[Description("Legend box value format.")]
		public string LegendBoxValueFormat
		{
			get
			{
				return m_strLegendBoxValuesFormat;
			}
			set
			{
				m_strLegendBoxValuesFormat = value;
				InvalidateChart(0u);
			}
		}

		[Description("Units texts, shown in legend box.")]
		public string LegendBoxUnits
		{
			get
			{
				return m_strUnitsText;
			}
			set
			{
				m_strUnitsText = value;
				InvalidateChart(0u);
			}
		}

		[Description("Palette colors for values.")]
		public ValueRangePalette ValueRangePalette
		{
			get
			{
				return m_palette;
			}
			set
			{
				m_palette = value;
				InvalidateChart(0u);
			}
		}

		[Description("Palette value LegendBox format string.")]
		public string PaletteValueFormat
		{
			get
			{
				return m_strLegendBoxValuesFormat;
			}
			set
			{
				m_strLegendBoxValuesFormat = value;
				InvalidateChart(0u);
			}
		}

		[Description("Gets or sets title.")]
		public RoundSeriesTitle Title
		{
			get
			{
				return m_title;
			}
			set
			{
				// SetTitle runs only when a different title object is assigned.
				if (value != m_title)
				{
					SetTitle(value);
					InvalidateChart(0u);
				}
			}
		}
	}
}
