using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.Views.ViewRound;
using System.ComponentModel;
using System.Windows;

namespace ElvaRo.WinForms.Charting.Annotations
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
    /// <summary>
    /// Annotation for round views (ViewPolar and ViewSmith).
    /// </summary>
    [System.Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Annotation for round views (ViewPolar and ViewSmith).")]
    public abstract class AnnotationRound : AnnotationBase
    {
		/// <summary>
        /// Annotation sizing. This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty SizingProperty = DependencyProperty.Register(nameof(Sizing),
                                                                                               typeof(AnnotationRoundSizing),
                                                                                               typeof(AnnotationRound),
                                                                                               new PropertyMetadata(AnnotationRoundSizing.Automatic,
                                                                                               new PropertyChangedCallback(OnChange_Sizing)));

        /// <summary>
        /// Delegate to use for handlers that receive the ResizedByUser event.
        /// </summary>
        /// <param name="sender">Sender of this event is the Annotation (object).</param>
        /// <param name="e">AnnotationResizedByUserRoundEventArgs event arguments class.</param>
        [Description("The delegate to use for handlers that receive the ResizedByUser event.")]
        public delegate void ResizedByUserEventHandler(object sender, AnnotationResizedByUserRoundEventArgs e);
        /// <summary>
        /// Occurs when an Annotation has been resized by user.
        /// </summary>
        [field: System.NonSerialized]
        [Description("Annotation has been resized by user.")]
        public event ResizedByUserEventHandler ResizedByUser;

        /// <summary>
        /// Mirrors SizingProperty and is kept in step by OnChange_Sizing.
        /// </summary>
        internal AnnotationRoundSizing m_sizing;

        /// <summary>
        /// Set Location from Axis Values.
        /// </summary>
        /// <param name="Coords">Coords structure</param>
        protected abstract void SetLocationFromAxisValues(Charting.PointFloat Coords);

        /// <summary>
        /// Round annotation constructor
        /// </summary>
        /// <param name="owner">Owner view.</param>
        public AnnotationRound(ViewRoundBase owner) : base(owner)
        {
            Initialize();
        }
        /// <summary>
        /// Default constructor
        /// </summary>
        public AnnotationRound()
        {
            Initialize();
        }
        // Created by nothing, so it stays null and Initialize enables no nib.
        internal bool[] m_abResizeNibsEnabled;

        private void Initialize()
        {
            // Enables resize nib 0 by default; the array is null-checked because it is created by
            // the base class.
            if (m_abResizeNibsEnabled != null)
            {
                m_abResizeNibsEnabled[0] = true;
            }
        }

        /// <summary>
        /// Gets or sets annotation sizing. This is a dependency property.
        /// </summary>
        [Description("Gets or sets annotation sizing. This is a dependency property.")]
        [DefaultValue(AnnotationRoundSizing.Automatic)]
        public AnnotationRoundSizing Sizing
        {
            get
            {
                return (AnnotationRoundSizing)GetValue(SizingProperty);
            }
            set
            {
                SetValue(SizingProperty, value);
            }
        }

        /// <summary>
        /// Width, height and page are ignored. With sizing other than screen coordinates or
        /// automatic, the size stays 0 by 0.
        /// </summary>
        internal override SizeFloat svdgl(double chartWidth, double chartHeight, int pageIndex = 0)
        {
            SizeFloat size;
            size.Width = 0;
            size.Height = 0;
            if (m_sizing == AnnotationRoundSizing.ScreenCoordinates)
            {
                size.Width = (float)m_sizeScreenCoords.m_dWidth;
                size.Height = (float)m_sizeScreenCoords.m_dHeight;
            }
            else if (m_sizing == AnnotationRoundSizing.Automatic)
            {
                // Text is measured only when the cached size is empty, so any change to the text
                // or font has to clear m_textSize to get a new measurement.
                if (m_textStyle.m_bVisible && natzp.IsEmpty && m_Chart.m_rd != null)
                {
                    pablk(false);
                }

                if (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow)
                {
                    pabml(natzp, ref size);
                }
                else
                {
                    // Padding is added on both sides. Example: text 80x20 with padding 4 gives
                    // 88x28.
                    size.Width = natzp.Width + 2 * m_iAutoSizePadding;
                    size.Height = natzp.Height + 2 * m_iAutoSizePadding;
                }

                if (m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                {
                    // A drop shadow widens the box by its offset, so a shadow offset of (3, 3)
                    // adds 3 on each axis.
                    size.Width += m_textStyle.m_shadow.m_offset.m_iX;
                    size.Height += m_textStyle.m_shadow.m_offset.m_iY;
                }
                else if (m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                {
                    // High-contrast text adds 2 pixels on each axis.
                    size.Width += 2;
                    size.Height += 2;
                }
            }

            return size;
        }

        /// <summary>
        /// Uses the same sizing rules as GetRenderSize, but measures regardless of text visibility.
        /// </summary>
        internal override SizeFloat GetSize()
        {
            SizeFloat size;
            size.Width = 0;
            size.Height = 0;
            if (m_sizing == AnnotationRoundSizing.ScreenCoordinates)
            {
                size.Width = (float)m_sizeScreenCoords.m_dWidth;
                size.Height = (float)m_sizeScreenCoords.m_dHeight;
            }
            else if (m_sizing == AnnotationRoundSizing.Automatic)
            {
                // This checks m_rd, not MeasureText, before calling MeasureText.
                if (natzp.IsEmpty && m_Chart.m_rd != null)
                {
                    pablk(false);
                }

                if (m_style == AnnotationStyle.Triangle || m_style == AnnotationStyle.TriangleArrow)
                {
                    pabml(natzp, ref size);
                }
                else
                {
                    size.Width = natzp.Width + 2 * m_iAutoSizePadding;
                    size.Height = natzp.Height + 2 * m_iAutoSizePadding;
                }

                if (m_textStyle.m_shadow.m_style == TextShadowStyle.DropShadow)
                {
                    size.Width += m_textStyle.m_shadow.m_offset.m_iX;
                    size.Height += m_textStyle.m_shadow.m_offset.m_iY;
                }
                else if (m_textStyle.m_shadow.m_style == TextShadowStyle.HighContrast)
                {
                    size.Width += 2;
                    size.Height += 2;
                }
            }

            return size;
        }

        internal override void svdgm(PointFloat locationRenderCoord, PointFloat[] corners, SizeFloat oldSize, PointFloat targetCoord, PointFloat locationScreenCoord, float deltaTop, float deltaRight, float deltaBottom, float deltaLeft, bool finished = true)
        {
            double dAngleMin = 0; double dAngleMax = 0; double dRadiusMin = 0; double dRadiusMax = 0;

            float iWidth = 0;
            float iHeight = 0;
            // In axis values the note is drawn centered on its point, so each edge delta counts
            // twice. Example: old width 100 with deltaRight 5 gives 110 here and 105 otherwise.
            if (m_locationCoordSystem == CoordinateSystem.AxisValues)
            {
                iWidth = oldSize.Width + deltaLeft * 2 + deltaRight * 2;
                iHeight = oldSize.Height + deltaTop * 2 + deltaBottom * 2;
            }
            else
            {
                iWidth = oldSize.Width + deltaLeft + deltaRight;
                iHeight = oldSize.Height + deltaTop + deltaBottom;
            }
            // A negative result from dragging an edge past the opposite one is reset to 10 pixels,
            // not mirrored.
            if (iWidth < 0)
            {
                iWidth = 10;
            }
            if (iHeight < 0)
            {
                iHeight = 10;
            }

            // Only explicit screen sizing stores the new size; in automatic sizing the event is
            // still raised but the size is not changed.
            if (m_sizing == AnnotationRoundSizing.ScreenCoordinates)
            {
                m_sizeScreenCoords.m_dWidth = iWidth;
                m_sizeScreenCoords.m_dHeight = iHeight;
                SharpDX.Vector2 offset = new SharpDX.Vector2();
                // The anchor fraction decides how much of each edge's movement shifts the
                // location. Example: anchor X 0.5 with deltaRight 10 shifts X by 5.
                offset.X = (float)((m_pnAnchor.m_dX * deltaRight) - ((1 - m_pnAnchor.m_dX) * deltaLeft));
                offset.Y = (float)((m_pnAnchor.m_dY * deltaBottom) - ((1 - m_pnAnchor.m_dY) * deltaTop));
                // The offset is rotated by the negative of the annotation angle so it follows the
                // note's rotated frame.
                SharpDX.Matrix rotation = SharpDX.Matrix.RotationZ(-(float)((System.Math.PI * m_dAngle) / 180.0));
                offset = SharpDX.Vector2.TransformCoordinate(offset, rotation);
                if (m_locationCoordSystem == CoordinateSystem.ScreenCoordinates)
                {
                    m_pnLocationScreenCoords.m_dX = locationScreenCoord.X + offset.X;
                    m_pnLocationScreenCoords.m_dY = locationScreenCoord.Y + offset.Y;
                }
                else if (m_locationCoordSystem == CoordinateSystem.RelativeCoordinatesToTarget)
                {
                    m_pnLocationRelativeOffset.m_dX = navhf.X + offset.X;
                    m_pnLocationRelativeOffset.m_dY = navhf.Y + offset.Y;
                }
            }

            // The angle and radius limits sent in the event are always 0 here.
            bool cancelRendering = false;
            if (ResizedByUser != null)
            {
                AnnotationResizedByUserRoundEventArgs e = new AnnotationResizedByUserRoundEventArgs();
                e.AngleValueMax = dAngleMax;
                e.AngleValueMin = dAngleMin;
                e.Annotation = this;
                e.CancelRendering = cancelRendering;
                e.NewSize = ChartExtensions.ToSizeFloat(new SizeFloat(iWidth, iHeight));
                e.OldSize = ChartExtensions.ToSizeFloat(oldSize);
                e.RadiusValueMax = dRadiusMax;
                e.RadiusValueMin = dRadiusMin;
                ResizedByUser(this, e);
                cancelRendering = e.CancelRendering;
            }

            uint iChange = 0;
            if (cancelRendering)
            {
                // Bit 0x8000 carries the handler's cancel request to NotifyChange.
                iChange |= 0x8000;
            }

            ExecPropertyChanged(this, this, iChange, "");
        }

        internal override bool ChangeParentChartNode(IChartNodeInt owner)
        {
            return base.ChangeParentChartNode(owner);
        }

        internal static void OnChange_Sizing(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var annotation = (AnnotationRound)dependencyObject;
            var sizing = (AnnotationRoundSizing)e.NewValue;

            // Returning when the value is unchanged avoids a redundant update when the field was
            // already set directly, as in HandleUserOverResizeNib.
            if (annotation.m_sizing == sizing)
            {
                return;
            }

            annotation.m_sizing = sizing;
            annotation.InvalidateChart(0u);
        }
    }
}
