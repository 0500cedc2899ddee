/*
 * Provides the shared behaviour of 3D chart axes. It builds default sub-elements: title, units,
 * material, scale nib, tick styles and grids. It converts between axis values and world
 * coordinates along the view's width, height or depth, on linear or logarithmic scales, and sizes
 * label divisions. It handles mouse interaction that rescales one end of the range or scrolls the
 * whole range. Hit testing (IsPositionOver, HitTest) fills m_eInteractionModeX.
 * InteractiveObjectStateChanged then snapshots the pointer position and the range on ButtonDown,
 * and later events compute the new range against that snapshot, swapping it in temporarily while
 * converting. Rendering data lives in non-serialized fields that FreeDrawData releases, and
 * m_recreateGraphicsDeviceIndepentDrawData signals that it must be rebuilt.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Windows.Media;
using SharpDX;
using System.Threading.Tasks;
using ElvaRo.WPF.Charting.Views.View3D;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Titles;

namespace ElvaRo.WPF.Charting.Axes
{
	/// <summary>
	/// 3D axis base class.
	/// </summary>
	
	[Serializable()]
	[Description("3D axis base class.")]
	public class Axis3DBase : AxisBase
	{
		// Fields that this class reads and writes and that none of its files declared.
		internal bool m_bAutoHide;
		internal bool m_bMouseOverChanged;
		internal global::SharpDX.BoundingBox m_bounding;
		internal double m_dDistance;
		internal global::SharpDX.BoundingBox m_extrusionBounding;
		internal global::SharpDX.BoundingBox m_extrusionBoundingLeftUp;
		internal global::SharpDX.BoundingBox m_extrusionBoundingRightDown;
		internal int m_labelCountPerSide;
		internal global::SharpDX.Plane m_labelScalerPlane;
		/// <summary>
		/// When non-null, GetMajorTicks returns this array itself instead of computing ticks, so
		/// callers receive the same instance.
		/// </summary>
		internal double[] m_majorTickValues;
		internal double[] m_minorTickValues;
		/// <summary>
		/// The attribute covers only m_bSwitchGridFillOnAxisLast; the other fields in this group
		/// carry no NonSerialized marker.
		/// </summary>
		[NonSerialized]
		internal bool m_bSwitchGridFillOnAxisLast;
		internal double m_dLastGridFillGridRange;
		internal bool m_needRedraw;
		internal global::ElvaRo.RenderingDefinitions.BatchTextDrawItem m_title3D;
		internal global::System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> m_title3DShadowGeometry;
		internal global::ElvaRo.RenderingDefinitions.BatchTextDrawItem m_valueType3D;
		internal global::System.Collections.Generic.List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> m_valueTypeShadowGeometry;

        #region Constructors


        /// <summary>
        /// Does no initialization of its own; the internal constructor below is the one that sets
        /// the dimension and calls Construct.
        /// </summary>
        public Axis3DBase()
        {
        }

        /// <summary>
        /// The dimension chosen here is what World3DCoordToValue, ValueTo3DWorldCoord and
        /// GetAxisValueAtRay use to pick the view's width, height or depth as the axis length.
        /// </summary>
        internal Axis3DBase(View3DBase owner, bool boundToView, AxisDimension3D dimension) :
			base(owner)
		{
			// Kept in a non-serialized field; OnDeserialized sets it back to true because field
			// initializers do not run on deserialization.
			m_boundToViewRecieved = boundToView;
            m_dimension = dimension;
			// The value type is set before Construct because GetMaxLabelText branches on it when
			// division labels are measured.
			this.m_valueType = AxisValueType.Number;
			Construct();
		}

		#endregion

		#region Public methods

        protected override void Dispose(bool disposing)
        {
            // Only the disposing path calls Dispose on owned objects; the reference clearing after
            // this block runs in both cases.
            if (disposing)
            {
                // Dispose explicitly managed resources for Axis3DBase:
                if (this.m_title != null)
                {
                    this.m_title.Dispose();
                }

                if (this.m_units != null)
                {
                    this.m_units.Dispose();
                }

                if (this.m_axisDragNib != null)
                {
                    this.m_axisDragNib.Dispose();
                }

                if (this.m_drawDataX1 != null)
                {
                    this.m_drawDataX1.Dispose();
                }

                if (this.m_drawDataX2 != null)
                {
                    this.m_drawDataX2.Dispose();
                }

                // The three BatchTextDrawItem lists are passed to DisposeAllAndClear; the list
                // references themselves are dropped further down.
                if (this.m_drawDataBackgroundMajors != null)
                {
                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(m_drawDataBackgroundMajors);
                }

                if (this.m_drawDataBackgroundMinors != null)
                {
                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(m_drawDataBackgroundMinors);
                }

                if (this.m_drawDataGridMinors != null)
                {
                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(m_drawDataGridMinors);
                }
                if (this.m_material != null)
                {
                    this.m_material.Dispose();
                }

                // Free renderer resources:
                ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(this.m_drawDataBackgroundReverse);
                // NullSafeDispose takes the field as it is, so these five draw data fields need no
                // explicit null check here.
                ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(this.m_drawDataBackground2);
                ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(this.m_drawDataBackground3);
                ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(this.m_drawDataPath);
                ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(this.m_drawDataReversePath);
            }

            // References are cleared whether or not disposing is true, so a second Dispose call
            // finds every null check false and disposes nothing twice.
            m_drawDataBackgroundReverse = null;
            m_drawDataBackground2 = null;
            m_drawDataBackground3 = null;
            m_drawDataPath = null;
            m_drawDataReversePath = null;
            // m_drawDataBackgroundD is a plain double array, so it is only dropped, never
            // disposed.
            m_drawDataBackgroundD = null;

            m_axisDragNib = null;
           
            m_drawDataX1 = null;
            m_drawDataX2 = null;
            m_drawDataBackgroundMajors = null;
            m_drawDataBackgroundMinors = null;
            m_drawDataGridMinors = null;
          
            m_material = null;
            m_title = null;
            m_units = null;
          
            // The base class is torn down last, after this class has released the objects it
            // created in Construct.
            base.Dispose(disposing); // Call Dispose() on the base-class (AxisBase).
        }

        /// <summary>
        /// Construct axis default values and sub elements.
        /// </summary>
        protected override void Construct()
        {
            // The base runs first, so the colors, thickness, range and gap assigned below replace
            // whatever AxisBase sets for the same fields.
            base.Construct();

            // SetColorAndUpdateColorRD is given the UI color and the ColorRD field by reference so
            // both hold the same default.
            ChartTools.SetColorAndUpdateColorRD(ref m_axisColorUI, DefaultColors.YAxis, ref m_axisColor);
            m_dAxisThickness = 0.5;
            m_alignment = AxisAlignment3D.Outside;
            // The default range 0..100 is what the coordinate conversions use until a caller sets
            // a new minimum or maximum.
            m_dMinimum = 0;
            m_dMaximum = 100;
            // The label-to-tick gap is in world units, 0.5 by default, and LabelTicksGap clamps
            // any later value to at least 0.
            m_dLabelTickGap = d_fLabelTicksGapDefault3D;

            // Each sub-element is created with this axis as its owner, and SetNewParent
            // re-attaches them after a parent change.
            Construct_Material();
            Construct_Title();
            Construct_Units();
            CreateDragNib();

            // The majors list is non-serialized, so it is also recreated in OnDeserialized and, if
            // missing, in SetNewParent.
            m_drawDataBackgroundMajors = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
        }

        void Construct_Material()
        {
            // Also called from SetMaterial when a null material is assigned, so the axis keeps a
            // material after that setter.
            m_material = new Material3D(this);
          
        }

        /// <summary>
        ///	Construct 3D axis title.
        /// </summary>
        private void Construct_Title()
        {
            m_title = new AxisTitle3D(this, FontUsage.Axis3DTitle);
            // The default title text comes from tawgm.rbqwg with a fixed key.
            m_title.m_strTitleText = tawgm.rbqwg(54888);
            m_title.m_dAngle = 0.0f;
            ChartTools.SetColorAndUpdateColorRD(ref m_title.m_colorUI, DefaultColors.AxisTitle, ref m_title.m_color);
            // The shadow color is derived from the title color and ColorRD(200, 0, 0, 0) by
            // CalculateGradient with a factor of 50.
            ColorRD shadowColor = m_title.m_color.CalculateGradient(new ColorRD(200, 0, 0, 0), 50.0f);
            ChartTools.SetColorAndUpdateColorRD(ref m_title.m_shadow.m_colorUI, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(shadowColor), ref m_title.m_shadow.m_color);
            // The shadow starts switched off; the one-pixel offsets set next apply only once a
            // caller enables a shadow style.
            m_title.m_shadow.m_style = TextShadowStyle.Off;
            m_title.m_shadow.m_offset.m_iX = 1;
            m_title.m_shadow.m_offset.m_iY = 1;
            m_title.m_bVisible = true;
            m_title.m_alignment = AxisTitleAlignment3D.OutsideCenter;
            // The platform font reference is built from the title's own font, with the title
            // passed as its owner.
            m_title.m_fontRef = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatFont(m_title.m_font, m_title);
        }

        /// <summary>
        /// Construct 3D axis units.
        /// </summary>
        void Construct_Units()
        {
            // Units reuse the AxisTitle3D type but start hidden, 8 units from the axis, aligned at
            // the outer end.
            m_units = new AxisTitle3D(this, FontUsage.Axis3DUnits);

            m_units.m_bVisible = false;
            m_units.m_dAngle = 0.0f;
            m_units.m_dDistanceToAxis = 8.0f;
            // The default units text comes from tawgm.rbqwg with a fixed key.
            m_units.m_strTitleText = tawgm.rbqwg(54055);
            m_units.m_alignment = AxisTitleAlignment3D.OutsideEnd;
            ChartTools.SetColorAndUpdateColorRD(ref m_units.m_colorUI, DefaultColors.AxisUnits, ref m_units.m_color);
            m_units.m_shadow.m_style = TextShadowStyle.Off;
        }

        /// <summary>
        /// Create axis major tick style.
        /// </summary>
        protected override void CreateMajorTickStyle()
        {
            // The base creates the style; this override only recolors it and shortens the tick for
            // 3D.
            base.CreateMajorTickStyle();

            ChartTools.SetColorAndUpdateColorRD(ref m_majorTickStyle.m_colorUI, Colors.Black, ref m_majorTickStyle.m_color);
            // Major ticks are two units long against one unit for minor ticks, so the two stay
            // distinguishable.
            this.m_majorTickStyle.m_iLineLength = 2;
            this.m_majorTickStyle.m_enumAlignment = Alignment.Far;
        }

        /// <summary>
        /// Create axis minor tick style.
        /// </summary>
        protected override void  CreateMinorTickStyle()
        {
            base.CreateMinorTickStyle();

            // Minor ticks are dark gray and sit on the Far side, like the major ticks.
            ChartTools.SetColorAndUpdateColorRD(ref m_minorTickStyle.m_colorUI, Colors.DarkGray, ref m_minorTickStyle.m_color);
            this.m_minorTickStyle.m_iLineLength = 1;
            this.m_minorTickStyle.m_enumAlignment = Alignment.Far;
        }

        /// <summary>
        /// Create major grid.
        /// </summary>
        protected override void CreateMajorGrid()
        {
            base.CreateMajorGrid();

            // The major grid is visible by default on 3D axes, drawn as a solid line.
            m_majorGrid.m_bVisible = true;
            this.m_majorGrid.m_enumPattern = LinePattern.Solid;
            // Alpha is a quarter of the major tick default's alpha in integer division; for
            // example, 255 becomes 63 while RGB is unchanged.
            var gridColor = ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ColorRD.FromArgb(DefaultColors.AxisMajorDivTick3D.A / 4, DefaultColors.AxisMajorDivTick3D.R, DefaultColors.AxisMajorDivTick3D.G, DefaultColors.AxisMajorDivTick3D.B));
            ChartTools.SetColorAndUpdateColorRD(ref m_majorGrid.m_colorUI, gridColor, ref m_majorGrid.m_color);
        }

        /// <summary>
        /// Create minor grid.
        /// </summary>
        protected override void CreateMinorGrid()
        {
            base.CreateMinorGrid();

            // The minor grid is also visible by default.
            m_minorGrid.m_bVisible = true;
            this.m_minorGrid.m_enumPattern = LinePattern.Solid;
            // Alpha is an eighth of the same source alpha, so it is half as opaque as the major
            // grid; for example, 255 becomes 31.
            System.Windows.Media.Color GridColor = (System.Windows.Media.Color)ColorRD.FromArgb(DefaultColors.AxisMajorDivTick3D.A / 8, DefaultColors.AxisMajorDivTick3D.R, DefaultColors.AxisMajorDivTick3D.G, DefaultColors.AxisMajorDivTick3D.B);
            ChartTools.SetColorAndUpdateColorRD(ref m_minorGrid.m_colorUI, GridColor, ref m_minorGrid.m_color);
        }

        /// <summary>
        /// Create drag nib.
        /// </summary>
        protected void CreateDragNib()
        {
            // Called by Construct and by SetDragNib when null is assigned, because the drag code
            // reads m_axisDragNib.m_bReversed without a null check.
            m_axisDragNib = new AxisDragNib3D(this);
        }

        /// <summary>
        /// Frees all graphics device indepent draw data an allows the data to be recreated.
        /// </summary>
        internal override void FreeDrawData()
        {
            // The base releases its own draw data first; this override then drops the 3D-specific
            // buffers.
            base.FreeDrawData();

            ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(this.m_drawDataBackgroundReverse);
            ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(this.m_drawDataBackground2);
            ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(this.m_drawDataBackground3);
            // DisposeAndNull takes the field by reference, so the path fields are cleared inside
            // the call.
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.m_drawDataReversePath);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.m_drawDataPath);

            // NullSafeDispose does not clear the fields, so they are set to null here to mark them
            // for rebuilding.
            this.m_drawDataBackgroundReverse = null;
            this.m_drawDataBackground2 = null;
            this.m_drawDataBackground3 = null;

            // X1 and X2 are disposed and then nulled below, which is what the rebuild relies on to
            // notice they are gone.
            if (this.m_drawDataX1 != null) this.m_drawDataX1.Dispose();
            if (this.m_drawDataX2 != null) this.m_drawDataX2.Dispose();
            if (this.m_drawDataBackgroundMinors != null) global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(this.m_drawDataBackgroundMinors);
            if (this.m_drawDataGridMinors != null) global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(this.m_drawDataGridMinors);

            this.m_drawDataX1 = null;
            this.m_drawDataX2 = null;
            this.m_drawDataBackgroundMinors = null;
            this.m_drawDataGridMinors = null;

            // Signals the rendering code that the device-independent draw data must be rebuilt
            // before the next draw.
            this.m_recreateGraphicsDeviceIndepentDrawData = true;
        }

		/// <summary>
		/// This is called when the axis is deserialized. Constructors do not get called when objects are deserialized.
		/// Thus we must end up constructing some members.
		/// </summary>
		/// <param name="context"></param>
		[System.Runtime.Serialization.OnDeserialized]
		protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
		{
			// Construct members which are not serialized.
			this.m_mouseDragPlane = new Plane();
			// Non-serialized fields come back as default values, so the interaction modes are
			// reset explicitly here and the drag plane holds a zero normal until set.
			this.m_eInteractionModeX = AxisHitArea.None;
            this.m_eInteractionModeX2 = AxisDragMode.None;
			// These two flags are initialized to true in their declarations, but initializers do
			// not run on deserialization.
			this.m_recreateGraphicsDeviceIndepentDrawData = true;
			this.m_boundToViewRecieved = true;
			// Without this list, code that adds major-label draw items would find it null after
			// loading.
			this.m_drawDataBackgroundMajors = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Returns true if the base or any re-parented sub-element reports true.
        /// </summary>
        internal override bool SetNewParent(IChartNodeInt node)
        {
            // The result from each child is combined with |=, which does not short-circuit, so
            // every child is re-parented even after one has reported true.
            bool bRet = base.SetNewParent(node);

            //External resources
            if (m_drawDataBackgroundMajors == null)
            {
                // The list can be absent on objects restored without OnDeserialized running, so it
                // is created on demand.
                m_drawDataBackgroundMajors = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            }

            if (this.m_material != null)
            {
                bRet |= this.m_material.SetNewParent(this);
            }

            if (this.m_title != null)
            {
                bRet |= this.m_title.SetNewParent(this);
            }

            if (this.m_units != null)
            {
                bRet |= this.m_units.SetNewParent(this);
            }

            if (this.m_axisDragNib != null)
            {
                bRet |= this.m_axisDragNib.SetNewParent(this);
            }

            return bRet;
        }

        /// <summary>
        /// Every change notification that reaches this axis releases its draw data first, so the
        /// next redraw rebuilds geometry from the new settings.
        /// </summary>
        internal override void OnPropertyChanged(object source, object sender, uint eventMask, string eventSource)
        {
            // Free draw data so that it gets recreated on the next redraw.
            FreeDrawData();

            // Passes this axis as the source whatever source arrived, so upstream listeners see
            // the axis rather than the child that changed.
            base.OnPropertyChanged(this, sender, eventMask, eventSource);
        }

        #endregion

        #region Member variables

        /// <summary>
        /// Draw data fields are non-serialized; a deserialized axis starts without them and
        /// m_recreateGraphicsDeviceIndepentDrawData asks for them to be rebuilt.
        /// </summary>
        [NonSerialized] 
        internal global::ElvaRo.RenderingEngine.DrawData m_drawDataBackgroundReverse;
        [NonSerialized] 
        internal global::ElvaRo.RenderingEngine.DrawData m_drawDataBackground2;
        [NonSerialized] 
        internal global::ElvaRo.RenderingEngine.DrawData m_drawDataBackground3;

        [NonSerialized] 
        internal global::ElvaRo.RenderingEngine.DrawData m_drawDataReversePath;
        [NonSerialized] 
        internal global::ElvaRo.RenderingEngine.DrawData m_drawDataPath;
        [NonSerialized]
        internal List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> m_drawDataBackgroundMajors;

        /// <summary>
        /// Serialized, so after loading an axis still knows which view extent (width, height or
        /// depth) is its length.
        /// </summary>
        internal AxisDimension3D m_dimension;
  
        [NonSerialized] 
        internal double[] m_drawDataBackgroundD;
        [NonSerialized] 
        internal global::ElvaRo.RenderingDefinitions.BatchTextDrawItem m_drawDataX1;
        [NonSerialized] 
        internal global::ElvaRo.RenderingDefinitions.BatchTextDrawItem m_drawDataX2;
        [NonSerialized] 
        internal List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> m_drawDataBackgroundMinors;
        [NonSerialized] 
        internal List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> m_drawDataGridMinors;
        [NonSerialized]
        internal bool m_bDrawDataFlag;
        [NonSerialized]
        internal double m_dDrawDataValue;
        /// <summary>
        /// Defaults to true; only the internal constructor can store false here.
        /// </summary>
        [NonSerialized] 
        internal bool m_boundToViewRecieved = true;

        /// <summary>
        /// Set to true by FreeDrawData, OnDeserialized and HitTest hits;
        /// InteractiveObjectStateChanged overwrites it with its change flag on every call.
        /// </summary>
        [NonSerialized] 
        internal bool m_recreateGraphicsDeviceIndepentDrawData = true;

		/// <summary>
		/// Default world-unit gap between labels and ticks, applied in Construct.
		/// </summary>
		internal const float d_fLabelTicksGapDefault3D = 0.5f;

		/// <summary>
		/// Axis alignment in a corner.
		/// </summary>
		internal AxisAlignment3D m_alignment;		

		/// <summary>
		/// Title.
		/// </summary>
		internal AxisTitle3D m_title;

		/// <summary>
		/// Units.
		/// </summary>
		internal AxisTitle3D m_units;
		
		/// <summary>
		/// Is the axis min and max values swapped.
		/// </summary>
		internal bool m_bReversed;

		/// <summary>
		/// Material for the axis.
		/// </summary>
		internal Material3D m_material;

		/// <summary>
		/// Axis scale nib.
		/// </summary>
        internal AxisDragNib3D m_axisDragNib;

		/// <summary>
		/// Enables mouse scaling of the axis when drag point is over.
		/// </summary>
		internal bool m_bAllowMouseScaling = true;

		/// <summary>
		/// Enables mouse scrolling of the axis when drag point is over.
		/// </summary>
		internal bool m_bAllowMouseScrolling = true;

		/// <summary>
		/// Enable axis scroll or scalings to snap to the end of divisions.
		/// </summary>
		internal bool m_bMouseDragSnapToDiv = false;

		/// <summary>
		/// Ray to trace mouse pointer.
		/// </summary>
		[NonSerialized]
		private Ray m_MouseRay;

		/// <summary>
		/// World space axis line.
		/// </summary>
		[NonSerialized]
		internal BoundingBox m_axisLineBB;

		/// <summary>
		/// World space drag nib that scales the axis minimum.
		/// </summary>
		[NonSerialized]
		internal BoundingBox m_axisDragNibGreaterBB;

		/// <summary>
		/// World space drag nib that scales the axis maximum.
		/// </summary>
		[NonSerialized]
		internal BoundingBox m_axisDragNibLesserBB;

		/// <summary>
		/// World space axis bounding box.
		/// </summary>
		[NonSerialized]
		internal BoundingBox m_axisAreaBB;

        /// <summary>
        /// Mouse down x coordinate.
        /// </summary>
        [NonSerialized]
        private int m_iMouseDownX;

        /// <summary>
        /// Mouse down y coordinate.
        /// </summary>
        [NonSerialized]
        private int m_iMouseDownY;

        /// <summary>
        /// Mouse down minimum value.
        /// </summary>
        [NonSerialized]
        private double m_dMouseDownMin;

        /// <summary>
        /// Mouse down maximum value.
        /// </summary>
        [NonSerialized]
        private double m_dMouseDownMax;

        /// <summary>
        /// Mouse down Log min value.
        /// </summary>
        [NonSerialized]
        private double m_dMouseDownLogMin;
        /// <summary>
        /// Mouse down Log max value.
        /// </summary>
        [NonSerialized]
        private double m_dMouseDownLogMax;

        /// <summary>
        /// Mouse drag plane.
        /// </summary>
        [NonSerialized]
        internal Plane m_mouseDragPlane;

        /// <summary>
        /// Mouse pointer distance to the axis.
        /// </summary>
        [NonSerialized]
        internal float m_fMousePointDistance;

        /// <summary>
        /// Axis interaction mode.
        /// Used to check which part of the axis the mouse pointer is over.
        /// </summary>
        [NonSerialized]
        internal Axis3DBase.AxisHitArea m_eInteractionModeX;

        /// <summary>
        /// Last axis interaction mode.
        /// </summary>
        [NonSerialized]
        internal Axis3DBase.AxisDragMode m_eInteractionModeX2;

        #endregion

        #region Public properties
        /// <summary>
        /// View which holds the owner axis.
        /// </summary>
        [Browsable(false)]
        [Description("Owner view.")]
        public View3DBase OwnerView
        {
            get
            {
                // The as-cast returns null when there is no parent or the parent is not a
                // View3DBase.
                return this.m_Parent as View3DBase;
            }
        }

        // Appearance.

        /// <summary>
        /// Alignment in the corner of 3D chart space.
        /// </summary>
        [Description("Alignment in the corner of 3D chart space.")]
        public AxisAlignment3D CornerAlignment
        {
            get
            {
                return this.m_alignment;
            }
            set
            {
                // The setter frees draw data itself, and OnPropertyChanged frees it again before
                // notifying.
                this.m_alignment = value;
                this.FreeDrawData();
                this.OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Axis title.
        /// </summary>
        [Description("Axis title.")]
        public AxisTitle3D Title
        {
            get
            {
                return this.m_title;
            }
            set
            {
                // SetTitle accepts null and leaves the axis without a title; a non-null title is
                // re-parented to this axis.
                this.SetTitle(value);
                this.OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Axis units.
        /// </summary>
        [Description("Axis units.")]
        public AxisTitle3D Units
        {
            get
            {
                return this.m_units;
            }
            set
            {
                // Like Title, a null value is stored as it is.
                this.SetUnits(value);
                this.OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Set true if you want to have low values higher and the high values lower on the graph.
        /// </summary>
        [Description("Set true if you want to have low values higher and the high values lower on the graph.")]
        public bool Reversed
        {
            get
            {
                return this.m_bReversed;
            }
            set
            {
                // Only the flag is stored here; the conversion methods read m_bReversed on each
                // call, so the next conversion uses the new direction.
                this.m_bReversed = value;
                this.OnPropertyChanged(this, this, 2048, "");
            }
        }

        /// <summary>
        /// Material for the axis.
        /// </summary>
        [Description("Axis material.")]
        public Material3D Material
        {
            get
            {
                return this.m_material;
            }
            set
            {
                // SetMaterial replaces null with a freshly constructed default material.
                this.SetMaterial(value);
                this.OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Drag nib.
        /// </summary>
        [Description("Scale nib appearance.")]
        public AxisDragNib3D ScaleNibs
        {
            get
            {
                return this.m_axisDragNib;
            }
            set
            {
                // SetDragNib replaces null with a new default nib.
                this.SetDragNib(value);
                this.OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Enable axis minimum and maximum to be adjustable by user.
        /// </summary>
        [Description("Enable axis min and max values adjustment by user.")]
        public bool AllowScaling
        {
            get
            {
                return m_bAllowMouseScaling;
            }
            set
            {
                // Read by InteractiveObjectStateChanged before it starts a nib drag, and by
                // SetProperCursor.
                this.m_bAllowMouseScaling = value;
                OnPropertyChanged(this, this, 0, "");
            }
        }

        /// <summary>
        /// Allows axis to be adjusted by the user.
        /// </summary>
        [Description("Enable axis scrolling by user.")]
        public bool AllowScrolling
        {
            get
            {
                return m_bAllowMouseScrolling;
            }
            set
            {
                // When false, a press on the axis body no longer starts a scroll drag.
                this.m_bAllowMouseScrolling = value;
                this.OnPropertyChanged(this, this, 0, "");
            }
        }

		/// <summary>
		/// Gap between labels and ticks. Value is in world coordinate values.
		/// </summary>
        [Description("Gap between labels and ticks. Value is in world coordinate values.")]
		public double LabelTicksGap
		{
			get
			{
				return this.m_dLabelTickGap;
			}
			set
			{
				// Negative gaps are clamped to zero; for example, -1.5 is stored as 0.
				if (value >= 0)
				{
					this.m_dLabelTickGap = value;
				}
				else
				{
					this.m_dLabelTickGap = 0;
				}

				OnPropertyChanged(this, this, 2, "");
			}
		}

        /// <summary>
        /// Snap axis scroll or scaling to divisions.
        /// </summary>
        [Description("Enable axis scrolling or scaling snaps to divisions.")]
        public bool DragSnapToDiv
        {
            get
            {
                return this.m_bMouseDragSnapToDiv;
            }
            set
            {
                this.m_bMouseDragSnapToDiv = value;

                // Enabling snapping turns KeepDivCountOnRangeChange off; disabling snapping leaves
                // that setting as it is.
                if (this.m_bMouseDragSnapToDiv)
                {
                    this.KeepDivCountOnRangeChange = false;
                }

                this.OnPropertyChanged(this, this, 0, "");
            }
        }

        #endregion

        #region Non-public methods

        /// <summary>
        /// Calculates a value based on world value.
        /// </summary>
        /// <param name="coord"></param>
        /// <param name="axisLength"></param>
        /// <returns></returns>
        internal double CoordinateToValue(double coord, double axisLength)
        {
        	// Coordinates are measured from the axis centre, running from -axisLength/2 to
        	// +axisLength/2. For example, with min 0, max 100 and length 200, the interval is 0.5:
        	// coord -100 gives 0, coord 0 gives 50 and coord 100 gives 100.
        	double dInterval = 0;
        	if (m_scaleType == ScaleType.Linear)
        	{
                double dRange = m_dMaximum - m_dMinimum;
                // A zero axis length leaves the interval at 0, so every coordinate maps to the
                // minimum.
                if (axisLength != 0)
                {
                    dInterval = dRange / axisLength;
                }

                // Reversed axes measure from the positive end; with the numbers above, coord -100
                // gives 0 + (100 + 100) * 0.5 = 100.
                if (m_bReversed == true)
                {
                    return m_dMinimum + ((axisLength / 2f - coord) * dInterval);
                }
                else
                {
                    return m_dMinimum + ((axisLength / 2f + coord) * dInterval);
                }
            }
            // Any scale type other than Linear goes through the logarithmic conversion.
            return LogCoordinateToValue(coord, axisLength);
        }

        /// <summary>
        /// Converts a X or Z world space coordinate to axis value.
        /// </summary>
        /// <param name="coord"></param>
        /// <returns></returns>
        public double World3DCoordToValue(float coord)
        {
            // NaN is the failure signal for a missing or non-View3D parent, missing dimensions or
            // an unknown dimension, so callers must test with double.IsNaN.
            if (this.m_Parent == null || !(this.m_Parent is View3D))
            {
                return double.NaN;
            }

            View3D view = this.m_Parent as View3D;
            if (view.m_dimensions == null)
            {
                return double.NaN;
            }

            // The axis dimension selects which view extent serves as the axis length.
            if (this.m_dimension == AxisDimension3D.X)
            {
                return CoordinateToValue(coord, view.m_dimensions.m_dWidth);
            }
            else if (this.m_dimension == AxisDimension3D.Y)
            {
                return CoordinateToValue(coord, view.m_dimensions.m_dHeight);
            }
            else if (this.m_dimension == AxisDimension3D.Z)
            {
                return CoordinateToValue(coord, view.m_dimensions.m_dDepth);
            }
            return double.NaN;
        }

        /// <summary>
        /// Converts a axis value to a World space X or Z.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public float ValueTo3DWorldCoord(double value)
        {
            // Mirrors World3DCoordToValue, returning float.NaN on the same failures.
            if (this.m_Parent == null || !(this.m_Parent is View3D))
            {
                return float.NaN;
            }

            View3D view = this.m_Parent as View3D;
            if (view.m_dimensions == null)
            {
                return float.NaN;
            }

            if (this.m_dimension == AxisDimension3D.X)
            {
                return ValueToCoordinate(value, view.m_dimensions.m_dWidth);
            }
            else if (this.m_dimension == AxisDimension3D.Y)
            {
                return ValueToCoordinate(value, view.m_dimensions.m_dHeight);
            }
            else if (this.m_dimension == AxisDimension3D.Z)
            {
                return ValueToCoordinate(value, view.m_dimensions.m_dDepth);
            }
            return float.NaN;
        }

        /// <summary>
        /// Interpolates linearly in exponent space and raises m_dLogBase to the result. For
        /// example, with dMin 0, a log range of 3 and length 300, coord 0 gives exponent 1.5, and
        /// base 10 gives about 31.6.
        /// </summary>
        private double LogCoordinateToValue(double coord, double axisLength)
        {
            // The lower end comes from LogClamp of the minimum, while the span uses the stored
            // m_dLogMaximum and m_dLogMinimum.
            double dMin = LogClamp(m_dMinimum);
            double dRange = m_dLogMaximum - m_dLogMinimum;
            if (m_bReversed == true)
            {
                double dLog = dMin + dRange * (axisLength / 2f - coord) / axisLength;
                return Math.Pow(m_dLogBase, dLog);
            }
            else
            {
                double dLog = dMin + dRange * (axisLength / 2f + coord) / axisLength;
                return Math.Pow(m_dLogBase, dLog);
            }
        }

        /// <summary>
        /// Converts axis value to View Coordinate based on range.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="axisLength"></param>
        /// <returns></returns>
        internal float ValueToCoordinate(double value, double axisLength)
        {
            // This is the inverse of CoordinateToValue. For example, with min 0, max 100 and
            // length 200, the interval is 2 and value 25 maps to -100 + 25 * 2 = -50.
            double interval = 0;
            if (m_scaleType == ScaleType.Linear)
            {
                // When min equals max, the interval stays 0, so every value lands on the axis
                // start (-L/2, or +L/2 when reversed).
                if (m_dMaximum - m_dMinimum != 0)
                {
                    interval = axisLength / (m_dMaximum - m_dMinimum);
                }

                //Axis in reverse order.
                if (this.m_bReversed == true)
                {
                    // The reversed branch mirrors the position; value 25 in the example above maps
                    // to 100 - 50 = 50.
                    return (float)(axisLength / 2f - (value - m_dMinimum) * interval);
                }
                //Axis default order.
                return (float)(-axisLength / 2f + (value - m_dMinimum) * interval);
            }
            // The logarithmic path receives the length as a float.
            return LogValueToCoordinate(value, (float)axisLength);
        }

        /// <summary>
        /// Calculates coordinates from double values.
        /// </summary>
        /// <param name="values"></param>
        /// <param name="axisLength"></param>
        /// <param name="coords"></param>
        internal void ValuesToCoordinates(double[] values, double axisLength, ref float[] coords)
        {
            // Null or empty input sets the output to null instead of returning an empty array.
            if (values == null || values.Length < 1)
            {
                coords = null;
                return;
            }
            // The caller's array is reused when the lengths match; otherwise it is replaced
            // through the ref parameter.
            if (coords == null || coords.Length != values.Length)
            {
                coords = new float[values.Length];
            }

            // Do conversion.
            if (m_scaleType == ScaleType.Linear)
            {
                //Find interval.
                double interval = 0;
                if (m_dMaximum - m_dMinimum != 0)
                {
                    interval = axisLength / (m_dMaximum - m_dMinimum);
                }

                // Negating both the length and the interval makes the single formula below produce
                // the reversed mapping.
                if (m_bReversed == true)
                {
                    axisLength = -axisLength;
                    interval = -interval;
                }

                // axisLength now holds the start coordinate: -100 for a normal axis of length 200,
                // +100 for a reversed one. The loop then gives the same results as
                // ValueToCoordinate.
                axisLength = -axisLength / 2f;
                double dMin = m_dMinimum;
                for (int i = 0; i < values.Length; i++)
                {
                    coords[i] = (float)(axisLength + (values[i] - dMin) * interval);
                }
            }
            else //Logarithmic.
            {
                for (int i = 0; i < values.Length; i++)
                {
                    // Logarithmic values are converted one by one through LogValueToCoordinate.
                    coords[i] = LogValueToCoordinate(values[i], (float)axisLength);
                }
            }
        }

        /// <summary>
        /// The grid overload converts every SurfacePoint's Value the same way as the array
        /// overload, writing into a width-by-height float array.
        /// </summary>
        internal void ValuesToCoordinates(SurfacePoint[,] points, double axisLength, ref float[,] coords)
        {
            // The scaler carries the range, interval and arrays, so its ScaleRow and ScaleColumn
            // methods can be passed to Parallel.For.
            SurfaceScaler clScale = new SurfaceScaler();
            clScale.m_aaPoints = points;

            // Length of a 2D array is its total element count, so a grid with zero rows or columns
            // also yields null.
            if (clScale.m_aaPoints == null || clScale.m_aaPoints.Length < 1)
            {
                coords = null;
                return;
            }

            clScale.m_iWidth = clScale.m_aaPoints.GetLength(0);
            clScale.m_iHeight = clScale.m_aaPoints.GetLength(1);

            if (coords == null || coords.GetLength(0) != clScale.m_iWidth || coords.GetLength(1) != clScale.m_iHeight)
            {
                coords = new float[clScale.m_iWidth, clScale.m_iHeight];
            }

            // The scaler writes straight into the caller's coords array, so no copy back is
            // needed.
            clScale.m_aafValue = coords;

            // Do conversion.
            if (m_scaleType == ScaleType.Linear)
            {
                //Find interval.
                clScale.m_dInterval = 0;
                if (m_dMaximum - m_dMinimum != 0)
                {
                    clScale.m_dInterval = axisLength / (m_dMaximum - m_dMinimum);
                }


                // The same negation trick as the array overload: the interval's sign flips and the
                // start offset moves to the other end.
                if (m_bReversed == true)
                {
                    axisLength = -axisLength;
                    clScale.m_dInterval = -clScale.m_dInterval;
                }

                // ScaleRow subtracts this half length, giving a start of -L/2 for a normal axis
                // and +L/2 when reversed, because axisLength was negated above.
                clScale.m_fLHSAxisLength = (float)(axisLength / 2f);
                clScale.m_dMinimum = m_dMinimum;
                // Parallel work runs over the smaller dimension, so each task walks the longer
                // one; a 10 by 1000 grid runs 10 row tasks of 1000 points each. Each task writes
                // only its own row or column.
                if (clScale.m_iWidth <= clScale.m_iHeight) //Rows not more than columns then iterate in rows parallel
                {
                    System.Threading.Tasks.Parallel.For(0, clScale.m_iWidth, clScale.ScaleRow);
                }
                else //Rows more than columns then iterate in columns parallel
                {
                    System.Threading.Tasks.Parallel.For(0, clScale.m_iHeight, clScale.ScaleColumn);
                }
            }
            else //Logarithmic.
            {
                // The logarithmic path runs sequentially over every cell.
                for (int i = 0; i < clScale.m_iWidth; i++)
                {
                    for (int j = 0; j < clScale.m_iHeight; j++)
                    {
                        clScale.m_aafValue[i, j] = LogValueToCoordinate(clScale.m_aaPoints[i, j].Value, (float)axisLength);
                    }
                }
            }
        }

        /// <summary>
        /// Converts a double value to coordinates
        /// </summary>
        /// <param name="value"></param>
        /// <param name="axisLength"></param>
        /// <returns></returns>
        
        internal float LogValueToCoordinate(double value, double axisLength)
        {
            // Coordinates are centred like the linear mapping. For example, with a log range of
            // 0..3, length 300 and LogClamp(value) of 2, the result is -150 + 2 * 100 = 50.
            float fCoord = 0;

            // Negative values are set to 0 before LogClamp sees them.
            if (value < 0)
            {
                value = 0; // Log handling of negative values
            }

            if (m_bReversed == true)
            {
                fCoord = (float)((axisLength / 2f) - (LogClamp(value) - m_dLogMinimum) * axisLength / (m_dLogMaximum - m_dLogMinimum));
            }
            else
            {
                fCoord = (float)(-(axisLength / 2f) + (LogClamp(value) - m_dLogMinimum) * axisLength / (m_dLogMaximum - m_dLogMinimum));
            }

            return fCoord;
        }

        /// <summary>
        /// Produces the label text for the axis maximum. GetDivisionValues measures this text to
        /// decide how many labels fit along the axis.
        /// </summary>
        internal string GetMaxLabelText()
        {
            //Convert max and min of the axis to string.
            string maxLabel = m_dMaximum.ToString(tawgm.rbqwg(54061));
            if (m_valueType == AxisValueType.Number)
            {
                maxLabel = (m_dMaximum).ToString(tawgm.rbqwg(54061));
            }
            else if (m_valueType == AxisValueType.Time)
            {
                // The time format depends on the visible range, so the measured label matches the
                // format the labels use.
                string labelFormatString = GetTimeFormatByVisibleRange(m_dMaximum - m_dMinimum);

                if (m_dMaximum >= 0)
                {
                    // DateTime.MaxValue stays as the fallback if the seconds cannot become a
                    // TimeSpan or a DateTime; the exception is swallowed.
                    DateTime time = DateTime.MaxValue;
                    try
                    {
                        // The seconds become ticks counted from DateTime's year-1 origin; for
                        // example, 3600 gives 01:00 on 1 January 0001.
                        TimeSpan tSpan = TimeSpan.FromSeconds(m_dMaximum); // in seconds
                        time = new DateTime(tSpan.Ticks);
                    }
                    catch
                    {
                        // ignore
                    }

                    maxLabel = time.ToString(labelFormatString);
                }
                else
                {
                    DateTime time = DateTime.MaxValue;
                    try
                    {
                        // A negative maximum is formatted from its absolute value, and a prefix
                        // from tawgm.rbqwg is prepended below.
                        TimeSpan tSpan = TimeSpan.FromSeconds(-m_dMaximum); // in seconds
                        time = new DateTime(tSpan.Ticks);
                    }
                    catch
                    {
                        // ignore
                    }
                    maxLabel = tawgm.rbqwg(53941) + time.ToString(labelFormatString);
                }
            }
            else if (this.m_valueType == AxisValueType.DateTime)
            {
                string labelFormatString = GetTimeFormatByVisibleRange(m_dMaximum - m_dMinimum);

                if (m_dMaximum >= 0)
                {
                    DateTime time = DateTime.MaxValue;
                    try
                    {
                        TimeSpan tSpan = TimeSpan.FromSeconds(m_dMaximum); // in seconds
                        time = new DateTime(tSpan.Ticks);

                        // reset to origin
                        if (m_iDateOriginYears - 1 != 0)
                        {
                            time = time.AddYears(m_iDateOriginYears - 1);
                        }
                        if (m_iDateOriginMonths - 1 != 0)
                        {
                            time = time.AddMonths(m_iDateOriginMonths - 1);
                        }
                        if (m_iDateOriginDay - 1 != 0)
                        {
                            time = time.AddDays(m_iDateOriginDay - 1);
                        }

                    }
                    catch
                    {
                        // ignore
                    }

                    maxLabel = time.ToString(labelFormatString);
                }
                else
                {
                    DateTime time = DateTime.MaxValue;
                    try
                    {
                        TimeSpan tSpan = TimeSpan.FromSeconds(-m_dMaximum); // in seconds
                        time = new DateTime(tSpan.Ticks);

                        // reset to origin
                        if (m_iDateOriginYears - 1 != 0)
                        {
                            time = time.AddYears(m_iDateOriginYears - 1);
                        }
                        if (m_iDateOriginMonths - 1 != 0)
                        {
                            time = time.AddMonths(m_iDateOriginMonths - 1);
                        }
                        if (m_iDateOriginDay - 1 != 0)
                        {
                            time = time.AddDays(m_iDateOriginDay - 1);
                        }

                    }
                    catch
                    {
                        // ignore
                    }

                    maxLabel = tawgm.rbqwg(53941) + time.ToString(labelFormatString);
                }
            }
            else
            {
                // Value types other than Number, Time and DateTime use FormatAxisValue for X and
                // Z, and the numeric format for Y.
                if (this.m_dimension == AxisDimension3D.X)
                {
                    maxLabel = FormatAxisValue(m_dMaximum, "", tawgm.rbqwg(53937), true);
                }
                else if (this.m_dimension == AxisDimension3D.Y)
                {
                    maxLabel = (m_dMaximum).ToString(tawgm.rbqwg(54061));
                }
                else if (this.m_dimension == AxisDimension3D.Z)
                {
                    maxLabel = FormatAxisValue(m_dMaximum, "", tawgm.rbqwg(53937), true);
                }
            }
            return maxLabel;
        }

		/// <summary>
		/// Calculates division interval for the axis in world space.
		/// </summary>
		/// <param name="start"></param>
		/// <param name="end"></param>
		/// <param name="labelFormat"></param>
		/// <returns></returns>
		internal double[] GetDivisionValues(SharpDX.Vector2 start, SharpDX.Vector2 end, out string labelFormat)
        {
            // The widest label is taken to be the maximum's text, measured by m_Chart.rbjbe with
            // the labels font.
            int divCount = 1;
            string maxLabelString = GetMaxLabelText();

            RectangleRD labelSize = this.m_Chart.rbjbe(maxLabelString, m_labelsFont);

            double dInterval = CalculateDivisionInterval(start, end, out divCount, labelSize);

            // A NaN interval returns null ticks, with a label format from tawgm.rbqwg, so callers
            // must handle a null result.
            if (double.IsNaN(dInterval))
            {
                labelFormat = tawgm.rbqwg(53761);
                return null;
            }

            // Ticks run from the minimum to the maximum in steps of the computed interval.
            return CalculateTicksFromMinStep(dInterval, this.m_dMinimum, this.m_dMaximum, out labelFormat);   
        }

        /// <summary>
        /// Calculates a suitable division interval to fit the space and contents.
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="divisionCount"></param>
        /// <param name="labelSize"></param>
        /// <returns></returns>
        internal double CalculateDivisionInterval(SharpDX.Vector2 start, SharpDX.Vector2 end, out int divisionCount, RectangleRD labelSize)
        {
            //Find the total available axis-length for labels.
            float fLength = (start - end).Length();
            // The projected on-screen axis length is capped by the chart's rbixc and rbixd values.
            if (this.m_Chart.rbixc < fLength)
            {
                fLength = this.m_Chart.rbixc;
            }

            if (this.m_Chart.rbixd < fLength)
            {
                fLength = this.m_Chart.rbixd;
            }

            // The label footprint is the largest of its projection onto the axis direction at the
            // label angle, its width and its height.
            float fLabelSize = Tools3D.CalculateRectProjectionOnVector(labelSize, m_dLabelsAngle, start - end);

            if (fLabelSize < labelSize.Width)
            {
                fLabelSize = labelSize.Width;
            }

            if (fLabelSize < labelSize.Height)
            {
                fLabelSize = labelSize.Height;
            }
            //Find out how many labels we will fit to be at least 'labelSpacingPercent'% from each other.
            int divCount = (int)(fLength / (fLabelSize * (100 + m_dAutoDivSpacePercent) / 100));
            double dInterval;
            // Zero or one fitting label uses the whole range as a single interval.
            if (divCount <= 1)
            {
                dInterval = this.m_dMaximum - this.m_dMinimum;
            }
            else
            {
                dInterval = (this.m_dMaximum - this.m_dMinimum) / divCount;
            }

            // Abs and the floor at cdMinRange keep the interval positive and nonzero for empty or
            // inverted ranges.
            dInterval = Math.Max(Math.Abs(dInterval), cdMinRange);
            divisionCount = divCount;
            // If the maximum is within m_cdDIT of a multiple of the interval, one extra division
            // is counted; for example, max 100 with interval 10 gives 11.
            if (this.m_dMaximum % dInterval < m_cdDIT)
            {
                divisionCount = divisionCount + 1;
            }
            return dInterval;
        }

        /// <summary>
        /// Gets a list of all axis grid walls.
        /// </summary>
        /// <returns></returns>
        public List<WallBase> GetGridWalls()
        {
            // A missing parent gives null, not an empty list.
            if (this.m_Parent == null)
            {
                return null;
            }

            List<WallBase> gridWalls = new List<WallBase>();
            foreach (WallBase w in (this.m_Parent as View3D).rbmrb)
            {
                // A wall using this axis on both of its dimensions is still added once, because of
                // the continue.
                if (w.GetDim1Axis() == this)
                {
                    gridWalls.Add(w);
                    continue;
                }
                if (w.GetDim2Axis() == this)
                {
                    gridWalls.Add(w);
                    continue;
                }
            }

            return gridWalls;
        }

        /// <summary>
        /// Triggers operations depending on the event type and mouse position.
        /// </summary>
        internal bool InteractiveObjectStateChanged(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, Ray ray, global::ElvaRo.Common.InternalEnums.PositionOverStatus button)
        {
            // The ray is stored so that IsPositionOver, which receives no ray, can hit test
            // against it.
            this.m_MouseRay = ray;
			//Remember old states to check later if re-painting the control is needed.
			Axis3DBase.AxisHitArea eInteractionModeXOld = this.m_eInteractionModeX;
			Axis3DBase.AxisDragMode eInteractionModeX2Old = this.m_eInteractionModeX2;
			// These three snapshots are compared at the end to decide whether a repaint is needed.
			var eInteractionStateOld = this.m_interactionState;

			base.InteractiveDeviceStateChanged(args, eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus.Unknown, true, false, false);
			
			// Check that chart infromation is availabel.
			if (this.m_Chart.rbiwc == null)
			{
				// Without rbiwc on the chart there is no view to build pick rays from, so the
				// event is dropped.
				return false;
			}

			View3DBase view = this.m_Chart.rbiwc;

			//  Resolve mouse button state
			bool bPrimaryDown = args.IsButtonPressed(UserInteractiveDeviceButton.Primary);
			bool bSecondaryDown = args.IsButtonPressed(UserInteractiveDeviceButton.Secondary);

			// Check if user mouse press is on the scale nib.
			if (this.m_eInteractionModeX == Axis3DBase.AxisHitArea.GreaterNib && this.m_bAllowMouseScaling)
			{
				// A primary press on the greater nib starts scaling the minimum. The pointer
				// position and both the linear and log ranges are snapshot so later moves are
				// measured from the press.
				if (eventType == UserInteractiveDeviceEventType.ButtonDown && bPrimaryDown == true)
				{
          this.m_eInteractionModeX2 = Axis3DBase.AxisDragMode.ScaleMinimum;
					this.m_iMouseDownX = this.m_iMouseX;
					this.m_iMouseDownY = this.m_iMouseY;
					this.m_dMouseDownMin = this.m_dMinimum;
					this.m_dMouseDownMax = this.m_dMaximum;
					this.m_dMouseDownLogMin = this.m_dLogMinimum;
					this.m_dMouseDownLogMax = this.m_dLogMaximum;

					// Returns at once, so a press never also moves the range in the same call.
					return true;
				}

			}
			else if (this.m_eInteractionModeX == Axis3DBase.AxisHitArea.LesserNib && this.m_bAllowMouseScaling)
			{
				if (eventType == UserInteractiveDeviceEventType.ButtonDown && bPrimaryDown == true)
				{
					// The lesser nib scales the maximum; the snapshot is identical to the one
					// taken for the greater nib.
					this.m_eInteractionModeX2 = Axis3DBase.AxisDragMode.ScaleMaximum;
					this.m_iMouseDownX = this.m_iMouseX;
					this.m_iMouseDownY = this.m_iMouseY;
					this.m_dMouseDownMin = this.m_dMinimum;
					this.m_dMouseDownMax = this.m_dMaximum;
					this.m_dMouseDownLogMin = this.m_dLogMinimum;
					this.m_dMouseDownLogMax = this.m_dLogMaximum;

					return true;
				}
			}

			// This is for dragged scaling.
			bool bScaledOverNib = false;
            // While a scale drag is active, every call recomputes the minimum, whatever the event
            // type.
            if (this.m_eInteractionModeX2 == Axis3DBase.AxisDragMode.ScaleMinimum)
            {
				this.m_interactionState = InteractionState.Drag;

                if (this.m_scaleType == ScaleType.Linear)
                {
                    // Update axis minimum.
                    double dMouseMin;
                    double dMouseMax;
                    if (this.GetMouseDragValues(ref ray, view, out dMouseMin, out dMouseMax))
                    {
                        double d = 0;
                        // The nib's own reversed flag flips the sign of the drag delta.
                        if (m_axisDragNib.m_bReversed == true)
                        {
                            d = dMouseMin - dMouseMax;
                        }
                        else
                        {
                            d = dMouseMax - dMouseMin;
                        }

                        //Snap to div.
                        if (this.m_bMouseDragSnapToDiv)
                        {
                            // With snapping on, the candidate is rounded by RoundToNearestInterval
                            // to m_dMajorDivMagnitude before it is applied.
                            double dSnapValue = ChartTools.RoundToNearestInterval(this.m_dMouseDownMin + d, this.m_dMajorDivMagnitude);

                            // Do not accept invalid result.
                            if (dSnapValue != this.m_dMinimum && dSnapValue < this.m_dMaximum)
                            {
                                SetMinimum(dSnapValue);
                            }
                        }
                        else // Do not snap to div.
                        {
                            // For example, a snapshot minimum of 0 and a delta of 5 give 5,
                            // accepted if the maximum is above 5.
                            double dRes = this.m_dMouseDownMin + d;

                            if (dRes != m_dMinimum && dRes < m_dMaximum)
                            {
                                SetMinimum(dRes);
                            }
                        }
                    }
                }
                else // Logarithmic.
                {
                    // On log scales, the pointer travel is converted through the snapshot range by
                    // GetDraggedAxisValue.
                    double dAxisValue = GetDraggedAxisValue(view, ray, this.m_dMouseDownMin);
                    double dSnapValue = dAxisValue;
                    if (m_bMouseDragSnapToDiv)
                    {
                        dSnapValue = ChartTools.RoundToNearestLog(dAxisValue, m_dLogBase);
                    }

                    bool bClampError = false;
                    // Values below m_dZeroLogClamp are raised to it. If the minimum is already at
                    // or below the clamp, the update is skipped instead.
                    if (dSnapValue < m_dZeroLogClamp)
                    {
                        dSnapValue = m_dZeroLogClamp;
                        if (m_dMinimum <= m_dZeroLogClamp)
                        {
                            bClampError = true;
                        }
                    }

                    if (bClampError == false && dSnapValue != m_dMinimum && dSnapValue < m_dMaximum)
                    {
                        SetMinimum(dSnapValue);
                    }
                }
            }
            else if (this.m_eInteractionModeX2 == Axis3DBase.AxisDragMode.ScaleMaximum)
            {
				// Scaling the maximum mirrors the minimum case, accepting only values above the
				// current minimum.
				this.m_interactionState = InteractionState.Drag;

                if (this.m_scaleType == ScaleType.Linear)
                {
                    // Update axis maximum.
                    double dMouseMin;
                    double dMouseMax;
                    if (this.GetMouseDragValues(ref ray, view, out dMouseMin, out dMouseMax))
                    {
                        double  d=0;
                        if (m_axisDragNib.m_bReversed == true)
                        {
                            d = dMouseMin - dMouseMax;
                        }
                        else
                        {
                            d = dMouseMax - dMouseMin;
                        }

                        // Snap to div.
                        if (this.m_bMouseDragSnapToDiv)
                        {
                            double dSnapValue = ChartTools.RoundToNearestInterval(this.m_dMouseDownMax + d, this.m_dMajorDivMagnitude);

                            // Do not accept invalid result.
                            if (dSnapValue != this.m_dMaximum && this.m_dMinimum < dSnapValue)
                            {
                                SetMaximum(dSnapValue);
                            }
                        }
                        else // Do not snap to div.
                        {
                            double dRes = this.m_dMouseDownMax + d;
                            if (dRes != this.m_dMaximum && this.m_dMinimum < dRes)
                            {
                                SetMaximum(dRes);
                            }
                        }
                    }
                }
                else // Logarithmic.
                {
                    double dAxisValue = GetDraggedAxisValue(view, ray, this.m_dMouseDownMax);

                    // Snap to div.
                    if (this.m_bMouseDragSnapToDiv)
                    {
                        dAxisValue = ChartTools.RoundToNearestLog(dAxisValue, m_dLogBase);
                    }

                    // Do not accept invalid result.
                    if (dAxisValue != this.m_dMaximum && this.m_dMinimum < dAxisValue)
                    {
                        SetMaximum(dAxisValue);
                    }
                }
            }

			// Update axis interaction mode.
            bScaledOverNib = (this.m_eInteractionModeX2 == Axis3DBase.AxisDragMode.ScaleMinimum || this.m_eInteractionModeX2 == Axis3DBase.AxisDragMode.ScaleMaximum || this.m_eInteractionModeX == Axis3DBase.AxisHitArea.GreaterNib || this.m_eInteractionModeX == Axis3DBase.AxisHitArea.LesserNib);
			// Hovering a nib or scaling shows IdleOver, except during a drag, whose Drag state is
			// left untouched.
			if (bScaledOverNib && this.m_interactionState != InteractionState.Drag) //Do not change state while dragging.
			{
				this.m_interactionState = InteractionState.IdleOver; //over the scale nib.
			}

			// Handle scrolling
            if (this.m_eInteractionModeX == Axis3DBase.AxisHitArea.Axis && !bScaledOverNib && this.m_bAllowMouseScrolling)
            {
                if (eventType == UserInteractiveDeviceEventType.ButtonDown && bPrimaryDown == true)
                {
                    this.m_eInteractionModeX2 = Axis3DBase.AxisDragMode.Scroll;
					// Save mouse down coordinates.
					this.m_iMouseDownX = this.m_iMouseX;
					this.m_iMouseDownY = this.m_iMouseY;
					this.m_dMouseDownMin = this.m_dMinimum;
					this.m_dMouseDownMax = this.m_dMaximum;
					this.m_dMouseDownLogMin = this.m_dLogMinimum;
					this.m_dMouseDownLogMax = this.m_dLogMaximum;

					return true;
                }
            }
            // Unlike scaling, scrolling changes the range only on Moved events.
            if (this.m_eInteractionModeX2 == Axis3DBase.AxisDragMode.Scroll && eventType == UserInteractiveDeviceEventType.Moved)
            {
				this.m_interactionState = InteractionState.Drag;

                // Update axis minimum and maximum.
                double dMouseMin;
                double dMouseMax;

                // The range before this move is kept for CheckAndRestoreAxisRangeOnPan at the end
                // of the block.
                double dMin = this.m_dMinimum;
                double dMax = this.m_dMaximum;
                double dTmpMin = dMin;
                double dTmpMax = dMax;

				bool bClampError = false;

				if (this.m_scaleType == ScaleType.Linear)
				{
					// On linear scales, the new minimum is the snapshot minimum plus the mouse
					// distance, and the current span is kept. For example, a snapshot minimum of
					// 0, a span of 100 and a distance of 10 give 10..110.
					if (this.GetMouseDragValues(ref ray, view, out dMouseMin, out dMouseMax))
					{
						// Mouse distance from mouse down.
						double dDist = dMouseMin - dMouseMax;

						if (dDist != 1)
						{
							double dDelta = this.m_dMaximum - this.m_dMinimum;
							dTmpMin = this.m_dMouseDownMin + dDist;
							dTmpMax = dTmpMin + dDelta;
						}
					}
				}
				else //Logarithmic.
				{
                    // On log scales, both rays are intersected with the drag plane, and the
                    // world-space shift along the axis moves both snapshot ends.
                    Ray downRay = view.CreatePickRay(new Vector2(this.m_iMouseDownX, this.m_iMouseDownY));
					
					Vector3 downPos;
					this.m_mouseDragPlane.Intersects(ref downRay, out downPos);

					Vector3 curPos;
					this.m_mouseDragPlane.Intersects(ref ray, out curPos);

					double dSize = 0;
					float fDist = 0;
					// The subclass decides which intersection component and view extent apply; any
					// other type leaves the size and distance at 0.
					if (this is AxisX3D)
					{
						dSize = view.m_dimensions.m_dWidth;
						fDist = downPos.X - curPos.X;
					}
					else if (this is AxisY3D)
					{
						dSize = view.m_dimensions.m_dHeight;
						fDist = downPos.Y - curPos.Y;
					}
					else if (this is AxisZ3D)
					{
						dSize = view.m_dimensions.m_dDepth;
						fDist = downPos.Z - curPos.Z;
					}

					// Mouse distance from mouse down.

					dTmpMin = this.CoordinateToValue((this.ValueToCoordinate(this.m_dMouseDownMin, dSize) + fDist), dSize);
					dTmpMax = this.CoordinateToValue((this.ValueToCoordinate(this.m_dMouseDownMax, dSize) + fDist), dSize);
					
    				// A minimum below the zero clamp is raised to the clamp. If the current
    				// minimum is already at or below it, the range is not changed.
    				if (dTmpMin < m_dZeroLogClamp)
    				{
    					dTmpMin=m_dZeroLogClamp;
    					
    					if (m_dMinimum<=m_dZeroLogClamp)
    					{
    						bClampError=true;
    					}
    				}
				}

				if (!bClampError)
				{
					// SetRange is called only when either end actually moved, avoiding a change
					// notification on zero movement.
					if (dTmpMin != this.m_dMinimum || dTmpMax != this.m_dMaximum)
					{
                        SetRange(dTmpMin, dTmpMax);
					}
				}

                // CheckAndRestoreAxisRangeOnPan receives the range as it was before this move.
                CheckAndRestoreAxisRangeOnPan(dMin, dMax);
			}

			// Mouse up conditions.
			if (bPrimaryDown == false && bSecondaryDown == false)
			{
				if (this.m_eInteractionModeX2 != Axis3DBase.AxisDragMode.None)
				{
					this.SetChartCursor(MouseCursors.Default);
				}

				this.m_eInteractionModeX2 = Axis3DBase.AxisDragMode.None;
				if (this.m_eInteractionModeX != Axis3DBase.AxisHitArea.None)
				{
					this.m_interactionState = InteractionState.IdleOver;
				}
				else
				{
					this.m_interactionState = InteractionState.Idle;
				}
			}

			// ButtonUp runs after the block above, so a non-idle state becomes Release, and draw
			// data is flagged for rebuilding.
			if (eventType == UserInteractiveDeviceEventType.ButtonUp)
			{
				this.m_eInteractionModeX2 = Axis3DBase.AxisDragMode.None;
				if (this.m_interactionState != InteractionState.Idle)
				{
					this.m_interactionState = InteractionState.Release;
                    this.m_recreateGraphicsDeviceIndepentDrawData = true;
				}
			}
			else if (eventType == UserInteractiveDeviceEventType.ButtonClicked)
			{
				// A click or double click changes the state only when the pointer is over some
				// part of the axis.
				if (this.m_eInteractionModeX != Axis3DBase.AxisHitArea.None)
				{
					this.m_interactionState = InteractionState.Selected;
				}
			}
			else if (eventType == UserInteractiveDeviceEventType.ButtonDoubleClicked)
			{
				if (this.m_eInteractionModeX != Axis3DBase.AxisHitArea.None)
				{
					this.m_interactionState = InteractionState.Open;
				}
			}

			// Return true if repaint needed
			this.m_bCurrentStateChanged = (eInteractionModeXOld != this.m_eInteractionModeX || eInteractionModeX2Old != this.m_eInteractionModeX2 || !(eInteractionStateOld == this.m_interactionState));

            // The flag is overwritten, so it ends true only when the hit area, drag mode or
            // interaction state changed in this call.
            this.m_recreateGraphicsDeviceIndepentDrawData = this.m_bCurrentStateChanged;

			// A repaint is also requested when the state differs from m_enumPrevState, even if
			// nothing changed in this call.
			if (this.m_bCurrentStateChanged == true || !(m_interactionState == m_enumPrevState))
			{
				return true;
			}
			return false;
        }

        /// <summary>
        /// Converts mouse down pixel position on chart to one axis value.
        /// Returns axis value after move.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="ray"></param>
        /// <param name="referenceValue"></param>
        /// <returns></returns>
        private double GetDraggedAxisValue(View3DBase view, Ray ray, double referenceValue)
        {
            // Mouse down position.
			Ray downRay = view.CreatePickRay(new Vector2(this.m_iMouseDownX, this.m_iMouseDownY));

            // Both the mouse-down ray and the current ray are intersected with the drag plane,
            // giving world points whose difference is the drag travel.
            Vector3 downPos;
            this.m_mouseDragPlane.Intersects(ref downRay, out downPos);

            Vector3 curPos;
            this.m_mouseDragPlane.Intersects(ref ray, out curPos);

            double dSize = 0;
            double dMax;
            double dMin;
            double dLogRange;
			double dLogMin;
            float fMouseDownToReferencePixels = 0;

            // The current range is saved and the mouse-down snapshot installed, so both
            // conversions below use the range from the moment of the press. The range is restored
            // before returning.
            dMax = m_dMaximum;
            dMin = m_dMinimum;
            dLogRange = m_dLogMaximum;
			dLogMin = m_dLogMinimum;

			m_dMinimum = m_dMouseDownMin;
            m_dMaximum = m_dMouseDownMax;
			m_dLogMinimum = m_dMouseDownLogMin;
			m_dLogMaximum = m_dMouseDownLogMax;

			if (this is AxisX3D)
            {
                // The reference value is mapped to a world coordinate, and the pointer travel
                // along the axis component is added. On a linear snapshot of 0..100 with width
                // 200, reference 0 is -100, a +20 move gives -80, and the result is value 10.
                float fPixels = this.ValueToCoordinate(referenceValue, view.m_dimensions.m_dWidth);
                float fMouseDistance;
                if (this.m_axisDragNib.m_bReversed == true)
                {
                    fMouseDistance = downPos.X - curPos.X;
                }
                else
                {
                    fMouseDistance = curPos.X - downPos.X;
                }

                fMouseDownToReferencePixels = fPixels + fMouseDistance;
                dSize = view.m_dimensions.m_dWidth;
			}
			else if (this is AxisY3D)
			{
                float fPixels = this.ValueToCoordinate(referenceValue, view.m_dimensions.m_dHeight);
                float fMouseDistance;
                if (this.m_axisDragNib.m_bReversed == true)
                {
                    fMouseDistance = downPos.Y - curPos.Y;
                }
                else
                {
                    fMouseDistance = curPos.Y - downPos.Y;
                }

                fMouseDownToReferencePixels = fPixels + fMouseDistance;
                dSize = view.m_dimensions.m_dHeight; ;
			}
			else if (this is AxisZ3D)
			{
                float fPixels = this.ValueToCoordinate(referenceValue, view.m_dimensions.m_dDepth);
                float fMouseDistance;
                if (this.m_axisDragNib.m_bReversed == true)
                {
                    fMouseDistance = downPos.Z - curPos.Z;
                }
                else
                {
                    fMouseDistance = curPos.Z - downPos.Z;
                }

                fMouseDownToReferencePixels = fPixels + fMouseDistance;
                dSize = view.m_dimensions.m_dDepth;
			}

			// The conversion back to a value runs while the snapshot range is still in place, just
			// before the real range is restored.
			double ret=this.CoordinateToValue(fMouseDownToReferencePixels, dSize);
			m_dMinimum=dMin;
			m_dMaximum=dMax;
			m_dLogMaximum=dLogRange;
			m_dLogMinimum=dLogMin;
			return ret;
		}

        /// <summary>
        /// Converts mouse down pixel position on chart axis tick.
        /// </summary>
        /// <param name="ray"></param>
        /// <param name="view"></param>
        /// <param name="mouseDownValue"></param>
        /// <param name="mouseValue"></param>
        /// <returns></returns>
        private bool GetMouseDragValues(ref Ray ray, View3DBase view, out double mouseDownValue, out double mouseValue)
        {
            // The outputs are zeroed first, so a false return still leaves defined values.
            mouseDownValue = 0;
            mouseValue = 0;

            Ray downRay = view.CreatePickRay(new Vector2(this.m_iMouseX, this.m_iMouseY));

            Vector3 downPos = new Vector3();
            Vector3 curPos = new Vector3();
            // A drag plane with a zero normal, as after deserialization, skips intersection. Both
            // points stay at the origin, so both values equal the axis centre value.
            if (this.m_mouseDragPlane.Normal != Vector3.Zero)
            {
                this.m_mouseDragPlane.Intersects(ref downRay, out downPos);
                this.m_mouseDragPlane.Intersects(ref ray, out curPos);
            }

            double dMouseDownValue = 0;
            double dMouseValue = 0;
            double dSize;
            // The concrete axis type selects the coordinate component and the extent from
            // m_Chart.m_view3D; other types return false.
            if (this is AxisX3D)
            {
                dMouseDownValue = downPos.X;
                dMouseValue = curPos.X;
                dSize = this.m_Chart.m_view3D.m_dimensions.m_dWidth;
            }
            else if (this is AxisY3D)
            {
                dMouseDownValue = downPos.Y;
                dMouseValue = curPos.Y;
                dSize = this.m_Chart.m_view3D.m_dimensions.m_dHeight;
            }
            else if (this is AxisZ3D)
            {
                dMouseDownValue = downPos.Z;
                dMouseValue = curPos.Z;
                dSize = this.m_Chart.m_view3D.m_dimensions.m_dDepth;
            }
            else
            {
                return false;
            }

            // The snapshot range is used for both conversions, so the difference depends only on
            // pointer travel and not on the range the drag has already changed. The range is
            // restored afterwards.
            double tMax = m_dMaximum;
            double tMin = m_dMinimum;
            m_dMaximum = m_dMouseDownMax;
            m_dMinimum = m_dMouseDownMin;

            mouseDownValue = this.CoordinateToValue(dMouseDownValue, dSize);
            mouseValue = this.CoordinateToValue(dMouseValue, dSize);

            m_dMinimum = tMin;
            m_dMaximum = tMax;

            return true;
        }

        /// <summary>
        /// Gets new position values for axis after drag.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="mouseDownValue"></param>
        /// <param name="mouseValue"></param>
        internal void GetDragValues(int x, int y, double min, double max, out double mouseDownValue, out double mouseValue)
        {
            // Save old values.
            int oldDownX = this.m_iMouseX;
            // The current pointer fields are saved because GetMouseDragValues reads them, and they
            // are restored after the call.
            int oldDownY = this.m_iMouseY;
            this.m_iMouseX = this.m_Chart.rbiwc.m_pnMouseDownCoord.X;
            this.m_iMouseY = this.m_Chart.rbiwc.m_pnMouseDownCoord.Y;

            this.m_iMouseX = x;
            this.m_iMouseY = y;

            // The snapshot range is set to the given min and max and is left that way after the
            // method returns.
            this.m_dMouseDownMin = min;
            this.m_dMouseDownMax = max;

            // The pick ray for x and y comes from rbiwc.
            Ray ray = this.m_Chart.rbiwc.CreatePickRay(new Vector2(x, y));
            this.GetMouseDragValues(ref ray, this.m_Chart.rbiwc, out mouseDownValue, out mouseValue);

            // Restore old values.
            this.m_iMouseX = oldDownX;
            this.m_iMouseY = oldDownY;
        }

        /// <summary>
        /// Sets correct mouse cursor.
        /// </summary>
        public override void SetProperCursor()
        {
            // While selecting, the Scroll3D cursor shows for an active nib drag when scaling is
            // allowed, or whenever scrolling is allowed; otherwise the default cursor shows.
            if (this.m_interactionState == InteractionState.Selecting)
            {
                if (this.m_bAllowMouseScaling)
                {
                    if (this.m_eInteractionModeX2 == Axis3DBase.AxisDragMode.ScaleMinimum || this.m_eInteractionModeX2 == Axis3DBase.AxisDragMode.ScaleMaximum)
                    {
                        this.SetChartCursor(MouseCursors.Scroll3D);
                        return;
                    }
                }

                if (this.m_bAllowMouseScrolling)
                {
                    this.SetChartCursor(MouseCursors.Scroll3D);
                    return;
                }

                this.SetChartCursor(MouseCursors.Default);
                return;
            }

            // While hovering, nibs show Scroll3D only when scaling is allowed; with scrolling
            // allowed, the whole axis shows it.
            if (this.m_interactionState == InteractionState.IdleOver)
            {
                if (this.m_bAllowMouseScaling)
                {
                    if (this.m_eInteractionModeX == Axis3DBase.AxisHitArea.GreaterNib || this.m_eInteractionModeX == Axis3DBase.AxisHitArea.LesserNib)
                    {
                        this.SetChartCursor(MouseCursors.Scroll3D);
                        return;
                    }
                }

                if (this.m_bAllowMouseScrolling)
                {
                    this.SetChartCursor(MouseCursors.Scroll3D);
                    return;
                }

                this.SetChartCursor(MouseCursors.Default);
                return;
            }

            // Release, Drag and Selected always show Scroll3D, whatever the permission flags.
            if (this.m_interactionState == InteractionState.Release || this.m_interactionState == InteractionState.Drag || this.m_interactionState == InteractionState.Selected)
            {
                this.SetChartCursor(MouseCursors.Scroll3D);
                return;
            }

            this.SetChartCursor(MouseCursors.Default);
            return;
        }
        /// <summary>    
        /// Checks if the axis is under the specified point.
        /// </summary>
        /// <param name="x"></param> 
        /// <param name="y"></param>
        /// <param name="useDIP"></param>
        /// <returns></returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Without a chart or its m_rd, the axis reports no hit.
            if (m_Chart == null || m_Chart.m_rd == null)
            {
                return false;
            }
            float dist = 0.0f;

            if (useDIP == true)
            {
                // When useDIP is set, the coordinates are converted to pixels by
                // ConvertIntPairToPx.
                ConvertIntPairToPx(ref x, ref y);
            }

            // The hit area is written straight into m_eInteractionModeX. The test uses the ray
            // stored by the last interaction call, and x and y only pass through.
            return (HitTest(x, y, this.m_MouseRay, out dist, out this.m_eInteractionModeX));
        }
        /// <summary>
        /// Handles mouse interactions.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="ray"></param>
        /// <param name="distance"></param>
        /// <param name="hitArea"></param>
        /// <returns></returns>
        internal bool HitTest(int x, int y, Ray ray, out float distance, out Axis3DBase.AxisHitArea hitArea)
        {
            // Outputs default to no hit at the greatest distance, so any early return leaves them
            // in that state.
            distance = float.MaxValue;
            hitArea = Axis3DBase.AxisHitArea.None;

            this.m_MouseRay = ray;

            // With user interaction switched off, the axis never reports a hit.
            if (this.m_bUserInteraction == false)
            {
                return false;
            }

            // Null volume bounding box.
            if ((m_axisAreaBB.Maximum - m_axisAreaBB.Minimum).LengthSquared() == 0)
            {
				return false;
			}

			Vector3 hitPoint = new Vector3();

			// Test greater than drag point.
			if (ray.Intersects(ref this.m_axisDragNibGreaterBB, out hitPoint))
			{
				// The distance is measured from the ray origin to the hit point and stored for the
				// caller.
				distance = Vector3.Distance(ray.Position, hitPoint);
				hitArea = Axis3DBase.AxisHitArea.GreaterNib;

                m_recreateGraphicsDeviceIndepentDrawData = true; // Redraw possibly needed.
				this.m_fMousePointDistance = distance;
				return true;
			}

			// Test lesser than drag point.
			if (ray.Intersects(ref this.m_axisDragNibLesserBB, out hitPoint))
			{
				distance = Vector3.Distance(ray.Position, hitPoint);
				hitArea = Axis3DBase.AxisHitArea.LesserNib;

                m_recreateGraphicsDeviceIndepentDrawData = true; // Redraw possibly needed.

				this.m_fMousePointDistance = distance;
				return true;
			}

			// Ray test on the axis area.
            bool bHit = ray.Intersects(ref m_axisAreaBB, out hitPoint);
            if (!bHit)
            {
                bHit = ray.Intersects(ref this.m_axisLineBB, out hitPoint);
            }

            if (bHit)
            {
				distance = Vector3.Distance(ray.Position, hitPoint);

				hitArea = Axis3DBase.AxisHitArea.Axis;
                this.m_recreateGraphicsDeviceIndepentDrawData = true; // Redraw possibly needed.

				this.m_fMousePointDistance = distance;
				return bHit;
			}

			return false;
		}

		internal bool HitTestAxisLine(Ray ray, out float distance)
		{
            // Only the line box is tested here; the nibs and the area box are ignored.
            distance = float.MaxValue;

            this.m_MouseRay = ray;

            Vector3 hitPoint;
            if (ray.Intersects(ref this.m_axisLineBB, out hitPoint))
            {
                distance = Vector3.Distance(ray.Position, hitPoint);
                return true;
            }
			return false;
		}

		/// <summary>
        /// Get axis min and max value divisions.
        /// Auto-calc causes excess ticks to be displayed if minimum and maximum values are huge.
		/// </summary>
		/// <returns></returns>
		public double[] GetMajorTicks()
		{
			//Axis ticks were set from code
			if (this.m_majorTickValues != null)
			{
				// Ticks set from code take precedence over computed ones, for both linear and log
				// scales.
				return m_majorTickValues;
			}

			if (this.m_scaleType == ScaleType.Linear)
			{
				// The division count plus one ticks, with both ends assigned exactly. For example,
				// min 0, max 100 and 4 divisions give 0, 25, 50, 75, 100.
				double[] ticks = new double[this.m_iGridDivCount + 1];

				//Linear-interpolation: 
				double interval = (this.m_dMaximum - this.m_dMinimum) / this.m_iGridDivCount;
				ticks[0] = this.m_dMinimum;
				for (int i = 1; i < this.m_iGridDivCount; i++)
				{
					ticks[i] = this.m_dMinimum + i * interval;
				}
				ticks[this.m_iGridDivCount] = this.m_dMaximum;
				return ticks;
			}
			// Logarithmic scales delegate to CalculateMajorTicksLog.
			return this.CalculateMajorTicksLog();
		}

		/// <summary>
		/// Returns mosuse pointer position on axis scale.
		/// </summary>
		/// <param name="ray"></param>
		/// <returns></returns>
		internal double GetAxisValueAtRay(Ray ray)
		{
			Vector3 hitPoint;
            // A ray that misses the axis line box gives NaN, as does an unknown dimension.
            if (ray.Intersects(ref this.m_axisLineBB, out hitPoint))
            {
                if (this.m_dimension == AxisDimension3D.X)
                {
                    return CoordinateToValue(hitPoint.X, this.m_Chart.rbiwc.m_dimensions.m_dWidth);
                }
                else if (this.m_dimension == AxisDimension3D.Y)
                {
                    return CoordinateToValue(hitPoint.Y, this.m_Chart.rbiwc.m_dimensions.m_dHeight);
                }
                else if (this.m_dimension == AxisDimension3D.Z)
                {
                    return CoordinateToValue(hitPoint.Z, this.m_Chart.rbiwc.m_dimensions.m_dDepth);
                }
            }
            
            return double.NaN;
		}

        /// <summary>
        /// Returns mouse pointer position coordinate on axis.
        /// </summary>
        /// <param name="ray"></param>
        /// <returns></returns>
		internal float GetCoordinateAtRay(Ray ray)
		{
			Vector3 hitPoint;
			// Returns the raw world component along the axis, or NaN when the ray misses the line
			// box.
			if (ray.Intersects(ref this.m_axisLineBB, out hitPoint))
			{
				if (this.m_dimension == AxisDimension3D.X)
				{
					return hitPoint.X;
				}
				else if (this.m_dimension == AxisDimension3D.Y)
				{
                    return hitPoint.Y;
				}
				else if (this.m_dimension == AxisDimension3D.Z)
				{
					return hitPoint.Z;
				}
			}
			return float.NaN;
		}

        /// <summary>
        /// Gets custom tick index by value.
        /// </summary>
        /// <param name="value"></param>
		internal int GetCustomTickIndex(double value)
		{
			// Matching uses exact double equality, returns the first match and gives -1 when none
			// matches or the list is null or empty.
			if (this.m_listCustomAxisTicks != null && 0 < this.m_listCustomAxisTicks.Count)
			{
                for (int i = 0; i < m_listCustomAxisTicks.Count; i++)
				{
                    if (m_listCustomAxisTicks[i].m_dValue == value) return i;
				}
			}

			return -1;
		}
		#endregion

		#region Subelement Updating

        /// <summary>
        /// A null title is stored as it is; a non-null one is re-parented so its notifications
        /// reach this axis.
        /// </summary>
        void SetTitle(ElvaRo.WPF.Charting.Titles.AxisTitle3D value)
        {
            m_title = value;
            if (m_title != null)
            {
                m_title.SetNewParent(this);
            }
        }
        void SetUnits(ElvaRo.WPF.Charting.Titles.AxisTitle3D value)
        {
            m_units = value;
            if (m_units != null)
            {
                m_units.SetNewParent(this);
            }

        }
		void SetMaterial(ElvaRo.WPF.Charting.Views.View3D.Material3D value)
		{
			// Unlike the title and units, a null material is replaced by a new default one.
			m_material = value;
			if (m_material != null)
			{
				m_material.SetNewParent(this);
			}
			else //m_material == null
			{
							Construct_Material();
			}
		}

		void SetDragNib(AxisDragNib3D value)
		{
			// A null nib is replaced by a new default one, because the drag code reads the nib's
			// m_bReversed.
			m_axisDragNib = value;
			if (m_axisDragNib != null)
			{
                m_axisDragNib.SetNewParent(this);
			}
			else //m_axisDragNib == null
			{
				this.CreateDragNib();
			}
		}
		#endregion

        #region Nested types

        /// <summary>
        /// Scales surface point values to coordinates in parallel.
        /// </summary>
        private sealed class SurfaceScaler
        {
            /// <summary>
            /// The shared state for the parallel conversion: ScaleRow and ScaleColumn read the
            /// points and write into m_aafValue, which is the caller's coords array.
            /// </summary>
            public float[,] m_aafValue;
            public SurfacePoint[,] m_aaPoints;
            public int m_iHeight;
            public int m_iWidth;
            public double m_dMinimum;
            public double m_dInterval;
            /// <summary>
            /// Holds half the signed axis length; it is subtracted, so it sets the start at -L/2,
            /// or +L/2 on a reversed axis.
            /// </summary>
            public float m_fLHSAxisLength;

            /// <summary>
            /// Each call writes one row only, so concurrent calls for different rows touch disjoint
            /// cells.
            /// </summary>
            internal void ScaleRow(int row)
            {
                for (int j = 0; j < m_iHeight; j++)
                {
                    // For example, with min 0, interval 2 and a half length of 100, value 25 gives
                    // 50 - 100 = -50.
                    m_aafValue[row, j] = (float)((m_aaPoints[row, j].Value - m_dMinimum) * m_dInterval) - m_fLHSAxisLength;
                }
            }

            /// <summary>
            /// Each call writes one column only; used when the grid has more rows than columns.
            /// </summary>
            internal void ScaleColumn(int column)
            {
                for (int i = 0; i < m_iWidth; i++)
                {
                    m_aafValue[i, column] = (float)((m_aaPoints[i, column].Value - m_dMinimum) * m_dInterval) - m_fLHSAxisLength;
                }
            }
        }

        /// <summary>
        /// Part of the axis under the mouse pointer.
        /// </summary>
        internal enum AxisHitArea : int
        {
            None = 0,
            Axis = 1,
            /// <summary>
            /// GreaterNib starts a drag that scales the axis minimum; LesserNib scales the maximum.
            /// </summary>
            GreaterNib = 2,
            LesserNib = 3,
        }

        /// <summary>
        /// Axis mouse drag operation.
        /// </summary>
        internal enum AxisDragMode : int
        {
            /// <summary>
            /// None means no drag; it is restored whenever both buttons are up or a ButtonUp
            /// arrives.
            /// </summary>
            None = 0,
            Scroll = 1,
            ScaleMinimum = 2,
            ScaleMaximum = 3,
        }

        #endregion
    }
}
