/*
 * Holds the state of a chart annotation: a box with text, a border, fill and shadow, plus an arrow
 * from the box to a target point, with nibs for resizing, rotating, moving the anchor and moving
 * the target by mouse. Construction runs Construct once, which builds each default sub-object and
 * pushes it into its dependency property with SetCurrentValue. The private Set* methods replace a
 * sub-object: they dispose the old one, give the new one this owner, or rebuild the default when
 * handed null. Most working render and mouse fields come in pairs suffixed 0 and 1, matching the
 * two entries of m_aIsDrawDataDirty. OnDeserialized recreates non-serialized working fields after
 * a load.
 */
using ViewBase = ElvaRo.WPF.BindableCharting.Views.ViewBase;
namespace ElvaRo.WPF.BindableCharting.Annotations
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using ElvaRo;
    using ElvaRo.WPF.BindableCharting.Views;
    using ElvaRo.RenderingEngine;
    using IDDContainer = ElvaRo.WPF.BindableCharting.IDDContainer;
    using ViewBase = ElvaRo.WPF.BindableCharting.Views.ViewBase;
    using GradientFill = ElvaRo.WPF.BindableCharting.GradientFill;
    using LineAntialias = ElvaRo.WPF.BindableCharting.LineAntialias;
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.WPF.BindableCharting.TypeConverters;
    using ElvaRo.WPF.BindableCharting.Annotations;
    using System.Windows.Controls;
    using ElvaRo.RenderingEngines.Gdi;
    using ElvaRo.Common.InternalExtensions;

    public abstract partial class AnnotationBase : DraggableObject, IDDContainer
    {
        /// <summary>
        /// Assigned only by the public constructor; the internal constructor leaves it null.
        /// </summary>
        [NonSerialized]
        internal ViewBase m_ownerView;
        /// <summary>
        /// Render data in pairs suffixed 0 and 1. These are not serialized and OnDeserialized does
        /// not rebuild them, so after a load they stay null until filled again.
        /// </summary>
        [NonSerialized]
        internal DrawData m_ddArrowLineDrawData0;
        [NonSerialized]
        internal DrawData m_ddArrowLineDrawData1;
        [NonSerialized]
        internal DrawData m_ddArrowBeginTip0;
        [NonSerialized]
        internal DrawData m_ddArrowBeginTip1;
        [NonSerialized]
        internal DrawData m_ddArrowEndTip0;
        [NonSerialized]
        internal DrawData m_ddArrowEndTip1;
        [NonSerialized]
        internal DrawData m_ddBorder0;
        [NonSerialized]
        internal DrawData m_ddBorder1;
        [NonSerialized]
        internal DrawData m_ddBorderFill0;
        [NonSerialized]
        internal DrawData m_ddBorderFill1;
        [NonSerialized]
        internal DrawData m_ddFillStencil0;
        [NonSerialized]
        internal DrawData m_ddFillStencil1;
        [NonSerialized]
        internal DrawData m_ddShadowFillStencil0;
        [NonSerialized]
        internal DrawData m_ddShadowFillStencil1;
        /// <summary>
        /// One draw-data entry per resize nib, with one array for each of the two render sets.
        /// </summary>
        [NonSerialized]
        internal DrawData[] m_aSelectedStateResizeNibsDD0;
        [NonSerialized]
        internal DrawData[] m_aSelectedStateResizeNibsDD1;
        [NonSerialized]
        internal DrawData m_ddSelectedStateRotationNib0;
        [NonSerialized]
        internal DrawData m_ddSelectedStateRotationNib1;
        [NonSerialized]
        internal DrawData m_ddSelectedStateAnchorNib0;
        [NonSerialized]
        internal DrawData m_ddSelectedStateAnchorNib1;
        [NonSerialized]
        internal DrawData m_ddSelectedStateTargetNib0;
        [NonSerialized]
        internal DrawData m_ddSelectedStateTargetNib1;

        /// <summary>
        /// Two dirty flags, one for each render set. Field initializers do not run on
        /// deserialization, so OnDeserialized creates this array again and marks only entry 0
        /// dirty.
        /// </summary>
        [NonSerialized]
        internal bool[] m_aIsDrawDataDirty = new bool[2];
        /// <summary>
        /// GDI draw data kept separately from the DrawData pairs above; the arrow line and tips use
        /// lists, while border and stencils use a single item.
        /// </summary>
        [NonSerialized]
        internal List<DrawDataGdi> m_ddGDIArrowLineDrawData;
        [NonSerialized]
        internal List<DrawDataGdi> m_ddGDIArrowBeginTip;
        [NonSerialized]
        internal List<DrawDataGdi> m_ddGDIArrowEndTip;
        [NonSerialized]
        internal DrawDataGdi m_ddGDIBorder;
        [NonSerialized]
        internal DrawDataGdi m_ddGDIFillStencil;
        [NonSerialized]
        internal DrawDataGdi m_ddGDIShadowFillStencil;


        /// <summary>
        /// -1 means no resize nib is under the mouse. OnDeserialized resets it to -1.
        /// </summary>
        [NonSerialized]
        internal int m_iMouseOverResizeNibIndex = -1;
        /// <summary>
        /// Copy of the hovered nib index taken on mouse down; it also starts at -1 and is reset to
        /// -1 after a load.
        /// </summary>
        [NonSerialized]
        private int m_iMouseOverResizeNibIndexMouseDown = -1;
        /// <summary>
        /// Built in CreateLineStyleBorder as a white line of width 1 with no owner. It has no
        /// dependency property and is never serialized.
        /// </summary>
        [NonSerialized]
        private LineStyle m_lsFillBorder;
        /// <summary>
        /// The field initializer creates this list and Construct replaces it. After a load, only
        /// OnDeserialized supplies it, because initializers are skipped.
        /// </summary>
        [NonSerialized]
        internal List<BatchTextDrawItem> m_listBatchTexts = new List<BatchTextDrawItem>();
        /// <summary>
        /// Packed ARGB value built from alpha 100 and ColorRD.Green. It is recomputed after
        /// deserialization because the field initializer does not run then.
        /// </summary>
        [NonSerialized]
        private int m_ciStencilColor = ColorRD.FromArgb(100, ColorRD.Green).ToArgb();
        /// <summary>
        /// RectangleRD.Empty means the text has not been measured. SetAnnotationText and
        /// OnDeserialized both set it back to Empty.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_rectTextMeasured = RectangleRD.Empty;
        /// <summary>
        /// OnDeserialized resets this to Idle, so a loaded annotation never starts in the middle of
        /// a drag.
        /// </summary>
        [NonSerialized]
        internal SelectedState m_eSelectedState;
        /// <summary>
        /// Angle captured when a rotation starts.
        /// </summary>
        [NonSerialized]
        internal double m_dAngleOnRotateStart;
        /// <summary>
        /// OnDeserialized resets this to None.
        /// </summary>
        [NonSerialized]
        internal MouseOverState m_eMouseOverState;

        /// <summary>
        /// Box size and location captured at mouse down for each render set. Drag handling can then
        /// measure movement from these values instead of from the running values.
        /// </summary>
        [NonSerialized]
        internal SizeFloat m_renderSizeBoxMouseDown0;
        [NonSerialized]
        internal SizeFloat m_renderSizeBoxMouseDown1;
        [NonSerialized]
        internal PointFloat m_pnRenderLocationCoordOnMouseDown0;
        [NonSerialized]
        internal PointFloat m_pnRenderLocationCoordOnMouseDown1;
        [NonSerialized]
        internal PointFloat m_pnRenderBoxCenterMouseDown0;
        [NonSerialized]
        internal PointFloat m_pnRenderBoxCenterMouseDown1;
        /// <summary>
        /// Mouse position at mouse down. The deltas passed to AdjustSizeAndLocation are measured
        /// from this point.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_pnMouseDownCoord;
        [NonSerialized]
        internal PointFloat m_pnAnchorOnMouseDown;
        /// <summary>
        /// Target position captured at mouse down, one for each render set.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_pnTargetCoordOnMouseDown0;
        [NonSerialized]
        internal PointFloat m_pnTargetCoordOnMouseDown1;
        /// <summary>
        /// Set 0 starts at the origin. Set 1 starts at float.MinValue on both axes in Construct and
        /// again in OnDeserialized.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_pnTextLocation0;
        [NonSerialized]
        internal PointFloat m_pnTextLocation1;
        [NonSerialized]
        internal PointFloat m_pnTextAnchor0;
        [NonSerialized]
        internal PointFloat m_pnTextAnchor1;
        [NonSerialized]
        internal SizeFloat m_renderSizeBox0;
        [NonSerialized]
        internal SizeFloat m_renderSizeBox1;

        /// <summary>
        /// Scratch draw data for the arrow line and its two tips. It is private and has no 0/1
        /// pair.
        /// </summary>
        [NonSerialized]
        private DrawData m_ddArrowLineTemp;
        [NonSerialized]
        private DrawData m_ddArrowBeginTipTemp;
        [NonSerialized]
        private DrawData m_ddArrowEndTipTemp;
        /// <summary>
        /// Border rectangles for each render set, plus a scratch rectangle.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_rectBorder0;
        [NonSerialized]
        internal RectangleRD m_rectBorder1;
        [NonSerialized]
        internal RectangleRD m_rectBorderTemp;

        /// <summary>
        /// Screen positions of the target and the box location for each render set.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_pnRenderTargetCoord0;
        [NonSerialized]
        internal PointFloat m_pnRenderTargetCoord1;
        [NonSerialized]
        internal PointFloat m_pnRenderLocationCoord0;
        [NonSerialized]
        internal PointFloat m_pnRenderLocationCoord1;
        /// <summary>
        /// Fill size for each render set. The fill anchor that follows has only one copy.
        /// </summary>
        [NonSerialized]
        internal SizeFloat m_renderFillSize0;
        [NonSerialized]
        internal SizeFloat m_renderFillSize1;
        [NonSerialized]
        internal PointFloat m_pnRenderFillAnchor;
        /// <summary>
        /// Four box corners for each render set, followed by copies captured at mouse down.
        /// Construct and OnDeserialized both allocate each array with length 4.
        /// </summary>
        [NonSerialized]
        internal PointFloat[] m_aRenderCorners0;
        [NonSerialized]
        internal PointFloat[] m_aRenderCorners1;
        [NonSerialized]
        internal PointFloat[] m_aMouseDownRenderCorners0;
        [NonSerialized]
        internal PointFloat[] m_aMouseDownRenderCorners1;
        /// <summary>
        /// Main box rectangle and its center point for each render set.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_rectMainBox0;
        [NonSerialized]
        internal RectangleRD m_rectMainBox1;
        [NonSerialized]
        internal PointFloat m_pnRenderBoxCenter0;
        [NonSerialized]
        internal PointFloat m_pnRenderBoxCenter1;

        /// <summary>
        /// Fields without NonSerialized are persisted. The default style is a rectangle with an
        /// arrow.
        /// </summary>
        internal AnnotationStyle m_style = AnnotationStyle.RectangleArrow;
        internal AnnotationNibStyle m_nibStyle;
        /// <summary>
        /// Construct creates the anchor at (0.5, 0.5) and the location at (150, 50).
        /// </summary>
        internal PointDoubleXY m_pnAnchor;
        internal PointDoubleXY m_pnLocationScreenCoords;
        internal CoordinateSystem m_locationCoordSystem;
        /// <summary>
        /// By default the target is given in axis values. The target screen coordinate that follows
        /// starts at (0, 0).
        /// </summary>
        internal AnnotationTargetCoordinates m_targetCoordSystem = AnnotationTargetCoordinates.AxisValues;
        internal PointDoubleXY m_targetScreenCoord;
        /// <summary>
        /// Construct gives this offset a default of (0, -60).
        /// </summary>
        internal PointDoubleXY m_pnLocationRelativeOffset;
        internal AnnotationTextStyle m_textStyle;
        internal SizeDoubleXY m_sizeScreenCoords;
        /// <summary>
        /// The initializer sets the end tip to Arrow. Construct sets it to Arrow again and sets the
        /// begin tip to Circle, then pushes both to their dependency properties.
        /// </summary>
        internal ArrowStyle m_arrowStyleBegin;
        internal ArrowStyle m_arrowStyleEnd = ArrowStyle.Arrow;
        /// <summary>
        /// Persisted aspect ratio of the end tip. Its square-root companion is recomputed on load,
        /// for example a ratio of 4 gives 2.
        /// </summary>
        internal double m_dArrowEndAspectRatio = 1.0;
        /// <summary>
        /// Not serialized; it is derived again from m_dArrowEndAspectRatio on load.
        /// </summary>
        [NonSerialized]
        internal double m_dArrowEndAspectRatioSquareRooted = 1.0;
        internal Fill m_fill;
        internal Shadow m_shadow;
        internal LineStyle m_lineStyleBorder;
        internal LineStyle m_lineStyleArrow;
        /// <summary>
        /// All four mouse-interaction permissions default to true.
        /// </summary>
        internal bool m_bAllowRotateByMouse = true;
        internal bool m_bAllowAnchorAdjustByMouse = true;
        internal bool m_bAllowResizeByMouse = true;
        internal bool m_bAllowTargetMoveByMouse = true;
        internal bool m_bBorderVisible = true;
        /// <summary>
        /// Default text. Change it through SetAnnotationText so the row cache below is cleared.
        /// </summary>
        internal string m_strText = "Annotation";
        /// <summary>
        /// Defaults are an auto-size padding of 12 and a corner radius of 10.
        /// </summary>
        internal int m_iAutoSizePadding = 12;
        internal int m_iCornerRoundRadius = 10;
        /// <summary>
        /// Rotation angle of the box.
        /// </summary>
        internal double m_dAngle;
        internal bool m_bLayerGrouping;

        /// <summary>
        /// Location and target as axis values for the GDI path. Construct and OnDeserialized both
        /// start them as new points.
        /// </summary>
        [NonSerialized]
        internal PointDoubleXY m_pnLocationAsAxisValueForGDI;
        [NonSerialized]
        internal PointDoubleXY m_pnTargetLocationAsAxisValueForGDI;
        /// <summary>
        /// Screen location and relative offset captured at mouse down.
        /// </summary>
        [NonSerialized]
        internal PointFloat m_pnScreenLocationOnMouseDown;
        [NonSerialized]
        internal PointFloat m_pnRelativeOffsetOnMouseDown;
        /// <summary>
        /// Working angles kept during rotation. They are not serialized.
        /// </summary>
        [NonSerialized]
        internal double m_dAngleStart;
        [NonSerialized]
        internal double m_dOrigAngle;

        /// <summary>
        /// Persisted, but Construct builds it with a null owner as a solid fill that uses only a
        /// white color. It is never pushed to a dependency property.
        /// </summary>
        internal Fill m_fillBorder;

        /// <summary>
        /// Cache of the text split into rows. SetAnnotationText clears the strings and the count,
        /// but it does not clear the widths or the row height.
        /// </summary>
        internal float[] m_fRowWidths;
        internal float m_fRowHeight;
        internal int m_iRowCount;
        internal string[] m_sRowStrings;

        /// <summary>
        /// Guards Construct against a second run. It is serialized, so after a load it keeps its
        /// saved value.
        /// </summary>
        private bool m_bConstructed;

        #region Constructors

        /// <summary>
        /// Creates an annotation without an owner view. m_ownerView stays null.
        /// </summary>
        internal AnnotationBase()
        {
            this.Construct();
        }

        /// <summary>
        /// Passes the owner to the base and stores it before Construct, so the owner reference is
        /// set before any default sub-object is built.
        /// </summary>
        public AnnotationBase(ViewBase owner)
            : base(owner)
        {
            m_ownerView = owner;
            this.Construct();
        }

        #endregion Constructors

        #region Abstract members

        /// <summary>
        /// Subclasses map the visible X axis range, and the sweep page when one is given, to screen
        /// positions and sizes.
        /// </summary>
        internal abstract PointFloat GetTargetCoordinate(double xAxisMin, double xAxisMax, int sweepPageIndex = 0);

        internal abstract PointFloat GetLocationCoordinate(double xAxisMin, double xAxisMax, int sweepPageIndex = 0);

        internal abstract SizeFloat GetSizeInScreenCoordinates(double xAxisMin, double xAxisMax, int sweepPageIndex = 0);

        internal abstract SizeFloat GetSizeInScreenCoordinatesGDI();

        /// <summary>
        /// The ref flag lets event handling set cancelRendering to tell the caller to skip
        /// rendering.
        /// </summary>
        internal abstract void RaiseLocationAxisValuesChangedByUserEvent(ref bool cancelRendering);

        internal abstract void RaiseTargetChangedByUserEvent(ref bool cancelRendering);

        /// <summary>
        /// Resizes from values captured at mouse down: the original location, corners, size and
        /// center, plus how far each edge moved. fireEvent controls whether change events are
        /// raised.
        /// </summary>
        internal abstract void AdjustSizeAndLocation(PointFloat pnRenderLocationCoordOnMouseDown, PointFloat[] mouseDownRenderCorners, SizeFloat originalSize, PointFloat centerPoint, PointFloat originalLocationCoord, float fDeltaUp, float fDeltaRight, float fDeltaDown, float fDeltaLeft, bool fireEvent = true);

        /// <summary>
        /// Subclasses report whether the box size follows the text.
        /// </summary>
        internal abstract bool IsAutoSized();

        #endregion Abstract members

        /// <summary>
        /// Builds every default sub-object in a fixed order. Each Create* call disposes any object
        /// already present, then assigns the new one and pushes it into its dependency property.
        /// </summary>
        private void Construct()
        {
            // Running twice would dispose and replace sub-objects that callers may already hold,
            // so a second call throws instead.
            if (m_bConstructed)
                throw new Exception("Calling construct method twice!");

            this.CreateSizeScreenCoords();
            this.CreateLocationScreenCoords();
            this.CreateAnchor();
            this.CreateFill(255);
            this.CreateLineStyleBorder();
            this.CreateTextStyle();
            this.CreateNibStyle();
            this.CreateLineStyleArrow();
            m_arrowStyleBegin = ArrowStyle.Circle;
            m_arrowStyleEnd = ArrowStyle.Arrow;
            this.CreateShadow();
            // Lets a drag move the anchor and the target together with the box, through the base
            // class setting.
            this.m_bAllowSecondaryDragging = MultipleMouseMoveObjects.AnchorAndTarget;
            m_pnTextLocation0 = new PointFloat();
            m_pnTextLocation1 = new PointFloat(float.MinValue, float.MinValue);
            m_pnTextAnchor0 = new PointFloat();
            m_pnTextAnchor1 = new PointFloat();
            // The border fill has no owner and is configured through its fields only. No
            // SetCurrentValue follows.
            m_fillBorder = new Fill(null);
            ChartTools.SetColorRD(ref m_fillBorder.m_color, ColorRD.White, ref m_fillBorder.m_colorUI);
            m_fillBorder.m_enumStyle = RectFillStyle.ColorOnly;
            m_fillBorder.m_enumGradientFillType = GradientFill.Solid;
            this.CreateLocationRelativeOffset();
            this.CreateTargetScreenCoordinates();
            m_aRenderCorners0 = new PointFloat[4];
            m_aRenderCorners1 = new PointFloat[4];
            m_aMouseDownRenderCorners0 = new PointFloat[4];
            m_aMouseDownRenderCorners1 = new PointFloat[4];
            m_listBatchTexts = new List<BatchTextDrawItem>();
            // Copies the arrow-style fields, set above, into their dependency properties so the
            // properties match the fields.
            SetCurrentValue(ArrowStyleBeginProperty, m_arrowStyleBegin);
            SetCurrentValue(ArrowStyleEndProperty, m_arrowStyleEnd);
            m_pnLocationAsAxisValueForGDI = new PointDoubleXY();
            m_pnTargetLocationAsAxisValueForGDI = new PointDoubleXY();

            // Set last, so the guard counts a run only after every step has finished.
            m_bConstructed = true;
        }



        /// <summary>
        /// Runs after the object graph is deserialized. Constructors and field initializers are
        /// skipped then, so every non-serialized working field that later code reads without checks
        /// is recreated here.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized()]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_pnLocationAsAxisValueForGDI = new PointDoubleXY();
            // Marks render set 0 as needing a rebuild and set 1 as clean.
            m_aIsDrawDataDirty = new bool[2] { true, false };
            // Recomputes the non-serialized square root from the persisted ratio, for example 2.25
            // gives 1.5.
            m_dArrowEndAspectRatioSquareRooted = Math.Sqrt(m_dArrowEndAspectRatio);
            m_eSelectedState = SelectedState.Idle;
            m_iMouseOverResizeNibIndex = -1;
            m_iMouseOverResizeNibIndexMouseDown = -1;
            m_pnLocationAsAxisValueForGDI = new PointDoubleXY();
            m_eMouseOverState = MouseOverState.None;
            m_listBatchTexts = new List<BatchTextDrawItem>();
            m_rectTextMeasured = RectangleRD.Empty;
            m_pnTextLocation0 = new PointFloat();
            m_pnTextLocation1 = new PointFloat(float.MinValue, float.MinValue);
            m_pnTextAnchor0 = new PointFloat();
            m_pnTextAnchor1 = new PointFloat();
            m_aRenderCorners0 = new PointFloat[4];
            m_aRenderCorners1 = new PointFloat[4];
            m_aMouseDownRenderCorners0 = new PointFloat[4];
            m_aMouseDownRenderCorners1 = new PointFloat[4];
            m_ciStencilColor = ColorRD.FromArgb(100, ColorRD.Green).ToArgb();
            m_pnLocationAsAxisValueForGDI = new PointDoubleXY();
            m_pnTargetLocationAsAxisValueForGDI = new PointDoubleXY();

        }

        /// <summary>
        /// Each Create* method disposes the current object if there is one, makes a new one owned
        /// by this annotation, and sets it as the property's current value. Size defaults to 100 by
        /// 50.
        /// </summary>
        private void CreateSizeScreenCoords()
        {
            if (m_sizeScreenCoords != null)
                m_sizeScreenCoords.Dispose();
            m_sizeScreenCoords = new SizeDoubleXY(this, 100, 50);
            SetCurrentValue(SizeScreenCoordsProperty, m_sizeScreenCoords);
        }

        private void CreateLocationScreenCoords()
        {
            if (m_pnLocationScreenCoords != null)
                m_pnLocationScreenCoords.Dispose();

            m_pnLocationScreenCoords = new PointDoubleXY(this, 150, 50);
            SetCurrentValue(LocationScreenCoordsProperty, m_pnLocationScreenCoords);
        }

        private void CreateAnchor()
        {
            if (m_pnAnchor != null)
                m_pnAnchor.Dispose();

            m_pnAnchor = new PointDoubleXY(this, 0.5, 0.5);
            SetCurrentValue(AnchorProperty, m_pnAnchor);
        }

        /// <summary>
        /// The same alpha is used for both the main color and the gradient color, with a linear
        /// gradient. Construct and SetFill(null) both pass 255, which gives opaque colors.
        /// </summary>
        private void CreateFill(int iFillAlpha)
        {
            if (m_fill != null)
                m_fill.Dispose();

            m_fill = new Fill(this);

            // SetColor stores the platform color in m_colorUI and a matching value in m_color, so
            // both fields agree.
            ChartTools.SetColor(ref m_fill.m_colorUI, ColorRD.FromArgb(iFillAlpha, 255, 255, 192).ToPlatColor(), ref m_fill.m_color);

            ChartTools.SetColor(ref m_fill.m_colorGradientUI, ColorRD.FromArgb(iFillAlpha, 255, 128, 0).ToPlatColor(), ref m_fill.m_colorGradient);
            m_fill.m_enumGradientFillType = GradientFill.Linear;

            // Each Fill field is pushed into its own dependency property before the fill is
            // assigned to the annotation.
            m_fill.SetCurrentValue(Fill.ColorProperty, m_fill.m_colorUI);
            m_fill.SetCurrentValue(Fill.GradientColorProperty, m_fill.m_colorGradientUI);
            m_fill.SetCurrentValue(Fill.GradientFillProperty, m_fill.m_enumGradientFillType);
            SetCurrentValue(AnnotationBase.FillProperty, m_fill);
        }

        /// <summary>
        /// Border default is width 2 with normal anti-aliasing. The unowned white fill-border line
        /// of width 1 is rebuilt here as well.
        /// </summary>
        private void CreateLineStyleBorder()
        {
            if (m_lineStyleBorder != null)
                m_lineStyleBorder.Dispose();

            m_lineStyleBorder = new LineStyle(this);

            ChartTools.SetColorRD(ref m_lineStyleBorder.m_color, DefaultColors.AnnotationBorder.ToColorRD(), ref m_lineStyleBorder.m_colorUI);
            m_lineStyleBorder.m_dWidth = 2.0;
            m_lineStyleBorder.m_enumAntiAliasing = LineAntialias.Normal;
            m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, m_lineStyleBorder.m_colorUI);
            m_lineStyleBorder.SetCurrentValue(LineStyle.WidthProperty, m_lineStyleBorder.m_dWidth);
            m_lineStyleBorder.SetCurrentValue(LineStyle.AntiAliasingProperty, m_lineStyleBorder.m_enumAntiAliasing);
            SetCurrentValue(AnnotationBase.BorderLineStyleProperty, m_lineStyleBorder);

            if (m_lsFillBorder != null)
                m_lsFillBorder.Dispose();

            m_lsFillBorder = new LineStyle();
            ChartTools.SetColorRD(ref m_lsFillBorder.m_color, ColorRD.White, ref m_lsFillBorder.m_colorUI);
            m_lsFillBorder.m_dWidth = 1.0;
        }

        private void CreateTextStyle()
        {
            if (m_textStyle != null)
                m_textStyle.Dispose();

            m_textStyle = new AnnotationTextStyle(this, FontUsage.AnnotationBase);

            // Text shadow is turned off, and the change is pushed to its dependency property so
            // the two agree.
            m_textStyle.m_shadow.m_style = TextShadowStyle.Off;
            m_textStyle.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_textStyle.m_shadow.m_style);
            SetCurrentValue(TextStyleProperty, m_textStyle);
        }

        private void CreateNibStyle()
        {
            if (m_nibStyle != null)
                m_nibStyle.Dispose();

            m_nibStyle = new AnnotationNibStyle(this);
            SetCurrentValue(NibStyleProperty, m_nibStyle);
        }

        /// <summary>
        /// Arrow line default is width 3 with normal anti-aliasing.
        /// </summary>
        private void CreateLineStyleArrow()
        {
            if (m_lineStyleArrow != null)
                m_lineStyleArrow.Dispose();

            m_lineStyleArrow = new LineStyle(this);

            ChartTools.SetColorRD(ref m_lineStyleArrow.m_color, DefaultColors.AnnotationArrow.ToColorRD(), ref m_lineStyleArrow.m_colorUI);
            m_lineStyleArrow.m_dWidth = 3.0;
            m_lineStyleArrow.m_enumAntiAliasing = LineAntialias.Normal;
            m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, m_lineStyleArrow.m_colorUI);
            m_lineStyleArrow.SetCurrentValue(LineStyle.WidthProperty, m_lineStyleArrow.m_dWidth);

            m_lineStyleArrow.SetCurrentValue(LineStyle.AntiAliasingProperty, m_lineStyleArrow.m_enumAntiAliasing);
            SetCurrentValue(AnnotationBase.ArrowLineStyleProperty, m_lineStyleArrow);
        }

        private void CreateShadow()
        {
            if (m_shadow != null)
                m_shadow.Dispose();

            m_shadow = new Shadow(this);
            // Offset is 3 pixels right and 3 pixels down. UpdateDPValues is needed because the raw
            // fields were set directly.
            m_shadow.m_offset.m_iX = 3;
            m_shadow.m_offset.m_iY = 3;
            m_shadow.m_offset.UpdateDPValues();
            SetCurrentValue(ShadowProperty, m_shadow);
        }

        private void CreateLocationRelativeOffset()
        {
            if (m_pnLocationRelativeOffset != null)
                m_pnLocationRelativeOffset.Dispose();

            m_pnLocationRelativeOffset = new PointDoubleXY(this, 0, -60);
            SetCurrentValue(LocationRelativeOffsetProperty, m_pnLocationRelativeOffset);
        }

        private void CreateTargetScreenCoordinates()
        {
            if (m_targetScreenCoord != null)
                m_targetScreenCoord.Dispose();

            m_targetScreenCoord = new PointDoubleXY(this, 0, 0);
            SetCurrentValue(TargetScreenCoordsProperty, m_targetScreenCoord);
        }

        #region Methods

        #region Setters

        /// <summary>
        /// Disposes the old object only when a different instance arrives, so assigning the same
        /// object again does not dispose it. A non-null value is re-owned by this annotation, and
        /// null rebuilds the default. The setters that follow use the same pattern.
        /// </summary>
        private void SetNibStyle(AnnotationNibStyle nibStyle)
        {
            if (m_nibStyle != null && m_nibStyle != nibStyle)
            {
                m_nibStyle.Dispose();
            }
            m_nibStyle = nibStyle;
            if (m_nibStyle != null)
                m_nibStyle.SetSubNodeOwners(this);
            else
                CreateNibStyle();
        }

        private void SetAnchor(PointDoubleXY value)
        {
            if (m_pnAnchor != null && m_pnAnchor != value)
                m_pnAnchor.Dispose();
            m_pnAnchor = value;
            if (m_pnAnchor != null)
                m_pnAnchor.SetSubNodeOwners(this);
            else
                CreateAnchor();
        }

        private void SetLocationScreenCoords(PointDoubleXY value)
        {
            if (m_pnLocationScreenCoords != null && m_pnLocationScreenCoords != value)
            {
                m_pnLocationScreenCoords.Dispose();
            }
            m_pnLocationScreenCoords = value;
            if (m_pnLocationScreenCoords != null)
                m_pnLocationScreenCoords.SetSubNodeOwners(this);
            else
                CreateLocationScreenCoords();
        }

        private void SetTargetScreenCoord(PointDoubleXY value)
        {
            if (m_targetScreenCoord != null && m_targetScreenCoord != value)
            {
                m_targetScreenCoord.Dispose();
            }
            m_targetScreenCoord = value;
            if (m_targetScreenCoord != null)
                m_targetScreenCoord.SetSubNodeOwners(this);
            else
                CreateTargetScreenCoordinates();
        }

        private void SetLocationRelativeOffset(PointDoubleXY value)
        {
            if (m_pnLocationRelativeOffset != null && m_pnLocationRelativeOffset != value)
            {
                m_pnLocationRelativeOffset.Dispose();
            }
            m_pnLocationRelativeOffset = value;
            if (m_pnLocationRelativeOffset != null)
                m_pnLocationRelativeOffset.SetSubNodeOwners(this);
            else
                CreateLocationRelativeOffset();
        }

        private void SetTextStyle(AnnotationTextStyle value)
        {
            if (m_textStyle != null && m_textStyle != value)
                m_textStyle.Dispose();
            m_textStyle = value;
            if (m_textStyle != null)
                m_textStyle.SetSubNodeOwners(this);
            else
                this.CreateTextStyle();
        }

        private void SetSizeScreenCoords(SizeDoubleXY value)
        {
            if (m_sizeScreenCoords != null && m_sizeScreenCoords != value)
            {
                m_sizeScreenCoords.Dispose();
            }
            m_sizeScreenCoords = value;
            if (m_sizeScreenCoords != null)
                m_sizeScreenCoords.SetSubNodeOwners(this);
            else
                this.CreateSizeScreenCoords();
        }

        /// <summary>
        /// A null fill is replaced by the default fill at full alpha 255.
        /// </summary>
        private void SetFill(Fill value)
        {
            if (m_fill != null && m_fill != value)
                m_fill.Dispose();
            m_fill = value;
            if (m_fill != null)
                m_fill.SetSubNodeOwners(this);
            else
                this.CreateFill(255);
        }

        private void SetShadow(Shadow value)
        {
            if (m_shadow != null && m_shadow != value)
                m_shadow.Dispose();
            m_shadow = value;
            if (m_shadow != null)
                m_shadow.SetSubNodeOwners(this);
            else
                CreateShadow();
        }

        private void SetBorderLineStyle(LineStyle value)
        {
            if (m_lineStyleBorder != null && m_lineStyleBorder != value)
            {
                m_lineStyleBorder.Dispose();
            }
            m_lineStyleBorder = value;
            if (m_lineStyleBorder != null)
                m_lineStyleBorder.SetSubNodeOwners(this);
            else
                CreateLineStyleBorder();
        }

        private void SetArrowLineStyle(LineStyle value)
        {
            if (m_lineStyleArrow != null && m_lineStyleArrow != value)
                m_lineStyleArrow.Dispose();
            m_lineStyleArrow = value;
            if (m_lineStyleArrow != null)
                m_lineStyleArrow.SetSubNodeOwners(this);
            else
                CreateLineStyleArrow();
        }

        #endregion Setters

        /// <summary>
        /// Stores the text and clears the row cache and the measured rectangle, so the next layout
        /// splits and measures the new text again.
        /// </summary>
        private void SetAnnotationText(string value)
        {
            m_strText = value;
            m_sRowStrings = null;
            m_iRowCount = 0;
            m_rectTextMeasured = RectangleRD.Empty;
        }

        #endregion Methods

        #region ordering

        /// <summary>
        /// Gives opportunity to change the order
        /// </summary>
        public void ChangeOrder(OrderChangeAction action)
        {
            //parent property changed event
            ChildPropertyChanged(this, this, 8192u, action.ToString());
        }

        #endregion

    }
}
