/*
 * Defines a horizontal scrollbar that, on construction, sets its own default size of 100 by 20 and
 * a 30-degree button symbol angle. It adds an Alignment dependency property whose change callback
 * copies the new value into a field and invalidates the chart. A collection type holds these
 * scrollbars.
 */
using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.Common.InternalExtensions;
using System.Windows.Threading;

namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// Horizontal scrollbar. Values use unsigned 64-bit integer value range
	/// </summary>
	[Serializable]
    [System.ComponentModel.TypeConverter(typeof(ElvaRo.WPF.BindableCharting.TypeConverters.GeneralTypeConverter))]
    [Description("Horizontal scrollbar. Values use unsigned 64-bit integer value range.")]
	public class HorizontalScrollBar : ScrollBarBase
	{
        #region variables

        /// <summary>
        /// Internal copy of the Alignment dependency property; its initial value matches the
        /// property's registered default, so both agree before any change.
        /// </summary>
        internal HorizontalScrollBarAlignment m_alignment = HorizontalScrollBarAlignment.BelowGraph;
        
        #endregion variables
		#region constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="owner">owner</param>
        public HorizontalScrollBar(LightningChart owner)
            : base(owner)
        {
            // Every constructor runs Construct, so each instance starts with the same size and
            // symbol angle whichever base constructor ran.
            Construct();
        }
        /// <summary>
        /// Constructor
        /// </summary>
        public HorizontalScrollBar()            
        {
            Construct();
        }
        internal HorizontalScrollBar(IChartNode owner)
            : base(owner)
        {
            Construct();
        }
        
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        private void Construct()
        {
            // A size object may already exist from base construction; it is disposed before being
            // replaced so it is not left undisposed.
            if (m_size != null)
                m_size.Dispose();
            m_size = new SizeDoubleXY(100, 20);
            // The angle is stored in the field and then pushed through SetCurrentValue, so the
            // dependency property and its backing field both hold 30 without replacing any
            // binding.
            m_buttonOptions.m_symbol.m_dAngle = 30;
            m_buttonOptions.m_symbol.SetCurrentValue(PointShapeStyleBase<Shape>.AngleProperty, m_buttonOptions.m_symbol.m_dAngle);
            this.SetCurrentValue(ScrollBarBase.SizeProperty, m_size);
        }

		#endregion constructors


        public static readonly System.Windows.DependencyProperty AlignmentProperty = System.Windows.DependencyProperty.Register("Alignment", typeof(ElvaRo.WPF.BindableCharting.HorizontalScrollBarAlignment), typeof(ElvaRo.WPF.BindableCharting.HorizontalScrollBar), new System.Windows.PropertyMetadata((ElvaRo.WPF.BindableCharting.HorizontalScrollBarAlignment)(ElvaRo.WPF.BindableCharting.HorizontalScrollBarAlignment.BelowGraph), new System.Windows.PropertyChangedCallback(ElvaRo.WPF.BindableCharting.HorizontalScrollBar.AlignmentChanged)));

        public static void AlignmentChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            HorizontalScrollBar o = d as HorizontalScrollBar;
            ElvaRo.WPF.BindableCharting.HorizontalScrollBarAlignment newValue = ((ElvaRo.WPF.BindableCharting.HorizontalScrollBarAlignment)(e.NewValue));
            // Returning when the value is unchanged avoids a needless chart invalidation.
            if (o.m_alignment == newValue) {
                return;
            }
            o.m_alignment = newValue;
            o.InvalidateChart(512u, null);
        }

        [Description("Alignment.")]
        public HorizontalScrollBarAlignment Alignment
        {
            get
            {
                // Reads from the dependency property, not from m_alignment; the two stay equal
                // because AlignmentChanged updates the field on each change.
                return ((ElvaRo.WPF.BindableCharting.HorizontalScrollBarAlignment)(this.GetValue(AlignmentProperty)));
            }
            set
            {
                this.SetValue(AlignmentProperty, value);
            }
        }
    }

    public class HorizontalScrollBarCollection : ChildObjectCollection<HorizontalScrollBar>
    {
        #region constructor
        public HorizontalScrollBarCollection()
        {
        }
        #endregion constructor
    }
}
