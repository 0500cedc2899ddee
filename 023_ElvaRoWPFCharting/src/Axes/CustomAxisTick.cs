/*
 * Holds one user-defined tick on an axis: its axis value, label text, visibility, length, color
 * and style. Each setter raises OnPropertyChanged with flag 0u without comparing against the old
 * value. The color is kept twice, as a WPF Color and as a ColorRD, and SetColor is the one place
 * that updates both. Only the WPF copy is serialized, so OnDeserialized rebuilds the ColorRD from
 * it. The shorter constructors chain down to the three-argument one, which seeds the WPF color
 * from the white ColorRD default.
 */
namespace ElvaRo.WPF.Charting.Axes
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using ElvaRo.WPF.Charting.TypeConverters;
    using System.Windows.Media;
    using ElvaRo.RenderingDefinitions;
    /// <summary>
    /// Custom axis tick
    /// </summary>
    [Serializable]
    [DescriptionAttribute("Custom axis tick")]
    [TypeConverter(typeof(GeneralTypeConverter))]
    public class CustomAxisTick : ChartNode
    {
        #region fields
        internal double m_dValue;
        internal string m_strText = "";
        internal bool m_bVisible = true;
        /// <summary>
        /// Starts at 10; values set through the Length setter are kept within 0 to 20.
        /// </summary>
        internal int m_iLength = 10;

        /// <summary>
        /// Not serialized, so deserialization does not restore it; OnDeserialized regenerates it
        /// from m_colorUI.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_color = ColorRD.White;

        /// <summary>
        /// WPF-side copy of the color, returned by the Color property and kept equal to m_color
        /// through SetColor.
        /// </summary>
        private Color m_colorUI;

        internal CustomTickStyle m_style;
        #endregion
        #region Constructors
        /// <summary>
        /// CustomAxisTick
        /// </summary>
        public CustomAxisTick()
            : this(null)
        {
        }
        /// <summary>
        /// CustomAxisTick
        /// </summary>
        /// <param name="owner">owner</param>
        public CustomAxisTick(AxisBase owner)
            : this(owner, 0, "Custom Tick")
        {
        }

        /// <summary>
        /// CustomAxisTick
        /// </summary>
        /// <param name="owner">owner</param>
        /// <param name="axisValue">axisValue</param>
        /// <param name="labelText">labelText</param>
        public CustomAxisTick(AxisBase owner, double axisValue, string labelText)
            : base(owner)
        {

            this.m_strText = labelText;
            this.m_dValue = axisValue;

            // Converts the White default of m_color to a platform Color and passes it through
            // SetColor, so m_colorUI matches m_color instead of staying at its default value.
            SetColor(global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToPlatColor(m_color));

        }

        /// <summary>
        /// CustomAxisTick
        /// </summary>
        /// <param name="owner">owner</param>
        /// <param name="axisValue">axisValue</param>
        /// <param name="labelText">labelText</param>
        /// <param name="tickLength">tickLength</param>
        /// <param name="visible">visible</param>
        /// <param name="color">color</param>
        /// <param name="style">Custom Tick Style</param>
        public CustomAxisTick(AxisBase owner, double axisValue, string labelText, int tickLength, bool visible, Color color, CustomTickStyle style)
            : base(owner)
        {
            this.m_dValue = axisValue;
            this.m_strText = labelText;
            // Stored directly; the 0 to 20 clamp applies only when Length is assigned through its
            // setter.
            this.m_iLength = tickLength;
            this.m_bVisible = visible;

            SetColor(color);
            this.m_style = style;


        }
        #endregion

        /// <summary>
        /// Sets both color fields from one WPF Color, converting it with ToColorRD. The
        /// constructors, the Color setter and OnDeserialized all change the color through here, so
        /// the two fields stay in step.
        /// </summary>
        private void SetColor(Color color)
        {
            m_colorUI = color;
            m_color = color.ToColorRD();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }


        #region Serialization
        /// <summary>
        /// OnDeserialized
        /// </summary>
        /// <param name="context">context</param>
        [System.Runtime.Serialization.OnDeserialized]
        protected void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // Reapplies the serialized WPF color, which regenerates the non-serialized ColorRD
            // field.
            this.SetColor(m_colorUI);
        }
        #endregion
        /// <summary>
        /// ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "";
        }
        #region properties
        /// <summary>
        /// Value at axis.
        /// </summary>
        [DescriptionAttribute("Value at axis.")]
        public double AxisValue
        {
            get
            {
                return this.m_dValue;
            }
            set
            {
                this.m_dValue = value;

                // The notification is raised on every assignment, including one that repeats the
                // current value.
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Used to set Label text.
        /// </summary>
        [DescriptionAttribute("Used to set Label text.")]
        public string LabelText
        {
            get
            {
                return this.m_strText;
            }
            set
            {

                this.m_strText = value;

                OnPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Used to define visibility.
        /// </summary>
        [DescriptionAttribute("Used to define visibility.")]
        public bool Visible
        {
            get
            {
                return m_bVisible;
            }
            set
            {
                m_bVisible = value;
                OnPropertyChanged(this, this, 0u, "");
            }
        }
        /// <summary>
        /// Used to set Tick Length.
        /// </summary>
        [DescriptionAttribute("Used to set Tick Length.")]
        public int Length
        {
            get
            {
                return this.m_iLength;
            }
            set
            {
                // Clamps to 0 through 20: for example, 25 is stored as 20 and -3 as 0, and the
                // notification is raised in each case.
                if (value < 0)
                {
                    m_iLength = 0;
                }
                else if (value > 20)
                {
                    m_iLength = 20;
                }
                else
                {
                    m_iLength = value;
                }

                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Used to set Line color.
        /// </summary>
        [DescriptionAttribute("Used to set Line color.")]
        [RefreshProperties(RefreshProperties.All)]
        public Color Color
        {
            get
            {
                return m_colorUI;
            }
            set
            {
                // Goes through SetColor so the ColorRD copy is updated as well;
                // RefreshProperties.All asks a property grid to refresh every property after this
                // one changes.
                SetColor(value);
                OnPropertyChanged(this, this, 0u, "");
            }
        }

        /// <summary>
        /// Used to set Custom Tick And Grid Style.
        /// </summary>
        [DescriptionAttribute("Used to set Custom Tick And Grid Style.")]
        public CustomTickStyle Style
        {
            get
            {
                return m_style;
            }
            set
            {
                m_style = value;
                OnPropertyChanged(this, this, 0u, "");
            }
        }
        #endregion


    }

}
