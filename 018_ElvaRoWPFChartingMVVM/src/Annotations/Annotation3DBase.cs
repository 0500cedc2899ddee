/*
 * Provides the shared base for annotations drawn in 3D chart views. It owns a target point in axis
 * values, a crosshair line style and a sizing mode, each kept both in a private field and in a WPF
 * dependency property. Each property callback copies the new value into its field, re-parents or
 * disposes owned sub-objects and invalidates the chart; code that creates a default object assigns
 * the field before calling SetCurrentValue, so the callback that follows sees no change and
 * returns. Grabbing a resize nib turns the automatic size into a fixed pixel size; angpy then
 * applies the edge changes, shifts the location to keep the anchor in place, raises ResizedByUser
 * and reports the change to the parent.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.RenderingDefinitions;
using SharpDX;

namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    /// <summary>
    /// Annotation base class for 3D views.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Annotation base class for 3D views.")]
    public class Annotation3DBase : AnnotationBase
    {
        internal ElvaRo.RenderingEngine.DrawData m_ddTargetProjection;
        // The chart's 3D annotation pass (LanneRen.View3DScene :495) reads it: false, so Auto shows the crosshair while dragged,
        // selected or released only.
        [NonSerialized]
        internal bool m_bShowCrosshairOnIdle;
        // View3D.MoveAndWheel :604 reads it: false.
        [NonSerialized]
        internal bool m_bPinCalloutDragEnabled;
        #region >--- Member variables ---
        /// <summary>
        /// Starts at 1 in this class. OnWheelChangeStepChanged overwrites it only when a different
        /// step is set through the dependency property.
        /// </summary>
        internal double m_dWheelChangeStep = 1;
        [NonSerialized]
        internal double m_dWheelValue;
        /// <summary>
        /// Owned target point in axis values. Only SetTargetAxisValues or CreateTargetAxisValues
        /// replace it, and the setter never leaves it null, so RaiseTargetChangedByUserEvent and
        /// HandleUserOverTargetNib read it without a null check.
        /// </summary>
        internal PointDoubleXYZ m_pnTargetAxisValues;
        /// <summary>
        /// Mirror of ShowTargetCrosshair. UpdateLocationAndCrosshair skips the crosshair update
        /// when it is Off.
        /// </summary>
        internal TargetCrossHair m_eTargetCrosshair;
        internal LineStyle m_lineStyleTargetCrosshair;
        /// <summary>
        /// Mirror of the Sizing property. Both angpy and HandleUserOverResizeNib force it to
        /// ScreenCoordinates, so that a user resize replaces any automatic size.
        /// </summary>
        internal Annotation3DSizing m_sizing;
        [NonSerialized]
        internal PointDoubleXYZ    m_pnResizeStartValues = new PointDoubleXYZ( null, 0, 0, 0 );
        [NonSerialized]
        internal PointDoubleXYZ    m_pnTargetOnMouseDown = new PointDoubleXYZ( null, 0, 0, 0 );
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_vTargetPosition;
        #endregion

        #region >--- Event / delegate declarations ---

        [Description("The delegate to use for handlers that receive the ResizedByUser event.")]
        public delegate void ResizedByUserEventHandler ( object sender, AnnotationResizedByUser3DBaseEventArgs e );
        [NonSerialized]
        private ResizedByUserEventHandler m_resizedByUser;
        [Description("Annotation has been resized by user.")]
        public event ResizedByUserEventHandler ResizedByUser
        {
            // Lock-free subscribe: reads the current delegate, builds the combined list, and
            // CompareExchange stores it only if the field still holds the value that was read. If
            // another thread changed the field in between, the loop retries with the newer value,
            // so no subscription is lost.
            add
            {
                ResizedByUserEventHandler handler = this.m_resizedByUser;
                ResizedByUserEventHandler handler2;
                do
                {
                    handler2 = handler;
                    ResizedByUserEventHandler value2 = (ResizedByUserEventHandler)Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.m_resizedByUser, value2, handler2);
                }
                while ((object)handler != handler2);
            }

            // Same compare-and-swap retry as add, but with Delegate.Remove. Removing a handler
            // that was never added leaves the list unchanged, and the loop still ends after one
            // pass.
            remove
            {
                ResizedByUserEventHandler handler = this.m_resizedByUser;
                ResizedByUserEventHandler handler2;
                do
                {
                    handler2 = handler;
                    ResizedByUserEventHandler value2 = (ResizedByUserEventHandler)Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.m_resizedByUser, value2, handler2);
                }
                while ((object)handler != handler2);
            }
        }


        [Description("The delegate to use for handlers that receive the TargetChangedByUser event.")]
        public delegate void TargetChangedByUserEventHandler ( object sender, TargetChangedByUser3DEventArgs e );
        [NonSerialized]
        private TargetChangedByUserEventHandler m_targetChangedByUser;
        [Description("Target has been changed by user.")]
        public event TargetChangedByUserEventHandler TargetChangedByUser
        {
            // Same compare-and-swap retry loop as ResizedByUser, applied to the
            // TargetChangedByUser delegate field.
            add
            {
                TargetChangedByUserEventHandler handler = this.m_targetChangedByUser;
                TargetChangedByUserEventHandler handler2;
                do
                {
                    handler2 = handler;
                    TargetChangedByUserEventHandler value2 = (TargetChangedByUserEventHandler)Delegate.Combine(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.m_targetChangedByUser, value2, handler2);
                }
                while ((object)handler != handler2);
            }

            remove
            {
                TargetChangedByUserEventHandler handler = this.m_targetChangedByUser;
                TargetChangedByUserEventHandler handler2;
                do
                {
                    handler2 = handler;
                    TargetChangedByUserEventHandler value2 = (TargetChangedByUserEventHandler)Delegate.Remove(handler2, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref this.m_targetChangedByUser, value2, handler2);
                }
                while ((object)handler != handler2);
            }
        }
        #endregion

        #region >--- Base class overrides ---
        #region >--- Constructors & destructors ---
        /// <summary>
        /// Annotation 3D base.
        /// </summary>
        internal Annotation3DBase ()
        {
            // The parameterless path also creates the owned sub-objects, so an annotation built
            // without a view still has a non-null target and crosshair style.
            Initialize();
        }

        /// <summary>
        /// Constructor for dependency properties and actual use. 
        /// Do not allow application to call this constructor. It must be internal!
        /// </summary>
        /// <param name="view">View to which the annotation belongs.</param>
        internal Annotation3DBase ( ElvaRo.WPF.ChartingMVVM.Views.View3D.View3DBase view ) : base( view )
        {
            Initialize();
        }

        private void Initialize ()
        {
            // The dirty-flag array may not exist yet at construction; SetSubNodeOwners allocates
            // it later. So the flag is set only when the array is present.
            if( m_aIsDrawDataDirty != null )
            {
                m_aIsDrawDataDirty[0] = true;
            }
            // Each create call assigns its field before SetCurrentValue, so the property callback
            // it triggers finds the field already equal and returns without disposing or
            // invalidating.
            CreateTargetAxisValues();
            CreateTargetCrosshairLineStyle();
        }

        /// <summary>
        /// Dispose 3D annotation.
        /// </summary>
        /// <param name="disposing">Disposing.</param>
        protected override void Dispose ( bool disposing )
        {
            // Owned sub-objects are disposed only on an explicit dispose. The fields are cleared
            // in both cases, so later property callbacks find null rather than a disposed object.
            if ( disposing )
            {
                if( m_pnTargetAxisValues != null )
                {
                    m_pnTargetAxisValues.Dispose();
                }
                if( m_pnResizeStartValues != null )
                {
                    m_pnResizeStartValues.Dispose();
                }
                if( m_pnTargetOnMouseDown != null )
                {
                    m_pnTargetOnMouseDown.Dispose();
                }
                if( m_lineStyleTargetCrosshair != null )
                {
                    m_lineStyleTargetCrosshair.Dispose();
                }
            }
            m_pnTargetAxisValues = null;
            m_pnResizeStartValues = null;
            m_pnTargetOnMouseDown = null;
            m_lineStyleTargetCrosshair = null;
            base.Dispose( disposing );
        }
        private void CreateTargetAxisValues ()
        {
            // Passing this as owner ties the new point to the annotation. The field is set first
            // so the SetCurrentValue callback returns early.
            m_pnTargetAxisValues = new PointDoubleXYZ( this, 0, 0, 0 );
            SetCurrentValue( TargetAxisValuesProperty, m_pnTargetAxisValues );
        }

        private void CreateTargetCrosshairLineStyle ()
        {
            // When called from SetTargetCrosshairLineStyle the field is already null here, so
            // nothing is disposed twice.
            if (m_lineStyleTargetCrosshair != null)
            {
                m_lineStyleTargetCrosshair.Dispose();
            }
            m_lineStyleTargetCrosshair = new LineStyle(this);
            SetCurrentValue(TargetCrosshairLineStyleProperty, m_lineStyleTargetCrosshair);
        }
        #endregion

        #region >--- Event handling ---
        /// <summary>
        /// Handle change of wheel state.
        /// </summary>
        /// <param name="change">Positive or negative step to change the wheel value.</param>
        public void AdjustSelectedAnnotationTargetZ ( int change )
        {
            // Routes a step of, say, +1 or -1 through the shared wheel handling, as if the mouse
            // wheel had scrolled. How the step changes the target is decided there and in
            // ApplyWheelChangeOnTarget.
            HandleWheelStateChanged( change, UserInteractiveDeviceEventType.WheelScrolled );
        }
        #endregion
        #endregion

        #region >--- Methods ---

        private void SetTargetAxisValues ( PointDoubleXYZ value )
        {
            // The old point is disposed only when a different object replaces it. Setting the same
            // instance again must not dispose the value that is being kept.
            if( m_pnTargetAxisValues != null && m_pnTargetAxisValues != value )
            {
                m_pnTargetAxisValues.Dispose();
            }
            m_pnTargetAxisValues = value;
            if( m_pnTargetAxisValues != null )
            {
                m_pnTargetAxisValues.SetSubNodeOwners( this );
            }
            else
            {
                // Null is never stored for long: a fresh zero point is created and pushed back
                // into the property. As a result, setting TargetAxisValues to null resets the
                // target to (0,0,0).
                CreateTargetAxisValues();
            }
        }

        private void SetTargetCrosshairLineStyle ( LineStyle value )
        {
            // Same ownership rule as SetTargetAxisValues: dispose the replaced style only if it
            // differs, adopt the new one, and rebuild a default when null is set.
            if( m_lineStyleTargetCrosshair != null && m_lineStyleTargetCrosshair != value )
            {
                m_lineStyleTargetCrosshair.Dispose();
            }
            m_lineStyleTargetCrosshair = value;
            if( m_lineStyleTargetCrosshair != null )
            {
                m_lineStyleTargetCrosshair.SetSubNodeOwners( this );
            }
            else
            {
                CreateTargetCrosshairLineStyle();
            }
        }

        /// <summary>
        /// Apply wheel change on target value.
        /// </summary>
        protected virtual void ApplyWheelChangeOnTarget ()
        {
        }
        internal void UpdateLocationAndCrosshair ()
        {
            // With no owning 3D view there is nothing to project into, so the method neither
            // rebuilds nor updates the crosshair.
            if (m_owner == null)
            {
                return;
            }
            RebuildDrawData( -1, -1, 0 );
            // The crosshair is recomputed only when it is not switched off and the target is given
            // in axis values. With any other target coordinate system the crosshair is not updated
            // here.
            if ( m_eTargetCrosshair != TargetCrossHair.Off && m_targetCoordSystem == AnnotationTargetCoordinates.AxisValues )
            {
                UpdateTargetCrosshair();
            }
        }

        /// <summary>
        /// Update target crosshair on internal target location properties changed. 
        /// </summary>
        internal virtual void UpdateTargetCrosshair ()
        {
        }

        /// <summary>
        /// OnDeserialized allows the certain member variables to be initialized on deserializing stage, otherwise 
        /// on many operations, because of null references will crash.
        /// </summary>
        /// <param name="context">Streaming context.</param>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized ( System.Runtime.Serialization.StreamingContext context )
        {
            // Binary deserialization does not run field initializers, so the two NonSerialized
            // scratch points would otherwise stay null. They are recreated without an owner, as in
            // their declarations.
            m_pnResizeStartValues = new PointDoubleXYZ( null, 0, 0, 0 );
            m_pnTargetOnMouseDown = new PointDoubleXYZ( null, 0, 0, 0 );
        }

        /// <summary> 3D annotation doesn't support this method.</summary>
        internal override PointFloat GetLocationCoordinate ( double x, double y, int channelIndex = 0 )
        {
            // Returns a default (0,0) point whatever inputs it gets, because 3D placement does not
            // use this 2D mapping.
            return new PointFloat();
        }
        internal override PointFloat GetTargetCoordinate ( double x, double y, int channelIndex = 0 )
        {
            return new PointFloat();
        }
        /// <summary>
        /// The x, y and channel arguments are ignored. The result depends only on the sizing mode,
        /// the cached text rectangle and the shadow style, and it is 0x0 when no chart is attached
        /// or the mode is neither ScreenCoordinates nor Automatic.
        /// </summary>
        internal override SizeFloat GetSizeInScreenCoordinates ( double x, double y, int channelIndex = 0 )
        {
            SizeFloat ret = new SizeFloat { Width = 0, Height = 0 };
            if (m_chart == null)
            {
                return ret;
            }
            if ( m_sizing == Annotation3DSizing.ScreenCoordinates )
            {
                ret.Width = ( float )m_sizeScreenCoords.m_dWidth;
                ret.Height = ( float )m_sizeScreenCoords.m_dHeight;
            }
            else
            {
                if( m_sizing == Annotation3DSizing.Automatic )
                {
                    // The text is measured only once, while the cached rectangle is still empty,
                    // and only if the text is visible and the chart has a renderer. Invisible text
                    // keeps an empty rectangle, so only padding and shadow remain.
                    if( m_textStyle.m_bVisible && m_rectText.IsEmpty && m_chart.m_rd != null )
                    {
                        m_rectText = m_chart.amxcp( m_strText, m_textStyle.m_fontIndexer );
                    }
                    if ( m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow )
                    {
                        recalcAutoSize( m_rectText, ref ret );
                    }
                    else
                    {
                        // Example: text of 80x20 pixels with padding 5 gives 90x30, since the
                        // padding is added on both sides.
                        ret.Width = m_rectText.Width + 2 * m_iAutoSizePadding;
                        ret.Height = m_rectText.Height + 2 * m_iAutoSizePadding;
                    }
                    // A drop shadow grows the box by its offset: a (3,2) offset turns 90x30 into
                    // 93x32. High-contrast text adds one pixel on each side instead.
                    if( m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow )
                    {
                        ret.Width += m_textStyle.m_shadow.m_offset.m_iX;
                        ret.Height += m_textStyle.m_shadow.m_offset.m_iY;
                    }
                    else if( m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast )
                    {
                        ret.Width += 2;
                        ret.Height += 2;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Gets annotation size in pixels.
        /// </summary>
        /// <returns>Annotation width and height in pixels.</returns>
        internal override SizeFloat angpw ()
        {
            // Same calculation as GetSizeInScreenCoordinates, except that the text is measured
            // even when it is not visible, and no null check is made on the chart. It therefore
            // expects a chart to be attached whenever the sizing is Automatic.
            SizeFloat ret = new SizeFloat { Width = 0, Height = 0 };
            if( m_sizing == Annotation3DSizing.ScreenCoordinates )
            {
                ret.Width = ( float )m_sizeScreenCoords.m_dWidth;
                ret.Height = ( float )m_sizeScreenCoords.m_dHeight;
            }
            else
            {
                if ( m_sizing == Annotation3DSizing.Automatic )
                {
                    if( m_rectText.IsEmpty && m_chart.m_rd != null )
                    {
                        m_rectText = m_chart.amxcp( m_strText, m_textStyle.m_fontIndexer );
                    }
                    if( m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow )
                    {
                        recalcAutoSize( m_rectText, ref ret );
                    }
                    else
                    {
                        ret.Width = m_rectText.Width + 2 * m_iAutoSizePadding;
                        ret.Height = m_rectText.Height + 2 * m_iAutoSizePadding;
                    }
                    if( m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow )
                    {
                        ret.Width += m_textStyle.m_shadow.m_offset.m_iX;
                        ret.Height += m_textStyle.m_shadow.m_offset.m_iY;
                    }
                    else if( m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast )
                    {
                        ret.Width += 2;
                        ret.Height += 2;
                    }
                }
            }
            return ret;
        }

        internal override void RaiseTargetChangedByUserEvent ( ref bool cancelRendering )
        {
            // Event arguments are built only when there are subscribers. The cancel flag goes in
            // through the ref argument and comes back from the handlers, so any handler can stop
            // rendering for this change.
            if( m_targetChangedByUser != null )
            {
                TargetChangedByUser3DEventArgs e = new TargetChangedByUser3DEventArgs();
                e.Annotation = this;
                e.CancelRendering = cancelRendering;
                e.XValue = m_pnTargetAxisValues.m_dX;
                e.YValue = m_pnTargetAxisValues.m_dY;
                e.ZValue = m_pnTargetAxisValues.m_dZ;
                m_targetChangedByUser( this, e );
                cancelRendering = e.CancelRendering;
            }
        }

        internal override void RaiseLocationAxisValuesChangedByUserEvent ( ref bool cancelRendering )
        {
        }

        /// <summary>
        /// Update internal locations based on user actions on annotation nibs.
        /// </summary>
        /// <param name="location">New internal location in screen coords.</param>
        /// <param name="targetCoordinates">New internal target in axis values.</param>
        /// <param name="size">Size in screen coordinates when resizing started.</param>
        /// <param name="overTarget">Target location when down.</param>
        /// <param name="overLocation">Location location when down.</param>
        /// <param name="topChange">Change of the top edge.</param>
        /// <param name="rightChange">Change of the right edge.</param>
        /// <param name="bottomChange">Change of the bottom edge.</param>
        /// <param name="leftChange">Change of the left edge.</param>
        /// <param name="updateSize">Should update size or not.</param>
        internal override void angpy ( PointFloat location, PointFloat[] targetCoordinates, SizeFloat size, 
            PointFloat overTarget, PointFloat overLocation, float topChange, float rightChange, float bottomChange, float leftChange, bool updateSize = true )
        {
            // These four values are passed to ResizedByUser handlers as zero.
            double angleValueMin = 0, angleValueMax = 0, radiusValueMin = 0, radiusValueMax = 0;
            // The new width is the start width plus both edge changes. Example: width 100 with
            // left +20 and right +30 gives 150.
            float eatenW = size.Width + leftChange + rightChange;
            float eatenH = size.Height + topChange + bottomChange;
            // A negative result falls back to 10 pixels. Example: width 100 with left -30 and
            // right -90 gives -20, which becomes 10. A result of exactly 0 is kept.
            if( eatenW < 0 )
            {
                eatenW = 10;
            }
            if( eatenH < 0 )
            {
                eatenH = 10;
            }
            // A user resize always ends automatic sizing; the new pixel size is stored and pushed
            // into the Sizing property.
            m_sizing = Annotation3DSizing.ScreenCoordinates;
            SetCurrentValue( SizingProperty, m_sizing );
            m_sizeScreenCoords.m_dWidth = eatenW;
            m_sizeScreenCoords.m_dHeight = eatenH;
            m_sizeScreenCoords.RaiseDependenciesInternally();
            // Shifts the location in proportion to the anchor, so that the anchor point stays
            // fixed relative to the box. Example: anchor X 0.5, right +20 and left 0 give an X
            // shift of 0.5*20 - 0.5*0 = 10, half the growth. An anchor of 0 moves only with
            // left-edge changes.
            Vector2 wh = new Vector2(( float )(m_pnAnchor.m_dX * rightChange - ( 1 - m_pnAnchor.m_dX ) * leftChange),
                ( float )(m_pnAnchor.m_dY * bottomChange - ( 1 - m_pnAnchor.m_dY ) * topChange));
            // The shift is rotated by the negative annotation angle, converted from degrees to
            // radians, so that it follows the rotated box rather than the screen axes.
            Matrix rotMatrix = Matrix.RotationZ( - ( float )( Math.PI * m_dAngle / 180 ) );
            wh = Vector2.TransformCoordinate( wh, rotMatrix );
            // The pie subclass has its own coordinate-system field, which must also be switched to
            // screen coordinates.
            if (this is Annotation3DPie)
            {
                (this as Annotation3DPie).m_locationCoordSystem = CoordinateSystem3DPie.ScreenCoordinates;
            }
            m_locationCoordSystem = CoordinateSystem.ScreenCoordinates;
            // The new location is the location at mouse down plus the anchor-based shift. This
            // assumes overLocation is the location in screen coordinates at the time the nib was
            // pressed.
            m_pnLocationScreenCoords.m_dX = overLocation.X + wh.X;
            m_pnLocationScreenCoords.m_dY = overLocation.Y + wh.Y;
            m_pnLocationScreenCoords.UpdateDPValues();

            uint flags = 0;
            bool cancelRendering = false;

            if (m_resizedByUser != null)
            {
                AnnotationResizedByUser3DBaseEventArgs e = new AnnotationResizedByUser3DBaseEventArgs();
                e.AngleValueMax = angleValueMax;
                e.AngleValueMin = angleValueMin;
                e.Annotation = this;
                e.CancelRendering = cancelRendering;
                e.NewSize = new SizeFloat( eatenW, eatenH );
                e.OldSize = size;
                e.RadiusValueMax = radiusValueMax;
                e.RadiusValueMin = radiusValueMin;
                m_resizedByUser( this, e );
                cancelRendering = e.CancelRendering;
            }

            // A handler that cancels rendering sets this flag bit, and ChildPropertyChanged
            // receives it together with the change notification.
            if( cancelRendering )
            {
                flags |= 32768u;
            }
            ChildPropertyChanged( this, this, flags, "" );

        }

        /// <summary>
        /// Handle user over resize nib.
        /// </summary>
        protected override void HandleUserOverResizeNib ()
        {
            base.HandleUserOverResizeNib();
            // The scratch point can be missing after Dispose, so it is recreated on demand, this
            // time with the annotation as owner.
            if( m_pnResizeStartValues == null )
            {
                m_pnResizeStartValues = new PointDoubleXYZ( this, 0, 0, 0 );
            }
            // Get actual size and switch sizing to screen coords.
            if( m_sizing == Annotation3DSizing.Automatic )
            {
                SizeFloat tryGetSize = GetSizeInScreenCoordinates( -1, -1 );
                m_sizeScreenCoords.m_dWidth = tryGetSize.Width;
                m_sizeScreenCoords.m_dHeight = tryGetSize.Height;
                m_sizing = Annotation3DSizing.ScreenCoordinates;
                m_sizeScreenCoords.RaiseDependenciesInternally();
                SetCurrentValue( SizingProperty, m_sizing );
            }
        }

        /// <summary>
        /// Handle user over value target nib.
        /// </summary>
        protected override void HandleUserOverTargetNib ()
        {
            base.HandleUserOverTargetNib();
            // Recreated on demand for the same reason as the resize start point.
            if( m_pnTargetOnMouseDown == null )
            {
                m_pnTargetOnMouseDown = new PointDoubleXYZ( this, 0, 0, 0 );
            }
            m_pnTargetOnMouseDown.m_dX = m_pnTargetAxisValues.m_dX;
            m_pnTargetOnMouseDown.m_dY = m_pnTargetAxisValues.m_dY;
            m_pnTargetOnMouseDown.m_dZ = m_pnTargetAxisValues.m_dZ;
        }

        /// <summary>
        /// Move location.
        /// </summary>
        /// <param name="x">Mouse x coordinates.</param>
        /// <param name="y">Mouse y coordinates.</param>
        /// <param name="pnRenderLocationCoordOnMouseDown">Location when mouse down.</param>
        protected override void MoveValueLocationByUser ( float x, float y, PointFloat pnRenderLocationCoordOnMouseDown )
        {
            double renderedFactor = 1;
            // The move uses the mouse offset from the press point. Example: pressed at (100,50),
            // now at (130,40), with the location at press (200,120): the new location is
            // (230,110). The divisor is 1, so no scaling is applied.
            float xw = ( float )(x - m_pnMouseDownCoord.X) / ( float )renderedFactor;
            float yw = ( float )(y - m_pnMouseDownCoord.Y) / ( float )renderedFactor;

            m_pnLocationScreenCoords.m_dX = pnRenderLocationCoordOnMouseDown.X + xw;
            m_pnLocationScreenCoords.m_dY = pnRenderLocationCoordOnMouseDown.Y + yw;
            m_pnLocationScreenCoords.UpdateDPValues();
        }

        internal override bool IsAutoSized ()
        {
            return m_sizing == Annotation3DSizing.Automatic;
        }

        /// <summary>
        /// LinkBackRef all member variables of the type base class and member variables class types.
        /// </summary>
        /// <param name="p">Parent chart node.</param>
        /// <returns>True if any private members have been changed.</returns>
        internal override bool SetSubNodeOwners ( IChartNodeInt p )
        {
            // The results of all sub-objects are ORed together, so the method reports a change if
            // any of them changed owner.
            bool differs = base.SetSubNodeOwners( p );
            if( m_pnTargetAxisValues != null )
            {
                differs |= m_pnTargetAxisValues.SetSubNodeOwners( this );
            }
            if ( m_lineStyleTargetCrosshair != null )
            {
                differs |= m_lineStyleTargetCrosshair.SetSubNodeOwners( this );
            }
            if( m_pnLocationScreenCoords != null )
            {
                differs |= m_pnLocationScreenCoords.SetSubNodeOwners( this );
            }
            // The owner is set only once, from the parent cast to a 3D view. If the parent is not
            // a 3D view, the owner stays null, and a change is still reported.
            if (m_owner == null)
            {
                m_owner = p as View3DBase;
                differs = true;
            }
            // On a change the first dirty flag is set so that the draw data gets rebuilt. If the
            // array does not exist yet, a new two-element array is created, with both flags false.
            if( differs )
            {
                if( m_aIsDrawDataDirty != null )
                {
                    m_aIsDrawDataDirty[0] = true;
                }
                else
                {
                    m_aIsDrawDataDirty = new bool[2];
                }
            }
            return differs;
        }
        #endregion

        #region >--- Dependency properties ---

        #region >--- TargetAxisValues ---

        /// <summary>
        /// Identifies the TargetAxisValues dependency property.
        /// </summary>
        public static readonly DependencyProperty TargetAxisValuesProperty = DependencyProperty.Register(
            tastd.anfys(94422), typeof(PointDoubleXYZ), typeof(Annotation3DBase),
            new PropertyMetadata( null, new PropertyChangedCallback( OnTargetAxisValuesChanged ) ) );

        /// <summary>
        /// Gets and sets target axis values. Target is the point that the arrow or callout 
        /// tip points to. This is a dependency property.
        /// </summary>
        [Description("Gets and sets target axis values. Target is the point that the arrow or callout tip points to. This is a dependency property.")]
        public PointDoubleXYZ TargetAxisValues
        {
            get
            {
                return ( PointDoubleXYZ )GetValue( TargetAxisValuesProperty );
            }
            set
            {
                SetValue( TargetAxisValuesProperty, value );
            }
        }
        /// <summary>
        /// The equality check makes the callback a no-op both when the same instance is set again
        /// and when SetCurrentValue comes from the class's own create methods. This prevents a
        /// point from being disposed while it is still in use.
        /// </summary>
        internal static void OnTargetAxisValuesChanged ( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            Annotation3DBase o = ( Annotation3DBase )d;
            PointDoubleXYZ value = ( PointDoubleXYZ )e.NewValue;
            if( o.m_pnTargetAxisValues == value )
            {
                return;
            }
            o.SetTargetAxisValues( value );
            o.InvalidateChart();
        }
        #endregion

        #region >--- ShowTargetCrosshair ---

        /// <summary>
        /// Identifies the ShowTargetCrosshair dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowTargetCrosshairProperty = DependencyProperty.Register(
            tastd.anfys(94415), typeof(TargetCrossHair), typeof(Annotation3DBase),
            new PropertyMetadata( TargetCrossHair.Auto, new PropertyChangedCallback( OnShowTargetCrosshairChanged ) ) );

        /// <summary>
        /// Gets and sets target location crosshair. This is a dependency property.
        /// </summary>
        [Description("Gets and sets target location crosshair. This is a dependency property.")]
        [DefaultValue(TargetCrossHair.Auto)]
        public TargetCrossHair ShowTargetCrosshair
        {
            get
            {
                return ( TargetCrossHair )GetValue( ShowTargetCrosshairProperty );
            }
            set
            {
                SetValue( ShowTargetCrosshairProperty, value );
            }
        }
        /// <summary>
        /// Only copies the enum into its mirror field and redraws; no geometry is rebuilt here.
        /// </summary>
        internal static void OnShowTargetCrosshairChanged ( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            Annotation3DBase o = ( Annotation3DBase )d;
            TargetCrossHair value = ( TargetCrossHair )e.NewValue;
            if( o.m_eTargetCrosshair == value )
            {
                return;
            }
            o.m_eTargetCrosshair = value;
            o.InvalidateChart();
        }
        #endregion

        #region >--- TargetCrosshairLineStyle ---

        /// <summary>
        /// Identifies the TargetCrosshairLineStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty TargetCrosshairLineStyleProperty = DependencyProperty.Register(
            tastd.anfys(94459), typeof(LineStyle), typeof(Annotation3DBase),
            new PropertyMetadata( null, new PropertyChangedCallback( OnTargetCrosshairLineStyleChanged ) ) );

        /// <summary>
        /// Gets and sets target location crosshair. This is a dependency property.
        /// </summary>
        [Description("Gets and sets target location crosshair. This is a dependency property.")]
        public LineStyle TargetCrosshairLineStyle
        {
            get
            {
                return ( LineStyle )GetValue( TargetCrosshairLineStyleProperty );
            }
            set
            {
                SetValue( TargetCrosshairLineStyleProperty, value );
            }
        }
        /// <summary>
        /// Applies the same ownership rules as the target callback: dispose the replaced style,
        /// adopt the new one, and recreate a default when null is set.
        /// </summary>
        internal static void OnTargetCrosshairLineStyleChanged ( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            Annotation3DBase o = ( Annotation3DBase )d;
            LineStyle value = ( LineStyle )e.NewValue;
            if( o.m_lineStyleTargetCrosshair == value )
            {
                return;
            }
            o.SetTargetCrosshairLineStyle( value );
            o.InvalidateChart();
        }
        #endregion

        #region >--- Sizing ---

        /// <summary>
        /// Identifies the Sizing dependency property.
        /// </summary>
        public static readonly DependencyProperty SizingProperty = DependencyProperty.Register(
            tastd.anfys(94236), typeof(Annotation3DSizing), typeof(Annotation3DBase),
            new PropertyMetadata( Annotation3DSizing.Automatic, new PropertyChangedCallback( OnSizingChanged ) ) );

        /// <summary>
        /// Gets and sets annotation sizing type. This is a dependency property.
        /// </summary>
        [Description("Gets and sets annotation sizing type. This is a dependency property.")]
        [DefaultValue(Annotation3DSizing.Automatic)]
        public Annotation3DSizing Sizing
        {
            get
            {
                return ( Annotation3DSizing )GetValue( SizingProperty );
            }
            set
            {
                SetValue( SizingProperty, value );
            }
        }
        /// <summary>
        /// Switching the mode only redraws. The cached text rectangle is kept, so a later switch
        /// back to Automatic reuses the earlier measurement.
        /// </summary>
        internal static void OnSizingChanged ( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            Annotation3DBase o = ( Annotation3DBase )d;
            Annotation3DSizing value = ( Annotation3DSizing )e.NewValue;
            if( o.m_sizing == value )
            {
                return;
            }
            o.m_sizing = value;
            o.InvalidateChart();
        }
        #endregion

        #region >--- WheelChangeStep ---

        /// <summary>
        /// Identifies the WheelChangeStep dependency property.
        /// </summary>
        public static readonly DependencyProperty WheelChangeStepProperty = DependencyProperty.Register(
            tastd.anfys(94235), typeof(double), typeof(Annotation3DBase),
            new PropertyMetadata( ( double )0, new PropertyChangedCallback( OnWheelChangeStepChanged ) ) );

        /// <summary>
        /// Gets and sets wheel change step. This is a dependency property.
        /// </summary>
        [Description("Gets and sets wheel change step. This is a dependency property.")]
        public double WheelChangeStep
        {
            get
            {
                return ( double )GetValue( WheelChangeStepProperty );
            }
            set
            {
                SetValue( WheelChangeStepProperty, value );
            }
        }
        /// <summary>
        /// The property default is 0, while the field starts at 1. Because the callback runs only
        /// when the value actually changes, the field keeps 1 until a step is set explicitly.
        /// </summary>
        internal static void OnWheelChangeStepChanged ( DependencyObject d, DependencyPropertyChangedEventArgs e )
        {
            Annotation3DBase o = ( Annotation3DBase )d;
            double value = ( double )e.NewValue;
            if( o.m_dWheelChangeStep == value )
            {
                return;
            }
            o.m_dWheelChangeStep = value;
            o.InvalidateChart();
        }
        #endregion
        #endregion
    }
}
