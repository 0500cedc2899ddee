/*
 * Declares the WPF dependency properties through which the 3D chart view receives its axes, walls,
 * clipping flag, series and model collections, annotations, polygons, lights, option objects,
 * frame box and data cursor. Each property has a CLR wrapper that only reads and writes the stored
 * value through GetValue and SetValue, so XAML, bindings and code all reach the same storage.
 * Every property change goes to a static callback. The callbacks defined here for zoom and pan
 * options, volume models and the data cursor copy the new value into a private field of the view
 * and then call NotifyGraphIsModified or OnDataCursor3DChanged. CreateInstanceCore and
 * ClonePrivates support Freezable cloning by creating a new view and copying the private fields
 * that the dependency properties do not hold.
 */
namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    using ElvaRo.WPF.ChartingMVVM.Axes;
    using ElvaRo.WPF.ChartingMVVM.DataCursor;
    using ElvaRo.WPF.ChartingMVVM.Series3D;
    using SharpDX;
    using System.ComponentModel;
    using System.Windows;

    public partial class View3D : View3DBase
    {
        /// <summary>
        /// Every registration below that uses PropertyMetadata defaults to null, except
        /// ClipContents, so those wrappers return null until a value is assigned. Each registration
        /// names the static callback that WPF runs when the stored value changes. The owner type is
        /// View3D, so each callback can assume that its DependencyObject argument is a View3D.
        /// </summary>
        public static readonly DependencyProperty LightsProperty = DependencyProperty.Register("Lights", typeof(Light3DCollection), typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(View3D.lights_Changed)));

        /// <summary>
        /// The primary and secondary slots for each dimension are separate properties with separate
        /// callbacks. The registered types AxisX3D, AxisY3D and AxisZ3D make WPF reject an axis of
        /// the wrong kind in a slot, for example an AxisY3D assigned to XAxisPrimary3D.
        /// </summary>
        public static readonly DependencyProperty XAxisPrimary3DProperty = DependencyProperty.Register("XAxisPrimary3D", typeof(AxisX3D), typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(View3D.OnXAxisPrimary3DProperty_Changed)));

        public static readonly DependencyProperty XAxisSecondary3DProperty = DependencyProperty.Register("XAxisSecondary3D", typeof(AxisX3D), typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(View3D.OnXAxisSecondary3DProperty_Changed)));

        public static readonly DependencyProperty YAxisPrimary3DProperty = DependencyProperty.Register("YAxisPrimary3D", typeof(AxisY3D), typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(View3D.OnYAxisPrimary3DProperty_Changed)));

        public static readonly DependencyProperty YAxisSecondary3DProperty = DependencyProperty.Register("YAxisSecondary3D", typeof(AxisY3D), typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(View3D.OnYAxisSecondary3DProperty_Changed)));

        public static readonly DependencyProperty ZAxisPrimary3DProperty = DependencyProperty.Register("ZAxisPrimary3D", typeof(AxisZ3D), typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(View3D.OnZAxisPrimary3DProperty_Changed)));

        public static readonly DependencyProperty ZAxisSecondary3DProperty = DependencyProperty.Register("ZAxisSecondary3D", typeof(AxisZ3D), typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(View3D.OnZAxisSecondary3DProperty_Changed)));

        /// <summary>
        /// The wall type matches its pair of slots: left and right take WallYZ, back and front take
        /// WallXY, and top and bottom take WallXZ. A wall of the wrong type is rejected by the
        /// property system before any callback runs.
        /// </summary>
        public static readonly DependencyProperty WallOnLeftProperty = DependencyProperty.Register("WallOnLeft", typeof(WallYZ), typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(OnWallOnLeftProperty_Changed)));

        public static readonly DependencyProperty WallOnRightProperty = DependencyProperty.Register("WallOnRight", typeof(WallYZ), typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(OnWallOnRightProperty_Changed)));

        public static readonly DependencyProperty WallOnBackProperty = DependencyProperty.Register("WallOnBack", typeof(WallXY), typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(OnWallOnBackProperty_Changed)));

        public static readonly DependencyProperty WallOnFrontProperty = DependencyProperty.Register("WallOnFront", typeof(WallXY), typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(OnWallOnFrontProperty_Changed)));

        public static readonly DependencyProperty WallOnTopProperty = DependencyProperty.Register("WallOnTop", typeof(WallXZ), typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(OnWallOnTopProperty_Changed)));

        public static readonly DependencyProperty WallOnBottomProperty = DependencyProperty.Register("WallOnBottom", typeof(WallXZ), typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(OnWallOnBottomProperty_Changed)));

        /// <summary>
        /// The default is a boxed false rather than null, because WPF rejects a null default for a
        /// value-type property such as bool. Unless this is set, ClipContents reads as false.
        /// </summary>
        public static readonly DependencyProperty ClipContentsProperty = DependencyProperty.Register("ClipContents", typeof(bool), typeof(View3D), new PropertyMetadata(false, new PropertyChangedCallback(OnClipContentsProperty_Changed)));

        /// <summary>
        /// The series and model collections are stored as whole collection objects. Replacing a
        /// collection runs its callback, but adding or removing items inside an existing collection
        /// does not change the stored value, so it does not run this callback.
        /// </summary>
        public static readonly DependencyProperty SurfaceMeshSeries3DProperty = DependencyProperty.Register("SurfaceMeshSeries3D", typeof(SurfaceMeshSeries3DCollection), typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(View3D.OnSurfaceMeshSeries3DProperty_Changed)));

        public static readonly DependencyProperty SurfaceGridSeries3DProperty = DependencyProperty.Register("SurfaceGridSeries3D", typeof(SurfaceGridSeries3DCollection), typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(View3D.OnSurfaceGridSeries3DProperty_Changed)));

        public static readonly DependencyProperty WaterfallSeries3DProperty = DependencyProperty.Register("WaterfallSeries3D", typeof(WaterfallSeries3DCollection), typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(View3D.OnWaterfallSeries3DProperty_Changed)));

        public static readonly DependencyProperty PointLineSeries3DProperty = DependencyProperty.Register("PointLineSeries3D", typeof(PointLineSeries3DCollection), typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(View3D.OnPointLineSeriesProperty_Changed)));

        public static readonly DependencyProperty BarSeries3DProperty = DependencyProperty.Register("BarSeries3D", typeof(BarSeries3DCollection), typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(View3D.OnBarSeriesProperty_Changed)));

        public static readonly DependencyProperty MeshModelsProperty = DependencyProperty.Register("MeshModels", typeof(MeshModelCollection), typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(View3D.OnMeshModelsProperty_Changed)));

        public static readonly DependencyProperty RectanglesProperty = DependencyProperty.Register("Rectangles", typeof(Rectangle3DCollection), typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(View3D.OnRectanglesProperty_Changed)));

        public static readonly DependencyProperty AnnotationsProperty = DependencyProperty.Register("Annotations", typeof(Annotation3DCollection), typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(View3D.OnAnnotationsProperty_Changed)));

        public static readonly DependencyProperty PolygonsProperty = DependencyProperty.Register("Polygons", typeof(Polygon3DCollection), typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(View3D.OnPolygonsProperty_Changed)));

        public static readonly DependencyProperty VolumeModelsProperty = DependencyProperty.Register("VolumeModels", typeof(VolumeModelCollection), typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(View3D.OnVolumeModelsProperty_Changed)));

        /// <summary>
        /// These option objects are each held as a single instance. The zoom and pan callback is
        /// defined further down in this class. It reattaches the options and marks the graph as
        /// modified.
        /// </summary>
        public static readonly DependencyProperty BarViewOptionsProperty = DependencyProperty.Register("BarViewOptions", typeof(BarViewOptions3D), typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(View3D.OnBarViewOptions3DProperty_Changed)));

        public static readonly DependencyProperty OrientationArrowsProperty = DependencyProperty.Register("OrientationArrows", typeof(OrientationArrowsOptions3D), typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(View3D.OnOrientationArrows3DProperty_Changed)));

        public static readonly DependencyProperty LegendBoxProperty = DependencyProperty.Register("LegendBox", typeof(LegendBox3D), typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(View3D.OnLegendBox3DProperty_Changed)));

        public static readonly DependencyProperty ZoomPanOptionsProperty = DependencyProperty.Register("ZoomPanOptions", typeof(ZoomPanOptions3D), typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(View3D.OnZoomPanOptions3DProperty_Changed)));

        public static readonly DependencyProperty FrameBoxProperty = DependencyProperty.Register("FrameBox", typeof(FrameBox), typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(View3D.OnFrameBoxProperty_Changed)));

        /// <summary>
        /// Registered through ChartNode.RegisterDependencyProperty with a DataCursor3D instance as the default value,
        /// unlike the other properties here, which default to null.
        /// </summary>
        public static readonly DependencyProperty DataCursorProperty = ChartNode.RegisterDependencyProperty<DataCursor3D, View3D>("DataCursor", new DataCursor3D(), new PropertyChangedCallback(View3D.OnDataCursor3DChanged), null, null);

        /// <summary>
        /// The axis wrappers are virtual, but XAML and bindings set dependency properties through
        /// SetValue directly. An override of these accessors therefore does not run for values that
        /// arrive that way. Code that must react to every change belongs in the registered
        /// callback.
        /// </summary>
        [Description("Gets or sets primary X axis for 3D view. This is a dependency property."), Category("Axes 3D")]
        public virtual AxisX3D XAxisPrimary3D
        {
            get
            {
                // The direct cast never fails on a non-null value, because the property system
                // only stores AxisX3D values here. An unset property returns the null default, and
                // the cast passes null through.
                return (AxisX3D)base.GetValue(View3D.XAxisPrimary3DProperty);
            }
            set
            {
                base.SetValue(View3D.XAxisPrimary3DProperty, value);
            }
        }

        [Description("Gets or sets secondary X axis for 3D view. This is a dependency property."), Category("Axes 3D")]
        public virtual AxisX3D XAxisSecondary3D
        {
            get
            {
                return (AxisX3D)base.GetValue(View3D.XAxisSecondary3DProperty);
            }
            set
            {
                base.SetValue(View3D.XAxisSecondary3DProperty, value);
            }
        }

        [Description("Gets or sets primary Y axis for 3D view. This is a dependency property."), Category("Axes 3D")]
        public virtual AxisY3D YAxisPrimary3D
        {
            get
            {
                return (AxisY3D)base.GetValue(View3D.YAxisPrimary3DProperty);
            }
            set
            {
                base.SetValue(View3D.YAxisPrimary3DProperty, value);
            }
        }

        [Description("Gets or sets secondary Y axis for 3D view. This is a dependency property."), Category("Axes 3D")]
        public virtual AxisY3D YAxisSecondary3D
        {
            get
            {
                return (AxisY3D)base.GetValue(View3D.YAxisSecondary3DProperty);
            }
            set
            {
                base.SetValue(View3D.YAxisSecondary3DProperty, value);
            }
        }

        [Description("Gets or sets primary Z axis for 3D view. This is a dependency property."), Category("Axes 3D")]
        public virtual AxisZ3D ZAxisPrimary3D
        {
            get
            {
                return (AxisZ3D)base.GetValue(View3D.ZAxisPrimary3DProperty);
            }
            set
            {
                base.SetValue(View3D.ZAxisPrimary3DProperty, value);
            }
        }

        [Description("Gets or sets secondary Z axis for 3D view. This is a dependency property."), Category("Axes 3D")]
        public virtual AxisZ3D ZAxisSecondary3D
        {
            get
            {
                return (AxisZ3D)base.GetValue(View3D.ZAxisSecondary3DProperty);
            }
            set
            {
                base.SetValue(View3D.ZAxisSecondary3DProperty, value);
            }
        }

        /// <summary>
        /// Unlike the axis wrappers, the wall wrappers are not virtual, so derived views cannot
        /// override them.
        /// </summary>
        [Description("Gets or sets left wall. This is a dependency property."), Category("Walls")]
        public WallYZ WallOnLeft
        {
            get
            {
                return (WallYZ)base.GetValue(View3D.WallOnLeftProperty);
            }
            set
            {
                base.SetValue(View3D.WallOnLeftProperty, value);
            }
        }

        [Description("Gets or sets right wall. This is a dependency property."), Category("Walls")]
        public WallYZ WallOnRight
        {
            get
            {
                return (WallYZ)base.GetValue(View3D.WallOnRightProperty);
            }
            set
            {
                base.SetValue(View3D.WallOnRightProperty, value);
            }
        }

        [Description("Gets or sets back wall. This is a dependency property."), Category("Walls")]
        public WallXY WallOnBack
        {
            get
            {
                return (WallXY)base.GetValue(View3D.WallOnBackProperty);
            }
            set
            {
                base.SetValue(View3D.WallOnBackProperty, value);
            }
        }

        [Description("Gets or sets front wall. This is a dependency property."), Category("Walls")]
        public WallXY WallOnFront
        {
            get
            {
                return (WallXY)base.GetValue(View3D.WallOnFrontProperty);
            }
            set
            {
                base.SetValue(View3D.WallOnFrontProperty, value);
            }
        }

        [Description("Gets or sets top wall (ceiling). This is a dependency property."), Category("Walls")]
        public WallXZ WallOnTop
        {
            get
            {
                return (WallXZ)base.GetValue(View3D.WallOnTopProperty);
            }
            set
            {
                base.SetValue(View3D.WallOnTopProperty, value);
            }
        }

        [Description("Gets or sets bottom wall (floor). This is a dependency property."), Category("Walls")]
        public WallXZ WallOnBottom
        {
            get
            {
                return (WallXZ)base.GetValue(View3D.WallOnBottomProperty);
            }
            set
            {
                base.SetValue(View3D.WallOnBottomProperty, value);
            }
        }

        [Description("Gets or sets if clip series and Meshmodel inside space limited axis ranges. This is a dependency property.")]
        public bool ClipContents
        {
            get
            {
                // Unboxing to bool is valid even before any assignment, because the registered
                // default is false rather than null.
                return (bool)base.GetValue(View3D.ClipContentsProperty);
            }
            set
            {
                base.SetValue(View3D.ClipContentsProperty, value);
            }
        }

        [Description("Gets or sets SurfaceMeshSeries list. This is a dependency property."), Category("ChartSeries3D")]
        public SurfaceMeshSeries3DCollection SurfaceMeshSeries3D
        {
            get
            {
                // The collection getters mostly use 'as', which returns null for an unset property
                // instead of throwing. With the registered type, this gives the same result as a
                // direct cast.
                return base.GetValue(View3D.SurfaceMeshSeries3DProperty) as SurfaceMeshSeries3DCollection;
            }
            set
            {
                base.SetValue(View3D.SurfaceMeshSeries3DProperty, value);
            }
        }

        [Description("Gets or sets SurfaceGridSeries list. This is a dependency property."), Category("ChartSeries3D")]
        public SurfaceGridSeries3DCollection SurfaceGridSeries3D
        {
            get
            {
                return base.GetValue(View3D.SurfaceGridSeries3DProperty) as SurfaceGridSeries3DCollection;
            }
            set
            {
                base.SetValue(View3D.SurfaceGridSeries3DProperty, value);
            }
        }

        [Description("Gets or sets WaterfallSeries list. This is a dependency property."), Category("ChartSeries3D")]
        public WaterfallSeries3DCollection WaterfallSeries3D
        {
            get
            {
                return base.GetValue(View3D.WaterfallSeries3DProperty) as WaterfallSeries3DCollection;
            }
            set
            {
                base.SetValue(View3D.WaterfallSeries3DProperty, value);
            }
        }

        [Description("Gets or sets PointLineSeries list. This is a dependency property."), Category("ChartSeries3D")]
        public PointLineSeries3DCollection PointLineSeries3D
        {
            get
            {
                // This getter uses a direct cast instead of 'as'. For the null default and for
                // PointLineSeries3DCollection values, the result is the same as in the other
                // collection getters.
                return (PointLineSeries3DCollection)base.GetValue(View3D.PointLineSeries3DProperty);
            }
            set
            {
                base.SetValue(View3D.PointLineSeries3DProperty, value);
            }
        }

        [Description("Gets or sets BarSeries list. This is a dependency property."), Category("ChartSeries3D")]
        public BarSeries3DCollection BarSeries3D
        {
            get
            {
                return base.GetValue(View3D.BarSeries3DProperty) as BarSeries3DCollection;
            }
            set
            {
                base.SetValue(View3D.BarSeries3DProperty, value);
            }
        }

        [Description("Gets or sets MeshModel list. This is a dependency property."), Category("ChartSeries3D")]
        public MeshModelCollection MeshModels
        {
            get
            {
                return base.GetValue(View3D.MeshModelsProperty) as MeshModelCollection;
            }
            set
            {
                base.SetValue(View3D.MeshModelsProperty, value);
            }
        }

        [Description("Gets or sets Rectangle3D list. This is a dependency property."), Category("ChartSeries3D")]
        public Rectangle3DCollection Rectangles
        {
            get
            {
                return base.GetValue(View3D.RectanglesProperty) as Rectangle3DCollection;
            }
            set
            {
                base.SetValue(View3D.RectanglesProperty, value);
            }
        }

        [Description("Gets or sets list of annotations. This is a dependency property.")]
        public Annotation3DCollection Annotations
        {
            get
            {
                return base.GetValue(View3D.AnnotationsProperty) as Annotation3DCollection;
            }
            set
            {
                base.SetValue(View3D.AnnotationsProperty, value);
            }
        }

        [Description("Gets or sets list of polygons. This is a dependency property.")]
        public Polygon3DCollection Polygons
        {
            get
            {
                return base.GetValue(View3D.PolygonsProperty) as Polygon3DCollection;
            }
            set
            {
                base.SetValue(View3D.PolygonsProperty, value);
            }
        }

        [Description("Gets or sets VolumeModel list. This is a dependency property."), Category("ChartSeries3D")]
        public VolumeModelCollection VolumeModels
        {
            get
            {
                return base.GetValue(View3D.VolumeModelsProperty) as VolumeModelCollection;
            }
            set
            {
                base.SetValue(View3D.VolumeModelsProperty, value);
            }
        }

        [Description("Gets or sets bar view options. This is a dependency property."), Category("ChartSeries3D")]
        public BarViewOptions3D BarViewOptions
        {
            get
            {
                return (BarViewOptions3D)base.GetValue(View3D.BarViewOptionsProperty);
            }
            set
            {
                base.SetValue(View3D.BarViewOptionsProperty, value);
            }
        }

        [Description("Gets or sets orientation arrows options. This is a dependency property.")]
        public OrientationArrowsOptions3D OrientationArrows
        {
            get
            {
                return (OrientationArrowsOptions3D)base.GetValue(View3D.OrientationArrowsProperty);
            }
            set
            {
                base.SetValue(View3D.OrientationArrowsProperty, value);
            }
        }

        [Description("Gets or sets legend box for 3D view. This is a dependency property."), Category("LegendBox3D")]
        public LegendBox3D LegendBox
        {
            get
            {
                return (LegendBox3D)base.GetValue(View3D.LegendBoxProperty);
            }
            set
            {
                base.SetValue(View3D.LegendBoxProperty, value);
            }
        }

        [Description("Gets or sets the list of lights. This is a dependency property.")]
        public Light3DCollection Lights
        {
            get
            {
                return base.GetValue(View3D.LightsProperty) as Light3DCollection;
            }
            set
            {
                base.SetValue(View3D.LightsProperty, value);
            }
        }

        [Description("Gets or sets zoom, pan and rotation options. This is a dependency property.")]
        public ZoomPanOptions3D ZoomPanOptions
        {
            get
            {
                return (ZoomPanOptions3D)base.GetValue(View3D.ZoomPanOptionsProperty);
            }
            set
            {
                base.SetValue(View3D.ZoomPanOptionsProperty, value);
            }
        }

        [Description("Framebox that shows the graph area, in extension to walls.")]
        public FrameBox FrameBox
        {
            get
            {
                return (FrameBox)base.GetValue(View3D.FrameBoxProperty);
            }
            set
            {
                base.SetValue(View3D.FrameBoxProperty, value);
            }
        }

        /// <summary>
        /// This is internal rather than private, so other code in the assembly can run the same
        /// reattach path directly with a view and event arguments.
        /// </summary>
        internal static void OnZoomPanOptions3DProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3D view = (View3D)d;
            // The direct cast accepts null, because ZoomPanOptions3D is a reference type and the
            // registered default is null.
            ZoomPanOptions3D zoomPanOptions3D = (ZoomPanOptions3D)e.NewValue;
            // The comparison is against the view's own m_zoomPanOptions field, not against
            // e.OldValue. If the field already holds the incoming instance, the callback does
            // nothing. A null new value always passes the test, so clearing the property always
            // runs AttachZoomPanOptions and the notification, even when the field is already null.
            if (view.m_zoomPanOptions != zoomPanOptions3D || zoomPanOptions3D == null)
            {
                // Attaching comes before the notification so that anything reacting to
                // NotifyGraphIsModified already sees the new options on the view.
                view.AttachZoomPanOptions(zoomPanOptions3D);
                view.NotifyGraphIsModified(0u, null);
            }
        }

        /// <summary>
        /// Transfers ownership of the volume-model collection to the view. The new collection is
        /// stored in the view's field, the old one is detached, the new one is attached, and then
        /// the graph is flagged as modified.
        /// </summary>
        private static void OnVolumeModelsProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3D view = d as View3D;
            VolumeModelCollection newModels = e.NewValue as VolumeModelCollection;
            VolumeModelCollection oldModels = e.OldValue as VolumeModelCollection;
            // If the same collection instance is set again, nothing is detached, attached or
            // notified. Setting null when a collection was present still detaches the old one and
            // sends the notification.
            if (oldModels != newModels)
            {
                // The field is updated before the old collection is detached. Code that reads
                // m_listVolumeModels during the detach and attach calls below therefore already
                // sees the new collection, or null.
                view.m_listVolumeModels = newModels;
                if (oldModels != null)
                {
                    // Clearing the owner reference and unsubscribing item events stops the
                    // replaced collection from reporting item changes to this view after it has
                    // been swapped out.
                    oldModels.OwnerReference.Target = null;
                    oldModels.UnsubscribeItemEvents();
                }
                if (newModels != null)
                {
                    // The collection is given the view as owner and subscribes to its item events
                    // before the loop runs. Its existing models then have their owner view set one
                    // by one, so every item already present when the collection is assigned points
                    // back to this view.
                    newModels.OwnerReference.Target = view;
                    newModels.SubscribeItemEvents();
                    foreach (VolumeModel model in newModels)
                    {
                        model.SetOwnerView(view);
                    }
                }
                // The notification runs whether the new value is a collection or null, so removing
                // all volume models also marks the graph as modified.
                view.NotifyGraphIsModified(0u, null);
            }
        }

        /// <summary>
        /// Freezable cloning calls CreateInstanceCore to get a blank instance of the exact derived
        /// type. Returning View3D makes Clone of a view produce a View3D, which ClonePrivates then
        /// fills in.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new View3D();
        }

        /// <summary>
        /// Runs the base class copy first, then copies this class's private fields from the source
        /// view into the new instance. The source is cast with 'as', so it is expected to be a
        /// View3D.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            View3D view = sourceFreezable as View3D;
            // The anti-aliasing setting, mtyqi and the mouse-move counter are copied by
            // assignment, so they keep the source's current values.
            this.m_antiAliasing = view.m_antiAliasing;
            this.mtyqi = view.mtyqi;
            this.m_iCountOfOnMouseMoveCoordOnSameLocation = view.m_iCountOfOnMouseMoveCoordOnSameLocation;
            // The legend box and zoom and pan options are cloned rather than shared, so changing
            // them on the copy does not affect the source view. If the source field is null, the
            // new instance keeps whatever its constructor left in the field.
            if (view.m_legendBox3D != null)
            {
                this.m_legendBox3D = (LegendBox3D)view.m_legendBox3D.Clone();
            }
            if (view.m_zoomPanOptions != null)
            {
                this.m_zoomPanOptions = (ZoomPanOptions3D)view.m_zoomPanOptions.Clone();
            }
        }

        /// <summary>
        /// The getter casts the stored value directly. Per the registration comment above, the
        /// default is a DataCursor3D instance rather than null.
        /// </summary>
        [Description("DataCursor. This is a dependency property.")]
        public DataCursor3D DataCursor
        {
            get
            {
                return (DataCursor3D)base.GetValue(View3D.DataCursorProperty);
            }
            set
            {
                base.SetValue(View3D.DataCursorProperty, value);
            }
        }

        /// <summary>
        /// Keeps the view's m_dataCursor field in step with the property and forwards the change to
        /// the view's instance handler. Assigning null also stores null and still calls the
        /// handler.
        /// </summary>
        internal static void OnDataCursor3DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            View3D view3D = (View3D)d;
            // If the old and new values are the same object, the field is not rewritten and the
            // instance handler is not called.
            if (e.NewValue != e.OldValue)
            {
                view3D.m_dataCursor = (DataCursor3D)e.NewValue;
                // This call has four arguments, so it resolves to the instance overload rather
                // than back to this two-parameter static method. The view is passed both as sender
                // and as target, together with the given flag value.
                view3D.OnDataCursor3DChanged(view3D, view3D, 1024u, null);
            }
        }
    }
}
