/*
 * Places an annotation in an XY view relative to its assigned X and Y axes. Location, target and
 * box bounds can be kept as axis values and turned into pixels through those axes, taking into
 * account X-axis segments split by scale breaks and the two sweep pages. Public setters write a
 * field and then call OnPropertyChanged so the chart reacts. Axis assignment resolves a stored
 * index against the view's axis lists through rbnxr and rbnxs. Rendering and hit tests rely on
 * GetLocationCoordinate, GetTargetCoordinate and GetSizeInScreenCoordinates, either directly or
 * through rbqvg, RebuildDrawData and CalculateCoordinatesAndSizes. Mouse handlers turn dragged
 * pixels back into axis values, and the user events can ask to cancel rendering.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Views.ViewXY;
using SharpDX;
using System;
using System.Diagnostics;

namespace ElvaRo.WPF.Charting.Annotations
{
	using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
	using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
	/// <summary>
	/// The fields marked NonSerialized are not saved: the event delegates, the drag snapshots and
	/// the per-frame visibility results. After deserialization they hold default values until the
	/// next drag or layout pass writes them again.
	/// </summary>
	[Serializable]
	[System.ComponentModel.Description("Annotation for ViewXY.")]
	public class AnnotationXY : AnnotationBase
	{
		// Fields that this class reads and writes and that none of its files declared.
		internal bool m_bAllowRotateByMouse;
		/// <summary>
		/// View that rbqvg uses for margins. When it is null, rbqvg fills it through SetNewParent
		/// or directly from m_Chart.m_viewXY.
		/// </summary>
		internal global::ElvaRo.WPF.Charting.Views.ViewXY.ViewXY rbltd;

		/// <summary>
		/// Backs ClipInsideGraph. When false, rbqvg tests against the whole chart instead of the
		/// margins, and DetectPositionOverSweepPageIndex turns a miss (-1) into page 0.
		/// </summary>
		internal bool m_bLimitInsideGraphMargins = true;

		/// <summary>
		/// Backs ClipWhenSweeping. In rbqvg, with scrollMode 2 and margin clipping off, this keeps
		/// the horizontal limits of the sweep page rather than widening them to the full chart.
		/// </summary>
		internal bool m_bClipWhenXAxisSweeping = true;

		[NonSerialized]
		internal PointDouble2D rbqpk;

		[NonSerialized]
		internal PointDouble2D rbqpl;

		[NonSerialized]
		internal bool rbquy;

		[NonSerialized]
		internal float rbquz;

		[NonSerialized]
		internal float rbqva;

		[NonSerialized]
		internal AxisRange rbqvb;

		[NonSerialized]
		internal AxisRange rbqvc;

		internal int m_iAssignYAxisIndex;

		internal int m_iAssignXAxisIndex;

		internal PointDoubleXY m_locationAxisValues;

		internal BoundsDoubleXY m_boundsAxisValues;

		internal PointDoubleXY m_pnTargetAxisValues;

		internal AnnotationXYSizing m_sizing;

		internal bool m_bRenderBehindAxes = true;

		internal bool m_bBehind;

		internal bool m_bKeepVisible;

		internal bool m_bClipOnScaleBreak;

		[NonSerialized]
		private ResizedByUserEventHandler m_resizedByUser;

		[NonSerialized]
		private LocationAxisValuesChangedByUserEventHandler m_locationAxisValuesChangedByUser;

		[NonSerialized]
		private TargetChangedByUserEventHandler m_targetChangedByUser;

		[System.ComponentModel.Description("The delegate to use for handlers that receive the LocationAxisValuesChangedByUser event.")]
		public delegate void LocationAxisValuesChangedByUserEventHandler(object sender, LocationAxisValuesChangedByUserXYEventArgs e);

		[System.ComponentModel.Description("The delegate to use for handlers that receive the AnnotationResizedByUser event.")]
		public delegate void ResizedByUserEventHandler(object sender, AnnotationResizedByUserXYEventArgs e);

		[System.ComponentModel.Description("The delegate to use for handlers that receive the TargetChangedByUser event.")]
		public delegate void TargetChangedByUserEventHandler(object sender, TargetChangedByUserXYEventArgs e);

		[System.ComponentModel.Description("Index of Y-axis assigned to this series.")]
		public int AssignYAxisIndex
		{
			get
			{
				if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_axisY != null)
				{
					return m_Chart.m_viewXY.m_listYAxes.IndexOf(m_axisY);
				}
				return m_iAssignYAxisIndex;
			}
			set
			{
				// rbnxr returns true only when the resolved axis object actually changes. Setting
				// the same index, or setting one with no chart attached, stores the index but
				// sends no notification.
				if (rbnxr(value))
				{
					OnPropertyChanged(this, this, 0u, "");
				}
			}
		}

		[System.ComponentModel.Description("Index of X-axis assigned to this series.")]
		public int AssignXAxisIndex
		{
			get
			{
				if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_axisX != null)
				{
					return m_Chart.m_viewXY.m_listXAxes.IndexOf(m_axisX);
				}
				return m_iAssignXAxisIndex;
			}
			set
			{
				if (rbnxs(value))
				{
					OnPropertyChanged(this, this, 0u, "");
				}
			}
		}

		[System.ComponentModel.Description("Location as axis values.")]
		public PointDoubleXY LocationAxisValues
		{
			get
			{
				return m_locationAxisValues;
			}
			set
			{
				// Assigning null does not clear the location; SetLocationAxisValues replaces it
				// with a new default (5, 5) object.
				SetLocationAxisValues(value);
				OnPropertyChanged(this, this, 0u, "");
			}
		}

		[System.ComponentModel.Description("Main box boundaries in axis values.")]
		public BoundsDoubleXY AxisValuesBoundaries
		{
			get
			{
				return m_boundsAxisValues;
			}
			set
			{
				// Assigning null recreates the default 0..10 bounds.
				SetBoundsAxisValues(value);
				OnPropertyChanged(this, this, 0u, "");
			}
		}

		[System.ComponentModel.Description("Target as axis values.")]
		public PointDoubleXY TargetAxisValues
		{
			get
			{
				return m_pnTargetAxisValues;
			}
			set
			{
				// Assigning null recreates the default (6, 0) target.
				SetTargetAxisValues(value);
				OnPropertyChanged(this, this, 0u, "");
			}
		}

		[System.ComponentModel.Description("Annotation sizing type.")]
		public AnnotationXYSizing Sizing
		{
			get
			{
				return m_sizing;
			}
			set
			{
				m_sizing = value;
				// Switching to AxisValuesBoundaries resets the angle to 0 and turns off mouse
				// rotation. The box is then taken from axis bounds without rotation. If a chart is
				// attached, a warning message is also sent to it, but the new sizing value is
				// kept.
				if (m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
				{
					m_dAngle = 0.0;
					m_bAllowRotateByMouse = false;
					if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
					{
						m_Chart.OnChartMessage(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, tawgm.rbqwg(76033), "", useDispatcher: false);
					}
				}
				OnPropertyChanged(this, this, 0u, "");
			}
		}

		[System.ComponentModel.Description("If set, limits the annotation in graph area.")]
		public bool ClipInsideGraph
		{
			get
			{
				return m_bLimitInsideGraphMargins;
			}
			set
			{
				// No recalculation happens here. rbqvg and DetectPositionOverSweepPageIndex read
				// the field on their next call.
				m_bLimitInsideGraphMargins = value;
				OnPropertyChanged(this, this, 0u, "");
			}
		}

		[System.ComponentModel.Description("The annotation doesn’t show up in the sweeping gap area when enabled. Applies only when X-axis ScrollMode is Sweeping.")]
		public bool ClipWhenSweeping
		{
			get
			{
				return m_bClipWhenXAxisSweeping;
			}
			set
			{
				// Has an effect only in rbqvg when scrollMode is 2.
				m_bClipWhenXAxisSweeping = value;
				OnPropertyChanged(this, this, 0u, "");
			}
		}

		[System.ComponentModel.Description("Annotation is drawn behind series or marker if enabled.")]
		public bool Behind
		{
			get
			{
				return m_bBehind;
			}
			set
			{
				m_bBehind = value;
				OnPropertyChanged(this, this, 0u, "");
			}
		}

		[System.ComponentModel.Description("Keep annotation always visible, inside graph area.")]
		public bool KeepVisible
		{
			get
			{
				return m_bKeepVisible;
			}
			set
			{
				m_bKeepVisible = value;
				OnPropertyChanged(this, this, 0u, "");
			}
		}

		[System.ComponentModel.Description("Clip if annotation is clipped at X-axis break.")]
		public bool ClipOnScaleBreak
		{
			get
			{
				return m_bClipOnScaleBreak;
			}
			set
			{
				m_bClipOnScaleBreak = value;
				OnPropertyChanged(this, this, 0u, "");
			}
		}

		[System.ComponentModel.Description("Render annotation behind X-axes.")]
		public bool RenderBehindAxes
		{
			get
			{
				return m_bRenderBehindAxes;
			}
			set
			{
				m_bRenderBehindAxes = value;
				// Both draw-data slots are flagged so that each is rebuilt, because layering
				// against the axes changes what was drawn.
				m_aIsDrawDataDirty[0] = true;
				m_aIsDrawDataDirty[1] = true;
				OnPropertyChanged(this, this, 0u, "");
			}
		}

		[System.ComponentModel.Description("Annotation has been resized by user.")]
		public event ResizedByUserEventHandler ResizedByUser
		{
			add
			{
				// Lock-free subscribe. The loop combines the handler with a snapshot and publishes
				// the result only if the field still equals that snapshot; otherwise it retries
				// with the newer value. This way concurrent subscriptions are not lost.
				ResizedByUserEventHandler resizedByUserEventHandler = m_resizedByUser;
				ResizedByUserEventHandler resizedByUserEventHandler2;
				do
				{
					resizedByUserEventHandler2 = resizedByUserEventHandler;
					ResizedByUserEventHandler value2 = (ResizedByUserEventHandler)Delegate.Combine(resizedByUserEventHandler2, value);
					resizedByUserEventHandler = System.Threading.Interlocked.CompareExchange(ref m_resizedByUser, value2, resizedByUserEventHandler2);
				}
				while ((object)resizedByUserEventHandler != resizedByUserEventHandler2);
			}
			remove
			{
				// Lock-free unsubscribe using the same compare-exchange retry loop as add, with
				// Delegate.Remove.
				ResizedByUserEventHandler resizedByUserEventHandler = m_resizedByUser;
				ResizedByUserEventHandler resizedByUserEventHandler2;
				do
				{
					resizedByUserEventHandler2 = resizedByUserEventHandler;
					ResizedByUserEventHandler value2 = (ResizedByUserEventHandler)Delegate.Remove(resizedByUserEventHandler2, value);
					resizedByUserEventHandler = System.Threading.Interlocked.CompareExchange(ref m_resizedByUser, value2, resizedByUserEventHandler2);
				}
				while ((object)resizedByUserEventHandler != resizedByUserEventHandler2);
			}
		}

		[System.ComponentModel.Description("Location screen coordinates have changed.")]
		public event LocationAxisValuesChangedByUserEventHandler LocationAxisValuesChangedByUser
		{
			add
			{
				// Same compare-exchange retry pattern as ResizedByUser, applied to the
				// location-changed delegate.
				LocationAxisValuesChangedByUserEventHandler locationAxisValuesChangedByUserEventHandler = m_locationAxisValuesChangedByUser;
				LocationAxisValuesChangedByUserEventHandler locationAxisValuesChangedByUserEventHandler2;
				do
				{
					locationAxisValuesChangedByUserEventHandler2 = locationAxisValuesChangedByUserEventHandler;
					LocationAxisValuesChangedByUserEventHandler value2 = (LocationAxisValuesChangedByUserEventHandler)Delegate.Combine(locationAxisValuesChangedByUserEventHandler2, value);
					locationAxisValuesChangedByUserEventHandler = System.Threading.Interlocked.CompareExchange(ref m_locationAxisValuesChangedByUser, value2, locationAxisValuesChangedByUserEventHandler2);
				}
				while ((object)locationAxisValuesChangedByUserEventHandler != locationAxisValuesChangedByUserEventHandler2);
			}
			remove
			{
				LocationAxisValuesChangedByUserEventHandler locationAxisValuesChangedByUserEventHandler = m_locationAxisValuesChangedByUser;
				LocationAxisValuesChangedByUserEventHandler locationAxisValuesChangedByUserEventHandler2;
				do
				{
					locationAxisValuesChangedByUserEventHandler2 = locationAxisValuesChangedByUserEventHandler;
					LocationAxisValuesChangedByUserEventHandler value2 = (LocationAxisValuesChangedByUserEventHandler)Delegate.Remove(locationAxisValuesChangedByUserEventHandler2, value);
					locationAxisValuesChangedByUserEventHandler = System.Threading.Interlocked.CompareExchange(ref m_locationAxisValuesChangedByUser, value2, locationAxisValuesChangedByUserEventHandler2);
				}
				while ((object)locationAxisValuesChangedByUserEventHandler != locationAxisValuesChangedByUserEventHandler2);
			}
		}

		[System.ComponentModel.Description("Target has changed.")]
		public event TargetChangedByUserEventHandler TargetChangedByUser
		{
			add
			{
				// Same compare-exchange retry pattern, applied to the target-changed delegate.
				TargetChangedByUserEventHandler targetChangedByUserEventHandler = m_targetChangedByUser;
				TargetChangedByUserEventHandler targetChangedByUserEventHandler2;
				do
				{
					targetChangedByUserEventHandler2 = targetChangedByUserEventHandler;
					TargetChangedByUserEventHandler value2 = (TargetChangedByUserEventHandler)Delegate.Combine(targetChangedByUserEventHandler2, value);
					targetChangedByUserEventHandler = System.Threading.Interlocked.CompareExchange(ref m_targetChangedByUser, value2, targetChangedByUserEventHandler2);
				}
				while ((object)targetChangedByUserEventHandler != targetChangedByUserEventHandler2);
			}
			remove
			{
				TargetChangedByUserEventHandler targetChangedByUserEventHandler = m_targetChangedByUser;
				TargetChangedByUserEventHandler targetChangedByUserEventHandler2;
				do
				{
					targetChangedByUserEventHandler2 = targetChangedByUserEventHandler;
					TargetChangedByUserEventHandler value2 = (TargetChangedByUserEventHandler)Delegate.Remove(targetChangedByUserEventHandler2, value);
					targetChangedByUserEventHandler = System.Threading.Interlocked.CompareExchange(ref m_targetChangedByUser, value2, targetChangedByUserEventHandler2);
				}
				while ((object)targetChangedByUserEventHandler != targetChangedByUserEventHandler2);
			}
		}

		public AnnotationXY(ViewXY owner, AxisX axisX, AxisY axisY)
			: base(owner)
		{
			// IndexOf gives -1 for an axis not in the owner's lists. With a null owner, both
			// stored indices stay 0 while the axis objects are still kept.
			m_axisY = axisY;
			if (owner != null)
			{
				m_iAssignYAxisIndex = owner.m_listYAxes.IndexOf(axisY);
			}
			m_axisX = axisX;
			if (owner != null)
			{
				m_iAssignXAxisIndex = owner.m_listXAxes.IndexOf(axisX);
			}
			InitializeAxisValueObjects();
		}

		public AnnotationXY()
		{
			// Leaves both axes null and both stored indices 0. SetNewParent resolves them later.
			InitializeAxisValueObjects();
		}

		private void InitializeAxisValueObjects()
		{
			// Each field is given a fresh default object; values set elsewhere do not need to
			// exist first.
			CreateLocationAxisValues();
			CreateBoundsAxisValues();
			CreateTargetAxisValues();
		}

		protected override void Dispose(bool disposing)
		{
			// Children are disposed only on explicit disposal. The references are cleared in both
			// paths so that nothing reaches them after base disposal.
			if (disposing)
			{
				if (m_boundsAxisValues != null)
				{
					m_boundsAxisValues.Dispose();
				}
				if (m_locationAxisValues != null)
				{
					m_locationAxisValues.Dispose();
				}
				if (m_pnTargetAxisValues != null)
				{
					m_pnTargetAxisValues.Dispose();
				}
			}
			m_boundsAxisValues = null;
			m_locationAxisValues = null;
			m_pnTargetAxisValues = null;
			base.Dispose(disposing);
		}

		private void CreateLocationAxisValues()
		{
			m_locationAxisValues = new PointDoubleXY(this, 5.0, 5.0);
		}

		private void CreateBoundsAxisValues()
		{
			m_boundsAxisValues = new BoundsDoubleXY(this, 0.0, 10.0, 0.0, 10.0);
		}

		private void CreateTargetAxisValues()
		{
			m_pnTargetAxisValues = new PointDoubleXY(this, 6.0, 0.0);
		}

		internal bool rbnxr(int index)
		{
			// Resolves a Y-axis index. An index in [0, Count) picks that axis; any other index
			// sets the axis to null but is still stored. For example, with 2 Y axes, index 2 gives
			// null, and the method returns true only if an axis was set before. With no chart
			// attached, the axis is cleared and false is returned.
			if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
			{
				AxisY axisY = m_axisY;
				int axisCount = ((m_Chart.m_viewXY.m_listYAxes != null) ? m_Chart.m_viewXY.m_listYAxes.Count : 0);
				if (index >= 0 && index < axisCount)
				{
					m_axisY = m_Chart.m_viewXY.m_listYAxes[index];
				}
				else
				{
					m_axisY = null;
				}
				m_iAssignYAxisIndex = index;
				if (m_axisY != axisY)
				{
					return true;
				}
				return false;
			}
			m_axisY = null;
			m_iAssignYAxisIndex = index;
			return false;
		}

		internal override void rbriy(ChartNode node)
		{
			// Removes the node from the view's annotation list only when it was disposed by its
			// owner and the chain from parent to view is present.
			if (m_bIsDisposedByOwner && m_Parent != null && m_Parent.Chart != null && m_Parent.Chart.m_viewXY.m_listAnnotations != null)
			{
				m_Parent.Chart.m_viewXY.m_listAnnotations.Remove((AnnotationXY)node);
			}
		}

		internal bool rbnxs(int index)
		{
			// Like rbnxr, but for the X axis, with -1 handled explicitly as "no axis". Unlike the
			// Y path, without a chart the current axis object is left as it is and only the index
			// is stored.
			if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false))
			{
				AxisX axisX = m_axisX;
				if (index == -1)
				{
					m_axisX = null;
				}
				else if (index >= 0 && index < ((m_Chart.m_viewXY.m_listXAxes != null) ? m_Chart.m_viewXY.m_listXAxes.Count : 0))
				{
					m_axisX = m_Chart.m_viewXY.m_listXAxes[index];
				}
				else
				{
					m_axisX = null;
				}
				m_iAssignXAxisIndex = index;
				if (m_axisX != axisX)
				{
					return true;
				}
			}
			m_iAssignXAxisIndex = index;
			return false;
		}

		private void SetLocationAxisValues(PointDoubleXY value)
		{
			// Compares references, so assigning the instance already held does not dispose it
			// before it is reparented.
			if (m_locationAxisValues != null && m_locationAxisValues != value)
			{
				m_locationAxisValues.Dispose();
			}
			m_locationAxisValues = value;
			if (m_locationAxisValues != null)
			{
				m_locationAxisValues.SetNewParent(this);
			}
			else
			{
				CreateLocationAxisValues();
			}
		}

		private void SetBoundsAxisValues(BoundsDoubleXY value)
		{
			// Same replace-dispose-reparent sequence as SetLocationAxisValues, applied to the
			// bounds.
			if (m_boundsAxisValues != null && m_boundsAxisValues != value)
			{
				m_boundsAxisValues.Dispose();
			}
			m_boundsAxisValues = value;
			if (m_boundsAxisValues != null)
			{
				m_boundsAxisValues.SetNewParent(this);
			}
			else
			{
				CreateBoundsAxisValues();
			}
		}

		private void SetTargetAxisValues(PointDoubleXY value)
		{
			// Same replace-dispose-reparent sequence, applied to the target.
			if (m_pnTargetAxisValues != null && m_pnTargetAxisValues != value)
			{
				m_pnTargetAxisValues.Dispose();
			}
			m_pnTargetAxisValues = value;
			if (m_pnTargetAxisValues != null)
			{
				m_pnTargetAxisValues.SetNewParent(this);
			}
			else
			{
				CreateTargetAxisValues();
			}
		}

		internal override void AdjustSizeAndLocation(PointFloat axisLocation, PointFloat[] corners, SizeFloat oldSize, PointFloat targetLocation, PointFloat screenLocation, float deltaTop, float deltaRight, float deltaBottom, float deltaLeft, bool raiseEvent = true)
		{
			double angleMin = 0.0;
			double angleMax = 0.0;
			double radiusMin = 0.0;
			double radiusMax = 0.0;
			// The new size is the old size grown by the edge deltas. A negative result is set to
			// 10 px rather than 0, so the box keeps a visible minimum after an inverted drag.
			float newWidth = oldSize.Width + deltaLeft + deltaRight;
			float newHeight = oldSize.Height + deltaTop + deltaBottom;
			if (newWidth < 0f)
			{
				newWidth = 10f;
			}
			if (newHeight < 0f)
			{
				newHeight = 10f;
			}
			if (m_sizing == AnnotationXYSizing.ScreenCoordinates)
			{
				m_sizeScreenCoords.m_dWidth = newWidth;
				m_sizeScreenCoords.m_dHeight = newHeight;
				Vector2 offset = default(Vector2);
				// Moves the location so the anchor follows the resized edges. The movement is
				// computed in the box's own frame. Example: with anchor X 0.5, deltaLeft 4 and
				// deltaRight 10, offset.X = 5 − 2 = 3. With anchor X 0, offset.X = −deltaLeft, so
				// only growth on the left moves the location.
				offset.X = (float)(m_pnAnchor.m_dX * (double)deltaRight - (1.0 - m_pnAnchor.m_dX) * (double)deltaLeft);
				offset.Y = (float)(m_pnAnchor.m_dY * (double)deltaBottom - (1.0 - m_pnAnchor.m_dY) * (double)deltaTop);
				// m_dAngle is in degrees. Rotating by its negative turns the unrotated offset into
				// screen space for a rotated box.
				Matrix rotation = Matrix.RotationZ(-(float)(Math.PI * m_dAngle / 180.0));
				offset = Vector2.TransformCoordinate(offset, rotation);
				if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
				{
					m_pnLocationScreenCoords.m_dX = screenLocation.X + offset.X;
					m_pnLocationScreenCoords.m_dY = screenLocation.Y + offset.Y;
				}
				else if (m_locationCoordSystem == CoordinateSystem.AxisValues)
				{
					float locationX = axisLocation.X + offset.X;
					float locationY = axisLocation.Y + offset.Y;
					// The X pixel is rounded to an int for the pixel-based conversion; Y converts
					// from the float directly.
					m_axisX.CoordToValuePx(MathRoutines.RoundToInt(locationX), out m_locationAxisValues.m_dX, true);
					m_axisY.CoordToValue(locationY, out m_locationAxisValues.m_dY);
				}
				else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
				{
					// Relative placement builds on the offset captured at mouse down, not on the
					// current offset. This avoids adding deltas twice across repeated calls.
					m_pnLocationRelativeOffset.m_dX = m_pnRelativeOffsetOnMouseDown.X + offset.X;
					m_pnLocationRelativeOffset.m_dY = m_pnRelativeOffsetOnMouseDown.Y + offset.Y;
				}
			}
			else if (m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
			{
				// Corners 0, 1 and 3 give the left, right, top and bottom pixels. Only edges with
				// a non-zero delta are written back, and only when the axis conversion succeeds.
				// The other bounds keep their exact axis values rather than going through pixel
				// rounding.
				float left = corners[0].X - deltaLeft;
				float right = corners[1].X + deltaRight;
				float top = corners[0].Y - deltaTop;
				float bottom = corners[3].Y + deltaBottom;
				// With a reversed Y axis, the pixel edge that maps to YMax is the bottom one, so
				// the two pixel positions are swapped before conversion.
				if (m_axisY.m_bReversed)
				{
					top = corners[3].Y + deltaBottom;
					bottom = corners[0].Y - deltaTop;
				}
				if (deltaLeft != 0f && m_axisX.CoordToValuePx((int)left, out var xMin))
				{
					m_boundsAxisValues.m_dXMin = xMin;
				}
				if (deltaRight != 0f && m_axisX.CoordToValuePx((int)right, out var xMax))
				{
					m_boundsAxisValues.m_dXMax = xMax;
				}
				if (deltaTop != 0f && m_axisY.CoordToValueNonDPI(top, out var yMax))
				{
					m_boundsAxisValues.m_dYMax = yMax;
				}
				if (deltaBottom != 0f && m_axisY.CoordToValueNonDPI(bottom, out var yMin))
				{
					m_boundsAxisValues.m_dYMin = yMin;
				}
			}
			uint flags = 0u;
			bool cancelRendering = false;
			// The angle and radius fields are always 0 here. A handler may set CancelRendering,
			// which becomes flag 0x8000 on the property-change notification.
			if (raiseEvent && m_resizedByUser != null)
			{
				AnnotationResizedByUserXYEventArgs annotationResizedByUserXYEventArgs = new AnnotationResizedByUserXYEventArgs();
				annotationResizedByUserXYEventArgs.AngleValueMax = angleMax;
				annotationResizedByUserXYEventArgs.AngleValueMin = angleMin;
				annotationResizedByUserXYEventArgs.Annotation = this;
				annotationResizedByUserXYEventArgs.CancelRendering = cancelRendering;
				annotationResizedByUserXYEventArgs.NewSize = new ElvaRo.WPF.Charting.SizeFloat(newWidth, newHeight);
				annotationResizedByUserXYEventArgs.OldSize = ElvaRo.Common.InternalExtensions.InternalExtensions.ToSizeFloat(oldSize);
				annotationResizedByUserXYEventArgs.RadiusValueMax = radiusMax;
				annotationResizedByUserXYEventArgs.RadiusValueMin = radiusMin;
				m_resizedByUser(this, annotationResizedByUserXYEventArgs);
				cancelRendering = annotationResizedByUserXYEventArgs.CancelRendering;
			}
			if (cancelRendering)
			{
				flags |= 0x8000u;
			}
			OnPropertyChanged(this, this, flags, "");
		}

		internal override PointFloat GetTargetCoordinate(double minimum, double maximum, int sweepPageIndex = 0)
		{
			PointFloat result = default(PointFloat);
			// AxisValues targets need both axes and active page settings; otherwise (0, 0) is
			// returned. X can come back NaN from GetSegmentedXCoord when the value sits in a scale
			// break outside the axis range.
			if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
			{
				if (m_axisX == null || m_axisY == null || m_axisX.m_activePageSettings == null)
				{
					return result;
				}
				result.X = GetSegmentedXCoord(minimum, maximum, m_pnTargetAxisValues.m_dX, sweepPageIndex);
				result.Y = m_axisY.ValueToCoordNonDPI(m_pnTargetAxisValues.m_dY);
			}
			else
			{
				result.X = (float)m_targetScreenCoord.m_dX;
				result.Y = (float)m_targetScreenCoord.m_dY;
			}
			return result;
		}

		internal override bool IsAutoSized()
		{
			return m_sizing == AnnotationXYSizing.Automatic;
		}

		internal override PointFloat GetLocationCoordinate(double minimum, double maximum, int sweepPageIndex = 0)
		{
			PointFloat location = default(PointFloat);
			location.X = 0f;
			location.Y = 0f;
			PointFloat targetLocation = location;
			// Cleared first, so each branch below decides on its own whether the location counts
			// as in range for this call.
			rbquy = false;
			if (m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
			{
				if (m_axisX != null && m_axisY != null)
				{
					// Uses the chart-wide drawing extents unless the X axis has an active range,
					// in which case that range's rectangle and log limits are used instead.
					double scale = m_axisX.m_activePageSettings.XFactor;
					double width = m_Chart.rbixd;
					double left = m_Chart.rbjex;
					double right = m_Chart.rbixd - m_Chart.rbjez;
					double rangeStart = m_axisX.m_dLogMinimum;
					double rangeEnd = m_axisX.m_dLogMaximum;
					if (m_axisX.m_activeAxisRange != null)
					{
						width = m_axisX.m_activeAxisRange.DrawRectangle.Width;
						left = m_axisX.m_activeAxisRange.DrawRectangle.Left;
						right = m_axisX.m_activeAxisRange.DrawRectangle.Right;
						rangeStart = m_axisX.m_activeAxisRange.LogMinimum;
						rangeEnd = m_axisX.m_activeAxisRange.LogMaximum;
					}
					float xMinCoord = (float)m_axisX.ValueToCoordInSegment(minimum, rangeStart, rangeEnd, m_boundsAxisValues.m_dXMin, scale, width, left, right);
					float xMaxCoord = (float)m_axisX.ValueToCoordInSegment(minimum, rangeStart, rangeEnd, m_boundsAxisValues.m_dXMax, scale, width, left, right);
					float yMaxCoord = (float)m_axisY.ValueToCoordNonDPI(m_boundsAxisValues.m_dYMax);
					float yMinCoord = (float)m_axisY.ValueToCoordNonDPI(m_boundsAxisValues.m_dYMin);
					// XMin and XMax are checked separately; either being inside minimum..maximum
					// marks the box as in range and caches that edge's pixel.
					if (minimum <= m_boundsAxisValues.m_dXMin && m_boundsAxisValues.m_dXMin <= maximum)
					{
						rbquz = xMinCoord;
						rbquy = true;
					}
					if (minimum <= m_boundsAxisValues.m_dXMax && m_boundsAxisValues.m_dXMax <= maximum)
					{
						rbqva = xMaxCoord;
						rbquy = true;
					}
					if (m_axisY.m_bReversed)
					{
						yMaxCoord = m_axisY.ValueToCoordNonDPI(m_boundsAxisValues.m_dYMin);
						yMinCoord = m_axisY.ValueToCoordNonDPI(m_boundsAxisValues.m_dYMax);
					}
					// The location is the midpoint of the box. For example, XMin at pixel 100 and
					// XMax at 300 give X = 200.
					location.X = xMinCoord + (xMaxCoord - xMinCoord) / 2f;
					location.Y = yMinCoord + (yMaxCoord - yMinCoord) / 2f;
				}
			}
			else if (m_locationCoordSystem == CoordinateSystem.AxisValues)
			{
				if (m_axisX != null && m_axisY != null && m_axisX.m_activePageSettings != null)
				{
					location.X = GetSegmentedXCoord(minimum, maximum, m_locationAxisValues.m_dX, sweepPageIndex);
					location.Y = m_axisY.ValueToCoordNonDPI(m_locationAxisValues.m_dY);
					// In range only when the X value lies within minimum..maximum inclusive; Y is
					// not checked.
					rbquy = minimum <= m_locationAxisValues.m_dX && m_locationAxisValues.m_dX <= maximum;
				}
			}
			else if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
			{
				location.X = (float)m_pnLocationScreenCoords.m_dX;
				location.Y = (float)m_pnLocationScreenCoords.m_dY;
				rbquy = true;
			}
			else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
			{
				location = GetTargetCoordinate(minimum, maximum, sweepPageIndex);
				// The unshifted target is kept so that KeepVisible can rewrite the relative offset
				// after clamping.
				targetLocation = location;
				location.Y += (float)m_pnLocationRelativeOffset.Y;
				location.X += (float)m_pnLocationRelativeOffset.X;
				rbquy = true;
			}
			if (m_bKeepVisible && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_Chart.m_viewXY != null)
			{
				SizeFloat size = GetSizeInScreenCoordinates(minimum, maximum, sweepPageIndex);
				// Builds the box around the location, shifted by the anchor. Anchor 0.5 gives no
				// shift. Anchor X 0 with width 100 shifts by −50, so left becomes 0 and right 100,
				// and the box extends to the right of the location.
				float left = (0f - size.Width) / 2f;
				float top = (0f - size.Height) / 2f;
				float right = left + size.Width;
				float bottom = top + size.Height;
				float width = size.Width;
				float height = size.Height;
				float anchorOffsetX = (float)((m_pnAnchor.m_dX - 0.5) * (double)width);
				float anchorOffsetY = (float)((m_pnAnchor.m_dY - 0.5) * (double)height);
				left -= anchorOffsetX;
				right -= anchorOffsetX;
				top -= anchorOffsetY;
				bottom -= anchorOffsetY;
				// The four corners are rotated by the annotation angle and then moved to the
				// location. Their axis-aligned bounds are what gets clamped.
				double radian = MathRoutines.DegreesAsRadians(m_dAngle);
				PointFloat topLeft = MathRoutines.Rotate(new PointFloat(left, top), radian);
				PointFloat topRight = MathRoutines.Rotate(new PointFloat(right, top), radian);
				PointFloat bottomRight = MathRoutines.Rotate(new PointFloat(right, bottom), radian);
				PointFloat bottomLeft = MathRoutines.Rotate(new PointFloat(left, bottom), radian);
				topLeft.X += location.X;
				topLeft.Y += location.Y;
				topRight.X += location.X;
				topRight.Y += location.Y;
				bottomRight.X += location.X;
				bottomRight.Y += location.Y;
				bottomLeft.X += location.X;
				bottomLeft.Y += location.Y;
				PointFloat[] rotatedCorners = new PointFloat[4] { topLeft, topRight, bottomRight, bottomLeft };
				float minX = rotatedCorners[0].X;
				float minY = rotatedCorners[0].Y;
				float maxX = rotatedCorners[0].X;
				float maxY = rotatedCorners[0].Y;
				width = maxX - minX;
				height = maxY - minY;
				for (int i = 1; i < 4; i++)
				{
					minX = Math.Min(minX, rotatedCorners[i].X);
					maxX = Math.Max(maxX, rotatedCorners[i].X);
					minY = Math.Min(minY, rotatedCorners[i].Y);
					maxY = Math.Max(maxY, rotatedCorners[i].Y);
				}
				if (m_style == AnnotationStyle.RoundedCallout || m_style == AnnotationStyle.RoundedRectangle || m_style == AnnotationStyle.RoundedRectangleArrow || m_style == AnnotationStyle.Ellipse || m_style == AnnotationStyle.EllipseArrow)
				{
					// Rounded and elliptic shapes do not fill their rotated corners, so the bounds
					// shrink by radius × (|sin| + |cos| − 1) on each side. At 0° this is 0; at 45°
					// with radius 10 it is about 4.14 px.
					float roundingX = (float)((double)(int)m_iCornerRoundRadius * (Math.Abs(Math.Sin(radian)) + Math.Abs(Math.Cos(radian)) - 1.0));
					float roundingY = (float)((double)(int)m_iCornerRoundRadius * (Math.Abs(Math.Cos(radian)) + Math.Abs(Math.Sin(radian)) - 1.0));
					minX += roundingX;
					maxX -= roundingX;
					minY += roundingY;
					maxY -= roundingY;
				}
				width = maxX - minX;
				height = maxY - minY;
				maxX = minX + width;
				maxY = minY + height;
				// The bounds are pushed 1 px inside each margin. Right is checked after left and
				// bottom after top, so when the box is larger than the area, the right and bottom
				// limits win.
				if (minX < m_Chart.m_viewXY.m_iMarginLeft)
				{
					location.X = m_Chart.m_viewXY.m_iMarginLeft + width / 2f + 1f + anchorOffsetX;
				}
				if (m_Chart.rbixd - (float)m_Chart.m_viewXY.m_iMarginRight < maxX)
				{
					location.X = m_Chart.rbixd - (float)m_Chart.m_viewXY.m_iMarginRight - width / 2f - 1f + anchorOffsetX;
				}
				if (minY < m_Chart.m_viewXY.m_iMarginTop)
				{
					location.Y = m_Chart.m_viewXY.m_iMarginTop + height / 2f + 1f + anchorOffsetY;
				}
				if (m_Chart.rbixc - (float)m_Chart.m_viewXY.m_iMarginBottom < maxY)
				{
					location.Y = m_Chart.rbixc - (float)m_Chart.m_viewXY.m_iMarginBottom - height / 2f - 1f + anchorOffsetY;
				}
				if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
				{
					// The offset is rewritten so that the clamped position persists for relative
					// placement.
					m_pnLocationRelativeOffset.m_dX = location.X - targetLocation.X;
					m_pnLocationRelativeOffset.m_dY = location.Y - targetLocation.Y;
				}
			}
			return location;
		}

		private float GetSegmentedXCoord(double minimum, double maximum, double value, int sweepPageIndex = 0)
		{
			// Converts an X value to a pixel across segments. A value inside a visible segment,
			// and not within a scale break, maps inside that segment. Otherwise the first segment
			// starting at or after the value (scanning forward) and the last segment ending at or
			// before it (scanning backward) are recorded. Example: segments 0–10 and 20–30 with a
			// break at 15 give segmentAfter 20–30, so the result is its left edge, or its right
			// edge on a reversed axis.
			AxisRange segmentAfter = null;
			AxisRange segmentBefore = null;
			int lastIndex = 0;
			double scale = m_axisX.m_activePageSettings.XFactor;
			// sweepPageIndex 0 or less uses page 0; any higher value uses page 1. With an empty
			// list, lastIndex is −1, the loop is skipped and NaN is returned.
			lastIndex = ((sweepPageIndex <= 0) ? (m_axisX.m_segments.ListVisibleRangePage0.Count - 1) : (m_axisX.m_segments.ListVisibleRangePage1.Count - 1));
			ScaleBreak scaleBreak = m_axisX.FindScaleBreakAt(value);
			// A break that does not fit within the axis minimum..maximum makes the fallback return
			// NaN rather than snap to an edge.
			bool breakInRange = scaleBreak?.__Fit(m_axisX.m_dMinimum, m_axisX.m_dMaximum) ?? false;
			for (int i = 0; i <= lastIndex; i++)
			{
				AxisRange segment = ((sweepPageIndex <= 0) ? m_axisX.m_segments.ListVisibleRangePage0[i] : m_axisX.m_segments.ListVisibleRangePage1[i]);
				if (scaleBreak == null && segment.Minimum <= value && value <= segment.Maximum)
				{
					return (float)m_axisX.ValueToCoordInSegment(minimum, segment.LogMinimum, segment.LogMaximum, value, scale, segment.DrawRectangle.Width, segment.DrawRectangle.Left, segment.DrawRectangle.Right);
				}
				if (segmentAfter == null && value <= segment.Minimum)
				{
					segmentAfter = segment;
				}
				if (segmentBefore == null)
				{
					segment = ((sweepPageIndex <= 0) ? m_axisX.m_segments.ListVisibleRangePage0[lastIndex - i] : m_axisX.m_segments.ListVisibleRangePage1[lastIndex - i]);
					if (segment.Maximum <= value)
					{
						segmentBefore = segment;
					}
				}
			}
			// The following segment is preferred over the preceding one. With no break, the value
			// is extrapolated in that segment's scale.
			if (segmentAfter != null)
			{
				if (scaleBreak == null)
				{
					return (float)m_axisX.ValueToCoordInSegment(segmentAfter.Minimum, segmentAfter.LogMinimum, segmentAfter.LogMaximum, value, scale, segmentAfter.DrawRectangle.Width, segmentAfter.DrawRectangle.Left, segmentAfter.DrawRectangle.Right);
				}
				if (breakInRange)
				{
					if (!m_axisX.m_bReversed)
					{
						return segmentAfter.DrawRectangle.Left;
					}
					return segmentAfter.DrawRectangle.Right;
				}
				return float.NaN;
			}
			if (segmentBefore != null)
			{
				if (scaleBreak == null)
				{
					return (float)m_axisX.ValueToCoordInSegment(segmentBefore.Minimum, segmentBefore.LogMinimum, segmentBefore.LogMaximum, value, scale, segmentBefore.DrawRectangle.Width, segmentBefore.DrawRectangle.Left, segmentBefore.DrawRectangle.Right);
				}
				if (breakInRange)
				{
					if (!m_axisX.m_bReversed)
					{
						return segmentBefore.DrawRectangle.Right;
					}
					return segmentBefore.DrawRectangle.Left;
				}
				return float.NaN;
			}
			return float.NaN;
		}

		internal override SizeFloat GetSizeInScreenCoordinates(double minimum, double maximum, int sweepPageIndex = 0)
		{
			// Returns 0 × 0 for an unrecognized sizing mode, after breaking into an attached
			// debugger.
			SizeFloat result = default(SizeFloat);
			result.Width = 0f;
			result.Height = 0f;
			switch (m_sizing)
			{
			case AnnotationXYSizing.ScreenCoordinates:
				result.Width = (float)m_sizeScreenCoords.m_dWidth;
				result.Height = (float)m_sizeScreenCoords.m_dHeight;
				break;
			case AnnotationXYSizing.AxisValuesBoundaries:
				// Pixel spans are made positive, so reversed axes or swapped bounds still give a
				// non-negative size.
				result.Width = m_axisX.ValueToCoordPx(m_boundsAxisValues.m_dXMax, minimum, maximum) - m_axisX.ValueToCoordPx(m_boundsAxisValues.m_dXMin, minimum, maximum);
				if (result.Width < 0f)
				{
					result.Width = 0f - result.Width;
				}
				result.Height = m_axisY.ValueToCoordNonDPI(m_boundsAxisValues.m_dYMax) - m_axisY.ValueToCoordNonDPI(m_boundsAxisValues.m_dYMin);
				if (result.Height < 0f)
				{
					result.Height = 0f - result.Height;
				}
				break;
			case AnnotationXYSizing.Automatic:
				// Text is measured lazily, once, and only when it is visible and a renderer
				// exists. The result stays cached in m_rectTextMeasured.
				if (m_textStyle.m_bVisible && m_rectTextMeasured.IsEmpty && m_Chart.m_rd != null)
				{
					MeasureAnnotation(false);
				}
				if (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow)
				{
					TriangleAnnotationsAuto(m_rectTextMeasured, ref result);
				}
				else
				{
					// Example: measured text of 80 × 20 with padding 5 gives 90 × 30. A drop
					// shadow offset of (3, 3) then makes it 93 × 33, while HighContrast adds 2 px
					// to each dimension.
					result.Width = m_rectTextMeasured.Width + (float)(2 * m_iAutoSizePadding);
					result.Height = m_rectTextMeasured.Height + (float)(2 * m_iAutoSizePadding);
				}
				if (m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
				{
					result.Width += m_textStyle.m_shadow.m_offset.m_iX;
					result.Height += m_textStyle.m_shadow.m_offset.m_iY;
				}
				else if (m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
				{
					result.Width += 2f;
					result.Height += 2f;
				}
				break;
			default:
				Debugger.Break();
				break;
			}
			return result;
		}

		/// <summary>
		/// GDI counterpart of GetSizeInScreenCoordinates. It uses the plain ValueToCoord
		/// conversions, ignores any X range, measures with the GDI flag and does not check whether
		/// the text is visible.
		/// </summary>
		internal override SizeFloat GetSizeInScreenCoordinatesGDI()
		{
			SizeFloat result = default(SizeFloat);
			result.Width = 0f;
			result.Height = 0f;
			if (m_sizing == AnnotationXYSizing.ScreenCoordinates)
			{
				result.Width = (float)m_sizeScreenCoords.m_dWidth;
				result.Height = (float)m_sizeScreenCoords.m_dHeight;
			}
			else if (m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
			{
				result.Width = m_axisX.ValueToCoord(m_boundsAxisValues.m_dXMax) - m_axisX.ValueToCoord(m_boundsAxisValues.m_dXMin);
				if (result.Width < 0f)
				{
					result.Width = 0f - result.Width;
				}
				result.Height = m_axisY.ValueToCoord(m_boundsAxisValues.m_dYMax) - m_axisY.ValueToCoord(m_boundsAxisValues.m_dYMin);
				if (result.Height < 0f)
				{
					result.Height = 0f - result.Height;
				}
			}
			else if (m_sizing == AnnotationXYSizing.Automatic)
			{
				if (m_rectTextMeasured.IsEmpty && m_Chart.m_rdGDI != null)
				{
					MeasureAnnotation(true);
				}
				if (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow)
				{
					TriangleAnnotationsAuto(m_rectTextMeasured, ref result);
				}
				else
				{
					result.Width = m_rectTextMeasured.Width + (float)(2 * m_iAutoSizePadding);
					result.Height = m_rectTextMeasured.Height + (float)(2 * m_iAutoSizePadding);
				}
				if (m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
				{
					result.Width += m_textStyle.m_shadow.m_offset.m_iX;
					result.Height += m_textStyle.m_shadow.m_offset.m_iY;
				}
				else if (m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
				{
					result.Width += 2f;
					result.Height += 2f;
				}
			}
			return result;
		}

		internal bool rbqvg(int sweepPageIndex, int scrollMode, AxisRange segment = null)
		{
			// Decides whether any part of the annotation falls in the drawing area. It first makes
			// sure the view reference is set; with no chart it returns false.
			if (rbltd == null)
			{
				if (m_Chart != null)
				{
					SetNewParent(m_Chart.m_viewXY);
				}
				else
				{
					return false;
				}
				if (rbltd == null)
				{
					rbltd = m_Chart.m_viewXY;
				}
			}
			if (m_axisX == null)
			{
				SetNewParent(m_Chart.ViewXY);
			}
			if (rbltd == null)
			{
				return false;
			}
			float left = rbltd.m_iMarginLeft;
			float top = rbltd.m_iMarginTop;
			float right = m_Chart.rbixd - (float)rbltd.m_iMarginRight;
			float bottom = m_Chart.rbixc - (float)rbltd.m_iMarginBottom;
			// scrollMode 2 narrows X to the primary or secondary range of the given sweep page.
			// Otherwise, a given segment supplies the whole test rectangle.
			if (scrollMode == 2)
			{
				if (m_axisX == null)
				{
					return false;
				}
				if (sweepPageIndex == 0)
				{
					left = m_axisX.m_rectPrimaryRange.Left;
					right = m_axisX.m_rectPrimaryRange.Right;
				}
				else
				{
					left = m_axisX.m_rectSecondaryRange.Left;
					right = m_axisX.m_rectSecondaryRange.Right;
				}
			}
			else if (segment != null)
			{
				left = segment.DrawRectangle.Left;
				top = segment.DrawRectangle.Top;
				right = segment.DrawRectangle.Right;
				bottom = segment.DrawRectangle.Bottom;
			}
			if (!m_bLimitInsideGraphMargins)
			{
				// With margin clipping off, the test area is the full chart height. Horizontally
				// it also spans the full chart, except in sweep mode with ClipWhenSweeping set.
				if (!m_bClipWhenXAxisSweeping || scrollMode < 2)
				{
					left = 0f;
					right = m_Chart.rbixd;
				}
				top = 0f;
				bottom = m_Chart.rbixc;
			}
			// A given segment's value range replaces the axis range for the coordinate
			// calculations.
			double minimum = ((m_axisX != null) ? m_axisX.m_dMinimum : double.NegativeInfinity);
			double maximum = ((m_axisX != null) ? m_axisX.m_dMaximum : double.NegativeInfinity);
			if (segment != null)
			{
				minimum = segment.Minimum;
				maximum = segment.Maximum;
			}
			Vector2[] vertices = new Vector2[4];
			PointFloat[] corners = new PointFloat[4];
			PointFloat location = GetLocationCoordinate(minimum, maximum, sweepPageIndex);
			SizeFloat size = GetSizeInScreenCoordinates(minimum, maximum, sweepPageIndex);
			// Only the corners from the shared shape calculation are used here; the other outputs
			// are discarded.
			CalculateShapeRenderingParameters(location, size, vertices, corners, out var _, out var _, out var _, out var _, out var _);
			// One pixel is added to width and height so that the right and bottom edges count as
			// inside.
			RectangleRD graphRect = new RectangleRD(left, top, right - left + 1f, bottom - top + 1f);
			// Consecutive pairs form the top, right, bottom and left edges of the area. The loop
			// below reads them two at a time.
			PointFloat[] graphEdges = new PointFloat[8]
			{
				new PointFloat(left, top),
				new PointFloat(right, top),
				new PointFloat(right, top),
				new PointFloat(right, bottom),
				new PointFloat(left, bottom),
				new PointFloat(right, bottom),
				new PointFloat(left, top),
				new PointFloat(left, bottom)
			};
			// The tests run from cheapest to most complete. First, any corner inside the area
			// means visible.
			for (int i = 0; i < corners.Length; i++)
			{
				if (graphRect.Contains(corners[i]))
				{
					return true;
				}
			}
			for (int j = 0; j < corners.Length; j++)
			{
				int toIndex = 0;
				int fromIndex = 0;
				// Walks the box outline as 0→1→3→2→0, pairing the corners across the box so that
				// each pair forms a side.
				switch (j)
				{
				case 0:
					fromIndex = 0;
					toIndex = 1;
					break;
				case 1:
					fromIndex = 1;
					toIndex = 3;
					break;
				case 2:
					fromIndex = 3;
					toIndex = 2;
					break;
				case 3:
					fromIndex = 2;
					toIndex = 0;
					break;
				}
				for (int k = 0; k < graphEdges.Length; k += 2)
				{
					int edgeEnd = k + 1;
					if (edgeEnd == graphEdges.Length)
					{
						edgeEnd = 0;
					}
					if (MathRoutines.LineIntersection(corners[fromIndex], corners[toIndex], graphEdges[k], graphEdges[edgeEnd], out var _))
					{
						return true;
					}
				}
			}
			// Covers a box that surrounds the area entirely: if any area edge point lies inside
			// the corners' bounding rectangle, the annotation counts as visible.
			RectangleRD cornerBounds = MathRoutines.BoundingRectagle(corners);
			for (int l = 0; l < graphEdges.Length; l++)
			{
				if (cornerBounds.Contains(graphEdges[l]))
				{
					return true;
				}
			}
			// When the box itself is not visible, only an enabled target, or the line leading to
			// it, can still make the annotation visible.
			if (!IsTargetEnabled())
			{
				return false;
			}
			PointFloat target;
			if (m_axisX != null)
			{
				target = GetTargetCoordinate(minimum, maximum, sweepPageIndex);
			}
			else
			{
				// With no X axis, a fixed 0..1 range is passed instead.
				target = GetTargetCoordinate(0.0, 1.0, sweepPageIndex);
			}
			if (m_bLimitInsideGraphMargins)
			{
				if (graphRect.Contains(target))
				{
					return true;
				}
			}
			else
			{
				// With clipping off, the area becomes the whole chart. Its four sides are rebuilt
				// in the same pair layout for the line test that follows.
				graphRect.X = 0f;
				graphRect.Y = 0f;
				graphRect.Width = m_Chart.rbixd;
				graphRect.Height = m_Chart.rbixc;
				if (graphRect.Contains(target))
				{
					return true;
				}
				graphEdges[0].X = graphRect.X;
				graphEdges[0].Y = graphRect.Y;
				graphEdges[1].X = graphRect.Width;
				graphEdges[1].Y = graphRect.Y;
				graphEdges[2].X = graphEdges[1].X;
				graphEdges[2].Y = graphEdges[1].Y;
				graphEdges[3].X = graphRect.Width;
				graphEdges[3].Y = graphRect.Height;
				graphEdges[4].X = graphEdges[3].X;
				graphEdges[4].Y = graphEdges[3].Y;
				graphEdges[5].X = graphRect.X;
				graphEdges[5].Y = graphRect.Height;
				graphEdges[6].X = graphEdges[5].X;
				graphEdges[6].Y = graphEdges[5].Y;
				graphEdges[7].X = graphEdges[0].X;
				graphEdges[7].Y = graphEdges[0].Y;
			}
			// Last check: does the segment from location to target cross any edge of the area?
			return MathRoutines.IntersectsWithAnyLineSegment(location, target, graphEdges);
		}

		protected override void HandleUserOverResizeNib()
		{
			base.HandleUserOverResizeNib();
			// A user resize needs an explicit size. An automatic size is therefore frozen at its
			// current value, and the sizing mode permanently becomes ScreenCoordinates.
			if (m_sizing == AnnotationXYSizing.Automatic)
			{
				SizeFloat size = GetSizeInScreenCoordinates(m_axisX.m_dMinimum, m_axisX.m_dMaximum);
				m_sizeScreenCoords.m_dWidth = size.Width;
				m_sizeScreenCoords.m_dHeight = size.Height;
				m_sizing = AnnotationXYSizing.ScreenCoordinates;
			}
			if (m_locationCoordSystem == CoordinateSystem.AxisValues)
			{
				// rbqpk is written only while the location uses AxisValues.
				rbqpk.X = m_locationAxisValues.m_dX;
				rbqpk.Y = m_locationAxisValues.m_dY;
			}
		}

		protected override void HandleUserOverTargetNib()
		{
			base.HandleUserOverTargetNib();
			// The target axis values are captured before the target is dragged.
			rbqpl.X = m_pnTargetAxisValues.m_dX;
			rbqpl.Y = m_pnTargetAxisValues.m_dY;
		}

		protected override void MoveValueLocationByUser(float x, float y, ElvaRo.WPF.Charting.PointFloat pnRenderLocationCoordOnButtonDown)
		{
			// New pixel = pixel at button down + pointer movement. For example, down at 200 with
			// the pointer moving from 210 to 250 gives 240. When the axis has enabled scale
			// breaks, the conversion skips the breaks.
			if (m_bAllowSecondaryDragging != 0)
			{
				if (m_axisX != null)
				{
					if (m_axisX.HasEnabledScaleBreaks())
					{
						m_locationAxisValues.m_dX = m_axisX.CoordToValueWithBreaks((int)(pnRenderLocationCoordOnButtonDown.X + (x - m_pnMouseDownCoord.X)));
					}
					else
					{
						m_axisX.CoordToValuePx((int)(pnRenderLocationCoordOnButtonDown.X + (x - m_pnMouseDownCoord.X)), out m_locationAxisValues.m_dX);
					}
				}
				if (m_axisY != null)
				{
					m_axisY.CoordToValueNonDPI(pnRenderLocationCoordOnButtonDown.Y + (y - m_pnMouseDownCoord.Y), out m_locationAxisValues.m_dY);
				}
			}
		}

		protected override void MoveTargetLocationByUser(float x, float y, ElvaRo.WPF.Charting.PointFloat vButtonDownFromTargetRenderCenter)
		{
			// Does nothing unless target moving by mouse is allowed. A conversion that fails
			// leaves the old axis value unchanged.
			if (!m_bAllowTargetMoveByMouse)
			{
				return;
			}
			if (m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
			{
				// The offset between the pointer and the target centre is subtracted so the target
				// does not jump to the pointer.
				if (m_axisX != null && m_axisX.CoordToValuePx((int)(x - vButtonDownFromTargetRenderCenter.X), out var value))
				{
					m_pnTargetAxisValues.m_dX = value;
				}
				if (m_axisY != null && m_axisY.CoordToValueNonDPI(y - vButtonDownFromTargetRenderCenter.Y, out var value2))
				{
					m_pnTargetAxisValues.m_dY = value2;
				}
			}
			else
			{
				// Screen-coordinate targets take the raw pointer position without subtracting that
				// offset.
				m_targetScreenCoord.m_dX = x;
				m_targetScreenCoord.m_dY = y;
			}
		}

		protected override void AdjustLocationAxisValueByUser(int sweepPageIndex)
		{
			PointFloat offset = default(PointFloat);
			offset.X = 0f;
			offset.Y = 0f;
			// Pages 0 and below use the page-0 position captured at mouse down, page 1 uses its
			// own, and any other page keeps a zero offset.
			if (sweepPageIndex <= 0)
			{
				offset = m_pnRenderLocationCoordOnMouseDown0;
			}
			else if (sweepPageIndex == 1)
			{
				offset = m_pnRenderLocationCoordOnMouseDown1;
			}
			// Each axis value is written only when its conversion succeeds, so a drag outside a
			// convertible range keeps the last value.
			if (m_axisX.CoordToValuePx(m_itemDragOffsetX + (int)offset.X, out var value))
			{
				m_locationAxisValues.m_dX = value;
			}
			if (m_axisY.CoordToValueNonDPI(m_itemDragOffsetY + offset.Y, out var value2))
			{
				m_locationAxisValues.m_dY = value2;
			}
		}

		protected override int DetectPositionOverSweepPageIndex(int x)
		{
			int result = -1;
			if (m_axisX != null)
			{
				// −1 means the coordinate is on neither sweep page. With no X axis, page 0 is
				// always returned.
				result = m_axisX.GetSweepPageIndexFromCoordinate(x);
				if (result == -1 && !m_bLimitInsideGraphMargins)
				{
					result = 0;
				}
			}
			else
			{
				result = 0;
			}
			return result;
		}

		internal override bool SetNewParent(IChartNodeInt parent)
		{
			// Reparents the children. The result reports changes from the base and the axis value
			// objects, but not from the text style.
			bool changed = base.SetNewParent(parent);
			if (m_locationAxisValues != null)
			{
				changed |= m_locationAxisValues.SetNewParent(this);
			}
			if (m_boundsAxisValues != null)
			{
				changed |= m_boundsAxisValues.SetNewParent(this);
			}
			if (m_pnTargetAxisValues != null)
			{
				changed |= m_pnTargetAxisValues.SetNewParent(this);
			}
			if (m_textStyle != null)
			{
				m_textStyle.SetNewParent(this);
			}
			// A missing Y axis is resolved again from the stored index through the property. An
			// axis that is no longer in the view's list is dropped by assigning −1. Both paths go
			// through the setter, so a change raises a notification.
			if (m_axisY == null)
			{
				AssignYAxisIndex = m_iAssignYAxisIndex;
			}
			else if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_Chart.m_viewXY != null && m_Chart.m_viewXY.m_listYAxes != null && m_Chart.m_viewXY.m_listYAxes.IndexOf(m_axisY) < 0)
			{
				AssignYAxisIndex = -1;
			}
			if (m_axisX == null)
			{
				AssignXAxisIndex = m_iAssignXAxisIndex;
				// If the setter left the X axis null and the stored index is non-negative, the
				// axis is taken from the list by direct indexing.
				if (m_iAssignXAxisIndex >= 0 && m_axisX == null && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_Chart.m_viewXY != null && m_Chart.m_viewXY.m_listXAxes != null)
				{
					m_axisX = m_Chart.m_viewXY.m_listXAxes[m_iAssignXAxisIndex];
				}
			}
			else if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_Chart, false) && m_Chart.m_viewXY != null && m_Chart.m_viewXY.m_listXAxes != null && m_Chart.m_viewXY.m_listXAxes.IndexOf(m_axisX) < 0)
			{
				AssignXAxisIndex = -1;
			}
			return changed;
		}

		internal override void RaiseLocationAxisValuesChangedByUserEvent(ref bool cancelRendering)
		{
			// The caller's cancel flag is passed in and the handler's answer is read back by ref.
			// With no subscriber, the flag stays unchanged.
			if (m_locationAxisValuesChangedByUser != null)
			{
				LocationAxisValuesChangedByUserXYEventArgs locationAxisValuesChangedByUserXYEventArgs = new LocationAxisValuesChangedByUserXYEventArgs();
				locationAxisValuesChangedByUserXYEventArgs.Annotation = this;
				locationAxisValuesChangedByUserXYEventArgs.CancelRendering = cancelRendering;
				locationAxisValuesChangedByUserXYEventArgs.XValue = m_locationAxisValues.m_dX;
				locationAxisValuesChangedByUserXYEventArgs.YValue = m_locationAxisValues.m_dY;
				m_locationAxisValuesChangedByUser(this, locationAxisValuesChangedByUserXYEventArgs);
				cancelRendering = locationAxisValuesChangedByUserXYEventArgs.CancelRendering;
			}
		}

		internal override void RaiseTargetChangedByUserEvent(ref bool cancelRendering)
		{
			// Same pass-in, read-back cancel handling, carrying the target axis values.
			if (m_targetChangedByUser != null)
			{
				TargetChangedByUserXYEventArgs targetChangedByUserXYEventArgs = new TargetChangedByUserXYEventArgs();
				targetChangedByUserXYEventArgs.Annotation = this;
				targetChangedByUserXYEventArgs.CancelRendering = cancelRendering;
				targetChangedByUserXYEventArgs.XValue = m_pnTargetAxisValues.m_dX;
				targetChangedByUserXYEventArgs.YValue = m_pnTargetAxisValues.m_dY;
				m_targetChangedByUser(this, targetChangedByUserXYEventArgs);
				cancelRendering = targetChangedByUserXYEventArgs.CancelRendering;
			}
		}

		public override string ToString()
		{
			if (m_strText == null)
			{
				return tawgm.rbqwg(76129);
			}
			return "";
		}

		internal void RebuildDrawData(AxisRange segment, int sweepPageIndex, bool onPrimaryFactory = false)
		{
			// The renderer checked depends on onPrimaryFactory: m_rdGDI when it is true, m_rd
			// otherwise. The method returns quietly when that renderer is missing.
			if (!onPrimaryFactory)
			{
				if (m_Chart == null || m_Chart.m_rd == null)
				{
					return;
				}
			}
			else if (m_Chart == null || m_Chart.m_rdGDI == null)
			{
				return;
			}
			double segmentMin = 0.0;
			double segmentMax = 0.0;
			PointFloat center = default(PointFloat);
			SizeFloat size = default(SizeFloat);
			float yMinCoord = m_axisY.ValueToCoordNonDPI(m_boundsAxisValues.m_dYMin);
			float yMaxCoord = m_axisY.ValueToCoordNonDPI(m_boundsAxisValues.m_dYMax);
			// The two Y pixels are ordered so that yMinCoord is the smaller one, whatever the axis
			// direction.
			if (yMaxCoord < yMinCoord)
			{
				float swap = yMaxCoord;
				yMaxCoord = yMinCoord;
				yMinCoord = swap;
			}
			rbquy = false;
			AxisRange minSegment = null;
			AxisRange maxSegment = null;
			ScaleBreak minBreak = m_axisX.FindScaleBreakAt(m_boundsAxisValues.m_dXMin);
			ScaleBreak maxBreak = m_axisX.FindScaleBreakAt(m_boundsAxisValues.m_dXMax);
			bool minBreakInRange = minBreak?.__Fit(m_axisX.m_dMinimum, m_axisX.m_dMaximum) ?? false;
			bool maxBreakInRange = maxBreak?.__Fit(m_axisX.m_dMinimum, m_axisX.m_dMaximum) ?? false;
			System.Collections.Generic.List<AxisRange> segments = ((sweepPageIndex == 0) ? m_axisX.m_segments.ListVisibleRangePage0 : m_axisX.m_segments.ListVisibleRangePage1);
			// Bounds that fall in a scale break skip the segment search. XMax is searched from the
			// last segment backward and XMin from the first forward. A segment that contains the
			// bound wins; otherwise the first segment met that starts below XMax, or ends above
			// XMin, is taken.
			if (minBreak == null || maxBreak == null)
			{
				if (segments != null)
				{
					int lastIndex = segments.Count - 1;
					for (int i = 0; i <= lastIndex; i++)
					{
						if (maxBreak == null)
						{
							AxisRange candidate = segments[lastIndex - i];
							if ((candidate.Minimum <= m_boundsAxisValues.m_dXMax && m_boundsAxisValues.m_dXMax <= candidate.Maximum) || (maxSegment == null && candidate.Minimum < m_boundsAxisValues.m_dXMax))
							{
								maxSegment = candidate;
							}
						}
						if (minBreak == null)
						{
							AxisRange candidate2 = segments[i];
							if ((candidate2.Minimum <= m_boundsAxisValues.m_dXMin && m_boundsAxisValues.m_dXMin <= candidate2.Maximum) || (minSegment == null && m_boundsAxisValues.m_dXMin < candidate2.Maximum))
							{
								minSegment = candidate2;
							}
						}
					}
				}
			}
			float xMinCoord = 0f;
			// A bound with no segment of its own borrows the other bound's segment, then the given
			// segment. A bound inside a break snaps to the nearest segment edge when the break
			// fits the axis range, and otherwise becomes NaN.
			if (minSegment != null)
			{
				xMinCoord = (float)m_axisX.ValueToCoordInSegment(minSegment.Minimum, minSegment.LogMinimum, minSegment.LogMaximum, m_boundsAxisValues.m_dXMin, m_axisX.m_activePageSettings.XFactor, minSegment.DrawRectangle.Width, minSegment.DrawRectangle.Left, minSegment.DrawRectangle.Right);
			}
			else if (minBreak == null)
			{
				if (maxSegment != null)
				{
					xMinCoord = (float)m_axisX.ValueToCoordInSegment(maxSegment.Minimum, maxSegment.LogMinimum, maxSegment.LogMaximum, m_boundsAxisValues.m_dXMin, m_axisX.m_activePageSettings.XFactor, maxSegment.DrawRectangle.Width, maxSegment.DrawRectangle.Left, maxSegment.DrawRectangle.Right);
				}
				else
				{
					xMinCoord = (float)m_axisX.ValueToCoordInSegment(segment.Minimum, segment.LogMinimum, segment.LogMaximum, m_boundsAxisValues.m_dXMin, m_axisX.m_activePageSettings.XFactor, segment.DrawRectangle.Width, segment.DrawRectangle.Left, segment.DrawRectangle.Right);
				}
			}
			else
			{
				if (minBreakInRange)
				{
					xMinCoord = GetNearestSegmentEdgeCoord(m_boundsAxisValues.m_dXMin);
				}
				else
				{
					xMinCoord = float.NaN;
				}
			}
			float xMaxCoord = 0f;
			if (maxSegment != null)
			{
				xMaxCoord = (float)m_axisX.ValueToCoordInSegment(maxSegment.Minimum, maxSegment.LogMinimum, maxSegment.LogMaximum, m_boundsAxisValues.m_dXMax, m_axisX.m_activePageSettings.XFactor, maxSegment.DrawRectangle.Width, maxSegment.DrawRectangle.Left, maxSegment.DrawRectangle.Right);
			}
			else if (maxBreak == null)
			{
				if (minSegment != null)
				{
					xMaxCoord = (float)m_axisX.ValueToCoordInSegment(minSegment.Minimum, minSegment.LogMinimum, minSegment.LogMaximum, m_boundsAxisValues.m_dXMax, m_axisX.m_activePageSettings.XFactor, minSegment.DrawRectangle.Width, minSegment.DrawRectangle.Left, minSegment.DrawRectangle.Right);
				}
				else
				{
					xMaxCoord = (float)m_axisX.ValueToCoordInSegment(segment.Minimum, segment.LogMinimum, segment.LogMaximum, m_boundsAxisValues.m_dXMax, m_axisX.m_activePageSettings.XFactor, segment.DrawRectangle.Width, segment.DrawRectangle.Left, segment.DrawRectangle.Right);
				}
			}
			else
			{
				if (maxBreakInRange)
				{
					xMaxCoord = GetNearestSegmentEdgeCoord(m_boundsAxisValues.m_dXMax);
				}
				else
				{
					xMaxCoord = float.NaN;
				}
			}
			// On a reversed X axis the pixels are swapped, so that xMinCoord stays the left edge.
			if (m_axisX.m_bReversed)
			{
				float swap2 = xMaxCoord;
				xMaxCoord = xMinCoord;
				xMinCoord = swap2;
			}
			// Drawn when both X edges are finite, or when an enabled target lies inside this
			// segment.
			rbquy = !float.IsNaN(xMinCoord) && !float.IsNaN(xMaxCoord);
			segmentMin = segment.Minimum;
			segmentMax = segment.Maximum;
			PointFloat target = GetTargetCoordinate(segmentMin, segmentMax, sweepPageIndex);
			bool targetVisible = IsTargetEnabled();
			if (targetVisible && IsInsideSegment(segment, target))
			{
				rbquy = true;
			}
			if (rbquy)
			{
				// Example: X from 100 to 300 and Y from 50 to 150 give centre (200, 100) and size
				// 200 × 100.
				center = new PointFloat((xMinCoord + xMaxCoord) / 2f, (yMinCoord + yMaxCoord) / 2f);
				size = new SizeFloat(xMaxCoord - xMinCoord, yMaxCoord - yMinCoord);
			}
			else
			{
				return;
			}
			bool secondVisible = true;
			bool firstVisible = true;
			// The two visibility flags are passed to the builder chosen by onPrimaryFactory, with
			// the same size given for both size arguments.
			CalculateDrawArrowAndMainBoxFlags(out firstVisible, out secondVisible, segmentMin, segmentMax, sweepPageIndex);
			if (!onPrimaryFactory)
			{
				BuildDrawData(sweepPageIndex, firstVisible, secondVisible, target, center, size, size);
			}
			else
			{
				BuildDrawDataGDI(sweepPageIndex, firstVisible, secondVisible, target, center, size, size);
			}
		}

		private bool IsInsideSegment(AxisRange segment, PointFloat point)
		{
			// All four bounds are inclusive.
			return segment.DrawRectangle.Left <= point.X && point.X <= segment.DrawRectangle.Right && segment.DrawRectangle.Top <= point.Y && point.Y <= segment.DrawRectangle.Bottom;
		}

		private float GetNearestSegmentEdgeCoord(double value)
		{
			// Looks for the page-0 segment edge nearest in value. A minimum edge maps to the left
			// pixel and a maximum edge to the right pixel, swapped on a reversed axis. Ties go to
			// the later edge, and 0 is returned when there are no segments.
			float result = 0f;
			double closest = double.MaxValue;
			for (int i = 0; i < m_axisX.m_segments.ListVisibleRangePage0.Count; i++)
			{
				double previousClosest = closest;
				AxisRange segment = m_axisX.m_segments.ListVisibleRangePage0[i];
				double distanceToStart = segment.Minimum - value;
				if (distanceToStart < 0.0)
				{
					distanceToStart = 0.0 - distanceToStart;
				}
				if (distanceToStart <= closest)
				{
					closest = distanceToStart;
					if (m_axisX.m_bReversed)
					{
						result = segment.DrawRectangle.Right;
					}
					else
					{
						result = segment.DrawRectangle.Left;
					}
				}
				double distanceToEnd = segment.Maximum - value;
				if (distanceToEnd < 0.0)
				{
					distanceToEnd = 0.0 - distanceToEnd;
				}
				if (distanceToEnd <= closest)
				{
					closest = distanceToEnd;
					if (m_axisX.m_bReversed)
					{
						result = segment.DrawRectangle.Left;
					}
					else
					{
						result = segment.DrawRectangle.Right;
					}
				}
				if (previousClosest < closest)
				{
					break;
				}
			}
			return result;
		}

		internal override void CalculateCoordinatesAndSizes(double minimum, double maximum, int sweepPageIndex, out PointFloat target, out PointFloat location, out SizeFloat size, out SizeFloat drawSize, bool fromStoredValues = false)
		{
			// The three results are computed first, so they are returned even when an axis is
			// missing.
			target = GetTargetCoordinate(minimum, maximum, sweepPageIndex);
			location = GetLocationCoordinate(minimum, maximum, sweepPageIndex);
			size = GetSizeInScreenCoordinates(minimum, maximum, sweepPageIndex);
			drawSize = size;
			if (m_axisX == null || m_axisY == null)
			{
				return;
			}
			// When not reading stored values, screen-positioned location and target are recorded
			// as axis values for the GDI path.
			if (!fromStoredValues)
			{
				if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
				{
					m_axisX.CoordToValuePx((int)location.X, out var value);
					m_axisY.CoordToValueNonDPI(location.Y, out var value2);
					m_pnLocationAsAxisValueForGDI.X = value;
					m_pnLocationAsAxisValueForGDI.Y = value2;
				}
				if (m_targetCoordSystem == AnnotationTargetCoordinates.ScreenCoordinates)
				{
					m_axisX.CoordToValuePx((int)target.X, out var value3);
					m_pnTargetLocationAsAxisValueForGDI.X = value3;
					m_axisY.CoordToValueNonDPI(target.Y, out var value4);
					m_pnTargetLocationAsAxisValueForGDI.Y = value4;
				}
				return;
			}
			// When reading stored values, the recorded axis values are turned back into pixels, so
			// screen-placed items follow the current axes. Relative placement instead refreshes
			// the stored target value.
			if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
			{
				location.X = m_axisX.ValueToCoordPx(m_pnLocationAsAxisValueForGDI.X);
				location.Y = m_axisY.ValueToCoordNonDPI(m_pnLocationAsAxisValueForGDI.Y);
			}
			else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
			{
				m_axisX.CoordToValuePx((int)target.X, out var value5);
				m_pnTargetLocationAsAxisValueForGDI.X = value5;
				m_axisY.CoordToValueNonDPI(target.Y, out var value6);
				m_pnTargetLocationAsAxisValueForGDI.Y = value6;
			}
			if (m_targetCoordSystem == AnnotationTargetCoordinates.ScreenCoordinates)
			{
				target.X = m_axisX.ValueToCoordPx(m_pnTargetLocationAsAxisValueForGDI.X);
				target.Y = m_axisY.ValueToCoordNonDPI(m_pnTargetLocationAsAxisValueForGDI.Y);
			}
		}
	}
}
