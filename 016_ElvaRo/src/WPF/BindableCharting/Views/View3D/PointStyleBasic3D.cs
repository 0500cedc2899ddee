/*
 * Defines a chart node that describes how a point is drawn in 3D: its shape, its size on each
 * axis, a detail level, a rotation and a material. Each dependency property change callback copies
 * the new value into an internal field (m_shape, m_size, m_iDetailLevel, m_rotation) and then
 * calls InvalidateChart, so the fields mirror the properties. Size and rotation are child nodes
 * owned by this style, and replacing either with null creates a fresh default in its place. When
 * the size child reports a change, ChildPropertyChanged first keeps its components in step for
 * cone, cylinder and sphere shapes and then relays the change upward.
 */
using ElvaRo.RenderingDefinitions;
using System;
using System.ComponentModel;
using System.Windows;

using ElvaRo.WPF.BindableCharting.TypeConverters;

namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
    /// <summary>
    /// Basic point style in 3D.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Serializable]
    [Description("Basic point style in 3D.")]
    public class PointStyleBasic3D : ChartNode, IComparable
    {
        #region ================  BINDING PROPERTIES  ================

        /// <summary>
        /// Gets or sets shape. This is a dependency property.
        /// </summary>
        [Description("Gets or sets shape. This is a dependency property.")]
        public PointShape3D Shape3D
        {
            get { return (PointShape3D)GetValue(ShapeProperty); }
            set { SetValue(ShapeProperty, value); }
        }

        /// <summary>
        /// Gets or sets point size, for 3D shape. This is a dependency property.
        /// </summary>
        [Description("Gets or sets point size, for 3D shape. This is a dependency property.")]
        public SizeDoubleXYZ Size3D
        {
            get { return (SizeDoubleXYZ)GetValue(SizeProperty); }
            // Assigning null does not leave the property null: Size3DChanged calls SetSize3D,
            // which creates a new default 10×10×10 size.
            set { SetValue(SizeProperty, value); }
        }

        /// <summary>
        /// Gets or sets detail level effecting some shape styles. This is a dependency property.
        /// </summary>
        [Description("Gets or sets detail level effecting some shape styles. This is a dependency property.")]
        public int DetailLevel
        {
            get { return (int)GetValue(DetailLevelProperty); }
            // Values pass through CoerceDetailLevel first, so anything below 2 is stored as 2.
            set { SetValue(DetailLevelProperty, value); }
        }

        /// <summary>
        /// Gets or sets rotating angles of 3D shape, in degrees. This is a dependency property.
        /// </summary>
        [Description("Gets or sets rotating angles of 3D shape, in degrees. This is a dependency property.")]
        public PointDoubleXYZ Rotation3D
        {
            get { return (PointDoubleXYZ)GetValue(Rotation3DProperty); }
            // As with Size3D, assigning null is replaced by a new zero rotation.
            set { SetValue(Rotation3DProperty, value); }
        }

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="PointStyleBasic3D"/> class.
        /// </summary>
        public PointStyleBasic3D(IChartNode owner)
            : base(owner)
        {
            Construct();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PointStyleBasic3D"/> class.
        /// </summary>
        public PointStyleBasic3D()
            : base()
        {
            Construct();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_rotation != null)
                    m_rotation.Dispose();
                if (m_size != null)
                    m_size.Dispose();
            }
            // The fields are cleared whether or not disposing is true, so the later null checks in
            // SetSubNodeOwners skip the released children.
            m_rotation = null;
            m_size = null;

            base.Dispose(disposing);
        }

        /// <summary>
        /// Size and rotation are created before the material. The specular power is kept twice: 20
        /// as the UI double and 20f as the float on the rendering material, so both must be written
        /// together.
        /// </summary>
        private void Construct()
        {
            // Create properties.
            CreateSize();
            CreateRotation();

            // Initialize material.
            m_material = new Material3D(this);
            // The rendering-side color and its UI counterpart are both passed by ref, so the
            // default green diffuse color is set in both places by one call.
            ChartTools.SetColorRD(ref m_material.m_material.m_diffuseColor,
                ElvaRo.RenderingDefinitions.ColorRD.Green, ref m_material.m_diffuseColorUI);
            ChartTools.SetColorRD(ref m_material.m_material.m_specularColor,
                ElvaRo.RenderingDefinitions.ColorRD.DarkGray, ref m_material.m_specularColorUI);
            m_material.m_dSpecularPowerUI = 20;
            m_material.m_material.m_fSpecularPower = (float)m_material.m_dSpecularPowerUI;
        }

        private void CreateSize()
        {
            m_size = new SizeDoubleXYZ(this, 10, 10, 10);
            // SetCurrentValue sets the property without replacing its value source. Size3DChanged
            // then sees m_size already equal to the new value and returns early, so construction
            // triggers no redraw.
            SetCurrentValue(SizeProperty, m_size);
        }
        private void CreateRotation()
        {
            m_rotation = new PointDoubleXYZ(this, 0, 0, 0);
            SetCurrentValue(Rotation3DProperty, m_rotation);
        }


        /// <summary>
        /// Adopts the new size and makes this style the owner of its sub-nodes. For null,
        /// CreateSize assigns a new default, which re-enters Size3DChanged; that call returns at
        /// once because m_size already holds it.
        /// </summary>
        private void SetSize3D(SizeDoubleXYZ value)
        {
            m_size = value;
            if (m_size != null)
                m_size.SetSubNodeOwners(this);
            else
                CreateSize();
        }
        private void SetRotation(PointDoubleXYZ value)
        {
            m_rotation = value;
            if (m_rotation != null)
                m_rotation.SetSubNodeOwners(this);
            else
                CreateRotation();
        }


        /// <summary>
        /// Receives change notices from child nodes. It only adjusts values when the source is the
        /// current size object, and relays every notice upward afterwards.
        /// </summary>
        internal override void ChildPropertyChanged(object relayer, object source, uint flags, string param)
        {
            // Check if width, height and/or depth must be synchronized.
            if (source == m_size)
            {
                // For cone and cylinder, width and depth are kept equal and height stays
                // independent. For example, with depth 10, setting Width to 15 copies 15 into
                // depth.
                if (m_shape == PointShape3D.Cone ||
                    m_shape == PointShape3D.Cylinder)
                {
                    if (param == "Depth")
                    {
                        m_size.m_dWidth = m_size.m_dDepth;
                        // The field is written first, then pushed into the child's dependency
                        // property so that bindings on the size see the synchronized value.
                        m_size.SetCurrentValue(SizeDoubleXYZ.WidthProperty, m_size.m_dWidth);
                    }
                    else if (param == "Width")
                    {
                        m_size.m_dDepth = m_size.m_dWidth;
                        m_size.SetCurrentValue(SizeDoubleXYZ.DepthProperty, m_size.m_dDepth);
                    }
                }
                else if (m_shape == PointShape3D.Sphere)
                {
                    // NOTICE! Assigning new value to depth is disabled on lower level.
                    // Actual assigning is done on this level.
                    double value = 1;
                    // For a sphere, all three components take the value that just changed. Any
                    // param other than Depth or Height falls back to width. For example, changing
                    // Height to 8 with width 10 sets width, height and depth to 8.
                    if (param == "Depth")
                        value = m_size.m_dDepth;
                    else if (param == "Height")
                        value = m_size.m_dHeight;
                    else
                        value = m_size.m_dWidth;

                    m_size.m_dWidth = value;
                    m_size.m_dHeight = value;
                    m_size.m_dDepth = value;

                    m_size.SetCurrentValue(SizeDoubleXYZ.WidthProperty, m_size.m_dWidth);
                    m_size.SetCurrentValue(SizeDoubleXYZ.HeightProperty, m_size.m_dHeight);
                    m_size.SetCurrentValue(SizeDoubleXYZ.DepthProperty, m_size.m_dDepth);
                }
            }

            // The relay passes this style as the relayer and happens after synchronization, so
            // owners see the already matched size.
            base.ChildPropertyChanged(this, source, flags, param);
        }

        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            // The results are OR'd and |= does not short-circuit, so every child is re-owned. The
            // method returns true if the base or any child reported true.
            bool bRT = base.SetSubNodeOwners(ownerNode);
            if (m_size != null)
                bRT |= m_size.SetSubNodeOwners(this);
            if (m_rotation != null)
                bRT |= m_rotation.SetSubNodeOwners(this);
            if (m_material != null)
                bRT |= m_material.SetSubNodeOwners(this);

            return bRT;
        }

        #endregion

        public override string ToString()
        {
            // Returns an empty string, so this node shows no text wherever ToString is used for
            // display.
            return "";
        }

        internal PointShape3D m_shape;
        internal SizeDoubleXYZ m_size;
        /// <summary>
        /// Starts at 30, the same default registered for DetailLevelProperty, so the field and the
        /// property agree before any change.
        /// </summary>
        internal int m_iDetailLevel = 30;
        internal PointDoubleXYZ m_rotation;
        internal Material3D m_material;


        #region ================  DEPENDENCY PROPERTIES  ================

        /// <summary>
        /// Define the <see cref="Shape3D"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty ShapeProperty =
            DependencyProperty.Register("Shape3D", typeof(PointShape3D), typeof(PointStyleBasic3D),
            new PropertyMetadata(PointShape3D.Box, ShapeChanged));
        /// <summary>
        /// The chart is redrawn only when UpdateValue reports that the field changed. A shape
        /// change does not resize the current size; width, depth or sphere matching happens only on
        /// the next size component change.
        /// </summary>
        internal static void ShapeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointStyleBasic3D instance = (PointStyleBasic3D)d;
            if (UpdateValue<PointShape3D>(ref instance.m_shape, (PointShape3D)e.NewValue))
            {
                instance.InvalidateChart(0, null);
            }
        }

        /// <summary>
        /// Define the <see cref="Size3D"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register("Size3D", typeof(SizeDoubleXYZ), typeof(PointStyleBasic3D),
            new PropertyMetadata(null, Size3DChanged));
        /// <summary>
        /// The check is by reference, so setting the same size object does nothing. A different
        /// object with equal values still replaces the old one, is re-owned, and triggers a redraw.
        /// </summary>
        internal static void Size3DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointStyleBasic3D instance = (PointStyleBasic3D)d;
            SizeDoubleXYZ value = (SizeDoubleXYZ)e.NewValue;
            if (instance.m_size == value)
                return;
            instance.SetSize3D(value);
            instance.InvalidateChart(0, null);
        }

        /// <summary>
        /// Define the <see cref="DetailLevel"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty DetailLevelProperty =
            RegisterDependencyProperty<int, PointStyleBasic3D>(nameof(DetailLevel), 30,
            DetailLevelChanged, CoerceDetailLevel, null);
        /// <summary>
        /// Receives the already coerced value, so level is at least 2 here.
        /// </summary>
        internal static void DetailLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointStyleBasic3D instance = (PointStyleBasic3D)d;
            int level = (int)e.NewValue;
            if (instance.m_iDetailLevel == level)
                return;
            instance.m_iDetailLevel = level;
            instance.InvalidateChart(0, null);
        }
        /// <summary>
        /// Only a lower bound is applied: for example, 0 or -5 becomes 2, while large values pass
        /// through unchanged.
        /// </summary>
        internal static object CoerceDetailLevel(DependencyObject d, object value)
        {
            int level = (int)value;
            if (level < 2)
                level = 2;
            return level;
        }

        /// <summary>
        /// Define the <see cref="Rotation3D"/> dependency property. 
        /// </summary>
        public static readonly DependencyProperty Rotation3DProperty =
            DependencyProperty.Register("Rotation3D", typeof(PointDoubleXYZ), typeof(PointStyleBasic3D),
            new PropertyMetadata(null, Rotation3DChanged));
        /// <summary>
        /// Works like Size3DChanged: an identical reference is ignored, and null is replaced with a
        /// new zero rotation through SetRotation.
        /// </summary>
        internal static void Rotation3DChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointStyleBasic3D instance = (PointStyleBasic3D)d;
            PointDoubleXYZ value = (PointDoubleXYZ)e.NewValue;
            if (instance.m_rotation == value)
                return;
            instance.SetRotation(value);
            instance.InvalidateChart(0, null);
        }



        #endregion

        #region IComparable implementation

        /// <summary>
        /// Tests identity rather than order. It returns 0 only when other is this node by the !=
        /// comparison and -1 otherwise, whichever side is compared.
        /// </summary>
        public int CompareTo(PointStyleBasic3D other)
        {
            if (this != other)
                return -1;
            return 0;
        }

        public int CompareTo(object obj)
        {
            // Any other type, and null (for which the is test is false), gives -1.
            if (obj is PointStyleBasic3D)
            {
                return CompareTo(obj as PointStyleBasic3D);
            }

            return -1;
        }

        #endregion

        #region Freezable implementation

        /// <summary>
        /// Freezable cloning calls this to get a blank instance and then copies property values
        /// into it. The parameterless constructor first builds the default size, rotation and
        /// material.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new PointStyleBasic3D();
        }

        #endregion
    }
}
