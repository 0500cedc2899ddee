/*
 * Implements the 3D pie chart view on top of View3DBase. It owns the slice list, annotations,
 * material, legend box and zoom-pan options, keeps the sum of absolute slice values, and frees
 * cached draw data whenever a non-camera property changes. Pointer input is offered to candidates
 * in a fixed priority order: an already active object, the chart title, scroll bars, the legend
 * box, annotations in reverse list order, slice titles, and finally a ray hit test against the
 * slices. The first handler that consumes an event ends the chain. A button press that no object
 * takes starts camera rotation or panning according to the zoom-pan button mapping, and the view
 * also builds zoom-to-fit points from slice arcs and lays out the legend box in rows and columns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Annotations;
using ElvaRo.WPF.Charting.TypeConverters;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Views.View3D;
using SharpDX;
using ElvaRo.RenderingEngine;
namespace ElvaRo.WPF.Charting.Views.ViewPie3D
{
	/// <summary>
	/// 3D pie view class.
	/// </summary>
	[Serializable, TypeConverter(typeof(GeneralTypeConverter))]
	[Description("3D pie view class.")]
	public class ViewPie3D : View3DBase
	{
		// Fields that this class reads and writes and that none of its files declared.
		internal global::ElvaRo.WPF.Charting.PointInt rjtfc;

		#region Private properties

		// Current pie dimensions are defined by the Dimensions - property.
		// However, initial dimensions are defined by:
		// pie width = PieDimensionsX, pie height = PieDimensionsZ, pie thickness = PieDimensionsY.
		internal const float PieDimensionsX = 150;
		internal const float PieDimensionsY = 25;
		internal const float PieDimensionsZ = 150;

		/// <summary>
		/// Explode distance as a percent of the pie radius; GetZoomToFitPoints adds radius * this /
		/// 100 for exploded slices, so 10 on a radius of 75 pushes that slice's outline to 82.5.
		/// The ExplodePercents setter clamps negatives to 0 but sets no upper bound.
		/// </summary>
		internal double m_dExplodePercent = 10;
		internal double m_dDonutInnerPercent = 50;
		internal PieStyle3D m_enumPieStyle;					// type of the 3D pie graph
		internal string m_strTitlesNumberFormat = "p1";		// format of the values when displayed in labels
		internal PieTitleStyle m_titlesStyle;				// format with which the names of the pie slices are shown
		/// <summary>
		/// Kept in the range 0 to 100 by the Rounding setter.
		/// </summary>
		internal double m_dRoundingPercentage = 5;			// edge rounding of the pie slices in percents
		internal double m_dStartAngle;						// first slice start angle
		internal MaterialPie3D m_material;					// material style of the pie
		internal LightingScheme m_lightingScheme = LightingScheme.DirectionalFromCamera;

		internal LegendBoxPie3D m_legendBox3DPie;
		internal ZoomPanOptionsPie3D m_zoomPanOptions;
		/// <summary>
		/// Slice list read directly by almost every loop below; the Values setter reparents its
		/// slices to this view, swaps null for an empty list and recomputes m_dValueSum.
		/// </summary>
		internal PieSliceList m_listPieItems = new PieSliceList();
		internal Annotation3DPieList m_listAnnotations = new Annotation3DPieList();

		/// <summary>
		/// Slice count recorded by UpdatePieItemCount; SetNewParent compares it with the live count
		/// to report a change but leaves updating it to UpdatePieItemCount.
		/// </summary>
		[NonSerialized]
		internal int m_iPieItemCount;
		/// <summary>
		/// Sum of absolute slice values rebuilt by CalculateValueSum; NaN values are skipped, so
		/// one missing value does not turn the whole total into NaN.
		/// </summary>
		[NonSerialized]
		internal double m_dValueSum;
		/// <summary>
		/// Annotation count seen at the last SetNewParent call, used there to report a change when
		/// annotations were added or removed.
		/// </summary>
		[NonSerialized]
		private int m_iAnnotationCount;
		/// <summary>
		/// Lock object for CalculateValueSum. Being non-serialized it is null after deserialization
		/// until OnDeserialized recreates it, and a lock statement on a null reference throws.
		/// </summary>
		[NonSerialized]
		private Object m_syncRoot;
		/// <summary>
		/// Slices hit by the last HitTestPieSlices call, in sorted order; DeviceButtonUp walks it
		/// right after a hit test to set every hit slice except the first back to idle. Created on
		/// the first hit test.
		/// </summary>
		[NonSerialized]
		private List<UserInteractiveObjectHitInfo3D> m_listHitTestItems;
		/// <summary>
		/// Backing delegates for the CameraViewChanged and DimensionsChanged events, updated by
		/// compare-exchange retry loops in the event accessors.
		/// </summary>
		[NonSerialized]
		private CameraViewChangedHandler m_cameraViewChanged;
		[NonSerialized]
		private DimensionsChangedHandler m_dimensionsChanged;
		#endregion

		#region Initialize
		/// <summary>
		/// Constructor for a view owned by a chart; the base constructor receives the owner before
		/// InitializeView builds the pie-specific children.
		/// </summary>
		public ViewPie3D(LightningChart owner) : base(owner)
		{
			InitializeView();
		}

		/// <summary>
		/// Sets the same defaults as the field initializers once more and then builds the children
		/// with InitializeView, the same way the owner constructor does.
		/// </summary>
		public ViewPie3D()
		{
			m_dExplodePercent = 10;
			m_dDonutInnerPercent = 50;
			m_strTitlesNumberFormat = "p1";
			m_dRoundingPercentage = 5;
			m_lightingScheme = LightingScheme.DirectionalFromCamera;

			m_listPieItems = new PieSliceList();
			m_listAnnotations = new Annotation3DPieList();

			InitializeView();
		}

		/// <summary>
		/// When disposing is true, disposes the owned material, legend box and zoom-pan options and
		/// clears the annotation, hit-test and slice lists without disposing their items. The three
		/// child references are nulled in both cases before the base class runs.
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

				if (m_listHitTestItems != null)
				{
					m_listHitTestItems.Clear();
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

			m_material = null;
			m_legendBox3DPie = null;
			m_zoomPanOptions = null;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the lock object first so CalculateValueSum can run, then builds fresh material,
		/// legend box and zoom-pan options. Whatever lights exist are disposed and replaced with
		/// View3DBase.CreateDefaultLights.
		/// </summary>
		private void InitializeView()
		{
			m_syncRoot = new Object();

			CreatePieMaterial();
			CreatePieLegendBox();
			CreatePieZoomPanOptions();

			global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllItems<global::ElvaRo.WPF.Charting.Views.View3D.Light3D>(m_listLights);
			m_listLights = View3DBase.CreateDefaultLights();
		}

		/// <summary>
		/// Disposes any previous material before creating one bound to this view, so calling it
		/// twice does not leave an undisposed material behind.
		/// </summary>
		void CreatePieMaterial()
		{
			if (m_material != null)
			{
				m_material.Dispose();
			}

			m_material = new MaterialPie3D(this);
		}

		void CreatePieLegendBox()
		{
			if (m_legendBox3DPie != null)
			{
				m_legendBox3DPie.Dispose();
			}

			m_legendBox3DPie = new LegendBoxPie3D(this);
		}

		/// <summary>
		/// Lets the base build the camera, then switches it to the predefined PiePerspective
		/// viewpoint.
		/// </summary>
		protected override void CreateCamera()
		{
			base.CreateCamera();

			m_camera.InitCameraView_Predefined(PredefinedCamera.PiePerspective);
		}

		/// <summary>
		/// Starting size is 150 wide (X), 25 thick (Y) and 150 deep (Z), taken from the
		/// PieDimensions constants; Thickness and SetPieSize later change these values in place.
		/// </summary>
		protected override void CreateDimensions()
		{
			m_dimensions = new SizeDoubleXYZ(this, PieDimensionsX, PieDimensionsY, PieDimensionsZ);
		}

		void CreatePieZoomPanOptions()
		{
			m_zoomPanOptions = new ZoomPanOptionsPie3D(this);
		}

		/// <summary>
		/// Takes the given material and reparents it to this view; a null argument is replaced by a
		/// new default material, so this setter does not leave m_material null.
		/// </summary>
		void SetMaterial(MaterialPie3D material)
		{
			m_material = material;

			if (m_material != null)
			{
				m_material.SetNewParent(this);
			}
			else
			{
				CreatePieMaterial();
			}
		}

		/// <summary>
		/// Unlike the material and zoom-pan setters, a null legend box is stored as null, which is
		/// why the input handlers and FreePieDrawData test m_legendBox3DPie for null before using
		/// it.
		/// </summary>
		void SetLegendBox(LegendBoxPie3D legendBox)
		{
			m_legendBox3DPie = legendBox;

			if (m_legendBox3DPie != null)
			{
				m_legendBox3DPie.SetNewParent(this);
			}
		}

		/// <summary>
		/// Null is replaced by fresh defaults; DeviceButtonDown reads the button mappings from
		/// m_zoomPanOptions directly.
		/// </summary>
		void SetZoomPanOptions(ZoomPanOptionsPie3D zoomPanOptions)
		{
			m_zoomPanOptions = zoomPanOptions;

			if (m_zoomPanOptions != null)
			{
				m_zoomPanOptions.SetNewParent(this);
			}
			else
			{
				CreatePieZoomPanOptions();
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Read-only here; the dimensions object itself is changed through Thickness and
		/// SetPieSize.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Dimensions (size) of the 3D chart view.")]
		public override SizeDoubleXYZ Dimensions => m_dimensions;
		/// <summary>
		/// 3D pie draw style.
		/// </summary>
		[Description("3D pie draw style.")]
		public PieStyle3D Style
		{
			get => m_enumPieStyle;
			set
			{
				m_enumPieStyle = value;
				// Every property change goes through this class's OnPropertyChanged, which frees
				// cached pie draw data before forwarding, so the next render rebuilds the slice
				// meshes.
				OnPropertyChanged(this, this, 1024u, "");
			}
		}

		/// <summary>
		/// Explode percent.
		/// </summary>
		[Description("Explode percent.")]
		public double ExplodePercents
		{
			get => m_dExplodePercent;
			// Only negatives are clamped: -5 becomes 0, while 250 is stored as given.
			set { m_dExplodePercent = value < 0 ? 0 : value; OnPropertyChanged(this, this, 1024u, ""); }
		}

		/// <summary>
		/// Donut inner diameter, in percents.
		/// </summary>
		[Description("Donut inner diameter, in percents.")]
		public double DonutInnerPercents
		{
			get => m_dDonutInnerPercent;
			set
			{
				// Clamped to the range 0 to 100: -5 gives 0, 150 gives 100, and 40 stays 40.
				m_dDonutInnerPercent = value < 0 ? 0 : 100 < value ? 100 : value; OnPropertyChanged(this, this, 1024u, "");
			}
		}

		/// <summary>
		/// Pie slice values.
		/// </summary>
		[Description("Pie slice values.")]
		public PieSliceList Values
		{
			get => m_listPieItems;
			set
			{
				// Stores the new list, reparents each non-null slice and swaps a null list for an
				// empty one before the sum is recomputed and the change raised.
				m_listPieItems = value;

				if (m_listPieItems != null)
				{
					foreach (PieSlice slice in m_listPieItems)
					{
						if (slice != null)
						{
							slice.SetNewParent(this);
						}
					}
				}
				else
				{
					m_listPieItems = new PieSliceList();
				}

				// CalculateValueSum reparents the slices again and frees draw data when the list
				// holds at least one slice.
				CalculateValueSum();
				OnPropertyChanged(this, this, 1024u, "");
			}
		}

		/// <summary>
		/// Pie thickness.
		/// </summary>
		[Description("Pie thickness.")]
		public double Thickness
		{
			get => m_dimensions.Height;
			set
			{
				// Thickness is the Y extent of the dimensions object; negatives become 0.
				m_dimensions.m_dHeight = value < 0 ? 0 : value;
				OnPropertyChanged(this, this, 1024u, "");
			}
		}

		/// <summary>
		/// Titles style
		/// </summary>
		[Description("Titles style")]
		public PieTitleStyle TitlesStyle
		{
			get => m_titlesStyle;
			// Titles style and number format raise the change with flag value 0 rather than the
			// 1024 passed by the geometry properties.
			set { m_titlesStyle = value; OnPropertyChanged(this, this, 0u, ""); }
		}

		/// <summary>
		/// Number formatting string used when a numeric titles style is selected
		/// </summary>
		[Description("Number formatting string used when a numeric titles style is selected")]
		public string TitlesNumberFormat
		{
			get => m_strTitlesNumberFormat;
			set { m_strTitlesNumberFormat = value; OnPropertyChanged(this, this, 0u, ""); }
		}

		/// <summary>
		/// Edge rounding percentage.
		/// </summary>
		[Description("Edge rounding percentage.")]
		public double Rounding
		{
			get => m_dRoundingPercentage;
			// Clamped to the range 0 to 100, so 120 becomes 100 and -3 becomes 0.
			set { m_dRoundingPercentage = value < 0 ? 0 : 100 < value ? 100 : value; OnPropertyChanged(this, this, 1024u, ""); }
		}

		/// <summary>
		/// Pie first item start angle.
		/// </summary>
		[Description("Pie first item start angle.")]
		public double StartAngle
		{
			get => m_dStartAngle;
			set { m_dStartAngle = value; OnPropertyChanged(this, this, 1024u, ""); }
		}

		/// <summary>
		/// Lighting scheme.
		/// </summary>
		[Description("Lighting scheme.")]
		public LightingScheme LightingScheme
		{
			get => m_lightingScheme;
			set
			{
				m_lightingScheme = value;
				// The predefined scheme is applied to the lights immediately, before the change is
				// raised.
				SetPredefinedLightingScheme(m_lightingScheme);
				OnPropertyChanged(this, this, 1024u, "");
			}
		}

		/// <summary>
		/// List of annotations.
		/// </summary>
		[Description("List of annotations.")]
		public Annotation3DPieList Annotations
		{
			get => m_listAnnotations;
			set
			{
				// Reparents each non-null annotation and replaces null with an empty list; the
				// change is raised with a boxed 0 as its data argument instead of this view.
				m_listAnnotations = value;

				if (m_listAnnotations != null)
				{
					foreach (Annotation3DPie annotation in m_listAnnotations)
					{
						if (annotation != null)
						{
							annotation.SetNewParent(this);
						}
					}
				}
				else
				{
					m_listAnnotations = new Annotation3DPieList();
				}

				OnPropertyChanged(this, 0, 0u, "");
			}
		}

		/// <summary>
		/// Pie material.
		/// </summary>
		[Description("Pie material.")]
		public MaterialPie3D Material
		{
			get => m_material;
			// SetMaterial runs first, so a null value has already been replaced by a default
			// material when the change is raised.
			set { SetMaterial(value); OnPropertyChanged(this, this, 1024u, ""); }
		}

		/// <summary>
		/// Pie legend box.
		/// </summary>
		[Description("Pie legend box.")]
		public LegendBoxPie3D LegendBox3DPie
		{
			get => m_legendBox3DPie;
			// A null legend box is accepted and kept; the change is raised with flag value 1024.
			set { SetLegendBox(value); OnPropertyChanged(this, this, 1024u, ""); }
		}

		/// <summary>
		/// Zoom, pan and rotation options.
		/// </summary>
		[Description("Zoom, pan and rotation options.")]
		public ZoomPanOptionsPie3D ZoomPanOptions
		{
			get => m_zoomPanOptions;
			// SetZoomPanOptions replaces null with defaults; the change is raised with flag value
			// 0.
			set { SetZoomPanOptions(value); OnPropertyChanged(this, this, 0u, ""); }
		}
		#endregion

		// calculates sum for all the slices
		internal void CalculateValueSum()
		{
			// Example: slice values 3, -2 and NaN give a sum of 3 + 2 = 5; null slices are
			// skipped. FreePieDrawData runs only after the lock is released, and only when at
			// least one non-null slice exists.
			bool hasSlice = false;

			lock (m_syncRoot)
			{
				m_dValueSum = 0;

				if (m_listPieItems != null)
				{
					IList<PieSlice> items = m_listPieItems;
					foreach (PieSlice slice in items ?? Array.Empty<PieSlice>())
					{
						if (slice != null)
						{
							// Every counted slice is reparented here, so slices added by mutating
							// the list directly are attached when the sum is recalculated.
							slice.SetNewParent(this);
							hasSlice = true;

							if (!double.IsNaN(slice.m_dValue))
							{
								m_dValueSum += Math.Abs(slice.m_dValue);
							}
						}
					}
				}
			}

			if (hasSlice)
			{
				FreePieDrawData();
			}
		}

		/// <summary>
		/// The reason must be stored before freeing, because FreePieDrawData passes
		/// m_freeDrawDataReason to each annotation.
		/// </summary>
		internal void SetDrawDataAndFree(ElvaRo.Common.InternalEnums.FreeDrawDataReason drawData)
		{
			m_freeDrawDataReason = drawData;
			FreeDrawData();
		}

		internal override void FreeDrawData()
		{
			FreePieDrawData();
		}

		/// <summary>
		/// Drops cached rendering data of the legend box, slices and annotations. Slices are
		/// flagged to rebuild their mesh, their legend icon is disposed and nulled, and their draw
		/// data freed; annotations receive the reason last stored in m_freeDrawDataReason.
		/// </summary>
		internal void FreePieDrawData()
		{
			if (m_legendBox3DPie != null)
			{
				m_legendBox3DPie.FreeDrawData();
			}

			if (m_listPieItems != null)
			{
				IList<PieSlice> items = m_listPieItems;
				foreach (PieSlice slice in items ?? Array.Empty<PieSlice>())
				{
					slice.m_bUpdateMesh = true;

					global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref slice.m_ddLegendIcon);
					slice.m_ddLegendIcon = null;

					if (slice.m_drawData != null)
					{
						slice.m_drawData.FreeDrawData();
					}
				}
			}

			if (m_listAnnotations != null)
			{
				IList<Annotation3DPie> items = m_listAnnotations;
				foreach (Annotation3DPie annotation in items ?? Array.Empty<Annotation3DPie>())
				{
					annotation.FreeDrawData(m_freeDrawDataReason);
				}
			}
		}

		/// <summary>
		/// Only annotation data is freed here, with EngineChanged as the reason when all is true
		/// and None otherwise; slice data is freed through FreePieDrawData.
		/// </summary>
		internal override void FreeAllSeriesDrawData(bool all = false)
		{
			FreeAnnotationsDrawData(all ? ElvaRo.Common.InternalEnums.FreeDrawDataReason.EngineChanged : ElvaRo.Common.InternalEnums.FreeDrawDataReason.None);
		}

		/// <summary>
		/// Does no work in this view.
		/// </summary>
		internal override void FreeAxesDrawData()
		{
		}

		/// <summary>
		/// Runs the base version first, then passes the same reason to every annotation; a null
		/// list ends the call right after the base.
		/// </summary>
		internal override void FreeAnnotationsDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason drawData = ElvaRo.Common.InternalEnums.FreeDrawDataReason.PropertyChanged)
		{
			base.FreeAnnotationsDrawData(drawData);

			if (m_listAnnotations == null)
			{
				return;
			}

			foreach (Annotation3DPie item in m_listAnnotations)
			{
				item.FreeDrawData(drawData);
			}
		}

		protected override void HandleMarginsChanged()
		{
			base.HandleMarginsChanged();
		}

		/// <summary>
		/// Offers a pointer move to candidates in priority order and returns true as soon as one
		/// consumes it. A view without a parent consumes nothing.
		/// </summary>
		protected override bool UserInteractiveDeviceMoved(
			UserInteractiveDeviceEventArgs eventArguments,
			UserInteractiveDeviceEventType eventType,
			LightningChart chart
		)
		{
			if (m_Parent == null)
			{
				return false;
			}

			// Both legend box change markers are reset before the move is processed, so any values
			// set later come from this move.
			if (m_legendBox3DPie != null)
			{
				m_legendBox3DPie.m_seriesVisibleStateChanged = null;
				m_legendBox3DPie.m_seriesTitleMouseStateChanged = null;
			}

			if (base.UserInteractiveDeviceMoved(eventArguments, eventType, chart))
			{
				return true;
			}

			// isChartFocused is true when m_bUserInteractiveDeviceIsOverGraph is false, and it is
			// passed unchanged to the handlers below.
			bool isChartFocused = !m_bUserInteractiveDeviceIsOverGraph;

			// The chart position is truncated to whole pixels, so (120.7, 45.2) becomes (120, 45).
			Double2 position = m_Chart.rjped;
			int iMouseX = (int)position.X;
			int iMouseY = (int)position.Y;

			// A move reporting the same coordinates as the last one is not processed further.
			if (MoveOnSameCoordinate(iMouseX, iMouseY))
			{
				return false;
			}

			UserInteractiveObject objectConsumedThisAction = null;

			#region Check drag and action
			// While the camera is not rotating, an object in mibMouseOn that is in an active state
			// (anything other than Idle, IdleOver or Release) gets the move first. If it does not
			// consume the move, it is dropped from mibMouseOn, and objectConsumedThisAction makes
			// the later checks skip it rather than handle it twice. An object in plain Idle is
			// simply dropped.
			if (!m_bRotationInProgress)
			{
				if (mibMouseOn.Item is UserInteractiveObject activeIdle)
				{
					if (activeIdle.m_interactionState != UserInteractiveObject.InteractionState.IdleOver && activeIdle.m_interactionState != UserInteractiveObject.InteractionState.Idle && activeIdle.m_interactionState != UserInteractiveObject.InteractionState.Release)
					{
						objectConsumedThisAction = activeIdle;
						if (HandleDeviceMoveAction(eventArguments, isChartFocused, activeIdle))
						{
							return true;
						}
						else
						{
							mibMouseOn.Item = null;
						}
					}
					else if (activeIdle.m_interactionState == UserInteractiveObject.InteractionState.Idle)
					{
						mibMouseOn.Item = null;
					}
				}
			}
			#endregion

			#region Graph children mouse moved

			#region Title
			// The chart title is tried only when it is visible, interactive and not the object
			// already handled above.
			if (m_Chart.m_title.m_bVisible && m_Chart.m_title.m_bUserInteraction && m_Chart.m_title != objectConsumedThisAction)
			{
				if (HandleDeviceMoveAction(eventArguments, isChartFocused, m_Chart.m_title))
				{
					return true;
				}
			}
			#endregion

			#region Horizontal scroll bars
			if (HandleHorizontalScrollBarsDeviceMove(eventArguments, isChartFocused, objectConsumedThisAction))
			{
				return true;
			}
			#endregion

			#region Vertical scroll bars
			if (HandleVerticalScrollBarsDeviceMove(eventArguments, isChartFocused, objectConsumedThisAction))
			{
				return true;
			}
			#endregion

			#region Legend box
			// The legend box section first tracks which slice title the pointer is over, then lets
			// the legend scroll bars and the box itself handle the move.
			if (m_legendBox3DPie != null && m_legendBox3DPie.m_bVisible && m_legendBox3DPie.m_bUserInteraction && m_legendBox3DPie != objectConsumedThisAction)
			{
				m_legendBox3DPie.m_seriesVisibleStateChanged = null;
				m_legendBox3DPie.m_seriesTitleMouseStateChanged = null;

				bool bOldStateForSlice;
				bool bOldStateForSeries = false;

				// Only the first slice whose title is under the pointer gets SetLegendbox(true);
				// stateIsUpdated stops later slices from claiming it, and every other slice gets
				// false. Whenever a slice's m_bMoveOverTitle flips, its legend highlight is
				// updated.
				bool stateUpdateEnabled = m_legendBox3DPie.LegendBoxTitleStateUpdateEnabled();
				if (stateUpdateEnabled)
				{
					bool stateIsUpdated = false;
					m_legendBox3DPie.rjruo = false;

					if (m_listPieItems != null)
					{
						IList<PieSlice> items = m_listPieItems;
						foreach (PieSlice slice in items ?? Array.Empty<PieSlice>())
						{
							// Each slice is converted to LegendBoxObject, and the slice is
							// recovered through m_obj for the highlight calls.
							LegendBoxObject legendBoxObject = (LegendBoxObject)slice;
							
							PieSlice series = legendBoxObject.m_obj as PieSlice;
							if (series != null)
							{
								bOldStateForSlice = series.m_bMoveOverTitle;
								IHighlightingItemInt highlightSlice = series;

								if (!stateIsUpdated && legendBoxObject.HandlePositionMoveTitle(iMouseX, iMouseY, m_legendBox3DPie, this))
								{
									if (highlightSlice != null)
									{
										highlightSlice.SetLegendbox(true);
									}
									bOldStateForSeries = true;
									stateIsUpdated = true;
								}
								else if (highlightSlice != null)
								{
									highlightSlice.SetLegendbox(false);
								}

								if (bOldStateForSlice != series.m_bMoveOverTitle)
								{
									UpdateLegendBoxHighlight(series.m_bMoveOverTitle, series);

									bOldStateForSeries = true;
								}
							}
						}
					}

					// A title hover was found: the legend box records its prior state, sets rjruo,
					// takes mibMouseOn if it is free and is marked for redraw, and the move ends
					// here.
					if (stateIsUpdated)
					{
						m_legendBox3DPie.m_enumPrevState = m_legendBox3DPie.m_interactionState;
						m_legendBox3DPie.rjruo = true;
						if (mibMouseOn.Item == null)
						{
							mibMouseOn.Item = m_legendBox3DPie;
						}

						m_legendBox3DPie.m_bCurrentStateChanged = true;
						return true;
					}
				}

				// When rjruo is still set from an earlier hover and the legend box has returned to
				// Idle, every slice highlight is cleared once and rjruo is reset.
				if (m_legendBox3DPie.rjruo && (m_legendBox3DPie.m_interactionState == UserInteractiveObject.InteractionState.Idle))
				{
					if (m_listPieItems != null)
					{
						IList<PieSlice> items = m_listPieItems;
						foreach (PieSlice slice in items ?? Array.Empty<PieSlice>())
						{
							PieSlice series = ((LegendBoxObject)slice).m_obj as PieSlice;
							if (series != null)
							{
								IHighlightingItemInt highlightSlice = series;
								if (highlightSlice != null)
								{
									highlightSlice.SetLegendbox(false);
								}
							}
						}
					}

					m_legendBox3DPie.rjruo = false;
				}

				// If the scroll bars or the box consume the move, a highlight change seen above
				// also marks the box state as changed; if neither does, a highlight change alone
				// still consumes the move.
				if (HandleDeviceMoveOnLegendBoxScrollBars(m_legendBox3DPie, eventArguments, isChartFocused))
				{
					if (bOldStateForSeries)
					{
						m_legendBox3DPie.m_bCurrentStateChanged = true;
					}

					return true;
				}

				if (HandleDeviceMoveAction(eventArguments, isChartFocused, m_legendBox3DPie))
				{
					if (bOldStateForSeries)
					{
						m_legendBox3DPie.m_bCurrentStateChanged = true;
					}

					return true;
				}

				if (bOldStateForSeries)
				{
					return true;
				}
			}
			#endregion

			#region Annotations
			// Annotations are tried from the last in the list to the first, so a later-added
			// annotation gets the move before earlier ones; hidden ones and the object already
			// handled above are skipped.
			int iCount = m_listAnnotations != null ? m_listAnnotations.Count : 0;
			for (int i = iCount - 1; 0 <= i; i--)
			{
				Annotation3DPie annotation = m_listAnnotations[i];

				if (annotation.m_bVisible && annotation != objectConsumedThisAction)
				{
					if (HandleDeviceMoveAction(eventArguments, isChartFocused, annotation))
					{
						return true;
					}
				}
			}
			#endregion

			#region Titles
			// Each slice's title is offered the move in list order.
			if (m_listPieItems != null)
			{
				IList<PieSlice> items = m_listPieItems;
				foreach (PieSlice slice in items ?? Array.Empty<PieSlice>())
				{
					SeriesTitle3D title = slice.m_title;
					if (HandleDeviceMoveAction(eventArguments, isChartFocused, title))
					{
						return true;
					}
				}
			}
			#endregion

			#endregion

			#region Hit test area
			// A pick ray through the pointer finds the slice under it. If a slice is hit, only
			// that slice is offered the move; if none is hit, every slice except the one already
			// handled gets it with PositionOverStatus.Unknown.
			m_pickRay = CreatePickRay(new Vector2(iMouseX, iMouseY));
			var hitObject = HitTestPieSlices(iMouseX, iMouseY, eventArguments.ButtonsState, m_pickRay);
			if (hitObject is PieSlice)
			{
				if (HandleDeviceMoveAction(eventArguments, eventType, hitObject as PieSlice, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown))
				{
					return true;
				}
			}
			else if (m_listPieItems != null)
			{
				IList<PieSlice> items = m_listPieItems;
				foreach (PieSlice slice in items ?? Array.Empty<PieSlice>())
				{
					if (slice != objectConsumedThisAction && HandleDeviceMoveAction(eventArguments, eventType, slice, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown))
					{
						return true;
					}
				}
			}
			#endregion

			return false;
		}

		/// <summary>
		/// Forwards a slice's highlight change to the legend box and ignores null slices; its one
		/// caller sits inside the branch that has already checked m_legendBox3DPie for null.
		/// </summary>
		void UpdateLegendBoxHighlight(bool highlighted, PieSlice slice)
		{
			if (slice != null)
			{
				m_legendBox3DPie.ActOnUserInteractiveDeviceMovement(highlighted, slice);
			}
		}

		/// <summary>
		/// Offers a button press to the title (only when it allows dragging), scroll bars, legend
		/// box, annotations from last to first, slice titles and finally the slice under the
		/// pointer. If nothing takes it, the press arms a camera rotation or pan.
		/// </summary>
		protected override bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
		{
			if (m_Parent == null)
			{
				return false;
			}

			// The base result is not used; processing continues here in every case.
			base.DeviceButtonDown(eventArguments, eventType, chart);

			bool isChartFocused = !m_bUserInteractiveDeviceIsOverGraph;

			Double2 position = m_Chart.rjped;
			int iMouseX = (int)position.X;
			int iMouseY = (int)position.Y;

			#region Title
			if (m_Chart.m_title != null)
			{
				if (m_Chart.m_title.m_bVisible && m_Chart.m_title.m_bUserInteraction && m_Chart.m_title.m_bAllowDragging)
				{
					if (HandleDeviceButtonDownAction(eventArguments, isChartFocused, m_Chart.m_title))
					{
						return true;
					}
				}
			}
			#endregion

			#region Horizontal scroll bars
			if (HandleHorizontalScrollBarsDeviceButtonDown(eventArguments, eventType, isChartFocused))
			{
				return true;
			}
			#endregion

			#region Vertical scroll bars
			if (HandleVerticalScrollBarsDeviceButtonDown(eventArguments, eventType, isChartFocused))
			{
				return true;
			}
			#endregion

			#region Legend box
			if (m_legendBox3DPie != null && m_legendBox3DPie.m_bVisible && m_legendBox3DPie.m_bUserInteraction)
			{
				// Checkbox and title hits are tested only when the pointer lies inside the legend
				// rectangle, edges included; with checkboxes shown the checkbox-and-title handler
				// is used, otherwise only the title text is tested.
				if (iMouseX >= m_legendBox3DPie.m_rectLegendBox.X && iMouseX <= m_legendBox3DPie.m_rectLegendBox.Right && iMouseY >= m_legendBox3DPie.m_rectLegendBox.Y && iMouseY <= m_legendBox3DPie.m_rectLegendBox.Bottom)
				{
					m_legendBox3DPie.m_seriesVisibleStateChanged = null;
					m_legendBox3DPie.m_seriesTitleMouseStateChanged = null;
					if (m_legendBox3DPie.m_bShowCheckboxes && m_listPieItems != null)
					{
						IList<PieSlice> items = m_listPieItems;
						foreach (PieSlice slice in items ?? Array.Empty<PieSlice>())
						{
							if (((LegendBoxObject)slice).HandleButtonDownOrClickCheckBoxAndTitle(iMouseX, iMouseY, m_legendBox3DPie, this))
							{
								return true;
							}
						}
					}
					else if (m_listPieItems != null)
					{
						IList<PieSlice> items = m_listPieItems;
						foreach (PieSlice slice in items ?? Array.Empty<PieSlice>())
						{
							if (((LegendBoxObject)slice).HandleButtonDownOrClickTitleText(iMouseX, iMouseY, m_legendBox3DPie, this))
							{
								return true;
							}
						}
					}
				}
				// The scroll bars and the box as a whole are tried even when the pointer is
				// outside the legend rectangle.
				if (HandleDeviceButtonDownOnLegendBoxScrollBars(m_legendBox3DPie, eventArguments, eventType, isChartFocused))
				{
					return true;
				}

				if (HandleDeviceButtonDownAction(eventArguments, isChartFocused, m_legendBox3DPie))
				{
					return true;
				}
			}
			#endregion

			#region Annotations
			int iCount = m_listAnnotations != null ? m_listAnnotations.Count : 0;
			if (0 < iCount)
			{
				for (int i = iCount - 1; 0 <= i; i--)
				{
					Annotation3DPie annotation = m_listAnnotations[i];

					if (HandleDeviceButtonDownAction(eventArguments, isChartFocused, annotation))
					{
						return true;
					}
				}
			}
			#endregion

			#region Titles
			if (m_listPieItems != null)
			{
				IList<PieSlice> items = m_listPieItems;
				foreach (PieSlice slice in items ?? Array.Empty<PieSlice>())
				{
					SeriesTitle3D title = slice.m_title;

					if (HandleDeviceButtonDownAction(eventArguments, isChartFocused, title))
					{
						return true;
					}
				}
			}
			#endregion

			#region Hit test area
			m_pickRay = CreatePickRay(new Vector2(iMouseX, iMouseY));
			// The press is consumed only when the hit slice is a UserInteractiveObject that
			// accepts it; otherwise the code below treats the press as a camera gesture.
			if (!(HitTestPieSlices(iMouseX, iMouseY, eventArguments.ButtonsState, m_pickRay) is UserInteractiveObject hitObject && HandleDeviceButtonDownAction(eventArguments, isChartFocused, hitObject)))
			{
				// rotate
				bool bMouse1Down = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary);
				bool bMouse2Down = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Secondary);
				bool bMouse3Down = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Tertiary);

				// Rotation starts when any pressed button maps to Rotate. The press point goes to
				// rjtfc, and the camera target, location, view and projection matrices and the
				// three rotation angles are copied into the start-of-gesture fields.
				if (bMouse1Down && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3DPie.Rotate || (bMouse2Down && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3DPie.Rotate) || (bMouse3Down && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3DPie.Rotate))
				{
					RotateCamera(new Double2(iMouseX, iMouseY), eventArguments.PointerId);

					rjtfc = new PointInt(iMouseX, iMouseY);

					m_vPanZoomStartCamTarget = new Vector3((float)m_camera.m_target.m_dX, (float)m_camera.m_target.m_dY, (float)m_camera.m_target.m_dZ);
					m_vPanZoomStartCamLocation = m_camera.cameraLocation;
					m_matPanZoomStartCamRotation = m_camera.viewMatrix;
					m_matPanZoomStartProjection = m_camera.projMatrix;

					m_dCamRotationXOnStart = m_camera.m_dRotationX;
					m_dCamRotationYOnStart = m_camera.m_dRotationY;
					m_dCamRotationZOnStart = m_camera.m_dRotationZ;
				}

				// pan
				if (bMouse1Down && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3DPie.Pan || (bMouse2Down && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3DPie.Pan) || (bMouse3Down && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3DPie.Pan))
				{
					// Pan is checked separately, so pressing a Rotate button and a Pan button
					// together arms both; pan sets the action to Pan and takes the same snapshot
					// without the rotation angles.
					m_userInteractiveDeviceAction = UserInteractiveDeviceButtonAction3D.Pan;
					rjtfc = new PointInt(iMouseX, iMouseY);

					m_vPanZoomStartCamTarget = new Vector3((float)m_camera.m_target.m_dX, (float)m_camera.m_target.m_dY, (float)m_camera.m_target.m_dZ);
					m_vPanZoomStartCamLocation = m_camera.cameraLocation;
					m_matPanZoomStartCamRotation = m_camera.viewMatrix;
					m_matPanZoomStartProjection = m_camera.projMatrix;
				}

				// Returns false both after arming rotate or pan and when no pressed button maps to
				// either.
				return false;
			}
			#endregion

			// Reached only when the hit slice consumed the press.
			return true;
		}

		/// <summary>
		/// For a click, each candidate's state is updated directly through
		/// InteractiveDeviceStateChanged, and the first one whose state leaves Idle becomes
		/// mibMouseOn and ends processing.
		/// </summary>
		protected override bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
		{
			base.DeviceButtonClicked(eventArguments, eventType, chart);

			bool isChartFocused = !m_bUserInteractiveDeviceIsOverGraph;

			Double2 position = m_Chart.rjped;
			int iMouseX = (int)position.X;
			int iMouseY = (int)position.Y;

			#region Title
			if (m_Chart.m_title.m_bVisible && m_Chart.m_title.m_bUserInteraction)
			{
				m_Chart.m_title.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, isChartFocused, false);
				if (m_Chart.m_title.m_interactionState != UserInteractiveObject.InteractionState.Idle)
				{
					mibMouseOn.Item = m_Chart.m_title;
					return true;
				}
			}
			#endregion

			#region Horizontal scroll bars
			if (HandleHorizontalScrollBarsDeviceButtonClicked(eventArguments, eventType, isChartFocused))
			{
				return true;
			}
			#endregion

			#region Vertical scroll bars
			if (HandleVerticalScrollBarsDeviceButtonClicked(eventArguments, eventType, isChartFocused))
			{
				return true;
			}
			#endregion

			#region Legend box
			if (m_legendBox3DPie != null && m_legendBox3DPie.m_bVisible && m_legendBox3DPie.m_bUserInteraction)
			{
				if (iMouseX >= m_legendBox3DPie.m_rectLegendBox.X && iMouseX <= m_legendBox3DPie.m_rectLegendBox.Right && iMouseY >= m_legendBox3DPie.m_rectLegendBox.Y && iMouseY <= m_legendBox3DPie.m_rectLegendBox.Bottom)
				{
					m_legendBox3DPie.m_seriesVisibleStateChanged = null;
					m_legendBox3DPie.m_seriesTitleMouseStateChanged = null;
					if (m_legendBox3DPie.m_bShowCheckboxes && m_listPieItems != null)
					{
						IList<PieSlice> items = m_listPieItems;
						foreach (PieSlice slice in items ?? Array.Empty<PieSlice>())
						{
							if (((LegendBoxObject)slice).HandleButtonDownOrClickCheckBoxAndTitle(iMouseX, iMouseY, m_legendBox3DPie, this))
							{
								return true;
							}
						}
					}
					else if (m_listPieItems != null)
					{
						IList<PieSlice> items = m_listPieItems;
						foreach (PieSlice slice in items ?? Array.Empty<PieSlice>())
						{
							if (((LegendBoxObject)slice).HandleButtonDownOrClickTitleText(iMouseX, iMouseY, m_legendBox3DPie, this))
							{
								return true;
							}
						}
					}
				}

				if (HandleDeviceButtonClickedOnLegendBoxScrollBars(m_legendBox3DPie, eventArguments, eventType, isChartFocused))
				{
					return true;
				}
				// The legend box as a whole then receives the click, and it takes mibMouseOn if
				// its state leaves Idle.
				m_legendBox3DPie.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, isChartFocused, false);
				if (m_legendBox3DPie.m_interactionState != UserInteractiveObject.InteractionState.Idle)
				{
					mibMouseOn.Item = m_legendBox3DPie;
					return true;
				}
			}
			#endregion

			#region Annotations
			int iCount = m_listAnnotations != null ? m_listAnnotations.Count : 0;
			for (int i = iCount - 1; i >= 0; i--)
			{
				Annotation3DPie annotation = m_listAnnotations[i];

				// Each annotation, from last to first, has its state updated by the click; the
				// first to leave Idle takes mibMouseOn.
				annotation.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, false, false);
				if (annotation.m_interactionState != UserInteractiveObject.InteractionState.Idle)
				{
					mibMouseOn.Item = annotation;

					// update state of other annotations
					if (annotation.m_bSelected)
					{
						// Selection is exclusive: when the clicked annotation ends up selected,
						// every other selected annotation is deselected and its draw data freed,
						// and a single property change is raised only if at least one was
						// deselected.
						bool bOtherSelected = false;
						foreach (Annotation3DPie ann in m_listAnnotations)
						{
							if (ann != annotation && ann.m_bSelected)
							{
								ann.m_bSelected = false;
								ann.FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.None);
								bOtherSelected = true;
							}
						}
						if (bOtherSelected)
						{
							OnPropertyChanged(this, this, 0u, "");
						}
					}
					return true;
				}
			}
			#endregion

			#region Titles
			if (m_listPieItems != null)
			{
				IList<PieSlice> items = m_listPieItems;
				foreach (PieSlice slice in items ?? Array.Empty<PieSlice>())
				{
					SeriesTitle3D title = slice.m_title;
					title.InteractiveDeviceStateChanged(eventArguments, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, isChartFocused, false);
					if (title.m_interactionState != UserInteractiveObject.InteractionState.Idle)
					{
						mibMouseOn.Item = title;
						return true;
					}
				}
			}
			#endregion

			#region Hit test area
			// Only a PieSlice receives the click with the pick ray and IsOver status; any hit
			// object whose state then differs from Idle becomes mibMouseOn.
			m_pickRay = CreatePickRay(new Vector2(iMouseX, iMouseY));
			UserInteractiveObject hitObject = HitTestPieSlices(iMouseX, iMouseY, eventArguments.ButtonsState, m_pickRay) as UserInteractiveObject;
			if (hitObject != null)
			{
				if (hitObject is PieSlice)
				{
					(hitObject as PieSlice).InteractiveDeviceStateChanged(eventArguments, eventType, m_pickRay, global::ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver);
				}

				if (hitObject.m_interactionState != UserInteractiveObject.InteractionState.Idle)
				{
					mibMouseOn.Item = hitObject;
					return true;
				}
			}
			#endregion

			return false;
		}

		/// <summary>
		/// Every candidate receives the release, not just the first, and the two ref flags
		/// accumulate across handlers; the result is whether any object was active. Only the legend
		/// box checkbox and title branches return early.
		/// </summary>
		protected override bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
		{
			if (m_Parent == null)
			{
				return false;
			}

			bool isChartFocused = !m_bUserInteractiveDeviceIsOverGraph;

			bool noneOfUserInteractiveObjectsWasIdleOfActive = true;
			bool userInteractiveObjectWasActive = false;

			Double2 position = m_Chart.rjped;
			int iMouseX = (int)position.X;
			int iMouseY = (int)position.Y;

			#region Title
			if (m_Chart.m_title.m_bVisible && m_Chart.m_title.m_bUserInteraction)
			{
				HandleDeviceButtonUpAction(eventArguments, eventType, isChartFocused, ref noneOfUserInteractiveObjectsWasIdleOfActive, ref userInteractiveObjectWasActive, m_Chart.m_title);
			}
			#endregion

			#region Horizontal scroll bars
			HandleHorizontalScrollBarsDeviceButtonUp(eventArguments, eventType, isChartFocused, ref noneOfUserInteractiveObjectsWasIdleOfActive, ref userInteractiveObjectWasActive);
			#endregion

			#region Vertical scroll bars
			HandleVerticalScrollBarsDeviceButtonUp(eventArguments, eventType, isChartFocused, ref noneOfUserInteractiveObjectsWasIdleOfActive, ref userInteractiveObjectWasActive);
			#endregion

			#region Legend box
			if (m_legendBox3DPie != null && m_legendBox3DPie.m_bVisible && m_legendBox3DPie.m_bUserInteraction)
			{
				if (iMouseX >= m_legendBox3DPie.m_rectLegendBox.X && iMouseX <= m_legendBox3DPie.m_rectLegendBox.Right && iMouseY >= m_legendBox3DPie.m_rectLegendBox.Y && iMouseY <= m_legendBox3DPie.m_rectLegendBox.Bottom)
				{
					m_legendBox3DPie.m_seriesVisibleStateChanged = null;
					m_legendBox3DPie.m_seriesTitleMouseStateChanged = null;

					if (m_legendBox3DPie.m_bShowCheckboxes && m_listPieItems != null)
					{
						IList<PieSlice> items = m_listPieItems;
						foreach (PieSlice slice in items ?? Array.Empty<PieSlice>())
						{
							if (((LegendBoxObject)slice).HandleButtonUpCheckBoxAndTitle(iMouseX, iMouseY, m_legendBox3DPie, this))
							{
								// A checkbox release that changed the visible state also flips the
								// slice's m_bExplode flag.
								if (m_legendBox3DPie.m_seriesVisibleStateChanged != null)
								{
									slice.m_bExplode = !slice.m_bExplode;
								}
								return true;
							}
						}
					}
					else if (m_listPieItems != null)
					{
						IList<PieSlice> items = m_listPieItems;
						foreach (PieSlice slice in items ?? Array.Empty<PieSlice>())
						{
							if (((LegendBoxObject)slice).HandleButtonUpTitle(iMouseX, iMouseY, m_legendBox3DPie, this))
							{
								return true;
							}
						}
					}
				}

				HandleDeviceButtonUpOnLegendBoxScrollBars(m_legendBox3DPie, eventArguments, eventType, isChartFocused, ref noneOfUserInteractiveObjectsWasIdleOfActive, ref userInteractiveObjectWasActive);
				HandleDeviceButtonUpAction(eventArguments, eventType, isChartFocused, ref noneOfUserInteractiveObjectsWasIdleOfActive, ref userInteractiveObjectWasActive, m_legendBox3DPie);
			}
			#endregion

			#region Annotations
			int iCount = m_listAnnotations != null ? m_listAnnotations.Count : 0;
			if (0 < iCount)
			{
				for (int i = iCount - 1; 0 <= i; i--)
				{
					Annotation3DPie annotation = m_listAnnotations[i];

					HandleDeviceButtonUpAction(eventArguments, eventType, isChartFocused, ref noneOfUserInteractiveObjectsWasIdleOfActive, ref userInteractiveObjectWasActive, annotation);
				}
			}
			#endregion

			#region Titles
			if (m_listPieItems != null)
			{
				IList<PieSlice> items = m_listPieItems;
				foreach (PieSlice slice in items ?? Array.Empty<PieSlice>())
				{
					SeriesTitle3D title = slice.m_title;

					HandleDeviceButtonUpAction(eventArguments, eventType, isChartFocused, ref noneOfUserInteractiveObjectsWasIdleOfActive, ref userInteractiveObjectWasActive, title);
				}
			}
			#endregion

			#region Hit test area
			m_pickRay = CreatePickRay(new Vector2(iMouseX, iMouseY));
			// When the hit slice consumes the release after another object was already involved,
			// the slice is set back to idle; it takes mibMouseOn only when that is free.
			if (HitTestPieSlices(iMouseX, iMouseY, eventArguments.ButtonsState, m_pickRay) is UserInteractiveObject hitObject)
			{
				bool bEventConsumed = false;

				if (hitObject is PieSlice)
				{
					bEventConsumed = (hitObject as PieSlice).InteractiveDeviceStateChanged(eventArguments, eventType, m_pickRay, global::ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver);
				}

				if (bEventConsumed)
				{
					if (!noneOfUserInteractiveObjectsWasIdleOfActive)
					{
						SetInteractiveObjectToIdle(hitObject);
					}

					if (mibMouseOn.Item == null)
					{
						mibMouseOn.Item = hitObject;
					}

					noneOfUserInteractiveObjectsWasIdleOfActive = false;
					userInteractiveObjectWasActive = true;
				}
			}
			#endregion

			#region Always declare one hit test area inactive
			// m_listHitTestItems was just filled and sorted by HitTestPieSlices above; every hit
			// entry from index 1 on is set idle, leaving the first. With 0 or 1 hits nothing
			// changes.
			int iHitTestAreaCount = m_listHitTestItems.Count;
			if (1 < iHitTestAreaCount)
			{
				for (int i = 1; i < iHitTestAreaCount; i++)
				{
					SetInteractiveObjectToIdle(m_listHitTestItems[i].UserInteractiveObject as UserInteractiveObject);
				}
			}
			#endregion

			return userInteractiveObjectWasActive;
		}

		/// <summary>
		/// An active object in mibMouseOn (neither Idle nor IdleOver) receives the wheel first
		/// unless the camera is rotating, and it keeps the event if it stays non-idle; otherwise
		/// the base view handles the wheel.
		/// </summary>
		public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
		{
			bool isChartFocused = !m_bUserInteractiveDeviceIsOverGraph;

			#region Active user interactive object action

			if (!m_bRotationInProgress)
			{
				if (mibMouseOn.Item is UserInteractiveObject activeIdle)
				{
					if (activeIdle.m_interactionState != UserInteractiveObject.InteractionState.IdleOver && activeIdle.m_interactionState != UserInteractiveObject.InteractionState.Idle)
					{
						activeIdle.InteractiveDeviceStateChanged(eventArguments, UserInteractiveDeviceEventType.WheelScrolled, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, isChartFocused, false);

						if (activeIdle.m_interactionState != UserInteractiveObject.InteractionState.Idle)
						{
							return true;
						}
					}
				}
			}

			#endregion

			#region Other actions
			if (base.WheelScrolled(eventArguments, chart))
			{
				return true;
			}
			#endregion

			return false;
		}


		/// <summary>
		/// Only slices are handled here, receiving the current m_pickRay; every other object goes
		/// to the base version. Whether the move is consumed then depends on the slice's resulting
		/// state.
		/// </summary>
		internal override bool HandleDeviceMoveAction(
			UserInteractiveDeviceEventArgs eventArguments,
			UserInteractiveDeviceEventType eventType,
			UserInteractiveObject interactiveObject,
			global::ElvaRo.Common.InternalEnums.PositionOverStatus drawData
		)
		{
			bool consumed = false;

			if (interactiveObject is PieSlice)
			{
				(interactiveObject as PieSlice).InteractiveDeviceStateChanged(eventArguments, eventType, m_pickRay, drawData);
			}
			else
			{
				return base.HandleDeviceMoveAction(eventArguments, eventType, interactiveObject, drawData);
			}

			// The move is consumed, with a redraw flag, when the slice is in an active state, or
			// in IdleOver while already held in mibMouseOn; && binds tighter than ||, so the
			// mibMouseOn test applies to IdleOver only.
			if (interactiveObject == mibMouseOn.Item && interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.IdleOver ||
				interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Drag ||
				interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Resize || interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Rotate ||
				interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Selecting ||
				interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.ContextMenuSelecting ||
				interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelecting ||
				interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Selected
			   )
			{
				interactiveObject.m_bCurrentStateChanged = true;
				consumed = true;
				if (mibMouseOn.Item == null)
				{
					mibMouseOn.Item = interactiveObject;
				}
			}
			else if (interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.IdleOver || interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Release)
			{
				// In IdleOver or Release without being held, the slice claims mibMouseOn if it is
				// free and the move counts as consumed, but no redraw flag is set.
				if (mibMouseOn.Item == null)
				{
					mibMouseOn.Item = interactiveObject;
				}
				consumed = true;
			}
			else if (interactiveObject.m_interactionState == UserInteractiveObject.InteractionState.Idle && mibMouseOn.Item == interactiveObject)
			{
				// failsafe
				if (interactiveObject is AnnotationBase)
				{
					// do not nil user interactive object, it might require moving outside the chart
					if (!(interactiveObject as AnnotationBase).m_bSelected)
					{
						mibMouseOn.Item = null;
					}
				}
				else
				{
					// An idle slice held in mibMouseOn releases it.
					mibMouseOn.Item = null;
				}
			}

			return consumed;
		}

		/// <summary>
		/// After the base reset, clears the pan action and the rotation flag on the chart's
		/// m_viewPie3D.
		/// </summary>
		internal override void ResetZoomPanState()
		{
			base.ResetZoomPanState();

			m_Chart.m_viewPie3D.m_userInteractiveDeviceAction = UserInteractiveDeviceButtonAction3D.None;
			m_Chart.m_viewPie3D.m_bRotationInProgress = false;
		}


		/// <summary>
		/// Collects every slice whose IsPositionOver reports a hit, with its hit distance and
		/// button state, sorts the hits with View3D.CompareHitDistances and returns the first
		/// entry's object, or null when nothing is hit.
		/// </summary>
		internal object HitTestPieSlices(
			int x,
			int y,
			ButtonState buttonState,
			Ray ray,
			bool unused = false
		)
		{
			object obj = null;

			// The list is reused between calls and keeps its entries after returning, because
			// DeviceButtonUp reads it.
			if (m_listHitTestItems == null)
			{
				m_listHitTestItems = new List<UserInteractiveObjectHitInfo3D>(10);
			}
			else
			{
				m_listHitTestItems.Clear();
			}

			float single = -1f;

			if (m_listPieItems != null)
			{
				IList<PieSlice> items = m_listPieItems;
				foreach (PieSlice item in items ?? Array.Empty<PieSlice>())
				{
					if (item.IsPositionOver(x, y, ray, out single))
					{
						UserInteractiveObjectHitInfo3D hitTestItem3DPi = new UserInteractiveObjectHitInfo3D()
						{
							UserInteractiveObject = item,
							HitDistance = single,
							ButtonStates = buttonState
						};

						m_listHitTestItems.Add(hitTestItem3DPi);
					}
				}
			}

			if (m_listHitTestItems.Count > 0)
			{
				Comparison<UserInteractiveObjectHitInfo3D> comparison = View3D.View3D.CompareHitDistances;
				m_listHitTestItems.Sort(comparison);
				obj = m_listHitTestItems[0].UserInteractiveObject;
			}
			else
			{
				obj = null;
			}

			return obj;
		}

		/// <summary>
		/// Sets the shape of the plot area for the Pie3D chart. Refer to chart manual for further 
		/// details and code examples.
		/// </summary>
		/// <param name="size">New pie chart diameter (and depth).
		/// NOTE: specifying the size will skip auto scaling process
		/// that is normally used to fill the control area with the chart and to obey the knot settings.</param>
		public void SetPieSize(float size)
		{
			// Sizes below 1 become 1. Width and depth both take the new size, and thickness scales
			// by the width ratio: from 150 x 25 x 150, SetPieSize(300) gives a ratio of 2 and a
			// size of 300 x 50 x 300.
			if (size < 1)
			{
				size = 1;
			}
			double dWidthToHeight = size / m_dimensions.m_dWidth;

			m_dimensions.m_dWidth = size;
			m_dimensions.m_dDepth = size;

			m_dimensions.m_dHeight *= dWidthToHeight;
			OnPropertyChanged(this, this, 1024u, "");
		}

		internal override ZoomPanOptions3DBase GetZoomPanOptions()
		{
			return m_zoomPanOptions;
		}

		/// <summary>
		/// Adds outline points of each slice arc to the base points. The radius is half the smaller
		/// of width and depth, enlarged by m_dExplodePercent for exploded slices; slices with NaN
		/// or equal start and end angles are skipped.
		/// </summary>
		internal override List<Vector3> GetZoomToFitPoints()
		{
			List<Vector3> list = base.GetZoomToFitPoints();

			float x = (float)m_dimensions.m_dWidth;
			float y = (float)m_dimensions.m_dHeight;
			float z = (float)m_dimensions.m_dDepth;
			float r = x / 2f;
			float r2 = z / 2f;
			float radius = r < r2 ? r : r2;
			// Adding halfPi maps angle rad to (sin(rad + pi/2), cos(rad + pi/2)) in the XZ plane;
			// at rad 0 this is about (1, 0), so the arc starts on the +X side.
			double halfPi = MathRoutines.DegreesAsRadians(90);
			double arcPieceRad = 0.17453292519943295;
			for (int i = 0; m_listPieItems != null && i < m_listPieItems.Count; i++)
			{
				if (!double.IsNaN(m_listPieItems[i].m_dAngleStart) && !double.IsNaN(m_listPieItems[i].m_dAngleEnd) && m_listPieItems[i].m_dAngleStart != m_listPieItems[i].m_dAngleEnd)
				{
					float rx2 = radius;
					if (m_listPieItems[i].m_bExplode)
					{
						rx2 += (float)(radius * m_dExplodePercent / 100.0);
					}
					double rad = m_listPieItems[i].m_dAngleStart;
					double targetRad = m_listPieItems[i].m_dAngleEnd;
					// Worked count: an arc of 0.5 rad gives (int)(0.5 / 0.1745...) = 2, and the
					// do-while runs count + 1 = 3 times, adding a top and bottom point each time,
					// so 6 points at heights +y/2 and -y/2. Even a tiny arc adds one pair.
					int count = (int)(MathRoutines.AngleDiffRad(rad, targetRad) / arcPieceRad);
					do
					{
						float px = (float)Math.Sin((double)rad + halfPi);
						float pz = (float)Math.Cos((double)rad + halfPi);
						list.Add(new Vector3(px * rx2, y / 2, pz * rx2));
						list.Add(new Vector3(px * rx2, -y / 2, pz * rx2));
						rad += arcPieceRad;
					} while (--count >= 0);
				}
			}
			return list;
		}

		#region Events

		/// <summary>
		/// Delegate for CameraViewChanged event.
		/// </summary>
		/// <param name="newCameraViewPoint">New camera view point</param>
		/// <param name="view">Current view</param>
		/// <param name="chart">Current chart</param>
		[Description("Delegate for CameraViewChanged event")]
		public delegate void CameraViewChangedHandler(Camera3D newCameraViewPoint, ViewPie3D view, LightningChart chart);

		/// <summary>
		/// Camera viewpoint has changed.
		/// </summary>
		[Description("Camera viewpoint has changed")]
		public event CameraViewChangedHandler CameraViewChanged
		{
			// The combined delegate is published with Interlocked.CompareExchange; if another
			// thread changed the field in between, the loop retries with the newer value, so no
			// concurrent subscription is lost.
			add
			{
				CameraViewChangedHandler cameraViewChanged = m_cameraViewChanged;
				CameraViewChangedHandler previous;
				do
				{
					previous = cameraViewChanged;
					CameraViewChangedHandler cameraViewChanged1 = (CameraViewChangedHandler)Delegate.Combine(previous, value);
					cameraViewChanged = Interlocked.CompareExchange<CameraViewChangedHandler>(ref m_cameraViewChanged, cameraViewChanged1, previous);
				}
				while (cameraViewChanged != previous);
			}
			// Same retry loop as add, using Delegate.Remove.
			remove
			{
				CameraViewChangedHandler cameraViewChanged = m_cameraViewChanged;
				CameraViewChangedHandler previous;
				do
				{
					previous = cameraViewChanged;
					CameraViewChangedHandler cameraViewChanged1 = (CameraViewChangedHandler)Delegate.Remove(previous, value);
					cameraViewChanged = Interlocked.CompareExchange<CameraViewChangedHandler>(ref m_cameraViewChanged, cameraViewChanged1, previous);
				}
				while (cameraViewChanged != previous);
			}
		}

		/// <summary>
		/// Delegate for DimensionsChanged event.
		/// </summary>
		/// <param name="newWidth">New width</param>
		/// <param name="newHeight">New height</param>
		/// <param name="newDepth">New depth</param>
		/// <param name="view">Current view</param>
		/// <param name="chart">Current chart</param>
		[Description("Delegate for DimensionsChanged event")]
		public delegate void DimensionsChangedHandler(double newWidth, double newHeight, double newDepth, ViewPie3D view, LightningChart chart);

		/// <summary>
		/// Dimensions have changed.
		/// </summary>
		[Description("Dimensions have changed")]
		public event DimensionsChangedHandler DimensionsChanged
		{
			// Same compare-exchange retry pattern as the CameraViewChanged accessors.
			add
			{
				DimensionsChangedHandler dimensionsChanged = m_dimensionsChanged;
				DimensionsChangedHandler previous;
				do
				{
					previous = dimensionsChanged;
					DimensionsChangedHandler dimensionsChanged1 = (DimensionsChangedHandler)Delegate.Combine(previous, value);
					dimensionsChanged = Interlocked.CompareExchange<DimensionsChangedHandler>(ref m_dimensionsChanged, dimensionsChanged1, previous);
				}
				while (dimensionsChanged != previous);
			}

			// Same retry loop as add, using Delegate.Remove.
			remove
			{
				DimensionsChangedHandler dimensionsChanged = m_dimensionsChanged;
				DimensionsChangedHandler previous;
				do
				{
					previous = dimensionsChanged;
					DimensionsChangedHandler dimensionsChanged1 = (DimensionsChangedHandler)Delegate.Remove(previous, value);
					dimensionsChanged = Interlocked.CompareExchange<DimensionsChangedHandler>(ref m_dimensionsChanged, dimensionsChanged1, previous);
				}
				while (dimensionsChanged != previous);
			}
		}
		#endregion

		/// <summary>
		/// NonSerialized fields must be initialized in this method.
		/// </summary>
		/// <param name="context"></param>
		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// Only the lock object is rebuilt here; the hit-test list is created on the first hit
			// test.
			m_syncRoot = new Object();
		}

		/// <summary>
		/// Camera changes leave cached pie geometry in place, while any other sender frees it. The
		/// base always receives this view as the sender, whatever was passed in.
		/// </summary>
		internal override void OnPropertyChanged(object sender, object data, uint flags, string propertyName)
		{
			if (!(sender is Camera3D))
			{
				FreePieDrawData();
			}
			base.OnPropertyChanged(this, data, flags, propertyName);
		}

		/// <summary>
		/// Reparents zoom-pan options, material, legend box, slices and annotations and ORs their
		/// results. A changed annotation count also reports a change and is recorded; a changed
		/// slice count reports a change but leaves m_iPieItemCount for UpdatePieItemCount.
		/// </summary>
		internal override bool SetNewParent(IChartNodeInt owner)
		{
			bool changed = base.SetNewParent(owner);

			if (m_zoomPanOptions != null)
			{
				changed |= m_zoomPanOptions.SetNewParent(this);
			}

			if (m_material != null)
			{
				changed |= m_material.SetNewParent(this);
			}

			if (m_legendBox3DPie != null)
			{
				changed |= m_legendBox3DPie.SetNewParent(this);
			}

			if (m_listPieItems != null)
			{
				IList<PieSlice> items = m_listPieItems;
				foreach (PieSlice slice in items ?? Array.Empty<PieSlice>())
				{
					if (slice != null)
					{
						changed |= slice.SetNewParent(this);
					}
				}
			}

			if (m_listAnnotations != null)
			{
				IList<Annotation3DPie> items = m_listAnnotations;
				foreach (Annotation3DPie annotation in items ?? Array.Empty<Annotation3DPie>())
				{
					if (annotation != null)
					{
						changed |= annotation.SetNewParent(this);
					}
				}
			}

			int annotationCount = m_listAnnotations != null ? m_listAnnotations.Count : 0;
			if (m_iAnnotationCount != annotationCount)
			{
				changed = true;
				m_iAnnotationCount = annotationCount;
			}

			if (m_iPieItemCount != (m_listPieItems != null ? m_listPieItems.Count : 0))
			{
				changed = true;
			}

			return changed;
		}

		/// <summary>
		/// Raised through the chart with arguments in the delegate's order: camera, this view, and
		/// the parent as the chart.
		/// </summary>
		protected override void RaiseCameraViewChangedEvent()
		{
			if (m_cameraViewChanged != null)
			{
				m_Chart.RaiseChartEvent(m_cameraViewChanged, new object[] { this.m_camera, this, m_Parent });
			}
		}

		protected override void RaiseDimensionsChangedEvent()
		{
			if (m_dimensionsChanged != null)
			{
				// Arguments follow the delegate's order: width, height, depth, this view, then the
				// parent.
				m_Chart.RaiseChartEvent(m_dimensionsChanged, new object[] { m_dimensions.m_dWidth, m_dimensions.m_dHeight, m_dimensions.m_dDepth, this, m_Parent });
			}
		}

		/// <summary>
		/// Records the current slice count, treating a null list as 0, and returns whether it
		/// differs from the previous record; a second call with no list change returns false.
		/// </summary>
		internal bool UpdatePieItemCount()
		{
			int pieItemCount = m_listPieItems != null ? m_listPieItems.Count : 0;
			bool changed = !(m_iPieItemCount == pieItemCount);
			m_iPieItemCount = pieItemCount;

			return changed;
		}

		/// <summary>
		/// Disposes the texture of each annotation's bitmap fill, where there is one.
		/// </summary>
		internal void RefreshAnnotationBitmapFills()
		{
			if (m_listAnnotations != null)
			{
				IList<Annotation3DPie> items = m_listAnnotations;
				foreach (Annotation3DPie annotation in items ?? Array.Empty<Annotation3DPie>())
				{
					if (annotation.m_fill != null && annotation.m_fill.m_bitmapFill != null)
					{
						annotation.m_fill.m_bitmapFill.DisposeTexture();
					}
				}
			}
		}

		/// <summary>
		/// The projection scaling is recalculated for the new size before cached pie data is freed.
		/// </summary>
		internal override void SetViewSize(int width, int height)
		{
			base.SetViewSize(width, height);

			CalcCameraProjectionScaling();
			FreePieDrawData();
		}

		/// <summary>
		/// Returns null unless the parent is a LightningChart. Entries are measured into a
		/// LegendBoxPie3DLayout, rows and columns are derived for the horizontal or vertical mode,
		/// and then taweo.rblmb fills the layout's X, Y, Width and Height from those counts and
		/// sizes.
		/// </summary>
		internal global::LegendBoxPie3DLayout CalculateLegendBoxLayout(float scale, LightningChart.MeasureTextHandler font)
		{
			LightningChart chart = m_Parent as LightningChart;
			if (chart == null)
			{
				return null;
			}
			LegendBoxBase legendBox = this.m_legendBox3DPie;
			int maxTitleHeight = 0;
			// maxTitleHeight ends as the text height measured for m_fontSeriesTitle, or stays 0
			// when the list is empty.
			foreach (PieSlice slice in m_listPieItems)
			{
				int width = global::LegendBoxLayout.MeasureTextHeight(m_legendBox3DPie.m_fontSeriesTitle, font);
				if (maxTitleHeight < width)
				{
					maxTitleHeight = width;
				}
			}
			global::LegendBoxPie3DLayout layout = new global::LegendBoxPie3DLayout(m_legendBox3DPie, font, scale, maxTitleHeight);
			// Horizontal modes put every shown entry in one row of columns ColumnWidth wide, taken
			// from layout.Scale after measuring. Row span wraps when the total exceeds
			// chart.rbixd: with width 100, 10 entries and rbixd 400, RowCount = ceil(1000 / 400) =
			// 3, ColumnCount = floor(10 / 3) = 3, and because 3 x 3 < 10 RowCount grows to 4.
			if (legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
			{
				int entryCount = 0;
				if (m_listPieItems != null)
				{
					IList<PieSlice> items = m_listPieItems;
					foreach (PieSlice item in items ?? Array.Empty<PieSlice>())
					{
						ElvaRo.WPF.Charting.Titles.SeriesTitle3DBase title = item.m_title;

						// Only slices with m_bShowInLegendBox set are counted and measured.
						if (item.m_bShowInLegendBox)
						{
							entryCount++;
							ViewBase.MeasureLegendEntry(font, legendBox, layout, title.m_strTitleText);
						}
					}
				}

				layout.ColumnWidth = (int)layout.Scale;
				layout.ColumnCount = entryCount;
				layout.RowCount = 1;
				if (layout.ColumnWidth * entryCount > chart.rbixd && legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
				{
					layout.RowCount = (int)Math.Ceiling(layout.ColumnWidth * (float)entryCount / chart.rbixd);
					if (layout.RowCount > entryCount)
					{
						layout.RowCount = entryCount;
					}
					layout.ColumnCount = (int)Math.Floor(entryCount / (float)layout.RowCount);
					if (0 < layout.ColumnCount)
					{
						while (layout.ColumnCount * layout.RowCount < entryCount)
						{
							layout.RowCount++;
						}
					}
				}
			}
			else if ((legendBox.m_layout == LegendBoxLayout.Vertical) || (legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan))
			{
				// Vertical modes add each shown entry's RowHeight to a total. Column span splits
				// when that total exceeds chart.rbixc: 30 rows of 20 (600) with rbixc 250 give
				// ColumnCount = ceil(600 / 250) = 3 and RowCount = 600 / 3 / 20 = 10, and 3 x 10
				// already covers 30 rows, so no column is added.
				int totalEntryHeight = 0;
				if (m_listPieItems != null)
				{
					IList<PieSlice> items = m_listPieItems;
					foreach (PieSlice slice2 in items ?? Array.Empty<PieSlice>())
					{
						ElvaRo.WPF.Charting.Titles.SeriesTitle3DBase title2 = slice2.m_title;

						if (slice2.m_bShowInLegendBox)
						{
							ViewBase.MeasureLegendEntry(font, legendBox, layout, title2.m_strTitleText);
							totalEntryHeight += layout.RowHeight;
						}
					}
				}
				// Checkboxes widen the column by the box size plus twice its border width.
				if (legendBox.m_bShowCheckboxes)
				{
					layout.Scale += legendBox.m_iCheckBoxSize + legendBox.m_iCheckBoxBorderWidth * 2;
				}
				int totalHeight = totalEntryHeight;
				// The column is never narrower than layout.ScrollOffset.
				layout.ColumnWidth = Math.Max((int)layout.Scale, layout.ScrollOffset);
				layout.RowCount = (int)(totalHeight / (float)layout.RowHeight);
				if (totalHeight > chart.rbixc && legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
				{
					layout.ColumnCount = (int)Math.Ceiling(totalHeight / (float)chart.rbixc);
					layout.RowCount = (int)(totalHeight / (float)layout.ColumnCount / layout.RowHeight);
					if (0 < layout.RowCount)
					{
						while (layout.ColumnCount * layout.RowCount < totalHeight / layout.RowHeight)
						{
							layout.ColumnCount++;
						}
					}
				}
			}
			taweo.rblmb(chart, m_legendBox3DPie, layout.ColumnCount, layout.ColumnWidth, layout.RowCount, layout.RowHeight, out layout.X, out layout.Y, out layout.Width, out layout.Height, layout.Padding);
			return layout;
		}

		/// <summary>
		/// Returns a fixed name that does not depend on any chart state.
		/// </summary>
		public override string ToString()
		{
			return "ViewPie3D";
		}
	}
}
