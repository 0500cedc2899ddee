using System;
using System.Windows;
using System.Windows.Markup;
using ElvaRo.RenderingEngine;
using ElvaRo.Common.InternalExtensions;
using ColorRD = ElvaRo.RenderingDefinitions.ColorRD;

namespace ElvaRo.WPF.ChartingMVVM
{
    [Serializable]
    [System.ComponentModel.Description("Palette step.")]
    [System.ComponentModel.TypeConverter(typeof(ElvaRo.WPF.ChartingMVVM.TypeConverters.GeneralTypeConverter))]
    public class PaletteStep : ChartNode
    {
        #region Dependency properties

        /// <summary>
        /// Identifies the Color dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
        "Color", typeof(System.Windows.Media.Color), typeof(PaletteStep),
        new PropertyMetadata(System.Windows.Media.Colors.LightGray, new PropertyChangedCallback(ColorChanged)));

        /// <summary>
        /// Identifies the MaxValue dependency property.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
        "MaxValue", typeof(double), typeof(PaletteStep),
        new PropertyMetadata((double)0, new PropertyChangedCallback(MaxValueChanged)));
        /// <summary>
        /// Identifies the ShowLegendLabel dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowLegendLabelProperty = DependencyProperty.Register(
        "ShowLegendLabel", typeof(bool), typeof(PaletteStep),
        new PropertyMetadata((bool)(true), new PropertyChangedCallback(ShowLegendLabelChanged)));

        #endregion Dependency properties

        #region Dependency property callbacks

        internal static void MaxValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PaletteStep obj = (PaletteStep)d;
            double newValue = (double)e.NewValue;
            // Compares with the cached field, not the old property value, so a constructor that
            // set the field first causes no redraw.
            if (obj.m_dMaxValue == newValue)
                return;
            obj.m_dMaxValue = newValue;
            obj.InvalidateChart(0, null);
        }

        internal static void ShowLegendLabelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PaletteStep obj = (PaletteStep)d;
            bool newValue = (bool)e.NewValue;
            if (obj.m_bShowLegendLabel == newValue)
                return;
            obj.m_bShowLegendLabel = newValue;
            obj.InvalidateChart(0, null);
        }
        internal static void ColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PaletteStep obj = (PaletteStep)d;
            System.Windows.Media.Color newValue = (System.Windows.Media.Color)e.NewValue;
            if (obj.m_colorUI == newValue)
                return;
            // SetColor keeps m_colorUI and the render colour m_color in step. Colours should be
            // set only through it.
            obj.SetColor(newValue);
            obj.InvalidateChart(0, null);
        }

        #endregion Dependency property callbacks

        /// <summary>
        /// These field defaults match the property defaults (true, LightGray, 0), so fields and
        /// properties agree before any change.
        /// </summary>
        internal bool m_bShowLegendLabel = true;

        #region Dependency property accessors

        /// <summary>
        /// Gets or sets step color. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets step color. This is a dependency property.")]
        public System.Windows.Media.Color Color
        {
            get
            {
                return (System.Windows.Media.Color)this.GetValue(PaletteStep.ColorProperty);
            }
            set
            {
                this.SetValue(PaletteStep.ColorProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets step maximum value. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets step maximum value. This is a dependency property.")]
        public double MaxValue
        {
            get
            {
                return (double)this.GetValue(PaletteStep.MaxValueProperty);
            }
            set
            {
                this.SetValue(PaletteStep.MaxValueProperty, value);
            }
        }

        /// <summary>
        /// Show palette step labels.
        /// </summary>
        [System.ComponentModel.Description("Show palette step labels.")]
        public bool ShowLegendLabel
        {
            get { return (bool)GetValue(ShowLegendLabelProperty); }
            set { SetValue(ShowLegendLabelProperty, value); }
        }

        #endregion Dependency property accessors

        #region Freezable

        /// <summary>
        /// Freezable copies start from the parameterless constructor, so they begin with no owning
        /// palette.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new PaletteStep();
        }

        #endregion Freezable
        [NonSerialized]
        internal ColorRD m_color = ColorRD.LightGray;
        /// <summary>
        /// Only the internal constructor sets this flag. The public constructors set
        /// m_bIsCreatedByUserCode instead.
        /// </summary>
        internal bool m_bIsCreatedByPaletteContructor;

        internal bool m_bIsCreatedByUserCode;

        public PaletteStep()
            : this(null)
        { }

        [NonSerialized]
        internal ValueRangePalette m_ownerVRP;
        public PaletteStep(ValueRangePalette owner)
            : base(owner)
        {
            this.m_ownerVRP = owner;
            m_bIsCreatedByUserCode = true;
            m_colorUI = this.m_color.ToPlatColor();//This hack is required for the correct paledit color display in the VS deisgn mode
            // m_colorUI already holds this colour, so ColorChanged returns early and no redraw is
            // requested. SetCurrentValue keeps any binding on the property.
            this.SetCurrentValue(ColorProperty, m_colorUI);
        }

        public PaletteStep(ValueRangePalette owner, System.Windows.Media.Color color, double value)
            : base(owner)
        {
            this.m_bIsCreatedByUserCode = true;
            this.m_ownerVRP = owner;
            SetColor(color);
            this.m_dMaxValue = value;
            // Needs a non-null owner, because it is called through immediately.
            m_ownerVRP.rblhk();
            // Fields are set before the properties, so the change callbacks find equal values and
            // skip InvalidateChart.
            this.SetCurrentValue(PaletteStep.MaxValueProperty, this.m_dMaxValue);
            this.SetCurrentValue(ColorProperty, m_colorUI);
        }

        internal PaletteStep(ValueRangePalette owner, System.Windows.Media.Color color, double value, bool constructorCreated)
            : base(owner)
        {
            this.m_bIsCreatedByPaletteContructor = constructorCreated;
            SetColor(color);
            this.m_dMaxValue = value;
            // Must come before the next line, which calls through m_ownerVRP.
            this.m_ownerVRP = owner;
            m_ownerVRP.rblhk();
            this.SetCurrentValue(PaletteStep.MaxValueProperty, this.m_dMaxValue);
            this.SetCurrentValue(ColorProperty, m_colorUI);
        }

        internal System.Windows.Media.Color m_colorUI;
        internal void SetColor(System.Windows.Media.Color color)
        {
            this.m_colorUI = color;
            this.m_color = this.m_colorUI.ToColorRD();
        }
        internal double m_dMaxValue;

        protected override void Dispose(bool disposing)
        {
            // Drops the reference to the owning palette before the base class disposes.
            m_ownerVRP = null;
            base.Dispose(disposing);
        }
        #region child-parent communication
        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            bool isSet = base.SetSubNodeOwners(ownerNode);
            // Becomes null when the new owner is not a ValueRangePalette.
            m_ownerVRP = m_owner as ValueRangePalette;
            return isSet;
        }
        #endregion
        /// <summary>
        /// m_color and m_ownerVRP are not serialized. m_color is rebuilt here from m_colorUI.
        /// m_ownerVRP stays null after deserialization, and anglb is what sets it again.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            SetColor(this.m_colorUI);
        }
        public override string ToString()
        {
            return "";
        }

    }

    #region collection definition

    public class PaletteStepCollection : ChildObjectCollection<PaletteStep>
    {
        public PaletteStepCollection()
        {
        }
    }
    #endregion collection definition
}
