/*
 * Holds error-bar display settings for the X and Y directions as dependency properties. Each
 * property has an internal mirror field, and its change callback updates the mirror and then calls
 * OnDataChanged(0). Each color is stored twice: once as a WPF Color mirror and once as a ColorRD
 * copy, and both are updated on change. The ColorRD copies are NonSerialized, so
 * RestoreColorsOnDeserialized rebuilds them from the Color fields after deserialization. The
 * thickness and end-length properties pass through coercion, which raises values below 1 to 1.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using ElvaRo.RenderingDefinitions;


namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    #region Auto generation
    // THIS PART IS CREATED BY TOOL. If you edit this part, you may need to manually create new compatible constructors or XAML serialization schema code. Best is not to edit outside method definitions.
    // #AUTOGENERATION_START

    /// <summary>
    /// Error bar settings.
    /// </summary>
    [Serializable]
    [Description("Error bar settings.")]
    public class ErrorBarSettings : ChartNode
    {
        /// <summary>
        /// Chains to the owner constructor with null, so the color setup there runs even when no
        /// owner is given, including for clones made by CreateInstanceCore.
        /// </summary>
        public ErrorBarSettings() : this(null) { }
        /// <summary>
        /// Create a ErrorBarSettings sharing property values with specified ChartNode.
        /// </summary>
        public ErrorBarSettings(IChartNode owner) : base(owner)
        {
            // By this point the field initializers have already set m_colorX and m_colorY from
            // DefaultColors.ErrorBar. Converting them back gives the starting values for the Color
            // mirrors.
            m_colorXUI = m_colorX.ToColor();
            m_colorYUI = m_colorY.ToColor();
            // SetCurrentValue writes the mirrored color into the property store so that XColor and
            // m_colorXUI agree. Unlike SetValue, it keeps the property's value source, so a later
            // style or binding can still supply a value.
            SetCurrentValue(XColorProperty, m_colorXUI);
            SetCurrentValue(YColorProperty, m_colorYUI);
        }
        protected override void Dispose(bool disposing) { base.Dispose(disposing); }

        /// <summary>
        /// The ColorRD fields are excluded from serialization, and field initializers do not run
        /// during deserialization. This handler runs after the serialized Color mirrors are
        /// restored and rebuilds the render copies from them.
        /// </summary>
        [OnDeserialized]
        private void RestoreColorsOnDeserialized(StreamingContext context)
        {
            m_colorX = m_colorXUI.ToColorRD();
            m_colorY = m_colorYUI.ToColorRD();
        }

        public override string ToString()
        {
            // ToString always returns an empty string.
            string ret = "";
            return ret;
        }

        #region ErrorBarSettings.ShowXError DependencyProperty

        /// <summary>
        /// Show X error.
        /// </summary>
        [Description("Show X error.")]
        public bool ShowXError
        {
            get { return (bool)GetValue(ShowXErrorProperty); }
            set { SetValue(ShowXErrorProperty, value); }
        }

        public static readonly DependencyProperty ShowXErrorProperty =
            DependencyProperty.Register(
                "ShowXError", typeof(bool), typeof(ErrorBarSettings),
                new PropertyMetadata(false, OnShowXErrorPropertyChanged));

        /// <summary>
        /// Has no initializer, so it starts as false, which matches the registered default.
        /// </summary>
        internal bool m_bShowXError;

        internal static void OnShowXErrorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ErrorBarSettings node = (ErrorBarSettings)d;
            bool value = (bool)e.NewValue;
            // Returns early when the mirror already holds the new value, so no extra notification
            // is raised.
            if (node.m_bShowXError == value) return;

            node.m_bShowXError = value;

            node.OnDataChanged(0);
        }
        #endregion

        #region ErrorBarSettings.ShowYError DependencyProperty

        /// <summary>
        /// Show Y error.
        /// </summary>
        [Description("Show Y error.")]
        public bool ShowYError
        {
            get { return (bool)GetValue(ShowYErrorProperty); }
            set { SetValue(ShowYErrorProperty, value); }
        }

        public static readonly DependencyProperty ShowYErrorProperty =
            DependencyProperty.Register(
                "ShowYError", typeof(bool), typeof(ErrorBarSettings),
                new PropertyMetadata(false, OnShowYErrorPropertyChanged));

        internal bool m_bShowYError;

        internal static void OnShowYErrorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ErrorBarSettings node = (ErrorBarSettings)d;
            bool value = (bool)e.NewValue;
            if (node.m_bShowYError == value) return;

            node.m_bShowYError = value;

            node.OnDataChanged(0);
        }
        #endregion

        #region ErrorBarSettings.XColor DependencyProperty

        /// <summary>
        /// X color
        /// </summary>
        [Description("X color")]
        public Color XColor
        {
            get { return (Color)GetValue(XColorProperty); }
            set { SetValue(XColorProperty, value); }
        }

        public static readonly DependencyProperty XColorProperty =
            DependencyProperty.Register(
                "XColor", typeof(Color), typeof(ErrorBarSettings),
                new PropertyMetadata(DefaultColors.ErrorBar, OnXColorPropertyChanged));

        /// <summary>
        /// Has no initializer. The constructor fills it from m_colorX before anything reads it.
        /// </summary>
        internal Color m_colorXUI;

        /// <summary>
        /// This is the render copy of the X color. It is excluded from serialization and rebuilt by
        /// RestoreColorsOnDeserialized.
        /// </summary>
        [NonSerialized]
        internal ColorRD m_colorX = DefaultColors.ErrorBar.ToColorRD();

        internal static void OnXColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ErrorBarSettings node = (ErrorBarSettings)d;
            Color value = (Color)e.NewValue;
            // Compares against the Color mirror, not the ColorRD copy. An unchanged color skips
            // both the update and the notification.
            if (node.m_colorXUI == value) return;

            // Passes both fields by reference together with the new value, so the helper can
            // update the Color mirror and its ColorRD copy together.
            ChartTools.UpdateColor(ref node.m_colorXUI, value, ref node.m_colorX);

            node.OnDataChanged(0);
        }
        #endregion

        #region ErrorBarSettings.YColor DependencyProperty

        /// <summary>
        /// Y color
        /// </summary>
        [Description("Y color")]
        public Color YColor
        {
            get { return (Color)GetValue(YColorProperty); }
            set { SetValue(YColorProperty, value); }
        }

        public static readonly DependencyProperty YColorProperty =
            DependencyProperty.Register(
                "YColor", typeof(Color), typeof(ErrorBarSettings),
                new PropertyMetadata(DefaultColors.ErrorBar, OnYColorPropertyChanged));

        /// <summary>
        /// Like m_colorXUI, this is set in the constructor from the ColorRD default.
        /// </summary>
        internal Color m_colorYUI;

        [NonSerialized]
        internal ColorRD m_colorY = DefaultColors.ErrorBar.ToColorRD();

        internal static void OnYColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ErrorBarSettings node = (ErrorBarSettings)d;
            Color value = (Color)e.NewValue;
            if (node.m_colorYUI == value) return;

            // Handles the Y color the same way as the X color: both fields by reference, then a
            // notification.
            ChartTools.UpdateColor(ref node.m_colorYUI, value, ref node.m_colorY);

            node.OnDataChanged(0);
        }
        #endregion

        #region ErrorBarSettings.XThickness DependencyProperty

        /// <summary>
        /// X thickness
        /// </summary>
        [Description("X thickness")]
        public int XThickness
        {
            get { return (int)GetValue(XThicknessProperty); }
            set { SetValue(XThicknessProperty, value); }
        }

        /// <summary>
        /// Registered with a default of 2 and with CoercePropertyXThickness, so WPF clamps the
        /// value before OnXThicknessPropertyChanged runs.
        /// </summary>
        public static readonly DependencyProperty XThicknessProperty =
            ChartNode.RegisterProperty<int, ErrorBarSettings>(
                "X thickness", 2, OnXThicknessPropertyChanged, CoercePropertyXThickness, null);

        /// <summary>
        /// Starts at 2, matching the registered default.
        /// </summary>
        internal int m_iXThickness = 2;

        internal static void OnXThicknessPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ErrorBarSettings node = (ErrorBarSettings)d;
            int value = (int)e.NewValue;
            if (node.m_iXThickness == value) return;

            node.m_iXThickness = value;

            node.OnDataChanged(0);
        }
        /// <summary>
        /// Raises any value below 1 to 1. For example, 0 and -3 both become 1, while 4 stays 4. A
        /// thickness is therefore always at least one pixel.
        /// </summary>
        internal static object CoercePropertyXThickness(DependencyObject d, object basevalue) { int val = (int)basevalue; if (val < 1) val = 1; return val; }
        #endregion

        #region ErrorBarSettings.YThickness DependencyProperty

        /// <summary>
        /// Y thickness
        /// </summary>
        [Description("Y thickness")]
        public int YThickness
        {
            get { return (int)GetValue(YThicknessProperty); }
            set { SetValue(YThicknessProperty, value); }
        }

        /// <summary>
        /// Uses the same coercion callback as XThickness, so Y thickness values below 1 also become
        /// 1.
        /// </summary>
        public static readonly DependencyProperty YThicknessProperty =
            ChartNode.RegisterProperty<int, ErrorBarSettings>(
                "Y thickness", 2, OnYThicknessPropertyChanged, CoercePropertyXThickness, null);

        /// <summary>
        /// Starts at 2, matching the registered default.
        /// </summary>
        internal int m_iYThickness = 2;

        internal static void OnYThicknessPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ErrorBarSettings node = (ErrorBarSettings)d;
            int value = (int)e.NewValue;
            if (node.m_iYThickness == value) return;

            node.m_iYThickness = value;

            node.OnDataChanged(0);
        }
        #endregion

        #region ErrorBarSettings.EndLength DependencyProperty

        /// <summary>
        /// End length
        /// </summary>
        [Description("End length")]
        public int EndLength
        {
            get { return (int)GetValue(EndLengthProperty); }
            set { SetValue(EndLengthProperty, value); }
        }

        public static readonly DependencyProperty EndLengthProperty =
            ChartNode.RegisterProperty<int, ErrorBarSettings>(
                "End length", 10, OnEndLengthPropertyChanged, CoercePropertyEndLength, null);

        /// <summary>
        /// Starts at 10, matching the registered default.
        /// </summary>
        internal int m_iEndLength = 10;

        internal static void OnEndLengthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ErrorBarSettings node = (ErrorBarSettings)d;
            int value = (int)e.NewValue;
            if (node.m_iEndLength == value) return;

            node.m_iEndLength = value;

            node.OnDataChanged(0);
        }
        /// <summary>
        /// Raises end lengths below 1 to 1. For example, 0 becomes 1, while 10 stays 10.
        /// </summary>
        internal static object CoercePropertyEndLength(DependencyObject d, object basevalue) { int val = (int)basevalue; if (val < 1) val = 1; return val; }
        #endregion

        /// <summary>
        /// Freezable cloning calls this. It goes through the parameterless constructor, so the
        /// color mirrors are set up before the property values are copied over.
        /// </summary>
        protected override Freezable CreateInstanceCore() { return new ErrorBarSettings(); }
    }

    // #AUTOGENERATION_END
    #endregion
}
