using ElvaRo.WPF.BindableCharting.TypeConverters;
using System;
using System.ComponentModel;
using System.Windows;

using Control = System.Windows.Controls.Control;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Series3D;
using ElvaRo.WPF.BindableCharting.DataCursor;


namespace ElvaRo.WPF.BindableCharting.Views.View3D
{


	/// <summary>
	/// Definition for 3D view that includes walls, lights, axes and all different series.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("3D view class.")]
	public partial class View3D : View3DBase
    {

        #region Delegate definitions

        /// <summary>
        ///  Delegate for CameraViewChanged event.
        /// </summary>
        [Description("Delegate for CameraViewChanged event.")]
		public delegate void CameraViewChangedHandler (Camera3D newCameraViewPoint, View3D view, LightningChart chart);

        /// <summary>
        /// Delegate for DimensionsChanged event.
        /// </summary>
        [Description("Delegate for DimensionsChanged event")]
        public delegate void DimensionsChangedHandler(double newWidth, double newHeight, double newDepth, View3D view, LightningChart chart);

        #endregion



        #region Dependency properties

        /// <summary>
        /// Collection of Lights included in this 3DView. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty LightsProperty =
		  DependencyProperty.Register("Lights", typeof(Light3DCollection),
		  typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(LightsChanged)));
		/// <summary>
		/// Dependency property of primary X axisu. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty XAxisPrimary3DProperty =
		   DependencyProperty.Register("XAxisPrimary3D", typeof(AxisX3D),
		   typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(XAxisPrimary3DChanged)));
        /// <summary>
        /// Dependency property of secondary X axisu. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty XAxisSecondary3DProperty =
		   DependencyProperty.Register("XAxisSecondary3D", typeof(AxisX3D),
		   typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(XAxisSecondary3DChanged)));
        /// <summary>
        /// Dependency property of primary Y axisu. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty YAxisPrimary3DProperty =
		   DependencyProperty.Register("YAxisPrimary3D", typeof(AxisY3D),
		   typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(YAxisPrimary3DChanged)));
        /// <summary>
        /// Dependency property of secondary Y axisu. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty YAxisSecondary3DProperty =
		   DependencyProperty.Register("YAxisSecondary3D", typeof(AxisY3D),
		   typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(YAxisSecondary3DChanged)));
        /// <summary>
        /// Dependency property of primary Z axisu. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty ZAxisPrimary3DProperty =
		   DependencyProperty.Register("ZAxisPrimary3D", typeof(AxisZ3D),
		   typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(ZAxisPrimary3DChanged)));
        /// <summary>
        /// Dependency property of secondary Z axisu. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty ZAxisSecondary3DProperty =
		   DependencyProperty.Register("ZAxisSecondary3D", typeof(AxisZ3D),
		   typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(ZAxisSecondary3DChanged)));
        /// <summary>
        /// Walls on the left. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty WallOnLeftProperty =
		   DependencyProperty.Register("WallOnLeft", typeof(WallYZ),
		   typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(WallOnLeftChanged)));
        /// <summary>
        /// Dependency property of right wall. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty WallOnRightProperty =
		   DependencyProperty.Register("WallOnRight", typeof(WallYZ),
		   typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(WallOnRightChanged)));
        /// <summary>
        /// Dependency property of back wall. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty WallOnBackProperty =
		   DependencyProperty.Register("WallOnBack", typeof(WallXY),
		   typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(WallOnBackChanged)));
        /// <summary>
        /// Front wall. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty WallOnFrontProperty =
		   DependencyProperty.Register("WallOnFront", typeof(WallXY),
		   typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(WallOnFrontChanged)));
        /// <summary>
        /// Top wall (ceiling). This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty WallOnTopProperty =
		   DependencyProperty.Register("WallOnTop", typeof(WallXZ),
		   typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(WallOnTopChanged)));
        /// <summary>
        /// Bottom wall (floor). This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty WallOnBottomProperty =
		   DependencyProperty.Register("WallOnBottom", typeof(WallXZ),
		   typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(WallOnBottomChanged)));
        /// <summary>
        /// Clip contents inside space limited by axis. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty ClipContentsProperty =
		   DependencyProperty.Register("ClipContents", typeof(bool),
		   typeof(View3D), new PropertyMetadata(false, new PropertyChangedCallback(ClipContentsChanged)));
		/// <summary>
		/// Collection of SurfaceMeshSeries3D. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty SurfaceMeshSeries3DProperty =
		   DependencyProperty.Register("SurfaceMeshSeries3D", typeof(SurfaceMeshSeries3DCollection),
		   typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(SurfaceMeshSeries3DChanged)));
		/// <summary>
		/// Collection of SurfaceGridSeries3D3D. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty SurfaceGridSeries3DProperty =
		   DependencyProperty.Register("SurfaceGridSeries3D", typeof(SurfaceGridSeries3DCollection),
		   typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(SurfaceGridSeries3DChanged)));
		/// <summary>
		/// Collection of WaterfallSeries3D. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty WaterfallSeries3DProperty =
		   DependencyProperty.Register("WaterfallSeries3D", typeof(WaterfallSeries3DCollection),
		   typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(WaterfallSeries3DChanged)));
		/// <summary>
		/// Collection of PointLineSeries3DCollection. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty PointLineSeries3DProperty =
		   DependencyProperty.Register("PointLineSeries3D", typeof(PointLineSeries3DCollection),
		   typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(PointLineSeries3DChanged)));
		/// <summary>
		/// Collection of BarSeries3D. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty BarSeries3DProperty =
		   DependencyProperty.Register("BarSeries3D", typeof(BarSeries3DCollection),
		   typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(BarSeries3DChanged)));
		/// <summary>
		/// Collection of MeshModel's. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty MeshModelsProperty =
		   DependencyProperty.Register("MeshModels", typeof(MeshModelCollection),
		   typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(MeshModelsChanged)));
		/// <summary>
		/// Collection of Rectangle3D's. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty RectanglesProperty =
		   DependencyProperty.Register("Rectangles", typeof(Rectangle3DCollection),
		   typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(RectanglesChanged)));
		/// <summary>
		/// Collection of Annotation3D's. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty AnnotationsProperty =
		   DependencyProperty.Register("Annotations", typeof(Annotation3DCollection),
		   typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(AnnotationsChanged)));
		/// <summary>
		/// Collection of Polygon3D's. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty PolygonsProperty =
		   DependencyProperty.Register("Polygons", typeof(Polygon3DCollection),
		   typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(PolygonsChanged)));
		/// <summary>
		/// Collection of VolumeModel. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty VolumeModelsProperty =
		   DependencyProperty.Register("VolumeModels", typeof(VolumeModelCollection),
		   typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(VolumeModelsChanged)));
		/// <summary>
		/// Dependency property of BarViewOptions. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty BarViewOptionsProperty =
		   DependencyProperty.Register("BarViewOptions", typeof(BarViewOptions3D),
		   typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(BarViewOptionsChanged)));
		/// <summary>
		/// Dependency property of OrientationArrowsProperty in 3D-view. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty OrientationArrowsProperty =
		   DependencyProperty.Register("OrientationArrows", typeof(OrientationArrowsOptions3D),
		   typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(OrientationArrowsChanged)));
		/// <summary>
		/// Dependency property of LegendBox in 3D-view. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty LegendBoxProperty =
		   DependencyProperty.Register("LegendBox", typeof(LegendBox3D),
		   typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(LegendBoxChanged)));
		/// <summary>
		/// Dependency property of ZoomPanOptions in 3D-view. This is a dependency property.
		/// </summary>
		public static readonly DependencyProperty ZoomPanOptionsProperty =
		   DependencyProperty.Register("ZoomPanOptions", typeof(ZoomPanOptions3D),
		   typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(ZoomPanOptionsChanged)));
        /// <summary>
        /// Dependency property of FrameBox (including AxisBounds)
        /// </summary>
        public static readonly DependencyProperty FrameBoxProperty =
		   DependencyProperty.Register("FrameBox", typeof(FrameBox),
		   typeof(View3D), new PropertyMetadata(null, new PropertyChangedCallback(FrameBoxChanged)));

        /// <summary>
        /// Dependency property of DataCursor in 3D-view. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty DataCursorProperty = ChartNode.RegisterDependencyProperty<DataCursor3D, View3D>("DataCursor", new DataCursor3D(), new PropertyChangedCallback(DataCursorChanged), null, null);
        #endregion


        #region Property Callback Methods

        /// <summary>
        /// Applies new bar view options and throws away the cached draw data of every series,
        /// because bar layout changes the geometry of all series.
        /// </summary>
        private static void BarViewOptionsChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			View3D view3D = (View3D) d;
			BarViewOptions3D newBarViewOptions3D = (BarViewOptions3D)e.NewValue;
			// Assigning the instance that is already stored does nothing, so no draw data is freed
			// and no redraw happens.
			if (view3D.m_barViewOptions == newBarViewOptions3D)
				return;

			view3D.SetBarViewOptions(newBarViewOptions3D);

			// Cached geometry is freed before the invalidate call, so the redraw rebuilds all
			// series from their data instead of reusing stale meshes.
			view3D.FreeAllSeriesDrawData(false);
			// AllData asks for a full rebuild of the series data, not just a repaint.
			view3D.InvalidateChart(RefreshEventType.DrawDataRebuilding);
		}

		/// <summary>
		/// Same order as for bar view options: store the options, free all series draw data, then
		/// invalidate with AllData so every series is rebuilt.
		/// </summary>
		private static void OrientationArrowsChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			View3D view3D = (View3D) d;
			OrientationArrowsOptions3D newOrientationArrowsOptions3D = (OrientationArrowsOptions3D)e.NewValue;
			// Assigning the instance that is already stored is ignored.
			if (view3D.m_orientationArrowsOptions == newOrientationArrowsOptions3D)
				return;

			view3D.SetOrientationArrowsOptions(newOrientationArrowsOptions3D);

			view3D.FreeAllSeriesDrawData(false);
			view3D.InvalidateChart(RefreshEventType.DrawDataRebuilding);            
		}

        /// <summary>
        /// Every 3D view starts with its own data cursor; DataCursorChanged stores it in m_dataCursor.
        /// </summary>
        internal override void CreateDataCursor()
        {
            SetCurrentValue(DataCursorProperty, new DataCursor3D(this));
        }

        internal override ElvaRo.WPF.BindableCharting.DataCursor.DataCursor GetDataCursor()
        {
            return m_dataCursor;
        }

        /// <summary>
        /// Stores the new cursor in m_dataCursor and reports the change to the chart under the
        /// DataCursor category.
        /// </summary>
        internal static void DataCursorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (View3D)d;
            // Reference comparison, so only assigning a different cursor instance is reported.
            if (e.NewValue != e.OldValue)
            {
                view.m_dataCursor = (DataCursor3D)e.NewValue;
                // The view passes itself as both sender and target, and the DataCursor category
                // lets listeners tell this change apart from other property changes.
                view.ChildPropertyChanged(view, view, PropertyCategory.DataCursor);
            }
        }

        /// <summary>
        /// Stores the legend box and redraws. Unlike the bar and arrow options, series draw data is
        /// kept.
        /// </summary>
        private static void LegendBoxChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			View3D view3D = (View3D) d;
			LegendBox3D newLegendBox3D = (LegendBox3D)e.NewValue;
			// The early return only applies to a non-null instance that is already stored. Setting
			// null always reaches SetLegendBox and a redraw, even when the stored value is already
			// null.
			if (view3D.m_legendBox3D == newLegendBox3D && newLegendBox3D != null)
				return;
			view3D.SetLegendBox(newLegendBox3D);
			view3D.InvalidateChart();
		}

		/// <summary>
		/// Stores the zoom, pan and rotation options and redraws. The same null rule as for the
		/// legend box applies: null is always passed on.
		/// </summary>
		internal static void ZoomPanOptionsChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			View3D view3D = (View3D)d;
			ZoomPanOptions3D newZoomPanOptions3D = (ZoomPanOptions3D)e.NewValue;
			// A repeated non-null instance is ignored. A null value is passed to SetZoomPanOptions
			// every time.
			if (view3D.m_zoomPanOptions == newZoomPanOptions3D && newZoomPanOptions3D != null)
				return;
			view3D.SetZoomPanOptions(newZoomPanOptions3D);
			view3D.InvalidateChart();
		}

		/// <summary>
		/// Replaces the volume model collection and moves the ownership link from the old
		/// collection to the new one, so that only the attached collection reports changes to this
		/// view.
		/// </summary>
		private static void VolumeModelsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			View3D view3D = d as View3D;
			VolumeModelCollection newVolumeModels = e.NewValue as VolumeModelCollection;
			VolumeModelCollection oldVolumeModels = e.OldValue as VolumeModelCollection;

			// Reference comparison: setting the same collection again does no work. Setting a
			// different instance with equal contents is still treated as a change.
			if (oldVolumeModels != newVolumeModels)
			{
				// The field mirrors the dependency property value, so code that reads
				// m_listVolumeModels sees the same collection as the VolumeModels getter.
				view3D.m_listVolumeModels = newVolumeModels as VolumeModelCollection;

                // The old collection is detached before the new one is attached. Its owner
                // reference is cleared and its change subscription dropped, so later edits to it
                // no longer reach this view.
                if(oldVolumeModels != null)
                {
                    //Clean up relation
                    oldVolumeModels.m_ownerWeakReference.Target = null;
                    oldVolumeModels.UnsubscribeFromCollectionChanged();
                }
                if(newVolumeModels != null)
                {
                    // The owner is held through a weak reference, so the collection does not keep
                    // this view alive on its own.
                    newVolumeModels.m_ownerWeakReference.Target = view3D; //Save the weak reference to parent-node
                    // After this call, items added to or removed from the collection are reported
                    // to the view through the collection's change subscription.
                    newVolumeModels.SubscribeToCollectionChanged();
                    // Items already in the collection when it is assigned are not seen by the
                    // change subscription, so their owners are set here one by one. An empty
                    // collection skips this loop.
                    foreach (VolumeModel item in newVolumeModels)
                    {
                        item.SetSubNodeOwners(view3D);
                    }                    
                }
				
				// This also runs when the new value is null, so removing all volume models still
				// redraws the chart.
				view3D.InvalidateChart();
			}

		}

		#endregion




		#region Props

		#region Axes3D



		/// <summary>
		/// Gets or sets primary X axis for 3D view. This is a dependency property.
		/// </summary>
		[Category("Axes 3D")]
		[Description("Gets or sets primary X axis for 3D view. This is a dependency property.")]
		public virtual AxisX3D XAxisPrimary3D
		{
			get { return (AxisX3D) GetValue(View3D.XAxisPrimary3DProperty); }
			set { SetValue(View3D.XAxisPrimary3DProperty, value); }
		}

		/// <summary>
		/// Gets or sets secondary X axis for 3D view. This is a dependency property.
		/// </summary>
		[Category("Axes 3D")]
		[Description("Gets or sets secondary X axis for 3D view. This is a dependency property.")]
		public virtual AxisX3D XAxisSecondary3D
		{
			get { return (AxisX3D) GetValue(View3D.XAxisSecondary3DProperty); }
			set { SetValue(View3D.XAxisSecondary3DProperty, value); }
		}

		/// <summary>
		/// Gets or sets primary Y axis for 3D view. This is a dependency property.
		/// </summary>
		[Category("Axes 3D")]
		[Description("Gets or sets primary Y axis for 3D view. This is a dependency property.")]
		public virtual AxisY3D YAxisPrimary3D
		{
			get { return (AxisY3D) GetValue(View3D.YAxisPrimary3DProperty); }
			set { SetValue(View3D.YAxisPrimary3DProperty, value); }
		}

		/// <summary>
		/// Gets or sets secondary Y axis for 3D view. This is a dependency property.
		/// </summary>
		[Category("Axes 3D")]
		[Description("Gets or sets secondary Y axis for 3D view. This is a dependency property.")]
		public virtual AxisY3D YAxisSecondary3D
		{
			get { return (AxisY3D) GetValue(View3D.YAxisSecondary3DProperty); }
			set { SetValue(View3D.YAxisSecondary3DProperty, value); }
		}

		/// <summary>
		/// Gets or sets primary Z axis for 3D view. This is a dependency property.
		/// </summary>
		[Category("Axes 3D")]
		[Description("Gets or sets primary Z axis for 3D view. This is a dependency property.")]
		public virtual AxisZ3D ZAxisPrimary3D
		{
			get { return (AxisZ3D) GetValue(View3D.ZAxisPrimary3DProperty); }
			set { SetValue(View3D.ZAxisPrimary3DProperty, value); }
		}

		/// <summary>
		/// Gets or sets secondary Z axis for 3D view. This is a dependency property.
		/// </summary>
		[Category("Axes 3D")]
		[Description("Gets or sets secondary Z axis for 3D view. This is a dependency property.")]
		public virtual AxisZ3D ZAxisSecondary3D
		{
			get { return (AxisZ3D) GetValue(View3D.ZAxisSecondary3DProperty); }
			set { SetValue(View3D.ZAxisSecondary3DProperty, value); }
		}

		#endregion

		#region Walls 

		/// <summary>
		/// Gets or sets left wall. This is a dependency property.
		/// </summary>
		[Category("Walls")]
		[Description("Gets or sets left wall. This is a dependency property.")]
		public WallYZ WallOnLeft
		{
			get { return (WallYZ) GetValue(View3D.WallOnLeftProperty); }
			set { SetValue(View3D.WallOnLeftProperty, value); }
		}

		/// <summary>
		/// Gets or sets right wall. This is a dependency property.
		/// </summary>
		[Category("Walls")]
		[Description("Gets or sets right wall. This is a dependency property.")]
		public WallYZ WallOnRight
		{
			get { return (WallYZ) GetValue(View3D.WallOnRightProperty); }
			set { SetValue(View3D.WallOnRightProperty, value); }
		}

		/// <summary>
		/// Gets or sets back wall. This is a dependency property.
		/// </summary>
		[Category("Walls")]
		[Description("Gets or sets back wall. This is a dependency property.")]
		public WallXY WallOnBack
		{
			get { return (WallXY) GetValue(View3D.WallOnBackProperty); }
			set { SetValue(View3D.WallOnBackProperty, value); }
		}


        /// <summary>
        /// Framebox that shows the graph area, in extension to walls.
        /// </summary>
        [Description("Framebox that shows the graph area, in extension to walls.")]
        public FrameBox FrameBox
        {
            // The getter returns the m_frameBox field instead of calling GetValue, while the
            // setter goes through the dependency property. The two agree only once FrameBoxChanged
            // has stored the new value.
            get { return m_frameBox; }
            set { SetValue(FrameBoxProperty, value); }
        }

		/// <summary>
		/// Gets or sets front wall. This is a dependency property.
		/// </summary>
		[Category("Walls")]
		[Description("Gets or sets front wall. This is a dependency property.")]
		public WallXY WallOnFront
		{
			get { return (WallXY) GetValue(View3D.WallOnFrontProperty); }
			set { SetValue(View3D.WallOnFrontProperty, value); }
		}

		/// <summary>
		/// Gets or sets top wall (ceiling). This is a dependency property.
		/// </summary>
		[Category("Walls")]
		[Description("Gets or sets top wall (ceiling). This is a dependency property.")]
		public WallXZ WallOnTop
		{
			get { return (WallXZ) GetValue(View3D.WallOnTopProperty); }
			set { SetValue(View3D.WallOnTopProperty, value); }
		}

		/// <summary>
		/// Gets or sets bottom wall (floor). This is a dependency property.
		/// </summary>
		[Category("Walls")]
		[Description("Gets or sets bottom wall (floor). This is a dependency property.")]
		public WallXZ WallOnBottom
		{
			get { return (WallXZ) GetValue(View3D.WallOnBottomProperty); }
			set { SetValue(View3D.WallOnBottomProperty, value); }
		}

		/// <summary>
		/// Gets or sets if clip series and Meshmodel inside space limited axis ranges. 
		/// This is a dependency property.
		/// </summary>
		[Description("Gets or sets if clip series and Meshmodel inside space limited axis ranges. This is a dependency property.")]
		public bool ClipContents
		{
			get { return (bool) GetValue(View3D.ClipContentsProperty); }
			set { SetValue(View3D.ClipContentsProperty, value); }
		}
		
        #endregion
		
        #region Chart Series 3D

		/// <summary>
		/// Gets or sets SurfaceMeshSeries list. This is a dependency property.
		/// </summary>
		[Category("ChartSeries3D")]
		[Description("Gets or sets SurfaceMeshSeries list. This is a dependency property.")]
		public SurfaceMeshSeries3DCollection SurfaceMeshSeries3D
		{
			// Uses an as cast, so a stored value of another type reads back as null instead of
			// throwing.
			get { return GetValue(View3D.SurfaceMeshSeries3DProperty) as SurfaceMeshSeries3DCollection; }
			set { SetValue(View3D.SurfaceMeshSeries3DProperty, value); }
		}

		/// <summary>
		/// Gets or sets SurfaceGridSeries list. This is a dependency property.
		/// </summary>
		[Category("ChartSeries3D")]
		[Description("Gets or sets SurfaceGridSeries list. This is a dependency property.")]
		public SurfaceGridSeries3DCollection SurfaceGridSeries3D
		{
			get { return GetValue(View3D.SurfaceGridSeries3DProperty) as SurfaceGridSeries3DCollection; }
			set { SetValue(View3D.SurfaceGridSeries3DProperty, value); }
		}

		/// <summary>
		/// Gets or sets WaterfallSeries list. This is a dependency property.
		/// </summary>
		[Category("ChartSeries3D")]
		[Description("Gets or sets WaterfallSeries list. This is a dependency property.")]
		public WaterfallSeries3DCollection WaterfallSeries3D
		{
			get { return GetValue(View3D.WaterfallSeries3DProperty) as WaterfallSeries3DCollection; }
			set { SetValue(View3D.WaterfallSeries3DProperty, value); }
		}

		/// <summary>
		/// Gets or sets PointLineSeries list. This is a dependency property.
		/// </summary>
		[Category("ChartSeries3D")]
		[Description("Gets or sets PointLineSeries list. This is a dependency property.")]
		public PointLineSeries3DCollection PointLineSeries3D
		{
			// Uses a direct cast, unlike the other series getters, so a stored value of another
			// type throws InvalidCastException instead of returning null.
			get { return (PointLineSeries3DCollection) GetValue(View3D.PointLineSeries3DProperty); }
			set { SetValue(View3D.PointLineSeries3DProperty, value); }
		}

		/// <summary>
		/// Gets or sets BarSeries list. This is a dependency property.
		/// </summary>
		[Category("ChartSeries3D")]
		[Description("Gets or sets BarSeries list. This is a dependency property.")]
		public BarSeries3DCollection BarSeries3D
		{
			get { return GetValue(View3D.BarSeries3DProperty) as BarSeries3DCollection; }
			set { SetValue(View3D.BarSeries3DProperty, value); }
		}

		/// <summary>
		/// Gets or sets MeshModel list. This is a dependency property.
		/// </summary>
		[Category("ChartSeries3D")]
		[Description("Gets or sets MeshModel list. This is a dependency property.")]
		public MeshModelCollection MeshModels
		{
			get { return GetValue(View3D.MeshModelsProperty) as MeshModelCollection; }
			set { SetValue(View3D.MeshModelsProperty, value); }
		}
		/// <summary>
		/// Gets or sets Rectangle3D list. This is a dependency property.
		/// </summary>
		[Category("ChartSeries3D")]
		[Description("Gets or sets Rectangle3D list. This is a dependency property.")]
		public Rectangle3DCollection Rectangles
		{
			get { return GetValue(View3D.RectanglesProperty) as Rectangle3DCollection; }
			set { SetValue(View3D.RectanglesProperty, value); }
		}
		/// <summary>
		/// Gets or sets list of annotations. This is a dependency property.
		/// </summary>
		[Description("Gets or sets list of annotations. This is a dependency property.")]
		public Annotation3DCollection Annotations
		{
			get { return GetValue(View3D.AnnotationsProperty) as Annotation3DCollection; }
			set { SetValue(View3D.AnnotationsProperty, value); }
		}
		/// <summary>
		/// Gets or sets list of polygons. This is a dependency property.
		/// </summary>
		[Description("Gets or sets list of polygons. This is a dependency property.")]
		public Polygon3DCollection Polygons
		{
			get { return GetValue(View3D.PolygonsProperty) as Polygon3DCollection; }
			set { SetValue(View3D.PolygonsProperty, value); }
		}
		/// <summary>
		/// Gets or sets VolumeModel list. This is a dependency property.
		/// </summary>
		[Category("ChartSeries3D")]
		[Description("Gets or sets VolumeModel list. This is a dependency property.")]
		public VolumeModelCollection VolumeModels
		{
			get { return GetValue(View3D.VolumeModelsProperty) as VolumeModelCollection; }
			set { SetValue(View3D.VolumeModelsProperty, value); }
		}

		#endregion
		
        #region BarViewOptions3D

		/// <summary>
		/// Gets or sets bar view options. This is a dependency property.
		/// </summary>
		[Category("ChartSeries3D")]
		[Description("Gets or sets bar view options. This is a dependency property.")]
		public BarViewOptions3D BarViewOptions
		{
			get { return (BarViewOptions3D)GetValue(BarViewOptionsProperty); }
			set { SetValue(BarViewOptionsProperty, value); }
		}
		#endregion

		#region OrientationArrowsOptions3D

		/// <summary>
		/// Gets or sets orientation arrows options. This is a dependency property.
		/// </summary>
		[Description("Gets or sets orientation arrows options. This is a dependency property.")]
		public OrientationArrowsOptions3D OrientationArrows
		{
			get { return (OrientationArrowsOptions3D)GetValue(OrientationArrowsProperty); }
			set { SetValue(OrientationArrowsProperty, value); }
		}
		#endregion
		
        #region LegendBox3D

		/// <summary>
		/// Gets or sets legend box for 3D view. This is a dependency property.
		/// </summary>
		[Category("LegendBox3D")]
		[Description("Gets or sets legend box for 3D view. This is a dependency property.")]
		public LegendBox3D LegendBox
		{
			get { return (LegendBox3D)GetValue(View3D.LegendBoxProperty); }
			set { SetValue(View3D.LegendBoxProperty, value); }
		}
		#endregion
		
        #region Lights
		/// <summary>
		/// Gets or sets the list of lights. This is a dependency property.
		/// </summary>
		[Description("Gets or sets the list of lights. This is a dependency property.")]
		public Light3DCollection Lights
		{
			get { return GetValue(View3D.LightsProperty) as Light3DCollection; }
			set { SetValue(View3D.LightsProperty, value); }
		}
		#endregion
		
        #region ZoomPanOptions3D

		/// <summary>
		/// Gets or sets zoom, pan and rotation options. This is a dependency property.
		/// </summary>
		[Description("Gets or sets zoom, pan and rotation options. This is a dependency property.")]
		public ZoomPanOptions3D ZoomPanOptions
		{
			get { return (ZoomPanOptions3D)GetValue(View3D.ZoomPanOptionsProperty); }
			set { SetValue(View3D.ZoomPanOptionsProperty, value); }
		}
		#endregion
		#endregion


		#region Public Methods

        
		/// <summary>
		/// Make copy of View3D
		/// </summary>		
		protected override System.Windows.Freezable CreateInstanceCore()
		{
			// Freezable cloning calls this to create the empty target. Field state is then copied
			// in ClonePrivates, and dependency property values are copied by the Freezable
			// mechanism.
			return new View3D();
		}
        
        
        /// <summary>
        /// Copies state that is not held in dependency properties into a clone. The base class part
        /// is copied first so that its fields are set before this class's own fields are copied.
        /// </summary>
        protected override void ClonePrivates(Freezable sourceFreezable)
        {
            base.ClonePrivates(sourceFreezable);
            // The source is expected to be a View3D. The cast with as gives null for any other
            // type, and the field reads below would then throw.
            View3D source = sourceFreezable as View3D;
            // Interaction state such as camera rotation, annotation count and repeated mouse-move
            // counts is copied as is, so the clone starts in the same interaction state as the
            // source.
            m_bRotatingCamera = source.m_bRotatingCamera;
            m_iAnnotationCount = source.m_iAnnotationCount;
            m_iCountOfOnMouseMoveCoordOnSameLocation = source.m_iCountOfOnMouseMoveCoordOnSameLocation;
           
            // The legend box gets its own copy, so later changes to the clone's legend do not
            // affect the source. If the source has no legend box, the clone's field is left
            // unchanged.
            if(source.m_legendBox3D != null)
            {
                m_legendBox3D = (LegendBox3D)source.m_legendBox3D.Clone();
            }
            // Zoom and pan options are deep-copied for the same reason. A null source value leaves
            // the clone's field as it was.
            if(source.m_zoomPanOptions != null)
            {
                m_zoomPanOptions = (ZoomPanOptions3D)source.m_zoomPanOptions.Clone();
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets DataCursor. This is a dependency property.
        /// </summary>
        [Description("DataCursor. This is a dependency property.")]
        public DataCursor3D DataCursor
        {
            // Read through GetValue, so until a value is assigned this returns the cursor instance
            // given as the registration default.
            get { return (DataCursor3D)GetValue(View3D.DataCursorProperty); }
            set { SetValue(View3D.DataCursorProperty, value); }
        }

        #region Private fields

        /// <summary>
        /// These fields hold the values last stored by the property changed callbacks. The
        /// callbacks compare new values against them to skip repeated assignments.
        /// </summary>
        internal BarViewOptions3D m_barViewOptions;
        internal OrientationArrowsOptions3D m_orientationArrowsOptions;
        internal LegendBox3D m_legendBox3D;
        internal ZoomPanOptions3D m_zoomPanOptions;
		/// <summary>
		/// This field is excluded from serialization, so a deserialized view starts with an
		/// annotation count of zero.
		/// </summary>
		[NonSerialized]
		private int m_iAnnotationCount;

        /// <summary>
        /// Set only by DataCursorChanged. It stays null until a cursor value different from the
        /// previous one has been assigned.
        /// </summary>
        internal DataCursor3D m_dataCursor;
        /// <summary>
        /// Kept in step with the VolumeModels property by VolumeModelsChanged, which also owns the
        /// attach and detach of the collection's owner link.
        /// </summary>
        internal VolumeModelCollection m_listVolumeModels;

        #endregion
    }
}
