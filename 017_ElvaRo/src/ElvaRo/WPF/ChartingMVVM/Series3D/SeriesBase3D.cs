using SharpDX.Direct2D1;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.DataCursor;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using SD = System.Drawing;
using System.Windows.Media;


namespace ElvaRo.WPF.ChartingMVVM.Series3D
{
    /// <summary>
    /// A base class for all 3D series.
    /// </summary>
    [Serializable]
    [Description("Base class for all 3D series.")]
    public abstract class SeriesBase3D : TransparencyRenderItem, ILegendBoxObjectContainer, IDataCursor<PointDouble3D>
    { 
        internal bool m_bIsDrawDataDirty = true;
        //////////////////////////////

        #region Serialization

        // We store a reference to the owner view in deserialization 
        // so we can restore it after deserialization.
        private View3D OwnerViewDeSerialization;

        #endregion //Serialization

        //////////////////////////////

        #region Protected family fields

        [NonSerialized]
        internal Axis3DBase m_axisX;

        [NonSerialized]
        internal Axis3DBase m_axisY;

        [NonSerialized]
        internal Axis3DBase m_axisZ;

        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_renderCache;
        // The legend-box icon (the chart and BarSeries3D read it).
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_ddLegendIcon = null;

        internal Material3D m_material;
        internal Axis3DBinding m_xAxisBinding;
        internal Axis3DBinding m_yAxisBinding;
        internal Axis3DBinding m_zAxisBinding;
        internal bool m_bIncludeInAutoFit;

        [NonSerialized]
        protected bool m_bMinMaxCalculated;
        private PointDouble3D m_pMin;
        private PointDouble3D m_pMax;

        /// <summary>
        /// Defaults match the dependency property defaults: shown in the legend, order index -1.
        /// </summary>
        internal bool m_bShowInLegendBox = true;
        internal int m_iLegendBoxOrderIndex = -1;

        #endregion //Protected family fields

        //////////////////////////////

        #region Internal fields

        [NonSerialized]
        internal LegendBoxObject m_legendBoxObject;

        [NonSerialized]
        internal bool m_bAxesRestored;

        #endregion //Internal fields

        //////////////////////////////

        #region Private fields

        [NonSerialized]
        internal float m_fSortDistance = -1;

        /// <summary>
        /// Starts true so the first render builds the draw data.
        /// </summary>
        [NonSerialized]
        internal bool m_bUpdateRequired = true;

        #endregion //Private fields

        //////////////////////////////


        #region Construction

        /// <summary>
        /// Constructs new SeriesBase3D.
        /// </summary>
        public SeriesBase3D()
            : base()
        {
        }

        /// <summary>
        /// Constructs new SeriesBase3D.
        /// </summary>
        /// <param name="owner">Owner view.</param>
        /// <param name="xAxis">Primary or Secondary axis, to which series is bound in X-coordinate.</param>
        /// <param name="yAxis">Primary or Secondary axis, to which series is bound in Y-coordinate.</param>
        /// <param name="zAxis">Primary or Secondary axis, to which series is bound in Z-coordinate.</param>
        public SeriesBase3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner)
        {
            // The owner is kept in a separate field so that after deserialization the axes can be
            // rebound even though the axis fields are not serialized.
            OwnerViewDeSerialization = owner;

            this.m_xAxisBinding = xAxis;
            this.m_yAxisBinding = yAxis;
            this.m_zAxisBinding = zAxis;

            // The dependency properties are set to match the fields so their change callbacks see
            // equal values and return early instead of rebinding during construction.
            SetCurrentValue(XAxisBindingProperty, m_xAxisBinding);
            SetCurrentValue(YAxisBindingProperty, m_yAxisBinding);
            SetCurrentValue(ZAxisBindingProperty, m_zAxisBinding);

            // Runs after the bindings are set because InitSeriesBase3D calls UpdateAxis, which
            // reads them.
            InitSeriesBase3D();
        }

        private void InitSeriesBase3D()
        {
            // The material is created before the axes are bound and the legend entry is made.
            this.CreateMaterial();
            this.UpdateAxis();

            // Series are created with user interaction turned off; the matching dependency
            // property is synced at the end of this method.
            this.m_bUserInteraction = false;


            m_legendBoxObject = new LegendBoxObject(this);

            SetCurrentValue(UserInteractiveObject.AllowUserInteractionProperty, m_bUserInteraction);
        }
        #endregion //Construction

        //////////////////////////////

        #region Deserialization 

        /// <OnDeserialized/>
        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
            // Non-serialized state gets its starting values back here, because deserialization
            // does not run constructors or field initializers. The sort distance is reset to -1
            // and a redraw is requested.
            m_fSortDistance = -1f;
            m_bUpdateRequired = true;
            // The legend entry is not serialized, so a new one is built for the restored series.
            m_legendBoxObject = new LegendBoxObject(this);
        }

        #endregion //Deserialization

        //////////////////////////////

        #region protected virtual void CreateMaterial()

        /// <summary>
        /// Creates new Material3D, and sets it to material.
        /// </summary>
        protected virtual void CreateMaterial()
        {
            // The material is created with this series as its owner, and the dependency property
            // is set so reading Material returns the same instance.
            m_material = new Material3D(this);
            SetCurrentValue(MaterialProperty, m_material);
        }

        #endregion //protected virtual void CreateMaterial()

        //////////////////////////////


        #region Internal methods

        internal void RestoreAxesFromDeserializedOwner()
        {
            // Only a series built with the owner constructor has a stored view to take the axes
            // from; otherwise nothing is changed.
            if (OwnerViewDeSerialization == null)
            {
                return;
            }

            // Any binding other than Primary maps to the secondary axis.
            if (m_xAxisBinding == Axis3DBinding.Primary)
                this.m_axisX = OwnerViewDeSerialization.m_XAxisPrimary3D;
            else
                this.m_axisX = OwnerViewDeSerialization.m_XAxisSecondary3D;

            if (m_yAxisBinding == Axis3DBinding.Primary)
                this.m_axisY = OwnerViewDeSerialization.m_YAxisPrimary3D;
            else
                this.m_axisY = OwnerViewDeSerialization.m_YAxisSecondary3D;

            if (m_zAxisBinding == Axis3DBinding.Primary)
                this.m_axisZ = OwnerViewDeSerialization.m_ZAxisPrimary3D;
            else
                this.m_axisZ = OwnerViewDeSerialization.m_ZAxisSecondary3D;
        } //End internal void RestoreAxesFromDeserializedOwner()

        internal void UpdateAxis()
        {
            // With no owner the axis fields are left as they are, possibly null; anglb calls this
            // again once the series has an owner and an axis is still missing.
            if (m_owner == null)
            {
                return;
            }
            // Here the owner is assumed to be a View3D; any other owner type makes 'a' null and
            // the next access throws.
            View3D a = m_owner as View3D;

            if (m_xAxisBinding == Axis3DBinding.Primary)
                this.m_axisX = a.m_XAxisPrimary3D;
            else
                this.m_axisX = a.m_XAxisSecondary3D;


            if (m_yAxisBinding == Axis3DBinding.Primary)
                this.m_axisY = a.m_YAxisPrimary3D;
            else
                this.m_axisY = a.m_YAxisSecondary3D;

            if (m_zAxisBinding == Axis3DBinding.Primary)
                this.m_axisZ = a.m_ZAxisPrimary3D;
            else
                this.m_axisZ = a.m_ZAxisSecondary3D;

        } //End UpdateAxis()
        internal virtual ColorRD GetTitleTextColor()
        {
            return ColorRD.Gray;
        } //End internal virtual ColorRD GetDefaultColor()
        #endregion //Internal methods

        //////////////////////////////

        #region Public methods




        #region public static implicit operator LegendBoxObject(SeriesBase3D s)

        /// <summary>
        /// Implicit cast to LegendBoxObject.
        /// </summary>
        /// <returns>LegendBoxObject.</returns>
        public static implicit operator LegendBoxObject(SeriesBase3D s)
        {
            return s.m_legendBoxObject;
        } //End public static implicit operator LegendBoxObject(SeriesBase3D s)

        LegendBoxObject ILegendBoxObjectContainer.getLegendBoxObject()
        {
            return m_legendBoxObject;
        }

        #endregion //public static implicit operator LegendBoxObject(SeriesBase3D s)


        #region protected override void Dispose(bool disposing)

        /// <summary>
        /// Disposes managed resources.
        /// </summary>
        /// <param name="disposing">A value indicating whether to dispose managed resources or all resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Material, legend entry and draw data are released only on an explicit dispose; in
            // every case the references are cleared so the objects can be collected.
            if (disposing == true)
            {
                if (m_material != null)
                {
                    m_material.Dispose();
                }
                if (m_legendBoxObject != null)
                    m_legendBoxObject.Dispose();
                this.FreeDrawData();
            }

            m_legendBoxObject = null;
            m_material = null;

            m_axisX = null;
            m_axisY = null;
            m_axisZ = null;

            base.Dispose(disposing);
        } //End protected override void Dispose(bool disposing)
        #endregion //protected override void Dispose(bool disposing)


        internal abstract string GetDescriptionText();


        #endregion //Public methods

        //////////////////////////////



        #region Private methods

        #region private void SetMaterial(Material3D value)

        /// <summary>
        /// Sets current material to value parameter.
        /// </summary>
        /// <param name="value">New material.</param>
        private void SetMaterial(Material3D value)
        {
            // A null material is never kept: a new default one is created. A non-null material is
            // attached to this series.
            m_material = value;

            if (m_material != null)
            {
                m_material.SetSubNodeOwners(this);
            }
            else
                this.CreateMaterial();
        } //End private void SetMaterial(Material3D value)
        #endregion //private void SetMaterial(Material3D value)

        //////////////////////////////

        #region private void SetXAxisBinding(Axis3DBinding value)

        private void SetXAxisBinding(Axis3DBinding value)
        {
            // The binding field is always updated. The axis reference changes only while the owner
            // is a View3D; otherwise anglb or UpdateAxis resolves it later.
            this.m_xAxisBinding = value;
            View3D view = this.m_owner as View3D;
            if (view != null)
            {
                if (m_xAxisBinding == Axis3DBinding.Primary)
                    this.m_axisX = view.m_XAxisPrimary3D;
                else
                    this.m_axisX = view.m_XAxisSecondary3D;
            }
        }
        #endregion private void SetXAxisBinding(Axis3DBinding value)

        //////////////////////////////

        #region private void SetYAxisBinding(Axis3DBinding value)

        private void SetYAxisBinding(Axis3DBinding value)
        {
            this.m_yAxisBinding = value;
            View3D view = this.m_owner as View3D;
            if (view != null)
            {
                if (m_yAxisBinding == Axis3DBinding.Primary)
                    this.m_axisY = view.m_YAxisPrimary3D;
                else
                    this.m_axisY = view.m_YAxisSecondary3D;
            }
        }
        #endregion private void SetYAxisBinding(Axis3DBinding value)

        //////////////////////////////

        #region private void SetZAxisBinding(Axis3DBinding value)

        private void SetZAxisBinding(Axis3DBinding value)
        {
            this.m_zAxisBinding = value;
            View3D view = this.m_owner as View3D;
            if (view != null)
            {
                if (m_zAxisBinding == Axis3DBinding.Primary)
                    this.m_axisZ = view.m_ZAxisPrimary3D;
                else
                    this.m_axisZ = view.m_ZAxisSecondary3D;
            }
        }
        #endregion private void SetZAxisBinding(Axis3DBinding value)

        //////////////////////////////

        #region Public properties

        #region public View3D OwnerView

        /// <summary>
        /// Owner view.
        /// </summary>
        [Browsable(false)]
        [Description("Owner view.")]
        public View3D OwnerView
        {
            get
            {
                return this.m_owner as View3D;
            }
        } //End public View3D OwnerView
        #endregion //public View3D OwnerView

        //////////////////////////////

        #region public Axis3DBase GetXAxis()

        /// <summary>
        /// Gets the axis, to which X coordinate of the series is bound to.
        /// </summary>
        public Axis3DBase GetXAxis()
        {
            // Unlike UpdateAxis, this getter does not check for a missing owner, so calling it
            // before the series has a View3D owner throws.
            View3D a = this.m_owner as View3D;

            if (this.m_xAxisBinding == Axis3DBinding.Primary)
            {
                return a.m_XAxisPrimary3D;
            }
            return a.m_XAxisSecondary3D;
        } //Public Axis3DBase GetXAxis()
        #endregion //public Axis3DBase GetXAxis()

        //////////////////////////////

        #region public Axis3DBase GetYAxis()

        /// <summary>
        /// Gets the axis, to which Y coordinate of the series is bound to.
        /// </summary>
        public Axis3DBase GetYAxis()
        {
            View3D a = this.m_owner as View3D;

            if (this.m_yAxisBinding == Axis3DBinding.Primary)
            {
                return a.m_YAxisPrimary3D;
            }
            return a.m_YAxisSecondary3D;
        } //Public Axis3DBase GetYAxis()
        #endregion //public Axis3DBase GetYAxis()

        //////////////////////////////

        #region public Axis3DBase GetZAxis()

        /// <summary>
        /// Gets the axis, to which Z coordinate of the series is bound to.
        /// </summary>
        public Axis3DBase GetZAxis()
        {
            View3D a = this.m_owner as View3D;

            if (this.m_zAxisBinding == Axis3DBinding.Primary)
            {
                return a.m_ZAxisPrimary3D;
            }
            return a.m_ZAxisSecondary3D;
        } //Public Axis3DBase GetZAxis()
        #endregion //public Axis3DBase GetZAxis()

        //////////////////////////////

        #region internal void ConvertToWorldPoints<T>(ref T points) where T : IList<Vector3>

        internal void ConvertToWorldPoints<T>(ref T points) where T : System.Collections.Generic.IList<Vector3>
        {
            // Only the points reported by GetPointCount are converted; the base implementation
            // returns 0, so nothing is added unless a derived series overrides it.
            int n = this.GetPointCount();

            for (int i = 0; i < n; i++)
            {
                PointDouble3D p = this.GetPoint(i);

                // A point whose X, Y and Z are all double.MinValue is skipped, so the output list
                // can hold fewer entries than GetPointCount and its indices need not match point
                // indices. A point with only one or two coordinates at MinValue is still
                // converted.
                if (!(p.X == double.MinValue && p.Y == double.MinValue && p.Z == double.MinValue))
                {
                    // This needs m_axisX, m_axisY and m_axisZ to be set (UpdateAxis or
                    // RestoreAxesFromDeserializedOwner); if any of them is null this throws.
                    // Points are appended to the list, not written over existing entries.
                    Vector3 value = new Vector3(this.m_axisX.ValueTo3DWorldCoord(p.X), this.m_axisY.ValueTo3DWorldCoord(p.Y), this.m_axisZ.ValueTo3DWorldCoord(p.Z));
                    points.Add(value);
                }
            }
        } //End internal void ConvertToWorldPoints<T>(ref T points)

        #endregion //internal void ConvertToWorldPoints<T>(ref T points) where T : IList<Vector3>

        //////////////////////////////

        #region internal virtual bool ProcessUserInteraction(UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType, Ray ray, global::ElvaRo.Common.InternalEnums.PositionOverStatus overState)

        internal virtual bool ProcessUserInteraction(UserInteractiveDeviceEventArgs eventArgs,
            UserInteractiveDeviceEventType eventType, SharpDX.Ray ray,
            global::ElvaRo.Common.InternalEnums.PositionOverStatus overState)
        {
            // With interaction switched off the state is forced to Idle, and false is returned
            // even if the state was something else before, so no state change is reported.
            if (this.m_bUserInteraction == false)
            {
                m_interactionState = InteractionState.Idle;
                return false;
            }

            // Without an owner or render target there is nothing to hit-test, so the event is
            // ignored and no state fields are touched.
            if (m_owner == null || m_chart == null || m_chart.m_rd == null)
            {
                return false;
            }

            this.m_userInteractiveDeviceEventArgs = eventArgs;
            m_userInteractiveDeviceEventType = eventType;

            // The mouse position is truncated to whole pixels.
            var value = this.m_chart.m_d2UserInteractiveDeviceEventCoord;
            int num = (int)value.X;
            int num2 = (int)value.Y;
            m_bRefreshDraw = false;
            // On MouseDown the "last" position is the press point itself; for other events it is
            // the previous position, so the difference between the two is the movement since the
            // last event.
            if (eventType == UserInteractiveDeviceEventType.ButtonDown)
            {
                this.m_iLastMouseX = num;
                this.m_iLastMouseY = num2;
            }
            else
            {
                m_iLastMouseX = m_iMouseX;
                m_iLastMouseY = m_iMouseY;
            }
            m_iMouseX = num;
            m_iMouseY = num2;
            // The state before HandleOver or HandleNotOver runs is saved so the return value can
            // report whether handling changed it.
            m_enumPrevState = m_interactionState;
            if (overState == global::ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver)
            {
                m_bMouseIsOver = true;
            }
            if (overState == global::ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver)
            {
                m_bMouseIsOver = false;
            }
            // Only when the caller gives no over or not-over result does the series run its own
            // ray hit test; the distance it returns is not used here.
            if (overState == global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown)
            {
                float t = 0f;
                m_bMouseIsOver = this.IsPositionOver(m_iMouseX, m_iMouseY, ray, out t, false);
            }
            if (m_bMouseIsOver)
            {
                HandleOver();
            }
            else
            {
                HandleNotOver();
            }
            // mtwly is cleared at the start of each call, so after this line it is true exactly
            // when this call changed the interaction state.
            m_bRefreshDraw |= m_enumPrevState != m_interactionState;
            return m_enumPrevState != m_interactionState;
        } //End internal virtual bool ProcessUserInteraction(UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType, Ray ray, global::ElvaRo.Common.InternalEnums.PositionOverStatus overState)
        #endregion //internal virtual bool ProcessUserInteraction(UserInteractiveDeviceEventArgs eventArgs, UserInteractiveDeviceEventType eventType, Ray ray, global::ElvaRo.Common.InternalEnums.PositionOverStatus overState)

        //////////////////////////////

        #region internal virtual void ResetLayoutCache()

        internal virtual void FreeLegendBoxIconData()
        {
            if (m_legendBoxObject != null)
            {
                // The legend entry's two layout rectangles are reset to empty, which makes the
                // legend measure it again.
                m_legendBoxObject.m_rectLegendBoxTitleText = new RectangleRD();
                m_legendBoxObject.m_rectLegendCheckBox = new RectangleRD();
            }
            // The render cache is passed by reference so the helper can replace or clear the field
            // itself.
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_renderCache);
        }
        #endregion //internal virtual void ResetLayoutCache()

        //////////////////////////////

        #region public override bool IsPositionOver(int x, int y, bool useDIP = false)

        /// <summary>
        /// Checks, if query position is over the series.
        /// </summary>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <param name="useDIP">Boolean indicator to specify whether position values are in DIP. The default value is false.</param>
        /// <returns>True, if the query position is over the series (valid for the intended purposes).</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Without a render target and the object that builds the pick ray there is nothing to
            // test against, so the answer is false.
            if (m_chart == null || m_chart.m_activeView3D == null || m_chart.m_rd == null)
            {
                return false;
            }
            float t = 0f;
            if (useDIP)
            {
                // DIP coordinates are converted in place before the pick ray is built, so the ray
                // and the x, y passed on are in the same units.
                UserInteractiveObject.ConvertDIPsToPixels(ref x, ref y);
            }
            // The inner call always gets useDIP false because x and y have already been converted.
            return this.IsPositionOver(x, y, m_chart.m_activeView3D.CreatePickRay(new Vector2(x, y)), out t, false);
        }
        #endregion //public override bool IsPositionOver(int x, int y, bool useDIP = false)

        //////////////////////////////

        #region internal virtual bool IsPositionOver(int x, int y, Ray ray, out float distance, bool useDIP = false)

        internal virtual bool IsPositionOver(int x,
            int y,
            SharpDX.Ray ray,
            out float distance,
            bool useDIP = false)
        {
            // The base series cannot be hit: it reports distance -1 and false. Derived series
            // override this to do real picking.
            distance = -1f;
            return false;
        }
        #endregion //internal virtual bool IsPositionOver(int x, int y, Ray ray, out float distance, bool useDIP = false)

        //////////////////////////////

        #region public abstract void Clear()

        /// <summary>
        /// Clears the series data.
        /// </summary>
        public abstract void Clear();
        #endregion //public abstract void Clear()

        //////////////////////////////

        #region public virtual void InvalidateData()

        /// <summary>
        /// Invalidates the data and releases the SeriesBase3D to ReDraw.
        /// </summary>
        public virtual void InvalidateData()
        {
            // Clearing the flag makes the next GetMinMaxValues call scan all points again.
            m_bMinMaxCalculated = false;

            ChildPropertyChanged(this, this, 32u, "");
        }

        #endregion //public virtual void InvalidateData()

        //////////////////////////////

        #region internal abstract void FreeDrawData()

        internal abstract void FreeDrawData();

        #endregion //internal abstract void FreeDrawData()

        //////////////////////////////

        #region internal virtual int GetPointCount()

        internal virtual int GetPointCount()
        {
            return 0;
        } //End internal virtual int GetPointCount()
        #endregion //internal virtual int GetPointCount()

        //////////////////////////////

        #region internal abstract PointDouble3D GetPoint(int index)

        // Series whose GetPointCount stays 0 (surfaces, waterfall) need no override.
        internal virtual PointDouble3D GetPoint(int index)
        {
            throw new NotImplementedException();
        }
        #endregion //internal abstract PointDouble3D GetPoint(int index)

        //////////////////////////////

        #region public virtual bool GetMinMaxValues(out PointDouble3D pMin, out PointDouble3D pMax)

        /// <summary>
        /// Gets Minimum and Maximum values of the series.
        /// </summary>
        /// <param name="pMin">Holds minimum values on output.</param>
        /// <param name="pMax">Holds maximum values on output.</param>
        /// <returns>A value indicating if Min and Max can be provided.</returns>
        public virtual bool GetMinMaxValues(out PointDouble3D pMin, out PointDouble3D pMax)
        {
            // A cached result is returned as fresh copies of m_pMin and m_pMax; the cache stays
            // valid until InvalidateData clears m_bMinMaxCalculated, so a subclass that changes
            // points without calling InvalidateData will keep reporting the old bounds.
            if (this.m_bMinMaxCalculated == true)
            {
                pMin = new PointDouble3D(m_pMin.X, m_pMin.Y, m_pMin.Z);
                pMax = new PointDouble3D(m_pMax.X, m_pMax.Y, m_pMax.Z);
                return true;
            }

            int n = this.GetPointCount();
            // With no points both outputs are the origin and the method returns false, so callers
            // must check the return value before treating (0,0,0) as real bounds.
            if (n < 1)
            {
                pMin = new PointDouble3D(0.0, 0.0, 0.0);
                pMax = new PointDouble3D(0.0, 0.0, 0.0);
                return false;        
            }

            // Minimums start at double.MaxValue and maximums at double.MinValue, so the first
            // point always replaces both. Example: points (1,5,2) and (3,-1,4) give min (1,-1,2)
            // and max (3,5,4).
            double xMin = double.MaxValue;
            double yMin = double.MaxValue;
            double zMin = double.MaxValue;
            double xMax = double.MinValue;
            double yMax = double.MinValue;
            double zMax = double.MinValue;

            // For a BarSeries3D the Y range is seeded with its base level, so the bounds always
            // include it. Example: base level 0 with all Y values between 2 and 8 gives a Y range
            // of 0 to 8, not 2 to 8.
            if (this is BarSeries3D)
            {
                yMin = (this as BarSeries3D).m_dBaseLevel;
                yMax = (this as BarSeries3D).m_dBaseLevel;
            }

            // Like ConvertToWorldPoints, this loop skips points whose X, Y and Z are all
            // double.MinValue, because such points are never drawn.
            for (int i = 0; i < n; i++)
            {
                PointDouble3D p = this.GetPoint(i);

                if (p.X == double.MinValue && p.Y == double.MinValue && p.Z == double.MinValue)
                    continue;

                if (p.X < xMin) xMin = p.X;
                if (p.Y < yMin) yMin = p.Y;
                if (p.Z < zMin) zMin = p.Z;
                if (p.X > xMax) xMax = p.X;
                if (p.Y > yMax) yMax = p.Y;
                if (p.Z > zMax) zMax = p.Z;
            }//End For-loop

            // The results are stored in the m_pMin and m_pMax fields so later calls can take the
            // cached branch; the out values are then replaced again with new instances built from
            // the same numbers.
            pMin.X = this.m_pMin.X = xMin;
            pMin.Y = this.m_pMin.Y = yMin;
            pMin.Z = this.m_pMin.Z = zMin;

            pMax.X = this.m_pMax.X = xMax;
            pMax.Y = this.m_pMax.Y = yMax;
            pMax.Z = this.m_pMax.Z = zMax;


            pMin = new PointDouble3D(xMin, yMin, zMin);
            pMax = new PointDouble3D(xMax, yMax, zMax);


            // The flag is set only after both cache fields are written, so the cached branch never
            // returns partly updated bounds.
            this.m_bMinMaxCalculated = true;
            return true;
        } //End public virtual bool GetMinMaxValues(out PointDouble3D pMin, out PointDouble3D pMax)
        #endregion //public virtual bool GetMinMaxValues(out PointDouble3D pMin, out PointDouble3D pMax)

        //////////////////////////////

        #region internal double ParseDouble(string text)

        internal double ParseDouble(string text)
        {
            // Commas are turned into dots before parsing, so "1,5" reads as 1.5. Input that cannot
            // be parsed, or null text, returns NaN instead of throwing.
            double result = double.NaN;
            try
            {
                text = text.Replace(',', '.');
                result = double.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
            }
            return result;
        } //End internal double ParseDouble(string text)
        #endregion //internal double ParseDouble(string text)

        //////////////////////////////

        #region internal double ParseDouble(string text, char separator)

        internal double ParseDouble(string text, char separator)
        {
            // If parsing throws, NaN is returned; callers must test for NaN rather than catch an
            // exception.
            double result = double.NaN;
            try
            {
                ChartTools.TextToDoubleNumber(text, separator, out result);
            }
            catch
            {
            }
            return result;
        } //End internal double ParseDouble(string text, char separator)
        #endregion //internal double ParseDouble(string text, char separator)

        //////////////////////////////

        #region internal float ParseFloat(string text, char separator)

        internal float ParseFloat(string text, char separator)
        {
            // The float version uses the same rule: NaN when parsing fails.
            float result = float.NaN;
            try
            {
                ChartTools.TextToFloatNumber(text, separator, out result);
            }
            catch
            {
            }
            return result;
        } //End internal float ParseFloat(string text, char separator)
        #endregion //internal float ParseFloat(string text, char separator)

        //////////////////////////////

        #region internal virtual ColorRD GetDefaultAlternateColor()

        internal virtual ColorRD GetDataCursorLabelColor()
        {
            return ColorRD.White;
        } //End internal virtual ColorRD GetDefaultAlternateColor()
        #endregion //internal virtual ColorRD GetDefaultAlternateColor()

        //////////////////////////////

        #region Explicit interface 

        #region PointDouble3D IDataCursor<PointDouble3D>.muehy(PointFloat position, DataCursor cursor, out PointFloat nearestPosition, out float distance)

        PointDouble3D IDataCursor<PointDouble3D>.findNearestSourcePoint(PointFloat position, DataCursor.DataCursor cursor,
            out PointFloat nearestPosition, out float distance)
        {
            // The base series reports no nearest point: the position is NaN and the distance is
            // float.MaxValue, so any real candidate is nearer.
            nearestPosition = PointFloat.NaN;
            distance = float.MaxValue;
            return PointDouble3D.NaN;
        } //End PointDouble3D IDataCursor<PointDouble3D>.muehy(PointFloat position, DataCursor cursor, out PointFloat nearestPosition, out float distance)
        #endregion //PointDouble3D IDataCursor<PointDouble3D>.muehy(PointFloat position, DataCursor cursor, out PointFloat nearestPosition, out float distance)

        //////////////////////////////

        #region public virtual bool LoadFromCSV(string file, SeparatorCSV separator)

        /// <summary>
        /// Loads the data from CSV file. Data will be added after the existing data.
        /// </summary>
        public virtual bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            return false;
        } //End public virtual bool LoadFromCSV(string file, SeparatorCSV separator)
        #endregion //public virtual bool LoadFromCSV(string file, SeparatorCSV separator)

        //////////////////////////////

        #region public virtual bool SaveToCSV(string file, SeparatorCSV separator)

        /// <summary>
        /// Saves the data to CSV file.
        /// </summary>
        public virtual bool SaveToCSV(string file, SeparatorCSV separator)
        {
            return false;
        } //End public virtual bool SaveToCSV(string file, SeparatorCSV separator)
        #endregion //public virtual bool SaveToCSV(string file, SeparatorCSV separator)


        #endregion //Explicit interface 

        /// <summary>
        /// The sender is always replaced with this series before the call is passed on, whatever
        /// object was given.
        /// </summary>
        internal override void ChildPropertyChanged(object xhamp, object xhamq, uint xhamr, string xhams)
        {
            base.ChildPropertyChanged(this, xhamq, xhamr, xhams);
        }


        //////////////////////////////

        #region internal override bool SetSubNodeOwners(IChartNodeInt xhamp)

        internal override bool SetSubNodeOwners(IChartNodeInt xhamp)
        {
            // If any axis is still unbound after attaching, the axes are resolved again and draw
            // data and layout caches are dropped, because they were built against different or
            // missing axes.
            bool num = base.SetSubNodeOwners(xhamp);
            if (this.m_axisX == null || this.m_axisY == null || this.m_axisZ == null)
            {
                UpdateAxis();
                FreeDrawData();
                FreeLegendBoxIconData();
            }
            if (this.m_material != null)
            {
                // The result is true if either the base attach or the material attach reports
                // true.
                num |= this.m_material.SetSubNodeOwners(this);
            }
            return num;
        } //End internal override bool SetSubNodeOwners(IChartNodeInt xhamp)
        #endregion // internal override bool SetSubNodeOwners(IChartNodeInt xhamp)

        //////////////////////////////

        #region public override string ToString()

        /// <summary>
        /// Gets the string representation of an instance SeriesBase3D.
        /// </summary>
        /// <returns>String representation of an instance of SeriesBase3D.</returns>
        public override string ToString()
        {
            return "";
        } //End public override string ToString()
        #endregion //public override string ToString()

        #region internal static void OnLegendBoxOrderIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)

        internal static void OnLegendBoxOrderIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesBase3D seriesBase = (SeriesBase3D)(object)d;
            int num = (int)e.NewValue;
            // Setting the same index again does nothing, which avoids repeated legend updates.
            if (seriesBase.m_iLegendBoxOrderIndex == num)
            {
                return;
            }
            seriesBase.m_iLegendBoxOrderIndex = num;
            seriesBase.InvalidateChart(16u, null);
        } //End internal static void OnLegendBoxOrderIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        #endregion //internal static void OnLegendBoxOrderIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)

        #region internal static void OnMaterialChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)

        internal static void OnMaterialChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesBase3D seriesBase = (SeriesBase3D)(object)d;
            Material3D materiaL3D = (Material3D)e.NewValue;
            // The same material instance is ignored. A null value goes through SetMaterial, which
            // creates a new default material.
            if (seriesBase.m_material == materiaL3D)
            {
                return;
            }
            seriesBase.SetMaterial(materiaL3D);
            seriesBase.InvalidateChart();
        } //End internal static void OnMaterialChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        #endregion //internal static void OnMaterialChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)

        #region internal static void OnXAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)

        internal static void OnXAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesBase3D seriesBase = (SeriesBase3D)(object)d;
            Axis3DBinding axis3DBinding = (Axis3DBinding)e.NewValue;
            // The callback compares against the field, so values set in the constructor, which
            // already match, cause no rebinding.
            if (seriesBase.m_xAxisBinding == axis3DBinding)
            {
                return;
            }
            seriesBase.SetXAxisBinding(axis3DBinding);
            // A binding change sends a different update flag value than the legend changes do.
            seriesBase.InvalidateChart(96u, null);
        } //End internal static void OnXAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        #endregion //internal static void OnXAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)

        #region internal static void OnYAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)

        internal static void OnYAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesBase3D seriesBase = (SeriesBase3D)(object)d;
            Axis3DBinding axis3DBinding = (Axis3DBinding)e.NewValue;
            if (seriesBase.m_yAxisBinding == axis3DBinding)
            {
                return;
            }
            seriesBase.SetYAxisBinding(axis3DBinding);
            seriesBase.InvalidateChart(96u, null);
        } //End internal static void OnYAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        #endregion //internal static void OnYAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)

        #region internal static void OnZAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)

        internal static void OnZAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesBase3D seriesBase = (SeriesBase3D)(object)d;
            Axis3DBinding axis3DBinding = (Axis3DBinding)e.NewValue;
            if (seriesBase.m_zAxisBinding == axis3DBinding)
            {
                return;
            }
            seriesBase.SetZAxisBinding(axis3DBinding);
            seriesBase.InvalidateChart(96u, null);
        } //End internal static void OnZAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        #endregion //internal static void OnZAxisBindingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)

        #region internal static void OnIncludeInAutoFitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)

        internal static void OnIncludeInAutoFitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesBase3D a = (SeriesBase3D)(object)d;
            bool num = (bool)e.NewValue;
            if (a.m_bIncludeInAutoFit == num)
            {
                return;
            }
            a.m_bIncludeInAutoFit = num;
            a.InvalidateChart();
        } //End internal static void OnIncludeInAutoFitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        #endregion //internal static void OnIncludeInAutoFitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)

        #region internal static void OnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)

        internal static void OnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesBase3D a = (SeriesBase3D)(object)d;
            bool flag = (bool)e.NewValue;
            // The field mirrors the property; only a real change causes an update.
            if (a.m_bVisible == flag)
            {
                return;
            }
            a.m_bVisible = flag;
            a.InvalidateChart();
        } //End internal static void OnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        #endregion //internal static void OnVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)

        #region internal static void OnShowInLegendBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)

        internal static void OnShowInLegendBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeriesBase3D a = (SeriesBase3D)(object)d;
            bool showInLegendBox = (bool)e.NewValue;
            // Toggling legend visibility sends the same legend update flag as a change of
            // LegendBoxOrderIndex.
            if (a.m_bShowInLegendBox == showInLegendBox)
            {
                return;
            }
            a.m_bShowInLegendBox = showInLegendBox;
            a.InvalidateChart(16u, null);
        } //End internal static void OnShowInLegendBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        #endregion //internal static void OnShowInLegendBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)


        #endregion

        #endregion //Private methods

        //////////////////////////////

        #region Dependency properties


        #region Material dependency property

        /// <summary>
        /// Material3D dependency property.
        /// </summary>
        public static readonly DependencyProperty MaterialProperty =
            DependencyProperty.Register(jjkxj.mudtt(70745),
            typeof(Material3D), typeof(SeriesBase3D),
            new PropertyMetadata((Material3D)null, OnMaterialChanged));

        /// <summary>
        /// Gets or sets series material.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets series material. This is a dependency property.")]
        public Material3D Material
        {
            get { return (Material3D)GetValue(MaterialProperty); }
            set { SetValue(MaterialProperty, value); }
        }
        #endregion //Material

        //////////////////////////////

        #region XAxisBinding enum dependency property

        /// <summary>
        /// Axis3DBinding enum dependency property to access the X axis binding of the series.
        /// </summary>
        public static readonly DependencyProperty XAxisBindingProperty =
            DependencyProperty.Register(jjkxj.mudtt(70738),
            typeof(Axis3DBinding), typeof(SeriesBase3D),
            new PropertyMetadata(Axis3DBinding.Primary, OnXAxisBindingChanged));

        /// <summary>
        /// Gets or sets X axis binding.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets X axis binding. This is a dependency property.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding XAxisBinding
        {
            get { return (Axis3DBinding)GetValue(XAxisBindingProperty); }
            set { SetValue(XAxisBindingProperty, value); }
        }
        #endregion //XAxisBinding enum dependency property

        //////////////////////////////

        #region YAxisBinding enum dependency property

        /// <summary>
        /// Axis3DBinding enum dependency property to access the Y axis binding of the series.
        /// </summary>
        public static readonly DependencyProperty YAxisBindingProperty =
            DependencyProperty.Register(jjkxj.mudtt(70823),
            typeof(Axis3DBinding), typeof(SeriesBase3D),
            new PropertyMetadata(Axis3DBinding.Primary, OnYAxisBindingChanged));

        /// <summary>
        /// Gets or sets Y axis binding.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets Y axis binding. This is a dependency property.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding YAxisBinding
        {
            get { return (Axis3DBinding)GetValue(YAxisBindingProperty); }
            set { SetValue(YAxisBindingProperty, value); }
        }
        #endregion //YAxisBinding enum dependency property

        //////////////////////////////

        #region ZAxisBinding enum dependency property

        /// <summary>
        /// Axis3DBinding enum dependency property to access the Z axis binding of the series.
        /// </summary>
        public static readonly DependencyProperty ZAxisBindingProperty =
            DependencyProperty.Register(jjkxj.mudtt(70796),
            typeof(Axis3DBinding), typeof(SeriesBase3D),
            new PropertyMetadata(Axis3DBinding.Primary, OnZAxisBindingChanged));

        /// <summary>
        /// Gets or sets Z axis binding.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets Z axis binding. This is a dependency property.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding ZAxisBinding
        {
            get { return (Axis3DBinding)GetValue(ZAxisBindingProperty); }
            set { SetValue(ZAxisBindingProperty, value); }
        }
        #endregion //ZAxisBinding enum dependency property

        //////////////////////////////

        #region IncludeInAutoFit dependency property

        /// <summary>
        /// IncludeInAutoFit dependency property. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty IncludeInAutoFitProperty =
            DependencyProperty.Register(jjkxj.mudtt(70801), typeof(bool),
            typeof(SeriesBase3D),
            new PropertyMetadata(false, OnIncludeInAutoFitChanged));

        /// <summary>
        /// Gets or sets if included in autofit.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if included in autofit. This is a dependency property.")]
        public bool IncludeInAutoFit
        {
            get { return (bool)GetValue(IncludeInAutoFitProperty); }
            set { SetValue(IncludeInAutoFitProperty, value); }
        }
        #endregion //IncludeInAutoFit dependency property

        //////////////////////////////

        #region Visible dependency property

        /// <summary>
        /// Visible dependency property.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register(jjkxj.mudtt(70882), typeof(bool),
            typeof(SeriesBase3D),
            new PropertyMetadata(true, OnVisibleChanged));

        /// <summary>
        /// Gets or sets if the series is visible.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if the series is visible. This is a dependency property.")]
        public bool Visible
        {
            get { return (bool)GetValue(VisibleProperty); }
            set { SetValue(VisibleProperty, value); }
        }
        #endregion //Visible dependency property

        //////////////////////////////

        #region ShowInLegendBox dependency property

        /// <summary>
        /// ShowInLegendBox dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowInLegendBoxProperty =
            DependencyProperty.Register(jjkxj.mudtt(70862), typeof(bool),
            typeof(SeriesBase3D), new PropertyMetadata(true,
            OnShowInLegendBoxChanged));

        /// <summary>
        /// Gets or sets if enlists the series title text in Legend box of the chart.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if enlists the series title text in Legend box of the chart. This is a dependency property.")]
        public bool ShowInLegendBox
        {
            get { return (bool)GetValue(ShowInLegendBoxProperty); }
            set { SetValue(ShowInLegendBoxProperty, value); }
        }
        #endregion //ShowInLegendBox dependency property

        //////////////////////////////

        #region public static readonly DependencyProperty CursorTrackEnabledProperty = mtucz[bool, PointLineSeries3D](...)

        /// <summary>
        /// CursorTrackEnabled dependency property. This is a dependency property. 
        /// </summary>
        public static readonly DependencyProperty CursorTrackEnabledProperty =
            RegisterDependencyProperty<bool, PointLineSeries3D>(jjkxj.mudtt(70878), true,
            UserInteractiveObject.EnableCursorTrackingChanged);

        /// <summary>
        /// Cursor tracking enabled. This is a dependency property.
        /// </summary>
        [Description("Cursor tracking enabled. This is a dependency property.")]
        public bool CursorTrackEnabled
        {
            get { return (bool)GetValue(CursorTrackEnabledProperty); }
            set { SetValue(CursorTrackEnabledProperty, value); }
        } //End public property bool CursorTrackEnabled
        #endregion //public static readonly DependencyProperty CursorTrackEnabledProperty = mtucz[bool, PointLineSeries3D](...)

        //////////////////////////////

        #region public static readonly DependencyProperty LegendBoxOrderIndexProperty = DependencyProperty.Register(...)

        /// <summary>
        /// LegendBoxOrderIndex dependency property.
        /// </summary>
        public static readonly DependencyProperty LegendBoxOrderIndexProperty = DependencyProperty.Register(jjkxj.mudtt(70906),
             typeof(int), typeof(SeriesBase3D), new PropertyMetadata(-1, OnLegendBoxOrderIndexChanged));


        /// <summary>
        /// Gets or sets series index in LegendBox.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets series index in LegendBox. This is a dependency property.")]
        public int LegendBoxOrderIndex
        {
            get { return (int)GetValue(LegendBoxOrderIndexProperty); }
            set
            {
                SetValue(LegendBoxOrderIndexProperty, value);
            }
        } //End public int LegendBoxOrderIndex
        #endregion // public static readonly DependencyProperty LegendBoxOrderIndexProperty = DependencyProperty.Register(...)

        #endregion //Dependency properties
        //////////////////////////////
    }
} //End Namespace ElvaRo.WPF.ChartingMVVM.Series3D
