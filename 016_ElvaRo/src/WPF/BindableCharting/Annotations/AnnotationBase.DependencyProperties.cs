// AnnotationBase dependency properties. The property-changed handlers (AnnotationBase.HitTestAndCallbacks.cs), the
// Construct code that sets them (AnnotationBase.cs SetCurrentValue) and four of the CLR wrappers (AnnotationBase.HitTestAndCallbacks.cs)
// live elsewhere; here are the registrations, one per handler (with the coerce/validate callbacks of AnnotationBase.HitTestAndCallbacks.cs
// where it holds them), with the field defaults of AnnotationBase.cs. ArrowStyle is the rendering definitions' type,
// which the handlers and fields use.
using System.ComponentModel;
using System.Windows;

namespace ElvaRo.WPF.BindableCharting.Annotations
{
    public abstract partial class AnnotationBase
    {
        #region Dependency properties
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register("Visible", typeof(bool), typeof(AnnotationBase), new PropertyMetadata(true, VisibleChanged));
        public static readonly DependencyProperty StyleProperty =
            DependencyProperty.Register("Style", typeof(AnnotationStyle), typeof(AnnotationBase), new PropertyMetadata(AnnotationStyle.RectangleArrow, StyleChanged));
        public static readonly DependencyProperty NibStyleProperty =
            DependencyProperty.Register("NibStyle", typeof(AnnotationNibStyle), typeof(AnnotationBase), new PropertyMetadata(null, OnNibStyleChanged));
        public static readonly DependencyProperty AnchorProperty =
            DependencyProperty.Register("Anchor", typeof(PointDoubleXY), typeof(AnnotationBase), new PropertyMetadata(null, OnAnchorChanged));
        public static readonly DependencyProperty SelectedProperty =
            DependencyProperty.Register("Selected", typeof(bool), typeof(AnnotationBase), new PropertyMetadata(false, OnSelectedChanged));
        public static readonly DependencyProperty LocationScreenCoordsProperty =
            DependencyProperty.Register("LocationScreenCoords", typeof(PointDoubleXY), typeof(AnnotationBase), new PropertyMetadata(null, OnLocationScreenCoordsChanged));
        public static readonly DependencyProperty LocationCoordinateSystemProperty =
            DependencyProperty.Register("LocationCoordinateSystem", typeof(CoordinateSystem), typeof(AnnotationBase), new PropertyMetadata(CoordinateSystem.ScreenCoordinates, OnLocationCoordinateSystemChanged));
        public static readonly DependencyProperty TargetCoordinateSystemProperty =
            DependencyProperty.Register("TargetCoordinateSystem", typeof(AnnotationTargetCoordinates), typeof(AnnotationBase), new PropertyMetadata(AnnotationTargetCoordinates.AxisValues, OnTargetCoordinateSystemChanged));
        public static readonly DependencyProperty TargetScreenCoordsProperty =
            DependencyProperty.Register("TargetScreenCoords", typeof(PointDoubleXY), typeof(AnnotationBase), new PropertyMetadata(null, OnTargetScreenCoordsChanged));
        public static readonly DependencyProperty LocationRelativeOffsetProperty =
            DependencyProperty.Register("LocationRelativeOffset", typeof(PointDoubleXY), typeof(AnnotationBase), new PropertyMetadata(null, OnLocationRelativeOffsetChanged));
        public static readonly DependencyProperty TextStyleProperty =
            DependencyProperty.Register("TextStyle", typeof(AnnotationTextStyle), typeof(AnnotationBase), new PropertyMetadata(null, OnTextStyleChanged));
        public static readonly DependencyProperty SizeScreenCoordsProperty =
            DependencyProperty.Register("SizeScreenCoords", typeof(SizeDoubleXY), typeof(AnnotationBase), new PropertyMetadata(null, OnSizeScreenCoordsChanged));
        public static readonly DependencyProperty ArrowStyleBeginProperty =
            DependencyProperty.Register("ArrowStyleBegin", typeof(ElvaRo.RenderingDefinitions.ArrowStyle), typeof(AnnotationBase), new PropertyMetadata((object)ElvaRo.RenderingDefinitions.ArrowStyle.None, OnArrowStyleBeginChanged));
        public static readonly DependencyProperty ArrowStyleEndProperty =
            DependencyProperty.Register("ArrowStyleEnd", typeof(ElvaRo.RenderingDefinitions.ArrowStyle), typeof(AnnotationBase), new PropertyMetadata((object)ElvaRo.RenderingDefinitions.ArrowStyle.Arrow, OnArrowStyleEndChanged));
        public static readonly DependencyProperty ArrowEndAspectRatioProperty =
            DependencyProperty.Register("ArrowEndAspectRatio", typeof(double), typeof(AnnotationBase), new PropertyMetadata(1.0, OnArrowEndAspectRatioChanged, CoerceArrowEndAspectRatio), ValidateArrowEndAspectRatio);
        public static readonly DependencyProperty AllowRotateProperty =
            DependencyProperty.Register("AllowRotate", typeof(bool), typeof(AnnotationBase), new PropertyMetadata(true, OnAllowRotateChanged, CoerceAllowRotate));
        public static readonly DependencyProperty AllowAnchorAdjustProperty =
            DependencyProperty.Register("AllowAnchorAdjust", typeof(bool), typeof(AnnotationBase), new PropertyMetadata(true, OnAnchorAdjustByMouseChanged));
        public static readonly DependencyProperty AllowResizeProperty =
            DependencyProperty.Register("AllowResize", typeof(bool), typeof(AnnotationBase), new PropertyMetadata(true, OnResizeByMouseChanged));
        public static readonly DependencyProperty AllowTargetMoveProperty =
            DependencyProperty.Register("AllowTargetMove", typeof(bool), typeof(AnnotationBase), new PropertyMetadata(true, OnTargetMoveByMouseChanged));
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(Fill), typeof(AnnotationBase), new PropertyMetadata(null, OnFillChanged));
        public static readonly DependencyProperty ShadowProperty =
            DependencyProperty.Register("Shadow", typeof(Shadow), typeof(AnnotationBase), new PropertyMetadata(null, OnShadowChanged));
        public static readonly DependencyProperty BorderLineStyleProperty =
            DependencyProperty.Register("BorderLineStyle", typeof(LineStyle), typeof(AnnotationBase), new PropertyMetadata(null, OnBorderLineStyleChanged));
        public static readonly DependencyProperty BorderVisibleProperty =
            DependencyProperty.Register("BorderVisible", typeof(bool), typeof(AnnotationBase), new PropertyMetadata(true, OnBorderVisibleChanged));
        public static readonly DependencyProperty ArrowLineStyleProperty =
            DependencyProperty.Register("ArrowLineStyle", typeof(LineStyle), typeof(AnnotationBase), new PropertyMetadata(null, OnArrowLineStyleChanged));
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(AnnotationBase), new PropertyMetadata("Annotation", OnTextChanged));
        public static readonly DependencyProperty AutoSizePaddingProperty =
            DependencyProperty.Register("AutoSizePadding", typeof(int), typeof(AnnotationBase), new PropertyMetadata(12, AutoSizePaddingChanged, CoerceAutoSizePadding), ValidateAutoSizePadding);
        public static readonly DependencyProperty RotateAngleProperty =
            DependencyProperty.Register("RotateAngle", typeof(double), typeof(AnnotationBase), new PropertyMetadata(0.0, RotateAngleChanged, CoerceRotateAngle));
        public static readonly DependencyProperty CornerRoundRadiusProperty =
            DependencyProperty.Register("CornerRoundRadius", typeof(int), typeof(AnnotationBase), new PropertyMetadata(10, CornerRoundRadiusChanged, CoerceCornerRoundRadius), ValidateCornerRoundRadius);
        public static readonly DependencyProperty LayerGroupingProperty =
            DependencyProperty.Register("LayerGrouping", typeof(bool), typeof(AnnotationBase), new PropertyMetadata(false, LayerGroupingChanged));
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets Selected. This is a dependency property.
        /// </summary>
        public bool Selected
        {
            get { return (bool)GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }

        /// <summary>
        /// Gets or sets LocationScreenCoords. This is a dependency property.
        /// </summary>
        public PointDoubleXY LocationScreenCoords
        {
            get { return (PointDoubleXY)GetValue(LocationScreenCoordsProperty); }
            set { SetValue(LocationScreenCoordsProperty, value); }
        }

        /// <summary>
        /// Gets or sets LocationCoordinateSystem. This is a dependency property.
        /// </summary>
        public CoordinateSystem LocationCoordinateSystem
        {
            get { return (CoordinateSystem)GetValue(LocationCoordinateSystemProperty); }
            set { SetValue(LocationCoordinateSystemProperty, value); }
        }

        /// <summary>
        /// Gets or sets TargetCoordinateSystem. This is a dependency property.
        /// </summary>
        public AnnotationTargetCoordinates TargetCoordinateSystem
        {
            get { return (AnnotationTargetCoordinates)GetValue(TargetCoordinateSystemProperty); }
            set { SetValue(TargetCoordinateSystemProperty, value); }
        }

        /// <summary>
        /// Gets or sets TargetScreenCoords. This is a dependency property.
        /// </summary>
        public PointDoubleXY TargetScreenCoords
        {
            get { return (PointDoubleXY)GetValue(TargetScreenCoordsProperty); }
            set { SetValue(TargetScreenCoordsProperty, value); }
        }

        /// <summary>
        /// Gets or sets LocationRelativeOffset. This is a dependency property.
        /// </summary>
        public PointDoubleXY LocationRelativeOffset
        {
            get { return (PointDoubleXY)GetValue(LocationRelativeOffsetProperty); }
            set { SetValue(LocationRelativeOffsetProperty, value); }
        }

        /// <summary>
        /// Gets or sets TextStyle. This is a dependency property.
        /// </summary>
        public AnnotationTextStyle TextStyle
        {
            get { return (AnnotationTextStyle)GetValue(TextStyleProperty); }
            set { SetValue(TextStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets SizeScreenCoords. This is a dependency property.
        /// </summary>
        public SizeDoubleXY SizeScreenCoords
        {
            get { return (SizeDoubleXY)GetValue(SizeScreenCoordsProperty); }
            set { SetValue(SizeScreenCoordsProperty, value); }
        }

        /// <summary>
        /// Gets or sets ArrowStyleBegin. This is a dependency property.
        /// </summary>
        public ElvaRo.WPF.BindableCharting.ArrowStyle ArrowStyleBegin
        {
            // The handler and the annotation's fields hold the rendering definitions' ArrowStyle (same members).
            get { return (ElvaRo.WPF.BindableCharting.ArrowStyle)(ElvaRo.RenderingDefinitions.ArrowStyle)GetValue(ArrowStyleBeginProperty); }
            set { SetValue(ArrowStyleBeginProperty, (ElvaRo.RenderingDefinitions.ArrowStyle)value); }
        }

        /// <summary>
        /// Gets or sets ArrowStyleEnd. This is a dependency property.
        /// </summary>
        public ElvaRo.WPF.BindableCharting.ArrowStyle ArrowStyleEnd
        {
            // The handler and the annotation's fields hold the rendering definitions' ArrowStyle (same members).
            get { return (ElvaRo.WPF.BindableCharting.ArrowStyle)(ElvaRo.RenderingDefinitions.ArrowStyle)GetValue(ArrowStyleEndProperty); }
            set { SetValue(ArrowStyleEndProperty, (ElvaRo.RenderingDefinitions.ArrowStyle)value); }
        }

        /// <summary>
        /// Gets or sets ArrowEndAspectRatio. This is a dependency property.
        /// </summary>
        public double ArrowEndAspectRatio
        {
            get { return (double)GetValue(ArrowEndAspectRatioProperty); }
            set { SetValue(ArrowEndAspectRatioProperty, value); }
        }

        /// <summary>
        /// Gets or sets AllowRotate. This is a dependency property.
        /// </summary>
        public bool AllowRotate
        {
            get { return (bool)GetValue(AllowRotateProperty); }
            set { SetValue(AllowRotateProperty, value); }
        }

        /// <summary>
        /// Gets or sets AllowAnchorAdjust. This is a dependency property.
        /// </summary>
        public bool AllowAnchorAdjust
        {
            get { return (bool)GetValue(AllowAnchorAdjustProperty); }
            set { SetValue(AllowAnchorAdjustProperty, value); }
        }

        /// <summary>
        /// Gets or sets AllowResize. This is a dependency property.
        /// </summary>
        public bool AllowResize
        {
            get { return (bool)GetValue(AllowResizeProperty); }
            set { SetValue(AllowResizeProperty, value); }
        }

        /// <summary>
        /// Gets or sets AllowTargetMove. This is a dependency property.
        /// </summary>
        public bool AllowTargetMove
        {
            get { return (bool)GetValue(AllowTargetMoveProperty); }
            set { SetValue(AllowTargetMoveProperty, value); }
        }

        /// <summary>
        /// Gets or sets Fill. This is a dependency property.
        /// </summary>
        public Fill Fill
        {
            get { return (Fill)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        /// <summary>
        /// Gets or sets Shadow. This is a dependency property.
        /// </summary>
        public Shadow Shadow
        {
            get { return (Shadow)GetValue(ShadowProperty); }
            set { SetValue(ShadowProperty, value); }
        }

        /// <summary>
        /// Gets or sets BorderLineStyle. This is a dependency property.
        /// </summary>
        public LineStyle BorderLineStyle
        {
            get { return (LineStyle)GetValue(BorderLineStyleProperty); }
            set { SetValue(BorderLineStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets BorderVisible. This is a dependency property.
        /// </summary>
        public bool BorderVisible
        {
            get { return (bool)GetValue(BorderVisibleProperty); }
            set { SetValue(BorderVisibleProperty, value); }
        }

        /// <summary>
        /// Gets or sets ArrowLineStyle. This is a dependency property.
        /// </summary>
        public LineStyle ArrowLineStyle
        {
            get { return (LineStyle)GetValue(ArrowLineStyleProperty); }
            set { SetValue(ArrowLineStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets Text. This is a dependency property.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Gets or sets AutoSizePadding. This is a dependency property.
        /// </summary>
        public int AutoSizePadding
        {
            get { return (int)GetValue(AutoSizePaddingProperty); }
            set { SetValue(AutoSizePaddingProperty, value); }
        }

        /// <summary>
        /// Gets or sets RotateAngle. This is a dependency property.
        /// </summary>
        public double RotateAngle
        {
            get { return (double)GetValue(RotateAngleProperty); }
            set { SetValue(RotateAngleProperty, value); }
        }

        /// <summary>
        /// Gets or sets CornerRoundRadius. This is a dependency property.
        /// </summary>
        public int CornerRoundRadius
        {
            get { return (int)GetValue(CornerRoundRadiusProperty); }
            set { SetValue(CornerRoundRadiusProperty, value); }
        }

        /// <summary>
        /// Gets or sets LayerGrouping. This is a dependency property.
        /// </summary>
        public bool LayerGrouping
        {
            get { return (bool)GetValue(LayerGroupingProperty); }
            set { SetValue(LayerGroupingProperty, value); }
        }
        #endregion
    }
}
