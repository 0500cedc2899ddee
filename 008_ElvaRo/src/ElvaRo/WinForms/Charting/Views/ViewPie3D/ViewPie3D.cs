/*
 * Holds and drives a 3D pie chart view: the slice list, the annotations, the material, the legend
 * box, the zoom and pan options and the events that report camera and size changes. Both
 * constructors end in Construct, which builds the owned parts and the default lights. Property
 * setters clamp their values and then call ExecPropertyChanged, which frees the cached pie images
 * unless the sender is a Camera3D. The pointer handlers offer each event to candidates in a fixed
 * order: the chart title, the scrollbars, the legend box, the annotations from last to first, the
 * slice titles, and then the slice hit by a pick ray. The first candidate that handles the event
 * ends the search. These handlers share m_pickRay, the ray-cast hit list and the HighlightedItem
 * slot, so the ray cast has to run before a slice is asked about the ray.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WinForms.Charting.Views.ViewPie3D;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Titles;
using FreeDrawDataReason = ElvaRo.Common.InternalEnums.FreeDrawDataReason; // the view frees with the core reason


namespace ElvaRo.WinForms.Charting.Views.ViewPie3D
{
	/// <summary>
	/// 3D pie view class.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(ExpandableObjectConverter))]
	[Description("3D pie view class.")]
	public class ViewPie3D : View3DBase
	{
		// The reason handed to the last SetFreeDrawDataLevel (m_freeDrawDataReason).
		[NonSerialized]
		internal FreeDrawDataReason m_freeDrawDataLevel;

		/// <summary>
		/// Delegate for CameraViewChanged event
		/// </summary>
		[Description("Delegate for CameraViewChanged event")]
		public delegate void CameraViewChangedHandler(
			Camera3D newCameraViewPoint,
			ViewPie3D view,
			LightningChart chart
			);
		/// <summary>
		/// Delegate for DimensionsChanged event
		/// </summary>
		[Description("Delegate for DimensionsChanged event")]
		public delegate void DimensionsChangedHandler(
			double newWidth, double newHeight, double newDepth,
			ViewPie3D view,
			LightningChart chart
			);

		#region Fields

		/// <summary>
		/// Pie dimensions X.
		/// </summary>
		internal const float PieDimensionsX = 150f;
		/// <summary>
		/// Pie dimensions Y.
		/// </summary>
		internal const float PieDimensionsY = 25f;
		/// <summary>
		/// Pie dimensions Z.
		/// </summary>
		internal const float PieDimensionsZ = 150f;

		/// <summary>
		/// Style.
		/// </summary>
		internal PieStyle3D m_enumPieStyle;
		/// <summary>
		/// Pie values drawing style.
		/// </summary>
		internal PieTitleStyle m_titlesStyle;
		/// <summary>
		/// Pie start angle (degrees).
		/// </summary>
		internal double m_dStartAngle = 0.0;
		/// <summary>
		/// Explode percents.
		/// </summary>
		internal double m_dExplodePercent = 10.0;
		/// <summary>
		/// Donut inner diameter, percents.
		/// </summary>
		internal double m_dDonutInnerPercent = 50.0;
		/// <summary>
		/// Numeric titles number formatting string.
		/// </summary>
		internal string m_strTitlesNumberFormat = "0";
		/// <summary>
		/// Rounding percentage.
		/// </summary>
		internal double m_dRoundingPercentage = 5.0;
		/// <summary>
		/// Material.
		/// </summary>
		internal MaterialPie3D m_material;
		/// <summary>
		/// Legend box.
		/// </summary>
		internal LegendBoxPie3D m_legendBox3DPie;
		/// <summary>
		/// Lighting scheme
		/// </summary>
		internal LightingScheme m_lightingScheme = LightingScheme.DirectionalFromCamera;

		#region ZoomPanOptions
		/// <summary>
		/// 3D zoomAndPan management
		/// </summary>
		internal ZoomPanOptionsPie3D m_zoomPanOptions;
		#endregion

		/// <summary>
		/// Items.
		/// </summary>
		internal PieSliceList
			m_listPieItems = new PieSliceList();
		/// <summary>
		/// Annotations.
		/// </summary>
		internal Annotation3DPieList
			m_listAnnotations = new Annotation3DPieList();

		/// <summary>
		/// Slice count last stored by UpdateValueCount. ChangeParentChartNode reports a change
		/// while the list's count differs from it, but never updates it.
		/// </summary>
		[NonSerialized]
		internal int m_iPieItemCount = 0;
		/// <summary>
		/// Sum of the absolute values of all non-null slices, with NaN values skipped.
		/// UpdateValuesSum rebuilds it under the thread lock. For example, values 40, -10 and NaN
		/// give 50.
		/// </summary>
		[NonSerialized]
		internal double m_dValuesSum = 0;
		/// <summary>
		/// Annotation count seen by the last ChangeParentChartNode call. A different count makes
		/// that call report a change and store the new count.
		/// </summary>
		[NonSerialized]
		private int m_CachedMaximumAnnotationCount = 0;
		/// <summary>
		/// Lock object for UpdateValuesSum. It is not serialized, so Construct and OnDeserialized
		/// both create it. A lock statement on a null reference throws.
		/// </summary>
		[NonSerialized]
		private object m_CalculateValueSumsThreadLock;
		/// <summary>
		/// Hits from the latest GetRayCastUserInteractableObjectOver call, sorted so that index 0
		/// holds the picked slice. The list is reused and cleared on each ray cast. DeviceButtonUp
		/// sets every entry from index 1 on back to idle.
		/// </summary>
		[NonSerialized]
		private List<ObjectDistance> m_listSortingObjectsDistances;
		/// <summary>
		/// Subscribers of CameraViewChanged. The field is not serialized, so it is null after
		/// deserialization.
		/// </summary>
		[NonSerialized]
		private CameraViewChangedHandler m_CameraViewChangedHandler;
		/// <summary>
		/// Subscribers of DimensionsChanged, also not serialized.
		/// </summary>
		[NonSerialized]
		private DimensionsChangedHandler m_DimensionsChangedHandler;

		#endregion

		#region Construction and destruction

		/// <summary>
		/// Constructor.
		/// </summary>
		public ViewPie3D(LightningChart owner)
			: base(owner)
		{
			// The base constructor has already run when Construct builds the material, legend box,
			// zoom options and lights. Both constructors share that sequence.
			Construct();
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public ViewPie3D()
			: base()
		{
			#region Properties
			// These assignments set the same values as the field initializers above, before
			// Construct runs.
			this.m_dExplodePercent = 10.0;
			this.m_dDonutInnerPercent = 50.0;
			this.m_strTitlesNumberFormat = "0";
			this.m_dRoundingPercentage = 5.0;
			this.m_lightingScheme = LightingScheme.DirectionalFromCamera;
			this.m_listPieItems = new PieSliceList();
			this.m_listAnnotations = new Annotation3DPieList();
			#endregion

			Construct();
		}

		/// <summary>
		/// Dispose
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Owned children are disposed only when disposing is true. The sorting list is only
			// cleared, because its entries refer to slices that are disposed through
			// m_listPieItems.
			if (disposing)
			{
				if (this.m_material != null)
				{
					this.m_material.Dispose();
				}
				if (this.m_legendBox3DPie != null)
				{
					this.m_legendBox3DPie.Dispose();
				}
				if (this.m_listAnnotations != null)
				{
					this.m_listAnnotations.DisposeAllAndClear();
				}
				if (this.m_listSortingObjectsDistances != null)
				{
					this.m_listSortingObjectsDistances.Clear();
				}
				if (this.m_listPieItems != null)
				{
					this.m_listPieItems.DisposeAllAndClear();
				}
				if (this.m_zoomPanOptions != null)
				{
					this.m_zoomPanOptions.Dispose();
				}
			}

			// These three references are dropped whether or not disposing is true. The two lists
			// keep their now-empty instances.
			this.m_material = null;
			this.m_legendBox3DPie = null;
			this.m_zoomPanOptions = null;
			base.Dispose(disposing);
		}
		private void Construct()
		{
			#region Initialize currently not serialized variables
			// The lock is created first because the members built below may lead to
			// UpdateValuesSum.
			this.m_CalculateValueSumsThreadLock = new object();
			#endregion

			// CreateMaterial and CreateLegendBox dispose any instance they replace.
			// CreateZoomPanOptions does not.
			CreateMaterial();
			CreateLegendBox();
			CreateZoomPanOptions();

			// The inherited light list is disposed and replaced by a new list filled from
			// CreateDefaultLights.
			m_listLights.DisposeAllAndClear();
			m_listLights = new Light3DList();
			m_listLights.AddRange(CreateDefaultLights());
		}

		private void CreateMaterial()
		{
			// A material that already exists is disposed before the new one, owned by this view,
			// replaces it.
			if (m_material != null)
			{
				m_material.Dispose();
			}

			this.m_material = new MaterialPie3D(this);
		}

		private void CreateLegendBox()
		{
			// The same replace-and-dispose step as CreateMaterial, here for the legend box.
			if (m_legendBox3DPie != null)
			{
				m_legendBox3DPie.Dispose();
			}

			this.m_legendBox3DPie = new LegendBoxPie3D(this);
		}

		/// <summary>
		/// Create and set camera
		/// </summary>
		protected override void CreateCamera()
		{
			base.CreateCamera();

			// This runs after base.CreateCamera, so the pie perspective preset overrides the
			// camera settings made by the base.
			this.m_camera.UpdateViewParameters(PredefinedCamera.PiePerspective); // SetPredefinedCameraWithoutRefresh
		}

		/// <summary>
		/// Create dimensions
		/// </summary>
		protected override void CreateDimensions()
		{
			// Default size is 150 wide, 25 high and 150 deep. The height is the pie thickness (see
			// Thickness). SetPieSize keeps the width equal to the depth.
			this.m_dimensions = new SizeDoubleXYZ(this, ViewPie3D.PieDimensionsX, ViewPie3D.PieDimensionsY, ViewPie3D.PieDimensionsZ);
		}

		private void CreateZoomPanOptions()
		{
			// No previous instance is disposed here.
			this.m_zoomPanOptions = new ZoomPanOptionsPie3D(this);
		}

		/// <summary>
		/// Sets the material.
		/// </summary>
		/// <param name="value"></param>
		private void SetMaterial(MaterialPie3D value)
		{
			// A non-null material is re-parented to this view. A null one is replaced by a fresh
			// default only while m_bReferenceValidOpenForUse is set; otherwise the field stays
			// null.
			this.m_material = value;

			if (this.m_material != null)
			{
				this.m_material.ChangeParentChartNode(this);
			}
			else if (m_bReferenceValidOpenForUse)
			{
				CreateMaterial();
			}
		}

		private void SetLegendBox3DPie(LegendBoxPie3D value)
		{
			// Unlike SetMaterial, a null legend box is stored as null. wsnvz then returns null,
			// and the legend steps that check the field are skipped.
			this.m_legendBox3DPie = value;

			if (this.m_legendBox3DPie != null)
			{
				this.m_legendBox3DPie.ChangeParentChartNode(this);
			}
		}

		/// <summary>
		/// Sets the 3D interactive options.
		/// </summary>
		/// <param name="zoomPanOptions">The 3D interactive options.</param>
		private void SetZoomPanOptions(ZoomPanOptionsPie3D zoomPanOptions)
		{
			// Same rule as SetMaterial: null is replaced by a new instance only while
			// m_bReferenceValidOpenForUse is set.
			this.m_zoomPanOptions = zoomPanOptions;

			if (this.m_zoomPanOptions != null)
			{
				this.m_zoomPanOptions.ChangeParentChartNode(this);
			}
			else if (m_bReferenceValidOpenForUse)
			{
				CreateZoomPanOptions();
			}
		}

		#endregion

		#region Enums

		#endregion

		#region Delegates and events

		/// <summary>
		/// Camera viewpoint has changed
		/// </summary>
		[Description("Camera viewpoint has changed")]
		public event CameraViewChangedHandler CameraViewChanged
		{
			add
			{
				// Subscribers are combined into m_CameraViewChangedHandler, which
				// RaiseCameraViewChangedEvent reads.
				m_CameraViewChangedHandler = (CameraViewChangedHandler)Delegate.Combine(m_CameraViewChangedHandler, value);
			}
			remove
			{
				m_CameraViewChangedHandler = (CameraViewChangedHandler)Delegate.Remove(m_CameraViewChangedHandler, value);
			}
		}
		/// <summary>
		/// DimensionsChanged event
		/// </summary>
		[Description("Dimensions have changed")]
		public event DimensionsChangedHandler DimensionsChanged
		{
			add
			{
				// Subscribers are combined into m_DimensionsChangedHandler, which
				// RaiseDimensionsChangedEvent reads.
				m_DimensionsChangedHandler = (DimensionsChangedHandler)Delegate.Combine(m_DimensionsChangedHandler, value);
			}
			remove
			{
				m_DimensionsChangedHandler = (DimensionsChangedHandler)Delegate.Remove(m_DimensionsChangedHandler, value);
			}
		}

		/// <summary>
		/// Method that is called during deserialization.
		/// Can be used to deserialize non serializable member variables.
		/// </summary>
		/// <param name="context">StreamingContext</param>
		[OnDeserialized]
		protected void OnDeserialized(StreamingContext context)
		{
			// Non-serialized fields come back as null after deserialization. The lock is recreated
			// here so UpdateValuesSum has an object to lock on.
			this.m_CalculateValueSumsThreadLock = new object();
		}

		/// <summary>
		/// Raises the CameraViewChanged event.
		/// </summary>
		protected override void RaiseCameraViewChangedEvent()
		{
			// Nothing happens with no subscribers. Otherwise the chart's RaiseChartEvent gets the
			// handler and the arguments in the delegate's order: camera, this view and m_Parent.
			if (m_CameraViewChangedHandler != null)
			{
				m_Chart.RaiseChartEvent(m_CameraViewChangedHandler, new object[] { m_camera, this, m_Parent });
			}
		}

		/// <summary>
		/// Raises the DimensionsChanged event.
		/// </summary>
		protected override void RaiseDimensionsChangedEvent()
		{
			if (m_DimensionsChangedHandler != null)
			{
				// Width, height and depth are read when the event is raised, so handlers see the
				// values after the change.
				m_Chart.RaiseChartEvent(m_DimensionsChangedHandler, new object[] { m_dimensions.m_dWidth, m_dimensions.m_dHeight, m_dimensions.m_dDepth, this, m_Parent });
			}
		}
		#endregion

		#region Properties

		/// <summary>
		/// Pie draw style.
		/// </summary>
		[Description("3D pie draw style.")]
		public PieStyle3D Style
		{
			get
			{
				return this.m_enumPieStyle;
			}
			set
			{
				this.m_enumPieStyle = value;
				// Most setters here pass 1024 as the property code. TitlesStyle,
				// TitlesNumberFormat and ZoomPanOptions pass 0.
				ExecPropertyChanged(this, this, 1024, "");
			}
		}

		/// <summary>
		/// Explode percent.
		/// </summary>
		[Description("Explode percent.")]
		public double ExplodePercents
		{
			get
			{
				return this.m_dExplodePercent;
			}
			set
			{
				// Negative values become 0 and there is no upper bound. For example, -5 is stored
				// as 0 and 250 stays 250. GetZoomToFitPoints uses this value to widen exploded
				// slices.
				this.m_dExplodePercent = value < 0.0 ? 0.0 : value;
				ExecPropertyChanged(this, this, 1024, "");
			}
		}

		/// <summary>
		/// Donut inner diameter, percents.
		/// </summary>
		[Description("Donut inner diameter, in percents.")]
		public double DonutInnerPercents
		{
			get
			{
				return this.m_dDonutInnerPercent;
			}
			set
			{
				// Clamped to the range 0 to 100: -10 becomes 0 and 120 becomes 100.
				this.m_dDonutInnerPercent = value < 0.0 ? 0.0 : 100.0 < value ? 100.0 : value;
				ExecPropertyChanged(this, this, 1024, "");
			}
		}

		/// <summary>
		/// Pie slice values.
		/// </summary>
		[Description("Pie slice values.")]
		public PieSliceList Values
		{
			get
			{
				return this.m_listPieItems;
			}
			set
			{
				// Each non-null slice in the new list is re-parented to this view. A null list is
				// replaced by an empty one, so the rest of the class can iterate it. The sum is
				// rebuilt before the change is raised.
				this.m_listPieItems = value;

				if (this.m_listPieItems != null)
				{
					foreach (PieSlice pieSlice in this.m_listPieItems)
					{
						if (pieSlice != null)
						{
							pieSlice.ChangeParentChartNode(this);
						}
					}
				}
				else
				{
					this.m_listPieItems = new PieSliceList();
				}

				UpdateValuesSum();
				ExecPropertyChanged(this, this, 1024, "");
			}
		}

		/// <summary>
		/// Pie thickness.
		/// </summary>
		[Description("Pie thickness.")]
		public double Thickness
		{
			get
			{
				return this.m_dimensions.Height;
			}
			set
			{
				// The thickness is the dimensions' height. The getter reads Height, while the
				// setter writes m_dHeight directly and clamps negative values to 0.
				this.m_dimensions.m_dHeight = value < 0.0 ? 0.0 : value;
				ExecPropertyChanged(this, this, 1024, "");
			}
		}

		/// <summary>
		/// Pie values drawing style.
		/// </summary>
		[Description("Titles style")]
		public PieTitleStyle TitlesStyle
		{
			get
			{
				return this.m_titlesStyle;
			}
			set
			{
				this.m_titlesStyle = value;
				ExecPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Numeric titles number formatting string.
		/// </summary>
		[Description("Number formatting string used when a numeric titles style is selected")]
		public string TitlesNumberFormat
		{
			get
			{
				return this.m_strTitlesNumberFormat;
			}
			set
			{
				this.m_strTitlesNumberFormat = value;
				// The format string is stored as given, without validation.
				ExecPropertyChanged(this, this, 0, "");
			}
		}

		/// <summary>
		/// Edge rounding percentage.
		/// </summary>
		[Description("Edge rounding percentage.")]
		public double Rounding
		{
			get
			{
				return this.m_dRoundingPercentage;
			}
			set
			{
				// Clamped to the range 0 to 100, the same as DonutInnerPercents.
				this.m_dRoundingPercentage = value < 0.0 ? 0.0 : 100.0 < value ? 100.0 : value;
				ExecPropertyChanged(this, this, 1024, "");
			}
		}

		/// <summary>
		/// Pie first item start angle.
		/// </summary>
		[Description("Pie first item start angle.")]
		public double StartAngle
		{
			get
			{
				return this.m_dStartAngle;
			}
			set
			{
				// Stored as given, without wrapping into a range or any other limit.
				this.m_dStartAngle = value;
				ExecPropertyChanged(this, this, 1024, "");
			}
		}

		/// <summary>
		/// Lighting scheme
		/// </summary>
		[Description("Lighting scheme.")]
		public LightingScheme LightingScheme
		{
			get
			{
				return this.m_lightingScheme;
			}
			set
			{
				this.m_lightingScheme = value;
				// The field is assigned first, and SetPredefinedLightingScheme then receives the
				// new value.
				SetPredefinedLightingScheme(this.m_lightingScheme);
				ExecPropertyChanged(this, this, 1024, "");
			}
		}

		/// <summary>
		/// Dimensions (size) of the 3D chart view.
		/// </summary>
		[Browsable(false)]
		[Description("Dimensions (size) of the 3D chart view.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override SizeDoubleXYZ Dimensions
		{
			get
			{
				// There is no setter. Thickness and SetPieSize change the size.
				return this.m_dimensions;
			}
		}

		/// <summary>
		/// List of annotations.
		/// </summary>
		[Description("List of annotations.")]
		public Annotation3DPieList Annotations
		{
			get
			{
				return this.m_listAnnotations;
			}
			set
			{
				// The same re-parenting and null-to-empty rule as the Values setter, but the value
				// sum is not touched and the change is raised with 0 as the new value.
				this.m_listAnnotations = value;

				if (this.m_listAnnotations != null)
				{
					foreach (Annotation3DPie annotation in this.m_listAnnotations)
					{
						if (annotation != null)
						{
							annotation.ChangeParentChartNode(this);
						}
					}
				}
				else
				{
					this.m_listAnnotations = new Annotation3DPieList();
				}

				ExecPropertyChanged(this, 0, 0, "");
			}
		}

		/// <summary>
		/// Material
		/// </summary>
		[Description("Pie material.")]
		public MaterialPie3D Material
		{
			get
			{
				return this.m_material;
			}
			set
			{
				// SetMaterial may put a fresh material in place of null before the change is
				// raised.
				SetMaterial(value);
				ExecPropertyChanged(this, this, 1024, "");
			}
		}

		/// <summary>
		/// Legend box.
		/// </summary>
		[Description("Pie legend box.")]
		public LegendBoxPie3D LegendBox3DPie
		{
			get
			{
				return this.m_legendBox3DPie;
			}
			set
			{
				// SetLegendBox3DPie keeps null as given before the change is raised.
				SetLegendBox3DPie(value);
				ExecPropertyChanged(this, this, 1024, "");
			}
		}

		/// <summary>
		/// Zoom, pan and rotation options.
		/// </summary>
		[Description("Zoom, pan and rotation options.")]
		public ZoomPanOptionsPie3D ZoomPanOptions
		{
			get
			{
				return this.m_zoomPanOptions;
			}
			set
			{
				// SetZoomPanOptions may create new options for null before the change is raised.
				SetZoomPanOptions(value);
				ExecPropertyChanged(this, this, 0, "");
			}
		}

		#endregion

		#region Other required public methods
		internal void UpdateValuesSum()
		{
			// bFound becomes true once any non-null slice is seen. Pie images are freed only in
			// that case, so an empty or all-null list leaves the cached images in place.
			bool bFound = false;

			lock (m_CalculateValueSumsThreadLock)
			{
				// The sum is reset and rebuilt entirely inside the lock. Each counted slice is
				// also re-parented to this view.
				m_dValuesSum = 0.0;
				if (m_listPieItems != null)
				{
					foreach (PieSlice pieSlice in m_listPieItems)
					{
						if (pieSlice != null)
						{
							pieSlice.ChangeParentChartNode(this);
							bFound = true;

							if (!double.IsNaN(pieSlice.m_dValue))
							{
								// Negative values add their magnitude, and NaN values add nothing.
								m_dValuesSum += Math.Abs(pieSlice.m_dValue);
							}
						}
					}
				}
			}

			if (bFound)
			{
				FreePieImages();
			}
		}

		internal void SetFreeDrawDataLevel(FreeDrawDataReason freeDrawDataLevel)
		{
			// The stored reason is later passed to each annotation by FreePieImages.
			// FreeDrawData() with no argument resolves to the parameterless override, which calls
			// FreePieImages.
			m_freeDrawDataLevel = freeDrawDataLevel;

			FreeDrawData();
		}

		// The legend's item groups (ViewBase.wsnvz) on LegendItemGroup: the shown slices in one untitled group.
		internal override List<LegendItemGroup> wsnvz(int legendBoxIndex)
		{
			// Without a legend box the result is null. Otherwise the slices go through LegendList
			// with an empty title before MakeLegendItemGroups receives them.
			return m_legendBox3DPie == null ? null : MakeLegendItemGroups(legendBoxIndex, 0, LegendList(m_listPieItems, string.Empty));
		}

		internal override void FreeDrawData()
		{
			// The parameterless override frees only the pie images. The overload with a reason
			// parameter frees base bitmaps and annotations instead.
			FreePieImages();
		}

		internal void FreePieImages()
		{
			// The legend box, the slices and the annotations are freed in that order. Every slice
			// is flagged m_bPropertiesChanged.
			if (this.m_legendBox3DPie != null)
			{
				this.m_legendBox3DPie.FreeDrawData();
			}
			if (m_listPieItems != null)
			{
				foreach (PieSlice pieSlice in m_listPieItems)
				{
					// The slice's mesh is disposed but its holder is kept; the draw-data flag marks the slice for
					// rebuilding (m_bDrawDataDirty, m_ddLegendIcon, m_pieDrawData).
					pieSlice.m_bPropertiesChanged = true;
					// After disposal the slice's __bitmap is set to null, so it no longer refers
					// to a disposed bitmap.
					ElvaRo.RenderingEngine.DrawData.Dispose(pieSlice.__bitmap);
					pieSlice.__bitmap = null;
					// m_pieGraphicData is disposed, but the reference is kept on the slice.
					if (pieSlice.m_pieGraphicData != null)
					{
						pieSlice.m_pieGraphicData.Dispose();
					}
				}
			}
			if (this.m_listAnnotations != null)
			{
				foreach (Annotation3DPie annotation in this.m_listAnnotations)
				{
					// Each annotation is freed with the reason last stored by
					// SetFreeDrawDataLevel.
					annotation.FreeDrawData(m_freeDrawDataLevel);
				}
			}
		}

		internal override void InvalidateDrawData(bool excludeAxisTicksAndLabels = false)
		{
			// true maps to RenderingEngineChanged and false, the default, to SizeChanged. The
			// chosen reason goes to the overload that takes a reason, not to FreePieImages.
			FreeDrawData((excludeAxisTicksAndLabels) ? FreeDrawDataReason.RenderingEngineChanged : FreeDrawDataReason.SizeChanged); // FreeAllSeriesDrawData
		}

		internal override void FreeDrawDataStackChanged()
		{

		}

		internal void FreeDrawData(FreeDrawDataReason level = FreeDrawDataReason.PropertyChanged)
		{
			// The base objects' bitmaps are freed with the given reason, then each annotation with
			// the same reason. Slice images are left to FreePieImages.
			base.FreeObjectsInternalBitmap(level); // base.FreeAnnotationsDrawData(reason)

			if (this.m_listAnnotations != null)
			{
				foreach (Annotation3DPie annotation in this.m_listAnnotations)
				{
					annotation.FreeDrawData(level);
				}
			}
		}

		/// <summary>
		/// HandleMarginsChanged
		/// </summary>
		protected override void HandleMarginsChanged()
		{
			base.HandleMarginsChanged();
		}

		/// <summary>
		/// UserInteractiveDeviceMoved
		/// </summary>
		protected override bool UserInteractiveDeviceMoved(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
		{
			// Returns false without a parent. Otherwise the base handler gets the move first, and
			// the method returns true if the base handled it.
			if (m_Parent == null)
			{
				return false;
			}

			#region If legend box exists, make sure that there is the tooltip highlighting done for the threated pie slice
			if (m_legendBox3DPie != null)
			{
				// Both legend fields are cleared on every move, before the base handler runs.
				m_legendBox3DPie.nvjhw = null; // m_seriesVisibleStateChanged (ViewBase clears the same pair)
				m_legendBox3DPie.nvjhx = null; // m_seriesTitleMouseStateChanged
			}
			#endregion

			if (!base.UserInteractiveDeviceMoved(eventArguments, eventType, chart))
			{
				// True when the pointer is not over the graph area. Every handler below receives
				// this flag.
				bool isOverMarginArea = !m_bUserInteractiveDeviceIsOverGraph;
				// The pointer position comes from the chart's lmtfd and is cast to int, which
				// drops the fractional part.
				int mouseX = (int)m_Chart.lmtfd.X;
				int mouseY = (int)m_Chart.lmtfd.Y;

				#region Checking if mouse position hasn't changed
				// Stops with false when MoveOnSameCoordinate returns true for this position.
				if (MoveOnSameCoordinate(mouseX, mouseY))
				{
					return false;
				}
				#endregion

				#region UserInteractiveObject - eveluate primary user interactive object only that was captured or last hovered
				UserInteractiveObject userInteractionObject = null;
				// While the camera is rotating, the captured object is not consulted, so
				// userInteractionObject stays null.
				if (this.m_bRotationInProgress == false)
				{
					UserInteractiveObject userInteractiveObject = m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as UserInteractiveObject;
					// An object counts as captured only in a state other than IdleOver, Idle and
					// Release, such as Drag or Resize. It gets the move first. If it does not
					// handle the move, HighlightedItem is cleared.
					if (userInteractiveObject != null && userInteractiveObject.m_eInteraction != UserInteractiveObject.InteractionState.IdleOver && userInteractiveObject.m_eInteraction != UserInteractiveObject.InteractionState.Idle && userInteractiveObject.m_eInteraction != UserInteractiveObject.InteractionState.Release)
					{
						userInteractionObject = userInteractiveObject;

						#region UserInteractiveObject - device move
						if (HandleDeviceMoveAction(eventArguments, isOverMarginArea, userInteractiveObject))
						{
							return true;
						}
						m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = null;
						#endregion
					}
					else if (userInteractiveObject != null && userInteractiveObject.m_eInteraction == UserInteractiveObject.InteractionState.Idle)
					{
						// An Idle highlighted item is dropped, so later hovers can claim
						// HighlightedItem.
						m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = null;
					}
				}
				#endregion

				#region Evaluate ViewPie3D native user interactions
				// The captured object is left out here and in later checks, so it is not offered
				// the same move twice.
				if (m_Chart.m_title.m_bVisible && m_Chart.m_title.m_bUserInteraction && m_Chart.m_title != userInteractionObject && HandleDeviceMoveAction(eventArguments, isOverMarginArea, m_Chart.m_title))
				{
					return true;
				}
				#endregion


				#region UserInteractiveObjects, that use only Scroll Bars
				#region Process scrollbars
				if (HandleHorizontalScrollBarsDeviceMove(eventArguments, isOverMarginArea, userInteractionObject))
				{
					return true;
				}
				if (HandleVerticalScrollBarsDeviceMove(eventArguments, isOverMarginArea, userInteractionObject))
				{
					return true;
				}
				#endregion

				#region Process LegendBox3DPie
				// The legend step gets the slice list's enumerator so it can relate legend entries
				// to slices.
				if (HandleMouseMovedOnLegendBox(mouseX, mouseY, m_legendBox3DPie, userInteractionObject, m_listPieItems.GetEnumerator(), eventArguments, eventType, isOverMarginArea))
				{
					return true;
				}
				#endregion

				#region Process Annotations
				// Annotations are walked from last to first, so a later annotation gets the move
				// before an earlier one. Invisible ones and the captured object are skipped. A
				// null list makes z start at -1, so the loop does not run.
				for (int z = ((m_listAnnotations != null) ? m_listAnnotations.Count : 0) - 1; z >= 0; z--)
				{
					Annotation3DPie annotation = m_listAnnotations[z];
					if (annotation.m_bVisible && annotation != userInteractionObject && HandleDeviceMoveAction(eventArguments, isOverMarginArea, annotation))
					{
						return true;
					}
				}
				#endregion

				#region Process Pie Slices
				if (m_listPieItems != null)
				{
					foreach (PieSlice pieSlice in m_listPieItems)
					{
						// Each slice title is offered the move in list order.
						if (HandleDeviceMoveAction(eventArguments, isOverMarginArea, pieSlice.m_title))
						{
							return true;
						}
					}
				}
				#endregion
				#endregion

				#region Ray for picking and raycast hits
				// The ray is kept in m_pickRay because HandleDeviceMoveAction passes it to
				// PieSlice.OnButtonLRUD.
				m_pickRay = CreatePickRay(new SharpDX.Vector2(mouseX, mouseY));
				var rayCastUserInteractionObject = GetRayCastUserInteractableObjectOver(mouseX, mouseY, eventArguments.ButtonsState, m_pickRay);
				// If the ray hits a slice, only the nearest hit gets the move. If nothing is hit,
				// every slice except the captured one is offered the move in list order.
				if (rayCastUserInteractionObject is PieSlice)
				{
					if (HandleDeviceMoveAction(eventArguments, eventType, rayCastUserInteractionObject as PieSlice, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown))
					{
						return true;
					}
				}
				else if (m_listPieItems != null)
				{
					foreach (PieSlice userInteractionableObject in m_listPieItems)
					{
						if (userInteractionableObject != userInteractionObject && HandleDeviceMoveAction(eventArguments, eventType, userInteractionableObject, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown))
						{
							return true;
						}
					}
				}
				#endregion
			}
			else
			{
				// The base handler took the move.
				return true;
			}

			return false;
		}

		/// <summary>
		/// DeviceButtonDown
		/// </summary>
		/// <param name="eventArguments">UserInteractiveDeviceEventArgs</param>
		/// <param name="eventType">UserInteractiveDeviceEventType</param>
		/// <param name="chart">LightningChart</param>
		protected override bool DeviceButtonDown(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
		{
			if (m_Parent == null)
			{
				return false;
			}

			// The base handler runs first, but its result is ignored, so the checks below always
			// run.
			base.DeviceButtonDown(eventArguments, eventType, chart);

			bool isOverMarginArea = !m_bUserInteractiveDeviceIsOverGraph;
			int mouseX = (int)m_Chart.lmtfd.X;
			int mouseY = (int)m_Chart.lmtfd.Y;

			#region ViewPie3D - native user interactions
			// The chart title is offered the press only when it is visible, interactive and also
			// allows dragging.
			if (m_Chart.m_title != null && m_Chart.m_title.m_bVisible && m_Chart.m_title.m_bUserInteraction && m_Chart.m_title.m_bAllowDragging)
			{
				if (HandleDeviceButtonDownAction(eventArguments, isOverMarginArea, m_Chart.m_title))
				{
					return true;
				}
			}
			#endregion

			#region UserInteractiveObjects - using ScrollBars
			if (HandleHorizontalScrollBarsDeviceButtonDown(eventArguments, eventType, isOverMarginArea))
			{
				return true;
			}
			if (HandleVerticalScrollBarsDeviceButtonDown(eventArguments, eventType, isOverMarginArea))
			{
				return true;
			}
			#endregion

			#region Process LegendBox
			if (m_legendBox3DPie != null && m_legendBox3DPie.m_bVisible && m_legendBox3DPie.m_bUserInteraction)
			{
				// The slices are copied into a List<LegendBoxObject>, so the legend handler gets
				// an enumerator of that element type.
				IList<LegendBoxObject> dataObject = m_listPieItems.Cast<LegendBoxObject>().ToList();
				if (HandleMouseButtonDownOnLegend(mouseX, mouseY, m_legendBox3DPie, dataObject.GetEnumerator(), eventArguments, eventType, isOverMarginArea))
				{
					return true;
				}
			}
			#endregion

			#region UserInteractiveObjects
			#region Process Annotations
			// Every annotation is offered the press, last first, with no visibility check in this
			// loop.
			int annotationCount = (m_listAnnotations != null) ? m_listAnnotations.Count : 0;
			if (annotationCount > 0)
			{
				for (int z = annotationCount - 1; z >= 0; z--)
				{
					Annotation3DPie annotation = m_listAnnotations[z];
					if (HandleDeviceButtonDownAction(eventArguments, isOverMarginArea, annotation))
					{
						return true;
					}
				}
			}
			#endregion
			#region Process Pie Slice Titles
			if (m_listPieItems != null)
			{
				foreach (PieSlice UserInteractionableObject in m_listPieItems)
				{
					if (HandleDeviceButtonDownAction(eventArguments, isOverMarginArea, UserInteractionableObject.m_title))
					{
						return true;
					}
				}
			}
			#endregion

			#region Ray for picking and raycast hits
			// Only the nearest object under the pick ray, if there is one, gets the press.
			m_pickRay = CreatePickRay(new SharpDX.Vector2(mouseX, mouseY));
			UserInteractiveObject rayCastUserInteractionObject = GetRayCastUserInteractableObjectOver(mouseX, mouseY, eventArguments.ButtonsState, m_pickRay) as UserInteractiveObject;
			if (rayCastUserInteractionObject != null)
			{
				if (HandleDeviceButtonDownAction(eventArguments, isOverMarginArea, rayCastUserInteractionObject))
				{
					return true;
				}
			}
			#endregion
			#endregion

			#region Initialize 3D Zoom and orbit
			// Each button maps to an action through m_zoomPanOptions. Both blocks below run when
			// two pressed buttons map to Rotate and Pan.
			bool leftButtonDown = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Primary);
			bool rightButtonDown = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Secondary);
			bool middleButtonDown = eventArguments.IsButtonPressed(UserInteractiveDeviceButton.Tertiary);

			if ((leftButtonDown && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3DPie.Rotate) ||
				(rightButtonDown && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3DPie.Rotate) ||
				(middleButtonDown && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3DPie.Rotate))
			{
				// The camera's target, view position, view and projection matrices and its three
				// rotation angles are recorded as they are at the press.
				RotateCamera(new Double2(mouseX, mouseY), eventArguments.PointerId); // StartRotate(new Double2(x, y), PointerId)

				m_userInteractiveDeviceLastPositionForTouch = new PointInt(mouseX, mouseY);
				m_vPanZoomStartCamTarget = new SharpDX.Vector3((float)m_camera.Target.X, (float)m_camera.Target.Y, (float)m_camera.Target.Z);
				m_vPanZoomStartCamLocation = m_camera.relativeViewPos;
				m_matPanZoomStartCamRotation = m_camera.matView;
				m_matPanZoomStartProjection = m_camera.matProjection;
				m_dCamRotationXOnStart = m_camera.RotationX;
				m_dCamRotationYOnStart = m_camera.RotationY;
				m_dCamRotationZOnStart = m_camera.RotationZ;
			}

			if ((leftButtonDown && m_zoomPanOptions.m_mouseButtonActionLeft == UserInteractiveDeviceButtonAction3DPie.Pan) ||
				(rightButtonDown && m_zoomPanOptions.m_mouseButtonActionRight == UserInteractiveDeviceButtonAction3DPie.Pan) ||
				(middleButtonDown && m_zoomPanOptions.m_mouseButtonActionMiddle == UserInteractiveDeviceButtonAction3DPie.Pan))
			{
				// Pan sets the action field and records the same start state as rotation, without
				// the rotation angles.
				m_userInteractiveDeviceAction = UserInteractiveDeviceButtonAction3D.Pan;

				m_userInteractiveDeviceLastPositionForTouch = new PointInt(mouseX, mouseY);
				m_vPanZoomStartCamTarget = new SharpDX.Vector3((float)m_camera.Target.X, (float)m_camera.Target.Y, (float)m_camera.Target.Z);
				m_vPanZoomStartCamLocation = m_camera.relativeViewPos;
				m_matPanZoomStartCamRotation = m_camera.matView;
				m_matPanZoomStartProjection = m_camera.matProjection;
			}
			#endregion

			// Starting a rotation or pan still returns false, because no object claimed the press.
			return false;
		}

		/// <summary>
		/// DeviceButtonClicked
		/// </summary>
		/// <param name="eventArguments">UserInteractiveDeviceEventArgs</param>
		/// <param name="eventType">UserInteractiveDeviceEventType</param>
		/// <param name="chart">LightningChart</param>
		protected override bool DeviceButtonClicked(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
		{
			// The base result is ignored. Each candidate processes the click itself and wins if it
			// leaves Idle. The winner becomes HighlightedItem.
			base.DeviceButtonClicked(eventArguments, eventType, chart);

			bool isOverMarginArea = !m_bUserInteractiveDeviceIsOverGraph;
			int mouseX = (int)m_Chart.lmtfd.X;
			int mouseY = (int)m_Chart.lmtfd.Y;

			#region ViewPie3D - native user interactions
			if (m_Chart.m_title.m_bVisible && m_Chart.m_title.m_bUserInteraction)
			{
				// The title claims the click when ProcessUserInteraction moves it out of Idle.
				m_Chart.m_title.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, isOverMarginArea, false);
				if (m_Chart.m_title.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
				{
					m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = m_Chart.m_title;
					return true;
				}
			}
			#endregion

			#region UserInteractiveObjects, that use only Scroll Bars
			#region Process scrollbars
			if (HandleHorizontalScrollBarsDeviceButtonClicked(eventArguments, eventType, isOverMarginArea))
			{
				return true;
			}
			if (HandleVerticalScrollBarsDeviceButtonClicked(eventArguments, eventType, isOverMarginArea))
			{
				return true;
			}
			#endregion
			#region Process LegendBox 3D Pie
			if (m_legendBox3DPie != null)
			{
				// The slices are converted to a List<LegendBoxObject>, the same as in
				// DeviceButtonDown, to give the legend handler a typed enumerator.
				if (HandleMouseButtonClickedOnLegend(mouseX, mouseY, m_legendBox3DPie, m_listPieItems.Cast<LegendBoxObject>().ToList().GetEnumerator(), eventArguments, eventType, isOverMarginArea))
				{
					return true;
				}
			}
			#endregion
			#region Process Annotations
			int annotationCount = (m_listAnnotations != null) ? m_listAnnotations.Count : 0;
			if (annotationCount > 0)
			{
				for (int z = annotationCount - 1; z >= 0; z--)
				{
					Annotation3DPie annotation = m_listAnnotations[z];
					// Annotations process the click from last to first. Each one's state
					// afterwards decides whether it claims the click.
					annotation.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, false, false);
					if (annotation.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
					{
						m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = annotation;
						// Selecting one annotation deselects every other selected one and frees
						// their draw data with reason None. A change is raised only if something
						// was actually deselected. For example, with A and B selected, a click
						// that selects C clears both and raises one change.
						if (annotation.m_bSelected)
						{
							bool somethingWasUnselected = false;
							foreach (Annotation3DPie annotation2 in m_listAnnotations)
							{
								if (annotation2 != annotation && annotation2.m_bSelected)
								{
									annotation2.m_bSelected = false;
									annotation2.FreeDrawData(FreeDrawDataReason.None);
									somethingWasUnselected = true;
								}
							}
							if (somethingWasUnselected)
							{
								ExecPropertyChanged(this, this, 0, "");
							}
						}
						// Any annotation left out of Idle ends the search, whether or not it is
						// selected.
						return true;
					}
				}
			}
			#endregion
			#region Process Pie Slices
			if (m_listPieItems != null)
			{
				foreach (PieSlice UserInteractionableObject in m_listPieItems)
				{
					// Slice titles are processed in list order, and the first one to leave Idle
					// wins.
					SeriesTitle3D title = UserInteractionableObject.m_title;
					title.ProcessUserInteraction(eventArguments, eventType, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, isOverMarginArea, false);
					if (title.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
					{
						m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = title;
						return true;
					}
				}
			}
			#endregion
			#endregion

			#region Ray for picking and raycast hits
			m_pickRay = CreatePickRay(new SharpDX.Vector2(mouseX, mouseY));
			UserInteractiveObject rayCastUserInteractionObject = GetRayCastUserInteractableObjectOver(mouseX, mouseY, eventArguments.ButtonsState, m_pickRay) as UserInteractiveObject;
			if (rayCastUserInteractionObject != null)
			{
				// Only a slice gets OnButtonLRUD. Any other hit type is judged by its current
				// state alone.
				if (rayCastUserInteractionObject is PieSlice)
				{
					(rayCastUserInteractionObject as PieSlice).OnButtonLRUD(eventArguments, eventType, m_pickRay, ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver);
				}

				if (rayCastUserInteractionObject.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
				{
					m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = rayCastUserInteractionObject;

					return true;
				}
			}
			#endregion

			return false;
		}

		/// <summary>
		/// DeviceButtonUp
		/// </summary>
		/// <param name="eventArguments">UserInteractiveDeviceEventArgs</param>
		/// <param name="eventType">UserInteractiveDeviceEventType</param>
		/// <param name="chart">LightningChart</param>
		protected override bool DeviceButtonUp(UserInteractiveDeviceEventArgs eventArguments, UserInteractiveDeviceEventType eventType, LightningChart chart)
		{
			// Returns false without a parent. Unlike the press and click handlers, every candidate
			// gets the release, not just the first to take it. moveCoordIdle and buttonUp are
			// passed by ref and collect the outcome, and buttonUp is the return value. Only the
			// legend can end the method early.
			if (m_Parent == null)
			{
				return false;
			}

			bool isOverMarginArea = !m_bUserInteractiveDeviceIsOverGraph;
			// moveCoordIdle starts true and buttonUp starts false. The helpers called below update
			// both.
			bool moveCoordIdle = true;
			bool buttonUp = false;
			int mouseX = (int)m_Chart.lmtfd.X;
			int mouseY = (int)m_Chart.lmtfd.Y;

			#region ViewPie3D - native user interactions
			if (m_Chart.m_title.m_bVisible && m_Chart.m_title.m_bUserInteraction)
			{
				HandleDeviceButtonUpAction(eventArguments, eventType, isOverMarginArea, ref moveCoordIdle, ref buttonUp, m_Chart.m_title);
			}
			#endregion


			#region UserInteractiveObjects - using ScrollBars
			#region Process scrollbars
			HandleHorizontalScrollBarsDeviceButtonUp(eventArguments, eventType, isOverMarginArea, ref moveCoordIdle, ref buttonUp);
			HandleVerticalScrollBarsDeviceButtonUp(eventArguments, eventType, isOverMarginArea, ref moveCoordIdle, ref buttonUp);
			#endregion
			#region Process LegendBox
			if (m_legendBox3DPie != null)
			{
				if (HandleLegendMouseButtonUp(mouseX, mouseY, m_legendBox3DPie, m_listPieItems.GetEnumerator(), eventArguments, eventType, isOverMarginArea, ref moveCoordIdle, ref buttonUp))
				{
					return true;
				}
			}
			#endregion

			#region UserInteractiveObjects
			int annotationCount = (m_listAnnotations != null) ? m_listAnnotations.Count : 0;
			if (annotationCount > 0)
			{
				for (int z = annotationCount - 1; z >= 0; z--)
				{
					Annotation3DPie annotation = m_listAnnotations[z];
					// Every annotation gets the release, last first, whatever the earlier ones
					// did.
					HandleDeviceButtonUpAction(eventArguments, eventType, isOverMarginArea, ref moveCoordIdle, ref buttonUp, annotation);
				}
			}
			#region Process Pie Slice Titles
			if (m_listPieItems != null)
			{
				foreach (PieSlice UserInteractionableObject in m_listPieItems)
				{
					// Every slice title also gets the release, in list order.
					HandleDeviceButtonUpAction(eventArguments, eventType, isOverMarginArea, ref moveCoordIdle, ref buttonUp, UserInteractionableObject.m_title);
				}
			}
			#endregion
			#endregion

			#region Ray for picking and raycast hits
			m_pickRay = CreatePickRay(new SharpDX.Vector2(mouseX, mouseY));
			UserInteractiveObject rayCastUserInteractionObject = GetRayCastUserInteractableObjectOver(mouseX, mouseY, eventArguments.ButtonsState, m_pickRay) as UserInteractiveObject;
			if (rayCastUserInteractionObject != null)
			{
				bool handled = false;
				if (rayCastUserInteractionObject is PieSlice)
				{
					// handled can only come from OnButtonLRUD, so a hit that is not a slice never
					// counts.
					handled = (rayCastUserInteractionObject as PieSlice).OnButtonLRUD(eventArguments, eventType, m_pickRay, ElvaRo.Common.InternalEnums.PositionOverStatus.IsOver);
				}

				if (handled)
				{
					// When an earlier handler has already cleared moveCoordIdle, the hit slice is
					// set back to idle.
					if (!moveCoordIdle)
					{
						SetInteractiveObjectToIdle(rayCastUserInteractionObject);
					}
					// The slice becomes HighlightedItem only if nothing holds that slot yet.
					if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == null)
					{
						m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = rayCastUserInteractionObject;
					}
					moveCoordIdle = false;
					buttonUp = true;
				}
			}
			#endregion

			#region User interaction - idle UserInteractiveObjects previously staying other than hit UserInteractiveObjects
			// Every hit except the one picked at index 0 is set to idle. The list comes from the
			// ray cast just above, so with one hit or none nothing is reset.
			int removedListCount = (m_listSortingObjectsDistances != null) ? m_listSortingObjectsDistances.Count : 0;
			if (removedListCount > 1)
			{
				for (int z = 1; z < removedListCount; z++)
				{
					SetInteractiveObjectToIdle(m_listSortingObjectsDistances[z].m_userInteractableObject as UserInteractiveObject);
				}
			}
			#endregion
			#endregion

			return buttonUp;
		}

		/// <summary>
		/// WheelScrolled
		/// </summary>
		/// <param name="eventArguments">UserInteractiveDeviceEventArgs</param>
		/// <param name="chart">LightningChart</param>
		public override bool WheelScrolled(UserInteractiveDeviceEventArgs eventArguments, LightningChart chart)
		{
			// Unless the camera is rotating, a captured object (state other than IdleOver or Idle)
			// gets the wheel first. It keeps the wheel while it stays out of Idle after
			// processing. Otherwise the base handler decides.
			bool isOverMarginArea = !m_bUserInteractiveDeviceIsOverGraph;
			#region UserInteractiveObjects, that use only Wheel Scrolling
			#region UserInteractiveObject - evaluate primary user interactive object only that was previously captured or last hovered
			if (this.m_bRotationInProgress == false)
			{
				UserInteractiveObject userInteractiveObject = m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem as UserInteractiveObject;
				if (userInteractiveObject != null && userInteractiveObject.m_eInteraction != UserInteractiveObject.InteractionState.IdleOver && userInteractiveObject.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
				{
					userInteractiveObject.ProcessUserInteraction(eventArguments, UserInteractiveDeviceEventType.WheelScrolled, ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, false, isOverMarginArea, false);
					if (userInteractiveObject.m_eInteraction != UserInteractiveObject.InteractionState.Idle)
					{
						return true;
					}
				}
			}
			#endregion
			#endregion
			#region Primary UserInteractiveObject - if there was no previous primary UserInteractiveObject, do scanning here, first come first served basis
			if (base.WheelScrolled(eventArguments, chart))
			{
				return true;
			}
			#endregion
			return false;
		}

		internal override bool HandleDeviceMoveAction(UserInteractiveDeviceEventArgs userInteractiveDeviceEventArguments, UserInteractiveDeviceEventType eventType, UserInteractiveObject userInteractionObject, ElvaRo.Common.InternalEnums.PositionOverStatus position)
		{
			// Objects that are not slices go to the base implementation. A slice first runs
			// OnButtonLRUD with the stored m_pickRay, and its new state then decides the result.
			bool moveWasDone = false;
			if (userInteractionObject is PieSlice)
			{
				(userInteractionObject as PieSlice).OnButtonLRUD(userInteractiveDeviceEventArguments, eventType, m_pickRay, position);
			}
			else
			{
				return base.HandleDeviceMoveAction(userInteractiveDeviceEventArguments, eventType, userInteractionObject, position);
			}

			// A highlighted slice that is hovering, or any slice that is dragging, resizing,
			// rotating, selecting or selected, is flagged to fire its event, claims an empty
			// HighlightedItem and counts as handled.
			if (((userInteractionObject == m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem) && userInteractionObject.m_eInteraction == UserInteractiveObject.InteractionState.IdleOver) || userInteractionObject.m_eInteraction == UserInteractiveObject.InteractionState.Drag || userInteractionObject.m_eInteraction == UserInteractiveObject.InteractionState.Resize || userInteractionObject.m_eInteraction == UserInteractiveObject.InteractionState.Rotate || userInteractionObject.m_eInteraction == UserInteractiveObject.InteractionState.Selecting || userInteractionObject.m_eInteraction == UserInteractiveObject.InteractionState.ContextMenuSelecting || userInteractionObject.m_eInteraction == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelecting || userInteractionObject.m_eInteraction == UserInteractiveObject.InteractionState.Selected)
			{
				userInteractionObject.m_bFireUserInteractiveEvent = true; // m_bRefreshDraw
				moveWasDone = true;

				if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == null)
				{
					m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = userInteractionObject;
				}
			}
			else if (userInteractionObject.m_eInteraction == UserInteractiveObject.InteractionState.IdleOver || userInteractionObject.m_eInteraction == UserInteractiveObject.InteractionState.Release)
			{
				if (m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem == null)
				{
					m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = userInteractionObject;
				}
				moveWasDone = true;
			}
			else if (userInteractionObject.m_eInteraction == UserInteractiveObject.InteractionState.Idle && userInteractionObject == m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem)
			{
				// An Idle slice that is still highlighted loses the highlight, unless it is a
				// selected annotation. This branch returns false.
				if (userInteractionObject is AnnotationBase)
				{
					if (!(userInteractionObject as AnnotationBase).m_bSelected)
					{
						m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = null;
					}
				}
				else
				{
					m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem = null;
				}
			}

			return moveWasDone;
		}

		#region ViewPie3D processing of device events

		internal override void ResetUserInteractiveBooleanMembers()
		{
			base.ResetUserInteractiveBooleanMembers();

			// The reset goes through m_Chart.m_viewPie3D rather than this, so it applies to the
			// chart's pie view.
			m_Chart.m_viewPie3D.m_userInteractiveDeviceAction = UserInteractiveDeviceButtonAction3D.None;
			m_Chart.m_viewPie3D.m_bRotationInProgress = false;
		}

		/// <summary>
		/// Check pie slice under mouse cursor
		/// </summary>
		/// <param name="mouseX"></param>
		/// <param name="mouseY"></param>
		/// <param name="buttonStateStructure"></param>
		/// <param name="inputRay">The ray passing through mouse cursor position from the camera point</param>
		/// <param name="isSameViewSeries"></param>
		/// <returns>Object under cursor, can be PieSlice</returns>
		internal object GetRayCastUserInteractableObjectOver(int mouseX, int mouseY, ButtonState buttonStateStructure, SharpDX.Ray inputRay, bool isSameViewSeries = false)
		{
			// Rebuilds m_listSortingObjectsDistances with each slice for which IsPositionOver
			// reports a hit, storing the distance and button state. The list is sorted with
			// View3D.CompareObjectDistances. Returns the slice at index 0, or null when nothing is
			// hit.
			object objectToSetUnderMouseCursor = null;

			if (m_listSortingObjectsDistances == null)
			{
				m_listSortingObjectsDistances = new List<ObjectDistance>(10);
			}
			else
			{
				m_listSortingObjectsDistances.Clear();
			}

			float ratioToCameraPoint = -1;

			if (m_listPieItems != null)
			{
				foreach (PieSlice pieSlice in m_listPieItems)
				{
					if (pieSlice.IsPositionOver(mouseX, mouseY, inputRay, out ratioToCameraPoint))
					{
						ObjectDistance objectDistance = new ObjectDistance();
						objectDistance.m_userInteractableObject = pieSlice;
						objectDistance.m_distanceToCameraPoint = ratioToCameraPoint;
						objectDistance.m_buttonStateStructure = buttonStateStructure;

						m_listSortingObjectsDistances.Add(objectDistance);
					}
				}
			}

			if (m_listSortingObjectsDistances.Count > 0)
			{
				// The order, and so which hit counts as nearest, comes from
				// CompareObjectDistances.
				Comparison<ObjectDistance> objectDistancesComparisonDelegate = new Comparison<ObjectDistance>(View3D.View3D.CompareObjectDistances);

				this.m_listSortingObjectsDistances.Sort(objectDistancesComparisonDelegate);

				objectToSetUnderMouseCursor = m_listSortingObjectsDistances[0].m_userInteractableObject;
			}
			else
			{
				objectToSetUnderMouseCursor = null;
			}

			return objectToSetUnderMouseCursor;
		}

		/// <summary>
		/// Sets the pie diameter, scaling the thickness in the same ratio.
		/// </summary>
		/// <param name="size">Pie diameter, at least 1</param>
		public void SetPieSize(float size)
		{
			// A size below 1 becomes 1. Width and depth both take the size, and the height scales
			// by the same ratio. For example, from the default 150 by 25 by 150, SetPieSize(300)
			// gives ratio 2 and 300 by 50 by 300. SetPieSize(0.2f) is treated as 1, giving ratio
			// 1/150 and a height of about 0.167.
			if (size < 1f)
			{
				size = 1f;
			}

			// The ratio divides by the old width, so it must be computed before the width is
			// overwritten.
			double ratio = size / m_dimensions.m_dWidth;
			m_dimensions.m_dWidth = size;
			m_dimensions.m_dDepth = size;
			m_dimensions.m_dHeight *= ratio;
			ExecPropertyChanged(this, this, 1024, "");
		}

		/// <summary>
		/// Gets the zoom, pan and rotation options.
		/// </summary>
		/// <returns></returns>
		internal override ElvaRo.WinForms.Charting.Views.View3D.ZoomPanOptions3DBase GetZoomPanOptions()
		{
			return m_zoomPanOptions;
		}


		internal override List<SharpDX.Vector3> GetZoomToFitPoints()
		{
			// Adds to the base points a set of rim points for each slice, so zoom-to-fit takes in
			// the pie's outline.
			List<SharpDX.Vector3> corners = base.GetZoomToFitPoints();

			float pieAreaWidth = (float)this.m_dimensions.m_dWidth;
			float pieAreaHeight = (float)this.m_dimensions.m_dHeight;
			float pieAreaDepth = (float)this.m_dimensions.m_dDepth;

			float pieRadiusX = pieAreaWidth / 2f;
			float pieRadiusZ = pieAreaDepth / 2f;
			// The radius is half of the smaller of width and depth. For example, width 150 and
			// depth 100 give a radius of 50.
			float pieRadius = pieRadiusX < pieRadiusZ ? pieRadiusX : pieRadiusZ;

			// With the 90-degree offset, x equals cos(angle) and z equals -sin(angle), so angle 0
			// maps to (radius, 0) on the x axis.
			double rotationSector = MathRoutines.DegreesAsRadians(90);
			double angleStep = 10 * (Math.PI / 180.0);
			for (int i = 0; m_listPieItems != null && i < m_listPieItems.Count; i++)
			{
				// Slices with a NaN angle or a zero span add no points.
				if (!double.IsNaN(m_listPieItems[i].dStartAngle) &&
					!double.IsNaN(m_listPieItems[i].dStopAngle) &&
					m_listPieItems[i].dStartAngle != m_listPieItems[i].dStopAngle)
				{
					float currentStepRadius = pieRadius;
					if (m_listPieItems[i].m_bExplode)
					{
						// An exploded slice widens the radius by ExplodePercents. For example,
						// radius 75 with 10 percent gives 82.5.
						currentStepRadius = pieRadius + (float)((pieRadius * m_dExplodePercent) / 100.0);
					}

					double iterationAngle = m_listPieItems[i].dStartAngle;
					double iterationEndAngle = m_listPieItems[i].dStopAngle;
					// numberOfIterations is the count of whole 10-degree steps, with any fraction
					// dropped. The do-while runs one more time than that, so every slice adds at
					// least one pair of points. Taking a 95-degree difference from AngleDiffRad,
					// the count is 9 and 10 pairs are added, from the start angle to 90 degrees
					// past it.
					int numberOfIterations = (int)(MathRoutines.AngleDiffRad(iterationAngle, iterationEndAngle) / angleStep);
					do
					{
						float x = (float)Math.Sin(iterationAngle + rotationSector);
						float z = (float)Math.Cos(iterationAngle + rotationSector);

						// Each sample adds a top point and a bottom point at plus and minus half
						// the thickness.
						corners.Add(new SharpDX.Vector3(x * currentStepRadius, pieAreaHeight / 2, z * currentStepRadius));
						corners.Add(new SharpDX.Vector3(x * currentStepRadius, -pieAreaHeight / 2, z * currentStepRadius));

						iterationAngle = iterationAngle + angleStep;
						numberOfIterations--;
					}
					while (numberOfIterations >= 0);
				}
			}

			return corners;
		}

		#endregion

		internal override void ExecPropertyChanged(object sender, object newValue, uint property, string info)
		{
			// Any change not sent by a Camera3D frees the cached pie images first, so camera moves
			// keep them.
			if (!(sender is Camera3D))
			{
				FreePieImages();
			}

			// The base always receives this view as the sender, whatever sender came in.
			base.ExecPropertyChanged(this, newValue, property, info);
		}

		internal override bool ChangeParentChartNode(IChartNodeInt owner)
		{
			// Re-parents the zoom options, material, legend box, slices and annotations to this
			// view and ORs their results into changed.
			bool changed = base.ChangeParentChartNode(owner);

			if (m_zoomPanOptions != null)
			{
				changed |= m_zoomPanOptions.ChangeParentChartNode(this);
			}
			if (m_material != null)
			{
				changed |= m_material.ChangeParentChartNode(this);
			}
			if (m_legendBox3DPie != null)
			{
				changed |= m_legendBox3DPie.ChangeParentChartNode(this);
			}
			if (m_listPieItems != null)
			{
				foreach (PieSlice pieSlice in m_listPieItems)
				{
					if (pieSlice != null)
					{
						changed |= pieSlice.ChangeParentChartNode(this);
					}
				}
			}
			if (m_listAnnotations != null)
			{
				foreach (Annotation3DPie annotation in m_listAnnotations)
				{
					if (annotation != null)
					{
						changed |= annotation.ChangeParentChartNode(this);
					}
				}
			}

			// A different annotation count also reports a change and is stored for the next call.
			int annotationCount = m_listAnnotations != null ? m_listAnnotations.Count : 0;
			if (m_CachedMaximumAnnotationCount != annotationCount)
			{
				changed = true;
				m_CachedMaximumAnnotationCount = annotationCount;
			}
			// A slice count that differs from m_iPieItemCount reports a change here, but the
			// stored count is updated only by UpdateValueCount.
			if (m_iPieItemCount != (m_listPieItems != null ? m_listPieItems.Count : 0))
			{
				changed = true;
			}

			return changed;
		}

		internal override void HandleResize(int width, int height)
		{
			// After the base resize, the camera projection scaling is recalculated and the pie
			// images are freed.
			base.HandleResize(width, height);
			CalcCameraProjectionScaling(); // UpdateAspectRatio()
			FreePieImages();
		}

		/// <summary>
		/// Returns a string that represents the view.
		/// </summary>
		public override string ToString()
		{
			return "ViewPie3D";
		}

		#region Device move helper methods
		internal bool UpdateValueCount()
		{
			// A null list counts as 0.
			int lPieItemCount = this.m_listPieItems != null ? this.m_listPieItems.Count : 0;

			// True when the count differs from the stored one. The new count is stored either way.
			// For example, stored 3 with a list of 4 returns true and stores 4; a second call then
			// returns false.
			bool bReturn = !(this.m_iPieItemCount == lPieItemCount);

			this.m_iPieItemCount = lPieItemCount;

			return bReturn;
		}

		/// <summary>
		/// Resets hit test result for all annotations with a bitmap fill.
		/// </summary>
		internal void ResetAnnotationHitTest()
		{
			if (m_listAnnotations != null)
			{
				foreach (Annotation3DPie annotation in m_listAnnotations)
				{
					// Only annotations whose fill has a bitmap fill release an image. All others
					// are skipped.
					if (annotation.m_fill != null && annotation.m_fill.m_bitmapFill != null)
					{
						annotation.m_fill.m_bitmapFill.ReleaseImage();
					}
				}
			}
		}
		#endregion
		#endregion
	}
}
