/*
 * Draws a polar intensity grid: a double[,] matrix indexed [angle, amplitude] that is laid over an
 * angular sector, from begin to end angle, and a ring, from minimum to maximum amplitude. The
 * dependency property callbacks copy each setting into an m_ field, with angles also kept in
 * radians, and invalidate the chart. Setting Data frees the engine draw data and sets mtyin, so
 * the next SetPieSampledRadiusStart call rebuilds the draw data from m_aData. UpdateGeometry turns
 * the range fields and the polar axis into a render start angle and per-cell angle and radius
 * steps. UpdateData patches part of the matrix without a full rebuild, and the data cursor search
 * maps a screen point back to cell indices and an interpolated value.
 */
using System.ComponentModel;
using ElvaRo.Common.InternalExtensions; // DistanceTo
namespace ElvaRo.WPF.ChartingMVVM.SeriesPolar
{
	/// <summary>
	/// Intensity grid series for polar chart.
	/// </summary>
	[global::System.Serializable]
	[Description("Intensity grid series for polar chart.")]
	public partial class IntensityGridSeriesPolar : ElvaRo.WPF.ChartingMVVM.Views.ViewRound.RoundItemBase, ElvaRo.WPF.ChartingMVVM.DataCursor.IDataCursor<PointDouble3D>
	{
		/// <summary>
		/// Degree and amplitude copies of the dependency properties, with the same defaults as the
		/// registrations below. The change callbacks compare against these fields to skip values
		/// that have not changed.
		/// </summary>
		internal double m_dBeginAngleUI = 0;
		internal double m_dEndAngleUI = 360;
		internal double m_dMinAmplitude = 0;
		internal double m_dMaxAmplitude = 100;

		public IntensityGridSeriesPolar()
		{
			InitializeTitle();
		}

		public IntensityGridSeriesPolar(ElvaRo.WPF.ChartingMVVM.Views.ViewPolar.ViewPolar owner, ElvaRo.WPF.ChartingMVVM.Axes.AxisPolar axisPolar) : base(owner)
		{
			this.m_axisPolar = axisPolar;
			InitializeTitle();
		}

		/// <summary>
		/// Stores the default title text in m_title and pushes it into TextProperty with
		/// SetCurrentValue, which changes the value without replacing any binding on that property.
		/// </summary>
		private void InitializeTitle()
		{
			this.m_title.m_strTitleText = global::jjkxj.mudtt(58461);
			this.m_title.SetCurrentValue(ElvaRo.WPF.ChartingMVVM.Titles.TitleBase.TextProperty, this.m_title.m_strTitleText);
		}

		/// <summary>
		/// Radian copies of the angle range, kept in step by the angle callbacks. The end defaults
		/// to 2π to match the 360 degree default. Both UpdateGeometry and the cursor search read
		/// these fields, not the degree fields.
		/// </summary>
		[global::System.NonSerialized]
		internal double m_dBeginAngleRad;

		[global::System.NonSerialized]
		internal double m_dEndAngleRad = 2 * 3.1415926535897931;

		/// <summary>
		/// Updates specified region in the data matrix living on the graphics context (DirectX hardware).
		/// For example, if you have an s x t matrix on the screen, you can update the values in a sub matrix of size
		/// data.GetLength(0) x data.GetLength(1) starting from position (angleStart, amplitudeStart).
		/// 
		/// Note that setting the Data property when a matrix already exists upon the graphics context, 
		/// is an expensive procedure.
		/// 
		/// Use this procedure if you want to update a smaller region of the matrix.
		/// </summary>
		/// <param name="angleStart">Angle index of the first item to be placed on the matrix.</param>
		/// <param name="amplitudeStart">Amplitude index of the first item to be placed on the matrix.</param>
		/// <param name="data">Data in format: [Angle, Amplitude].</param>
		public void UpdateData(int angleStart, int amplitudeStart, double[,] data)
		{
			// Nothing happens until the engine draw data exists, so this only works after
			// SetPieSampledRadiusStart has built it from a full matrix.
			if (m_renderData != null)
			{
				// When no matrix is stored yet, the passed block becomes the whole matrix, and its
				// size becomes the wrap-around size.
				if (m_aData == null)
				{
					m_aData = data;
				}
				uint angleCount = (uint)m_aData.GetLength(0);
				uint amplitudeCount = (uint)m_aData.GetLength(1);
				// When data is the stored matrix itself, its values are already in place, so only
				// the engine copy is updated.
				if (m_aData != data)
				{
					for (uint angleIndex = 0; angleIndex < data.GetLength(0); angleIndex++)
					{
						for (uint amplitudeIndex = 0; amplitudeIndex < data.GetLength(1); amplitudeIndex++)
						{
							// Target indices wrap modulo the stored dimensions, so a block that
							// runs past an edge continues at index 0. For example, with 360 angle
							// rows, angleStart 358 and a 4-row block write rows 358, 359, 0 and 1.
							uint targetAngleIndex = ((uint)angleStart + angleIndex) % angleCount;
							uint targetAmplitudeIndex = ((uint)amplitudeStart + amplitudeIndex) % amplitudeCount;
							this.m_aData[targetAngleIndex, targetAmplitudeIndex] = (float)data[angleIndex, amplitudeIndex];
						}
					}
				}
				// The engine gets the block, its start indices and the full matrix size so it can
				// update only that region. ChildPropertyChanged then reports the change up the
				// owner chain.
				this.m_chart.m_rd.UpdateIntensityPolarPartialDrawData(ref this.m_renderData, data, (uint)angleStart, (uint)amplitudeStart, angleCount, amplitudeCount);
				this.ChildPropertyChanged(this, this, 0u, "");
			}
		}

		/// <summary>
		/// Working matrix in [angle, amplitude] order. It is set from Data, or from the first
		/// UpdateData block when empty, and is read by the geometry, rebuild and cursor code.
		/// </summary>
		[global::System.NonSerialized]
		internal double[,] m_aData;

		/// <summary>
		/// Engine draw data built from m_aData. It is null before the first build and after
		/// FreeDrawData or Dispose.
		/// </summary>
		[global::System.NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData m_renderData;

		/// <summary>
		/// Start angle of the rendered sector in radians, with the axis rotation and reversal
		/// applied by UpdateGeometry.
		/// </summary>
		[global::System.NonSerialized]
		internal float m_fRenderBeginAngle;

		/// <summary>
		/// Angle per matrix row: the rendered sweep divided by the row count minus one, so the
		/// first and last rows fall exactly on the begin and end angles.
		/// </summary>
		[global::System.NonSerialized]
		internal float m_fAngleStep;

		/// <summary>
		/// Screen radius per amplitude column, spread the same way between the minimum and maximum
		/// amplitude radii.
		/// </summary>
		[global::System.NonSerialized]
		internal float m_fAmplitudeStep;

		/// <summary>
		/// Grid center in screen coordinates. It stays (-1, -1) until UpdateGeometry copies it from
		/// the axis.
		/// </summary>
		[global::System.NonSerialized]
		internal ElvaRo.RenderingDefinitions.PointFloat m_center = new ElvaRo.RenderingDefinitions.PointFloat(-1f, -1f);

		/// <summary>
		/// Removes this series from the polar view's intensity grid list when m_bIsDisposedByOwner is set. Each
		/// link of the owner chain is checked first, so a detached series is skipped.
		/// </summary>
		internal override void muegk(ChartNode node)
		{
			if (this.m_bIsDisposedByOwner && this.m_owner != null && this.m_owner.Chart != null && this.m_owner.Chart.m_viewPolar.m_listIntensityGridSeries != null)
			{
				this.m_owner.Chart.m_viewPolar.m_listIntensityGridSeries.Remove((IntensityGridSeriesPolar)node);
			}
		}


		/// <summary>
		/// Returns amplitude start and end by angle.
		/// </summary>
		/// <param name="minAmplitude">Return value, minimum y for angle</param>
		/// <param name="maxAmplitude">Return value, maximum y for angle</param>
		/// <param name="minAngle">Angle lower bound</param>
		/// <param name="maxAngle">Angle upper bound</param>
		/// <returns>True if succeed</returns>
		public bool GetMinMaxFromXRange(out double minAmplitude, out double maxAmplitude, double minAngle, double maxAngle)
		{
			// The angle bounds are not used, because the series covers the same amplitude span at
			// every angle. The configured minimum and maximum are returned, and the call always
			// reports success.
			minAmplitude = this.m_dMinAmplitude;
			maxAmplitude = this.m_dMaxAmplitude;
			return true;
		}

		/// <summary>
		/// Recomputes the center, radius, amplitude radii, render start angle and step sizes from
		/// the polar axis and the current range fields.
		/// </summary>
		internal void UpdateGeometry()
		{
			this.m_center = this.m_axisPolar.PointCenter;
			this.m_dRadius = (double)this.m_axisPolar.m_dGridDiameterMax / 2.0;
			double beginAngle;
			double endAngle;
			// A reversed axis negates the series angles before the axis rotation is added. For
			// example, begin 0 and end 2π with a rotation of π/2 give π/2 and -3π/2 when reversed,
			// and π/2 and 5π/2 otherwise.
			if (this.m_axisPolar.m_bReversed)
			{
				beginAngle = -this.m_dBeginAngleRad + this.m_axisPolar.m_dAngularAxisRenderedAngleRad;
				endAngle = -this.m_dEndAngleRad + this.m_axisPolar.m_dAngularAxisRenderedAngleRad;
			}
			else
			{
				beginAngle = this.m_dBeginAngleRad + this.m_axisPolar.m_dAngularAxisRenderedAngleRad;
				endAngle = this.m_dEndAngleRad + this.m_axisPolar.m_dAngularAxisRenderedAngleRad;
			}
			this.m_fRenderBeginAngle = (float)beginAngle;
			// Each amplitude radius is the distance from the center to that amplitude's axis
			// position at the begin angle, so the radii follow the axis's own amplitude scaling.
			this.m_dMinAmplitudeRadius = this.m_center.DistanceTo(this.m_axisPolar.ValueToCoord(beginAngle, this.m_dMinAmplitude, false));
			this.m_dMaxAmplitudeRadius = this.m_center.DistanceTo(this.m_axisPolar.ValueToCoord(beginAngle, this.m_dMaxAmplitude, false));
			if (this.m_aData != null)
			{
				// The steps divide by the gaps between samples, which is the count minus one. For
				// example, 361 rows across 2π give 2π/360 per row. A single row or column makes
				// the divisor zero.
				int angleSteps = this.m_aData.GetLength(0) - 1;
				int amplitudeSteps = this.m_aData.GetLength(1) - 1;
				this.m_fAngleStep = (float)((endAngle - beginAngle) / angleSteps);
				this.m_fAmplitudeStep = (float)((this.m_dMaxAmplitudeRadius - this.m_dMinAmplitudeRadius) / amplitudeSteps);
			}
		}

		/// <summary>
		/// Half of the axis's maximum grid diameter, set by UpdateGeometry.
		/// </summary>
		[global::System.NonSerialized]
		private double m_dRadius = -1.0;

		/// <summary>
		/// Screen distances from the center to the minimum and maximum amplitude. Both stay -1
		/// until UpdateGeometry runs.
		/// </summary>
		[global::System.NonSerialized]
		internal double m_dMinAmplitudeRadius = -1.0;

		[global::System.NonSerialized]
		internal double m_dMaxAmplitudeRadius = -1.0;

		/// <summary>
		/// Rebuilds the engine draw data from m_aData only when mtyin marks it as needed. It
		/// returns early when there is no axis or chart, when the grid diameter is under one, or
		/// when there is no data.
		/// </summary>
		internal override void SetPieSampledRadiusStart(double value)
		{
			if (this.m_axisPolar == null || this.m_chart == null)
			{
				return;
			}
			if (this.m_axisPolar.m_dGridDiameterMax < 1.0)
			{
				return;
			}
			if (this.m_aData == null || !this.mtyin)
			{
				return;
			}
			// The flag is cleared before the build, so each FreeDrawData leads to one rebuild.
			this.mtyin = false;
			// The old draw data is disposed and the reference nulled, so the engine call starts
			// from an empty reference.
			this.m_renderData.NullSafeDispose();
			this.m_renderData = null;
			this.m_chart.m_rd.UpdateIntensityPolarDrawData(ref this.m_renderData, this.m_aData);
		}

		/// <summary>
		/// Releases the engine draw data and sets mtyin so the next SetPieSampledRadiusStart
		/// rebuilds it. OnDataChanged calls this for every new matrix.
		/// </summary>
		internal override void FreeDrawData(bool disposing = false)
		{
			base.FreeDrawData(disposing);
			this.m_renderData.NullSafeDispose();
			this.m_renderData = null;
			this.mtyin = true;
		}

		/// <summary>
		/// Gives the title text, or an empty string without a title, and reports a legend entry
		/// only when there is a title and ShowInLegendBox is on.
		/// </summary>
		internal override bool SetPieSampledRadiusEnd(out string text)
		{
			text = ((this.m_title != null) ? this.m_title.m_strTitleText : "");
			return this.m_title != null && this.m_bShowInLegendBox;
		}

		protected override void Dispose(bool disposing)
		{
			// The draw data is disposed only on an explicit dispose, but the reference is cleared
			// on both paths before the base class runs.
			if (disposing && this.m_renderData != null)
			{
				this.m_renderData.Dispose();
			}
			this.m_renderData = null;
			base.Dispose(disposing);
		}

		/// <summary>
		/// Set subnode owners.
		/// </summary>
		[Description("Set subnode owners.")]
		internal override bool SetSubNodeOwners(IChartNodeInt owner)
		{
			// Returns false without touching the axis when m_bIsDisposedByOwner is set.
			if (this.m_bIsDisposedByOwner)
			{
				return false;
			}
			// When the owner is a polar view, no axis is bound yet and the chart reference is
			// valid, the axis is taken from the view's axis list at m_iAssignPolarAxisIndex. A
			// negative index leaves the axis unset.
			bool changed = base.SetSubNodeOwners(owner);
			ElvaRo.WPF.ChartingMVVM.Views.ViewPolar.ViewPolar viewPolar = owner as ElvaRo.WPF.ChartingMVVM.Views.ViewPolar.ViewPolar;
			if (viewPolar != null && this.m_axisPolar == null && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(this.m_chart, false) && 0 <= this.m_iAssignPolarAxisIndex)
			{
				this.m_axisPolar = viewPolar.m_listAxesPolar[this.m_iAssignPolarAxisIndex];
				changed = true;
			}
			return changed;
		}

		/// <summary>
		/// Cell indices from the last cursor search. Both are -1 when no cell was found.
		/// </summary>
		[global::System.NonSerialized]
		internal int m_iCursorAngleIndex;

		[global::System.NonSerialized]
		internal int m_iCursorAmplitudeIndex;

		// The data cursor hands the chart's PointFloat (IDataCursor, as DataCursorXY/Polar/Smith call it); the search below works on the
		// engine point, so the interface member converts at the boundary (RDConv) and calls it.
		PointDouble3D ElvaRo.WPF.ChartingMVVM.DataCursor.IDataCursor<PointDouble3D>.findNearestSourcePoint(ElvaRo.WPF.ChartingMVVM.PointFloat position, ElvaRo.WPF.ChartingMVVM.DataCursor.DataCursor cursor, out ElvaRo.WPF.ChartingMVVM.PointFloat nearest, out float score)
		{
			ElvaRo.RenderingDefinitions.PointFloat nearestRD;
			PointDouble3D result = FindNearestSourcePointRD(ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(position), cursor, out nearestRD, out score);
			nearest = ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(nearestRD);
			return result;
		}
		/// <summary>
		/// Maps a screen point to a data value. The point is converted to polar values, located in
		/// the matrix, and its value is taken as a weighted sum of three samples. Unless that
		/// succeeds, the outputs stay NaN, the distance stays float.MaxValue and the indices may
		/// stay -1.
		/// </summary>
		private PointDouble3D FindNearestSourcePointRD(ElvaRo.RenderingDefinitions.PointFloat coord, ElvaRo.WPF.ChartingMVVM.DataCursor.DataCursor cursor, out ElvaRo.RenderingDefinitions.PointFloat nearestCoord, out float distance)
		{
			nearestCoord = new ElvaRo.RenderingDefinitions.PointFloat(float.NaN, float.NaN);
			distance = float.MaxValue;
			this.m_iCursorAngleIndex = -1;
			this.m_iCursorAmplitudeIndex = -1;
			// There is no hit when tracking is off or the series is hidden; the indices were
			// already reset above.
			if (!this.m_bEnableCursorTracking || !this.m_bVisible)
			{
				return new PointDouble3D(double.NaN, double.NaN, double.NaN);
			}
			PointDouble3D result = new PointDouble3D(double.NaN, double.NaN, double.NaN);
			if (!(this.m_owner is ElvaRo.WPF.ChartingMVVM.Views.ViewPolar.ViewPolar))
			{
				return result;
			}
			// CoordToValue gives the angle in degrees, which is converted to radians to compare
			// with the stored range.
			PointPolar pointPolar = this.m_axisPolar.CoordToValue(coord.ToChart(), false);
			double angle = ElvaRo.WPF.ChartingMVVM.Extensions.Extensions.DegToRad(pointPolar.Angle);
			double amplitude = pointPolar.Amplitude;
			// Both bounds are inclusive, and the test is made in series units without the axis
			// rotation, so it matches the data's own range.
			bool inside = this.m_aData != null && this.m_dBeginAngleRad <= angle && angle <= this.m_dEndAngleRad && this.m_dMinAmplitude <= amplitude && amplitude <= this.m_dMaxAmplitude;
			if (inside)
			{
				int angleCount = this.m_aData.GetLength(0);
				int amplitudeCount = this.m_aData.GetLength(1);
				double amplitudeRange = this.m_dMaxAmplitude - this.m_dMinAmplitude;
				double angleRange = this.m_dEndAngleRad - this.m_dBeginAngleRad;
				// Row and column are the fraction across each range, scaled by the count minus one
				// and truncated. For example, a range of 0 to 2π with 361 rows and an angle of π
				// gives 0.5 × 360, so row 180 with next row 181.
				int angleIndex = (int)((angle - this.m_dBeginAngleRad) / angleRange * (double)(angleCount - 1));
				int nextAngleIndex = angleIndex + 1;
				int amplitudeIndex = (int)((amplitude - this.m_dMinAmplitude) / amplitudeRange * (double)(amplitudeCount - 1));
				int nextAmplitudeIndex = amplitudeIndex + 1;
				// The corner angles and amplitudes of the cell are recomputed from the indices.
				double angle0 = this.m_dBeginAngleRad + angleRange * (double)angleIndex / (double)(angleCount - 1);
				double angle1 = this.m_dBeginAngleRad + angleRange * (double)nextAngleIndex / (double)(angleCount - 1);
				double amplitude0 = this.m_dMinAmplitude + amplitudeRange * (double)amplitudeIndex / (double)(amplitudeCount - 1);
				double amplitude1 = this.m_dMinAmplitude + amplitudeRange * (double)nextAmplitudeIndex / (double)(amplitudeCount - 1);
				// If rounding puts the point outside the recomputed cell, the indices are recorded
				// but no value is returned.
				if (!(angle0 <= angle && angle <= angle1 && amplitude0 <= amplitude && amplitude <= amplitude1))
				{
					this.m_iCursorAngleIndex = angleIndex;
					this.m_iCursorAmplitudeIndex = amplitudeIndex;
					return result;
				}
				// At the last angle row, the next index would run past the matrix, so it wraps to
				// row 0.
				if (angleCount <= nextAngleIndex)
				{
					nextAngleIndex = 0;
					angleIndex = nextAngleIndex + 1;
				}
				// At the last amplitude column, the cell moves one column inward so both columns
				// stay in range. For example, with 50 columns, column 49 and next 50 become 48 and
				// 49.
				if (amplitudeCount <= nextAmplitudeIndex)
				{
					nextAmplitudeIndex = amplitudeCount - 1;
					amplitudeIndex = nextAmplitudeIndex - 1;
				}
				double weight1;
				double weight2;
				double weight3;
				int angleIndex1;
				int angleIndex2;
				int angleIndex3;
				int amplitudeIndex1;
				int amplitudeIndex2;
				int amplitudeIndex3;
				// The corners are passed as (angle0, amp0), (angle0, amp1), (angle1, amp1) and
				// (angle1, amp0), followed by the cursor position. The call returns three weights
				// and the index pair each one applies to. A negative first angle index means no
				// value is taken.
				ChartTools.mtufy(angleIndex, nextAmplitudeIndex, nextAngleIndex, amplitudeIndex, (float)angle0, (float)amplitude0, (float)angle0, (float)amplitude1, (float)angle1, (float)amplitude1, (float)angle1, (float)amplitude0, (float)angle, (float)amplitude, out weight1, out weight2, out weight3, out angleIndex1, out angleIndex2, out angleIndex3, out amplitudeIndex1, out amplitudeIndex2, out amplitudeIndex3);
				if (0 <= angleIndex1)
				{
					// The reported point is the cursor position itself, so the distance is zero
					// and the nearest coordinate is that position mapped back to the screen. X is
					// in degrees, Y is the amplitude and Z is the weighted value.
					double z = weight1 * this.m_aData[angleIndex1, amplitudeIndex1] + weight2 * this.m_aData[angleIndex2, amplitudeIndex2] + weight3 * this.m_aData[angleIndex3, amplitudeIndex3];
					result.X = ElvaRo.WPF.ChartingMVVM.Extensions.Extensions.RadToDeg(angle);
					result.Y = amplitude;
					result.Z = z;
					distance = 0f;
					this.m_iCursorAngleIndex = angleIndex;
					this.m_iCursorAmplitudeIndex = amplitudeIndex;
					nearestCoord = this.m_axisPolar.ValueToCoord(angle, amplitude, false);
				}
			}
			return result;
		}

		public override string ToString()
		{
			return "";
		}

		/// <summary>
		/// Gets or sets begin angle.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets begin angle. This is a dependency property.")]
		public double BeginAngle
		{
			get
			{
				return (double)base.GetValue(IntensityGridSeriesPolar.BeginAngleProperty);
			}
			set
			{
				base.SetValue(IntensityGridSeriesPolar.BeginAngleProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets end angle.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets end angle. This is a dependency property.")]
		public double EndAngle
		{
			get
			{
				return (double)base.GetValue(IntensityGridSeriesPolar.EndAngleProperty);
			}
			set
			{
				base.SetValue(IntensityGridSeriesPolar.EndAngleProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets minimum amplitude.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets minimum amplitude. This is a dependency property.")]
		public double MinimumAmplitude
		{
			get
			{
				return (double)base.GetValue(IntensityGridSeriesPolar.MinimumAmplitudeProperty);
			}
			set
			{
				base.SetValue(IntensityGridSeriesPolar.MinimumAmplitudeProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets maximum amplitude.
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets maximum amplitude. This is a dependency property.")]
		public double MaximumAmplitude
		{
			get
			{
				return (double)base.GetValue(IntensityGridSeriesPolar.MaximumAmplitudeProperty);
			}
			set
			{
				base.SetValue(IntensityGridSeriesPolar.MaximumAmplitudeProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets Palette value LegendBox format string.
		/// </summary>
		[Description("Gets or sets Palette value LegendBox format string.")]
		public string PaletteValueFormat
		{
			get
			{
				return (string)base.GetValue(IntensityGridSeriesPolar.PaletteValueFormatProperty);
			}
			set
			{
				base.SetValue(IntensityGridSeriesPolar.PaletteValueFormatProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets data in format: [Angle, Amplitude].
		/// </summary>
		[Description("Gets or sets data in format: [Angle, Amplitude].")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public double[,] Data
		{
			get
			{
				return (double[,])base.GetValue(IntensityGridSeriesPolar.DataProperty);
			}
			set
			{
				// Each assignment runs OnDataChanged, which frees the draw data so the whole
				// matrix is rebuilt. Use UpdateData to change part of an existing matrix instead.
				base.SetValue(IntensityGridSeriesPolar.DataProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets if show series in LegendBox.
		/// </summary>
		[Description("Gets or sets if show series in LegendBox.")]
		public bool ShowInLegendBox
		{
			get
			{
				return (bool)base.GetValue(IntensityGridSeriesPolar.ShowInLegendBoxProperty);
			}
			set
			{
				base.SetValue(IntensityGridSeriesPolar.ShowInLegendBoxProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets legend box value format.
		/// </summary>
		[Description("Gets or sets legend box value format.")]
		public string LegendBoxValueFormat
		{
			get
			{
				return (string)base.GetValue(IntensityGridSeriesPolar.LegendBoxValueFormatProperty);
			}
			set
			{
				base.SetValue(IntensityGridSeriesPolar.LegendBoxValueFormatProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets units texts, shown in legend box.
		/// </summary>
		[Description("Gets or sets units texts, shown in legend box.")]
		public string LegendBoxUnits
		{
			get
			{
				return (string)base.GetValue(IntensityGridSeriesPolar.LegendBoxUnitsProperty);
			}
			set
			{
				base.SetValue(IntensityGridSeriesPolar.LegendBoxUnitsProperty, value);
			}
		}

		/// <summary>
		/// Gets or sets title.
		/// </summary>
		[Description("Gets or sets title.")]
		public ElvaRo.WPF.ChartingMVVM.Titles.RoundSeriesTitle Title
		{
			get
			{
				return (ElvaRo.WPF.ChartingMVVM.Titles.RoundSeriesTitle)base.GetValue(IntensityGridSeriesPolar.TitleProperty);
			}
			set
			{
				base.SetValue(IntensityGridSeriesPolar.TitleProperty, value);
			}
		}

		/// <summary>
		/// Freezable cloning creates a blank instance through this method before property values
		/// are copied onto it.
		/// </summary>
		protected override System.Windows.Freezable CreateInstanceCore()
		{
			return new IntensityGridSeriesPolar();
		}

		/// <summary>
		/// The registered defaults equal the initial values of the m_ fields, so the fields and
		/// properties agree before anything is set.
		/// </summary>
		public static readonly System.Windows.DependencyProperty BeginAngleProperty = ElvaRo.WPF.ChartingMVVM.ChartNode.RegisterDependencyProperty<double, IntensityGridSeriesPolar>(global::jjkxj.mudtt(58540),
			0.0,
			new System.Windows.PropertyChangedCallback(OnBeginAngleChanged), null, null);

		public static readonly System.Windows.DependencyProperty EndAngleProperty = ElvaRo.WPF.ChartingMVVM.ChartNode.RegisterDependencyProperty<double, IntensityGridSeriesPolar>(global::jjkxj.mudtt(58535),
			360.0,
			new System.Windows.PropertyChangedCallback(OnEndAngleChanged), null, null);

		public static readonly System.Windows.DependencyProperty MinimumAmplitudeProperty = ElvaRo.WPF.ChartingMVVM.ChartNode.RegisterDependencyProperty<double, IntensityGridSeriesPolar>(global::jjkxj.mudtt(58544),
			0.0,
			new System.Windows.PropertyChangedCallback(OnMinimumAmplitudeChanged), null, null);

		public static readonly System.Windows.DependencyProperty MaximumAmplitudeProperty = ElvaRo.WPF.ChartingMVVM.ChartNode.RegisterDependencyProperty<double, IntensityGridSeriesPolar>(global::jjkxj.mudtt(58497),
			100.0,
			new System.Windows.PropertyChangedCallback(OnMaximumAmplitudeChanged), null, null);

		/// <summary>
		/// There is no default matrix; m_aData stays null until one is assigned.
		/// </summary>
		public static readonly System.Windows.DependencyProperty DataProperty = ElvaRo.WPF.ChartingMVVM.ChartNode.RegisterDependencyProperty<double[,], IntensityGridSeriesPolar>(global::jjkxj.mudtt(58514),
			null,
			new System.Windows.PropertyChangedCallback(OnDataChanged), null, null);

		public static readonly System.Windows.DependencyProperty ShowInLegendBoxProperty = ElvaRo.WPF.ChartingMVVM.ChartNode.RegisterDependencyProperty<bool, IntensityGridSeriesPolar>(global::jjkxj.mudtt(58561),
			true,
			new System.Windows.PropertyChangedCallback(OnShowInLegendBoxChanged), null, null);

		public static readonly System.Windows.DependencyProperty LegendBoxValueFormatProperty = ElvaRo.WPF.ChartingMVVM.ChartNode.RegisterDependencyProperty<string, IntensityGridSeriesPolar>(global::jjkxj.mudtt(58577),
			null,
			new System.Windows.PropertyChangedCallback(OnLegendBoxValueFormatChanged), null, null);

		public static readonly System.Windows.DependencyProperty LegendBoxUnitsProperty = ElvaRo.WPF.ChartingMVVM.ChartNode.RegisterDependencyProperty<string, IntensityGridSeriesPolar>(global::jjkxj.mudtt(59174),
			null,
			new System.Windows.PropertyChangedCallback(OnLegendBoxUnitsChanged), null, null);

		public static readonly System.Windows.DependencyProperty PaletteValueFormatProperty = ElvaRo.WPF.ChartingMVVM.ChartNode.RegisterDependencyProperty<string, IntensityGridSeriesPolar>(global::jjkxj.mudtt(59189),
			null,
			new System.Windows.PropertyChangedCallback(OnPaletteValueFormatChanged), null, null);

		public static readonly System.Windows.DependencyProperty TitleProperty = ElvaRo.WPF.ChartingMVVM.ChartNode.RegisterDependencyProperty<ElvaRo.WPF.ChartingMVVM.Titles.RoundSeriesTitle, IntensityGridSeriesPolar>(global::jjkxj.mudtt(59160),
			null,
			new System.Windows.PropertyChangedCallback(OnTitleChanged), null, null);

		/// <summary>
		/// Equal values are ignored. Otherwise the degrees and radians are both stored and the
		/// chart is invalidated with flag 32, as the other range callbacks do.
		/// </summary>
		internal static void OnBeginAngleChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			IntensityGridSeriesPolar intensityGridSeriesPolar = (IntensityGridSeriesPolar)d;
			double value = (double)e.NewValue;
			if (intensityGridSeriesPolar.m_dBeginAngleUI == value)
			{
				return;
			}
			intensityGridSeriesPolar.m_dBeginAngleUI = value;
			intensityGridSeriesPolar.m_dBeginAngleRad = MathRoutines.DegreesAsRadians(intensityGridSeriesPolar.m_dBeginAngleUI);
			intensityGridSeriesPolar.InvalidateChart(32u, null);
		}

		/// <summary>
		/// Same pattern as the begin angle: both the degree and radian fields change together.
		/// </summary>
		internal static void OnEndAngleChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			IntensityGridSeriesPolar intensityGridSeriesPolar = (IntensityGridSeriesPolar)d;
			double value = (double)e.NewValue;
			if (intensityGridSeriesPolar.m_dEndAngleUI == value)
			{
				return;
			}
			intensityGridSeriesPolar.m_dEndAngleUI = value;
			intensityGridSeriesPolar.m_dEndAngleRad = MathRoutines.DegreesAsRadians(intensityGridSeriesPolar.m_dEndAngleUI);
			intensityGridSeriesPolar.InvalidateChart(32u, null);
		}

		/// <summary>
		/// Amplitude changes use flag 32 like the angle callbacks, while format, legend, data and
		/// title changes use 0.
		/// </summary>
		internal static void OnMinimumAmplitudeChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			IntensityGridSeriesPolar intensityGridSeriesPolar = (IntensityGridSeriesPolar)d;
			double value = (double)e.NewValue;
			if (intensityGridSeriesPolar.m_dMinAmplitude == value)
			{
				return;
			}
			intensityGridSeriesPolar.m_dMinAmplitude = value;
			intensityGridSeriesPolar.InvalidateChart(32u, null);
		}

		internal static void OnMaximumAmplitudeChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			IntensityGridSeriesPolar intensityGridSeriesPolar = (IntensityGridSeriesPolar)d;
			double value = (double)e.NewValue;
			if (intensityGridSeriesPolar.m_dMaxAmplitude == value)
			{
				return;
			}
			intensityGridSeriesPolar.m_dMaxAmplitude = value;
			intensityGridSeriesPolar.InvalidateChart(32u, null);
		}

		/// <summary>
		/// PaletteValueFormat and LegendBoxValueFormat both write m_strLegendBoxValuesFormat, so
		/// whichever is set last wins. This callback skips equal values, while the other one does
		/// not.
		/// </summary>
		internal static void OnPaletteValueFormatChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			IntensityGridSeriesPolar intensityGridSeriesPolar = (IntensityGridSeriesPolar)d;
			string text = (string)e.NewValue;
			if (intensityGridSeriesPolar.m_strLegendBoxValuesFormat == text)
			{
				return;
			}
			intensityGridSeriesPolar.m_strLegendBoxValuesFormat = text;
			intensityGridSeriesPolar.InvalidateChart(0u, null);
		}

		/// <summary>
		/// Stores the new matrix, which may be null, and frees the draw data so it is rebuilt from
		/// m_aData. This callback does not compare with the previous value.
		/// </summary>
		private static void OnDataChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			IntensityGridSeriesPolar series = (IntensityGridSeriesPolar)d;
			double[,] array = (double[,])e.NewValue;
			series.m_aData = array;
			series.FreeDrawData(false);
			series.InvalidateChart(0u, null);
		}

		/// <summary>
		/// m_bShowInLegendBox is the value SetPieSampledRadiusEnd reads when deciding on a legend
		/// entry.
		/// </summary>
		private static void OnShowInLegendBoxChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			IntensityGridSeriesPolar series = (IntensityGridSeriesPolar)d;
			bool flag = (bool)e.NewValue;
			series.m_bShowInLegendBox = flag;
			series.InvalidateChart(0u, null);
		}

		private static void OnLegendBoxValueFormatChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			IntensityGridSeriesPolar intensityGridSeriesPolar = (IntensityGridSeriesPolar)d;
			string text = (string)e.NewValue;
			intensityGridSeriesPolar.m_strLegendBoxValuesFormat = text;
			intensityGridSeriesPolar.InvalidateChart(0u, null);
		}

		/// <summary>
		/// The units text is stored without an equality check and the chart is invalidated with
		/// flag 0.
		/// </summary>
		private static void OnLegendBoxUnitsChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			IntensityGridSeriesPolar series = (IntensityGridSeriesPolar)d;
			string strUnitsText = (string)e.NewValue;
			series.m_strUnitsText = strUnitsText;
			series.InvalidateChart(0u, null);
		}

		/// <summary>
		/// The title is compared by reference, so assigning the same instance again does nothing.
		/// </summary>
		private static void OnTitleChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			IntensityGridSeriesPolar intensityGridSeriesPolar = (IntensityGridSeriesPolar)d;
			ElvaRo.WPF.ChartingMVVM.Titles.RoundSeriesTitle roundSeriesTitle = (ElvaRo.WPF.ChartingMVVM.Titles.RoundSeriesTitle)e.NewValue;
			if (intensityGridSeriesPolar.m_title == roundSeriesTitle)
			{
				return;
			}
			intensityGridSeriesPolar.m_title = roundSeriesTitle;
			intensityGridSeriesPolar.InvalidateChart(0u, null);
		}
	}
}
