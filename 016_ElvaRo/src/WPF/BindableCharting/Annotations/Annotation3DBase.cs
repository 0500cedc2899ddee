/*
 * Holds the shared state and behaviour of annotations drawn in 3D views: a target point in axis
 * values, a crosshair mode and line style, a sizing mode and a wheel step. Each of these is kept
 * both in a dependency property and in an internal field. The property-changed callbacks compare
 * the new value with the field, store it (disposing a replaced sub-object and re-owning the new
 * one), then invalidate the chart. Size queries return either a stored screen size or the measured
 * text plus padding and shadow. Mouse resizing switches sizing to screen coordinates, shifts the
 * location so the anchor stays put, and raises ResizedByUser; SetSubNodeOwners attaches children
 * and the owner view and marks draw data dirty.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;
using System;
using System.ComponentModel;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting.Annotations
{
	/// <summary>Annotation base class for 3D views.</summary>
	[TypeConverter(typeof(ElvaRo.WPF.BindableCharting.TypeConverters.GeneralTypeConverter))]
	[Description("Annotation base class for 3D views.")]
	[Serializable]
	public class Annotation3DBase : AnnotationBase
	{
		#region Fields

		/// <summary>
		/// Excluded from serialization, so after deserialization it holds the type default of zero.
		/// </summary>
		[NonSerialized]
		internal double m_dWheelSum;
		/// <summary>
		/// Backing field for TargetAxisValues. CreateTarget creates it owned by this annotation,
		/// and SetTargetAxisValues replaces it, disposing the previous point when it is a different
		/// object.
		/// </summary>
		internal PointDoubleXYZ m_pnTargetAxisValues;

		/// <summary>
		/// Mirror of ShowTargetCrosshair. RebuildDrawData skips crosshair geometry when this is
		/// Off.
		/// </summary>
		internal TargetCrossHair m_eTargetCrosshair;
		internal LineStyle m_lineStyleTargetCrosshair;
		/// <summary>
		/// Mirror of Sizing. ScreenCoordinates uses m_sizeScreenCoords and Automatic derives the
		/// size from the measured text; any other value makes the size queries return an empty
		/// size.
		/// </summary>
		internal Annotation3DSizing m_sizing;

		/// <summary>
		/// Starts at 1 regardless of the dependency property's default of 0, and changes only when
		/// WheelChangeStepChanged copies a new value into it.
		/// </summary>
		internal double m_dWheelChangeStep = 1;
		[NonSerialized]
		internal ElvaRo.RenderingEngine.DrawData m_ddTargetProjection;
		/// <summary>
		/// Mouse-down snapshots are excluded from serialization, so OnDeserialized recreates both
		/// of them.
		/// </summary>
		[NonSerialized]
		internal PointDoubleXYZ m_locationAxisValuesOnMouseDown = new PointDoubleXYZ(null, 0, 0, 0);//For user interactions. This does not XML save.
		[NonSerialized]
		internal PointDoubleXYZ m_pnTargetAxisValuesOnMouseDown = new PointDoubleXYZ(null, 0, 0, 0);

		#endregion Fields

		#region Constructors (2)

		/// <summary>Instantiates Annotation3DBase object.</summary>
		public Annotation3DBase()
		{
			Construct();
		}

		/// <summary>Instantiates Annotation3DBase object by owner.</summary>
		/// <param name="owner">Owner view. Assigning a visual 3D view object (not data).</param>
		internal Annotation3DBase(ElvaRo.WPF.BindableCharting.Views.View3D.View3DBase owner)
			: base(owner)
		{
			Construct();
		}

		#endregion Constructors

		/// <summary>
		/// Shared by both constructors. It marks the first draw-data slot dirty when the array
		/// already exists, then installs a fresh target point and crosshair line style.
		/// </summary>
		private void Construct()
		{
			if (this.m_aIsDrawDataDirty != null)
			{
				this.m_aIsDrawDataDirty[0] = true;
			}

			CreateTarget();
			CreateLineStyleCrosshair();
		}

		/// <summary>Invokes Dispose() procedure manually.</summary>
		/// <param name="disposing">If Disposing is FALSE then DLL disposer is active</param>
		protected override void Dispose(bool disposing)
		{
			// Child objects are disposed only on the explicit path; the fields are cleared on both
			// paths before the base class runs its own disposal.
			if (disposing)
			{
				if (this.m_pnTargetAxisValues != null)
				{
					this.m_pnTargetAxisValues.Dispose();
				}
				if (this.m_locationAxisValuesOnMouseDown != null)
				{
					this.m_locationAxisValuesOnMouseDown.Dispose();
				}

				if (this.m_pnTargetAxisValuesOnMouseDown != null)
				{
					this.m_pnTargetAxisValuesOnMouseDown.Dispose();
				}

				if (this.m_lineStyleTargetCrosshair != null)
				{
					this.m_lineStyleTargetCrosshair.Dispose();
				}
			}
			m_pnTargetAxisValues = null;
			m_locationAxisValuesOnMouseDown = null;
			m_pnTargetAxisValuesOnMouseDown = null;
			m_lineStyleTargetCrosshair = null;

			base.Dispose(disposing);
		}

		private void CreateTarget()
		{
			// The field is assigned before SetCurrentValue. The resulting TargetAxisValuesChanged
			// call therefore finds the field equal to the new value and returns without requesting
			// a redraw.
			this.m_pnTargetAxisValues = new PointDoubleXYZ(this, 0, 0, 0);
			this.SetCurrentValue(TargetAxisValuesProperty, this.m_pnTargetAxisValues);
		}

		private void CreateLineStyleCrosshair()
		{
			// Disposes any style held before, so it is not left alive once the field is replaced.
			if (this.m_lineStyleTargetCrosshair != null)
			{
				this.m_lineStyleTargetCrosshair.Dispose();
			}
			this.m_lineStyleTargetCrosshair = new LineStyle(this);
			// Same ordering as CreateTarget: the field is set first, so
			// TargetCrosshairLineStyleChanged returns early.
			this.SetCurrentValue(TargetCrosshairLineStyleProperty, this.m_lineStyleTargetCrosshair);
		}

		#region DependencyProperty declarations

		/// <summary>Gets and sets target axis values.
		/// Target is the point that the arrow or callout tip points to. This is a dependency property.</summary>
		[Description("Gets and sets target axis values. Target is the point that the arrow or callout tip points to. This is a dependency property.")]
		public PointDoubleXYZ TargetAxisValues { get { return (PointDoubleXYZ)GetValue(TargetAxisValuesProperty); } set { SetValue(TargetAxisValuesProperty, value); } }

		/// <summary>Gets and sets target location crosshair.
		/// This is a dependency property.</summary>
		[Description("Gets and sets target location crosshair. This is a dependency property.")]
		public TargetCrossHair ShowTargetCrosshair { get { return (TargetCrossHair)GetValue(ShowTargetCrosshairProperty); } set { SetValue(ShowTargetCrosshairProperty, value); } }

		/// <summary>Gets and sets target location crosshair. 
		/// This is a dependency property.</summary>
		[Description("Gets and sets target location crosshair. This is a dependency property.")]
		public LineStyle TargetCrosshairLineStyle { get { return (LineStyle)GetValue(TargetCrosshairLineStyleProperty); } set { SetValue(TargetCrosshairLineStyleProperty, value); } }

		/// <summary>Gets and sets annotation sizing type. 
		/// This is a dependency property.</summary>
		[Description("Gets and sets annotation sizing type. This is a dependency property.")]
		public Annotation3DSizing Sizing { get { return (Annotation3DSizing)GetValue(SizingProperty); } set { SetValue(SizingProperty, value); } }
		/// <summary>Gets and sets wheel change step. 
		/// This is a dependency property.</summary>
		[Description("Gets and sets wheel change step. This is a dependency property.")]
		public double WheelChangeStep { get { return (double)GetValue(WheelChangeStepProperty); } set { SetValue(WheelChangeStepProperty, value); } }

		/// <summary>Identifies the TargetAxisValues dependency property.</summary>
		public static readonly DependencyProperty TargetAxisValuesProperty = DependencyProperty.Register("TargetAxisValues", typeof(PointDoubleXYZ), typeof(Annotation3DBase), new PropertyMetadata(null, TargetAxisValuesChanged));

		/// <summary>Identifies the ShowTargetCrosshair dependency property.</summary>
		public static readonly DependencyProperty ShowTargetCrosshairProperty = DependencyProperty.Register("ShowTargetCrosshair", typeof(TargetCrossHair), typeof(Annotation3DBase), new PropertyMetadata(TargetCrossHair.Auto, ShowTargetCrosshairChanged));

		/// <summary>Identifies the TargetCrosshairLineStyle dependency property.</summary>
		public static readonly DependencyProperty TargetCrosshairLineStyleProperty = DependencyProperty.Register("TargetCrosshairLineStyle", typeof(LineStyle), typeof(Annotation3DBase), new PropertyMetadata(null, TargetCrosshairLineStyleChanged));

		/// <summary>Identifies the Sizing dependency property.</summary>
		public static readonly DependencyProperty SizingProperty = DependencyProperty.Register("Sizing", typeof(Annotation3DSizing), typeof(Annotation3DBase), new PropertyMetadata(Annotation3DSizing.Automatic, SizingChanged));
		/// <summary>Identifies the WheelChangeStep dependency property.</summary>
		public static readonly DependencyProperty WheelChangeStepProperty = DependencyProperty.Register("WheelChangeStep", typeof(double), typeof(Annotation3DBase), new PropertyMetadata((double)0, WheelChangeStepChanged));

		/// <summary>Called when Target has been changed.</summary>
		/// <param name="d">Source DependencyObject.</param>
		/// <param name="e">DependencyPropertyChangedEventArgs.</param>
		internal static void TargetAxisValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Annotation3DBase source = (Annotation3DBase)d;

			PointDoubleXYZ newXYZ = (PointDoubleXYZ)e.NewValue;


			// The field already holds the new value when the change comes from CreateTarget or
			// SetTargetAxisValues, so nothing more is done and no redraw is requested.
			if (source.m_pnTargetAxisValues == newXYZ)
				return;

			// A null value results in a new origin point rather than a null target.
			source.SetTargetAxisValues(newXYZ);

			source.InvalidateChart();

		}

		internal static void ShowTargetCrosshairChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Annotation3DBase source = (Annotation3DBase)d;
			var newValue = (TargetCrossHair)e.NewValue;
			// An unchanged mode returns early, so the chart is invalidated only on a real change.
			if (source.m_eTargetCrosshair == newValue)
				return;

			source.m_eTargetCrosshair = (TargetCrossHair)e.NewValue;

			source.InvalidateChart();

		}

		internal static void TargetCrosshairLineStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Annotation3DBase source = (Annotation3DBase)d;
			var newValue = (LineStyle)e.NewValue;

			// The field already equals the new value when the change comes from
			// CreateLineStyleCrosshair.
			if (source.m_lineStyleTargetCrosshair == newValue)
				return;

			// Disposes the previous style when it differs and adopts the new one; null is replaced
			// by a fresh default style.
			source.SetLineStyleTargetCrosshair(newValue);

			source.InvalidateChart();
		}

		internal static void SizingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Annotation3DBase a = (Annotation3DBase)d;
			var newValue = (Annotation3DSizing)e.NewValue;
			// An equal value returns early, which is the case after AdjustSizeAndLocation or
			// HandleUserOverResizeNib set m_sizing before the property.
			if (a.m_sizing == newValue)
				return;

			a.m_sizing = newValue;
			a.InvalidateChart();
		}

		internal static void WheelChangeStepChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			Annotation3DBase source = (Annotation3DBase)d;
			var newValue = (double)e.NewValue;
			// Exact double comparison: only a bit-for-bit equal step is treated as unchanged.
			if (source.m_dWheelChangeStep == newValue)
				return;

			source.m_dWheelChangeStep = newValue;
			source.InvalidateChart();
		}



		/// <summary>Occurs when annotation has been resized. Resizing is done by user interaction.</summary>
		[Description("Annotation has been resized by user.")]
		[field: NonSerialized]
		public event ResizedByUserEventHandler ResizedByUser;

		/// <summary>The delegate to use for handlers that receive the ResizedByUser event.</summary>
		[Description("The delegate to use for handlers that receive the ResizedByUser event.")]
		public delegate void ResizedByUserEventHandler(object sender, AnnotationResizedByUser3DBaseEventArgs e);

		/// <summary>Occurs when target has been changed. Changing is done by user interaction.</summary>
		[Description("Target has been changed by user.")]
		[field: NonSerialized]
		public event TargetChangedByUserEventHandler TargetChangedByUser;

		/// <summary>The delegate to use for handlers that receive the TargetChangedByUser event.</summary>
		[Description("The delegate to use for handlers that receive the TargetChangedByUser event.")]
		public delegate void TargetChangedByUserEventHandler(object sender, TargetChangedByUser3DEventArgs e);

		#endregion DependencyProperty declarations


		/// <summary>
		/// The method changes a target of the selected annotation, z-axis to be precise. Note that the z-axis has to be a varying scale axis.
		/// This method presents user interaction logic with a mouse wheel on the selected annotation.
		/// </summary>
		/// <param name="change">Mouse wheel delta. Normally 120 per scroll.</param>
		public void AdjustSelectedAnnotationTargetZ(int change)
		{
			// Forwards the raw wheel delta, for example 120 or -120 per notch, to the shared wheel
			// handler tagged as a scroll.
			HandleWheelStateChanged(change, UserInteractiveDeviceEventType.WheelScrolled);
		}

		/// <summary>
		/// Adopts a new target point. The old point is disposed only when it is a different object,
		/// so setting the same instance again keeps it usable. For a null value the old point is
		/// disposed, the field is cleared, and CreateTarget installs a new (0, 0, 0) point and
		/// writes it back to the property.
		/// </summary>
		private void SetTargetAxisValues(PointDoubleXYZ value)
		{
			if (this.m_pnTargetAxisValues != null && this.m_pnTargetAxisValues != value)
			{
				this.m_pnTargetAxisValues.Dispose();
			}
			this.m_pnTargetAxisValues = value;
			if (this.m_pnTargetAxisValues != null)
			{
				// Makes this annotation the owner of the incoming point, so its changes are
				// reported to this annotation.
				this.m_pnTargetAxisValues.SetSubNodeOwners(this);
			}
			else
			{
				CreateTarget();
			}
		}

		/// <summary>
		/// Same replace, dispose and re-own rules as SetTargetAxisValues, applied to the crosshair
		/// line style; null yields a new default style.
		/// </summary>
		private void SetLineStyleTargetCrosshair(LineStyle value)
		{
			if (this.m_lineStyleTargetCrosshair != null && this.m_lineStyleTargetCrosshair != value)
			{
				this.m_lineStyleTargetCrosshair.Dispose();
			}
			this.m_lineStyleTargetCrosshair = value;
			if (this.m_lineStyleTargetCrosshair != null)
			{
				this.m_lineStyleTargetCrosshair.SetSubNodeOwners(this);//NodeRecurse
			}
			else
			{
				CreateLineStyleCrosshair();
			}
		}

		/// <summary>This is main wheel adjustment method.
		/// Currently this will affect only the target.</summary>
		protected virtual void ApplyWheelChangeOnTarget()
		{

		}

		internal void RebuildDrawData()
		{
			// Without an owner view there is nothing to project into, so no draw data is built.
			if (m_ownerView == null)
				return;

			RebuildDrawData(-1, -1, 0);


			// Both Auto and On pass this test. The crosshair is rebuilt only when the target is
			// given in axis values.
			if (this.m_eTargetCrosshair != TargetCrossHair.Off)
			{
				if (this.m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues)
					RebuildTargetCrosshairDrawData();
			}
		}

		/// <summary>
		/// Empty here; derived annotation types put their crosshair geometry in this override.
		/// </summary>
		internal virtual void RebuildTargetCrosshairDrawData()
		{
		}

		/// <summary>Invoked when deserialization ends.
		/// This is used to initialize data that is not Serialized for the class.</summary>
		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// Recreated without an owner, matching the field initializers, because excluded fields
			// come back null after deserialization.
			m_locationAxisValuesOnMouseDown = new PointDoubleXYZ(null, 0, 0, 0);//For user interactions. This does not XML save.
			m_pnTargetAxisValuesOnMouseDown = new PointDoubleXYZ(null, 0, 0, 0);//For user interactions. This does not XML save.
		}

		#region Internal methods to override on implementation by types

		internal override ElvaRo.RenderingDefinitions.PointFloat GetLocationCoordinate(double xAxisMin, double xAxisMax, int sweepPageIndex = 0)
		{
			// Returns a default-constructed point; location coordinates are not computed this way
			// for 3D annotations.
			return new ElvaRo.RenderingDefinitions.PointFloat();//not supported
		}

		internal override ElvaRo.RenderingDefinitions.PointFloat GetTargetCoordinate(double xAxisMin, double xAxisMax, int sweepPageIndex = 0)
		{
			return new ElvaRo.RenderingDefinitions.PointFloat();//not supported
		}

		/// <summary>
		/// Gets size in screen coordinates.
		/// </summary>
		/// <param name="xAxisMin">Not supported on this type. Set to float.MinValue.</param>
		/// <param name="xAxisMax">Not supported on this type. Set to float.MaxValue.</param>
		/// <param name="sweepPageIndex">Not supported on this type. Set to 0.</param>
		internal override ElvaRo.RenderingDefinitions.SizeFloat GetSizeInScreenCoordinates(double xAxisMin, double xAxisMax, int sweepPageIndex = 0)
		{
			// Starts empty, so a missing chart or a sizing mode that is neither ScreenCoordinates
			// nor Automatic yields an empty size.
			ElvaRo.RenderingDefinitions.SizeFloat ret = new ElvaRo.RenderingDefinitions.SizeFloat();

			if (m_chart == null)
				return ret;

			if (m_sizing == Annotation3DSizing.ScreenCoordinates)
			{
				ret.Width = (float)m_sizeScreenCoords.m_dWidth;
				ret.Height = (float)m_sizeScreenCoords.m_dHeight;
			}
			else if (m_sizing == Annotation3DSizing.Automatic)
			{
				// Text is measured once and cached in m_rectTextMeasured. Later calls reuse the
				// cache for as long as it is non-empty, and measurement needs the chart's
				// rendering device.
				if (m_textStyle.m_bVisible && this.m_rectTextMeasured.IsEmpty)
				{
					if (m_chart.m_rd != null)
					{
						this.m_rectTextMeasured = m_chart.m_measureString(this.m_strText, this.m_textStyle.m_font);
					}
				}

				if ((this.m_style == AnnotationStyle.Triangle) || (this.m_style == AnnotationStyle.TriangleArrow))
				{
					TriangleAnnotationsAuto(this.m_rectTextMeasured, ref ret);
				}
				else
				{
					// Padding is added on every side. For example, text measured at 80 x 14 with
					// padding 5 gives 90 x 24.
					ret.Width = this.m_rectTextMeasured.Width + 2 * this.m_iAutoSizePadding;
					ret.Height = this.m_rectTextMeasured.Height + 2 * this.m_iAutoSizePadding;
				}
				// A drop shadow adds its offset, so the 90 x 24 example with offset (3, 3) becomes
				// 93 x 27. A high-contrast shadow adds 2 to each dimension instead.
				if (this.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
				{

					ret.Width = ret.Width + this.m_textStyle.m_shadow.m_offset.m_iX;
					ret.Height = ret.Height + this.m_textStyle.m_shadow.m_offset.m_iY;
				}
				else if (this.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
				{
					ret.Width = ret.Width + 2;
					ret.Height = ret.Height + 2;
				}
			}

			return ret;
		}

		internal override ElvaRo.RenderingDefinitions.SizeFloat GetSizeInScreenCoordinatesGDI()
		{
			// Same computation as GetSizeInScreenCoordinates. Unlike that method, it does not
			// check m_chart or text visibility before measuring.
			ElvaRo.RenderingDefinitions.SizeFloat ret = new ElvaRo.RenderingDefinitions.SizeFloat();

			if (m_sizing == Annotation3DSizing.ScreenCoordinates)
			{
				ret.Width = (float)m_sizeScreenCoords.m_dWidth;
				ret.Height = (float)m_sizeScreenCoords.m_dHeight;
			}
			else if (m_sizing == Annotation3DSizing.Automatic)
			{
				if (this.m_rectTextMeasured.IsEmpty && m_chart.m_rd != null)
				{
					this.m_rectTextMeasured = m_chart.m_measureString(this.m_strText, this.m_textStyle.m_font);
				}

				if ((this.m_style == AnnotationStyle.Triangle) || (this.m_style == AnnotationStyle.TriangleArrow))
				{
					TriangleAnnotationsAuto(this.m_rectTextMeasured, ref ret);
				}
				else
				{
					ret.Width = this.m_rectTextMeasured.Width + 2 * this.m_iAutoSizePadding;
					ret.Height = this.m_rectTextMeasured.Height + 2 * this.m_iAutoSizePadding;
				}
				if (this.m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
				{

					ret.Width = ret.Width + this.m_textStyle.m_shadow.m_offset.m_iX;
					ret.Height = ret.Height + this.m_textStyle.m_shadow.m_offset.m_iY;
				}
				else if (this.m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
				{
					ret.Width = ret.Width + 2;
					ret.Height = ret.Height + 2;
				}
			}

			return ret;
		}

		/// <summary>
		/// Raised only when there are subscribers. The handler receives the current target values,
		/// and any CancelRendering it sets is passed back through the ref parameter.
		/// </summary>
		internal override void RaiseTargetChangedByUserEvent(ref bool cancelRendering)
		{
			if (this.TargetChangedByUser != null)
			{
				TargetChangedByUser3DEventArgs parameters = new TargetChangedByUser3DEventArgs();
				parameters.Annotation = this;
				parameters.CancelRendering = cancelRendering;
				parameters.XValue = this.m_pnTargetAxisValues.m_dX;
				parameters.YValue = this.m_pnTargetAxisValues.m_dY;
				parameters.ZValue = this.m_pnTargetAxisValues.m_dZ;
				this.TargetChangedByUser(this, parameters);
				cancelRendering = parameters.CancelRendering;
			}
		}

		/// <summary>
		/// Empty: 3D annotations raise no location-changed event here.
		/// </summary>
		internal override void RaiseLocationAxisValuesChangedByUserEvent(ref bool cancelRendering)
		{

		}

		/// <summary>
		/// Simulates and sets size and location when user has resized an annotation by using mouse.
		/// </summary>
		internal override void AdjustSizeAndLocation(ElvaRo.RenderingDefinitions.PointFloat pnRenderLocationCoordOnMouseDown, ElvaRo.RenderingDefinitions.PointFloat[] mouseDownRenderCorners,
				ElvaRo.RenderingDefinitions.SizeFloat originalSize, ElvaRo.RenderingDefinitions.PointFloat centerPoint, ElvaRo.RenderingDefinitions.PointFloat originalLocation,
				float fDeltaUp, float fDeltaRight, float fDeltaDown, float fDeltaLeft, bool fireEvents = true)
		{
			// Angle and radius values are never computed for 3D annotations; they reach the
			// ResizedByUser arguments as zero.
			double dAngleValueMin = 0;
			double dAngleValueMax = 0;
			double dRadiusValueMin = 0;
			double dRadiusValueMax = 0;



			//Apply changes
			float newWidth = originalSize.Width + fDeltaLeft + fDeltaRight;
			// Deltas grow the size on the side they name. For example, a width of 100 with left
			// delta 20 and right delta 10 becomes 130.
			float newHeight = originalSize.Height + fDeltaUp + fDeltaDown;

			// Only a negative result is replaced by 10, and a zero result stays zero. For example,
			// 100 + (-60) + (-50) = -10 becomes 10.
			if (newWidth < 0)
				newWidth = 10;
			if (newHeight < 0)
				newHeight = 10;



			// A user resize always switches to explicit screen-size sizing. The field is set
			// before the property so SizingChanged returns early.
			m_sizing = Annotation3DSizing.ScreenCoordinates;
			this.SetCurrentValue(SizingProperty, m_sizing);
			m_sizeScreenCoords.m_dWidth = newWidth;
			m_sizeScreenCoords.m_dHeight = newHeight;
			m_sizeScreenCoords.UpdateDPValues();

			SharpDX.Vector2 anchorMovement;
			// Moves the location by the anchor's share of the growth so the anchored point stays
			// in place. With anchor X 0.5 and right delta 20, X moves by 0.5*20 = 10; with anchor
			// X 0, growth to the left by 20 moves it -20.
			anchorMovement.X = (float)(this.m_pnAnchor.m_dX * fDeltaRight - (1 - this.m_pnAnchor.m_dX) * fDeltaLeft);
			anchorMovement.Y = (float)(this.m_pnAnchor.m_dY * fDeltaDown - (1 - this.m_pnAnchor.m_dY) * fDeltaUp);

			// Rotates the movement by the negative of the annotation angle in degrees, so it
			// follows the annotation's rotated frame.
			SharpDX.Matrix rotationMatrixZ = SharpDX.Matrix.RotationZ((float)(-m_dAngle * System.Math.PI / 180.0));

			anchorMovement = SharpDX.Vector2.TransformCoordinate(anchorMovement, rotationMatrixZ);

			// The pie annotation keeps its own location coordinate system, which is also switched
			// to screen coordinates.
			if (this is Annotation3DPie)
				(this as Annotation3DPie).m_locationCoordSystem = CoordinateSystem3DPie.ScreenCoordinates;
			// set location negative delta - since the text anchor = defines where annotation is attached to at location
			m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
			m_pnLocationScreenCoords.m_dX = originalLocation.X + anchorMovement.X;
			m_pnLocationScreenCoords.m_dY = originalLocation.Y + anchorMovement.Y;

			m_pnLocationScreenCoords.UpdateDPValues();


			// Bit 15 (value 32768) is set only when a ResizedByUser handler asks to cancel
			// rendering. The flags are passed to ChildPropertyChanged.
			uint uiRebuildFlags = 0;

			bool cancelRendering = false;

			if (this.ResizedByUser != null)
			{
				AnnotationResizedByUser3DBaseEventArgs parameters = new AnnotationResizedByUser3DBaseEventArgs();

				parameters.AngleValueMax = dAngleValueMax;
				parameters.AngleValueMin = dAngleValueMin;
				parameters.Annotation = this;
				parameters.CancelRendering = cancelRendering;
				parameters.NewSize = new SizeFloat(newWidth, newHeight);
				parameters.OldSize = originalSize.ToSizeFloat();
				parameters.RadiusValueMax = dRadiusValueMax;
				parameters.RadiusValueMin = dRadiusValueMin;

				this.ResizedByUser(this, parameters);

				cancelRendering = parameters.CancelRendering;
			}

			if (cancelRendering)
				uiRebuildFlags = uiRebuildFlags | (1 << 15);


			this.ChildPropertyChanged(this, this, uiRebuildFlags, "");
		}

		/// <summary>
		/// Before a resize begins, an automatically sized annotation has its current computed size
		/// frozen into m_sizeScreenCoords. Resizing then starts from the size the user sees.
		/// </summary>
		protected override void HandleUserOverResizeNib()
		{
			base.HandleUserOverResizeNib();

			if (m_locationAxisValuesOnMouseDown == null)
			{
				m_locationAxisValuesOnMouseDown = new PointDoubleXYZ(this, 0, 0, 0);
			}

			if (m_sizing == Annotation3DSizing.Automatic)
			{
				// The x-axis range and page index are ignored by this type, so the extreme values
				// only fill the parameters.
				ElvaRo.RenderingDefinitions.SizeFloat size = GetSizeInScreenCoordinates(double.MinValue, double.MaxValue);//Automatic will be used

				m_sizeScreenCoords.m_dWidth = size.Width;
				m_sizeScreenCoords.m_dHeight = size.Height;
				m_sizing = Annotation3DSizing.ScreenCoordinates;
				this.m_sizeScreenCoords.UpdateDPValues();

				this.SetCurrentValue(SizingProperty, m_sizing);

			}
		}

		/// <summary>
		/// Copies the target values, not the reference, so later edits to the target leave the
		/// mouse-down snapshot intact while dragging.
		/// </summary>
		protected override void HandleUserOverTargetNib()
		{
			base.HandleUserOverTargetNib();

			if (m_pnTargetAxisValuesOnMouseDown == null)
			{
				m_pnTargetAxisValuesOnMouseDown = new PointDoubleXYZ(this, 0, 0, 0);
			}

			m_pnTargetAxisValuesOnMouseDown.m_dX = m_pnTargetAxisValues.m_dX;
			m_pnTargetAxisValuesOnMouseDown.m_dY = m_pnTargetAxisValues.m_dY;
			m_pnTargetAxisValuesOnMouseDown.m_dZ = m_pnTargetAxisValues.m_dZ;
		}


		#region Annotations interaction methods

		/// <summary>
		/// Location follows the mouse offset since mouse-down, with a scale of 1. For example,
		/// mouse-down at (100, 50), mouse now at (130, 40) and start location (200, 200) give (230,
		/// 190).
		/// </summary>
		protected override void MoveValueLocationByUser(float x, float y, ElvaRo.WPF.BindableCharting.PointFloat pnRenderLocationCoordOnMouseDown)
		{
			double scale = 1.0;

			float xDelta = (float)((x - this.m_pnMouseDownCoord.X) / scale);
			float yDelta = (float)((y - this.m_pnMouseDownCoord.Y) / scale);

			m_pnLocationScreenCoords.m_dX = pnRenderLocationCoordOnMouseDown.X + xDelta;
			m_pnLocationScreenCoords.m_dY = pnRenderLocationCoordOnMouseDown.Y + yDelta;

			this.m_pnLocationScreenCoords.UpdateDPValues();

		}

		#endregion Annotations interaction methods

		/// <summary>
		/// True only for Automatic sizing; ScreenCoordinates and any other value count as fixed.
		/// </summary>
		internal override bool IsAutoSized()
		{
			return m_sizing == Annotation3DSizing.Automatic;
		}

		/// <summary>
		/// ORs together the results from the base class and from each child, which are all re-owned
		/// by this annotation rather than by ownerNode.
		/// </summary>
		internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
		{
			bool bRet = base.SetSubNodeOwners(ownerNode);

			if (this.m_pnTargetAxisValues != null)
			{
				bRet = bRet | this.m_pnTargetAxisValues.SetSubNodeOwners(this);//NodeRecurse
			}

			if (this.m_lineStyleTargetCrosshair != null)
			{
				bRet = bRet | this.m_lineStyleTargetCrosshair.SetSubNodeOwners(this);//NodeRecurse
			}

			if (this.m_pnLocationScreenCoords != null)
			{
				bRet = bRet | this.m_pnLocationScreenCoords.SetSubNodeOwners(this);//NodeRecurse
			}

			// The owner view is adopted only when none is set. This counts as a change even if
			// ownerNode is not a 3D view and the cast gives null.
			if (m_ownerView == null)
			{
				this.m_ownerView = ownerNode as ElvaRo.WPF.BindableCharting.Views.View3D.View3DBase;
				bRet = true;
			}

			// On any change, the first draw-data slot is marked dirty. If the array is missing, a
			// two-slot array is allocated with both slots false.
			if (bRet)
			{

				if (this.m_aIsDrawDataDirty != null)
				{
					this.m_aIsDrawDataDirty[0] = true;
				}
				else
				{
					m_aIsDrawDataDirty = new bool[2];
				}
			}
			return bRet;
		}

		#endregion Internal methods to override on implementation by types
	}
}
