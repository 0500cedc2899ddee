using System;
using System.ComponentModel;
using System.Windows;
using static System.Math;

namespace ElvaRo.WPF.ChartingMVVM.Titles
{
    /// <summary>
    /// 3D axis title.
    /// </summary>
    [Serializable]
    [Description("3D axis title.")]
    public class AxisTitle3D : BorderedFilledTitle
    {
        # region Dependency property definitions

        /// <summary> 3D axis title alignment. </summary>
        public static readonly DependencyProperty AlignmentProperty = DependencyProperty.Register(
            "Alignment", typeof(AxisTitleAlignment3D),
            typeof(AxisTitle3D), new PropertyMetadata(AxisTitleAlignment3D.OutsideCenter, OnAlignmentChanged)
        );

        /// <summary> 
        /// 3D axis title distance from the axis. 
        /// In case of 3D axis title, distance is specified in 3D coordinate system. 
        /// </summary>
        public static readonly DependencyProperty DistanceToAxisProperty = DependencyProperty.Register(
            "DistanceToAxis", typeof(double),
            typeof(AxisTitle3D), new PropertyMetadata(8.0, OnDistanceToAxisChanged)
        );

        /// <summary> Gets or sets if allow title to be upside down. </summary>
        public static readonly DependencyProperty AllowUpsideDownProperty = DependencyProperty.Register(
            "AllowUpsideDown", typeof(bool),
            typeof(AxisTitle3D), new PropertyMetadata(false, OnAllowUpsideDownChanged)
        );

        # endregion

        // Members
        /// <summary>
        /// Indicates, if axis title position can be locked in upside down position.
        /// </summary>
        internal bool m_bAllowUpsideDown = false;

        /// <summary>
        /// Stores 3D axis title alignment - best place to accommodate the title with reference to the axis.
        /// </summary>
        internal AxisTitleAlignment3D m_alignment = AxisTitleAlignment3D.OutsideCenter;

        /// <summary>
        /// Stores distance from the 3D axis. 
        /// </summary>
        internal double m_dDistanceToAxis = 8.0;

        /// <summary>
        /// Stores 3D title rotation angle in order to apply transformation over it.
        /// </summary>
        [NonSerialized]
        internal double m_dRotationAngle;

        /// <summary>
        /// Initializes a new instance of the <see cref="AxisTitle3D" /> class.
        /// </summary>
        public AxisTitle3D()
        {
            SetDefaults();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AxisTitle3D"/> class.
        /// </summary>
        /// <param name="owner">The owner chart component.</param>
        public AxisTitle3D(IChartNode owner)
            : base(owner)
        {
            SetDefaults();
        }

        /// <summary>
        /// Constructs new text object with specified owner and axis.
        /// </summary>
        /// <param name="owner">Object that will own this text.</param>
        /// <param name="axis">Axis that owns this text.</param>
        internal AxisTitle3D(IChartNode owner, jjktj axis)
            : base(owner, axis)
        {
            SetDefaults();
        }

        /// <summary>
        /// Initializes the object with default values.
        /// </summary>
        private void SetDefaults()
        {
            // Dragging is turned off here and the AllowDragging property has no setter, so a 3D
            // title is never draggable through this class.
            m_bAllowDragging = false;

            // The colour field is set first and then pushed into the dependency property, so the
            // field and the property agree from construction on.
            ChartTools.mtufp(ref m_colorUI, DefaultColors.mtujr, ref mtsnw);

            SetCurrentValue(TitleBase.ColorProperty, m_colorUI);
        }

        /// <summary> Disposes the font reference. </summary>        
        protected override void Dispose(bool disposing)
        {
            // The font is disposed only on an explicit dispose, but the reference is cleared on
            // either path, so a finalizer run never touches the font object.
            if (disposing && m_fontRef != null)
            {
                m_fontRef.Dispose();
            }
            m_fontRef = null;

            // The reference is cleared before the base dispose runs, so base cleanup no longer
            // sees it.
            mtsaa = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Determines if this title can be dragged.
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
        /// Determines if a point (specified by coordinates) is over any part of this object.
        /// </summary>
        /// <param name="x">The x coordinate of the point.</param>
        /// <param name="y">The y coordinate of the point.</param>
        /// <param name="useDIP">The x and y coordinates are given in device independant pixels</param>
        /// <returns>True if the point is over this object.</returns>
        public override bool IsPositionOver(int x, int y, bool useDIP = false)
        {
            // A title with user interaction off never reports a hit, whatever the coordinates.
            if (!m_bUserInteraction)
            {
                return false;
            }

            // DIP coordinates are converted in place, so all later tests work in the same units as
            // the stored rectangle.
            if (useDIP)
            {
                UserInteractiveObject.mtwmo(ref x, ref y);
            }

            // A rotated title is hit-tested by turning the point about the rectangle centre into
            // the title's unrotated frame, then testing it against the axis-aligned rectangle.
            // With no rotation, that step is skipped.
            if (m_dRotationAngle != 0)
            {
                float fCenterX, fCenterY;
                // The centre is the midpoint of the stored rectangle. For Left 10 and Right 50,
                // fCenterX is 30.
                fCenterX = (mtznt.Left + mtznt.Right) / 2;
                fCenterY = (mtznt.Top + mtznt.Bottom) / 2;
                ElvaRo.RenderingDefinitions.PointFloat point = MathRoutines.mtsmt(
                    new ElvaRo.RenderingDefinitions.PointFloat(x - fCenterX, y - fCenterY),
                    MathRoutines.DegreesAsRadians(m_dRotationAngle)
                );
                // Casting to int truncates toward zero, so a point right on an edge may shift by
                // one pixel.
                x = (int)(point.X + fCenterX); y = (int)(point.Y + fCenterY);
            }

            // An empty rectangle means no area has been stored yet, so nothing can be hit. The
            // edges count as inside.
            if (mtznt != ElvaRo.RenderingDefinitions.RectangleRD.Empty && mtznt.Left <= x && x <= mtznt.Right && mtznt.Top <= y && y <= mtznt.Bottom)
                return true;

            return false;
        }

        /// <summary>
        /// Returns the string representation of this object.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        /// <summary> 
        /// On alignment changed callback. 
        /// </summary>
        internal static void OnAlignmentChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // Each callback compares with its cached field first, so setting the same value again
            // does not trigger a relayout or a redraw.
            AxisTitle3D titleRef = (AxisTitle3D)sender;
            AxisTitleAlignment3D newAlignment = (AxisTitleAlignment3D)args.NewValue;
            if (titleRef.m_alignment == newAlignment)
            {
                return;
            }
            titleRef.m_alignment = newAlignment;
            // The flag is set before the refresh call so the refresh sees that layout must be
            // redone. The same order is used for distance and upside-down changes.
            titleRef.mtwly = true;
            titleRef.mtvhe();
        }

        /// <summary>
        /// On distance to axis changed callback. 
        /// </summary>
        internal static void OnDistanceToAxisChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            AxisTitle3D titleRef = (AxisTitle3D)sender;
            double newDistance = (double)args.NewValue;
            if (titleRef.m_dDistanceToAxis == newDistance)
            {
                return;
            }
            // The distance is in 3D world units, not pixels. It is stored unchecked, so zero and
            // negative values pass through.
            titleRef.m_dDistanceToAxis = newDistance;
            titleRef.mtwly = true;
            titleRef.mtvhe();
        }

        /// <summary> 
        /// On allow upside down changed callback
        /// </summary>
        internal static void OnAllowUpsideDownChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            AxisTitle3D titleRef = (AxisTitle3D)sender;
            bool newBool = (bool)args.NewValue;
            if (titleRef.m_bAllowUpsideDown == newBool)
            {
                return;
            }
            titleRef.m_bAllowUpsideDown = newBool;
            titleRef.mtwly = true;
            titleRef.mtvhe();
        }

        # region Dependency properties

        /// <summary>
        /// Gets or sets vertical alignment. 
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets vertical alignment. This is a dependency property.")]
        public AxisTitleAlignment3D Alignment
        {
            get
            {
                return (AxisTitleAlignment3D)GetValue(AlignmentProperty);
            }
            set
            {
                SetValue(AlignmentProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets title distance from axis line, in 3D world space. 
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets title distance from axis line, in 3D world space. This is a dependency property.")]
        public double DistanceToAxis
        {
            get
            {
                return (double)GetValue(DistanceToAxisProperty);
            }
            set
            {
                SetValue(DistanceToAxisProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets if allow title to be upside down.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets if allow title to be upside down. This is a dependency property.")]
        public bool AllowUpsideDown
        {
            get
            {
                return (bool)GetValue(AllowUpsideDownProperty);
            }
            set
            {
                SetValue(AllowUpsideDownProperty, value);
            }
        }

        # endregion

        /// <summary>
        /// Required when Freezable derived class' DependencyProperty is also Freezable
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning goes through this parameterless constructor, so the clone starts
            // from SetDefaults values before any property values are copied.
            return new AxisTitle3D();
        }
    }
}
