#pragma warning disable 612, 1591

using System;

using System.Windows;
using System.Windows.Media;
using System.ComponentModel;

using ElvaRo;

using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WPF.ChartingMVVM.Axes
{
    /// <summary>
    /// Axis drag nib represents a dragging area on the end of X or Y axis.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Serializable]
    [Description("Axis drag nib represents a dragging area on the end of X or Y axis.")]
    public class AxisDragNib : ChartNode
    {
        #region --- Dependency Properties ---
        /// <summary>
        /// Gets or sets nib size. This is a dependency property.
        /// </summary>
        [Description("Gets or sets nib size. This is a dependency property.")]
        public SizeDoubleXY Size
        {
            get { return (SizeDoubleXY)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }

        /// <summary>
        /// Gets or sets if Nib move is reversed. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if Nib move is reversed. This is a dependency property.")]
        [DefaultValue(false)]
        public bool Reversed
        {
            get { return (bool)GetValue(ReversedProperty); }
            set { SetValue(ReversedProperty, value); }
        }

        /// <summary>
        /// Gets or sets nib color. This is a dependency property.
        /// </summary>
        [Description("Gets or sets nib color. This is a dependency property.")]
        [DefaultValue(typeof(System.Windows.Media.Color), "DarkOrange")]
        public System.Windows.Media.Color Color
        {
            get { return (System.Windows.Media.Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
#endregion

#region --- Member variables ---
        /// <summary>
        /// Cached copy of the Size property value, kept in step by OnSizeChanged. It is null after
        /// disposal, so every reader checks for null.
        /// </summary>
        internal SizeDoubleXY m_size;
        /// <summary>
        /// Not serialized; OnDeserialized rebuilds it from m_colorUI.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorRD = ColorRD.DarkOrange;
        internal bool m_bReversed;

        /// <summary>
        /// OnColorChanged compares against this field, not the dependency property, to decide
        /// whether to notify.
        /// </summary>
        internal System.Windows.Media.Color m_colorUI;
#endregion

#region --- Construction and destruction ---
        /// <summary>
        /// Default constructor.
        /// </summary>
        public AxisDragNib()
            : this(null)
        {
        }

        /// <summary>
        /// Construct an instance of the nib for a specific axis.
        /// </summary>
        /// <param name="owner">Owner axis dragging nib.</param>
        public AxisDragNib(IChartNode owner)
            : base(owner)
        {
            Construct();
        }

        /// <summary>
        /// Order matters: the size is set first, then both colour fields, and only then the Color
        /// property. Any change callback this raises finds the fields already equal to the new
        /// value, so it sends no notification.
        /// </summary>
        private void Construct()
        {
            Construct_AxisDragNib_Properties();
            // m_colorRD starts as RenderingColors.DarkOrange, so a new nib takes its colour from
            // the rendering palette.
            SetColorReferences(m_colorRD.ToPlatColor());

            // SetCurrentValue changes the effective value without replacing any binding or local
            // value set later.
            SetCurrentValue(ColorProperty, m_colorUI);
        }


        #region --- Construct_AxisDragNib_Properties ---        
        private void Construct_AxisDragNib_Properties()
        {
            // A previous size object is disposed before it is replaced, so calling this again does
            // not leave it live.
            if (m_size != null)
                m_size.Dispose();
            // Default nib size is 4 x 4.
            m_size = new SizeDoubleXY(this, 4.0, 4.0);
            // Coercion returns the same object because neither side is negative. OnSizeChanged
            // then sees it already equal to m_size and only removes its layout dependencies.
            SetCurrentValue(SizeProperty, m_size);
        }
        #endregion
        /// <summary>
        /// Every colour change goes through here so the UI colour and the rendering colour always
        /// match.
        /// </summary>
        private void SetColorReferences(System.Windows.Media.Color colorUI)
        {
            m_colorUI = colorUI;
            m_colorRD = InternalExtensions.ToColorRD(m_colorUI);
        }

        /// <summary>
        /// Method that is called when object is getting disposed.
        /// Remove all references, release all resources etc. in this method.
        /// </summary>
        /// <param name="disposing">If true, Dispose() was called explicitly and 
        /// all managed resources should also be released.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The size object is disposed only on an explicit Dispose. The reference is dropped in
            // both cases.
            if (disposing && m_size != null)
                m_size.Dispose();
            m_size = null;

            base.Dispose(disposing);
        }



        /// <summary>
        /// m_colorRD is not serialized, so it is rebuilt here from the restored m_colorUI.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            SetColorReferences(m_colorUI);
        }
#endregion

#region --- Functions ---
        internal override bool SetSubNodeOwners(IChartNodeInt parent)
        {
            bool result = base.SetSubNodeOwners(parent);
            // Size can be null after disposal. A true from either the base or the size is
            // reported.
            if (m_size != null)
                result |= m_size.SetSubNodeOwners(this);
            return result;
        }

        /// <summary>
        /// Provides a string description of this object.
        /// </summary>
        /// <returns>String with this object's description.</returns>
        public override string ToString()
        {
            return "";
        }

        internal override void ChildPropertyChanged(object sender, object oldValue, uint changeFlags, string name)
        {
            // This object is passed as the sender, whatever sender was received.
            base.ChildPropertyChanged(this, oldValue, changeFlags, name);
        }
#endregion

#region --- Called on dependency property value change ---
        /// <summary>
        /// Called on dependency property Size value change.
        /// </summary>
        private static void OnSizeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            AxisDragNib thisObject = (AxisDragNib)obj;
            SizeDoubleXY newValue = (SizeDoubleXY)e.NewValue;

            // Owner notification fires only when the stored size actually changes. Flags 0 and a
            // null name mean no specific property is named.
            if (thisObject.m_size != newValue)
            {
                thisObject.m_size = newValue;
                if (newValue != null)
                    newValue.SetSubNodeOwners(thisObject);
                thisObject.InvalidateChart(0u, null);
            }
            else if (thisObject.m_size != null)
            {
                // The same size assigned again causes no notification, only removal of its layout
                // dependencies.
                thisObject.m_size.SetSubNodeOwners(thisObject);
            }
        }


        /// <summary>
        /// Called on dependency property Reversed value change.
        /// </summary>
        private static void OnReversedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            AxisDragNib thisObject = (AxisDragNib)obj;
            bool newValue = (bool)e.NewValue;

            if (thisObject.m_bReversed != newValue)
            {
                thisObject.m_bReversed = newValue;
                thisObject.InvalidateChart(0u, null);
            }
        }

        /// <summary>
        /// Called on dependency property Color value change.
        /// </summary>
        private static void OnColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            AxisDragNib thisObject = (AxisDragNib)obj;
            System.Windows.Media.Color newValue = (System.Windows.Media.Color)e.NewValue;

            if (thisObject.m_colorUI != newValue)
            {
                thisObject.SetColorReferences(newValue);
                thisObject.InvalidateChart(0u, null);
            }
        }
#endregion

#region --- Coercion of dependency property values ---
        /// <summary>
        /// Coercion for dependency property Size.
        /// </summary>
        private static object CoerceSize(DependencyObject obj, object vNewValue)
        {
            AxisDragNib thisObject = (AxisDragNib)obj;
            SizeDoubleXY new_value = (SizeDoubleXY)vNewValue;
            if (new_value == null)
                return vNewValue;

            // Negative sides are clamped to zero. NaN is not below zero, so it passes through.
            double dHeight = new_value.m_dHeight;
            if (dHeight < 0)
                dHeight = 0;
            double dWidth = new_value.m_dWidth;
            if (dWidth < 0)
                dWidth = 0;

            // A new object is made only when something was clamped, so the caller's instance is
            // never modified. For example, width -3 and height 5 become a new size of 0 x 5, owned
            // by this nib.
            if (dHeight != new_value.m_dHeight || dWidth != new_value.m_dWidth)
                new_value = new SizeDoubleXY(thisObject, dWidth, dHeight);

            return new_value;
        }
#endregion

#region --- Dependency property identifiers ---
        /// <summary>
        /// Dependency property identifier of Size.
        /// </summary>
        public static readonly DependencyProperty SizeProperty = ChartNode.RegisterDependencyProperty<SizeDoubleXY, AxisDragNib>(
            "Size",
            null,
            new PropertyChangedCallback(OnSizeChanged),
            CoerceSize,
            null);

        /// <summary>
        /// Dependency property identifier of Reversed.
        /// </summary>
        public static readonly DependencyProperty ReversedProperty =
            DependencyProperty.Register(
            "Reversed",
            typeof(bool), typeof(AxisDragNib),
            new PropertyMetadata(false, new PropertyChangedCallback(OnReversedChanged)));

        /// <summary>
        /// Dependency property identifier of Color.
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register(
            "Color",
            typeof(System.Windows.Media.Color), typeof(AxisDragNib),
            new PropertyMetadata(Colors.DarkOrange, new PropertyChangedCallback(OnColorChanged)));
#endregion

#region --- Freezable Methods ---

#region --- CreateInstanceCore ---
        /// <summary>
        /// When implemented in a derived class, creates a new instance of the <see cref="T:System.Windows.Freezable" />
        /// derived class.
        /// </summary>
        /// <returns>
        /// The new instance.
        /// </returns>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            // Freezable cloning uses the parameterless constructor, so the new instance starts
            // with no owner.
            return new AxisDragNib();
        }
#endregion
#endregion
    }
}
#pragma warning restore 612, 1591
