#pragma warning disable 612, 1591

using System;
using System.ComponentModel;

using System.Windows;
using System.Windows.Media;
using ElvaRo;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.TypeConverters;

namespace ElvaRo.WPF.Charting.Axes
{
    /// <summary>
    /// Axis drag nib represents a dragging area on the both ends of axis.
    /// </summary>
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Serializable]
    [Description("Axis drag nib represents a dragging area on the both ends of axis.")]
    public class AxisDragNib3D : ChartNode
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
        /// Cached copy of the Size property value, kept in step by SizeInit. It is null after
        /// disposal.
        /// </summary>
        internal SizeDoubleXY m_size;
        /// <summary>
        /// Not serialized; OnDeserialized rebuilds it from m_colorUI.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorRD = ColorRD.DarkOrange;
        internal bool m_bReversed;

        /// <summary>
        /// OnColorChanged compares against this field to decide whether to notify.
        /// </summary>
        internal System.Windows.Media.Color m_colorUI;
        #endregion

        #region --- Construction and destruction ---
        /// <summary>
        /// Default constructor.
        /// </summary>
        public AxisDragNib3D()
            : this((Axis3DBase)null)
        {
        }

        /// <summary>
        /// Construct an instance of the axis drag nib for the 3D charts.
        /// </summary>
        /// <param name="owner">IChartNode: Axis to which this nib belongs.</param>
        public AxisDragNib3D(Axis3DBase owner)
            : base(owner as IChartNode)
        {
            Construct();
        }

        /// <summary>
        /// Initializes the nib size and color.
        /// </summary>
        protected void Construct()
        {
            // Default 3D nib size is 2 x 1. m_size is assigned before the property is set, so the
            // change callback sees an equal value and does not notify during construction.
            m_size = new SizeDoubleXY(this, 2, 1);
            // Colour fields are filled before the Color property is set, so OnColorChanged finds
            // no difference.
            SetColorReferences(ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_colorRD));
            // SetCurrentValue changes the effective value without replacing any binding.
            SetCurrentValue(SizeProperty, m_size);

            SetCurrentValue(ColorProperty, m_colorUI);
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
        /// Unlike CoerceSize, this clamps negative sides in place on the given object. Coercion has
        /// normally run already, so the clamping here rarely applies.
        /// </summary>
        private void SizeInit(SizeDoubleXY value)
        {
            m_size = value;

            if (m_size != null)
            {
                if (m_size.m_dHeight < 0.0)
                    m_size.m_dHeight = 0.0;

                if (m_size.m_dWidth < 0.0)
                    m_size.m_dWidth = 0.0;

                // A non-null size assigned here gets this nib as its parent.
                m_size.SetNewParent(this);
            }
            else
                Construct_AxisDragNib3D_Properties();
        }

        /// <summary>
        /// Every colour change goes through here so the UI colour and the rendering colour always
        /// match.
        /// </summary>
        private void SetColorReferences(System.Windows.Media.Color colorUI)
        {
            m_colorUI = colorUI;
            m_colorRD = ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colorUI);
        }

        #region --- Construct_AxisDragNib3D_Properties ---
        private void Construct_AxisDragNib3D_Properties()
        {
            m_size = new SizeDoubleXY(this, 2, 1);
            SetCurrentValue(SizeProperty, m_size);
        }
        #endregion


        /// <summary>
        /// Notifies that the object's properties and values has been set when it has been de-serialized
        /// </summary>
        /// <param name="context"></param>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // m_colorRD is not serialized, so it is rebuilt here from the restored m_colorUI.
            SetColorReferences(m_colorUI);
        }
        #endregion

        #region --- Functions ---
        /// <summary>
        /// Provides a string description of this object.
        /// </summary>
        /// <returns>String with this object's description.</returns>
        public override string ToString()
        {
            return "";
        }
        #endregion
        #region --- Called on dependency property value change ---
        /// <summary>
        /// Called on dependency property Size value change.
        /// </summary>
        private static void OnSizeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            AxisDragNib3D thisObject = (AxisDragNib3D)obj;
            SizeDoubleXY newValue = (SizeDoubleXY)e.NewValue;

            // Notification fires only when the stored size reference changes. SizeInit runs first
            // so listeners see the clamped or defaulted size.
            if (thisObject.m_size != newValue)
            {
                thisObject.SizeInit(newValue);
                thisObject.SetProperty(0u, null);
            }
            else if (thisObject.m_size != null)
            {
                // The same size assigned again causes no notification, only sets this nib as its
                // parent again.
                thisObject.m_size.SetNewParent(thisObject);
            }
        }


        /// <summary>
        /// Called on dependency property Reversed value change.
        /// </summary>
        private static void OnReversedChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            AxisDragNib3D thisObject = (AxisDragNib3D)obj;
            bool newValue = (bool)e.NewValue;

            // Notification fires only when the flag actually changes.
            if (thisObject.m_bReversed != newValue)
            {
                thisObject.m_bReversed = newValue;
                thisObject.SetProperty(0u, null);
            }
        }

        /// <summary>
        /// Called on dependency property Color value change.
        /// </summary>
        private static void OnColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            AxisDragNib3D thisObject = (AxisDragNib3D)obj;
            System.Windows.Media.Color newValue = (System.Windows.Media.Color)e.NewValue;

            // Compared against the cached UI colour, which Construct and OnDeserialized keep
            // current.
            if (thisObject.m_colorUI != newValue)
            {
                thisObject.SetColorReferences(newValue);
                thisObject.SetProperty(0u, null);
            }
        }
        #endregion
        #region --- Coercion of dependency property values ---
        /// <summary>
        /// Coercion for dependency property Size.
        /// </summary>
        private static object CoerceSize(DependencyObject obj, object vNewValue)
        {
            AxisDragNib3D thisObject = (AxisDragNib3D)obj;
            // A null Size passes through to SizeInit's null branch.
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
            // never modified. For example, width 2 and height -1 become a new size of 2 x 0, owned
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
        public static readonly DependencyProperty SizeProperty =
            ChartNode.RegisterDependencyProperty<SizeDoubleXY, AxisDragNib3D>(
            "Size",
            null,
            new PropertyChangedCallback(OnSizeChanged),
            new ChartNode.CoerceChartNodeCallback(CoerceSize),
            null);

        /// <summary>
        /// Dependency property identifier of Reversed.
        /// </summary>
        public static readonly DependencyProperty ReversedProperty =
            DependencyProperty.Register(
            "Reversed",
            typeof(bool), typeof(AxisDragNib3D),
            new PropertyMetadata(false, new PropertyChangedCallback(OnReversedChanged)));

        /// <summary>
        /// Dependency property identifier of Color.
        /// </summary>
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register(
            "Color",
            typeof(System.Windows.Media.Color), typeof(AxisDragNib3D),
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
            // with no owner axis.
            return new AxisDragNib3D();
        }
        #endregion
        #endregion
    }
}
#pragma warning restore 612, 1591
