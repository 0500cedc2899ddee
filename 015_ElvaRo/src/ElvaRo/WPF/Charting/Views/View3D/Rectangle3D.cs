/*
 * Defines a rectangle that can be placed, rotated, filled and hit-tested in a 3D chart view.
 * Center, rotation, fill and size live in child nodes that are re-parented to the rectangle. Their
 * changes set shouldUpdate, which tells the owner to rebuild draw data. CreateDrawData bakes size
 * and fill into a draw data handle. RefreshData then turns the center and rotation into
 * worldMatrix and refreshes the bounding box used for picking. The axis fields must be resolved
 * from the bindings before RefreshData or GetCoordinates runs; CreateDrawData and SetNewParent do
 * this through UpdateBinding.
 */
using System;
using SharpDX;
using SharpDX.Mathematics.Interop;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Licensing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElvaRo.WPF.Charting.Views.View3D
{
	[Serializable]
	[Description("Rectangle in 3D.")]
	public class Rectangle3D : TransparencyRenderItem
	{
		// Fields that this class reads and writes and that none of its files declared.
		[NonSerialized] internal bool rbmdm = true; // draw data must be rebuilt (the chart and the series read it under this name)
		internal bool m_bSizeChanged;

		// Fields that this class reads and writes and that none of its files declared.
		internal global::ElvaRo.WPF.Charting.UserInteractiveDeviceEventArgs m_deviceEventArgs;
		internal bool m_isOver;
		internal bool m_stateChanged;

		/// <summary>
		/// Center in axis values, not scene units; RefreshData and GetCoordinates convert it
		/// through the bound axes.
		/// </summary>
		internal PointDoubleXYZ m_center;
		/// <summary>
		/// Rotation in degrees per axis: X is used as pitch, Y as yaw and Z as roll.
		/// </summary>
		internal PointDoubleXYZ m_rotation;
		internal RectangleFill m_rectangleFill;
		internal SizeDoubleXY m_size;
		internal Axis3DBinding m_xAxisBinding;
		internal Axis3DBinding m_yAxisBinding;
		internal Axis3DBinding m_zAxisBinding;
		/// <summary>
		/// Placement of the rectangle in the scene, rebuilt by RefreshData and reset to identity
		/// after deserialization.
		/// </summary>
		[NonSerialized]
		internal SharpDX.Matrix worldMatrix = Matrix.Identity;
		/// <summary>
		/// Set whenever size, fill or parent changes; CreateDrawData clears it once new draw data
		/// exists.
		/// </summary>
		[NonSerialized]
		internal bool shouldUpdate = true;
		/// <summary>
		/// Empty until UpdateBoundingBox hands both arrays to the renderer by ref; IsPositionOver
		/// passes them back for the hit test.
		/// </summary>
		[NonSerialized]
		private SharpDX.Vector3[] bboxMinimum = new SharpDX.Vector3[0];
		[NonSerialized]
		private SharpDX.Vector3[] bboxMaximum = new SharpDX.Vector3[0];
		/// <summary>
		/// Resolved from the matching binding and the parent view's primary or secondary axis; null
		/// until a parent is known.
		/// </summary>
		[NonSerialized]
		internal Axis3DBase m_XAxis;
		[NonSerialized]
		internal Axis3DBase m_YAxis;
		[NonSerialized]
		internal Axis3DBase m_ZAxis;
		/// <summary>
		/// Draw data for the rectangle; null before the first CreateDrawData and after
		/// FreeDrawData, and hit tests fail while it is null.
		/// </summary>
		[NonSerialized]
		internal global::ElvaRo.RenderingEngine.DrawData m_pointLineSeriesID;
		
		public Rectangle3D() : base()
		{
			m_xAxisBinding = Axis3DBinding.Primary;
			m_yAxisBinding = Axis3DBinding.Primary;
			m_zAxisBinding = Axis3DBinding.Primary;
			Construct();
		}
		
		public Rectangle3D(View3D owner) : base(owner)
		{
			m_xAxisBinding = Axis3DBinding.Primary;
			m_yAxisBinding = Axis3DBinding.Primary;
			m_zAxisBinding = Axis3DBinding.Primary;
			Construct();
		}
		
		public Rectangle3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis) : base(owner)
		{
			m_xAxisBinding = xAxis;
			m_yAxisBinding = yAxis;
			m_zAxisBinding = zAxis;
			Construct();
		}
		
		/// <summary>
		/// Fills every child slot with a default: center and rotation at zero, a new fill, and a 10
		/// by 10 size.
		/// </summary>
		protected virtual void Construct()
		{
			CreateCenter();
			CreateRotation();
			CreateFill();
			CreateSize();
		}
		
		/// <summary>
		/// Children are disposed only on an explicit dispose, but the center, rotation and size
		/// references are cleared in both cases.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (null != m_rotation)
				{
					m_rotation.Dispose();
				}
				if (null != m_center)
				{
					m_center.Dispose();
				}
				if (null != m_size)
				{
					m_size.Dispose();
				}
				if (null != m_rectangleFill)
				{
					m_rectangleFill.Dispose();
				}
			}
			m_rotation = null;
			m_center = null;
			m_size = null;
			base.Dispose(disposing);
		}
		
		void CreateCenter()
		{
			m_center = new PointDoubleXYZ(this, 0, 0, 0);
		}
		
		void CreateRotation()
		{
			m_rotation = new PointDoubleXYZ(this, 0, 0, 0);
		}
		
		void CreateFill()
		{
			m_rectangleFill = new RectangleFill(this);
		}
		
		void CreateSize()
		{
			m_size = new SizeDoubleXY(this, 10, 10);
		}
		
		/// <summary>
		/// A null value is replaced by a new center at the origin, so m_center is never left null;
		/// a given point is re-parented so its changes reach this rectangle.
		/// </summary>
		void SetCenter(PointDoubleXYZ value)
		{
			m_center = value;
			if (null != m_center)
			{
				m_center.SetNewParent(this);
			}
			else
			{
				CreateCenter();
			}
		}
		
		/// <summary>
		/// Same rule as SetCenter: null becomes a zero rotation, otherwise the given point is
		/// re-parented.
		/// </summary>
		void SetRotation(PointDoubleXYZ value)
		{
			m_rotation = value;
			if (null != m_rotation)
			{
				m_rotation.SetNewParent(this);
			}
			else
			{
				CreateRotation();
			}
		}
		
		internal override void rbriy(ChartNode sender)
		{
			// Only when the owner disposed this item, and the chart, view and list all exist, is
			// the sender taken out of the view's rectangle list.
			if (m_bIsDisposedByOwner && null != m_Parent && null != m_Parent.Chart && null != m_Parent.Chart.m_view3D.m_listRectangles)
			{
				m_Parent.Chart.m_view3D.m_listRectangles.Remove((Rectangle3D)sender);
			}
		}
		
		private void CreateFill(RectangleFill value)
		{
			m_rectangleFill = value;
			if (null != m_rectangleFill)
			{
				m_rectangleFill.SetNewParent(this);
			}
			else
			{
				CreateFill();
			}
		}
		
		/// <summary>
		/// Size is baked into the draw data, so any new size, including the default that replaces
		/// null, forces a rebuild.
		/// </summary>
		private void CreateSize(SizeDoubleXY value)
		{
			m_size = value;
			if (null != m_size)
			{
				m_size.SetNewParent(this);
			}
			else
			{
				CreateSize();
			}
			shouldUpdate = true;
		}
		
		/// <summary>
		/// Without a parent only the binding is stored; the axis is then resolved later by
		/// UpdateBinding. Any value other than Primary selects the secondary axis.
		/// </summary>
		void SetXAxisBinding(Axis3DBinding value)
		{
			m_xAxisBinding = value;
			if (null == m_Parent)
			{
				return;
			}
			var view = m_Parent as View3D;
			if (m_xAxisBinding == Axis3DBinding.Primary)
			{
				m_XAxis = view.m_XAxisPrimary3D;
			}
			else
			{
				m_XAxis = view.m_XAxisSecondary3D;
			}
		}
		
		void SetYAxisBinding(Axis3DBinding value)
		{
			m_yAxisBinding = value;
			if (null == m_Parent)
			{
				return;
			}
			var view = m_Parent as View3D;
			if (m_yAxisBinding == Axis3DBinding.Primary)
			{
				m_YAxis = view.m_YAxisPrimary3D;
			}
			else
			{
				m_YAxis = view.m_YAxisSecondary3D;
			}
		}
		
		void SetZAxisBinding(Axis3DBinding value)
		{
			m_zAxisBinding = value;
			if (null == m_Parent)
			{
				return;
			}
			var view = m_Parent as View3D;
			if (m_zAxisBinding == Axis3DBinding.Primary)
			{
				m_ZAxis = view.m_ZAxisPrimary3D;
			}
			else
			{
				m_ZAxis = view.m_ZAxisSecondary3D;
			}
		}
		
		/// <summary>
		/// Does nothing until the parent view, its chart and m_rd exist; otherwise the draw data
		/// and any fill texture are released and a rebuild is requested.
		/// </summary>
		public virtual void FreeDrawData()
		{
			var view = m_Parent as View3D;
			if (null == view || null == view.m_Chart || view.m_Chart.m_rd == null)
			{
				return;
			}
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_pointLineSeriesID);
			shouldUpdate = true;
			if (0 <= m_rectangleFill.m_imageId)
			{
				global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeTexture(m_Chart, ref m_rectangleFill.m_imageId);
			}
		}
		
		/// <summary>
		/// Rebuilds the draw data from the current size and fill. Axes are bound first if any is
		/// missing, and the old handle is disposed before a new one is made.
		/// </summary>
		internal void CreateDrawData()
		{
			var view = m_Parent as View3D;
			if (null == view || null == view.m_Chart || view.m_Chart.m_rd == null)
			{
				return;
			}
			if (null == m_XAxis || null == m_YAxis || null == m_ZAxis)
			{
				UpdateBinding();
			}
			global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_pointLineSeriesID);
			
			// A Stretch layout maps to Stretch and every other layout to Tile. The texture id goes
			// by ref, so the fill's m_imageId can be created or replaced here.
			view.m_Chart.m_rd.MakeRectangleDrawData3D(m_size.m_dWidth, m_size.m_dHeight, m_rectangleFill.m_iImageAlpha, m_rectangleFill.m_bUseImage, m_rectangleFill.m_enumLayout == FillLayout.Stretch ? global::ElvaRo.RenderingDefinitions.BitmapFillLayout.Stretch : global::ElvaRo.RenderingDefinitions.BitmapFillLayout.Tile, m_rectangleFill.m_iImageWidth, m_rectangleFill.m_iImageHeight, m_rectangleFill.m_image4Byte, m_rectangleFill.m_iTileCountWidth, m_rectangleFill.m_iTileCountHeight, m_rectangleFill.m_material.m_material, view.m_camera.cameraLocation, ref m_rectangleFill.m_imageId, ref m_pointLineSeriesID);
			// Per-material evaluation is needed only in OrderingTriangles mode.
			m_transparencyRenderShouldEvaluateMaterials = m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles;
			
			shouldUpdate = false;
		}
		
		/// <summary>
		/// Needs all three axes bound. Degrees become radians, so m_dY = 90 gives a yaw of π/2.
		/// </summary>
		internal void RefreshData(View3D view3D)
		{
			Matrix rotationMatrix = Matrix.RotationYawPitchRoll((float)(Math.PI * m_rotation.m_dY / 180), (float)(Math.PI * m_rotation.m_dX / 180), (float)(Math.PI * m_rotation.m_dZ / 180));
			// Each center coordinate is mapped along its own view dimension: X on width, Y on
			// height, Z on depth.
			var x = m_XAxis.ValueToCoordinate(m_center.m_dX, view3D.m_dimensions.m_dWidth);
			var y = m_YAxis.ValueToCoordinate(m_center.m_dY, view3D.m_dimensions.m_dHeight);
			var z = m_ZAxis.ValueToCoordinate(m_center.m_dZ, view3D.m_dimensions.m_dDepth);
			var translateMatrix = Matrix.Translation(x, y, z);
			// Scaling by one leaves size out of the world matrix, because CreateDrawData already
			// builds the mesh at its real width and height.
			var sizeMatrix = Matrix.Scaling(1f, 1f, 1f);
			// With SharpDX's row-vector order this scales first, then rotates, then moves to the
			// center.
			worldMatrix = sizeMatrix * rotationMatrix * translateMatrix;
			UpdateBoundingBox();
		}
		
		void UpdateBinding()
		{
			if (null == m_Parent)
			{
				return;
			}
			var view = m_Parent as View3D;
			if (m_xAxisBinding == Axis3DBinding.Primary)
			{
				m_XAxis = view.m_XAxisPrimary3D;
			}
			else
			{
				m_XAxis = view.m_XAxisSecondary3D;
			}
			if (m_yAxisBinding == Axis3DBinding.Primary)
			{
				m_YAxis = view.m_YAxisPrimary3D;
			}
			else
			{
				m_YAxis = view.m_YAxisSecondary3D;
			}
			if (m_zAxisBinding == Axis3DBinding.Primary)
			{
				m_ZAxis = view.m_ZAxisPrimary3D;
			}
			else
			{
				m_ZAxis = view.m_ZAxisSecondary3D;
			}
		}
		
		/// <summary>
		/// The serializer does not restore NonSerialized fields, so the picking arrays and world
		/// matrix are reset here and a rebuild is requested.
		/// </summary>
		[OnDeserialized]
		void OnDeserialized(StreamingContext value)
		{
			bboxMinimum = new SharpDX.Vector3[0];
			bboxMaximum = new SharpDX.Vector3[0];
			worldMatrix = SharpDX.Matrix.Identity;
			shouldUpdate = true;
		}
		
		internal void UpdateBoundingBox()
		{
			// Without draw data or m_rd there is nothing to measure, and the previous box is kept.
			if (m_pointLineSeriesID == null || null == m_Chart || m_Chart.m_rd == null)
			{
				return;
			}
			
			m_Chart.m_rd.UpdatePolygon3DMousePoints(m_pointLineSeriesID, ref worldMatrix, ref bboxMinimum, ref bboxMaximum);
		}
		
		internal override void OnPropertyChanged(object sender, object value, uint type, string errorInfo)
		{
			// A notification whose value is the current size object marks the draw data stale
			// before it is passed on.
			if (value == m_size)
			{
				shouldUpdate = true;
			}
			base.OnPropertyChanged(sender, value, type, errorInfo);
		}
		
		/// <summary>
		/// The result is true if this node or any child was re-parented, but only this node's own
		/// move forces a rebuild. Axes are re-resolved every time, because the new parent may be a
		/// different view.
		/// </summary>
		internal override Boolean SetNewParent(IChartNodeInt owner)
		{
			Boolean result = base.SetNewParent(owner);
			if (result)
			{
				shouldUpdate = true;
			}
			if (null != m_center)
			{
				result |= m_center.SetNewParent(this);
			}
			if (null != m_rotation)
			{
				result |= m_rotation.SetNewParent(this);
			}
			if (null != m_rectangleFill)
			{
				result |= m_rectangleFill.SetNewParent(this);
			}
			if (null != m_size)
			{
				result |= m_size.SetNewParent(this);
			}
			UpdateBinding();
			return result;
		}
		
		public override bool IsPositionOver(int x, int y, bool useDIP=false)
		{
			// Picking is off without a chart or view, or while user interaction is disabled.
			if (null == m_Chart || !m_bUserInteraction || null == m_Chart.m_view3D)
			{
				return false;
			}
			
			if (useDIP)
			{
				// With useDIP the incoming device-independent coordinates are first turned into
				// pixels.
				UserInteractiveObject.ConvertIntPairToPx(ref x, ref y);
			}
			
			var ray = m_Chart.m_view3D.CreatePickRay(new Vector2(x, y));
			float tmp = 0;
			// The hit distance is not needed for this yes-or-no check and is dropped.
			return IsPositionOver(x, y, ray, out tmp);
		}
		
		internal bool IsPositionOver(int x, int y, Ray ray, out float distance)
		{
			// If the method fails early, distance stays at float.MaxValue, so this item sorts
			// behind any real hit.
			distance = float.MaxValue;
			
			if (null == m_pointLineSeriesID)
			{
				return false;
			}
			if (!m_bUserInteraction)
			{
				return false;
			}
			Vector3 position;
			
			var r = global::ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_Chart.m_rd != null && m_Chart.m_rd.IsPositionOverDrawData(m_pointLineSeriesID, x, y, ray, bboxMinimum, bboxMaximum, out distance, out position, true);
			return r;
		}
		
		/// <summary>
		/// Updates mouse tracking and the hover state for one device event and returns true only
		/// when the interaction state changed. With interaction off, the state is forced to Idle
		/// and false is returned.
		/// </summary>
		internal virtual bool InteractiveObjectStateChanged(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType deviceEventType, Ray ray, global::ElvaRo.Common.InternalEnums.PositionOverStatus overCheck)
		{
			if (!m_bUserInteraction)
			{
				m_interactionState = UserInteractiveObject.InteractionState.Idle;
				return false;
			}
			if (null == m_Parent || null == m_Chart || m_Chart.m_rd == null)
			{
				return false;
			}
			m_deviceEventArgs = args;
			m_userInteractiveDeviceEventType = deviceEventType;
			// The pointer position comes from the chart's rjped and is truncated to whole pixels.
			Double2 r = m_Chart.rjped;
			int x = (int)r.X;
			int y = (int)r.Y;
			m_stateChanged = false;
			// On ButtonDown the last and current positions become equal, so a drag starts with a
			// zero delta; otherwise the previous position becomes the last one.
			if (deviceEventType == UserInteractiveDeviceEventType.ButtonDown)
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
			
			m_enumPrevState = m_interactionState;
			if (overCheck == global::ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver)
			{
				m_isOver = true;
			}
			if (overCheck == global::ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver)
			{
				m_isOver = false;
			}
			// Only an Unknown status triggers a ray hit test; IsOver and NotOver are trusted as
			// given.
			if (overCheck == global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown)
			{
				float tmp = 0;
				m_isOver = IsPositionOver(m_iMouseX, m_iMouseY, ray, out tmp);
			}
			
			if (m_isOver)
			{
				HandleOver();
			}
			else
			{
				HandleNotOver();
			}
			// m_stateChanged was reset above, so it holds this call's change on top of anything
			// set by HandleOver or HandleNotOver.
			m_stateChanged |= !(m_enumPrevState == m_interactionState);
			return !(m_enumPrevState == m_interactionState);
		}
		
		/// <summary>
		/// Appends four corner points to the list without clearing it, and does nothing unless the
		/// parent is a View3D. The axes must already be bound.
		/// </summary>
		internal void GetCoordinates<T>(ref T resultPoints) where T : System.Collections.Generic.IList<SharpDX.Vector3>
		{
			if (!(m_Parent is View3D))
			{
				return;
			}
			// The rectangle lies in the XZ plane with width along X and height along Z. A 10 by 10
			// size gives corners (-5,0,5), (5,0,5), (5,0,-5) and (-5,0,-5), before rotation and
			// translation.
			float halfWidth = (float)(m_size.Width / 2);
			float halfHeight = (float)(m_size.Height / 2);
			Vector3 pointBottomLeft = new SharpDX.Vector3(-halfWidth, 0, halfHeight);
			Vector3 pointBottomRight = new SharpDX.Vector3(halfWidth, 0, halfHeight);
			Vector3 pointTopRight = new SharpDX.Vector3(halfWidth, 0, -halfHeight);
			Vector3 pointTopLeft = new SharpDX.Vector3(-halfWidth, 0, -halfHeight);
			Matrix rotationMatrix = Matrix.RotationYawPitchRoll((float)(Math.PI * m_rotation.m_dY / 180), (float)(Math.PI * m_rotation.m_dX / 180), (float)(Math.PI * m_rotation.m_dZ / 180));
			pointBottomLeft = Vector3.TransformCoordinate(pointBottomLeft, rotationMatrix);
			pointBottomRight = Vector3.TransformCoordinate(pointBottomRight, rotationMatrix);
			pointTopRight = Vector3.TransformCoordinate(pointTopRight, rotationMatrix);
			pointTopLeft = Vector3.TransformCoordinate(pointTopLeft, rotationMatrix);
			var view = m_Parent as View3D;
			// The corners are rotated about the origin first and then moved by the center mapped
			// through the axes, just as in RefreshData.
			var translateVector = new Vector3(m_XAxis.ValueToCoordinate(m_center.m_dX, view.m_dimensions.m_dWidth), m_YAxis.ValueToCoordinate(m_center.m_dY, view.m_dimensions.m_dHeight), m_ZAxis.ValueToCoordinate(m_center.m_dZ, view.m_dimensions.m_dDepth));
			resultPoints.Add(pointBottomLeft + translateVector);
			resultPoints.Add(pointBottomRight + translateVector);
			resultPoints.Add(pointTopRight + translateVector);
			resultPoints.Add(pointTopLeft + translateVector);
		}
		
		public override string ToString()
		{
			return "";
		}
		
		[Description("Center of rectangle.")]
		public PointDoubleXYZ Center
		{
			set
			{
				SetCenter(value);
				OnPropertyChanged(this, this, 0, "");
			}
			get
			{
				return m_center;
			}
		}
		
		[Description("Rotation of rectangle.")]
		public PointDoubleXYZ Rotation
		{
			set
			{
				SetRotation(value);
				OnPropertyChanged(this, this, 0, "");
			}
			get
			{
				return m_rotation;
			}
		}
		
		[Description("Rectangle fill.")]
		public RectangleFill Fill
		{
			set
			{
				CreateFill(value);
				OnPropertyChanged(this, this, 0, "");
			}
			get
			{
				return m_rectangleFill;
			}
		}
		
		[Description("Rectangle size.")]
		public SizeDoubleXY Size
		{
			set
			{
				CreateSize(value);
				OnPropertyChanged(this, this, 0, "");
			}
			get
			{
				return m_size;
			}
		}
		
		/// <summary>
		/// The Y binding setter adds bit 12 to the bits 5 and 6 that the X and Z binding setters
		/// report.
		/// </summary>
		[Description("X axis binding.")]
		public Axis3DBinding XAxisBinding
		{
			set
			{
				SetXAxisBinding(value);
				OnPropertyChanged(this, this, (1 << 5) | (1 << 6), "");
			}
			get
			{
				return m_xAxisBinding;
			}
		}
		
		[Description("Y axis binding.")]
		public Axis3DBinding YAxisBinding
		{
			set
			{
				SetYAxisBinding(value);
				OnPropertyChanged(this, this, (1 << 5) | (1 << 6) | (1 << 12), "");
			}
			get
			{
				return m_yAxisBinding;
			}
		}
		
		[Description("Z axis binding.")]
		public Axis3DBinding ZAxisBinding
		{
			set
			{
				SetZAxisBinding(value);
				OnPropertyChanged(this, this, (1 << 5) | (1 << 6), "");
			}
			get
			{
				return m_zAxisBinding;
			}
		}
		
		[Description("Visible.")]
		public bool Visible
		{
			set
			{
				m_bVisible = value;
				OnPropertyChanged(this, this, 0, "");
			}
			get
			{
				return m_bVisible;
			}
		}
	}
}
