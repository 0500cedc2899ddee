using System;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.WPF.BindableCharting.Views.ViewPolar;
using ElvaRo.WPF.BindableCharting.Views.ViewSmith;
using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common.InternalExtensions;


namespace ElvaRo.WPF.BindableCharting.Annotations
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
    /// <summary>
    /// Annotation for round views (ViewPolar and ViewSmith).
    /// </summary>
    [Serializable]
    [Description("Annotation for round views (ViewPolar and ViewSmith).")]
    public abstract class AnnotationRound : AnnotationBase
    {
        /// <summary>
        /// The delegate to use for handlers that receive the ResizedByUser event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [Description("The delegate to use for handlers that receive the ResizedByUser event.")]
        public delegate void ResizedByUserEventHandler(object sender, AnnotationResizedByUserRoundEventArgs e);
      
        /// <summary>
        /// Automatic sizes from the measured text; ScreenCoordinates uses m_sizeScreenCoords. Any
        /// other value gives a size of 0 x 0.
        /// </summary>
        internal AnnotationRoundSizing m_sizing;

        /// <summary>
        /// Annotation has been resized by user.
        /// </summary>
        [field: NonSerialized]
        [Description("Annotation has been resized by user.")]
        public event ResizedByUserEventHandler ResizedByUser;

        protected abstract void SetLocationFromAxisValues(ElvaRo.WPF.BindableCharting.PointFloat Coords);

        #region constructors
        public AnnotationRound(ElvaRo.WPF.BindableCharting.Views.ViewRound.ViewRoundBase owner):base(owner)
        {
            Init();
        }
        public AnnotationRound()
        {
            Init();
        }

        void Init()
        {
            // Only the top-left resize nib is turned on for round annotations.
            if (m_bNibsDefined != null)
                m_bNibsDefined[(int)NIB.TOP_LEFT] = true;
        }
        #endregion constructors
       
        /// <summary>
        /// Sizing of the annotation box.
        /// </summary>
        public AnnotationRoundSizing Sizing
        {
            get { return (AnnotationRoundSizing)GetValue(SizingProperty); }
            set { SetValue(SizingProperty, value); }
        }

        /// <summary>Dependency property for <see cref="Sizing"/> (AnnotationPolar and AnnotationSmith set it in Construct).</summary>
        public static readonly System.Windows.DependencyProperty SizingProperty = System.Windows.DependencyProperty.Register("Sizing",
            typeof(AnnotationRoundSizing), typeof(AnnotationRound), new System.Windows.PropertyMetadata(default(AnnotationRoundSizing), OnSizingChanged));

        internal static void OnSizingChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            AnnotationRound annotation = (AnnotationRound)d;
            annotation.m_sizing = (AnnotationRoundSizing)e.NewValue;
            annotation.ChildPropertyChanged(annotation, annotation, 0u, String.Empty);
        }

        internal override SizeFloat GetSizeInScreenCoordinates(double w, double h, int sweepPageIndex = 0)
        {

            SizeFloat vAnnotationSizeAxisValues = new SizeFloat();
            vAnnotationSizeAxisValues.Width = 0;
            vAnnotationSizeAxisValues.Height = 0;

            if (m_sizing == AnnotationRoundSizing.ScreenCoordinates)
            {//size is by screen size
                vAnnotationSizeAxisValues.Width = (float)m_sizeScreenCoords.m_dWidth;
                vAnnotationSizeAxisValues.Height = (float)m_sizeScreenCoords.m_dHeight;
            }
            else if (m_sizing == AnnotationRoundSizing.Automatic)
            {//calculate from text if text exists
                // The text size is measured once and cached while it is empty. Hidden text or no
                // measuring function leaves it empty, giving a box of just the padding.
                if (m_textStyle.m_bVisible && m_rectTextMeasured.IsEmpty && m_chart.m_rd != null)
                    MeasureAnnotation(false);

                //Triangle is drawn slightly different, thus a bit different approach for sizing has to be taken
                if (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow)
                    TriangleAnnotationsAuto(m_rectTextMeasured, ref vAnnotationSizeAxisValues);
                else
                {
                    // Padding is added on both sides. For example, text of 40x12 with padding 3
                    // gives a box of 46x18.
                    vAnnotationSizeAxisValues.Width = m_rectTextMeasured.Width + 2 * m_iAutoSizePadding;
                    vAnnotationSizeAxisValues.Height = m_rectTextMeasured.Height + 2 * m_iAutoSizePadding;
                }

                //use drop shadow to determine the space
                if (m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                {
                    // The box grows by the shadow offset, so a negative offset shrinks it.
                    vAnnotationSizeAxisValues.Width += m_textStyle.m_shadow.m_offset.m_iX;
                    vAnnotationSizeAxisValues.Height += m_textStyle.m_shadow.m_offset.m_iY;
                }
                else if (m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                {
                    // High-contrast text gets one pixel on each side.
                    vAnnotationSizeAxisValues.Width += 1 * 2;
                    vAnnotationSizeAxisValues.Height += 1 * 2;
                }
            }
            return vAnnotationSizeAxisValues;
        }

        internal override SizeFloat GetSizeInScreenCoordinatesGDI()
        {

            SizeFloat vAnnotationSizeAxisValues = new SizeFloat();
            vAnnotationSizeAxisValues.Width = 0;
            vAnnotationSizeAxisValues.Height = 0;

            if (m_sizing == AnnotationRoundSizing.ScreenCoordinates)
            {//size is by screen size
                vAnnotationSizeAxisValues.Width = (float)m_sizeScreenCoords.m_dWidth;
                vAnnotationSizeAxisValues.Height = (float)m_sizeScreenCoords.m_dHeight;
            }
            else if (m_sizing == AnnotationRoundSizing.Automatic)
            {//calculate from text if text exists
                // This overload checks the renderer rather than the measuring function before
                // measuring, and measures even when the text is hidden.
                if (m_rectTextMeasured.IsEmpty && m_chart.m_rd != null)
                    MeasureAnnotation(false);

                //Triangle is drawn slightly different, thus a bit different approach for sizing has to be taken
                if (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow)
                    TriangleAnnotationsAuto(m_rectTextMeasured, ref vAnnotationSizeAxisValues);
                else
                {
                    vAnnotationSizeAxisValues.Width = m_rectTextMeasured.Width + 2 * m_iAutoSizePadding;
                    vAnnotationSizeAxisValues.Height = m_rectTextMeasured.Height + 2 * m_iAutoSizePadding;
                }

                //use drop shadow to determine the space
                if (m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                {
                    vAnnotationSizeAxisValues.Width += m_textStyle.m_shadow.m_offset.m_iX;
                    vAnnotationSizeAxisValues.Height += m_textStyle.m_shadow.m_offset.m_iY;
                }
                else if (m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                {
                    vAnnotationSizeAxisValues.Width += 1 * 2;
                    vAnnotationSizeAxisValues.Height += 1 * 2;
                }
            }
            return vAnnotationSizeAxisValues;
        }

        internal override void AdjustSizeAndLocation(PointFloat coord, PointFloat[] pnAnchorAxisValues, SizeFloat sizeAxisValues, PointFloat renderOffsetBefore, PointFloat vRenderOffsetAfter, float AlignmentPadctTop, float AlignmentPadctRight, float AlignmentPadctBottom, float AlignmentPadctLeft, bool bLocationAxisValuesSupported = true)
        {
            double angleMin = 0.0;
            double angleMax = 0.0;
            double radiusMin = 0.0;
            double radiusMax = 0.0;

            float w = 0;
            float h = 0;
            if (m_locationCoordSystem == CoordinateSystem.AxisValues)
            {
                // Axis-value locations count each alignment pad twice, screen locations once. For
                // example, width 50 with left and right pads of 5 gives 70 and 60.
                w = (sizeAxisValues.Width) + (AlignmentPadctRight) * 2 + (AlignmentPadctLeft) * 2;
                h = (sizeAxisValues.Height) + (AlignmentPadctBottom) * 2 + (AlignmentPadctTop) * 2;
            }
            else
            {
                w = (sizeAxisValues.Width) + (AlignmentPadctRight) + (AlignmentPadctLeft);
                h = (sizeAxisValues.Height) + (AlignmentPadctBottom) + (AlignmentPadctTop);
            }

            // A negative width or height becomes 10 instead of being clamped to 0.
            if (w < 0)
                w = 10;
            if (h < 0)
                h = 10;

            if (m_sizing == AnnotationRoundSizing.ScreenCoordinates)
            {
                //vAnnotationSizeAxisValues is in ScreenCoordinates
                m_sizeScreenCoords.m_dWidth = w;
                m_sizeScreenCoords.m_dHeight = h;

                // The anchor weighs the pads: an anchor x of 0 gives -left and 1 gives +right. The
                // result is then turned by the annotation angle so the shift follows the rotated
                // box.
                SharpDX.Vector2 v2 = new SharpDX.Vector2((float)(m_pnAnchor.m_dX * AlignmentPadctRight - (1 - m_pnAnchor.m_dX) * AlignmentPadctLeft),
                                             (float)(m_pnAnchor.m_dY * AlignmentPadctBottom - (1 - m_pnAnchor.m_dY) * AlignmentPadctTop));

                // The negated angle in radians matches screen y growing downward.
                SharpDX.Matrix _rotationMatrix = SharpDX.Matrix.RotationZ((float)(-Math.PI * m_dAngle / 180));
                v2 = SharpDX.Vector2.TransformCoordinate(v2, _rotationMatrix);

                if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
                {
                    m_pnLocationScreenCoords.m_dX = vRenderOffsetAfter.X + (v2.X);
                    m_pnLocationScreenCoords.m_dY = vRenderOffsetAfter.Y + (v2.Y);
                }
                else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
                {
                    m_pnLocationRelativeOffset.m_dX = m_targetScreenCoord.X + (v2.X);
                    m_pnLocationRelativeOffset.m_dY = m_targetScreenCoord.Y + (v2.Y);
                }
            }
            // The angle and radius bounds in the event args are always 0 here.
            uint vMask = 0;

            bool bCancel = false;
            if (ResizedByUser != null)
            {
                AnnotationResizedByUserRoundEventArgs vArgs = new AnnotationResizedByUserRoundEventArgs();
                vArgs.AngleValueMax = angleMax;
                vArgs.AngleValueMin = angleMin;
                vArgs.Annotation = this;
                vArgs.CancelRendering = bCancel;
                vArgs.NewSize = new ElvaRo.WPF.BindableCharting.SizeFloat((float)w, (float)h);
                vArgs.OldSize = sizeAxisValues.ToSizeFloat();
                vArgs.RadiusValueMax = radiusMax;
                vArgs.RadiusValueMin = radiusMin;

                ResizedByUser(this, vArgs);
                bCancel = vArgs.CancelRendering;
            }

            // If a handler cancels, the invalidation ignores node changes.
            if (bCancel)
                vMask |= (uint)InvalidateChartFlags.CancelRendering;

            ChildPropertyChanged(this, this, vMask, String.Empty);
        }

        internal override bool SetSubNodeOwners(IChartNodeInt Sender)
        {
            return base.SetSubNodeOwners(Sender);
        }
    }
}
