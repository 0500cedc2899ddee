/*
 * Holds the shared state and behaviour of a round chart axis: colours, the title and units texts,
 * the scale nib, the angular grid options, the labels font and the draw data cached from them.
 * Property setters store a value, raise one or more of the m_bUpdate* dirty flags and call
 * OnPropertyChanged. Rebuilding routines such as RebuildAngularGrid and UpdateAmplitudeAxisCircle
 * read those flags, build draw data through m_Chart.m_rd and clear the flags again. Geometry is
 * measured from m_centerPoint in screen pixels with Y growing downward, and the RotatePoint
 * helpers convert to and from that frame. The hit tests depend on radii and rectangles stored by
 * earlier rebuilds, so they give meaningful results only after a grid rebuild has run.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Extensions;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Views.ViewRound;
using ElvaRo.WPF.Charting.Views.ViewXY;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Input;
using System.Windows.Interop;
using Color = System.Windows.Media.Color;
using PointFloatRD = ElvaRo.RenderingDefinitions.PointFloat;

namespace ElvaRo.WPF.Charting.Axes
{
    [Serializable]
    [Description("Base class for round axes.")]
    public abstract partial class AxisRoundBase : HighlightingItemBase
    {
        #region Constants

        private const string csLabelsTestString = "paTu";

        // Minimum range.
        protected const double cdMinRange = 1e-300;

        #endregion


        #region Fields

        /// <summary>
        /// Not serialized. OnDeserializedMethod restores it from m_axisColorUI through SetColor, so
        /// writes should go through SetColor to keep the two colour fields in step.
        /// </summary>
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.ColorRD m_axisColor = (ElvaRo.RenderingDefinitions.ColorRD)DefaultColors.PolarAxis; // Color of the axis lines. 

        internal bool m_bAutoFormatLabels = true; // If true, the labels are formatted automatically.
        internal int m_iAxisThickness = 4; // Thickness of this axis.
        /// <summary>
        /// WPF copy of the axis colour, returned by AxisColor. Unlike m_axisColor, this copy is
        /// serialized.
        /// </summary>
        internal Color m_axisColorUI;
        internal double m_dLabelTickGap = 5; // Gap between labels and ticks in pixels.
        internal bool m_bAngularLabelsVisible = true; // Define if angular labels are visible
        internal bool m_bAllowMouseScaling = true; // If true, user can scale this axis with the axis limit scaling nibs.
        internal double m_dMajorDivMagnitude = 1; // The magnitude of a major division.

        /// <summary>
        /// Owned by the axis: CreateTitle, SetTitle and Dispose dispose the previous object when
        /// they replace it.
        /// </summary>
        internal RoundAxisTitle m_title; // The title for this axis.
        internal RoundAxisTitle m_units; // The "units" below this axis.
        #endregion

        #region Constructors

        internal const double d_dLabelTicksGapDefault2D = 5;

        /// <summary>
        /// The owning view is stored before Construct runs, so anything reached from Construct,
        /// including the derived CreateLabelsFont, can already read m_ViewBase.
        /// </summary>
        protected AxisRoundBase(ElvaRo.WPF.Charting.Views.ViewRound.ViewRoundBase owner)
            : base(owner)
        {
            m_ViewBase = owner;
            Construct();

        }

        /// <summary>
        /// This form leaves m_ViewBase unset; SetNewParent attaches a view later.
        /// </summary>
        protected AxisRoundBase()
        {
            Construct();
        }

        /// <summary>
        /// Builds the default sub-objects in a fixed order and then applies the default axis
        /// colour. The four Create steps shown here each dispose the object they replace, so
        /// running Construct again does not keep the previous title, units, nib or grid options.
        /// CreateLabelsFont is abstract, so derived code runs while the base constructor is still
        /// executing.
        /// </summary>
        protected virtual void Construct()
        {
            CreateLabelsFont();
            CreateTitle();
            CreateUnits();
            CreateScaleNib();
            CreateGridOptionsAngular();
            // The default ColorRD is converted to the platform colour, and SetColor then fills
            // both m_axisColorUI and m_axisColor from that value.
            SetColor(global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(this.m_axisColor));
        }

        /// <summary>
        /// Writes both colour fields together. The WPF colour is stored as given and the rendering
        /// colour is derived from it, so the two cannot drift apart while every write goes through
        /// here.
        /// </summary>
        private void SetColor(Color color)
        {
            m_axisColorUI = color;
            this.m_axisColor = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_axisColorUI);
        }

        #endregion

        #region DeSerialization

        /// <summary>
        /// Runs after deserialization to rebuild every non-serialized field. All four update flags
        /// are raised so the next draw recomputes everything, the mouse state returns to idle, the
        /// cached rectangles and the centre point are reset, and the labels list is dropped until
        /// the next grid rebuild.
        /// </summary>
        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            this.m_bUpdateCalculated = true;
            this.m_bUpdateRectangles = true;
            this.m_bUpdateMeshedGrid = true;
            this.m_bUpdateGraphicsData = true;

            m_iLabelsHeight = 10;
            m_mouseDragState = MouseDragState.None;
            m_activeMouseOverState = MouseOverState.None;
            m_scaleNibRect1 = new RectangleRD();
            m_scaleNibRect2 = new RectangleRD();

            m_labelsTestRect = new RectangleRD();


            m_centerPoint = new PointFloatRD();


            m_gridVisibilityOrder = s_defaultGridVisibilityOrder;
            m_dLabelsDiameter = 0d;
            m_angularLabels = null; // angular labels list

            m_axisLabelTitleRect = new RectangleRD();
            m_labelTitleRect = new RectangleRD();
            m_entireAreaRect = new RectangleRD();
            m_centerPoint = new PointFloatRD();

            // The ColorRD fields are recreated from their serialized WPF counterparts: SetColor
            // handles the axis colour, and the title and units colours are converted directly.
            SetColor(m_axisColorUI);
            m_units.m_color = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_units.m_colorUI);
            m_title.m_color = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_title.m_colorUI);

            m_gridVisibilityOrder = s_defaultGridVisibilityOrder;

            // The shared font is not serialized, so it is rebuilt from the serialized WpfFont
            // reference.
            m_labelsFont = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(m_labelsFontRef);

        }

        #endregion DeSerialization 

        #region Dispose

        /// <summary>
        /// Owned children and the labels font are disposed only when disposing is true. The
        /// references, cursors and view link are cleared in either case, so the axis holds none of
        /// them after disposal. base.Dispose runs last, after this class has released its own
        /// state.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                FreeDrawData();

                if (m_labelsFontRef != null)
                {
                    m_labelsFontRef.Dispose();
                    
                }

                if (m_title != null)
                {
                    m_title.Dispose();
                    
                }

                if (m_units != null)
                {
                    m_units.Dispose();
                }
                if (m_gridOptionsAngular != null)
                {
                    m_gridOptionsAngular.Dispose();
                }

                if (m_angularLabels != null)
                {
                    m_angularLabels.DisposeAllAndClear();
                }

                if (m_scaleNib != null)
                {
                    m_scaleNib.Dispose();
                }
            }

            m_cursorAxisDrag = null;
            m_cursorCircDrag = null;
            m_cursorNibScaleDrag = null;
            m_scaleNib = null;
            m_angularLabels = null;
            m_gridOptionsAngular = null;
            m_units = null;
            m_title = null;
            m_labelsFontRef = null;
            m_labelsFont = null;
            m_angularTicksGraphics = null;
            m_ViewBase = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Releases the four cached draw-data objects and raises the grid, graphics and rectangle
        /// flags, so the next draw rebuilds them rather than reusing released objects. Derived axes
        /// can override it to free more.
        /// </summary>
        internal virtual void FreeDrawData()
        {
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_scaleNibGraphics);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_angularGridGraphics);
            // NullSafeDispose takes no ref, so the ticks field is set to null separately at the
            // end of this method.
            ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_angularTicksGraphics);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_amplitudeAxisGraphics);

            this.m_bUpdateMeshedGrid = true;
            this.m_bUpdateGraphicsData = true;
            this.m_bUpdateRectangles = true;
            m_angularTicksGraphics = null;
        }

        #endregion Dispose


        #region Other methods

        /// <summary>
        /// Reparents the axis and returns whether anything needs redrawing. The chart reference is
        /// captured before the base call so that a move to a different chart can be detected. In
        /// that case the grid, rectangles and graphics are marked dirty, so all cached geometry is
        /// rebuilt for the new chart.
        /// </summary>
        internal override bool SetNewParent(IChartNodeInt owner)
        {
            var e = m_Chart;

            bool needUpdate = base.SetNewParent(owner);
            var ch = m_Chart != e;

            // Any non-null owner that is not a ViewRoundBase is rejected with an
            // ArgumentException.
            if (owner != null)
            {
                var view = owner as ViewRoundBase;
                if (view == null)
                    throw new ArgumentException(tawgm.rbqwg(54210));

                m_ViewBase = view;

            }

            // A view-type owner was just stored above, so this branch is taken when the owner is
            // null while a view was still attached. It clears the view link and reports that an
            // update is needed.
            if (m_ViewBase != owner)
            {
                needUpdate = true;
                m_ViewBase = owner as ViewRoundBase;
                if (m_ViewBase != null)
                    this.CenterPoint = m_ViewBase.DrawingCenter;
            }


            if (ch)
            {
                this.m_bUpdateMeshedGrid = true;
                this.m_bUpdateRectangles = true;
                this.m_bUpdateGraphicsData = true;
            }

            return needUpdate;

        }

        /// <summary>
        /// Replaces the title with a default one. The text comes from tawgm.rbqwg(54149) and the
        /// angle is 0. The colour is DefaultColors.AxisTitle passed through CalculateGradient with
        /// ARGB(200,0,0,0) and 50.0. The shadow is off but keeps a 1,1 offset. The title sits half
        /// way along the radius and is bottom-aligned.
        /// </summary>
        private void CreateTitle()
        {
            if (m_title != null)
            {
                m_title.Dispose();
                
            }

            m_title = new RoundAxisTitle(this, FontUsage.Default);
            m_title.m_strTitleText = tawgm.rbqwg(54149);
            m_title.m_dAngle = 0;
            // The first call fills both colour fields, so m_title.m_color holds the default before
            // CalculateGradient reads it. The second call overwrites both fields with the result.
            ChartTools.SetColorAndUpdateColorRD(ref m_title.m_colorUI, DefaultColors.AxisTitle, ref m_title.m_color);
            var sd = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_title.m_color.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.FromArgb(200, 0, 0, 0), 50.0));
            ChartTools.SetColorAndUpdateColorRD(ref m_title.m_colorUI, sd, ref m_title.m_color);
            m_title.m_shadow.m_style = TextShadowStyle.Off;
            m_title.m_shadow.m_offset.m_iX = 1;
            m_title.m_shadow.m_offset.m_iY = 1;
            m_title.m_iRadialOffsetPercentage = 50;
            m_title.m_enumVertAlign = AlignmentVertical.Bottom;
        }

        /// <summary>
        /// Replaces the units caption with a default at angle 90. It sits outside the axis circle,
        /// at 100 percent of the radius plus 25 pixels, and is vertically centred. Unlike the
        /// title, its colour starts from the rendering colour, and the WPF copy is derived from it.
        /// </summary>
        private void CreateUnits()
        {
            if (m_units != null)
            {
                m_units.Dispose();
                
            }

            m_units = new RoundAxisTitle(this, FontUsage.Default);
            m_units.m_strTitleText = tawgm.rbqwg(54089);
            m_units.m_dAngle = 90;
            ChartTools.SetColorAndUpdateColorWPF(ref m_units.m_color, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.PolarAxisUnits), ref m_units.m_colorUI);
            m_units.m_shadow.m_style = TextShadowStyle.Off;
            m_units.m_iRadialOffsetPercentage = 100;
            m_units.m_iRadialOffsetPixels = 25;
            m_units.m_enumVertAlign = AlignmentVertical.Center;
        }

        /// <summary>
        /// The size object that AxisDragNib creates is disposed and replaced by an 8 by 4 size
        /// owned by the nib.
        /// </summary>
        private void CreateScaleNib()
        {
            if (m_scaleNib != null)
                m_scaleNib.Dispose();

            m_scaleNib = new AxisDragNib(this);
            if (m_scaleNib.m_size != null)
                m_scaleNib.m_size.Dispose();

            m_scaleNib.m_size = new SizeDoubleXY(m_scaleNib, 8, 4);
        }

        /// <summary>
        /// Virtual, so derived axes can choose other grid defaults. The base version uses the
        /// major-division tick colour at a third of its alpha, using integer division, so 255
        /// becomes 85. The pattern is solid.
        /// </summary>
        protected virtual void CreateGridOptionsAngular()
        {
            if (m_gridOptionsAngular != null)
                m_gridOptionsAngular.Dispose();

            m_gridOptionsAngular = new GridOptionsAngular(this);

            Color tempColor = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ElvaRo.RenderingDefinitions.ColorRD.FromArgb(DefaultColors.AxisMajorDivTick.A / 3, DefaultColors.AxisMajorDivTick.R, DefaultColors.AxisMajorDivTick.G, DefaultColors.AxisMajorDivTick.B));
            ChartTools.SetColorAndUpdateColorRD(ref m_gridOptionsAngular.m_colorUI, tempColor, ref m_gridOptionsAngular.m_color);
            m_gridOptionsAngular.m_enumPattern = LinePattern.Solid;
        }

        /// <summary>
        /// Takes ownership of the given grid options. The old instance is disposed unless it is the
        /// same object, and null restores the defaults through CreateGridOptionsAngular. An adopted
        /// object is reparented to this axis.
        /// </summary>
        private void SetGridOptionsAngular(GridOptionsAngular gridOptions)
        {
            if (m_gridOptionsAngular != null &&
                m_gridOptionsAngular != gridOptions)
                m_gridOptionsAngular.Dispose();

            if (gridOptions == null)
            {
                CreateGridOptionsAngular();
                return;
            }

            m_gridOptionsAngular = gridOptions;

            if (m_gridOptionsAngular != null)
                m_gridOptionsAngular.SetNewParent(this);
        }

        /// <summary>
        /// Same ownership rule as SetGridOptionsAngular, except that null is stored as is and
        /// leaves the axis without a title.
        /// </summary>
        private void SetTitle(RoundAxisTitle title)
        {
            if (m_title != null &&
                m_title != title)
                m_title.Dispose();

            m_title = title;

            if (m_title != null)
                m_title.SetNewParent(this);
        }

        /// <summary>
        /// Units follow the title's rule: the previous object is disposed when replaced, and null
        /// is kept.
        /// </summary>
        private void SetUnits(RoundAxisTitle units)
        {
            if (m_units != null && m_units != units)
                m_units.Dispose();

            m_units = units;

            if (m_units != null)
                m_units.SetNewParent(this);
        }

        /// <summary>
        /// Returns false for an unchanged margin, so MarginOuter raises no change event. Otherwise
        /// it dirties rectangles and graphics and tells the view that its sizing must be
        /// recomputed, because the margin is subtracted from the diameter in CalculateAxisDiameter.
        /// </summary>
        private bool SetMarginOuter(int margin)
        {
            if (m_iMarginOuter == margin)
                return false;

            m_iMarginOuter = margin;

            this.m_bUpdateRectangles = true;
            this.m_bUpdateGraphicsData = true;

            if (m_ViewBase != null)
                m_ViewBase.MarkSizingDirty();

            return true;
        }

        /// <summary>
        /// A null nib is not kept; a default one is created instead, so m_scaleNib is non-null
        /// after this call.
        /// </summary>
        private void SetScaleNib(AxisDragNib scaleNib)
        {
            if (m_scaleNib != null && m_scaleNib != scaleNib)
                m_scaleNib.Dispose();

            m_scaleNib = scaleNib;

            if (m_scaleNib != null)
                m_scaleNib.SetNewParent(this);
            else
                CreateScaleNib();

        }

        /// <summary>
        /// Tick location decides which side of the axis border the labels and the drag ring sit on
        /// (see CalculateAxisDiameter and RebuildAngularGrid). A new value marks view sizing and
        /// graphics dirty and returns true; an equal value returns false.
        /// </summary>
        private bool SetTickMarkLocation(RoundGridTickmarkLocation location)
        {
            if (m_tickMarkLocation != location)
            {
                m_tickMarkLocation = location;

                if (m_ViewBase != null)
                    m_ViewBase.MarkSizingDirty();

                this.m_bUpdateGraphicsData = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// The caller clamps the value first. Here a change only marks view sizing and graphics
        /// dirty and reports true.
        /// </summary>
        private bool SetAxisThickness(int thickness)
        {
            if (m_iAxisThickness == thickness)
                return false;

            m_iAxisThickness = thickness;

            if (m_ViewBase != null)
                m_ViewBase.MarkSizingDirty();

            this.m_bUpdateGraphicsData = true;
            return true;
        }
        #endregion

        /// <summary>
        /// Maps the drag state to a cursor. AxisDrag and any other unlisted state leave the current
        /// cursor alone. While scaling is disallowed, a nib drag leaves the cursor unchanged as
        /// well.
        /// </summary>
        public override void SetProperCursor()
        {

            switch (this.m_mouseDragState)
            {
                case MouseDragState.None:
                    SetChartCursor(MouseCursors.Default);
                    break;

                case MouseDragState.CircleDrag:
                    SetChartCursor(m_cursorCircDrag);
                    break;

                case MouseDragState.ScaleNibFirst:
                    if (m_bAllowMouseScaling)
                        SetChartCursor(m_cursorNibScaleDrag);
                    break;

                case MouseDragState.ScaleNibSecond:
                    if (m_bAllowMouseScaling)
                        SetChartCursor(m_cursorNibScaleDrag);
                    break;

                default:
                    break;
            }

        }

        #region Properties

        #region Public

        [Description("The delegate to use for handlers that receive the SupplyCustomAngleString event.")]
        public delegate void SupplyCustomAngleStringEventHandler(object sender, SupplyCustomAngleStringEventArgs e);

        [Description("Event to format angle as a custom string.")]
        public event SupplyCustomAngleStringEventHandler SupplyCustomAngleString;

        [Description("Axis line color.")]
        public Color AxisColor
        {
            get
            {
                return m_axisColorUI;
            }
            // There is no equality check, so every assignment raises a change, even with the same
            // colour.
            set
            {
                SetColor(value);
                OnPropertyChanged(this, this, 0x400, "");
            }
        }

        [Description("Outer margin around this axis.")]
        public int MarginOuter
        {
            get
            {
                return m_iMarginOuter;
            }
            // A change is raised only when SetMarginOuter reports that the value is new.
            set
            {
                if (SetMarginOuter(value))
                {
                    OnPropertyChanged(this, this, 0x400, null);
                }
            }
        }

        /// <summary>
        /// Centre of the axis in pixels, used by the grid, hit-test and rotation code. Assigning an
        /// equal value leaves the dirty flags untouched.
        /// </summary>
        internal PointFloatRD CenterPoint
        {
            get
            {
                return m_centerPoint;
            }
            set
            {
                if (value != m_centerPoint)
                {
                    m_centerPoint = value;
                    m_bUpdateRectangles = true;
                    m_bUpdateGraphicsData = true;
                }
            }
        }

        [Description("Tick mark location.")]
        public RoundGridTickmarkLocation TickMarkLocation
        {
            get { return m_tickMarkLocation; }
            set
            {
                if (SetTickMarkLocation(value))
                {
                    OnPropertyChanged(this, this, 0u, null);
                }
            }
        }

        [Description("Displayed angular unit. Default is degrees.")]
        public AngularUnits AngularUnitDisplay
        {
            get { return m_angularUnitDisplay; }
            // Stores the unit and rewrites the units caption for degrees, gradians or radians; any
            // other value keeps the previous caption. Angular label texts pick up the new unit on
            // the next RebuildAngularGrid.
            set
            {
                m_angularUnitDisplay = value;

                if (m_angularUnitDisplay == AngularUnits.Degrees)
                {
                    m_units.m_strTitleText = tawgm.rbqwg(53497);
                }
                else if (m_angularUnitDisplay == AngularUnits.Gradians)
                {
                    m_units.m_strTitleText = tawgm.rbqwg(53475);
                }
                else if (m_angularUnitDisplay == AngularUnits.Radians)
                {
                    m_units.m_strTitleText = tawgm.rbqwg(53396);
                }

                OnPropertyChanged(this, this, 0x400, "");

            }
        }

        [Description("Angular grid options.")]
        public GridOptionsAngular GridAngular
        {
            get { return m_gridOptionsAngular; }
            // The grid is marked for remeshing here. OnPropertyChanged also discards the grid draw
            // data when it is the grid options object itself that reports a change.
            set
            {
                SetGridOptionsAngular(value);
                m_bUpdateMeshedGrid = true;
                OnPropertyChanged(this, this, 0, "");
            }
        }



        [Description("Anti-aliased axis.")]
        public bool AntiAliasing
        {
            get { return m_bAntialiasing; }
            set
            {
                m_bAntialiasing = value;
                OnPropertyChanged(this, this, 0, "");
            }
        }

        [Description("Defines if axis is visible or not.")]
        public bool Visible
        {
            get { return m_bVisible; }
            set
            {
                m_bVisible = value;
                OnPropertyChanged(this, this, 0x400, "");
            }
        }

        [Description("Defines if the grid should be drawn behind or top of series information and axes.")]
        public GridVisibilityOrder GridVisibilityOrder
        {
            get { return m_gridVisibilityOrder; }
            set
            {

                m_gridVisibilityOrder = value;
                OnPropertyChanged(this, this, 0, null);
            }
        }

        [Description("Automatically format labels.")]
        public bool AutoFormatLabels
        {
            get { return m_bAutoFormatLabels; }
            set
            {
                m_bAutoFormatLabels = value;
                OnPropertyChanged(this, this, 0x400, "");
            }
        }


        [Description("Axis title.")]
        public RoundAxisTitle Title
        {
            get { return m_title; }
            set
            {
                SetTitle(value);
                OnPropertyChanged(this, this, 0x400, "");
            }
        }

        [Description("Axis units.")]
        public RoundAxisTitle Units
        {
            get { return m_units; }
            set
            {
                SetUnits(value);
                OnPropertyChanged(this, this, 0x400, "");
            }
        }

        [Description("Thickness of the axis line.")]
        public int AxisThickness
        {
            get { return m_iAxisThickness; }
            // Values below 1 are raised to 1 before the change test, so 0 or a negative thickness
            // is stored as 1.
            set
            {
                if (value < 1)
                    value = 1;

                if (SetAxisThickness(value))
                    OnPropertyChanged(this, this, 0x000, "");

            }
        }

        [Description("Gap between labels and ticks in pixels.")]
        public double LabelTicksGap
        {
            get { return m_dLabelTickGap; }
            // Negative gaps are stored as 0. RebuildAngularGrid adds the gap to the label radius.
            set
            {
                m_dLabelTickGap = (value >= 0) ? value : 0;
                OnPropertyChanged(this, this, 0x400, "");
            }
        }

        [Description("Angular label visible.")]
        public bool AngularLabelsVisible
        {
            get
            {
                return m_bAngularLabelsVisible;
            }
            set
            {
                m_bAngularLabelsVisible = value;
                OnPropertyChanged(this, this, 0x400, "");
            }
        }

        [Description("Enable axis min and max values adjustment by user.")]
        public bool AllowScaling
        {
            get { return m_bAllowMouseScaling; }
            set
            {
                m_bAllowMouseScaling = value;
                OnPropertyChanged(this, this, 0x000, "");
            }
        }

        [Description("Scale nib appearance.")]
        public AxisDragNib ScaleNibs
        {
            get
            {
                return m_scaleNib;
            }
            set
            {
                SetScaleNib(value);
                OnPropertyChanged(this, this, 0x000, "");
            }
        }

        #region Angular

        [Description("Angular axis circle visible.")]
        public bool AngularAxisCircleVisible
        {
            get
            {
                return m_bAngularAxisCircleVisible;
            }
            set
            {
                m_bAngularAxisCircleVisible = value;
                OnPropertyChanged(this, this, 0x400, "");
            }

        }

        [Description("Angular axis major grid auto div spacing.")]
        public bool AngularAxisAutoDivSpacing
        {
            get
            {
                return m_bAngularAxisAutoDivSpacing;
            }
            set
            {
                m_bAngularAxisAutoDivSpacing = value;
                OnPropertyChanged(this, this, 0x400, null);
            }
        }

        [Description("Angular axis major grid division count.")]
        public int AngularAxisMajorDivCount
        {
            get
            {
                return m_iAngularAxisMajorDivCount;
            }
            // Values under 2 are stored as 2, which also keeps the 360 / count division in
            // RebuildAngularGrid finite. For example, 8 gives 45-degree spokes when auto spacing
            // is off and two label widths need less than that.
            set
            {
                if (value < 2)
                {
                    m_iAngularAxisMajorDivCount = 2;
                }
                else
                {
                    m_iAngularAxisMajorDivCount = value;
                }

                OnPropertyChanged(this, this, 0x400, null);

            }
        }

        [Browsable(false)]
        [Description("Amplitude axis rendered angle.")]
        public double AmplitudeAxisRenderedAngle
        {
            // Reports the stored radian angle in degrees; an internal π/2 reads as 90.
            get { return ElvaRo.WPF.Charting.Extensions.Extensions.RadToDeg(m_dAmplitudeAxisRenderedAngleRad); }
        }

        [Browsable(false)]
        [Description("Angular axis rendered angle.")]
        public double AngularAxisRenderedAngle
        {
            get { return ElvaRo.WPF.Charting.Extensions.Extensions.RadToDeg(m_dAngularAxisRenderedAngleRad); }
        }

        /// <summary>
        /// An equal value returns early, so the event fires only on a real change. A new angle
        /// invalidates the rectangles and the meshed grid before AmplitudeAxisAngleChanged is
        /// raised with the angle in degrees.
        /// </summary>
        internal double AmplitudeAxisRenderedAngleRad
        {
            get
            {
                return m_dAmplitudeAxisRenderedAngleRad;
            }
            set
            {
                if (value == m_dAmplitudeAxisRenderedAngleRad)
                    return;

                m_dAmplitudeAxisRenderedAngleRad = value;
                this.m_bUpdateRectangles = true;
                this.m_bUpdateMeshedGrid = true;
                OnAmplitudeAxisAngleChanged();
            }
        }

        public delegate void AngleChangedEventHandler(object sender, AngleChangedEventArgs e);

        public event AngleChangedEventHandler AmplitudeAxisAngleChanged;

        public event AngleChangedEventHandler AngularAxisAngleChanged;


        /// <summary>
        /// Works like the amplitude angle but marks graphics dirty instead of rectangles.
        /// RebuildAngularGrid starts its spokes and label values at this angle.
        /// </summary>
        internal double AngularAxisRenderedAngleRad
        {
            get
            {
                return m_dAngularAxisRenderedAngleRad;
            }
            set
            {
                if (value == m_dAngularAxisRenderedAngleRad)
                    return;

                m_dAngularAxisRenderedAngleRad = value;
                this.m_bUpdateGraphicsData = true;
                this.m_bUpdateMeshedGrid = true;
                OnAngularAxisAngleChanged();
            }
        }

        #endregion Angular
                #endregion

        [Description("Labels font.")]
        public WpfFont LabelsFont
        {
            get
            {
                return m_labelsFontRef;
            }
            // The previous font is disposed when a different one is assigned, so the axis owns the
            // font it is given. If no shared font results from the value, CreateLabelsFont
            // supplies one. The label height is measured again only when the axis has a parent and
            // m_Chart.rbjbe is set; otherwise the old height stays.
            set
            {
                if (m_labelsFontRef != null &&
                    m_labelsFontRef != value)
                    m_labelsFontRef.Dispose();

                m_labelsFontRef = value;

                m_labelsFont = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToSharedFont(m_labelsFontRef);

                if (m_labelsFont == null)
                    CreateLabelsFont();


                if (this.m_Parent != null &&
                    this.m_Chart.rbjbe != null)
                    m_iLabelsHeight = (int)this.m_Chart.rbjbe(tawgm.rbqwg(53376), m_labelsFont).Height;

                OnPropertyChanged(this, this, 0x400, "");
            }
        }

        #endregion Public

        #region Properties

        #region Private

        [NonSerialized]
        private GridVisibilityOrder m_gridVisibilityOrder = s_defaultGridVisibilityOrder;

        [NonSerialized]
        private static readonly GridVisibilityOrder s_defaultGridVisibilityOrder;

        #endregion Private
                #endregion

        #region Methods

        #region Public

        /// <summary>
        /// Called from Construct during construction. It must leave m_labelsFont usable, because
        /// the label measuring and RebuildAngularGrid read it.
        /// </summary>
        protected abstract void CreateLabelsFont();

        #endregion Public

        #region Private

        internal abstract PointFloatRD GetTitlePosition(BorderedFilledTitle title);

        public abstract PointFloat ValueToCoord(IPointRound value, bool useDIP = true);

        #endregion Private

        #endregion


        #region Statics

        #region Private

        /// <summary>
        /// Rotates point about center by angleRad, counter-clockwise as seen on screen. Screen Y
        /// grows downward, so the Y offset is negated into a Y-up frame, rotated with the standard
        /// matrix, and negated back. Example: center (0,0), point (10,0) and angle π/2 give offsets
        /// 10 and 0, which rotate to about 0 and 10, so the point moves to (0,-10), directly above
        /// the centre on screen.
        /// </summary>
        internal static void RotatePoint(PointFloat center, ref PointFloat point, double angleRad)
        {
            float deltaX = point.X - center.X;
            float deltaY = center.Y - point.Y;

            float rotatedX = (float)(deltaX * System.Math.Cos(angleRad) - deltaY * System.Math.Sin(angleRad));
            float rotatedY = (float)(deltaX * System.Math.Sin(angleRad) + deltaY * System.Math.Cos(angleRad));

            point.X = center.X + rotatedX;
            point.Y = center.Y - rotatedY;
        }

        /// <summary>
        /// Same rotation for the rendering point type, writing the result back through the ref
        /// parameter.
        /// </summary>
        internal static void RotatePoint(PointFloatRD center, ref PointFloatRD point, double angleRad)
        {
            float deltaX = point.X - center.X;
            float deltaY = center.Y - point.Y;

            float rotatedX = (float)(deltaX * System.Math.Cos(angleRad) - deltaY * System.Math.Sin(angleRad));
            float rotatedY = (float)(deltaX * System.Math.Sin(angleRad) + deltaY * System.Math.Cos(angleRad));

            point.X = center.X + rotatedX;
            point.Y = center.Y - rotatedY;
        }

        /// <summary>
        /// Returns the rotated point instead of writing through a ref parameter; the arithmetic
        /// matches the other two overloads.
        /// </summary>
        internal static PointFloatRD RotatePoint(PointFloatRD center, PointFloatRD point, double angleRad)
        {
            float deltaX = point.X - center.X;
            float deltaY = center.Y - point.Y;

            float rotatedX = (float)(deltaX * System.Math.Cos(angleRad) - deltaY * System.Math.Sin(angleRad));
            float rotatedY = (float)(deltaX * System.Math.Sin(angleRad) + deltaY * System.Math.Cos(angleRad));

            point.X = center.X + rotatedX;
            point.Y = center.Y - rotatedY;
            return point;
        }
        #endregion Private

        #endregion

        #region FieldsPrivate

        /// <summary>
        /// Which interaction is in progress. SetProperCursor picks the cursor from it, and
        /// deserialization resets it to None.
        /// </summary>
        internal enum MouseDragState
        {
            None = 0,
            AxisDrag = 1,
            CircleDrag = 2,
            ScaleNibFirst = 3,
            ScaleNibSecond = 4,
        }

        [NonSerialized]
        internal MouseDragState m_mouseDragState;
        /// <summary>
        /// Part of the axis under the pointer. m_activeMouseOverState is reset to None after
        /// deserialization, while m_mouseOverState is serialized.
        /// </summary>
        internal enum MouseOverState
        {
            None = 0,
            Axis = 1,
            Circle = 2,
            ScaleNib = 3,
            Labels = 4,
            BottomOrLeft = 5,
            TopOrRight = 6,
        }

        internal MouseOverState m_mouseOverState;

        [NonSerialized]
        internal MouseOverState m_activeMouseOverState;

        [NonSerialized]
        internal bool m_bAllowRangeChangedEvent = true;

        /// <summary>
        /// Label text height in whole pixels, truncated from a measured rectangle. It stays 10
        /// until UpdateLabelsHeight or the LabelsFont setter measures it.
        /// </summary>
        [NonSerialized]
        internal int m_iLabelsHeight = 10;
        
        /// <summary>
        /// Cached measurement of a test label. A height of 0 means it has not been measured yet,
        /// and CalculateAxisDiameter then measures it.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_labelsTestRect;
        
        #endregion FieldsPrivate

        #region FieldsPublic

        /// <summary>
        /// Owning view. It is set by the constructor or SetNewParent and cleared on dispose, and
        /// LimitValues and RebuildAngularGrid read it.
        /// </summary>
        internal ElvaRo.WPF.Charting.Views.ViewRound.ViewRoundBase m_ViewBase;
        /// <summary>
        /// Hit rectangles of the two scale nibs. IsOverScaleNib treats their X and Y as the nib
        /// centre.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_scaleNibRect1;
        [NonSerialized]
        internal RectangleRD m_scaleNibRect2;

        /// <summary>
        /// The amplitude axis line rectangle, stored by the chart when the axis is drawn.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_rectAxisLine;

        /// <summary>
        /// When set, RebuildAngularGrid uses a negative angle step, so the spokes run clockwise on
        /// screen.
        /// </summary>
        internal bool m_bReversed;

        /// <summary>Set when the chart creates the axis itself (as on AxisXYBase).</summary>
        internal bool m_bCreatedInternally;

        /// <summary>
        /// Scale nib, kept non-null by SetScaleNib and disposed with the axis.
        /// </summary>
        internal AxisDragNib m_scaleNib;

        internal bool m_bAngularAxisCircleVisible = true;
        internal bool m_bAngularAxisAutoDivSpacing = true;
        /// <summary>
        /// Used only when AngularAxisAutoDivSpacing is false; the property keeps it at 2 or more.
        /// </summary>
        internal int m_iAngularAxisMajorDivCount = 8;

        internal bool m_bDiamAxisLineVisible = true;

        /// <summary>
        /// Applies a new value of the diameter axis line visibility (change callback of AxisSmithBase's RealAxisLineVisible
        /// dependency property).
        /// </summary>
        internal static void DiamAxisLineVisibleChanged(System.Windows.DependencyObject dependencyObject, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Dependency-property change callback. The cast requires the dependency object to be
            // an AxisRoundBase. An unchanged value returns early; otherwise the field is updated
            // and SetProperty is called with 1024, the same value as the 0x400 flag many setters
            // here pass.
            AxisRoundBase axisObj = (AxisRoundBase)dependencyObject;
            bool diamAxisLineVisible = (bool)e.NewValue;
            if (axisObj.m_bDiamAxisLineVisible == diamAxisLineVisible)
                return;
            axisObj.m_bDiamAxisLineVisible = diamAxisLineVisible;
            axisObj.SetProperty(1024u, null);
        }

        /// <summary>
        /// Dirty flags: setters and FreeDrawData raise them, and the routines that rebuild the
        /// matching data clear them (RebuildAngularGrid clears the meshed-grid flag,
        /// UpdateAmplitudeAxisCircle clears the graphics flag). None are serialized;
        /// OnDeserializedMethod raises them all.
        /// </summary>
        [NonSerialized]
        internal bool m_bUpdateCalculated = true;

        [NonSerialized]
        internal bool m_bUpdateRectangles = true;
        [NonSerialized]
        internal bool m_bUpdateMeshedGrid = true;
        [NonSerialized]
        internal bool m_bUpdateGraphicsData = true;

        internal int m_iGridDivCount = 5;

        internal int m_iMarginOuter = 5; // Outer margin around the axis.
        internal bool m_bAntialiasing = true;
        #endregion FieldsPublic

        #region FieldsProtected

        /// <summary>
        /// Cursors used by SetProperCursor. Derived axes can replace them, and Dispose drops the
        /// references.
        /// </summary>
        [NonSerialized]
        protected Cursor m_cursorNibScaleDrag = MouseCursors.SizeWE;
        [NonSerialized]
        protected Cursor m_cursorAxisDrag = MouseCursors.NoMoveHoriz;
        [NonSerialized]
        protected Cursor m_cursorCircDrag = MouseCursors.SizeAll;

        #endregion FieldsProtected

        #region Internal

        #region Methods
        /// <summary>
        /// Copies the two values, or with limitToView caps each at m_ViewBase.mtyiw, a path that
        /// needs an attached view. Only the upper side is capped: limit 10 with values 3 and 12
        /// gives first 3 and second 10.
        /// </summary>
        internal void LimitValues(out double first, out double second, double firstValue, double secondValue, bool limitToView)
        {
            if (limitToView)
            {
                var limit = m_ViewBase.mtyiw;

                second = Math.Min(secondValue, limit);
                first = Math.Min(firstValue, limit);
            }
            else
            {
                second = secondValue;
                first = firstValue;
            }
        }

        /// <summary>
        /// Rebuilds the full-circle draw data of the angular axis. Without a view, scaling counts
        /// as changed, so a visible circle is rebuilt on every call. forceUpdate rebuilds even when
        /// the circle is hidden.
        /// </summary>
        internal void UpdateAmplitudeAxisCircle(bool forceUpdate = false)
        {

            bool scalingOptionsChanged = true;

            if (m_ViewBase != null)
                scalingOptionsChanged = m_ViewBase.m_bZoomScaleDirty;

            if ((m_bAngularAxisCircleVisible &&
                (this.m_bUpdateGraphicsData || m_amplitudeAxisGraphics == null || scalingOptionsChanged)) || forceUpdate)
            {
                // The circle spans 0 to 2π, with a radius of half the labels diameter plus the
                // axis thickness; a diameter of 300 and a thickness of 4 give a radius of 154.
                double amDiamAxisBorderRadius = this.m_dLabelsDiameter / 2;

                PointFloatRD[] tempPoints = null;
                var rectang = new RectangleRD();
                var mot = (double)m_iAxisThickness;

                this.m_Chart.m_rd.MakeCircleSectorDrawData(this.m_centerPoint, 0, 2 * Math.PI, 0, 0, amDiamAxisBorderRadius + mot, this.m_axisColor, this.m_axisColor, m_iAxisThickness, ref tempPoints, ref rectang, ref this.m_amplitudeAxisGraphics);

                // Only the graphics flag is cleared here; the meshed-grid flag is left for
                // RebuildAngularGrid.
                this.m_bUpdateGraphicsData = false;

            }
        }

        /// <summary>
        /// Hit test in pixels. DIP coordinates are converted first, then the point counts as over
        /// the axis when it lies in the angular drag ring or on the rotated axis label title.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if (useDIP)
                UserInteractiveObject.ConvertIntPairToPx(ref x, ref y);

            return IsOverDragArea(x, y) || IsOverAxisLabelTitle(x, y);
        }

        /// <summary>
        /// Works out the diameter left for the axis within a given diameter. Margin and thickness
        /// are removed on both sides. With ticks outside, one label row (test label height plus
        /// GetOuterLabelsExtraSpace) is also removed on both sides, and a hidden circle gives back
        /// one thickness. Example: 400 with margin 5 and thickness 4 gives 382; outside ticks with
        /// a 12-pixel label give 358; a hidden circle then gives 362.
        /// </summary>
        internal double CalculateAxisDiameter(double diameter)
        {
            diameter -= (m_iMarginOuter + m_iAxisThickness) * 2f;

            // Without a chart, labels cannot be measured, so only margin and thickness are
            // applied.
            if (m_Chart == null)
                return diameter;

            // The test label is measured once and cached. If the font, renderer or measuring
            // member is missing, an empty rectangle is stored instead.
            if (m_labelsTestRect.Height == 0f)
            {
                if (m_labelsFont != null && m_Chart.m_rd != null && m_Chart.rbjbe != null)
                    m_labelsTestRect = m_Chart.rbjbe(tawgm.rbqwg(54027), m_labelsFont);
                else
                    m_labelsTestRect = new RectangleRD();
            }

            if (m_tickMarkLocation == RoundGridTickmarkLocation.Outside)
                diameter -= (m_labelsTestRect.Height + GetOuterLabelsExtraSpace()) * 2f;

            if (!m_bAngularAxisCircleVisible)
                diameter += m_iAxisThickness;

            return diameter;
        }

        /// <summary>
        /// Extra label space per side for outside ticks. The base returns 0, and derived axes can
        /// add more.
        /// </summary>
        internal virtual int GetOuterLabelsExtraSpace()
        {
            return 0;
        }

        #endregion Methods

        #region Properties
        #endregion Properties

        #endregion Internal

        #region Private

        #region Fields
        [NonSerialized]
        internal PointFloatRD m_centerPoint;
        /// <summary>
        /// Largest grid diameter that the view lays out for the axis, in pixels; the views set it.
        /// </summary>
        internal double m_dGridDiameterMax;
        internal double m_dAmplitudeAxisRenderedAngleRad; //Angle to rotate amplitude axis.
        internal double m_dAngularAxisRenderedAngleRad; //Angle to rotate angular axis.

        internal GridOptionsAngular m_gridOptionsAngular = null;

        internal WpfFont m_labelsFontRef;

        [NonSerialized]
        internal global::ElvaRo.RenderingDefinitions.SharedFont m_labelsFont;

        [NonSerialized]
        internal RectangleRD m_axisLabelTitleRect;
        [NonSerialized] 
        internal RectangleRD m_labelTitleRect;
        [NonSerialized]
        internal RectangleRD m_entireAreaRect;

        #region Angular

        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_angularGridGraphics; // angular grid graphics object

        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_angularTicksGraphics; // angular ticks graphics object

        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_amplitudeAxisGraphics; // amplitude axis circle

        /// <summary>
        /// Draw data of the amplitude (diameter) axis line, built by the polar and Smith axes and drawn by the chart.
        /// </summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_ddAxis;

        [NonSerialized]
        internal double m_dLabelsDiameter;

        [NonSerialized]
        internal List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> m_angularLabels = null; // angular labels

        internal double m_dAngleScaleNib; //Angle to rotate axis scale nib.

        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData m_scaleNibGraphics;

        #endregion Angular

        internal RoundGridTickmarkLocation m_tickMarkLocation;
        internal AngularUnits m_angularUnitDisplay;

        #region ToolArea
        internal int m_iDrawRadiusInnerDragArea;
        internal int m_iDrawRadiusOuterDragArea;
        protected double m_dOrigVectorLen;
        #endregion ToolArea

        #endregion Fields
        #endregion Private

        #region Serialization
        #region BinaryRead
        /// <summary>
        /// Adds flag 0x002 when a tick style changed. When the grid options object reports a
        /// change, the grid draw data is dropped so the next rebuild recreates it. The base call
        /// always receives this axis as the source, whatever source was passed in.
        /// </summary>
        internal override void OnPropertyChanged(object source, object changedObject, uint flags, string info)
        {
            if (changedObject is AxisTickStyle)
                flags |= 0x002;

            if(changedObject == m_gridOptionsAngular)
            {
                this.m_bUpdateMeshedGrid = true;
                if (m_angularGridGraphics != null) 
                    m_angularGridGraphics.Dispose();
                
                m_angularGridGraphics = null;
            }

            base.OnPropertyChanged(this, changedObject, flags, info);
        }

        /// <summary>
        /// Measures with m_Chart.rbjbe and the current labels font, truncating to whole pixels; it
        /// needs a chart with that member set.
        /// </summary>
        internal void UpdateLabelsHeight()
        {
            this.m_iLabelsHeight = (int)this.m_Chart.rbjbe(tawgm.rbqwg(54074), m_labelsFont).Height;
        }

        /// <summary>
        /// Raises the angle event with the angle in degrees and this axis; with no subscribers,
        /// nothing happens.
        /// </summary>
        internal void OnAmplitudeAxisAngleChanged()
        {
            if (AmplitudeAxisAngleChanged != null)
                AmplitudeAxisAngleChanged(this, new AngleChangedEventArgs { Angle = this.AmplitudeAxisRenderedAngle, Axis = this });
        }

        internal void OnAngularAxisAngleChanged()
        {
            if (AngularAxisAngleChanged != null)
                AngularAxisAngleChanged(this, new AngleChangedEventArgs { Angle = this.AngularAxisRenderedAngle, Axis = this });
        }

        /// <summary>
        /// Tests the stored mouse position (m_iMouseX, m_iMouseY) against a nib drawn rotated by
        /// m_dAngleScaleNib. The nib centre and the mouse point are both rotated back by that angle
        /// about the axis centre, which makes the nib axis-aligned, so a plain half-width and
        /// half-height box test is enough.
        /// </summary>
        internal bool IsOverScaleNib(RectangleRD nibRect, UserInteractiveDeviceEventArgs args)
        {
            double nibAngle = this.m_dAngleScaleNib;

            PointFloatRD nibCoord = new PointFloatRD(nibRect.X, nibRect.Y);
            AxisRoundBase.RotatePoint(this.m_centerPoint, ref nibCoord, -nibAngle);

            float mouseX = m_iMouseX;
            float mouseY = m_iMouseY;
            PointFloatRD mouseCoord = new PointFloatRD(mouseX, mouseY);
            AxisRoundBase.RotatePoint(this.m_centerPoint, ref mouseCoord, -nibAngle);
            mouseX = mouseCoord.X;
            mouseY = mouseCoord.Y;

            float offsetX = nibRect.Width / 2f;
            float offsetY = nibRect.Height / 2f;

            return (((nibCoord.X - offsetX <= mouseX) && (mouseX <= (nibCoord.X + offsetX))) &&
                ((((nibCoord.Y - offsetY <= mouseY) && (mouseY <= (nibCoord.Y + offsetY))))));
        }


        /// <summary>
        /// Same unrotate-then-box test for the axis label title. It uses the amplitude axis angle
        /// and the given coordinates, with 2 extra pixels of tolerance above and below.
        /// </summary>
        internal bool IsOverAxisLabelTitle(int x, int y)
        {
            PointFloatRD nibCoord = new PointFloatRD(this.m_axisLabelTitleRect.X, this.m_axisLabelTitleRect.Y);
            AxisRoundBase.RotatePoint(this.m_centerPoint, ref nibCoord, -this.m_dAmplitudeAxisRenderedAngleRad);
            var mouseX = (float)x;
            var mouseY = (float)y;
            PointFloatRD mouseCoord = new PointFloatRD(mouseX, mouseY);
            AxisRoundBase.RotatePoint(this.m_centerPoint, ref mouseCoord, -this.m_dAmplitudeAxisRenderedAngleRad);
            mouseX = mouseCoord.X;
            mouseY = mouseCoord.Y;

            float offsetX = this.m_axisLabelTitleRect.Width / 2f;
            float offsetY = this.m_axisLabelTitleRect.Height / 2f;

            return (
                    (nibCoord.X - offsetX <= mouseX) &&
                    (mouseX <= nibCoord.X + offsetX) &&

                    (nibCoord.Y - offsetY - 2 <= mouseY) &&
                    (mouseY <= nibCoord.Y + offsetY + 2)
                );
        }

        /// <summary>
        /// True when the point lies in the ring between the inner and outer drag radii stored by
        /// RebuildAngularGrid, both bounds inclusive. Centre (200,200) and point (350,200) are 150
        /// apart, which falls outside a ring of 154 to 175. Before any rebuild both radii are 0, so
        /// only the centre itself hits.
        /// </summary>
        internal bool IsOverDragArea(int x, int y)
        {
            double dx = x - m_centerPoint.X;
            double dy = m_centerPoint.Y - y;
            double lDistanceFromCenter = Math.Sqrt(dx * dx + dy * dy);

            return (
                    (m_iDrawRadiusInnerDragArea <= lDistanceFromCenter) &&
                    (lDistanceFromCenter <= m_iDrawRadiusOuterDragArea)
                );
        }
        #endregion BinaryRead

        #endregion Serialization

        #region Events helpers
        /// <summary>
        /// Lets a subscriber rewrite the label data in args; without subscribers, args keep the
        /// default text and angle.
        /// </summary>
        protected void AngleToString(SupplyCustomAngleStringEventArgs args)
        {
            if (SupplyCustomAngleString != null)
                SupplyCustomAngleString(this, args);

        }
        #endregion Events helpers

        #region Angular grid
        /// <summary>
        /// Rebuilds the angular tick and grid draw data and the angular label list from scratch. It
        /// sizes the label ring, derives how many test labels fit around it, and picks a spoke
        /// step. It then walks the spokes from the rendered angle, collecting tick segments, grid
        /// segments and labels, and turns the point arrays into line draw data. Along the way it
        /// stores the drag ring radii used by IsOverDragArea, and it finally clears
        /// m_bUpdateMeshedGrid.
        /// </summary>
        protected void RebuildAngularGrid()
        {
            // Nothing is rebuilt without a valid view, and the flags stay set, so a later call
            // tries again.
            if (CheckIfInvalidRefAndComplain(m_ViewBase))
                return;


            var testStruct = GetAngularGridSettings();


            // Old draw data is released first, so both fields stay null unless they are rebuilt
            // below.
            ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_angularGridGraphics);
            m_angularGridGraphics = null;

            ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_angularTicksGraphics);
            m_angularTicksGraphics = null;

            // Diameter of the amplitude axis with reference to the axis limits and scaling options 
            double amAxisBorderDiameter = this.m_dLabelsDiameter;
            // Radius of the amplitude axis with reference to the axis limits and scaling options
            double amAxisBorderRadius = amAxisBorderDiameter / 2;
            int tickLengthPix = testStruct.TickLength;
            // Per-side gap between the view's content diameter and the labels diameter. It shrinks
            // the view rectangle used to keep labels in view.
            float outerTicksRadiusOffset = (float)(((m_ViewBase != null ? m_ViewBase.m_dContentDiameter : 0) - this.m_dLabelsDiameter) / 2);

            double lWidthPixels = 1;
            var font = this.m_labelsFont;


            // The test label is measured again on each rebuild, so font changes affect the spoke
            // count.
            m_labelsTestRect = this.m_Chart.rbjbe(tawgm.rbqwg(53983), font);
            // With inside ticks, the drag ring runs inward from the axis border by thickness, tick
            // length and font height. With outside ticks, it runs outward from the border, which
            // is first moved out by the thickness when the circle is shown. The label count is the
            // circumference at the ring edge divided by the test label width.
            if (this.m_tickMarkLocation == RoundGridTickmarkLocation.Inside)
            {
                m_iDrawRadiusOuterDragArea = (int)amAxisBorderRadius;
                m_iDrawRadiusInnerDragArea = (int)(amAxisBorderRadius - m_iAxisThickness - tickLengthPix - m_labelsFont.Height);
                lWidthPixels = m_iDrawRadiusInnerDragArea * 2 * Math.PI / m_labelsTestRect.Width;

            }
            else if (this.m_tickMarkLocation == RoundGridTickmarkLocation.Outside)
            {
                // Example: radius 150, thickness 4, tick length 5, font height 12 and test width
                // 20 give a ring of 154 to 175, with about 55 labels around it (2π·175 / 20).
                if (this.m_bAngularAxisCircleVisible)
                    amAxisBorderRadius += m_iAxisThickness;
                m_iDrawRadiusInnerDragArea = (int)amAxisBorderRadius;
                m_iDrawRadiusOuterDragArea = (int)(amAxisBorderRadius + m_iAxisThickness + tickLengthPix + m_labelsFont.Height);
                lWidthPixels = m_iDrawRadiusOuterDragArea * 2 * Math.PI / m_labelsTestRect.Width;

            }

            // Angle per test label; about 55 labels give roughly 0.114 rad, or 6.5 degrees.
            double lAngleStepRad = 2 * Math.PI / lWidthPixels;
            int lLabelDensity = 4;
            double complmajdAngle;
            // Auto spacing takes four label widths in whole degrees (wrapped by % 360) and rounds
            // up to the next of 2, 5, 10, 30, 60, 90, 120 or 180. For example, 4 × 6.5 truncates
            // to 26, which gives 30 degrees.
            if (m_bAngularAxisAutoDivSpacing)
            {
                var degs = (int)MathRoutines.RadiansAsDegrees(lAngleStepRad * lLabelDensity) % 360;
                if (degs <= 2)
                {
                    complmajdAngle = 2;
                }
                else if (degs <= 5)
                {
                    complmajdAngle = 5;
                }
                else if (degs <= 10)
                {
                    complmajdAngle = 10;
                }
                else if (degs <= 30)
                {
                    complmajdAngle = 30;
                }
                else if (degs <= 60)
                {
                    complmajdAngle = 60;
                }
                else if (degs <= 90)
                {
                    complmajdAngle = 90;
                }
                else if (degs <= 120)
                {
                    complmajdAngle = 120;
                }
                else
                {
                    complmajdAngle = 180;
                }
            }
            else
            {
                // Manual spacing uses 360 divided by the division count, unless two label widths
                // need a larger angle. With 8 divisions, 45 degrees beats 13 (2 × 6.5), so 45 is
                // used.
                lLabelDensity = 2;
                var cMajorDivisions = (int)MathRoutines.RadiansAsDegrees(lAngleStepRad * lLabelDensity) % 360;
                var cMajorDiv = (360.0 / m_iAngularAxisMajorDivCount);
                if (cMajorDiv > cMajorDivisions)
                {
                    complmajdAngle = cMajorDiv;
                }
                else
                {
                    complmajdAngle = cMajorDivisions;
                }
            }

            // The step becomes a spoke count by rounding 360 / step, so 30 degrees gives 12 spokes
            // and 45 gives 8. The count never drops below 1.
            lAngleStepRad = MathRoutines.DegreesAsRadians(complmajdAngle);
            lWidthPixels = (int)Math.Round(2 * Math.PI / lAngleStepRad);

            if (lWidthPixels < 1)
                lWidthPixels = 1;
            // Each array holds two points per spoke. gridLinesPoints holds the tick segment and is
            // allocated only when ticks are visible; outerTicks holds the grid line.
            PointFloatRD[] gridLinesPoints = null;
            if (testStruct.TicksVisible)
                gridLinesPoints = new PointFloatRD[(int)lWidthPixels * 2];

            PointFloatRD[] outerTicks = new PointFloatRD[(int)lWidthPixels * 2];
            // Spokes start at the rendered angular axis angle, and label values are measured from
            // this start.
            double curAngleValueRad = this.m_dAngularAxisRenderedAngleRad;
            double startAngleRad = curAngleValueRad;
            if (m_bReversed)
                lAngleStepRad = -lAngleStepRad;
            double radiusOuter = amAxisBorderRadius;
            double radiusInner = amAxisBorderRadius;
            if (m_angularLabels != null)
                m_angularLabels.DisposeAllAndClear();

            m_angularLabels = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            double gfkm = 0;
            
            // Tick alignment shifts the ticks by half a tick length, toward or away from the
            // centre. The division is integer, so a 5-pixel tick shifts by 2.
            switch (testStruct.TickAlignment)
            {
                case Alignment.Near:
                    gfkm = -tickLengthPix / 2;
                    break;
                case Alignment.Far:
                    gfkm = tickLengthPix / 2;
                    break;
                case Alignment.Center:
                    gfkm = 0;
                    break;
            }
            double angularGridTickLenMult = 0;
            // Outside ticks grow outward from the border and labels sit further out (multiplier
            // 1). Inside ticks grow inward and labels sit further in (multiplier −1). With centre
            // alignment and the example values, the border is at 154 and the tick ends at 159.
            if (m_tickMarkLocation == RoundGridTickmarkLocation.Outside)
            {
                amAxisBorderRadius = amAxisBorderRadius + gfkm;
                radiusOuter = radiusOuter + tickLengthPix + gfkm;
                angularGridTickLenMult = 1;
            }

            else if (this.m_tickMarkLocation == RoundGridTickmarkLocation.Inside)
            {
                amAxisBorderRadius = amAxisBorderRadius - gfkm;
                radiusOuter = radiusOuter - tickLengthPix - gfkm;
                angularGridTickLenMult = -1;
            }

            // Label centre radius: past the tick end by half the font height plus the gap, in the
            // multiplier's direction, for example 159 + 6 + 5 = 170.
            radiusInner = radiusOuter + (m_labelsFont.Height / 2f + this.m_dLabelTickGap) * angularGridTickLenMult;
            //Axis and ticks line
            double axisLength = amAxisBorderDiameter * testStruct.AxisLengthFactor;
            // Each grid line starts at axisLength, the labels diameter times AxisLengthFactor,
            // measured from the centre. The loop runs only when ticks or the grid are visible;
            // otherwise the old data has just been released and the label list stays empty.
            if (testStruct.TicksVisible || (m_gridOptionsAngular != null && m_gridOptionsAngular.m_bVisible))
            {

                //Step 3 and 4: create angular grid and ticks
                RectangleRD vrect = m_ViewBase.graphArea;

                bool drawLabel = true;
                for (int i = 0; i < lWidthPixels; i++)
                {
                    PointFloatRD curPoint = default(PointFloatRD);
                    PointFloatRD outerTick = new PointFloatRD();

                    // Angles grow counter-clockwise in math terms, so the sine term is subtracted
                    // from the centre Y to get screen coordinates.
                    float cosCurAngle = (float)Math.Cos(curAngleValueRad);
                    float sinCurAngle = (float)Math.Sin(curAngleValueRad);

                    outerTick.X = (float)(m_centerPoint.X + amAxisBorderRadius * cosCurAngle);
                    outerTick.Y = (float)(m_centerPoint.Y - amAxisBorderRadius * sinCurAngle);

                    if (testStruct.TicksVisible)
                    {

                        // Tick pairs put the border point in the even slot and the tick end at
                        // radiusOuter in the odd slot. Grid pairs are the other way round, with
                        // the axisLength point even and the border point odd.
                        gridLinesPoints[i * 2] = outerTick;

                    }

                    outerTicks[i * 2 + 1] = outerTick;

                    outerTick = new PointFloatRD();
                    outerTick.X = (float)(m_centerPoint.X + axisLength * cosCurAngle);
                    outerTick.Y = (float)(m_centerPoint.Y - axisLength * sinCurAngle);
                    outerTicks[i * 2] = outerTick;

                    if (testStruct.TicksVisible)
                    {
                        outerTick = new PointFloatRD();
                        outerTick.X = (float)(m_centerPoint.X + radiusOuter * cosCurAngle);
                        outerTick.Y = (float)(m_centerPoint.Y - radiusOuter * sinCurAngle);
                        gridLinesPoints[i * 2 + 1] = outerTick;
                    }


                    if (m_bAngularLabelsVisible)
                    {
                        // The value is the absolute distance in radians from the start angle,
                        // whatever the variable's name says; the unit formatter converts it.
                        double curAngleValueDeg = Math.Abs(startAngleRad - curAngleValueRad);

                        string strNewLabel = "";
                        if (m_angularUnitDisplay == AngularUnits.Degrees)
                            strNewLabel = MathRoutines.RadiansAsDegreesString(curAngleValueDeg);
                        else if (m_angularUnitDisplay == AngularUnits.Gradians)
                            strNewLabel = MathRoutines.RadiansAsGradsString(curAngleValueDeg);
                        else if (m_angularUnitDisplay == AngularUnits.Radians)
                            strNewLabel = MathRoutines.RadiansAsString(curAngleValueDeg);

                        // Text rotation is 270 plus the spoke angle in degrees, wrapped to 0–360,
                        // then turned by a further 180 when it falls between 90 and 270, so the
                        // text is not drawn upside down. Spoke 0 gives 270, spoke 90 gives 0, and
                        // spoke 200 gives 110, which becomes 290.
                        double angle = ((270 + ElvaRo.WPF.Charting.Extensions.Extensions.RadToDeg(curAngleValueRad)) % 360);
                        if (angle > 90 && angle < 270)
                        {
                            angle = angle + 180;
                            angle = angle % 360;
                        }


                        bool customAngle = false;

                        // With automatic formatting off, the event may change the text and the
                        // rotation. A rotation counts as custom only when it is not NaN and
                        // differs from the computed one.
                        if (m_bAutoFormatLabels == false)
                        {
                            SupplyCustomAngleStringEventArgs newA = new SupplyCustomAngleStringEventArgs();
                            newA.Angle = curAngleValueDeg;
                            newA.AngleAsString = strNewLabel;
                            newA.LabelAngle = angle;
                            AngleToString(newA); //Invoke event for custom label
                            strNewLabel = newA.AngleAsString;
                            customAngle = ((!double.IsNaN(newA.LabelAngle)) && (angle != newA.LabelAngle));
                            if (customAngle)
                            {
                                angle = newA.LabelAngle;
                            }

                        }


                        // The final text is measured, so the placement and the stored label use
                        // its real size.
                        RectangleRD textsize = m_Chart.rbjbe(strNewLabel, font);
                        SizeFloat szMeasure = textsize.Size.ToChartType();
                        RectangleRD axLabelTitleRect = m_Chart.m_rd.CalcRotatedRectBoundsRect(szMeasure.ToRenderingType(), angle, new PointFloatRD(.5f, .5f), curPoint);
                        drawLabel = true;
                        double offset = radiusInner;
                        // For a custom rotation, the label centre is moved so the rotated box
                        // clears the tick end. Half the text diagonal is projected by the cosine
                        // of the angle between the spoke and the box, and the gap is added to it.
                        if (customAngle)
                        {

                            PointFloatRD Orurs = ElvaRo.Common.InternalExtensions.InternalExtensions.SizeToPF(textsize);
                            double innerRadxur = ElvaRo.Common.InternalExtensions.InternalExtensions.Length(Orurs) / 2;
                            double innerAnglextl = ((curAngleValueRad % Math.PI) - Math.Abs(ElvaRo.WPF.Charting.Extensions.Extensions.DegToRad(angle)) - Orurs.Angle);
                            double innerRadOfxl = ((innerRadxur) * Math.Abs(Math.Cos(innerAnglextl)));
                            offset = radiusOuter + (innerRadOfxl + m_dLabelTickGap) * angularGridTickLenMult;
                        }

                        // Label centre coordinates are truncated to whole pixels.
                        curPoint.X = (int)(m_centerPoint.X + offset * cosCurAngle);
                        curPoint.Y = (int)(m_centerPoint.Y - offset * sinCurAngle);
                        // KeepLabelsInView handles a label whose box leaves the view rectangle
                        // (shrunk by outerTicksRadiusOffset). Its centre is pulled back along the
                        // spoke to the nearest crossing with a rectangle shrunk further by the
                        // label size.
                        if (testStruct.KeepLabelsInView)
                        {
                            RectangleRD recView = ElvaRo.Common.InternalExtensions.InternalExtensions.ReducedBySize(vrect, outerTicksRadiusOffset);

                            // Check if the label rect is now in the view rect
                            if (!recView.Contains(axLabelTitleRect))
                            {
                                recView = new RectangleRD(recView.X + axLabelTitleRect.Width / 2f, recView.Y + axLabelTitleRect.Height / 2f,
                                                recView.Width - axLabelTitleRect.Width, recView.Height - axLabelTitleRect.Height);

                                if (!recView.Contains(curPoint))
                                {
                                    curPoint = ElvaRo.Common.InternalExtensions.InternalExtensions.Closest(ElvaRo.Common.InternalExtensions.InternalExtensions.LineIntersections(recView, m_centerPoint, curPoint), curPoint);
                                    // A pulled-back label is drawn only if it still lies outside
                                    // axisLength (squared distance against the squared length).
                                    drawLabel = ElvaRo.Common.InternalExtensions.InternalExtensions.DistanceCbSquareTo(curPoint, m_centerPoint) > Math.Pow(axisLength, 2);
                                }
                            }
                        }


                        var lineColor = m_gridOptionsAngular.m_colLabelColor;

                        // Each label keeps its text, position, rotation and measured size, centred
                        // in both directions, for later batch drawing.
                        if (drawLabel == true)
                        {
                            global::ElvaRo.RenderingDefinitions.BatchTextDrawItem tempLabel = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(this, null, strNewLabel, curPoint, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDSharedFont(font), lineColor, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, angle, ref textsize);
                            m_angularLabels.Add(tempLabel);
                        }
                    }

                    curAngleValueRad += lAngleStepRad;
                }
            }

            //Store grid and ticks on bugsheet - grid and ticks are all intact until this point, can be used in label drawing part
            if (testStruct.TicksVisible)
            {

                // Ticks become one line draw data built from the point pairs, using the settings'
                // width and colour, a solid pattern and no antialiasing.
                var tempbugsheetGrid = m_Chart.m_rd.MakeLineDrawData(gridLinesPoints, true, testStruct.TickWidth, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, testStruct.TickColor, ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false);
                var tempbugsheetTick = tempbugsheetGrid;
                if ((tempbugsheetTick == null) && (tempbugsheetGrid != null))
                    throw new ArgumentException(tawgm.rbqwg(53961));

                m_angularTicksGraphics = tempbugsheetTick;
            }


            // The grid is built from outerTicks with the grid options' own width, pattern, pattern
            // scale and colour.
            if (m_gridOptionsAngular != null && m_gridOptionsAngular.m_bVisible)
            {
                m_angularGridGraphics = m_Chart.m_rd.MakeLineDrawData(outerTicks, true, (float)m_gridOptionsAngular.m_dLineWidth, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(m_gridOptionsAngular.m_enumPattern), m_gridOptionsAngular.m_iPatternScale, ElvaRo.RenderingDefinitions.LineAntialias.None, m_gridOptionsAngular.m_color.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false);
            }

            // Clearing the flag marks the grid as current until a setter or OnPropertyChanged
            // marks it dirty again.
            this.m_bUpdateMeshedGrid = false;

        }
        /// <summary>
        /// Supplied by each derived axis and read once at the start of every rebuild.
        /// </summary>
        internal abstract AngularGridSettings GetAngularGridSettings();

        /// <summary>
        /// Tick and label settings for one rebuild. TickLength, in pixels, feeds the drag ring and
        /// the tick radii. AxisLengthFactor scales the labels diameter to where the grid lines
        /// start, TickColor is passed to the line builder as an int colour, and KeepLabelsInView
        /// turns on label clamping.
        /// </summary>
        internal struct AngularGridSettings
        {
            public bool TicksVisible;
            public float TickWidth;
            public int TickColor;
            public int TickLength;
            public float AxisLengthFactor;
            public bool KeepLabelsInView;
            public Alignment TickAlignment;
        }
        #endregion Angular grid

    }
}
