using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using ElvaRo.Common;
using ElvaRo.Common.InternalEnums;
using System;
using SharpDX;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using System.Runtime.Serialization;
using BoundingBox = SharpDX.BoundingBox;
using System.Windows.Media;
using ElvaRo.WPF.Charting.TypeConverters;
using Point2D = System.Windows.Point;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.Charting.Axes;

namespace ElvaRo.WPF.Charting.Views.View3D
{
	/// <summary>
	/// Wall represents simple surrounding planes in 3D chart.
	/// There are 6 walls in the chart, each of them representing a different side of the "box" around the
	/// 3D chart's major walls.
	/// </summary>
	[Serializable, TypeConverter(typeof(GeneralTypeConverter))]
	[Description("Wall base class.")]
	public class WallBase : UserInteractiveObject
	{
		/// <summary>
		/// The main draw data of the wall.
		/// </summary>
		[NonSerialized]
		internal DrawData m_ddWall;

		/// <summary>
		/// The draw data of the major grid lines on the first dimension.
		/// </summary>
		[NonSerialized]
		internal DrawData m_ddMajorGridDim1;

		/// <summary>
		/// The draw data of the minor grid lines on the first dimension.
		/// </summary>
		[NonSerialized]
		internal DrawData m_ddMinorGridDim1;

		/// <summary>
		/// The draw data of the major grid lines on the second dimension.
		/// </summary>
		[NonSerialized]
		internal DrawData m_ddMajorGridDim2;

		/// <summary>
		/// The draw data of the minor grid lines on the second dimension.
		/// </summary>
		[NonSerialized]
		internal DrawData m_ddMinorGridDim2;

		/// <summary>
		/// Center coordinate of the wall.
		/// </summary>
		[NonSerialized]
		internal Vector3 m_vWallCenter;

		/// <summary>
		/// The size of the wall in absolute terms.
		/// </summary>
		internal PointDouble3D			m_pnBoxSize;

		/// <summary>
		/// Flags if draw data is rebuilt.
		/// </summary>
		[NonSerialized]
		internal bool					m_bIsDrawDataDirty = true;

		/// <summary>
		/// Shift for the major grid lines inwards.
		/// </summary>
		protected const float m_cfMajorGridShiftTowardsCamera = 0.50f;
		/// <summary>
		/// Shift for the minor grid lines inwards.
		/// </summary>
		protected const float m_cfMinorGridShiftTowardsCamera = 0.25f;

		/// <summary>
		/// Stores the boundary of the wall.
		/// </summary>
		[NonSerialized]
		internal BoundingBox			m_boundingBox;

		/// <summary>
		/// Flag for switching the grid fill on axis1.
		/// </summary>
		[NonSerialized]
		internal bool m_bSwitchGridFillOnAxis1 = false;
		/// <summary>
		/// Flag for switching the grid fill on axis2.
		/// </summary>
		[NonSerialized]
		internal bool m_bSwitchGridFillOnAxis2 = false;

		/// <summary>
		/// If true the wall gets automatically hidden by the algorithm if the contents of the 3D chart are between the wall and the viewer.
		/// </summary>
		internal bool					m_bAutoHide = true;
		/// <summary>
		/// The material used by the wall.
		/// </summary>
		internal Material3D				m_material;
		/// <summary>
		/// Thickness of the wall.
		/// </summary>
		internal double					m_dThickness = 2;
		/// <summary>
		/// How the strip are visualized in the wall.
		/// </summary>
		internal WallGridStrip			m_wallGridStrips = WallGridStrip.Both;
		/// <summary>
		/// Defines the type of the wall.
		/// </summary>
		internal WallType				m_wallType;
		/// <summary>
		/// If the wall is rendered fully transparent or not.
		/// </summary>
		internal bool					m_bFullTransparent;
		/// <summary>
		/// Color of the first strip in the wall.
		/// </summary>
		[NonSerialized]
		internal ColorRD 				m_colorWallGridDim1 = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.WallGridStrip1);
		/// <summary>
		/// Normal vector pointing outward.
		/// </summary>
		[NonSerialized]
		internal Vector3				m_vNormalOut = new Vector3(0, 1, 0);

		/// <summary>
		/// Backing variable for the GridStripColor1 color property.
		/// </summary>
		internal System.Windows.Media.Color m_colorWallGridDim1UI;
        /// <summary>
        /// Backing variable for the GridStripColor2 color property.
        /// </summary>
		internal System.Windows.Media.Color m_colorWallGridDim2UI;

		/// <summary>
		/// Color of the second strip in the wall.
		/// </summary>
		[NonSerialized]
		internal ColorRD 				m_colorWallGridDim2 = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.WallGridStrip2);
		/// <summary>
		/// The distance of the closest vertex to the mouse cursor. Used for mouse over detection.
		/// </summary>
		[NonSerialized]
		internal float					m_fClosestVertexDistanceSq = float.MaxValue;

		/// <summary>
		/// Constructor for the wall.
		/// </summary>
		/// <param name="owner">Chart node that owns the wall.</param>
		/// <param name="type">Type of the wall.</param>
		public WallBase(IChartNode owner, WallType type)
			: base(owner)
		{
            this.m_wallType = type;
		}

        /// <summary>
        /// Constructor for the ChartNode.CreateInstanceCore().
        /// </summary>
        public WallBase()
        {
            // This constructor exists for cloning. The owner and wall type are filled in later.
            this.m_fClosestVertexDistanceSq = float.MaxValue;
        }

		#region DependencyProperties

        /// <summary>
        /// Identified the <see cref="WallBase.Visible"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty =
                DependencyProperty.Register("Visible", typeof(bool), typeof(WallBase),
                new PropertyMetadata(true, VisibleChanged));

        /// <summary>
        /// Identified the <see cref="WallBase.FullTransparent"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FullTransparentProperty =
                DependencyProperty.Register("FullTransparent", typeof(bool), typeof(WallBase),
                new PropertyMetadata(false, FullTransparentChanged));

		/// <summary>
		/// Identified the <see cref="WallBase.AutoHide"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty AutoHideProperty =
				DependencyProperty.Register("AutoHide", typeof(bool), typeof(WallBase),
				new PropertyMetadata(true, AutoHideChanged));

        /// <summary>
        /// Identified the <see cref="WallBase.Thickness"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ThicknessProperty =
                ChartNode.RegisterDependencyProperty<double, WallBase>("Thickness", 2, ThicknessChanged, CoerceThickness);

		/// <summary>
		/// Identified the <see cref="WallBase.Material"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty MaterialProperty =
				DependencyProperty.Register("Material", typeof(Material3D), typeof(WallBase),
				new PropertyMetadata(null, MaterialChanged));

		/// <summary>
		/// Gets or sets if the wall is FullTransparent or not. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if the wall is FullTransparent or not. This is a dependency property.")]
		public bool FullTransparent
		{
			get { return (bool)this.GetValue(WallBase.FullTransparentProperty); }
			set { this.SetValue(WallBase.FullTransparentProperty, value); }
		}

		/// <summary>
		/// Gets or sets if the wall is visible or not. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if the wall is visible or not. This is a dependency property.")]
		public bool Visible
		{
			get { return (bool)this.GetValue(WallBase.VisibleProperty); }
			set { this.SetValue(WallBase.VisibleProperty, value); }
		}
		
		/// <summary>
		/// Gets or sets if hides the wall if it gets between the camera and chart contents. This is a dependency property.
		/// </summary>
		[Description("Gets or sets if hides the wall if it gets between the camera and chart contents. This is a dependency property.")]
		public bool AutoHide
		{
			get { return (bool)this.GetValue(WallBase.AutoHideProperty); }
			set { this.SetValue(WallBase.AutoHideProperty, value); }
		}

		/// <summary>
		/// Gets or sets thickness of the wall. This is a dependency property.
		/// </summary>
		[Description("Gets or sets thickness of the wall. This is a dependency property.")]
		public double Thickness
		{
			get { return (double)this.GetValue(WallBase.ThicknessProperty); }
			set { this.SetValue(WallBase.ThicknessProperty, value); }
		}

		/// <summary>
		/// Gets or sets wall material. This is a dependency property.
		/// </summary>
		[Description("Gets or sets wall material. This is a dependency property.")]
		public Material3D Material
		{
			get { return (Material3D)this.GetValue(WallBase.MaterialProperty); }
			set { this.SetValue(WallBase.MaterialProperty, value); }
		}
		#endregion DependencyProperties

		#region Public interface

		#region  Constructors and Destructor

		/// <summary>
		/// Constructs the wall for the first time.
		/// </summary>
		protected virtual void Construct()
		{
			// The material is created before the colours are copied out, and the normal is updated
			// last, once the wall type is known.
			m_bFullTransparent = false;

			CreateMaterial();
			m_bUserInteraction = false;

            m_colorWallGridDim1UI = m_colorWallGridDim1.ToPlatColor();
            m_colorWallGridDim2UI = m_colorWallGridDim2.ToPlatColor();
            // SetCurrentValue keeps the dependency property in step without replacing a binding on
            // it.
            this.SetCurrentValue(AllowUserInteractionProperty, m_bUserInteraction);

			UpdateNormalOutVector();
		}

		/// <summary>
		/// The normal needs an owner, so before attachment it keeps its (0,1,0) default.
		/// </summary>
		private void UpdateNormalOutVector()
		{
			if(m_Parent != null)
			{
				m_vNormalOut = GetWallNormal(m_wallType);
			}
		}

		/// <summary>
		/// Disposes the wall and its material.
		/// </summary>
		/// <param name="disposing">True if managed resources are disposed.</param>
		protected override void Dispose(bool disposing)
		{
			// The material is only disposed on the managed path, but the reference is dropped
			// either way.
			if(disposing && m_material != null)
			{
				m_material.Dispose();
			}
			m_material = null;
			base.Dispose(disposing);
		}

		#endregion

		#region Events and their handlers

        /// <summary>
        /// Called when wall has beed de-serialized.
        /// </summary>
        /// <param name="context">Streaming context.</param>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Nonserialized fields come back as defaults, so the hover distance, dirty flag and
            // normal are reset here.
            this.m_fClosestVertexDistanceSq = float.MaxValue;
            this.m_bIsDrawDataDirty = true;
            m_vNormalOut = new Vector3(0, 1, 0);
			// Render colours are not serialized. They are rebuilt from the serialized UI colour
			// backing fields.
			m_colorWallGridDim1 = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorWallGridDim1UI);
			m_colorWallGridDim2 = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorWallGridDim2UI);
			UpdateNormalOutVector();
        }

		#region Dependency property changed handlers

		/// <summary>
		/// Optimization: Full transparency of the wall was changed. If FullTransparent is true the wall is rendered totally transparent.
		/// </summary>
		internal static void FullTransparentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			WallBase wl = (WallBase)d;
			var newValue = (bool)e.NewValue;
			// An equal value returns early, so setting the same value does not trigger a redraw.
			if(wl.m_bFullTransparent == newValue)
				return;
			wl.m_bFullTransparent = newValue;
			wl.m_bIsDrawDataDirty = true;
			wl.SetProperty(0u);
			return;
		}

		/// <summary>
		/// Wall visibility changed.
		/// </summary>
		internal static void VisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			WallBase wl = (WallBase)d;
			var newValue = (bool)e.NewValue;
			// Visibility only invalidates. RebuildDrawData reads m_bVisible when it next runs.
			if(wl.m_bVisible == newValue)
				return;
			wl.m_bVisible = newValue;
			wl.SetProperty(0u);
			return;
		}

		/// <summary>
		/// Optimization: AutoHide of the wall was changed. If AutoHide is true the wall gets automatically hidden by the algorithm if the contents of the 3D chart are between the wall and the viewer.
		/// </summary>
		internal static void AutoHideChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			WallBase wl = (WallBase)d;
			var newValue = (bool)e.NewValue;
			if(wl.m_bAutoHide == newValue)
				return;
			wl.m_bAutoHide = newValue;
			wl.SetProperty(0u);
			return;
		}

		/// <summary>
		/// Optimization: Flags wall geometry data dirty if thicknesses changes.
		/// </summary>
		internal static void ThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			WallBase wl = (WallBase)d;
			var newValue = (double)e.NewValue;
			if(wl.m_dThickness == newValue)
				return;
			wl.m_dThickness = newValue;
			// A thickness change resizes the slab, so the geometry must be rebuilt.
			wl.m_bIsDrawDataDirty = true;
			wl.SetProperty(0u);
			return;
		}

		/// <summary>
		/// Material of the wall was changed. If new material is null default material is created. <see cref="ElvaRo.WPF.Charting.Views.View3D.Material3D"/>
		/// </summary>
		internal static void MaterialChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			WallBase wl = (WallBase)d;
			var newValue = (Material3D)e.NewValue;
			// The identity check stops re-entry: CreateMaterial sets the property to the material
			// it just stored, which comes back here equal and returns.
			if(wl.m_material == newValue)
				return;
			wl.SetMaterial(newValue);
			wl.SetProperty(0u);
			return;
		}
		#endregion Dependency property changed handlers

		#region Coerce dependency properties

		/// <summary>
		/// Thickness must not be negative.
		/// </summary>
		internal static object CoerceThickness(DependencyObject d, object value)
		{
			var dValue = (double)value;
			// Negative thickness is clamped, so -3 becomes 0. A zero-thickness wall still gets a
			// flat bounding box.
			if(dValue < 0)
			{
				dValue = 0;
			}
			return dValue;
		}
		#endregion Coerce dependency properties
		#endregion

		/// <summary>
		/// Sets wall material but does not invalidate. If new material is null default material is created.
		/// </summary>
		private void SetMaterial(Material3D value)
		{
			// A non-null material is adopted and re-parented to this wall. Null is never kept,
			// because a default material replaces it.
			m_material = value;
			if(m_material != null)
			{
				m_material.SetNewParent(this);
				return;
			}
			else
			{
				//Null material can not be accepted (-> create default).
				CreateMaterial();
			}
		}

		private void CreateMaterial()
		{
			// The default material is owned by this wall and pushed into the property so that
			// readers see it.
			m_material = new Material3D(this);
			m_material.SetDiffuseColorWithoutRefresh(DefaultColors.Walls);
			this.SetCurrentValue(WallBase.MaterialProperty, m_material);
		}

		public WallType GetWallType()
		{
			return m_wallType;
		}

		/// <summary>
		/// Releases GPU data and marks the wall dirty, so the next render rebuilds it from scratch.
		/// </summary>
		internal void FreeDrawData()
		{
			m_ddMajorGridDim1.NullSafeDispose();
			m_ddMajorGridDim2.NullSafeDispose();
			m_ddMinorGridDim1.NullSafeDispose();
			m_ddMinorGridDim2.NullSafeDispose();
			m_ddWall.NullSafeDispose();

			m_ddMajorGridDim1 = null;
			m_ddMajorGridDim2 = null;
			m_ddMinorGridDim1 = null;
			m_ddMinorGridDim2 = null;
			m_ddWall = null;

			m_bIsDrawDataDirty = true;
		}

		internal void RebuildDrawData()
		{
			try
			{
				// The old box is cleared first, so a wall that is not rebuilt reports no hit area.
				m_boundingBox = new BoundingBox();
				m_ddMajorGridDim1.NullSafeDispose();
				m_ddMajorGridDim2.NullSafeDispose();
				m_ddMinorGridDim1.NullSafeDispose();
				m_ddMinorGridDim2.NullSafeDispose();
				m_ddWall.NullSafeDispose();

				m_ddMajorGridDim1 = null;
				m_ddMajorGridDim2 = null;
				m_ddMinorGridDim1 = null;
				m_ddMinorGridDim2 = null;
				m_ddWall = null;

				//If not visible -> no need for work.
				if(!m_bVisible || (m_Chart == null))
				{
					return;
				}
                // From here on the owner is taken to be a View3D; the fields read below come from
                // it.
                View3D view3D = m_Parent as View3D;

				float fWidth = (float)view3D.m_dimensions.m_dWidth;
				float fHeight = (float)view3D.m_dimensions.m_dHeight;
				float fDepth = (float)view3D.m_dimensions.m_dDepth;

				//Side sizing.
				float fSizeH = 1, fSizeV = 1, fSizeD = 1;

				if(m_bVisible)
				{
					switch(m_wallType)
					{
                        case WallType.Front:
                        {
                            fSizeH = fWidth;
                            fSizeV = fHeight;
                            fSizeD = (float)m_dThickness;

                            // Each wall sits outside the data box, with its inner face on the box
                            // edge. Example: depth 100 and thickness 2 give centre Z -51, so the
                            // slab spans -52..-50.
                            this.m_vWallCenter = new Vector3(0, 0, (-fDepth / 2) - (fSizeD / 2));
                        } break;
                        case WallType.Back:
                        {
                            fSizeH = fWidth;
                            fSizeV = fHeight;
                            fSizeD = (float)m_dThickness;

                            this.m_vWallCenter = new Vector3(0, 0, (fDepth / 2) + (fSizeD / 2));
                        } break;
                        case WallType.Left:
                        {
                            fSizeH = (float)m_dThickness;
                            fSizeV = fHeight;
                            fSizeD = fDepth;

                            this.m_vWallCenter = new Vector3((-fWidth / 2) - (fSizeH / 2), 0, 0);
                        } break;
                        case WallType.Right:
                        {
                            fSizeH = (float)m_dThickness;
                            fSizeV = fHeight;
                            fSizeD = fDepth;

                            this.m_vWallCenter = new Vector3((fWidth / 2) + (fSizeH / 2), 0, 0);
                        } break;
                        case WallType.Top:
                        {
                            fSizeH = fWidth;
                            fSizeV = (float)m_dThickness;
                            fSizeD = fDepth;

                            this.m_vWallCenter = new Vector3(0, (fHeight / 2) + (fSizeV / 2), 0);
                        } break;
                        case WallType.Bottom:
                        {
                            fSizeH = fWidth;
                            fSizeV = (float)m_dThickness;
                            fSizeD = fDepth;

                            this.m_vWallCenter = new Vector3(0, (-fHeight / 2) - (fSizeV / 2), 0);
                        } break;
					}
					//Extend bottom and top wall to cover the visible adjacent walls.
                    if (m_wallType == WallType.Bottom || m_wallType == WallType.Top)
                    {
                        // Top and Bottom grow along depth and width to cover the edges of every
                        // neighbouring wall that is actually drawn. Example: depth 100 with
                        // visible Front and Back walls of thickness 2 gives fMin -52 and fMax 52,
                        // so size is 104 and centre Z is 0. With only Front drawn it is -52..50,
                        // so size is 102 and centre Z is -1.
                        float fMin = -fSizeD / 2;
                        float fMax = fSizeD / 2;

                        {
                            // Auto-hidden neighbours are left out, so the slab does not stick out
                            // past a wall that is not drawn. The result depends on the camera
                            // position, so this must be rebuilt when the camera moves.
                            if ((view3D.m_wallFront != null) &&
                                view3D.m_wallFront.m_bVisible &&
                                !view3D.m_wallFront.IsAutoHiddenByViewPoint(view3D.m_camera.cameraLocation))
                            {
                                fMin -= (float)view3D.m_wallFront.m_dThickness;
                            }
                            if ((view3D.m_wallBack != null) &&
                                view3D.m_wallBack.m_bVisible &&
                                !view3D.m_wallBack.IsAutoHiddenByViewPoint(view3D.m_camera.cameraLocation))
                            {
                                fMax += (float)view3D.m_wallBack.m_dThickness;
                            }

							fSizeD = fMax - fMin;
							this.m_vWallCenter.Z = (fMax + fMin) / 2;

							fMin = -fSizeH / 2;
							fMax = fSizeH / 2;

							if ((view3D.m_wallLeft != null) &&
								view3D.m_wallLeft.m_bVisible &&
								!view3D.m_wallLeft.IsAutoHiddenByViewPoint(view3D.m_camera.cameraLocation))
							{
								fMin -= (float)view3D.m_wallLeft.m_dThickness;
							}
							if ((view3D.m_wallRight != null) &&
									view3D.m_wallRight.m_bVisible &&
									!view3D.m_wallRight.IsAutoHiddenByViewPoint(view3D.m_camera.cameraLocation))
							{
								fMax += (float)view3D.m_wallRight.m_dThickness;
							}

							fSizeH = fMax - fMin;
                            this.m_vWallCenter.X = (fMax + fMin) / 2;
                        }
                    }
                    else if (m_wallType == WallType.Front || m_wallType == WallType.Back)
                    {
                        {
                            // Front and Back only grow sideways to cover Left and Right. Their
                            // height is not extended, because Top and Bottom already cover those
                            // corners.
                            float fMin = -fSizeH / 2;
                            float fMax = fSizeH / 2;
                            if ((view3D.m_wallLeft != null) &&
                                view3D.m_wallLeft.m_bVisible &&
                                !view3D.m_wallLeft.IsAutoHiddenByViewPoint(view3D.m_camera.cameraLocation))
                            {
                                fMin -= (float)view3D.m_wallLeft.m_dThickness;
                            }
                            if ((view3D.m_wallRight != null) &&
                                view3D.m_wallRight.m_bVisible &&
                                !view3D.m_wallRight.IsAutoHiddenByViewPoint(view3D.m_camera.cameraLocation))
                            {
                                fMax += (float)view3D.m_wallRight.m_dThickness;
                            }

							fSizeH = fMax - fMin;
                            this.m_vWallCenter.X = (fMax + fMin) / 2;
                        }
                    }

                    // The box size stored here is the extended size, including any growth over
                    // neighbouring walls.
                    this.m_pnBoxSize = new PointDouble3D(fSizeH, fSizeV, fSizeD);

                    int[] aCatDimIndex1, aCatDimIndex2;

                    SharpDX.Vector3[] aDim1MajorLineEnds, aDim1MinorLineEnds, aDim2MajorLineEnds, aDim2MinorLineEnds;
                    // The base CalcWallGrids returns all nulls. Only derived walls supply grid
                    // line ends and custom tick indices, and with nulls the wall is drawn with one
                    // plain strip and no grid lines.
                    CalcWallGrids(out aCatDimIndex1, out aCatDimIndex2, out aDim1MajorLineEnds, out aDim1MinorLineEnds, out aDim2MajorLineEnds, out aDim2MinorLineEnds);
                    // The wall is built from the unshifted major line ends, so the strip borders
                    // lie on the wall plane itself. Any line shift has to happen after this call.
                    this.m_ddWall = this.MakeWallDrawData(fSizeH, fSizeV, fSizeD, this.m_vWallCenter,
						m_material.m_material.m_diffuseColor,
                        aDim1MajorLineEnds, aDim2MajorLineEnds);

                    Axis3DBase dim1Axis = GetDim1Axis();
                    Axis3DBase dim2Axis = GetDim2Axis();

                    if ((dim1Axis != null) && dim1Axis.m_bVisible)
                    {
                        if ((dim1Axis.m_majorGrid != null) && dim1Axis.m_majorGrid.m_bVisible && (aDim1MajorLineEnds != null))
                        {
                            // Major lines are pushed further toward the camera (0.50) than minor
                            // lines (0.25). This keeps both off the wall surface, and major lines
                            // stay in front where the two overlap.
                            aDim1MajorLineEnds = view3D.MoveTowardsCamera(aDim1MajorLineEnds, m_cfMajorGridShiftTowardsCamera);
                            // With custom ticks the line ends are filtered down to the kept ticks.
                            // The colours must come out in the same order and count: two vertices
                            // per line, two colours per line.
                            if (dim1Axis.m_bCustomTicksEnabled)
                            {
                                this.m_ddMajorGridDim1 = m_Chart.m_rd.MakeLineDrawData3D(RecalculateCustomTicksVector(dim1Axis, aDim1MajorLineEnds, aCatDimIndex1), true, 1f,
                                    ElvaRo.RenderingDefinitions.LineOptimization.Hairline,
                                    (ElvaRo.RenderingDefinitions.LinePattern)dim1Axis.m_majorGrid.m_enumPattern, dim1Axis.m_majorGrid.m_iPatternScale,
                                    ElvaRo.RenderingDefinitions.LineAntialias.Normal, CalculateCustomGridColors(dim1Axis),
                                    ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);
                            }
                            else
                            {
                                this.m_ddMajorGridDim1 = m_Chart.m_rd.MakeLineDrawData3D(aDim1MajorLineEnds, true, 1f,
                                    ElvaRo.RenderingDefinitions.LineOptimization.Hairline,
                                    (ElvaRo.RenderingDefinitions.LinePattern)dim1Axis.m_majorGrid.m_enumPattern, dim1Axis.m_majorGrid.m_iPatternScale,
                                    ElvaRo.RenderingDefinitions.LineAntialias.Normal, dim1Axis.m_majorGrid.m_color,
                                    ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);
                            }
                        }
                        // Minor grid lines are only drawn when the major grid of the same axis is
                        // also visible.
                        if ((dim1Axis.m_minorGrid != null) && dim1Axis.m_minorGrid.m_bVisible &&
                            (dim1Axis.m_majorGrid != null) && dim1Axis.m_majorGrid.m_bVisible && (aDim1MinorLineEnds != null))
                        {
                            aDim1MinorLineEnds = view3D.MoveTowardsCamera(aDim1MinorLineEnds, m_cfMinorGridShiftTowardsCamera);
                            this.m_ddMinorGridDim1 = m_Chart.m_rd.MakeLineDrawData3D(aDim1MinorLineEnds, true, 1f,
                                ElvaRo.RenderingDefinitions.LineOptimization.Hairline,
                                (ElvaRo.RenderingDefinitions.LinePattern)dim1Axis.m_minorGrid.m_enumPattern, dim1Axis.m_minorGrid.m_iPatternScale,
                                ElvaRo.RenderingDefinitions.LineAntialias.Normal, dim1Axis.m_minorGrid.m_color,
                                ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);
                        }
                    }

                    if ((dim2Axis != null) && dim2Axis.m_bVisible)
                    {
                        if ((dim2Axis.m_majorGrid != null) && dim2Axis.m_majorGrid.m_bVisible && (aDim2MajorLineEnds != null))
                        {
                            aDim2MajorLineEnds = view3D.MoveTowardsCamera(aDim2MajorLineEnds, m_cfMajorGridShiftTowardsCamera);
                            if (dim2Axis.m_bCustomTicksEnabled)
                            {
                                this.m_ddMajorGridDim2 = m_Chart.m_rd.MakeLineDrawData3D(RecalculateCustomTicksVector(dim2Axis, aDim2MajorLineEnds, aCatDimIndex2), true, 1f,
                                    ElvaRo.RenderingDefinitions.LineOptimization.Hairline,
                                    (ElvaRo.RenderingDefinitions.LinePattern)dim2Axis.m_majorGrid.m_enumPattern, dim2Axis.m_majorGrid.m_iPatternScale,
                                    ElvaRo.RenderingDefinitions.LineAntialias.Normal, CalculateCustomGridColors(dim2Axis),
                                    ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);
                            }
                            else
                            {
                                this.m_ddMajorGridDim2 = m_Chart.m_rd.MakeLineDrawData3D(aDim2MajorLineEnds, true, 1f,
                                    ElvaRo.RenderingDefinitions.LineOptimization.Hairline,
                                    (ElvaRo.RenderingDefinitions.LinePattern)dim2Axis.m_majorGrid.m_enumPattern, dim2Axis.m_majorGrid.m_iPatternScale,
                                    ElvaRo.RenderingDefinitions.LineAntialias.Normal, dim2Axis.m_majorGrid.m_color,
                                    ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);
                            }
                        }
                        if ((dim2Axis.m_minorGrid != null) && dim2Axis.m_minorGrid.m_bVisible &&
                            (dim2Axis.m_majorGrid != null) && dim2Axis.m_majorGrid.m_bVisible && (aDim2MinorLineEnds != null))
                        {
                            aDim2MinorLineEnds = view3D.MoveTowardsCamera(aDim2MinorLineEnds, m_cfMinorGridShiftTowardsCamera);
                            this.m_ddMinorGridDim2 = m_Chart.m_rd.MakeLineDrawData3D(aDim2MinorLineEnds, true, 1f,
                                ElvaRo.RenderingDefinitions.LineOptimization.Hairline,
                                (ElvaRo.RenderingDefinitions.LinePattern)dim2Axis.m_minorGrid.m_enumPattern, dim2Axis.m_minorGrid.m_iPatternScale,
                                ElvaRo.RenderingDefinitions.LineAntialias.Normal, dim2Axis.m_minorGrid.m_color,
                                ElvaRo.RenderingDefinitions.LineJointMitering.Mitered);
                        }
                    }
                }

				// The dirty flag is only cleared when the rebuild finishes. An early return or a
				// caught exception leaves it set, so the next render tries again.
				m_bIsDrawDataDirty = false;
			}
			catch(Exception ex)
			{
				string s = ex.Message;
			}
		}

		internal void GetPoints<T>(ref T coords) where T : IList<Vector3>
		{
			// Adds the eight corners of the last built bounding box. A wall that has not been
			// built adds eight points at the origin.
			foreach (Vector3 c in this.m_boundingBox.GetCorners())
			{
				coords.Add(c);
			}
        }

		/// <summary>
		/// Filters line-end pairs down to visible custom ticks styled Marker or Grid whose values
		/// are inside the axis range. Each kept tick contributes its two ends in order. Example: 3
		/// indices with 2 kept turns a 6-slot array into 4 vertices.
		/// </summary>
		internal Vector3[] RecalculateCustomTicksVector(Axis3DBase axisDim, Vector3[] aPositions, int[] customTickIndexs)
		{
			if (axisDim.m_bCustomTicksEnabled)
			{
				var ticks = axisDim.m_listSortedCustomAxisTicks;
				if (ticks.Count != axisDim.m_listSortedCustomAxisTicks.Count)
				{
					axisDim.UpdateSortedCustomAxisTickList();
					ticks = axisDim.m_listSortedCustomAxisTicks;
				}
				// No custom ticks means no lines, returned as an empty array rather than null.
				if (ticks.Count < 1)
				{
					return new Vector3[0];
				}

				int arrayLen = customTickIndexs.Length;
				Vector3[] position = new Vector3[arrayLen * 2];

				int visLen = 0;
				int lp = 0;
				for (int i = 0; i < arrayLen; i++)
				{
					int itick = customTickIndexs[i];
					// Hidden ticks do not use up a line-end pair. Other visible styles skip their
					// pair.
					if (ticks[itick].m_bVisible)
					{
						if ((ticks[itick].m_style == CustomTickStyle.TickAndGrid) || (ticks[itick].m_style == CustomTickStyle.Grid))
						{
							// Check if tick value exceeds axis scale boundaries
							double d = ticks[itick].m_dValue;
							if ((axisDim.m_dMinimum <= d) && (d <= axisDim.m_dMaximum))
							{
								position[visLen++] = aPositions[lp];
								lp++;
								position[visLen++] = aPositions[lp];
								lp++;
							}
						}
						else
						{
							lp += 2;
						}
					}
				}

				// The array is trimmed to the vertices actually written, so the renderer gets no
				// zeroed tail.
				if (visLen != arrayLen * 2)
				{
					System.Array.Resize(ref position, visLen);
				}
				return position;
			}
			return new Vector3[0];
		}

		/// <summary>
		/// Gives two identical colours per kept grid, one per line end, so the count matches the
		/// kept pairs. When custom ticks are disabled it returns an untrimmed array of 2 x count
		/// default colours.
		/// </summary>
		internal ColorRD[] CalculateCustomGridColors(Axis3DBase axisDim)
		{
			CustomAxisTickCollection ticks = axisDim.m_listSortedCustomGrids;	
			int arrayLen = ticks.Count;
			ColorRD[] colors = new ColorRD[arrayLen * 2];
			if (axisDim.m_bCustomTicksEnabled)
			{
				int visLen = 0;
				for(int i = 0; i < arrayLen; i++)
				{
					if(ticks[i].m_bVisible)
					{
						// Check if grid value exceeds axis scale boundaries
						double d = ticks[i].m_dValue;
						// Uses the same inclusive range test as RecalculateCustomTicksVector, so
						// lines and colours stay paired.
						if ((axisDim.m_dMinimum <= d) && (d <= axisDim.m_dMaximum))
						{
							colors[visLen++] = ticks[i].m_color;
							colors[visLen] = colors[visLen - 1];
							visLen++;
						}
					}
				}

				if(visLen != arrayLen * 2)
				{
					System.Array.Resize(ref colors, visLen);
				}
			}
			return colors;    
        }

        internal Axis3DBase GetDim1Axis()
        {
            View3D view3D = m_Parent as View3D;
            if (view3D == null)
            {
                return null;
            }

            // Dim1 is X on XY and XZ walls and Y on YZ walls. Dim2 is Y on XY walls and Z on XZ
            // and YZ walls. Primary and Secondary choose the axis copy; any other setting gives no
            // grid on that dimension.
            if (this is WallXY)
            {
                WallXY wall = this as WallXY;
                if (wall.m_xGridAxis == GridAxis.Primary)
                {
                    return view3D.m_XAxisPrimary3D;
                }
                if (wall.m_xGridAxis == GridAxis.Secondary)
                {
                    return view3D.m_XAxisSecondary3D;
                }
                return null;
            }
			if (this is WallXZ)
			{
				if (this is WallXZ)
				{
					WallXZ wall = this as WallXZ;
					if (wall.m_xGridAxis == GridAxis.Primary)
					{
						return view3D.m_XAxisPrimary3D;
					}
					if (wall.m_xGridAxis == GridAxis.Secondary)
					{
						return view3D.m_XAxisSecondary3D;
					}
					return null;
				}
			}
			if (this is WallYZ)
			{
				WallYZ wall = this as WallYZ;
				if (wall.m_yGridAxis == GridAxis.Primary)
				{
					return view3D.m_YAxisPrimary3D;
				}
				if (wall.m_yGridAxis == GridAxis.Secondary)
				{
					return view3D.m_YAxisSecondary3D;
				}
				return null;
			}
            return null;
        }

        internal Axis3DBase GetDim2Axis()
        {
            View3D view3D = m_Parent as View3D;
            if (view3D == null)
            {
                return null;
            }

            if (this is WallXY)
            {
                WallXY wall = this as WallXY;
                if (wall.m_yGridAxis == GridAxis.Primary)
                {
                    return view3D.m_YAxisPrimary3D;
                }
                if (wall.m_yGridAxis == GridAxis.Secondary)
                {
                    return view3D.m_YAxisSecondary3D;
                }
                return null;
            }
			if (this is WallXZ)
			{
				if (this is WallXZ)
				{
					WallXZ wall = this as WallXZ;
					if (wall.m_zGridAxis == GridAxis.Primary)
					{
						return view3D.m_ZAxisPrimary3D;
					}
					if (wall.m_zGridAxis == GridAxis.Secondary)
					{
						return view3D.m_ZAxisSecondary3D;
					}
					return null;
				}
			}
			else if (this is WallYZ)
			{
				WallYZ wall = this as WallYZ;
				if (wall.m_zGridAxis == GridAxis.Primary)
				{
					return view3D.m_ZAxisPrimary3D;
				}
				if (wall.m_zGridAxis == GridAxis.Secondary)
				{
					return view3D.m_ZAxisSecondary3D;
				}
				return null;
			}
			return null;
        }

        /// <summary>
        /// Takes the first end of each line pair (the line-end array holds two vertices per line),
        /// so 2n ends give n coordinates. Which component is read depends on the axis type.
        /// </summary>
        private float[] ExtractDimCoords(SharpDX.Vector3[] majorTickLineEnds, Axis3DBase axis)
        {
            if (majorTickLineEnds == null)
            {
                return null;
            }

            // Odd trailing ends are ignored by the integer division.
            int len = majorTickLineEnds.Length / 2;
            float[] coords = new float[len];

            if(axis is AxisX3D)
            {
                // X runs in the opposite sense to Y and Z here: X is reversed when the axis is
                // reversed, while Y and Z are reversed when it is not. This keeps strips ordered
                // from the face's topLeft corner.
                if(axis.m_bReversed)
                {
                    int k = 0;
                    for (int i = len - 1; i >= 0; --i)
                    {
                        coords[k++] = majorTickLineEnds[i * 2].X;
                    }
                }
                else
                {
                    for(int i = 0; i < len; ++i)
                    {
                        coords[i] = majorTickLineEnds[i * 2].X;
                    }
                }
            }
            else if(axis is AxisY3D)
            {
                if(axis.m_bReversed)
                {
                    for(int i = 0; i < len; ++i)
                    {
                        coords[i] = majorTickLineEnds[i * 2].Y;
                    }
                }
                else
                {
                    int k = 0;
                    for(int i = len - 1; i >= 0; --i)
                    {
                        coords[k++] = majorTickLineEnds[i * 2].Y;
                    }
                }
            }
            else if(axis is AxisZ3D)
            {
                if(axis.m_bReversed)
                {
                    for(int i = 0; i < len; ++i)
                    {
                        coords[i] = majorTickLineEnds[i * 2].Z;
                    }
                }
                else
                {
                    int k = 0;
                    for(int i = len - 1; i >= 0; --i)
                    {
                        coords[k++] = majorTickLineEnds[i * 2].Z;
                    }
                }
            }

            return coords;
        }

        private DrawData MakeWallDrawData(float width, float height, float depth, Vector3 center, ColorRD color,
            SharpDX.Vector3[] majorTickLineEndsDim1, SharpDX.Vector3[] majorTickLineEndsDim2)
        {
			// Exactly one face of the slab is flagged, the one facing the chart contents. The
			// other five faces are solid wall colour (5 faces x 2 triangles x 3 vertices = 30
			// vertices), and the flagged face is replaced by the striped cell grid.
			bool bOmitBack = (m_wallType == WallType.Back);
			bool bOmitFront = (m_wallType == WallType.Front);
			bool bOmitRight = (m_wallType == WallType.Right);
			bool bOmitLeft = (m_wallType == WallType.Left);
			bool bOmitBottom = (m_wallType == WallType.Bottom);
			bool bOmitTop = (m_wallType == WallType.Top);

			Axis3DBase dim1Axis = GetDim1Axis();
			Axis3DBase dim2Axis = GetDim2Axis();

			int dim1Len = 0, dim2Len = 0;

			float[] dim1Coords = ExtractDimCoords(majorTickLineEndsDim1, dim1Axis);
			float[] dim2Coords = ExtractDimCoords(majorTickLineEndsDim2, dim2Axis);

			if (dim1Coords != null)
            {
				if(m_wallGridStrips == WallGridStrip.Both ||
					m_wallGridStrips == WallGridStrip.Dim1)
				{
					dim1Len = dim1Coords.Length;
				}
			}

			if (dim2Coords != null)
            {
				if (m_wallGridStrips == WallGridStrip.Both ||
					m_wallGridStrips == WallGridStrip.Dim2)
				{
					dim2Len = dim2Coords.Length;
				}
			}

            // n tick coordinates split the face into n+1 strips: edge to first tick, tick to tick,
            // last tick to the other edge. Example: ticks at 10 and 20 on a face spanning -50..50
            // give [-50,10], [10,20] and [20,50].
            int columns = dim1Len + 1; 
            int rows = dim2Len + 1;         


            BeginEndData[] detailColumns = new BeginEndData[columns];
            BeginEndData[] detailRows = new BeginEndData[rows];

            // The face vertex arrays must match the omit flags. Each wall type omits exactly one
            // face, so the five remaining faces fill all 30 slots.
            var side = new PointFloat3DNormal[(5) * 2 * 3];

            PointFloat3DNormal[] detailedWallStripSide = null;

            SharpDX.Vector3 topLeftBack = new SharpDX.Vector3(center.X - width / 2, center.Y + height / 2, center.Z - depth / 2);
            SharpDX.Vector3 topRightBack = new SharpDX.Vector3(center.X + width / 2, center.Y + height / 2, center.Z - depth / 2);
            SharpDX.Vector3 bottomRightBack = new SharpDX.Vector3(center.X + width / 2, center.Y - height / 2, center.Z - depth / 2);
            SharpDX.Vector3 bottomleftBack = new SharpDX.Vector3(center.X - width / 2, center.Y - height / 2, center.Z - depth / 2);
            SharpDX.Vector3 topLeftFront = new SharpDX.Vector3(center.X - width / 2, center.Y + height / 2, center.Z + depth / 2);
            SharpDX.Vector3 topRightFront = new SharpDX.Vector3(center.X + width / 2, center.Y + height / 2, center.Z + depth / 2);
            SharpDX.Vector3 bottomRightFront = new SharpDX.Vector3(center.X + width / 2, center.Y - height / 2, center.Z + depth / 2);
            SharpDX.Vector3 bottomleftFront = new SharpDX.Vector3(center.X - width / 2, center.Y - height / 2, center.Z + depth / 2);

            this.m_boundingBox = new BoundingBox(
                new Vector3(center.X - width / 2, center.Y - height / 2, center.Z - depth / 2),
                new Vector3(center.X + width / 2, center.Y + height / 2, center.Z + depth / 2));

            int iIndex = 0;
            int iWallColor = color.ToArgb();
            //Back.
            if(!bOmitBack)
            {
                side[iIndex].Color = iWallColor;
                // Two triangles per face. Keep the corner order consistent within each face,
                // because it sets the winding seen by the renderer.
                side[iIndex].X = topLeftBack.X; side[iIndex].Y = topLeftBack.Y; side[iIndex++].Z = topLeftBack.Z;
                side[iIndex].Color = iWallColor;
                side[iIndex].X = topRightBack.X;	side[iIndex].Y = topRightBack.Y;	side[iIndex++].Z = topRightBack.Z;
                side[iIndex].Color = iWallColor;
                side[iIndex].X = bottomleftBack.X;	side[iIndex].Y = bottomleftBack.Y;	side[iIndex++].Z = bottomleftBack.Z;
                side[iIndex].Color = iWallColor;
                side[iIndex].X = topRightBack.X;	side[iIndex].Y = topRightBack.Y;	side[iIndex++].Z = topRightBack.Z;
                side[iIndex].Color = iWallColor;
                side[iIndex].X = bottomRightBack.X;	side[iIndex].Y = bottomRightBack.Y;	side[iIndex++].Z = bottomRightBack.Z;
                side[iIndex].Color = iWallColor;
                side[iIndex].X = bottomleftBack.X;	side[iIndex].Y = bottomleftBack.Y;	side[iIndex++].Z = bottomleftBack.Z;
            }
            else
            {
                SharpDX.Vector3 topLeft = topLeftBack;
                SharpDX.Vector3 topRight = topRightBack;
                SharpDX.Vector3 bottomRight = bottomRightBack;
                SharpDX.Vector3 bottomleft = bottomleftBack;

                // The striped face is the slab's inner side at -depth/2 from the centre, which for
                // the Back wall is the data box's back edge.
                detailColumns[0].Begin = topLeft.X;
				// With no ticks there is one strip (columns = 1). Index 0 and columns-1 are the
				// same entry, so the later assignment sets the full edge-to-edge span.
				detailColumns[0].End = (dim1Len > 0) ? dim1Coords[0] : topRight.X;
                for (int i = 1; i < columns - 1; i++)
                {
                    detailColumns[i].Begin = dim1Coords[i - 1];
                    detailColumns[i].End = dim1Coords[i];
                }
				detailColumns[columns - 1].Begin = (dim1Len > 0) ? dim1Coords[dim1Len - 1] : topLeft.X;
                detailColumns[columns - 1].End = bottomRight.X;


                detailRows[0].Begin = topLeft.Y;
                detailRows[0].End = (dim2Len > 0) ? dim2Coords[0] : bottomleft.Y;
                for (int i = 1; i < rows - 1; ++i)
                {
                    detailRows[i].Begin = dim2Coords[i - 1];
                    detailRows[i].End = dim2Coords[i];
                }
                detailRows[rows - 1].Begin = (dim2Len > 0) ? dim2Coords[dim2Len - 1] : topLeft.Y;
                detailRows[rows - 1].End = bottomleftBack.Y;

                detailedWallStripSide = MakeWallGridSideVerticesXY(detailColumns, detailRows, topLeft.Z, false, false);
            }

            //Front.
            if(!bOmitFront)
            {
                side[iIndex].Color = iWallColor;
                side[iIndex].X = topRightFront.X;	side[iIndex].Y = topRightFront.Y;	side[iIndex++].Z = topRightFront.Z;
                side[iIndex].Color = iWallColor;
                side[iIndex].X = topLeftFront.X;	side[iIndex].Y = topLeftFront.Y;	side[iIndex++].Z = topLeftFront.Z;
                side[iIndex].Color = iWallColor;
                side[iIndex].X = bottomRightFront.X;	side[iIndex].Y = bottomRightFront.Y;	side[iIndex++].Z = bottomRightFront.Z;
                side[iIndex].Color = iWallColor;
                side[iIndex].X = topLeftFront.X;	side[iIndex].Y = topLeftFront.Y;	side[iIndex++].Z = topLeftFront.Z;
                side[iIndex].Color = iWallColor;
                side[iIndex].X = bottomleftFront.X;	side[iIndex].Y = bottomleftFront.Y;	side[iIndex++].Z = bottomleftFront.Z;
                side[iIndex].Color = iWallColor;
                side[iIndex].X = bottomRightFront.X;	side[iIndex].Y = bottomRightFront.Y;	side[iIndex++].Z = bottomRightFront.Z;
            }
            else
            {
                // Corners are relabelled so that the striped grid's top-left corner is the corner
                // nearest the grid origin for this face. The Front, Right and Top branches also
                // reverse the dim2 coordinates to match.
                SharpDX.Vector3 topLeft = bottomleftFront;
                SharpDX.Vector3 topRight = bottomRightFront;
                SharpDX.Vector3 bottomRight = topRightFront;
                SharpDX.Vector3 bottomleft = topLeftFront;

                detailColumns[0].Begin = topLeft.X;
				detailColumns[0].End = (dim1Len > 0) ? dim1Coords[0] : topRight.X;
                
                for (int i = 1; i < columns - 1; i++)
                {
                    detailColumns[i].Begin = dim1Coords[i - 1];
                    detailColumns[i].End = dim1Coords[i];
                }
				detailColumns[columns - 1].Begin = (dim1Len > 0) ? dim1Coords[dim1Len - 1] : topLeft.X;
                detailColumns[columns - 1].End = bottomRight.X;                

                // Dim2 coordinates are reversed here so that rows run from this face's topLeft
                // corner toward bottomleft. Example: 10, 20, 30 becomes 30, 20, 10.
                float[] invDim2Coord = new float[dim2Len];

                int iFillIndex = 0;
                for (int i = dim2Len - 1; i >= 0; i--)
                {
                    invDim2Coord[iFillIndex++] = dim2Coords[i];
                }

                detailRows[0].Begin = topLeft.Y;
                detailRows[0].End = (dim2Len > 0) ? invDim2Coord[0] : bottomleft.Y;
                for (int i = 1; i < rows - 1; ++i)
                {
                    detailRows[i].Begin = invDim2Coord[i - 1];
                    detailRows[i].End = invDim2Coord[i];
                }
				detailRows[rows - 1].Begin = (dim2Len > 0) ? invDim2Coord[dim2Len - 1] : topLeft.Y;
                detailRows[rows - 1].End = bottomleft.Y;

                detailedWallStripSide = MakeWallGridSideVerticesXY(detailColumns, detailRows, topLeft.Z, false, true);
            }

            //Right.
            if(!bOmitRight)
            {
                side[iIndex].Color = iWallColor;
                side[iIndex].X = topLeftFront.X;	side[iIndex].Y = topLeftFront.Y;	side[iIndex++].Z = topLeftFront.Z;
                side[iIndex].Color = iWallColor;
                side[iIndex].X = topLeftBack.X;	side[iIndex].Y = topLeftBack.Y;	side[iIndex++].Z = topLeftBack.Z;
                side[iIndex].Color = iWallColor;
                side[iIndex].X = bottomleftFront.X;	side[iIndex].Y = bottomleftFront.Y;	side[iIndex++].Z = bottomleftFront.Z;
                side[iIndex].Color = iWallColor;
                side[iIndex].X = topLeftBack.X;	side[iIndex].Y = topLeftBack.Y;	side[iIndex++].Z = topLeftBack.Z;
                side[iIndex].Color = iWallColor;
                side[iIndex].X = bottomleftBack.X;	side[iIndex].Y = bottomleftBack.Y;	side[iIndex++].Z = bottomleftBack.Z;
                side[iIndex].Color = iWallColor;
                side[iIndex].X = bottomleftFront.X;	side[iIndex].Y = bottomleftFront.Y;	side[iIndex++].Z = bottomleftFront.Z;
            }
            else
            {
                SharpDX.Vector3 topLeft = topLeftBack;
                SharpDX.Vector3 topRight = topLeftFront;
                SharpDX.Vector3 bottomRight = bottomleftFront;
                SharpDX.Vector3 bottomleft = bottomleftBack;

                detailColumns[0].Begin = topLeft.Y;
				detailColumns[0].End = (dim1Len > 0) ? dim1Coords[0] : topRight.Y;
                
                for (int i = 1; i < columns - 1; i++)
                {
                    detailColumns[i].Begin = dim1Coords[i - 1];
                    detailColumns[i].End = dim1Coords[i];
                }
				detailColumns[columns - 1].Begin = (dim1Len > 0) ? dim1Coords[dim1Len - 1] : topLeft.Y;
                detailColumns[columns - 1].End = bottomRight.Y;

                float[] invDim2Coord = new float[dim2Len];

                int iFillIndex = 0;
                for (int i = dim2Len - 1; i >= 0; i--)
                {
                    invDim2Coord[iFillIndex++] = dim2Coords[i];
                }

                detailRows[0].Begin = topLeft.Z;
				detailRows[0].End = (dim2Len > 0) ? invDim2Coord[0] : topRight.Z;
                for (int i = 1; i < rows - 1; ++i)
                {
                    detailRows[i].Begin = invDim2Coord[i - 1];
                    detailRows[i].End = invDim2Coord[i];
                }
				detailRows[rows - 1].Begin = (dim2Len > 0) ? invDim2Coord[dim2Len - 1] : topLeft.Z;
                detailRows[rows - 1].End = topRight.Z;

				// The last argument tells the grid builder to shift the row parity by one when
				// there is more than one row, so that the stripes line up with the opposite wall's
				// pattern.
				detailedWallStripSide = MakeWallGridSideVerticesYZ(detailColumns, detailRows, topLeft.X, false, true);
            }

            //Left.
            if(!bOmitLeft)
            {
                side[iIndex].Color = iWallColor;
                side[iIndex].X = topRightBack.X;	side[iIndex].Y = topRightBack.Y;	side[iIndex++].Z = topRightBack.Z;	
                side[iIndex].Color = iWallColor;
                side[iIndex].X = topRightFront.X;	side[iIndex].Y = topRightFront.Y;	side[iIndex++].Z = topRightFront.Z;
                side[iIndex].Color = iWallColor;
                side[iIndex].X = bottomRightBack.X;	side[iIndex].Y = bottomRightBack.Y;	side[iIndex++].Z = bottomRightBack.Z;
                side[iIndex].Color = iWallColor;
                side[iIndex].X = topRightFront.X;	side[iIndex].Y = topRightFront.Y;	side[iIndex++].Z = topRightFront.Z;
                side[iIndex].Color = iWallColor;
                side[iIndex].X = bottomRightFront.X;	side[iIndex].Y = bottomRightFront.Y;	side[iIndex++].Z = bottomRightFront.Z;
                side[iIndex].Color = iWallColor;
                side[iIndex].X = bottomRightBack.X;	side[iIndex].Y = bottomRightBack.Y;	side[iIndex++].Z = bottomRightBack.Z;
            }
            else
            {
                SharpDX.Vector3 topLeft = topRightFront;
                SharpDX.Vector3 topRight = bottomRightBack;
                SharpDX.Vector3 bottomRight = bottomRightFront;
                SharpDX.Vector3 bottomleft = topRightBack;

                detailColumns[0].Begin = topLeft.Y;
				detailColumns[0].End = (dim1Len > 0) ? dim1Coords[0] : topRight.Y;
                
                for (int i = 1; i < columns - 1; ++i)
                {
                    detailColumns[i].Begin = dim1Coords[i - 1];
                    detailColumns[i].End = dim1Coords[i];
                }
				detailColumns[columns - 1].Begin = (dim1Len > 0) ? dim1Coords[dim1Len - 1] : topLeft.Y;
                detailColumns[columns - 1].End = bottomRight.Y;

                detailRows[0].Begin = topLeft.Z;
				detailRows[0].End = (dim2Len > 0) ? dim2Coords[0] : topRight.Z;
                
                for (int i = 1; i < rows - 1; ++i)
                {
                    detailRows[i].Begin = dim2Coords[i - 1];
                    detailRows[i].End = dim2Coords[i];
                }
				detailRows[rows - 1].Begin = (dim2Len > 0) ? dim2Coords[dim2Len - 1] : topLeft.Z;
                detailRows[rows - 1].End = bottomleft.Z;

                detailedWallStripSide = MakeWallGridSideVerticesYZ(detailColumns, detailRows, topLeft.X, false, false);
            }

            //Bottom.
            if(!bOmitBottom)
            {
                {
                    side[iIndex].Color = iWallColor;
                    side[iIndex].X = topLeftFront.X; side[iIndex].Y = topLeftFront.Y; side[iIndex++].Z = topLeftFront.Z;
                    side[iIndex].Color = iWallColor;
                    side[iIndex].X = topRightFront.X;	side[iIndex].Y = topRightFront.Y;	side[iIndex++].Z = topRightFront.Z;
                    side[iIndex].Color = iWallColor;
                    side[iIndex].X = topLeftBack.X;	side[iIndex].Y = topLeftBack.Y;	side[iIndex++].Z = topLeftBack.Z;
                    side[iIndex].Color = iWallColor;
                    side[iIndex].X = topRightFront.X;	side[iIndex].Y = topRightFront.Y;	side[iIndex++].Z = topRightFront.Z;
                    side[iIndex].Color = iWallColor;
                    side[iIndex].X = topRightBack.X;	side[iIndex].Y = topRightBack.Y;	side[iIndex++].Z = topRightBack.Z;
                    side[iIndex].Color = iWallColor;
                    side[iIndex].X = topLeftBack.X;	side[iIndex].Y = topLeftBack.Y;	side[iIndex++].Z = topLeftBack.Z;
                }
            }
            else
            {
                SharpDX.Vector3 topLeft = topLeftFront;
                SharpDX.Vector3 topRight = topRightFront;
                SharpDX.Vector3 bottomRight = topRightBack;
                SharpDX.Vector3 bottomleft = topLeftBack;

                detailColumns[0].Begin = topLeft.X;
				detailColumns[0].End = (dim1Len > 0) ? dim1Coords[0] : topRight.X;
                
                for (int i = 1; i < columns - 1; i++)
                {
                    detailColumns[i].Begin = dim1Coords[i - 1];
                    detailColumns[i].End = dim1Coords[i];
                }
				detailColumns[columns - 1].Begin = (dim1Len > 0) ? dim1Coords[dim1Len - 1] : topLeft.X;
                detailColumns[columns - 1].End = bottomRight.X;

                detailRows[0].Begin = topLeft.Z;
				detailRows[0].End = (dim2Len > 0) ? dim2Coords[0] : bottomleft.Z;
                for (int i = 1; i < rows - 1; ++i)
                {
                    detailRows[i].Begin = dim2Coords[i - 1];
                    detailRows[i].End = dim2Coords[i];
                }
				detailRows[rows - 1].Begin = (dim2Len > 0) ? dim2Coords[dim2Len - 1] : topLeft.Z;
                detailRows[rows - 1].End = bottomleft.Z;

                detailedWallStripSide = MakeWallGridSideVerticesXZ(detailColumns, detailRows, topLeft.Y, false, false);
            }

            //Top.
            if(!bOmitTop)
            {
                side[iIndex].Color = iWallColor;
                side[iIndex].X = bottomleftBack.X; side[iIndex].Y = bottomleftBack.Y; side[iIndex++].Z = bottomleftBack.Z;
                side[iIndex].Color = iWallColor;
                side[iIndex].X = bottomRightBack.X;	side[iIndex].Y = bottomRightBack.Y;	side[iIndex++].Z = bottomRightBack.Z;
                side[iIndex].Color = iWallColor;
                side[iIndex].X = bottomleftFront.X;	side[iIndex].Y = bottomleftFront.Y;	side[iIndex++].Z = bottomleftFront.Z;
                side[iIndex].Color = iWallColor;
                side[iIndex].X = bottomRightBack.X;	side[iIndex].Y = bottomRightBack.Y;	side[iIndex++].Z = bottomRightBack.Z;
                side[iIndex].Color = iWallColor;
                side[iIndex].X = bottomRightFront.X;	side[iIndex].Y = bottomRightFront.Y;	side[iIndex++].Z = bottomRightFront.Z;
                side[iIndex].Color = iWallColor;
                side[iIndex].X = bottomleftFront.X;	side[iIndex].Y = bottomleftFront.Y;	side[iIndex++].Z = bottomleftFront.Z;
            }
            else
            {
                SharpDX.Vector3 topLeft = bottomleftBack;
                SharpDX.Vector3 topRight = bottomRightBack;
                SharpDX.Vector3 bottomRight = bottomRightFront;
                SharpDX.Vector3 bottomleft = bottomleftFront;

                detailColumns[0].Begin = topLeft.X;
				detailColumns[0].End = (dim1Len > 0) ? dim1Coords[0] : topRight.X;
                
                for (int i = 1; i < columns - 1; i++)
                {
                    detailColumns[i].Begin = dim1Coords[i - 1];
                    detailColumns[i].End = dim1Coords[i];
                }
				detailColumns[columns - 1].Begin = (dim1Len > 0) ? dim1Coords[dim1Len - 1] : topLeft.X;
                detailColumns[columns - 1].End = topRight.X;

                float[] invDim2Coord = new float[dim2Len];

                int iFillIndex = 0;
                for (int i = dim2Len - 1; i >= 0; i--)
                {
                    invDim2Coord[iFillIndex++] = dim2Coords[i];
                }

                detailRows[0].Begin = topLeft.Z;
				detailRows[0].End = (dim2Len > 0) ? invDim2Coord[0] : bottomRight.Z;
                for (int i = 1; i < rows - 1; ++i)
                {
                    detailRows[i].Begin = invDim2Coord[i - 1];
                    detailRows[i].End = invDim2Coord[i];
                }
				detailRows[rows - 1].Begin = (dim2Len > 0) ? invDim2Coord[dim2Len - 1] : topLeft.Z;
                detailRows[rows - 1].End = bottomRight.Z;

                detailedWallStripSide = MakeWallGridSideVerticesXZ(detailColumns, detailRows, topRight.Y, false, true);
            }

            // Solid faces and striped cells are passed to the renderer as separate triangle lists.
            return m_Chart.m_rd.MakeWallDrawDataFromTriangleList(side, detailedWallStripSide);
        }

        private PointFloat3DNormal[] MakeWallGridSideVerticesXY(BeginEndData[] columns, BeginEndData[] rows, float z, bool colorEvenColumns, bool colorEvenRows)
        {
			int cLen = columns.Length;
			int rLen = rows.Length;

			int iWallColor = m_material.m_material.m_diffuseColor.ToArgb();
			int iColColor = m_colorWallGridDim1.ToArgb();
			int iRowColor = m_colorWallGridDim2.ToArgb();
			// The cross colour is the midpoint blend of the two strip colours, used where an odd
			// column meets an odd row.
			int iCrossColor = m_colorWallGridDim1.CalculateGradient(m_colorWallGridDim2, 50).ToArgb();

			int colorBySide = 0;

			// Each cell is two triangles of six vertices, so a 3 x 2 grid needs 36 vertices.
			var side = new PointFloat3DNormal[(cLen * rLen) * 2 * 3];
			int index = 0;

			// The parity shift is only applied with more than one cell. With a single cell the
			// shift is ignored, so that cell keeps the unshifted parity.
			int iColIndexShift = ((colorEvenColumns) && (cLen > 1)) ? 1 : 0;
			int iRowIndexShift = ((colorEvenRows) && (rLen > 1)) ? 1 : 0;

			SharpDX.Vector3 p1, p2, p3, p4;

			// Only the Front wall's striped face has a +Z normal. All other XY grids use -Z.
			float normalZ = -1.0f;
			if (this.m_wallType == WallType.Front)
			{
				normalZ = 1.0f;
			}

			for (int col = 0; col < cLen; col++)
			{
				for (int row = 0; row < rLen; row++)
				{
					colorBySide = CalculateCellColor(iWallColor, iColColor, iRowColor, iCrossColor, iColIndexShift, iRowIndexShift, col, row);

					p1 = new SharpDX.Vector3(columns[col].Begin, rows[row].Begin, z);
					p2 = new SharpDX.Vector3(columns[col].End, rows[row].Begin, z);
					p3 = new SharpDX.Vector3(columns[col].Begin, rows[row].End, z);
					p4 = new SharpDX.Vector3(columns[col].End, rows[row].End, z);

					side[index].X = p1.X; side[index].Y = p1.Y; side[index].Z = p1.Z; side[index].NZ = normalZ; side[index++].Color = colorBySide;
					side[index].X = p2.X; side[index].Y = p2.Y; side[index].Z = p2.Z; side[index].NZ = normalZ; side[index++].Color = colorBySide;
					side[index].X = p3.X; side[index].Y = p3.Y; side[index].Z = p3.Z; side[index].NZ = normalZ; side[index++].Color = colorBySide;

					side[index].X = p2.X; side[index].Y = p2.Y; side[index].Z = p2.Z; side[index].NZ = normalZ; side[index++].Color = colorBySide;
					side[index].X = p4.X; side[index].Y = p4.Y; side[index].Z = p4.Z; side[index].NZ = normalZ; side[index++].Color = colorBySide;
					side[index].X = p3.X; side[index].Y = p3.Y; side[index].Z = p3.Z; side[index].NZ = normalZ; side[index++].Color = colorBySide;
				}
			}

			return side;
        }

        private PointFloat3DNormal[] MakeWallGridSideVerticesYZ(BeginEndData[] columns, BeginEndData[] rows, float x, bool colorEvenColumns, bool colorEvenRows)
        {
			int cLen = columns.Length;
			int rLen = rows.Length;

			int iWallColor = m_material.m_material.m_diffuseColor.ToArgb();
			int iColColor = m_colorWallGridDim1.ToArgb();
			int iRowColor = m_colorWallGridDim2.ToArgb();
			int iCrossColor = m_colorWallGridDim1.CalculateGradient(m_colorWallGridDim2, 50).ToArgb();
			int colorBySide = 0;

			var side = new PointFloat3DNormal[(cLen * rLen) * 2 * 3];
			int index = 0;

			int iColIndexShift = ((colorEvenColumns) && (cLen > 1)) ? 1 : 0;
			int iRowIndexShift = ((colorEvenRows) && (rLen > 1)) ? 1 : 0;


			
			// Only the Left wall gets +X. Right and any other YZ grid use -X.
			float normalX = -1.0f;
			if (this.m_wallType == WallType.Left)
			{
				normalX = 1.0f;
			}

			for (int col = 0; col < cLen; col++)
			{
				for (int row = 0; row < rLen; row++)
				{
					colorBySide = CalculateCellColor(iWallColor, iColColor, iRowColor, iCrossColor, iColIndexShift, iRowIndexShift, col, row);

					SharpDX.Vector3 p1 = new SharpDX.Vector3(x, columns[col].Begin, rows[row].Begin);
					SharpDX.Vector3 p2 = new SharpDX.Vector3(x, columns[col].End, rows[row].Begin);
					SharpDX.Vector3 p3 = new SharpDX.Vector3(x, columns[col].Begin, rows[row].End);
					SharpDX.Vector3 p4 = new SharpDX.Vector3(x, columns[col].End, rows[row].End);

					side[index].X = p1.X; side[index].Y = p1.Y; side[index].Z = p1.Z; side[index].NX = normalX; side[index++].Color = colorBySide;
					side[index].X = p2.X; side[index].Y = p2.Y; side[index].Z = p2.Z; side[index].NX = normalX; side[index++].Color = colorBySide;
					side[index].X = p3.X; side[index].Y = p3.Y; side[index].Z = p3.Z; side[index].NX = normalX; side[index++].Color = colorBySide;

					side[index].X = p2.X; side[index].Y = p2.Y; side[index].Z = p2.Z; side[index].NX = normalX; side[index++].Color = colorBySide;
					side[index].X = p4.X; side[index].Y = p4.Y; side[index].Z = p4.Z; side[index].NX = normalX; side[index++].Color = colorBySide;
					side[index].X = p3.X; side[index].Y = p3.Y; side[index].Z = p3.Z; side[index].NX = normalX; side[index++].Color = colorBySide;
				}
			}

			return side;
		}

        private PointFloat3DNormal[] MakeWallGridSideVerticesXZ(BeginEndData[] columns, BeginEndData[] rows, float y, bool colorEvenColumns, bool colorEvenRows)
        {
			int cLen = columns.Length;
			int rLen = rows.Length;

			int iWallColor = m_material.m_material.m_diffuseColor.ToArgb();
			int iColColor = m_colorWallGridDim1.ToArgb();
			int iRowColor = m_colorWallGridDim2.ToArgb();
			int iCrossColor = m_colorWallGridDim1.CalculateGradient(m_colorWallGridDim2, 50).ToArgb();
			int colorBySide = 0;

			var side = new PointFloat3DNormal[(cLen * rLen) * 2 * 3];
			int index = 0;

			int iColIndexShift = ((colorEvenColumns) && (cLen > 1)) ? 1 : 0;
			int iRowIndexShift = ((colorEvenRows) && (rLen > 1)) ? 1 : 0;

			SharpDX.Vector3 p1, p2, p3, p4;

			// Top gets -Y and all other XZ grids get +Y.
			float normalY = 1.0f;
			if (this.m_wallType == WallType.Top)
			{
				normalY = -1.0f;
			}

			for (int col = 0; col < cLen; col++)
			{
				for (int row = 0; row < rLen; row++)
				{
					colorBySide = CalculateCellColor(iWallColor, iColColor, iRowColor, iCrossColor, iColIndexShift, iRowIndexShift, col, row);

					p1 = new SharpDX.Vector3(columns[col].Begin, y, rows[row].Begin);
					p2 = new SharpDX.Vector3(columns[col].End, y, rows[row].Begin);
					p3 = new SharpDX.Vector3(columns[col].Begin, y, rows[row].End);
					p4 = new SharpDX.Vector3(columns[col].End, y, rows[row].End);

					side[index].X = p1.X; side[index].Y = p1.Y; side[index].Z = p1.Z; side[index].NY = normalY; side[index++].Color = colorBySide;
					side[index].X = p2.X; side[index].Y = p2.Y; side[index].Z = p2.Z; side[index].NY = normalY; side[index++].Color = colorBySide;
					side[index].X = p3.X; side[index].Y = p3.Y; side[index].Z = p3.Z; side[index].NY = normalY; side[index++].Color = colorBySide;

					side[index].X = p2.X; side[index].Y = p2.Y; side[index].Z = p2.Z; side[index].NY = normalY; side[index++].Color = colorBySide;
					side[index].X = p4.X; side[index].Y = p4.Y; side[index].Z = p4.Z; side[index].NY = normalY; side[index++].Color = colorBySide;
					side[index].X = p3.X; side[index].Y = p3.Y; side[index].Z = p3.Z; side[index].NY = normalY; side[index++].Color = colorBySide;
				}
			}

			return side;
		}

		/// <summary>
		/// Cells alternate by parity. Odd columns take the dim1 colour, odd rows the dim2 colour,
		/// and cells odd in both take the 50 percent blend of the two. Each switch flag shifts its
		/// axis parity by one. Example, no switches and zero shifts: (1,0) gets the dim1 colour,
		/// (1,1) the blend, and (0,0) the wall colour.
		/// </summary>
		private int CalculateCellColor(int iWallColor, int iColColor, int iRowColor, int iCrossColor, int iColIndexShift, int iRowIndexShift, int iCol, int iRow)
		{
			int colorBySide = 0;

			if (m_bSwitchGridFillOnAxis1 && !m_bSwitchGridFillOnAxis2)
			{
				if (((iCol + 1) % 2 != iColIndexShift) && (iRow % 2 != iRowIndexShift))
				{
					colorBySide = iCrossColor;
				}
				else if ((iCol + 1) % 2 != iColIndexShift)
				{
					colorBySide = iColColor;
				}
				else if ((iRow) % 2 != iRowIndexShift)
				{
					colorBySide = iRowColor;
				}
				else
				{
					colorBySide = iWallColor;
				}
			}
			else if (!m_bSwitchGridFillOnAxis1 && m_bSwitchGridFillOnAxis2)
			{
				if (((iCol) % 2 != iColIndexShift) && ((iRow + 1) % 2 != iRowIndexShift))
				{
					colorBySide = iCrossColor;
				}
				else if ((iCol) % 2 != iColIndexShift)
				{
					colorBySide = iColColor;
				}
				else if ((iRow + 1) % 2 != iRowIndexShift)
				{
					colorBySide = iRowColor;
				}
				else
				{
					colorBySide = iWallColor;
				}
			}
			else if (m_bSwitchGridFillOnAxis1 && m_bSwitchGridFillOnAxis2)
			{
				if (((iCol + 1) % 2 != iColIndexShift) && ((iRow + 1) % 2 != iRowIndexShift))
				{
					colorBySide = iCrossColor;
				}
				else if ((iCol + 1) % 2 != iColIndexShift)
				{
					colorBySide = iColColor;
				}
				else if ((iRow + 1) % 2 != iRowIndexShift)
				{
					colorBySide = iRowColor;
				}
				else
				{
					colorBySide = iWallColor;
				}
			}
			else
			{
				if ((iCol % 2 != iColIndexShift) && (iRow % 2 != iRowIndexShift))
				{
					colorBySide = iCrossColor;
				}
				else if (iCol % 2 != iColIndexShift)
				{
					colorBySide = iColColor;
				}
				else if (iRow % 2 != iRowIndexShift)
				{
					colorBySide = iRowColor;
				}
				else
				{
					colorBySide = iWallColor;
				}
			}

			return colorBySide;
		}			
		
		/// <summary>
		/// Calculate boolean value if to switch the grid strip fill color or not.
		/// </summary>
		/// <param name="majorTickCount">Length of the major tick coordinates.</param>
		internal bool SwitchGridFillColor(Axis3DBase axis, int majorTickCount, WallGridStrip dim)
		{
			bool bSwitchGridFillOnAxis = false;

			double dGridRange = 0;

			// With no ticks the previous decision is kept unchanged.
			if (majorTickCount < 1)
			{
				return axis.m_bSwitchGridFillOnAxisLast;
			}
			// If there is only 1 major tick, compare with gridRange to see if should switch color
			else if (majorTickCount < 2)
			{
				// A single tick cannot give a spacing, so the spacing saved from the last
				// multi-tick call is reused. Before any such call it is 0.
				dGridRange = axis.m_dLastGridFillGridRange;

				double dFirstMajorTick = 0;

				if (axis.m_bCustomTicksEnabled)
				{
					dFirstMajorTick = axis.m_listSortedCustomAxisTicks[0].m_dValue;
				}
				else
				{
					dFirstMajorTick = axis.m_majorTickValues[0];
				}

				// The stripe period is two tick spacings. d is how far the reference tick sits
				// from a period boundary, folded so it is never more than one spacing away.
				double dGridRangeActual = dGridRange * 2;

				double d = Math.Abs(dFirstMajorTick % dGridRangeActual);
				if (dGridRange < Math.Abs(dGridRangeActual - d))
				{
					d = Math.Abs(dGridRangeActual - d);
				}

				// Linear scale
				if (axis.m_scaleType == ScaleType.Linear)
				{
					if (Math.Abs(dGridRangeActual - d) < dGridRange / 10)
					{
						d = 0;
					}
					if (dGridRange / 4 < d)
					{
						bSwitchGridFillOnAxis = true;
					}
				}
				// Logarithmic scale
				else
				{
					if (Math.Abs(dGridRangeActual - d) < dGridRange / 2)
					{
						d = 0;
					}
					if (dGridRange / 2 < d)
					{
						bSwitchGridFillOnAxis = true;
					}
				}

				axis.m_bSwitchGridFillOnAxisLast = bSwitchGridFillOnAxis;
				return bSwitchGridFillOnAxis;
			}


			// Strip parity is only worked out when this dimension actually shows strips. Otherwise
			// the result stays false.
			if (m_wallGridStrips == WallGridStrip.Both || m_wallGridStrips == dim)
			{
				double[] majorValues = null;
				if (axis.m_bCustomTicksEnabled)
				{
					majorValues = GetCustomTickValues(axis.m_listSortedCustomGrids);
				}
				else
				{
					majorValues = axis.m_majorTickValues;
				}

				bool bIndexesShifted = false;
				double dMinGridValue = 0;

				bool bReversed = axis.m_bReversed;
				bool bIsAxisX3D = axis is AxisX3D;
				// Linear scale
				if (axis.m_scaleType == ScaleType.Linear)
				{
					if (bIsAxisX3D)
					{
						if (bReversed)
						{
							// The reference tick is the one at this face's starting corner, which
							// depends on the axis type and reversal the same way as
							// ExtractDimCoords. From here on at least two ticks are required.
							dMinGridValue = majorValues[majorTickCount - 1];
							// Value is 0, need to use previous value for determination
							if (dMinGridValue == 0)
							{
								dMinGridValue = majorValues[majorTickCount - 2];
								bIndexesShifted = true;
							}
						}
						else
						{
							dMinGridValue = majorValues[0];
							// Value is 0, need to use previous value for determination
							if (dMinGridValue == 0)
							{
								dMinGridValue = majorValues[1];
								bIndexesShifted = true;
							}
						}
					}
					else
					{
						if (bReversed)
						{
							dMinGridValue = majorValues[0];
							// Value is 0, need to use previous value for determination
							if (dMinGridValue == 0)
							{
								dMinGridValue = majorValues[1];
								bIndexesShifted = true;
							}
						}
						else
						{
							dMinGridValue = majorValues[majorTickCount - 1];
							// Value is 0, need to use previous value for determination
							if (dMinGridValue == 0)
							{
								dMinGridValue = majorValues[majorTickCount - 2];
								bIndexesShifted = true;
							}
						}
					}

					// Example: ticks 10, 20, 30 give spacing 10 and period 20, so d = 10 and the
					// fill switches. Ticks 20, 30, 40 give d = 0, so it does not. Ticks 0, 10, 20
					// use 10 as the reference, and the shift cancels the switch.
					dGridRange = majorValues[1] - majorValues[0];

					double dGridRangeActual = dGridRange * 2;

					double d = Math.Abs(dMinGridValue % dGridRangeActual);
					if (dGridRange < Math.Abs(dGridRangeActual - d))
					{
						d = Math.Abs(dGridRangeActual - d);
					}
					if (Math.Abs(dGridRangeActual - d) < dGridRange / 10)
					{
						d = 0;
					}
					if (dGridRange / 4 < d)
					{
						bSwitchGridFillOnAxis = !bIndexesShifted;
					}
				}
				// Logarithmic scale
				else
				{
					double lowerTickValue = 0;
					double higherTickValue = 0;
					if (bIsAxisX3D)
					{
						if (bReversed)
						{
							lowerTickValue = majorValues[majorTickCount - 2];
							higherTickValue = majorValues[majorTickCount - 1];
						}
						else
						{
							lowerTickValue = majorValues[0];
							higherTickValue = majorValues[1];
						}
					}
					else
					{
						if (bReversed)
						{
							lowerTickValue = majorValues[0];
							higherTickValue = majorValues[1];
						}
						else
						{
							lowerTickValue = majorValues[majorTickCount - 2];
							higherTickValue = majorValues[majorTickCount - 1];
						}
					}

					// A log scale compares exponents. Both tick values must be positive for
					// Math.Log to return a finite number.
					double logHigher = Math.Log(higherTickValue, axis.m_dLogBase);
					double logLower = Math.Log(lowerTickValue, axis.m_dLogBase);
					dMinGridValue = logLower;
					dGridRange = logHigher - logLower;

					double dGridRangeActual = dGridRange * 2;

					double d = Math.Abs(dMinGridValue % dGridRangeActual);
					if (dGridRange < Math.Abs(dGridRangeActual - d))
					{
						d = Math.Abs(dGridRangeActual - d);
					}
					if (Math.Abs(dGridRangeActual - d) < dGridRange / 2)
					{
						d = 0;
					}
					if (dGridRange / 2 < d)
					{
						bSwitchGridFillOnAxis = true;
					}
				}
			}

			// The stored state is the inverse of the result here but not in the single-tick
			// branch. Keep both in step when changing either.
			axis.m_bSwitchGridFillOnAxisLast = !bSwitchGridFillOnAxis;
			axis.m_dLastGridFillGridRange = dGridRange;
			return bSwitchGridFillOnAxis;
        }
		
        internal bool InteractiveObjectStateChanged(UserInteractiveDeviceEventArgs eventArgs,
			UserInteractiveDeviceEventType eventType, SharpDX.Ray pickRay, PositionOverStatus overStatus)
        {
			// The pick ray is stored here so that IsPositionOver(x, y) can test it later. Calls
			// must come in that order.
			m_mouseOverCheckPickRay = pickRay;
			return base.InteractiveDeviceStateChanged(eventArgs, eventType, overStatus, true, false, false);
            
        }

        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if (!(this.m_Parent is View3D) || (this.m_Chart == null) || (this.m_Chart.m_rd == null))
			{
				return false;
			}

			float distance = 0;

			// Device-independent units are turned into pixels before the hit test.
			if (useDIP)
				ConvertIntPairToPx(ref x, ref y);
			return IsPositionOver(x, y, this.m_mouseOverCheckPickRay, out distance);
        }

        [NonSerialized]
		private SharpDX.Ray m_mouseOverCheckPickRay;

		internal bool IsPositionOver(int x, int y, Ray pickRay, out float distance)
		{
			distance = float.MaxValue;

			// A zero-size box means no geometry was built. RebuildDrawData resets the box to empty
			// before it returns early or fails, so a hidden or unbuilt wall never reports a hit.
			if ((m_boundingBox.Maximum - m_boundingBox.Minimum).LengthSquared() == 0)
			{
				return false;
			}

			Vector3 intersectionPoint = new Vector3();
			// Hit testing uses the box around the whole slab, including any extension over
			// neighbouring walls.
			bool bIntersect = pickRay.Intersects(ref m_boundingBox, out intersectionPoint);

			// Distance runs from the ray origin to the intersection point and is used to choose
			// the nearest hit object.
			distance = Vector3.Distance(pickRay.Position, intersectionPoint);
			return bIntersect;
        }

        internal virtual void CalcWallGrids(out int[] aCatDimIndex1, out int[] aCatDimIndex2,
            out SharpDX.Vector3[] majorLineEndsDim1, out SharpDX.Vector3[] minorLineEndsDim1,
            out SharpDX.Vector3[] majorLineEndsDim2, out SharpDX.Vector3[] minorLineEndsDim2)
        {
            aCatDimIndex1 = null;
            aCatDimIndex2 = null;
            majorLineEndsDim1 = null;
            minorLineEndsDim1 = null;
            majorLineEndsDim2 = null;
            minorLineEndsDim2 = null;
        }

        /// <summary>
        /// Updates a custom tick index based on a given value. If the given value has a match among the custom ticks, the index
        /// is assigned to the index array. If there is no match nothing will be assigned.
        /// </summary>
        /// <param name="aCatDimIndex">Target index array where the index can be assigned if given value is found among the custom tick values.</param>
        /// <param name="catIndex">The counter of the cat index array.</param>
        /// <param name="value">Value that will be searched among the custom ticks.</param>
        /// <param name="list">Custom ticks list which is searched for the given value.</param>
        protected void UpdateCustomTickIndex(int[] aCatDimIndex, ref int catIndex, double value,
            CustomAxisTickCollection list)
        {
            for (int j = 0; j < list.Count; j++)
            {
                CustomAxisTick customAxisTick = list[j];
                // Exact double equality: a value must match the stored tick value bit for bit.
                if ((customAxisTick.m_bVisible == true) && (customAxisTick.m_dValue == value))
                {
                    if (catIndex < aCatDimIndex.Length)
                    {
                        aCatDimIndex[catIndex] = j;
                        catIndex += 1;
                    }
                    break;
                }
            }
        }
		#endregion

        internal bool IsAutoHiddenByViewPoint(Vector3 viewPoint)
        {
	        if (!m_bAutoHide)
	        {
		        return false;
	        }

	        Vector3 wallPos = new Vector3();
	        Vector3 normal = m_vNormalOut;
	        Vector3 direction = new Vector3();
	        bool bIsHidden = false;

	        if(m_Parent != null)
	        {
		        View3D view3D = m_Parent as View3D;
		        float width = (float)(view3D.m_dimensions.m_dWidth);
		        float height = (float)(view3D.m_dimensions.m_dHeight);
		        float depth = (float)(view3D.m_dimensions.m_dDepth);
		        if(view3D.Camera.m_eProjection == ProjectionType.Perspective)
		        {
			        switch(m_wallType)
			        {
			        case WallType.Front:	wallPos = new Vector3(0, 0, -depth / 2);	break;
			        case WallType.Back:	wallPos = new Vector3(0, 0, depth / 2);	break;
			        case WallType.Left:	wallPos = new Vector3(-width / 2, 0, 0);	break;
			        case WallType.Right:	wallPos = new Vector3(width / 2, 0, 0);	break;
			        case WallType.Top:		wallPos = new Vector3(0, height / 2, 0);	break;
			        case WallType.Bottom:	wallPos = new Vector3(0, -height / 2, 0);	break;
			        }	
			        // In perspective the test runs from the wall's inner plane to the eye, so each
			        // wall sees its own viewing angle. The inner plane sits at the edge of the
			        // data box, not at the wall's thickened centre.
			        direction = viewPoint - wallPos;
		        }
		        else if ((view3D.Camera.m_eProjection == ProjectionType.Orthographic) ||
			        (view3D.Camera.m_eProjection == ProjectionType.OrthographicLegacy))
		        {
			        // Orthographic views share one viewing direction, so the outward normal is
			        // moved into view space and compared against the fixed view axis instead of a
			        // per-wall eye vector.
			        direction = new Vector3(0, 0, -1); 
			        normal = SharpDX.Vector3.TransformNormal(normal, view3D.m_camera.viewMatrix);
		        }
		        else
		        {
			        // Unknown 3D camera projection type.
			        throw new ChartException(this, MessageType.MissingImplementation, "Unknown 3D Camera projection type was encountered.", true);
		        }		

		        // The wall hides when the viewer is on the outer side of its plane. Example,
		        // perspective, depth 100, Front wall: wallPos is (0,0,-50) and the eye is at
		        // (0,0,-300), so direction is (0,0,-250). Its dot product with the outward normal
		        // (0,0,-1) is 250 > 0, so the wall is hidden.
		        bIsHidden = Vector3.Dot(direction, normal) > 0;
	        }
	        return bIsHidden;
        }

		private static Vector3 GetWallNormal(WallType type)
		{
			Vector3 vNormal;
			switch(type)
			{
				case WallType.Front:		vNormal = new Vector3(0, 0, -1); break;
				case WallType.Back:		vNormal = new Vector3(0, 0, 1); break;
				case WallType.Left:		vNormal = new Vector3(-1, 0, 0); break;
				case WallType.Right:		vNormal = new Vector3(1, 0, 0); break;
				case WallType.Top:			vNormal = new Vector3(0, 1, 0); break;
				case WallType.Bottom:		vNormal = new Vector3(0, -1, 0); break;
				default:				throw new ArgumentException("Unknown walltype");
			}
			return vNormal;
		}

		/// <summary>
		/// Flags the draw data dirty if the material changed and relays the change.
		/// </summary>
		/// <param name="relayer">relayer</param>
		/// <param name="source">source</param>
		/// <param name="flags">flags</param>
		/// <param name="param">param</param>
		internal override void OnPropertyChanged(object relayer, object source, uint flags, string param) 
        {
			// Only changes coming from the owned material force a geometry rebuild, since material
			// colour is built into the vertices.
			if(source == this.m_material) 
            {
				m_bIsDrawDataDirty = true;
			}
			base.OnPropertyChanged(this, source, flags, param);
		}

        internal override bool SetNewParent(IChartNodeInt ownerNode)
        {
            // A new owner changes chart and view references, so a change here marks the geometry
            // dirty.
            bool bChanged = base.SetNewParent(ownerNode);
			m_bIsDrawDataDirty |= bChanged;

			if(m_material != null)
			{
				bChanged |= m_material.SetNewParent(this);
			}
			return bChanged;
        }

        #region Public Methods

        public override string ToString()
        {
            // Returns an empty string, so property grids and debug views show no text for the
            // wall.
            return "";
        }

        /// <summary>
        /// Removes duplicates and keeps first-seen order. The Contains scan is linear, so the cost
        /// grows with the square of the tick count.
        /// </summary>
        internal double[] GetMajorTickValues(Axis3DBase Axis)
        {
            List<double> values = new List<double>();
            double[] axisTickValuesMajor0 = Axis.m_majorTickValues;
            foreach (double d in axisTickValuesMajor0)
            {
                if (!values.Contains(d))
                {
                    values.Add(d);
                }
            }
            return values.ToArray();
        }

        internal double[] GetCustomTickValues(CustomAxisTickCollection ticks)
        {
            List<double> values = new List<double>();
            foreach(CustomAxisTick tick in ticks)
            {
                if(!values.Contains(tick.m_dValue))
                {
                    values.Add(tick.m_dValue);
                }
            }
            return values.ToArray();
        }

        public System.Windows.Media.Color GetGridStripColor1()
        {
            return m_colorWallGridDim1.ToPlatColor();
        }

        public System.Windows.Media.Color GetGridStripColor2()
        {
            return m_colorWallGridDim2.ToPlatColor();
        }

        public void SetGridStripColor1(System.Windows.Media.Color color)
        {
            // The serialized UI field and the render colour are updated together, so that colours
            // survive serialization.
            m_colorWallGridDim1UI = color;
			m_colorWallGridDim1 = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorWallGridDim1UI);
			// Strip colour 1 maps to the wall's first dimension property: X on XY and XZ walls, Y
			// on YZ walls.
			if (this is WallXY)
			{
				((WallXY)this).SetCurrentValue(WallXY.GridStripColorXProperty, color);
			}
			else if (this is WallXZ)
			{
				((WallXZ)this).SetCurrentValue(WallXZ.GridStripColorXProperty, color);
			}
			else if (this is WallYZ)
			{
				((WallYZ)this).SetCurrentValue(WallYZ.GridStripColorYProperty, color);
			}
			m_bIsDrawDataDirty = true;
			// Relays the change with this wall as the source, so that the owner redraws.
			OnPropertyChanged(this, this, 0, "");
		}

        public void SetGridStripColor2(System.Windows.Media.Color color)
        {
            m_colorWallGridDim2UI = color;
			m_colorWallGridDim2 = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorWallGridDim2UI);
			// Strip colour 2 maps to the second dimension property: Y on XY walls, Z on XZ and YZ
			// walls.
			if (this is WallXY)
			{
				((WallXY)this).SetCurrentValue(WallXY.GridStripColorYProperty, color);
			}
			else if (this is WallXZ)
			{
				((WallXZ)this).SetCurrentValue(WallXZ.GridStripColorZProperty, color);
			}
			else if (this is WallYZ)
			{
				((WallYZ)this).SetCurrentValue(WallYZ.GridStripColorZProperty, color);
			}
			m_bIsDrawDataDirty = true;
			OnPropertyChanged(this, this, 0, "");
		}

		#endregion

		protected override Freezable CreateInstanceCore()
		{
			// Freezable cloning creates a bare wall through the parameterless constructor, with no
			// owner or type set.
			return new WallBase();
		}

		#region Private structs

		/// <summary>
		/// Stores begin and and data.
		/// </summary>
		private struct BeginEndData
		{
			/// <summary>
			/// Begin data.
			/// </summary>
			[Description("Begin data.")]
			public float Begin;
			/// <summary>
			/// End data.
			/// </summary>
			[Description("End data.")]
			public float End;
		}

		#endregion
	}
}
