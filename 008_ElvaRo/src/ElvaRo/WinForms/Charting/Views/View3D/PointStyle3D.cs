using ElvaRo.WinForms.Charting.TypeConverters;
using System.ComponentModel;
using System.Windows;
using System;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    [System.ComponentModel.Description("Point style in 3D.")]
    public class PointStyle3D : ChartNode
    {
        #region -- DependencyProperties --

        /// <summary>
        /// Shape. Dependency Property.
        /// </summary>
        public static readonly DependencyProperty Shape3DProperty = DependencyProperty.Register(
            "Shape3D",
            typeof(PointShape3D), typeof(PointStyle3D),
            new PropertyMetadata(
                PointShape3D.Box,
                OnShape
                ));

        /// <summary>
        /// Defaults to ShapeType.Shape3D, matching the m_shapeType initializer.
        /// </summary>
        public static readonly DependencyProperty ShapeTypeProperty = DependencyProperty.Register(
            "ShapeType",
            typeof(ShapeType), typeof(PointStyle3D),
            new PropertyMetadata(
                ShapeType.Shape3D,
                OnShapeType));
        /// <summary>
        /// Shape style.
        /// </summary>
        public static readonly DependencyProperty Shape2DProperty = DependencyProperty.Register(
            "Shape2D",
            typeof(PointShapeStyle), typeof(PointStyle3D),
            new PropertyMetadata(
                null,
                OnShape2DChanged
                ));

        /// <summary>
        /// Point size.
        /// </summary>
        public static readonly DependencyProperty Size3DProperty = DependencyProperty.Register(
            "Size3D",
            typeof(SizeDoubleXYZ), typeof(PointStyle3D),
            new PropertyMetadata(
                null,
                OnSize3D
                ));


        /// <summary>
        /// Detail level of the polygonmesh based objects.
        /// </summary>
        public static readonly DependencyProperty DetailLevelProperty = DependencyProperty.Register(
            "DetailLevel",
            typeof(int), typeof(PointStyle3D),
            new PropertyMetadata(
                        30,
                        OnDetailLevel,
                        OnCoerceDetailLevel));

        /// <summary>
        /// Rotation angles X,Y,Z in degrees of 3D shape.
        /// </summary>
        public static readonly DependencyProperty Rotation3DProperty = DependencyProperty.Register(
            "Rotation3D",
            typeof(PointDoubleXYZ), typeof(PointStyle3D),
            new PropertyMetadata(null, OnRotation3D));

        #endregion

        #region -- Private variables --

        internal PointShape3D m_shape;

        /// <summary>
        /// Size of the point. 
        /// </summary>
        internal SizeDoubleXYZ m_size;

        /// <summary>
        /// 3D rotation angles.
        /// </summary>
        internal PointDoubleXYZ m_rotation;


        internal PointShapeStyle m_shape2D;

        /// <summary>
        /// Level of detail of single point shape.
        /// </summary>
        internal int m_iDetailLevel = 30;
        internal ShapeType m_shapeType = ShapeType.Shape3D;
        #endregion -- Private variables --

        #region -- Constructors & Destructors --

        /// <summary>
        /// Constructor of the PountStyle3D object
        /// </summary>
        public PointStyle3D(IChartNode owner) : base(owner)
        {
            // Each instance gets its own size, rotation and 2D style objects.
            ConstructObject();
        }

        public PointStyle3D()
        {
            ConstructObject();
        }

        #endregion -- Constructors & Destructors --

        #region Dispose
        /// <summary>
        /// Perform object disposal.
        /// </summary>
        /// <param name="disposing">Whether managed objects should be disposed or not.</param>
        protected override void Dispose(bool disposing)
        {
            // Children are disposed only when disposing is true. Size and rotation references are
            // cleared in both cases.
            if (disposing)
            {
                if (m_rotation != null)
                {
                    m_rotation.Dispose();
                }
                if (m_size != null)
                {
                    m_size.Dispose();
                }
                if (m_shape2D != null)
                {
                    m_shape2D.Dispose();
                }
            }
            m_rotation = null;
            m_size = null;
            base.Dispose(disposing);
        }
        #endregion
        private void ConstructObject()
        {
            // Each Default* method assigns the field before SetCurrentValue. The change callback
            // then sees an equal reference and returns without calling Set* or InvalidateParent.
            DefaultSize();
            DefaultRotation();
            DefaultShape2D();
        }
        #region --- DefaultSize --- (Tested, OK!)

        /// <summary>
        /// Sets default size of the point. 
        /// </summary>
        private void DefaultSize()
        {
            // Default point is 10 x 10 x 10.
            m_size = new SizeDoubleXYZ(this, 10, 10, 10);
            SetCurrentValue(Size3DProperty, m_size);
        }

        #endregion default size

        #region --- DefaultRotation ---

        /// <summary>
        /// 3D shape's default rotation angle
        /// </summary>
        private void DefaultRotation()
        {
            m_rotation = new PointDoubleXYZ(this, 0, 0, 0);
            SetCurrentValue(Rotation3DProperty, m_rotation);
        }

        #endregion

        #region --- DefaultShape2D ---

        private void DefaultShape2D()
        {
            m_shape2D = new PointShapeStyle(this);
            SetCurrentValue(Shape2DProperty, m_shape2D);
        }

        #endregion

        #region --- SetSize --- (Tested, OK!)

        /// <summary>
        /// Sets the point size. 
        /// </summary>
        /// <param name="pSize">Size of the point.</param>
        private void SetSize(SizeDoubleXYZ pSize)
        {
            // A null size is replaced by a fresh default, so m_size is not left null. A non-null
            // size is connected so its edits reach InvokeAnyNodeChanged.
            m_size = pSize;
            if (m_size != null)
            {
                m_size.ChangeParentChartNode(this);

            }
            else
            {
                DefaultSize();
            }
        }
        /// <summary>
        /// Same rule as SetSize: null falls back to a zero rotation, and a non-null rotation is
        /// connected as a child.
        /// </summary>
        private void SetRotation3D(PointDoubleXYZ rotation)
        {
            m_rotation = rotation;
            if (m_rotation != null)
            {
                m_rotation.ChangeParentChartNode(this);
            }
            else
            {
                DefaultRotation();
            }
        }

        /// <summary>
        /// Same rule as SetSize, for the 2D shape style.
        /// </summary>
        private void SetShape2D(PointShapeStyle shape2D)
        {
            m_shape2D = shape2D;
            if (m_shape2D != null)
            {
                m_shape2D.ChangeParentChartNode(this);
            }
            else
            {
                DefaultShape2D();
            }
        }

        /// <summary>
        /// Keeps size proportions that the shape requires. For Cone and Cylinder, width and depth
        /// stay equal: setting Width to 8 also sets Depth to 8. For Sphere, all three take the
        /// edited value: setting Height to 6 on 10 x 10 x 10 gives 6 x 6 x 6.
        /// </summary>
        internal override void ExecPropertyChanged(object sender, object node, uint nodeFullPathId, string propertyName)
        {
            if (node == m_size)
            {
                if (m_shape == PointShape3D.Cone || m_shape == PointShape3D.Cylinder)
                {
                    if (propertyName == "Depth")
                    {
                        m_size.m_dWidth = m_size.m_dDepth;
                    }
                    else if (propertyName == "Width")
                    {
                        m_size.m_dDepth = m_size.m_dWidth;
                    }
                }
                else if (m_shape == PointShape3D.Sphere)
                {
                    // The initial 1 is always overwritten; any property name other than Depth or
                    // Height takes the width.
                    double v = 1;
                    if (propertyName == "Depth")
                    {
                        v = m_size.m_dDepth;
                    }
                    else if (propertyName == "Height")
                    {
                        v = m_size.m_dHeight;
                    }
                    else
                    {
                        v = m_size.m_dWidth;
                    }
                    m_size.m_dWidth = v;
                    m_size.m_dHeight = v;
                    m_size.m_dDepth = v;

                }
            }
            // Forwards the change with this node as sender.
            base.ExecPropertyChanged(this, node, nodeFullPathId, propertyName);
        }

        #endregion SetSize

        #region --- ConnectObservers ---

        /// <summary>
        /// Returns true if the base or any child reported connecting or changing something.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt owner)
        {
            bool ret = base.ChangeParentChartNode(owner);
            if (m_size != null)
            {
                ret |= m_size.ChangeParentChartNode(this);
            }
            if (m_rotation != null)
            {
                ret |= m_rotation.ChangeParentChartNode(this);
            }
            if (m_shape2D != null)
            {
                ret |= m_shape2D.ChangeParentChartNode(this);
            }
            return ret; // indicate parent we connected some property, or changed 
        }

        #endregion

        #region --- ToString() ---

        /// <summary>
        /// Information text about the item. Displayed e.g. in Edit ColorBand... Dialog form.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        #endregion

        #region DP callbacks

        /// <summary>
        /// Shape and shape-type callbacks store the value and call InvalidateParent only when it
        /// differs.
        /// </summary>
        internal static void OnShape(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PointStyle3D val = (PointStyle3D)o;
            PointShape3D newValue = (PointShape3D)e.NewValue;
            if (val.m_shape == newValue)
            {
                return;
            }
            val.m_shape = newValue;
            val.InvalidateChart(0u);
        }
        internal static void OnShapeType(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PointStyle3D val = (PointStyle3D)o;
            ShapeType newValue = (ShapeType)e.NewValue;
            if (val.m_shapeType == newValue)
            {
                return;
            }
            val.m_shapeType = newValue;
            val.InvalidateChart(0u);
        }
        internal static void OnShape2DChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PointStyle3D val = (PointStyle3D)o;
            PointShapeStyle newValue = (PointShapeStyle)e.NewValue;
            // Reference comparison, so setting the same style object again does nothing.
            if (val.m_shape2D == newValue)
            {
                return;
            }
            val.SetShape2D(newValue);
            val.InvalidateChart(0u);
        }
        internal static void OnSize3D(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PointStyle3D val = (PointStyle3D)o;
            SizeDoubleXYZ newValue = (SizeDoubleXYZ)e.NewValue;
            // Reference comparison, so edits made inside the same size object arrive through
            // InvokeAnyNodeChanged instead.
            if (val.m_size == newValue)
            {
                return; ;
            }
            val.SetSize(newValue);
            val.InvalidateChart(0u);
        }
        internal static void OnDetailLevel(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PointStyle3D val = (PointStyle3D)o;
            int newValue = (int)e.NewValue;

            if (val.m_iDetailLevel == newValue)
            {
                return;
            }
            val.m_iDetailLevel = newValue;
            val.InvalidateChart(0u);
        }
        internal static void OnRotation3D(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            PointStyle3D val = (PointStyle3D)o;
            PointDoubleXYZ newValue = (PointDoubleXYZ)e.NewValue;
            if (val.m_rotation == newValue)
            {
                return; ;
            }
            val.SetRotation3D(newValue);
            val.InvalidateChart(0u);
        }

        /// <summary>
        /// Runs before OnDetailLevel, so the field never holds a value below 2 from this property.
        /// </summary>
        internal static object OnCoerceDetailLevel(
            DependencyObject o, object value)
        {
            int pt = (int)value;
            if (pt < 2)
            {
                pt = 2;
            }

            return pt;

        }
        #endregion DP callbacks

        #region --- Public properties ---

        /// <summary>
        /// Gets or sets shape.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets shape. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(PointShape3D.Box)]
        public PointShape3D Shape3D
        {
            get { return (PointShape3D)GetValue(Shape3DProperty); }
            set
            {
                SetValue(Shape3DProperty, value);
            }
        }

        [System.ComponentModel.Description("Shape type.")]
        [System.ComponentModel.DefaultValue(ShapeType.Shape3D)]
        public ShapeType ShapeType
        {
            get { return (ShapeType)GetValue(ShapeTypeProperty); }
            set
            {
                SetValue(ShapeTypeProperty, value);
            }
        }
        [System.ComponentModel.Description("Shape type for 2D type.")]
        public PointShapeStyle Shape2D
        {
            get { return (PointShapeStyle)GetValue(Shape2DProperty); }
            set
            {
                SetValue(Shape2DProperty, value);
            }
        }
        /// <summary>
        /// Point size, for 3D shape.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets point size, for 3D shape. This is a dependency property.")]
        public SizeDoubleXYZ Size3D
        {
            get { return (SizeDoubleXYZ)GetValue(Size3DProperty); }
            set
            {
                SetValue(Size3DProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets detail level effecting some shape styles. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets detail level effecting some shape styles. This is a dependency property.")]
        [System.ComponentModel.DefaultValue(30)]
        public int DetailLevel
        {
            get { return (int)GetValue(DetailLevelProperty); }
            set
            {
                SetValue(DetailLevelProperty, value);
            }
        }

        /// <summary>
        /// 3D shapes rotating angles in degrees. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets rotating angles of 3D shape, in degrees. This is a dependency property.")]
        public PointDoubleXYZ Rotation3D
        {
            get { return (PointDoubleXYZ)GetValue(Rotation3DProperty); }
            set
            {
                SetValue(Rotation3DProperty, value);
            }
        }
        #endregion -- Public properties --

        #region --- Make clone of this ---


        #endregion
    }
}
