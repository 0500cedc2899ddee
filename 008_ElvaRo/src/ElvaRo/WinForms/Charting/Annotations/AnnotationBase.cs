/*
 * Builds, caches and hit-tests the drawing of a chart annotation: a text body (rectangle, rounded
 * rectangle, ellipse or triangle) placed at a location, shifted by an anchor and rotated, and
 * optionally joined to a target point by an arrow or a callout wedge. Subclasses supply the
 * target, location and size through the abstract members. pabll and pablm turn them into draw data
 * through the chart's m_rd engine, while pablz and pabma build DrawDataGdi paths through
 * m_Chart.lmtlq. Every build keeps separate results for sweep page 0 and page 1. IsPositionOver,
 * DetectNibUnderPosition and ProcessUserInteraction read those cached corners, nibs and snapshots
 * to hit-test the annotation and to apply drags, resizes, rotations, anchor moves and target
 * moves. Child style objects belong to the annotation: the setters dispose a replaced child and
 * reparent the new one, and Dispose releases them all.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using ElvaRo.RenderingDefinitions;
using RD=ElvaRo.RenderingDefinitions;
using RInt=ElvaRo.RenderingEngine;
using RenderItem = ElvaRo.RenderingEngine.DrawData;
using RenderPath = ElvaRo.RenderingEngines.Gdi.DrawDataGdi;
using RenderCache = ElvaRo.RenderingDefinitions.BatchTextDrawItem;
using ConvertTools = ElvaRo.WinForms.Charting.ChartExtensions;
using GeometryTools = Tools2D;
using FreeReason = ElvaRo.Common.InternalEnums.FreeDrawDataReason;
using FontObject = ElvaRo.RenderingDefinitions.SharedFont;
using FontTools = global::LegendBoxLayout;
using NibShape = ElvaRo.RenderingDefinitions.PointShapeData;
using NibShapeStyle = ElvaRo.RenderingDefinitions.Shape;
using RenderAntialias = ElvaRo.RenderingDefinitions.LineAntialias;
using RenderArrowStyle = ElvaRo.RenderingDefinitions.ArrowStyle;
using InteractionSource = ElvaRo.Common.InternalEnums.PositionOverStatus;
using InteractionModifiers = ElvaRo.Common.InternalEnums.ModKeys;
using FontDefaults = gtaxp;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;
using PointColoringTarget = ElvaRo.WPF.BindableCharting.PointColoringTarget;

namespace ElvaRo.WinForms.Charting.Annotations
{
    /// <summary>
    /// Annotation base class.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Description("Annotation base class.")]
    [Serializable()]
    public abstract class AnnotationBase :
        DraggableObject,
        IDDContainer
    {
        /// <summary>
        /// X and Y axes that an XY annotation is assigned to (AnnotationXY sets them from its axis
        /// indices); null for the other annotations.
        /// </summary>
        [NonSerialized]
        internal ElvaRo.WinForms.Charting.Axes.AxisX natkp;
        [NonSerialized]
        internal ElvaRo.WinForms.Charting.Axes.AxisY natkq;
        // Other names for the Y axis and for ExecPropertyChanged(this, this, flags, info), used by
        // part of the code below.
        internal ElvaRo.WinForms.Charting.Axes.AxisY amzcq { get { return natkq; } set { natkq = value; } }
        internal void amxoy(uint flags, string info) { ExecPropertyChanged(this, this, flags, info); }

        // Hooks that the subclasses override; the base does nothing.
        internal virtual RD.SizeFloat angpw() { return default; }
        internal virtual RD.SizeFloat getRenderSizeGeneric() { return default; }
        internal virtual RD.SizeFloat GetSize() { return default; }

        /// <summary>
        /// Mode of the ongoing pointer operation, held in navfj. ProcessUserInteraction picks a
        /// mode when a press starts on a nib, its move branch dispatches on the mode, and ButtonUp
        /// returns it to hkqpp. SetProperCursor also reads it to choose the cursor.
        /// </summary>
        internal enum shtrq
        {
            /// <summary>
            /// Default, unknown or no user mode.
            /// </summary>
            hkqpp,
            /// <summary>
            /// Dragging annotation.
            /// </summary>
            hkqpq,
            /// <summary>
            /// Dragging anchor.
            /// </summary>
            hkqpr,
            /// <summary>
            /// Resizing.
            /// </summary>
            hkqps,
            /// <summary>
            /// Rotating.
            /// </summary>
            hkqpt,
            /// <summary>
            /// Dragging the target.
            /// </summary>
            hkqpu,
        }

        /// <summary>
        /// Single flag bit that ChangeOrder sends through ExecPropertyChanged; the requested
        /// OrderChangeAction travels as its name in the info text.
        /// </summary>
        private const uint ChangeOrderFlag = 8192u;
        /// <summary>
        /// Single flag bit ORed into the ExecPropertyChanged flags whenever a user-interaction
        /// event handler or ywnjx/ywnjy sets cancelRendering to true; a plain change sends no
        /// flags.
        /// </summary>
        private const uint CancelRenderingFlag = 32768u;

        /// <summary>
        /// The delegate to use for handlers that receive the AnchorAdjustedByUser event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the AnchorAdjustedByUser event.")]
        public delegate void AnchorAdjustedByUserEventHandler(object sender, AnchorAdjustedByUserEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the LocationRelativeOffsetChangedByUser event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the LocationRelativeOffsetChangedByUser event.")]
        public delegate void LocationRelativeOffsetChangedByUserEventHandler(object sender, LocationRelativeOffsetChangedByUserEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the LocationScreenCoordinatesChangedByUser event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the LocationScreenCoordinatesChangedByUser event.")]
        public delegate void LocationScreenCoordinatesChangedByUserEventHandler(object sender, LocationScreenCoordinatesChangedByUserEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the RotatedByUser event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the RotatedByUser event.")]
        public delegate void RotatedByUserEventHandler(object sender, RotatedByUserEventArgs e);

        /// <summary>
        /// Owner view given to the public constructor. The parameterless constructor leaves it
        /// null, and Dispose clears it.
        /// </summary>
        [NonSerialized]
        internal ElvaRo.WinForms.Charting.Views.ViewBase natpu;

        /// <summary>
        /// Arrow line draw data for sweep page 0. pablm copies m_arrowLine here after
        /// MakeLineAndArrowTips, and IsPositionOver hit-tests it as part of the body.
        /// </summary>
        [NonSerialized]
        internal RenderItem navej;

        /// <summary>
        /// Arrow line draw data for sweep page 1; it is the page-1 twin of navej and is filled by
        /// pablm when sweepPageIndex is 1.
        /// </summary>
        [NonSerialized]
        internal RenderItem navek;

        /// <summary>
        /// Begin-tip draw data of the arrow for page 0, copied from m_arrowBegin in pablm and
        /// hit-tested by IsPositionOver.
        /// </summary>
        [NonSerialized]
        internal RenderItem navel;

        /// <summary>
        /// Begin-tip draw data of the arrow for page 1, copied from m_arrowBegin when pablm builds
        /// page 1.
        /// </summary>
        [NonSerialized]
        internal RenderItem navem;

        /// <summary>
        /// End-tip draw data of the arrow for page 0, copied from m_arrowEnd in pablm.
        /// </summary>
        [NonSerialized]
        internal RenderItem naven;

        /// <summary>
        /// End-tip draw data of the arrow for page 1.
        /// </summary>
        [NonSerialized]
        internal RenderItem naveo;

        /// <summary>
        /// Border line draw data for page 0. pablm disposes the previous object when the builder
        /// hands back a different one, so only one border object lives per page.
        /// </summary>
        [NonSerialized]
        internal RenderItem naujt;

        /// <summary>
        /// Border line draw data for page 1, replaced in the same dispose-if-different way as
        /// naujt.
        /// </summary>
        [NonSerialized]
        internal RenderItem nauju;

        /// <summary>
        /// Extra draw item for page 0. pablm passes it by reference to pablx together with fill and
        /// border, then stores it back.
        /// </summary>
        [NonSerialized]
        internal RenderItem navep;

        /// <summary>
        /// Extra draw item for page 1, the twin of navep.
        /// </summary>
        [NonSerialized]
        internal RenderItem naveq;

        /// <summary>
        /// Fill triangles for page 0. The shadow for this page is made by shifting this object, and
        /// IsPositionOver tests it first.
        /// </summary>
        [NonSerialized]
        internal RenderItem naujr;

        /// <summary>
        /// Fill triangles for page 1. IsPositionOver also falls back to it on page 0 when every
        /// page-0 item is null.
        /// </summary>
        [NonSerialized]
        internal RenderItem naujs;

        /// <summary>
        /// Shadow draw data for page 0, produced by ShiftDrawData2D from the fill and offset by the
        /// shadow offset.
        /// </summary>
        [NonSerialized]
        internal RenderItem naver;

        /// <summary>
        /// Shadow draw data for page 1.
        /// </summary>
        [NonSerialized]
        internal RenderItem naves;

        /// <summary>
        /// Eight resize nibs for page 0. Entries 0 to 3 sit on the corners top-left, top-right,
        /// bottom-left and bottom-right. Entries 4 to 7 sit on the edge midpoints top, right,
        /// bottom and left. The resize switch in ProcessUserInteraction uses the same numbering.
        /// </summary>
        [NonSerialized]
        internal RenderItem[] navet;

        /// <summary>
        /// Eight resize nibs for page 1, numbered as in navet.
        /// </summary>
        [NonSerialized]
        internal RenderItem[] naveu;

        /// <summary>
        /// Rotate nib for page 0, drawn as a flag at the top-edge midpoint.
        /// </summary>
        [NonSerialized]
        internal RenderItem navev;

        /// <summary>
        /// Rotate nib for page 1.
        /// </summary>
        [NonSerialized]
        internal RenderItem navew;

        /// <summary>
        /// Anchor nib for page 0, a circle drawn at the location point.
        /// </summary>
        [NonSerialized]
        internal RenderItem navex;

        /// <summary>
        /// Anchor nib for page 1.
        /// </summary>
        [NonSerialized]
        internal RenderItem navey;

        /// <summary>
        /// Target nib for page 0, a cross drawn at the target point.
        /// </summary>
        [NonSerialized]
        internal RenderItem navez;

        /// <summary>
        /// Target nib for page 1.
        /// </summary>
        [NonSerialized]
        internal RenderItem navfa;

        /// <summary>
        /// The three path lists that m_Chart.lmtlq.dycls returns when pabma draws the arrow; navfc
        /// and navfd are the other two outputs of the same call. pabmw drops all three references.
        /// </summary>
        [NonSerialized]
        internal List<RenderPath> navfb;

        /// <summary>
        /// Second arrow path list returned by dycls in pabma.
        /// </summary>
        [NonSerialized]
        internal List<RenderPath> navfc;

        /// <summary>
        /// Third arrow path list returned by dycls in pabma.
        /// </summary>
        [NonSerialized]
        internal List<RenderPath> navfd;

        /// <summary>
        /// Border path built by one of the Create*Paths methods during pabma; it stays null when
        /// the border is hidden or the body is not drawn.
        /// </summary>
        [NonSerialized]
        internal RenderPath navfe;

        /// <summary>
        /// Fill path built by one of the Create*Paths methods. pabma copies its points, shifted by
        /// the shadow offset, to make navfg.
        /// </summary>
        [NonSerialized]
        internal RenderPath navff;

        /// <summary>
        /// Shadow path: the fill path's points moved by the shadow offset and built with the
        /// geometry color.
        /// </summary>
        [NonSerialized]
        internal RenderPath navfg;

        /// <summary>
        /// White line style of width 1, created in CreateBorderLineStyle with no owner and disposed
        /// along with the annotation.
        /// </summary>
        [NonSerialized]
        private LineStyle m_lineStyleHelper;

        // elements: 0=sweep page 0, 1=sweep page 1
        [NonSerialized]
        internal bool[] navfi = new bool[2];

        // resizing. -1 = no resizing ongoing
        [NonSerialized]
        internal int navfl = -1;

        /// <summary>
        /// Resize nib grabbed for the current drag, numbered 0 to 7 as in navet.
        /// DetectNibUnderPosition writes it only while m_enumInputWhat is 0, and ButtonUp resets it
        /// to -1. The resize branch in ProcessUserInteraction runs only when it is 0 or more.
        /// </summary>
        [NonSerialized]
        private int m_iResizeNibIndex = -1;

        /// <summary>
        /// Text batch items; Dispose disposes and clears them, and OnDeserialized recreates the
        /// empty list.
        /// </summary>
        [NonSerialized]
        internal List<RenderCache> navgu = new List<RenderCache>();

        /// <summary>
        /// ARGB value of green at alpha 100. It is passed as the color to every fill, shadow and
        /// path geometry builder in this class. Because it is non-serialized, OnDeserialized
        /// computes it again.
        /// </summary>
        [NonSerialized]
        private int m_iGeometryColor = RD.ColorRD.FromArgb(100, RD.ColorRD.Green).ToArgb();

        /// <summary>
        /// Current pointer mode; see shtrq.
        /// </summary>
        [NonSerialized]
        internal AnnotationBase.shtrq navfj;

        /// <summary>
        /// Used for angle calculation.
        /// </summary>
        [NonSerialized]
        internal double navfk;

        // internal drawing data for collisions
        [NonSerialized]
        internal RD.RectangleRD natzp = RD.RectangleRD.Empty;

        /// <summary>
        /// Latest hit result in shtrr terms. IsPositionOver and DetectNibUnderPosition write it,
        /// and ProcessUserInteraction and SetProperCursor read it to decide whether the pointer is
        /// on the anchor, a resize nib, the rotate nib, the target nib or the body.
        /// </summary>
        [NonSerialized]
        internal AnnotationBase.shtrr navfn;

        /// <summary>
        /// Page-0 body size captured at Selecting. Half of its width and height scales the resize
        /// deltas during the drag.
        /// </summary>
        [NonSerialized]
        internal RD.SizeFloat navfo;

        /// <summary>
        /// Page-1 body size captured at Selecting.
        /// </summary>
        [NonSerialized]
        internal RD.SizeFloat navfp;

        /// <summary>
        /// Page-0 location captured at Selecting. It is passed to svdgm both as location and as
        /// origin, and it is used as the reference for the anchor drag.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat navfq;

        /// <summary>
        /// Page-1 location captured at Selecting.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat navfr;

        /// <summary>
        /// Page-0 body center captured at Selecting. The resize projections are measured from it.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat navfs;

        /// <summary>
        /// Page-1 body center captured at Selecting.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat navft;

        /// <summary>
        /// Pointer position at Selecting. Resize, anchor and target moves subtract it so that
        /// grabbing a nib off its center does not make the shape jump.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat navfu;

        /// <summary>
        /// Anchor at Selecting, reported as OldAnchor in AnchorAdjustedByUser.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat navfv;

        /// <summary>
        /// Page-0 target captured at Selecting, used to compute the offset for a target drag.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat navfw;

        /// <summary>
        /// Page-1 target captured at Selecting.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat navfx;

        /// <summary>
        /// Page-0 text position after rotation, from ComputeAlignedPosition. IsPositionOver tests
        /// the text box against it.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat navfy;

        /// <summary>
        /// Page-1 text position after rotation. It starts at Single.MinValue in both coordinates
        /// until the first page-1 build.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat navfz;

        /// <summary>
        /// Page-0 text position before rotation, the second point IsInsideBox gets.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat navga;

        /// <summary>
        /// Page-1 text position before rotation.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat navgb;

        /// <summary>
        /// Page-0 body size from the latest build. The Size property returns it, and
        /// CreateRoundedRectanglePaths and CreateEllipsePaths take their dimensions from it.
        /// </summary>
        [NonSerialized]
        internal RD.SizeFloat navgc;

        /// <summary>
        /// Page-1 body size from the latest build.
        /// </summary>
        [NonSerialized]
        internal RD.SizeFloat navgd;

        /// <summary>
        /// Page-0 border bounds, copied from navgg at the end of pablm.
        /// </summary>
        [NonSerialized]
        internal RD.RectangleRD navge;

        /// <summary>
        /// Page-1 border bounds, copied from navgg.
        /// </summary>
        [NonSerialized]
        internal RD.RectangleRD navgf;

        /// <summary>
        /// Bounds written by UpdateBorderBounds during the latest build of either page.
        /// </summary>
        [NonSerialized]
        internal RD.RectangleRD navgg;

        /// <summary>
        /// Page-0 target from the latest build. CreateRoundedRectanglePaths reads its callout
        /// target from here.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat navgh;

        /// <summary>
        /// Page-1 target from the latest build.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat navgi;

        /// <summary>
        /// Page-0 location from the latest build. During rotation the pointer angle is measured
        /// around this point.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat navgj;

        /// <summary>
        /// Page-1 location from the latest build.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat navgk;

        /// <summary>
        /// Page-0 render size. It starts equal to the body size and grows in AdjustCalloutSize when
        /// a callout target lies beyond the body.
        /// </summary>
        [NonSerialized]
        internal RD.SizeFloat navgl;

        /// <summary>
        /// Page-1 render size.
        /// </summary>
        [NonSerialized]
        internal RD.SizeFloat navgm;

        /// <summary>
        /// Anchor in unit coordinates. Each build copies m_pnAnchor into it, and AdjustCalloutSize
        /// rescales it so that it keeps the same pixel position inside the enlarged render size.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat navgn;

        /// <summary>
        /// Page-0 corner points (top-left, top-right, bottom-left, bottom-right) after rounding in
        /// pablo.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat[] navgo;

        /// <summary>
        /// Page-1 corner points.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat[] navgp;

        /// <summary>
        /// Copy of navgo taken at Selecting. Drags read these frozen corners instead of the ones
        /// rebuilt while moving.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat[] navgq;

        /// <summary>
        /// Copy of navgp taken at Selecting.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat[] navgr;

        /// <summary>
        /// Page-0 body rectangle: the unrotated width and height, centered on the transformed body
        /// center.
        /// </summary>
        [NonSerialized]
        internal RD.RectangleRD navgs;

        /// <summary>
        /// Page-1 body rectangle, taken directly from rounded corners 0, 1 and 2.
        /// </summary>
        [NonSerialized]
        internal RD.RectangleRD navgt;

        /// <summary>
        /// Page-0 body center after the transform.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat navgv;

        /// <summary>
        /// Page-1 body center after the transform.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat navgw;

        /// <summary>
        /// Border fill created in Construct with a null owner as solid white; pablh frees its
        /// brushes and Dispose disposes it.
        /// </summary>
        internal Fill m_fillBorder;
        /// <summary>
        /// Width of each text row measured by pablk; rows that are empty or whitespace get 0.
        /// </summary>
        internal float[] m_fRowWidths;
        /// <summary>
        /// Tallest row height found by pablk, including its path-output corrector.
        /// </summary>
        internal float m_fRowHeight;
        /// <summary>
        /// Number of text rows from the last split in pablk.
        /// </summary>
        internal int m_iRowCount;
        /// <summary>
        /// Text rows split at any newline form. SetText and pabml reset it.
        /// </summary>
        internal string[] m_sRowStrings;

        /// <summary>
        /// Arrow line made by MakeLineAndArrowTips; pablm also stores the same object in navej or
        /// navek.
        /// </summary>
        [NonSerialized]
        private RenderItem m_arrowLine;

        /// <summary>
        /// Arrow begin tip made by MakeLineAndArrowTips, shared with navel or navem.
        /// </summary>
        [NonSerialized]
        private RenderItem m_arrowBegin;

        /// <summary>
        /// Arrow end tip made by MakeLineAndArrowTips, shared with naven or naveo.
        /// </summary>
        [NonSerialized]
        private RenderItem m_arrowEnd;

        /// <summary>
        /// Set at the end of Construct; a second Construct call throws.
        /// </summary>
        private bool m_bConstructed;

        #region variables

        /// <summary>
        /// Layout style. It selects the geometry builder and decides whether an arrow (pablq) and a
        /// body (pabmx) are drawn.
        /// </summary>
        internal AnnotationStyle m_style = AnnotationStyle.RectangleArrow;
        internal AnnotationNibStyle m_nibStyle;
        /// <summary>
        /// Anchor as fractions of the body size. pablo subtracts anchor × size before rotating, so
        /// the anchored point lands exactly on the location. (0.5, 0.5) is the center and (0, 0)
        /// the top-left corner.
        /// </summary>
        internal PointDoubleXY m_pnAnchor;
        internal PointDoubleXY m_pnLocationScreenCoords;
        /// <summary>
        /// Tells drags which value to change: axis values through MoveValueLocationByUser or
        /// AdjustLocationAxisValueByUser, m_pnLocationScreenCoords, or m_pnLocationRelativeOffset.
        /// </summary>
        internal CoordinateSystem m_locationCoordSystem;
        internal AnnotationTargetCoordinates m_targetCoordSystem = AnnotationTargetCoordinates.AxisValues;
        internal PointDoubleXY m_targetScreenCoord;
        /// <summary>
        /// Pixel offset of the location from the target, used when the location system is
        /// RelativeCoordinatesToTarget. Construct sets it to (0, -60).
        /// </summary>
        internal PointDoubleXY m_pnLocationRelativeOffset;
        internal AnnotationTextStyle m_textStyle;
        /// <summary>
        /// Body size in screen pixels; Construct starts it at 100 × 50.
        /// </summary>
        internal SizeDoubleXY m_sizeScreenCoords;

        /// <summary>
        /// Style of the arrow tip at the location end. The field defaults to the first enum value,
        /// but Construct sets it to Circle.
        /// </summary>
        internal ArrowStyle m_arrowStyleBegin;
        internal ArrowStyle m_arrowStyleEnd = ArrowStyle.Arrow;

        /// <summary>
        /// Width-to-height ratio of the end arrow. The ArrowEndAspectRatio setter clamps it to at
        /// least 1e-6 and keeps navhb equal to its square root.
        /// </summary>
        internal double m_dArrowEndAspectRatio = 1.0;

        /// <summary>
        /// Squareroot of <see cref="m_dArrowEndAspectRatio"/>. Precalculated value.
        /// </summary>
        [NonSerialized]
        internal double navhb = 1.0;

        /// <summary>
        /// End arrow scaling in width (perpendicular to line direction).
        /// </summary>
        internal float m_fArrowEndWidthMultiplicator = 1f;

        /// <summary>
        /// Begin arrow scaling in width (perpendicular to line direction).
        /// </summary>
        internal float m_fArrowBeginWidthMultiplicator = 1f;

        /// <summary>
        /// Body fill; Construct gives it a linear gradient from (255,255,192) to (255,128,0) at the
        /// requested alpha.
        /// </summary>
        internal Fill m_fill;
        internal Shadow m_shadow;
        internal LineStyle m_lineStyleBorder;
        /// <summary>
        /// Line style of the arrow; Construct sets it to width 3 with normal antialiasing.
        /// </summary>
        internal LineStyle m_lineStyleArrow;

        /// <summary>
        /// Permission flags for the four nib operations. pabmf builds a nib only when its flag is
        /// set, and the click handler selects the annotation only if resize, rotate or anchor
        /// adjust is allowed.
        /// </summary>
        internal bool m_bAllowRotateByMouse = true;
        internal bool m_bAllowAnchorAdjustByMouse = true;
        internal bool m_bAllowResizeByMouse = true;
        internal bool m_bAllowTargetMoveByMouse = true;
        /// <summary>
        /// Turns the border on or off. pablm also builds body geometry when this is true and
        /// drawBody is false, which is the case for the Arrow style.
        /// </summary>
        internal bool m_bBorderVisible = true;

        /// <summary>
        /// Rotation in degrees. pablo rotates by its negative, so on a y-down screen a positive
        /// angle turns the body counter-clockwise.
        /// </summary>
        internal double m_dAngle;
        /// <summary>
        /// Field default text; the public constructor replaces it with "Text".
        /// </summary>
        internal string m_strText = "Use AnnotationBase.Text to display this text. ";
        internal bool m_bLayerGrouping;

        /// <summary>
        /// Padding in pixels between the text and the body edge, used for text placement and by
        /// pabml's auto size.
        /// </summary>
        internal int m_iAutoSizePadding = 12;
        /// <summary>
        /// Corner radius for rounded styles. The builders clamp it to half the smaller side.
        /// </summary>
        internal int m_iCornerRoundRadius = 10;

        #endregion

        #region events

        /// <summary>
        /// Holder of a location whose X and Y pablz reads to recompute a screen location through
        /// natkp and natkq; pablz restores its values after pabmy.
        /// </summary>
        [NonSerialized]
        internal PointDoubleXY navhc;
        /// <summary>
        /// Second PointDoubleXY holder, created in Construct and OnDeserialized and disposed in
        /// Dispose.
        /// </summary>
        [NonSerialized]
        internal PointDoubleXY navhd;

        /// <summary>
        /// m_pnLocationScreenCoords captured at ButtonDown. Screen-coordinate drags add the mouse
        /// difference to it.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat navhe;
        /// <summary>
        /// m_pnLocationRelativeOffset captured at ButtonDown and refreshed at Selecting.
        /// Relative-offset drags add the mouse difference to it.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat navhf;
        /// <summary>
        /// Pointer angle in radians around the location when rotation starts.
        /// </summary>
        [NonSerialized]
        internal double navhg;
        /// <summary>
        /// m_dAngle when rotation starts; each move adds the pointer's angle change to it.
        /// </summary>
        [NonSerialized]
        internal double navhh;

        /// <summary>
        /// Handler list for AnchorAdjustedByUser, changed only through the lock-free add and remove
        /// accessors below.
        /// </summary>
        [NonSerialized]
        private AnchorAdjustedByUserEventHandler
            m_anchorAdjustedByUser;

        [NonSerialized]
        private LocationRelativeOffsetChangedByUserEventHandler
            m_locationRelativeOffsetChangedByUser;

        [NonSerialized]
        private LocationScreenCoordinatesChangedByUserEventHandler
            m_locationScreenCoordinatesChangedByUser;

        [NonSerialized]
        private RotatedByUserEventHandler
            m_rotatedByUser;

        /// <summary>
        /// Anchor has been adjusted by user.
        /// </summary>
        [Description("Anchor has been adjusted by user.")]
        public event AnchorAdjustedByUserEventHandler AnchorAdjustedByUser
        {
            // Reads the current list, builds a combined list, and publishes it only if the field
            // still holds the list it read; otherwise it retries. Concurrent subscribers therefore
            // never overwrite each other's handler.
            add
            {
                AnchorAdjustedByUserEventHandler oldHandler;
                AnchorAdjustedByUserEventHandler newHandler;
                do
                {
                    oldHandler = m_anchorAdjustedByUser;
                    newHandler = (AnchorAdjustedByUserEventHandler)System.Delegate.Combine(oldHandler, value);
                    // Ensure that the compare-and-swap operation succeeds.
                } while (System.Threading.Interlocked.CompareExchange(ref m_anchorAdjustedByUser, newHandler, oldHandler) != oldHandler);
            }
            // Same retry loop as add, but it removes the handler. Removing a handler that is not
            // in the list leaves the list as it was.
            remove
            {
                AnchorAdjustedByUserEventHandler oldHandler;
                AnchorAdjustedByUserEventHandler newHandler;
                do
                {
                    oldHandler = m_anchorAdjustedByUser;
                    newHandler = (AnchorAdjustedByUserEventHandler)System.Delegate.Remove(oldHandler, value);
                    // Ensure that the compare-and-swap operation succeeds.
                } while (System.Threading.Interlocked.CompareExchange(ref m_anchorAdjustedByUser, newHandler, oldHandler) != oldHandler);
            }
        }

        /// <summary>
        /// Location relative screen coordinate offset has been changed by user.
        /// </summary>
        [Description("Location relative screen coordinate offset has been changed by user.")]
        public event LocationRelativeOffsetChangedByUserEventHandler LocationRelativeOffsetChangedByUser
        {
            // Same lock-free combine-and-publish loop as AnchorAdjustedByUser.add.
            add
            {
                LocationRelativeOffsetChangedByUserEventHandler oldHandler;
                LocationRelativeOffsetChangedByUserEventHandler newHandler;
                do
                {
                    oldHandler = m_locationRelativeOffsetChangedByUser;
                    newHandler = (LocationRelativeOffsetChangedByUserEventHandler)System.Delegate.Combine(oldHandler, value);
                    // Ensure that the compare-and-swap operation succeeds.
                } while (System.Threading.Interlocked.CompareExchange(ref m_locationRelativeOffsetChangedByUser, newHandler, oldHandler) != oldHandler);
            }
            remove
            {
                LocationRelativeOffsetChangedByUserEventHandler oldHandler;
                LocationRelativeOffsetChangedByUserEventHandler newHandler;
                do
                {
                    oldHandler = m_locationRelativeOffsetChangedByUser;
                    newHandler = (LocationRelativeOffsetChangedByUserEventHandler)System.Delegate.Remove(oldHandler, value);
                    // Ensure that the compare-and-swap operation succeeds.
                } while (System.Threading.Interlocked.CompareExchange(ref m_locationRelativeOffsetChangedByUser, newHandler, oldHandler) != oldHandler);
            }
        }

        /// <summary>
        /// Location screen coordinates have been changed by user.
        /// </summary>
        [Description("Location screen coordinates have been changed by user.")]
        public event LocationScreenCoordinatesChangedByUserEventHandler LocationScreenCoordinatesChangedByUser
        {
            // Same lock-free combine-and-publish loop as the other event accessors.
            add
            {
                LocationScreenCoordinatesChangedByUserEventHandler oldHandler;
                LocationScreenCoordinatesChangedByUserEventHandler newHandler;
                do
                {
                    oldHandler = m_locationScreenCoordinatesChangedByUser;
                    newHandler = (LocationScreenCoordinatesChangedByUserEventHandler)System.Delegate.Combine(oldHandler, value);
                    // Ensure that the compare-and-swap operation succeeds.
                } while (System.Threading.Interlocked.CompareExchange(ref m_locationScreenCoordinatesChangedByUser, newHandler, oldHandler) != oldHandler);
            }
            remove
            {
                LocationScreenCoordinatesChangedByUserEventHandler oldHandler;
                LocationScreenCoordinatesChangedByUserEventHandler newHandler;
                do
                {
                    oldHandler = m_locationScreenCoordinatesChangedByUser;
                    newHandler = (LocationScreenCoordinatesChangedByUserEventHandler)System.Delegate.Remove(oldHandler, value);
                    // Ensure that the compare-and-swap operation succeeds.
                } while (System.Threading.Interlocked.CompareExchange(ref m_locationScreenCoordinatesChangedByUser, newHandler, oldHandler) != oldHandler);
            }
        }

        /// <summary>
        /// Annotation has been rotated by user.
        /// </summary>
        [Description("Annotation has been rotated by user.")]
        public event RotatedByUserEventHandler RotatedByUser
        {
            // Same lock-free combine-and-publish loop as the other event accessors.
            add
            {
                RotatedByUserEventHandler oldHandler;
                RotatedByUserEventHandler newHandler;
                do
                {
                    oldHandler = m_rotatedByUser;
                    newHandler = (RotatedByUserEventHandler)System.Delegate.Combine(oldHandler, value);
                    // Ensure that the compare-and-swap operation succeeds.
                } while (System.Threading.Interlocked.CompareExchange(ref m_rotatedByUser, newHandler, oldHandler) != oldHandler);
            }
            remove
            {
                RotatedByUserEventHandler oldHandler;
                RotatedByUserEventHandler newHandler;
                do
                {
                    oldHandler = m_rotatedByUser;
                    newHandler = (RotatedByUserEventHandler)System.Delegate.Remove(oldHandler, value);
                    // Ensure that the compare-and-swap operation succeeds.
                } while (System.Threading.Interlocked.CompareExchange(ref m_rotatedByUser, newHandler, oldHandler) != oldHandler);
            }
        }

        #endregion

        /// <summary>
        /// Target point in pixels for the given range and page. pabmy assigns it to target, and
        /// pabmx treats a NaN coordinate as "no arrow".
        /// </summary>
        internal abstract RD.PointFloat ywnjv(double rangeMin, double rangeMax, int sweepPageIndex = 0);
        /// <summary>
        /// Location point in pixels for the range and page, used by pabmy.
        /// </summary>
        internal abstract RD.PointFloat ywnjw(double rangeMin, double rangeMax, int sweepPageIndex = 0);
        /// <summary>
        /// Body size in pixels for the range and page, used by pabmy as both size and the starting
        /// render size.
        /// </summary>
        internal abstract RD.SizeFloat svdgl(double rangeMin, double rangeMax, int sweepPageIndex = 0);
        /// <summary>
        /// Called after a body drag in axis-value location mode; it may set cancelRendering, which
        /// adds CancelRenderingFlag.
        /// </summary>
        internal abstract void ywnjx(ref bool cancelRendering);
        /// <summary>
        /// Called after a target drag; it may set cancelRendering, which adds CancelRenderingFlag.
        /// </summary>
        internal abstract void ywnjy(ref bool cancelRendering);
        /// <summary>
        /// Applies a resize or an axis-bounded move. It gets the Selecting-time location, corners,
        /// size and center plus per-edge deltas, and resizing is false for plain drags of
        /// axis-bounded annotations.
        /// </summary>
        internal abstract void svdgm(RD.PointFloat location, RD.PointFloat[] corners, RD.SizeFloat size, RD.PointFloat center, RD.PointFloat origin, float deltaTop, float deltaRight, float deltaBottom, float deltaLeft, bool resizing = true);
        /// <summary>
        /// Condition that, for triangle styles, makes pablp force center and top text alignment.
        /// </summary>
        internal abstract bool ywnjz();

        /// <summary>
        /// Builds the child objects without an owner view; natpu stays null. Field initializers
        /// have already set the defaults.
        /// </summary>
        internal AnnotationBase()
        {
            Construct();
            return;
        }

        /// <summary>
        /// To create an annotation, use an instance of <see cref="T:ElvaRo.WinForms.Charting.ChartXY"/> class.
        /// For example: LightningChart lc = new LightningChart(); ... lc.ViewXY.Annotations.Add(new AnnotationXY(lc.ViewXY));
        /// </summary>
        /// <param name="owner">owner view.</param>
        public AnnotationBase(ElvaRo.WinForms.Charting.Views.ViewBase owner) :
            base(owner)
        {
            // The field initializers already produced these values; repeating them here leaves the
            // state the same as the parameterless constructor, except that m_strText becomes
            // "Text".
            navfi = new bool[2];
            navfl = -1;
            m_iResizeNibIndex = -1;
            navgu = new List<RenderCache>();
            m_iGeometryColor = RD.ColorRD.FromArgb(100, RD.ColorRD.Green).ToArgb();
            natzp = RD.RectangleRD.Empty;
            m_style = AnnotationStyle.RectangleArrow;
            m_targetCoordSystem = AnnotationTargetCoordinates.AxisValues;
            m_arrowStyleEnd = ArrowStyle.Arrow;
            m_dArrowEndAspectRatio = 1.0;
            navhb = 1.0;
            m_fArrowEndWidthMultiplicator = 1f;
            m_fArrowBeginWidthMultiplicator = 1f;
            m_bAllowRotateByMouse = true;
            m_bAllowAnchorAdjustByMouse = true;
            m_bAllowResizeByMouse = true;
            m_bAllowTargetMoveByMouse = true;
            m_bBorderVisible = true;
            m_strText = "Text";

            m_iAutoSizePadding = 12;
            m_iCornerRoundRadius = 10;

            // natpu must be set before Construct so that the owner is known once the children
            // exist.
            natpu = owner;
            Construct();
            return;
        }

        /// <summary>
        /// Creates every owned child and the cached point arrays. It must run exactly once per
        /// instance, which m_bConstructed enforces. The Create* helpers dispose any existing child
        /// first, so calling one again later is safe.
        /// </summary>
        private void Construct()
        {
            if (this.m_bConstructed)
            {
                throw new Exception("Logic error of code generation");
            }
            // Order of creation: size, location and anchor first, then fill, border, text, nib,
            // arrow and shadow styles. The relative offset and target come last, after the border
            // fill.
            CreateSizeScreenCoords();
            CreateLocationScreenCoords();
            CreateAnchor();
            CreateFill(255);
            CreateBorderLineStyle();
            CreateTextStyle();
            CreateNibStyle();
            CreateArrowLineStyle();
            // Begin tip is a circle and end tip an arrow, so the arrow reads from the location
            // toward the target.
            this.m_arrowStyleBegin = ArrowStyle.Circle;
            this.m_arrowStyleEnd = ArrowStyle.Arrow;
            CreateShadow();
            // AnyPosition allows both the anchor and target secondary drags, matching the default
            // true values of m_bAllowAnchorAdjustByMouse and m_bAllowTargetMoveByMouse.
            this.m_bAllowSecondaryDragging = SecondaryDragging.AnyPosition;
            navfy = default(RD.PointFloat);
            // navfz starts at Single.MinValue in both coordinates, while the other text positions
            // start at zero.
            navfz = new RD.PointFloat(Single.MinValue, Single.MinValue);
            navga = default(RD.PointFloat);
            navgb = default(RD.PointFloat);
            m_fillBorder = new Fill(null);
            ChartTools.AssignColor(ref this.m_fillBorder.m_color, RD.ColorRD.White, ref this.m_fillBorder.m_colorUI);
            this.m_fillBorder.m_enumStyle = RectFillStyle.ColorOnly;
            this.m_fillBorder.m_enumGradientFillType = GradientFill.Solid;
            CreateLocationRelativeOffset();
            CreateTargetScreenCoord();

            // Four corners per page, plus the two snapshot copies taken at Selecting.
            // IsPositionOver and the drags index them 0 to 3.
            navgo = new RD.PointFloat[4];
            navgp = new RD.PointFloat[4];
            navgq = new RD.PointFloat[4];
            navgr = new RD.PointFloat[4];

            navgu = new List<RenderCache>();

            navhc = new PointDoubleXY();
            navhd = new PointDoubleXY();

            // From here on, a second Construct call throws.
            this.m_bConstructed = true;
            return;
        }

        /// <summary>
        /// Serialization skips [NonSerialized] fields and does not run their initializers, so this
        /// recreates every cache and helper the drawing and interaction code dereferences. The page
        /// flags come back as {true, false}, and navhb is recomputed from the serialized aspect
        /// ratio.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            navhc = new PointDoubleXY();
            navfi = new bool[] { true, false };
            // Without this, navhb would be 0 after deserialization; pablm and pabma would still
            // repair it, but only lazily.
            navhb = Math.Sqrt(m_dArrowEndAspectRatio);
            navfj = shtrq.hkqpp;
            navfl = -1;
            m_iResizeNibIndex = -1;
            navhc = new PointDoubleXY();
            navfn = shtrr.ludnk;
            navgu = new List<RenderCache>();
            natzp = RD.RectangleRD.Empty;
            navfy = default(RD.PointFloat);
            navfz = new RD.PointFloat(Single.MinValue, Single.MinValue);
            navga = default(RD.PointFloat);
            navgb = default(RD.PointFloat);
            navgo = new RD.PointFloat[4];
            navgp = new RD.PointFloat[4];
            navgq = new RD.PointFloat[4];
            navgr = new RD.PointFloat[4];
            m_iGeometryColor = RD.ColorRD.FromArgb(100, RD.ColorRD.Green).ToArgb();
            navhc = new PointDoubleXY();
            navhd = new PointDoubleXY();
        }

        /// <summary>
        /// Replaces the size child with a fresh 100 × 50 one owned by this annotation.
        /// </summary>
        private void CreateSizeScreenCoords()
        {
            if (m_sizeScreenCoords != null)
            {
                m_sizeScreenCoords.Dispose();
            }
            m_sizeScreenCoords = new SizeDoubleXY(
                this,
                100.0,
                50.0);
        }

        /// <summary>
        /// Replaces the screen location with (150, 50).
        /// </summary>
        private void CreateLocationScreenCoords()
        {
            if (m_pnLocationScreenCoords != null)
            {
                m_pnLocationScreenCoords.Dispose();
            }
            m_pnLocationScreenCoords = new PointDoubleXY(
                this,
                150.0,
                50.0);
        }

        /// <summary>
        /// Replaces the anchor with (0.5, 0.5), the body center.
        /// </summary>
        private void CreateAnchor()
        {
            if (m_pnAnchor != null)
            {
                m_pnAnchor.Dispose();
            }
            m_pnAnchor = new PointDoubleXY(this, 0.5, 0.5);
        }

        /// <summary>
        /// Creates the fill with a linear gradient whose two colors both use the given alpha;
        /// Construct and SetFill pass 255.
        /// </summary>
        private void CreateFill(int alpha)
        {
            if (m_fill != null)
            {
                m_fill.Dispose();
            }
            m_fill = new Fill(this);
            ChartTools.AssignColorUI(ref this.m_fill.m_colorUI, ConvertTools.ToColor(RD.ColorRD.FromArgb(alpha, 255, 255, 192)), ref this.m_fill.m_color);
            ChartTools.AssignColorUI(ref this.m_fill.m_colorGradientUI, ConvertTools.ToColor(RD.ColorRD.FromArgb(alpha, 255, 128, 0)), ref this.m_fill.m_colorGradient);
            this.m_fill.m_enumGradientFillType = GradientFill.Linear;
        }

        /// <summary>
        /// Border: DefaultColors.AnnotationBorder, width 2, normal antialiasing. It also recreates
        /// the helper style, so m_lineStyleHelper always follows the border style's lifetime.
        /// </summary>
        private void CreateBorderLineStyle()
        {
            if (m_lineStyleBorder != null)
            {
                m_lineStyleBorder.Dispose();
            }
            m_lineStyleBorder = new LineStyle(this);
            ChartTools.AssignColor(ref m_lineStyleBorder.natja, ConvertTools.ColorToRD(DefaultColors.AnnotationBorder), ref m_lineStyleBorder.m_colorUI);
            m_lineStyleBorder.m_dWidth = 2.0;
            m_lineStyleBorder.m_enumAntiAliasing = LineAntialias.Normal;

            if (m_lineStyleHelper != null)
            {
                m_lineStyleHelper.Dispose();
            }
            m_lineStyleHelper = new LineStyle();
            ChartTools.AssignColor(ref m_lineStyleHelper.natja, RD.ColorRD.White, ref m_lineStyleHelper.m_colorUI);
            m_lineStyleHelper.m_dWidth = 1.0;
        }

        private void CreateTextStyle()
        {
            if (m_textStyle != null)
            {
                m_textStyle.Dispose();
            }
            // FontDefaults.mytmw is the font handed to the new text style; the text shadow is
            // turned off.
            m_textStyle = new AnnotationTextStyle(this, FontDefaults.mytmw);
            this.m_textStyle.m_shadow.m_style = TextShadowStyle.Off;
        }

        private void CreateNibStyle()
        {
            if (m_nibStyle != null)
            {
                m_nibStyle.Dispose();
            }
            m_nibStyle = new AnnotationNibStyle(this);
        }

        /// <summary>
        /// Arrow: DefaultColors.AnnotationArrow, width 3, normal antialiasing.
        /// </summary>
        private void CreateArrowLineStyle()
        {
            if (m_lineStyleArrow != null)
            {
                m_lineStyleArrow.Dispose();
            }
            m_lineStyleArrow = new LineStyle(this);
            ChartTools.AssignColor(ref m_lineStyleArrow.natja, ConvertTools.ColorToRD(DefaultColors.AnnotationArrow), ref m_lineStyleArrow.m_colorUI);
            m_lineStyleArrow.m_dWidth = 3;
            m_lineStyleArrow.m_enumAntiAliasing = LineAntialias.Normal;
        }

        /// <summary>
        /// Shadow offset 3 pixels right and 3 down. pablm and pabma shift the fill by this amount.
        /// </summary>
        private void CreateShadow()
        {
            if (m_shadow != null)
            {
                m_shadow.Dispose();
            }
            m_shadow = new Shadow(this);
            this.m_shadow.m_offset.m_iX = 3;
            this.m_shadow.m_offset.m_iY = 3;
        }

        /// <summary>
        /// Default relative offset puts the location 60 pixels above the target (y grows downward).
        /// </summary>
        private void CreateLocationRelativeOffset()
        {
            if (m_pnLocationRelativeOffset != null)
            {
                m_pnLocationRelativeOffset.Dispose();
            }
            m_pnLocationRelativeOffset = new PointDoubleXY(this, 0, -60);
        }

        /// <summary>
        /// Target screen coordinate starts at the origin.
        /// </summary>
        private void CreateTargetScreenCoord()
        {
            if (m_targetScreenCoord != null)
            {
                m_targetScreenCoord.Dispose();
            }
            m_targetScreenCoord = new PointDoubleXY(this, 0, 0);
        }

        /// <summary>
        /// All Set* helpers share one pattern. They dispose the old child unless it is the same
        /// object, then adopt the new one as a child. A null value is replaced with a default when
        /// m_bReferenceValidOpenForUse is true.
        /// </summary>
        private void SetNibStyle(AnnotationNibStyle value)
        {
            // Assigning the object that is already held skips the dispose and only reparents it.
            if (m_nibStyle != null
            && value != m_nibStyle)
            {
                m_nibStyle.Dispose();
            }
            m_nibStyle = value;
            // With m_bReferenceValidOpenForUse false, a null value stays null.
            if (m_nibStyle != null)
            {
                m_nibStyle.ChangeParentChartNode(this);
            }
            else
            if (this.m_bReferenceValidOpenForUse)
            {
                CreateNibStyle();
            }
        }

        private void SetAnchor(PointDoubleXY value)
        {
            if (m_pnAnchor != null
            && value != m_pnAnchor)
            {
                m_pnAnchor.Dispose();
            }
            m_pnAnchor = value;
            if (m_pnAnchor != null)
            {
                m_pnAnchor.ChangeParentChartNode(this);
            }
            else
            if (this.m_bReferenceValidOpenForUse)
            {
                CreateAnchor();
            }
        }

        private void SetLocationScreenCoords(PointDoubleXY value)
        {
            if (m_pnLocationScreenCoords != null
            && value != m_pnLocationScreenCoords)
            {
                m_pnLocationScreenCoords.Dispose();
            }
            m_pnLocationScreenCoords = value;
            if (m_pnLocationScreenCoords != null)
            {
                m_pnLocationScreenCoords.ChangeParentChartNode(this);
            }
            else
            if (this.m_bReferenceValidOpenForUse)
            {
                CreateLocationScreenCoords();
            }
        }

        private void SetTargetScreenCoords(PointDoubleXY value)
        {
            if (m_targetScreenCoord != null
            && value != m_targetScreenCoord)
            {
                m_targetScreenCoord.Dispose();
            }
            m_targetScreenCoord = value;
            if (m_targetScreenCoord != null)
            {
                m_targetScreenCoord.ChangeParentChartNode(this);
            }
            else
            if (this.m_bReferenceValidOpenForUse)
            {
                CreateTargetScreenCoord();
            }
        }

        private void SetLocationRelativeOffset(PointDoubleXY value)
        {
            if (m_pnLocationRelativeOffset != null
            && value != m_pnLocationRelativeOffset)
            {
                m_pnLocationRelativeOffset.Dispose();
            }
            m_pnLocationRelativeOffset = value;
            if (m_pnLocationRelativeOffset != null)
            {
                m_pnLocationRelativeOffset.ChangeParentChartNode(this);
            }
            else
            if (this.m_bReferenceValidOpenForUse)
            {
                CreateLocationRelativeOffset();
            }
        }

        private void SetTextStyle(AnnotationTextStyle value)
        {
            if (m_textStyle != null
            && value != m_textStyle)
            {
                m_textStyle.Dispose();
            }
            m_textStyle = value;
            if (m_textStyle != null)
            {
                m_textStyle.ChangeParentChartNode(this);
            }
            else
            if (this.m_bReferenceValidOpenForUse)
            {
                CreateTextStyle();
            }
        }

        private void SetSizeScreenCoords(SizeDoubleXY value)
        {
            if (m_sizeScreenCoords != null
            && value != m_sizeScreenCoords)
            {
                m_sizeScreenCoords.Dispose();
            }
            m_sizeScreenCoords = value;
            if (m_sizeScreenCoords != null)
            {
                m_sizeScreenCoords.ChangeParentChartNode(this);
            }
            else
            if (this.m_bReferenceValidOpenForUse)
            {
                CreateSizeScreenCoords();
            }
        }

        private void SetFill(Fill value)
        {
            if (m_fill != null
            && value != m_fill)
            {
                m_fill.Dispose();
            }
            m_fill = value;
            if (m_fill != null)
            {
                m_fill.ChangeParentChartNode(this);
            }
            else
            if (this.m_bReferenceValidOpenForUse)
            {
                CreateFill(255);
            }
        }

        private void SetShadow(Shadow value)
        {
            if (m_shadow != null
            && value != m_shadow)
            {
                m_shadow.Dispose();
            }
            m_shadow = value;
            if (m_shadow != null)
            {
                m_shadow.ChangeParentChartNode(this);
            }
            else
            if (this.m_bReferenceValidOpenForUse)
            {
                CreateShadow();
            }
        }

        private void SetBorderLineStyle(LineStyle value)
        {
            if (m_lineStyleBorder != null
            && value != m_lineStyleBorder)
            {
                m_lineStyleBorder.Dispose();
            }
            m_lineStyleBorder = value;
            if (m_lineStyleBorder != null)
            {
                m_lineStyleBorder.ChangeParentChartNode(this);
            }
            else
            if (this.m_bReferenceValidOpenForUse)
            {
                CreateBorderLineStyle();
            }
        }

        private void SetArrowLineStyle(LineStyle value)
        {
            if (m_lineStyleArrow != null
            && value != m_lineStyleArrow)
            {
                m_lineStyleArrow.Dispose();
            }
            m_lineStyleArrow = value;
            if (m_lineStyleArrow != null)
            {
                m_lineStyleArrow.ChangeParentChartNode(this);
            }
            else
            if (this.m_bReferenceValidOpenForUse)
            {
                CreateArrowLineStyle();
            }
        }

        /// <summary>
        /// The next pablk call re-measures the rows and natzp; m_fRowWidths keeps its old values
        /// until then.
        /// </summary>
        private void SetText(string value)
        {
            m_strText = value;
            // For collisions handling.
            m_sRowStrings = null;
            m_iRowCount = 0;
            natzp = RD.RectangleRD.Empty;
        }

        /// <summary>
        /// Changes the position (order) of the annotation.
        /// </summary>
        /// <param name="action">Target order.</param>
        public void ChangeOrder(OrderChangeAction action)
        {
            // Only raises a property change; the order is carried as the action's name together
            // with ChangeOrderFlag.
            ExecPropertyChanged(this, this, ChangeOrderFlag, action.ToString());
            return;
        }

        /// <summary>
        /// Managed children are disposed only when disposing is true, but the references are nulled
        /// in both cases. pabmw and pablg get disposing as their free flag, so draw data is
        /// released only on an explicit Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.m_pnAnchor != null)
                {
                    this.m_pnAnchor.Dispose();
                }
                if (navhc != null)
                {
                    navhc.Dispose();
                }
                if (m_pnLocationRelativeOffset != null)
                {
                    m_pnLocationRelativeOffset.Dispose();
                }
                if (m_pnLocationScreenCoords != null)
                {
                    m_pnLocationScreenCoords.Dispose();
                }
                if (navhd != null)
                {
                    navhd.Dispose();
                }
                if (m_targetScreenCoord != null)
                {
                    m_targetScreenCoord.Dispose();
                }
                if (m_sizeScreenCoords != null)
                {
                    m_sizeScreenCoords.Dispose();
                }
                if (m_fill != null)
                {
                    m_fill.Dispose();
                }
                if (m_fillBorder != null)
                {
                    m_fillBorder.Dispose();
                }
                if (m_lineStyleArrow != null)
                {
                    m_lineStyleArrow.Dispose();
                }
                if (m_lineStyleBorder != null)
                {
                    m_lineStyleBorder.Dispose();
                }
                if (navgu != null)
                {
                    ExtensionsClass.DisposeAllAndClear(navgu);
                }
                if (m_lineStyleHelper != null)
                {
                    m_lineStyleHelper.Dispose();
                }
                if (m_nibStyle != null)
                {
                    m_nibStyle.Dispose();
                }
                if (m_shadow != null)
                {
                    m_shadow.Dispose();
                }
                if (m_textStyle != null)
                {
                    m_textStyle.Dispose();
                }
                // Releases the three arrow objects before pablg runs. pablg then sees the page
                // copies of the arrow as already released objects.
                FreeArrowData();
            }

            m_pnLocationScreenCoords = null;
            m_pnLocationRelativeOffset = null;
            m_pnAnchor = null;
            m_targetScreenCoord = null;
            m_sizeScreenCoords = null;
            // Drops the references to the path objects; with disposing true it also marks both
            // pages stale.
            pabmw(disposing);

            // Frees the draw data of both sweep pages.
            pablg(0, disposing);
            pablg(1, disposing);

            navgq = null;
            navgr = null;
            navgo = null;
            navgp = null;

            navet = null;
            naveu = null;

            m_fill = null;
            m_fillBorder = null;
            m_lineStyleArrow = null;
            m_lineStyleBorder = null;
            navgu = null;

            m_lineStyleHelper = null;
            m_nibStyle = null;

            natpu = null;

            m_shadow = null;
            m_textStyle = null;

            m_arrowBegin = null;
            m_arrowEnd = null;
            m_arrowLine = null;

            // The base disposes last, after every field of this class is cleared.
            base.Dispose(disposing);
            return;
        }

        /// <summary>
        /// ConvertTools.SafeDispose is called on each arrow object, and the fields are then nulled
        /// so a later build makes new ones.
        /// </summary>
        private void FreeArrowData()
        {
            ConvertTools.SafeDispose(m_arrowBegin);
            ConvertTools.SafeDispose(m_arrowEnd);
            ConvertTools.SafeDispose(m_arrowLine);

            m_arrowBegin = null;
            m_arrowEnd = null;
            m_arrowLine = null;

            return;
        }

        /// <summary>
        /// Frees the draw data of one sweep page (0, or any other value for page 1) when free is
        /// true; with free false it does nothing. pablm stores the same arrow objects in
        /// m_arrowLine, m_arrowBegin and m_arrowEnd and in the page fields, so both sets of
        /// references are cleared after the page copy is disposed.
        /// </summary>
        internal void pablg(int sweepPageIndex, bool free)
        {
            if (sweepPageIndex == 0)
            {
                if (free)
                {
                    // The resize-nib array is handed to DrawData.Dispose as a whole; the single
                    // items follow.
                    RenderItem.Dispose(navet);
                    ConvertTools.SafeDispose(naujr);
                    ConvertTools.SafeDispose(naver);
                    ConvertTools.SafeDispose(navej);
                    ConvertTools.SafeDispose(navel);
                    ConvertTools.SafeDispose(naven);
                    ConvertTools.SafeDispose(naujt);
                    ConvertTools.SafeDispose(navep);
                    ConvertTools.SafeDispose(navev);
                    ConvertTools.SafeDispose(navex);
                    ConvertTools.SafeDispose(navez);

                    // Marks page 0 stale. If the flag array is missing it is recreated with both
                    // entries false.
                    if (navfi != null)
                    {
                        navfi[0] = true;
                    }
                    else
                    {
                        navfi = new bool[2];
                    }

                    naujr = null;
                    naver = null;
                    navej = null;
                    m_arrowLine = null;
                    navel = null;
                    m_arrowBegin = null;
                    naven = null;
                    m_arrowEnd = null;
                    naujt = null;
                    navep = null;
                    navet = null;
                    navev = null;
                    navex = null;
                    navez = null;
                }
            }
            else
            {
                if (free)
                {
                    RenderItem.Dispose(naveu);
                    ConvertTools.SafeDispose(naujs);
                    ConvertTools.SafeDispose(naves);
                    ConvertTools.SafeDispose(navek);
                    ConvertTools.SafeDispose(navem);
                    ConvertTools.SafeDispose(naveo);
                    ConvertTools.SafeDispose(nauju);
                    ConvertTools.SafeDispose(naveq);
                    ConvertTools.SafeDispose(navew);
                    ConvertTools.SafeDispose(navey);
                    ConvertTools.SafeDispose(navfa);

                    // Marks page 1 stale, or recreates the flag array if it is missing.
                    if (navfi != null)
                    {
                        navfi[1] = true;
                    }
                    else
                    {
                        navfi = new bool[2];
                    }

                    naujs = null;
                    naves = null;
                    navek = null;
                    m_arrowLine = null;
                    navem = null;
                    m_arrowBegin = null;
                    naveo = null;
                    m_arrowEnd = null;
                    nauju = null;
                    naveq = null;
                    naveu = null;
                    navew = null;
                    navey = null;
                    navfa = null;
                }
            }
        }

        /// <summary>
        /// The interface call uses FreeReason.None, which keeps the data and only marks page 0
        /// stale.
        /// </summary>
        void IDDContainer.FreeDrawData()
        {
            FreeDrawData(FreeReason.None);
            return;
        }

        /// <summary>
        /// Every reason except EngineChanged keeps the cached objects: it only marks page 0 stale
        /// and asks for a user-interaction event, and PropertyChanged also clears natzp so the text
        /// is re-measured. EngineChanged drops everything, because objects made by one engine
        /// cannot be reused by another.
        /// </summary>
        internal virtual void FreeDrawData(FreeReason reason = FreeReason.None)
        {
            if (reason != FreeReason.EngineChanged)
            {
                m_bFireUserInteractiveEvent = true;
                if (navfi != null)
                {
                    navfi[0] = true;
                }
                if (reason == FreeReason.PropertyChanged)
                {
                    natzp = RD.RectangleRD.Empty;
                }
                return;
            }

            natzp = RD.RectangleRD.Empty;

            FreeArrowData();

            // Only EngineChanged gets this far, and it is one of the three listed reasons, so both
            // pages are freed in full.
            bool freeAll = reason == FreeReason.Disposing
                      || reason == FreeReason.EngineChanged
                      || reason == FreeReason.Resize;
            pablg(0, freeAll);
            pablg(1, freeAll);
            // The brushes of both fills are released last.
            pablh();
            return;
        }

        /// <summary>
        /// Releases cached brushes on the body fill and the border fill; a null fill is skipped.
        /// </summary>
        internal void pablh()
        {
            if (m_fill != null)
            {
                m_fill.DisposeBrushes();
            }

            if (m_fillBorder != null)
            {
                m_fillBorder.DisposeBrushes();
            }
        }

        /// <summary>
        /// Forgets the path objects made by pabma without disposing them here. With free true it
        /// also marks both pages stale and requests a user-interaction event.
        /// </summary>
        internal virtual void pabmw(bool free)
        {
            if (free)
            {
                navfi[0] = true;
                navfi[1] = true;
                m_bFireUserInteractiveEvent = true;
            }
            navff = null;
            navfg = null;
            navfb = null;
            navfc = null;
            navfd = null;
            navfe = null;
            return;
        }

        /// <summary>
        /// Checks that the annotation is used with the view that owns it. It throws when both exist
        /// and differ. It returns true only when the parent equals view and the chart passes
        /// ConvertTools.IsValid. A null parent or null view gives false without throwing.
        /// </summary>
        internal bool pabli(ElvaRo.WinForms.Charting.Views.ViewBase view)
        {
            if (m_Parent != null
            && view != null
            && m_Parent != view)
            {
                throw new ChartException(this, MessageType.InvalidOwnerViewForItem, "Ensure that Graphic  items are used with their respective View, see MSDN.\r\ne.g. ..ViewXY.Annotations & ViewPie.Annotations", true);
            }
            return m_Parent != null
            && view != null
            && m_Parent == view
            && ConvertTools.IsValid(m_Chart, false);
        }

        /// <summary>
        /// True for the styles that point at a target, either with an arrow or with a callout
        /// wedge.
        /// </summary>
        internal bool pablj()
        {
            return
                m_style == AnnotationStyle.Arrow
                || m_style == AnnotationStyle.Callout
                || m_style == AnnotationStyle.EllipseArrow
                || m_style == AnnotationStyle.RectangleArrow
                || m_style == AnnotationStyle.RoundedRectangleArrow
                || m_style == AnnotationStyle.RoundedCallout
                || m_style == AnnotationStyle.TriangleArrow
            ;
        }

        /// <summary>
        /// Splits m_strText into rows and measures them with the chart's text measurer
        /// m_Chart.lmtgt, filling m_sRowStrings, m_fRowWidths, m_fRowHeight and the text box natzp.
        /// pathOutput selects the lmtlq path engine instead of m_rd and adds a per-row corrector.
        /// </summary>
        internal void pablk(bool pathOutput = false)
        {
            FontObject font = m_textStyle.m_font;

            // It returns early without touching any field when the required engine is absent, so
            // cached measurements survive.
            if (m_Chart == null
            || (pathOutput && m_Chart.lmtlq == null)
            || (!pathOutput && m_Chart.m_rd == null))
            {
                return;
            }

            // Path output always measures from scratch; the m_rd output may reuse the old width of
            // a single row.
            if (pathOutput)
            {
                natzp = RD.RectangleRD.Empty;
            }

            // rowCount keeps the previous count when the text is empty, so the final natzp.Height
            // uses that count with the new row height.
            int rowCount = m_iRowCount;
            m_sRowStrings = null;
            m_iRowCount = 0;

            if (this.m_strText != null
            && 0 < this.m_strText.Length)
            {
                // Each newline form is a row break, and empty rows are kept. "A\r\nB" gives two
                // rows, and "A\n\nB" gives three with an empty middle row.
                this.m_sRowStrings = this.m_strText.Split(new string[] { Environment.NewLine, "\n", "\r\n", "\r" }, System.StringSplitOptions.None);
                m_iRowCount = rowCount = this.m_sRowStrings.Length;
            }

            // Only path output gets 4 extra pixels per row, and only when IsChartMasterSlave() is false.
            float fCorrector = (pathOutput && !IsChartMasterSlave()) ? 4 : 0;

            // The base row height comes from the font alone; the loop below raises it to the
            // tallest measured row. With a corrector of 4 and a font height of 14, every row is at
            // least 18 pixels.
            m_fRowHeight = FontTools.MeasureTextHeight(font, m_Chart.lmtgt) + fCorrector;

            // A single row first reuses the previous natzp width as its width.
            if (rowCount == 1)
            {
                this.m_fRowWidths = new float[1] { natzp.Width };
            }

            // Any row count of one or more re-measures, so in practice the width is rebuilt
            // whenever text exists. natzp is reset so the width grows from zero.
            if (rowCount >= 1
            || natzp.Height <= 0
            || natzp.Width <= 0
            )
            {
                if (this.m_strText != null
                && 0 < this.m_strText.Length)
                {
                    natzp = new RD.RectangleRD();
                    this.m_fRowWidths = new float[rowCount];
                    for (int i = 0; i < rowCount; i++)
                    {
                        string value = this.m_sRowStrings[i];

                        // Blank rows take no width and do not affect the row height.
                        if (String.IsNullOrWhiteSpace(value))
                        {
                            this.m_fRowWidths[i] = 0;
                            continue;
                        }

                        RD.RectangleRD rowRect = m_Chart.lmtgt.Invoke(value, font);

                        // Rows measured taller than the font height raise the row height for all
                        // rows, with the same corrector added.
                        m_fRowHeight = Math.Max(
                            m_fRowHeight,
                            rowRect.Height + fCorrector);

                        this.m_fRowWidths[i] = rowRect.Width;
                        natzp.Width =
                        Math.Max(
                            natzp.Width,
                            rowRect.Width);
                    }
                }
            }

            // The total height is the uniform row height times the row count: three rows at 18
            // pixels give 54.
            natzp.Height = m_fRowHeight * rowCount;
        }

        /// <summary>
        /// Draw-data build for one sweep page through the m_rd engine. It decides what to draw,
        /// gets target, location and sizes from pabmy, and hands them to pablm.
        /// </summary>
        internal void pabll(double rangeMin, double rangeMax, int sweepPageIndex)
        {
            if (m_Chart == null
            || m_Chart.m_rd == null)
            {
                return;
            }

            bool drawArrow, drawBody;
            pabmx(out drawArrow, out drawBody, rangeMin, rangeMax, sweepPageIndex);

            RD.PointFloat target, location;
            RD.SizeFloat size, renderSize;
            pabmy(rangeMin, rangeMax, sweepPageIndex, out target, out location, out size, out renderSize, false);

            pablm(sweepPageIndex, drawArrow, drawBody, target, location, size, renderSize);
        }

        /// <summary>
        /// Builds the arrow, body, shadow, text position and nibs for one page and stores them in
        /// that page's fields. Replaced border, shadow and nib objects are disposed only when the
        /// builder returned a different object, so reused objects are never disposed while still in
        /// use. At the end the page is marked fresh.
        /// </summary>
        internal void pablm(int sweepPageIndex, bool drawArrow, bool drawBody, RD.PointFloat target, RD.PointFloat location, RD.SizeFloat size, RD.SizeFloat renderSize)
        {
            // The working anchor starts from m_pnAnchor; AdjustCalloutSize may move it later in
            // this build.
            navgn.X = (float)m_pnAnchor.m_dX;
            navgn.Y = (float)m_pnAnchor.m_dY;

            if (drawArrow)
            {
                // navhb is 0 only if it was never computed, so it is filled in from the aspect
                // ratio before it scales the tips.
                if (navhb == 0)
                {
                    navhb = Math.Sqrt(m_dArrowEndAspectRatio);
                }
                // Arrow runs from the location (begin tip) to the target (end tip). The three ref
                // objects are reused or created by the engine and are copied into this page's
                // fields below.
                m_Chart.m_rd.MakeLineAndArrowTips(
                    new RD.PointFloat[]
                    {
                    new RD.PointFloat(location.X, location.Y),
                    new RD.PointFloat(target.X, target.Y)
                    },
                    (float)m_lineStyleArrow.m_dWidth,
                    ConvertTools.ToLineDash(m_lineStyleArrow.m_enumPattern),
                    m_lineStyleArrow.m_iPatternScale,
                    (RenderAntialias)m_lineStyleArrow.m_enumAntiAliasing,
                    m_lineStyleArrow.natjn,
                    m_lineStyleArrow.natja.ToArgb(),
                    (RenderArrowStyle)m_arrowStyleBegin,
                    (RenderArrowStyle)m_arrowStyleEnd,
                    (float)navhb,
                    ref m_arrowLine,
                    ref m_arrowBegin,
                    ref m_arrowEnd);
            }
            else
            {
                // When the style has no arrow or the target is NaN, old arrow objects would
                // otherwise stay cached and be drawn, so they are released.
                if (m_arrowLine != null
                || m_arrowBegin != null
                || m_arrowEnd != null)
                {
                    FreeArrowData();
                }
            }

            SharpDX.Vector2[] corners = new SharpDX.Vector2[4];
            RD.PointFloat[] cornerPoints = new RD.PointFloat[4];

            SharpDX.Vector2 centerVector;
            SharpDX.Matrix transform;
            SharpDX.Vector2 topLeft, topRight, bottomLeft;
            // corners get the rotated, rounded body corners. transform maps body-local pixels
            // (origin at the top-left) to the screen, and centerVector comes back in local space.
            pablo(location, size, corners, cornerPoints, out centerVector, out transform, out topLeft, out topRight, out bottomLeft);

            // Moves the local center (width/2, height/2) onto the screen with the same transform
            // used for the corners.
            centerVector = SharpDX.Vector2.TransformCoordinate(centerVector, transform);

            RD.PointFloat center;
            center.X = centerVector.X;
            center.Y = centerVector.Y;

            RenderItem fillItem = null;
            RenderItem borderItem = null;
            RenderItem extraItem = null;

            // The builders update the page's existing objects by reference, so the current page's
            // cached objects are handed in.
            if (sweepPageIndex == 0)
            {
                fillItem = naujr;
                borderItem = naujt;
                extraItem = navep;
            }
            else
            {
                fillItem = naujs;
                borderItem = nauju;
                extraItem = naveq;
            }

            // Arrow style is not a body style, yet with the border visible it still falls into the
            // rectangle builder, so its body outline is drawn.
            if (drawBody
            || m_bBorderVisible)
            {
                switch (m_style)
                {
                    case AnnotationStyle.Rectangle:
                    case AnnotationStyle.RectangleArrow:
                    case AnnotationStyle.Arrow:
                    case AnnotationStyle.Callout:
                        pabls(center, corners, target, ref fillItem, ref borderItem);
                        break;
                    case AnnotationStyle.RoundedRectangle:
                    case AnnotationStyle.RoundedRectangleArrow:
                    case AnnotationStyle.RoundedCallout:
                        pablx(transform, center, target, size, ref fillItem, ref borderItem, ref extraItem);
                        break;
                    case AnnotationStyle.Ellipse:
                    case AnnotationStyle.EllipseArrow:
                        pablv(transform, center, corners, target, size, ref fillItem, ref borderItem);
                        break;
                    case AnnotationStyle.Triangle:
                    case AnnotationStyle.TriangleArrow:
                        pablw(transform, center, corners, target, size, ref fillItem, ref borderItem);
                        break;
                }
                // Callouts may need a larger render size when the target lies beyond the body
                // edge. renderSize is recomputed from the body geometry just built.
                if (m_style == AnnotationStyle.RoundedCallout
                || m_style == AnnotationStyle.Callout)
                {
                    renderSize = AdjustCalloutSize(target, size, renderSize, corners, centerVector);
                }
            }

            RenderItem shadowItem = null;

            // The shadow is a copy of the fill moved by the shadow offset; without a fill there is
            // no shadow.
            if (fillItem != null)
            {
                float shadowOffsetX = m_shadow.m_offset.m_iX;
                float shadowOffsetY = m_shadow.m_offset.m_iY;
                shadowItem = m_Chart.m_rd.ShiftDrawData2D(fillItem, shadowOffsetX, shadowOffsetY);
            }

            AlignmentHorizontal horizAlign = m_textStyle.m_enumHorizAlign;
            AlignmentVertical vertAlign = m_textStyle.m_enumVertAlign;

            // Triangle styles, when ywnjz allows it, center the text at the top, where the
            // triangle is widest.
            if (pablp())
            {
                horizAlign = AlignmentHorizontal.Center;
                vertAlign = AlignmentVertical.Top;
            }

            RD.PointFloat textLocation;
            RD.PointFloat textLocationBeforeAngle;

            // Computes where the text box goes within the body: it uses size, location, anchor,
            // alignment, rotation and padding, and returns the position both after and before
            // rotation.
            GeometryTools.ComputeAlignedPosition(
                               size,
                               location,
                               new RD.PointFloat((float)m_pnAnchor.m_dX, (float)m_pnAnchor.m_dY),
                               horizAlign,
                               vertAlign,
                               m_dAngle,
                               m_iAutoSizePadding,
                               out textLocation,
                               out textLocationBeforeAngle);

            RenderItem[] resizeNibs = null;
            RenderItem rotateNib = null,
                       anchorNib = null,
                       targetNib = null;

            // Nibs exist only while user interaction is on. Otherwise all four stay null and the
            // old ones are disposed below.
            if (this.m_bUserInteraction)
            {
                pabmf(corners, location, target, out resizeNibs, out rotateNib, out anchorNib, out targetNib);
            }

            if (sweepPageIndex == 0)
            {
                navej = m_arrowLine;
                navel = m_arrowBegin;
                naven = m_arrowEnd;
                navgh = target;
                navgj = location;
                navgc = size;
                navgl = renderSize;
                // The page keeps the very arrays filled this build; the next build makes new
                // arrays, so earlier snapshots are not overwritten.
                navgo = cornerPoints;
                navgv = center;
                naujr = fillItem;
                if (naujt != borderItem)
                {
                    ConvertTools.SafeDispose(naujt);
                }
                naujt = borderItem;
                navep = extraItem;
                // Border bounds come from the last UpdateBorderBounds call, which belongs to this
                // build only if the border was visible.
                navge = navgg;
                if (naver != shadowItem)
                {
                    ConvertTools.SafeDispose(naver);
                }
                naver = shadowItem;
                navfy = textLocation;
                navga = textLocationBeforeAngle;
                // Every old resize nib is disposed, because pabmf always allocates a new array.
                if (navet != null)
                {
                    for (int i = 0; i < navet.Length; i++)
                    {
                        ConvertTools.SafeDispose(navet[i]);
                    }
                }
                navet = resizeNibs;
                if (navev != rotateNib)
                {
                    ConvertTools.SafeDispose(navev);
                }
                navev = rotateNib;
                if (navex != anchorNib)
                {
                    ConvertTools.SafeDispose(navex);
                }
                navex = anchorNib;
                if (navez != targetNib)
                {
                    ConvertTools.SafeDispose(navez);
                }
                navez = targetNib;
                // The rectangle's width and height are the unrotated size. The next lines shift it
                // so its center lands on the transformed body center. For a 100 × 50 body centered
                // at (200, 100) it becomes (150, 75, 100, 50).
                navgs = new RD.RectangleRD(topLeft.X, topLeft.Y, topRight.X - topLeft.X, bottomLeft.Y - topLeft.Y);
                navgs.X += centerVector.X;
                navgs.Y += centerVector.Y;
                navgs.X -= navgs.Width / 2f;
                navgs.Y -= navgs.Height / 2f;
            }
            else
            {
                navek = m_arrowLine;
                navem = m_arrowBegin;
                naveo = m_arrowEnd;
                navgi = target;
                navgk = location;
                navgd = size;
                navgm = renderSize;
                navgp = cornerPoints;
                navgw = center;
                naujs = fillItem;
                if (nauju != borderItem)
                {
                    ConvertTools.SafeDispose(nauju);
                }
                nauju = borderItem;
                naveq = extraItem;
                navgf = navgg;
                if (naves != shadowItem)
                {
                    ConvertTools.SafeDispose(naves);
                }
                naves = shadowItem;
                navfz = textLocation;
                navgb = textLocationBeforeAngle;
                if (naveu != null)
                {
                    for (int i = 0; i < naveu.Length; i++)
                    {
                        ConvertTools.SafeDispose(naveu[i]);
                    }
                }
                naveu = resizeNibs;
                if (navew != rotateNib)
                {
                    ConvertTools.SafeDispose(navew);
                }
                navew = rotateNib;
                if (navey != anchorNib)
                {
                    ConvertTools.SafeDispose(navey);
                }
                navey = anchorNib;
                if (navfa != targetNib)
                {
                    ConvertTools.SafeDispose(navfa);
                }
                navfa = targetNib;
                // Page 1 takes its rectangle straight from the rounded corners 0, 1 and 2 instead
                // of centering the size.
                navgt = new RD.RectangleRD(corners[0].X, corners[0].Y, corners[1].X - corners[0].X, corners[2].Y - corners[0].Y);
            }
            // The drawing data has been renewed.
            navfi[sweepPageIndex] = false;
            return;
        }

        #region change size relative to rotation

        /// <summary>
        /// Grows the render size of a callout so that it reaches the target. toTarget is projected
        /// on the center-to-right-edge and center-to-top-edge vectors. A factor beyond ±1 adds the
        /// excess times half the body size on that axis, and the working anchor navgn is rescaled
        /// so that the anchor keeps its pixel position inside the larger size.
        /// </summary>
        private RD.SizeFloat AdjustCalloutSize(RD.PointFloat target, RD.SizeFloat size, RD.SizeFloat renderSize, SharpDX.Vector2[] corners, SharpDX.Vector2 center)
        {
            SharpDX.Vector2 toTarget;
            {
                toTarget.X = target.X - center.X;
                toTarget.Y = target.Y - center.Y;
            }

            SharpDX.Vector2 rightMiddle;
            {
                rightMiddle.X = (corners[3].X + corners[1].X) / 2f;
                rightMiddle.Y = (corners[3].Y + corners[1].Y) / 2f;
            }

            SharpDX.Vector2 toRight;
            {
                toRight.X = rightMiddle.X - center.X;
                toRight.Y = rightMiddle.Y - center.Y;
            }

            // A factor of 1.5 with a width of 100 adds (1.5 − 1) × 50 = 25, giving a render width
            // of 125.
            float horizontalRatio = GeometryTools.ProjectionFactor(toTarget, toRight);

            SharpDX.Vector2 topMiddle;
            {
                topMiddle.X = (corners[0].X + corners[1].X) / 2f;
                topMiddle.Y = (corners[0].Y + corners[1].Y) / 2f;
            }

            SharpDX.Vector2 toTop;
            {
                toTop.X = topMiddle.X - center.X;
                toTop.Y = topMiddle.Y - center.Y;
            }

            float verticalRatio = GeometryTools.ProjectionFactor(toTarget, toTop);

            {
                float halfWidth = size.Width / 2f;
                if (horizontalRatio > 1f)
                {
                    renderSize.Width += (horizontalRatio - 1f) * halfWidth;

                    if (renderSize.Width != 0)
                    {
                        // Target beyond the right side: growth is on the right, so the anchor
                        // fraction shrinks. With anchor X 0.5, width 100 and render width 125 it
                        // becomes 0.5 × 100 / 125 = 0.4.
                        navgn.X = (float)(m_pnAnchor.m_dX
                                   * size.Width / renderSize.Width);
                    }
                }
                else
                if (horizontalRatio < -1f)
                {
                    float ratio = horizontalRatio * -1f;
                    renderSize.Width += (ratio - 1f) * halfWidth;

                    if (renderSize.Width != 0)
                    {
                        // Target beyond the left side: growth is on the left, so the anchor is
                        // measured from the right edge. With anchor X 0.5 and the same sizes it
                        // becomes 1 − 0.5 × 0.8 = 0.6.
                        navgn.X = (float)(1.0 - (1.0 - m_pnAnchor.m_dX)
                                   * size.Width / renderSize.Width);
                    }
                }

                float halfHeight = size.Height / 2f;
                if (verticalRatio > 1f)
                {
                    // Positive vertical factor means the target is toward the top edge. The
                    // fraction is measured from the bottom so the anchor moves down inside the
                    // taller size.
                    renderSize.Height += (verticalRatio - 1f) * halfHeight;

                    if (renderSize.Height != 0)
                    {
                        navgn.Y = (float)(1.0 - (1.0 - m_pnAnchor.m_dY)
                                   * size.Height / renderSize.Height);
                    }
                }
                else
                if (verticalRatio < -1f)
                {
                    float ratio = verticalRatio * -1f;
                    renderSize.Height += (ratio - 1f) * halfHeight;

                    if (renderSize.Height != 0)
                    {
                        // Target toward the bottom: the anchor fraction is scaled down from the
                        // top, mirroring the right-side case.
                        navgn.Y = (float)(m_pnAnchor.m_dY
                                   * size.Height / renderSize.Height);
                    }
                }
            }

            return renderSize;
        }
        #endregion

        /// <summary>
        /// Places the body: it translates by −anchor × size, rotates by −m_dAngle, then translates
        /// to location (SharpDX multiplies row vectors, so this is the order in which the steps
        /// apply). For a 100 × 50 body with anchor (0.5, 0.5), angle 0 and location (200, 100), the
        /// top-left corner (0, 0) maps to (150, 75). The corners come out as top-left, top-right,
        /// bottom-left, bottom-right.
        /// </summary>
        internal void pablo(RD.PointFloat location, RD.SizeFloat size, SharpDX.Vector2[] corners, RD.PointFloat[] cornerPoints, out SharpDX.Vector2 center, out SharpDX.Matrix transform, out SharpDX.Vector2 topLeft, out SharpDX.Vector2 topRight, out SharpDX.Vector2 bottomLeft)
        {
            topLeft.X = 0f;
            topLeft.Y = 0f;
            topRight.X = size.Width;
            topRight.Y = 0f;
            bottomLeft.X = 0f;
            bottomLeft.Y = size.Height;
            SharpDX.Vector2 bottomRight;
            bottomRight.X = size.Width;
            bottomRight.Y = size.Height;
            // center is still in body-local coordinates; callers transform it themselves.
            center.X = (topLeft.X + topRight.X) / 2f;
            center.Y = (topLeft.Y + bottomLeft.Y) / 2f;
            SharpDX.Matrix anchorTranslation = SharpDX.Matrix.Translation(
                (float)(-1.0 * m_pnAnchor.m_dX * size.Width),
                (float)(-1.0 * m_pnAnchor.m_dY * size.Height),
                0f);
            SharpDX.Matrix rotation = SharpDX.Matrix.Identity;
            // A zero angle skips the trigonometry and keeps the identity.
            if (m_dAngle != 0.0)
            {
                rotation = SharpDX.Matrix.RotationZ((float)(-1.0 * MathRoutines.DegreesAsRadians(m_dAngle)));
            }
            SharpDX.Matrix locationTranslation = SharpDX.Matrix.Translation(location.X, location.Y, 0f);
            transform = anchorTranslation * rotation * locationTranslation;
            SharpDX.Vector2.TransformCoordinate(new SharpDX.Vector2[]
            {
                topLeft,
                topRight,
                bottomLeft,
                bottomRight
            }, ref transform, corners);
            // Corners go through MathRoutines.RoundToInt, and the same values are copied into
            // cornerPoints so that both arrays agree.
            for (int i = 0; i < 4; i++)
            {
                corners[i].X = MathRoutines.RoundToInt(corners[i].X);
                corners[i].Y = MathRoutines.RoundToInt(corners[i].Y);
                cornerPoints[i].X = corners[i].X;
                cornerPoints[i].Y = corners[i].Y;
            }
        }

        /// <summary>
        /// An arrow is drawn only for the pablq styles and only when the target has no NaN
        /// coordinate. Every style except Arrow counts as a body; pablm still builds the Arrow
        /// outline when the border is visible.
        /// </summary>
        internal virtual void pabmx(out bool drawArrow, out bool drawBody, double rangeMin, double rangeMax, int sweepPageIndex = 0)
        {
            // Arrow shape?
            drawArrow = pablq();

            if (drawArrow)
            {
                RD.PointFloat target = ywnjv(rangeMin, rangeMax, sweepPageIndex);
                drawArrow = (!float.IsNaN(target.X)
                     && !float.IsNaN(target.Y));
            }

            // Body shape?
            drawBody = m_style == AnnotationStyle.Rectangle
                 || m_style == AnnotationStyle.RectangleArrow
                 || m_style == AnnotationStyle.Callout
                 || m_style == AnnotationStyle.RoundedCallout
                 || m_style == AnnotationStyle.RoundedRectangle
                 || m_style == AnnotationStyle.RoundedRectangleArrow
                 || m_style == AnnotationStyle.Ellipse
                 || m_style == AnnotationStyle.EllipseArrow
                 || m_style == AnnotationStyle.Triangle
                 || m_style == AnnotationStyle.TriangleArrow
                 ;
        }

        /// <summary>
        /// Base placement: it asks the subclass for target, location and size and starts renderSize
        /// equal to size. Overrides may use pathOutput; this version ignores it.
        /// </summary>
        internal virtual void pabmy(double rangeMin, double rangeMax, int sweepPageIndex, out RD.PointFloat target, out RD.PointFloat location, out RD.SizeFloat size, out RD.SizeFloat renderSize, bool pathOutput = false)
        {
            target = ywnjv(rangeMin, rangeMax, sweepPageIndex);
            location = ywnjw(rangeMin, rangeMax, sweepPageIndex);
            size = svdgl(rangeMin, rangeMax, sweepPageIndex);
            renderSize = size;
        }

        /// <summary>
        /// True when ywnjz holds and the style is a triangle; text alignment is then forced to
        /// center and top.
        /// </summary>
        internal bool pablp()
        {
            return ywnjz()
            && (m_style == AnnotationStyle.Triangle
            || m_style == AnnotationStyle.TriangleArrow
            );
        }

        /// <summary>
        /// Styles that get an arrow line with tips. The callout styles are not listed because they
        /// point with a wedge in the body outline instead.
        /// </summary>
        internal bool pablq()
        {
            return
                m_style == AnnotationStyle.RectangleArrow
                || m_style == AnnotationStyle.Arrow
                || m_style == AnnotationStyle.RoundedRectangleArrow
                || m_style == AnnotationStyle.EllipseArrow
                || m_style == AnnotationStyle.TriangleArrow;
        }

        /// <summary>
        /// True when a fill is to be painted: every style except Arrow, as long as the fill style
        /// is not None.
        /// </summary>
        internal bool pablr()
        {
            return m_style != AnnotationStyle.Arrow
                && m_fill.m_enumStyle != RectFillStyle.None;
        }

        /// <summary>
        /// Rectangle, RectangleArrow, Arrow and Callout body: the fill is built from two triangles,
        /// plus a wedge triangle for a callout. The border is built as a polyline that walks the
        /// corners with the wedge inserted on the hit edge. The callout flags found while building
        /// the fill are reused for the border so that both agree.
        /// </summary>
        internal void pabls(RD.PointFloat center,
                            SharpDX.Vector2[] corners,
                            RD.PointFloat target,
                            ref RenderItem fillItem,
                            ref RenderItem borderItem)
        {
            RD.PointFloat calloutStart;
            calloutStart = default(RD.PointFloat);
            RD.PointFloat calloutEnd;
            calloutEnd = default(RD.PointFloat);

            bool onTop = false,
                 onBottom = false,
                 onLeft = false,
                 onRight = false,
                 found = false;

            RD.PointFloat[] fillPoints = CreateRectangleFillPoints(
                center, corners, target, ref calloutStart, ref calloutEnd, ref onTop, ref onBottom, ref onLeft, ref onRight, ref found);

            m_Chart.m_rd.MakeTriangleListDrawData(
                ref fillItem,
                fillPoints,
                m_iGeometryColor);

            if (m_bBorderVisible)
            {
                RD.PointFloat[] borderPoints = CreateRectangleBorderPoints(corners, target, calloutStart, calloutEnd, onTop, onBottom, onLeft, onRight, found);

                m_Chart.m_rd.MakeLineDrawData(RD.LineDrawDataType.Undefined,
                    ref borderItem,
                    borderPoints,
                    false,
                    (float)m_lineStyleBorder.m_dWidth,
                    ConvertTools.ToLineDash(m_lineStyleBorder.m_enumPattern),
                    m_lineStyleBorder.m_iPatternScale,
                    (RenderAntialias)m_lineStyleBorder.m_enumAntiAliasing,
                    m_lineStyleBorder.natja.ToArgb(),
                    m_lineStyleBorder.natjn,
                    true,
                    false,
                    true);

                // Border bounds are refreshed only when a border was built.
                UpdateBorderBounds(borderPoints);
            }
        }

        /// <summary>
        /// Finds where a Callout's wedge meets the body and returns the fill vertices as a triangle
        /// list. The edges are tested in the fixed order top (0–1), bottom (2–3), left (0–2), right
        /// (1–3) against the center-to-target line, and the first hit wins. Other styles return
        /// just the two body triangles.
        /// </summary>
        private RD.PointFloat[] CreateRectangleFillPoints(RD.PointFloat center, SharpDX.Vector2[] corners, RD.PointFloat target, ref RD.PointFloat calloutStart, ref RD.PointFloat calloutEnd, ref bool onTop, ref bool onBottom, ref bool onLeft, ref bool onRight, ref bool found)
        {
            if (m_style == AnnotationStyle.Callout)
            {
                if (!found)
                {
                    RD.PointFloat[] edge = new RD.PointFloat[]
                    {
                    new RD.PointFloat(corners[0].X, corners[0].Y),
                    new RD.PointFloat(corners[1].X, corners[1].Y)
                    };
                    if (MathRoutines.IntersectsWithAnyLineSegment(center, target, edge))
                    {
                        calloutStart = edge[0];
                        calloutEnd = edge[1];
                        found = true;
                        onTop = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] edge = new RD.PointFloat[]
                    {
                    new RD.PointFloat(corners[2].X, corners[2].Y),
                    new RD.PointFloat(corners[3].X, corners[3].Y)
                    };
                    if (MathRoutines.IntersectsWithAnyLineSegment(center, target, edge))
                    {
                        calloutStart = edge[0];
                        calloutEnd = edge[1];
                        found = true;
                        onBottom = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] edge = new RD.PointFloat[]
                    {
                    new RD.PointFloat(corners[0].X, corners[0].Y),
                    new RD.PointFloat(corners[2].X, corners[2].Y)
                    };
                    if (MathRoutines.IntersectsWithAnyLineSegment(center, target, edge))
                    {
                        calloutStart = edge[0];
                        calloutEnd = edge[1];
                        found = true;
                        onLeft = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] edge = new RD.PointFloat[]
                    {
                    new RD.PointFloat(corners[1].X, corners[1].Y),
                    new RD.PointFloat(corners[3].X, corners[3].Y)
                    };
                    if (MathRoutines.IntersectsWithAnyLineSegment(center, target, edge))
                    {
                        calloutStart = edge[0];
                        calloutEnd = edge[1];
                        found = true;
                        onRight = true;
                    }
                }
                // The wedge base is narrowed to the quarter of the edge nearer the target. For a
                // top edge from (0,0) to (100,0) and a target at (90,−40), the point at 75 is
                // nearer than the point at 25, so the base runs from (50,0) to (75,0).
                if (onBottom
                || onLeft
                || onTop
                || onRight)
                {
                    RD.PointFloat quarter = ChartTools.SolvePointBetweenPoints(calloutStart, calloutEnd, 0.25f);
                    RD.PointFloat middle = ChartTools.SolvePointBetweenPoints(calloutStart, calloutEnd, 0.5f);
                    RD.PointFloat threeQuarters = ChartTools.SolvePointBetweenPoints(calloutStart, calloutEnd, 0.75f);
                    float distanceQuarter = (target.X - quarter.X) * (target.X - quarter.X)
                         + (target.Y - quarter.Y) * (target.Y - quarter.Y);
                    float distanceThreeQuarters = (target.X - threeQuarters.X) * (target.X - threeQuarters.X)
                         + (target.Y - threeQuarters.Y) * (target.Y - threeQuarters.Y);
                    if (distanceQuarter < distanceThreeQuarters)
                    {
                        calloutStart = quarter;
                        calloutEnd = middle;
                    }
                    else
                    {
                        calloutStart = middle;
                        calloutEnd = threeQuarters;
                    }
                }
            }
            // Six vertices form triangles (0,3,2) and (0,1,3), which cover the rectangle; a wedge
            // adds three more.
            int count = 6;
            if (m_style == AnnotationStyle.Callout
            && found)
            {
                count += 3;
            }
            RD.PointFloat[] points = new RD.PointFloat[count];
            int index = 0;
            points[index].X = corners[0].X;
            points[index++].Y = corners[0].Y;
            points[index].X = corners[3].X;
            points[index++].Y = corners[3].Y;
            points[index].X = corners[2].X;
            points[index++].Y = corners[2].Y;
            points[index].X = corners[0].X;
            points[index++].Y = corners[0].Y;
            points[index].X = corners[1].X;
            points[index++].Y = corners[1].Y;
            points[index].X = corners[3].X;
            points[index++].Y = corners[3].Y;
            // Bottom and left wedges list start, end, target, while top and right list start,
            // target, end. The winding depends on which side the wedge is on.
            if (onBottom
            || onLeft)
            {
                points[index].X = calloutStart.X;
                points[index++].Y = calloutStart.Y;
                points[index].X = calloutEnd.X;
                points[index++].Y = calloutEnd.Y;
                points[index].X = target.X;
                points[index++].Y = target.Y;
            }
            else
            if (onTop
            || onRight)
            {
                points[index].X = calloutStart.X;
                points[index++].Y = calloutStart.Y;
                points[index].X = target.X;
                points[index++].Y = target.Y;
                points[index].X = calloutEnd.X;
                points[index++].Y = calloutEnd.Y;
            }
            return points;
        }

        /// <summary>
        /// Walks the outline clockwise, 0 → 1 → 3 → 2 → 0, inserting start, target and end on the
        /// edge that holds the wedge. Bottom and left edges were defined from 2 to 3 and from 0 to
        /// 2 but are walked the other way, so their wedge points go in reverse order. The closing
        /// corner is written twice, so an outline without a wedge has 6 points.
        /// </summary>
        private RD.PointFloat[] CreateRectangleBorderPoints(SharpDX.Vector2[] corners, RD.PointFloat target, RD.PointFloat calloutStart, RD.PointFloat calloutEnd, bool onTop, bool onBottom, bool onLeft, bool onRight, bool found)
        {
            int count = 6;
            if (m_style == AnnotationStyle.Callout
            && found)
            {
                count += 3;
            }
            RD.PointFloat[] array = new RD.PointFloat[count];
            int index = 0;
            array[index].X = corners[0].X;
            array[index++].Y = corners[0].Y;
            if (onTop)
            {
                array[index].X = calloutStart.X;
                array[index++].Y = calloutStart.Y;
                array[index].X = target.X;
                array[index++].Y = target.Y;
                array[index].X = calloutEnd.X;
                array[index++].Y = calloutEnd.Y;
            }
            array[index].X = corners[1].X;
            array[index++].Y = corners[1].Y;
            if (onRight)
            {
                array[index].X = calloutStart.X;
                array[index++].Y = calloutStart.Y;
                array[index].X = target.X;
                array[index++].Y = target.Y;
                array[index].X = calloutEnd.X;
                array[index++].Y = calloutEnd.Y;
            }
            array[index].X = corners[3].X;
            array[index++].Y = corners[3].Y;
            if (onBottom)
            {
                array[index].X = calloutEnd.X;
                array[index++].Y = calloutEnd.Y;
                array[index].X = target.X;
                array[index++].Y = target.Y;
                array[index].X = calloutStart.X;
                array[index++].Y = calloutStart.Y;
            }
            array[index].X = corners[2].X;
            array[index++].Y = corners[2].Y;
            if (onLeft)
            {
                array[index].X = calloutEnd.X;
                array[index++].Y = calloutEnd.Y;
                array[index].X = target.X;
                array[index++].Y = target.Y;
                array[index].X = calloutStart.X;
                array[index++].Y = calloutStart.Y;
            }
            array[index].X = corners[0].X;
            array[index++].Y = corners[0].Y;
            array[index].X = corners[0].X;
            array[index].Y = corners[0].Y;
            return array;
        }

        /// <summary>
        /// Ellipse body. A circle of radius 0.5 is sampled, scaled by the size, offset by half the
        /// size, and placed with the body transform, so it fills the body's bounding box. The fill
        /// is a triangle fan around the center, and the border is the closed outline.
        /// </summary>
        internal void pablv(SharpDX.Matrix transform, RD.PointFloat center, SharpDX.Vector2[] corners, RD.PointFloat target, RD.SizeFloat size, ref RenderItem fillItem, ref RenderItem borderItem)
        {
            double maxDimension = size.Width;
            if (size.Height > maxDimension)
            {
                maxDimension = size.Height;
            }
            // The sample count grows with the square root of the larger side: 100 pixels gives 4 +
            // 2 × 14 = 32 points.
            int segmentCount = 4 + 2 * (int)Math.Sqrt(2.0 * maxDimension);
            SharpDX.Vector2 vector = new SharpDX.Vector2(0.5f, 0f);
            SharpDX.Matrix rotation = SharpDX.Matrix.Identity;
            SharpDX.Vector2[] unitPoints = new SharpDX.Vector2[segmentCount];
            for (int i = 0; i < segmentCount; i++)
            {
                unitPoints[i] = SharpDX.Vector2.TransformCoordinate(vector, rotation);
                // Each rotation is computed for the next point; the first point uses the identity,
                // so it sits at angle 0.
                rotation = SharpDX.Matrix.RotationZ((i + 1) * 2f * (float)Math.PI / segmentCount);
            }
            SharpDX.Matrix scaling = SharpDX.Matrix.Scaling(size.Width, size.Height, 1f);
            SharpDX.Matrix translation = SharpDX.Matrix.Translation(size.Width / 2f, size.Height / 2f, 0f);
            SharpDX.Matrix fullTransform = scaling * translation * transform;
            SharpDX.Vector2[] ellipsePoints = new SharpDX.Vector2[unitPoints.Length];
            SharpDX.Vector2.TransformCoordinate(unitPoints, ref fullTransform, ellipsePoints);
            int fillCount = segmentCount * 3;
            RD.PointFloat[] fillPoints = new RD.PointFloat[fillCount];
            int index = 0;
            for (int i = 0; i < segmentCount; i++)
            {
                // The last triangle wraps back to the first sample to close the fan.
                if (i >= segmentCount - 1)
                {
                    fillPoints[index].X = ellipsePoints[i].X;
                    fillPoints[index++].Y = ellipsePoints[i].Y;
                    fillPoints[index].X = ellipsePoints[0].X;
                    fillPoints[index++].Y = ellipsePoints[0].Y;
                    fillPoints[index].X = center.X;
                    fillPoints[index++].Y = center.Y;
                }
                else
                {
                    fillPoints[index].X = ellipsePoints[i].X;
                    fillPoints[index++].Y = ellipsePoints[i].Y;
                    fillPoints[index].X = ellipsePoints[i + 1].X;
                    fillPoints[index++].Y = ellipsePoints[i + 1].Y;
                    fillPoints[index].X = center.X;
                    fillPoints[index++].Y = center.Y;
                }
            }
            if (index != fillCount)
            {
                Array.Resize<RD.PointFloat>(ref fillPoints, index);
            }
            m_Chart.m_rd.MakeTriangleListDrawData(
                ref fillItem,
                fillPoints,
                m_iGeometryColor);
            if (m_bBorderVisible)
            {
                // The outline repeats points 0 and 1 after the last sample, so the line closes and
                // then overlaps one segment past the join.
                RD.PointFloat[] borderPoints = new RD.PointFloat[segmentCount + 2];
                int borderIndex = 0;
                for (int i = 0; i < segmentCount; i++)
                {
                    borderPoints[borderIndex].X = ellipsePoints[i].X;
                    borderPoints[borderIndex++].Y = ellipsePoints[i].Y;
                }
                borderPoints[borderIndex].X = ellipsePoints[0].X;
                borderPoints[borderIndex++].Y = ellipsePoints[0].Y;
                borderPoints[borderIndex].X = ellipsePoints[1].X;
                borderPoints[borderIndex].Y = ellipsePoints[1].Y;
                m_Chart.m_rd.MakeLineDrawData(RD.LineDrawDataType.Undefined,
                    ref borderItem,
                    borderPoints,
                    false,
                    (float)m_lineStyleBorder.m_dWidth,
                    ConvertTools.ToLineDash(m_lineStyleBorder.m_enumPattern),
                    m_lineStyleBorder.m_iPatternScale,
                    (RenderAntialias)m_lineStyleBorder.m_enumAntiAliasing,
                    m_lineStyleBorder.natja.ToArgb(),
                    m_lineStyleBorder.natjn,
                    true,
                    false,
                    true);

                UpdateBorderBounds(borderPoints);
            }
        }

        /// <summary>
        /// Triangle body: the two top corners and the midpoint of the bottom edge, so the apex
        /// points down in body space. The border closes on the first point and repeats it once.
        /// </summary>
        internal void pablw(SharpDX.Matrix transform, RD.PointFloat center, SharpDX.Vector2[] corners, RD.PointFloat target, RD.SizeFloat size, ref RenderItem fillItem, ref RenderItem borderItem)
        {
            RD.PointFloat[] array = new RD.PointFloat[3];
            {
                array[0].X = corners[0].X;
                array[0].Y = corners[0].Y;
                array[1].X = corners[1].X;
                array[1].Y = corners[1].Y;
                array[2].X = (corners[2].X + corners[3].X) / 2f;
                array[2].Y = (corners[2].Y + corners[3].Y) / 2f;
            }
            RD.PointFloat[] array2 = new RD.PointFloat[3];
            array2[0].X = array[0].X;
            array2[0].Y = array[0].Y;
            array2[1].X = array[1].X;
            array2[1].Y = array[1].Y;
            array2[2].X = array[2].X;
            array2[2].Y = array[2].Y;
            m_Chart.m_rd.MakeTriangleDrawData(
                ref fillItem,
                array2,
                m_iGeometryColor,
                true
                );

            if (m_bBorderVisible)
            {
                RD.PointFloat[] array3 = new RD.PointFloat[5];
                int index = 0;
                for (int i = 0; i < 3; i++)
                {
                    array3[index].X = array[i].X;
                    array3[index++].Y = array[i].Y;
                }
                array3[index].X = array[0].X;
                array3[index++].Y = array[0].Y;
                array3[index].X = array[0].X;
                array3[index].Y = array[0].Y;
                m_Chart.m_rd.MakeLineDrawData(RD.LineDrawDataType.Undefined,
                    ref borderItem,
                    array3,
                    false,
                    (float)m_lineStyleBorder.m_dWidth,
                    ConvertTools.ToLineDash(m_lineStyleBorder.m_enumPattern),
                    m_lineStyleBorder.m_iPatternScale,
                    (RenderAntialias)m_lineStyleBorder.m_enumAntiAliasing,
                    m_lineStyleBorder.natja.ToArgb(),
                    m_lineStyleBorder.natjn,
                    true,
                    false,
                    true);

                UpdateBorderBounds(array3);
            }
        }

        /// <summary>
        /// Rounded-rectangle body for the m_rd engine. Four quarter arcs are sampled, each is moved
        /// to its corner center, and the straight edges are joined. For RoundedCallout a wedge is
        /// added to the first edge or arc crossed by the center-to-target line. The fill is a
        /// triangle list, and the border a closed polyline.
        /// </summary>
        internal void pablx(SharpDX.Matrix transform, RD.PointFloat center, RD.PointFloat target, RD.SizeFloat size, ref RenderItem fillItem, ref RenderItem borderItem, ref RenderItem extraItem)
        {
            float radius = m_iCornerRoundRadius;
            // The radius is limited to half of each side: a 30 × 12 body with radius 10 ends up
            // with radius 6.
            if (size.Width < 2f * radius)
            {
                radius = size.Width / 2f;
            }
            if (size.Height < 2f * radius)
            {
                radius = size.Height / 2f;
            }
            int segmentCount = 4 + 2 * (int)Math.Sqrt(2.0 * radius);
            // The count is raised to the next multiple of 4 strictly above it, so every quadrant
            // gets the same number of steps. Radius 10 gives 4 + 2 × 4 = 12, which becomes 16, a
            // quarter of 4.
            segmentCount = segmentCount + 4 - segmentCount % 4;
            // Very small radii use a fixed count of 8, that is, two steps per corner.
            if (radius <= 4f)
            {
                segmentCount = 8;
            }
            int quarter = segmentCount / 4;
            SharpDX.Vector2 vector = new SharpDX.Vector2(radius, 0f);
            SharpDX.Matrix rotation = SharpDX.Matrix.Identity;
            // The +4 leaves room for the full circle, indices 0 to segmentCount, where the last
            // point repeats angle 0. Only the first quadrant is computed; the other three are
            // mirrored from it below.
            SharpDX.Vector2[] circle = new SharpDX.Vector2[segmentCount + 4];
            int index = 0;
            circle[0].X = radius;
            circle[0].Y = 0f;
            for (int i = 1; i < quarter; i++)
            {
                rotation = SharpDX.Matrix.RotationZ(i * 2f * (float)Math.PI / segmentCount);
                index++;
                circle[index] = SharpDX.Vector2.TransformCoordinate(vector, rotation);
            }
            index++;
            circle[index].X = 0f;
            circle[index].Y = radius;
            index++;
            int arcLength = quarter + 1;
            // Mirroring fills quadrant 2 as (−x, y) from the first quadrant read backwards,
            // quadrant 3 as (−x, −y), and quadrant 4 as (x, −y). With quarter 4, index k ends up
            // at 22.5 × k degrees for k from 0 to 16.
            for (int i = 1; i <= quarter; i++)
            {
                circle[index].X = -1 * circle[quarter - i].X;
                circle[index].Y = circle[quarter - i].Y;
                circle[index + quarter].X = -1 * circle[i].X;
                circle[index + quarter].Y = -1 * circle[i].Y;
                circle[index + quarter * 2].X = circle[quarter - i].X;
                circle[index + quarter * 2].Y = -1 * circle[quarter - i].Y;
                index++;
            }
            // With y pointing down, angles 0 to 90 degrees run from (r, 0) to (0, r), which is the
            // bottom-right corner; the other arcs follow every quarter. Each arc has quarter + 1
            // points and shares its end points with its neighbours.
            SharpDX.Vector2[] arcBottomRight = new SharpDX.Vector2[arcLength];
            Array.Copy(circle, 0, arcBottomRight, 0, arcLength);
            SharpDX.Vector2[] arcBottomLeft = new SharpDX.Vector2[arcLength];
            Array.Copy(circle, quarter, arcBottomLeft, 0, arcLength);
            SharpDX.Vector2[] arcTopLeft = new SharpDX.Vector2[arcLength];
            Array.Copy(circle, 2 * quarter, arcTopLeft, 0, arcLength);
            SharpDX.Vector2[] arcTopRight = new SharpDX.Vector2[arcLength];
            Array.Copy(circle, 3 * quarter, arcTopRight, 0, arcLength - 1);
            // The last point of the top-right arc is the circle's start at angle 0, so the arc
            // closes onto the right edge.
            arcTopRight[quarter] = circle[0];
            // Truncating the translation works on this method's own copy of the transform, since
            // Matrix is a struct; the caller's transform does not change.
            transform.TranslationVector = new SharpDX.Vector3(
                (float)(int)transform.TranslationVector.X,
                (float)(int)transform.TranslationVector.Y,
                transform.TranslationVector.Z);

            // Each arc is first moved to its corner's circle center in body space, for example (r,
            // r) for the top-left, and then placed with the body transform.
            SharpDX.Matrix arcTransform = SharpDX.Matrix.Translation(radius, radius, 0f) * transform;
            SharpDX.Vector2.TransformCoordinate(arcTopLeft, ref arcTransform, arcTopLeft);
            arcTransform = SharpDX.Matrix.Translation(radius, size.Height - radius, 0f) * transform;
            SharpDX.Vector2.TransformCoordinate(arcBottomLeft, ref arcTransform, arcBottomLeft);
            arcTransform = SharpDX.Matrix.Translation(size.Width - radius, size.Height - radius, 0f) * transform;
            SharpDX.Vector2.TransformCoordinate(arcBottomRight, ref arcTransform, arcBottomRight);
            arcTransform = SharpDX.Matrix.Translation(size.Width - radius, radius, 0f) * transform;
            SharpDX.Vector2.TransformCoordinate(arcTopRight, ref arcTransform, arcTopRight);

            // The straight edges start and end where the arcs do; for example leftEdgeTop is (0,
            // r) and topEdgeRight is (width − r, 0) in body space.
            SharpDX.Vector2 leftEdgeTop;
            leftEdgeTop.X = arcTopLeft[0].X;
            leftEdgeTop.Y = arcTopLeft[0].Y;
            SharpDX.Vector2 leftEdgeBottom;
            leftEdgeBottom.X = arcBottomLeft[quarter].X;
            leftEdgeBottom.Y = arcBottomLeft[quarter].Y;
            SharpDX.Vector2 rightEdgeTop;
            rightEdgeTop.X = arcTopRight[quarter].X;
            rightEdgeTop.Y = arcTopRight[quarter].Y;
            SharpDX.Vector2 rightEdgeBottom;
            rightEdgeBottom.X = arcBottomRight[0].X;
            rightEdgeBottom.Y = arcBottomRight[0].Y;
            // The corner circle centers, used as fan centers for the arc triangles, are placed
            // with a translation passed through RoundToInt.
            transform.M41 = MathRoutines.RoundToInt(transform.M41);
            transform.M42 = MathRoutines.RoundToInt(transform.M42);
            SharpDX.Vector2 topEdgeLeft;
            topEdgeLeft.X = arcTopLeft[quarter].X;
            topEdgeLeft.Y = arcTopLeft[quarter].Y;
            SharpDX.Vector2 centerTopLeft;
            centerTopLeft.X = radius;
            centerTopLeft.Y = radius;
            centerTopLeft = SharpDX.Vector2.TransformCoordinate(centerTopLeft, transform);
            SharpDX.Vector2 topEdgeRight;
            topEdgeRight.X = arcTopRight[0].X;
            topEdgeRight.Y = arcTopRight[0].Y;
            SharpDX.Vector2 centerTopRight;
            centerTopRight.X = size.Width - radius;
            centerTopRight.Y = radius;
            centerTopRight = SharpDX.Vector2.TransformCoordinate(centerTopRight, transform);
            SharpDX.Vector2 centerBottomLeft;
            centerBottomLeft.X = radius;
            centerBottomLeft.Y = size.Height - radius;
            centerBottomLeft = SharpDX.Vector2.TransformCoordinate(centerBottomLeft, transform);
            SharpDX.Vector2 bottomEdgeLeft;
            bottomEdgeLeft.X = arcBottomLeft[0].X;
            bottomEdgeLeft.Y = arcBottomLeft[0].Y;
            SharpDX.Vector2 centerBottomRight;
            centerBottomRight.X = size.Width - radius;
            centerBottomRight.Y = size.Height - radius;
            centerBottomRight = SharpDX.Vector2.TransformCoordinate(centerBottomRight, transform);
            SharpDX.Vector2 bottomEdgeRight;
            bottomEdgeRight.X = arcBottomRight[quarter].X;
            bottomEdgeRight.Y = arcBottomRight[quarter].Y;

            RD.PointFloat calloutStart = default(RD.PointFloat);
            RD.PointFloat calloutEnd = default(RD.PointFloat);
            bool onTop = false,
                 onBottom = false,
                 onLeft = false,
                 onRight = false,
                 onTopLeft = false,
                 onTopRight = false,
                 onBottomLeft = false,
                 onBottomRight = false;
            // Straight edges are tested first, in the order top, bottom, left, right, and the
            // corner arcs after them. The first crossing wins, so only one wedge is ever added.
            if (m_style == AnnotationStyle.RoundedCallout)
            {
                bool found = false;
                if (!found)
                {
                    RD.PointFloat[] edge = new RD.PointFloat[]
                    {
                        new RD.PointFloat(topEdgeLeft.X, topEdgeLeft.Y),
                        new RD.PointFloat(topEdgeRight.X, topEdgeRight.Y)
                    };
                    if (MathRoutines.IntersectsWithAnyLineSegment(center, target, edge))
                    {
                        calloutStart = edge[0];
                        calloutEnd = edge[1];
                        found = true;
                        onTop = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] edge = new RD.PointFloat[]
                    {
                        new RD.PointFloat(bottomEdgeLeft.X, bottomEdgeLeft.Y),
                        new RD.PointFloat(bottomEdgeRight.X, bottomEdgeRight.Y)
                    };
                    if (MathRoutines.IntersectsWithAnyLineSegment(center, target, edge))
                    {
                        calloutStart = edge[0];
                        calloutEnd = edge[1];
                        found = true;
                        onBottom = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] edge = new RD.PointFloat[]
                    {
                        new RD.PointFloat(leftEdgeTop.X, leftEdgeTop.Y),
                        new RD.PointFloat(leftEdgeBottom.X, leftEdgeBottom.Y)
                    };
                    if (MathRoutines.IntersectsWithAnyLineSegment(center, target, edge))
                    {
                        calloutStart = edge[0];
                        calloutEnd = edge[1];
                        found = true;
                        onLeft = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] edge = new RD.PointFloat[]
                    {
                        new RD.PointFloat(rightEdgeTop.X, rightEdgeTop.Y),
                        new RD.PointFloat(rightEdgeBottom.X, rightEdgeBottom.Y)
                    };
                    if (MathRoutines.IntersectsWithAnyLineSegment(center, target, edge))
                    {
                        calloutStart = edge[0];
                        calloutEnd = edge[1];
                        found = true;
                        onRight = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] arc = GeometryTools.ToPointFloats(arcTopLeft);
                    if (MathRoutines.IntersectsWithAnyLineSegment(center, target, arc))
                    {
                        // When the line crosses a corner arc, the wedge replaces the whole arc:
                        // its base runs from the arc's first point to its last.
                        calloutStart = arc[0];
                        calloutEnd = arc[arcLength - 1];
                        found = true;
                        onTopLeft = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] arc = GeometryTools.ToPointFloats(arcBottomLeft);
                    if (MathRoutines.IntersectsWithAnyLineSegment(center, target, arc))
                    {
                        calloutStart = arc[0];
                        calloutEnd = arc[arcLength - 1];
                        found = true;
                        onBottomLeft = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] arc = GeometryTools.ToPointFloats(arcTopRight);
                    if (MathRoutines.IntersectsWithAnyLineSegment(center, target, arc))
                    {
                        calloutStart = arc[0];
                        calloutEnd = arc[arcLength - 1];
                        found = true;
                        onTopRight = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] arc = GeometryTools.ToPointFloats(arcBottomRight);
                    if (MathRoutines.IntersectsWithAnyLineSegment(center, target, arc))
                    {
                        calloutStart = arc[0];
                        calloutEnd = arc[arcLength - 1];
                        found = true;
                        onBottomRight = true;
                    }
                }
            }
            // A wedge on a straight edge is narrowed to the quarter of the edge nearer the target,
            // as in CreateRectangleFillPoints.
            if (onBottom
            || onLeft
            || onTop
            || onRight)
            {
                RD.PointFloat quarterPoint = ChartTools.SolvePointBetweenPoints(calloutStart, calloutEnd, 0.25f);
                RD.PointFloat middlePoint = ChartTools.SolvePointBetweenPoints(calloutStart, calloutEnd, 0.5f);
                RD.PointFloat threeQuarterPoint = ChartTools.SolvePointBetweenPoints(calloutStart, calloutEnd, 0.75f);
                float distanceQuarter = (target.X - quarterPoint.X) * (target.X - quarterPoint.X)
                            + (target.Y - quarterPoint.Y) * (target.Y - quarterPoint.Y);
                float distanceThreeQuarters = (target.X - threeQuarterPoint.X) * (target.X - threeQuarterPoint.X)
                            + (target.Y - threeQuarterPoint.Y) * (target.Y - threeQuarterPoint.Y);
                if (distanceQuarter < distanceThreeQuarters)
                {
                    calloutStart = quarterPoint;
                    calloutEnd = middlePoint;
                }
                else
                {
                    calloutStart = middlePoint;
                    calloutEnd = threeQuarterPoint;
                }
            }
            // Triangle budget: one per arc step (segmentCount in all) plus six for the straight
            // parts. A corner wedge drops one arc (3/4 of the steps) and adds two triangles, and
            // an edge wedge adds one. With 16 segments that is 22, 20 or 23 triangles.
            int triangleCount = segmentCount + 6;
            if (onBottomLeft
            || onBottomRight
            || onTopLeft
            || onTopRight)
            {
                triangleCount = segmentCount * 3 / 4 + 2 + 6;
            }
            else
            if (onBottom
            || onLeft
            || onTop
            || onRight)
            {
                triangleCount = segmentCount + 6 + 1;
            }
            RD.PointFloat[] fillPoints = null;
            int fillCount = triangleCount * 3;
            fillPoints = new RD.PointFloat[fillCount];
            int fillIndex = 0;
            // A corner hit by the wedge gets two triangles instead of its arc fan: the base with
            // the corner center, and the base with the target.
            if (onTopLeft)
            {
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
                fillPoints[fillIndex].X = centerTopLeft.X;
                fillPoints[fillIndex++].Y = centerTopLeft.Y;
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = target.X;
                fillPoints[fillIndex++].Y = target.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
            }
            else
            {
                for (int i = 0; i < quarter; i++)
                {
                    fillPoints[fillIndex].X = arcTopLeft[i].X;
                    fillPoints[fillIndex++].Y = arcTopLeft[i].Y;
                    fillPoints[fillIndex].X = arcTopLeft[i + 1].X;
                    fillPoints[fillIndex++].Y = arcTopLeft[i + 1].Y;
                    fillPoints[fillIndex].X = centerTopLeft.X;
                    fillPoints[fillIndex++].Y = centerTopLeft.Y;
                }
            }
            if (onBottomLeft)
            {
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
                fillPoints[fillIndex].X = centerBottomLeft.X;
                fillPoints[fillIndex++].Y = centerBottomLeft.Y;
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = target.X;
                fillPoints[fillIndex++].Y = target.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
            }
            else
            {
                for (int i = 0; i < quarter; i++)
                {
                    fillPoints[fillIndex].X = arcBottomLeft[i].X;
                    fillPoints[fillIndex++].Y = arcBottomLeft[i].Y;
                    fillPoints[fillIndex].X = arcBottomLeft[i + 1].X;
                    fillPoints[fillIndex++].Y = arcBottomLeft[i + 1].Y;
                    fillPoints[fillIndex].X = centerBottomLeft.X;
                    fillPoints[fillIndex++].Y = centerBottomLeft.Y;
                }
            }
            if (onBottomRight)
            {
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
                fillPoints[fillIndex].X = centerBottomRight.X;
                fillPoints[fillIndex++].Y = centerBottomRight.Y;
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = target.X;
                fillPoints[fillIndex++].Y = target.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
            }
            else
            {
                for (int i = 0; i < quarter; i++)
                {
                    fillPoints[fillIndex].X = arcBottomRight[i].X;
                    fillPoints[fillIndex++].Y = arcBottomRight[i].Y;
                    fillPoints[fillIndex].X = arcBottomRight[i + 1].X;
                    fillPoints[fillIndex++].Y = arcBottomRight[i + 1].Y;
                    fillPoints[fillIndex].X = centerBottomRight.X;
                    fillPoints[fillIndex++].Y = centerBottomRight.Y;
                }
            }
            if (onTopRight)
            {
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
                fillPoints[fillIndex].X = centerTopRight.X;
                fillPoints[fillIndex++].Y = centerTopRight.Y;
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = target.X;
                fillPoints[fillIndex++].Y = target.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
            }
            else
            {
                for (int i = 0; i < quarter; i++)
                {
                    fillPoints[fillIndex].X = arcTopRight[i].X;
                    fillPoints[fillIndex++].Y = arcTopRight[i].Y;
                    fillPoints[fillIndex].X = arcTopRight[i + 1].X;
                    fillPoints[fillIndex++].Y = arcTopRight[i + 1].Y;
                    fillPoints[fillIndex].X = centerTopRight.X;
                    fillPoints[fillIndex++].Y = centerTopRight.Y;
                }
            }
            // Six triangles cover the straight parts between the arcs: two for the top band, two
            // for the bottom band and two for the middle rectangle.
            fillPoints[fillIndex].X = topEdgeLeft.X;
            fillPoints[fillIndex++].Y = topEdgeLeft.Y;
            fillPoints[fillIndex].X = arcTopRight[quarter].X;
            fillPoints[fillIndex++].Y = arcTopRight[quarter].Y;
            fillPoints[fillIndex].X = arcTopLeft[0].X;
            fillPoints[fillIndex++].Y = arcTopLeft[0].Y;
            fillPoints[fillIndex].X = topEdgeLeft.X;
            fillPoints[fillIndex++].Y = topEdgeLeft.Y;
            fillPoints[fillIndex].X = topEdgeRight.X;
            fillPoints[fillIndex++].Y = topEdgeRight.Y;
            fillPoints[fillIndex].X = arcTopRight[quarter].X;
            fillPoints[fillIndex++].Y = arcTopRight[quarter].Y;
            fillPoints[fillIndex].X = arcBottomLeft[quarter].X;
            fillPoints[fillIndex++].Y = arcBottomLeft[quarter].Y;
            fillPoints[fillIndex].X = bottomEdgeRight.X;
            fillPoints[fillIndex++].Y = bottomEdgeRight.Y;
            fillPoints[fillIndex].X = bottomEdgeLeft.X;
            fillPoints[fillIndex++].Y = bottomEdgeLeft.Y;
            fillPoints[fillIndex].X = arcBottomLeft[quarter].X;
            fillPoints[fillIndex++].Y = arcBottomLeft[quarter].Y;
            fillPoints[fillIndex].X = arcBottomRight[0].X;
            fillPoints[fillIndex++].Y = arcBottomRight[0].Y;
            fillPoints[fillIndex].X = bottomEdgeRight.X;
            fillPoints[fillIndex++].Y = bottomEdgeRight.Y;
            fillPoints[fillIndex].X = leftEdgeTop.X;
            fillPoints[fillIndex++].Y = leftEdgeTop.Y;
            fillPoints[fillIndex].X = rightEdgeBottom.X;
            fillPoints[fillIndex++].Y = rightEdgeBottom.Y;
            fillPoints[fillIndex].X = leftEdgeBottom.X;
            fillPoints[fillIndex++].Y = leftEdgeBottom.Y;
            fillPoints[fillIndex].X = leftEdgeTop.X;
            fillPoints[fillIndex++].Y = leftEdgeTop.Y;
            fillPoints[fillIndex].X = rightEdgeTop.X;
            fillPoints[fillIndex++].Y = rightEdgeTop.Y;
            fillPoints[fillIndex].X = rightEdgeBottom.X;
            fillPoints[fillIndex++].Y = rightEdgeBottom.Y;
            // The edge wedge triangle; vertex order differs per side, as in the rectangle builder.
            if (onTop)
            {
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = target.X;
                fillPoints[fillIndex++].Y = target.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
            }
            else
            if (onLeft)
            {
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
                fillPoints[fillIndex].X = target.X;
                fillPoints[fillIndex++].Y = target.Y;
            }
            else
            if (onBottom)
            {
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
                fillPoints[fillIndex].X = target.X;
                fillPoints[fillIndex++].Y = target.Y;
            }
            else
            if (onRight)
            {
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = target.X;
                fillPoints[fillIndex++].Y = target.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
            }
            if (fillIndex != fillCount)
            {
                Array.Resize<RD.PointFloat>(ref fillPoints, fillIndex);
            }
            m_Chart.m_rd.MakeTriangleDrawData(
                ref fillItem,
                fillPoints,
                m_iGeometryColor,
                true);

            // Border budget: four arcs of quarter + 1 points plus two closing points, which is 22
            // for quarter 4. A corner wedge swaps one arc for its three points, and an edge wedge
            // adds three.
            int borderCount = 8 + 4 * (quarter - 1) + 2;
            if (onBottomLeft
            || onBottomRight
            || onTopLeft
            || onTopRight)
            {
                borderCount = 3 * (quarter + 1) + 3 + 2;
            }
            else
            if (onBottom
            || onLeft
            || onTop
            || onRight)
            {
                borderCount = 4 * (quarter + 1) + 3 + 2;
            }
            RD.PointFloat[] borderPoints = new RD.PointFloat[borderCount];
            int borderIndex = 0;
            // The outline runs top-left arc, top edge, top-right, right edge, bottom-right, bottom
            // edge, bottom-left, left edge. A wedge on the bottom or left is inserted end-first
            // because those edges are walked backwards.
            if (onTopLeft)
            {
                borderPoints[borderIndex].X = calloutStart.X;
                borderPoints[borderIndex++].Y = calloutStart.Y;
                borderPoints[borderIndex].X = target.X;
                borderPoints[borderIndex++].Y = target.Y;
                borderPoints[borderIndex].X = calloutEnd.X;
                borderPoints[borderIndex++].Y = calloutEnd.Y;
            }
            else
            {
                for (int i = 0; i < arcLength; i++)
                {
                    borderPoints[borderIndex].X = arcTopLeft[i].X;
                    borderPoints[borderIndex++].Y = arcTopLeft[i].Y;
                }
            }
            if (onTop)
            {
                borderPoints[borderIndex].X = calloutStart.X;
                borderPoints[borderIndex++].Y = calloutStart.Y;
                borderPoints[borderIndex].X = target.X;
                borderPoints[borderIndex++].Y = target.Y;
                borderPoints[borderIndex].X = calloutEnd.X;
                borderPoints[borderIndex++].Y = calloutEnd.Y;
            }
            if (onTopRight)
            {
                borderPoints[borderIndex].X = calloutStart.X;
                borderPoints[borderIndex++].Y = calloutStart.Y;
                borderPoints[borderIndex].X = target.X;
                borderPoints[borderIndex++].Y = target.Y;
                borderPoints[borderIndex].X = calloutEnd.X;
                borderPoints[borderIndex++].Y = calloutEnd.Y;
            }
            else
            {
                for (int i = 0; i < arcLength; i++)
                {
                    borderPoints[borderIndex].X = arcTopRight[i].X;
                    borderPoints[borderIndex++].Y = arcTopRight[i].Y;
                }
            }
            if (onRight)
            {
                borderPoints[borderIndex].X = calloutStart.X;
                borderPoints[borderIndex++].Y = calloutStart.Y;
                borderPoints[borderIndex].X = target.X;
                borderPoints[borderIndex++].Y = target.Y;
                borderPoints[borderIndex].X = calloutEnd.X;
                borderPoints[borderIndex++].Y = calloutEnd.Y;
            }
            if (onBottomRight)
            {
                borderPoints[borderIndex].X = calloutStart.X;
                borderPoints[borderIndex++].Y = calloutStart.Y;
                borderPoints[borderIndex].X = target.X;
                borderPoints[borderIndex++].Y = target.Y;
                borderPoints[borderIndex].X = calloutEnd.X;
                borderPoints[borderIndex++].Y = calloutEnd.Y;
            }
            else
            {
                for (int i = 0; i < arcLength; i++)
                {
                    borderPoints[borderIndex].X = arcBottomRight[i].X;
                    borderPoints[borderIndex++].Y = arcBottomRight[i].Y;
                }
            }
            if (onBottom)
            {
                borderPoints[borderIndex].X = calloutEnd.X;
                borderPoints[borderIndex++].Y = calloutEnd.Y;
                borderPoints[borderIndex].X = target.X;
                borderPoints[borderIndex++].Y = target.Y;
                borderPoints[borderIndex].X = calloutStart.X;
                borderPoints[borderIndex++].Y = calloutStart.Y;
            }
            if (onBottomLeft)
            {
                borderPoints[borderIndex].X = calloutStart.X;
                borderPoints[borderIndex++].Y = calloutStart.Y;
                borderPoints[borderIndex].X = target.X;
                borderPoints[borderIndex++].Y = target.Y;
                borderPoints[borderIndex].X = calloutEnd.X;
                borderPoints[borderIndex++].Y = calloutEnd.Y;
            }
            else
            {
                for (int i = 0; i < arcLength; i++)
                {
                    borderPoints[borderIndex].X = arcBottomLeft[i].X;
                    borderPoints[borderIndex++].Y = arcBottomLeft[i].Y;
                }
            }
            if (onLeft)
            {
                borderPoints[borderIndex].X = calloutEnd.X;
                borderPoints[borderIndex++].Y = calloutEnd.Y;
                borderPoints[borderIndex].X = target.X;
                borderPoints[borderIndex++].Y = target.Y;
                borderPoints[borderIndex].X = calloutStart.X;
                borderPoints[borderIndex++].Y = calloutStart.Y;
            }
            // Closes on the first outline point and repeats it once.
            borderPoints[borderIndex].X = borderPoints[0].X;
            borderPoints[borderIndex++].Y = borderPoints[0].Y;
            borderPoints[borderIndex].X = borderPoints[0].X;
            borderPoints[borderIndex].Y = borderPoints[0].Y;
            // This builder assigns the returned object instead of passing borderItem by reference,
            // and does so only when the border is visible.
            if (m_bBorderVisible)
            {
                borderItem = m_Chart.m_rd.MakeLineDrawData(
                    borderPoints,
                    false,
                    (float)m_lineStyleBorder.m_dWidth,
                    ConvertTools.ToLineDash(m_lineStyleBorder.m_enumPattern),
                    m_lineStyleBorder.m_iPatternScale,
                    (RenderAntialias)m_lineStyleBorder.m_enumAntiAliasing,
                    m_lineStyleBorder.natja.ToArgb(),
                    m_lineStyleBorder.natjn,
                    true,
                    false,
                    true);

                UpdateBorderBounds(borderPoints);
            }
        }

        /// <summary>
        /// Axis-aligned bounds of the outline, widened on every side by the border width. Points
        /// spanning x 10 to 110 and y 20 to 70 with width 2 give (8, 18, 104, 54).
        /// </summary>
        private void UpdateBorderBounds(RD.PointFloat[] points)
        {
            float minX = Single.MaxValue;
            float minY = Single.MaxValue;
            float maxX = Single.MinValue;
            float maxY = Single.MinValue;
            {
                int length = points.Length;
                for (int i = 0; i < length; i++)
                {
                    if (points[i].X < minX)
                    {
                        minX = points[i].X;
                    }
                    if (maxX < points[i].X)
                    {
                        maxX = points[i].X;
                    }
                    if (points[i].Y < minY)
                    {
                        minY = points[i].Y;
                    }
                    if (maxY < points[i].Y)
                    {
                        maxY = points[i].Y;
                    }
                }
            }
            float lineWidth = (float)m_lineStyleBorder.m_dWidth;
            navgg = new RD.RectangleRD(
                minX - lineWidth,
                minY - lineWidth,
                (maxX - minX) + 2f * lineWidth,
                (maxY - minY) + 2f * lineWidth);
        }

        /// <summary>
        /// Path build for one sweep page through m_Chart.lmtlq. It frees the page's draw data,
        /// re-measures the text for path output, gets the placement from pabmy with pathOutput
        /// true, and passes everything to pabma.
        /// </summary>
        internal void pablz(double rangeMin, double rangeMax, int sweepPageIndex)
        {
            if (m_Chart == null
            || m_Chart.m_rd == null)
            {
                return;
            }

            // Refresh the position onscreen.
            pablg(sweepPageIndex, true);
            if (this.m_Chart.lmtlq != null)
            {
                pablk(true);
            }
            // Arrow shape?
            bool drawArrow, drawBody;
            pabmx(out drawArrow, out drawBody, rangeMin, rangeMax, sweepPageIndex);

            RD.PointFloat target, location;

            location = default(RD.PointFloat);

            RD.SizeFloat size, renderSize;

            // navhc's values are kept so that whatever pabmy writes into it can be undone after
            // its X and Y are used below.
            double previousX = navhc.X,
                 previousY = navhc.Y;
            pabmy(rangeMin, rangeMax, sweepPageIndex, out target, out location, out size, out renderSize, true);
            // Outside master-slave mode, a screen-coordinate location with both axes present is
            // recomputed from navhc through natkp.xqrng and natkq.faozf.
            if (!this.IsChartMasterSlave()
            && m_locationCoordSystem == CoordinateSystem.ScreenCoordinates
            && natkp != null
            && natkq != null)
            {
                location.X = natkp.xqrng(navhc.X, rangeMin, rangeMax);
                location.Y = natkq.faozf(navhc.Y);
                navhc.X = previousX;
                navhc.Y = previousY;
            }

            // Location, target and render size are stored before pabma runs; pabma writes location
            // and render size again and adds the size.
            if (sweepPageIndex == 0)
            {
                navgj.X = location.X;
                navgj.Y = location.Y;
                navgh.X = target.X;
                navgh.Y = target.Y;
                navgl = renderSize;
            }
            else
            {
                navgk.X = location.X;
                navgk.Y = location.Y;
                navgi.X = target.X;
                navgi.Y = target.Y;
                navgm = renderSize;
            }

            pabma(
            sweepPageIndex,
            drawArrow,
            drawBody,
            target,
            location,
            size,
            renderSize);
        }

        /// <summary>
        /// Builds the GDI paths for one page: arrow paths, body fill and border, shadow path and
        /// text position. The Create*Paths methods read navgc and navgh, so size and target must be
        /// stored first. This path output marks the page flag true, while pablm marks it false.
        /// </summary>
        internal void pabma(int sweepPageIndex, bool drawArrow, bool drawBody, RD.PointFloat target, RD.PointFloat location, RD.SizeFloat size, RD.SizeFloat renderSize)
        {
            // Free old data
            pabmw(true);

            if (m_Chart == null
            || m_Chart.lmtlq == null)
            {
                return;
            }

            navgn.X = (float)m_pnAnchor.m_dX;
            navgn.Y = (float)m_pnAnchor.m_dY;

            if (sweepPageIndex == 0)
            {
                navgj = location;
                navgc = size;
                navgl = renderSize;
            }
            else
            {
                navgk = location;
                navgd = size;
                navgm = renderSize;
            }

            if (drawArrow)
            {
                if (navhb == 0.0)
                {
                    navhb = (float)Math.Sqrt(m_dArrowEndAspectRatio);
                }
                // Unlike pablm, the path arrow also gets the begin and end width multipliers.
                m_Chart.lmtlq.dycls(
                    new RD.PointFloat[]
                    {
                    new RD.PointFloat(location.X, location.Y),
                    new RD.PointFloat(target.X, target.Y)
                    },
                    m_lineStyleArrow,
                    m_arrowStyleBegin,
                    m_fArrowBeginWidthMultiplicator,
                    m_arrowStyleEnd,
                    m_fArrowEndWidthMultiplicator,
                    navhb,
                    out navfb,
                    out navfc,
                    out navfd);
            }

            SharpDX.Vector2[] corners = new SharpDX.Vector2[4];
            RD.PointFloat[] cornerPoints = new RD.PointFloat[4];

            SharpDX.Vector2 centerVector;
            SharpDX.Matrix transform;
            SharpDX.Vector2 topLeft, topRight, bottomLeft;
            pablo(location, size, corners, cornerPoints, out centerVector, out transform, out topLeft, out topRight, out bottomLeft);

            centerVector = SharpDX.Vector2.TransformCoordinate(centerVector, transform);
            RD.PointFloat center = new RD.PointFloat(centerVector.X, centerVector.Y);

            if (sweepPageIndex == 0)
            {
                navgv = center;
            }
            else
            {
                navgw = center;
            }

            if (drawBody)
            {
                switch (m_style)
                {
                    case AnnotationStyle.Rectangle:
                    case AnnotationStyle.RectangleArrow:
                    case AnnotationStyle.Arrow:
                    case AnnotationStyle.Callout:
                        // Each builder returns the fill in navff and the border in navfe; a hidden
                        // border leaves navfe null.
                        CreateRectanglePaths(center, corners, target, out navff, out navfe);
                        break;
                    case AnnotationStyle.RoundedRectangle:
                    case AnnotationStyle.RoundedRectangleArrow:
                    case AnnotationStyle.RoundedCallout:
                        CreateRoundedRectanglePaths(transform, center, corners, out navff, out navfe);
                        break;
                    case AnnotationStyle.Ellipse:
                    case AnnotationStyle.EllipseArrow:
                        CreateEllipsePaths(transform, center, corners, out navff, out navfe);
                        break;
                    case AnnotationStyle.Triangle:
                    case AnnotationStyle.TriangleArrow:
                        CreateTrianglePaths(transform, center, corners, out navff, out navfe);
                        break;
                }

                // Callout sizing uses the same AdjustCalloutSize as pablm, and the result replaces
                // the page's render size.
                if (m_style == AnnotationStyle.RoundedCallout
                || m_style == AnnotationStyle.Callout)
                {
                    renderSize = AdjustCalloutSize(target, size, renderSize, corners, centerVector);
                    if (sweepPageIndex == 0)
                    {
                        navgl = renderSize;
                    }
                    else
                    {
                        navgm = renderSize;
                    }
                }
            }

            // The shadow copies the fill path's points, moved by the shadow offset, into a new
            // path; no fill path means no shadow.
            if (navff != null
            && navff.m_points != null
            && 0 < navff.m_points.Count)
            {
                float shadowOffsetX = m_shadow.m_offset.m_iX,
                    shadowOffsetY = m_shadow.m_offset.m_iY;

                int count = navff.m_points.Count;
                RD.PointFloat[] shadowPoints = new RD.PointFloat[count];
                if (0 < count)
                {
                    RD.PointFloat[] fillPoints = navff.m_points.ToArray();
                    for (int i = 0; i < count; i++)
                    {
                        shadowPoints[i].X = fillPoints[i].X + shadowOffsetX;
                        shadowPoints[i].Y = fillPoints[i].Y + shadowOffsetY;
                    }
                }
                RenderItem shadowItem = null;
                m_Chart.lmtlq.dycll(
                    ref shadowItem,
                    shadowPoints,
                    RD.ColorRD.FromArgb(m_iGeometryColor),
                    false);

                navfg = shadowItem as RenderPath;
            }

            AlignmentHorizontal horizAlign = m_textStyle.m_enumHorizAlign;
            AlignmentVertical vertAlign = m_textStyle.m_enumVertAlign;

            if (pablp())
            {
                horizAlign = AlignmentHorizontal.Center;
                vertAlign = AlignmentVertical.Top;
            }

            RD.PointFloat textLocation, textLocationBeforeAngle;

            // In master-slave mode the padding is divided by DpiHelper.DpiXFactor: 12 pixels at a
            // factor of 1.5 become 8.
            GeometryTools.ComputeAlignedPosition(
                size,
                location,
                new RD.PointFloat((float)m_pnAnchor.m_dX, (float)m_pnAnchor.m_dY),
                horizAlign,
                vertAlign,
                m_dAngle,
                (Int32)(m_iAutoSizePadding / (IsChartMasterSlave() ? DpiHelper.DpiXFactor : 1f)),
                out textLocation,
                out textLocationBeforeAngle);

            if (sweepPageIndex == 0)
            {
                navfy = textLocation;
                navga = textLocationBeforeAngle;
            }
            else
            {
                navfz = textLocation;
                navgb = textLocationBeforeAngle;
            }
            navfi[sweepPageIndex] = true;
            return;
        }

        /// <summary>
        /// Path version of the rectangle and callout body. It uses the same fill and border point
        /// builders as pabls, then passes them to lmtlq: dycll for the fill and dyckn for the
        /// border.
        /// </summary>
        private void CreateRectanglePaths(RD.PointFloat center, SharpDX.Vector2[] corners, RD.PointFloat target, out RenderPath fillPath, out RenderPath borderPath)
        {
            fillPath = null;
            borderPath = null;
            if (m_Chart == null
            || m_Chart.lmtlq == null)
            {
                return;
            }

            RD.PointFloat calloutStart;
            calloutStart = default(RD.PointFloat);
            RD.PointFloat calloutEnd;
            calloutEnd = default(RD.PointFloat);

            bool onTop = false,
                 onBottom = false,
                 onLeft = false,
                 onRight = false,
                 found = false;

            RD.PointFloat[] fillPoints = CreateRectangleFillPoints(
                center, corners, target, ref calloutStart, ref calloutEnd, ref onTop, ref onBottom, ref onLeft, ref onRight, ref found);

            RenderItem temp = null;

            m_Chart.lmtlq.dycll(
                    ref temp,
                    fillPoints,
                    RD.ColorRD.FromArgb(m_iGeometryColor),
                    false
                    );
            fillPath = temp as RenderPath;

            if (m_bBorderVisible)
            {
                RD.PointFloat[] borderPoints = CreateRectangleBorderPoints(corners, target, calloutStart, calloutEnd, onTop, onBottom, onLeft, onRight, found);

                borderPath = m_Chart.lmtlq.dyckn(borderPoints, false, m_lineStyleBorder, true);
            }
        }

        /// <summary>
        /// Path version of the rounded rectangle. Its size comes from navgc and its callout target
        /// from navgh rather than from parameters. Unlike pablx, it samples the whole circle by
        /// rotation, has no small-radius rule, and keeps the corner centers unrounded. It then
        /// builds the fill and border in the same order.
        /// </summary>
        private void CreateRoundedRectanglePaths(SharpDX.Matrix transform, RD.PointFloat center, SharpDX.Vector2[] corners, out RenderPath fillPath, out RenderPath borderPath)
        {
            fillPath = null;
            borderPath = null;
            if (m_Chart == null
            || m_Chart.lmtlq == null)
            {
                return;
            }

            float radius = m_iCornerRoundRadius;
            if (navgc.Width < 2f * radius)
            {
                radius = navgc.Width / 2f;
            }
            if (navgc.Height < 2f * radius)
            {
                radius = navgc.Height / 2f;
            }
            // When IsChartMasterSlave() is true, the radius is divided by the DPI factor, so the rounding
            // matches the other scaled path geometry.
            if (IsChartMasterSlave()
            && DpiHelper.DpiXFactor != 1)
            {
                radius /= DpiHelper.DpiXFactor;
            }
            // Same count rule as pablx: radius 8 gives 4 + 2 × 4 = 12, raised to 16.
            int segmentCount = 4 + 2 * (int)Math.Sqrt(2.0 * radius);
            segmentCount = segmentCount + 4 - segmentCount % 4;
            int quarter = segmentCount / 4;
            SharpDX.Vector2 vector = new SharpDX.Vector2(radius, 0f);
            SharpDX.Matrix rotation = SharpDX.Matrix.Identity;
            // Sampled points run 0 to segmentCount − 1, and the top-right arc borrows point 0 for
            // its last point.
            SharpDX.Vector2[] circle = new SharpDX.Vector2[segmentCount];
            for (int i = 0; i < segmentCount; i++)
            {
                circle[i] = SharpDX.Vector2.TransformCoordinate(vector, rotation);
                rotation = SharpDX.Matrix.RotationZ((i + 1) * 2f * (float)Math.PI / segmentCount);
            }
            int arcLength = quarter + 1;
            SharpDX.Vector2[] arcBottomRight = new SharpDX.Vector2[arcLength];
            Array.Copy(circle, 0, arcBottomRight, 0, arcLength);
            SharpDX.Vector2[] arcBottomLeft = new SharpDX.Vector2[arcLength];
            Array.Copy(circle, quarter, arcBottomLeft, 0, arcLength);
            SharpDX.Vector2[] arcTopLeft = new SharpDX.Vector2[arcLength];
            Array.Copy(circle, 2 * quarter, arcTopLeft, 0, arcLength);
            SharpDX.Vector2[] arcTopRight = new SharpDX.Vector2[arcLength];
            Array.Copy(circle, 3 * quarter, arcTopRight, 0, arcLength - 1);
            arcTopRight[quarter] = circle[0];
            transform.TranslationVector = new SharpDX.Vector3(
                (float)(int)transform.TranslationVector.X,
                (float)(int)transform.TranslationVector.Y,
                transform.TranslationVector.Z);

            // Edge end points and corner centers are built in body space and all moved by the
            // transform below.
            SharpDX.Vector2 leftEdgeTop = new SharpDX.Vector2(0f, radius);
            SharpDX.Vector2 leftEdgeBottom = new SharpDX.Vector2(0f, navgc.Height - radius);
            SharpDX.Vector2 rightEdgeTop = new SharpDX.Vector2(navgc.Width, radius);
            SharpDX.Vector2 rightEdgeBottom = new SharpDX.Vector2(navgc.Width, navgc.Height - radius);
            SharpDX.Vector2 topEdgeLeft = new SharpDX.Vector2(radius, 0f);
            SharpDX.Vector2 centerTopLeft = new SharpDX.Vector2(radius, radius);
            SharpDX.Vector2 topEdgeRight = new SharpDX.Vector2(navgc.Width - radius, 0f);
            SharpDX.Vector2 centerTopRight = new SharpDX.Vector2(navgc.Width - radius, radius);
            SharpDX.Vector2 centerBottomLeft = new SharpDX.Vector2(radius, navgc.Height - radius);
            SharpDX.Vector2 bottomEdgeLeft = new SharpDX.Vector2(radius, navgc.Height);
            SharpDX.Vector2 centerBottomRight = new SharpDX.Vector2(navgc.Width - radius, navgc.Height - radius);
            SharpDX.Vector2 bottomEdgeRight = new SharpDX.Vector2(navgc.Width - radius, navgc.Height);
            SharpDX.Matrix arcTransform = SharpDX.Matrix.Translation(radius, radius, 0f) * transform;
            SharpDX.Vector2.TransformCoordinate(arcTopLeft, ref arcTransform, arcTopLeft);
            arcTransform = SharpDX.Matrix.Translation(radius, navgc.Height - radius, 0f) * transform;
            SharpDX.Vector2.TransformCoordinate(arcBottomLeft, ref arcTransform, arcBottomLeft);
            arcTransform = SharpDX.Matrix.Translation(navgc.Width - radius, navgc.Height - radius, 0f) * transform;
            SharpDX.Vector2.TransformCoordinate(arcBottomRight, ref arcTransform, arcBottomRight);
            arcTransform = SharpDX.Matrix.Translation(navgc.Width - radius, radius, 0f) * transform;
            SharpDX.Vector2.TransformCoordinate(arcTopRight, ref arcTransform, arcTopRight);
            leftEdgeTop = SharpDX.Vector2.TransformCoordinate(leftEdgeTop, transform);
            leftEdgeBottom = SharpDX.Vector2.TransformCoordinate(leftEdgeBottom, transform);
            rightEdgeTop = SharpDX.Vector2.TransformCoordinate(rightEdgeTop, transform);
            rightEdgeBottom = SharpDX.Vector2.TransformCoordinate(rightEdgeBottom, transform);
            topEdgeLeft = SharpDX.Vector2.TransformCoordinate(topEdgeLeft, transform);
            centerTopLeft = SharpDX.Vector2.TransformCoordinate(centerTopLeft, transform);
            topEdgeRight = SharpDX.Vector2.TransformCoordinate(topEdgeRight, transform);
            centerTopRight = SharpDX.Vector2.TransformCoordinate(centerTopRight, transform);
            centerBottomLeft = SharpDX.Vector2.TransformCoordinate(centerBottomLeft, transform);
            bottomEdgeLeft = SharpDX.Vector2.TransformCoordinate(bottomEdgeLeft, transform);
            centerBottomRight = SharpDX.Vector2.TransformCoordinate(centerBottomRight, transform);
            bottomEdgeRight = SharpDX.Vector2.TransformCoordinate(bottomEdgeRight, transform);
            RD.PointFloat calloutStart = default(RD.PointFloat);
            RD.PointFloat calloutEnd = default(RD.PointFloat);
            bool onTop = false,
                 onBottom = false,
                 onLeft = false,
                 onRight = false,
                 onTopLeft = false,
                 onTopRight = false,
                 onBottomLeft = false,
                 onBottomRight = false;
            if (m_style == AnnotationStyle.RoundedCallout)
            {
                bool found = false;
                RD.PointFloat target = navgh;
                if (!found)
                {
                    RD.PointFloat[] edge = new RD.PointFloat[]
                    {
                        new RD.PointFloat(topEdgeLeft.X, topEdgeLeft.Y),
                        new RD.PointFloat(topEdgeRight.X, topEdgeRight.Y)
                    };
                    if (MathRoutines.IntersectsWithAnyLineSegment(center, target, edge))
                    {
                        calloutStart = edge[0];
                        calloutEnd = edge[1];
                        found = true;
                        onTop = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] edge = new RD.PointFloat[]
                    {
                        new RD.PointFloat(bottomEdgeLeft.X, bottomEdgeLeft.Y),
                        new RD.PointFloat(bottomEdgeRight.X, bottomEdgeRight.Y)
                    };
                    if (MathRoutines.IntersectsWithAnyLineSegment(center, target, edge))
                    {
                        calloutStart = edge[0];
                        calloutEnd = edge[1];
                        found = true;
                        onBottom = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] edge = new RD.PointFloat[]
                    {
                        new RD.PointFloat(leftEdgeTop.X, leftEdgeTop.Y),
                        new RD.PointFloat(leftEdgeBottom.X, leftEdgeBottom.Y)
                    };
                    if (MathRoutines.IntersectsWithAnyLineSegment(center, target, edge))
                    {
                        calloutStart = edge[0];
                        calloutEnd = edge[1];
                        found = true;
                        onLeft = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] edge = new RD.PointFloat[]
                    {
                        new RD.PointFloat(rightEdgeTop.X, rightEdgeTop.Y),
                        new RD.PointFloat(rightEdgeBottom.X, rightEdgeBottom.Y)
                    };
                    if (MathRoutines.IntersectsWithAnyLineSegment(center, target, edge))
                    {
                        calloutStart = edge[0];
                        calloutEnd = edge[1];
                        found = true;
                        onRight = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] arc = GeometryTools.ToPointFloats(arcTopLeft);
                    if (MathRoutines.IntersectsWithAnyLineSegment(center, target, arc))
                    {
                        calloutStart = arc[0];
                        calloutEnd = arc[arcLength - 1];
                        found = true;
                        onTopLeft = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] arc = GeometryTools.ToPointFloats(arcBottomLeft);
                    if (MathRoutines.IntersectsWithAnyLineSegment(center, target, arc))
                    {
                        calloutStart = arc[0];
                        calloutEnd = arc[arcLength - 1];
                        found = true;
                        onBottomLeft = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] arc = GeometryTools.ToPointFloats(arcTopRight);
                    if (MathRoutines.IntersectsWithAnyLineSegment(center, target, arc))
                    {
                        calloutStart = arc[0];
                        calloutEnd = arc[arcLength - 1];
                        found = true;
                        onTopRight = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] arc = GeometryTools.ToPointFloats(arcBottomRight);
                    if (MathRoutines.IntersectsWithAnyLineSegment(center, target, arc))
                    {
                        calloutStart = arc[0];
                        calloutEnd = arc[arcLength - 1];
                        found = true;
                        onBottomRight = true;
                    }
                }
            }
            if (onBottom
            || onLeft
            || onTop
            || onRight)
            {
                RD.PointFloat quarterPoint = ChartTools.SolvePointBetweenPoints(calloutStart, calloutEnd, 0.25f);
                RD.PointFloat middlePoint = ChartTools.SolvePointBetweenPoints(calloutStart, calloutEnd, 0.5f);
                RD.PointFloat threeQuarterPoint = ChartTools.SolvePointBetweenPoints(calloutStart, calloutEnd, 0.75f);
                float distanceQuarter = (navgh.X - quarterPoint.X) * (navgh.X - quarterPoint.X)
                    + (navgh.Y - quarterPoint.Y) * (navgh.Y - quarterPoint.Y);
                float distanceThreeQuarters = (navgh.X - threeQuarterPoint.X) * (navgh.X - threeQuarterPoint.X)
                    + (navgh.Y - threeQuarterPoint.Y) * (navgh.Y - threeQuarterPoint.Y);
                if (distanceQuarter < distanceThreeQuarters)
                {
                    calloutStart = quarterPoint;
                    calloutEnd = middlePoint;
                }
                else
                {
                    calloutStart = middlePoint;
                    calloutEnd = threeQuarterPoint;
                }
            }
            // Same triangle budget as pablx: segmentCount + 6, with three arcs plus 2 for a corner
            // wedge, or one more for an edge wedge.
            int triangleCount = segmentCount + 6;
            if (onBottomLeft
            || onBottomRight
            || onTopLeft
            || onTopRight)
            {
                triangleCount = segmentCount * 3 / 4 + 2 + 6;
            }
            else
            if (onBottom
            || onLeft
            || onTop
            || onRight)
            {
                triangleCount = segmentCount + 6 + 1;
            }
            RD.PointFloat[] fillPoints = null;
            int fillCount = triangleCount * 3;
            fillPoints = new RD.PointFloat[fillCount];
            int fillIndex = 0;
            if (onTopLeft)
            {
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
                fillPoints[fillIndex].X = centerTopLeft.X;
                fillPoints[fillIndex++].Y = centerTopLeft.Y;
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = navgh.X;
                fillPoints[fillIndex++].Y = navgh.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
            }
            else
            {
                for (int i = 0; i < quarter; i++)
                {
                    fillPoints[fillIndex].X = arcTopLeft[i].X;
                    fillPoints[fillIndex++].Y = arcTopLeft[i].Y;
                    fillPoints[fillIndex].X = arcTopLeft[i + 1].X;
                    fillPoints[fillIndex++].Y = arcTopLeft[i + 1].Y;
                    fillPoints[fillIndex].X = centerTopLeft.X;
                    fillPoints[fillIndex++].Y = centerTopLeft.Y;
                }
            }
            if (onBottomLeft)
            {
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
                fillPoints[fillIndex].X = centerBottomLeft.X;
                fillPoints[fillIndex++].Y = centerBottomLeft.Y;
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = navgh.X;
                fillPoints[fillIndex++].Y = navgh.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
            }
            else
            {
                for (int i = 0; i < quarter; i++)
                {
                    fillPoints[fillIndex].X = arcBottomLeft[i].X;
                    fillPoints[fillIndex++].Y = arcBottomLeft[i].Y;
                    fillPoints[fillIndex].X = arcBottomLeft[i + 1].X;
                    fillPoints[fillIndex++].Y = arcBottomLeft[i + 1].Y;
                    fillPoints[fillIndex].X = centerBottomLeft.X;
                    fillPoints[fillIndex++].Y = centerBottomLeft.Y;
                }
            }
            if (onBottomRight)
            {
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
                fillPoints[fillIndex].X = centerBottomRight.X;
                fillPoints[fillIndex++].Y = centerBottomRight.Y;
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = navgh.X;
                fillPoints[fillIndex++].Y = navgh.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
            }
            else
            {
                for (int i = 0; i < quarter; i++)
                {
                    fillPoints[fillIndex].X = arcBottomRight[i].X;
                    fillPoints[fillIndex++].Y = arcBottomRight[i].Y;
                    fillPoints[fillIndex].X = arcBottomRight[i + 1].X;
                    fillPoints[fillIndex++].Y = arcBottomRight[i + 1].Y;
                    fillPoints[fillIndex].X = centerBottomRight.X;
                    fillPoints[fillIndex++].Y = centerBottomRight.Y;
                }
            }
            if (onTopRight)
            {
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
                fillPoints[fillIndex].X = centerTopRight.X;
                fillPoints[fillIndex++].Y = centerTopRight.Y;
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = navgh.X;
                fillPoints[fillIndex++].Y = navgh.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
            }
            else
            {
                for (int i = 0; i < quarter; i++)
                {
                    fillPoints[fillIndex].X = arcTopRight[i].X;
                    fillPoints[fillIndex++].Y = arcTopRight[i].Y;
                    fillPoints[fillIndex].X = arcTopRight[i + 1].X;
                    fillPoints[fillIndex++].Y = arcTopRight[i + 1].Y;
                    fillPoints[fillIndex].X = centerTopRight.X;
                    fillPoints[fillIndex++].Y = centerTopRight.Y;
                }
            }
            // Middle fill triangles here use the corner centers rather than the arc end points, so
            // the straight parts are covered by three bands meeting at those centers.
            fillPoints[fillIndex].X = topEdgeLeft.X;
            fillPoints[fillIndex++].Y = topEdgeLeft.Y;
            fillPoints[fillIndex].X = centerTopRight.X;
            fillPoints[fillIndex++].Y = centerTopRight.Y;
            fillPoints[fillIndex].X = centerTopLeft.X;
            fillPoints[fillIndex++].Y = centerTopLeft.Y;
            fillPoints[fillIndex].X = topEdgeLeft.X;
            fillPoints[fillIndex++].Y = topEdgeLeft.Y;
            fillPoints[fillIndex].X = topEdgeRight.X;
            fillPoints[fillIndex++].Y = topEdgeRight.Y;
            fillPoints[fillIndex].X = centerTopRight.X;
            fillPoints[fillIndex++].Y = centerTopRight.Y;
            fillPoints[fillIndex].X = centerBottomLeft.X;
            fillPoints[fillIndex++].Y = centerBottomLeft.Y;
            fillPoints[fillIndex].X = bottomEdgeRight.X;
            fillPoints[fillIndex++].Y = bottomEdgeRight.Y;
            fillPoints[fillIndex].X = bottomEdgeLeft.X;
            fillPoints[fillIndex++].Y = bottomEdgeLeft.Y;
            fillPoints[fillIndex].X = centerBottomLeft.X;
            fillPoints[fillIndex++].Y = centerBottomLeft.Y;
            fillPoints[fillIndex].X = centerBottomRight.X;
            fillPoints[fillIndex++].Y = centerBottomRight.Y;
            fillPoints[fillIndex].X = bottomEdgeRight.X;
            fillPoints[fillIndex++].Y = bottomEdgeRight.Y;
            fillPoints[fillIndex].X = leftEdgeTop.X;
            fillPoints[fillIndex++].Y = leftEdgeTop.Y;
            fillPoints[fillIndex].X = rightEdgeBottom.X;
            fillPoints[fillIndex++].Y = rightEdgeBottom.Y;
            fillPoints[fillIndex].X = leftEdgeBottom.X;
            fillPoints[fillIndex++].Y = leftEdgeBottom.Y;
            fillPoints[fillIndex].X = leftEdgeTop.X;
            fillPoints[fillIndex++].Y = leftEdgeTop.Y;
            fillPoints[fillIndex].X = rightEdgeTop.X;
            fillPoints[fillIndex++].Y = rightEdgeTop.Y;
            fillPoints[fillIndex].X = rightEdgeBottom.X;
            fillPoints[fillIndex++].Y = rightEdgeBottom.Y;
            if (onTop)
            {
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = navgh.X;
                fillPoints[fillIndex++].Y = navgh.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
            }
            else
            if (onLeft)
            {
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
                fillPoints[fillIndex].X = navgh.X;
                fillPoints[fillIndex++].Y = navgh.Y;
            }
            else
            if (onBottom)
            {
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
                fillPoints[fillIndex].X = navgh.X;
                fillPoints[fillIndex++].Y = navgh.Y;
            }
            else
            if (onRight)
            {
                fillPoints[fillIndex].X = calloutStart.X;
                fillPoints[fillIndex++].Y = calloutStart.Y;
                fillPoints[fillIndex].X = navgh.X;
                fillPoints[fillIndex++].Y = navgh.Y;
                fillPoints[fillIndex].X = calloutEnd.X;
                fillPoints[fillIndex++].Y = calloutEnd.Y;
            }
            if (fillIndex != fillCount)
            {
                Array.Resize<RD.PointFloat>(ref fillPoints, fillIndex);
            }
            RenderItem temp = null;

            m_Chart.lmtlq.dycll(
                    ref temp,
                    fillPoints,
                    RD.ColorRD.FromArgb(m_iGeometryColor),
                    false
                    );
            fillPath = temp as RenderPath;

            if (m_bBorderVisible)
            {
                // One closing point fewer than pablx: the outline ends with a single copy of the
                // first point.
                int borderCount = 8 + 4 * (quarter - 1) + 1;
                if (onBottomLeft
                || onBottomRight
                || onTopLeft
                || onTopRight)
                {
                    borderCount = 3 * (quarter + 1) + 3 + 1;
                }
                else
                if (onBottom
                || onLeft
                || onTop
                || onRight)
                {
                    borderCount = 4 * (quarter + 1) + 3 + 1;
                }
                RD.PointFloat[] borderPoints = new RD.PointFloat[borderCount];
                int borderIndex = 0;
                if (onTopLeft)
                {
                    borderPoints[borderIndex].X = calloutStart.X;
                    borderPoints[borderIndex++].Y = calloutStart.Y;
                    borderPoints[borderIndex].X = navgh.X;
                    borderPoints[borderIndex++].Y = navgh.Y;
                    borderPoints[borderIndex].X = calloutEnd.X;
                    borderPoints[borderIndex++].Y = calloutEnd.Y;
                }
                else
                {
                    for (int i = 0; i < arcLength; i++)
                    {
                        borderPoints[borderIndex].X = arcTopLeft[i].X;
                        borderPoints[borderIndex++].Y = arcTopLeft[i].Y;
                    }
                }
                if (onTop)
                {
                    borderPoints[borderIndex].X = calloutStart.X;
                    borderPoints[borderIndex++].Y = calloutStart.Y;
                    borderPoints[borderIndex].X = navgh.X;
                    borderPoints[borderIndex++].Y = navgh.Y;
                    borderPoints[borderIndex].X = calloutEnd.X;
                    borderPoints[borderIndex++].Y = calloutEnd.Y;
                }
                if (onTopRight)
                {
                    borderPoints[borderIndex].X = calloutStart.X;
                    borderPoints[borderIndex++].Y = calloutStart.Y;
                    borderPoints[borderIndex].X = navgh.X;
                    borderPoints[borderIndex++].Y = navgh.Y;
                    borderPoints[borderIndex].X = calloutEnd.X;
                    borderPoints[borderIndex++].Y = calloutEnd.Y;
                }
                else
                {
                    for (int i = 0; i < arcLength; i++)
                    {
                        borderPoints[borderIndex].X = arcTopRight[i].X;
                        borderPoints[borderIndex++].Y = arcTopRight[i].Y;
                    }
                }
                if (onRight)
                {
                    borderPoints[borderIndex].X = calloutStart.X;
                    borderPoints[borderIndex++].Y = calloutStart.Y;
                    borderPoints[borderIndex].X = navgh.X;
                    borderPoints[borderIndex++].Y = navgh.Y;
                    borderPoints[borderIndex].X = calloutEnd.X;
                    borderPoints[borderIndex++].Y = calloutEnd.Y;
                }
                if (onBottomRight)
                {
                    borderPoints[borderIndex].X = calloutStart.X;
                    borderPoints[borderIndex++].Y = calloutStart.Y;
                    borderPoints[borderIndex].X = navgh.X;
                    borderPoints[borderIndex++].Y = navgh.Y;
                    borderPoints[borderIndex].X = calloutEnd.X;
                    borderPoints[borderIndex++].Y = calloutEnd.Y;
                }
                else
                {
                    for (int i = 0; i < arcLength; i++)
                    {
                        borderPoints[borderIndex].X = arcBottomRight[i].X;
                        borderPoints[borderIndex++].Y = arcBottomRight[i].Y;
                    }
                }
                if (onBottom)
                {
                    borderPoints[borderIndex].X = calloutEnd.X;
                    borderPoints[borderIndex++].Y = calloutEnd.Y;
                    borderPoints[borderIndex].X = navgh.X;
                    borderPoints[borderIndex++].Y = navgh.Y;
                    borderPoints[borderIndex].X = calloutStart.X;
                    borderPoints[borderIndex++].Y = calloutStart.Y;
                }
                if (onBottomLeft)
                {
                    borderPoints[borderIndex].X = calloutStart.X;
                    borderPoints[borderIndex++].Y = calloutStart.Y;
                    borderPoints[borderIndex].X = navgh.X;
                    borderPoints[borderIndex++].Y = navgh.Y;
                    borderPoints[borderIndex].X = calloutEnd.X;
                    borderPoints[borderIndex++].Y = calloutEnd.Y;
                }
                else
                {
                    for (int i = 0; i < arcLength; i++)
                    {
                        borderPoints[borderIndex].X = arcBottomLeft[i].X;
                        borderPoints[borderIndex++].Y = arcBottomLeft[i].Y;
                    }
                }
                if (onLeft)
                {
                    borderPoints[borderIndex].X = calloutEnd.X;
                    borderPoints[borderIndex++].Y = calloutEnd.Y;
                    borderPoints[borderIndex].X = navgh.X;
                    borderPoints[borderIndex++].Y = navgh.Y;
                    borderPoints[borderIndex].X = calloutStart.X;
                    borderPoints[borderIndex++].Y = calloutStart.Y;
                }
                borderPoints[borderIndex].X = borderPoints[0].X;
                borderPoints[borderIndex++].Y = borderPoints[0].Y;
                borderPath = m_Chart.lmtlq.dyckn(borderPoints, false, m_lineStyleBorder, true);
            }
        }

        /// <summary>
        /// Path version of the ellipse, sized from navgc; its border closes once without the extra
        /// overlap point.
        /// </summary>
        private void CreateEllipsePaths(SharpDX.Matrix transform, RD.PointFloat center, SharpDX.Vector2[] corners, out RenderPath fillPath, out RenderPath borderPath)
        {
            fillPath = null;
            borderPath = null;
            if (m_Chart == null
            || m_Chart.lmtlq == null)
            {
                return;
            }

            double maxDimension = navgc.Width;
            if (navgc.Height > maxDimension)
            {
                maxDimension = navgc.Height;
            }
            int segmentCount = 4 + 2 * (int)Math.Sqrt(2.0 * maxDimension);
            SharpDX.Vector2 vector = new SharpDX.Vector2(0.5f, 0f);
            SharpDX.Matrix rotation = SharpDX.Matrix.Identity;
            SharpDX.Vector2[] ellipsePoints = new SharpDX.Vector2[segmentCount];
            for (int i = 0; i < segmentCount; i++)
            {
                ellipsePoints[i] = SharpDX.Vector2.TransformCoordinate(vector, rotation);
                rotation = SharpDX.Matrix.RotationZ((i + 1) * 2f * (float)Math.PI / segmentCount);
            }
            SharpDX.Matrix scaling = SharpDX.Matrix.Scaling(navgc.Width, navgc.Height, 1f);
            SharpDX.Matrix translation = SharpDX.Matrix.Translation(navgc.Width / 2f, navgc.Height / 2f, 0f);
            SharpDX.Matrix fullTransform = scaling * translation * transform;
            SharpDX.Vector2.TransformCoordinate(ellipsePoints, ref fullTransform, ellipsePoints);
            int fillCount = segmentCount * 3;
            RD.PointFloat[] fillPoints = new RD.PointFloat[fillCount];
            int index = 0;
            for (int i = 0; i < segmentCount; i++)
            {
                if (i >= segmentCount - 1)
                {
                    fillPoints[index].X = ellipsePoints[i].X;
                    fillPoints[index++].Y = ellipsePoints[i].Y;
                    fillPoints[index].X = ellipsePoints[0].X;
                    fillPoints[index++].Y = ellipsePoints[0].Y;
                    fillPoints[index].X = center.X;
                    fillPoints[index++].Y = center.Y;
                }
                else
                {
                    fillPoints[index].X = ellipsePoints[i].X;
                    fillPoints[index++].Y = ellipsePoints[i].Y;
                    fillPoints[index].X = ellipsePoints[i + 1].X;
                    fillPoints[index++].Y = ellipsePoints[i + 1].Y;
                    fillPoints[index].X = center.X;
                    fillPoints[index++].Y = center.Y;
                }
            }
            if (index != fillCount)
            {
                Array.Resize<RD.PointFloat>(ref fillPoints, index);
            }
            RenderItem temp = null;

            m_Chart.lmtlq.dycll(
                    ref temp,
                    fillPoints,
                    RD.ColorRD.FromArgb(m_iGeometryColor),
                    false
                    );
            fillPath = temp as RenderPath;

            if (m_bBorderVisible)
            {
                RD.PointFloat[] borderPoints = new RD.PointFloat[segmentCount + 1];
                int borderIndex = 0;
                for (int i = 0; i < segmentCount; i++)
                {
                    borderPoints[borderIndex].X = ellipsePoints[i].X;
                    borderPoints[borderIndex++].Y = ellipsePoints[i].Y;
                }
                borderPoints[borderIndex].X = ellipsePoints[0].X;
                borderPoints[borderIndex++].Y = ellipsePoints[0].Y;
                borderPath = m_Chart.lmtlq.dyckn(borderPoints, false, m_lineStyleBorder, true);
            }
        }

        /// <summary>
        /// Path version of the triangle: top corners plus the bottom midpoint. The border closes
        /// once.
        /// </summary>
        private void CreateTrianglePaths(SharpDX.Matrix transform, RD.PointFloat center, SharpDX.Vector2[] corners, out RenderPath fillPath, out RenderPath borderPath)
        {
            fillPath = null;
            borderPath = null;
            if (m_Chart == null
            || m_Chart.lmtlq == null)
            {
                return;
            }

            RD.PointFloat[] array = new RD.PointFloat[3];
            array[0].X = corners[0].X;
            array[0].Y = corners[0].Y;
            array[1].X = corners[1].X;
            array[1].Y = corners[1].Y;
            array[2].X = (corners[2].X + corners[3].X) / 2f;
            array[2].Y = (corners[2].Y + corners[3].Y) / 2f;
            RD.PointFloat[] array2 = new RD.PointFloat[3];
            array2[0].X = array[0].X;
            array2[0].Y = array[0].Y;
            array2[1].X = array[1].X;
            array2[1].Y = array[1].Y;
            array2[2].X = array[2].X;
            array2[2].Y = array[2].Y;

            RenderItem temp = null;

            m_Chart.lmtlq.dycll(
                    ref temp,
                    array2,
                    RD.ColorRD.FromArgb(m_iGeometryColor),
                    false
                    );
            fillPath = temp as RenderPath;

            if (m_bBorderVisible)
            {
                RD.PointFloat[] array3 = new RD.PointFloat[4];
                int index = 0;
                for (int i = 0; i < 3; i++)
                {
                    array3[index].X = array[i].X;
                    array3[index++].Y = array[i].Y;
                }
                array3[index].X = array[0].X;
                array3[index++].Y = array[0].Y;
                borderPath = m_Chart.lmtlq.dyckn(array3, false, m_lineStyleBorder, true);
            }
        }

        /// <summary>
        /// Builds the interaction nibs on the current corners. The eight resize nibs sit at the
        /// corners and edge midpoints, the rotate flag at the top midpoint, the anchor circle at
        /// the location and the target cross at the target. Each is made only when its Allow flag
        /// is set, and the rest stay null.
        /// </summary>
        internal void pabmf(SharpDX.Vector2[] corners, RD.PointFloat location, RD.PointFloat target, out RenderItem[] resizeNibs, out RenderItem rotateNib, out RenderItem anchorNib, out RenderItem targetNib)
        {
            resizeNibs = null;
            rotateNib = null;
            anchorNib = null;
            targetNib = null;
            if (m_Chart == null
            || m_Chart.m_rd == null)
            {
                return;
            }

            RInt.IRenderingEngine engine = m_Chart.m_rd;
            RD.PointFloat topMiddle;
            {
                topMiddle.X = (corners[0].X + corners[1].X) / 2f;
                topMiddle.Y = (corners[0].Y + corners[1].Y) / 2f;
            }
            RD.PointFloat leftMiddle;
            {
                leftMiddle.X = (corners[0].X + corners[2].X) / 2f;
                leftMiddle.Y = (corners[0].Y + corners[2].Y) / 2f;
            }
            RD.PointFloat rightMiddle;
            {
                rightMiddle.X = (corners[1].X + corners[3].X) / 2f;
                rightMiddle.Y = (corners[1].Y + corners[3].Y) / 2f;
            }
            RD.PointFloat bottomMiddle;
            {
                bottomMiddle.X = (corners[2].X + corners[3].X) / 2f;
                bottomMiddle.Y = (corners[2].Y + corners[3].Y) / 2f;
            }
            RD.ColorRD nibColor = m_nibStyle.m_color;
            // Nib shadow and outline colors are the nib color's channels halved and divided by
            // ten: (200, 100, 50) gives a shadow of (100, 50, 25) and an outline of (20, 10, 5),
            // both with the nib alpha.
            RD.ColorRD nibShadowColor = new RD.ColorRD(
                (byte)m_nibStyle.m_iAlpha,
                (byte)(m_nibStyle.m_color.R / 2),
                (byte)(m_nibStyle.m_color.G / 2),
                (byte)(m_nibStyle.m_color.B / 2));
            RD.ColorRD nibLineColor = new RD.ColorRD(
                (byte)m_nibStyle.m_iAlpha,
                (byte)(m_nibStyle.m_color.R / 10),
                (byte)(m_nibStyle.m_color.G / 10),
                (byte)(m_nibStyle.m_color.B / 10));

            if (m_bAllowResizeByMouse)
            {
                resizeNibs = new RenderItem[8];
                RD.PointFloat[] cornerPoints = new RD.PointFloat[4];
                for (int i = 0; i < 4; i++)
                {
                    cornerPoints[i].X = corners[i].X;
                    cornerPoints[i].Y = corners[i].Y;
                }
                // Base nib size is 7 pixels times the size factor; the rotate, anchor and target
                // nibs use 12 × 14, 13 and 11.
                float nibWidth = (float)(7.0 * m_nibStyle.m_dSizeFactor);
                float nibHeight = (float)(7.0 * m_nibStyle.m_dSizeFactor);
                NibShape cornerNib = new NibShape(
                    NibShapeStyle.Rectangle,
                    nibWidth,
                    nibHeight,
                    nibColor.ToArgb(),
                    nibLineColor.ToArgb(),
                    RD.ColorRD.Transparent.ToArgb(),
                    nibShadowColor.ToArgb(),
                    1f,
                    (float)m_dAngle + 45f,
                    1f);
                for (int i = 0; i < 4; i++)
                {
                    engine.MakeShapeListDrawData(ref resizeNibs[i], new RD.PointFloat[] { cornerPoints[i] }, cornerNib, false, false, null, PointColoringTarget.Off);
                }
                NibShape edgeNib = new NibShape(
                    NibShapeStyle.Rectangle,
                    nibWidth,
                    nibHeight,
                    nibColor.ToArgb(),
                    nibLineColor.ToArgb(),
                    RD.ColorRD.Transparent.ToArgb(),
                    nibShadowColor.ToArgb(),
                    1f,
                    (float)m_dAngle,
                    1f);
                // Edge nibs are indexed 4 to 7 in the order top, right, bottom, left, matching the
                // resize switch in ProcessUserInteraction.
                engine.MakeShapeListDrawData(ref resizeNibs[4], new RD.PointFloat[] { topMiddle }, edgeNib, false, false, null, PointColoringTarget.Off);
                engine.MakeShapeListDrawData(ref resizeNibs[5], new RD.PointFloat[] { rightMiddle }, edgeNib, false, false, null, PointColoringTarget.Off);
                engine.MakeShapeListDrawData(ref resizeNibs[6], new RD.PointFloat[] { bottomMiddle }, edgeNib, false, false, null, PointColoringTarget.Off);
                engine.MakeShapeListDrawData(ref resizeNibs[7], new RD.PointFloat[] { leftMiddle }, edgeNib, false, false, null, PointColoringTarget.Off);
            }
            if (m_bAllowRotateByMouse)
            {
                float rotateWidth = (float)(12.0 * m_nibStyle.m_dSizeFactor);
                float rotateHeight = (float)(14.0 * m_nibStyle.m_dSizeFactor);
                NibShape rotateShape = new NibShape(
                    NibShapeStyle.Flag,
                    rotateWidth,
                    rotateHeight,
                    nibColor.ToArgb(),
                    nibLineColor.ToArgb(),
                    nibLineColor.ToArgb(),
                    nibLineColor.ToArgb(),
                    1f,
                    (float)m_dAngle,
                    1f);
                // The rotate nib shares the top midpoint with resize nib 4. DetectNibUnderPosition
                // tests resize nibs first, so where they overlap the resize nib wins.
                engine.MakeShapeListDrawData(ref rotateNib, new RD.PointFloat[] { topMiddle }, rotateShape, false, false, null, PointColoringTarget.Off);
            }
            if (m_bAllowAnchorAdjustByMouse)
            {
                float anchorWidth = (float)(13.0 * m_nibStyle.m_dSizeFactor);
                float anchorHeight = (float)(13.0 * m_nibStyle.m_dSizeFactor);
                NibShape anchorShape = new NibShape(
                    NibShapeStyle.Circle,
                    anchorWidth,
                    anchorHeight,
                    nibColor.ToArgb(),
                    nibLineColor.ToArgb(),
                    RD.ColorRD.Transparent.ToArgb(),
                    nibShadowColor.ToArgb(),
                    1f,
                    (float)m_dAngle,
                    1f);
                engine.MakeShapeListDrawData(
                    ref anchorNib,
                    new RD.PointFloat[]
                    {
                        new RD.PointFloat(location.X, location.Y)
                    },
                    anchorShape,
                    false,
                    false,
                    null,
                    PointColoringTarget.Off);
            }
            if (m_bAllowTargetMoveByMouse)
            {
                float targetWidth = (float)(11.0 * m_nibStyle.m_dSizeFactor);
                float targetHeight = (float)(11.0 * m_nibStyle.m_dSizeFactor);
                NibShape targetShape = new NibShape(
                    NibShapeStyle.Cross,
                    targetWidth,
                    targetHeight,
                    nibColor.ToArgb(),
                    nibLineColor.ToArgb(),
                    RD.ColorRD.Transparent.ToArgb(),
                    nibShadowColor.ToArgb(),
                    1f,
                    0f,
                    3f);
                engine.MakeShapeListDrawData(
                    ref targetNib,
                    new RD.PointFloat[]
                    {
                        new RD.PointFloat(target.X, target.Y)
                    },
                    targetShape,
                    false,
                    false,
                    null,
                    PointColoringTarget.Off);
            }
        }

        /// <summary>
        /// This is the mouse handler. On Selecting it snapshots the page geometry, then decides
        /// from the nib state whether a move is a rotate, resize, anchor move or target move. Plain
        /// body drags are applied in the Drag state. Every user change raises its event before the
        /// change is reported through ExecPropertyChanged.
        /// </summary>
        internal override bool ProcessUserInteraction(
            UserInteractiveDeviceEventArgs args,
            UserInteractiveDeviceEventType eventType,
            InteractionSource source,
            bool cursorAlreadySet,
            bool outsideMargins,
            bool otherHandled)
        {
            // The hit from the previous call is kept so a hover move can later be recognised as a
            // change of nib.
            AnnotationBase.shtrr previousNibState = navfn;
            navfn = AnnotationBase.shtrr.ludnk;
            if (!m_bVisible
            || !m_bUserInteraction)
            {
                return false;
            }
            if (m_Chart == null)
            {
                return false;
            }

            // Pointer position comes from m_Chart.lmtfd, not from args.
            RD.Double2 position = m_Chart.lmtfd;
            float x = (float)position.X,
                  y = (float)position.Y;

            // The base returns page 0; subclasses with two sweep pages may return 1, or −1 for
            // neither.
            int pageIndex = DetectPositionOverSweepPageIndex((int)x);

            // The base handles the general drag state and passes InteractionSource.Unknown. Its
            // result is what this method returns when nothing below claims the event.
            bool handled = base.ProcessUserInteraction(args, eventType, InteractionSource.Unknown, cursorAlreadySet, outsideMargins, otherHandled);

            // Holding Shift snaps the angle to 15-degree steps, keeps the aspect ratio on corner
            // resizes, and mirrors edge resizes.
            bool constrained = (m_Chart.GetModifierKeys() & InteractionModifiers.Shift) != 0;

            bool primaryPressed = args.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            bool buttonsPressed = args.IsEitherButtonPressed();
            // Interaction through the other device button is consumed without any change to the
            // annotation.
            if (m_eInteraction == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonOpen
            || m_eInteraction == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonRelease
            || m_eInteraction == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelected
            || m_eInteraction == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelecting
            )
            {
                return true;
            }
            bool limited = false;
            // An AnnotationXY limited to the graph margins ignores presses, clicks and drags that
            // occur outside them.
            if (this is AnnotationXY
            && ((AnnotationXY)this).m_bLimitInsideGraphMargins
            && outsideMargins)
            {
                limited = true;
            }
            if (eventType == UserInteractiveDeviceEventType.ButtonDown
            && !limited)
            {
                // The location values at press time serve as bases for the following body drag.
                navhe.X = (float)this.m_pnLocationScreenCoords.m_dX;
                navhe.Y = (float)this.m_pnLocationScreenCoords.m_dY;
                navhf.X = (float)this.m_pnLocationRelativeOffset.m_dX;
                navhf.Y = (float)this.m_pnLocationRelativeOffset.m_dY;
            }
            if (eventType == UserInteractiveDeviceEventType.ButtonClicked
            && !limited)
            {
                // A click on a selected or hovered annotation selects it if at least one nib
                // operation is allowed; a click in context-menu selection deselects it. Either way
                // the draw data is marked stale so that nibs appear or disappear.
                if (m_eInteraction == UserInteractiveObject.InteractionState.Selected
                || m_eInteraction == UserInteractiveObject.InteractionState.IdleOver
                )
                {
                    if (m_bAllowResizeByMouse
                    || m_bAllowRotateByMouse
                    || m_bAllowAnchorAdjustByMouse
                    )
                    {
                        m_bSelected = true;
                        handled = true;
                        m_bFireUserInteractiveEvent = true;
                        FreeDrawData(FreeReason.MouseEvent);
                    }
                }
                if (m_eInteraction == UserInteractiveObject.InteractionState.ContextMenuSelecting)
                {
                    m_bSelected = false;
                    handled = true;
                    m_bFireUserInteractiveEvent = true;
                    FreeDrawData(FreeReason.MouseEvent);
                }
                return handled;
            }
            else
            if (m_eInteraction == UserInteractiveObject.InteractionState.Selecting
            && !limited)
            {
                // Selecting takes a snapshot of the pointer, the relative offset, the anchor, and
                // the current page's corners, size, location, center and target. Every drag step
                // is measured from this frozen state rather than from the geometry rebuilt while
                // moving.
                navfu.X = x;
                navfu.Y = y;
                navhf.Y = (float)this.m_pnLocationRelativeOffset.m_dY;
                navhf.X = (float)this.m_pnLocationRelativeOffset.m_dX;
                navfv.X = (float)this.m_pnAnchor.m_dX;
                navfv.Y = (float)this.m_pnAnchor.m_dY;
                ResetWheelState();
                if (pageIndex == 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        navgq[i] = navgo[i];
                    }
                    navfo = this.navgc;
                    navfq = navgj;
                    navfs = navgv;
                    navfw.X = navgh.X;
                    navfw.Y = navgh.Y;
                }
                else
                if (pageIndex == 1)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        navgr[i] = navgp[i];
                    }
                    navfp = this.navgd;
                    navfr = navgk;
                    navft = navgw;
                    navfx.X = navgi.X;
                    navfx.Y = navgi.Y;
                }
            }

            // User start dragging while this item is selected.
            if (m_bSelected)
            {
                // A selected annotation claims the event. The corners default to the page-0
                // snapshot and switch to page 1 when needed.
                handled = true;
                RD.PointFloat[] corners = navgq;
                if (pageIndex == 0)
                {
                    corners = navgq;
                }
                else
                if (pageIndex == 1)
                {
                    corners = navgr;
                }

                if (m_eInteraction == UserInteractiveObject.InteractionState.Selecting
                && !limited)
                {
                    // A press on the anchor nib enters anchor mode and returns at once, so resize
                    // and rotate are not considered.
                    if (AnnotationBase.shtrr.ludnm == navfn)
                    {
                        navfj = AnnotationBase.shtrq.hkqpr;
                        if (!cursorAlreadySet)
                        {
                            SetChartCursor(MouseCursors.Hand);
                        }
                        return true;
                    }
                    if (AnnotationBase.shtrr.ludnn == navfn)
                    {
                        if (!cursorAlreadySet)
                        {
                            SetChartCursor(MouseCursors.SizeAll);
                        }
                        // The base hook sets resize mode and the Resize state; subclasses may
                        // change this.
                        HandleUserOverResizeNib();
                    }
                    else if (AnnotationBase.shtrr.ludno == navfn)
                    {
                        // Rotation start stores the current angle and the pointer's angle around
                        // the location. The y difference is inverted so that up is positive: a
                        // pointer straight to the right of the location gives angle 0.
                        navfj = AnnotationBase.shtrq.hkqpt;
                        navfk = m_dAngle;
                        double dx = 0,
                               dy = 0;
                        if (pageIndex == 0)
                        {
                            dx = x - navgj.X;
                            dy = navgj.Y - y;
                        }
                        else if (pageIndex == 1)
                        {
                            dx = x - navgk.X;
                            dy = navgk.Y - y;
                        }
                        double length = Math.Sqrt(dx * dx + dy * dy);
                        dx /= length;
                        dy /= length;
                        navhg = Math.Atan2(dy, dx);
                        navhh = this.m_dAngle;
                        if (!cursorAlreadySet)
                        {
                            SetChartCursor(MouseCursors.Rotate);
                        }
                        m_eInteraction = UserInteractiveObject.InteractionState.Rotate;
                    }
                    else
                    if (AnnotationBase.shtrr.ludnp == navfn)
                    {
                        // The base hook enters target mode and keeps the Selecting state.
                        HandleUserOverTargetNib();
                    }
                }

                // A hover move that changes which nib is under the pointer asks for a refresh, so
                // the cursor and nibs update, and stops here.
                if (eventType == UserInteractiveDeviceEventType.Moved
                && !buttonsPressed
                && !limited
                && previousNibState != navfn)
                {
                    m_bFireUserInteractiveEvent = true;
                    return true;
                }

                // From here on, only moves with the primary button held and a known page change
                // the annotation, according to the mode chosen at Selecting.
                if (eventType == UserInteractiveDeviceEventType.Moved
                && primaryPressed
                && pageIndex != -1
                && !limited)
                {
                    RD.PointFloat locationOnButtonDown;
                    locationOnButtonDown.X = 0f;
                    locationOnButtonDown.Y = 0f;
                    RD.PointFloat targetOnButtonDown;
                    targetOnButtonDown.X = 0f;
                    targetOnButtonDown.Y = 0f;
                    RD.PointFloat centerOnButtonDown;
                    centerOnButtonDown.X = 0f;
                    centerOnButtonDown.Y = 0f;
                    if (pageIndex == 0)
                    {
                        locationOnButtonDown = navfq;
                        targetOnButtonDown = navfw;
                        centerOnButtonDown = navfs;
                    }
                    else
                    if (pageIndex == 1)
                    {
                        locationOnButtonDown = navfr;
                        targetOnButtonDown = navfx;
                        centerOnButtonDown = navft;
                    }
                    if (navfj == AnnotationBase.shtrq.hkqpt)
                    {
                        double dx = 0.0;
                        double dy = 0.0;
                        if (pageIndex == 0)
                        {
                            dx = x - navgj.X;
                            dy = navgj.Y - y;
                        }
                        else
                        if (pageIndex == 1)
                        {
                            dx = x - navgk.X;
                            dy = navgk.Y - y;
                        }
                        double length = Math.Sqrt(dx * dx + dy * dy);
                        dx /= length;
                        dy /= length;
                        // Angle change is the pointer angle now minus at start. Moving from right
                        // of the location to straight above it gives +90 degrees, and the negation
                        // in pablo turns the body counter-clockwise, following the pointer.
                        double angleChange = Math.Atan2(dy, dx) - navhg;
                        this.m_dAngle = navhh + MathRoutines.RadiansAsDegrees(angleChange);
                        // The remainder keeps the sign, so the result stays between −360 and 360
                        // degrees.
                        this.m_dAngle %= 360.0;
                        if (constrained)
                        {
                            // Snaps to the nearer multiple of 15: 37 has 30 below and 45 above and
                            // is 7 from 30 and 8 from 45, so it becomes 30; 38 becomes 45.
                            double upperStep = this.m_dAngle - this.m_dAngle % 15.0 + 15.0;
                            double lowerStep = this.m_dAngle - this.m_dAngle % 15.0;
                            if (Math.Abs(this.m_dAngle - upperStep) < Math.Abs(this.m_dAngle - lowerStep))
                            {
                                this.m_dAngle = upperStep;
                            }
                            else
                            {
                                this.m_dAngle = lowerStep;
                            }
                        }
                        bool cancelRendering = false;

                        uint flags = 0u;

                        // RotatedByUser fires with the new angle before the change is reported. A
                        // handler that sets CancelRendering adds CancelRenderingFlag to the
                        // report.
                        if (this.m_rotatedByUser != null)
                        {
                            RotatedByUserEventArgs rotatedArgs = new RotatedByUserEventArgs();
                            rotatedArgs.Annotation = this;
                            rotatedArgs.CancelRendering = cancelRendering;

                            rotatedArgs.NewAngle = m_dAngle;
                            this.m_rotatedByUser(this, rotatedArgs);
                            cancelRendering = rotatedArgs.CancelRendering;
                        }
                        if (cancelRendering)
                        {
                            flags |= CancelRenderingFlag;
                        }

                        ExecPropertyChanged(this, this, flags, "");
                    }
                    else
                    if (navfj == AnnotationBase.shtrq.hkqps
                        && m_iResizeNibIndex >= 0
                        && pageIndex != -1)
                    {
                        // Resize: each edge gets a delta in pixels, measured from the center and
                        // corners frozen at Selecting, and svdgm applies all four deltas to the
                        // frozen location and size.
                        float deltaLeft = 0f;
                        float deltaRight = 0f;
                        float deltaTop = 0f;
                        float deltaBottom = 0f;
                        float halfWidth = 0f;
                        float halfHeight = 0f;
                        if (pageIndex == 0)
                        {
                            halfWidth = navfo.Width / 2f;
                            halfHeight = navfo.Height / 2f;
                        }
                        else
                        if (pageIndex == 1)
                        {
                            halfWidth = navfp.Width / 2f;
                            halfHeight = navfp.Height / 2f;
                        }
                        switch (m_iResizeNibIndex)
                        {
                            case 0:
                                if (constrained)
                                {
                                    // Shift-corner resize projects the pointer on the
                                    // center-to-corner direction and splits the change in the
                                    // ratio of the half sides. With half sides 40 and 30 the half
                                    // diagonal is 50, and a change of 10 gives deltaLeft 8 and
                                    // deltaTop 6, keeping the 4:3 aspect.
                                    float halfDiagonal = (float)Math.Sqrt(halfWidth * halfWidth + halfHeight * halfHeight);
                                    float change = CalculateCornerResize(corners[0], x, y, halfDiagonal, centerOnButtonDown);
                                    deltaTop = change * halfHeight / halfDiagonal;
                                    deltaLeft = halfWidth * change / halfDiagonal;
                                }
                                else
                                {
                                    // Without Shift, a corner moves its two adjacent edges on
                                    // their own, each measured along its own center-to-edge
                                    // direction.
                                    deltaTop = CalculateEdgeResize(corners[0], corners[1], x, y, halfHeight, centerOnButtonDown);
                                    deltaLeft = CalculateEdgeResize(corners[0], corners[2], x, y, halfWidth, centerOnButtonDown);
                                }
                                break;
                            case 1:
                                if (constrained)
                                {
                                    float halfDiagonal = (float)Math.Sqrt(halfWidth * halfWidth + halfHeight * halfHeight);
                                    float change = CalculateCornerResize(corners[1], x, y, halfDiagonal, centerOnButtonDown);
                                    deltaTop = change * halfHeight / halfDiagonal;
                                    deltaRight = halfWidth * change / halfDiagonal;
                                }
                                else
                                {
                                    deltaTop = CalculateEdgeResize(corners[0], corners[1], x, y, halfHeight, centerOnButtonDown);
                                    deltaRight = CalculateEdgeResize(corners[1], corners[3], x, y, halfWidth, centerOnButtonDown);
                                }
                                break;
                            case 2:
                                if (constrained)
                                {
                                    float halfDiagonal = (float)Math.Sqrt(halfWidth * halfWidth + halfHeight * halfHeight);
                                    float change = CalculateCornerResize(corners[2], x, y, halfDiagonal, centerOnButtonDown);
                                    deltaBottom = change * halfHeight / halfDiagonal;
                                    deltaLeft = halfWidth * change / halfDiagonal;
                                }
                                else
                                {
                                    deltaBottom = CalculateEdgeResize(corners[2], corners[3], x, y, halfHeight, centerOnButtonDown);
                                    deltaLeft = CalculateEdgeResize(corners[0], corners[2], x, y, halfWidth, centerOnButtonDown);
                                }
                                break;
                            case 3:
                                if (constrained)
                                {
                                    float halfDiagonal = (float)Math.Sqrt(halfWidth * halfWidth + halfHeight * halfHeight);
                                    float change = CalculateCornerResize(corners[3], x, y, halfDiagonal, centerOnButtonDown);
                                    deltaBottom = change * halfHeight / halfDiagonal;
                                    deltaRight = halfWidth * change / halfDiagonal;
                                }
                                else
                                {
                                    deltaBottom = CalculateEdgeResize(corners[2], corners[3], x, y, halfHeight, centerOnButtonDown);
                                    deltaRight = CalculateEdgeResize(corners[1], corners[3], x, y, halfWidth, centerOnButtonDown);
                                }
                                break;
                            case 4:
                                // Edge nibs move only their own edge; with Shift the opposite edge
                                // gets the same delta, so the body grows symmetrically.
                                deltaTop = CalculateEdgeResize(corners[0], corners[1], x, y, halfHeight, centerOnButtonDown);
                                if (constrained)
                                {
                                    deltaBottom = deltaTop;
                                }
                                break;
                            case 5:
                                deltaRight = CalculateEdgeResize(corners[1], corners[3], x, y, halfWidth, centerOnButtonDown);
                                if (constrained)
                                {
                                    deltaLeft = deltaRight;
                                }
                                break;
                            case 6:
                                deltaBottom = CalculateEdgeResize(corners[2], corners[3], x, y, halfHeight, centerOnButtonDown);
                                if (constrained)
                                {
                                    deltaTop = deltaBottom;
                                }
                                break;
                            case 7:
                                deltaLeft = CalculateEdgeResize(corners[0], corners[2], x, y, halfWidth, centerOnButtonDown);
                                if (constrained)
                                {
                                    deltaRight = deltaLeft;
                                }
                                break;
                        }
                        // The Selecting-time location is passed twice, as location and as origin.
                        if (pageIndex == 0)
                        {
                            svdgm(navfq, navgq, navfo, navfs, navfq, deltaTop, deltaRight, deltaBottom, deltaLeft, true);
                        }
                        else
                        if (pageIndex == 1)
                        {
                            svdgm(navfr, navgr, navfp, navft, navfr, deltaTop, deltaRight, deltaBottom, deltaLeft, true);
                        }
                    }
                    else
                    if (navfj == AnnotationBase.shtrq.hkqpr
                        && pageIndex != -1)
                    {
                        SharpDX.Vector2 buttonDownOffset;
                        // The anchor follows the pointer minus the offset at which it was grabbed,
                        // so anchorX is location + (x − press x).
                        buttonDownOffset.X = navfu.X - locationOnButtonDown.X;
                        buttonDownOffset.Y = navfu.Y - locationOnButtonDown.Y;
                        float anchorX = x - buttonDownOffset.X;
                        float anchorY = y - buttonDownOffset.Y;
                        SharpDX.Vector2 anchorOffset;
                        anchorOffset.X = anchorX - locationOnButtonDown.X;
                        anchorOffset.Y = anchorY - locationOnButtonDown.Y;
                        SharpDX.Vector2 bottomEdge;
                        bottomEdge.X = corners[3].X - corners[2].X;
                        bottomEdge.Y = corners[3].Y - corners[2].Y;
                        SharpDX.Vector2 leftEdge;
                        leftEdge.X = corners[0].X - corners[2].X;
                        leftEdge.Y = corners[0].Y - corners[2].Y;
                        SharpDX.Vector2 fromBottomLeft;
                        fromBottomLeft.X = anchorX - corners[2].X;
                        fromBottomLeft.Y = anchorY - corners[2].Y;
                        // The anchor position is expressed along the bottom edge (from corner 2 to
                        // 3) and the left edge (from corner 2 up to 0), measured from the
                        // bottom-left corner. Both edges are frozen at Selecting, so rotation is
                        // taken into account.
                        float relativeX = GeometryTools.ProjectionFactor(fromBottomLeft, bottomEdge);
                        float relativeY = GeometryTools.ProjectionFactor(fromBottomLeft, leftEdge);
                        m_pnAnchor.m_dX = relativeX;
                        // Anchor Y counts from the top, while the left-edge factor counts upward
                        // from the bottom, so it is inverted: a factor of 0.8 up the edge gives
                        // anchor Y 0.2.
                        m_pnAnchor.m_dY = 1.0 - relativeY;
                        // The two secondary-dragging values that include anchor adjustment also
                        // move the location with the pointer, so the body follows the anchor nib
                        // instead of sliding under it.
                        if (m_bAllowSecondaryDragging == SecondaryDragging.ForceToBounds
                        || m_bAllowSecondaryDragging == SecondaryDragging.AnyPosition
                        )
                        {
                            if (this.m_locationCoordSystem == CoordinateSystem.AxisValues)
                            {
                                MoveValueLocationByUser(x, y, ConvertTools.PointRDToPoint(locationOnButtonDown));
                            }
                            else
                            if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
                            {
                                m_pnLocationScreenCoords.m_dX = navhe.X + (x - navfu.X);
                                m_pnLocationScreenCoords.m_dY = navhe.Y + (y - navfu.Y);
                            }
                            else
                            if (this.m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
                            {
                                m_pnLocationRelativeOffset.m_dX = navhf.X + (x - navfu.X);
                                m_pnLocationRelativeOffset.m_dY = navhf.Y + (y - navfu.Y);
                            }
                        }

                        uint flags = 0u;

                        bool cancelRendering = false;

                        // AnchorAdjustedByUser gets the new anchor and the anchor frozen at
                        // Selecting; its CancelRendering adds CancelRenderingFlag to the report.
                        if (this.m_anchorAdjustedByUser != null)
                        {
                            AnchorAdjustedByUserEventArgs anchorArgs = new AnchorAdjustedByUserEventArgs();
                            anchorArgs.Annotation = this;
                            anchorArgs.CancelRendering = cancelRendering;
                            anchorArgs.NewAnchor = new PointFloat((float)m_pnAnchor.m_dX, (float)m_pnAnchor.m_dY);
                            anchorArgs.OldAnchor = ConvertTools.PointRDToPoint(navfv);
                            this.m_anchorAdjustedByUser(this, anchorArgs);
                            cancelRendering = anchorArgs.CancelRendering;
                        }
                        if (cancelRendering)
                        {
                            flags |= CancelRenderingFlag;
                        }

                        ExecPropertyChanged(this, this, flags, "");
                    }
                    else
                    if (navfj == AnnotationBase.shtrq.hkqpu
                        && pageIndex != -1)
                    {
                        PointFloat buttonDownFromTarget;
                        // Offset from the frozen target to the press point, so the target keeps
                        // its grab offset while MoveTargetLocationByUser moves it.
                        buttonDownFromTarget.X = navfu.X - targetOnButtonDown.X;
                        buttonDownFromTarget.Y = navfu.Y - targetOnButtonDown.Y;
                        MoveTargetLocationByUser(x, y, buttonDownFromTarget);

                        uint flags = 0u;

                        bool cancelRendering = false;
                        ywnjy(ref cancelRendering);

                        if (cancelRendering)
                        {
                            flags |= CancelRenderingFlag;
                        }

                        ExecPropertyChanged(this, this, flags, "");
                    }
                }

                // Wheel input is forwarded only while hovering or just released; the base hook
                // ignores it.
                int wheelDelta = (int)args.Delta;
                if (m_eInteraction == UserInteractiveObject.InteractionState.IdleOver
                || m_eInteraction == UserInteractiveObject.InteractionState.Release
                )
                {
                    HandleWheelStateChanged(wheelDelta, eventType);
                }
            }
            // User has ended dragging
            if (eventType == UserInteractiveDeviceEventType.ButtonUp)
            {
                // Releasing the button ends every mode and forgets the grabbed nib. A selected
                // annotation stops here, and an unselected one can still apply a pending body drag
                // below.
                navfl = -1;
                m_iResizeNibIndex = -1;
                navfj = AnnotationBase.shtrq.hkqpp;

                if (m_bSelected)
                {
                    return handled;
                }
            }
            if (m_eInteraction == UserInteractiveObject.InteractionState.Drag
            && !limited
            )
            {
                // Body drags run only when no other mode is active, and the first drag step
                // switches the mode to hkqpq.
                if (navfj == AnnotationBase.shtrq.hkqpp
                || navfj == AnnotationBase.shtrq.hkqpq)
                {
                    navfj = AnnotationBase.shtrq.hkqpq;
                    handled = true;
                    bool sizedByAxisValues = false;
                    {
                        if (m_bAllowDragging)
                        {
                            // An AnnotationXY sized by axis boundaries moves by resizing: each
                            // edge gets an equal and opposite delta per axis, so the box is
                            // shifted without being resized. This avoids writing the location
                            // directly.
                            if (this is AnnotationXY
                            && ((AnnotationXY)this).m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
                            {
                                sizedByAxisValues = true;
                            }

                            if (sizedByAxisValues)
                            {
                                if (pageIndex == 0)
                                {
                                    svdgm(
                                        navfq,
                                        navgq,
                                        navfo,
                                        navfs,
                                        navfq,
                                        -m_iMouseYDiffer,
                                        m_iMouseXDiffer,
                                        m_iMouseYDiffer,
                                        -m_iMouseXDiffer,
                                        false);
                                }
                                else
                                if (pageIndex == 1)
                                {
                                    svdgm(
                                        navfr,
                                        navgr,
                                        navfp,
                                        navft,
                                        navfr,
                                        -m_iMouseYDiffer,
                                        m_iMouseXDiffer,
                                        m_iMouseYDiffer,
                                        -m_iMouseXDiffer,
                                        false);
                                }
                            }
                            else
                            {
                                bool cancelRendering = false;
                                if (m_locationCoordSystem == CoordinateSystem.AxisValues)
                                {
                                    // Axis-value locations are updated by the subclass hook, and
                                    // ywnjx then reports whether rendering should be cancelled.
                                    AdjustLocationAxisValueByUser(pageIndex);
                                    ywnjx(ref cancelRendering);
                                }
                                else
                                if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
                                {
                                    // Screen-coordinate location is the press-time value plus the
                                    // mouse difference, and the event reports the new coordinates.
                                    m_pnLocationScreenCoords.m_dX = m_iMouseXDiffer + navhe.X;
                                    m_pnLocationScreenCoords.m_dY = m_iMouseYDiffer + navhe.Y;

                                    if (m_locationScreenCoordinatesChangedByUser != null)
                                    {
                                        LocationScreenCoordinatesChangedByUserEventArgs screenArgs = new LocationScreenCoordinatesChangedByUserEventArgs();
                                        screenArgs.Annotation = this;
                                        screenArgs.CancelRendering = cancelRendering;

                                        screenArgs.X = (float)m_pnLocationScreenCoords.m_dX;
                                        screenArgs.Y = (float)m_pnLocationScreenCoords.m_dY;
                                        this.m_locationScreenCoordinatesChangedByUser(this, screenArgs);
                                        cancelRendering = screenArgs.CancelRendering;
                                    }
                                }
                                else
                                if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
                                {
                                    // Relative-offset location is moved the same way from the
                                    // press-time offset.
                                    m_pnLocationRelativeOffset.m_dY = m_iMouseYDiffer + navhf.Y;
                                    m_pnLocationRelativeOffset.m_dX = m_iMouseXDiffer + navhf.X;

                                    if (m_locationRelativeOffsetChangedByUser != null)
                                    {
                                        LocationRelativeOffsetChangedByUserEventArgs offsetArgs = new LocationRelativeOffsetChangedByUserEventArgs();
                                        offsetArgs.Annotation = this;
                                        offsetArgs.CancelRendering = cancelRendering;

                                        offsetArgs.X = (float)m_pnLocationRelativeOffset.m_dX;
                                        offsetArgs.Y = (float)m_pnLocationRelativeOffset.m_dY;
                                        this.m_locationRelativeOffsetChangedByUser(this, offsetArgs);
                                        cancelRendering = offsetArgs.CancelRendering;
                                    }
                                }

                                uint flags = 0u;

                                if (cancelRendering)
                                {
                                    flags |= CancelRenderingFlag;
                                }

                                ExecPropertyChanged(this, this, flags, "");
                            }
                        }
                    }
                }
            }

            return handled;
        }

        /// <summary>
        /// Set the cursor according to the current annotation interaction mode.
        /// </summary>
        public override void SetProperCursor()
        {
            // Cursor priority, highest first: dragging hand, resize arrows, rotate, anchor mode
            // hand, a resize nib under the pointer or an ongoing resize, then hand for any other
            // state of a selected annotation, else the default cursor.
            if (m_eInteraction == UserInteractiveObject.InteractionState.Drag)
            {
                SetChartCursor(MouseCursors.Hand);
            }
            else
            if ((m_eInteraction == UserInteractiveObject.InteractionState.Resize
                || navfj == AnnotationBase.shtrq.hkqps)
                || ((m_bAllowResizeByMouse
                    && AnnotationBase.shtrr.ludnn == navfn)))
            {
                SetChartCursor(MouseCursors.SizeAll);
            }
            else
            if ((m_eInteraction == UserInteractiveObject.InteractionState.Rotate
                || navfj == AnnotationBase.shtrq.hkqpt)
                || ((m_bAllowRotateByMouse
                    && AnnotationBase.shtrr.ludno == navfn)))
            {
                SetChartCursor(MouseCursors.Rotate);
            }
            else
            if (m_eInteraction == UserInteractiveObject.InteractionState.Selected
                && navfj == AnnotationBase.shtrq.hkqpr)
            {
                SetChartCursor(MouseCursors.Hand);
            }
            else
            if (AnnotationBase.shtrr.ludnn == navfn
                || (navfj == AnnotationBase.shtrq.hkqps
                    && 0 <= navfl))
            {
                SetChartCursor(MouseCursors.SizeAll);
            }
            else
            if (m_bSelected
                && m_eInteraction != 0)
            {
                SetChartCursor(MouseCursors.Hand);
            }
            else
            {
                SetChartCursor(MouseCursors.Default);
            }
        }

        /// <summary>
        /// Sweep page under the horizontal pixel position; the base has a single page.
        /// </summary>
        protected virtual int DetectPositionOverSweepPageIndex(int x)
        {
            return 0;
        }

        /// <summary>
        /// Hook called at Selecting to clear any wheel state; the base keeps none.
        /// </summary>
        protected virtual void ResetWheelState()
        {
            return;
        }

        /// <summary>
        /// Hook that applies a body drag to an axis-value location for the given page; the base
        /// does nothing, so such drags have no effect here.
        /// </summary>
        protected virtual void AdjustLocationAxisValueByUser(int sweepPageIndex)
        {
            return;
        }

        /// <summary>
        /// Hook for wheel steps while hovering or released; the base ignores them.
        /// </summary>
        protected virtual void HandleWheelStateChanged(int change, UserInteractiveDeviceEventType eventType)
        {
            return;
        }

        /// <summary>
        /// Hook that moves the target to follow the pointer, keeping the given grab offset; the
        /// base does nothing.
        /// </summary>
        protected virtual void MoveTargetLocationByUser(float x, float y,
            PointFloat buttonDownFromTargetRenderCenter)
        {
            return;
        }

        /// <summary>
        /// Hook that moves an axis-value location during an anchor drag, given the location frozen
        /// at Selecting; the base does nothing.
        /// </summary>
        protected virtual void MoveValueLocationByUser(float x, float y, PointFloat pnRenderLocationCoordOnButtonDown)
        {
            return;
        }

        /// <summary>
        /// Enters resize mode; ProcessUserInteraction calls it when the press starts on a resize
        /// nib.
        /// </summary>
        protected virtual void HandleUserOverResizeNib()
        {
            navfj = AnnotationBase.shtrq.hkqps;
            m_eInteraction = UserInteractiveObject.InteractionState.Resize;
        }

        /// <summary>
        /// Fires the button-down event from the shared base.
        /// </summary>
        internal void pabmg()
        {
            InvokeButtonDownEvent();
            return;
        }

        /// <summary>
        /// Enters target-move mode. It keeps the Selecting state, so the snapshot logic still runs
        /// for this press.
        /// </summary>
        protected virtual void HandleUserOverTargetNib()
        {
            navfj = AnnotationBase.shtrq.hkqpu;
            m_eInteraction = UserInteractiveObject.InteractionState.Selecting;
        }

        /// <summary>
        /// Finds the nib under the pointer on one page and records it in navfn. The order is
        /// anchor, resize nibs from index 7 down to 0 (edge nibs before corners), rotate, then
        /// target, and the first hit wins. Page −1 leaves navfn untouched.
        /// </summary>
        private void DetectNibUnderPosition(float x, float y, int sweepPageIndex)
        {
            if (sweepPageIndex == -1)
            {
                return;
            }

            RenderItem anchorNib = navex;
            RenderItem[] resizeNibs = navet;
            RenderItem rotateNib = navev;
            RenderItem targetNib = navez;
            if (sweepPageIndex == 1)
            {
                anchorNib = navey;
                resizeNibs = naveu;
                rotateNib = navew;
                targetNib = navfa;
            }

            if (m_Chart == null
            || m_Chart.m_rd == null)
            {
                navfn = AnnotationBase.shtrr.ludnk;
                return;
            }

            RInt.IRenderingEngine engine = m_Chart.m_rd;
            if (engine.IsMouseOverDrawData(anchorNib, x, y))
            {
                navfn = AnnotationBase.shtrr.ludnm;
            }
            else
            {
                // A resize hit records its index in navfl and stops, so a rotate nib at the same
                // spot is never reported.
                if (resizeNibs != null)
                {
                    int index = resizeNibs.Length - 1;
                    while (0 <= index)
                    {
                        if (engine.IsMouseOverDrawData(resizeNibs[index], x, y))
                        {
                            navfl = index;
                            if (m_enumInputWhat == 0)
                            {
                                m_iResizeNibIndex = index;
                            }

                            navfn = AnnotationBase.shtrr.ludnn;
                            return;
                        }

                        index--;
                    }
                }
                if (engine.IsMouseOverDrawData(rotateNib, x, y))
                {
                    navfn = AnnotationBase.shtrr.ludno;
                }
                else
                if (engine.IsMouseOverDrawData(targetNib, x, y))
                {
                    navfn = AnnotationBase.shtrr.ludnp;
                }
            }
        }

        /// <summary>
        /// Returns the chart's GDI engine, or the m_rd engine when gdi is false; null when there is
        /// no chart.
        /// </summary>
        private RInt.IRenderingEngine GetRenderingEngine(bool gdi = true)
        {
            if (m_Chart == null)
            {
                return null;
            }

            if (gdi)
            {
                return m_Chart.m_reGDI;
            }

            return m_Chart.m_rd;
        }

        /// <summary>
        /// Returns how far one edge moves, in pixels. The pointer is taken relative to the center,
        /// minus the press offset from the edge midpoint, and projected on the center-to-edge
        /// vector. The result is halfSize × (factor − 1). At the press point the corrected vector
        /// equals the center-to-edge vector itself. A factor of 1.2 with halfSize 25 gives 5.
        /// </summary>
        private float CalculateEdgeResize(RD.PointFloat edgeStart, RD.PointFloat edgeEnd, float x, float y, float halfSize, RD.PointFloat center)
        {
            RD.PointFloat edgeMiddle;
            {
                edgeMiddle.X = (edgeStart.X + edgeEnd.X) / 2f;
                edgeMiddle.Y = (edgeStart.Y + edgeEnd.Y) / 2f;
            }
            SharpDX.Vector2 buttonDownOffset;
            buttonDownOffset.X = navfu.X - edgeMiddle.X;
            buttonDownOffset.Y = navfu.Y - edgeMiddle.Y;
            SharpDX.Vector2 centerToEdge;
            centerToEdge.X = edgeMiddle.X - center.X;
            centerToEdge.Y = edgeMiddle.Y - center.Y;
            SharpDX.Vector2 centerToPosition;
            centerToPosition.X = x - center.X;
            centerToPosition.Y = y - center.Y;
            SharpDX.Vector2 corrected;
            corrected.X = centerToPosition.X - buttonDownOffset.X;
            corrected.Y = centerToPosition.Y - buttonDownOffset.Y;
            float ratio = GeometryTools.ProjectionFactor(corrected, centerToEdge);
            return halfSize * (ratio - 1f);
        }

        /// <summary>
        /// Same idea as CalculateEdgeResize, but along the center-to-corner direction, scaled by
        /// the half diagonal; the caller splits the result between the two adjacent edges.
        /// </summary>
        private float CalculateCornerResize(RD.PointFloat corner, float x, float y, float halfDiagonal, RD.PointFloat center)
        {
            SharpDX.Vector2 buttonDownOffset;
            buttonDownOffset.X = navfu.X - corner.X;
            buttonDownOffset.Y = navfu.Y - corner.Y;
            SharpDX.Vector2 centerToCorner;
            centerToCorner.X = corner.X - center.X;
            centerToCorner.Y = corner.Y - center.Y;
            SharpDX.Vector2 centerToPosition;
            centerToPosition.X = x - center.X;
            centerToPosition.Y = y - center.Y;
            SharpDX.Vector2 corrected;
            corrected.X = centerToPosition.X - buttonDownOffset.X;
            corrected.Y = centerToPosition.Y - buttonDownOffset.Y;
            float ratio = GeometryTools.ProjectionFactor(corrected, centerToCorner);
            return halfDiagonal * (ratio - 1f);
        }

        /// <summary>
        /// Hit test used for hovering and pressing. It checks nibs first, then the fill, border and
        /// arrow draw data, then the rotated text box of an AnnotationXY. navfn records what was
        /// hit, and stays ludnk on a miss.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            navfn = AnnotationBase.shtrr.ludnk;

            if (m_Chart == null
            || m_Chart.m_rd == null)
            {
                return false;
            }

            // DIP input is converted to pixels before any test, since the cached geometry is in
            // pixels.
            if (useDIP)
            {
                UserInteractiveObject.DipToPixels(ref x, ref y);
            }

            // Page comes from the X axis area under the pointer; without natkp, or for a negative
            // index, page 0 is used.
            int pageIndex = natkp != null ? natkp.GetAreaIndexOfCoord(x) : 0;
            if (pageIndex < 0)
            {
                pageIndex = 0;
            }

            DetectNibUnderPosition(x, y, pageIndex);
            if (navfn != AnnotationBase.shtrr.ludnk)
            {
                return true;
            }

            // The state is set to the body hit in advance, so every true return below reports the
            // body; a miss resets it.
            navfn = AnnotationBase.shtrr.ludnl;
            RenderItem[] items = null;
            PointFloat pnLoc,
                       pnLocBeforeAngle;
            if (pageIndex == 0)
            {
                // If page 0 has nothing built, the page-1 objects are tested instead.
                if (naujr != null
                    || naujt != null
                    || navej != null
                    || navel != null
                    || naven != null)
                {
                    items = new RenderItem[]
                    {
                        naujr,
                        naujt,
                        navej,
                        navel,
                        naven
                    };
                }
                else
                {
                    items = new RenderItem[]
                    {
                        naujs,
                        nauju,
                        navek,
                        navem,
                        naveo
                    };
                }
                pnLoc = ConvertTools.PointRDToPoint(navfy);
                pnLocBeforeAngle = ConvertTools.PointRDToPoint(navga);
            }
            else
            {
                items = new RenderItem[]
                {
                    naujs,
                    nauju,
                    navek,
                    navem,
                    naveo
                };
                pnLoc = ConvertTools.PointRDToPoint(navfz);
                pnLocBeforeAngle = ConvertTools.PointRDToPoint(navgb);
            }
            for (int i = 0; i < items.Length; i++)
            {
                if (m_Chart.m_rd.IsMouseOverDrawData(items[i], x, y))
                {
                    return true;
                }
            }
            // Text counts as a hit only for an AnnotationXY. The box is the measured natzp size
            // placed at the cached text positions and rotated by m_dAngle.
            if (this.m_textStyle.m_bVisible
            && this is AnnotationXY
            && GeometryTools.IsInsideBox(new PointFloat(x, y), pnLoc, pnLocBeforeAngle, new SizeFloat(natzp.Width, natzp.Height), m_dAngle))
            {
                return true;
            }

            navfn = AnnotationBase.shtrr.ludnk;
            return false;
        }

        /// <summary>
        /// Reparents every owned child to this annotation after the base moves it to the new owner.
        /// The results are ORed so that any change, at any level, causes one FreeDrawData(None),
        /// which marks page 0 stale.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt owner)
        {
            bool changed = base.ChangeParentChartNode(owner);
            if (m_sizeScreenCoords != null)
            {
                changed |= m_sizeScreenCoords.ChangeParentChartNode(this);
            }
            if (m_pnLocationScreenCoords != null)
            {
                changed |= m_pnLocationScreenCoords.ChangeParentChartNode(this);
            }
            if (m_pnAnchor != null)
            {
                changed |= m_pnAnchor.ChangeParentChartNode(this);
            }
            if (m_fill != null)
            {
                changed |= m_fill.ChangeParentChartNode(this);
            }
            if (m_lineStyleBorder != null)
            {
                changed |= m_lineStyleBorder.ChangeParentChartNode(this);
            }
            if (m_lineStyleArrow != null)
            {
                changed |= m_lineStyleArrow.ChangeParentChartNode(this);
            }
            if (m_shadow != null)
            {
                changed |= m_shadow.ChangeParentChartNode(this);
            }
            if (m_textStyle != null)
            {
                changed |= m_textStyle.ChangeParentChartNode(this);
            }
            if (m_pnLocationRelativeOffset != null)
            {
                changed |= m_pnLocationRelativeOffset.ChangeParentChartNode(this);
            }
            if (m_nibStyle != null)
            {
                changed |= m_nibStyle.ChangeParentChartNode(this);
            }
            if (m_targetScreenCoord != null)
            {
                changed |= m_targetScreenCoord.ChangeParentChartNode(this);
            }
            if (changed)
            {
                FreeDrawData(FreeReason.None);
            }
            return changed;
        }

        internal override void ExecPropertyChanged(object sender, object source, uint flags, string info)
        {
            // A text style change alters the text size, so the measured box is cleared and the
            // drawing marked stale before the change is forwarded.
            if (sender == m_textStyle)
            {
                // For collisions handling.
                natzp = RD.RectangleRD.Empty;
                FreeDrawData(FreeReason.PropertyChanged);
            }
            // Changes reported by children go upward with this annotation as the sender.
            base.ExecPropertyChanged(this, source, flags, info);
            return;
        }

        /// <summary>
        /// Auto size from the text. Rows are split like in pablk and measured, and size gets a
        /// width and height from the widest row, the text height in textRect and the padding. The
        /// height is always derived from the width, so the body is at least as tall as it is wide.
        /// </summary>
        internal void pabml(RD.RectangleRD textRect, ref RD.SizeFloat size)
        {
            int iRowCounter = 0;
            m_sRowStrings = null;

            if (!String.IsNullOrEmpty(this.m_strText))
            {
                this.m_sRowStrings = this.m_strText.Split(new string[] { Environment.NewLine, "\n", "\r\n", "\r" }, System.StringSplitOptions.None);
                iRowCounter = this.m_sRowStrings.Length;
            }

            float maxWidth = 0;
            int widestRow = 0;
            float rowHeight = 0;
            for (int i = 0; i < iRowCounter; i++)
            {
                RD.RectangleRD rowRect = m_Chart.lmtgt.Invoke(
                    m_sRowStrings[i],
                    m_textStyle.m_font);

                rowHeight = rowRect.Height;
                // Non-centered multi-line text uses the plain widest row.
                if (m_textStyle.MultiLineTextHorizontalAlign != AlignmentHorizontal.Center)
                {
                    if (maxWidth < rowRect.Width)
                    {
                        maxWidth = rowRect.Width;
                    }
                }
                else
                {
                    // Centered text favours lower rows: a row counts with rowHeight × index added.
                    // Widths 50, 60 and 40 with row height 10 score 50, 70 and 60, so row 1 with
                    // width 60 is chosen.
                    if (rowRect.Width + rowHeight * i >= maxWidth + rowHeight * widestRow)
                    {
                        maxWidth = rowRect.Width;
                        widestRow = i;
                    }
                }
            }

            if (iRowCounter == 1)
            {
                // Single row: width is text width + text height + twice the padding, and height is
                // the same. An 80 × 20 text with padding 12 gives 124 × 124.
                size.Width = textRect.Width + textRect.Height + 2 * this.m_iAutoSizePadding;
                size.Height = size.Width;
            }
            else if (m_textStyle.MultiLineTextHorizontalAlign != AlignmentHorizontal.Center)
            {
                // Multi-line, not centered: like the single row case but based on the widest row,
                // and the height gets an extra two paddings.
                size.Width = maxWidth + textRect.Height + 2 * this.m_iAutoSizePadding;
                size.Height = size.Width + 2 * this.m_iAutoSizePadding;
            }
            else
            {
                // Centered: the chosen row index times the row height is added, with row 1 counted
                // as 2. For the example above that is 60 + 20 + 24 = 104 wide and 114 high.
                size.Width = maxWidth + rowHeight * (widestRow == 1 ? 2 : widestRow) + 2 * this.m_iAutoSizePadding;
                size.Height = size.Width + rowHeight;
            }
        }

        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Visibility.
        /// </summary>
        [Description("Defines if annotation is visible.")]
        public bool Visible
        {
            get
            {
                return this.m_bVisible;
            }
            set
            {
                this.m_bVisible = value;
                ExecPropertyChanged(this, this, 0u, "");
                return;
            }
        }

        /// <summary>
        /// Style.
        /// </summary>
        [Description("Style selects the main layout of annotation.")]
        public AnnotationStyle Style
        {
            get
            {
                return m_style;
            }
            set
            {
                m_style = value;
                ExecPropertyChanged(this, this, 0u, "");
                return;
            }
        }

        /// <summary>
        /// The current size for rendering.
        /// </summary>
        public SizeFloat Size
        {
            // Returns the page-0 size from the latest build, not the configured SizeScreenCoords;
            // it stays empty until the first build.
            get
            {
                return ConvertTools.ToSizeFloat(navgc);
            }
        }

        /// <summary>
        /// Nib style.
        /// </summary>
        [Description("Nib style. Appearance of the mouse-interactive nibs.")]
        public AnnotationNibStyle NibStyle
        {
            get
            {
                return m_nibStyle;
            }
            // The old nib style is disposed unless the same object is assigned again, and null
            // creates a default when m_bReferenceValidOpenForUse allows it.
            set
            {
                SetNibStyle(value);
                ExecPropertyChanged(this, this, 0u, "");
                return;
            }
        }

        /// <summary>
        /// Anchor.
        /// </summary>
        [Description("Location where the anchor point is placed, within the control.")]
        public PointDoubleXY Anchor
        {
            get
            {
                return m_pnAnchor;
            }
            set
            {
                SetAnchor(value);
                ExecPropertyChanged(this, this, 0u, "");
                return;
            }
        }

        /// <summary>
        /// Allow/disallow user resizing, rotating, adjusting the mouse-interactive nibs
        /// for this annotation.
        /// </summary>
        [Description("Defines if annotation is in 'Selected' state, allowing resizing, rotating and anchor adjustment.")]
        [DefaultValue(false)]
        public bool Selected
        {
            get
            {
                return m_bSelected;
            }
            set
            {
                m_bSelected = value;
                ExecPropertyChanged(this, this, 0u, "");
                return;
            }
        }

        /// <summary>
        /// Location as screen coordinates.
        /// </summary>
        [Description("Location as screen coordinates.")]
        public PointDoubleXY LocationScreenCoords
        {
            get
            {
                return m_pnLocationScreenCoords;
            }
            set
            {
                SetLocationScreenCoords(value);
                ExecPropertyChanged(this, this, 0u, "");
                return;
            }
        }

        /// <summary>
        /// Location coordinate system selection.
        /// </summary>
        [Description("Location coordinate system selection.")]
        public CoordinateSystem LocationCoordinateSystem
        {
            get
            {
                return m_locationCoordSystem;
            }
            set
            {
                m_locationCoordSystem = value;
                ExecPropertyChanged(this, this, 0u, "");
                return;
            }
        }

        /// <summary>
        /// Target coordinate system selection.
        /// </summary>
        [Description("Target coordinate system selection.")]
        public AnnotationTargetCoordinates TargetCoordinateSystem
        {
            get
            {
                return m_targetCoordSystem;
            }
            set
            {
                m_targetCoordSystem = value;
                ExecPropertyChanged(this, this, 0u, "");
                return;
            }
        }

        /// <summary>
        /// Target location as screen coordinates.
        /// </summary>
        [Description("Target as screen coordinates.")]
        public PointDoubleXY TargetScreenCoords
        {
            get
            {
                return m_targetScreenCoord;
            }
            set
            {
                SetTargetScreenCoords(value);
                ExecPropertyChanged(this, this, 0u, "");
                return;
            }
        }

        /// <summary>
        /// Relative offset from location.
        /// </summary>
        [Description("Location offset in pixels, relative to location.")]
        public PointDoubleXY LocationRelativeOffset
        {
            get
            {
                return m_pnLocationRelativeOffset;
            }
            set
            {
                SetLocationRelativeOffset(value);
                ExecPropertyChanged(this, this, 0u, "");
                return;
            }
        }

        /// <summary>
        /// Text style.
        /// </summary>
        [Description("Text style. Appearance of the text.")]
        public AnnotationTextStyle TextStyle
        {
            get
            {
                return m_textStyle;
            }
            set
            {
                SetTextStyle(value);
                ExecPropertyChanged(this, this, 0u, "");
                return;
            }
        }

        /// <summary>
        /// Size.
        /// </summary>
        [Description("Size as screen coordinates.")]
        public SizeDoubleXY SizeScreenCoords
        {
            get
            {
                return m_sizeScreenCoords;
            }
            set
            {
                SetSizeScreenCoords(value);
                ExecPropertyChanged(this, this, 0u, "");
                return;
            }
        }

        /// <summary>
        /// Begin border arrow style.
        /// </summary>
        [Description("Lead arrow style, in the beginning of line.")]
        public ArrowStyle ArrowStyleBegin
        {
            get
            {
                return m_arrowStyleBegin;
            }
            // Arrow objects are freed first because the tip shape is fixed when
            // MakeLineAndArrowTips builds them.
            set
            {
                FreeArrowData();
                m_arrowStyleBegin = value;
                ExecPropertyChanged(this, this, 0u, "");
                return;
            }
        }

        /// <summary>
        /// End border arrow style.
        /// </summary>
        [Description("Lead arrow style, in Target location.")]
        public ArrowStyle ArrowStyleEnd
        {
            get
            {
                return m_arrowStyleEnd;
            }
            set
            {
                FreeArrowData();
                m_arrowStyleEnd = value;
                ExecPropertyChanged(this, this, 0u, "");
                return;
            }
        }

        /// <summary>
        /// End arrow aspect ratio.
        /// </summary>
        [Description("Arrow end aspect ratio (width / height).")]
        public double ArrowEndAspectRatio
        {
            get
            {
                return m_dArrowEndAspectRatio;
            }
            // Clamped to at least 1e-6 so that the square root stays positive. A ratio of 4 stores
            // navhb 2, the scale passed to the arrow builders.
            set
            {
                m_dArrowEndAspectRatio = value;
                if (m_dArrowEndAspectRatio < 1.0E-06)
                {
                    m_dArrowEndAspectRatio = 1.0E-06;
                }
                navhb = Math.Sqrt(m_dArrowEndAspectRatio);
                ExecPropertyChanged(this, this, 0u, "");
                return;
            }
        }

        /// <summary>
        /// Allow rotation by user.
        /// </summary>
        [Description("Allow rotation by user.")]
        public bool AllowRotate
        {
            get
            {
                return m_bAllowRotateByMouse;
            }
            // An AnnotationXY sized by axis boundaries refuses to become rotatable: a warning is
            // reported and the old value is kept without a change notification. Turning rotation
            // off is always accepted.
            set
            {
                bool rejected = false;
                if (this is AnnotationXY)
                {
                    if ((this as AnnotationXY).m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
                    {
                        if (value)
                        {
                            rejected = true;
                            if (ConvertTools.IsValid(this.m_Chart, false))
                            {
                                this.m_Chart.ReportChartMessage(
                                    MessageSeverity.Warning,
                                    MessageType.InvalidPropertySetting,
                                    this,
                                    "Annotation MUST be non-rotatable when it is sized using axis boundaries.",
                                    "",
                                    false,
                                    null);
                            }
                        }
                    }
                }
                if (!rejected)
                {
                    m_bAllowRotateByMouse = value;
                    ExecPropertyChanged(this, this, 0u, "");
                    return;
                }
            }
        }

        /// <summary>
        /// Allow anchor adjust by user.
        /// </summary>
        [Description("Allow anchor adjust by user.")]
        public bool AllowAnchorAdjust
        {
            get
            {
                return m_bAllowAnchorAdjustByMouse;
            }
            // Secondary dragging is kept in step: enabling anchor adjustment moves NotAllowed to
            // ForceToBounds and AllowOutside to AnyPosition, and disabling reverses this. Together
            // with AllowTargetMove this treats ForceToBounds as "anchor only", AllowOutside as
            // "target only" and AnyPosition as both.
            set
            {
                if (m_bAllowAnchorAdjustByMouse == value)
                {
                    return;
                }

                bool rejected = false;
                // Enabling is refused for an AnnotationXY sized by axis boundaries, with a warning
                // and no change at all.
                if (value)
                {
                    if (this is AnnotationXY)
                    {
                        if ((this as AnnotationXY).m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
                        {
                            rejected = true;
                            if (ConvertTools.IsValid(this.m_Chart, false))
                            {
                                this.m_Chart.ReportChartMessage(
                                    MessageSeverity.Warning,
                                    MessageType.InvalidPropertySetting,
                                    this,
                                    "Anchor adjustment MUST be disabled when annotation is sized using axis boundaries.",
                                    "",
                                    false,
                                    null);
                            }
                        }
                    }
                    if (!rejected)
                    {
                        if (this.m_bAllowSecondaryDragging == SecondaryDragging.NotAllowed)
                        {
                            this.m_bAllowSecondaryDragging = SecondaryDragging.ForceToBounds;
                        }
                        else
                        if (this.m_bAllowSecondaryDragging == SecondaryDragging.AllowOutside)
                        {
                            this.m_bAllowSecondaryDragging = SecondaryDragging.AnyPosition;
                        }
                    }
                }
                else
                {
                    if (this.m_bAllowSecondaryDragging == SecondaryDragging.ForceToBounds)
                    {
                        this.m_bAllowSecondaryDragging = SecondaryDragging.NotAllowed;
                    }
                    else
                    if (this.m_bAllowSecondaryDragging == SecondaryDragging.AnyPosition)
                    {
                        this.m_bAllowSecondaryDragging = SecondaryDragging.AllowOutside;
                    }
                }
                if (!rejected)
                {
                    m_bAllowAnchorAdjustByMouse = value;
                    ExecPropertyChanged(this, this, 0u, "");
                    return;
                }
            }
        }

        /// <summary>
        /// Allow resizing by user.
        /// </summary>
        [Description("Allow resizing by user.")]
        public bool AllowResize
        {
            get
            {
                return m_bAllowResizeByMouse;
            }
            set
            {
                m_bAllowResizeByMouse = value;
                ExecPropertyChanged(this, this, 0u, "");
                return;
            }
        }

        /// <summary>
        /// Allow target to be moved by user.
        /// </summary>
        [Description("Allow user to move target.")]
        public bool AllowTargetMove
        {
            get
            {
                return m_bAllowTargetMoveByMouse;
            }
            // Mirrors AllowAnchorAdjust for the target: enabling moves NotAllowed to AllowOutside
            // and ForceToBounds to AnyPosition, and disabling reverses this. An unchanged value
            // returns without a notification.
            set
            {
                if (m_bAllowTargetMoveByMouse == value)
                {
                    return;
                }
                m_bAllowTargetMoveByMouse = value;
                if (value)
                {
                    if (m_bAllowSecondaryDragging == SecondaryDragging.NotAllowed)
                    {
                        this.m_bAllowSecondaryDragging = SecondaryDragging.AllowOutside;
                    }
                    else
                    if (m_bAllowSecondaryDragging == SecondaryDragging.ForceToBounds)
                    {
                        this.m_bAllowSecondaryDragging = SecondaryDragging.AnyPosition;
                    }
                }
                else
                {
                    if (m_bAllowSecondaryDragging == SecondaryDragging.AllowOutside)
                    {
                        this.m_bAllowSecondaryDragging = SecondaryDragging.NotAllowed;
                    }
                    else
                    if (m_bAllowSecondaryDragging == SecondaryDragging.AnyPosition)
                    {
                        this.m_bAllowSecondaryDragging = SecondaryDragging.ForceToBounds;
                    }
                }
                ExecPropertyChanged(this, this, 0u, "");
                return;
            }
        }

        /// <summary>
        /// Fill.
        /// </summary>
        [Description("Fill.")]
        public Fill Fill
        {
            get
            {
                return m_fill;
            }
            set
            {
                SetFill(value);
                ExecPropertyChanged(this, this, 0u, "");
                return;
            }
        }

        /// <summary>
        /// Shadow.
        /// </summary>
        [Description("Shadow beneath the object.")]
        public Shadow Shadow
        {
            get
            {
                return m_shadow;
            }
            set
            {
                SetShadow(value);
                ExecPropertyChanged(this, this, 0u, "");
                return;
            }
        }

        /// <summary>
        /// Border line style.
        /// </summary>
        [Description("Border line style.")]
        public LineStyle BorderLineStyle
        {
            get
            {
                return m_lineStyleBorder;
            }
            set
            {
                SetBorderLineStyle(value);
                ExecPropertyChanged(this, this, 0u, "");
                return;
            }
        }

        /// <summary>
        /// Is border visible.
        /// </summary>
        [Description("Defines if border is visible.")]
        public bool BorderVisible
        {
            get
            {
                return m_bBorderVisible;
            }
            set
            {
                m_bBorderVisible = value;
                ExecPropertyChanged(this, this, 0u, "");
                return;
            }
        }

        /// <summary>
        /// Border arrow line style.
        /// </summary>
        [Description("Arrow line style.")]
        public LineStyle ArrowLineStyle
        {
            get
            {
                return m_lineStyleArrow;
            }
            set
            {
                SetArrowLineStyle(value);
                ExecPropertyChanged(this, this, 0u, "");
                return;
            }
        }

        /// <summary>
        /// Text messages.
        /// </summary>
        [Description("Annotation text.")]
        public string Text
        {
            get
            {
                return m_strText;
            }
            set
            {
                SetText(value);
                ExecPropertyChanged(this, this, 0u, "");
                return;
            }
        }

        /// <summary>
        /// Padding used in auto size calculation.
        /// </summary>
        [Description("Padding between text and borders when automatic size is used.")]
        public int AutoSizePadding
        {
            get
            {
                return m_iAutoSizePadding;
            }
            set
            {
                // Negative padding is raised to 0.
                if (value < 0)
                {
                    value = 0;
                }
                m_iAutoSizePadding = value;
                ExecPropertyChanged(this, this, 0u, "");
                return;
            }
        }

        /// <summary>
        /// Rotation.
        /// </summary>
        [Description("Rotation angle, in degrees.")]
        public double RotateAngle
        {
            get
            {
                return m_dAngle;
            }
            // A non-zero angle is refused for an AnnotationXY sized by axis boundaries. It is
            // reported as information, and the angle stays unchanged.
            set
            {
                bool rejected = false;
                if (this is AnnotationXY)
                {
                    if ((this as AnnotationXY).m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
                    {
                        if (value != 0.0)
                        {
                            rejected = true;
                            if (ConvertTools.IsValid(this.m_Chart, false))
                            {
                                this.m_Chart.ReportChartMessage(
                                    MessageSeverity.Information,
                                    MessageType.InvalidPropertySetting,
                                    this,
                                    "Rotation degrees MUST be zero when annotation is sized using axis boundaries.",
                                    "",
                                    false,
                                    null);
                            }
                        }
                    }
                }
                if (!rejected)
                {
                    m_dAngle = value;
                    ExecPropertyChanged(this, this, 0u, "");
                    return;
                }
            }
        }

        /// <summary>
        /// Arrow end width multiplicator.
        /// </summary>
        [DefaultValue(1)]
        public float ArrowEndWidthMultiplicator
        {
            get
            {
                return m_fArrowEndWidthMultiplicator;
            }
            set
            {
                // Zero or negative becomes 1, and an unchanged value raises no change
                // notification.
                if (value <= 0f)
                {
                    value = 1f;
                }
                if (m_fArrowEndWidthMultiplicator != value)
                {
                    m_fArrowEndWidthMultiplicator = value;
                    ExecPropertyChanged(this, this, 0u, "");
                    return;
                }
            }
        }

        /// <summary>
        /// Arrow begin width multiplicator.
        /// </summary>
        [DefaultValue(1)]
        public float ArrowBeginWidthMultiplicator
        {
            get
            {
                return m_fArrowBeginWidthMultiplicator;
            }
            set
            {
                // Same rules as ArrowEndWidthMultiplicator: zero or negative becomes 1, and an
                // equal value is ignored.
                if (value <= 0f)
                {
                    value = 1f;
                }
                if (m_fArrowBeginWidthMultiplicator != value)
                {
                    m_fArrowBeginWidthMultiplicator = value;
                    ExecPropertyChanged(this, this, 0u, "");
                    return;
                }
            }
        }

        /// <summary>
        /// Corner rounding radius.
        /// </summary>
        [Description("Corner rounding radius, in pixels.")]
        public int CornerRoundRadius
        {
            get
            {
                return m_iCornerRoundRadius;
            }
            set
            {
                // Values below 1 become 1; the builders still limit the radius to half the smaller
                // side.
                if (value < 1)
                {
                    value = 1;
                }
                m_iCornerRoundRadius = value;
                ExecPropertyChanged(this, this, 0u, "");
                return;
            }
        }

        /// <summary>
        /// Defines if layer grouping is used when rendering annotation Text.
        /// </summary>
        [Description("Text is rendered on layers.")]
        [DefaultValue(false)]
        public bool LayerGrouping
        {
            get
            {
                return m_bLayerGrouping;
            }
            set
            {
                // Only stored and reported here; no code in this class reads it.
                m_bLayerGrouping = value;
                ExecPropertyChanged(this, this, 0u, "");
                return;
            }
        }

        /// <summary>
        /// Result of the last hit test, held in navfn: IsPositionOver and DetectNibUnderPosition
        /// set it, and ProcessUserInteraction and SetProperCursor choose modes and cursors from it.
        /// </summary>
        internal enum shtrr
        {
            /// <summary>
            /// Nothing was hit, or the hit test has not run yet.
            /// </summary>
            ludnk,
            /// <summary>
            /// Set by IsPositionOver when the hit is on the body, arrow or text rather than a nib.
            /// </summary>
            ludnl,
            /// <summary>
            /// Over the anchor nib; a press here enters anchor mode.
            /// </summary>
            ludnm,
            /// <summary>
            /// Over a resize nib.
            /// </summary>
            ludnn,
            /// <summary>
            /// Over the rotate nib.
            /// </summary>
            ludno,
            /// <summary>
            /// Over the nib that allows user to move the Target location.
            /// </summary>
            ludnp,
        }
    }
}
