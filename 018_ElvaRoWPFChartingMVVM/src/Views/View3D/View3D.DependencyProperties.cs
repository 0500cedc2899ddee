using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.Axes;

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Media3D;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
	/// <summary>
	/// 3D view class.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(GeneralTypeConverter))]
	[Description("3D view class.")]
	public partial class View3D : View3DBase
	{
		internal DrawData m_ddZoomBox;
		internal DrawData m_ddZoomBoxEdge;
		internal ZoomBoxStyle m_eZoomBoxStyle;
	    float m_fDistanceMovePoint;
	    internal int m_iAnnotationCount;
	    int m_iBarSeriesCount = 0;
	    int m_iMeshModelCount = 0;
	    int m_iVolumeModelCount = 0;
	    int m_iRectanglesCount = 0;
	    int m_iPointLineSeriesCount = 0;
	    int m_iSurfaceGridSeriesCount = 0;
	    int m_iSurfaceMeshSeriesCount = 0;
	    int m_iWaterfallSeriesCount = 0;
	    System.Collections.Generic.List<UserInteractiveObjectHitInfo3D> m_listNearestMousedObjects;
	    internal System.Collections.Generic.List<WallBase> m_listWallsSorted = new System.Collections.Generic.List<WallBase>();
	    internal System.Collections.Generic.List<WallBase> m_listWalls = new System.Collections.Generic.List<WallBase>();
	    PointDouble3D m_movePointLast = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
	    PointDouble3D m_movePointStart;
	    SharpDX.Plane m_planeOnMovePointLast;
	    SharpDX.Vector3 m_pointIntersectStartW;
	    SharpDX.Ray m_rayOnMovePoint;
	    SharpDX.Vector3 m_v3BackBottomRight;
	    SharpDX.Vector3 m_v3FrontTopLeft;
	    internal PointDouble3D m_valueZoomEnd;
	    internal PointDouble3D m_valueZoomStart;
		/// <summary>
		/// Lights property definition
		/// </summary>
		public static readonly DependencyProperty LightsProperty = DependencyProperty.Register(
			"Lights", typeof(Light3DCollection), typeof(View3D),
			new PropertyMetadata(null, new PropertyChangedCallback(OnLightsChanged)));

		/// <summary>
		/// XAxisPrimary3D property definition
		/// </summary>
		public static readonly DependencyProperty XAxisPrimary3DProperty = DependencyProperty.Register(
			"XAxisPrimary3D", typeof(AxisX3D), typeof(View3D),
			new PropertyMetadata(null, new PropertyChangedCallback(OnXAxisPrimaryChanged)));

		/// <summary>
		/// XAxisSecondary3D property definition
		/// </summary>
		public static readonly DependencyProperty XAxisSecondary3DProperty = DependencyProperty.Register(
			"XAxisSecondary3D", typeof(AxisX3D), typeof(View3D),
			new PropertyMetadata(null, new PropertyChangedCallback(OnXAxisSecondary3DChanged)));

		/// <summary>
		/// YAxisPrimary3D property definition
		/// </summary>
		public static readonly DependencyProperty YAxisPrimary3DProperty = DependencyProperty.Register(
			"YAxisPrimary3D", typeof(AxisY3D), typeof(View3D),
			new PropertyMetadata(null, new PropertyChangedCallback(OnYAxisPrimary3DChanged)));

		/// <summary>
		/// YAxisSecondary3D property definition
		/// </summary>
		public static readonly DependencyProperty YAxisSecondary3DProperty = DependencyProperty.Register(
			"YAxisSecondary3D", typeof(AxisY3D), typeof(View3D),
			new PropertyMetadata(null, new PropertyChangedCallback(OnYAxisSecondary3DChanged)));

		/// <summary>
		/// ZAxisPrimary3D property definition
		/// </summary>
		public static readonly DependencyProperty ZAxisPrimary3DProperty = DependencyProperty.Register(
			"ZAxisPrimary3D", typeof(AxisZ3D), typeof(View3D),
			new PropertyMetadata(null, new PropertyChangedCallback(OnZAxisPrimary3DChanged)));

		/// <summary>
		/// ZAxisSecondary3D property definition
		/// </summary>
		public static readonly DependencyProperty ZAxisSecondary3DProperty = DependencyProperty.Register(
			"ZAxisSecondary3D", typeof(AxisZ3D), typeof(View3D),
			new PropertyMetadata(null, new PropertyChangedCallback(OnZAxisSecondary3DChanged)));

		/// <summary>
		/// WallOnLeft property definition
		/// </summary>
		public static readonly DependencyProperty WallOnLeftProperty = DependencyProperty.Register(
			"WallOnLeft", typeof(WallYZ), typeof(View3D),
			new PropertyMetadata(null, new PropertyChangedCallback(OnWallOnLeftChanged)));

		/// <summary>
		/// WallOnRight property definition
		/// </summary>
		public static readonly DependencyProperty WallOnRightProperty = DependencyProperty.Register(
			"WallOnRight", typeof(WallYZ), typeof(View3D),
			new PropertyMetadata(null, new PropertyChangedCallback(OnWallOnRightChanged)));

		/// <summary>
		/// WallOnBack property definition
		/// </summary>
		public static readonly DependencyProperty WallOnBackProperty = DependencyProperty.Register(
			"WallOnBack", typeof(WallXY), typeof(View3D),
			new PropertyMetadata(null, new PropertyChangedCallback(OnWallXYBackChanged)));

		/// <summary>
		/// WallOnFront property definition
		/// </summary>
		public static readonly DependencyProperty WallOnFrontProperty = DependencyProperty.Register(
			"WallOnFront", typeof(WallXY), typeof(View3D),
			new PropertyMetadata(null, new PropertyChangedCallback(OnWallXYFrontChanged)));

		/// <summary>
		/// WallOnTop property definition
		/// </summary>
		public static readonly DependencyProperty WallOnTopProperty = DependencyProperty.Register(
			"WallOnTop", typeof(WallXZ), typeof(View3D),
			new PropertyMetadata(null, new PropertyChangedCallback(OnWallXZTopChanged)));

		/// <summary>
		/// WallOnBottom property definition
		/// </summary>
		public static readonly DependencyProperty WallOnBottomProperty = DependencyProperty.Register(
			"WallOnBottom", typeof(WallXZ), typeof(View3D),
			new PropertyMetadata(null, new PropertyChangedCallback(OnWallOnBottomChanged)));

		/// <summary>
		/// ClipContents property definition
		/// </summary>
		public static readonly DependencyProperty ClipContentsProperty = DependencyProperty.Register(
			"ClipContents", typeof(bool), typeof(View3D),
			new PropertyMetadata(false, new PropertyChangedCallback(OnClipDrawingOnAxesRangeChanged)));

		/// <summary>
		/// SurfaceMeshSeries3D property definition
		/// </summary>
		public static readonly DependencyProperty SurfaceMeshSeries3DProperty = DependencyProperty.Register(
			"SurfaceMeshSeries3D", typeof(SurfaceMeshSeries3DCollection), typeof(View3D),
			new PropertyMetadata(null, new PropertyChangedCallback(s_OnSurfaceMesh3DSeriesChanged)));

		/// <summary>
		/// SurfaceGridSeries3D property definition
		/// </summary>
		public static readonly DependencyProperty SurfaceGridSeries3DProperty = DependencyProperty.Register(
			"SurfaceGridSeries3D", typeof(SurfaceGridSeries3DCollection), typeof(View3D),
			new PropertyMetadata(null, new PropertyChangedCallback(s_OnSurfaceGrid3DSeriesChanged)));

		/// <summary>
		/// WaterfallSeries3D property definition
		/// </summary>
		public static readonly DependencyProperty WaterfallSeries3DProperty = DependencyProperty.Register(
			"WaterfallSeries3D", typeof(WaterfallSeries3DCollection), typeof(View3D),
			new PropertyMetadata(null, new PropertyChangedCallback(s_OnWaterfallSeriesChanged)));

		/// <summary>
		/// PointLineSeries3D property definition
		/// </summary>
		public static readonly DependencyProperty PointLineSeries3DProperty = DependencyProperty.Register(
			"PointLineSeries3D", typeof(PointLineSeries3DCollection), typeof(View3D),
			new PropertyMetadata(null, new PropertyChangedCallback(s_OnPointLineSeriesChanged)));

		/// <summary>
		/// BarSeries3D property definition
		/// </summary>
		public static readonly DependencyProperty BarSeries3DProperty = DependencyProperty.Register(
			"BarSeries3D", typeof(BarSeries3DCollection), typeof(View3D),
			new PropertyMetadata(null, new PropertyChangedCallback(s_OnBarSeriesChanged)));

		/// <summary>
		/// MeshModels property definition
		/// </summary>
		public static readonly DependencyProperty MeshModelsProperty = DependencyProperty.Register(
			"MeshModels", typeof(MeshModelCollection), typeof(View3D),
			new PropertyMetadata(null, new PropertyChangedCallback(OnMeshModelsChanged)));

		/// <summary>
		/// Rectangles property definition
		/// </summary>
		public static readonly DependencyProperty RectanglesProperty = DependencyProperty.Register(
			"Rectangles", typeof(Rectangle3DCollection), typeof(View3D),
			new PropertyMetadata(null, new PropertyChangedCallback(s_OnRectanglesChanged)));

		/// <summary>
		/// Annotations property definition
		/// </summary>
		public static readonly DependencyProperty AnnotationsProperty = DependencyProperty.Register(
			"Annotations", typeof(Annotation3DCollection), typeof(View3D),
			new PropertyMetadata(null, new PropertyChangedCallback(OnAnnotationsChanged)));

		/// <summary>
		/// Polygons property definition
		/// </summary>
		public static readonly DependencyProperty PolygonsProperty = DependencyProperty.Register(
			"Polygons", typeof(Polygon3DCollection), typeof(View3D),
			new PropertyMetadata(null, new PropertyChangedCallback(OnPolygonsChanged)));

		/// <summary>
		/// VolumeModels property definition
		/// </summary>
		public static readonly DependencyProperty VolumeModelsProperty = DependencyProperty.Register(
			"VolumeModels", typeof(VolumeModelCollection), typeof(View3D),
			new PropertyMetadata(null, new PropertyChangedCallback(OnVolumeModelsChanged)));

		/// <summary>
		/// BarViewOptions property definition
		/// </summary>
		public static readonly DependencyProperty BarViewOptionsProperty = DependencyProperty.Register(
			"BarViewOptions", typeof(BarViewOptions3D), typeof(View3D),
			new PropertyMetadata(null, new PropertyChangedCallback(OnBarViewOptionsChanged)));

		/// <summary>
		/// OrientationArrows property definition.
		/// </summary>
		public static readonly DependencyProperty OrientationArrowsProperty = DependencyProperty.Register(
			"OrientationArrows", typeof(OrientationArrowsOptions3D), typeof(View3D),
			new PropertyMetadata(null, new PropertyChangedCallback(OnOrientationArrowsChanged)));

		/// <summary>
		/// LegendBox3D property definition
		/// </summary>
		public static readonly DependencyProperty LegendBoxProperty = DependencyProperty.Register(
			"LegendBox", typeof(LegendBox3D), typeof(View3D),
			new PropertyMetadata(null, new PropertyChangedCallback(OnLegendBoxChanged)));

		/// <summary>
		/// ZoomPanOptions property definition
		/// </summary>
		public static readonly DependencyProperty ZoomPanOptionsProperty = DependencyProperty.Register(
			"ZoomPanOptions", typeof(ZoomPanOptions3D), typeof(View3D),
			new PropertyMetadata(null, new PropertyChangedCallback(s_OnZoomPanOptionsChanged)));

		/// <summary>
		/// FrameBox property definition
		/// </summary>
		public static readonly DependencyProperty FrameBoxProperty = DependencyProperty.Register(
			"FrameBox", typeof(FrameBox), typeof(View3D),
			new PropertyMetadata(null, new PropertyChangedCallback(OnFrameBoxChanged)));

		/// <summary>
		/// Runs when VolumeModels is replaced as a whole; changes to items inside the same
		/// collection do not reach this callback.
		/// </summary>
		private static void OnVolumeModelsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// The cast assumes the property is only registered on View3D, so d is always a View3D
			// here.
			View3D view = d as View3D;
			VolumeModelCollection newList = e.NewValue as VolumeModelCollection;
			VolumeModelCollection oldList = e.OldValue as VolumeModelCollection;
			// Compared as objects so that only a change of instance counts. Setting the same
			// collection again skips the owner and event work and does not trigger a redraw.
			if (oldList != newList)
			{
				// The field is updated before the old list is released and the new one attached,
				// so any code the event hooks reach already sees the new list.
				view.m_listVolumeModels = newList;
				if (oldList != null)
				{
					// The old list stops pointing at this view before its events are removed, so
					// it cannot report its changes here after the swap.
					oldList.Owner.Target = null;
					// Without this step a collection that was swapped out would still raise events
					// into this view.
					oldList.UnHookCollectionChangedHandler();
				}
				// A null value simply leaves the view with no volume models. The redraw below
				// still runs.
				if (newList != null)
				{
					// The collection's owner is set before events are attached, so a handler that
					// fires during attachment finds its owner.
					newList.Owner.Target = view;
					newList.HookCollectionChangedHandler();
					// Each model already in the list is given its owner here. Models added later
					// are presumably handled through the events attached above. Models in the old
					// list keep whatever owner they had.
					foreach (VolumeModel model in newList)
						model.SetSubNodeOwners(view);
				}
				// One redraw covers removing the old models and adding the new ones. It runs after
				// both lists have been handled, so it renders the final state.
				view.InvalidateChart(0u, null);
			}
		}

		/// <summary>
		/// Gets or sets primary X axis for 3D view. This is a dependency property.
		/// </summary>
		[Category("Axes 3D")]
		[Description("Gets or sets primary X axis for 3D view. This is a dependency property.")]
		public virtual AxisX3D XAxisPrimary3D
		{
			// A direct cast. The getters that use "as" return null for a value of the wrong type,
			// while this one throws.
			get { return (AxisX3D)GetValue(View3D.XAxisPrimary3DProperty); }
			// Setting the value raises OnXAxisPrimary3DChanged only when the value really changes.
			set { SetValue(View3D.XAxisPrimary3DProperty, value); }
		}

		/// <summary>
		/// Gets or sets secondary X axis for 3D view. This is a dependency property.
		/// </summary>
		[Category("Axes 3D")]
		[Description("Gets or sets secondary X axis for 3D view. This is a dependency property.")]
		public virtual AxisX3D XAxisSecondary3D
		{
			get { return (AxisX3D)GetValue(View3D.XAxisSecondary3DProperty); }
			set { SetValue(View3D.XAxisSecondary3DProperty, value); }
		}

		/// <summary>
		/// Gets or sets primary Y axis for 3D view. This is a dependency property.
		/// </summary>
		[Category("Axes 3D")]
		[Description("Gets or sets primary Y axis for 3D view. This is a dependency property.")]
		public virtual AxisY3D YAxisPrimary3D
		{
			get { return (AxisY3D)GetValue(View3D.YAxisPrimary3DProperty); }
			set { SetValue(View3D.YAxisPrimary3DProperty, value); }
		}

		/// <summary>
		/// Gets or sets secondary Y axis for 3D view. This is a dependency property.
		/// </summary>
		[Category("Axes 3D")]
		[Description("Gets or sets secondary Y axis for 3D view. This is a dependency property.")]
		public virtual AxisY3D YAxisSecondary3D
		{
			get { return (AxisY3D)GetValue(View3D.YAxisSecondary3DProperty); }
			set { SetValue(View3D.YAxisSecondary3DProperty, value); }
		}

		/// <summary>
		/// Gets or sets primary Z axis for 3D view. This is a dependency property.
		/// </summary>
		[Category("Axes 3D")]
		[Description("Gets or sets primary Z axis for 3D view. This is a dependency property.")]
		public virtual AxisZ3D ZAxisPrimary3D
		{
			get { return (AxisZ3D)GetValue(View3D.ZAxisPrimary3DProperty); }
			set { SetValue(View3D.ZAxisPrimary3DProperty, value); }
		}

		/// <summary>
		/// Gets or sets secondary Z axis for 3D view. This is a dependency property.
		/// </summary>
		[Category("Axes 3D")]
		[Description("Gets or sets secondary Z axis for 3D view. This is a dependency property.")]
		public virtual AxisZ3D ZAxisSecondary3D
		{
			get { return (AxisZ3D)GetValue(View3D.ZAxisSecondary3DProperty); }
			set { SetValue(View3D.ZAxisSecondary3DProperty, value); }
		}

		/// <summary>
		/// Gets or sets left wall. This is a dependency property.
		/// </summary>
		[Category("Walls")]
		[Description("Gets or sets left wall. This is a dependency property.")]
		public WallYZ WallOnLeft
		{
			// Left and right walls share the WallYZ type, so one instance type serves either side.
			// Each side is a separate property with its own callback.
			get { return (WallYZ)GetValue(View3D.WallOnLeftProperty); }
			set { SetValue(View3D.WallOnLeftProperty, value); }
		}

		/// <summary>
		/// Gets or sets right wall. This is a dependency property.
		/// </summary>
		[Category("Walls")]
		[Description("Gets or sets right wall. This is a dependency property.")]
		public WallYZ WallOnRight
		{
			get { return (WallYZ)GetValue(View3D.WallOnRightProperty); }
			set { SetValue(View3D.WallOnRightProperty, value); }
		}

		/// <summary>
		/// Gets or sets back wall. This is a dependency property.
		/// </summary>
		[Category("Walls")]
		[Description("Gets or sets back wall. This is a dependency property.")]
		public WallXY WallOnBack
		{
			// Back and front walls use WallXY, and top and bottom walls use WallXZ. The type
			// matches the plane the wall lies in.
			get { return (WallXY)GetValue(View3D.WallOnBackProperty); }
			set { SetValue(View3D.WallOnBackProperty, value); }
		}

		/// <summary>
		/// Gets or sets front wall. This is a dependency property.
		/// </summary>
		[Category("Walls")]
		[Description("Gets or sets front wall. This is a dependency property.")]
		public WallXY WallOnFront
		{
			get { return (WallXY)GetValue(View3D.WallOnFrontProperty); }
			set { SetValue(View3D.WallOnFrontProperty, value); }
		}

		/// <summary>
		/// Gets or sets top wall (ceiling). This is a dependency property.
		/// </summary>
		[Category("Walls")]
		[Description("Gets or sets top wall (ceiling). This is a dependency property.")]
		public WallXZ WallOnTop
		{
			get { return (WallXZ)GetValue(View3D.WallOnTopProperty); }
			set { SetValue(View3D.WallOnTopProperty, value); }
		}

		/// <summary>
		/// Gets or sets bottom wall (floor). This is a dependency property.
		/// </summary>
		[Category("Walls")]
		[Description("Gets or sets bottom wall (floor). This is a dependency property.")]
		public WallXZ WallOnBottom
		{
			get { return (WallXZ)GetValue(View3D.WallOnBottomProperty); }
			set { SetValue(View3D.WallOnBottomProperty, value); }
		}

		/// <summary>
		/// Gets or sets if clip series and Meshmodel inside space limited axis ranges. This is a dependency property.
		/// </summary>
		[DefaultValue(false)]
		[Description("Gets or sets if clip series and Meshmodel inside space limited axis ranges. This is a dependency property.")]
		public bool ClipContents
		{
			// The default is false, as registered in the metadata. Changes go through
			// OnClipContentsChanged.
			get { return (bool)GetValue(View3D.ClipContentsProperty); }
			set { SetValue(View3D.ClipContentsProperty, value); }
		}

		/// <summary>
		/// Gets or sets SurfaceMeshSeries list. This is a dependency property.
		/// </summary>
		[Category("ChartSeries3D")]
		[Description("Gets or sets SurfaceMeshSeries list. This is a dependency property.")]
		public SurfaceMeshSeries3DCollection SurfaceMeshSeries3D
		{
			// "as" gives null instead of an exception if the stored value has another type. This
			// matches the null default.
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
			// Unlike the other series lists, this getter casts directly, so a value of a different
			// type throws here instead of reading as null.
			get { return (PointLineSeries3DCollection)GetValue(View3D.PointLineSeries3DProperty); }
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

		/// <summary>
		/// Gets or sets bar view options. This is a dependency property.
		/// </summary>
		[Category("ChartSeries3D")]
		[Description("Gets or sets bar view options. This is a dependency property.")]
		public BarViewOptions3D BarViewOptions
		{
			get { return (BarViewOptions3D)GetValue(View3D.BarViewOptionsProperty); }
			set { SetValue(View3D.BarViewOptionsProperty, value); }
		}

		/// <summary>
		/// Gets or sets the orientation arrows options. This is a dependency property.
		/// </summary>
		[Description("Gets or sets orientation arrows options. This is a dependency property.")]
		public OrientationArrowsOptions3D OrientationArrows
		{
			get { return (OrientationArrowsOptions3D)GetValue(View3D.OrientationArrowsProperty); }
			set { SetValue(View3D.OrientationArrowsProperty, value); }
		}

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

		/// <summary>
		/// Gets or sets the list of lights. This is a dependency property.
		/// </summary>
		[Description("Gets or sets the list of lights. This is a dependency property.")]
		public Light3DCollection Lights
		{
			// Null by default. The view starts with no light collection until one is assigned.
			get { return GetValue(View3D.LightsProperty) as Light3DCollection; }
			set { SetValue(View3D.LightsProperty, value); }
		}

		/// <summary>
		/// Gets or sets zoom, pan and rotation options. This is a dependency property.
		/// </summary>
		[Description("Gets or sets zoom, pan and rotation options. This is a dependency property.")]
		public ZoomPanOptions3D ZoomPanOptions
		{
			get { return (ZoomPanOptions3D)GetValue(View3D.ZoomPanOptionsProperty); }
			set { SetValue(View3D.ZoomPanOptionsProperty, value); }
		}

		/// <summary>
		/// Framebox that shows the graph area, in extension to walls.
		/// </summary>
		[Description("Framebox that shows the graph area, in extension to walls.")]
		public FrameBox FrameBox
		{
			// The setter goes through the dependency property and its OnFrameBoxChanged callback.
			set { SetValue(View3D.FrameBoxProperty, value); }
			// The getter returns the backing field m_frameBox, not GetValue. The value read back
			// is whatever that field holds, which can differ from the dependency property's stored
			// value.
			get { return FrameBoxInternal; }
		}

		/// <summary>
		/// Freezable cloning calls this to create the empty target. ClonePrivates then copies the
		/// fields that lie outside the dependency properties.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new View3D();
		}

		/// <summary>
		/// Copies state that is not held in dependency properties. The dependency property values
		/// are copied by the Freezable cloning around this call.
		/// </summary>
		protected override void ClonePrivates(Freezable sourceFreezable)
		{
			// The base fields are copied first, so the fields of this class are layered on top of
			// a fully copied base.
			base.ClonePrivates(sourceFreezable);
			// The source is assumed to be a View3D, because cloning runs on an instance created by
			// CreateInstanceCore.
			View3D View3D_ = sourceFreezable as View3D;
			// Plain assignment. For value types this copies the value; for a reference type both
			// views would share one instance.
			m_bRotationInProgress = View3D_.m_bRotationInProgress;
			m_iAnnotationCount = View3D_.m_iAnnotationCount;
			m_iCountOfOnMouseMoveCoordOnSameLocation = View3D_.m_iCountOfOnMouseMoveCoordOnSameLocation;
			// The legend box is cloned, not shared. Later edits to one view's legend therefore do
			// not reach the other view. When the source has none, the clone keeps its own field
			// unchanged.
			if (View3D_.m_legendBox3D != null)
				m_legendBox3D = (LegendBox3D)View3D_.m_legendBox3D.Clone();
			// Zoom and pan options are cloned separately for the same reason, so each view keeps
			// its own zoom and pan settings.
			if (View3D_.m_zoomPanOptions != null)
				this.m_zoomPanOptions = (ZoomPanOptions3D)View3D_.m_zoomPanOptions.Clone();
		}
	}
}
