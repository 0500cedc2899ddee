// AnnotationBase: the dependency properties that the other AnnotationBase files read and write (SetCurrentValue,
// the *Changed callbacks in AnnotationBase.EventsAndCallbacks.cs), each wired to its callback. Size is the rendered size.
using System.ComponentModel;
using System.Windows;

namespace ElvaRo.WPF.Charting.Annotations
{
    public abstract partial class AnnotationBase
    {
        /// <summary>
        /// Defines if annotation is visible. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty = DependencyProperty.Register("Visible", typeof(bool), typeof(AnnotationBase),
            new PropertyMetadata(true, VisibleChanged));

        /// <summary>
        /// Style selects the main layout of annotation. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register("Style", typeof(AnnotationStyle), typeof(AnnotationBase),
            new PropertyMetadata(AnnotationStyle.RectangleArrow, StyleChanged));

        /// <summary>
        /// Nib style. Appearance of the mouse-interactive nibs. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty NibStyleProperty = DependencyProperty.Register("NibStyle", typeof(AnnotationNibStyle), typeof(AnnotationBase),
            new PropertyMetadata(null, OnNibStyleChanged));

        /// <summary>
        /// Location where the anchor point is placed, within the control. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty AnchorProperty = DependencyProperty.Register("Anchor", typeof(PointDoubleXY), typeof(AnnotationBase),
            new PropertyMetadata(null, OnAnchorChanged));

        /// <summary>
        /// Selected. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedProperty = DependencyProperty.Register("Selected", typeof(bool), typeof(AnnotationBase),
            new PropertyMetadata(false, OnSelectedChanged));

        /// <summary>
        /// Location as screen coordinates. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty LocationScreenCoordsProperty = DependencyProperty.Register("LocationScreenCoords", typeof(PointDoubleXY), typeof(AnnotationBase),
            new PropertyMetadata(null, OnLocationScreenCoordsChanged));

        /// <summary>
        /// Location coordinate system selection. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty LocationCoordinateSystemProperty = DependencyProperty.Register("LocationCoordinateSystem", typeof(CoordinateSystem), typeof(AnnotationBase),
            new PropertyMetadata(default(CoordinateSystem), OnLocationCoordinateSystemChanged));

        /// <summary>
        /// Target coordinate system selection. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty TargetCoordinateSystemProperty = DependencyProperty.Register("TargetCoordinateSystem", typeof(AnnotationTargetCoordinates), typeof(AnnotationBase),
            new PropertyMetadata(AnnotationTargetCoordinates.AxisValues, OnTargetCoordinateSystemChanged));

        /// <summary>
        /// Target as screen coordinates. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty TargetScreenCoordsProperty = DependencyProperty.Register("TargetScreenCoords", typeof(PointDoubleXY), typeof(AnnotationBase),
            new PropertyMetadata(null, OnTargetScreenCoordsChanged));

        /// <summary>
        /// Location offset in pixels, relative to location. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty LocationRelativeOffsetProperty = DependencyProperty.Register("LocationRelativeOffset", typeof(PointDoubleXY), typeof(AnnotationBase),
            new PropertyMetadata(null, OnLocationRelativeOffsetChanged));

        /// <summary>
        /// Text style. Appearance of the text. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty TextStyleProperty = DependencyProperty.Register("TextStyle", typeof(AnnotationTextStyle), typeof(AnnotationBase),
            new PropertyMetadata(null, OnTextStyleChanged));

        /// <summary>
        /// Size as screen coordinates. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty SizeScreenCoordsProperty = DependencyProperty.Register("SizeScreenCoords", typeof(SizeDoubleXY), typeof(AnnotationBase),
            new PropertyMetadata(null, OnSizeScreenCoordsChanged));

        /// <summary>
        /// Lead arrow style, in the beginning of line. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty ArrowStyleBeginProperty = DependencyProperty.Register("ArrowStyleBegin", typeof(ArrowStyle), typeof(AnnotationBase),
            new PropertyMetadata(default(ArrowStyle), OnArrowStyleBeginChanged));

        /// <summary>
        /// Lead arrow style, in Target location. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty ArrowStyleEndProperty = DependencyProperty.Register("ArrowStyleEnd", typeof(ArrowStyle), typeof(AnnotationBase),
            new PropertyMetadata(ArrowStyle.Arrow, OnArrowStyleEndChanged));

        /// <summary>
        /// Arrow end aspect ratio (width / height). This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty ArrowEndAspectRatioProperty = DependencyProperty.Register("ArrowEndAspectRatio", typeof(double), typeof(AnnotationBase),
            new PropertyMetadata(1.0, OnArrowEndAspectRatioChanged), ValidateArrowEndAspectRatio);

        /// <summary>
        /// Allow rotation by user. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowRotateProperty = DependencyProperty.Register("AllowRotate", typeof(bool), typeof(AnnotationBase),
            new PropertyMetadata(true, OnAllowRotateChanged));

        /// <summary>
        /// Allow anchor adjust by user. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowAnchorAdjustProperty = DependencyProperty.Register("AllowAnchorAdjust", typeof(bool), typeof(AnnotationBase),
            new PropertyMetadata(true, OnAnchorAdjustByMouseChanged));

        /// <summary>
        /// Allow resizing by user. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowResizeProperty = DependencyProperty.Register("AllowResize", typeof(bool), typeof(AnnotationBase),
            new PropertyMetadata(true, OnResizeByMouseChanged));

        /// <summary>
        /// Allow user to move target. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty AllowTargetMoveProperty = DependencyProperty.Register("AllowTargetMove", typeof(bool), typeof(AnnotationBase),
            new PropertyMetadata(true, OnTargetMoveByMouseChanged));

        /// <summary>
        /// Fill. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Fill), typeof(AnnotationBase),
            new PropertyMetadata(null, OnFillChanged));

        /// <summary>
        /// Shadow beneath the object. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty ShadowProperty = DependencyProperty.Register("Shadow", typeof(Shadow), typeof(AnnotationBase),
            new PropertyMetadata(null, OnShadowChanged));

        /// <summary>
        /// Border line style. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty BorderLineStyleProperty = DependencyProperty.Register("BorderLineStyle", typeof(LineStyle), typeof(AnnotationBase),
            new PropertyMetadata(null, OnBorderLineStyleChanged));

        /// <summary>
        /// Defines if border is visible. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty BorderVisibleProperty = DependencyProperty.Register("BorderVisible", typeof(bool), typeof(AnnotationBase),
            new PropertyMetadata(true, OnBorderVisibleChanged));

        /// <summary>
        /// Arrow line style. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty ArrowLineStyleProperty = DependencyProperty.Register("ArrowLineStyle", typeof(LineStyle), typeof(AnnotationBase),
            new PropertyMetadata(null, OnArrowLineStyleChanged));

        /// <summary>
        /// Annotation text. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(AnnotationBase),
            new PropertyMetadata("Annotation", OnTextChanged));

        /// <summary>
        /// Padding between text and borders when automatic size is used. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty AutoSizePaddingProperty = DependencyProperty.Register("AutoSizePadding", typeof(int), typeof(AnnotationBase),
            new PropertyMetadata(12, AutoSizePaddingChanged), ValidateAutoSizePadding);

        /// <summary>
        /// Rotation angle, in degrees. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty RotateAngleProperty = DependencyProperty.Register("RotateAngle", typeof(double), typeof(AnnotationBase),
            new PropertyMetadata(0.0, RotateAngleChanged));

        /// <summary>
        /// Corner rounding radius, in pixels. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty CornerRoundRadiusProperty = DependencyProperty.Register("CornerRoundRadius", typeof(int), typeof(AnnotationBase),
            new PropertyMetadata(10, CornerRoundRadiusChanged), ValidateCornerRoundRadius);

        /// <summary>
        /// LayerGrouping. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty LayerGroupingProperty = DependencyProperty.Register("LayerGrouping", typeof(bool), typeof(AnnotationBase),
            new PropertyMetadata(false, LayerGroupingChanged));

        /// <summary>
        /// Selected. This is a dependency property.
        /// </summary>
        [Description("Selected.")]
        public bool Selected
        {
            get { return (bool)GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }

        /// <summary>
        /// Location as screen coordinates. This is a dependency property.
        /// </summary>
        [Description("Location as screen coordinates.")]
        public PointDoubleXY LocationScreenCoords
        {
            get { return (PointDoubleXY)GetValue(LocationScreenCoordsProperty); }
            set { SetValue(LocationScreenCoordsProperty, value); }
        }

        /// <summary>
        /// Location coordinate system selection. This is a dependency property.
        /// </summary>
        [Description("Location coordinate system selection.")]
        public CoordinateSystem LocationCoordinateSystem
        {
            get { return (CoordinateSystem)GetValue(LocationCoordinateSystemProperty); }
            set { SetValue(LocationCoordinateSystemProperty, value); }
        }

        /// <summary>
        /// Target coordinate system selection. This is a dependency property.
        /// </summary>
        [Description("Target coordinate system selection.")]
        public AnnotationTargetCoordinates TargetCoordinateSystem
        {
            get { return (AnnotationTargetCoordinates)GetValue(TargetCoordinateSystemProperty); }
            set { SetValue(TargetCoordinateSystemProperty, value); }
        }

        /// <summary>
        /// Target as screen coordinates. This is a dependency property.
        /// </summary>
        [Description("Target as screen coordinates.")]
        public PointDoubleXY TargetScreenCoords
        {
            get { return (PointDoubleXY)GetValue(TargetScreenCoordsProperty); }
            set { SetValue(TargetScreenCoordsProperty, value); }
        }

        /// <summary>
        /// Location offset in pixels, relative to location. This is a dependency property.
        /// </summary>
        [Description("Location offset in pixels, relative to location.")]
        public PointDoubleXY LocationRelativeOffset
        {
            get { return (PointDoubleXY)GetValue(LocationRelativeOffsetProperty); }
            set { SetValue(LocationRelativeOffsetProperty, value); }
        }

        /// <summary>
        /// Text style. Appearance of the text. This is a dependency property.
        /// </summary>
        [Description("Text style. Appearance of the text.")]
        public AnnotationTextStyle TextStyle
        {
            get { return (AnnotationTextStyle)GetValue(TextStyleProperty); }
            set { SetValue(TextStyleProperty, value); }
        }

        /// <summary>
        /// Size as screen coordinates. This is a dependency property.
        /// </summary>
        [Description("Size as screen coordinates.")]
        public SizeDoubleXY SizeScreenCoords
        {
            get { return (SizeDoubleXY)GetValue(SizeScreenCoordsProperty); }
            set { SetValue(SizeScreenCoordsProperty, value); }
        }

        /// <summary>
        /// Lead arrow style, in the beginning of line. This is a dependency property.
        /// </summary>
        [Description("Lead arrow style, in the beginning of line.")]
        public ArrowStyle ArrowStyleBegin
        {
            get { return (ArrowStyle)GetValue(ArrowStyleBeginProperty); }
            set { SetValue(ArrowStyleBeginProperty, value); }
        }

        /// <summary>
        /// Lead arrow style, in Target location. This is a dependency property.
        /// </summary>
        [Description("Lead arrow style, in Target location.")]
        public ArrowStyle ArrowStyleEnd
        {
            get { return (ArrowStyle)GetValue(ArrowStyleEndProperty); }
            set { SetValue(ArrowStyleEndProperty, value); }
        }

        /// <summary>
        /// Arrow end aspect ratio (width / height). This is a dependency property.
        /// </summary>
        [Description("Arrow end aspect ratio (width / height).")]
        public double ArrowEndAspectRatio
        {
            get { return (double)GetValue(ArrowEndAspectRatioProperty); }
            set { SetValue(ArrowEndAspectRatioProperty, value); }
        }

        /// <summary>
        /// Allow rotation by user. This is a dependency property.
        /// </summary>
        [Description("Allow rotation by user.")]
        public bool AllowRotate
        {
            get { return (bool)GetValue(AllowRotateProperty); }
            set { SetValue(AllowRotateProperty, value); }
        }

        /// <summary>
        /// Allow anchor adjust by user. This is a dependency property.
        /// </summary>
        [Description("Allow anchor adjust by user.")]
        public bool AllowAnchorAdjust
        {
            get { return (bool)GetValue(AllowAnchorAdjustProperty); }
            set { SetValue(AllowAnchorAdjustProperty, value); }
        }

        /// <summary>
        /// Allow resizing by user. This is a dependency property.
        /// </summary>
        [Description("Allow resizing by user.")]
        public bool AllowResize
        {
            get { return (bool)GetValue(AllowResizeProperty); }
            set { SetValue(AllowResizeProperty, value); }
        }

        /// <summary>
        /// Allow user to move target. This is a dependency property.
        /// </summary>
        [Description("Allow user to move target.")]
        public bool AllowTargetMove
        {
            get { return (bool)GetValue(AllowTargetMoveProperty); }
            set { SetValue(AllowTargetMoveProperty, value); }
        }

        /// <summary>
        /// Fill. This is a dependency property.
        /// </summary>
        [Description("Fill.")]
        public Fill Fill
        {
            get { return (Fill)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        /// <summary>
        /// Shadow beneath the object. This is a dependency property.
        /// </summary>
        [Description("Shadow beneath the object.")]
        public Shadow Shadow
        {
            get { return (Shadow)GetValue(ShadowProperty); }
            set { SetValue(ShadowProperty, value); }
        }

        /// <summary>
        /// Border line style. This is a dependency property.
        /// </summary>
        [Description("Border line style.")]
        public LineStyle BorderLineStyle
        {
            get { return (LineStyle)GetValue(BorderLineStyleProperty); }
            set { SetValue(BorderLineStyleProperty, value); }
        }

        /// <summary>
        /// Defines if border is visible. This is a dependency property.
        /// </summary>
        [Description("Defines if border is visible.")]
        public bool BorderVisible
        {
            get { return (bool)GetValue(BorderVisibleProperty); }
            set { SetValue(BorderVisibleProperty, value); }
        }

        /// <summary>
        /// Arrow line style. This is a dependency property.
        /// </summary>
        [Description("Arrow line style.")]
        public LineStyle ArrowLineStyle
        {
            get { return (LineStyle)GetValue(ArrowLineStyleProperty); }
            set { SetValue(ArrowLineStyleProperty, value); }
        }

        /// <summary>
        /// Annotation text. This is a dependency property.
        /// </summary>
        [Description("Annotation text.")]
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Padding between text and borders when automatic size is used. This is a dependency property.
        /// </summary>
        [Description("Padding between text and borders when automatic size is used.")]
        public int AutoSizePadding
        {
            get { return (int)GetValue(AutoSizePaddingProperty); }
            set { SetValue(AutoSizePaddingProperty, value); }
        }

        /// <summary>
        /// Rotation angle, in degrees. This is a dependency property.
        /// </summary>
        [Description("Rotation angle, in degrees.")]
        public double RotateAngle
        {
            get { return (double)GetValue(RotateAngleProperty); }
            set { SetValue(RotateAngleProperty, value); }
        }

        /// <summary>
        /// Corner rounding radius, in pixels. This is a dependency property.
        /// </summary>
        [Description("Corner rounding radius, in pixels.")]
        public int CornerRoundRadius
        {
            get { return (int)GetValue(CornerRoundRadiusProperty); }
            set { SetValue(CornerRoundRadiusProperty, value); }
        }

        /// <summary>
        /// LayerGrouping. This is a dependency property.
        /// </summary>
        [Description("LayerGrouping.")]
        public bool LayerGrouping
        {
            get { return (bool)GetValue(LayerGroupingProperty); }
            set { SetValue(LayerGroupingProperty, value); }
        }

        /// <summary>
        /// Size.
        /// </summary>
        [Description("Size.")]
        public SizeFloat Size
        {
            get { return m_renderSizeBox0.ToChartType(); }
        }
    }
}
