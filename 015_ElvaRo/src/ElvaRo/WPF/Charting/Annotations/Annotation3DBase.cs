using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using SharpDX;
using Matrix = SharpDX.Matrix;

using ElvaRo.WPF.Charting.Views;
using ElvaRo.WPF.Charting.Views.View3D;

using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.Annotations
{
	using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
	using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
    /// <summary>
    /// Annotation base class for 3D views.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("Annotation base class for 3D views.")]
	public class Annotation3DBase : AnnotationBase
    {
        #region Delegates

        /// <summary>
		/// The delegate to use for handlers that receive the ResizedByUser event.
		/// </summary>
        [System.ComponentModel.Description("The delegate to use for handlers that receive the ResizedByUser event.")]
		public delegate void ResizedByUserEventHandler(object sender, AnnotationResizedByUser3DBaseEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the TargetChangedByUser event.
        /// </summary>
        [System.ComponentModel.Description("The delegate to use for handlers that receive the TargetChangedByUser event.")]
        public delegate void TargetChangedByUserEventHandler(object sender, TargetChangedByUser3DEventArgs e);

        #endregion

        #region Constructors

        public Annotation3DBase()
        {
            Initialize();
        }

        internal Annotation3DBase(View3DBase owner)
            : base(owner)
        {
            Initialize();
        }

        void Initialize()
        {
            // Initialize runs from both constructors; m_aIsDrawDataDirty is null on a fresh object, so
            // the flag is only set when the base has already allocated it.
            if (m_aIsDrawDataDirty != null) m_aIsDrawDataDirty[0] = true;
            // Target and crosshair style always start non-null and owned by this annotation, so
            // later code reads m_pnTargetAxisValues without null checks.
            ResetTargetAxisValues(); ResetTargetCrosshairLineStyle();
        }

        /// <summary>
        /// Release the resources used by the object.
        /// Do not call Dispose from destructor.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Owned child objects are disposed only on the disposing path; the references are
            // cleared in both paths so a second Dispose finds nothing left to release.
            if (disposing)
            {
                if (m_pnTargetAxisValues != null)
                    m_pnTargetAxisValues.Dispose();
                if (m_pnOldTargetAxisValues != null)
                    m_pnOldTargetAxisValues.Dispose();
                if (m_pnOldSize != null)
                    m_pnOldSize.Dispose();
                if (m_lineStyleTargetCrosshair != null)
                    m_lineStyleTargetCrosshair.Dispose();
            }

            m_pnTargetAxisValues = null;
            m_pnOldTargetAxisValues = null;
            m_pnOldSize = null;
            m_lineStyleTargetCrosshair = null;

            base.Dispose(disposing);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Step size in axis units that one wheel notch moves the target along the pick ray; the
        /// sign comes from the wheel direction, not from this value.
        /// </summary>
        internal double m_dWheelChangeStep = 1;

        /// <summary>
        /// Signed step for the current wheel event, either +m_dWheelChangeStep or
        /// -m_dWheelChangeStep, consumed by ApplyWheelChangeOnTarget.
        /// </summary>
        [NonSerialized]
        internal double m_dWheelChange;

        /// <summary>
        /// Stores temporary value for this.size during move-resize operation by user.
        /// </summary>
        [NonSerialized]
        internal PointDoubleXYZ m_pnOldSize = new PointDoubleXYZ(null, 0, 0, 0);
        /// <summary>
        /// Stores temporary value for target axis value during move-target operation by user.
        /// </summary>
        [NonSerialized]
        internal PointDoubleXYZ m_pnOldTargetAxisValues = new PointDoubleXYZ(null, 0, 0, 0);

        internal PointDoubleXYZ m_pnTargetAxisValues;

        internal TargetCrossHair m_eTargetCrosshair;

        internal LineStyle m_lineStyleTargetCrosshair;

        internal Annotation3DSizing m_sizing;

        /// <summary>
        /// Projection of the target onto the axis walls, built by the annotation and drawn by the chart.
        /// </summary>
        [NonSerialized]
        internal ElvaRo.RenderingEngine.DrawData m_ddTargetProjection;


        [NonSerialized]
        private ResizedByUserEventHandler evResizedByUser;

        [NonSerialized]
        private TargetChangedByUserEventHandler evTargetChangedByUser;

        #endregion

        #region Events

		/// <summary>
		/// The event that occurs after the size of the annotation has been changed by user.
		/// The event is raised only from LightningChart control.
		/// </summary>
        [System.ComponentModel.Description("Annotation has been resized by user.")]
		public event ResizedByUserEventHandler ResizedByUser
        {
            add
            {
                ResizedByUserEventHandler original, prior, replacement;
                // Lock-free subscribe: combine onto a snapshot and publish with CompareExchange,
                // retrying if another thread changed the list in between.
                original = evResizedByUser;
                do
                {
                    prior = original;
                    replacement = (ResizedByUserEventHandler)Delegate.Combine(prior, value);
                    // CompareExchange returns the value it found; if that differs from prior,
                    // another add or remove won the race and the loop rebuilds from the newer
                    // list.
                    original = System.Threading.Interlocked.CompareExchange(ref evResizedByUser, replacement, prior);
                } while (original != prior);
            }
            remove
            {
                ResizedByUserEventHandler original, prior, replacement;
                // Same retry loop as add; Delegate.Remove returns null once the last handler is
                // gone, which the raise code treats as no subscribers.
                original = evResizedByUser;
                do
                {
                    prior = original;
                    replacement = (ResizedByUserEventHandler)Delegate.Remove(prior, value);
                    original = System.Threading.Interlocked.CompareExchange(ref evResizedByUser, replacement, prior);
                } while (original != prior);
            }
        }

        /// <summary>
        /// The event that occurs after the target has been changed by user.
        /// The event is raised only from LightningChart control.
        /// </summary>
        [System.ComponentModel.Description("Target has been changed by user.")]
        public event TargetChangedByUserEventHandler TargetChangedByUser
        {
            add
            {
                TargetChangedByUserEventHandler original, prior, replacement;
                // Lock-free subscribe, same pattern as ResizedByUser: retry until the combined
                // delegate replaces the exact snapshot it was built from.
                original = evTargetChangedByUser;
                do
                {
                    prior = original;
                    replacement = (TargetChangedByUserEventHandler)Delegate.Combine(prior, value);
                    original = System.Threading.Interlocked.CompareExchange(ref evTargetChangedByUser, replacement, prior);
                } while (original != prior);
            }
            remove
            {
                TargetChangedByUserEventHandler original, prior, replacement;
                // Lock-free unsubscribe; retries until the field still holds the list the removal
                // was computed from.
                original = evTargetChangedByUser;
                do
                {
                    prior = original;
                    replacement = (TargetChangedByUserEventHandler)Delegate.Remove(prior, value);
                    original = System.Threading.Interlocked.CompareExchange(ref evTargetChangedByUser, replacement, prior);
                } while (original != prior);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Target as axis values.
        /// </summary>
        [System.ComponentModel.Description("Target as axis values.")]
        public PointDoubleXYZ TargetAxisValues
        {
            get { return m_pnTargetAxisValues; }
            set
            {
                // Assigning null does not leave the target null; _setTargetAxisValues replaces it
                // with a new (0,0,0) point owned by this annotation.
                _setTargetAxisValues(value);

                // this is nothing but cheap trick for updating rendering :-) 
                OnPropertyChanged(this, this, 0, ""); 
            }
        }

        /// <summary>
        /// Target crosshair.
        /// </summary>
        [System.ComponentModel.Description("Show target location crosshair.")]
        public TargetCrossHair ShowTargetCrosshair
        {
            get { return m_eTargetCrosshair; }
            set
            {
                m_eTargetCrosshair = value;

                // this is nothing but cheap trick for updating rendering :-) 
                OnPropertyChanged(this, this, 0, ""); 
            }
        }

        /// <summary>
        /// Target crosshair line style.
        /// </summary>
        [System.ComponentModel.Description("Define target crosshair line style.")]
        public LineStyle TargetCrosshairLineStyle
        {
            get { return m_lineStyleTargetCrosshair; }
            set
            {
                _setTargetCrosshairLineStyle(value);

                //nothing but cheap trick for updating rendering :-) 
                OnPropertyChanged(this, this, 0, ""); 
            }
        }

        /// <summary>
        /// Sizing.
        /// </summary>
        [System.ComponentModel.Description("Annotation sizing type.")]
        public Annotation3DSizing Sizing
        {
            get { return m_sizing; }
            set
            {
                m_sizing = value;

                // this is nothing but cheap trick for updating rendering :-) 
                OnPropertyChanged(this, this, 0, ""); 
            }
        }

        
        /// <summary>
        /// Wheel change step.
        /// </summary>
        [System.ComponentModel.Description("Wheel change step.")]
        public double WheelChangeStep
        {
            get {return m_dWheelChangeStep;}
            set {m_dWheelChangeStep = value;}
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Moves the target of the selected annotation as by a mouse wheel step.
        /// </summary>
        /// <param name="change"></param>
        public void AdjustSelectedAnnotationTargetZ(int change)
        {
            // Goes through the same path as a real wheel event, so only the sign of change
            // matters; its magnitude is ignored by the override.
            HandleWheelStateChanged(change, UserInteractiveDeviceEventType.WheelScrolled);
        }

        #endregion

        #region Private methods

        void ResetTargetAxisValues()
        {
            m_pnTargetAxisValues = new PointDoubleXYZ(this, 0, 0, 0);
        }

        void ResetTargetCrosshairLineStyle()
        {
            // The replaced style is owned by this annotation, so it is disposed before a default
            // one takes its place.
            if (null != m_lineStyleTargetCrosshair)
                m_lineStyleTargetCrosshair.Dispose();

            m_lineStyleTargetCrosshair = new LineStyle(this);
        }

        void _setTargetAxisValues(PointDoubleXYZ pn)
        {
            // Dispose the old point only if it is a different object; assigning the current
            // instance again must not dispose the value being kept.
            if (null != m_pnTargetAxisValues && m_pnTargetAxisValues != pn)
                m_pnTargetAxisValues.Dispose();

            m_pnTargetAxisValues = pn;

            if (null != m_pnTargetAxisValues)
            {
                // The assigned point becomes a child of this annotation, so its changes are
                // reported here and it is disposed with it.
                m_pnTargetAxisValues.SetNewParent(this);
            }
            else
            {
                ResetTargetAxisValues(); // reset this.target axis values
            }
        }

        void _setTargetCrosshairLineStyle(LineStyle ln)
        {
            // Dispose the old style only when a different one is assigned; reassigning the same
            // instance keeps it alive.
            if (null != m_lineStyleTargetCrosshair && m_lineStyleTargetCrosshair != ln)
                m_lineStyleTargetCrosshair.Dispose();

            m_lineStyleTargetCrosshair = ln;

            if (null != m_lineStyleTargetCrosshair)
            {
                m_lineStyleTargetCrosshair.SetNewParent(this);
            }
            else
            {
                ResetTargetCrosshairLineStyle(); // reset target crosshair default line style.
            }
        }

        #endregion

        #region Internal methods

        protected virtual void ApplyWheelChangeOnTarget()
        {
        }

        internal void UpdateRenderData()
        {
            if (null == m_Parent)
                return;

            // The -1 arguments mean no explicit X/Y value is supplied; the crosshair is built
            // afterwards because it needs the target in axis values.
            RebuildDrawData(-1, -1, 0);

            // A crosshair is drawn only for axis-value targets; screen-coordinate targets have no
            // 3D point to extend lines through.
            if (TargetCrossHair.Off != m_eTargetCrosshair && (AnnotationTargetCoordinates.AxisValues == m_targetCoordSystem))
                CreateTargetCrosshairDrawData();
        }

        internal virtual void CreateTargetCrosshairDrawData()
        {
        }

        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // These scratch points are NonSerialized and come back null after deserialization, so
            // they are recreated here without an owner.
            m_pnOldSize = new PointDoubleXYZ(null, 0.0, 0.0, 0.0);
            m_pnOldTargetAxisValues = new PointDoubleXYZ(null, 0.0, 0.0, 0.0);
        }

        internal override PointFloat GetLocationCoordinate(double dXValue, double dYValue, int iSeriesIndex = 0)
        {
            PointFloat pnfValue = new PointFloat();

            return pnfValue;
        }

        internal override PointFloat GetTargetCoordinate(double dXValue, double dYValue, int iSeriesIndex = 0)
        {
            PointFloat pn = new PointFloat();
            return pn;
        }

        internal override SizeFloat GetSizeInScreenCoordinates(double dX, double dY, int iSeriesIndex = 0)
        {
            SizeFloat sz;
            sz.Width = 0;
            sz.Height = 0;

            // Without a renderer text cannot be measured, so the size is reported as zero.
            if (null == m_Chart)
                return sz;

            if (Annotation3DSizing.ScreenCoordinates == m_sizing)
            {
                sz.Width = (float)m_sizeScreenCoords.m_dWidth;
                sz.Height = (float)m_sizeScreenCoords.m_dHeight;
            }
            else if (Annotation3DSizing.Automatic == m_sizing)
            {
                // Text is measured once and cached in m_rectTextMeasured; the cache is reused while it is
                // non-empty.
                if (m_textStyle.m_bVisible && m_rectTextMeasured.IsEmpty && m_Chart.m_rd != null)
                {
                    m_rectTextMeasured = m_Chart.rbjbe(m_strText, m_textStyle.m_font);
                }

                if (AnnotationStyle.Triangle == m_style || AnnotationStyle.TriangleArrow == m_style)
                {
                    //special case, size calculation is specific for triangle.
                    //  Origin is at top left corner of holding rectangle but text should be aligned so that it looks like placed to center.
                    //  Therefore text size must be calculated first.
                    TriangleAnnotationsAuto(m_rectTextMeasured, ref sz);
                }
                else
                {
                    // Padding is added on both sides, e.g. text 80x20 with padding 4 gives 88x28.
                    sz.Width = m_rectTextMeasured.Width + 2 * m_iAutoSizePadding;
                    sz.Height = m_rectTextMeasured.Height + 2 * m_iAutoSizePadding;
                }

                if (TextShadowStyle.DropShadow == m_textStyle.m_shadow.m_style)
                {
                    // A drop shadow extends the box by its offset, e.g. offset (3,2) turns 88x28
                    // into 91x30.
                    sz.Width += m_textStyle.m_shadow.m_offset.m_iX;
                    sz.Height += m_textStyle.m_shadow.m_offset.m_iY;
                }
                else if (TextShadowStyle.HighContrast == m_textStyle.m_shadow.m_style)
                {
                    // High-contrast shadow adds a one-pixel rim on each side, hence 2 per
                    // dimension.
                    sz.Width += 2;
                    sz.Height += 2;
                }
            }
            return sz;
        }

        internal override SizeFloat GetSizeInScreenCoordinatesGDI()
        {
            SizeFloat sz;
            sz.Width = 0;
            sz.Height = 0;

            if (Annotation3DSizing.ScreenCoordinates == m_sizing)
            {
                // Change sz.Width from auto to actual pixel value
                sz.Width = (float)m_sizeScreenCoords.m_dWidth;
                // Change sz.Height from auto to actual pixel value
                sz.Height = (float)m_sizeScreenCoords.m_dHeight;
                // Explicit screen size returns at once without measuring text or adding shadow
                // margins.
                return sz;
            }

            if (Annotation3DSizing.Automatic == m_sizing)
            {
                // Unlike the overload above, m_Chart is dereferenced without a null check here,
                // so this path expects a renderer to be set.
                if (m_rectTextMeasured.IsEmpty && m_Chart.m_rd != null)
                    m_rectTextMeasured = m_Chart.rbjbe(m_strText, m_textStyle.m_font);

                if (AnnotationStyle.Triangle == m_style || AnnotationStyle.TriangleArrow == m_style)
                {
                    // special case, size calculation is specific for triangle.
                    // Origin is at top left corner of holding rectangle but text should be aligned so that it looks like placed to center.
                    // Therefore text size must be calculated first.
                    TriangleAnnotationsAuto(m_rectTextMeasured, ref sz);
                }
                else
                {
                    sz.Width = m_rectTextMeasured.Width + 2 * m_iAutoSizePadding;
                    sz.Height = m_rectTextMeasured.Height + 2 * m_iAutoSizePadding;
                }

                if (TextShadowStyle.DropShadow == m_textStyle.m_shadow.m_style)
                {
                    sz.Width = sz.Width + m_textStyle.m_shadow.m_offset.m_iX;
                    sz.Height = sz.Height + m_textStyle.m_shadow.m_offset.m_iY;
                }
                else if (TextShadowStyle.HighContrast == m_textStyle.m_shadow.m_style)
                {
                    sz.Width = sz.Width + 2;
                    sz.Height = sz.Height + 2;
                }
            }

            return sz;
        }

        internal override void RaiseTargetChangedByUserEvent(ref bool cancel)
        {
            // Handlers may set CancelRendering; the result is written back through cancel so the
            // caller can skip the redraw.
            if (evTargetChangedByUser != null)
            {
                // yes, there are targets attached to the event
                TargetChangedByUser3DEventArgs e = new TargetChangedByUser3DEventArgs();
                e.Annotation = this;
                e.CancelRendering = cancel;
                e.XValue = m_pnTargetAxisValues.m_dX;
                e.YValue = m_pnTargetAxisValues.m_dY;
                e.ZValue = m_pnTargetAxisValues.m_dZ;

                evTargetChangedByUser(this, e);

                cancel = e.CancelRendering;
            }
        }

        internal override void RaiseLocationAxisValuesChangedByUserEvent(ref bool cancel)
        {}

        internal override void AdjustSizeAndLocation( PointFloat pnfCenter, PointFloat[] pnfPolygon, SizeFloat sizeSelectedObject,
            PointFloat pnfLocationAxisOrScreenCoords, PointFloat pnfMouseCollision,
            float left, float top, float right, float bot, bool bRebuildPolygon = true)
        {
            // Angle and radius limits are reported as zero in the event arguments because this box
            // annotation has no angular extent.
            double dAngleSelectedObjectMin = 0, dAngleSelectedObjectMax = 0;	// not in use with box 3D annotation
            double dRadiusSelectedObjectMin = 0, dRadiusSelectedObjectMax = 0;	// not in use with box 3D annotation

            // be sure that width & height stay positive
            // so that's possible to resize object backwards.
            float fNewWidth = sizeSelectedObject.Width + bot + top;
            float fNewHeight = sizeSelectedObject.Height + left + right;
            // A negative result after dragging past the opposite edge is replaced by a 10-pixel
            // minimum instead of flipping the box.
            if (fNewWidth < 0) fNewWidth = 10;
            if (fNewHeight < 0) fNewHeight = 10;

            // pin it down to default
            m_sizing = Annotation3DSizing.ScreenCoordinates;

            // temporarily set new width height to control member variables
            m_sizeScreenCoords.m_dWidth = fNewWidth;
            m_sizeScreenCoords.m_dHeight = fNewHeight;

            // adjust location according to the anchor point and rotation
            SharpDX.Vector2 vAnchorAdjust = new SharpDX.Vector2(
                (float)(m_pnAnchor.m_dX * top - (1.0 - m_pnAnchor.m_dX) * bot),
                (float)(m_pnAnchor.m_dY * right - (1.0 - m_pnAnchor.m_dY) * left));

            // The shift is computed in the annotation's own frame and rotated by -m_dAngle degrees
            // into screen space.
            SharpDX.Matrix matRotation = SharpDX.Matrix.RotationZ( -(float)(Math.PI * m_dAngle / 180));       // angle in radians
            vAnchorAdjust = SharpDX.Vector2.TransformCoordinate(vAnchorAdjust, matRotation);

            // The pie subclass keeps its own location system in a field that hides the base one,
            // so both must be set to screen coordinates.
            if (this is Annotation3DPie)
                ((Annotation3DPie)this).m_locationCoordSystem = CoordinateSystem3DPie.ScreenCoordinates;

            m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;

            // Location is rebuilt from the mouse collision point plus the rotated anchor shift, so
            // the opposite edge stays in place.
            m_pnLocationScreenCoords.m_dX = pnfMouseCollision.X + vAnchorAdjust.X;
            m_pnLocationScreenCoords.m_dY = pnfMouseCollision.Y + vAnchorAdjust.Y;

            // notify event
            uint uiUserResize = 0;	// nothing changed by user
            bool cancel = false;
            if (null != evResizedByUser)
            {
                AnnotationResizedByUser3DBaseEventArgs arg = new AnnotationResizedByUser3DBaseEventArgs();
                arg.AngleValueMax = dAngleSelectedObjectMax;
                arg.AngleValueMin = dAngleSelectedObjectMin;
                arg.Annotation = this;
                arg.CancelRendering = cancel;
                arg.NewSize = new ElvaRo.WPF.Charting.SizeFloat(fNewWidth, fNewHeight);
                arg.OldSize = sizeSelectedObject.ToChartType();
                arg.RadiusValueMax = dRadiusSelectedObjectMax;
                arg.RadiusValueMin = dRadiusSelectedObjectMin;

                evResizedByUser(this, arg);

                cancel = arg.CancelRendering;
            }

            if (cancel)
                uiUserResize |= 32768; // no redraw
            OnPropertyChanged(this, this, uiUserResize, "");
        }

        protected override void HandleUserOverResizeNib()
        {
            base.HandleUserOverResizeNib();

            if (null == m_pnOldSize) m_pnOldSize = new PointDoubleXYZ(this, 0, 0, 0);

            // pin it down to default
            if (Annotation3DSizing.Automatic == m_sizing)
            {
                // then calculate new value and pin it down to size in member variable
                //	in order to avoid 'jumping'
                SizeFloat szFloat = GetSizeInScreenCoordinates(-1, -1, 0);
                m_sizeScreenCoords.m_dWidth = szFloat.Width;
                m_sizeScreenCoords.m_dHeight = szFloat.Height;

                m_sizing = Annotation3DSizing.ScreenCoordinates;
            }
        }

        protected override void HandleUserOverTargetNib()
        {
            base.HandleUserOverTargetNib();

            if (null == m_pnOldTargetAxisValues) m_pnOldTargetAxisValues = new PointDoubleXYZ(this, 0, 0, 0);

            // save old value
            m_pnOldTargetAxisValues.m_dX = m_pnTargetAxisValues.m_dX;
            m_pnOldTargetAxisValues.m_dY = m_pnTargetAxisValues.m_dY;
            m_pnOldTargetAxisValues.m_dZ = m_pnTargetAxisValues.m_dZ;
        }

        protected override void MoveValueLocationByUser(float x, float y, ElvaRo.WPF.Charting.PointFloat pnRenderLocationCoordOnMouseDown)
        {
            double dAxisRange = 1;

            // The divisor is fixed at 1, so mouse deltas are used directly as pixel offsets from
            // the location at mouse-down.
            float xdiff = (float)((x - m_pnMouseDownCoord.X) / dAxisRange);

            float ydiff = (float)((y - m_pnMouseDownCoord.Y) / dAxisRange);

            m_pnLocationScreenCoords.m_dX = pnRenderLocationCoordOnMouseDown.X + xdiff;
            m_pnLocationScreenCoords.m_dY = pnRenderLocationCoordOnMouseDown.Y + ydiff;
        }

        internal override bool IsAutoSized()
        {
            return Annotation3DSizing.Automatic == m_sizing;
        }

        internal override bool SetNewParent(IChartNodeInt iOwner)
        {
            bool bDirty = base.SetNewParent(iOwner);

            if (m_pnTargetAxisValues != null)
                bDirty |= m_pnTargetAxisValues.SetNewParent(this);
            if (m_lineStyleTargetCrosshair != null)
                bDirty |= m_lineStyleTargetCrosshair.SetNewParent(this);
            if (m_pnLocationScreenCoords != null)
                bDirty |= m_pnLocationScreenCoords.SetNewParent(this);

            // Only the first owner is stored here; a later SetOwner call does not replace an
            // existing m_owner.
            if (null == m_Parent)
            {
                m_Parent = iOwner as View3DBase;
                bDirty = true;
            }

            if (bDirty)
            {
                // The dirty flag array is allocated lazily; on first allocation all flags start
                // false.
                if (null != m_aIsDrawDataDirty)
                    m_aIsDrawDataDirty[0] = true;
                else
                    m_aIsDrawDataDirty = new bool[2];
            }

            return bDirty;
        }

#endregion
    }
}
