/*
 * Implements an annotation for the 3D pie view that maps its target and label location between pie
 * world space and screen pixels, draws a three-line crosshair through the target, and lets the
 * user drag or wheel-scroll the target. The target is kept either in axis (world) values, which
 * are projected through the owning view's camera, or directly in screen coordinates, as chosen by
 * the inherited target coordinate system. The label location is either an absolute screen point or
 * the projected target plus an offset. The LocationCoordinateSystem dependency property selects
 * between these, and its change handler mirrors the choice into the base class's coordinate
 * system. Dragging uses the pie slice under the cursor, or a camera-facing plane when no slice is
 * hit, and wheel steps move the target along the pick ray; crosshair draw data built by
 * UpdateTargetCrosshair is released in FreeDrawData.
 */
using ElvaRo.Common.InternalEnums;
namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
	using ElvaRo.WPF.ChartingMVVM.Views.View3D;
	using System;
	using System.ComponentModel;
	using System.Windows;

	/// <summary>
	/// Annotation for 3DPie view.
	/// </summary>
	/// <example>
	///<code>
	/// IViewPie3D view1;
	/// view1 = chart3DPie.ViewPie3D.AddAxisViewPie3DOverlay();
	/// Annotation3DPie annotation1 = new Annotation3DPie(view1);
	/// annotation1.LocationCoordinateSystem = CoordinateSystem3DPie.RelativeCoordinatesToTarget;
	/// annotation1.ApplyStyle(AnnotationStyles.PieSlice);
	/// annotation1.Id = "1";
	/// annotation1.SetOffsetX(20);
	/// annotation1.SetOffsetY(10);
	/// annotation1.TargetAxisX = 2;
	/// annotation1.TargetAxisY = 4.5;
	/// annotation1.AllowUserInteraction = true;
	/// annotation1.Style.m_colorUI = Colors.Red;
	/// annotation1.TextBlock.X = 0;
	/// annotation1.TextBlock.Y = 0;
	/// annotation1.TextBlock.Text = "Pie Annotation Relative";
	/// annotation1.TextBlock.Color = Colors.Red;
	/// annotation1.TextBlock.AlignmentHorizontal = AlignmentHorizontal.Left;
	/// annotation1.TextBlock.AlignmentVertical = AlignmentVertical.Top;
	/// chart3DPie.ViewPie3D.m_listAnnotations.Add(annotation1);
	/// </code>
	///</example>
	[Serializable()]
	[Description("Annotation for 3DPie view.")]
	public class Annotation3DPie : Annotation3DBase
	{
		/// <summary>
		/// Pie-specific location coordinate system, read by GetLocationCoordinate and kept in step
		/// with the base class field by HandlePropertyLocationCoordinateSystemChanged.
		/// </summary>
		internal CoordinateSystem3DPie m_locationCoordSystem;

		/// <summary>
		/// Normalized direction of the latest pick ray; not serialized because it is rebuilt from a
		/// fresh ray on every drag or wheel step.
		/// </summary>
		[NonSerialized()]
		private SharpDX.Vector3 _wheelMoveDir;

		/// <summary>
		/// Plane through the previous target facing the camera, built during a drag that hits no
		/// slice; transient, so not serialized.
		/// </summary>
		[NonSerialized()]
		private SharpDX.Plane _scrollPlane;

		/// <summary>
		/// Annotation for 3DPie view.
		/// </summary>
		public Annotation3DPie() : base()
		{
			// Both constructors apply the same crosshair color defaults.
			InitStyle();
		}

		/// <summary>
		/// Annotation for 3DPie view.
		/// </summary>
		/// <param name="owner">Owner view.</param>
		public Annotation3DPie(Views.ViewPie3D.ViewPie3D owner)
			: base(owner)
		{
			// Stores the owner as m_ownerView as well as passing it to the base constructor.
			m_ownerView = owner;

			InitStyle();
		}

		/// <summary>
		/// Sets the crosshair color to yellow with alpha 150 of 255, updating both the rendering
		/// color and its WPF counterpart, then pushes the WPF color into the line style's Color
		/// dependency property so bindings see the same value.
		/// </summary>
		private void InitStyle()
		{
			ChartTools.SetColorAndUpdateColorWPF(ref m_lineStyleTargetCrosshair.m_color, ElvaRo.RenderingDefinitions.ColorRD.FromArgb(150, ElvaRo.RenderingDefinitions.ColorRD.Yellow), ref m_lineStyleTargetCrosshair.m_colorUI);
			m_lineStyleTargetCrosshair.SetCurrentValue(LineStyle.ColorProperty, m_lineStyleTargetCrosshair.m_colorUI);
		}

		/// <summary>
		/// Returns the target in screen pixels: axis-value targets are projected from world
		/// coordinates through the owner's 3D view, and screen targets are returned as stored. The
		/// xy, yy and ic arguments are not used; without an owner an axis-value target maps to (0,
		/// 0).
		/// </summary>
		internal override PointFloat GetTargetCoordinate(double xy, double yy, int ic = 0)
		{
			if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
			{
				if (m_owner == null)
				{
					return new PointFloat(0, 0);
				}
				var vPxl = (m_owner as View3DBase).Convert3DWorldCoordToScreenCoordVector(new SharpDX.Vector3((float)m_pnTargetAxisValues.X, (float)m_pnTargetAxisValues.Y, (float)m_pnTargetAxisValues.Z), false);
				return new PointFloat(vPxl.X, vPxl.Y);
			}

			return new PointFloat((float)m_targetScreenCoord.m_dX, (float)m_targetScreenCoord.m_dY);
		}

		/// <summary>
		/// Computes where the annotation body sits in control pixels. Example: a target projecting
		/// to (300, 200) with relative offset (20, 10) gives (320, 210). Any other coordinate
		/// system value leaves the point at (0, 0).
		/// </summary>
		internal override PointFloat GetLocationCoordinate(double xy, double yy, int ic = 0)
		{
			PointFloat ptLocationInControl = new PointFloat(0, 0);

			if (m_locationCoordSystem == CoordinateSystem3DPie.ScreenCoordinates)
			{
				ptLocationInControl.X = (float)m_pnLocationScreenCoords.m_dX;
				ptLocationInControl.Y = (float)m_pnLocationScreenCoords.m_dY;
			}
			else if (m_locationCoordSystem == CoordinateSystem3DPie.RelativeCoordinatesToTarget)
			{
				// Relative location is taken from the resolved target pixel, so the body follows
				// the target when it moves or the camera turns.
				ptLocationInControl = GetTargetCoordinate(-1, -1, 0);
				ptLocationInControl.X += (float)m_pnLocationRelativeOffset.X;
				ptLocationInControl.Y += (float)m_pnLocationRelativeOffset.Y;
			}

			return ptLocationInControl;
		}

		/// <summary>
		/// Builds three world-space segments through the target, each spanning the full view box
		/// along one axis (a width of 100 gives X from -50 to 50). It projects the six endpoints to
		/// screen and turns them into line draw data stored in m_ddTargetProjection.
		/// </summary>
		internal override void UpdateTargetCrosshair()
		{
			float fTargX = (float)m_pnTargetAxisValues.m_dX;
			float fTargY = (float)m_pnTargetAxisValues.m_dY;
			float fTargZ = (float)m_pnTargetAxisValues.m_dZ;

			Views.ViewPie3D.ViewPie3D ow = m_owner as Views.ViewPie3D.ViewPie3D;

			// Draw a cross target.
			float left = (float)(-ow.m_dimensions.m_dWidth / 2d);
			float right = (float)(ow.m_dimensions.m_dWidth / 2d);
			float bottom = (float)(-ow.m_dimensions.m_dHeight / 2d);
			float top = (float)(ow.m_dimensions.m_dHeight / 2d);
			float depthNear = (float)(-ow.m_dimensions.m_dDepth / 2d);
			float depthFar = (float)(ow.m_dimensions.m_dDepth / 2d);

			// Endpoints come in pairs: 0-1 run along X, 2-3 along Y and 4-5 along Z, each keeping
			// the other two coordinates at the target.
			SharpDX.Vector3[] axisVals = new SharpDX.Vector3[] {
				new SharpDX.Vector3(left, fTargY, fTargZ),
				new SharpDX.Vector3(right, fTargY, fTargZ),

				new SharpDX.Vector3(fTargX, bottom, fTargZ),
				new SharpDX.Vector3(fTargX, top, fTargZ),

				new SharpDX.Vector3(fTargX, fTargY, depthNear),
				new SharpDX.Vector3(fTargX, fTargY, depthFar),
			};

			int vertCount = axisVals.Length;
			ElvaRo.RenderingDefinitions.PointFloat[] vtxData = new ElvaRo.RenderingDefinitions.PointFloat[vertCount];
			for (int i = 0; i < vertCount; ++i)
			{
				var vPxl = ow.Convert3DWorldCoordToScreenCoordVector(axisVals[i], false);
				vtxData[i] = new ElvaRo.RenderingDefinitions.PointFloat(vPxl.X, vPxl.Y);
			}

			// Width, pattern, antialiasing, color and mitering all come from
			// m_lineStyleTargetCrosshair, so InitStyle's defaults or later style changes show up
			// here.
			m_ddTargetProjection = ow.m_chart.m_rd.MakeLineDrawData(vtxData, true, (float)m_lineStyleTargetCrosshair.m_dWidth, (global::ElvaRo.RenderingDefinitions.LinePattern)m_lineStyleTargetCrosshair.m_enumPattern, m_lineStyleTargetCrosshair.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyleTargetCrosshair.m_enumAntiAliasing, m_lineStyleTargetCrosshair.m_color.ToArgb(), m_lineStyleTargetCrosshair.m_enumJointMitering, false, false, true);
		}

		/// <summary>
		/// Moves the target according to the screen coordinates given. This function is used when user moves the target.
		/// </summary>
		/// <param name="x">Desired screen X-coordinate.</param>
		/// <param name="y">Desired screen Y-coordinate.</param>
		protected override void MoveTargetLocationByUser(float x, float y, PointFloat vButtonDownFromTargetRenderCenter)
		{
			// Axis-value targets are moved in world space by picking; screen-coordinate targets
			// just take the cursor position.
			if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
			{
				if (m_owner == null)
				{
					return;
				}

				Views.ViewPie3D.ViewPie3D vpi = m_owner as Views.ViewPie3D.ViewPie3D;
				var vPosPrev = new SharpDX.Vector3((float)m_pnTargetAxisValues.m_dX, (float)m_pnTargetAxisValues.m_dY, (float)m_pnTargetAxisValues.m_dZ);

				// Marks the pie view as the chart's active 3D view before building the pick ray
				// from the cursor.
				vpi.m_chart.m_activeView3D = vpi.m_chart.m_viewPie3D;
				SharpDX.Ray vRay = vpi.CreatePickRay(new SharpDX.Vector2(x, y));
				_wheelMoveDir = new SharpDX.Vector3(vRay.Direction.X, vRay.Direction.Y, vRay.Direction.Z); // Ray direction
				_wheelMoveDir.Normalize();

				// Hit a scene?
				object oSlice = vpi.GetPositionInAllPiesAbsolute((int)x, (int)y, default(ButtonState), vRay, false);


				// Is there any scene? - Use the surface pixel.
				if (oSlice != null)
				{
					// A non-null hit is a PieSlice, and its collision point from the pick becomes
					// the new target, so the target sticks to the slice surface.
					Views.ViewPie3D.PieSlice scene = (Views.ViewPie3D.PieSlice)oSlice;

					// Set real axis vals.
					m_pnTargetAxisValues.m_dX = scene.m_vMouseCollisionPoint.X;
					m_pnTargetAxisValues.m_dY = scene.m_vMouseCollisionPoint.Y;
					m_pnTargetAxisValues.m_dZ = scene.m_vMouseCollisionPoint.Z;
					// Refreshes the public property values after writing the raw fields directly.
					m_pnTargetAxisValues.updatePropertyValues();

					return;
				}

				// Not valid yet - hit the thin air. Use the plane.
				// Find the intersection between the ray and a plane which goes through the Annotation's target and faces the camera.
				float scrollDist = SharpDX.Vector3.Distance(vPosPrev, vpi.m_camera.relativeViewPos);
				_wheelMoveDir = _wheelMoveDir * scrollDist * 1.5f;
				// The plane's normal points from the camera to the previous target, so the plane
				// faces the camera and dragging keeps the target at its previous depth.
				var dirToTarget = vPosPrev - vpi.m_camera.relativeViewPos;

				_scrollPlane = new SharpDX.Plane(vPosPrev, dirToTarget);

				SharpDX.Vector3 vColPoint;
				bool intersect = _scrollPlane.Intersects(ref vRay, out vColPoint);

				// If the ray misses the plane, for example when it runs parallel to it, the target
				// stays where it was.
				if (intersect)
				{
					// Set real axis vals.
					m_pnTargetAxisValues.m_dX = vColPoint.X;
					m_pnTargetAxisValues.m_dY = vColPoint.Y;
					m_pnTargetAxisValues.m_dZ = vColPoint.Z;
					m_pnTargetAxisValues.updatePropertyValues();

					return;
				}
			}
			else
			{
				// UpdateDPValues syncs the dependency-property view of the point after the raw
				// fields change.
				m_targetScreenCoord.m_dX = x;
				m_targetScreenCoord.m_dY = y;
				m_targetScreenCoord.UpdateDPValues();
			}
		}

		protected override void HandleWheelStateChanged(int change, UserInteractiveDeviceEventType eventType)
		{
			// Only wheel scrolls react; each notch moves by a fixed step whose sign follows the
			// scroll direction, regardless of the size of change. Example: change -120 with step 5
			// gives -5.
			if (eventType == UserInteractiveDeviceEventType.WheelScrolled)
			{
				m_dWheelValue = change < 0 ? -m_dWheelChangeStep : m_dWheelChangeStep;

				ApplyWheelChangeOnTarget();
			}
		}

		/// <summary>
		/// When the annotation has been disposed by its owner, removes the given item from the
		/// owning chart's pie view annotation list; removal is skipped if the owner, chart or list
		/// is null.
		/// </summary>
		internal override void muegk(ChartNode vItem)
		{
			if (m_bIsDisposedByOwner)
			{
				if (this.m_owner != null && this.m_owner.Chart != null)
				{
					if (this.m_owner.Chart.m_viewPie3D.m_listAnnotations != null)
					{
						this.m_owner.Chart.m_viewPie3D.m_listAnnotations.Remove((Annotation3DPie)(object)vItem);
					}
				}
			}
		}

		/// <summary>
		/// Moves the target along the pick ray through the last mouse position by m_dWheelValue, so
		/// the sign of the step picks the direction along that line.
		/// </summary>
		protected override void ApplyWheelChangeOnTarget()
		{
			if (m_owner == null)
			{
				return;
			}

			Views.ViewPie3D.ViewPie3D vpi = m_owner as Views.ViewPie3D.ViewPie3D;

			// Change Axis position.
			SharpDX.Ray vRay = vpi.CreatePickRay(new SharpDX.Vector2(m_iMouseX, m_iMouseY));
			_wheelMoveDir.X = vRay.Direction.X;
			_wheelMoveDir.Y = vRay.Direction.Y;
			_wheelMoveDir.Z = vRay.Direction.Z;
			// Normalizing makes one step move the target by |m_dWheelValue| value units, whatever
			// the ray's length.
			_wheelMoveDir.Normalize();
			m_pnTargetAxisValues.m_dX += _wheelMoveDir.X * m_dWheelValue;
			m_pnTargetAxisValues.m_dY += _wheelMoveDir.Y * m_dWheelValue;
			m_pnTargetAxisValues.m_dZ += _wheelMoveDir.Z * m_dWheelValue;
			m_pnTargetAxisValues.updatePropertyValues();

			// Notifies the chart that this annotation changed so it is redrawn.
			ChildPropertyChanged(this, this, 0, "");
		}


		internal override void FreeDrawData(FreeDrawDataReason drawType = FreeDrawDataReason.None)
		{
			// Releases the crosshair draw data before the base class frees the rest;
			// DisposeAndNull clears the field, so a later call skips it.
			if (this.m_ddTargetProjection != null)
			{
				global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.m_ddTargetProjection);
			}
			base.FreeDrawData(drawType);
		}


		internal override bool SetSubNodeOwners(IChartNodeInt vItem)
		{
			bool bState = base.SetSubNodeOwners(vItem);

			// After the base assigns sub-node owners successfully, draw data index 0 is flagged
			// for rebuild, or a two-element flag array is allocated if none exists yet.
			if (bState)
			{
				if (m_aIsDrawDataDirty != null)
				{
					m_aIsDrawDataDirty[0] = true;
				}
				else
				{
					m_aIsDrawDataDirty = new bool[2];
				}
			}

			return bState;
		}


		/// <summary>
		/// Runs when LocationCoordinateSystem changes. An unchanged value returns without a redraw;
		/// otherwise the pie enum is stored and translated to the matching base CoordinateSystem,
		/// and the chart is invalidated.
		/// </summary>
		internal static void HandlePropertyLocationCoordinateSystemChanged(DependencyObject vItem, DependencyPropertyChangedEventArgs args)
		{
			var source = (Annotation3DPie)vItem;
			CoordinateSystem3DPie vProp = (CoordinateSystem3DPie)args.NewValue;
			if (source.m_locationCoordSystem == vProp)
			{
				return;
			}

			source.m_locationCoordSystem = vProp;

			// Actually base class's (AnnotationBase) coordinate systems are used.
			if (vProp == CoordinateSystem3DPie.ScreenCoordinates)
			{
				((AnnotationBase)source).m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
			}
			else if (vProp == CoordinateSystem3DPie.RelativeCoordinatesToTarget)
			{
				((AnnotationBase)source).m_locationCoordSystem = CoordinateSystem.RelativeCoordinatesToTarget;
			}

			source.InvalidateChart(0, null);
		}

		/// <summary>
		/// Gets owner view.
		/// </summary>
		[Browsable(false)]
		[Description("Gets owner view.")]
		public Views.ViewPie3D.ViewPie3D OwnerView
		{
			get
			{
				// Null when the owner is not a ViewPie3D.
				return m_owner as Views.ViewPie3D.ViewPie3D;
			}
		}

		// Dependency properties ->

		/// <summary>
		/// Identifies the <see cref="LocationCoordinateSystem"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty LocationCoordinateSystemProperty = DependencyProperty.Register(nameof(LocationCoordinateSystem), typeof(CoordinateSystem3DPie), typeof(Annotation3DPie), new PropertyMetadata(CoordinateSystem3DPie.ScreenCoordinates, HandlePropertyLocationCoordinateSystemChanged));
		/// <summary>
		/// Gets or sets location coordinate system. This is a dependency property.
		/// </summary>
		[Description("Gets or sets location coordinate system. This is a dependency property.")]
		public CoordinateSystem3DPie LocationCoordinateSystem
		{
			get
			{
				return (CoordinateSystem3DPie)GetValue(LocationCoordinateSystemProperty);
			}

			set
			{
				// Setting a different value triggers
				// HandlePropertyLocationCoordinateSystemChanged; the registered default is
				// ScreenCoordinates.
				SetValue(LocationCoordinateSystemProperty, value);
			}
		}
	}
}
