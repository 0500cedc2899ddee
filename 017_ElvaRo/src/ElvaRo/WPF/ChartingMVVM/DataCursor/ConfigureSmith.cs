/*
 * Holds two parallel sets of data-cursor display settings, one named Real and one named Img: label
 * visibility, line visibility, use of the series color, line style, and label background,
 * foreground and border colors. Each setting is stored twice, in an internal field (ColorRD for
 * colors) and in a WPF dependency property (Color for colors). The constructor and the
 * deserialization hook fill the fields first and then push them into the dependency properties
 * through Values_Modified. Every property-changed callback copies the new value back into its
 * field and calls the inherited ValuesModified(0, null), so the fields and the properties are kept
 * in step in both directions.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Runtime.Serialization;
using System.Text;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM.DataCursor
{
    /// <summary>
    /// Marked serializable so the internal fields travel with the node; the dependency properties
    /// are rebuilt from those fields after deserialization.
    /// </summary>
    [Serializable]
    [Description("Result table showing information about the closest data value.")]
    public class ConfigureSmith :ChartNode
    {

       
        /// <summary>
        /// The cast selects the owner overload, so a node built without arguments gets the same
        /// defaults as any other, with a null owner passed to the base.
        /// </summary>
        public ConfigureSmith() : this((IChartNode)null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigureSmith"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public ConfigureSmith(IChartNode owner) : base(owner)
        {
            // The fields must be assigned before Values_Modified runs: it copies them into the
            // dependency properties, and each change callback then writes the property value back
            // into the same field, so unset fields would push defaults instead.
            m_ImgLabelBackground = ColorRD.Black;
            m_RealLabelBackground = ColorRD.Black;
            m_ImgLabelForeground = ColorRD.Yellow;
            m_RealLabelForeground = ColorRD.Yellow;
            m_ImgLabelBorderColor = ColorRD.White;
            m_RealLabelBorderColor = ColorRD.White;
            // Each side gets its own dotted LineStyle owned by this node; Dispose later releases
            // both instances.
            m_ImgLineStyle = new LineStyle(this) { Pattern = LinePattern.Dot };
            m_RealLineStyle = new LineStyle(this) { Pattern = LinePattern.Dot };
            // Series-color use is on for both sides here, although ImgLabelUseSeriesColorProperty
            // is registered with a default of false; the value set through Values_Modified is the
            // one in effect.
            m_bRealLabelUseSeriesColor = true;
            m_bImgLabelUseSeriesColor = true;
            m_bRealLabelVisible = true;
            m_bImgLabelVisible = true;
            m_bImgLineVisible = true;
            m_bRealLineVisible = true;
            // Publishes the defaults above into the dependency properties so getters and bindings
            // see them.
            Values_Modified();
            
        }

        /// <summary>
        /// Copies every internal field into its dependency property with SetCurrentValue, which
        /// changes the effective value without discarding an existing binding. Colors are converted
        /// from ColorRD with ToColor. Any property whose value actually changes fires its callback,
        /// which stores the value back into the field and calls ValuesModified(0, null).
        /// </summary>
        private void Values_Modified()
        {
            this.SetCurrentValue(ImgLabelBackgroundProperty, m_ImgLabelBackground.ToColor());
            this.SetCurrentValue(RealLabelBackgroundProperty, m_RealLabelBackground.ToColor());
            this.SetCurrentValue(ImgLabelForegroundProperty, m_ImgLabelForeground.ToColor());
            this.SetCurrentValue(RealLabelForegroundProperty, m_RealLabelForeground.ToColor());
            this.SetCurrentValue(ImgLabelBorderColorProperty, m_ImgLabelBorderColor.ToColor());
            this.SetCurrentValue(RealLabelBorderColorProperty, m_RealLabelBorderColor.ToColor());

            // The line styles are passed by reference, so the property and the field hold the same
            // LineStyle instance.
            this.SetCurrentValue(ImgLineStyleProperty, m_ImgLineStyle);
            this.SetCurrentValue(RealLineStyleProperty, m_RealLineStyle);
            this.SetCurrentValue(RealLabelUseSeriesColorProperty,m_bRealLabelUseSeriesColor);
            this.SetCurrentValue(ImgLabelUseSeriesColorProperty,m_bImgLabelUseSeriesColor);
            this.SetCurrentValue(RealLabelVisibleProperty, m_bRealLabelVisible);
            this.SetCurrentValue(ImgLabelVisibleProperty, m_bImgLabelVisible);
            this.SetCurrentValue(ImgLineVisibleProperty, m_bImgLineVisible);
            this.SetCurrentValue(RealLineVisibleProperty, m_bRealLineVisible);
            
            
        }

        internal void PropertyManager_InfoPropertyChanged(InfoProperty p)
        {
           
        }


        /// <summary>
        /// When disposing is true, both LineStyle instances held in the fields are disposed; a
        /// finalizer-style call (disposing false) only drops the references.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {        
                if (m_ImgLineStyle != null) { m_ImgLineStyle.Dispose(); }
                if (m_RealLineStyle != null) { m_RealLineStyle.Dispose(); }               
            }
            // The fields are cleared on both paths, so a second Dispose finds null and skips the
            // inner Dispose calls.
            m_ImgLineStyle = null;
            m_RealLineStyle = null;
            // The base class is disposed last, after this node has released what it owns.
            base.Dispose(disposing);
        }



        #region "Serialization"

        /// <summary>
        /// Runs once the serializer has restored the fields; re-pushing them is needed because the
        /// dependency property values are rebuilt from the fields, not serialized themselves.
        /// </summary>
        [OnDeserialized]
        void DeserializationDone(StreamingContext context)
        {
            Values_Modified();
        }

        public override string ToString()
        {
            var info = new StringBuilder();
            info.Append("");      
     
            return info.ToString();
        }

        #endregion

        #region PROPERTIES AND DEPENDENCY PROPERTIES

        /// <summary>
        /// Backing fields mirroring the dependency properties below; they are internal so other
        /// chart code in the assembly can read them without going through GetValue.
        /// </summary>
        internal bool m_bRealLabelVisible;
        internal bool m_bImgLabelVisible;
        internal bool m_bRealLineVisible;
        internal bool m_bImgLineVisible;
        internal bool m_bRealLabelUseSeriesColor;
        internal bool m_bImgLabelUseSeriesColor;
        /// <summary>
        /// Owned LineStyle instances, replaced by UpdateImgLineStyle and UpdateRealLineStyle and
        /// disposed in Dispose.
        /// </summary>
        internal LineStyle m_ImgLineStyle;
        internal LineStyle m_RealLineStyle;
        /// <summary>
        /// Colors kept as ColorRD, converted to and from the WPF Color used by the matching
        /// dependency properties.
        /// </summary>
        internal ColorRD m_ImgLabelBackground;
        internal ColorRD m_ImgLabelForeground;
        internal ColorRD m_RealLabelBackground;
        internal ColorRD m_RealLabelForeground;
        internal ColorRD m_RealLabelBorderColor;
        internal ColorRD m_ImgLabelBorderColor;

        /// <summary>
        /// Registered through the ChartNode helper with a default of true and
        /// UpdateRealLabelVisible as the change callback.
        /// </summary>
        public static readonly DependencyProperty RealLabelVisibleProperty = ChartNode.RegisterDependencyProperty<bool, ConfigureSmith>("RealLabelVisible", true, UpdateRealLabelVisible);

        /// <summary>Real label visible. This is a dependency property.</summary>
        [Description("Real label visible. This is a dependency property.")]
        public bool RealLabelVisible
        {
            get
            {
                return (bool)GetValue(RealLabelVisibleProperty);
            }
            set
            {
                SetValue(RealLabelVisibleProperty, value);
            }
        }

        /// <summary>
        /// Callback shared in shape by all six boolean properties: cast the sender, hand the field
        /// by reference together with the new value to CheckAndSetValue, and notify through
        /// ValuesModified(0, null) only when that call returns true.
        /// </summary>
        internal static void UpdateRealLabelVisible(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ConfigureSmith x = (ConfigureSmith)obj;
            // The field is passed by reference, so the helper can store the new value directly
            // into this node's field.
            if (true == ChartNode.CheckAndSetValue<bool>(ref x.m_bRealLabelVisible, (bool)e.NewValue))
            {
                x.ValuesModified(0, null);
            }
        }

        /// <summary>
        /// Same pattern as RealLabelVisible, bound to m_bImgLabelVisible.
        /// </summary>
        public static readonly DependencyProperty ImgLabelVisibleProperty = ChartNode.RegisterDependencyProperty<bool, ConfigureSmith>("ImgLabelVisible", true, UpdateImgLabelVisible);

        /// <summary>ImgLabelVisible. This is a dependency property.</summary>
        [Description("ImgLabelVisible. This is a dependency property.")]
        public bool ImgLabelVisible
        {
            get
            {
                return (bool)GetValue(ImgLabelVisibleProperty);
            }
            set
            {
                SetValue(ImgLabelVisibleProperty, value);
            }
        }

        internal static void UpdateImgLabelVisible(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ConfigureSmith x = (ConfigureSmith)obj;
            if (true == ChartNode.CheckAndSetValue<bool>(ref x.m_bImgLabelVisible, (bool)e.NewValue))
            {
                x.ValuesModified(0, null);
            }
        }

        /// <summary>
        /// Same pattern, bound to m_bRealLineVisible.
        /// </summary>
        public static readonly DependencyProperty RealLineVisibleProperty = ChartNode.RegisterDependencyProperty<bool, ConfigureSmith>("RealLineVisible", true, UpdateRealLineVisible);

        /// <summary>RealLineVisible. This is a dependency property.</summary>
        [Description("RealLineVisible. This is a dependency property.")]
        public bool RealLineVisible
        {
            get
            {
                return (bool)GetValue(RealLineVisibleProperty);
            }
            set
            {
                SetValue(RealLineVisibleProperty, value);
            }
        }

        internal static void UpdateRealLineVisible(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ConfigureSmith x = (ConfigureSmith)obj;
            if (true == ChartNode.CheckAndSetValue<bool>(ref x.m_bRealLineVisible, (bool)e.NewValue))
            {
                x.ValuesModified(0, null);
            }
        }

        /// <summary>
        /// Same pattern, bound to m_bImgLineVisible.
        /// </summary>
        public static readonly DependencyProperty ImgLineVisibleProperty = ChartNode.RegisterDependencyProperty<bool, ConfigureSmith>("ImgLineVisible", true, UpdateImgLineVisible);

        /// <summary>ImgLineVisible. This is a dependency property.</summary>
        [Description("ImgLineVisible. This is a dependency property.")]
        public bool ImgLineVisible
        {
            get
            {
                return (bool)GetValue(ImgLineVisibleProperty);
            }
            set
            {
                SetValue(ImgLineVisibleProperty, value);
            }
        }

        internal static void UpdateImgLineVisible(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ConfigureSmith x = (ConfigureSmith)obj;
            if (true == ChartNode.CheckAndSetValue<bool>(ref x.m_bImgLineVisible, (bool)e.NewValue))
            {
                x.ValuesModified(0, null);
            }
        }

        /// <summary>
        /// Same pattern, bound to m_bRealLabelUseSeriesColor, with a registered default of true.
        /// </summary>
        public static readonly DependencyProperty RealLabelUseSeriesColorProperty = ChartNode.RegisterDependencyProperty<bool, ConfigureSmith>("RealLabelUseSeriesColor", true, UpdateRealLabelUseSeriesColor);

        /// <summary>RealLabelUseSeriesColor. This is a dependency property.</summary>
        [Description("RealLabelUseSeriesColor. This is a dependency property.")]
        public bool RealLabelUseSeriesColor
        {
            get
            {
                return (bool)GetValue(RealLabelUseSeriesColorProperty);
            }
            set
            {
                SetValue(RealLabelUseSeriesColorProperty, value);
            }
        }

        internal static void UpdateRealLabelUseSeriesColor(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ConfigureSmith x = (ConfigureSmith)obj;
            if (true == ChartNode.CheckAndSetValue<bool>(ref x.m_bRealLabelUseSeriesColor, (bool)e.NewValue))
            {
                x.ValuesModified(0, null);
            }
        }

        /// <summary>
        /// Registered default is false; the constructor overrides it with true from
        /// m_bImgLabelUseSeriesColor.
        /// </summary>
        public static readonly DependencyProperty ImgLabelUseSeriesColorProperty = ChartNode.RegisterDependencyProperty<bool, ConfigureSmith>("ImgLabelUseSeriesColor", false, UpdateImgLabelUseSeriesColor);



        /// <summary>ImgLabelUseSeriesColor. This is a dependency property.</summary>
        [Description("ImgLabelUseSeriesColor. This is a dependency property.")]
        public bool ImgLabelUseSeriesColor
        {
            get
            {
                return (bool)GetValue(ImgLabelUseSeriesColorProperty);
            }
            set
            {
                // Unlike the other setters, this one uses SetCurrentValue, so assigning through
                // the property leaves any binding on it in place instead of replacing it with a
                // local value.
                SetCurrentValue(ImgLabelUseSeriesColorProperty, value);
            }
        }

        internal static void UpdateImgLabelUseSeriesColor(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ConfigureSmith x = (ConfigureSmith)obj;
            if (true == ChartNode.CheckAndSetValue<bool>(ref x.m_bImgLabelUseSeriesColor, (bool)e.NewValue))
            {
                x.ValuesModified(0, null);
            }
        }

        /// <summary>
        /// Registered with a null default; the constructor supplies a dotted LineStyle through
        /// Values_Modified.
        /// </summary>
        public static readonly DependencyProperty ImgLineStyleProperty = ChartNode.RegisterDependencyProperty<LineStyle, ConfigureSmith>("ImgLineStyle", null, UpdateImgLineStyle);

        /// <summary>ImgLineStyle. This is a dependency property.</summary>
        [Description("ImgLineStyle. This is a dependency property.")]
        public LineStyle ImgLineStyle
        {
            get
            {
                return (LineStyle)GetValue(ImgLineStyleProperty);
            }
            set
            {
                SetValue(ImgLineStyleProperty, value);
            }
        }

        /// <summary>
        /// Reference types are compared by identity here: assigning a different LineStyle instance
        /// replaces the field and notifies, while reassigning the same instance does nothing, even
        /// if that instance was modified.
        /// </summary>
        internal static void UpdateImgLineStyle(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ConfigureSmith x = (ConfigureSmith)obj;
            if (e.NewValue != e.OldValue)
            {
                // The field now points at the new instance, and Dispose will dispose that instance
                // instead of the one it replaced.
                x.m_ImgLineStyle = (LineStyle)e.NewValue;
                x.ValuesModified(0, null);
            }
        }

        /// <summary>
        /// Registered with a null default; the constructor supplies a dotted LineStyle.
        /// </summary>
        public static readonly DependencyProperty RealLineStyleProperty = ChartNode.RegisterDependencyProperty<LineStyle, ConfigureSmith>("RealLineStyle", null, UpdateRealLineStyle);

        /// <summary>RealLineStyle. This is a dependency property.</summary>
        [Description("ImgLineStyle. This is a dependency property.")]
        public LineStyle RealLineStyle
        {
            get
            {
                return (LineStyle)GetValue(RealLineStyleProperty);
            }
            set
            {
                SetValue(RealLineStyleProperty, value);
            }
        }

        /// <summary>
        /// Same identity comparison as UpdateImgLineStyle, writing to m_RealLineStyle.
        /// </summary>
        internal static void UpdateRealLineStyle(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ConfigureSmith x = (ConfigureSmith)obj;
            if (e.NewValue != e.OldValue)
            {
                x.m_RealLineStyle = (LineStyle)e.NewValue;
                x.ValuesModified(0, null);
            }
        }

        /// <summary>
        /// WPF Color property with a default of black; its callback converts the value back to
        /// ColorRD.
        /// </summary>
        public static readonly DependencyProperty ImgLabelBackgroundProperty = ChartNode.RegisterDependencyProperty<Color, ConfigureSmith>("ImgLabelBackground", Colors.Black, UpdateImgLabelBackground);

        /// <summary>ImgLabelBackground. This is a dependency property.</summary>
        [Description("ImgLabelBackground. This is a dependency property.")]
        public Color ImgLabelBackground
        {
            get
            {
                return (Color)GetValue(ImgLabelBackgroundProperty);
            }
            set
            {
                SetValue(ImgLabelBackgroundProperty, value);
            }
        }

        /// <summary>
        /// Converts the new WPF Color to ColorRD, stores it in m_ImgLabelBackground and notifies
        /// through ValuesModified(0, null).
        /// </summary>
        internal static void UpdateImgLabelBackground(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            ConfigureSmith x = (ConfigureSmith)obj;
            Color t = (Color)e.NewValue;
            x.m_ImgLabelBackground = t.ToColorRD();
            x.ValuesModified(0, null);
        }

        /// <summary>
        /// Default yellow, matching the constructor's ColorRD.Yellow.
        /// </summary>
        public static readonly DependencyProperty ImgLabelForegroundProperty = ChartNode.RegisterDependencyProperty<Color, ConfigureSmith>("ImgLabelForeground", Colors.Yellow, UpdateImgLabelForeground);

        /// <summary>ImgLabelForeground. This is a dependency property.</summary>
        [Description("ImgLabelForeground. This is a dependency property.")]
        public Color ImgLabelForeground
        {
            get
            {
                return (Color)GetValue(ImgLabelForegroundProperty);
            }
            set
            {
                SetValue(ImgLabelForegroundProperty, value);
            }
        }

        /// <summary>
        /// Converts with ToColorRD into m_ImgLabelForeground, then notifies.
        /// </summary>
        internal static void UpdateImgLabelForeground(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            ConfigureSmith x = (ConfigureSmith)obj;
            Color t = ((Color)e.NewValue);
            x.m_ImgLabelForeground = t.ToColorRD();
            x.ValuesModified(0, null);
        }

        /// <summary>
        /// Default black, matching the constructor.
        /// </summary>
        public static readonly DependencyProperty RealLabelBackgroundProperty = ChartNode.RegisterDependencyProperty<Color, ConfigureSmith>("RealLabelBackground", Colors.Black, UpdateRealLabelBackground);

        /// <summary>RealLabelBackground. This is a dependency property.</summary>
        [Description("RealLabelBackground. This is a dependency property.")]
        public Color RealLabelBackground
        {
            get
            {
                return (Color)GetValue(RealLabelBackgroundProperty);
            }
            set
            {
                SetValue(RealLabelBackgroundProperty, value);
            }
        }

        internal static void UpdateRealLabelBackground(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            ConfigureSmith x = (ConfigureSmith)obj;           
            // The object is first unboxed to Color, then converted to ColorRD by an explicit cast
            // operator rather than ToColorRD.
            x.m_RealLabelBackground = (ColorRD)(Color)e.NewValue;
            x.ValuesModified(0, null);
        }

        /// <summary>
        /// Default yellow; the CLR wrapper for this property is named RealLabelForegroundVisible.
        /// </summary>
        public static readonly DependencyProperty RealLabelForegroundProperty = ChartNode.RegisterDependencyProperty<Color, ConfigureSmith>("RealLabelForeground", Colors.Yellow, UpdateRealLabelForeground);

        /// <summary>RealLabelForeground. This is a dependency property.</summary>
        [Description("RealLabelForeground. This is a dependency property.")]
        public Color RealLabelForegroundVisible
        {
            get
            {
                return (Color)GetValue(RealLabelForegroundProperty);
            }
            set
            {
                SetValue(RealLabelForegroundProperty, value);
            }
        }

        /// <summary>
        /// Converts with ToColorRD into m_RealLabelForeground, then notifies.
        /// </summary>
        internal static void UpdateRealLabelForeground(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            ConfigureSmith x = (ConfigureSmith)obj;
            Color t = ((Color)e.NewValue);
            x.m_RealLabelForeground = t.ToColorRD();
            x.ValuesModified(0, null);
        }

        /// <summary>
        /// Default white, matching the constructor's ColorRD.White.
        /// </summary>
        public static readonly DependencyProperty RealLabelBorderColorProperty = ChartNode.RegisterDependencyProperty<Color, ConfigureSmith>("RealLabelBorderColor", Colors.White, UpdateRealLabelBorderColor);

        /// <summary>RealLabelBorderColor. This is a dependency property.</summary>
        [Description("RealLabelBorderColor. This is a dependency property.")]
        public Color RealLabelBorderColor
        {
            get
            {
                return (Color)GetValue(RealLabelBorderColorProperty);
            }
            set
            {
                SetValue(RealLabelBorderColorProperty, value);
            }
        }

        /// <summary>
        /// Converts with ToColorRD into m_RealLabelBorderColor, then notifies.
        /// </summary>
        internal static void UpdateRealLabelBorderColor(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == e.OldValue) return;
            ConfigureSmith x = (ConfigureSmith)obj;
            Color t = ((Color)e.NewValue);
            x.m_RealLabelBorderColor = t.ToColorRD();
            x.ValuesModified(0, null);
        }

        /// <summary>
        /// Default white, matching the constructor.
        /// </summary>
        public static readonly DependencyProperty ImgLabelBorderColorProperty = ChartNode.RegisterDependencyProperty<Color, ConfigureSmith>("ImgLabelBorderColor", Colors.White, UpdateImgLabelBorderColor);

        /// <summary>ImgLabelBorderColor. This is a dependency property.</summary>
        [Description("ImgLabelBorderColor. This is a dependency property.")]
        public Color ImgLabelBorderColor
        {
            get
            {
                return (Color)GetValue(ImgLabelBorderColorProperty);
            }
            set
            {
                SetValue(ImgLabelBorderColorProperty, value);
            }
        }

        /// <summary>
        /// Converts the new Color with ToColorRD, stores it in m_ImgLabelBorderColor and calls
        /// ValuesModified(0, null) on every invocation, without comparing it to the old value
        /// first.
        /// </summary>
        internal static void UpdateImgLabelBorderColor(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ConfigureSmith x = (ConfigureSmith)obj;
            Color t = ((Color)e.NewValue);
            x.m_ImgLabelBorderColor = t.ToColorRD();
            x.ValuesModified(0, null);
        }

        #endregion
    }
}
