using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
    /// <summary>
    /// Transparency rendering chart item.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Transparency rendering chart item.")]
    public class TransparencyRenderItem: HighlightingItemBase
    {
        #region Fields

        #region Fields: Dependency Properties

        #region Fields: Dependency Properties: Public

        public static readonly DependencyProperty TransparencyRenderModeProperty = DependencyProperty.Register("TransparencyRenderMode", typeof(TransparencyRenderMode), typeof(TransparencyRenderItem), new PropertyMetadata(TransparencyRenderMode.Unordered, TransparencyRenderModeChanged));

        #endregion Fields: Dependency Properties: Public

        #endregion Fields: Dependency Properties

        #region Fields: Private

        internal TransparencyRenderMode m_transparencyRenderMode;

        /// <summary>
        /// For backward compatibility: Enable/disable OrderingTriangles.
        /// </summary>
        [NonSerialized]
        internal bool m_bRequireOrderingOfTriangles;

        #endregion Fields: Private

        #endregion Fields

        #region Constructors

        //1.
        public TransparencyRenderItem()
        {
            this.Construct();
        }

        //2.
        public TransparencyRenderItem(IChartNode owner)
            : base(owner)
        {
            this.Construct();
        }
        #endregion Constructors

        #region Methods: Private

        private void Construct()
        {
        }
        
        #endregion Methods: Private

        #region Methods: Internal

        /// <summary>
        /// Returns true only when the mode actually changes, so callers can tell whether to redraw.
        /// Only the cached field is updated, not the dependency property, and no invalidation
        /// happens here.
        /// </summary>
        internal bool SetTransparencyRenderMode(TransparencyRenderMode mode)
        {
            if (mode != m_transparencyRenderMode)
            {
                m_transparencyRenderMode = mode;

                // Switching to OrderingTriangles posts an information-level performance warning
                // through the chart message handler.
                if (m_transparencyRenderMode == TransparencyRenderMode.OrderingTriangles)
                {
                    HandleChartMessage(MessageSeverity.Information, MessageType.PerformanceWarning, "OrderingTriangles TransparencyRenderMode can cause severe performance drop when data amount is large.");
                }
                return true;
            }
            return false;
        }
        #endregion Methods: Internal

        #region Methods: Public

        public override string ToString()
        {
            return "";
        }

        #endregion Methods: Public

        #region Methods: Dependency Properties

        /// <summary>
        /// Changes made through the property land here. This path sets the field and redraws, but
        /// it does not post the OrderingTriangles performance warning.
        /// </summary>
        internal static void TransparencyRenderModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TransparencyRenderItem series = (TransparencyRenderItem)d;
            TransparencyRenderMode value = (TransparencyRenderMode)e.NewValue;

            // Skips the redraw when SetTransparencyRenderMode has already stored this mode.
            if (series.m_transparencyRenderMode == value)
            {
                return;
            }

            series.m_transparencyRenderMode = value;
            series.InvalidateChart(0);
        }

        #endregion Methods: Dependency Properties

        #region Properties

        #region Properties: Public

        /// <summary>
        /// Transparency render mode.
        /// </summary>
        [DefaultValue(TransparencyRenderMode.Unordered)]
        [Description("Transparency render mode.")]
        public TransparencyRenderMode TransparencyRenderMode
        {
            get
            {
                return (TransparencyRenderMode)GetValue(TransparencyRenderModeProperty);
            }
            set
            {
                SetValue(TransparencyRenderModeProperty, value);
            }
        }

        #endregion Properties: Public
        #endregion Properties

        #region Methods: Freezable interface

        /// <summary>
        /// Freezable cloning builds the copy through the parameterless constructor, so the copy
        /// starts without an owner.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new TransparencyRenderItem();
        }

        #endregion Methods: Freezable interface
    }
}
