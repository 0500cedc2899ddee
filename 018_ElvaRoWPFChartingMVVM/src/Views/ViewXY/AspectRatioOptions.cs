/*
 * Holds the aspect ratio settings for an XY view (a mode, a manual width/height ratio, and the X
 * and Y axis indices) as dependency properties, each mirrored in an internal field. Each
 * property-changed callback compares the new value with its mirror field and returns early when
 * they match. Otherwise it updates the field, directly or through a Prew helper, and passes the
 * helper's flag to InvalidateChart. PrewAspectRatio checks the new mode against the view's Y axes
 * layout and axis scale types, and may push the mode back to Off with SetCurrentValue. The index
 * coercions clamp values to the view's axis lists, and ViewManualARToCurrentARWH derives the
 * manual ratio from client size and axis spans while the mode is Off.
 */
using System;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using ElvaRo.WPF.ChartingMVVM.Axes;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    /// <summary>
    /// ViewXY aspect ratio options. This is a dependency object implemented according to WPF dependency object rules. Accessible through ViewXY.ZoomPanOptions property, this object cannot work standalone.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(GeneralTypeConverter))]
    [Description("Aspect ratio options for ViewXY.")]
    public class AspectRatioOptions : ChartNode
    {
        #region fields
        /// <summary>
        /// Name of the dependency property backed up by AspectRatio property.
        /// </summary>
        public static readonly DependencyProperty AspectRatioProperty
                            = DependencyProperty.Register(
                                "AspectRatio",
                                typeof(ViewAspectRatio),
                                typeof(AspectRatioOptions),
                                new PropertyMetadata(
                                    ViewAspectRatio.Off,
                                    (DependencyObject depobj, DependencyPropertyChangedEventArgs eva) =>
                                    {
                                        AspectRatioOptions aspopt = (AspectRatioOptions)depobj;
                                        ViewAspectRatio arnew = (ViewAspectRatio)eva.NewValue;
                                        // This early return also ends the re-entry caused when
                                        // PrewAspectRatio resets the property to Off with
                                        // SetCurrentValue, because by then the field already holds
                                        // Off.
                                        if (aspopt.m_aspectRatio == arnew)
                                            return;
                                        // The helper writes m_aspectRatio itself and returns the
                                        // flag handed to InvalidateChart as its first argument.
                                        uint prew = aspopt.PrewAspectRatio(arnew);
                                        aspopt.InvalidateChart(prew, null);
                                    })
                            );

        /// <summary>
        /// Mirror of the AspectRatio property, written only in PrewAspectRatio; the callbacks and
        /// ViewManualARToCurrentARWH read this field rather than calling GetValue.
        /// </summary>
        internal ViewAspectRatio m_aspectRatio = ViewAspectRatio.Off;
        /// <summary>
        /// Mirror of the coerced XAxisIndex and YAxisIndex values, used to pick the axes whose
        /// spans feed the derived ratio.
        /// </summary>
        internal int m_iXAxisIndex;
        internal int m_iYAxisIndex;
        /// <summary>
        /// Set true when ManualAspectRatioWH changes through its property and cleared when the mode
        /// becomes Off; while true, ViewManualARToCurrentARWH leaves the ratio alone.
        /// </summary>
        internal bool m_bUpdatedAspectRatioByPropertySetter;
        /// <summary>
        /// Excluded from serialization, so after deserializing, the owner has to be restored
        /// through SetSubNodeOwners.
        /// </summary>
        [NonSerialized]
        internal ZoomPanOptionsBase m_owner;
        #endregion

        #region ManualAspectRatioWH
        /// <summary>
        /// Name of the dependency property backed up by ManualAspectRatioWH property.
        /// </summary>
        public static readonly DependencyProperty ManualAspectRatioWHProperty
                            = DependencyProperty.Register(
                                "ManualAspectRatioWH",
                                typeof(double),
                                typeof(AspectRatioOptions),
                                new PropertyMetadata(
                                    1.2,
                                    (DependencyObject depobj, DependencyPropertyChangedEventArgs eva) =>
                                    {
                                        AspectRatioOptions aspopt = (AspectRatioOptions)depobj;
                                        double arnew = (double)eva.NewValue;
                                        if (aspopt.m_dManualAspectRatioWH == arnew)
                                            return;
                                        // The helper stores a clamped copy in the field, so the
                                        // field can differ from the dependency property value.
                                        uint prew = aspopt.PrewManualAspectRatioWH(arnew);
                                        aspopt.InvalidateChart(prew, null);
                                    })
                            );

        /// <summary>
        /// Mirror of ManualAspectRatioWH, kept at or above double.Epsilon;
        /// ViewManualARToCurrentARWH also writes it directly without touching the dependency
        /// property.
        /// </summary>
        internal double m_dManualAspectRatioWH = 1.2;
        #endregion

        #region XAxisIndex
        /// <summary>
        /// Name of the dependency property backed up by XAxisIndex property.
        /// </summary>
        public static readonly DependencyProperty XAxisIndexProperty =
                                ChartNode.RegisterDependencyProperty<int, AspectRatioOptions>(
                                    "XAxisIndex", 0,
                                    (DependencyObject depobj, DependencyPropertyChangedEventArgs eva) =>
                                    {
                                        AspectRatioOptions aspopt = (AspectRatioOptions)depobj;
                                        int nw = (int)eva.NewValue;
                                        // The value reaching this callback has already passed the
                                        // coercion below, so it lies within the axis range found
                                        // at coercion time.
                                        if (aspopt.m_iXAxisIndex == nw)
                                            return;
                                        aspopt.m_iXAxisIndex = nw;
                                        // Index changes pass a zero flag to InvalidateChart,
                                        // unlike mode and ratio changes.
                                        aspopt.InvalidateChart(0, null);
                                    },
                                    (DependencyObject depobj, object nw) =>
                                    {
                                        AspectRatioOptions aspopt = (AspectRatioOptions)depobj;
                                        int newind = (int)nw;
                                        if (newind < 0)
                                            newind = 0;
                                        int uind = 0;
                                        // The view is reached through the owning zoom/pan options;
                                        // without an owner the upper bound stays 0, so every value
                                        // coerces to 0.
                                        ViewXY view = (aspopt.m_owner != null) ? aspopt.m_owner.m_owner as ViewXY : null;
                                        if (view != null && view.m_listXAxes != null)
                                            uind = view.m_listXAxes.Count - 1;
                                        // Example: with 3 X axes the bound is 2, so 5 becomes 2
                                        // and -1 becomes 0; with an empty list the bound is -1, so
                                        // the result is -1, which ViewManualARToCurrentARWH
                                        // rejects.
                                        if (uind < newind)
                                            newind = uind;
                                        return newind;
                                    },
                                    null
                                );
        #endregion

        #region YAxisIndex
        /// <summary>
        /// Name of the dependency property backed up by YAxisIndex property.
        /// </summary>
        public static readonly DependencyProperty YAxisIndexProperty =
                                ChartNode.RegisterDependencyProperty<int, AspectRatioOptions>(
                                    "YAxisIndex", 0,
                                    (DependencyObject depobj, DependencyPropertyChangedEventArgs eva) =>
                                    {
                                        AspectRatioOptions aspopt = (AspectRatioOptions)depobj;
                                        int nw = (int)eva.NewValue;
                                        if (aspopt.m_iYAxisIndex == nw)
                                            return;
                                        aspopt.m_iYAxisIndex = nw;
                                        aspopt.InvalidateChart(0, null);
                                    },
                                    (DependencyObject depobj, object nw) =>
                                    {
                                        AspectRatioOptions aspopt = (AspectRatioOptions)depobj;
                                        int newind = (int)nw;
                                        if (newind < 0)
                                            newind = 0;
                                        int uind = 0;
                                        // The Y index bound comes from the chart's XY view, not
                                        // from m_owner. If the chart is unavailable, the index is
                                        // clamped to 0.
                                        if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(
                                                aspopt.m_chart, false) && 
                                            aspopt.m_chart.m_viewXY != null && 
                                            aspopt.m_chart.m_viewXY.m_listYAxes != null
                                           ) 
                                            uind = aspopt.m_chart.m_viewXY.m_listYAxes.Count - 1;
                                        // Example: with 4 Y axes the bound is 3, so 7 becomes 3;
                                        // an empty list gives a bound of -1 and a result of -1.
                                        if (uind < newind)
                                            newind = uind;
                                        return newind;
                                    },
                                    null
                                );
        #endregion

        /// <summary>
        /// Initializes a new instance of the AspectRatioOptions class.
        /// </summary>
        public AspectRatioOptions()
        {
        }

        /// <summary>
        /// Initializes a new instance of the AspectRatioOptions class; this constructor is called by ZoomPanOptions constructor.
        /// </summary>
        /// <param name="owner">Provides access to user interface and graphics, base for all LightningChart objects, parent object for this class.</param>
        public AspectRatioOptions(ZoomPanOptionsBase owner) : base(owner)
        {
            // Stored so the methods below can reach the ViewXY through m_owner.m_owner.
            m_owner = owner;
        }

        /// <summary>
        /// Reserved.
        /// </summary>
        /// <param name="disposing">Should be true if called within Dispose(), false if called by destructor.</param>
        protected override void Dispose(bool disposing)
        {
            // Dropping the owner reference first stops later lookups from reaching the view
            // through a disposed object.
            m_owner = null;
            base.Dispose(disposing);
        }


        /// <summary>
        /// Set subnode owners.
        /// </summary>
        [Description("Set subnode owners.")]
        internal override bool SetSubNodeOwners(IChartNodeInt nodeOwner)
        {
            bool ret =  base.SetSubNodeOwners(nodeOwner);
            // The cast yields null for an owner that is not a ZoomPanOptions, and every view
            // lookup in this class then finds no view.
            m_owner = nodeOwner as ZoomPanOptions;
            return ret;
        }

        /// <summary>
        /// Creates printable string representation about this object.
        /// </summary>
        public override string ToString()
        {
            // The printable form is always empty.
            string toret = "";
            return toret;
        }

        #region DependencyPropertyChanged
        /// <summary>
        /// Applies a new mode to the field, runs the zoom mode conflict check, copies the manual
        /// ratio into its property on entering Manual, and may force the mode back to Off; returns
        /// the invalidation flag.
        /// </summary>
        uint PrewAspectRatio(ViewAspectRatio ar)
        {
            ViewAspectRatio oldval = m_aspectRatio;
            // When called from the property callback the values always differ, so this starts at
            // 1.
            uint setto = (m_aspectRatio != ar) ? 1U : 0U;
            m_aspectRatio = ar;
            ViewXY viewxy = null;
            if (m_owner != null)
                viewxy = m_owner.m_owner as ViewXY;
            // The conflict check runs after the field is updated, so it sees the new mode.
            if (viewxy != null && viewxy.m_zoomPanOptions != null)
                viewxy.m_zoomPanOptions.CheckAspectRatioAndZoomModeForConflicts();
            if (viewxy != null && oldval != m_aspectRatio)
            {
                if (m_aspectRatio == ViewAspectRatio.Manual)
                {
                    // When the mode becomes Manual, the ManualAspectRatioWH dependency property
                    // takes the current field value, so a ratio derived while Off is kept.
                    SetCurrentValue(ManualAspectRatioWHProperty, m_dManualAspectRatioWH);
                }
            }
            // Turning Off returns a zero flag and re-enables the size-based derivation in
            // ViewManualARToCurrentARWH.
            if (m_aspectRatio == ViewAspectRatio.Off)
            {
                m_bUpdatedAspectRatioByPropertySetter = false;
                setto = 0U;
            }
            if (m_aspectRatio != ViewAspectRatio.Off)
            {
                // Without a view, an axis layout or a valid chart, no non-Off mode is rejected.
                if (viewxy != null && viewxy.m_axisLayout != null && ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(viewxy.m_chart, false))
                {
                    // Stacked and Segmented layouts reject any non-Off mode with a warning; the
                    // returned flag keeps the value set before this check, and the property-setter
                    // flag is not cleared here.
                    if (viewxy.m_axisLayout.m_YAxesLayout == YAxesLayout.Stacked || viewxy.m_axisLayout.m_YAxesLayout == YAxesLayout.Segmented)
                    {
                        viewxy.m_chart.HandleChartMessage(MessageSeverity.Warning, MessageType.InvalidPropertySetting, this, 
                            "ViewXY AxisLayout is set as YAxesLayout.Stacked or YAxesLayout.Segmented, but AspectRatio is " + ar.ToString() + " only supported with Normal and Overlaid YAxesLayout.",
                            "Aspect ratio set off.", false, null);
                        m_aspectRatio = ViewAspectRatio.Off;
                        // Updating the field first lets the callback fired by SetCurrentValue
                        // return at once.
                        SetCurrentValue(AspectRatioProperty, m_aspectRatio);
                    }
                    else//YAxesLayout.Normal or YAxesLayout.Overlaid
                    {
                        bool logscale = false;
                        if (viewxy.m_listXAxes != null)
                        {
                            // Besides the scale check, each axis is re-attached to this view as
                            // its owner.
                            foreach (AxisX xaxi in viewxy.m_listXAxes ?? Enumerable.Empty<AxisX>())
                            {
                                if (xaxi != null)
                                    xaxi.SetSubNodeOwners(viewxy);
                                // Only visible axes count, so a hidden logarithmic axis does not
                                // block the aspect ratio.
                                if (xaxi.m_bVisible)
                                    logscale |= (xaxi.m_scaleType == ScaleType.Logarithmic);
                            }
                        }
                        if (viewxy.m_listYAxes != null)
                        {
                            foreach (AxisY yaxi in viewxy.m_listYAxes ?? Enumerable.Empty<AxisY>())
                            {
                                if (yaxi != null)
                                    yaxi.SetSubNodeOwners(viewxy);
                                if (yaxi.m_bVisible)
                                    logscale |= (yaxi.m_scaleType == ScaleType.Logarithmic);
                            }
                        }
                        // One visible logarithmic axis in either list is enough to force the mode
                        // back to Off.
                        if (logscale)
                        {
                            m_aspectRatio = ViewAspectRatio.Off;
                            SetCurrentValue(AspectRatioProperty, m_aspectRatio);
                        }
                    }
                }
            }
            return setto;
        }

        /// <summary>
        /// Stores the clamped ratio and returns 1024 only when the stored value changed while the
        /// mode is Manual, else 0.
        /// </summary>
        uint PrewManualAspectRatioWH(double ares)
        {
            // Any change through the property stops ViewManualARToCurrentARWH from overwriting the
            // ratio until the mode is set to Off.
            m_bUpdatedAspectRatioByPropertySetter = true;
            double oldval = m_dManualAspectRatioWH;
            m_dManualAspectRatioWH = ares;
            // Example: 0 or -2 is stored as double.Epsilon, while the dependency property keeps
            // the value that was given.
            if (ares < double.Epsilon)
                m_dManualAspectRatioWH = double.Epsilon;
            uint setto = 0;
            // The comparison uses the clamped values, so changing from -1 to -3 stores
            // double.Epsilon both times and returns 0.
            if (oldval != m_dManualAspectRatioWH && m_aspectRatio == ViewAspectRatio.Manual)
                setto = 1024U;
            return setto;
        }

        /// <summary>
        /// Aspect ratio.
        /// </summary>
        [Description("Aspect ratio.")]
        [DefaultValue(ViewAspectRatio.Off)]
        public ViewAspectRatio AspectRatio
        {
            get
            {
                return (ViewAspectRatio)GetValue(AspectRatioProperty);
            }
            set
            {
                // SetValue fires the changed callback, which may replace this value with Off
                // through SetCurrentValue.
                SetValue(AspectRatioProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets manual aspect ratio, width / height. This is a dependency property.
        /// </summary>
        [Description("Gets or sets manual aspect ratio, width / height. This is a dependency property.")]
        [DefaultValue((double)1.2)]
        public double ManualAspectRatioWH
        {
            get
            {
                return (double)GetValue(ManualAspectRatioWHProperty);
            }
            set
            {
                // A value below double.Epsilon stays as given here, while the internal field used
                // elsewhere holds the clamped value.
                SetValue(ManualAspectRatioWHProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets aspect ratio x-axis index. This is a dependency property.
        /// </summary>
        [Description("Gets or sets aspect ratio x-axis index. This is a dependency property.")]
        [DefaultValue(0)]
        public int XAxisIndex
        {
            get
            {
                return (int)GetValue(XAxisIndexProperty);
            }
            set
            {
                // The value is coerced into the X axis range before the callback runs, so the
                // getter can return a different number than was set.
                SetValue(XAxisIndexProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets aspect ratio y-axis index. This is a dependency property.
        /// </summary>
        [Description("Gets or sets aspect ratio y-axis index. This is a dependency property.")]
        [DefaultValue(0)]
        public int YAxisIndex
        {
            get
            {
                return (int)GetValue(YAxisIndexProperty);
            }
            set
            {
                SetValue(YAxisIndexProperty, value);
            }
        }
        #endregion

        /// <summary>
        /// Called by WPF, there's no meaning to call this function by users.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning needs a fresh instance of this type.
            return new AspectRatioOptions();
        }

        // ViewXY's resize calls this (anady), with the chart's client size.
        internal void ViewManualARToCurrentARWH()
        {
            ViewXY ownview = null;
            if (m_owner != null)
                ownview = m_owner.m_owner as ViewXY;

            if (!m_bUpdatedAspectRatioByPropertySetter)
            {
                // Only the Off mode derives the ratio; in Manual or other modes the stored ratio
                // is left unchanged.
                if (m_aspectRatio == ViewAspectRatio.Off)
                {
                    if(ownview != null)
                    {
                        if (ElvaRo.Common.InternalExtensions.InternalExtensions.IsValidRef(m_chart, false))
                        {
                            if (0 < m_chart.m_iClientSizeW && 0 < m_chart.m_iClientSizeH)
                            {
                                // Example: a client area of 800 by 400 gives 2.0.
                                double arWH = (double)m_chart.m_iClientSizeW / m_chart.m_iClientSizeH;
                                int xcnt = (ownview.m_listXAxes != null) ? ownview.m_listXAxes.Count : 0;
                                int ycnt = (ownview.m_listYAxes != null) ? ownview.m_listYAxes.Count : 0;
                                // Indices outside either axis list, including the -1 that coercion
                                // yields for an empty list, end the method without a change.
                                if (xcnt < 1 || ycnt < 1 || xcnt <= m_iXAxisIndex || ycnt <= m_iYAxisIndex || m_iXAxisIndex < 0 || m_iYAxisIndex < 0)
                                    return;
                                AxisX axisx = ownview.m_listXAxes[m_iXAxisIndex];
                                AxisY axisy = ownview.m_listYAxes[m_iYAxisIndex];
                                double spanx = axisx.m_dMaximum - axisx.m_dMinimum;
                                double spany = axisy.m_dMaximum - axisy.m_dMinimum;
                                // Example: with arWH 2.0, an X range 0 to 10 and a Y range 0 to 5,
                                // the ratio becomes 2.0 * 10 / 5 = 4.0; a zero Y span leaves the
                                // old value in place.
                                if (spany != 0)
                                    m_dManualAspectRatioWH = arWH * spanx / spany;
                            }
                        }
                    }
                }
            }
        }
    }
}
