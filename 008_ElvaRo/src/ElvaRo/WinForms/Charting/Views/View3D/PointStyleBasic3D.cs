using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.TypeConverters;
using System.ComponentModel;
using System.Windows;
using System;
using static ElvaRo.WinForms.Charting.ChartTools;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
    /// <summary>
    /// A 3D point style holding shape, size, detail level, rotation and material. Every effective
    /// change is reported up the chart tree.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Basic point style in 3D.")]
    public class PointStyleBasic3D : ChartNode, IComparable
    {
        #region --  Public dependency --   Users can bind something to these properties.

        [Description("Gets or sets shape. This is a dependency property.")]
        [DefaultValue(PointShape3D.Box)]
        public PointShape3D Shape3D
        {
            set => SetValue(ShapeProperty, value);
            get => (PointShape3D)GetValue(ShapeProperty);
        }

        [Description("Gets or sets point size, for 3D shape. This is a dependency property.")]
        public SizeDoubleXYZ Size3D
        {
            set => SetValue(SizeProperty, value);
            get => (SizeDoubleXYZ)GetValue(SizeProperty);
        }

        [Description("Gets or sets detail level effecting some shape styles. This is a dependency property.")]
        [DefaultValue(30)]
        public int DetailLevel
        {
            set => SetValue(DetailLevelProperty, value);
            get => (int)GetValue(DetailLevelProperty);
        }

        [Description("Gets or sets rotating angles of 3D shape, in degrees. This is a dependency property.")]
        public PointDoubleXYZ Rotation3D
        {
            set => SetValue(Rotation3DProperty, value);
            get => (PointDoubleXYZ)GetValue(Rotation3DProperty);
        }
        #endregion

        #region --  internal members  --

        /// <summary>
        /// These fields mirror the dependency property values, and the change callbacks keep them
        /// in step.
        /// </summary>
        internal PointShape3D m_shape;
        internal SizeDoubleXYZ m_size;
        internal int m_iDetailLevel = 30;
        internal PointDoubleXYZ m_rotation;
        internal Material3D m_material;

        #endregion

        #region --  Constructors  --

        #region --  WPF  --

        public PointStyleBasic3D(IChartNode owner) : base(owner)
        {
            InitDefaults();
        }
        public PointStyleBasic3D() : base()
        {
            InitDefaults();
        }

        #endregion


        #endregion

        #region --  Dispose  --

        /// <summary>
        /// The size and rotation are disposed only when disposing. Their references are cleared in
        /// both paths.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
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
            }
            m_rotation = null;
            m_size = null;
            base.Dispose(disposing);
        }

        #endregion

        #region --  Private Methods  --

        void InitDefaults()
        {
            InitPointSize();
            InitRotation3D();

            m_material = new Material3D(this);

            // Sets the render-side and UI-side color fields together so they start in agreement.
            ChartTools.AssignColor(ref m_material.m_3DMaterial.m_diffuseColor, ColorRD.Green, ref m_material.m_diffuseColorUI);
            ChartTools.AssignColor(ref m_material.m_3DMaterial.m_specularColor, ColorRD.DarkGray, ref m_material.m_specularColorUI);
            m_material.m_dSpecularPowerUI = 20;
            // Shininess mirrors the specular power as a float, so both start at 20.
            m_material.m_3DMaterial.m_fSpecularPower = (float)m_material.m_dSpecularPowerUI;
        }
        void InitPointSize()
        {
            m_size = new SizeDoubleXYZ(this, 10, 10, 10);
            // The field is assigned first, so the resulting OnSizePropertyChanged call finds
            // m_size equal to the new value and returns without notifying. The same applies when
            // this runs inside SetPointSize.
            SetCurrentValue(SizeProperty, m_size);
        }
        void InitRotation3D()
        {
            m_rotation = new PointDoubleXYZ(this, 0, 0, 0);
            SetCurrentValue(Rotation3DProperty, m_rotation);
        }
        /// <summary>
        /// A null size is never kept. It is replaced with a new 10 × 10 × 10 default, so m_size is
        /// non-null until Dispose.
        /// </summary>
        void SetPointSize(SizeDoubleXYZ isize)
        {
            m_size = isize;
            if (m_size != null)
            {
                m_size.ChangeParentChartNode(this);
            }
            else
            {
                InitPointSize();
            }
        }
        /// <summary>
        /// A null rotation is likewise replaced with a new (0, 0, 0).
        /// </summary>
        void SetRotation3D(PointDoubleXYZ irotation)
        {
            m_rotation = irotation;
            if (m_rotation != null)
            {
                m_rotation.ChangeParentChartNode(this);
            }
            else
            {
                InitRotation3D();
            }
        }

        #endregion

        #region --  Internal Methods  --

        /// <summary>
        /// Keeps size components consistent for round shapes. Cone and Cylinder mirror width and
        /// depth. Sphere copies the changed axis to all three, so setting height to 5 gives 5 × 5 ×
        /// 5. Any other property name falls back to width.
        /// </summary>
        internal override void ExecPropertyChanged(object sender, object obj, uint nFlags, string strPropName)
        {
            if (obj == this.m_size)
            {
                if (m_shape == PointShape3D.Cone || m_shape == PointShape3D.Cylinder)
                {
                    if (strPropName == nameof(m_size.m_dWidth))
                    {
                        m_size.m_dDepth = m_size.m_dWidth;
                    }
                    else if (strPropName == nameof(m_size.m_dDepth))
                    {
                        m_size.m_dWidth = m_size.m_dDepth;
                    }
                }
                else if (m_shape == PointShape3D.Sphere)
                {
                    double newValue = 1.0;
                    if (strPropName == nameof(m_size.m_dDepth))
                    {
                        newValue = m_size.m_dDepth;
                    }
                    else if (strPropName == nameof(m_size.m_dHeight))
                    {
                        newValue = m_size.m_dHeight;
                    }
                    else
                    {
                        newValue = m_size.m_dWidth;
                    }
                    // The fields are the values (the WinForms SizeDoubleXYZ has no dependency properties).
                    m_size.m_dWidth = newValue;
                    m_size.m_dHeight = newValue;
                    m_size.m_dDepth = newValue;
                }
            }
            // This always passes itself as the sender, so the owner sees the change as coming from
            // this style rather than from the child.
            base.ExecPropertyChanged(this, obj, nFlags, strPropName);
        }

        /// <summary>
        /// Re-points the size, rotation and material at this node so their changes reach
        /// InternalHostPropertyChanged. The result is true if any of them reports a change.
        /// </summary>
        internal override bool ChangeParentChartNode(IChartNodeInt refNode)
        {
            bool bModified = base.ChangeParentChartNode(refNode);
            if (m_size != null)
            {
                bModified |= m_size.ChangeParentChartNode(this);
            }
            if (m_rotation != null)
            {
                bModified |= m_rotation.ChangeParentChartNode(this);
            }
            if (m_material != null)
            {
                bModified |= m_material.ChangeParentChartNode(this);
            }
            return bModified;
        }

        #endregion


        #region --  Override  --

        public override string ToString()
        {
            return "";
        }


        #endregion

        #region --  IComparable interface  --

        public int CompareTo(PointStyleBasic3D other)
        {
            if (this != other)
                return -1;
            else
                return 0;
        }

        public int CompareTo(object obj)
        {
            if (obj is PointStyleBasic3D)
                return CompareTo(obj as PointStyleBasic3D);
            else
                return -1;
        }

        #endregion


        #region --  Static methods  --

        internal static void OnShape3DPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = (PointStyleBasic3D)d;
            var newShape = (PointShape3D)e.NewValue;
            // The owner is notified only on a real change. A shape change does not re-sync the
            // current size; equalization happens on the next size-component change.
            if (target.m_shape != newShape)
            {
                target.m_shape = newShape;
                target.InvalidateChart(0u, null);
            }
        }
        internal static void OnSizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = (PointStyleBasic3D)d;
            var newSize = (SizeDoubleXYZ)e.NewValue;
            // A reference-equal value skips re-hosting and notification.
            if (target.m_size == newSize) return;
            target.SetPointSize(newSize);
            target.InvalidateChart(0u, null); // InvalidateChart()
        }
        internal static void OnDetailLevelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = (PointStyleBasic3D)d;
            var newDetailLevel = (int)e.NewValue;

            if (target.m_iDetailLevel == newDetailLevel) return;
            target.m_iDetailLevel = newDetailLevel;
            target.InvalidateChart(0u, null); // InvalidateChart()
        }
        internal static void OnRotation3DPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = (PointStyleBasic3D)d;
            var newRotation = (PointDoubleXYZ)e.NewValue;
            if (target.m_rotation == newRotation) return;
            target.SetRotation3D(newRotation);
            target.InvalidateChart(0u, null); // InvalidateChart()
        }
        /// <summary>
        /// The detail level is clamped to at least 2, so 0 or -5 are stored as 2. The registered
        /// default of 30 matches the initial field value.
        /// </summary>
        internal static object CoerceDetailLevelProperty(DependencyObject d, object baseValue)
        {
            var n = (int)baseValue;
            if (n < 2) n = 2;
            return n;
        }
        #endregion

        #region --  Dependency Properties  --

        public static readonly DependencyProperty ShapeProperty =
            DependencyProperty.Register(nameof(Shape3D), typeof(PointShape3D), typeof(PointStyleBasic3D),
                new PropertyMetadata(PointShape3D.Box, OnShape3DPropertyChanged));

        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register(nameof(Size3D), typeof(SizeDoubleXYZ), typeof(PointStyleBasic3D),
                new PropertyMetadata(null, OnSizePropertyChanged));

        public static readonly DependencyProperty DetailLevelProperty =
            DependencyProperty.Register(nameof(DetailLevel), typeof(int), typeof(PointStyleBasic3D),
                new PropertyMetadata(30, OnDetailLevelPropertyChanged,
                    CoerceDetailLevelProperty));

        public static readonly DependencyProperty Rotation3DProperty =
            DependencyProperty.Register(nameof(Rotation3D), typeof(PointDoubleXYZ), typeof(PointStyleBasic3D),
                new PropertyMetadata(null, OnRotation3DPropertyChanged));
        #endregion

    }
}
