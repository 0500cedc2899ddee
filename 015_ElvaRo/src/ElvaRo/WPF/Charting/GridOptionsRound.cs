using System;
using System.Windows;
using System.Windows.Media;
using System.Runtime.Serialization;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Grid options of round views.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("Grid options of round views.")]
    public class GridOptionsRound : GridOptions
    {
        #region definitions
        const string m_colDefaultLabelColorName = "White";
        internal Color m_colLabelColorUI;
        #endregion
        
        #region Constructor
        public GridOptionsRound() : this(null)
        {
            // NOP
        }

        /// <summary>
        /// Not serialized. It is rebuilt from m_colLabelColorUI after deserialization and starts
        /// from the value cast from -1.
        /// </summary>
        [NonSerialized] internal RenderingDefinitions.ColorRD m_colLabelColor = (RenderingDefinitions.ColorRD)(-1);
        internal double m_dLineWidth = 1.0;
        public GridOptionsRound(IChartNode owner) : base(owner)
        {
            // SetLabelColorUI finds the value unchanged when SetCurrentValue calls back, so
            // construction raises no change notification.
            m_colLabelColorUI = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_colLabelColor);
            SetCurrentValue(GridOptionsRound.LabelsColorProperty, this.m_colLabelColorUI);

        }
        /// <summary>
        /// Returns true only on a real change, and updates both colour forms together. Callers
        /// notify only when it returns true.
        /// </summary>
        bool SetLabelColorUI(Color value)
        {
            if (this.m_colLabelColorUI != value)
            {
                this.m_colLabelColorUI = value;
                this.m_colLabelColor = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colLabelColorUI);
                return true;
            }
            else
                return false;
        }

        #endregion

        #region Serialization support

        [System.Runtime.Serialization.OnDeserialized]
        private void DeserializeData(StreamingContext context)
        {
            // Re-derives the rendering label colour, which serialization skips.
            m_colLabelColor = global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(m_colLabelColorUI);
        }
        #endregion
        
        #region Public dependency properties

        #region LineWidth property
        static void LineWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridOptionsRound options = (GridOptionsRound)d;
            double value = (double)e.NewValue;
            if (options.m_dLineWidth == value)
                return;

            // The width is stored after a cast to float.
            options.m_dLineWidth = (float)value;
            options.SetProperty(0u, null);
        }
        /// <summary>
        /// Values below double.Epsilon, including zero and negatives, are raised to double.Epsilon,
        /// so the width stays positive. For example, -2.0 becomes double.Epsilon.
        /// </summary>
        static object CoerceLineWidthProperty(DependencyObject d, object baseValue)
        {
            double iValue = (double)baseValue;
            if (iValue < double.Epsilon)
                iValue = double.Epsilon;
            return iValue;
        }
        /// <summary>
        /// Gets or sets line width. This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets line width. This is a dependency property.")]
        public double LineWidth
        {
            get { return (double)GetValue(GridOptionsRound.LineWidthProperty); }
            set { SetValue(GridOptionsRound.LineWidthProperty, value); }
        }
        /// <summary>
        /// Grid line width dependency property
        /// </summary>
        public static readonly DependencyProperty LineWidthProperty = RegisterDependencyProperty<double, GridOptionsRound>("LineWidth", 1.0, GridOptionsRound.LineWidthPropertyChanged, GridOptionsRound.CoerceLineWidthProperty);
        #endregion

        #region LabelsColor property
        static void LabelsColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridOptionsRound options = (GridOptionsRound)d;
            if (options.SetLabelColorUI((System.Windows.Media.Color)e.NewValue))
            {
                options.SetProperty(0u, null);
            }
        }

        /// <summary>
        /// Color of the labels.
        /// </summary>
        [System.ComponentModel.Description("Color of the labels.")]
        public System.Windows.Media.Color LabelsColor
        {
            get { return (System.Windows.Media.Color)GetValue(GridOptionsRound.LabelsColorProperty); }
            set { SetValue(GridOptionsRound.LabelsColorProperty, value); }
        }
        /// <summary>
        /// Grid labels color dependency property
        /// </summary>
        public static readonly DependencyProperty LabelsColorProperty = DependencyProperty.Register(
            "LabelsColor",
                typeof(Color),
                typeof(GridOptionsRound), new PropertyMetadata(Colors.White, GridOptionsRound.LabelsColorPropertyChanged));
        #endregion
        #endregion
    }
}
