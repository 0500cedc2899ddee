/*
 * Turns a list of X/Z points into a vertical prism that spans YMin to YMax inside a 3D view, and
 * supports hit testing and data cursors on it. Setting Points stores the collection after removing
 * consecutive duplicates and frees any built geometry. RebuildDrawData later converts the points
 * to world coordinates relative to their bounding-box center and triangulates the outline. It then
 * emits top and bottom caps plus side walls and hands the vertices to the renderer.
 * CalculateWorldTransformMatrix rotates about that center, translates back and refreshes the
 * picking data. Hit tests and the data cursor report nothing until RebuildDrawData has produced
 * draw data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.DataCursor;
using ElvaRo.WPF.BindableCharting.Maps;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using SharpDX;

namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Polygon in 3D.")]
	public class Polygon3D : TransparencyRenderItem, IDataCursor<PointDouble3D>
	{
		/// <summary>
		/// Mirrors the Rotation dependency property; owned by this instance, so it is disposed when
		/// it is replaced or when the polygon is disposed.
		/// </summary>
		internal PointDoubleXYZ m_rotation;
		/// <summary>
		/// Binding fields mirror the dependency properties and decide which primary or secondary
		/// axis of the owning View3D the X, Y and Z axis fields point at.
		/// </summary>
		internal Axis3DBinding m_xAxisBinding;
		internal Axis3DBinding m_yAxisBinding;
		internal Axis3DBinding m_zAxisBinding;
		/// <summary>
		/// Mirrors the Material dependency property; owned and disposed like m_rotation, and its
		/// colors are copied into the renderer material on each rebuild.
		/// </summary>
		internal Material3D m_material;

		/// <summary>
		/// Value in world coordinates. RENDERER USE ONLY!
		/// </summary>
		[NonSerialized]
		internal Polygon3DPoint[] m_aPointsConvertedW;
		/// <summary>
		/// Matches the YMax dependency property default of 50, so the field and the property agree
		/// before any change callback runs.
		/// </summary>
		internal double m_dYMax = 50;
		internal double m_dYMin;
		/// <summary>
		/// The stored Points collection; only X and Z of each point are used, while the height
		/// comes from m_dYMin and m_dYMax.
		/// </summary>
		internal Polygon3DPointCollection m_aPoints;

		[NonSerialized]
		internal Axes.Axis3DBase m_xAxis;
		[NonSerialized]
		internal Axes.Axis3DBase m_yAxis;
		[NonSerialized]
		internal Axes.Axis3DBase m_zAxis;

		/// <summary>
		/// Hold the objects returned by MakePolygon3DDrawData; both are null whenever there is
		/// nothing built, which makes hit tests return false.
		/// </summary>
		[NonSerialized]
		internal DrawData m_dd;
		[NonSerialized]
		internal DrawData m_ddClockwise;

		/// <summary>
		/// Point count after consecutive duplicates were removed; RebuildDrawData sizes its vertex
		/// array from it.
		/// </summary>
		[NonSerialized]
		internal int m_iActualPointCount;

		/// <summary>
		/// Starts as identity and is replaced by CalculateWorldTransformMatrix; passed by ref to
		/// the renderer when mouse points are updated.
		/// </summary>
		[NonSerialized]
		internal SharpDX.Matrix m_worldTransformMatrice = SharpDX.Matrix.Identity;
		/// <summary>
		/// True from construction and after FreeDrawData; only a completed RebuildDrawData sets it
		/// false.
		/// </summary>
		[NonSerialized]
		internal bool m_bIsDrawDataDirty = true;
		internal object m_lockDataPoints = new object();

		/// <summary>
		/// Value in world coordinates. RENDERER USE ONLY!
		/// </summary>
		[NonSerialized]
		internal Polygon3DPoint[] m_aTriangulatedPointsW;
		/// <summary>
		/// Scratch list for the triangulator output; CalculateTriangulation clears it before and
		/// after use, so it is empty between calls.
		/// </summary>
		[NonSerialized]
		internal List<SeriesXY.PointDouble2D> m_listTriangulatedPointsW = new List<SeriesXY.PointDouble2D>();

		/// <summary>
		/// World-space center of the polygon's bounding box in X and Z and of the YMin/YMax span in
		/// Y; cap and wall vertices are stored relative to it.
		/// </summary>
		[NonSerialized]
		internal PointFloatXYZ m_centerW = new PointFloatXYZ();

		/// <summary>
		/// Start empty and are passed by ref to UpdatePolygon3DMousePoints, which may fill or
		/// replace them; IsPositionOverDrawData then reads them.
		/// </summary>
		[NonSerialized]
		private SharpDX.Vector3[] m_aV3NormalTextured = new Vector3[0];
		[NonSerialized]
		private SharpDX.Vector3[] m_aV3NormalNonTextured = new Vector3[0];

		[NonSerialized]
		private SharpDX.Vector3 m_vCamera;

		/// <summary>
		/// The 3D View this instance belongs to.
		/// </summary>
		[NonSerialized]
		private View3D m_view3D;

		#region ----- DP definitions -----

		/// <summary>
		/// Rotation defaults to null here, but Construct always installs a zero rotation object,
		/// and SetRotation replaces a null with a new one.
		/// </summary>
		public static readonly DependencyProperty RotationProperty = DependencyProperty.Register("Rotation", typeof(PointDoubleXYZ), typeof(Polygon3D), new PropertyMetadata(null, RotationChanged));
		public static readonly DependencyProperty XAxisBindingProperty = DependencyProperty.Register("XAxisBinding", typeof(Axis3DBinding), typeof(Polygon3D), new PropertyMetadata(Axis3DBinding.Primary, XAxisBindingChanged));
		public static readonly DependencyProperty YAxisBindingProperty = DependencyProperty.Register("YAxisBinding", typeof(Axis3DBinding), typeof(Polygon3D), new PropertyMetadata(Axis3DBinding.Primary, YAxisBindingChanged));
		public static readonly DependencyProperty ZAxisBindingProperty = DependencyProperty.Register("ZAxisBinding", typeof(Axis3DBinding), typeof(Polygon3D), new PropertyMetadata(Axis3DBinding.Primary, ZAxisBindingChanged));
		public static readonly DependencyProperty MaterialProperty = DependencyProperty.Register("Material", typeof(Material3D), typeof(Polygon3D), new PropertyMetadata(null, MaterialChanged));
		/// <summary>
		/// Points has no default value; Construct assigns an empty collection, which runs
		/// PointsChanged and subscribes to it.
		/// </summary>
		public static readonly DependencyProperty PointsProperty = DependencyProperty.Register("Points", typeof(Polygon3DPointCollection), typeof(Polygon3D), new PropertyMetadata(PointsChanged));
		public static readonly DependencyProperty YMinProperty = DependencyProperty.Register("YMin", typeof(double), typeof(Polygon3D), new PropertyMetadata(0.0, YMinChanged));
		public static readonly DependencyProperty YMaxProperty = DependencyProperty.Register("YMax", typeof(double), typeof(Polygon3D), new PropertyMetadata(50.0, YMaxChanged));
		public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(bool), typeof(Polygon3D), new PropertyMetadata(true, VisibleChanged));
		public static readonly DependencyProperty CursorTrackEnabledProperty =
			ChartNode.RegisterDependencyProperty<bool, Polygon3D>(
				"CursorTrackEnabled",
				true,
				UserInteractiveObject.CursorTrackEnabledChanged,
				null,
				null);

		#endregion

		#region ----- Public properties -----

		/// <summary>
		/// Gets or sets rotation of polygon. This is a dependency property.
		/// </summary>
		[Description("Gets or sets rotation of polygon. This is a dependency property.")]
		public PointDoubleXYZ Rotation
		{
			get { return (PointDoubleXYZ)GetValue(RotationProperty); }
			set { SetValue(RotationProperty, value); }
		}

		/// <summary>
		/// Gets or sets X axis binding. This is a dependency property.
		/// </summary>
		[Description("Gets or sets X axis binding. This is a dependency property.")]
		public Axis3DBinding XAxisBinding
		{
			get { return (Axis3DBinding)GetValue(XAxisBindingProperty); }
			set { SetValue(XAxisBindingProperty, value); }
		}

		/// <summary>
		/// Gets or sets Y axis binding. This is a dependency property.
		/// </summary>
		[Description("Gets or sets Y axis binding. This is a dependency property.")]
		public Axis3DBinding YAxisBinding
		{
			get { return (Axis3DBinding)GetValue(YAxisBindingProperty); }
			set { SetValue(YAxisBindingProperty, value); }
		}

		/// <summary>
		/// Gets or sets Z axis binding. This is a dependency property.
		/// </summary>
		[Description("Gets or sets Z axis binding. This is a dependency property.")]
		public Axis3DBinding ZAxisBinding
		{
			get { return (Axis3DBinding)GetValue(ZAxisBindingProperty); }
			set { SetValue(ZAxisBindingProperty, value); }
		}

		/// <summary>
		/// Gets or sets material. This is a dependency property.
		/// </summary>
		[Description("Gets or sets material. This is a dependency property.")]
		public Material3D Material
		{
			get { return (Material3D)GetValue(MaterialProperty); }
			set { SetValue(MaterialProperty, value); }
		}

		/// <summary>
		/// Gets or sets series points. This is a dependency property.
		/// </summary>
		[Description("Gets or sets series points. This is a dependency property.")]
		public Polygon3DPointCollection Points
		{
			get { return GetValue(PointsProperty) as Polygon3DPointCollection; }
			set { SetValue(PointsProperty, value); }
		}

		/// <summary>
		/// Gets or sets YMin. This is a dependency property.
		/// </summary>
		[Description("Gets or sets YMin. This is a dependency property.")]
		public double YMin
		{
			get { return (double)GetValue(YMinProperty); }
			set { SetValue(YMinProperty, value); }
		}

		/// <summary>
		/// Gets or sets YMax. This is a dependency property.
		/// </summary>
		[Description("Gets or sets YMax. This is a dependency property.")]
		public double YMax
		{
			get { return (double)GetValue(YMaxProperty); }
			set { SetValue(YMaxProperty, value); }
		}

		/// <summary>
		/// Gets or sets if polygon is visible. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if polygon is visible. This is a dependency property.")]
		public bool Visible
		{
			get { return (bool)GetValue(VisibleProperty); }
			set { SetValue(VisibleProperty, value); }
		}

		/// <summary>
		/// Cursor tracking enabled. This is a dependency property.
		/// </summary>
		[Description("Cursor tracking enabled. This is a dependency property.")]
		public bool CursorTrackEnabled
		{
			get { return (bool)GetValue(CursorTrackEnabledProperty); }
			set { SetValue(CursorTrackEnabledProperty, value); }
		}

		#endregion

		#region ----- Constructors -----

		/// <summary>
		/// The axis binding properties already default to Primary, so this constructor only sets
		/// the fields and does not push them to the properties.
		/// </summary>
		public Polygon3D()
			: base()
		{
			m_xAxisBinding = Axis3DBinding.Primary;
			m_yAxisBinding = Axis3DBinding.Primary;
			m_zAxisBinding = Axis3DBinding.Primary;
			Construct();
		}

		public Polygon3D(View3D owner)
			: base(owner)
		{
			m_xAxisBinding = Axis3DBinding.Primary;
			m_yAxisBinding = Axis3DBinding.Primary;
			m_zAxisBinding = Axis3DBinding.Primary;
			// Writing the fields before SetCurrentValue makes the change callbacks see equal
			// values and return early, so no invalidation is raised during construction.
			SetCurrentValue(XAxisBindingProperty, m_xAxisBinding);
			SetCurrentValue(YAxisBindingProperty, m_yAxisBinding);
			SetCurrentValue(ZAxisBindingProperty, m_zAxisBinding);
			Construct();
		}

		public Polygon3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
			: base(owner)
		{
			m_xAxisBinding = xAxis;
			m_yAxisBinding = yAxis;
			m_zAxisBinding = zAxis;
			SetCurrentValue(XAxisBindingProperty, m_xAxisBinding);
			SetCurrentValue(YAxisBindingProperty, m_yAxisBinding);
			SetCurrentValue(ZAxisBindingProperty, m_zAxisBinding);
			Construct();
		}

		/// <summary>
		/// Order matters: Points first so the collection is subscribed and owned, then material and
		/// rotation objects, and the axes last because they need the owner from the base
		/// constructor.
		/// </summary>
		private void Construct()
		{
			Points = new Polygon3DPointCollection();

			CreateMaterial();
			CreateRotation();

			UpdateAxesFromOwner();
		}

		#endregion

		#region ----- Dispose -----

		/// <summary>
		/// Owned sub-objects and draw data are disposed only when disposing is true, but the
		/// references are cleared in both cases before the base class runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// free owned resources
				if (m_rotation != null)
				{
					m_rotation.Dispose();
				}
				if (m_material != null)
				{
					m_material.Dispose();
				}
				if (m_centerW != null)
				{
					m_centerW.Dispose();
				}
				FreeDrawData();
			}
			m_rotation = null;
			m_material = null;
			m_centerW = null;
			base.Dispose(disposing);
		}
		#endregion

		#region ----- Property accessors -----

		private void CreateMaterial()
		{
			// The field is set before SetCurrentValue so MaterialChanged finds it equal to the new
			// value and returns without disposing it.
			m_material = new Material3D(this);
			SetCurrentValue(MaterialProperty, m_material);
		}

		private void CreateRotation()
		{
			m_rotation = new PointDoubleXYZ(this, 0, 0, 0);
			SetCurrentValue(RotationProperty, m_rotation);
		}

		/// <summary>
		/// A different previous rotation is disposed; assigning null does not leave the field empty
		/// but installs a fresh zero rotation through CreateRotation.
		/// </summary>
		private void SetRotation(PointDoubleXYZ value)
		{
			if (m_rotation != null && m_rotation != value)
			{
				m_rotation.Dispose();
			}
			m_rotation = value;
			if (m_rotation != null)
			{
				m_rotation.SetSubNodeOwners(this);
			}
			else
			{
				CreateRotation();
			}
		}

		/// <summary>
		/// Without an owner only the binding is stored; the axis reference is resolved later by
		/// UpdateAxesFromOwner through SetSubNodeOwners or RebuildDrawData.
		/// </summary>
		private void SetXAxisBinding(Axis3DBinding value)
		{
			m_xAxisBinding = value;

			if (m_owner == null)
			{
				return;
			}

			View3D view3D = m_owner as View3D;
			if (m_xAxisBinding == Axis3DBinding.Primary)
			{
				m_xAxis = view3D.m_XAxisPrimary3D;
			}
			else
			{
				m_xAxis = view3D.m_XAxisSecondary3D;
			}
		}

		private void SetYAxisBinding(Axis3DBinding value)
		{
			m_yAxisBinding = value;

			if (m_owner == null)
			{
				return;
			}

			View3D view3D = m_owner as View3D;
			if (m_yAxisBinding == Axis3DBinding.Primary)
			{
				m_yAxis = view3D.m_YAxisPrimary3D;
			}
			else
			{
				m_yAxis = view3D.m_YAxisSecondary3D;
			}
		}

		private void SetZAxisBinding(Axis3DBinding value)
		{
			m_zAxisBinding = value;

			if (m_owner == null)
			{
				return;
			}

			View3D view3D = m_owner as View3D;
			if (m_zAxisBinding == Axis3DBinding.Primary)
			{
				m_zAxis = view3D.m_ZAxisPrimary3D;
			}
			else
			{
				m_zAxis = view3D.m_ZAxisSecondary3D;
			}
		}

		/// <summary>
		/// Same ownership rule as SetRotation: the replaced material is disposed and null is
		/// swapped for a new default Material3D.
		/// </summary>
		private void SetMaterial(Material3D value)
		{
			if (m_material != null && m_material != value)
			{
				m_material.Dispose();
			}
			m_material = value;
			if (m_material != null)
			{
				m_material.SetSubNodeOwners(this);
			}
			else
			{
				CreateMaterial();
			}
		}

		/// <summary>
		/// Duplicates are removed in place on the collection itself, so the count taken afterwards
		/// is the cleaned count, and any built geometry is freed so the next rebuild uses the new
		/// points.
		/// </summary>
		private void SetPoints(Polygon3DPointCollection points)
		{
			RemoveDuplicates(points);
			if (points != null)
			{
				m_iActualPointCount = points.Count;
			}
			else
			{
				m_iActualPointCount = 0;
			}

			m_aPoints = points;
			FreeDrawData();
		}

		/// <summary>
		/// Drops each point whose X and Z equal those of the last point kept, so only consecutive
		/// repeats go, for example (0,0),(0,0),(1,0),(1,0),(0,0) becomes (0,0),(1,0),(0,0). A
		/// repeat of the first point at the end survives and is handled by the closing-wall check
		/// in RebuildDrawData.
		/// </summary>
		private static void RemoveDuplicates(Polygon3DPointCollection points)
		{
			if (points != null && points.Count > 0)
			{
				int len = points.Count;
				double x = points[0].X;
				double z = points[0].Z;
				List<Polygon3DPoint> chosen = new List<Polygon3DPoint>(len);
				chosen.Add(points[0]);
				for (int i = 1; i < len; i++)
				{
					if (x == points[i].X && z == points[i].Z)
					{
						continue;
					}
					x = points[i].X;
					z = points[i].Z;
					chosen.Add(points[i]);
				}

				// The collection is rewritten only when something was removed, leaving an
				// unchanged collection untouched.
				if (chosen.Count < points.Count)
				{
					// we have duplicates
					points.m_thisAsINotifyCollectionChanged.CollectionChanged -= points.ChildObjectCollection_CollectionChanged;
					// The collection's own handler is detached around Clear so that
					// ChildObjectCollection_CollectionChanged does not see the reset, only the
					// following AddRange.
					points.Clear();
					points.m_thisAsINotifyCollectionChanged.CollectionChanged += points.ChildObjectCollection_CollectionChanged;
					points.AddRange(chosen);
				}
			}
		}

		#endregion

		#region ----- Internal methods -----

		/// <summary>
		/// Disposes both draw data objects, marks the geometry dirty and drops the triangulation;
		/// nothing is rebuilt here, that waits for the next RebuildDrawData.
		/// </summary>
		internal void FreeDrawData()
		{
			DrawData.DisposeAndNull(ref m_dd);
			DrawData.DisposeAndNull(ref m_ddClockwise);
			m_bIsDrawDataDirty = true;
			m_aTriangulatedPointsW = null;
		}

		/// <summary>
		/// Rebuilds draw data
		/// </summary>
		internal void RebuildDrawData()
		{
			// Without an owning View3D and a chart with m_rd nothing can be built, and the dirty
			// flag stays as it was.
			View3D view3D = m_owner as View3D;
			if (view3D == null || view3D.m_chart == null || view3D.m_chart.m_rd == null)
			{
				return;
			}

			if (m_xAxis == null || m_yAxis == null || m_zAxis == null)
			{
				UpdateAxesFromOwner();
			}

			// Old draw data is released before the point checks, so with null or fewer than three
			// points the polygon ends with no draw data, stays dirty and is never hit.
			DrawData.DisposeAndNull(ref m_dd);
			DrawData.DisposeAndNull(ref m_ddClockwise);
			if (m_aPoints == null)
			{
				return;
			}

			if (m_aPoints.Count < 3)
			{
				return;
			}

			ConvertValuesToWorld(view3D);
			bool clockwise = CalculateTriangulation();

			// Fill properties of draw data/Init vertices
			ElvaRo.RenderingDefinitions.PointDouble3D[] vertices = new ElvaRo.RenderingDefinitions.PointDouble3D[m_aTriangulatedPointsW.Length * 2 + m_iActualPointCount * 6];
			int iIndex = 0;
			int trianglePointPairs = m_aTriangulatedPointsW.Length / 3;
			float centerY = m_centerW.m_fY;
			// Heights are taken relative to m_centerW.Y, which is the midpoint of these two
			// coordinates, so the caps sit at equal and opposite offsets from the center.
			float coordYMin = (float)(m_yAxis.ValueToCoordW(m_dYMin, view3D.m_dimensions.m_dHeight) - centerY);
			float coordYMax = (float)(m_yAxis.ValueToCoordW(m_dYMax, view3D.m_dimensions.m_dHeight) - centerY);
			// Each triangle is written twice: the top cap at YMax in order 0,2,1 and the bottom
			// cap at YMin in order 0,1,2, so the two caps have opposite winding.
			for (int i = 0; i < trianglePointPairs; i++)
			{
				vertices[iIndex].X = m_aTriangulatedPointsW[i * 3].X;
				vertices[iIndex].Y = coordYMax;
				vertices[iIndex].Z = m_aTriangulatedPointsW[i * 3].Z;
				iIndex++;

				vertices[iIndex].X = m_aTriangulatedPointsW[i * 3 + 2].X;
				vertices[iIndex].Y = coordYMax;
				vertices[iIndex].Z = m_aTriangulatedPointsW[i * 3 + 2].Z;
				iIndex++;

				vertices[iIndex].X = m_aTriangulatedPointsW[i * 3 + 1].X;
				vertices[iIndex].Y = coordYMax;
				vertices[iIndex].Z = m_aTriangulatedPointsW[i * 3 + 1].Z;
				iIndex++;

				vertices[iIndex].X = m_aTriangulatedPointsW[i * 3].X;
				vertices[iIndex].Y = coordYMin;
				vertices[iIndex].Z = m_aTriangulatedPointsW[i * 3].Z;
				iIndex++;

				vertices[iIndex].X = m_aTriangulatedPointsW[i * 3 + 1].X;
				vertices[iIndex].Y = coordYMin;
				vertices[iIndex].Z = m_aTriangulatedPointsW[i * 3 + 1].Z;
				iIndex++;

				vertices[iIndex].X = m_aTriangulatedPointsW[i * 3 + 2].X;
				vertices[iIndex].Y = coordYMin;
				vertices[iIndex].Z = m_aTriangulatedPointsW[i * 3 + 2].Z;
				iIndex++;
			}

			// Each edge from point i to point i+1 becomes a wall quad of two triangles. When the
			// triangulator reported a clockwise outline, the middle vertices of each triangle swap
			// so the walls wind consistently with the outline's orientation.
			for (int i = 0; i < m_iActualPointCount - 1; i++)
			{
				vertices[iIndex].X = m_aPointsConvertedW[i].X;
				vertices[iIndex].Y = coordYMin;
				vertices[iIndex].Z = m_aPointsConvertedW[i].Z;
				iIndex++;

				if (clockwise)
				{
					vertices[iIndex].X = m_aPointsConvertedW[i].X;
					vertices[iIndex].Y = coordYMax;
					vertices[iIndex].Z = m_aPointsConvertedW[i].Z;
					iIndex++;

					vertices[iIndex].X = m_aPointsConvertedW[i + 1].X;
					vertices[iIndex].Y = coordYMin;
					vertices[iIndex].Z = m_aPointsConvertedW[i + 1].Z;
					iIndex++;
				}
				else
				{
					vertices[iIndex].X = m_aPointsConvertedW[i + 1].X;
					vertices[iIndex].Y = coordYMin;
					vertices[iIndex].Z = m_aPointsConvertedW[i + 1].Z;
					iIndex++;

					vertices[iIndex].X = m_aPointsConvertedW[i].X;
					vertices[iIndex].Y = coordYMax;
					vertices[iIndex].Z = m_aPointsConvertedW[i].Z;
					iIndex++;
				}

				vertices[iIndex].X = m_aPointsConvertedW[i].X;
				vertices[iIndex].Y = coordYMax;
				vertices[iIndex].Z = m_aPointsConvertedW[i].Z;
				iIndex++;

				if (clockwise)
				{
					vertices[iIndex].X = m_aPointsConvertedW[i + 1].X;
					vertices[iIndex].Y = coordYMax;
					vertices[iIndex].Z = m_aPointsConvertedW[i + 1].Z;
					iIndex++;

					vertices[iIndex].X = m_aPointsConvertedW[i + 1].X;
					vertices[iIndex].Y = coordYMin;
					vertices[iIndex].Z = m_aPointsConvertedW[i + 1].Z;
					iIndex++;
				}
				else
				{
					vertices[iIndex].X = m_aPointsConvertedW[i + 1].X;
					vertices[iIndex].Y = coordYMin;
					vertices[iIndex].Z = m_aPointsConvertedW[i + 1].Z;
					iIndex++;

					vertices[iIndex].X = m_aPointsConvertedW[i + 1].X;
					vertices[iIndex].Y = coordYMax;
					vertices[iIndex].Z = m_aPointsConvertedW[i + 1].Z;
					iIndex++;
				}
			}

			// close the gap with a single sheet (last point to first point)
			if (m_aPoints[0].X != m_aPoints[m_iActualPointCount - 1].X || m_aPoints[0].Z != m_aPoints[m_iActualPointCount - 1].Z)
			{
				int j = m_iActualPointCount - 1;
				vertices[iIndex].X = m_aPointsConvertedW[j].X;
				vertices[iIndex].Y = coordYMin;
				vertices[iIndex].Z = m_aPointsConvertedW[j].Z;
				iIndex++;

				if (clockwise)
				{
					vertices[iIndex].X = m_aPointsConvertedW[j].X;
					vertices[iIndex].Y = coordYMax;
					vertices[iIndex].Z = m_aPointsConvertedW[j].Z;
					iIndex++;

					vertices[iIndex].X = m_aPointsConvertedW[0].X;
					vertices[iIndex].Y = coordYMin;
					vertices[iIndex].Z = m_aPointsConvertedW[0].Z;
					iIndex++;
				}
				else
				{
					vertices[iIndex].X = m_aPointsConvertedW[0].X;
					vertices[iIndex].Y = coordYMin;
					vertices[iIndex].Z = m_aPointsConvertedW[0].Z;
					iIndex++;

					vertices[iIndex].X = m_aPointsConvertedW[j].X;
					vertices[iIndex].Y = coordYMax;
					vertices[iIndex].Z = m_aPointsConvertedW[j].Z;
					iIndex++;
				}

				vertices[iIndex].X = m_aPointsConvertedW[j].X;
				vertices[iIndex].Y = coordYMax;
				vertices[iIndex].Z = m_aPointsConvertedW[j].Z;
				iIndex++;

				if (clockwise)
				{
					vertices[iIndex].X = m_aPointsConvertedW[0].X;
					vertices[iIndex].Y = coordYMax;
					vertices[iIndex].Z = m_aPointsConvertedW[0].Z;
					iIndex++;

					vertices[iIndex].X = m_aPointsConvertedW[0].X;
					vertices[iIndex].Y = coordYMin;
					vertices[iIndex].Z = m_aPointsConvertedW[0].Z;
					iIndex++;
				}
				else
				{
					vertices[iIndex].X = m_aPointsConvertedW[0].X;
					vertices[iIndex].Y = coordYMin;
					vertices[iIndex].Z = m_aPointsConvertedW[0].Z;
					iIndex++;

					vertices[iIndex].X = m_aPointsConvertedW[0].X;
					vertices[iIndex].Y = coordYMax;
					vertices[iIndex].Z = m_aPointsConvertedW[0].Z;
					iIndex++;
				}
			}

			// Shrinks the array when the closing wall was skipped or the triangulation returned
			// fewer points than the estimate assumed.
			if (iIndex != vertices.Length)
			{
				Array.Resize(ref vertices, iIndex);
			}

			// The owning view is cached on first use; its camera location is stored in m_vCamera
			// each rebuild.
			if (m_view3D == null)
			{
				m_view3D = m_owner as View3D;
			}
			if (m_view3D != null)
			{
				if (m_view3D.m_camera != null)
				{
					m_vCamera = m_view3D.m_camera.m_vLocation;
				}
			}

			// The diffuse color is also passed separately as an ARGB integer next to the full
			// engine material built from the Material3D colors and specular power.
			int iColor = m_material.m_material.m_diffuseColor.ToArgb();
			RenderingEngineBase.Material mMaterial = new RenderingEngineBase.Material();
			mMaterial.m_ambientColor = m_material.m_material.m_ambientColor;
			mMaterial.m_diffuseColor = m_material.m_material.m_diffuseColor;
			mMaterial.m_emissiveColor = m_material.m_material.m_emissiveColor;
			mMaterial.m_specularColor = m_material.m_material.m_specularColor;
			mMaterial.m_fSpecularPower = (float)m_material.SpecularPower;

			m_dd = m_chart.m_rd.MakePolygon3DDrawData(vertices, iColor, mMaterial, out m_ddClockwise);
			// Triangle ordering is requested only for the OrderingTriangles transparency mode.
			m_bRequireOrderingOfTriangles = m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;

			m_bIsDrawDataDirty = false;
		}

		/// <summary>
		/// This fills m_aPointsConvertedW relative to the bounding-box center in X and Z and
		/// replaces m_centerW. With no points it only clears m_aPointsConvertedW.
		/// </summary>
		private void ConvertValuesToWorld(View3DBase view3D)
		{
			// With no points only m_aPointsConvertedW is cleared; m_centerW keeps its previous
			// value.
			int iCoordCount = m_aPoints != null ? m_aPoints.Count : 0;
			if (iCoordCount < 1)
			{
				m_aPointsConvertedW = null;
			}
			if (view3D == null || iCoordCount < 1)
			{
				return;
			}

			// Only X and Z are filled; Y stays zero because the height is applied separately from
			// YMin and YMax.
			PointDouble3D[] aCoordinates = new PointDouble3D[iCoordCount];
			for (int i = 0; i < iCoordCount; i++)
			{
				aCoordinates[i].X = m_aPoints[i].X;
				aCoordinates[i].Z = m_aPoints[i].Z;
			}

			var relativeCoord3W = view3D.Point3DToCoordW(aCoordinates, m_xAxis, m_yAxis, m_zAxis, iCoordCount);

			// center
			float minXW = float.MaxValue;
			float minZW = float.MaxValue;
			float maxXW = float.MinValue;
			float maxZW = float.MinValue;
			for (int i = 0; i < iCoordCount; i++)
			{
				if (relativeCoord3W[i].X < minXW)
				{
					minXW = relativeCoord3W[i].X;
				}
				if (relativeCoord3W[i].X > maxXW)
				{
					maxXW = relativeCoord3W[i].X;
				}
				if (relativeCoord3W[i].Z < minZW)
				{
					minZW = relativeCoord3W[i].Z;
				}
				if (relativeCoord3W[i].Z > maxZW)
				{
					maxZW = relativeCoord3W[i].Z;
				}
			}

			// Bounding-box midpoint, not the average of the points: world X from -2 to 4 gives
			// center 1, and the points become -3 to 3 around it.
			float centerXW = (minXW + maxXW) / 2;
			float centerZW = (minZW + maxZW) / 2;

			m_aPointsConvertedW = new Polygon3DPoint[iCoordCount];
			for (int i = 0; i < iCoordCount; i++)
			{
				m_aPointsConvertedW[i] = new Polygon3DPoint();
				m_aPointsConvertedW[i].X = relativeCoord3W[i].X - centerXW;
				m_aPointsConvertedW[i].Z = relativeCoord3W[i].Z - centerZW;
			}

			float coordYCenter = (float)m_yAxis.ValueToCoordW((m_dYMin + m_dYMax) / 2, view3D.m_dimensions.m_dHeight);
			// The Y center is the midpoint of the world coordinates of YMin and YMax, and it is
			// this value that is stored in m_centerW.
			coordYCenter = (float)(m_yAxis.ValueToCoordW(m_dYMin, view3D.m_dimensions.m_dHeight) + m_yAxis.ValueToCoordW(m_dYMax, view3D.m_dimensions.m_dHeight)) / 2;

			if (m_centerW != null)
			{
				m_centerW.Dispose();
			}

			// The previous center object is disposed above, since a new one owned by this polygon
			// replaces it.
			m_centerW = new PointFloatXYZ(this, centerXW, coordYCenter, centerZW);
		}

		/// <summary>
		/// Appends two absolute world positions per outline point, first at YMax and then at YMin,
		/// by adding the center back to the relative coordinates. Nothing is added when there is no
		/// View3D owner or there are no points.
		/// </summary>
		internal void GetPoints<T>(ref T coords)
			where T : IList<Vector3>
		{
			View3D view3D = m_owner as View3D;
			if (view3D != null)
			{
				ConvertValuesToWorld(view3D);
				if (m_aPointsConvertedW != null)
				{
					float centerYW = m_centerW.m_fY;
					float coordYMin = (float)m_yAxis.ValueToCoordW(m_dYMin, view3D.m_dimensions.m_dHeight);
					float coordYMax = (float)m_yAxis.ValueToCoordW(m_dYMax, view3D.m_dimensions.m_dHeight);
					for (int i = 0; i < m_aPointsConvertedW.Length; i++)
					{
						coords.Add(new Vector3((float)(m_aPointsConvertedW[i].X + m_centerW.X), coordYMax, (float)(m_aPointsConvertedW[i].Z + m_centerW.Z)));
						coords.Add(new Vector3((float)(m_aPointsConvertedW[i].X + m_centerW.X), coordYMin, (float)(m_aPointsConvertedW[i].Z + m_centerW.Z)));
					}
				}
			}
		}

		internal void CalculateWorldTransformMatrix(View3D view3D)
		{
			if (m_centerW != null)
			{
				// Rotation components are in degrees and converted to radians; Rotation.Y drives
				// yaw, X pitch and Z roll, so Y = 90 gives a yaw of π/2.
				var rotationMatrix = SharpDX.Matrix.RotationYawPitchRoll((float)(Math.PI * m_rotation.m_dY / 180), (float)(Math.PI * m_rotation.m_dX / 180), (float)(Math.PI * m_rotation.m_dZ / 180));
				var scalingMatrix = SharpDX.Matrix.Scaling(1f, 1f, 1f);
				
				// Vertices are stored relative to m_centerW, so rotating before translating turns
				// the polygon about its own center before it is moved back into place.
				m_worldTransformMatrice = scalingMatrix * rotationMatrix * SharpDX.Matrix.Translation(m_centerW.m_fX, m_centerW.m_fY, m_centerW.m_fZ);
			}

			// Called even when there is no center, so the renderer's picking data always follows
			// the current matrix.
			UpdateMousePoints();
		}

		/// <summary>
		/// Calculates triangulation, starting point is m_aPointsConvertedW and ending - m_aTriangulatedPointsW
		/// </summary>
		private bool CalculateTriangulation()
		{
			// The X/Z outline is treated as a 2D polygon, with world Z carried in the 2D Y member,
			// and mapped back to Z after triangulation.
			SeriesXY.PointDouble2D[] aPoints = new SeriesXY.PointDouble2D[m_iActualPointCount];
			for (int i = 0; i < m_iActualPointCount; i++)
			{
				aPoints[i] = new SeriesXY.PointDouble2D();
				aPoints[i].m_X = m_aPointsConvertedW[i].X;
				aPoints[i].m_Y = m_aPointsConvertedW[i].Z;
			}

			m_listTriangulatedPointsW.Clear();
			bool clockwise = false;
			var maps = new MapConverter(true);
			// The clockwise flag from the triangulator is returned and decides the wall winding in
			// RebuildDrawData.
			maps.TriangulatePolygon(aPoints, m_listTriangulatedPointsW, out clockwise);

			int triangulatedPointCount = m_listTriangulatedPointsW.Count;
			m_aTriangulatedPointsW = new Polygon3DPoint[triangulatedPointCount];
			for (int i = 0; i < triangulatedPointCount; i++)
			{
				m_aTriangulatedPointsW[i] = new Polygon3DPoint();
				m_aTriangulatedPointsW[i].X = m_listTriangulatedPointsW[i].X;
				m_aTriangulatedPointsW[i].Z = m_listTriangulatedPointsW[i].Y;
			}

			m_listTriangulatedPointsW.Clear();

			return clockwise;
		}

		/// <summary>
		/// Resolves all three axis references from the owning view according to the stored
		/// bindings; without an owner the references are left unchanged.
		/// </summary>
		private void UpdateAxesFromOwner()
		{
			if (m_owner == null)
			{
				return;
			}

			View3D view3D = m_owner as View3D;
			if (m_xAxisBinding == Axis3DBinding.Primary)
			{
				m_xAxis = view3D.m_XAxisPrimary3D;
			}
			else
			{
				m_xAxis = view3D.m_XAxisSecondary3D;
			}
			if (m_yAxisBinding == Axis3DBinding.Primary)
			{
				m_yAxis = view3D.m_YAxisPrimary3D;
			}
			else
			{
				m_yAxis = view3D.m_YAxisSecondary3D;
			}
			if (m_zAxisBinding == Axis3DBinding.Primary)
			{
				m_zAxis = view3D.m_ZAxisPrimary3D;
			}
			else
			{
				m_zAxis = view3D.m_ZAxisSecondary3D;
			}
		}

		/// <summary>
		/// Needs draw data from RebuildDrawData; the normal arrays are passed by ref so the
		/// renderer can size and fill them for later hit tests.
		/// </summary>
		internal void UpdateMousePoints()
		{
			if (m_dd == null || m_chart == null || m_chart.m_rd == null)
			{
				return;
			}

			m_chart.m_rd.UpdatePolygon3DMousePoints(m_dd, ref m_worldTransformMatrice, ref m_aV3NormalTextured, ref m_aV3NormalNonTextured);
		}

		#endregion

		#region ----- Internal event handling -----

		/// <summary>
		/// Any property change relayed from the material invalidates the built geometry because its
		/// colors are baked into the draw data; the event is then passed on with this polygon as
		/// relayer.
		/// </summary>
		internal override void ChildPropertyChanged(object relayer, object source, uint flags, string param)
		{
			if (relayer is Material3D)
			{
				FreeDrawData();
			}
			base.ChildPropertyChanged(this, source, flags, param);
		}

		/// <summary>
		/// Owner changes can switch the View3D, so the axis references are re-resolved every time,
		/// and the geometry is marked dirty when the base class or the rotation reports a relayout.
		/// </summary>
		internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
		{
			bool bRelayout = base.SetSubNodeOwners(ownerNode);
			if (m_rotation != null)
			{
				bRelayout |= m_rotation.SetSubNodeOwners(this);
			}
			if (bRelayout)
			{
				m_bIsDrawDataDirty = true;
			}
			UpdateAxesFromOwner();
			return bRelayout;
		}

		/// <summary>
		/// Returns false without user interaction or an active 3D view. Otherwise it builds a pick
		/// ray from the camera through the pixel, converting DIPs first when asked, and delegates
		/// to the ray-based overload.
		/// </summary>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			if (this.m_chart == null ||
				this.m_bUserInteraction == false ||
				this.m_chart.m_activeView3D == null)
			{
				return false;
			}

			if (useDIP)
			{
				ConvertDIPsToPixels(ref x, ref y);
			}
			var ray = this.m_chart.m_activeView3D.ConvertScreenCoordToRayFromCameraLocation(new SharpDX.Vector2(x, y));
			float dist = 0;
			Vector3 pos;
			return IsPositionOver(x, y, ray, out dist, out pos);
		}

		/// <summary>
		/// Checks if a mouse position hits the model.
		/// </summary>
		/// <param name="x">The horizontal position of mouse in pixels relative to control left.</param>
		/// <param name="y">The vertical position of mouse in pixels relative to control top.</param>
		/// <param name="pickRay">The pick ray from camera.</param>
		/// <param name="distance">[OUT] The distance from camera eye to hit point or float.MaxValue if no hit.</param>
		/// <param name="intersectionPoint">[OUT] The point of intersection with the model.</param>
		/// <returns>true if hit</returns>
		internal bool IsPositionOver(
			int x, int y,
			SharpDX.Ray pickRay,
			out float distance,
			out SharpDX.Vector3 intersectionPoint)
		{
			// Outputs are set before any check so a miss always reports float.MaxValue and a NaN
			// point.
			distance = float.MaxValue;
			intersectionPoint = new SharpDX.Vector3(float.NaN, float.NaN, float.NaN);
			if (m_dd == null)
			{
				return false;
			}
			// Hit testing runs when either user interaction or cursor tracking is enabled; only
			// both being off returns false.
			if (m_bUserInteraction == false && m_bEnableCursorTracking == false)
			{
				return false;
			}
			if (!m_chart.IsValidRef(false) || m_chart.m_rd == null)
			{
				return false;
			}

			return m_chart.m_rd.IsPositionOverDrawData(
				m_dd, x, y,
				pickRay, m_aV3NormalTextured, m_aV3NormalNonTextured,
				out distance, out intersectionPoint, false);
		}

		#endregion
	
		#region IDataCursor<PointDouble3D> Members

		// IDataCursor takes the public PointFloat; the search (GetNearestDataPointRD) works in the engine's.
		PointDouble3D IDataCursor<PointDouble3D>.GetNearestDataPoint(ElvaRo.WPF.BindableCharting.PointFloat pos, global::ElvaRo.WPF.BindableCharting.DataCursor.DataCursor cursor, out ElvaRo.WPF.BindableCharting.PointFloat screenCoordinates, out float distance)
		{
		    // Converts the public point types to the rendering engine's types and back around the
		    // search.
		    PointDouble3D value = GetNearestDataPointRD(pos.ToRenderingType(), cursor, out ElvaRo.RenderingDefinitions.PointFloat coord, out distance);
		    screenCoordinates = coord.ToChartType();
		    return value;
		}

		/// <summary>
		/// The position is first hit-tested against the polygon; on a hit the cursor sits at the
		/// mouse position itself. The reported distance is the squared distance along the pick ray,
		/// and the intersection point is converted to axis values.
		/// </summary>
		private PointDouble3D GetNearestDataPointRD(ElvaRo.RenderingDefinitions.PointFloat refPos, DataCursor.DataCursor cursor, out ElvaRo.RenderingDefinitions.PointFloat screenCoordinates, out float closestDistance)
		{
			screenCoordinates = ElvaRo.RenderingDefinitions.PointFloat.NaN;
			closestDistance = float.MaxValue;

			// Returns the NaN point with no points, when hidden or when cursor tracking is off.
			if (m_iActualPointCount < 1 || m_bVisible == false || m_bEnableCursorTracking == false)
			{
				return PointDouble3D.NaN;
			}

			View3D view = this.m_owner as View3D;
			Ray pickRay = m_chart.m_activeView3D.ConvertScreenCoordToRayFromCameraLocation(refPos.ToVector2());

			float dist = 0;
			Vector3 pos;
			if (IsPositionOver((int)refPos.X, (int)refPos.Y, pickRay, out dist, out pos))
			{
				screenCoordinates = refPos;
				closestDistance = dist * dist;
				return view.Convert3DWorldCoordToAxisValue(this.m_xAxis as Axes.AxisX3D, this.m_yAxis as Axes.AxisY3D, this.m_zAxis as Axes.AxisZ3D, pos);
			}

			return new PointDouble3D(double.NaN, double.NaN, double.NaN);
		}

		#endregion

		#region ----- User interactive objects -----

		/// <summary>
		/// Records the mouse position from the chart. On ButtonDown the last position equals the
		/// current one, so the first movement delta is zero; on other events it is the previous
		/// position. The return value and m_bRefreshDraw are true only when HandleOver or
		/// HandleNotOver changed the interaction state.
		/// </summary>
		internal virtual bool InteractiveObjectStateChanged(WPF.BindableCharting.UserInteractiveDeviceEventArgs eventArgs, WPF.BindableCharting.UserInteractiveDeviceEventType eventType, SharpDX.Ray pickRay, PositionOverStatus overStatus)
		{
			// With user interaction off the state is forced to Idle and no change is reported,
			// even if the state was not Idle before.
			if (!m_bUserInteraction)
			{
				m_interactionState = UserInteractiveObject.InteractionState.Idle;
				return false;
			}
			if (m_owner == null || m_chart == null || m_chart.m_rd == null)
			{
				return false;
			}

			m_userInteractiveDeviceEventArguments = eventArgs;
			m_userInteractiveDeviceEventType = eventType;
			int iMouseX = (int)m_chart.m_d2UserInteractiveDeviceEventCoord.X;
			int iMouseY = (int)m_chart.m_d2UserInteractiveDeviceEventCoord.Y;
			m_bRefreshDraw = false;
			if (eventType == UserInteractiveDeviceEventType.ButtonDown)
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

			if (overStatus == PositionOverStatus.Over)
			{
				m_bMouseOver = true;
			}
			if (overStatus == PositionOverStatus.NotOver)
			{
				m_bMouseOver = false;
			}
			// When the caller does not already know whether the mouse is over the polygon, a ray
			// hit test decides.
			if (overStatus == PositionOverStatus.Unknown)
			{
				float dist = 0;
				Vector3 pos;
				m_bMouseOver = IsPositionOver(m_iMouseX, m_iMouseY, pickRay, out dist, out pos);
			}
			if (m_bMouseOver)
			{
				HandleOver();
			}
			else
			{
				HandleNotOver();
			}

			m_bRefreshDraw |= (m_enumPrevState != m_interactionState);
			return (m_enumPrevState != m_interactionState);
		}

		#endregion

		#region ----- Debugging -----

		public override string ToString()
		{
			return "";
		}
		#endregion

		#region ----- Dependency property value changed handlers -----

		/// <summary>
		/// Each change handler compares against its mirror field and returns early on equality;
		/// this is what lets constructors and setters write the field first and then call
		/// SetCurrentValue without side effects.
		/// </summary>
		internal static void RotationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Polygon3D polygon = (Polygon3D)d;
			PointDoubleXYZ newValue = (PointDoubleXYZ)e.NewValue;
			if (polygon.m_rotation == newValue)
			{
				return;
			}
			polygon.SetRotation(newValue);
			polygon.InvalidateChart(0, null);
		}

		internal static void XAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Polygon3D polygon = (Polygon3D)d;
			Axis3DBinding newValue = (Axis3DBinding)e.NewValue;
			if (polygon.m_xAxisBinding == newValue)
			{
				return;
			}
			polygon.SetXAxisBinding(newValue);
			polygon.InvalidateChart(96 | 32, null);
		}

		internal static void YAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Polygon3D polygon = (Polygon3D)d;
			Axis3DBinding newValue = (Axis3DBinding)e.NewValue;
			if (polygon.m_yAxisBinding == newValue)
			{
				return;
			}
			polygon.SetYAxisBinding(newValue);
			// The Y binding passes one more flag to InvalidateChart than the X and Z bindings do.
			polygon.InvalidateChart(4096 | 64 | 32, null);
		}

		internal static void ZAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Polygon3D polygon = (Polygon3D)d;
			Axis3DBinding newValue = (Axis3DBinding)e.NewValue;
			if (polygon.m_zAxisBinding == newValue)
			{
				return;
			}
			polygon.SetZAxisBinding(newValue);
			polygon.InvalidateChart(96 | 32, null);
		}

		internal static void MaterialChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Polygon3D polygon = (Polygon3D)d;
			Material3D newValue = (Material3D)e.NewValue;
			if (polygon.m_material == newValue)
			{
				return;
			}
			polygon.SetMaterial(newValue);
			polygon.FreeDrawData();
			polygon.InvalidateChart(0, null);
		}

		/// <summary>
		/// Reassigning the same collection only invalidates when its count is unchanged and its
		/// ignore flag is clear. A different collection moves ownership: the old one loses its
		/// owner reference and subscription, and the new one gains both before the points are
		/// stored.
		/// </summary>
		internal static void PointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Polygon3D point = d as Polygon3D;
			Polygon3DPointCollection oldValue = e.OldValue as Polygon3DPointCollection;
			Polygon3DPointCollection newValue = e.NewValue as Polygon3DPointCollection;
			if (oldValue == newValue)
			{
				if (newValue.m_iPreviousCount == newValue.Count && !newValue.m_bIgnoreChangedCallback)
				{
					point.InvalidateChart(32, null);
				}
				return;
			}
			
			// Remove old collection events
			if (oldValue != null)
			{
				oldValue.m_ownerWeakReference.Target = null;
				oldValue.UnsubscribeFromCollectionChanged();
			}

			// Subscribe to collection update events
			if (newValue != null)
			{
				newValue.m_ownerWeakReference.Target = point;
				newValue.SubscribeToCollectionChanged();
			}

			point.SetPoints(newValue);
			point.InvalidateChart(32, null);
		}

		/// <summary>
		/// YMin and YMax are baked into cap and wall heights, so a change frees the draw data as
		/// well as invalidating the chart.
		/// </summary>
		internal static void YMinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Polygon3D polygon = (Polygon3D)d;
			double newValue = (double)e.NewValue;
			if (polygon.m_dYMin == newValue)
			{
				return;
			}
			polygon.m_dYMin = newValue;
			polygon.FreeDrawData();
			polygon.InvalidateChart(0, null);
		}

		internal static void YMaxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Polygon3D polygon = (Polygon3D)d;
			double newValue = (double)e.NewValue;
			if (polygon.m_dYMax == newValue)
			{
				return;
			}
			polygon.m_dYMax = newValue;
			polygon.FreeDrawData();
			polygon.InvalidateChart(0, null);
		}

		/// <summary>
		/// Visibility only invalidates; the built geometry is kept, while a hidden polygon gives no
		/// data cursor point.
		/// </summary>
		internal static void VisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Polygon3D polygon = (Polygon3D)d;
			bool newValue = (bool)e.NewValue;
			if (polygon.m_bVisible == newValue)
			{
				return;
			}
			polygon.m_bVisible = newValue;
			polygon.InvalidateChart(0, null);
		}

		#endregion

		#region ----- Freezable -----

		/// <summary>
		/// Freezable cloning creates an ownerless polygon through the parameterless constructor, so
		/// axis references are resolved only once an owner is set.
		/// </summary>
		protected override System.Windows.Freezable CreateInstanceCore()
		{
			return new Polygon3D();
		}

		#endregion

		private struct Vector3Sort
		{
			public SharpDX.Vector3 location;
			public SharpDX.Vector3 normal;
			public int index;
		}
	}
}
