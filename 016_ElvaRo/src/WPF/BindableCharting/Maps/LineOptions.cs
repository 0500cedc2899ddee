using System;
using System.Windows;
using ElvaRo.WPF.BindableCharting.TypeConverters;
using System.ComponentModel;

namespace ElvaRo.WPF.BindableCharting.Maps {
    /// <summary>
    /// Line Options.
    /// </summary>
    [
    Serializable(),
    TypeConverter(typeof(GeneralTypeConverter))
    ]
    [Description("Line Options.")]
    public class LineOptions : ChartNode {
        /// <summary>
        /// Line style. This is a dependency property.
        /// </summary>
        [Description("Gets or sets line style. This is a dependency property.")]
        public LineStyle LineStyle {
            get {
                return (LineStyle)GetValue(LineStyleProperty);
            }
            set {
                SetValue(LineStyleProperty, value);
            }
        }
        /// <summary>
        /// Label style. This is a dependency property.
        /// </summary>
        [Description("Gets or sets label style. This is a dependency property.")]
        public MapItemTitle LabelStyle {
            get {
                return (MapItemTitle)GetValue(LabelStyleProperty);
            }
            set {
                SetValue(LabelStyleProperty, value);
            }
        }
        /// <summary>
        /// The DependencyProperty for the LineStyle property.
        /// </summary>
        public static readonly DependencyProperty LineStyleProperty =
                DependencyProperty.Register(StringTable.Get(38793), typeof(LineStyle), typeof(LineOptions),
                new PropertyMetadata(null,
                    new PropertyChangedCallback(OnLineStyleChanged)));
        /// <summary>
        /// The DependencyProperty for the LabelStyle property.
        /// </summary>
        public static readonly DependencyProperty LabelStyleProperty =
                DependencyProperty.Register(StringTable.Get(38848), typeof(MapItemTitle), typeof(LineOptions),
                new PropertyMetadata(null,
                    new PropertyChangedCallback(OnLabelStyleChanged)));

        /// <summary>
        /// Mirror of LineStyleProperty; it is non-null after construction and after every change,
        /// because null is replaced by a default.
        /// </summary>
        internal LineStyle m_lineStyle;
        /// <summary>
        /// Mirror of LabelStyleProperty, kept non-null in the same way as the line style.
        /// </summary>
        internal MapItemTitle m_itemNameTextStyle;

        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        public LineOptions()
            : base() {
            Construct();
        }
        /// <summary>
        /// Construct a LineOptions.
        /// </summary>
        public LineOptions(Map owner)
            : base(owner) {
            Construct();
        }
        #endregion
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (this.m_lineStyle != null)
                    this.m_lineStyle.Dispose();
                if (this.m_itemNameTextStyle != null)
                    this.m_itemNameTextStyle.Dispose();
            }

            // Cleared whether or not disposing; SetSubNodeOwners recreates either style if the node is used
            // again.
            this.m_lineStyle = null;
            this.m_itemNameTextStyle = null;
            base.Dispose(disposing);
        }
        /// <summary>
        /// Both default styles are made here so the two properties are never null after
        /// construction.
        /// </summary>
        protected virtual void Construct() {
            this.CreateDefaultLineStyle();
            this.CreateDefaultLabelStyle();
        }
        void SetLineStyle(LineStyle lineStyle) {
            this.m_lineStyle = lineStyle;
            // A null line style is turned into a new default style, whose SetCurrentValue makes
            // the callback run again; that inner run returns at the equality check.
            if (this.m_lineStyle != null)
                lineStyle.SetSubNodeOwners(this);
            else
                this.CreateDefaultLineStyle();
		}
		void SetLabelStyle(MapItemTitle labelStyle) {
            m_itemNameTextStyle = labelStyle;
            // The same null-to-default rule as for the line style, applied to the label style.
            if (this.m_itemNameTextStyle != null)
                labelStyle.SetSubNodeOwners(this);
            else
                this.CreateDefaultLabelStyle();
        }
        void CreateDefaultLineStyle() {
            this.m_lineStyle = new LineStyle(this);
            SetCurrentValue(LineStyleProperty, this.m_lineStyle);
        }
        void CreateDefaultLabelStyle() {
            this.m_itemNameTextStyle =
                new MapItemTitle(this);
            SetCurrentValue(LabelStyleProperty, this.m_itemNameTextStyle);
        }
        
        public override string ToString() {
            // An empty string keeps this node's text short where it is shown as a string.
            return "";
        }
        internal override bool SetSubNodeOwners(IChartNodeInt parent) {
            bool result = base.SetSubNodeOwners(parent);
            // Missing styles are created without SetCurrentValue, so the properties may not match
            // the fields until they are next set.
            if (this.m_lineStyle == null)
                this.m_lineStyle = new LineStyle(this);
            if (this.m_itemNameTextStyle == null)
                this.m_itemNameTextStyle =
                    new MapItemTitle(this);
            // Non-short-circuit | so that both styles are always attached, even when an earlier
            // part returns true.
            return result
                | this.m_lineStyle.SetSubNodeOwners(this)
                | this.m_itemNameTextStyle.SetSubNodeOwners(this);
        }
        internal static void OnLineStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            LineOptions options = (LineOptions)d;
            LineStyle newValue = (LineStyle)e.NewValue;
            // Returns on reference equality, so setting the same style object twice does nothing.
            if (options.m_lineStyle == newValue)
                return;
            options.SetLineStyle(newValue);
            options.InvalidateChart(16384u, null);
        }
        internal static void OnLabelStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            LineOptions options = (LineOptions)d;
            MapItemTitle newValue = (MapItemTitle)e.NewValue;
            if (options.m_itemNameTextStyle == newValue)
                return;
            options.SetLabelStyle(newValue);
            options.InvalidateChart(16384u, null);
        }
        /// <summary>
        /// Returns a CloneCore which is a non-frozencopy of the current object's property values.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore() {
            return new LineOptions();
        }
    }
}
