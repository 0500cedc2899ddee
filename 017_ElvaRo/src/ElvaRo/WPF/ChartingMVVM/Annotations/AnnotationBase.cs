/*
 * Defines the abstract base for chart annotations. It holds serialized style and geometry settings
 * next to non-serialized render state, much of it in pairs suffixed 0 and 1 that match the two set
 * indices of FreeDrawDataSet and m_bDirty. Construct builds every owned sub-object with defaults
 * through the Create* helpers and pushes each into its property with SetCurrentValue. The Set*
 * helpers swap an owned sub-object, dispose the replaced one and rebuild a default when given
 * null. OnDeserialized restores transient state after formatter deserialization, and Dispose
 * releases owned objects and both draw-data sets. Derived classes provide coordinate conversion
 * and arrow layout through the abstract members.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.ChartingMVVM.Views;
using DrawDataGdi = global::RenderPrimitive;

namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    /// <summary>
    /// Annotation base class.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("Annotation base class.")]
    public abstract partial class AnnotationBase : DraggableObject, IDDContainer
    {
	    /// <summary>
	    /// Fields ending in 0 and 1 come in pairs, one per draw-data set. This pairing matches the
	    /// 0/1 indexing that FreeDrawDataSet and m_bDirty use.
	    /// </summary>
	    internal PointDoubleXY m_pnTargetLocationAsAxisValueForGDI;
	    internal DrawData[] m_aSelectedStateResizeNibsDD1;
	    internal double m_dAngleOnRotateStart;
	    internal double m_dAngleStart;
	    internal double m_dOrigAngle;
	    internal DrawData m_ddArrowBeginTip1;
	    internal DrawData m_ddArrowEndTip1;
	    internal DrawData m_ddArrowLineDrawData1;
	    internal DrawData m_ddBorder1;
	    internal DrawData m_ddBorderFill1;
	    internal DrawData m_ddFillStencil1;
	    internal List<DrawDataGdi> m_ddGDIArrowLineDrawData;
	    internal List<DrawDataGdi> m_ddGDIArrowBeginTip;
	    internal List<DrawDataGdi> m_ddGDIArrowEndTip;
	    internal DrawDataGdi m_ddGDIBorder;
	    internal DrawDataGdi m_ddGDIFillStencil;
	    internal DrawDataGdi m_ddGDIShadowFillStencil;
	    internal DrawData m_ddSelectedStateAnchorNib1;
	    internal DrawData m_ddSelectedStateRotationNib1;
	    internal DrawData m_ddSelectedStateTargetNib1;
	    internal PointFloat m_pnAnchorOnMouseDown;
	    internal PointDoubleXY m_pnLocationAsAxisValueForGDI;
	    internal PointFloat m_pnMouseDownCoord;
	    internal PointFloat m_pnRelativeOffsetOnMouseDown;
	    internal PointFloat m_pnRenderFillAnchor;
	    internal PointFloat m_pnScreenLocationOnMouseDown;
	    internal PointFloat m_pnTextAnchor1;
	    internal PointFloat m_pnTextLocation1;
	    internal RectangleRD m_rectMainBox0;
	    internal RectangleRD m_rectMainBox1;
	    internal SizeFloat m_renderFillSize1;
	    internal PointFloat m_pnRenderBoxCenter0;
	    internal PointFloat m_pnRenderBoxCenter1;
	    internal PointFloat m_pnRenderBoxCenterMouseDown0;
	    internal PointFloat m_pnRenderBoxCenterMouseDown1;
	    internal PointFloat m_pnRenderLocationCoord1;
	    internal PointFloat m_pnRenderLocationCoordOnMouseDown0;
	    internal PointFloat m_pnRenderLocationCoordOnMouseDown1;
	    internal PointFloat m_pnRenderTargetCoord0;
	    internal PointFloat m_pnRenderTargetCoord1;
	    internal PointFloat m_pnTargetCoordOnMouseDown0;
	    internal PointFloat m_pnTargetCoordOnMouseDown1;
	    internal SizeFloat m_renderSizeBox0;
	    internal SizeFloat m_renderSizeBox1;
	    internal SizeFloat m_renderSizeBoxMouseDown0;
	    internal SizeFloat m_renderSizeBoxMouseDown1;
	    /// <summary>
	    /// Holds two flags, one per set index, allocated with the object and all false at first.
	    /// </summary>
	    internal bool[] m_aIsDrawDataDirty = new bool[2];
	    /// <summary>
	    /// Starts at 1.0. Nothing in this class changes it.
	    /// </summary>
	    internal double m_dArrowEndSqrtAspectRatio = 1.0;
	    internal DrawData[] m_aSelectedStateResizeNibsDD0;
	    internal DrawData m_ddArrowBeginTip0;
	    internal DrawData m_ddArrowEndTip0;
	    internal DrawData m_ddArrowLineDrawData0;
	    internal DrawData m_ddBorder0;
	    internal DrawData m_ddBorderFill0;
	    internal DrawData m_ddFillStencil0;
	    internal DrawData m_ddSelectedStateAnchorNib0;
	    internal DrawData m_ddSelectedStateRotationNib0;
	    internal DrawData m_ddSelectedStateTargetNib0;
	    internal DrawData m_ddShadowFillStencil0;
	    internal DrawData m_ddShadowFillStencil1;
	    internal RectangleRD m_layoutState; // the border bounds MakeBorderFillRectangle writes
	    internal MouseOverState m_eMouseOverState;
	    internal SelectedState m_eSelectedState;
	    /// <summary>
	    /// Allocated by the field initializer, so it is non-null on any constructed instance.
	    /// </summary>
	    internal List<BatchTextDrawItem> m_listBatchTexts = new List<BatchTextDrawItem>();
	    internal PointFloat m_pnRenderLocationCoord0;
	    internal PointFloat m_pnTextAnchor0;
	    internal PointFloat m_pnTextLocation0;
	    internal RectangleRD m_rectBorder0;
	    internal RectangleRD m_rectBorder1;
	    internal SizeFloat m_renderFillSize0;
        #region Fields

        /// <summary>
        /// Holds one dirty flag per draw-data set. FreeDrawDataSet sets the entry for the freed
        /// index to true. OnDeserialized resets the array to {true, false}.
        /// </summary>
        [NonSerialized]
        internal bool[] m_bDirty = new bool[2] { false, false };

        /// <summary>
        /// A value of -1 means no nib is being dragged. OnDeserialized restores -1 because
        /// serialization does not keep this field.
        /// </summary>
        [NonSerialized]
        internal int m_iDraggedNibIndex = -1;

        /// <summary>
        /// A value of -1 means no nib is hovered. Like the dragged index, it is reset after
        /// deserialization.
        /// </summary>
        [NonSerialized]
        internal int m_iHoveredNibIndex = -1;

        /// <summary>
        /// Set only by the public constructor. The parameterless constructor leaves it null, and
        /// Dispose clears it.
        /// </summary>
        [NonSerialized]
        internal ViewBase m_ownerView;

        /// <summary>
        /// Every buffer from here through m_anchorBuffer1 belongs to set 0 or set 1 by its suffix.
        /// FreeDrawDataSet(index, true) disposes and nulls one whole set.
        /// </summary>
        [NonSerialized]
        internal DrawDataBuffer m_bodyBuffer0;

        [NonSerialized]
        internal DrawDataBuffer m_bodyBuffer1;

        [NonSerialized]
        internal DrawDataBuffer m_borderBuffer0;

        [NonSerialized]
        internal DrawDataBuffer m_borderBuffer1;

        [NonSerialized]
        internal DrawDataBuffer m_arrowBuffer0;

        [NonSerialized]
        internal DrawDataBuffer m_arrowBuffer1;

        [NonSerialized]
        internal DrawDataBuffer m_textBuffer0;

        [NonSerialized]
        internal DrawDataBuffer m_textBuffer1;

        [NonSerialized]
        internal DrawDataBuffer m_nibBuffer0;

        [NonSerialized]
        internal DrawDataBuffer m_nibBuffer1;

        [NonSerialized]
        internal DrawDataBuffer m_shadowBuffer0;

        [NonSerialized]
        internal DrawDataBuffer m_shadowBuffer1;

        [NonSerialized]
        internal DrawDataBuffer m_arrowBeginBuffer0;

        [NonSerialized]
        internal DrawDataBuffer m_arrowBeginBuffer1;

        /// <summary>
        /// Arrays of buffers. FreeDrawDataSet disposes them with DrawDataBuffer.DisposeAll rather
        /// than one by one, then drops the array reference.
        /// </summary>
        [NonSerialized]
        internal DrawDataBuffer[] m_rowBuffers0;

        [NonSerialized]
        internal DrawDataBuffer[] m_rowBuffers1;

        [NonSerialized]
        internal DrawDataBuffer m_arrowEndBuffer0;

        [NonSerialized]
        internal DrawDataBuffer m_arrowEndBuffer1;

        [NonSerialized]
        internal DrawDataBuffer m_selectionBuffer0;

        [NonSerialized]
        internal DrawDataBuffer m_selectionBuffer1;

        [NonSerialized]
        internal DrawDataBuffer m_anchorBuffer0;

        [NonSerialized]
        internal DrawDataBuffer m_anchorBuffer1;

        /// <summary>
        /// Serialized default style. A deserialized instance keeps the stored value, not this
        /// initializer.
        /// </summary>
        internal AnnotationStyle m_style = ChartingMVVM.AnnotationStyle.RectangleArrow;

        internal AnnotationTargetCoordinates m_targetCoordSystem = ChartingMVVM.AnnotationTargetCoordinates.AxisValues;

        internal ArrowStyle m_arrowStyleEnd = ArrowStyle.Arrow;

        internal double m_dArrowEndAspectRatio = 1.0;

        /// <summary>
        /// Not serialized, so OnDeserialized sets it back to 1.0.
        /// </summary>
        [NonSerialized]
        internal double m_dScaleFactor = 1.0;

        internal float m_fArrowEndWidthMultiplicator = 1.0f;

        internal float m_fArrowBeginWidthMultiplicator = 1.0f;

        internal bool m_bAllowRotateByMouse = true;

        internal bool m_bAllowAnchorAdjustByMouse = true;

        internal bool m_bAllowResizeByMouse = true;

        internal bool m_bAllowTargetMoveByMouse = true;

        internal bool m_bBorderVisible = true;

        /// <summary>
        /// Null only until Construct calls CreateFill. After that, SetFill replaces a null value
        /// with a default fill.
        /// </summary>
        internal Fill m_fill = null;

        /// <summary>
        /// Construct replaces this null with a solid white fill that has no owner. Unlike the other
        /// styles, that fill is not pushed into a property.
        /// </summary>
        internal Fill m_fillBorder = null;

        internal LineStyle m_lineStyleArrow = null;

        internal LineStyle m_lineStyleBorder = null;

        internal AnnotationNibStyle m_nibStyle;

        internal PointDoubleXY m_pnAnchor;

        internal PointDoubleXY m_pnLocationScreenCoords;

        internal CoordinateSystem m_locationCoordSystem;

        internal PointDoubleXY m_targetScreenCoord;

        internal PointDoubleXY m_pnLocationRelativeOffset;

        internal AnnotationTextStyle m_textStyle;

        internal SizeDoubleXY m_sizeScreenCoords;

        internal ArrowStyle m_arrowStyleBegin;

        internal double m_dAngle;

        internal bool m_bLayerGrouping;

        /// <summary>
        /// Defaults to "Text". SetText replaces it and clears the row cache below.
        /// </summary>
        internal string m_strText = "Text";

        /// <summary>
        /// Serialized layout defaults of 12 and 10. No method here reads them.
        /// </summary>
        internal int m_iAutoSizePadding = 12;

        internal int m_iCornerRoundRadius = 10;

        /// <summary>
        /// Per-row text layout cache. SetText resets m_sRowStrings and m_iRowCount, but it leaves
        /// m_fRowWidths and m_fRowHeight as they are.
        /// </summary>
        internal float[] m_fRowWidths;
        internal float m_fRowHeight;
        internal int m_iRowCount;
        internal string[] m_sRowStrings;

        /// <summary>
        /// Private and not serialized. CreateBorderLineStyle creates it without an owner, with
        /// width 1.0 and white color, and Dispose disposes it.
        /// </summary>
        [NonSerialized]
        LineStyle m_lineStyleNibs = null;

        [NonSerialized]
        internal NibShape m_nibShape;

        [NonSerialized]
        internal double m_dDragStartAngle = 0.0;

        [NonSerialized]
        internal HelperLineDash m_helperLineDash;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.SizeFloat m_sizeResizeNib;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.SizeFloat m_sizeRotateNib;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointFloat m_ptBodyCenter;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointFloat m_ptBodyCenterPrev;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointFloat m_ptTarget;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointFloat m_ptTargetPrev;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointFloat m_ptArrowBegin;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointFloat m_ptArrowEnd;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointFloat m_ptResizeNib;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointFloat m_ptRotateNib;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointFloat m_ptDragStart;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointFloat m_ptLastMouse;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointFloat m_ptDragOffset;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointFloat m_ptTargetDragOffset;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.SizeFloat m_sizeDragStart;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.SizeFloat m_sizeBody;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.RectangleRD m_rectBody;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.RectangleRD m_rectText;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.RectangleRD m_rectBounds;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointFloat m_ptTextLocation;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointFloat m_ptAnchorNib;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointFloat m_ptTargetNib;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointFloat m_ptLocationNib;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.SizeFloat m_sizeText;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.SizeFloat m_sizeTextRotated;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointFloat m_ptRotationCenter;

        /// <summary>
        /// The four corner arrays are allocated with four entries each in both Construct and
        /// OnDeserialized. Dispose sets them back to null.
        /// </summary>
        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointFloat[] m_bodyCorners = null;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointFloat[] m_bodyCornersRotated = null;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointFloat[] m_textCorners = null;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointFloat[] m_textCornersRotated = null;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.RectangleRD m_rectNibs;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.RectangleRD m_rectArrow;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointFloat m_ptArrowHeadLeft;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointFloat m_ptArrowHeadRight;

        /// <summary>
        /// Dispose empties this list with DisposeAllAndClear, which disposes the items before
        /// clearing the list.
        /// </summary>
        [NonSerialized]
        internal List<BatchTextDrawItem> m_cachedFonts = new List<BatchTextDrawItem>();

        /// <summary>
        /// The three aux DrawData fields are disposed only by DisposeAuxBuffers. FreeDrawDataSet
        /// drops their references for either index without disposing them.
        /// </summary>
        [NonSerialized]
        DrawData m_auxBufferA;

        /// <summary>
        /// Packed ARGB value of green with alpha 100. OnDeserialized computes it again because
        /// formatter deserialization does not run field initializers.
        /// </summary>
        [NonSerialized]
        int m_iSelectionColor = ColorRD.FromArgb(100, ColorRD.Green).ToArgb();

        /// <summary>
        /// RectangleRD.Empty marks the text bounds as not yet measured. SetText and OnDeserialized
        /// both reset it to Empty.
        /// </summary>
        [NonSerialized]
        internal RectangleRD m_rectTextCache = RectangleRD.Empty;

        [NonSerialized]
        DrawData m_auxBufferB;

        [NonSerialized]
        DrawData m_auxBufferC;

        /// <summary>
        /// Guards Construct against a second run. It is serialized, so a deserialized instance
        /// comes back with it set to true.
        /// </summary>
        bool m_bConstructed = false;

        #endregion Fields 

        #region Constructors

        /// <summary>
        /// For serialization.
        /// </summary>
        internal AnnotationBase()
        {
            // Builds an instance with no owner view, so m_ownerView stays null. Construct still
            // creates every default sub-object.
            Construct();
        }

        /// <summary>
        /// Creates an annotation.
        /// </summary>
        /// <param name="owner">Parent ViewBase object.</param>
        public AnnotationBase(ViewBase owner)
            :
            base(owner)
        {
            // The owner is passed to the base constructor and also kept here, so it can be cleared
            // on Dispose.
            m_ownerView = owner;
            Construct();
        }

        #endregion Constructors 

        /// <summary>
        /// Both adjusted points are created in Construct and again in OnDeserialized. Dispose
        /// disposes them but does not null them.
        /// </summary>
        [NonSerialized]
        internal PointDoubleXY m_pnAdjustedLocation;

        [NonSerialized]
        internal PointDoubleXY m_pnAdjustedTarget;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointFloat m_ptMouseDownLocation;

        [NonSerialized]
        internal ElvaRo.RenderingDefinitions.PointFloat m_ptMouseDownTarget;

        /// <summary>
        /// Not serialized and not assigned in this class, so after construction or deserialization
        /// both hold 0.0.
        /// </summary>
        [NonSerialized]
        internal double m_dRangeMin;

        [NonSerialized]
        internal double m_dRangeMax;

        /// <summary>
        /// Occurs when anchor has been moved by user.
        /// </summary>
        [NonSerialized]
        private AnchorAdjustedByUserEventHandler m_anchorAdjustedByUser;

        /// <summary>
        /// Occurs when the static visual location has been changed by the user.
        /// </summary>
        [NonSerialized]
        private LocationRelativeOffsetChangedByUserEventHandler m_locationRelativeOffsetChangedByUser;

        /// <summary>
        /// Occurs when the text location has been changed by the user.
        /// </summary>
        [NonSerialized]
        private LocationScreenCoordinatesChangedByUserEventHandler m_locationScreenCoordinatesChangedByUser;

        /// <summary>
        /// Occurs when the angle of the shape has been changed by the user.
        /// </summary>
        [NonSerialized]
        private RotatedByUserEventHandler m_rotatedByUser;

        /// <summary>
        /// Serialized. A missing value is replaced by CreateShadow through SetShadow, which uses an
        /// offset of 3, 3.
        /// </summary>
        internal Shadow m_shadow;

        #region Abstract members

        /// <summary>
        /// Derived classes map an x/y pair to a location point, a target point or a size. The
        /// optional index defaults to 0.
        /// </summary>
        internal abstract ElvaRo.WPF.ChartingMVVM.PointFloat GetLocationCoordinate(double x, double y, int index = 0);

        internal abstract ElvaRo.WPF.ChartingMVVM.PointFloat GetTargetCoordinate(double x, double y, int index = 0);

        internal abstract ElvaRo.WPF.ChartingMVVM.SizeFloat GetSizeInScreenCoordinates(double width, double height, int index = 0);

        internal abstract ElvaRo.WPF.ChartingMVVM.SizeFloat angpw();

        /// <summary>
        /// The flag is passed by reference so the implementation can report or update whether a
        /// change took place.
        /// </summary>
        internal abstract void RaiseLocationAxisValuesChangedByUserEvent(ref bool changed);

        internal abstract void RaiseTargetChangedByUserEvent(ref bool changed);

        /// <summary>
        /// The optional updateArrow argument defaults to true.
        /// </summary>
        internal abstract void angpy(ElvaRo.WPF.ChartingMVVM.PointFloat location, ElvaRo.WPF.ChartingMVVM.PointFloat[] corners, ElvaRo.WPF.ChartingMVVM.SizeFloat size, ElvaRo.WPF.ChartingMVVM.PointFloat target, ElvaRo.WPF.ChartingMVVM.PointFloat arrowOrigin, float angle, float scaleX, float scaleY, float borderWidth, bool updateArrow = true);

        internal abstract bool IsAutoSized();

        #endregion Abstract members

        #region Methods

        /// <summary>
        /// Fills a fresh instance with defaults. Each Create* call disposes any existing sub-object
        /// first, then builds a new one owned by this annotation and pushes it into its property.
        /// </summary>
        private void Construct()
        {
            // A second call throws instead of rebuilding, because the owned objects may already be
            // bound elsewhere.
            if (m_bConstructed)
            {
                throw new Exception("AnnotationBase construcion started twice.");
            }

            // The order is size, location, anchor, fill, border, text, nibs and arrow line.
            // CreateBorderLineStyle also creates the nib line style as a side effect.
            CreateSizeScreenCoords();
            CreateLocationScreenCoords();
            CreateAnchor();
            CreateFill(255);
            CreateBorderLineStyle();
            CreateTextStyle();
            CreateNibStyle();
            CreateArrowLineStyle();

            // Begin style Circle and end style Arrow. The end value matches the field initializer,
            // so only the begin style changes from its default.
            m_arrowStyleBegin = ChartingMVVM.ArrowStyle.Circle;
            m_arrowStyleEnd = ArrowStyle.Arrow;
            CreateShadow();
            // Inherited field. It is set here so both anchor and target can be dragged along with
            // the annotation.
            m_bAllowSecondaryDragging = MultipleMouseMoveObjects.AnchorAndTarget;

            m_ptDragStart = new ElvaRo.RenderingDefinitions.PointFloat();
            // float.MinValue in both coordinates marks that no mouse position has been recorded
            // yet. The same sentinel is restored after deserialization.
            m_ptLastMouse = new ElvaRo.RenderingDefinitions.PointFloat(float.MinValue, float.MinValue);
            m_ptDragOffset = new ElvaRo.RenderingDefinitions.PointFloat();
            m_ptTargetDragOffset = new ElvaRo.RenderingDefinitions.PointFloat();

            // The border fill is built with a null owner and a solid white color-only style. No
            // property receives it, so it stays internal to this class.
            m_fillBorder = new ChartingMVVM.Fill(null);
            ChartTools.SetColorAndUpdateColorWPF(ref m_fillBorder.m_color, ColorRD.White, ref m_fillBorder.m_colorUI);
            m_fillBorder.m_enumStyle = RectFillStyle.ColorOnly;
            m_fillBorder.m_enumGradientFillType = GradientFill.Solid;

            CreateLocationRelativeOffset();
            CreateTargetScreenCoords();

            // Each body and text outline gets four corner slots, a plain one and a rotated copy.
            m_bodyCorners = new ElvaRo.RenderingDefinitions.PointFloat[4];
            m_bodyCornersRotated = new ElvaRo.RenderingDefinitions.PointFloat[4];
            m_textCorners = new ElvaRo.RenderingDefinitions.PointFloat[4];
            m_textCornersRotated = new ElvaRo.RenderingDefinitions.PointFloat[4];

            m_cachedFonts = new List<BatchTextDrawItem>();

            // The arrow styles are pushed into their properties only after both fields hold their
            // final values, so the properties match the fields.
            SetCurrentValue(ArrowStyleBeginProperty, m_arrowStyleBegin);
            SetCurrentValue(ArrowStyleEndProperty, m_arrowStyleEnd);

            m_pnAdjustedLocation = new PointDoubleXY();
            m_pnAdjustedTarget = new PointDoubleXY();
            // Set last, so an exception earlier in Construct leaves the guard false.
            m_bConstructed = true;
        }

        /// <summary>
        /// Runs after formatter deserialization has restored the serialized fields. Neither
        /// constructor runs on that path, so every non-serialized field is at its type default, and
        /// this method rebuilds what later code relies on.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            m_pnAdjustedLocation = new PointDoubleXY();
            // Marks set 0 dirty so it is rebuilt on the next render, and leaves set 1 clean.
            m_bDirty = new bool[] { true, false };

            m_dScaleFactor = 1.0;
            // Deserialized instances get Triangle nibs and Dot helper lines. Construct does not
            // assign either field.
            m_nibShape = NibShape.Triangle;
            m_iDraggedNibIndex = -1;
            m_iHoveredNibIndex = -1;
            m_pnAdjustedLocation = new PointDoubleXY();
            m_helperLineDash = HelperLineDash.Dot;
            m_cachedFonts = new List<BatchTextDrawItem>();
            m_rectTextCache = RectangleRD.Empty;

            m_ptDragStart = new ElvaRo.RenderingDefinitions.PointFloat();
            // Restores the same no-mouse-position sentinel that Construct uses.
            m_ptLastMouse = new ElvaRo.RenderingDefinitions.PointFloat(float.MinValue, float.MinValue);
            m_ptDragOffset = new ElvaRo.RenderingDefinitions.PointFloat();
            m_ptTargetDragOffset = new ElvaRo.RenderingDefinitions.PointFloat();

            m_bodyCorners = new ElvaRo.RenderingDefinitions.PointFloat[4];
            m_bodyCornersRotated = new ElvaRo.RenderingDefinitions.PointFloat[4];
            m_textCorners = new ElvaRo.RenderingDefinitions.PointFloat[4];
            m_textCornersRotated = new ElvaRo.RenderingDefinitions.PointFloat[4];
            // Computed again because field initializers do not run during formatter
            // deserialization.
            m_iSelectionColor = ColorRD.FromArgb(100, ColorRD.Green).ToArgb();
            m_pnAdjustedLocation = new PointDoubleXY();
            m_pnAdjustedTarget = new PointDoubleXY();
        }

        /// <summary>
        /// Default body size of 100 by 50, owned by this annotation and pushed into
        /// SizeScreenCoordsProperty. All Create* helpers follow the same pattern: dispose the old
        /// object, create a new one, then set the property.
        /// </summary>
        private void CreateSizeScreenCoords()
        {
            if (m_sizeScreenCoords != null)
            {
                m_sizeScreenCoords.Dispose();
            }
            m_sizeScreenCoords = new SizeDoubleXY(this, 100.0, 50.0);
            SetCurrentValue(SizeScreenCoordsProperty, m_sizeScreenCoords);
        }

        /// <summary>
        /// Default location of (150, 50).
        /// </summary>
        private void CreateLocationScreenCoords()
        {
            if (m_pnLocationScreenCoords != null)
            {
                m_pnLocationScreenCoords.Dispose();
            }
            m_pnLocationScreenCoords = new PointDoubleXY(this, 150.0, 50.0);
            SetCurrentValue(LocationScreenCoordsProperty, m_pnLocationScreenCoords);
        }

        /// <summary>
        /// Default anchor of (0.5, 0.5).
        /// </summary>
        private void CreateAnchor()
        {
            if (m_pnAnchor != null)
            {
                m_pnAnchor.Dispose();
            }
            m_pnAnchor = new PointDoubleXY(this, 0.5, 0.5);
            SetCurrentValue(AnchorProperty, m_pnAnchor);
        }

        /// <summary>
        /// The alpha argument sets the opacity of both colors. Every call in this class passes 255,
        /// giving a fully opaque linear gradient from (255,255,192) to (255,128,0) in RGB.
        /// </summary>
        private void CreateFill(int alpha)
        {
            if (m_fill != null)
            {
                m_fill.Dispose();
            }
            m_fill = new ChartingMVVM.Fill(this);
            // Here the UI color is passed first and the RD color second. The line styles pass them
            // in the opposite order through SetColorAndUpdateColorWPF.
            ChartTools.SetColorAndUpdateColorRD(ref m_fill.m_colorUI, ElvaRo.WPF.ChartingMVVM.Extensions.ConversionExtensions.ToMediaColor(ColorRD.FromArgb(alpha, 255, 255, 192)), ref m_fill.m_color);
            ChartTools.SetColorAndUpdateColorRD(ref m_fill.m_colorGradientUI, ElvaRo.WPF.ChartingMVVM.Extensions.ConversionExtensions.ToMediaColor(ColorRD.FromArgb(alpha, 255, 128, 0)), ref m_fill.m_colorGradient);
            m_fill.m_enumGradientFillType = GradientFill.Linear;
            // The fill's own color, gradient color and gradient type properties are set before the
            // fill is assigned to FillProperty, so the property receives a fully initialized fill.
            m_fill.SetCurrentValue(Fill.ColorProperty, m_fill.m_colorUI);
            m_fill.SetCurrentValue(Fill.GradientColorProperty, m_fill.m_colorGradientUI);
            m_fill.SetCurrentValue(Fill.GradientFillProperty, m_fill.m_enumGradientFillType);
            SetCurrentValue(FillProperty, m_fill);
        }

        /// <summary>
        /// Border line of width 2.0 with normal anti-aliasing, built the same way as the arrow
        /// line.
        /// </summary>
        private void CreateBorderLineStyle()
        {
            if (m_lineStyleBorder != null)
            {
                m_lineStyleBorder.Dispose();
            }
            m_lineStyleBorder = new ChartingMVVM.LineStyle(this);
            ChartTools.SetColorAndUpdateColorWPF(ref m_lineStyleBorder.m_color, InternalExtensions.ToColorRD(DefaultColors.AnnotationBorder), ref m_lineStyleBorder.m_colorUI);
            m_lineStyleBorder.m_dWidth = 2.0;
            m_lineStyleBorder.m_enumAntiAliasing = LineAntialias.Normal;
            m_lineStyleBorder.SetCurrentValue(LineStyle.ColorProperty, m_lineStyleBorder.m_colorUI);
            m_lineStyleBorder.SetCurrentValue(LineStyle.WidthProperty, m_lineStyleBorder.m_dWidth);
            m_lineStyleBorder.SetCurrentValue(LineStyle.AntiAliasingProperty, m_lineStyleBorder.m_enumAntiAliasing);
            SetCurrentValue(BorderLineStyleProperty, m_lineStyleBorder);

            // The nib line style is rebuilt with every border style, so SetBorderLineStyle(null)
            // also replaces it.
            if (m_lineStyleNibs != null)
            {
                m_lineStyleNibs.Dispose();
            }
            m_lineStyleNibs = new ChartingMVVM.LineStyle();
            ChartTools.SetColorAndUpdateColorWPF(ref m_lineStyleNibs.m_color, ColorRD.White, ref m_lineStyleNibs.m_colorUI);
            m_lineStyleNibs.m_dWidth = 1.0;
        }

        private void CreateTextStyle()
        {
            if (m_textStyle != null)
            {
                m_textStyle.Dispose();
            }
            // The text style is tied to FontUsage.AnnotationBase, and its shadow is turned off
            // before the style is published.
            m_textStyle = new ChartingMVVM.Annotations.AnnotationTextStyle(this, FontUsage.AnnotationBase);
            m_textStyle.m_shadow.m_style = TextShadowStyle.Off;
            m_textStyle.m_shadow.SetCurrentValue(TextShadow.StyleProperty, m_textStyle.m_shadow.m_style);
            SetCurrentValue(TextStyleProperty, m_textStyle);
        }

        private void CreateNibStyle()
        {
            if (m_nibStyle != null)
            {
                m_nibStyle.Dispose();
            }
            m_nibStyle = new ChartingMVVM.Annotations.AnnotationNibStyle(this);
            SetCurrentValue(NibStyleProperty, m_nibStyle);
        }

        /// <summary>
        /// Arrow line of width 3.0 with normal anti-aliasing, one unit wider than the border line.
        /// </summary>
        private void CreateArrowLineStyle()
        {
            if (m_lineStyleArrow != null)
            {
                m_lineStyleArrow.Dispose();
            }
            m_lineStyleArrow = new ChartingMVVM.LineStyle(this);
            ChartTools.SetColorAndUpdateColorWPF(ref m_lineStyleArrow.m_color, InternalExtensions.ToColorRD(DefaultColors.AnnotationArrow), ref m_lineStyleArrow.m_colorUI);
            m_lineStyleArrow.m_dWidth = 3.0;
            m_lineStyleArrow.m_enumAntiAliasing = LineAntialias.Normal;
            m_lineStyleArrow.SetCurrentValue(LineStyle.ColorProperty, m_lineStyleArrow.m_colorUI);
            m_lineStyleArrow.SetCurrentValue(LineStyle.WidthProperty, m_lineStyleArrow.m_dWidth);
            m_lineStyleArrow.SetCurrentValue(LineStyle.AntiAliasingProperty, m_lineStyleArrow.m_enumAntiAliasing);
            SetCurrentValue(ArrowLineStyleProperty, m_lineStyleArrow);
        }

        private void CreateShadow()
        {
            if (m_shadow != null)
            {
                m_shadow.Dispose();
            }
            m_shadow = new Shadow(this);
            // The offset is written as raw integers, so updatePropertyValues is called to bring
            // its properties in line with the new 3, 3 values.
            m_shadow.m_offset.m_iX = 3;
            m_shadow.m_offset.m_iY = 3;
            m_shadow.m_offset.updatePropertyValues();
            SetCurrentValue(ShadowProperty, m_shadow);
        }

        private void CreateLocationRelativeOffset()
        {
            if (m_pnLocationRelativeOffset != null)
            {
                m_pnLocationRelativeOffset.Dispose();
            }
            // Default offset of (0, -60).
            m_pnLocationRelativeOffset = new PointDoubleXY(this, 0.0, -60.0);
            SetCurrentValue(LocationRelativeOffsetProperty, m_pnLocationRelativeOffset);
        }

        private void CreateTargetScreenCoords()
        {
            if (m_targetScreenCoord != null)
            {
                m_targetScreenCoord.Dispose();
            }
            // Default target at (0, 0).
            m_targetScreenCoord = new PointDoubleXY(this, 0.0, 0.0);
            SetCurrentValue(TargetScreenCoordsProperty, m_targetScreenCoord);
        }

        /// <summary>
        /// All Set* helpers follow the same rules. The old object is disposed only if it is a
        /// different instance; the "as object ==" test forces a reference comparison. A non-null
        /// value is re-parented with SetSubNodeOwners. For a null value, the Create* helper
        /// installs a default, so the field never stays null. For example, SetNibStyle(null)
        /// disposes the current style and then CreateNibStyle builds a fresh one.
        /// </summary>
        private void SetNibStyle(ChartingMVVM.Annotations.AnnotationNibStyle value)
        {
            if (m_nibStyle != null && !(m_nibStyle as object == value))
            {
                m_nibStyle.Dispose();
            }
            m_nibStyle = value;
            if (m_nibStyle != null)
                m_nibStyle.SetSubNodeOwners(this);
            else
            {
                CreateNibStyle();
            }
        }

        /// <summary>
        /// Passing the instance already held skips the dispose and only re-parents it.
        /// </summary>
        private void SetAnchor(PointDoubleXY value)
        {
            if (m_pnAnchor != null && !(m_pnAnchor as object == value))
            {
                m_pnAnchor.Dispose();
            }
            m_pnAnchor = value;
            if (m_pnAnchor != null)
                m_pnAnchor.SetSubNodeOwners(this);
            else
            {
                CreateAnchor();
            }
        }

        private void SetLocationScreenCoords(PointDoubleXY value)
        {
            if (m_pnLocationScreenCoords != null && !(m_pnLocationScreenCoords as object == value))
            {
                m_pnLocationScreenCoords.Dispose();
            }
            m_pnLocationScreenCoords = value;
            if (m_pnLocationScreenCoords != null)
                m_pnLocationScreenCoords.SetSubNodeOwners(this);
            else
            {
                CreateLocationScreenCoords();
            }
        }

        private void SetTargetScreenCoords(PointDoubleXY value)
        {
            if (m_targetScreenCoord != null && !(m_targetScreenCoord as object == value))
            {
                m_targetScreenCoord.Dispose();
            }
            m_targetScreenCoord = value;
            if (m_targetScreenCoord != null)
                m_targetScreenCoord.SetSubNodeOwners(this);
            else
            {
                CreateTargetScreenCoords();
            }
        }

        private void SetLocationRelativeOffset(PointDoubleXY value)
        {
            if (m_pnLocationRelativeOffset != null && !(m_pnLocationRelativeOffset as object == value))
            {
                m_pnLocationRelativeOffset.Dispose();
            }
            m_pnLocationRelativeOffset = value;
            if (m_pnLocationRelativeOffset != null)
                m_pnLocationRelativeOffset.SetSubNodeOwners(this);
            else
            {
                CreateLocationRelativeOffset();
            }
        }

        private void SetTextStyle(ChartingMVVM.Annotations.AnnotationTextStyle value)
        {
            if (m_textStyle != null && !(m_textStyle as object == value))
            {
                m_textStyle.Dispose();
            }
            m_textStyle = value;
            if (m_textStyle != null)
                m_textStyle.SetSubNodeOwners(this);
            else
            {
                CreateTextStyle();
            }
        }

        private void SetSizeScreenCoords(SizeDoubleXY value)
        {
            if (m_sizeScreenCoords != null && !(m_sizeScreenCoords as object == value))
            {
                m_sizeScreenCoords.Dispose();
            }
            m_sizeScreenCoords = value;
            if (m_sizeScreenCoords != null)
                m_sizeScreenCoords.SetSubNodeOwners(this);
            else
            {
                CreateSizeScreenCoords();
            }
        }

        /// <summary>
        /// Null brings back the default opaque fill through CreateFill(255).
        /// </summary>
        private void SetFill(ChartingMVVM.Fill value)
        {
            if (m_fill != null && !(m_fill as object == value))
            {
                m_fill.Dispose();
            }
            m_fill = value;
            if (m_fill != null)
                m_fill.SetSubNodeOwners(this);
            else
            {
                CreateFill(255);
            }
        }

        private void SetShadow(Shadow value)
        {
            if (m_shadow != null && !(m_shadow as object == value))
            {
                m_shadow.Dispose();
            }
            m_shadow = value;
            if (m_shadow != null)
                m_shadow.SetSubNodeOwners(this);
            else
            {
                CreateShadow();
            }
        }

        private void SetBorderLineStyle(ChartingMVVM.LineStyle value)
        {
            if (m_lineStyleBorder != null && !(m_lineStyleBorder as object == value))
            {
                m_lineStyleBorder.Dispose();
            }
            m_lineStyleBorder = value;
            if (m_lineStyleBorder != null)
                m_lineStyleBorder.SetSubNodeOwners(this);
            else
            {
                CreateBorderLineStyle();
            }
        }

        private void SetArrowLineStyle(ChartingMVVM.LineStyle value)
        {
            if (m_lineStyleArrow != null && !(m_lineStyleArrow as object == value))
            {
                m_lineStyleArrow.Dispose();
            }
            m_lineStyleArrow = value;
            if (m_lineStyleArrow != null)
                m_lineStyleArrow.SetSubNodeOwners(this);
            else
            {
                CreateArrowLineStyle();
            }
        }

        /// <summary>
        /// Clearing the row strings, the row count and the cached text bounds makes the next layout
        /// split and measure the new text again. Null is stored as given.
        /// </summary>
        private void SetText(string text)
        {
            m_strText = text;
            m_sRowStrings = null;
            m_iRowCount = 0;
            m_rectTextCache = RectangleRD.Empty;
        }

        /// <summary>
        /// Invokes change order action to this annotation.
        /// </summary>
        /// <param name="action">Change action.</param>
        public void ChangeOrder(OrderChangeAction action)
        {
            // Sends the order change through ChildPropertyChanged with this annotation as both
            // sender and source, the fixed code 8192u, and the action name as text.
            ChildPropertyChanged(this, this, 8192u, action.ToString());
        }

        /// <summary>Releases the unmanaged resources used by the <see cref="T:ElvaRo.WPF.ChartingMVVM.Annotations.AnnotationBase" /> and optionally releases the managed resources.</summary>
        /// <param name="disposing">
        /// <see langword="true" /> to release both managed and unmanaged resources; <see langword="false" /> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Owned sub-objects are disposed only when disposing is true. The references are
            // cleared and the cleanup helpers run in both cases, and each helper receives the
            // flag.
            if (disposing)
            {
                if (m_pnAnchor != null)
                {
                    m_pnAnchor.Dispose();
                }
                if (m_pnAdjustedLocation != null)
                {
                    m_pnAdjustedLocation.Dispose();
                }
                if (m_pnLocationRelativeOffset != null)
                {
                    m_pnLocationRelativeOffset.Dispose();
                }
                if (m_pnLocationScreenCoords != null)
                {
                    m_pnLocationScreenCoords.Dispose();
                }
                if (m_pnAdjustedTarget != null)
                {
                    m_pnAdjustedTarget.Dispose();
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
                // The list is emptied after its items are disposed. The reference itself is nulled
                // further down.
                if (m_cachedFonts != null)
                {
                    m_cachedFonts.DisposeAllAndClear();
                }
                if (m_lineStyleNibs != null)
                {
                    m_lineStyleNibs.Dispose();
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
                // Must run before FreeDrawDataSet, which nulls the aux references without
                // disposing them. Running it later would leave those buffers undisposed.
                DisposeAuxBuffers();
            }
            m_pnLocationScreenCoords = null;
            m_pnLocationRelativeOffset = null;
            m_pnAnchor = null;
            m_targetScreenCoord = null;
            m_sizeScreenCoords = null;
            // With disposing false, FreeDrawDataSet does nothing, so both sets survive apart from
            // the references cleared here.
            FreeCachedViewportData(disposing);
            FreeDrawDataSet(0, disposing);
            FreeDrawDataSet(1, disposing);
            m_textCorners = null;
            m_textCornersRotated = null;
            m_bodyCorners = null;
            m_bodyCornersRotated = null;
            m_rowBuffers0 = null;
            m_rowBuffers1 = null;
            m_fill = null;
            m_fillBorder = null;
            m_lineStyleArrow = null;
            m_lineStyleBorder = null;
            m_cachedFonts = null;
            m_lineStyleNibs = null;
            m_nibStyle = null;
            m_ownerView = null;
            m_shadow = null;
            m_textStyle = null;
            m_auxBufferB = null;
            m_auxBufferC = null;
            m_auxBufferA = null;
            // The base Dispose runs last, after this class has released everything it owns.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each aux buffer is disposed through NullSafeDispose and then nulled, so a second call
        /// finds nothing to free.
        /// </summary>
        private void DisposeAuxBuffers()
        {
            InternalExtensions.NullSafeDispose(m_auxBufferB);
            InternalExtensions.NullSafeDispose(m_auxBufferC);
            InternalExtensions.NullSafeDispose(m_auxBufferA);
            m_auxBufferB = null;
            m_auxBufferC = null;
            m_auxBufferA = null;
        }

        /// <summary>
        /// Index 0 frees set 0, and any other index frees set 1, so FreeDrawDataSet(5, true) frees
        /// set 1. With disposing false nothing happens. Both branches also drop the shared aux
        /// buffer references.
        /// </summary>
        internal void FreeDrawDataSet(int index, bool disposing)
        {
            if (index == 0)
            {
                if (disposing)
                {
                    DrawDataBuffer.DisposeAll(m_rowBuffers0);
                    InternalExtensions.NullSafeDispose(m_shadowBuffer0);
                    InternalExtensions.NullSafeDispose(m_arrowBeginBuffer0);
                    InternalExtensions.NullSafeDispose(m_bodyBuffer0);
                    InternalExtensions.NullSafeDispose(m_borderBuffer0);
                    InternalExtensions.NullSafeDispose(m_arrowBuffer0);
                    InternalExtensions.NullSafeDispose(m_textBuffer0);
                    InternalExtensions.NullSafeDispose(m_nibBuffer0);
                    InternalExtensions.NullSafeDispose(m_arrowEndBuffer0);
                    InternalExtensions.NullSafeDispose(m_selectionBuffer0);
                    InternalExtensions.NullSafeDispose(m_anchorBuffer0);
                    // Marks the freed set dirty so it is rebuilt. If the array is missing, a new
                    // all-false pair is allocated, and in that case the freed set is not marked.
                    if (m_bDirty != null)
                        m_bDirty[0] = true;
                    else
                    {
                        m_bDirty = new bool[2];
                    }
                    // The references are dropped after disposal so later code finds null and must
                    // rebuild the buffers.
                    m_shadowBuffer0 = null;
                    m_arrowBeginBuffer0 = null;
                    m_bodyBuffer0 = null;
                    m_auxBufferA = null;
                    m_borderBuffer0 = null;
                    m_auxBufferB = null;
                    m_arrowBuffer0 = null;
                    m_auxBufferC = null;
                    m_textBuffer0 = null;
                    m_nibBuffer0 = null;
                    m_rowBuffers0 = null;
                    m_arrowEndBuffer0 = null;
                    m_selectionBuffer0 = null;
                    m_anchorBuffer0 = null;
                }
            }
            else if (disposing)
            {
                DrawDataBuffer.DisposeAll(m_rowBuffers1);
                InternalExtensions.NullSafeDispose(m_shadowBuffer1);
                InternalExtensions.NullSafeDispose(m_arrowBeginBuffer1);
                InternalExtensions.NullSafeDispose(m_bodyBuffer1);
                InternalExtensions.NullSafeDispose(m_borderBuffer1);
                InternalExtensions.NullSafeDispose(m_arrowBuffer1);
                InternalExtensions.NullSafeDispose(m_textBuffer1);
                InternalExtensions.NullSafeDispose(m_nibBuffer1);
                InternalExtensions.NullSafeDispose(m_arrowEndBuffer1);
                InternalExtensions.NullSafeDispose(m_selectionBuffer1);
                InternalExtensions.NullSafeDispose(m_anchorBuffer1);
                // Same rule as set 0: mark entry 1 dirty, or allocate a fresh all-false array when
                // m_bDirty is null.
                if (m_bDirty != null)
                    m_bDirty[1] = true;
                else
                {
                    m_bDirty = new bool[2];
                }
                m_shadowBuffer1 = null;
                m_arrowBeginBuffer1 = null;
                m_bodyBuffer1 = null;
                m_auxBufferA = null;
                m_borderBuffer1 = null;
                m_auxBufferB = null;
                m_arrowBuffer1 = null;
                m_auxBufferC = null;
                m_textBuffer1 = null;
                m_nibBuffer1 = null;
                m_rowBuffers1 = null;
                m_arrowEndBuffer1 = null;
                m_selectionBuffer1 = null;
                m_anchorBuffer1 = null;
            }
        }

        #region IDDContainer Members

        /// <summary>
        /// Explicit IDDContainer implementation that forwards to the class's own FreeDrawData
        /// method.
        /// </summary>
        void IDDContainer.FreeDrawData()
        {
            FreeDrawData();
        }

        #endregion

        #endregion Methods 
    }
}
