using ElvaRo.WPF.Charting.TypeConverters;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Static X Grid.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Static X Grid.")]
    public class StaticXGrid : GridOptions
    {
        /// <summary>
        /// This must match the DivCount metadata default of 10. The callback only runs on change,
        /// so a mismatch would leave the field out of step until the first set.
        /// </summary>
        internal uint m_uiDivCount = 10;
        /// <summary>
        /// This starts as false to match the Behind metadata default.
        /// </summary>
        internal bool m_bBehind;

        /// <summary>
        /// New instance of StaticXGrid.
        /// </summary>
        public StaticXGrid()
        {
        }
        /// <summary>
        /// New instance of StaticXGrid.
        /// </summary>
        /// <param name="owner">Owner object in hierarchy. Null if none.</param>
        public StaticXGrid(IChartNode owner) : base(owner)
        {
        }
        static StaticXGrid()
        {
        }
        public override string ToString()
        {
            return "";
        }
        #region DependencyPropertyChangedCallbacks
        internal static void DivCountPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            StaticXGrid thisIntance = (StaticXGrid)d;
            // Any uint is stored, including 0, and nothing is clamped here. With the default of 10
            // the grid has 11 lines.
            uint newValue = (uint)e.NewValue;
            if (thisIntance.m_uiDivCount == newValue) return;
            thisIntance.m_uiDivCount = newValue;
            thisIntance.SetProperty(0, null);
        }
        internal static void BehindPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            StaticXGrid thisIntance = (StaticXGrid)d;
            bool newValue = (bool)e.NewValue;
            if (thisIntance.m_bBehind == newValue) return;
            thisIntance.m_bBehind = newValue;
            thisIntance.SetProperty(0, null);
        }
        #endregion
        /// <summary>
        /// Gets or sets division count (grid line count - 1). This is a dependency property.
        /// </summary>
        [Description("Gets or sets division count (grid line count - 1). This is a dependency property.")]
        [DefaultValue(typeof(uint), "10")]
        public uint DivCount
        {
            get { return (uint)GetValue(DivCountProperty); }
            set { SetValue(DivCountProperty, value); }
        }
        /// <summary>
        /// This is registered directly rather than through DefineDependencyProperty, and it has no
        /// value callback.
        /// </summary>
        public static readonly DependencyProperty DivCountProperty = DependencyProperty.Register("DivCount", typeof(uint), typeof(StaticXGrid), new PropertyMetadata((uint)10, DivCountPropertyChanged));
        /// <summary>
        /// Gets or sets if the grid is behind or in front. This is a dependency property.
        /// </summary>
        [Description("Gets or sets if the grid is behind or in front. This is a dependency property.")]
        [DefaultValue(false)]
        public bool Behind
        {
            get { return (bool)GetValue(BehindProperty); }
            set { SetValue(BehindProperty, value); }
        }
        public static readonly DependencyProperty BehindProperty = DependencyProperty.Register("Behind", typeof(bool), typeof(StaticXGrid), new PropertyMetadata(false, BehindPropertyChanged));

        protected override Freezable CreateInstanceCore()
        {
            // Clones start without an owner. The copied values reach the fields through the change
            // callbacks.
            return new StaticXGrid();
        }
    }
} // end of namespace
