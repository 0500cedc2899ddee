/*
 * Draws a polygon in a 3D chart view as a vertical prism: the X/Z outline from Points is extruded
 * between the world heights of YMin and YMax. Setting points removes adjacent duplicate X/Z
 * positions and discards draw data. OptimizeTriangleProjection then maps the outline to world
 * coordinates centered on its bounding box, triangulates it, and emits cap and wall triangles that
 * the rendering engine turns into draw data. SeriesMatrix_Recalculate combines Rotation with the
 * translation back to the box center and refreshes the bounds used for picking. IsPositionOver,
 * the data cursor lookup and InteractiveObjectStateChanged all hit-test through TestIntersection
 * against that draw data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ElvaRo.WPF.Charting.Maps;
using ElvaRo.RenderingDefinitions;
using static ElvaRo.RenderingEngine.RenderingEngineBase;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.DataCursor;
using SharpDX;
using Matrix = SharpDX.Matrix;

namespace ElvaRo.WPF.Charting.Views.View3D
{
	/// <summary>
	/// Fields marked NonSerialized (draw data, axis references, caches, buffers) are not restored
	/// by serialization and must be rebuilt after loading.
	/// </summary>
	[Serializable]
	[Description("Polygon in 3D.")]
	public class Polygon3D : TransparencyRenderItem, IDataCursor<PointDouble3D>
	{
		// Fields that this class reads and writes and that none of its files declared.
		[NonSerialized] internal bool rbmdm = true; // draw data must be rebuilt (the chart and the series read it under this name)
		/// <summary>
		/// Set by InteractiveObjectStateChanged when the interaction state after an event differs
		/// from the state before it.
		/// </summary>
		internal bool m_bHasChangedState;
		internal bool m_bTransparencyDefinition;
		internal global::ElvaRo.WPF.Charting.UserInteractiveDeviceEventArgs m_eventArgs;

		/// <summary>
		/// Rotation in degrees; SeriesMatrix_Recalculate uses Y as yaw, X as pitch and Z as roll.
		/// </summary>
		internal PointDoubleXYZ m_rotation;
		internal Axis3DBinding m_xAxisBinding;
		internal Axis3DBinding m_yAxisBinding;
		internal Axis3DBinding m_zAxisBinding;
		internal Material3D m_material;
		[NonSerialized]
		internal Polygon3DPoint[] m_aOptimizedTrianglePoints;
		/// <summary>
		/// YMin and YMax are axis values, mapped to world heights through the bound Y axis; they
		/// default to 0 and 50.
		/// </summary>
		internal double m_dYMin;
		internal double m_dYMax = 50;
		/// <summary>
		/// Outline after adjacent duplicate X/Z positions are removed; only m_X and m_Z of each
		/// entry are read.
		/// </summary>
		internal Polygon3DPoint[] m_aPoints;
		[NonSerialized]
		internal Axis3DBase m_axisXUsed;
		[NonSerialized]
		internal Axis3DBase m_axisYUsed;
		[NonSerialized]
		internal Axis3DBase m_axisZUsed;
		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData m_drawableObjID;
		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData m_drawableObjIDForNormalSearch;
		[NonSerialized]
		internal int m_iDataPointCount;
		//Performance buffers below.
		[NonSerialized]
		internal Matrix m_matrixFinalSeries = Matrix.Identity;
		[NonSerialized]
		private Vector3[] m_XBoundsMax = new Vector3[0];
		[NonSerialized]
		private Vector3[] m_XBoundsMin = new Vector3[0];
		[NonSerialized]
		internal bool m_bSeriesMatrix_changed = true;
		/// <summary>
		/// Held while the point array and its count are replaced, so readers that take the same
		/// lock see them agree.
		/// </summary>
		internal object m_lockDataPoints = new object();

		/// <summary>
		/// Buffer for the triangulated points of the polygon.
		/// </summary>
		[NonSerialized]
		internal List<PointDouble2D> m_listScannedPoints = new List<PointDouble2D>();
		/// <summary>
		/// World position of the bounding box center in X and Z, and the midpoint of the YMin and
		/// YMax heights in Y; the mesh is built relative to it.
		/// </summary>
		[NonSerialized]
		internal PointFloatXYZ m_shiftBoxToLocalForAxis = new PointFloatXYZ();

		[NonSerialized]
		private View3D m_viewOwnerAccessor;
		[NonSerialized]
		private Vector3 m_vecView;

		private struct SimpleBox
		{
			public Vector3 vecMin;
			public Vector3 vecMax;
			public int index;
		}
		[NonSerialized]
		internal Polygon3DPoint[] m_arcfcp_XBounds;

		/// <summary>
		/// Cursor tracking enabled.
		/// </summary>
		[Description("Cursor tracking enabled.")]
		public bool CursorTrackEnabled
		{
			get { return m_bEnableCursorTracking; }
			set
			{
				// Only raises a change notification; draw data is kept, because tracking is read
				// only by the hit-testing paths.
				m_bEnableCursorTracking = value;
				OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Visible.
		/// </summary>
		[Description("Visible.")]
		public bool Visible
		{
			get { return m_bVisible; }
			set
			{
				m_bVisible = value;
				OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Default constructor, ChartView owner must be set.
		/// </summary>
		public Polygon3D()
		{
			m_xAxisBinding = Axis3DBinding.Primary;
			m_yAxisBinding = Axis3DBinding.Primary;
			m_zAxisBinding = Axis3DBinding.Primary;

			// InitializeObject resolves the axis references only if a parent is already set;
			// otherwise SetNewParent resolves them later.
			InitializeObject();
		}

		/// <summary>
		/// Constructs the Polygon3D
		/// </summary>
		/// <param name="owner">Early owner of the chart object.</param>
		public Polygon3D(View3D owner)
			: base(owner)
		{
			m_xAxisBinding = Axis3DBinding.Primary;
			m_yAxisBinding = Axis3DBinding.Primary;
			m_zAxisBinding = Axis3DBinding.Primary;

			InitializeObject();
		}

		/// <summary>
		/// Constructs the Polygon3D
		/// </summary>
		/// <param name="owner">Early owner of the chart object.</param>
		/// <param name="xAxis">X axis</param>
		/// <param name="yAxis">Y axis</param>
		/// <param name="zAxis">Z axis</param>
		public Polygon3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
			: base(owner)
		{
			m_xAxisBinding = xAxis;
			m_yAxisBinding = yAxis;
			m_zAxisBinding = zAxis;

			InitializeObject();
		}

		/// <summary>
		/// Creates a fresh material and a zero rotation owned by this polygon, then resolves the
		/// bound axes from the parent view when there is one.
		/// </summary>
		private void InitializeObject()
		{
			InitializeMaterial();
			InitializeRotation();
			UpdateUsedAxisReferences();
		}

		/// <summary>
		/// The owned rotation, material and shift are disposed and draw data released only when
		/// disposing; the references are cleared in both cases.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_rotation != null)
				{
					m_rotation.Dispose();
				}

				if (m_material != null)
				{
					m_material.Dispose();
				}

				if (m_shiftBoxToLocalForAxis != null)
				{
					m_shiftBoxToLocalForAxis.Dispose();
				}
				InvalidateDrawableObject();
			}
			m_rotation = null;
			m_material = null;
			m_shiftBoxToLocalForAxis = null;
			base.Dispose(disposing);
		}

		private void InitializeMaterial()
		{
			m_material = new Material3D(this);
		}

		private void InitializeRotation()
		{
			m_rotation =
				new PointDoubleXYZ(
					this,
					0,
					0,
					0);
		}

		#region Properties

		/// <summary>
		/// Rotation of polygon.
		/// </summary>
		[Description("Rotation of polygon.")]
		public PointDoubleXYZ Rotation
		{
			get { return m_rotation; }
			set
			{
				InternalSetRotation(value);
				OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Disposes the old rotation only when a different instance replaces it. A null value is
		/// replaced by a new zero rotation, so the setter always leaves Rotation non-null.
		/// </summary>
		private void InternalSetRotation(PointDoubleXYZ value)
		{
			if (m_rotation != null && m_rotation != value)
			{
				m_rotation.Dispose();
			}
			m_rotation = value;
			if (m_rotation != null)
			{
				m_rotation.SetNewParent(this);
			}
			else
			{
				InitializeRotation();
			}
		}

		/// <summary>
		/// X axis binding.
		/// </summary>
		[Description("X axis binding.")]
		public Axis3DBinding XAxisBinding
		{
			get { return m_xAxisBinding; }
			set
			{
				InternalSetXAxisBinding(value);
				OnPropertyChanged(this, this, 96, "");
			}
		}

		/// <summary>
		/// Without a parent only the binding is stored and SetNewParent resolves the axis later;
		/// with a parent the primary or secondary axis is looked up at once.
		/// </summary>
		private void InternalSetXAxisBinding(Axis3DBinding value)
		{
			m_xAxisBinding = value;
			if (m_Parent == null)
			{
				return;
			}
			View3D view3D = m_Parent as View3D;
			if (m_xAxisBinding == Axis3DBinding.Primary)
			{
				m_axisXUsed = view3D.m_XAxisPrimary3D;
			}
			else
			{
				m_axisXUsed = view3D.m_XAxisSecondary3D;
			}
		}

		/// <summary>
		/// Y axis binding.
		/// </summary>
		[Description("Y axis binding.")]
		public Axis3DBinding YAxisBinding
		{
			get { return m_yAxisBinding; }
			set
			{
				InternalSetYAxisBinding(value);
				OnPropertyChanged(this, this, 4192, "");
			}
		}

		/// <summary>
		/// Same pattern as the X binding, applied to the Y axis that supplies the YMin and YMax
		/// heights.
		/// </summary>
		private void InternalSetYAxisBinding(Axis3DBinding value)
		{
			m_yAxisBinding = value;
			if (m_Parent == null)
			{
				return;
			}
			View3D view3D = m_Parent as View3D;
			if (m_yAxisBinding == Axis3DBinding.Primary)
			{
				m_axisYUsed = view3D.m_YAxisPrimary3D;
			}
			else
			{
				m_axisYUsed = view3D.m_YAxisSecondary3D;
			}
		}

		/// <summary>
		/// When the owner disposed this object, removes objOwner from the chart view's polygon
		/// list; objOwner must be a Polygon3D or the cast throws.
		/// </summary>
		internal override void rbriy(ChartNode objOwner)
		{
			if (m_bIsDisposedByOwner && (m_Parent != null) && m_Parent.Chart != null)
			{
				if (m_Parent.Chart.m_view3D.m_listPolygons != null)
				{
					m_Parent.Chart.m_view3D.m_listPolygons.Remove((Polygon3D)objOwner);
				}
			}
		}

		/// <summary>
		/// Z axis binding.
		/// </summary>
		[Description("Z axis binding.")]
		public Axis3DBinding ZAxisBinding
		{
			get { return m_zAxisBinding; }
			set
			{
				InternalSetZAxisBinding(value);
				OnPropertyChanged(this, this, 96, "");
			}
		}

		private void InternalSetZAxisBinding(Axis3DBinding value)
		{
			m_zAxisBinding = value;
			if (m_Parent == null)
			{
				return;
			}
			View3D view3D = m_Parent as View3D;
			if (m_zAxisBinding == Axis3DBinding.Primary)
			{
				m_axisZUsed = view3D.m_ZAxisPrimary3D;
			}
			else
			{
				m_axisZUsed = view3D.m_ZAxisSecondary3D;
			}
		}

		/// <summary>
		/// Material.
		/// </summary>
		[Description("Material.")]
		public Material3D Material
		{
			get { return m_material; }
			set
			{
				InternalSetMaterial(value);
				InvalidateDrawableObject();
				OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Same ownership rule as Rotation. The Material setter also discards draw data, because
		/// the lighting values are copied into it at build time.
		/// </summary>
		private void InternalSetMaterial(Material3D value)
		{
			if (m_material != null && m_material != value)
			{
				m_material.Dispose();
			}
			m_material = value;
			if (m_material != null)
			{
				m_material.SetNewParent(this);
			}
			else
			{
				InitializeMaterial();
			}
		}

		/// <summary>
		/// Series points.
		/// </summary>
		[Description("Series points.")]
		public Polygon3DPoint[] Points
		{
			get { return m_aPoints; }
			set
			{
				InternalSetDataPolygon(value);
				OnPropertyChanged(this, this, 32, "");
			}
		}

		/// <summary>
		/// YMin.
		/// </summary>
		[Description("YMin.")]
		public double YMin
		{
			get { return m_dYMin; }
			set
			{
				m_dYMin = value;
				InvalidateDrawableObject();
				OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// YMax.
		/// </summary>
		[Description("YMax.")]
		public double YMax
		{
			get { return m_dYMax; }
			set
			{
				m_dYMax = value;
				InvalidateDrawableObject();
				OnPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Under m_lockDataPoints, this stores the array, removes adjacent duplicates, recounts and
		/// discards draw data. A null value gives a count of 0.
		/// </summary>
		private void InternalSetDataPolygon(Polygon3DPoint[] value)
		{
			lock (m_lockDataPoints)
			{
				m_aPoints = value;
				ClearPointOverflow();
				if (m_aPoints != null)
				{
					m_iDataPointCount = m_aPoints.Length;
				}
				else
				{
					m_iDataPointCount = 0;
				}
				InvalidateDrawableObject();
			}
		}

		/// <summary>
		/// Replaces the points with an empty array, giving a count of 0, so
		/// OptimizeTriangleProjection builds no draw data afterwards.
		/// </summary>
		public void Clear()
		{
			InternalSetDataPolygon(new Polygon3DPoint[0]);
		}

		/// <summary>
		/// Keeps the first point and each point whose X or Z differs from the last kept one, using
		/// exact double comparison, so only adjacent repeats are dropped: (0,0),(0,0),(1,0),(0,0)
		/// becomes (0,0),(1,0),(0,0).
		/// </summary>
		private void ClearPointOverflow()
		{
			if (m_aPoints != null && m_aPoints.Length > 0)
			{
				int iLength = m_aPoints.Length;
				List<Polygon3DPoint> listPoints = new List<Polygon3DPoint>(iLength);
				listPoints.Add(m_aPoints[0]);
				double dPrevX = m_aPoints[0].m_X;
				double dPrevZ = m_aPoints[0].m_Z;
				for (int i = 1; i < iLength; i++)
				{
					if (dPrevX != m_aPoints[i].m_X || dPrevZ != m_aPoints[i].m_Z)
					{
						dPrevX = m_aPoints[i].m_X;
						dPrevZ = m_aPoints[i].m_Z;
						listPoints.Add(m_aPoints[i]);
					}
				}
				m_aPoints = listPoints.ToArray();
			}
		}

		/// <summary>
		/// Releases both draw data objects and the triangulation and flags the matrix as changed;
		/// the next OptimizeTriangleProjection call rebuilds them.
		/// </summary>
		internal void InvalidateDrawableObject()
		{
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_drawableObjID);
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_drawableObjIDForNormalSearch);
			m_bSeriesMatrix_changed = true;
			m_aOptimizedTrianglePoints = null;
		}

		/// <summary>
		/// Optimize triangle projection coords. 
		/// </summary>
		internal void OptimizeTriangleProjection()
		{
			// Does nothing without a view, chart or m_rd. Missing axis references are resolved
			// first, because every later step converts through them.
			View3D view3DOwner = m_Parent as View3D;
			if (view3DOwner == null || view3DOwner.m_Chart == null || view3DOwner.m_Chart.m_rd == null)
			{
				return;
			}
			if (m_axisXUsed == null || m_axisYUsed == null || m_axisZUsed == null)
			{
				UpdateUsedAxisReferences();
			}
			// Old draw data is released before the point count check, so an outline with fewer
			// than three points leaves nothing to draw or pick.
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_drawableObjID);
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_drawableObjIDForNormalSearch);
			if (m_aPoints == null || m_aPoints.Length < 3)
			{
				return;
			}

			// Order matters: the centered points and the shift must exist before triangulation
			// reads m_arcfcp_XBounds.
			FirstClearAllPointsOverflow(view3DOwner);
			bool bPolygonOrientationCW = ScanValidPoints();

			// Each cap triangle writes six points (top and bottom), which is two per triangle
			// entry. Each wall segment writes six, with at most one segment per data point. For 4
			// open points triangulated into 6 entries this gives 6*2 + 4*6 = 36.
			ElvaRo.RenderingDefinitions.PointDouble3D[] aPlaneRawPoints = new ElvaRo.RenderingDefinitions.PointDouble3D[m_aOptimizedTrianglePoints.Length * 2 + m_iDataPointCount * 6];
			//Make flat plane itself (1st triangle)
			int iNextBuffer = 0;
			int iTriangles = m_aOptimizedTrianglePoints.Length / 3;
			// Cap heights are made relative to the shift's Y, which sits midway between them. If
			// YMin and YMax map to -20 and 40, the midpoint is 10, so YBase is -30 and YHigh is
			// 30.
			float YTranslateValue = m_shiftBoxToLocalForAxis.m_fY;
			float YBase = m_axisYUsed.ValueToCoordinate(m_dYMin, view3DOwner.m_dimensions.m_dHeight) - YTranslateValue;
			float YHigh = m_axisYUsed.ValueToCoordinate(m_dYMax, view3DOwner.m_dimensions.m_dHeight) - YTranslateValue;

			// The top cap writes each triangle as 0,2,1 and the bottom cap as 0,1,2, which
			// reverses the winding so the two caps face opposite ways.
			for (int iTriNum = 0; iTriNum < iTriangles; iTriNum++)
			{
				//Top plane at YHigh
				aPlaneRawPoints[iNextBuffer].X = m_aOptimizedTrianglePoints[iTriNum * 3].m_X;
				aPlaneRawPoints[iNextBuffer].Y = YHigh;
				aPlaneRawPoints[iNextBuffer].Z = m_aOptimizedTrianglePoints[iTriNum * 3].m_Z;
				iNextBuffer++;
				aPlaneRawPoints[iNextBuffer].X = m_aOptimizedTrianglePoints[iTriNum * 3 + 2].m_X;
				aPlaneRawPoints[iNextBuffer].Y = YHigh;
				aPlaneRawPoints[iNextBuffer].Z = m_aOptimizedTrianglePoints[iTriNum * 3 + 2].m_Z;
				iNextBuffer++;
				aPlaneRawPoints[iNextBuffer].X = m_aOptimizedTrianglePoints[iTriNum * 3 + 1].m_X;
				aPlaneRawPoints[iNextBuffer].Y = YHigh;
				aPlaneRawPoints[iNextBuffer].Z = m_aOptimizedTrianglePoints[iTriNum * 3 + 1].m_Z;
				iNextBuffer++;

				//Flipping the polygon for 3D view
				aPlaneRawPoints[iNextBuffer].X = m_aOptimizedTrianglePoints[iTriNum * 3].m_X;
				aPlaneRawPoints[iNextBuffer].Y = YBase;
				aPlaneRawPoints[iNextBuffer].Z = m_aOptimizedTrianglePoints[iTriNum * 3].m_Z;
				iNextBuffer++;
				aPlaneRawPoints[iNextBuffer].X = m_aOptimizedTrianglePoints[iTriNum * 3 + 1].m_X;
				aPlaneRawPoints[iNextBuffer].Y = YBase;
				aPlaneRawPoints[iNextBuffer].Z = m_aOptimizedTrianglePoints[iTriNum * 3 + 1].m_Z;
				iNextBuffer++;
				aPlaneRawPoints[iNextBuffer].X = m_aOptimizedTrianglePoints[iTriNum * 3 + 2].m_X;
				aPlaneRawPoints[iNextBuffer].Y = YBase;
				aPlaneRawPoints[iNextBuffer].Z = m_aOptimizedTrianglePoints[iTriNum * 3 + 2].m_Z;
				iNextBuffer++;
			}

			//Make walls (2~3 triangle)
			for (int i = 0; i < m_iDataPointCount - 1; i++)
			{
				// First polygon ---------------------------------
				// Top (faces outride)
				aPlaneRawPoints[iNextBuffer].X = m_arcfcp_XBounds[i].m_X;
				aPlaneRawPoints[iNextBuffer].Y = YBase;
				aPlaneRawPoints[iNextBuffer].Z = m_arcfcp_XBounds[i].m_Z;
				iNextBuffer++;
				// Each edge from i to i+1 becomes two triangles. When clockwise they are (base i,
				// high i, base i+1) and (high i, high i+1, base i+1). When counter-clockwise the
				// second and third vertices of each swap, so the walls face the same side
				// whichever way the outline runs.
				if (bPolygonOrientationCW)
				{
					aPlaneRawPoints[iNextBuffer].X = m_arcfcp_XBounds[i].m_X;
					aPlaneRawPoints[iNextBuffer].Y = YHigh;
					aPlaneRawPoints[iNextBuffer].Z = m_arcfcp_XBounds[i].m_Z;
					iNextBuffer++;
					aPlaneRawPoints[iNextBuffer].X = m_arcfcp_XBounds[i + 1].m_X;
					aPlaneRawPoints[iNextBuffer].Y = YBase;
					aPlaneRawPoints[iNextBuffer].Z = m_arcfcp_XBounds[i + 1].m_Z;
					iNextBuffer++;
				}
				else
				{
					aPlaneRawPoints[iNextBuffer].X = m_arcfcp_XBounds[i + 1].m_X;
					aPlaneRawPoints[iNextBuffer].Y = YBase;
					aPlaneRawPoints[iNextBuffer].Z = m_arcfcp_XBounds[i + 1].m_Z;
					iNextBuffer++;
					aPlaneRawPoints[iNextBuffer].X = m_arcfcp_XBounds[i].m_X;
					aPlaneRawPoints[iNextBuffer].Y = YHigh;
					aPlaneRawPoints[iNextBuffer].Z = m_arcfcp_XBounds[i].m_Z;
					iNextBuffer++;
				}
				// Bottom (faces inside)
				aPlaneRawPoints[iNextBuffer].X = m_arcfcp_XBounds[i].m_X;
				aPlaneRawPoints[iNextBuffer].Y = YHigh;
				aPlaneRawPoints[iNextBuffer].Z = m_arcfcp_XBounds[i].m_Z;
				iNextBuffer++;
				// Second polygon ---------------------------------
				if (bPolygonOrientationCW)
				{
					aPlaneRawPoints[iNextBuffer].X = m_arcfcp_XBounds[i + 1].m_X;
					aPlaneRawPoints[iNextBuffer].Y = YHigh;
					aPlaneRawPoints[iNextBuffer].Z = m_arcfcp_XBounds[i + 1].m_Z;
					iNextBuffer++;
					// Back facing polygon
					aPlaneRawPoints[iNextBuffer].X = m_arcfcp_XBounds[i + 1].m_X;
					aPlaneRawPoints[iNextBuffer].Y = YBase;
					aPlaneRawPoints[iNextBuffer].Z = m_arcfcp_XBounds[i + 1].m_Z;
					iNextBuffer++;
				}
				else
				{
					// Back facing polygon
					aPlaneRawPoints[iNextBuffer].X = m_arcfcp_XBounds[i + 1].m_X;
					aPlaneRawPoints[iNextBuffer].Y = YBase;
					aPlaneRawPoints[iNextBuffer].Z = m_arcfcp_XBounds[i + 1].m_Z;
					iNextBuffer++;
					aPlaneRawPoints[iNextBuffer].X = m_arcfcp_XBounds[i + 1].m_X;
					aPlaneRawPoints[iNextBuffer].Y = YHigh;
					aPlaneRawPoints[iNextBuffer].Z = m_arcfcp_XBounds[i + 1].m_Z;
					iNextBuffer++;
				}
			}

			// Adds the closing wall from the last point back to the first only when they differ in
			// X or Z; an outline that already repeats its first point was closed by the loop
			// above.
			if (m_aPoints[0].m_X != m_aPoints[m_iDataPointCount - 1].m_X || m_aPoints[0].m_Z != m_aPoints[m_iDataPointCount - 1].m_Z)
			{
				int iIndex = m_iDataPointCount - 1;
				// First polygon 
				// Top (faces outride)
				aPlaneRawPoints[iNextBuffer].X = m_arcfcp_XBounds[iIndex].m_X;
				aPlaneRawPoints[iNextBuffer].Y = YBase;
				aPlaneRawPoints[iNextBuffer].Z = m_arcfcp_XBounds[iIndex].m_Z;
				iNextBuffer++;
				if (bPolygonOrientationCW)
				{
					aPlaneRawPoints[iNextBuffer].X = m_arcfcp_XBounds[iIndex].m_X;
					aPlaneRawPoints[iNextBuffer].Y = YHigh;
					aPlaneRawPoints[iNextBuffer].Z = m_arcfcp_XBounds[iIndex].m_Z;
					iNextBuffer++;

					aPlaneRawPoints[iNextBuffer].X = m_arcfcp_XBounds[0].m_X;
					aPlaneRawPoints[iNextBuffer].Y = YBase;
					aPlaneRawPoints[iNextBuffer].Z = m_arcfcp_XBounds[0].m_Z;
					iNextBuffer++;
				}
				else
				{
					// Back facing
					aPlaneRawPoints[iNextBuffer].X = m_arcfcp_XBounds[0].m_X;
					aPlaneRawPoints[iNextBuffer].Y = YBase;
					aPlaneRawPoints[iNextBuffer].Z = m_arcfcp_XBounds[0].m_Z;
					iNextBuffer++;
					aPlaneRawPoints[iNextBuffer].X = m_arcfcp_XBounds[iIndex].m_X;
					aPlaneRawPoints[iNextBuffer].Y = YHigh;
					aPlaneRawPoints[iNextBuffer].Z = m_arcfcp_XBounds[iIndex].m_Z;
					iNextBuffer++;
				}
				// Bottom (faces inside)
				aPlaneRawPoints[iNextBuffer].X = m_arcfcp_XBounds[iIndex].m_X;
				aPlaneRawPoints[iNextBuffer].Y = YHigh;
				aPlaneRawPoints[iNextBuffer].Z = m_arcfcp_XBounds[iIndex].m_Z;
				iNextBuffer++;
				// Second polygon  
				if (bPolygonOrientationCW)
				{
					aPlaneRawPoints[iNextBuffer].X = m_arcfcp_XBounds[0].m_X;
					aPlaneRawPoints[iNextBuffer].Y = YHigh;
					aPlaneRawPoints[iNextBuffer].Z = m_arcfcp_XBounds[0].m_Z;
					iNextBuffer++;
					// Back facing polygon
					aPlaneRawPoints[iNextBuffer].X = m_arcfcp_XBounds[0].m_X;
					aPlaneRawPoints[iNextBuffer].Y = YBase;
					aPlaneRawPoints[iNextBuffer].Z = m_arcfcp_XBounds[0].m_Z;
					iNextBuffer++;
				}
				else
				{
					// Back facing polygon
					aPlaneRawPoints[iNextBuffer].X = m_arcfcp_XBounds[0].m_X;
					aPlaneRawPoints[iNextBuffer].Y = YBase;
					aPlaneRawPoints[iNextBuffer].Z = m_arcfcp_XBounds[0].m_Z;
					iNextBuffer++;
					aPlaneRawPoints[iNextBuffer].X = m_arcfcp_XBounds[0].m_X;
					aPlaneRawPoints[iNextBuffer].Y = YHigh;
					aPlaneRawPoints[iNextBuffer].Z = m_arcfcp_XBounds[0].m_Z;
					iNextBuffer++;
				}
			}

			// Trims the unused tail left when the closing wall is skipped.
			if (iNextBuffer != aPlaneRawPoints.Length)
			{
				Array.Resize(ref aPlaneRawPoints, iNextBuffer);
			}

			// Caches the parent view once and reads the current camera location from it.
			if (m_viewOwnerAccessor == null)
			{
				m_viewOwnerAccessor = m_Parent as View3D;
			}
			if (m_viewOwnerAccessor != null && m_viewOwnerAccessor.m_camera != null)
			{
				m_vecView = m_viewOwnerAccessor.m_camera.cameraLocation;
			}

			//get other lightning params
			int iLightningMode = m_material.m_material.m_diffuseColor.ToArgb();
			global::ElvaRo.RenderingEngine.RenderingEngineBase.Material lightningParams = new global::ElvaRo.RenderingEngine.RenderingEngineBase.Material();
			lightningParams.m_ambientColor = m_material.m_material.m_ambientColor;
			lightningParams.m_diffuseColor = m_material.m_material.m_diffuseColor;
			lightningParams.m_specularColor = m_material.m_material.m_specularColor;
			lightningParams.m_emissiveColor = m_material.m_material.m_emissiveColor;
			lightningParams.m_fSpecularPower = (float)m_material.SpecularPower;

			//get normals from raw points to prevent dimension corruption on 3D display
			m_drawableObjID = m_Chart.m_rd.MakePolygon3DDrawData(aPlaneRawPoints, iLightningMode, lightningParams, out m_drawableObjIDForNormalSearch);

			// The out parameter of the build call fills the normal-search draw data, released
			// together with the main one. m_bTransparencyDefinition is true only in
			// OrderingTriangles mode. Clearing the changed flag marks the geometry as current, but
			// SeriesMatrix_Recalculate must still run to update the matrix and picking bounds.
			m_bTransparencyDefinition = (m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles);
			m_bSeriesMatrix_changed = false;

		}

		/// <summary>
		/// Converts the points to world coordinates, centered around the middle of their bounding box.
		/// </summary>
		private void FirstClearAllPointsOverflow(View3DBase view3DOwner)
		{
			// With no points, m_arcfcp_XBounds becomes null and the existing shift is kept. Only X
			// and Z are filled before conversion. Example: world X values from -10 to 30 give a
			// center of 10, so a point at 30 is stored as 20.
			int iDataPointCount = m_aPoints == null ? 0 : m_aPoints.Length;
			if (iDataPointCount < 1)
			{
				m_arcfcp_XBounds = null;
			}
			if (view3DOwner == null || iDataPointCount < 1)
			{
				return;
			}

			// Ensure PointDouble is resized to cover all the points

			PointDouble3D[] xz = new PointDouble3D[iDataPointCount];
			for (int i = 0; i < iDataPointCount; ++i)
			{
				xz[i].X = m_aPoints[i].m_X;
				xz[i].Z = m_aPoints[i].m_Z;
			}
			Vector3[] xa = view3DOwner.PointArrayDoubleToCoordW(xz, m_axisXUsed, m_axisYUsed, m_axisZUsed, iDataPointCount);

			//Get haft of bounding box size (relation to Base)
			float fMinX = float.MaxValue;
			float fMinZ = float.MaxValue;
			float fMaxX = float.MinValue;
			float fMaxZ = float.MinValue;

			for (int i = 0; i < iDataPointCount; ++i)
			{
				if (xa[i].X < fMinX)
				{
					fMinX = xa[i].X;
				}
				if (fMaxX < xa[i].X)
				{
					fMaxX = xa[i].X;
				}
				if (xa[i].Z < fMinZ)
				{
					fMinZ = xa[i].Z;
				}
				if (fMaxZ < xa[i].Z)
				{
					fMaxZ = xa[i].Z;
				}
			}
			float fCenterX = (fMinX + fMaxX) / 2;
			float fCenterZ = (fMinZ + fMaxZ) / 2;

			//fill centered points (origin 0,0)
			m_arcfcp_XBounds = new Polygon3DPoint[iDataPointCount];
			for (int i = 0; i < iDataPointCount; ++i)
			{
				m_arcfcp_XBounds[i].m_X = xa[i].X - fCenterX;
				m_arcfcp_XBounds[i].m_Z = xa[i].Z - fCenterZ;
			}

			float fMaxY = m_axisYUsed.ValueToCoordinate((m_dYMin + m_dYMax) / 2, view3DOwner.m_dimensions.m_dHeight);

			//Supply shiftBoxToLocalForAxis				
			//create box from data set
			float fYBase = m_axisYUsed.ValueToCoordinate(m_dYMin, view3DOwner.m_dimensions.m_dHeight);
			float fYHigh = m_axisYUsed.ValueToCoordinate(m_dYMax, view3DOwner.m_dimensions.m_dHeight);
			fMaxY = (fYBase + fYHigh) / 2;

			// The previous shift is disposed and replaced by a new one owned by this polygon.
			if (m_shiftBoxToLocalForAxis != null)
			{
				m_shiftBoxToLocalForAxis.Dispose();
			}
			m_shiftBoxToLocalForAxis = new PointFloatXYZ(this, fCenterX, fMaxY, fCenterZ);
		}


		/// <summary>
		/// Get 3D coords on placed chart.
		/// </summary>
		internal void AppendBoundingCollectionBoxPoints<T>(ref T xyz) where T : System.Collections.Generic.IList<Vector3>
		{
			// Recomputes the centered points and the shift as a side effect, then adds two world
			// points per outline point, at YHigh and YBase, by adding the shift's X and Z back. A
			// centered point (20, -5) with shift X 10 and Z 3 yields (30, YHigh, -2) and (30,
			// YBase, -2).
			View3D objView = m_Parent as View3D;
			if (objView != null)
			{
				//Get haft of bounding box size (relation to Base)
				FirstClearAllPointsOverflow(objView);


				if (m_arcfcp_XBounds != null)
				{
					float YBase = m_axisYUsed.ValueToCoordinate(m_dYMin, objView.m_dimensions.m_dHeight);
					float YHigh = m_axisYUsed.ValueToCoordinate(m_dYMax, objView.m_dimensions.m_dHeight);
					for (int i = 0; i < m_arcfcp_XBounds.Length; ++i)
					{
						xyz.Add(new Vector3((float)(m_arcfcp_XBounds[i].m_X + m_shiftBoxToLocalForAxis.X), YHigh, (float)(m_arcfcp_XBounds[i].m_Z + m_shiftBoxToLocalForAxis.Z)));
						xyz.Add(new Vector3((float)(m_arcfcp_XBounds[i].m_X + m_shiftBoxToLocalForAxis.X), YBase, (float)(m_arcfcp_XBounds[i].m_Z + m_shiftBoxToLocalForAxis.Z)));
					}
				}
			}
		}
		/// <summary>
		/// Angles are converted by π/180, so a Y rotation of 90 gives a yaw of π/2. In SharpDX's
		/// row-vector order, scaling applies first, then rotation about the local origin, then
		/// translation to the shift. If the shift is null the previous matrix is kept.
		/// </summary>
		internal void SeriesMatrix_Recalculate(View3D camera3DOwner)
		{
			if (m_shiftBoxToLocalForAxis != null)
			{
				Matrix matrixRotation = Matrix.RotationYawPitchRoll(
					(float)(Math.PI * m_rotation.m_dY / 180.0),
					(float)(Math.PI * m_rotation.m_dX / 180.0),
					(float)(Math.PI * m_rotation.m_dZ / 180.0)
					);
				Matrix matrixScaling = Matrix.Scaling(1f, 1f, 1f);

				m_matrixFinalSeries = matrixScaling * matrixRotation * Matrix.Translation(m_shiftBoxToLocalForAxis.m_fX, m_shiftBoxToLocalForAxis.m_fY, m_shiftBoxToLocalForAxis.m_fZ);
			}

			// Bounds are refreshed only if draw data exists, so this must follow
			// OptimizeTriangleProjection for picking to match the current geometry.
			UpdateXBoundsMax();
		}

		/// <summary>
		/// Triangulates the centered points.
		/// </summary>
		/// <returns>True if the polygon orientation is clockwise.</returns>
		private bool ScanValidPoints()
		{
			//WORKING POINT BUFFER INIT
			PointDouble2D[] aPointsRawCoord = new PointDouble2D[m_iDataPointCount];
			// Centered X/Z become the 2D X/Y passed to TriangulatePolygon. The output list holds
			// three points per triangle, and the triangulator also reports whether the outline
			// runs clockwise.
			bool bPolygonOrientationCW;

			for (int i = 0; i < m_iDataPointCount; i++)
			{
				aPointsRawCoord[i].X = m_arcfcp_XBounds[i].m_X;
				aPointsRawCoord[i].Y = m_arcfcp_XBounds[i].m_Z;

			}
			m_listScannedPoints.Clear();
			bPolygonOrientationCW = false;
			MapConverter mapConverter = new MapConverter(true);
			mapConverter.TriangulatePolygon(aPointsRawCoord, m_listScannedPoints, out bPolygonOrientationCW);

			int iTriPointCount = m_listScannedPoints.Count;
			m_aOptimizedTrianglePoints = new Polygon3DPoint[iTriPointCount];
			for (int i = 0; i < iTriPointCount; i++)
			{
				m_aOptimizedTrianglePoints[i].m_X = m_listScannedPoints[i].X;
				m_aOptimizedTrianglePoints[i].m_Z = m_listScannedPoints[i].Y;
			}
			// The shared buffer is emptied so it holds no points between rebuilds.
			m_listScannedPoints.Clear();

			return bPolygonOrientationCW;
		}

		/// <summary>
		/// Picks the primary or secondary axis of the parent view for each of X, Y and Z; without a
		/// parent the references stay as they were.
		/// </summary>
		private void UpdateUsedAxisReferences()
		{
			if (m_Parent == null)
			{
				return;
			}
			View3D view3D = m_Parent as View3D;
			if (m_xAxisBinding == Axis3DBinding.Primary)
			{
				m_axisXUsed = view3D.m_XAxisPrimary3D;
			}
			else
			{
				m_axisXUsed = view3D.m_XAxisSecondary3D;
			}
			if (m_yAxisBinding == Axis3DBinding.Primary)
			{
				m_axisYUsed = view3D.m_YAxisPrimary3D;
			}
			else
			{
				m_axisYUsed = view3D.m_YAxisSecondary3D;
			}
			if (m_zAxisBinding == Axis3DBinding.Primary)
			{
				m_axisZUsed = view3D.m_ZAxisPrimary3D;
			}
			else
			{
				m_axisZUsed = view3D.m_ZAxisSecondary3D;
			}
		}

		/// <summary>
		/// Passes the current final matrix so the engine can fill the max/min bounds arrays, which
		/// TestIntersection later hands to IsPositionOverDrawData.
		/// </summary>
		internal void UpdateXBoundsMax()
		{
			if (m_drawableObjID == null || m_Chart == null || m_Chart.m_rd == null)
			{
				return;
			}
			m_Chart.m_rd.UpdatePolygon3DMousePoints(m_drawableObjID, ref m_matrixFinalSeries, ref m_XBoundsMax, ref m_XBoundsMin);
		}

		/// <summary>
		/// A change raised by the owned material discards draw data, because its colors were copied
		/// at build time; each notification is forwarded with this polygon as sender.
		/// </summary>
		internal override void OnPropertyChanged(object sender, object source, uint updateFlags, string propertyName)
		{
			if (sender is Material3D)
			{
				InvalidateDrawableObject();
			}
			base.OnPropertyChanged(this, source, updateFlags, propertyName);
		}

		/// <summary>
		/// Reparents the rotation to this polygon and flags the matrix for recalculation if either
		/// parent changed. The bound axes are always re-resolved.
		/// </summary>
		internal override bool SetNewParent(IChartNodeInt owner)
		{
			bool bChanged = base.SetNewParent(owner);
			if (m_rotation != null)
			{
				bChanged |= m_rotation.SetNewParent(this);
			}
			if (bChanged)
			{
				m_bSeriesMatrix_changed = true;
			}
			UpdateUsedAxisReferences();
			return bChanged;
		}
		#endregion


		/// <summary>
		/// Returns false without a chart, with user interaction off, or before rbiwc exists. DIP
		/// coordinates are converted to pixels before the pick ray is made from the screen point.
		/// </summary>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			if (m_Chart == null || !m_bUserInteraction)
				return false;

			if (useDIP)
				ConvertIntPairToPx(ref x, ref y);

			if (m_Chart.rbiwc == null)
				return false;

			var ray = m_Chart.rbiwc.CreatePickRay(new Vector2(x, y));

			float dummy = 0f;
			Vector3 dummyV;
			return TestIntersection(x, y, ray, out dummy, out dummyV);
		}

		/// <summary>
		/// Out values start as float.MaxValue and NaN, so callers get defined results on every
		/// false path. Hit testing needs built draw data and either user interaction or cursor
		/// tracking.
		/// </summary>
		internal bool TestIntersection(int x, int y, Ray ray, out float pickDistanceSq, out Vector3 worldPoint)
		{
			pickDistanceSq = float.MaxValue;
			worldPoint = new Vector3(float.NaN, float.NaN, float.NaN);

			if (m_drawableObjID == null)
				return false;

			if (!m_bUserInteraction && !m_bEnableCursorTracking)
				return false;

			return global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false)
				&& m_Chart.m_rd != null
				&& m_Chart.m_rd.IsPositionOverDrawData(
					m_drawableObjID, x, y, ray, m_XBoundsMax, m_XBoundsMin, out pickDistanceSq, out worldPoint, false);
		}

		/// <summary>
		/// Returns NaN when there are no points, the polygon is hidden or tracking is off. On a hit
		/// it converts the intersected world point back to series values through the bound axes and
		/// reports the queried screen point as foundPoint.
		/// </summary>
		PointDouble3D IDataCursor<PointDouble3D>.rbrkj(PointFloat point, DataCursor.DataCursor cursor, out PointFloat foundPoint, out float minSqDist)
		{
			foundPoint = PointFloat.NaN;
			minSqDist = float.MaxValue;
			if (m_iDataPointCount < 1 || !m_bVisible || !m_bEnableCursorTracking)
				return PointDouble3D.NaN;

			var view3D = m_Parent as View3D;
			var ray = m_Chart.rbiwc.CreatePickRay(new Vector2(point.X, point.Y));

			float pickDistanceSq;
			Vector3 worldPoint;
			bool foundIntersection = TestIntersection((int)point.X, (int)point.Y, ray, out pickDistanceSq, out worldPoint);

			if (foundIntersection)
			{
				foundPoint = point;
				minSqDist = pickDistanceSq * pickDistanceSq;
				return view3D.Convert3DWorldCoordToSeriesValue(m_axisXUsed as AxisX3D, m_axisYUsed as AxisY3D, m_axisZUsed as AxisZ3D, worldPoint);
			}
			else
				return new PointDouble3D(double.NaN, double.NaN, double.NaN);
		}

		/// <summary>
		/// With user interaction off, the state is reset to Idle and no change is reported. On a
		/// Moved event the last and current mouse positions both become the new location; on other
		/// events the last position keeps the previous current one.
		/// </summary>
		internal virtual bool InteractiveObjectStateChanged(UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType, Ray ray, global::ElvaRo.Common.InternalEnums.PositionOverStatus eventSource)
		{
			if (!m_bUserInteraction)
			{
				m_interactionState = UserInteractiveObject.InteractionState.Idle;
				return false;
			}

			if (m_Parent == null || m_Chart == null || m_Chart.m_rd == null)
			{
				return false;
			}

			m_eventArgs = eventArgs;
			m_userInteractiveDeviceEventType = eventType;

			Double2 mouseLocation = m_Chart.rjped;

			int iMouseX = (int)mouseLocation.X;
			int iMouseY = (int)mouseLocation.Y;


			m_bHasChangedState = false;

			if (eventType == UserInteractiveDeviceEventType.Moved)
			{
				m_iLastMouseX = iMouseX;
				m_iLastMouseY = iMouseY;
			}
			else
			{
				m_iLastMouseX = m_iMouseX;
				m_iLastMouseY = m_iMouseY;
			}

			m_iMouseX = iMouseX;
			m_iMouseY = iMouseY;

			m_enumPrevState = m_interactionState;

			// IsOver and NotOver are taken as given; only Unknown runs the ray test against the
			// draw data.
			if (eventSource == global::ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver)
			{
				m_bMouseIsOver = true;
			}
			if (eventSource == global::ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver)
			{
				m_bMouseIsOver = false;
			}
			if (eventSource == global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown)
			{
				float dummy = 0f;
				Vector3 dummyV;
				m_bMouseIsOver = TestIntersection(m_iMouseX, m_iMouseY, ray, out dummy, out dummyV);
			}

			if (m_bMouseIsOver)
			{
				HandleOver();
			}
			else
			{
				HandleNotOver();
			}

			// The return value reports whether HandleOver or HandleNotOver changed the interaction
			// state; m_bHasChangedState also keeps any flag those handlers set.
			m_bHasChangedState = m_bHasChangedState || !(m_enumPrevState == m_interactionState);
			return !(m_enumPrevState == m_interactionState);
		}

		public override string ToString()
		{
			return "";
		}
	}
}
