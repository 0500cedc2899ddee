/*
 * Defines a draggable sector of a polar view: an angle range and an amplitude range, drawn as a
 * filled ring segment with an optional border and title, and listed in the legend box. Each public
 * dependency property has a change callback that copies the value into an internal field (angles
 * are also converted from degrees to radians) and invalidates the chart with a flag value chosen
 * per property. mtyqa turns those fields and the assigned polar axis into draw data, radii, a
 * bounding rectangle and a title anchor, then clears mtyin. The free methods dispose that draw
 * data and set mtyin again. InteractiveDeviceStateChanged rotates the sector while it is dragged,
 * and IsPositionOver hit-tests a pointer against the same angle and amplitude fields.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Linq;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF;
using ElvaRo.Common.InternalExtensions; // DistanceTo

namespace ElvaRo.WPF.ChartingMVVM.SeriesPolar
{
    /// <summary>
    /// Sector class.
    /// </summary>
    [Serializable]
    [Description("Sector class.")]
    public class Sector : DraggableObject, IDDContainer, Views.ILegendBoxObjectContainer
    {
        internal LegendBoxObject m_lbMouseObject;
        /// <summary>
        /// Edge style.
        /// </summary>
        [Description("Edge style.")]
        public enum BorderStyle
        {
            /// <summary>
            /// Border is not drawn.
            /// </summary>
            [Description("Border is not drawn.")]
            None,
            /// <summary>
            /// Border is drawn out of area.
            /// </summary>
            [Description("Border is drawn out of area.")]
            Outer,
            /// <summary>
            /// Border is drawn in center of edge.
            /// </summary>
            [Description("Border is drawn in center of edge.")]
            Center,
            /// <summary>
            /// Border is contained in the sector draw area.
            /// </summary>
            [Description("Border is container in the sector draw area.")]
            Inner
        }

        /// <summary>
        /// Backing field of BorderLocation. mtyqa reads it to move the inner and outer radii and to
        /// turn the straight edges by half the border width; None leaves the geometry alone and
        /// also stops the border line from being built.
        /// </summary>
        internal BorderStyle m_edgeStyle = BorderStyle.None;

        /// <summary>
        /// Position of m_axisPolar in the view's m_listAxesPolar, with -1 meaning no axis.
        /// SetSubNodeOwners uses it to find the axis again when m_axisPolar is null, for example
        /// after deserialization.
        /// </summary>
        internal int m_iAssignPolarAxisIndex;

        /// <summary>
        /// Each angle is kept twice: the UI field in degrees as the properties expose it, and the
        /// plain field in radians for geometry. The defaults, 10 degrees and DegreesAsRadians(10),
        /// match the EndAngleProperty default, so the pair starts in agreement.
        /// </summary>
        internal double m_dEndAngleUI = 10;
        internal double m_dEndAngle = MathRoutines.DegreesAsRadians(10);
        internal double m_dBeginAngleUI = 0;
        internal double m_dBeginAngle = 0;
        /// <summary>
        /// -1 matches the LegendBoxOrderIndexProperty default. mtyit updates this field before it
        /// invalidates the chart.
        /// </summary>
        internal int m_iLegendBoxOrderIndex = -1;
        /// <summary>
        /// Rounding accuracy.
        /// </summary>
        internal double m_dRoundingAccuracy = 0.0001;
        /// <summary>
        /// Min sector amplitude.
        /// </summary>
        internal double m_dMinAmplitude = 0;
        /// <summary>
        /// Max sector amplitude.
        /// </summary>
        internal double m_dMaxAmplitude = 10;
        /// <summary>
        /// Bounding rectangle written by the clipped MakeCircleSectorDrawData call in mtyqa.
        /// OnDeserialized resets it because non-serialized fields come back at their default
        /// values.
        /// </summary>
        [NonSerialized]
        internal RectangleRD muasy;
        [NonSerialized]
        ElvaRo.RenderingDefinitions.PointFloat m_pointCenter = new ElvaRo.RenderingDefinitions.PointFloat(-1, -1); // the engine point (its readers hand it to the engine)
        /// <summary>
        /// Title anchor computed at the end of mtyqa: a point on the sector's middle angle, pushed
        /// out by half the text size and moved by the title's point offset.
        /// </summary>
        [NonSerialized]
        internal PointFloat muasz;
        /// <summary>
        /// Radii in pixels from the center, set by mtyqa after amplitude clamping and border
        /// adjustment. -1 means they have not been computed since creation or deserialization.
        /// </summary>
        [NonSerialized]
        double m_dInnerRadius = -1;
        [NonSerialized]
        double m_dOuterRadius = -1;
        [NonSerialized]
        double m_dAxisRadius = -1;
        /// <summary>
        /// Starts true, so the first pass builds geometry. Changes of clipping, axis resolution,
        /// deserialization and the free methods set it again, and only a completed mtyqa clears it.
        /// </summary>
        [NonSerialized]
        internal bool mtzoh = false;
        /// <summary>
        /// Snapshot taken when the sector enters the Selecting state: its begin and end angles in
        /// radians, plus the pointer angle (m_dDragStartAngle). Drag offsets are measured from this
        /// snapshot, not from the previous move, so errors do not build up.
        /// </summary>
        [NonSerialized]
        private double m_dDragBeginAngle;
        [NonSerialized]
        private double m_dDragEndAngle;
        [NonSerialized]
        private double m_dDragStartAngle;
        [NonSerialized]
        internal bool mtyin = true;
        /// <summary>
        /// Child nodes kept in the serialized state. SetSubNodeOwners recreates any that come back
        /// null, and Dispose releases them.
        /// </summary>
        internal Titles.PolarSectorTitle m_title;
        internal Fill m_fill;
        internal LineStyle m_lineStyleBorder;
        /// <summary>
        /// Legend icon draw data. FreeLegendBoxIconData disposes mtypq and muarq and sets them to
        /// null, separately from the sector's own draw data.
        /// </summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData mtypq;
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData muarq;
        internal Fill m_fillLegendIcon;
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData muatb;
        [NonSerialized]
        internal global::ElvaRo.RenderingEngine.DrawData muatc;
        /// <summary>
        /// Legend entry for this sector, returned by the implicit conversion and by
        /// ILegendBoxObjectContainer. It is rebuilt in OnDeserialized because it is not serialized.
        /// </summary>
        [NonSerialized]
        internal LegendBoxObject mtyio;
        /// <summary>
        /// Is drawn behind series or in front of it.
        /// </summary>
        internal bool m_bIsBehind = true;
        /// <summary>
        /// Backing field of ShowInLegendBox, updated by mtyqd.
        /// </summary>
        internal bool m_bShowInLegendBox = true;
        /// <summary>
        /// One constant serves as the field default, the dependency property default, the
        /// DefaultValue attribute and the reset value in OnDeserialized, so all four stay equal.
        /// </summary>
        private const bool m_bClipInsideGraphDefault = true;
        private bool m_bClipInsideGraph = m_bClipInsideGraphDefault;
        /// <summary>
        /// Read by IsPositionOver and mtyqa to pick how amplitudes near the center are clipped.
        /// SetCenterClipping is the only writer apart from this initializer.
        /// </summary>
        private CenterClipping m_CenterClipping = CenterClipping.Center;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Sector()
            : base()
        {
            // The parameterless path also serves CreateInstanceCore, so Freezable copies start
            // with the same default title, fill, border and legend object.
            InitDefaults();
        }

        /// <summary>
        /// Constructor 2.
        /// </summary>
        /// <param name="owner">Owner.</param>
        /// <param name="axisPolar">Polar axis.</param>
        public Sector(Views.ViewPolar.ViewPolar owner, Axes.AxisPolar axisPolar)
            : base(owner)
        {
            // The axis is stored before the index is worked out, so SetSubNodeOwners does not look
            // it up again.
            m_axisPolar = axisPolar;

            if (axisPolar != null && owner != null)
            {
                // The index is recorded against the owner's axis list. When either argument is
                // null, index 0 is assumed instead.
                m_iAssignPolarAxisIndex = owner.m_listAxesPolar.IndexOf(axisPolar);
            }
            else
            {
                m_iAssignPolarAxisIndex = 0;
            }
            // Setting the dependency property after the field keeps AssignPolarAxisIndex equal to
            // the field. With an owner set, muatj then resolves the axis from the same index
            // again.
            SetCurrentValue(AssignPolarAxisIndexProperty, m_iAssignPolarAxisIndex);

            InitDefaults();
        }

        /// <summary>
        /// Creates the three child nodes, each also pushed into its dependency property, and then
        /// the legend object. Both constructors call it last.
        /// </summary>
        void InitDefaults()
        {
            CreateDefaultFill();
            CreateDefaultTitle();
            CreateDefaultBorderlineStyle();

            mtyio = new LegendBoxObject(this);
        }

        /// <summary>
        /// Restores parent links down the node tree and reports whether anything changed. The axis
        /// lookup runs only when an index is set and no axis object is held. Without a chart it
        /// returns false at once, before title, fill and border are visited.
        /// </summary>
        internal override bool SetSubNodeOwners(IChartNodeInt parent)
        {
            bool bChanged = base.SetSubNodeOwners(parent);
            if (0 <= m_iAssignPolarAxisIndex && m_axisPolar == null)
            {
                if (m_chart == null)
                    return false;
                mtyin = true;
                // Reads the polar view of m_chart, not of the owner. The index must be valid in
                // that view's axis list.
                m_axisPolar = m_chart.m_viewPolar.m_listAxesPolar[m_iAssignPolarAxisIndex];
                bChanged = true;
            }

            // A missing child is rebuilt with defaults and counts as a change. An existing one
            // only adds its own SetSubNodeOwners result.
            if (m_title != null)
            {
                bChanged |= m_title.SetSubNodeOwners(this);
            }
            else
            {
                CreateDefaultTitle();
                bChanged = true;
            }

            if (m_fill != null)
            {
                bChanged |= m_fill.SetSubNodeOwners(this);

            }
            else
            {
                CreateDefaultFill();
                bChanged = true;
            }

            if (m_lineStyleBorder != null)
            {
                bChanged |= m_lineStyleBorder.SetSubNodeOwners(this);
            }
            else
            {
                CreateDefaultBorderlineStyle();
                bChanged = true;
            }

            return bChanged;
        }

        /// <summary>
        /// Runs after deserialization. Non-serialized fields come back as default values instead of
        /// their initializers, so each one is set again here. Clipping is reset to its default
        /// whatever the stream held.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            m_bClipInsideGraph = m_bClipInsideGraphDefault;
            mtyin = true;
            m_pointCenter = new ElvaRo.RenderingDefinitions.PointFloat(-1, -1);
            muasy = new RectangleRD();
            m_dInnerRadius = -1;
            m_dOuterRadius = -1;
            m_dAxisRadius = -1;
            muasz = new PointFloat();
            // A new legend object is needed because the old one was not serialized.
            mtyio = new LegendBoxObject(this);
            // Only the UI colors are used as the source here. The engine colors of title, shadow,
            // fill and gradient are rebuilt from them, so both forms agree before the first draw.
            // A null m_title or m_fill would throw here.
            m_title.m_color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_title.m_colorUI);
            m_title.m_shadow.m_color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_title.m_shadow.m_colorUI);
            m_fill.m_color = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_fill.m_colorUI);
            m_fill.m_colorGradient = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_fill.m_colorGradientUI);
        }
        /// <summary>
        /// Clean Up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_fill != null)
                {
                    m_fill.Dispose();
                }
                if (m_fillLegendIcon != null)
                {
                    m_fillLegendIcon.Dispose();
                }
                if (m_title != null)
                {
                    m_title.Dispose();
                }
                if (m_lineStyleBorder != null)
                {
                    m_lineStyleBorder.Dispose();

                }
                if (mtyio != null)
                    mtyio.Dispose();
                // Also clears the legend rectangles held by mtyio, so nothing points at icon data
                // that has been freed.
                FreeLegendBoxIconData();
            }

            m_fill = null;
            m_fillLegendIcon = null;
            m_title = null;
            m_lineStyleBorder = null;
            mtypq = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Explicit interface entry point. It calls mtuov, which disposes the fill itself, not only
        /// its draw data.
        /// </summary>
        void IDDContainer.FreeDrawData()
        {
            mtuov();
        }

        /// <summary>
        /// Disposes the sector and border draw data and the fill object, then sets mtyin so the
        /// next pass rebuilds. m_fill stays referenced after being disposed.
        /// </summary>
        internal void mtuov()
        {
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref muatb);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref muatc);

            if (m_fill != null)
                m_fill.Dispose();

            mtyin = true;
        }
        // Frees the sector's draw data under the name the polar views call: muatb/muatc are the sector and
        // its border line, and mtyin is the rebuild flag (the legend icons mtypq/muarq are freed in FreeLegendBoxIconData).
        internal void FreeAllDrawData()
        {
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref muatb);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref muatc);
            if (m_fill != null)
            {
                // Unlike mtuov, this keeps the fill object usable and only drops its cached draw
                // data.
                m_fill.FreeDrawData();
            }

            mtyin = true;
        }

        internal void FreeLegendBoxIconData()
        {
            // Disposes through the static helper and then sets each field to null by hand, since
            // Dispose does not take the field by reference the way DisposeAndNull does.
            global::ElvaRo.RenderingEngine.DrawData.Dispose(mtypq);
            global::ElvaRo.RenderingEngine.DrawData.Dispose(muarq);

            if (m_fillLegendIcon != null)
                m_fillLegendIcon.Dispose();

            mtypq = null;
            m_fillLegendIcon = null;
            muarq = null;
            if (mtyio != null)
            {
                // Both legend rectangles go to Empty, so a later hit test on the legend entry
                // cannot match a stale area.
                mtyio.m_rectLegendBoxTitleText = RectangleRD.Empty;
                mtyio.m_rectLegendCheckBox = RectangleRD.Empty;
            }
        }
        /// <summary>
        /// Removes the node from the owning view's sector list only when m_bIsDisposedByOwner is set and the view,
        /// chart and list all exist.
        /// </summary>
        internal override void muegk(ChartNode node)
        {
            if (m_bIsDisposedByOwner && this.m_owner != null && this.m_owner.Chart != null && this.m_owner.Chart.m_viewPolar.m_listSectors != null)
            {
                // The node is cast through object, so a node that is not a Sector throws
                // InvalidCastException rather than being skipped.
                this.m_owner.Chart.m_viewPolar.m_listSectors.Remove((Sector)(object)node);
            }
        }

        /// <summary>
        /// Disposes the old title only when a different object replaces it, so assigning the same
        /// title again does not destroy it. The new title then takes this sector as owner.
        /// </summary>
        void SetTitle(Titles.PolarSectorTitle title)
        {
            if (m_title != null && m_title != title)
                m_title.Dispose();
            m_title = title;
            if (m_title != null)
                m_title.SetSubNodeOwners(this);
        }
        /// <summary>
        /// Returns early on the same instance, so reassigning the current fill neither disposes nor
        /// re-parents it.
        /// </summary>
        void SetFill(Fill fill)
        {
            if (m_fill == fill)
                return;
            if (m_fill != null)
                m_fill.Dispose();
            m_fill = fill;
            if (m_fill != null)
                m_fill.SetSubNodeOwners(this);
        }
        void SetBorderlineStyle(LineStyle lineStyle)
        {
            if (m_lineStyleBorder != null && m_lineStyleBorder != lineStyle)
                m_lineStyleBorder.Dispose();
            m_lineStyleBorder = lineStyle;
            if (m_lineStyleBorder != null)
                m_lineStyleBorder.SetSubNodeOwners(this);
        }

        /// <summary>
        /// Returns true only on an actual change, which also sets mtyin. OnClipInsideGraphChanged
        /// invalidates the chart only in that case.
        /// </summary>
        private bool SetClipInsideGraph(bool clipInsideGraph)
        {
            if (clipInsideGraph == this.m_bClipInsideGraph)
                return false;
            this.m_bClipInsideGraph = clipInsideGraph;
            mtyin = true;
            return true;
        }

        /// <summary>
        /// Same pattern as SetClipInsideGraph: a changed value sets mtyin and returns true, an
        /// unchanged one does nothing.
        /// </summary>
        private bool SetCenterClipping(CenterClipping centerClipping)
        {
            if (centerClipping == this.m_CenterClipping)
                return false;
            this.m_CenterClipping = centerClipping;
            mtyin = true;
            return true;
        }

        /// <summary>
        /// Replaces any existing border style with a 1-pixel one. The value is written to both the
        /// field and the LineStyle.WidthProperty, so reads through either give 1.
        /// </summary>
        void CreateDefaultBorderlineStyle()
        {
            if (m_lineStyleBorder != null)
                m_lineStyleBorder.Dispose();
            m_lineStyleBorder = new LineStyle(this);
            m_lineStyleBorder.m_dWidth = 1;
            // SetCurrentValue is used so the property holds the new value without replacing a
            // local value or binding.
            m_lineStyleBorder.SetCurrentValue(LineStyle.WidthProperty, m_lineStyleBorder.m_dWidth);
            // Setting BorderlineStyleProperty runs muatk. It returns early because
            // m_lineStyleBorder already holds this object, so no second ownership pass runs.
            SetCurrentValue(BorderlineStyleProperty, m_lineStyleBorder);
        }
        void CreateDefaultTitle()
        {
            if (m_title != null)
                m_title.Dispose();
            // The default title is hidden, at angle 0, black, with a shadow that is switched off
            // and offset by 1 pixel in X and Y. Each value goes into the field first and then into
            // the matching dependency property.
            m_title = new Titles.PolarSectorTitle(this, FontUsage.PolarSectorTitle);
            m_title.m_shadow.SetSubNodeOwners(m_title);
            m_title.m_bVisible = false;
            m_title.m_strTitleText = jjkxj.mudtt(59562);
            m_title.m_dAngle = 0;
            // SetColorAndUpdateColorWPF fills the engine color and its UI twin from one value.
            // OnDeserialized rebuilds the engine form from the UI form.
            ChartTools.SetColorAndUpdateColorWPF(ref m_title.m_color, ColorRD.Black, ref m_title.m_colorUI);
            ChartTools.SetColorAndUpdateColorWPF(ref m_title.m_shadow.m_color, ColorRD.FromArgb(200, ColorRD.Black), ref m_title.m_shadow.m_colorUI);
            m_title.m_shadow.m_style = TextShadowStyle.Off;
            m_title.m_shadow.m_offset.m_iX = 1;
            m_title.m_shadow.m_offset.m_iY = 1;

            m_title.SetCurrentValue(Titles.TitleBase.VisibleProperty, m_title.m_bVisible);
            m_title.SetCurrentValue(Titles.TitleBase.TextProperty, m_title.m_strTitleText);
            m_title.SetCurrentValue(Titles.TitleBase.AngleProperty, m_title.m_dAngle);
            m_title.SetCurrentValue(Titles.TitleBase.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_title.m_color));
            m_title.m_shadow.SetCurrentValue(TextShadow.ContrastColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_title.m_shadow.m_color));
            m_title.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_title.m_shadow.m_style);
            m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.XProperty, m_title.m_shadow.m_offset.m_iX);
            m_title.m_shadow.m_offset.SetCurrentValue(PointIntXY.YProperty, m_title.m_shadow.m_offset.m_iY);
            // mtvxh returns early here, as m_title already refers to the new object.
            SetCurrentValue(TitleProperty, m_title);
        }
        void CreateDefaultFill()
        {
            if (m_fill != null)
                m_fill.Dispose();
            m_fill = new Fill(this);
            // The fill colors are set the other way round, from the UI value into the engine
            // value: a solid fill with alpha 200 and a gray gradient color with alpha 150, which
            // stays unused while the type is Solid.
            ChartTools.SetColorAndUpdateColorRD(ref m_fill.m_colorUI, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ColorRD.FromArgb(200, 253, 178, 76)), ref m_fill.m_color);
            ChartTools.SetColorAndUpdateColorRD(ref m_fill.m_colorGradientUI, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(ColorRD.FromArgb(150, ColorRD.Gray)), ref m_fill.m_colorGradient);
            m_fill.m_enumGradientFillType = GradientFill.Solid;
            m_fill.SetCurrentValue(Fill.ColorProperty, ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_fill.m_color));
            m_fill.SetCurrentValue(Fill.GradientColorProperty, m_fill.m_colorGradientUI);
            m_fill.SetCurrentValue(Fill.GradientFillProperty, m_fill.m_enumGradientFillType);
            // As with the title and border, mtxhx sees the same object and does not invalidate the
            // chart.
            SetCurrentValue(FillProperty, m_fill);
        }

        /// <summary>
        /// When the sector has an owner and the changed child is a shape style, line style, fill or
        /// round axis title, flag values 32 and 64 are added before the change is passed to the
        /// base class with this sector as sender.
        /// </summary>
        internal override void ChildPropertyChanged(object sender, Object changedObject, uint flags, string propertyName)
        {
            if (this.m_owner != null)
            {
                if (changedObject is PointShapeStyle || changedObject is LineStyle || changedObject is Fill || changedObject is Titles.RoundAxisTitle)
                {
                    flags |= 32;
                    flags |= 64;
                }
            }
            base.ChildPropertyChanged(this, changedObject, flags, propertyName);
        }

        #region PropertyWrappers

        /// <summary>
        /// Gets or sets border location relative to sector edge. This is a dependency property.
        /// </summary>
        [Description("Border location relative to sector edge.")]
        public BorderStyle BorderLocation
        {
            // Like the other wrappers in this region, the getter reads the dependency property,
            // not the field. The field is only updated through the change callback.
            get
            {
                return (BorderStyle)GetValue(BorderLocationProperty);
            }
            set
            {
                SetValue(BorderLocationProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets index of polar axis assigned to this series. Give -1 when you don't want to assign it yet to any axis. This is a dependency property.
        /// </summary>
        [Description("Gets or sets index of polar axis assigned to this series. Give -1 when you don't want to assign it yet to any axis. This is a dependency property.")]
        public int AssignPolarAxisIndex
        {
            get
            {
                return (int)GetValue(AssignPolarAxisIndexProperty);
            }
            set
            {
                SetValue(AssignPolarAxisIndexProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets sector title. This is a dependency property.
        /// </summary>
        [Description("Gets or sets sector title. This is a dependency property.")]
        public Titles.PolarSectorTitle Title
        {
            get
            {
                return (Titles.PolarSectorTitle)GetValue(TitleProperty);
            }
            set
            {
                SetValue(TitleProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets fill. This is a dependency property.
        /// </summary>
        [Description("Gets or sets fill. This is a dependency property.")]
        public Fill Fill
        {
            get
            {
                return (Fill)GetValue(FillProperty);
            }
            set
            {
                SetValue(FillProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets borderline style. This is a dependency property.
        /// </summary>
        [Description("Gets or sets borderline style. This is a dependency property.")]
        public LineStyle BorderlineStyle
        {
            get
            {
                return (LineStyle)GetValue(BorderlineStyleProperty);
            }
            set
            {
                SetValue(BorderlineStyleProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets sector begin angle. This is a dependency property.
        /// </summary>
        [Description("Gets or sets sector begin angle. This is a dependency property.")]
        public double BeginAngle
        {
            get
            {
                return (double)GetValue(BeginAngleProperty);
            }
            set
            {
                SetValue(BeginAngleProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets sector end angle. This is a dependency property.
        /// </summary>
        [Description("Gets or sets sector end angle. This is a dependency property.")]
        public double EndAngle
        {
            get
            {
                return (double)GetValue(EndAngleProperty);
            }
            set
            {
                SetValue(EndAngleProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets sector min amplitude. This is a dependency property.
        /// </summary>
        [Description("Gets or sets sector min amplitude. This is a dependency property.")]
        public double MinAmplitude
        {
            get
            {
                return (double)GetValue(MinAmplitudeProperty);
            }
            set
            {
                SetValue(MinAmplitudeProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets sector max amplitude. This is a dependency property.
        /// </summary>
        [Description("Gets or sets sector max amplitude. This is a dependency property.")]
        public double MaxAmplitude
        {
            get
            {
                return (double)GetValue(MaxAmplitudeProperty);
            }
            set
            {
                SetValue(MaxAmplitudeProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets is the sector behind series or on front of it. This is a dependency property.
        /// </summary>
        [Description("Gets or sets is the sector behind series or on front of it. This is a dependency property.")]
        public bool Behind
        {
            get
            {
                return (bool)GetValue(BehindProperty);
            }
            set
            {
                SetValue(BehindProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets is the series visible. This is a dependency property.
        /// </summary>
        [Description("Gets or sets is the series visible. This is a dependency property.")]
        public bool Visible
        {
            get
            {
                return (bool)GetValue(VisibleProperty);
            }
            set
            {
                SetValue(VisibleProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets if enlists the series title text in Legend box of the chart. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if enlists the series title text in Legend box of the chart. This is a dependency property.")]
        public bool ShowInLegendBox
        {
            get
            {
                return (bool)GetValue(ShowInLegendBoxProperty);
            }
            set
            {
                SetValue(ShowInLegendBoxProperty, value);
            }
        }

        /// <summary>
        /// Freezable copies start from the parameterless constructor, so their defaults come from
        /// InitDefaults.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new Sector();
        }

        /// <summary>
        /// Defines if the sector should be drawn outside the main chart circle.
        /// </summary>
        [Description("Defines if the sector should be drawn outside the main chart circle.")]
        [DefaultValue(m_bClipInsideGraphDefault)]
        public bool ClipInsideGraph
        {
            get
            {
                return (bool)GetValue(ClipInsideGraphProperty);
            }
            set
            {
                SetValue(ClipInsideGraphProperty, value);
            }
        }
        /// <summary>
        /// Defines how the sector should be clipped at the center of the graph.
        /// </summary>
        [Description("Defines how the sector should be clipped at the center of the graph.")]
        [DefaultValue(CenterClipping.Center)]
        public CenterClipping CenterClipping
        {
            get
            {
                return (CenterClipping)GetValue(CenterClippingProperty);
            }
            set
            {
                SetValue(CenterClippingProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets LegendBoxOrderIndex. This is a dependency property.
        /// </summary>
        [Description("Gets or sets LegendBoxOrderIndex. This is a dependency property.")]
        public int LegendBoxOrderIndex
        {
            get
            {
                return (int)GetValue(LegendBoxOrderIndexProperty);
            }
            set
            {
                SetValue(LegendBoxOrderIndexProperty, value);
            }
        }
        #endregion

        #region DependencyProperties

        /// <summary>
        /// BorderLocationProperty. This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty BorderLocationProperty = DependencyProperty.Register(jjkxj.mudtt(59606), typeof(BorderStyle), typeof(Sector), new PropertyMetadata(BorderStyle.None, new PropertyChangedCallback(muati)));
        /// <summary>
        /// AssignPolarAxisIndexProperty. This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty AssignPolarAxisIndexProperty = DependencyProperty.Register(jjkxj.mudtt(60197), typeof(int), typeof(Sector), new PropertyMetadata(0, new PropertyChangedCallback(muatj)));
        /// <summary>
        /// TitleProperty. This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(jjkxj.mudtt(60170), typeof(Titles.PolarSectorTitle), typeof(Sector), new PropertyMetadata(null, new PropertyChangedCallback(mtvxh)));
        /// <summary>
        /// FillProperty. This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register(jjkxj.mudtt(60160), typeof(Fill), typeof(Sector), new PropertyMetadata(null, new PropertyChangedCallback(mtxhx)));
        /// <summary>
        /// BorderlineStyleProperty. This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty BorderlineStyleProperty = DependencyProperty.Register(jjkxj.mudtt(60165), typeof(LineStyle), typeof(Sector), new PropertyMetadata(null, new PropertyChangedCallback(muatk)));
        /// <summary>
        /// BeginAngleProperty. This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty BeginAngleProperty = DependencyProperty.Register(jjkxj.mudtt(60181), typeof(double), typeof(Sector), new PropertyMetadata(0.0, new PropertyChangedCallback(muass)));
        /// <summary>
        /// EndAngleProperty. This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register(jjkxj.mudtt(60256), typeof(double), typeof(Sector), new PropertyMetadata(10.0, new PropertyChangedCallback(muast)));
        /// <summary>
        /// MinAmplitudeProperty. This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty MinAmplitudeProperty = DependencyProperty.Register(jjkxj.mudtt(60281), typeof(double), typeof(Sector), new PropertyMetadata(0.0, new PropertyChangedCallback(muasu)));
        /// <summary>
        /// MaxAmplitudeProperty. This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty MaxAmplitudeProperty = DependencyProperty.Register(jjkxj.mudtt(60278), typeof(double), typeof(Sector), new PropertyMetadata(10.0, new PropertyChangedCallback(muasv)));
        /// <summary>
        /// BehindProperty. This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty BehindProperty = DependencyProperty.Register(jjkxj.mudtt(60227), typeof(bool), typeof(Sector), new PropertyMetadata(true, new PropertyChangedCallback(mtwsy)));
        /// <summary>
        /// VisibleProperty. This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register(jjkxj.mudtt(60250), typeof(bool), typeof(Sector), new PropertyMetadata(true, new PropertyChangedCallback(mtuhs)));
        /// <summary>
        /// ShowInLegendBoxProperty. This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty ShowInLegendBoxProperty = DependencyProperty.Register(jjkxj.mudtt(60242), typeof(bool), typeof(Sector), new PropertyMetadata(true, new PropertyChangedCallback(mtyqd)));
        /// <summary>
        /// Registered without an XML summary, unlike its neighbours. The default comes from the
        /// same constant used for m_bClipInsideGraph.
        /// </summary>
        public static readonly DependencyProperty ClipInsideGraphProperty =
            DependencyProperty.Register(jjkxj.mudtt(60322), typeof(bool), typeof(Sector), new PropertyMetadata(m_bClipInsideGraphDefault, OnClipInsideGraphChanged));
        /// <summary>
        /// This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty CenterClippingProperty =
            DependencyProperty.Register(jjkxj.mudtt(60338), typeof(CenterClipping), typeof(Sector), new PropertyMetadata(CenterClipping.Center, OnCenterClippingChanged));
        /// <summary>
        /// LegendBoxOrderIndexProperty. This is a DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty LegendBoxOrderIndexProperty = DependencyProperty.Register(jjkxj.mudtt(60289), typeof(int), typeof(Sector), new PropertyMetadata(-1, new PropertyChangedCallback(mtyit)));


        /// <summary>
        /// Each callback below compares the new value with its field and returns early when they
        /// are equal. Code that writes the field before calling SetCurrentValue (mtyqa,
        /// InteractiveDeviceStateChanged, the Create methods) therefore causes no extra
        /// invalidation. The flag passed to InvalidateChart differs by property.
        /// </summary>
        static internal void mtyit(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sector = d as Sector;
            int n = (int)e.NewValue;
            if (sector.m_iLegendBoxOrderIndex == n) return;
            sector.m_iLegendBoxOrderIndex = n;
            sector.InvalidateChart(16, null); // render component
        }
        static internal void muati(DependencyObject d, DependencyPropertyChangedEventArgs e) // BorderLocationProperty
        {
            var sector = d as Sector;
            var n = (BorderStyle)e.NewValue;
            if (sector.m_edgeStyle == n) return;
            sector.m_edgeStyle = n;
            sector.InvalidateChart(32, null); // render component
        }

        /// <summary>
        /// The index is applied only when the sector has an owner. Without one, neither m_axisPolar
        /// nor the index field changes. -1 clears the axis, an index in range picks that axis, and
        /// any other value throws.
        /// </summary>
        static internal void muatj(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sector = d as Sector;
            int n = (int)e.NewValue;
            if (sector.m_owner != null)
            {
                Axes.AxisPolar axisOld = sector.m_axisPolar;
                if (n == -1)
                {
                    sector.m_axisPolar = null;
                }
                else if (n >= 0 && n < sector.m_chart.m_viewPolar.m_listAxesPolar.Count)
                {
                    sector.m_axisPolar = sector.m_chart.m_viewPolar.m_listAxesPolar[n];
                }
                else
                {
                    throw new Exception(jjkxj.mudtt(59645));
                }
                // Invalidates only when the axis object really changes. Assigning an index that
                // resolves to the current axis just rewrites the field.
                if (sector.m_axisPolar != axisOld)
                {
                    sector.InvalidateChart(32 + 64, null); // render component
                }
                // The stored index becomes -1 whenever no axis was resolved, so it never names a
                // missing axis.
                sector.m_iAssignPolarAxisIndex = sector.m_axisPolar != null ? n : -1;
            }
        }
        static internal void mtvxh(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Sector sector = d as Sector;
            Titles.PolarSectorTitle n = (Titles.PolarSectorTitle)e.NewValue;
            if ((object)sector.m_title == (object)n) return;
            // SetTitle disposes the replaced title and takes ownership of the new one. A null
            // value leaves the sector without a title until SetSubNodeOwners creates a default
            // one.
            sector.SetTitle(n); //impl
            sector.InvalidateChart(0, null); // require redraw
        }
        static internal void mtxhx(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Sector sector = d as Sector;
            Fill n = (Fill)e.NewValue;
            if ((object)sector.m_fill == (object)n) return;
            sector.SetFill(n); //impl
            // A new fill invalidates with both flag values 32 and 64, while a new border style
            // passes only 32.
            sector.InvalidateChart(32 + 64, null); // require redraw & refeed
        }
        static internal void muatk(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Sector sector = d as Sector;
            LineStyle n = (LineStyle)e.NewValue;
            if ((object)sector.m_lineStyleBorder == (object)n) return;
            sector.SetBorderlineStyle(n); //impl
            sector.InvalidateChart(32, null); // require redraw
        }
        static internal void muass(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Sector sector = d as Sector;
            double n = (double)e.NewValue;
            if (sector.m_dBeginAngleUI == n) return;
            sector.m_dBeginAngleUI = n;
            // Both angle forms are updated together. For example, a new value of 90 stores 90 in
            // m_dBeginAngleUI and about 1.5708 in m_dBeginAngle.
            sector.m_dBeginAngle = MathRoutines.DegreesAsRadians(sector.m_dBeginAngleUI);
            sector.InvalidateChart(32, null); // render component
        }
        static internal void muast(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Sector sector = d as Sector;
            double n = (double)e.NewValue;
            if (sector.m_dEndAngleUI == n) return;
            sector.m_dEndAngleUI = n;
            sector.m_dEndAngle = MathRoutines.DegreesAsRadians(sector.m_dEndAngleUI);
            sector.InvalidateChart(32, null); // render component
        }

        static internal void muasu(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Sector sector = d as Sector;
            double n = (double)e.NewValue;
            // No order between min and max amplitude is enforced here. mtyqa and IsPositionOver
            // use the values as they are.
            if (sector.m_dMinAmplitude == n) return;
            sector.m_dMinAmplitude = n;
            sector.InvalidateChart(32, null); // render component
        }
        static internal void muasv(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Sector sector = d as Sector;
            double n = (double)e.NewValue;
            if (sector.m_dMaxAmplitude == n) return;
            sector.m_dMaxAmplitude = n;
            sector.InvalidateChart(32, null); // render component
        }
        static internal void mtwsy(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Sector sector = d as Sector;
            bool n = (bool)e.NewValue;
            if (sector.m_bIsBehind == n) return;
            sector.m_bIsBehind = n;
            sector.InvalidateChart(0, null); // render component
        }
        static internal void mtuhs(DependencyObject d, DependencyPropertyChangedEventArgs e) // VisibleProperty
        {
            var c = d as Sector;
            bool n = (bool)e.NewValue;
            if (c.m_bVisible == n) return;
            c.m_bVisible = n;
            c.InvalidateChart(0, null); // render component
        }
        static internal void mtyqd(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            //ShowInLegendBoxProperty
            var sector = d as Sector;
            bool n = (bool)e.NewValue;
            if (sector.m_bShowInLegendBox == n) return;
            sector.m_bShowInLegendBox = n;
            sector.InvalidateChart(16, null); // render component
        }
        private static void OnClipInsideGraphChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sector = d as Sector;
            // SetClipInsideGraph both stores the value and reports whether it changed, so
            // invalidation happens only on a real change.
            if (sector.SetClipInsideGraph((bool)e.NewValue))
            {
                sector.InvalidateChart(0, null);
            }
        }
        private static void OnCenterClippingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sector = d as Sector;
            if (sector.SetCenterClipping((CenterClipping)e.NewValue))
            {
                sector.InvalidateChart(0, null);
            }
        }
        #endregion
        /// <summary>
        /// Gets the owner view.
        /// </summary>
        [Browsable(false)]
        [Description("Owner view.")]
        public ViewPolarBase OwnerView
        {
            get { return m_owner as ViewPolarBase; }
        }


        //ILegendBoxObjectContainer Implementation/Extensions
        /// <summary/>
        public static implicit operator LegendBoxObject(Sector s)
        {
            // Lets a Sector be passed where a LegendBoxObject is expected, by returning its legend
            // object. A null sector throws NullReferenceException.
            return s.mtyio;
        }

        LegendBoxObject ILegendBoxObjectContainer.getLegendBoxObject()
        {
            return this.mtyio;
        }

        /// <summary/>
        public void Clear()
        {
        }

        /// <summary/>
        public override void SetProperCursor()
        {
            // Drag shows the hand cursor and Resize the horizontal split cursor. Every other state
            // falls back to the default cursor.
            if (m_interactionState == InteractionState.Drag)
                SetChartCursor(MouseCursors.Hand);
            else if (m_interactionState == InteractionState.Resize)
                SetChartCursor(MouseCursors.HSplit);
            else
                SetChartCursor(MouseCursors.Default);
        }

        internal override bool InteractiveDeviceStateChanged(UserInteractiveDeviceEventArgs args, UserInteractiveDeviceEventType eventType, global::ElvaRo.Common.InternalEnums.PositionOverStatus state, bool cursorSet, bool outsideGraph, bool handled)
        {
            // Without a chart or renderer, or when clipping is on and the pointer is outside the
            // graph, the sector goes back to Idle and reports no change. The base handler is not
            // called in that case.
            if (m_chart == null || m_chart.m_rd == null || ClipInsideGraph && outsideGraph)
            {
                m_interactionState = InteractionState.Idle;
                return false;
            }

            // The base handler decides m_interactionState and the pointer fields m_iMouseX and
            // m_iMouseY that the branches below read.
            base.InteractiveDeviceStateChanged(args, eventType, state, cursorSet, outsideGraph, handled);
            if (m_interactionState == InteractionState.Selecting)
            {
                double assy;
                // Converts the pointer to an angle using half the grid diameter as radius. The
                // amplitude output is not used. The angle is stored with the current begin and end
                // angles as the base for dragging.
                m_axisPolar.CoordToValue(m_iMouseX, m_iMouseY, m_axisPolar.m_dGridDiameterMax / 2, out m_dDragStartAngle, out assy, false);
                m_dDragBeginAngle = m_dBeginAngle;
                m_dDragEndAngle = m_dEndAngle;
            }
            else if (m_interactionState == InteractionState.Drag)
            {
                double x = 0;
                double y;
                m_axisPolar.CoordToValue(m_iMouseX, m_iMouseY, m_axisPolar.m_dGridDiameterMax / 2, out x, out y, false);
                // Turns the whole sector by the angular change since Selecting, so its width stays
                // the same. Example: with a snapshot of begin 0.2 and end 0.5 and a start angle of
                // 1.0, a pointer now at 1.3 gives begin 0.5 and end 0.8.
                double xp = x - m_dDragStartAngle;
                m_dBeginAngle = m_dDragBeginAngle + xp;
                m_dEndAngle = m_dDragEndAngle + xp;
                // The degree fields are written before SetCurrentValue, so muass and muast find
                // equal values and return without invalidating. m_bRefreshDraw requests the redraw
                // instead.
                m_dBeginAngleUI = MathRoutines.RadiansAsDegrees(m_dBeginAngle);
                m_dEndAngleUI = MathRoutines.RadiansAsDegrees(m_dEndAngle);

                SetCurrentValue(BeginAngleProperty, m_dBeginAngleUI);
                SetCurrentValue(EndAngleProperty, m_dEndAngleUI);

                m_bRefreshDraw = true;
            }
            else if (m_interactionState == InteractionState.Release && m_bMouseIsOver == false)
            {
                // A release with the pointer no longer over the sector ends the interaction at
                // once. A release over it keeps the Release state.
                m_interactionState = InteractionState.Idle;
            }

            if (!cursorSet)
            {
                SetProperCursor();
            }

            // The result is true only when the state differs from m_enumPrevState. A drag that
            // keeps the state reports false, even though it set m_bRefreshDraw.
            bool bChanged = m_enumPrevState != m_interactionState;
            if (bChanged)
            {
                m_bRefreshDraw = true;
            }

            return bChanged;
        }

        /// <summary>
        /// Forces the sector back to Idle without the cursor or redraw steps of the event handler.
        /// </summary>
        internal void mtvge()
        {
            m_interactionState = InteractionState.Idle;
        }
        /// <summary>
        /// Checks if cursor is over the sector.
        /// </summary>
        /// <param name="x">X</param>
        /// <param name="y">Y</param>
        /// <param name="useDIP">Coordinates are given in device independent pixels</param>
        /// <returns>True when cursor is over sector</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // A sector that is hidden or has no axis is never hit. DIP coordinates are converted
            // to pixels first, because the axis works in pixels.
            if (m_axisPolar == null || !m_bVisible)
                return false;
            if (useDIP)
                DraggableObject.ConvertDIPsToPixels(ref x, ref y);

            double posAngle = 0;
            double posAmplitude = 0;
            m_axisPolar.CoordToValue(x, y, m_axisPolar.m_dGridDiameterMax / 2, out posAngle, out posAmplitude, false);
            // With InnerCircle clipping, positions inside the axis inner circle are rejected:
            // below the axis minimum normally, or above the axis maximum when the amplitude is
            // reversed.
            if (m_CenterClipping == CenterClipping.InnerCircle)
            {
                if (!m_axisPolar.m_bAmplitudeReversed && posAmplitude < m_axisPolar.m_dMinAmplitude || m_axisPolar.m_bAmplitudeReversed && posAmplitude > m_axisPolar.m_dMaxAmplitude)
                    return false;
            }

            bool bAmplitude = m_dMinAmplitude <= posAmplitude && posAmplitude <= m_dMaxAmplitude;
            // A span within m_dRoundingAccuracy of a full turn, in either direction, covers every
            // angle, so only the amplitude range decides.
            if (m_dEndAngle - m_dBeginAngle >= 2 * Math.PI - m_dRoundingAccuracy || m_dEndAngle - m_dBeginAngle <= -2 * Math.PI + m_dRoundingAccuracy)
            {
                return bAmplitude;
            }

            // Angles are brought into [0, 2π): the % operator keeps the sign, so a negative
            // remainder has 2π added. The degree values are kept to tell which way the span runs.
            double begin = m_dBeginAngle % (Math.PI * 2);
            double end = m_dEndAngle % (Math.PI * 2);
            begin = begin < 0 ? begin + 2 * Math.PI : begin;
            end = end < 0 ? end + 2 * Math.PI : end;

            double beginUI = m_dBeginAngleUI;
            double endUI = m_dEndAngleUI;

            // After normalization the span can wrap past zero. Example: 350 to 370 degrees gives
            // begin about 6.109 and end about 0.175. As the degree values still increase, a hit is
            // an angle at least 6.109 or at most 0.175, which covers the range across 0.
            if (end < begin)
            {
                if (beginUI < endUI)
                {
                    if (bAmplitude)
                    {
                        if (begin <= posAngle && posAngle <= end)
                        {
                            return true;
                        }

                        if (begin <= posAngle && posAngle >= end)
                        {
                            return true;
                        }

                        return begin >= posAngle && posAngle <= end;
                    }
                    return false;
                }
                else
                    return bAmplitude && (begin >= posAngle && posAngle >= end);
            }

            // The normalized begin is not above end here, but the degree values run backwards.
            // Example: 10 to -10 degrees gives begin about 0.175 and end about 6.109, so a hit is
            // an angle at most 0.175 or at least 6.109.
            if (beginUI > endUI)
            {
                if (bAmplitude)
                {
                    if (begin >= posAngle && posAngle >= end)
                    {
                        return true;
                    }

                    if (begin >= posAngle && posAngle <= end)
                    {
                        return true;
                    }

                    return begin <= posAngle && posAngle >= end;
                }
                return false;
            }

            // The plain case, with begin at most end in both forms: a hit lies between them inside
            // the amplitude range.
            return bAmplitude && (begin <= posAngle && posAngle <= end);
        }
        /// <summary>
        /// Rebuilds all drawing state from the current fields and axis. It leaves mtyin set and
        /// does nothing when there is no axis or chart, or when the grid diameter is under one
        /// pixel, so a later pass can try again.
        /// </summary>
        internal void mtyqa()
        {
            if (m_axisPolar == null || m_chart == null)
                return;

            if (m_axisPolar.m_dGridDiameterMax < 1)
                return;

            m_pointCenter = m_axisPolar.PointCenter;
            m_dAxisRadius = m_axisPolar.m_dGridDiameterMax / 2;

            double minAmplitude = 0;
            double maxAmplitude = 0;
            if (m_axisPolar != null)
            {
                double ri = 0;
                double ro = 0;
                // The two conversion values are read from the axis. Only ro is used below, to turn
                // the axis radius into an amplitude limit.
                m_axisPolar.GetValueToCoordConversionValues(out ri, out ro);
                // The sector amplitudes are clamped to the axis according to CenterClipping. With
                // a reversed axis, max and min swap roles and Math.Min caps them. Otherwise
                // Math.Max raises them to the axis floor. Any other clipping mode uses the sector
                // values unchanged.
                if (m_axisPolar.m_bAmplitudeReversed)
                {
                    if (this.m_CenterClipping == CenterClipping.InnerCircle)
                    {
                        minAmplitude = Math.Min(m_dMaxAmplitude, m_axisPolar.m_dMaxAmplitude);
                        maxAmplitude = Math.Min(m_dMinAmplitude, m_axisPolar.m_dMaxAmplitude);
                    }
                    else if (this.m_CenterClipping == CenterClipping.Center)
                    {
                        minAmplitude = Math.Min(m_dMaxAmplitude, (m_dAxisRadius / ro + m_axisPolar.m_dMinAmplitude));
                        maxAmplitude = Math.Min(m_dMinAmplitude, (m_dAxisRadius / ro + m_axisPolar.m_dMinAmplitude));
                    }
                    else
                    {
                        minAmplitude = m_dMaxAmplitude;
                        maxAmplitude = m_dMinAmplitude;
                    }
                }
                else
                {
                    if (this.m_CenterClipping == CenterClipping.InnerCircle)
                    {
                        minAmplitude = Math.Max(m_dMinAmplitude, m_axisPolar.m_dMinAmplitude);
                        maxAmplitude = Math.Max(m_dMaxAmplitude, m_axisPolar.m_dMinAmplitude);
                    }
                    else if (this.m_CenterClipping == CenterClipping.Center)
                    {
                        minAmplitude = Math.Max(m_dMinAmplitude, (m_dAxisRadius / -ro + m_axisPolar.m_dMaxAmplitude));
                        maxAmplitude = Math.Max(m_dMaxAmplitude, (m_dAxisRadius / -ro + m_axisPolar.m_dMaxAmplitude));
                    }
                    else
                    {
                        minAmplitude = m_dMinAmplitude;
                        maxAmplitude = m_dMaxAmplitude;
                    }
                }

                // The radii are distances from the center to points on the axis, one at each edge
                // angle. The amplitude alone sets each distance, so the choice of angle does not
                // change the ring.
                m_dInnerRadius = m_pointCenter.DistanceTo(m_axisPolar.ValueToCoord(m_dBeginAngle, minAmplitude, false));
                m_dOuterRadius = m_pointCenter.DistanceTo(m_axisPolar.ValueToCoord(m_dEndAngle, maxAmplitude, false));
            }

            double rotateBeginBorder = 0;
            double rotateEndBorder = 0;
            double begin = m_dBeginAngle;
            double end = m_dEndAngle;
            double width = m_lineStyleBorder.m_dWidth;
            // The border adjustment runs only with a positive width and when the amplitude range
            // is not wholly cut off by the clamping. The same test is repeated before the border
            // line is built.
            if (width > 0)
            {
                if (m_axisPolar.m_bAmplitudeReversed || m_dMaxAmplitude >= minAmplitude)
                {
                    if (!m_axisPolar.m_bAmplitudeReversed || m_dMinAmplitude <= minAmplitude)
                    {
                        switch (m_edgeStyle)
                        {
                            case BorderStyle.Inner:
                                // Inner keeps the whole stroke inside the ring: the radii shrink
                                // by half the width and the edges turn inward. Example: width 2
                                // and inner radius 50 give radius 51 and a turn of atan(1/51),
                                // about 0.0196 radians.
                                m_dInnerRadius += width / 2;
                                m_dOuterRadius -= width / 2;

                                rotateBeginBorder = Math.Atan(width / 2 / m_dInnerRadius);
                                rotateEndBorder = Math.Atan(width / 2 / m_dOuterRadius);
                                break;
                            case BorderStyle.Outer:
                                // Outer grows the ring by half the width on each side and turns
                                // the edges outward, so the stroke lies outside the filled area.
                                // Center changes nothing.
                                m_dInnerRadius -= width / 2;
                                m_dOuterRadius += width / 2;

                                rotateBeginBorder = -Math.Atan(width / 2 / m_dInnerRadius);
                                rotateEndBorder = -Math.Atan(width / 2 / m_dOuterRadius);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            // Angles are mapped to screen angles by adding the axis rendered angle, negated first
            // on a reversed axis. Swapping then keeps begin at most end. For example, 0 to 10
            // degrees reversed with a rendered angle of π/2 becomes about 1.396 to 1.571.
            if (m_axisPolar.m_bReversed)
            {
                begin = (-m_dBeginAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad);
                end = (-m_dEndAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad);
            }
            else
            {
                begin = (m_dBeginAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad);
                end = (m_dEndAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad);
            }

            if (end < begin)
            {
                double copy = begin;
                begin = end;
                end = copy;
            }

            ElvaRo.RenderingDefinitions.PointFloat[] ptsBorder = null;
            var colorAct = m_fill.m_color;
            // While the pointer interacts with the sector, the fill color is replaced. Blink takes
            // the owner's shared color and advances the chart's m_iActiveEffectCount on every rebuild. Simple uses a fixed
            // default color.
            if (m_interactionState != InteractionState.Idle)
            {
                switch (m_mouseHighlight)
                {
                    case Highlight.Blink:
                        m_chart.m_iActiveEffectCount++;
                        colorAct = m_chart.m_colorBlinkGradient;
                        break;
                    case Highlight.Simple:
                        colorAct = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient);
                        break;
                }
            }
            // The old border draw data is dropped before the sector is rebuilt, so a pass that
            // builds no border leaves muatc null rather than stale.
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref muatc);

            double rad1;
            double rad2;
            // The axis gives back the radii to draw, rad1 and rad2, from the computed radii and
            // the clipping flag. A span below the rounding tolerance builds no sector draw data.
            m_axisPolar.mucyw(out rad1, out rad2, m_dInnerRadius, m_dOuterRadius, m_bClipInsideGraph);
            var radDiff = rad2 - rad1;
            if (radDiff >= -m_dRoundingAccuracy)
            {
                // When clipping changed the outer radius, the first call runs only to get the
                // border outline of the full ring into ptsBorder, with a scratch rectangle. The
                // second call draws the clipped ring into muasy. muatb is passed to both calls.
                if (m_bClipInsideGraph && rad2 != m_dOuterRadius)
                {
                    RectangleRD r = new RectangleRD();
                    m_chart.m_rd.MakeCircleSectorDrawData(m_pointCenter, begin, end, rotateBeginBorder, rotateEndBorder, m_dOuterRadius, colorAct, colorAct, (m_dOuterRadius - m_dInnerRadius), ref ptsBorder, ref r, ref muatb);
                    ElvaRo.RenderingDefinitions.PointFloat[] ptsOver = null;
                    m_chart.m_rd.MakeCircleSectorDrawData(m_pointCenter, begin, end, rotateBeginBorder, rotateEndBorder, rad2, colorAct, colorAct, (radDiff), ref ptsOver, ref muasy, ref muatb);
                }
                else
                {
                    m_chart.m_rd.MakeCircleSectorDrawData(m_pointCenter, begin, end, rotateBeginBorder, rotateEndBorder, rad2, colorAct, colorAct, (radDiff), ref ptsBorder, ref muasy, ref muatb);
                }
            }

            // A border line is built from ptsBorder only with a positive width, a style other than
            // None and the same amplitude test used for the border adjustment. Every other case
            // leaves muatc null.
            if (ptsBorder != null && width > 0 && m_edgeStyle != BorderStyle.None)
            {
                if (m_axisPolar.m_bAmplitudeReversed || m_dMaxAmplitude >= minAmplitude)
                {
                    if (!m_axisPolar.m_bAmplitudeReversed || m_dMinAmplitude <= minAmplitude)
                    {
                        muatc = m_chart.m_rd.MakeLineDrawData(ptsBorder, false, (float)width, ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(m_lineStyleBorder.m_enumPattern),
                            m_lineStyleBorder.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)this.m_lineStyleBorder.m_enumAntiAliasing, m_lineStyleBorder.m_color.ToArgb(), m_lineStyleBorder.m_lineState, true, false, true);
                    }
                    else
                    {
                        muatc = null;
                    }
                }
                else
                {
                    muatc = null;
                }
            }
            else
            {
                muatc = null;
            }
            // The title sits on the sector's middle angle, at m_iRadialOffsetPercentage of the
            // outer radius. Y is subtracted because screen y grows downward. Example: outer radius
            // 100, offset 50 and angle 0 put the anchor 50 pixels right of the center, plus half
            // the text width.
            double angleText = (begin + (end - begin) / 2) % (Math.PI * 2);
            RectangleRD titleSize = m_chart.amxcp(m_title.m_strTitleText, m_title.m_font);
            float pointTitleX = m_pointCenter.X + (int)(m_dOuterRadius * m_title.m_iRadialOffsetPercentage / 100.0 * Math.Cos(angleText)); // pointTitle: radial location of title along the sector midline
            float pointTitleY = m_pointCenter.Y - (int)(m_dOuterRadius * m_title.m_iRadialOffsetPercentage / 100.0 * Math.Sin(angleText));
            if (angleText < 0) angleText += 2 * Math.PI;
            // Half the text size is added along the same direction, so the text box is pushed
            // outward from the anchor point. The title point offset is applied after that.
            pointTitleX += (int)(Math.Cos(angleText) * titleSize.Width / 2.0);
            pointTitleY -= (int)(Math.Sin(angleText) * titleSize.Height / 2.0);
            muasz = new PointFloat(pointTitleX, pointTitleY);
            muasz.X += m_title.m_pointOffset.X;
            muasz.Y += m_title.m_pointOffset.Y;

            // Cleared only after every step has run. Any early return above leaves it set, so the
            // next pass rebuilds again.
            mtyin = false;
        }
        /// <summary>
        /// Strings representation.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Returns an empty string, not a description of the sector.
            return "";
        }
    }
}
