/*
 * Base for chart annotations: a shape (rectangle, rounded rectangle, ellipse or triangle,
 * optionally with a callout tip) placed at a location with an anchor point, a rotation angle and a
 * size, plus an optional arrow line to a target point. Render and RenderAlternative ask derived
 * classes for target, location and size in render coordinates. BuildRenderables or
 * BuildAlternativeRenderables then turn these into fill, border, shadow, arrow and nib objects,
 * kept in twin fields for sweep pages 0 and 1. Mouse handling in ycjuo reads snapshots taken when
 * a drag starts and writes anchor, angle, location or size back, raising the ByUser events.
 * Setters and FreeDrawData mark pages dirty so the next render rebuilds them, and Dispose releases
 * the owned style objects and cached drawing objects.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.Views;
using SharpDX;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using RD = ElvaRo.RenderingDefinitions;


namespace ElvaRo.WinForms.Charting.Annotations
{

    /// <summary>
    /// Annotation object, referenced to given target coordinates and locating a graphical shape with given anchor point and location.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Annotation base class.")]
    public abstract class AnnotationBase : DraggableObject, IDDContainer
    {
        #region ** designer events

        /// <summary>
        /// The delegate to use for handlers that receive the <see cref="AnchorAdjustedByUser" /> event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the AnchorAdjustedByUser event.")]
        public delegate void AnchorAdjustedByUserEventHandler(object sender, AnchorAdjustedByUserEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the <see cref="LocationRelativeOffsetChangedByUser" /> event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the LocationRelativeOffsetChangedByUser event.")]
        public delegate void LocationRelativeOffsetChangedByUserEventHandler(object sender, LocationRelativeOffsetChangedByUserEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the <see cref="LocationScreenCoordinatesChangedByUser" /> event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the LocationScreenCoordinatesChangedByUser event.")]
        public delegate void LocationScreenCoordinatesChangedByUserEventHandler(object sender, LocationScreenCoordinatesChangedByUserEventArgs e);

        /// <summary>
        /// The delegate to use for handlers that receive the <see cref="RotatedByUser" /> event.
        /// </summary>
        [Description("The delegate to use for handlers that receive the RotatedByUser event.")]
        public delegate void RotatedByUserEventHandler(object sender, RotatedByUserEventArgs e);


        /// <summary>
        /// Events are raised when <see cref="Anchor" /> point is adjusted by user.
        /// </summary>
        [field: NonSerialized]
        [Description("Anchor has been adjusted by user.")]
        public event AnchorAdjustedByUserEventHandler AnchorAdjustedByUser;

        /// <summary>
        /// Events are raised when <see cref="LocationRelativeOffset" /> value is changed by user.
        /// </summary>
        [field: NonSerialized]
        [Description("Location relative screen coordinate offset has been changed by user.")]
        public event LocationRelativeOffsetChangedByUserEventHandler LocationRelativeOffsetChangedByUser;

        /// <summary>
        /// Events are raised when <see cref="LocationScreenCoords" /> value is changed by user.
        /// </summary>
        [field: NonSerialized]
        [Description("Location screen coordinates have been changed by user.")]
        public event LocationScreenCoordinatesChangedByUserEventHandler LocationScreenCoordinatesChangedByUser;

        /// <summary>
        /// Events are raised when <see cref="RotateAngle" /> value is changed by user.
        /// </summary>
        [field: NonSerialized]
        [Description("Annotation has been rotated by user.")]
        public event RotatedByUserEventHandler RotatedByUser;

        #endregion


        /// <summary>
        /// View passed to the public constructor; the serialization constructor leaves it null and
        /// Dispose sets it to null again.
        /// </summary>
        [NonSerialized]
        internal ViewBase m_ownerView;

        /// <summary>
        /// Drawing objects come in pairs, one per sweep page (index 0 or 1). BuildRenderables
        /// stores what it built for a page into that page's set, IsPositionOver hit-tests the set,
        /// and DisposePageRenderables releases and nulls it. Right after a build the three
        /// arrow-part fields of a page hold the same objects as m_arrowPart1..3.
        /// </summary>
        [NonSerialized]
        internal tcwpc m_arrowPart1Page0;

        [NonSerialized]
        internal tcwpc m_arrowPart1Page1;

        [NonSerialized]
        internal tcwpc m_arrowPart2Page0;

        [NonSerialized]
        internal tcwpc m_arrowPart2Page1;

        [NonSerialized]
        internal tcwpc m_arrowPart3Page0;

        [NonSerialized]
        internal tcwpc m_arrowPart3Page1;

        /// <summary>
        /// Border polyline of the page; BuildRenderables releases the previous one only when the
        /// builder returned a different instance.
        /// </summary>
        [NonSerialized]
        internal tcwpc m_borderPage0;

        [NonSerialized]
        internal tcwpc m_borderPage1;

        /// <summary>
        /// Extra object of the page; only the rounded-rectangle builders receive it by ref, and it
        /// is stored back with the other page objects.
        /// </summary>
        [NonSerialized]
        internal tcwpc m_extraPage0;

        [NonSerialized]
        internal tcwpc m_extraPage1;

        /// <summary>
        /// Fill of the page. It is passed back into the shape builder by ref on the next build, so
        /// the builder works from the existing object.
        /// </summary>
        [NonSerialized]
        internal tcwpc m_fillPage0;

        [NonSerialized]
        internal tcwpc m_fillPage1;

        /// <summary>
        /// Shadow made by mcroz from the finished fill with the shadow offset; null when the page
        /// has no fill.
        /// </summary>
        [NonSerialized]
        internal tcwpc m_shadowPage0;

        [NonSerialized]
        internal tcwpc m_shadowPage1;

        /// <summary>
        /// Resize nibs of the page. When resize is allowed there are eight: 0–3 at the corners in
        /// the order top-left, top-right, bottom-left, bottom-right, and 4–7 at the top, right,
        /// bottom and left edge midpoints. Otherwise the field is null.
        /// </summary>
        [NonSerialized]
        internal tcwpc[] m_resizeNibsPage0;

        [NonSerialized]
        internal tcwpc[] m_resizeNibsPage1;

        /// <summary>
        /// Rotate nib, placed on the top edge midpoint, the same point as resize nib 4.
        /// </summary>
        [NonSerialized]
        internal tcwpc m_rotateNibPage0;

        [NonSerialized]
        internal tcwpc m_rotateNibPage1;

        /// <summary>
        /// Anchor nib, placed at the render location, which is where the anchor point of the shape
        /// ends up after CalculateCorners.
        /// </summary>
        [NonSerialized]
        internal tcwpc m_anchorNibPage0;

        [NonSerialized]
        internal tcwpc m_anchorNibPage1;

        /// <summary>
        /// Target nib, placed at the render target, the end of the arrow line.
        /// </summary>
        [NonSerialized]
        internal tcwpc m_targetNibPage0;

        [NonSerialized]
        internal tcwpc m_targetNibPage1;

        /// <summary>
        /// Objects of the alternative path, produced through nvjeq.oapkn by
        /// BuildAlternativeRenderables; ClearAltRenderables drops these references without
        /// releasing them.
        /// </summary>
        [NonSerialized]
        internal List<tcwxg> m_altArrowPart1;

        [NonSerialized]
        internal List<tcwxg> m_altArrowPart2;

        [NonSerialized]
        internal List<tcwxg> m_altArrowPart3;

        [NonSerialized]
        internal tcwxg m_altBorder;

        [NonSerialized]
        internal tcwxg m_altFill;

        [NonSerialized]
        internal tcwxg m_altShadow;

        /// <summary>
        /// White, one-pixel line style created together with the border style in
        /// CreateBorderLineStyle and disposed in Dispose.
        /// </summary>
        [NonSerialized]
        private LineStyle m_lineStyleHelper;

        /// <summary>
        /// Current mouse operation. ycjuo sets it when a nib is hit while Selecting, switches to
        /// Moving on a body drag, and resets it to None on button up.
        /// </summary>
        [NonSerialized]
        internal DragMode m_dragMode;

        /// <summary>
        /// Angle in degrees at the moment a rotate drag starts.
        /// </summary>
        [NonSerialized]
        internal double m_dAngleOnButtonDown;

        /// <summary>
        /// Result of the last hit test. IsPositionOver sets it through DetectNibUnderPosition or to
        /// Body; ycjuo saves the prior value and clears it when an event arrives, so it can tell
        /// when the hovered nib changed.
        /// </summary>
        [NonSerialized]
        internal NibHit m_nibHit;

        /// <summary>
        /// Shape size of each page at the moment the state became Selecting; resize drags measure
        /// from this, not from the previous move.
        /// </summary>
        [NonSerialized]
        internal RD.SizeFloat m_sizeOnButtonDown0;

        [NonSerialized]
        internal RD.SizeFloat m_sizeOnButtonDown1;

        /// <summary>
        /// Render location of each page at the start of a drag; ApplyResize and anchor adjust use
        /// it as the reference point.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat m_locationOnButtonDown0;

        [NonSerialized]
        internal RD.PointFloat m_locationOnButtonDown1;

        /// <summary>
        /// Rotated shape center of each page at the start of a drag; CalculateEdgeResize and
        /// CalculateCornerResize measure pointer distances from it.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat m_centerOnButtonDown0;

        [NonSerialized]
        internal RD.PointFloat m_centerOnButtonDown1;

        /// <summary>
        /// Pointer position at the start of a drag; subtracting it from the current pointer gives
        /// the drag delta, and subtracting a nib or edge position gives the grab offset.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat m_buttonDownPosition;

        /// <summary>
        /// Anchor at the start of a drag, reported as OldAnchor in AnchorAdjustedByUser.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat m_anchorOnButtonDown;

        /// <summary>
        /// Render target of each page at the start of a drag, used for the grab offset of a target
        /// move.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat m_targetOnButtonDown0;

        [NonSerialized]
        internal RD.PointFloat m_targetOnButtonDown1;

        /// <summary>
        /// Text placement of each page, as returned by tcxal.dlsug. Initialize and OnDeserialized
        /// put page 0 at the origin and page 1 at float.MinValue in both coordinates.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat m_textLocation0;

        [NonSerialized]
        internal RD.PointFloat m_textLocation1;

        /// <summary>
        /// Second text point of each page from tcxal.dlsug; IsPositionOver passes it with the
        /// location to the text hit test.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat m_textReference0;

        [NonSerialized]
        internal RD.PointFloat m_textReference1;

        /// <summary>
        /// Size in render pixels of each page, from GetRenderSize.
        /// </summary>
        [NonSerialized]
        internal RD.SizeFloat m_renderSize0;

        [NonSerialized]
        internal RD.SizeFloat m_renderSize1;

        /// <summary>
        /// Copy of m_measuredBounds taken when the page was built.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_borderBounds0;

        [NonSerialized]
        internal RectangleRD m_borderBounds1;

        /// <summary>
        /// Set by UpdateMeasuredBounds from the last border point list. If a build made no border,
        /// the previous value is copied into the page bounds unchanged.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_measuredBounds;

        /// <summary>
        /// Arrow end point of each page in render coordinates; the callout builders aim their tip
        /// at it.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat m_renderTarget0;

        [NonSerialized]
        internal RD.PointFloat m_renderTarget1;

        /// <summary>
        /// Render location of each page: the screen point the anchor point of the shape is moved
        /// to.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat m_renderLocation0;

        [NonSerialized]
        internal RD.PointFloat m_renderLocation1;

        /// <summary>
        /// Size that also reaches the target. It starts equal to the render size and grows for
        /// callouts when the target lies beyond an edge.
        /// </summary>
        [NonSerialized]
        internal RD.SizeFloat m_renderTargetSize0;

        [NonSerialized]
        internal RD.SizeFloat m_renderTargetSize1;

        /// <summary>
        /// Anchor as floats. It starts as the plain anchor on each build; for callouts it is
        /// rescaled so it keeps the same pixel position inside the enlarged target size.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat m_renderAnchor;

        /// <summary>
        /// Four pixel-rounded screen corners of each page, in the order top-left, top-right,
        /// bottom-left, bottom-right of the unrotated shape; replaced by a new array on each build.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat[] m_corners0;

        [NonSerialized]
        internal RD.PointFloat[] m_corners1;

        /// <summary>
        /// Copy of the page's corners at the start of a drag; ycjuo copies element by element, so
        /// the array must keep four entries.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat[] m_cornersOnButtonDown0;

        [NonSerialized]
        internal RD.PointFloat[] m_cornersOnButtonDown1;

        /// <summary>
        /// Axis-aligned box of the shape of each page, built in BuildRenderables.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_shapeBounds0;

        [NonSerialized]
        internal RectangleRD m_shapeBounds1;

        /// <summary>
        /// Center of the rotated shape in screen coordinates for each page.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat m_renderCenter0;

        [NonSerialized]
        internal RD.PointFloat m_renderCenter1;

        /// <summary>
        /// Fill for internal calculations.
        /// </summary>
        internal Fill m_fillBorder;

        /// <summary>
        /// Text whitespace information.
        /// </summary>
        internal float[] m_fRowWidths;

        /// <summary>
        /// Text whitespace information.
        /// </summary>
        internal float m_fRowHeight;

        /// <summary>
        /// Text whitespace information.
        /// </summary>
        internal int m_iRowCount;

        /// <summary>
        /// Text whitespace information.
        /// </summary>
        internal string[] m_sRowStrings;

        /// <summary>
        /// Arrow renderable.
        /// </summary>
        [NonSerialized]
        private tcwpc m_arrowPart1;

        /// <summary>
        /// Arrow renderable.
        /// </summary>
        [NonSerialized]
        private tcwpc m_arrowPart2;

        /// <summary>
        /// Arrow renderable.
        /// </summary>
        [NonSerialized]
        private tcwpc m_arrowPart3;

        /// <summary>
        /// Defines if class has been constructed.
        /// </summary>
        private bool m_bConstructed;

        /// <summary>
        /// Nib style.
        /// </summary>
        internal AnnotationNibStyle m_nibStyle;

        /// <summary>
        /// Anchor point.
        /// </summary>
        internal PointDoubleXY m_pnAnchor;

        /// <summary>
        /// Location point.
        /// </summary>
        internal PointDoubleXY m_pnLocationScreenCoords;

        /// <summary>
        /// Location coordinate system.
        /// </summary>
        internal CoordinateSystem m_locationCoordSystem;

        /// <summary>
        /// Target point in screen coordinates.
        /// </summary>
        internal PointDoubleXY m_targetScreenCoord;

        /// <summary>
        /// Relative location offset.
        /// </summary>
        internal PointDoubleXY m_pnLocationRelativeOffset;

        /// <summary>
        /// Text style.
        /// </summary>
        internal AnnotationTextStyle m_textStyle;

        /// <summary>
        /// Size.
        /// </summary>
        internal SizeDoubleXY m_sizeScreenCoords;

        /// <summary>
        /// Arrow style, in the beginning of the line.
        /// </summary>
        internal ArrowStyle m_arrowStyleBegin;

        /// <summary>
        /// Fill.
        /// </summary>
        internal Fill m_fill;

        /// <summary>
        /// Shadow
        /// </summary>
        internal Shadow m_shadow;

        /// <summary>
        /// Border line style.
        /// </summary>
        internal LineStyle m_lineStyleBorder;

        /// <summary>
        /// Arrow line style.
        /// </summary>
        internal LineStyle m_lineStyleArrow;

        /// <summary>
        /// Rotate angle.
        /// </summary>
        internal double m_dAngle;

        /// <summary>
        /// Serialized value behind LayerGrouping; nothing else in this class reads it.
        /// </summary>
        internal bool m_bLayerGrouping;

        /// <summary>
        /// Location read by RenderAlternative when the location uses screen coordinates; it is
        /// recreated on deserialization because it is not serialized.
        /// </summary>
        [NonSerialized]
        internal PointDoubleXY m_storedLocation;

        /// <summary>
        /// Created in Initialize and OnDeserialized and disposed in Dispose; no other code here
        /// uses it.
        /// </summary>
        [NonSerialized]
        internal PointDoubleXY m_spareLocation;

        /// <summary>
        /// Screen location at button down; body drags and anchor adjust add the pointer delta to
        /// it.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat m_locationScreenOnButtonDown;

        /// <summary>
        /// Relative offset at button down, the base for drags in RelativeCoordinatesToTarget mode.
        /// </summary>
        [NonSerialized]
        internal RD.PointFloat m_relativeOffsetOnButtonDown;

        /// <summary>
        /// Pointer angle in radians, from Atan2 around the render location, at the start of a
        /// rotate drag.
        /// </summary>
        [NonSerialized]
        internal double m_rotateStartMouseAngle;

        /// <summary>
        /// Annotation angle in degrees at the start of a rotate drag; each move adds the pointer
        /// angle change to it.
        /// </summary>
        [NonSerialized]
        internal double m_rotateStartAngle;

        /// <summary>
        /// Derived classes map (x, y) and a page to render coordinates. GetDrawFlags treats a
        /// target with NaN in X or Y as having no arrow.
        /// </summary>
        internal abstract RD.PointFloat GetRenderTargetCoord(double x, double y, int sweepPageIndex = 0);

        internal abstract RD.PointFloat GetRenderLocationCoord(double x, double y, int sweepPageIndex = 0);

        /// <summary>
        /// Shape size in render pixels for the given page; BuildRenderables and CalculateCorners
        /// use it as the local rectangle 0..width by 0..height.
        /// </summary>
        internal abstract RD.SizeFloat GetRenderSize(double x, double y, int sweepPageIndex = 0);

        internal abstract RD.SizeFloat GetDefaultRenderSize();

        /// <summary>
        /// Called after AdjustLocationAxisValueByUser during a body drag. Setting cancelRendering
        /// to true adds bit 32768 to the event data passed to ysris.
        /// </summary>
        internal abstract void OnLocationAxisValuesChangedByUser(ref bool cancelRendering);

        /// <summary>
        /// Called after MoveTargetLocationByUser during a target drag; cancelRendering works as for
        /// the location hook.
        /// </summary>
        internal abstract void OnTargetMovedByUser(ref bool cancelRendering);

        /// <summary>
        /// Receives the button-down snapshot of a page (location, corners, size, center) and
        /// per-side pixel changes. For a body drag with AxisValuesBoundaries sizing, ycjuo passes
        /// the drag offsets as (−nvjfp, nvjfo, nvjfp, −nvjfo) with resizing false.
        /// </summary>
        internal abstract void ApplyResize(RD.PointFloat location, RD.PointFloat[] corners, RD.SizeFloat size, RD.PointFloat center, RD.PointFloat referenceLocation, float top, float right, float bottom, float left, bool resizing = true);

        /// <summary>
        /// Queried by IsTriangleWithAutoSize, which changes the text alignment used for triangles.
        /// </summary>
        internal abstract bool UsesTextAutoSize();

        /// <summary>
        /// One flag per sweep page. BuildRenderables clears the flag of the page it built, while
        /// DisposePageRenderables, FreeDrawData, ClearAltRenderables and
        /// BuildAlternativeRenderables set flags. OnDeserialized marks only page 0.
        /// </summary>
        [NonSerialized]
        internal bool[] m_pageDirty = new bool[2];

        /// <summary>
        /// Index of the resize nib under the pointer, or −1 for none; DetectNibUnderPosition sets
        /// it and button up resets it.
        /// </summary>
        [NonSerialized]
        internal int m_hitResizeNibIndex = -1;

        /// <summary>
        /// Captured only on a ButtonDown event, so a resize drag keeps following the nib first
        /// grabbed even when the pointer crosses another nib.
        /// </summary>
        [NonSerialized]
        private int m_resizeNibIndexOnButtonDown = -1;

        /// <summary>
        /// Disposed as a group in Dispose through ExtensionsClass.DisposeAllAndClear.
        /// </summary>
        [NonSerialized]
        internal List<tcwui> m_textRenderables = new List<tcwui>();

        /// <summary>
        /// Packed color (green at alpha 100) passed by every fill builder in this class, and by the
        /// alternative shadow.
        /// </summary>
        [NonSerialized]
        private int m_fillColor = ColorRD.FromArgb(100, ColorRD.Green).vhurj();

        /// <summary>
        /// Empty until MeasureText runs. SetText, text-style notifications and FreeDrawData with
        /// reasons ookmh or ookme clear it so the text is measured again.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_textBounds = RectangleRD.Empty;

        internal AnnotationStyle m_style = AnnotationStyle.RectangleArrow;

        internal AnnotationTargetCoordinates m_targetCoordSystem = AnnotationTargetCoordinates.AxisValues;

        internal ArrowStyle m_arrowStyleEnd = ArrowStyle.Arrow;

        internal double m_dArrowEndAspectRatio = 1.0;

        /// <summary>
        /// Square root of ArrowEndAspectRatio, passed to mcrlx; for example a ratio of 4 gives 2.
        /// It is not serialized, so OnDeserialized recomputes it, and BuildRenderables recomputes
        /// it when it is 0.
        /// </summary>
        [NonSerialized]
        internal double m_dArrowEndScale = 1.0;

        /// <summary>
        /// Each Allow flag below decides whether BuildNibs creates the matching nib; without a nib,
        /// the matching drag cannot start.
        /// </summary>
        internal bool m_bAllowRotateByMouse = true;

        internal bool m_bAllowAnchorAdjustByMouse = true;

        internal bool m_bAllowResizeByMouse = true;

        internal bool m_bAllowTargetMoveByMouse = true;

        /// <summary>
        /// When true the shape builders also create the border polyline; BuildRenderables also
        /// builds the shape for a visible border when the style itself has no shape.
        /// </summary>
        internal bool m_bBorderVisible = true;

        /// <summary>
        /// Default text from tcxcn.pwimw; the public constructor replaces it with another value
        /// from the same source.
        /// </summary>
        internal string m_strText = tcxcn.pwimw(51733);

        /// <summary>
        /// Padding in pixels, used by tcxal.dlsug and CalculateAutoSize; the setter clamps negative
        /// values to 0.
        /// </summary>
        internal int m_iAutoSizePadding = 12;

        /// <summary>
        /// Corner radius in pixels; the setter keeps it at 1 or more, and the builders shrink it to
        /// half the smaller side when needed.
        /// </summary>
        internal int m_iCornerRoundRadius = 10;

        #region * constructors *

        /// <summary>
        /// Default constructor for serialization.
        /// </summary>
        internal AnnotationBase()
        {
            // Serialization path: no owner view is set, and m_strText keeps its field initializer
            // value.
            Initialize();
        }


        /// <summary>
        /// Creates a new instance of the <see cref="AnnotationBase" /> class.
        /// </summary>
        /// <param name="owner">Owner view.</param>
        public AnnotationBase(ViewBase owner)
            : base((IChartNode)owner)
        {
            // The text is set before Initialize, which does not touch m_strText.
            m_strText = tcxcn.pwimw(51892);
            m_ownerView = owner;
            Initialize();
        }

        /// <summary>
        /// Initializes the data.
        /// </summary>
        private void Initialize()
        {
            // Guard against a second call, which would dispose and replace every style object; the
            // exception text comes from tcxcn.pwimw.
            if (m_bConstructed)
            {
                throw new Exception(tcxcn.pwimw(52014));
            }
            // Defaults in screen coordinates: size 100 by 50, location (150, 50), anchor (0.5,
            // 0.5).
            CreateSizeScreenCoords();
            CreateLocationScreenCoords();
            CreateAnchor();
            // Opaque fill (alpha 255).
            CreateFill(255);
            CreateBorderLineStyle();
            CreateTextStyle();
            CreateNibStyle();
            CreateArrowLineStyle();
            // BuildRenderables passes these two styles to mcrlx together with the line running
            // from location to target.
            m_arrowStyleBegin = ArrowStyle.Circle;
            m_arrowStyleEnd = ArrowStyle.Arrow;
            CreateShadow();
            // yxkmw is the secondary-dragging value that goes with both anchor adjust and target
            // move allowed (see AllowAnchorAdjust), which matches both flags defaulting to true.
            m_bAllowSecondaryDragging = DraggableObject.uedmx.yxkmw;
            m_textLocation0 = default(RD.PointFloat);
            // Page 1 text location starts at float.MinValue in both coordinates; OnDeserialized
            // does the same.
            m_textLocation1 = new RD.PointFloat(float.MinValue, float.MinValue);
            m_textReference0 = default(RD.PointFloat);
            m_textReference1 = default(RD.PointFloat);
            // Separate solid white fill created without a parent node (null), kept for internal
            // calculations; ResetFillCaches and Dispose also handle it.
            m_fillBorder = new Fill((IChartNode)null);
            ChartTools.cyjfg(ref m_fillBorder.nvjes, ColorRD.White, ref m_fillBorder.m_colorUI);
            m_fillBorder.m_enumStyle = RectFillStyle.ColorOnly;
            m_fillBorder.m_enumGradientFillType = GradientFill.Solid;
            CreateLocationRelativeOffset();
            CreateTargetScreenCoords();
            // Corner arrays always hold four entries, so ycjuo can copy indices 0..3 without
            // checks.
            m_corners0 = new RD.PointFloat[4];
            m_corners1 = new RD.PointFloat[4];
            m_cornersOnButtonDown0 = new RD.PointFloat[4];
            m_cornersOnButtonDown1 = new RD.PointFloat[4];
            m_textRenderables = new List<tcwui>();
            m_storedLocation = new PointDoubleXY();
            m_spareLocation = new PointDoubleXY();
            // Set last, so an exception in an earlier step leaves the object marked as not
            // constructed.
            m_bConstructed = true;
        }


        /// <summary>
        /// Resets members.
        /// </summary>
        /// <param name="context">Streaming context.</param>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext context)
        {
            // Runs after the formatter has set the serialized fields. Fields marked NonSerialized
            // come back with default values, so caches, arrays and drag state are rebuilt here.
            m_storedLocation = new PointDoubleXY();
            // Only page 0 is marked dirty; page 1 starts clean.
            m_pageDirty = new bool[2] { true, false };
            // Scale restored from the serialized aspect ratio, e.g. a ratio of 2.25 gives 1.5.
            m_dArrowEndScale = Math.Sqrt(m_dArrowEndAspectRatio);
            // Drag state returns to idle: no drag mode, no resize nib and no nib hit.
            m_dragMode = DragMode.None;
            m_hitResizeNibIndex = -1;
            m_resizeNibIndexOnButtonDown = -1;
            m_storedLocation = new PointDoubleXY();
            m_nibHit = NibHit.None;
            // Text caches start empty; the next MeasureText fills m_textBounds.
            m_textRenderables = new List<tcwui>();
            m_textBounds = RectangleRD.Empty;
            m_textLocation0 = default(RD.PointFloat);
            m_textLocation1 = new RD.PointFloat(float.MinValue, float.MinValue);
            m_textReference0 = default(RD.PointFloat);
            m_textReference1 = default(RD.PointFloat);
            // Fresh four-element arrays, which ycjuo requires when it copies corners.
            m_corners0 = new RD.PointFloat[4];
            m_corners1 = new RD.PointFloat[4];
            m_cornersOnButtonDown0 = new RD.PointFloat[4];
            m_cornersOnButtonDown1 = new RD.PointFloat[4];
            m_fillColor = ColorRD.FromArgb(100, ColorRD.Green).vhurj();
            m_storedLocation = new PointDoubleXY();
            m_spareLocation = new PointDoubleXY();
        }

        #endregion


        #region * methods *

        /// <summary>
        /// Each Create method follows one pattern: dispose the current object if there is one, then
        /// build a new default bound to this annotation. Here the default size is 100 by 50.
        /// </summary>
        private void CreateSizeScreenCoords()
        {
            if (m_sizeScreenCoords != null)
            {
                m_sizeScreenCoords.Dispose();
            }
            m_sizeScreenCoords = new SizeDoubleXY(this, 100.0, 50.0);
        }


        /// <summary>
        /// Default screen location (150, 50).
        /// </summary>
        private void CreateLocationScreenCoords()
        {
            if (m_pnLocationScreenCoords != null)
            {
                m_pnLocationScreenCoords.Dispose();
            }
            m_pnLocationScreenCoords = new PointDoubleXY(this, 150.0, 50.0);
        }


        /// <summary>
        /// The anchor is a fraction of the size. CalculateCorners shifts the shape by −anchor ×
        /// size, so (0.5, 0.5) puts the location at the shape center and (0, 0) at its top-left
        /// corner.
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
        /// Builds the fill from two colors, (255, 255, 192) and (255, 128, 0), both with alpha
        /// iAlpha and stored through ChartTools.cyjff, with a linear gradient type.
        /// </summary>
        private void CreateFill(int iAlpha)
        {
            if (m_fill != null)
            {
                m_fill.Dispose();
            }
            m_fill = new Fill(this);
            ChartTools.cyjff(ref m_fill.m_colorUI, tcwxo.hqdsy(ColorRD.FromArgb(iAlpha, 255, 255, 192)), ref m_fill.nvjes);
            ChartTools.cyjff(ref m_fill.m_colorGradientUI, tcwxo.hqdsy(ColorRD.FromArgb(iAlpha, 255, 128, 0)), ref m_fill.nvjew);
            m_fill.m_enumGradientFillType = GradientFill.Linear;
        }


        /// <summary>
        /// Border is 2 pixels wide with normal antialiasing. The white helper line style is also
        /// recreated here, so replacing the border style resets both.
        /// </summary>
        private void CreateBorderLineStyle()
        {
            if (m_lineStyleBorder != null)
            {
                m_lineStyleBorder.Dispose();
            }
            m_lineStyleBorder = new LineStyle(this);
            ChartTools.cyjfg(ref m_lineStyleBorder.nvjes, tcwxo.hqdsx(DefaultColors.AnnotationBorder), ref m_lineStyleBorder.m_colorUI);
            m_lineStyleBorder.m_dWidth = 2.0;
            m_lineStyleBorder.m_enumAntiAliasing = LineAntialias.Normal;
            if (m_lineStyleHelper != null)
            {
                m_lineStyleHelper.Dispose();
            }
            m_lineStyleHelper = new LineStyle();
            ChartTools.cyjfg(ref m_lineStyleHelper.nvjes, ColorRD.White, ref m_lineStyleHelper.m_colorUI);
            m_lineStyleHelper.m_dWidth = 1.0;
        }


        /// <summary>
        /// Text style created with tcwyr.hjswc; its text shadow is turned off.
        /// </summary>
        private void CreateTextStyle()
        {
            if (m_textStyle != null)
            {
                m_textStyle.Dispose();
            }
            m_textStyle = new AnnotationTextStyle(this, tcwyr.hjswc);
            m_textStyle.m_shadow.m_style = TextShadowStyle.Off;
        }


        /// <summary>
        /// Default nib style; BuildNibs reads its color, alpha and size factor.
        /// </summary>
        private void CreateNibStyle()
        {
            if (m_nibStyle != null)
            {
                m_nibStyle.Dispose();
            }
            m_nibStyle = new AnnotationNibStyle(this);
        }


        /// <summary>
        /// Arrow line is 3 pixels wide with normal antialiasing.
        /// </summary>
        private void CreateArrowLineStyle()
        {
            if (m_lineStyleArrow != null)
            {
                m_lineStyleArrow.Dispose();
            }
            m_lineStyleArrow = new LineStyle(this);
            ChartTools.cyjfg(ref m_lineStyleArrow.nvjes, tcwxo.hqdsx(DefaultColors.AnnotationArrow), ref m_lineStyleArrow.m_colorUI);
            m_lineStyleArrow.m_dWidth = 3.0;
            m_lineStyleArrow.m_enumAntiAliasing = LineAntialias.Normal;
        }


        /// <summary>
        /// Shadow offset of 3 by 3 pixels; BuildRenderables passes it to mcroz, and the alternative
        /// path shifts the fill points by it.
        /// </summary>
        private void CreateShadow()
        {
            if (m_shadow != null)
            {
                m_shadow.Dispose();
            }
            m_shadow = new Shadow(this);
            m_shadow.m_offset.m_iX = 3;
            m_shadow.m_offset.m_iY = 3;
        }


        /// <summary>
        /// Default relative offset (0, −60), used when the location is relative to the target.
        /// </summary>
        private void CreateLocationRelativeOffset()
        {
            if (m_pnLocationRelativeOffset != null)
            {
                m_pnLocationRelativeOffset.Dispose();
            }
            m_pnLocationRelativeOffset = new PointDoubleXY(this, 0.0, -60.0);
        }


        /// <summary>
        /// Default target at (0, 0).
        /// </summary>
        private void CreateTargetScreenCoords()
        {
            if (m_targetScreenCoord != null)
            {
                m_targetScreenCoord.Dispose();
            }
            m_targetScreenCoord = new PointDoubleXY(this, 0.0, 0.0);
        }


        /// <summary>
        /// All Set methods share this contract. The old object is disposed only when a different
        /// instance is given, so assigning the current object again keeps it alive. A non-null
        /// value is attached with ysrit(this), and null restores the default through the matching
        /// Create method.
        /// </summary>
        private void SetNibStyle(AnnotationNibStyle value)
        {
            if (m_nibStyle != null && m_nibStyle != value)
            {
                m_nibStyle.Dispose();
            }
            m_nibStyle = value;
            if (m_nibStyle != null)
            {
                m_nibStyle.ysrit(this);
            }
            else
            {
                CreateNibStyle();
            }
        }


        /// <summary>
        /// Null restores the centered anchor (0.5, 0.5).
        /// </summary>
        private void SetAnchor(PointDoubleXY value)
        {
            if (m_pnAnchor != null && m_pnAnchor != value)
            {
                m_pnAnchor.Dispose();
            }
            m_pnAnchor = value;
            if (m_pnAnchor != null)
            {
                m_pnAnchor.ysrit(this);
            }
            else
            {
                CreateAnchor();
            }
        }


        /// <summary>
        /// Null restores the default location (150, 50).
        /// </summary>
        private void SetLocationScreenCoords(PointDoubleXY value)
        {
            if (m_pnLocationScreenCoords != null && m_pnLocationScreenCoords != value)
            {
                m_pnLocationScreenCoords.Dispose();
            }
            m_pnLocationScreenCoords = value;
            if (m_pnLocationScreenCoords != null)
            {
                m_pnLocationScreenCoords.ysrit(this);
            }
            else
            {
                CreateLocationScreenCoords();
            }
        }


        /// <summary>
        /// Null restores the target (0, 0).
        /// </summary>
        private void SetTargetScreenCoords(PointDoubleXY value)
        {
            if (m_targetScreenCoord != null && m_targetScreenCoord != value)
            {
                m_targetScreenCoord.Dispose();
            }
            m_targetScreenCoord = value;
            if (m_targetScreenCoord != null)
            {
                m_targetScreenCoord.ysrit(this);
            }
            else
            {
                CreateTargetScreenCoords();
            }
        }


        /// <summary>
        /// Null restores the offset (0, −60).
        /// </summary>
        private void SetLocationRelativeOffset(PointDoubleXY value)
        {
            if (m_pnLocationRelativeOffset != null && m_pnLocationRelativeOffset != value)
            {
                m_pnLocationRelativeOffset.Dispose();
            }
            m_pnLocationRelativeOffset = value;
            if (m_pnLocationRelativeOffset != null)
            {
                m_pnLocationRelativeOffset.ysrit(this);
            }
            else
            {
                CreateLocationRelativeOffset();
            }
        }


        /// <summary>
        /// Null restores a default text style with its shadow turned off.
        /// </summary>
        private void SetTextStyle(AnnotationTextStyle value)
        {
            if (m_textStyle != null && m_textStyle != value)
            {
                m_textStyle.Dispose();
            }
            m_textStyle = value;
            if (m_textStyle != null)
            {
                m_textStyle.ysrit(this);
            }
            else
            {
                CreateTextStyle();
            }
        }


        /// <summary>
        /// Null restores the size 100 by 50.
        /// </summary>
        private void SetSizeScreenCoords(SizeDoubleXY value)
        {
            if (m_sizeScreenCoords != null && m_sizeScreenCoords != value)
            {
                m_sizeScreenCoords.Dispose();
            }
            m_sizeScreenCoords = value;
            if (m_sizeScreenCoords != null)
            {
                m_sizeScreenCoords.ysrit(this);
            }
            else
            {
                CreateSizeScreenCoords();
            }
        }


        /// <summary>
        /// Null restores the same opaque default fill that Initialize uses.
        /// </summary>
        private void SetFill(Fill value)
        {
            if (m_fill != null && m_fill != value)
            {
                m_fill.Dispose();
            }
            m_fill = value;
            if (m_fill != null)
            {
                m_fill.ysrit(this);
            }
            else
            {
                CreateFill(255);
            }
        }


        /// <summary>
        /// Null restores a shadow with offset 3 by 3.
        /// </summary>
        private void SetShadow(Shadow value)
        {
            if (m_shadow != null && m_shadow != value)
            {
                m_shadow.Dispose();
            }
            m_shadow = value;
            if (m_shadow != null)
            {
                m_shadow.ysrit(this);
            }
            else
            {
                CreateShadow();
            }
        }


        /// <summary>
        /// Null recreates both the border style and the white helper line style.
        /// </summary>
        private void SetBorderLineStyle(LineStyle value)
        {
            if (m_lineStyleBorder != null && m_lineStyleBorder != value)
            {
                m_lineStyleBorder.Dispose();
            }
            m_lineStyleBorder = value;
            if (m_lineStyleBorder != null)
            {
                m_lineStyleBorder.ysrit(this);
            }
            else
            {
                CreateBorderLineStyle();
            }
        }


        /// <summary>
        /// Null restores a 3-pixel arrow line.
        /// </summary>
        private void SetArrowLineStyle(LineStyle value)
        {
            if (m_lineStyleArrow != null && m_lineStyleArrow != value)
            {
                m_lineStyleArrow.Dispose();
            }
            m_lineStyleArrow = value;
            if (m_lineStyleArrow != null)
            {
                m_lineStyleArrow.ysrit(this);
            }
            else
            {
                CreateArrowLineStyle();
            }
        }


        /// <summary>
        /// Clears the row split and the text bounds, so MeasureText and CalculateAutoSize split the
        /// new text again; the caller's ysris follows.
        /// </summary>
        private void SetText(string value)
        {
            m_strText = value;
            m_sRowStrings = null;
            m_iRowCount = 0;
            m_textBounds = RectangleRD.Empty;
        }
        #endregion


        #region * public API *


        /// <summary>
        /// Changes the position of the instance in the draw order.
        /// </summary>
        /// <param name="action">The new position.</param>
        public void ChangeOrder(OrderChangeAction action)
        {
            // The order change is passed on through ysris with event data 8192 and the action name
            // as key text; no reordering happens here directly.
            ysris(this, this, 8192u, action.ToString());
        }


        #endregion


        #region * disposing *

        /// <summary>
        /// Disposes the annotation.
        /// </summary>
        /// <param name="disposing">True if called by Dispose method.</param>
        protected override void Dispose(bool disposing)
        {
            // Owned style and coordinate objects are disposed only when called with disposing
            // true; on the other path they are only dropped.
            if (disposing)
            {
                if (m_pnAnchor != null)
                {
                    m_pnAnchor.Dispose();
                }
                if (m_storedLocation != null)
                {
                    m_storedLocation.Dispose();
                }
                if (m_pnLocationRelativeOffset != null)
                {
                    m_pnLocationRelativeOffset.Dispose();
                }
                if (m_pnLocationScreenCoords != null)
                {
                    m_pnLocationScreenCoords.Dispose();
                }
                if (m_spareLocation != null)
                {
                    m_spareLocation.Dispose();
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
                // The text list is emptied here, and later set to null.
                if (m_textRenderables != null)
                {
                    ExtensionsClass.DisposeAllAndClear(m_textRenderables);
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
                // Releases the shared arrow parts, which page 0 fields may also reference.
                DisposeArrowRenderables();
            }
            // Fields are nulled on both paths, so no later call finds objects from before
            // disposal.
            m_pnLocationScreenCoords = null;
            m_pnLocationRelativeOffset = null;
            m_pnAnchor = null;
            m_targetScreenCoord = null;
            m_sizeScreenCoords = null;
            // With disposing false, ClearAltRenderables does not mark pages dirty and
            // DisposePageRenderables releases nothing; both only drop or keep references.
            ClearAltRenderables(disposing);
            DisposePageRenderables(0, disposing);
            DisposePageRenderables(1, disposing);
            m_cornersOnButtonDown0 = null;
            m_cornersOnButtonDown1 = null;
            m_corners0 = null;
            m_corners1 = null;
            m_resizeNibsPage0 = null;
            m_resizeNibsPage1 = null;
            m_fill = null;
            m_fillBorder = null;
            m_lineStyleArrow = null;
            m_lineStyleBorder = null;
            m_textRenderables = null;
            m_lineStyleHelper = null;
            m_nibStyle = null;
            m_ownerView = null;
            m_shadow = null;
            m_textStyle = null;
            m_arrowPart2 = null;
            m_arrowPart3 = null;
            m_arrowPart1 = null;
            base.Dispose(disposing);
        }


        /// <summary>
        /// Releases the three arrow parts through tcwxo.hqdpt and clears the fields, so the next
        /// BuildRenderables passes null refs to mcrlx.
        /// </summary>
        private void DisposeArrowRenderables()
        {
            tcwxo.hqdpt(m_arrowPart2);
            tcwxo.hqdpt(m_arrowPart3);
            tcwxo.hqdpt(m_arrowPart1);
            m_arrowPart2 = null;
            m_arrowPart3 = null;
            m_arrowPart1 = null;
        }


        /// <summary>
        /// Releases and nulls every object of one page. With dispose false nothing happens for
        /// either page.
        /// </summary>
        internal void DisposePageRenderables(int sweepPageIndex, bool dispose)
        {
            if (sweepPageIndex == 0)
            {
                if (dispose)
                {
                    // tcwpc.fdmrp takes the whole nib array; the other objects go through
                    // tcwxo.hqdpt one by one.
                    tcwpc.fdmrp(m_resizeNibsPage0);
                    tcwxo.hqdpt(m_fillPage0);
                    tcwxo.hqdpt(m_shadowPage0);
                    tcwxo.hqdpt(m_arrowPart1Page0);
                    tcwxo.hqdpt(m_arrowPart2Page0);
                    tcwxo.hqdpt(m_arrowPart3Page0);
                    tcwxo.hqdpt(m_borderPage0);
                    tcwxo.hqdpt(m_extraPage0);
                    tcwxo.hqdpt(m_rotateNibPage0);
                    tcwxo.hqdpt(m_anchorNibPage0);
                    tcwxo.hqdpt(m_targetNibPage0);
                    // If the flag array is missing it is recreated all false, so in that case page
                    // 0 is not marked dirty.
                    if (m_pageDirty != null)
                    {
                        m_pageDirty[0] = true;
                    }
                    else
                    {
                        m_pageDirty = new bool[2];
                    }
                    m_fillPage0 = null;
                    m_shadowPage0 = null;
                    m_arrowPart1Page0 = null;
                    // m_arrowPart1..3 may hold the same objects as the page 0 arrow fields (see
                    // BuildRenderables), so they are cleared here too; the page 1 branch leaves
                    // them as they are.
                    m_arrowPart1 = null;
                    m_arrowPart2Page0 = null;
                    m_arrowPart2 = null;
                    m_arrowPart3Page0 = null;
                    m_arrowPart3 = null;
                    m_borderPage0 = null;
                    m_extraPage0 = null;
                    m_resizeNibsPage0 = null;
                    m_rotateNibPage0 = null;
                    m_anchorNibPage0 = null;
                    m_targetNibPage0 = null;
                }
            }
            else if (dispose)
            {
                tcwpc.fdmrp(m_resizeNibsPage1);
                tcwxo.hqdpt(m_fillPage1);
                tcwxo.hqdpt(m_shadowPage1);
                tcwxo.hqdpt(m_arrowPart1Page1);
                tcwxo.hqdpt(m_arrowPart2Page1);
                tcwxo.hqdpt(m_arrowPart3Page1);
                tcwxo.hqdpt(m_borderPage1);
                tcwxo.hqdpt(m_extraPage1);
                tcwxo.hqdpt(m_rotateNibPage1);
                tcwxo.hqdpt(m_anchorNibPage1);
                tcwxo.hqdpt(m_targetNibPage1);
                if (m_pageDirty != null)
                {
                    m_pageDirty[1] = true;
                }
                else
                {
                    m_pageDirty = new bool[2];
                }
                m_fillPage1 = null;
                m_shadowPage1 = null;
                m_arrowPart1Page1 = null;
                m_arrowPart2Page1 = null;
                m_arrowPart3Page1 = null;
                m_borderPage1 = null;
                m_extraPage1 = null;
                m_resizeNibsPage1 = null;
                m_rotateNibPage1 = null;
                m_anchorNibPage1 = null;
                m_targetNibPage1 = null;
            }
        }


        /// <summary>
        /// The interface entry forwards with reason tcwyb.ookmd, the default of the internal
        /// overload.
        /// </summary>
        void IDDContainer.FreeDrawData()
        {
            FreeDrawData(tcwyb.ookmd);
        }

        /// <summary>
        /// Every reason except ookme is a soft release: it sets nvjfh, marks only page 0 dirty and
        /// keeps all drawing objects. Reason ookmh also forgets the text bounds, so MeasureText
        /// measures again.
        /// </summary>
        internal virtual void FreeDrawData(tcwyb reason = tcwyb.ookmd)
        {
            if (reason != tcwyb.ookme)
            {
                nvjfh = true;
                if (m_pageDirty != null)
                {
                    m_pageDirty[0] = true;
                }
                if (reason == tcwyb.ookmh)
                {
                    m_textBounds = RectangleRD.Empty;
                }
                return;
            }
            // Only reason ookme reaches this point: text bounds, arrow parts, both page sets and
            // fill caches are all released.
            m_textBounds = RectangleRD.Empty;
            DisposeArrowRenderables();
            bool dispose = reason == tcwyb.ookmf || reason == tcwyb.ookme || reason == tcwyb.ookmk;
            DisposePageRenderables(0, dispose);
            DisposePageRenderables(1, dispose);
            ResetFillCaches();
        }


        /// <summary>
        /// Calls twymq on the user fill and on the internal white fill; null fields are skipped.
        /// </summary>
        internal void ResetFillCaches()
        {
            if (m_fill != null)
            {
                m_fill.twymq();
            }
            if (m_fillBorder != null)
            {
                m_fillBorder.twymq();
            }
        }


        /// <summary>
        /// Drops the alternative-path references without releasing them. With disposeAll true it
        /// also marks both pages dirty and sets nvjfh.
        /// </summary>
        internal virtual void ClearAltRenderables(bool disposeAll)
        {
            if (disposeAll)
            {
                m_pageDirty[0] = true;
                m_pageDirty[1] = true;
                nvjfh = true;
            }
            m_altFill = null;
            m_altShadow = null;
            m_altArrowPart1 = null;
            m_altArrowPart2 = null;
            m_altArrowPart3 = null;
            m_altBorder = null;
        }


        /// <summary>
        /// Throws a ChartException when the annotation already belongs to a different view (nvjep
        /// set and not equal to view). Returns true only when nvjep and view are the same non-null
        /// object and tcwxo.hqdps(nvjeq, false) holds. A null on either side returns false without
        /// throwing.
        /// </summary>
        internal bool IsBoundToView(ViewBase view)
        {
            if (nvjep != null && view != null && nvjep != view)
            {
                throw new ChartException(this, MessageType.InvalidOwnerViewForItem, tcxcn.pwimw(52072), true);
            }
            return nvjep != null && view != null && nvjep == view && tcwxo.hqdps(nvjeq, false);
        }

        #endregion


        #region * private methods *

        /// <summary>
        /// True for the five arrow styles plus Callout and RoundedCallout; Rectangle,
        /// RoundedRectangle, Ellipse and Triangle return false.
        /// </summary>
        internal bool HasArrowOrCallout()
        {
            return m_style == AnnotationStyle.Arrow || m_style == AnnotationStyle.Callout || m_style == AnnotationStyle.EllipseArrow || m_style == AnnotationStyle.RectangleArrow || m_style == AnnotationStyle.RoundedRectangleArrow || m_style == AnnotationStyle.RoundedCallout || m_style == AnnotationStyle.TriangleArrow;
        }


        /// <summary>
        /// Splits m_strText into rows and measures each non-blank row with nvjeq.oapfv, then sets
        /// the row widths, the row height, and the text bounds (width of the widest row, height of
        /// row height × row count). It needs oapkn when forAlternativeRendering is true and m_rd
        /// otherwise, and returns without any change if that is missing.
        /// </summary>
        internal void MeasureText(bool forAlternativeRendering = false)
        {
            // Font of the text style, used both for the row height and for measuring each row.
            tcwut font = m_textStyle.nvjet;
            if (nvjeq == null || (forAlternativeRendering && nvjeq.oapkn == null) || (!forAlternativeRendering && nvjeq.m_rd == null))
            {
                return;
            }
            // rowCount starts as the previous row count, so for empty text the bounds height below
            // still uses that count.
            int rowCount = m_iRowCount;
            m_sRowStrings = null;
            m_iRowCount = 0;
            if (m_strText != null && 0 < m_strText.Length)
            {
                // Splits on Environment.NewLine and three more separators from tcxcn.pwimw.
                // StringSplitOptions.None keeps empty rows, so blank lines still count toward the
                // height.
                m_sRowStrings = m_strText.Split(new string[4]
                {
                        Environment.NewLine,
                        tcxcn.pwimw(52147),
                        tcxcn.pwimw(52408),
                        tcxcn.pwimw(52374)
                }, StringSplitOptions.None);
                m_iRowCount = rowCount = m_sRowStrings.Length;
            }
            // Row height comes from tcwzt.yfelm for the font and the measuring function
            // nvjeq.oapfv.
            m_fRowHeight = tcwzt.yfelm(font, nvjeq.oapfv);
            // A single row first takes its width from the current bounds; the measuring block
            // below replaces it whenever the text is non-empty.
            if (rowCount == 1)
            {
                m_fRowWidths = new float[1] { m_textBounds.Width };
            }
            // With at least one row this always measures. With zero rows it enters only when the
            // bounds are empty, and the inner check still requires text.
            if (rowCount >= 1 || m_textBounds.Height <= 0f || m_textBounds.Width <= 0f)
            {
                if (m_strText != null && 0 < m_strText.Length)
                {
                    // Bounds restart at zero, so Width ends as the widest measured row; rows
                    // measuring 80 and 120 give a width of 120.
                    m_textBounds = default(RectangleRD);
                    m_fRowWidths = new float[rowCount];
                    for (int i = 0; i < rowCount; i++)
                    {
                        string text = m_sRowStrings[i];
                        // Blank or whitespace-only rows count as width 0 and are not measured.
                        if (string.IsNullOrWhiteSpace(text))
                        {
                            m_fRowWidths[i] = 0f;
                        }
                        else
                        {
                            RectangleRD rowRect = nvjeq.oapfv(text, font);
                            m_fRowWidths[i] = rowRect.Width;
                            m_textBounds.Width = Math.Max(m_textBounds.Width, rowRect.Width);
                        }
                    }
                }
            }
            // Height is row count × row height, blank rows included; 3 rows of 16 give 48.
            m_textBounds.Height = m_fRowHeight * rowCount;
        }


        /// <summary>
        /// Builds the renderables of the annotation for the given sweep page.
        /// </summary>
        internal void Render(double x, double y, int sweepPageIndex)
        {
            // Needs nvjeq and its m_rd; otherwise nothing is built and the page keeps its previous
            // objects and dirty flag.
            if (nvjeq == null || nvjeq.m_rd == null)
            {
                return;
            }
            // Flags come first: GetDrawFlags asks the derived class for the target and turns the
            // arrow off when either coordinate is NaN.
            GetDrawFlags(out bool drawArrow, out bool drawShape, x, y, sweepPageIndex);
            // forAutoSizeText is false on this path; in the base implementation renderTargetSize
            // starts equal to renderSize.
            GetRenderCoordinates(x, y, sweepPageIndex, out RD.PointFloat renderTarget, out RD.PointFloat renderLocation, out RD.SizeFloat renderSize, out RD.SizeFloat renderTargetSize, false);
            BuildRenderables(sweepPageIndex, drawArrow, drawShape, renderTarget, renderLocation, renderSize, renderTargetSize);
        }


        /// <summary>
        /// Builds arrow, shape fill and border, shadow, text placement and nibs for one sweep page
        /// from render coordinates, then moves them into that page's fields, releases replaced
        /// objects, and clears the page's dirty flag. It uses nvjeq.m_rd throughout, so callers
        /// must check it first, as Render does.
        /// </summary>
        internal void BuildRenderables(int sweepPageIndex, bool drawArrow, bool drawShape, RD.PointFloat renderTarget, RD.PointFloat renderLocation, RD.SizeFloat renderSize, RD.SizeFloat renderTargetSize)
        {
            // The render anchor starts as the plain anchor; the callout block below may rescale
            // it.
            m_renderAnchor.X = (float)m_pnAnchor.m_dX;
            m_renderAnchor.Y = (float)m_pnAnchor.m_dY;
            if (drawArrow)
            {
                // A zero scale is recomputed from the aspect ratio, e.g. a ratio of 2.25 gives
                // 1.5.
                if (m_dArrowEndScale == 0.0)
                {
                    m_dArrowEndScale = Math.Sqrt(m_dArrowEndAspectRatio);
                }
                // The line runs from the render location to the target. The three arrow parts are
                // passed by ref into m_arrowPart1..3, which the page fields take over further
                // down.
                nvjeq.m_rd.mcrlx(new RD.PointFloat[2]
                {
                        new RD.PointFloat(renderLocation.X, renderLocation.Y),
                        new RD.PointFloat(renderTarget.X, renderTarget.Y)
                }, (float)m_lineStyleArrow.m_dWidth, (tcwte)m_lineStyleArrow.m_enumPattern, m_lineStyleArrow.m_iPatternScale, (tcwtf)m_lineStyleArrow.m_enumAntiAliasing, m_lineStyleArrow.nvjfe, m_lineStyleArrow.nvjes.vhurj(), (tcwsp)m_arrowStyleBegin, (tcwsp)m_arrowStyleEnd, (float)m_dArrowEndScale, ref m_arrowPart1, ref m_arrowPart2, ref m_arrowPart3);
            }
            else if (m_arrowPart1 != null || m_arrowPart2 != null || m_arrowPart3 != null)
            {
                // There is no arrow this time but parts remain from an earlier build, so they are
                // released.
                DisposeArrowRenderables();
            }
            // corners receives the transformed, pixel-rounded corners as vectors and cornerPoints
            // the same values as PointFloat, in the order top-left, top-right, bottom-left,
            // bottom-right of the unrotated shape.
            Vector2[] corners = new Vector2[4];
            RD.PointFloat[] cornerPoints = new RD.PointFloat[4];
            CalculateCorners(renderLocation, renderSize, corners, cornerPoints, out Vector2 center, out Matrix transform, out Vector2 topLeft, out Vector2 topRight, out Vector2 bottomLeft);
            // CalculateCorners returns the center in local shape coordinates; transforming it
            // gives its position on screen.
            center = Vector2.TransformCoordinate(center, transform);
            RD.PointFloat renderCenter;
            renderCenter.X = center.X;
            renderCenter.Y = center.Y;
            // The builders start from the page's current fill, border and extra objects, which
            // they get by ref and may replace.
            tcwpc fill = null;
            tcwpc border = null;
            tcwpc extra = null;
            if (sweepPageIndex == 0)
            {
                fill = m_fillPage0;
                border = m_borderPage0;
                extra = m_extraPage0;
            }
            else
            {
                fill = m_fillPage1;
                border = m_borderPage1;
                extra = m_extraPage1;
            }
            // The shape is built when the style has one or the border is visible; in the second
            // case Arrow style goes to the rectangle branch.
            if (drawShape || m_bBorderVisible)
            {
                switch (m_style)
                {
                    case AnnotationStyle.Rectangle:
                    case AnnotationStyle.RectangleArrow:
                    case AnnotationStyle.Arrow:
                    case AnnotationStyle.Callout:
                        BuildRectangle(renderCenter, corners, renderTarget, ref fill, ref border);
                        break;
                    case AnnotationStyle.RoundedRectangle:
                    case AnnotationStyle.RoundedRectangleArrow:
                    case AnnotationStyle.RoundedCallout:
                        BuildRoundedRectangle(transform, renderCenter, renderTarget, renderSize, ref fill, ref border, ref extra);
                        break;
                    case AnnotationStyle.Ellipse:
                    case AnnotationStyle.EllipseArrow:
                        BuildEllipse(transform, renderCenter, corners, renderTarget, renderSize, ref fill, ref border);
                        break;
                    case AnnotationStyle.Triangle:
                    case AnnotationStyle.TriangleArrow:
                        BuildTriangle(transform, renderCenter, corners, renderTarget, renderSize, ref fill, ref border);
                        break;
                }
                // For callouts renderTargetSize grows until it reaches the target. tcxal.dlsuh
                // compares the center-to-target vector with the vectors from the center to the
                // right-edge middle and to the top-edge middle. A ratio beyond ±1 adds (|ratio| −
                // 1) × half the size on that axis, and the render anchor is rescaled so its pixel
                // position stays the same inside the larger size.
                if (m_style == AnnotationStyle.RoundedCallout || m_style == AnnotationStyle.Callout)
                {
                    Vector2 toTarget;
                    toTarget.X = renderTarget.X - center.X;
                    toTarget.Y = renderTarget.Y - center.Y;
                    Vector2 rightMiddle;
                    rightMiddle.X = (corners[3].X + corners[1].X) / 2f;
                    rightMiddle.Y = (corners[3].Y + corners[1].Y) / 2f;
                    Vector2 toRight;
                    toRight.X = rightMiddle.X - center.X;
                    toRight.Y = rightMiddle.Y - center.Y;
                    float horizontalRatio = tcxal.dlsuh(toTarget, toRight);
                    Vector2 topMiddle;
                    topMiddle.X = (corners[0].X + corners[1].X) / 2f;
                    topMiddle.Y = (corners[0].Y + corners[1].Y) / 2f;
                    Vector2 toTop;
                    toTop.X = topMiddle.X - center.X;
                    toTop.Y = topMiddle.Y - center.Y;
                    float verticalRatio = tcxal.dlsuh(toTarget, toTop);
                    float halfWidth = renderSize.Width / 2f;
                    // Example: width 100, anchor X 0.5, ratio 1.5. The width grows by 0.5 × 50 =
                    // 25 to 125, and the render anchor X becomes 0.5 × 100 / 125 = 0.4.
                    if (horizontalRatio > 1f)
                    {
                        renderTargetSize.Width += (horizontalRatio - 1f) * halfWidth;
                        // The zero check prevents a division by zero when both sizes are zero.
                        if (renderTargetSize.Width != 0f)
                        {
                            m_renderAnchor.X = (float)(m_pnAnchor.m_dX * renderSize.Width / renderTargetSize.Width);
                        }
                    }
                    else if (horizontalRatio < -1f)
                    {
                        // For a negative ratio the growth is the same but the anchor is measured
                        // from the other side: with ratio −1.5 the width again becomes 125, and
                        // anchor X 0.5 becomes 1 − 0.5 × 100 / 125 = 0.6.
                        float ratio = horizontalRatio * -1f;
                        renderTargetSize.Width += (ratio - 1f) * halfWidth;
                        if (renderTargetSize.Width != 0f)
                        {
                            m_renderAnchor.X = (float)(1.0 - (1.0 - m_pnAnchor.m_dX) * renderSize.Width / renderTargetSize.Width);
                        }
                    }
                    float halfHeight = renderSize.Height / 2f;
                    // Anchor Y counts from the top edge, so growth toward the top (positive ratio)
                    // uses the 1 − … form and growth toward the bottom uses the plain scaling: the
                    // mirror image of the horizontal case.
                    if (verticalRatio > 1f)
                    {
                        renderTargetSize.Height += (verticalRatio - 1f) * halfHeight;
                        if (renderTargetSize.Height != 0f)
                        {
                            m_renderAnchor.Y = (float)(1.0 - (1.0 - m_pnAnchor.m_dY) * renderSize.Height / renderTargetSize.Height);
                        }
                    }
                    else if (verticalRatio < -1f)
                    {
                        float ratio = verticalRatio * -1f;
                        renderTargetSize.Height += (ratio - 1f) * halfHeight;
                        if (renderTargetSize.Height != 0f)
                        {
                            m_renderAnchor.Y = (float)(m_pnAnchor.m_dY * renderSize.Height / renderTargetSize.Height);
                        }
                    }
                }
            }
            // The shadow is derived from the finished fill with the shadow offset in pixels;
            // without a fill there is no shadow and the old one is released below.
            tcwpc shadow = null;
            if (fill != null)
            {
                float offsetX = m_shadow.m_offset.m_iX;
                float offsetY = m_shadow.m_offset.m_iY;
                shadow = nvjeq.m_rd.mcroz(fill, offsetX, offsetY);
            }
            AlignmentHorizontal horizontalAlign = m_textStyle.m_enumHorizAlign;
            AlignmentVertical verticalAlign = m_textStyle.m_enumVertAlign;
            // Triangles with text auto-size always use centered, top-aligned text, whatever the
            // text style says.
            if (IsTriangleWithAutoSize())
            {
                horizontalAlign = AlignmentHorizontal.Center;
                verticalAlign = AlignmentVertical.Top;
            }
            // tcxal.dlsug yields textLocation and textReference from size, location, anchor,
            // alignment, angle and padding; IsPositionOver later uses the stored pair for the text
            // hit test.
            tcxal.dlsug(renderSize, renderLocation, new RD.PointFloat((float)m_pnAnchor.m_dX, (float)m_pnAnchor.m_dY), horizontalAlign, verticalAlign, m_dAngle, m_iAutoSizePadding, out RD.PointFloat textLocation, out RD.PointFloat textReference);
            tcwpc[] resizeNibs = null;
            tcwpc rotateNib = null;
            tcwpc anchorNib = null;
            tcwpc targetNib = null;
            // Nibs exist only while user interaction is on. Otherwise the nulls below release any
            // nibs left from earlier builds.
            if (m_bUserInteraction)
            {
                BuildNibs(corners, renderLocation, renderTarget, out resizeNibs, out rotateNib, out anchorNib, out targetNib);
            }
            // Commit to the page fields. A replaced border, shadow or nib is released first unless
            // the builder returned the same instance.
            if (sweepPageIndex == 0)
            {
                m_arrowPart1Page0 = m_arrowPart1;
                m_arrowPart2Page0 = m_arrowPart2;
                m_arrowPart3Page0 = m_arrowPart3;
                m_renderTarget0 = renderTarget;
                m_renderLocation0 = renderLocation;
                m_renderSize0 = renderSize;
                m_renderTargetSize0 = renderTargetSize;
                m_corners0 = cornerPoints;
                m_renderCenter0 = renderCenter;
                m_fillPage0 = fill;
                if (border != m_borderPage0)
                {
                    tcwxo.hqdpt(m_borderPage0);
                }
                m_borderPage0 = border;
                m_extraPage0 = extra;
                // The page border bounds become whatever UpdateMeasuredBounds last computed.
                m_borderBounds0 = m_measuredBounds;
                if (shadow != m_shadowPage0)
                {
                    tcwxo.hqdpt(m_shadowPage0);
                }
                m_shadowPage0 = shadow;
                m_textLocation0 = textLocation;
                m_textReference0 = textReference;
                // All old resize nibs are released, because BuildNibs always makes a new array.
                if (m_resizeNibsPage0 != null)
                {
                    for (int i = 0; i < m_resizeNibsPage0.Length; i++)
                    {
                        tcwxo.hqdpt(m_resizeNibsPage0[i]);
                    }
                }
                m_resizeNibsPage0 = resizeNibs;
                if (m_rotateNibPage0 != rotateNib)
                {
                    tcwxo.hqdpt(m_rotateNibPage0);
                }
                m_rotateNibPage0 = rotateNib;
                if (m_anchorNibPage0 != anchorNib)
                {
                    tcwxo.hqdpt(m_anchorNibPage0);
                }
                m_anchorNibPage0 = anchorNib;
                if (m_targetNibPage0 != targetNib)
                {
                    tcwxo.hqdpt(m_targetNibPage0);
                }
                m_targetNibPage0 = targetNib;
                // Box of the unrotated size, centered on the transformed center: size 100×50 with
                // center (200, 150) gives (150, 125, 100, 50).
                m_shapeBounds0 = new RectangleRD(topLeft.X, topLeft.Y, topRight.X - topLeft.X, bottomLeft.Y - topLeft.Y);
                m_shapeBounds0.X += center.X;
                m_shapeBounds0.Y += center.Y;
                m_shapeBounds0.X -= m_shapeBounds0.Width / 2f;
                m_shapeBounds0.Y -= m_shapeBounds0.Height / 2f;
            }
            else
            {
                m_arrowPart1Page1 = m_arrowPart1;
                m_arrowPart2Page1 = m_arrowPart2;
                m_arrowPart3Page1 = m_arrowPart3;
                m_renderTarget1 = renderTarget;
                m_renderLocation1 = renderLocation;
                m_renderSize1 = renderSize;
                m_renderTargetSize1 = renderTargetSize;
                m_corners1 = cornerPoints;
                m_renderCenter1 = renderCenter;
                m_fillPage1 = fill;
                if (border != m_borderPage1)
                {
                    tcwxo.hqdpt(m_borderPage1);
                }
                m_borderPage1 = border;
                m_extraPage1 = extra;
                m_borderBounds1 = m_measuredBounds;
                if (shadow != m_shadowPage1)
                {
                    tcwxo.hqdpt(m_shadowPage1);
                }
                m_shadowPage1 = shadow;
                m_textLocation1 = textLocation;
                m_textReference1 = textReference;
                if (m_resizeNibsPage1 != null)
                {
                    for (int i = 0; i < m_resizeNibsPage1.Length; i++)
                    {
                        tcwxo.hqdpt(m_resizeNibsPage1[i]);
                    }
                }
                m_resizeNibsPage1 = resizeNibs;
                if (m_rotateNibPage1 != rotateNib)
                {
                    tcwxo.hqdpt(m_rotateNibPage1);
                }
                m_rotateNibPage1 = rotateNib;
                if (m_anchorNibPage1 != anchorNib)
                {
                    tcwxo.hqdpt(m_anchorNibPage1);
                }
                m_anchorNibPage1 = anchorNib;
                if (m_targetNibPage1 != targetNib)
                {
                    tcwxo.hqdpt(m_targetNibPage1);
                }
                m_targetNibPage1 = targetNib;
                // Page 1 takes its box directly from corners 0, 1 and 2.
                m_shapeBounds1 = new RectangleRD(corners[0].X, corners[0].Y, corners[1].X - corners[0].X, corners[2].Y - corners[0].Y);
            }
            // The page now matches the current state; BuildAlternativeRenderables leaves its page
            // marked dirty instead.
            m_pageDirty[sweepPageIndex] = false;
        }


        /// <summary>
        /// Maps the local rectangle (0,0)–(width,height) to the screen. It first shifts by −anchor
        /// × size so the anchor point is at the origin, then rotates, then moves to renderLocation;
        /// SharpDX row-vector matrices apply left to right. Example: size 100×50, anchor (0.5,
        /// 0.5), angle 0, location (200, 150) gives corners (150,125), (250,125), (150,175),
        /// (250,175).
        /// </summary>
        internal void CalculateCorners(RD.PointFloat renderLocation, RD.SizeFloat renderSize, Vector2[] corners, RD.PointFloat[] cornerPoints, out Vector2 center, out Matrix transform, out Vector2 topLeft, out Vector2 topRight, out Vector2 bottomLeft)
        {
            topLeft.X = 0f;
            topLeft.Y = 0f;
            topRight.X = renderSize.Width;
            topRight.Y = 0f;
            bottomLeft.X = 0f;
            bottomLeft.Y = renderSize.Height;
            Vector2 bottomRight;
            bottomRight.X = renderSize.Width;
            bottomRight.Y = renderSize.Height;
            // Local center of the rectangle; callers transform it themselves.
            center.X = (topLeft.X + topRight.X) / 2f;
            center.Y = (topLeft.Y + bottomLeft.Y) / 2f;
            Matrix anchorTranslation = Matrix.Translation((float)(-m_pnAnchor.m_dX * renderSize.Width), (float)(-m_pnAnchor.m_dY * renderSize.Height), 0f);
            Matrix rotation = Matrix.Identity;
            if (m_dAngle != 0.0)
            {
                // The angle is negated. With y pointing down on screen, a positive angle then
                // turns the shape counterclockwise.
                rotation = Matrix.RotationZ((float)(-MathRoutines.DegreesAsRadians(m_dAngle)));
            }
            Matrix locationTranslation = Matrix.Translation(renderLocation.X, renderLocation.Y, 0f);
            transform = anchorTranslation * rotation * locationTranslation;
            Vector2.TransformCoordinate(new Vector2[4] { topLeft, topRight, bottomLeft, bottomRight }, ref transform, corners);
            // Corners are rounded to whole pixels and copied into cornerPoints; the returned
            // center is not rounded.
            for (int i = 0; i < 4; i++)
            {
                corners[i].X = MathRoutines.RoundToInt(corners[i].X);
                corners[i].Y = MathRoutines.RoundToInt(corners[i].Y);
                cornerPoints[i].X = corners[i].X;
                cornerPoints[i].Y = corners[i].Y;
            }
        }


        /// <summary>
        /// The arrow needs an arrow style and a target without NaN coordinates. drawShape lists
        /// every shape style; Arrow is not among them.
        /// </summary>
        internal virtual void GetDrawFlags(out bool drawArrow, out bool drawShape, double x, double y, int sweepPageIndex = 0)
        {
            drawArrow = HasArrow();
            if (drawArrow)
            {
                RD.PointFloat target = GetRenderTargetCoord(x, y, sweepPageIndex);
                drawArrow = !float.IsNaN(target.X) && !float.IsNaN(target.Y);
            }
            drawShape = m_style == AnnotationStyle.Rectangle || m_style == AnnotationStyle.RectangleArrow || m_style == AnnotationStyle.Callout || m_style == AnnotationStyle.RoundedCallout || m_style == AnnotationStyle.RoundedRectangle || m_style == AnnotationStyle.RoundedRectangleArrow || m_style == AnnotationStyle.Ellipse || m_style == AnnotationStyle.EllipseArrow || m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow;
        }


        /// <summary>
        /// Base version: target, location and size come straight from the abstract getters, and
        /// forAutoSizeText is ignored; derived classes may override.
        /// </summary>
        internal virtual void GetRenderCoordinates(double x, double y, int sweepPageIndex, out RD.PointFloat renderTarget, out RD.PointFloat renderLocation, out RD.SizeFloat renderSize, out RD.SizeFloat renderTargetSize, bool forAutoSizeText = false)
        {
            renderTarget = GetRenderTargetCoord(x, y, sweepPageIndex);
            renderLocation = GetRenderLocationCoord(x, y, sweepPageIndex);
            renderSize = GetRenderSize(x, y, sweepPageIndex);
            renderTargetSize = renderSize;
        }


        /// <summary>
        /// Used by BuildRenderables to force centered, top-aligned text inside auto-sized
        /// triangles.
        /// </summary>
        internal bool IsTriangleWithAutoSize()
        {
            return UsesTextAutoSize() && (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow);
        }


        /// <summary>
        /// Callout styles have a tip but no arrow line, so they are not listed here.
        /// </summary>
        internal bool HasArrow()
        {
            return m_style == AnnotationStyle.RectangleArrow || m_style == AnnotationStyle.Arrow || m_style == AnnotationStyle.RoundedRectangleArrow || m_style == AnnotationStyle.EllipseArrow || m_style == AnnotationStyle.TriangleArrow;
        }


        /// <summary>
        /// False for Arrow style and for a fill whose style is None.
        /// </summary>
        internal bool HasFill()
        {
            return m_style != AnnotationStyle.Arrow && m_fill.m_enumStyle != RectFillStyle.None;
        }


        /// <summary>
        /// Builds the fill triangles and border polyline of a rectangle, plus a triangular tip
        /// toward target for Callout style. corners are the rounded screen corners in the order
        /// top-left, top-right, bottom-left, bottom-right, and center is the rotated shape center.
        /// </summary>
        internal void BuildRectangle(RD.PointFloat center, Vector2[] corners, RD.PointFloat target, ref tcwpc fill, ref tcwpc border)
        {
            RD.PointFloat edgeStart = default(RD.PointFloat);
            RD.PointFloat edgeEnd = default(RD.PointFloat);
            bool onTopEdge = false;
            bool onBottomEdge = false;
            bool onLeftEdge = false;
            bool onRightEdge = false;
            bool edgeFound = false;
            // Edges are tried in the order top, bottom, left, right. The first one for which
            // MathRoutines.kjldd returns true for the center-to-target line wins, and edge[0] and
            // edge[1] as read back after the call become the tip base.
            if (m_style == AnnotationStyle.Callout)
            {
                if (!edgeFound)
                {
                    RD.PointFloat[] edge = new RD.PointFloat[2]
                    {
                            new RD.PointFloat(corners[0].X, corners[0].Y),
                            new RD.PointFloat(corners[1].X, corners[1].Y)
                    };
                    if (MathRoutines.kjldd(center, target, edge))
                    {
                        edgeStart = edge[0];
                        edgeEnd = edge[1];
                        edgeFound = true;
                        onTopEdge = true;
                    }
                }
                if (!edgeFound)
                {
                    RD.PointFloat[] edge = new RD.PointFloat[2]
                    {
                            new RD.PointFloat(corners[2].X, corners[2].Y),
                            new RD.PointFloat(corners[3].X, corners[3].Y)
                    };
                    if (MathRoutines.kjldd(center, target, edge))
                    {
                        edgeStart = edge[0];
                        edgeEnd = edge[1];
                        edgeFound = true;
                        onBottomEdge = true;
                    }
                }
                if (!edgeFound)
                {
                    RD.PointFloat[] edge = new RD.PointFloat[2]
                    {
                            new RD.PointFloat(corners[0].X, corners[0].Y),
                            new RD.PointFloat(corners[2].X, corners[2].Y)
                    };
                    if (MathRoutines.kjldd(center, target, edge))
                    {
                        edgeStart = edge[0];
                        edgeEnd = edge[1];
                        edgeFound = true;
                        onLeftEdge = true;
                    }
                }
                if (!edgeFound)
                {
                    RD.PointFloat[] edge = new RD.PointFloat[2]
                    {
                            new RD.PointFloat(corners[1].X, corners[1].Y),
                            new RD.PointFloat(corners[3].X, corners[3].Y)
                    };
                    if (MathRoutines.kjldd(center, target, edge))
                    {
                        edgeStart = edge[0];
                        edgeEnd = edge[1];
                        edgeFound = true;
                        onRightEdge = true;
                    }
                }
                // The tip base covers a quarter of the edge: from the quarter point to the middle,
                // or from the middle to the three-quarter point, whichever of the two quarter
                // points is nearer the target by squared distance. On a 100-pixel edge with the
                // target nearer the 25 mark, the base spans 25 to 50.
                if (onBottomEdge || onLeftEdge || onTopEdge || onRightEdge)
                {
                    RD.PointFloat quarter = ChartTools.cyjdq(edgeStart, edgeEnd, 0.25f);
                    RD.PointFloat half = ChartTools.cyjdq(edgeStart, edgeEnd, 0.5f);
                    RD.PointFloat threeQuarters = ChartTools.cyjdq(edgeStart, edgeEnd, 0.75f);
                    float distanceToQuarter = (target.X - quarter.X) * (target.X - quarter.X) + (target.Y - quarter.Y) * (target.Y - quarter.Y);
                    float distanceToThreeQuarters = (target.X - threeQuarters.X) * (target.X - threeQuarters.X) + (target.Y - threeQuarters.Y) * (target.Y - threeQuarters.Y);
                    if (distanceToQuarter < distanceToThreeQuarters)
                    {
                        edgeStart = quarter;
                        edgeEnd = half;
                    }
                    else
                    {
                        edgeStart = half;
                        edgeEnd = threeQuarters;
                    }
                }
            }
            // Six points are the two triangles (0, 3, 2) and (0, 1, 3) that cover the
            // quadrilateral; a callout with a found edge adds one tip triangle.
            int fillPointCount = 6;
            if (m_style == AnnotationStyle.Callout && edgeFound)
            {
                fillPointCount += 3;
            }
            RD.PointFloat[] fillPoints = new RD.PointFloat[fillPointCount];
            int index = 0;
            fillPoints[index].X = corners[0].X;
            fillPoints[index++].Y = corners[0].Y;
            fillPoints[index].X = corners[3].X;
            fillPoints[index++].Y = corners[3].Y;
            fillPoints[index].X = corners[2].X;
            fillPoints[index++].Y = corners[2].Y;
            fillPoints[index].X = corners[0].X;
            fillPoints[index++].Y = corners[0].Y;
            fillPoints[index].X = corners[1].X;
            fillPoints[index++].Y = corners[1].Y;
            fillPoints[index].X = corners[3].X;
            fillPoints[index++].Y = corners[3].Y;
            // Tip point order is start, end, target for the bottom and left edges, and start,
            // target, end for the top and right edges.
            if (onBottomEdge || onLeftEdge)
            {
                fillPoints[index].X = edgeStart.X;
                fillPoints[index++].Y = edgeStart.Y;
                fillPoints[index].X = edgeEnd.X;
                fillPoints[index++].Y = edgeEnd.Y;
                fillPoints[index].X = target.X;
                fillPoints[index++].Y = target.Y;
            }
            else if (onTopEdge || onRightEdge)
            {
                fillPoints[index].X = edgeStart.X;
                fillPoints[index++].Y = edgeStart.Y;
                fillPoints[index].X = target.X;
                fillPoints[index++].Y = target.Y;
                fillPoints[index].X = edgeEnd.X;
                fillPoints[index++].Y = edgeEnd.Y;
            }
            // mcrnj receives the current fill by ref together with the packed color m_fillColor.
            nvjeq.m_rd.mcrnj(ref fill, fillPoints, m_fillColor);
            // The border walks top-left, top-right, bottom-right, bottom-left and back, inserting
            // the tip on its edge. The bottom and left edges were defined from corner 2 to 3 and
            // from 0 to 2 but are walked the other way, so their tip points go in from edgeEnd to
            // edgeStart.
            if (m_bBorderVisible)
            {
                // Five points close the quadrilateral; a tip adds three more.
                int borderPointCount = 5;
                if (m_style == AnnotationStyle.Callout && edgeFound)
                {
                    borderPointCount += 3;
                }
                RD.PointFloat[] borderPoints = new RD.PointFloat[borderPointCount];
                int borderIndex = 0;
                borderPoints[borderIndex].X = corners[0].X;
                borderPoints[borderIndex++].Y = corners[0].Y;
                if (onTopEdge)
                {
                    borderPoints[borderIndex].X = edgeStart.X;
                    borderPoints[borderIndex++].Y = edgeStart.Y;
                    borderPoints[borderIndex].X = target.X;
                    borderPoints[borderIndex++].Y = target.Y;
                    borderPoints[borderIndex].X = edgeEnd.X;
                    borderPoints[borderIndex++].Y = edgeEnd.Y;
                }
                borderPoints[borderIndex].X = corners[1].X;
                borderPoints[borderIndex++].Y = corners[1].Y;
                if (onRightEdge)
                {
                    borderPoints[borderIndex].X = edgeStart.X;
                    borderPoints[borderIndex++].Y = edgeStart.Y;
                    borderPoints[borderIndex].X = target.X;
                    borderPoints[borderIndex++].Y = target.Y;
                    borderPoints[borderIndex].X = edgeEnd.X;
                    borderPoints[borderIndex++].Y = edgeEnd.Y;
                }
                borderPoints[borderIndex].X = corners[3].X;
                borderPoints[borderIndex++].Y = corners[3].Y;
                if (onBottomEdge)
                {
                    borderPoints[borderIndex].X = edgeEnd.X;
                    borderPoints[borderIndex++].Y = edgeEnd.Y;
                    borderPoints[borderIndex].X = target.X;
                    borderPoints[borderIndex++].Y = target.Y;
                    borderPoints[borderIndex].X = edgeStart.X;
                    borderPoints[borderIndex++].Y = edgeStart.Y;
                }
                borderPoints[borderIndex].X = corners[2].X;
                borderPoints[borderIndex++].Y = corners[2].Y;
                if (onLeftEdge)
                {
                    borderPoints[borderIndex].X = edgeEnd.X;
                    borderPoints[borderIndex++].Y = edgeEnd.Y;
                    borderPoints[borderIndex].X = target.X;
                    borderPoints[borderIndex++].Y = target.Y;
                    borderPoints[borderIndex].X = edgeStart.X;
                    borderPoints[borderIndex++].Y = edgeStart.Y;
                }
                borderPoints[borderIndex].X = corners[0].X;
                borderPoints[borderIndex++].Y = corners[0].Y;
                nvjeq.m_rd.mcrmc(tcwts.apumd, ref border, borderPoints, false, (float)m_lineStyleBorder.m_dWidth, (tcwte)m_lineStyleBorder.m_enumPattern, m_lineStyleBorder.m_iPatternScale, (tcwtf)m_lineStyleBorder.m_enumAntiAliasing, m_lineStyleBorder.nvjes.vhurj(), m_lineStyleBorder.nvjfe, true, false);
                // Measured bounds come from the border points, including the tip.
                UpdateMeasuredBounds(borderPoints);
            }
        }


        /// <summary>
        /// Approximates the ellipse with pointCount vertices, a count that grows with the square
        /// root of the larger side: 100 pixels gives 4 + 2 × 14 = 32. A circle of radius 0.5 is
        /// scaled to width × height, moved so its center is at half the size, then put through the
        /// shape transform, so it fills the same box as the rectangle would.
        /// </summary>
        internal void BuildEllipse(Matrix transform, RD.PointFloat center, Vector2[] corners, RD.PointFloat target, RD.SizeFloat size, ref tcwpc fill, ref tcwpc border)
        {
            double maxDimension = size.Width;
            if (size.Height > maxDimension)
            {
                maxDimension = size.Height;
            }
            int pointCount = 4 + 2 * (int)Math.Sqrt(2.0 * maxDimension);
            Vector2 unitRadius = new Vector2(0.5f, 0f);
            Matrix rotation = Matrix.Identity;
            Vector2[] unitCircle = new Vector2[pointCount];
            // Each point is the radius vector rotated by i × 2π / pointCount. The rotation for the
            // next point is prepared at the end of each iteration, so point 0 uses the identity.
            for (int i = 0; i < pointCount; i++)
            {
                unitCircle[i] = Vector2.TransformCoordinate(unitRadius, rotation);
                rotation = Matrix.RotationZ((i + 1) * 2f * (float)Math.PI / pointCount);
            }
            Matrix scaling = Matrix.Scaling(size.Width, size.Height, 1f);
            Matrix centering = Matrix.Translation(size.Width / 2f, size.Height / 2f, 0f);
            Matrix ellipseTransform = scaling * centering * transform;
            Vector2[] ellipse = new Vector2[unitCircle.Length];
            Vector2.TransformCoordinate(unitCircle, ref ellipseTransform, ellipse);
            // Fill is a fan: one triangle per pair of neighbouring vertices plus the center, the
            // last one wrapping back to vertex 0.
            int fillPointCount = pointCount * 3;
            RD.PointFloat[] fillPoints = new RD.PointFloat[fillPointCount];
            int index = 0;
            for (int j = 0; j < pointCount; j++)
            {
                if (j >= pointCount - 1)
                {
                    fillPoints[index].X = ellipse[j].X;
                    fillPoints[index++].Y = ellipse[j].Y;
                    fillPoints[index].X = ellipse[0].X;
                    fillPoints[index++].Y = ellipse[0].Y;
                    fillPoints[index].X = center.X;
                    fillPoints[index++].Y = center.Y;
                }
                else
                {
                    fillPoints[index].X = ellipse[j].X;
                    fillPoints[index++].Y = ellipse[j].Y;
                    fillPoints[index].X = ellipse[j + 1].X;
                    fillPoints[index++].Y = ellipse[j + 1].Y;
                    fillPoints[index].X = center.X;
                    fillPoints[index++].Y = center.Y;
                }
            }
            if (index != fillPointCount)
            {
                Array.Resize(ref fillPoints, index);
            }
            nvjeq.m_rd.mcrnj(ref fill, fillPoints, m_fillColor);
            if (m_bBorderVisible)
            {
                // The border repeats vertex 0 at the end to close the outline.
                RD.PointFloat[] borderPoints = new RD.PointFloat[pointCount + 1];
                int borderIndex = 0;
                for (int k = 0; k < pointCount; k++)
                {
                    borderPoints[borderIndex].X = ellipse[k].X;
                    borderPoints[borderIndex++].Y = ellipse[k].Y;
                }
                borderPoints[borderIndex].X = ellipse[0].X;
                borderPoints[borderIndex++].Y = ellipse[0].Y;
                nvjeq.m_rd.mcrmc(tcwts.apumd, ref border, borderPoints, false, (float)m_lineStyleBorder.m_dWidth, (tcwte)m_lineStyleBorder.m_enumPattern, m_lineStyleBorder.m_iPatternScale, (tcwtf)m_lineStyleBorder.m_enumAntiAliasing, m_lineStyleBorder.nvjes.vhurj(), m_lineStyleBorder.nvjfe, true, false);
                UpdateMeasuredBounds(borderPoints);
            }
        }


        /// <summary>
        /// Triangle from the top-left and top-right corners to the midpoint of the bottom corners,
        /// so before rotation it points down. Corners (150,125), (250,125), (150,175), (250,175)
        /// give the apex (200, 175).
        /// </summary>
        internal void BuildTriangle(Matrix transform, RD.PointFloat center, Vector2[] corners, RD.PointFloat target, RD.SizeFloat size, ref tcwpc fill, ref tcwpc border)
        {
            RD.PointFloat[] trianglePoints = new RD.PointFloat[3];
            trianglePoints[0].X = corners[0].X;
            trianglePoints[0].Y = corners[0].Y;
            trianglePoints[1].X = corners[1].X;
            trianglePoints[1].Y = corners[1].Y;
            trianglePoints[2].X = (corners[2].X + corners[3].X) / 2f;
            trianglePoints[2].Y = (corners[2].Y + corners[3].Y) / 2f;
            RD.PointFloat[] fillPoints = new RD.PointFloat[3];
            fillPoints[0].X = trianglePoints[0].X;
            fillPoints[0].Y = trianglePoints[0].Y;
            fillPoints[1].X = trianglePoints[1].X;
            fillPoints[1].Y = trianglePoints[1].Y;
            fillPoints[2].X = trianglePoints[2].X;
            fillPoints[2].Y = trianglePoints[2].Y;
            // mcrni is called with its last argument true, a variant the rectangle and ellipse
            // builders do not use.
            nvjeq.m_rd.mcrni(ref fill, fillPoints, m_fillColor, true);
            if (m_bBorderVisible)
            {
                // Three vertices plus a repeat of the first close the border.
                RD.PointFloat[] borderPoints = new RD.PointFloat[4];
                int index = 0;
                for (int i = 0; i < 3; i++)
                {
                    borderPoints[index].X = trianglePoints[i].X;
                    borderPoints[index++].Y = trianglePoints[i].Y;
                }
                borderPoints[index].X = trianglePoints[0].X;
                borderPoints[index++].Y = trianglePoints[0].Y;
                border = nvjeq.m_rd.mcrmc(borderPoints, false, (float)m_lineStyleBorder.m_dWidth, (tcwte)m_lineStyleBorder.m_enumPattern, m_lineStyleBorder.m_iPatternScale, (tcwtf)m_lineStyleBorder.m_enumAntiAliasing, m_lineStyleBorder.nvjes.vhurj(), m_lineStyleBorder.nvjfe, true, false);
                UpdateMeasuredBounds(borderPoints);
            }
        }


        /// <summary>
        /// Builds the rounded rectangle from four corner arcs, three rectangular bands and, for
        /// RoundedCallout, a tip either on a straight edge or in place of a whole corner arc. Fill
        /// is a triangle list; the border is one closed polyline walking clockwise on screen from
        /// the top-left arc.
        /// </summary>
        internal void BuildRoundedRectangle(Matrix transform, RD.PointFloat center, RD.PointFloat target, RD.SizeFloat size, ref tcwpc fill, ref tcwpc border, ref tcwpc extra)
        {
            // The radius is capped at half of each side: radius 10 with size 15×40 becomes 7.5.
            float radius = m_iCornerRoundRadius;
            if (size.Width < 2f * radius)
            {
                radius = size.Width / 2f;
            }
            if (size.Height < 2f * radius)
            {
                radius = size.Height / 2f;
            }
            // The segment count for a full circle grows with √(2r) and is then raised to the next
            // multiple of 4, even when it already is one. For r = 10: 4 + 2 × 4 = 12, raised to
            // 16, so each corner arc has 4 segments. A radius of 4 or less uses 8 segments, 2 per
            // arc.
            int segmentCount = 4 + 2 * (int)Math.Sqrt(2.0 * radius);
            segmentCount = segmentCount + 4 - segmentCount % 4;
            if (radius <= 4f)
            {
                segmentCount = 8;
            }
            int arcSegments = segmentCount / 4;
            Vector2 radiusVector = new Vector2(radius, 0f);
            Matrix rotation = Matrix.Identity;
            // The mirror loop writes up to index segmentCount, so the ring needs more than
            // segmentCount slots.
            Vector2[] circle = new Vector2[segmentCount + 4];
            int circleIndex = 0;
            // The first quarter, from (r, 0) to (0, r), is computed by rotation; on a y-down
            // screen it is the bottom-right quarter, and its end point is set exactly.
            circle[0].X = radius;
            circle[0].Y = 0f;
            for (int i = 1; i < arcSegments; i++)
            {
                rotation = Matrix.RotationZ(i * 2f * (float)Math.PI / segmentCount);
                circleIndex++;
                circle[circleIndex] = Vector2.TransformCoordinate(radiusVector, rotation);
            }
            circleIndex++;
            circle[circleIndex].X = 0f;
            circle[circleIndex].Y = radius;
            circleIndex++;
            int arcPointCount = arcSegments + 1;
            // The other three quarters mirror the first: the second flips X of the first quarter
            // read backwards, the third negates both coordinates, the fourth flips Y read
            // backwards. With 4 segments per arc this fills indices 5–8, 9–12 and 13–16.
            for (int i = 1; i <= arcSegments; i++)
            {
                circle[circleIndex].X = -circle[arcSegments - i].X;
                circle[circleIndex].Y = circle[arcSegments - i].Y;
                circle[circleIndex + arcSegments].X = -circle[i].X;
                circle[circleIndex + arcSegments].Y = -circle[i].Y;
                circle[circleIndex + arcSegments * 2].X = circle[arcSegments - i].X;
                circle[circleIndex + arcSegments * 2].Y = -circle[arcSegments - i].Y;
                circleIndex++;
            }
            // Each arc is arcSegments + 1 consecutive ring points: 0..a bottom-right, a..2a
            // bottom-left, 2a..3a top-left and 3a..4a top-right, the last top-right point reusing
            // ring point 0.
            Vector2[] arcBottomRight = new Vector2[arcPointCount];
            Array.Copy(circle, 0, arcBottomRight, 0, arcPointCount);
            Vector2[] arcBottomLeft = new Vector2[arcPointCount];
            Array.Copy(circle, arcSegments, arcBottomLeft, 0, arcPointCount);
            Vector2[] arcTopLeft = new Vector2[arcPointCount];
            Array.Copy(circle, 2 * arcSegments, arcTopLeft, 0, arcPointCount);
            Vector2[] arcTopRight = new Vector2[arcPointCount];
            Array.Copy(circle, 3 * arcSegments, arcTopRight, 0, arcPointCount - 1);
            arcTopRight[arcSegments] = circle[0];
            // transform is a copy (Matrix is a struct), so truncating its translation to whole
            // pixels affects only this method.
            transform.TranslationVector = new Vector3((int)transform.TranslationVector.X, (int)transform.TranslationVector.Y, transform.TranslationVector.Z);
            // Each arc is moved to its corner's circle center, (r, r), (r, H − r), (W − r, H − r)
            // or (W − r, r), before the shape transform.
            Matrix cornerTransform = Matrix.Translation(radius, radius, 0f) * transform;
            Vector2.TransformCoordinate(arcTopLeft, ref cornerTransform, arcTopLeft);
            cornerTransform = Matrix.Translation(radius, size.Height - radius, 0f) * transform;
            Vector2.TransformCoordinate(arcBottomLeft, ref cornerTransform, arcBottomLeft);
            cornerTransform = Matrix.Translation(size.Width - radius, size.Height - radius, 0f) * transform;
            Vector2.TransformCoordinate(arcBottomRight, ref cornerTransform, arcBottomRight);
            cornerTransform = Matrix.Translation(size.Width - radius, radius, 0f) * transform;
            Vector2.TransformCoordinate(arcTopRight, ref cornerTransform, arcTopRight);
            // Straight-edge end points are read from the arc ends: for example leftEdgeTop is
            // arcTopLeft[0] at local (0, r), and topEdgeLeft is arcTopLeft[a] at (r, 0).
            Vector2 leftEdgeTop;
            leftEdgeTop.X = arcTopLeft[0].X;
            leftEdgeTop.Y = arcTopLeft[0].Y;
            Vector2 leftEdgeBottom;
            leftEdgeBottom.X = arcBottomLeft[arcSegments].X;
            leftEdgeBottom.Y = arcBottomLeft[arcSegments].Y;
            Vector2 rightEdgeTop;
            rightEdgeTop.X = arcTopRight[arcSegments].X;
            rightEdgeTop.Y = arcTopRight[arcSegments].Y;
            Vector2 rightEdgeBottom;
            rightEdgeBottom.X = arcBottomRight[0].X;
            rightEdgeBottom.Y = arcBottomRight[0].Y;
            transform.M41 = MathRoutines.RoundToInt(transform.M41);
            transform.M42 = MathRoutines.RoundToInt(transform.M42);
            Vector2 topEdgeLeft;
            topEdgeLeft.X = arcTopLeft[arcSegments].X;
            topEdgeLeft.Y = arcTopLeft[arcSegments].Y;
            // Corner circle centers, the shared vertex of each arc's triangle fan.
            Vector2 topLeftCenter;
            topLeftCenter.X = radius;
            topLeftCenter.Y = radius;
            topLeftCenter = Vector2.TransformCoordinate(topLeftCenter, transform);
            Vector2 topEdgeRight;
            topEdgeRight.X = arcTopRight[0].X;
            topEdgeRight.Y = arcTopRight[0].Y;
            Vector2 topRightCenter;
            topRightCenter.X = size.Width - radius;
            topRightCenter.Y = radius;
            topRightCenter = Vector2.TransformCoordinate(topRightCenter, transform);
            Vector2 bottomLeftCenter;
            bottomLeftCenter.X = radius;
            bottomLeftCenter.Y = size.Height - radius;
            bottomLeftCenter = Vector2.TransformCoordinate(bottomLeftCenter, transform);
            Vector2 bottomEdgeLeft;
            bottomEdgeLeft.X = arcBottomLeft[0].X;
            bottomEdgeLeft.Y = arcBottomLeft[0].Y;
            Vector2 bottomRightCenter;
            bottomRightCenter.X = size.Width - radius;
            bottomRightCenter.Y = size.Height - radius;
            bottomRightCenter = Vector2.TransformCoordinate(bottomRightCenter, transform);
            Vector2 bottomEdgeRight;
            bottomEdgeRight.X = arcBottomRight[arcSegments].X;
            bottomEdgeRight.Y = arcBottomRight[arcSegments].Y;
            RD.PointFloat tipStart = default(RD.PointFloat);
            RD.PointFloat tipEnd = default(RD.PointFloat);
            bool onTopEdge = false;
            bool onBottomEdge = false;
            bool onLeftEdge = false;
            bool onRightEdge = false;
            bool onTopLeftArc = false;
            bool onTopRightArc = false;
            bool onBottomLeftArc = false;
            bool onBottomRightArc = false;
            // The tip search tries the four straight edges (top, bottom, left, right), then the
            // four arcs (top-left, bottom-left, top-right, bottom-right). For an arc the tip base
            // runs from its first to its last point.
            if (m_style == AnnotationStyle.RoundedCallout)
            {
                bool found = false;
                if (!found)
                {
                    RD.PointFloat[] edge = new RD.PointFloat[2]
                    {
                            new RD.PointFloat(topEdgeLeft.X, topEdgeLeft.Y),
                            new RD.PointFloat(topEdgeRight.X, topEdgeRight.Y)
                    };
                    if (MathRoutines.kjldd(center, target, edge))
                    {
                        tipStart = edge[0];
                        tipEnd = edge[1];
                        found = true;
                        onTopEdge = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] edge = new RD.PointFloat[2]
                    {
                            new RD.PointFloat(bottomEdgeLeft.X, bottomEdgeLeft.Y),
                            new RD.PointFloat(bottomEdgeRight.X, bottomEdgeRight.Y)
                    };
                    if (MathRoutines.kjldd(center, target, edge))
                    {
                        tipStart = edge[0];
                        tipEnd = edge[1];
                        found = true;
                        onBottomEdge = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] edge = new RD.PointFloat[2]
                    {
                            new RD.PointFloat(leftEdgeTop.X, leftEdgeTop.Y),
                            new RD.PointFloat(leftEdgeBottom.X, leftEdgeBottom.Y)
                    };
                    if (MathRoutines.kjldd(center, target, edge))
                    {
                        tipStart = edge[0];
                        tipEnd = edge[1];
                        found = true;
                        onLeftEdge = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] edge = new RD.PointFloat[2]
                    {
                            new RD.PointFloat(rightEdgeTop.X, rightEdgeTop.Y),
                            new RD.PointFloat(rightEdgeBottom.X, rightEdgeBottom.Y)
                    };
                    if (MathRoutines.kjldd(center, target, edge))
                    {
                        tipStart = edge[0];
                        tipEnd = edge[1];
                        found = true;
                        onRightEdge = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] arc = tcxal.dlsui(arcTopLeft);
                    if (MathRoutines.kjldd(center, target, arc))
                    {
                        tipStart = arc[0];
                        tipEnd = arc[arcPointCount - 1];
                        found = true;
                        onTopLeftArc = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] arc = tcxal.dlsui(arcBottomLeft);
                    if (MathRoutines.kjldd(center, target, arc))
                    {
                        tipStart = arc[0];
                        tipEnd = arc[arcPointCount - 1];
                        found = true;
                        onBottomLeftArc = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] arc = tcxal.dlsui(arcTopRight);
                    if (MathRoutines.kjldd(center, target, arc))
                    {
                        tipStart = arc[0];
                        tipEnd = arc[arcPointCount - 1];
                        found = true;
                        onTopRightArc = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] arc = tcxal.dlsui(arcBottomRight);
                    if (MathRoutines.kjldd(center, target, arc))
                    {
                        tipStart = arc[0];
                        tipEnd = arc[arcPointCount - 1];
                        found = true;
                        onBottomRightArc = true;
                    }
                }
            }
            // Only a tip on a straight edge is narrowed to a quarter of the edge, as in
            // BuildRectangle; an arc tip keeps the whole arc.
            if (onBottomEdge || onLeftEdge || onTopEdge || onRightEdge)
            {
                RD.PointFloat quarter = ChartTools.cyjdq(tipStart, tipEnd, 0.25f);
                RD.PointFloat half = ChartTools.cyjdq(tipStart, tipEnd, 0.5f);
                RD.PointFloat threeQuarters = ChartTools.cyjdq(tipStart, tipEnd, 0.75f);
                float distanceToQuarter = (target.X - quarter.X) * (target.X - quarter.X) + (target.Y - quarter.Y) * (target.Y - quarter.Y);
                float distanceToThreeQuarters = (target.X - threeQuarters.X) * (target.X - threeQuarters.X) + (target.Y - threeQuarters.Y) * (target.Y - threeQuarters.Y);
                if (distanceToQuarter < distanceToThreeQuarters)
                {
                    tipStart = quarter;
                    tipEnd = half;
                }
                else
                {
                    tipStart = half;
                    tipEnd = threeQuarters;
                }
            }
            // Triangle count is segmentCount arc triangles plus six for the three bands. An arc
            // tip replaces that arc's arcSegments triangles with two (base to center, and the
            // tip), giving segmentCount × 3/4 + 8; an edge tip adds one. With 16 segments the
            // counts are 22, 20 or 23, three points each.
            int triangleCount = segmentCount + 6;
            if (onBottomLeftArc || onBottomRightArc || onTopLeftArc || onTopRightArc)
            {
                triangleCount = segmentCount * 3 / 4 + 2 + 6;
            }
            else if (onBottomEdge || onLeftEdge || onTopEdge || onRightEdge)
            {
                triangleCount = segmentCount + 6 + 1;
            }
            int fillPointCount = triangleCount * 3;
            RD.PointFloat[] fillPoints = new RD.PointFloat[fillPointCount];
            int index = 0;
            // Each arc gets either its fan around the corner center or, when the tip sits on it,
            // the triangle from the arc ends to the center plus the tip triangle.
            if (onTopLeftArc)
            {
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
                fillPoints[index].X = topLeftCenter.X;
                fillPoints[index++].Y = topLeftCenter.Y;
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = target.X;
                fillPoints[index++].Y = target.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
            }
            else
            {
                for (int i = 0; i < arcSegments; i++)
                {
                    fillPoints[index].X = arcTopLeft[i].X;
                    fillPoints[index++].Y = arcTopLeft[i].Y;
                    fillPoints[index].X = arcTopLeft[i + 1].X;
                    fillPoints[index++].Y = arcTopLeft[i + 1].Y;
                    fillPoints[index].X = topLeftCenter.X;
                    fillPoints[index++].Y = topLeftCenter.Y;
                }
            }
            if (onBottomLeftArc)
            {
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
                fillPoints[index].X = bottomLeftCenter.X;
                fillPoints[index++].Y = bottomLeftCenter.Y;
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = target.X;
                fillPoints[index++].Y = target.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
            }
            else
            {
                for (int i = 0; i < arcSegments; i++)
                {
                    fillPoints[index].X = arcBottomLeft[i].X;
                    fillPoints[index++].Y = arcBottomLeft[i].Y;
                    fillPoints[index].X = arcBottomLeft[i + 1].X;
                    fillPoints[index++].Y = arcBottomLeft[i + 1].Y;
                    fillPoints[index].X = bottomLeftCenter.X;
                    fillPoints[index++].Y = bottomLeftCenter.Y;
                }
            }
            if (onBottomRightArc)
            {
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
                fillPoints[index].X = bottomRightCenter.X;
                fillPoints[index++].Y = bottomRightCenter.Y;
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = target.X;
                fillPoints[index++].Y = target.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
            }
            else
            {
                for (int i = 0; i < arcSegments; i++)
                {
                    fillPoints[index].X = arcBottomRight[i].X;
                    fillPoints[index++].Y = arcBottomRight[i].Y;
                    fillPoints[index].X = arcBottomRight[i + 1].X;
                    fillPoints[index++].Y = arcBottomRight[i + 1].Y;
                    fillPoints[index].X = bottomRightCenter.X;
                    fillPoints[index++].Y = bottomRightCenter.Y;
                }
            }
            if (onTopRightArc)
            {
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
                fillPoints[index].X = topRightCenter.X;
                fillPoints[index++].Y = topRightCenter.Y;
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = target.X;
                fillPoints[index++].Y = target.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
            }
            else
            {
                for (int i = 0; i < arcSegments; i++)
                {
                    fillPoints[index].X = arcTopRight[i].X;
                    fillPoints[index++].Y = arcTopRight[i].Y;
                    fillPoints[index].X = arcTopRight[i + 1].X;
                    fillPoints[index++].Y = arcTopRight[i + 1].Y;
                    fillPoints[index].X = topRightCenter.X;
                    fillPoints[index++].Y = topRightCenter.Y;
                }
            }
            // Three bands of two triangles each: the top band through (0, r), (r, 0), (W − r, 0)
            // and (W, r), the matching bottom band, and the middle band across the full width
            // between y = r and y = H − r (local coordinates).
            fillPoints[index].X = topEdgeLeft.X;
            fillPoints[index++].Y = topEdgeLeft.Y;
            fillPoints[index].X = arcTopRight[arcSegments].X;
            fillPoints[index++].Y = arcTopRight[arcSegments].Y;
            fillPoints[index].X = arcTopLeft[0].X;
            fillPoints[index++].Y = arcTopLeft[0].Y;
            fillPoints[index].X = topEdgeLeft.X;
            fillPoints[index++].Y = topEdgeLeft.Y;
            fillPoints[index].X = topEdgeRight.X;
            fillPoints[index++].Y = topEdgeRight.Y;
            fillPoints[index].X = arcTopRight[arcSegments].X;
            fillPoints[index++].Y = arcTopRight[arcSegments].Y;
            fillPoints[index].X = arcBottomLeft[arcSegments].X;
            fillPoints[index++].Y = arcBottomLeft[arcSegments].Y;
            fillPoints[index].X = bottomEdgeRight.X;
            fillPoints[index++].Y = bottomEdgeRight.Y;
            fillPoints[index].X = bottomEdgeLeft.X;
            fillPoints[index++].Y = bottomEdgeLeft.Y;
            fillPoints[index].X = arcBottomLeft[arcSegments].X;
            fillPoints[index++].Y = arcBottomLeft[arcSegments].Y;
            fillPoints[index].X = arcBottomRight[0].X;
            fillPoints[index++].Y = arcBottomRight[0].Y;
            fillPoints[index].X = bottomEdgeRight.X;
            fillPoints[index++].Y = bottomEdgeRight.Y;
            fillPoints[index].X = leftEdgeTop.X;
            fillPoints[index++].Y = leftEdgeTop.Y;
            fillPoints[index].X = rightEdgeBottom.X;
            fillPoints[index++].Y = rightEdgeBottom.Y;
            fillPoints[index].X = leftEdgeBottom.X;
            fillPoints[index++].Y = leftEdgeBottom.Y;
            fillPoints[index].X = leftEdgeTop.X;
            fillPoints[index++].Y = leftEdgeTop.Y;
            fillPoints[index].X = rightEdgeTop.X;
            fillPoints[index++].Y = rightEdgeTop.Y;
            fillPoints[index].X = rightEdgeBottom.X;
            fillPoints[index++].Y = rightEdgeBottom.Y;
            // The tip triangle for a straight edge is appended last; its point order per edge
            // matches BuildRectangle.
            if (onTopEdge)
            {
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = target.X;
                fillPoints[index++].Y = target.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
            }
            else if (onLeftEdge)
            {
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
                fillPoints[index].X = target.X;
                fillPoints[index++].Y = target.Y;
            }
            else if (onBottomEdge)
            {
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
                fillPoints[index].X = target.X;
                fillPoints[index++].Y = target.Y;
            }
            else if (onRightEdge)
            {
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = target.X;
                fillPoints[index++].Y = target.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
            }
            if (index != fillPointCount)
            {
                Array.Resize(ref fillPoints, index);
            }
            // The fill goes through mcrni with true, as in BuildTriangle.
            nvjeq.m_rd.mcrni(ref fill, fillPoints, m_fillColor, true);
            // Border size: four arcs of a + 1 points plus the closing point, 4(a + 1) + 1. An arc
            // tip replaces one arc by three points, 3(a + 1) + 3 + 1; an edge tip adds three, 4(a
            // + 1) + 3 + 1. With a = 4 that gives 21, 19 or 24.
            int borderPointCount = 8 + 4 * (arcSegments - 1) + 1;
            if (onBottomLeftArc || onBottomRightArc || onTopLeftArc || onTopRightArc)
            {
                borderPointCount = 3 * (arcSegments + 1) + 3 + 1;
            }
            else if (onBottomEdge || onLeftEdge || onTopEdge || onRightEdge)
            {
                borderPointCount = 4 * (arcSegments + 1) + 3 + 1;
            }
            RD.PointFloat[] borderPoints = new RD.PointFloat[borderPointCount];
            int borderIndex = 0;
            // The walk is top-left arc, top tip, top-right arc, right tip, bottom-right arc,
            // bottom tip, bottom-left arc, left tip, then back to the first point. The bottom and
            // left edges are walked against their defined direction, so their tips start at
            // tipEnd.
            if (onTopLeftArc)
            {
                borderPoints[borderIndex].X = tipStart.X;
                borderPoints[borderIndex++].Y = tipStart.Y;
                borderPoints[borderIndex].X = target.X;
                borderPoints[borderIndex++].Y = target.Y;
                borderPoints[borderIndex].X = tipEnd.X;
                borderPoints[borderIndex++].Y = tipEnd.Y;
            }
            else
            {
                for (int i = 0; i < arcPointCount; i++)
                {
                    borderPoints[borderIndex].X = arcTopLeft[i].X;
                    borderPoints[borderIndex++].Y = arcTopLeft[i].Y;
                }
            }
            if (onTopEdge)
            {
                borderPoints[borderIndex].X = tipStart.X;
                borderPoints[borderIndex++].Y = tipStart.Y;
                borderPoints[borderIndex].X = target.X;
                borderPoints[borderIndex++].Y = target.Y;
                borderPoints[borderIndex].X = tipEnd.X;
                borderPoints[borderIndex++].Y = tipEnd.Y;
            }
            if (onTopRightArc)
            {
                borderPoints[borderIndex].X = tipStart.X;
                borderPoints[borderIndex++].Y = tipStart.Y;
                borderPoints[borderIndex].X = target.X;
                borderPoints[borderIndex++].Y = target.Y;
                borderPoints[borderIndex].X = tipEnd.X;
                borderPoints[borderIndex++].Y = tipEnd.Y;
            }
            else
            {
                for (int i = 0; i < arcPointCount; i++)
                {
                    borderPoints[borderIndex].X = arcTopRight[i].X;
                    borderPoints[borderIndex++].Y = arcTopRight[i].Y;
                }
            }
            if (onRightEdge)
            {
                borderPoints[borderIndex].X = tipStart.X;
                borderPoints[borderIndex++].Y = tipStart.Y;
                borderPoints[borderIndex].X = target.X;
                borderPoints[borderIndex++].Y = target.Y;
                borderPoints[borderIndex].X = tipEnd.X;
                borderPoints[borderIndex++].Y = tipEnd.Y;
            }
            if (onBottomRightArc)
            {
                borderPoints[borderIndex].X = tipStart.X;
                borderPoints[borderIndex++].Y = tipStart.Y;
                borderPoints[borderIndex].X = target.X;
                borderPoints[borderIndex++].Y = target.Y;
                borderPoints[borderIndex].X = tipEnd.X;
                borderPoints[borderIndex++].Y = tipEnd.Y;
            }
            else
            {
                for (int i = 0; i < arcPointCount; i++)
                {
                    borderPoints[borderIndex].X = arcBottomRight[i].X;
                    borderPoints[borderIndex++].Y = arcBottomRight[i].Y;
                }
            }
            if (onBottomEdge)
            {
                borderPoints[borderIndex].X = tipEnd.X;
                borderPoints[borderIndex++].Y = tipEnd.Y;
                borderPoints[borderIndex].X = target.X;
                borderPoints[borderIndex++].Y = target.Y;
                borderPoints[borderIndex].X = tipStart.X;
                borderPoints[borderIndex++].Y = tipStart.Y;
            }
            if (onBottomLeftArc)
            {
                borderPoints[borderIndex].X = tipStart.X;
                borderPoints[borderIndex++].Y = tipStart.Y;
                borderPoints[borderIndex].X = target.X;
                borderPoints[borderIndex++].Y = target.Y;
                borderPoints[borderIndex].X = tipEnd.X;
                borderPoints[borderIndex++].Y = tipEnd.Y;
            }
            else
            {
                for (int i = 0; i < arcPointCount; i++)
                {
                    borderPoints[borderIndex].X = arcBottomLeft[i].X;
                    borderPoints[borderIndex++].Y = arcBottomLeft[i].Y;
                }
            }
            if (onLeftEdge)
            {
                borderPoints[borderIndex].X = tipEnd.X;
                borderPoints[borderIndex++].Y = tipEnd.Y;
                borderPoints[borderIndex].X = target.X;
                borderPoints[borderIndex++].Y = target.Y;
                borderPoints[borderIndex].X = tipStart.X;
                borderPoints[borderIndex++].Y = tipStart.Y;
            }
            // The closing point copies whatever was written first, an arc point or the tip start.
            borderPoints[borderIndex].X = borderPoints[0].X;
            borderPoints[borderIndex++].Y = borderPoints[0].Y;
            // The border list is always built, but it becomes a drawing object and updates the
            // measured bounds only while the border is visible.
            if (m_bBorderVisible)
            {
                border = nvjeq.m_rd.mcrmc(borderPoints, false, (float)m_lineStyleBorder.m_dWidth, (tcwte)m_lineStyleBorder.m_enumPattern, m_lineStyleBorder.m_iPatternScale, (tcwtf)m_lineStyleBorder.m_enumAntiAliasing, m_lineStyleBorder.nvjes.vhurj(), m_lineStyleBorder.nvjfe, true, false);
                UpdateMeasuredBounds(borderPoints);
            }
        }

        /// <summary>
        /// Calculates the bounding rectangle of the given border points, extended by the border line width.
        /// </summary>
        /// <param name="drawPoints">Draw points.</param>
        private void UpdateMeasuredBounds(RD.PointFloat[] drawPoints)
        {
            // Example: points spanning x 10..110 and y 20..70 with border width 2 give (8, 18,
            // 104, 54). With an empty array the float extremes stay in the result.
            float minX = float.MaxValue;
            float minY = float.MaxValue;
            float maxX = float.MinValue;
            float maxY = float.MinValue;
            int count = drawPoints.Length;
            for (int i = 0; i < count; i++)
            {
                if (drawPoints[i].X < minX)
                {
                    minX = drawPoints[i].X;
                }
                if (maxX < drawPoints[i].X)
                {
                    maxX = drawPoints[i].X;
                }
                if (drawPoints[i].Y < minY)
                {
                    minY = drawPoints[i].Y;
                }
                if (maxY < drawPoints[i].Y)
                {
                    maxY = drawPoints[i].Y;
                }
            }
            float lineWidth = (float)m_lineStyleBorder.m_dWidth;
            m_measuredBounds = new RectangleRD(minX - lineWidth, minY - lineWidth, maxX - minX + lineWidth * 2f, maxY - minY + lineWidth * 2f);
        }


        /// <summary>
        /// Counterpart of Render for the alternative path. It releases the page's regular objects,
        /// measures text for nvjeq.oapkn when available, computes render coordinates with
        /// forAutoSizeText true, and hands them to BuildAlternativeRenderables.
        /// </summary>
        internal void RenderAlternative(double x, double y, int sweepPageIndex)
        {
            if (nvjeq == null || nvjeq.m_rd == null)
            {
                return;
            }
            // The page's regular objects are released and the page marked dirty before the
            // alternative objects are built.
            DisposePageRenderables(sweepPageIndex, true);
            if (nvjeq.oapkn != null)
            {
                MeasureText(true);
            }
            GetDrawFlags(out bool drawArrow, out bool drawShape, x, y, sweepPageIndex);
            RD.PointFloat renderTarget;
            RD.PointFloat renderLocation = default(RD.PointFloat);
            RD.SizeFloat renderSize;
            RD.SizeFloat renderTargetSize;
            RD.PointFloat storedRenderLocation = default(RD.PointFloat);
            PointDoubleXY storedLocation = new PointDoubleXY();
            // For a screen-coordinate location with nvjfz and nvjga present, the location comes
            // from m_storedLocation through nvjfz.ctlml and nvjga.umqef instead of from the
            // derived class. m_storedLocation is saved first and written back after
            // GetRenderCoordinates, undoing any change that call makes.
            if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates && nvjfz != null && nvjga != null)
            {
                storedRenderLocation.X = nvjfz.ctlml(m_storedLocation.X, x, y);
                storedRenderLocation.Y = nvjga.umqef(m_storedLocation.Y);
                storedLocation.X = m_storedLocation.X;
                storedLocation.Y = m_storedLocation.Y;
            }
            GetRenderCoordinates(x, y, sweepPageIndex, out renderTarget, out renderLocation, out renderSize, out renderTargetSize, true);
            if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates && nvjfz != null && nvjga != null)
            {
                renderLocation = storedRenderLocation;
                m_storedLocation.X = storedLocation.X;
                m_storedLocation.Y = storedLocation.Y;
            }
            // Location, target and target size are stored per page, so the alternative builders
            // and hit tests read this pass's values.
            if (sweepPageIndex == 0)
            {
                m_renderLocation0.X = renderLocation.X;
                m_renderLocation0.Y = renderLocation.Y;
                m_renderTarget0.X = renderTarget.X;
                m_renderTarget0.Y = renderTarget.Y;
                m_renderTargetSize0 = renderTargetSize;
            }
            else
            {
                m_renderLocation1.X = renderLocation.X;
                m_renderLocation1.Y = renderLocation.Y;
                m_renderTarget1.X = renderTarget.X;
                m_renderTarget1.Y = renderTarget.Y;
                m_renderTargetSize1 = renderTargetSize;
            }
            // The temporary copy is only needed for the restore above.
            storedLocation.Dispose();
            BuildAlternativeRenderables(sweepPageIndex, drawArrow, drawShape, renderTarget, renderLocation, renderSize, renderTargetSize);
        }


        /// <summary>
        /// Rebuilds the alternative-path objects through nvjeq.oapkn: arrow parts, shape fill and
        /// border, a shadow made from the fill points, and the text placement. Unlike
        /// BuildRenderables, corners are not rounded to pixels and the page stays marked dirty at
        /// the end.
        /// </summary>
        internal void BuildAlternativeRenderables(int sweepPageIndex, bool drawArrow, bool drawShape, RD.PointFloat renderTarget, RD.PointFloat renderLocation, RD.SizeFloat renderSize, RD.SizeFloat renderTargetSize)
        {
            // Old alternative references are dropped and both pages marked dirty, even when oapkn
            // is missing and nothing gets built.
            ClearAltRenderables(true);
            if (nvjeq == null || nvjeq.oapkn == null)
            {
                return;
            }
            m_renderAnchor.X = (float)m_pnAnchor.m_dX;
            m_renderAnchor.Y = (float)m_pnAnchor.m_dY;
            if (sweepPageIndex == 0)
            {
                m_renderLocation0 = renderLocation;
                m_renderSize0 = renderSize;
                m_renderTargetSize0 = renderTargetSize;
            }
            else
            {
                m_renderLocation1 = renderLocation;
                m_renderSize1 = renderSize;
                m_renderTargetSize1 = renderTargetSize;
            }
            if (drawArrow)
            {
                // atqfd receives the arrow line style object itself, not its separate fields.
                nvjeq.oapkn.atqfd(new RD.PointFloat[2]
                {
                        new RD.PointFloat(renderLocation.X, renderLocation.Y),
                        new RD.PointFloat(renderTarget.X, renderTarget.Y)
                }, m_lineStyleArrow, m_arrowStyleBegin, m_arrowStyleEnd, out m_altArrowPart1, out m_altArrowPart2, out m_altArrowPart3);
            }
            // Same corner transform as CalculateCorners, without the pixel rounding.
            Vector2 topLeft;
            topLeft.X = 0f;
            topLeft.Y = 0f;
            Vector2 topRight;
            topRight.X = renderSize.Width;
            topRight.Y = 0f;
            Vector2 bottomLeft;
            bottomLeft.X = 0f;
            bottomLeft.Y = renderSize.Height;
            Vector2 bottomRight;
            bottomRight.X = renderSize.Width;
            bottomRight.Y = renderSize.Height;
            Vector2 center;
            center.X = (topLeft.X + topRight.X) / 2f;
            center.Y = (topLeft.Y + bottomLeft.Y) / 2f;
            Matrix anchorTranslation = Matrix.Translation((float)(-m_pnAnchor.m_dX * renderSize.Width), (float)(-m_pnAnchor.m_dY * renderSize.Height), 0f);
            Matrix rotation = Matrix.Identity;
            if (m_dAngle != 0.0)
            {
                rotation = Matrix.RotationZ((float)(-MathRoutines.DegreesAsRadians(m_dAngle)));
            }
            Matrix locationTranslation = Matrix.Translation(renderLocation.X, renderLocation.Y, 0f);
            Matrix transform = anchorTranslation * rotation * locationTranslation;
            Vector2[] corners = new Vector2[4] { topLeft, topRight, bottomLeft, bottomRight };
            Vector2.TransformCoordinate(corners, ref transform, corners);
            center = Vector2.TransformCoordinate(center, transform);
            RD.PointFloat renderCenter = new RD.PointFloat(center.X, center.Y);
            if (sweepPageIndex == 0)
            {
                m_renderCenter0 = renderCenter;
            }
            else
            {
                m_renderCenter1 = renderCenter;
            }
            // Here only drawShape decides about the shape; a visible border alone builds nothing,
            // unlike in BuildRenderables.
            if (drawShape)
            {
                if (m_style == AnnotationStyle.Rectangle || m_style == AnnotationStyle.RectangleArrow || m_style == AnnotationStyle.Callout)
                {
                    BuildAltRectangle(transform, renderCenter, corners, out m_altFill, out m_altBorder);
                }
                else if (m_style == AnnotationStyle.RoundedRectangle || m_style == AnnotationStyle.RoundedRectangleArrow || m_style == AnnotationStyle.RoundedCallout)
                {
                    BuildAltRoundedRectangle(transform, renderCenter, corners, out m_altFill, out m_altBorder);
                }
                else if (m_style == AnnotationStyle.Ellipse || m_style == AnnotationStyle.EllipseArrow)
                {
                    BuildAltEllipse(transform, renderCenter, corners, out m_altFill, out m_altBorder);
                }
                else if (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow)
                {
                    BuildAltTriangle(transform, renderCenter, corners, out m_altFill, out m_altBorder);
                }
                // Callout size growth and anchor rescaling follow BuildRenderables; afterwards the
                // grown size is stored for the page.
                if (m_style == AnnotationStyle.RoundedCallout || m_style == AnnotationStyle.Callout)
                {
                    Vector2 toTarget;
                    toTarget.X = renderTarget.X - center.X;
                    toTarget.Y = renderTarget.Y - center.Y;
                    Vector2 rightMiddle;
                    rightMiddle.X = (corners[3].X + corners[1].X) / 2f;
                    rightMiddle.Y = (corners[3].Y + corners[1].Y) / 2f;
                    Vector2 toRight;
                    toRight.X = rightMiddle.X - center.X;
                    toRight.Y = rightMiddle.Y - center.Y;
                    float horizontalRatio = tcxal.dlsuh(toTarget, toRight);
                    Vector2 topMiddle;
                    topMiddle.X = (corners[0].X + corners[1].X) / 2f;
                    topMiddle.Y = (corners[0].Y + corners[1].Y) / 2f;
                    Vector2 toTop;
                    toTop.X = topMiddle.X - center.X;
                    toTop.Y = topMiddle.Y - center.Y;
                    float verticalRatio = tcxal.dlsuh(toTarget, toTop);
                    float halfWidth = renderSize.Width / 2f;
                    if (horizontalRatio > 1f)
                    {
                        renderTargetSize.Width += (horizontalRatio - 1f) * halfWidth;
                        if (renderTargetSize.Width != 0f)
                        {
                            m_renderAnchor.X = (float)(m_pnAnchor.m_dX * renderSize.Width / renderTargetSize.Width);
                        }
                    }
                    else if (horizontalRatio < -1f)
                    {
                        float ratio = horizontalRatio * -1f;
                        renderTargetSize.Width += (ratio - 1f) * halfWidth;
                        if (renderTargetSize.Width != 0f)
                        {
                            m_renderAnchor.X = (float)(1.0 - (1.0 - m_pnAnchor.m_dX) * renderSize.Width / renderTargetSize.Width);
                        }
                    }
                    float halfHeight = renderSize.Height / 2f;
                    if (verticalRatio > 1f)
                    {
                        renderTargetSize.Height += (verticalRatio - 1f) * halfHeight;
                        if (renderTargetSize.Height != 0f)
                        {
                            m_renderAnchor.Y = (float)(1.0 - (1.0 - m_pnAnchor.m_dY) * renderSize.Height / renderTargetSize.Height);
                        }
                    }
                    else if (verticalRatio < -1f)
                    {
                        float ratio = verticalRatio * -1f;
                        renderTargetSize.Height += (ratio - 1f) * halfHeight;
                        if (renderTargetSize.Height != 0f)
                        {
                            m_renderAnchor.Y = (float)(m_pnAnchor.m_dY * renderSize.Height / renderTargetSize.Height);
                        }
                    }
                    if (sweepPageIndex == 0)
                    {
                        m_renderTargetSize0 = renderTargetSize;
                    }
                    else
                    {
                        m_renderTargetSize1 = renderTargetSize;
                    }
                }
            }
            // Shadow: every fill point is shifted by the shadow offset (default 3, 3) and drawn
            // with m_fillColor, only when the fill has points.
            if (m_altFill != null && m_altFill.cjsnf != null && 0 < m_altFill.cjsnf.Count)
            {
                float offsetX = m_shadow.m_offset.m_iX;
                float offsetY = m_shadow.m_offset.m_iY;
                int count = m_altFill.cjsnf.Count;
                RD.PointFloat[] shadowPoints = new RD.PointFloat[count];
                if (0 < count)
                {
                    RD.PointFloat[] fillPoints = m_altFill.cjsnf.ToArray();
                    for (int i = 0; i < count; i++)
                    {
                        shadowPoints[i].X = fillPoints[i].X + offsetX;
                        shadowPoints[i].Y = fillPoints[i].Y + offsetY;
                    }
                }
                tcwpc shadow = null;
                nvjeq.oapkn.atqex(ref shadow, shadowPoints, ColorRD.FromArgb(m_fillColor), false);
                m_altShadow = shadow as tcwxg;
            }
            // Text placement uses the style's own alignment; the triangle auto-size override from
            // BuildRenderables is not applied here.
            tcxal.dlsug(renderSize, renderLocation, new RD.PointFloat((float)m_pnAnchor.m_dX, (float)m_pnAnchor.m_dY), m_textStyle.m_enumHorizAlign, m_textStyle.m_enumVertAlign, m_dAngle, m_iAutoSizePadding, out RD.PointFloat textLocation, out RD.PointFloat textReference);
            if (sweepPageIndex == 0)
            {
                m_textLocation0 = textLocation;
                m_textReference0 = textReference;
            }
            else
            {
                m_textLocation1 = textLocation;
                m_textReference1 = textReference;
            }
            // The page is left dirty, so a later regular Render still rebuilds it.
            m_pageDirty[sweepPageIndex] = true;
        }


        /// <summary>
        /// Same geometry as BuildRectangle (the quadrilateral as two triangles, an optional callout
        /// tip on a quarter of an edge), produced through oapkn's atqex and atqef. fill and border
        /// stay null when oapkn is missing. The callout target comes from m_renderTarget0.
        /// </summary>
        private void BuildAltRectangle(Matrix transform, RD.PointFloat center, Vector2[] corners, out tcwxg fill, out tcwxg border)
        {
            fill = null;
            border = null;
            RD.PointFloat edgeStart = default(RD.PointFloat);
            RD.PointFloat edgeEnd = default(RD.PointFloat);
            bool onTopEdge = false;
            bool onBottomEdge = false;
            bool onLeftEdge = false;
            bool onRightEdge = false;
            bool edgeFound = false;
            if (nvjeq == null || nvjeq.oapkn == null)
            {
                return;
            }
            if (m_style == AnnotationStyle.Callout)
            {
                RD.PointFloat target = m_renderTarget0;
                if (!edgeFound)
                {
                    RD.PointFloat[] edge = new RD.PointFloat[2]
                    {
                            new RD.PointFloat(corners[0].X, corners[0].Y),
                            new RD.PointFloat(corners[1].X, corners[1].Y)
                    };
                    if (MathRoutines.kjldd(center, target, edge))
                    {
                        edgeStart = edge[0];
                        edgeEnd = edge[1];
                        edgeFound = true;
                        onTopEdge = true;
                    }
                }
                if (!edgeFound)
                {
                    RD.PointFloat[] edge = new RD.PointFloat[2]
                    {
                            new RD.PointFloat(corners[2].X, corners[2].Y),
                            new RD.PointFloat(corners[3].X, corners[3].Y)
                    };
                    if (MathRoutines.kjldd(center, target, edge))
                    {
                        edgeStart = edge[0];
                        edgeEnd = edge[1];
                        edgeFound = true;
                        onBottomEdge = true;
                    }
                }
                if (!edgeFound)
                {
                    RD.PointFloat[] edge = new RD.PointFloat[2]
                    {
                            new RD.PointFloat(corners[0].X, corners[0].Y),
                            new RD.PointFloat(corners[2].X, corners[2].Y)
                    };
                    if (MathRoutines.kjldd(center, target, edge))
                    {
                        edgeStart = edge[0];
                        edgeEnd = edge[1];
                        edgeFound = true;
                        onLeftEdge = true;
                    }
                }
                if (!edgeFound)
                {
                    RD.PointFloat[] edge = new RD.PointFloat[2]
                    {
                            new RD.PointFloat(corners[1].X, corners[1].Y),
                            new RD.PointFloat(corners[3].X, corners[3].Y)
                    };
                    if (MathRoutines.kjldd(center, target, edge))
                    {
                        edgeStart = edge[0];
                        edgeEnd = edge[1];
                        edgeFound = true;
                        onRightEdge = true;
                    }
                }
                if (onBottomEdge || onLeftEdge || onTopEdge || onRightEdge)
                {
                    RD.PointFloat quarter = ChartTools.cyjdq(edgeStart, edgeEnd, 0.25f);
                    RD.PointFloat half = ChartTools.cyjdq(edgeStart, edgeEnd, 0.5f);
                    RD.PointFloat threeQuarters = ChartTools.cyjdq(edgeStart, edgeEnd, 0.75f);
                    float distanceToQuarter = (m_renderTarget0.X - quarter.X) * (m_renderTarget0.X - quarter.X) + (m_renderTarget0.Y - quarter.Y) * (m_renderTarget0.Y - quarter.Y);
                    float distanceToThreeQuarters = (m_renderTarget0.X - threeQuarters.X) * (m_renderTarget0.X - threeQuarters.X) + (m_renderTarget0.Y - threeQuarters.Y) * (m_renderTarget0.Y - threeQuarters.Y);
                    if (distanceToQuarter < distanceToThreeQuarters)
                    {
                        edgeStart = quarter;
                        edgeEnd = half;
                    }
                    else
                    {
                        edgeStart = half;
                        edgeEnd = threeQuarters;
                    }
                }
            }
            int fillPointCount = 6;
            if (m_style == AnnotationStyle.Callout && edgeFound)
            {
                fillPointCount += 3;
            }
            RD.PointFloat[] fillPoints = new RD.PointFloat[fillPointCount];
            int index = 0;
            fillPoints[index].X = corners[0].X;
            fillPoints[index++].Y = corners[0].Y;
            fillPoints[index].X = corners[3].X;
            fillPoints[index++].Y = corners[3].Y;
            fillPoints[index].X = corners[2].X;
            fillPoints[index++].Y = corners[2].Y;
            fillPoints[index].X = corners[0].X;
            fillPoints[index++].Y = corners[0].Y;
            fillPoints[index].X = corners[1].X;
            fillPoints[index++].Y = corners[1].Y;
            fillPoints[index].X = corners[3].X;
            fillPoints[index++].Y = corners[3].Y;
            if (onBottomEdge || onLeftEdge)
            {
                fillPoints[index].X = edgeStart.X;
                fillPoints[index++].Y = edgeStart.Y;
                fillPoints[index].X = edgeEnd.X;
                fillPoints[index++].Y = edgeEnd.Y;
                fillPoints[index].X = m_renderTarget0.X;
                fillPoints[index++].Y = m_renderTarget0.Y;
            }
            else if (onTopEdge || onRightEdge)
            {
                fillPoints[index].X = edgeStart.X;
                fillPoints[index++].Y = edgeStart.Y;
                fillPoints[index].X = m_renderTarget0.X;
                fillPoints[index++].Y = m_renderTarget0.Y;
                fillPoints[index].X = edgeEnd.X;
                fillPoints[index++].Y = edgeEnd.Y;
            }
            // atqex builds into a tcwpc; the cast keeps the result only if it is a tcwxg,
            // otherwise fill stays null.
            tcwpc fillRenderable = null;
            nvjeq.oapkn.atqex(ref fillRenderable, fillPoints, ColorRD.FromArgb(m_fillColor), false);
            fill = fillRenderable as tcwxg;
            if (m_bBorderVisible)
            {
                int borderPointCount = 5;
                if (m_style == AnnotationStyle.Callout && edgeFound)
                {
                    borderPointCount += 3;
                }
                RD.PointFloat[] borderPoints = new RD.PointFloat[borderPointCount];
                int borderIndex = 0;
                borderPoints[borderIndex].X = corners[0].X;
                borderPoints[borderIndex++].Y = corners[0].Y;
                if (onTopEdge)
                {
                    borderPoints[borderIndex].X = edgeStart.X;
                    borderPoints[borderIndex++].Y = edgeStart.Y;
                    borderPoints[borderIndex].X = m_renderTarget0.X;
                    borderPoints[borderIndex++].Y = m_renderTarget0.Y;
                    borderPoints[borderIndex].X = edgeEnd.X;
                    borderPoints[borderIndex++].Y = edgeEnd.Y;
                }
                borderPoints[borderIndex].X = corners[1].X;
                borderPoints[borderIndex++].Y = corners[1].Y;
                if (onRightEdge)
                {
                    borderPoints[borderIndex].X = edgeStart.X;
                    borderPoints[borderIndex++].Y = edgeStart.Y;
                    borderPoints[borderIndex].X = m_renderTarget0.X;
                    borderPoints[borderIndex++].Y = m_renderTarget0.Y;
                    borderPoints[borderIndex].X = edgeEnd.X;
                    borderPoints[borderIndex++].Y = edgeEnd.Y;
                }
                borderPoints[borderIndex].X = corners[3].X;
                borderPoints[borderIndex++].Y = corners[3].Y;
                if (onBottomEdge)
                {
                    borderPoints[borderIndex].X = edgeEnd.X;
                    borderPoints[borderIndex++].Y = edgeEnd.Y;
                    borderPoints[borderIndex].X = m_renderTarget0.X;
                    borderPoints[borderIndex++].Y = m_renderTarget0.Y;
                    borderPoints[borderIndex].X = edgeStart.X;
                    borderPoints[borderIndex++].Y = edgeStart.Y;
                }
                borderPoints[borderIndex].X = corners[2].X;
                borderPoints[borderIndex++].Y = corners[2].Y;
                if (onLeftEdge)
                {
                    borderPoints[borderIndex].X = edgeEnd.X;
                    borderPoints[borderIndex++].Y = edgeEnd.Y;
                    borderPoints[borderIndex].X = m_renderTarget0.X;
                    borderPoints[borderIndex++].Y = m_renderTarget0.Y;
                    borderPoints[borderIndex].X = edgeStart.X;
                    borderPoints[borderIndex++].Y = edgeStart.Y;
                }
                borderPoints[borderIndex].X = corners[0].X;
                borderPoints[borderIndex++].Y = corners[0].Y;
                // atqef receives the border line style object itself.
                border = nvjeq.oapkn.atqef(borderPoints, false, m_lineStyleBorder, true);
            }
        }


        /// <summary>
        /// Alternative-path rounded rectangle: size comes from m_renderSize0 and the target from
        /// m_renderTarget0. The ring is computed point by point by rotation rather than by
        /// mirroring, and there is no 8-segment minimum for small radii. Edge points are computed
        /// in local coordinates and transformed, instead of being read from the arc ends.
        /// </summary>
        private void BuildAltRoundedRectangle(Matrix transform, RD.PointFloat center, Vector2[] corners, out tcwxg fill, out tcwxg border)
        {
            fill = null;
            border = null;
            if (nvjeq == null || nvjeq.oapkn == null)
            {
                return;
            }
            float radius = m_iCornerRoundRadius;
            if (m_renderSize0.Width < 2f * radius)
            {
                radius = m_renderSize0.Width / 2f;
            }
            if (m_renderSize0.Height < 2f * radius)
            {
                radius = m_renderSize0.Height / 2f;
            }
            // r = 10 gives 12, raised to 16 segments (4 per arc); r = 2 gives 4 + 2 × 2 = 8,
            // raised to 12.
            int segmentCount = 4 + 2 * (int)Math.Sqrt(2.0 * radius);
            segmentCount = segmentCount + 4 - segmentCount % 4;
            int arcSegments = segmentCount / 4;
            Vector2 radiusVector = new Vector2(radius, 0f);
            Matrix rotation = Matrix.Identity;
            Vector2[] circle = new Vector2[segmentCount];
            for (int i = 0; i < segmentCount; i++)
            {
                circle[i] = Vector2.TransformCoordinate(radiusVector, rotation);
                rotation = Matrix.RotationZ((i + 1) * 2f * (float)Math.PI / segmentCount);
            }
            int arcPointCount = arcSegments + 1;
            Vector2[] arcBottomRight = new Vector2[arcPointCount];
            Array.Copy(circle, 0, arcBottomRight, 0, arcPointCount);
            Vector2[] arcBottomLeft = new Vector2[arcPointCount];
            Array.Copy(circle, arcSegments, arcBottomLeft, 0, arcPointCount);
            Vector2[] arcTopLeft = new Vector2[arcPointCount];
            Array.Copy(circle, 2 * arcSegments, arcTopLeft, 0, arcPointCount);
            Vector2[] arcTopRight = new Vector2[arcPointCount];
            // The top-right arc wraps around to ring point 0.
            Array.Copy(circle, 3 * arcSegments, arcTopRight, 0, arcPointCount - 1);
            arcTopRight[arcSegments] = circle[0];
            Vector2 leftEdgeTop;
            leftEdgeTop.X = 0f;
            leftEdgeTop.Y = radius;
            Vector2 leftEdgeBottom;
            leftEdgeBottom.X = 0f;
            leftEdgeBottom.Y = m_renderSize0.Height - radius;
            Vector2 rightEdgeTop;
            rightEdgeTop.X = m_renderSize0.Width;
            rightEdgeTop.Y = radius;
            Vector2 rightEdgeBottom;
            rightEdgeBottom.X = m_renderSize0.Width;
            rightEdgeBottom.Y = m_renderSize0.Height - radius;
            Vector2 topEdgeLeft;
            topEdgeLeft.X = radius;
            topEdgeLeft.Y = 0f;
            Vector2 topLeftCenter;
            topLeftCenter.X = radius;
            topLeftCenter.Y = radius;
            Vector2 topEdgeRight;
            topEdgeRight.X = m_renderSize0.Width - radius;
            topEdgeRight.Y = 0f;
            Vector2 topRightCenter;
            topRightCenter.X = m_renderSize0.Width - radius;
            topRightCenter.Y = radius;
            Vector2 bottomLeftCenter;
            bottomLeftCenter.X = radius;
            bottomLeftCenter.Y = m_renderSize0.Height - radius;
            Vector2 bottomEdgeLeft;
            bottomEdgeLeft.X = radius;
            bottomEdgeLeft.Y = m_renderSize0.Height;
            Vector2 bottomRightCenter;
            bottomRightCenter.X = m_renderSize0.Width - radius;
            bottomRightCenter.Y = m_renderSize0.Height - radius;
            Vector2 bottomEdgeRight;
            bottomEdgeRight.X = m_renderSize0.Width - radius;
            bottomEdgeRight.Y = m_renderSize0.Height;
            Matrix cornerTransform = Matrix.Translation(radius, radius, 0f) * transform;
            Vector2.TransformCoordinate(arcTopLeft, ref cornerTransform, arcTopLeft);
            cornerTransform = Matrix.Translation(radius, m_renderSize0.Height - radius, 0f) * transform;
            Vector2.TransformCoordinate(arcBottomLeft, ref cornerTransform, arcBottomLeft);
            cornerTransform = Matrix.Translation(m_renderSize0.Width - radius, m_renderSize0.Height - radius, 0f) * transform;
            Vector2.TransformCoordinate(arcBottomRight, ref cornerTransform, arcBottomRight);
            cornerTransform = Matrix.Translation(m_renderSize0.Width - radius, radius, 0f) * transform;
            Vector2.TransformCoordinate(arcTopRight, ref cornerTransform, arcTopRight);
            leftEdgeTop = Vector2.TransformCoordinate(leftEdgeTop, transform);
            leftEdgeBottom = Vector2.TransformCoordinate(leftEdgeBottom, transform);
            rightEdgeTop = Vector2.TransformCoordinate(rightEdgeTop, transform);
            rightEdgeBottom = Vector2.TransformCoordinate(rightEdgeBottom, transform);
            topEdgeLeft = Vector2.TransformCoordinate(topEdgeLeft, transform);
            topLeftCenter = Vector2.TransformCoordinate(topLeftCenter, transform);
            topEdgeRight = Vector2.TransformCoordinate(topEdgeRight, transform);
            topRightCenter = Vector2.TransformCoordinate(topRightCenter, transform);
            bottomLeftCenter = Vector2.TransformCoordinate(bottomLeftCenter, transform);
            bottomEdgeLeft = Vector2.TransformCoordinate(bottomEdgeLeft, transform);
            bottomRightCenter = Vector2.TransformCoordinate(bottomRightCenter, transform);
            bottomEdgeRight = Vector2.TransformCoordinate(bottomEdgeRight, transform);
            RD.PointFloat tipStart = default(RD.PointFloat);
            RD.PointFloat tipEnd = default(RD.PointFloat);
            bool onTopEdge = false;
            bool onBottomEdge = false;
            bool onLeftEdge = false;
            bool onRightEdge = false;
            bool onTopLeftArc = false;
            bool onTopRightArc = false;
            bool onBottomLeftArc = false;
            bool onBottomRightArc = false;
            // The tip search order matches BuildRoundedRectangle: the four straight edges, then
            // the four arcs.
            if (m_style == AnnotationStyle.RoundedCallout)
            {
                bool found = false;
                RD.PointFloat target = m_renderTarget0;
                if (!found)
                {
                    RD.PointFloat[] edge = new RD.PointFloat[2]
                    {
                            new RD.PointFloat(topEdgeLeft.X, topEdgeLeft.Y),
                            new RD.PointFloat(topEdgeRight.X, topEdgeRight.Y)
                    };
                    if (MathRoutines.kjldd(center, target, edge))
                    {
                        tipStart = edge[0];
                        tipEnd = edge[1];
                        found = true;
                        onTopEdge = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] edge = new RD.PointFloat[2]
                    {
                            new RD.PointFloat(bottomEdgeLeft.X, bottomEdgeLeft.Y),
                            new RD.PointFloat(bottomEdgeRight.X, bottomEdgeRight.Y)
                    };
                    if (MathRoutines.kjldd(center, target, edge))
                    {
                        tipStart = edge[0];
                        tipEnd = edge[1];
                        found = true;
                        onBottomEdge = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] edge = new RD.PointFloat[2]
                    {
                            new RD.PointFloat(leftEdgeTop.X, leftEdgeTop.Y),
                            new RD.PointFloat(leftEdgeBottom.X, leftEdgeBottom.Y)
                    };
                    if (MathRoutines.kjldd(center, target, edge))
                    {
                        tipStart = edge[0];
                        tipEnd = edge[1];
                        found = true;
                        onLeftEdge = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] edge = new RD.PointFloat[2]
                    {
                            new RD.PointFloat(rightEdgeTop.X, rightEdgeTop.Y),
                            new RD.PointFloat(rightEdgeBottom.X, rightEdgeBottom.Y)
                    };
                    if (MathRoutines.kjldd(center, target, edge))
                    {
                        tipStart = edge[0];
                        tipEnd = edge[1];
                        found = true;
                        onRightEdge = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] arc = tcxal.dlsui(arcTopLeft);
                    if (MathRoutines.kjldd(center, target, arc))
                    {
                        tipStart = arc[0];
                        tipEnd = arc[arcPointCount - 1];
                        found = true;
                        onTopLeftArc = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] arc = tcxal.dlsui(arcBottomLeft);
                    if (MathRoutines.kjldd(center, target, arc))
                    {
                        tipStart = arc[0];
                        tipEnd = arc[arcPointCount - 1];
                        found = true;
                        onBottomLeftArc = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] arc = tcxal.dlsui(arcTopRight);
                    if (MathRoutines.kjldd(center, target, arc))
                    {
                        tipStart = arc[0];
                        tipEnd = arc[arcPointCount - 1];
                        found = true;
                        onTopRightArc = true;
                    }
                }
                if (!found)
                {
                    RD.PointFloat[] arc = tcxal.dlsui(arcBottomRight);
                    if (MathRoutines.kjldd(center, target, arc))
                    {
                        tipStart = arc[0];
                        tipEnd = arc[arcPointCount - 1];
                        found = true;
                        onBottomRightArc = true;
                    }
                }
            }
            if (onBottomEdge || onLeftEdge || onTopEdge || onRightEdge)
            {
                RD.PointFloat quarter = ChartTools.cyjdq(tipStart, tipEnd, 0.25f);
                RD.PointFloat half = ChartTools.cyjdq(tipStart, tipEnd, 0.5f);
                RD.PointFloat threeQuarters = ChartTools.cyjdq(tipStart, tipEnd, 0.75f);
                float distanceToQuarter = (m_renderTarget0.X - quarter.X) * (m_renderTarget0.X - quarter.X) + (m_renderTarget0.Y - quarter.Y) * (m_renderTarget0.Y - quarter.Y);
                float distanceToThreeQuarters = (m_renderTarget0.X - threeQuarters.X) * (m_renderTarget0.X - threeQuarters.X) + (m_renderTarget0.Y - threeQuarters.Y) * (m_renderTarget0.Y - threeQuarters.Y);
                if (distanceToQuarter < distanceToThreeQuarters)
                {
                    tipStart = quarter;
                    tipEnd = half;
                }
                else
                {
                    tipStart = half;
                    tipEnd = threeQuarters;
                }
            }
            // Same triangle counting as BuildRoundedRectangle.
            int triangleCount = segmentCount + 6;
            if (onBottomLeftArc || onBottomRightArc || onTopLeftArc || onTopRightArc)
            {
                triangleCount = segmentCount * 3 / 4 + 2 + 6;
            }
            else if (onBottomEdge || onLeftEdge || onTopEdge || onRightEdge)
            {
                triangleCount = segmentCount + 6 + 1;
            }
            int fillPointCount = triangleCount * 3;
            RD.PointFloat[] fillPoints = new RD.PointFloat[fillPointCount];
            int index = 0;
            if (onTopLeftArc)
            {
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
                fillPoints[index].X = topLeftCenter.X;
                fillPoints[index++].Y = topLeftCenter.Y;
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = m_renderTarget0.X;
                fillPoints[index++].Y = m_renderTarget0.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
            }
            else
            {
                for (int i = 0; i < arcSegments; i++)
                {
                    fillPoints[index].X = arcTopLeft[i].X;
                    fillPoints[index++].Y = arcTopLeft[i].Y;
                    fillPoints[index].X = arcTopLeft[i + 1].X;
                    fillPoints[index++].Y = arcTopLeft[i + 1].Y;
                    fillPoints[index].X = topLeftCenter.X;
                    fillPoints[index++].Y = topLeftCenter.Y;
                }
            }
            if (onBottomLeftArc)
            {
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
                fillPoints[index].X = bottomLeftCenter.X;
                fillPoints[index++].Y = bottomLeftCenter.Y;
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = m_renderTarget0.X;
                fillPoints[index++].Y = m_renderTarget0.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
            }
            else
            {
                for (int i = 0; i < arcSegments; i++)
                {
                    fillPoints[index].X = arcBottomLeft[i].X;
                    fillPoints[index++].Y = arcBottomLeft[i].Y;
                    fillPoints[index].X = arcBottomLeft[i + 1].X;
                    fillPoints[index++].Y = arcBottomLeft[i + 1].Y;
                    fillPoints[index].X = bottomLeftCenter.X;
                    fillPoints[index++].Y = bottomLeftCenter.Y;
                }
            }
            if (onBottomRightArc)
            {
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
                fillPoints[index].X = bottomRightCenter.X;
                fillPoints[index++].Y = bottomRightCenter.Y;
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = m_renderTarget0.X;
                fillPoints[index++].Y = m_renderTarget0.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
            }
            else
            {
                for (int i = 0; i < arcSegments; i++)
                {
                    fillPoints[index].X = arcBottomRight[i].X;
                    fillPoints[index++].Y = arcBottomRight[i].Y;
                    fillPoints[index].X = arcBottomRight[i + 1].X;
                    fillPoints[index++].Y = arcBottomRight[i + 1].Y;
                    fillPoints[index].X = bottomRightCenter.X;
                    fillPoints[index++].Y = bottomRightCenter.Y;
                }
            }
            if (onTopRightArc)
            {
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
                fillPoints[index].X = topRightCenter.X;
                fillPoints[index++].Y = topRightCenter.Y;
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = m_renderTarget0.X;
                fillPoints[index++].Y = m_renderTarget0.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
            }
            else
            {
                for (int i = 0; i < arcSegments; i++)
                {
                    fillPoints[index].X = arcTopRight[i].X;
                    fillPoints[index++].Y = arcTopRight[i].Y;
                    fillPoints[index].X = arcTopRight[i + 1].X;
                    fillPoints[index++].Y = arcTopRight[i + 1].Y;
                    fillPoints[index].X = topRightCenter.X;
                    fillPoints[index++].Y = topRightCenter.Y;
                }
            }
            // Bands here use the corner circle centers as inner vertices: the top strip x r..W −
            // r, y 0..r, the bottom strip y H − r..H, and the full-width middle strip y r..H − r.
            fillPoints[index].X = topEdgeLeft.X;
            fillPoints[index++].Y = topEdgeLeft.Y;
            fillPoints[index].X = topRightCenter.X;
            fillPoints[index++].Y = topRightCenter.Y;
            fillPoints[index].X = topLeftCenter.X;
            fillPoints[index++].Y = topLeftCenter.Y;
            fillPoints[index].X = topEdgeLeft.X;
            fillPoints[index++].Y = topEdgeLeft.Y;
            fillPoints[index].X = topEdgeRight.X;
            fillPoints[index++].Y = topEdgeRight.Y;
            fillPoints[index].X = topRightCenter.X;
            fillPoints[index++].Y = topRightCenter.Y;
            fillPoints[index].X = bottomLeftCenter.X;
            fillPoints[index++].Y = bottomLeftCenter.Y;
            fillPoints[index].X = bottomEdgeRight.X;
            fillPoints[index++].Y = bottomEdgeRight.Y;
            fillPoints[index].X = bottomEdgeLeft.X;
            fillPoints[index++].Y = bottomEdgeLeft.Y;
            fillPoints[index].X = bottomLeftCenter.X;
            fillPoints[index++].Y = bottomLeftCenter.Y;
            fillPoints[index].X = bottomRightCenter.X;
            fillPoints[index++].Y = bottomRightCenter.Y;
            fillPoints[index].X = bottomEdgeRight.X;
            fillPoints[index++].Y = bottomEdgeRight.Y;
            fillPoints[index].X = leftEdgeTop.X;
            fillPoints[index++].Y = leftEdgeTop.Y;
            fillPoints[index].X = rightEdgeBottom.X;
            fillPoints[index++].Y = rightEdgeBottom.Y;
            fillPoints[index].X = leftEdgeBottom.X;
            fillPoints[index++].Y = leftEdgeBottom.Y;
            fillPoints[index].X = leftEdgeTop.X;
            fillPoints[index++].Y = leftEdgeTop.Y;
            fillPoints[index].X = rightEdgeTop.X;
            fillPoints[index++].Y = rightEdgeTop.Y;
            fillPoints[index].X = rightEdgeBottom.X;
            fillPoints[index++].Y = rightEdgeBottom.Y;
            if (onTopEdge)
            {
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = m_renderTarget0.X;
                fillPoints[index++].Y = m_renderTarget0.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
            }
            else if (onLeftEdge)
            {
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
                fillPoints[index].X = m_renderTarget0.X;
                fillPoints[index++].Y = m_renderTarget0.Y;
            }
            else if (onBottomEdge)
            {
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
                fillPoints[index].X = m_renderTarget0.X;
                fillPoints[index++].Y = m_renderTarget0.Y;
            }
            else if (onRightEdge)
            {
                fillPoints[index].X = tipStart.X;
                fillPoints[index++].Y = tipStart.Y;
                fillPoints[index].X = m_renderTarget0.X;
                fillPoints[index++].Y = m_renderTarget0.Y;
                fillPoints[index].X = tipEnd.X;
                fillPoints[index++].Y = tipEnd.Y;
            }
            if (index != fillPointCount)
            {
                Array.Resize(ref fillPoints, index);
            }
            tcwpc fillRenderable = null;
            nvjeq.oapkn.atqex(ref fillRenderable, fillPoints, ColorRD.FromArgb(m_fillColor), false);
            fill = fillRenderable as tcwxg;
            if (m_bBorderVisible)
            {
                // Same border point counts as BuildRoundedRectangle; here the list is built only
                // while the border is visible.
                int borderPointCount = 8 + 4 * (arcSegments - 1) + 1;
                if (onBottomLeftArc || onBottomRightArc || onTopLeftArc || onTopRightArc)
                {
                    borderPointCount = 3 * (arcSegments + 1) + 3 + 1;
                }
                else if (onBottomEdge || onLeftEdge || onTopEdge || onRightEdge)
                {
                    borderPointCount = 4 * (arcSegments + 1) + 3 + 1;
                }
                RD.PointFloat[] borderPoints = new RD.PointFloat[borderPointCount];
                int borderIndex = 0;
                if (onTopLeftArc)
                {
                    borderPoints[borderIndex].X = tipStart.X;
                    borderPoints[borderIndex++].Y = tipStart.Y;
                    borderPoints[borderIndex].X = m_renderTarget0.X;
                    borderPoints[borderIndex++].Y = m_renderTarget0.Y;
                    borderPoints[borderIndex].X = tipEnd.X;
                    borderPoints[borderIndex++].Y = tipEnd.Y;
                }
                else
                {
                    for (int i = 0; i < arcPointCount; i++)
                    {
                        borderPoints[borderIndex].X = arcTopLeft[i].X;
                        borderPoints[borderIndex++].Y = arcTopLeft[i].Y;
                    }
                }
                if (onTopEdge)
                {
                    borderPoints[borderIndex].X = tipStart.X;
                    borderPoints[borderIndex++].Y = tipStart.Y;
                    borderPoints[borderIndex].X = m_renderTarget0.X;
                    borderPoints[borderIndex++].Y = m_renderTarget0.Y;
                    borderPoints[borderIndex].X = tipEnd.X;
                    borderPoints[borderIndex++].Y = tipEnd.Y;
                }
                if (onTopRightArc)
                {
                    borderPoints[borderIndex].X = tipStart.X;
                    borderPoints[borderIndex++].Y = tipStart.Y;
                    borderPoints[borderIndex].X = m_renderTarget0.X;
                    borderPoints[borderIndex++].Y = m_renderTarget0.Y;
                    borderPoints[borderIndex].X = tipEnd.X;
                    borderPoints[borderIndex++].Y = tipEnd.Y;
                }
                else
                {
                    for (int i = 0; i < arcPointCount; i++)
                    {
                        borderPoints[borderIndex].X = arcTopRight[i].X;
                        borderPoints[borderIndex++].Y = arcTopRight[i].Y;
                    }
                }
                if (onRightEdge)
                {
                    borderPoints[borderIndex].X = tipStart.X;
                    borderPoints[borderIndex++].Y = tipStart.Y;
                    borderPoints[borderIndex].X = m_renderTarget0.X;
                    borderPoints[borderIndex++].Y = m_renderTarget0.Y;
                    borderPoints[borderIndex].X = tipEnd.X;
                    borderPoints[borderIndex++].Y = tipEnd.Y;
                }
                if (onBottomRightArc)
                {
                    borderPoints[borderIndex].X = tipStart.X;
                    borderPoints[borderIndex++].Y = tipStart.Y;
                    borderPoints[borderIndex].X = m_renderTarget0.X;
                    borderPoints[borderIndex++].Y = m_renderTarget0.Y;
                    borderPoints[borderIndex].X = tipEnd.X;
                    borderPoints[borderIndex++].Y = tipEnd.Y;
                }
                else
                {
                    for (int i = 0; i < arcPointCount; i++)
                    {
                        borderPoints[borderIndex].X = arcBottomRight[i].X;
                        borderPoints[borderIndex++].Y = arcBottomRight[i].Y;
                    }
                }
                if (onBottomEdge)
                {
                    borderPoints[borderIndex].X = tipEnd.X;
                    borderPoints[borderIndex++].Y = tipEnd.Y;
                    borderPoints[borderIndex].X = m_renderTarget0.X;
                    borderPoints[borderIndex++].Y = m_renderTarget0.Y;
                    borderPoints[borderIndex].X = tipStart.X;
                    borderPoints[borderIndex++].Y = tipStart.Y;
                }
                if (onBottomLeftArc)
                {
                    borderPoints[borderIndex].X = tipStart.X;
                    borderPoints[borderIndex++].Y = tipStart.Y;
                    borderPoints[borderIndex].X = m_renderTarget0.X;
                    borderPoints[borderIndex++].Y = m_renderTarget0.Y;
                    borderPoints[borderIndex].X = tipEnd.X;
                    borderPoints[borderIndex++].Y = tipEnd.Y;
                }
                else
                {
                    for (int i = 0; i < arcPointCount; i++)
                    {
                        borderPoints[borderIndex].X = arcBottomLeft[i].X;
                        borderPoints[borderIndex++].Y = arcBottomLeft[i].Y;
                    }
                }
                if (onLeftEdge)
                {
                    borderPoints[borderIndex].X = tipEnd.X;
                    borderPoints[borderIndex++].Y = tipEnd.Y;
                    borderPoints[borderIndex].X = m_renderTarget0.X;
                    borderPoints[borderIndex++].Y = m_renderTarget0.Y;
                    borderPoints[borderIndex].X = tipStart.X;
                    borderPoints[borderIndex++].Y = tipStart.Y;
                }
                borderPoints[borderIndex].X = borderPoints[0].X;
                borderPoints[borderIndex++].Y = borderPoints[0].Y;
                border = nvjeq.oapkn.atqef(borderPoints, false, m_lineStyleBorder, true);
            }
        }


        /// <summary>
        /// Ellipse as in BuildEllipse, sized by m_renderSize0, with the points transformed in
        /// place.
        /// </summary>
        private void BuildAltEllipse(Matrix transform, RD.PointFloat center, Vector2[] corners, out tcwxg fill, out tcwxg border)
        {
            fill = null;
            border = null;
            if (nvjeq == null || nvjeq.oapkn == null)
            {
                return;
            }
            double maxDimension = m_renderSize0.Width;
            if (m_renderSize0.Height > maxDimension)
            {
                maxDimension = m_renderSize0.Height;
            }
            int pointCount = 4 + 2 * (int)Math.Sqrt(2.0 * maxDimension);
            Vector2 unitRadius = new Vector2(0.5f, 0f);
            Matrix rotation = Matrix.Identity;
            Vector2[] ellipse = new Vector2[pointCount];
            for (int i = 0; i < pointCount; i++)
            {
                ellipse[i] = Vector2.TransformCoordinate(unitRadius, rotation);
                rotation = Matrix.RotationZ((i + 1) * 2f * (float)Math.PI / pointCount);
            }
            Matrix scaling = Matrix.Scaling(m_renderSize0.Width, m_renderSize0.Height, 1f);
            Matrix centering = Matrix.Translation(m_renderSize0.Width / 2f, m_renderSize0.Height / 2f, 0f);
            Matrix ellipseTransform = scaling * centering * transform;
            Vector2.TransformCoordinate(ellipse, ref ellipseTransform, ellipse);
            int fillPointCount = pointCount * 3;
            RD.PointFloat[] fillPoints = new RD.PointFloat[fillPointCount];
            int index = 0;
            for (int j = 0; j < pointCount; j++)
            {
                if (j >= pointCount - 1)
                {
                    fillPoints[index].X = ellipse[j].X;
                    fillPoints[index++].Y = ellipse[j].Y;
                    fillPoints[index].X = ellipse[0].X;
                    fillPoints[index++].Y = ellipse[0].Y;
                    fillPoints[index].X = center.X;
                    fillPoints[index++].Y = center.Y;
                }
                else
                {
                    fillPoints[index].X = ellipse[j].X;
                    fillPoints[index++].Y = ellipse[j].Y;
                    fillPoints[index].X = ellipse[j + 1].X;
                    fillPoints[index++].Y = ellipse[j + 1].Y;
                    fillPoints[index].X = center.X;
                    fillPoints[index++].Y = center.Y;
                }
            }
            if (index != fillPointCount)
            {
                Array.Resize(ref fillPoints, index);
            }
            tcwpc fillRenderable = null;
            nvjeq.oapkn.atqex(ref fillRenderable, fillPoints, ColorRD.FromArgb(m_fillColor), false);
            fill = fillRenderable as tcwxg;
            if (m_bBorderVisible)
            {
                RD.PointFloat[] borderPoints = new RD.PointFloat[pointCount + 1];
                int borderIndex = 0;
                for (int k = 0; k < pointCount; k++)
                {
                    borderPoints[borderIndex].X = ellipse[k].X;
                    borderPoints[borderIndex++].Y = ellipse[k].Y;
                }
                borderPoints[borderIndex].X = ellipse[0].X;
                borderPoints[borderIndex++].Y = ellipse[0].Y;
                border = nvjeq.oapkn.atqef(borderPoints, false, m_lineStyleBorder, true);
            }
        }


        /// <summary>
        /// Triangle as in BuildTriangle: top corners plus the bottom midpoint, built through oapkn.
        /// </summary>
        private void BuildAltTriangle(Matrix transform, RD.PointFloat center, Vector2[] corners, out tcwxg fill, out tcwxg border)
        {
            fill = null;
            border = null;
            if (nvjeq == null || nvjeq.oapkn == null)
            {
                return;
            }
            RD.PointFloat[] trianglePoints = new RD.PointFloat[3];
            trianglePoints[0].X = corners[0].X;
            trianglePoints[0].Y = corners[0].Y;
            trianglePoints[1].X = corners[1].X;
            trianglePoints[1].Y = corners[1].Y;
            trianglePoints[2].X = (corners[2].X + corners[3].X) / 2f;
            trianglePoints[2].Y = (corners[2].Y + corners[3].Y) / 2f;
            RD.PointFloat[] fillPoints = new RD.PointFloat[3];
            fillPoints[0].X = trianglePoints[0].X;
            fillPoints[0].Y = trianglePoints[0].Y;
            fillPoints[1].X = trianglePoints[1].X;
            fillPoints[1].Y = trianglePoints[1].Y;
            fillPoints[2].X = trianglePoints[2].X;
            fillPoints[2].Y = trianglePoints[2].Y;
            tcwpc fillRenderable = null;
            nvjeq.oapkn.atqex(ref fillRenderable, fillPoints, ColorRD.FromArgb(m_fillColor), false);
            fill = fillRenderable as tcwxg;
            if (m_bBorderVisible)
            {
                RD.PointFloat[] borderPoints = new RD.PointFloat[4];
                int index = 0;
                for (int i = 0; i < 3; i++)
                {
                    borderPoints[index].X = trianglePoints[i].X;
                    borderPoints[index++].Y = trianglePoints[i].Y;
                }
                borderPoints[index].X = trianglePoints[0].X;
                borderPoints[index++].Y = trianglePoints[0].Y;
                border = nvjeq.oapkn.atqef(borderPoints, false, m_lineStyleBorder, true);
            }
        }


        /// <summary>
        /// Creates nib markers through nvjeq.m_rd.mcrnb, each at one point with a tcwus style; a
        /// nib whose Allow flag is off stays null. All nib sizes scale with the nib style's
        /// m_dSizeFactor.
        /// </summary>
        internal void BuildNibs(Vector2[] corners, RD.PointFloat renderLocation, RD.PointFloat renderTarget, out tcwpc[] resizeNibs, out tcwpc rotateNib, out tcwpc anchorNib, out tcwpc targetNib)
        {
            resizeNibs = null;
            rotateNib = null;
            anchorNib = null;
            targetNib = null;
            if (nvjeq == null || nvjeq.m_rd == null)
            {
                return;
            }
            IRenderingEngine engine = nvjeq.m_rd;
            RD.PointFloat topMiddle;
            topMiddle.X = (corners[0].X + corners[1].X) / 2f;
            topMiddle.Y = (corners[0].Y + corners[1].Y) / 2f;
            RD.PointFloat leftMiddle;
            leftMiddle.X = (corners[0].X + corners[2].X) / 2f;
            leftMiddle.Y = (corners[0].Y + corners[2].Y) / 2f;
            RD.PointFloat rightMiddle;
            rightMiddle.X = (corners[1].X + corners[3].X) / 2f;
            rightMiddle.Y = (corners[1].Y + corners[3].Y) / 2f;
            RD.PointFloat bottomMiddle;
            bottomMiddle.X = (corners[2].X + corners[3].X) / 2f;
            bottomMiddle.Y = (corners[2].Y + corners[3].Y) / 2f;
            // Colors from the nib color: the glow keeps it as is, colorBack halves each channel
            // and colorBack2 divides each by ten, both with the style's alpha. For (200, 100, 50)
            // that gives (100, 50, 25) and (20, 10, 5).
            ColorRD glowColor = m_nibStyle.nvjes;
            ColorRD colorBack = new ColorRD((byte)m_nibStyle.m_iAlpha, (byte)(m_nibStyle.nvjes.R / 2), (byte)(m_nibStyle.nvjes.G / 2), (byte)(m_nibStyle.nvjes.B / 2));
            ColorRD colorBack2 = new ColorRD((byte)m_nibStyle.m_iAlpha, (byte)(m_nibStyle.nvjes.R / 10), (byte)(m_nibStyle.nvjes.G / 10), (byte)(m_nibStyle.nvjes.B / 10));
            if (m_bAllowResizeByMouse)
            {
                // Eight resize nibs: 0–3 at the corners, 4–7 at the top, right, bottom and left
                // midpoints; ycjuo's resize switch relies on this order.
                resizeNibs = new tcwpc[8];
                RD.PointFloat[] cornerPoints = new RD.PointFloat[4];
                for (int i = 0; i < 4; i++)
                {
                    cornerPoints[i].X = corners[i].X;
                    cornerPoints[i].Y = corners[i].Y;
                }
                float width = (float)(7.0 * m_nibStyle.m_dSizeFactor);
                float height = (float)(7.0 * m_nibStyle.m_dSizeFactor);
                // Corner nibs measure 7 × 7 times the size factor and are turned by the shape
                // angle plus 45°; edge nibs use the plain angle.
                tcwus cornerNibStyle = new tcwus(tcwtb.hkfhd, width, height, glowColor.vhurj(), colorBack2.vhurj(), ColorRD.Transparent.vhurj(), colorBack.vhurj(), 1f, (float)m_dAngle + 45f, 1f);
                for (int i = 0; i < 4; i++)
                {
                    engine.mcrnb(ref resizeNibs[i], new RD.PointFloat[1] { cornerPoints[i] }, cornerNibStyle, false, false, null, PointColoringTarget.Off);
                }
                tcwus edgeNibStyle = new tcwus(tcwtb.hkfhd, width, height, glowColor.vhurj(), colorBack2.vhurj(), ColorRD.Transparent.vhurj(), colorBack.vhurj(), 1f, (float)m_dAngle, 1f);
                engine.mcrnb(ref resizeNibs[4], new RD.PointFloat[1] { topMiddle }, edgeNibStyle, false, false, null, PointColoringTarget.Off);
                engine.mcrnb(ref resizeNibs[5], new RD.PointFloat[1] { rightMiddle }, edgeNibStyle, false, false, null, PointColoringTarget.Off);
                engine.mcrnb(ref resizeNibs[6], new RD.PointFloat[1] { bottomMiddle }, edgeNibStyle, false, false, null, PointColoringTarget.Off);
                engine.mcrnb(ref resizeNibs[7], new RD.PointFloat[1] { leftMiddle }, edgeNibStyle, false, false, null, PointColoringTarget.Off);
            }
            if (m_bAllowRotateByMouse)
            {
                // Rotate nib, 12 × 14 times the size factor, on the top midpoint, the same point
                // as resize nib 4.
                float width2 = (float)(12.0 * m_nibStyle.m_dSizeFactor);
                float height2 = (float)(14.0 * m_nibStyle.m_dSizeFactor);
                tcwus rotateNibStyle = new tcwus(tcwtb.hkfhg, width2, height2, glowColor.vhurj(), colorBack2.vhurj(), colorBack2.vhurj(), colorBack2.vhurj(), 1f, (float)m_dAngle, 1f);
                engine.mcrnb(ref rotateNib, new RD.PointFloat[1] { topMiddle }, rotateNibStyle, false, false, null, PointColoringTarget.Off);
            }
            if (m_bAllowAnchorAdjustByMouse)
            {
                // Anchor nib, 13 × 13 times the size factor, at the render location.
                float width3 = (float)(13.0 * m_nibStyle.m_dSizeFactor);
                float height3 = (float)(13.0 * m_nibStyle.m_dSizeFactor);
                tcwus anchorNibStyle = new tcwus(tcwtb.hkfhf, width3, height3, glowColor.vhurj(), colorBack2.vhurj(), ColorRD.Transparent.vhurj(), colorBack.vhurj(), 1f, (float)m_dAngle, 1f);
                engine.mcrnb(ref anchorNib, new RD.PointFloat[1] { new RD.PointFloat(renderLocation.X, renderLocation.Y) }, anchorNibStyle, false, false, null, PointColoringTarget.Off);
            }
            if (m_bAllowTargetMoveByMouse)
            {
                // Target nib, 11 × 11 times the size factor, unrotated, with 3 as its last style
                // value where the others use 1.
                float width4 = (float)(11.0 * m_nibStyle.m_dSizeFactor);
                float height4 = (float)(11.0 * m_nibStyle.m_dSizeFactor);
                tcwus targetNibStyle = new tcwus(tcwtb.hkfhi, width4, height4, glowColor.vhurj(), colorBack2.vhurj(), ColorRD.Transparent.vhurj(), colorBack.vhurj(), 1f, 0f, 3f);
                engine.mcrnb(ref targetNib, new RD.PointFloat[1] { new RD.PointFloat(renderTarget.X, renderTarget.Y) }, targetNibStyle, false, false, null, PointColoringTarget.Off);
            }
        }


        /// <summary>
        /// Pointer handler. It returns false when hidden, when interaction is off, or without
        /// nvjeq. Otherwise the base handles generic state first; then, depending on interaction
        /// state nvjff and the drag mode, it starts or continues anchor adjust, resize, rotate,
        /// target move or body move. Snapshots taken while Selecting are the reference for all
        /// drags, so each move is computed from the start state rather than added up.
        /// </summary>
        internal override bool ycjuo(UserInteractiveDeviceEventArgs evArgs, UserInteractiveDeviceEventType eventType, tcwxv mouseButton, bool validateOnly, bool allowInteraction, bool isSnappingInProgress)
        {
            // The prior hit is kept to detect a hover change further down.
            NibHit previousNibHit = m_nibHit;
            m_nibHit = NibHit.None;
            if (!m_bVisible || !m_bUserInteraction)
            {
                return false;
            }
            if (nvjeq == null)
            {
                return false;
            }
            Double2 mousePosition = nvjeq.oapef;
            float mouseX = (float)mousePosition.X;
            float mouseY = (float)mousePosition.Y;
            // Page under the pointer. The base version always returns 0; derived classes may
            // return −1, which blocks the drags below.
            int sweepPageIndex = DetectPositionOverSweepPageIndex((int)mouseX);
            // Base handling runs with the button tcwxv.qyuqp rather than mouseButton.
            bool handled = base.ycjuo(evArgs, eventType, tcwxv.qyuqp, validateOnly, allowInteraction, isSnappingInProgress);
            // snapModifier is the tcwxw.rbjmq bit of nvjeq.qbtxg(). It switches rotation to 15°
            // steps and resizing to aspect-keeping or symmetric mode.
            bool snapModifier = (nvjeq.qbtxg() & tcwxw.rbjmq) != 0;
            bool primaryPressed = evArgs.IsButtonPressed(UserInteractiveDeviceButton.Primary);
            bool buttonsDown = evArgs.mymlq();
            // In any of the four OtherUserInteractiveDeviceButton states the event counts as
            // handled and the annotation is left unchanged.
            if (nvjff == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonOpen || nvjff == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonRelease || nvjff == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelected || nvjff == UserInteractiveObject.InteractionState.OtherUserInteractiveDeviceButtonSelecting)
            {
                return true;
            }
            // limited is true for an AnnotationXY with m_bLimitInsideGraphMargins during allowed
            // interaction; it skips every annotation-specific step below.
            bool limited = false;
            if (this is AnnotationXY && ((AnnotationXY)this).m_bLimitInsideGraphMargins && allowInteraction)
            {
                limited = true;
            }
            // Screen location and relative offset at button down, the base values for screen and
            // relative drags.
            if (eventType == UserInteractiveDeviceEventType.ButtonDown && !limited)
            {
                m_locationScreenOnButtonDown.X = (float)m_pnLocationScreenCoords.m_dX;
                m_locationScreenOnButtonDown.Y = (float)m_pnLocationScreenCoords.m_dY;
                m_relativeOffsetOnButtonDown.X = (float)m_pnLocationRelativeOffset.m_dX;
                m_relativeOffsetOnButtonDown.Y = (float)m_pnLocationRelativeOffset.m_dY;
            }
            // A click on a Selected or IdleOver annotation selects it when resize, rotate or
            // anchor adjust is allowed; a click in ContextMenuSelecting deselects it. Both call
            // FreeDrawData(ookmj), which marks page 0 dirty.
            if (eventType == UserInteractiveDeviceEventType.ButtonClicked && !limited)
            {
                if (nvjff == UserInteractiveObject.InteractionState.Selected || nvjff == UserInteractiveObject.InteractionState.IdleOver)
                {
                    if (m_bAllowResizeByMouse || m_bAllowRotateByMouse || m_bAllowAnchorAdjustByMouse)
                    {
                        nvjfi = true;
                        handled = true;
                        nvjfh = true;
                        FreeDrawData(tcwyb.ookmj);
                    }
                }
                if (nvjff == UserInteractiveObject.InteractionState.ContextMenuSelecting)
                {
                    nvjfi = false;
                    handled = true;
                    nvjfh = true;
                    FreeDrawData(tcwyb.ookmj);
                }
                return handled;
            }
            // Entering Selecting captures the pointer, offset and anchor, plus the page's corners,
            // size, location, center and target.
            if (nvjff == UserInteractiveObject.InteractionState.Selecting && !limited)
            {
                m_buttonDownPosition.X = mouseX;
                m_buttonDownPosition.Y = mouseY;
                m_relativeOffsetOnButtonDown.Y = (float)m_pnLocationRelativeOffset.m_dY;
                m_relativeOffsetOnButtonDown.X = (float)m_pnLocationRelativeOffset.m_dX;
                m_anchorOnButtonDown.X = (float)m_pnAnchor.m_dX;
                m_anchorOnButtonDown.Y = (float)m_pnAnchor.m_dY;
                ResetWheelState();
                if (sweepPageIndex == 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        m_cornersOnButtonDown0[i] = m_corners0[i];
                    }
                    m_sizeOnButtonDown0 = m_renderSize0;
                    m_locationOnButtonDown0 = m_renderLocation0;
                    m_centerOnButtonDown0 = m_renderCenter0;
                    m_targetOnButtonDown0.X = m_renderTarget0.X;
                    m_targetOnButtonDown0.Y = m_renderTarget0.Y;
                }
                else if (sweepPageIndex == 1)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        m_cornersOnButtonDown1[i] = m_corners1[i];
                    }
                    m_sizeOnButtonDown1 = m_renderSize1;
                    m_locationOnButtonDown1 = m_renderLocation1;
                    m_centerOnButtonDown1 = m_renderCenter1;
                    m_targetOnButtonDown1.X = m_renderTarget1.X;
                    m_targetOnButtonDown1.Y = m_renderTarget1.Y;
                }
            }
            // nvjfi is the value behind Selected; nib interaction happens only on a selected
            // annotation.
            if (nvjfi)
            {
                handled = true;
                // corners defaults to page 0's snapshot, which also applies for page −1.
                RD.PointFloat[] corners = m_cornersOnButtonDown0;
                if (sweepPageIndex == 0)
                {
                    corners = m_cornersOnButtonDown0;
                }
                else if (sweepPageIndex == 1)
                {
                    corners = m_cornersOnButtonDown1;
                }
                if (nvjff == UserInteractiveObject.InteractionState.Selecting && !limited)
                {
                    // Anchor nib: switch to anchor adjust and return at once.
                    if (NibHit.Anchor == m_nibHit)
                    {
                        m_dragMode = DragMode.AnchorAdjust;
                        if (!validateOnly)
                        {
                            SetChartCursor(MouseCursors.Hand);
                        }
                        return true;
                    }
                    if (NibHit.Resize == m_nibHit)
                    {
                        if (!validateOnly)
                        {
                            SetChartCursor(MouseCursors.SizeAll);
                        }
                        // The base HandleUserOverResizeNib sets Resize mode and state; derived
                        // classes may do more.
                        HandleUserOverResizeNib();
                    }
                    else if (NibHit.Rotate == m_nibHit)
                    {
                        // Rotate start. The pointer angle is measured around the render location
                        // with Y flipped upward (location Y minus pointer Y), so Atan2 gives a
                        // counterclockwise angle matching the screen rotation of the shape.
                        m_dragMode = DragMode.Rotate;
                        m_dAngleOnButtonDown = m_dAngle;
                        double dx = 0.0;
                        double dy = 0.0;
                        if (sweepPageIndex == 0)
                        {
                            dx = mouseX - m_renderLocation0.X;
                            dy = m_renderLocation0.Y - mouseY;
                        }
                        else if (sweepPageIndex == 1)
                        {
                            dx = mouseX - m_renderLocation1.X;
                            dy = m_renderLocation1.Y - mouseY;
                        }
                        double length = Math.Sqrt(dx * dx + dy * dy);
                        dx /= length;
                        dy /= length;
                        m_rotateStartMouseAngle = Math.Atan2(dy, dx);
                        m_rotateStartAngle = m_dAngle;
                        if (!validateOnly)
                        {
                            SetChartCursor(MouseCursors.Rotate);
                        }
                        nvjff = UserInteractiveObject.InteractionState.Rotate;
                    }
                    else if (NibHit.Target == m_nibHit)
                    {
                        HandleUserOverTargetNib();
                    }
                }
                // Hovering onto a different nib without buttons sets nvjfh and returns as handled.
                if (eventType == UserInteractiveDeviceEventType.Moved && !buttonsDown && !limited && previousNibHit != m_nibHit)
                {
                    nvjfh = true;
                    return true;
                }
                // Drags need the primary button and a known page.
                if (eventType == UserInteractiveDeviceEventType.Moved && primaryPressed && sweepPageIndex != -1 && !limited)
                {
                    RD.PointFloat locationOnButtonDown = default(RD.PointFloat);
                    RD.PointFloat targetOnButtonDown = default(RD.PointFloat);
                    RD.PointFloat centerOnButtonDown = default(RD.PointFloat);
                    if (sweepPageIndex == 0)
                    {
                        locationOnButtonDown = m_locationOnButtonDown0;
                        targetOnButtonDown = m_targetOnButtonDown0;
                        centerOnButtonDown = m_centerOnButtonDown0;
                    }
                    else if (sweepPageIndex == 1)
                    {
                        locationOnButtonDown = m_locationOnButtonDown1;
                        targetOnButtonDown = m_targetOnButtonDown1;
                        centerOnButtonDown = m_centerOnButtonDown1;
                    }
                    if (m_dragMode == DragMode.Rotate)
                    {
                        double dx = 0.0;
                        double dy = 0.0;
                        if (sweepPageIndex == 0)
                        {
                            dx = mouseX - m_renderLocation0.X;
                            dy = m_renderLocation0.Y - mouseY;
                        }
                        else if (sweepPageIndex == 1)
                        {
                            dx = mouseX - m_renderLocation1.X;
                            dy = m_renderLocation1.Y - mouseY;
                        }
                        double length = Math.Sqrt(dx * dx + dy * dy);
                        dx /= length;
                        dy /= length;
                        // New angle = start angle + change of pointer angle converted to degrees,
                        // reduced with % 360, which keeps the sign (−370 becomes −10).
                        double angleChange = Math.Atan2(dy, dx) - m_rotateStartMouseAngle;
                        m_dAngle = m_rotateStartAngle + MathRoutines.RadiansAsDegrees(angleChange);
                        m_dAngle %= 360.0;
                        // Snap to the nearer multiple of 15°: 37° gives steps 45 and 30 and snaps
                        // to 30; −37° gives −15 and −30 and snaps to −30. An exact tie takes the
                        // lower step.
                        if (snapModifier)
                        {
                            double upperStep = m_dAngle - m_dAngle % 15.0 + 15.0;
                            double lowerStep = m_dAngle - m_dAngle % 15.0;
                            if (Math.Abs(m_dAngle - upperStep) < Math.Abs(m_dAngle - lowerStep))
                            {
                                m_dAngle = upperStep;
                            }
                            else
                            {
                                m_dAngle = lowerStep;
                            }
                        }
                        // A RotatedByUser handler may set CancelRendering, which adds bit 32768 to
                        // the data passed to ysris.
                        bool cancelRendering = false;
                        uint eventData = 0u;
                        if (RotatedByUser != null)
                        {
                            RotatedByUserEventArgs rotatedByUserEventArgs = new RotatedByUserEventArgs();
                            rotatedByUserEventArgs.Annotation = this;
                            rotatedByUserEventArgs.CancelRendering = cancelRendering;
                            rotatedByUserEventArgs.NewAngle = m_dAngle;
                            RotatedByUser(this, rotatedByUserEventArgs);
                            cancelRendering = rotatedByUserEventArgs.CancelRendering;
                        }
                        if (cancelRendering)
                        {
                            eventData |= 32768u;
                        }
                        ysris(this, this, eventData, "");
                    }
                    else if (m_dragMode == DragMode.Resize && m_resizeNibIndexOnButtonDown >= 0 && sweepPageIndex != -1)
                    {
                        // Per-side changes in pixels for ApplyResize; half sizes come from the
                        // page's button-down size.
                        float left = 0f;
                        float right = 0f;
                        float top = 0f;
                        float bottom = 0f;
                        float halfWidth = 0f;
                        float halfHeight = 0f;
                        if (sweepPageIndex == 0)
                        {
                            halfWidth = m_sizeOnButtonDown0.Width / 2f;
                            halfHeight = m_sizeOnButtonDown0.Height / 2f;
                        }
                        else if (sweepPageIndex == 1)
                        {
                            halfWidth = m_sizeOnButtonDown1.Width / 2f;
                            halfHeight = m_sizeOnButtonDown1.Height / 2f;
                        }
                        // The nib index picks the sides: corners 0–3 move top/left, top/right,
                        // bottom/left and bottom/right; midpoints 4–7 move top, right, bottom and
                        // left.
                        switch (m_resizeNibIndexOnButtonDown)
                        {
                            case 0:
                                // A corner dragged with snap keeps the aspect ratio: the change
                                // along the half-diagonal is split in proportion to the half
                                // sizes. Half sizes 50 × 25 give a diagonal of 55.9, and a change
                                // of 11.18 gives top 5 and left 10.
                                if (snapModifier)
                                {
                                    float diagonal = (float)Math.Sqrt(halfWidth * halfWidth + halfHeight * halfHeight);
                                    float change = CalculateCornerResize(corners[0], mouseX, mouseY, diagonal, centerOnButtonDown);
                                    top = change * halfHeight / diagonal;
                                    left = halfWidth * change / diagonal;
                                }
                                else
                                {
                                    // Without snap, each side follows the pointer on its own axis.
                                    top = CalculateEdgeResize(corners[0], corners[1], mouseX, mouseY, halfHeight, centerOnButtonDown);
                                    left = CalculateEdgeResize(corners[0], corners[2], mouseX, mouseY, halfWidth, centerOnButtonDown);
                                }
                                break;
                            case 1:
                                if (snapModifier)
                                {
                                    float diagonal = (float)Math.Sqrt(halfWidth * halfWidth + halfHeight * halfHeight);
                                    float change = CalculateCornerResize(corners[1], mouseX, mouseY, diagonal, centerOnButtonDown);
                                    top = change * halfHeight / diagonal;
                                    right = halfWidth * change / diagonal;
                                }
                                else
                                {
                                    top = CalculateEdgeResize(corners[0], corners[1], mouseX, mouseY, halfHeight, centerOnButtonDown);
                                    right = CalculateEdgeResize(corners[1], corners[3], mouseX, mouseY, halfWidth, centerOnButtonDown);
                                }
                                break;
                            case 2:
                                if (snapModifier)
                                {
                                    float diagonal = (float)Math.Sqrt(halfWidth * halfWidth + halfHeight * halfHeight);
                                    float change = CalculateCornerResize(corners[2], mouseX, mouseY, diagonal, centerOnButtonDown);
                                    bottom = change * halfHeight / diagonal;
                                    left = halfWidth * change / diagonal;
                                }
                                else
                                {
                                    bottom = CalculateEdgeResize(corners[2], corners[3], mouseX, mouseY, halfHeight, centerOnButtonDown);
                                    left = CalculateEdgeResize(corners[0], corners[2], mouseX, mouseY, halfWidth, centerOnButtonDown);
                                }
                                break;
                            case 3:
                                if (snapModifier)
                                {
                                    float diagonal = (float)Math.Sqrt(halfWidth * halfWidth + halfHeight * halfHeight);
                                    float change = CalculateCornerResize(corners[3], mouseX, mouseY, diagonal, centerOnButtonDown);
                                    bottom = change * halfHeight / diagonal;
                                    right = halfWidth * change / diagonal;
                                }
                                else
                                {
                                    bottom = CalculateEdgeResize(corners[2], corners[3], mouseX, mouseY, halfHeight, centerOnButtonDown);
                                    right = CalculateEdgeResize(corners[1], corners[3], mouseX, mouseY, halfWidth, centerOnButtonDown);
                                }
                                break;
                            case 4:
                                top = CalculateEdgeResize(corners[0], corners[1], mouseX, mouseY, halfHeight, centerOnButtonDown);
                                // An edge nib with snap moves the opposite side by the same
                                // amount.
                                if (snapModifier)
                                {
                                    bottom = top;
                                }
                                break;
                            case 5:
                                right = CalculateEdgeResize(corners[1], corners[3], mouseX, mouseY, halfWidth, centerOnButtonDown);
                                if (snapModifier)
                                {
                                    left = right;
                                }
                                break;
                            case 6:
                                bottom = CalculateEdgeResize(corners[2], corners[3], mouseX, mouseY, halfHeight, centerOnButtonDown);
                                if (snapModifier)
                                {
                                    top = bottom;
                                }
                                break;
                            case 7:
                                left = CalculateEdgeResize(corners[0], corners[2], mouseX, mouseY, halfWidth, centerOnButtonDown);
                                if (snapModifier)
                                {
                                    right = left;
                                }
                                break;
                        }
                        // Location, corners, size and center all come from the button-down
                        // snapshot, and the reference location is that same snapshot location.
                        if (sweepPageIndex == 0)
                        {
                            ApplyResize(m_locationOnButtonDown0, m_cornersOnButtonDown0, m_sizeOnButtonDown0, m_centerOnButtonDown0, m_locationOnButtonDown0, top, right, bottom, left, true);
                        }
                        else if (sweepPageIndex == 1)
                        {
                            ApplyResize(m_locationOnButtonDown1, m_cornersOnButtonDown1, m_sizeOnButtonDown1, m_centerOnButtonDown1, m_locationOnButtonDown1, top, right, bottom, left, true);
                        }
                    }
                    else if (m_dragMode == DragMode.AnchorAdjust && sweepPageIndex != -1)
                    {
                        // Anchor adjust keeps the grab offset, so the grabbed point stays under
                        // the pointer. The new point is expressed along the bottom edge (X) and up
                        // the left edge (Y), both from the bottom-left corner, and Y is flipped to
                        // count from the top.
                        Vector2 grabOffset;
                        grabOffset.X = m_buttonDownPosition.X - locationOnButtonDown.X;
                        grabOffset.Y = m_buttonDownPosition.Y - locationOnButtonDown.Y;
                        float newX = mouseX - grabOffset.X;
                        float newY = mouseY - grabOffset.Y;
                        Vector2 bottomEdge;
                        bottomEdge.X = corners[3].X - corners[2].X;
                        bottomEdge.Y = corners[3].Y - corners[2].Y;
                        Vector2 leftEdge;
                        leftEdge.X = corners[0].X - corners[2].X;
                        leftEdge.Y = corners[0].Y - corners[2].Y;
                        Vector2 fromBottomLeft;
                        fromBottomLeft.X = newX - corners[2].X;
                        fromBottomLeft.Y = newY - corners[2].Y;
                        // If tcxal.dlsuh gives 0.25 along the bottom edge and 0.8 up the left
                        // edge, the anchor becomes (0.25, 0.2).
                        float relativeX = tcxal.dlsuh(fromBottomLeft, bottomEdge);
                        float relativeY = tcxal.dlsuh(fromBottomLeft, leftEdge);
                        m_pnAnchor.m_dX = relativeX;
                        m_pnAnchor.m_dY = 1.0 - relativeY;
                        // When secondary dragging includes anchor adjust (yxkmu or yxkmw), the
                        // location also follows the pointer by its delta since button down, in
                        // whichever coordinate system is active.
                        if (m_bAllowSecondaryDragging == DraggableObject.uedmx.yxkmu || m_bAllowSecondaryDragging == DraggableObject.uedmx.yxkmw)
                        {
                            if (m_locationCoordSystem == CoordinateSystem.AxisValues)
                            {
                                MoveValueLocationByUser(mouseX, mouseY, tcwxo.hqdng(locationOnButtonDown));
                            }
                            else if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
                            {
                                m_pnLocationScreenCoords.m_dX = m_locationScreenOnButtonDown.X + (mouseX - m_buttonDownPosition.X);
                                m_pnLocationScreenCoords.m_dY = m_locationScreenOnButtonDown.Y + (mouseY - m_buttonDownPosition.Y);
                            }
                            else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
                            {
                                m_pnLocationRelativeOffset.m_dX = m_relativeOffsetOnButtonDown.X + (mouseX - m_buttonDownPosition.X);
                                m_pnLocationRelativeOffset.m_dY = m_relativeOffsetOnButtonDown.Y + (mouseY - m_buttonDownPosition.Y);
                            }
                        }
                        // As for rotation, a handler's CancelRendering turns into bit 32768.
                        uint eventData = 0u;
                        bool cancelRendering = false;
                        if (AnchorAdjustedByUser != null)
                        {
                            AnchorAdjustedByUserEventArgs anchorAdjustedByUserEventArgs = new AnchorAdjustedByUserEventArgs();
                            anchorAdjustedByUserEventArgs.Annotation = this;
                            anchorAdjustedByUserEventArgs.CancelRendering = cancelRendering;
                            anchorAdjustedByUserEventArgs.NewAnchor = new PointFloat((float)m_pnAnchor.m_dX, (float)m_pnAnchor.m_dY);
                            anchorAdjustedByUserEventArgs.OldAnchor = tcwxo.hqdng(m_anchorOnButtonDown);
                            AnchorAdjustedByUser(this, anchorAdjustedByUserEventArgs);
                            cancelRendering = anchorAdjustedByUserEventArgs.CancelRendering;
                        }
                        if (cancelRendering)
                        {
                            eventData |= 32768u;
                        }
                        ysris(this, this, eventData, "");
                    }
                    else if (m_dragMode == DragMode.TargetMove && sweepPageIndex != -1)
                    {
                        // Target move keeps the grab offset from the target's render position and
                        // hands the pointer to MoveTargetLocationByUser, which does nothing in
                        // this class.
                        PointFloat buttonDownFromTargetRenderCenter;
                        buttonDownFromTargetRenderCenter.X = m_buttonDownPosition.X - targetOnButtonDown.X;
                        buttonDownFromTargetRenderCenter.Y = m_buttonDownPosition.Y - targetOnButtonDown.Y;
                        MoveTargetLocationByUser(mouseX, mouseY, buttonDownFromTargetRenderCenter);
                        uint eventData = 0u;
                        bool cancelRendering = false;
                        OnTargetMovedByUser(ref cancelRendering);
                        if (cancelRendering)
                        {
                            eventData |= 32768u;
                        }
                        ysris(this, this, eventData, "");
                    }
                }
                // The wheel delta is forwarded only in IdleOver or Release state; the base hook
                // ignores it.
                int delta = (int)evArgs.Delta;
                if (nvjff == UserInteractiveObject.InteractionState.IdleOver || nvjff == UserInteractiveObject.InteractionState.Release)
                {
                    HandleWheelStateChanged(delta, eventType);
                }
            }
            // Button up ends any nib drag; for a selected annotation processing stops here.
            if (eventType == UserInteractiveDeviceEventType.ButtonUp)
            {
                m_hitResizeNibIndex = -1;
                m_resizeNibIndexOnButtonDown = -1;
                m_dragMode = DragMode.None;
                if (nvjfi)
                {
                    return handled;
                }
            }
            // Body drag: taken when no nib drag started, or when a move is already running.
            if (nvjff == UserInteractiveObject.InteractionState.Drag && !limited)
            {
                if (m_dragMode == DragMode.None || m_dragMode == DragMode.Moving)
                {
                    m_dragMode = DragMode.Moving;
                    handled = true;
                    bool boundariesSizing = false;
                    if (m_bAllowDragging)
                    {
                        if (this is AnnotationXY && ((AnnotationXY)this).m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
                        {
                            boundariesSizing = true;
                        }
                        // With boundaries sizing, moving is done as a resize that shifts all four
                        // sides by the drag offsets nvjfo and nvjfp, with resizing false.
                        if (boundariesSizing)
                        {
                            if (sweepPageIndex == 0)
                            {
                                ApplyResize(m_locationOnButtonDown0, m_cornersOnButtonDown0, m_sizeOnButtonDown0, m_centerOnButtonDown0, m_locationOnButtonDown0, -nvjfp, nvjfo, nvjfp, -nvjfo, false);
                            }
                            else if (sweepPageIndex == 1)
                            {
                                ApplyResize(m_locationOnButtonDown1, m_cornersOnButtonDown1, m_sizeOnButtonDown1, m_centerOnButtonDown1, m_locationOnButtonDown1, -nvjfp, nvjfo, nvjfp, -nvjfo, false);
                            }
                        }
                        else
                        {
                            // Otherwise the location moves in its own coordinate system: axis
                            // values through the derived hooks, while screen coordinates and
                            // relative offset add nvjfo and nvjfp to the button-down values. Each
                            // raises its ByUser event, whose CancelRendering becomes bit 32768.
                            bool cancelRendering = false;
                            if (m_locationCoordSystem == CoordinateSystem.AxisValues)
                            {
                                AdjustLocationAxisValueByUser(sweepPageIndex);
                                OnLocationAxisValuesChangedByUser(ref cancelRendering);
                            }
                            else if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
                            {
                                m_pnLocationScreenCoords.m_dX = nvjfo + m_locationScreenOnButtonDown.X;
                                m_pnLocationScreenCoords.m_dY = nvjfp + m_locationScreenOnButtonDown.Y;
                                if (LocationScreenCoordinatesChangedByUser != null)
                                {
                                    LocationScreenCoordinatesChangedByUserEventArgs locationScreenCoordinatesChangedByUserEventArgs = new LocationScreenCoordinatesChangedByUserEventArgs();
                                    locationScreenCoordinatesChangedByUserEventArgs.Annotation = this;
                                    locationScreenCoordinatesChangedByUserEventArgs.CancelRendering = cancelRendering;
                                    locationScreenCoordinatesChangedByUserEventArgs.X = (float)m_pnLocationScreenCoords.m_dX;
                                    locationScreenCoordinatesChangedByUserEventArgs.Y = (float)m_pnLocationScreenCoords.m_dY;
                                    LocationScreenCoordinatesChangedByUser(this, locationScreenCoordinatesChangedByUserEventArgs);
                                    cancelRendering = locationScreenCoordinatesChangedByUserEventArgs.CancelRendering;
                                }
                            }
                            else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
                            {
                                m_pnLocationRelativeOffset.m_dY = nvjfp + m_relativeOffsetOnButtonDown.Y;
                                m_pnLocationRelativeOffset.m_dX = nvjfo + m_relativeOffsetOnButtonDown.X;
                                if (LocationRelativeOffsetChangedByUser != null)
                                {
                                    LocationRelativeOffsetChangedByUserEventArgs locationRelativeOffsetChangedByUserEventArgs = new LocationRelativeOffsetChangedByUserEventArgs();
                                    locationRelativeOffsetChangedByUserEventArgs.Annotation = this;
                                    locationRelativeOffsetChangedByUserEventArgs.CancelRendering = cancelRendering;
                                    locationRelativeOffsetChangedByUserEventArgs.X = (float)m_pnLocationRelativeOffset.m_dX;
                                    locationRelativeOffsetChangedByUserEventArgs.Y = (float)m_pnLocationRelativeOffset.m_dY;
                                    LocationRelativeOffsetChangedByUser(this, locationRelativeOffsetChangedByUserEventArgs);
                                    cancelRendering = locationRelativeOffsetChangedByUserEventArgs.CancelRendering;
                                }
                            }
                            uint eventData = 0u;
                            if (cancelRendering)
                            {
                                eventData |= 32768u;
                            }
                            ysris(this, this, eventData, "");
                        }
                    }
                }
            }
            return handled;
        }


        /// <summary>
        /// Sets appropriate mouse cursor when mouse is over object.
        /// </summary>
        public override void SetProperCursor()
        {
            // Cursor priority: a hand while dragging, SizeAll for resize state or a resize nib,
            // Rotate for rotation, a hand for anchor adjust while Selected or for a selected
            // annotation that is not idle, and the default cursor otherwise.
            if (nvjff == UserInteractiveObject.InteractionState.Drag)
            {
                SetChartCursor(MouseCursors.Hand);
                return;
            }
            if (nvjff == UserInteractiveObject.InteractionState.Resize || m_dragMode == DragMode.Resize || (m_bAllowResizeByMouse && NibHit.Resize == m_nibHit))
            {
                SetChartCursor(MouseCursors.SizeAll);
                return;
            }
            if (nvjff == UserInteractiveObject.InteractionState.Rotate || m_dragMode == DragMode.Rotate || (m_bAllowRotateByMouse && NibHit.Rotate == m_nibHit))
            {
                SetChartCursor(MouseCursors.Rotate);
                return;
            }
            if (nvjff == UserInteractiveObject.InteractionState.Selected && m_dragMode == DragMode.AnchorAdjust)
            {
                SetChartCursor(MouseCursors.Hand);
                return;
            }
            if (NibHit.Resize == m_nibHit || (m_dragMode == DragMode.Resize && m_hitResizeNibIndex >= 0))
            {
                SetChartCursor(MouseCursors.SizeAll);
                return;
            }
            if (nvjfi && nvjff != UserInteractiveObject.InteractionState.Idle)
            {
                SetChartCursor(MouseCursors.Hand);
                return;
            }
            SetChartCursor(MouseCursors.Default);
        }

        /// <summary>
        /// Detects the position over sweep page index.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <returns>Sweep page index.</returns>
        protected virtual int DetectPositionOverSweepPageIndex(int x)
        {
            // A single page unless a derived class decides otherwise.
            return 0;
        }

        /// <summary>
        /// Resets the state of the wheel.
        /// </summary>
        protected virtual void ResetWheelState()
        {
        }

        /// <summary>
        /// Adjusts the location axis value by user.
        /// </summary>
        /// <param name="sweepPageIndex">Axis page index.</param>
        protected virtual void AdjustLocationAxisValueByUser(int sweepPageIndex)
        {
        }

        /// <summary>
        /// Handles wheel state change.
        /// </summary>
        /// <param name="change">Wheel change.</param>
        /// <param name="eventType">Type of the event.</param>
        protected virtual void HandleWheelStateChanged(int change, UserInteractiveDeviceEventType eventType)
        {
        }

        /// <summary>
        /// Moves the target location by user.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="buttonDownFromTargetRenderCenter">Location of the button down relatively from the target render coordinates center.</param>
        protected virtual void MoveTargetLocationByUser(float x, float y, PointFloat buttonDownFromTargetRenderCenter)
        {
        }

        /// <summary>
        /// Moves the value location by user.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="pnRenderLocationCoordOnButtonDown">Button down render location screen coordinate.</param>
        protected virtual void MoveValueLocationByUser(float x, float y, PointFloat pnRenderLocationCoordOnButtonDown)
        {
        }

        /// <summary>
        /// Handles the user over resize nib.
        /// </summary>
        protected virtual void HandleUserOverResizeNib()
        {
            // Resize mode and state start together, so SetProperCursor shows SizeAll.
            m_dragMode = DragMode.Resize;
            nvjff = UserInteractiveObject.InteractionState.Resize;
        }

        /// <summary>
        /// Exposes InvokeButtonDownEvent to other internal code.
        /// </summary>
        internal void InvokeButtonDown()
        {
            InvokeButtonDownEvent();
        }


        /// <summary>
        /// Handles the user over target nib.
        /// </summary>
        protected virtual void HandleUserOverTargetNib()
        {
            // Target move starts while the interaction state stays Selecting.
            m_dragMode = DragMode.TargetMove;
            nvjff = UserInteractiveObject.InteractionState.Selecting;
        }

        /// <summary>
        /// Hit-tests the page's nibs in a fixed order: anchor, then resize nibs from index 7 down
        /// to 0, then rotate, then target. Where nib 4 and the rotate nib overlap at the top
        /// midpoint, the resize nib wins. Page −1 leaves m_nibHit unchanged.
        /// </summary>
        private void DetectNibUnderPosition(float x, float y, int sweepPageIndex)
        {
            if (sweepPageIndex == -1)
            {
                return;
            }
            tcwpc anchorNib = m_anchorNibPage0;
            tcwpc[] resizeNibs = m_resizeNibsPage0;
            tcwpc rotateNib = m_rotateNibPage0;
            tcwpc targetNib = m_targetNibPage0;
            if (sweepPageIndex == 1)
            {
                anchorNib = m_anchorNibPage1;
                resizeNibs = m_resizeNibsPage1;
                rotateNib = m_rotateNibPage1;
                targetNib = m_targetNibPage1;
            }
            if (nvjeq == null || nvjeq.m_rd == null)
            {
                m_nibHit = NibHit.None;
                return;
            }
            IRenderingEngine engine = nvjeq.m_rd;
            if (engine.mcrkw(anchorNib, x, y))
            {
                m_nibHit = NibHit.Anchor;
                return;
            }
            if (resizeNibs != null)
            {
                for (int i = resizeNibs.Length - 1; i >= 0; i--)
                {
                    if (engine.mcrkw(resizeNibs[i], x, y))
                    {
                        m_hitResizeNibIndex = i;
                        // The grabbed index is recorded only on ButtonDown, and kept for the rest
                        // of the drag.
                        if (m_userInteractiveDeviceEventType == UserInteractiveDeviceEventType.ButtonDown)
                        {
                            m_resizeNibIndexOnButtonDown = i;
                        }
                        m_nibHit = NibHit.Resize;
                        return;
                    }
                }
            }
            if (engine.mcrkw(rotateNib, x, y))
            {
                m_nibHit = NibHit.Rotate;
                return;
            }
            if (engine.mcrkw(targetNib, x, y))
            {
                m_nibHit = NibHit.Target;
            }
        }

        /// <summary>
        /// gdiPlus true returns nvjeq.m_reGDI and false returns m_rd; without nvjeq the result is
        /// null.
        /// </summary>
        private IRenderingEngine GetRenderingEngine(bool gdiPlus = true)
        {
            if (nvjeq == null)
            {
                return null;
            }
            if (gdiPlus)
            {
                return nvjeq.m_reGDI;
            }
            return nvjeq.m_rd;
        }


        /// <summary>
        /// The pointer position relative to the shape center, minus the grab offset from the edge
        /// middle, is compared by tcxal.dlsuh with the center-to-edge-middle vector; the result is
        /// halfSize × (ratio − 1). Half height 25 and ratio 1.2 give 5 pixels outward, ratio 0.8
        /// gives −5.
        /// </summary>
        private float CalculateEdgeResize(RD.PointFloat p1, RD.PointFloat p2, float xTest, float yTest, float halfSize, RD.PointFloat center)
        {
            RD.PointFloat edgeMiddle;
            edgeMiddle.X = (p1.X + p2.X) / 2f;
            edgeMiddle.Y = (p1.Y + p2.Y) / 2f;
            Vector2 grabOffset;
            grabOffset.X = m_buttonDownPosition.X - edgeMiddle.X;
            grabOffset.Y = m_buttonDownPosition.Y - edgeMiddle.Y;
            Vector2 centerToEdge;
            centerToEdge.X = edgeMiddle.X - center.X;
            centerToEdge.Y = edgeMiddle.Y - center.Y;
            Vector2 centerToMouse;
            centerToMouse.X = xTest - center.X;
            centerToMouse.Y = yTest - center.Y;
            Vector2 adjusted;
            adjusted.X = centerToMouse.X - grabOffset.X;
            adjusted.Y = centerToMouse.Y - grabOffset.Y;
            float ratio = tcxal.dlsuh(adjusted, centerToEdge);
            return halfSize * (ratio - 1f);
        }


        /// <summary>
        /// Same rule along the center-to-corner vector, scaled by the half-diagonal: with a
        /// half-diagonal of 55.9 and ratio 1.2 the change is 11.18.
        /// </summary>
        private float CalculateCornerResize(RD.PointFloat corner, float xTest, float yTest, float halfDiagonal, RD.PointFloat center)
        {
            Vector2 grabOffset;
            grabOffset.X = m_buttonDownPosition.X - corner.X;
            grabOffset.Y = m_buttonDownPosition.Y - corner.Y;
            Vector2 centerToCorner;
            centerToCorner.X = corner.X - center.X;
            centerToCorner.Y = corner.Y - center.Y;
            Vector2 centerToMouse;
            centerToMouse.X = xTest - center.X;
            centerToMouse.Y = yTest - center.Y;
            Vector2 adjusted;
            adjusted.X = centerToMouse.X - grabOffset.X;
            adjusted.Y = centerToMouse.Y - grabOffset.Y;
            float ratio = tcxal.dlsuh(adjusted, centerToCorner);
            return halfDiagonal * (ratio - 1f);
        }

        #endregion


        #region * public API *

        /// <summary>
        /// Detect if point given in screen coordinates is over this object.
        /// </summary>
        /// <param name="x">X-Coordinate of point to test.</param>
        /// <param name="y">Y-Coordinate of point to test.</param>
        /// <param name="useDIP">If set to true, method assumes that coordinates passed in are DIP-based.</param>
        /// <returns>True if given point is over this object.</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // Nibs are tested first, then the body: the page's fill, border and arrow parts, then,
            // for AnnotationXY, the rotated text box. m_nibHit records what was hit (Body for
            // shape or text) and is None on a miss.
            m_nibHit = NibHit.None;
            if (nvjeq == null || nvjeq.m_rd == null)
            {
                return false;
            }
            // DIP coordinates are converted in place before any test.
            if (useDIP)
            {
                UserInteractiveObject.eimbi(ref x, ref y);
            }
            // nvjfz.ctlmd picks the page from x; without nvjfz, or for a negative result, page 0
            // is used.
            int sweepPageIndex = nvjfz != null ? nvjfz.ctlmd(x) : 0;
            if (sweepPageIndex < 0)
            {
                sweepPageIndex = 0;
            }
            DetectNibUnderPosition(x, y, sweepPageIndex);
            if (m_nibHit != NibHit.None)
            {
                return true;
            }
            m_nibHit = NibHit.Body;
            tcwpc[] renderables = null;
            PointFloat textLocation;
            PointFloat textReference;
            if (sweepPageIndex == 0)
            {
                // Page 0 falls back to page 1's objects when all five of its own are null.
                if (m_fillPage0 != null || m_borderPage0 != null || m_arrowPart1Page0 != null || m_arrowPart2Page0 != null || m_arrowPart3Page0 != null)
                {
                    renderables = new tcwpc[5] { m_fillPage0, m_borderPage0, m_arrowPart1Page0, m_arrowPart2Page0, m_arrowPart3Page0 };
                }
                else
                {
                    renderables = new tcwpc[5] { m_fillPage1, m_borderPage1, m_arrowPart1Page1, m_arrowPart2Page1, m_arrowPart3Page1 };
                }
                textLocation = tcwxo.hqdng(m_textLocation0);
                textReference = tcwxo.hqdng(m_textReference0);
            }
            else
            {
                renderables = new tcwpc[5] { m_fillPage1, m_borderPage1, m_arrowPart1Page1, m_arrowPart2Page1, m_arrowPart3Page1 };
                textLocation = tcwxo.hqdng(m_textLocation1);
                textReference = tcwxo.hqdng(m_textReference1);
            }
            // Each object goes through mcrkw, null entries included.
            for (int i = 0; i < renderables.Length; i++)
            {
                if (nvjeq.m_rd.mcrkw(renderables[i], x, y))
                {
                    return true;
                }
            }
            // The text hit test uses the stored text location and reference, the measured text
            // size and the rotation angle.
            if (m_textStyle.m_bVisible && this is AnnotationXY && tcxal.dlsum(new PointFloat(x, y), textLocation, textReference, new SizeFloat(m_textBounds.Width, m_textBounds.Height), m_dAngle))
            {
                return true;
            }
            m_nibHit = NibHit.None;
            return false;
        }

        /// <summary>
        /// Attaches every owned sub-object to this annotation. If the base or any child reports
        /// true, drawing data is softly freed with reason ookmd.
        /// </summary>
        internal override bool ysrit(IChartNodeInt parent)
        {
            bool result = base.ysrit(parent);
            if (m_sizeScreenCoords != null)
            {
                result |= m_sizeScreenCoords.ysrit(this);
            }
            if (m_pnLocationScreenCoords != null)
            {
                result |= m_pnLocationScreenCoords.ysrit(this);
            }
            if (m_pnAnchor != null)
            {
                result |= m_pnAnchor.ysrit(this);
            }
            if (m_fill != null)
            {
                result |= m_fill.ysrit(this);
            }
            if (m_lineStyleBorder != null)
            {
                result |= m_lineStyleBorder.ysrit(this);
            }
            if (m_lineStyleArrow != null)
            {
                result |= m_lineStyleArrow.ysrit(this);
            }
            if (m_shadow != null)
            {
                result |= m_shadow.ysrit(this);
            }
            if (m_textStyle != null)
            {
                result |= m_textStyle.ysrit(this);
            }
            if (m_pnLocationRelativeOffset != null)
            {
                result |= m_pnLocationRelativeOffset.ysrit(this);
            }
            if (m_nibStyle != null)
            {
                result |= m_nibStyle.ysrit(this);
            }
            if (m_targetScreenCoord != null)
            {
                result |= m_targetScreenCoord.ysrit(this);
            }
            if (result)
            {
                FreeDrawData(tcwyb.ookmd);
            }
            return result;
        }

        /// <summary>
        /// Notifications from the text style clear the text bounds and free with ookmh, so the text
        /// is measured again. Every notification is then passed on to the base with this annotation
        /// as the source object.
        /// </summary>
        internal override void ysris(object vObject, object vParent, uint EventData, string KeyText)
        {
            if (vObject == m_textStyle)
            {
                m_textBounds = RectangleRD.Empty;
                FreeDrawData(tcwyb.ookmh);
            }
            base.ysris(this, vParent, EventData, KeyText);
        }


        /// <summary>
        /// Calculate autosize dimensions according to the borders of the annotation.
        /// </summary>
        internal void CalculateAutoSize(RectangleRD rectTextWhitespace, ref RD.SizeFloat sizeCoordRender)
        {
            // Computes a size from the text rows. It splits m_strText on Environment.NewLine and
            // three separators from tcxcn.pwimw, measures each row with nvjeq.oapfv, then applies
            // one of three formulas; the result is square or taller than wide.
            int rowCount = 0;
            m_sRowStrings = null;
            if (!string.IsNullOrEmpty(m_strText))
            {
                m_sRowStrings = m_strText.Split(new string[4]
                {
                        Environment.NewLine,
                        tcxcn.pwimw(78906),
                        tcxcn.pwimw(78860),
                        tcxcn.pwimw(78850)
                }, StringSplitOptions.None);
                rowCount = m_sRowStrings.Length;
            }
            float maxWidth = 0f;
            int widestRow = 0;
            float rowHeight = 0f;
            for (int i = 0; i < rowCount; i++)
            {
                RectangleRD rowRect = nvjeq.oapfv(m_sRowStrings[i], m_textStyle.nvjet);
                rowHeight = rowRect.Height;
                // Centered multi-line text picks the row with the largest width + rowHeight ×
                // index, which favours later rows; other alignments take the widest row. Rows 60,
                // 50 and 40 wide with height 16 select row 2 (40 + 32 = 72).
                if (m_textStyle.MultiLineTextHorizontalAlign != AlignmentHorizontal.Center)
                {
                    if (rowRect.Width > maxWidth)
                    {
                        maxWidth = rowRect.Width;
                    }
                }
                else if (rowRect.Width + rowHeight * i >= maxWidth + rowHeight * widestRow)
                {
                    maxWidth = rowRect.Width;
                    widestRow = i;
                }
            }
            // One row: width = whitespace width + whitespace height + 2 × padding, and the height
            // equals it. 80 × 20 with padding 12 gives 124 × 124.
            if (rowCount == 1)
            {
                sizeCoordRender.Width = rectTextWhitespace.Width + rectTextWhitespace.Height + 2 * m_iAutoSizePadding;
                sizeCoordRender.Height = sizeCoordRender.Width;
                return;
            }
            // Non-centered multi-line: width = widest row + whitespace height + 2 × padding,
            // height = width + 2 × padding. Rows up to 120 wide, whitespace height 48 and padding
            // 12 give 192 × 216.
            if (m_textStyle.MultiLineTextHorizontalAlign != AlignmentHorizontal.Center)
            {
                sizeCoordRender.Width = maxWidth + rectTextWhitespace.Height + 2 * m_iAutoSizePadding;
                sizeCoordRender.Height = sizeCoordRender.Width + 2 * m_iAutoSizePadding;
                return;
            }
            // Centered multi-line: widestRow 1 counts as two row heights. Continuing the example:
            // 40 + 16 × 2 + 24 = 96 wide, 112 high.
            sizeCoordRender.Width = maxWidth + rowHeight * ((widestRow == 1) ? 2 : widestRow) + 2 * m_iAutoSizePadding;
            sizeCoordRender.Height = sizeCoordRender.Width + rowHeight;
        }

        /// <summary>
        /// Gets a string representation for this object.
        /// </summary>
        /// <returns>Contents of this object in the form of a string.</returns>
        public override string ToString()
        {
            return "";
        }

        #endregion


        #region * properties *

        /// <summary>
        /// Defines if annotation is visible.
        /// </summary>
        [Description("Defines if annotation is visible.")]
        [DefaultValue(true)]
        public bool Visible
        {
            get
            {
                return m_bVisible;
            }
            set
            {
                // Like the other setters, reports the change through ysris with zero event data.
                m_bVisible = value;
                ysris(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Style.
        /// </summary>
        [Description("Style selects the main layout of annotation.")]
        [DefaultValue(AnnotationStyle.RectangleArrow)]
        public AnnotationStyle Style
        {
            get
            {
                return m_style;
            }
            set
            {
                // Style decides shape, arrow and callout tip in every builder, and whether
                // GetDrawFlags allows an arrow.
                m_style = value;
                ysris(this, this, 0u, "");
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
            set
            {
                // Replacement goes through SetNibStyle, so the old style is disposed only when the
                // instance changes.
                SetNibStyle(value);
                ysris(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Anchor point.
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
                ysris(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Defines if this annotation is set to particular state.
        /// </summary>
        [Description("Defines if annotation is in 'Selected' state, allowing resizing, rotating and anchor adjustment.")]
        [DefaultValue(false)]
        public bool Selected
        {
            get
            {
                return nvjfi;
            }
            set
            {
                // The same flag ycjuo sets on click; nib drags require it.
                nvjfi = value;
                ysris(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Gets or sets the location screen coordinates.
        /// </summary>
        /// <value>The location screen coordinates.</value>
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
                ysris(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Gets or sets the location coordinate system.
        /// </summary>
        /// <value>The location coordinate system.</value>
        [Description("Location coordinate system selection.")]
        [DefaultValue(CoordinateSystem.ScreenCoordinates)]
        public CoordinateSystem LocationCoordinateSystem
        {
            get
            {
                return m_locationCoordSystem;
            }
            set
            {
                // Decides which branch a body drag takes in ycjuo and whether RenderAlternative
                // uses m_storedLocation.
                m_locationCoordSystem = value;
                ysris(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Gets or sets the target coordinate system.
        /// </summary>
        /// <value>The target coordinate system.</value>
        [Description("Target coordinate system selection.")]
        [DefaultValue(AnnotationTargetCoordinates.AxisValues)]
        public AnnotationTargetCoordinates TargetCoordinateSystem
        {
            get
            {
                return m_targetCoordSystem;
            }
            set
            {
                m_targetCoordSystem = value;
                ysris(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Target in screen coordinates.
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
                // Null restores the target (0, 0).
                SetTargetScreenCoords(value);
                ysris(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Relative location offset.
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
                ysris(this, this, 0u, "");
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
                ysris(this, this, 0u, "");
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
                ysris(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Arrow style, in the beginning of the line.
        /// </summary>
        [Description("Lead arrow style, in the beginning of line.")]
        [DefaultValue(ArrowStyle.None)]
        public ArrowStyle ArrowStyleBegin
        {
            get
            {
                return m_arrowStyleBegin;
            }
            set
            {
                // Existing arrow parts are released before the new style is stored, so the next
                // build passes null refs to mcrlx.
                DisposeArrowRenderables();
                m_arrowStyleBegin = value;
                ysris(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Arrow style, at the target end of the line.
        /// </summary>
        [Description("Lead arrow style, in Target location.")]
        [DefaultValue(ArrowStyle.Arrow)]
        public ArrowStyle ArrowStyleEnd
        {
            get
            {
                return m_arrowStyleEnd;
            }
            set
            {
                DisposeArrowRenderables();
                m_arrowStyleEnd = value;
                ysris(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Arrow ending aspect ratio.
        /// </summary>
        [Description("Arrow end aspect ratio (width / height).")]
        [DefaultValue(1f)]
        public double ArrowEndAspectRatio
        {
            get
            {
                return m_dArrowEndAspectRatio;
            }
            set
            {
                m_dArrowEndAspectRatio = value;
                // Clamped to at least 0.000001, then the scale is its square root: 0.25 gives 0.5.
                if (m_dArrowEndAspectRatio < 0.000001)
                {
                    m_dArrowEndAspectRatio = 0.000001;
                }
                m_dArrowEndScale = Math.Sqrt(m_dArrowEndAspectRatio);
                ysris(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Defines if rotation is allowed.
        /// </summary>
        [Description("Allow rotation by user.")]
        [DefaultValue(true)]
        public bool AllowRotate
        {
            get
            {
                return m_bAllowRotateByMouse;
            }
            set
            {
                // Enabling rotation is refused for an AnnotationXY with AxisValuesBoundaries
                // sizing, with an informational message when tcwxo.hqdps(nvjeq, false) holds;
                // disabling always succeeds.
                bool rejected = false;
                if (this is AnnotationXY && ((AnnotationXY)this).m_sizing == AnnotationXYSizing.AxisValuesBoundaries)
                {
                    if (value)
                    {
                        rejected = true;
                        if (tcwxo.hqdps(nvjeq, false))
                        {
                            nvjeq.qbtwo(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, tcxcn.pwimw(79024), "", false, null);
                        }
                    }
                }
                if (!rejected)
                {
                    m_bAllowRotateByMouse = value;
                    ysris(this, this, 0u, "");
                }
            }
        }

        /// <summary>
        /// Defines if anchor can be adjusted by user.
        /// </summary>
        [Description("Allow anchor adjust by user.")]
        [DefaultValue(true)]
        public bool AllowAnchorAdjust
        {
            get
            {
                return m_bAllowAnchorAdjustByMouse;
            }
            set
            {
                // An unchanged value returns without notification. The secondary-dragging value
                // moves between four states: in these transitions yxkmt goes with neither anchor
                // adjust nor target move, yxkmu with anchor adjust only, yxkmv with target move
                // only, and yxkmw with both.
                if (m_bAllowAnchorAdjustByMouse == value)
                {
                    return;
                }
                m_bAllowAnchorAdjustByMouse = value;
                if (value)
                {
                    if (m_bAllowSecondaryDragging == DraggableObject.uedmx.yxkmt)
                    {
                        m_bAllowSecondaryDragging = DraggableObject.uedmx.yxkmu;
                    }
                    else if (m_bAllowSecondaryDragging == DraggableObject.uedmx.yxkmv)
                    {
                        m_bAllowSecondaryDragging = DraggableObject.uedmx.yxkmw;
                    }
                }
                else if (m_bAllowSecondaryDragging == DraggableObject.uedmx.yxkmu)
                {
                    m_bAllowSecondaryDragging = DraggableObject.uedmx.yxkmt;
                }
                else if (m_bAllowSecondaryDragging == DraggableObject.uedmx.yxkmw)
                {
                    m_bAllowSecondaryDragging = DraggableObject.uedmx.yxkmv;
                }
                ysris(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Defines if resize operation is allowed.
        /// </summary>
        [Description("Allow resizing by user.")]
        [DefaultValue(true)]
        public bool AllowResize
        {
            get
            {
                return m_bAllowResizeByMouse;
            }
            set
            {
                // Changes only whether BuildNibs creates the eight resize nibs.
                m_bAllowResizeByMouse = value;
                ysris(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Defines if target movement by user is allowed. 
        /// </summary>
        [Description("Allow user to move target.")]
        [DefaultValue(true)]
        public bool AllowTargetMove
        {
            get
            {
                return m_bAllowTargetMoveByMouse;
            }
            set
            {
                // Same four-state scheme as AllowAnchorAdjust, toggling the target-move part.
                if (m_bAllowTargetMoveByMouse == value)
                {
                    return;
                }
                m_bAllowTargetMoveByMouse = value;
                if (value)
                {
                    if (m_bAllowSecondaryDragging == DraggableObject.uedmx.yxkmt)
                    {
                        m_bAllowSecondaryDragging = DraggableObject.uedmx.yxkmv;
                    }
                    else if (m_bAllowSecondaryDragging == DraggableObject.uedmx.yxkmu)
                    {
                        m_bAllowSecondaryDragging = DraggableObject.uedmx.yxkmw;
                    }
                }
                else if (m_bAllowSecondaryDragging == DraggableObject.uedmx.yxkmv)
                {
                    m_bAllowSecondaryDragging = DraggableObject.uedmx.yxkmt;
                }
                else if (m_bAllowSecondaryDragging == DraggableObject.uedmx.yxkmw)
                {
                    m_bAllowSecondaryDragging = DraggableObject.uedmx.yxkmu;
                }
                ysris(this, this, 0u, "");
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
                ysris(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Shadow behind the shape.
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
                ysris(this, this, 0u, "");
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
                ysris(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Defines if border is visible. 
        /// </summary>
        [Description("Defines if border is visible.")]
        [DefaultValue(true)]
        public bool BorderVisible
        {
            get
            {
                return m_bBorderVisible;
            }
            set
            {
                // Also controls whether BuildRenderables builds a shape for styles without one.
                m_bBorderVisible = value;
                ysris(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Arrow line style.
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
                ysris(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Annotation text.
        /// </summary>
        [Description("Annotation text.")]
        [DefaultValue("Annotation")]
        public string Text
        {
            get
            {
                return m_strText;
            }
            set
            {
                // SetText clears the row split and text bounds before the notification.
                SetText(value);
                ysris(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Gets or sets the automatic size padding.
        /// </summary>
        /// <value>
        /// The automatic size padding.
        /// </value>
        [Description("Padding between text and borders when automatic size is used.")]
        [DefaultValue(12)]
        public int AutoSizePadding
        {
            get
            {
                return m_iAutoSizePadding;
            }
            set
            {
                // Negative padding is stored as 0.
                if (value < 0)
                {
                    value = 0;
                }
                m_iAutoSizePadding = value;
                ysris(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Rotate angle in degrees.
        /// </summary>
        [Description("Rotation angle, in degrees.")]
        [DefaultValue(typeof(double), "0")]
        public double RotateAngle
        {
            get
            {
                return m_dAngle;
            }
            set
            {
                bool rejected = false;
                // A non-zero angle is refused for an AnnotationXY with AxisValuesBoundaries
                // sizing; 0 is always accepted.
                if (this is AnnotationXY && ((AnnotationXY)this).m_sizing == AnnotationXYSizing.AxisValuesBoundaries && value != 0.0)
                {
                    rejected = true;
                    if (tcwxo.hqdps(nvjeq, false))
                    {
                        nvjeq.qbtwo(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, tcxcn.pwimw(79138), "", false, null);
                    }
                }
                if (!rejected)
                {
                    m_dAngle = value;
                    ysris(this, this, 0u, "");
                }
            }
        }

        /// <summary>
        /// Gets or sets the corner round radius in pixels.
        /// </summary>
        /// <value>
        /// The corner round radius.
        /// </value>
        [Description("Corner rounding radius, in pixels.")]
        [DefaultValue(10)]
        public int CornerRoundRadius
        {
            get
            {
                return m_iCornerRoundRadius;
            }
            set
            {
                // Values below 1 are stored as 1.
                if (value < 1)
                {
                    value = 1;
                }
                m_iCornerRoundRadius = value;
                ysris(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether text is rendered on layers.
        /// </summary>
        /// <value>
        ///   <c>true</c> if text is rendered on layers; otherwise, <c>false</c>.
        /// </value>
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
                m_bLayerGrouping = value;
                ysris(this, this, 0u, "");
            }
        }

        #endregion


        #region * private types *

        /// <summary>
        /// None between drags; Moving for body drags; the others for the nib drags that ycjuo
        /// starts.
        /// </summary>
        internal enum DragMode
        {
            None,
            Moving,
            AnchorAdjust,
            Resize,
            Rotate,
            TargetMove
        }


        /// <summary>
        /// What the last hit test found under the pointer; Body stands for the shape, border, arrow
        /// or text.
        /// </summary>
        internal enum NibHit
        {
            None,
            Body,
            Anchor,
            Resize,
            Rotate,
            Target
        }

        #endregion
    }
}
