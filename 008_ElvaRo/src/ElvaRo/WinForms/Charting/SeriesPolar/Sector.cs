/*
 * Models one angular sector of a polar chart: a ring segment bounded by begin and end angles and
 * by a minimum and maximum amplitude, with its own fill, border line and title. Public setters
 * store values in both degree and radian form where needed and report changes through
 * ExecPropertyChanged. DrawSectorData uses the assigned AxisPolar to turn angles and amplitudes
 * into pixel radii, then asks the chart's rendering engine for fill and border draw data and
 * places the title. IsPositionOver and ProcessUserInteraction hit-test in axis value space and
 * rotate the sector while it is dragged. m_bNeedDrawData is set by clipping changes, FreeDrawData,
 * deserialization and axis resolution, and DrawSectorData clears it once it has rebuilt the
 * geometry.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.SeriesPolar;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewPolar;
using dInt = ElvaRo.RenderingEngine.DrawData;
namespace ElvaRo.WinForms.Charting.SeriesPolar
{
    /// <summary>
    /// Sector class.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("Sector class.")]
    public class Sector : DraggableObject, IDDContainer, ILegendBoxObjectContainer, IVisible, ILegendBoxItem
    {
        // Draw state that the chart reads under these names; the comments give the descriptive names.
        [NonSerialized] internal bool natsc; // m_bIsDrawDataDirty
        [NonSerialized] internal ElvaRo.RenderingEngine.DrawData naumt; // m_ddSector
        [NonSerialized] internal ElvaRo.RenderingDefinitions.RectangleRD naumq; // m_drawArea
        [NonSerialized] internal ElvaRo.RenderingEngine.DrawData naumu; // m_ddSectorBorderLine
        #region | ** Enums ** |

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
            /// Border is container in the sector draw area.
            /// </summary>
            [Description("Border is container in the sector draw area.")]
            Inner

        }
        #endregion

        #region ** fields **

        /// <summary>
        /// Decides how DrawSectorData moves radii and angles to make room for the border; None also
        /// stops border draw data from being built.
        /// </summary>
        internal BorderStyle m_edgeStyle;
        /// <summary>
        /// Position of the assigned axis in the polar view's axis list. ChangeParentChartNode uses
        /// it to find the axis when m_axisPolar is still null; the AssignPolarAxisIndex setter
        /// stores -1 when no axis is assigned.
        /// </summary>
        internal int m_iAssignPolarAxisIndex;

        /// <summary>
        /// Angles come in pairs: the UI field holds degrees for the API and the plain field holds
        /// radians for geometry. BeginAngle/EndAngle and dragging keep each pair in step.
        /// </summary>
        internal double m_dBeginAngleUI;
        internal double m_dBeginAngle;
        /// <summary>
        /// The default span is 0° to 10°, so the radian default below is the same 10° converted.
        /// </summary>
        internal double m_dEndAngleUI = 10;
        internal double m_dEndAngle = MathRoutines.DegreesAsRadians(10);

        /// <summary>
        /// -1 is also the declared DefaultValue of LegendBoxOrderIndex.
        /// </summary>
        internal int m_iLegendBoxOrderIndex = -1;
        /// <summary>
        /// m_dRoundingAccuracy is a tolerance in radians for the full-circle test, and in radius
        /// units for the ring-width test in DrawSectorData. The default amplitude range is 0 to 10.
        /// </summary>
        internal double m_dMinAmplitude, m_dRoundingAccuracy = 0.0001;
        internal double m_dMaxAmplitude = 10;
        internal bool m_bIsBehind = true;

        [NonSerialized] internal RectangleRD m_rectangleRD;     // Bounding rect of the rendered sector shape
        /// <summary>
        /// Starts true so the first render builds geometry. Clipping changes, FreeDrawData and
        /// deserialization set it again.
        /// </summary>
        [NonSerialized] internal bool m_bNeedDrawData = true;
        [NonSerialized] internal bool m_bIsDrawn;

        /// <summary>
        /// Title anchor point computed at the end of DrawSectorData, including the title's user
        /// offset.
        /// </summary>
        [NonSerialized] internal PointFloat m_pointFloatTitleCorner;

        /// <summary>
        /// (-1, -1) means no center yet. DrawSectorData copies the axis center here before using
        /// it.
        /// </summary>
        [NonSerialized] RenderingDefinitions.PointFloat m_pointFloatCenter = new RenderingDefinitions.PointFloat(-1, -1);
        [NonSerialized] private double m_dTitleEndX = -1;
        [NonSerialized] private double m_dTitleEndY = -1;
        [NonSerialized] private double m_dTitleBeginX = -1;

        /// <summary>
        /// Snapshot taken when selection starts: the mouse angle and both sector angles. Dragging
        /// adds the mouse's angle change to these values, not to the current ones, so rounding does
        /// not build up.
        /// </summary>
        [NonSerialized] private double m_dDragOld_MouseAtAngle, m_dDragOld_BeginAngle, m_dDragOld_EndAngle;

        internal bool m_bShowInLegendBox = true;
        private const bool m_bClipInsideGraphDefault = true;
        /// <summary>
        /// When true, clipped mouse events are ignored and DrawSectorData asks the axis to clip the
        /// ring radii.
        /// </summary>
        private bool m_bClipInsideGraph = true;
        private CenterClipping m_CenterClipping = CenterClipping.Center;
        

        internal PolarSectorTitle m_title;
        internal Fill m_fill;

        #region borders
        
        internal LineStyle m_lineStyleBorder;

        #endregion


        #endregion

        /// <summary>
        /// Native draw-data handles. They are NonSerialized, so they never survive serialization
        /// and are rebuilt on demand.
        /// </summary>
        [NonSerialized] internal dInt m_intPathGeometryBorder;
        [NonSerialized] internal dInt m_intPathGeometryFill;
        internal Fill m_fillLegendIcon;
        
        [NonSerialized] internal dInt m_intPtrFill;
        [NonSerialized] internal dInt m_intPtrBorder;
        [NonSerialized] internal LegendBoxObject m_legendBoxObject;


        /// <summary>
        /// Creates a new Sector instance.
        /// </summary>
        public Sector()
        {
            // The parameterless path has no owner or axis. The axis is found later through
            // ChangeParentChartNode with the default index 0.
            Init();
        }

        /// <summary>
        /// Creates a new Sector instance.
        /// </summary>

        public Sector(ViewPolar owner, AxisPolar axisPolar)
            : base(owner)
        {

            // IndexOf gives -1 when the axis is not in the owner's list. Without an owner or axis
            // the index falls back to 0, so the first axis is picked once the sector is attached.
            m_axisPolar = axisPolar;
            if (axisPolar != null && owner != null)
            {
                m_iAssignPolarAxisIndex = owner.m_listAxesPolar.IndexOf(axisPolar);
            }
            else
                m_iAssignPolarAxisIndex = 0;


            Init();
        }

        /// <summary>
        /// Creates the three owned sub-objects and the legend adapter that every later method
        /// expects to exist.
        /// </summary>
        private void Init()
        {
            CreateFill();
            CreateTitle();
            CreateBorderStyle();
            m_legendBoxObject = new LegendBoxObject(this);
        }

        /// <summary>
        /// Resolves the axis from its index only when no axis instance is held, and marks the
        /// geometry for rebuilding. If no chart exists yet it returns false at once and does not
        /// re-parent the sub-objects. Missing title, fill or border style objects are recreated,
        /// and each one counts as a change.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt parent)
        {
            bool changed = base.ChangeParentChartNode(parent);
            if (m_iAssignPolarAxisIndex >= 0 && m_axisPolar == null)
            {
                if (m_Chart == null)
                    return false;
                m_bNeedDrawData = true;
                m_axisPolar = m_Chart.m_viewPolar.m_listAxesPolar[m_iAssignPolarAxisIndex];
                changed = true;
            }

            if (m_title != null)
                changed |= m_title.ChangeParentChartNode(this);
            else
            {
                CreateTitle();
                changed = true;
            }
            if (m_fill != null)
                changed |= m_fill.ChangeParentChartNode(this);
            else
            {
                CreateFill();
                changed = true;
            }
            if (m_lineStyleBorder != null)
                changed |= m_lineStyleBorder.ChangeParentChartNode(this);
            else
            {
                CreateBorderStyle();
                changed = true;
            }

            return changed;
        }

        /// <summary>
        /// Field initializers and constructors do not run for NonSerialized fields on
        /// deserialization. This resets them by hand, with -1 again meaning "not computed", and
        /// rebuilds the rendering colors from the serialized UI colors.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext ctx)
        {
            m_bNeedDrawData = true;
            m_pointFloatCenter = new RenderingDefinitions.PointFloat(-1, -1);
            m_rectangleRD = new RectangleRD();

            m_dTitleEndY = -1;
            m_dTitleEndX = -1;
            m_dTitleBeginX = -1;
            m_pointFloatTitleCorner = new PointFloat();


            m_legendBoxObject = new LegendBoxObject(this);


            m_title.m_color = ChartExtensions.ColorToRD(m_title.m_colorUI);
            m_title.m_shadow.m_color = ChartExtensions.ColorToRD(m_title.m_shadow.m_colorUI);

            m_fill.m_color = ChartExtensions.ColorToRD(m_fill.m_colorUI);
            m_fill.m_colorGradient = ChartExtensions.ColorToRD(m_fill.m_colorGradientUI);
        }

        /// <summary>
        /// Owned sub-objects are disposed only on an explicit dispose. Their references are nulled
        /// in both cases so later calls see them as gone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_fill != null) m_fill.Dispose();
                if (m_fillLegendIcon != null) m_fillLegendIcon.Dispose();
                if (m_title != null) m_title.Dispose();
                if (m_lineStyleBorder != null) m_lineStyleBorder.Dispose();

                if (m_legendBoxObject != null) m_legendBoxObject.Dispose();
                DisposeDrawData();
            }

            m_fill = null;
            m_fillLegendIcon = null;
            m_title = null;
            m_lineStyleBorder = null;

            m_intPathGeometryBorder = null;
            base.Dispose(disposing);
        }
        void IDDContainer.FreeDrawData()
        {
            FreeDrawData();
        }
        /// <summary>
        /// Releases the per-frame fill and border handles and the fill's brushes, then marks the
        /// data for rebuilding. The path geometries are left to DisposeDrawData.
        /// </summary>
        internal void FreeDrawData()
        {
            dInt.DisposeAndNull(ref m_intPtrFill);
            dInt.DisposeAndNull(ref m_intPtrBorder);
            if (m_fill != null)
                m_fill.DisposeBrushes();
            m_bNeedDrawData = true;
        }
        /// <summary>
        /// Releases the longer-lived path geometries and the cached legend icon fill, and clears
        /// the legend rectangles so stale hit areas are not reused.
        /// </summary>
        internal void DisposeDrawData()
        {
            dInt.Dispose(m_intPathGeometryBorder);
            dInt.Dispose(m_intPathGeometryFill);
            if (m_fillLegendIcon != null) m_fillLegendIcon.Dispose();

            m_intPathGeometryBorder = null;
            m_fillLegendIcon = null;
            m_intPathGeometryFill = null;

            if (m_legendBoxObject != null)
            {
                m_legendBoxObject.m_rectColorBox = RectangleRD.Empty;
                m_legendBoxObject.m_rectTitle = RectangleRD.Empty;
            }
        }


        /// <summary>
        /// Takes the sector out of its parent's sector list, but only after it has been marked
        /// disposed and only when the parent is a ViewPolar.
        /// </summary>
        internal override void ImplDispose(ChartNode obj)
        {
            ViewPolar viewPolar = m_Parent as ViewPolar;
            if (m_bIsDisposed && viewPolar != null && viewPolar.m_listSectors != null)
            {
                viewPolar.m_listSectors.Remove((Sector)obj);
            }
        }

        #region Title
        /// <summary>
        /// Disposes the old title unless it is the same instance being set again, then re-parents
        /// the new one. Null is accepted and leaves no title.
        /// </summary>
        private void Title_DataChanged(PolarSectorTitle value)
        {
            if (m_title != null && m_title != value)
                m_title.Dispose();
            m_title = value;
            if (m_title != null)
                m_title.ChangeParentChartNode(this);
        }

        #endregion Title

        #region Fill
        /// <summary>
        /// Setting the same instance returns early, so the current fill is not disposed while still
        /// in use.
        /// </summary>
        private void Fill_DataChanged(Fill value)
        {
            if (m_fill == value)
                return;

            if (m_fill != null)
                m_fill.Dispose();
            m_fill = value;
            if (m_fill != null)
                m_fill.ChangeParentChartNode(this);

        }
        #endregion Fill

        #region LineStyle
        private void LineStyle_DataChanged(LineStyle value)
        {
            if (m_lineStyleBorder != null && m_lineStyleBorder != value)
                m_lineStyleBorder.Dispose();
            m_lineStyleBorder = value;
            if (m_lineStyleBorder != null)
                m_lineStyleBorder.ChangeParentChartNode(this);
        }
        #endregion LineStyle

        #region ClipInsideGraph
        /// <summary>
        /// Returns false when nothing changed, so the ClipInsideGraph setter skips the change
        /// notification.
        /// </summary>
        private bool ClipInsideGraph_Changed(bool bValue)
        {
            if (bValue == m_bClipInsideGraph)
                return false;
            m_bClipInsideGraph = bValue;
            m_bNeedDrawData = true;
            return true;
        }
        #endregion ClipInsideGraph

        #region CenterClipping
        /// <summary>
        /// Same pattern as ClipInsideGraph_Changed. A real change also marks the geometry dirty.
        /// </summary>
        private bool CenterClipping_Changed(CenterClipping bValue)
        {
            if (bValue == m_CenterClipping)
                return false;
            m_CenterClipping = bValue;
            m_bNeedDrawData = true;
            return true;
        }
        #endregion CenterClipping

        /// <summary>
        /// Any existing border style is disposed first. The new one is 1 pixel wide.
        /// </summary>
        private void CreateBorderStyle()
        {
            if (m_lineStyleBorder != null)
                m_lineStyleBorder.Dispose();
            m_lineStyleBorder = new LineStyle(this);
            m_lineStyleBorder.m_dWidth = 1;
        }

        private void CreateTitle()
        {
            if (m_title != null)
                m_title.Dispose();
           
            // The default title is hidden and horizontal, with its shadow switched off. Both its
            // color and shadow color are set in rendering and UI form so they stay consistent.
            m_title = new PolarSectorTitle(this, global::gtaxp.mytnx);
            m_title.m_shadow.ChangeParentChartNode(m_title);
            m_title.m_bVisible = false;
            m_title.m_strTitleText = Localization.Strings.PolarSector_DefaultTitle;
            m_title.m_dAngle = 0.0;

            //Fonts
            ChartTools.AssignColor(ref m_title.m_color, ColorRD.Black, ref m_title.m_colorUI);
            ChartTools.AssignColor(ref m_title.m_shadow.m_color, ColorRD.FromArgb(200, ColorRD.Black), ref m_title.m_shadow.m_colorUI);

            //Title shadow
            m_title.m_shadow.m_style = TextShadowStyle.Off;
            m_title.m_shadow.m_offset.m_iX = 1;
            m_title.m_shadow.m_offset.m_iY = 1;
        }
        private void CreateFill()
        {
            if (m_fill != null)
                m_fill.Dispose();
            m_fill = new Fill(this);
            // The default is a solid fill with alpha 200. The gradient color is set too, so
            // switching gradient type later has a value to use.
            ChartTools.SetColorAndUpdateColorRD(ref m_fill.m_colorUI, ChartExtensions.ToColor(ColorRD.FromArgb(200, 253, 178, 76)), ref m_fill.m_color);
            ChartTools.SetColorAndUpdateColorRD(ref m_fill.m_colorGradientUI, ChartExtensions.ToColor(ColorRD.FromArgb(150, ColorRD.Gray)), ref m_fill.m_colorGradient);
            m_fill.m_enumGradientFillType = GradientFill.Solid;
        }

        /// <summary>
        /// When a parent exists and the changed object is a shape, line, fill or axis-title style,
        /// bits 32 and 64 are added to the action code. The sector itself is always passed on as
        /// the sender.
        /// </summary>
        internal override void ExecPropertyChanged(object sender, object param, uint actionCode, string strPropertyName)
        {
            if (m_Parent != null)
            {
                if (param is PointShapeStyle || param is LineStyle || param is Fill || param is RoundAxisTitle)
                {
                    actionCode |= 32u;
                    actionCode |= 64u;
                }
            }
            base.ExecPropertyChanged(this, param, actionCode, strPropertyName);
        }

        #region | ** Properties ** |
        /// <summary>
        /// Owner view.
        /// </summary>
        [Browsable(false)]
        [Description("Owner view.")]
        public ViewPolarBase OwnerView
        {
            // Null when the parent is not a ViewPolarBase.
            get { return m_Parent as ViewPolarBase; }
        }
        #endregion Properties


        /// <summary>
        /// Lets a Sector be passed wherever a LegendBoxObject is expected.
        /// </summary>
        public static implicit operator LegendBoxObject(Sector s)
        {
            return s.m_legendBoxObject;
        }
        LegendBoxObject ILegendBoxObjectContainer.whdez()
        {
            return m_legendBoxObject;
        }

        #region | ** Methods ** |
        /// <summary>
        /// Removes all data.
        /// </summary>
        public void Clear()
        {
        }
        /// <summary>
        /// Hand cursor while dragging, horizontal split while resizing, default cursor otherwise.
        /// </summary>
        public override void SetProperCursor()
        {
            if (m_eInteraction == InteractionState.Drag)
                SetChartCursor(MouseCursors.Hand);
            else if (m_eInteraction == InteractionState.Resize)
                SetChartCursor(MouseCursors.HSplit);
            else
            {
                SetChartCursor(MouseCursors.Default);
            }
        }
        internal override bool ProcessUserInteraction(UserInteractiveDeviceEventArgs e, UserInteractiveDeviceEventType eventType, ElvaRo.Common.InternalEnums.PositionOverStatus hitTest, bool shiftPressed, bool isClipped, bool bDisableInteractivity)
        {
            // && binds tighter than ||, so interaction stops when there is no chart, no rendering
            // engine, or when clipping is on and the point is clipped.
            if (m_Chart == null || m_Chart.m_rd == null || ClipInsideGraph && isClipped)
            {
                m_eInteraction = InteractionState.Idle;
                return false;
            }
            base.ProcessUserInteraction(e , eventType, hitTest, shiftPressed, isClipped, bDisableInteractivity);

            if (m_eInteraction == InteractionState.Selecting)
            {
                double dAmplitude;
                // On selection the mouse position is turned into an angle at half the grid
                // diameter, and both sector angles are saved for the drag.
                m_axisPolar.CoordToValue(m_iMouseX, m_iMouseY, m_axisPolar.m_dGridDiameterMax / 2, out m_dDragOld_MouseAtAngle, out dAmplitude, false);
                m_dDragOld_BeginAngle = m_dBeginAngle;
                m_dDragOld_EndAngle = m_dEndAngle;
            }
            else if (m_eInteraction == InteractionState.Drag)
            {
                double dAngle = 0, dAmplitude;
                m_axisPolar.CoordToValue(m_iMouseX, m_iMouseY, m_axisPolar.m_dGridDiameterMax / 2, out dAngle, out dAmplitude, false);

                // Example: selected with the mouse at 1.0 rad on a 0.2..0.5 sector, then moved to
                // 1.3 rad. The difference is 0.3, so the sector becomes 0.5..0.8 and the UI angles
                // are updated in degrees.
                double dAngleDif = dAngle - m_dDragOld_MouseAtAngle;
                m_dBeginAngle = m_dDragOld_BeginAngle + dAngleDif;
                m_dEndAngle = m_dDragOld_EndAngle + dAngleDif;
                m_dBeginAngleUI = MathRoutines.RadiansAsDegrees(m_dBeginAngle);
                m_dEndAngleUI = MathRoutines.RadiansAsDegrees(m_dEndAngle);
                m_bFireUserInteractiveEvent = true;

            }
            else if (m_eInteraction == InteractionState.Release && !m_bMouseOverItem)
            {
                m_eInteraction = InteractionState.Idle;
            }
            if (!shiftPressed)
                SetProperCursor();
            if (m_eInteractionPrev != m_eInteraction)
                m_bFireUserInteractiveEvent = true;

            // True only when the interaction state changed during this call.
            return m_eInteractionPrev != m_eInteraction;
        }

        internal void FinishInteraction()
        {
            m_eInteraction = InteractionState.Idle;
        }

        /// <summary>
        /// Hit test done in axis value space. The pixel is turned into an angle and an amplitude,
        /// then checked against the amplitude range and the angular span. The span may wrap past 2π
        /// or run backwards (begin greater than end).
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            if (m_axisPolar == null || !m_bVisible)
                return false;
            if(useDIP)
                UserInteractiveObject.DipToPixels(ref x, ref y);

            double angle = 0, amplitude = 0;
            m_axisPolar.CoordToValue(x, y, m_axisPolar.m_dGridDiameterMax / 2, out angle, out amplitude, false);
            
            // With InnerCircle clipping, points inside the axis's inner circle never hit. The test
            // uses the minimum amplitude, or the maximum when amplitudes are reversed.
            if ((m_CenterClipping == CenterClipping.InnerCircle && !m_axisPolar.m_bAmplitudeReversed && amplitude < m_axisPolar.m_dMinAmplitude) ||
                (m_CenterClipping == CenterClipping.InnerCircle && m_axisPolar.m_bAmplitudeReversed && amplitude > m_axisPolar.m_dMaxAmplitude))
                return false;

            bool isInAmplitudeRange = (m_dMinAmplitude <= amplitude && amplitude <= m_dMaxAmplitude);

            // A span within the tolerance of a full turn in either direction covers every angle,
            // so only the amplitude decides.
            if (m_dEndAngle - m_dBeginAngle >= Math.PI * 2 - m_dRoundingAccuracy || m_dEndAngle - m_dBeginAngle <= -Math.PI * 2 + m_dRoundingAccuracy)
                return isInAmplitudeRange;
               

            // C# % keeps the sign of the dividend, so negative results are moved up by 2π.
            // Example: -30° = -0.5236 rad becomes 5.7596.
            double dCircleLow = (m_dBeginAngle) % (Math.PI * 2);
            double dCircleHigh = (m_dEndAngle) % (Math.PI * 2);

            dCircleLow = dCircleLow < 0 ? dCircleLow + Math.PI * 2 : dCircleLow;
            dCircleHigh = dCircleHigh < 0 ? dCircleHigh + Math.PI * 2 : dCircleHigh;

            double dAngleHere = angle;

            double dAngleLowerBoundUI = m_dBeginAngleUI;
            double dAngleUpperBoundUI = m_dEndAngleUI;

            // The bounds wrapped past zero. Example: begin 350°, end 370° give low ≈ 6.109 and
            // high ≈ 0.175. The three tests below together accept angle ≥ low or angle ≤ high.
            if (dCircleHigh < dCircleLow)
            {
                if (dAngleLowerBoundUI < dAngleUpperBoundUI)
                {
                    if (isInAmplitudeRange)
                    {
                        if (dCircleLow <= dAngleHere && dAngleHere <= dCircleHigh)
                            return true;
                        if (dCircleLow <= dAngleHere && dAngleHere >= dCircleHigh)
                            return true;
                        return (dCircleLow >= dAngleHere && dAngleHere <= dCircleHigh);
                    }
                    return false;
                }
                // Begin is greater than end, so the sector runs backwards. Only angles between
                // high and low are accepted.
                return isInAmplitudeRange && (dCircleLow >= dAngleHere && dAngleHere >= dCircleHigh);
            }
            // Bounds look ordered but the UI angles run backwards. Example: begin 30°, end -30°
            // give low ≈ 0.524 and high ≈ 5.760, and the tests accept angle ≤ low or angle ≥ high,
            // which is the arc through 0.
            if (dAngleLowerBoundUI > dAngleUpperBoundUI)
            {
                if (isInAmplitudeRange)
                {
                    if (dCircleLow >= dAngleHere && dAngleHere >= dCircleHigh)
                        return true;
                    if (dCircleLow >= dAngleHere && dAngleHere <= dCircleHigh)
                        return true;
                    return (dCircleLow <= dAngleHere && dAngleHere >= dCircleHigh);
                }
                return false;
            }
            // Plain case: low ≤ angle ≤ high.
            return (isInAmplitudeRange && dCircleLow <= dAngleHere && dAngleHere <= dCircleHigh);
        }
     

        /// <summary>
        /// Rebuilds fill and border draw data and the title anchor from the current angles,
        /// amplitudes, clipping and border settings. It stops without clearing m_bNeedDrawData when
        /// there is no axis or chart, or when the grid is under 1 pixel across.
        /// </summary>
        internal void DrawSectorData()
        {
            if (m_axisPolar == null || m_Chart==null)
                return;
            
            if (m_axisPolar.m_dGridDiameterMax < 1)
                return;
            m_pointFloatCenter = m_axisPolar.Center;
            double dRadiusPixHalf = m_axisPolar.m_dGridDiameterMax / 2;


            //Init values
            double dAmplMin = 0, dAmplMax = 0;
            double first_pres_x, second_pres_x;
            double dAngleFrom = m_dBeginAngle, dAngleTo = m_dEndAngle;
            double dRadiusOut = 0, dRadiusIn = 0;
            double dAngleOut, dAngleIn;
            double dRingWidth;
            double dBorderWidth = m_lineStyleBorder.m_dWidth;

            //Calculate values
            if (m_axisPolar != null)
            {
                double dMinM, dMaxM;
                m_axisPolar.GetValueToCoordConversionValues(out dMinM, out dMaxM);

                // With reversed amplitudes the roles swap: dAmplMin is taken from the sector's
                // maximum amplitude and dAmplMax from its minimum. InnerCircle caps both at the
                // axis maximum; Center caps them using a value built from half the grid diameter
                // and the conversion factor dMaxM; any other mode uses the raw amplitudes.
                if (m_axisPolar.m_bAmplitudeReversed)
                {
                    if (m_CenterClipping == CenterClipping.InnerCircle)
                    {
                        dAmplMin = Math.Min(m_dMaxAmplitude, m_axisPolar.m_dMaxAmplitude);
                        dAmplMax = Math.Min(m_dMinAmplitude, m_axisPolar.m_dMaxAmplitude);
                    }
                    else
                    {
                        if (m_CenterClipping == CenterClipping.Center)
                        {
                            dAmplMin = Math.Min(m_dMaxAmplitude, (dRadiusPixHalf / dMaxM + m_axisPolar.m_dMinAmplitude));
                            dAmplMax = Math.Min(m_dMinAmplitude,  (dRadiusPixHalf / dMaxM + m_axisPolar.m_dMinAmplitude));
                        }
                        else
                        {
                            dAmplMin =  m_dMaxAmplitude;
                            dAmplMax = m_dMinAmplitude;
                        }
                    }
                   
                }
                else
                {
                    // Normal direction: InnerCircle raises both bounds to at least the axis
                    // minimum, and Center raises them using the value from half the grid diameter
                    // and -dMaxM. Any other mode uses the raw amplitudes.
                    if (m_CenterClipping == CenterClipping.InnerCircle)
                    {
                        dAmplMin = Math.Max(m_dMinAmplitude, m_axisPolar.m_dMinAmplitude);
                        dAmplMax = Math.Max(m_dMaxAmplitude, m_axisPolar.m_dMinAmplitude);
                    }
                    else
                    {
                        if (m_CenterClipping == CenterClipping.Center)
                        {
                            dAmplMin = Math.Max(m_dMinAmplitude, (dRadiusPixHalf / -dMaxM + m_axisPolar.m_dMaxAmplitude));
                            dAmplMax = Math.Max(m_dMaxAmplitude, (dRadiusPixHalf / -dMaxM + m_axisPolar.m_dMaxAmplitude));
                        }
                        else
                        {
                            dAmplMin =  m_dMinAmplitude;
                            dAmplMax =  m_dMaxAmplitude;
                        }
                    }
                        
                }

                // Pixel radii are distances from the axis center to the converted points.
                // dRadiusOut comes from dAmplMin and dRadiusIn from dAmplMax.
                dRadiusOut = m_pointFloatCenter.DistanceTo(m_axisPolar.ValueToCoord(m_dBeginAngle, dAmplMin, false));
                dRadiusIn = m_pointFloatCenter.DistanceTo(m_axisPolar.ValueToCoord(m_dEndAngle, dAmplMax, false));
            }


            // Calculate extra width for border.
            dAngleOut = 0;
            dAngleIn = 0;
            // The border is adjusted only when its width is positive and the amplitude guards
            // below hold. Inner moves the edges inward by half the width and narrows the span by
            // atan(half width / radius); Outer does the reverse. Example: width 2 at radius 100
            // gives atan(0.01) ≈ 0.01 rad per side. Center and None leave the shape as it is.
            if (dBorderWidth > 0)
            {
                if (m_axisPolar.m_bAmplitudeReversed || !(m_dMaxAmplitude < dAmplMin))
                {
                    if (!m_axisPolar.m_bAmplitudeReversed || !(m_dMinAmplitude > dAmplMin))
                    {
                        switch (m_edgeStyle)
                        {
                            case BorderStyle.Inner:
                                dRadiusOut += dBorderWidth / 2;
                                dRadiusIn -= dBorderWidth / 2;
                                dAngleOut = Math.Atan(dBorderWidth / 2 / dRadiusOut);
                                dAngleIn = Math.Atan(dBorderWidth / 2 / dRadiusIn);
                                break;
                            case BorderStyle.Outer:
                                dRadiusOut -= dBorderWidth / 2;
                                dRadiusIn += dBorderWidth / 2;
                                dAngleOut = -Math.Atan(dBorderWidth / 2 / dRadiusOut);
                                dAngleIn = -Math.Atan(dBorderWidth / 2 / dRadiusIn);
                                break;
                        }
                    }
                }
            }


            // A reversed angular axis negates the angles. Both directions then add the axis's
            // rendered start angle.
            if (m_axisPolar.m_bReversed)
            {
                dAngleFrom = -m_dBeginAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad;
                dAngleTo = -m_dEndAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad;
            }
            else
            {
                dAngleFrom = m_dBeginAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad;
                dAngleTo = m_dEndAngle + m_axisPolar.m_dAngularAxisRenderedAngleRad;
            }

            // The engine expects from ≤ to. Example: 0.2 and 0.5 on a reversed axis with offset 0
            // become -0.2 and -0.5, then are swapped to -0.5 and -0.2.
            if (dAngleTo < dAngleFrom)
            {
                double dTemp = dAngleFrom;
                dAngleFrom = dAngleTo;
                dAngleTo = dTemp;
            }

            RenderingDefinitions.PointFloat[] pointRd = null;


            #region | ** Create geometry for the sector (without border) ** |

            ColorRD colorFill = m_fill.m_color;
            // During any interaction the fill color is replaced. Blink bumps a chart-wide counter
            // and uses the chart's color; Simple uses the default highlight color.
            if (m_eInteraction != InteractionState.Idle)
            {

                if (m_mouseHighlight == Highlight.Blink)
                {
                    m_Chart.lmtcq++;
                    colorFill = m_Chart.lmtby;
                }
                else if (m_mouseHighlight == Highlight.Simple)
                {
                    colorFill = ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient);
                }

            }
            // The old border handle is released before the fill is rebuilt, because the border is
            // rebuilt from the new fill outline.
            dInt.DisposeAndNull(ref m_intPtrBorder);

            // The axis returns the ring radii, clipped when m_bClipInsideGraph is set. A width
            // slightly below zero, within the tolerance, is still drawn.
            m_axisPolar.RadiusAsRelAmplitudeRange(out second_pres_x, out first_pres_x, dRadiusOut, dRadiusIn, m_bClipInsideGraph);
            dRingWidth = first_pres_x - second_pres_x;
            if (dRingWidth >= -m_dRoundingAccuracy)
            {
                // The outer radius was changed by clipping. The first call builds the unclipped
                // ring so pointRd holds the full outline for the border, and its rectangle goes
                // into a throwaway variable. The second call builds the clipped fill and the
                // bounding rectangle m_rectangleRD.
                if (m_bClipInsideGraph && first_pres_x != dRadiusIn)
                {

                    RectangleRD recTemp = new RectangleRD();
                    m_Chart.m_rd.MakeCircleSectorDrawData(m_pointFloatCenter, dAngleFrom, dAngleTo, dAngleOut, dAngleIn, dRadiusIn, colorFill, colorFill,
                        dRadiusIn - dRadiusOut, ref pointRd, ref recTemp, ref m_intPtrFill);


                    RenderingDefinitions.PointFloat[] tempArray = null;
                    m_Chart.m_rd.MakeCircleSectorDrawData(m_pointFloatCenter, dAngleFrom, dAngleTo, dAngleOut, dAngleIn, first_pres_x, colorFill, colorFill,
                       dRingWidth, ref tempArray, ref m_rectangleRD, ref m_intPtrFill);

                }
                else
                    m_Chart.m_rd.MakeCircleSectorDrawData(m_pointFloatCenter, dAngleFrom, dAngleTo, dAngleOut, dAngleIn, first_pres_x, colorFill ,colorFill,
                        dRingWidth, ref pointRd, ref m_rectangleRD, ref m_intPtrFill);
            }
            #endregion


            // A border is made only when outline points exist, the width is positive, a style
            // other than None is chosen, and the same amplitude guards as the border adjustment
            // pass. Otherwise the handle stays null.
            if ((pointRd != null) && (dBorderWidth > 0))
            {
                if (m_edgeStyle != BorderStyle.None)
                {
                    if (m_axisPolar.m_bAmplitudeReversed || !(m_dMaxAmplitude < dAmplMin))
                    {
                        if (!m_axisPolar.m_bAmplitudeReversed || !(m_dMinAmplitude > dAmplMin))
                        {
                            // Opened path in same points which were in closed path because mitered joins can not be knew if it is opened or close

                            m_intPtrBorder = m_Chart.m_rd.MakeLineDrawData(pointRd, false, (float)dBorderWidth, 
                              ChartExtensions.ToLineDash(m_lineStyleBorder.m_enumPattern), 
                              m_lineStyleBorder.m_iPatternScale, (ElvaRo.RenderingDefinitions.LineAntialias)m_lineStyleBorder.m_enumAntiAliasing,
                              m_lineStyleBorder.natja.ToArgb(), m_lineStyleBorder.natjn, true, false, true);
                        }
                        else // Sector amplitudes are completely out of graph
                            m_intPtrBorder = null;
                    }
                    else // Sector amplitudes are completely out of graph
                        m_intPtrBorder = null;
                }
                else
                {
                    m_intPtrBorder = null;
                }
            }
            else
            {
                m_intPtrBorder = null;
            }

            //Angle to point X at text area margin
            double a1 = (dAngleFrom + (dAngleTo - dAngleFrom) / 2) % (Math.PI * 2);
            RectangleRD rec = m_Chart.lmtgt(m_title.m_strTitleText, m_title.m_font);
            
            float addX = 0, addY = 0;
            // Moves out from the center by the title's percentage of dRadiusIn. Y is subtracted
            // because screen y grows downward. Example: center (200,200), dRadiusIn 100, 50 %, a1
            // = 0 gives (250,200); a 40-pixel-wide text then adds 20, giving x 270.
            addX = m_pointFloatCenter.X + (int)(dRadiusIn * m_title.m_iRadialOffsetPercentage / 100.0 * Math.Cos(a1));
            addY = m_pointFloatCenter.Y - (int)(dRadiusIn * m_title.m_iRadialOffsetPercentage / 100.0 * Math.Sin(a1));
            if (a1 < 0)
                a1 += 2 * Math.PI;
            addX += (int)(Math.Cos(a1) * rec.Width / 2);
            addY -= (int)(Math.Sin(a1) * rec.Height / 2);
            m_pointFloatTitleCorner = new PointFloat(addX, addY);
            m_pointFloatTitleCorner.X += m_title.m_pointOffset.X;
            m_pointFloatTitleCorner.Y += m_title.m_pointOffset.Y;

            // Cleared only after a full rebuild, so any early return above leaves the sector
            // marked for another try.
            m_bNeedDrawData = false;
        }
        /// <summary>
        /// Changes visibility without a change notification, unlike the Visible property.
        /// </summary>
        void IVisible.SetVisible(bool value)
        {
            if (value != m_bVisible)
            {
                m_bVisible = value;
            }
        }

        bool IVisible.IsVisible
        {
            get { return m_bVisible; }
        }

        bool ILegendBoxItem.IsValid
        {
            // A sector counts as valid for the legend only while it has an axis.
            get { return m_axisPolar != null; }
        }
        bool ILegendBoxItem.IsShownInLegendBox
        {
            get { return m_bShowInLegendBox; }
        }
        bool ILegendBoxItem.IsVisible
        {
            get { return m_bVisible; }
        }



        bool ILegendBoxItem.RenderWithScale
        {
            get { return false; }
        }

        bool ILegendBoxItem.IsHighlighted
        {
            get { return IsHighlighted(); }
        }
        int ILegendBoxItem.LegendBoxIndex
        {
            // Always 0 for sectors.
            get { return 0; }
        }

        BorderedFilledTitle ILegendBoxItem.Title
        {
            get { return m_title; }
        }

        BorderedFilledTitle ILegendBoxItem.YAxisUnits
        {
            get
            {
                // Units come from the axis: null for the units title and an empty string for the
                // text when no axis is assigned.
                if (m_axisPolar == null)
                    return null;
                return m_axisPolar.m_units;
            }
        }

        string ILegendBoxItem.UnitsText
        {
            get
            {
                if (m_axisPolar == null)
                    return string.Empty;
                return m_axisPolar.m_units.m_strTitleText;
            }
        }

        /// <summary>
        /// A sector has no palette, contour, tone or wireframe, so these members return null,
        /// false, 0 or defaults.
        /// </summary>
        ValueRangePalette ILegendBoxItem.Palette
        {
            get { return null; }
        }

        bool ILegendBoxItem.IsPaletted
        {
            get { return false; }
        }

        ColorRD ILegendBoxItem.ContourLineColor
        {
            get { return default(ColorRD); }
        }

        ColorRD ILegendBoxItem.ToneColor
        {
            get { return default(ColorRD); }
        }

        double ILegendBoxItem.ContourLineWidth
        {
            get { return 0; }
        }

        SurfaceFillStyle ILegendBoxItem.SurfaceFillStyle
        {
            get { return default(SurfaceFillStyle); }
        }

        UserInteractiveObject.InteractionState ILegendBoxItem.InteractionState
        {
            get { return m_eInteraction; }
        }

        bool ILegendBoxItem.HasWireframeEnabled
        {
            get { return false; }
        }

        SurfaceWireframeType3D ILegendBoxItem.WireframeType3D
        {
            get { return default(SurfaceWireframeType3D); }
        }

        double ILegendBoxItem.WireframeLineWidth
        {
            get { return 0; }
        }

        ColorRD ILegendBoxItem.WireframeLineColor
        {
            get { return default(ColorRD); }
        }

        LinePattern ILegendBoxItem.WireframeLinePattern
        {
            get { return default(LinePattern); }
        }

        /// <summary>
        /// These store the rectangles the legend box assigned, for later hit testing. Only the
        /// check-box setter checks for a missing legend object.
        /// </summary>
        void ILegendBoxItem.whdew(RectangleRD rec)
        {
            m_legendBoxObject.m_rectColorBox = rec;
        }
        void ILegendBoxItem.whdeu(RectangleRD rec)
        {
            m_legendBoxObject.m_rectTitle = rec;
        }
        void ILegendBoxItem.whdev(RectangleRD rec)
        {
            if (m_legendBoxObject != null)
                m_legendBoxObject.m_rectCheckBox = rec;
        }
        /// <summary>
        /// Draws the legend icon. The cached icon fill is rebuilt from m_fill when it is missing or
        /// bDirtyLook is set, and bitmap fills are stretched. The icon rectangle is centered
        /// vertically on y1, drawn only when the legend check passes (it may adjust rec), and inset
        /// by 3 pixels on each side.
        /// </summary>
        void ILegendBoxItem.whdex(int x1, int y1, int width, int height, bool bDirtyLook, IRenderingEngine rd, LegendBoxBase legendBase)
        {

            if ((m_fillLegendIcon == null) | bDirtyLook)
            {
                if (m_fillLegendIcon != null)
                    m_fillLegendIcon.Dispose();
                m_fillLegendIcon = Fill.HandleFill(m_fill, true);
                
                if (m_fillLegendIcon.m_enumStyle == RectFillStyle.Bitmap)
                    m_fillLegendIcon.m_bitmapFill.m_enumLayout = BitmapFillLayout.Stretch;
            }
            
            RectangleRD rec = new RectangleRD(x1, y1 - height / 2, width, height);


            if (LightningChart.ibiqq(legendBase, ref rec, false))
            {
                m_Chart.ibivn(new RectangleRD(x1 + 3, (int)rec.Y, width - 6, height), m_fillLegendIcon, true, rec, false, false);
            }
        }
        void ILegendBoxItem.whdey(int x1, int y1, int width, int height, gtawf halign, LegendBoxBase legendBase)
        {
        }
        
        #endregion

        #region | ** Helpers ** |

        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public override string ToString()
        {
            return "";
        }
        #endregion Helpers



        #region API
        
        
        /// <summary>
        /// Border location relative to sector edge.
        /// </summary>
        [Description("Border location relative to sector edge.")]
        public BorderStyle BorderLocation
        {
            get { return m_edgeStyle; }
            // Bit 32 is passed as the action code, as for the other shape settings.
            set { m_edgeStyle = value; ExecPropertyChanged(this, this, 32u, ""); }
        }


        /// <summary>
        /// Index of polar axis assigned to this series.
        /// </summary>
        [Description("Index of polar axis assigned to this series.")]
        public int AssignPolarAxisIndex
        {
            get { return m_iAssignPolarAxisIndex; }
            // Applied only while the sector has a parent. -1 removes the axis, any other value
            // outside the list throws, and a change notification is sent only when the axis
            // instance actually changes. The stored index ends as -1 whenever no axis is held.
            set
            {
                if (m_Parent != null)
                {
                    AxisPolar axisPrev = m_axisPolar;
                    if (value == -1)
                        m_axisPolar = null;
                    else if (value >= 0 && value < m_Chart.m_viewPolar.m_listAxesPolar.Count)
                        m_axisPolar = m_Chart.m_viewPolar.m_listAxesPolar[value];
                    else
                    {
                        throw (new Exception(Localization.Strings.PolarView_IndexError));
                    }
                    if (m_axisPolar != axisPrev)
                        ExecPropertyChanged(this, this, 32u | 64u, "");
                    m_iAssignPolarAxisIndex = m_axisPolar != null ? value : -1;
                }
            }
        }

        /// <summary>
        /// Sector title.
        /// </summary>
        [Description("Sector title.")]
        public PolarSectorTitle Title
        {
            get { return m_title; }
            // The title uses action code 0, while fill uses 32 and 64 and the border style uses
            // 32.
            set { Title_DataChanged(value); ExecPropertyChanged(this, this, 0, ""); }
        }

        /// <summary>
        /// Fill.
        /// </summary>
        [Description("Fill.")]
        public Fill Fill
        {
            get { return m_fill; }
            set { Fill_DataChanged(value); ExecPropertyChanged(this, this, 64u | 32u, ""); }
        }

        /// <summary>
        /// Borderline style.
        /// </summary>
        [Description("Borderline style.")]
        public LineStyle BorderlineStyle
        {
            get { return m_lineStyleBorder; }
            set { LineStyle_DataChanged(value); ExecPropertyChanged(this, this, 32u, ""); }
        }

        /// <summary>
        /// Sector begin angle.
        /// </summary>
        [Description("Sector begin angle.")]
        public double BeginAngle
        {
            get { return m_dBeginAngleUI; }
            // Value in degrees, with the radian copy derived from it. Example: 90 stores π/2 ≈
            // 1.5708.
            set
            {
                m_dBeginAngleUI = value;
                m_dBeginAngle = MathRoutines.DegreesAsRadians(value);
                ExecPropertyChanged(this, this, 32u, ""); 

            }
        }

        /// <summary>
        /// Sector end angle.
        /// </summary>
        [Description("Sector end angle.")]
        public double EndAngle
        {
            get { return m_dEndAngleUI; }
            set
            {
                m_dEndAngleUI = value;
                m_dEndAngle = MathRoutines.DegreesAsRadians(value);
                ExecPropertyChanged(this, this, 32u, ""); 
            }

        }

        /// <summary>
        /// Sector min amplitude.
        /// </summary>
        [Description("Sector min amplitude.")]
        public double MinAmplitude
        {
            get { return m_dMinAmplitude; }
            set { m_dMinAmplitude = value; ExecPropertyChanged(this, this, 32u, ""); }
        }

        /// <summary>
        /// Sector max amplitude.
        /// </summary>
        [Description("Sector max amplitude.")]
        public double MaxAmplitude
        {
            get { return m_dMaxAmplitude; }
            set { m_dMaxAmplitude = value; ExecPropertyChanged(this, this, 32u, ""); }
        }

        /// <summary>
        /// Is the sector behind series or on front of it.
        /// </summary>
        [Description("Is the sector behind series or on front of it.")]
        public bool Behind
        {
            get { return m_bIsBehind; }
            set { m_bIsBehind = value; ExecPropertyChanged(this, this, 0, ""); }
        }

        /// <summary>
        /// Is the series visible.
        /// </summary>
        [Description("Is the series visible.")]
        public bool Visible
        {
            get { return m_bVisible; }
            set { m_bVisible = value; ExecPropertyChanged(this, this, 0, ""); }
        }

        /// <summary>
        /// Enlists the series title text in Legend box of the chart.
        /// </summary>
        [Description("Enlists the series title text in Legend box of the chart.")]
        public bool ShowInLegendBox
        {
            get { return m_bShowInLegendBox; }
            // Legend membership changes notify with Repaint.Series instead of a raw bit code.
            set { m_bShowInLegendBox = value; ExecPropertyChanged(this, this, Repaint.Series, ""); }
        }

        /// <summary>
        /// Defines if the sector is drawn outside the main chart circle.
        /// </summary>
        [Description("Defines if the sector is drawn outside the main chart circle.")]
        public bool ClipInsideGraph
        {
            get { return m_bClipInsideGraph; }
            set
            {
                // Notifies only when the helper reports a real change. The helper has already
                // marked the geometry dirty.
                if (ClipInsideGraph_Changed(value))
                    ExecPropertyChanged(this, this, 0, "");
            }

        }

        /// <summary>
        /// Defines how the sector should be clipped at the center of the graph.
        /// </summary>
        [Description("Defines how the sector should be clipped at the center of the graph.")]
        public CenterClipping CenterClipping
        {
            get { return m_CenterClipping; }
            set
            {
                if (CenterClipping_Changed(value))
                    ExecPropertyChanged(this, this, 0, "");
            }

        }

        /// <summary>
        /// Series index in LegendBox
        /// </summary>
        [Description("Series index in LegendBox")]
        [DefaultValue(-1)]
        public int LegendBoxOrderIndex
        {
            get { return m_iLegendBoxOrderIndex; }
            // The legend box is refreshed before the change notification. This uses m_Chart
            // directly, so it expects the sector to be attached to a chart.
            set { m_iLegendBoxOrderIndex = value; m_Chart.m_viewPolar.m_legendBox.xychl(); ExecPropertyChanged(this, this, Repaint.Series, ""); }
        }


        #endregion API
    }
}
