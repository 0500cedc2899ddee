using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using SharpDX;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
	/// <summary>
	/// Rectangle in 3D.
	/// </summary>
	[Serializable]
	[Description("Rectangle in 3D.")]
	public class Rectangle3D : TransparencyRenderItem
	{
		#region Constructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		public Rectangle3D()
		{
			// These match the Primary defaults of the binding properties.
			m_xAxisBinding = Axis3DBinding.Primary;
			m_yAxisBinding = Axis3DBinding.Primary;
			m_zAxisBinding = Axis3DBinding.Primary;

			Construct();
		}
		/// <summary>
		/// Constructor with strict owner for this new object.
		/// </summary>
		/// <param name="owner"> Object must be attached to some strict owner in LightningChart - or Owner property must be null. </param>
		public Rectangle3D(View3D owner) : base(owner)
		{
			m_xAxisBinding = Axis3DBinding.Primary;
			m_yAxisBinding = Axis3DBinding.Primary;
			m_zAxisBinding = Axis3DBinding.Primary;

			Construct();
		}
		/// <summary>
		/// Constructor with strict owner for this new object with a specified bindings.
		/// </summary>
		/// <param name="owner"> Object must be attached to some strict owner in LightningChart - or Owner property must be null. </param>
		/// <param name="xAxis"> X axis binding. </param>
		/// <param name="yAxis"> Y axis binding. </param>
		/// <param name="zAxis"> Z axis binding. </param>
		public Rectangle3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis) :
			base(owner)
		{
			m_xAxisBinding = xAxis;
			m_yAxisBinding = yAxis;
			m_zAxisBinding = zAxis;
			// The fields already hold these values, so the change callbacks return early. The
			// properties only mirror the fields, and no change is raised during construction.
			SetCurrentValue(Rectangle3D.XAxisBindingProperty, m_xAxisBinding);
			SetCurrentValue(Rectangle3D.YAxisBindingProperty, m_yAxisBinding);
			SetCurrentValue(Rectangle3D.ZAxisBindingProperty, m_zAxisBinding);

			Construct();
		}

		/// <summary>
		/// Construction.
		/// </summary>
		protected virtual void Construct()
		{
			// Each child is created with this object as its owner and pushed into its property.
			InitializeCenter();
			InitializeRotation();
			InitializeFill();
			InitializeSize();

		}
		#endregion

		#region Dispose

		/// <summary>
		/// Free all resources this object uses.
		/// </summary>
		/// <param name="disposing"> Whether disposing or not. </param>
		protected override void Dispose(bool disposing)
		{
			// Children are disposed only on an explicit dispose. References are cleared in both
			// cases, and base runs last.
			if (disposing)
			{
				// dispose children
				if (m_rotation != null) m_rotation.Dispose();
				if (m_center != null) m_center.Dispose();
				if (m_size != null) m_size.Dispose();
				if (m_rectangleFill != null) m_rectangleFill.Dispose();
			}
			// nullify pointers
			m_rotation = null;
			m_center = null;
			m_size = null;

			base.Dispose(disposing);
		}
		#endregion

		#region Variables

		/// <summary>
		/// The point caches are filled by UpdatePositions and read by GetRayHit. They are rebuilt
		/// after deserialization.
		/// </summary>
		[NonSerialized]
		private Vector3[] m_pointsCache1R = new Vector3[0];
		[NonSerialized]
		private Vector3[] m_pointsCache2R = new Vector3[0];
		[NonSerialized]
		internal Matrix m_rectangleOrientation = Matrix.Identity;

		/// <summary>
		/// This flag is set by a size change, an owner change, FreeDrawData and deserialization.
		/// Only GenerateDrawData clears it.
		/// </summary>
		[NonSerialized]
		internal bool m_rectangleFillNeesUpdate = true;

		[NonSerialized]
		internal Axis3DBase m_XAxisBinding3D;

		[NonSerialized]
		internal Axis3DBase m_YAxisBinding3D;

		[NonSerialized]
		internal Axis3DBase m_ZAxisBinding3D;

		/// <summary>
		/// These serialized fields mirror the dependency properties.
		/// </summary>
		internal PointDoubleXYZ m_center;
		internal PointDoubleXYZ m_rotation;
		internal RectangleFill m_rectangleFill;
		internal SizeDoubleXY m_size;

		internal Axis3DBinding m_xAxisBinding;
		internal Axis3DBinding m_yAxisBinding;
		internal Axis3DBinding m_zAxisBinding;

		/// <summary>
		/// These are device buffers. They are released before every regeneration and in
		/// FreeDrawData.
		/// </summary>
		[NonSerialized]
		internal ElvaRo.RenderingEngine.DrawData m_drawData;

		#endregion

		#region Properties

		/// <summary>
		/// Center of rectangle.
		/// </summary>
		[Description("Center of rectangle.")]
		public PointDoubleXYZ Center
		{
			get
			{
				return (PointDoubleXYZ)GetValue(Rectangle3D.CenterProperty);
			}
			set
			{
				SetValue(Rectangle3D.CenterProperty, value);
			}
		}

		/// <summary>
		/// Rotation of rectangle.
		/// </summary>
		[Description("Rotation of rectangle.")]
		public PointDoubleXYZ Rotation
		{
			get
			{
				return (PointDoubleXYZ)GetValue(Rectangle3D.RotationProperty);
			}
			set
			{
				SetValue(Rectangle3D.RotationProperty, value);
			}
		}

		/// <summary>
		/// Rectangle fill.
		/// </summary>
		[Description("Rectangle fill.")]
		public RectangleFill Fill
		{
			get
			{
				return (RectangleFill)GetValue(Rectangle3D.FillProperty);
			}
			set
			{
				SetValue(Rectangle3D.FillProperty, value);
			}
		}

		/// <summary>
		/// Rectangle size.
		/// </summary>
		[Description("Rectangle size.")]
		public SizeDoubleXY Size
		{
			get
			{
				return (SizeDoubleXY)GetValue(Rectangle3D.SizeProperty);
			}
			set
			{
				SetValue(Rectangle3D.SizeProperty, value);
			}
		}
		/// <summary>
		/// X axis binding.
		/// </summary>
		[Description("X axis binding.")]
		public Axis3DBinding XAxisBinding
		{
			get
			{
				return (Axis3DBinding)this.GetValue(XAxisBindingProperty);
			}
			set
			{
				this.SetValue(XAxisBindingProperty, value);
			}
		}

		/// <summary>
		/// Y axis binding.
		/// </summary>
		[Description("Y axis binding.")]
		public Axis3DBinding YAxisBinding
		{
			get
			{
				return (Axis3DBinding)this.GetValue(YAxisBindingProperty);
			}
			set
			{
				this.SetValue(YAxisBindingProperty, value);
			}
		}
		/// <summary>
		/// Z axis binding.
		/// </summary>
		[Description("Z axis binding.")]
		public Axis3DBinding ZAxisBinding
		{
			get
			{
				return (Axis3DBinding)this.GetValue(ZAxisBindingProperty);
			}
			set
			{
				this.SetValue(ZAxisBindingProperty, value);
			}
		}

		/// <summary>
		/// Visible.
		/// </summary>
		[Description("Visible.")]
		public bool Visible
		{
			get
			{
				return (bool)GetValue(Rectangle3D.VisibleProperty);
			}
			set
			{
				SetValue(Rectangle3D.VisibleProperty, value);

			}
		}

		#region DependencyProperties

		/// <summary>
		/// Object-typed defaults are null. Each instance gets its own center, rotation, fill and
		/// size from Construct, so no default object is shared between instances.
		/// </summary>
		public static readonly DependencyProperty CenterProperty = DependencyProperty.Register("Center", typeof(PointDoubleXYZ), typeof(Rectangle3D), new PropertyMetadata(null, new PropertyChangedCallback(OnCenterChanged)));
		public static readonly DependencyProperty RotationProperty = DependencyProperty.Register("Rotation", typeof(PointDoubleXYZ), typeof(Rectangle3D), new PropertyMetadata(null, new PropertyChangedCallback(OnRotationChanged)));
		public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(RectangleFill), typeof(Rectangle3D), new PropertyMetadata(null, new PropertyChangedCallback(OnFillChanged)));
		public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size", typeof(SizeDoubleXY), typeof(Rectangle3D), new PropertyMetadata(null, new PropertyChangedCallback(OnSizeChanged)));

		public static readonly DependencyProperty XAxisBindingProperty = DependencyProperty.Register("XAxisBinding", typeof(Axis3DBinding), typeof(Rectangle3D), new PropertyMetadata(Axis3DBinding.Primary, new PropertyChangedCallback(OnXAxisBindingChanged)));
		public static readonly DependencyProperty YAxisBindingProperty = DependencyProperty.Register("YAxisBinding", typeof(Axis3DBinding), typeof(Rectangle3D), new PropertyMetadata(Axis3DBinding.Primary, new PropertyChangedCallback(OnYAxisBindingChanged)));
		public static readonly DependencyProperty ZAxisBindingProperty = DependencyProperty.Register("ZAxisBinding", typeof(Axis3DBinding), typeof(Rectangle3D), new PropertyMetadata(Axis3DBinding.Primary, new PropertyChangedCallback(OnZAxisBindingChanged)));
		public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(bool), typeof(Rectangle3D), new PropertyMetadata(true, new PropertyChangedCallback(OnVisibleChanged)));

		#endregion

		#endregion

		#region Private methods

		/// <summary>
		/// Constructs m_center.
		/// </summary>
		void InitializeCenter()
		{
			m_center = new PointDoubleXYZ(this, 0, 0, 0);
			// SetCurrentValue gives the property this instance without replacing the property's
			// value source.
			SetCurrentValue(CenterProperty, m_center);
		}

		/// <summary>
		/// Constructs m_rotation.
		/// </summary>
		void InitializeRotation()
		{
			m_rotation = new PointDoubleXYZ(this, 0, 0, 0);
			SetCurrentValue(RotationProperty, m_rotation);
		}

		/// <summary>
		/// Constructs m_rectangleFill.
		/// </summary>
		void InitializeFill()
		{
			m_rectangleFill = new RectangleFill(this);
			SetCurrentValue(FillProperty, m_rectangleFill);
		}

		/// <summary>
		/// Constructs m_size.
		/// </summary>
		void InitializeSize()
		{
			m_size = new SizeDoubleXY(this, 10, 10);
			SetCurrentValue(SizeProperty, m_size);
		}

		/// <summary>
		/// Sets Center without changing the OnPropertyChanged event (for internal usage when loading settings).
		/// </summary>
		/// <param name="value"> The new value of Center property. </param>
		void SetCenter(PointDoubleXYZ value)
		{
			// After this, m_center is never null: a null value is replaced by a fresh (0, 0, 0)
			// point, and the property is updated to it.
			m_center = value;
			if (m_center != null)
				m_center.SetSubNodeOwners(this);
			else
				InitializeCenter();
		}

		/// <summary>
		/// Sets Rotation without changing the OnPropertyChanged event (for internal usage when loading settings).
		/// </summary>
		/// <param name="value"> The new value of Rotation property. </param>
		void SetRotation(PointDoubleXYZ value)
		{
			m_rotation = value;
			if (m_rotation != null)
				m_rotation.SetSubNodeOwners(this);
			else
				InitializeRotation();
		}

		/// <summary>
		/// Child removal handler.
		/// </summary>
		/// <param name="n"> Removed child. </param>
		internal override void muegk(ChartNode n)
		{
			// Acts only when removal was ordered. n is cast to Rectangle3D and removed from the
			// view's rectangle list.
			if (IsDisposed && m_owner != null && m_owner.Chart != null && (m_owner.Chart.m_view3D.m_listRectangles != null))
				m_owner.Chart.m_view3D.m_listRectangles.Remove((Rectangle3D)n);
		}

		/// <summary>
		/// Sets Fill without changing the OnPropertyChanged event (for internal usage when loading settings).
		/// </summary>
		/// <param name="value"> The new value of Fill property. </param>
		void SetFill(RectangleFill value)
		{
			m_rectangleFill = value;
			if (m_rectangleFill != null)
				m_rectangleFill.SetSubNodeOwners(this);
			else
				InitializeFill();
		}

		/// <summary>
		/// Sets Size without changing the OnPropertyChanged event (for internal usage when loading settings).
		/// </summary>
		/// <param name="value"> The new value of Size property. </param>
		void SetSize(SizeDoubleXY value)
		{
			m_size = value;
			if (m_size != null)
				m_size.SetSubNodeOwners(this);
			else
				InitializeSize();

			// The size is built into the generated buffers, so a new size requires regeneration.
			m_rectangleFillNeesUpdate = true;
		}

		/// <summary>
		/// Sets XAxisBinding without changing the OnPropertyChanged event (for internal usage when loading settings).
		/// </summary>
		/// <param name="value"> The new value of XAxisBinding property. </param>
		void SetXAxisBinding(Axis3DBinding value)
		{
			m_xAxisBinding = value;

			// Without an owner only the enum is stored. SetOwner resolves the axis object later
			// through UpdateAxisBindings.
			if (m_owner == null)
				return;

			// update extended axis
			View3D view = m_owner as View3D;
			if (m_xAxisBinding == Axis3DBinding.Primary)
				m_XAxisBinding3D = view.m_XAxisPrimary3D;
			else
				m_XAxisBinding3D = view.m_XAxisSecondary3D;
		}

		/// <summary>
		/// Sets YAxisBinding without changing the OnPropertyChanged event (for internal usage when loading settings).
		/// </summary>
		/// <param name="value"> The new value of YAxisBinding property. </param>
		void SetYAxisBinding(Axis3DBinding value)
		{
			m_yAxisBinding = value;

			if (m_owner == null)
				return;

			// update extended axis
			View3D view = m_owner as View3D;
			if (m_yAxisBinding == Axis3DBinding.Primary)
				m_YAxisBinding3D = view.m_YAxisPrimary3D;
			else
				m_YAxisBinding3D = view.m_YAxisSecondary3D;
		}
		/// <summary>
		/// Sets ZAxisBinding without changing the OnPropertyChanged event (for internal usage when loading settings).
		/// </summary>
		/// <param name="value"> The new value of ZAxisBinding property. </param>
		void SetZAxisBinding(Axis3DBinding value)
		{
			m_zAxisBinding = value;

			if (m_owner == null)
				return;

			// update extended axis
			View3D view = m_owner as View3D;
			if (m_zAxisBinding == Axis3DBinding.Primary)
				m_ZAxisBinding3D = view.m_ZAxisPrimary3D;
			else
				m_ZAxisBinding3D = view.m_ZAxisSecondary3D;
		}

		#endregion

		#region Callbacks



		/// <summary>
		/// Dependency property changed callback.
		/// </summary>
		/// <param name="d"> This object. </param>
		/// <param name="e"> The event arguments. </param>
		internal static void OnCenterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Rectangle3D me = (Rectangle3D)d;
			PointDoubleXYZ value = (PointDoubleXYZ)e.NewValue;
			// Reference check. InitializeCenter, reached through SetCenter(null), calls
			// SetCurrentValue with the new instance, which re-enters here and stops.
			if (me.m_center == value) return;
			me.SetCenter(value);
			me.InvalidateChart(0, null);
		}

		/// <summary>
		/// Dependency property changed callback.
		/// </summary>
		/// <param name="d"> This object. </param>
		/// <param name="e"> The event arguments. </param>
		internal static void OnRotationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Rectangle3D me = (Rectangle3D)d;
			PointDoubleXYZ value = (PointDoubleXYZ)e.NewValue;
			if (me.m_rotation == value) return;
			me.SetRotation(value);
			me.InvalidateChart(0, null);
		}

		/// <summary>
		/// Dependency property changed callback.
		/// </summary>
		/// <param name="d"> This object. </param>
		/// <param name="e"> The event arguments. </param>
		internal static void OnFillChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Rectangle3D me = (Rectangle3D)d;
			RectangleFill value = (RectangleFill)e.NewValue;
			if (me.m_rectangleFill == value) return;
			me.SetFill(value);
			me.InvalidateChart(0, null);
		}

		/// <summary>
		/// Dependency property changed callback.
		/// </summary>
		/// <param name="d"> This object. </param>
		/// <param name="e"> The event arguments. </param>
		internal static void OnSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Rectangle3D me = (Rectangle3D)d;
			SizeDoubleXY value = (SizeDoubleXY)e.NewValue;
			if (me.m_size == value) return;
			me.SetSize(value);
			me.InvalidateChart(0, null);
		}

		/// <summary>
		/// Dependency property changed callback.
		/// </summary>
		/// <param name="d"> This object. </param>
		/// <param name="e"> The event arguments. </param>
		internal static void OnXAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Rectangle3D me = (Rectangle3D)d;
			Axis3DBinding value = (Axis3DBinding)e.NewValue;
			if (me.m_xAxisBinding == value) return;
			me.SetXAxisBinding(value);
			// Repositioning is included because the center now maps through a different axis.
			me.InvalidateChart((uint)(InvalidateChartFlags.InvalidateOwnership | InvalidateChartFlags.RecalcDimensions), null);
		}
		/// <summary>
		/// Dependency property changed callback.
		/// </summary>
		/// <param name="d"> This object. </param>
		/// <param name="e"> The event arguments. </param>
		internal static void OnYAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Rectangle3D me = (Rectangle3D)d;
			Axis3DBinding value = (Axis3DBinding)e.NewValue;
			if (me.m_yAxisBinding == value) return;
			me.SetYAxisBinding(value);
			me.InvalidateChart((uint)(InvalidateChartFlags.InvalidateOwnership | InvalidateChartFlags.RecalcAxisLogarithmics | InvalidateChartFlags.RecalcDimensions), null);
		}
		/// <summary>
		/// Dependency property changed callback.
		/// </summary>
		/// <param name="d"> This object. </param>
		/// <param name="e"> The event arguments. </param>
		internal static void OnZAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Rectangle3D me = (Rectangle3D)d;
			Axis3DBinding value = (Axis3DBinding)e.NewValue;
			if (me.m_zAxisBinding == value) return;
			me.SetZAxisBinding(value);
			me.InvalidateChart((uint)(InvalidateChartFlags.InvalidateOwnership | InvalidateChartFlags.RecalcDimensions), null);
		}

		/// <summary>
		/// Dependency property changed callback.
		/// </summary>
		/// <param name="d"> This object. </param>
		/// <param name="e"> The event arguments. </param>
		internal static void OnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Rectangle3D me = (Rectangle3D)d;
			bool value = (bool)e.NewValue;
			// m_bVisible holds the value the rest of the node uses. Equal values are ignored.
			if (me.m_bVisible == value) return;
			me.m_bVisible = value;
			me.InvalidateChart(0, null);
		}

		#endregion

		#region FreeResources

		/// <summary>
		/// Free resources
		/// </summary>
		public virtual void FreeDrawData()
		{
			View3D view = m_owner as View3D;
			if (view == null || view.m_chart == null || view.m_chart.m_rd == null)
				return;

			// Buffers and texture are released only while the view's renderer exists; otherwise
			// the method returns with nothing freed.
			ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_drawData);

			m_rectangleFillNeesUpdate = true;

			// A negative index means no cached texture. The index is passed by ref so the free
			// call can update it.
			if (m_rectangleFill.m_texture >= 0)
				ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_chart, ref m_rectangleFill.m_texture);
		}
		#endregion

		#region Rendering

		/// <summary>
		/// Rectangle3D renderer DrawData regeneration method
		/// </summary>
		internal void GenerateDrawData()
		{
			View3D view = m_owner as View3D;
			if (view == null || view.m_chart == null || view.m_chart.m_rd == null)
				return;

			// The resolved axes are not serialized and stay null until an owner View3D is known,
			// so they are looked up here if any is missing.
			if (m_XAxisBinding3D == null || m_YAxisBinding3D == null || m_ZAxisBinding3D == null)
				UpdateAxisBindings();

			// release previous draw data if present
			ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_drawData);

			// Width and height are passed raw and are not mapped through any axis, so the size is
			// in scene units while the center is in axis values. Layout.Original maps to Original
			// tiling, and every other layout maps to Tiled.
			view.m_chart.m_rd.MakeRectangleDrawData3D(m_size.m_dWidth, m_size.m_dHeight, m_rectangleFill.m_iImageAlpha,
			m_rectangleFill.m_bUseImage, m_rectangleFill.m_enumLayout == FillLayout.Stretch ? ElvaRo.RenderingDefinitions.BitmapFillLayout.Stretch : ElvaRo.RenderingDefinitions.BitmapFillLayout.Tile,
			m_rectangleFill.m_iImageWidth, m_rectangleFill.m_iImageHeight, m_rectangleFill.m_bitmapData, m_rectangleFill.m_iTileCountWidth,
			m_rectangleFill.m_iTileCountHeight, m_rectangleFill.m_material.m_material, view.m_camera.relativeViewPos, ref m_rectangleFill.m_texture, ref m_drawData);

			// Transparency is requested only in OrderingTriangles mode.
			m_bRequireOrderingOfTriangles = m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
			m_rectangleFillNeesUpdate = false;

		}

		/// <summary>
		/// Updates m_rectangleOrientation from the center, the rotation and the bound axes,
		/// then updates the 3D points.
		/// </summary>
		internal void UpdateOrientation(View3D e)
		{
			// Rotation matrix
			Matrix rotation = Matrix.RotationYawPitchRoll((float)(Math.PI * m_rotation.m_dY / 180.0), (float)(Math.PI * m_rotation.m_dX / 180.0), (float)(Math.PI * m_rotation.m_dZ / 180.0));

			// The rotation above takes degrees, converted to radians: yaw from Rotation.Y, pitch
			// from X, roll from Z, e.g. 90 becomes π/2. Only the center goes through the bound
			// axes. This method does not resolve the axes itself, so m_XAxisBinding3D and the
			// other two must already be set by SetOwner or GenerateDrawData.
			float x = m_XAxisBinding3D.AxisValueToCoord(m_center.m_dX, e.m_dimensions.m_dWidth);
			float y = m_YAxisBinding3D.AxisValueToCoord(m_center.m_dY, e.m_dimensions.m_dHeight);
			float z = m_ZAxisBinding3D.AxisValueToCoord(m_center.m_dZ, e.m_dimensions.m_dDepth);
			// Scaling matrix
			Matrix scaling = Matrix.Scaling(1f, 1f, 1f);
			// Translation matrix
			Matrix translate = Matrix.Translation(x, y, z);

			// SharpDX multiplies row vectors, so this applies scale first, then rotation about the
			// rectangle's own center, then the move to the center in scene space. Swapping
			// rotation and translate would swing the rectangle around the scene origin. The
			// scaling is 1, 1, 1 and changes nothing.
			m_rectangleOrientation = scaling * rotation * translate;
			// update 3D points
			UpdatePoints();
		}

		/// <summary>
		/// Updates axis bindings.
		/// </summary>
		void UpdateAxisBindings()
		{
			if (m_owner == null) return;
			View3D view = m_owner as View3D;
			if (m_xAxisBinding == Axis3DBinding.Primary)
				m_XAxisBinding3D = view.m_XAxisPrimary3D;
			else
				m_XAxisBinding3D = view.m_XAxisSecondary3D;
			if (m_yAxisBinding == Axis3DBinding.Primary)
				m_YAxisBinding3D = view.m_YAxisPrimary3D;
			else
				m_YAxisBinding3D = view.m_YAxisSecondary3D;
			if (m_zAxisBinding == Axis3DBinding.Primary)
				m_ZAxisBinding3D = view.m_ZAxisPrimary3D;
			else
				m_ZAxisBinding3D = view.m_ZAxisSecondary3D;
		}

		/// <summary>
		/// Resets the point caches and the orientation after deserialization.
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		void m_rectangleOrientation_OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// Field initializers do not run on deserialization, so the non-serialized caches and
			// the orientation are rebuilt here. The flag forces the draw data to be regenerated.
			m_pointsCache1R = new Vector3[0];
			m_pointsCache2R = new Vector3[0];
			m_rectangleOrientation = Matrix.Identity;
			m_rectangleFillNeesUpdate = true;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Updates the rendered positions of the rectangle.
		/// </summary>
		internal void UpdatePoints()
		{
			// Positions are pushed only once draw data exists. UpdatePositions fills the two point
			// caches that GetRayHit later uses for hit testing.
			if (m_drawData == null || m_chart == null || m_chart.m_rd == null)
				return;
			m_chart.m_rd.UpdatePolygon3DMousePoints(m_drawData, ref m_rectangleOrientation, ref m_pointsCache1R, ref m_pointsCache2R);
		}

		/// <summary>
		/// Marks the fill for update when the size changes.
		/// </summary>
		internal override void ChildPropertyChanged(object sender, object child, uint flags, string propertyName)
		{
			// Only size changes need new buffers. Center and rotation affect only the orientation
			// matrix.
			if (child == m_size)
				m_rectangleFillNeesUpdate = true;
			base.ChildPropertyChanged(sender, child, flags, propertyName);
		}

		/// <summary>
		/// Sets the owner of this object and its children.
		/// </summary>
		/// <param name="owner"> New owner. </param>
		/// <returns> true if an owner changed; otherwise false. </returns>
		internal override bool SetSubNodeOwners(IChartNodeInt owner)
		{
			// Children are re-owned and the axes re-resolved even when this object's own owner is
			// unchanged. The result is true if any of these changed.
			bool changed = base.SetSubNodeOwners(owner);
			if (changed)
				m_rectangleFillNeesUpdate = true;
			if (m_center != null)
				changed |= m_center.SetSubNodeOwners(this);
			if (m_rotation != null)
				changed |= m_rotation.SetSubNodeOwners(this);
			if (m_rectangleFill != null)
				changed |= m_rectangleFill.SetSubNodeOwners(this);
			if (m_size != null)
				changed |= m_size.SetSubNodeOwners(this);
			UpdateAxisBindings();
			return changed;
		}

		/// <summary>
		/// Tells whether this rectangle is over at x, y coordinates.
		/// </summary>
		/// <param name="x"> X screen coordinate </param>
		/// <param name="y"> Y screen coordinate </param>
		/// <param name="useDIP"> Whether to use device independent pixels. If value is true, x and y must be in device independent pixels. </param>
		/// <returns> true if rectangle is positioned over at specified coordinates; otherwise false. </returns>
		public override bool IsPositionOver(int x, int y, bool useDIP = false)
		{
			if (m_chart == null || !m_bUserInteraction || m_chart.m_view3D == null)
				return false;

			// The ray is built in device pixels, so DIP input is converted first.
			if (useDIP)
				UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);
			Ray ray = m_chart.m_view3D.CreatePickRay(new Vector2(x, y));

			float pDistance;

			return UserInteractionRAY(x, y, ray, out pDistance);
		}
		/// <summary>
		/// Tells whether this rectangle is hit by the ray at x, y coordinates.
		/// </summary>
		/// <param name="x"> X screen coordinate </param>
		/// <param name="y"> Y screen coordinate </param>
		/// <param name="RAY"> Ray. </param>
		/// <param name="pDistance"> User interaction point distance from camera. </param>
		/// <returns> true if rectangle is positioned over at specified coordinates; otherwise false. </returns>
		internal bool UserInteractionRAY(int x, int y, Ray RAY, out  float pDistance)
		{
			// A miss, or any early return, reports float.MaxValue as the distance.
			pDistance = float.MaxValue;

			if (m_drawData == null)
				return false;

			if (!m_bUserInteraction)
				return false;

			Vector3 intersection;
			return (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false) && m_chart.m_rd != null && m_chart.m_rd.IsPositionOverDrawData(m_drawData, x, y, RAY, m_pointsCache1R, m_pointsCache2R, out pDistance, out intersection, true));
		}

        /// <summary>
        /// Returns true only when the interaction state changed. With interaction off, the state is
        /// forced to Idle and false is returned.
        /// </summary>
        internal virtual bool InteractiveObjectStateChanged(UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType, SharpDX.Ray pickRay, global::ElvaRo.Common.InternalEnums.PositionOverStatus mouseOverStatus)
        {
            if (!m_bUserInteraction)
            {
                m_interactionState = UserInteractiveObject.InteractionState.Idle;
                return false;
            }
            if (m_owner == null || m_chart == null)
            {
                return false;
            }
            if (m_chart.m_rd == null)
            {
                return false;
            }


            // Stored so the over and not-over handlers can read the triggering event.
            m_userInteractiveDeviceEventArgs = eventArgs;
            m_userInteractiveDeviceEventType = eventType;
            Double2 coord = m_chart.m_d2UserInteractiveDeviceEventCoord;
            Int32 x = (Int32)coord.X;
            Int32 y = (Int32)coord.Y;
            m_bRefreshDraw = false;
            if (eventType == UserInteractiveDeviceEventType.Moved)
            {
                m_iLastMouseX = x;
                m_iLastMouseY = y;
            }
            else
            {
                m_iLastMouseX = m_iMouseX;
                m_iLastMouseY = m_iMouseY;
            }
            m_iMouseX = x;
            m_iMouseY = y;

            //DON'T TOUCH THIS
            m_enumPrevState = m_interactionState;
            //DON'T TOUCH THIS

            if (mouseOverStatus == global::ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver)
            {
                m_bMouseIsOver = true;
            }
            if (mouseOverStatus == global::ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver)
            {
                m_bMouseIsOver = false;
            }

            // Only an Unknown status costs a ray test; callers that already know Over or NotOver
            // skip it.
            if (mouseOverStatus == global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown)
            {
                float distance = 0;
                m_bMouseIsOver = UserInteractionRAY(m_iMouseX, m_iMouseY, pickRay, out distance);
            }

            // The handlers may change m_interactionState. m_enumPrevState was captured before
            // them, so the refresh flag and return value reflect this event alone.
            if (m_bMouseIsOver)
            {
                HandleOver();
            }
            else
            {
                HandleNotOver();
            }
            // The handlers may already have requested a refresh; |= keeps that request.
            m_bRefreshDraw |= !(m_enumPrevState == m_interactionState);

            //DON'T TOUCH THIS
            return !(m_enumPrevState == m_interactionState);
            //DON'T TOUCH THIS
        }

		/// <summary>
		/// Populates the specified collection with this Rectangle3D's 3D points.
		/// </summary>
		/// <param name="points"> The collection which points are added. </param>
		internal void AddCornerPoints<T>(ref T points) where T : IList<Vector3>
		{
			// Corners are added only when the owner is a View3D; otherwise nothing is added. The
			// four points are appended and the list is not cleared.
			if (m_owner is View3D)
			{
				float sizeWidth = (float)(m_size.Width / 2.0);
				float sizeHeight = (float)(m_size.Height / 2.0);

				// Corners lie in the local XZ plane (y = 0), in order around the edge, with Width
				// along X and Height along Z. The default 10 x 10 size gives corners at ±5.
				Vector3 point1 = new Vector3(-sizeWidth, 0, sizeHeight);
				Vector3 point2 = new Vector3(sizeWidth, 0, sizeHeight);
				Vector3 point3 = new Vector3(sizeWidth, 0, -sizeHeight);
				Vector3 point4 = new Vector3(-sizeWidth, 0, -sizeHeight);

				// rotation matrix
				Matrix rotation = Matrix.RotationYawPitchRoll((float)(Math.PI * m_rotation.m_dY / 180.0), (float)(Math.PI * m_rotation.m_dX / 180.0),
									(float)(Math.PI * m_rotation.m_dZ / 180.0));
				// This uses the same rotation and then the same translation as UpdateOrientation,
				// so the fitted corners match the rendered geometry.
				point1 = Vector3.TransformCoordinate(point1, rotation);
				point2 = Vector3.TransformCoordinate(point2, rotation);
				point3 = Vector3.TransformCoordinate(point3, rotation);
				point4 = Vector3.TransformCoordinate(point4, rotation);

				// translation to center position
				View3D view = m_owner as View3D;
				Vector3 centerPosition = new Vector3(m_XAxisBinding3D.AxisValueToCoord(m_center.m_dX, view.m_dimensions.m_dWidth), m_YAxisBinding3D.AxisValueToCoord(m_center.m_dY, view.m_dimensions.m_dHeight), m_ZAxisBinding3D.AxisValueToCoord(m_center.m_dZ, view.m_dimensions.m_dDepth));
				point1 += centerPosition;
				point2 += centerPosition;
				point3 += centerPosition;
				point4 += centerPosition;

				points.Add(point1);
				points.Add(point2);
				points.Add(point3);
				points.Add(point4);
			}
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>
		/// A string that represents the current object.
		/// </returns>
		public override string ToString()
		{
			return "";
		}

		#endregion

		protected override Freezable CreateInstanceCore()
		{
			// Freezable clones start from a default-constructed Rectangle3D.
			return new Rectangle3D();
		}

	}
}
