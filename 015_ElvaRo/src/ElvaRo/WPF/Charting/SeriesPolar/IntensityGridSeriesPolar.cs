/*
 * Polar intensity grid: a 2D array indexed [angle, amplitude] is spread over BeginAngle..EndAngle
 * (kept in degrees and in radians) and MinimumAmplitude..MaximumAmplitude. Setting Data sets the
 * rbmdm flag, and UpdateValue rebuilds the renderer's draw data only while that flag is set.
 * FreeDrawData drops the draw data and sets the flag again. UpdateData writes a block into the
 * existing array with wrap-around and patches the draw data in place. UpdateRenderParameters
 * derives the centre, radii and per-index increments from the axis, and the data cursor
 * interpolates a value inside the grid cell under a coordinate.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Extensions;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using ElvaRo.WPF.Charting.Views.ViewRound;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ElvaRo.WPF.Charting.DataCursor;
namespace ElvaRo.WPF.Charting.SeriesPolar
{
	[Serializable]
	[Description("Intensity grid series for polar chart.")]
	public class IntensityGridSeriesPolar : RoundItemBase, IDataCursor<PointDouble3D>
	{
		/// <summary>
		/// The degree values are serialized. Their radian copies are not, and are rebuilt by
		/// OnDeserializedRebuildAngles and by the angle setters.
		/// </summary>
		internal double m_dBeginAngleUI;
		internal double m_dEndAngleUI = 360.0;
		internal double m_dMinAmplitude;
		internal double m_dMaxAmplitude = 100.0;
		[NonSerialized]
		internal double m_dBeginAngleRad;
		[NonSerialized]
		internal double m_dEndAngleRad = 6.2831853071795862;
		[NonSerialized]
		internal double[,] m_data;
		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData m_drawData;
		[NonSerialized]
		internal float m_fStartAngleRad;
		[NonSerialized]
		internal float m_fAngleInc;
		[NonSerialized]
		internal PointFloat m_centerPoint = new PointFloat(-1f, -1f);
		[NonSerialized]
		internal float m_fAmplitudeInc;
		[NonSerialized]
		internal AxisPolar m_axisPolar;
		[NonSerialized]
		private double m_dHalfSize = -1.0;
		[NonSerialized]
		internal double m_dMinRadius = -1.0;
		[NonSerialized]
		internal double m_dMaxRadius = -1.0;
		/// <summary>
		/// Written by the cursor lookup: -1 when no cell applies, otherwise the lower indices of
		/// the cell found.
		/// </summary>
		[NonSerialized]
		internal int m_iCursorAngleIndex;
		[NonSerialized]
		internal int m_iCursorAmplitudeIndex;
		public IntensityGridSeriesPolar()
		{
			Initialize();
		}
		public IntensityGridSeriesPolar(ViewPolar owner, AxisPolar axisPolar)
			: base(owner)
		{
			m_axisPolar = axisPolar;
			Initialize();
		}
		private void Initialize()
		{
			m_title.m_strTitleText = tawgm.rbqwg(65447);
		}
		[OnDeserialized]
		private void OnDeserializedRebuildAngles(StreamingContext context)
		{
			m_dBeginAngleRad = m_dBeginAngleUI.DegToRad();
			m_dEndAngleRad = m_dEndAngleUI.DegToRad();
		}
		/// <summary>
		/// Does nothing until UpdateValue has built draw data. With no array yet, data becomes the
		/// array. Otherwise element [i, j] goes to ((angleStart + i) mod angleCount,
		/// (amplitudeStart + j) mod amplitudeCount). For example, with 360 angle rows and
		/// angleStart 358, a 4-row block lands in rows 358, 359, 0 and 1.
		/// </summary>
		public void UpdateData(int angleStart, int amplitudeStart, double[,] data)
		{
			if (m_drawData != null)
			{
				if (m_data == null)
				{
					m_data = data;
				}
				uint angleCount = (uint)m_data.GetLength(0);
				uint amplitudeCount = (uint)m_data.GetLength(1);
				if (m_data != data)
				{
					for (uint angleIndex = 0u; angleIndex < data.GetLength(0); angleIndex += 1u)
					{
						for (uint amplitudeIndex = 0u; amplitudeIndex < data.GetLength(1); amplitudeIndex += 1u)
						{
							uint targetAngle = ((uint)angleStart + angleIndex) % angleCount;
							uint targetAmplitude = ((uint)amplitudeStart + amplitudeIndex) % amplitudeCount;
							m_data[(int)targetAngle, (int)targetAmplitude] = (float)data[(int)angleIndex, (int)amplitudeIndex];
						}
					}
				}
				// Only the changed block is sent to the renderer, along with the full grid sizes
				// it needs for the same wrap-around.
				m_Chart.m_rd.UpdateIntensityPolarPartialDrawData(ref m_drawData, data, (uint)angleStart, (uint)amplitudeStart, angleCount, amplitudeCount);
				OnPropertyChanged(this, this, 0u, "");
			}
		}
		internal override void rbriy(ChartNode node)
		{
			if (IsDisposed && m_Parent != null && m_Parent.Chart != null && m_Parent.Chart.m_viewPolar.m_listIntensityGridSeries != null)
			{
				m_Parent.Chart.m_viewPolar.m_listIntensityGridSeries.Remove((IntensityGridSeriesPolar)node);
			}
		}
		/// <summary>
		/// Ignores the angle range and always reports the configured amplitude limits with true.
		/// </summary>
		public bool GetMinMaxFromXRange(out double minAmplitude, out double maxAmplitude, double minAngle, double maxAngle)
		{
			minAmplitude = m_dMinAmplitude;
			maxAmplitude = m_dMaxAmplitude;
			return true;
		}
		internal void UpdateRenderParameters()
		{
			// The axis centre and half of the maximum grid diameter are cached for rendering.
			m_centerPoint = m_axis.CenterPoint.ToChartType();
			m_dHalfSize = m_axis.m_dGridDiameterMax / 2.0;
			double startAngle;
			double endAngle;
			// On a reversed axis the data angles are negated before the axis's rendered angle is
			// added, so the grid turns the other way.
			if (m_axis.m_bReversed)
			{
				startAngle = -m_dBeginAngleRad + m_axis.m_dAngularAxisRenderedAngleRad;
				endAngle = -m_dEndAngleRad + m_axis.m_dAngularAxisRenderedAngleRad;
			}
			else
			{
				startAngle = m_dBeginAngleRad + m_axis.m_dAngularAxisRenderedAngleRad;
				endAngle = m_dEndAngleRad + m_axis.m_dAngularAxisRenderedAngleRad;
			}
			m_fStartAngleRad = (float)startAngle;
			// Radii are distances from the centre to the axis coordinates of the minimum and
			// maximum amplitude at the start angle.
			m_dMinRadius = m_centerPoint.DistanceTo(m_axis.ValueToCoordDouble(startAngle, m_dMinAmplitude, false));
			m_dMaxRadius = m_centerPoint.DistanceTo(m_axis.ValueToCoordDouble(startAngle, m_dMaxAmplitude, false));
			if (m_data != null)
			{
				int lastAngleIndex = m_data.GetLength(0) - 1;
				int lastAmplitudeIndex = m_data.GetLength(1) - 1;
				// Dividing by count - 1 puts the first and last index exactly on the range edges.
				// For example, 361 angle rows over 0..2π give an increment of 2π/360.
				m_fAngleInc = (float)((endAngle - startAngle) / lastAngleIndex);
				m_fAmplitudeInc = (float)((m_dMaxRadius - m_dMinRadius) / lastAmplitudeIndex);
			}
		}
		internal override void UpdateValue(double value)
		{
			if (m_axis == null || m_Chart == null)
			{
				return;
			}
			// Nothing is built while the grid diameter is below 1.
			if (m_axis.m_dGridDiameterMax < 1.0)
			{
				return;
			}
			if (m_data == null || !rbmdm)
			{
				return;
			}
			// The flag is cleared before the rebuild, so later calls skip the work until Data or
			// FreeDrawData sets it again.
			rbmdm = false;
			if (m_drawData != null)
			{
				m_drawData.Dispose();
			}
			m_drawData = null;
			m_Chart.m_rd.UpdateIntensityPolarDrawData(ref m_drawData, m_data);
		}
		internal override void FreeDrawData(bool value = false)
		{
			base.FreeDrawData(value);
			if (m_drawData != null)
			{
				m_drawData.Dispose();
			}
			m_drawData = null;
			// Setting the flag makes the next UpdateValue rebuild the freed draw data.
			rbmdm = true;
		}
		internal override bool TryGetMessage(out string title)
		{
			title = ((m_title != null) ? m_title.m_strTitleText : "");
			// The item appears in the legend only when a title exists and ShowInLegendBox is on.
			return m_title != null && m_bShowInLegendBox;
		}
		protected override void Dispose(bool disposing)
		{
			// Draw data is disposed only on an explicit dispose, but the reference is dropped in
			// both cases.
			if (disposing && m_drawData != null)
			{
				m_drawData.Dispose();
			}
			m_drawData = null;
			base.Dispose(disposing);
		}
		[Description("Set subnode owners.")]
		internal override bool SetNewParent(IChartNodeInt owner)
		{
			if (IsDisposed)
			{
				return false;
			}
			bool changed = base.SetNewParent(owner);
			ViewPolar viewPolar = owner as ViewPolar;
			// The axis is bound once: only when the new owner is a ViewPolar, no axis is set yet,
			// the chart reference is valid and the assigned index is non-negative.
			if (viewPolar != null && m_axis == null && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && 0 <= m_iAssignPolarAxisIndex)
			{
				m_axis = viewPolar.m_listAxesPolar[m_iAssignPolarAxisIndex];
				changed = true;
			}
			return changed;
		}
		/// <summary>
		/// Converts the coordinate to polar values (m_dY as the angle in degrees, m_dX as the
		/// amplitude) and answers only inside the configured angle and amplitude ranges. Otherwise
		/// the result is NaN and the distance stays float.MaxValue.
		/// </summary>
		PointDouble3D IDataCursor<PointDouble3D>.rbrkj(PointFloat coord, DataCursor.DataCursor cursor, out PointFloat nearestCoord, out float distance)
		{
			nearestCoord = new PointFloat(float.NaN, float.NaN);
			distance = float.MaxValue;
			m_iCursorAngleIndex = -1;
			m_iCursorAmplitudeIndex = -1;
			if (!m_bEnableCursorTracking || !m_bVisible)
			{
				return new PointDouble3D(double.NaN, double.NaN, double.NaN);
			}
			PointDouble3D result = new PointDouble3D(double.NaN, double.NaN, double.NaN);
			if (!(m_Parent is ViewPolar))
			{
				return result;
			}
			PointPolar pointPolar = m_axis.CoordToValue(coord, false);
			double dAngularCoordRad = pointPolar.m_dY.DegToRad();
			double amplitudeValue = pointPolar.m_dX;
			if (m_data != null && m_dBeginAngleRad <= dAngularCoordRad && dAngularCoordRad <= m_dEndAngleRad && m_dMinAmplitude <= amplitudeValue && amplitudeValue <= m_dMaxAmplitude)
			{
				int angleCount = m_data.GetLength(0);
				int amplitudeCount = m_data.GetLength(1);
				double amplitudeRange = m_dMaxAmplitude - m_dMinAmplitude;
				double angleRange = m_dEndAngleRad - m_dBeginAngleRad;
				// The cell index is the truncated fraction of the range times (count - 1). With
				// angles 0..2π and 361 rows, an angle of π gives index 180.
				int angleIndex = (int)((dAngularCoordRad - m_dBeginAngleRad) / angleRange * (double)(angleCount - 1));
				int nextAngleIndex = angleIndex + 1;
				int amplitudeIndex = (int)((amplitudeValue - m_dMinAmplitude) / amplitudeRange * (double)(amplitudeCount - 1));
				int nextAmplitudeIndex = amplitudeIndex + 1;
				double cellAngleMin = m_dBeginAngleRad + angleRange * (double)angleIndex / (double)(angleCount - 1);
				double cellAngleMax = m_dBeginAngleRad + angleRange * (double)nextAngleIndex / (double)(angleCount - 1);
				double cellAmplitudeMin = m_dMinAmplitude + amplitudeRange * (double)amplitudeIndex / (double)(amplitudeCount - 1);
				double cellAmplitudeMax = m_dMinAmplitude + amplitudeRange * (double)nextAmplitudeIndex / (double)(amplitudeCount - 1);
				// If rounding left the point outside the recomputed cell bounds, the indices are
				// recorded but the value stays NaN.
				if (!(cellAngleMin <= dAngularCoordRad) || !(dAngularCoordRad <= cellAngleMax) || !(cellAmplitudeMin <= amplitudeValue) || !(amplitudeValue <= cellAmplitudeMax))
				{
					m_iCursorAngleIndex = angleIndex;
					m_iCursorAmplitudeIndex = amplitudeIndex;
					return result;
				}
				if (angleCount <= nextAngleIndex)
				{
					nextAngleIndex = 0;
					angleIndex = nextAngleIndex + 1;
				}
				// On the last amplitude row the pair is pulled back to (count - 2, count - 1) so
				// both indices stay in the array.
				if (amplitudeCount <= nextAmplitudeIndex)
				{
					nextAmplitudeIndex = amplitudeCount - 1;
					amplitudeIndex = nextAmplitudeIndex - 1;
				}
				// The cell corners go in as (min angle, min amp), (min angle, max amp), (max
				// angle, max amp) and (max angle, min amp), each with its index pair. The call
				// returns the triangle holding the point as three weights and index pairs, and a
				// negative first angle index means none was found.
				ChartTools.CalculateBarycentricCoordinates(angleIndex, nextAmplitudeIndex, nextAngleIndex, amplitudeIndex, (float)cellAngleMin, (float)cellAmplitudeMin, (float)cellAngleMin, (float)cellAmplitudeMax, (float)cellAngleMax, (float)cellAmplitudeMax, (float)cellAngleMax, (float)cellAmplitudeMin, (float)dAngularCoordRad, (float)amplitudeValue, out double weight1, out double weight2, out double weight3, out int angleIndex1, out int angleIndex2, out int angleIndex3, out int amplitudeIndex1, out int amplitudeIndex2, out int amplitudeIndex3);
				if (0 <= angleIndex1)
				{
					// The interpolated value is the weighted sum of the three corner values.
					double z = weight1 * m_data[angleIndex1, amplitudeIndex1] + weight2 * m_data[angleIndex2, amplitudeIndex2] + weight3 * m_data[angleIndex3, amplitudeIndex3];
					result.X = dAngularCoordRad.RadToDeg();
					result.Y = amplitudeValue;
					result.Z = z;
					// Distance is 0 because the point lies on the grid itself, and the nearest
					// coordinate is the point mapped back through the axis.
					distance = 0f;
					m_iCursorAngleIndex = angleIndex;
					m_iCursorAmplitudeIndex = amplitudeIndex;
					nearestCoord = m_axis.ValueToCoordDouble(dAngularCoordRad, amplitudeValue, false);
				}
			}
			return result;
		}
		public override string ToString()
		{
			return "";
		}
		[Description("Begin angle of data in degrees.")]
		public double BeginAngle
		{
			get
			{
				return m_dBeginAngleUI;
			}
			set
			{
				// Every angle setter keeps the radian copy in step, since rendering and the cursor
				// read radians.
				m_dBeginAngleUI = value;
				m_dBeginAngleRad = m_dBeginAngleUI.DegToRad();
				OnPropertyChanged(this, this, 0u, "");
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
				m_dEndAngleRad = m_dEndAngleUI.DegToRad();
				OnPropertyChanged(this, this, 0u, "");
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
				OnPropertyChanged(this, this, 0u, "");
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
				OnPropertyChanged(this, this, 0u, "");
			}
		}
		[Description("Intensity data in format: [Angle, Amplitude].")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double[,] Data
		{
			get
			{
				return m_data;
			}
			set
			{
				m_data = value;
				// Marks the draw data for a full rebuild on the next UpdateValue.
				rbmdm = true;
				OnPropertyChanged(this, this, 32u, "");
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
				OnPropertyChanged(this, this, 0u, "");
			}
		}
		[Description("Legend box value format.")]
		public string LegendBoxValueFormat
		{
			get
			{
				return m_strLegendBoxValuesFormat;
			}
			set
			{
				// LegendBoxValueFormat and PaletteValueFormat read and write the same field.
				m_strLegendBoxValuesFormat = value;
				OnPropertyChanged(this, this, 0u, "");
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
				OnPropertyChanged(this, this, 0u, "");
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
				OnPropertyChanged(this, this, 0u, "");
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
				OnPropertyChanged(this, this, 0u, "");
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
				// Assigning the current title instance does nothing and raises no change.
				if (value != m_title)
				{
					SetTitle(value);
					OnPropertyChanged(this, this, 0u, "");
				}
			}
		}
	}
}
