/*
 * Holds the style of one 3D point marker: its shape, size, rotation, detail level and material.
 * Construction builds default size, rotation and material nodes and publishes size and rotation
 * through their dependency properties, so the property callbacks and the private fields refer to
 * the same instances. Size change events from the size node are rewritten so that cones and
 * cylinders keep width equal to depth and spheres stay cubic. Property changes call
 * InvalidateRender, and Init passes initialisation down to each child node, combining their change
 * flags.
 */
global using System;
global using System.Collections.Generic;
global using System.Linq;
global using System.Text;
global using System.Windows.Input;
global using System.Windows.Controls;
global using System.Windows.Media;
global using ElvaRo.RenderingDefinitions;
global using ElvaRo.WPF.ChartingMVVM;
global using ElvaRo.WPF.ChartingMVVM.Core;
global using ElvaRo.WPF.ChartingMVVM.XValueProcessing;
global using ElvaRo.WPF.ChartingMVVM.CalculationManagers;
using System.ComponentModel;
using System.Windows;


namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    #region PointStyleBasic3D

    /// <summary>
    /// Basic point style in 3D.
    /// </summary>
    [Serializable]
    [Description("Basic point style in 3D.")]
    public class PointStyleBasic3D : ChartNode, IComparable
    {
        #region Methods

        #region Initialisation

        /// <summary>
        /// Both constructors run init, so every instance starts with a 10×10×10 size, zero rotation
        /// and a green material before any property is set.
        /// </summary>
        public PointStyleBasic3D(IChartNode owner)
            : base(owner)
        {
            init();
        }
        public PointStyleBasic3D()
            : base()
        {
            init();
        }

        /// <summary>
        /// Child nodes are disposed only when disposing is true. The references are cleared in both
        /// cases before the base class disposes.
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
                m_material?.Dispose();
            }

            m_material = null;
            m_rotation = null;
            m_size = null;

            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Size and rotation are built before the material. The material gets a green diffuse
        /// colour, a dark gray specular colour and a specular power of 20.
        /// </summary>
        private void init()
        {
            initSize();
            initRotation();

            m_material = new Material3D(this);
            // ChartTools.SetColor receives both the rendering-side colour field and its UI
            // counterpart by reference.
            ChartTools.SetColor(ref m_material.DepObjLink.dcolDiffuseColor, ElvaRo.RenderingDefinitions.ColorRD.Green, ref m_material.m_diffuseColorUI);
            ChartTools.SetColor(ref m_material.DepObjLink.dcolSpecularColor, ElvaRo.RenderingDefinitions.ColorRD.DarkGray, ref m_material.m_specularColorUI);
            m_material.m_dSpecularPowerUI = 20;
            // The specular power is held twice, as the double UI value and as a float exponent on
            // DepObjLink, and both are given the same value here.
            m_material.DepObjLink.iSpecularPowerExp = (float)m_material.m_dSpecularPowerUI;
        }

        #region InitDependencyProperty
        private void initSize()
        {
            // SetCurrentValue re-enters OnSizeChanged, which finds m_size already equal to the new
            // value and returns without calling setSize or invalidating.
            m_size = new SizeDoubleXYZ(this, 10, 10, 10);
            SetCurrentValue(SizeProperty, m_size);
        }
        private void initRotation()
        {
            m_rotation = new PointDoubleXYZ(this, 0, 0, 0);
            SetCurrentValue(Rotation3DProperty, m_rotation);
        }
        #endregion
        #region SetDependencyProperty
        /// <summary>
        /// An incoming node is adopted and attached to this style through Init(this). Null is not
        /// kept: initSize builds a fresh 10×10×10 node and publishes it as the property value.
        /// </summary>
        private void setSize(SizeDoubleXYZ size)
        {
            m_size = size;
            if (m_size != null)
            {
                m_size.Init(this);
            }
            else
            {
                initSize();
            }
        }
        /// <summary>
        /// Works like setSize. A null rotation falls back to a new (0, 0, 0) node.
        /// </summary>
        private void setRotation(PointDoubleXYZ rotation)
        {
            m_rotation = rotation;
            if (m_rotation != null)
            {
                m_rotation.Init(this);
            }
            else
            {
                initRotation();
            }
        }
        #endregion

        #endregion

        #region Methodsssssss

        internal override void eventPropertyChanged(object sender, object objChanged, UInt32 uiHandle, string strName)
        {
            // Only changes reported by the owned size node are adjusted. The new values are
            // written to the node's fields first and then pushed to its dependency properties. A
            // Height change on a cone or cylinder, and any size change on other shapes, passes
            // through unchanged.
            if (objChanged == m_size)
            {
                if (m_shape == PointShape3D.Cone || m_shape == PointShape3D.Cylinder)
                {
                    if (strName == "Depth")
                    {
                        // A reported Depth change is copied to Width, so width and depth stay
                        // equal.
                        m_size.m_dWidth = m_size.m_dDepth;
                        m_size.SetCurrentValue(SizeDoubleXYZ.WidthProperty, m_size.m_dWidth);
                    }
                    else if (strName == "Width")
                    {
                        // A reported Width change is copied to Depth.
                        m_size.m_dDepth = m_size.m_dWidth;
                        m_size.SetCurrentValue(SizeDoubleXYZ.DepthProperty, m_size.m_dDepth);
                    }
                }
                else if (m_shape == PointShape3D.Sphere)
                {
                    // A sphere's sides all take one value: Depth after a Depth change, Height
                    // after a Height change, Width otherwise. Example: a 10×10×10 sphere whose
                    // height becomes 15 ends as 15×15×15.
                    double dValue = 1;

                    if (strName == "Depth")
                    {
                        dValue = m_size.m_dDepth;
                    }
                    else if (strName == "Height")
                    {
                        dValue = m_size.m_dHeight;
                    }
                    else
                    {
                        dValue = m_size.m_dWidth;
                    }
                    m_size.m_dWidth = dValue;
                    m_size.m_dHeight = dValue;
                    m_size.m_dDepth = dValue;

                    m_size.SetCurrentValue(SizeDoubleXYZ.WidthProperty, m_size.m_dWidth);
                    m_size.SetCurrentValue(SizeDoubleXYZ.HeightProperty, m_size.m_dHeight);
                    m_size.SetCurrentValue(SizeDoubleXYZ.DepthProperty, m_size.m_dDepth);
                }

            }
            // The base handler receives this style as the sender rather than the original sender.
            base.eventPropertyChanged(this, objChanged, uiHandle, strName);
        }

        /// <summary>
        /// Init the rendering components.
        /// </summary>
        /// <param name="owner">The owner which invoked the call.</param>
        /// <returns>True if being changed.</returns>    
        internal override bool Init(IChartNodeInt owner)
        {
            // The base class is initialised first, then each existing child. The |= operator does
            // not short-circuit, so every child is initialised even after an earlier one reported
            // a change.
            bool bChanged = base.Init(owner);

            if (m_size != null)
            {
                bChanged |= m_size.Init(this);
            }
            if (m_rotation != null)
            {
                bChanged |= m_rotation.Init(this);
            }
            if (m_material != null)
            {
                bChanged |= m_material.Init(this);
            }
            return bChanged;
        }

        #endregion

        #region ToString override

        public override string ToString()
        {
            return "";
        }

        #endregion

        #region Public CompareTo<PointStyleBasic3D>

        /// <summary>
        /// Gives no real ordering. The result is 0 when the != operator reports the two as equal,
        /// and -1 in every other case, including a null argument. A positive value is never
        /// returned.
        /// </summary>
        public int CompareTo(PointStyleBasic3D other)
        {
            if (this != other)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        #endregion
        #region Public CompareTo<Object>

        /// <summary>
        /// Null and objects of any other type give -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is PointStyleBasic3D)
            {
                return this.CompareTo(obj as PointStyleBasic3D);
            }
            return -1;
        }

        #endregion

        #region Internal Fields
        /// <summary>
        /// Mirrors Shape3D. It is written by OnShapeChanged and read by eventPropertyChanged to
        /// pick the size constraint.
        /// </summary>
        internal PointShape3D m_shape;
        internal SizeDoubleXYZ m_size;
        internal PointDoubleXYZ m_rotation;
        internal Material3D m_material;
        /// <summary>
        /// Mirrors DetailLevel. The starting value of 30 matches the property's registered default.
        /// </summary>
        internal int m_iDetailLevel = 30;
        #endregion
        #region DependencyProperty

        #region Shape
        /// <summary>
        /// Gets or sets shape.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets shape. This is a dependency property.")]
        public PointShape3D Shape3D
        {
            get { return (PointShape3D)GetValue(ShapeProperty); }
            set { SetValue(ShapeProperty, value); }
        }
        public static readonly DependencyProperty ShapeProperty =
            DependencyProperty.Register("Shape3D", typeof(PointShape3D), typeof(PointStyleBasic3D),
            new PropertyMetadata(PointShape3D.Box, new PropertyChangedCallback(OnShapeChanged)));
        internal static void OnShapeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointStyleBasic3D o = (PointStyleBasic3D)d;
            // The render is invalidated only when ChangeAndGetState reports that the stored shape
            // was changed.
            if (ChangeAndGetState<PointShape3D>(ref o.m_shape, (PointShape3D)e.NewValue))
            {
                o.InvalidateRender();
            }
        }
        #endregion
        #region Size
        /// <summary>
        /// Gets or sets point size, for 3D shape.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets point size, for 3D shape. This is a dependency property.")]
        public SizeDoubleXYZ Size3D
        {
            get { return (SizeDoubleXYZ)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }
        /// <summary>
        /// The default is null. The construction path supplies the actual node through initSize.
        /// </summary>
        public static readonly DependencyProperty SizeProperty =
            DependencyProperty.Register("Size", typeof(SizeDoubleXYZ), typeof(PointStyleBasic3D), new PropertyMetadata(null, new PropertyChangedCallback(OnSizeChanged)));
        internal static void OnSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointStyleBasic3D o = (PointStyleBasic3D)d;
            SizeDoubleXYZ size = (SizeDoubleXYZ)e.NewValue;
            // Assigning the same instance does nothing and skips invalidation, which is the path
            // taken when initSize publishes its own node.
            if (o.m_size == size)
            {
                return;
            }
            else
            {
                o.setSize(size);
            }
            o.InvalidateRender();
        }
        #endregion
        #region DetailLevel
        /// <summary>
        /// Gets or sets detail level effecting some shape styles.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets detail level effecting some shape styles. This is a dependency property.")]
        public int DetailLevel
        {
            get { return (int)GetValue(DetailLevelProperty); }
            set { SetValue(DetailLevelProperty, value); }
        }
        /// <summary>
        /// The default is 30. Values pass through OnDetailLevelCoerce before OnDetailLevelChanged
        /// sees them.
        /// </summary>
        public static readonly DependencyProperty DetailLevelProperty =
            CreateDependencyProperty<int, PointStyleBasic3D>("DetailLevel", 30, OnDetailLevelChanged, OnDetailLevelCoerce, null);
        internal static void OnDetailLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointStyleBasic3D o = (PointStyleBasic3D)d;
            int detail = (int)e.NewValue;
            // An unchanged value returns early, so no redundant render invalidation happens.
            if (o.m_iDetailLevel == detail)
            {
                return;
            }
            else
            {
                o.m_iDetailLevel = detail;
            }
            o.InvalidateRender();
        }
        /// <summary>
        /// Applies only a lower bound: 0 or 1 becomes 2, while 2 and larger values, however big,
        /// are kept.
        /// </summary>
        internal static object OnDetailLevelCoerce(DependencyObject d, object value)
        {
            int detail = (int)value;
            if (detail < 2)
            {
                detail = 2;
            }
            return detail;
        }
        #endregion
        #region Rotation
        /// <summary>
        /// Gets or sets rotating angles of 3D shape, in degrees.
        /// This is a dependency property.
        /// </summary>
        [Description("Gets or sets rotating angles of 3D shape, in degrees. This is a dependency property.")]
        public PointDoubleXYZ Rotation3D
        {
            get { return (PointDoubleXYZ)GetValue(Rotation3DProperty); }
            set { SetValue(Rotation3DProperty, value); }
        }
        /// <summary>
        /// The default is null. initRotation publishes the real node at construction.
        /// </summary>
        public static readonly DependencyProperty Rotation3DProperty =
            DependencyProperty.Register("Rotation3D", typeof(PointDoubleXYZ), typeof(PointStyleBasic3D), new PropertyMetadata(null, new PropertyChangedCallback(OnRotationChanged)));
        internal static void OnRotationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PointStyleBasic3D o = (PointStyleBasic3D)d;
            PointDoubleXYZ point = (PointDoubleXYZ)e.NewValue;
            // Assigning the instance already held returns early, as for size.
            if (o.m_rotation == point)
            {
                return;
            }
            else
            {
                o.setRotation(point);
            }
            o.InvalidateRender();
        }
        #endregion

        /// <summary>
        /// Freezable uses this to create the blank instance when cloning. The new instance's
        /// constructor builds its own default size, rotation and material.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new PointStyleBasic3D();
        }
        #endregion

    }
    #endregion
}
