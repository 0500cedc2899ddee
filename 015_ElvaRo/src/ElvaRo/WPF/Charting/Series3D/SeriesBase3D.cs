/*
 * Defines the abstract base for 3D chart series. It holds the material, the X, Y and Z axis
 * bindings and the View3D axis objects they resolve to, the legend box settings, and the mouse
 * interaction and hit-test path. Bindings are resolved against the parent view when set, at
 * construction and on reparenting. After deserialization they are resolved from a stored owner
 * reference, because the axis fields are not serialized. Derived series supply points through
 * GetPointCount and GetPoint. GetPoints maps them into world coordinates, and GetMinMaxValues
 * caches their extents until InvalidateData clears the cache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Collections;
using System.Xml.Linq;
using System.Windows;
using ElvaRo.WPF.Charting.Views.View3D;
using ElvaRo.WPF.Charting.DataCursor;
using System.Runtime.Serialization;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Views;

using SharpDX.Direct3D9;
using SharpDX;




namespace ElvaRo.WPF.Charting.Series3D
{
    /// <summary>
    /// Base class for all 3D series.
    /// </summary>
    [Serializable]
    [Description("Base class for all 3D series.")]
    public abstract class SeriesBase3D : TransparencyRenderItem, ILegendBoxObjectContainer, IDataCursor<PointDouble3D>
    {

        /// <summary>
        /// Field initializers do not run when a [Serializable] object is deserialized, so
        /// OnSeriesDeserialized sets this back to -1 itself.
        /// </summary>
        [NonSerialized]
        internal float m_sortDepth = -1;
        
        /// <summary>
        /// Starts true. OnSeriesDeserialized restores it to true because deserialization would
        /// otherwise leave it false.
        /// </summary>
        [NonSerialized]
        internal bool m_bNeedsUpdate = true;
        
        /// <summary>
        /// Serialized, unlike the axis fields, so UpdateAxesAfterDeserialization can find the
        /// view's axes again. Only the constructor that takes an owner sets it.
        /// </summary>
        private View3D OwnerViewDeSerialization;
        /// <summary>
        /// Resolved axis objects for the three bindings. They are not serialized, so they are null
        /// after deserialization until UpdateAxesAfterDeserialization or SetNewParent fills them.
        /// </summary>
        [NonSerialized]
        internal Axis3DBase m_axisX, m_axisY, m_axisZ;

        /// <summary>
        /// Legend icon draw data. ResetRenderState disposes it and sets it to null.
        /// </summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_ddLegendIcon;


        public abstract void Clear();

        internal abstract void FreeDrawData();


        /// <summary>
        /// Series material.
        /// </summary>
        [Description("Series material.")]
        public Material3D Material
        {
            get { return m_material; }
            // A null value does not leave the series without a material: SetMaterial creates a
            // default one instead.
            set { SetMaterial(value); OnPropertyChanged(this, this, 0, ""); }
        }
        internal Material3D m_material = null;


        /// <summary>
        /// X axis binding.
        /// </summary>
        [Description("X axis binding.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding XAxisBinding
        {
            get { return m_xAxisBinding; }
            // SetXAxisBinding stores the binding and, if the parent is a View3D, repoints m_axisX
            // at once.
            set { SetXAxisBinding(value); OnPropertyChanged(this, this, 96, ""); }
        }
        internal Axis3DBinding m_xAxisBinding;


        /// <summary>
        /// Y axis binding.
        /// </summary>
        [Description("Y axis binding.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding YAxisBinding
        {
            get { return m_yAxisBinding; }
            // The flag value passed here differs from the one used by the X and Z setters.
            set { SetYAxisBinding(value); OnPropertyChanged(this, this, 4192, ""); }
        }
        internal Axis3DBinding m_yAxisBinding;


        /// <summary>
        /// Z axis binding.
        /// </summary>
        [Description("Z axis binding.")]
        [DefaultValue(Axis3DBinding.Primary)]
        public Axis3DBinding ZAxisBinding
        {
            get { return m_zAxisBinding; }
            set { SetZAxisBinding(value); OnPropertyChanged(this, this, 96, ""); }
        }
        internal Axis3DBinding m_zAxisBinding;


        /// <summary>
        /// Include in autofit.
        /// </summary>
        [Description("Include in autofit.")]
        public bool IncludeInAutoFit
        {
            get { return m_bIncludeInAutoFit; }
            // GetMinMaxValues does not read this flag; it only stores the value and raises the
            // change.
            set { m_bIncludeInAutoFit = value; OnPropertyChanged(this, this, 0, ""); }
        }
        internal bool m_bIncludeInAutoFit;


        /// <summary>
        /// Is the series visible.
        /// </summary>
        [Description("Is the series visible.")]
        public bool Visible
        {
            get { return m_bVisible; }
            set { m_bVisible = value; OnPropertyChanged(this, this, 0, ""); }
        }


        /// <summary>
        /// Enlists the series title text in Legend box of the chart.
        /// </summary>
        [Description("Enlists the series title text in Legend box of the chart.")]
        public bool ShowInLegendBox
        {
            get { return m_bShowInLegendBox; }
            set { m_bShowInLegendBox = value; OnPropertyChanged(this, this, 16, ""); }
        }
        internal bool m_bShowInLegendBox = true;


        /// <summary>
        /// Cursor tracking enabled.
        /// </summary>
        [Description("Cursor tracking enabled.")]
        public bool CursorTrackEnabled
        {
            get { return m_bEnableCursorTracking; }
            // Unlike the other setters, this one raises OnPropertyChanged only when
            // SetTargetValueIfDifferentFrom returns true.
            set { if (ChartNode.SetTargetValueIfDifferentFrom(ref m_bEnableCursorTracking, value) == true) { OnPropertyChanged(this, this, 0, ""); } }
        }


        /// <summary>
        /// Series index in LegendBox.
        /// </summary>
        [Description("Series index in LegendBox.")]
        [DefaultValue(-1)]
        public int LegendBoxOrderIndex
        {
            get { return m_iLegendBoxOrderIndex; }
            set { m_iLegendBoxOrderIndex = value; OnPropertyChanged(this, this, 16, ""); }
        }
        /// <summary>
        /// -1 is also the declared default of LegendBoxOrderIndex.
        /// </summary>
        internal int m_iLegendBoxOrderIndex = -1;



        /// <summary>
        /// Created in Initialize and again after deserialization, since it is not serialized.
        /// Dispose disposes it and sets it to null.
        /// </summary>
        [NonSerialized]
        internal LegendBoxObject m_legendBoxObject;
        /// <summary>
        /// Set when the draw data must be built again before the next draw.
        /// </summary>
        [NonSerialized]
        internal bool rbmdm = true;
        [NonSerialized]
        internal bool m_bAuxFlag;


        /// <summary>
        /// Owner view.
        /// </summary>
        [Browsable(false)]
        [Description("Owner view.")]
        public View3D OwnerView
        {
            get
            {
                // Returns null when there is no parent or the parent is not a View3D.
                return m_Parent as View3D;
            }
        }



        /// <summary>
        /// Parameterless constructor used for deserialization. It runs no Initialize, so material,
        /// axes and legend object are set up later by OnSeriesDeserialized, SetNewParent or
        /// UpdateAxesAfterDeserialization.
        /// </summary>
        public SeriesBase3D()
        {
        }


        public SeriesBase3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
            : base(owner)
        {
            // The owner is kept here as well as in the base, so that axes can be resolved after
            // deserialization without relying on m_Parent.
            OwnerViewDeSerialization = owner;
            
            m_xAxisBinding = xAxis;
            m_yAxisBinding = yAxis;
            m_zAxisBinding = zAxis;

            // The bindings must be stored before Initialize, because UpdateAxisReferences reads
            // them to pick primary or secondary axes.
            Initialize();
        }


        private void Initialize()
        {
            // Order matters: the material is created first, then the axes are resolved from the
            // parent set by the base constructor, then user interaction is switched off and the
            // legend object is created.
            CreateMaterial();
            UpdateAxisReferences();

            m_bUserInteraction = false;

            m_legendBoxObject = new LegendBoxObject(this);
        }


        [OnDeserialized()]
        void OnSeriesDeserialized(StreamingContext sc)
        {
            // Non-serialized fields come back with default values (0 and false), so they are
            // restored to their constructor-time values here. The legend object is rebuilt because
            // it was not stored.
            m_sortDepth = -1;
            m_bNeedsUpdate = true;

            m_legendBoxObject = new LegendBoxObject(this);
        }


        protected virtual void CreateMaterial()
        {
            // Virtual so a derived series can create a different material. SetMaterial also calls
            // it when given null.
            m_material = new Material3D(this);
        }


       
        internal void UpdateAxesAfterDeserialization()
        {
            // Nothing to resolve if the series was created with the parameterless constructor and
            // no owner was stored.
            if (OwnerViewDeSerialization == null)
            {
                return;
            }

            // Each axis picks the view's primary field for Primary and the secondary field for any
            // other binding value.
            if (m_xAxisBinding == Axis3DBinding.Primary)
            {
                m_axisX = OwnerViewDeSerialization.m_XAxisPrimary3D;
            }
            else
            {
                m_axisX = OwnerViewDeSerialization.m_XAxisSecondary3D;
            }

            if (m_yAxisBinding == Axis3DBinding.Primary)
            {
                m_axisY = OwnerViewDeSerialization.m_YAxisPrimary3D;
            }
            else
            {
                m_axisY = OwnerViewDeSerialization.m_YAxisSecondary3D;
            }

            if (m_zAxisBinding == Axis3DBinding.Primary)
            {
                m_axisZ = OwnerViewDeSerialization.m_ZAxisPrimary3D;
            }
            else
            {
                m_axisZ = OwnerViewDeSerialization.m_ZAxisSecondary3D;
            }
        } 




        internal void UpdateAxisReferences() 
        {
            // With no parent, the axis fields keep their previous values, which may be null.
            if (m_Parent == null)
            {
                return;
            }
            
            View3D owner = m_Parent as View3D;
            if (m_xAxisBinding == Axis3DBinding.Primary)
            {
                m_axisX = owner.m_XAxisPrimary3D;
            }
            else
            {
                m_axisX = owner.m_XAxisSecondary3D;
            }

            if (m_yAxisBinding == Axis3DBinding.Primary)
            {
                m_axisY = owner.m_YAxisPrimary3D;
            }
            else
            {
                m_axisY = owner.m_YAxisSecondary3D;
            }

            if (m_zAxisBinding == Axis3DBinding.Primary)
            {
                m_axisZ = owner.m_ZAxisPrimary3D;
            }
            else
            {
                m_axisZ = owner.m_ZAxisSecondary3D;
            }
        }


        /// <summary>
        /// Gray unless a derived series overrides it.
        /// </summary>
        internal virtual ColorRD GetDefaultColor()
        {
            return ColorRD.Gray;
        }


        /// <summary>
        /// Lets a series be passed where a LegendBoxObject is expected. After Dispose this yields
        /// null.
        /// </summary>
        public static implicit operator LegendBoxObject(SeriesBase3D s)
        {
            return s.m_legendBoxObject;
        }
        LegendBoxObject ILegendBoxObjectContainer.getLegendBoxObject()
        {
            return m_legendBoxObject;
        }


        protected override void Dispose(bool disposing)
        {
            // Managed objects are disposed only on the disposing path. The references are cleared
            // on both paths so the series no longer holds them.
            if (disposing)
            {
                if (m_material != null) { m_material.Dispose(); }
                if (m_legendBoxObject != null) { m_legendBoxObject.Dispose(); }

                FreeDrawData();
            }

            m_legendBoxObject = null;
            m_material = null;
            m_axisX = null;
            m_axisY = null;
            m_axisZ = null;

            base.Dispose(disposing);
        }


        internal virtual string GetDescriptionText()
        {
            // Derived series must override this before it is called, or it throws.
            throw new NotSupportedException();
        }


        void SetMaterial(Material3D material)
        {
            m_material = material;
            if (m_material != null)
            {                
                // A supplied material is reparented to this series so its change notifications
                // reach this series.
                m_material.SetNewParent(this);
            }
            else
            {
                CreateMaterial();
            }
        }


        private void SetXAxisBinding(Axis3DBinding axisBinding)
        {
            m_xAxisBinding = axisBinding;

            // If there is no View3D parent yet, only the binding is stored. The axis reference is
            // picked up later by SetNewParent through UpdateAxisReferences, and only if one of the
            // axis fields is null.
            View3D objView = m_Parent as View3D;
            if (objView != null)
            {
                if (m_xAxisBinding == Axis3DBinding.Primary)
                {
                    m_axisX = objView.m_XAxisPrimary3D;
                }
                else
                {
                    m_axisX = objView.m_XAxisSecondary3D;
                }
            }
        }

        private void SetYAxisBinding(Axis3DBinding axisBinding)
        {
            m_yAxisBinding = axisBinding;

            View3D objView = m_Parent as View3D;
            if (objView != null)
            {
                if (m_yAxisBinding == Axis3DBinding.Primary)
                {
                    m_axisY = objView.m_YAxisPrimary3D;
                }
                else
                {
                    m_axisY = objView.m_YAxisSecondary3D;
                }
            }
        }

        private void SetZAxisBinding(Axis3DBinding axisBinding)
        {
            m_zAxisBinding = axisBinding;

            View3D objView = m_Parent as View3D;
            if (objView != null)
            {
                if (m_zAxisBinding == Axis3DBinding.Primary)
                {
                    m_axisZ = objView.m_ZAxisPrimary3D;
                }
                else
                {
                    m_axisZ = objView.m_ZAxisSecondary3D;
                }
            }
        }


        /// <summary>
        /// Unlike m_axisX, this reads the parent view on every call, so it reflects the current
        /// binding even if the cached field is stale.
        /// </summary>
        public Axis3DBase GetXAxis()
        {
            View3D v = m_Parent as View3D;
            if (m_xAxisBinding == Axis3DBinding.Primary)
            {
                return v.m_XAxisPrimary3D;
            }
            else
            {
                return v.m_XAxisSecondary3D;
            }
        }


        public Axis3DBase GetYAxis()
        {
            View3D v = m_Parent as View3D;
            if (m_yAxisBinding == Axis3DBinding.Primary)
            {
                return v.m_YAxisPrimary3D;
            }
            else
            {
                return v.m_YAxisSecondary3D;
            }
        }


        public Axis3DBase GetZAxis()
        {
            View3D v = m_Parent as View3D;
            if (m_zAxisBinding == Axis3DBinding.Primary)
            {
                return v.m_ZAxisPrimary3D;
            }
            else
            {
                return v.m_ZAxisSecondary3D;
            }
        }


        /// <summary>
        /// Appends to the caller's list without clearing it. Each point is mapped axis by axis
        /// through ValueTo3DWorldCoord and narrowed to float.
        /// </summary>
        internal void GetPoints<TList>(ref TList nativeArray) where TList : IList<Vector3>
        {
            for (int i = 0; i < GetPointCount(); i++)
            {
                PointDouble3D valuesXYZ = GetPoint(i);
                // A point is skipped only when all three coordinates are double.MinValue. For
                // example, (MinValue, 2, MinValue) is still added. This matches the skip rule in
                // GetMinMaxValues.
                if (valuesXYZ.X != double.MinValue || valuesXYZ.Y != double.MinValue || valuesXYZ.Z != double.MinValue)
                {
                    nativeArray.Add(new Vector3((float)m_axisX.ValueTo3DWorldCoord(valuesXYZ.X),
                        (float)m_axisY.ValueTo3DWorldCoord(valuesXYZ.Y),
                        (float)m_axisZ.ValueTo3DWorldCoord(valuesXYZ.Z)));
                }
            }
        }




        internal virtual bool InteractiveObjectStateChanged(UserInteractiveDeviceEventArgs args,
                                    UserInteractiveDeviceEventType evntType,
                                  SharpDX.Ray ray,
            global::ElvaRo.Common.InternalEnums.PositionOverStatus targetType)
        {
            // With interaction switched off, the state is forced to Idle and no event is reported,
            // even if the mouse is over the series.
            if (m_bUserInteraction == false)
            {
                m_interactionState = UserInteractiveObject.InteractionState.Idle;
                return false;
            }

            // Hit testing needs the chart and its m_rd, so without them the call reports no change
            // and leaves the state alone.
            if (m_Parent == null || m_Chart == null || m_Chart.m_rd == null)
            {
                return false;
            }

            m_userInteractiveDeviceEventArgs = args;
            m_userInteractiveDeviceEventType = evntType;

            var mousePos = m_Chart.rjped;
            int mouseX = (int)mousePos.X;
            int mouseY = (int)mousePos.Y;
            m_bCurrentStateChanged = false;

            // Store last mouse position.
            if (evntType == UserInteractiveDeviceEventType.ButtonDown)
            {
                // On a button press, the last position equals the current one, so the movement
                // measured at the press is zero. On other events it is the position stored by the
                // previous call.
                m_iLastMouseX = mouseX;
                m_iLastMouseY = mouseY;
            }
            else
            {
                m_iLastMouseX = m_iMouseX;
                m_iLastMouseY = m_iMouseY;
            }

            // Update mouse position.
            m_iMouseX = mouseX;
            m_iMouseY = mouseY;

            // Record the interaction state before processing. This is
            // done to be able to check if some event was generated.
            m_enumPrevState = m_interactionState;

            // The caller can give the over or not-over result directly. Only Unknown triggers a
            // ray hit test here.
            if (targetType == global::ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver)
            {
                m_bMouseIsOver = true;
            }

            if (targetType == global::ElvaRo.Common.InternalEnums.PositionOverStatus.NotOver)
            {
                m_bMouseIsOver = false;
            }

            if (targetType == global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown)
            {
                float distance = 0;
                // The hit distance is computed but not used in this method.
                m_bMouseIsOver = IsPositionOver(m_iMouseX, m_iMouseY, ray, out distance);
            }

            if (m_bMouseIsOver)
            {
                HandleOver();
            }
            else
            {
                HandleNotOver();
            }

            // Return if any event was generated.
            m_bCurrentStateChanged |= (m_enumPrevState != m_interactionState);
            return m_enumPrevState != m_interactionState;
        }


        internal virtual void ResetRenderState()
        {
            if (m_legendBoxObject != null)
            {
                // The legend rectangles are replaced with default RectangleRD values.
                m_legendBoxObject.m_rectLegendBoxTitleText = new RectangleRD();
                m_legendBoxObject.m_rectLegendCheckBox = new RectangleRD();
            }
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddLegendIcon);
        }



        /// <summary>
        /// Public screen-point hit test. It returns false until the chart, its rbiwc and its m_rd
        /// exist.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if (m_Chart == null || m_Chart.rbiwc == null || m_Chart.m_rd == null)
            {
                return false;
            }

            float distance = 0;

            if (useDIP == true)
            {
                // With useDIP, the coordinates are converted to pixels before the pick ray is
                // built, so the ray and x, y use the same units.
                ConvertIntPairToPx(ref x, ref y);
            }

            return IsPositionOver(x, y, m_Chart.rbiwc.CreatePickRay(new Vector2(x, y)), out distance);
        }


        /// <summary>
        /// Base version reports no hit and a distance of -1. Series that can be picked override it
        /// with real geometry tests.
        /// </summary>
        internal virtual bool IsPositionOver(int x, int y, Ray ray, out float distance, bool bOmitEntityCheck = false)
        {
            distance = -1;
            return false;
        }


        public virtual void InvalidateData()
        {
            // Clears the extents cache, so the next GetMinMaxValues call rescans every point.
            m_bMinMaxCalculated = false;
            OnPropertyChanged(this, this, 32, "");
        }


        /// <summary>
        /// Zero in the base, so GetPoints adds nothing and GetMinMaxValues returns false unless a
        /// derived series overrides this.
        /// </summary>
        internal virtual int GetPointCount()
        {
            return 0;
        }

        internal virtual PointDouble3D GetPoint(int index)
        {
            throw new NotSupportedException();
        }

        public virtual bool GetMinMaxValues(out PointDouble3D pMin, out PointDouble3D pMax)
        {
            // Cached extents are returned as new PointDouble3D values built from the stored
            // fields.
            if (m_bMinMaxCalculated)
            {
                pMin = new PointDouble3D(m_pMin.X, m_pMin.Y, m_pMin.Z);
                pMax = new PointDouble3D(m_pMax.X, m_pMax.Y, m_pMax.Z);
                return true;
            }

            int iValueCount = GetPointCount();
            if (iValueCount < 1)
            {
                // With no points, both outputs are zero, false is returned and nothing is cached,
                // so the next call checks again.
                pMin = new PointDouble3D(0, 0, 0);
                pMax = new PointDouble3D(0, 0, 0);
                return false;
            }

            double XMIN = double.MaxValue;
            double YMIN = double.MaxValue;
            double ZMIN = double.MaxValue;
            double XMAX = double.MinValue;
            double YMAX = double.MinValue;
            double ZMAX = double.MinValue;

            // For bar series, the Y range is seeded with the base level so it always includes it.
            // With base level 0 and Y values 5 to 10, the result is YMIN 0 and YMAX 10.
            if (this is BarSeries3D)
            {
                YMIN = (this as BarSeries3D).m_dBaseLevel;
                YMAX = (this as BarSeries3D).m_dBaseLevel;
            }


            // If every point is skipped, the X and Z extents keep their seeds (min
            // double.MaxValue, max double.MinValue), and the method still caches them and returns
            // true.
            for (int i = 0; i < iValueCount; i++)
            {
                PointDouble3D valuesXYZ = GetPoint(i);
                // Points whose X, Y and Z are all double.MinValue are never drawn, so they are skipped.
                if (valuesXYZ.X == double.MinValue && valuesXYZ.Y == double.MinValue && valuesXYZ.Z == double.MinValue) { continue; }
                if (valuesXYZ.X < XMIN) { XMIN = valuesXYZ.X; }
                if (valuesXYZ.Y < YMIN) { YMIN = valuesXYZ.Y; }
                if (valuesXYZ.Z < ZMIN) { ZMIN = valuesXYZ.Z; }
                if (XMAX < valuesXYZ.X) { XMAX = valuesXYZ.X; }
                if (YMAX < valuesXYZ.Y) { YMAX = valuesXYZ.Y; }
                if (ZMAX < valuesXYZ.Z) { ZMAX = valuesXYZ.Z; }
            }

            // Stores the extents in the cache fields. The outputs are then rebuilt as new points
            // from the same values.
            pMin.X = m_pMin.X = XMIN;
            pMin.Y = m_pMin.Y = YMIN;
            pMin.Z = m_pMin.Z = ZMIN;
            pMax.X = m_pMax.X = XMAX;
            pMax.Y = m_pMax.Y = YMAX;
            pMax.Z = m_pMax.Z = ZMAX;
            pMin = new PointDouble3D(XMIN, YMIN, ZMIN);
            pMax = new PointDouble3D(XMAX, YMAX, ZMAX);

            // The cache stays valid until InvalidateData clears it.
            m_bMinMaxCalculated = true;

            return true;
        }
        [NonSerialized]
        protected bool m_bMinMaxCalculated = false;
        PointDouble3D m_pMin, m_pMax;

        internal double ParseDouble(string text)
        {
            double x = double.NaN;
            try
            {
                // Commas become dots before invariant parsing, so "1,5" gives 1.5. "1,234.5"
                // becomes "1.234.5", which fails to parse and gives NaN.
                text = text.Replace(',', '.');
                x = Double.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
            }
            // Any parse failure is swallowed, so callers detect bad text by checking for NaN.
            return x;
        }

        internal double ParseDouble(string text, char decimalSeparator)
        {
            // NaN is the result whenever ChartTools.TextToDoubleNumber throws. If it returns without writing a
            // value, x keeps whatever the out argument holds.
            double x = double.NaN;
            try
            {
                ChartTools.TextToDoubleNumber(text, decimalSeparator, out x);
            }
            catch
            {
            }
            return x;
        }


        /// <summary>
        /// Same pattern as ParseDouble with a separator: NaN when the converter throws.
        /// </summary>
        internal float ParseFloat(string text, char decimalSeparator)
        {
            float f = float.NaN;
            try
            {
                ChartTools.TextToFloatNumber(text, decimalSeparator, out f);
            }
            catch 
            {
            }
            return f;
        }


        internal virtual ColorRD GetHighlightColor()
        {
            // White unless a derived series overrides it.
            return ColorRD.White;
        }


        /// <summary>
        /// The base cursor lookup reports no point: NaN point coordinates, a NaN screen point, and
        /// float.MaxValue as the distance.
        /// </summary>
        PointDouble3D IDataCursor<PointDouble3D>.rbrkj(PointFloat point, DataCursor.DataCursor dataCursor, out PointFloat screenPoint, out float distance)
        {
            screenPoint = PointFloat.NaN;
            distance = float.MaxValue;
            return PointDouble3D.NaN;
        }


        /// <summary>
        /// The base has no file format, so both CSV methods return false without touching the file.
        /// </summary>
        public virtual bool LoadFromCSV(string file, SeparatorCSV separator)
        {
            return false;
        }


        public virtual bool SaveToCSV(string file, SeparatorCSV separator)
        {
            return false;
        }

        internal override void OnPropertyChanged(Object source, Object origin, UInt32 flags, string extraBrief)
        {
            // The series always puts itself in as the source, whatever the caller passed, while
            // keeping the given origin and flags.
            base.OnPropertyChanged(this, origin, flags, extraBrief);
        }



        internal override bool SetNewParent(IChartNodeInt owner)
        {
            // The base result is kept, and the material's reparent result is ORed in, so true
            // means either one changed.
            bool changed = base.SetNewParent(owner);

            // A missing axis reference means the series was never bound to a view, or was
            // deserialized. The axes are resolved again, and the draw data and render state are
            // dropped so nothing built without axes is kept.
            if (m_axisX == null || m_axisY == null || m_axisZ == null)
            {
                UpdateAxisReferences();
                FreeDrawData();
                ResetRenderState();
            }

            if (m_material != null)
            {
                changed |= m_material.SetNewParent(this);
            }

            return changed;
        }


        public override string ToString()
        {
            // Returns an empty string rather than the type name.
            return "";
        }
    }
}
