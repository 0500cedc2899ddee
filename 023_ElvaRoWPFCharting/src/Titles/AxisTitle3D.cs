using System;
using ElvaRo.RenderingDefinitions;
using System.ComponentModel;
using ElvaRo.WPF.Charting.TypeConverters;
using System.Windows;
using ElvaRo.WPF.Charting.Views.View3D;

namespace ElvaRo.WPF.Charting.Titles
{
    /// <summary>
    /// 3D axis title.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("3D axis title.")]
    [Serializable]
    public class AxisTitle3D : BorderedFilledTitle
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal bool m_bForceRedraw;

        #region Fields
        /// <summary>
        /// Vertical alignment.
        /// </summary>
        internal AxisTitleAlignment3D m_alignment = AxisTitleAlignment3D.OutsideCenter;
        /// <summary>
        /// Title distance to axis line.
        /// </summary>
        internal double m_dDistanceToAxis = 8;
        /// <summary>
        /// Allow title to be upside down.
        /// </summary>
        internal bool m_bAllowUpsideDown;
               
        /// <summary>
        /// Set during rendering and not serialized; hit testing uses it to undo the title's
        /// rotation.
        /// </summary>
        [NonSerialized] internal double m_rotationAngle;
        #endregion
        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public AxisTitle3D()
            :
            base()
        {
            InitializeState();
        }
        /// <summary>
        /// Constructor to be used, if class is being created inside Chart control. Documented only for internal use!
        /// </summary>
        public AxisTitle3D(IChartNode owner)
            : base(owner)
        {
            InitializeState();
        }
        internal AxisTitle3D(IChartNode owner, FontUsage fontUsage)
            : base(owner, fontUsage)
        {
            InitializeState();
        }
        #endregion
        /// <summary>
        /// Method contains main construtor state.
        /// Called automatically, when class is instantiated.
        /// </summary>
        private void InitializeState()
        {
            // Dragging is always turned off for 3D axis titles, and the AllowDragging property
            // below is read-only, so the user cannot re-enable it.
            m_bAllowDragging = false;
            ChartTools.SetColorAndUpdateColorRD(ref m_colorUI, DefaultColors.AxisTitle, ref m_color);
        }
        /// <summary>
        /// Set to True, if user can change title position by mouse click and drag inside View3D control. Regardless of this property, user always can move title object programmatically.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AllowDragging
        {
            get
            {
                return m_bAllowDragging;
            }
        }

        /// <summary>
        /// Call to dispose resources associated with current instance.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only a managed dispose releases the font; the references are nulled in every case so
            // the title no longer holds them.
            if (disposing && m_fontRef != null) m_fontRef.Dispose();

            m_fontRef = null;
            
            base.Dispose(disposing);
        }

        /// <summary>
        /// Hit test in screen pixels. When useDIP is true, device-independent coordinates are first
        /// converted to pixels.
        /// </summary>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            //Check first if User Interaction object really needs to be checked:
            if (!m_bUserInteraction) return (false);

            // Get transformed DIP coordinates:
            if (useDIP)
                UserInteractiveObject.ConvertIntPairToPx(ref x, ref y);
            // If title is rotated, rotate point around title center:
            if (m_rotationAngle != 0)
            {
                // The point is rotated about the rectangle centre so that an unrotated rectangle
                // test works for a rotated title. For a rectangle 0..100 by 0..20 the centre is
                // (50, 10).
                float tempCenterPointX = (m_rectDraw.Left + m_rectDraw.Right) / 2.0f;
                float tempCenterPointY = (m_rectDraw.Top + m_rectDraw.Bottom) / 2.0f;
                PointFloat relativeRotatedCoords = MathRoutines.Rotate(
                            new PointFloat(x - tempCenterPointX, y - tempCenterPointY),
                                MathRoutines.DegreesAsRadians(m_rotationAngle));
                // Casting to int truncates the rotated point, which can move it by up to one pixel
                // at the edges.
                x = (int)(relativeRotatedCoords.X + tempCenterPointX);
                y = (int)(relativeRotatedCoords.Y + tempCenterPointY);

            }
            // Check if somewhere over
            if (m_rectDraw != RectangleRD.Empty &&
                m_rectDraw.Left <= x && x <= m_rectDraw.Right && m_rectDraw.Top <= y && y <= m_rectDraw.Bottom)
                return true;
            return false;
        }

        /// <summary>
        /// Gets text representation for this instance.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary>
        /// Vertical alignment.
        /// </summary>
        [Description("Vertical alignment.")]
        public AxisTitleAlignment3D Alignment
        {
            set
            {
                m_alignment = value;
                // Alignment changes notify the owner so the 3D view redoes its layout.
                OnPropertyChanged(this, this, 0, "");
            }
            get
            {
                return m_alignment;
            }
        }

        /// <summary>
        /// Title distance to axis line.
        /// </summary>
        [Description("Title distance to axis line.")]
        public double DistanceToAxis
        {
            set
            {
                // The distance is not range-checked, so zero and negative values are accepted and
                // passed to the layout as they are.
                m_dDistanceToAxis = value;
                OnPropertyChanged(this, this, 0, "");
            }
            get
            {
                return m_dDistanceToAxis;
            }
        }

        /// <summary>
        /// Allow title to be upside down.
        /// </summary>
        [Description("Allow title to be upside down.")]
        public bool AllowUpsideDown
        {
            set
            {
                m_bAllowUpsideDown = value;
                // A change notification is raised so the title is laid out again with or without
                // flipping.
                OnPropertyChanged(this, this, 0, "");
            }
            get
            {
                return m_bAllowUpsideDown;
            }
        }
    }
}
