using ElvaRo.WPF.Charting.Views.View3D;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace ElvaRo.WPF.Charting.Views.View3D
{
    /// <summary>
    /// Framebox that shows the 3D area we're focusing, as addition to walls. 
    /// </summary>
    [Serializable()]
    [Description("Framebox that shows the 3D area we're focusing, as addition to walls. ")]
    public class FrameBox : UiSettings
    {
        void _initialize()
        { }

        #region Members


        /// <summary>
        /// Tells the FrameBox visualization style.
        /// </summary>
        public enum FrameBoxStyle
        {
            /// <summary>
            /// FrameBox is off
            /// </summary>
            Off,

            /// <summary>
            /// Show frame on all edges of the 3D axis box.
            /// </summary>
            AllEdges,
        }

        #region Dependency property section

        /// <summary>Dependency property about the FrameBox line color.</summary>
        public static readonly DependencyProperty LineColorProperty =
            DependencyProperty.Register("LineColor", typeof(Color), typeof(FrameBox), new PropertyMetadata(Colors.White, LineColorPropertyChangedCallback));

        /// <summary>
        /// Packed-int copy of LineColor, written only by the colour change callback. An unchanged
        /// value returns early, so the owner is notified only on real changes.
        /// </summary>
        internal int m_iLineColor
        {
            get { return m_iLineColorInt; }
            private set
            {
                if (m_iLineColor == value)
                    return;

                m_iLineColorInt = value;
                rjqpc();
            }
        }

        /// <summary>Dependency property that defines how the FrameBox is presented.</summary>
        public static readonly DependencyProperty StyleProperty =
            DependencyProperty.Register("Style", typeof(FrameBoxStyle), typeof(FrameBox), new PropertyMetadata(c_eStyleDefault, StylePropertyChangedCallback));

        /// <summary>
        /// Defines how the FrameBox is presented
        /// </summary>
        internal FrameBoxStyle m_frameBoxStyle
        {
            // Shadow of Style, written only by the style change callback. An equal value returns
            // early, so the owner is not updated for no change.
            get { return m_eStyleInt; }
            private set
            {
                if (m_eStyleInt == value)
                    return;

                m_eStyleInt = value;
                rjqpc();
            }
        }

        #endregion

        #endregion

        #region Construction & Destruction

        /// <summary>
        /// Constructor.
        /// </summary>
        public FrameBox()
            : base()
        {
            _initialize();

        }

        #endregion        

        /// <summary>
        /// Releases resources.
        /// </summary>
        /// <param name="disposing">True when called from Dispose.</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Support

        /// <summary>
        /// Gets string representation of the object.
        /// </summary>
        /// <returns>String representation of the object.</returns>
        public override string ToString()
        {
            return "";
        }

        #endregion

        #region Property getters & setters

        /// <summary>
        /// Color of the FrameBox line color.
        /// </summary>
        [Description("Color of the FrameBox line color. ")]
        public Color LineColor
        {
            get { return (Color)GetValue(LineColorProperty); }
            set { SetValue(LineColorProperty, value); }
        }

        /// <summary>
        /// Style that defines how the FrameBox is presented.
        /// </summary>
        [Description("Style that defines how the FrameBox is presented. ")]
        public FrameBoxStyle Style
        {
            get { return (FrameBoxStyle)GetValue(StyleProperty); }
            set { SetValue(StyleProperty, value); }
        }

        #endregion Property getters & setters

        #region Private Methods

        /// <summary>
        /// The callback is registered only for FrameBox, so d is always a FrameBox. The WPF colour
        /// is stored in packed int form through the private setter, which notifies the owner.
        /// </summary>
        private static void LineColorPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameBox source = d as FrameBox;
            int _value = ((Color)e.NewValue).ToArgb();
            source.m_iLineColor = _value;
        }

        /// <summary>
        /// Copies the new Style into the shadow field. The private setter skips the owner update
        /// when the style is unchanged.
        /// </summary>
        private static void StylePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameBox source = d as FrameBox;
            FrameBoxStyle _value = (FrameBoxStyle)e.NewValue;
            source.m_frameBoxStyle = _value;
        }


        #endregion Private Methods

        #region Overridden virtual methods


        /// <summary>
        /// Inherited from the Freezable.
        /// </summary>
        /// <returns></returns>
        protected override Freezable CreateInstanceCore()
        {
            // The new instance gets the packed colour and style directly. Each initializer goes
            // through a private setter, so its owner update runs only when the value differs from
            // its default.
            return new FrameBox()
            {
                m_frameBoxStyle = this.m_frameBoxStyle,
                m_iLineColor = this.m_iLineColor,
            };
        }

        #endregion Overridden virtual methods

        #region Members

        /// <summary>
        /// White, matching the LineColorProperty default. Change callbacks do not run for defaults,
        /// so the packed value must already agree before any colour is set.
        /// </summary>
        private int m_iLineColorInt = ElvaRo.RenderingDefinitions.ColorRD.White.ToArgb();

        private FrameBoxStyle m_eStyleInt = c_eStyleDefault;
        /// <summary>
        /// Used by both the StyleProperty metadata and m_eStyleInt, so the dependency property and
        /// its shadow start equal.
        /// </summary>
        private const FrameBoxStyle c_eStyleDefault = FrameBoxStyle.Off;

        #endregion Members
    }
}
