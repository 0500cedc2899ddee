// AnnotationBase dependency properties. The property-changed handlers, coerce and check callbacks
// and the CLR wrappers of the first seventeen are in AnnotationBase.Properties.cs, the code that sets them in AnnotationBase.cs
// (SetCurrentValue); the registrations are here, one per handler, with the field defaults of AnnotationBase.cs.
// Size has no handler: AnnotationBase.DrawData/.3 publish the measured size into it.
using System.Windows;

namespace ElvaRo.WPF.ChartingMVVM.Annotations
{
    public abstract partial class AnnotationBase
    {
        #region Dependency properties
        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register("Size", typeof(SizeFloat), typeof(AnnotationBase), new PropertyMetadata(new SizeFloat()));
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.Register("Visible", typeof(bool), typeof(AnnotationBase), new PropertyMetadata(true, onVisibleChanged));
        public static readonly DependencyProperty ArrowBeginWidthMultiplicatorProperty =
            DependencyProperty.Register("ArrowBeginWidthMultiplicator", typeof(float), typeof(AnnotationBase), new PropertyMetadata(1.0f, onArrowBeginWidthMultiplicatorChanged));
        public static readonly DependencyProperty ArrowEndWidthMultiplicatorProperty =
            DependencyProperty.Register("ArrowEndWidthMultiplicator", typeof(float), typeof(AnnotationBase), new PropertyMetadata(1.0f, onArrowEndWidthMultiplicatorChanged));
        public static readonly DependencyProperty StyleProperty =
            DependencyProperty.Register("Style", typeof(AnnotationStyle), typeof(AnnotationBase), new PropertyMetadata(AnnotationStyle.RectangleArrow, onAnnotationStyleChanged));
        public static readonly DependencyProperty NibStyleProperty =
            DependencyProperty.Register("NibStyle", typeof(AnnotationNibStyle), typeof(AnnotationBase), new PropertyMetadata(null, onAnnotationNibStyleChanged));
        public static readonly DependencyProperty AnchorProperty =
            DependencyProperty.Register("Anchor", typeof(PointDoubleXY), typeof(AnnotationBase), new PropertyMetadata(null, onAnnotationAnchorChanged));
        public static readonly DependencyProperty SelectedProperty =
            DependencyProperty.Register("Selected", typeof(bool), typeof(AnnotationBase), new PropertyMetadata(false, onSelectedChanged));
        public static readonly DependencyProperty LocationScreenCoordsProperty =
            DependencyProperty.Register("LocationScreenCoords", typeof(PointDoubleXY), typeof(AnnotationBase), new PropertyMetadata(null, onLocationScreenCoordsChanged));
        public static readonly DependencyProperty LocationCoordinateSystemProperty =
            DependencyProperty.Register("LocationCoordinateSystem", typeof(CoordinateSystem), typeof(AnnotationBase), new PropertyMetadata(CoordinateSystem.ScreenCoordinates, onLocationCoordinateSystemChanged));
        public static readonly DependencyProperty TargetCoordinateSystemProperty =
            DependencyProperty.Register("TargetCoordinateSystem", typeof(AnnotationTargetCoordinates), typeof(AnnotationBase), new PropertyMetadata(AnnotationTargetCoordinates.AxisValues, onTargetCoordinateSystemChanged));
        public static readonly DependencyProperty TargetScreenCoordsProperty =
            DependencyProperty.Register("TargetScreenCoords", typeof(PointDoubleXY), typeof(AnnotationBase), new PropertyMetadata(null, onTargetScreenCoordsChanged));
        public static readonly DependencyProperty LocationRelativeOffsetProperty =
            DependencyProperty.Register("LocationRelativeOffset", typeof(PointDoubleXY), typeof(AnnotationBase), new PropertyMetadata(null, onLocationRelativeOffsetChanged));
        public static readonly DependencyProperty TextStyleProperty =
            DependencyProperty.Register("TextStyle", typeof(AnnotationTextStyle), typeof(AnnotationBase), new PropertyMetadata(null, onTextStyleChanged));
        public static readonly DependencyProperty SizeScreenCoordsProperty =
            DependencyProperty.Register("SizeScreenCoords", typeof(SizeDoubleXY), typeof(AnnotationBase), new PropertyMetadata(null, onSizeScreenCoordsChanged));
        public static readonly DependencyProperty ArrowStyleBeginProperty =
            DependencyProperty.Register("ArrowStyleBegin", typeof(ArrowStyle), typeof(AnnotationBase), new PropertyMetadata(ArrowStyle.None, onArrowStyleBeginChanged));
        public static readonly DependencyProperty ArrowStyleEndProperty =
            DependencyProperty.Register("ArrowStyleEnd", typeof(ArrowStyle), typeof(AnnotationBase), new PropertyMetadata(ArrowStyle.Arrow, onArrowStyleEndChanged));
        public static readonly DependencyProperty ArrowEndAspectRatioProperty =
            DependencyProperty.Register("ArrowEndAspectRatio", typeof(double), typeof(AnnotationBase), new PropertyMetadata(1.0, onArrowEndAspectRatioChanged, coerceToMinArrowWidthMultiplicator), isArrowWidthMultiplicatorCoercionCheck);
        public static readonly DependencyProperty AllowRotateProperty =
            DependencyProperty.Register("AllowRotate", typeof(bool), typeof(AnnotationBase), new PropertyMetadata(true, onAllowRotateByMouseChanged, coerceToAllowRotateByMouse));
        public static readonly DependencyProperty AllowAnchorAdjustProperty =
            DependencyProperty.Register("AllowAnchorAdjust", typeof(bool), typeof(AnnotationBase), new PropertyMetadata(true, onAllowAnchorAdjustByMouseChanged));
        public static readonly DependencyProperty AllowResizeProperty =
            DependencyProperty.Register("AllowResize", typeof(bool), typeof(AnnotationBase), new PropertyMetadata(true, onAllowResizeByMouseChanged));
        public static readonly DependencyProperty AllowTargetMoveProperty =
            DependencyProperty.Register("AllowTargetMove", typeof(bool), typeof(AnnotationBase), new PropertyMetadata(true, onAllowTargetMoveByMouseChanged));
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register("Fill", typeof(Fill), typeof(AnnotationBase), new PropertyMetadata(null, onFillChanged));
        public static readonly DependencyProperty ShadowProperty =
            DependencyProperty.Register("Shadow", typeof(Shadow), typeof(AnnotationBase), new PropertyMetadata(null, onShadowChanged));
        public static readonly DependencyProperty BorderLineStyleProperty =
            DependencyProperty.Register("BorderLineStyle", typeof(LineStyle), typeof(AnnotationBase), new PropertyMetadata(null, onStyleBorderChanged));
        public static readonly DependencyProperty BorderVisibleProperty =
            DependencyProperty.Register("BorderVisible", typeof(bool), typeof(AnnotationBase), new PropertyMetadata(true, onBorderVisibleChanged));
        public static readonly DependencyProperty ArrowLineStyleProperty =
            DependencyProperty.Register("ArrowLineStyle", typeof(LineStyle), typeof(AnnotationBase), new PropertyMetadata(null, onStyleArrowChanged));
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(AnnotationBase), new PropertyMetadata("Text", onTextChanged));
        public static readonly DependencyProperty AutoSizePaddingProperty =
            DependencyProperty.Register("AutoSizePadding", typeof(int), typeof(AnnotationBase), new PropertyMetadata(12, onAutoSizePaddingChanged, coerceToMinZero), isOffsetCoercionCheck);
        public static readonly DependencyProperty RotateAngleProperty =
            DependencyProperty.Register("RotateAngle", typeof(double), typeof(AnnotationBase), new PropertyMetadata(0.0, onAngleChanged, coerceToZeroIfAxisValueSizing));
        public static readonly DependencyProperty CornerRoundRadiusProperty =
            DependencyProperty.Register("CornerRoundRadius", typeof(int), typeof(AnnotationBase), new PropertyMetadata(10, onCornerRoundRadiusChanged, coerceToMinOne), isMinLengthCoercionCheck);
        public static readonly DependencyProperty LayerGroupingProperty =
            DependencyProperty.Register("LayerGrouping", typeof(bool), typeof(AnnotationBase), new PropertyMetadata(false, onLayerGroupingChanged));
        #endregion

        #region Properties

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
