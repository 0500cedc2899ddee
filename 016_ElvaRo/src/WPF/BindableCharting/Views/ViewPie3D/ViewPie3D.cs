/*
 * Drives a 3D pie or donut chart view. Each dependency property has a change callback that copies
 * the new value into an internal field and then invalidates the chart; the rest of the class reads
 * those fields. The view owns a material, a legend box and zoom-pan options, and it binds a slice
 * collection and an annotation collection, giving every child this view as owner through
 * SetSubNodeOwners. Pointer move, press and click events are offered in a fixed order: chart
 * title, scroll bars, legend box, annotations from last to first, slice titles, and finally the
 * slices hit by a ray cast from the camera. The first handler that reports a change ends routing.
 * Draw data is freed on any child change not relayed by the camera, on resize and on slice list
 * changes. The class also lays out the legend box and produces zoom check points along each
 * slice's rim.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using ElvaRo.Common.InternalEnums;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Annotations;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using SharpDX;

namespace ElvaRo.WPF.BindableCharting.Views.ViewPie3D
{

    /// <summary>
    /// Provides specialized views and tools for 3D pie charts.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("3D pie view class.")]
    public class ViewPie3D : View3DBase
    {
        #region Constants

        /// <summary>
        /// X and Z are the width and depth of the pie group, so they give the default diameter. Y
        /// is its height, which CreateDimensions also copies into the Thickness property, giving a
        /// default thickness of 25.
        /// </summary>
        internal const float PieDimensionsX = 150f; // fixed dimensions for the pie / donut group

        internal const float PieDimensionsY = 25f;  // fixed dimensions for the pie / donut group

        internal const float PieDimensionsZ = 150f; // fixed dimensions for the pie / donut group

        #endregion Constants

        #region Fields

        /// <summary>
        /// Mirror of the Style property. Only StyleChanged writes it, and only when the value
        /// differs.
        /// </summary>
        internal PieStyle3D m_enumPieStyle = PieStyle3D.Pie;

        /// <summary>
        /// Explode distance as a percent of the radius. GetZoomCheckPoints enlarges the radius of
        /// exploded slices by r * percent / 100, so a radius of 75 at 10 becomes 82.5.
        /// CoerceExplodePercents clamps only negative values to 0, so values above 100 are kept.
        /// </summary>
        internal double m_dExplodePercent = 10;
        /// <summary>
        /// Donut hole size in percent, kept in the range 0..100 by CoercePercentage before
        /// DonutInnerPercentsChanged stores it.
        /// </summary>
        internal double m_dDonutInnerPercent = 50;

        /// <summary>
        /// Mirrors of TitlesStyle and TitlesNumberFormat. Their callbacks store every new value
        /// without an equality check and invalidate with no flags.
        /// </summary>
        internal PieTitleStyle m_titlesStyle = PieTitleStyle.Titles;
        internal String m_strTitlesNumberFormat = "0.0";

        /// <summary>
        /// Edge rounding percent, clamped to 0..100 by CoercePercentage.
        /// </summary>
        internal double m_dRoundingPercentage = 5;

        /// <summary>
        /// Start angle of the first slice. No coercion is applied, so any double is stored as
        /// given.
        /// </summary>
        internal double m_dStartAngle = 0;

        /// <summary>
        /// Lighting scheme mirror. LightingSchemeChanged also applies the matching predefined
        /// lights to the view.
        /// </summary>
        internal LightingScheme m_lightingScheme = LightingScheme.DirectionalFromCamera;

        /// <summary>
        /// Owned material. Construct creates it, and SetMaterial replaces a null value with a new
        /// default, so after any property change the field refers to a material.
        /// </summary>
        internal MaterialPie3D m_material = null;

        /// <summary>
        /// Owned legend box. SetLegendBox3DPie stores null as given, and the input handlers test
        /// the field for null before using the legend box.
        /// </summary>
        internal LegendBoxPie3D m_legendBox3DPie = null;

        /// <summary>
        /// Zoom, pan and rotation options, read directly by DeviceButtonDown to decide between
        /// rotating and panning. A null assignment is replaced by a fresh default in
        /// SetZoomPanOptions.
        /// </summary>
        internal ZoomPanOptionsPie3D m_zoomPanOptions = null;

        /// <summary>
        /// The same instance as the Values property, assigned in ValuesChanged. It is null only
        /// when Values is set to null.
        /// </summary>
        internal PieSliceCollection m_listPieItems = null;

        /// <summary>
        /// The same instance as the Annotations property, assigned in AnnotationsChanged.
        /// </summary>
        internal Annotation3DPieCollection m_listAnnotations = null;

        /// <summary>
        /// Slice count recorded by the last UpdateSliceCount call. SetSubNodeOwners keeps reporting
        /// a change while the live count differs from it. Not serialized, so it restarts at 0.
        /// </summary>
        [NonSerialized]
        internal int m_iPieItemCount = 0;

        /// <summary>
        /// Sum of the absolute values of all non-NaN slice values, rebuilt by UpdateSliceTotal. For
        /// values 4, -6 and NaN it holds 10.
        /// </summary>
        [NonSerialized]
        internal double m_dSliceTotal = 0;

        /// <summary>
        /// Annotation count seen by the last SetSubNodeOwners call. A difference marks the
        /// ownership pass as changed, and the new count is then recorded.
        /// </summary>
        [NonSerialized]
        private int m_iAnnotationCount = 0;

        /// <summary>
        /// Guards the total computed in UpdateSliceTotal. It is not serialized, so both Construct
        /// and OnDeserialized create it; without it the lock statement would throw.
        /// </summary>
        [NonSerialized]
        private object m_updateSliceLock;

        /// <summary>
        /// Hit list built by DetectNearestObjectAtPosition, sorted nearest first. It is created on
        /// first use and cleared on each later call. DeviceButtonUp resets every entry after index
        /// 0 to idle.
        /// </summary>
        [NonSerialized]
        private List<UserInteractiveObjectHitInfo3D> m_listNearestMousedObjects = null;

        #endregion Fields

        #region Property storages

        /// <summary>
        /// Storage for dependency property <seealso cref="Style"/>.
        /// </summary>
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register("Style", typeof(PieStyle3D), typeof(ViewPie3D), new PropertyMetadata(PieStyle3D.Pie, StyleChanged));

        /// <summary>
        /// Storage for dependency property <seealso cref="ExplodePercents"/>.
        /// </summary>
        public static readonly DependencyProperty ExplodePercentsProperty = RegisterDependencyProperty<double, ViewPie3D>("ExplodePercents", 10d, ExplodePercentsChanged, CoerceExplodePercents);

        /// <summary>
        /// Storage for dependency property <seealso cref="DonutInnerPercents"/>.
        /// </summary>
        public static readonly DependencyProperty DonutInnerPercentsProperty = RegisterDependencyProperty<double, ViewPie3D>("DonutInnerPercents", 50d, DonutInnerPercentsChanged, CoercePercentage);

        /// <summary>
        /// Storage for dependency property <seealso cref="Values"/>.
        /// </summary>
        public static readonly DependencyProperty ValuesProperty = DependencyProperty.Register("Values", typeof(PieSliceCollection), typeof(ViewPie3D), new PropertyMetadata(null, ValuesChanged));


        /// <summary>
        /// Storage for dependency property <seealso cref="Thickness"/>.
        /// </summary>
        public static readonly DependencyProperty ThicknessProperty = RegisterDependencyProperty<double, ViewPie3D>("Thickness", 25d, ThicknessChanged, CoerceThickness);

        /// <summary>
        /// Storage for dependency property <seealso cref="TitlesStyle"/>.
        /// </summary>
        public static readonly DependencyProperty TitlesStyleProperty = DependencyProperty.Register("TitlesStyle", typeof(PieTitleStyle), typeof(ViewPie3D), new PropertyMetadata(PieTitleStyle.Titles, TitlesStyleChanged));

        /// <summary>
        /// Storage for dependency property <seealso cref="TitlesNumberFormat"/>.
        /// </summary>
        public static readonly DependencyProperty TitlesNumberFormatProperty = DependencyProperty.Register("TitlesNumberFormat", typeof(string), typeof(ViewPie3D), new PropertyMetadata("0.0", TitlesNumberFormatChanged));

        /// <summary>
        /// Storage for dependency property <seealso cref="Rounding"/>.
        /// </summary>
        public static readonly DependencyProperty RoundingProperty = RegisterDependencyProperty<double, ViewPie3D>("Rounding", 5d, RoundingChanged, CoercePercentage);


        /// <summary>
        /// Storage for dependency property <seealso cref="StartAngle"/>.
        /// </summary>
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register("StartAngle", typeof(double), typeof(ViewPie3D), new PropertyMetadata(0d, StartAngleChanged));

        /// <summary>
        /// Storage for dependency property <seealso cref="LightingScheme"/>.
        /// </summary>
        public static readonly DependencyProperty LightingSchemeProperty = DependencyProperty.Register("LightingScheme", typeof(LightingScheme), typeof(ViewPie3D), new PropertyMetadata(LightingScheme.DirectionalFromCamera, LightingSchemeChanged));

        /// <summary>
        /// Storage for dependency property <seealso cref="Annotations"/>.
        /// </summary>
        public static readonly DependencyProperty AnnotationsProperty = DependencyProperty.Register("Annotations", typeof(Annotation3DPieCollection), typeof(ViewPie3D), new PropertyMetadata(null, AnnotationsChanged));

        /// <summary>
        /// Storage for dependency property <seealso cref="Material"/>.
        /// </summary>
        public static readonly DependencyProperty MaterialProperty = DependencyProperty.Register("Material", typeof(MaterialPie3D), typeof(ViewPie3D), new PropertyMetadata(null, MaterialChanged));

        /// <summary>
        /// Storage for dependency property <seealso cref="LegendBox3DPie"/>.
        /// </summary>
        public static readonly DependencyProperty LegendBox3DPieProperty = DependencyProperty.Register("LegendBox3DPie", typeof(LegendBoxPie3D), typeof(ViewPie3D), new PropertyMetadata(null, LegendBox3DPieChanged));

        /// <summary>
        /// Storage for dependency property <seealso cref="ZoomPanOptions"/>.
        /// </summary>
        public static readonly DependencyProperty ZoomPanOptionsProperty = DependencyProperty.Register("ZoomPanOptions", typeof(ZoomPanOptionsPie3D), typeof(ViewPie3D), new PropertyMetadata(null, ZoomPanOptionsChanged));

        #endregion Property storages

        #region Construction and destruction

        /// <param name="owner">Owner chart.</param>
        public ViewPie3D(LightningChart owner)
            : base(owner)
        {
            // Both constructors share Construct. This one passes the owner chart to the base view
            // first.
            Construct();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewPie3D"/> class.
        /// Parameterless constructor added because xaml code parser cannot handle parameters.
        /// </summary>
        public ViewPie3D()
        {
            // Parameterless path, also used by CreateInstanceCore, so clones start with their own
            // material, legend box, options and collections before ClonePrivates overwrites
            // fields.
            Construct();
        }

        /// <summary>
        /// On a disposing call, the material, legend box and zoom options are disposed because this
        /// view creates or holds them. The annotation, hit and slice collections are only cleared;
        /// their items are not disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_material != null)
                {
                    m_material.Dispose();
                }

                if (m_legendBox3DPie != null)
                {
                    m_legendBox3DPie.Dispose();
                }

                if (m_listAnnotations != null)
                {
                    m_listAnnotations.Clear();
                }

                if (m_listNearestMousedObjects != null)
                {
                    m_listNearestMousedObjects.Clear();
                }

                if (m_listPieItems != null)
                {
                    m_listPieItems.Clear();
                }

                if (m_zoomPanOptions != null)
                {
                    m_zoomPanOptions.Dispose();
                }
            }

            // These three references are dropped whether or not disposing is true, and then the
            // base view releases its own resources.
            m_material = null;
            m_legendBox3DPie = null;
            m_zoomPanOptions = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// The lock must be created before Values is assigned at the end, because ValuesChanged
        /// calls UpdateSliceTotal, which locks on it. Material, legend box and options are created
        /// before the collections, so the ownership passes that the collection callbacks trigger
        /// find them in place.
        /// </summary>
        private void Construct()
        {
            m_updateSliceLock = new object();

            CreateMaterial();

            CreateLegendBox3DPie();

            CreateZoomPanOptions();

            // The lights built by the base view are disposed and replaced with the default light
            // set.
            m_listLights.DisposeAllAndClear();
            m_listLights = View3DBase.CreateDefaultLights();

            // Assigning through the property rather than the field runs AnnotationsChanged. That
            // callback sets m_listAnnotations, points the collection's owner reference at this
            // view and subscribes to its changes.
            Annotations = new Annotation3DPieCollection();

            // Assigned last. ValuesChanged binds the collection, then computes the slice total
            // under m_updateSliceLock and invalidates the chart.
            Values = new PieSliceCollection();
        }

        /// <summary>
        /// Disposes any previous material and creates a new one owned by this view. SetCurrentValue
        /// updates the property without clearing a binding, and its change callback runs
        /// SetMaterial with the same instance, which re-parents it.
        /// </summary>
        private void CreateMaterial()
        {
            if (m_material != null)
            {
                m_material.Dispose();
            }

            m_material = new MaterialPie3D(this);
            SetCurrentValue(MaterialProperty, m_material);
        }

        /// <summary>
        /// Same pattern as CreateMaterial: dispose the old legend box, create a new one, and
        /// publish it through SetCurrentValue so LegendBox3DPieChanged re-parents it.
        /// </summary>
        private void CreateLegendBox3DPie()
        {
            if (m_legendBox3DPie != null)
            {
                m_legendBox3DPie.Dispose();
            }

            m_legendBox3DPie = new LegendBoxPie3D(this);
            SetCurrentValue(LegendBox3DPieProperty, m_legendBox3DPie);
        }

        /// <summary>
        /// After the base camera is built, the pie perspective preset is applied without triggering
        /// a refresh.
        /// </summary>
        protected override void CreateCamera()
        {
            base.CreateCamera();
            m_camera.SetPredefinedCameraWithoutRefresh(PredefinedCamera.PiePerspective);
        }

        /// <summary>
        /// Replaces the base dimensions with the fixed 150 x 25 x 150 pie group.
        /// </summary>
        protected override void CreateDimensions()
        {
            // 150 units wide + 150 for diameter
            m_dimensions = new SizeDoubleXYZ(this, PieDimensionsX, PieDimensionsY, PieDimensionsZ);
            // Publishes the new object through the Dimensions property storage while keeping any
            // binding.
            SetCurrentValue(DimensionsProperty, m_dimensions);

            // Thickness is synchronised to the height. ThicknessChanged then writes the same value
            // back into the dimensions and invalidates the chart.
            SetCurrentValue(ThicknessProperty, m_dimensions.m_dHeight);
        }

        /// <summary>
        /// Unlike CreateMaterial, this does not dispose a previous instance; SetZoomPanOptions
        /// calls it only when the field is null. The SetCurrentValue call re-enters
        /// ZoomPanOptionsChanged, which returns at once because the field already equals the new
        /// value.
        /// </summary>
        private void CreateZoomPanOptions()
        {
            m_zoomPanOptions = new ZoomPanOptionsPie3D(this);
            SetCurrentValue(ZoomPanOptionsProperty, m_zoomPanOptions);
        }

        /// <summary>
        /// A non-null material is adopted and re-parented. A null value is replaced with a default,
        /// so the Material property never stays null.
        /// </summary>
        private void SetMaterial(MaterialPie3D value)
        {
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
        /// The legend box is adopted as given. Null is allowed and is not replaced.
        /// </summary>
        private void SetLegendBox3DPie(LegendBoxPie3D value)
        {
            m_legendBox3DPie = value;

            if (m_legendBox3DPie != null)
            {
                m_legendBox3DPie.SetSubNodeOwners(this);
            }
        }

        /// <summary>
        /// Same contract as SetMaterial: a null value is replaced by a newly created default, and a
        /// non-null value is re-parented to this view.
        /// </summary>
        private void SetZoomPanOptions(ZoomPanOptionsPie3D value)
        {
            m_zoomPanOptions = value;

            if (m_zoomPanOptions != null)
            {
                m_zoomPanOptions.SetSubNodeOwners(this);
            }
            else
            {
                CreateZoomPanOptions();
            }
        }

        #endregion Construction and destruction

        #region Properties

        /// <summary>
        /// Gets or sets pie draw style.
        /// </summary>
        [Description("Gets or sets 3D pie draw style. This is a dependency property.")]
        public PieStyle3D Style
        {
            get { return (PieStyle3D)GetValue(StyleProperty); }
            // SetValue runs StyleChanged, which does nothing if the stored style is already equal.
            set { SetValue(StyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets percent of pie (not donut) items explode away from center, can be from 0 to 100.
        /// </summary>
        [Description("Gets or sets explode percent. This is a dependency property.")]
        public double ExplodePercents
        {
            get { return (double)GetValue(ExplodePercentsProperty); }
            // Negative values are coerced to 0 before ExplodePercentsChanged stores them. There is
            // no upper limit.
            set { SetValue(ExplodePercentsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the percent of donut diameter used for the donut hole, can be from 0 to 100.
        /// </summary>
        [Description("Gets or sets donut inner diameter, in percents. This is a dependency property.")]
        public double DonutInnerPercents
        {
            get { return (double)GetValue(DonutInnerPercentsProperty); }
            // Values are coerced into 0..100, so 120 is stored as 100.
            set { SetValue(DonutInnerPercentsProperty, value); }
        }

        /// <summary>
        /// Gets the size of the view.
        /// </summary>
        [Browsable(false)]
        [Description("Dimensions (size) of the 3D chart view.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override SizeDoubleXYZ Dimensions
        {
            // Read-only and not a dependency property getter. Size changes go through SetPieSize
            // or Thickness, both of which update this object in place.
            get { return m_dimensions; }
        }

        /// <summary>
        /// Gets or sets slice values.
        /// </summary>
        [Description("Gets or sets pie slice values. This is a dependency property.")]
        public PieSliceCollection Values
        {
            get { return (PieSliceCollection)GetValue(ValuesProperty); }
            // Assigning a different collection rebinds ownership and change subscriptions, then
            // recomputes the slice total. Assigning the same instance does nothing.
            set { SetValue(ValuesProperty, value); }
        }

        /// <summary>
        /// Gets or sets pie thickness.
        /// </summary>
        [Description("Gets or sets pie thickness. This is a dependency property.")]
        public double Thickness
        {
            get { return (double)GetValue(ThicknessProperty); }
            // Coerced to at least 0. The change callback writes the value into the dimensions
            // height, so Thickness and Dimensions height always match after a set.
            set { SetValue(ThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets view titles style.
        /// </summary>
        [Description("Gets or sets titles style. This is a dependency property.")]
        public PieTitleStyle TitlesStyle
        {
            get { return (PieTitleStyle)GetValue(TitlesStyleProperty); }
            // Any assignment invalidates the chart with no flags, even when the style is
            // unchanged.
            set { SetValue(TitlesStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets number formatting string which is used when a numeric titles style is selected (for example 0.#).
        /// </summary>
        [Description("Gets or sets number formatting string used when a numeric titles style is selected. This is a dependency property.")]
        public String TitlesNumberFormat
        {
            get { return (String)GetValue(TitlesNumberFormatProperty); }
            set { SetValue(TitlesNumberFormatProperty, value); }
        }

        /// <summary>
        /// Gets or sets edge rounding percentage.
        /// </summary>
        [Description("Gets or sets edge rounding percentage. This is a dependency property.")]
        public double Rounding
        {
            get { return (double)GetValue(RoundingProperty); }
            // Coerced into 0..100 by the same routine as DonutInnerPercents.
            set { SetValue(RoundingProperty, value); }
        }

        /// <summary>
        /// Gets or sets start angle of the pie's first value.
        /// </summary>
        [Description("Gets or sets pie first item start angle. This is a dependency property.")]
        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            // Stored without coercion or equality check. Every set invalidates the chart.
            set { SetValue(StartAngleProperty, value); }
        }

        /// <summary>
        /// Gets or sets lighting scheme.
        /// </summary>
        [Description("Gets or sets lighting scheme. This is a dependency property.")]
        public LightingScheme LightingScheme
        {
            get { return (LightingScheme)GetValue(LightingSchemeProperty); }
            // Setting this replaces the view's lights with the predefined set for the chosen
            // scheme.
            set { SetValue(LightingSchemeProperty, value); }
        }

        /// <summary>
        /// Gets or sets list of annotations, which can be displayed on top of the pie.
        /// </summary>
        [Description("Gets or sets list of annotations. This is a dependency property.")]
        public Annotation3DPieCollection Annotations
        {
            get { return GetValue(AnnotationsProperty) as Annotation3DPieCollection; }
            // The getter uses an as cast, so it returns null rather than throwing if the stored
            // value is not an annotation collection.
            set { SetValue(AnnotationsProperty, value); }
        }

        /// <summary>
        /// Gets or sets cake material surface.
        /// </summary>
        [Description("Gets or sets pie material. This is a dependency property.")]
        public MaterialPie3D Material
        {
            get { return (MaterialPie3D)GetValue(MaterialProperty); }
            // Setting null does not leave the view without a material; a new default is created
            // and published back into this property.
            set { SetValue(MaterialProperty, value); }
        }

        /// <summary>
        /// Gets or sets legend box.
        /// </summary>
        [Description("Gets or sets pie legend box. This is a dependency property.")]
        public LegendBoxPie3D LegendBox3DPie
        {
            get { return (LegendBoxPie3D)GetValue(LegendBox3DPieProperty); }
            // Unlike Material and ZoomPanOptions, null is kept here, and the input handlers then
            // skip the legend box.
            set { SetValue(LegendBox3DPieProperty, value); }
        }

        /// <summary>
        /// Gets or sets zoom, pan and rotation options.
        /// </summary>
        [Description("Gets or sets zoom, pan and rotation options. This is a dependency property.")]
        public ZoomPanOptionsPie3D ZoomPanOptions
        {
            get { return (ZoomPanOptionsPie3D)GetValue(ZoomPanOptionsProperty); }
            // Setting null makes the view create and publish a new default options object.
            set { SetValue(ZoomPanOptionsProperty, value); }
        }

        #endregion Properties

        #region Events

        /// <summary>
        /// Delegate for <c>CameraViewChanged</c> event.
        /// </summary>
        [Description("Delegate for CameraViewChanged event")]
        public delegate void CameraViewChangedHandler(Camera3D newCameraViewPoint, ViewPie3D view, LightningChart chart);

        /// <summary>
        /// Occurs when camera viewpoint has changed.
        /// </summary>
        [field: NonSerialized]
        [Description("Camera viewpoint has changed")]
        public event CameraViewChangedHandler CameraViewChanged;

        /// <summary>
        /// Delegate for <c>DimensionsChanged</c> event.
        /// </summary>
        [Description("Delegate for DimensionsChanged event")]
        public delegate void DimensionsChangedHandler(double newWidth, double newHeight, double newDepth, ViewPie3D view, LightningChart chart);

        /// <summary>
        /// Occurs when size of the chart has changed.
        /// </summary>
        [field: NonSerialized]
        [Description("Dimensions have changed")]
        public event DimensionsChangedHandler DimensionsChanged;

        #endregion Events

        #region Protected methods

        /// <summary>
        /// Serialization leaves the NonSerialized lock null, so it is recreated here before
        /// UpdateSliceTotal can run on the deserialized view.
        /// </summary>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            m_updateSliceLock = new object();
        }

        #endregion Protected methods

        #region Internal methods

        /// <summary>
        /// Recomputes m_dSliceTotal under the lock and re-parents every slice along the way. Draw
        /// data is freed only when at least one non-null slice exists; an empty or all-null list
        /// just leaves the total at 0.
        /// </summary>
        internal void UpdateSliceTotal()
        {
            bool latelyAdded = false;

            lock (m_updateSliceLock)
            {
                m_dSliceTotal = 0;

                if (m_listPieItems != null)
                {
                    foreach (PieSlice pieSlice in m_listPieItems ?? EmptyList<PieSlice>.Value)
                    {
                        // Null entries are skipped: they are neither re-parented nor summed.
                        if (pieSlice is null) continue;
                        
                        pieSlice.SetSubNodeOwners(this);

                        latelyAdded = true;

                        // NaN values are left out, and negative values add their magnitude. For 3,
                        // -2 and NaN the total is 5.
                        if(!double.IsNaN(pieSlice.m_dValue))
                        {
                            m_dSliceTotal += Math.Abs(pieSlice.m_dValue);
                        }
                    }
                }
            }

            // Freeing draw data happens after the lock is released, so the lock is held only while
            // the total is computed.
            if (latelyAdded)
            {
                FreeAllDrawData();
            }
        }

        /// <summary>
        /// The reason is stored in the shared field first, because FreeAllDrawData forwards that
        /// field to every annotation.
        /// </summary>
        internal void FreeDrawData(FreeDrawDataReason reason)
        {
            m_freeDrawDataReason = reason;
            FreeDrawData();
        }

        /// <summary>
        /// Every general free request frees all pie resources, using whatever reason was last
        /// stored.
        /// </summary>
        internal override void FreeDrawData()
        {
            FreeAllDrawData();
        }

        /// <summary>
        /// Free render resources.
        /// </summary>
        internal void FreeAllDrawData()
        {
            // Frees the legend box draw data, then marks each slice dirty, disposing and dropping
            // its legend icon and freeing its pie geometry, and finally frees each annotation's
            // draw data with the stored reason. Unlike UpdateSliceTotal it takes no lock and does
            // not skip null slices.
            if (m_legendBox3DPie != null)
            {
                m_legendBox3DPie.FreeDrawData();
            }

            if (m_listPieItems != null)
            {
                foreach (PieSlice pieSlice in m_listPieItems ?? EmptyList<PieSlice>.Value)
                {
                    pieSlice.m_bDrawDataDirty = true;

                    pieSlice.m_ddLegendIcon.NullSafeDispose();
                    pieSlice.m_ddLegendIcon = null;

                    if (pieSlice.m_pieDrawData != null)
                    {
                        pieSlice.m_pieDrawData.FreeDrawData();
                    }
                }
            }

            if (m_listAnnotations != null)
            {
                foreach (Annotation3DPie annotation in m_listAnnotations ?? EmptyList<Annotation3DPie>.Value)
                {
                    annotation.FreeDrawData(m_freeDrawDataReason);
                }
            }
        }

        /// <summary>
        /// For a pie view, freeing series data only frees annotation data. The reason is
        /// RenderingEngineChanged when the engine changed, otherwise SizeChanged.
        /// </summary>
        internal override void FreeAllSeriesDrawData(bool engineChanged = false)
        {
            FreeAnnotationsDrawData(engineChanged ? FreeDrawDataReason.RenderingEngineChanged : FreeDrawDataReason.SizeChanged);
        }

        /// <summary>
        /// Nothing is freed here.
        /// </summary>
        internal override void FreeAxesDrawData()
        {
        }

        /// <summary>
        /// Base annotation data is freed first. The pie annotations then receive the same reason,
        /// unless the collection is null.
        /// </summary>
        internal override void FreeAnnotationsDrawData(FreeDrawDataReason reason = FreeDrawDataReason.PropertyChanged)
        {
            base.FreeAnnotationsDrawData(reason);

            if (m_listAnnotations is null) return;
            
            foreach (Annotation3DPie annotation in m_listAnnotations)
            {
                annotation.FreeDrawData(reason);
            }
        }

        /// <summary>
        /// Margin changes need no pie-specific handling beyond the base view.
        /// </summary>
        protected override void HandleMarginsChanged()
            => base.HandleMarginsChanged();

        /// <summary>
        /// Offers a pointer move to the view's objects in priority order and returns true as soon
        /// as one reports a state change that needs a redraw. Later objects then do not see the
        /// move. A false result means nothing changed.
        /// </summary>
        protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            // Without an owner chart no routing takes place.
            if (m_owner == null)
                return false;

            // Legend change handlers are cleared before routing; LanneRen has already dealt with
            // those events.
            if (m_legendBox3DPie != null)
            {
                // these have already been handled in LanneRen
                m_legendBox3DPie.m_seriesVisibleStateChanged = null;
                m_legendBox3DPie.m_seriesTitleMouseStateChanged = null;
            }

            // The base view gets the move first; if it consumes it, no pie object sees it.
            if (base.UserInteractiveDeviceMoved(eventArguments, eventType, chart))
            {
                return true;
            }

            // The move counts as simulated when the device is not over the graph area; this flag
            // is passed to every handler below.
            bool bIsMouseSimulated = !m_bUserInteractiveDeviceIsOverGraph;
            Double2 mousePos = m_chart.m_d2UserInteractiveDeviceEventCoord;
            // Pointer coordinates are truncated to whole pixels for all hit tests in this method.
            int x = (int)mousePos.X;
            int y = (int)mousePos.Y;
            UserInteractiveObject mousedObject = null;

            // A move to the same coordinates as before is not routed and reports no change.
            if (MoveOnSameCoordinate(x, y))
            {
                return false;
            }

            // Handle move actions for InteractiveObject s
            if (!m_bRotatingCamera && m_mousedObject.Item is UserInteractiveObject item)
            {
                // An object that is still active, for example being dragged, is offered the move
                // first and recorded in mousedObject, so the title, scroll bar, legend box,
                // annotation and slice checks below skip it. If it does not handle the move, it
                // loses the moused slot. An idle object loses the slot without being offered the
                // move.
                if (item.m_interactionState != UserInteractiveObject.InteractionState.IdleOver
                    && item.m_interactionState != UserInteractiveObject.InteractionState.Idle
                    && item.m_interactionState != UserInteractiveObject.InteractionState.Release)
                {
                    mousedObject = item;

                    if (HandleDeviceMoveAction(eventArguments, bIsMouseSimulated, item))
                    {
                        return true;
                    }
                    else
                    {
                        //the object that the mouse is moving is not handling it?
                        m_mousedObject.Item = null;
                    }
                }
                else if (item.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                {
                    m_mousedObject.Item = null;
                }
            }

            // Chart title
            if (m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction
                && m_chart.m_title != mousedObject)
            {
                // The title is offered the move only when it is visible, interactive and not the
                // active object already tried above.
                if (HandleDeviceMoveAction(eventArguments, bIsMouseSimulated, m_chart.m_title))
                {
                    return true;
                }
            }

            // Handle scrollbar and zoom movement
            if (HandleHorizontalScrollBarsDeviceMove(eventArguments, bIsMouseSimulated, mousedObject))
            {
                return true;
            }

            // Vertical scroll bars are tried after the horizontal ones. Both receive the active
            // object so they can leave it out.
            if (HandleVerticalScrollBarsDeviceMove(eventArguments, bIsMouseSimulated, mousedObject))
            {
                return true;
            }

			// if the legendbox exists and is visible, user interaction calls (w) should be performed
            // if the object is not been "mousedOver"
            if (m_legendBox3DPie != null && m_legendBox3DPie.m_bVisible && m_legendBox3DPie.m_bUserInteraction
                && m_legendBox3DPie != mousedObject)
            {
                // these have already been handled, in LanneRen
                m_legendBox3DPie.m_seriesVisibleStateChanged = null;
                m_legendBox3DPie.m_seriesTitleMouseStateChanged = null;

                // Records whether any slice title changed highlight. That alone forces a true
                // result further down, even when the legend box itself handles nothing.
                bool bLBstateChanged = false;

                // When title state updates are enabled, at most one title is highlighted: the
                // first slice whose title is under the pointer sets m_titleOverSet, and every
                // slice after it is unhighlighted.
                if(m_legendBox3DPie.LegendBoxTitleStateUpdateEnabled())
                {
                    // Despite its prefix, this is a local flag for this pass only.
                    bool m_titleOverSet = false;
                    m_legendBox3DPie.m_bHasInternallyHighlightedTitle = false;
                    
                    if (m_listPieItems != null)
                    {
                        foreach (PieSlice slice in m_listPieItems ?? EmptyList<PieSlice>.Value)
                        {
                            // Each slice is used through its legend box item view. Only items
                            // whose legend owner is a slice are processed.
                            LegendBoxObject lbo = slice;
                            if (lbo.m_lbmoOwner is PieSlice pieSlice)
                            {
                                bool bPrevMoveOverTitle = pieSlice.m_bMoveOverTitle;
                                IHighlightingItemInt extHL = pieSlice;

                                if (!m_titleOverSet && lbo.HandlePositionMoveTitle(x, y, m_legendBox3DPie, this))
                                {
                                    extHL?.SetInternalHL(true);
                                    bLBstateChanged = true;
                                    m_titleOverSet = true;
                                }
                                else
                                {
                                    extHL?.SetInternalHL(false);
                                }

                                // HandlePositionMoveTitle may flip the slice's over-title flag. A
                                // flip raises the title over/off event and also counts as a legend
                                // box change.
                                if (bPrevMoveOverTitle != pieSlice.m_bMoveOverTitle)
                                {
                                    RaiseSeriesTitleDeviceOverOnOffEvent(pieSlice.m_bMoveOverTitle, pieSlice);
                                    bLBstateChanged = true;
                                }
                            }
                        }
                    }

                    // if any title has been set, do (approximately) the same as would normally be done for legendbox
                    if (m_titleOverSet)
                    {
                        // A highlighted title makes the legend box the moused object if none is
                        // set and requests a redraw. Returning here keeps annotations, slice
                        // titles and slices from seeing this move.
                        m_legendBox3DPie.m_enumPrevState = m_legendBox3DPie.m_interactionState;
                        m_legendBox3DPie.m_bHasInternallyHighlightedTitle = true;
                        
                        if (m_mousedObject.Item == null)
                        {
                            m_mousedObject.Item = m_legendBox3DPie;
                        }

                        m_legendBox3DPie.m_bRefreshDraw = true;
                        return true; // return true to force refresh
                    }
                }
                else
                {
                    // With title updates disabled, highlights left from earlier passes are cleared
                    // once, when the legend box has gone idle.
                    if(m_legendBox3DPie.m_bHasInternallyHighlightedTitle && m_legendBox3DPie.m_interactionState == UserInteractiveObject.InteractionState.Idle)
                    {
                        // unhighlight titles
                        if (m_listPieItems != null)
                        {
                            foreach (PieSlice slice in m_listPieItems ?? EmptyList<PieSlice>.Value)
                            {
                                if(((LegendBoxObject)slice).m_lbmoOwner is PieSlice pieSlice)
                                {
                                    IHighlightingItemInt extHL = pieSlice;
                                    extHL?.SetInternalHL(false); 
                                }
                            }
                        }
                               
                        
                        m_legendBox3DPie.m_bHasInternallyHighlightedTitle = false;
                    }
                }

                // The legend box scroll bars are tried before the legend box itself. In both cases
                // a title highlight change also marks the legend box for redraw.
                if (HandleDeviceMoveOnLegendBoxScrollBars(m_legendBox3DPie, eventArguments, bIsMouseSimulated))
                {
                    if (bLBstateChanged)
                    {
                        m_legendBox3DPie.m_bRefreshDraw = true;
                    }
                    return true;
                }

                if (HandleDeviceMoveAction(eventArguments, bIsMouseSimulated, m_legendBox3DPie))
                {
                    if (bLBstateChanged)
                    {
                        m_legendBox3DPie.m_bRefreshDraw = true;
                    }
                    return true;
                }
                else
                {
                    // Even when the legend box does not take the move, a changed title highlight
                    // still returns true to force a refresh.
                    if (bLBstateChanged)
                    {
                        return true;
                    }
                }
            }

            // Annotations
            int iAnnotationCount = m_listAnnotations?.Count ?? 0;

            // Annotations are walked from the end of the list backwards, so the last added gets
            // the move first. Hidden ones and the active object are skipped.
            for (int a = iAnnotationCount - 1; 0 <= a; a--)
            {
                Annotation3DPie annotation = m_listAnnotations[a];
                if (annotation.m_bVisible && annotation != mousedObject
                    && HandleDeviceMoveAction(eventArguments, bIsMouseSimulated, annotation))
                {
                    return true;
                }
            }

            // Series titles
            if (m_listPieItems != null)
            {
                // Every slice title is offered the move in list order through the base handler
                // overload.
                foreach (PieSlice pieSlice in m_listPieItems ?? EmptyList<PieSlice>.Value)
                {
                    if (HandleDeviceMoveAction(eventArguments, bIsMouseSimulated, pieSlice.m_title))
                    {
                        return true;
                    }
                }
            }

            // series 
            m_pickRay = ConvertScreenCoordToRayFromCameraLocation(new Vector2(x, y));

            // The pick ray is stored in m_pickRay before any slice is offered the move, because
            // the slice branch of HandleDeviceMoveAction reads that field. The nearest slice on
            // the ray is handled with position status Unknown.
            object pickedObject = DetectNearestObjectAtPosition(x, y, eventArguments.ButtonsState, m_pickRay);
            if (pickedObject is PieSlice pieSliceOver)
            {
                if (HandleDeviceMoveAction(eventArguments, eventType, pieSliceOver, PositionOverStatus.Unknown))
                {
                    return true;
                }
            }
            else
            {
                // When no slice is hit, every slice except the active one is still passed the
                // move, in list order. The first that reports a change ends routing.
                if (m_listPieItems != null)
                {
                    foreach (PieSlice pieSlice in m_listPieItems ?? EmptyList<PieSlice>.Value)
                    {
                        if (pieSlice != mousedObject)
                        {
                            if (HandleDeviceMoveAction(eventArguments, eventType, pieSlice, PositionOverStatus.Unknown))
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            // No object changed state, so no redraw is requested.
            return false;
        }

        /// <summary>
        /// Forwards a slice title over/off change to the legend box event. A null slice raises
        /// nothing.
        /// </summary>
        private void RaiseSeriesTitleDeviceOverOnOffEvent(bool bCurrentMoveOverTitle, PieSlice series)
        {
            if (series != null)
            {
                m_legendBox3DPie.RaiseSeriesTitleDeviceMoveOverOnOff(bCurrentMoveOverTitle, series);
            }
        }

        /// <summary>
        /// Offers a press in priority order. The first object that takes it ends routing. If none
        /// does, the press may start a camera rotation or pan, selected per button from the
        /// zoom-pan options. The method returns false in that case too.
        /// </summary>
        protected override bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            if (m_owner == null)
                return false;

            // The base result is ignored, so base handling never stops the pie routing below.
            base.DeviceButtonDown(eventArguments, eventType, chart);

            bool bIsMouseSimulated = !m_bUserInteractiveDeviceIsOverGraph;
            Double2 mousePos = m_chart.m_d2UserInteractiveDeviceEventCoord;
            int x = (int)mousePos.X;
            int y = (int)mousePos.Y;

            // Chart title
            if (m_chart.m_title != null && m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction
                && m_chart.m_title.m_bAllowDragging)
            {
                // The title takes part in a press only when it is visible, interactive and allowed
                // to be dragged.
                if (HandleDeviceButtonDownAction(eventArguments, bIsMouseSimulated, m_chart.m_title))
                {
                    return true;
                }
            }

            // Horizontal zoom bars
            if (HandleHorizontalScrollBarsDeviceButtonDown(eventArguments, eventType, bIsMouseSimulated))
            {
                return true;
            }

            // Vertical zoom bars
            if (HandleVerticalScrollBarsDeviceButtonDown(eventArguments, eventType, bIsMouseSimulated))
            {
                return true;
            }

            //Legend box
            if (m_legendBox3DPie != null && m_legendBox3DPie.m_bVisible && m_legendBox3DPie.m_bUserInteraction)
            {
                // The legend box hit test includes the edges: a pointer exactly on Right or Bottom
                // counts as inside.
                if (x >= m_legendBox3DPie.m_borderRect.X
                    && x <= m_legendBox3DPie.m_borderRect.Right
                    && y >= m_legendBox3DPie.m_borderRect.Y
                    && y <= m_legendBox3DPie.m_borderRect.Bottom)
                {
                    // no need for these. already dealt with in public LC interface methods
                    m_legendBox3DPie.m_seriesVisibleStateChanged = null;
                    m_legendBox3DPie.m_seriesTitleMouseStateChanged = null;

                    // With checkboxes shown, each slice tests its checkbox and title; otherwise
                    // only the title text is tested. The first slice that accepts ends routing.
                    if (m_legendBox3DPie.m_bShowCheckboxes && m_listPieItems != null)
                    {
                        foreach (PieSlice slice in m_listPieItems ?? EmptyList<PieSlice>.Value)
                        {
                            if (slice.HandleButtonDownOrClickCheckBoxAndTitle(x, y, m_legendBox3DPie, this))
                            {
                                return true;
                            }
                        }
                    }
                    else if (m_listPieItems != null)
                    {
                        foreach (PieSlice slice in m_listPieItems ?? EmptyList<PieSlice>.Value)
                        {
                            if (slice.HandleButtonDownOrClickTitleText(x, y, m_legendBox3DPie, this))
                            {
                                return true;
                            }
                        }
                    }
                }

                // Legend box scroll bars and the legend box itself are offered the press even when
                // the pointer is outside the border rectangle.
                if (HandleDeviceButtonDownOnLegendBoxScrollBars(m_legendBox3DPie, eventArguments, eventType, bIsMouseSimulated))
                {
                    return true;
                }

                if (HandleDeviceButtonDownAction(eventArguments, bIsMouseSimulated, m_legendBox3DPie))
                {
                    return true;
                }
            }

            int iAnnotationCount = m_listAnnotations?.Count ?? 0;

            // Considering here that annotations are on top of the series.
            if (iAnnotationCount > 0)
            {
                // The last annotation is tried first, matching the reverse order used for moves.
                for (int a = iAnnotationCount - 1; 0 <= a; a--)
                {
                    Annotation3DPie annotation = m_listAnnotations[a];
                    if (HandleDeviceButtonDownAction(eventArguments, bIsMouseSimulated, annotation))
                    {
                        return true;
                    }
                }
            }

            // Series titles
            if (m_listPieItems != null)
            {
                foreach (PieSlice pieSlice in m_listPieItems ?? EmptyList<PieSlice>.Value)
                {
                    // Slice titles are tried in list order after all annotations.
                    if (HandleDeviceButtonDownAction(eventArguments, bIsMouseSimulated, pieSlice.m_title))
                    {
                        return true;
                    }
                }
            }

            //Series itself
            m_pickRay = ConvertScreenCoordToRayFromCameraLocation(new Vector2(x, y));

            // If the mouse is over an object that is draggable, the camera cannot be moved.
            if (DetectNearestObjectAtPosition(x, y, eventArguments.ButtonsState, m_pickRay) is UserInteractiveObject nearestObject)
            {
                // The hit list holds only slices, so any object found here is a slice. If it takes
                // the press, no camera action starts.
                if (HandleDeviceButtonDownAction(eventArguments, bIsMouseSimulated, nearestObject))
                {
                    return true;
                }
            }

            //Camera
            bool bButtonPressed = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            // Primary, secondary and tertiary presses are each checked against the action
            // configured for that button in the zoom-pan options.
            bool bRButtonPressedRotate = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Secondary);
            bool bMButtonPressedRotate = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Tertiary);

            // Rotation starts when any pressed button is mapped to Rotate. The pointer id is
            // passed along with the start point.
            if ((bButtonPressed && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3DPie.Rotate)
                || ((bRButtonPressedRotate && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3DPie.Rotate)
                || (bMButtonPressedRotate && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3DPie.Rotate)))
            {
                StartRotate(new Double2(x, y), eventArguments.PointerId);

                // Get camera params so that pan actions can also be done while rotating

                m_pointPanOrZoomStart = new PointInt(x, y);
                // Snapshot of camera target, location, view and projection matrices and rotation
                // angles at the moment of the press, kept in the view's shared fields for later
                // moves.
                m_vPanZoomStartCamTarget = new Vector3((float)m_camera.m_target.m_dX, (float)m_camera.m_target.m_dY, (float)m_camera.m_target.m_dZ);
                m_vPanZoomStartCamLocation = m_camera.m_vLocation;
                m_panZoomStartCamViewMtx = m_camera.m_viewMtx;
                m_panZoomStartCamProjMtx = m_camera.m_projectionMtx;
                m_dCamRotationXOnStart = m_camera.m_dRotationX;
                m_dCamRotationYOnStart = m_camera.m_dRotationY;
                m_dCamRotationZOnStart = m_camera.m_dRotationZ;
            }

            // Camera params needed in case there is a pan action
            if ((bButtonPressed && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3DPie.Pan)
                || ((bRButtonPressedRotate && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3DPie.Pan)
                || (bMButtonPressedRotate && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3DPie.Pan)))
            {
                // Pan stores the same snapshot without the rotation angles. If one pressed button
                // maps to Rotate and another to Pan, both blocks run for the same press.
                m_mouseButtonAction = UserInteractiveDeviceButtonAction3D.Pan;
                m_pointPanOrZoomStart = new PointInt(x, y);
                m_vPanZoomStartCamTarget = new Vector3((float)m_camera.m_target.m_dX, (float)m_camera.m_target.m_dY, (float)m_camera.m_target.m_dZ);
                m_vPanZoomStartCamLocation = m_camera.m_vLocation;
                m_panZoomStartCamViewMtx = m_camera.m_viewMtx;
                m_panZoomStartCamProjMtx = m_camera.m_projectionMtx;
            }

            // Starting a rotation or pan does not count as handled; the method returns false.
            return false;
        }

        /// <summary>
        /// Handles a click in the same order as a press. Here each candidate is told about the
        /// click directly, and the first one that is not idle afterwards becomes the moused object
        /// and ends routing. Unlike the press and release handlers, there is no owner check.
        /// </summary>
        protected override bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            base.DeviceButtonClicked(eventArguments, eventType, chart);

            bool bIsMouseSimulated = !m_bUserInteractiveDeviceIsOverGraph;
            Double2 mousePos = m_chart.m_d2UserInteractiveDeviceEventCoord;
            int x = (int)mousePos.X;
            int y = (int)mousePos.Y;

            // Chart title
            if (m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction)
            {
                // The title is updated with the click first and claims the moused slot if it
                // leaves the idle state.
                m_chart.m_title.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, true, bIsMouseSimulated, false);
                if (m_chart.m_title.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    m_mousedObject.Item = m_chart.m_title;
                    return true;
                }
            }

            // Horizontal zoom bars
            if (HandleHorizontalScrollBarsDeviceButtonClicked(eventArguments, eventType, bIsMouseSimulated))
            {
                return true;
            }

            // Vertical zoom bars
            if (HandleVerticalScrollBarsDeviceButtonClicked(eventArguments, eventType, bIsMouseSimulated))
            {
                return true;
            }

            //Legend box
            if (m_legendBox3DPie != null && m_legendBox3DPie.m_bVisible && m_legendBox3DPie.m_bUserInteraction)
            {
                // Same inclusive hit test on the legend box border as in DeviceButtonDown.
                if (x >= m_legendBox3DPie.m_borderRect.X
                    && x <= m_legendBox3DPie.m_borderRect.Right
                    && y >= m_legendBox3DPie.m_borderRect.Y
                    && y <= m_legendBox3DPie.m_borderRect.Bottom)
                {
                    // no need for these. already dealt with in public LC interface methods
                    m_legendBox3DPie.m_seriesVisibleStateChanged = null;
                    m_legendBox3DPie.m_seriesTitleMouseStateChanged = null;

                    if (m_legendBox3DPie.m_bShowCheckboxes && m_listPieItems != null)
                    {
                        foreach (PieSlice slice in m_listPieItems ?? EmptyList<PieSlice>.Value)
                        {
                            if (slice.HandleButtonDownOrClickCheckBoxAndTitle(x, y, m_legendBox3DPie, this))
                            {
                                return true;
                            }
                        }
                    }
                    else if (m_listPieItems != null)
                    {
                        foreach (PieSlice slice in m_listPieItems ?? EmptyList<PieSlice>.Value)
                        {
                            if (slice.HandleButtonDownOrClickTitleText(x, y, m_legendBox3DPie, this))
                            {
                                return true;
                            }
                        }
                    }
                }

                // Legend box scroll bars are given the click before the legend box's own state
                // update.
                if (HandleDeviceButtonClickedOnLegendBoxScrollBars(m_legendBox3DPie, eventArguments, eventType, bIsMouseSimulated))
                {
                    return true;
                }

                // The legend box claims the moused slot when the click leaves it in any state
                // other than idle.
                m_legendBox3DPie.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, bIsMouseSimulated, false);
                if (m_legendBox3DPie.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    m_mousedObject.Item = m_legendBox3DPie;
                    return true;
                }
            }

            // Annotations
            int iAnnotationCount = m_listAnnotations?.Count ?? 0;

            // Annotations are updated from last to first. The first one that leaves idle becomes
            // the moused object.
            for (int a = iAnnotationCount - 1; 0 <= a; a--)
            {
                Annotation3DPie annotation = m_listAnnotations[a];
                annotation.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, false, false, false);
                if (annotation.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    m_mousedObject.Item = annotation;
                    // Selecting one annotation clears the selection of all others, freeing their
                    // draw data. For example, if A is selected and a click selects B, A is
                    // deselected and redrawn.
                    if (annotation.m_bSelected)
                    {
                        // Also deselect others
                        bool bStateChanged = false;

                        foreach (Annotation3DPie annotationLoop in m_listAnnotations)
                        {
                            if (annotationLoop != annotation)
                            {
                                if (annotationLoop.m_bSelected)
                                {
                                    annotationLoop.m_bSelected = false;
                                    annotationLoop.FreeDrawData(FreeDrawDataReason.None);
                                    bStateChanged = true;
                                }
                            }
                        }

                        if (bStateChanged)
                        {
                            // Reporting the change with this view as relayer frees all pie draw
                            // data before the base notification runs, because the relayer is not a
                            // camera.
                            ChildPropertyChanged(this, this, InvalidateFlags.None, "");
                        }
                    }

                    return true;
                }
            }

            // Series titles
            if (m_listPieItems != null)
            {
                // Each slice title is told about the click in list order. The first one that
                // leaves idle is kept as the moused object.
                foreach (PieSlice pieSlice in m_listPieItems ?? EmptyList<PieSlice>.Value)
                {
                    ElvaRo.WPF.BindableCharting.Titles.SeriesTitle3D title = pieSlice.m_title;
                    title.InteractiveDeviceStateChanged(eventArguments, eventType, PositionOverStatus.Unknown, true, bIsMouseSimulated, false);
                    if (title.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        m_mousedObject.Item = title;
                        return true;
                    }
                }
            }

            //Series itself
            m_pickRay = ConvertScreenCoordToRayFromCameraLocation(new Vector2(x, y));

            // The pick ray is built from the truncated pointer position. The nearest slice is told
            // it is under the pointer, together with the ray.
            if (DetectNearestObjectAtPosition(x, y, eventArguments.ButtonsState, m_pickRay) is UserInteractiveObject nearestObject)
            {
                if (nearestObject is PieSlice pieNearest)
                {
                    pieNearest.InteractiveDeviceStateChanged(eventArguments, eventType, m_pickRay, PositionOverStatus.IsOver);
                }

                // Only a slice that leaves the idle state after the click becomes the moused
                // object and ends routing.
                if (nearestObject.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    m_mousedObject.Item = nearestObject;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike move and press, a release is offered to every candidate in turn. bIdle and
        /// bObjectFound are passed by reference through the handlers and record whether any object
        /// took it. The legend box checkbox and title hits are the only early exits.
        /// </summary>
        protected override bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
        {
            if (m_owner == null)
                return false;

            bool bIsMouseSimulated = !m_bUserInteractiveDeviceIsOverGraph;
            bool bIdle = true;
            bool bObjectFound = false;
            Double2 mousePos = m_chart.m_d2UserInteractiveDeviceEventCoord;
            int x = (int)mousePos.X;
            int y = (int)mousePos.Y;

            // Chart title
            if (m_chart.m_title.m_bVisible && m_chart.m_title.m_bUserInteraction)
            {
                // The title gets the release only when it is visible and interactive.
                HandleDeviceButtonUpAction(eventArguments, eventType, bIsMouseSimulated, ref bIdle, ref bObjectFound, m_chart.m_title);
            }

            // Horizontal zoom bar
            HandleHorizontalScrollBarsDeviceButtonUp(eventArguments, eventType, bIsMouseSimulated, ref bIdle, ref bObjectFound);

            // Vertical zoom bar
            HandleVerticalScrollBarsDeviceButtonUp(eventArguments, eventType, bIsMouseSimulated, ref bIdle, ref bObjectFound);

			//Legend box
            if (m_legendBox3DPie != null && m_legendBox3DPie.m_bVisible && m_legendBox3DPie.m_bUserInteraction)
            {
                if (x >= m_legendBox3DPie.m_borderRect.X
                    && x <= m_legendBox3DPie.m_borderRect.Right
                    && y >= m_legendBox3DPie.m_borderRect.Y
                    && y <= m_legendBox3DPie.m_borderRect.Bottom)
                {
                    // no need for these. already dealt with in public LC interface methods
                    m_legendBox3DPie.m_seriesVisibleStateChanged = null;
                    m_legendBox3DPie.m_seriesTitleMouseStateChanged = null;

                    if (m_legendBox3DPie.m_bShowCheckboxes && m_listPieItems != null)
                    {
                        foreach (PieSlice slice in m_listPieItems ?? EmptyList<PieSlice>.Value)
                        {
                            // A release on a slice's checkbox or title ends routing with true.
                            if (slice.HandleButtonUpCheckBoxAndTitle(x, y, m_legendBox3DPie, this))
                            {
                                // This functionality has been moved to LanneRen. Keeping if anyone wants to replace the LC method with this.
                                if (m_legendBox3DPie.m_seriesVisibleStateChanged != null)
                                {
                                    slice.m_bExplode = !slice.m_bExplode;
                                    // The field is written first and then mirrored into the
                                    // Explode property with SetCurrentValue, which keeps any
                                    // binding on that property.
                                    slice.SetCurrentValue(PieSlice.ExplodeProperty, slice.m_bExplode);
                                }

                                return true;
                            }
                        }
                    }
                    else if (m_listPieItems != null)
                    {
                        foreach (PieSlice slice in m_listPieItems ?? EmptyList<PieSlice>.Value)
                        {
                            if (slice.HandleButtonUpTitle(x, y, m_legendBox3DPie, this))
                            {
                                return true;
                            }
                        }
                    }
                }

                // Legend box scroll bars and the legend box itself get the release whether or not
                // the pointer is inside the border rectangle.
                HandleDeviceButtonUpOnLegendBoxScrollBars(m_legendBox3DPie, eventArguments, eventType, bIsMouseSimulated, ref bIdle, ref bObjectFound);

                HandleDeviceButtonUpAction(eventArguments, eventType, bIsMouseSimulated, ref bIdle, ref bObjectFound, m_legendBox3DPie);
            }

            // Annotations
            int iAnnotationCount = m_listAnnotations?.Count ?? 0;

            if (iAnnotationCount > 0)
            {
                for (int a = iAnnotationCount - 1; 0 <= a; a--)
                {
                    Annotation3DPie annotation = m_listAnnotations[a];
                    // Every annotation is given the release from last to first, with no early
                    // exit.
                    HandleDeviceButtonUpAction(eventArguments, eventType, bIsMouseSimulated, ref bIdle, ref bObjectFound, annotation);
                }
            }

            //Series titles
            if (m_listPieItems != null)
            {
                foreach (PieSlice pieSlice in m_listPieItems ?? EmptyList<PieSlice>.Value)
                {
                    // Every slice title gets the release in list order.
                    HandleDeviceButtonUpAction(eventArguments, eventType, bIsMouseSimulated, ref bIdle, ref bObjectFound, pieSlice.m_title);
                }
            }

            // Series itself
            m_pickRay = ConvertScreenCoordToRayFromCameraLocation(new Vector2(x, y));

            // This call also refills m_listNearestMousedObjects, which the loop after this block
            // reads.
            UserInteractiveObject nearestObject = DetectNearestObjectAtPosition(x, y, eventArguments.ButtonsState, m_pickRay) as UserInteractiveObject;
            if (nearestObject != null)
            {
                bool bObjectStateChanged = false;

                // Update object states
                if (nearestObject is PieSlice pieNearest)
                {
                    bObjectStateChanged = pieNearest.InteractiveDeviceStateChanged(eventArguments, eventType, m_pickRay, PositionOverStatus.IsOver);
                }

                // When the nearest slice's state changed and an earlier handler had already
                // cleared bIdle, that slice is reset to idle. In both cases it claims the moused
                // slot if the slot is empty, and the release counts as found.
                if (bObjectStateChanged)
                {
                    // The mouse is over this object -> others cannot be idle
                    if (!bIdle)
                    {
                        SetInteractiveObjectToIdle(nearestObject);
                    }

                    // Set to be the moused over an object
                    if (m_mousedObject.Item == null)
                    {
                        m_mousedObject.Item = nearestObject;
                    }

                    bIdle = false;
                    bObjectFound = true;
                }
            }

            // Set remaining not-nearest objects to IDLE state
            int iObjectCount = m_listNearestMousedObjects.Count;

            // Hits behind the nearest one, from index 1 onward, are reset to idle. With three
            // stacked hits, indices 1 and 2 are reset.
            if (1 < iObjectCount)
            {
                for (int o = 1; o < iObjectCount; o++)
                {
                    SetInteractiveObjectToIdle(m_listNearestMousedObjects[o].UserInteractiveObject as UserInteractiveObject);
                }
            }

            // True when any object handled the release.
            return bObjectFound;
        }

        /// <summary>
        /// Unless the camera is rotating, an active moused object, meaning one neither idle nor
        /// idle-over, receives the wheel first. If it is still active afterwards, the wheel is
        /// consumed and the base view never sees it.
        /// </summary>
        public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
        {
            bool bIsMouseSimulated = !m_bUserInteractiveDeviceIsOverGraph;

            if (!m_bRotatingCamera && m_mousedObject.Item is UserInteractiveObject item) // Do not forward actions when rotating camera
            {
                // Handle wheel actions for InteractiveObject s (Axes, Annotations etc.)
                if (item.m_interactionState != UserInteractiveObject.InteractionState.IdleOver
                    && item.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                {
                    item.InteractiveDeviceStateChanged(eventArguments, UserInteractiveDeviceEventType.WheelScrolled, PositionOverStatus.Unknown, false, bIsMouseSimulated, false);

                    if(item.m_interactionState != UserInteractiveObject.InteractionState.Idle)
                    {
                        return true;
                    }
                }
            }

            if (base.WheelScrolled(eventArguments, chart))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Slices are updated with the stored m_pickRay, so callers set that field first; any other
        /// object goes to the base handler. The slice's resulting state then decides whether it
        /// requests a redraw, claims or keeps the moused slot, or gives the slot up.
        /// </summary>
        internal override bool HandleDeviceMoveAction(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, UserInteractiveObject item, PositionOverStatus mos)
        {
            bool bDirtyState = false;

            // Does normal (IDLE -> IDLE_OVER), (IDLE_OVER -> DRAG) & (DRAG -> IDLE) position/state changes.
            if (item is PieSlice pieSlice)
            {
                pieSlice.InteractiveDeviceStateChanged(eventArguments, eventType, m_pickRay, mos);
            }
            else
            {
                return base.HandleDeviceMoveAction(eventArguments, eventType, item, mos);
            }

            // Active states, or idle-over on the object that already holds the moused slot, mark
            // the item for redraw and report a change. The item also claims the moused slot if it
            // is empty.
            if ((item == m_mousedObject.Item && item.m_interactionState == UserInteractiveObject.InteractionState.IdleOver)
                || item.m_interactionState == UserInteractiveObject.InteractionState.Drag
                || item.m_interactionState == UserInteractiveObject.InteractionState.Resize
                || item.m_interactionState == UserInteractiveObject.InteractionState.Rotate
                || item.m_interactionState == UserInteractiveObject.InteractionState.Selecting
                || item.m_interactionState == UserInteractiveObject.InteractionState.ContextMenuSelecting
                || item.m_interactionState == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelecting
                || item.m_interactionState == UserInteractiveObject.InteractionState.Selected)
            {
                item.m_bRefreshDraw = true;
                bDirtyState = true;

                if (m_mousedObject.Item == null)
                {
                    m_mousedObject.Item = item;
                }
            }
            else if (item.m_interactionState == UserInteractiveObject.InteractionState.IdleOver
                || item.m_interactionState == UserInteractiveObject.InteractionState.Release)
            {
                if (m_mousedObject.Item == null)
                {
                    m_mousedObject.Item = item;
                }

                bDirtyState = true;
            }
            else if (item.m_interactionState == UserInteractiveObject.InteractionState.Idle)
            {
                // Going idle releases the moused slot if this item held it. A selected annotation
                // keeps the slot.
                if (m_mousedObject.Item == item)
                {
                    if (item is ElvaRo.WPF.BindableCharting.Annotations.AnnotationBase annotation)
                    {
                        if (!annotation.m_bSelected)
                        {
                            m_mousedObject.Item = null;
                        }
                    }
                    else
                    {
                        m_mousedObject.Item = null;
                    }
                }
            }

            return bDirtyState;
        }

        internal override void ResetViewPanAndRotateState()
        {
            base.ResetViewPanAndRotateState();
#pragma warning disable 618
            m_chart.m_viewPie3D.m_mouseButtonAction = UserInteractiveDeviceButtonAction3D.None;
            m_chart.m_viewPie3D.m_bRotatingCamera = false;
#pragma warning restore 618
        }

        /// <summary>
        /// Collects every slice whose IsPositionOver accepts the pointer and ray, together with its
        /// hit distance and the button states. The list is sorted with the shared 3D comparison and
        /// its first entry is returned; with no hits the result is null. Only slices are ever
        /// added, so a non-null result is always a PieSlice.
        /// </summary>
        internal object DetectNearestObjectAtPosition(int x, int y, ButtonState buttonStates, Ray pickRay, bool buttonActive = false)
        {
            object nearestObject = null;

            // Create list if not initialized
            if (m_listNearestMousedObjects == null)
            {
                // The list is allocated once with room for 10 hits and cleared on later calls. It
                // stays valid for DeviceButtonUp to read after this returns.
                m_listNearestMousedObjects = new List<UserInteractiveObjectHitInfo3D>(10);
            }
            else
            {
                m_listNearestMousedObjects.Clear();
            }


            // Starts at -1 but is overwritten through the out argument for every slice tested.
            float fLargestDistance = -1;

            if (m_listPieItems != null)
            {
                foreach (PieSlice pieSlice in m_listPieItems)
                {
                    // Check if mouse is over the slice.
                    if (pieSlice.IsPositionOver(x, y, pickRay, out fLargestDistance))
                    {
                        UserInteractiveObjectHitInfo3D hit = default(UserInteractiveObjectHitInfo3D);
                        hit.UserInteractiveObject = pieSlice;
                        hit.HitDistance = fLargestDistance;
                        hit.ButtonStates = buttonStates;

                        m_listNearestMousedObjects.Add(hit);
                    }
                }
            }

            if (m_listNearestMousedObjects.Count > 0)
            {
                // The comparison comes from View3D, so pie hits are ordered the same way as hits
                // in the 3D view. Index 0 is then the nearest.
                Comparison<UserInteractiveObjectHitInfo3D> comparer = View3D.View3D.CompareMousedObjectsNearestHitInfo;
                m_listNearestMousedObjects.Sort(comparer);

                // The nearest object is moused over and processed.
                nearestObject = m_listNearestMousedObjects[0].UserInteractiveObject;
            }
            else
            {
                // Did not find any moused over objects
                nearestObject = null;
            }

            return nearestObject;
        }

        /// <summary>
        /// Sets pie size in 3D units.
        /// Suggested pie size range is from <c>1f</c> to <c>1000f</c>.
        /// </summary>
        public void SetPieSize(float size)
        {
            // Sizes below 1 are raised to 1. Width and depth both take the new size, and height is
            // scaled by the same ratio as width. Starting from 150 x 25 x 150, a size of 300 gives
            // a ratio of 2 and a result of 300 x 50 x 300.
            if (size < 1)
                size = 1;

            // The ratio is taken from the current width only; depth is set to the size regardless
            // of its previous value.
            double dSizeCoeff = size / m_dimensions.m_dWidth;

            m_dimensions.m_dWidth = size;
            m_dimensions.m_dDepth = size;
            m_dimensions.m_dHeight *= dSizeCoeff;
            m_dimensions.UpdateDPValues();

            // The view reports the change to itself, which frees all draw data and then passes the
            // notification on to the base.
            ChildPropertyChanged(this, this, 1024u, "");
        }

        /// <summary>
        /// Gives the base view the pie-specific options for its zoom and pan logic.
        /// </summary>
        internal override ZoomPanOptions3DBase GetZoomPanOptions()
        {
            return m_zoomPanOptions;
        }

        /// <summary>
        /// Adds, for each slice with a real and non-empty angle range, points on the top and bottom
        /// rim every 10 degrees. The radius is the smaller of half width and half depth, enlarged
        /// for exploded slices. With 150 x 25 x 150, r is 75, the points sit at y = ±12.5, and an
        /// exploded slice at 10 percent uses 82.5.
        /// </summary>
        internal override List<Vector3> GetZoomCheckPoints()
        {
            List<Vector3> points = base.GetZoomCheckPoints();

            float diameter = (float)m_dimensions.m_dWidth;
            float height = (float)m_dimensions.m_dHeight;
            float depth = (float)m_dimensions.m_dDepth;
            float rx = diameter / 2.0f;
            float rz = depth / 2.0f;
            float r = (rx < rz) ? rx : rz;

            double dHalfPi = MathRoutines.DegreesAsRadians(90.0);
            double dStep = MathRoutines.DegreesAsRadians(10.0);

            for (int i = 0; m_listPieItems != null && i < m_listPieItems.Count; i++)
            {
                // Slices whose start or end angle is NaN, or whose start equals end, add no
                // points.
                if (!double.IsNaN(m_listPieItems[i].m_dStartAngleRad) &&
                    !double.IsNaN(m_listPieItems[i].m_dEndAngleRad) &&
                    (m_listPieItems[i].m_dStartAngleRad != m_listPieItems[i].m_dEndAngleRad))
                {
                    float rr = r;

                    if (m_listPieItems[i].m_bExplode)
                    {
                        rr += (float)(rr * m_dExplodePercent / 100.0);
                    }

                    double angle = m_listPieItems[i].m_dStartAngleRad;
                    double endAngle = m_listPieItems[i].m_dEndAngleRad;
                    // steps is the slice span divided by 10 degrees, truncated. A 90 degree slice
                    // gives 9 steps, and the do-while then runs 10 times, covering the start angle
                    // through start + 90 and adding 20 points. The loop always runs at least once,
                    // so a span under 10 degrees still adds its start point.
                    int steps = (int)(MathRoutines.AngleDiffRad(angle, endAngle) / dStep);

                    do
                    {
                        // sin(a + π/2) equals cos a and cos(a + π/2) equals -sin a, so the point
                        // moves around the rim in the XZ plane as the angle grows.
                        float x = (float)Math.Sin(angle + dHalfPi);
                        float z = (float)Math.Cos(angle + dHalfPi);
                        points.Add(new Vector3(x * rr, height / 2, z * rr));
                        points.Add(new Vector3(x * rr, -height / 2, z * rr));
                        angle += dStep;
                        steps--;
                    } while (0 <= steps);
                } // if (StartAngle != EndAngle)
            } // foreach Slice

            return points;
        }

        #endregion Internal methods

        #region Event methods

        /// <summary>
        /// Every child change not relayed by the camera frees all pie draw data. Camera changes
        /// pass through without freeing geometry. The base then sees this view as relayer.
        /// </summary>
        internal override void ChildPropertyChanged(object relayer, object source, uint flags, String param)
        {
            if (!(relayer is Camera3D))
            {
                FreeAllDrawData();
            }

            base.ChildPropertyChanged(this, source, flags, param);
        }

        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            // Each sub-node's result is OR-ed in, so one changed owner makes the whole pass report
            // a change.
            bool bChange = base.SetSubNodeOwners(ownerNode);

            if (m_zoomPanOptions != null)
            {
                bChange |= m_zoomPanOptions.SetSubNodeOwners(this);
            }

            // 3D pie material
            if (m_material != null)
            {
                bChange |= m_material.SetSubNodeOwners(this);
            }

            // Legend box
            if (m_legendBox3DPie != null)
            {
                bChange |= m_legendBox3DPie.SetSubNodeOwners(this);
            }

            // Pie slices
            if (m_listPieItems != null)
            {
                // Null slices and null annotations are skipped.
                foreach (PieSlice item in m_listPieItems ?? EmptyList<PieSlice>.Value)
                {
                    if (item != null)
                    {
                        bChange |= item.SetSubNodeOwners(this);
                    }
                }
            }

            // 3D Annotations
            if (m_listAnnotations != null)
            {
                foreach (Annotation3DPie item in m_listAnnotations ?? EmptyList<Annotation3DPie>.Value)
                {
                    if (item != null)
                    {
                        bChange |= item.SetSubNodeOwners(this);
                    }
                }
            }

            // A changed annotation count forces a change and is recorded here, so the next call
            // with the same count does not report it again.
            int iAnnotationCount = m_listAnnotations?.Count ?? 0;

            if (m_iAnnotationCount != iAnnotationCount)
            {
                bChange = true;
                m_iAnnotationCount = iAnnotationCount;
            }

            // A slice count different from m_iPieItemCount forces a change, but the count is not
            // recorded here; the change keeps being reported until UpdateSliceCount runs.
            if(m_iPieItemCount != (m_listPieItems?.Count ?? 0))
            {
                bChange = true;
            }

            return bChange;
        }

        /// <summary>
        /// The event goes out through the chart, with the camera, this view and the owner, and only
        /// when there are subscribers.
        /// </summary>
        protected override void RaiseCameraViewChangedEvent()
        {
            if (CameraViewChanged != null)
            {
                m_chart.RaiseEvent(CameraViewChanged, m_camera, this, m_owner);
            }
        }

        /// <summary>
        /// Reports the current width, height and depth of the pie group to subscribers through the
        /// chart.
        /// </summary>
        protected override void RaiseDimensionsChangedEvent()
        {
            if (DimensionsChanged != null)
            {
                m_chart.RaiseEvent(DimensionsChanged, m_dimensions.m_dWidth, m_dimensions.m_dHeight, m_dimensions.m_dDepth, this, m_owner);
            }
        }

        /// <summary>
        /// Returns true when the slice count differs from the last recorded count, then records the
        /// new count; a null list counts as 0. Going from 3 to 4 slices returns true once, and the
        /// next call returns false.
        /// </summary>
        internal bool UpdateSliceCount()
        {
            int iCount = m_listPieItems?.Count ?? 0;
            bool bReset = !(m_iPieItemCount == iCount);

            m_iPieItemCount = iCount;

            return bReset;
        }

        /// <summary>
        /// Only annotation bitmap fills are disposed here. Annotations without a fill or bitmap are
        /// skipped.
        /// </summary>
        internal void FreeAllBitmapFillTextures()
        {
            if (m_listAnnotations != null)
            {
                foreach (Annotation3DPie annotation in m_listAnnotations ?? EmptyList<Annotation3DPie>.Value)
                {
                    if (annotation.m_fill != null && annotation.m_fill.m_bitmapFill != null)
                    {
                        annotation.m_fill.m_bitmapFill.DisposeTexture();
                    }
                }
            }
        }

        /// <summary>
        /// After the base resize, the aspect ratio is updated before draw data is freed, so rebuilt
        /// geometry uses the new ratio.
        /// </summary>
        internal override void SizeChanged(int width, int height)
        {
            base.SizeChanged(width, height);
            UpdateAspectRatio();
            FreeAllDrawData();
        }

        #endregion Event methods

        #region Public methods

        /// <summary>
        /// Measures the tallest slice title, builds the specs, derives column and row counts for
        /// horizontal or vertical layouts, and lets the layout calculator place the box. Returns
        /// null when the owner is not a chart, since the layout needs its client size.
        /// </summary>
        internal LegendBoxPie3DRenderingSpecs CalculateLegendBoxRenderingSpecs(float dpiCoeff, LightningChart.delegateMeasureString measureString)
        {            
            // Layout needs the owner chart's client size, so with no LanneRen owner no specs are
            // produced.
            if (!(m_owner is LightningChart chart)) return null;

            LegendBoxBase lb = m_legendBox3DPie;
            int iTitleH = 0;

            // Every slice counts toward the tallest title height, including slices hidden from the
            // legend box.
            foreach(PieSlice slice in m_listPieItems ?? EmptyList<PieSlice>.Value)
            {
                int h = LegendBoxRenderingSpecsBase.TextHeight(m_legendBox3DPie.m_fontSeriesTitle, measureString, slice.m_title.m_strTitleText);

                if(iTitleH < h)
                {
                    iTitleH = h;
                }
            }

            LegendBoxPie3DRenderingSpecs lrs = new LegendBoxPie3DRenderingSpecs(
                lbox: m_legendBox3DPie, 
                measureString: measureString, 
                dpiCoeff: dpiCoeff,
                maxHeightOfSliceTitle: iTitleH);

            // Horizontal layouts put one column per visible slice in a single row. Column width is
            // the series width after all visible titles have been measured.
            if (lb.m_layout == LegendBoxLayout.Horizontal || lb.m_layout == LegendBoxLayout.HorizontalRowSpan)
            {
                int nVisibleSeries = 0;

                if (m_listPieItems != null)
                {
                    foreach (PieSlice slice in m_listPieItems ?? EmptyList<PieSlice>.Value)
                    {
                        ElvaRo.WPF.BindableCharting.Titles.SeriesTitle3DBase t = slice.m_title;
                        if (slice.m_bShowInLegendBox)
                        {
                            nVisibleSeries++;
                            UpdateRenderingSpecsForSeriesLBWidthFromSeriesTitle(
                                measureString: measureString,
                                legendBox: lb,
                                specs: lrs,
                                text: t.m_strTitleText);
                        }
                    }
                }

                lrs.iColumnW = (int)lrs.fSeriesLBWidth;
                lrs.iColumnCount = nVisibleSeries;
                lrs.iRowCount = 1;

                // Row spanning starts only in HorizontalRowSpan when the columns are wider than
                // the client. Example: a column width of 200, 7 visible slices and a client width
                // of 600 give 1400 > 600, so there are ceil(1400 / 600) = 3 rows and floor(7 / 3)
                // = 2 columns; 2 * 3 < 7 raises the rows to 4.
                if (lrs.iColumnW * nVisibleSeries > chart.m_iClientSizeW && lb.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    lrs.iRowCount = (int)Math.Ceiling(lrs.iColumnW * (float)nVisibleSeries / chart.m_iClientSizeW);

                    // There are never more rows than visible slices.
                    if (lrs.iRowCount > nVisibleSeries)
                    {
                        lrs.iRowCount = nVisibleSeries;
                    }

                    lrs.iColumnCount = (int)Math.Floor((float)nVisibleSeries / lrs.iRowCount);

                    // With zero columns the loop below could never end, so it is skipped.
                    if (0 < lrs.iColumnCount)
                    {
                        while (lrs.iColumnCount * lrs.iRowCount < nVisibleSeries)
                        {
                            lrs.iRowCount++;
                        }
                    }
                }
            }
            else if (lb.m_layout == LegendBoxLayout.Vertical || lb.m_layout == LegendBoxLayout.VerticalColumnSpan)
            {
                // Vertical layouts add one row height per visible slice. Because iRowH is read
                // after each title update, the total uses the current row height at each step.
                int iVisibleSeriesHeight = 0;

                if (m_listPieItems != null)
                {
                    foreach (PieSlice slice in m_listPieItems ?? EmptyList<PieSlice>.Value)
                    {
                        ElvaRo.WPF.BindableCharting.Titles.SeriesTitle3DBase t = slice.m_title;
                        if (slice.m_bShowInLegendBox)
                        {
                            UpdateRenderingSpecsForSeriesLBWidthFromSeriesTitle(
                                measureString: measureString,
                                legendBox: lb,
                                specs: lrs,
                                text: t.m_strTitleText);
                            iVisibleSeriesHeight += lrs.iRowH;
                        }
                    }
                }

                // With checkboxes shown, the column also makes room for the checkbox and its two
                // borders.
                if(lb.m_bShowCheckboxes)
                {
                    lrs.fSeriesLBWidth += lb.m_iLegendBoxCheckBoxSize + lb.m_iLegendBoxCheckBoxBorderWidth * 2;
                }

                // Here I'm using different item height
                int iCategoryAndSeriesAreaH = iVisibleSeriesHeight;
                lrs.iColumnW = Math.Max((int)lrs.fSeriesLBWidth, lrs.iCategoryWidthMax);
                // Row count is the summed height divided by the row height, truncated.
                lrs.iRowCount = (int)((float)iVisibleSeriesHeight / lrs.iRowH);

                // Column spanning starts only in VerticalColumnSpan when the items are taller than
                // the client. Example: 50 rows of 20 give 1000 against a client height of 400, so
                // there are ceil(2.5) = 3 columns and (1000 / 3) / 20 = 16 rows; 3 * 16 < 50
                // raises the columns to 4.
                if (iCategoryAndSeriesAreaH > chart.m_iClientSizeH &&
                    lb.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    // Possibly create more columns, where it is not possible to have all in one column.
                    lrs.iColumnCount = (int)Math.Ceiling((float)iCategoryAndSeriesAreaH / chart.m_iClientSizeH);
                    lrs.iRowCount = (int)(((float)iCategoryAndSeriesAreaH / lrs.iColumnCount) / lrs.iRowH);

                    // Zero rows would make the loop below endless, so it is skipped.
                    if (0 < lrs.iRowCount)
                    {
                        while (lrs.iColumnCount * lrs.iRowCount < iVisibleSeriesHeight / lrs.iRowH)
                        {
                            lrs.iColumnCount++;
                        }
                    }
                }
            }

            // Creates rectangle, dependant on m_iHorizontalPosition, m_iVerticalPosition and current columnCount/rowCount.
            LegendBoxLayoutCalculator.CalculateNonViewXYLegendBoxLocationAndSize(
                chart: chart,
                legendBox: m_legendBox3DPie,
                iColumnCount: lrs.iColumnCount,
                iColumnW: lrs.iColumnW,
                iRowCount: lrs.iRowCount,
                iRowH: lrs.iRowH,
                iX: out lrs.iX,
                iY: out lrs.iY,
                iW: out lrs.iW,
                iH: out lrs.iH,
                iBounds: lrs.iBounds);

            // iX, iY, iW and iH were filled through the out arguments of the layout calculator
            // above.
            return lrs;
        }

        /// <summary>
        /// Fixed text used whenever the view is shown as a string.
        /// </summary>
        public override string ToString()
        {
            return "3D pie/donut view";
        }

        #endregion Public methods

        #region Dependency property callbacks methods

        /// <summary>
        /// Stores the new style and invalidates only when it differs from the field, so re-setting
        /// the same style causes no redraw.
        /// </summary>
        internal static void StyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d == null)
                return;

            ViewPie3D view = (ViewPie3D)d;
            PieStyle3D style = (PieStyle3D)e.NewValue;
            if (view.m_enumPieStyle == style)
                return;

            view.m_enumPieStyle = style;

            view.InvalidateChart(1024u, null);
        }

        /// <summary>
        /// Receives the already coerced value and invalidates only on a real change.
        /// </summary>
        internal static void ExplodePercentsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d == null)
                return;

            ViewPie3D view = (ViewPie3D)d;
            double percent = (double)e.NewValue;
            if (view.m_dExplodePercent == percent)
                return;

            view.m_dExplodePercent = percent;

            view.InvalidateChart(1024u, null);
        }

        /// <summary>
        /// The value is already clamped to 0..100 when it arrives, and the chart is invalidated
        /// only when it differs from the field.
        /// </summary>
        internal static void DonutInnerPercentsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d == null)
                return;

            ViewPie3D view = (ViewPie3D)d;
            double percent = (double)e.NewValue;
            if (view.m_dDonutInnerPercent == percent)
                return;

            view.m_dDonutInnerPercent = percent;

            view.InvalidateChart(1024u, null);
        }

        /// <summary>
        /// Runs only when the instance changes. The field is updated first, because
        /// UpdateSliceTotal reads it. The old collection loses its owner reference and change
        /// subscription, and the new one gets both, with each item re-parented. The total is then
        /// recomputed and the chart invalidated.
        /// </summary>
        internal static void ValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d == null)
                return;

            ViewPie3D view = d as ViewPie3D;
            PieSliceCollection newCollection = e.NewValue as PieSliceCollection;
            PieSliceCollection oldCollection = e.OldValue as PieSliceCollection;

            if (oldCollection != newCollection)
            {
                view.m_listPieItems = newCollection;

                if (oldCollection != null)
                {
                    oldCollection.m_ownerWeakReference.Target = null;
                    oldCollection.UnsubscribeFromCollectionChanged();
                }

                if (newCollection != null)
                {
                    newCollection.m_ownerWeakReference.Target = view;
                    newCollection.SubscribeToCollectionChanged();

                    foreach (PieSlice newItem in newCollection)
                    {
                        newItem.SetSubNodeOwners(view);
                    }
                }

                view.UpdateSliceTotal();
                view.InvalidateChart(1024u, null);
            }
        }

        /// <summary>
        /// There is no equality check: every change writes the dimensions height and mirrors it
        /// into the dimensions' Height property before invalidating. A coerced thickness of 0 is
        /// accepted.
        /// </summary>
        internal static void ThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d == null)
                return;

            ViewPie3D view = (ViewPie3D)d;
            double thickness = (double)e.NewValue;
            view.m_dimensions.m_dHeight = thickness;
            view.m_dimensions.SetCurrentValue(SizeDoubleXYZ.HeightProperty, view.m_dimensions.m_dHeight);

            view.InvalidateChart(1024u, null);
        }

        /// <summary>
        /// Titles style changes invalidate with no flags and skip the equality check.
        /// </summary>
        internal static void TitlesStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d == null)
                return;

            ViewPie3D view = (ViewPie3D)d;
            view.m_titlesStyle = (PieTitleStyle)e.NewValue;

            view.InvalidateChart(InvalidateFlags.None, null);
        }

        /// <summary>
        /// The format string is stored as given; null is not rejected here.
        /// </summary>
        internal static void TitlesNumberFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d == null)
                return;

            ViewPie3D view = (ViewPie3D)d;
            view.m_strTitlesNumberFormat = (string)e.NewValue;

            view.InvalidateChart(InvalidateFlags.None, null);
        }

        /// <summary>
        /// Stores the clamped percentage and invalidates without an equality check.
        /// </summary>
        internal static void RoundingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d == null)
                return;

            ViewPie3D view = (ViewPie3D)d;
            double percentage = (double)e.NewValue;
            view.m_dRoundingPercentage = percentage;

            view.InvalidateChart(1024u, null);
        }

        /// <summary>
        /// Any new angle is stored and the chart invalidated, even when the value is unchanged.
        /// </summary>
        internal static void StartAngleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d == null)
                return;

            ViewPie3D view = (ViewPie3D)d;
            view.m_dStartAngle = (double)e.NewValue;
            view.InvalidateChart(1024u, null);
        }

        internal static void LightingSchemeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d == null)
                return;

            ViewPie3D view = (ViewPie3D)d;
            view.m_lightingScheme = (LightingScheme)e.NewValue;
            // The lights are replaced with the predefined set for the scheme before the chart is
            // invalidated.
            view.SetPredefinedLightingScheme(view.m_lightingScheme);

            view.InvalidateChart(1024u, null);
        }

        /// <summary>
        /// Same binding steps as ValuesChanged: unlink the old collection, link and re-parent the
        /// new one. No total is involved, and the invalidation uses no flags.
        /// </summary>
        internal static void AnnotationsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d == null)
                return;

            ViewPie3D view = d as ViewPie3D;
            Annotation3DPieCollection newCollection = e.NewValue as Annotation3DPieCollection;
            Annotation3DPieCollection oldCollection = e.OldValue as Annotation3DPieCollection;

            if (oldCollection != newCollection)
            {
                view.m_listAnnotations = newCollection;

                if (oldCollection != null)
                {
                    oldCollection.m_ownerWeakReference.Target = null;
                    oldCollection.UnsubscribeFromCollectionChanged();
                }

                if (newCollection != null)
                {
                    newCollection.m_ownerWeakReference.Target = view;
                    newCollection.SubscribeToCollectionChanged();

                    foreach (Annotation3DPie newItem in newCollection)
                    {
                        newItem.SetSubNodeOwners(view);
                    }
                }

                view.InvalidateChart(InvalidateFlags.None, null);
            }
        }

        /// <summary>
        /// Null is routed through SetMaterial, which creates a default material. That re-enters
        /// this callback once with the new instance before the outer call invalidates the chart.
        /// </summary>
        internal static void MaterialChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d == null)
                return;

            ViewPie3D view = (ViewPie3D)d;
            view.SetMaterial((MaterialPie3D)e.NewValue);

            view.InvalidateChart(1024u, null);
        }

        /// <summary>
        /// The new legend box, possibly null, is adopted and the chart invalidated.
        /// </summary>
        internal static void LegendBox3DPieChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d == null)
                return;

            ViewPie3D view = (ViewPie3D)d;
            view.SetLegendBox3DPie((LegendBoxPie3D)e.NewValue);

            view.InvalidateChart(1024u, null);
        }

        internal static void ZoomPanOptionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d == null)
                return;

            ViewPie3D view = (ViewPie3D)d;
            ZoomPanOptionsPie3D newvalue = (ZoomPanOptionsPie3D)e.NewValue;

            // Returns early when the same non-null options are set again. This is also what stops
            // the nested callback fired from CreateZoomPanOptions when a null value is replaced.
            if (view.m_zoomPanOptions == newvalue && newvalue != null)
                return;

            view.SetZoomPanOptions(newvalue);

            view.InvalidateChart(InvalidateFlags.None, null);
        }

        /// <summary>
        /// Only the lower bound is enforced: -5 becomes 0, while 150 is kept.
        /// </summary>
        internal static object CoerceExplodePercents(DependencyObject d, object value)
        {
            double percent = (double)value;
            if (percent < 0)
            {
                percent = 0;
            }

            return percent;
        }

        /// <summary>
        /// Shared by DonutInnerPercents and Rounding: -5 becomes 0, 120 becomes 100, and values
        /// inside the range pass unchanged.
        /// </summary>
        internal static object CoercePercentage(DependencyObject d, object value)
        {
            double percent = (double)value;
            if (percent < 0)
            {
                percent = 0;
            }
            else if (percent > 100)
            {
                percent = 100;
            }

            return percent;
        }

        /// <summary>
        /// Negative thickness becomes 0; there is no upper bound.
        /// </summary>
        internal static object CoerceThickness(DependencyObject d, object value)
        {
            double thickness = (double)value;
            if (thickness < 0)
            {
                thickness = 0;
            }

            return thickness;
        }

        #endregion Dependency property callbacks methods

        #region IClonable<Type> implementation

        /// <summary>
        /// Freezable cloning creates the new object through the parameterless constructor, so it
        /// already has its own default children and collections.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new ViewPie3D();
        }

        /// <summary>
        /// Copies the rotation flag and counters, and replaces the material, legend box and zoom
        /// options with clones when the source has them. Only the fields are written; the matching
        /// dependency properties are not set here.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);

            var source = sourceFreezable as ViewPie3D;

            // The material, legend box and zoom options are cloned.
            if (source.m_material != null) m_material = (MaterialPie3D)source.m_material.Clone();
            m_bRotatingCamera = source.m_bRotatingCamera;
            m_iAnnotationCount = source.m_iAnnotationCount;
            m_iCountOfOnMouseMoveCoordOnSameLocation = source.m_iCountOfOnMouseMoveCoordOnSameLocation;
            m_iPieItemCount = source.m_iPieItemCount;

            if (source.m_legendBox3DPie != null) m_legendBox3DPie = (LegendBoxPie3D)source.m_legendBox3DPie.Clone();
            if (source.m_zoomPanOptions != null) m_zoomPanOptions = (ZoomPanOptionsPie3D)source.m_zoomPanOptions.Clone();
        }

        #endregion IClonable<Type> implementation
    }
}
