/*
 * Holds a ViewXY's aspect ratio settings as WPF dependency properties and mirrors each value into
 * an internal field that the rest of the chart code reads. Each property-changed callback compares
 * the new value with its field and, for the two ratio properties, calls a private setter that
 * stores the value and returns a dirt mask, which is then handed to InvalidateChart.
 * SetAspectRatio can force the mode back to Off through SetCurrentValue when the Y axes are
 * stacked or segmented or any visible axis is logarithmic. While the mode is Off and no ratio has
 * been set explicitly, UpdateAspectRatio derives the width/height ratio from the client size and
 * axis ranges, and entering Manual copies that ratio into the property. The owner link m_ownerZPO
 * is set by the constructor or SetSubNodeOwners and cleared on Dispose.
 */
using System;
using System.Windows;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.TypeConverters;

namespace ElvaRo.WPF.BindableCharting.Views.ViewXY
{
    /// <summary>
    /// Aspect ratio options for ViewXY.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("Aspect ratio options for ViewXY.")]
    [System.ComponentModel.TypeConverter(typeof(GeneralTypeConverter))]
    public class AspectRatioOptions : ChartNode
    {
        #region DependencyProperties

        /// <summary>
        /// Defines the <see cref="AspectRatio"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty AspectRatioProperty = DependencyProperty.Register(
            "AspectRatio",
            typeof(ViewAspectRatio),
            typeof(AspectRatioOptions),
            new PropertyMetadata(
                ViewAspectRatio.Off,
                AspectRatioChanged
                ));

        /// <summary>
        /// Defines the <see cref="ManualAspectRatioWH"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ManualAspectRatioWHProperty = DependencyProperty.Register(
            "ManualAspectRatioWH",
            typeof(double),
            typeof(AspectRatioOptions),
            new PropertyMetadata(
                1.2,
                ManualAspectRatioWHChanged
                ));

        /// <summary>
        /// Defines the <see cref="XAxisIndex"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty XAxisIndexProperty = RegisterDependencyProperty<int, AspectRatioOptions>(
            "XAxisIndex",
            0,
            XAxisIndexChanged,
            CoerceXAxisIndex);

        /// <summary>
        /// Defines the <see cref="YAxisIndex"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty YAxisIndexProperty = RegisterDependencyProperty<int, AspectRatioOptions>(
            "YAxisIndex",
            0,
            YAxisIndexChanged,
            CoerceYAxisIndex);

        #endregion DependencyProperties

        #region Internal members

        /// <summary>
        /// Gets or sets aspect ratio.
        /// </summary>
        [System.ComponentModel.Description("Aspect ratio.")]
        public ViewAspectRatio AspectRatio
        {
            get { return (ViewAspectRatio)GetValue(AspectRatioProperty); }
            set { SetValue(AspectRatioProperty, value); }
        }

        /// <summary>
        /// Gets or sets manual aspect ratio, width / height.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets manual aspect ratio, width / height. This is a dependency property.")]
        public double ManualAspectRatioWH
        {
            get { return (double)GetValue(ManualAspectRatioWHProperty); }
            set { SetValue(ManualAspectRatioWHProperty, value); }
        }

        /// <summary>
        /// Gets or sets aspect ratio x-axis index.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets aspect ratio x-axis index. This is a dependency property.")]
        public int XAxisIndex
        {
            get { return (int)GetValue(XAxisIndexProperty); }
            set { SetValue(XAxisIndexProperty, value); }
        }

        /// <summary>
        /// Gets or sets aspect ratio y-axis index.
        /// This is a dependency property.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets aspect ratio y-axis index. This is a dependency property.")]
        public int YAxisIndex
        {
            get { return (int)GetValue(YAxisIndexProperty); }
            set { SetValue(YAxisIndexProperty, value); }
        }

        /// <summary>
        /// These fields mirror the dependency properties and are kept in step by the changed
        /// callbacks. Internal code reads them directly, without GetValue. The ratio field starts
        /// at 1.2 to match the ManualAspectRatioWH property default.
        /// </summary>
        internal ViewAspectRatio m_aspectRatio;
        internal int m_iXAxisIndex;
        internal int m_iYAxisIndex;
        internal double m_dManualAspectRatioWH = 1.2;
        /// <summary>
        /// Becomes true once ManualAspectRatioWH is changed through its property, which stops
        /// UpdateAspectRatio from overwriting the ratio. It is reset to false only when the mode is
        /// set to Off.
        /// </summary>
        internal bool m_bUpdatedAspectRatioByPropertySetter;

        /// <summary>
        /// The owner link is not serialized. It is restored through SetSubNodeOwners, and the view
        /// is found from it as m_ownerZPO.m_owner.
        /// </summary>
        [NonSerialized]
        internal ZoomPanOptionsBase m_ownerZPO;

        #endregion Internal members

        #region Public members

        /// <summary>
        /// Creates instance core.
        /// </summary>
        /// <returns>Return instance core.</returns>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            // Freezable cloning calls this to get a fresh instance of the same type.
            return new AspectRatioOptions();
        }

        #endregion Public members

        #region Public methods

        /// <summary>
        /// Stores the new mode and returns a dirt mask: 1 when the mode differs from the previous
        /// field value, but 0 whenever the resulting mode is Off. The result may differ from value
        /// when validation forces Off.
        /// </summary>
        private uint SetAspectRatio(ViewAspectRatio value)
        {
            ViewAspectRatio eVAROld = m_aspectRatio;

            uint UIResourcesDirt = (uint)(eVAROld != value ? 1 : 0);

            m_aspectRatio = value;

            ViewXY viewXY = null;
            if (null != m_ownerZPO)
                viewXY = m_ownerZPO.m_owner as ViewXY;

            if (null != viewXY && null != viewXY.m_zoomPanOptions)
            {
                // Lets the owning view's zoom-pan options check the new mode against their zoom
                // settings before any validation here.
                viewXY.m_zoomPanOptions.CheckAspectRatioAndZoomModeForConflicts();
            }

            if (null != viewXY)
            {
                if (eVAROld != m_aspectRatio && m_aspectRatio == ViewAspectRatio.Manual)
                {
                    // On entering Manual, the ManualAspectRatioWH property takes the current field
                    // value, so any ratio that UpdateAspectRatio computed while the mode was Off
                    // is kept.
                    SetCurrentValue(ManualAspectRatioWHProperty, m_dManualAspectRatioWH);
                }
            }

            // Setting Off clears the explicit-ratio flag so UpdateAspectRatio can derive the ratio
            // again. No dirt bits are returned, so the chart is invalidated with mask 0.
            if (m_aspectRatio == ViewAspectRatio.Off)
            {
                m_bUpdatedAspectRatioByPropertySetter = false;
                UIResourcesDirt = 0;
            }
            else if (null != viewXY && null != viewXY.m_axisLayout && viewXY.m_chart.IsValidRef())
            {
                if (viewXY.m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked ||
                    viewXY.m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
                {
                    viewXY.m_chart.HandleChartMessage(
                        MessageSeverity.Warning,
                        MessageType.InvalidPropertySetting,
                        this,
                        "Stacked/Segmented Y-axis layout is not supported for aspect ratio: " + value + ". Setting AspectRatio to Off");
                    // SetCurrentValue re-enters AspectRatioChanged, but the field already holds
                    // Off there, so the callback returns at once. The dirt value computed above is
                    // still returned.
                    m_aspectRatio = ViewAspectRatio.Off;
                    SetCurrentValue(AspectRatioProperty, m_aspectRatio);
                }
                else
                {
                    bool bDisableRatio = false;

                    if (null != viewXY.m_listXAxes)
                    {
                        // Each axis gets the view as owner before it is inspected. Any visible
                        // logarithmic X axis disables the ratio.
                        foreach (AxisX rAxisX in viewXY.m_listXAxes ?? EmptyList<AxisX>.Value)
                        {
                            if (rAxisX != null)
                            {
                                rAxisX.SetSubNodeOwners(viewXY);
                            }

                            if (rAxisX.m_bVisible)
                            {
                                bDisableRatio |= (rAxisX.m_scaleType == ScaleType.Logarithmic);
                            }
                        }
                    }

                    if (null != viewXY.m_listYAxes)
                    {
                        foreach (AxisY rAxisY in viewXY.m_listYAxes ?? EmptyList<AxisY>.Value)
                        {

                            if (rAxisY != null)
                            {
                                rAxisY.SetSubNodeOwners(viewXY);
                            }

                            if (rAxisY.m_bVisible)
                            {
                                // Example: a linear X axis with one visible logarithmic Y axis
                                // sets bDisableRatio, and the mode falls back to Off below.
                                bDisableRatio |= (rAxisY.m_scaleType == ScaleType.Logarithmic);
                            }
                        }
                    }

                    if (bDisableRatio)
                    {
                        m_aspectRatio = ViewAspectRatio.Off;
                        SetCurrentValue(AspectRatioProperty, m_aspectRatio);
                    }
                }
            }
            return UIResourcesDirt;
        }

        /// <summary>
        /// Stores the ratio, raising anything below double.Epsilon (the smallest positive double)
        /// to that value, so zero or a negative input never reaches the field. Returns 1024 only if
        /// the stored value changed while the mode is Manual. Example: Manual, old 1.2, new 2.0
        /// gives 1024; new -3 stores Epsilon.
        /// </summary>
        private uint SetManualAspectRatioWH(double value)
        {
            // The flag is set even when the value is clamped or the mode is not Manual, so any
            // assignment stops automatic derivation.
            m_bUpdatedAspectRatioByPropertySetter = true;

            double dManualOld = m_dManualAspectRatioWH;
            m_dManualAspectRatioWH = value;

            if (value < double.Epsilon)
            {
                m_dManualAspectRatioWH = double.Epsilon;
            }

            uint UIResourcesDirt = 0;

            // The comparison uses the clamped value, so setting 0 twice in a row yields dirt only
            // the first time.
            if (dManualOld != m_dManualAspectRatioWH &&
                m_aspectRatio == ViewAspectRatio.Manual)
            {
                UIResourcesDirt = 1024u;
            }

            return UIResourcesDirt;
        }

        /// <summary>
        /// Creates new AspectRatioOptions.
        /// </summary>
        public AspectRatioOptions()
        {
        }

        /// <summary>
        /// Creates new AspectRatioOptions.
        /// </summary>
        public AspectRatioOptions(ZoomPanOptionsBase owner) : base(owner)
        {
            // Keeps the owner so the view can be reached through m_ownerZPO.m_owner.
            m_ownerZPO = owner;
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Drops the owner reference before the base class releases its own state.
            m_ownerZPO = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Update aspect ratio.
        /// </summary>
        internal void UpdateAspectRatio()
        {
            // Derives the ratio only while the mode is Off, no explicit ratio was set, and the
            // client size is positive in both directions. Example: client 800x400 gives 2; X range
            // 0..100 and Y range 0..50 give 2*100/50 = 4.
            ViewXY viewXY = null;
            if (null != m_ownerZPO)
                viewXY = m_ownerZPO.m_owner as ViewXY;

            if (!m_bUpdatedAspectRatioByPropertySetter &&
                m_aspectRatio == ViewAspectRatio.Off &&
                null != viewXY &&
                m_chart.IsValidRef() &&
                0 < m_chart.m_iClientSizeW && 0 < m_chart.m_iClientSizeH)
            {
                double dWHRatio = m_chart.m_iClientSizeW / (double)m_chart.m_iClientSizeH;

                int iCountAxisX = (null != viewXY.m_listXAxes ? viewXY.m_listXAxes.Count : 0);
                int iCountAxisY = (null != viewXY.m_listYAxes ? viewXY.m_listYAxes.Count : 0);

                // If either axis list is empty or an index is outside its list, the previous ratio
                // is kept.
                if (iCountAxisX < 1 || iCountAxisY < 1 ||
                    iCountAxisX <= m_iXAxisIndex || iCountAxisY <= m_iYAxisIndex ||
                    m_iXAxisIndex < 0 || m_iYAxisIndex < 0)
                {
                    return;
                }

                AxisX axisX = viewXY.m_listXAxes[m_iXAxisIndex];
                AxisY axisY = viewXY.m_listYAxes[m_iYAxisIndex];

                double dHorIntvl = axisX.m_dMaximum - axisX.m_dMinimum;
                double dVerIntvl = axisY.m_dMaximum - axisY.m_dMinimum;

                // A zero vertical range would divide by zero, so the previous ratio is kept
                // instead.
                if (dVerIntvl != 0.0)
                {
                    // Only the field is written here. The property picks up this value when the
                    // mode next enters Manual.
                    m_dManualAspectRatioWH = (dWHRatio * dHorIntvl) / dVerIntvl;
                }
            }
        }

        /// <summary>
        /// Set subnode owners.
        /// </summary>
        [System.ComponentModel.Description("Set subnode owners.")]
        internal override bool SetSubNodeOwners(IChartNodeInt ownerNode)
        {
            bool bRet = base.SetSubNodeOwners(ownerNode);

            // The owner is cast to ZoomPanOptions, so an owner node of any other type leaves
            // m_ownerZPO null.
            m_ownerZPO = ownerNode as ZoomPanOptions;

            return bRet;
        }

        /// <summary>
        /// To string.
        /// </summary>
        public override string ToString()
        {
            return "";
        }

        #endregion Public methods

        #region DependencyPropertyChanged

        private static void AspectRatioChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = (AspectRatioOptions)d;

            ViewAspectRatio value = (ViewAspectRatio)e.NewValue;

            // An unchanged value returns early. This also ends the re-entry caused by
            // SetCurrentValue inside SetAspectRatio.
            if (o.m_aspectRatio == value) return;

            uint UIResourcesDirt = o.SetAspectRatio(value);

            // The mask is 0 when the new mode is Off, so invalidation then carries no dirt bits.
            o.InvalidateChart(UIResourcesDirt, null);
        }

        private static void ManualAspectRatioWHChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = (AspectRatioOptions)d;

            double value = (double)e.NewValue;

            // Compared with the stored, possibly clamped value. After 0 is stored as Epsilon,
            // setting 0 again still reaches the setter.
            if (o.m_dManualAspectRatioWH == value) return;

            uint UIResourcesDirt = o.SetManualAspectRatioWH(value);

            o.InvalidateChart(UIResourcesDirt, null);
        }

        private static void XAxisIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = (AspectRatioOptions)d;

            int value = (int)e.NewValue;

            if (o.m_iXAxisIndex == value) return;

            o.m_iXAxisIndex = value;

            // Index changes invalidate with no dirt bits; the indexes are only read by
            // UpdateAspectRatio.
            o.InvalidateChart(0, null);
        }

        private static void YAxisIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var o = (AspectRatioOptions)d;

            int value = (int)e.NewValue;

            if (o.m_iYAxisIndex == value) return;

            o.m_iYAxisIndex = value;

            o.InvalidateChart(0, null);
        }

        /// <summary>
        /// Clamps the index to 0..count-1 of the view's X axes. Example: with 3 axes, 5 becomes 2
        /// and -4 becomes 0. Without a view or list the upper bound is 0. With an empty list it is
        /// -1, so every value becomes -1, which UpdateAspectRatio rejects.
        /// </summary>
        private static object CoerceXAxisIndex(DependencyObject d, object value)
        {
            var o = (AspectRatioOptions)d;

            int iValue = (int)value;

            if (iValue < 0)
            {
                iValue = 0;
            }

            int iCountMax = 0;
            ViewXY viewXY = null;
            if (null != o.m_ownerZPO)
                viewXY = o.m_ownerZPO.m_owner as ViewXY;

            if (null != viewXY && null != viewXY.m_listXAxes)
            {
                iCountMax = viewXY.m_listXAxes.Count - 1;
            }

            if (iCountMax < iValue)
            {
                iValue = iCountMax;
            }

            return iValue;
        }

        /// <summary>
        /// Same clamping as the X index, but the Y axis list is reached through the chart's ViewXY
        /// instead of the zoom-pan owner. Without a live chart or list, every value coerces to 0.
        /// </summary>
        private static object CoerceYAxisIndex(DependencyObject d, object value)
        {
            var o = (AspectRatioOptions)d;

            int iValue = (int)value;

            if (iValue < 0)
            {
                iValue = 0;
            }

            int iCountMax = 0;
            if (o.m_chart.IsValidRef() &&
                null != o.m_chart.m_viewXY &&
                null != o.m_chart.m_viewXY.m_listYAxes)
            {
                iCountMax = o.m_chart.m_viewXY.m_listYAxes.Count - 1;
            }

            if (iCountMax < iValue)
            {
                iValue = iCountMax;
            }

            return iValue;
        }

        #endregion DependencyPropertyChanged
    }
}
