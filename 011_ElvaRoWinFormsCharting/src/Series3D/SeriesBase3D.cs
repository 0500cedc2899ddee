using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.DataCursor;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Legend;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Series3D
{
	/// <summary>
	/// Base class for all series.
	/// </summary>
	[Serializable]
    [Description("Base class for all series.")]
    [TypeConverter(typeof(ElvaRo.WinForms.Charting.TypeConverters.GeneralTypeConverter))]
    public abstract partial class SeriesBase3D : HighlightingItemBase, ILegendBoxObjectContainer, IDataCursor<PointDouble3D>
	{
		/// <summary>
		/// Kept so the axes can be resolved again after deserialization through
		/// UpdateAxesOnDeserialization.
		/// </summary>
		View3D OwnerViewDeSerialization = null;
		#region private fields
		[NonSerialized] internal Axis3DBase m_xAxis; // X axis.
		[NonSerialized] internal Axis3DBase m_yAxis; // Y axis.
		[NonSerialized] internal Axis3DBase m_zAxis; // Z axis.

		[NonSerialized] internal SeriesDataBuffers m_dataBuffers; // Buffers of data. Used only by subclasses.
		internal TransparencyRenderMode m_transparencyRenderMode;

		[NonSerialized] internal LegendBoxObject m_legendBoxObject;
		[NonSerialized] internal bool m_bHasSelection;
		[NonSerialized] internal bool m_bCursorOverLegendItem;
		#endregion
		#region internal fields
		internal bool m_bShowInLegendBox = true;
		internal Material3D m_material;
		internal Axis3DBinding m_xAxisBinding = Axis3DBinding.Primary;
		internal Axis3DBinding m_yAxisBinding = Axis3DBinding.Primary;
		internal Axis3DBinding m_zAxisBinding = Axis3DBinding.Primary;
		internal bool m_bIncludeInAutoFit = false;
		/// <summary>
		/// -1 marks the hit distance as not yet measured.
		/// </summary>
		[NonSerialized] internal float m_fHitDistance = -1f;
		#endregion

		#region protected fields
		[NonSerialized] protected bool m_bMinMaxCalculated = false;
		private PointDouble3D m_pMin;
		private PointDouble3D m_pMax;
		#endregion
		#region abstract methods
		/// <summary>
		/// Removes all the data points from the series. To remove only one point use RemoveDataPoints.
		/// </summary>
		public abstract void Clear();
		/// <summary>
		/// Frees allocated render resources.
		/// </summary>
		internal abstract void FreeDrawData();
		#endregion

		/// <param name="owner">The owner view.</param>
		/// <param name="xAxis">Binding between this series and the View3D x axes using Axis3DBinding object.</param>
		/// <param name="yAxis">Binding between this series and the View3D y axes using Axis3DBinding object.</param>
		/// <param name="zAxis">Binding between this series and the View3D z axes using Axis3DBinding object.</param>
		public SeriesBase3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
			: base(owner)
        {
			OwnerViewDeSerialization = owner;

            m_xAxisBinding = xAxis;
			m_yAxisBinding = yAxis;
			m_zAxisBinding = zAxis;

			Init();
		}

		private void Init()
		{
			// Create material
			CreateMaterial();

			// Update axes.
			UpdateAxesAndAxisBinding();

			// Interaction stays off until it is enabled elsewhere, so UpdateState returns early
			// until then.
			m_bUserInteraction = false;

			// Create legend box graphics.
			m_legendBoxObject = new LegendBoxObject(this);
		}

		/// <summary>
		/// Non-serialized fields come back with type defaults, not their initializers. The hit
		/// distance, the shading flag and the legend object are therefore restored here.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			m_fHitDistance = -1;
			m_bShading = true;

			// Create legend box graphics.
			m_legendBoxObject = new LegendBoxObject(this);
		}

		protected virtual void CreateMaterial()
		{
			m_material = new Material3D(this);
		}

		#region internal methods
		/// <summary>
		/// Does nothing when no owner view was stored.
		/// </summary>
		internal void UpdateAxesOnDeserialization()
        {
			if (OwnerViewDeSerialization == null)
				return;

			if (m_xAxisBinding == Axis3DBinding.Primary)
				m_xAxis = OwnerViewDeSerialization.m_XAxisPrimary3D;
			else
				m_xAxis = OwnerViewDeSerialization.m_XAxisSecondary3D;
			if (m_yAxisBinding == Axis3DBinding.Primary)
				m_yAxis = OwnerViewDeSerialization.m_YAxisPrimary3D;
			else
				m_yAxis = OwnerViewDeSerialization.m_YAxisSecondary3D;
			if (m_zAxisBinding == Axis3DBinding.Primary)
				m_zAxis = OwnerViewDeSerialization.m_ZAxisPrimary3D;
			else
				m_zAxis = OwnerViewDeSerialization.m_ZAxisSecondary3D;
		}

		internal void UpdateAxesAndAxisBinding()
		{
			if (m_owner == null)
                return;
			// An owner that is not a View3D gives null here, and the axis lookups below then
			// throw.
			View3D owner = m_owner as View3D;
			if (m_xAxisBinding == Axis3DBinding.Primary)
				m_xAxis = owner.m_XAxisPrimary3D;
			else
				m_xAxis = owner.m_XAxisSecondary3D;
			if (m_yAxisBinding == Axis3DBinding.Primary)
				m_yAxis = owner.m_YAxisPrimary3D;
			else
				m_yAxis = owner.m_YAxisSecondary3D;
			if (m_zAxisBinding == Axis3DBinding.Primary)
				m_zAxis = owner.m_ZAxisPrimary3D;
			else
				m_zAxis = owner.m_ZAxisSecondary3D;
		}

		internal bool ApplyTransparencyRenderMode(TransparencyRenderMode value)
        {
			// Returns true only when the mode actually changes. Choosing OrderingTriangles also
			// posts an informational performance message.
			if (value != m_transparencyRenderMode)
			{
				m_transparencyRenderMode = value;
				if (m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles)
				{
					string message = Resources.GetString(Resources.StringId.TransparencyRenderingModeDisclaimer);
					base.Report(MessageSeverity.Information, MessageType.PerformanceWarning, message);
				}
				return true;
			}
			return false;
		}

        internal virtual RenderingDefinitions.ColorRD GetLegendColorRD()
        {
            return RenderingDefinitions.ColorRD.Gray;
        }

        #endregion

        /// <summary>
        /// Throws when s is null.
        /// </summary>
        public static implicit operator LegendBoxObject(SeriesBase3D s)
        {
            return s.m_legendBoxObject;
        }

		LegendBoxObject ILegendBoxObjectContainer.GetLegendBoxObject()
		{
			return m_legendBoxObject;
		}

		/// <summary>
		/// Material, legend object and draw data are disposed only when disposing is true. The
		/// references are cleared in both cases.
		/// </summary>
		protected override void Dispose(System.Boolean disposing)
		{
			if( disposing )
			{
				if (m_material != null)
					m_material.Dispose();
				if (m_legendBoxObject != null)
					m_legendBoxObject.Dispose();

				// Free data
				FreeDrawData();
			}
			m_legendBoxObject = null;
			m_material = null;

			m_xAxis = null;
			m_yAxis = null;
			m_zAxis = null;
			base.Dispose( disposing );
		}

		/// <summary>
		/// Change series material.
		/// </summary>
		/// <param name="value"></param>
		private void SetMaterial(Material3D value)
		{
			m_material = value;
			// A null value is replaced by a new material, so after this m_material is never null.
			if (m_material != null)
				m_material.Connect(this);
			else
				CreateMaterial(); // if user set null reference, create real material anyway
		}

		/// <summary>
		/// Change X axis binding.
		/// </summary>
		/// <param name="value"></param>
		private void SetXAxisBinding(Axis3DBinding value)
		{
			m_xAxisBinding = value;
			View3D owner = m_owner as View3D;
			if (owner != null) // Can be null if series instance was created by user, but not yet added to the chart.
			{
				if (m_xAxisBinding == Axis3DBinding.Primary)
					m_xAxis = owner.m_XAxisPrimary3D;
				else
					m_xAxis = owner.m_XAxisSecondary3D;
			}
		}

		/// <summary>
		/// Change Y axis binding.
		/// </summary>
		/// <param name="value"></param>
		private void SetYAxisBinding(Axis3DBinding value)
		{
			m_yAxisBinding = value;
			View3D owner = m_owner as View3D;
			if (owner != null) // Can be null if series instance was created by user, but not yet added to the chart.
			{
				if (m_yAxisBinding == Axis3DBinding.Primary)
					m_yAxis = owner.m_YAxisPrimary3D;
				else
					m_yAxis = owner.m_YAxisSecondary3D;
			}
		}

		/// <summary>
		/// Change Z axis binding.
		/// </summary>
		/// <param name="value"></param>
		private void SetZAxisBinding(Axis3DBinding value)
		{
			m_zAxisBinding = value;
			View3D owner = m_owner as View3D;
			if (owner != null) // Can be null if series instance was created by user, but not yet added to the chart.
			{
				if (m_zAxisBinding == Axis3DBinding.Primary)
					m_zAxis = owner.m_ZAxisPrimary3D;
				else
					m_zAxis = owner.m_ZAxisSecondary3D;
			}
		}

		#region public properties

        /// <summary>
        /// Owner view.
        /// </summary>
        [Browsable(false)]
        [Description("Owner view.")]
        public View3D OwnerView
		{
			get { return this.m_owner as View3D; }
		}

		/// <summary>
		/// Returns the X axis the series is bound to.
		/// </summary>
		public Axis3DBase GetXAxis()
		{
			// Throws if the series has no View3D owner, since there is no null check.
			View3D owner = m_owner as View3D;
			if (m_xAxisBinding == Axis3DBinding.Primary)
				return owner.m_XAxisPrimary3D;
			return owner.m_XAxisSecondary3D;
		}

		/// <summary>
		/// Returns the Y axis the series is bound to.
		/// </summary>
		public Axis3DBase GetYAxis()
		{
			View3D owner = m_owner as View3D;
			if (m_yAxisBinding == Axis3DBinding.Primary)
				return owner.m_YAxisPrimary3D;
			return owner.m_YAxisSecondary3D;
		}

		/// <summary>
		/// Returns the Z axis the series is bound to.
		/// </summary>
		public Axis3DBase GetZAxis()
		{
			View3D owner = m_owner as View3D;
			if (m_zAxisBinding == Axis3DBinding.Primary)
				return owner.m_ZAxisPrimary3D;
			return owner.m_ZAxisSecondary3D;
		}

		/// <summary>
		/// Series material.
		/// </summary>
		[Description("Series material.")]
		public Material3D Material
		{
			get { return m_material; }
			set
			{
				SetMaterial(value);
				Changed(this, this, (uint)CustomChartChangeArg.ViewProperty, "");
			}
		}

		/// <summary>
		/// X axis binding.
		/// </summary>
		[Description("X axis binding.")]
		[DefaultValue(Axis3DBinding.Primary)]
		public Axis3DBinding XAxisBinding
		{
			get { return m_xAxisBinding; }
			set
			{
				SetXAxisBinding(value);
				Changed(this, this, 96u, "");
			}
		}

		/// <summary>
		/// Y axis binding.
		/// </summary>
		[Description("Y axis binding.")]
		[DefaultValue(Axis3DBinding.Primary)]
		public Axis3DBinding YAxisBinding
		{
			get { return m_yAxisBinding; }
			set
			{
				SetYAxisBinding(value);
				Changed(this, this, 4192u, "");
			}
		}

		/// <summary>
		/// Z axis binding.
		/// </summary>
		[Description("Z axis binding.")]
		[DefaultValue(Axis3DBinding.Primary)]
		public Axis3DBinding ZAxisBinding
		{
			get { return m_zAxisBinding; }
			set
			{
				SetZAxisBinding(value);
				Changed(this, this, 96u, "");
			}
		}

		/// <summary>
		/// Is the series included in autofit (used by aspect ratio of axes).
		/// </summary>
		[Description("Include in autofit.")]
		[DefaultValue(false)]
		public bool IncludeInAutoFit
		{
			get { return m_bIncludeInAutoFit; }
			set
			{
				m_bIncludeInAutoFit = value;
				Changed(this, this, (uint)CustomChartChangeArg.ViewProperty, "");
			}
		}

		/// <summary>
		/// Is the series visible.
		/// </summary>
		[Description("Is the series visible.")]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return m_bVisible; }
			set
			{
				m_bVisible = value;
				Changed(this, this, (uint)CustomChartChangeArg.ViewProperty, "");
			}
		}

		/// <summary>
		/// Enlists the series title text in Legend box of the chart.
		/// </summary>
		[Description("Enlists the series title text in Legend box of the chart.")]
		[DefaultValue(true)]
		public bool ShowInLegendBox
		{
			get { return m_bShowInLegendBox; }
			set
			{
				m_bShowInLegendBox = value;
				Changed(this, this, (uint)CustomChartChangeArg.LayoutProperty, "");
			}
		}

		/// <summary>
		/// Is cursor tracking enabled?
		/// </summary>
		[Description("Cursor tracking enabled.")]
		[DefaultValue(true)]
		public bool CursorTrackEnabled
		{
			get { return m_bEnableCursorTracking; }
			set
			{
				// Changed is raised only when ApplyPropertyValue reports that the value changed.
				if (ApplyPropertyValue(ref m_bEnableCursorTracking, value))
					Changed(this, this, (uint)CustomChartChangeArg.ViewProperty, "");
			}
		}
		#endregion

		#region internal methods
		[NonSerialized] internal bool m_bShading = true;

		internal void ToVecLst<a>(ref a VecLst) where a : IList<SharpDX.Vector3>
		{
			int UBound = GetDataPointsCount();
			for (int i = 0; i < UBound; i++)
			{
				PointDouble3D xyz = GetDataPoint(i);
				// A point is skipped only when all three coordinates equal double.MinValue. A
				// point such as (MinValue, 2, MinValue) is still added. The axes must be resolved
				// before this runs, because each coordinate goes through its axis's
				// ValueTo3DWorldCoord.
				if (xyz.X != double.MinValue || xyz.Y != double.MinValue || xyz.Z != double.MinValue)
                {
					VecLst.Add(new SharpDX.Vector3(m_xAxis.ValueTo3DWorldCoord(xyz.X),
												   m_yAxis.ValueTo3DWorldCoord(xyz.Y),
												   m_zAxis.ValueTo3DWorldCoord(xyz.Z)));
				}
			}
		}

		internal virtual bool UpdateState(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType de, SharpDX.Ray r, SetFlagOver sfo)
		{
			// With interaction off, the state is forced to Idle and the mouse fields are left as
			// they are.
			if (m_bUserInteraction == false)
			{
				m_state = UserInteractiveObject.InteractionState.Idle;
				return false;
			}
			// Returns false without touching state when the series is not attached to a chart with
			// a renderer.
			if (m_owner == null || m_chart == null || m_chart.m_rd == null)
				return false;
			m_pArgs = args;
			m_userInteractiveDeviceEventType = de;
			Double2 fPos = m_chart.MousePosition;
			int xi = (int)fPos.X;
			int yi = (int)fPos.Y;
			m_bStateChanged = false;
			// On mouse move the last position equals the current one. For other events it keeps
			// the previous position, so the two can differ.
			if (de == UserInteractiveDeviceEventType.MouseMove)
			{
				m_iLastMouseX = xi;
				m_iLastMouseY = yi;
			}
			else
			{
				m_iLastMouseX = m_iMouseX;
				m_iLastMouseY = m_iMouseY;
			}
			m_iMouseX = xi;
			m_iMouseY = yi;
			m_oldState = m_state;
			// UseCachedValue assumes the cursor is over the series and Ignore assumes it is not.
			// Only Recheck runs the hit test.
			if (sfo == SetFlagOver.UseCachedValue)
				m_bOver = true;
			if (sfo == SetFlagOver.Ignore)
				m_bOver = false;
			if (sfo == SetFlagOver.Recheck)
			{
				float f = 0;
				m_bOver = IsPositionOver(m_iMouseX, m_iMouseY, r, out f);
			}
			if (m_bOver)
				HandleOver();
			else
				HandleNotOver();
			m_bStateChanged |= (m_oldState != m_state);
			// True only when HandleOver or HandleNotOver moved the state.
			return (m_oldState != m_state);
		}

		internal virtual void CleanupNamesUsed()
		{
			if (m_legendBoxObject != null)
            {
				// The legend rectangles are reset to empty so the layout is measured again.
				m_legendBoxObject.m_iconRect = new RectangleRD();
				m_legendBoxObject.m_textRect = new RectangleRD();
            }
			// Releases the shared data buffers and clears the reference passed in.
			SeriesDataBuffers.Release(ref m_dataBuffers);
		}
		#endregion

		#region public methods
		/// <summary>
		/// Is given screen coordiantes near datapoints of series.
		/// </summary>
		/// <param name="x">Mouse X position.</param>
		/// <param name="y">Mouse Y position.</param>
		/// <param name="useDIP">Is given x and y value in DIP values or in device pixel values.</param>
		/// <returns>true if series is near some data point, else false.</returns>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
			if (m_chart == null || m_chart.m_camera == null || m_chart.m_rd == null)
				return false;

			float dummy = 0;
			// The ray must be built from device pixels, so DIP input is converted first.
			if (useDIP == true)
				UserInteractiveObject.DipToPixels(ref x,ref y);
			// dist is not needed here; only the hit result is returned.
			return IsPositionOver(x, y, m_chart.m_camera.GetRay(new SharpDX.Vector2(x,y)), out dummy);
		}

		/// <summary>
		/// Is given point over some element of this series.
		/// </summary>
		/// <param name="x">Mouse X position.</param>
		/// <param name="y">Mouse Y position.</param>
		/// <param name="r">Direction parameters for hit detection, given ray besides mouse coordinates.</param>
		/// <param name="dist"></param>
		/// <param name="is3D">Is ray generated from 3D view.</param>
		internal virtual bool IsPositionOver(int x, int y, SharpDX.Ray r, out float dist, bool is3D = false)
		{
			// The base series never reports a hit. A distance of -1 means no hit.
			dist = -1;
			return false;
		}

		/// <summary>
		/// Invalidates all the data points.
		/// </summary>
		public virtual void InvalidateData()
		{
			m_bMinMaxCalculated = false;
			Changed(this, this, (uint)CustomChartChangeArg.DataProperty, "");
		}

		#endregion

		#region data handling
		/// <summary>
		/// Returns number of data points.
		/// </summary>
		internal virtual int GetDataPointsCount()
		{
			return 0;
		}

		public virtual bool GetMinMaxValues(out PointDouble3D pMin, out PointDouble3D pMax)
		{
			// Returns the cached bounds until InvalidateData clears m_bMinMaxCalculated. Any
			// change to the data must go through that, or stale bounds are returned.
			if (m_bMinMaxCalculated == true)
			{
				pMin = new PointDouble3D(m_pMin.X, m_pMin.Y, m_pMin.Z);
				pMax = new PointDouble3D(m_pMax.X, m_pMax.Y, m_pMax.Z);
				return true;
			}

			int UBound	  = GetDataPointsCount();
			// An empty series yields (0,0,0) for both points and false. The cache flag is left
			// unset, so the next call scans again.
			if (UBound < 1)
            {
				pMin = new PointDouble3D(0,0,0);
				pMax = new PointDouble3D(0,0,0);
				return false;
			}

			// The minimums start at MaxValue and the maximums at MinValue, so the first point
			// replaces every non-bar seed.
			double minX   = double.MaxValue;
			double minY   = double.MaxValue;
			double minZ   = double.MaxValue;
			double maxX   = double.MinValue;
			double maxY   = double.MinValue;
			double maxZ   = double.MinValue;

            // For bar series the Y range is seeded with the base level rather than
            // MaxValue/MinValue, so the base always lies inside the bounds. With base 0 and data Y
            // from 5 to 10, the result is Y 0..10.
            if (this is BarSeries3D)
            {
				// Include base level in calculations, as BarSeries3D MinMax calculations include it.
				minY = (this as BarSeries3D).m_dBaseLevel;
				maxY = (this as BarSeries3D).m_dBaseLevel;
			}

			for (int i = 0; i < UBound; i++)
			{
				PointDouble3D curPt = GetDataPoint(i);

				// Points whose X, Y and Z are all double.MinValue are never drawn, so they are skipped.
				if (curPt.X == double.MinValue && curPt.Y == double.MinValue && curPt.Z == double.MinValue)
					continue;

				if (curPt.X < minX)
					minX = curPt.X;
				if (curPt.Y < minY)
					minY = curPt.Y;
				if (curPt.Z < minZ)
					minZ = curPt.Z;

				if (maxX < curPt.X)
					maxX = curPt.X;
				if (maxY < curPt.Y)
					maxY = curPt.Y;
				if (maxZ < curPt.Z)
					maxZ = curPt.Z;
			}

			// The cache and the out parameters are filled together. The new points below then
			// replace the out values with the same numbers.
			pMin.X = m_pMin.X = minX;
			pMin.Y = m_pMin.Y = minY;
			pMin.Z = m_pMin.Z = minZ;
			pMax.X = m_pMax.X = maxX;
			pMax.Y = m_pMax.Y = maxY;
			pMax.Z = m_pMax.Z = maxZ;

			pMin = new PointDouble3D(minX, minY, minZ);
			pMax = new PointDouble3D(maxX, maxY, maxZ);
			m_bMinMaxCalculated = true;
			return true;
		}

		#endregion

		#region file IO
		/// <summary>
		/// Parses a float number from a text string.
		/// </summary>
		/// <param name="f">Text to parse.</param>
		/// <returns>The number that was parsed from the string.</returns>
		internal double ParseNumber(string f)
		{
			// NaN is returned when parsing throws, including for null text, since every exception
			// is caught.
			double ui32 = double.NaN;
			try
			{
				// A comma is turned into a dot, so "1,5" parses as 1.5. Text that uses commas for
				// grouping, like "1,234.5", becomes "1.234.5" and yields NaN.
				f = f.Replace(',', '.'); // Make sure delimiter is correct for invariant culture.
				ui32 = double.Parse(f, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch
			{ }
			return ui32;
		}

		internal double ParseNumber(string s, char delimiter)
		{
			// Stays NaN only if ParseDouble throws. Otherwise the out value from ParseDouble is
			// returned.
			double res = double.NaN;
			try
			{
				ChartTools.ParseDouble(s, delimiter, out res);
			}
			catch
			{ }

			return res;
		}

		internal float ParseFloat(string s, char delimiter)
		{
			// Stays NaN only if ParseFloat throws. Otherwise the out value from ParseFloat is
			// returned.
			float res = float.NaN;
			try
			{
				ChartTools.ParseFloat(s, delimiter, out res);
			}
			catch
			{ }

			return res;
		}
		#endregion
		#region internal virtual methods
		internal virtual RenderingDefinitions.ColorRD GetDataCursorColorRD()
		{
			return RenderingDefinitions.ColorRD.White;
		}
		#endregion

		#region IDataCursor<PointDouble3D> Исполнение
		PointDouble3D IDataCursor<PointDouble3D>.FindPointXY(PointFloat mp, DataCursor.DataCursor DC, out PointFloat ptMinDiffPx, out float minDist)
		{
			// NaN, MaxValue and Zero signal that no point was found.
			ptMinDiffPx = PointFloat.NaN;
			minDist = float.MaxValue;

			return PointDouble3D.Zero;
		}
        #endregion

        #region LoadFromCSV / SaveToCSV
        public virtual bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            return false;
        }
        public virtual bool SaveToCSV(string file, SeparatorCSV separator)
        {
            return false;
        }
        #endregion

        #region Event Handling
		internal override void Changed(object sender, object source, uint code, string text)
		{
			base.Changed(this, source, code, text);
		}
        #endregion
		#region IConnectable implementation
		internal override bool Connect(IChartNodeInt target)
		{
			bool bRes = base.Connect(target);
			// Axes are resolved again only when one of them is missing, for instance on the first
			// attach or after deserialization. Draw data and data buffers are then dropped so they
			// are rebuilt against the new axes.
			if (m_xAxis == null || m_yAxis == null || m_zAxis == null)
			{
				UpdateAxesAndAxisBinding();
				FreeDrawData();
				CleanupNamesUsed();
			}
			// The material is connected on every Connect, and its result is OR-ed into the return
			// value.
			if (m_material != null)
				bRes |= m_material.Connect(this);
			return bRes;
		}
		#endregion
		#region ToString and internal members
		public override string ToString()
		{
			return "";
		}
		#endregion
	}
}
